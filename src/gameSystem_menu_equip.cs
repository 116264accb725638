/*
 * Runs the equipment screen for the party. It handles input, drawing, stat preview and back-out.
 * menu_soubi_ctrl reads input each frame and moves a cursor over five slots (weapon, armor, three
 * rings) and two strongest-equipment buttons. From there it either opens the item list through
 * menu_soubi_sub_init or raises a YES/NO confirm. menu_soubi_draw renders the same state from the
 * shared fields: app.selEqu (0-6), app.selOptSta (0 while the character row has focus), the mnuFlg
 * bits 524288 and 131072, and app.selAsk. soubi_param_draw previews stat changes while an item
 * list is open. menu_soubi_ret backs out one level per call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public partial class gameSystem {

	private void menu_soubi_ctrl( GameLib app ) {
		int		go_flag, new_choice, idx;
		int		choice_show = 0;
		// Cursor moves for slots 0-6. Each row is indexed by the current app.selEqu, and its
		// columns are chosen by the held joyCnt bits 1, 8, 128 and 64 (idx 0-3 below). A value of
		// 7 leaves the slots and returns focus to the character row. For example, from slot 2
		// (first ring), bit 8 gives row 2 column 1, which is slot 3.
		int[][]	choice_tbl = new int[7][] {
			new int[4] {7,1,2,2},	// 上下左右の分岐
			new int[4] {0,5,3,3},
			new int[4] {7,3,0,0},
			new int[4] {2,4,1,1},
			new int[4] {3,7,6,5},
			new int[4] {1,7,4,6},	// tabやリングのカーソル位置
			new int[4] {1,7,5,4}
		};
		int		old_show_chr;

		// Kept so the move sound at the end of the character-row branch plays only when show_chr
		// actually changed this frame.
		old_show_chr = app.show_chr;
		// 655360 is 524288 | 131072, so this branch runs only while neither the
		// strongest-equipment confirm nor the ring-unlock confirm is up; otherwise the else branch
		// drives that dialog.
		if( ( app.mnuFlg & 655360 ) == 0 ) {
			if( app.dialogFlg == 0 ) {
				go_flag = 0;
				// Soft key and touch handling runs only when none of the joyCnt bits in 1225 are
				// held.
				if( ( app.joyCnt & 1225L ) == 0 ) {
					// These two soft keys open the confirm directly, for selEqu 5 (this character)
					// and 6 (whole party). This skips the select-then-confirm steps used for taps.
					if( IsButtonDownSoftKey( true, KEY_DIR_7 ) ) {
						snd_req_sub( app, KEY_DIR_10, 1 );
						app.selAsk = 1;
						app.selOdr = 0;
						app.selEqu = 5;
						app.mnuFlg |= 524288;
					} else if( IsButtonDownSoftKey( true, 109 ) ) {
						snd_req_sub( app, KEY_DIR_10, 1 );
						app.selAsk = 1;
						app.selOdr = 0;
						app.selEqu = 6;
						app.mnuFlg |= 524288;
					} else if( ( app.joyTrg & 2080768L ) != 0 ) {
						// For the strongest buttons (5 or 6), the first tap selects the button and
						// a second tap on the already selected button opens the confirm.
						new_choice = get_sc_key_idx( app.joyTrg & 2080768L );
						choice_show = 1;
						if( new_choice >= 5 ) {
							snd_req_sub( app, KEY_DIR_10, 1 );
							if( ( app.selEqu == new_choice ) && ( app.selOptSta != 0 ) ) {
								app.selAsk = 1;
								app.selOdr = 0;
								app.selEqu = new_choice;
								app.mnuFlg |= 524288;
							} else {
								app.selEqu = new_choice;
								app.selOptSta = 1;
							}
						} else {
							// For slots 0-4, both paths set go_flag to 1. Only a repeat tap on the
							// already selected slot clears choice_show, which lets the decide
							// branch below open the item list in this same frame.
							if( ( app.selEqu == new_choice ) && ( app.selOptSta != 0 ) ) {
								choice_show = 0;
								app.selOptSta = 1;
							} else {
								app.selEqu = new_choice;
								snd_req_sub( app, KEY_DIR_9, 1 );
								app.selOptSta = 1;
							}
							go_flag = 1;
						}
					} else if( ( app.joyTrg & 520093696L ) != 0 ) {
						// Character icon taps. Subtracting 10 turns the key index into a party
						// position. go_flag 2 lets the character-row branch below run this frame,
						// so its sound check fires even though selOptSta was just set to 1.
						new_choice = get_sc_key_idx( app.joyTrg & 520093696L ) - 10;
						if( app.show_chr != new_choice ) {
							app.show_chr = (sbyte)new_choice;
							go_flag = 2;
							app.selOptSta = 1;
						}
					}
				}
				// A nonzero choice_show means a tap already handled a slot this frame, so pad and
				// keyboard handling is skipped.
				if( choice_show == 0 ) {
					if( ( app.selOptSta == 0 ) || ( go_flag == 2 ) ) {
						if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) {	// 決定キー
							snd_req_sub( app, KEY_DIR_10, 1 );
							app.selOptSta = 1;
							app.selEqu = 0;
						} else if( ( app.joyTrg & 128L ) != 0 ) {
							// Wraps around the party. For example, show_chr 0 with player_max 3
							// becomes -1, then 2.
							if( --app.show_chr < 0 ) app.show_chr += app.player_max;
						} else if( ( app.joyTrg & 64L ) != 0 ) {
							if( ++app.show_chr >= app.player_max ) app.show_chr = 0;
						} else if( ( app.joyTrg & 1L ) != 0 ) {
							snd_req_sub( app, KEY_DIR_9, 1 );
							app.selOptSta = 1;
							app.selEqu = 5;
						} else if( ( app.joyTrg & 8L ) != 0 ) {
							snd_req_sub( app, KEY_DIR_9, 1 );
							app.selOptSta = 1;
							app.selEqu = 0;
						}
						if( old_show_chr != app.show_chr ) {
							snd_req_sub( app, KEY_DIR_9, 1 );
						}
					} else if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( go_flag == 1 ) ) {	// 決定キー
						// scr_hensu[269 + party position] gives the character number. sys_save[135
						// + character number] is that character's unlock flag for the third ring
						// slot. Unlocking needs at least 100 of the balance from kakin_dat_get,
						// the same amount later deducted.
						if( ( app.selEqu == 4 ) && ( app.sys_save[ 135 + app.scr_hensu[269 + app.show_chr] ] == 0 ) ) {	// プレイヤーキャラ３番目のリング枠だが未入手
							snd_req_sub( app, KEY_DIR_10, 1 );
							if( kakin_dat_get( app ) >= 100 ) {
								app.selAsk = 1;
								app.selOdr = 0;
								app.mnuFlg |= 131072;
							} else {
								app.dialogFlg = 2;
								if( japan ) {
									dialog( app, "所持しているジェムが足りません！" );
								} else {
									dialog( app, "Insufficient Gems!" );
								}
							}
						} else {
							// Slots 5 and 6 go to the confirm; slots 0-4 push the item list menu
							// for the selected slot.
							if( app.selEqu >= 5 ) {
								snd_req_sub( app, KEY_DIR_10, 1 );
								app.selAsk = 1;
								app.selOdr = 0;
								app.mnuFlg |= 524288;
							} else {
								snd_req_sub( app, KEY_DIR_10, 1 );
								menu_soubi_sub_init( app );
							}
						}
					} else {	// それ以外
						// Held directions move the cursor through choice_tbl, using the current
						// slot's row.
						idx = -1;
						if( ( app.joyCnt & 1L ) != 0 ) {
							idx = 0;
						} else if( ( app.joyCnt & 8L ) != 0 ) {
							idx = 1;
						} else if( ( app.joyCnt & 128L ) != 0 ) {
							idx = 2;
						} else if( ( app.joyCnt & 64L ) != 0 ) {
							idx = 3;
						}
						if( idx >= 0 ) {	// 十字キー入力あり
							new_choice = choice_tbl[app.selEqu][idx];
							// 7 returns focus to the character row by clearing selOptSta; any
							// other table value becomes the new slot.
							if( new_choice == 7 ) {	// カーソル位置固定
								snd_req_sub( app, KEY_DIR_9, 1 );
								app.selOptSta = 0;
							} else if( new_choice != -1 ) {
								app.selEqu = new_choice;
								snd_req_sub( app, KEY_DIR_9, 1 );
							}
						}
					}
				}
			}
		} else {	// 選択肢表示中
			// idx is reused here as a confirm-now flag set by taps.
			idx = 0;
			if( ( app.joyCnt & 1225L ) == 0 ) {
				if( app.selAsk == 1 ) {
					if( ( app.joyTrg & 6291456L ) != 0 ) {	// YES/NO選択肢
						// YES/NO taps map to selOdr 0 or 1. Tapping the option already highlighted
						// confirms. Tapping the other one only moves the highlight in button mode,
						// but confirms at once when touch_mode is nonzero.
						new_choice = get_sc_key_idx( app.joyTrg & 6291456L ) - 7;
						if( app.selOdr != new_choice ) {
							app.selOdr = new_choice;
							if( touch_mode == 0 ) {
								snd_req_sub( app, KEY_DIR_9, 1 );
							} else {
								idx = 1;
							}
						} else {
							idx = 1;
						}
					}
				} else {
					// During the completion notice, the full-screen key registered by
					// menu_soubi_draw dismisses it.
					if( ( app.joyTrg & _KEY_DIR_9 ) != 0 ) {
						idx = 1;
					}
				}
			}
			if( ( ( app.joyTrg & 1280L ) != 0 ) || ( idx != 0 ) ) {
				if( ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 ) || ( idx != 0 ) ) {	// 決定キー
					snd_req_sub( app, KEY_DIR_10, 1 );
					if( app.selAsk == 1 ) {	// 装備する？
						// selOdr 0 closes the dialog without change; only selOdr 1 applies the
						// action.
						if( app.selOdr == 0 ) {
							app.mnuFlg &= ~655360;
						} else {
							if( ( app.mnuFlg & 131072 ) != 0 ) {
								// The unlock flag is set before data_idx_save writes sys_save, so
								// the saved data already includes it. Only then are 100 deducted.
								app.sys_save[ 135 + app.scr_hensu[269 + app.show_chr] ] = 1;
								data_idx_save( app, app.sys_save, 0, 0, 320 );
								kakin_dat_add( app, -100, 1 );
							} else if( app.selEqu == 5 ) {	// 1キャラ
								idx = app.scr_hensu[269 + app.show_chr];
								saikyou_soubi_set( app, idx, 0 );
							} else {	// パーティー全員
								// Applies strongest equipment per party member, mapping each
								// position to its character number through scr_hensu[269 +
								// position].
								for( idx = 0; idx < player_num_get( app ); ++idx ) {
									int chr_idx = app.scr_hensu[269 + idx];
									saikyou_soubi_set( app, chr_idx, 0 );
								}
							}
							// The mnuFlg bits are left set so the draw code can pick the matching
							// completion message. They are cleared when the notice is dismissed.
							app.selAsk = 2;	// 完了通知に移行
						}
					} else if( app.selAsk == 2 ) {	// 完了通知表示中
						app.mnuFlg &= ~655360;
						app.selAsk = 0;
						app.selOdr = 0;
					}
				} else if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {	// キャンセルキー
					snd_req_sub( app, KEY_DIR_10, 1 );
					app.mnuFlg &= ~655360;
				}
				app.cptDrw |= 2;
			} else if( ( app.joyCnt & 192L ) != 0 ) {
				if( app.selAsk == 1 ) {	// YES/NO
					snd_req_sub( app, KEY_DIR_9, 1 );
					app.selOdr = ( app.selOdr + 1 ) & 1;
				}
			}
		}
	}

	/// <summary>
	/// Draws the equipment screen from the state menu_soubi_ctrl maintains. It also registers the
	/// touch keys that ctrl reads back next frame, skipping slot and button keys while a confirm or
	/// dialog is open.
	/// </summary>
	private void menu_soubi_draw( GameLib app ) {
		int		it_n, c, work, para;
		int		a, ptn, col_flg, key_w, key_h;

		// idx is the character number, not the party position. Every per-character array below is
		// indexed by it.
		int idx = app.scr_hensu[269 + app.show_chr];	// キャラ番号と合っていなければならない/* In english : must match character number */

		/* ====================内容====================== *//* In english : Content */
		window_draw( app, 6, 8, 948, 74, KEY_DIR_2, 0, 100 );
		// When the locked third ring slot is selected, the lower stats window is replaced by the
		// gem balance panel drawn further down.
		if( ( app.selEqu != 4 ) || ( app.sys_save[ 135 + idx ] != 0 ) ) {
			window_draw( app, 6, 88, 948, 110, KEY_DIR_2, 0, 100 );
		}

		// キャラクタアイコン
		for( c = 0; c < app.player_max; ++c ) {
			// Centers the icons 118 pixels apart around x 435. For example, player_max 3 gives x
			// 317, 435 and 553.
			it_n = 435 - ( app.player_max - 1 ) * 59 + c * 118;
			work = 0;
			if( ( c == app.show_chr ) && ( app.selOptSta == 0 ) && ( app.sys_save[KEY_DIR_17] != 0 ) ) work = 2;
			menu_bup_draw_sub( app, it_n, 560, app.scr_hensu[269 + c], 4, 0, work, 0, -1, 0, 0 );
			// Touch key ids start at KEY_DIR_10, matching the character-tap branch in
			// menu_soubi_ctrl.
			sys_key_req( KEY_DIR_10 + c, it_n, 560, 90, 66, 1, 2 );
			if( c == app.show_chr ) {
				window_draw( app, it_n, 560, 90, 66, SYS_KEY_BUTTON_ON, 11, 100 );
			}
		}

		// パラメータアイコンとリング
		for( c = 0; c < 5; ++c ) {
			// Weapon and armor sit in one column (x KEY_DIR_MAX, y 210 and 374). Rings sit at x
			// 500, y 240 + (c - 2) * 108, giving 240, 348 and 456.
			ptn = KEY_DIR_25;
			if( c == 0 ) {	// 武器
				it_n = KEY_DIR_MAX;
				para = 210;
				key_w = 400;
				key_h = 155;
				ptn = KEY_DIR_23;
			} else if( c == 1 ) {	// 防具
				it_n = KEY_DIR_MAX;
				para = 374;
				key_w = 400;
				key_h = 74;
			} else {	// リング
				it_n = 500;
				para = 240 + ( c - 2 ) * 108;
				key_w = 400;
				key_h = 74;
			}
			col_flg = 1;
			__setColor( app, 0xffffff );
			setShadowColor( app, 0x000000 );
			// Flag 16384 grays the focused slot's icon, but only when no confirm or dialog
			// overlays the screen; the text still turns yellow either way.
			if( ( c == app.selEqu ) && ( app.selOptSta != 0 ) ) {	// 選択されている
				if( ( ( app.mnuFlg & 655360 ) == 0 ) && ( app.dialogFlg == 0 ) ) {	// カーソルの色を変える(暗転中じゃない)
					col_flg |= 16384;
				}
				__setColor( app, 0xffff00 );
			}
			if( ( col_flg & 16384 ) == 0 ) {
				draw_ptn_sub2( app, ptn, it_n, para, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			} else {	// カーソルの色を変える(アイコングレー化)
				draw_ptn_sub2( app, ptn, it_n, para, 100, 100, 0, 100, icade_col_par_get( 0 ), 0, 0, 0, 0, 0, 0 );
			}
			if( ( c == 4 ) && ( app.sys_save[ 135 + idx ] == 0 ) ) {	// 3番目のリング未入手
				draw_ptn_sub2( app, 423, it_n + 73, para, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0 );
			}
			if( ( ( app.mnuFlg & 655360 ) == 0 ) && ( app.dialogFlg == 0 ) ) sys_key_req( 14 + c, it_n, para, key_w, key_h, 1, 2 );
			// soubi_idx_tbl[c] is the scr_hensu base of slot c. A negative item number means the
			// slot is empty. Items 100-179 are treated as weapons and 180-229 as armor.
			a = app.scr_hensu[soubi_idx_tbl[c] + idx];
			if( a >= 0 ) {// 何か装備していたら
				draw_ptn_sub2( app, get_item_icon( a ), it_n + KEY_DIR_SC_DN, para + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				if( ( a >= 100 ) && ( a < 180 ) ) {	// 武器
					wep_name_draw( app, 150 + idx, it_n + 60, para + KEY_DIR_12, 0, 8 );
					wep_option_draw( app, it_n + KEY_DIR_26, para + 60, app.scr_hensu[1694 + idx], 0 );
					if( japan ) {
						drawString_sub( app, "ＡＴＫ", it_n + 97, para + 125, 8 ); }
					else {
						drawString_sub( app, "ATK", it_n + 97, para + 125, 8 ); }
					// Weapon base attack comes from wep_str_tbl[a - 100]. get_equ_wep_atk with
					// mode 2 supplies a bonus, shown only when positive.
					draw_kazu_str_sub( app, wep_str_tbl[a - 100], 1, it_n + 292 - 80, para + 125, 1, 8, KEY_DIR_2, 0 );
					work = get_equ_wep_atk( app, idx, 2 );
					if( work > 0 ) {
						if( japan ) {
							drawString_sub( app, "＋", it_n + 292 - USER_KEY_BUTTON_MAX + 4, para + 125, 8 );
							draw_kazu_str_sub( app, work, 1, it_n + 292, para + 125, 1, 8, KEY_DIR_2, 0 );
						} else {
							drawString_sub( app, "+", it_n + 292 - USER_KEY_BUTTON_MAX + 4, para + 125, 8 );
							draw_kazu_str_sub( app, work, 1, it_n + 292, para + 125, 1, 8, KEY_DIR_2, 0 );
						}
					}
				} else if( ( a >= 180 ) && ( a < 230 ) ) {	// 防具
					if( japan ) {
						drawString_sub( app, item_nam_tbl[a], it_n + 60, para + 10, 8 );
						drawString_sub( app, "ＤＥＦ", it_n + 260, para + KEY_DIR_31, 8 );
						draw_kazu_str_sub( app, amr_def_tbl[a - 180], 1, it_n + 260 + 96, para + KEY_DIR_31, 1, 8, KEY_DIR_2, 0 ); } else {
						drawString_sub( app, e_item_nam_tbl[a], it_n + 60, para + 10, 8 );
						drawString_sub( app, "DEF", it_n + 260, para + KEY_DIR_31, 8 );
						draw_kazu_str_sub( app, amr_def_tbl[a - 180], 1, it_n + 260 + 96, para + KEY_DIR_31, 1, 8, KEY_DIR_2, 0 );
					}
				} else {	// リング以下
					if( japan ) {
						drawString_sub( app, item_nam_tbl[a], it_n + 60, para + KEY_DIR_11, 8 );
					} else {
						drawString_sub( app, e_item_nam_tbl[a], it_n + 60, para + KEY_DIR_11, 8 );
					}
				}
			} else {
				if( c == 0 ) {	// 武器未装備
					if( japan ) {
						// The empty weapon slot shows a per-character placeholder icon
						// (KEY_SENSOR_INIT + idx).
						draw_ptn_sub2( app, KEY_SENSOR_INIT + idx, it_n + KEY_DIR_SC_DN, para + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
						drawString_sub( app, "未装備", it_n + 60, para + KEY_DIR_12, 8 );
					} else {
						draw_ptn_sub2( app, KEY_SENSOR_INIT + idx, it_n + KEY_DIR_SC_DN, para + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
						drawString_sub( app, "Empty", it_n + 60, para + KEY_DIR_12, 8 );
					}
				} else if( c == 1 ) {	// 防具未装備
					if( japan ) {
						draw_ptn_sub2( app, 59, it_n + KEY_DIR_SC_DN, para + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
						drawString_sub( app, "未装備", it_n + 60, para + KEY_DIR_11, 8 );
					} else {
						draw_ptn_sub2( app, 59, it_n + KEY_DIR_SC_DN, para + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
						drawString_sub( app, "Empty", it_n + 60, para + KEY_DIR_11, 8 );
					}
				} else if( ( c == 4 ) && ( app.sys_save[ 135 + idx ] == 0 ) ) {	// 3番目のリング未入手
					if( japan ) {
						draw_ptn( app, 293, it_n + 11, para + KEY_DIR_9 );
						// The unlock price text uses the same 100 that menu_soubi_ctrl checks and
						// deducts.
						drawString_sub( app, get_str_large_num( app, 100, 1 ) + "でリング枠解放", it_n + KEY_DIR_26, para + KEY_DIR_12, 8 );
					} else {
						draw_ptn( app, 293, it_n + 11, para + KEY_DIR_9 );
						drawString_sub( app, get_str_large_num( app, 100, 1 ) + " to unlock.", it_n + KEY_DIR_26, para + KEY_DIR_12, 8 );
					}
				} else {	// リング未装備
					draw_ptn_sub2( app, 60, it_n + KEY_DIR_SC_DN, para + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
					if( japan ) {
						drawString_sub( app, "未装備", it_n + 60, para + KEY_DIR_11, 8 );
					} else {
						drawString_sub( app, "Empty", it_n + 60, para + KEY_DIR_11, 8 );
					}
				}
			}
		}

		// The two strongest-equipment buttons, 208 pixels apart at y 459. Button c corresponds to
		// selEqu c + 5.
		for( c = 0; c < 2; ++c ) {
			if( c == 0 ) {
				ptn = KEY_DIR_26;
			} else {
				ptn = KEY_DIR_27;
			}
			col_flg = KEY_DIR_2;
			__setColor( app, 0xffffff );
			setShadowColor( app, 0x000000 );
			if( ( c + 5 == app.selEqu ) && ( app.selOptSta != 0 ) ) {	// 選択されている
				if( ( ( app.mnuFlg & 655360 ) == 0 ) && ( app.dialogFlg == 0 ) ) {	// カーソルの色を変える(暗転中じゃない)
					col_flg |= 16384;
				}
				__setColor( app, 0xffff00 );
			}
			if( ( col_flg & 16384 ) == 0 ) {
				draw_ptn_sub2( app, ptn, KEY_DIR_MAX + c * 208, 459, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			} else {	// カーソルの色を変える(アイコングレー化)
				draw_ptn_sub2( app, ptn, KEY_DIR_MAX + c * 208, 459, 100, 100, 0, 100, icade_col_par_get( 0 ), 0, 0, 0, 0, 0, 0 );
			}
			if( ( ( app.mnuFlg & 655360 ) == 0 ) && ( app.dialogFlg == 0 ) ) sys_key_req( KEY_DIR_5 + c, KEY_DIR_MAX + c * 208, 459, 190, 82, 1, 2 );
			if( japan ) {
				if( c == 0 ) {
					drawString_sub( app, get_chr_name( app, app.scr_hensu[269 + app.show_chr] ), 151 + c * 208, 472, 9 );
				} else {
					drawString_sub( app, "全員", 151 + c * 208, 472, 9 );
				}
				drawString_sub( app, "最強装備", 151 + c * 208, 508, 9 );
			} else {
				if( c == 0 ) {
					drawString_sub( app, get_chr_name( app, app.scr_hensu[269 + app.show_chr] ), 151 + c * 208, 472, 9 );
				} else {
					drawString_sub( app, "Party", 151 + c * 208, 472, 9 );
				}
				drawString_sub( app, "Strongest", 151 + c * 208, 508, 9 );
			}
		}

		// Describes the selected slot 0-4. Each item has two description lines at (a << 1) and (a
		// << 1) + 1; for example, item 120 uses entries 240 and 241. Items 375 and above get no
		// description.
		if( ( app.selEqu < 5 ) && ( app.selOptSta != 0 ) ) {	// 表示中
			a = app.scr_hensu[soubi_idx_tbl[app.selEqu] + idx];

			// セリフ
			__setColor( app, 0xffffff );
			setShadowColor( app, 0x000000 );
			if( a >= 0 ) {	// アイテム
				if( a < 375 ) {
					for( c = 0; c < 2; ++c ) {
						if( japan ) {
							drawString_sub( app, get_quest_setumei_chg( app, item_setumei_tbl[(a << 1) + c] ), 480, KEY_DIR_2 + c * KEY_DIR_16, 9 );
						} else {
							drawString_sub( app, get_quest_setumei_chg( app, e_item_setumei_tbl[(a << 1) + c] ), 480, KEY_DIR_2 + c * KEY_DIR_16, 9 );
						}
					}
				}
			} else {	// 未装備系
				if( japan ) {
					if( ( app.selEqu == 4 ) && ( app.sys_save[ 135 + idx ] == 0 ) ) {	// 3番目のリング未入手
						// This text states that an unlock is shared by all save files, which
						// matches the flag being kept in sys_save.
						drawString_sub( app, app.ply_name_tbl[idx] + "の３つ目のリング枠を解放できます。", 480, KEY_DIR_2, 9 );
						drawString_sub( app, "※１度解放すると他のセーブデータでも解放状態となります。", 480, KEY_DIR_MENU, 9 );
					} else {
						drawString_sub( app, "何も装備されていません。", 480, KEY_DIR_2, 9 );
					}
				} else {
					if( ( app.selEqu == 4 ) && ( app.sys_save[ 135 + idx ] == 0 ) ) {	// 3番目のリング未入手
						drawString_sub( app, app.ply_name_tbl[idx] + "'s third ring slot can be unlocked.", 480, KEY_DIR_2, 9 );
						drawString_sub( app, "※Once unlocked, it will be shared across all save files.", 480, KEY_DIR_MENU, 9 );
					} else {
						drawString_sub( app, "Empty", 480, KEY_DIR_2, 9 );
					}
				}
			}
		}

		if( ( app.selEqu != 4 ) || ( app.sys_save[ 135 + idx ] != 0 ) ) {
			soubi_param_draw( app, 6, 88, idx );
		} else {	// 3番目のリング未入手
			window_draw( app, 758, 88, 194, KEY_DIR_ALL, KEY_DIR_2, 0, 100 );
			draw_ptn( app, 293, 796, 100 );
			__setColor( app, 0xffffff );
			draw_kazu_str_sub( app, kakin_dat_get( app ), 1, 901, 104, 1, 8, KEY_DIR_5, 0 );
		}

		// 「装備しますか？」
		if( ( app.mnuFlg & 655360 ) != 0 ) {
			// Dims the whole 960x640 screen with a semi-transparent black fill under the confirm
			// window.
			fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
			if( app.selAsk == 1 ) {
				if( japan ) {
					// The prompt is chosen in the same order as the confirm handler: ring unlock
					// bit first, then selEqu 5, then the party.
					if( ( app.mnuFlg & 131072 ) != 0 ) {	// なかよしここチャリング枠解放用
						sel_window_draw( app, 8, 205, menu_sel_str_tbl[KEY_SENSOR_INIT], menu_sel_ans_str_tbl[KEY_SENSOR_INIT], 2, app.selOdr, KEY_DIR_7, 0 );
					} else if( app.selEqu == 5 ) {	// やはり装備
						sel_window_draw( app, 8, 205, menu_sel_str_tbl[KEY_DIR_SC_DN], menu_sel_ans_str_tbl[KEY_DIR_SC_DN], 2, app.selOdr, KEY_DIR_7, 0 );
					} else {	// パーティ全員最強装備
						sel_window_draw( app, 8, 205, menu_sel_str_tbl[14], menu_sel_ans_str_tbl[14], 2, app.selOdr, KEY_DIR_7, 0 );
					}
				} else {
					if( ( app.mnuFlg & 131072 ) != 0 ) {	// なかよしここチャリング枠解放用
						sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[KEY_SENSOR_INIT], e_menu_sel_ans_str_tbl[KEY_SENSOR_INIT], 2, app.selOdr, KEY_DIR_7, 0 );
					} else if( app.selEqu == 5 ) {	// やはり装備
						sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_SC_DN], e_menu_sel_ans_str_tbl[KEY_DIR_SC_DN], 2, app.selOdr, KEY_DIR_7, 0 );
					} else {	// パーティ全員最強装備
						sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[14], e_menu_sel_ans_str_tbl[14], 2, app.selOdr, KEY_DIR_7, 0 );
					}
				}
			} else if( app.selAsk == 2 ) {	// 完了表示中
				window_draw( app, 8, 205, 944, 230, 1, 2, 100 );
				__setColor( app, 0xffffff );
				setShadowColor( app, 0x000000 );
				if( japan ) {
					if( ( app.mnuFlg & 131072 ) != 0 ) {	// なかよしここチャリング枠解放用
						drawString_sub( app, "リング枠を解放しました。", 480, 307, 9 );
					} else if( app.selEqu == 5 ) {	// 自分に最強装備
						drawString_sub( app, "装備を最強にしました。", 480, 307, 9 );
					} else {	// 全員に最強装備
						drawString_sub( app, "全員の装備を最強にしました。", 480, 307, 9 );
					}
				} else {
					if( ( app.mnuFlg & 131072 ) != 0 ) {	// なかよしここチャリング枠解放用
						drawString_sub( app, "Unlocked ring!", 480, 307, 9 );
					} else if( app.selEqu == 5 ) {	// 自分に最強装備
						drawString_sub( app, "Equipped strongest equipment!", 480, 307, 9 );
					} else {	// 全員に最強装備
						drawString_sub( app, "The party's strongest equipment was equipped!", 480, 307, 9 );
					}
				}
				// Bobbing arrow. sysTim / 4 % 5 offsets y by 0-4, changing every four ticks.
				draw_ptn( app, 225, 902, 355 + ( ( app.sysTim / 4 ) % 5 ) );
				// Full-screen key that menu_soubi_ctrl reads through _KEY_DIR_9 to dismiss the
				// completion notice.
				sys_key_req( KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
			}

			// Sets in clrDrw the same bit that is active in mnuFlg.
			if( ( app.mnuFlg & 131072 ) != 0 ) {
				app.clrDrw |= 131072;
			} else {
				app.clrDrw |= 524288;
			}
		}
	}

	/// <summary>
	/// Draws HP, STR, VIT, INT, SPD, ATK, DEF and element levels for character number chr. While
	/// the item list is open, it temporarily equips the hovered item and redraws changed values
	/// with a + or - sign. It then re-equips the previous item.
	/// </summary>
	private void soubi_param_draw( GameLib app, int x, int y, int chr ) {
		int		c, a, work, para = 0;
		int		st;
		// For stats 1-4, each row lists three scr_hensu bases that are summed per character. Row 0
		// is never read because HP comes from chr_para_get.
		int[][] work_tbl = new int[5][] {
			new int[1] {402},
			new int[3] {474,562,936},
			new int[3] {490,570,944},
			new int[3] {498,586,960},
			new int[3] {506,578,952}
		};
		string[]	para_str_tbl = new string[5] { "ＨＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
		string[]	e_para_str_tbl = new string[5] { "HP", "STR", "VIT", "INT", "SPD" };
		// Holds the pre-preview values in slots 0-4 (stats), 6 (ATK) and 7 (DEF) for comparison
		// after the trial equip.
		int[] old_para = new int[8];

		__setColor( app, 0xffffff );
		setShadowColor( app, 0x000000 );
		for( c = 0; c < 5; ++c ) {
			if( japan ) {
				// c % 3 picks one of three columns 300 pixels apart, and c / 3 the row, so HP, STR
				// and VIT share the top row.
				drawString_sub( app, para_str_tbl[c], x + 79 + (c%3) * 300, y + 8 + (c/3) * KEY_DIR_19, 9, KEY_DIR_6 );
			} else {
				drawString_sub( app, e_para_str_tbl[c], x + 79 + (c%3) * 300, y + 8 + (c/3) * KEY_DIR_19, 9, KEY_DIR_6 );
			}
			if( c == 0 ) {
				a = chr_para_get( app, chr, 8 );
			} else {
				a = app.scr_hensu[work_tbl[c][0] + chr] + app.scr_hensu[work_tbl[c][1] + chr] + app.scr_hensu[work_tbl[c][2] + chr];
				// Clamps the summed stat to 9999 so it fits the number field.
				if( a > 9999 ) a = 9999;
			}
			old_para[c] = a;
			draw_kazu_str_sub( app, a, 1, ( x + 298 - 4 - 112 ) + ( c % 3 ) * 300, y + 8 + (c/3) * KEY_DIR_19, 1, 8, KEY_DIR_2, 0 );
		}
		if( japan ) {
			drawString_sub( app, "ＡＴＫ", x + 79, y + 80, 9, KEY_DIR_6 );
		} else {
			drawString_sub( app, "ATK", x + 79, y + 80, 9, KEY_DIR_6 );
		}
		a = get_equ_wep_atk( app, chr, 0 );
		old_para[6] = a;
		draw_kazu_str_sub( app, a, 1, x + 298 - 4 - 112, y + 80, 1, 8, KEY_DIR_2, 0 );
		if( japan ) {
			drawString_sub( app, "ＤＥＦ", x + 79 + 300, y + 80, 9, KEY_DIR_6 );
		} else {
			drawString_sub( app, "DEF", x + 79 + 300, y + 80, 9, KEY_DIR_6 );
		}
		a = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
        // DEF adds four scr_hensu terms. It also adds the armor table value when the item at 522 +
        // chr is 180 or more, which keeps amr_def_tbl indexed from 0.
        if (app.scr_hensu[522 + chr] >= 180) a += (int)amr_def_tbl[app.scr_hensu[522 + chr] - 180];
		old_para[7] = a;
		draw_kazu_str_sub( app, a, 1, x + 298 - 4 - 112 + 300, y + 80, 1, 8, KEY_DIR_2, 0 );
		for( c = 0; c < 3; ++c ) {
            st = c * 68;
            if (japan)
			    draw_ptn_sub(app, gameSystem.job_icon_tbl[c], (x + 114) + 600 + st - 62, y + 3 + 32 * 2, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
            else
                draw_ptn_sub(app, gameSystem.job_icon_tbl[c], (x + 114) + 600 + st - 62, 1 + y + 3 + 32 * 2, KEY_DIR_SHARP, KEY_DIR_SHARP, 0);
            // Stored levels are shown plus one.
            draw_kazu_str_sub(app, app.scr_hensu[zoku_lv_idx[c] + chr] + 1, 1, (x + 158) + 600 + st - 62, y + 3 + 5 + 32 * 2, 1, 8, KEY_DIR_2, 0);

		}

		// The preview runs only with a non-empty list that is open and a horizontal menu offset of
		// 0.
		if( ( app.have_item_list_max > 0 ) && ( app.show_equ_sel != 0 ) && ( app.menu_pos_add_x == 0 ) ) {	// 装備アイコンカーソル動作中でないこと
			// The current item is saved before the trial equip so it can be restored at the end.
			work = app.scr_hensu[soubi_idx_tbl[app.selEqu] + chr];
			a = app.have_item_list[app.itemIdx];
			// For weapons, the list entry's scr_hensu value packs the weapon in its low byte (plus
			// 100 gives the item number) and an option in its high byte. 9999 passes through
			// unchanged, the same value used below to equip nothing.
			if( app.selEqu == 0 ) {	// 武器のみオプション考慮
				para = app.scr_hensu[1694 + chr];
				if( a != 9999 ) {
					a = (short)app.scr_hensu[1700 + app.have_item_list[app.itemIdx]];
					a = ( (short)( ( app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 ) & 0xff ) << KEY_DIR_2 ) | ( (ushort)(a&0xff) + 100 );
				}
			}
			// Trial-equips the hovered item through item_soubi_sub with the same arguments as the
			// restore call below, so the stat reads that follow reflect it.
			item_soubi_sub( app, app.selEqu, a, app.scr_hensu[269 + app.show_chr], -1, 1, 1 );
			for( c = 0; c < 5; ++c ) {
				if( c == 0 ) {
					a = chr_para_get( app, chr, 8 );
				} else {
					a = app.scr_hensu[work_tbl[c][0] + chr] + app.scr_hensu[work_tbl[c][1] + chr] + app.scr_hensu[work_tbl[c][2] + chr];
					if( a > 9999 ) a = 9999;
				}
				// Only changed stats are redrawn: cyan + for a rise, red - for a drop.
				// para_num_str_draw receives both the new and old values.
				if( (a - old_para[c] ) != 0 ) {
					if( japan ) {
						if ((a - old_para[c]) > 0)
						{
							__setColor(app, 0xffff);
							drawString_sub(app, "＋", x + 298 - KEY_DIR_SC_UP - 80 + (c % 3) * 300, y + 8 + (c / 3) * KEY_DIR_19, 8);
						}
						else
						{
							__setColor(app, 0xff0000);
							drawString_sub(app, "－", x + 298 - KEY_DIR_SC_UP - 80 + (c % 3) * 300, y + 8 + (c / 3) * KEY_DIR_19, 8);
						}

					} else {
						if ((a - old_para[c]) > 0)
						{
							__setColor(app, 0xffff);
							drawString_sub(app, "+", x + 298 - KEY_DIR_SC_UP - 80 + (c % 3) * 300, y + 8 + (c / 3) * KEY_DIR_19, 8);
						}
						else
						{
							__setColor(app, 0xff0000);
							drawString_sub(app, "-", x + 298 - KEY_DIR_SC_UP - 80 + (c % 3) * 300, y + 8 + (c / 3) * KEY_DIR_19, 8);
						}
					}
					para_num_str_draw( app, a, old_para[c], x + 298 - 8 + (c % 3) * 300, y + 8 + (c / 3) * KEY_DIR_19, 1, 8, KEY_DIR_2 );
				}
			}
			a = get_equ_wep_atk( app, chr, 0 );
			if( ( a - old_para[6] ) != 0 ) {
				if( japan ) {
					if ((a - old_para[6]) > 0)
					{
						__setColor(app, 0xffff);
						drawString_sub(app, "＋", x + 298 - KEY_DIR_SC_UP - 80, y + 80, 8);
					}
					else
					{
						__setColor(app, 0xff0000);
						drawString_sub(app, "－", x + 298 - KEY_DIR_SC_UP - 80, y + 80, 8);
					}
				} else {
					if ((a - old_para[6]) > 0)
					{
						__setColor(app, 0xffff);
						drawString_sub(app, "+", x + 298 - KEY_DIR_SC_UP - 80, y + 80, 8);
					}
					else
					{
						__setColor(app, 0xff0000);
						drawString_sub(app, "-", x + 298 - KEY_DIR_SC_UP - 80, y + 80, 8);
					}
				}
				para_num_str_draw( app, a, old_para[6], x + 298 - 8, y + 80, 1, 8, KEY_DIR_2 );
			}
			a = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
            if (app.scr_hensu[522 + chr] >= 180) a += (int)amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			if( ( a - old_para[7] ) != 0 ) {
				if( japan ) {
					if ((a - old_para[7]) > 0)
					{
						__setColor(app, 0xffff);
						drawString_sub(app, "＋", x + 298 - KEY_DIR_SC_UP - 80 + 300, y + 80, 8);
					}
					else
					{
						__setColor(app, 0xff0000);
						drawString_sub(app, "－", x + 298 - KEY_DIR_SC_UP - 80 + 300, y + 80, 8);
					}
				} else {
					if ((a - old_para[7]) > 0)
					{
						__setColor(app, 0xffff);
						drawString_sub(app, "+", x + 298 - KEY_DIR_SC_UP - 80 + 300, y + 80, 8);
					}
					else
					{
						__setColor(app, 0xff0000);
						drawString_sub(app, "-", x + 298 - KEY_DIR_SC_UP - 80 + 300, y + 80, 8);
					}

				}
				para_num_str_draw( app, a, old_para[7], x + 298 - 8 + 300, y + 80, 1, 8, KEY_DIR_2 );
			}
			// Restores the original item, with the saved option re-packed for weapons, or 9999
			// when the slot was empty. Without this the previewed item would stay equipped after
			// the frame.
			if( work >= 0 ) {
				if( app.selEqu == 0 ) {
					work = ( ( para & 0xff ) << KEY_DIR_2 ) | ( work & 0xffff );
				}
				item_soubi_sub( app, app.selEqu, work, app.scr_hensu[269 + app.show_chr], -1, 1, 1 );
			} else {
				item_soubi_sub( app, app.selEqu, 9999, app.scr_hensu[269 + app.show_chr], -1, 1, 1 );
			}
		}
	}

	/// <summary>
	/// Back or cancel unwinds one level per call: close the confirm, close the item list, drop slot
	/// focus, and finally leave the menu.
	/// </summary>
	private void menu_soubi_ret( GameLib app ) {
		if( ( app.mnuFlg & 655360 ) != 0 ) {	// 選択肢表示中
			app.mnuFlg &= ~655360;
		} else if( app.show_equ_sel != 0 ) {	// 装備リスト表示中
			app.show_equ_sel = 0;
			// Reseats the list cursor on the slot that was open.
			sel_ctrl_init( app, 0, app.selEqu, 6 );
		} else {	// 装備している画面に戻る
			// A tap-driven return skips the slot-focus step and exits the menu directly.
			if( ( app.selOptSta != 0 ) && ( !isTapReturn() ) ) {
				app.selOptSta = 0;
				return;
			}
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			image_delete( app, 4 );	// アイテム画像削除/* In english : item image delete */
			app.sub_cock_draw_cancel_flg = 0;
			app.show_chr_sel = 0;
			sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
			// The menu is removed only after the cursor and sub-state resets above.
			otomon_hp_mp_max_reset( app, -1 );
			kill_menu();
		}
	}

	/// <summary>
	/// Sets up and pushes the item list for slot selEqu of the shown character. show_equ_sel 1 is
	/// what soubi_param_draw and menu_soubi_ret check to detect the open list. The list is built
	/// before the control, draw and return handlers are pushed with add_menu.
	/// </summary>
	private void menu_soubi_sub_init( GameLib app ) {
		app.joy_wait = 5;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.show_equ_sel = 1;
		soubi_list_set( app, app.scr_hensu[269 + app.show_chr], app.selEqu );
        menu_flick_init(app);
        page_window_touch_init(app);
        add_menu(new Delegate(menu_soubi_sub_ctrl), new Delegate(menu_soubi_sub_draw), new Delegate(menu_soubi_sub_ret));
	}
}
