/*
 * Draws menu and checkpoint buttons and registers a tap rectangle for each through sys_key_req.
 * Sprites shrink while their key is held and fade by a saved percentage. Pattern sizes come from
 * get_ptn_width/get_ptn_height, which read GameLib.all_ptn. The other helpers map tap key bits to
 * indices, turn an analog slider position into a list start index and draw its bar, load bust
 * images into pattern slots, and record the player's tap-to-move target. State is shared through
 * the GameLib instance, shared_data and sys_save.
 */
using UnityEngine;

/// <summary>
/// 描画・セーブ・トロフィー・フォント・サウンド・画像・シェーダー等
/// ゲームで使う大部分の機能を提供するクラス
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Draws one menu item at (x, y) and, for most items, registers key_req's tap area. key_req
	/// also indexes key_idx_flg_tbl to test whether the key is held. menu_item_sel matters only in
	/// the generic branch, where its low bit picks the table column.
	/// </summary>
	private void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
	{
		// Indexed by menu_item_type in the generic branch. A negative entry skips the shadow draw,
		// and di/dp then stay 0.
		int[] shadow_tbl = new int[]{
			-1,
			-1,
			-1,
			-1,
			-1,
			-1
		};
		// Rows are indexed by menu_item. Columns 0 and 1 hold pattern numbers chosen by
		// menu_item_sel & 1. Column 2 indexes sftKeyTbl for a text label. -1 means nothing is
		// drawn.
		int[][] menu_ckpt_tbl = new int[][]{
			new int[]{-1, -1, 3},
			new int[]{-1, -1, -1},
			new int[]{304, 304, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{71, 71, KEY_DIR_27},
			new int[]{58, 58, -1},
			new int[]{-1, -1, -1},
			new int[]{70, 70, KEY_DIR_SC_UP},
			new int[]{61, 61, KEY_DIR_SC_DN},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1},
			new int[]{-1, -1, -1}
		};
		
		int i;
		int di;
		int dp;
		// cnt is the alpha percentage and br the scale percentage passed to draw_ptn_sub2; both
		// start at 100.
		int cnt = 100;
		int br = 100;
		int cut_x = 0;
		int cut_y = 0;
		
		if (app.cock_half_wait < KEY_DIR_26)
		{
			cnt = app.cock_draw_alpha;
		}
		else
		{
			cnt = (app.cock_draw_alpha==100)?(100):(app.cock_draw_alpha);
		}
		// Scales alpha by the percentage in sys_save[141]; for example alpha 80 with a setting of
		// 50 gives 40.
		cnt = cnt * app.sys_save[141] / 100;
		
		// While the item's key bit is set in app.joy, the sprite is drawn at KEY_ALL_WORK_IDX
		// percent scale to show it pressed.
		if (key_req != 0 && (app.joy & key_idx_flg_tbl[key_req]) != 0)
		{
			br = KEY_ALL_WORK_IDX;
		}
		
		// Items 0 and 3 draw pattern 69 only while soft_key_ret_hide is 0. When it is hidden, no
		// tap area is registered either.
		if (menu_item == 0 || menu_item == 3)
		{
			if (app.soft_key_ret_hide == 0)
			{
				if (br != 100)
				{
					di = get_ptn_width(app, 69);
					dp = get_ptn_height(app, 69);
					// Keeps the shrunken sprite centred: a width of 80 at br 90 draws 72 wide, so
					// x moves right by (80 - 72) / 2 = 4.
					cut_x = (di - (di * br / 100)) / 2;
					cut_y = (dp - (dp * br / 100)) / 2;
				}
				// i is the colour percentage passed to draw_ptn_sub2. It stays 100 when
				// sys_save[KEY_DIR_17] is nonzero; otherwise it comes from b_icade_col_par_get
				// during battle phases 2, 6 and 7, and from icade_col_par_get(0) otherwise.
				if (app.sys_save[KEY_DIR_17] == 0)
				{
					if (app.battle_flg && (app.btl_pha == 2 || app.btl_pha == 6 || app.btl_pha == 7))
					{
						i = b_icade_col_par_get();
					}
					else
					{
						i = icade_col_par_get(0);
					}
				}
				else
				{
					i = 100;
				}
				// This branch uses alpha 100, not cnt, so the sys_save[141] fade does not apply
				// here.
				draw_ptn_sub2(app, 69, (x + cut_x), (y + cut_y), br, br, 0, 100, i, 0, 0, 0, 0, 0, 0);
				// Sizes are re-read unscaled, so the tap area covers the full sprite even while it
				// is drawn shrunk.
				di = get_ptn_width(app, 69);
				dp = get_ptn_height(app, 69);
				if (key_req != 0)
				{
					sys_key_req(key_req, x, y, di, dp, 1, 2);
				}
			}
		}
		else if (menu_item == KEY_DIR_21)
		{
			// Pattern 58 is drawn 10 px inside (x, y). Its tap area is a fixed 90x90 box starting
			// at x - KEY_DIR_6, not the sprite size.
			if (br != 100)
			{
				di = get_ptn_width(app, 58);
				dp = get_ptn_height(app, 58);
				cut_x = (di - (di * br / 100)) / 2;
				cut_y = (dp - (dp * br / 100)) / 2;
			}
			// With a key the sprite gets colour 100; without one it gets KEY_DIR_ANA_ALL as its
			// colour value.
			if (key_req != 0)
			{
				draw_ptn_sub2(app, 58, ((x + 10) + cut_x), ((y + 10) + cut_y), br, br, 0, cnt, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(key_req, (x - KEY_DIR_6), y, 90, 90, 1, 2);
			}
			else
			{
				draw_ptn_sub2(app, 58, ((x + 10) + cut_x), ((y + 10) + cut_y), br, br, 0, cnt, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
			}
		}
		else if (menu_item == 2)
		{
			// Item 2 takes its pattern from column 0 of menu_ckpt_tbl and uses the same 10 px
			// inset and fixed 90x90 tap box as the branch above.
			if (br != 100)
			{
				di = get_ptn_width(app, menu_ckpt_tbl[menu_item][0]);
				dp = get_ptn_height(app, menu_ckpt_tbl[menu_item][0]);
				cut_x = (di - (di * br / 100)) / 2;
				cut_y = (dp - (dp * br / 100)) / 2;
			}
			draw_ptn_sub2(app, menu_ckpt_tbl[menu_item][0], ((x + 10) + cut_x), ((y + 10) + cut_y), br, br, 0, cnt, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0)
			{
				sys_key_req(key_req, (x - KEY_DIR_6), y, 90, 90, 1, 2);
			}
		}
		else if (menu_item == 5)
		{
			if (br != 100)
			{
				di = get_ptn_width(app, menu_ckpt_tbl[menu_item][0]);
				dp = get_ptn_height(app, menu_ckpt_tbl[menu_item][0]);
				cut_x = (di - (di * br / 100)) / 2;
				cut_y = (dp - (dp * br / 100)) / 2;
			}
			// Item 5 uses 100 scaled only by sys_save[141], ignoring the cock_draw_alpha value
			// held in cnt.
			draw_ptn_sub2(app, menu_ckpt_tbl[menu_item][0], (x + cut_x), (y + cut_y), br, br, 0, ((100 * app.sys_save[141]) / 100), 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0)
			{
				sys_key_req(key_req, x, y, 90, 90, 1, 2);
			}
		}
		else if (menu_item == 9 || menu_item == 8)
		{
			// Items 8 and 9 never shrink when pressed, and their tap area matches the pattern's
			// own size.
			draw_ptn_sub2(app, menu_ckpt_tbl[menu_item][0], x, y, 100, 100, 0, cnt, 100, 0, 0, 0, 0, 0, 0);
			if (key_req != 0)
			{
				sys_key_req(key_req, x, y, get_ptn_width(app, menu_ckpt_tbl[menu_item][0]), get_ptn_height(app, menu_ckpt_tbl[menu_item][0]), 1, 2);
			}
		}
		else if (menu_item != 1)
		{
			// Generic path. If neither the shadow nor the item pattern is drawn, di and dp stay 0
			// and sys_key_req receives a zero-size area.
			di = dp = 0;
			if (shadow_tbl[menu_item_type] >= 0)
			{
				draw_ptn(app, shadow_tbl[menu_item_type], x, y);
				di = get_ptn_width(app, shadow_tbl[menu_item_type]);
				dp = get_ptn_height(app, shadow_tbl[menu_item_type]);
			}
			if (menu_ckpt_tbl[menu_item][menu_item_sel & 1] >= 0)
			{
				draw_ptn(app, menu_ckpt_tbl[menu_item][menu_item_sel & 1], x, y);
				if (menu_ckpt_tbl[menu_item][2] >= 0)
				{
					// Sets the text and outline colours before drawing the label from sftKeyTbl,
					// offset by KEY_DIR_ANA_ALL and KEY_DIR_14 from the sprite.
					__setColor(app, 16777215);
					setHutiColor(app, 0);
					drawString_sub(app, sftKeyTbl[menu_ckpt_tbl[menu_item][2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
				}
				di = get_ptn_width(app, menu_ckpt_tbl[menu_item][menu_item_sel & 1]);
				dp = get_ptn_height(app, menu_ckpt_tbl[menu_item][menu_item_sel & 1]);
			}
			if (key_req != 0)
			{
				sys_key_req(key_req, x, y, di, dp, 1, 2);
			}
		}
		else
		{
			// Item 1 draws pattern 87 and always registers key 8 in a fixed 90x90 box, whatever
			// key_req was passed.
			if (br != 100)
			{
				di =  get_ptn_width(app, 87);
				dp = get_ptn_height(app, 87);
				cut_x = (di - (di * br / 100)) / 2;
				cut_y = (dp - (dp * br / 100)) / 2;
			}
			draw_ptn_sub2(app, 87, ((x + 10) + cut_x), ((y + 10) + cut_y), br, br, 0, cnt, 100, 0, 0, 0, 0, 0, 0);
			// When either check returns nonzero, pattern 356 is overlaid at an offset of
			// KEY_DIR_27, KEY_DIR_25. Otherwise both quest counters are recomputed on this draw
			// call.
			if (trophy_jyouken_clear_chk(app) != 0 || farm_syuukaku_chk(app) != 0)
			{
				if (br != 100)
				{
					di = get_ptn_width(app, 356);
					dp = get_ptn_height(app, 356);
					cut_x = (di - (di * br / 100)) / 2;
					cut_y = (dp - (dp * br / 100)) / 2;
				}
				draw_ptn_sub2(app, 356, (((x + 10) + cut_x) + KEY_DIR_27), (((y + 10) + cut_y) + KEY_DIR_25), br, br, 0, cnt, 100, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				// After set_quest_list(app, 0), counts the have_item_list entries whose
				// scr_flg[400 + entry] equals 2. The same count is then repeated for list 1 into
				// quest_clear_num2.
				set_quest_list(app, 0);
				app.quest_clear_num = 0;
				for (i = 0; i < app.have_item_list_max; i++)
				{
					if (app.scr_flg[400 + app.have_item_list[i]] == 2)
					{
						app.quest_clear_num++;
					}
				}
				set_quest_list(app, 1);
				app.quest_clear_num2 = 0;
				for (i = 0; i < app.have_item_list_max; i++)
				{
					if (app.scr_flg[400 + app.have_item_list[i]] == 2)
					{
						app.quest_clear_num2++;
					}
				}
			}
			sys_key_req(8, x - KEY_DIR_6, y, 90, 90, 1, 2);
		}
	}

	/// <summary>
	/// all_ptn holds four ints per pattern, with the width at offset 2. For example, pattern 69
	/// reads all_ptn[278]. The result is 0 when the image mapped through all_idx is -1 in
	/// shared_data.all_img, so callers get a zero-size area.
	/// </summary>
	private int get_ptn_width(GameLib app, int ptn)
	{
		int num = ptn * 4;
		int num2 = app.all_idx[ptn];
		if (shared_data.all_img[num2] == -1)
		{
			return 0;
		}
		return app.all_ptn[num + 2];
	}

	/// <summary>
	/// Same lookup as get_ptn_width, but reads the height at offset 3 of the pattern's four-int
	/// record.
	/// </summary>
	private int get_ptn_height(GameLib app, int ptn)
	{
		int num = ptn * 4;
		int num2 = app.all_idx[ptn];
		if (shared_data.all_img[num2] == -1)
		{
			return 0;
		}
		return app.all_ptn[num + 3];
	}

	/// <summary>
	/// Draws a window with colour 11 and alpha 100, then registers its tap area.
	/// sys_key_req_hosei_flg is cleared for the call and set to 1 afterwards, not restored to its
	/// earlier value.
	/// </summary>
	private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
	{
		window_draw(app, x, y, wh, ht, mode, 11, 100);
		if (key_req != 0)
		{
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	/// <summary>
	/// Same as the overload above, with the caller supplying colour and alpha.
	/// </summary>
	private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req)
	{
		window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
		if (key_req != 0)
		{
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	/// <summary>
	/// Only the tap rectangle is shifted by key_ofsx/key_ofsy; the window is still drawn at (x, y).
	/// </summary>
	private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, long key_req)
	{
		window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
		if (key_req != 0)
		{
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x + key_ofsx, y + key_ofsy, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	
	// keyからkeyIndexを求める
	private int get_sc_key_idx(long key)
	{
		int i;
		int ret = -1;
		for (i = 0; i < sc_key_tbl.Length; i++)
		{
			if ((key & sc_key_tbl[i]) != 0)
			{
				ret = i;
				break;
			}
		}
		return ret;
	}
	
	// ステートと個数からキー配列を作る
	private long tap_key_get(int keySta, int keyCnt)
	{
		keySta = keySta - 14;
		int i;
		long key = 0;
		for (i = keySta; i < keySta + keyCnt; i++)
		{
			key |= sc_key_tbl[i];
		}
		
		return key;
	}
	
	// trgとステートと個数からkeyIndexを求める
	private int get_tap_key_idx(long trg, int keySta, int keyCnt)
	{
		int key = get_sc_key_idx(trg & tap_key_get(keySta, keyCnt)) - (keySta - 14);
		return key;
	}

	/// <summary>
	/// Sizes are stored in pairs. size_flg 1 picks the second value and any other flag picks the
	/// first; for example idx 3 with flag 1 reads element 7.
	/// </summary>
	private int get_mon_image_size(int idx, int size_flg)
	{
		int add = 0;
		if (size_flg == 1)
		{
			add = 1;
		}
		return monster_image_size[idx * 2 + add];
	}

	private int get_sys_image_size(int idx, int size_flg)
	{
		int add = 0;
		if (size_flg == 1)
		{
			add = 1;
		}
		return image_file_size[idx * 2 + add];
	}

	/// <summary>
	/// Registers four PNGs from "set1", each with its own slot, pattern data, pattern start and
	/// count, all sharing KEY_ALL_WORK_IDX.
	/// </summary>
	private void menu_bup_img_set(GameLib app)
	{
		image_ptn_set_name_png(app, "set1", KEY_DIR_21, st_bup00_ptn, 560, KEY_DIR_SC_UP, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_22, st_bup01_ptn, 584, KEY_DIR_SC_DN, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_MENU, st_bup02_ptn, 608, 14, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 632, KEY_DIR_1, KEY_ALL_WORK_IDX);
	}

	/// <summary>
	/// Loads the bust data for mon_idx into slot KEY_SENSOR_INIT + oh_idx. Pattern numbers start at
	/// 705 + 9 * oh_idx, so each oh_idx owns nine pattern numbers; oh_idx 2 starts at 723.
	/// </summary>
	private void menu_mbup_img_set(GameLib app, int mon_idx, int oh_idx)
	{
		// The slot is deleted before the mon_idx branches, so an unmatched mon_idx leaves it
		// empty.
		image_delete(app, KEY_SENSOR_INIT + oh_idx);
		if (mon_idx == 0)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup00_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 1)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup01_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 2)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup02_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 3)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup03_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 4)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup04_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 5)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup05_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 6)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup06_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 7)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup07_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 8)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup08_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 9)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup09_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 10)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup10_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 11)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup11_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_SC_UP)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup12_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_SC_DN)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup13_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == 14)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup14_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_1)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup15_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_2)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup16_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_3)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup17_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_4)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup18_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_5)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup19_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_6)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup20_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_7)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup21_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_8)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup22_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_9)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup23_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_10)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup24_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_11)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup25_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_12)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup26_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_13)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup27_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_14)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup28_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_15)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup29_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_16)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup30_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_17)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup31_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_18)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup32_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_19)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup33_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_20)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup34_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_21)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup35_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_22)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup36_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
		else if (mon_idx == KEY_DIR_23)
		{
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT + oh_idx, st_mbup37_ptn, 705 + 9 * oh_idx, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}
	}

	/// <summary>
	/// When rgb_alpha is over 100, the icon is drawn at colour 100 and then drawn again with mode
	/// 4096 at 70/70 on top. The tap box uses the scaled size plus ofw/ofh, shifted by ofx/ofy; a
	/// 60 px wide icon at scale 150 gives 90 + ofw.
	/// </summary>
	private void draw_menu_icon_button(GameLib app, int ptn, int x, int y, int scale, int key_req, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh)
	{
		if (rgb_alpha <= 100)
		{
			draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, ptn, x, y, scale, scale, 4096, 70, 70, 0, 0, 0, 0, 0, 0);
		}
		if (key_req != 0)
		{
			int key_w = get_ptn_width(app, ptn) * scale / 100;
			int key_h = get_ptn_height(app, ptn) * scale / 100;
			sys_key_req(key_req, x + ofx, y + ofy, key_w + ofw, key_h + ofh, 1, 2);
		}
	}

	// バー操作の状態取得
	private int get_analog_item_bar_cur_pos(GameLib app, int start, int dist, int mode, int ana_key_idx)
	{
		int ret;
		if (mode == 0)
		{
			ret = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy;
		}
		else
		{
			ret = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
		}
		if (ret < 0)
		{
			ret = 0;
		}
		else if (ret > dist)
		{
			ret = dist;
		}
		return ret;
	}

	// バー表示
	private void draw_item_bar_analog(GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
	{
		int base_ht_w = all_ht - KEY_DIR_SHARP;
		__setColor(app, 15260331);
		_fillRect(x, y, 14, all_ht);
		__setColor(app, 0);
		_fillRect(x + 2, y + 2, 10, all_ht - 4);
		if (base_ht > disp_ht)
		{
			int pos = now_pos * 65535 / (base_ht - disp_ht);
			pos = pos * base_ht_w;
			__setColor(app, 16711680);
			// The fill height works out to pos / 65535 - 4 + KEY_DIR_16, since y cancels.
			_fillRect(x + 4, y + 4, 6, y + pos / 65535 - (y + 4) + KEY_DIR_16);
			draw_ptn_sub(app, KEY_DIR_16, x - KEY_DIR_9, y + pos / 65535, 89, 90, 0);
			// The thumb's drag area is registered only when the list can scroll.
			sys_key_req(KEY_DIR_ANA_ALL3, x - KEY_DIR_3 - 8, y - KEY_DIR_31, 63, all_ht + 90, 1, 2);
		}
		else
		{
			__setColor(app, 16711680);
			_fillRect(x + 4, y + 4, 6, all_ht - 8);
		}
	}

	// idx_start の設定
	private void analog_item_start_idx_move(GameLib app, int ana_key_idx, int start, int dist, int next_dist, int mode, int list_max, int disp_max, int retu, ref int idx_start)
	{
		int pos = get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
		
		pos = pos * 65535 / dist;
		
		int num = list_max - (disp_max - retu);
		if (num < 0)
		{
			num = 0;
		}
		pos = num / retu * next_dist * pos / 65535;
		idx_start = pos / next_dist * retu;
		if (idx_start + disp_max > list_max)
		{
			idx_start = (list_max + (retu - 1)) / retu * retu - disp_max;
			if (idx_start < 0)
			{
				idx_start = 0;
			}
		}
	}

	// スキルの属性取得
	private int skill_zoku_get(int skill_no)
	{
		int i;
		int num = 0;
		for (i = 0; i < 3; i++)
		{
			if (skl_start_tbl[i] <= skill_no && skl_start_tbl[i] + skl_max_tbl[i] > skill_no)
			{
				num = i;
			}
		}
		return num;
	}

	// キー座標の基準座標を設定します。
	private void key_pos_chg(int ofx, int ofy)
	{
		if (ofx != 9999)
		{
			shared_data.key_disp_ofs[0].ofsX = (short)ofx;
		}
		if (ofy != 9999)
		{
			shared_data.key_disp_ofs[0].ofsY = (short)ofy;
		}
	}

	// キーの座標をセーブにも保存します。
	private void key_pos_save(GameLib app, int x, int y)
	{
		app.sys_save[200] = (sbyte)(x & 255);
		app.sys_save[201] = (sbyte)((x >> 8) & 255);
		app.sys_save[202] = (sbyte)(y & 255);
		app.sys_save[203] = (sbyte)((y >> 8) & 255);
		data_idx_save(app, app.sys_save, 0, 0, 320);
	}

	// カーソル補正を取得
	private short view_in_hosei_get(GameLib app, short pos, sbyte muki)
	{
		short ret;
		short offset = 0;
		switch (muki)
		{
			case 0:
				ret = (short)(app.scr_x - 60);
				if (pos <= ret)
				{
					offset = (short)((app.scr_put_dot_size_x - 240) / 2);
				}
				break;
			case 2:
				ret = (short)(app.scr_x + app.scr_put_dot_size_x);
				if (pos >= ret)
				{
					offset = (short)((app.scr_put_dot_size_x - 240) / 2);
				}
				break;
			case 3:
				ret = (short)(app.scr_y - 60);
				if (pos <= ret)
				{
					offset = (short)((app.scr_put_dot_size_y - 240) / 2);
				}
				break;
			case 1:
				ret = (short)(app.scr_y + app.scr_put_dot_size_y);
				if (pos >= ret)
				{
					offset = (short)((app.scr_put_dot_size_y - 240) / 2);
				}
				break;
			default:
				break;
		}
		return offset;
	}
	
	// ソレム画像の読み込み
	private void menu_stat_img_set(GameLib app, int chr)
	{
		image_delete(app, 4);
		menu_stat_img_set_flg = (sbyte)(chr | 160);
	}

	// スキル配分の取得
	private void get_skill_per_up(GameLib app, int chr, int[] base_per)
	{
		int j;
		int i;
		int[] zoku_skill_per = new int[]
		{
			KEY_DIR_SC_DN,
			14,
			KEY_DIR_1,
			KEY_DIR_2,
			KEY_DIR_3,
			KEY_DIR_4
		};
		int[] hit_per = new int[]
		{
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			0
		};
		for (j = 0; j < 8; j++)
		{
			hit_per[j] = 0;
		}
		for (i = 69; i < 101; i++)
		{
			if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, i + 1) != 0 && skill_data_tbl[i][3] >= KEY_DIR_SC_DN && skill_data_tbl[i][3] <= KEY_DIR_4)
			{
				for (j = 0; j < 6; j++)
				{
					if (zoku_skill_per[j] == skill_data_tbl[i][3] && hit_per[j] < skill_data_tbl[i][8])
					{
						hit_per[j] = skill_data_tbl[i][8];
						break;
					}
				}
			}
		}
		for (j = 0; j < 8; j++)
		{
			base_per[j] += hit_per[j];
		}
	}

	// パーティ番号取得
	private int get_party_idx(GameLib app, int chr)
	{
		int i;
		int num = -1;
		for (i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] == chr)
			{
				num = i;
				break;
			}
		}
		return num;
	}

	// キャラを移動させる座標を設定します。
	private void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		if (app.sys_save[KEY_DIR_14] == 1)
		{
			ply_next_pos_set2(app, x, y, talk_id);
			return;
		}
		if (talk_id == -3)
		{
			app.ply_next_pos_x = -1;
			app.ply_next_pos_y = -1;
			app.ply_next_pos_start_x = -1;
			app.ply_next_pos_start_y = -1;
			app.ply_next_pos_old_x = -1;
			app.ply_next_pos_old_y = -1;
			app.ply_next_key_dir = -1;
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_hosei_x = -1;
			app.ply_next_hosei_y = -1;

			// Also clears the first stored touch point and resets route control, so the next call
			// starts a fresh target.
			last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
            GSYS.route_ctrl_init(0);
			return;
		}
		// On a fresh target, snaps the player position to a grid of KEY_DIR_16 after adding
		// KEY_DIR_1. It picks axis 0 when the horizontal distance is larger, otherwise 1, so ties
		// go to 1.
		if (app.ply_next_pos_x == -1)
		{
			app.ply_next_hosei_x = (short)((app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
			app.ply_next_hosei_y = (short)((app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
			app.ply_next_pos_start_x = (short)(x - (app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
			app.ply_next_pos_start_y = (short)(y - (app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16 * KEY_DIR_16);
			
			int dist_x = app.ply_next_pos_start_x;
			int dist_y = app.ply_next_pos_start_y;
			if (dist_x < 0)
			{
				dist_x *= -1;
			}
			if (dist_y < 0)
			{
				dist_y *= -1;
			}
			if (dist_x > dist_y)
			{
				app.ply_next_key_dir = 0;
			}
			else
			{
				app.ply_next_key_dir = 1;
			}
			app.ply_next_key_dir_cnt = 0;
		}
		// Tapping the same target again asks next_map_posi_ctrl for a replacement point when a
		// target is displayed, and uses it unless its x is -1. talk_id is then forced to -2, so
		// the display position and talk id keep their earlier values.
		if (app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y)
		{
			if (app.ply_next_pos_disp_x != -1)
			{
				Pnt.Point2D point = new Pnt.Point2D(0, 0);
				point = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
				if (point.x != -1)
				{
					x = point.x;
					y = point.y;
				}
			}
			talk_id = -2;
		}
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		if (talk_id != -2)
		{
			app.ply_next_pos_disp_x = (short)x;
			app.ply_next_pos_disp_y = (short)y;
			app.ply_next_talk_id = (short)talk_id;
		}
	}

}
