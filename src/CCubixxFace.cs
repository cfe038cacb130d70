/*
 * Keeps one 128 by 128 face as a row-major uint pixel buffer and copies it into a Texture2D after
 * each change. Each pixel's colour is also its game state: white for the border and paths, a
 * line-draw colour, dead, and open black. Line drawing, intersection scans and path cleanup edit
 * the buffer directly. NukeArea flood-fills from the point stored by SetECPoint, makes every black
 * pixel it cannot reach dead, rebuilds white edges with ReplacePaths and then calls IslandTest.
 * IslandTest starts a slide when no black touches the inner border ring. Update then advances the
 * slide a pixel at a time through SlideFace, which maps the direction using the face id and
 * rotation phase given to SetPlayerRotPhase.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using System;
using System.Collections.Generic;

namespace Cubixx_Mobile {
    public class CCubixxFace {
        /// <summary>
        /// Width and height of the face in pixels. Pixel (x, y) is stored at index y * 128 + x of
        /// m_TextureData, so rows 0 and 127 and columns 0 and 127 form the border.
        /// </summary>
        public const int m_FaceTextSize = 128 ;
        private const uint m_DataCount = 128 * 128 ;
        /// <summary>
        /// Pixel states are told apart only by exact colour value, so these constants must stay
        /// distinct. FastFloodFill, NukeArea and ReplacePaths treat COL_BLACK as open area and
        /// COL_DEAD as removed area.
        /// </summary>
        public const uint COL_BLACK = 0xff000000 ;
        public const uint COL_WHITE = 0xffffffff ;
        public const uint COL_LINEDRAW = 0xff00abff ;
        public const uint COL_DEAD = 0x00ffffff ;
        /// <summary>
        /// Temporary marker used only inside NukeArea for pixels the flood fill reached. NukeArea
        /// turns every one of them back to black before it returns.
        /// </summary>
        public const uint COL_NUKED = 0xff0000ff ;
        public const uint COL_ALIVE = 0xff00FF00 ;

        /// <summary>
        /// Multiplied by the frame time and added to m_SlideVel on each Update while sliding, so
        /// the slide speeds up the longer it lasts.
        /// </summary>
        const float m_SlideAccel = 20.0f ;

        Texture2D m_FaceTexture ;
        /// <summary>
        /// The face image that all code reads and writes. Changes reach m_FaceTexture only through
        /// SetPixels. SetPixelColAt never uploads, and AddLine skips the upload when update_texture
        /// is false, so callers of those must upload themselves.
        /// </summary>
        uint[] m_TextureData = new uint[m_DataCount];
        e_Rot_Phase m_RotationPhase ;
        e_Face m_FaceID ;
        e_Slide_Dir m_SlideDir ;
        /// <summary>
        /// Current slide speed and the fractional pixel distance not yet moved. Update moves the
        /// face one pixel each time m_SlideExtra goes past 1.
        /// </summary>
        float m_SlideVel = 0.0f ;
        float m_SlideExtra = 0.0f ;
        /// <summary>
        /// Distance of the most recent SlideFace step. It stays stored until GetLastSlideDist reads
        /// it with clean_data true.
        /// </summary>
        int m_LastSlideDist = 0 ;
        /// <summary>
        /// Seed point for the flood fill in NukeArea, returned by both GetECPoint and
        /// FindAliveZone. The black region that contains it is the one kept.
        /// </summary>
        CPoint2 m_EnemyCubixxPos = new CPoint2(0,0);
        /// <summary>
        /// Shared by every FastFloodFill call, which clears it first. It is created with room for
        /// one entry per pixel.
        /// </summary>
        Stack<int> m_FillStack = new Stack<int>((int)m_DataCount);

        public CCubixxFace() {
            // The texture matches the buffer size. It must exist before ResetFace runs, because
            // ResetFace uploads into it.
            m_FaceTexture = new Texture2D( 
                m_FaceTextSize, 
                m_FaceTextSize, 
                false, 
                PixelFormat.Rgba,
                PixelBufferOption.None );
            ResetFace();
        }

        public Texture2D GetTexture() { return m_FaceTexture ; }
        /// <summary>
        /// Returns the face to its starting state: all black inside a one-pixel white border,
        /// uploaded once, with the slide stopped and the rotation phase back to up.
        /// </summary>
        public void ResetFace() {
            for( int i = 0 ; i < m_DataCount ; i++ ) {
                m_TextureData[i] = COL_BLACK ;
            }

            // The border lines skip their own upload, and the single SetPixels call below sends
            // all four. A coordinate of 1.0 scales to 128 and AddLine clamps it to 127. For
            // example, (1,1)-(1,0) becomes column 127, rows 0 to 127.
            AddLine(0.0f,0.0f,1.0f,0.0f,COL_WHITE, false);
            AddLine(0.0f,0.0f,0.0f,1.0f,COL_WHITE, false);
            AddLine(1.0f,1.0f,1.0f,0.0f,COL_WHITE, false);
            AddLine(1.0f,1.0f,0.0f,1.0f,COL_WHITE, false);

            m_FaceTexture.SetPixels(0,m_TextureData);

            // m_SlideExtra, m_FaceID and the enemy point are not reset here. IslandTest zeroes
            // m_SlideExtra when it starts a new slide.
            m_SlideDir = e_Slide_Dir.e_SD_None ;
            m_SlideVel = 0.0f ;

            m_RotationPhase = e_Rot_Phase.e_RP_Up ;
        }

        /// <summary>
        /// Returns the direction as it was on entry. With clean_data true, any value other than
        /// None, Left, Right, Up or Down is then cleared to None. The End states SlideFace sets on
        /// reaching an edge are such values, so a caller that cleans sees an end state only once.
        /// </summary>
        public e_Slide_Dir GetSlideDir(bool clean_data = false) {
            e_Slide_Dir ret = this.m_SlideDir ;
            if(clean_data == true) {
                if(this.m_SlideDir != e_Slide_Dir.e_SD_None &&
                   this.m_SlideDir != e_Slide_Dir.e_SD_Left &&
                   this.m_SlideDir != e_Slide_Dir.e_SD_Right &&
                   this.m_SlideDir != e_Slide_Dir.e_SD_Up &&
                   this.m_SlideDir != e_Slide_Dir.e_SD_Down) {
                    m_SlideDir = e_Slide_Dir.e_SD_None ;
                }
            }
            return ret ;
        }

        /// <summary>
        /// With clean_data true, the stored distance drops to 0 after it is returned, so a second
        /// read gives 0 until SlideFace runs again.
        /// </summary>
        public int GetLastSlideDist(bool clean_data = false) {
            int retval = m_LastSlideDist ;
            if(clean_data == true) {
                m_LastSlideDist = 0 ;
            }
            return retval ;
        }

        /// <summary>
        /// Stores the two values SlideFace uses to turn a requested slide direction into a
        /// direction on this face's pixel grid.
        /// </summary>
        public void SetPlayerRotPhase(e_Rot_Phase r, e_Face f) {
            this.m_RotationPhase = r ;
            this.m_FaceID = f ;
        }

        public void SetECPoint(int x, int y) {
            m_EnemyCubixxPos.X = x ;
            m_EnemyCubixxPos.Y = y ;
        }

        public CPoint2 GetECPoint() {
            return m_EnemyCubixxPos ;
        }

        public e_Face GetFaceID() {
            return m_FaceID ;
        }

        /// <summary>
        /// Draws only horizontal or vertical lines from 0..1 coordinates scaled by 128. When the
        /// scaled x values match, the line is vertical. Otherwise it is drawn horizontally along
        /// row a_y, and b_y is ignored.
        /// </summary>
        public void AddLine(float a_x, float a_y, float b_x, float b_y, 
                            uint col, bool update_texture = true) {
            uint a1 = (uint)(a_x * 128);
            uint a2 = (uint)(a_y * 128);
            uint b1 = (uint)(b_x * 128);
            uint b2 = (uint)(b_y * 128);

            // Vertical case: the ends are ordered so the loop runs toward higher indices. Then the
            // far end and the column are clamped to 127, so an input of 1.0 stays inside the
            // buffer.
            if(a1 == b1) {
                if(b2 < a2) {
                    uint t = a2 ;
                    a2 = b2 ;
                    b2 = t ;
                }
                b2 = Math.Min(127, b2);
                a1 = Math.Min(127, a1);
                for(uint i = a2; i <= b2; i++) {
                    m_TextureData[(i*128) + a1] = col ;
                }
            }
            else {
                // Horizontal case: the same ordering and clamping, with a2 used as the row for the
                // whole line.
                if(b1 < a1) {
                    uint t = a1 ;
                    a1 = b1 ;
                    b1 = t ;
                }
                a2 = Math.Min(127, a2);
                b1 = Math.Min(127, b1);
                for(uint i  = a1; i <= b1; i++) {
                    m_TextureData[(a2*128)+i] = col ;
                }
            }
            // Leaving update_texture false lets several lines be drawn before one upload, as
            // ResetFace does.
            if(update_texture) {
                m_FaceTexture.SetPixels(0,m_TextureData);
            }
        }

        /// <summary>
        /// Only the upper side is clamped to 127. Coordinates must not be negative, because a
        /// negative value reaches the array index unchanged.
        /// </summary>
        public uint GetPixelColAt(int x, int y) {
            x = Math.Min(x, 127);
            y = Math.Min(y, 127);
            return this.m_TextureData[(y * m_FaceTextSize) + x] ;
        }

        /// <summary>
        /// Raw row-major index with no clamping, so i must lie in 0..16383.
        /// </summary>
        public uint GetPixelColAtIndex(int i) {
            return this.m_TextureData[i] ;
        }

        /// <summary>
        /// Clamps like GetPixelColAt and writes only the buffer. The texture keeps its old image
        /// until some later SetPixels call.
        /// </summary>
        public void SetPixelColAt(int x, int y,  uint line_col) {
            x = Math.Min(x, 127);
            y = Math.Min(y, 127);
            this.m_TextureData[(y * m_FaceTextSize) + x] = line_col ;
        }

        /// <summary>
        /// Searches along an axis-aligned move from (x1,y1) toward (x2,y2) for the first white or
        /// line-draw pixel and returns its position. dead is set true only when that pixel has the
        /// line-draw colour. The result is (-1,-1) when start and end are the same or when nothing
        /// is hit.
        /// </summary>
        public CPoint2 FindIntersectPoint(int x1, int y1, int x2, int y2, out bool dead) {
            dead = false ;
            if(x1 == x2 && y1 == y2) {
                return new CPoint2(-1,-1);
            }

            // Center On Pixel
            if(x1 == 0) { x1 = 1; }
            else if(x1 == 128) { x1 = 127; }
            // Together with the x1 step above, a start coordinate of 0 or 128 is pulled one pixel
            // inside. A move running along the border then scans the first interior row or column
            // instead of the white border itself.
            if(y1 == 0) { y1 = 1; }
            else if(y1 == 128) { y1 = 127; }

            uint col ;
            // Test in diff direction
            if(x1 != x2) {
                // Target Right/Left of x1
                if(x1 < x2) {
                    // The scan starts one pixel past the start, so the start pixel is never
                    // reported. Example: from (10,50) to (20,50), it checks x 11..20 on row 50,
                    // then the same span on rows 51 and 49, then (21,50).
                    x1++;
                    for(int i = x1; i <= x2; i++) {
                        col = GetPixelColAt(i, y1);
                        if(col == COL_WHITE) {
                            return new CPoint2(i, y1);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true ;
                            return new CPoint2(i, y1);
                        }
                    }

                    // The neighbouring rows y1 + 1 and y1 - 1 are tried over the same span, so a
                    // path lying one pixel off the move is still caught. A row is skipped when it
                    // is border row 127 or 0.
                    int j = y1 + 1 ;
                    if(j < 127) {
                        for(int i = x1; i <= x2; i++) {
                            col = GetPixelColAt(i, j);
                            if(col == COL_WHITE) {
                                return new CPoint2(i, j);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true ;
                                return new CPoint2(i, j);
                            }
                        }
                    }

                    j = y1 - 1 ;
                    if(j > 0) {
                        for(int i = x1; i <= x2; i++) {
                            col = GetPixelColAt(i, j);
                            if(col == COL_WHITE) {
                                return new CPoint2(i, j);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true ;
                                return new CPoint2(i, j);
                            }
                        }
                    }
                            
                    // Last, the single pixel one step beyond the target on row y1, when it lies
                    // inside the texture.
                    if(x2+1 < m_FaceTextSize) {
                        col = GetPixelColAt(x2+1, y1);
                        if(col == COL_WHITE) {
                            return new CPoint2(x2+1, y1);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true ;
                            return new CPoint2(x2+1, y1);
                        }
                    }
                }
                else { 
                    // Mirror of the branch above for decreasing x: it scans x1 - 1 down to x2 on
                    // the three rows, then checks x2 - 1.
                    x1--;
                    for(int i = x1; i >= x2; i--) {
                        col = GetPixelColAt(i, y1);
                        if(col == COL_WHITE) {
                            return new CPoint2(i, y1);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true;
                            return new CPoint2(i, y1);
                        }
                    }

                    int j = y1 + 1 ;
                    if(j < 127) {
                        for(int i = x1; i >= x2; i--) {
                            col = GetPixelColAt(i, j);
                            if(col == COL_WHITE) {
                                return new CPoint2(i, j);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true;
                                return new CPoint2(i, j);
                            }
                        }
                    }

                    j = y1 - 1 ;
                    if(j > 0) {
                        for(int i = x1; i >= x2; i--) {
                            col = GetPixelColAt(i, j);
                            if(col == COL_WHITE) {
                                return new CPoint2(i, j);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true;
                                return new CPoint2(i, j);
                            }
                        }
                    }

                    if(x2-1 >= 0) {
                        col = GetPixelColAt(x2-1, y1);
                        if(col == COL_WHITE) {
                            return new CPoint2(x2-1, y1);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true ;
                            return new CPoint2(x2-1, y1);
                        }
                    }
                }
            }
            else if(y1 != y2) {
                // We are going UP or DOWN
                if(y1 < y2) {
                    // UP
                    y1++;
                    // The same four-step search along a column: column x1 first, then columns x1 +
                    // 1 and x1 - 1 when they are not border columns, then the pixel one past y2.
                    for(int i = y1; i <= y2; i++) {
                        col = GetPixelColAt(x1, i);
                        if(col == COL_WHITE) {
                            return new CPoint2(x1, i);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true ;
                            return new CPoint2(x1, i);
                        }
                    }

                    int j = x1 + 1 ;
                    if(j < 127) {
                        for(int i = y1; i <= y2; i++) {
                            col = GetPixelColAt(j, i);
                            if(col == COL_WHITE) {
                                return new CPoint2(j, i);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true;
                                return new CPoint2(j, i);
                            }
                        }
                    }

                    j = x1 - 1;
                    if(j > 0) {
                        for(int i = y1; i <= y2; i++) {
                            col = GetPixelColAt(j, i);
                            if(col == COL_WHITE) {
                                return new CPoint2(j, i);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true;
                                return new CPoint2(j, i);
                            }
                        }
                    }

                    if(y2+1 < m_FaceTextSize) {
                        col = GetPixelColAt(x1, y2+1);
                        if(col == COL_WHITE) {
                            return new CPoint2(x1, y2+1);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true ;
                            return new CPoint2(x1, y2+1);
                        }
                    }
                }
                else { 
                    // Mirror for decreasing y, ending with the pixel at y2 - 1.
                    y1--;
                    for(int i = y1; i >= y2; i--) {
                        col = GetPixelColAt(x1, i);
                        if(col == COL_WHITE) {
                            return new CPoint2(x1, i);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true;
                            return new CPoint2(x1, i);
                        }
                    }

                    int j = x1+1 ;
                    if(j < 127) {
                        for(int i = y1; i >= y2; i--) {
                            col = GetPixelColAt(j, i);
                            if(col == COL_WHITE) {
                                return new CPoint2(j, i);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true;
                                return new CPoint2(j, i);
                            }
                        }
                    }

                    j = x1-1;
                    if(j > 0) {
                        for(int i = y1; i >= y2; i--) {
                            col = GetPixelColAt(j, i);
                            if(col == COL_WHITE) {
                                return new CPoint2(j, i);
                            }
                            if(col == COL_LINEDRAW) {
                                // We got one!
                                dead = true;
                                return new CPoint2(j, i);
                            }
                        }
                    }

                    if(y2-1 >= 0) {
                        col = GetPixelColAt(x1, y2-1);
                        if(col == COL_WHITE) {
                            return new CPoint2(x1, y2-1);
                        }
                        if(col == COL_LINEDRAW) {
                            // We got one!
                            dead = true;
                            return new CPoint2(x1, y2-1);
                        }
                    }
                }
            }
            // None of the scanned positions held white or line-draw, and dead is still false.
            return new CPoint2(-1,-1) ;
        }

        /// <summary>
        /// Copies the pixel buffer and the slide, rotation and face-id state from another face,
        /// then uploads. The enemy point and the last slide distance stay as they were.
        /// </summary>
        public void CopyFace(CCubixxFace ptr_src) {
            Array.Copy(ptr_src.m_TextureData, m_TextureData, m_DataCount);
            m_SlideDir = ptr_src.m_SlideDir ;
            m_SlideExtra = ptr_src.m_SlideExtra ;
            m_SlideVel = ptr_src.m_SlideVel ;
            m_RotationPhase = ptr_src.m_RotationPhase ;
            m_FaceID = ptr_src.m_FaceID ;
            m_FaceTexture.SetPixels(0,m_TextureData);
        }

        /// <summary>
        /// Returns the same stored point as GetECPoint. NukeArea uses it as the flood-fill seed, so
        /// it decides which region survives.
        /// </summary>
        public CPoint2 FindAliveZone() {
            return this.m_EnemyCubixxPos ;
        }

        /// <summary>
        /// Depth-first fill through 4-connected COL_BLACK pixels starting at p1, which is
        /// recoloured whatever its own colour. Neighbour indices are not bounds-checked, so the
        /// fill relies on an unbroken non-black border around any black it can reach. fill_col must
        /// differ from COL_BLACK, or filled pixels would keep being pushed and the loop would not
        /// end.
        /// </summary>
        public void FastFloodFill(CPoint2 p1, uint fill_col) {
            m_FillStack.Clear();
            int start = (p1.Y * m_FaceTextSize) + p1.X ;
            m_FillStack.Push(start);

            while(m_FillStack.Count > 0) {
                // A pixel can be pushed more than once before it is popped. A repeated pop just
                // writes the same colour again. Filled pixels are no longer black and are not
                // pushed again, so the stack drains.
                int node = m_FillStack.Pop() ;
                m_TextureData[node] = fill_col ;
                if(m_TextureData[node+1] == COL_BLACK) {
                    m_FillStack.Push(node+1);
                }
                if(m_TextureData[node-m_FaceTextSize] == COL_BLACK) {
                    m_FillStack.Push(node-m_FaceTextSize);
                }
                if(m_TextureData[node-1] == COL_BLACK) {
                    m_FillStack.Push(node-1);
                }
                if(m_TextureData[node+m_FaceTextSize] == COL_BLACK) {
                    m_FillStack.Push(node+m_FaceTextSize);
                }
            }
           }

        /// <summary>
        /// Removes white pixels inside the border that are not on a through path, then thins white
        /// blocks two pixels wide. It uploads once at the end.
        /// </summary>
        public void CleanUpPaths() {
            uint col, a, c, d, f, n ;

            for(int y = 1; y < 127; y++) {
                for(int x = 1; x < 127; x++) {
                    col = GetPixelColAt(x,y);
                    if(col == COL_WHITE) {
                        n = 0 ;
                        a = GetPixelColAt(x-1,y);
                        c = GetPixelColAt(x+1,y);
                        d = GetPixelColAt(x,y-1);
                        f = GetPixelColAt(x,y+1);
                        // A white pixel with dead pixels on both horizontal sides, or on both
                        // vertical sides, becomes dead. This does not skip the dead-end count
                        // below, so both tests can apply to the same pixel.
                        if((a == COL_DEAD && c == COL_DEAD) || (d == COL_DEAD && f == COL_DEAD)) {
                            SetPixelColAt(x,y,COL_DEAD);
                        }
                        if(a == COL_WHITE) { n++; }
                        if(c == COL_WHITE) { n++; }
                        if(d == COL_WHITE) { n++; }
                        if(f == COL_WHITE) { n++; }
                        // A white pixel with at most one white 4-neighbour is a dead end and is
                        // removed. The scan then steps back so that neighbours which may now be
                        // dead ends get checked again. For example, removing (10,20) resumes at
                        // (9,19), so (10,19) and then all of row 20 are scanned again.
                        if(n <= 1) {
                            SetPixelColAt(x,y,COL_DEAD);
                            x = Math.Max(1, x - 2);
                            y = Math.Max(1, y - 1);
                        }
                    }
                }
            }

            // Second pass: wherever a 2x2 block is all white, each of its four pixels with two or
            // fewer white 4-neighbours becomes dead. The checks run in order, so a pixel removed
            // first lowers the counts for the ones after it.
            for(int y = 1; y < 127; y++) {
                for(int x = 1; x < 127; x++) {
                    if(GetPixelColAt(x,y) == COL_WHITE &&
                       GetPixelColAt(x+1,y) == COL_WHITE &&
                       GetPixelColAt(x,y+1) == COL_WHITE &&
                       GetPixelColAt(x+1,y+1) == COL_WHITE) {
                        if(GetNeighbourCount(x,y) <= 2) {
                            SetPixelColAt(x,y,COL_DEAD);
                        }
                        if(GetNeighbourCount(x+1,y) <= 2) {
                            SetPixelColAt(x+1,y,COL_DEAD);
                        }
                        if(GetNeighbourCount(x,y+1) <= 2) {
                            SetPixelColAt(x,y+1,COL_DEAD);
                        }
                        if(GetNeighbourCount(x+1,y+1) <= 2) {
                            SetPixelColAt(x+1,y+1,COL_DEAD);
                        }
                    }
                }
            }
            m_FaceTexture.SetPixels(0,m_TextureData);
        }

        /// <summary>
        /// Counts white pixels among the four direct neighbours. Positions past 127 are clamped
        /// back onto 127 by GetPixelColAt.
        /// </summary>
        private int GetNeighbourCount(int x, int y) {
            int n = 0 ;
            if(GetPixelColAt(x+1,y) == COL_WHITE) { n++ ; }
            if(GetPixelColAt(x-1,y) == COL_WHITE) { n++ ; }
            if(GetPixelColAt(x,y+1) == COL_WHITE) { n++ ; }
            if(GetPixelColAt(x,y-1) == COL_WHITE) { n++ ; }
            return n ;
        }

        /// <summary>
        /// Looks for black in the ring just inside the border: rows 1 and 126 and columns 1 and
        /// 126, at positions 1..125. Each side stops checking once it finds black. A slide starts
        /// or resumes only when none of the four sides has any black.
        /// </summary>
        public void IslandTest() {
            bool top, bottom, left, right ;
            top = bottom = left = right = true ;
            for(int i = 1; i < 126; i++) {
                if(top == true) {
                    if(GetPixelColAt(i, 1) == COL_BLACK) { top = false; } 
                }
                if(bottom == true) {
                    if(GetPixelColAt(i, 126) == COL_BLACK) { bottom = false; } 
                }
                if(left == true) {
                    if(GetPixelColAt(1, i) == COL_BLACK) { left = false; } 
                }
                if(right == true) {
                    if(GetPixelColAt(126, i) == COL_BLACK) { right = false; } 
                }
            }

            if(top == true && bottom == true && left == true && right == true) {
                // Check if we are going to hang?
                if(m_SlideDir == e_Slide_Dir.e_SD_None) {
                    // A new slide takes the first held direction among left, right and up, as
                    // reported by CControlInput, and uses down otherwise. It starts from rest.
                    if(CControlInput.IsDirectionDown(e_direction.e_DLeft)) {
                        m_SlideDir = e_Slide_Dir.e_SD_Left;
                    }
                    else if(CControlInput.IsDirectionDown(e_direction.e_DRight)) {
                        m_SlideDir = e_Slide_Dir.e_SD_Right;
                    }
                    else if(CControlInput.IsDirectionDown(e_direction.e_DUp)) {
                        m_SlideDir = e_Slide_Dir.e_SD_Up;
                    }
                    else {
                        m_SlideDir = e_Slide_Dir.e_SD_Down;
                    }
                    m_SlideExtra = 0.0f ;
                    m_SlideVel = 0.0f ;
                }
                else if(m_SlideDir == e_Slide_Dir.e_SD_LeftEnd) {
                    m_SlideDir = e_Slide_Dir.e_SD_Left ;
                }
                else if(m_SlideDir == e_Slide_Dir.e_SD_RightEnd) {
                    m_SlideDir = e_Slide_Dir.e_SD_Right ;
                }
                else if(m_SlideDir == e_Slide_Dir.e_SD_UpEnd) {
                    m_SlideDir = e_Slide_Dir.e_SD_Up ;
                }
                else if(m_SlideDir == e_Slide_Dir.e_SD_DownEnd) {
                    m_SlideDir = e_Slide_Dir.e_SD_Down ;
                }
            }
        }

        /// <summary>
        /// Decides whether the line-draw pixels in rows and columns 1..125 are enough to cut off an
        /// area. More than three always are. With one to three, each pixel's line-draw 8-neighbours
        /// are counted, and the answer is true when any count differs from the first pixel's.
        /// Examples: three in a straight row give 1, 2, 1 and pass; an L of three gives 2, 2, 2 and
        /// fails; two adjacent give 1, 1 and fail; none gives false.
        /// </summary>
        private bool TestValidArea() {
            uint col, n = 0 ;
            CPoint2[] pos = new CPoint2[4];
            for(int y = 1; y < 126; y++) {
                for(int x = 1; x < 126; x++) {
                    col = GetPixelColAt(x,y);
                    if(col == COL_LINEDRAW) {
                        pos[n] = new CPoint2(x,y);
                        // The fourth pixel found is stored in the last slot of pos and returns at
                        // once, so pos never needs a fifth entry.
                        if(++n > 3) {
                            return true ;
                        }
                    }
                }
            }
            int[] n2 = { 0, 0, 0, 0 };
            for(int i = 0; i < n; i++) {
                n2[i] = 0;
                if(GetPixelColAt(pos[i].X-1,pos[i].Y-1) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X,pos[i].Y-1) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X+1,pos[i].Y-1) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X-1,pos[i].Y+1) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X,pos[i].Y+1) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X+1,pos[i].Y+1) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X-1,pos[i].Y) == COL_LINEDRAW) { n2[i] += 1; }
                if(GetPixelColAt(pos[i].X+1,pos[i].Y) == COL_LINEDRAW) { n2[i] += 1; }
            }
            // Check case of just one pix
            if(n == 1 && n2[0] == 1) { return true; }
            // Determine valid area
            bool go = false ;
            for(int i = 1; i < n; i++) {
                if(n2[0] != n2[i]) { go = true ; }
            }
            return go ;
        }

        /// <summary>
        /// Repaints the whole white border, then turns dead pixels white wherever they touch black.
        /// This gives the surviving black area a white edge again.
        /// </summary>
        private void ReplacePaths() {
            // Index i covers row 0 while pos1 walks row 127, and pos3 and pos4 step down columns 0
            // and 127 by one row each pass.
            int pos1 = m_FaceTextSize * (m_FaceTextSize-1) ;
            int pos3 = 0 ;
            int pos4 = 127 ;
            for(int i = 0; i < m_FaceTextSize; i++) {
                m_TextureData[i] = COL_WHITE ;
                m_TextureData[pos1++] = COL_WHITE ;
                m_TextureData[pos3] = COL_WHITE ;
                m_TextureData[pos4] = COL_WHITE ;
                pos3 += m_FaceTextSize ;
                pos4 += m_FaceTextSize ;
            }
            uint col1, col2 ;
            for(int i = 1; i < m_FaceTextSize-1; i++) {
                for(int j = 1; j < m_FaceTextSize-1; j++) {
                    
                    // The offsets are right, below, above-right and below-right. Each pair is
                    // tested from either end (black next to dead, or dead next to black), so
                    // between them they cover all eight neighbours of a pixel.
                    CPoint2[] p = new CPoint2[4];
                    p[0] = new CPoint2(1, 0);
                    p[1] = new CPoint2(0, 1);
                    p[2] = new CPoint2(1,-1);
                    p[3] = new CPoint2(1, 1);
                    

                    int pos = (i*m_FaceTextSize)+j ;
                    int next_pos ;
                    // col1 is read only once, so after the pixel at pos turns white, the remaining
                    // offsets still compare against its old dead colour.
                    col1 = m_TextureData[pos];
                    for(int k = 0 ; k < 4 ; k++) {
                        next_pos = ((i + p[k].Y)*m_FaceTextSize)+(j + p[k].X);
                        col2 = m_TextureData[next_pos];
                        if(col1 == COL_BLACK && col2 == COL_DEAD) {
                            m_TextureData[next_pos] = COL_WHITE ;
                        }
                        else if(col1 == COL_DEAD && col2 == COL_BLACK) {
                            m_TextureData[pos] = COL_WHITE ;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when TestValidArea passes, otherwise it changes nothing and returns 0. It
        /// keeps the black region joined to FindAliveZone's point and makes every other black pixel
        /// dead. It returns how many black pixels became dead.
        /// </summary>
        public int NukeArea() {
            if(TestValidArea()) {
                CPoint2 start_pt = FindAliveZone();
                // The reachable region is marked COL_NUKED for now, so the pass below can tell it
                // apart from unreachable black.
                FastFloodFill( start_pt, COL_NUKED);
                uint col ;

                int count = 0 ;
                int total = (int)m_DataCount ;
                // Reached pixels go back to black. Unreached black becomes dead and is counted.
                // White and line-draw also become dead, so every old path and the drawn line
                // disappear; dead pixels and any other colour stay as they are.
                for(int i = 0; i < total; i++) {
                    col = m_TextureData[i] ;
                    if(col == COL_NUKED) {
                        m_TextureData[i] = COL_BLACK;
                    }
                    else {
                        if(col == COL_BLACK) {
                            m_TextureData[i] = COL_DEAD ;
                            count++ ;
                        }
                        else if(col == COL_WHITE || col == COL_LINEDRAW) {
                            m_TextureData[i] = COL_DEAD ;
                        }
                    }
                }
                // ReplacePaths must follow that pass because it works from the new black and dead
                // split. IslandTest then checks for black left next to the border, and the single
                // upload shows the final state.
                ReplacePaths();
                IslandTest();
                m_FaceTexture.SetPixels(0, m_TextureData);
                return count ;
            }
            return 0 ;
        }

        /// <summary>
        /// Only the four moving states accelerate, while None and the End states leave speed and
        /// distance frozen. At most one pixel moves per call. Example with frame_time 0.1: speed
        /// goes 2, 4, 6 and distance 0.2, 0.6, 1.2, so the third call slides one pixel and keeps
        /// 0.2.
        /// </summary>
        public void Update(float frame_time) {
            if(m_SlideDir == e_Slide_Dir.e_SD_Up || m_SlideDir == e_Slide_Dir.e_SD_Down ||
               m_SlideDir == e_Slide_Dir.e_SD_Left || m_SlideDir == e_Slide_Dir.e_SD_Right) {
                m_SlideVel += frame_time * m_SlideAccel ;
                m_SlideExtra += m_SlideVel * frame_time ;
                if(m_SlideExtra > 1.0f) {
                    m_SlideExtra-- ;
                    SlideFace(1);
                }
            }
        }

        /// <summary>
        /// Maps the slide direction onto the pixel grid, then shifts the interior by one step that
        /// way. When white already sits in the row or column next to that edge, the stored state
        /// becomes an End state and the edge is trimmed.
        /// </summary>
        private void SlideFace(int dist) {
            if(dist > 0) {
                e_Slide_Dir slide_dir = m_SlideDir ;

                // For rotation we convert the slide location
                if(m_FaceID == e_Face.e_FTop) {
                    if(m_RotationPhase == e_Rot_Phase.e_RP_Right || 
                       m_RotationPhase == e_Rot_Phase.e_RP_Left) {
                        if(slide_dir == e_Slide_Dir.e_SD_Left || 
                           slide_dir == e_Slide_Dir.e_SD_LeftEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Right ;
                        }
                        else if(slide_dir == e_Slide_Dir.e_SD_Right || 
                                slide_dir == e_Slide_Dir.e_SD_RightEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Left ;
                        }   
                    }
                    else {
                        if(slide_dir == e_Slide_Dir.e_SD_Up || 
                            slide_dir == e_Slide_Dir.e_SD_UpEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Down ;
                        }
                        else if(slide_dir == e_Slide_Dir.e_SD_Down || 
                                slide_dir == e_Slide_Dir.e_SD_DownEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Up ;
                        }   
                    }
                }
                else if(m_FaceID == e_Face.e_FBack) {
                    if(m_RotationPhase == e_Rot_Phase.e_RP_Right || 
                       m_RotationPhase == e_Rot_Phase.e_RP_Left) {
                        if(slide_dir == e_Slide_Dir.e_SD_Up || 
                           slide_dir == e_Slide_Dir.e_SD_UpEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Down ;
                        }
                        else if(slide_dir == e_Slide_Dir.e_SD_Down || 
                                slide_dir == e_Slide_Dir.e_SD_DownEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Up ;
                        }   
                    }
                    else {
                        if(slide_dir == e_Slide_Dir.e_SD_Right || 
                            slide_dir == e_Slide_Dir.e_SD_RightEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Left ;
                        }
                        else if(slide_dir == e_Slide_Dir.e_SD_Left || 
                                slide_dir == e_Slide_Dir.e_SD_LeftEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Right ;
                        }   
                    }
                }
                else if(m_FaceID == e_Face.e_FRight) {
                    if(m_RotationPhase == e_Rot_Phase.e_RP_Right || 
                       m_RotationPhase == e_Rot_Phase.e_RP_Left) {
                        if(slide_dir == e_Slide_Dir.e_SD_Up || 
                           slide_dir == e_Slide_Dir.e_SD_UpEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Down ;
                        }
                        else if(slide_dir == e_Slide_Dir.e_SD_Down || 
                                slide_dir == e_Slide_Dir.e_SD_DownEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Up ;
                        }   
                    }
                    else {
                        if(slide_dir == e_Slide_Dir.e_SD_Right || 
                            slide_dir == e_Slide_Dir.e_SD_RightEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Left ;
                        }
                        else if(slide_dir == e_Slide_Dir.e_SD_Left || 
                                slide_dir == e_Slide_Dir.e_SD_LeftEnd) {
                            slide_dir = e_Slide_Dir.e_SD_Right ;
                        }   
                    }
                }

                // Second mapping by rotation phase. Right turns the direction a quarter
                // anticlockwise (up to left, left to down), down reverses it, and left turns it
                // clockwise. Any other phase, such as up, leaves it as it is.
                if(m_RotationPhase == e_Rot_Phase.e_RP_Right) {
                    switch(slide_dir) {
                        case e_Slide_Dir.e_SD_Up:
                        case e_Slide_Dir.e_SD_UpEnd:
                            slide_dir = e_Slide_Dir.e_SD_Left;
                            break ;
                        case e_Slide_Dir.e_SD_Down:
                        case e_Slide_Dir.e_SD_DownEnd:
                            slide_dir = e_Slide_Dir.e_SD_Right;
                            break ;
                        case e_Slide_Dir.e_SD_Left:
                        case e_Slide_Dir.e_SD_LeftEnd:
                            slide_dir = e_Slide_Dir.e_SD_Down;
                            break ;
                        case e_Slide_Dir.e_SD_Right:
                        case e_Slide_Dir.e_SD_RightEnd:
                            slide_dir = e_Slide_Dir.e_SD_Up;
                            break ;
                    }
                }
                else if(m_RotationPhase == e_Rot_Phase.e_RP_Down) {
                    switch(slide_dir) {
                        case e_Slide_Dir.e_SD_Up:
                        case e_Slide_Dir.e_SD_UpEnd:
                            slide_dir = e_Slide_Dir.e_SD_Down;
                            break ;
                        case e_Slide_Dir.e_SD_Down:
                        case e_Slide_Dir.e_SD_DownEnd:
                            slide_dir = e_Slide_Dir.e_SD_Up;
                            break ;
                        case e_Slide_Dir.e_SD_Left:
                        case e_Slide_Dir.e_SD_LeftEnd:
                            slide_dir = e_Slide_Dir.e_SD_Right;
                            break ;
                        case e_Slide_Dir.e_SD_Right:
                        case e_Slide_Dir.e_SD_RightEnd:
                            slide_dir = e_Slide_Dir.e_SD_Left;
                            break ;
                    }
                }
                else if(m_RotationPhase == e_Rot_Phase.e_RP_Left) {
                    switch(slide_dir) {
                        case e_Slide_Dir.e_SD_Up:
                        case e_Slide_Dir.e_SD_UpEnd:
                            slide_dir = e_Slide_Dir.e_SD_Right;
                            break ;
                        case e_Slide_Dir.e_SD_Down:
                        case e_Slide_Dir.e_SD_DownEnd:
                            slide_dir = e_Slide_Dir.e_SD_Left;
                            break ;
                        case e_Slide_Dir.e_SD_Left:
                        case e_Slide_Dir.e_SD_LeftEnd:
                            slide_dir = e_Slide_Dir.e_SD_Up;
                            break ;
                        case e_Slide_Dir.e_SD_Right:
                        case e_Slide_Dir.e_SD_RightEnd:
                            slide_dir = e_Slide_Dir.e_SD_Down;
                            break ;
                    }
                }

                bool set_end = false ;
                switch(slide_dir) {
                    case e_Slide_Dir.e_SD_Up:
                        // For up: if any row i from 1 to dist already holds white in columns
                        // 1..126, dist is cut to i and the stored state becomes UpEnd. This step
                        // still shifts.
                        for(int i = 1; i <= dist; i++) {
                            for(int x = 1; x < 127; x++) {
                                if(GetPixelColAt(x, i) == COL_WHITE) {
                                    dist = i ;
                                    set_end = true ;
                                    m_SlideDir = e_Slide_Dir.e_SD_UpEnd;
                                    break ;
                                }
                            }
                            if(set_end) { break; }
                        }
                        m_LastSlideDist = dist ;
                        // Row 127 is made dead first, so the shift pulls dead pixels into row 126
                        // instead of border white. Rows 127 and 0 are painted white again
                        // afterwards.
                        for(int i = (127*m_FaceTextSize)+1; i < m_FaceTextSize*m_FaceTextSize-1; i++) {
                            m_TextureData[i] = COL_DEAD ;
                        }
                        // Moves every interior row up one: row r takes row r + 1 across columns
                        // 1..126. The loop variable named x is the row here, and y is the column.
                        for(int x = 1; x < 127; x++) { for(int y = 1; y < 127; y++) { SetPixelColAt(y,x, GetPixelColAt(y,x+1)); } }
                        for(int i = (127*m_FaceTextSize)+1; i < m_FaceTextSize*m_FaceTextSize-1; i++) {
                            m_TextureData[i] = COL_WHITE ;
                        }
                        for(int i = 1; i < 127; i++) { m_TextureData[i] = COL_WHITE ;}
                        break ;
                    case e_Slide_Dir.e_SD_Down:
                        // For down: checks row 126 first, then the rows above it up to dist rows
                        // in, for white.
                        for(int i = 1; i <= dist; i++) {
                            for(int x = 1; x < 127; x++) {
                                if(GetPixelColAt(x, (m_FaceTextSize-i-1)) == COL_WHITE) {
                                    dist = i ;
                                    set_end = true ;
                                    m_SlideDir = e_Slide_Dir.e_SD_DownEnd;
                                    break ;
                                }
                            }
                            if(set_end) { break; }
                        }
                        m_LastSlideDist = dist ;
                        // The top row, corners excluded, is set dead so the first row shifted down
                        // brings in dead pixels rather than the white border.
                        for(int i = 1; i < 127; i++) { m_TextureData[i] = COL_DEAD ;}
                        // Row x takes row x - 1 for x from 127 down to dist, within the interior
                        // columns. With dist 1, row 1 receives dead row 0 and row 127 receives row
                        // 126, just before the border is repainted.
                        for(int x = 127; x >= dist; x--) { for(int y = 1; y < 127; y++) { SetPixelColAt(y,x, GetPixelColAt(y,x-1)); } }
                        for(int i = (127*m_FaceTextSize)+1; i < m_FaceTextSize*m_FaceTextSize-1; i++) {
                            m_TextureData[i] = COL_WHITE ;
                        }
                        for(int i = 1; i < 127; i++) { m_TextureData[i] = COL_WHITE ;}
                        break ;
                    case e_Slide_Dir.e_SD_Right:
                        // For right: checks column 126 and columns further in, up to dist, for
                        // white.
                        for(int i = 1; i <= dist; i++) {
                            for(int x = 1; x < 127; x++) {
                                if(GetPixelColAt((m_FaceTextSize-i-1), x) == COL_WHITE) {
                                    dist = i ;
                                    set_end = true ;
                                    m_SlideDir = e_Slide_Dir.e_SD_RightEnd;
                                    break ;
                                }
                            }
                            if(set_end) { break ; }
                        }
                        m_LastSlideDist = dist ;
                        // Columns 0 and 127 are made dead, so the column shifted in at the left
                        // edge is dead rather than border white.
                        for(int x = 1; x < 127; x++) { SetPixelColAt(127,x, COL_DEAD) ; SetPixelColAt(0,x, COL_DEAD) ;}
                        for(int x = 1; x < 127; x++) {
                            // Column i takes column i - dist, working from 127 downward, so each
                            // source is read before it is overwritten. With dist 1, column 1
                            // receives dead column 0.
                            for(int i = 127; i>= dist; i--) {
                                SetPixelColAt(i,x, GetPixelColAt(i-dist,x));
                            }
                        }
                        // All four border edges, corners included, are repainted after the shift
                        // wrote over column 127.
                        for(int i = 0; i < m_FaceTextSize; i++) { 
                            SetPixelColAt(127,i, COL_WHITE) ; SetPixelColAt(0,i, COL_WHITE) ; 
                            SetPixelColAt(i,0, COL_WHITE) ; SetPixelColAt(i, 127, COL_WHITE) ; 
                        }
                        break ;
                    case e_Slide_Dir.e_SD_Left:
                        // For left: checks column 1 and columns further in, up to dist, for white.
                        for(int i = 1; i <= dist; i++) {
                            for(int x = 1; x < 127; x++) {
                                if(GetPixelColAt(i, x) == COL_WHITE) {
                                    dist = i ;
                                    set_end = true ;
                                    m_SlideDir = e_Slide_Dir.e_SD_LeftEnd;
                                    break ;
                                }
                            }
                            if(set_end) { break; }
                        }
                        m_LastSlideDist = dist ;
                        for(int x = 1; x < 127; x++) { SetPixelColAt(127,x, COL_DEAD) ; SetPixelColAt(0,x, COL_DEAD) ;}
                        for(int x = 1; x < 127; x++) {
                            // Column i takes column i + dist, working from 1 upward, so each read
                            // stays ahead of the writes. With dist 1, column 126 receives dead
                            // column 127.
                            for(int i = 1; i< (m_FaceTextSize - dist); i++) {
                                SetPixelColAt(i,x, GetPixelColAt(i+dist,x));
                            }
                        }
                        for(int i = 0; i < m_FaceTextSize; i++) { 
                            SetPixelColAt(127,i, COL_WHITE) ; SetPixelColAt(0,i, COL_WHITE) ; 
                            SetPixelColAt(i,0, COL_WHITE) ; SetPixelColAt(i, 127, COL_WHITE) ; 
                        }
                        break ;
                }
                // The edge is trimmed only when this step reached it, and the trim uses the mapped
                // direction, not the stored one.
                if(set_end) {
                    RemoveThickEdges(slide_dir);
                }
                m_FaceTexture.SetPixels(0,m_TextureData);
            }
        }

        /// <summary>
        /// For the edge named by dir, each white pixel in the row or column just inside the border
        /// (index 1 or 126) takes the colour of the next pixel inward, when that pixel is not
        /// white. A white path pressed against the border therefore does not leave a second white
        /// line beside it.
        /// </summary>
        private void RemoveThickEdges(e_Slide_Dir dir) {
            switch(dir) {
                case e_Slide_Dir.e_SD_Left:
                case e_Slide_Dir.e_SD_LeftEnd: {
                    for(int x = 1; x < 127; x++) {
                        if(GetPixelColAt(1,x) == COL_WHITE) {
                            uint u = GetPixelColAt(2,x) ;
                            if(u != COL_WHITE) {
                                SetPixelColAt(1, x, u);
                            }
                        }
                    }
                } break ;
                case e_Slide_Dir.e_SD_Right:
                case e_Slide_Dir.e_SD_RightEnd: {
                    for(int x = 1; x < 127; x++) {
                        if(GetPixelColAt((m_FaceTextSize - 2),x) == COL_WHITE) {
                            uint u = GetPixelColAt((m_FaceTextSize - 3),x) ;
                            if(u != COL_WHITE) {
                                SetPixelColAt(((m_FaceTextSize - 2)),x, u);
                            }
                        }
                    }
                } break ;
                case e_Slide_Dir.e_SD_Up:
                case e_Slide_Dir.e_SD_UpEnd: {
                    for(int x = 1; x < 127; x++) {
                        if(GetPixelColAt(x,1) == COL_WHITE) {
                            uint u = GetPixelColAt(x,2) ;
                            if(u != COL_WHITE) {
                                SetPixelColAt(x, 1, u);
                            }
                        }
                    }
                } break ;
                case e_Slide_Dir.e_SD_Down:
                case e_Slide_Dir.e_SD_DownEnd: {
                    for(int x = 1; x < 127; x++) {
                        if(GetPixelColAt(x,(m_FaceTextSize - 2)) == COL_WHITE) {
                            uint u = GetPixelColAt(x,(m_FaceTextSize -3)) ;
                            if(u != COL_WHITE) {
                                SetPixelColAt(x, m_FaceTextSize-2, u);
                            }
                        }
                    }
                } break ;
            }
        }

    }
}
