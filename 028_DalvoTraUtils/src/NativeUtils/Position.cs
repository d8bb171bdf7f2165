namespace DalvoTra.NativeUtils
{
	/// <summary>
	/// A place on the console: column X and row Y.
	/// </summary>
	public struct Position
	{
		public int X;
		public int Y;

		public Position(int x, int y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// The later of the two positions in reading order: the lower row, or on the same row the
		/// column further right.
		/// </summary>
		public Position Max(Position other)
		{
			if (other.Y > Y || (other.Y == Y && other.X > X))
				return other;
			return this;
		}
	}
}
