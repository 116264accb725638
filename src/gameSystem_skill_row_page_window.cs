/*
 * Draws and drives parts of the skill and menu screens as members of the shared gameSystem partial
 * class, working on state held in GameLib app. skill_data_draw renders one skill row: name or
 * question marks, level, experience, cooldown text, icon and combo marker. It gets cooldowns from
 * skill_cool_time_get and combo availability from CanGattaiSkill, which matches skill pairs
 * through IsGattaiSkill. chr_zoku_chk returns 1 or 0 from a character's three attribute slots and
 * their levels. page_window_draw and page_window_touch_ctrl draw a row of page tabs and turn taps
 * on them into a 1-based tab choice, keeping the tracked touch in page_window_touch_id and
 * page_window_touch_idx, which page_window_touch_init must reset first; menu_farm_init does that
 * while setting up the farm menu.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Pattern table passed to image_ptn_set_name_png when menu_farm_init loads the "set" image.
	/// </summary>
	private short[] sys03_ptn;


	/// <summary>
	/// Returns the remaining cooldown turns shown for a skill. For skills 101 to 112 every battle
	/// player is scanned and the first nonzero entry wins, so one player's cooldown on such a skill
	/// is reported for all of them. Other skills use only show_chr's own entry. The result is 0
	/// when no entry is set.
	/// </summary>
	private int skill_cool_time_get(gameSystem.GameLib app, int show_chr, int skill_no)
	{
		int i;
		int result = 0;
		if (skill_no >= 101 && skill_no < 113)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (app.skill_cool_time[i, skill_no] != 0)
				{
					result = app.skill_cool_time[i, skill_no];
					break;
				}
			}
		}
		else
		{
			result = app.skill_cool_time[show_chr, skill_no];
		}
		return result;
	}

	/// <summary>
	/// Draws one skill row at (xw, yw). With option 1 the character comes through btl_chr_area, the
	/// skill may be swapped for a combined one, and cooldown text is added. When otomon_zukan_flg
	/// is set, only the name, icon and combo marker are drawn.
	/// </summary>
	private void skill_data_draw(gameSystem.GameLib app, int xw, int yw, int show_chr, int skill_no, int rgb_col, int option)
	{
		int skill_idx;
		int chr_no = app.scr_hensu[1050 + show_chr];
		int name_ofy = 0;
		int cool_time = 0;
		skill_idx = skill_no;
		if (option == 1)
		{
			chr_no = app.scr_hensu[1050 + app.btl_chr_area[show_chr]];
			if (app.koudou_nyuuryoku_idx != 0)
			{
				if (app.main_koudou_data[0, 1] == 2)
				{
					// While an action is being entered and the current action type is 2,
					// gattai_magic_chk maps skill_no to the index to display. Names, icons and
					// table lookups then use skill_idx, while several level and exp lookups keep
					// skill_no.
					skill_idx = gattai_magic_chk(app, skill_no, app.main_koudou_data[0, 3]);
				}
				else
				{
					skill_idx = skill_no;
				}
			}
			// Read with the raw skill_no, not the swapped index.
			cool_time = skill_cool_time_get(app, show_chr, skill_no);
			if (option == 1)
			{
				name_ofy = 14;
			}
		}
		if (!app.otomon_zukan_flg)
		{
			// Skills from KEY_DIR_31 up to 68 take this branch, which uses a combined level and a
			// hidden-name check.
			if (skill_idx >= KEY_DIR_31 && skill_idx < 69)
			{
				if (skill_data_tbl[skill_idx][3] != 11 && skill_data_tbl[skill_idx][3] != 9 && chr_no < 6)
				{
					if (japan)
					{
						drawString_sub(app, "ＬＶ", xw - KEY_DIR_2 + 307, yw - 2 - 14 + KEY_DIR_11, 8, KEY_DIR_6);
					}
					else
					{
						drawString_sub(app, "Lv. ", xw - KEY_DIR_2 + 307, yw - 2 - 14 + KEY_DIR_11, 8, KEY_DIR_6);
					}
					// The level shown is the average of two stored 0-based levels: this
					// character's level for skill_no and the acting character's level for
					// main_koudou_data[0, 3]. Stored values 4 and 6 give (5 + 7) / 2 = 6, and
					// integer division drops any half.
					int lv = app.scr_hensu[3050 + chr_no * KEY_DIR_31 + skill_no] + 1;
					lv += app.scr_hensu[3050 + app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[0, 0]]] * KEY_DIR_31 + app.main_koudou_data[0, 3]] + 1;
					lv /= 2;
					draw_kazu_str_sub(app, lv, 1, xw - KEY_DIR_2 + 4 + 360, yw - 2 - 14 + KEY_DIR_11, 1, 8, KEY_DIR_2, 0);
				}
				// A zero flag at 4119 plus the skill's offset within this range keeps the name
				// hidden as question marks.
				if (app.scr_hensu[4119 + (skill_idx - KEY_DIR_31)] == 0)
				{
					if (japan)
					{
						drawString_sub(app, "？？？？？？？？？", xw - 8 + 60, yw - 14 + KEY_DIR_11, 8);
					}
					else
					{
						drawString_sub(app, "???", xw - 4 + 60, yw - 14 + KEY_DIR_11, 8);
					}
				}
				else if (japan)
				{
					drawString_sub(app, skill_name_tbl[skill_idx], xw - 8 + 60, yw - 14 + KEY_DIR_11, 8);
				}
				else
				{
					drawString_sub(app, e_skill_name_tbl[skill_idx], xw - 4 + 60, yw - 14 + KEY_DIR_11, 8);
				}
				if (option == 1)
				{
					// With no cooldown running, the row shows the turns get_cool_time returns for
					// the skill, or the "none" text when that is 0. Otherwise it shows the
					// remaining turns.
					if (cool_time == 0)
					{
						int turn = get_cool_time(app, (int)app.btl_act_que_tbl[0], skill_no, 1);
						if (japan)
						{
							if (turn > 0)
							{
								drawString_sub(app, get_str_large_num(app, turn, 1) + "ターン", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
							}
							else
							{
								drawString_sub(app, "なし", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
							}
						}
						else if (turn > 0)
						{
							drawString_sub(app, get_str_large_num(app, turn, 1) + "Turn", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
						}
						else
						{
							drawString_sub(app, "None", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
						}
					}
					else if (japan)
					{
						drawString_sub(app, "残り" + get_str_large_num(app, cool_time, 1) + "ターン", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
					}
					else
					{
						drawString_sub(app, "Left: " + get_str_large_num(app, cool_time, 1) + "Turn", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
					}
					draw_ptn(app, 321, xw + KEY_DIR_ALL, yw + KEY_DIR_31);
				}
			}
			else
			{
				// Level and exp appear only for skills below 101 whose type is neither 9 nor 11,
				// and only for character numbers below 6.
				if (skill_data_tbl[skill_idx][3] != 11 && skill_data_tbl[skill_idx][3] != 9 && skill_idx < 101 && chr_no < 6)
				{
					if (japan)
					{
						drawString_sub(app, "ＬＶ", xw - KEY_DIR_2 + 307, yw - 2 - 14 + KEY_DIR_11, 8, KEY_DIR_6);
					}
					else
					{
						drawString_sub(app, "Lv. ", xw - KEY_DIR_2 + 307, yw - 2 - 14 + KEY_DIR_11, 8, KEY_DIR_6);
					}
					// Skills from 69 read their level from a table at 1155 indexed by skill alone,
					// not per character. Skills below KEY_DIR_31 use the per-character table at
					// 3050, which holds KEY_DIR_31 entries per character.
					if (skill_idx >= 69)
					{
						draw_kazu_str_sub(app, app.scr_hensu[1155 + (skill_no - 69)] + 1, 1, xw - KEY_DIR_2 + 4 + 360, yw - 2 - 14 + KEY_DIR_11, 1, 8, KEY_DIR_2, 0);
					}
					else if (skill_idx < KEY_DIR_31)
					{
						draw_kazu_str_sub(app, app.scr_hensu[3050 + chr_no * KEY_DIR_31 + skill_no] + 1, 1, xw - KEY_DIR_2 + 4 + 360, yw - 2 - 14 + KEY_DIR_11, 1, 8, KEY_DIR_2, 0);
					}
					// Experience is shown as current / needed only when no cooldown is running.
					if (cool_time == 0)
					{
						int exp_x = xw - KEY_DIR_2 + 4 + 360;
						int exp_y = yw + KEY_DIR_2 + KEY_DIR_11;
						string slash = japan ? "／" : "/";
						int now_lv;
						if (skill_no >= 69)
						{
							now_lv = app.scr_hensu[1155 + (skill_no - 69)] + 1;
						}
						else
						{
							now_lv = app.scr_hensu[3050 + chr_no * KEY_DIR_31 + skill_no] + 1;
						}
						// At level 99 or above, both numbers are replaced by minus_draw_str
						// placeholders.
						if (now_lv >= 99)
						{
							minus_draw_str(app, exp_x - KEY_DIR_SHARP - 8, exp_y, 2, 1, 8, KEY_DIR_2);
							drawString_sub(app, slash, exp_x - KEY_DIR_18 - 4, exp_y, 8);
							minus_draw_str(app, exp_x, exp_y, 2, 1, 8, KEY_DIR_2);
						}
						else
						{
							int now_exp;
							if (skill_no >= 69)
							{
								now_exp = app.scr_hensu[1195 + (skill_no - 69)];
							}
							else
							{
								now_exp = app.scr_hensu[3290 + chr_no * KEY_DIR_31 + skill_no];
							}
							// Needed exp is drawn at exp_x and current exp further left, with the
							// slash between them.
							draw_kazu_str_sub(app, skl_next_exp_tbl[skill_no], 1, exp_x, exp_y, 1, 8, KEY_DIR_2, 0);
							drawString_sub(app, slash, exp_x - KEY_DIR_18 - 4, exp_y, 8);
							draw_kazu_str_sub(app, now_exp, 1, exp_x - KEY_DIR_SHARP - 8, exp_y, 1, 8, KEY_DIR_2, 0);
						}
					}
				}
				if (japan)
				{
					// name_ofy lifts the name by 14 pixels when option is 1; otherwise the name
					// sits at yw + KEY_DIR_11.
					drawString_sub(app, skill_name_tbl[skill_idx], xw - 8 + 60, yw - name_ofy + KEY_DIR_11, 8);
				}
				else
				{
					drawString_sub(app, e_skill_name_tbl[skill_idx], xw - 4 + 60, yw - name_ofy + KEY_DIR_11, 8);
				}
				if (option == 1)
				{
					if (cool_time == 0)
					{
						int turn = get_cool_time(app, (int)app.btl_act_que_tbl[0], skill_idx, 1);
						if (japan)
						{
							if (turn > 0)
							{
								drawString_sub(app, get_str_large_num(app, turn, 1) + "ターン", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
							}
							else
							{
								drawString_sub(app, "なし", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
							}
						}
						else if (turn > 0)
						{
							drawString_sub(app, get_str_large_num(app, turn, 1) + "Turn", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
						}
						else
						{
							drawString_sub(app, "None", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
						}
					}
					else if (japan)
					{
						drawString_sub(app, "残り" + get_str_large_num(app, cool_time, 1) + "ターン", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
					}
					else
					{
						drawString_sub(app, "Left: " + get_str_large_num(app, cool_time, 1) + "Turn", xw - 8 + 60 + 96, yw + KEY_DIR_28, 8);
					}
					draw_ptn(app, 321, xw + KEY_DIR_ALL, yw + KEY_DIR_31);
				}
			}
		}
		else if (skill_idx >= KEY_DIR_31 && skill_idx < 69)
		{
			if (japan)
			{
				if (app.scr_hensu[4119 + (skill_idx - KEY_DIR_31)] == 0)
				{
					drawString_sub(app, "？？？？？？？？？", xw - 8 + 60, yw - 14 + KEY_DIR_11, 8);
				}
				else
				{
					drawString_sub(app, skill_name_tbl[skill_idx], xw - 8 + 60, yw - 14 + KEY_DIR_11, 8);
				}
			}
			else if (app.scr_hensu[4119 + (skill_idx - KEY_DIR_31)] == 0)
			{
				drawString_sub(app, "???", xw - 4 + 60, yw - 14 + KEY_DIR_11, 8);
			}
			else
			{
				drawString_sub(app, e_skill_name_tbl[skill_idx], xw - 4 + 60, yw - 14 + KEY_DIR_11, 8);
			}
		}
		else if (japan)
		{
			drawString_sub(app, skill_name_tbl[skill_idx], xw - 8 + 60, yw + KEY_DIR_11, 8);
		}
		else
		{
			drawString_sub(app, e_skill_name_tbl[skill_idx], xw - 4 + 60, yw + KEY_DIR_11, 8);
		}
		// The icon is tinted with rgb_col and drawn in every mode.
		draw_ptn_sub2(app, get_skill_icon(skill_idx), xw + KEY_DIR_SC_DN, yw + KEY_DIR_3, 60, 60, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
		// CanGattaiSkill is evaluated before battle_flg, so its list backup and restore run even
		// outside battle.
		if (CanGattaiSkill(app, chr_no, skill_idx) && app.battle_flg)
		{
			draw_ptn_sub2(app, KEY_DIR_20, xw + KEY_DIR_SC_DN, yw + KEY_DIR_3 + KEY_DIR_10, 60, 60, 0, 100, rgb_col, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Checks whether the two skills form one of the KEY_DIR_10 pairs stored consecutively in
	/// gattai_magic_ptn_tbl, in either order.
	/// </summary>
	private bool IsGattaiSkill(int magic1, int magic2)
	{
		for (int i = 0; i < KEY_DIR_10; i++)
		{
			if ((gattai_magic_ptn_tbl[i * 2] == magic1 && gattai_magic_ptn_tbl[i * 2 + 1] == magic2) || (gattai_magic_ptn_tbl[i * 2] == magic2 && gattai_magic_ptn_tbl[i * 2 + 1] == magic1))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true if skill skl pairs with any skill of the partner character. Areas 0 to 2 pair
	/// with 3 to 5 at the same position, so area 1 pairs with scr_hensu[1054] and area 4 with
	/// scr_hensu[1051]. The shared attribute and skill lists in app are overwritten to build the
	/// partner's list, so they are backed up first and restored before returning.
	/// </summary>
	private bool CanGattaiSkill(gameSystem.GameLib app, int chr, int skl)
	{
		bool result = false;
		short[] item_list_bak = new short[450];
		short[] zoku_tbl_bak = new short[6];
		short zoku_max_bak = app.use_zoku_max;
		short item_max_bak = app.have_item_list_max;
		for (int i = 0; i < 6; i++)
		{
			zoku_tbl_bak[i] = app.use_zoku_tbl[i];
		}
		for (int j = 0; j < 450; j++)
		{
			item_list_bak[j] = app.have_item_list[j];
		}
		int area = app.btl_chr_area[btl_tidx_get(app, chr)];
		short partner;
		if (area < 3)
		{
			partner = app.scr_hensu[1050 + area + 3];
		}
		else
		{
			partner = app.scr_hensu[1050 + area - 3];
		}
		// An empty partner slot returns here; nothing has been overwritten yet, so there is
		// nothing to restore.
		if (partner == -1)
		{
			return false;
		}
		// Each partner attribute sets one bit, so attributes 0 and 3 give 1 | 8 = 9.
		int zoku_bits = 0;
		use_zoku_set(app, partner, 0);
		for (int k = 0; k < app.use_zoku_max; k++)
		{
			zoku_bits |= 1 << app.use_zoku_tbl[k];
		}
		// have_item_list is read below as the partner's skill list built by this call.
		use_skill_list_set(app, zoku_bits, partner, 1);
		for (int l = 0; l < app.have_item_list_max; l++)
		{
			if (IsGattaiSkill(skl, app.have_item_list[l]))
			{
				result = true;
				break;
			}
		}
		for (int m = 0; m < 6; m++)
		{
			app.use_zoku_tbl[m] = zoku_tbl_bak[m];
		}
		for (int n = 0; n < 450; n++)
		{
			app.have_item_list[n] = item_list_bak[n];
		}
		app.use_zoku_max = zoku_max_bak;
		app.have_item_list_max = item_max_bak;
		return result;
	}

	/// <summary>
	/// Returns 1 if character chr holds the skill's attribute in one of its slots at 864, 865 or
	/// 866 plus chr * 4 with enough level. Skills from KEY_DIR_31 to 68 always return 1; all other
	/// cases return 0.
	/// </summary>
	private int chr_zoku_chk(gameSystem.GameLib app, int chr, int skill_no)
	{
		int narabi_idx = btl_narabi_idx_get(app, chr);
		int zoku = skill_zoku_get(skill_no);
		int lv1 = 0;
		int lv2 = 0;
		int lv3 = 0;
		if (app.scr_hensu[864 + chr * 4] != -1)
		{
			// A slot's level is the stored 0-based attribute level plus 1, capped by that slot's
			// limit at 840, 848 or 856 plus chr. A stored 4 with a cap of 3 gives 3.
			lv1 = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[864 + chr * 4]] + chr] + 1;
			if (lv1 > app.scr_hensu[840 + chr])
			{
				lv1 = app.scr_hensu[840 + chr];
			}
		}
		if (app.scr_hensu[865 + chr * 4] != -1)
		{
			lv2 = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[865 + chr * 4]] + chr] + 1;
			if (lv2 > app.scr_hensu[848 + chr])
			{
				lv2 = app.scr_hensu[848 + chr];
			}
		}
		if (app.scr_hensu[866 + chr * 4] != -1)
		{
			lv3 = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[866 + chr * 4]] + chr] + 1;
			if (lv3 > app.scr_hensu[856 + chr])
			{
				lv3 = app.scr_hensu[856 + chr];
			}
		}
		// A slot counts only if it holds the skill's attribute and its capped level reaches
		// skill_data_tbl[skill_no][7]. An empty slot holds -1 and keeps level 0.
		if ((app.scr_hensu[864 + chr * 4] == zoku && lv1 >= skill_data_tbl[skill_no][7]) || (app.scr_hensu[865 + chr * 4] == zoku && lv2 >= skill_data_tbl[skill_no][7]) || (app.scr_hensu[866 + chr * 4] == zoku && lv3 >= skill_data_tbl[skill_no][7]) || (skill_no >= KEY_DIR_31 && skill_no < 69))
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Draws max page tabs centered on x and spaced ofx apart, with the leftmost at x - width / 2 -
	/// (max - 1) * (ofx / 2). With x 200, width 40, ofx 50 and max 3, tabs start at 130, 180 and
	/// 230. Nothing is drawn when max is 0 or less.
	/// </summary>
	private void page_window_draw(gameSystem.GameLib app, int x, int y, int width, int ofx, int max, int sel, int add, int dist)
	{
		if (max <= 0)
		{
			return;
		}
		// A single tab always gets the bar in its add == 2 color.
		if (max == 1)
		{
			add = 2;
		}
		// Stretches pattern 195 horizontally to width pixels, expressed as a percentage.
		int scale = width * 100 / get_ptn_width(app, 195);
		int i;
		if (add != 0)
		{
			__setColor(app, 65280);
			if (add == 2)
			{
				__setColor(app, 32768);
			}
			// The bar sits under tab sel and shifts left by add / dist of one spacing, with 65535
			// acting as a fixed-point scale. For example, ofx 50, dist 10 and add 2 give 50 *
			// 65535 / 10 * 2 / 65535 = 10 pixels. dist must be nonzero.
			_fillRect(x - width / 2 - (max - 1) * (ofx / 2) + sel * ofx - ofx * 65535 / dist * add / 65535 + 6, y + 6, width - KEY_DIR_SC_UP, KEY_DIR_2);
		}
		for (i = 0; i < max; i++)
		{
			// When add is 0, the selected tab gets a bar whose green channel is scaled by the
			// percentage from icade_col_par_get(0).
			if (i == sel && add == 0)
			{
				fillRectRGB(x - width / 2 - (max - 1) * (ofx / 2) + i * ofx + 6, y + 6, width - KEY_DIR_SC_UP, KEY_DIR_2, 0 | (255 * icade_col_par_get(0) / 100 & 255) << 8 | 0 | -16777216, 0, 1);
			}
			draw_ptn_sub2(app, 195, x - width / 2 - (max - 1) * (ofx / 2) + i * ofx, y, scale, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Clears the tracked touch. Call this before using page_window_touch_ctrl, as menu_farm_init
	/// does.
	/// </summary>
	private void page_window_touch_init(gameSystem.GameLib app)
	{
		page_window_touch_id = -1;
		page_window_touch_idx = -1;
	}

	/// <summary>
	/// Turns touches on the tab row into a choice. It returns 0 until a tracked touch ends on the
	/// tab it started on, then returns that tab's index plus 1, so the second tab gives 2. The tab
	/// layout matches page_window_draw, with hit boxes KEY_DIR_14 high and strict bounds.
	/// </summary>
	private int page_window_touch_ctrl(gameSystem.GameLib app, int x, int y, int width, int ofx, int max, int sel)
	{
		int i = 0;
		int pos_x;
		int j = 0;
		int result = 0;
		// Shifts the row by the screen offset so it lines up with touch coordinates.
		x += screen_ofx;
		y += screen_ofy;
		for (i = 0; i < 3; i++)
		{
			// Up to 3 touch points are checked, and only those with a current position and no last
			// position.
			if (touch_pos_x[i] == -1 || last_touch_pos_x[i] != -1)
			{
				continue;
			}
			// Once a touch is tracked, all other touches are ignored.
			if (page_window_touch_id != -1 && page_window_touch_id != i)
			{
				continue;
			}
			// j ends at the lowest tab containing the start point or, while tracking, the current
			// point; j == max means no hit.
			for (j = 0; j < max; j++)
			{
				pos_x = x - width / 2 - (max - 1) * (ofx / 2) + j * ofx;
				if (first_touch_pos_x[i] > pos_x && first_touch_pos_x[i] < pos_x + width && first_touch_pos_y[i] > y && first_touch_pos_y[i] < y + KEY_DIR_14)
				{
					break;
				}
				if (page_window_touch_id != -1 && touch_pos_x[i] > pos_x && touch_pos_x[i] < pos_x + width && touch_pos_y[i] > y && touch_pos_y[i] < y + KEY_DIR_14)
				{
					break;
				}
			}
			if (j < max)
			{
				break;
			}
		}
		if (i < 3)
		{
			// The first hit starts tracking this touch and tab. A later hit on a different tab
			// clears the tracked tab, so that touch can no longer select anything, even if it
			// comes back.
			if (page_window_touch_id == -1)
			{
				page_window_touch_id = i;
				page_window_touch_idx = j;
			}
			else if (page_window_touch_idx != -1 && page_window_touch_idx != j)
			{
				page_window_touch_idx = -1;
			}
		}
		else
		{
			// Reached when no touch passed the filter above. If a tab is still tracked, the
			// selection counts only when the tracked touch's last position lies inside that same
			// tab; tracking is reset either way.
			if (page_window_touch_idx != -1)
			{
				for (i = 0; i < 3; i++)
				{
					if (last_touch_pos_x[i] == -1 || page_window_touch_id != i)
					{
						continue;
					}
					for (j = 0; j < max; j++)
					{
						pos_x = x - width / 2 - (max - 1) * (ofx / 2) + j * ofx;
						if (last_touch_pos_x[i] > pos_x && last_touch_pos_x[i] < pos_x + width && last_touch_pos_y[i] > y && last_touch_pos_y[i] < y + KEY_DIR_14)
						{
							break;
						}
					}
					if (j < max && page_window_touch_idx == j)
					{
						break;
					}
				}
				if (i < 3)
				{
					result = page_window_touch_idx + 1;
				}
			}
			page_window_touch_id = -1;
			page_window_touch_idx = -1;
		}
		return result;
	}

	/// <summary>
	/// Stores the previous selSys in show_quest before clearing it, then resets cursor, selection,
	/// flick and page tab touch state and loads images.
	/// </summary>
	private void menu_farm_init(gameSystem.GameLib app)
	{
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.selAsk = 0;
		app.selOdr = 0;
		app.selOpt = 0;
		app.selPos = 0;
		app.selSys = 0;
		app.akichi_tap_flg = false;
		// A pending tap selection is consumed and starts the menu with selSys 1 instead of 0.
		if (app.tap_key_select)
		{
			app.tap_key_select = false;
			app.selSys = 1;
		}
		app.farm_efe_set = 0;
		menu_flick_init(app);
		page_window_touch_init(app);
		draw_2d_req_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		sel_ctrl_sub_init(app, 2, app.selCurPos, 6, 3, 1);
		ueki_time_reset_chk(app);
		for (int i = 0; i < 6; i++)
		{
			// For each of 6 slots with a positive id at 3536 and state 2 at 3530, loads the image
			// for that 1-based id minus 1, passing i + 1 as the last argument.
			if (app.scr_hensu[3536 + i] > 0 && app.scr_hensu[3530 + i] == 2)
			{
				otomon_img_get(app, app.scr_hensu[3536 + i] - 1, 0, 1f, 1f, 1f, i + 1);
			}
		}
		image_ptn_set_name_png(app, "set", KEY_DIR_SHARP, sys03_ptn, 465, KEY_DIR_5, KEY_ALL_WORK_IDX);
		btl_map_png_set(app, 1);
		app.btbg_kousei_tbl_idx = 2;
		// Registration with add_menu is the last step, after all state and images above are set.
		Delegate draw2D = menu_farm_ctrl;
		Delegate draw2DTop = menu_farm_draw;
		Delegate end = menu_farm_ret;
		add_menu(draw2D, draw2DTop, end);
	}
}
