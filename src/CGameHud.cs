/*
 * Keeps the in-game lives, stage, coverage percentage, score and line combo, and draws them as
 * text and life icons, plus a full-screen fade and a pause message. Reset must run before the
 * first Update or Render: it loads the sound effects once and sets every text line. Update takes
 * the player's mode and frame time, banks combos and rolls the shown score toward the real one,
 * while Render and DrawHudOverlay draw the results. Score, coverage, deaths and stage changes
 * arrive through AddScore, AddAreaScore, AddPercCompleteForFace, PlayerDied, IncLevel and
 * CompletedGame.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{
	
    public class CGameHud
    {
		/// <summary>
		/// Render indexes m_LivesSprite by the life count, so lives must stay at most 9; GainLife
		/// clamps to this.
		/// </summary>
		const int m_MaxLives = 9;
		
		/// <summary>
		/// The game's levels in order; e_LNone counts them, so e_LNone - 1 is the last level.
		/// </summary>
		public enum e_Levels
		{
			e_L1, e_L2, e_L3, e_L4, e_L5, e_L6, e_L7, e_L8, e_L9, e_L10,
			e_L11, e_L12, e_L13, e_L14, e_L15, e_L16, e_L17, e_L18, e_L19, e_L20,
			e_LNone
		}
		
		int m_Lives;
		int m_Level;
		float m_PercTarget;
		float m_PercComplete;
		int m_Score;
		int m_ExtraLifeCount;
		
		// score line counters
		int m_DrawScore;
		/// <summary>
		/// Grows by 64 per unit of move_dist on each new line; it is shown and banked divided by
		/// 10.
		/// </summary>
		float m_LineScore;
		int m_AreaScore;
		/// <summary>
		/// Count of distinct cube faces used in the current line; m_ActiveMultList marks which of
		/// the six faces have already counted.
		/// </summary>
		int m_LineMult;
		/// <summary>
		/// Update calls since the last new-line frame; reaching 9 banks the combo.
		/// </summary>
		int m_BankMCounter;
		/// <summary>
		/// Side-text fade: at 1 the line, area and multiplier text is refreshed at full alpha;
		/// below 1 it counts down to 0 and then clears that text.
		/// </summary>
		float m_AFade;
		
		CFont m_FScore;
		CFont m_FLineScore;
		CFont m_FAreaScore;
		CFont m_FMultiplier;
		CFont m_FStageDetails;
		CFont m_FTargetScore;
		CFont m_FPercComp;
		CFont m_FGameOver;
		
		CSprite m_FullScreenFade;
		float m_FadeAlpha;
		float m_FadeVel;
		
		bool m_Pause = false;
		CFont m_PauseFont;
		bool[] m_ActiveMultList = new bool[6];
		
		bool m_Initialised = false;
		int m_SFX_Combo;
		int m_SFX_CountScore;
		int m_SFX_ExtraLife;
		
		CSprite[] m_LivesSprite = new CSprite[m_MaxLives];
		
		Texture2D m_LifeTexture;
		Texture2D m_BlackTexture;
		Texture2D m_WhiteTexture;
		
		Texture2D m_OverlayTexture;
		
		public CGameHud()
		{
			m_Initialised = false;
			// set up the sprites
			m_LivesSprite[0] = new CSprite();
			m_LivesSprite[1] = new CSprite();
			m_LivesSprite[2] = new CSprite();
			m_LivesSprite[3] = new CSprite();
			m_LivesSprite[4] = new CSprite();
			m_LivesSprite[5] = new CSprite();
			m_LivesSprite[6] = new CSprite();
			m_LivesSprite[7] = new CSprite();
			m_LivesSprite[8] = new CSprite();
			m_FullScreenFade = new CSprite();
			
			// set up the fonts
			m_FScore = new CFont();
			m_FLineScore = new CFont();
			m_FAreaScore = new CFont();
			m_FMultiplier = new CFont();
			m_FStageDetails = new CFont();
			m_FTargetScore = new CFont();
			m_FPercComp = new CFont();			
			m_FGameOver = new CFont();
			
			m_PauseFont = new CFont();
			
			// Icons start at x 232 and grow outward alternately left and right in 20-pixel steps
			// as the life count rises.
			m_LivesSprite[0].SetUpSprite(232, 10, 32,32);
			m_LivesSprite[1].SetUpSprite(212, 10, 32,32);
			m_LivesSprite[2].SetUpSprite(252, 10, 32,32);
			// 1st set
			m_LivesSprite[3].SetUpSprite(192, 10, 32,32);
			m_LivesSprite[4].SetUpSprite(272, 10, 32,32);
			m_LivesSprite[5].SetUpSprite(172, 10, 32,32);
			// 2nd set
			m_LivesSprite[6].SetUpSprite(292, 10, 32,32);
			m_LivesSprite[7].SetUpSprite(152, 10, 32,32);
			m_LivesSprite[8].SetUpSprite(312, 10, 32,32);

			m_FullScreenFade.SetUpSprite(0, 0, 480, 272);

			m_FScore.Setup(true);
			m_FLineScore.Setup(true);
			m_FAreaScore.Setup(true);
			m_FMultiplier.Setup(true);
			m_FStageDetails.Setup(true);
			m_FTargetScore.Setup(true);
			m_FPercComp.Setup(true);			
			m_FGameOver.Setup(true);
			
			m_FScore.SetPosition( new Vector2(2, -14), CFont.e_F_Align.e_FA_Left);
			m_FLineScore.SetPosition(new Vector2(2,8), CFont.e_F_Align.e_FA_Left);
			m_FAreaScore.SetPosition(new Vector2(2,24), CFont.e_F_Align.e_FA_Left);
			m_FMultiplier.SetPosition(new Vector2(2,40), CFont.e_F_Align.e_FA_Left);
			m_FStageDetails.SetPosition(new Vector2(2,240), CFont.e_F_Align.e_FA_Left);
			m_FTargetScore.SetPosition(new Vector2(478,240), CFont.e_F_Align.e_FA_Right);
			m_FPercComp.SetPosition(new Vector2(478,-14), CFont.e_F_Align.e_FA_Right);
			m_FGameOver.SetPosition(new Vector2(480*1f/2f, 272*1f/2f-24f), CFont.e_F_Align.e_FA_Centre);					
			
			// No text is set yet, so this only stores the scale that later SetString calls use.
			m_FLineScore.SetScale(0.7f);
			m_FAreaScore.SetScale(0.7f);
			m_FMultiplier.SetScale(0.7f);
			
			m_LifeTexture = new Texture2D("/Application/Resources/Life.png", false);
			m_BlackTexture = new Texture2D("/Application/Resources/black.png", false);
			m_WhiteTexture = new Texture2D("/Application/Resources/white.png", false);
			m_OverlayTexture = m_BlackTexture;
			
		}
		
		public void LoseLife()
		{
			m_Lives--;
		}
		
		public void GainLife()
		{
			// The extra-life sound plays even when already at the cap.
			m_Lives = Math.Min(m_Lives+1, m_MaxLives);
			CSoundEngine.PlaySample(m_SFX_ExtraLife, false);
		}
		
		public void AddAreaScore(int a_s)
		{
			m_AreaScore += a_s;
		}

		public bool IsGameOver()
		{
			// Also true after CompletedGame, which sets lives to 0.
			return (m_Lives <= 0);
		}

		public bool IsLevelComplete()
		{
			return (m_PercComplete >= m_PercTarget);
		}
		
		public float GetPercComplete()
		{
			return m_PercComplete;
		}
		
		public float GetPercTarget()
		{
			return m_PercTarget;
		}
		
		public float GetFullScreenFade()
		{
			return m_FadeAlpha;
		}
		
		public void SetFullScreenOverlayColour(bool white)
		{
			if(white)
			{
				m_OverlayTexture = m_WhiteTexture;
			}
			else
			{
				m_OverlayTexture = m_BlackTexture;
			}
		}
		
		public void SetUpFullScreenFade(float alpha, float avel = 0)
		{
			m_FadeAlpha = alpha;
			m_FadeVel = avel;			
		}
		
		public int GetScore()
		{
			return m_Score;
		}
		
		public int GetLevel()
		{
			return m_Level;
		}
		
		public void SetPaused(bool p)
		{
			
			m_Pause = p;
		}
		
		public void Reset()
		{

			// Sound effects are loaded on the first Reset only, and their handles are kept for
			// later games.
			if(!m_Initialised)
			{
				m_SFX_Combo = CSoundEngine.LoadSoundEffect("/Application/Sound/Combo.wav",
				                                           false, 						// no looping
				                                           0);
			
				m_SFX_CountScore = CSoundEngine.LoadSoundEffect("/Application/Sound/CountScore.wav",
				                                           false, 						// no looping
				                                           1);
				
				m_SFX_ExtraLife = CSoundEngine.LoadSoundEffect("/Application/Sound/extra_life.wav",
				                                           false, 						// no looping
				                                           0);
				m_Initialised = true;
			}
			
			m_FadeAlpha = 1.0f;
			m_FadeVel = -1.0f;
			m_Lives = 3;
			m_Level = 0;
			m_PercTarget = GetPercTargetFromLevel(0);
			m_PercComplete = 0;
			m_Score = 0;
			m_ExtraLifeCount = 0;
			
			m_DrawScore = 0;
			m_LineScore = 0;
			m_LineMult = 0;
			ResetMultilpier();
			
			m_FScore.SetString("0");
			m_FLineScore.SetString("");
			m_FAreaScore.SetString("");
			m_FMultiplier.SetString("");
			string s = CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Stage) + " 1";
			m_FStageDetails.SetString(s);
			// The hard-coded 50% text must match GetPercTargetFromLevel(0).
			s = CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Target)  + " 50%";
			m_FTargetScore.SetString(s);
			m_FPercComp.SetString("0%");
			m_FGameOver.SetString("");
			
			// m_FGameOver was emptied just above, so this scale only takes effect when its next
			// message is set.
			CStringLookup.e_Langs l = CStringLookup.GetLang();
			
			// Spanish string length is very long
			if(l == CStringLookup.e_Langs.e_Spa)
				m_FGameOver.SetScale(1.5f);
			else
				m_FGameOver.SetScale(2.0f);
			
			m_PauseFont.Setup(true);
			m_PauseFont.SetPosition(new Vector2(480f/2f, 272f/2f), 
			                                CFont.e_F_Align.e_FA_Centre);
			m_PauseFont.SetScale(1.5f);
			m_PauseFont.SetString( CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Paused));
			
			m_Pause = false;
		}
		
		/// <summary>
		/// The level is a zero-based index; each band of five levels raises the fraction to cover,
		/// and every index from 15 up needs 0.75.
		/// </summary>
		private float GetPercTargetFromLevel(int level)
		{
			switch(level)
			{
			case 0:		// Levels 1-5
			case 1:
			case 2:
			case 3:
			case 4:
				return 0.5f;
			case 5:		// Levels 6-10
			case 6:
			case 7:
			case 8:
			case 9:
				return 0.6f;
			case 10:		// Levels 11-15
			case 11:
			case 12:
			case 13:
			case 14:
				return 0.7f;
			default:
				return 0.75f;
			}
		}
		
    	public void Render(GraphicsContext gfx) 
    	{	
    		// Fonts and life icons share the basic shader with the default sprite matrix, set once
    		// before any of them draws.
    		CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_BasicShader);

    		Matrix4 ortho = CSprite.GetDefaultMatrix();
    		CShaderManager.SetShaderMatrix( CShaderManager.e_Shaders.e_BasicShader, ref ortho) ;
				
    		// Draw fonts on screen
    		m_FScore.Render(gfx);
    		m_FLineScore.Render(gfx);
    		m_FAreaScore.Render(gfx);
    		m_FMultiplier.Render(gfx);
    		m_FStageDetails.Render(gfx);
    		m_FTargetScore.Render(gfx);
    		m_FPercComp.Render(gfx);
    		m_FGameOver.Render(gfx);

			// draw the lives
			for(int i=0;i<m_Lives;i++)
			{				
				m_LivesSprite[i].Render(gfx, m_LifeTexture);
			}
    	}
			
		public void DrawHudOverlay(GraphicsContext gfx)
		{
			// Covers the whole 480 by 272 screen with the fade shader at m_FadeAlpha, in black or
			// white per SetFullScreenOverlayColour; skipped when fully clear.
			if(m_FadeAlpha > 0)
			{
				CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);

				Matrix4 ortho = CSprite.GetDefaultMatrix();
				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader, ref ortho);			
				CShaderManager.SetFadeShaderAlpha(m_FadeAlpha);
			
				m_FullScreenFade.Render(gfx, m_OverlayTexture);				
			}
			
			// The pause text is drawn after the overlay so it stays readable on top of it.
			if(m_Pause)
			{
				CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_BasicShader);
				
				Matrix4 ortho = CSprite.GetDefaultMatrix();
				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_BasicShader, ref ortho);			
				
				m_PauseFont.Render(gfx);
			}
		}
		
		public void Update(float frame_time, CPlayerOnCube.e_mode player_state,
		                   e_Face face, float move_dist)
		{
			// The fade moves by m_FadeVel per unit of frame_time and stops at 0 or 1; e.g. Reset's
			// alpha 1 with velocity -1 clears once frame_time totals 1.
			if(m_FadeVel != 0)
			{
				m_FadeAlpha += m_FadeVel * frame_time;
				if(m_FadeAlpha >= 1)
				{
					m_FadeAlpha = 1.0f;
					m_FadeVel = 0.0f;
				}
				else if(m_FadeAlpha <= 0)
				{
					m_FadeAlpha = 0;
					m_FadeVel = 0.0f;
				}
			}

			// Outside new-line mode the counter climbs each call and banks on exactly the ninth;
			// later calls pass 9 without banking again until a new line resets the counter.
			if(player_state != CPlayerOnCube.e_mode.e_MNewLine)
			{
				m_BankMCounter++;
				if(m_BankMCounter == 9)
					BankMultiplier();
			}
			
			// player moved to a new line of sight
			else
			{
				m_AFade = 1.0f;
				m_FLineScore.SetAlpha(m_AFade);
				m_FAreaScore.SetAlpha(m_AFade);
				m_FMultiplier.SetAlpha(m_AFade);
				
				m_BankMCounter = 0;
				IncMultiplier(face);
			
				m_LineScore += move_dist * 64;
			}
			
			String s;
			
			// Add score - most to add or just a few?
			int toadd = (m_Score - m_DrawScore) / 8;
			if(toadd > 0)
			{
				m_DrawScore += toadd;
				
				// The count sound starts while rolling and is stopped once the shown score catches
				// up.
				if(!CSoundEngine.IsPlaying(m_SFX_CountScore))
					CSoundEngine.PlaySample(m_SFX_CountScore, false);
				
			}
			else
			{
				if((m_Score - m_DrawScore) % 8 > 0)
					m_DrawScore = m_Score;
				
				if(CSoundEngine.IsPlaying(m_SFX_CountScore))
					CSoundEngine.StopSample(m_SFX_CountScore);
				
			}
			
			
			s = System.Convert.ToString(m_DrawScore);
			m_FScore.SetString(s);
			
			// do not fade the score right away
			if(m_AFade >= 1.0f)
			{
				if(m_LineScore>0)
				{
					float ls = m_LineScore / 10f;
					s = CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Line) + " " + System.Convert.ToString((Int32)ls);
				}
				else
					s = "";
				m_FLineScore.SetString(s);
				
				if(m_AreaScore>0)
					s = CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Area) + " " +System.Convert.ToString(m_AreaScore);
				else
					s = "";
				m_FAreaScore.SetString(s);
				
				// The multiplier is shown only for a combo of two or more faces.
				if(m_LineMult > 1)
					s = "x " + System.Convert.ToString(m_LineMult);
				else
					s = "";
				m_FMultiplier.SetString(s);
			}
			else
			{
				m_AFade -= frame_time;	// FADE SPEED
				m_FLineScore.SetAlpha(m_AFade);
				m_FAreaScore.SetAlpha(m_AFade);
				m_FMultiplier.SetAlpha(m_AFade);
				if(m_AFade < 0)
				{
					m_AFade = 0;
					m_FLineScore.SetString("");
					m_FAreaScore.SetString("");
					m_FMultiplier.SetString("");
				}
				
			}
		}
		
		void IncMultiplier(e_Face f)
		{
			// Each face adds to the multiplier once per line; the combo sound starts at the second
			// distinct face.
			if(!m_ActiveMultList[(int)f])
			{
				m_ActiveMultList[(int)f] = true;
				m_LineMult++;
				
				if(m_LineMult > 1)
					CSoundEngine.PlaySample(m_SFX_Combo, false);
				
			}
			
			
		}
		
		void ResetMultilpier()
		{
			m_LineMult = 0;
						
			m_ActiveMultList[0] = 
					m_ActiveMultList[1] =
					m_ActiveMultList[2] =
					m_ActiveMultList[3] =
					m_ActiveMultList[4] =
					m_ActiveMultList[5] = false;			
		}
		
		public void AddScore(int s)
		{
			m_Score += s;
			
			m_ExtraLifeCount += s;
			
			// The loop awards one life per full 100000 accumulated, so a single add of 250000
			// gives two lives and leaves 50000 toward the next.
			while(m_ExtraLifeCount >= 100000)
			{				
				m_ExtraLifeCount -= 100000;
			
				GainLife();
			}
		}
		
		void BankMultiplier()
		{
			int mpl = (int)(m_LineScore / 10f)* m_AreaScore * m_LineMult;
			AddScore(mpl);
			
			m_LineScore = 0;
			m_AreaScore = 0;
			ResetMultilpier();
			
			// Just below 1, so Update stops refreshing the side text and begins fading it.
			m_AFade = 0.99f;
		}
		
		public float AddPercCompleteForFace(e_Face face, float perc)
		{
			// Divided by 6 because each face is one sixth of the cube: a face gaining 0.3 adds
			// 0.05 overall, shown as 5% after truncation.
			m_PercComplete += perc / 6;
			
			float pc = m_PercComplete * 100;
			
			string s = System.Convert.ToString((Int32)pc) + "%";
			m_FPercComp.SetString(s);
			
			return m_PercComplete;
		}
		
		public void PlayerDied()
		{
			LoseLife();
			
			m_LineScore = 0;
			m_AreaScore = 0;
			m_LineMult = 0;
			
			// At zero lives the game-over text appears and the overlay fades in at 0.3 per unit of
			// frame_time from its current alpha.
			if(m_Lives <= 0)
			{
				m_FGameOver.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_GameOver));
				m_FadeVel = 0.3f;	// black out screen
			}
		}

		public void CompletedGame()
		{			
			m_FGameOver.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_MissionComplete));
			CStringLookup.e_Langs l = CStringLookup.GetLang();
			
			m_FGameOver.SetScale(1.4f);
			m_FadeVel = 0.1f;	// a little transparent
			// Remaining lives convert to 100000 points each, added straight to m_Score so they
			// earn no extra life; zeroing lives makes IsGameOver true and hides the icons.
			m_Score+= m_Lives * 100000;
			m_Lives = 0;
		}
		
		public int IncLevel()
		{
			// m_Level is zero-based, so the stage text shows m_Level + 1, and the target text
			// shows the fraction truncated to a whole percent.
			m_Level++;
			m_PercTarget = GetPercTargetFromLevel(m_Level);
			m_PercComplete = 0.0f;
			
			string s = CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Stage) + " " + System.Convert.ToString(m_Level+1);
			m_FStageDetails.SetString(s);
			
			float pt = m_PercTarget * 100;
			
			s = CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_Target)  + " " + System.Convert.ToString((Int32)pt) + "%";
			
			m_FTargetScore.SetString(s);
			m_FPercComp.SetString("0%");
		
			return m_Level;
		}

    }	
}
