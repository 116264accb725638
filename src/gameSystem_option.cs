// Pieces of the option, help and quit screens that no file declares.
public partial class gameSystem
{
	/// <summary>
	/// A cut table of count patterns (five shorts each: u, v, w, h, attribute, the form
	/// image_ptn_tbl_set reads), all empty except the given rows: { pattern, u, v, w, h, attribute }.
	/// </summary>
	private static short[] cut_tbl_make(int count, params short[][] rows)
	{
		short[] tbl = new short[count * 5];
		foreach (short[] row in rows)
		{
			System.Array.Copy(row, 1, tbl, row[0] * 5, 5);
		}
		return tbl;
	}
}
