/*
 * Builds and orders the weapon lists shown in equipment menus, draws a weapon's four option slots,
 * works out weapon experience thresholds, and runs the sideways page slide used by paged menus.
 * Owned weapons live in scr_hensu[1700..1849]; each entry packs an item offset in its low byte and
 * a parameter index in bits 8-15, and -1 marks an empty entry. List indices of 150 and up instead
 * mean a character's equipped weapon, whose parameter index sits at scr_hensu[1694 + character].
 * wep_list_set and wep_list_set2 fill a list, with the latter also filtering it through
 * chk_wep_slot_lv, then pass the movable tail to wep_sort_list. The slide keeps its state in
 * menu_pos_add_x and menu_pos_spd_x: menu_flick_chk or menu_flick_set starts it, menu_flick_ctrl
 * advances it each frame and commits the new selection, and menu_flick_init clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.XPath;

public partial class gameSystem
{
	// Icon pattern of each weapon slot type 1-32 (the option ids gatya_op_tbl rolls), by type - 1.
	// The art is blank: free patterns.
	private int[] para_icon_tbl = {
		360, 361, 362, 363, 364, 365, 366, 367, 368, 369, 370, 371, 372, 373, 374, 375,
		376, 377, 378, 379, 380, 381, 382, 383, 384, 385, 386, 387, 388, 389, 390, 391,
	};




	/// <summary>
	/// Draws up to four option slots of the weapon with parameter index param_idx; slot i's type
	/// comes from get_wep_param field 10+i and its value from field 2+i. mode picks the layout, and
	/// space_x_tbl[mode] is the horizontal step between slots. A type of 8 ends the row in every
	/// mode, and a type of 0 or less ends it in every mode except 2.
	/// </summary>
	private void wep_option_draw(gameSystem.GameLib app, int x, int y, int param_idx, int mode)
	{
		int i, wep_slot;
		int smallYoko = 0;
		int wep_param, max;
		int[] space_x_tbl = new int[] { 78, 175, 175, 120, 78 };

		for (i = 0; i < 4; i++)
		{
			wep_slot = get_wep_param(app, param_idx, 10 + i);
			if (mode != 2)
			{
				if (wep_slot <= 0)
				{
					break;
				}
			}
			if (wep_slot == 8)
			{
				break;
			}

			// Full layout: label, icon, value, and a bonus preview taken from slot_param_lv.
			if (mode == 1)
			{
				__setColor(app, 16777215);
				setShadowColor(app, 0);

				// Types 11, 20 and 7 cap at 25 and all others at 100; the cap only limits the
				// preview bonus below.
				max = 100;
				if (wep_slot == 11
					|| wep_slot == 20
					|| wep_slot == 7)
				{
					max = 25;
				}

				if (japan == true)
				{
					string slotStr = string.Format("スロット{0}", get_str_large_num(app, i + 1, 1));
					drawString_sub(app, slotStr, x + 60 + i * space_x_tbl[mode], y + 13, 9);
				}
				else
				{
					string slotStr = string.Format("Slot {0}", get_str_large_num(app, i + 1, 1));
					drawString_sub(app, slotStr, x + 60 + i * space_x_tbl[mode], y + 13, 9);
				}
				draw_ptn_sub(app, para_icon_tbl[wep_slot - 1], x + i * space_x_tbl[mode], y + 41, 100, 100, 0);

				wep_param = get_wep_param(app, param_idx, 2 + i);
				// Type 7 is shown as a flat "+N"; every other type is shown as "N%".
				if (wep_slot == 7)
				{
					if (japan == true)
					{
						drawString_sub(app, "＋", (x + 138 - 65 - smallYoko) + i * space_x_tbl[mode] - 32, y + 52, 8);
						draw_kazu_str_sub(app, wep_param, 1, (x + 138 - 65 - smallYoko) + i * space_x_tbl[mode] + 20, y + 52, 1, 8, 16, 0);
					}
					else
					{
						drawString_sub(app, "+", (x + 138 - 65 - smallYoko) + i * space_x_tbl[mode] - 32, y + 52, 8);
						draw_kazu_str_sub(app, wep_param, 1, (x + 138 - 65 - smallYoko) + i * space_x_tbl[mode] + 20, y + 52, 1, 8, 16, 0);
					}
				}
				else
				{
					draw_kazu_str_sub(app, wep_param, 1, (x + 138 - 65 - smallYoko) + i * space_x_tbl[mode], y + 52, 1, 8, 16, 0);
					drawString_sub(app, "％", ((x + 138 - 47) + 2 - smallYoko) + i * space_x_tbl[mode], y + 52, 8);
				}

				__setColor(app, 65535);
				// The bonus is drawn only while the slot is under its cap, and it is cut so that
				// value plus bonus never passes the cap. For example, with a cap of 25, a value of
				// 20 and slot_param_lv 10, 30 > 25, so "+5" is drawn.
				if (app.slot_param_lv[i] > 0 && wep_param < max)
				{
					if ((app.slot_param_lv[i] + wep_param) > max)
					{
						wep_param = max - wep_param;
					}
					else
					{
						wep_param = app.slot_param_lv[i];
					}
					if (japan == true)
					{
						drawString_sub(app, "＋", ((x + 138 - 47) + 21 - smallYoko) + i * space_x_tbl[mode], y + 52, 8);
						draw_kazu_str_sub(app, wep_param, 1, (x + 138 - 47) + 53 - smallYoko + i * space_x_tbl[mode], y + 52, 1, 8, 16, 0);
					}
					else
					{
						drawString_sub(app, "+", ((x + 138 - 47) + 21 - smallYoko) + i * space_x_tbl[mode], y + 52, 8);
						draw_kazu_str_sub(app, wep_param, 1, (x + 138 - 47) + 53 - smallYoko + i * space_x_tbl[mode], y + 52, 1, 8, 16, 0);
					}
				}
			}
			else if (mode == 2)
			{
				__setColor(app, 16777215);
				setShadowColor(app, 0);

				if (japan == true)
				{
					string slotStr = string.Format("スロット{0}", get_str_large_num(app, i + 1, 1));
					drawString_sub(app, slotStr, x + 111 + i * space_x_tbl[mode], y + 13, 9);
				}
				else
				{
					string slotStr = string.Format("Slot {0}", get_str_large_num(app, i + 1, 1));
					drawString_sub(app, slotStr, x + 111 + i * space_x_tbl[mode], y + 13, 9);
				}
				// Only a positive type has an icon, because para_icon_tbl is indexed by type - 1;
				// a type of 0 or less gets the empty text in the value position.
				if (wep_slot > 0)
				{
					draw_ptn_sub(app, para_icon_tbl[wep_slot - 1], x + 37 + i * space_x_tbl[mode], y + 41, 100, 100, 0);

					wep_param = get_wep_param(app, param_idx, 2 + i);
					draw_kazu_str_sub(app, wep_param, 1, x + 110 + i * space_x_tbl[mode], y + 52, 1, 8, 16, 0);
					drawString_sub(app, "％", x + 110 + 20 + i * space_x_tbl[mode], y + 52, 8);
				}
				else
				{
					if (japan == true)
					{
						drawString_sub(app, "空き", x + 111 + i * space_x_tbl[mode], y + 52, 9);
					}
					else
					{
						drawString_sub(app, "Empty", x + 111 + i * space_x_tbl[mode], y + 52, 9);
					}
				}
			}
			else if (mode == 3)
			{
				__setColor(app, 16777215);
				setShadowColor(app, 0);

				// Compact row of icon and percentage with no slot label.
				draw_ptn_sub(app, para_icon_tbl[wep_slot - 1], x - 55 + i * space_x_tbl[mode], y, 100, 100, 0);

				wep_param = get_wep_param(app, param_idx, 2 + i);
				draw_kazu_str_sub(app, wep_param, 1, x + 18 + i * space_x_tbl[mode], y + 11, 1, 8, 16, 0);
				drawString_sub(app, "％", x + 18 + 20 + i * space_x_tbl[mode], y + 11, 8);
			}
			else
			{
				// Remaining modes draw the icon at 80% scale and the raw value with no percent
				// sign.
				draw_ptn_sub(app, para_icon_tbl[wep_slot - 1], x + i * space_x_tbl[mode], y, 80, 80, 0);

				draw_kazu_str_sub(app, get_wep_param(app, param_idx, 2 + i), 1, x + 61 - 4 + i * space_x_tbl[mode], y + 7 - 2, 1, 8, 16, 0);
			}
		}
	}

	/// <summary>
	/// Fills shop_item_list, counted by mnuMax with every price 0, with the weapons chr could
	/// switch to, leaving out sel_list_idx itself. When mode is 0 or more, a weapon is kept only if
	/// chk_wep_slot_lv finds a slot valued 30 or more whose type the selected weapon lacks, and a
	/// leading 9999 entry is added while item 361 is held. Entries before float_sel stay pinned at
	/// the top, and only the rest go to wep_sort_list.
	/// </summary>
	private void wep_list_set2(gameSystem.GameLib app, int chr, int sel_list_idx, int mode)
	{
		int i, item_no;
		int float_sel = 0;

		app.mnuMax = 0;

		if (mode >= 0)
		{
			if (get_have_item_num(app, 361, 0) > 0)
			{
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax++] = 9999;
				float_sel = app.mnuMax;
			}
		}
		// The equipped entry 150 + chr is offered only when an owned weapon is selected and
		// scr_hensu[514 + chr] is from 100 to 179.
		if (sel_list_idx < 150)
		{
			if (app.scr_hensu[514 + chr] >= 100 && app.scr_hensu[514 + chr] < 180)
			{
				if (mode < 0 || chk_wep_slot_lv(app, 150 + chr, mode, 30, sel_list_idx) == true)
				{
					app.shop_price_list[app.mnuMax] = 0;
					app.shop_item_list[app.mnuMax++] = (short)(150 + chr);

					float_sel = app.mnuMax;
				}
			}
		}
		for (i = 0; i < 150; ++i)
		{
			if (sel_list_idx < 150)
			{
				if (sel_list_idx == i)
				{
					continue;
				}
			}
			if (app.scr_hensu[1700 + i] == -1)
				continue;

			if (mode >= 0)
			{
				if (chk_wep_slot_lv(app, i, mode, 30, sel_list_idx) == false)
				{
					continue;
				}
			}

			// The low byte plus 100 gives the item_dat_tbl row, and bit chr of its column 3 marks
			// whether this character can use it; chr 2, for example, tests the bit valued 4.
			item_no = (short)(app.scr_hensu[1700 + i] & 255) + 100;
			if ((item_dat_tbl[item_no][3] & (1 << chr)) != 0)
			{
				app.shop_price_list[app.mnuMax] = 0;
				app.shop_item_list[app.mnuMax++] = (short)i;
			}
		}
		wep_sort_list(app, app.shop_item_list, float_sel, app.mnuMax);
	}

	/// <summary>
	/// Runs the same scan as wep_list_set2 into have_item_list, with no slot filtering and no
	/// exclusion. The equipped entry also needs the character's soubi_wep_chk_tbl requirement: [0]
	/// is a scr_hensu index, with 0 meaning no requirement, and [1] is the minimum value. When that
	/// entry is added it stays first because sorting starts at 1.
	/// </summary>
	private void wep_list_set(gameSystem.GameLib app, int chr)
	{
		int i, item_no;
		int float_sel = 0;

		app.have_item_list_max = 0;

		if (app.scr_hensu[514 + chr] >= 100 && app.scr_hensu[514 + chr] < 180)
		{
			if (soubi_wep_chk_tbl[chr][0] == 0 || app.scr_hensu[soubi_wep_chk_tbl[chr][0]] >= soubi_wep_chk_tbl[chr][1])
			{
				app.have_item_list[app.have_item_list_max++] = (short)(150 + chr);

				float_sel = 1;
			}
		}

		for (i = 0; i < 150; ++i)
		{
			if (app.scr_hensu[1700 + i] == -1)
				continue;

			item_no = (app.scr_hensu[1700 + i] & 255) + 100;
			if ((item_dat_tbl[item_no][3] & (1 << chr)) != 0)
			{
				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
		wep_sort_list(app, app.have_item_list, float_sel, app.have_item_list_max);
	}

	/// <summary>
	/// Reorders list[start_idx..sort_max) in place: by item (low byte) ascending, then by
	/// get_wep_slot_num, then by get_wep_param field 1, both ascending. Each entry in that range is
	/// read through scr_hensu[1700 + entry], so the range must hold owned indices below 150; the
	/// callers keep the 150+ and 9999 entries before start_idx.
	/// </summary>
	private void wep_sort_list(gameSystem.GameLib app, short[] list, int start_idx, int sort_max)
	{
		int item;
		int i, ii, iii, iv, v, vi;

		int equ_item_cnt = 0;
		int[] item_no_tbl = new int[150];
		List<short> sortList = new List<short>(150);

		// Collects each distinct item value once into item_no_tbl; the inner scan stops at the
		// first match or at the current end of the table, and appends the value there if it is
		// new.
		for (i = start_idx; i < sort_max; ++i)
		{
			for (ii = 0; ii < 150; ++ii)
			{
				if (ii == equ_item_cnt || item_no_tbl[ii] == (short)(app.scr_hensu[1700 + list[i]] & 255))
				{
					if (ii == equ_item_cnt)
					{
						item_no_tbl[ii] = (short)(app.scr_hensu[1700 + list[i]] & 255);
						equ_item_cnt++;
					}
					break;
				}
			}
		}

		// Exchange sort that puts the distinct items in ascending order.
		for (i = 0; i < equ_item_cnt; ++i)
		{
			for (ii = i + 1; ii < equ_item_cnt; ++ii)
			{
				if (item_no_tbl[i] > item_no_tbl[ii])
				{
					iii = item_no_tbl[i];
					item_no_tbl[i] = item_no_tbl[ii];
					item_no_tbl[ii] = iii;
				}
			}
		}

		// Inserts each entry into sortList so that every item's entries stay contiguous; an item
		// not seen yet is appended at the end.
		for (i = start_idx; i < sort_max; ++i)
		{
			item = (short)(app.scr_hensu[1700 + list[i]] & 255);
			ii = sortList.FindLastIndex( (short list_idx) => { return (short)(app.scr_hensu[1700 + list_idx] & 255) == item; } );
			if (ii == -1)
			{
				sortList.Add(list[i]);
				continue;
			}

			iii = get_wep_slot_num(app, (short)((app.scr_hensu[1700 + list[i]] >> 8) & 255));
			iv  = get_wep_param(app, (short)((app.scr_hensu[1700 + list[i]] >> 8) & 255), 1);

			v = sortList.FindIndex( (short list_idx) => { return (short)(app.scr_hensu[1700 + list_idx] & 255) == item; } );

			// Scans the item's run from its end back to its start and inserts the new entry after
			// the last one that is strictly smaller; if none is smaller, it goes to the run's
			// front. With slot counts [1,3,5], a 4 lands after 3 and a 0 goes first, and an exact
			// tie is placed before its equal.
			for (; ii >= v; --ii)
			{
				if (iii > get_wep_slot_num(app, (short)((app.scr_hensu[1700 + sortList[ii]] >> 8) & 255))
					|| ( iii == get_wep_slot_num(app, (short)((app.scr_hensu[1700 + sortList[ii]] >> 8) & 255))
						&& iv > get_wep_param(app, (short)((app.scr_hensu[1700 + sortList[ii]] >> 8) & 255), 1)))
				{
					sortList.Insert(ii + 1, list[i]);
					break;
				}
			}

			if (ii < v)
			{
				sortList.Insert(v, list[i]);
			}
		}

		// Writes the runs back into list in ascending item order, overwriting exactly the range
		// that was read.
		ii = 0;
		for (i = 0; i < equ_item_cnt; ++i)
		{
			vi = sortList.FindIndex( (short list_idx) => { return (short)(app.scr_hensu[1700 + list_idx] & 255) == item_no_tbl[i]; } );

			if (vi >= 0)
			{
				while (sortList.Count > vi && (short)(app.scr_hensu[1700 + sortList[vi]] & 255) == item_no_tbl[i])
				{
					list[start_idx + ii] = sortList[vi];
					vi++;
					ii++;
				}
			}
		}
	}

	/// <summary>
	/// Only empties the menu list; mode is not used.
	/// </summary>
	private void custom_item_list_set(gameSystem.GameLib app, int mode)
	{
		app.mnuMax = 0;
	}

	/// <summary>
	/// Experience needed for the next weapon level is atk × (KEY_DIR_ANA_ALL + atk/2) / 100 with
	/// integer division, capped at 999, so the rate grows with attack.
	/// </summary>
	private int get_wep_next_exp(int atk)
	{
		int rit = KEY_DIR_ANA_ALL + atk / 2;
		int exp = atk * rit / 100;
		if (exp > 999)
		{
			exp = 999;
		}
		return exp;
	}

	/// <summary>
	/// Thresholds for chr's equipped weapon or, in the overloads below, for an owned weapon by list
	/// index, each built from the attack lookup called with 3; the add_lv overloads pass add_lv on
	/// to that lookup.
	/// </summary>
	private int get_equ_wep_next_exp(gameSystem.GameLib app, int chr)
	{
		int atk = get_equ_wep_atk(app, chr, 3);
		return get_wep_next_exp(atk);
	}

	private int get_equ_wep_next_exp(gameSystem.GameLib app, int chr, int add_lv)
	{
		int atk = get_equ_wep_atk(app, chr, 3, add_lv);
		return get_wep_next_exp(atk);
	}

	private int get_have_wep_next_exp(gameSystem.GameLib app, int list_idx)
	{
		int atk = get_have_wep_atk(app, list_idx, 3);
		return get_wep_next_exp(atk);
	}

	private int get_have_wep_next_exp(gameSystem.GameLib app, int list_idx, int add_lv)
	{
		int atk = get_have_wep_atk(app, list_idx, 3, add_lv);
		return get_wep_next_exp(atk);
	}

	/// <summary>
	/// Returns true only in mode 1 when the weapon's field 1 is 999 or more; every other mode
	/// returns false.
	/// </summary>
	private bool chk_wep_lv_max(gameSystem.GameLib app, int list_idx, int mode)
	{
		int param;
		bool rt = false;

		// Indices of 150 and up name the equipped weapon of character list_idx - 150, whose
		// parameter index is stored directly; owned entries carry it in bits 8-15.
		if (list_idx >= 150)
		{
			param = app.scr_hensu[1694 + list_idx - 150];
		}
		else
		{
			param = (short)((app.scr_hensu[1700 + list_idx] >> 8) & 255);
		}

		if (mode == 1)
		{
			if (get_wep_param(app, param, 1) >= 999)
			{
				rt = true;
			}
		}

		return rt;
	}

	/// <summary>
	/// Returns true when weapon list_idx has an option slot valued lv or more whose type the weapon
	/// at sel_list_idx lacks, as judged by chk_have_wep_slot. A slot_type of 0 accepts any positive
	/// type except 8 and keeps looking past types the selected weapon already has; any other
	/// slot_type must match exactly.
	/// </summary>
	private bool chk_wep_slot_lv(gameSystem.GameLib app, int list_idx, int slot_type, int lv, int sel_list_idx)
	{
		int i, ii;
		int param;
		bool rt = false;

		if (list_idx >= 150)
		{
			param = app.scr_hensu[1694 + list_idx - 150];
		}
		else
		{
			param = (short)((app.scr_hensu[1700 + list_idx] >> 8) & 255);
		}

		if (slot_type == 0)
		{
			for (i = 0; i < 4; ++i)
			{
				ii = get_wep_param(app, param, 10 + i);
				if (ii > 0 && ii != 8 && get_wep_param(app, param, 2 + i) >= lv)
				{
					rt = true;
					if (chk_have_wep_slot(app, sel_list_idx, ii) == true)
					{
						rt = false;
					}
					else
					{
						break;
					}
				}
			}
		}
		else
		{
			for (i = 0; i < 4; ++i)
			{
				if (get_wep_param(app, param, 10 + i) == slot_type && get_wep_param(app, param, 2 + i) >= lv)
				{
					rt = true;
					break;
				}
			}
			if (rt == true && chk_have_wep_slot(app, sel_list_idx, slot_type) == true)
			{
				rt = false;
			}
		}
		return rt;
	}

	/// <summary>
	/// Owned-weapon capacity is 150 minus one for each of the first four characters whose
	/// soubi_wep_chk_tbl requirement is not yet met, so the result ranges from 146 to 150.
	/// </summary>
	private int get_now_wep_have_max(gameSystem.GameLib app)
	{
		int i;

		int max = 150;

		for (i = 0; i < 4; ++i)
		{
			if (soubi_wep_chk_tbl[i][0] != 0 && app.scr_hensu[soubi_wep_chk_tbl[i][0]] < soubi_wep_chk_tbl[i][1])
			{
				max--;
			}
		}
		if (max > 150)
		{
			max = 150;
		}

		return max;
	}

	/// <summary>
	/// Reads a flick only when no slide is running. It returns 0 for nothing, 1 when a slide starts
	/// or is already running, 2 for a code 10–13 flick with sel at max, and 3 for a code 2–5 flick
	/// with sel at 0. Codes 10–13 start speed -1, which menu_flick_ctrl turns into a larger sel,
	/// while codes 2–5 start speed +1; with max 0, every other code is ignored.
	/// </summary>
	private int menu_flick_chk(gameSystem.GameLib app, int sel, int max)
	{
		int flick;
		int rt = 0;

		if (app.menu_pos_spd_x == 0)
		{
			int temp0, temp1, temp2, temp3, temp4;

			flick = drag_ctrl(0, out temp0, out temp1, out temp2, out temp3, out temp4, true, 15, 6);

			if (flick == 0 || flick == 19)
			{
				app.menu_pos_add_x = 0;
			}
			else if (max > 0)
			{
				if (flick >= 10 && flick <= 13)
				{
					if (sel == max)
					{
						rt = 2;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = -1;
						rt = 1;
					}
				}
				else if (flick >= 2 && flick <= 5)
				{
					if (sel == 0)
					{
						rt = 3;
					}
					else
					{
						app.menu_pos_add_x = 0;
						app.menu_pos_spd_x = 1;
						rt = 1;
					}
				}
			}
		}
		else
		{
			rt = 1;
		}

		return rt;
	}

	/// <summary>
	/// Advances a running slide one frame toward a full 960-pixel shift, each frame moving 85% of
	/// the remaining distance but no more than 100. The end test uses the distance from before this
	/// frame's step: once that is within 10, sel moves by add against the sign of the speed and 1
	/// is returned. For speed -1 the offset runs 0, -100, … -900, -951, then the remaining -9
	/// commits and sel grows by add.
	/// </summary>
	private int menu_flick_ctrl(gameSystem.GameLib app, ref int sel, int add)
	{
		int rt = 0;

		if (app.menu_pos_spd_x != 0)
		{
			int target = 960 * app.menu_pos_spd_x - app.menu_pos_add_x;

			int temp = target * 85 / 100;
			if (temp > 100)
			{
				temp = 100;
			}
			else if (temp < -100)
			{
				temp = -100;
			}
			app.menu_pos_add_x += temp;

			if (( app.menu_pos_spd_x < 0 && target > -10 )
				|| ( app.menu_pos_spd_x > 0 && target < 10 ))
			{
				sel -= (short)(app.menu_pos_spd_x * add);
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				rt = 1;
			}
		}
		return rt;
	}

	/// <summary>
	/// Starts a slide to page jump_idx and stores its first index as jump_idx × disp_max. A target
	/// past idx_start slides with speed -1, the same direction as a forward flick, and any other
	/// target uses +1; a nonzero loop reverses both.
	/// </summary>
	private void menu_flick_set(gameSystem.GameLib app, int jump_idx, int idx_start, int disp_max, int loop)
	{
		app.menu_flick_jump_idx = jump_idx * disp_max;
		if (app.menu_flick_jump_idx > idx_start)
		{
			if (loop == 0)
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
		}
		else
		{
			if (loop == 0)
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
			else
			{
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
		}
	}

	/// <summary>
	/// Stops any slide; -1 in both jump fields means no jump is pending.
	/// </summary>
	private void menu_flick_init(gameSystem.GameLib app)
	{
		app.menu_pos_add_x = 0;
		app.menu_pos_spd_x = 0;
		app.menu_flick_jump_idx = -1;
		app.menu_flick_jump_csr = -1;
	}


	/// <summary>
	/// Tiles pattern 94 over a 10 by 7 grid, with separate pieces at the two top corners and the
	/// two bottom corners; the bottom row passes each pattern's fourth value reduced by 32. A dark
	/// full-screen gradient and a window frame are drawn on top.
	/// </summary>
	private void draw_menu_back(gameSystem.GameLib app)
	{
		int GRID_X = get_ptn_width(app, 94);
		int GRID_Y = get_ptn_height(app, 94);

		int i, ii;

		int resNo = 376;

		int idx = app.all_idx[94];
		int ptn0 = app.all_ptn[resNo];
		int ptn1 = app.all_ptn[resNo + 1];
		int ptn2 = app.all_ptn[resNo + 2];
		int ptn3 = app.all_ptn[resNo + 3];

		for (i = 0; i < 10; ++i)
		{
			for (ii = 0; ii < 6; ++ii)
			{
				if (i == 0 && ii == 0)
				{
					SprReq(app.all_idx[210], (i * GRID_X) + 5, (ii * GRID_Y) + 4, app.all_ptn[840], app.all_ptn[841], app.all_ptn[842], app.all_ptn[843], 0, 0, 100, 100, 0, -1, 0);
				}
				else if (i == (10 - 1) && ii == 0)
				{
					SprReq(app.all_idx[312], (i * GRID_X), (ii * GRID_Y) + 4, app.all_ptn[1248], app.all_ptn[1249], app.all_ptn[1250], app.all_ptn[1251], 0, 0, 100, 100, 0, -1, 0);
				}
				else
				{
					SprReq(idx, (i * GRID_X), (ii * GRID_Y), ptn0, ptn1, ptn2, ptn3, 0, 0, 100, 100, 0, -1, 0);
				}
			}
		}

		for (i = 0; i < 10; ++i)
		{
			if (i == 0)
			{
				SprReq(app.all_idx[352], (i * GRID_X) + 5, (6 * GRID_Y), app.all_ptn[1408], app.all_ptn[1409], app.all_ptn[1410], (app.all_ptn[1411] - 32), 0, 0, 100, 100, 0, -1, 0);
			}
			else if (i == (10 - 1))
			{
				SprReq(app.all_idx[353], (i * GRID_X), (6 * GRID_Y), app.all_ptn[1412], app.all_ptn[1413], app.all_ptn[1414], (app.all_ptn[1415] - 32), 0, 0, 100, 100, 0, -1, 0);
			}
			else
			{
				SprReq(idx, (i * GRID_X), (6 * GRID_Y), ptn0, ptn1, ptn2, (ptn3 - 32), 0, 0, 100, 100, 0, -1, 0);
			}
		}

		fillRectGradationRGB(0, 0, 960, 640, 0, 0, 0, 70, 0);

		window_draw(app, 0, 0, 960, 640, 1, 11, 100);
	}

	/// <summary>
	/// Draws the background while the menu is still acting or the title menu has not ended.
	/// </summary>
	private void title_menu_back(gameSystem.GameLib app)
	{
		if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
		{
			draw_menu_back(app);
		}
	}

	private void title_menu_back_end(gameSystem.GameLib app)
	{
	}

	/// <summary>
	/// Copies the current selection state into the bk_ fields, starts the cursor at sys_save[4] and
	/// builds the save entries before the save screen is shown.
	/// </summary>
	private void menu_save_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;

		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;

		app.selSys = 0;

		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = app.menu_csr;

		save_item_make(app);
		// Outside a title jump the save screens are pushed as a menu; from the title, the game
		// phase is set to 25 instead.
		if (app.title_jump == 0)
		{
			add_menu(menu_save_ctrl, menu_save_draw, menu_save_ret);
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 25;
		}
		// Either flag forces sftKeyChg to 9 and sftKeyChg2 to 0, overriding the values set above.
		if (app.clr_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		if (app.taiken_save_flg != 0)
		{
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;
		app.selGrp = 1;
		app.selEqu = 3;
		// selEqu ends as 5, so a stored cursor of 5 or more restarts at 0.
		app.selEqu = 5;
		if (app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		app.sys_menu_pha = 25;
	}
}
