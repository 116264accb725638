/*
 * Draws the script message layer: the speaker name box, up to three lines of progressively
 * revealed text, and a money readout with choice buttons for shop and inn prompts. scr_msg_draw
 * runs each frame. It reveals text by dividing scr_msg_put_cnt by KEY_DIR_6 and spreading that
 * character budget over the lines by their scr_msg_cnt lengths. It then counts scr_msg_draw_chk
 * down to hand the shown text to msg_rireki_set. Script flag and variable writes go through
 * scr_flg_set and scr_hensu_set, which accept only fixed index ranges unless scr_unprotect_flg is
 * 1. isBackKeyReturn latches a held back key so it is ignored until released.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Security.Cryptography;

public partial class gameSystem {

	/// <summary>
	/// Name colour per name index: indices 0–10 are used directly and every higher index shares
	/// entry 11, so the array needs at least 12 entries.
	/// </summary>
	int[] chr_name_col;
	/// <summary>
	/// Indexed as [scr_hensu[250], idx2] with idx2 from 0 to 3, so each row needs four prompt
	/// columns; the e_ table is used when japan is false.
	/// </summary>
	string [,]shop_sel_msg_tbl;
	string [,]e_shop_sel_msg_tbl;
	/// <summary>
	/// Flat triples of (variable id, minimum, maximum); any trailing entries that do not fill a
	/// triple are ignored.
	/// </summary>
	short[] hensu_min_max_chk_tbl;

	/// <summary>
	/// True when scr_hensu[3] is one of the listed codes, or is 4 while scr_flg[KEY_DIR_ALL] is
	/// nonzero; scr_hensu_set on index 3994 clears that flag.
	/// </summary>
	bool isEnableEventCanselSelect ()
	{
		GameLib app = gameLibWork;
		bool flg = false;
		if (app.scr_hensu [3] == KEY_DIR_9 || app.scr_hensu [3] == KEY_DIR_10 || app.scr_hensu [3] == KEY_DIR_11 ||
		   app.scr_hensu [3] == KEY_DIR_17 || app.scr_hensu [3] == KEY_DIR_18 || app.scr_hensu [3] == KEY_DIR_16 || app.scr_hensu [3] == KEY_DIR_22 || 
			   (app.scr_hensu [3] == 4 && app.scr_flg [KEY_DIR_ALL] != 0 ))
			flg = true;
		return flg;
	}
	/// <summary>
	/// Returns false only while a press latched by checkBackKeyReturn is still held; the first call
	/// that sees the key up clears the latch, so a later press counts as new.
	/// </summary>
	bool isEnableBackButton ()
	{
		bool ret = true;
		if (isBackKeyReturn) {
			if (CSteamBridge.IsBackKey ()) {
				ret = false;
			} else {
				isBackKeyReturn = false;
			}
		}
		return ret;
	}
	void initCheckBackKeyReturn(){
		isBackKeyReturn = false;
	}
	void checkBackKeyReturn ()
	{
		isBackKeyReturn = CSteamBridge.IsBackKey ();
	}
	/// <summary>
	/// Can only clear the latch, never set it, so a press that starts after checkBackKeyReturn is
	/// not swallowed.
	/// </summary>
	void updateBackKeyReturn ()
	{
		if (isBackKeyReturn) {
			isBackKeyReturn = CSteamBridge.IsBackKey ();
		}
	}

	// 画面下に名前を描画する処理
	void scr_name_draw (GameLib app)
	{
		int name_x, name_y;
		int x = -screen_ofx;// 原点を0にする
		int y = 480 + screen_ofy - KEY_DIR_ANA_ALL3;

		if (app.name_win_cod != 999){// イベント制御の名前表示コマンドかどうか
			// When the low 7 bits of efe_draw_flg are 1, 2 or 3, the name is hidden unless the
			// whole flag is zero or mov_next_flg is set.
			if (app.efe_draw_flg == 0 || app.mov_next_flg || 
				((app.efe_draw_flg & 127) != 2
					&& (app.efe_draw_flg & 127) != 3
					&& (app.efe_draw_flg & 127) != 1)) {
				if (shared_data.effect_req_cnt <= app.tefe_lock_cnt || 
					app.gamPha == KEY_DIR_MAX) {// ロック中、演出エフェクト要求がなくなるまで待機
					// 名前ウィンドウを描画する処理
					name_window_draw (app, x, y, 0, 0);

					setFont (0, KEY_DIR_18);
					name_x = x + KEY_DIR_6 + 4 + 5;
					name_y = y + 8 + 2;// ハミ出し防止のため+=2

					if (app.name_win_idx < 11)// 直接色をセットする
						__setColor (app, chr_name_col [app.name_win_idx]);
					else
						__setColor (app, chr_name_col [11]);// グレー色で表示
					setShadowColor (app, 0);//影なし
					drawString_sub (app, get_chr_name (app, app.name_win_idx), name_x, name_y, 8);
					// now_scr_msg[0] carries the name into the message log when scr_msg_draw's
					// countdown ends; it is blanked when it equals keep_scr_name.
					app.now_scr_msg [0] = get_chr_name (app, app.name_win_idx);
					if (app.now_scr_msg [0] == app.keep_scr_name)// ログで無駄に名前を表示しないように
						app.now_scr_msg [0] = string.Empty;
					setFont (0, KEY_DIR_10);
				}
			}
		}
	}
	// 右上にcoin または GOLDの表示
	void scr_msg_draw (GameLib app)
	{
		int i;
		int x = 0,y = 0;
		int h;
		int w;
		int fmy = KEY_DIR_11;
		int hmy = KEY_DIR_10;
		int k, l, cnt;
		int t;
		int keep0_proc_cnt;

		// msg_show_flg is forced to 4 on every call.
		app.scr_msg_draw_cnt++;
		msg_show_flg = 4;

		// Setting scr_msg_draw_chk to 100 or more wipes both log buffers before this pass.
		for (i = 0; i < 4; i++) {
			app.scr_keep_msg_line [i] = 0;
			if (app.scr_msg_draw_chk >= 100) {
				app.now_scr_msg [i] = string.Empty;
				app.save_now_scr_msg [i] = string.Empty;
			}
		}
		setFont (0, KEY_DIR_18);
		int idx2;
		sbyte bk_scr_msg_up_flg;
		short dat_ch_flg;
		int bk_scr_msg_x;
		// These two values are restored after layout, so the temporary switch to the bk_* position
		// at message end affects only this frame's layout choice.
		bk_scr_msg_up_flg = app.scr_msg_up_flg;
		bk_scr_msg_x = app.scr_msg_user_x;
		if(app.scr_msg_shop_msg_flg==0){
			if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
				if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 &&
					app.scr_msg_idx != -1) {// メッセージ終了時に前のメッセージを表示
					app.scr_msg_user_x    = app.bk_scr_msg_user_x;
					app.scr_msg_user_y    = app.bk_scr_msg_user_y;
					app.scr_msg_up_flg    = app.bk_scr_msg_up_flg;
				}
			}
		}
		// With footer buttons the text is raised: by 10 when uin_cnt_max is 2, otherwise by
		// KEY_DIR_6.
		if (app.scr_msg_up_flg != 0) {// フッターボタン有り
			if (app.uin_cnt_max == 2)
				hmy -= 10;
			else
				hmy -= KEY_DIR_6;
		}
		h = fmy;
		// w is the base Y used to redraw the backed-up lines under the choice buttons.
		w = 480 + screen_ofy + hmy + y;
		int writemsg_y = w;
		int writemsg_y2 = w;
		int writemsg_y3;// app.scr_msg_shop_msg_flg == 1 この時使うY
		int fty = KEY_DIR_30;
		int fty2 = KEY_DIR_30;
		k=0;
		l = 0;
		// Layout choice: in choice mode (wait 2) rows start at 195 or 180 with a row pitch of 80;
		// otherwise an explicit user position is used when scr_msg_user_x >= 0; otherwise tbox
		// mode starts at 248 for one line and 226 for more.
		if (app.scr_msg_wait == 2) {
			hmy = KEY_DIR_10;
			if (app.bk_scr_msg_up_flg != 0)// フッターボタン有り
				hmy -= KEY_DIR_6;
			w = 480 + screen_ofy + hmy + y;
			if (app.uin_cnt_copy / 2 == 2)
				writemsg_y = 195;
			else
				writemsg_y = 180;
			fty2 = 80;//1行高さ
		} else if (app.scr_msg_user_x >= 0) {
			h = app.scr_msg_user_x;
			writemsg_y = 480 + screen_ofy + app.scr_msg_user_y;
		} else if (app.scr_tbox_msg_flg != 0) {
			if (app.scr_msg_line == 1)
				writemsg_y = 248;
			else
				writemsg_y = 226;
			setFont (0, KEY_DIR_10);
		}
		app.scr_msg_up_flg    = bk_scr_msg_up_flg;
		app.scr_msg_user_x    = bk_scr_msg_x;

		app.scr_keep_msg_idx2 = 9999;
		int therd_idx=0;
		int[][] icade_tbl;
		int icade_t;
		int icade_col_par;
		short keep_uin_cnt_max;

		// Choice mode draws only when the third entry of uin_posi for the selected row is nonzero.
		if (app.scr_msg_wait == 2 && app.uin_posi [app.sel_idx] [2] != 0) {
			// Icon ids per button row; idx2 below picks the row, and row 0 holds placeholders.
			icade_tbl = new int [][]{ new int[]{ -1 , - 1 , - 1 }, 
				new int[]{ 400 , 401 , 402 }, 
				new int[]{ 442 , 402 },
				new int[]{403,404,405}
			};
			if (app.scr_msg_shop_msg_flg != 0) {// 商人の決定、キャンセルメッセージのみ
				setFont ( 0 , KEY_DIR_10 );
				__setColor (app, 16759296);
				setShadowColor (app, 0);
				if (japan) {
					// scr_hensu[303] == 3 shows the coin count from scr_hensu[255]; any other
					// value shows gold from scr_hensu[308].
					if (app.scr_hensu [303] == 3) {
						drawString_sub (app,"所持コイン", 639, 9, 8); 
						__setColor (app, 16777215);
						draw_kazu_str_sub (app, sint_get (app, app.scr_hensu, 255), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
						__setColor (app, 16759296);
						drawString_sub (app, "枚", 865, 9, 8);
					} else {
						drawString_sub (app,"所持金", 639, 9, 8); 
						__setColor (app, 16777215);
						draw_kazu_str_sub (app, sint_get (app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
						__setColor (app, 16759296);
						drawString_sub (app, "ＧＯＬＤ", 863, 9, 8);
					}
				} else if (app.scr_hensu [303] == 3) {
					drawString_sub (app, "Coins: ", 639, 9, 8); 
					__setColor (app, 16777215);
					draw_kazu_str_sub (app, sint_get (app, app.scr_hensu, 255), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
					__setColor (app, 16759296);
					drawString_sub (app, " ", 865, 9, 8);
				} else {
					drawString_sub (app, "Gold: ", 639, 9, 8); 
					__setColor (app, 16777215);
					draw_kazu_str_sub (app, sint_get (app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
					__setColor (app, 16759296);
					drawString_sub (app, string.Empty, 863, 9, 8);
				}
				setFont (0, KEY_DIR_18);
			} else {
				if (app.yad_plate_flg == 0) {
					if (app.scr_tbox_msg_flg == 0) {
						// Darkens the screen behind the choices unless the inn plate is shown.
						fillRectGradationRGB ( -screen_ofx, -screen_ofy, screen_width, 480 + screen_ofy + screen_ofy, 127, 0, KEY_DIR_16, KEY_DIR_16, 0);
					} else {
						fillRectGradationRGB ( -screen_ofx, -screen_ofy, screen_width, screen_height, 127, 0, KEY_DIR_16, KEY_DIR_16, 0);
					}
				}
			}
			if (app.yad_plate_flg != 0) {// カイヤの宿帳メッセージ
				__setColor (app, 16777215);
				setShadowColor (app, 0);
				setFont ( 0, KEY_DIR_10);
				setShadowColor (app, 0);
				if (japan) {
					__setColor (app, 16759296);
					drawString_sub (app, "所持金", 639, 9, 8);
					__setColor (app, 16777215);
					draw_kazu_str_sub (app, sint_get (app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
					__setColor (app, 16759296);
					drawString_sub (app, "ＧＯＬＤ", 863, 9, 8);
				}else{
					__setColor (app, 16759296);
					drawString_sub (app, "Gold: ", 639, 9, 8);
					__setColor (app, 16777215);
					draw_kazu_str_sub (app, sint_get (app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
					__setColor (app, 16759296);
					drawString_sub (app, string.Empty, 863, 9, 8);
				}
				setFont (0, KEY_DIR_18);
			}
			// There are uin_cnt_copy/2 buttons, spaced 200 apart. For example, uin_cnt_copy 4
			// gives 2 buttons at 305 and 505, and uin_cnt_copy 2 gives one button at 405.
			writemsg_y3 = 405 - (app.uin_cnt_copy / 2 - 1) * 100;
			therd_idx = app.uin_cnt_copy / 2;
			for (i = 0; i < therd_idx; i++) {
				if (app.scr_msg_shop_msg_flg == 1) {
					if (app.scr_hensu[303] == 0 || app.scr_hensu[303] == 1 || app.scr_hensu[303] == 3) {
						icade_col_par = 100;
						idx2 = 0;
						if (i == app.sel_idx) {// 選択中の項目
							icade_col_par = icade_col_par_get (0);
						}
						// Row choice: 303 values 0 or 1 use row 1, or row 3 when scr_hensu[287] is
						// nonzero; a value of 3 uses row 2.
						if (app.scr_hensu[303] == 0 || app.scr_hensu[303] == 1) {
							idx2 = 1;
							if (app.scr_hensu[287] != 0)
								idx2 = 3;
						}
						if (app.scr_hensu[303] == 3) {
							idx2 = 2;
						}
						draw_menu_icon_button (app, icade_tbl[idx2][i],
							writemsg_y3 + i * 200,
							175, 100, 14 + i, 100, icade_col_par,
							0, 0, 0, 0);
						continue;// 共通処理を飛ばす
					}
				}
				// Plain rows use window_draw; the selected row ORs in one of two flag bits,
				// depending on whether scr_msg_sel_wait is still running.
				icade_t = USER_KEY_BUTTON_MAX;
				if (i == app.sel_idx) {// 選択中の項目
					if (app.scr_msg_sel_wait > 0) {
						icade_t |= 1048576;
					} else {
						icade_t |= 16384;
					}
				}
				window_draw (app, -screen_ofx, writemsg_y - 10 + i * fty2, screen_width, KEY_SENSOR_INIT, icade_t, 11, 100);
				if (app.rireki_disp_flg == 0) {
					// The input region id 14+i matches the id given to draw_menu_icon_button; it
					// is not registered while rireki_disp_flg is nonzero.
					sys_key_req ( 14 + i, -screen_ofx, writemsg_y - 10 + i * fty2 - 4, screen_width, 62, 1, 2);
				}
			}
			if (app.scr_msg_shop_msg_flg == 0) {
				if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
					if (app.scr_tbox_msg_flg == 0) {
						for (i = 0; i < 3; i++) {
							if (app.bk_scr_msg [i] != null && app.bk_scr_msg [i].Length > 0) {
								// uin_cnt_max is zeroed only for this _code_drawString call and
								// then put back.
								keep_uin_cnt_max = app.uin_cnt_max;
								app.uin_cnt_max = 0;
								app.cur_msg_len = (short)get_str_width (app.bk_a_msg [i]);
								if (app.bk_scr_msg [i].IndexOf ("%C7") >= 0)
									app.cur_msg_len += KEY_DIR_31;//#C7：アニメーションコードの幅の取得
								// l adds to the line pitch when the font is not KEY_DIR_18; it
								// keeps its value for later lines.
								if (font_size != KEY_DIR_18) {
									l = font_size - KEY_DIR_18;
								}
								_code_drawString (app, app.bk_scr_msg [i], 0, 65535, h, w + i * (fty + l), 0, 65533, 0, 0);
								app.uin_cnt_max = keep_uin_cnt_max;
							}
						}
					}
				}
			}
			shared_data.sys_window_flg |= KEY_DIR_18;
		} else if (app.scr_msg_wait != 5) {
			shared_data.sys_window_flg |= 1;
			if(app.scr_msg_shop_msg_flg==0){
				if (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) {
					if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1) {
						// メッセージ終了時に前のメッセージを表示
						dat_ch_flg = app.scr_voice_req_flg;
						app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
						for (i = 0; i < 3; i++) {
							if (app.bk_scr_msg [i] != null && app.bk_scr_msg [i].Length > 0) {
								app.cur_msg_len = (short)get_str_width (app.bk_a_msg [i]);
								if (app.bk_scr_msg [i].IndexOf ("%C7") >= 0)
									app.cur_msg_len += KEY_DIR_31;//#C7：アニメーションコードの幅の取得
								if (font_size != KEY_DIR_18 && app.scr_msg_wait != 2) {
									l = font_size - KEY_DIR_18;
								}
								_code_drawString (app, app.bk_scr_msg [i], 0, 65535, h, writemsg_y + i * (fty2 + l), 0, 65533, 0, 0);
							}
						}
						app.scr_voice_req_flg = dat_ch_flg;
						app.scr_voice_req_flg_bk = 0;
					}
				}
			}
		}
		t = app.scr_msg_put_cnt / KEY_DIR_6;
		keep0_proc_cnt = 0;
		app.scr_keep_msg_idx2 = 1;
		int idx3, idx4;
		idx3 =0;
		idx4 = 0;
		for (i = 0; i < 3 && i <= app.scr_msg_line; i++) {
			// 1行目または表示文字数が届いた行を表示する
			if (i == 0 || t > keep0_proc_cnt) {
				idx4++;
				cnt = t - keep0_proc_cnt;
				// idx3 counts lines that are fully shown and idx4 counts lines that are drawn;
				// they are equal when nothing is still being revealed.
				if (cnt >= app.scr_msg_cnt [i]) {
					cnt = app.scr_msg_cnt [i];
					idx3++;
				}
				// The first line is preceded by the shop or inn prompt from the table row
				// scr_hensu[250].
				if (i == 0) {
					if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5) {
						if (app.yad_plate_flg != 0) {//カイヤの宿帳メッセージ
							idx2 = 0;
						} else if (app.scr_hensu [303] == 0) {
							idx2 = 1;
						} else if (app.scr_hensu [303] == 1) {
							idx2 = 2;
						} else {
							idx2 = 3;
						}
						if(japan == true){
							_code_drawString (app, shop_sel_msg_tbl [app.scr_hensu [250], idx2], 0, 65535, h, writemsg_y2, 0, 65535, 0, 0);
						}else{
							_code_drawString (app, e_shop_sel_msg_tbl [app.scr_hensu [250], idx2], 0, 65535, h, writemsg_y2, 0, 65535, 0, 0);
						}
					}
				}
				app.cur_msg_len = (short)get_str_width (app.a_msg [i].ToString ());
				if (app.scr_msg [i].IndexOf ("%C7") >= 0)
						app.cur_msg_len += KEY_DIR_31;//#C7：アニメーションコードの幅の取得
				if (font_size != KEY_DIR_18 && app.scr_msg_wait != 2) {
					l = font_size - KEY_DIR_18;
				}
				_code_drawString (app, app.scr_msg [i], 0, 65535, h + k, writemsg_y + i * (fty2 + l), 0, cnt, 0, 0);
				keep0_proc_cnt += app.scr_msg_cnt [i];
				t = app.scr_msg_put_cnt / KEY_DIR_6;
				app.scr_keep_msg_idx2++;
			}
			// Once all text is out, a larger scr_msg_draw_chk is capped at 4, so logging happens
			// within four more calls.
			if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max) {
				if((app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900) || idx3 == idx4){
					if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4)
						app.scr_msg_draw_chk = 4;
				}
			}	
		}
		// 次メッセージ待ちの時は▶を表示
		if (app.scr_msg_wait == 1 && app.scr_hensu [7] == 0) {
			// The next-page marker shows when efe_draw_flg is zero, or when bit 128 is set
			// together with either msg_null_flg 0 or efe_draw_key_wait 2.
			if (app.efe_draw_flg == 0 || (app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) ||
				((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2)) {
				if (!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
					// sysTim/4%5 makes the marker bob between 0 and 4 pixels.
					if (app.scr_tbox_msg_flg == 0)
						draw_ptn (app, 225, 894 + screen_ofx, 480 + screen_ofy + 104 + x - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
					else
						draw_ptn (app, 225, 790, 328 + app.sysTim / 4 % 5);
				}
			}
		}
		mes_chr_make_chk (app);
		// A positive count is decremented each call; at zero the shown text is copied to
		// save_now_scr_msg, logged, and then cleared with the draw counters. Negative values are
		// left alone.
		if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0) {// 延長で表示
			app.scr_msg_draw_chk--;
			if (app.scr_msg_draw_chk == 0) {
				for (i = 0; i < 4; i++) {
					app.save_now_scr_msg [i] = app.now_scr_msg [i];
				}
				msg_rireki_set (app);
				for (i = 0; i < 4; i++) {
					app.save_now_scr_msg [i] = app.now_scr_msg [i] = string.Empty;
				}
				app.scr_msg_draw_flg_cnt = 0;
				app.scr_msg_draw_flg_cnt_max = 0;
			}
		}

		setFont (0, KEY_DIR_10);// 再度ノーマルサイズにしておく
	}
	// メッセージの仕掛けのコードを読み込む処理
	void scr_msg_code_set (GameLib app)
	{
		int i;
		// 「scr_msg」に登録された文字列を読み込んでエンジン内の処理で使うデータに変換
		app.mes_fuki_cnt = 0;
		// オブジェクトコードの数
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
		// The object code counters are reset just above, so this pass (final argument 65534)
		// counts codes from zero across up to three lines.
		for (i = 0; i < 3 && i <= app.scr_msg_line; i++) {
			app.cur_msg_len = (short)get_str_width (app.a_msg [i].ToString ());
			if (app.scr_msg [i].IndexOf ("%C7") >= 0)
			 	app.cur_msg_len += KEY_DIR_31;//#C7：アニメーションコードの幅の取得
			_code_drawString (app, app.scr_msg [i], 0, 65535, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 65534, 0, 0);
		}
	}
	void scr_flg_set_analytics_achivement_chk (GameLib app, int idx, int fmem)
	{
		int i;
		int flg = app.scr_flg [idx] & 255;
		if (flg != fmem && idx >= 500 && idx <= 522) {
			if (flg == 2 || flg == 3) {
				bool clr_flg = true;
				for (i = 500; i <= 522; i++) {
					if (app.scr_flg [i] != 2 && app.scr_flg [i] != 3) {
						clr_flg = false;
						break;
					}
				}
				if (clr_flg == true)
				{
				}
			}
		}
	}

	// フラグ値セットの関数
	void scr_flg_set (GameLib app, int idx, int data) {
		// Writes are accepted only for KEY_DIR_ANA_ALL4..599, for KEY_DIR_13, or while
		// unprotected; any other write is ignored.
		if ((idx >= KEY_DIR_ANA_ALL4 && idx <= 599) || 
			idx == KEY_DIR_13 || app.scr_unprotect_flg == 1) {
			int fmem = app.scr_flg [idx] & 255;// 取得
			// Stored as sbyte, so data outside -128..127 wraps; for example, 200 becomes -56.
			app.scr_flg [idx] = (sbyte)data;// 新しい値にする
			switch (idx) {
			case 62:// 飛行船が着いているかどうか
				// Setting flag 62 to 2 while scr_hensu[299] <= 0 is undone: it goes back to 0, the
				// related ride flags are rewritten, and ride map slot 2 is cleared.
				if (app.scr_flg [62] == 2 && app.scr_hensu [299] <= 0) {
					app.air_ship_ofy = KEY_DIR_4;
					app.scr_flg [62] = 0;
					app.scr_flg [KEY_DIR_23] = 2;
					app.scr_flg [58] = 0;
					world_flg_ride_map_set (app, 2, 0);
				}
				break;
			case 63:
				break;
			case 64:
				break;
			case 65:
				// Forwards the value to ride map slot 3; a value of 1 also sets
				// scr_flg[KEY_DIR_17] to 2.
				world_flg_ride_map_set (app, 3, data);
				if (data == 1) {
					app.scr_flg [KEY_DIR_17] = 2;
				}
				break;
			default:
				switch (idx) {
				case 54:// 乗り物の種類
					world_flg_ride_map_set (app, 1, data);
					break;
				case 58:// 乗り物の種類
					world_flg_ride_map_set (app, 2, data);
					break;
				}
				break;
			}
			scr_flg_set_analytics_achivement_chk (app, idx, fmem);
		}
	}

	void scr_hensu_set_analytics_achivement_chk (GameLib app, int idx, int hmem)
	{
		int ht = app.scr_hensu [idx];

		if (ht != hmem) {// 変更されていたら
			
		}
	}

	// 変数値セットの関数
	void scr_hensu_set (GameLib app, int idx, int data) {
		// Index 3994 bypasses the range check and clears scr_flg[KEY_DIR_ALL], which
		// isEnableEventCanselSelect reads.
		if (idx == 3994) {
			app.scr_hensu [idx] = (short)data;
			app.scr_flg [KEY_DIR_ALL] = 0;
		} else if (idx == 9999) {// プロテクトを解除
			// 9999 is a control index and is not stored: 1 unlocks every index for both setters,
			// and any other value restores the range checks.
			app.scr_unprotect_flg = (sbyte)data;
		} else if ((idx >= KEY_DIR_4 && idx <= 268) || app.scr_unprotect_flg == 1) {
			int hmem = app.scr_hensu [idx];// 取得
			// The (short) cast truncates values outside the 16-bit range.
			app.scr_hensu [idx] = (short)data; // 新しい値にする
			scr_hensu_set_analytics_achivement_chk (app, idx, hmem);
		}
	}

	// 移動コマンドのパラメータを読み込む処理
	void scr_eve_move_para_set (GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax)
	{
		// Reads comma-separated numbers up to ')'. cod selects the destination array, and numbers
		// past pmax are parsed but dropped. For 'V' the code character fills slot 0 and pmax grows
		// by one, but only slots 0 and 1 are written.
		int para_idx = 0;
		int num;

		if (cod == 'V') {
			app.wk_move_cmd_para [pcnt] [idxcnt] [para_idx] = (short)cod;
			para_idx++;
			pmax++;
		}
		app.str_num_idx++;
		app.str_end_cod = '\0';
		while (app.str_end_cod != ')') {
			// The loop ends only when str_num_get leaves ')' in str_end_cod.
			num = str_num_get (app, menustr, app.str_num_idx, ",)", 0);
			if (para_idx < pmax) {
				switch (cod) {
				case 'E':
					// For 'E' the low byte goes to slot para_idx and higher bytes go to slots 5
					// and 6. For example, with type KEY_DIR_3, param 3 = 258 stores 2 in slot 3
					// and 1 in slot 5.
					if (para_idx == 3 && app.wk_move_efe_para [pcnt] [0] == KEY_DIR_3) {
						app.wk_move_efe_para [pcnt] [5] = (sbyte)((num >> 8) & 255);
						app.wk_move_efe_para [pcnt] [6] = (sbyte)((num >> 16) & 255);
					} else if (app.wk_move_efe_para [pcnt] [0] == KEY_DIR_SC_UP || app.wk_move_efe_para [pcnt] [0] == 11) {
						if (para_idx == 2)
							app.wk_move_efe_para [pcnt] [5] = (sbyte)((num >> 8) & 255);
						else if (para_idx == 3)
							app.wk_move_efe_para [pcnt] [6] = (sbyte)((num >> 8) & 255);
					}
					app.wk_move_efe_para [pcnt] [para_idx] = (sbyte)num;
					break;
				case 'D':
				case 'F':
				case 'U':
					app.wk_move_fset_para [pcnt] [idxcnt] [para_idx] = (short)num;
					break;
				case 'H':
					app.wk_move_hset_para [pcnt] [idxcnt] [para_idx] = (short)num;
					break;
				case 'V':
					if (para_idx < 2)
						app.wk_move_cmd_para [pcnt] [idxcnt] [para_idx] = (short)num;
					break;
				}
			}
			para_idx++;
		}
		// Reads the terminator from cp_str, not menustr, and steps past it.
		app.str_end_cod = cp_str [app.str_num_idx];
		app.str_num_idx++;
		// D and U share the fset array with F; a trailing 0 or 1 after the last parameter tells
		// them apart.
		if (cod == 'D')
			app.wk_move_fset_para [pcnt] [idxcnt] [para_idx] = 0;
		else if (cod == 'U')
			app.wk_move_fset_para [pcnt] [idxcnt] [para_idx] = 1;
	}

	// 変数の値を最小値・最大値の範囲に収める処理
	int hensu_min_max_chk (int hikisu, int hiki)
	{
		int i;
		// Only the first triple whose id matches is applied. Example: with (5, 0, 99), input -3
		// gives 0 and input 150 gives 99; an id with no triple is returned unchanged.
		int tbl_cnt = hensu_min_max_chk_tbl.Length / 3;

		for (i = 0; i < tbl_cnt; i++) {
			if (hensu_min_max_chk_tbl [i * 3] == hikisu) {
				if (hensu_min_max_chk_tbl [i * 3 + 1] > hiki)
					hiki = hensu_min_max_chk_tbl [i * 3 + 1];
				else if (hensu_min_max_chk_tbl [i * 3 + 2] < hiki)
					hiki = hensu_min_max_chk_tbl [i * 3 + 2];
				break;
			}
		}
		return hiki;
	}

	// 色・太さ・センタリングを指定して文字列を描画する処理
	int _code_drawString2 (GameLib app, string base_str, int x, int y, int col_num, int cen_flg, int bold_num)
	{
		StringBuilder plain_str = new StringBuilder ();
		StringBuilder draw_str = new StringBuilder ();
		int ret;
		int keep_col = shared_data.now_col;
		int keep_huti_col = app.huti_col;

		// The colour is capped at 9 before it is packed into bits 8–11; for example, 12 becomes 9.
		if (col_num > 9)
			col_num = 9;
		// plain_str, stripped of codes, gives the measured width, and draw_str is what gets drawn.
		del_com_str (app, plain_str, draw_str, base_str);
		app.cur_msg_len = (short)get_str_width (plain_str.ToString ());
		if (base_str.IndexOf ("%C7") >= 0)
			app.cur_msg_len += KEY_DIR_31;//#C7：アニメーションコードの幅の取得
		ret = _code_drawString (app, draw_str.ToString (), 0, 65535, x, y,
			(bold_num << 12) | (col_num << 8) | (cen_flg & 1), 65535, 0, 0);
		// The caller's colour and huti colour are restored, so this call leaves drawing state as
		// it found it.
		__setColor (app, keep_col);
		setHutiColor (app, keep_huti_col);
		return ret;
	}

	int get_put_flg (int cen_flg, int col_num = 0, int bold_num = 0, int put_flg = 0)
	{
		// Packs draw flags as put bit 15, bold from bit 12, colour from bit 8 and centring in bit
		// 0. Example: cen 1, col 3, bold 2, put 1 gives 32768+8192+768+1 = 41729; bold and colour
		// are not masked.
		return ((put_flg & 1) << 15) | (bold_num << 12) | (col_num << 8) | (cen_flg & 1);
	}
}
