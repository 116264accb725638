using System.Collections.Generic;
using UnityEngine;

namespace Gatya
{
	/// <summary>
	/// The reveal of a multi-pull (gatya_play, gameSystem_gatya_play_top_obj.cs) and the list of its results, which the result
	/// screen (gameSystem_kakin_menu_draw.cs) lays out in two rows and lets the player browse.
	/// The reveal sends the results out of the centre one after another, REVEAL_STEP seconds apart,
	/// each taking REVEAL_TIME seconds to reach its place in the result layout. It runs by the
	/// clock: the screen asks endAnimation every frame while it plays, which moves the results on
	/// and reports the end. EndAnimation (the skip) puts every result in its place at once.
	/// </summary>
	public class Object
	{
		const float REVEAL_STEP = 0.25f;
		const float REVEAL_TIME = 0.5f;
		// Result tiles: the result screen draws a 96 px tile (its touch area is 84 px inset by 6)
		// and lays the tiles RESULT_W apart. The first row lies RESULT_ROW0 below the centre, under
		// the 185..415 text window, and the second RESULT_ROW_H below it, so a full row of six
		// spans 168..792 and the rows 420..626 for the centre (480, 320).
		const int RESULT_TILE = 96;
		const int RESULT_W = 104;
		const int RESULT_ROW0 = 100;
		const int RESULT_ROW_H = 110;

		readonly GameObject root;
		readonly List<Item> list = new List<Item>();
		readonly List<GameObject> item_obj = new List<GameObject>();
		float start_time;
		bool started;
		bool ended;
		int select_idx;

		Object(int x, int y, int kind)
		{
			// kind is the pull's type: 243 for weapons, 244 for items.
			root = new GameObject("gatya" + kind);
			root.transform.position = new Vector3(x, y, 0f);
		}

		/// <summary>Makes the reveal centred on the screen point (x, y).</summary>
		public static Object Init(int x, int y, int kind)
		{
			return new Object(x, y, kind);
		}

		/// <summary>Adds the next result.</summary>
		public void SetItemList(Item item)
		{
			GameObject obj = new GameObject("gatya_item" + list.Count);
			obj.transform.parent = root.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(false);
			list.Add(item);
			item_obj.Add(obj);
		}

		/// <summary>Starts (or restarts) the reveal with the results added so far.</summary>
		public void StartAnimation()
		{
			start_time = Time.time;
			started = true;
			ended = false;
			select_idx = 0;
			foreach (GameObject obj in item_obj) {
				obj.transform.localPosition = Vector3.zero;
				obj.SetActive(false);
			}
		}

		/// <summary>Ends the reveal at once, every result in its place.</summary>
		public void EndAnimation()
		{
			ended = true;
			for (int i = 0; i < item_obj.Count; i++) {
				item_obj[i].transform.localPosition = result_ofs(i);
				item_obj[i].SetActive(true);
			}
		}

		/// <summary>True once the reveal is over; asking moves the reveal on to the present time.</summary>
		public bool endAnimation
		{
			get {
				if (started && !ended) {
					reveal_step();
				}
				return ended;
			}
		}

		public void Destroy()
		{
			foreach (GameObject obj in item_obj) {
				UnityEngine.Object.Destroy(obj);
			}
			item_obj.Clear();
			UnityEngine.Object.Destroy(root);
		}

		public List<Item> GetList()
		{
			return list;
		}

		/// <summary>The browsed result. The screen moves it by ±1 and ±row, so it is kept inside the list.</summary>
		public int select
		{
			get { return select_idx; }
			set {
				select_idx = value;
				if (select_idx > list.Count - 1) {
					select_idx = list.Count - 1;
				}
				if (select_idx < 0) {
					select_idx = 0;
				}
			}
		}

		/// <summary>
		/// Left edge of result idx's tile, for the centre x cx. The first row holds the first half of
		/// the results, rounded up (6 of 11), the second row the rest; each row is centred.
		/// </summary>
		public int GetResultPosX(int idx, int cx)
		{
			int first = list.Count / 2 + list.Count % 2;
			int row_n = idx < first ? first : list.Count - first;
			int col = idx < first ? idx : idx - first;
			return cx - (row_n * RESULT_W - (RESULT_W - RESULT_TILE)) / 2 + col * RESULT_W;
		}

		/// <summary>Top edge of result idx's tile, for the centre y cy.</summary>
		public int GetResultPosY(int idx, int cy)
		{
			int first = list.Count / 2 + list.Count % 2;
			return cy + RESULT_ROW0 + (idx < first ? 0 : RESULT_ROW_H);
		}

		Vector3 result_ofs(int idx)
		{
			return new Vector3(GetResultPosX(idx, 0), GetResultPosY(idx, 0), 0f);
		}

		void reveal_step()
		{
			float t0 = Time.time - start_time;
			for (int i = 0; i < item_obj.Count; i++) {
				float t = t0 - i * REVEAL_STEP;
				item_obj[i].SetActive(t >= 0f);
				item_obj[i].transform.localPosition = Vector3.Lerp(Vector3.zero, result_ofs(i), Mathf.Clamp01(t / REVEAL_TIME));
			}
			if (t0 >= (item_obj.Count - 1) * REVEAL_STEP + REVEAL_TIME) {
				ended = true;
			}
		}
	}

	/// <summary>
	/// One result: its rarity tier, what it is (below 180 a weapon entry in scr_hensu[1700 + id],
	/// from 180 up an item id) and the line the result screen shows for it.
	/// </summary>
	public class Item
	{
		public int Rarity { get; private set; }
		public int ItemID { get; private set; }
		public string text = "";

		public Item(int rarity, int itemId)
		{
			Rarity = rarity;
			ItemID = itemId;
		}
	}
}
