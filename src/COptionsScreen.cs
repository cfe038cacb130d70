/*
 * Runs the options screen where the player sets sound-effect and music volume. Reset prepares a
 * visit, Update advances a fade-in, interactive, fade-out sequence, and Render draws two slide
 * bars with their sliders, the labels and a black full-screen fade on top. While interactive,
 * Update reads presses from CControlInput, changes volumes through CSoundEngine in 0.05 steps and
 * moves the sliders to match. Pressing Cross starts the fade-out, and it saves the volumes through
 * CSaveManager only when they differ from the values captured at Reset. The owner polls IsAlive
 * and stops using the screen once it reports false.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
namespace Cubixx_Mobile
{
	public class COptionsScreen
	{
		/// <summary>
		/// The sliders are set up at the origin here and only Reset moves them to the current
		/// volumes, so Reset should run before the first Render.
		/// </summary>
		public COptionsScreen ()
		{
			m_FadeTexture = new Texture2D ("/Application/Resources/black.png", false);
			
			m_FullScreenSprite.SetUpSprite (0,0,480,272);
			
			m_SFXBarSprite.SetUpSprite(290,94,128,16);
			m_MusicBarSprite.SetUpSprite(290,160,128,16);
			m_SFXSliderSprite.SetUpSprite(0,0,32,32);
			m_MusicSliderSprite.SetUpSprite(0,0,32,32);
			
			m_FadeAlpha = 1;
			
			m_Initialised = false;
			
			m_Title.Setup(true);
			m_Title.SetPosition (new Vector2(240,16), CFont.e_F_Align.e_FA_Centre);
			m_Title.SetScale(1.3f);
			
			m_FSFX.Setup(true);
			m_FSFX.SetPosition (new Vector2(64,78), CFont.e_F_Align.e_FA_Left);
			
			m_FMusic.Setup(true);
			m_FMusic.SetPosition (new Vector2(64,144), CFont.e_F_Align.e_FA_Left);
			
			m_FBack.Setup(true);
			m_FBack.SetPosition (new Vector2(350,240), CFont.e_F_Align.e_FA_Left);
			m_FBack.SetScale(0.6f);
			
			// Index 0 is the SFX label and index 1 the music label, matching m_Selected.
			m_TextScale[0] = m_TextScale[1] = 0.8f;
			m_TextTargetScale[0] = m_TextTargetScale[1] = 0.8f;
			
			m_SlideBarTexture = new Texture2D ("/Application/Resources/slidebar.png", false);
			m_SliderTexture = new Texture2D ("/Application/Resources/slider.png", false);
			
		}
		
		public bool IsAlive()
		{		
			// Depends on the enum order: every state declared before m_TSS_Dead counts as alive,
			// so any new state must be added before it.
			return (m_TSState < e_TS_State.m_TSS_Dead);	
		}
		
		public void Render (GraphicsContext gfx)
		{
			CShaderManager.SwitchShader (CShaderManager.e_Shaders.e_BasicShader);
			Matrix4 ADMat = CSprite.GetDefaultMatrix ();
			CShaderManager.SetShaderMatrix (CShaderManager.e_Shaders.e_BasicShader, ref ADMat);
			
			
			
			m_SFXBarSprite.Render(gfx, m_SlideBarTexture);
			m_MusicBarSprite.Render(gfx, m_SlideBarTexture);
			
			m_SFXSliderSprite.Render(gfx, m_SliderTexture);
			m_MusicSliderSprite.Render(gfx, m_SliderTexture);
			
			m_Title.Render(gfx);
			
			m_FSFX.Render(gfx);
			m_FMusic.Render(gfx);
			
			m_FBack.Render(gfx);
			

			// The fade sprite is drawn last so the black overlay covers everything; at alpha 0 it
			// is skipped.
			if (m_FadeAlpha > 0)
			{
					
				CShaderManager.SwitchShader (CShaderManager.e_Shaders.e_FadeShader);
				CShaderManager.SetFadeShaderAlpha (m_FadeAlpha);
				CShaderManager.SetShaderMatrix (CShaderManager.e_Shaders.e_FadeShader, ref ADMat);
				m_FullScreenSprite.Render (gfx, m_FadeTexture);

			}
		}
		
		public void Update(float frame_time)
		{
			
			if (m_TSState == e_TS_State.m_TSS_FadeUp)
			{
				// Alpha falls by 2·frame_time per call, so a full fade takes 0.5 of summed
				// frame_time, for example 30 calls at frame_time 1/60.
				m_FadeAlpha -=  (2 * frame_time);
				
				if (m_FadeAlpha <= 0)
				{
					m_FadeAlpha = 0;
					m_TSState = e_TS_State.m_TSS_Alive;
					
				}
			}
			
			
			else if (m_TSState == e_TS_State.m_TSS_FadeDown)
			{
				m_FadeAlpha += (2 * frame_time);
				
				if (m_FadeAlpha >= 1)
				{
					m_FadeAlpha = 1;
					m_TSState = e_TS_State.m_TSS_Dead;
				}
			}
			
			else if (m_TSState == e_TS_State.m_TSS_Alive)
			{
				
				// Local copies of the volumes. They go back to the engine only through SetVolumes,
				// and they drive the slider positions below even on frames with no button pressed.
				float SFX = CSoundEngine.GetSFXVol();
				float Music = CSoundEngine.GetMusicVol();

				if ((CControlInput.IsButtonPressed(Sce.PlayStation.Core.Input.GamePadButtons.Up))||
				    (CControlInput.IsButtonPressed(Sce.PlayStation.Core.Input.GamePadButtons.Down)))
				{
					m_TextTargetScale[m_Selected] = 0.8f;
					// With only two rows, Up and Down both just toggle m_Selected between 0 and 1.
					m_Selected = (m_Selected + 1) % 2;
					m_TextTargetScale[m_Selected] = 1.2f;

					CSoundEngine.PlaySample(m_SFX_ButtonUpDown, false);
				
				}
				else if (CControlInput.IsButtonPressed(Sce.PlayStation.Core.Input.GamePadButtons.Left))
				{
						
					if ( m_Selected == 1 )
					{
						// Each press steps by 0.05 and is clamped to 0..1; the selected row
						// decides which volume changes.
						Music = System.Math.Max(Music - 0.05f, 0);
					}
					else
					{
						SFX = System.Math.Max(SFX - 0.05f, 0);
					}
					CSoundEngine.SetVolumes(SFX,Music);
						
					CSoundEngine.PlaySample(m_SFX_SFX, false);
						
					
				}
				else if (CControlInput.IsButtonPressed(Sce.PlayStation.Core.Input.GamePadButtons.Right))
				{
					
					if ( m_Selected == 1 )
					{
						Music = System.Math.Min(Music + 0.05f, 1);
					}
					else
					{
						SFX = System.Math.Min(SFX + 0.05f, 1);
					}
						
					CSoundEngine.SetVolumes(SFX,Music);
						
					CSoundEngine.PlaySample(m_SFX_SFX, false);
				}
				else if (CControlInput.IsButtonPressed(Sce.PlayStation.Core.Input.GamePadButtons.Cross))
				{
					
					m_TSState = e_TS_State.m_TSS_FadeDown;
					
					// Saving is skipped when both volumes still equal what Reset captured.
					if ((m_FXEntryVol != CSoundEngine.GetSFXVol()) || 
					    (m_MusicEntryVol != CSoundEngine.GetMusicVol()))
					{
						CSaveManager.SetVols(CSoundEngine.GetSFXVol(), CSoundEngine.GetMusicVol(), true);
					}
					CSoundEngine.PlaySample(m_SFX_ButtonSelect, false);
				}
				
				
				//update bar positions
				int sfx = 275 + (int)(125f*SFX);
				// Maps volume 0..1 to x 275..400. For example, 0.5 gives 275 + 62 = 337, because
				// the cast truncates 62.5.
				int music = 275 + (int)(125f * Music);
				
				m_SFXSliderSprite.SetUpSprite(sfx, 86, 32, 32);
				m_MusicSliderSprite.SetUpSprite(music, 152, 32, 32);
				
				
			}
			
			//update fonts
			m_TextScale[0] += (m_TextTargetScale[0] - m_TextScale[0])/8;	
			// Each call closes one eighth of the gap to the target, regardless of frame_time;
			// easing from 0.8 toward 1.2, the first step gives 0.85. This runs in every state, so
			// the labels keep easing during fades.
			m_TextScale[1] += (m_TextTargetScale[1] - m_TextScale[1])/8;
			
			m_FSFX.SetScale(m_TextScale[0]);
			m_FMusic.SetScale(m_TextScale[1]);
			
		}
		
		public void Reset()
		{
			m_FadeAlpha = 1;
			
			// The strings and the three samples are fetched on the first Reset only and reused on
			// later visits.
			if (!m_Initialised)
			{
				
				m_Title.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_OptionsTitle));
				m_FSFX.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_OptionsSFX));
				m_FMusic.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_OptionsMusic));
				m_FBack.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_OptionBack));
				
				m_SFX_SFX 				= CSoundEngine.LoadSoundEffect ("/Application/Sound/CountScore.wav", false, 0);
				m_SFX_ButtonSelect   	= CSoundEngine.LoadSoundEffect ("/Application/Sound/menu_select.wav", false, 0);
				m_SFX_ButtonUpDown		= CSoundEngine.LoadSoundEffect("/Application/Sound/Heartbeat.wav", false, 0);
				
				m_Initialised = true;
			}
			
			// Every visit restarts from full black, with the SFX row selected and enlarged.
			m_TSState = e_TS_State.m_TSS_FadeUp;
			
			m_TextScale[0] = m_TextScale[1] = 0.8f;
			m_TextTargetScale[0] = 1.2f;
			m_TextTargetScale[1] = 0.8f;
			m_Selected = 0;
			
			// Captured so the Cross handler can tell whether anything changed during this visit.
			m_FXEntryVol = CSoundEngine.GetSFXVol();
			m_MusicEntryVol = CSoundEngine.GetMusicVol();
				
			int sfx = 275 + (int)(125f*m_FXEntryVol);
			int music = 275 + (int)(125f * m_MusicEntryVol);
				
			m_SFXSliderSprite.SetUpSprite(sfx, 86, 32, 32);
			m_MusicSliderSprite.SetUpSprite(music, 152, 32, 32);
		}
		
		private CSprite m_FullScreenSprite 			= new CSprite ();
		private float m_FadeAlpha;
		private Texture2D m_FadeTexture;
		
		/// <summary>
		/// The order matters to IsAlive, which compares states with &lt;.
		/// </summary>
		private enum e_TS_State
		{
			m_TSS_FadeUp,
			m_TSS_Alive,
			m_TSS_FadeDown,
			m_TSS_Dead,
		};
		
		private e_TS_State m_TSState;
		
		private CSprite m_SFXBarSprite 						= new CSprite();
		private CSprite m_MusicBarSprite 					= new CSprite();
		private CSprite m_SFXSliderSprite 					= new CSprite();
		private CSprite m_MusicSliderSprite 				= new CSprite();
		private Texture2D m_SlideBarTexture;
		private Texture2D m_SliderTexture;		
		
		private bool m_Initialised;
		
		private CFont m_Title 								= new CFont();
		private CFont m_FSFX 								= new CFont();
		private CFont m_FMusic 								= new CFont();
		private CFont m_FBack								= new CFont();
		private float[] m_TextScale 						= new float[2];
		private float[] m_TextTargetScale 					= new float[2];
		
		private int m_Selected;

		private int m_SFX_SFX;
		private int m_SFX_ButtonSelect;
		private int m_SFX_ButtonUpDown;
		
		private float m_FXEntryVol;
		private float m_MusicEntryVol;
		
		

	};
}
