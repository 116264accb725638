/*
 * Runs two menu screens: backing out of or committing a weapon customization, and a character
 * status screen. menu_custom_ret steps back one selection level or calls custom_end, which writes
 * level, experience and slot values into the weapon record, consumes the used items, then clamps
 * character values and the item list cursor. menu_stat_init sets the selection state and registers
 * menu_stat_ctrl, menu_stat_draw and menu_stat_ret as callbacks through add_menu. Control reads
 * joyTrg, joyCnt and touch, drawing renders from the same fields, and the return callback tears
 * down with kill_menu. All of them share GameLib fields such as selOptSta, selGrp, show_chr and
 * the scr_hensu array.
 */
using UnityEngine;

public partial class gameSystem
{
	// ======== custom_ret ========
	private void menu_custom_ret(GameLib app)
	{
		// selSys 0 is the top level of the custom menu; the other sub-screens fall back to 0,
		// except 7, which returns to 6.
		if (app.selSys == 0)
		{
			if (app.selEqu == 0)
			{
				// While selOptSta is set, a return that isTapReturn does not report as a tap only
				// clears selOptSta, so closing the screen takes a second return.
				if (app.selOptSta != 0 && !isTapReturn())
				{
					app.selOptSta = 0;
					return;
				}
				app.sftKeyChg2 = 0;
				app.genCnt = 0;
				app.show_chr_sel = 0;
				// Restores the outer menu cursor from selMnu before kill_menu removes this menu.
				sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.sub_cock_draw_cancel_flg = 0;
				kill_menu();
				return;
			}
			// Both selGrp branches do the same thing: step selEqu back by one and reset selOpt.
			if (app.selGrp == 0)
			{
				if (app.selEqu != 0)
				{
					app.selEqu--;
					app.selOpt = 0;
				}
			}
			else
			{
				if (app.selEqu != 0)
				{
					app.selEqu--;
					app.selOpt = 0;
				}
			}
		}
		else
		{
			if (app.selSys == 3)
			{
				if (app.selGrp == 0)
				{
					// Mode 0 commits the customization; control then falls through to the selSys =
					// 0 reset.
					custom_end(app, 0);
				}
				else
				{
					// With a nonzero selGrp, sub-screen 3 goes back to selEqu 1 without committing
					// anything.
					app.selEqu = 1;
					app.selOpt = 0;
				}
			}
			else if (app.selSys == 7)
			{
				// The early return skips the selSys = 0 reset below.
				app.selSys = 6;
				return;
			}
			app.selSys = 0;
		}
	}

	// ======== custom_end ========
	private void custom_end(GameLib app, int mode)
	{
		int i;
		// The weapon's rare values are read before the item is unequipped and repacked after, so
		// the re-equip call gets the old values.
		int rare_pt = 0;
		int use_rare_pt = 0;
		int w_code;

		// Item ids of 150 or more read their weapon code straight from scr_hensu[1694 + (id -
		// 150)]; lower ids use the high byte of scr_hensu[1700 + id]. Example: id 3 with
		// scr_hensu[1703] = 0x0A05 gives w_code 0x0A = 10.
		if (app.have_item_list[app.itemIdx] >= 150)
			w_code = app.scr_hensu[(int)(1694 + (app.have_item_list[app.itemIdx] - 150))];
		else
			w_code = (int)(app.scr_hensu[(int)(1700 + app.have_item_list[app.itemIdx])] >> 8 & 0xff);

		// Mode 0 applies accumulated level, experience and slot gains; any other mode applies the
		// slot edit chosen by menu_csr.
		if (mode == 0)
		{
			if (app.have_item_list[app.itemIdx] >= 150)
			{
				use_rare_pt = app.scr_hensu[(int)(514 + (app.have_item_list[app.itemIdx] - 150))];
				rare_pt = app.scr_hensu[(int)(1694 + (app.have_item_list[app.itemIdx] - 150))];
				// The weapon is unequipped with 9999 before its values are rewritten and is
				// equipped again further down.
				item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 150, -1, 1, 1);
			}

			// Once the combined level reaches 999, all three experience parts are zeroed, so the
			// experience written below becomes 0.
			if (app.custom_base_lv + app.custom_add_lv >= 999)
			{
				app.custom_base_exp = 0;
				app.custom_add_exp = 0;
				app.custom_sub_exp = 0;
			}

			// Param 1 receives the summed level and param 0 the net experience, base plus added
			// minus subtracted.
			set_wep_param(app, w_code, 1, app.custom_base_lv + app.custom_add_lv);
			set_wep_param(app, w_code, 0, app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp);

			// scr_hensu[1078] keeps the highest combined level reached; trophy_data_chk runs only
			// when that record rises.
			if (app.scr_hensu[1078] < app.custom_base_lv + app.custom_add_lv)
			{
				app.scr_hensu[1078] = (short)(app.custom_base_lv + app.custom_add_lv);
				trophy_data_chk(app, 1078);
			}

			// Each of the four slots holds a value at param 2+i and a type at 10+i. The cap is
			// 100, or KEY_DIR_11 when the type is 11, 20 or KEY_DIR_7.
			for (i = 0; i < 4; i++)
			{
				int v1 = get_wep_param(app, w_code, 2 + i);
				int tmp_data = get_wep_param(app, w_code, 10 + i);
				int v2 = 100;
				if (tmp_data == 11 || tmp_data == 20 || tmp_data == KEY_DIR_7)
				{
					v2 = KEY_DIR_11;
				}

				// Slots with no gain, or already at or above the cap, are left unchanged.
				if (app.slot_param_lv[i] > 0 && v1 < v2)
				{
					int v3;
					// The gain is clipped so the result never passes the cap. Example: v1 95, gain
					// 10, cap 100 gives v3 = 5 and a stored 100.
					if (v1 + app.slot_param_lv[i] > v2)
					{
						v3 = v2 - v1;
					}
					else
					{
						v3 = app.slot_param_lv[i];
					}
					set_wep_param(app, w_code, 2 + i, v1 + v3);
				}
			}

			if (app.have_item_list[app.itemIdx] >= 150)
			{
				// Repacks the saved values as the low byte of rare_pt shifted left by KEY_DIR_2,
				// OR the low 16 bits of use_rare_pt, then equips on the displayed character's id.
				rare_pt = ((rare_pt & 0xff) << KEY_DIR_2) | (use_rare_pt & 0xffff);
				item_soubi_sub(app, 0, rare_pt, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			}

			int del_wep = 0;
			// Entries with a nonzero buy count among the first mnuMax entries are consumed. Ids
			// under 150 are deleted one by one; for ids of 150 or more only the last one seen is
			// kept in del_wep and removed once.
			for (i = 0; i < app.mnuMax; i++)
			{
				if (app.shop_buy_num_list[i] != 0)
				{
					if (app.shop_item_list[i] < 150)
						del_have_wep_item_list(app, app.shop_item_list[i], 0);
					else
						del_wep = app.shop_item_list[i];
				}
			}
			if (del_wep >= 150)
			{
				item_soubi_sub(app, 0, 9999, del_wep - 150, -1, 0, 2);
			}
			// Every removal path ends with this mode 1 call with -1, after the individual
			// deletions.
			del_have_wep_item_list(app, -1, 1);

			app.selEqu = 1;
			app.selOpt = 0;
			// Rebuilds the weapon list for the displayed character once the item list has changed.
			wep_list_set(app, app.scr_hensu[269 + app.show_chr]);
		}
		else
		{
			// A 9999 entry at menu_csr means slot removal: the slot numbered by slot_param_lv[0]
			// is deleted and later slots move up.
			if (app.shop_item_list[app.menu_csr] == 9999)
			{
				if (app.have_item_list[app.itemIdx] >= 150)
				{
					use_rare_pt = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
					rare_pt = app.scr_hensu[(int)(1694 + (app.have_item_list[app.itemIdx] - 150))];
					item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 150, -1, 1, 1);
				}

				// Example: slot_param_lv[0] = 1 copies slots 2 and 3 into 1 and 2, leaving i = 3,
				// so slot 3 is zeroed below. With a start of 3 the loop body is skipped and only
				// slot 3 is cleared.
				for (i = app.slot_param_lv[0]; i < 3; i++)
				{
					int v1 = get_wep_param(app, w_code, 10 + i + 1);
					set_wep_param(app, w_code, 10 + i, v1);
					v1 = get_wep_param(app, w_code, 2 + i + 1);
					set_wep_param(app, w_code, 2 + i, v1);
				}
				set_wep_param(app, w_code, 10 + i, 0);
				set_wep_param(app, w_code, 2 + i, 0);

				if (app.have_item_list[app.itemIdx] >= 150)
				{
					rare_pt = ((rare_pt & 0xff) << KEY_DIR_2) | (use_rare_pt & 0xffff);
					item_soubi_sub(app, 0, rare_pt, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
				}
				item_chk(app, 361, 0);
			}
			else
			{
				// Any other entry names a source weapon whose chosen slots are copied into this
				// weapon.
				if (app.have_item_list[app.itemIdx] >= 150)
				{
					use_rare_pt = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
					rare_pt = app.scr_hensu[(int)(1694 + (app.have_item_list[app.itemIdx] - 150))];
					item_soubi_sub(app, 0, 9999, app.have_item_list[app.itemIdx] - 150, -1, 1, 1);
				}

				int w_code2;
				// w_code2 is resolved the same way as w_code, using the source item's id.
				if (app.shop_item_list[app.menu_csr] >= 150)
					w_code2 = app.scr_hensu[(int)(1694 + (app.shop_item_list[app.menu_csr] - 150))];
				else
					w_code2 = (int)(app.scr_hensu[(int)(1700 + app.shop_item_list[app.menu_csr])] >> 8 & 0xff);

				// Each slot_param_lv entry of zero or more names a source slot; copies fill
				// consecutive target slots from shop_all_price on. Example: start 1 and
				// {2,-1,0,-1} put source slot 2 in target 1 and source 0 in target 2.
				int ctr = 0;
				for (i = 0; i < 4; i++)
				{
					if (app.slot_param_lv[i] >= 0)
					{
						int v1 = get_wep_param(app, w_code2, 10 + app.slot_param_lv[i]);
						set_wep_param(app, w_code, 10 + app.shop_all_price + ctr, v1);
						v1 = get_wep_param(app, w_code2, 2 + app.slot_param_lv[i]);
						set_wep_param(app, w_code, 2 + app.shop_all_price + ctr, v1);
						ctr++;
					}
				}

				if (app.have_item_list[app.itemIdx] >= 150)
				{
					rare_pt = ((rare_pt & 0xff) << KEY_DIR_2) | (use_rare_pt & 0xffff);
					item_soubi_sub(app, 0, rare_pt, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
				}

				// The source weapon is consumed as in mode 0, but only the single item at
				// menu_csr.
				int del_wep = 0;
				if (app.shop_item_list[app.menu_csr] < 150)
					del_have_wep_item_list(app, app.shop_item_list[app.menu_csr], 0);
				else
					del_wep = app.shop_item_list[app.menu_csr];
				if (del_wep >= 150)
				{
					item_soubi_sub(app, 0, 9999, del_wep - 150, -1, 0, 2);
				}
				del_have_wep_item_list(app, -1, 1);
				wep_list_set(app, app.scr_hensu[269 + app.show_chr]);
			}
		}

		// In both modes the displayed character's values are then clamped to the new equipment.
		int show_chr = app.scr_hensu[269 + app.show_chr];
		// When para 8 is below para 6, para 8 is written through sint_set2 into the pair at 394
		// and 1115 for this character.
		if (chr_para_get(app, show_chr, 8) < chr_para_get(app, show_chr, 6))
		{
			sint_set2(app, app.scr_hensu, 394 + show_chr, 1115 + show_chr, chr_para_get(app, show_chr, 8));
		}

		// scr_hensu[410 + c] is lowered to the sum of the entries at 418, 554 and 730 whenever it
		// exceeds that sum.
		if (app.scr_hensu[418 + show_chr] + app.scr_hensu[554 + show_chr] + app.scr_hensu[730 + show_chr] < app.scr_hensu[410 + show_chr])
		{
			app.scr_hensu[410 + show_chr] = (short)(app.scr_hensu[418 + show_chr] + app.scr_hensu[554 + show_chr] + app.scr_hensu[730 + show_chr]);
		}

		// The item list pages six at a time; a list of six or fewer always starts at 0.
		if (app.have_item_list_max <= 6)
		{
			app.itemIdxSta = 0;
		}
		else
		{
			// A page start running past the end moves to the last multiple of six. Max 14 gives
			// 12; max 12 gives 12, equal to the max, so it steps back to 6 and itemIdx drops by
			// one.
			if (app.itemIdxSta + 6 > app.have_item_list_max)
			{
				app.itemIdxSta = app.have_item_list_max / 6 * 6;
				if (app.itemIdxSta == app.have_item_list_max)
				{
					app.itemIdxSta -= 6;
					app.itemIdx--;
				}
			}
		}
		// Finally pulls itemIdx under the list length; an empty list leaves itemIdx unchanged.
		while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
		{
			app.itemIdx--;
		}
	}

	// ======== stat_init ========
	private void menu_stat_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		// show_chr is a party slot; scr_hensu[269 + slot] turns it into the character id used for
		// data and images.
		app.show_chr = 0;
		int show_chr = app.scr_hensu[269 + app.show_chr];

		app.selGrp = 0;
		app.selSys = 0;
		app.selOpt = 0;

		// selOptSta 1 gives input to the page area in menu_stat_ctrl; 0 gives it to character
		// switching.
		app.selOptSta = 1;

		// genCnt is set one below the current seconds digit, with -1 wrapped to 9. menu_stat_draw
		// advances genFlg when the digit matches, about nine seconds after this.
		app.genCnt = System.DateTime.Now.Second % 10 - 1;
		if (app.genCnt < 0)
		{
			app.genCnt = app.genCnt + 10;
		}
		app.genFlg = 0;

		sel_ctrl_init(app, 0, app.selSys, 1);
		app.sub_cock_draw_cancel_flg = 1;

		menu_stat_img_set(app, show_chr);
		menu_flick_init(app);
		page_window_touch_init(app);

		// From here on, the menu system calls these three callbacks.
		add_menu(new Delegate(menu_stat_ctrl), new Delegate(menu_stat_draw), new Delegate(menu_stat_ret));

		// Unless isTapMenu reports a tap, the screen opens in character mode.
		if (!isTapMenu())
		{
			app.selOptSta = 0;
		}
	}

	// ======== stat_ctrl ========
	private void menu_stat_ctrl(GameLib app)
	{
		int i;
		int skl_chg_flg = 0;

		// While scr_hensu[305] is 1, all input on this screen is ignored.
		if (app.scr_hensu[305] == 1) return;

		// The slot before input is kept so a change can be detected further down.
		int player_chg = app.show_chr;

		// Shortcut and touch checks are skipped while any joyCnt bit in the 1225 mask is set.
		if ((app.joyCnt & 1225L) == 0)
		{
			if ((app.joyTrg & 29360128L) != 0)
			{
				// skl_chg_flg 1 makes the page branch below call menu_stat_skill_init in this same
				// frame.
				i = get_sc_key_idx(app.joyTrg & 29360128L) - 8;
				app.selSys = i;
				sel_ctrl_init(app, 0, app.selSys, 1);
				skl_chg_flg = 1;
				app.selOptSta = 1;
			}
			else if ((app.joyTrg & 4063232L) != 0)
			{
				// skl_chg_flg 2 lets the character branch run this frame even though selOptSta is
				// now 1, so the new character's images are loaded.
				i = get_sc_key_idx(app.joyTrg & 4063232L) - 3;
				if (i != app.show_chr)
				{
					app.show_chr = (sbyte)i;
					skl_chg_flg = 2;
				}
				app.selOptSta = 1;
			}
			else if (app.selOptSta == 0 && app.joyTrg == 0 && touch_pos_x[0] != -1)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selOptSta = 1;
				app.selSys = 0;
				sel_ctrl_init(app, 0, app.selSys, 1);
			}
		}

		if (app.selOptSta == 0 || skl_chg_flg == 2)
		{
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selOptSta = 1;
				app.selSys = 0;
				sel_ctrl_init(app, 0, app.selSys, 1);
			}
			else if ((app.joyTrg & 128L) != 0)
			{
				// Left and right wrap around the party: going left from slot 0 gives player_max -
				// 1.
				app.show_chr--;
				if (app.show_chr < 0)
				{
					app.show_chr = (sbyte)(app.show_chr + app.player_max);
				}
			}
			else if ((app.joyTrg & 64L) != 0)
			{
				app.show_chr++;
				if (app.show_chr >= app.player_max)
				{
					app.show_chr = 0;
				}
			}
			else if ((app.joyTrg & 1L) != 0)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selOptSta = 1;
				app.selSys = 0;
				sel_ctrl_init(app, 0, app.selSys, 1);
			}
			else if ((app.joyTrg & 8L) != 0)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				app.selOptSta = 1;
				app.selSys = 0;
				sel_ctrl_init(app, 0, app.selSys, 1);
			}

			// Any slot change plays a sound, resets selOpt and reloads images, flick and touch
			// state for the new character.
			if (player_chg != app.show_chr)
			{
				snd_req_sub(app, KEY_DIR_9, 1);
				int temp_player_chg = app.scr_hensu[269 + app.show_chr];
				app.selOpt = 0;
				menu_stat_img_set(app, temp_player_chg);
				menu_flick_init(app);
				page_window_touch_init(app);
			}
		}
		else
		{
			// There are three pages, or two when scr_flg[89] is 0; menu_stat_draw uses the same
			// rule.
			int skill_type_c = 3;
			if (app.scr_flg[89] == 0)
			{
				skill_type_c = 2;
			}
			// A result of 0 means no flick; the page-window touch is then checked, which returns a
			// page number plus one.
			int jump_idx = menu_flick_chk(app, app.selGrp, skill_type_c - 1);
			if (jump_idx == 0)
			{
				jump_idx = page_window_touch_ctrl(app,
					480, KEY_DIR_4, KEY_DIR_14,
					KEY_DIR_22, skill_type_c, app.selGrp);
				if (jump_idx > 0)
				{
					// Touching a different page starts a flick to it; touching the current page
					// only resets the touch state.
					if (jump_idx - 1 != app.selGrp)
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						menu_flick_set(app, jump_idx - 1, app.selGrp, 1, 0);
					}
					else
					{
						page_window_touch_init(app);
					}
				}
			}
			else if (jump_idx == 2)
			{
				// Result 2 wraps to the first page and 3 to the last.
				menu_flick_set(app, 0, app.selGrp, 1, 1);
			}
			else if (jump_idx == 3)
			{
				menu_flick_set(app, skill_type_c - 1, app.selGrp, 1, 1);
			}

			// Keys are read only when neither a flick nor a page touch happened this frame.
			if (jump_idx == 0)
			{
				if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (skl_chg_flg == 1))
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					menu_stat_skill_init(app);
				}
				else
				{
					if ((app.joy & DEF_KEY_MOVE) == 0)
					{
						// Soft keys 106 and 107 set the joyCnt bits 128 and 64, so they act like
						// the page up and down checks below.
						if (IsButtonDownSoftKey(true, 106)) { app.joyCnt |= 128L; }
						else if (IsButtonDownSoftKey(true, 107)) { app.joyCnt |= 64L; }
					}
					app.selSys = sel_ctrl(app, true);

					if ((app.joyTrg & 1L) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selOptSta = 0;
					}
					else if ((app.joyTrg & 8L) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selOptSta = 0;
					}
					else if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						// Going up from the first page wraps to the last by flick; otherwise
						// menu_pos_spd_x 1 starts a slide. Going down is the mirror case with -1.
						if (app.selGrp <= 0)
						{
							menu_flick_set(app, skill_type_c - 1, app.selGrp, 1, 1);
						}
						else
						{
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 1;
						}
					}
					else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						if (app.selGrp >= skill_type_c - 1)
						{
							menu_flick_set(app, 0, app.selGrp, 1, 1);
						}
						else
						{
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = -1;
						}
					}
				}
			}

			// A pending flick target replaces selGrp once menu_flick_ctrl reports movement, and is
			// then cleared to -1.
			jump_idx = menu_flick_ctrl(app, ref app.selGrp, 1);
			if ((jump_idx != 0) && (app.menu_flick_jump_idx >= 0))
			{
				app.selGrp = app.menu_flick_jump_idx;
				app.menu_flick_jump_idx = -1;
			}
		}
	}

	// ======== stat_draw ========
	private void menu_stat_draw(GameLib app)
	{
		int i, col, tmpColor, j;
		int jump_dir_flg = 1;
		int jump_dir = 1;
		int tmp_x = 100;
		int offset_x = 0;
		int offset_y = 0;
		// Indexed by character id; only used for the portrait's width and height.
		int[] image_name = new int[] { 805, 858, 911, 966, 1019 };
		// Each row lists three scr_hensu bases summed for STR, VIT, INT and SPD, in that order.
		int[][] status_idx = new int[][]
		{
			new int[] { 474, 562, 936 },
			new int[] { 490, 570, 944 },
			new int[] { 498, 586, 960 },
			new int[] { 506, 578, 952 }
		};
		string[] status_japan = new string[] { "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
		string[] status_ascii = new string[] { "STR", "VIT", "INT", "SPD" };
		int[] prsColor = new int[] { 0xffff00, 0xff8caf, 0x00fff0 };
		int[] IMAGE_RCSL_FOOT_NAME = new int[] { 65 };
		int[] europaEngName = new int[] { 307 };

		int show_chr = app.scr_hensu[269 + app.show_chr];

		int statBg = 3;
		if (app.scr_flg[89] == 0) { statBg = 2; }
		// While a flick target is pending, that page is drawn; otherwise selGrp is drawn with the
		// current slide offset.
		if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, statBg, app.menu_flick_jump_idx, 0, 960);
		}
		else
		{
			j = app.menu_pos_add_x;
			if (app.selOptSta == 0 && j == 0) { j = 2; }
			page_window_draw(app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, statBg, app.selGrp, j, 960);
		}

		System.DateTime Days = System.DateTime.Now;
		// genFlg cycles 0 to 3, one step each time the seconds digit reaches genCnt. genCnt is
		// then reset one below the current digit, so steps come about ten seconds apart.
		if (Days.Second % 10 == app.genCnt)
		{
			app.genFlg = (app.genFlg + 1);
			if (app.genFlg > 3)
			{
				app.genFlg = 0;
			}
			app.genCnt = System.DateTime.Now.Second % 10 - 1;
			if (app.genCnt < 0)
			{
				app.genCnt = app.genCnt + 10;
			}
		}

		int temp_show_chr = show_chr;

		// While images are still loading, a loading text replaces the portrait.
		if (menu_stat_img_set_flg != 0)
		{
			__setColor(app, 0xffffff);
			setHutiColor(app, 0);
			if (japan) { drawString_sub(app, "Ｎｏｗ Ｌｏａｄｉｎｇ", 670, 300, 9); }
			else { drawString_sub(app, "Now loading...", 670, 300, 9); }
		}
		else
		{
			col = 0;
			// The portrait is centred on x 684 with its bottom edge at y 634.
			menu_bup_draw(app, 684 + (offset_x) - (get_ptn_width(app, image_name[temp_show_chr])) / 2, 634 - get_ptn_height(app, image_name[temp_show_chr]), temp_show_chr, app.genFlg, col, 100);
		}

		int txt_offset_x = 90;
		int txt_offset_y = 60;
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// Runs once, for a single side button. It is highlighted only when selected, in page mode
		// and with sys_save[KEY_DIR_17] set.
		for (i = 0; i < 1; i++)
		{
			tmpColor = 100;
			tmp_x = 100;
			offset_x = 0;
			offset_y = 0;
			if (i == app.selSys)
			{
				if (app.selOptSta != 0)
				{
					if (app.sys_save[KEY_DIR_17] != 0)
					{
						tmpColor = icade_col_par_get(0);
					}
				}
			}

			// While held, the button is drawn at tmp_x percent and offset to stay centred. For
			// example, a 100-pixel width at 90 percent gives an offset of (100 - 90) / 2 = 5.
			if ((app.joy & key_idx_flg_tbl[KEY_DIR_8 + i]) != 0)
			{
				tmp_x = KEY_ALL_WORK_IDX;
				int check_draw_w = get_ptn_width(app, IMAGE_RCSL_FOOT_NAME[i]);
				int check_draw_h = get_ptn_height(app, IMAGE_RCSL_FOOT_NAME[i]);
				offset_x = ((check_draw_w - (check_draw_w * tmp_x) / 100)) / 2;
				offset_y = ((check_draw_h - (check_draw_h * tmp_x) / 100)) / 2;
			}

			draw_ptn_sub2(app, IMAGE_RCSL_FOOT_NAME[i], 868 + offset_x, KEY_DIR_MENU + i * 70 + offset_y, tmp_x, tmp_x, 0, 100, tmpColor, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, europaEngName[i], 874 + offset_x, KEY_DIR_MENU + i * 70 + offset_y + KEY_DIR_ANA_ALL, tmp_x, tmp_x, 0, 100, tmpColor, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_8 + i, 868, KEY_DIR_MENU + i * 70, get_ptn_width(app, IMAGE_RCSL_FOOT_NAME[i]), get_ptn_height(app, IMAGE_RCSL_FOOT_NAME[i]), 1, 2);
		}

		for (i = 0; i < app.player_max; i++)
		{
			// Party buttons are 100 pixels apart; each registers its own touch key, and the
			// current slot gets a frame.
			int ofs_x = 222 - (app.player_max - 1) * KEY_DIR_ANA_ALL + i * 100;
			tmpColor = 0;
			if (i == app.show_chr)
			{
				if (app.selOptSta == 0)
				{
					if (app.sys_save[KEY_DIR_17] != 0)
					{
						tmpColor = 2;
					}
				}
			}
			menu_bup_draw_sub(app, ofs_x, 555, app.scr_hensu[269 + i], 4, 0, tmpColor, 0, -1, 0, 0);

			sys_key_req(KEY_DIR_3 + i, ofs_x, 555, 90, 66, 1, 2);
			if (i == app.show_chr)
			{
				window_draw(app, ofs_x, 555, 90, 66, SYS_KEY_BUTTON_ON, 11, 100);
			}
		}

		// During a slide, two pages are drawn: the current one and its neighbour 960 pixels away.
		if (app.menu_pos_add_x != 0) { jump_dir_flg = 2; }
		int show_page = app.selGrp;
		for (int page_cnt = 0; page_cnt < jump_dir_flg; page_cnt++)
		{
			int pos_x = txt_offset_x + app.menu_pos_add_x;
			// Example: an offset of 200 gives jump_dir -1, so the second pass draws page selGrp -
			// 1 at x 90 + 200 - 960.
			if (page_cnt != 0 && app.menu_pos_add_x > 0) { jump_dir = -1; }
			if (app.menu_flick_jump_idx >= 0 && page_cnt > 0)
			{
				show_page = app.menu_flick_jump_idx;
			}
			else
			{
				show_page = show_page + page_cnt * jump_dir;
			}
			pos_x = pos_x + 960 * (page_cnt * jump_dir);
			int pos_y = txt_offset_y;
			// Page 0 uses a shorter window than the other pages.
			if (show_page == 0)
			{
				window_draw(app, pos_x, pos_y, 354, 434, KEY_DIR_2, 0, 100);
			}
			else
			{
				window_draw(app, pos_x, pos_y, 354, 472, KEY_DIR_2, 0, 100);
			}
			if (show_page == 0)
			{
				setFont(0, KEY_DIR_16);
				__setColor(app, 0xffffff);
				setShadowColor(app, 0);
				drawString_sub(app, get_chr_name(app, show_chr), pos_x + 92, pos_y + 14, 9);
				for (int par = 0; par < 3; par++)
				{
					if (japan)
					{
						draw_ptn_sub(app, job_icon_tbl[par], pos_x + 80 + par * 80, pos_y + KEY_DIR_ANA_ALL3 + 1, KEY_DIR_SHARP, KEY_DIR_SHARP, 0);
						// Stored levels are zero-based and shown plus one.
						draw_kazu_str_sub(app, app.scr_hensu[zoku_lv_idx[par] + show_chr] + 1, 1, pos_x + 80 + 52 + par * 80, pos_y + KEY_SENSOR_INIT, 1, 8, KEY_DIR_8, 0);
					}
					else
					{
						draw_ptn_sub(app, job_icon_tbl[par], pos_x + 80 + par * 80, pos_y + KEY_DIR_ANA_ALL3 + 2, KEY_DIR_ASTER, KEY_DIR_ASTER, 0);
						draw_kazu_str_sub(app, app.scr_hensu[zoku_lv_idx[par] + show_chr] + 1, 1, pos_x + 80 + 52 + par * 80, pos_y + KEY_SENSOR_INIT, 1, 8, KEY_DIR_8, 0);
					}
				}
				if (japan)
				{
					drawString_sub(app, "ＬＶ", pos_x + 202, pos_y + 14, 8);
					drawString_sub(app, "ＮＥＸＴ", pos_x + KEY_DIR_21, pos_y + 90, 8);
				}
				else
				{
					drawString_sub(app, "Ｌｖ", pos_x + 202, pos_y + 14, 8);
					drawString_sub(app, "Next", pos_x + KEY_DIR_21, pos_y + 90, 8);
				}
				draw_kazu_str_sub(app, app.scr_hensu[738 + show_chr] + 1, 1, pos_x + 304, pos_y + 14, 1, 8, KEY_DIR_8, 0);
				// Below 998, meaning a shown level of 999, the next-level experience is drawn;
				// otherwise minus_draw_str draws in its place.
				if (app.scr_hensu[738 + show_chr] < 998)
				{
					draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 746 + show_chr * 2), 1, pos_x + 288, pos_y + 90, 1, 8, KEY_DIR_8, 0);
				}
				else
				{
					minus_draw_str(app, pos_x + 288, pos_y + 90, 7, 1, 8, KEY_DIR_8);
				}
				if (japan) { drawString_sub(app, "ＨＰ", pos_x + KEY_DIR_21, pos_y + 90 + KEY_DIR_24, 8); }
				else { drawString_sub(app, "HP", pos_x + KEY_DIR_21, pos_y + 90 + KEY_DIR_24, 8); }
				j = (int)chr_para_get(app, show_chr, 8);
				col = 0xffffff;
				// The HP colour turns red when para 8 over 5, using integer division, exceeds para
				// 6. For example, 1000 and 150 give 200 > 150.
				if (j / 5 > chr_para_get(app, show_chr, 6))
				{
					col = 0xff0000;
				}
				__setColor(app, col);
				stat_gage_draw(app, chr_para_get(app, show_chr, 6), j, pos_x + 195 + 14, pos_y + 158, 0);
				draw_kazu_str_sub(app, chr_para_get(app, show_chr, 6), 1, pos_x + 288, pos_y + 90 + KEY_DIR_24, 1, 8, KEY_DIR_8, 0);
				__setColor(app, 0xffffff);
				if (japan) { drawString_sub(app, "ＢＳＧ", pos_x + KEY_DIR_21, pos_y + 90 + 76, 8); }
				else { drawString_sub(app, "BG", pos_x + KEY_DIR_21, pos_y + 90 + 76, 8); }
				stat_gage_draw(app, app.scr_hensu[800 + show_chr], 100L, pos_x + 195, pos_y + 158 + KEY_DIR_1, 2);
				for (j = 0; j < 4; j++)
				{
					if (japan) { drawString_sub(app, status_japan[j], pos_x + KEY_DIR_21, pos_y + 90 + 114 + j * KEY_DIR_24, 8); }
					else { drawString_sub(app, status_ascii[j], pos_x + KEY_DIR_21, pos_y + 90 + 114 + j * KEY_DIR_24, 8); }
					// Each stat is the sum of three entries, capped at 9999 for display.
					int tmp_status = app.scr_hensu[status_idx[j][0] + show_chr] + app.scr_hensu[status_idx[j][1] + show_chr] + app.scr_hensu[status_idx[j][2] + show_chr];
					if (tmp_status > 9999) { tmp_status = 9999; }
					draw_kazu_str_sub(app, tmp_status, 1, pos_x + 288, pos_y + 90 + 114 + j * KEY_DIR_24, 1, 8, KEY_DIR_8, 0);
				}
				if (japan) { drawString_sub(app, "ＡＴＫ", pos_x + KEY_DIR_21, pos_y + 90 + 266, 8); }
				else { drawString_sub(app, "ATK", pos_x + KEY_DIR_21, pos_y + 90 + 266, 8); }
				i = get_equ_wep_atk(app, show_chr, 0);
				draw_kazu_str_sub(app, i, 1, pos_x + 288, pos_y + 90 + 266, 1, 8, KEY_DIR_8, 0);
				if (japan) { drawString_sub(app, "ＤＥＦ", pos_x + KEY_DIR_21, pos_y + 90 + 304, 8); }
				else { drawString_sub(app, "DEF", pos_x + KEY_DIR_21, pos_y + 90 + 304, 8); }
				// DEF adds an amr_def_tbl entry, indexed from 180, when scr_hensu[522 + c] is 180
				// or more.
				i = app.scr_hensu[490 + show_chr] + app.scr_hensu[570 + show_chr] + app.scr_hensu[944 + show_chr];
				if (app.scr_hensu[522 + show_chr] >= 180)
				{
					i = i + amr_def_tbl[app.scr_hensu[522 + show_chr] - 180];
				}
				draw_kazu_str_sub(app, i, 1, pos_x + 288, pos_y + 90 + 304, 1, 8, KEY_DIR_8, 0);
			}
			else if (show_page == 1)
			{
				if (japan)
				{
					setFont(0, KEY_DIR_16);
				}
				else
				{
					setFont(0, KEY_DIR_14);
				}
				int add_y = 0;

				__setColor(app, 0xffffff);
				if (japan)
				{
					drawString_sub(app, "◆熟練度", pos_x + KEY_DIR_21, pos_y + 11 + 10, 8);
				}
				else
				{
					drawString_sub(app, "◆Skill Level:", pos_x + KEY_DIR_21, pos_y + 11 + 10, 8);
				}
				draw_ptn(app, 212, pos_x + KEY_DIR_ANA_ALL3 - KEY_DIR_29 + KEY_DIR_13, pos_y + KEY_DIR_ANA_ALL2 + 10);
				draw_ptn(app, 213, pos_x + KEY_DIR_ANA_ALL3 + 186 - KEY_DIR_29 + KEY_DIR_13, pos_y + KEY_DIR_ANA_ALL2 + 10);
				stat_gage_draw(app, app.scr_hensu[KEY_DIR_25 + show_chr], 100, pos_x + 96 - KEY_DIR_29 + KEY_DIR_13, pos_y + 58 + 10, 4);
				draw_kazu_str_sub(app, app.scr_hensu[KEY_DIR_25 + show_chr], 1, pos_x + 96 + 186 + KEY_DIR_26 - KEY_DIR_29 + KEY_DIR_13, pos_y + KEY_DIR_ANA_ALL2 + 10 + 3, 1, 8, KEY_DIR_8, 0);

				add_y = 93;
				__setColor(app, 0xffffff);
				if (japan)
				{
					drawString_sub(app, "身長", pos_x + KEY_DIR_21, pos_y + 11 + 10 + add_y, 8);
					drawString_sub(app, personal_data[show_chr, 3] + "ｃｍ", pos_x + KEY_DIR_21 + 81, pos_y + 11 + 10 + add_y, 8);
					drawString_sub(app, "体重", pos_x + KEY_DIR_21, pos_y + 11 + KEY_DIR_26 + 10 + add_y, 8);
					drawString_sub(app, personal_data[show_chr, 4], pos_x + KEY_DIR_21 + 81, pos_y + 11 + KEY_DIR_26 + 10 + add_y, 8);
				}
				else
				{
					drawString_sub(app, "Height: ", pos_x + KEY_DIR_21, pos_y + 11 + 10 + add_y, 8);
					drawString_sub(app, e_personal_data[show_chr, 3] + "", pos_x + KEY_DIR_21 + 81 + KEY_DIR_24, pos_y + 11 + 10 + add_y, 8);
					drawString_sub(app, "Weight: ", pos_x + KEY_DIR_21, pos_y + 11 + KEY_DIR_26 + 10 + add_y, 8);
					drawString_sub(app, e_personal_data[show_chr, 4], pos_x + KEY_DIR_21 + 81 + KEY_DIR_24, pos_y + 11 + KEY_DIR_26 + 10 + add_y, 8);
				}
				for (int par = 0; par < 3; par++)
				{
					__setColor(app, prsColor[par]);
					if (japan)
					{
						drawString_sub(app, personal_data_idx[par], pos_x + KEY_DIR_21, pos_y + 11 + 87 + 10 + par * 88 + add_y, 8);
						__setColor(app, 0xffffff);
						drawString_sub(app, get_pname_chg(app, personal_data[show_chr, par]), pos_x + KEY_DIR_21, pos_y + 11 + 87 + 10 + KEY_DIR_30 + par * 88 + add_y, 8);
					}
					else
					{
						drawString_sub(app, e_personal_data_idx[par], pos_x + KEY_DIR_21, pos_y + 11 + 87 + 10 + par * 88 + add_y, 8);
						__setColor(app, 0xffffff);
						drawString_sub(app, get_pname_chg(app, e_personal_data[show_chr, par]), pos_x + KEY_DIR_21, pos_y + 11 + 87 + 10 + KEY_DIR_30 + par * 88 + add_y, 8);
					}
				}
				setFont(0, KEY_DIR_16);
			}
			else if (show_page == 2)
			{
				__setColor(app, 0xffff00);
				if (japan)
				{
					setFont(0, KEY_DIR_10);
					drawString_sub(app, "ブレイブストライク", pos_x + 177, pos_y + 11, 9);
					__setColor(app, 0xffffff);
					drawString_sub(app, trust_skl_name_str[show_chr], pos_x + 177, pos_y + 11 + 68, 9);
				}
				else
				{
					setFont(0, KEY_DIR_9);
					drawString_sub(app, "Brave Strike", pos_x + 177, pos_y + 11, 9);
					__setColor(app, 0xffffff);
					drawString_sub(app, e_trust_skl_name_str[show_chr], pos_x + 177, pos_y + 11 + 68, 9);
				}
				// Each character has six description lines, found at show_chr * 6 + cnt.
				for (int cnt = 0; cnt < 6; cnt++)
				{
					if (japan)
					{
						drawString_sub(app, trust_skl_str[show_chr * 6 + cnt], pos_x + 177, pos_y + 113 + cnt * KEY_DIR_20, 9);
					}
					else
					{
						drawString_sub(app, e_trust_skl_str[show_chr * 6 + cnt], pos_x + 177, pos_y + 113 + cnt * KEY_DIR_20, 9);
					}
				}
			}
		}
		setFont(0, KEY_DIR_10);
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		// Page arrows appear only in page mode, bobbing by sysTim / 4 % 4 pixels. Their touch keys
		// are the up and down keys that menu_stat_ctrl checks.
		if (app.selOptSta != 0)
		{
			draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 298 - 10, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_UP, 10, 298 - 8, KEY_DIR_ANA_ALL, 60, 1, 2);

			draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 298 - 10, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
			sys_key_req(KEY_DIR_SC_DN, 895, 298 - 8, KEY_DIR_ANA_ALL, 60, 1, 2);
		}
	}

	// ======== stat_ret ========
	private void menu_stat_ret(GameLib app)
	{
		// Same two-step return as the custom menu: the first return only leaves page mode.
		if (app.selOptSta != 0 && !isTapReturn())
		{
			app.selOptSta = 0;
			return;
		}
		app.sftKeyChg2 = 0;
		app.selOpt = 0;
		app.show_chr_sel = 0;
		// Sets the outer menu cursor to 5, releases image slot 4 and resets the portrait timer
		// before kill_menu.
		app.selMnu = 5;
		sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
		image_delete(app, 4);
		app.sub_cock_draw_cancel_flg = 0;
		app.genFlg = 0;
		app.genCnt = 0;
		kill_menu();
	}

	// ======== スキル数 ========
	private int getLengthMenuStatSkillType()
	{
		// Returns use_zoku_max + 1, plus one more when scr_hensu[KEY_DIR_6] is 125 or more. For
		// example, 2 and 130 give 4.
		GameLib app = gameLibWork;
		int trust_skl_c = app.use_zoku_max + 1;
		if (app.scr_hensu[KEY_DIR_6] >= 125)
		{
			trust_skl_c++;
		}

		return trust_skl_c;
	}
}
