/*
 * Runs the title menu: a background, a pulsing glow, two cubes and four option labels, where Up
 * and Down move a highlight and Cross chooses. SetUp loads the sounds, and Reset reopens the menu
 * with a fade from black and Start selected. Update then moves the state through fade-up, alive
 * and fade-down to dead. The caller can read IsFadingToGame during the fade-out and GetState for
 * the chosen entry. The highlight works by giving the selected label a target scale of 1.0 and the
 * others 0.8, then easing each label's scale toward its target every frame.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{
	public class CMainMenu
	{
		enum e_MM_State
		{
			m_MMS_FadeUp,
			m_MMS_Alive,
			m_MMS_FadeDown,
			m_MMS_Dead
		}
		
		/// <summary>
		/// The order matches the label array and the values GetState returns; e_MMSCount is the
		/// number of labels.
		/// </summary>
		public enum e_MM_Strings
		{
			e_MMSStart,
			e_MMSHowToPlay,
			e_MMSHighScores,
			e_MMSOptions,
			e_MMSCount
		}

		private CSprite					m_LogoSprite;
		private CSprite					m_LogoBeams;
		private CSprite					m_FadeOver;
		
		private Texture2D				m_LogoTexture;
		private Texture2D				m_BeamsTexture;
		
		/// <summary>
		/// Seconds since Reset, which drive the glow pulse.
		/// </summary>
		private float					m_FadeTimer;
		private int						m_Selection;
		private e_MM_State				m_State;
		
		private int						m_SFX_ButtonUpDown;
		private int						m_SFX_ButtonSelect;
		
		/// <summary>
		/// A value of 1 is full black; Update fades it to 0 on entry and back to 1 on exit.
		/// </summary>
		private	float	m_FadeAlpha;

		private CFont[] 				m_MainMenuStrings	=	new CFont[(int)e_MM_Strings.e_MMSCount];
		/// <summary>
		/// Current and target scale for each label, in e_MM_Strings order; Update eases the first
		/// toward the second.
		/// </summary>
		private	float[]					m_Scale				=	{1.0f,0.8f,0.8f,0.8f};
		private	float[]					m_TargetScale		=	{1.0f,0.8f,0.8f,0.8f};
		private CMenuCubixx[]			m_MenuCubixx		=	new CMenuCubixx[2];

		public CMainMenu()
		{
			m_MenuCubixx[0]		= new CMenuCubixx();
			m_MenuCubixx[1]		= new CMenuCubixx();

			m_LogoSprite = new CSprite();
			m_LogoSprite.SetUpSprite(0.0f,5.0f,512,256);
			
			m_LogoBeams = new CSprite();
			m_LogoBeams.SetUpSprite(0.0f,5.0f,512,256);
			
			m_FadeOver = new CSprite();
			m_FadeOver.SetUpSprite(0.0f,0.0f,480,272);
			m_FadeOver.SetUpTexture(0.0f,0.0f,0.0f,0.0f);

			m_LogoTexture	= new Texture2D("/Application/Resources/MenuBG.bmp",false);
			m_BeamsTexture	= new Texture2D("/Application/Resources/MenuGlow.bmp",false);
			
			m_MainMenuStrings[0] = new CFont();
			m_MainMenuStrings[1] = new CFont();
			m_MainMenuStrings[2] = new CFont();
			m_MainMenuStrings[3] = new CFont();

			m_MainMenuStrings[0].Setup(true);
			m_MainMenuStrings[0].SetPosition((new Vector2(240, 175)), CFont.e_F_Align.e_FA_Centre);
			m_MainMenuStrings[0].SetScale(1);
			m_MainMenuStrings[0].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_StartGame));

			m_MainMenuStrings[1].Setup(true);
			m_MainMenuStrings[1].SetPosition((new Vector2(240, 194)), CFont.e_F_Align.e_FA_Centre);
			m_MainMenuStrings[1].SetScale(0.8f);
			m_MainMenuStrings[1].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_HowToPlay));

			m_MainMenuStrings[2].Setup(true);
			m_MainMenuStrings[2].SetPosition((new Vector2(240, 213)), CFont.e_F_Align.e_FA_Centre);
			m_MainMenuStrings[2].SetScale(0.8f);
			m_MainMenuStrings[2].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_HighScores));

			m_MainMenuStrings[3].Setup(true);
			m_MainMenuStrings[3].SetPosition((new Vector2(240, 232)), CFont.e_F_Align.e_FA_Centre);
			m_MainMenuStrings[3].SetScale(0.8f);
			m_MainMenuStrings[3].SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_OptionsTitle));
			
			m_FadeAlpha	= 1.0f;
		}
		
		/// <summary>
		/// Must run before the first Update that can play a sound.
		/// </summary>
		public void SetUp()
		{
			// Sound
			m_SFX_ButtonUpDown	= CSoundEngine.LoadSoundEffect("/Application/Sound/Heartbeat.wav",false,CSoundEngine.e_SFX_Types.e_SFX_Menu);
			m_SFX_ButtonSelect	= CSoundEngine.LoadSoundEffect("/Application/Sound/menu_select.wav",false,CSoundEngine.e_SFX_Types.e_SFX_Menu);
		}
		
		public void Reset()
		{
			m_State			= e_MM_State.m_MMS_FadeUp;
			m_Selection		= 0;

			m_TargetScale[(int)e_MM_Strings.e_MMSStart]		= 1.0f;
			m_TargetScale[(int)e_MM_Strings.e_MMSHowToPlay]	= 0.8f;
			m_TargetScale[(int)e_MM_Strings.e_MMSHighScores]= 0.8f;
			m_TargetScale[(int)e_MM_Strings.e_MMSOptions]	= 0.8f;
			
			// The labels start just off their targets and then settle into place.
			m_Scale[(int)e_MM_Strings.e_MMSStart]			= 0.99f;
			m_Scale[(int)e_MM_Strings.e_MMSHowToPlay]		= 0.79f;
			m_Scale[(int)e_MM_Strings.e_MMSHighScores]		= 0.79f;
			m_Scale[(int)e_MM_Strings.e_MMSOptions]			= 0.79f;

			for (int a = 0;a < (int)e_MM_Strings.e_MMSCount-1;a++)
			{
				m_MainMenuStrings[a].SetScale(m_Scale[a]);
			}
			
			m_MenuCubixx[0].Reset();
			m_MenuCubixx[1].Reset();
			
			m_MenuCubixx[0].SetUp(e_Face.e_FFront);
			m_MenuCubixx[1].SetUp(e_Face.e_FFront);

			m_MenuCubixx[0].SetVel(1.0f);
			m_MenuCubixx[1].SetVel(1.0f);

			// The cubes get mirrored positions, left and right.
			m_MenuCubixx[0].SetMenuPos(new Vector3(-1.0f,0.1f,-1.0f),new Vector3(-1.0f,0.65f,-1.0f));
			m_MenuCubixx[1].SetMenuPos(new Vector3(1.0f,0.65f,-1.0f),new Vector3(1.0f,0.1f,-1.0f));
			
			m_FadeTimer		= 0.0f;
		}
		
		public void Render(GraphicsContext gfx)
		{
			CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_BasicShader);
			//do object matrices
			Matrix4 defaultMatrix = CSprite.GetDefaultMatrix();
			CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_BasicShader, ref defaultMatrix);
			m_LogoSprite.Render(gfx,m_LogoTexture);
			m_MainMenuStrings[0].Render(gfx);
			m_MainMenuStrings[1].Render(gfx);
			m_MainMenuStrings[2].Render(gfx);
			m_MainMenuStrings[3].Render(gfx);

			CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);
			CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader,ref defaultMatrix);

			// The glow and cubes use additive blending, and normal alpha blending is restored
			// afterwards.
			gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);
			// The pulse runs between 0 and 1 with a period of 2π seconds: it is 0.5 at 0 s and
			// peaks at 1 near 1.57 s.
			float frameAlpha= ((float)Math.Sin (m_FadeTimer)+1)/2;
			CShaderManager.SetFadeShaderAlpha(frameAlpha);
			
			m_LogoBeams.Render(gfx,m_BeamsTexture);
			
			m_MenuCubixx[0].Render(gfx);
			m_MenuCubixx[1].Render(gfx);
			
			gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			
			// The final overlay darkens the whole screen by m_FadeAlpha during fades.
			if (m_FadeAlpha > 0.0f)
			{
				CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);
				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader,ref defaultMatrix);
				CShaderManager.SetFadeShaderAlpha(m_FadeAlpha);
				
				m_FadeOver.Render(gfx,m_BeamsTexture);
			}
		}
		
		public void Update(float frame_time)
		{
			m_FadeTimer	+= frame_time;
			
			// Input is read only in the alive state.
			if (m_State == e_MM_State.m_MMS_Alive)
			{
				// Up and Down are separate checks, so pressing both in one frame cancels out, and
				// a Cross in the same frame takes the result.
				if (CControlInput.IsButtonPressed(GamePadButtons.Up))
				{
					m_Selection--;
					// The selection wraps from Start to Options, and Down wraps back from Options
					// to Start.
					if (m_Selection < 0)
					{
						m_Selection	= (int)e_MM_Strings.e_MMSOptions;
					}
					m_TargetScale[(int)e_MM_Strings.e_MMSStart]			= 0.8f;
					m_TargetScale[(int)e_MM_Strings.e_MMSHowToPlay]		= 0.8f;
					m_TargetScale[(int)e_MM_Strings.e_MMSHighScores]	= 0.8f;
					m_TargetScale[(int)e_MM_Strings.e_MMSOptions]		= 0.8f;
					
					m_TargetScale[m_Selection]	= 1.0f;	
					
					CSoundEngine.PlaySample(m_SFX_ButtonUpDown,false);
				}
				
				if (CControlInput.IsButtonPressed(GamePadButtons.Down))
				{
					m_Selection++;
					if (m_Selection > (int)e_MM_Strings.e_MMSOptions)
					{
						m_Selection	= (int)e_MM_Strings.e_MMSStart;
					}
					m_TargetScale[(int)e_MM_Strings.e_MMSStart]			= 0.8f;
					m_TargetScale[(int)e_MM_Strings.e_MMSHowToPlay]		= 0.8f;
					m_TargetScale[(int)e_MM_Strings.e_MMSHighScores]	= 0.8f;
					m_TargetScale[(int)e_MM_Strings.e_MMSOptions]		= 0.8f;
					
					m_TargetScale[m_Selection]							= 1.0f;	
					
					CSoundEngine.PlaySample(m_SFX_ButtonUpDown,false);
				}
				
				if (CControlInput.IsButtonPressed(GamePadButtons.Cross))
				{
					m_State		= e_MM_State.m_MMS_FadeDown;
					CSoundEngine.PlaySample(m_SFX_ButtonSelect,false);
					
					// Music stops only when a game is being started; the other choices keep it
					// playing.
					if (m_Selection == (int)e_MM_Strings.e_MMSStart)
					{
						CSoundEngine.StopMusic(false);
					}
					m_MenuCubixx[0].FadeOut();
					m_MenuCubixx[1].FadeOut();
				}
			}
			else
			if (m_State == e_MM_State.m_MMS_FadeUp)
			{
				// Going from black to clear takes half a second.
				m_FadeAlpha		-= frame_time * 2.0f;
				
				if (m_FadeAlpha <= 0.0f)
				{
					m_FadeAlpha		= 0.0f;
					
					m_State			= e_MM_State.m_MMS_Alive;
				}
			}
			else
			if (m_State == e_MM_State.m_MMS_FadeDown)
			{
				m_FadeAlpha		+= frame_time * 2.0f;
				
				if (m_FadeAlpha >= 1.0f)
				{
					m_FadeAlpha		= 1.0f;
					
					m_State			= e_MM_State.m_MMS_Dead;
				}
			}
			
			for (int a = 0;a < (int)e_MM_Strings.e_MMSCount;a++)
			{
				// Each frame closes 1/16 of the gap, so a label going from 0.8 to 1.0 reads 0.8125
				// after one step and 0.8242 after two.
				m_Scale[a]	+= (m_TargetScale[a] - m_Scale[a]) / 16;
				m_MainMenuStrings[a].SetScale(m_Scale[a]);
			}
				
			m_MenuCubixx[0].UpdateMenu(frame_time);
			m_MenuCubixx[1].UpdateMenu(frame_time);
		}
		
		/// <summary>
		/// This relies on the state order, with every state before m_MMS_Dead counting as alive.
		/// </summary>
		public bool IsAlive()
		{
			return  m_State < e_MM_State.m_MMS_Dead;
		}
		
		/// <summary>
		/// True only during the fade-out after Start was chosen.
		/// </summary>
		public bool IsFadingToGame()
		{
			return m_State == e_MM_State.m_MMS_FadeDown && m_Selection == (int)e_MM_Strings.e_MMSStart;
		}
		
		/// <summary>
		/// Returns the selected index in e_MM_Strings order, not the fade state.
		/// </summary>
		public int GetState()
		{
			return m_Selection;	
		}
	}
}
