/*
 * Loads six shader programs once into a static singleton and exposes static calls to select one on
 * the graphics context and set its uniforms. SetUp must store the context before SwitchShader is
 * used. The uniform setters work on the programs directly and need no context.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace Cubixx_Mobile
{
	public class CShaderManager
	{
		static readonly CShaderManager _instance = new CShaderManager();
		/// <summary>
		/// Every program binds WorldViewProj to uniform index 0, which lets SetShaderMatrix use
		/// index 0 for any shader. Indices 1 and above differ from program to program.
		/// </summary>
		private CShaderManager()
		{		     
			m_Shaders[0] = new ShaderProgram("/Application/shaders/Simple.cgx");
			m_Shaders[1] = new ShaderProgram("/Application/shaders/Fade.cgx");
			m_Shaders[2] = new ShaderProgram("/Application/shaders/Particle.cgx");		
			m_Shaders[3] = new ShaderProgram("/Application/shaders/LavaBall.cgx");
			m_Shaders[4] = new ShaderProgram("/Application/shaders/InsideCube.cgx");
			m_Shaders[5] = new ShaderProgram("/Application/shaders/WhiteFade.cgx");

			m_Shaders[0].SetUniformBinding(0,"WorldViewProj");		
			
			m_Shaders[1].SetUniformBinding(0,"WorldViewProj");
			m_Shaders[1].SetUniformBinding(1,"AlphaFade");		

			m_Shaders[2].SetUniformBinding(0,"WorldViewProj");

			m_Shaders[3].SetUniformBinding(0,"WorldViewProj");
			m_Shaders[3].SetUniformBinding(1,"UV_Offsets");
			m_Shaders[3].SetUniformBinding(2,"DiffColourMod");
			m_Shaders[3].SetUniformBinding(3,"GlowColourMod");

			m_Shaders[4].SetUniformBinding(0,"WorldViewProj");
			m_Shaders[4].SetUniformBinding(1,"LightColour");

			m_Shaders[5].SetUniformBinding(0,"WorldViewProj");
			m_Shaders[5].SetUniformBinding(1,"AlphaFade");		
		}
		
		//enums must match the order they are loaded in the constructor
		public enum e_Shaders
		{
			e_BasicShader,
			e_FadeShader,
			e_ParticleShader,		
			e_LavaShader,		
			e_InsideCubeShader,
			e_WhiteFadeShader,
			e_ShaderCount,
		};
		
		//set up
		public static void SetUp(GraphicsContext gfx)
		{
			_instance.m_Ptr_GraphicsContext = gfx;
		}
		
		public static void SwitchShader(e_Shaders shader_id)
		{
			// The enum value indexes the array directly, so e_ShaderCount is out of range here.
			_instance.m_Ptr_GraphicsContext.SetShaderProgram(_instance.m_Shaders[(int)shader_id]);				
			_instance.m_CurrentShader = shader_id;
		}

		public static e_Shaders GetCurrentShaderID()
		{
			return _instance.m_CurrentShader;
		}

		//set the world view proj matrix for any shader program
		public static void SetShaderMatrix(e_Shaders shader_id, ref Matrix4 wvp_mat)
		{
			// This writes the program's uniform even when that program is not the active one.
			_instance.m_Shaders[(int)shader_id].SetUniformValue(0,ref wvp_mat);				
		}	

		/// <summary>
		/// Sets the fade program's AlphaFade uniform, whichever shader is currently active.
		/// </summary>
		public static void SetFadeShaderAlpha(float a)
		{
			_instance.m_Shaders[(int)e_Shaders.e_FadeShader].SetUniformValue(1,a);	

		}

		public static void SetLavaShaderParams(Vector2 diff_uv_off, Vector2 glow_uv_off,
			Vector4 diffcol, Vector4 glowcol)
		{
			// Both offsets are packed into one vector: the diffuse UV goes in x and y, and the
			// glow UV goes in z and w.
			Vector4 tmp = new Vector4(diff_uv_off,glow_uv_off);
			_instance.m_Shaders[(int)e_Shaders.e_LavaShader].SetUniformValue(1,ref tmp);	
			_instance.m_Shaders[(int)e_Shaders.e_LavaShader].SetUniformValue(2,ref diffcol);	
			_instance.m_Shaders[(int)e_Shaders.e_LavaShader].SetUniformValue(3,ref glowcol);

		}
		public static void SetInsideCubeShaderParams(Vector4 light_col)
		{
			_instance.m_Shaders[(int)e_Shaders.e_InsideCubeShader].SetUniformValue(1,ref light_col);
		}

		public static void SetWhiteFadeShaderAlpha(float a)
		{
			_instance.m_Shaders[(int)e_Shaders.e_WhiteFadeShader].SetUniformValue(1,a);	
		}

		/// <summary>
		/// Starts at e_ShaderCount, meaning no shader has been selected yet.
		/// </summary>
		private e_Shaders m_CurrentShader = e_Shaders.e_ShaderCount;		
		private GraphicsContext m_Ptr_GraphicsContext;
		ShaderProgram[] m_Shaders = new ShaderProgram[(int)e_Shaders.e_ShaderCount];
	}
}
