/*
 * Keeps a look-at camera whose position, look-at point and up vector ease toward target values on
 * each Update, and builds view and projection-view matrices from them. The projection is static,
 * rebuilt by every constructor from the static aspect ratio, so m_Aspect must be set first.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;


namespace Cubixx_Mobile
{
	public class CCamera
	{
		public CCamera()
		{
			m_ProjMat = Matrix4.Perspective(0.785f,m_Aspect,1.0f,100.0f);
		}

		public void SetPos(Vector3 p)
		{
			m_Pos = p;
		}

		public void SetTargetPos(Vector3 tp)
		{
			m_TargetPos = tp;
		}

		public void SetLookAt(Vector3 la)
		{
			m_LookAt = la;
		}

		public void SetTargetLookAt(Vector3 tla)
		{
			m_TargetLookAt = tla;
		}

		public void SetTargetUpVec(Vector3 u)
		{
			m_TargetUp = u;
		}

		public void SetUpVec(Vector3 u)
		{
			m_Up = u;
		}

		public Vector3 GetCamPos()
		{
			return m_Pos;
		}

		public void SetDamp(float d)
		{
			// Halved, so SetDamp(8) makes each Update close a quarter of the gap.
			m_Damp = d/2.0f;
		}

		public void Update(float time)
		{
			// Each call closes 1/m_Damp of the remaining gap, whatever the time: the default 8 and
			// a gap of 8 units give steps of 1, then 0.875.
			m_Pos+=((m_TargetPos-m_Pos)/m_Damp);
			m_LookAt+=((m_TargetLookAt-m_LookAt)/m_Damp);
			m_Up+=((m_TargetUp-m_Up)/m_Damp);
		}

		public Matrix4 GetViewMatrix()
		{
			return Matrix4.LookAt(m_Pos,m_LookAt,m_Up);
		}

		public Matrix4 GetCurrentMatrix()
		{
			return m_ProjMat*GetViewMatrix();
		}

		public static Matrix4 GetProjMatrix()
		{
			return m_ProjMat;
		}



		 private Vector3 m_Pos = new Vector3(0.0f,0.0f,0.001f);
		 private Vector3 m_TargetPos = new Vector3(0.0f,0.0f,0.001f);
		 private Vector3 m_LookAt = new Vector3();
		 private Vector3 m_TargetLookAt = new Vector3();
		 private Vector3 m_Up = new Vector3(0.0f,1.0f,0.0f);
		 private Vector3 m_TargetUp = new Vector3(0.0f,1.0f,0.0f);
		 private static Matrix4 m_ProjMat;
		 private float m_Damp = 8.0f;
		 public static float m_Aspect = 1.0f;
	}
}
