namespace Common
{
	/// <summary>
	/// An integer rectangle with XNA/MonoGame semantics: Right and Bottom are exclusive
	/// (X + Width, Y + Height), and Contains tests X &lt;= x &lt; Right, Y &lt;= y &lt; Bottom.
	/// </summary>
	public struct Rectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public int Left
		{
			get { return X; }
		}

		public int Right
		{
			get { return X + Width; }
		}

		public int Top
		{
			get { return Y; }
		}

		public int Bottom
		{
			get { return Y + Height; }
		}

		public Point Center
		{
			get { return new Point(X + Width / 2, Y + Height / 2); }
		}

		public bool Contains(Vector2 v)
		{
			return X <= v.X && v.X < X + Width && Y <= v.Y && v.Y < Y + Height;
		}

		public override string ToString()
		{
			return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}";
		}
	}
}
