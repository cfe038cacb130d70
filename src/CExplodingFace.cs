/*
 * Plays a face-removal effect: a flat 4×4 grid mesh at z = 1 is textured with a mask of the texels
 * that differ between two face states. It is oriented onto one cube face, then grows while fading.
 * Call SetUpTextureFromCubixxFace to fill the mask, then ExplodeFace to start it. Update and
 * Render do nothing once m_Alpha is 0 or below.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile
{
	public class CExplodingFace
	{
		//Methods
		public CExplodingFace()
		{
			// Vertex data is built once here; later calls change only the texture and matrices.
			m_VertexBuffer = new VertexBuffer(m_VertCount, VertexFormat.Float3, VertexFormat.Float2);
			m_FaceTexture = new Texture2D(m_FaceTextSize, m_FaceTextSize, false, PixelFormat.Rgba, PixelBufferOption.None);
			Reset();
			
			// 2 / 4 = 0.5 world units per quad, so the grid spans -1 to 1.
			float boundary_size = 2.0f / (float)m_QuadsAcross;
			float z = 1.0f;
			float cur_x, cur_y;
			cur_y = -1.0f;
			float cur_uv_x, cur_uv_y;
			// 128 / 4 is integer division, giving 32 / 128 = 0.25 per quad; the quotient would
			// truncate if the size were not a multiple of the quad count.
			float uv_boundary_size = 1.0f / m_FaceTextSize * (m_FaceTextSize / m_QuadsAcross);		
			cur_uv_x = 0.0f;
			// v starts at 1 on the bottom row (y = -1) and falls going up, so v = 0 lands on the
			// top edge.
			cur_uv_y = 1.0f;
			int index_x = 0;
			int index_uv = 0;
			for (int y = 0; y < m_QuadsAcross; y++)
			{
				cur_x = -1.0f;
			    cur_uv_x =0.0f;
				for (int x = 0; x < m_QuadsAcross; x++)
				{
					//Tri 1
					m_VertPos[index_x++] = cur_x;
					m_VertPos[index_x++] = cur_y;
					m_VertPos[index_x++] = z;
					
					m_VertUV[index_uv++] = cur_uv_x;
					m_VertUV[index_uv++] = cur_uv_y;
					
					//Tri 2
					m_VertPos[index_x++] = cur_x;
					m_VertPos[index_x++] = cur_y + boundary_size;
					m_VertPos[index_x++] = z;
					
					m_VertUV[index_uv++] = cur_uv_x;
					m_VertUV[index_uv++] = cur_uv_y - uv_boundary_size;
					
					//Tri 1
					m_VertPos[index_x++] = cur_x + boundary_size;
					m_VertPos[index_x++] = cur_y;
					m_VertPos[index_x++] = z;
					
					m_VertUV[index_uv++] = cur_uv_x + uv_boundary_size;
					m_VertUV[index_uv++] = cur_uv_y;
					
					//Tri 2
					m_VertPos[index_x++] = cur_x + boundary_size;
					m_VertPos[index_x++] = cur_y;
					m_VertPos[index_x++] = z;
					
					m_VertUV[index_uv++] = cur_uv_x + uv_boundary_size;
					m_VertUV[index_uv++] = cur_uv_y;
					
					//Tri 1
					m_VertPos[index_x++] = cur_x;
					m_VertPos[index_x++] = cur_y + boundary_size;
					m_VertPos[index_x++] = z;
					
					m_VertUV[index_uv++] = cur_uv_x;
					m_VertUV[index_uv++] = cur_uv_y - uv_boundary_size;
					
					//Tri 2
					m_VertPos[index_x++] = cur_x + boundary_size;
					m_VertPos[index_x++] = cur_y + boundary_size;
					m_VertPos[index_x++] = z;
					
					m_VertUV[index_uv++] = cur_uv_x + uv_boundary_size;
					m_VertUV[index_uv++] = cur_uv_y - uv_boundary_size;
					
					//Increment
					cur_x += boundary_size;
					cur_uv_x += uv_boundary_size;
				}
				
				cur_y += boundary_size;
				cur_uv_y -= uv_boundary_size;
				
			}//y loop
			
			m_VertexBuffer.SetVertices(0, m_VertPos);
			m_VertexBuffer.SetVertices(1, m_VertUV);
		}
		
		public void Reset()
		{
			m_Alpha = 0.0f;
			m_FaceRot = Matrix4.Identity;
			m_FaceDist = 0.0f;
			m_FaceVel = 0.0f;
		}
		
		public void Update(float time)
		{
			// m_FaceAccel grows by half the frame time and scales the time used for distance and
			// fading, so the effect speeds up. In continuous terms accel is t/2 and alpha falls as
			// t², reaching 0 about one time unit after ExplodeFace, when sc = 1.25.
			if(m_Alpha > 0.0f)
			{
				//Rotate and fly towards the camera 
				m_FaceAccel += time / 2.0f;
				time *= m_FaceAccel;
				
				m_FaceDist += m_FaceVel * time;
				float sc = m_FaceAccel / 2.0f + 1.0f;
				m_RenderMatrix = m_FaceRot * Matrix4.Scale(sc,sc,sc) * Matrix4.Translation(0.0f, 0.0f, m_FaceDist);
				m_Alpha -= time * 4.0f;
			}
		}
		
		public void Render(GraphicsContext gfx, ref Matrix4 view_mat)
		{
			if(m_Alpha > 0.0f)
			{
				// Culling is off because the negative scales in ExplodeFace reverse triangle
				// winding; it is turned back on afterwards.
				gfx.Disable(EnableMode.CullFace);
				Matrix4 WtoS = view_mat * m_RenderMatrix;
	
				CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);
				CShaderManager.SetFadeShaderAlpha(m_Alpha);
				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader, ref WtoS);
				gfx.SetTexture(0, m_FaceTexture);
				gfx.SetVertexBuffer(0, m_VertexBuffer);
				gfx.DrawArrays(DrawMode.Triangles, 0,m_VertCount);
				gfx.Enable(EnableMode.CullFace);
			}
		}
		
		public void ExplodeFace(e_Face face)
		{
			// Zeroed here because Reset leaves m_FaceAccel alone; m_Alpha is set after Reset,
			// which clears it.
			m_FaceAccel = 0.0f;
			Reset();
			m_Alpha = 1.0f;
			Vector3 euler_rot = new Vector3(0.0f, 0.0f, 0.0f);
			Vector3 scale_vec = new Vector3(1.0f,1.0f,1.0f);
			
			// The mesh is built for the front face. Each other case rotates it onto its face, and
			// some add a -1 scale to mirror it.
			switch(face)
			{
			case e_Face.e_FLeft:
				euler_rot.Y = (float)Math.PI / -2.0f;
				break;
			case e_Face.e_FBack:
				euler_rot.X = (float)Math.PI;
				scale_vec.Y = -1;
				break;
			case e_Face.e_FRight:
				euler_rot.Y =(float)Math.PI / 2.0f;
				scale_vec.X = -1.0f;
				break;
			case e_Face.e_FBottom:
				euler_rot.X = (float)Math.PI / 2.0f;
				break;
			case e_Face.e_FTop:
				euler_rot.X = (float)Math.PI / -2.0f;
				scale_vec.Y = -1.0f;
				break;
			case e_Face.e_FFront:
				//The default texture is for the front face
				break;
			}
			
			m_FaceRot = Matrix4.RotationXyz(euler_rot) * Matrix4.Scale(scale_vec);
			float sc = m_FaceAccel / 2.0f + 1.0f;
			// Built now so a Render before the next Update already uses this orientation at scale
			// 1.
			m_RenderMatrix = m_FaceRot * Matrix4.Scale(sc,sc,sc) * Matrix4.Translation(0.0f, 0.0f, m_FaceDist);
		}
		
		public void SetUpTextureFromCubixxFace(CCubixxFace ptr_old_face, CCubixxFace ptr_new_face)
		{
			// Compares 128 × 128 = 16384 pixels by index, so both faces must hold at least that
			// many. Changed pixels get 0xFFFFFFFF and unchanged ones 0x00FFFFFF; the two differ
			// only in the top byte.
			for(int x = 0; x < m_FaceTextSize * m_FaceTextSize; x++)
			{
				if(ptr_old_face.GetPixelColAtIndex(x) == ptr_new_face.GetPixelColAtIndex(x))
				{
					m_TextureData[x] = 0x00FFFFFFu;
				}
				else
				{
					m_TextureData[x] = 0xFFFFFFFFu;
				}
			}
			
			m_FaceTexture.SetPixels(0, m_TextureData);
		}
		
		//Data
		const int m_QuadsAcross = 4;
		const int m_Triangles = 32;
		const int m_VertCount = 96; //32 triangles = 96 verts
		const float PI = 3.14159265f;
		const float PIby2 = PI / 2.0f;
		public const int m_FaceTextSize = 128;
		uint[] m_TextureData = new uint[m_FaceTextSize * m_FaceTextSize];
		Texture2D m_FaceTexture;
		VertexBuffer m_VertexBuffer;
		float[] m_VertPos = new float[m_VertCount * 3];
		float[] m_VertUV = new float[m_VertCount * 2];
		Matrix4 m_FaceRot;
		float m_FaceDist;
		float m_FaceVel;
		Matrix4 m_RenderMatrix;
		float m_Alpha;
		float m_FaceAccel;
	}
}
