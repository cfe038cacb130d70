// Stand-in for the PlayStation Mobile SDK renderer: it keeps the state it is given and draws nothing.
using System;
using System.IO;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core
{
	/// <summary>Maps a device path under /Application/ to Application/ in the program's folder.</summary>
	static class ApplicationFile
	{
		public static string Find(string path)
		{
			string local = Path.Combine(AppContext.BaseDirectory, path.TrimStart('/'));
			if (!File.Exists(local))
			{
				throw new FileNotFoundException("Resource not found", path);
			}
			return local;
		}
	}
}

namespace Sce.PlayStation.Core.Graphics
{
	public enum EnableMode { ScissorTest, Blend, CullFace, DepthTest }
	public enum CullFaceMode { Back }
	public enum CullFaceDirection { Cw, Ccw }
	public enum BlendFuncMode { Add }
	public enum BlendFuncFactor { SrcAlpha, One, OneMinusSrcAlpha }
	public enum DepthFuncMode { Always, LEqual }
	public enum DrawMode { Triangles, TriangleStrip, Lines }
	[Flags] public enum ClearMask { All = 7 }
	public enum VertexFormat { Float2, Float3, Float4 }
	public enum PixelFormat { Rgba }
	public enum PixelBufferOption { None }

	public struct DepthFunc
	{
		public DepthFuncMode Mode;
		public bool WriteMask;
	}

	public class FrameBuffer
	{
		/// <summary>
		/// This stub fixes the screen at 960 by 544, whereas the SDK's frame buffer reports the
		/// size of the display it runs on.
		/// </summary>
		public ImageRect Rectangle { get; } = new ImageRect(0, 0, 960, 544);
	}

	public class GraphicsContext
	{
		DepthFunc m_DepthFunc = new DepthFunc { Mode = DepthFuncMode.LEqual, WriteMask = true };

		public FrameBuffer Screen { get; } = new FrameBuffer();

		public ImageRect GetViewport() { return Screen.Rectangle; }
		public void SetScissor(ImageRect r) { }
		public void Enable(EnableMode m) { }
		public void Disable(EnableMode m) { }
		public void SetCullFace(CullFaceMode m, CullFaceDirection d) { }
		public void SetBlendFunc(BlendFuncMode m, BlendFuncFactor src, BlendFuncFactor dst) { }
		public void SetClearColor(float r, float g, float b, float a) { }
		public DepthFunc GetDepthFunc() { return m_DepthFunc; }
		public void SetDepthFunc(DepthFunc f) { m_DepthFunc = f; }
		public void SetDepthFunc(DepthFuncMode m, bool write) { m_DepthFunc = new DepthFunc { Mode = m, WriteMask = write }; }
		public void SetShaderProgram(ShaderProgram p) { }
		public void SetTexture(int unit, Texture2D t) { }
		public void SetVertexBuffer(int stream, VertexBuffer vb) { }
		public void Clear(ClearMask m) { }
		public void DrawArrays(DrawMode m, int first, int count) { }
		public void SwapBuffers() { }
	}

	public class Texture2D
	{
		/// <summary>
		/// This stub only checks that the file exists, whereas the SDK's constructor loads the
		/// image into the texture.
		/// </summary>
		public Texture2D(string path, bool mipmap) { ApplicationFile.Find(path); }
		public Texture2D(int w, int h, bool mipmap, PixelFormat f, PixelBufferOption o) { }
		// Keeps a copy of what was uploaded, as the GPU would.
		uint[] m_Pixels;
		public void SetPixels(int level, uint[] pixels) { m_Pixels = (uint[])pixels.Clone(); }
	}

	public class ShaderProgram
	{
		public ShaderProgram(string path) { ApplicationFile.Find(path); }
		public void SetUniformBinding(int index, string name) { }
		/// <summary>
		/// Uniform values are dropped in this stub, unlike the SDK, which passes them on to the
		/// shader.
		/// </summary>
		public void SetUniformValue(int index, ref Matrix4 m) { }
		public void SetUniformValue(int index, ref Vector4 v) { }
		public void SetUniformValue(int index, float f) { }
	}

	public class VertexBuffer
	{
		public VertexBuffer(int count, params VertexFormat[] formats) { VertexCount = count; }
		public int VertexCount { get; }
		public void SetVertices(int stream, Array data) { }
		public void SetVertices(int stream, Array data, int to, int from, int count) { }
		public void Dispose() { }
	}
}
