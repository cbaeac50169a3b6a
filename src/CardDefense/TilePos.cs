using System;

namespace CardDefense
{
	/// <summary>
	/// A floor tile by column (x) and row (y). Null (-1, -1) marks no tile.
	/// </summary>
	[Serializable]
	public struct TilePos
	{
		public int x;
		public int y;

		public static readonly TilePos Null = new TilePos(-1, -1);

		public TilePos(int iX, int iY)
		{
			x = iX;
			y = iY;
		}

		public static bool operator ==(TilePos a, TilePos b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(TilePos a, TilePos b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is TilePos && this == (TilePos)obj;
		}

		public override int GetHashCode()
		{
			return x * 397 ^ y;
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", x, y);
		}
	}
}
