/*
 * Runs several menu screens for the game system: a three-button strategy sub-menu, the seven-icon
 * system menu with its yes/no dialog, and the paid-point shop with its point-purchase notice page,
 * autosave, character bubble and thank-you dialog. Each menu is pushed through add_menu as a
 * control, draw and return triple. The triples share state on app, mainly selSys, selGrp, genCnt
 * (nonzero while a dialog is open) and efe_draw_flg (nonzero while an effect plays and input is
 * ignored). The shop side also keeps its own fields on this class, which initKakinShop resets and
 * the page-change methods set. Combo helpers, a spell-list filter and a name-table insert follow
 * at the end.
 */
using System;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using StringBuilder = System.Text.StringBuilder;
using Graphics = UnityEngine.Graphics;
using Random = UnityEngine.Random;



public partial class gameSystem {
	/// <summary>
	/// Draws three buttons in a row, 288 px apart, then the body for the chosen tab. For example,
	/// cnt 2 gives xx = 92 + 576 = 668. When tairetu_idx_get returns -1, the third button is greyed
	/// and drawn at half value, and no touch region is registered for it, so it cannot be tapped.
	/// </summary>
	void		menu_senryaku_draw(GameLib app)
	{	int			i;
		int			cnt = 0;
		int			xx, yy;
		int			menu_num = tairetu_idx_get(app, 6);

		while( cnt < 3 ){
			xx = 92 + (cnt * 288);
			yy = 411 + 135;

			__setColor(app, 16777215);
			i = 100;
			// selOptSta 0 means focus is on the button row at selOpt, and only then does the
			// highlight pulse. selOptSta 1 highlights the active tab selEqu with a steady value.
			if( app.selOptSta == 0 && cnt == app.selOpt ||
				app.selOptSta == 1 && cnt == app.selEqu )
			{	if( app.selOptSta == 0 ){
					i = icade_col_par_get(0);
				}
				__setColor(app, 16776960);
			}

			if( menu_num == -1 && cnt == 2 ){
				__setColor(app, 9737364);			//未装備
				i /= 2;
			}else{
				sys_key_req(KEY_DIR_20 + cnt, xx,yy, 192,82, 1,2);
			}
			draw_ptn_sub2(app, KEY_DIR_27, xx, yy, 100, 100, 0, 100, i, 0, 0, 0, 0, 0, 0);
			if( japan ){
				drawString_sub(app, menu_sel_ans_str_tbl[KEY_DIR_7][cnt], xx+48*2, yy+KEY_DIR_13, 9);
			}else{
				drawString_sub(app, e_menu_sel_ans_str_tbl[KEY_DIR_7][cnt], xx+48*2, yy+KEY_DIR_13, 9);
			}
			cnt++;
		}

		// selEqu 0 shows the formation body and 1 the tactics body; any other value draws only the
		// buttons.
		if( app.selEqu == 0 ){
			menu_narabi_draw(app);
		}else if( app.selEqu == 1 ){
			menu_tactics_draw(app);
		}
	}

	/// <summary>
	/// Back handler. While an effect plays, it only sets menu_ret_snd_cancel_flg. An open dialog
	/// (genCnt) is closed first. Otherwise it either passes Back to the current tab or, when
	/// entered from battle (btl_jump), returns to the battle command list.
	/// </summary>
	void		menu_senryaku_ret(GameLib app)
	{
		//戦略確定

		if( app.efe_draw_flg == 0 ){
			if( app.genCnt != 0 ){
				app.genCnt = 0;
			}else if( app.btl_jump == 0 ){
				// delegate_idx is snapshotted so that a change after the tab's return handler
				// shows the tab has popped itself. Only then is the main menu restored with the
				// cursor on icon 6.
				var del_idx = delegate_idx;

				if( app.selEqu == 0 ){
					menu_narabi_ret(app);
				}else{
					menu_tactics_ret(app);
				}
				if( del_idx != delegate_idx ){
					app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1058]);
					app.sftKeyChg2 = 0;

					app.selMnu = 6; sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);		//戦略メニューのみ初期アイコン位置変更
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				}
			}else{
				app.btl_jump = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 6;
				// The battle command list is rebuilt with 4 entries while scr_hensu[KEY_DIR_6] is
				// below 95, and with 3 from 95 up.
				if( app.scr_hensu[KEY_DIR_6] < 95 ){
					sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
				}else{
					sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
				}
				app.ply_stat_draw_flg = 1;
				app.sync_time = 80;
				app.ply_stat_draw_flg = 2;
				shared_data.key_spr_not_draw = 1;
				shared_data.sys_window_flg |= KEY_DIR_18;
				kill_menu();
			}
		}else{
			menu_ret_snd_cancel_flg = 1;
		}
	}

	/// <summary>
	/// Opens the system menu. Phase and BGM are stored in bk_gamPha and bk_bgm before anything
	/// changes. save_item_make must run first so that sav_tmp_dat is filled.
	/// </summary>
	void		menu_sys_init(GameLib app)
	{ 	int			x;

		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		app.selOpt = 0;
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = shared_data.bgm_no;

		app.genCnt = 0;
		app.ttlDsp = 0;
		save_item_make(app);
		// ttlDsp becomes 1 as soon as any of the first five save slots has a nonzero first value.
		// The load entry (selSys 1) stays disabled while ttlDsp is 0.
		for( x = 0 ; x < 5 ; x++ ){
			if( app.sav_tmp_dat[x][0] != 0 ){
				app.ttlDsp = 1;
				break;
			}
		}
		sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
		add_menu(this.menu_sys_ctrl, this.menu_sys_draw, this.menu_sys_ret);
	}

	/// <summary>
	/// Input for the system menu. Touch keys are read only when none of the masked joyCnt bits are
	/// held. On the icon grid, a tap both selects and confirms (mch). In the dialog, a tap on a new
	/// choice only moves the cursor when touch_mode is 0, and confirms when touch_mode is set or
	/// the choice is tapped again.
	/// </summary>
	void		menu_sys_ctrl(GameLib app)
	{	int			mch = 0;
		int			sel;

		if( app.efe_draw_flg == 0 ){
			if( (app.joyCnt & (1024|128|64|8|1)) == 0 ){		//ボタン可
				if( app.genCnt == 0 ){
					if( (app.joyTrg & (16384|32768|65536|131072|262144|524288|1048576|2097152)) != 0 ){
						sel = get_sc_key_idx(app.joyTrg & (16384|32768|65536|131072|262144|524288|1048576|2097152));
						if( app.selSys != sel ){
							app.selSys = sel;
							sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
							mch = 1;
						}else{
							mch = 1;
						}
					}
				}else{
					if( (app.joyTrg & (16384|32768)) != 0 ){
						sel = get_sc_key_idx(app.joyTrg & (16384|32768));
						if( app.selAsk != sel ){
							app.selAsk = sel;
							if( touch_mode == 0 ){
								snd_req_sub(app, KEY_DIR_9, 1);
							}else{
								mch = 1;
							}
						}else{
							mch = 1;
						}
					}
				}
			}

			// Confirm path. Load without save data does nothing, and locked entries
			// (sub_menu_lock_chk 0) do nothing. Entries 0 to 5 open their sub-menus through the
			// table, and entry 6 opens the yes/no dialog with the cursor on 0.
			if( (app.joyTrg & _KEY_DIR_SELECT) != 0 || mch != 0 ){
				if( app.selSys == 1 && app.ttlDsp == 0 ){
				}else if( sub_menu_lock_chk(app, app.selSys) != 0 ){
					snd_req_sub(app, KEY_DIR_10, 1);
					//確認画面移行
					if( app.genCnt == 0 ){
						if( app.selSys != 6 ){
							app.not_flip_cnt = 1;
							app.selMnu = 10 + app.selSys;
							// Indexed by selSys; the null in slot 6 is never reached, because
							// selSys 6 takes the dialog branch.
							Delegate[]	fnc = {
								this.menu_save_init,
								this.menu_load_init,
								this.menu_skill_init,
								this.menu_option_init,
								this.menu_zukan_init,
								this.menu_help_init,
								null,
							};
							// selMnu is 10 + selSys here, so gattai_list_flg is set only for the
							// entry whose index plus 10 equals KEY_DIR_SC_UP.
							if (app.selMnu == KEY_DIR_SC_UP)
							{
								app.gattai_list_flg = true;
							}
							fnc[app.selSys]((GameLib)app);
						}else{
							app.selAsk = 0;
							app.genCnt = 1;
						}
					}else{
						// A nonzero answer starts effect 14, whose completion is handled below;
						// answer 0 just closes the dialog.
						if( app.selAsk != 0 ){
							efe_set(app, 14, 10, 0, 0, 0);
						}else{
							app.genCnt = 0;
						}
					}
				}
			}else if( app.genCnt == 0 ){
				// From entry 3, the masked joyCnt bits jump the cursor straight to entry 6 instead
				// of normal grid movement.
				if( app.selSys == 3 && (app.joyCnt & (8|1)) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selSys = 6; sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
				}else{
					app.selSys = sel_ctrl(app, true);
				}
			}else{
				if( (app.joyCnt & (128|64)) != 0 ){
					// The masked joyCnt bits flip the answer between 0 and 1 with "& 1": 0 becomes
					// 1, 1 becomes 0.
					app.selAsk = (app.selAsk + 1) & 1;
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
		}else{
			disp_efe_ctrl(app);
			// Bit 0x80 marks the effect as finished. If the menu came from battle, the battle's
			// spent points (btl_shouhi_agp_num) are added back through kakin_dat_add and zeroed
			// before every menu is closed and gamPha is set to 5.
			if( (app.efe_draw_flg & 0x80) != 0 ){
				app.efe_draw_flg = 0;
				if( app.selEqu == 1 ){
					app.selEqu = 0;
				}else{
					if( app.btl_jump != 0 && app.btl_shouhi_agp_num != 0 ){
						kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
						app.btl_shouhi_agp_num = 0;
					}
					kill_menu_ret_all(app);
					app.gamPha = 5;
				}
			}
		}
	}

	/// <summary>
	/// Draws the 7 icons on a 4-column grid, or the yes/no window while genCnt is set. Example x =
	/// 5: column 1 and row 1 give xx = 171 + 160 + 80 = 411 and yy = 93 + KEY_DIR_16 + 176. Odd
	/// columns sit KEY_DIR_16 lower, and the second row is shifted 80 right.
	/// </summary>
	void		menu_sys_draw(GameLib app)
	{	int			x;
		int			xx, yy, sss, ss;

		if( app.genCnt == 0 ){
			for( x = 0 ; x < 7 ; x++ ){
				xx = 171 + (x % 4 * 160) + (x / 4 * 80);
				yy = 93 + ((x % 4 % 2) * KEY_DIR_16) + (x / 4 * (48+128));
				sss = 100;
				if( x == app.selSys ){
					// The pulse on the selected icon is applied only when sys_save[KEY_DIR_17] is
					// nonzero.
					if( app.sys_save[KEY_DIR_17] != 0 ){
						sss = icade_col_par_get(0);
					}
				}
				// Disabled icons use the same rule as the confirm path and are scaled to
				// KEY_DIR_ANA_ALL percent of their value.
				if( (x == 1 && app.ttlDsp == 0 ) || sub_menu_lock_chk(app, x) == 0 ){
					sss = sss * KEY_DIR_ANA_ALL / 100;
				}

				ss = 14 + x;
				// The per-icon value 14 + x is replaced by 0 while dialogFlg is set.
				if (app.dialogFlg != 0)
					ss = 0;
				
				draw_menu_icon_button((GameLib)app, fld_menu_idx_tbl[10+x], xx,yy, 100, ss, 100, sss, 0, 0, 0, 0);
			}
		}else{
			if( japan ){
				sel_window_draw(app, 8, 205, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
			}else{
				sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[4], e_menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
			}
		}
		if( app.efe_draw_flg != 0 ){
			efe_draw(app);
		}
	}
	
	/// <summary>
	/// Same structure as menu_senryaku_ret, except that kill_menu runs on both the normal and the
	/// battle branch.
	/// </summary>
	void		menu_sys_ret(GameLib app)
	{
		if( app.efe_draw_flg == 0 ){
			if( app.genCnt != 0 ){
				app.genCnt = 0;
			}else{
				//システム
				if( app.btl_jump == 0 ){
					app.sftKeyChg2 = 0;

					sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				}else{
					app.btl_jump = 0;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;

					if( app.scr_hensu[KEY_DIR_6] < 95 ){
						sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
					}else{
						sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
					}

					app.ply_stat_draw_flg = 1;
					app.sync_time = 80;
					app.ply_stat_draw_flg = 2;
					shared_data.key_spr_not_draw = 1;
					shared_data.sys_window_flg |= KEY_DIR_18;
				}
				kill_menu();
			}
		}else{
			menu_ret_snd_cancel_flg = 1;
		}
	}

	//課金ショップの初期化
	void		initKakinShop(GameLib app, int mode)
	{
		if (mode == 0)
		{
			isKoukokuClear = false;
		}
		indexAutoSaveKakinShop = -1;
		memoPhaseKakinShop = -1;
		isDrawButtonKakinPointShop = false;
		isCheckKakinPoint = false;
		actWaitGoKakinPointThread = false;
		retPhaGoKakinPointThread = -1;
	}

	//課金ショップのクリア
	void		exitKakinShop(GameLib app)
	{
		// Releases the shop character image before resetting, so that setupSaveChar can load it
		// again later.
		freeSaveChar(app);
		initKakinShop(app, 0);
	}
	
	//課金ショップでセーブ要求
	void		requestSaveKakinShop(GameLib app, bool bdraw = false)
	{
		// Saves only when indexAutoSaveKakinShop holds a slot, not -1. Play time is taken before
		// startGameTime is reset, so it is not counted twice. The game goes to that slot and also
		// to slot 3, followed by kakin_hensu.
		int save_idx = indexAutoSaveKakinShop;
		if (save_idx != -1)
		{
			long play_time = now_get_game_time(app);
			app.startGameTime = currentTimeMillis();
			game_save(app, play_time, save_idx);
			game_save(app, play_time, 3);
			data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
			requestNotifySaveNow(app, false, bdraw, true);
		}
	}

	//課金ポイントの変化を検出する開始
	void		startCheckKakinPoint(GameLib app, int pha)
	{
		// Only phase 2 arms the check, and it records the current points as the baseline for
		// isBuyKakinPoint.
		if (pha == 2)
		{
			isCheckKakinPoint = true;
			memoKakinPoint = kakin_dat_get(app);
		}
	}

	//課金ポイントの増加を検出
	bool		isBuyKakinPoint(GameLib app)
	{
		bool retflg = false;
		// True only while armed, with no shop request pending (kakin_req_flg 0) and with points
		// above the baseline. For example, baseline 100 and current 600 gives true.
		if (isCheckKakinPoint && kakin_req_flg == 0 && memoKakinPoint < kakin_dat_get(app))
		{
			retflg = true;
		}

		return retflg;
	}

	//KakinShop中か
	bool		isKakinShop(GameLib app)
	{
		return (app.kakin_shop_flg != 0);
	}

	//広告を表示中か
	bool		isActiveKoukoku(GameLib app)
	{
		return false;
	}

	//游画面を消したときの課金ショップへの移行
	void		menu_koukoku_clear_init(GameLib app)
	{
		// The flag is set after the shop init, so mode 1 in initKakinShop cannot clear it.
		menu_kakin_save_init(app);
		isKoukokuClear = true;
	}
	
	//通常の課金ショップへの切り替え
	void		menu_kakin_save_init(GameLib app)
	{
		// Pushes the shop menu only if it is not already open. The character shop mode
		// (kakin_shop_flg 2) is entered only while sys_save[KEY_DIR_ASTER] is nonzero.
		if( app.kakin_shop_flg == 0 ){
			menu_kakin_init(app);
		}
		if( app.sys_save[KEY_DIR_ASTER] != 0 ){
			initKakinShop(app, 1);
			setupSaveChar(app);
			kakin_menu_save_init(app, 2);
			app.kakin_shop_flg = 2;
		}
	}

	//トップに
	void		returnKakinTopMenu(GameLib app)
	{
		app.sftKeyChg = 4;
		app.selSys = 0;
		kakin_sel_ctrl_init(app, app.selGrp);
	}

	//アイテム購入へ
	void		changePhaseItemShop(GameLib app)
	{
		// keep_kakin_point and the copy of the first 2000 scr_flg entries form a snapshot taken on
		// entering the item page.
		app.selItm = 2;
		app.selAsk = 0;
		app.keep_kakin_point = kakin_dat_get(app);
		for( int i = 0 ; i < 2000 ; i++ ){
			app.mem_flg_btl[i] = app.scr_flg[i];
		}
	}

	//課金ショップへ
	void		changePhaseKakinShop(GameLib app, int pha)
	{
		app.selGrp = pha;
		app.selSys = 1;		//課金ショップ選択中
	}

	//ポイント注意ページへ
	void		changePhasePointShop(GameLib app)
	{
		// Remembers the current page and switches to page 2. If sys_save[109] already has the bit
		// for page 2, the notice has been seen before, so the guidance request is sent at once
		// with the remembered page as the return page.
		memoPhaseKakinShop = app.selGrp;
		app.selGrp = 2;
		int bit = getBitSysKakinPointIn(app.selGrp);
		if ((app.sys_save[109] & bit) != 0)
		{
			requestGoKakinPointThread(app, app.selGrp, memoPhaseKakinShop);
		}
	}

	//ポイント注意ページ解除
	void		returnPhasePointShop(GameLib app)
	{
		// With a remembered page, that page is restored; otherwise the shop returns to its top
		// level.
		if (memoPhaseKakinShop != -1)
		{
			app.selGrp = memoPhaseKakinShop;
			memoPhaseKakinShop = -1;
		}
		else
		{
			app.selSys = 0;
			app.sftKeyChg = 4;
		}
	}

	/// <summary>
	/// Maps page 2 to bit 1 and page 3 to bit 2 of sys_save[109]; every other page maps to 0, which
	/// turns the check off.
	/// </summary>
	int			getBitSysKakinPointIn(int idx)
	{
		int bit = 0;
		
		if (idx == 2)
		{
			bit = 1;
		}
		else if (idx == 3)
		{
			bit = 2;
		}
		return bit;
	}

	//課金ポイントガイダンスページ読み込みを待っているか
	bool		isWaitGoKakinPointThread()
	{
		return actWaitGoKakinPointThread;
	}

	//課金ポイントガイダンスページ読み込みを行う
	void		checkWaitGoKakinPointThread(GameLib app)
	{
		// Waits until the save notice is no longer drawn before starting the guidance, then
		// disarms so it starts once.
		if (actWaitGoKakinPointThread && !isDrawNotifySaveNow())
		{
			goKakinPointThread(app, retPhaGoKakinPointThread);
			actWaitGoKakinPointThread = false;
		}
	}

	//課金ポイントガイダンスページ読み込みを行う
	void		requestGoKakinPointThread(GameLib app, int selGrp, int retPha = -1)
	{
		if (retPha != -1)
		{
			app.selGrp = retPha;
		}
		else
		{
			app.selSys = 0;
		}
		if (selGrp == 3)
		{
			app.kakin_jump_flg = 2;
		}
		else
		{
			app.kakin_jump_flg = 1;
		}
		requestSaveKakinShop(app, true);
		actWaitGoKakinPointThread = true;
		retPhaGoKakinPointThread = retPha;
	}

	//課金ポイントガイダンスページ読み込みを行う
	void		goKakinPointThread(GameLib app, int retPha = -1)
	{
		// Unless review_flg is set or kakin_jump_flg is 3, the request code is kakin_jump_flg + 5:
		// 1 gives 6 and 2 gives 7. A return page then forces code 6.
		if (app.review_flg == 0 && app.kakin_jump_flg != 3)
		{
			kakin_req_flg = app.kakin_jump_flg + 5;
			back_draw_cnt = 3;
		}

		app.kakin_jump_flg = 0;
		
		if (retPha != -1)
		{
			kakin_req_flg = 6;
			app.selGrp = retPha;
		}
		else
		{
			app.selSys = 0;
		}

		int bit;
		// pha is the current page, or 2 when a return page is given. So a return always arms the
		// purchase check and records bit 1.
		int	pha = app.selGrp;
		if (retPha != -1)
		{
			pha = 2;
		}
		
		// Outside the shop, the menu flags are cleared. Inside it, kakin_shop_flg is set back to
		// 1, which leaves character mode 2.
		if (app.kakin_shop_flg == 0)
		{
			app.mnuFlg = 0;
			app.cptDrw &= ~32;
			app.scr_hensu[7] = 0;
		}
		else
		{
			app.kakin_shop_flg = 1;
		}
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		//phaを求めた後で
		if (app.review_flg != 0)
		{
			review_jump_set(app);
		}
		else
		{
			startCheckKakinPoint(app, pha);
		}
		kakin_sel_ctrl_init(app, app.selGrp);

		bit = getBitSysKakinPointIn(pha);
		// The bit is written and sys_save is persisted only the first time, which lets
		// changePhasePointShop skip the notice afterwards.
		if ((bit != 0) && ((app.sys_save[109] & bit) == 0))
		{
			app.sys_save[109] |= (sbyte)bit;
			data_idx_save(app, app.sys_save, 0, 0, 320);
		}

	}

	//ポイント購入ボタンの描画
	void		requestDrawButtonKakinPointShop(GameLib app, int mode)
	{
		// Marks the button for drawing this frame and handles a tap on it. The tap works only
		// below 15000 points, the same limit that dims the button.
		isDrawButtonKakinPointShop = true;
		
		if (japan)
		{
			if (kakin_dat_get(app) < 15000 && isKeyOnLayoutItem(app.joyTrg, layoutItemButtonKakinPointShop[mode]))
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				changePhasePointShop(app);
			}
		}
		else
		{
			if (kakin_dat_get(app) < 15000 && isKeyOnLayoutItem(app.joyTrg, e_layoutItemButtonKakinPointShop[mode]))
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				changePhasePointShop(app);
			}
		}
	}

	
	//ポイント購入ボタンの描画
	void		drawButtonKakinPointShop(GameLib app, bool active = false, int mode = 0)
	{
		// Draws only if requested since the last draw and then clears the request, so the button
		// must be requested every frame to stay visible. At 15000 points or more it is drawn
		// invalid at KEY_DIR_ANA_ALL.
		if (isDrawButtonKakinPointShop)
		{
			int sizeX = 100;
			int sizeY = 100;
			int scaA = KEY_DIR_ANA_ALL;
			int col = 0xFFFFFF;
			bool valid = false;
			
			if (kakin_dat_get(app) < 15000)
			{
				valid = true;
				scaA = 100;
			}
			if (active)
			{
				scaA = scaA * icade_col_par_get(0) / 100;
				col = 0xFFFF00;
			}
			
			if (japan)
			{
				drawLayoutItem(app, layoutItemButtonKakinPointShop[mode], valid, sizeX, sizeY, scaA, col, 0, 0);
			}
			else
			{
				drawLayoutItem(app, e_layoutItemButtonKakinPointShop[mode], valid, sizeX, sizeY, scaA, col, 0, 0);
			}
			isDrawButtonKakinPointShop = false;
		}
	}

	//黒板の設定
	void		setupSaveChar(GameLib app)
	{
		// Loads the character image into slot KEY_DIR_MAX, which freeSaveChar releases, then picks
		// a new message and a new expression.
		image_ptn_set_name_png(app, "set1", KEY_DIR_MAX, st_bup05_ptn, 680, KEY_DIR_3, KEY_ALL_WORK_IDX);//新規用
		
		changeSaveCharMsg(app);
		//吹き出し
		changeSaveCharHyo(app);
		//くだらんキャラと表情

	}

	//キャラクの発言を変える
	void		changeSaveCharMsg(GameLib app)
	{
		if (japan)
		{
			// Steps cyclically through the table for the current language. For example, with 4
			// messages, index 3 goes to 0.
			idxSaveCharMsg = ((idxSaveCharMsg + 1) % fukidasiShopMessageTable.Length);
		}
		else
		{
			idxSaveCharMsg = ((idxSaveCharMsg + 1) % e_fukidasiShopMessageTable.Length);
		}
	}

	//キャラクの表情をランダム
	void		changeSaveCharHyo(GameLib app)
	{
		int[] validIndex = new int[] {0, 1, 2, 3, 4};
		int memoIndex = idxSaveCharHyo;
		
		// Redraws until the value differs from the previous one, so the same expression never
		// shows twice in a row.
		while(memoIndex == idxSaveCharHyo)
		{
			idxSaveCharHyo = (int)(srnd(app) % validIndex.Length);
		}
	}

	//キャラクの解放
	void		freeSaveChar(GameLib app)
	{
		image_delete(app, KEY_DIR_MAX);
	}

	//キャラクの描画
	void		drawSaveChar(GameLib app, int x, int y, RectInt win)
	{
		int x1, y1, wid, hei, pttt, sizeX, sizeY, scaA;
		int idxAsk = 0;
		int idxMsg = 1;
		int idxChr = 2;
		int idxHyo = 3;

		Pos2Int img_ofs;
		Pos2Int[] img_posTable = {
				new Pos2Int(410, 166-42),
				new Pos2Int(150, KEY_DIR_16),
				new Pos2Int(670, 201-66),
				new Pos2Int(530, 360),
			};
			
		int idx = KEY_DIR_11;
		if ((app.joyTrg & (1L<<idx)) != 0)
		{
			snd_req_sub(app, KEY_DIR_10, 1);
			changeSaveCharMsg(app);
		}
		
		int siz = font_size;
		
		scaA = sizeY = sizeX = 100;

		//YES/NO
		img_ofs = img_posTable[idxAsk]; 
		x1 = x + img_ofs.x;
		y1 = y + img_ofs.y;
		pttt = 449;
		wid = get_ptn_width(app, pttt);
		hei = get_ptn_height(app, pttt);
		draw_ptn_sub2(app, pttt, x1, y1, sizeY, sizeY, 0, scaA, sizeX, 0,0,0,0, 0, 0);
		sys_key_req(idx, x1, y1, wid,hei, 1,2);
		
		img_ofs = img_posTable[idxMsg];
		int col = 0xFFFF;
		int msgidx = idxSaveCharMsg;
		
		setFont(0, KEY_DIR_10);
		int lsiz = font_size+6;
		int put = get_put_flg(1,1,0,0);
		if( japan ){
			_code_drawString(app, fukidasiShopMessageTable[msgidx], 0, 0xFFFF, x1 + img_ofs.x, y1 +img_ofs.y, put, 0xFFFF, lsiz, col);
		}else{
			_code_drawString(app, e_fukidasiShopMessageTable[msgidx], 0, 0xFFFF, x1 + img_ofs.x, y1 +img_ofs.y, put, 0xFFFF, lsiz, col);
		}

		img_ofs = img_posTable[idxChr];
		x1 = x + img_ofs.x;
		y1 = y + img_ofs.y;
		drawShopChar(app, x1, y1, win);

		img_ofs = img_posTable[idxHyo];
		x1 = x + img_ofs.x;
		y1 = y + img_ofs.y;
		pttt = 450;
		draw_ptn_sub2(app, pttt, x1, y1, sizeY, sizeY, 0, scaA, sizeX, 0,0,0,0, 0, 0);
		setFont(0, siz);
	}

	//キャラクの描画2
	void		drawShopChar(GameLib app, int x, int y, RectInt win)
	{
		int sizeX, sizeY, scaA;
		int idx = KEY_DIR_10;
		
		if ((app.joyTrg & (1L<<idx)) != 0)
		{
			snd_req_sub(app, KEY_DIR_10, 1);
			changeSaveCharHyo(app);
		}

		int size = 100;
		
		scaA = sizeY = sizeX = size;

		int chr = 5;
		int cos = 6;
		int lev = idxSaveCharHyo;
		int referPtnTable = 0;
		
		menu_bup_draw_sub(app, x, y, chr, cos, lev, referPtnTable,0, -1,idx, 0);

		draw_ptn_sub2(app, 190, (win.x + win.width) - KEY_DIR_16, (win.y + win.height) - KEY_DIR_16, scaA, scaA, 0, sizeX, sizeY, 0,0,0,0, 0, 0);		//カーソル
		draw_ptn_sub2(app, 196, (win.x + win.width) - KEY_DIR_5, win.y + ((win.height/2) - 9), scaA, scaA, 0, sizeX, sizeY, 0,0,0,0, 0, 0);		//矢印
	}

	//ゲーム内の課金ショップ用ダイアログ
	void		drawPointIn(GameLib app, int type)
	{
		string code;
		int idxAsk = 0;
		int idxChr = 1;
		int x,y;
		int idx,wid,hei;
		RectInt win = new RectInt(6, 90, 954-6, 290);
		Pos2Int img_ofs;
		Pos2Int[] img_posTable = {
				new Pos2Int(664, -96),
				new Pos2Int(KEY_DIR_ANA_ALL, KEY_DIR_20),
			};

		window_draw(app, win.x,win.y, win.width,win.height, KEY_DIR_2,0,100);
		
		//キャラ
		img_ofs = img_posTable[idxChr];
		x = win.x + img_ofs.x;
		y = win.y + img_ofs.y;
		int chi = get_put_flg(0, 0, 0, 0);
		int chs = KEY_DIR_20;
		if( japan ){
			code = shopPointInMessageTable[type];
			_code_drawString(app, code, 0, 0xFFFF, x, y, chi, 0xFFFF, chs, 0x0);
		}else{
			code = e_shopPointInMessageTable[type];
			_code_drawString(app, code, 0, 0xFFFF, x, y, chi, 0xFFFF, chs, 0x0);
		}
		img_ofs = img_posTable[idxAsk];
		x = win.x + img_ofs.x;
		y = win.y + img_ofs.y;
		drawShopChar(app, x, y, win);

		//YES/NO
		idx = KEY_DIR_25;
		wid = get_ptn_width(app, idx);
		hei = get_ptn_height(app, idx);
		x = (960 - wid) / 2;
		y = 320+87;
		int ys = 90;
		int sizX = 100;
		int sizY = 100;
		//YES/NO
		for( int i = 0; i < 2; i++ ){
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			int sca = 100;
			if( app.selAsk == i ){
				__setColor(app, 16776960);
				sca = icade_col_par_get(0);
			}
			draw_ptn_sub2(app, idx, x, y, sizY, sizY, 0, sizX, sca, 0,0,0,0, 0, 0);
			sys_key_req(14+i, x, y, wid,hei, 1,2);
			if( japan ){
				code = ask_str[1-i];
			}else{
				code = e_ask_str[1-i];
			}
			drawString_sub(app, code, x+wid/2, y+(hei - font_size)/2, 9);
			y += ys;
		}
	}

	//背景の描画
	void		drawKakinShopBack(GameLib app)
	{	int	x,y,wid,pttt,div,sizeX,sizeY,rota,scaA;
		// Draws three patterns side by side from (2, 2), each placed after the previous one's
		// width, then a full 960 by 640 window over them.
		int[] ptn = new int[] {513, SYS_KEY_BUTTON_OFF, 514};
		RectInt win = new RectInt(0, 0, 960, 640);

		x = win.x + 2;
		y = win.y + 2;
		div = 100; rota = 0; sizeX = sizeY = 100; scaA = 100;


		//共通背景の描画
		for (int i = 0; i < ptn.Length; i++)
		{
			pttt = ptn[i];
			wid = get_ptn_width(app, pttt);
			draw_ptn_sub2(app, pttt, x, y, div,div, rota, scaA, sizeX, 0,0,0,0, 0, 0);
			x += wid;
		}
		
		//テキストウィンドウを描画
		window_draw(app, win.x,win.y , win.width,win.height, 1, 11,100);
	}

	//感謝用ダイアログ
	void		initThanksDialog(GameLib app)
	{
		// An empty codeThanksDialog means no thank-you dialog is active.
		codeThanksDialog = string.Empty;
		timerThanksDialog = 0f;
	}

	//感謝用ダイアログの描画開始用意
	void		requestThanksDialog(GameLib app)
	{
		Pos2Int posFrom = new Pos2Int(480, 320);
		Pos2Int pos1 = new Pos2Int(0, 0);
		Pos2Int pos2 = new Pos2Int(100, 100);
		int rotate = 0;
		int opaqueTo = KEY_DIR_ANA_ALL;
		int fromTime = 0;

		codeThanksDialog = "ThanksDialog";
		// Two image-control steps start from the screen centre: an immediate one, then a 0.5 s
		// ease. The timer covers those 0.5 s plus a 0.75 s hold, 1.25 s in all.
		reqImgCtrl(codeThanksDialog, posFrom, pos1, rotate, fromTime, 0f, "easeOutExpo");
		reqImgCtrl(codeThanksDialog, posFrom, pos2, opaqueTo, fromTime, 0.5f, "easeOutExpo");
		setTimer(ref timerThanksDialog, 0.5f + 0.75f);
		phaThanksDialog = 0;
	}

	//感謝用ダイアログの描画開始を検出
	void		checkRequestThanksDialog(GameLib app)
	{
		if (!isDrawThanksDialog() && isBuyKakinPoint(app))
		{
			// Disarming first means one purchase triggers only one thank-you dialog.
			isCheckKakinPoint = false;
			requestThanksDialog(app);
		}
	}

	//感謝用ダイアログ描画中かを返す
	bool		isDrawThanksDialog()
	{
		return (!codeThanksDialog.Equals(string.Empty));
	}

	//感謝用ダイアログの表示
	void		ctrlThanksDialog(GameLib app)
	{
		if (isDrawThanksDialog())
		{
			countdownTimer(ref timerThanksDialog);

			ImgCtrl ictrl = getClassImgCtrl(codeThanksDialog);
			if (ictrl != null)
			{
				drawThanksDialog(app, ictrl);
			}

			// Phase 0 ends when the 1.25 s timer completes and starts a 0.5 s shrink and fade.
			// Phase 1 ends after that and removes the control, clearing the code so the dialog
			// stops.
			if (phaThanksDialog == 0 && isCompletedTimer(ref timerThanksDialog))
			{
				Pos2Int shrink = new Pos2Int(0, 0);
				int opaqueTo = 0;
				reqImgCtrl(codeThanksDialog, ictrl.pos, shrink, opaqueTo, ictrl.rgb, 0.5f, "easeOutExpo");

				setTimer(ref timerThanksDialog, 0.5f);
				phaThanksDialog = 1;
			}
			else if (phaThanksDialog == 1 && isCompletedTimer(ref timerThanksDialog))
			{
				offImgCtrl(codeThanksDialog);
				codeThanksDialog = string.Empty;
				timerThanksDialog = 0f;
			}

			
		}
	}

	//感謝用ダイアログの表示
	void		drawThanksDialog(GameLib app, ImgCtrl ictrl)
	{
		if (ictrl == null)
			return;

		// The offsets are subtracted so that the fill covers the whole screen, using the colour
		// and alpha from the image control.
		int x = (0 + 0 - screen_ofx);
		int y = (0 + 0 - screen_ofy);
		int wi = 0 + screen_width;
		int hi = 0 + screen_height;
		
		fillRectRGB(x, y, wi, hi, ictrl.GetRGBA(), 0, 1);
		
		drawLayoutItem(app, layoutItemThanksDialog, true, ictrl.sca.x, 100, 100, 0xFFFFFF, 0, 0);
	}

	void		menu_kakin_init(GameLib app)
	{
		// selSys is kept in selOptSta so that menu_kakin_ret can restore it on leaving the shop.
		app.selOptSta = app.selSys;
		app.selGrp = 0;
		app.selSys = 0;
		app.selOdr = 0;
		app.selCurSubPos = 0;
		app.itemIdx = 0;						//装備品選択
		app.itemIdxSta = 0;					//装備品表示位置
		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;
		app.player_max = (sbyte)player_num_get(app);

		kakin_sel_ctrl_init(app, 0);
		app.kakin_shop_flg = 1;
		app.gatya_event_flg = 0;
		app.cptDrw |= 67108864;

		add_menu(this.menu_kakin_ctrl, this.menu_kakin_draw, this.menu_kakin_ret);

		app.selEqu = 0;
		app.sub_cock_draw_cancel_flg = 1;
	}

	void		menu_kakin_ctrl(GameLib app)
	{
		kakin_chk_ctrl(app);
	}

	void		menu_kakin_draw(GameLib app)
	{
		// The cptDrw bit is set again every frame. At the shop's top level (flag 1, selSys 0),
		// sftKeyChg is held at 3.
		app.cptDrw |= 67108864;
		if( app.kakin_shop_flg == 1 && app.selSys == 0 ){
			app.sftKeyChg = 3;
		}
	}

	void		menu_kakin_ret(GameLib app)
	{
		kakin_chk_ctrl(app);
		menu_ret_snd_cancel_flg = 1;
		// The shop control sets kakin_shop_flg to 99 to ask to leave. The menu state is then
		// restored, the menu popped and the shop data released.
		if( app.kakin_shop_flg == 99 ){
			app.selOpt = 1;
			app.kakin_shop_flg = 0;
			app.selSys = app.selOptSta;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.sub_cock_draw_cancel_flg = 0;
			kill_menu();
			
			exitKakinShop(app);
		}
	}

	void bcombo_data_init(GameLib app)
	{
		
	}

	void bcom_name_set(GameLib app, int chr_no, int bcom_idx)
	{
		
	}

	// 装備品のコンボの最大数
	int bcom_set_max_get(GameLib app, int chr)
	{

		// Returns 0 whatever the arguments.
		int ret_val = 0;
		return ret_val;
	}

	// 装備品のコンボそれぞれの最新パーツの最大数
	int bcom_parts_set_max_get(GameLib app, int chr, int combo_no)
	{
		int ret_val = 0;
		return ret_val;
	}

	void bcname_data_get(GameLib app, int chr_no, int bcon_idx)
	{
		
	}

	void bskill_data_chk(GameLib app)
	{
		
	}

	int combo_cost_get(GameLib app, int chr, int combo_sel)
	{
		int hp_cost = 0;

		return hp_cost;
	}

	void combo_setumei_draw(GameLib app, int chr, int combo_sel, int x, int y)
	{
		
	}
	int combo_skill_use_chk(GameLib app, int chr, int skl_no)
	{
		int use_flg = 0;

		return use_flg;
	}

	void magic_list_set(GameLib app, int mag_chr, int zoku, int mode)
	{
		// Rebuilds have_item_list from the first 69 entries of skill_data_tbl. An entry qualifies
		// if its bit x+1 is set for mag_chr. Its tier must be below KEY_DIR_SC_UP unless mode is
		// nonzero. Indices below KEY_DIR_31 must have bit (zoku-1) in column 2, for example zoku 2
		// tests mask 2; indices from KEY_DIR_31 up qualify only for zoku 3. The level check passes
		// for mode 1, for indices from KEY_DIR_31 up, or when one of the character's three
		// attribute slots equals zoku and its level reaches column 7.
		app.have_item_list_max = 0;
		for( var x = 0 ; x < 69 ; x++ ){
			//見つかっている魔法か
			if( sint_bit_get(app, app.scr_hensu, 602+(mag_chr*KEY_DIR_1), KEY_DIR_1, x+1) != 0 ){
				//精霊魔法の時は魔法使い用、または使用可能レベル下限であること
				if( skill_data_tbl[x][3]<KEY_DIR_SC_UP || mode != 0 ){

					/*魔法の属性が対応しているかチェック*/
					if( ((skill_data_tbl[x][2] & (1<<(zoku-1))) != 0 && x<KEY_DIR_31) || (zoku == 3 && x >= KEY_DIR_31)){

						//レベルが足りてるかチェック
						if( x>=KEY_DIR_31||mode==1||
							(zoku == app.scr_hensu[864+(mag_chr*4)] && app.scr_hensu[840+mag_chr] >= skill_data_tbl[x][7]) ||
							(zoku == app.scr_hensu[865+(mag_chr*4)] && app.scr_hensu[848+mag_chr] >= skill_data_tbl[x][7]) ||
							(zoku == app.scr_hensu[866+(mag_chr*4)] && app.scr_hensu[856+mag_chr] >= skill_data_tbl[x][7]) ){
							app.have_item_list[app.have_item_list_max++] = (short)x;
						}
					}
				}
			}
		}
	}
	
	void bcombo_name_input_init(GameLib app, int chr, int idx)
	{
		
	}

	int get_now_bcombo_max(GameLib app)
	{
		// Fixed at 3; app is not read.
		return 3;
	}

	int get_now_bcombo_parts_max(GameLib app)
	{
		return 4;
	}

	void menu_bcombo_init(GameLib app)
	{
		
	}

	void menu_bcombo_ctrl(GameLib app)
	{
		
	}

	void menu_bcombo_draw(GameLib app)
	{
		
	}

	void menu_bcombo_ret(GameLib app)
	{
		
	}

	int		chk_name_idx(string head)
	{
		// Linear search that returns the first matching index, or -1 when head is absent.
		for( int i = 0 ; i < e_zukan_kasira_str.Length ; i++ ){
			if( head == e_zukan_kasira_str[i] ){
				return i;
			}
		}
		return -1;
	}

	void name_insert(int idx, int head, int len)
	{
		// Builds a copy one longer, with the entries before idx unchanged, the rest shifted up
		// one, and a marker of -2 - head at idx. For example, head 3 stores -5. idx must not
		// exceed len, and len must not exceed the current table length.
		var dbase = new short[len+1];
		Array.Copy(mon_zukan_narabi_tbl_w, 0, dbase, 0, idx);					//サイズ
		Array.Copy(mon_zukan_narabi_tbl_w, idx, dbase, idx+1, len-idx);	//サイズ
		dbase[idx] = (short)(-2-head);
		mon_zukan_narabi_tbl_w = null;
		mon_zukan_narabi_tbl_w = dbase;
	}
}
