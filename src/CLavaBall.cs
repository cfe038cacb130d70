using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile
{
	/// <summary>
	/// The lava ball inside the cube: a power meter that grows and brightens as the level's area
	/// target comes near, lights the inside of the cube and beats the heartbeat sample. It fades
	/// away at the level-end blast and starts again from no progress on the next level.
	/// </summary>
	public class CLavaBall
	{
		public CLavaBall()
		{
			float[] verts, uvs;
			CCubixxCube.SetUpNewCube(1.0f, 4, out m_VertCount, out verts, out uvs);

			// Every vertex is pushed out to radius 1, which rounds the segmented cube into a ball.
			for (int i = 0; i < verts.Length; i += 3)
			{
				Vector3 v = new Vector3(verts[i], verts[i + 1], verts[i + 2]);
				v.Normalize();
				verts[i] = v.X; verts[i + 1] = v.Y; verts[i + 2] = v.Z;
			}

			m_VertexBuffer = new VertexBuffer(m_VertCount, VertexFormat.Float3, VertexFormat.Float2);
			m_VertexBuffer.SetVertices(0, verts);
			m_VertexBuffer.SetVertices(1, uvs);

			m_LavaTexture = new Texture2D("/Application/Resources/lava.bmp", false);
			m_GlowTexture = new Texture2D("/Application/Resources/smoke.bmp", false);

			SetDying(false);
		}

		public void SetSFX(int id)
		{
			m_SFX_Heart = id;
		}

		/// <summary>
		/// p is the progress toward the level target: 0 at the start, 1 at the target. It may pass
		/// 1, but the ball stops growing there.
		/// </summary>
		public void SetPercComplete(float p)
		{
			m_PercComplete = p;
		}

		public void Update(float frame_time)
		{
			// The two layers scroll at different speeds and directions, so the lava seems to churn.
			m_DiffUVOff = new Vector2((m_DiffUVOff.X + frame_time * 0.05f) % 1.0f, (m_DiffUVOff.Y + frame_time * 0.1f) % 1.0f);
			m_GlowUVOff = new Vector2((m_GlowUVOff.X + frame_time * 0.1f) % 1.0f, (m_GlowUVOff.Y + frame_time * 0.03f) % 1.0f);

			// The heart beats once a second while the ball is showing.
			if (m_BeatOn && m_PercComplete > 0.0f)
			{
				m_BeatTimer -= frame_time;
				if (m_BeatTimer <= 0.0f)
				{
					m_BeatTimer = m_BeatTime;
					CSoundEngine.PlaySample(m_SFX_Heart, false);
				}
			}

			if (m_Dying)
			{
				m_Alpha = Math.Max(0.0f, m_Alpha - frame_time);
			}
		}

		/// <summary>
		/// Orange, from a quarter brightness with no progress up to full at the target, and faded
		/// with the ball.
		/// </summary>
		public Vector4 GetLightCol()
		{
			float b = (0.25f + 0.75f * Math.Min(m_PercComplete, 1.0f)) * m_Alpha;
			return new Vector4(1.0f * b, 0.5f * b, 0.1f * b, m_Alpha);
		}

		public void Render(GraphicsContext gfx)
		{
			// The ball grows from a tenth of the cube's size to just over half of it at the target.
			float scale = 0.1f + 0.45f * Math.Min(m_PercComplete, 1.0f);

			CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_LavaShader);
			Matrix4 mat = CParticleEmitter.m_Camera.GetCurrentMatrix() * Matrix4.Scale(scale, scale, scale);
			CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_LavaShader, ref mat);

			Vector4 col = GetLightCol();
			CShaderManager.SetLavaShaderParams(m_DiffUVOff, m_GlowUVOff, new Vector4(1.0f, 1.0f, 1.0f, m_Alpha), col);

			gfx.SetTexture(0, m_LavaTexture);
			gfx.SetTexture(1, m_GlowTexture);
			gfx.SetVertexBuffer(0, m_VertexBuffer);
			gfx.DrawArrays(DrawMode.Triangles, 0, m_VertCount);
		}

		public void TurnOffBeat()
		{
			m_BeatOn = false;
		}

		/// <summary>
		/// SetDying() fades the ball away; SetDying(false) brings it back with no progress and the
		/// beat on.
		/// </summary>
		public void SetDying(bool dying = true)
		{
			m_Dying = dying;
			if (!dying)
			{
				m_Alpha = 1.0f;
				m_PercComplete = 0.0f;
				m_BeatOn = true;
				m_BeatTimer = 0.0f;
			}
		}

		const float m_BeatTime = 1.0f;

		int m_VertCount;
		VertexBuffer m_VertexBuffer;
		Texture2D m_LavaTexture;
		Texture2D m_GlowTexture;

		int m_SFX_Heart;
		float m_PercComplete;
		Vector2 m_DiffUVOff;
		Vector2 m_GlowUVOff;

		bool m_BeatOn;
		float m_BeatTimer;
		bool m_Dying;
		float m_Alpha;
	}
}
