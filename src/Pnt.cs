namespace Pnt
{
	/// <summary>
	/// A point in whole pixels. The route calls of GSYS return one: next_map_posi_get and
	/// next_map_posi_ctrl give (-1, -1) for "no point".
	/// </summary>
	public struct Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
