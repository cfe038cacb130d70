using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Cubixx_Mobile
{
	public class AppMain
	{
		static GraphicsContext graphics;
		static System.Diagnostics.Stopwatch m_StopWatch;
		static CCubixxGame m_GameObject;

		public static void Main (string[] args)
		{
			Initialize ();

			// Runs until the platform ends the process; each pass pumps system events, then does
			// one fixed-step update and one render.
			while (true) {
				SystemEvents.CheckEvents ();

				Update ();
				Render ();
			}
		}

		public static void Initialize ()
		{
			// Set up the graphics system
			graphics = new GraphicsContext();
			
			// Shaders are set up before anything that draws, so the game objects created later can
			// use them.
			CShaderManager.SetUp(graphics);
			
			//	Set up the projection
			int w = graphics.Screen.Rectangle.Width;
			int h = graphics.Screen.Rectangle.Height;		
			// Camera aspect comes from the screen size, e.g. 960x544 gives about 1.76.
			CCamera.m_Aspect = (float)w / (float)h;
			
			// Set some defaults for OpenGL ES 2.0
			graphics.Enable(EnableMode.ScissorTest);
			graphics.SetScissor(graphics.GetViewport());
			graphics.Enable(EnableMode.Blend);
			graphics.Enable( EnableMode.CullFace) ;
			
			// Clockwise faces count as back faces and are culled, so quads must be wound to face
			// the camera.
			graphics.SetCullFace( CullFaceMode.Back, CullFaceDirection.Cw ) ;
			graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha ); 
			
			//Background Clear Color
			graphics.SetClearColor(0.0f, 0.0f, 0.0f, 1.0f);
			
			//Update Timing
			m_StopWatch = new System.Diagnostics.Stopwatch();						
			m_StopWatch.Start();
			
			//Initialise String Lookup
			CStringLookup.Setup();
			// Saved settings load before the sound engine so the stored volumes apply before the
			// title music starts.
			CSaveManager.LoadData();
			//	Setup Sound Engine
			CSoundEngine.SetVolumes(CSaveManager.GetSFXVol(), 
									CSaveManager.GetMusicVol());
			m_GameObject = new CCubixxGame();
			m_GameObject.Setup();

			CSoundEngine.PlayMusic(CSoundEngine.e_SE_MusicTracks.e_SEMT_Title);
		}

		/// <summary>
		/// The step is always 1/30 s whatever time really passed, so a slow frame slows the game
		/// instead of skipping ahead.
		/// </summary>
		public static void Update ()
		{
			// Retrieve the latest input device data
			var gamePadData = GamePad.GetData (0);
			
			//Input Device
			CControlInput.Update(gamePadData);
			
			//Sound Engine
			CSoundEngine.Update();

			//Set Fixed Timestep
			float l_DeltaTime = 0.033333f;
			
			//Game Update/Render
			m_GameObject.Update(l_DeltaTime);
		}

		public static void Render ()
		{
			//	Render
			m_GameObject.Render(graphics);

			// Check that at least 1 / 30 of a second has passed since the update started.
			while (m_StopWatch.Elapsed.TotalSeconds < 0.033333333)
			{
				// Yield for a bit to save CPU/GPU time.
				System.Threading.Thread.Sleep(0);
			}
			
			// Present the frame buffer on the display.
			graphics.SwapBuffers();
			
			// Time how long this last update/render 'frame' took
			m_StopWatch.Stop();
			// The timer restarts right after the swap, so each frame's 1/30 s wait counts from the
			// previous present.
			m_StopWatch.Reset();
			m_StopWatch.Start();
			
		}
	}
}
