// Stand-in for the PlayStation Mobile SDK audio: no device plays anything; each Play prints
// "play <path> volume <v>" so a run shows what the game plays.
using System;
using System.Globalization;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }
	public enum BgmStatus { Stopped, Playing }

	public class Sound
	{
		readonly string m_Path;

		public Sound(string path) { ApplicationFile.Find(path); m_Path = path; }
		public SoundPlayer CreatePlayer() { return new SoundPlayer(m_Path); }
	}

	public class Bgm
	{
		readonly string m_Path;

		public Bgm(string path) { ApplicationFile.Find(path); m_Path = path; }
		public BgmPlayer CreatePlayer() { return new BgmPlayer(m_Path); }
	}

	public class SoundPlayer : IDisposable
	{
		readonly string m_Path;
		bool m_Playing;

		internal SoundPlayer(string path) { m_Path = path; }
		public bool Loop { get; set; }
		public float Volume { get; set; }
		/// <summary>A one-shot has already reached its end; a looping player never does.</summary>
		public double Position { get { return Loop ? 0 : Length; } }
		public double Length { get { return 1; } }
		/// <summary>A looping player plays from Play until Stop; a one-shot ends at once.</summary>
		public SoundStatus Status { get { return m_Playing && Loop ? SoundStatus.Playing : SoundStatus.Stopped; } }
		public void Play() { m_Playing = true; Played(m_Path, Volume); }
		public void Stop() { m_Playing = false; }
		public void Dispose() { }

		internal static void Played(string path, float volume)
		{
			Console.WriteLine("play " + path + " volume " + volume.ToString("0.##", CultureInfo.InvariantCulture));
		}
	}

	public class BgmPlayer : IDisposable
	{
		readonly string m_Path;
		bool m_Playing;

		internal BgmPlayer(string path) { m_Path = path; }
		public bool Loop { get; set; }
		public float Volume { get; set; }
		public BgmStatus Status { get { return m_Playing && Loop ? BgmStatus.Playing : BgmStatus.Stopped; } }
		public void Play() { m_Playing = true; SoundPlayer.Played(m_Path, Volume); }
		public void Stop() { m_Playing = false; }
		public void Dispose() { }
	}
}
