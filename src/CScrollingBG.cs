/*
 * Draws a scrolling background from four 512×272 tiles forming a 1024×544 image, wrapped so the
 * tiles keep covering the view. Move shifts a target position, Update eases toward it and computes
 * each tile's wrapped offset, and Render draws with the offsets from the last Update.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile
{
	public class CScrollingBG
	{
		public CScrollingBG ()
		{
			m_BG_Sprites = new CSprite[m_BGSpriteCount];
			m_BG_Sprites[0] = new CSprite();
			m_BG_Sprites[1] = new CSprite();
			m_BG_Sprites[2] = new CSprite();
			m_BG_Sprites[3] = new CSprite();
			
			m_Textures = new Texture2D[m_BGSpriteCount];
			m_Textures[0] = new Texture2D("/Application/Resources/bg1.bmp",false);
			m_Textures[1] = new Texture2D("/Application/Resources/bg2.bmp",false);
			m_Textures[2] = new Texture2D("/Application/Resources/bg3.bmp",false);
			m_Textures[3] = new Texture2D("/Application/Resources/bg4.bmp",false);
		
			m_BG_Sprites[0].SetUpSprite(0,0,512,272);
			m_BG_Sprites[1].SetUpSprite(512,0,512,272);
			m_BG_Sprites[2].SetUpSprite(0,272,512,272);
			m_BG_Sprites[3].SetUpSprite(512,272,512,272);
			
			m_RenderOffsets = new Vector3[m_BGSpriteCount];
			
			Reset();
		}
		
		//Moves the background along
		public void Move(Vector2 p)
		{
			m_TargetBGPos += p;
		}
		
		/// <summary>
		/// Clears only the drawn position; m_TargetBGPos is kept, so Update eases back toward it.
		/// </summary>
		public void Reset()
		{
			m_BGPos.X = m_BGPos.Y = 0.0f;
		}
		
		public void Update(float frame_time)
		{
			// Each call closes 1/16 of the gap regardless of frame_time; for example a gap of 160
			// shrinks by 10.
			m_BGPos += ( m_TargetBGPos - m_BGPos ) / 16.0f;
			int[] W_array, H_array;
			int i;
			float new_pos_x, new_pos_y;
			
			W_array = new int[]{0, 512, 0,   512};
			H_array = new int[]{0,   0, 272, 272};
			
			for(i = 0; i < m_BGSpriteCount; i++)
			{
				// % keeps the dividend's sign, and the folds below bring the result into -512..512
				// and -272..272. Subtracting the tile's origin gives an offset from where its
				// sprite already sits. Example: X 700 for tile 1 gives 1212 % 1024 = 188, offset
				// -324.
				new_pos_x = (m_BGPos.X + W_array[i]) % 1024.0f;
				new_pos_y = (m_BGPos.Y + H_array[i]) % 544.0f;
				
				if (new_pos_x >= 512.0f) new_pos_x -=  1024.0f; else if (new_pos_x < -512.0f) new_pos_x +=  1024.0f;
				if (new_pos_y <= -272.0f) new_pos_y +=  544.0f; else if (new_pos_y >= 272.0f) new_pos_y -=  544.0f;
			
				m_RenderOffsets[i] = new Vector3(new_pos_x - W_array[i], new_pos_y - H_array[i], 0.0f);
			}
		}
		
		public void Render(GraphicsContext gfx)
		{
			// The background is drawn without blending, which is re-enabled afterwards.
			gfx.Disable(EnableMode.Blend);
			Matrix4 W_to_S = CSprite.GetDefaultMatrix(); //World->Screen Space
			
			CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_BasicShader);
			
			for(int i = 0; i < m_BGSpriteCount; i++)
			{
				Matrix4 render_matrix = W_to_S * Matrix4.Translation(m_RenderOffsets[i]);
				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_BasicShader,		
				   ref render_matrix);
				m_BG_Sprites[i].Render(gfx, m_Textures[i]);
			}
			
			gfx.Enable(EnableMode.Blend);
		}
		
		//Data
		CSprite[] m_BG_Sprites;
	    Texture2D[] m_Textures;
		Vector2 m_BGPos = new Vector2();
		Vector2 m_TargetBGPos = new Vector2();
		Vector3[] m_RenderOffsets;
		const int m_BGSpriteCount = 4;
	}
}
