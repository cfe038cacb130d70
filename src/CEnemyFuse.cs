/*
 * Runs an enemy that appears where the player began drawing a line and then travels along pixels
 * of one colour value on the player's face, killing the player on contact. Update drives a
 * four-state machine: it follows the player while dead, waits m_AppearTime, shows sparks, waits
 * m_MoveTime, then moves. Once the line has started, the player leaving e_MNewLine at any stage
 * stops sparks and sound and returns it to dead. SetUp creates the emitter and sound, so it must
 * run before Update or Render. SetTimers and SetPlayerPtr must also run first, because Update
 * reads both.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile
{
	public class CEnemyFuse : CEnemyOnCube
	{
		public CEnemyFuse ()
		{
		}
		
		/// <summary>
		/// Only the sparks are drawn; the fuse has no mesh of its own.
		/// </summary>
		override public void Render(GraphicsContext gfx)
		{
			m_PtrFuseSparksPE.Render( gfx);
		}
		
		override public void Update(float time)
		{
			CPlayerOnCube.e_mode player_mode = m_PtrPlayer.GetPlayerMode();
			// Example with SetTimers(2, 1): the player starts a line, sparks appear two time units
			// later, and the fuse starts moving one unit after that.
			switch(m_FuseState)
			{
			case e_FuseState.eFS_Dead:
				// While dead the fuse copies the player's position every frame. On the frame the
				// mode turns to e_MNewLine, m_Pos still holds the player's position from before
				// the change, so the fuse later appears there.
				if(player_mode == CPlayerOnCube.e_mode.e_MNewLine)
				{
					m_FuseState = e_FuseState.eFS_LineStarted;
					m_Timer = m_AppearTime;
				}
				else
					m_Pos = m_PtrPlayer.GetPos();	
				break;
			case e_FuseState.eFS_LineStarted:
				m_Timer -= time;
				if(m_Timer <= 0.0f)
				{
					// m_Timer is reused: it now counts down the delay before moving.
					// SetupLiveParts reads m_Pos to choose which velocity axes to block.
					m_FuseState = e_FuseState.eFS_FuseAppeared;
					SetupLiveParts();
					UpdateParticles();
					m_Timer = m_MoveTime;
					CSoundEngine.SetEffectPos(m_SFX_FuseMove,m_Pos);
				}
				// Checked after the timer, so if the mode changes on the same frame the fuse still
				// ends dead even though it has just appeared.
				if(player_mode != CPlayerOnCube.e_mode.e_MNewLine)
				{
					//Particles stop and die
					m_PtrFuseSparksPE.Stop();
					CSoundEngine.StopSample(m_SFX_FuseMove);
					m_FuseState = e_FuseState.eFS_Dead;
					m_Pos = m_PtrPlayer.GetPos();
				}		
				break;
			case e_FuseState.eFS_FuseAppeared:
				m_Timer -= time;
				if(m_Timer <=0.0f)
				{
					m_FuseState = e_FuseState.eFS_FuseMoving;
					FindFuseDirection();
				}
				if(player_mode != CPlayerOnCube.e_mode.e_MNewLine)
				{
					//Particles stop and die
					m_PtrFuseSparksPE.Stop();
					CSoundEngine.StopSample(m_SFX_FuseMove);
					m_FuseState = e_FuseState.eFS_Dead;
					m_Pos = m_PtrPlayer.GetPos();
				}
				break;
			case e_FuseState.eFS_FuseMoving:
				// Move first, then pin the spark spawn point and the positional sound to the new
				// m_Pos so both follow the fuse.
				UpdateMovingFuse(time);
				UpdateParticles();
				CSoundEngine.SetEffectPos(m_SFX_FuseMove,m_Pos);
				if(player_mode != CPlayerOnCube.e_mode.e_MNewLine)
				{
					//Particles stop and die
					m_PtrFuseSparksPE.Stop();
					CSoundEngine.StopSample(m_SFX_FuseMove);
					m_FuseState = e_FuseState.eFS_Dead;
					m_Pos = m_PtrPlayer.GetPos();
				}
				break;
			}//switch
			
			// Runs in every state, including dead, so sparks emitted before Stop keep moving until
			// they expire.
			m_PtrFuseSparksPE.Update(time, 0);
		}
		
		/// <summary>
		/// Advances only the sparks, without the state machine, movement or sound.
		/// </summary>
		public void UpdateParts(float frame_time)
		{
			m_PtrFuseSparksPE.Update(frame_time,0);
		}
		
		public override bool TestKillPlayer(CPlayerOnCube ptr_player)
		{
			// Only a moving fuse kills. A squared distance of at most 0.001 means the player is
			// within about 0.0316 units; KillPlayer is called here before true is returned.
			if(m_FuseState == e_FuseState.eFS_FuseMoving)
			{
				//Check distance
				Vector3 dist = ptr_player.GetPos() - m_Pos;
				var dist_len = dist.LengthSquared();
				if(dist_len <= 0.001f)
				{
					//Player is hit by line!
				    ptr_player.KillPlayer();
					return true;
				}						
			}
				
			return false;
		}
		
		/// <summary>
		/// Restores the speed used by UpdateMovingFuse and the spark settings: a fixed spawn point,
		/// no acceleration or rotation, scale 0.2 to 0.5, and a falling rate for each colour
		/// channel and alpha, with life 0.5. Velocities are left to SetupLiveParts. m_FuseState and
		/// m_Timer are not changed.
		/// </summary>
		override public void Reset()
		{
			m_Vel = 0.5f;
			m_PtrFuseSparksPE.m_MinPos.X = 0.0f;
			m_PtrFuseSparksPE.m_MinPos.Y = 0.0f;
			m_PtrFuseSparksPE.m_MinPos.Z = 1.0f;
			m_PtrFuseSparksPE.m_MaxPos.X = 0.0f;
			m_PtrFuseSparksPE.m_MaxPos.Y = 0.0f;
			m_PtrFuseSparksPE.m_MaxPos.Z = 1.0f;
			
			m_PtrFuseSparksPE.m_MaxAccel.X = 0.0f;
			m_PtrFuseSparksPE.m_MaxAccel.Y = 0.0f;
			m_PtrFuseSparksPE.m_MaxAccel.Z = 0.0f;
			
			m_PtrFuseSparksPE.m_MinAccel.X = 0.0f;
			m_PtrFuseSparksPE.m_MinAccel.Y = 0.0f;
			m_PtrFuseSparksPE.m_MinAccel.Z = 0.0f;
			
			m_PtrFuseSparksPE.m_MaxRotTheta.X = 0.0f;
			m_PtrFuseSparksPE.m_MaxRotTheta.Y = 0.0f;
			m_PtrFuseSparksPE.m_MaxRotTheta.Z = 0.0f;
			
			m_PtrFuseSparksPE.m_MinRotTheta.X = 0.0f;
			m_PtrFuseSparksPE.m_MinRotTheta.Y = 0.0f;
			m_PtrFuseSparksPE.m_MinRotTheta.Z = 0.0f;
			
			m_PtrFuseSparksPE.m_MinRot.X = 0.0f;
			m_PtrFuseSparksPE.m_MinRot.Y = 0.0f;
			m_PtrFuseSparksPE.m_MinRot.Z = 0.0f;
			
			m_PtrFuseSparksPE.m_MaxRot.X = 0.0f;
			m_PtrFuseSparksPE.m_MaxRot.Y = 0.0f;
			m_PtrFuseSparksPE.m_MaxRot.Z = 0.0f;
			
			m_PtrFuseSparksPE.m_UniformScale = true;
			m_PtrFuseSparksPE.m_MinScale.X = 0.2f;
			m_PtrFuseSparksPE.m_MaxScale.X = 0.5f;
			
			m_PtrFuseSparksPE.m_MinScaleTheta.X = 0.0f;
			m_PtrFuseSparksPE.m_MaxScaleTheta.X	= 0.0f;
			
			m_PtrFuseSparksPE.m_Alpha = 1.0f;
			m_PtrFuseSparksPE.m_DAlpha = -2.0f;
			
			m_PtrFuseSparksPE.m_Red = 1.0f;
			m_PtrFuseSparksPE.m_DRed = -2.0f;
			
			m_PtrFuseSparksPE.m_Green = 1.0f;
			m_PtrFuseSparksPE.m_DGreen = -3.0f;
			
			m_PtrFuseSparksPE.m_Blue = 0.5f;
			m_PtrFuseSparksPE.m_DBlue = -8.0f;
			
			m_PtrFuseSparksPE.m_CircularExplosion = false;
			
			m_PtrFuseSparksPE.m_MinLaunchCount = 2;
			m_PtrFuseSparksPE.m_MaxLaunchCount = 3;
			
			m_PtrFuseSparksPE.m_MinLaunchTime = 0.01f;
			m_PtrFuseSparksPE.m_MaxLaunchTime = 0.01f;
			
			m_PtrFuseSparksPE.m_MinLife = 0.5f;
			m_PtrFuseSparksPE.m_MaxLife = 0.5f;
			
			m_PtrFuseSparksPE.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_ARGB);
			
			m_PtrFuseSparksPE.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Dot;
			
			//Stop the emitter from emitting
			m_PtrFuseSparksPE.Stop();	
		
			//Sound
			CSoundEngine.StopSample(m_SFX_FuseMove);
		}
		
		/// <summary>
		/// The emitter (capacity 200) and the sound are created only while m_Initialised is false.
		/// Reset is always called and needs the emitter to exist.
		/// </summary>
		override public void SetUp(e_Face face)
		{
			m_Face_ID = face;
			if(m_Initialised == false)
			{
				//Particles
				m_PtrFuseSparksPE = new CParticleEmitter();
				m_PtrFuseSparksPE.SetUp(200, null);
				
				//Sound
				m_SFX_FuseMove = CSoundEngine.LoadSoundEffect("/Application/Sound/fuse.wav", true, 1);
				CSoundEngine.SetEffectFadeDist(m_SFX_FuseMove, 1.0f);
			}
			Reset();
		}
		
		public void SetTimers(float appear_time, float move_time)
		{
			m_AppearTime = appear_time;
			m_MoveTime = move_time;
		}
		
		public void SetPlayerPtr(CPlayerOnCube ptr_player)
		{
			m_PtrPlayer = ptr_player;
		}
		
		//-------- Private Methods --------
		private void UpdateParticles()
		{
			// Collapses the spawn box to the single point m_Pos so every new spark starts at the
			// fuse.
			m_PtrFuseSparksPE.m_MinPos.X = m_Pos.X;
			m_PtrFuseSparksPE.m_MinPos.Y = m_Pos.Y;
			m_PtrFuseSparksPE.m_MinPos.Z = m_Pos.Z;
			
			m_PtrFuseSparksPE.m_MaxPos.X = m_Pos.X;
			m_PtrFuseSparksPE.m_MaxPos.Y = m_Pos.Y;
			m_PtrFuseSparksPE.m_MaxPos.Z = m_Pos.Z;		
		}
		
		/// <summary>
		/// Starts emitting with random velocity in ±0.5 on each axis, then zeroes any axis whose
		/// coordinate is exactly ±1. Example: at Z = 1 sparks get no Z velocity and stay in that
		/// face's plane. On a cube edge two axes are zeroed.
		/// </summary>
		void SetupLiveParts ()
		{
			m_PtrFuseSparksPE.Start(0xffffffff);
			
			m_PtrFuseSparksPE.m_MinVel.X = -0.5f;
			m_PtrFuseSparksPE.m_MaxVel.X = 0.5f;
			m_PtrFuseSparksPE.m_MinVel.Y = -0.5f;
			m_PtrFuseSparksPE.m_MaxVel.Y = 0.5f;
			m_PtrFuseSparksPE.m_MinVel.Z = -0.5f;
			m_PtrFuseSparksPE.m_MaxVel.Z = 0.5f;
			
			//Block off any edges
			if(m_Pos.X == 1.0f || m_Pos.X == -1.0f)
			{
				m_PtrFuseSparksPE.m_MinVel.X = 0.0f;
				m_PtrFuseSparksPE.m_MaxVel.X = 0.0f;
			}
			if(m_Pos.Y == 1.0f || m_Pos.Y == -1.0f)
			{
				m_PtrFuseSparksPE.m_MinVel.Y = 0.0f;
				m_PtrFuseSparksPE.m_MaxVel.Y = 0.0f;
			}
			if(m_Pos.Z == 1.0f || m_Pos.Z == -1.0f)
			{
				m_PtrFuseSparksPE.m_MinVel.Z = 0.0f;
				m_PtrFuseSparksPE.m_MaxVel.Z = 0.0f;
			}
		}
		
		//My trail is coming towards me so look in all directions of the dot
		private void FindFuseDirection()
		{
			// UpdateMovingFuse indexes this array with (int)m_Direction, and the texel-conversion
			// calls receive it. Each entry must therefore sit at the index of its e_direction
			// value.
			e_Face player_face = m_PtrPlayer.GetCurrentFace();
			switch(player_face)
			{
			case e_Face.e_FFront:
				m_Directions[0] = new Vector3(-1.0f,  0.0f, 0.0f); //Left
				m_Directions[1] = new Vector3( 1.0f,  0.0f, 0.0f); //Right
				m_Directions[2] = new Vector3( 0.0f,  1.0f, 0.0f); //Up
				m_Directions[3] = new Vector3( 0.0f, -1.0f, 0.0f); //Down
				break;
			case e_Face.e_FLeft:
				m_Directions[0] = new Vector3( 0.0f, 0.0f, -1.0f); //Left
				m_Directions[1] = new Vector3( 0.0f, 0.0f,  1.0f); //Right
				m_Directions[2] = new Vector3( 0.0f, 1.0f,  0.0f); //Up
				m_Directions[3] = new Vector3( 0.0f, -1.0f, 0f); //Down
				break;
			case e_Face.e_FBack:
				m_Directions[0] = new Vector3(-1.0f, 0.0f, 0.0f); //Left
				m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f); //Right
				m_Directions[2] = new Vector3( 0.0f, 1.0f, 0.0f); //Up
				m_Directions[3] = new Vector3( 0.0f, -1.0f,0.0f); //Down			
				break;
			case e_Face.e_FRight:
				m_Directions[0] = new Vector3( 0.0f,  0.0f, -1.0f); //Left
				m_Directions[1] = new Vector3( 0.0f,  0.0f,  1.0f); //Right
				m_Directions[2] = new Vector3( 0.0f, 1.0f,  0.0f); //Up
				m_Directions[3] = new Vector3( 0.0f, -1.0f, 0); //Down				
				break;
			case e_Face.e_FBottom:
				m_Directions[0] = new Vector3(-1.0f, 0.0f , 0.0f); //Left
				m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f); //Right
				m_Directions[2] = new Vector3( 0.0f, 0.0f, 1.0f); //Up
				m_Directions[3] = new Vector3( 0.0f, 0.0f, -1.0f); //Down			
				break;
			case e_Face.e_FTop:
				m_Directions[0] = new Vector3(-1.0f, 0.0f , 0.0f); //Left
				m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f); //Right
				m_Directions[2] = new Vector3( 0.0f, 0.0f, 1.0f); //Up
				m_Directions[3] = new Vector3( 0.0f, 0.0f, -1.0f); //Down			
				break;		
			}//switch
			
			//Need to find which coord the fuse is coming towards
			int text_x, text_y;
			CObjectOnCube.GetTextCoords(out text_x, out text_y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up);
			
			//Can only go in one direction
			if(text_x < 127)
			{
				// The four neighbours are tested in turn and a later match overwrites an earlier
				// one. If several carry the colour, Up wins, then Down, Left, Right. If none does,
				// m_Direction keeps its previous value.
				uint new_pixel_col = m_PtrFace.GetPixelColAt(text_x + 1, text_y);
			    if(new_pixel_col == 0xFF00ABFFu)
			    	m_Direction = e_direction.e_DRight;
			}
			
			if(text_x  > 0)
			{
				uint new_pixel_col = m_PtrFace.GetPixelColAt(text_x - 1, text_y);
			    if(new_pixel_col == 0xFF00ABFFu)
			    	m_Direction = e_direction.e_DLeft;
			}
			
			if(text_y  < 127)
			{
				uint new_pixel_col = m_PtrFace.GetPixelColAt(text_x, text_y + 1);
			    if(new_pixel_col == 0xFF00ABFFu)
			    	m_Direction = e_direction.e_DDown;
			}			
			
			if(text_y > 0)
			{
				uint new_pixel_col = m_PtrFace.GetPixelColAt(text_x, text_y - 1);
			    if(new_pixel_col == 0xFF00ABFFu)
			    	m_Direction = e_direction.e_DUp;
			}	
		}
		
		/// <summary>
		/// Steps m_Pos by m_Vel * time along the current axis and clamps it to -1..1. It then scans
		/// the texels passed this step in the row or column beside the path. At the first texel of
		/// the colour value it turns toward it and snaps to that texel's world position; otherwise
		/// it goes straight on. Example: m_Vel 0.5 and time 0.016 give a 0.008 step.
		/// </summary>
		private void UpdateMovingFuse(float time)
		{
			//Things cant currently intersect so no detection is needed
			
			//Move in correct direction
			Vector3 new_pos = m_Pos + m_Directions[(int)m_Direction] * (m_Vel * time);
			
			//Clamp
			new_pos.X = Math.Min(Math.Max(-1.0f, new_pos.X), 1.0f);
			new_pos.Y = Math.Min(Math.Max(-1.0f, new_pos.Y), 1.0f);
			new_pos.Z = Math.Min(Math.Max(-1.0f, new_pos.Z), 1.0f);
			
			int text_x, text_y;
			// Old and new texel coordinates bound the scan, so a turn passed within one long step
			// is still found.
			CObjectOnCube.GetTextCoords(out text_x, out text_y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up);	
			
			int new_text_x, new_text_y;
			CObjectOnCube.GetTextCoords(out new_text_x, out new_text_y, new_pos, m_Directions,e_Rot_Phase.e_RP_Up);	
			// Turn towards the platfrom		
			switch(m_Direction)
			{
			// Moving left, the row above (turn Up) is tried before the row below (turn Down), with
			// x running from the old texel down to the new one.
			case e_direction.e_DLeft:
				int l_2 = text_y - 1;
				int l_3 = text_y + 1;
				int new_x = -1;
				int new_y = 0;
				if(l_2 >= 0)    //l_2 Level not on the platform edge
				{
				    for(int x = text_x; x >= new_text_x; x--)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(x,l_2);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DUp;
							new_x = x;
							new_y = l_2;
							break;
						}
					}
				}
				//Was no platform(new_x == -1) and not on the bottom border(l_3 < 128)
				if(new_x == -1 && l_3 < 128)
				{
					for(int x = text_x; x >= new_text_x; x--)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(x,l_3);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DDown;
							new_x = x;
							new_y = l_3;
							break;
						}
					}	
				}	
				//Found a new direction
				if(new_x != -1)	
				{
					//Find world space of the new x/z coord
				    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, new_x, new_y, m_Directions, e_Rot_Phase.e_RP_Up);	
				}
				
				break;
			case e_direction.e_DRight:
				int l_3_2 = text_y + 1;
				int l_2_2 = text_y - 1;
				int new_x_2 = -1;
				int new_y_2 = 0;
			    if(l_3_2 < 128)    //l_3_2 Level not on the platform edge
				{
				    for(int x = text_x; x <= new_text_x; x++)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(x, l_3_2);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DDown;
							new_x_2 = x;
							new_y_2 = l_3_2;
							break;
						}
					}
				}
				//Was no platform(new_x_2 == -1) and not on the top border(l_2_2 >= 0)
				if(new_x_2 == -1 && l_2_2 >= 0)
				{
					for(int x = text_x; x <= new_text_x; x++)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(x, l_2_2);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DUp;
							new_x_2 = x;
							new_y_2 = l_2_2;
							break;
						}
					}	
				}	
				//Found a new direction
				if(new_x_2 != -1)	
				{
					//Find world space of the new x/z coord
				    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, new_x_2, new_y_2, m_Directions, e_Rot_Phase.e_RP_Up);	
				}
				
				break;
			// Moving up, the column to the right is tried before the left. new_x_3 holds the row
			// and new_y_3 the column, and the call below passes them back in (column, row) order.
			case e_direction.e_DUp:
				int l_1 = text_x - 1;
				int l_4 = text_x + 1;
				int new_x_3 = -1;
				int new_y_3 = 0;
				if(l_4< 128)    //l_4 Level not on the platform edge
				{
				    for(int y = text_y; y >= new_text_y; y--)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(l_4,y);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DRight;
							new_x_3 = y;
							new_y_3 = l_4;
							break;
						}
					}
				}
				if(new_x_3 == -1 && l_1 >= 0)
				{
					for(int y = text_y; y >= new_text_y; y--)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(l_1, y);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DLeft;
							new_x_3 = y;
							new_y_3 = l_1;
							break;
						}
					}	
				}	
				//Found a new direction
				if(new_x_3 != -1)	
				{
					//Find world space of the new x/z coord
				    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, new_y_3, new_x_3, m_Directions, e_Rot_Phase.e_RP_Up);	
				}
				break;
			// Moving down, the left column is tried before the right, with the same swapped
			// storage as the up case.
			case e_direction.e_DDown:
				
				int l_1_2 = text_x - 1;
				int l_4_2 = text_x + 1;
				int new_x_4 = -1;
				int new_y_4 = 0;
				if(l_1_2 >= 0)    //l_1_2 Level not on the platform edge
				{
				    for(int y = text_y; y <= new_text_y; y++)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(l_1_2, y);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DLeft;
							new_x_4 = y;
							new_y_4 = l_1_2;
							break;
						}
					}
				}
				//Was no platform(new_x_4 == -1) and not on the right border(l_4_2 < 128)
				if(new_x_4 == -1 && l_4_2 < 128)
				{
					for(int y = text_y; y <= new_text_y; y++)
					{
						uint new_pixel_col = m_PtrFace.GetPixelColAt(l_4_2, y);
						if(new_pixel_col == 0xFF00ABFFu)
						{
							m_Direction = e_direction.e_DRight;
							new_x_4 = y;
							new_y_4 = l_4_2;
							break;
						}
					}	
				}	
				//Found a new direction
				if(new_x_4 != -1)	
				{
					//Find world space of the new x/z coord
				    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, new_y_4, new_x_4, m_Directions, e_Rot_Phase.e_RP_Up);	
				}
				break;
			}//switch
			
			// m_Pos is written only here, so every lookup above used the position from before this
			// step.
			m_Pos = new_pos;
		}//UpdateMovingFuse
		
		//Data
		private enum e_FuseState
		{
			/// <summary>
			/// Dead is 0, the default of a fresh field, so a new fuse starts out following the
			/// player.
			/// </summary>
			eFS_Dead = 0,
			eFS_LineStarted = 1,
			eFS_FuseAppeared = 2,
			eFS_FuseMoving = 3,
		}
		
		CParticleEmitter m_PtrFuseSparksPE;
		e_FuseState m_FuseState;
		/// <summary>
		/// Holds m_AppearTime during eFS_LineStarted and m_MoveTime during eFS_FuseAppeared.
		/// </summary>
		float m_Timer;
		float m_AppearTime;
		float m_MoveTime;
		CPlayerOnCube m_PtrPlayer;
		e_direction m_Direction;
		/// <summary>
		/// Sound handle, positioned at m_Pos while sparks show and stopped by Reset and on death.
		/// </summary>
		int m_SFX_FuseMove;
		
	}//CEnemyFuse
}
