/*
 * Runs the game's top-level screen state machine: Update advances whichever screen is active and
 * switches state when that screen reports it is no longer alive, and Render clears the frame and
 * draws the active screen. The constructor makes only the game cube, and Setup must run before the
 * first Update or Render because it creates every menu screen. A shared particle emitter, built
 * lazily during the intro, drifts behind the menu, tutorial, high-score and options screens. It is
 * started when those screens are entered from the intro or from a finished game.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile
{
	public class CCubixxGame
	{
		public CCubixxGame()
		{
			m_GameCube = new CCubixxCube();
			m_GameState = e_GameState.e_GS_Intro;
		}		

		public void Setup()
		{
			m_MainMenu = new CMainMenu();
			m_HiScoreScreen = new CHiScoreScreen();
			m_TutorialScreen = new CTutorialScreen();
			m_IntroLogo = new CIntroLogo();
			m_OptionsScreen = new COptionsScreen();
		
			m_GameCube.Setup();
			m_MainMenu.SetUp();
		}

		public void Render(GraphicsContext gfx)
		{
			switch (m_GameState)
			{
			case e_GameState.e_GS_Intro:
				gfx.Clear(ClearMask.All);
				m_IntroLogo.Render(gfx);
				break;
			case e_GameState.e_GS_MainMenu:
				gfx.Clear(ClearMask.All);
				m_MainMenu.Render(gfx);				
				break;
			case e_GameState.e_GS_Tutorial:
				gfx.Clear(ClearMask.All);
				m_TutorialScreen.Render(gfx);
				break;
			case e_GameState.e_GS_HiScore:
				gfx.Clear(ClearMask.All);
				m_HiScoreScreen.Render(gfx);
				break;
			case e_GameState.e_GS_Options:
				gfx.Clear(ClearMask.All);
				m_OptionsScreen.Render(gfx);
				break;
			case e_GameState.e_GS_Game:
				gfx.Clear(ClearMask.All);
				m_GameCube.Render(gfx);
				m_GameCube.OverlayRender(gfx);
				break;
			}

			// This relies on enum order and is true for MainMenu, Tutorial, HiScore and Options.
			// The emitter already exists here because the intro's first Update creates it.
			if (m_GameState>e_GameState.e_GS_Intro&&m_GameState<e_GameState.e_GS_Game)
			{
				CParticleEmitter.m_Camera = null;
				gfx.Disable(EnableMode.CullFace);
				// The particles use additive blending. The next call restores standard alpha
				// blending and culling is turned back on, so later draws are unaffected.
				gfx.SetBlendFunc(BlendFuncMode.Add,BlendFuncFactor.SrcAlpha,BlendFuncFactor.One);
				m_PtrMenuParts.Render(gfx);
				gfx.SetBlendFunc(BlendFuncMode.Add,BlendFuncFactor.SrcAlpha,BlendFuncFactor.OneMinusSrcAlpha);
				gfx.Enable(EnableMode.CullFace);
			}
		}

		/// <summary>
		/// Particles appear along a line at y -16 spanning x 0 to 480. They move with a y velocity
		/// of 50 to 60 and an x drift of up to 10 either way, spin about z within ±PI, scale
		/// between 60 and 120, stay opaque white and live 6 units of time. The emitter ends
		/// stopped, so nothing launches until Start is called.
		/// </summary>
		private void SetUpMenuParts()
		{
			if (m_PtrMenuParts==null)
			{
				m_PtrMenuParts = new CParticleEmitter();
				// The capacity is 500 and it is allocated once; later calls reuse the emitter and
				// only reapply the settings.
				m_PtrMenuParts.SetUp(500,null);
			}
			
			m_PtrMenuParts.m_MaxPos.X = (0.0f);
			m_PtrMenuParts.m_MaxPos.Y = (-16.0f);
			m_PtrMenuParts.m_MaxPos.Z = (0.0f);
			m_PtrMenuParts.m_MinPos.X = (480.0f);
			m_PtrMenuParts.m_MinPos.Y = (-16.0f);
			m_PtrMenuParts.m_MinPos.Z = (0.0f);
			m_PtrMenuParts.m_MaxVel.X = (10.0f);
			m_PtrMenuParts.m_MaxVel.Y = (60.0f);
			m_PtrMenuParts.m_MaxVel.Z = (0.0f);
			m_PtrMenuParts.m_MinVel.X = (-10.0f);
			m_PtrMenuParts.m_MinVel.Y = (50.0f);
			m_PtrMenuParts.m_MinVel.Z = (0.0f);
			m_PtrMenuParts.m_MaxAccel.X = (0.0f);
			m_PtrMenuParts.m_MaxAccel.Y = (0.0f);
			m_PtrMenuParts.m_MaxAccel.Z = (0.0f);
			m_PtrMenuParts.m_MinAccel.X = (0.0f);
			m_PtrMenuParts.m_MinAccel.Y = (0.0f);
			m_PtrMenuParts.m_MinAccel.Z = (0.0f);
			m_PtrMenuParts.m_MaxRot.X = (0.0f);
			m_PtrMenuParts.m_MaxRot.Y = (0.0f);
			m_PtrMenuParts.m_MaxRot.Z = (0.0f);
			m_PtrMenuParts.m_MinRot.X = (0.0f);
			m_PtrMenuParts.m_MinRot.Y = (0.0f);
			m_PtrMenuParts.m_MinRot.Z = (0.0f);
			m_PtrMenuParts.m_MaxRotTheta.X = (0.0f);
			m_PtrMenuParts.m_MaxRotTheta.Y = (0.0f);
			m_PtrMenuParts.m_MaxRotTheta.Z = (PI);
			m_PtrMenuParts.m_MinRotTheta.X = (0.0f);
			m_PtrMenuParts.m_MinRotTheta.Y = (0.0f);
			m_PtrMenuParts.m_MinRotTheta.Z = (-PI);
			m_PtrMenuParts.m_UniformScale = true;
			m_PtrMenuParts.m_MinScale.X = (60.0f);
			m_PtrMenuParts.m_MaxScale.X = (120.0f);
			m_PtrMenuParts.m_MinScaleTheta.X = (0.0f);
			m_PtrMenuParts.m_MaxScaleTheta.X = (0.0f);
			m_PtrMenuParts.m_MinLaunchTime = (0.1f);
			m_PtrMenuParts.m_MaxLaunchTime = (0.1f);
			m_PtrMenuParts.m_MinLaunchCount = (1);
			m_PtrMenuParts.m_MaxLaunchCount = (1);
			m_PtrMenuParts.m_Alpha = (1.0f);
			m_PtrMenuParts.m_DAlpha = (0.0f);
			m_PtrMenuParts.m_Red = (1.0f);
			m_PtrMenuParts.m_DRed = (0.0f);
			m_PtrMenuParts.m_Green = (1.0f);
			m_PtrMenuParts.m_DGreen = (0.0f);
			m_PtrMenuParts.m_Blue = (1.0f);
			m_PtrMenuParts.m_DBlue = (0.0f);
			m_PtrMenuParts.m_MinLife = (6.0f);
			m_PtrMenuParts.m_MaxLife = (6.0f);
			m_PtrMenuParts.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_ColStar;
			m_PtrMenuParts.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_ACC_SCALE_ROT_A);
			m_PtrMenuParts.m_CircularExplosion = false;  
			m_PtrMenuParts.m_RenderSeperate = false;
			m_PtrMenuParts.m_ZWrites = false;
			m_PtrMenuParts.m_ZTest = false;	
			m_PtrMenuParts.Stop();
		}
		
		public void Update( float frame_time)
		{
			switch (m_GameState)
			{
			case e_GameState.e_GS_Intro:				
				// Creating the emitter here ensures it exists before any menu state renders or
				// updates it.
				if (m_PtrMenuParts==null)
				{
					SetUpMenuParts();
				}
				m_IntroLogo.Update(frame_time);
				if (!m_IntroLogo.IsAlive())
				{
					m_MainMenu.Reset();
					m_GameState = e_GameState.e_GS_MainMenu;
					m_PtrMenuParts.Start(0xffffffff);					
				}
				break;
			case e_GameState.e_GS_MainMenu:
				m_MainMenu.Update(frame_time);
				if (!m_MainMenu.IsAlive())
				{
					//switch on the selection that caused the screen to exit
					switch (m_MainMenu.GetState())
					{
					// Selection 0 starts level 0 with a game music track, and 1 to 3 open the
					// tutorial, high scores and options. Any other value leaves the state
					// unchanged.
					case 0:
						m_GameState = e_GameState.e_GS_Game;
						m_GameCube.SetUpForLevel(0);		
						CSoundEngine.PlayMusic(CSoundEngine.e_SE_MusicTracks.e_SEMT_RandomGameTrack);
						break;
					case 1:
						m_TutorialScreen.Reset();
						m_GameState = e_GameState.e_GS_Tutorial;
						break;
					case 2:
						m_HiScoreScreen.Reset();
						m_GameState = e_GameState.e_GS_HiScore;	
						break;
					case 3:
						m_OptionsScreen.Reset();
						m_GameState = e_GameState.e_GS_Options;
						break;					
					}					
				}
				else
				{
					// While the menu fades toward the game, launching stops and existing particles
					// fade. None are left by the time the game state stops drawing them.
					if (m_MainMenu.IsFadingToGame())
					{
						m_PtrMenuParts.Stop();
						m_PtrMenuParts.FadeOut(-2.0f);
					}
				}				
				break;
			case e_GameState.e_GS_Tutorial:
				m_TutorialScreen.Update(frame_time);
				if (!m_TutorialScreen.IsAlive())
				{
					m_MainMenu.Reset();
					m_GameState = e_GameState.e_GS_MainMenu;	
				}				
				break;
			case e_GameState.e_GS_HiScore:
				m_HiScoreScreen.Update(frame_time);
				if (!m_HiScoreScreen.IsAlive())
				{
					m_MainMenu.Reset();
					m_GameState = e_GameState.e_GS_MainMenu;	
				}
				break;
			case e_GameState.e_GS_Options:
				m_OptionsScreen.Update(frame_time);
				if (!m_OptionsScreen.IsAlive())
				{
					m_MainMenu.Reset();
					m_GameState = e_GameState.e_GS_MainMenu;	
				}
				break;
			case e_GameState.e_GS_Game:
				m_GameCube.Update(frame_time);	
				// Leaving a game goes to the high-score screen, not the menu, and hands it the
				// final score to check. The title music replaces the game track and the menu
				// particles restart.
				if (m_GameCube.BackToMainMenu())
				{
					m_HiScoreScreen.SetPotentialNewScore(m_GameCube.GetScore());
					m_HiScoreScreen.Reset();
					CSoundEngine.StopMusic(true);
					CSoundEngine.PlayMusic(CSoundEngine.e_SE_MusicTracks.e_SEMT_Title);
					m_GameState = e_GameState.e_GS_HiScore;	
					m_PtrMenuParts.Start(0xffffffff);
				}
				break;
			}
			// This is tested after the switch, so a screen entered this frame already has its
			// particles advanced.
			if (m_GameState>e_GameState.e_GS_Intro&&m_GameState<e_GameState.e_GS_Game)
			{
				m_PtrMenuParts.Update(frame_time,0);
			}
		}

		/// <summary>
		/// Order matters: the range checks in Update and Render treat every value strictly between
		/// Intro and Game as a menu-style screen.
		/// </summary>
		enum e_GameState:int
		{
			e_GS_Intro,
			e_GS_MainMenu,
			e_GS_Tutorial,
			e_GS_HiScore, 
			e_GS_Options,
			e_GS_Game,			
		};
		private const float PI = 3.14159265f;
		private const float PIby2 = 1.5707963f;
		
		e_GameState m_GameState;

		CCubixxCube m_GameCube;
		CMainMenu m_MainMenu;
		CHiScoreScreen m_HiScoreScreen;
		CTutorialScreen m_TutorialScreen;
		CIntroLogo m_IntroLogo;
		COptionsScreen m_OptionsScreen;

		CParticleEmitter m_PtrMenuParts;
	}
}
