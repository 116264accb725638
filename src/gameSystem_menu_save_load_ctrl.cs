/*
 * Runs the save and load menus as per-frame control and draw routines that share all their state
 * on the GameLib object. Saving steps through the phase in app.sys_menu_pha: slot browsing
 * (KEY_DIR_11), a yes/no confirm (KEY_DIR_12), a failure notice (KEY_DIR_14) and, in any other
 * phase, a result notice; menu_save_draw picks its overlay from the same phase, so control must
 * set the phase before the frame's draw. menu_load_init copies the selection state into the bk_
 * fields, which the title-return and back paths later copy back. menu_load_ctrl repeats the browse
 * and confirm steps with KEY_DIR_7 and KEY_DIR_8 and ends in game_load.
 */
using System;
using System.IO;

using UnityEngine;

public partial class gameSystem
{



	/* save load */
	private void menu_save_ctrl(GameLib app)
	{
		int l_ret_key_dir;
		int _tmp_update_kakin_page = 0;
		int _tmp_pos_sel = 0;
		// Any of these shop or gatya states sets bit 26 of cptDrw on every frame of the save menu;
		// menu_save_ret sets the same bit.
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
		{
			app.cptDrw |= (1 << 26);
		}
		// All input handling waits until menu_act_time is zero and no title exit is pending. The
		// title-return block at the end of the method checks these again on its own.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			if (app.sys_menu_pha == KEY_DIR_11)
			{
				if ((app.joy & DEF_KEY_MOVE) == 0)
				{
					// When no move key is held, a press on soft key 106 or 107 is merged into
					// joyCnt as bit 7 or bit 6. The later joyCnt & 192L test covers both bits, so
					// a soft key acts like the held keys that toggle the dialog choice.
					if (IsButtonDownSoftKey(true, 106))
					{
						app.joyCnt |= (1 << 7);
					}
					else if (IsButtonDownSoftKey(true, 107))
					{
						app.joyCnt |= (1 << 6);
					}
				}
				// A result of 2 flicks to the first slot and 3 to the last (selEqu - 1). A result
				// of 0 hands over to the page-window touch, which returns a 1-based slot index
				// when positive. Tapping the page already shown only resets the touch state.
				int chkFlickStack = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if (chkFlickStack == 0)
				{
					chkFlickStack = page_window_touch_ctrl(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr);
					if (chkFlickStack > 0)
					{
						if (chkFlickStack - 1 != app.menu_idx_start)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
							menu_flick_set(app, chkFlickStack - 1, app.menu_idx_start, 1, 0);
						}
						else
						{
							page_window_touch_init(app);
						}
					}
				}
				else if (chkFlickStack == 2)
				{
					menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				}
				else if (chkFlickStack == 3)
				{
					menu_flick_set(app, app.selEqu - 1, app.menu_idx_start, 1, 1);
				}

				// menu_sel is -1 on any frame without a choice, which covers an open
				// return-to-title dialog (genCnt != 0) and a menu with neither selGrp nor
				// title_jump set. The confirm step below tests for -1.
				if (app.genCnt == 0)
				{
					if (app.selGrp != 0 || app.title_jump != 0)
					{
						app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu,
							app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
					}
					else
					{
						app.menu_sel = -1;
					}
				}
				else
				{
					app.menu_sel = -1;
				}

				// When a flick finishes, a pending jump target wins and is cleared back to -1.
				// Otherwise the page start follows the cursor, so menu_idx_start always holds the
				// page the flick began from.
				chkFlickStack = menu_flick_ctrl(app, ref app.menu_csr, 1);
				if (chkFlickStack != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}
					else
					{
						app.menu_idx_start = app.menu_csr;
					}
				}

				if (app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0)
				{
					// The confirm always opens with selAsk = 1 as its default answer, so a plain
					// confirm press does not save. The 768L trigger mask blocks a choice made on
					// the same frame as those keys.
					if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0 && app.genCnt == 0)
					{
						app.selAsk = 1;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						app.sys_menu_pha = KEY_DIR_12;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
						app.joy_wait = 3;
					}
					else if (app.genCnt != 0)
					{
						// A direct pick through the 786432L mask gives an option index that is
						// compared with genFlg. In touch mode, tapping a new option or the current
						// one sets _tmp_pos_sel, so one tap also confirms.
						if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 786432L) != 0)
						{
							l_ret_key_dir = get_sc_key_idx((int)(app.joyTrg & 786432L)) - 4;
							if (app.genFlg != l_ret_key_dir)
							{
								app.genFlg = (sbyte)l_ret_key_dir;
								if (touch_mode == 0)
								{
									snd_req_sub(app, KEY_DIR_9, 1);
								}
								else
								{
									_tmp_pos_sel = 1;
								}
							}
							else
							{
								_tmp_pos_sel = 1;
							}
						}
						if ((app.joyTrg & 1280L) != 0 || _tmp_pos_sel != 0)
						{
							if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || _tmp_pos_sel != 0)
							{
								snd_req_sub(app, KEY_DIR_10, 1);
								// Only genCnt 1 with genFlg 0 leaves for game phase 122. Any other
								// confirm, like a cancel, drops genCnt by one and clamps it at
								// zero. The soft keys go back to set 3, or to set 9 when either
								// special save flag is set.
								if (app.genCnt == 1 && app.genFlg == 0)
								{
									app.gamPha = 122;
								}
								else
								{
									if (app.clr_save_flg == 0)
									{
										app.sftKeyChg = 3;
									}
									else
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0)
									{
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt--;
									if (app.genCnt < 0)
									{
										app.genCnt = 0;
									}
								}
							}
							else
							{
								snd_req_sub(app, KEY_DIR_10, 1);
								if (app.clr_save_flg == 0)
								{
									app.sftKeyChg = 3;
								}
								else
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								if (app.taiken_save_flg != 0)
								{
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt--;
								if (app.genCnt < 0)
								{
									app.genCnt = 0;
								}
							}
						}
						else if ((app.joyCnt & 192L) != 0 && app.genCnt <= 2)
						{
							// (genFlg + 1) & 1 flips the choice between 0 and 1. For example,
							// genFlg 1 becomes 0.
							app.genFlg = (sbyte)(app.genFlg + 1 & 1);
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						// Leaves the method at once while the dialog is not at level 1, which also
						// skips the title-return block.
						if (app.genCnt != 1)
						{
							return;
						}
					}
				}
			}
			else if (app.sys_menu_pha == KEY_DIR_12)
			{
				long l_time_2100_9_9 = now_get_game_time(app);
				long l_time_2100_9_9_bk = l_time_2100_9_9;
				// Same direct-pick rule as in the dialog above. Without a direct pick, sel_ctrl
				// moves selAsk from the held keys.
				if ((app.joyTrg & 786432L) != 0)
				{
					l_ret_key_dir = get_sc_key_idx((int)(app.joyTrg & 786432L)) - 4;
					if (app.selAsk != l_ret_key_dir)
					{
						app.selAsk = l_ret_key_dir;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						if (touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							_tmp_pos_sel = 1;
						}
					}
					else
					{
						_tmp_pos_sel = 1;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app, true);
				}
				// Soft key 1 goes back to browsing. Setting _tmp_update_kakin_page stops the
				// title-return block at the end from acting on the same press in the same frame.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.sys_menu_pha = KEY_DIR_11;
					_tmp_update_kakin_page = 1;
					if (app.clr_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || _tmp_pos_sel != 0)
				{
					app.sys_menu_pha = KEY_DIR_11;
					_tmp_update_kakin_page = 1;
					app.joy_wait = 3;
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0)
					{

						app.sftKeyChg = 9;
					}
					// selAsk 0 is the answer that saves.
					if (app.selAsk == 0)
					{
						int l_res;
						// For a jump from the shop or review, scr_hensu 7, 276 and 277 are set
						// before game_save and restored from keep_msg_game after it. The saved
						// file gets the cleared values, while the running game keeps its own.
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								app.scr_hensu[7] = 1;	/* メニュー画面に戻る時はインデックスインフォは表示できる状態 */
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}
						if (isKakinShop(app))
						{
							// Same slot-to-file mapping as game_save below. Cursors 0 to 2 keep
							// their index and higher cursors skip index 3; for example, cursor 3
							// becomes index 4.
							if (app.menu_sel < 3)
							{
								indexAutoSaveKakinShop = app.menu_sel;

							}
							else
							{
								indexAutoSaveKakinShop = app.menu_sel + 1;
							}
							app.sys_menu_pha = KEY_DIR_13; //save completed!!!
						}
						app.startGameTime = currentTimeMillis();
						if (app.menu_sel < 3)
						{
							l_res = game_save(app, l_time_2100_9_9, app.menu_sel);
						}
						else
						{
							l_res = game_save(app, l_time_2100_9_9, app.menu_sel + 1);
						}
						game_save(app, l_time_2100_9_9, 3);
						requestNotifySaveNow(app, true, true, true);
						save_item_make(app);

						// Only the result of the slot save picks the next phase: a positive result
						// goes to KEY_DIR_13 and anything else to the KEY_DIR_14 failure notice.
						// menu_ret_cancel_flg stays 1 until a notice is dismissed.
						if (l_res > 0)
						{
							app.sys_menu_pha = KEY_DIR_13;
						}
						else
						{
							app.sys_menu_pha = KEY_DIR_14;
						}
						menu_ret_cancel_flg = 1;

						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							if (app.kakin_shop_flg == 0)
							{
								/* OK, 復帰できる状態になっている */
								app.scr_hensu[276] = app.keep_msg_game[0];
								app.scr_hensu[277] = app.keep_msg_game[1];
								app.scr_hensu[7] = app.keep_msg_game[2];
							}
							else
							{
								// A shop save marks kakin_shop_flg as 3. menu_save_ret later reads
								// this value to choose menu 9.
								app.kakin_shop_flg = 3;
							}
						}
					}
				}
			}
			else if (app.sys_menu_pha == KEY_DIR_14)
			{
				// Any key in the 17664L mask dismisses the failure notice, and both branches play
				// the same sound. Soft key set 9 wins whenever taiken_save_flg is set, even when
				// clr_save_flg is zero.
				if ((app.joyTrg & 17664L) != 0)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						snd_req_sub(app, KEY_DIR_10, 1);
					}
					else
					{
						snd_req_sub(app, KEY_DIR_10, 1);
					}

					if (app.clr_save_flg == 0)
					{
						app.sftKeyChg = 3;
					}
					else
					{
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0)
					{
						app.sftKeyChg = 9;
					}

					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = KEY_DIR_11;
					app.joy_wait = 3;
					menu_ret_cancel_flg = 0;
					_tmp_update_kakin_page = 1;
					if (app.kakin_jump_flg != 0 || app.review_flg != 0)
					{
						if (app.kakin_shop_flg != 0)
						{
							// A failed save from the shop puts kakin_shop_flg at 2, which
							// menu_save_ret handles in its own branch.
							app.kakin_shop_flg = 2;
						}
					}
				}
			}
			else
			{
				//notifySaveNow
				if (!isDrawNotifySaveNow())
				{
					if ((app.joyTrg & 17664L) != 0)
					{
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						else
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}

						if (app.clr_save_flg == 0)
						{
							app.sftKeyChg = 3;
						}
						else
						{
							app.sftKeyChg = 9;
						}
						if (app.taiken_save_flg != 0)
						{
							app.sftKeyChg = 9;
						}

						app.genCnt = 0;
						app.sftKeyChg2 = 0;
						app.sys_menu_pha = KEY_DIR_11;
						app.joy_wait = 3;
						menu_ret_cancel_flg = 0;
						_tmp_update_kakin_page = 1;
						if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							// menu_save_ret runs after the phase is back at KEY_DIR_11, so it
							// takes its browse-exit path: it restores the saved selection and
							// calls kill_menu. The flags are then cleared and the shop state or
							// review jump is picked.
							menu_save_ret(app);
							app.selSys = 0;
							app.selGrp = 0;
							app.kakin_jump_flg = 0;
							if (app.kakin_shop_flg == 0)
							{
								app.mnuFlg = 0;
								app.cptDrw &= (~(1 << 5));
								app.scr_hensu[7] = 0;
							}
							else
							{
								app.kakin_shop_flg = 1;
							}

							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							if (app.review_flg != 0)
							{
								review_jump_set(app);
							}
							else if (isKoukokuClear)
							{
								isKoukokuClear = false;
								changePhaseKakinShop(app, 2);
							}
							kakin_sel_ctrl_init(app, app.selGrp);
						}
						else if (app.kakin_gatya_flg > 0)
						{
							// selOpt is set to 1 only for the menu_save_ret call. If that call
							// takes its kakin_gatya_flg path, it copies selOpt into selSys, and
							// because selSys is then nonzero kakin_gatya_flg stays set. selOpt is
							// cleared right after.
							app.selOpt = 1;
							menu_save_ret(app);
							app.selOpt = 0;
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}
		}
		// Soft key 1 in browsing mode leaves a title jump. Without special save flags it restores
		// the backed-up selection, game phase and music. With a special save flag it opens the
		// return-to-title dialog at level 1 with genFlg 1 instead.
		if (app.title_jump != 0 && app.menu_act_time == 0 && _tmp_update_kakin_page == 0 && app.sys_menu_pha == KEY_DIR_11 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, KEY_DIR_10, 1);
			if (app.clr_save_flg == 0 && app.taiken_save_flg == 0)
			{
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = KEY_DIR_6;
					app.sync_time = KEY_DIR_ALL;

					// Clears bits 4 and 5 of mnuFlg.
					app.mnuFlg = app.mnuFlg & ~(3 << 4);
					app.map_rewrite_flg = 1;
					app.scr_hensu[7] = 0;
				}
				sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
				app.title_jump = 0;
			}
			else
			{
				app.genCnt = 1;
				app.genFlg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}

	/// <summary>
	/// Draws the save screen for the current phase: the slot pages (two while a page slides), the
	/// page arrows, and then the dialog or notice overlay.
	/// </summary>
	private void menu_save_draw(GameLib app)
	{
		var l_msg_1 = new String[2];
		int i;
		int mnuIdxCount = 1;
		int l_page_ofs = 0;
		int l_page_idx_ofs_y = 0;
		int l_page_add_range_x;
		int menu_csr_slot;
		int l_dir_y;
		int l_ofs_y;
		int l_pos_add = 1;
		int menu_sel;
		int l_depth;
		int l_btn_y;
		RectInt l_rc_txt_area = new RectInt(6, 66, 948, 456);

		const int l_mnu_axis_max = 2;
		var l_pos_axis_tbl = new Pos2Int[l_mnu_axis_max];
		for (i = 0; i < l_mnu_axis_max; i++)
		{
			l_pos_axis_tbl[i] = new Pos2Int();
		}
		// Arrow offsets used only in the shop, where getPosision fills l_pos_axis_tbl from them.
		// Elsewhere the table keeps freshly built entries.
		var l_axis_ofs_tbl = new Pos2Int[] { new Pos2Int(0, KEY_DIR_16), new Pos2Int(-504, KEY_DIR_18) };

		if (isKakinShop(app))
		{
			getPosision(ref l_pos_axis_tbl, l_axis_ofs_tbl);
		}

		window_draw(app, l_rc_txt_area.x, l_rc_txt_area.y, l_rc_txt_area.width, l_rc_txt_area.height, KEY_DIR_2, 0, 100);

		menu_sel = app.menu_csr;

		// While a flick jump is pending, the page window shows the jump target instead of the
		// cursor.
		if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_flick_jump_idx, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		/* クリップ有効に */
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], (float)(l_page_ofs + screen_ofx), (float)(l_page_idx_ofs_y - screen_ofy), 960.0f, 640.0f, 480.0f, 320.0f);
			clip_enable_flg = false;
			l_page_ofs -= screen_ofx;
			l_page_idx_ofs_y -= screen_ofy;

			mnuIdxCount = 2;
		}

		for (i = 0; i < mnuIdxCount; i++)
		{
			l_page_add_range_x = l_page_ofs + 480 + app.menu_pos_add_x;
			// When the slide offset is positive, the second page is the previous slot placed 960
			// pixels to the left; otherwise it is the next slot to the right. For example, cursor
			// 2 with offset 100 draws slot 2 at l_page_ofs + 580 and slot 1 at l_page_ofs - 380.
			// l_pos_add keeps its value for the rest of the loop.
			if (i != 0 && app.menu_pos_add_x > 0)
			{
				l_pos_add = -1;
			}
			if (app.menu_flick_jump_idx >= 0 && i > 0)
			{
				menu_csr_slot = app.menu_flick_jump_idx;
			}
			else
			{
				menu_csr_slot = menu_sel + i * l_pos_add;
			}
			l_page_add_range_x += 960 * (i * l_pos_add);
			l_dir_y = l_page_idx_ofs_y + 106 - KEY_DIR_26;

			save_item_draw(app, menu_csr_slot, l_page_add_range_x, l_dir_y, menu_csr_slot);
		}

		/* クリップ無効に */
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		l_dir_y = KEY_DIR_ANA_ALL;
		l_btn_y = 60;
		l_ofs_y = 10;
		l_depth = 288;
		Pos2Int l_relat_pos = l_pos_axis_tbl[0];
		// sysTim / 4 % 4 moves the arrows 0 to 3 pixels outward in steps of four frames. The touch
		// regions from sys_key_req do not use this wobble.
		draw_ptn_sub2(app, 265, 10 + l_relat_pos.x - app.sysTim / 4 % 4, l_depth + l_relat_pos.y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, l_ofs_y + l_relat_pos.x, l_depth + l_relat_pos.y + 2, l_dir_y, l_btn_y, 1, 2);

		l_relat_pos = l_pos_axis_tbl[1];
		int l_idx_axis = 900;
		draw_ptn_sub2(app, 266, l_idx_axis + l_relat_pos.x + app.sysTim / 4 % 4, l_depth + l_relat_pos.y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, l_idx_axis + l_relat_pos.x - 5, l_depth + l_relat_pos.y + 2, l_dir_y, l_btn_y, 1, 2);

		if (isKakinShop(app))
		{
			drawSaveChar(app, 0, 0, l_rc_txt_area);
		}

		if (app.sys_menu_pha == KEY_DIR_11)
		{
			if (app.genCnt != 0)
			{
				if (app.genCnt == 1)
				{
					if (japan)
					{
						l_msg_1[0] = "タイトルに戻りますか？";
						l_msg_1[1] = string.Empty;
					}
					else
					{
						l_msg_1[0] = "Return to title?";
						l_msg_1[1] = string.Empty;
					}
					fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					if (japan)
						sel_window_draw(app, 8, 205, l_msg_1, ask_str, 2, app.genFlg + 1 & 1, KEY_DIR_5, 1);
					else
						sel_window_draw(app, 8, 205, l_msg_1, e_ask_str, 2, app.genFlg + 1 & 1, KEY_DIR_5, 1);
				}
			}
		}

		else if (app.sys_menu_pha == KEY_DIR_12)
		{
			int l_idx_sel_ans = 6;
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);

			if (isKakinShop(app))
			{
				// Answer table row 64 serves the shop wording and row 6 serves all other cases.
				l_idx_sel_ans = 64;
				if (japan)
				{
					l_msg_1[0] = string.Format("データ．{0}をセーブ場所にしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
				}
				else
				{
					l_msg_1[0] = string.Format("Use File {0} as a save space?", get_str_large_num(app, app.menu_sel + 1, 1));
				}
			}
			else
			{
				if (japan)
				{
					// A nonzero first field of the slot's sav_tmp_dat marks a slot that already
					// holds data, which picks the overwrite wording. The file number shown is
					// menu_sel + 1, so menu_sel 3 is shown as File 4, matching its save index 4.
					if (app.sav_tmp_dat[app.menu_sel][0] != 0)
					{
						l_msg_1[0] = string.Format("データ．{0}を上書きしてセーブしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
					}
					else
					{
						l_msg_1[0] = string.Format("データ．{0}にセーブしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
					}
				}
				else
				{
					if (app.sav_tmp_dat[app.menu_sel][0] != 0)
					{
						l_msg_1[0] = string.Format("Overwrite File {0}?", get_str_large_num(app, app.menu_sel + 1, 1));
					}
					else
					{
						l_msg_1[0] = string.Format("Save to File {0}?", get_str_large_num(app, app.menu_sel + 1, 1));
					}
				}
				l_msg_1[1] = string.Empty;
			}

			if (japan)
				sel_window_draw(app, 8, 205, l_msg_1, menu_sel_ans_str_tbl[l_idx_sel_ans], 2, app.selAsk + 1 & 1, KEY_DIR_5, 1);
			else
				sel_window_draw(app, 8, 205, l_msg_1, e_menu_sel_ans_str_tbl[l_idx_sel_ans], 2, app.selAsk + 1 & 1, KEY_DIR_5, 1);

			if (app.kakin_gatya_flg != 0)
			{
				__setColor(app, 16776960);
				if (japan)
				{
					drawString_sub(app, "（挑戦１回ごとに、このデータに自動でセーブされます）", 480, 257, 9);
				}
				else
				{
					drawString_sub(app, "(Each time the game is challenged, the game will be auto-saved.)", 480, 257, 9);
				}
			}
		}

		else if (app.sys_menu_pha == KEY_DIR_14)
		{
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			window_draw(app, 8, 205, 944, 230, 1, 2, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (japan)
			{
				l_msg_1[0] = string.Format("データ．{0}にセーブできませんでした。", get_str_large_num(app, app.menu_sel + 1, 1));
				drawString_sub(app, l_msg_1[0], 480, 294, 9);
				drawString_sub(app, "空き容量や設定等をご確認ください。", 480, 320, 9);
			}
			else
			{
				l_msg_1[0] = string.Format("Cannot save to File {0}.", get_str_large_num(app, app.menu_sel + 1, 1));
				drawString_sub(app, l_msg_1[0], 480, 294, 9);
				drawString_sub(app, "Please check available space or device settings.", 480, 320, 9);
			}

			// The animation frame cycles through five frames, one step every four frames. The
			// full-screen sys_key_req region lets a tap anywhere dismiss the notice.
			draw_ptn(app, 225, 902, 355 + app.sysTim / 4 % 5);
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
		else if (!isDrawNotifySaveNow())
		{
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			window_draw(app, 8, 205, 944, 230, 1, 2, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (isKakinShop(app))
			{
				if (japan)
				{
					l_msg_1[0] = string.Format("データ．{0}をセーブ場所にしました。", get_str_large_num(app, app.menu_sel + 1, 1));
					drawString_sub(app, l_msg_1[0], 480, 307, 9);
				}
				else
				{
					l_msg_1[0] = string.Format("Used File {0} as save space.", get_str_large_num(app, app.menu_sel + 1, 1));
					drawString_sub(app, l_msg_1[0], 480, 307, 9);
				}
			}
			else if (app.kakin_gatya_flg == 0)
			{
				if (japan)
				{
					l_msg_1[0] = string.Format("データ．{0}にセーブしました。", get_str_large_num(app, app.menu_sel + 1, 1));
					drawString_sub(app, l_msg_1[0], 480, 307, 9);
				}
				else
				{
					l_msg_1[0] = string.Format("Saved to File {0}.", get_str_large_num(app, app.menu_sel + 1, 1));
					drawString_sub(app, l_msg_1[0], 480, 307, 9);
				}
			}
			else
			{
				if (japan)
				{
					l_msg_1[0] = string.Format("データ．{0}にセーブしました。", get_str_large_num(app, app.menu_sel + 1, 1));
					drawString_sub(app, l_msg_1[0], 480, 277, 9);
					__setColor(app, 16742006);
					drawString_sub(app, "（練成に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 480, 307, 9);
					drawString_sub(app, "練成中は電源を切ったりしないようお願いします）", 480, 337, 9);
				}
				else
				{
					l_msg_1[0] = string.Format("Saved to File {0}.", get_str_large_num(app, app.menu_sel + 1, 1));
					drawString_sub(app, l_msg_1[0], 480, 277, 9);
					__setColor(app, 16742006);
					drawString_sub(app, "(Each time the game is challenged, the game will be auto-saved.", 480, 307, 9);
					drawString_sub(app, "To prevent data corruption, do not turn off the device while playing.)", 480, 337, 9);
				}
			}

			draw_ptn(app, 225, 902, 355 + app.sysTim / 4 % 5);
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
	}

	/// <summary>
	/// Back handler for the save menu. In browsing it restores the backed-up selection and closes
	/// the menu after choosing where to return. In the confirm it only goes back to browsing. In
	/// the notice phases it only sets menu_ret_snd_cancel_flg, so the notice stays open.
	/// </summary>
	private void menu_save_ret(GameLib app)
	{
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || app.kakin_gatya_flg > 0)
		{
			app.cptDrw |= (1 << 26);
		}
		if (app.sys_menu_pha == KEY_DIR_11)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
			app.sub_cock_draw_cancel_flg = 0;
			// A shop return with menu_func_exec_idx 2 goes through menu_kakin_ret. Any other shop
			// return (flag 2) resets kakin_shop_flg to 1 and sets a fixed selection with soft key
			// set 0.
			if (app.kakin_shop_flg == 2 && menu_func_exec_idx == 2)
			{
				menu_kakin_ret(app);
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
			}
			else if (app.kakin_shop_flg == 2)
			{
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;
				app.selSys = app.selOpt;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				app.selSys = 1;
				app.selGrp = 0;
				app.selItm = 1; //見た目のカーソル位置にあわせる
				app.selAsk = 0; //見た目のカーソル位置にあわせる
				app.sftKeyChg = 0;
			}
			else if (app.review_flg != 0)
			{

			}
			else
			{
				// A gatya return copies selSys and selGrp back from selOpt and selUse.
				// kakin_gatya_flg is cleared only when selSys becomes 0.
				if (app.kakin_gatya_flg > 0)
				{
					app.selSys = app.selOpt;
					app.selGrp = app.selUse;
					if (app.selSys == 0)
					{
						app.kakin_gatya_flg = 0;
					}
					kakin_sel_ctrl_init(app, app.selGrp);
				}
				else
				{
					app.selMnu = 7;
					if (app.kakin_shop_flg == 3)
					{
						app.selMnu = 9;
					}
					app.not_flip_cnt = 4;
				}
			}

			kill_menu();

		}
		else if (app.sys_menu_pha == KEY_DIR_12)
		{
			app.sys_menu_pha = KEY_DIR_11;
			if (app.clr_save_flg != 0)
			{
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2 = 0;
		}
		else
		{
			menu_ret_snd_cancel_flg = 1;
		}
	}

    /// <summary>
    /// Prepares the load menu. It backs up the selection state for later restore, starts the cursor
    /// from sys_save[4], builds the slot list and its preview images, and either registers the load
    /// delegates or, on a title jump, switches gamPha.
    /// </summary>
    private void menu_load_init(GameLib app)
    {
        app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;

		app.menu_csr = app.sys_save[4];
		app.selSys = 1;

		app.menu_idx_start = app.menu_csr;
		save_item_make(app);

		// Fields 122 and 123 of the slot data feed the two preview images.
		menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][122], 0);
		menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][123], 1);

		app.sftKeyChg = 3;
		app.genFlg = 0;
		app.selGrp = 1;
		app.loadAsk = 0;

		if (app.title_jump == 0)
		{
			add_menu(new Delegate(this.menu_load_ctrl), new Delegate(this.menu_load_draw), new Delegate(this.menu_load_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = KEY_DIR_7;
		}

		app.selEqu = 3;
		app.selEqu = 5;

		// The cursor is clamped to slot 0 when sys_save[4] is at or past the slot count.
		if (app.menu_csr >= app.selEqu)
		{
			app.menu_csr = 0;
		}

		menu_flick_init(app);
		page_window_touch_init(app);

		app.sys_menu_pha = KEY_DIR_7;
    }

    /// <summary>
    /// Per-frame control for the load menu. The browse step matches the save menu, except that the
    /// previews refresh on each page change and only a slot with data opens the confirm.
    /// </summary>
    private void menu_load_ctrl(GameLib app)
    {
		int l_ret_key_dir = 0;
		int _tmp_set_phase_save_coord = 0;
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0)
		{
			if (app.sys_menu_pha == KEY_DIR_7)
			{
				if ((app.joy & DEF_KEY_MOVE) == 0)
				{
					if (IsButtonDownSoftKey(true, 106))
					{
						app.joyCnt |= (1 << 7);
					}
					else if (IsButtonDownSoftKey(true, 107))
					{
						app.joyCnt |= (1 << 6);
					}
				}
				int chkFlickStack = menu_flick_chk(app, app.menu_csr, app.selEqu - 1);
				if (chkFlickStack == 0)
				{
					chkFlickStack = page_window_touch_ctrl(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr);
					if (chkFlickStack > 0)
					{
						if (chkFlickStack - 1 != app.menu_idx_start)
						{
							snd_req_sub(app, KEY_DIR_10, 1);					
							menu_flick_set(app, chkFlickStack - 1, app.menu_idx_start, 1, 0);							
						}
						else
						{
							page_window_touch_init(app);
						}
					}
				}
				else if (chkFlickStack == 2)
				{
					menu_flick_set(app, 0, app.menu_idx_start, 1, 1);
				}
				else if (chkFlickStack == 3)
				{
					menu_flick_set(app, app.selEqu -1, app.menu_idx_start, 1, 1);
				}
				
				if (app.genCnt == 0)
				{
					if (app.selGrp != 0 || app.title_jump != 0)
					{
						app.menu_sel = menu_proc(app, app.menu_one_page_data, app.selEqu,
							app.selEqu, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
					}
					else
					{
						app.menu_sel = -1;
					}
				}
				else
				{
					app.menu_sel = -1;
				}

				chkFlickStack = menu_flick_ctrl(app, ref app.menu_csr, 1);
				if (chkFlickStack != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}
					else
					{
						app.menu_idx_start = app.menu_csr;
					}
					// Previews are replaced only for a slot with data, so an empty slot keeps the
					// previous images.
					if (app.sav_tmp_dat[app.menu_csr][0] != 0)
					{
						menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][122], 0);
						menu_mbup_img_set(app, app.sav_tmp_dat[app.menu_csr][123], 1);
					}
				}

				if (app.selGrp != 0 || app.title_jump != 0)
				{
					if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0)
					{
						// Choosing an empty slot does nothing; the confirm opens only when the
						// slot's first field is nonzero.
						if (app.sav_tmp_dat[app.menu_sel][0] != 0)
						{
							app.selAsk = 1;
							sel_ctrl_init(app, 1, app.selAsk, 2);
							app.sys_menu_pha = KEY_DIR_8;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}

			else if (app.sys_menu_pha == KEY_DIR_8)
			{
				if ((app.joyTrg & 786432L) != 0)
				{
					l_ret_key_dir = get_sc_key_idx((int)(app.joyTrg & 786432L)) - 4;
					if (app.selAsk != l_ret_key_dir)
					{
						app.selAsk = l_ret_key_dir;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						if (touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							_tmp_set_phase_save_coord = 1;
						}
					}
					else
					{
						_tmp_set_phase_save_coord = 1;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app, true);
				}

				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.sys_menu_pha = KEY_DIR_7;
					// l_ret_key_dir = 1 marks that the confirm used this frame's input. The
					// title-exit check at the end needs it to be zero, so going back here does not
					// also leave the title menu.
					l_ret_key_dir = 1;
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || _tmp_set_phase_save_coord != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					l_ret_key_dir = 1;

					// selAsk 1 is the answer that goes back; any other answer loads.
					if (app.selAsk == 1)
					{
						app.sys_menu_pha = KEY_DIR_7;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.sync_time = KEY_DIR_ALL;
						snd_stop(app, 0);

						image_delete(app, 1);
						image_delete(app, 2);
						image_delete(app, 9);
						image_delete(app, 3);
						image_delete(app, 10);
						// A pending btl_shouhi_agp_num is passed back through kakin_dat_add and
						// zeroed before the load.
						if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
						{
							kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
							app.btl_shouhi_agp_num = 0;
						}
						// Uses the same slot-to-file mapping as saving, so cursor 3 loads index 4.
						if (app.menu_sel < 3)
						{
							game_load(app, app.menu_sel);
						}
						else
						{
							game_load(app, app.menu_sel + 1);
						}

						app.not_flip_cnt = 1;
						// A title-jump load keeps the menus registered.
						if (app.title_jump == 0)
						{
							kill_menu_all();
						}
					}
				}
			}
		}
		// Leaving a title jump takes two frames. Soft key 1 sets title_menu_end_flg, which stops
		// the main input block. On the next frame with menu_act_time zero, this branch restores
		// the backed-up selection, game phase and music and clears both flags.
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			if (app.title_menu_end_flg != 0)
			{
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;

				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}

				sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
				app.map_rewrite_flg = 1;
				app.title_jump = 0;
				app.title_menu_end_flg = 0;

			}
			else if (l_ret_key_dir == 0 && app.sys_menu_pha == KEY_DIR_7 && app.genCnt == 0)
			{
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.title_menu_end_flg = 1;
					app.sftKeyChg = 0;
				}
			}
		}
	}
}
