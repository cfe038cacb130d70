/*
 * Moves the player marker over the surface of a cube spanning -1 to 1 on each axis. It keeps the
 * marker on line pixels of each face's texture or, while Cross is held, lets it leave a line and
 * cut a new one. Update reads input and steps the position through UpdatePos, which checks the
 * target texel with IsValidMove or IsValidEscape, wraps across cube edges via FixUpDirVecs and,
 * while cutting, draws the path into a copy of the face with DrawNewLines. When the cut meets a
 * line, NukeArea asks the copy for an area; a nonzero result is exploded visually and copied back
 * into the shared face array, while FindIntersectPoint's out flag calls KillPlayer instead.
 * Read-and-clear flags, four particle emitters and sound effects report outcomes, and Init must
 * run before Update or rendering because it stores the face array and creates the emitters, sounds
 * and exploding face.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Cubixx_Mobile
{	
	/// <summary>
	/// Adds mode, cutting state, invincibility and effects to the position, face, velocity and
	/// direction table kept by CObjectOnCube; Update and UpdateParts scale all motion by the frame
	/// time they are given.
	/// </summary>
	public class CPlayerOnCube : CObjectOnCube
	{
		/// <summary>
		/// Update moves OnLine to OnLineTryingToEscape while Cross is held and back when it is
		/// released; UpdatePos moves OnLineTryingToEscape to NewLine on a valid escape;
		/// DrawNewLines returns NewLine to OnLine when the cut meets a line; a face with a slide
		/// direction forces OnLine; only SetGameOver sets Dead.
		/// </summary>
		public enum e_mode  			// Player mode
		{
			e_MOnLine = 0,      // Player is on a line and is not escaping
			/// <summary>
			/// Cross is held while on a line: steps along lines are still accepted, and a straight
			/// step onto a pixel equal to 0xFF000000 with no line pixel beside it starts a cut.
			/// </summary>
			e_MOnLineTryingToEscape,
			/// <summary>
			/// While cutting, each step extends a line in m_TempFaceTexture, only one step is taken
			/// per frame and the exact reverse of the last step is refused.
			/// </summary>
			e_MNewLine,         // Player is creating a new line on the cube
			/// <summary>
			/// Set only by SetGameOver; Reset and KillPlayer set OnLine, and in this mode Update
			/// only services the cut sound and exploding face and stops the glow.
			/// </summary>
			e_MDead
		}

        /// <summary>
        /// Handles returned by CSoundEngine.LoadSoundEffect in Init; the cut sound is kept playing
        /// by Update while cutting, and the other two play once on a nuke or a death.
        /// </summary>
        int m_SFX_NukeArea;
        int m_SFX_Cut;
        int m_SFX_Dead;

		e_mode m_PlayerMode;
		
		/// <summary>
		/// Shared face array given to Init and indexed by (int)m_Face_ID; NukeArea writes a
		/// successful cut back into it, so every holder of the array sees the changed face.
		/// </summary>
		CCubixxFace[] m_Ptr_FaceData;
		
		/// <summary>
		/// m_LastDirection changes only outside NewLine mode and decides whether Update tries
		/// horizontal or vertical input first; m_LD is the direction of the last accepted step in
		/// any mode, used to refuse reversing while cutting and to steer the star field.
		/// </summary>
		e_direction m_LastDirection, m_LD;

        // Particle Engines
        CParticleEmitter m_PtrPEGlow;
		CParticleEmitter m_PtrPESparks;
        CParticleEmitter m_PtrPESmoke;
        CParticleEmitter m_PtrPEExplode;

        /// <summary>
        /// Changed only by FixUpDirVecs on a face change; it decides how the four direction slots
        /// are assigned and is passed to every texture coordinate conversion.
        /// </summary>
        e_Rot_Phase m_RotationPhase; // What phase of rotation the player is in (simplified from directional vectors)
		
		// Cube Face Nuking
		CCubixxFace m_TempFaceTexture = new CCubixxFace();
		
		/// <summary>
		/// Set by DrawNewLines whenever a cut closes, even if NukeArea then removes nothing;
		/// cleared when read through DidNukeArea.
		/// </summary>
		bool m_NukedArea;
		/// <summary>
		/// Created in Init, given the before and after face textures in NukeArea, and updated and
		/// drawn every frame.
		/// </summary>
		CExplodingFace m_ExplodingFace;

        /// <summary>
        /// Zeroed near the start of each active Update and overwritten by every UpdatePos call, so
        /// it holds the net change of the last call in the frame; read by UpdateStarField and
        /// GetMoveDist.
        /// </summary>
        Vector3 m_DistVec; // Distance travelled by the player this frame

        /// <summary>
        /// Result of the face copy's NukeArea for the latest closed cut; zero means the real face
        /// was left unchanged.
        /// </summary>
        int m_AreaNuked;

        /// <summary>
        /// Seconds of invincibility left; Reset sets 3 and KillPlayer sets 4. While above zero it
        /// is counted down and the glow blinks, and Update only allows movement once it is below 3.
        /// </summary>
        float m_InvincibleTimer;
        /// <summary>
        /// Set by DrawNewLines right after KillPlayer when FindIntersectPoint raises its out flag;
        /// read-and-clear through DidSuicide.
        /// </summary>
        bool m_Suicide;

        /// <summary>
        /// When false, Update skips invincibility counting and all movement; SetPlayerActive
        /// changes it together with the glow.
        /// </summary>
        bool m_Active;

        Vector3 m_LastOnLinePos; // Last position player was on a line before trying to escape

        public CPlayerOnCube()
		{
        }

        /// <summary>
        /// Reset runs on every call, but the face array, emitters, exploding face and sounds are
        /// set only on the first call, guarded by m_Initialised; a later call with another array
        /// keeps the first one.
        /// </summary>
        public void Init( CCubixxFace[] ptr_facedata ) 
        {
            // Reset runs first so m_Pos already holds the start point when SetUpParticles copies
            // it into the emitters' launch positions.
            Reset();
            if (!m_Initialised)
            {
                // Must be stored before any Update, since Update, UpdatePos and the validity
                // checks index it by the current face.
                m_Ptr_FaceData = ptr_facedata;
                SetUpParticles();
                m_Initialised = true;

                m_ExplodingFace = new CExplodingFace();
                m_SFX_NukeArea = CSoundEngine.LoadSoundEffect("/Application/Sound/complete_area.wav", false, 0);
                m_SFX_Cut = CSoundEngine.LoadSoundEffect("/Application/Sound/player_cut.wav", false, 1);
                m_SFX_Dead = CSoundEngine.LoadSoundEffect("/Application/Sound/player_dead.wav", false, 0);
            }
        }

        /// <summary>
        /// Creates and configures the four emitters, giving each a pool size through SetUp and min
        /// and max bounds for launch position, motion, scale, colour, launch count, launch time and
        /// life. Only the glow is started here; sparks and smoke are started by their update
        /// helpers while cutting, and the explosion is fired by KillPlayer.
        /// </summary>
        void SetUpParticles()
        {
            m_PtrPEGlow = new CParticleEmitter();
            m_PtrPESparks = new CParticleEmitter();
            m_PtrPESmoke = new CParticleEmitter();
            m_PtrPEExplode = new CParticleEmitter();

            // Glow emitter
            m_PtrPEGlow.SetUp(25, null);

            // Launch position pinned to the player; UpdateParts moves it every frame.
            m_PtrPEGlow.m_MinPos.X = m_Pos.X;
            m_PtrPEGlow.m_MinPos.Y = m_Pos.Y;
            m_PtrPEGlow.m_MinPos.Z = m_Pos.Z;

            m_PtrPEGlow.m_MaxPos.X = m_Pos.X;
            m_PtrPEGlow.m_MaxPos.Y = m_Pos.Y;
            m_PtrPEGlow.m_MaxPos.Z = m_Pos.Z;

            // Velocity, acceleration and rotation are all zero, so glow particles stay where they
            // were launched and only change in scale and colour.
            m_PtrPEGlow.m_MaxVel.X = 0f; 
            m_PtrPEGlow.m_MaxVel.Y = 0f;
            m_PtrPEGlow.m_MaxVel.Z = 0f;

            m_PtrPEGlow.m_MinVel.X = 0f;
            m_PtrPEGlow.m_MinVel.Y = 0f;
            m_PtrPEGlow.m_MinVel.Z = 0f;

            m_PtrPEGlow.m_MaxAccel.X = 0f;
            m_PtrPEGlow.m_MaxAccel.Y = 0f;
            m_PtrPEGlow.m_MaxAccel.Z = 0f;

            m_PtrPEGlow.m_MinAccel.X = 0f;
            m_PtrPEGlow.m_MinAccel.Y = 0f;
            m_PtrPEGlow.m_MinAccel.Z = 0f;

            m_PtrPEGlow.m_MaxRotTheta.X = 0f;
            m_PtrPEGlow.m_MaxRotTheta.Y = 0f;
            m_PtrPEGlow.m_MaxRotTheta.Z = 0f;

            m_PtrPEGlow.m_MinRotTheta.X = 0f;
            m_PtrPEGlow.m_MinRotTheta.Y = 0f;
            m_PtrPEGlow.m_MinRotTheta.Z = 0f;

            m_PtrPEGlow.m_MinRot.X = 0f;
            m_PtrPEGlow.m_MinRot.Y = 0f;
            m_PtrPEGlow.m_MinRot.Z = 0f;

            m_PtrPEGlow.m_MaxRot.X = 0f;
            m_PtrPEGlow.m_MaxRot.Y = 0f;
            m_PtrPEGlow.m_MaxRot.Z = 0f;

            // Every min equals its max in this emitter, so glow particles differ only in launch
            // time and position.
            m_PtrPEGlow.m_UniformScale = true;

            m_PtrPEGlow.m_MinScale.X = 0.55f;
            m_PtrPEGlow.m_MaxScale.X = 0.55f;

            // Scale starts at 0.55 with a scale theta of -0.5 for every glow particle.
            m_PtrPEGlow.m_MinScaleTheta.X = -0.5f;
            m_PtrPEGlow.m_MaxScaleTheta.X = -0.5f;

            // Alpha starts at 1 with a change of -3, and green and blue fall faster than red, both
            // at -5 against -1.5.
            m_PtrPEGlow.m_Alpha = 1f;
            m_PtrPEGlow.m_DAlpha = -3f;

            m_PtrPEGlow.m_Red = 1f;
            m_PtrPEGlow.m_DRed = -1.5f;

            m_PtrPEGlow.m_Green = 0.8f;
            m_PtrPEGlow.m_DGreen = -5f;

            m_PtrPEGlow.m_Blue = 0.5f;
            m_PtrPEGlow.m_DBlue = -5f;

            m_PtrPEGlow.m_CircularExplosion = false;

            // Two particles per launch with a launch time of 0.000001 keep the glow dense.
            m_PtrPEGlow.m_MinLaunchCount = 2;
            m_PtrPEGlow.m_MaxLaunchCount = 2;

            m_PtrPEGlow.m_MinLaunchTime = 0.000001f;
            m_PtrPEGlow.m_MaxLaunchTime = 0.000001f;

            m_PtrPEGlow.m_MinLife = 1f;
            m_PtrPEGlow.m_MaxLife = 1f;

            m_PtrPEGlow.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_SCALE_ARGB);

            m_PtrPEGlow.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Dot;

            // The glow is the only emitter started at set-up; Update stops and restarts it to
            // blink during invincibility.
            m_PtrPEGlow.Start(uint.MaxValue);

            // Spark Emitter
            m_PtrPESparks.SetUp(100, null);

            // These launch positions are replaced by UpdateSparkEmitter before the sparks are
            // started, and that method also sets the velocity bounds left unset here.
            m_PtrPESparks.m_MinPos.X = m_Pos.X; // Particle launch position
            m_PtrPESparks.m_MinPos.Y = m_Pos.Y;
            m_PtrPESparks.m_MinPos.Z = m_Pos.Z;

            m_PtrPESparks.m_MaxPos.X = m_Pos.X;
            m_PtrPESparks.m_MaxPos.Y = m_Pos.Y;
            m_PtrPESparks.m_MaxPos.Z = m_Pos.Z;

            m_PtrPESparks.m_MaxAccel.X = 0f; // Particle acceleration
            m_PtrPESparks.m_MaxAccel.Y = 0f;
            m_PtrPESparks.m_MaxAccel.Z = 0f;

            m_PtrPESparks.m_MinAccel.X = 0f;
            m_PtrPESparks.m_MinAccel.Y = 0f;
            m_PtrPESparks.m_MinAccel.Z = 0f;

            m_PtrPESparks.m_MaxRotTheta.X = 0f;
            m_PtrPESparks.m_MaxRotTheta.Y = 0f;
            m_PtrPESparks.m_MaxRotTheta.Z = 0f;

            m_PtrPESparks.m_MinRotTheta.X = 0f;
            m_PtrPESparks.m_MinRotTheta.Y = 0f;
            m_PtrPESparks.m_MinRotTheta.Z = 0f;

            m_PtrPESparks.m_MinRot.X = 0f;
            m_PtrPESparks.m_MinRot.Y = 0f;
            m_PtrPESparks.m_MinRot.Z = 0f;

            m_PtrPESparks.m_MaxRot.X = 0f;
            m_PtrPESparks.m_MaxRot.Y = 0f;
            m_PtrPESparks.m_MaxRot.Z = 0f;

            m_PtrPESparks.m_UniformScale = true;

            // Scale ranges from 1 to 3 and each launch fires one to three particles, so sparks
            // vary between each other, unlike the glow.
            m_PtrPESparks.m_MinScale.X = 1f;
            m_PtrPESparks.m_MaxScale.X = 3f;

            m_PtrPESparks.m_MinScaleTheta.X = 0f;
            m_PtrPESparks.m_MaxScaleTheta.X = 0f;

            m_PtrPESparks.m_Alpha = 1f;
            // Alpha falls at -2.5 and blue at -8, faster than the other colours.
            m_PtrPESparks.m_DAlpha = -2.5f;

            m_PtrPESparks.m_Red = 1f;
            m_PtrPESparks.m_DRed = -2f;

            m_PtrPESparks.m_Green = 0.9f;
            m_PtrPESparks.m_DGreen = -6f;

            m_PtrPESparks.m_Blue = 0.8f;
            m_PtrPESparks.m_DBlue = -8f;

            m_PtrPESparks.m_CircularExplosion = false;

            // Launch count from 1 to 3 with a fixed launch time of 0.01.
            m_PtrPESparks.m_MinLaunchCount = 1;
            m_PtrPESparks.m_MaxLaunchCount = 3;

            m_PtrPESparks.m_MinLaunchTime = 0.01f;
            m_PtrPESparks.m_MaxLaunchTime = 0.01f;

            m_PtrPESparks.m_MinLife = 1f;
            m_PtrPESparks.m_MaxLife = 1f;

            // The line emitter type goes with the velocity that UpdateSparkEmitter sets against
            // the direction of travel.
            m_PtrPESparks.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_ARGB_LINE);

            m_PtrPESparks.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Gradient;

            // Stays stopped until UpdateSparkEmitter runs in NewLine mode.
            m_PtrPESparks.Stop();

            // Smoke Emitter
            m_PtrPESmoke.SetUp(50, null);

            // Launch position, velocity and acceleration are overwritten by UpdateSmokeEmitter
            // while cutting.
            m_PtrPESmoke.m_MinPos.X = m_Pos.X; // Particle launch position
            m_PtrPESmoke.m_MinPos.Y = m_Pos.Y;
            m_PtrPESmoke.m_MinPos.Z = m_Pos.Z;

            m_PtrPESmoke.m_MaxPos.X = m_Pos.X;
            m_PtrPESmoke.m_MaxPos.Y = m_Pos.Y;
            m_PtrPESmoke.m_MaxPos.Z = m_Pos.Z;

            m_PtrPESmoke.m_MaxAccel.X = 0f; // Particle acceleration
            m_PtrPESmoke.m_MaxAccel.Y = 0f;
            m_PtrPESmoke.m_MaxAccel.Z = 0f;

            m_PtrPESmoke.m_MinAccel.X = 0f;
            m_PtrPESmoke.m_MinAccel.Y = 0f;
            m_PtrPESmoke.m_MinAccel.Z = 0f;

            m_PtrPESmoke.m_MaxRotTheta.X = 0f;
            m_PtrPESmoke.m_MinRotTheta.X = 0f;

            m_PtrPESmoke.m_MaxRotTheta.Y = 0f;
            m_PtrPESmoke.m_MinRotTheta.Y = 0f;

            // Only the Z rotation rate is randomised, between -3 and 3; X and Y rotation rates
            // stay zero.
            m_PtrPESmoke.m_MaxRotTheta.Z = 3f;
            m_PtrPESmoke.m_MinRotTheta.Z = -3f;

            m_PtrPESmoke.m_MinRot.X = 0f;
            m_PtrPESmoke.m_MinRot.Y = 0f;
            m_PtrPESmoke.m_MinRot.Z = 0f;

            m_PtrPESmoke.m_MaxRot.X = 0f;
            m_PtrPESmoke.m_MaxRot.Y = 0f;
            m_PtrPESmoke.m_MaxRot.Z = 0f;

            m_PtrPESmoke.m_UniformScale = true;

            m_PtrPESmoke.m_MinScale.X = 0.2f;
            m_PtrPESmoke.m_MaxScale.X = 0.4f;

            // Scale starts between 0.2 and 0.4, with a scale theta between 1.5 and 2.5.
            m_PtrPESmoke.m_MinScaleTheta.X = 1.5f;
            m_PtrPESmoke.m_MaxScaleTheta.X = 2.5f;

            // Smoke keeps full white and only fades, from 0.85 alpha at -0.8, over a fixed life of
            // 2.
            m_PtrPESmoke.m_Alpha = 0.85f;
            m_PtrPESmoke.m_DAlpha = -0.8f;

            m_PtrPESmoke.m_Red = 1f;
            m_PtrPESmoke.m_DRed = 0f;

            m_PtrPESmoke.m_Green = 1f;
            m_PtrPESmoke.m_DGreen = 0f;

            m_PtrPESmoke.m_Blue = 1f;
            m_PtrPESmoke.m_DBlue = 0f;

            m_PtrPESmoke.m_CircularExplosion = false;

            m_PtrPESmoke.m_MinLaunchCount = 1;
            m_PtrPESmoke.m_MaxLaunchCount = 2;

            // Launch time varies between 0.05 and 0.15, with one or two particles per launch.
            m_PtrPESmoke.m_MinLaunchTime = 0.05f;
            m_PtrPESmoke.m_MaxLaunchTime = 0.15f;

            m_PtrPESmoke.m_MinLife = 2f;
            m_PtrPESmoke.m_MaxLife = 2f;

            m_PtrPESmoke.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_ACC_SCALE_ROT_A);

            m_PtrPESmoke.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_Smoke;

            // Stays stopped until UpdateSmokeEmitter runs in NewLine mode.
            m_PtrPESmoke.Stop();

            // Explode emitter
            m_PtrPEExplode = new CParticleEmitter();

            // The pool of 300 leaves room for the 200 particles of one burst.
            m_PtrPEExplode.SetUp(300, null);

            // Position and velocity bounds are overwritten by KillPlayer before each burst.
            m_PtrPEExplode.m_MinPos.X = m_Pos.X; // Particle launch position
            m_PtrPEExplode.m_MinPos.Y = m_Pos.Y;
            m_PtrPEExplode.m_MinPos.Z = m_Pos.Z;

            m_PtrPEExplode.m_MaxPos.X = m_Pos.X;
            m_PtrPEExplode.m_MaxPos.Y = m_Pos.Y;
            m_PtrPEExplode.m_MaxPos.Z = m_Pos.Z;

            m_PtrPEExplode.m_MaxAccel.X = 0f; // Particle acceleration
            m_PtrPEExplode.m_MaxAccel.Y = 0f;
            m_PtrPEExplode.m_MaxAccel.Z = 0f;

            m_PtrPEExplode.m_MinAccel.X = 0f;
            m_PtrPEExplode.m_MinAccel.Y = 0f;
            m_PtrPEExplode.m_MinAccel.Z = 0f;

            m_PtrPEExplode.m_MaxRotTheta.X = 0f;
            m_PtrPEExplode.m_MinRotTheta.X = 0f;

            m_PtrPEExplode.m_MaxRotTheta.Y = 0f;
            m_PtrPEExplode.m_MinRotTheta.Y = 0f;

            m_PtrPEExplode.m_MaxRotTheta.Z = 0f;
            m_PtrPEExplode.m_MinRotTheta.Z = 0f;

            m_PtrPEExplode.m_MinRot.X = 0f;
            m_PtrPEExplode.m_MinRot.Y = 0f;
            m_PtrPEExplode.m_MinRot.Z = 0f;

            m_PtrPEExplode.m_MaxRot.X = 0f;
            m_PtrPEExplode.m_MaxRot.Y = 0f;
            m_PtrPEExplode.m_MaxRot.Z = 0f;

            m_PtrPEExplode.m_UniformScale = true;

            m_PtrPEExplode.m_MinScale.X = 0.5f;
            m_PtrPEExplode.m_MaxScale.X = 0.5f;

            m_PtrPEExplode.m_MinScaleTheta.X = 1f;
            m_PtrPEExplode.m_MaxScaleTheta.X = 1f;

            m_PtrPEExplode.m_Alpha = 1f;
            m_PtrPEExplode.m_DAlpha = -0.8f;

            m_PtrPEExplode.m_Red = 1f;
            m_PtrPEExplode.m_DRed = -0.1f;

            m_PtrPEExplode.m_Green = 0.9f;
            m_PtrPEExplode.m_DGreen = -0.4f;

            m_PtrPEExplode.m_Blue = 0.8f;
            m_PtrPEExplode.m_DBlue = -0.6f;

            // A circular explosion of exactly 200 particles with zero launch time, fired by
            // KillPlayer through FireOnce.
            m_PtrPEExplode.m_CircularExplosion = true;

            m_PtrPEExplode.m_MinLaunchCount = 200;
            m_PtrPEExplode.m_MaxLaunchCount = 200;

            m_PtrPEExplode.m_MinLaunchTime = 0f;
            m_PtrPEExplode.m_MaxLaunchTime = 0f;

            m_PtrPEExplode.m_MinLife = 3f;
            m_PtrPEExplode.m_MaxLife = 3f;

            m_PtrPEExplode.SetEmitterType(CParticleEmitter.e_EmitterType.e_ET_VEL_SCALE_ARGB);

            m_PtrPEExplode.m_TexureID = CParticleEmitter.e_PartTexture.e_TID_GlowStar;

            // Stays stopped until KillPlayer fires it.
            m_PtrPEExplode.Stop();

        }


        /// <summary>
        /// Restores the start-of-game state: direction slots, the start point, OnLine mode,
        /// rotation phase, velocity and 3 seconds of invincibility. Nothing in this body touches
        /// the emitters, the face array or the exploding face.
        /// </summary>
        public override void Reset()
        {
            // The assignments below come after base.Reset, so they take precedence over whatever
            // it sets for the same fields.
            base.Reset();

			// Maintain array of directional vectors to save computations each frame update
            // 0 is for the -x axis
            // 1 is for the x axis      
            // 2 is for the y axis
            // 3 is for the -y axis

            m_Directions[0] = new Vector3(-1f, 0f, 0f); // -x axis
            // Slots 0 to 3 hold -X, +X, +Y and -Y, and Update uses them for Left, Right, Up and
            // Down input respectively.
            m_Directions[1] = new Vector3(1f, 0f, 0f); // x axis
            m_Directions[2] = new Vector3(0f, 1f, 0f); // y axis
            m_Directions[3] = new Vector3(0f, -1f, 0f); // -y axis

            // (-1, 0, 1) lies on the edge where the x = -1 and z = 1 planes meet, halfway up;
            // KillPlayer respawns at the same point on the front face.
            m_Pos = new Vector3( -1f, 0f, 1f );

            m_PlayerMode = e_mode.e_MOnLine;
			
            // With m_LastDirection set to Left, the first Update tries Up and Down before Left and
            // Right.
            m_LastDirection = m_LD = e_direction.e_DLeft;

            // FixUpDirVecs starts from this phase at the first face change.
            m_RotationPhase = e_Rot_Phase.e_RP_Up;

            m_AreaNuked = 0;

			// At 0.75 and a 1/60 s frame, one step moves 0.0125 along one axis, so crossing a face
			// edge of length 2 takes 160 frames.
			m_Vel = 0.75f;		// Initial velocity

            // Update decrements the timer before its movement gate, which needs the timer below 3,
            // so any positive frame time lets movement start on the first frame.
            m_InvincibleTimer = 3f; // Seconds of invincibility on start

            m_Suicide = false;

            m_Active = true;


        }


        /// <summary>
        /// Cached by SetVPMat and passed to the exploding face in Render; if SetVPMat has not been
        /// called, Render uses the default value of the struct.
        /// </summary>
        Matrix4 m_MVMat;

        public void SetVPMat( ref Matrix4 vp_mat )
        {
            m_MVMat = vp_mat;
        }
        
        /// <summary>
        /// Draws only the exploding face; particles are drawn separately through RenderParts.
        /// </summary>
        public override void Render( GraphicsContext gfx )
        {
            m_ExplodingFace.Render(gfx, ref m_MVMat);
        }

        /// <summary>
        /// Draws glow, sparks, smoke and then explosion with the settings left by UpdateParts, the
        /// emitter helpers and KillPlayer.
        /// </summary>
        public void RenderParts( GraphicsContext gfx, Matrix4 mvp_mat )
        {
                       
            m_PtrPEGlow.Render(gfx);

            m_PtrPESparks.Render(gfx);

            m_PtrPESmoke.Render(gfx);

            m_PtrPEExplode.Render(gfx);
        }

        /// <summary>
        /// Only the glow's launch position is moved here; sparks and smoke are moved in UpdatePos
        /// and the explosion in KillPlayer. All four emitters are ticked, stopped or not.
        /// </summary>
        public void UpdateParts(float frame_time )
        {
            // Update emitter positions
            m_PtrPEGlow.m_MinPos.X = m_Pos.X;
            m_PtrPEGlow.m_MinPos.Y = m_Pos.Y;
            m_PtrPEGlow.m_MinPos.Z = m_Pos.Z;

            m_PtrPEGlow.m_MaxPos.X = m_Pos.X;
            m_PtrPEGlow.m_MaxPos.Y = m_Pos.Y;
            m_PtrPEGlow.m_MaxPos.Z = m_Pos.Z;

            m_PtrPEGlow.Update( frame_time , 0);

            m_PtrPESparks.Update(frame_time, 0);

            m_PtrPESmoke.Update(frame_time, 0);

            m_PtrPEExplode.Update(frame_time, 0);
        }
		
        /// <summary>
        /// Per-frame player logic: matches the cut sound to input, advances the exploding face,
        /// counts down invincibility, settles the mode from the face's slide direction and Cross,
        /// then tries direction inputs in an order that favours turning, each step going through
        /// UpdatePos.
        /// </summary>
        public override void Update(float frame_time)
        {
            // The cut sound plays only while cutting with a direction held; IsPlaying keeps it
            // from restarting every frame. This runs before the dead check, so a game over also
            // stops it.
            if (m_PlayerMode == e_mode.e_MNewLine && CControlInput.IsAnyDirButtonDown())
            {
                if (!CSoundEngine.IsPlaying(m_SFX_Cut))
                {
                    CSoundEngine.PlaySample(m_SFX_Cut, false);
                }
            }
            else
            {
                CSoundEngine.StopSample(m_SFX_Cut);
            }
						
            // Advanced before the dead check so a face explosion still plays out after game over.
            m_ExplodingFace.Update(frame_time);
			
			if( m_PlayerMode == e_mode.e_MDead )
            {
				m_PtrPEGlow.Stop();
                return;
            }
			
            // When inactive, neither the invincibility timer nor the position changes.
            if (m_Active)
            {
                // Update invincibility
                if (m_InvincibleTimer > 0f)
                {
                    // The blink comes from the integer part of timer times 3: at 2.9 flip_num is
                    // 8, even, so the glow stops; at 2.5 it is 7, odd, so the glow starts, giving
                    // a toggle every third of a second.
                    m_InvincibleTimer -= frame_time;

                    int flip_num = (int)(m_InvincibleTimer * 3f);

                    if (flip_num % 2 == 0)
                    {
                        m_PtrPEGlow.Stop();
                    }
                    else
                    {
                        m_PtrPEGlow.Start(uint.MaxValue);
                    }

                    // Needed because the cast truncates toward zero: at -0.2 flip_num is
                    // (int)(-0.6) = 0, even, so the glow was just stopped; restarting it here
                    // leaves the glow on when invincibility ends.
                    if( m_InvincibleTimer <= 0f )
                    {
                        m_PtrPEGlow.Start(uint.MaxValue);
                    }
                }
                
                // Cleared before any step so a frame without an accepted step reports zero
                // distance to UpdateStarField and GetMoveDist.
                m_DistVec.X = m_DistVec.Y = m_DistVec.Z = 0f;

                // Stopped every active frame; UpdatePos restarts them through UpdateSparkEmitter
                // and UpdateSmokeEmitter, so they only emit on frames where a direction is tried
                // while cutting.
                m_PtrPESparks.Stop();

                m_PtrPESmoke.Stop();

                // m_Face_ID is cast to an index into the face array, so its value must be a valid
                // array position.
                CCubixxFace currentFace = m_Ptr_FaceData[(int)m_Face_ID];

                e_Slide_Dir t_slide_dir = currentFace.GetSlideDir(false);

                Vector3 pre_update_pos;

                // Movement is skipped unless m_CurrentSlideDir is None and the timer is below 3.
                // After KillPlayer sets 4, this holds the player still for about one second; once
                // the timer reaches zero it is no longer decremented, so it stays below 3.
                if( !(m_CurrentSlideDir == e_Slide_Dir.e_SD_None && m_InvincibleTimer < 3f) )
                {
                    return;
                }

                pre_update_pos = m_Pos;
                
                // A sliding face forces OnLine, which also leaves NewLine mode, so no further cut
                // segments are drawn.
                if( t_slide_dir != e_Slide_Dir.e_SD_None )
                {
                   m_PlayerMode = e_mode.e_MOnLine;
                }
                else if( CControlInput.IsButtonDown( GamePadButtons.Cross ) )
                {
                    // Cross only arms an escape from OnLine; while cutting it changes nothing, and
                    // releasing Cross does not cancel the cut because the next branch only handles
                    // TryingToEscape.
                    if( m_PlayerMode == e_mode.e_MOnLine )
                    {
                        m_PlayerMode = e_mode.e_MOnLineTryingToEscape;
                    }
                }
                else if( m_PlayerMode == e_mode.e_MOnLineTryingToEscape )
                {
                    m_PlayerMode = e_mode.e_MOnLine;
                }

                if( m_PlayerMode == e_mode.e_MOnLine || m_PlayerMode == e_mode.e_MOnLineTryingToEscape )
                {
                    m_LastOnLinePos = m_Pos;
                }

                // The single-A input setting of CControlInput is true only while cutting and is
                // set again on every movement frame.
                if( m_PlayerMode == e_mode.e_MNewLine )
                {
                    CControlInput.SetSingleAInput( true );
                }
                else
                {
                    CControlInput.SetSingleAInput( false );
                }
                
                // After vertical travel, left and right are tried first, so a held horizontal
                // direction turns the player before a vertical input continues straight; the block
                // after the vertical tests does the same for horizontal travel.
                if (m_LastDirection == e_direction.e_DUp || m_LastDirection == e_direction.e_DDown )
                {
                    // While cutting, the test on m_LD refuses the exact reverse of the last step,
                    // so the cut cannot double back; outside NewLine the direction is always
                    // tried.
                    if (m_LD != e_direction.e_DRight || m_PlayerMode != e_mode.e_MNewLine)
                    {
                        // Move in the left direction | Left Stick -x
                        if (CControlInput.IsDirectionDown(e_direction.e_DLeft))
                        {
                            // m_Vel times frame time gives the step length along the current Left
                            // slot.
                            UpdatePos(m_Directions[0] * m_Vel * frame_time);
                            // UpdatePos restores the old position when a step is refused, so a
                            // changed m_Pos means the step was taken; pre_update_pos then moves on
                            // so later tests this frame compare against the new spot.
                            if (pre_update_pos != m_Pos)
                            {
                                pre_update_pos = m_Pos;

                                m_LD = e_direction.e_DLeft;

                                // While cutting, the first accepted step ends the frame, giving at
                                // most one step per frame, and m_LastDirection stays fixed so the
                                // test order does not change mid-cut; outside NewLine the later
                                // tests may step again this frame.
                                if (m_PlayerMode != e_mode.e_MNewLine)
                                {
                                    m_LastDirection = e_direction.e_DLeft;
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                    // Right is skipped while cutting if the last step was Left.
                    if (m_LD != e_direction.e_DLeft || m_PlayerMode != e_mode.e_MNewLine)
                    {
                        // Move in the right direction | Left Stick +x
                        if (CControlInput.IsDirectionDown(e_direction.e_DRight))
                        {
                            UpdatePos(m_Directions[1] * m_Vel * frame_time);
                            if (pre_update_pos != m_Pos)
                            {
                                pre_update_pos = m_Pos;

                                m_LD = e_direction.e_DRight;

                                if (m_PlayerMode != e_mode.e_MNewLine)
                                {
                                    m_LastDirection = e_direction.e_DRight;
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
                // Up is tried in every direction of travel, but skipped while cutting if the last
                // step was Down.
                if (m_LD != e_direction.e_DDown || m_PlayerMode != e_mode.e_MNewLine)
                {
                    // Move in the up direction | Left Stick +y
                    if (CControlInput.IsDirectionDown(e_direction.e_DUp))
                    {
                        UpdatePos(m_Directions[2] * m_Vel * frame_time);
                        if (pre_update_pos != m_Pos)
                        {
                            pre_update_pos = m_Pos;

                            m_LD = e_direction.e_DUp;

                            if (m_PlayerMode != e_mode.e_MNewLine)
                            {
                                m_LastDirection = e_direction.e_DUp;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
                // Down is skipped while cutting if the last step was Up.
                if (m_LD != e_direction.e_DUp || m_PlayerMode != e_mode.e_MNewLine)
                {
                    // Move in the down direction | Left Stick -y
                    if (CControlInput.IsDirectionDown(e_direction.e_DDown))
                    {
                        UpdatePos(m_Directions[3] * m_Vel * frame_time);
                        if (pre_update_pos != m_Pos)
                        {
                            pre_update_pos = m_Pos;

                            m_LD = e_direction.e_DDown;

                            if (m_PlayerMode != e_mode.e_MNewLine)
                            {
                                m_LastDirection = e_direction.e_DDown;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
                
                // Left and right again for horizontal travel; m_LastDirection may have been set to
                // Left or Right by the first block in this same frame, in which case this block
                // also runs.
                if (m_LastDirection == e_direction.e_DLeft || m_LastDirection == e_direction.e_DRight )
                {
                    if (m_LD != e_direction.e_DRight || m_PlayerMode != e_mode.e_MNewLine)
                    {
                        // Move in the left direction | Left Stick -x
                        if (CControlInput.IsDirectionDown(e_direction.e_DLeft))
                        {
                            UpdatePos(m_Directions[0] * m_Vel * frame_time);
                            if (pre_update_pos != m_Pos)
                            {
                                pre_update_pos = m_Pos;

                                m_LD = e_direction.e_DLeft;

                                if (m_PlayerMode != e_mode.e_MNewLine)
                                {
                                    m_LastDirection = e_direction.e_DLeft;
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                    if (m_LD != e_direction.e_DLeft || m_PlayerMode != e_mode.e_MNewLine)
                    {
                        // Move in the right direction | Left Stick +x
                        if (CControlInput.IsDirectionDown(e_direction.e_DRight))
                        {
                            UpdatePos(m_Directions[1] * m_Vel * frame_time);
                            if (pre_update_pos != m_Pos)
                            {
                                pre_update_pos = m_Pos;

                                m_LD = e_direction.e_DRight;

                                if (m_PlayerMode != e_mode.e_MNewLine)
                                {
                                    m_LastDirection = e_direction.e_DRight;
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }			
        }
		
		//::::::::::::::::::::::: Accessor Code :::::::::::::::::::::::://
		
		public Vector3 GetUpVec() // Used by camera to keep rotation correct
		{
			// Slot 2 is the vector Update applies for Up input, as rebuilt by FixUpDirVecs on each
			// face change.
			return m_Directions[2];
		}
		
		/// <summary>
		/// Callers compare this against e_mode to tell cutting, escaping and game over apart.
		/// </summary>
		public e_mode GetPlayerMode() // Used by main game engine to udpate logic
		{
			return m_PlayerMode;
		}
		
		/// <summary>
		/// Returns the working copy of the face that holds the cut being drawn; it is filled by
		/// CopyFace only when an escape starts.
		/// </summary>
		public CCubixxFace GetTempFace() // Used by main layerrender code
		{
			return m_TempFaceTexture;
		}
		
		/// <summary>
		/// Fires the death explosion at the current position, moves the player to a fixed point on
		/// the current face, returns to OnLine with Left as last direction, and gives 4 seconds of
		/// invincibility. Rotation phase, direction slots and m_LD are left unchanged, and neither
		/// the face texture nor its copy is touched.
		/// </summary>
		public void KillPlayer()
        {
            // Explode one way
            m_PtrPEExplode.KillAll();
            // The burst starts exactly at the player.
            m_PtrPEExplode.m_MinPos.X = m_Pos.X;
            m_PtrPEExplode.m_MinPos.Y = m_Pos.Y;
            m_PtrPEExplode.m_MinPos.Z = m_Pos.Z;

            m_PtrPEExplode.m_MaxPos.X = m_Pos.X;
            m_PtrPEExplode.m_MaxPos.Y = m_Pos.Y;
            m_PtrPEExplode.m_MaxPos.Z = m_Pos.Z;
            
            // Each velocity axis starts at -1..1 before one axis is limited below.
            m_PtrPEExplode.m_MinVel.X = -1f;
            m_PtrPEExplode.m_MaxVel.X = 1f;
                
            m_PtrPEExplode.m_MinVel.Y = -1f;
            m_PtrPEExplode.m_MaxVel.Y = 1f;

            m_PtrPEExplode.m_MinVel.Z = -1f;
            m_PtrPEExplode.m_MaxVel.Z = 1f;

            // On a face one coordinate is exactly ±1, since UpdatePos clamps to the boundary; the
            // bound toward the cube's inside is zeroed so the burst spreads outward. Example: at
            // (1, 0.3, -0.2), MinVel.X becomes 0 and X velocity lies in 0..1. Only the first
            // matching axis is limited, so at the start point (-1, 0, 1) only X is.
            if (m_Pos.X == 1f)
            {
                m_PtrPEExplode.m_MinVel.X = 0f;
            }
            else if (m_Pos.X == -1f)
            {
                m_PtrPEExplode.m_MaxVel.X = 0f;
            }
            else if (m_Pos.Y == 1f)
            {
                m_PtrPEExplode.m_MinVel.Y = 0f;
            }
            else if (m_Pos.Y == -1f)
            {
                m_PtrPEExplode.m_MaxVel.Y = 0f;
            }
            else if (m_Pos.Z == 1f)
            {
                m_PtrPEExplode.m_MinVel.Z = 0f;
            }
            else if (m_Pos.Z == -1f)
            {
                m_PtrPEExplode.m_MaxVel.Z = 0f;
            }
            
            // FireOnce runs after the position and velocity are set, so the burst uses the values
            // above.
            m_PtrPEExplode.FireOnce();
   
            // Reset back to start position
            switch (m_Face_ID)
            {
                // Each respawn point lies on an edge of the current face with its remaining
                // coordinate at 0; for example Left respawns at (-1, 0, -1), where the x = -1 and
                // z = -1 planes meet.
                case e_Face.e_FFront:
                    m_Pos = new Vector3(-1f, 0f, 1f);
                    break;
                case e_Face.e_FLeft:
                    m_Pos = new Vector3(-1f, 0f, -1f);
                    break;
                case e_Face.e_FBack:
                    m_Pos = new Vector3(1f, 0f, -1f);
                    break;
                case e_Face.e_FRight:
                    m_Pos = new Vector3(1f, 0f, 1f);
                    break;
                case e_Face.e_FBottom:
                    m_Pos = new Vector3(-1f, -1f, 0f);
                    break;
                case e_Face.e_FTop:
                    m_Pos = new Vector3(-1f, 1f, 0);
                    break;
            }

            // A death while cutting ends the cut here; the real face still holds no part of the
            // unfinished line.
            m_PlayerMode = e_mode.e_MOnLine;
            m_LastDirection = e_direction.e_DLeft;
            
            // Temporary invincibility
            m_InvincibleTimer = 4f;

            // Plays once per death, including the death triggered from DrawNewLines.
            CSoundEngine.PlaySample(m_SFX_Dead, false);
        }

        /// <summary>
        /// The phase set by FixUpDirVecs, for callers that need the player's view orientation.
        /// </summary>
        public e_Rot_Phase GetRotPhase()
        {
            return m_RotationPhase;
        }


        /// <summary>
        /// Read-and-clear: returns true once per closed cut, then false until the next one.
        /// </summary>
        public bool DidNukeArea()
        {
            bool retVal = m_NukedArea;
            m_NukedArea = false;
            return retVal;
        }

        /// <summary>
        /// Not cleared on read, so it keeps the last nuke result until the next closed cut or
        /// Reset.
        /// </summary>
        public int GetNukeArea()
        {
            return m_AreaNuked;
        }

        /// <summary>
        /// Returns the array itself, not a copy, so a caller that writes to it changes player
        /// movement.
        /// </summary>
        public Vector3[] GetPlayerDirs()
        {
            return m_Directions;
        }

        /// <summary>
        /// Pushes the star emitter's acceleration and scrolls the background in the direction of
        /// the last step, or zeroes the acceleration when no step was taken. Call it after Update,
        /// since Update clears m_DistVec and UpdatePos fills it.
        /// </summary>
        public void UpdateStarField(CParticleEmitter ptr_star_emitter, CScrollingBG ptr_sbg)
        {
            // A refused step also leaves m_DistVec at zero, so blocked input stops the stars too.
            if (m_DistVec.LengthSquared() == 0f)
            {
                ptr_star_emitter.m_MaxAccel.X = 0f;
                ptr_star_emitter.m_MaxAccel.Y = 0f;
                ptr_star_emitter.m_MaxAccel.Z = 0f;

                ptr_star_emitter.m_MinAccel.X = 0f;
                ptr_star_emitter.m_MinAccel.Y = 0f;
                ptr_star_emitter.m_MinAccel.Z = 0f;
            }
            else
            {
                // m_LD picks one axis at ±0.5 with the other zeroed, and Move gets a matching unit
                // vector; for example Up gives acceleration Y -0.5 and Move(0, -1). The Z
                // acceleration is not changed in this branch.
                switch (m_LD)
                {
                    case e_direction.e_DLeft:
                        ptr_star_emitter.m_MaxAccel.X = -0.5f;
                        ptr_star_emitter.m_MinAccel.X = -0.5f;

                        ptr_star_emitter.m_MaxAccel.Y = 0f;
                        ptr_star_emitter.m_MinAccel.Y = 0f;
                        ptr_sbg.Move( new Vector2( -1f , 0f ) );
                        break;
                    case e_direction.e_DRight:
                        ptr_star_emitter.m_MaxAccel.X = 0.5f;
                        ptr_star_emitter.m_MinAccel.X = 0.5f;

                        ptr_star_emitter.m_MaxAccel.Y = 0f;
                        ptr_star_emitter.m_MinAccel.Y = 0f;
                        ptr_sbg.Move( new Vector2( 1f, 0f ) );
                        break;
                    case e_direction.e_DUp:
                        ptr_star_emitter.m_MaxAccel.Y = -0.5f;
                        ptr_star_emitter.m_MinAccel.Y = -0.5f;

                        ptr_star_emitter.m_MaxAccel.X = 0f;
                        ptr_star_emitter.m_MinAccel.X = 0f;
                        ptr_sbg.Move(new Vector2(0f, -1f));
                        break;
                    case e_direction.e_DDown:
                        ptr_star_emitter.m_MaxAccel.Y = 0.5f;
                        ptr_star_emitter.m_MinAccel.Y = 0.5f;

                        ptr_star_emitter.m_MaxAccel.X = 0f;
                        ptr_star_emitter.m_MinAccel.X = 0f;
                        ptr_sbg.Move( new Vector2( 0f , 1f ) );
                        break;
                }
            }
        }

        /// <summary>
        /// Length of the last UpdatePos change; a straight, unsnapped step of 0.75 at 1/60 s gives
        /// 0.0125.
        /// </summary>
        public float GetMoveDist()
        {
            return m_DistVec.Length();
        }


        /// <summary>
        /// Also true during the post-death freeze, while the timer is between 3 and 4.
        /// </summary>
        public bool IsInvincible()
        {
           return m_InvincibleTimer > 0f;
        }

        /// <summary>
        /// Update then skips all movement; only Reset or KillPlayer set the mode back.
        /// </summary>
        public void SetGameOver()
        {
            m_PlayerMode = e_mode.e_MDead;
        }

        /// <summary>
        /// Read-and-clear: returns true once after a death from DrawNewLines, then false.
        /// </summary>
        public bool DidSuicide()
        {
           bool retVal = m_Suicide;
           m_Suicide = false;
           return retVal;
        }

        /// <summary>
        /// Stops or restarts the glow with the flag; while inactive, Update neither moves the
        /// player nor counts down invincibility.
        /// </summary>
        public void SetPlayerActive(bool d)
        {
            m_Active = d;

            if (d)
            {
                m_PtrPEGlow.Start(uint.MaxValue);
            }
            else
            {
                m_PtrPEGlow.Stop();
            }
        }

        /// <summary>
        /// The explosion emitter is not stopped here.
        /// </summary>
        public void StopPlayerParts()
        {
            m_PtrPEGlow.Stop();
            m_PtrPESparks.Stop();
            m_PtrPESmoke.Stop();
        }
		
        //:::::::::::::::::::::::::::: Update Code ::::::::::::::::::::::::://

        // Updates the four basic directional vectors to rotate with cubic rotation
        void FixUpDirVecs(e_Face dir_from, e_Face dir_to)
        {
            // Called on crossing from face dir_from to dir_to: adjusts m_RotationPhase, then
            // rebuilds all four direction slots for the new face. Right to Top, Left to Bottom,
            // Bottom to Right and Top to Left add 1; the mirrored moves subtract 1; Top or Bottom
            // to Back adds 2 and the reverse subtracts 2; any other move leaves the phase
            // unchanged.
            int temp_rphase = (int)m_RotationPhase;

            if( ( dir_from == e_Face.e_FRight && dir_to == e_Face.e_FTop ) || ( dir_from == e_Face.e_FLeft && dir_to == e_Face.e_FBottom ) || ( dir_from == e_Face.e_FBottom && dir_to == e_Face.e_FRight ) || ( dir_from == e_Face.e_FTop && dir_to == e_Face.e_FLeft ) )
            {
                ++temp_rphase;
            }
            if((dir_from == e_Face.e_FLeft && dir_to == e_Face.e_FTop) || (dir_from == e_Face.e_FRight && dir_to == e_Face.e_FBottom) || (dir_from == e_Face.e_FBottom && dir_to == e_Face.e_FLeft) || ( dir_from == e_Face.e_FTop && dir_to == e_Face.e_FRight))
            {
                --temp_rphase;
            }
            if((dir_from == e_Face.e_FTop && dir_to == e_Face.e_FBack) || ( dir_from == e_Face.e_FBottom && dir_to == e_Face.e_FBack))
            {
                temp_rphase += 2;
            }
            if ((dir_from == e_Face.e_FBack && dir_to == e_Face.e_FTop) || (dir_from == e_Face.e_FBack && dir_to == e_Face.e_FBottom))
            {
                temp_rphase -= 2;
            }
            // Wraps into 0..3 before the cast back to e_Rot_Phase; for example 3 plus 1 gives 4,
            // which wraps to 0, and 0 minus 2 gives -2, which wraps to 2.
            while(temp_rphase > 3)
            {
                temp_rphase -= 4;
            }
            while(temp_rphase < 0)
            {
                temp_rphase += 4;
            }
            
            m_RotationPhase = (e_Rot_Phase)temp_rphase;

            e_direction default_up, default_down, default_left, default_right;
            float left_right_mod;
            
            // In the Up and Down phases each slot gets the vector it is named for; in the Right
            // and Left phases the face's up and down vectors go into the Right and Left slots and
            // its left and right vectors into the Up and Down slots. The Down and Left phases also
            // negate every vector through left_right_mod.
            switch (m_RotationPhase)
            {
                case e_Rot_Phase.e_RP_Up:
                    default_up = e_direction.e_DUp;
                    default_down = e_direction.e_DDown;
                    default_left = e_direction.e_DLeft;
                    default_right = e_direction.e_DRight;
                    left_right_mod = 1f;
                    break;

                case e_Rot_Phase.e_RP_Right:
                    default_up = e_direction.e_DRight;
                    default_down = e_direction.e_DLeft;
                    default_left = e_direction.e_DUp;
                    default_right = e_direction.e_DDown;
                    left_right_mod = 1f;
                    break;
                    
                case e_Rot_Phase.e_RP_Down:
                    default_up = e_direction.e_DUp;
                    default_down = e_direction.e_DDown;
                    default_left = e_direction.e_DLeft;
                    default_right = e_direction.e_DRight;
                    left_right_mod = -1f;
                    break;

                case e_Rot_Phase.e_RP_Left:
                default:
                    default_up = e_direction.e_DRight;
                    default_down = e_direction.e_DLeft;
                    default_left = e_direction.e_DUp;
                    default_right = e_direction.e_DDown;
                    left_right_mod = -1f;
                    break;

            }

			// The new face sets the world axes: Front uses +Y up and -X left; Back, Left and Right
			// keep +Y up with left along +X, -Z and +Z; Top and Bottom use -Z and +Z as up with -X
			// left. Example: in the Up phase, moving from Front to Right puts (0, 0, -1) in the
			// Right slot, so holding Right keeps carrying the player around the cube.
			switch(dir_to)
			{
			case e_Face.e_FFront:
                m_Directions[(int)default_up] = new Vector3(0f, 1f * left_right_mod, 0f);
                m_Directions[(int)default_down] = new Vector3(0f, -1f * left_right_mod, 0f);
                m_Directions[(int)default_left] = new Vector3(-1f * left_right_mod, 0f, 0f);
                m_Directions[(int)default_right] = new Vector3(1f * left_right_mod, 0f, 0f);
				break;
				
			case e_Face.e_FLeft:
                m_Directions[(int)default_up] = new Vector3(0f, 1f * left_right_mod, 0f);
                m_Directions[(int)default_down] = new Vector3(0f, -1f * left_right_mod, 0f);
                m_Directions[(int)default_left] = new Vector3(0f, 0f, -1f * left_right_mod);
                m_Directions[(int)default_right] = new Vector3(0f, 0f, 1f * left_right_mod);
            break;

            case e_Face.e_FBack:
                m_Directions[(int)default_up] = new Vector3(0f, 1f * left_right_mod, 0f);
                m_Directions[(int)default_down] = new Vector3(0f, -1f * left_right_mod, 0f);
                m_Directions[(int)default_left] = new Vector3(1f * left_right_mod, 0f, 0f);
                m_Directions[(int)default_right] = new Vector3(-1f * left_right_mod, 0f, 0f);
            break;

            case e_Face.e_FRight:
                m_Directions[(int)default_up] = new Vector3(0f, 1f * left_right_mod, 0f);
                m_Directions[(int)default_down] = new Vector3(0f, -1f * left_right_mod, 0f);
                m_Directions[(int)default_left] = new Vector3(0f, 0f, 1f * left_right_mod);
                m_Directions[(int)default_right] = new Vector3(0f, 0f, -1f * left_right_mod);
            break;

            case e_Face.e_FTop:
                m_Directions[(int)default_up] = new Vector3(0f, 0f, -1f * left_right_mod);
                m_Directions[(int)default_down] = new Vector3(0f, 0f, 1f * left_right_mod);
                m_Directions[(int)default_left] = new Vector3(-1f * left_right_mod, 0f, 0f);
                m_Directions[(int)default_right] = new Vector3(1f * left_right_mod, 0f, 0f);
            break;

            case e_Face.e_FBottom:
                m_Directions[(int)default_up] = new Vector3(0f, 0f, 1f * left_right_mod);
                m_Directions[(int)default_down] = new Vector3(0f, 0f, -1f * left_right_mod);
                m_Directions[(int)default_left] = new Vector3(-1f * left_right_mod, 0f, 0f);
                m_Directions[(int)default_right] = new Vector3(1f * left_right_mod, 0f, 0f);
            break;
			}
		
        }
		
        /// <summary>
        /// Decides whether the step just applied to m_Pos keeps the player on line pixels, those
        /// equal to UInt32.MaxValue, of the current face; old_pos is the texel before the step.
        /// One-texel steps check only the target; longer steps scan each texel passed and, if the
        /// line ends part way, snap m_Pos to the last line texel through ShiftBackToPos and accept.
        /// A step that changes both u and v takes the column branch using the new column.
        /// </summary>
        bool IsValidMove( CPoint2 old_pos )
        {
            // New position after move
            int new_u, new_v;
            // Texel of the position after the step, in the current face's frame.
            CObjectOnCube.GetTextCoords( out new_u, out new_v, m_Pos, m_Directions, m_RotationPhase );

            CCubixxFace cFace = m_Ptr_FaceData[(int)m_Face_ID];

            uint t_acol;

            bool last_black = false;


            // The step stayed inside the same texel and is always accepted.
            if (old_pos.X == new_u && old_pos.Y == new_v)
            {


                return true;
			}
			else if(old_pos.Y == new_v)
			{
                // Row branch: the step changed u only.
                if (Math.Abs(old_pos.X - new_u) <= 1)
                {
                    // do simple add
                    t_acol = cFace.GetPixelColAt(new_u, new_v);

                    return (t_acol == UInt32.MaxValue);
                }
                else if (old_pos.X < new_u)
                {
                    // Scan for a clear spot from left to right
                    for( int u = old_pos.X + 1; u <= new_u; ++u )
                    {
                        // last_black turns true once any scanned texel before the current one
                        // equals UInt32.MaxValue.
                        t_acol = cFace.GetPixelColAt(u, new_v);

                        // Example: old u 10, new u 14, texels 11 and 12 match and 13 does not, so
                        // m_Pos snaps to texel 12 and the move is accepted; if texel 11 already
                        // fails, last_black is still false and the move is refused.
                        if (t_acol != UInt32.MaxValue)
                        {
                            if (last_black)
                            {
                                ShiftBackToPos(u - 1, new_v);
                                return true;
                            }

                            return false;
                        }
                        else
                        {
                            last_black = true;
                        }
                    }

                    // Every texel passed matched, so the full step stands.
                    return true;
                }
                else
                {
                    // Scan from right to left
                    for( int u = old_pos.X - 1; u >= new_u; --u )
                    {
                        // Same scan as above but toward smaller u, snapping to u + 1.
                        t_acol = cFace.GetPixelColAt(u, new_v);

                         if( t_acol != UInt32.MaxValue )
                         {
                             if( last_black )
                             {
                                 ShiftBackToPos( u + 1, new_v );
                                 return true;
                             }

                             return false;
                         }
                         else
                         {
                             last_black = true;
                         }
                    }

                    return true;
                }
			}
			else
			{
                // Column branch: same rules as the row branch, scanning v along column new_u.
                if (Math.Abs(old_pos.Y - new_v) <= 1)
                {
                    // do simple add
                    t_acol = cFace.GetPixelColAt(new_u, new_v);

                    return (t_acol == UInt32.MaxValue);
                }
                else if (old_pos.Y < new_v)
                {
                    // Scan for a clear spot from bottom to top
                    for (int v = old_pos.Y + 1; v <= new_v; ++v)
                    {
                        t_acol = cFace.GetPixelColAt(new_u, v);

                        if (t_acol != UInt32.MaxValue)
                        {
                            if (last_black)
                            {
                                ShiftBackToPos(new_u, v - 1);
                                return true;
                            }

                            return false;
                        }
                        else
                        {
                            last_black = true;
                        }
                    }

                    return true;
                }
                else
                {
                    // Scan from top to bottom
                    for (int v = old_pos.Y - 1; v >= new_v; --v)
                    {
                        t_acol = cFace.GetPixelColAt(new_u, v);

                        if (t_acol != UInt32.MaxValue)
                        {
                            if (last_black)
                            {
                                ShiftBackToPos(new_u, v + 1);
                                return true;
                            }

                            return false;
                        }
                        else
                        {
                            last_black = true;
                        }
                    }

                    return true;
                }
            }
        }
		
        /// <summary>
        /// Applies add_vec to m_Pos and either validates the step on the current face or, if it
        /// left the [-1, 1] cube, clamps it to the boundary and moves onto the next face. Cut
        /// drawing, escape detection and the spark and smoke emitters all run from here, and
        /// m_DistVec ends as the net change, zero when the step was refused.
        /// </summary>
        void UpdatePos(Vector3 add_vec)
        {
            Vector3 ppPos = m_Pos;

            float u, v;
            CPoint2 t_prev_texpos = new CPoint2();

            // The pre-step UV and texel are taken first: DrawNewLines needs the UV as the segment
            // start, and the validity checks need the texel.
            CObjectOnCube.GetUVCoords(out u, out v, m_Pos, m_Directions, m_RotationPhase);
            CObjectOnCube.GetTextCoords(out t_prev_texpos.X, out t_prev_texpos.Y, m_Pos, m_Directions, m_RotationPhase);

            m_Pos = m_Pos + add_vec;

            // A zero add_vec skips every check, but the emitters and m_DistVec are still updated.
            if (ppPos != m_Pos)
            {
                // Still inside the cube, so the step stayed on the current face.
                if ((m_Pos.X <= 1f && m_Pos.X >= -1f) &&
                   (m_Pos.Y <= 1f && m_Pos.Y >= -1f) &&
                   (m_Pos.Z <= 1f && m_Pos.Z >= -1f))
                {
                    // On a line, a refused step restores the old position; IsValidMove may instead
                    // have snapped m_Pos onto the line.
                    if (m_PlayerMode == e_mode.e_MOnLine)
                    {
                        if (!IsValidMove(t_prev_texpos))
                        {
                            m_Pos = ppPos;
                        }
                    }
                    else if (m_PlayerMode == e_mode.e_MOnLineTryingToEscape)
                    {
                        // A valid escape starts the cut: the current face is copied into
                        // m_TempFaceTexture and the first segment is drawn from the pre-step UV.
                        // IsValidEscape may instead snap m_Pos back onto a line and refuse,
                        // leaving the decision to the line check below.
                        if (IsValidEscape(t_prev_texpos))
                        {
                            m_PlayerMode = e_mode.e_MNewLine;

                            // Copying our current texture into temporary area for drawing
                            m_TempFaceTexture.CopyFace(m_Ptr_FaceData[(int)m_Face_ID]);

                            m_TempFaceTexture.SetPlayerRotPhase(m_RotationPhase, m_Face_ID);

                            DrawNewLines(u, v);
                        }
                        else if( !IsValidMove( t_prev_texpos ) )
                        {
                            // Holding Cross does not stop travel along a line: a step that is not
                            // an escape is still checked as a line move.
                            m_Pos = ppPos;
                        }
                    }
                    else
                    {
                        // Already cutting: every step inside the face extends the line with no
                        // pixel check here; crossings are found by DrawNewLines.
                        DrawNewLines(u, v);
                    }
                }
                else if (m_Pos.X > 1f)
                {
                    // Leaving through x = 1: the position is clamped first, then the segment up to
                    // the edge is drawn while the old face, directions and phase are still
                    // current, and only then are the directions rebuilt and the face changed; in
                    // another order the segment would be drawn in the new face's coordinates. Only
                    // the first out-of-range axis in this chain is handled per call.
                    m_Pos.X = 1f;

                    if (m_PlayerMode == e_mode.e_MNewLine)
                    {
                        DrawNewLines(u, v);
                    }

                    // FixUpDirVecs needs the old face as dir_from, so it runs before m_Face_ID is
                    // overwritten; the other five branches follow the same order.
                    FixUpDirVecs(m_Face_ID, e_Face.e_FRight);
                    m_Face_ID = e_Face.e_FRight;
                }
                else if (m_Pos.X < -1f)
                {
                    m_Pos.X = -1f;

                    if (m_PlayerMode == e_mode.e_MNewLine)
                    {
                        DrawNewLines(u, v);
                    }

					FixUpDirVecs(m_Face_ID, e_Face.e_FLeft);
					m_Face_ID = e_Face.e_FLeft;
                }
                else if (m_Pos.Y < -1f)
                {
                    m_Pos.Y = -1f;

                    if (m_PlayerMode == e_mode.e_MNewLine)
                    {
                        DrawNewLines(u, v);
                    }

					FixUpDirVecs(m_Face_ID, e_Face.e_FBottom);
					m_Face_ID = e_Face.e_FBottom;
                }
                else if (m_Pos.Y > 1f)
                {
                    m_Pos.Y = 1f;

                    if (m_PlayerMode == e_mode.e_MNewLine)
                    {
                        DrawNewLines(u, v);
                    }

					FixUpDirVecs(m_Face_ID, e_Face.e_FTop);
					m_Face_ID = e_Face.e_FTop;
                }
                else if (m_Pos.Z < -1f)
                {
                    m_Pos.Z = -1f;

                    if (m_PlayerMode == e_mode.e_MNewLine)
                    {
                        DrawNewLines(u, v);
                    }

					FixUpDirVecs(m_Face_ID, e_Face.e_FBack);
					m_Face_ID = e_Face.e_FBack;
                }
                else if (m_Pos.Z > 1f)
                {
                    m_Pos.Z = 1f;

                    if (m_PlayerMode == e_mode.e_MNewLine)
                    {
                        DrawNewLines(u, v);
                    }

					FixUpDirVecs(m_Face_ID, e_Face.e_FFront);
					m_Face_ID = e_Face.e_FFront;
                }
            }

            // Run after every call, including refused steps, with the pre-step position giving the
            // spark direction.
            UpdateSparkEmitter(ppPos);
            UpdateSmokeEmitter();

            // Zero when the step was refused; includes any snap made by the validity checks.
            m_DistVec = m_Pos - ppPos;
        }

        /// <summary>
        /// Decides whether a step taken with Cross held leaves the line: it must be straight along
        /// a row or column and land on a pixel equal to 0xFF000000. If a texel beside the new one
        /// across the direction of travel is a line pixel, m_Pos snaps onto it and the escape is
        /// refused, so running alongside a line pulls the player back onto it. A step within one
        /// texel or one changing both u and v is refused.
        /// </summary>
        bool IsValidEscape( CPoint2 old_pos )
        {
            int new_u, new_v;
            CObjectOnCube.GetTextCoords(out new_u, out new_v, m_Pos, m_Directions, m_RotationPhase);

            // Escape clear pixels
            CCubixxFace cFace = m_Ptr_FaceData[(int)m_Face_ID];

            uint t_acol = cFace.GetPixelColAt(new_u, new_v);


            if (old_pos.X == new_u && old_pos.Y == new_v)
            {
                return false;
            }
			else if(old_pos.X == new_u)
			{
                // Column move: neighbours at u - 1 and u + 1 are only tested away from rows 0 and
                // 127, which matches the 128-texel bound on u below; at those rows only the target
                // pixel decides.
                if (new_v > 0 && new_v < 127)
                {
                    if (new_u - 1 >= 0)
                    {
                        uint t_col = cFace.GetPixelColAt(new_u - 1, new_v);

                        if (t_col == UInt32.MaxValue)
                        {
                            ShiftBackToPos(new_u - 1, new_v);
                            return false;
                        }
                    }

                    if (new_u + 1 < 128)
                    {
                        uint t_col = cFace.GetPixelColAt(new_u + 1, new_v);

                        if (t_col == UInt32.MaxValue)
                        {
                            ShiftBackToPos(new_u + 1, new_v);
                            return false;
                        }
                    }
                }
                
                // No line pixel beside the target, so the target pixel alone decides.
                return (t_acol == 0xFF000000);
			}
			else if(old_pos.Y == new_v)
			{
                // Row move: the same test with neighbours at v - 1 and v + 1, skipped at columns 0
                // and 127.
                if (new_u > 0 && new_u < 127)
                {
                    if (new_v - 1 >= 0)
                    {
                        uint t_col = cFace.GetPixelColAt(new_u, new_v - 1);

                        if (t_col == UInt32.MaxValue)
                        {
                            ShiftBackToPos(new_u, new_v - 1);
                            return false;
                        }
                    }

                    if (new_v + 1 < 128)
                    {
                        uint t_col = cFace.GetPixelColAt(new_u, new_v + 1);

                        if (t_col == UInt32.MaxValue)
                        {
                            ShiftBackToPos(new_u, new_v + 1);
                            return false;
                        }
                    }
                }

                return (t_acol == 0xFF000000);
			}
			
            // Both u and v changed, so the step is not straight and is refused.
            return false;
        }

        /// <summary>
        /// Rewrites m_Pos from texel (u, v) on the current face using the current directions and
        /// phase.
        /// </summary>
        void ShiftBackToPos(int u, int v)
        {
            CObjectOnCube.FindWorldSpaceFromTextureCoord(ref m_Pos, u, v, m_Directions, m_RotationPhase);
        }

        /// <summary>
        /// Adds the segment from the pre-step UV to the current position into m_TempFaceTexture
        /// unless FindIntersectPoint reports a crossing with lines already there. A crossing with
        /// its out flag set kills the player; any other crossing ends the segment at the crossing
        /// texel, returns to OnLine and nukes the enclosed area.
        /// </summary>
        void DrawNewLines(float old_uv_x, float old_uv_y)
        {
            float t_new_uv_x, t_new_uv_y;

            CObjectOnCube.GetUVCoords( out t_new_uv_x , out t_new_uv_y , m_Pos , m_Directions , m_RotationPhase );

            int told_u, told_v, tnew_u, tnew_v;

            // UVs are scaled by 128 and truncated to texels; for example 0.5 gives 64 and 0.999
            // gives 127.
            told_u = (int)(old_uv_x * 128f);
            told_v = (int)(old_uv_y * 128f);

            CObjectOnCube.GetTextCoords( out tnew_u , out tnew_v , m_Pos , m_Directions , m_RotationPhase );

            bool sui = false;

            // An X below zero in the result means no crossing was found.
            CPoint2 escpos = m_TempFaceTexture.FindIntersectPoint( told_u, told_v, tnew_u, tnew_v, out sui );

            // No crossing: the segment is drawn with colour 0xFF00ABFF and the cut continues.
            if( escpos.X < 0 )
            {
                m_TempFaceTexture.AddLine( old_uv_x , old_uv_y , t_new_uv_x , t_new_uv_y , 0xFF00ABFF, true );

                return;
            }
            
            // Checked only once a crossing was found; no segment is drawn, KillPlayer respawns the
            // player, and m_Suicide lets the caller tell this death apart through DidSuicide. The
            // real face is unchanged, as the line so far exists only in the copy.
            if( sui )
            {
                KillPlayer();

                m_Suicide = true;

                return;
            }

            // The crossing texel is turned back into UV by dividing by 128, so the closing segment
            // ends on the line it met; texel 64 gives 0.5.
            t_new_uv_x = escpos.X / 128f;
            t_new_uv_y = escpos.Y / 128f;

            m_TempFaceTexture.AddLine(old_uv_x, old_uv_y, t_new_uv_x, t_new_uv_y, 0xFF00ABFF, true);

            // OnLine is set before NukeArea, so the player continues on the line after the area is
            // removed.
            m_PlayerMode = e_mode.e_MOnLine;
                
            m_NukedArea = true;
            NukeArea();
        }
		
        /// <summary>
        /// Has the face copy compute the area cut off by the finished line, using the EC point of
        /// the real face whose id the copy carries. A nonzero result replaces the real current face
        /// with the copy after the exploding face has been built from both; a zero result leaves
        /// the real face as it was.
        /// </summary>
        void NukeArea()
        {
            CPoint2 t_ec = m_Ptr_FaceData[(int)m_TempFaceTexture.GetFaceID()].GetECPoint();

            m_TempFaceTexture.SetECPoint(t_ec.X, t_ec.Y);

            // Kept in m_AreaNuked for GetNukeArea.
            m_AreaNuked = m_TempFaceTexture.NukeArea();

            if (m_AreaNuked != 0)
            {
                CCubixxFace t_face = m_Ptr_FaceData[(int)m_Face_ID];

                // Built from the real face before CopyFace overwrites it, so the explosion
                // receives both the old and the new texture.
                m_ExplodingFace.SetUpTextureFromCubixxFace(t_face, m_TempFaceTexture);

                m_ExplodingFace.ExplodeFace(m_Face_ID);

                // From here on, line checks on this face use the texture with the new line.
                t_face.CopyFace(m_TempFaceTexture);

                CSoundEngine.PlaySample(m_SFX_NukeArea, false);
            }
        }
		
        /// <summary>
        /// While cutting, starts smoke at the player with a drift of ±0.05 per axis and an
        /// acceleration of 0.25 to 0.5 times slot 2, the vector Update uses for Up; otherwise stops
        /// it.
        /// </summary>
        void UpdateSmokeEmitter()
        {
            if (m_PlayerMode == e_mode.e_MNewLine)
            {
                m_PtrPESmoke.Start(uint.MaxValue);

                m_PtrPESmoke.m_MinPos.X = m_Pos.X;
                m_PtrPESmoke.m_MinPos.Y = m_Pos.Y;
                m_PtrPESmoke.m_MinPos.Z = m_Pos.Z;

                m_PtrPESmoke.m_MaxPos.X = m_Pos.X;
                m_PtrPESmoke.m_MaxPos.Y = m_Pos.Y;
                m_PtrPESmoke.m_MaxPos.Z = m_Pos.Z;

                m_PtrPESmoke.m_MinVel.X = -0.05f;
                m_PtrPESmoke.m_MaxVel.X = 0.05f;

                m_PtrPESmoke.m_MinVel.Y = -0.05f;
                m_PtrPESmoke.m_MaxVel.Y = 0.05f;

                m_PtrPESmoke.m_MinVel.Z = -0.05f;
                m_PtrPESmoke.m_MaxVel.Z = 0.05f;

                // Exact ±1 coordinates, guaranteed by the clamp in UpdatePos, mark the face
                // normal; drift along it is zeroed so smoke moves in the face plane, and on an
                // edge two axes are zeroed.
                if (m_Pos.X == 1f || m_Pos.X == -1f)
                {
                    m_PtrPESmoke.m_MinVel.X = 0f;
                    m_PtrPESmoke.m_MaxVel.X = 0f;
                }
                if (m_Pos.Y == 1f || m_Pos.Y == -1f)
                {
                    m_PtrPESmoke.m_MinVel.Y = 0f;
                    m_PtrPESmoke.m_MaxVel.Y = 0f;
                }
                if (m_Pos.Z == 1f || m_Pos.Z == -1f)
                {
                    m_PtrPESmoke.m_MinVel.Z = 0f;
                    m_PtrPESmoke.m_MaxVel.Z = 0f;
                }


                // Slot 2 changes with face and phase, so the smoke always rises along the current
                // Up input direction.
                m_PtrPESmoke.m_MaxAccel.X = m_Directions[2].X * 0.5f;
                m_PtrPESmoke.m_MaxAccel.Y = m_Directions[2].Y * 0.5f;
                m_PtrPESmoke.m_MaxAccel.Z = m_Directions[2].Z * 0.5f;

                m_PtrPESmoke.m_MinAccel.X = m_Directions[2].X * 0.25f;
                m_PtrPESmoke.m_MinAccel.Y = m_Directions[2].Y * 0.25f;
                m_PtrPESmoke.m_MinAccel.Z = m_Directions[2].Z * 0.25f;

            }
            else
            {
                m_PtrPESmoke.Stop();
            }
        }
				
		/// <summary>
		/// While cutting, starts sparks at the player flying back against the last step; otherwise
		/// stops them. The step is scaled by 50 and halved to give one velocity bound, and the
		/// other bound is 1 further in the same sign.
		/// </summary>
		void UpdateSparkEmitter(Vector3 old_pos)
        {
            if (m_PlayerMode == e_mode.e_MNewLine)
            {
                m_PtrPESparks.Start(uint.MaxValue);
                m_PtrPESparks.m_MinPos.X = m_Pos.X;
                m_PtrPESparks.m_MinPos.Y = m_Pos.Y;
                m_PtrPESparks.m_MinPos.Z = m_Pos.Z;

                m_PtrPESparks.m_MaxPos.X = m_Pos.X;
                m_PtrPESparks.m_MaxPos.Y = m_Pos.Y;
                m_PtrPESparks.m_MaxPos.Z = m_Pos.Z;

                // Example: a step of +0.0125 in X gives scaled 0.625, MinVel.X -0.3125 and
                // MaxVel.X -1.3125.
                Vector3 scaled_pos = (m_Pos - old_pos) * 50.0f;

                m_PtrPESparks.m_MinVel.X = -scaled_pos.X / 2.0f;
                m_PtrPESparks.m_MinVel.Y = -scaled_pos.Y / 2.0f;
                m_PtrPESparks.m_MinVel.Z = -scaled_pos.Z / 2.0f;

                m_PtrPESparks.m_MaxVel.X = m_PtrPESparks.m_MinVel.X;
                m_PtrPESparks.m_MaxVel.Y = m_PtrPESparks.m_MinVel.Y;
                m_PtrPESparks.m_MaxVel.Z = m_PtrPESparks.m_MinVel.Z;

                // sp_range widens each moving axis away from zero, keeping both bounds on the same
                // side.
                float sp_range = 1f;

                if (m_PtrPESparks.m_MinVel.X > 0f)
                {
                    m_PtrPESparks.m_MaxVel.X = m_PtrPESparks.m_MinVel.X + sp_range;
                }
                else if (m_PtrPESparks.m_MinVel.X < 0f)
                {
                    m_PtrPESparks.m_MaxVel.X = m_PtrPESparks.m_MinVel.X - sp_range;
                }
                else
                {
                    // An axis with no movement gets a symmetric spread of ±0.8 instead, so sparks
                    // fan out sideways.
                    m_PtrPESparks.m_MinVel.X = -0.8f;
                    m_PtrPESparks.m_MaxVel.X = 0.8f;
                }

                if (m_PtrPESparks.m_MinVel.Y > 0f)
                {
                    m_PtrPESparks.m_MaxVel.Y = m_PtrPESparks.m_MinVel.Y + sp_range;
                }
                else if (m_PtrPESparks.m_MinVel.Y < 0f)
                {
                    m_PtrPESparks.m_MaxVel.Y = m_PtrPESparks.m_MinVel.Y - sp_range;
                }
                else
                {
                    m_PtrPESparks.m_MinVel.Y = -0.8f;
                    m_PtrPESparks.m_MaxVel.Y = 0.8f;
                }


                if (m_PtrPESparks.m_MinVel.Z > 0f)
                {
                    m_PtrPESparks.m_MaxVel.Z = m_PtrPESparks.m_MinVel.Z + sp_range;
                }
                else if (m_PtrPESparks.m_MinVel.Z < 0f)
                {
                    m_PtrPESparks.m_MaxVel.Z = m_PtrPESparks.m_MinVel.Z - sp_range;
                }
                else
                {
                    m_PtrPESparks.m_MinVel.Z = -0.8f;
                    m_PtrPESparks.m_MaxVel.Z = 0.8f;
                }

                // Axes at exactly ±1, the face normal, get zero velocity so sparks stay in the
                // face plane.
                if (m_Pos.X == 1f || m_Pos.X == -1f)
                {
                    m_PtrPESparks.m_MinVel.X = 0f;
                    m_PtrPESparks.m_MaxVel.X = 0f;
                }
                if (m_Pos.Y == 1f || m_Pos.Y == -1)
                {
                    m_PtrPESparks.m_MinVel.Y = 0f;
                    m_PtrPESparks.m_MaxVel.Y = 0f;
                }
                if (m_Pos.Z == 1f || m_Pos.Z == -1f)
                {
                    m_PtrPESparks.m_MinVel.Z = 0f;
                    m_PtrPESparks.m_MaxVel.Z = 0f;
                    return;
                }


            }
            else
            {
                m_PtrPESparks.Stop();
            }
        }

    }
}
