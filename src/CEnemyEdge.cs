/*
 * Moves an enemy along lines on one cube face, using texture coordinates from 0 to 127 and
 * steering by the pixel values it finds beside its path. It leaves a particle trail and explodes
 * when TestDeath finds the texel under it no longer equal to uint.MaxValue. SetUp creates the two
 * particle emitters and sound handles once and then calls Reset, which places the enemy on a face
 * edge and configures both emitters. Each frame, Update either moves the enemy or, while
 * respawning, counts down and blinks the trail; KillEdge parks it at the origin so a later Update
 * calls FindRespawnPoint. All instances share one static vertex buffer and draw count: each
 * emitter update appends its particles after the previous ones, and the first Render with a
 * non-zero count draws them all and resets it.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{
    /// <summary>
    /// Follows runs of texels equal to uint.MaxValue and turns onto such a texel beside its path,
    /// trying one side first according to m_Clockwise.
    /// </summary>
    public class CEnemyEdge : CEnemyOnCube
    {
        /// <summary>
        /// The vertex buffer is static and only the first instance creates it, so it exists before
        /// any SetUp hands it to a trail emitter; every later instance reuses it at the same fixed
        /// size of 32 * 4 * 30 vertices.
        /// </summary>
        public CEnemyEdge ()
        {
            if (m_SharedEdgeVB == null)
            {
                int tmp_num_verts = 32 * 4 * 30;
                m_SharedEdgeVB = new VertexBuffer (tmp_num_verts, VertexFormat.Float3, VertexFormat.Float2, VertexFormat.Float4);
            }
        }

        /// <summary>
        /// Trail emitter. SetUp gives it the shared vertex buffer, so Render draws its particles in
        /// the bulk draw rather than calling Render on this emitter.
        /// </summary>
        private CParticleEmitter m_PtrEdgePE;
        /// <summary>
        /// Death burst emitter with its own capacity of 30 particles. It stays stopped after Reset,
        /// fires only from KillEdge, and Render draws it separately for each instance.
        /// </summary>
        private CParticleEmitter m_PtrEdgeExplode;

        private Boolean m_Active;               // Is this Edge active
        private Boolean m_Visible;              // Is this Edge visible
        private e_direction m_Direction;        // Current direction this Edge is going

        /// <summary>
        /// Chooses which side is tried first when turning, and the heading FindRespawnPoint picks;
        /// Reset sets it true.
        /// </summary>
        private Boolean m_Clockwise;
        private float m_RespawnCounter;         // Time left until this Edge respawns

        /// <summary>
        /// Number of trail particles that all instances together have written into m_SharedEdgeVB
        /// this frame. Each emitter Update receives it as its write offset and returns how many
        /// particles it added; Render zeroes it after drawing.
        /// </summary>
        private static int m_DrawOffset;
        /// <summary>
        /// Every instance's trail emitter writes into this one buffer, so all trails go out in a
        /// single DrawArrays call.
        /// </summary>
        private static VertexBuffer m_SharedEdgeVB;

        // Add sound variables
        private int m_SFX_Move;
        /// <summary>
        /// Handles returned by CSoundEngine.LoadSoundEffect in SetUp. The move effect follows the
        /// enemy in Update and is stopped whenever the enemy dies, resets, or meets an invincible
        /// player.
        /// </summary>
        private int m_SFX_Die;

        /// <summary>
        /// Only the first instance to render in a frame finds m_DrawOffset above zero. That
        /// instance draws every instance's trail particles with its own emitter's texture, then
        /// zeroes the count, so later instances go straight to their explosion. The explosion is
        /// rendered even when no trail particles were queued.
        /// </summary>
        public override void Render(GraphicsContext gfx)
        {
            if (m_DrawOffset > 0)
            {
                // Set renderstates
                gfx.Enable(EnableMode.DepthTest);
                // Saved so the depth function can be restored after the particle draw; the false
                // write mask stops trail particles from hiding each other in the depth buffer.
                DepthFunc df=gfx.GetDepthFunc();
                gfx.SetDepthFunc(DepthFuncMode.LEqual, false);

                // Draw particles in bulk
                CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_ParticleShader);

                Matrix4 mat1 = CParticleEmitter.m_Camera.GetCurrentMatrix();
                CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_ParticleShader,ref mat1);
                gfx.SetTexture(0, m_PtrEdgePE.GetLiveTexture());
                gfx.SetVertexBuffer(0, m_SharedEdgeVB);
                // Six vertices per queued particle: with m_DrawOffset at 25, this draws 150
                // vertices as 50 triangles.
                gfx.DrawArrays(DrawMode.Triangles, 0, m_DrawOffset*6);

                // Restore old gfx state
                gfx.SetDepthFunc(df);
                gfx.Disable(EnableMode.DepthTest);

                // Cleared so that next frame's emitter updates start writing at the front of the
                // shared buffer again.
                m_DrawOffset = 0;
            }
            m_PtrEdgeExplode.Render(gfx);
        }

        /// <summary>
        /// Advances both emitters without moving the enemy or touching the respawn counter. Like
        /// Update, it appends this trail's particles after those already queued in the shared
        /// buffer.
        /// </summary>
        public void UpdateParts(float frame_time)
        {
            // Update the edge trace for this face
            m_DrawOffset += m_PtrEdgePE.Update(frame_time, m_DrawOffset);
            m_PtrEdgeExplode.Update(frame_time, 0);
        }

        /// <summary>
        /// Both emitters advance on every call, even when the enemy is hidden or inactive or the
        /// frame time is zero. Movement and respawning run only when the enemy is both visible and
        /// active and the time is positive.
        /// </summary>
        public override void Update(float time)
        {
            m_DrawOffset+=m_PtrEdgePE.Update(time, m_DrawOffset);
            m_PtrEdgeExplode.Update(time, 0);

            if (m_Visible && m_Active && time > 0.0f)
            {

                // While respawning, the enemy doesn't move and TestKillPlayer won't let it kill.
                // KillEdge and Move set this counter to between 4 and 6 seconds.
                if (m_RespawnCounter > 0.0f)
                {
                    if (time == 0.0f)
                        return;

                    m_RespawnCounter -= time;
                    // KillEdge and Move park the enemy at the origin, so the spawn point is picked
                    // on the first countdown frame after that. For each of the six faces handled,
                    // FindRespawnPoint sets one axis to plus or minus one, so the search doesn't
                    // repeat on later countdown frames.
                    if (time>0.0f && m_Pos.X == 0.0f && m_Pos.Y == 0.0f && m_Pos.Z == 0.0f)
                        FindRespawnPoint ();
                    // Blinks the trail on a quarter-second rhythm. A counter of 4.9 gives 19 (odd,
                    // trail on), and 4.7 gives 18 (even, trail off), so the trail toggles every
                    // 0.25 seconds until the counter runs out.
                    int inv = (int)(m_RespawnCounter * 4.0f);
                    if (inv % 2 == 0)
                    {
                        m_PtrEdgePE.Stop();
                    }
                    else
                    {
                        m_PtrEdgePE.Start(uint.MaxValue);
                    }
                    // The enemy stays put for the whole countdown and starts moving on the first
                    // frame after the counter reaches zero or below.
                    return;
                }

                int old_tex_coord_x, old_tex_coord_y;
                // The texel being left behind; every scan below starts here, and the side texels
                // are tested relative to it.
                CObjectOnCube.GetTextCoords(out old_tex_coord_x, out old_tex_coord_y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up);

                // Step along the current heading at m_Vel units a second, clamped to the cube just
                // below. With the 0.5 set by Reset and a 1/60 second frame, this is about 0.0083
                // units.
                Vector3 new_pos = m_Pos + m_Directions[(int)m_Direction] * (m_Vel * time);

                // Cap the pos range
                new_pos.X=Math.Min(Math.Max(-1.0f,new_pos.X),1.0f);
                new_pos.Y=Math.Min(Math.Max(-1.0f,new_pos.Y),1.0f);
                new_pos.Z=Math.Min(Math.Max(-1.0f,new_pos.Z),1.0f);

                // Texel after the clamped step. The scans below walk every texel from the old
                // coordinate to this one, so a long step can't jump past a turning point.
                int new_tex_coord_x,new_tex_coord_y=-1;
                CObjectOnCube.GetTextCoords(out new_tex_coord_x, out new_tex_coord_y, new_pos, m_Directions, e_Rot_Phase.e_RP_Up);

                // Each case scans the texels crossed this frame and tests the two texels beside
                // the path for uint.MaxValue. A clockwise enemy tries one side first and a
                // counter-clockwise enemy the other; the middle scan runs for both when the first
                // side finds nothing. On a hit, the heading changes and the enemy snaps to the
                // matching side texel; with no hit, it keeps going straight.
                uint col;
                switch (m_Direction)
                {
                    // Moving left lowers the texel x, so the scans count down from old_tex_coord_x
                    // to new_tex_coord_x; here left_x and right_x hold rows y - 1 and y + 1.
                    // Example: moving from (40,10) to x 37, a clockwise enemy checks (40,9),
                    // (39,9), (38,9), (37,9) and turns Up at the first match, and only if none
                    // matches tries row 11 and turns Down.
                    case e_direction.e_DLeft:
                        {
                            int left_x = old_tex_coord_y - 1;
                            int right_x = old_tex_coord_y + 1;
                            int find_x = -1;

                            // The bound checks keep the side row within 0 to 127, so an enemy on
                            // row 0 never looks at the row above and one on row 127 never looks at
                            // the row below.
                            if (m_Clockwise && (left_x >= 0))
                            {
                                for (int tc_x = old_tex_coord_x; tc_x >= new_tex_coord_x; tc_x--)
                                {
                                    col = m_PtrFace.GetPixelColAt(tc_x, left_x);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DUp;
                                        find_x = tc_x;
                                        break;
                                    }
                                }
                            }

                            if (find_x < 0 && (right_x < 128))
                            {
                                for (int tc_x = old_tex_coord_x; tc_x >= new_tex_coord_x; tc_x--)
                                {
                                    col = m_PtrFace.GetPixelColAt(tc_x, right_x);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DDown;
                                        find_x = tc_x;
                                        break;
                                    }
                                }
                            }

                            // A counter-clockwise enemy reaches this scan only after the row below
                            // found nothing, which gives it the opposite preference to a clockwise
                            // one.
                            if (!m_Clockwise && find_x < 0 && (left_x >= 0))
                            {
                                for (int tc_x = old_tex_coord_x; tc_x >= new_tex_coord_x; tc_x--)
                                {
                                    col = m_PtrFace.GetPixelColAt(tc_x, left_x);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DUp;
                                        find_x = tc_x;
                                        break;
                                    }
                                }
                            }

                            // The snap replaces the clamped step, so the enemy ends this frame on
                            // the side texel at find_x, even if that is short of where the full
                            // step would have taken it.
                            if (find_x >= 0)
                            {
                                if (m_Direction == e_direction.e_DUp)
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, find_x, old_tex_coord_y - 1, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                                else
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, find_x, old_tex_coord_y + 1, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                            }
                        }
                        break;

                    // Mirrors the left case: x counts up from old to new, the row below (Down) is
                    // tried first when clockwise, and the row above (Up) is tried first otherwise.
                    case e_direction.e_DRight:
                        {
                            int left_x = old_tex_coord_y - 1;
                            int right_x = old_tex_coord_y + 1;
                            int find_x = -1;

                            if (m_Clockwise && (right_x < 128))
                            {
                                for (int tc_x = old_tex_coord_x; tc_x <= new_tex_coord_x; tc_x++)
                                {
                                    col = m_PtrFace.GetPixelColAt(tc_x, right_x);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DDown;
                                        find_x = tc_x;
                                        break;
                                    }
                                }
                            }

                            if (find_x < 0 && (left_x >= 0))
                            {
                                for (int tc_x = old_tex_coord_x; tc_x <= new_tex_coord_x; tc_x++)
                                {
                                    col = m_PtrFace.GetPixelColAt(tc_x, left_x);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DUp;
                                        find_x = tc_x;
                                        break;
                                    }
                                }
                            }

                            if (!m_Clockwise && find_x < 0 && (right_x < 128))
                            {
                                for (int tc_x = old_tex_coord_x; tc_x <= new_tex_coord_x; tc_x++)
                                {
                                    col = m_PtrFace.GetPixelColAt(tc_x, right_x);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DDown;
                                        find_x = tc_x;
                                        break;
                                    }
                                }
                            }


                            if (find_x >= 0)
                            {
                                if (m_Direction == e_direction.e_DUp)
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, find_x, old_tex_coord_y - 1, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                                else
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, find_x, old_tex_coord_y + 1, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                            }
                        }
                        break;

                    // Moving up lowers the texel y, so y counts down. The side columns are x - 1
                    // (turn Left) and x + 1 (turn Right), with Right tried first when clockwise.
                    case e_direction.e_DUp:
                        {
                            int left_x = old_tex_coord_x - 1;
                            int right_x = old_tex_coord_x + 1;
                            int find_y = -1;

                            if (m_Clockwise && (right_x < 128))
                            {
                                for (int tc_y = old_tex_coord_y; tc_y >= new_tex_coord_y; tc_y--)
                                {
                                    col = m_PtrFace.GetPixelColAt(right_x, tc_y);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DRight;
                                        find_y = tc_y;
                                        break;
                                    }
                                }
                            }

                            if (find_y < 0 && (left_x >= 0))
                            {
                                for (int tc_y = old_tex_coord_y; tc_y >= new_tex_coord_y; tc_y--)
                                {
                                    col = m_PtrFace.GetPixelColAt(left_x, tc_y);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DLeft;
                                        find_y = tc_y;
                                        break;
                                    }
                                }
                            }

                            if (!m_Clockwise && find_y < 0 && (right_x < 128))
                            {
                                for (int tc_y = old_tex_coord_y; tc_y >= new_tex_coord_y; tc_y--)
                                {
                                    col = m_PtrFace.GetPixelColAt(right_x, tc_y);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DRight;
                                        find_y = tc_y;
                                        break;
                                    }
                                }
                            }

                            if (find_y >= 0)
                            {
                                CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, old_tex_coord_x, find_y, m_Directions, e_Rot_Phase.e_RP_Up);
                                if (m_Direction == e_direction.e_DLeft)
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, old_tex_coord_x - 1, find_y, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                                else
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, old_tex_coord_x + 1, find_y, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                            }
                        }
                        break;

                    // Moving down raises the texel y, so y counts up; Left is tried first when
                    // clockwise and Right otherwise, mirroring the Up case.
                    case e_direction.e_DDown:
                        {
                            int left_x = old_tex_coord_x - 1;
                            int right_x = old_tex_coord_x + 1;
                            int find_y = -1;

                            if (m_Clockwise && (left_x >= 0))
                            {
                                for (int tc_y = old_tex_coord_y; tc_y <= new_tex_coord_y; tc_y++)
                                {
                                    col = m_PtrFace.GetPixelColAt(left_x, tc_y);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DLeft;
                                        find_y = tc_y;
                                        break;
                                    }
                                }
                            }

                            if (find_y < 0 && (right_x < 128))
                            {
                                for (int tc_y = old_tex_coord_y; tc_y <= new_tex_coord_y; tc_y++)
                                {
                                    col = m_PtrFace.GetPixelColAt(right_x, tc_y);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DRight;
                                        find_y = tc_y;
                                        break;
                                    }
                                }
                            }

                            if (!m_Clockwise && find_y < 0 && (left_x >= 0))
                            {
                                for (int tc_y = old_tex_coord_y; tc_y <= new_tex_coord_y; tc_y++)
                                {
                                    col = m_PtrFace.GetPixelColAt(left_x, tc_y);
                                    if (col == uint.MaxValue)
                                    {
                                        m_Direction = e_direction.e_DLeft;
                                        find_y = tc_y;
                                        break;
                                    }
                                }
                            }

                            if (find_y >= 0)
                            {
                                if (m_Direction == e_direction.e_DLeft)
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, old_tex_coord_x - 1, find_y, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                                else
                                {
                                    CObjectOnCube.FindWorldSpaceFromTextureCoord(ref new_pos, old_tex_coord_x + 1, find_y, m_Directions, e_Rot_Phase.e_RP_Up);
                                }
                            }
                        }
                        break;
                }

                // Commits the stepped or snapped position and pins the trail emitter's spawn box
                // to that single point, so new trail particles appear exactly where the enemy now
                // is.
                m_Pos = new_pos;
                // Restarted on every moving frame because the respawn blink may have left the
                // trail stopped.
                m_PtrEdgePE.Start(uint.MaxValue);
                m_PtrEdgePE.m_MinPos.X=m_PtrEdgePE.m_MaxPos.X=m_Pos.X;
                m_PtrEdgePE.m_MinPos.Y=m_PtrEdgePE.m_MaxPos.Y=m_Pos.Y;
                m_PtrEdgePE.m_MinPos.Z=m_PtrEdgePE.m_MaxPos.Z=m_Pos.Z;

                // Move sound with enemy
                CSoundEngine.SetEffectPos(m_SFX_Move,m_Pos);
            }
            else
            {
                // Don't update just switch off the particle trail
                m_PtrEdgePE.Stop();
            }
        }

        /// <summary>
        /// Returns true only when it kills the player. That needs the enemy active and out of its
        /// respawn countdown, and the player not in e_MNewLine mode. An invincible player isn't
        /// killed; meeting one only silences the move sound. The test uses squared distance, so
        /// 0.001 allows a gap of up to about 0.0316 units: an offset of (0.02, 0.02, 0) gives
        /// 0.0008 and kills.
        /// </summary>
        public override Boolean TestKillPlayer (CPlayerOnCube ptr_player)
        {
            if (m_Active)
            {
                if (ptr_player.GetPlayerMode() != CPlayerOnCube.e_mode.e_MNewLine)
                {
                    if (m_RespawnCounter <= 0.0f)
                    {
                        if (ptr_player.IsInvincible())
                        {
                            // Stop sound near invincible player
                            CSoundEngine.StopSample(m_SFX_Move);
                        }                       
                        else
                        {
                            Vector3 dist_vec=ptr_player.GetPos()-m_Pos;
                            float length=dist_vec.LengthSquared();
                            if (length <= 0.001f)
                            {
                                ptr_player.KillPlayer();
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts the enemy back in its starting state for its face. It dereferences both emitters,
        /// so SetUp must have created them first. Each face gets four direction vectors lying in
        /// that face's plane, which Update indexes by m_Direction, and a start point halfway along
        /// one edge of the face.
        /// </summary>
        public override void Reset()
        {
            // Cube units per second; a face spans two units (-1 to 1), so crossing one takes four
            // seconds.
            m_Vel = 0.5f;
            m_RespawnCounter=0.0f;
            switch (m_Face_ID)
            {
                case e_Face.e_FFront:
                    m_Directions[0] = new Vector3(-1.0f, 0.0f, 0.0f);
                    m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f);
                    m_Directions[2] = new Vector3( 0.0f, 1.0f, 0.0f);
                    m_Directions[3] = new Vector3( 0.0f,-1.0f, 0.0f);
                    m_Pos=new Vector3(-1.0f,0.0f,1.0f);
                    break;

                case e_Face.e_FLeft:
                    m_Directions[0] = new Vector3( 0.0f, 0.0f,-1.0f);
                    m_Directions[1] = new Vector3( 0.0f, 0.0f, 1.0f);
                    m_Directions[2] = new Vector3( 0.0f, 1.0f, 0.0f);
                    m_Directions[3] = new Vector3( 0.0f,-1.0f, 0.0f);
                    m_Pos=new Vector3(-1.0f,0.0f,-1.0f);
                    break;

                case e_Face.e_FBack:
                    m_Directions[0] = new Vector3(-1.0f, 0.0f, 0.0f);
                    m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f);
                    m_Directions[2] = new Vector3( 0.0f, 1.0f, 0.0f);
                    m_Directions[3] = new Vector3( 0.0f,-1.0f, 0.0f);
                    m_Pos=new Vector3(-1.0f,0.0f,-1.0f);
                    break;

                case e_Face.e_FRight:
                    m_Directions[0] = new Vector3( 0.0f, 0.0f,-1.0f);
                    m_Directions[1] = new Vector3( 0.0f, 0.0f, 1.0f);
                    m_Directions[2] = new Vector3( 0.0f, 1.0f, 0.0f);
                    m_Directions[3] = new Vector3( 0.0f,-1.0f, 0.0f);
                    m_Pos=new Vector3(1.0f,0.0f,-1.0f);
                    break;

                case e_Face.e_FBottom:
                    m_Directions[0] = new Vector3(-1.0f, 0.0f, 0.0f);
                    m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f);
                    m_Directions[2] = new Vector3( 0.0f, 0.0f, 1.0f);
                    m_Directions[3] = new Vector3( 0.0f, 0.0f,-1.0f);
                    m_Pos=new Vector3(-1.0f,-1.0f,0.0f);
                    break;

                case e_Face.e_FTop:
                    m_Directions[0] = new Vector3(-1.0f, 0.0f, 0.0f);
                    m_Directions[1] = new Vector3( 1.0f, 0.0f, 0.0f);
                    m_Directions[2] = new Vector3( 0.0f, 0.0f, 1.0f);
                    m_Directions[3] = new Vector3( 0.0f, 0.0f,-1.0f);
                    m_Pos=new Vector3(-1.0f,1.0f,0.0f);
                    break;
            }

            // Reset PE's
            m_PtrEdgePE.m_MinPos.X=m_Pos.X;
            m_PtrEdgePE.m_MinPos.Y=m_Pos.Y;
            m_PtrEdgePE.m_MinPos.Z=m_Pos.Z;
            m_PtrEdgePE.m_MaxPos.X=m_Pos.X;
            m_PtrEdgePE.m_MaxPos.Y=m_Pos.Y;
            m_PtrEdgePE.m_MaxPos.Z=m_Pos.Z;

            // Trail particles drift at up to 0.5 units a second on each axis, with no acceleration
            // or rotation, so the trail spreads slightly around the path.
            m_PtrEdgePE.m_MaxVel.X = 0.5f;
            m_PtrEdgePE.m_MaxVel.Y = 0.5f;
            m_PtrEdgePE.m_MaxVel.Z = 0.5f;
            m_PtrEdgePE.m_MinVel.X = -0.5f;
            m_PtrEdgePE.m_MinVel.Y = -0.5f;
            m_PtrEdgePE.m_MinVel.Z = -0.5f;

            m_PtrEdgePE.m_MaxAccel.X = 0.0f;
            m_PtrEdgePE.m_MaxAccel.Y = 0.0f;
            m_PtrEdgePE.m_MaxAccel.Z = 0.0f;
            m_PtrEdgePE.m_MinAccel.X = 0.0f;
            m_PtrEdgePE.m_MinAccel.Y = 0.0f;
            m_PtrEdgePE.m_MinAccel.Z = 0.0f;

            m_PtrEdgePE.m_MaxRotTheta.X=0.0f;
            m_PtrEdgePE.m_MaxRotTheta.Y=0.0f;
            m_PtrEdgePE.m_MaxRotTheta.Z=0.0f;
            m_PtrEdgePE.m_MinRotTheta.X=0.0f;
            m_PtrEdgePE.m_MinRotTheta.Y=0.0f;
            m_PtrEdgePE.m_MinRotTheta.Z=0.0f;

            m_PtrEdgePE.m_MinRot.X=0.0f;
            m_PtrEdgePE.m_MinRot.Y=0.0f;
            m_PtrEdgePE.m_MinRot.Z=0.0f;
            m_PtrEdgePE.m_MaxRot.X=0.0f;
            m_PtrEdgePE.m_MaxRot.Y=0.0f;
            m_PtrEdgePE.m_MaxRot.Z=0.0f;

            m_PtrEdgePE.m_UniformScale=true;
            m_PtrEdgePE.m_MinScale.X=0.5f;
            m_PtrEdgePE.m_MaxScale.X=0.6f;
            m_PtrEdgePE.m_MinScaleTheta.X=0.0f;
            m_PtrEdgePE.m_MaxScaleTheta.X=0.0f;
            m_PtrEdgePE.m_Alpha=1.0f;
            // Each colour channel and alpha starts at the value set here and changes by its delta;
            // red and green fall faster (-5) than blue and alpha (-3).
            m_PtrEdgePE.m_DAlpha=-3.0f;
            m_PtrEdgePE.m_Red=0.8f;
            m_PtrEdgePE.m_DRed=-5.0f;
            m_PtrEdgePE.m_Green=0.8f;
            m_PtrEdgePE.m_DGreen=-5.0f;
            m_PtrEdgePE.m_Blue=1.0f;
            m_PtrEdgePE.m_DBlue=-3.0f;
            m_PtrEdgePE.m_CircularExplosion=false;

            // One particle every 0.02 seconds, each living 0.25 seconds, keeps about 12 or 13
            // alive at once, within the 32 the emitter is given in SetUp.
            m_PtrEdgePE.m_MinLaunchCount=1;
            m_PtrEdgePE.m_MaxLaunchCount=1;
            m_PtrEdgePE.m_MinLaunchTime=0.02f;
            m_PtrEdgePE.m_MaxLaunchTime=0.02f;
            m_PtrEdgePE.m_MinLife=0.25f;
            m_PtrEdgePE.m_MaxLife=0.25f;
            m_PtrEdgePE.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_ARGB);
            m_PtrEdgePE.m_TexureID=CParticleEmitter.e_PartTexture.e_TID_Dot;
            m_PtrEdgePE.m_ZWrites=false;
            m_PtrEdgePE.m_ZTest=true;
            // Started with uint.MaxValue here and everywhere else in this class; Update and the
            // two setters stop and restart it.
            m_PtrEdgePE.Start(uint.MaxValue);

            // Reset explode
            m_PtrEdgeExplode.m_MinPos.X=m_Pos.X;
            m_PtrEdgeExplode.m_MinPos.Y=m_Pos.Y;
            m_PtrEdgeExplode.m_MinPos.Z=m_Pos.Z;
            m_PtrEdgeExplode.m_MaxPos.X=m_Pos.X;
            m_PtrEdgeExplode.m_MaxPos.Y=m_Pos.Y;
            m_PtrEdgeExplode.m_MaxPos.Z=m_Pos.Z;

            // Velocities aren't set here; KillEdge sets them for each explosion from the enemy's
            // position at that moment.
            m_PtrEdgeExplode.m_MaxAccel.X = 0.0f;
            m_PtrEdgeExplode.m_MaxAccel.Y = 0.0f;
            m_PtrEdgeExplode.m_MaxAccel.Z = 0.0f;
            m_PtrEdgeExplode.m_MinAccel.X = 0.0f;
            m_PtrEdgeExplode.m_MinAccel.Y = 0.0f;
            m_PtrEdgeExplode.m_MinAccel.Z = 0.0f;

            m_PtrEdgeExplode.m_MaxRotTheta.X=0.0f;
            m_PtrEdgeExplode.m_MinRotTheta.X=0.0f;
            m_PtrEdgeExplode.m_MaxRotTheta.Y=0.0f;
            m_PtrEdgeExplode.m_MinRotTheta.Y=0.0f;
            m_PtrEdgeExplode.m_MaxRotTheta.Z=0.0f;
            m_PtrEdgeExplode.m_MinRotTheta.Z=0.0f;

            m_PtrEdgeExplode.m_MinRot.X=0.0f;
            m_PtrEdgeExplode.m_MinRot.Y=0.0f;
            m_PtrEdgeExplode.m_MinRot.Z=0.0f;
            m_PtrEdgeExplode.m_MaxRot.X=0.0f;
            m_PtrEdgeExplode.m_MaxRot.Y=0.0f;
            m_PtrEdgeExplode.m_MaxRot.Z=0.0f;

            m_PtrEdgeExplode.m_UniformScale=true;
            m_PtrEdgeExplode.m_MinScale.X=0.8f;
            m_PtrEdgeExplode.m_MaxScale.X=1.0f;
            m_PtrEdgeExplode.m_MinScaleTheta.X=0.5f;
            m_PtrEdgeExplode.m_MaxScaleTheta.X=1.0f;
            m_PtrEdgeExplode.m_Alpha=1.0f;
            m_PtrEdgeExplode.m_DAlpha=-0.8f;
            m_PtrEdgeExplode.m_Red=0.8f;
            m_PtrEdgeExplode.m_DRed=-0.6f;
            m_PtrEdgeExplode.m_Green=0.9f;
            m_PtrEdgeExplode.m_DGreen=-0.4f;
            m_PtrEdgeExplode.m_Blue=1.0f;
            m_PtrEdgeExplode.m_DBlue=-0.1f;
            m_PtrEdgeExplode.m_CircularExplosion=true;

            // Reset PE's
            m_PtrEdgeExplode.m_MinLaunchCount=30;
            // All 30 particles launch at once (launch time zero) and live 1.5 seconds, matching
            // the 30-particle capacity given in SetUp.
            m_PtrEdgeExplode.m_MaxLaunchCount=30;
            m_PtrEdgeExplode.m_MinLaunchTime=0.0f;
            m_PtrEdgeExplode.m_MaxLaunchTime=0.0f;
            m_PtrEdgeExplode.m_MinLife=1.5f;
            m_PtrEdgeExplode.m_MaxLife=1.5f;
            m_PtrEdgeExplode.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_SCALE_ARGB);
            m_PtrEdgeExplode.m_ZWrites = false;
            // Depth testing is off for the burst, unlike the trail, so it draws over the cube.
            m_PtrEdgeExplode.m_ZTest = false;
            m_PtrEdgeExplode.m_TexureID=CParticleEmitter.e_PartTexture.e_TID_GlowStar;
            // Stays stopped until KillEdge calls FireOnce.
            m_PtrEdgeExplode.Stop();

            // Default turning preference and heading. SetClockWise and SetAlternateStartPos change
            // these, so call them after Reset, which SetUp always runs.
            m_Clockwise=true;
            m_Direction=e_direction.e_DDown;

            CSoundEngine.StopSample(m_SFX_Move);
            CSoundEngine.StopSample(m_SFX_Die);
        }

        /// <summary>
        /// Only the first call creates the emitters, stores the face and loads the sounds. Later
        /// calls ignore the face argument and only reset, so an instance stays bound to its first
        /// face.
        /// </summary>
        public override void SetUp (e_Face face)
        {
            if (!m_Initialised)
            {
                m_PtrEdgePE = new CParticleEmitter();
                // The trail writes into the shared buffer the constructor created; the burst gets
                // null and its own capacity of 30.
                m_PtrEdgePE.SetUp(32, m_SharedEdgeVB);
                m_PtrEdgeExplode = new CParticleEmitter();
                m_PtrEdgeExplode.SetUp(30, null);
                m_Face_ID = face;
                m_Initialised = true;

                m_SFX_Move=CSoundEngine.LoadSoundEffect ("/Application/Sound/edge.wav", true, 1);
                m_SFX_Die=CSoundEngine.LoadSoundEffect ("/Application/Sound/edge_dead.wav", false, 0);
                CSoundEngine.SetEffectFadeDist (m_SFX_Move, 0.5f);
            }
            Reset();
        }

        /// <summary>
        /// Sets whether the enemy moves and can kill or die, and starts or stops the trail to
        /// match. Update also stops the trail on each call while the enemy is inactive.
        /// </summary>
        public void SetActive (Boolean a)
        {
            m_Active=a;
            if (a)
            {
                m_PtrEdgePE.Start(uint.MaxValue);
            }
            else
            {
                m_PtrEdgePE.Stop();
            }
        }

        /// <summary>
        /// Update moves the enemy only while it is both visible and active, so a hidden enemy
        /// freezes in place with its trail stopped.
        /// </summary>
        public void SetVisible (Boolean v)
        {
            m_Visible=v;
            if (v)
            {
                m_PtrEdgePE.Start(uint.MaxValue);
            }
            else
            {
                m_PtrEdgePE.Stop();
            }
        }

        /// <summary>
        /// Returns true only when this call made the enemy explode; KillEdge returns false if the
        /// enemy was already respawning. An active enemy dies when the texel under it is not
        /// uint.MaxValue, or when it sits on a border texel (0 or 127) and the texel one step
        /// inward equals 0x00ffffff.
        /// </summary>
        public Boolean TestDeath()
        {
            if (m_Active)
            {
                // Cant' be alive on a copied face!
                int new_tex_coord_x,new_tex_coord_y=-1;
                CObjectOnCube.GetTextCoords(out new_tex_coord_x, out new_tex_coord_y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up);
                if (m_PtrFace.GetPixelColAt(new_tex_coord_x,new_tex_coord_y) != uint.MaxValue)
                {
                    // Uh-oh this thing is on a line!
                    return (KillEdge());
                }
                else
                {
                    // Only the first matching border is checked: at a corner such as (127, 0), the
                    // test looks at (126, 0) and not at (127, 1).
                    if (new_tex_coord_x == 127)
                    {
                        if (m_PtrFace.GetPixelColAt(new_tex_coord_x-1,new_tex_coord_y) == 0x00ffffff)
                        {
                            return(KillEdge());
                        }
                    }
                    else if (new_tex_coord_x == 0)
                    {
                        if (m_PtrFace.GetPixelColAt(new_tex_coord_x+1,new_tex_coord_y) == 0x00ffffff)
                        {
                            return (KillEdge());
                        }
                    }
                    else if (new_tex_coord_y == 127)
                    {
                        if (m_PtrFace.GetPixelColAt(new_tex_coord_x,new_tex_coord_y-1) == 0x00ffffff)
                        {
                            return (KillEdge());
                        }
                    }
                    else if (new_tex_coord_y == 0)
                    {
                        if (m_PtrFace.GetPixelColAt(new_tex_coord_x,new_tex_coord_y+1) == 0x00ffffff)
                        {
                            return (KillEdge());
                        }
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Fires the burst and plays the death sound only if the enemy wasn't already respawning.
        /// Either way it restarts the 4 to 6 second countdown, moves the enemy to the origin, and
        /// stops the move sound. That origin position is what later makes Update call
        /// FindRespawnPoint.
        /// </summary>
        public Boolean KillEdge()
        {
            Boolean exploded=false;
            if (m_RespawnCounter <= 0.0f)
            {
                // Initialise the edge explosion.
                m_PtrEdgeExplode.m_MinPos.X=m_Pos.X;
                m_PtrEdgeExplode.m_MinPos.Y=m_Pos.Y;
                m_PtrEdgeExplode.m_MinPos.Z=m_Pos.Z;
                m_PtrEdgeExplode.m_MaxPos.X=m_Pos.X;
                m_PtrEdgeExplode.m_MaxPos.Y=m_Pos.Y;
                m_PtrEdgeExplode.m_MaxPos.Z=m_Pos.Z;

                // Burst particles spread at up to 0.75 units a second on each axis, before the
                // check below limits one axis.
                m_PtrEdgeExplode.m_MinVel.X = -0.75f;
                m_PtrEdgeExplode.m_MaxVel.X = 0.75f;
                m_PtrEdgeExplode.m_MinVel.Y = -0.75f;
                m_PtrEdgeExplode.m_MaxVel.Y = 0.75f;
                m_PtrEdgeExplode.m_MinVel.Z = -0.75f;
                m_PtrEdgeExplode.m_MaxVel.Z = 0.75f;

                // If edge is on a cube face edge (e_lt! ge!) clamp to +-1 plane

                if (m_Pos.X == 1.0f)
                {
                    // Exact comparison: on the X = 1 face, MinVel.X becomes zero, so every
                    // particle's X speed lies between 0 and 0.75 and none heads into the cube.
                    // Only the first matching axis is limited, so on a cube edge the neighbouring
                    // face's axis keeps its full range.
                    m_PtrEdgeExplode.m_MinVel.X = 0.0f;
                }
                else if (m_Pos.X == -1.0f)
                {
                    m_PtrEdgeExplode.m_MaxVel.X = 0.0f;
                }
                else if (m_Pos.Y == 1.0f)
                {
                    m_PtrEdgeExplode.m_MinVel.Y = 0.0f;
                }
                else if (m_Pos.Y == -1.0f)
                {
                    m_PtrEdgeExplode.m_MaxVel.Y = 0.0f;
                }
                else if (m_Pos.Z == 1.0f)
                {
                    m_PtrEdgeExplode.m_MinVel.Z = 0.0f;
                }
                else if (m_Pos.Z == -1.0f)
                {
                    m_PtrEdgeExplode.m_MaxVel.Z = 0.0f;
                }

                m_PtrEdgeExplode.FireOnce();
                exploded=true;

                CSoundEngine.PlaySample(m_SFX_Die,false);
            }
            // Stop rendering and set back: phew!
            m_RespawnCounter=CUtility.RandRange(4.0f,6.0f);
            m_Pos.X=0.0f;
            m_Pos.Y=0.0f;
            m_Pos.Z=0.0f;

            // Stop sound

            CSoundEngine.StopSample(m_SFX_Move);

            return (exploded);
        }

        /// <summary>
        /// Picks a spawn point on the texture border, next to the first texel one step inside it
        /// that equals 0xff000000. For each x from 1 to 126, it tries row 1, row 126, column 1 and
        /// column 126 in turn, so a lower x wins before side order matters. Example: if (5, 1)
        /// matches first, the enemy spawns at (5, 0) heading Right when clockwise and Left
        /// otherwise.
        /// </summary>
        public void FindRespawnPoint()
        {
            int tc_x=-1,tc_y=0;

            // Obviously there are some wicked ways to find the right spot to spawn - BUT limited time!!

            for (int x=1; x<127; x++)
            {
                uint col=m_PtrFace.GetPixelColAt(x,1);
                if (col == 0xff000000)
                {
                    tc_x=x;
                    tc_y=0;
                    m_Direction=(m_Clockwise?e_direction.e_DRight:e_direction.e_DLeft);
                    break;
                }
                col=m_PtrFace.GetPixelColAt(x,126);
                if (col == 0xff000000)
                {
                    tc_x=x;
                    tc_y=127;
                    m_Direction=(m_Clockwise?e_direction.e_DLeft:e_direction.e_DRight);
                    break;
                }
                col=m_PtrFace.GetPixelColAt(1,x);
                if (col == 0xff000000)
                {
                    tc_x=0;
                    tc_y=x;
                    m_Direction=(m_Clockwise?e_direction.e_DUp:e_direction.e_DDown);
                    break;
                }
                col=m_PtrFace.GetPixelColAt(126,x);
                if (col == 0xff000000)
                {
                    tc_x=127;
                    tc_y=x;
                    m_Direction=(m_Clockwise?e_direction.e_DDown:e_direction.e_DUp);
                    break;
                }
            }
            // With no match, tc_x stays -1, the heading is unchanged, and m_Pos keeps its zeros
            // except for the face axis set below, for example (0, 0, 1) on the front face.
            if (tc_x >= 0)
            {
                CObjectOnCube.FindWorldSpaceFromTextureCoord(ref m_Pos, tc_x, tc_y, m_Directions, e_Rot_Phase.e_RP_Up);
            }
            // Forces the face's own axis to exactly plus or minus one, which KillEdge's exact
            // comparisons depend on.
            switch (m_Face_ID)
            {
                case e_Face.e_FFront:
                    m_Pos.Z=1.0f;
                    break;
                case e_Face.e_FLeft:
                    m_Pos.X=-1.0f;
                    break;
                case e_Face.e_FBack:
                    m_Pos.Z=-1.0f;
                    break;
                case e_Face.e_FRight:
                    m_Pos.X=1.0f;
                    break;
                case e_Face.e_FBottom:
                    m_Pos.Y=-1.0f;
                    break;
                case e_Face.e_FTop:
                    m_Pos.Y=1.0f;
                    break;
            }
            // Moves the trail spawn point to the new position, so the blinking for the rest of the
            // countdown shows at the spawn point.
            m_PtrEdgePE.m_MinPos.X=m_PtrEdgePE.m_MaxPos.X=m_Pos.X;
            m_PtrEdgePE.m_MinPos.Y=m_PtrEdgePE.m_MaxPos.Y=m_Pos.Y;
            m_PtrEdgePE.m_MinPos.Z=m_PtrEdgePE.m_MaxPos.Z=m_Pos.Z;
        }

        public Boolean IsActive()
        {
            return (m_Active);
        }

        /// <summary>
        /// Moves the enemy through the base class. If the enemy is respawning, it also restarts the
        /// countdown and returns it to the origin, so the next Update picks a fresh spawn point
        /// from the face's current pixels.
        /// </summary>
        public override void Move (Vector3 move_vec)
        {
            base.Move (move_vec);

            // If we're moving this edge, then we've probably turned faces, so pretend this thing just exploded!
            if (m_RespawnCounter > 0.0f)
            {
                m_RespawnCounter=CUtility.RandRange(4.0f,6.0f);
                m_Pos.X=0.0f;
                m_Pos.Y=0.0f;
                m_Pos.Z=0.0f;
            }
        }

        /// <summary>
        /// Sets both the turning preference and the heading: clockwise heads Up and
        /// counter-clockwise heads Down, overriding the Down heading Reset chose.
        /// </summary>
        public void SetClockWise (Boolean c)
        {
            m_Clockwise=c;
            m_Direction=(c?e_direction.e_DUp:e_direction.e_DDown);
        }

        /// <summary>
        /// Moves the enemy to the opposite edge of its face from Reset's start, using 0.99 instead
        /// of -1 on that axis (on the left face, Z goes from -1 to 0.99), and flips the heading. Up
        /// becomes Down and any other heading becomes Up, so right after Reset (Down) it heads Up.
        /// </summary>
        public void SetAlternateStartPos ()
        {
            switch (m_Face_ID)
            {
                case e_Face.e_FFront:
                    m_Pos=new Vector3( 0.99f,0.0f, 1.0f);
                    break;
                case e_Face.e_FLeft:
                    m_Pos=new Vector3(-1.00f,0.0f, 0.99f);
                    break;
                case e_Face.e_FBack:
                    m_Pos=new Vector3( 0.99f,0.0f,-1.0f);
                    break;
                case e_Face.e_FRight:
                    m_Pos=new Vector3( 1.0f,0.0f, 0.99f);
                    break;
                case e_Face.e_FBottom:
                    m_Pos=new Vector3( 0.99f,-1.0f,0.0f);
                    break;
                case e_Face.e_FTop:
                    m_Pos=new Vector3( 0.99f,1.0f,0.0f);
                    break;
            }
            m_Direction=(m_Direction==e_direction.e_DUp?e_direction.e_DDown:e_direction.e_DUp);
        }
    }
}
