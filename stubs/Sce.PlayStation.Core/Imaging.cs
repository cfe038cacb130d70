// Stand-in for the PlayStation Mobile SDK: the image rectangle the game reads.
namespace Sce.PlayStation.Core.Imaging
{
	public struct ImageRect
	{
		public int X, Y, Width, Height;

		public ImageRect(int x, int y, int w, int h) { X = x; Y = y; Width = w; Height = h; }
	}
}
