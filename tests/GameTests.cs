using Cubixx_Mobile;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Xunit;

namespace Cubixx_Mobile.Tests
{
	public class GameTests
	{
		/// <summary>Leaves the left edge with Cross held and draws a loop that crosses itself.</summary>
		static void CrossOwnLine(Driver d)
		{
			d.Step(2, GamePadButtons.Right | GamePadButtons.Cross);
			d.Step(15, GamePadButtons.Right);
			d.Step(8, GamePadButtons.Up);
			d.Step(8, GamePadButtons.Left);
			d.Step(15, GamePadButtons.Down);
		}

		[Fact]
		public void PlayerMovesAlongAnEdgeAndLeavesItOnlyWithCross()
		{
			Driver d = new Driver();
			d.ToGame();
			d.Step(20, GamePadButtons.Up);
			Assert.True(d.Player.GetPos().Y > 0.3f);
			d.Step(20, GamePadButtons.Right);
			Assert.Equal(-1.0f, d.Player.GetPos().X);
			Assert.Equal(CPlayerOnCube.e_mode.e_MOnLine, d.Player.GetPlayerMode());
		}

		[Fact]
		public void ClaimingAnAreaScoresAndFeedsTheLavaBall()
		{
			Driver d = new Driver();
			d.ToGame();
			CLavaBall lava = (CLavaBall)Driver.Field(d.Cube, "m_LavaBall");
			Vector4 start_light = lava.GetLightCol();

			// Up near the top edge, away from the enemy in the middle, then cut across the face.
			d.Step(36, GamePadButtons.Up);
			d.Step(2, GamePadButtons.Right | GamePadButtons.Cross);
			d.Step(10, GamePadButtons.Right);
			// The line drawn so far, its newest piece included, is on the face's texture.
			CCubixxFace cut = (CCubixxFace)Driver.Field(d.Player, "m_TempFaceTexture");
			Assert.Equal((uint[])Driver.Field(cut, "m_TextureData"), (uint[])Driver.Field(cut.GetTexture(), "m_Pixels"));
			d.Step(75, GamePadButtons.Right);
			d.Step(30);

			Assert.True(d.Hud.GetPercComplete() > 0.0f);
			Assert.True(d.Hud.GetScore() > 0);
			string played = d.Played.ToString();
			Assert.Contains("play /Application/Sound/complete_area.wav", played);
			Assert.Contains("play /Application/Sound/Heartbeat.wav", played);
			Assert.True(lava.GetLightCol().R > start_light.R);

			lava.SetDying(false);
			Assert.Equal(start_light.R, lava.GetLightCol().R);
		}

		[Fact]
		public void EnemyReachingThePlayerCostsALife()
		{
			Driver d = new Driver();
			d.ToGame();
			d.Step(90);
			// The fuse runs along the new line and catches a player who stops on it.
			d.Step(2, GamePadButtons.Right | GamePadButtons.Cross);
			d.Step(10, GamePadButtons.Right);
			d.Step(150);
			Assert.Equal(2, Driver.Field(d.Hud, "m_Lives"));
			Assert.Contains("play /Application/Sound/player_dead.wav", d.Played.ToString());
		}

		[Fact]
		public void LosingTheLastLifeLeadsToTheHighScores()
		{
			Driver d = new Driver();
			d.ToGame();
			for (int i = 0; i < 3; i++)
			{
				d.Step(40);
				CrossOwnLine(d);
			}
			Assert.True(d.Hud.IsGameOver());
			// Stopping the music at once during its game-over fade ends the fade too.
			CSoundEngine.StopMusic(true);
			d.StepUntil("e_GS_HiScore");
		}

		[Fact]
		public void StartPausesAndResumes()
		{
			Driver d = new Driver();
			d.ToGame();
			d.Press(GamePadButtons.Start);
			d.Step(20, GamePadButtons.Up);
			Assert.Equal(0.0f, d.Player.GetPos().Y);
			d.Press(GamePadButtons.Start);
			d.Step(20, GamePadButtons.Up);
			Assert.True(d.Player.GetPos().Y > 0.0f);
		}

		[Fact]
		public void CompletedLevelLeadsIntoTheNextLevel()
		{
			Driver d = new Driver();
			d.ToGame();
			// A claim that meets the first level's target of half the cube.
			d.Hud.AddPercCompleteForFace(e_Face.e_FFront, 3.0f);
			for (int i = 0; i < 400 && d.Hud.GetLevel() == 0; i++)
			{
				d.Step();
			}
			Assert.Equal(1, d.Hud.GetLevel());
			Assert.Contains("play /Application/Sound/LevelExplode.wav", d.Played.ToString());
			d.Step(20, GamePadButtons.Up);
			Assert.True(d.Player.GetPos().Y > 0.0f);
		}

		[Fact]
		public void PlayerMovesAgainOnceAFaceSlideStops()
		{
			Driver d = new Driver();
			d.ToGame();
			// Only a black island ringed in white is left in the middle of the front face, so it
			// slides down until it meets the border.
			CCubixxFace face = ((CCubixxFace[])Driver.Field(d.Cube, "m_FaceData"))[0];
			for (int y = 1; y < 127; y++)
			{
				for (int x = 1; x < 127; x++)
				{
					bool outside = x < 32 || x > 96 || y < 32 || y > 96;
					bool ring = x == 32 || x == 96 || y == 32 || y == 96;
					face.SetPixelColAt(x, y, outside ? CCubixxFace.COL_DEAD : ring ? CCubixxFace.COL_WHITE : CCubixxFace.COL_BLACK);
				}
			}
			face.IslandTest();
			d.Step(90);
			Assert.Equal(CCubixxFace.COL_DEAD, face.GetPixelColAt(64, 40));
			Assert.Equal(e_Slide_Dir.e_SD_None, face.GetSlideDir());

			float y_after_slide = d.Player.GetPos().Y;
			d.Step(10, GamePadButtons.Up);
			Assert.True(d.Player.GetPos().Y > y_after_slide);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SlideBringsDeadPixelsInBehindTheTrailingEdge(bool right)
		{
			// Right held slides right; nothing held falls back to a slide down.
			CControlInput.Update(new GamePadData { Buttons = right ? GamePadButtons.Right : 0 });
			CCubixxFace face = new CCubixxFace();
			for (int y = 1; y < 127; y++)
			{
				for (int x = 1; x < 127; x++)
				{
					face.SetPixelColAt(x, y, (right ? x : y) == 1 ? CCubixxFace.COL_WHITE : CCubixxFace.COL_DEAD);
				}
			}
			face.IslandTest();
			face.Update(0.5f);

			// The white line beside the trailing edge moves on one pixel and is not smeared.
			Assert.Equal(CCubixxFace.COL_DEAD, right ? face.GetPixelColAt(1, 64) : face.GetPixelColAt(64, 1));
			Assert.Equal(CCubixxFace.COL_WHITE, right ? face.GetPixelColAt(2, 64) : face.GetPixelColAt(64, 2));
		}

		[Fact]
		public void AFull100000PointsGivesALifeWithItsSound()
		{
			Driver d = new Driver();
			CGameHud hud = new CGameHud();
			hud.Reset();
			hud.AddScore(99999);
			Assert.DoesNotContain("extra_life.wav", d.Played.ToString());
			hud.AddScore(1);
			Assert.Contains("play /Application/Sound/extra_life.wav", d.Played.ToString());
			for (int i = 0; i < 3; i++)
			{
				hud.PlayerDied();
			}
			Assert.False(hud.IsGameOver());
		}

		[Fact]
		public void ExpiringSparkLineTakesNoVertices()
		{
			CParticle p = new CParticle();
			p.m_LifeTimer = 0.01f;
			int vert_off = 0;
			float[] pos = new float[18];
			float[] col = new float[24];
			Assert.True(p.Update_ET_VEL_ARGB_LINE(0.1f, ref vert_off, ref pos, ref col));
			Assert.Equal(0, vert_off);
		}
	}
}
