/*
 * Shows the how-to-play screen: a tutorial image, a title, two captions beside the image, seven
 * centred text lines and a back prompt. Reset fills in the texts on its first call and starts a
 * fade-in. Update then moves through the fade-in, a wait for Cross and the fade-out, and IsAlive
 * turns false once the fade-out ends. Render draws everything with the basic shader, then, while
 * alpha is above zero, a black full-screen sprite through the fade shader.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
namespace Cubixx_Mobile
{
	public class CTutorialScreen
	{
		public CTutorialScreen ()
		{
			
			m_TutTexture = new Texture2D ("/Application/Resources/TutorialImage.png", false);
			m_BlackTexture = new Texture2D ("/Application/Resources/black.png", false);
				
			// The array holds only null slots until this loop fills it, and the Setup calls below
			// need every entry to exist.
			for (int i = 0; i < 7; i++)
			{
				m_NoobString[i] = new CFont ();
			}
			
			
			m_FullScreenSprite.SetUpSprite (0,0,480,272);
			
			m_TutSprite.SetUpSprite (240, 54, 64, 128);
			
			m_FadeAlpha = 1;
			
			m_Initialised = false;
			
			m_Title.Setup(true);
			m_Title.SetPosition (new Vector2(240,0), CFont.e_F_Align.e_FA_Centre);
			m_Title.SetScale(1.3f);
			
			m_Move.Setup(true);
			// Right-aligned at x 220, so the captions end just left of the image drawn at x 240.
			m_Move.SetPosition (new Vector2(220,64), CFont.e_F_Align.e_FA_Right);
			m_Move.SetScale(0.6f);
			
			m_CutLine.Setup(true);
			m_CutLine.SetPosition (new Vector2(220,108), CFont.e_F_Align.e_FA_Right);
			m_CutLine.SetScale(0.6f);
			
			for (int i = 0; i < 7; i++)
			{
				m_NoobString[i].Setup (true);
			}
			
			// The seven lines sit 10 pixels apart, from y 150 to y 210, all centred on x 240.
			m_NoobString[0].SetPosition (new Vector2(240,150), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[0].SetScale(0.5f);
			
			m_NoobString[1].SetPosition (new Vector2(240,160), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[1].SetScale(0.5f);
			
			m_NoobString[2].SetPosition (new Vector2(240,170), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[2].SetScale(0.5f);
			
			m_NoobString[3].SetPosition (new Vector2(240,180), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[3].SetScale(0.5f);
			
			m_NoobString[4].SetPosition (new Vector2(240,190), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[4].SetScale(0.5f);
			
			m_NoobString[5].SetPosition (new Vector2(240,200), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[5].SetScale(0.5f);
			
			m_NoobString[6].SetPosition (new Vector2(240,210), CFont.e_F_Align.e_FA_Centre);
			m_NoobString[6].SetScale(0.5f);
			
			m_FBack.Setup(true);
			m_FBack.SetPosition (new Vector2(350,240), CFont.e_F_Align.e_FA_Left);
			m_FBack.SetScale(0.6f);
			
			
			
		}
		
		public bool IsAlive()
		{		
			// Relies on m_TSS_Dead being declared last, so any earlier state counts as alive.
			return (m_TSState < e_TS_State.m_TSS_Dead);	
		}
		
		public void Render (GraphicsContext gfx)
		{
			CShaderManager.SwitchShader (CShaderManager.e_Shaders.e_BasicShader);
			
			Matrix4 ADMat = CSprite.GetDefaultMatrix ();
			
			CShaderManager.SetShaderMatrix (CShaderManager.e_Shaders.e_BasicShader, ref ADMat);
			
			m_TutSprite.Render(gfx, m_TutTexture);
			
			m_Title.Render(gfx);
			m_Move.Render(gfx);
			m_CutLine.Render(gfx);
			
			m_NoobString[0].Render(gfx);
			m_NoobString[1].Render(gfx);
			m_NoobString[2].Render(gfx);
			m_NoobString[3].Render(gfx);
			m_NoobString[4].Render(gfx);
			m_NoobString[5].Render(gfx);
			m_NoobString[6].Render(gfx);
			
			m_FBack.Render(gfx);
			// Drawn last so the overlay covers the whole screen; skipped once the fade-in is
			// complete.
			if (m_FadeAlpha > 0)
			{
					
				CShaderManager.SwitchShader (CShaderManager.e_Shaders.e_FadeShader);
				CShaderManager.SetFadeShaderAlpha (m_FadeAlpha);
				CShaderManager.SetShaderMatrix (CShaderManager.e_Shaders.e_FadeShader, ref ADMat);
				m_FullScreenSprite.Render (gfx, m_BlackTexture);

			}
		}
		
		public void Update(float frame_time)
		{
			
			if (m_TSState == e_TS_State.m_TSS_FadeUp)
			{
				// Alpha falls by 2·frame_time per call, so going from black to clear takes 0.5 of
				// summed frame_time.
				m_FadeAlpha -=  (2 * frame_time);
				
				if (m_FadeAlpha <= 0)
				{
					m_FadeAlpha = 0;
					m_TSState = e_TS_State.m_TSS_Alive;
					return;
				}
			}
			
			
			else if (m_TSState == e_TS_State.m_TSS_FadeDown)
			{
				m_FadeAlpha += (2 * frame_time);
				
				if (m_FadeAlpha >= 1)
				{
					m_FadeAlpha = 1;
					// Once the state is Dead no branch runs, so Update does nothing until Reset
					// sets FadeUp again.
					m_TSState = e_TS_State.m_TSS_Dead;
					return;
				}
			}
			
			else if (m_TSState == e_TS_State.m_TSS_Alive)
			{
				// A fresh Cross press is the only way to leave this screen.
				if (CControlInput.IsButtonPressed(Sce.PlayStation.Core.Input.GamePadButtons.Cross))
				{
					
					m_TSState = e_TS_State.m_TSS_FadeDown;
				}
			}
		}
		
		public void Reset()
		{
			m_FadeAlpha = 1;
			
			
			// The strings are looked up once and kept; later visits reuse them.
			if (!m_Initialised)
			{
				CStringLookup.e_Langs Lang = CStringLookup.GetLang();
				
				m_Title.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_HowToPlay));
				m_Move.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutMove));
				m_CutLine.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_CutLine));
				
				m_NoobString[0].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString1a));
				m_NoobString[1].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString1b));
				m_NoobString[2].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString2));
				m_NoobString[3].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString3));
				m_NoobString[4].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString4));
				m_NoobString[5].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString5));
				m_NoobString[6].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_TutString6));
				
				m_FBack.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_OptionBack));
				
				m_Initialised = true;
			}
			
			// Each visit restarts the fade from full black.
			m_TSState = e_TS_State.m_TSS_FadeUp;
		}
		
		private CSprite m_FullScreenSprite 		= new CSprite ();
		private CSprite m_TutSprite				= new CSprite();
		private float m_FadeAlpha;
		private Texture2D m_TutTexture;
		private Texture2D m_BlackTexture;
		
		private enum e_TS_State
		{
			m_TSS_FadeUp,
			m_TSS_Alive,
			m_TSS_FadeDown,
			m_TSS_Dead,
		};
		
		private e_TS_State m_TSState;
		
		private bool m_Initialised;
		
		private CFont m_Title 									= new CFont();
		private CFont m_Move									= new CFont();
		private CFont m_CutLine									= new CFont ();
		
		/// <summary>
		/// Seven text lines, filled in order from the tutorial strings in Reset.
		/// </summary>
		private CFont[] m_NoobString = new CFont[7];
		
		private CFont m_FBack									= new CFont();

	}
}
