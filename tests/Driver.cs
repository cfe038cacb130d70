using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cubixx_Mobile;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Xunit;

// The game keeps its state in static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cubixx_Mobile.Tests
{
	/// <summary>
	/// Starts the game as AppMain.Initialize does and steps it as AppMain.Update and Render do,
	/// with the pad fed straight to CControlInput instead of read from standard input.
	/// </summary>
	public class Driver
	{
		public const string SaveFile = "/Documents/savedata.dat";

		public readonly CCubixxGame Game;
		readonly GraphicsContext m_Gfx;
		GamePadButtons m_Held;
		public readonly StringWriter Played = new StringWriter();

		public Driver(bool fresh_save = true)
		{
			if (fresh_save)
			{
				File.Delete(SaveFile);
			}
			AppMain.Initialize();
			Game = (CCubixxGame)Field(typeof(AppMain), null, "m_GameObject");
			m_Gfx = (GraphicsContext)Field(typeof(AppMain), null, "graphics");
			Console.SetOut(Played);
		}

		public void Step(int frames = 1, GamePadButtons held = 0, float lx = 0, float ly = 0)
		{
			for (int i = 0; i < frames; i++)
			{
				GamePadData pad = new GamePadData { Buttons = held, ButtonsDown = held & ~m_Held, AnalogLeftX = lx, AnalogLeftY = ly };
				m_Held = held;
				CControlInput.Update(pad);
				CSoundEngine.Update();
				Game.Update(0.033333f);
				Game.Render(m_Gfx);
			}
		}

		/// <summary>One frame with the buttons down, then one with nothing held.</summary>
		public void Press(GamePadButtons b)
		{
			Step(1, b);
			Step(1);
		}

		public string State { get { return Field(Game, "m_GameState").ToString(); } }

		public object Cube { get { return Field(Game, "m_GameCube"); } }
		public CGameHud Hud { get { return (CGameHud)Field(Cube, "m_GameHUD"); } }
		public CPlayerOnCube Player { get { return (CPlayerOnCube)Field(Cube, "m_Player"); } }

		/// <summary>Steps until the state is reached, and fails after max frames.</summary>
		public void StepUntil(string state, int max = 600)
		{
			for (int i = 0; i < max && State != state; i++)
			{
				Step();
			}
			Assert.Equal(state, State);
		}

		/// <summary>From the intro to a main menu that takes input.</summary>
		public void ToMenu()
		{
			StepUntil("e_GS_MainMenu");
			Step(20);
		}

		/// <summary>Picks a main menu entry by index (0 is Start) and waits for its screen.</summary>
		public void Choose(int entry, string state)
		{
			for (int i = 0; i < entry; i++)
			{
				Press(GamePadButtons.Down);
			}
			Press(GamePadButtons.Cross);
			StepUntil(state);
		}

		/// <summary>A started game, past the first frames of its fade-in.</summary>
		public void ToGame()
		{
			ToMenu();
			Choose(0, "e_GS_Game");
			Step(5);
		}

		public static object Field(object o, string name)
		{
			return Field(o.GetType(), o, name);
		}

		public static object Field(Type t, object o, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					return f.GetValue(o);
				}
			}
			throw new MissingFieldException(name);
		}

		/// <summary>The text a CFont was last given, read back from its glyph codes.</summary>
		public static string Text(CFont font)
		{
			int len = (int)Field(font, "m_StrLen");
			int[] codes = (int[])Field(font, "m_CharCode");
			return new string(codes.Take(len).Select(font.GetLetterAtID).ToArray());
		}
	}
}
