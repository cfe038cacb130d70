/*
 * A state machine fades a sprite in from black, holds it until a 5 s timer runs out or Cross is
 * held late enough, and fades it back out. It supports a warning banner followed by a logo, and
 * the constructor enters it at the logo fade-in. Update advances the state, Render draws the
 * sprite for the current stage, and IsAlive turns false once the last fade-out ends.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{
	public class CIntroLogo
	{
		enum e_IL_State
		{
			m_ILS_FadeUpWarning,
			m_ILS_AliveWarning,
			m_ILS_FadeDownWarning,
			m_ILS_FadeUpLogo,
			m_ILS_AliveLogo,
			m_ILS_FadeDownLogo,
			m_ILS_Dead
		}

		private Texture2D	m_LogoTexture;
		private CSprite 	m_LogoSprite 		= new CSprite();
		private Texture2D	m_WarningTexture;
		private CSprite 	m_WarningSprite 	= new CSprite();
		
		private e_IL_State	m_ILState;
		/// <summary>
		/// A value of 1 means fully black; Render draws the sprite with alpha 1 - m_FadeAlpha.
		/// </summary>
		private float		m_FadeAlpha;
		/// <summary>
		/// Counts down in every state, fades included.
		/// </summary>
		private	float		m_LogoTimer;
		
		public CIntroLogo ()
		{
			m_LogoTexture	= new Texture2D("/Application/Resources/LJ.bmp",false);
			// The warning banner is chosen by language, and any other language gets the English
			// one.
			switch (CStringLookup.GetLang())
			{
				case CStringLookup.e_Langs.e_Fre:
					m_WarningTexture	= new Texture2D("/Application/Resources/ms_warn_french.bmp",false);
					break;
				case CStringLookup.e_Langs.e_Spa:
					m_WarningTexture	= new Texture2D("/Application/Resources/ms_warn_spanish.bmp",false);
					break;
				case CStringLookup.e_Langs.e_Ger:
					m_WarningTexture	= new Texture2D("/Application/Resources/ms_warn_german.bmp",false);
					break;
				case CStringLookup.e_Langs.e_Ita:
					m_WarningTexture	= new Texture2D("/Application/Resources/ms_warn_italian.bmp",false);
					break;
				default:
					m_WarningTexture	= new Texture2D("/Application/Resources/ms_warn_uk.bmp",false);
					break;
			}
			m_LogoSprite.SetUpSprite(112,80,256,256);
			m_WarningSprite.SetUpSprite(-16,104,512,64);
			
			m_FadeAlpha		= 1.0f;
			// Starts at the logo fade-in with the timer already at 5 s.
			m_ILState		= e_IL_State.m_ILS_FadeUpLogo;
			m_LogoTimer		= 5.0f;
		}
		
		public bool IsAlive()
		{
			return m_ILState < e_IL_State.m_ILS_Dead;	
		}

		public void Render(GraphicsContext gfx)
		{
			// Nothing is drawn while the screen is fully black.
			if (m_FadeAlpha < 1.0f)
			{
				// The states ordered before m_ILS_FadeUpLogo are the warning stage.
				if (m_ILState < e_IL_State.m_ILS_FadeUpLogo)
				{
					CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);
					
					//do object matrices
					Matrix4 defaultMatrix = CSprite.GetDefaultMatrix();
					CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader,ref defaultMatrix);
		
					CShaderManager.SetFadeShaderAlpha(1.0f - m_FadeAlpha);
					m_WarningSprite.Render(gfx,m_WarningTexture);
				}
				else
				{
					CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);
					
					//do object matrices
					Matrix4 defaultMatrix = CSprite.GetDefaultMatrix();
					CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader,ref defaultMatrix);
		
					CShaderManager.SetFadeShaderAlpha(1.0f - m_FadeAlpha);
					m_LogoSprite.Render(gfx,m_LogoTexture);
				}
			}
		}

		public void Update(float frame_time)
		{
			m_LogoTimer	-= frame_time;

			switch (m_ILState)
			{
				case e_IL_State.m_ILS_FadeUpWarning:
					m_FadeAlpha -= frame_time * 2.0f;
					if (m_FadeAlpha <= 0.0f)
					{
						m_FadeAlpha = 0.0f;
						m_ILState	= e_IL_State.m_ILS_AliveWarning;
					}
					break;
				case e_IL_State.m_ILS_AliveWarning:
					// Cross must be held (IsButtonDown), and it only counts once the timer is
					// under 3 s. That is 2 s after the timer was set to 5, a span that includes
					// the 0.5 s fade-in.
					if (m_LogoTimer <= 0.0f || (m_LogoTimer < 3.0f && CControlInput.IsButtonDown(GamePadButtons.Cross)))
					{
						m_ILState = e_IL_State.m_ILS_FadeDownWarning;	
					}
					break;
				case e_IL_State.m_ILS_FadeDownWarning:
					m_FadeAlpha 	+= frame_time * 2.0f;
					if (m_FadeAlpha >= 1.0f)
					{
						m_FadeAlpha = 1.0f;
						m_ILState	= e_IL_State.m_ILS_FadeUpLogo;
						// The logo stage gets a fresh 5 s.
						m_LogoTimer	= 5.0f;
					}
					break;
				case e_IL_State.m_ILS_FadeUpLogo:
					m_FadeAlpha -= frame_time * 2.0f;
					if (m_FadeAlpha <= 0.0f)
					{
						m_FadeAlpha	= 0.0f;
						m_ILState	= e_IL_State.m_ILS_AliveLogo;
					}
					break;
				case e_IL_State.m_ILS_AliveLogo:
					if (m_LogoTimer <= 0.0f || (m_LogoTimer < 3.0f && CControlInput.IsButtonDown(GamePadButtons.Cross)))
					{
						m_ILState = e_IL_State.m_ILS_FadeDownLogo;	
					}
					break;
				case e_IL_State.m_ILS_FadeDownLogo:
					m_FadeAlpha 	+= frame_time * 2.0f;
					if (m_FadeAlpha >= 1.0f)
					{
						m_FadeAlpha = 1.0f;
						m_ILState	= e_IL_State.m_ILS_Dead;
					}
					break;
			}
		}
	}
}
