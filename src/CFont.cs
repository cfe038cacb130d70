/*
 * Lays out and draws one line of bitmap text from a font sheet shared by every instance, split
 * into 8 by 8 cells of 16 by 32 pixels. Setup loads the sheet once, SetPosition and SetScale set
 * placement, and SetString finds each character's index in the alphabet, writes two textured
 * triangles per character, shifts them for alignment and uploads them to a vertex buffer that
 * Render draws. SetScale later re-lays out positions only.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;


namespace Cubixx_Mobile
{
	public class CFont
	{
		public enum e_F_Align
		{
			e_FA_Left 	 = 0,
			e_FA_Centre  = 1,
			e_FA_Right = 2,
		};

		const int m_MaxStringLeng 			= 128;
		const int m_SAlphabetSize 			= 58;
		private static Texture2D m_FontSheetTexture 	= null;
		
		private e_F_Align m_Align 			= e_F_Align.e_FA_Left;
		private static char[] m_SAlphabet;
		/// <summary>
		/// Horizontal advance in unscaled pixels for each alphabet index; the pen moves by this
		/// rather than by the cell width, so narrow glyphs pack closer.
		/// </summary>
		private static uint[] m_PtrKern = 
		{
			16, 16, 16, 16, 16, 16, 16, 16, 4, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 7, 16, 16, 16, 16, 16, 16, 16, 16, 16, 5, 7, 16, 16, 16, 16, 16, 16, 16, 5, 16, 16, 16, 16, 6, 7, 16, 16, 16, 16
			//A	 B	C   D   E   F   G   H   I   J   K   L   M   N   O   P   Q   R   S   T   U   V   W   X   Y   Z   0   1   2   3   4   5   6   7   8   9   %   .   ,   ?   SPACE   Ü   Ù   Ú   Ö   Ó   Í   É   ß   Á   Ä   -   '   £   $   ^   &  
		};						

		private uint m_LetterHeight			= 32;
		private uint m_LetterWidth			= 16;

		private uint m_FontSheetW			= 128;
		private uint m_FontSheetH			= 256;


		private float m_Scale 				= 1.0f;
		
		Vector2 m_Pos						= new Vector2(0,0);
		Boolean m_ToCaps					= true;
		
		private int m_StrLen;
		private float[] m_Verts;
		private float[] m_Textcoords;
		/// <summary>
		/// Alphabet index of each laid-out character, kept so SetScale can recompute advances
		/// without searching the alphabet again.
		/// </summary>
		private int[] m_CharCode			= new int[m_MaxStringLeng];
		private float m_Alpha				= 1.0f;
		private VertexBuffer m_VertexBuffer;
		private float m_PixelLength			= 0.0f;

		
		public CFont()
		{
			// One character per sheet cell in cell order, so the length must stay equal to
			// m_SAlphabetSize.
			string sAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789%.,? " + "Ü";
			sAlphabet += "Ù" + "Ú" + "Ö" + "Ó" + "Í" + "É" + "ß" + "Á" + "Ä" + "-" + "\x27" + "£" + "$"+ "^" + "&" + "\x00" ;
			
			m_SAlphabet = sAlphabet.ToCharArray();
		}

		public void SetAlpha(float alpha)
		{
			m_Alpha = alpha;
		
		}

		public int GetAlphabetSize()
		{
			return m_SAlphabetSize;
		}

		public char GetLetterAtID(int id)
		{
			return m_SAlphabet[id];
		}
		
		public void Setup(Boolean caps)
		{
			if(m_FontSheetTexture == null)
				m_FontSheetTexture = new Texture2D("/Application/Resources/CubixxFont.png", false);

			m_ToCaps = caps;
		}
		
		public void SetPosition(Vector2 pos, e_F_Align align)
		{			
			m_Pos = pos;
			m_Align = align;
		}
		
		public void SetString(String s)
		{
			SetString(s.ToCharArray());
		}

		public void SetString(char[] str)
		{
			// Longer strings are cut to 127 characters to fit m_CharCode.
			m_StrLen = str.Length;
			if(m_StrLen>= m_MaxStringLeng)
				m_StrLen= m_MaxStringLeng-1;

			// The alphabet holds capitals only: ASCII a to z drop by 32, e.g. 'a' 97 becomes 'A'
			// 65. The char[] overload changes the caller's array in place.
			if(m_ToCaps)
			{
				for(int i=0;i<m_StrLen;i++)
				{
					if(str[i]>= 'a' && str[i] <= 'z')
						str[i] = (char)(str[i]-32);
				}
			}

			float W = (float)m_LetterWidth * m_Scale;
			float H = (float)m_LetterHeight * m_Scale;
			float X = m_Pos.X;
	
			// 128/16 and 256/32 both give 8, so each cell spans 0.125 of the texture in u and v.
			uint uv_width = m_FontSheetW / m_LetterWidth;
			uint uv_height = m_FontSheetH / m_LetterHeight;
			float uv_w = 1.0f/(float)uv_width;
			float uv_h = 1.0f/(float)uv_height;
				
			m_PixelLength = 0.0f;

			// An empty string keeps the old buffer, and Render then draws nothing.
			if(m_StrLen > 0)
			{
				m_Verts = new float [m_StrLen *6 *3];	// 3 values per x,y,z
				m_Textcoords = new float[m_StrLen *6 *2];	// 2 values per u,v
				if(m_VertexBuffer != null)
					m_VertexBuffer.Dispose();
				m_VertexBuffer = new VertexBuffer(m_StrLen *6, VertexFormat.Float3, VertexFormat.Float2);
			}
				
			int vert_ind = 0;
			int uv_ind = 0;
				
			for( int i=0;i<m_StrLen;i++)
			{						
				// A character not in the alphabet gets no quad and no advance; vert_ind stays put,
				// so its six vertices remain zero at the end of the arrays.
				for(int j=0;j<m_SAlphabetSize;j++)
				{
					if( str[i] == m_SAlphabet[j] )
					{
						m_CharCode[i] = j;	// store the character code

						// E.g. j = 10 is column 10 % 8 = 2 and row 10 / 8 = 1, so u = 0.25 and v =
						// 0.125.
						float u = ((float)(j % uv_width) ) * uv_w;
						float v = ( (float)(j / uv_width) ) * uv_h;
	
						SetUpLetter(ref vert_ind, ref uv_ind, X, m_Pos.Y, 
									         W,  H, u, v, uv_w, uv_h);
						X += (float)m_PtrKern[j] * m_Scale;
						m_PixelLength += m_PtrKern[j]* m_Scale;
						
						break;
					}
				}
			}
		
			FixUpAlignment();
			
			if(m_StrLen>0 )
			{
				m_VertexBuffer.SetVertices(1, m_Textcoords);
				m_VertexBuffer.SetVertices(0, m_Verts);
			}
			
		}
		
		/// <summary>
		/// Moves every vertex x (every third float) left by the whole text length for right
		/// alignment or by half of it for centre, so m_Pos.X becomes the right edge or midpoint; 40
		/// pixels of centred text shift 20.
		/// </summary>
		private void FixUpAlignment()
		{
			int i;
			
			switch (m_Align)
			{
			case e_F_Align.e_FA_Centre:
				float left = -(m_PixelLength/2.0f);
				for(i=0;i<m_StrLen*6;i++)
				{
					m_Verts[i*3] += left;
				}
				break;
						
			case e_F_Align.e_FA_Right:
				left = -m_PixelLength;
				for(i=0;i<m_StrLen*6;i++)
				{
					m_Verts[i*3] += left;
				}
				break;
			
			default:
				break;
			
			}
	
			
		}
		
		/// <summary>
		/// Writes one cell as two triangles, 18 position floats; a negative uv_ind skips the 12
		/// texcoords, letting SetScale move positions only.
		/// </summary>
		private void SetUpLetter(ref int vert_ind, ref int uv_ind, 
									float x, float y, float w, float h, float u, float v, float uv_w, float uv_h)
		{
			
			m_Verts[vert_ind++] = x;
			m_Verts[vert_ind++] = y + h;
			m_Verts[vert_ind++] = 0;	
			
			m_Verts[vert_ind++] = x;
			m_Verts[vert_ind++] = y;
			m_Verts[vert_ind++] = 0;
			
			
			m_Verts[vert_ind++] = x + w;
			m_Verts[vert_ind++] = y + h;
			m_Verts[vert_ind++] = 0;
			

			m_Verts[vert_ind++] = x;
			m_Verts[vert_ind++] = y;
			m_Verts[vert_ind++] = 0;
			
			
			m_Verts[vert_ind++] = x+w;
			m_Verts[vert_ind++] = y;
			m_Verts[vert_ind++] = 0;
			
			
			m_Verts[vert_ind++] = x+w;
			m_Verts[vert_ind++] = y+h;
			m_Verts[vert_ind++] = 0;

	
			

			if(uv_ind >= 0)
			{
				m_Textcoords[uv_ind++] = u;
				m_Textcoords[uv_ind++] = v + uv_h;

				m_Textcoords[uv_ind++] = u;
				m_Textcoords[uv_ind++] = v;

				m_Textcoords[uv_ind++] = u + uv_w;
				m_Textcoords[uv_ind++] = v + uv_h;
				
				//// 2nd Triangle
				
				m_Textcoords[uv_ind++] = u;
				m_Textcoords[uv_ind++] = v;

				m_Textcoords[uv_ind++] = u + uv_w;
				m_Textcoords[uv_ind++] = v;

				m_Textcoords[uv_ind++] = u + uv_w;
				m_Textcoords[uv_ind++] = v + uv_h;

			}
		}

		public void Render(GraphicsContext gfx)
		{
			// Draw Vertex Buffer	
			if(m_StrLen > 0)
			{
				
				// Alpha is applied only if the fade shader is already current; this method does
				// not switch shaders.
				if(CShaderManager.GetCurrentShaderID() == CShaderManager.e_Shaders.e_FadeShader)
				{
					CShaderManager.SetFadeShaderAlpha(m_Alpha);
				}
				
				gfx.SetTexture(0, m_FontSheetTexture);
				gfx.SetVertexBuffer(0, m_VertexBuffer);
				gfx.DrawArrays(DrawMode.Triangles, 0, m_StrLen *6);

			}	
		}
		
		/// <summary>
		/// Acts only on a changed scale. With no text it just stores the scale for the next
		/// SetString; otherwise it rebuilds positions from m_CharCode and updates stream 0, keeping
		/// the uploaded texcoords.
		/// </summary>
		public void SetScale(float s)
		{
			if(s != m_Scale)
			{	
				m_Scale = s;
				
				if(m_StrLen>0)
				{	
					float X = m_Pos.X;
					float W = m_LetterWidth * m_Scale;
					float H = m_LetterHeight * m_Scale;
					// Keeps scaled letters centred on the unscaled 32-pixel row: at 0.7, H = 22.4
					// and Y = m_Pos.Y + 4.8.
					float Y = m_Pos.Y + ((float)m_LetterHeight - H) / 2.0f;
		
					m_PixelLength = 0;
					
					int vert_ind = 0;
					
					int uv_ind = -1;
					
					for( int i=0;i<m_StrLen;i++)
					{						
						SetUpLetter(ref vert_ind, ref uv_ind, X, Y, 
									         W,  H, 0, 0, 0, 0);
						X += (float)m_PtrKern[ m_CharCode[ i ] ] * m_Scale;
						m_PixelLength += (float)m_PtrKern[ m_CharCode[ i ] ] * m_Scale ;
					}
		
					FixUpAlignment();
	
					m_VertexBuffer.SetVertices(0, m_Verts);
				
				}
			}
		}

	}
	
	
	
}
