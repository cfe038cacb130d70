// Simple Particle System class

using Sce.PlayStation.Core;

namespace Cubixx_Mobile
{
	/// <summary>
	/// Holds the state of one particle and advances it once per frame by an elapsed time. It then
	/// writes the particle's geometry into vertex arrays that the caller owns. Each Update_ variant
	/// changes a different mix of position, velocity, scale, rotation and colour, then checks
	/// whether the particle has died. A surviving particle appends six vertices (a quad as two
	/// triangles), or two for the line variant, starting at vert_off, and advances vert_off so many
	/// particles can pack into one buffer. Positions take three floats per vertex and colours four.
	/// A true result reports a death on this call; a particle that is already dead returns false
	/// and writes nothing.
	/// </summary>
	public class CParticle
	{
		// *** data ***
	
		public Vector3	m_Pos	= new Vector3(0,0,0);
		/// <summary>
		/// Added to m_Pos as m_Vel*time by every update except Update_ET_SCALE_ARGB.
		/// </summary>
		public Vector3	m_Vel	= new Vector3(0,0,0);
		/// <summary>
		/// Added to m_Vel before m_Pos moves, and only in Update_ET_VEL_ACC_SCALE_ROT_A and
		/// Update_ET_STARFIELD.
		/// </summary>
		public Vector3	m_Accel	= new Vector3(0,0,0);
		/// <summary>
		/// Per-axis angles passed to Matrix4.RotationXyz; m_RotTheta is their rate and is applied
		/// only by Update_ET_VEL_ACC_SCALE_ROT_A.
		/// </summary>
		public Vector3	m_Rot	= new Vector3(0,0,0);
		public Vector3	m_RotTheta = new Vector3(0,0,0);
		
		/// <summary>
		/// X and Y multiply the quad's size, while the line variant uses X as its trail-length
		/// factor; m_ScaleTheta is the rate of change.
		/// </summary>
		public Vector2	m_Scale		= new Vector2(1,1);
	    public Vector2	m_ScaleTheta	= new Vector2(0,0);
	    
	    /// <summary>
	    /// Clamped to 0..1 after each step, with m_ColourTheta added per unit of time; zero alpha
	    /// or zero R+G+B ends the particle.
	    /// </summary>
	    public Vector4	m_Colour		= new Vector4(1,1,1,1);
	    public Vector4	m_ColourTheta	= new Vector4(0,0,0,0);
	    
	    
	    	    /// <summary>
	    	    /// Remaining life in the same units as the time argument; at zero or below the
	    	    /// particle counts as dead and the update methods do nothing.
	    	    /// </summary>
	    	    public float	m_LifeTimer;
	    			
		/// <summary>
		/// Position before the latest step, kept only so the line variant can draw a streak along
		/// the direction of travel.
		/// </summary>
		public Vector3	m_LastPos = new Vector3(0,0,0);
		
		// *** methods ***
		
		public void			SetAlpha( float a )
		{
			m_Colour.A = a;
		}
		
		/// <summary>
		/// Corner offsets for two triangles that share an edge, three floats per vertex, in corner
		/// order 0,1,2 then 1,3,2, matching the transformed path.
		/// </summary>
		static float[] base_vert_data = new float[]{
			-0.1f,-0.1f, 0.0f,
			-0.1f, 0.1f, 0.0f,
			 0.1f,-0.1f, 0.0f,
			 
			-0.1f, 0.1f, 0.0f,
			 0.1f, 0.1f, 0.0f,
			 0.1f,-0.1f, 0.0f
		};
		
		
		/// <summary>
		/// Writes the 18 floats of base_vert_data offset by m_Pos, giving an axis-aligned,
		/// unrotated, unscaled quad; vert_index is a float index, not a vertex index.
		/// </summary>
		void	SetPosData( Vector3 pos, ref float[] vert_pos, int vert_index )
		{
			vert_pos[vert_index++]	= base_vert_data[0]	 + m_Pos.X;
			vert_pos[vert_index++]	= base_vert_data[1]	 + m_Pos.Y;
			vert_pos[vert_index++]	= base_vert_data[2]	 + m_Pos.Z;
			vert_pos[vert_index++]	= base_vert_data[3]	 + m_Pos.X;
			vert_pos[vert_index++]	= base_vert_data[4]	 + m_Pos.Y;
			vert_pos[vert_index++]	= base_vert_data[5]	 + m_Pos.Z;
			vert_pos[vert_index++]	= base_vert_data[6]	 + m_Pos.X;
			vert_pos[vert_index++]	= base_vert_data[7]	 + m_Pos.Y;
			vert_pos[vert_index++]	= base_vert_data[8]	 + m_Pos.Z;
			vert_pos[vert_index++]	= base_vert_data[9]	 + m_Pos.X;
			vert_pos[vert_index++]	= base_vert_data[10] + m_Pos.Y;
			vert_pos[vert_index++]	= base_vert_data[11] + m_Pos.Z;
			vert_pos[vert_index++]	= base_vert_data[12] + m_Pos.X;
			vert_pos[vert_index++]	= base_vert_data[13] + m_Pos.Y;
			vert_pos[vert_index++]	= base_vert_data[14] + m_Pos.Z;
			vert_pos[vert_index++]	= base_vert_data[15] + m_Pos.X;
			vert_pos[vert_index++]	= base_vert_data[16] + m_Pos.Y;
			vert_pos[vert_index++]	= base_vert_data[17] + m_Pos.Z;
		}	
		
		
		/// <summary>
		/// The four distinct corners of a 0.2 by 0.2 quad centred on the origin in the z=0 plane.
		/// </summary>
		static Vector3[] sprite_corners = new Vector3[]
		{
			new Vector3(-0.1f,-0.1f,0),//0
			new Vector3(-0.1f, 0.1f,0),//1
			new Vector3( 0.1f,-0.1f,0),//2
			new Vector3( 0.1f, 0.1f,0) //3
		};
		
		/// <summary>
		/// Scratch storage shared by every CParticle; its contents are meaningful only during one
		/// SetPosData call.
		/// </summary>
		static Vector3[] work_vec_array = new Vector3[4];
		
		/// <summary>
		/// Transforms each corner once, then emits triangles 0,1,2 and 1,3,2, so the shared corners
		/// 1 and 2 are written twice but transformed only once.
		/// </summary>
		void	SetPosData( Matrix4 transform_matrix, ref float[] vert_pos, int vert_index )
		{
			work_vec_array[0] = transform_matrix.TransformPoint( sprite_corners[0] );
			work_vec_array[1] = transform_matrix.TransformPoint( sprite_corners[1] );
			work_vec_array[2] = transform_matrix.TransformPoint( sprite_corners[2] );
			work_vec_array[3] = transform_matrix.TransformPoint( sprite_corners[3] );

			vert_pos[vert_index++]	= work_vec_array[0].X;
			vert_pos[vert_index++]	= work_vec_array[0].Y;
			vert_pos[vert_index++]	= work_vec_array[0].Z;
			vert_pos[vert_index++]	= work_vec_array[1].X;
			vert_pos[vert_index++]	= work_vec_array[1].Y;
			vert_pos[vert_index++]	= work_vec_array[1].Z;
			vert_pos[vert_index++]	= work_vec_array[2].X;
			vert_pos[vert_index++]	= work_vec_array[2].Y;
			vert_pos[vert_index++]	= work_vec_array[2].Z;
			vert_pos[vert_index++]	= work_vec_array[1].X;
			vert_pos[vert_index++]	= work_vec_array[1].Y;
			vert_pos[vert_index++]	= work_vec_array[1].Z;
			vert_pos[vert_index++]	= work_vec_array[3].X;
			vert_pos[vert_index++]	= work_vec_array[3].Y;
			vert_pos[vert_index++]	= work_vec_array[3].Z;
			vert_pos[vert_index++]	= work_vec_array[2].X;
			vert_pos[vert_index++]	= work_vec_array[2].Y;
			vert_pos[vert_index++]	= work_vec_array[2].Z;
		}		

		
		/// <summary>
		/// Texture coordinates for the six vertices, two floats each, in the same corner order as
		/// the positions, with corner 0 at (0,0) and corner 3 at (1,1).
		/// </summary>
		static float[] base_uv_data = new float[]{
			0,0,//0
			0,1,//1
			1,0,//2
			0,1,//1
			1,1,//3
			1,0, //2
		};
		
		
		
		/// <summary>
		/// Opaque white for six vertices, four floats each.
		/// </summary>
		static float[] base_colour_data = new float[]{
			1,1,1,1,
			1,1,1,1,
			1,1,1,1,

			1,1,1,1,
			1,1,1,1,
			1,1,1,1,
		};				
		
		/// <summary>
		/// Writes the particle's own m_Colour as RGBA to six vertices from float index col_index,
		/// filling 24 floats.
		/// </summary>
		void	SetColData( Vector4 col, ref float[] vert_colour, int col_index )
		{
			
			vert_colour[col_index++] = m_Colour.R;
			vert_colour[col_index++] = m_Colour.G;
			vert_colour[col_index++] = m_Colour.B;
			vert_colour[col_index++] = m_Colour.A;

			vert_colour[col_index++] = m_Colour.R;
			vert_colour[col_index++] = m_Colour.G;
			vert_colour[col_index++] = m_Colour.B;
			vert_colour[col_index++] = m_Colour.A;

			vert_colour[col_index++] = m_Colour.R;
			vert_colour[col_index++] = m_Colour.G;
			vert_colour[col_index++] = m_Colour.B;
			vert_colour[col_index++] = m_Colour.A;

			vert_colour[col_index++] = m_Colour.R;
			vert_colour[col_index++] = m_Colour.G;
			vert_colour[col_index++] = m_Colour.B;
			vert_colour[col_index++] = m_Colour.A;

			vert_colour[col_index++] = m_Colour.R;
			vert_colour[col_index++] = m_Colour.G;
			vert_colour[col_index++] = m_Colour.B;
			vert_colour[col_index++] = m_Colour.A;

			vert_colour[col_index++] = m_Colour.R;
			vert_colour[col_index++] = m_Colour.G;
			vert_colour[col_index++] = m_Colour.B;
			vert_colour[col_index++] = m_Colour.A;
			
		}			
		
		
		
		/// <summary>
		/// Moves the particle by velocity and fades its colour, then draws a quad whose matrix
		/// combines translation to m_Pos, the caller's alignment matrix, m_Scale and m_Rot, in that
		/// order.
		/// </summary>
		public bool	Update_ET_VEL_ARGB( float time, ref int vert_off, ref float[] vert_pos, ref float[] vert_colour, ref Matrix4 screen_align_matrix )
		{
			// *** update particle state ***
			if (m_LifeTimer > 0)
			{
				m_Pos	+= (m_Vel*time);
				
				m_Colour	+= (m_ColourTheta*time);
				m_Colour	= m_Colour.Clamp( 0, 1 );
				// Example: alpha 0.1 with m_ColourTheta.A of -0.5 and time 0.3 gives -0.05, which
				// clamps to 0, so the particle dies even if life remains. Life only counts down
				// when neither colour test fires.
				if (m_Colour.A <= 0)
				{
					m_LifeTimer = 0;
				}
				else
				if (m_Colour.R+m_Colour.G+m_Colour.B == 0)
				{
					m_LifeTimer = 0;
				}
				else
				{
					m_LifeTimer	-= time;
				}
				
				// Example: 0.5 life left and time 0.6 leave -0.1, so this returns true, writes no
				// vertices and leaves vert_off unchanged.
				if (m_LifeTimer <= 0 )	return true;
				
				
				
				
				
				
				// *** update particle sprite ***
				int vert_pos_index = vert_off * 3; 

				// vert_off counts vertices: with vert_off 12, positions start at float 36, colours
				// at float 48, and vert_off becomes 18 for the next particle.
				int vert_col_index = vert_off * 4; 

				vert_off = vert_off + 6;				
								
				Matrix4 transform_matrix = Matrix4.Translation( m_Pos );
				transform_matrix *= screen_align_matrix;
				transform_matrix *= Matrix4.Scale(m_Scale.X, m_Scale.Y, 1);
				transform_matrix *= Matrix4.RotationXyz( m_Rot );

				SetPosData( transform_matrix, ref vert_pos, vert_pos_index );
				SetColData( m_Colour, ref vert_colour, vert_col_index );
			}

			return false;
		}			
		
		
		
		
		/// <summary>
		/// Draws the particle as a two-vertex segment that starts at the new position and extends
		/// forward along the last step.
		/// </summary>
		public bool	Update_ET_VEL_ARGB_LINE( float time, ref int vert_off, ref float[] vert_pos, ref float[] vert_colour )
		{
			if (m_LifeTimer > 0)
			{
				// Copied before moving, so the difference below is exactly this step's
				// displacement, m_Vel*time.
				m_LastPos.X = m_Pos.X;
				m_LastPos.Y = m_Pos.Y;
				m_LastPos.Z = m_Pos.Z;
				
				m_Pos	+= (m_Vel*time);
				
				
				// *** update particle sprite ***
				int vert_pos_index	= vert_off * 3; 
				int vert_col_index	= vert_off * 4; 
				
				vert_pos[vert_pos_index++] = m_Pos.X;
				vert_pos[vert_pos_index++] = m_Pos.Y;
				vert_pos[vert_pos_index++] = m_Pos.Z;
				// Example: last position (0,0,0), current (1,0,0) and m_Scale.X of 2 give an end
				// point of (3,0,0); with zero velocity the segment collapses to a point.
				vert_pos[vert_pos_index++] = m_Pos.X+((m_Pos.X-m_LastPos.X)*m_Scale.X);
				vert_pos[vert_pos_index++] = m_Pos.Y+((m_Pos.Y-m_LastPos.Y)*m_Scale.X);
				vert_pos[vert_pos_index++] = m_Pos.Z+((m_Pos.Z-m_LastPos.Z)*m_Scale.X);


				m_Colour	+= (m_ColourTheta*time);
				m_Colour	= m_Colour.Clamp( 0, 1 );
				if (m_Colour.A <= 0)
				{
					m_LifeTimer = 0;
				}
				else
				if (m_Colour.R+m_Colour.G+m_Colour.B == 0)
				{
					m_LifeTimer = 0;
				}
				else
				{
					m_LifeTimer	-= time;
				}
				
				// The positions above are already written when this returns, but vert_off is not
				// advanced, so the next particle writes over that slot.
				if (m_LifeTimer <= 0 )	return true;

				vert_off	= vert_off + 2;
				
				SetColData( m_Colour, ref vert_colour, vert_col_index );
			}
			
			return false;
		}
		
		
		
		
		/// <summary>
		/// Grows or shrinks the quad and fades its colour while m_Pos stays fixed.
		/// </summary>
		public bool	Update_ET_SCALE_ARGB( float time, ref int vert_off, ref float[] vert_pos, ref float[] vert_colour, ref Matrix4 screen_align_matrix )
		{
			// *** update particle state ***
			if (m_LifeTimer > 0)
			{
				m_Scale	+= (m_ScaleTheta*time);

				m_Colour	+= (m_ColourTheta*time);
				m_Colour	= m_Colour.Clamp( 0, 1 );
				if (m_Colour.A <= 0)
				{
					m_LifeTimer = 0;
				}
				else
				if (m_Colour.R+m_Colour.G+m_Colour.B == 0)
				{
					m_LifeTimer = 0;
				}
				else
				{
					m_LifeTimer	-= time;
				}
				
				if (m_LifeTimer <= 0 )	return true;
				

				// *** update particle sprite ***
				int vert_pos_index = vert_off * 3; 
				int vert_col_index = vert_off * 4; 
				vert_off = vert_off + 6;				
								
				Matrix4 transform_matrix = Matrix4.Translation( m_Pos );
				transform_matrix *= screen_align_matrix;
				transform_matrix *= Matrix4.Scale(m_Scale.X, m_Scale.Y, 1);
				transform_matrix *= Matrix4.RotationXyz( m_Rot );
				
				SetPosData( transform_matrix, ref vert_pos, vert_pos_index );
				SetColData( m_Colour, ref vert_colour, vert_col_index );
			}

			return false;
		}		
		
		
		
		
		/// <summary>
		/// Combines the velocity movement of Update_ET_VEL_ARGB with the scale change of
		/// Update_ET_SCALE_ARGB.
		/// </summary>
		public bool	Update_ET_VEL_SCALE_ARGB( float time, ref int vert_off, ref float[] vert_pos, ref float[] vert_colour, ref Matrix4 screen_align_matrix )
		{
			// *** update particle state ***
			if (m_LifeTimer > 0)
			{
				m_Pos	+= (m_Vel*time);				
				
				m_Scale	+= (m_ScaleTheta*time);

				m_Colour	+= (m_ColourTheta*time);
				m_Colour	= m_Colour.Clamp( 0, 1 );
				if (m_Colour.A <= 0)
				{
					m_LifeTimer = 0;
				}
				else
				if (m_Colour.R+m_Colour.G+m_Colour.B == 0)
				{
					m_LifeTimer = 0;
				}
				else
				{
					m_LifeTimer	-= time;
				}
				
				if (m_LifeTimer <= 0 )	return true;
				
				
				
				// *** update particle sprite ***
				int vert_pos_index = vert_off * 3; 
				int vert_col_index = vert_off * 4; 
				vert_off = vert_off + 6;				
								
				Matrix4 transform_matrix = Matrix4.Translation( m_Pos );
				transform_matrix *= screen_align_matrix;
				transform_matrix *= Matrix4.Scale(m_Scale.X, m_Scale.Y, 1);
				transform_matrix *= Matrix4.RotationXyz( m_Rot );

				SetPosData( transform_matrix, ref vert_pos, vert_pos_index );
				SetColData( m_Colour, ref vert_colour, vert_col_index );
			}

			return false;
		}		
		
		
		
		
		public bool	Update_ET_VEL_ACC_SCALE_ROT_A( float time, ref int vert_off, ref float[] vert_pos, ref float[] vert_colour, ref Matrix4 screen_align_matrix )
		{
			// *** update particle state ***
			if (m_LifeTimer > 0)
			{
				// Velocity is updated before position, so this step's acceleration already affects
				// this step's movement.
				m_Vel += (m_Accel*time);
				
				m_Pos	+= (m_Vel*time);				
				
				m_Scale	+= (m_ScaleTheta*time);
				
				// Rotation accumulates here and feeds RotationXyz below; this is the only variant
				// in which m_Rot changes.
				m_Rot	+= (m_RotTheta*time);

				m_Colour	+= (m_ColourTheta*time);
				m_Colour	= m_Colour.Clamp( 0, 1 );
				if (m_Colour.A <= 0)
				{
					m_LifeTimer = 0;
				}
				else
				if (m_Colour.R+m_Colour.G+m_Colour.B == 0)
				{
					m_LifeTimer = 0;
				}
				else
				{
					m_LifeTimer	-= time;
				}
				
				if (m_LifeTimer <= 0 )	return true;
				
				
				// *** update particle sprite ***
				int vert_pos_index = vert_off * 3; 
				int vert_col_index = vert_off * 4; 
				vert_off = vert_off + 6;				
								
				Matrix4 transform_matrix = Matrix4.Translation( m_Pos );
				transform_matrix *= screen_align_matrix;
				transform_matrix *= Matrix4.Scale(m_Scale.X, m_Scale.Y, 1);
				transform_matrix *= Matrix4.RotationXyz( m_Rot );

				SetPosData( transform_matrix, ref vert_pos, vert_pos_index );
				SetColData( m_Colour, ref vert_colour, vert_col_index );
			}

			return false;
		}			

		
		
		/// <summary>
		/// Moves the particle by acceleration and velocity and ages it only by time; colour is
		/// never checked or written, so no colour array is passed.
		/// </summary>
		public bool	Update_ET_STARFIELD( float time,  ref int vert_off, ref float[] vert_pos )
		{
			// *** update particle state ***
			if (m_LifeTimer > 0)
			{
				m_Vel	+= (m_Accel*time);
				m_Pos	+= (m_Vel*time);
				
				m_LifeTimer	-= time;

				if (m_LifeTimer <= 0 )	return true;

				
				// Only a translation is used, so each star is the unscaled, unrotated base quad in
				// world axes.
				Matrix4 transform_matrix = Matrix4.Translation( m_Pos );


				// *** setup particle sprite ***
				
				int vert_pos_index = vert_off * 3; 

				vert_off = vert_off + 6;				
				
				SetPosData( transform_matrix, ref vert_pos, vert_pos_index );
			}

			return false;
		}


		
	} // end class
} // end namespace
