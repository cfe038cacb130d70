/*
 * Shows the ten-row high-score table and, when a score passed in through SetPotentialNewScore
 * earns a place, lets the player type a three-letter name into the reserved row before the screen
 * can be left. Reset must run each time the screen opens, before Update or Render: it fills the
 * rows from CSaveManager, picks the row for the new score and starts a fade in from black. Update
 * then moves the state through fade-up, alive and fade-down to dead while reading the pad. Render
 * draws the table, a black overlay at m_FadeAlpha and two menu cubes. m_PotentialNewScore above
 * zero selects name entry; otherwise the screen is in browsing mode.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{
	public class CHiScoreScreen
	{
		/// <summary>
		/// The order matters because IsAlive treats every state before m_HSS_Dead as alive.
		/// </summary>
		enum e_HS_State
		{
			m_HSS_FadeUp,
			m_HSS_Alive,
			m_HSS_FadeDown,
			m_HSS_Dead
		}

		private CFont	m_HiScoreTitle;
		private CFont	m_Back;
		/// <summary>
		/// Three fonts make up each row, indexed 0 to 9 from the top of the table.
		/// </summary>
		private	CFont[]	m_Pos	= new CFont[10];
		private CFont[]	m_Name	= new CFont[10];
		private CFont[]	m_Scores= new CFont[10];

		CSprite m_FadeSprite = new CSprite();
		private Texture2D m_FadeTexture;
		private CMenuCubixx[]	m_MenuCubixx	= new CMenuCubixx[2];
		
		private int			m_SFX_ButtonBack;
		
		private	e_HS_State	m_HSState;
		private	float		m_FadeAlpha;

		/// <summary>
		/// This is the score waiting for a name; zero or less means no entry is in progress.
		/// </summary>
		private int			m_PotentialNewScore;
		private	string		m_NewLeaderboardName;
		/// <summary>
		/// Index into the row font's alphabet of the letter now offered, which Update keeps between
		/// 0 and GetAlphabetSize() - 5.
		/// </summary>
		private int			m_NewNameLetter;
		/// <summary>
		/// Counts down from 0.4 s and wraps, which makes the offered letter blink.
		/// </summary>
		private float		m_LetterFlashTimer;
		/// <summary>
		/// The row reserved for the new score, or a negative value from GetPotentialScorePosition
		/// when the score does not place.
		/// </summary>
		private	int			m_LeaderBoardPos;
		private bool		m_Initialised;

		public CHiScoreScreen ()
		{
			m_FadeTexture = new Texture2D("/Application/Resources/black.png", false);
			m_HiScoreTitle	= new CFont();
			m_Back			= new CFont();
			for (int a = 0;a < 10;a++)
			{
				m_Pos[a] 	= new CFont();
				m_Name[a] 	= new CFont();
				m_Scores[a]	= new CFont();
			}
			m_MenuCubixx[0] = new CMenuCubixx();
			m_MenuCubixx[1] = new CMenuCubixx();
			
			// Guards the one-time sound load in Reset.
			m_Initialised = false;
			
			m_HiScoreTitle.Setup(true);
			m_HiScoreTitle.SetPosition(new Vector2(240, -16), CFont.e_F_Align.e_FA_Centre);
			m_HiScoreTitle.SetScale(1.5f);
			
			m_Back.Setup(true);
			m_Back.SetPosition(new Vector2(350, 240), CFont.e_F_Align.e_FA_Left);
			m_Back.SetScale(0.6f);
			// Rows start at y = 24 and step by 20, so row 9 sits at y = 204. Numbers are
			// right-aligned at x = 80, names left-aligned at 120 and scores right-aligned at 430.
			int	yInc	= 24;
			for (int a = 0;a < 10;a++)
			{
				m_Pos[a].Setup(true);
				m_Pos[a].SetPosition(new Vector2(00 + 80, yInc), CFont.e_F_Align.e_FA_Right);
				
				m_Name[a].Setup(true);
				m_Name[a].SetPosition(new Vector2(40 + 80, yInc), CFont.e_F_Align.e_FA_Left);
				
				m_Scores[a].Setup(true);
				m_Scores[a].SetPosition(new Vector2(350 + 80, yInc), CFont.e_F_Align.e_FA_Right);
				
				yInc	+= 20;	
			}
			m_FadeSprite.SetUpSprite(0.0f,0.0f, 480, 272);
			m_PotentialNewScore	= 0;
		}
		
		public bool IsAlive()
		{
			return m_HSState < e_HS_State.m_HSS_Dead;
		}

		public void SetPotentialNewScore(int new_score)
		{
			m_PotentialNewScore	= new_score;
		}
		
		public void Render(GraphicsContext gfx)
		{
			CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_BasicShader);
			
			//do object matrices
			Matrix4 defaultMatrix = CSprite.GetDefaultMatrix();
			CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_BasicShader, ref defaultMatrix);
			m_HiScoreTitle.Render(gfx);
			
			// The back prompt is hidden during name entry, because Cross then adds a letter
			// instead of leaving.
			if (m_PotentialNewScore <= 0)
			{
				m_Back.Render(gfx);
			}
			
			for (int a = 0;a < 10;a++)
			{
				m_Pos[a].Render(gfx);
				
				m_Name[a].Render(gfx);
				
				m_Scores[a].Render(gfx);
			}
			
			// The overlay is drawn over the table, so an m_FadeAlpha of 1 shows full black and 0
			// skips the overlay.
			if (m_FadeAlpha > 0.0f)
			{
				CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);
				CShaderManager.SetFadeShaderAlpha(m_FadeAlpha);

				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader,ref defaultMatrix);
				m_FadeSprite.Render(gfx,m_FadeTexture);
			}
			
			CStringLookup.e_Langs lang	= CStringLookup.GetLang();
			// The cubes are drawn additively only for these two languages; the blend is then set
			// back to normal alpha blending for later draws.
			if (lang == CStringLookup.e_Langs.e_Eng || lang == CStringLookup.e_Langs.e_Ita)
			{
				gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);
				m_MenuCubixx[0].Render(gfx);
				m_MenuCubixx[1].Render(gfx);
				gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			}
		}
		
		public void Update(float frame_time)
		{
			if (m_HSState == e_HS_State.m_HSS_FadeUp)
			{
				// At twice frame_time, the fade from 1 to 0 takes half a second.
				m_FadeAlpha	-= frame_time * 2;
				
				if (m_FadeAlpha <= 0.0f)
				{
					m_FadeAlpha = 0.0f;
					
					m_HSState	= e_HS_State.m_HSS_Alive;
				}
			}
			else
			if (m_HSState == e_HS_State.m_HSS_FadeDown)
			{
				m_FadeAlpha	+= frame_time * 2;
				
				if (m_FadeAlpha >= 1.0f)
				{
					m_FadeAlpha = 1.0f;
					
					m_HSState	= e_HS_State.m_HSS_Dead;
				}
			}
			
			// Neither fade state accepts input.
			if (m_HSState == e_HS_State.m_HSS_Alive)
			{
				if (m_PotentialNewScore > 0)
				{
					m_LetterFlashTimer	-= frame_time;
					// Wrapping to 0.4 gives a 0.4 s cycle. While the timer runs from 0.4 down to
					// 0.2 the offered letter is shown after the typed ones; below 0.2 only the
					// typed letters show.
					if (m_LetterFlashTimer < 0.0f)
					{
						m_LetterFlashTimer	= 0.4f;	
					}
					
					string letter_string;
					if (m_LetterFlashTimer < 0.2f)
					{
						letter_string	= Convert.ToString((m_LeaderBoardPos + 1)) + ".";
						m_Pos[m_LeaderBoardPos].SetString(letter_string);
				
						letter_string	= m_NewLeaderboardName;
						m_Name[m_LeaderBoardPos].SetString(letter_string);
					}
					else
					{
						// The candidate letter comes from the row font's own alphabet.
						char current_letter	= m_Name[m_LeaderBoardPos].GetLetterAtID(m_NewNameLetter);
				
						letter_string	= Convert.ToString((m_LeaderBoardPos + 1)) + ".";
						m_Pos[m_LeaderBoardPos].SetString(letter_string);
				
						letter_string	= m_NewLeaderboardName + Convert.ToString(current_letter);
						m_Name[m_LeaderBoardPos].SetString(letter_string);
					}
					
					if (CControlInput.IsButtonPressed(GamePadButtons.Triangle))
					{
						
						// Triangle deletes the last typed letter; on an empty name it does
						// nothing.
						int letters	= m_NewLeaderboardName.Length;
						if (letters > 0)
						{
							m_NewLeaderboardName	= m_NewLeaderboardName.Remove(letters-1,1);
						}
					}
					else
					if (CControlInput.IsButtonPressed(GamePadButtons.Cross))
					{
						char new_char			= m_Name[m_LeaderBoardPos].GetLetterAtID(m_NewNameLetter);
						m_NewLeaderboardName	+= new_char;
						
						// The third letter commits the entry: the row shows the final name and the
						// score is saved at its row. Clearing m_PotentialNewScore switches Update
						// to browsing mode on the next frame.
						if (m_NewLeaderboardName.Length == 3)
						{
							m_Name[m_LeaderBoardPos].SetString(m_NewLeaderboardName);
							CSaveManager.AddNewScore(m_LeaderBoardPos,m_NewLeaderboardName.ToCharArray(),m_PotentialNewScore);
							m_PotentialNewScore	= 0;
						}
					}
					else
					if (CControlInput.IsButtonPressed(GamePadButtons.Up))
					{
						m_NewNameLetter--;
						if (m_NewNameLetter < 0)
						{
							// Up from letter 0 wraps to the last usable index, GetAlphabetSize() -
							// 5; with an alphabet of 30 it goes to 25.
							m_NewNameLetter	= m_Name[m_LeaderBoardPos].GetAlphabetSize()-5;	
						}
					}
					else
					if (CControlInput.IsButtonPressed(GamePadButtons.Down))
					{
						m_NewNameLetter++;
						// Down past that same index wraps to 0, so with 30 letters, index 25 steps
						// to 0.
						if (m_NewNameLetter >= m_Name[m_LeaderBoardPos].GetAlphabetSize()-4)
						{
							m_NewNameLetter	= 0;	
						}
					}
				}
				else
				{
					// In browsing mode, Cross starts the fade-down and fades the cubes out.
					if (CControlInput.IsButtonPressed(GamePadButtons.Cross))
					{
						m_HSState	= e_HS_State.m_HSS_FadeDown;
						CSoundEngine.PlaySample(m_SFX_ButtonBack,false);
						m_MenuCubixx[0].FadeOut();
						m_MenuCubixx[1].FadeOut();
					}
				}
			}

			// The cubes animate in every state, fades included.
			m_MenuCubixx[0].UpdateMenu(frame_time);
			m_MenuCubixx[1].UpdateMenu(frame_time);
		}
		
		public void Reset()
		{
			// The sound loads once, however many times Reset is called.
			if (!m_Initialised)
			{
				m_SFX_ButtonBack	= CSoundEngine.LoadSoundEffect("/Application/Sound/menu_select.wav",false,CSoundEngine.e_SFX_Types.e_SFX_Menu);
				m_Initialised		= true;
			}
			
			m_FadeAlpha	= 1.0f;
			
			m_HiScoreTitle.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_HS_Title));
			m_Back.SetString(CStringLookup.GET_STRING(CStringLookup.e_GameStrings.e_GS_HS_Back));
			
			m_HSState			= e_HS_State.m_HSS_FadeUp;
			
			SaveData save_data	= CSaveManager.GetSaveData();
			
			// This must follow SetPotentialNewScore. A negative result takes the else branch,
			// which shows the saved table unchanged.
			m_LeaderBoardPos	= CSaveManager.GetPotentialScorePosition(m_PotentialNewScore);
			string letter_string;
			if (m_LeaderBoardPos >= 0)
			{
				for (int a = 0;a < m_LeaderBoardPos;a++)
				{
					letter_string	= Convert.ToString((a + 1)) + ".";
					m_Pos[a].SetString(letter_string);
			
					letter_string = new string(save_data.m_Names[a]);
					m_Name[a].SetString(letter_string);
			
					letter_string = Convert.ToString(save_data.m_Scores[a]);
					m_Scores[a].SetString(letter_string);
				}
			
				// The reserved row gets its number, the new score and an empty name. Update fills
				// the name in while it is typed.
				letter_string	= Convert.ToString((m_LeaderBoardPos + 1)) + ".";
				m_Pos[m_LeaderBoardPos].SetString(letter_string);
				m_Name[m_LeaderBoardPos].SetString("");
				letter_string	= Convert.ToString(m_PotentialNewScore);
				m_Scores[m_LeaderBoardPos].SetString(letter_string);
				
				// Rows below show the entries pushed down by the new one, so row a holds entry
				// a - 1 and the last entry falls off.
				for (int a = m_LeaderBoardPos+1;a < 10;a++)
				{
					letter_string	= Convert.ToString((a + 1)) + ".";
					m_Pos[a].SetString(letter_string);
			
					letter_string = new string(save_data.m_Names[a - 1]);
					m_Name[a].SetString(letter_string);
			
					letter_string = Convert.ToString(save_data.m_Scores[a - 1]);
					m_Scores[a].SetString(letter_string);
				}
			
				
				// Name entry starts empty on letter 0, and the timer value means the offered
				// letter is visible for the first 0.2 s.
				m_NewLeaderboardName	= "";
				m_NewNameLetter			= 0;
				m_LetterFlashTimer		= 0.4f;
			}
			else
			{
				// Clearing the score puts Update straight into browsing mode.
				m_PotentialNewScore		= 0;	
				
				for (int a = 0;a < 10;a++)
				{
					letter_string	= Convert.ToString((a + 1)) + ".";
					m_Pos[a].SetString(letter_string);
			
					letter_string = new string(save_data.m_Names[a]);
					m_Name[a].SetString(letter_string);
			
					letter_string = Convert.ToString(save_data.m_Scores[a]);
					m_Scores[a].SetString(letter_string);
				}
			}
			
			m_MenuCubixx[0].Reset();
			m_MenuCubixx[1].Reset();
			
			m_MenuCubixx[0].SetUp(e_Face.e_FFront);
			m_MenuCubixx[1].SetUp(e_Face.e_FFront);
						
			m_MenuCubixx[0].SetVel(1.0f);
			m_MenuCubixx[1].SetVel(1.0f);
						
			// The two cubes get mirrored positions, left and right, at the same height.
			m_MenuCubixx[0].SetMenuPos(new Vector3(-1.05f,0.85f,00.0f),new Vector3(-1.7f,0.85f,00.0f));
			m_MenuCubixx[1].SetMenuPos(new Vector3(1.05f,0.85f,00.0f),new Vector3(1.7f,0.85f,00.0f));
		}
	}
}
