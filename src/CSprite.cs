/*
 * Builds one textured quad for 2D drawing: SetUpSprite and SetUpTexture fill the position and UV
 * streams of a shared four-vertex buffer, Move shifts the stored corners and re-uploads them, and
 * Render binds a texture and draws the strip. Coordinates are meant for the orthographic matrix
 * from GetDefaultMatrix.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile
{
	//	GRAPHICS
	public class CSprite
	{
		float[] m_Verts = new float[12];
		float[] m_Textcoords = new float[8];
		
		VertexBuffer m_VertexBuffer = new VertexBuffer(4, 
														VertexFormat.Float3, 
														VertexFormat.Float2);
		
		/// <summary>
		/// Maps 480 by 272 units onto the screen with the origin top-left and y growing downward.
		/// </summary>
		static Matrix4 orth_matrix = Matrix4.Ortho(0.0f, 480.0f, 272.0f, 0.0f, -1.0f, 1.0f);
		
		public CSprite()
		{
			SetUpTexture(0.0f, 0.0f, 1.0f, 1.0f);
		}
		
		public void SetUpSprite(float x, float y, float w, float h)
		{
			// Corners go bottom-left, top-left, bottom-right, top-right to form a two-triangle
			// strip; the UV order below must match.
			m_Verts[0] = x ; m_Verts[1] = y+h; m_Verts[2] = 0;
			m_Verts[3] = x ; m_Verts[4] = y; m_Verts[5] = 0;
			m_Verts[6] = x+w; m_Verts[7] = y+h; m_Verts[8] = 0;
			m_Verts[9] = x+w; m_Verts[10] = y; m_Verts[11] = 0;			
			m_VertexBuffer.SetVertices(0, m_Verts);
		}
		
		public void SetUpTexture(float u, float v, float w, float h)
		{
			m_Textcoords[0] = u  ; m_Textcoords[1] = v+h;
			m_Textcoords[2] = u  ; m_Textcoords[3] = v;
			m_Textcoords[4] = u+w; m_Textcoords[5] = v+h;
			m_Textcoords[6] = u+w; m_Textcoords[7] = v;
			m_VertexBuffer.SetVertices(1, m_Textcoords);		
		}
		
		public void Move(float x, float y, float z)
		{
			m_Verts[0] += x; m_Verts[1] += y; m_Verts[2] += z; 
			m_Verts[3] += x; m_Verts[4] += y; m_Verts[5] += z; 
			m_Verts[6] += x; m_Verts[7] += y; m_Verts[8] += z; 
			m_Verts[9] += x; m_Verts[10]+= y; m_Verts[11]+= z;				
			
			m_VertexBuffer.SetVertices(0, m_Verts);
		}
		
		public VertexBuffer GetVB()
		{
			return m_VertexBuffer;
		}
		
		public static Matrix4 GetDefaultMatrix()
		{
			return orth_matrix;
		}
		
		public void Render(GraphicsContext gfx, Texture2D texture)
		{
			gfx.SetTexture(0, texture);
			gfx.SetVertexBuffer(0, m_VertexBuffer);
			gfx.DrawArrays(DrawMode.TriangleStrip, 0, 4);
		}
	}
}
