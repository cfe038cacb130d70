// Stand-in for the PlayStation Mobile SDK: the vector and matrix types the game calls, doing the real math.
using System;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y) { X = x; Y = y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public float LengthSquared() { return X * X + Y * Y + Z * Z; }
		public float Length() { return (float)Math.Sqrt(LengthSquared()); }

		/// <summary>Normalises this vector in place.</summary>
		public void Normalize()
		{
			float l = Length();
			if (l > 0) { X /= l; Y /= l; Z /= l; }
		}

		public static Vector3 Clamp(Vector3 v, float min, float max)
		{
			return new Vector3(Math.Clamp(v.X, min, max), Math.Clamp(v.Y, min, max), Math.Clamp(v.Z, min, max));
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
		public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
		public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && v == this; }
		public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public Vector4(Vector2 xy, Vector2 zw) : this(xy.X, xy.Y, zw.X, zw.Y) { }

		public float R { get { return X; } set { X = value; } }
		public float G { get { return Y; } set { Y = value; } }
		public float B { get { return Z; } set { Z = value; } }
		public float A { get { return W; } set { W = value; } }

		public Vector4 Clamp(float min, float max)
		{
			return new Vector4(Math.Clamp(X, min, max), Math.Clamp(Y, min, max), Math.Clamp(Z, min, max), Math.Clamp(W, min, max));
		}

		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
		public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
	}

	/// <summary>
	/// Column-major 4x4 matrix for column vectors: M11..M14 is the first column, M41..M43 the
	/// translation. A * B applies B first.
	/// </summary>
	public struct Matrix4
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		Matrix4(float[] c)
		{
			M11 = c[0]; M12 = c[1]; M13 = c[2]; M14 = c[3];
			M21 = c[4]; M22 = c[5]; M23 = c[6]; M24 = c[7];
			M31 = c[8]; M32 = c[9]; M33 = c[10]; M34 = c[11];
			M41 = c[12]; M42 = c[13]; M43 = c[14]; M44 = c[15];
		}

		float[] Columns()
		{
			return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}

		public static Matrix4 Identity
		{
			get { return new Matrix4(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
		}

		public static Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			float[] x = a.Columns(), y = b.Columns(), r = new float[16];
			for (int c = 0; c < 4; c++)
				for (int row = 0; row < 4; row++)
					for (int k = 0; k < 4; k++)
						r[c * 4 + row] += x[k * 4 + row] * y[c * 4 + k];
			return new Matrix4(r);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return new Vector3(M11 * p.X + M21 * p.Y + M31 * p.Z + M41,
			                   M12 * p.X + M22 * p.Y + M32 * p.Z + M42,
			                   M13 * p.X + M23 * p.Y + M33 * p.Z + M43);
		}

		public static Matrix4 Translation(float x, float y, float z)
		{
			Matrix4 m = Identity;
			m.M41 = x; m.M42 = y; m.M43 = z;
			return m;
		}

		public static Matrix4 Translation(Vector3 t) { return Translation(t.X, t.Y, t.Z); }

		public static Matrix4 Scale(float x, float y, float z)
		{
			Matrix4 m = Identity;
			m.M11 = x; m.M22 = y; m.M33 = z;
			return m;
		}

		public static Matrix4 Scale(Vector3 s) { return Scale(s.X, s.Y, s.Z); }

		/// <summary>Rotates about X, then Y, then Z (angles in radians).</summary>
		public static Matrix4 RotationXyz(Vector3 r)
		{
			float cx = (float)Math.Cos(r.X), sx = (float)Math.Sin(r.X);
			float cy = (float)Math.Cos(r.Y), sy = (float)Math.Sin(r.Y);
			float cz = (float)Math.Cos(r.Z), sz = (float)Math.Sin(r.Z);
			Matrix4 rx = Identity, ry = Identity, rz = Identity;
			rx.M22 = cx; rx.M23 = sx; rx.M32 = -sx; rx.M33 = cx;
			ry.M11 = cy; ry.M13 = -sy; ry.M31 = sy; ry.M33 = cy;
			rz.M11 = cz; rz.M12 = sz; rz.M21 = -sz; rz.M22 = cz;
			return rz * ry * rx;
		}

		public static Matrix4 Perspective(float fovy, float aspect, float near, float far)
		{
			float f = 1.0f / (float)Math.Tan(fovy / 2.0f);
			Matrix4 m = new Matrix4(new float[16]);
			m.M11 = f / aspect;
			m.M22 = f;
			m.M33 = (far + near) / (near - far);
			m.M34 = -1.0f;
			m.M43 = 2.0f * far * near / (near - far);
			return m;
		}

		public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
		{
			Matrix4 m = Identity;
			m.M11 = 2.0f / (right - left);
			m.M22 = 2.0f / (top - bottom);
			m.M33 = -2.0f / (far - near);
			m.M41 = -(right + left) / (right - left);
			m.M42 = -(top + bottom) / (top - bottom);
			m.M43 = -(far + near) / (far - near);
			return m;
		}

		public static Matrix4 LookAt(Vector3 eye, Vector3 center, Vector3 up)
		{
			Vector3 f = center - eye;
			f.Normalize();
			Vector3 s = Cross(f, up);
			s.Normalize();
			Vector3 u = Cross(s, f);
			Matrix4 m = Identity;
			m.M11 = s.X; m.M21 = s.Y; m.M31 = s.Z;
			m.M12 = u.X; m.M22 = u.Y; m.M32 = u.Z;
			m.M13 = -f.X; m.M23 = -f.Y; m.M33 = -f.Z;
			m.M41 = -(s.X * eye.X + s.Y * eye.Y + s.Z * eye.Z);
			m.M42 = -(u.X * eye.X + u.Y * eye.Y + u.Z * eye.Z);
			m.M43 = f.X * eye.X + f.Y * eye.Y + f.Z * eye.Z;
			return m;
		}

		static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
	}
}
