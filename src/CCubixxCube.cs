/*
 * Runs one cube level scene: six face surfaces, a player, six face-centre enemies, eighteen edge
 * enemies, a fuse enemy, the HUD, a lava ball, a scrolling background and four particle emitters.
 * Setup must run before Update or Render, because the faces, emitters and vertex buffer are
 * created only there. SetUpForLevel then resets the faces and sets per-level enemy counts and
 * speeds. Update either plays the level or, once the HUD reports completion, steps a transition
 * state machine that fades the cube, fires explosions, flashes white, then starts the next level
 * or ends the game. Render picks its passes from the same state, chiefly m_FaceAlpha and
 * m_LevelTransition.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

namespace Cubixx_Mobile {
    public class CCubixxCube {
        /// <summary>
        /// The enemy arrays are already sized by their field initializers, so these loops only fill
        /// the slots. Faces, emitters and the vertex buffer are left null here until Setup runs.
        /// </summary>
        public CCubixxCube() {
            for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                m_Enemy_Cubixx[i] = new CEnemyCubixx();
            }

            for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                m_Enemy_Edge[i] = new CEnemyEdge();
            }

            m_Enemy_Fuse = new CEnemyFuse();

            m_ScrollingBG = new CScrollingBG();
            m_LavaBall = new CLavaBall();
        }

        public void Render(GraphicsContext gfx)
        {
            // The emitter camera is a static shared by every emitter. It is set before any emitter
            // renders this frame, so the stars and explosions project with the cube camera.
            CParticleEmitter.m_Camera = m_CubeCamera;

            Matrix4 view_proj_mat = m_CubeCamera.GetCurrentMatrix();

            #region BG
            // The background and stars are drawn with no depth test, so anything drawn later
            // covers them whatever its depth.
            gfx.Disable(EnableMode.DepthTest);

            m_ScrollingBG.Render(gfx);

            // Render emitter
            gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);

            // Stars use additive blending (SrcAlpha, One), so overlapping specks brighten instead
            // of hiding each other.
            m_PtrStarEmitter.Render(gfx);
            #endregion

            #region Cube
            view_proj_mat = m_CubeCamera.GetCurrentMatrix();

            // Standard alpha blending is set for the cube passes, so m_FaceAlpha can fade the
            // faces out.
            gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
            // The current depth function is saved here, because the cube passes switch to Always
            // and must put it back for the passes that follow.
            DepthFunc prev_depth_func = gfx.GetDepthFunc();
            // All cube passes, the player and the enemies are skipped once m_FaceAlpha reaches 0.
            // It reaches 0 during the level transition and stays there in the end-game state.
            if(m_FaceAlpha > 0) {
                // Actually render cube
                // enable culling
                gfx.Enable(EnableMode.CullFace);
                // Culling is enabled with Ccw winding for the cube passes. The winding is switched
                // to Cw again once these passes are done.
                gfx.SetCullFace(CullFaceMode.Back, CullFaceDirection.Ccw);

                // Since we dont draw the background we need write to the z buffer and test!
                gfx.Enable(EnableMode.DepthTest);
                // With DepthFuncMode.Always and writes on, every cube fragment passes and
                // overwrites the depth buffer. The background left no useful depth to test
                // against.
                gfx.SetDepthFunc(DepthFuncMode.Always, true);

                #region Inside Cube Render
                CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_InsideCubeShader);
                CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_InsideCubeShader, ref view_proj_mat);
                // The inside-cube shader takes the lava ball's light colour, with its alpha
                // replaced by the cube fade, so the inner glow fades together with the faces.
                Vector4 light_col = m_LavaBall.GetLightCol();
                light_col.A = m_FaceAlpha;
                CShaderManager.SetInsideCubeShaderParams(light_col);

                gfx.SetVertexBuffer(0, m_VertexBuffer);
                // e_FNone is used as the face count, which is 6. Each face binds its own texture
                // and then draws only its own vertex slice.
                for (int i = 0; i < (int)e_Face.e_FNone; ++i) {
                    gfx.SetTexture(0, m_FaceData[i].GetTexture()); // Set up texture for that face
                    // The slice start is VertexCount / 6. With the mesh built by
                    // SetUpNewCube(1.0f, 4), that is 576 / 6 = 96, so face 2 starts at vertex 192.
                    // The literal 96 only matches a 4-segment mesh.
                    gfx.DrawArrays(DrawMode.Triangles, i * (int)(m_VertexBuffer.VertexCount / 6.0f), 96);
                }
                #endregion

                #region FadeOut
                // The saved depth function is restored before the white shell is drawn.
                gfx.SetDepthFunc(prev_depth_func);

                CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_WhiteFadeShader);

                // The cube geometry is scaled by 1% in the combined matrix, so the white fade
                // shell lies just outside the textured faces.
                Matrix4 mat = Matrix4.Scale(1.01f, 1.01f, 1.01f) * view_proj_mat;
                CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_WhiteFadeShader, ref mat);
                CShaderManager.SetWhiteFadeShaderAlpha(m_FaceAlpha);

                // A single call draws all 96 * 6 = 576 vertices for the shell, with no texture
                // switch between faces.
                gfx.DrawArrays(DrawMode.Triangles, 0, 96 * 6);
                #endregion
            }
            #endregion

            // The lava ball is drawn with blending and depth test off. The winding is switched to
            // Cw for it and for whatever follows.
            gfx.Disable(EnableMode.Blend);
            gfx.Disable(EnableMode.DepthTest);
            gfx.SetCullFace(CullFaceMode.Back, CullFaceDirection.Cw);

            // Draw Lava ball
            if (m_GameHUD.GetPercComplete() > 0.0f) {
                // The lava ball is only drawn once the HUD reports a completion percentage above
                // zero.
                m_LavaBall.Render(gfx);
            }

            gfx.Enable(EnableMode.DepthTest);
            gfx.Enable(EnableMode.Blend);

            #region FadeIn
            // This is the second face pass, drawn over the white shell using the fade shader. It
            // repeats the same per-face vertex slices as the inside pass.
            if (m_FaceAlpha > 0) {
                // Fade in is the same as fade out as we are just going to jump distance and check for that on a per face
                // basis
                gfx.SetDepthFunc(DepthFuncMode.Always, true);

                CShaderManager.SwitchShader(CShaderManager.e_Shaders.e_FadeShader);

                CShaderManager.SetShaderMatrix(CShaderManager.e_Shaders.e_FadeShader, ref view_proj_mat);
                CShaderManager.SetFadeShaderAlpha(m_FaceAlpha);

                // Render cube faces
                gfx.SetVertexBuffer(0, m_VertexBuffer);
                for (int i = 0; i < (int)e_Face.e_FNone; ++i) {
                    // On the player's current face, in e_MNewLine mode, the player's temp face
                    // texture is bound instead of the stored face. This shows the line being drawn
                    // before it is committed to m_FaceData.
                    if(m_Player.GetCurrentFace() == (e_Face)i && m_Player.GetPlayerMode() == CPlayerOnCube.e_mode.e_MNewLine) {
                        // If we have NewFace completed then render the FaceData + NewFace
                        gfx.SetTexture(0, m_Player.GetTempFace().GetTexture()); // Set up texture for that face
                    } else {
                        // Else just render the FaceData
                        gfx.SetTexture(0, m_FaceData[i].GetTexture()); // Set up texture for that face
                    }

                    // The vertex range is the same as in the inside-cube pass: face i starts at i
                    // * 96.
                    gfx.DrawArrays(DrawMode.Triangles, i * (int)(m_VertexBuffer.VertexCount / 6.0f), 96);
                }

                // Go back to depth before fade in!
                gfx.SetDepthFunc(prev_depth_func);
            #endregion

                // render the Player
                gfx.Disable(EnableMode.DepthTest);
                // The player needs the view-projection matrix before Render, because it draws with
                // whatever matrix was last passed in.
                m_Player.SetVPMat(ref view_proj_mat);
                m_Player.Render(gfx);

                // Render emitter
                gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);
                #region Enemies & Player Parts Render
                // The cube-enemy projection matrix is static, so it is set once here for all six
                // instances before any of them render.
                CEnemyCubixx.SetPVMatrix(m_CubeCamera.GetCurrentMatrix());
                for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                    // Every cube enemy is rendered, whichever face it is on. Each one's own Render
                    // decides what, if anything, it draws.
                    m_Enemy_Cubixx[i].Render(gfx);
                }

                for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                    m_Enemy_Edge[i].Render(gfx);
                }

                m_Enemy_Fuse.Render(gfx);

                // Player parts take the matrix as an argument rather than using the one stored by
                // SetVPMat.
                m_Player.RenderParts(gfx, view_proj_mat);
                #endregion
            }

            // Depth test stays off for the explosion particles and the HUD, so they are drawn over
            // the whole scene.
            gfx.Disable(EnableMode.DepthTest);
            gfx.Enable(EnableMode.Blend);

            // Level End particles
            if (m_LevelTransition) {
                // The three end-of-level emitters are drawn with additive blending for the whole
                // transition, including the end-game state. This still happens after the cube has
                // faded to nothing.
                gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One);

                m_PtrExplodeEmitter.Render(gfx);
                m_PtrSmallExplodeEmitter.Render(gfx);
                m_PtrExplodeSmokeEmitter.Render(gfx);
            }

            #region Hud
            // The HUD is drawn last with normal alpha blending, so it sits on top of everything.
            gfx.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
            m_GameHUD.Render(gfx);
            #endregion
        }

        public void Update(float frame_time)
        {
            // The flag is set by SetUpForLevel, so the new-stage sound plays once, on the first
            // Update after a level is set up. This happens even while paused.
            if (m_PlayNewStageFX) {
                CSoundEngine.PlaySample(m_SFX_NewStage, false);
                m_PlayNewStageFX = false;
            }

            // Start toggles pause. While paused only the background and the star emitter advance,
            // because those are updated after this branch.
            if (m_Paused) {
                // Resume
                if (CControlInput.IsButtonPressed(GamePadButtons.Start)) {
                    SetPaused(false);
                }
            } else {
                if (CControlInput.IsButtonPressed(GamePadButtons.Start)) {
                    // The rest of this frame's update still runs after pausing; the freeze starts
                    // on the next Update.
                    SetPaused(true);
                }

                #region Update
                // The transition branch takes over from the frame after the HUD reports
                // completion. Player input effects, scoring and collision tests are skipped; only
                // animations, parts and faces keep updating.
                if (m_LevelTransition) {
                    // The camera is updated first, so zoom targets set later in this frame take
                    // effect from the next frame.
                    m_CubeCamera.Update(frame_time);
                    // Update step to get the lines removed
                    m_GameHUD.Update(frame_time, CPlayerOnCube.e_mode.e_MOnLine, m_Player.GetCurrentFace(), 0.0f);

                    // The player was made inactive when the level completed, so this mainly keeps
                    // its animation running during the fade.
                    m_Player.Update(frame_time);
                    m_Player.UpdateParts(frame_time);

                    for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                        m_Enemy_Edge[i].UpdateParts(frame_time);
                    }

                    // Only the fuse's parts are updated, which freezes the fuse itself during the
                    // transition.
                    m_Enemy_Fuse.UpdateParts(frame_time);

                    for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                        m_Enemy_Cubixx[i].Update(frame_time);
                    }

                    // Update face data
                    for (int i = 0; i < (int)e_Face.e_FNone; ++i) {
                        m_FaceData[i].Update(frame_time);
                    }

                    // Fade cube away before camera transition
                    if(m_FaceAlpha > 0) {
                        // Fade cube
                        m_FaceAlpha = Math.Max(0.0f, m_FaceAlpha - (frame_time * 2.0f));

                        // If we are complete
                        if(m_FaceAlpha <= 0) {
                            // Fade out start the big particle effects
                            m_TransState = e_CC_TransState.e_CCTS_StartExplode;
                            // A timer of 0 makes the first small explosion fire on the very next
                            // Update. Each later wait is taken from m_NextExplodeTimer, which
                            // halves each time.
                            m_ExplodeTimer = 0;
                            m_NextExplodeTimer = 2.5f;
                            m_ExplodeCounter = 0;
                            // The lava ball's beat is stopped as the cube disappears, before the
                            // explosion sequence begins.
                            m_LavaBall.TurnOffBeat();
                        }
                    } else {
                        if (m_TransState == e_CC_TransState.e_CCTS_StartExplode) {
                            // explode_density sets how many small explosions fire before the large
                            // blast: 15.
                            int explode_density = 15;

                            m_ExplodeTimer -= frame_time;

                            // The intervals run 2.5, 1.25, 0.625 s and so on, summing to about 5 s
                            // over the 14 gaps. Only one explosion can fire per Update, so once
                            // the interval is shorter than a frame they fire once per frame.
                            if(m_ExplodeTimer < 0) {
                                m_ExplodeTimer = m_NextExplodeTimer;
                                m_NextExplodeTimer *= 0.5f;

                                // Timeline: the first small blast fires one frame after the fade
                                // ends and sets counter 1. The next fires 2.5 s later and sets
                                // counter 2, and so on, until counter 15 triggers the large blast.
                                ++m_ExplodeCounter;

                                // Make small explosions
                                // Reset pos
                                float rand_x = CUtility.RandRange(-0.5f, 0.5f);
                                float rand_y = CUtility.RandRange(-0.5f, 0.5f);
                                float rand_z = CUtility.RandRange(-0.5f, 0.5f);

                                // The small emitter has no positions set in Setup. Each blast gets
                                // a 0.1-wide box centred on a random point inside the ±0.5 cube
                                // around the origin.
                                m_PtrSmallExplodeEmitter.m_MinPos.X = rand_x - 0.05f;
                                m_PtrSmallExplodeEmitter.m_MinPos.Y = rand_y - 0.05f;
                                m_PtrSmallExplodeEmitter.m_MinPos.Z = rand_z - 0.05f;

                                m_PtrSmallExplodeEmitter.m_MaxPos.X = rand_x + 0.05f;
                                m_PtrSmallExplodeEmitter.m_MaxPos.Y = rand_y + 0.05f;
                                m_PtrSmallExplodeEmitter.m_MaxPos.Z = rand_z + 0.05f;

                                // FireOnce launches a single burst from the stopped emitter. The
                                // emitter stays stopped between blasts.
                                m_PtrSmallExplodeEmitter.FireOnce();

                                CSoundEngine.PlaySample(m_SFX_SmallExplode, false);
                            }

                            // This check runs every frame in StartExplode. The state changes
                            // inside it, so the large blast and its sound happen only once.
                            if(m_ExplodeCounter >= explode_density) {
                                m_TransState = e_CC_TransState.e_CCTS_FlashWhite;
                                // The large blast, the dying lava ball, a white full-screen
                                // overlay and the smoke all start on the same frame.
                                m_PtrExplodeEmitter.Start(20);
                                m_LavaBall.SetDying();
                                m_GameHUD.SetFullScreenOverlayColour(true);
                                m_GameHUD.SetUpFullScreenFade(1.0f, -0.5f);
                                m_PtrExplodeSmokeEmitter.Start(1);

                                CSoundEngine.PlaySample(m_SFX_Explode, false);
                            }
                        } else if (m_TransState == e_CC_TransState.e_CCTS_FlashWhite) {
                            // FlashWhite waits on the HUD fade value, not on a timer. Nothing else
                            // happens until the fade drops to 0.1 or below.
                            if (m_GameHUD.GetFullScreenFade() <= 0.1f) {
                                m_PtrExplodeSmokeEmitter.Stop();
                                // The camera target is pushed to 100 times its current position,
                                // along the same line from the origin. With damping set to 1000,
                                // the camera pulls away from the cube.
                                m_CubeCamera.SetDamp(1000);
                                m_CubeCamera.SetTargetPos(m_CubeCamera.GetCamPos() * 100);

                                // Start new cube scene if not final level
                                if(m_GameHUD.GetLevel() != (int)CGameHud.e_Levels.e_LNone - 1) {
                                    CSoundEngine.PlayMusic(CSoundEngine.e_SE_MusicTracks.e_SEMT_RandomGameTrack);
                                }

                                // ZoomOut is resolved on the next Update. Both of its paths leave
                                // that state at once, with no wait on the camera.
                                m_TransState = e_CC_TransState.e_CCTS_ZoomOut;
                            }
                        } else if (m_TransState == e_CC_TransState.e_CCTS_ZoomOut) {
                            // Start new level 
                            if(m_GameHUD.GetLevel() == (int)CGameHud.e_Levels.e_LNone - 1) {
                                // End of game fader
                                m_GameHUD.CompletedGame();
                                m_GameHUD.SetFullScreenOverlayColour(false);

                                // Turn off the fire
                                m_TransState = e_CC_TransState.e_CCTS_EndGame;

                                m_CubeCamera.SetDamp(16f); // Set cam speed back to normal
                                m_LavaBall.SetDying(false);
                            } else {
                                m_GameHUD.SetFullScreenOverlayColour(false);
                                // IncLevel's return value is used as the new level index.
                                // SetUpForLevel resets faces and enemies and clears
                                // m_LevelTransition, so the next Update is normal play.
                                SetUpForLevel(m_GameHUD.IncLevel());
                                // The camera is put back to the far start position used by Setup,
                                // then pulled in toward the new level.
                                m_CubeCamera.SetTargetPos(new Vector3(-2f, 0f, 2f));
                                m_CubeCamera.SetPos(new Vector3(10f, 50f, 100f));
                                m_CubeCamera.SetLookAt(new Vector3(0, 0, 0));
                                m_CubeCamera.SetTargetLookAt(new Vector3(0, 0, 0));
                                m_CubeCamera.SetDamp(16);
                                m_LavaBall.SetDying(false);

                                // The state is reset here; SetUpForLevel has already cleared
                                // m_LevelTransition.
                                m_TransState = e_CC_TransState.e_CCTS_NoTrans;
                            }
                        } else {
                            // nothing
                        }
                    }

                    // Update end of level particles
                    m_PtrExplodeEmitter.Update(frame_time, 0);
                    m_PtrSmallExplodeEmitter.Update(frame_time, 0);
                    m_PtrExplodeSmokeEmitter.Update(frame_time, 0);
                } else {
                    // Faces are updated before the player, so the player's slide query sees this
                    // frame's face state.
                    for (int i = 0; i < (int)e_Face.e_FNone; ++i) {
                        m_FaceData[i].Update(frame_time);
                    }

                    m_Player.Update(frame_time);
                    m_Player.UpdateParts(frame_time);
                    // The player drives the star field from both the star emitter and the
                    // scrolling background.
                    m_Player.UpdateStarField(m_PtrStarEmitter, m_ScrollingBG);

                    // The current face's slide direction and last slide distance are turned by the
                    // player into a world-space move vector. Objects on that face are shifted by
                    // this vector.
                    CCubixxFace cc_face = m_FaceData[(int)m_Player.GetCurrentFace()];
                    e_Slide_Dir sd = cc_face.GetSlideDir(true);
                    int last_move_dist = cc_face.GetLastSlideDist(true);
                    Vector3 move_vec = m_Player.SlideObject(sd, last_move_dist);

                    // Update camera
                    Vector3 pc = m_Player.GetPos();
                    pc.Normalize();
                    pc *= 4;
                    m_CubeCamera.SetTargetPos(pc);
                    m_CubeCamera.SetTargetUpVec(m_Player.GetUpVec());
                    m_CubeCamera.Update(frame_time);

                    // The camera position is a vector from the origin, so its component signs show
                    // which side of each face plane the camera is on.
                    Vector3 look_dir = m_CubeCamera.GetCamPos(); // return vector from origin to camera

                    // Get face visibility so we can mask out edges
                    #region Test vis just a bool per face
                    m_FaceVisible[0] = look_dir.Z > 0;
                    m_FaceVisible[2] = look_dir.Z < 0;

                    m_FaceVisible[1] = look_dir.X < 0;
                    m_FaceVisible[3] = look_dir.X > 0;

                    m_FaceVisible[5] = look_dir.Y > 0;
                    m_FaceVisible[4] = look_dir.Y < 0;
                    #endregion

                    // First move all adjacent objects
                    #region On Move do stuff start
                    float edge_dt = frame_time;
                    e_Face cf = m_Player.GetCurrentFace();
                    if (sd != e_Slide_Dir.e_SD_None) {
                        m_Enemy_Cubixx[(int)cf].Move(move_vec);

                        for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                            if (m_Enemy_Edge[i].GetCurrentFace() == cf) {
                                m_Enemy_Edge[i].Move(move_vec);
                            }
                        }

                        edge_dt = 0.0f;
                    }
                    #endregion

                    #region Update and Test collisions against player for enemies
                    // player_killed collects every kill source this frame: suicide, the current
                    // face's cube enemy, active edge enemies and the fuse. It is only acted on
                    // once, after all the tests.
                    bool player_killed = m_Player.DidSuicide();

                    // Only the cube enemy on the player's face is tested. It is tested before its
                    // Update, so the test uses last frame's position.
                    player_killed |= m_Enemy_Cubixx[(int)m_Player.GetCurrentFace()].TestKillPlayer(m_Player);

                    for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                        m_Enemy_Cubixx[i].Update(edge_dt);
                    }

                    bool player_nuked_area = m_Player.DidNukeArea();

                    for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                        if(m_Enemy_Edge[i].IsActive()) {
                            // Edge i is bound to face i % 6 in Setup and SetUpForLevel. For
                            // example, edge 13 takes face 1's visibility flag.
                            m_Enemy_Edge[i].SetVisible(m_FaceVisible[i % (int)e_Face.e_FNone]);

                            // Edge enemies can only be destroyed for score after a nuke or a slide
                            // direction in the Right..RightEnd range. This relies on the order of
                            // e_Slide_Dir.
                            if (player_nuked_area || sd >= e_Slide_Dir.e_SD_Right && sd <= e_Slide_Dir.e_SD_RightEnd) {
                                // Add score for making them dissapear off the screen
                                if (m_Enemy_Edge[i].TestDeath()) {
                                    // Each edge enemy whose TestDeath returns true adds 1000
                                    // points.
                                    m_GameHUD.AddScore(1000);
                                }
                            }
                            player_killed |= m_Enemy_Edge[i].TestKillPlayer(m_Player);
                            // An edge enemy is tested for a kill before it moves this frame.
                            m_Enemy_Edge[i].Update(edge_dt);
                        }
                    }

                    // While the player is invincible the fuse is frozen with a zero step and never
                    // tested for a kill. Its parts still animate with edge_dt.
                    if(m_Player.IsInvincible()) {
                        m_Enemy_Fuse.Update(0.0f);
                        m_Enemy_Fuse.UpdateParts(edge_dt);
                    } else {
                        m_Enemy_Fuse.Update(edge_dt);
                        player_killed |= m_Enemy_Fuse.TestKillPlayer(m_Player);
                    }

                    if(player_killed) {
                        // PlayerDied is called at most once per frame, however many sources killed
                        // the player.
                        m_GameHUD.PlayerDied();

                        // Stop all enemy sounds
                        CSoundEngine.StopAll3DSounds();
                    }
                    #endregion

                    if (player_nuked_area) {
                        // Area score is the nuked area / 100, truncated; an area of 4096 gives 40
                        // points.
                        m_GameHUD.AddAreaScore((int)(m_Player.GetNukeArea()/ 100.0f));
                        // The face's share is area / (128 * 128). For example, 4096 / 16384 = 0.25
                        // is added for the current face.
                        float perc_comp = m_GameHUD.AddPercCompleteForFace(cf, m_Player.GetNukeArea() / (float)(128 * 128));
                        // perc_perc is the face total as a fraction of the HUD target. For
                        // example, a returned 0.4 with a target of 0.8 gives 0.5, which sets both
                        // the heartbeat volume and the lava ball's level.
                        float perc_perc = perc_comp / m_GameHUD.GetPercTarget();
                        CSoundEngine.SetVolume(m_SFX_Heart, perc_perc);
                        m_LavaBall.SetPercComplete(perc_perc);
                    }

                    // The HUD is updated after scoring, so this frame's nuke and death results are
                    // already counted.
                    m_GameHUD.Update(frame_time, m_Player.GetPlayerMode(), cf, m_Player.GetMoveDist());

                    // End of game
                    if (m_GameHUD.IsGameOver()) {
                        // Stop player
                        m_Player.SetGameOver();

                        // Stop all music
                        CSoundEngine.StopMusic();

                        // Stop all enemy sounds
                        CSoundEngine.StopAll3DSounds();

                        // Nothing latches these stop calls. They run on every Update for as long
                        // as the HUD reports game over.
                        m_Player.StopPlayerParts();
                    }

                    if(m_GameHUD.IsLevelComplete()) {
                        // Setting the flag sends the next Update down the transition branch. The
                        // cube starts fading from its current m_FaceAlpha of 1.
                        m_LevelTransition = true;

                        m_Player.SetPlayerActive(false);

                        // Stop all music
                        CSoundEngine.StopMusic();

                        // Stop all enemy sounds
                        CSoundEngine.StopAll3DSounds();

                        // Make stars suddenly stop dead in their tracks!
                        m_PtrStarEmitter.m_MaxAccel.X = 0;
                        m_PtrStarEmitter.m_MaxAccel.Y = 0;
                        m_PtrStarEmitter.m_MaxAccel.Z = 0;
                        m_PtrStarEmitter.m_MinAccel.X = 0;
                        m_PtrStarEmitter.m_MinAccel.Y = 0;
                        m_PtrStarEmitter.m_MinAccel.Z = 0;

                        // Turn off all enemies
                        for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                            m_Enemy_Edge[i].SetActive(false);
                        }
                        for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                            m_Enemy_Cubixx[i].SetActive(false);
                        }
                    }
                }
                #endregion

                // The lava ball is updated on every unpaused frame, in both play and transition.
                m_LavaBall.Update(frame_time);

                // Update sounds
                Vector3 listener_pos = m_Player.GetPos();
                // The 3D sound listener follows the player, so enemy sounds are placed relative to
                // the player rather than the camera.
                CSoundEngine.SetListenerPos(listener_pos);
            }

            // The background and stars advance even while paused.
            m_ScrollingBG.Update(frame_time);

            m_PtrStarEmitter.Update(frame_time, 0);
        }

        public void Setup()
        {
            // Exactly six faces are created, one per cube side. The same array is shared with the
            // player and the enemies through the calls below.
            m_FaceData[0] = new CCubixxFace();
            m_FaceData[1] = new CCubixxFace();
            m_FaceData[2] = new CCubixxFace();
            m_FaceData[3] = new CCubixxFace();
            m_FaceData[4] = new CCubixxFace();
            m_FaceData[5] = new CCubixxFace();

            m_LevelTransition = false;

            // Setup back ground stars - random bright speck moving away from us
            m_PtrStarEmitter = new CParticleEmitter();
            m_PtrStarEmitter.SetUp(400);
            m_PtrStarEmitter.m_MinPos.X = -3;
            m_PtrStarEmitter.m_MinPos.Y = -3;
            m_PtrStarEmitter.m_MinPos.Z = -10;
            m_PtrStarEmitter.m_MaxPos.X = 3;
            m_PtrStarEmitter.m_MaxPos.Y = 3;
            m_PtrStarEmitter.m_MaxPos.Z = -10;

            m_PtrStarEmitter.m_MinVel.X = 0;
            m_PtrStarEmitter.m_MinVel.Y = 0;
            m_PtrStarEmitter.m_MinVel.Z = 5;
            m_PtrStarEmitter.m_MaxVel.X = 0;
            m_PtrStarEmitter.m_MaxVel.Y = 0;
            m_PtrStarEmitter.m_MaxVel.Z = 5;
            m_PtrStarEmitter.m_MaxAccel.X = 0;
            m_PtrStarEmitter.m_MaxAccel.Y = 0;
            m_PtrStarEmitter.m_MaxAccel.Z = 10;
            m_PtrStarEmitter.m_MinAccel.X = 0;
            m_PtrStarEmitter.m_MinAccel.Y = 0;
            m_PtrStarEmitter.m_MinAccel.Z = 10;

            // No rotation
            m_PtrStarEmitter.m_MaxRotTheta.X = 0;
            m_PtrStarEmitter.m_MinRotTheta.X = 0;
            m_PtrStarEmitter.m_MaxRotTheta.Y = 0;
            m_PtrStarEmitter.m_MinRotTheta.Y = 0;
            m_PtrStarEmitter.m_MaxRotTheta.Z = 0;
            m_PtrStarEmitter.m_MinRotTheta.Z = 0;
            m_PtrStarEmitter.m_MinRot.X = 0;
            m_PtrStarEmitter.m_MinRot.Y = 0;
            m_PtrStarEmitter.m_MinRot.Z = 0;
            m_PtrStarEmitter.m_MaxRot.X = 0;
            m_PtrStarEmitter.m_MaxRot.Y = 0;
            m_PtrStarEmitter.m_MaxRot.Z = 0;

            // Scale up!
            m_PtrStarEmitter.m_UniformScale = true;
            m_PtrStarEmitter.m_MinScale.X = 1;
            m_PtrStarEmitter.m_MaxScale.X = 1;
            m_PtrStarEmitter.m_MinScaleTheta.X = 0;
            m_PtrStarEmitter.m_MaxScaleTheta.X = 0;

            m_PtrStarEmitter.m_Alpha = 1;
            m_PtrStarEmitter.m_DAlpha = 0;
            m_PtrStarEmitter.m_Red = 1;
            m_PtrStarEmitter.m_DRed = 0;
            m_PtrStarEmitter.m_Green = 1;
            m_PtrStarEmitter.m_DGreen = 0;
            m_PtrStarEmitter.m_Blue = 1;
            m_PtrStarEmitter.m_DBlue = 0;

            m_PtrStarEmitter.m_CircularExplosion = false;

            // Launch at range going faster - just loop
            m_PtrStarEmitter.m_MinLaunchCount = 1;
            m_PtrStarEmitter.m_MaxLaunchCount = 1;
            m_PtrStarEmitter.m_MinLaunchTime = 1 / 30.0f;
            m_PtrStarEmitter.m_MaxLaunchTime = 1 / 30.0f;

            // Live life
            m_PtrStarEmitter.m_MinLife = 2;
            m_PtrStarEmitter.m_MaxLife = 2;

            // Setup and start!
            m_PtrStarEmitter.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_STARFIELD);
            m_PtrStarEmitter.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Star;
            // Stars skip depth writes and depth tests, matching Render, which draws them with
            // depth test off.
            m_PtrStarEmitter.m_RenderSeperate = true;
            m_PtrStarEmitter.m_ZWrites = false;
            m_PtrStarEmitter.m_ZTest = false;
            // Of the four emitters, only the star field is started here. The three explosion
            // emitters stay stopped until the level transition triggers them.
            m_PtrStarEmitter.Start();

            // Setup teaser blast emitter
            m_PtrExplodeEmitter = new CParticleEmitter();
            m_PtrExplodeEmitter.SetUp(400);
            m_PtrExplodeEmitter.m_MinPos.X = -0.5f;
            m_PtrExplodeEmitter.m_MinPos.Y = -0.5f;
            m_PtrExplodeEmitter.m_MinPos.Z = -0.5f;
            m_PtrExplodeEmitter.m_MaxPos.X = 0.5f;
            m_PtrExplodeEmitter.m_MaxPos.Y = 0.5f;
            m_PtrExplodeEmitter.m_MaxPos.Z = 0.5f;

            m_PtrExplodeEmitter.m_MinVel.X = 0;
            m_PtrExplodeEmitter.m_MinVel.Y = 0;
            m_PtrExplodeEmitter.m_MinVel.Z = 0;
            m_PtrExplodeEmitter.m_MaxVel.X = 0;
            m_PtrExplodeEmitter.m_MaxVel.Y = 0;
            m_PtrExplodeEmitter.m_MaxVel.Z = 0;
            m_PtrExplodeEmitter.m_MaxAccel.X = 0;
            m_PtrExplodeEmitter.m_MaxAccel.Y = 0;
            m_PtrExplodeEmitter.m_MaxAccel.Z = 0;
            m_PtrExplodeEmitter.m_MinAccel.X = 0;
            m_PtrExplodeEmitter.m_MinAccel.Y = 0;
            m_PtrExplodeEmitter.m_MinAccel.Z = 0;

            // No rotation
            m_PtrExplodeEmitter.m_MaxRotTheta.X = 0;
            m_PtrExplodeEmitter.m_MinRotTheta.X = 0;
            m_PtrExplodeEmitter.m_MaxRotTheta.Y = 0;
            m_PtrExplodeEmitter.m_MinRotTheta.Y = 0;
            m_PtrExplodeEmitter.m_MaxRotTheta.Z = 0;
            m_PtrExplodeEmitter.m_MinRotTheta.Z = 0;

            // Scale down!
            m_PtrExplodeEmitter.m_UniformScale = true;
            m_PtrExplodeEmitter.m_MinScale.X = 1.0f;
            m_PtrExplodeEmitter.m_MaxScale.X = 2.0f;
            m_PtrExplodeEmitter.m_MinScaleTheta.X = 2.0f;
            m_PtrExplodeEmitter.m_MaxScaleTheta.X = 5.0f;

            // Fade out!
            m_PtrExplodeEmitter.m_Alpha = 1;
            m_PtrExplodeEmitter.m_DAlpha = -1.0f;
            m_PtrExplodeEmitter.m_Red = 1;
            m_PtrExplodeEmitter.m_DRed = 0;
            m_PtrExplodeEmitter.m_Green = 0.6f;
            m_PtrExplodeEmitter.m_DGreen = 0;
            m_PtrExplodeEmitter.m_Blue = 0.4f;
            m_PtrExplodeEmitter.m_DBlue = 0;
            
            // Circular
            m_PtrExplodeEmitter.m_CircularExplosion = true;

            // Launch once over 1 sec
            m_PtrExplodeEmitter.m_MinLaunchCount = 5;
            m_PtrExplodeEmitter.m_MaxLaunchCount = 8;
            m_PtrExplodeEmitter.m_MinLaunchTime = 0.0001f;
            m_PtrExplodeEmitter.m_MaxLaunchTime = 0.0001f;

            // Live life
            m_PtrExplodeEmitter.m_MinLife = 2;
            m_PtrExplodeEmitter.m_MaxLife = 2;

            // Setup and start!
            m_PtrExplodeEmitter.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Smoke;
            m_PtrExplodeEmitter.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_SCALE_ARGB);
            m_PtrExplodeEmitter.m_RenderSeperate = false;
            m_PtrExplodeEmitter.m_ZWrites = false;
            m_PtrExplodeEmitter.m_ZTest = false;
            m_PtrExplodeEmitter.Stop();

            // Setup teaser blast emitter
            m_PtrSmallExplodeEmitter = new CParticleEmitter();
            m_PtrSmallExplodeEmitter.SetUp(200);
            m_PtrSmallExplodeEmitter.m_MinVel.X = 0;
            m_PtrSmallExplodeEmitter.m_MinVel.Y = 0;
            m_PtrSmallExplodeEmitter.m_MinVel.Z = 0;
            m_PtrSmallExplodeEmitter.m_MaxVel.X = 0;
            m_PtrSmallExplodeEmitter.m_MaxVel.Y = 0;
            m_PtrSmallExplodeEmitter.m_MaxVel.Z = 0;
            m_PtrSmallExplodeEmitter.m_MaxAccel.X = 0;
            m_PtrSmallExplodeEmitter.m_MaxAccel.Y = 0;
            m_PtrSmallExplodeEmitter.m_MaxAccel.Z = 0;
            m_PtrSmallExplodeEmitter.m_MinAccel.X = 0;
            m_PtrSmallExplodeEmitter.m_MinAccel.Y = 0;
            m_PtrSmallExplodeEmitter.m_MinAccel.Z = 0;

            // No rotation
            m_PtrSmallExplodeEmitter.m_MaxRotTheta.X = 0;
            m_PtrSmallExplodeEmitter.m_MinRotTheta.X = 0;
            m_PtrSmallExplodeEmitter.m_MaxRotTheta.Y = 0;
            m_PtrSmallExplodeEmitter.m_MinRotTheta.Y = 0;
            m_PtrSmallExplodeEmitter.m_MaxRotTheta.Z = 0;
            m_PtrSmallExplodeEmitter.m_MinRotTheta.Z = 0;

            // Scale down!
            m_PtrSmallExplodeEmitter.m_UniformScale = true;
            m_PtrSmallExplodeEmitter.m_MinScale.X = 1.0f;
            m_PtrSmallExplodeEmitter.m_MaxScale.X = 2.0f;
            m_PtrSmallExplodeEmitter.m_MinScaleTheta.X = 2.0f;
            m_PtrSmallExplodeEmitter.m_MaxScaleTheta.X = 5.0f;

            // Fade out!
            m_PtrSmallExplodeEmitter.m_Alpha = 1;
            m_PtrSmallExplodeEmitter.m_DAlpha = -1.0f;
            m_PtrSmallExplodeEmitter.m_Red = 1;
            m_PtrSmallExplodeEmitter.m_DRed = 0;
            m_PtrSmallExplodeEmitter.m_Green = 0.6f;
            m_PtrSmallExplodeEmitter.m_DGreen = 0;
            m_PtrSmallExplodeEmitter.m_Blue = 0.4f;
            m_PtrSmallExplodeEmitter.m_DBlue = 0;

            // Circular
            m_PtrSmallExplodeEmitter.m_CircularExplosion = true;

            // Launch once over 1 sec
            m_PtrSmallExplodeEmitter.m_MinLaunchCount = 10;
            m_PtrSmallExplodeEmitter.m_MaxLaunchCount = 20;
            m_PtrSmallExplodeEmitter.m_MinLaunchTime = 0.0001f;
            m_PtrSmallExplodeEmitter.m_MaxLaunchTime = 0.0001f;

            // Live life
            m_PtrSmallExplodeEmitter.m_MinLife = 2;
            m_PtrSmallExplodeEmitter.m_MaxLife = 2;

            // Setup and start!
            m_PtrSmallExplodeEmitter.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Smoke;
            m_PtrSmallExplodeEmitter.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_SCALE_ARGB);
            m_PtrSmallExplodeEmitter.m_RenderSeperate = false;
            m_PtrSmallExplodeEmitter.m_ZWrites = false;
            m_PtrSmallExplodeEmitter.m_ZTest = false;
            m_PtrSmallExplodeEmitter.Stop();

            // Setup lastest explode effect
            m_PtrExplodeSmokeEmitter = new CParticleEmitter();
            m_PtrExplodeSmokeEmitter.SetUp(400);
            m_PtrExplodeSmokeEmitter.m_MinPos.X = 0;
            m_PtrExplodeSmokeEmitter.m_MinPos.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MinPos.Z = 0;
            m_PtrExplodeSmokeEmitter.m_MaxPos.X = 0;
            m_PtrExplodeSmokeEmitter.m_MaxPos.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MaxPos.Z = 0;

            m_PtrExplodeSmokeEmitter.m_MinVel.X = -1.5f;
            m_PtrExplodeSmokeEmitter.m_MinVel.Y = -1.5f;
            m_PtrExplodeSmokeEmitter.m_MinVel.Z = -1.5f;
            m_PtrExplodeSmokeEmitter.m_MaxVel.X = 1.5f;
            m_PtrExplodeSmokeEmitter.m_MaxVel.Y = 1.5f;
            m_PtrExplodeSmokeEmitter.m_MaxVel.Z = 1.5f;
            m_PtrExplodeSmokeEmitter.m_MaxAccel.X = 0;
            m_PtrExplodeSmokeEmitter.m_MaxAccel.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MaxAccel.Z = 0;
            m_PtrExplodeSmokeEmitter.m_MinAccel.X = 0;
            m_PtrExplodeSmokeEmitter.m_MinAccel.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MinAccel.Z = 0;

            // No rotation
            m_PtrExplodeSmokeEmitter.m_MaxRotTheta.X = 0;
            m_PtrExplodeSmokeEmitter.m_MinRotTheta.X = 0;
            m_PtrExplodeSmokeEmitter.m_MaxRotTheta.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MinRotTheta.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MaxRotTheta.Z = 0;
            m_PtrExplodeSmokeEmitter.m_MinRotTheta.Z = 0;
            m_PtrExplodeSmokeEmitter.m_MinRot.X = 0;
            m_PtrExplodeSmokeEmitter.m_MinRot.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MinRot.Z = 0;
            m_PtrExplodeSmokeEmitter.m_MaxRot.X = 0;
            m_PtrExplodeSmokeEmitter.m_MaxRot.Y = 0;
            m_PtrExplodeSmokeEmitter.m_MaxRot.Z = 0;

            // Scale up!
            m_PtrExplodeSmokeEmitter.m_UniformScale = true;
            m_PtrExplodeSmokeEmitter.m_MinScale.X = 0.5f;
            m_PtrExplodeSmokeEmitter.m_MaxScale.X = 0.5f;
            m_PtrExplodeSmokeEmitter.m_MinScaleTheta.X = 1.0f;
            m_PtrExplodeSmokeEmitter.m_MaxScaleTheta.X = 1.0f;

            // Fade out!
            m_PtrExplodeSmokeEmitter.m_Alpha = 1;
            m_PtrExplodeSmokeEmitter.m_DAlpha = -0.6f;
            m_PtrExplodeSmokeEmitter.m_Red = 1;
            m_PtrExplodeSmokeEmitter.m_DRed = -0.1f;
            m_PtrExplodeSmokeEmitter.m_Green = 0.9f;
            m_PtrExplodeSmokeEmitter.m_DGreen = -0.4f;
            m_PtrExplodeSmokeEmitter.m_Blue = 0.8f;
            m_PtrExplodeSmokeEmitter.m_DBlue = -0.6f;

            // Circular
            m_PtrExplodeSmokeEmitter.m_CircularExplosion = true;

            // Blast forever
            m_PtrExplodeSmokeEmitter.m_MinLaunchCount = 400;
            m_PtrExplodeSmokeEmitter.m_MaxLaunchCount = 400;
            m_PtrExplodeSmokeEmitter.m_MinLaunchTime = 0;
            m_PtrExplodeSmokeEmitter.m_MaxLaunchTime = 0;

            // Live life
            m_PtrExplodeSmokeEmitter.m_MinLife = 5;
            m_PtrExplodeSmokeEmitter.m_MaxLife = 5;

            // Setup and start!
            m_PtrExplodeSmokeEmitter.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_SCALE_ARGB);
            m_PtrExplodeSmokeEmitter.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_GlowStar;
            m_PtrExplodeSmokeEmitter.Stop();

            // Setup cube - get number of vertices
            SetUpNewCube(1.0f, 4, out m_CubeVertCount, out m_Verts, out m_Textcoords);

            // Create Vertex Buffer and pass our data to it
            m_VertexBuffer = new VertexBuffer(m_CubeVertCount, VertexFormat.Float3, VertexFormat.Float2);
            m_VertexBuffer.SetVertices(1, m_Textcoords);
            m_VertexBuffer.SetVertices(0, m_Verts);

            // Move camera back to face completely first person
            Vector3 cube_offset = new Vector3(-2f, 0f, 2f);
            Vector3 cube_cam_pos = new Vector3(10f, 50f, 100f);

            m_CubeCamera.SetTargetPos(cube_offset);
            m_CubeCamera.SetPos(cube_cam_pos);

            // Setup player
            m_Player.Init(m_FaceData);

            // Setup enemies!
            for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                m_Enemy_Cubixx[i].SetUp((e_Face)i);
                m_Enemy_Cubixx[i].SetFacePointer(m_FaceData[i]);
                m_FaceVisible[i] = true;
            }

            for (int i = 0; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                // Eighteen edge enemies over six faces gives three per face, by i % 6.
                m_Enemy_Edge[i].SetFacePointer(m_FaceData[i % (int)e_Face.e_FNone]);
            }

            m_Enemy_Fuse.SetUp(e_Face.e_FFront);
            // The fuse works on the player's temp face, not a committed face, so it acts on the
            // line the player is still drawing.
            m_Enemy_Fuse.SetFacePointer(m_Player.GetTempFace());
            m_Enemy_Fuse.SetPlayerPtr(m_Player);
            m_Enemy_Fuse.SetTimers(1.0f, 1.0f);

            // Load Game Sound Effects
            m_SFX_Heart = CSoundEngine.LoadSoundEffect("/Application/Sound/Heartbeat.wav");
            m_SFX_Explode = CSoundEngine.LoadSoundEffect("/Application/Sound/LevelExplode.wav");
            m_SFX_NewStage = CSoundEngine.LoadSoundEffect("/Application/Sound/NewStage.wav");
            m_SFX_SmallExplode = CSoundEngine.LoadSoundEffect("/Application/Sound/SmallExplosion.wav");

            // Hook up sound effect
            m_LavaBall.SetSFX(m_SFX_Heart);

            m_PlayNewStageFX = false;

            // init cube
            m_FaceAlpha = 1;
            m_TransState = e_CC_TransState.e_CCTS_NoTrans;

            m_Paused = false;
        }

        public void SetUpForLevel(int level)
        {
            // Start heart at zero, we will bring it back up with the percentage complete
            CSoundEngine.SetVolume(m_SFX_Heart, 0);

            // bring cube back
            m_FaceAlpha = 1;
            // The player is reset first, because the camera placement below reads its new position
            // and up vector.
            m_Player.Reset();

            // Set up camera relative to origin of player
            m_CubeCamera.SetPos(m_Player.GetPos() * 10 * 100);
            m_CubeCamera.SetUpVec(m_Player.GetUpVec());
            m_CubeCamera.SetTargetPos(m_Player.GetPos() * 10 * 100);
            m_CubeCamera.SetTargetUpVec(m_Player.GetUpVec());
            m_CubeCamera.SetDamp(16);

            // Set up star emitter to pick up on the space defined by the face
            m_PtrStarEmitter.Start();

            #region Reset everything and over ride with level settings
            // Reset face data
            for (int i = 0; i < (int)e_Face.e_FNone; ++i) {
                // All six faces are reset, clearing the previous level's progress.
                m_FaceData[i].ResetFace();
            }

            // Final speed is the base 0.5 times the level scale. At level 7, for example, cube and
            // edge enemies move at 0.65 and the fuse at 0.75, with 8 edge enemies active.
            int total_edges = 0;
            float edge_mod = 0.5f;
            float fuse_mod = 0.5f;
            float cubixx_mod = 0.5f;

            float cubixx_scale, edge_scale, fuse_scale;

            // total_edges must not exceed m_EnemyEdgeCount (18), since it bounds the activation
            // loop. Level 0 has no edge enemies, and levels 19 and up all use the default row.
            switch(level) {
                case 0:
                    cubixx_scale = 1.0f;
                    edge_scale = 1.0f;
                    fuse_scale = 1.0f;

                    total_edges = 0;
                    break;
                case 1:
                    cubixx_scale = 1.0f;
                    edge_scale = 1.0f;
                    fuse_scale = 1.0f;

                    total_edges = 2;
                    break;
                case 2:
                    cubixx_scale = 1.0f;
                    edge_scale = 1.0f;
                    fuse_scale = 1.0f;

                    total_edges = 3;
                    break;
                case 3:
                    cubixx_scale = 1.0f;
                    edge_scale = 1.0f;
                    fuse_scale = 1.0f;

                    total_edges = 4;
                    break;
                case 4:
                    cubixx_scale = 1.0f;
                    edge_scale = 1.0f;
                    fuse_scale = 1.0f;

                    total_edges = 5;
                    break;
                case 5:
                    cubixx_scale = 1.1f;
                    edge_scale = 1.1f;
                    fuse_scale = 1.5f;

                    total_edges = 6;
                    break;
                case 6:
                    cubixx_scale = 1.2f;
                    edge_scale = 1.2f;
                    fuse_scale = 1.5f;

                    total_edges = 7;
                    break;
                case 7:
                    cubixx_scale = 1.3f;
                    edge_scale = 1.3f;
                    fuse_scale = 1.5f;

                    total_edges = 8;
                    break;
                case 8:
                    cubixx_scale = 1.4f;
                    edge_scale = 1.4f;
                    fuse_scale = 1.5f;

                    total_edges = 9;
                    break;
                case 9:
                    cubixx_scale = 1.5f;
                    edge_scale = 1.5f;
                    fuse_scale = 1.5f;

                    total_edges = 10;
                    break;
                case 10:
                    cubixx_scale = 1.6f;
                    edge_scale = 1.6f;
                    fuse_scale = 2.0f;

                    total_edges = 10;
                    break;
                case 11:
                    cubixx_scale = 1.7f;
                    edge_scale = 1.7f;
                    fuse_scale = 2.0f;

                    total_edges = 11;
                    break;
                case 12:
                    cubixx_scale = 1.8f;
                    edge_scale = 1.8f;
                    fuse_scale = 2.0f;

                    total_edges = 12;
                    break;
                case 13:
                    cubixx_scale = 1.9f;
                    edge_scale = 1.9f;
                    fuse_scale = 2.0f;

                    total_edges = 13;
                    break;
                case 14:
                    cubixx_scale = 2.0f;
                    edge_scale = 2.0f;
                    fuse_scale = 2.0f;

                    total_edges = 14;
                    break;
                case 15:
                    cubixx_scale = 2.1f;
                    edge_scale = 2.1f;
                    fuse_scale = 2.1f;

                    total_edges = 15;
                    break;
                case 16:
                    cubixx_scale = 2.2f;
                    edge_scale = 2.2f;
                    fuse_scale = 2.2f;

                    total_edges = 16;
                    break;
                case 17:
                    cubixx_scale = 2.3f;
                    edge_scale = 2.3f;
                    fuse_scale = 2.3f;

                    total_edges = 17;
                    break;
                case 18:
                    cubixx_scale = 2.4f;
                    edge_scale = 2.4f;
                    fuse_scale = 2.4f;

                    total_edges = 18;
                    break;
                default: // last level
                    cubixx_scale = 2.5f;
                    edge_scale = 2.5f;
                    fuse_scale = 2.5f;

                    total_edges = 18;
                    break;
            }

            // Eazy Peasey
            for (int i = 0; i < (int)e_EnemiesCount.m_EnemyCubixxCount; ++i) {
                m_Enemy_Cubixx[i].SetUp((e_Face)i);
                m_Enemy_Cubixx[i].SetVel(cubixx_mod * cubixx_scale);
            }

            // Edges 0 to total_edges - 1 are activated. For example, with 14 edges, edges 0–5 get
            // SetClockWise(true), edges 6–13 get false, and edges 12–13 also get the alternate
            // start position.
            for (int i = 0; i < total_edges; ++i) {
                m_Enemy_Edge[i].SetUp((e_Face)(i % (int)e_Face.e_FNone));
                m_Enemy_Edge[i].SetActive(true);
                m_Enemy_Edge[i].SetVel(edge_mod * edge_scale);

                // Set all either cw or ccw this only roates the path round - there are two directions so half will always go
                m_Enemy_Edge[i].SetClockWise(i < (int)e_EnemiesCount.m_EnemyCubixxCount);

                // Slip some opposite rotations in there :)
                if (i >= 2 * (int)e_EnemiesCount.m_EnemyCubixxCount) {
                    m_Enemy_Edge[i].SetAlternateStartPos();
                }
            }

            // The remaining edge enemies are still set up on their face but left inactive, so
            // Update skips them.
            for (int i = total_edges; i < (int)e_EnemiesCount.m_EnemyEdgeCount; ++i) {
                m_Enemy_Edge[i].SetUp((e_Face)(i % (int)e_Face.e_FNone));
                m_Enemy_Edge[i].SetActive(false);
            }

            m_Enemy_Fuse.SetVel(fuse_mod * fuse_scale);

            #endregion

            // The HUD is only reset on level 0, so score carries across later levels.
            if (level == 0) {
                m_GameHUD.Reset();
            }

            m_LevelTransition = false;
            // The new-stage sound is deferred to the next Update through this flag.
            m_PlayNewStageFX = true;
        }

        public bool BackToMainMenu()
        {
            // Returns true only after game over and once the HUD full-screen fade has reached 1.
            return m_GameHUD.IsGameOver() && m_GameHUD.GetFullScreenFade() >= 1;
        }

        public void OverlayRender(GraphicsContext gfx)
        {
            // The HUD overlay is drawn separately from Render, so the caller decides when it is
            // drawn.
            m_GameHUD.DrawHudOverlay(gfx);
        }

        public int GetScore()
        {
            return m_GameHUD.GetScore();
        }

        public void SetPaused(bool p)
        {
            // Pause changes are ignored once the game is over. Otherwise the HUD, a 0.75 dim fade
            // and the sound engine are switched together.
            if(!m_GameHUD.IsGameOver()) {
                m_Paused = p;
                m_GameHUD.SetPaused(p);

                if(m_Paused) {
                    m_GameHUD.SetUpFullScreenFade(0.75f);
                } else {
                    m_GameHUD.SetUpFullScreenFade(0);
                }

                CSoundEngine.SetPaused(p);
            }
        }

        /// <summary>
        /// Fills flat position and UV arrays for a cube centred on the origin. Each face is split
        /// into segs × segs quads of two triangles each. The six face blocks are written in a fixed
        /// order, and each occupies vertex_count / 6 consecutive vertices; Render and the face
        /// visibility mapping rely on that order.
        /// </summary>
        public static void SetUpNewCube(float half_size, int segs, out int vert_count, out float[] verts, out float[] uvs)
        {
            // Example: segs = 4 gives 4 * 4 * 2 * 6 * 3 = 576 vertices, with 1728 position floats
            // and 1152 UV floats.
            vert_count = segs * segs * 2 * 6 * 3; // segs * segs * 2 tris * 6 sides * 3 verts
            verts = new float[vert_count * 3]; // 3 floats per vertex
            uvs = new float[vert_count * 2]; // 2 floats per vertex

            // Calc how wide in cube our segments are
            float seg_size = half_size * 2 / (float)segs;

            // Set up start verts
            int t_c = 0; // vertex counter
            int u_c = 0; // uv counter
            float start_x = -half_size;
            float start_y = -half_size;
            float start_z = half_size;
            float u = 0.0f;
            float v = 1.0f;
            float seg_s = 1.0f / (float)segs;

            // Front Face
            for (int j = 0; j < segs; ++j) {
                for (int i = 0; i < segs; ++i) {
                    // Tri 1
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    // Tri 2
                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v - seg_s;

                    start_x += seg_size;
                    u += seg_s;
                }

                start_x = -half_size;
                start_y += seg_size;
                v -= seg_s;
                u = 0;
            }

            // Left Face
            start_x = -half_size;
            start_y = -half_size;
            start_z = -half_size;
            u = 0.0f;
            v = 1.0f;
            for (int j = 0; j < segs; ++j) {
                for (int k = 0; k < segs; ++k) {
                    // Tri 1
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z + seg_size;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    // Tri 2
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z + seg_size;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z + seg_size;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v - seg_s;

                    start_z += seg_size;
                    u += seg_s;
                }

                start_z = -half_size;
                start_y += seg_size;
                v -= seg_s;
                u = 0;
            }

            // Right Face
            start_x = half_size;
            start_y = -half_size;
            start_z = -half_size;
            u = 1.0f;
            v = 1.0f;
            for (int j = 0; j < segs; ++j) {
                for (int i = 0; i < segs; ++i) {
                    // Tri 1
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x - seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u - seg_s;
                    uvs[u_c++] = v;

                    // Tri 2
                    verts[t_c++] = start_x - seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u - seg_s;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x - seg_size;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u - seg_s;
                    uvs[u_c++] = v - seg_s;

                    start_x -= seg_size;
                    u -= seg_s;
                }

                start_x = half_size;
                start_y += seg_size;
                v -= seg_s;
                u = 1;
            }

            // Back Face
            start_x = half_size;
            start_y = -half_size;
            start_z = half_size;
            u = 1.0f;
            v = 1.0f;
            for (int j = 0; j < segs; ++j) {
                for (int i = 0; i < segs; ++i) {
                    // Tri 1
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z - seg_size;
                    uvs[u_c++] = u - seg_s;
                    uvs[u_c++] = v;

                    // Tri 2
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z - seg_size;
                    uvs[u_c++] = u - seg_s;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y + seg_size;
                    verts[t_c++] = start_z - seg_size;
                    uvs[u_c++] = u - seg_s;
                    uvs[u_c++] = v - seg_s;

                    start_z -= seg_size;
                    u -= seg_s;
                }

                start_z = half_size;
                start_y += seg_size;
                v -= seg_s;
                u = 1;
            }

            // Top Face
            start_x = -half_size;
            start_y = -half_size;
            start_z = -half_size;
            u = 0.0f;
            v = 1.0f;
            for (int j = 0; j < segs; ++j) {
                for (int i = 0; i < segs; ++i) {
                    // Tri 1
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z + seg_size;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    // Tri 2
                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z + seg_size;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v - seg_s;

                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z + seg_size;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v - seg_s;

                    start_x += seg_size;
                    u += seg_s;
                }

                start_x = -half_size;
                start_z += seg_size;
                v -= seg_s;
                u = 0;
            }

            // Bottom Face
            start_x = -half_size;
            start_y = half_size;
            start_z = half_size;
            u = 0.0f;
            v = 0.0f;
            for (int j = 0; j < segs; ++j) {
                for (int i = 0; i < segs; ++i) {
                    // Tri 1
                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z - seg_size;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v + seg_s;

                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    // Tri 2
                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v;

                    verts[t_c++] = start_x;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z - seg_size;
                    uvs[u_c++] = u;
                    uvs[u_c++] = v + seg_s;

                    verts[t_c++] = start_x + seg_size;
                    verts[t_c++] = start_y;
                    verts[t_c++] = start_z - seg_size;
                    uvs[u_c++] = u + seg_s;
                    uvs[u_c++] = v + seg_s;

                    start_x += seg_size;
                    u += seg_s;
                }

                start_x = -half_size;
                start_z -= seg_size;
                v += seg_s;
                u = 0;
            }
        }

        /// <summary>
        /// Play runs in NoTrans. StartExplode is set when the fade ends, then FlashWhite, then
        /// ZoomOut, which either returns to NoTrans for a new level or stops in EndGame. NoTrans
        /// and EndGame have no handler in the transition branch.
        /// </summary>
        enum e_CC_TransState
        {
            e_CCTS_NoTrans = 0,
            e_CCTS_StartExplode,
            e_CCTS_FlashWhite,
            e_CCTS_ZoomOut,
            e_CCTS_EndGame
        }

        /// <summary>
        /// These values double as array sizes. The cube-enemy count must match the face count, and
        /// the edge count bounds total_edges in SetUpForLevel.
        /// </summary>
        enum e_EnemiesCount {
            m_EnemyFuseCount = 1,
            m_EnemyCubixxCount = 6,
            m_EnemyEdgeCount = 18
        };

        /// <summary>
        /// These arrays are kept after being copied into m_VertexBuffer in Setup.
        /// </summary>
        float[] m_Verts; // 3 floats per vertex
        float[] m_Textcoords; // 2 floats per vertex
        int m_CubeVertCount;
        VertexBuffer m_VertexBuffer;

        /// <summary>
        /// Indexed by e_Face, and shared with the player and every enemy that holds a face pointer.
        /// </summary>
        CCubixxFace[] m_FaceData = new CCubixxFace[6];
        CCamera m_CubeCamera = new CCamera();
        CPlayerOnCube m_Player = new CPlayerOnCube();

        // There are fixed amounts of enemies: 6 that spwan from face centers, 18 that move around face edges that
        // we assign for each level, plus a fuse that is spawned when requested that will itself spawn an enemy head
        CEnemyFuse m_Enemy_Fuse;
        CEnemyCubixx[] m_Enemy_Cubixx = new CEnemyCubixx[(int)e_EnemiesCount.m_EnemyCubixxCount];
        CEnemyEdge[] m_Enemy_Edge = new CEnemyEdge[(int)e_EnemiesCount.m_EnemyEdgeCount];
        /// <summary>
        /// Written each play frame from the camera's side of each face plane, and read when setting
        /// edge-enemy visibility.
        /// </summary>
        bool[] m_FaceVisible = new bool[(int)e_Face.e_FNone];
        
        // Gui
        CGameHud m_GameHUD = new CGameHud();

        // Cube background
        CParticleEmitter m_PtrStarEmitter;

        // Setup lava ball power/combo meter
        CLavaBall m_LavaBall;

        // End of level
        bool m_LevelTransition;
        /// <summary>
        /// These three are only updated and drawn while m_LevelTransition is true.
        /// </summary>
        CParticleEmitter m_PtrExplodeEmitter;
        CParticleEmitter m_PtrSmallExplodeEmitter;
        CParticleEmitter m_PtrExplodeSmokeEmitter;

        // cube transition
        float m_FaceAlpha;
        /// <summary>
        /// Only advanced while m_LevelTransition is true and the cube has fully faded.
        /// </summary>
        e_CC_TransState m_TransState;
        /// <summary>
        /// The countdown to the next small blast, in the same units as frame_time.
        /// </summary>
        float m_ExplodeTimer;
        /// <summary>
        /// Halved after every small blast, starting from 2.5.
        /// </summary>
        float m_NextExplodeTimer;
        /// <summary>
        /// Counts small blasts; the large blast starts at 15.
        /// </summary>
        int m_ExplodeCounter;

        CScrollingBG m_ScrollingBG;

        // Paused?
        bool m_Paused;

        // Sound effects
        int m_SFX_Heart;
        /// <summary>
        /// Handle for the large blast sound, played when the sequence moves to FlashWhite.
        /// </summary>
        int m_SFX_Explode;
        int m_SFX_SmallExplode;
        int m_SFX_NewStage;

        // State
        bool m_PlayNewStageFX;
    }
}
