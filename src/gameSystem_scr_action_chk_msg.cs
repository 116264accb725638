/*-------------------------------------------------------------------------
// ゲーム基本情報
-------------------------------------------------------------------------*/
using System;
using UnityEngine;

public partial class gameSystem {
	// cptDrw layers of a message by scr_hensu[7]: 0 the field (window 8 and text 1024), 1 over a
	// menu, which draws its own window (text only).
	private short[] msgDrw = { 8 | 1024, 1024 };

	/*-------------------------------------------------------------------------
	// メッセージコントロール
	// ※ やらなくても良い処理も含む
	-------------------------------------------------------------------------*/
	void scr_msg_clr(GameLib app){

		// The three backup fields are reset before the copy loop below. If every scr_msg slot is
		// null, the backup then keeps no up flag (0) and no user position (-1, -1) from an earlier
		// message.
		app.bk_scr_msg_up_flg		= 0;
		app.bk_scr_msg_user_x		= -1;
		app.bk_scr_msg_user_y		= -1;

		msg_skip_wait				= 5;
		msg_show_flg				= 0;

		app.scr_msg_draw_cnt_old	= 0;
		app.scr_msg_draw_cnt		= 0;
		app.scr_msg_record			= 0;
		app.scr_msg_draw_chk		= 0;
		app.scr_msg_draw_flg_cnt	= 0;
		app.scr_msg_draw_flg_cnt_max= 0;

		// Four lines of drawn text are cleared here, while the loop below handles only the first
		// three script message slots.
		for (int dmIdx = 0; dmIdx < 4; dmIdx++) {
			app.now_scr_msg[dmIdx]		= string.Empty;
			app.save_now_scr_msg[dmIdx]	= string.Empty;
			app.scr_keep_msg_line[dmIdx]= 0;
			app.scr_msg_draw_flg[dmIdx]	= 0;
		}

		for(int dmIdx = 0; dmIdx < 3; dmIdx++) {
			app.bk_scr_msg[dmIdx]		= string.Empty;
			app.bk_a_msg[dmIdx]			= string.Empty;
			// A slot whose scr_msg is non-null is copied into bk_scr_msg and bk_a_msg before being
			// emptied, together with the current up flag and user position; a null slot leaves its
			// backup empty.
			if (app.scr_msg[dmIdx] != null) {
				app.bk_scr_msg[dmIdx]	= app.scr_msg[dmIdx];
				app.bk_a_msg[dmIdx]		= app.a_msg[dmIdx].ToString();
				app.bk_scr_msg_up_flg	= app.scr_msg_up_flg;
				app.bk_scr_msg_user_x	= app.scr_msg_user_x;
				app.bk_scr_msg_user_y	= app.scr_msg_user_y;
			}

			app.scr_msg[dmIdx]			= string.Empty;
			app.scr_msg_cnt[dmIdx]		= 0;
		}

		fukidasi_ctrl( app, 0xFE );

		app.scr_msg_put_cnt			= 0;
		app.scr_msg_cnt_max			= 0;
		app.rnd_line_sta			= 10;
		app.rnd_line_end			= 0;
		app.rnd_idx					= -1;
		app.can_idx					= -1;
		app.kaiwa_sel_flg			= 0;
		app.sel_cnt					= 0;

		app.uin_cnt_max				= app.uin_cnt = app.sel_idx = 0;

		app.scr_msg_wait_cnt		= 0;
		app.scr_msg_wait			= 0;
		app.scr_msg_line			= 0;

		// scr_hensu[7] must be 0 or 1, since it indexes these two-entry tables and msgDrw. For 1
		// the text starts at x 76, y 191 with cptDrw 1024 (text only); for 0 it starts at x 64, y
		// 186 with the window drawn as well.
		int[] msgDrwX = { 0x40/*64*/, 0x4c/*76*/ };
		app.scr_msg_x				= msgDrwX[app.scr_hensu[7]];
		int[] msgDrw2 = { 0xba/*186*/, 0xbf/*191*/ };
		app.scr_msg_y				= msgDrw2[app.scr_hensu[7]];
		app.uin_posi[0][2]			= 0;
		app.msgFlg					= msgDrw[app.scr_hensu[7]];
		app.cur_center_flg			= 0;
		app.cur_msg_len				= 0;
		app.msg_null_flg			= 1;
		app.scr_msg_up_flg			= 0;
		// The a_msg builders are emptied only after the loop above has copied their text into
		// bk_a_msg.
		app.a_msg[0].Length			= app.a_msg[1].Length = app.a_msg[2].Length = 0;
		app.sync_time				= 90;
		app.scr_yad_flg				= 0;
		app.scr_tp_add_flg			= 0;
		app.scr_font_size			= -1;
		app.scr_msg_user_x 			= -1;
		app.scr_work32				= 0;
		app.scr_msg_sel_wait		= 0;
		for (int dmIdx = 0; dmIdx < app.tbox_wep_param.Length; dmIdx++) {
			app.tbox_wep_param[dmIdx] = 0;
		}
		app.bup_all_clr_flg			= 0;
	}

	#region change to c#
	/// <summary>
	/// Reads scenario variable hensu_no, except for a few numbers whose value is computed here
	/// instead of stored; chk_hensu then compares the result against num.
	/// </summary>
	int hensu_chk_data_get(GameLib app, int hensu_no, int num) {
		int ret = app.scr_hensu[hensu_no];

		switch (hensu_no) {
		// Membership test: returns num when any of scr_hensu[269] to scr_hensu[274] equals it,
		// otherwise -1. An equality compare with num is therefore true exactly when num is among
		// those six.
		case 241:	// オブジェクト上にいるかどうか
			ret = -1;
			for (int i = 0; i < 6; i++) {
				if (app.scr_hensu[269 + i] == num) {
					ret = num;
					break;
				}
			}
			break;
		case 242:	// 向き補正
			// When the stored value differs from the player's direction, the direction masked to
			// its low 8 bits is returned; when they are equal, the stored value stands.
			if (ret != app.gchr_muki[app.plyIdx]) {
				ret = ((app.gchr_muki[app.plyIdx]) & 0xFF);
			}
			break;
		case 34:	//cs_p_nosyou_max  武器の持ち過ぎ判定
			ret = 0;
			if (get_have_wep_num(app) >= get_now_wep_have_max(app)) {
				ret = 1;
			}
			break;
		case 32:	//cs_mizu_draw 裏面描画フラグ
			return 1;
		case KEY_DIR_30:	//moof_flg 一番モーフ率が高いサブダンジョンの番号  200->「一番モーフ率が高いサブダンジョン」
			// Indices 0 to 4 of the variables starting at KEY_DIR_25 are bubble-sorted by value,
			// largest first. A swap needs a strictly smaller earlier value, so equal values keep
			// the lower index in front.
			int[] midx = new int[]{0, 1, 2, 3, 4};
			int val;
			int val2;
			int midx_l = midx.Length;
			int sel;

			int mFlr = 85;
			//ソート
			for (int m4idx = 0; m4idx < midx_l -1; m4idx++) {
				for (int m5idx = midx_l-1; m5idx > m4idx; m5idx--) {
					val = app.scr_hensu[KEY_DIR_25 + midx[m5idx]];
					val2 = app.scr_hensu[KEY_DIR_25 + midx[m5idx - 1]];

					if (val2 < val) {
						sel = midx[m5idx];
						midx[m5idx] = midx[m5idx - 1];
						midx[m5idx - 1] = (short)sel;
					}
				}
			}

			//エデンFマップフラグ	EDEN_F
			if (app.scr_flg[187] != 0) {
				mFlr = 100;
			}

			// The highest value must reach the threshold, which is 85, or 100 when scr_flg[187] is
			// set. For example, values {50, 90, 90, 10, 0} give index 1, but with scr_flg[187] set
			// 90 falls short and the result is 99.
			if (app.scr_hensu[KEY_DIR_25 + midx[0]] >= mFlr) {
				ret = midx[0];
			} else {
				ret = 99;
			}
			break;
		}

		return ret;
	}
	/// <summary>
	/// Returns 1 when the stored or computed variable satisfies the comparison chosen by mode 0xFB
	/// to 0xF6, the opcodes that scr_action_chk_sub passes straight through; any other mode yields
	/// 0.
	/// </summary>
	int chk_hensu(GameLib app, int hensu_no, int num, int mode) {
		int nowHnsu = hensu_chk_data_get(app, hensu_no, num);
		
		switch(mode)
		{
		case 0xFB://cmp_all  シナリオ変数領域全て判定
			if (nowHnsu >= num){
				return(1);
			}
			break;
		case 0xFA://cmp_all_small  シナリオ変数領域全て判定
			if (nowHnsu <= num){
				return(1);
			}
			break;
		case 0xF9://cmp_max  シナリオ変数 > 指定
			if (nowHnsu > num){
				return(1);
			}
			break;
		case 0xF8://cmp_min  シナリオ変数 < 指定
			if (nowHnsu < num){
				return(1);
			}
			break;
		case 0xF7://cmp_equ  シナリオ変数 = 指定
			if (nowHnsu == num){
				return(1);
			}
			break;
		case 0xF6://cmp_not  シナリオ変数 != 指定
			if (nowHnsu != num){
				return(1);
			}
			break;
		}
		
		return(0);
	}

	/*-------------------------------------------------------------------------
	データパラメーター属性チェック
	引数:chk_code		チェック用データ
					:param			チェック用パラメータ
					:cnt
	返り値:
	-------------------------------------------------------------------------*/
	int chk_data(GameLib app, int chk_code, int param, int cnt) {
		int ret = 0;
		// The count reaches item_chk through item_chk_cnt, so it must be set before the call; the
		// test passes only when item_chk in mode 2 returns exactly param.
		app.item_chk_cnt = cnt;
		if (item_chk(app, chk_code, 2) == param) {
			ret = 1;
		}
		return(ret);
	}

	/*-------------------------------------------------------------------------
	フラグ系はまとめる
	-------------------------------------------------------------------------*/
	int chk_flg(GameLib app, int flg_no, int num, int mode) {
		// Same comparisons as chk_hensu, chosen by opcodes 0xF5 to 0xF0, on the raw scenario flag
		// with no computed cases.
		int nowFlg  = app.scr_flg[flg_no];

		switch(mode) {
		case 0xF5://cmp_all  シナリオフラグ領域全て判定
			if (nowFlg >= num){
				return(1);
			}
			break;
		case 0xF4://cmp_all_small  シナリオフラグ領域全て判定
			if (nowFlg <= num){
				return(1);
			}
			break;
		case 0xF3://cmp_max  シナリオフラグ > 指定
			if (nowFlg > num){
				return(1);
			}
			break;
		case 0xF2://cmp_min  シナリオフラグ < 指定
			if (nowFlg < num){
				return(1);
			}
			break;
		case 0xF1://cmp_equ  シナリオフラグ = 指定
			if (nowFlg == num){
				return(1);
			}
			break;
		case 0xF0://cmp_not  シナリオフラグ != 指定
			if (nowFlg != num){
				return(1);
			}
			break;
		}
		return(0);
	}

	int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg) {
		// Runs the check with chk_mode 0, the only mode in which the action opcodes copy
		// parameters or write flags, variables, items and characters.
		return scr_action_chk_sub( app, start_idx, base_size, makFlg, 0 );
	}

	/// <summary>
	/// Walks a byte script of condition blocks, each a base_size header at top followed by opcodes
	/// up to 0xFF, 0xFE or 0xE6, where 0xFE ends the whole list. chg[0] stays 1 while every test so
	/// far passes, and parameter lists end at the first byte of 0xE6 or more. makFlg 1 records
	/// every block and returns 0 at 0xFE; otherwise the first passing block's top is returned, or
	/// -1.
	/// </summary>
	int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode) {
		int top;
		int topCode;
		int cmdCode;
		int res2;
		int prm;
		int work;
		int add_par;
		int[] chg = new int[2];
		int add_flg = 0;
		int or_flg = 0;
		int evw = 0;

		// Keeps only the low 16 bits: 0x10234 becomes 0x0234 and -1 becomes 0xFFFF.
		start_idx &= 0xFFFF;//2バイト目以降の引き渡し対策

		app.set_par_flg = 0;
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makMstCnt = app.makObjCnt = 0;
		app.makMedalCnt = 0;
		if (makFlg == 2) {
			start_idx = app.scr_hensu[2] & 0xFFFF;
			app.scr_hensu[3] = 0;
			// Under makFlg 2, when scr_hensu[11] is neither the player nor 200, add_flg makes each
			// block fail at its end unless an 0xEE list or a character delete has set or_flg.
			if (app.scr_hensu[11] != app.plyIdx && app.scr_hensu[11] != 200) {
				add_flg = 1;
			}
		}
		top = start_idx;
		topCode = get_byte_code(app, start_idx);
		// A saved position resting on the final 0xFE means the list was used up, so the saved
		// position goes back to 0 and nothing matches.
		if (makFlg == 2 && topCode == 0xFE) {
			app.scr_hensu[2] = 0;
			return -1;
		}
		chg[0] = 1;
		chg[1] = 0;
		// When the byte after the header start is KEY_DIR_SC_DN and scr_flg[2] is set, chg[1] lets
		// the block's tests run but suppresses the writes of 0xEB, 0xEA, 0xE9 and 0xE8.
		if (get_byte_code(app, start_idx + 1) == KEY_DIR_SC_DN && app.scr_flg[2] != 0) {
			chg[1] = 1;
		}
		start_idx += base_size;
		for ( ; ; ) {
			cmdCode = get_byte_code(app, start_idx);
			if (cmdCode == 0xFF || cmdCode == 0xFE || cmdCode == 0xE6) {
				/* 帰り */
				if (chg[0] == 1 && add_flg == 1 && or_flg == 0) {
					chg[0] = 0;
				}
				or_flg = 0;
				// Moves on to the next block when collecting, or when this block failed and the
				// list continues; otherwise the search stops here.
				if (makFlg == 1 || (chg[0] == 0 && cmdCode != 0xFE)) {
					// チェック実行
					if (makFlg == 1) {
						// Blocks headed by 0xE6 are sorted by the high nibble of the byte at
						// top+3, with 0xD going to the warp list. Other blocks go to makFlgIdx,
						// which takes at most 190 entries. A failed block is stored as 0 rather
						// than skipped.
						if (topCode == 0xE6) {
							prm = get_byte_code(app, top + 3);
							prm >>= 4;
							if (evw != 0 || prm == 0xD) {
								if (prm == 0xD) {
									app.makWorpIdx[app.makWorpCnt] = (chg[0] == 1) ? top : 0;
									app.makWorpCnt++;
								} else if (prm == 1) {
									app.makMstIdx[app.makMstCnt] = (chg[0] == 1) ? top : 0;
									app.makMstCnt++;
								} else {
									app.makObjIdx[app.makObjCnt] = (chg[0] == 1) ? top : 0;
									app.makObjCnt++;
								}
							}
						} else if (app.makFlgCnt < 190) {
							app.makFlgIdx[app.makFlgCnt++] = (chg[0] == 1) ? top : 0;
						}
						if (cmdCode == 0xFE) {
							return 0;
						}
					}
					chg[0] = 1;
					chg[1] = 0;
					if (get_byte_code(app, start_idx + 1) == KEY_DIR_SC_DN && app.scr_flg[2] != 0) {
						chg[1] = 1;
					}

					top = start_idx;
					start_idx += base_size;
					topCode = cmdCode;
					evw = 0;
				} else {
					// The terminator position is saved so the next makFlg 2 call starts there.
					// Positions above 32767 turn negative in the short but are recovered by the
					// 0xFFFF mask on the next call.
					if (makFlg == 2) {
						app.scr_hensu[2] = (short)start_idx;
					}
					if (chg[0] != 0) {
						return top;
					}
					return -1;
				}
			} else {
				add_par = 0;
				switch (cmdCode) {
				case 0xFD:
				case 0xFC:
					if (cmdCode == 0xFC) {
						work = 0;
					} else {
						work = 1;
					}
					prm = -1;
					add_par = 1;
					do {
						// The first pass only fetches the first flag number. Each later pass tests
						// the flag read in the pass before, then reads the next byte, stopping at
						// the first byte of 0xE6 or more.
						if (prm != -1) {
							// 0xFC expects every listed value to be 0, and 0xFD expects 1, except
							// for flags 6 to 9, which hold bits. For those the expected value is
							// the flag with bit scr_flg[10] set, so the test passes only if that
							// bit is already set: with scr_flg[10] = 2, a flag of 0b0100 passes
							// and 0b0001 fails.
							if (work != 0) {
								if (prm >= 6 && prm <= 9) {
									work = app.scr_flg[prm] | 1 << app.scr_flg[10];
								} else {
									work = 1;
								}
							}

							// These three numbers are not read from scr_flg; they compare against
							// world_flg_ride_map_get with arguments 1, 3 and 2.
							if (prm == KEY_SENSOR_INIT) {
								if (world_flg_ride_map_get(app, 1) != work) {
									chg[0] = 0;
								}
							} else if (prm == 65) {	//船に乗っているか
								if (world_flg_ride_map_get(app, 3) != work) {
									chg[0] = 0;
								}
							} else if (prm == 58) {	//ビークに乗っているか
								if (world_flg_ride_map_get(app, 2) != work) {
									chg[0] = 0;
								}
							} else if (app.scr_flg[prm] != work) {
								chg[0] = 0;
							}
						}
						cmdCode = get_byte_code(app, start_idx + add_par);
						if (cmdCode < 0xE6) {
							prm = get_byte_code(app, start_idx + add_par);
							add_par++;
						}
					} while (cmdCode < 0xE6);
					break;

				case 0xF5:
				case 0xF4:
				case 0xF3:
				case 0xF2:
				case 0xF1:
				case 0xF0:
					// Three bytes: opcode, flag number and value, where the opcode itself is the
					// comparison mode handed to chk_flg.
					work = cmdCode;
					cmdCode = get_byte_code(app, start_idx + 1);
					res2 = get_byte_code(app, start_idx + 2);

					if (chk_flg(app, cmdCode, res2, work) == 0) {
						chg[0] = 0;
					}

					add_par = 3;
					break;

				case 0xFB:
				case 0xFA:
				case 0xF9:
				case 0xF8:
				case 0xF7:
				case 0xF6:
					work = cmdCode;
					cmdCode = get_byte_code(app, start_idx + 1);
					res2 = get_byte_code(app, start_idx + 2);

					// An equality test on variable 307 first refreshes it: chk_event(4,
					// scr_hensu[299]) when scr_flg[230 + value] is still 0, otherwise 9999.
					if (cmdCode == 307 && work == 0xF7) {
						if (app.scr_flg[230 + res2] == 0) {	//まだ判定していない
							app.scr_hensu[307] = (short)chk_event(app, 4, app.scr_hensu[299]);
						} else {
							app.scr_hensu[307] = 9999;
						}
					}

					if (chk_hensu(app, cmdCode, res2, work) == 0) {
						chg[0] = 0;
					}

					add_par = 3;
					break;

				case 0xEF:	//Lv
					// Four bytes (opcode, table index, offset added to item_base_tbl, expected
					// value), plus an optional count byte below 0xE6 that defaults to 1 when
					// absent.
					int lvCnt = 1;
					work = get_byte_code(app, start_idx + 1);
					cmdCode = get_byte_code(app, start_idx + 2);
					res2 = get_byte_code(app, start_idx + 3);
					add_par = 4;
					prm = get_byte_code(app, start_idx + 4);
					if (prm < 0xE6) {
						lvCnt = prm;
						add_par++;
					}

					if (chk_data(app, item_base_tbl[work] + cmdCode, res2, lvCnt) == 0) {
						chg[0] = 0;
					}
					break;

				case 0xEE:
				case 0xED:
					if (cmdCode == 0xEE) {
						or_flg = 1;
					}
					// 0xED compares scr_hensu[10] and 0xEE compares scr_hensu[11] against each
					// listed id. chkChrHit ends as the 0-based list position of the last match:
					// list 5, 7 with value 7 gives 1. No match fails the block, and 0xEE also sets
					// or_flg.
					int chrKind = cmdCode - 0xED;
					int chrHit = 0;
					add_par = 1;
					app.chkChrHit = -1;
					for ( ; ; ) {
						prm = get_byte_code(app, start_idx + add_par);
						if (prm < 0xE6) {
							if (app.scr_hensu[10 + chrKind] == prm) {
								chrHit = 1;
								app.chkChrHit = add_par - 1;
							}
						} else {
							// A block that has already failed stays failed; a match cannot revive
							// it.
							if (chg[0] != 0) {
								chg[0] = chrHit;
							}
							break;
						}
						add_par++;
					}
					break;

				case 0xE7://座標処理
					int posFlg = get_byte_code(app, start_idx + 1);
					int posHit = 0;
					add_par = 4;
					// Coordinates are stored in tiles and scaled by 60 to compare with
					// scr_hensu[294] and scr_hensu[295].
					int posX = get_byte_code(app, start_idx + 2) * 60;
					int posY = get_byte_code(app, start_idx + 3) * 60;

					// Low nibble 1 tests an inclusive rectangle and takes 6 bytes, so tile x 2
					// with width 1 accepts 120 to 180. Otherwise the position must match exactly
					// and 4 bytes are used.
					if ((posFlg & 0x0F) == 1) {//大きさモード
						add_par = 6;
						int posW = get_byte_code(app, start_idx + 4) * 60;
						int posH = get_byte_code(app, start_idx + 5) * 60;

						if (app.scr_hensu[294] >= posX && app.scr_hensu[294] <= posX + posW &&
							app.scr_hensu[295] >= posY && app.scr_hensu[295] <= posY + posH) {
							posHit = 1;
						}
					} else if (app.scr_hensu[294] == posX && app.scr_hensu[295] == posY) {
						posHit = 1;
					}

					if (posHit == 0) {
						chg[0] = 0;
					}
					break;

				case 0xEC://処理パラメーター受け渡し
					// set_par_flg and the count are reset only while the block still passes, and
					// values are copied only in chk_mode 0. The sbyte cast turns bytes above 127
					// negative: 0xC8 becomes -56.
					if (chg[0] != 0) {
						app.makParCnt = 0;
						app.set_par_flg = 1;
					}
					add_par = 1;
					for ( ; ; ) {
						cmdCode = get_byte_code(app, start_idx + add_par);
						if (cmdCode < 0xE6) {
							if (chk_mode == 0 && chg[0] != 0) {
								app.makParDat[app.makParCnt++] = (sbyte)cmdCode;
							}
						} else {
							break;
						}
						add_par++;
					}
					break;

				case 0xEB:	// シナリオフラグ変更
					// Action opcodes run the moment they are reached, so they see only the tests
					// placed before them in the block; a later failing test does not undo a write.
					if (chk_mode == 0 && chg[0] != 0 && chg[1] == 0) {
						prm = get_byte_code(app, start_idx + 1);
						work = get_byte_code(app, start_idx + 2);

						//工房技術の記録
						if (prm >= 6 && prm <= 9) {
							// Flags 6 to 9 are bit sets: a nonzero value sets bit scr_flg[10],
							// zero clears it, and the other bits are kept.
							if (work != 0) {
								work = app.scr_flg[prm] | (1 << app.scr_flg[10]);
							} else {
								work = app.scr_flg[prm] & ~(1 << app.scr_flg[10]);
							}
						}

						app.scr_flg[prm] = (sbyte)work;
						app.chrMakChk = true;
					}
					add_par = 3;
					break;

				case 0xEA:	// シナリオ変数変更 変数に値を入れる
					if (chk_mode == 0 && chg[0] != 0 && chg[1] == 0) {
						prm = get_byte_code(app, start_idx + 1);
						work = get_byte_code(app, start_idx + 2);
						app.scr_hensu[prm] = (short)work;
						app.chrMakChk = true;
					}
					add_par = 3;
					break;

				case 0xE9:	// アイテム管理 所属、また、データをセットする
					if (chk_mode == 0 && chg[0] != 0 && chg[1] == 0) {
						prm = get_byte_code(app, start_idx + 1);
						work = get_byte_code(app, start_idx + 2);
						item_chk(app, prm, work);
					}
					add_par = 3;
					break;

				case 0xE8://キャラクタ管理　判定,背負わせ,リリース
					// A mode byte comes first, then a list of character indices. Mode 0 clears bit
					// 0x10, resets the character, updates its map index, requests a redraw and
					// sets or_flg; mode 1 sets bits 0xC2 and mode 2 clears them.
					int chrMode = get_byte_code(app, start_idx + 1);
					add_par = 2;
					for ( ; ; ) {
						cmdCode = get_byte_code(app, start_idx + add_par);
						if (cmdCode < 0xE6) {
							if (chk_mode == 0 && chg[0] != 0 && chg[1] == 0) {
								if (chrMode == 0) {//削除
									app.gchr_flg[cmdCode] &= ~0x10;
									gchr_Reset(app, cmdCode);
									chr_idx_search(app, cmdCode, app.gchr_x[cmdCode], app.gchr_y[cmdCode], 1);
									app.map_rewrite_flg = 1;
									or_flg = 1;
								} else if (chrMode == 1) {//背負わせ
									app.gchr_flg[cmdCode] |= 0xC2;
								} else if (chrMode == 2) {//リリース
									app.gchr_flg[cmdCode] &= ~0xC2;
								}
							}
							add_par++;
						} else {
							break;
						}
					}
					break;
				}

				// Each case sets add_par to its full length, so start_idx lands on the next opcode
				// or terminator.
				start_idx += add_par;
			}
		}
	}

	/// <summary>
	/// Scans forward one code at a time for a code equal to the low byte of chk_dat and returns its
	/// position. A 0xFF followed by raw byte 0xFC ends the search with -1, and that check comes
	/// first, so a 0xFF in that end pair is never returned.
	/// </summary>
	int chk_scr_dat( GameLib app, int start_idx, int chk_dat ) {
		int res;
		int end_dat;

		end_dat = chk_dat & 0xFF;

		for( ; ; ) {
			res = get_scr_code( app, start_idx, 0 );
			if( res == 0xFF && ( app.scr_data[start_idx + 1] & 0xFF ) == 0xFC ) {
				return( -1 );
			}

			if( res == end_dat ) {
				return( start_idx );
			}
			start_idx++;
		}
	}

	/// <summary>
	/// Finds the label numbered chknum, or the wildcard 9999: a 0x5C code, then decimal digits,
	/// then a 0x00 code. It returns the position just past the 0x00 and records the number in
	/// scr_now_chk_msg, or returns -1 at the script end; 0x5C at p with digits "12" returns p + 4.
	/// </summary>
	int chk_scr_msg( GameLib app, int start, int chknum ) {
		int idx;
		int ret = -1;
		int dat;
		System.Text.StringBuilder sb = new System.Text.StringBuilder( string.Empty );	//変数の領域

		app.scr_now_chk_msg = -1;

		// A negative start is reduced to its low 16 bits, so -2 becomes 0xFFFE.
		if( start < 0 ) {
			start &= 0xFFFF;
		}

		do {
			start = chk_scr_dat( app, start, 0x5C );
			if( start >= 0 ) {
				idx = 1;
				int end;
				end = 0;
				do {
					dat = get_scr_code( app, start + idx, 0 );
					if( dat >= 0x30 && dat <= 0x39 ) {
						sb.Append( (char)dat );
						idx++;
					} else {
						end = 1;
					}
				} while( end == 0 );

				// A 0x5C not followed by digits and 0x00 is skipped, while an empty or overlong
				// digit run fails to parse and counts as label 0.
				if( dat == 0x00 ) {
					try {
						dat = int.Parse( sb.ToString() );
					} catch( System.Exception ) {
						dat = 0;
					}
					sb.Length = 0;	//Clear
					if( dat == chknum || dat == 9999 ) {
						ret = start + idx + 1;
						app.scr_now_chk_msg = dat;
					}
				}
				sb.Length = 0;
				// The search resumes one past this 0x5C so the same mark is not found again.
				start++;
			}
		} while( ret == -1 && start >= 0 );

		return( ret );
	}

	/// <summary>
	/// Parses one name=value item of a list such as (G=5,P=3), leaving the name in get_cmd, the
	/// value in get_dat and the next start in str_num_idx. It returns 0 when another item follows,
	/// including a new '(' after ')', and 1 when ')' meets 0x5C. Given (G=5,P=3) then 0x5C, the
	/// first call yields G and 5 and returns 0 on the ','; the second yields P and 3 and returns 1.
	/// </summary>
	int cmd_dat_get( GameLib app, sbyte[] str, int idx ) {
		string str2;
		int num_idx;
		int num;
		int endFlg;
		int res = 1;
		sbyte convChr;

		app.str_num_idx = num_idx = idx;
		app.str_end_cod = (char)0x00;
		num = 0;
		for( ; num < 4; idx++ ) {
			convChr = str[idx];
			switch( num ) {
			case 0:
				// State 0 waits for '(' or ','; num_idx ends one past it, where the name starts.
				if( convChr == 0x28 || convChr == 0x2C ) {
					num_idx = idx;
					num = 1;
				}
				num_idx++;
				break;
			case 1:
				if( convChr == 0x3D ) {
					app.get_cmd = sjis_to_unicode( str, num_idx, ( idx - num_idx ) );
					num_idx = idx + 1;
					num = 2;
				}
				break;
			case 2:
				endFlg = 0;
				if( convChr == 0x29 || convChr == 0x2C ) {
					endFlg = 1;
				}

				if( endFlg != 0 ) {
					// The value text includes its closing ',' or ')' byte and is passed to
					// str_num_get with those two characters as delimiters.
					str2 = sjis_to_unicode( str, num_idx, ( idx - num_idx + 1 ) );
					app.get_dat = str_num_get( app, str2, 0, "," + ")", 0 );

					if( convChr == 0x2C ) {
						num = 4;
						app.str_num_idx = idx;
						res = 0;
					} else {
						num = 3;
					}
				}
				break;
			case 3:
				// After ')', a '(' starts another list and returns 0, while 0x5C ends parsing and
				// returns 1; str_num_idx stays on that byte.
				if( convChr == 0x5C ) {
					app.str_num_idx = idx;
					num = 4;
				}
				else if( convChr == 0x28 ) {
					app.str_num_idx = idx;
					num = 4;
					res = 0;
				}
				break;
			}
		}
		return( res );
	}

	/// <summary>
	/// Applies battle settings from the command lists after scr_msg_idx, one item per cmd_dat_get
	/// call, until a list ends at 0x5C. The last item is still applied because the loop test comes
	/// after it is handled.
	/// </summary>
	void msg_game_set( GameLib app ) {
		int cmd;

		btl_wait_jyoken_reset( app );

		app.scr_msg_idx++;
		app.scr_hensu[276] = 2;//cs_p_par

		cmd = 0;

		while( cmd == 0 ) {
			cmd = cmd_dat_get( app, app.scr_data, app.scr_msg_idx );
			if( app.get_cmd == "G" ) {
				app.scr_hensu[277] = (short)app.get_dat;//cs_e_par
			} else if( app.get_cmd == "P" ) {
				app.scr_hensu[317] = (short)app.get_dat;//cs_p_par
			} else if( app.get_cmd == "F" ) {
				app.scr_btl_field = (short)app.get_dat;
			} else if( app.get_cmd == "W" ) {
				// W opens a new wait slot, and D, C and L fill the slot opened most recently, so
				// they must follow their W.
				app.scr_btl_wait_idx++;
				app.scr_btl_wait[app.scr_btl_wait_idx] = (short)app.get_dat;
			} else if( app.get_cmd == "D" ) {
				app.scr_btl_wait_dat[app.scr_btl_wait_idx] = app.get_dat;
			} else if( app.get_cmd == "C" ) {
				app.scr_btl_wait_chr[app.scr_btl_wait_idx] = (short)btl_chr_idx_get( app, app.get_dat );
			} else if( app.get_cmd == "L" ) {
				app.scr_btl_wait_label[app.scr_btl_wait_idx] = app.get_dat;
			} else if( app.get_cmd == "I" ) {
			} else if( app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT" ) {
				// Only ids 210 to 223 are used. The slot is 0 for K and TOP and 1 for NXT, and one
				// higher when btl_pha is 5.
				if( 210 <= app.get_dat && app.get_dat <= 223 ) {//(P)キャラのみ有効
					int p_idx, p_or_e;

					p_idx = btl_chr_idx_get( app, app.get_dat );
					p_or_e = 0;
					if( app.get_cmd == "NXT" )
						p_or_e = 1;

					if( app.btl_pha == 5/*eBP_act_que_get*/ )
						p_or_e++;

					app.btl_que_chr_pos_ini[p_or_e] = p_idx;
					btl_que_chr_pos_set( app, p_idx, p_or_e );
				}
			} else if( app.get_cmd == "KS" ) {
			} else if( app.get_cmd == "COM" ) {
				switch( app.get_dat ) {
				case 4:	//チュートリアルの戦闘
					app.btl_tut_flg = 1;
					app.scr_btl_sakusen_lock = 1;
					break;
				case 2:
					app.scr_btl_sakusen_lock = 1;
					break;
				case 9:	//チュートリアルではない戦闘
					app.btl_tut_flg = 0;
					app.scr_btl_sakusen_lock = 0;
					break;
				case 3:
					app.scr_btl_sakusen_lock = 0;
					break;
				case 5:	//戦闘終了
				case 6:
					app.btl_last_flg = (short)app.get_dat;
					break;
				case 7:	// 入れ替え禁止
					app.que_irekae_lock = 1;
					break;
				}
			} else if( app.get_cmd == "US" ) {	//SK_SKL_USE_SELECT  使用させるスキルの指定
				app.btl_skl_use_select = (short)app.get_dat;
			} else if( app.get_cmd == "ND" ) {	//NO_DEATH 討伐専用。指定キャラが撃破されない
				int n_idx = btl_chr_idx_get( app, app.get_dat );
				app.btl_chr_no_death |= ( 1 << n_idx );
			} else if( app.get_cmd == "OD" ) {	//ONE_DEATH 討伐専用。指定キャラが最後の1体になる
				int o_idx = btl_chr_idx_get( app, app.get_dat );
				app.btl_chr_one_death |= ( 1 << o_idx );
			} else if( app.get_cmd == "EC" ) {	//EXECUTION_CHR	戦闘終了時に討伐ブレイク演出を行うキャラ
				int e_idx = btl_chr_idx_get( app, app.get_dat );
				app.btl_end_chr = e_idx;
			} else if( app.get_cmd == "TGT" ) {	//ターゲットを追尾するキャラを指定
				int t_idx = btl_chr_idx_get( app, app.get_dat );
				app.btl_eve_target = (short)t_idx;
			} else if( app.get_cmd == "SC" ) {	//SELECT_CANNOT 選択解除しようとしたり、方向チェンジでカーソルを選択対象にしたりしない
				int b_idx = btl_chr_idx_get( app, app.get_dat );
				app.btl_menu_sel_chr |= ( 1 << b_idx );
			} else if( app.get_cmd == "EX" ) {	//CMD_EX	他命令コード追加　サブコード指定で
			} else if( app.get_cmd == "TK0US" ) {	//SK_SKL_USE_SELECT  使用させるスキルの指定
				app.toki_btl_skl_use_select[0] = (short)app.get_dat;
			} else if( app.get_cmd == "TK1US" ) {	//SK_SKL_USE_SELECT  使用させるスキルの指定
				app.toki_btl_skl_use_select[1] = (short)app.get_dat;
			}

			app.scr_msg_idx = app.str_num_idx;
		}

		int cnt;
		// scr_msg_idx now rests on the closing 0x5C. A following K skips both bytes; E parks the
		// position in scr_msg_idx_mem and sets scr_msg_idx to -1, which msg_jmp_chk restores
		// before a same-map jump.
		cnt = app.scr_data[app.scr_msg_idx + 1] & 0xFF;
		if( cnt == 0x4B )//K
		{
			app.scr_msg_idx+=2;
		}else if( cnt == 0x45 )//E
		{
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
		}
		if( app.scr_hensu[277] != 5 ) {
			app.name_win_cod = 999;
		}

		bup_set( app, 0, 3 );

		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Turns a pending choice result or jump request into a new script position, a teleport or a
	/// warp to another map, then clears the request.
	/// </summary>
	void msg_jmp_chk(GameLib app) {
		if (app.msg_if_jyoken != -1) {
			// Only results 0 and 1 that are below msg_if_jmp_cnt and have a positive label jump:
			// mode 3 when an address is stored for that result, else mode 1. Any result still
			// clears the choice state.
			if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < app.msg_if_jmp_cnt &&
				app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0) {
				if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0) {
					app.msg_jmp_flg = 3;
				} else {
					app.msg_jmp_flg = 1;
				}

				app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
			}

			app.msg_if_jyoken = -1;
			app.uin_cnt_max = app.uin_sindo = app.sel_idx = app.uin_cnt = 0;
		}

		if (app.msg_jmp_flg != 0) {

			//ジャンプラベル
			if (app.msg_jmp_flg != 3) {
				// Labels 10000 to 10169 also select event 0 to 169, so 10005 gives 5;
				// flg_eve_sys_set runs with the previous event number before it is replaced.
				int jx = app.msg_jmp_lavel - 10000;
				if (jx >= 0 && jx < 170) {
					flg_eve_sys_set(app, app.scr_hensu[275]);
					/* jx ... max=170 */
					app.map_msg_eve = app.scr_hensu[275] = (short)jx;
				}

				app.scr_hensu[293] = (short)app.msg_jmp_lavel;
			}

			// On the same map the script position moves. Mode 3 uses the label as the position
			// directly, mode 2 searches from scr_hensu[306], and other modes search forward from
			// the current position.
			if (app.msg_jmp_map == app.scr_hensu[299]) {	//cs_now_map

				if (app.scr_msg_idx == -1) {
					app.scr_msg_idx = app.scr_msg_idx_mem;
				}

				if (app.msg_jmp_flg == 3)		//case文の(.だけ)インデックス行き先書き換え
				{
					app.scr_msg_idx = app.msg_jmp_lavel;
				} else if (app.msg_jmp_flg == 2)		//エデンジャンプで戻る
				{
					app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[306], app.msg_jmp_lavel);	//cs_eden_idx
				} else {
					app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
				}

				// Tiles are scaled by 60, and x is set to -1 afterwards so the teleport happens
				// only once.
				if (app.msg_jmp_x >= 0) {
					chara_worp(app, (short) (app.msg_jmp_x * 60), (short) (app.msg_jmp_y * 60), (sbyte) app.msg_jmp_muki);
					app.msg_jmp_x = -1;
				}

				app.scr_hensu[293] = 9999;//cs_jmp_lab
			} else {
				// For another map, the target goes into the warp fields and scr_hensu[6] is set to
				// 6 instead of moving the script position.
				app.scr_hensu[6] = 6;// SYS_WORP_MAIN	SYS_PROGRAM_WORLD_MAP	実行マップ表示・進行
				app.worpPosX = app.msg_jmp_x * 60;
				app.worpPosY = app.msg_jmp_y * 60;
				app.worpMuki = (sbyte)app.msg_jmp_muki;
				app.worpMap = app.msg_jmp_map;
				app.worpFlg = 2;
				app.mes_worp_flg = 1;
			}

			app.msg_jmp_flg = 0;
			app.uin_cnt_max = app.uin_sindo = app.sel_idx = app.uin_cnt = 0;
		}
	}
	#endregion
}
