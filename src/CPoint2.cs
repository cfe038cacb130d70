namespace Cubixx_Mobile
{
	/// <summary>
	/// A texel position on a cube face. The fields are public so they can be passed as out
	/// arguments.
	/// </summary>
	public class CPoint2
	{
		public int X;
		public int Y;

		public CPoint2()
		{
		}

		public CPoint2(int x, int y)
		{
			X = x;
			Y = y;
		}
	}
}
