// Pieces of the field menu (items, equipment, memo, records, customise, status, strategy,
// system, farm, monster book) that no file declares.
public partial class gameSystem
{
	/// <summary>
	/// The item description table: two lines per item number (320 + KEY_DIR_ALL items), empty
	/// except the given entries { item, line 0, line 1 }.
	/// </summary>
	private static string[] item_setumei_make(params object[] rows)
	{
		string[] tbl = new string[(320 + KEY_DIR_ALL) * 2];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = string.Empty;
		}
		for (int i = 0; i + 2 < rows.Length; i += 3)
		{
			tbl[(int)rows[i] * 2] = (string)rows[i + 1];
			tbl[(int)rows[i] * 2 + 1] = (string)rows[i + 2];
		}
		return tbl;
	}

	/// <summary>
	/// soubi_kouka_tbl: a row { effect, second effect, value, second value } for each equipment
	/// item 100-379, none with an effect (-1).
	/// </summary>
	private static int[][] soubi_kouka_tbl_make()
	{
		int[][] tbl = new int[280][];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = new int[] { -1, -1, 0, 0 };
		}
		return tbl;
	}

	/// <summary>
	/// A quest table for quests 0-95 (quest_narabi_tbl): the given entries from quest 0, the rest
	/// empty.
	/// </summary>
	private static T[] quest_tbl_make<T>(params T[] rows)
	{
		T[] tbl = new T[96];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = i < rows.Length ? rows[i] : quest_tbl_empty<T>();
		}
		return tbl;
	}

	private static T quest_tbl_empty<T>()
	{
		if (typeof(T) == typeof(string))
		{
			return (T)(object)string.Empty;
		}
		return (T)(object)new string[0];
	}
}
