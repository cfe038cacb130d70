// Stand-in for the PlayStation Mobile SDK pad: it reads the pad from standard input.
using System;
using System.Globalization;

namespace Sce.PlayStation.Core.Input
{
	[Flags]
	public enum GamePadButtons { Left = 1, Up = 2, Right = 4, Down = 8, Cross = 16, Triangle = 32, Start = 64 }

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public float AnalogLeftX;
		public float AnalogLeftY;
	}

	/// <summary>
	/// One input line per step: "[N] [Button ...] [LX=f] [LY=f]" holds those buttons and stick
	/// values for N frames (default 1); an empty line is one frame with nothing held. The program
	/// ends with exit code 0 when standard input ends.
	/// </summary>
	public static class GamePad
	{
		static GamePadData m_Held;
		static GamePadButtons m_Previous;
		static int m_FramesLeft;

		public static GamePadData GetData(int index)
		{
			if (m_FramesLeft <= 0)
			{
				string line = Console.ReadLine();
				if (line == null)
				{
					System.Environment.Exit(0);
				}
				m_Held = new GamePadData();
				m_FramesLeft = 1;
				foreach (string token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				{
					if (int.TryParse(token, out int frames)) m_FramesLeft = frames;
					else if (token.StartsWith("LX=")) m_Held.AnalogLeftX = float.Parse(token.Substring(3), CultureInfo.InvariantCulture);
					else if (token.StartsWith("LY=")) m_Held.AnalogLeftY = float.Parse(token.Substring(3), CultureInfo.InvariantCulture);
					else m_Held.Buttons |= Enum.Parse<GamePadButtons>(token);
				}
			}
			m_FramesLeft--;
			GamePadData data = m_Held;
			data.ButtonsDown = data.Buttons & ~m_Previous;
			m_Previous = data.Buttons;
			return data;
		}
	}
}
