/*
 * Draws one frame's overlay layers on top of the game screen and returns a bitmask of the layers
 * it handled. Bits of flg choose the sections, which always run in the same order: the battle
 * status strip, screen tint and solid fills, the kakin and main menus, item or skill target
 * selection, battle result, several full-screen menus, the shop, bust portraits, the message
 * window, script text and extra text lines. Earlier sections can clear bits in the local flg copy
 * to hide later layers such as the message window, and scr_msg_draw can add bits back through
 * app.cptDrw. Much of the shared state is read from and written to app, and app.clrDrw collects
 * extra bits that are merged into the result at the end.
 */
using System;
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Returns pri, the OR of the flg bits whose sections ran plus whatever app.clrDrw holds at the
	/// end. It also updates several timers in app, so it should be called once per frame.
	/// </summary>
	private int cock_wrt(gameSystem.GameLib app, int flg){
		// Accumulates the layer bits this call handled; the caller gets it back as the return
		// value.
		int pri = 0;
		// Number of status panels per row, used to centre the panels horizontally in the battle
		// strip and in the selection grid.
		var max = leader_num_get(app);
		int j;
		int lx;
		int ly;
		int pix;
		int ptn;
		int jsy;
		// Cleared first so that only bits added by calls made during this pass are merged into pri
		// at the end.
		app.clrDrw = 0;
		app.draw_name_flg = false;
		// Bit 1 draws nothing here; it is only echoed back in pri.
		if ((flg & 1) != 0){
			pri = pri | 1;
		}
		if ((flg & 2) != 0){
			// The battle status strip appears only in these phases, and only while no result
			// screen, jump or battle end is active.
			if (app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_ALL || app.gamPha == KEY_DIR_MAX){
				if (app.btl_result_flg == false && app.btl_jump != 1 && app.btl_end_flg == false){
					if (app.btl_pha == 9 || app.btl_pha == 8){
						// In battle phases 8 and 9 a full-screen window goes under the strip, and
						// the strip sits at the top instead of the bottom.
						window_draw(app, 0, -5 - screen_ofy, 960, 650 + screen_ofy * 2, KEY_DIR_18, 11, 100);
					}
					if (app.btl_pha == 9 || app.btl_pha == 8){
						// Start x centres max panels; for max = 3 it is 480 - 387 - 2 = 91.
						// command_ini_wait_time pushes the strip 70 px per unit off-screen, upward
						// here and downward in the else branch.
						ply_stat_one_draw_sub(app, 480 - max * 129 - (max - 1), -screen_ofy - app.command_ini_wait_time * 70, 1);
					} else {
						ply_stat_one_draw_sub(app, 480 - max * 129 - (max - 1), 545 + screen_ofy + app.command_ini_wait_time * 70, 1);
					}
					// One tick of the status text change timer per call, stopping at zero.
					if (app.draw_stat_str_chg_tim != 0){
						app.draw_stat_str_chg_tim--;
					}
				}
			}
			// When the KEY_DIR_2 menu runs as well, bit 8 is removed so the message window section
			// near the end is skipped unless it is forced, yet bit 8 is still reported in pri.
			if ((flg & KEY_DIR_2) != 0){
				flg = flg & ~8;
				pri = pri | 8;
			}
			pri = pri | 2;
		}
		// Script message layer: scr_msg_code_set runs here, before the menus and shop, while the
		// message itself is drawn by scr_msg_draw further down.
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0){
			scr_msg_code_set(app);
			// Masking with 127 ignores bit 128 of efe_draw_flg, which the any_str section tests on
			// its own. For these effect states the message frame is hidden unless mov_next_flg is
			// set.
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (app.efe_draw_flg & 127) == 14 || (app.efe_draw_flg & 127) == KEY_DIR_SC_DN || (app.efe_draw_flg & 127) == KEY_DIR_2 || (app.efe_draw_flg & 127) == KEY_DIR_1){
				if (app.mov_next_flg == false){
					flg = flg & ~8;
				}
			}
			pri = pri | SYS_KEY_BUTTON_MOVE_END;
		}
		// Screen tint, active when scr_flg[KEY_DIR_MAX] is nonzero, drawn only in these field
		// phases and only while bit 4096 of cptDrw is clear.
		if (app.scr_flg[KEY_DIR_MAX] != 0){
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26 || app.gamPha == 82){
				if ((app.cptDrw & 4096) == 0){
					// alpha_mode holds the stored value minus one only for the fill below and is
					// reset to 0 afterwards, so later drawing is not affected.
					shared_data.alpha_mode = (sbyte)(app.scr_flg[KEY_DIR_MAX] - 1);
					lx = sint_get(app, app.scr_hensu, 262);
					// The colour's low bytes come from the value returned by sint_get for index
					// 262, and the byte at shift KEY_DIR_10 comes from
					// scr_flg[USER_KEY_BUTTON_MAX] read as a percentage; 50 becomes 50 * 255 / 100
					// = 127.
					fillRectRGB(0, 0, 960, 640, (lx & 255) | ((lx >> 8) & 255) << 8 | ((lx >> KEY_DIR_2) & 255) << KEY_DIR_2 | ((app.scr_flg[USER_KEY_BUTTON_MAX] * 255 / 100) & 255) << KEY_DIR_10, 0, 1);
					// Fade step: while the wait is above 1, Work grows by Add and the percentage
					// is Work / 4096. With Add = 40960 it rises by 10 each frame. On the last
					// frame it snaps to Obj, and a target of 0 switches the tint off.
					if (app.data_FlgHalfDrawAlphaWait > 0){
						if (app.data_FlgHalfDrawAlphaWait == 1){
							app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.data_FlgHalfDrawAlphaObj;
							if (app.scr_flg[USER_KEY_BUTTON_MAX] == 0){
								app.scr_flg[KEY_DIR_MAX] = 0;
							}
						} else {
							app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
							app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)(app.data_FlgHalfDrawAlphaWork / 4096f);
						}
						app.data_FlgHalfDrawAlphaWait--;
					}
					shared_data.alpha_mode = 0;
					// The mini map is drawn only inside the tint branch, and only when no menu is
					// open, the screen is not locked, no message is waiting and scr_hensu[301] is
					// zero.
					if (app.mnuFlg == 0 && Scr_lock_chk(app) == false && app.scr_msg_wait == 0 && app.scr_hensu[301] == 0){
						mini_map_draw(app);
					}
				}
			}
		}
		// A full-screen solid fill for scr_flg[59] values 2 and 4 in the same field phases,
		// skipped while a menu is open. It uses colour 0 for 2 and colour 16777215 for 4.
		if (app.scr_flg[59] == 2 || app.scr_flg[59] == 4){
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_26 || app.gamPha == 82){
				if (app.mnuFlg == 0){
					if (app.scr_flg[59] == 2){
						__setColor(app, 0);
					} else {
						__setColor(app, 16777215);
					}
					_fillRect(0, 0, 960, 640);
				}
			}
		}
		// The kakin menu removes bits 1024, 32 and 8 (1064) before drawing, so the message window
		// and those layers are not drawn over it.
		if ((flg & 67108864) != 0){
			flg = flg & ~1064;
			kakin_menu_draw(app, flg);
			pri = pri | 67108864;
		}
		// The main menu is skipped while kakin_shop_flg is set. Its bit goes into pri only when
		// the KEY_DIR_2 menu is not also running, because that case reports KEY_DIR_2 instead.
		if ((flg & KEY_DIR_18) != 0 && app.kakin_shop_flg == 0){
			menu_main_draw(app, 0, flg);
			if ((flg & KEY_DIR_2) == 0){
				pri = pri | KEY_DIR_18;
			}
		}
		// menu_exec draws the KEY_DIR_2 menu after the main menu, so it appears on top of it.
		if ((flg & KEY_DIR_2) != 0){
			menu_exec(app, 1);
			pri = pri | KEY_DIR_2;
		}
		// 268443776 is 268435456 + 8192 + 128, so any of those three bits opens this selection
		// overlay. Bit 268435456 is tested again below to pick the response view.
		if ((flg & 268443776) != 0){
			String str;
			int xw;
			int col = 1677696;
			// (1677696 * 100 + 58982) / 65535 evaluates to 2560, which is passed to draw_ptn_sub2
			// for every backing plate.
			int ccol = (col * 100 + 58982) / 65535;
			// One status panel per entry from tairetu_num_get, laid out in rows of max panels 258
			// px apart.
			xw = tairetu_num_get(app);
			for (j = 0; j < xw; ++j){
				// Column is j % max. With max = 3 and j = 4 this gives 480 - 384 - 2 + 258 = 352,
				// the second column.
				lx = 480 - max * 128 - (max - 1) + j % max * 258;
				ly = 540;
				jsy = 0;
				// && binds tighter than ||, so the team test needs team_use_mode and a column
				// match. Item modes 6 and 2 highlight every panel. The highlight is used only when
				// sys_save[KEY_DIR_17] is set.
				if (app.selUse == j || app.team_use_mode != 0 && app.selUse == (j % max) || app.item_use_mode == 6 || app.item_use_mode == 2){
					if (app.sys_save[KEY_DIR_17] != 0){
						jsy = 1;
					}
				}
				// Backing plates are drawn only for the first row. When there are more than three
				// panels, extra patterns 322 and 323 are added to each plate.
				if (j < max){
					draw_ptn_sub2(app, 127, lx, ly, ccol, 127, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					if (tairetu_num_get(app) > 3){
						draw_ptn_sub(app, 322, lx + 96, ly, 100, 100, 0);
						draw_ptn_sub(app, 323, lx, ly + KEY_DIR_MOVE, 100, 100, 0);
					}
				}
				// Item modes 6 and 2 pass highlight 1 for every panel, ignoring jsy.
				if (app.item_use_mode == 6 || app.item_use_mode == 2){
					ply_stat_one_draw(app, lx, ly, btl_tidx_get2(app, j), 6, 1);
				} else {
					ply_stat_one_draw(app, lx, ly, btl_tidx_get2(app, j), 6, jsy);
				}
				// In item modes 5 and 6 the panel at show_chr gets a frame. Its size and offset
				// depend on the slot s found for scr_hensu[1050 + j].
				if (app.item_use_mode == 5 || app.item_use_mode == 6){
					if (j == app.show_chr){
						int s = tairetu_idx_get(app, app.scr_hensu[1050 + j]);
						// A slot below 3 whose partner entry at 1050 + s + 3 is -1 gets the wide
						// 111 x 95 frame. A result of -1 fails the first test but passes s < 3, so
						// it falls to the narrower frame.
						if (s != -1 && s < 3 && app.scr_hensu[1050 + s + 3] == -1){
							window_draw(app, lx, ly, 111, 95, SYS_KEY_BUTTON_ON, 11, 100);
						} else if (s < 3){
							window_draw(app, lx, ly, 96, KEY_DIR_MENU, SYS_KEY_BUTTON_ON, 11, 100);
						} else {
							window_draw(app, lx + KEY_DIR_SC_DN, ly + KEY_DIR_MOVE, 96, KEY_DIR_MENU, SYS_KEY_BUTTON_ON, 11, 100);
						}
					}
				}
			}
			// While use_item_wait_cnt is nonzero, a "used up" notice replaces the selection. Its
			// key area covers the whole screen, so any tap answers it.
			if (app.use_item_wait_cnt != 0){
				fillRectRGB(0, 0, 960, 544, 2130706432, 0, 1);
				window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 1, 100);
				setFont(0, KEY_DIR_18);
				__setColor(app, 16711680);
				setShadowColor(app, 0);
				if (app.item_use_mode == 1 || app.item_use_mode == 2){
					if (japan == true){
						str = String.Format("{0}を使い切りました。", item_nam_tbl[(int)app.use_item_num]);
					} else {
						str = String.Format("{0} used up.", e_item_nam_tbl[(int)app.use_item_num]);
					}
					drawString_sub(app, str, 480, 307, 9);
				}
				// sysTim / 4 % 5 moves the arrow 0 to 4 px and changes every 4 ticks; sysTim 13
				// gives 3, so y is 358.
				draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
				sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				// The font size is put back to KEY_DIR_10 after the larger text.
				setFont(0, KEY_DIR_10);
			} else {
				// The prompt window is drawn only when no dialog is open. The item summary at the
				// end of this branch is drawn either way.
				if (app.dialogFlg == 0){
					fillRectRGB(0, 0, 960, 534, 2130706432, 0, 1);
					if (app.item_use_mode == 6 || app.item_use_mode == 2){
						// j is the highlighted row for the prompt. max_use_flg 2 sets it to -1 so
						// no row is highlighted.
						j = app.selUse;
						if (app.max_use_flg == 2){
							j = -1;
						}
						// For this item type, data is indexed by use_item_num - 57; item 60 reads
						// scr_hensu[3594] for the check and scr_hensu[3629 + 3] for the level,
						// shown plus one.
						if (item_dat_tbl[(int)app.use_item_num][0] == KEY_DIR_6){
							if (app.scr_hensu[3591 + (app.use_item_num - 57)] == 0){
								if (japan == true){
									sel_window_draw(app, 8, 205, menu_sel_str_tbl[61], menu_sel_ans_str_tbl[61], 2, j, 14, 0);
								} else {
									sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[61], e_menu_sel_ans_str_tbl[61], 2, j, 14, 0);
								}
							} else {
								// Prompt 62 keeps its first line and replaces the second with the
								// name from otomon_name and the current level.
								var stmp = new String[2];
								if (japan == true){
									stmp[0] = menu_sel_str_tbl[62][0];
									stmp[1] = String.Format("現在の{0}のＬＶ{1}", get_pname_chg(app, otomon_name[app.use_item_num - 57]), get_str_large_num(app, app.scr_hensu[3629 + (app.use_item_num - 57)] + 1, 1));
									sel_window_draw(app, 8, 205, stmp, menu_sel_ans_str_tbl[62], 2, j, 14, 0);
								} else {
									stmp[0] = e_menu_sel_str_tbl[62][0];
									stmp[1] = String.Format("{0}: Lv. {1}", get_pname_chg(app, e_otomon_name[app.use_item_num - 57]), get_str_large_num(app, app.scr_hensu[3629 + (app.use_item_num - 57)] + 1, 1));
									sel_window_draw(app, 8, 205, stmp, e_menu_sel_ans_str_tbl[62], 2, j, 14, 0);
								}
							}
						} else if (app.item_use_mode == 2 && item_dat_tbl[(int)app.use_item_num][2] == KEY_DIR_27){
							if (japan == true){
								sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_SC_UP], menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, j, 14, 0);
							} else {
								sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_SC_UP], e_menu_sel_ans_str_tbl[KEY_DIR_SC_UP], 2, j, 14, 0);
							}
						} else if (japan == true){
							sel_window_draw(app, 8, 205, menu_sel_str_tbl[11], menu_sel_ans_str_tbl[11], 2, j, 14, 0);
						} else {
							sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[11], e_menu_sel_ans_str_tbl[11], 2, j, 14, 0);
						}
					} else if ((flg & 268435456) != 0){
						if (app.genFlg != 0){
							window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 0, 100);
							// Portrait variant follows the sign of selOpt: positive gives 3,
							// negative 1, zero 0.
							pix = 0;
							if (app.selOpt > 0){
								pix = 3;
							} else if (app.selOpt < 0){
								pix = 1;
							}
							menu_bup_draw_sub(app, KEY_DIR_12, 211, app.genFlg - 1, 5, pix, 0, 0, -1, 0, 0);
							__setColor(app, 16777215);
							setShadowColor(app, 0);
							drawString_sub(app, get_chr_name(app, app.genFlg - 1), 281, 250, 8);
							// Two response lines are read from index (selOptSta << 1) + j;
							// selOptSta 2 gives entries 4 and 5.
							for (j = 0; j < 2; ++j){
								if (japan == true){
									drawString_sub(app, get_pname_chg(app, pre_response_tbl[app.genFlg - 1][(app.selOptSta << 1) + j]), 281, 284 + j * KEY_DIR_20, 8);
								} else {
									drawString_sub(app, get_pname_chg(app, e_pre_response_tbl[app.genFlg - 1][(app.selOptSta << 1) + j]), 281, 284 + j * KEY_DIR_20, 8);
								}
							}
							draw_ptn(app, 212, 282, 356);
							draw_ptn(app, 213, 468, 356);
							// Gauge value is the stored value for this character plus genCnt,
							// clamped to 0..100; 95 + 10 is shown as 100.
							var gps = app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] + app.genCnt;
							if (gps < 0){
								gps = 0;
							} else if (gps > 100){
								gps = 100;
							}
							stat_gage_draw(app, gps, 100L, 326, 363, 4);
							draw_kazu_str_sub(app, gps, 1, 548, 362, 1, 8, KEY_DIR_8, 0);
							// The continue arrow and its key area appear only when selEqu is 9999
							// and genCnt has reached selOpt.
							if (app.selEqu == 9999 && app.genCnt == app.selOpt){
								draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
								sys_key_req(KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2);
							}
						} else if (japan == true){
							sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_24], menu_sel_ans_str_tbl[KEY_DIR_24], app.player_max, app.selUse, 14, 0);
						} else {
							sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_24], e_menu_sel_ans_str_tbl[KEY_DIR_24], app.player_max, app.selUse, 14, 0);
						}
					} else {
						// Default target selection for an item, with the same -1 rule for
						// max_use_flg 2.
						j = app.selUse;
						if (app.max_use_flg == 2){
							j = -1;
						}
						// Items whose column 2 falls in these values get the plain prompt 10.
						// Other items go through sel_window_draw_sub with a per-row flag array.
						if (item_dat_tbl[(int)app.use_item_num][2] >= KEY_DIR_17 && item_dat_tbl[(int)app.use_item_num][2] < KEY_DIR_24 || item_dat_tbl[(int)app.use_item_num][2] == 74 || item_dat_tbl[(int)app.use_item_num][2] == 75 || item_dat_tbl[(int)app.use_item_num][2] == KEY_DIR_23 || item_dat_tbl[(int)app.use_item_num][2] == 71){
							if (japan == true){
								sel_window_draw(app, 0, 205, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10], app.player_max, j, 14, 0);
							} else {
								sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10], app.player_max, j, 14, 0);
							}
						} else {
							// Rows past max get flag 1 and the first max rows get 0; max = 3 gives
							// {0, 0, 0, 1, 1, 1}.
							var skil = new int[6];
							for (pix = 0; pix < 6; ++pix){
								if (pix < max){
									skil[pix] = 0;
								} else {
									skil[pix] = 1;
								}
							}
							if (japan == true){
								sel_window_draw_sub(app, 0, 205, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10], skil, app.player_max, j, 14, 0, 0, 0, 1, 0);
							} else {
								sel_window_draw_sub(app, 0, 205, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10], skil, app.player_max, j, 14, 0, 0, 0, 1, 0);
							}
						}
					}
					// In item modes 1 and 2, a toggle between single and maximum use is drawn when
					// max_use_flg is set. The other mode's icon gets the tap key, and the current
					// mode's icon is framed.
					if (app.max_use_flg != 0){
						if (app.item_use_mode == 1 || app.item_use_mode == 2){
							if (app.max_use_mode == 0){
								draw_ptn_sub(app, 70, 833, 217, 100, 100, 0);
								sys_key_req(KEY_DIR_7, 833, 217, get_ptn_width(app, 70), get_ptn_height(app, 70), 1, 2);
								__setColor(app, 16777215);
								setShadowColor(app, 0);
								if (japan == true){
									drawString_sub(app, "単品使用モード", 733, 293, 8);
								} else {
									drawString_sub(app, "Single Use", 733, 293, 8);
								}
								j = 100;
								if (app.max_use_flg == 2 && app.sys_save[KEY_DIR_17] != 0){
									// With max_use_flg 2 and sys_save[KEY_DIR_17] set, the framed
									// icon takes its colour value from icade_col_par_get instead
									// of 100.
									j = icade_col_par_get(0);
								}
								draw_ptn_sub2(app, 61, 733, 217, 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0);
								window_draw(app, 727, 211, 80, 80, SYS_KEY_BUTTON_ON, 11, 100);
							} else {
								draw_ptn_sub(app, 61, 733, 217, 100, 100, 0);
								sys_key_req(KEY_DIR_6, 733, 217, get_ptn_width(app, 61), get_ptn_height(app, 61), 1, 2);
								__setColor(app, 16777215);
								setShadowColor(app, 0);
								if (japan == true){
									drawString_sub(app, "全品使用モード", 733, 293, 8);
								} else {
									drawString_sub(app, "Maximum Use", 733, 293, 8);
								}
								j = 100;
								if (app.max_use_flg == 2 && app.sys_save[KEY_DIR_17] != 0){
									j = icade_col_par_get(0);
								}
								draw_ptn_sub2(app, 70, 833, 217, 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0);
								window_draw(app, 827, 211, 80, 80, SYS_KEY_BUTTON_ON, 11, 100);
							}
						}
					}
				}
				// Summary box of the item or skill in use, drawn whenever no "used up" notice is
				// showing.
				lx = 294;
				ly = 437;
				window_draw(app, lx, ly, 389, 74, KEY_DIR_2, 0, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if (app.item_use_mode == 1 || app.item_use_mode == 2){
					draw_ptn_sub2(app, get_item_icon(app.use_item_num), lx + KEY_DIR_7, ly + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					// Held counts live in scr_flg: ids below 320 at 660 + id, others at 600 + id -
					// 320, so item 325 reads scr_flg[605].
					if (app.use_item_num < 320){
						j = app.scr_flg[660 + app.use_item_num];
					} else {
						j = app.scr_flg[600 + app.use_item_num - 320];
					}
					draw_kazu_str_sub(app, j, 1, lx + 348, ly + KEY_DIR_11, 1, 8, KEY_DIR_3, 0);
					if (japan == true){
						drawString_sub(app, item_nam_tbl[(int)app.use_item_num], lx + 68, ly + KEY_DIR_11, 8);
					} else {
						drawString_sub(app, e_item_nam_tbl[(int)app.use_item_num], lx + 68, ly + KEY_DIR_11, 8);
					}
				} else {
					// Modes other than 1 and 2 show skill data for show_chr and use_item_num
					// instead of an item icon and count.
					skill_data_draw(app, lx + 8, ly, app.show_chr, app.use_item_num, 100, -1);
				}
			}
			// All three bits are reported together, whichever of them opened the section.
			pri = pri | 268443776;
		}
		// Battle result; bit 16384 is removed from flg before the rest of the pass.
		if ((flg & 2048) != 0){
			btl_draw_result(app);
			flg = flg & ~16384;
			pri = pri | 2048;
		}
		if ((flg & 4) != 0){
			btl_skill_item_menu(app);
			pri = pri | 4;
		}
		// This layer and the next two remove bits 1024 and 8 (1032), so the message window section
		// is skipped unless it is forced.
		if ((flg & 262144) != 0){
			flg = flg & ~1032;
			tougijyou_draw(app);
			pri = pri | 262144;
		}
		if ((flg & 4194304) != 0){
			flg = flg & ~1032;
			mayose_draw(app);
			pri = pri | 4194304;
		}
		if ((flg & 65536) != 0){
			flg = flg & ~1032;
			name_input_draw(app, 0);
			pri = pri | 65536;
		}
		// Shop screen. Most branches below depend on shop_mode (0, 1, 4 and 8 are handled),
		// shop_sel_flg (the confirmation state) and tap_key_select.
		if ((flg & 4096) != 0){
			// Verb tables indexed by shop_mode for the prompts; index 5 is empty, and mode 8
			// builds its own text.
			var menus = new String[]{
				"購入",
				"売却",
				"強化",
				"生成",
				"交換",
				String.Empty
			};
			var btnstr = new String[]{
				"全選択",
				"売却"
			};
			var e_menus = new String[]{
				"Buy",
				"Sell",
				"Upgrade",
				"Synthesize",
				"Exchange",
				String.Empty
			};
			var e_btnstr = new String[]{
				"Select All",
				"Sell"
			};
			// Six entries per page. The page count is computed later as (mnuMax + 5) / 6, so 13
			// entries give 3 pages.
			var pageMax = 6;
			var msps = 0;
			var str = String.Empty;
			// Page indicator size, changed for selling when shop_sell_type is nonzero.
			var stx = KEY_DIR_14;
			var sty = KEY_DIR_22;
			var skad = 0;
			var btnPri = 0;
			var askNum = 0;
			if (app.shop_mode == 1 && app.shop_sell_type != 0){
				stx = KEY_DIR_7;
				sty = KEY_DIR_12;
			}
			if (isKakinShop(app) == true){
				drawKakinShopBack(app);
			} else {
				draw_menu_back(app);
			}
			window_draw(app, 6, 102, 948, 74, KEY_DIR_2, 0, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// Currency line: modes 0 and 1 read gold from scr_hensu index 308, mode 4 reads coins
			// from index 255, and mode 8 shows kakin_dat_get with an icon.
			if (app.shop_mode == 0 || app.shop_mode == 1){
				__setColor(app, 16759296);
				if (japan == true){
					drawString_sub(app, "所持金", 582, 577, 8);
					drawString_sub(app, "Ｇ", 807, 577, 8);
				} else {
					drawString_sub(app, "Gold: ", 582, 577, 8);
					drawString_sub(app, " ", 807, 577, 8);
				}
				__setColor(app, 16777215);
				draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 786, 577, 1, 8, KEY_DIR_2, 0);
			} else if (app.shop_mode == 4){
				__setColor(app, 16759296);
				if (japan == true){
					drawString_sub(app, "所持コイン", 582, 577, 8);
				} else {
					drawString_sub(app, "Coins: ", 582, 577, 8);
				}
				__setColor(app, 16777215);
				draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 255), 1, 786, 577, 1, 8, KEY_DIR_2, 0);
				__setColor(app, 16759296);
				if (japan == true){
					drawString_sub(app, "枚", 809, 577, 8);
				} else {
					drawString_sub(app, " ", 809, 577, 8);
				}
			} else if (app.shop_mode == 8){
				__setColor(app, 16759296);
				window_draw(app, 627, 564, 194, KEY_DIR_ALL, 1, 3, 100);
				draw_ptn(app, 293, 655, 576);
				__setColor(app, 16777215);
				draw_kazu_str_sub(app, kakin_dat_get(app), 1, 770, 580, 1, 8, KEY_DIR_5, 0);
			}
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// Sell-all layout with two buttons, "Select All" (j = 0) and "Sell" (j = 1), placed
			// 230 px apart.
			if (app.shop_mode == 1 && app.shop_sell_type == 0){
				for (j = 0; j < 2; ++j){
					if (j == 0){
						__setColor(app, 16777215);
					} else {
						__setColor(app, 16711680);
					}
					pix = 1;
					ptn = 1;
					btnPri = 100;
					// The cursor frame bit 16384 is set only when keyboard selection is on and
					// selGrp points at this button, and is removed while a confirmation is open.
					if (app.selOdr != 0 && j == app.selGrp && app.sys_save[KEY_DIR_17] != 0){
						pix = pix | 16384;
						__setColor(app, 16776960);
						if (app.shop_sel_flg != 0){
							pix = pix & ~16384;
						}
					}
					// "Select All" is disabled with an empty list and "Sell" with no total.
					// Disabled buttons get priority KEY_DIR_ANA_ALL and a dim colour.
					if (j == 0 && app.mnuMax <= 0){
						btnPri = KEY_DIR_ANA_ALL;
						__setColor(app, 9737364);
					} else if (j == 1 && app.shop_all_price <= 0){
						btnPri = KEY_DIR_ANA_ALL;
						__setColor(app, 8323072);
					}
					skad = 0;
					// Key codes KEY_DIR_10 + j are set only when no confirmation or dialog is
					// open, so the buttons do not react underneath one.
					if (app.shop_sel_flg == 0 && app.dialogFlg == 0){
						skad = KEY_DIR_10 + j;
					}
					draw_win_cur_area(app, KEY_DIR_25 + j * 230, 555, 200, 70, pix, ptn, btnPri, (long)skad);
					if (japan == true){
						drawString_sub(app, btnstr[j], 139 + j * 230, 577, 9);
					} else {
						drawString_sub(app, e_btnstr[j], 139 + j * 230, 577, 9);
					}
				}
			} else if (app.tap_key_select == false){
				__setColor(app, 16759296);
				if (app.shop_mode == 8){
					fillRectGradationRGB(485, 575, 130, KEY_DIR_18, 0, 0, 70, 70, 0);
					// The icon moves left by KEY_DIR_2 per extra digit, so it stays next to a
					// right-aligned total.
					draw_ptn(app, 293, 591 - (kazu_keta_get(app, app.shop_all_price) - 1) * KEY_DIR_2 - KEY_DIR_23, 576);
					if (japan == true){
						drawString_sub(app, "合計個数", 374, 580, 8);
					} else {
						drawString_sub(app, "Total: ", 374, 580, 8);
					}
					__setColor(app, 16777215);
					draw_kazu_str_sub(app, app.shop_all_price, 1, 591, 580, 1, 8, KEY_DIR_2, 0);
				} else if (app.shop_mode == 4){
					if (japan == true){
						drawString_sub(app, "合計枚数", 224, 577, 8);
						drawString_sub(app, "枚", 487, 577, 8);
					} else {
						drawString_sub(app, "Total: ", 224, 577, 8);
						drawString_sub(app, " ", 487, 577, 8);
					}
					__setColor(app, 16777215);
					draw_kazu_str_sub(app, app.shop_all_price, 1, 466, 577, 1, 8, KEY_DIR_2, 0);
				} else {
					if (japan == true){
						drawString_sub(app, "合計金額", 224, 577, 8);
						drawString_sub(app, "Ｇ", 487, 577, 8);
					} else {
						drawString_sub(app, "Total: ", 224, 577, 8);
						drawString_sub(app, " ", 487, 577, 8);
					}
					__setColor(app, 16777215);
					draw_kazu_str_sub(app, app.shop_all_price, 1, 466, 577, 1, 8, KEY_DIR_2, 0);
				}
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				pix = 1;
				ptn = 1;
				btnPri = 100;
				if (app.selOdr != 0 && app.selGrp == 0 && app.sys_save[KEY_DIR_17] != 0){
					pix = pix | 16384;
					__setColor(app, 16776960);
				}
				// A zero or negative total disables the action button, as in the sell-all layout.
				if (app.shop_all_price <= 0){
					btnPri = KEY_DIR_ANA_ALL;
					__setColor(app, 8323072);
				}
				skad = 0;
				if (app.shop_sel_flg == 0 && app.dialogFlg == 0){
					skad = KEY_DIR_12;
				}
				draw_win_cur_area(app, KEY_DIR_25, 560, 136, USER_KEY_BUTTON_MAX, pix, ptn, btnPri, (long)skad);
				if (japan == true){
					if (app.shop_mode == 1){
						drawString_sub(app, "売却する", 107, 580, 9);
					} else if (app.shop_mode == 4){
						drawString_sub(app, "交換する", 107, 580, 9);
					} else {
						drawString_sub(app, "購入する", 107, 580, 9);
					}
				} else if (app.shop_mode == 1){
					drawString_sub(app, "Sell", 107, 580, 9);
				} else if (app.shop_mode == 4){
					drawString_sub(app, "Exchange", 107, 580, 9);
				} else {
					drawString_sub(app, "Buy", 107, 580, 9);
				}
				sys_key_req(KEY_DIR_12, KEY_DIR_25, 560, 136, USER_KEY_BUTTON_MAX, 1, 2);
			}
			// ptn is reused here as the page count.
			ptn = (app.mnuMax + pageMax - 1) / pageMax;
			// During a flick jump, the page comes from the jump target with no scroll offset;
			// otherwise it comes from menu_idx_start plus the current menu_pos_add_x offset.
			if (app.menu_flick_jump_idx >= 0){
				page_window_draw(app, 480, 184, stx, sty, ptn, app.menu_flick_jump_idx / pageMax, 0, 960);
			} else {
				page_window_draw(app, 480, 184, stx, sty, ptn, app.menu_idx_start / pageMax, app.menu_pos_add_x, 960);
			}
			if (app.mnuMax > 0){
				// The drag area covers the whole screen, and only when the list has entries.
				drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			// j = 2 is passed to item_list_draw2 while a confirmation or selOdr is active;
			// otherwise 0.
			j = 0;
			if (app.shop_sel_flg != 0 || app.selOdr != 0){
				j = 2;
			}
			item_list_draw2(app, KEY_DIR_25, 221, 430, 102, 451, 111, app.shop_item_list, app.menu_one_page_data, app.menu_idx_start, pageMax, app.mnuMax, 2, app.menu_csr, j, 6, 0, 14);
			// Page arrows appear only with more than one page and no confirmation. They sway 0 to
			// 3 px in opposite directions with sysTim / 4 % 4.
			if (app.mnuMax > pageMax && app.shop_sel_flg == 0){
				draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
				draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
			}
			// The description area is filled only while the list is not scrolling (menu_pos_spd_x
			// is zero).
			if (app.mnuMax > 0 && app.menu_pos_spd_x == 0){
				// In mode 8, once the held count reaches the limit from getZokuHaveItemMax, a red
				// limit notice replaces the description. The notice is drawn only for ids below
				// 375, and its second line only when the price table entry is not negative.
				if (app.shop_mode == 8 && getHaveItemCnt(app.shop_item_list[app.menu_csr], 0) >= getZokuHaveItemMax(app.shop_item_list[app.menu_csr], 1, kakin_item_para[app.menu_csr, 4])){
					__setColor(app, 16711680);
					if (app.shop_item_list[app.menu_csr] < 375){
						if (japan == true){
							drawString_sub(app, "所持限界数を超えるため購入する事が出来ません。", 480, 110, 9);
							if (item_price_tbl[(int)app.shop_item_list[app.menu_csr]] >= 0){
								drawString_sub(app, "再度購入するには一定個数を売却または消費する必要があります。", 480, 140, 9);
							}
						} else {
							drawString_sub(app, "Current inventory has exceeded limits for a transaction.", 480, 110, 9);
							if (item_price_tbl[(int)app.shop_item_list[app.menu_csr]] >= 0){
								drawString_sub(app, "To make this purchase existing inventory must be sold or used.", 480, 140, 9);
							}
						}
					}
				} else {
					__setColor(app, 16777215);
					if (app.shop_item_list[app.menu_csr] < 375 && app.menu_pos_spd_x == 0){
						for (pix = 0; pix < 2; ++pix){
							if (japan == true){
								// Each item has two description lines at (id << 1) + pix; item 10
								// uses entries 20 and 21.
								drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + pix]), 480, 110 + pix * KEY_DIR_16, 9);
							} else {
								drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(app.shop_item_list[app.menu_csr] << 1) + pix]), 480, 110 + pix * KEY_DIR_16, 9);
							}
						}
					}
				}
			}
			// shop_sel_flg values below KEY_DIR_7 are input and confirmation states; larger values
			// show the result message in the final else branch.
			if (app.shop_sel_flg != 0){
				if (app.shop_sel_flg < KEY_DIR_7){
					// Sell-all confirmation: the total is centred by digit count, with two answer
					// buttons taken from row 1 of sel_btn_pos_tbl.
					if (app.shop_mode == 1 && app.shop_sell_type == 0){
						fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
						window_draw(app, 8, 205, 940, 230, KEY_DIR_2, 0, 100);
						if (japan == true){
							__setColor(app, 16777215);
							drawString_sub(app, "本当に売却しますか？", 480, 227, 9);
							__setColor(app, 16776960);
							drawString_sub(app, "合計金額", 480, 257, 9);
						} else {
							__setColor(app, 16777215);
							drawString_sub(app, "Sell the above?", 480, 227, 9);
							__setColor(app, 16776960);
							drawString_sub(app, "Total: ", 480, 257, 9);
						}
						__setColor(app, 16777215);
						draw_kazu_str_sub(app, app.shop_all_price, 1, 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_26), 289, 1, 8, KEY_DIR_2, 0);
						__setColor(app, 16759296);
						if (app.shop_mode != 8 && app.shop_mode != 4){
							if (japan == true){
								drawString_sub(app, "Ｇ", 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_5), 289, 8);
							} else {
								drawString_sub(app, " ", 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_5), 289, 8);
							}
						}
						for (j = 0; j < 2; ++j){
							__setColor(app, 16777215);
							pix = KEY_DIR_2;
							ptn = 0;
							if (j == app.selAsk && app.sys_save[KEY_DIR_17] != 0){
								pix = pix | 16384;
								ptn = 3;
								__setColor(app, 16776960);
							}
							// Button x is column 0 plus j times column 2, width is column 1, and
							// the label is centred at x + width / 2. The key codes are 14 and 15.
							draw_win_cur_area(app, sel_btn_pos_tbl[1, 0] + j * sel_btn_pos_tbl[1, 2], 335, (int)sel_btn_pos_tbl[1, 1], 70, pix, ptn, 100, (long)(14 + j));
							if (japan == true){
								drawString_sub(app, menu_sel_ans_str_tbl[KEY_DIR_5][j], sel_btn_pos_tbl[1, 0] + j * sel_btn_pos_tbl[1, 2] + sel_btn_pos_tbl[1, 1] / 2, 359, 9);
							} else {
								drawString_sub(app, e_menu_sel_ans_str_tbl[KEY_DIR_5][j], sel_btn_pos_tbl[1, 0] + j * sel_btn_pos_tbl[1, 2] + sel_btn_pos_tbl[1, 1] / 2, 359, 9);
							}
						}
					} else {
						// Quantity picker panel for tap selection. Mode 8 dims a shorter band, 368
						// px instead of 464.
						if (app.tap_key_select == true){
							if (app.shop_mode == 8){
								fillRectRGB(0, 176, 960, 368, 2130706432, 0, 1);
							} else {
								fillRectRGB(0, 176, 960, 464, 2130706432, 0, 1);
							}
							window_draw(app, 10, 176, 940, 350, KEY_DIR_2, 0, 100);
							__setColor(app, 16759552);
							setShadowColor(app, 0);
							if (app.shop_mode == 4){
								if (japan == true){
									drawString_sub(app, "所持コイン", 682, 494, 9);
									drawString_sub(app, "枚", 898, 494, 8, KEY_DIR_4);
									__setColor(app, 16777215);
									draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 255), 1, 875, 494, 1, 8, KEY_DIR_2, 0);
								} else {
									drawString_sub(app, "Coins: ", 682, 494, 9);
									drawString_sub(app, " ", 898, 494, 8, KEY_DIR_4);
									__setColor(app, 16777215);
									draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 255), 1, 875, 494, 1, 8, KEY_DIR_2, 0);
								}
							} else if (app.shop_mode != 8){
								if (japan == true){
									drawString_sub(app, "所持金", 682, 494, 9);
									drawString_sub(app, "Ｇ", 896, 494, 8);
									__setColor(app, 16777215);
									draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 875, 494, 1, 8, KEY_DIR_2, 0);
								} else {
									drawString_sub(app, "Gold: ", 682, 494, 9);
									drawString_sub(app, " ", 896, 494, 8);
									__setColor(app, 16777215);
									draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 875, 494, 1, 8, KEY_DIR_2, 0);
								}
							}
							__setColor(app, 16776960);
							setShadowColor(app, 0);
							if (japan == true){
								if (app.shop_mode == 8){
									drawString_sub(app, "合計個数", 780, 294, 9);
								} else if (app.shop_mode == 4){
									drawString_sub(app, "合計枚数", 780, 294, 9);
								} else {
									drawString_sub(app, "合計金額", 780, 294, 9);
								}
							} else if (app.shop_mode == 8){
								drawString_sub(app, "Total: ", 780, 294, 9);
							} else if (app.shop_mode == 4){
								drawString_sub(app, "Total: ", 780, 294, 9);
							} else {
								drawString_sub(app, "Total: ", 780, 294, 9);
							}
							if (app.shop_mode == 8){
								if (drag_button_stat_chk(2) == 0){
									draw_ptn(app, 293, 780 - (kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - 3, 324);
								}
							} else if (app.shop_mode == 4){
								__setColor(app, 16759296);
								if (japan == true){
									drawString_sub(app, "枚", 827, 326, 8);
								} else {
									drawString_sub(app, " ", 827, 326, 8);
								}
							} else {
								__setColor(app, 16759296);
								if (japan == true){
									drawString_sub(app, "Ｇ", 825, 326, 8);
								} else {
									drawString_sub(app, " ", 825, 326, 8);
								}
							}
							__setColor(app, 16777215);
							// The total is hidden while drum 2 is being dragged, except in the
							// final confirmation (shop_sel_flg 11 or more).
							if (app.shop_sel_flg >= 11 || drag_button_stat_chk(2) == 0){
								if (app.shop_mode == 8){
									draw_kazu_str_sub(app, app.shop_all_price, 1, 780 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - KEY_DIR_2) - 3, 326, 1, 8, KEY_DIR_2, 0);
								} else {
									draw_kazu_str_sub(app, app.shop_all_price, 1, 804, 326, 1, 8, KEY_DIR_2, 0);
								}
							}
						}
						// ptn is the step for one more unit (the bundle size
						// kakin_item_para[...,3] in mode 8). In mode 8, j is the limit argument
						// ptn + kakin_item_para[...,4] - 1.
						if (app.shop_sel_flg < KEY_DIR_7){
							ptn = 1;
							j = 99;
							if (app.shop_mode == 8){
								ptn = kakin_item_para[app.menu_csr, 3];
								j = ptn + kakin_item_para[app.menu_csr, 4] - 1;
							}
							// pix becomes 1 when one more step is allowed for this mode by money,
							// coins or held-count limits.
							pix = 0;
							if (app.shop_mode == 0){
								// 所持に対して足りているか
								if (sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[app.menu_csr] * ptn) >= 0){
									// Items with bit 1 clear are capped at 99 held plus queued
									// plus step; held 95 with 3 queued allows a step of 1 (99) but
									// not with 4 queued. Items with bit 1 set are checked against
									// get_now_wep_have_max.
									if ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + ptn) <= 99 || (item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + (app.shop_buy_num_list[app.menu_csr] + ptn) <= get_now_wep_have_max(app)){
										pix = 1;
									}
								}
							} else if (app.shop_mode == 1){
								// 売却は所持数マイナスへいかない
								if (get_have_item_num(app, app.shop_item_list[app.menu_csr], 1) - (app.shop_buy_num_list[app.menu_csr] + ptn) >= 0){
									pix = 1;
								}
							} else if (app.shop_mode == 4){
								// コインはマイナスなし
								if (sint_get(app, app.scr_hensu, 255) >= app.shop_all_price + app.shop_price_list[app.menu_csr] * ptn && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + ptn) <= 99){
									pix = 1;
								}
							} else if (app.shop_mode == 8){
								// The mode 8 check adds the price once, not times ptn, and also
								// needs scr_hensu[99] set or a cursor inside the rows of
								// kakin_item_para.
								if (kakin_dat_get(app) >= app.shop_all_price + app.shop_price_list[app.menu_csr] && getHaveItemCnt(app.shop_item_list[app.menu_csr], app.shop_buy_num_list[app.menu_csr] + ptn) <= getZokuHaveItemMax(app.shop_item_list[app.menu_csr], 1, j)){
									if (app.scr_hensu[99] != 0 || app.menu_csr < kakin_item_para.GetLength(0)){
										pix = 1;
									}
								}
							}
							// askNum is ptn when the next step is refused, and 0 once more than
							// one step is already queued. It chooses between the "how many" prompt
							// and the single-step prompt.
							if (pix == 0){
								askNum = ptn;
							}
							if (app.shop_buy_num_list[app.menu_csr] > ptn){
								askNum = 0;
							}
							if (app.tap_key_select == true){
								// Drum 2 is set up and drawn each frame, and dram_roll_item_draw
								// receives itemIdxSta by reference.
								dram_area_set(2, 321, 235, 271, 185, 400, 362);
								dram_roll_item_draw(app, 2, 321, 235, ref app.itemIdxSta, 1, 4);
								__setColor(app, 16777215);
								if (japan == true){
									if (askNum == 0){
										if (app.shop_mode == 8){
											str = "いくつ交換しますか？";
										} else {
											str = String.Format("いくつ{0}しますか？", menus[(int)app.shop_mode]);
										}
									} else if (ptn == 1){
										if (app.shop_mode == 8){
											str = "１つ購入しますか？";
										} else {
											str = String.Format("１つ{0}しますか？", menus[(int)app.shop_mode]);
										}
									} else {
										if (app.shop_mode == 8){
											str = String.Format("{0}個購入しますか？", get_str_large_num(app, ptn, 1));
										} else {
											str = String.Format("１つ{0}しますか？", menus[(int)app.shop_mode]);
										}
									}
								} else if (askNum == 0){
									if (app.shop_mode == 8){
										str = "How many?";
									} else {
										str = String.Format("How many {0}?", e_menus[(int)app.shop_mode]);
									}
								} else if (ptn == 1){
									if (app.shop_mode == 8){
										str = "Buy 1?";
									} else {
										str = String.Format("{0} 1?", e_menus[(int)app.shop_mode]);
									}
								} else {
									if (app.shop_mode == 8){
										str = String.Format("Buy {0} ?", get_str_large_num(app, ptn, 1));
									} else {
										str = String.Format("{0} 1?", e_menus[(int)app.shop_mode]);
									}
								}
								drawString_sub(app, str, 480, 188, 9);
								// The loop runs once and draws only the Cancel button, with key
								// 14.
								for (j = 0; j < 1; ++j){
									pix = 1;
									ptn = 1;
									__setColor(app, 16777215);
									if (j == app.selMnu && app.sys_save[KEY_DIR_17] != 0){
										pix = pix | 16384;
										__setColor(app, 16776960);
									}
									window_draw(app, 73 + j * 600, 330, 200, 70, pix, ptn, 100);
									sys_key_req(14 + j, 73 + j * 600, 330, 200, 70, 1, 2);
									if (japan == true){
										str = "キャンセル";
									} else {
										str = "Cancel";
									}
									drawString_sub(app, str, 173 + j * 600, 354, 9);
								}
								__setColor(app, 16777215);
								// Detail panel for the item under the cursor, at the bottom of the
								// screen or at the top (py 0) in mode 8.
								var px = 265;
								var py = 528;
								if (app.shop_mode == 8){
									py = 0;
								}
								j = app.shop_item_list[app.menu_csr];
								window_draw(app, px - 10, py, 450, 102, KEY_DIR_2, 0, 100);
								draw_ptn_sub2(app, get_item_icon(j), px + KEY_DIR_5, py + KEY_DIR_17, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
								if (app.shop_mode == 8 && kakin_item_para[app.menu_csr, 3] > 1){
									drawString_sub(app, app.menu_one_page_data[app.menu_csr], px + 60, py + 14, 8);
								} else {
									drawString_sub(app, app.menu_one_page_data[app.menu_csr], px + 60, py + KEY_DIR_9, 8);
								}
								// Items with bits 1 or 2 show a stat and two counts: bit 1 reads
								// ATK from wep_str_tbl[id - 100] and counts from get_have_wep_num,
								// otherwise DEF comes from amr_def_tbl[id - 180].
								if ((item_dat_tbl[j][0] & 3) != 0){
									if ((item_dat_tbl[j][0] & 1) != 0){
										pix = get_have_wep_num(app, j, 0);
										ptn = get_have_wep_num(app, j, 1);
										if (japan == true){
											drawString_sub(app, "ＡＴＫ", px + 265, py + 60, 8, KEY_DIR_6);
											draw_kazu_str_sub(app, wep_str_tbl[j - 100], 1, px + 367, py + 60, 1, 8, KEY_DIR_2, 0);
										} else {
											drawString_sub(app, "ATK", px + 265, py + 60, 8, KEY_DIR_6);
											draw_kazu_str_sub(app, wep_str_tbl[j - 100], 1, px + 367, py + 60, 1, 8, KEY_DIR_2, 0);
										}
									} else {
										if (japan == true){
											drawString_sub(app, "ＤＥＦ", px + 265, py + 60, 8, KEY_DIR_6);
											draw_kazu_str_sub(app, amr_def_tbl[j - 180], 1, px + 367, py + 60, 1, 8, KEY_DIR_2, 0);
										} else {
											drawString_sub(app, "DEF", px + 265, py + 60, 8, KEY_DIR_6);
											draw_kazu_str_sub(app, amr_def_tbl[j - 180], 1, px + 367, py + 60, 1, 8, KEY_DIR_2, 0);
										}
										pix = get_have_item_num(app, j, 0);
										ptn = get_have_item_num(app, j, 1);
									}
									draw_kazu_str_sub(app, pix, 1, px + 240, py + 60, 1, 8, KEY_DIR_2, 0);
									if (japan == true){
										drawString_sub(app, "／", px + 240 - KEY_DIR_18 - 4, py + 60, 8);
										draw_kazu_str_sub(app, ptn, 1, px + 240 - KEY_DIR_SHARP - 8, py + 60, 1, 8, KEY_DIR_2, 0);
										drawString_sub(app, "所持数", px + 84, py + 60, 8);
									} else {
										drawString_sub(app, "/", px + 240 - KEY_DIR_18 - 4, py + 60, 8);
										draw_kazu_str_sub(app, ptn, 1, px + 240 - KEY_DIR_SHARP - 8, py + 60, 1, 8, KEY_DIR_2, 0);
										drawString_sub(app, "Stock: ", px + 84, py + 60, 8);
									}
								} else {
									draw_kazu_str_sub(app, get_have_item_num(app, j, 0), 1, px + 240, py + 60, 1, 8, KEY_DIR_2, 0);
									// Other items always show the held count. A second count after
									// a slash appears when bits 4 or 256 (mask 260) are set, and
									// mode 8 bundles larger than one show their size instead.
									if ((item_dat_tbl[j][0] & 260) != 0){
										if (japan == true){
											drawString_sub(app, "／", px + 240 - KEY_DIR_18 - 4, py + 60, 8);
										} else {
											drawString_sub(app, "/", px + 240 - KEY_DIR_18 - 4, py + 60, 8);
										}
										draw_kazu_str_sub(app, get_have_item_num(app, j, 1), 1, px + 240 - KEY_DIR_SHARP - 8, py + 60, 1, 8, KEY_DIR_2, 0);
									} else if (app.shop_mode == 8 && kakin_item_para[app.menu_csr, 3] > 1){
										if (japan == true){
											drawString_sub(app, "×" + kakin_item_para[app.menu_csr, 3], px + 84, py + KEY_DIR_23, 8);
										} else {
											drawString_sub(app, "x" + kakin_item_para[app.menu_csr, 3], px + 84, py + KEY_DIR_23, 8);
										}
									}
									if (japan == true){
										drawString_sub(app, "所持数", px + 84, py + 60, 8);
									} else {
										drawString_sub(app, "Stock: ", px + 84, py + 60, 8);
									}
								}
								if (app.shop_mode == 8){
									draw_kazu_str_sub(app, app.shop_price_list[app.menu_csr], 1, px + 367 + KEY_DIR_2, py + KEY_DIR_13, 1, 8, KEY_DIR_2, 0);
								} else {
									draw_kazu_str_sub(app, app.shop_price_list[app.menu_csr], 1, px + 367, py + KEY_DIR_13, 1, 8, KEY_DIR_2, 0);
								}
								if (app.shop_mode == 8){
									__setColor(app, 16759296);
									draw_ptn(app, 293, px + 367 - KEY_DIR_MENU, py + KEY_DIR_9);
								} else if (app.shop_mode == 4){
									__setColor(app, 16759296);
									if (japan == true){
										drawString_sub(app, "枚", px + 367 + KEY_DIR_2 + 7, py + KEY_DIR_13, 8);
									} else {
										drawString_sub(app, " ", px + 367 + KEY_DIR_2 + 7, py + KEY_DIR_13, 8);
									}
								} else {
									__setColor(app, 16759296);
									if (japan == true){
										drawString_sub(app, "Ｇ", px + 367 + KEY_DIR_2 + 5, py + KEY_DIR_13, 8);
									} else {
										drawString_sub(app, " ", px + 367 + KEY_DIR_2 + 5, py + KEY_DIR_13, 8);
									}
								}
							}
							// Final confirmation over a dimmed screen, with a prompt chosen by
							// shop_mode.
							if (app.shop_sel_flg >= 11){
								msps = 0;
								if (app.shop_mode == 8){
									fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
								} else {
									fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
								}
								if (app.shop_mode == 1){
									if (japan == true){
										sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_5], menu_sel_ans_str_tbl[KEY_DIR_5], 2, app.selAsk, 14, 0);
									} else {
										sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_5], e_menu_sel_ans_str_tbl[KEY_DIR_5], 2, app.selAsk, 14, 0);
									}
								} else if (app.shop_mode == 4){
									if (japan == true){
										sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_6], menu_sel_ans_str_tbl[KEY_DIR_6], 2, app.selAsk, 14, 0);
									} else {
										sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_6], e_menu_sel_ans_str_tbl[KEY_DIR_6], 2, app.selAsk, 14, 0);
									}
								} else if (app.shop_mode == 8){
									// Without tap selection, mode 8 lists every queued item in a
									// grid three columns wide. The window grows by msps = 14 per
									// extra row; five items give 1 + 4 / 3 = 2 rows and msps = 28.
									if (app.tap_key_select == false){
										skad = 1;
										ptn = 0;
										for (pix = 0; pix < app.mnuMax; ++pix){
											if (app.shop_buy_num_list[pix] > 0){
												ptn = ptn + 1;
											}
										}
										skad = skad + (ptn - 1) / 3;
										msps = skad * 14;
										window_draw(app, 6, 132 - msps, 948, 288 + msps * 2, KEY_DIR_2, 0, 100);
										draw_ptn_sub(app, 209, KEY_DIR_29, 205 + msps - 8, 145, 100, 0);
										__setColor(app, 16776960);
										if (japan == true){
											drawString_sub(app, "交換商品", 480, 156 - msps, 9);
										} else {
											drawString_sub(app, "Shop Items", 480, 156 - msps, 9);
										}
										ptn = 0;
										setFont(0, KEY_DIR_4);
										__setColor(app, 16777215);
										for (pix = 0; pix < app.mnuMax; ++pix){
											if (app.shop_buy_num_list[pix] > 0){
												if (japan == true){
													// Grid position: column ptn % 3 at 273 px spacing
													// and row ptn / 3, moved up by msps to match the
													// enlarged window.
													drawString_sub(app, item_nam_tbl[(int)app.shop_item_list[pix]] + "ｘ" + get_str_large_num(app, app.shop_buy_num_list[pix], 1), 106 + ptn % 3 * 273, 102 + ptn / 3 * KEY_DIR_14 + 80 - msps, 8);
													draw_ptn_sub2(app, item_icon_ptn_get(app, app.shop_item_list[pix]), 106 + ptn % 3 * 273 - KEY_DIR_6, 102 + ptn / 3 * KEY_DIR_14 + 1 + 80 - msps, KEY_DIR_11, KEY_DIR_11, 0, 100, 100, 0, 0, 0, 0, 0, 0);
												} else {
													drawString_sub(app, e_item_nam_tbl[(int)app.shop_item_list[pix]] + "x" + get_str_large_num(app, app.shop_buy_num_list[pix], 1), 106 + ptn % 3 * 273, 102 + ptn / 3 * KEY_DIR_14 + 80 - msps, 8);
													draw_ptn_sub2(app, item_icon_ptn_get(app, app.shop_item_list[pix]), 106 + ptn % 3 * 273 - KEY_DIR_6, 102 + ptn / 3 * KEY_DIR_14 + 1 + 80 - msps, KEY_DIR_11, KEY_DIR_11, 0, 100, 100, 0, 0, 0, 0, 0, 0);
												}
												ptn = ptn + 1;
											}
										}
										setFont(0, KEY_DIR_10);
										if (japan == true){
											sel_window_draw_sub(app, 8, 205 + msps, menu_sel_str_tbl[63], menu_sel_ans_str_tbl[63], null, 2, app.selAsk, 14, 0, 0, 0, 0, 1);
										} else {
											sel_window_draw_sub(app, 8, 205 + msps, e_menu_sel_str_tbl[63], e_menu_sel_ans_str_tbl[63], null, 2, app.selAsk, 14, 0, 0, 0, 0, 1);
										}
									} else {
										if (japan == true){
											sel_window_draw(app, 8, 205, menu_sel_str_tbl[63], menu_sel_ans_str_tbl[63], 2, app.selAsk, 14, 0);
										} else {
											sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[63], e_menu_sel_ans_str_tbl[63], 2, app.selAsk, 14, 0);
										}
									}
								} else {
									if (japan == true){
										sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_4], menu_sel_ans_str_tbl[KEY_DIR_4], 2, app.selAsk, 14, 0);
									} else {
										sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_4], e_menu_sel_ans_str_tbl[KEY_DIR_4], 2, app.selAsk, 14, 0);
									}
								}
								// Only in mode 8 are the total and its labels shifted down by
								// msps.
								__setColor(app, 16776960);
								setShadowColor(app, 0);
								if (japan == true){
									if (app.shop_mode == 8){
										drawString_sub(app, "合計個数", 480, 259 + msps, 9);
									} else if (app.shop_mode == 4){
										drawString_sub(app, "合計枚数", 480, 259, 9);
									} else {
										drawString_sub(app, "合計金額", 480, 259, 9);
									}
								} else if (app.shop_mode == 8){
									drawString_sub(app, "Total: ", 480, 259 + msps, 9);
								} else if (app.shop_mode == 4){
									drawString_sub(app, "Total: ", 480, 259, 9);
								} else {
									drawString_sub(app, "Total: ", 480, 259, 9);
								}
								__setColor(app, 16777215);
								if (app.shop_mode == 8){
									draw_kazu_str_sub(app, app.shop_all_price, 1, 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - KEY_DIR_2) - 3, 291 + msps, 1, 8, KEY_DIR_2, 0);
								} else {
									draw_kazu_str_sub(app, app.shop_all_price, 1, 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_26), 291, 1, 8, KEY_DIR_2, 0);
								}
								__setColor(app, 16759296);
								if (app.shop_mode == 8){
									draw_ptn(app, 293, 480 - (kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_16) / 2 - 3, 290 + msps);
								} else if (app.shop_mode == 4){
									if (japan == true){
										drawString_sub(app, "枚", 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_5), 291, 8, KEY_DIR_4);
									} else {
										drawString_sub(app, " ", 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_5), 291, 8, KEY_DIR_4);
									}
								} else {
									if (japan == true){
										drawString_sub(app, "Ｇ", 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_5), 291, 8);
									} else {
										drawString_sub(app, " ", 480 + ((kazu_keta_get(app, app.shop_all_price) * KEY_DIR_2 + KEY_DIR_10) / 2 - KEY_DIR_5), 291, 8);
									}
								}
							}
						}
					}
				} else {
					// Result message for the value in shop_sel_flg. Any tap on the screen (key 14)
					// dismisses it.
					fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					window_draw(app, 8, 205, 944, 230, 8, 0, 100);
					__setColor(app, 16777215);
					if (japan == true){
						if (app.shop_sel_flg == KEY_DIR_7){
							drawString_sub(app, "購入しました。", 480, 307, 9);
						} else if (app.shop_sel_flg == KEY_DIR_10 || app.shop_sel_flg == KEY_DIR_14){
							drawString_sub(app, "交換しました。", 480, 307, 9);
						} else if (app.shop_sel_flg == KEY_DIR_8){
							drawString_sub(app, "売却しました。", 480, 307, 9);
						}
					} else if (app.shop_sel_flg == KEY_DIR_7){
						drawString_sub(app, "Made the purchase!", 480, 307, 9);
					} else if (app.shop_sel_flg == KEY_DIR_10 || app.shop_sel_flg == KEY_DIR_14){
						drawString_sub(app, "Made the exchange!", 480, 307, 9);
					} else if (app.shop_sel_flg == KEY_DIR_8){
						drawString_sub(app, "Made the sale!", 480, 307, 9);
					}
					draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				}
			}
			// The party strip at the top is skipped when shop_sel_flg is 11, and in mode 8 while
			// the tap quantity picker is open.
			if (app.shop_sel_flg != 11){
				if (app.shop_sel_flg == 0 || app.shop_mode != 8 || app.tap_key_select == false){
					// Centres player_max panels of 186 px; with three players lx is 201, and the
					// strip spans to 759.
					lx = 480 - app.player_max * 93;
					ply_stat_one_draw_sub(app, lx, 6, 7);
					// Per-player equipment comparison for ids below 320 whose item bits intersect
					// 263, shown only while the list is still.
					if (app.mnuMax > 0 && app.shop_item_list[app.menu_csr] < 320 && app.menu_pos_spd_x == 0 && (item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 263) != 0){
						for (j = 0; j < app.player_max; ++j){
							pix = 0;
							// Mode for soubi_para_draw: ids 230 and up or 57 to 99 give 2, ids 180
							// and up give 1, selling from inventory gives 150 + have_item_list
							// entry, and otherwise 0.
							if (app.shop_item_list[app.menu_csr] >= 230 || app.shop_item_list[app.menu_csr] >= 57 && app.shop_item_list[app.menu_csr] < 100){
								pix = 2;
							} else if (app.shop_item_list[app.menu_csr] >= 180){
								pix = 1;
							} else if (app.shop_mode == 1 && app.shop_sell_type == 0){
								pix = 150 + app.have_item_list[app.menu_csr];
							}
							soubi_para_draw(app, app.scr_hensu[269 + j], app.shop_item_list[app.menu_csr], lx + j * 186, 6, pix);
						}
					}
					if (app.shop_sel_flg >= 11){
						// During the final confirmation, the party strip is covered with a
						// translucent fill.
						fillRectRGB(lx, 6, 186 * app.player_max, 90, -1090519040, 0, 1);
					}
				}
			}
			pri = pri | 4096;
		}
		// Bust portraits for slots 2 down to 0, so slot 0 is drawn last and ends up on top.
		if ((flg & SYS_KEY_BUTTON_OFF) != 0){
			var bras = 0;
			var bupAlpha = 100;
			for (j = 2; j >= 0; --j){
				bupAlpha = 100;
				if (app.bupNum[j] != 0){
					bras = 0;
					lx = app.bupPosX[j];
					ly = app.bupPosY[j];
					// Image ids of KEY_DIR_SC_DN and above draw image 4 at the slot position
					// instead of a character bust.
					if (app.bupImg[j] >= KEY_DIR_SC_DN){
						_drawImageNum(app, 4, lx, ly);
					} else {
						// Slot 2 moves right and slot 1 moves left by screen_ofx. Slot 1 is also
						// mirrored, and the flag is reset right after the draw so other sprites
						// are not flipped.
						if (j == 2){
							lx = lx + screen_ofx;
						} else if (j == 1){
							lx = lx - screen_ofx;
						}
						if (j == 1){
							shared_data.sprite_hanten_flg = 1;
						}
						// Slots other than bup_active_pos are drawn with alpha KEY_DIR_ANA_ALL
						// instead of 100.
						if (app.bup_active_pos == j){
							bupAlpha = 100;
						} else {
							bupAlpha = KEY_DIR_ANA_ALL;
						}
						msg_bup_draw(app, lx, ly, app.bupChr[j], app.bupNum[j] + bras, app.face_type[j], app.mouth_type[j], app.tere_type[j], app.bupCnt[j], bupAlpha);
						shared_data.sprite_hanten_flg = 0;
					}
				}
			}
		}
		// The message window is drawn when bit 8 survived the earlier sections or
		// scr_msg_win_put_flg forces it. The text-box style skips its frame while scr_msg_wait is
		// 2.
		if ((flg & 8) != 0 || app.scr_msg_win_put_flg != 0){
			if (app.scr_tbox_msg_flg != 0){
				if (app.scr_msg_wait != 2){
					window_draw(app, 80, 160, 800, 242, KEY_DIR_2, 0, 100);
				}
			} else {
				msg_window_draw(app, -screen_ofx, 480 + screen_ofy, 0);
			}
			pri = pri | 8;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0){
			scr_msg_draw(app);
			// OR-ing cptDrw into flg lets the script layer switch on later sections, such as the
			// any_str text, in this same pass.
			flg = flg | app.cptDrw;
			pri = pri | SYS_KEY_BUTTON_MOVE_END;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0){
			scr_name_draw(app);
			pri = pri | SYS_KEY_BUTTON_MOVE_END;
		}
		// Four any_str lines spaced by fontHeight. A bobbing arrow follows when efe_draw_flg is 0
		// or has bit 128.
		if ((flg & 32768) != 0){
			for (j = 0; j < 4; ++j){
				_code_drawString(app, app.any_str[j], 0, 65535, USER_KEY_BUTTON_MAX, 186 + j * app.fontHeight, 0, 65535, 0, 0);
			}
			if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0){
				draw_ptn(app, 225, 894 + screen_ofx, 480 + screen_ofy + 104 + app.sysTim / 4 % 5);
			}
			pri = pri | 32768;
		}
		// The mini map wait counts down once per call and stops at zero.
		if (app.mini_map_wait > 0){
			app.mini_map_wait--;
		}
		// Bits collected in clrDrw during the pass are merged into the result, then cleared so
		// they are not reported again.
		pri = pri | app.clrDrw;
		app.clrDrw = 0;
		return pri;
	}

}
