/*
 * Tests the front end through the Driver: a test starts the game, usually from a deleted save
 * file, moves through the intro and main menu with pad presses, and checks screen states, played
 * sounds, the save file and the high-score table. Private fields are read by reflection. Between
 * calls to CSaveManager, the save file on disk is the only state these tests rely on.
 */
using System.Globalization;
using System.IO;
using Cubixx_Mobile;
using Sce.PlayStation.Core.Input;
using Xunit;

namespace Cubixx_Mobile.Tests
{
	public class FrontEndTests
	{
		[Fact]
		public void IntroReachesTheMainMenu()
		{
			Driver d = new Driver();
			// At the Driver's step of 0.033333 s, 100 frames is about 3.3 seconds of game time,
			// and the intro must still be showing at that point.
			d.Step(100);
			Assert.Equal("e_GS_Intro", d.State);
			d.StepUntil("e_GS_MainMenu");
		}

		[Theory]
		[InlineData(1, "e_GS_Tutorial")]
		[InlineData(2, "e_GS_HiScore")]
		[InlineData(3, "e_GS_Options")]
		public void MenuChoiceOpensItsScreenAndCrossReturns(int entry, string screen)
		{
			Driver d = new Driver();
			d.ToMenu();
			d.Choose(entry, screen);
			// Twenty idle frames let the opened screen start taking input, as ToMenu does for the
			// menu.
			d.Step(20);
			d.Press(GamePadButtons.Cross);
			d.StepUntil("e_GS_MainMenu");
		}

		[Fact]
		public void StartGameOpensLevelOne()
		{
			Driver d = new Driver();
			d.ToGame();
			// Levels count from 0, so the first level reads as 0.
			Assert.Equal(0, d.Hud.GetLevel());
			Assert.Contains("play /Application/Sound/NewStage.wav", d.Played.ToString());
		}

		[Fact]
		public void OptionsSaveTheChangedVolumes()
		{
			Driver d = new Driver();
			d.ToMenu();
			d.Choose(3, "e_GS_Options");
			d.Step(20);
			// Left lowers the SFX volume from 1.0 to 0.95. Down moves to the music entry, and two
			// more Lefts lower it from 1.0 to 0.9, so each press is a step of 0.05.
			d.Press(GamePadButtons.Left);
			d.Press(GamePadButtons.Down);
			d.Press(GamePadButtons.Left);
			d.Press(GamePadButtons.Left);
			d.Press(GamePadButtons.Cross);
			d.StepUntil("e_GS_MainMenu");

			Assert.True(File.Exists(Driver.SaveFile));
			// Setting both volumes to 1 first means the asserted values can only come from the
			// file that LoadData reads.
			CSaveManager.SetVols(1, 1);
			CSaveManager.LoadData();
			Assert.Equal(0.95f, CSaveManager.GetSFXVol(), 3);
			Assert.Equal(0.9f, CSaveManager.GetMusicVol(), 3);
		}

		[Theory]
		[InlineData(new byte[] { 1, 0, 0, 0, 99, 0, 0, 0 })]
		[InlineData(new byte[] { 1, 0 })]
		public void CorruptSaveKeepsTheDefaults(byte[] data)
		{
			// Neither byte set gives a valid save, so after LoadData the built-in defaults must
			// still hold: full SFX volume, and a top score of 5000000 under RIC.
			File.WriteAllBytes(Driver.SaveFile, data);
			CSaveManager.LoadData();
			Assert.Equal(1.0f, CSaveManager.GetSFXVol());
			Assert.Equal(5000000, CSaveManager.GetSaveData().m_Scores[0]);
			Assert.Equal("RIC", new string(CSaveManager.GetSaveData().m_Names[0]));
		}

		[Fact]
		public void FrenchSystemLanguageGivesFrenchMenu()
		{
			CultureInfo before = CultureInfo.CurrentUICulture;
			try
			{
				// The Driver is built after the culture changes, so the strings are chosen for
				// French. The finally block restores the culture and calls Setup again, so later
				// tests get strings for the original language.
				CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
				Driver d = new Driver();
				CFont[] entries = (CFont[])Driver.Field(Driver.Field(d.Game, "m_MainMenu"), "m_MainMenuStrings");
				Assert.Equal("JOUER", Driver.Text(entries[0]));
				Assert.Equal("MEILLEURS SCORES", CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_HighScores));
			}
			finally
			{
				CultureInfo.CurrentUICulture = before;
				CStringLookup.Setup();
			}
		}

		[Fact]
		public void QualifyingScorePushesTheTableDownAndSavesTheName()
		{
			Driver d = new Driver();
			d.ToMenu();
			CHiScoreScreen hs = (CHiScoreScreen)Driver.Field(d.Game, "m_HiScoreScreen");
			// 2500000 ranks fourth, above the 2000000 entry, which moves down to place five.
			hs.SetPotentialNewScore(2500000);
			d.Choose(2, "e_GS_HiScore");

			CFont[] pos = (CFont[])Driver.Field(hs, "m_Pos");
			CFont[] names = (CFont[])Driver.Field(hs, "m_Name");
			CFont[] scores = (CFont[])Driver.Field(hs, "m_Scores");
			Assert.Equal("4.", Driver.Text(pos[3]));
			// The new entry's name stays empty until the player enters it.
			Assert.Equal("", Driver.Text(names[3]));
			Assert.Equal("2500000", Driver.Text(scores[3]));
			Assert.Equal("PJC", Driver.Text(names[4]));
			Assert.Equal("2000000", Driver.Text(scores[4]));
			Assert.Equal("CBX", Driver.Text(names[9]));

			d.Step(20);
			// Three Cross presses enter the three initials, each left at A, which gives AAA in the
			// saved table.
			d.Press(GamePadButtons.Cross);
			d.Press(GamePadButtons.Cross);
			d.Press(GamePadButtons.Cross);
			CSaveManager.LoadData();
			SaveData saved = CSaveManager.GetSaveData();
			Assert.Equal("AAA", new string(saved.m_Names[3]));
			Assert.Equal(2500000, saved.m_Scores[3]);
			Assert.Equal("PJC", new string(saved.m_Names[4]));
			Assert.Equal("CBX", new string(saved.m_Names[9]));

			// A fourth Cross leaves the table for the main menu.
			d.Press(GamePadButtons.Cross);
			d.StepUntil("e_GS_MainMenu");
		}
	}
}
