/*
 * Keeps a pool of particles and turns them into per-vertex position, texture-coordinate and colour
 * arrays, then draws them with the particle shader. The call order is SetUp, then SetEmitterType,
 * then Start, FireOnce or Stop; after that, Update and Render run once per frame. Update advances
 * and culls the live particles, uploads the survivors' vertices into the vertex buffer at a
 * caller-given offset, and spawns new bursts on a random timer. Render draws the same vertex range
 * that Update last wrote. The textures and the camera are static, so every emitter shares them.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{
	public class CParticleEmitter
	{
		/// <summary>
		/// One camera for all emitters. Update reads its view matrix, and Render falls back to the
		/// default sprite matrix when it is null.
		/// </summary>
		public static CCamera m_Camera;
		
		/// <summary>
		/// Each Min/Max pair is a per-component range that is sampled once per particle when it
		/// spawns.
		/// </summary>
		public Vector3 m_MaxPos;
		public Vector3 m_MinPos;
		public Vector3 m_MaxVel;
		public Vector3 m_MinVel;
		public Vector3 m_MaxAccel;
		public Vector3 m_MinAccel;
		
		public Vector3 m_MaxRot;
		public Vector3 m_MinRot;
		public Vector3 m_MaxRotTheta;
		public Vector3 m_MinRotTheta;
		
		/// <summary>
		/// When true, only the X components of the scale ranges are sampled, and the result is
		/// copied to Y so particles keep their aspect ratio.
		/// </summary>
		public bool m_UniformScale;
		public Vector2 m_MinScale;
		public Vector2 m_MaxScale;
		public Vector2 m_MinScaleTheta;
		public Vector2 m_MaxScaleTheta;
		
		/// <summary>
		/// A burst fires when m_LaunchTimer drops below zero. The timer is then reloaded from the
		/// launch-time range, and the burst size is drawn from the launch-count range.
		/// </summary>
		public float m_MinLaunchTime;
		public float m_MaxLaunchTime;
		public float m_LaunchTimer;
		public int m_MinLaunchCount;
		public int m_MaxLaunchCount;
		
		/// <summary>
		/// Starting colour for each new particle. The D values are copied into the particle's
		/// m_ColourTheta.
		/// </summary>
		public float m_Alpha;
		public float m_DAlpha;
		public float m_Red;
		public float m_DRed;
		public float m_Green;
		public float m_DGreen;
		public float m_Blue;
		public float m_DBlue;
		
		/// <summary>
		/// Range for a new particle's m_LifeTimer.
		/// </summary>
		public float m_MinLife;
		public float m_MaxLife;

		/// <summary>
		/// Loaded by the first constructed emitter and indexed by e_PartTexture.
		/// </summary>
		private static Texture2D[] m_ParticleTextures = null;

		public enum e_EmitterType
		{
			e_ET_VEL_ARGB = 0,
			e_ET_VEL_ARGB_LINE,
			e_ET_SCALE_ARGB,
			e_ET_VEL_SCALE_ARGB,
			e_ET_VEL_ACC_SCALE_ROT_A,
			e_ET_STARFIELD,
			
			/// <summary>
			/// SetUp uses this value to mean no type: with it, Update advances no particles and
			/// Render draws nothing until SetEmitterType is called.
			/// </summary>
			e_ET_TypeCount,
		}

		public enum e_PartTexture
		{
			e_TID_Star = 0,
			e_TID_GlowStar,
			e_TID_Smoke,
			e_TID_Gradient,
			e_TID_Dot,
			e_TID_ColStar,
			
			e_TID_Count,
		}

		private e_EmitterType m_EmitterType;
		public bool m_CircularExplosion = false;
		public bool m_RenderSeperate = false;
		public bool m_ZWrites = false;
		public bool m_ZTest = false;
		/// <summary>
		/// Bursts still allowed. INFINITY is never decremented, 1 gives a single burst, and 0 stops
		/// spawning while existing particles live on.
		/// </summary>
		private uint m_EmitCounter;
		/// <summary>
		/// Six vertices per particle slot, holding 3 position, 2 UV and 4 colour floats per vertex.
		/// </summary>
		private float[] m_VertPos;
		private float[] m_VertUV;
		private float[] m_VertCol;
		private VertexBuffer m_VertexBuffer = null;
		/// <summary>
		/// m_DrawCount is the number of live particles written by the last Update, and m_DrawOffset
		/// is the particle slot in the vertex buffer where they start.
		/// </summary>
		private int m_MaxParts = 0;
		private int m_DrawCount = 0;
		private int m_DrawOffset = 0;
		
		private const uint INFINITY = 0xffffffff;
		
		private List<CParticle> m_Particles = new List<CParticle>();
		
		public e_PartTexture m_TexureID;
		
		/// <summary>
		/// Only the first instance pays the texture load cost, because the null check makes later
		/// instances reuse the static array.
		/// </summary>
		public CParticleEmitter()
		{
			if(m_ParticleTextures == null)
			{
				m_ParticleTextures = new Texture2D[(int)e_PartTexture.e_TID_Count];
				m_ParticleTextures[(int)e_PartTexture.e_TID_Star] = new Texture2D("/Application/Resources/small_dot.bmp", false);
				m_ParticleTextures[(int)e_PartTexture.e_TID_GlowStar] = new Texture2D("/Application/Resources/star.bmp", false);
				m_ParticleTextures[(int)e_PartTexture.e_TID_Smoke] = new Texture2D("/Application/Resources/smoke.bmp", false);
				m_ParticleTextures[(int)e_PartTexture.e_TID_Gradient] = new Texture2D("/Application/Resources/gradient.bmp", false);
				m_ParticleTextures[(int)e_PartTexture.e_TID_Dot] = new Texture2D("/Application/Resources/dot.bmp", false);
				m_ParticleTextures[(int)e_PartTexture.e_TID_ColStar] = new Texture2D("/Application/Resources/glow_star.bmp", false);
			}
		}
		public Texture2D GetLiveTexture()
		{
			return m_ParticleTextures[(int)m_TexureID];
		}
		/// <summary>
		/// The default of INFINITY makes the emitter fire bursts indefinitely.
		/// </summary>
		public void Start(uint emit_count = INFINITY)
		{
			m_EmitCounter = emit_count;
		}
		public void FireOnce()
		{
			m_EmitCounter = 1;
		}
		public void Stop()
		{
			m_EmitCounter = 0;
		}
		/// <summary>
		/// Fills UV (and, for starfield, colour) data that never changes per slot, so it needs
		/// m_MaxParts and the arrays from SetUp. Called before SetUp, it writes nothing, and SetUp
		/// then resets the type anyway.
		/// </summary>
		public void SetEmitterType(e_EmitterType et)
		{
			m_EmitterType = et;
			
			int idx = 0;
			int idx2 = 0;
			switch(m_EmitterType)
			{
			case e_EmitterType.e_ET_VEL_ARGB:
			case e_EmitterType.e_ET_SCALE_ARGB:
			case e_EmitterType.e_ET_VEL_SCALE_ARGB:
			case e_EmitterType.e_ET_VEL_ACC_SCALE_ROT_A:
				// Two triangles per quad: (0,0),(0,1),(1,0) and (0,1),(1,1),(1,0).
				for(int i = 0; i < m_MaxParts; i++)
				{
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 0;
					
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 0;
				}
				break;
			case e_EmitterType.e_ET_STARFIELD:
				for(int i = 0; i < m_MaxParts; i++)
				{
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 0;
					
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 0;
					
					// Starfield sets all 6 vertices of each slot to opaque white once here; its
					// Update passes only positions, so colours are never rewritten.
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
					m_VertCol[(idx2++)] = 1;
				}
				break;
			case e_EmitterType.e_ET_VEL_ARGB_LINE:
				// Lines use 2 vertices per particle, with UVs (0,1) and (1,1), packed
				// contiguously, so particle i uses UV floats 4i to 4i+3.
				for(int i = 0; i < m_MaxParts; i++)
				{
					m_VertUV[(idx++)] = 0;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
					m_VertUV[(idx++)] = 1;
				}
				break;
			}

		}
		/// <summary>
		/// Passing a shared buffer lets several emitters draw from one VertexBuffer. Each needs its
		/// own draw_offset in Update so their vertex ranges do not overlap.
		/// </summary>
		public void SetUp(int max_parts, VertexBuffer shared_vb = null)
		{
			m_MaxParts = max_parts;
			// Resets the type so a reused emitter draws nothing until SetEmitterType refills the
			// UVs for the new capacity.
			m_EmitterType = e_EmitterType.e_ET_TypeCount;
			m_RenderSeperate = false;
			m_ZWrites = false;
			m_ZTest = false;
			
			// For example, max_parts 100 gives 600 vertices: 1800 position, 1200 UV and 2400
			// colour floats.
			m_VertPos = new float[max_parts * 6 * 3];
			m_VertUV = new float[max_parts * 6 * 2];
			m_VertCol = new float[max_parts * 6 * 4];
			
			if(shared_vb == null)
			{
				m_VertexBuffer = new VertexBuffer((max_parts * 6), new[] {VertexFormat.Float3, VertexFormat.Float2, VertexFormat.Float4});
			}
			else
			{
				m_VertexBuffer = shared_vb;
			}
		}
		
		/// <summary>
		/// Returns the number of particles drawn this frame. The caller can add it to draw_offset
		/// for the next emitter sharing the buffer; for example, a first emitter at offset 0
		/// returning 10 occupies vertices 0 to 59.
		/// </summary>
		public int Update(float frame_time, int draw_offset = 0)
		{

			int idx = 0;
			m_DrawCount = 0;
			m_DrawOffset = draw_offset;
			
			if(m_Particles.Count > 0)
			{
				// Dead particles are collected and removed after the loop, because removing from
				// m_Particles inside foreach would throw.
				List<CParticle> kill_list = new List<CParticle>();
				
				switch(m_EmitterType)
				{
				case e_EmitterType.e_ET_VEL_ARGB:
				{
					// Copies the transposed 3x3 rotation part of the view matrix into an identity
					// matrix; for a pure rotation the transpose is its inverse. Translation is
					// left at zero.
					Matrix4 inv_cam_mat = Matrix4.Identity;
					Matrix4 cam_mat = m_Camera.GetViewMatrix();
					inv_cam_mat.M11 = cam_mat.M11;
					inv_cam_mat.M12 = cam_mat.M21;
					inv_cam_mat.M13 = cam_mat.M31;
				
					inv_cam_mat.M21 = cam_mat.M12;
					inv_cam_mat.M22 = cam_mat.M22;
					inv_cam_mat.M23 = cam_mat.M32;
				
					inv_cam_mat.M31 = cam_mat.M13;
					inv_cam_mat.M32 = cam_mat.M23;
					inv_cam_mat.M33 = cam_mat.M33;
					
					foreach(CParticle p in m_Particles)
					{
						// A true result means the particle has expired. Survivors write their
						// vertices at idx, which each particle call advances by ref.
						if(p.Update_ET_VEL_ARGB(frame_time, ref idx, ref m_VertPos, ref m_VertCol, ref inv_cam_mat) == true)
						{
							kill_list.Add(p);
						}
						else
						{
							m_DrawCount++;
						}
					}
				}
				break;
				case e_EmitterType.e_ET_VEL_ARGB_LINE:
				{				
					foreach(CParticle p in m_Particles)
					{
						if(p.Update_ET_VEL_ARGB_LINE(frame_time, ref idx, ref m_VertPos, ref m_VertCol) == true)
						{
							kill_list.Add(p);
						}
						else
						{
							m_DrawCount++;
						}
					}
				}
				break;
				
				case e_EmitterType.e_ET_SCALE_ARGB:
				{	
					Matrix4 inv_cam_mat = Matrix4.Identity;
					Matrix4 cam_mat = m_Camera.GetViewMatrix();
					inv_cam_mat.M11 = cam_mat.M11;
					inv_cam_mat.M12 = cam_mat.M21;
					inv_cam_mat.M13 = cam_mat.M31;
				
					inv_cam_mat.M21 = cam_mat.M12;
					inv_cam_mat.M22 = cam_mat.M22;
					inv_cam_mat.M23 = cam_mat.M32;
				
					inv_cam_mat.M31 = cam_mat.M13;
					inv_cam_mat.M32 = cam_mat.M23;
					inv_cam_mat.M33 = cam_mat.M33;
					
					foreach(CParticle p in m_Particles)
					{
						if(p.Update_ET_SCALE_ARGB(frame_time, ref idx, ref m_VertPos, ref m_VertCol, ref inv_cam_mat) == true)
						{
							kill_list.Add(p);
						}
						else
						{
							m_DrawCount++;
						}
					}
				}
				break;
				
				case e_EmitterType.e_ET_VEL_SCALE_ARGB:
				{
					Matrix4 inv_cam_mat = Matrix4.Identity;
					Matrix4 cam_mat = m_Camera.GetViewMatrix();
					inv_cam_mat.M11 = cam_mat.M11;
					inv_cam_mat.M12 = cam_mat.M21;
					inv_cam_mat.M13 = cam_mat.M31;
				
					inv_cam_mat.M21 = cam_mat.M12;
					inv_cam_mat.M22 = cam_mat.M22;
					inv_cam_mat.M23 = cam_mat.M32;
				
					inv_cam_mat.M31 = cam_mat.M13;
					inv_cam_mat.M32 = cam_mat.M23;
					inv_cam_mat.M33 = cam_mat.M33;
					
					foreach(CParticle p in m_Particles)
					{
						if(p.Update_ET_VEL_SCALE_ARGB(frame_time, ref idx, ref m_VertPos, ref m_VertCol, ref inv_cam_mat) == true)
						{
							kill_list.Add(p);
						}
						else
						{
							m_DrawCount++;
						}
					}
				}
				break;
				
				case e_EmitterType.e_ET_VEL_ACC_SCALE_ROT_A:
				{
					Matrix4 inv_cam_mat = Matrix4.Identity;
					// Only this type tolerates a missing camera, falling back to the identity
					// rotation.
					if(m_Camera != null)
					{
						Matrix4 cam_mat = m_Camera.GetViewMatrix();
						inv_cam_mat.M11 = cam_mat.M11;
						inv_cam_mat.M12 = cam_mat.M21;
						inv_cam_mat.M13 = cam_mat.M31;
					
						inv_cam_mat.M21 = cam_mat.M12;
						inv_cam_mat.M22 = cam_mat.M22;
						inv_cam_mat.M23 = cam_mat.M32;
					
						inv_cam_mat.M31 = cam_mat.M13;
						inv_cam_mat.M32 = cam_mat.M23;
						inv_cam_mat.M33 = cam_mat.M33;
					}					
					foreach(CParticle p in m_Particles)
					{
						if(p.Update_ET_VEL_ACC_SCALE_ROT_A(frame_time, ref idx, ref m_VertPos, ref m_VertCol, ref inv_cam_mat) == true)
						{
							kill_list.Add(p);
						}
						else
						{
							m_DrawCount++;
						}
					}
				}
				break;
				
				case e_EmitterType.e_ET_STARFIELD:
				{
					foreach(CParticle p in m_Particles)
					{
						if(p.Update_ET_STARFIELD(frame_time, ref idx, ref m_VertPos) == true)
						{
							kill_list.Add(p);
						}
						else
						{
							m_DrawCount++;
						}
					}
				}
				break;
				}
				
				// Particles spawned later in this call are not counted or uploaded until the next
				// Update.
				if(kill_list.Count > 0)
				{
					foreach(CParticle p in kill_list)
					{
						m_Particles.Remove(p);
					}
				}
				
				if(m_DrawCount > 0)
				{
					// Copies vertices from index 0 of the local arrays into the buffer starting at
					// vertex draw_offset*6, for m_DrawCount*6 vertices on each of the three
					// streams.
					m_VertexBuffer.SetVertices(0, m_VertPos, draw_offset*6, 0, (m_DrawCount*6));
					m_VertexBuffer.SetVertices(1, m_VertUV, draw_offset*6, 0, (m_DrawCount*6));
					m_VertexBuffer.SetVertices(2, m_VertCol, draw_offset*6, 0, (m_DrawCount*6));
				}
			}
			
			//Particle production...
			m_LaunchTimer -= frame_time;
			
			// Bursts need both a remaining count and an expired timer, so Stop halts spawning even
			// after the timer runs out.
			if(m_EmitCounter > 0 && m_LaunchTimer < 0.0f)
			{
				// INFINITY equals uint.MaxValue, so skipping the decrement keeps a default Start
				// running forever.
				if(m_EmitCounter < INFINITY)
				{
					m_EmitCounter--;
				}
				
				m_LaunchTimer = CUtility.RandRange(m_MinLaunchTime, m_MaxLaunchTime);
				int launch_count = CUtility.RandRange(m_MinLaunchCount, m_MaxLaunchCount);
				
				float cricular_fire_power = 0;
				// The speed for every particle is the length of m_MaxVel; for example, (3,4,0)
				// gives 5.
				if(m_CircularExplosion == true)
				{
					Vector3 tvec = m_MaxVel;
					cricular_fire_power = tvec.Length();
				}
				
				for(int lc = 0; lc < launch_count; lc++)
				{
					// Spawning stops at m_MaxParts because the vertex arrays and buffer only have
					// that many slots; the rest of the burst is dropped.
					if(m_Particles.Count < m_MaxParts)//Don't overdraw...
					{
						CParticle np = new CParticle();
						np.m_Pos.X = CUtility.RandRange(m_MinPos.X, m_MaxPos.X);
						np.m_Pos.Y = CUtility.RandRange(m_MinPos.Y, m_MaxPos.Y);
						np.m_Pos.Z = CUtility.RandRange(m_MinPos.Z, m_MaxPos.Z);
					
						np.m_Vel.X = CUtility.RandRange(m_MinVel.X, m_MaxVel.X);
						np.m_Vel.Y = CUtility.RandRange(m_MinVel.Y, m_MaxVel.Y);
						np.m_Vel.Z = CUtility.RandRange(m_MinVel.Z, m_MaxVel.Z);
						
						// Keeps the random direction but replaces its magnitude, so all particles
						// in the burst move at the same speed.
						if(m_CircularExplosion == true)
						{
							Vector3 tvec = np.m_Vel;
							tvec.Normalize();
							tvec *= cricular_fire_power;
							np.m_Vel = tvec;
						}
						
						np.m_Accel.X = CUtility.RandRange(m_MinAccel.X, m_MaxAccel.X);
						np.m_Accel.Y = CUtility.RandRange(m_MinAccel.Y, m_MaxAccel.Y);
						np.m_Accel.Z = CUtility.RandRange(m_MinAccel.Z, m_MaxAccel.Z);
						
						np.m_Rot.X = CUtility.RandRange(m_MaxRot.X, m_MinRot.X);
						np.m_Rot.Y = CUtility.RandRange(m_MaxRot.Y, m_MinRot.Y);
						np.m_Rot.Z = CUtility.RandRange(m_MaxRot.Z, m_MinRot.Z);
					
						np.m_RotTheta.X = CUtility.RandRange(m_MinRotTheta.X, m_MaxRotTheta.X);
						np.m_RotTheta.Y = CUtility.RandRange(m_MinRotTheta.Y, m_MaxRotTheta.Y);
						np.m_RotTheta.Z = CUtility.RandRange(m_MinRotTheta.Z, m_MaxRotTheta.Z);
					
						if(m_UniformScale == true)
						{
							np.m_Scale.Y = np.m_Scale.X = CUtility.RandRange(m_MinScale.X, m_MaxScale.X);
							np.m_ScaleTheta.Y = np.m_ScaleTheta.X = CUtility.RandRange(m_MinScaleTheta.X, m_MaxScaleTheta.X);
						}
						else
						{
							np.m_Scale.X = CUtility.RandRange(m_MinScale.X, m_MaxScale.X);
							np.m_Scale.Y = CUtility.RandRange(m_MinScale.Y, m_MaxScale.Y);
						
							np.m_ScaleTheta.X = CUtility.RandRange(m_MinScaleTheta.X, m_MaxScaleTheta.X);
							np.m_ScaleTheta.Y = CUtility.RandRange(m_MinScaleTheta.Y, m_MaxScaleTheta.Y);
						}
		
						np.m_Colour = new Vector4(m_Red, m_Green, m_Blue, m_Alpha);
						np.m_ColourTheta = new Vector4(m_DRed, m_DGreen, m_DBlue, m_DAlpha);
					
						np.m_LifeTimer = CUtility.RandRange(m_MinLife, m_MaxLife);
						
						// Line particles start their trail at m_MinPos rather than at the sampled
						// position.
						if(m_EmitterType == e_EmitterType.e_ET_VEL_ARGB_LINE)
						{
							np.m_LastPos = m_MinPos;
						}
						m_Particles.Add(np);
					}
				}
			}
			
			return(m_DrawCount);
		}
		
		/// <summary>
		/// Draws the range uploaded by the last Update and does nothing when it counted no
		/// particles. Depth flags set no render state here.
		/// </summary>
		public void Render(GraphicsContext gfx)
		{
			if(m_DrawCount > 0)
			{
				if(m_ZWrites == true)
				{
					System.Console.WriteLine("Looks like this is never needed?");
				}
				
				CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_ParticleShader);
				
				Matrix4 trans_mat;
				// Without a camera, the particles are drawn with the default sprite matrix.
				if(m_Camera == null)
				{
					trans_mat = CSprite.GetDefaultMatrix();
				}
				else
				{
					trans_mat = m_Camera.GetCurrentMatrix();
				}
				
				CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_ParticleShader, ref trans_mat);
				
				gfx.SetTexture(0, m_ParticleTextures[(int)m_TexureID]);
				
				gfx.SetVertexBuffer(0, m_VertexBuffer);
				
				switch(m_EmitterType)
				{
				case e_EmitterType.e_ET_VEL_ARGB:
				case e_EmitterType.e_ET_SCALE_ARGB:
				case e_EmitterType.e_ET_VEL_SCALE_ARGB:
				case e_EmitterType.e_ET_VEL_ACC_SCALE_ROT_A:
					// Six vertices per particle, starting at the shared-buffer offset.
					gfx.DrawArrays(DrawMode.Triangles, m_DrawOffset*6, (m_DrawCount*6));
					break;
				case e_EmitterType.e_ET_VEL_ARGB_LINE:
				{
					// Two vertices per particle, matching the packed UV layout written by
					// SetEmitterType.
					gfx.DrawArrays(DrawMode.Lines, m_DrawOffset*6, (m_DrawCount*2));
				}
				break;
				case e_EmitterType.e_ET_STARFIELD:
				{
					// The starfield replaces the camera matrix with a fixed perspective of 0.785
					// radians (about pi/4), a 16:9 aspect, near 0.01 and far 100000, viewed from
					// z=1 toward the origin.
					Matrix4 new_mat = Matrix4.Perspective(0.785f, 16.0f/9.0f, 0.01f, 100000.0f);
					Matrix4 view_mat = Matrix4.LookAt(new Vector3(0,0,1), new Vector3(0,0,0), new Vector3(0,1,0));
					trans_mat = new_mat * view_mat;
					CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_ParticleShader, ref trans_mat);
					gfx.DrawArrays(DrawMode.Triangles, m_DrawOffset*6, (m_DrawCount*6));
				}
				break;
				}
			}
		}
		
		/// <summary>
		/// Changes only the alpha rate of particles alive now; particles spawned later still get
		/// m_DAlpha.
		/// </summary>
		public void FadeOut(float fade_val)
		{
			foreach(CParticle p in m_Particles)
			{
				p.m_ColourTheta.A = fade_val;
			}
		}

		/// <summary>
		/// Zeroing m_DrawCount makes Render draw nothing until the next Update, even though the
		/// buffer still holds old vertices.
		/// </summary>
		public void KillAll()
		{
			m_Particles.Clear();
			m_DrawCount = 0;
		}

	}
}
