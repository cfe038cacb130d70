/*
 * Base class for an object that sits on one face of a cube spanning -1 to 1 on each axis. It
 * stores the position, the current face and four direction vectors, and subclasses supply
 * rendering and per-frame updates. Static helpers convert between a position on a face and a 128
 * by 128 texture grid, using a caller-supplied direction array. SlideObject moves the position
 * along the stored directions in steps of 1/64.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{ 
	public abstract class CObjectOnCube
	{
		//position and current face
		protected Vector3 m_Pos;
		protected e_Face m_Face_ID;
		protected float m_Vel;
		protected bool m_Initialised;
		protected Vector3 m_SlideVec;
		protected e_Slide_Dir m_CurrentSlideDir;


		/// <summary>
		/// Indexed as SlideObject reads it: 0 left, 1 right, 2 up, 3 down.
		/// </summary>
		protected Vector3[] m_Directions = new Vector3[4];
		
		public CObjectOnCube ()
		{
		}
		
		public virtual void Initialise()
		{
			Reset ();
		}

		public virtual void Reset()
		{
			m_Face_ID = e_Face.e_FFront;
			m_Pos = new Vector3(0f, 0f, 1f);
		}

		public Vector3 GetPos()
		{
			return m_Pos;
		}

		public e_Face GetCurrentFace()
		{
			return m_Face_ID;
		}

		/// <summary>
		/// x is taken from the axis where dir_array[1] is nonzero and y from the axis of
		/// dir_array[2], each mapped from -1..1 to 0..1. For example, pos.X = 0.5 on the first axis
		/// gives x = 0.75.
		/// </summary>
		public static void GetUVCoords(out float x, out float y, Vector3 pos, Vector3[] dir_array, e_Rot_Phase rp = e_Rot_Phase.e_RP_Up)
		{
			if(dir_array[1].X != 0.0f)
			{
				x = (pos.X+ 1f) / 2f;
			}
			else if(dir_array[1].Y != 0.0f)
			{
				x = (pos.Y + 1f) / 2f;
			}
			else
			{
				x = (pos.Z + 1f) / 2f;
			}
			
			if(dir_array[2].X != 0.0f)
			{
				y = (pos.X + 1f) / 2f;
			}
			else if(dir_array[2].Y != 0.0f)
			{
				y = (pos.Y + 1f) / 2f;
			}
			else
			{
				y = (pos.Z + 1f) / 2f;
			}

			// Flip y so that it grows in the direction opposite to the up vector.
			y = 1f- y;

			// For left and right phases the two values are swapped and both mirrored.
			if(rp == e_Rot_Phase.e_RP_Right || rp == e_Rot_Phase.e_RP_Left)
			{
				float temp;
				temp = x;

				x = 1f- y;
				y = 1f- temp;
			}
		}
		
		public static void GetTextCoords(out int x_coord, out int y_coord, Vector3 pos, Vector3[] dir_array, e_Rot_Phase rp= e_Rot_Phase.e_RP_Up)
		{
			//clamp to be sure we're on map
			pos = Vector3.Clamp(pos, -1.0f, 1.0f);

			float x; float y;

			GetUVCoords(out x, out y, pos, dir_array, rp);

			// The clamp keeps results within 0..128, and an edge value of 1 maps to 128.
			x_coord = (int)(x * 128);
			y_coord= (int)(y * 128);
		}
		
		
		
		/// <summary>
		/// Reverses GetTextCoords by undoing the swap, then the flip, then rescaling. Only the two
		/// in-plane components of pos are written. For example, x = 96 gives 96/64 - 1 = 0.5.
		/// </summary>
		public static void FindWorldSpaceFromTextureCoord(ref Vector3 pos, int x, int y, Vector3[] dir_array, e_Rot_Phase rp= e_Rot_Phase.e_RP_Up )
		{
			//if tilted toward left or right then swap and mirror x and y coordinates
			int temp;

			if(rp == e_Rot_Phase.e_RP_Right || rp == e_Rot_Phase.e_RP_Left)
			{
				temp = x;
				x = 128- y;
				y = 128- temp;
			}

			y = 128-y;

			float size = 64f;
		
			if(dir_array[1].X != 0.0f)
			{
				pos.X = (x / size) - 1.0f;
			}
			else if(dir_array[1].Y != 0.0f)
			{
				pos.Y = (x / size)-1.0f;
			}
			else
			{
				pos.Z = (x / size)-1.0f;
			}
			
			if(dir_array[2].X != 0.0f)
			{
				pos.X = (y / size) - 1.0f;
				return;
			}
			else if(dir_array[2].Y != 0.0f)
			{
				pos.Y = (y / size) - 1.0f;
				return;
			}
			else
			{
				pos.Z =(y / size) - 1.0f;
				return;
			}

		}
		


		public virtual void Move(Vector3 move_vec)
		{
			m_Pos += move_vec;
		}
		
		
		public void SetVel(float v)
		{
			m_Vel = v;
		}


		public Vector3 SlideObject(e_Slide_Dir sd, int dist)
		{
			// Cleared first, so None or a dist of 0 or less returns zero and leaves m_Pos
			// unchanged.
			m_SlideVec = new Vector3( 0f, 0f, 0f);
			m_CurrentSlideDir = sd;
		
			if(sd != e_Slide_Dir.e_SD_None && dist > 0)
			{
				//set up vectors
				switch(sd)
				{
				case(e_Slide_Dir.e_SD_Up):
				case(e_Slide_Dir.e_SD_UpEnd):
				{
					// 1/64 per unit is 2/128, one texel on the 128 grid if the vector has unit
					// length. End variants move the same as the plain directions.
					m_SlideVec = m_Directions[2] * (float)(0.015625f * dist);
					m_Pos += m_SlideVec;
				}
					break;
				case(e_Slide_Dir.e_SD_Down):
				case(e_Slide_Dir.e_SD_DownEnd):
				{
					m_SlideVec = m_Directions[3] * (float)(0.015625f * dist);
					m_Pos += m_SlideVec;
				}
					break;
				case(e_Slide_Dir.e_SD_Left):
				case(e_Slide_Dir.e_SD_LeftEnd):
				{
					m_SlideVec = m_Directions[0] * (float)(0.015625f * dist);
					m_Pos += m_SlideVec;
				}
					break;
				case(e_Slide_Dir.e_SD_Right):
				case(e_Slide_Dir.e_SD_RightEnd):
				{
					m_SlideVec = m_Directions[1] * (float)(0.015625f * dist);
					m_Pos += m_SlideVec;
				}
					break;
				}
		
			}
		
		return m_SlideVec;
		}

		public abstract void Render(GraphicsContext gfx);
		public abstract void Update(float time);

	}
}
