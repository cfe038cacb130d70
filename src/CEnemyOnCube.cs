/*
 * Defines the base for enemies that live on one cube face, and a concrete enemy that wanders its
 * face in fixed-length steps, leaving a trail of shrinking copies behind it. Each Update either
 * plans the next step or moves the enemy along the chosen direction until the step's travel time
 * runs out. Planning rolls a random direction and checks the face texture between the start and
 * end texels for non-black pixels. Depending on that check it keeps the direction, turns round, or
 * abandons the step. The enemy and its copies kill the player when a texel near them on the
 * player's temporary face holds the colour they test for. SetUp and SetFacePointer must run before
 * Update, which reads the direction table and the face, and SetPVMatrix before Render.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using System;

namespace Cubixx_Mobile
{
    /// <summary>
    /// Base for face enemies: subclasses supply the per-face setup and the player-kill test, and
    /// the face they move on is handed in through SetFacePointer.
    /// </summary>
    public abstract class CEnemyOnCube : CObjectOnCube
    {
        /// <summary>
        /// Face whose texture pixels the enemy reads to decide where it may move; null until
        /// SetFacePointer is called.
        /// </summary>
        protected CCubixxFace m_PtrFace;

        public abstract bool TestKillPlayer( CPlayerOnCube ptr_player );

        public abstract void SetUp( e_Face face );

        public void SetFacePointer( CCubixxFace face )
        {
            m_PtrFace = face;
        }
    }

    /// <summary>
    /// Enemy drawn as a small textured quad that moves over one face in 0.075-unit steps and drops
    /// up to m_AddCount trail copies, each shrinking away over about one second.
    /// </summary>
    public class CEnemyCubixx : CEnemyOnCube
    {
        /// <summary>
        /// Quad 0.2 units wide, centred on the origin in the XY plane, ordered for a four-vertex
        /// triangle strip; its 0.1 half-width is the same 0.1 used in the kill radius.
        /// </summary>
        static float[] verts = new float[] {
            -0.1f, -0.1f, 0.0f,
            -0.1f,  0.1f, 0.0f,
             0.1f, -0.1f, 0.0f,
             0.1f,  0.1f, 0.0f,
        };

        /// <summary>
        /// One UV pair per vertex in the same order, spreading the whole texture over the quad.
        /// </summary>
        static float[] uvs = new float[] {
            0.0f, 0.0f,
            0.0f, 1.0f,
            1.0f, 0.0f,
            1.0f, 1.0f,
        };

        const float PI = 3.1415926535897931f;
        const float PIby2 = PI*0.5f;

        /// <summary>
        /// Number of trail copies per enemy; m_Adds is sized from it when each enemy is
        /// constructed, so a change affects only enemies built afterwards.
        /// </summary>
        protected static int m_AddCount = 8;

        /// <summary>
        /// Buffer and texture are created once by the first constructor and shared by every enemy
        /// and trail copy.
        /// </summary>
        protected static VertexBuffer m_Vertex_buffer = null;
        protected static Texture2D m_CubixxTexture = null;
        /// <summary>
        /// Projection-view matrix shared by every enemy and trail copy; set through SetPVMatrix
        /// before rendering.
        /// </summary>
        protected static Matrix4 proj_view_matrix;

        /// <summary>
        /// Euler rotation that turns the XY-plane quad to lie on the enemy's face; chosen per face
        /// in SetUp.
        /// </summary>
        protected Vector3 m_RotVec;

        /// <summary>
        /// Seconds left in the current step; Update plans a new step once this is zero or below.
        /// </summary>
        protected float m_TravelTime;
        protected e_direction m_CurrentDirection;


        /// <summary>
        /// Trail copy that stays where it was spawned and shrinks from scale 1; it counts as alive,
        /// and can kill, only while its scale is above zero.
        /// </summary>
        protected class CCubbixAdd
        {
            /// <summary>
            /// Shared shrink rate of one scale unit per second, so a copy spawned at scale 1 lives
            /// about one second.
            /// </summary>
            static float m_ScaleVel = -1.0f;

            Vector3 m_RotVec;
            float m_Scale;

            /// <summary>
            /// The parent's direction array, held by reference, used to turn the copy's position
            /// into texture coordinates.
            /// </summary>
            Vector3[] m_PtrDirs;
            Vector3 m_Pos;

            /// <summary>
            /// Only sets the matrix and draws, relying on the shader, texture and vertex buffer the
            /// parent Render has already bound; rm is the parent's rotation, so the copy lies on
            /// the same face.
            /// </summary>
            public void Render( ref Matrix4 rm, GraphicsContext gfx )
            {
                Matrix4 trans_mat = Matrix4.Translation( m_Pos );
                Matrix4 scale_mat = Matrix4.Scale( m_Scale, m_Scale, m_Scale );
                Matrix4 actual_mat = proj_view_matrix * trans_mat * scale_mat * rm;

                CShaderManager.SetShaderMatrix( CShaderManager.e_Shaders.e_BasicShader, ref actual_mat );

                gfx.DrawArrays( DrawMode.TriangleStrip, 0, 4 );
            }

            /// <summary>
            /// Same draw through the fade shader but without a rotation, so the quad stays in the
            /// XY plane; nothing here binds the shader, texture or buffer.
            /// </summary>
            public void RenderForFade( GraphicsContext gfx )
            {
                Matrix4 trans_mat = Matrix4.Translation( m_Pos );
                Matrix4 scale_mat = Matrix4.Scale( m_Scale, m_Scale, m_Scale );
                Matrix4 actual_mat = proj_view_matrix * trans_mat * scale_mat;

                CShaderManager.SetShaderMatrix( CShaderManager.e_Shaders.e_FadeShader, ref actual_mat );

                gfx.DrawArrays( DrawMode.TriangleStrip, 0, 4 );
            }

            /// <summary>
            /// Shrinking stops once scale reaches zero or below, and the last frame can leave it
            /// slightly negative, which IsAlive still reads as dead.
            /// </summary>
            public void Update( float frame_time )
            {
                if( m_Scale > 0.0f )
                    m_Scale += m_ScaleVel * frame_time;
            }

            public bool TestKillPlayer( CPlayerOnCube ptr_player )
            {
                // Radius is int(6.4 × scale): 6 texels at full size, 3 at scale 0.5, and 0 once
                // scale drops below about 0.16, when only the centre texel is checked.
                if( m_Scale > 0.0f )
                {
                    // A radius for the individual guys
                    int radius = ( int )( 64f * 0.1f * m_Scale );

                    int x,y;
                    CObjectOnCube.GetTextCoords( out x, out y, m_Pos, m_PtrDirs, e_Rot_Phase.e_RP_Up );

                    CCubixxFace t_face = ptr_player.GetTempFace();

                    // Square window around the copy's texel, clamped to 0–127 so the scan stays on
                    // the face; for example x = 3 with radius 6 scans columns 0 to 9.
                    int start_x = x - radius;
                    int end_x = x + radius;
                    int start_y = y - radius;
                    int end_y = y + radius;

                    start_x = Math.Max( 0, start_x );
                    end_x = Math.Min( 127, end_x );
                    start_y = Math.Max( 0, start_y );
                    end_y = Math.Min( 127, end_y );

                    for( int yit = start_y; yit <= end_y; ++yit )
                    {
                        for( int xit = start_x; xit <= end_x; ++xit )
                        {
                            uint col = t_face.GetPixelColAt( xit, yit );
                            // The first texel of the tested colour kills the player and ends the
                            // scan at once.
                            if( col == 0xFF00ABFFu )
                            {
                                ptr_player.KillPlayer();
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Called from the parent SetUp; scale 0 leaves every copy dead until Spawn.
            /// </summary>
            public void SetUp( Vector3[] ptr_dir, Vector3 rot_vec )
            {
                m_PtrDirs = ptr_dir;
                m_RotVec = rot_vec;
                m_Scale = 0.0f;
            }

            /// <summary>
            /// Restarts the copy at full scale at the position the parent passes in.
            /// </summary>
            public void Spawn( Vector3 pos )
            {
                m_Pos = pos;
                m_Scale = 1.0f;
            }

            public bool IsAlive()
            {
                return m_Scale > 0.0f;
            }
        };

        /// <summary>
        /// Fixed pool of copies, reused through SpawnNewAdd rather than reallocated.
        /// </summary>
        protected CCubbixAdd[] m_Adds = new CCubbixAdd[m_AddCount];


        private bool m_Active;
        /// <summary>
        /// Counts completed steps, so a copy spawns on every second one (counts 0, 2, 4, …).
        /// </summary>
        private int m_SpawnCounter = 0;

        public CEnemyCubixx()
        {
            if( m_Vertex_buffer == null )
            {
                m_Vertex_buffer = new VertexBuffer( 4, new VertexFormat[] { VertexFormat.Float3, VertexFormat.Float2 } );
                m_Vertex_buffer.SetVertices( 0, verts );
                m_Vertex_buffer.SetVertices( 1, uvs );

                m_CubixxTexture = new Texture2D( "/Application/Resources/cubixx1.png", false );
            }

            // Each enemy owns its own copies, even though the drawing resources are shared.
            for( int i = 0; i < m_AddCount; ++i )
            {
                m_Adds[ i ] = new CCubbixAdd();
            }
        }

        public static void SetPVMatrix( Matrix4 pvm )
        {
            proj_view_matrix = pvm;
        }

        public void SetActive( bool a )
        {
            m_Active = a;
        }

        /// <summary>
        /// Places the enemy at the centre of the given face, 1.00001 units out along its normal,
        /// and fills the four in-plane directions and the quad rotation for that face. A travel
        /// time of 0 makes the first Update plan a step at once. m_CurrentDirection is not reset
        /// and keeps its previous value.
        /// </summary>
        public override void SetUp( e_Face face )
        {
            m_SpawnCounter = 0;
            m_Face_ID = face;

            m_Vel = 0.5f;
            m_TravelTime = 0.0f;

            m_Active = true;

            m_Initialised = true;

            // Each case lists four world directions indexed by e_direction; a face value not
            // listed leaves the previous directions, position and rotation in place.
            switch( face )
            {
                case e_Face.e_FFront:
                {
                    m_Directions[ 0 ] = new Vector3( -1.0f,  0.0f,  0.0f );
                    m_Directions[ 1 ] = new Vector3(  1.0f,  0.0f,  0.0f );
                    m_Directions[ 2 ] = new Vector3(  0.0f,  1.0f,  0.0f );
                    m_Directions[ 3 ] = new Vector3(  0.0f, -1.0f,  0.0f );

                    m_Pos = new Vector3( 0.0f, 0.0f, 1.00001f );

                    m_RotVec = new Vector3();
                    m_RotVec.X = 0.0f;
                    m_RotVec.Y = 0.0f;
                    m_RotVec.Z = 0.0f;
                } break;

                case e_Face.e_FLeft:
                {
                    m_Directions[ 0 ] = new Vector3(  0.0f, 0.0f, -1.0f );
                    m_Directions[ 1 ] = new Vector3(  0.0f, 0.0f,  1.0f );
                    m_Directions[ 2 ] = new Vector3(  0.0f, 1.0f,  0.0f );
                    m_Directions[ 3 ] = new Vector3(  0.0f,-1.0f,  0.0f );

                    m_Pos = new Vector3( -1.00001f, 0.0f, 0.0f );

                    m_RotVec = new Vector3();
                    m_RotVec.X =  0.0f;
                    m_RotVec.Y = -PIby2;
                    m_RotVec.Z =  0.0f;
                } break;

                case e_Face.e_FBack:
                {
                    m_Directions[ 0 ] = new Vector3( -1.0f, 0.0f, 0.0f );
                    m_Directions[ 1 ] = new Vector3(  1.0f, 0.0f, 0.0f );
                    m_Directions[ 2 ] = new Vector3(  0.0f, 1.0f, 0.0f );
                    m_Directions[ 3 ] = new Vector3(  0.0f,-1.0f, 0.0f );

                    m_Pos = new Vector3( 0.0f, 0.0f, -1.00001f );

                    m_RotVec = new Vector3();
                    m_RotVec.X =  PI;
                    m_RotVec.Y =  0.0f;
                    m_RotVec.Z =  0.0f;
                } break;

                case e_Face.e_FRight:
                {
                    m_Directions[ 0 ] = new Vector3( 0.0f, 0.0f, -1.0f );
                    m_Directions[ 1 ] = new Vector3( 0.0f, 0.0f,  1.0f );
                    m_Directions[ 2 ] = new Vector3( 0.0f, 1.0f,  0.0f );
                    m_Directions[ 3 ] = new Vector3( 0.0f,-1.0f,  0.0f );


                    m_Pos = new Vector3( 1.00001f, 0.0f, 0.0f );

                    m_RotVec = new Vector3();
                    m_RotVec.X =  0.0f;
                    m_RotVec.Y =  PIby2;
                    m_RotVec.Z =  0.0f;
                } break;

                case e_Face.e_FBottom:
                {
                    m_Directions[ 0 ] = new Vector3( -1.0f, 0.0f,  0.0f );
                    m_Directions[ 1 ] = new Vector3(  1.0f, 0.0f,  0.0f );
                    m_Directions[ 2 ] = new Vector3(  0.0f, 0.0f,  1.0f );
                    m_Directions[ 3 ] = new Vector3(  0.0f, 0.0f, -1.0f );


                    m_Pos = new Vector3( 0.0f, -1.00001f, 0.0f );

                    m_RotVec = new Vector3();
                    m_RotVec.X =  PIby2;
                    m_RotVec.Y =  0.0f;
                    m_RotVec.Z =  0.0f;
                } break;

                case e_Face.e_FTop:
                {
                    m_Directions[ 0 ] = new Vector3( -1.0f, 0.0f, 0.0f );
                    m_Directions[ 1 ] = new Vector3(  1.0f, 0.0f, 0.0f );
                    m_Directions[ 2 ] = new Vector3(  0.0f, 0.0f, 1.0f );
                    m_Directions[ 3 ] = new Vector3(  0.0f, 0.0f,-1.0f );


                    m_Pos = new Vector3( 0.0f, 1.00001f, 0.0f );

                    m_RotVec = new Vector3();
                    m_RotVec.X = -PIby2;
                    m_RotVec.Y =  0.0f;
                    m_RotVec.Z =  0.0f;
                } break;
            }

            // Copies get the same direction array reference, so they map positions to texels
            // exactly as the parent does.
            for( int i = 0; i < m_AddCount; ++i )
            {
                m_Adds[ i ].SetUp( m_Directions, m_RotVec );
            }
        }

        /// <summary>
        /// Binds the basic shader, texture and quad buffer once, draws the enemy, then draws all
        /// m_AddCount copies with the same bindings.
        /// </summary>
        public override void Render(GraphicsContext gfx)
        {
            if( m_Active )
            {
                Matrix4 trans_mat = Matrix4.Translation( m_Pos );
                Matrix4 rot_mat = Matrix4.RotationXyz( m_RotVec );

                CShaderManager.SwitchShader( CShaderManager.e_Shaders.e_BasicShader );

                Matrix4 actual_mat = proj_view_matrix * trans_mat * rot_mat;

                CShaderManager.SetShaderMatrix( CShaderManager.e_Shaders.e_BasicShader, ref actual_mat );

                gfx.SetTexture( 0, m_CubixxTexture );

                gfx.SetVertexBuffer( 0, m_Vertex_buffer );
                gfx.DrawArrays( DrawMode.TriangleStrip, 0, 4 );

                // Copies receive only the rotation and build their own translation and scale.
                for( int i = 0; i < m_AddCount; ++i )
                {
                    m_Adds[ i ].Render( ref rot_mat, gfx );
                }
            }
        }

        /// <summary>
        /// Two kinds of frame: a planning frame when the travel time is used up, which does not
        /// move the enemy, and moving frames in between. Every frame then shrinks the copies,
        /// reports the enemy's texel to the face and pushes it back onto black texels if needed.
        /// </summary>
        public override void Update(float time)
        {
            // At the default m_Vel of 0.5 a step lasts 0.075 / 0.5 = 0.15 s, and dist below equals
            // 0.15 × 0.5 = 0.075 units.
            if( m_TravelTime <= 0.0f )
            {
                bool needs_to_reverse = false;

                // Update travel time
                m_TravelTime = 0.075f / m_Vel;


                // Kept so an abandoned step can restore the direction it had before the roll.
                e_direction dir_before_turn = m_CurrentDirection;

                // RandRange(0, 3) is inclusive, so all four directions can come up. Rolling the
                // opposite of the current direction keeps the current one and sets
                // needs_to_reverse, instead of turning straight back.
                switch( m_CurrentDirection )
                {
                    case e_direction.e_DLeft:
                        m_CurrentDirection = ( e_direction )CUtility.RandRange( 0, 3 );

                        if( m_CurrentDirection == e_direction.e_DRight )
                        {
                            m_CurrentDirection = e_direction.e_DLeft;
                            needs_to_reverse = true;
                        }
                        break;

                    case e_direction.e_DRight:
                        m_CurrentDirection = ( e_direction )CUtility.RandRange( 0, 3 );

                        if( m_CurrentDirection == e_direction.e_DLeft )
                        {
                            m_CurrentDirection = e_direction.e_DRight;
                            needs_to_reverse = true;
                        }
                        break;

                    case e_direction.e_DUp:
                        m_CurrentDirection = ( e_direction )CUtility.RandRange( 0, 3 );

                        if( m_CurrentDirection == e_direction.e_DDown )
                        {
                            m_CurrentDirection = e_direction.e_DUp;
                            needs_to_reverse = true;
                        }
                        break;

                    case e_direction.e_DDown:
                        m_CurrentDirection = ( e_direction )CUtility.RandRange( 0, 3 );

                        if( m_CurrentDirection == e_direction.e_DUp)
                        {
                            m_CurrentDirection = e_direction.e_DDown;
                            needs_to_reverse = true;
                        }
                        break;
                }


                // Update position
                float dist = m_TravelTime * m_Vel;

                int start_x,start_y;
                // Texels under the enemy before and after a trial move; the blocking scan walks
                // between them.
                CObjectOnCube.GetTextCoords( out start_x, out start_y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up );

                Vector3 old_enemy_pos = m_Pos;

                // Trial move only, used for the texel and border tests; it is undone a few lines
                // below, before the step starts.
                m_Pos = m_Pos + ( m_Directions[ ( int )m_CurrentDirection ] * dist );

                int end_x,end_y;
                CObjectOnCube.GetTextCoords( out end_x, out end_y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up );

                bool turn_step = false;


                // Find out if we are aiming for a corner position. If we are, we need to pre empt the movement and reverse direction if need be
                int hit_count = 0;

                // The coordinate along the face normal already sits near ±1.00001 and counts once.
                // hit_count therefore reaches 2 only when an in-plane coordinate would also pass
                // ±0.9, for example on the front face with X going from 0.85 to 0.925.
                if( m_Pos.X < -0.9f || m_Pos.X > 0.9f ) ++hit_count;
                if( m_Pos.Y < -0.9f || m_Pos.Y > 0.9f ) ++hit_count;
                if( m_Pos.Z < -0.9f || m_Pos.Z > 0.9f ) ++hit_count;

                // Reset pos
                m_Pos = old_enemy_pos;

                // Away from the border, walk the texels along the step's row or column, from the
                // start texel to the end texel, and stop at the first non-black one.
                if( hit_count < 2 )
                {
                    switch( m_CurrentDirection )
                    {
                        case e_direction.e_DLeft:
                        {
                            for( int x = start_x; x >= end_x; --x )
                            {
                                uint col = m_PtrFace.GetPixelColAt( x, start_y );

                                // Blocked: if the roll asked to reverse, turn round and take the
                                // step the other way without another scan; otherwise mark the step
                                // to be abandoned.
                                if( col != 0xFF000000u )
                                {
                                    if( needs_to_reverse )
                                    {
                                        m_CurrentDirection = e_direction.e_DRight;
                                    }
                                    else
                                    {
                                        turn_step = true;
                                    }
                                    break;
                                }
                            }
                        } break;

                        case e_direction.e_DRight:
                        {
                            for( int x = start_x; x <= end_x; ++x )
                            {
                                uint col = m_PtrFace.GetPixelColAt( x, start_y );

                                if( col != 0xFF000000u )
                                {
                                    if( needs_to_reverse )
                                    {
                                        m_CurrentDirection = e_direction.e_DLeft;
                                    }
                                    else
                                    {
                                        turn_step = true;
                                    }
                                    break;
                                }
                            }

                        } break;

                        case e_direction.e_DUp:
                        {
                            for( int y = start_y; y >= end_y; --y )
                            {
                                uint col = m_PtrFace.GetPixelColAt( start_x, y);

                                if( col != 0xFF000000u )
                                {
                                    if( needs_to_reverse )
                                    {
                                        m_CurrentDirection = e_direction.e_DDown;
                                    }
                                    else
                                    {
                                        turn_step = true;
                                    }
                                    break;
                                }
                            }

                        } break;

                        case e_direction.e_DDown:
                        {
                            for( int y = start_y; y <= end_y; ++y )
                            {
                                uint col = m_PtrFace.GetPixelColAt( start_x, y );

                                if( col != 0xFF000000u )
                                {
                                    if( needs_to_reverse )
                                    {
                                        m_CurrentDirection = e_direction.e_DUp;
                                    }
                                    else
                                    {
                                        turn_step = true;
                                    }
                                    break;
                                }
                            }
                        }  break;

                    }

                }
                else
                {
                    // Near the border no scan is made: a requested reversal turns round, and any
                    // other choice abandons the step, so the enemy never steps on toward the
                    // border.
                    if( needs_to_reverse )
                        switch( m_CurrentDirection )
                        {
                            case e_direction.e_DLeft:
                            {
                                m_CurrentDirection = e_direction.e_DRight;
                            } break;

                            case e_direction.e_DRight:
                            {
                                m_CurrentDirection = e_direction.e_DLeft;
                            } break;

                            case e_direction.e_DUp:
                            {
                                m_CurrentDirection = e_direction.e_DDown;
                            } break;

                            case e_direction.e_DDown:
                            {
                                m_CurrentDirection = e_direction.e_DUp;
                            } break;
                        }

                    else
                        turn_step = true;
                }
                

               

                // An abandoned step leaves the travel time at 0 and restores the old direction, so
                // the next Update rolls again from the same spot, and no copy spawns.
                if( turn_step == true )
                {
                    // step back
                    m_TravelTime = 0.0f;

                    m_CurrentDirection = dir_before_turn;
                }
                else if( m_Active )
                {
                    // Only a step that actually goes ahead, and only while the enemy is active,
                    // can spawn a copy.
                    if( (m_SpawnCounter++ % 2) == 0 )
                        SpawnNewAdd();
                }

            }
            else
            {
                // Update position
                m_Pos = m_Pos + ( m_Directions[ ( int )m_CurrentDirection ] * ( m_Vel * time ) );

                // Dec travel time
                m_TravelTime -= time;
            }

            // Copies keep shrinking every frame, whether or not the enemy is active.
            for( int i = 0; i < m_AddCount; ++i )
            {
                m_Adds[ i ].Update( time );
            }

            int ex,ey;
            // The texel under the enemy after this frame's move goes to the face and then to the
            // off-track check.
            CObjectOnCube.GetTextCoords( out ex, out ey, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up );

            m_PtrFace.SetECPoint( ex, ey );

            TestInvalidMove( ex, ey );
        }

        // A hack to ensure that the enemy cant go outside the play space
        private void TestInvalidMove( int x, int y )
        {
            // If the texel is not black, searches outward up to 9 texels, testing +x, −x, +y and
            // −y at each distance in that order. It moves the enemy to the first black texel found
            // and ends the current step; if none is found the position stays as it is.
            uint col = m_PtrFace.GetPixelColAt( x, y );
            if( col != 0xFF000000u )
            {
                for( int i = 1 ; i < 10 ; ++i )
                {
                    col = m_PtrFace.GetPixelColAt( x+i, y );
                    if( col == 0xFF000000u )
                    {
                        CObjectOnCube.FindWorldSpaceFromTextureCoord( ref m_Pos, x+i, y, m_Directions, e_Rot_Phase.e_RP_Up );
                        m_TravelTime = 0.0f;
                        return;
                    }

                    col = m_PtrFace.GetPixelColAt( x-i, y );
                    if( col == 0xFF000000u )
                    {
                        CObjectOnCube.FindWorldSpaceFromTextureCoord( ref m_Pos, x-i, y, m_Directions, e_Rot_Phase.e_RP_Up );
                        m_TravelTime = 0.0f;
                        return;
                    }

                    col = m_PtrFace.GetPixelColAt( x, y+i );
                    if( col == 0xFF000000u )
                    {
                        CObjectOnCube.FindWorldSpaceFromTextureCoord( ref m_Pos, x, y+i, m_Directions, e_Rot_Phase.e_RP_Up );
                        m_TravelTime = 0.0f;
                        return;
                    }

                    col = m_PtrFace.GetPixelColAt( x, y-i );
                    if( col == 0xFF000000u )
                    {
                        CObjectOnCube.FindWorldSpaceFromTextureCoord( ref m_Pos, x, y-i, m_Directions, e_Rot_Phase.e_RP_Up );
                        m_TravelTime = 0.0f;
                        return;
                    }
                }
            }
        }

        public override bool TestKillPlayer(CPlayerOnCube ptr_player)
        {
            // Checked only while the player is in e_MNewLine mode. The radius int(64 × 0.095) is 6
            // texels around the enemy itself, then each copy is checked with its own scaled
            // radius.
            if( ptr_player.GetPlayerMode() == CPlayerOnCube.e_mode.e_MNewLine )
            {
                // A radius for the individual guys
                int radius = ( int )( 64f * 0.095f  );


                int x,y;
                CObjectOnCube.GetTextCoords( out x, out y, m_Pos, m_Directions, e_Rot_Phase.e_RP_Up );

                CCubixxFace t_face = ptr_player.GetTempFace();

                // Window clamped to 0–127 like the copies' check; an enemy at x = 125 scans
                // columns 119 to 127.
                int start_x = x - radius;
                int end_x = x + radius;
                int start_y = y - radius;
                int end_y = y + radius;

                start_x = Math.Max( 0, start_x );
                end_x = Math.Min( 127, end_x );
                start_y = Math.Max( 0, start_y );
                end_y = Math.Min( 127, end_y );

                for( int yit = start_y; yit <= end_y; ++yit)
                {
                    for( int xit = start_x; xit <= end_x; ++xit)
                    {
                        uint col = t_face.GetPixelColAt( xit, yit );
                        if( col == 0xFF00ABFFu )
                        {
                            ptr_player.KillPlayer();
                            return true;
                        }
                    }
                }

                // A copy that finds a hit kills the player itself, so the loop only stops at the
                // first true.
                for( int i = 0 ; i < m_AddCount ; ++i )
                {
                    if( m_Adds[ i ].TestKillPlayer(ptr_player) == true )
                    {
                        return true;
                    }
                }

            }

            return false;
        }

        public override void Reset()
        {
        }

        /// <summary>
        /// Reuses the first dead copy in array order; when all m_AddCount copies are alive, nothing
        /// spawns.
        /// </summary>
        protected void SpawnNewAdd()
        {
            for( int i = 0; i < m_AddCount; ++i )
            {
                if( m_Adds[ i ].IsAlive() == false )
                {
                    m_Adds[ i ].Spawn( m_Pos );
                    break;
                }
            }
        }
    }
}
