/*
 * Moves a cube back and forth between two points on a menu screen and fades it in and out.
 * SetMenuPos must run first, because it sets both endpoints, the start position and the initial
 * direction. Reset starts a fade-in from zero alpha, and FadeOut starts a fade-out. Each frame,
 * UpdateMenu moves the cube, spawns a new add at a fixed travel spacing, swaps target on arrival,
 * updates every add and steps alpha. Render then draws the quad and its adds through the fade
 * shader at that alpha.
 */
#region Using Statements

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

#endregion

namespace Cubixx_Mobile
{
	public class CMenuCubixx : CEnemyCubixx
	{
		enum e_MCFade
		{
			e_MCF_Up,
			e_MCF_Down,
			e_MCF_None
		}

		e_MCFade m_FadeState;
		float m_Alpha;

		Vector3 m_P1 = new Vector3 (), m_P2 = new Vector3 ();
		Vector3 m_TargetPos = new Vector3 ();

		public CMenuCubixx ()
		{
				
		}
		
		public void FadeOut ()
		{
			m_FadeState = e_MCFade.e_MCF_Down;
		}

		public void UpdateMenu (float time)
		{
			// Position advances along the vector stored for the current direction, scaled by speed
			// and frame time.
			m_Pos += m_Directions[(int) m_CurrentDirection] * (m_Vel * time);
			m_TravelTime -= time;
			if (m_TravelTime <= 0.0f)
			{
				SpawnNewAdd ();
				// The timer is reset so that a new add is spawned every 0.2 units of travel; for
				// example, m_Vel 2 gives one every 0.1 s.
				m_TravelTime = 0.2f / m_Vel;
			}
			
			// Arrival is tested with >= or <= on a single axis, so an overshoot still counts. The
			// cube then reverses and the target toggles between m_P1 and m_P2, comparing the
			// vectors by value.
			switch (m_CurrentDirection)
			{
				case e_direction.e_DLeft:
					if (m_Pos.X <= m_TargetPos.X)
					{
						m_CurrentDirection = e_direction.e_DRight;
						if (m_TargetPos == m_P1)
						{
							m_TargetPos = m_P2;
						}
						else
						{
							m_TargetPos = m_P1;
						}
					}
				break;
				
				case e_direction.e_DRight:
					if (m_Pos.X >= m_TargetPos.X)
					{
						m_CurrentDirection = e_direction.e_DLeft;
						if (m_TargetPos == m_P1)
						{
							m_TargetPos = m_P2;
						}
						else
						{
							m_TargetPos = m_P1;
						}
					}
				break;

				case e_direction.e_DUp:
					if (m_Pos.Y >= m_TargetPos.Y)
					{
						m_CurrentDirection = e_direction.e_DDown;
						if (m_TargetPos == m_P1)
						{
							m_TargetPos = m_P2;
						}
						else
						{
							m_TargetPos = m_P1;
						}
					}
				break;
				
				case e_direction.e_DDown:
					if (m_Pos.Y <= m_TargetPos.Y)
					{
						m_CurrentDirection = e_direction.e_DUp;
						if (m_TargetPos == m_P1)
						{
							m_TargetPos = m_P2;
						}
						else
						{
							m_TargetPos = m_P1;
						}
					}
				break;
			}
			
			for (int i = 0; i < m_AddCount; i++)
			{
				m_Adds[i].Update (time);
			}
			
			// Alpha moves 2 per second, so a full fade takes 0.5 s; it is clamped at 0 or 1 and
			// the fade state goes idle.
			if (m_FadeState == e_MCFade.e_MCF_Up)
			{
				m_Alpha += time * 2.0f;
				if (m_Alpha >= 1.0f)
				{
					m_Alpha = 1.0f;
					m_FadeState = e_MCFade.e_MCF_None;
				}			
			}
			else if (m_FadeState == e_MCFade.e_MCF_Down)
			{
				m_Alpha -= time * 2.0f;
				if (m_Alpha <= 0.0f)
				{
					m_Alpha = 0.0f;
					m_FadeState = e_MCFade.e_MCF_None;
				}
			}
		}
		
		public void SetMenuPos (Vector3 pos1, Vector3 pos2)
		{
			// The cube starts on pos1 and heads for pos2. Direction is chosen from the X
			// difference first, then Y; identical points fall through to e_DUp.
			m_Pos = m_P1 = pos1;
			m_TargetPos = m_P2 = pos2;
			
			if (pos1.X > pos2.X)
			{
				m_CurrentDirection = e_direction.e_DLeft;
			}
			else if (pos1.X < pos2.X)
			{
				m_CurrentDirection = e_direction.e_DRight;
			}
			else if (pos1.Y > pos2.Y)
			{
				m_CurrentDirection = e_direction.e_DDown;
			}
			else
			{
				m_CurrentDirection = e_direction.e_DUp;
			}
		}
		
		public override void Render (GraphicsContext gfx)
		{
			// Culling is off while the quad and its adds are drawn, and it is turned back on at
			// the end.
			gfx.Disable (EnableMode.CullFace);
			
			CShaderManager.SwitchShader (CShaderManager.e_Shaders.e_FadeShader);
			
			Matrix4 m = Matrix4.Translation (m_Pos);
			// An X range of ±1.777 against a Y range of ±1 gives a 16:9 orthographic view.
			proj_view_matrix = Matrix4.Ortho (-1.777f, 1.777f, -1.0f, 1.0f, -1.0f, 1.0f);
			Matrix4 mpv = proj_view_matrix * m;
			
			CShaderManager.SetShaderMatrix (CShaderManager.e_Shaders.e_FadeShader, ref mpv);
			CShaderManager.SetFadeShaderAlpha (m_Alpha);
			
			gfx.SetTexture (0, m_CubixxTexture);
			gfx.SetVertexBuffer (0, m_Vertex_buffer);
			
			gfx.DrawArrays (DrawMode.TriangleStrip, 0, 4);
			
			for (int i = 0; i < m_AddCount; i++)
			{
				m_Adds[i].RenderForFade (gfx);
			}
			
			gfx.Enable (EnableMode.CullFace);
		}
		
		public override void Reset ()
		{
			// Reset leaves position and direction alone and only restarts the fade-in from
			// transparent.
			m_FadeState = e_MCFade.e_MCF_Up;
			m_Alpha = 0.0f;
		}
		
	}
}
