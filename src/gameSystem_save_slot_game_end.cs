/*
 * Implements part of the game's frame logic: drawing one save/load slot, rebuilding script state
 * for a cleared game, acting on an end-of-scene request code in scr_hensu[6], driving shop-style
 * sub-screens from scr_hensu[276]/[277], key auto-repeat, a loading gauge, integer angle and
 * distance helpers, list-cursor movement, and record and resource reads and writes. Nearly every
 * method reads and writes shared fields on the GameLib passed in, so state one sets (selection
 * counters, soft-key codes, gamPha) is consumed by others on later frames. msg_game_ctrl is a
 * two-stage state machine: a start code runs one-off setup and falls straight into the per-frame
 * handler. Short arrays are saved through any_buff or sys_save as byte pairs, low byte first,
 * before reaching setRecord.
 */
using UnityEngine;
using System;

public partial class gameSystem {
		/// <summary>
		/// Draws slot idx at (x, y), with sel the highlighted slot. The action button and party
		/// icons are drawn only while the menu is at rest (menu_pos_add_x and menu_pos_spd_x both
		/// zero). sav_tmp_dat[idx] holds the slot summary: [0] nonzero marks a used slot, [1] map
		/// name index, [2]/[3] play time, [4] quest id, [6]/[7] money halves, [113..118] party
		/// entries, [121] difficulty choice.
		/// </summary>
		void		save_item_draw( GameLib app, int idx, int x, int y, int sel ) {
			int		i,j;
			int		j_y = 0;
			int		win_x,win_y,win_w,win_h;
			int		win_alpha;
			int		attr;
			int		opt_idx = 0;
			int		quest_no;
			string	str;
			Pos2Int	pos;
			const int _NAME_POS_X = 0;
			const int _CUR_MSG_POS_X = 1;
			const int _PLAY_T_POS_X = 2;
			const int _SAVE_BTN_POS_X = 3;
			const int _TIME_POS_X = 4;
			const int _YEN_KAZU_POS_X = 5;
			const int _MTP_PARA_MAX = 6;
			// Offsets added to every label position below; they keep their freshly constructed
			// values unless the shop variant overwrites them from MENU_TIME_PAGE_PARA_DATA.
			Pos2Int[] MenuTimePage_ParamData = new Pos2Int[_MTP_PARA_MAX];
			for ( i=0; i<_MTP_PARA_MAX; ++i ) {
				MenuTimePage_ParamData[i] = new Pos2Int();
			}
			Pos2Int[] MENU_TIME_PAGE_PARA_DATA = new Pos2Int[_MTP_PARA_MAX] {
				new Pos2Int( -250, 0  ),		///< _NAME_POS_X
				new Pos2Int( -250, -10 ),		///< _CUR_MSG_POS_X
				new Pos2Int( -250, -20 ),		///< _PLAY_T_POS_X
				new Pos2Int( -250, -20 ),		///< _SAVE_BTN_POS_X
				new Pos2Int( 0, 60 ),			///< _TIME_POS_X
				new Pos2Int( -444, USER_KEY_BUTTON_MAX ),		///< _YEN_KAZU_POS_X
			};
			if ( isKakinShop( app ) ) {																///< 課金チャレンジボタンのとき
				getPosision( ref MenuTimePage_ParamData, MENU_TIME_PAGE_PARA_DATA );			///< 座標再設定
			}
			// Button colouring: gray at alpha KEY_DIR_ANA_ALL when selSys is nonzero and the slot
			// is empty, otherwise white at alpha 100, turning yellow when sys_save[KEY_DIR_17] is
			// set; in menu phases KEY_DIR_11 or KEY_DIR_7 that case also ORs 0x4000 into the flags
			// passed to window_draw.
			if ( app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 ) {
				i = 1;
				__setColor( app, 0x949494 );
				setShadowColor( app, 0 );
				win_alpha = KEY_DIR_ANA_ALL;
				if ( app.selSys == 0 || app.sav_tmp_dat[sel][0] != 0 ) {
					__setColor( app, 0xFFFFFF );
					win_alpha = 100;
					if ( app.sys_save[KEY_DIR_17] != 0 ) {
						if ( app.sys_menu_pha == KEY_DIR_11 || app.sys_menu_pha == KEY_DIR_7 ) {
							i |= 0x4000;
						}
						__setColor( app, 0xFFFF00 );
					}
				}
				pos = MenuTimePage_ParamData[_SAVE_BTN_POS_X];
				win_x = 326 + pos.x;
				win_y = y + 354 + pos.y;
				win_w = 310;
				win_h = 70;
				// The button's touch area is registered only in these phase combinations and only
				// while genCnt is zero; otherwise the button is drawn but sys_key_req is not
				// called.
				if ( (app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) && app.sys_menu_pha == KEY_DIR_7 || ( (app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) && app.sys_menu_pha == KEY_DIR_11 || app.gamPha == KEY_DIR_2) ) {
					if ( app.genCnt == 0 ) {
						sys_key_req( KEY_DIR_4, win_x, win_y, win_w, win_h, 1, 2 );
					}
				}
				window_draw( app, win_x, win_y, win_w, win_h, i, 1, win_alpha );
				// Label priority: selSys 1 shows the load text, then the shop variant's table
				// entry, then the plain save text.
				if ( app.selSys == 1 ) {
					if ( japan ) {
						str = "ロードをする";
					} else {
						str = "Load";
					}
				} else if ( isKakinShop( app ) ) {
					if ( japan ) {
						str = menu_sel_ans_str_tbl[USER_KEY_BUTTON_MAX][1];
					} else {
						str = e_menu_sel_ans_str_tbl[USER_KEY_BUTTON_MAX][1];
					}
				} else {
					if ( japan ) {
						str = "セーブをする";
					} else {
						str = "Save" ;
					}
				}
				drawString_sub( app, str, win_x + win_w/2, win_y + (win_h - font_size)/2, 9 );
			}
			__setColor( app, 0xFFFFFF );
			setShadowColor( app, 0 );
			attr = 8;
			// Party icons appear only for the highlighted, used slot.
			if ( app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0 && idx == sel ) {
				if ( app.sav_tmp_dat[sel][0] != 0 ) {
					int p_max;
					int tw_a;
					int tw_b;
					int tw_c;
					int tw_d;
					int col = 1677696;
					// With col fixed, col2 evaluates to (167769600 + 58982) / 65535 = 2560 in
					// integer division.
					int col2 = (( col * 100 ) + 58982) / 65535;
					p_max = 0;
					// p_max counts occupied entries among the first three party fields (113..115)
					// and sets the row width; jp_max counts over all six (113..118) and, above
					// three, adds the arrow marks.
					for ( i=0; i<3; ++i ) {
						if ( app.sav_tmp_dat[idx][113+i] != -1 ) {
							++p_max;
						}
					}
					int jp_max = 0;
					for ( i=0; i<6; ++i ) {
						if ( app.sav_tmp_dat[idx][113+i] != -1 ) {
							++jp_max;
						}
					}
					for ( i=0; i<6; ++i ) {
						j = app.sav_tmp_dat[idx][113+i];
						if( j >= 0 ) {
							// tw_a centres a row of p_max icons: for p_max 3 it is 480 - 384 - 2 =
							// 94, and with 258 per column the icons land at x 94, 352 and 610. The
							// column comes from sav_tairetu_idx_get modulo p_max, not from the
							// loop index.
							tw_a = 480 - p_max*128 - (p_max-1);
							tw_b = sav_tairetu_idx_get( app, j, idx );
							tw_c = tw_a + (tw_b%p_max*258);
							tw_d = 540 + j_y;
							// Only the first p_max loop positions get the backing pattern 127 and
							// the arrows; later non-negative entries are still passed to
							// ply_stat_one_draw at their computed spot.
							if ( i < p_max ) {
								draw_ptn_sub2( app, 127, tw_c, tw_d, col2, 127, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
								if ( jp_max > 3 ) {
									draw_ptn_sub( app, 322, tw_c + 96, tw_d, 100, 100, 0 );			///< 矢印UI
									draw_ptn_sub( app, 323, tw_c, tw_d + KEY_DIR_MOVE, 100, 100, 0 );			///< 矢印UI
								}
							}
							// save_item_chr_idx is set to the party position just before each
							// ply_stat_one_draw call.
							app.save_item_chr_idx = (short)i;
							ply_stat_one_draw( app, tw_c, tw_d, j, 10, 0 );
						}
					}
				}
			}
			__setColor( app, 0xFFB000 );
			setShadowColor( app, 0 );
			pos = MenuTimePage_ParamData[_NAME_POS_X];
			// The heading, story caption and playtime caption are drawn for every slot, used or
			// empty.
			drawString_sub( app, app.menu_one_page_data[idx], x+pos.x, y+pos.y+USER_KEY_BUTTON_MAX, 9 );
			pos = MenuTimePage_ParamData[_CUR_MSG_POS_X];
			if ( japan ) {
				drawString_sub( app, "進行中のＳＴＯＲＹ", x+pos.x, y+pos.y+150, 9 );
			} else {
				drawString_sub( app, "Current:", x+pos.x, y+pos.y+150, 9 );
			}
			pos = MenuTimePage_ParamData[_PLAY_T_POS_X];
			if ( japan ) {
				drawString_sub( app, "プレイ時間", x+pos.x, y+pos.y+278, 9 );
			} else {
				drawString_sub( app, "Playtime:", x+pos.x, y+pos.y+278, 9 );
			}
			__setColor( app, 0xFFFFFF );
			setShadowColor( app, 0 );
			if ( app.sav_tmp_dat[idx][0] != 0 ) {
				pos = MenuTimePage_ParamData[_NAME_POS_X];
				if ( japan ) {
					drawString_sub( app, map_str[app.sav_tmp_dat[idx][1]], x+pos.x, y+pos.y+98, attr | 1 );
				} else {
					drawString_sub( app, e_map_str[app.sav_tmp_dat[idx][1]], x+pos.x, y+pos.y+98, attr | 1 );
				}
				pos = MenuTimePage_ParamData[_YEN_KAZU_POS_X];
				draw_ptn( app, 292, x+pos.x+364-KEY_DIR_9+96-180, y+pos.y+356-7 );
				__setColor( app, 0xFFFFFF );
				// Money is rebuilt from two halves each masked to 16 bits: [7] shifted left by
				// KEY_DIR_2 and ORed with [6].
				draw_kazu_str_sub( app,
					(app.sav_tmp_dat[idx][7] & 0xffff) << KEY_DIR_2 | (app.sav_tmp_dat[idx][6] & 0xffff),
					1, x+pos.x+364-KEY_DIR_9+96, y+pos.y+356, 1, 8, KEY_DIR_5, 0 );
				pos = MenuTimePage_ParamData[_CUR_MSG_POS_X];
				__setColor( app, 0xFFFFFF );
				if ( app.sav_tmp_dat[idx][4] >= 0 ) {
					// The shown number is the quest's position in quest_narabi_tbl plus one; an id
					// absent from that table makes IndexOf return -1 and so shows 0. A negative
					// quest id skips both number and name.
					quest_no = Array.IndexOf( quest_narabi_tbl, (short)app.sav_tmp_dat[idx][4] );							///< ナンバリング
					if ( japan ) {
						drawString_sub( app, "ＮＯ．"+get_str_large_num( app, quest_no+1, 1 ), x+pos.x, y+pos.y+184, 9 );
						drawString_sub( app, get_sav_pname_chg( app, quest_name_tbl[app.sav_tmp_dat[idx][4]], idx ), x+pos.x, y+pos.y+218, 9 );
					}else{
						drawString_sub( app, "No. "+get_str_large_num( app, quest_no+1, 1 ), x+pos.x, y+pos.y+184, 9 );
						drawString_sub( app, get_sav_pname_chg( app, e_quest_name_tbl[app.sav_tmp_dat[idx][4]], idx), x+pos.x, y+pos.y+218, 9 );
					}
				}
				pos = MenuTimePage_ParamData[_PLAY_T_POS_X];
				// Play time passes [2] as the first field and splits [3] into its high byte and
				// low byte for the other two.
				time_draw( app, x+pos.x+66, y+pos.y+302, 1, app.sav_tmp_dat[idx][2], app.sav_tmp_dat[idx][3]>>8&0xff, app.sav_tmp_dat[idx][3]&0xff );
				pos = MenuTimePage_ParamData[_CUR_MSG_POS_X];
				__setColor( app, 0xFFB000 );
				// Bits 1-2 of the used flag pick the marker: value 1 or 3 draws a diamond, 2 a
				// square, 0 nothing.
				if ( (app.sav_tmp_dat[idx][0] & 6) >> 1 == 1 || (app.sav_tmp_dat[idx][0] & 6) >> 1 == 3 ) {
					str = "◆";
					if ( idx < 3 ) {
						drawString_sub( app, str, x+pos.x-100, y+pos.y+USER_KEY_BUTTON_MAX, attr );
					} else {
						drawString_sub( app, str, x+pos.x-100, y+pos.y+USER_KEY_BUTTON_MAX, attr );
					}
				} else if ( (app.sav_tmp_dat[idx][0] & 6) >> 1 == 2 ) {
					str = "■";
					if ( idx < 3 ) {
						drawString_sub( app, str, x+pos.x-100, y+pos.y+USER_KEY_BUTTON_MAX, attr );
					} else {
						drawString_sub( app, str, x+pos.x-100, y+pos.y+USER_KEY_BUTTON_MAX, attr );
					}
				}
				pos = MenuTimePage_ParamData[_TIME_POS_X];
				// opt_dat_idx[11] selects the option row whose strings name the difficulty,
				// sav_tmp_dat[idx][121] indexes into it, and the value is placed right after the
				// caption by adding get_str_width of the caption.
				opt_idx = opt_dat_idx[11];
				setFont( 0, KEY_DIR_10 );
				if ( japan ) {
					str = "難易度：";
					drawString_sub( app, str, x+pos.x-480+KEY_DIR_16, y+pos.y+356, attr );
					__setColor( app, 0xFFFFFF );
					if ( japan ) {
						drawString_sub( app, opt_dat_str[opt_idx][app.sav_tmp_dat[idx][121]], x+pos.x-480+KEY_DIR_16+get_str_width( str ), y+pos.y+356, attr );
					} else {
						drawString_sub( app, e_opt_dat_str[opt_idx][app.sav_tmp_dat[idx][121]], x+pos.x-480+KEY_DIR_16+get_str_width( str ), y+pos.y+356, attr );
					}
				}else{
					str = "Difficulty:";
					drawString_sub( app, str, x+pos.x-480+KEY_DIR_16, y+pos.y+356, attr );
					__setColor( app, 0xFFFFFF );
					if ( japan ) {
						drawString_sub( app, opt_dat_str[opt_idx][app.sav_tmp_dat[idx][121]], x+pos.x-480+KEY_DIR_16+get_str_width( str ), y+pos.y+356, attr );
					} else {
						drawString_sub( app, e_opt_dat_str[opt_idx][app.sav_tmp_dat[idx][121]], x+pos.x-480+KEY_DIR_16+get_str_width( str ), y+pos.y+356, attr );
					}
				}
			} else {
				// An empty slot still shows the map name from [1], then dashes in place of the
				// quest and time_draw with -1 in all three fields.
				pos = MenuTimePage_ParamData[_NAME_POS_X];
				if ( japan ) {
					drawString_sub( app, map_str[app.sav_tmp_dat[idx][1]], x+pos.x, y+pos.y+98, attr | 1 );
					pos = MenuTimePage_ParamData[_CUR_MSG_POS_X];
					drawString_sub( app, "－－－－－－－－－－", x+pos.x, y+pos.y+218, 9 );
					pos = MenuTimePage_ParamData[_PLAY_T_POS_X];
					time_draw( app, x+pos.x+66, y+pos.y+302, 1, -1, -1, -1 );
				} else {
					pos = MenuTimePage_ParamData[_NAME_POS_X];
					drawString_sub( app, e_map_str[app.sav_tmp_dat[idx][1]], x+pos.x, y+pos.y+98, attr | 1 );
					pos = MenuTimePage_ParamData[_CUR_MSG_POS_X];
					drawString_sub( app, "－－－－－－－－－－", x+pos.x, y+pos.y+218, 9 );
					pos = MenuTimePage_ParamData[_PLAY_T_POS_X];
					time_draw( app, x+pos.x+66, y+pos.y+302, 1, -1, -1, -1 );
				}
			}
		}

		/// <summary>
		/// Rebuilds the live script state scr_flg/scr_hensu from mem_flg/mem_hensu element by
		/// element (2000 flags, 6000 variables), then forces the values a post-clear save starts
		/// from. game_end_chk calls it just before writing system record 0 with sys_save[KEY_DIR_5]
		/// set.
		/// </summary>
		private	void	clear_save_make( GameLib app ) {
			int i;
			for ( i=0; i<2000; ++i ) {
				app.scr_flg[i] = app.mem_flg[i];
			}
			for ( i=0; i<6000; ++i ) {
				app.scr_hensu[i] = app.mem_hensu[i];
			}
			app.scr_flg[60] = 1;
			app.scr_hensu[60] = 99;
			// The branches differ on scr_flg[95]: when it is 2, scr_hensu[60] becomes 6 and
			// [294]/[295] become 6300 and 6600 (105*60, 110*60); otherwise [60] stays 99 and they
			// become 6360 and 1920. [299] and [260] get the same constant within each branch.
			if ( app.scr_flg[95] == 2 ) {
				app.scr_hensu[60] = 6;
				app.scr_hensu[294] = 105*60;
				app.scr_hensu[295] = 110*60;
				app.scr_hensu[299] = KEY_DIR_5;
				app.scr_hensu[260] = KEY_DIR_5;
			} else {
				app.scr_hensu[294] = 106*60;
				app.scr_hensu[295] = 32*60;
				app.scr_hensu[299] = KEY_DIR_3;
				app.scr_hensu[260] = KEY_DIR_3;
			}
			app.scr_hensu[1110] = 3;
			app.scr_hensu[300] = 0;
			app.scr_flg[178] = 0;
			app.scr_hensu[99] = 1;
		}
		/// <summary>
		/// Acts on the request code in scr_hensu[6], doing nothing while efe_wait_pha is 1 so the
		/// request waits for the effect. Code 8 is turned into 3 and acted on by a later call; 0
		/// means no request.
		/// </summary>
		private	void	game_end_chk( GameLib app ) {
			if ( app.efe_wait_pha == 1 ) {
				return;
			}
			if ( app.scr_hensu[6] == 8 ) {
				app.scr_hensu[6] = 3;
			} else if ( app.scr_hensu[6] != 0 ) {
				// Any nonzero request other than 8 first clears both soft-key labels with their
				// change/number fields and blanks the 960x640 screen (white when scr_flg[101] is
				// 2, black otherwise) before ctl_img_free.
				_setSoftLabel( app, 1, string.Empty );
				app.sftKeyChg2 = -1;
				app.sftKeyNum2 = 0;
				_setSoftLabel( app, 0, string.Empty );
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				// Sound keeps playing for code 6 in any phase and for code 10 when gamPha is
				// KEY_DIR_SC_DN; every other request stops channel 0.
				if ( !(app.gamPha==KEY_DIR_SC_DN && (app.scr_hensu[6]==10||app.scr_hensu[6]==6)) ) {	///< ＢＳＭ＆サン＆サポＣｈｆｉｌ連携アニメが中止されないように。
					if ( app.scr_hensu[6] != 6 ) {
						snd_stop( app, 0 );
					}
				}
				if ( app.scr_flg[101] == 2 ) {
					__setColor( app, 0xFFFFFF );
				} else {
					__setColor( app, 0x000000 );
				}
				_fillRect( 0, 0, 960, 640 );
				ctl_img_free( app );
				// Leaving phase KEY_DIR_SC_DN for anything but a warp sets the field and place
				// numbers to -1 and clears scr_flg[KEY_DIR_1].
				if ( app.gamPha == KEY_DIR_SC_DN && app.scr_hensu[6]  != 6 ) {
					app.fldNum = -1;
					app.plaNum = -1;
					app.scr_flg[KEY_DIR_1] = 0;
				}
				// Code 7: with scr_hensu[99] zero the game enters phase KEY_DIR_30 with credit_idx
				// reset; otherwise it builds the post-clear state with clear_save_make and writes
				// the 320-byte system record 0 at once.
				if ( app.scr_hensu[6] == 7 ) {
					if ( app.scr_hensu[99] == 0 ) {
						app.gamPha = KEY_DIR_30;
						app.sftKeyChg = KEY_DIR_4;
						app.sftKeyChg2 = 0;
						app.credit_idx = 0;
						shared_data.sys_window_flg |= KEY_DIR_18;
						app.genCnt = KEY_DIR_16;
					} else {
						app.gamPha = KEY_DIR_10;								///< この値のままだとバグが起こるので、クリアデータの状態で、タイトル画面に戻った時の挙動を調整する。
						app.clr_save_flg = 1;							///< ゲームクリアの特別演出が出来るかのフラグ。
						app.title_jump = 1;								///< データのコンティニューをインクリメントをするのに、使う。
						clear_save_make( app );
						app.sys_save[KEY_DIR_5] = 1;				///< クリア後のデータにするのに使用
						data_idx_save( app, app.sys_save, 0, 0, 320 );	///< システムも書き込む。
						app.sftKeyChg = 9;
						shared_data.sys_window_flg |= KEY_DIR_18;
					}
				} else if ( app.scr_hensu[6] == 10 ) {		///< BSM
					app.gamPha = KEY_DIR_29;									///< プロモの始まりに飛ばす。
					app.proPha = 0;
					shared_data.key_spr_not_draw = 1;
					image_ptn_set_name_png( app, "set1",					// 画像を先に読んでおく
						1, null, -1,
						KEY_DIR_13,KEY_ALL_WORK_IDX );
				} else if ( app.scr_hensu[6] == 1 ) {
					app.gamPha = 5;
				} else if ( app.scr_hensu[6] == 2 ) {
					// Code 2 resets route control and zoom targets and enters phase 11, the same
					// landing phase the map-changing warp uses.
					GSYS.route_ctrl_init( 1 );
					zoom_tx = zoom_ty = -1;
					app.worpWalk = 4;
					app.gamPha = 11;
				} else if ( app.scr_hensu[6] == 6 ) {
					// worpMap packs the warp target: bits 0-1 are the map index and bits 2-7 the
					// floor. For worpMap 0x1D, worm is 1 and worf is 7.
					short	worm = (short)(app.worpMap & 3);
					short	worf = (short)((app.worpMap >> 2) & 0x3f);
					if ( app.scr_hensu[260] <= KEY_DIR_15 && app.scr_hensu[260] > 0 ) {
						app.scr_hensu[1087] = app.scr_hensu[260];
					}
					worp_char_make_set( app );
					GSYS.route_ctrl_init( 1 );
					zoom_tx = zoom_ty = -1;
					image_delete( app, 1 );
					image_delete( app, KEY_DIR_14 );
					image_delete( app, KEY_DIR_29 );
					image_delete( app, KEY_DIR_13 );
					// A target matching scr_hensu[299]/[300] with no reload pending switches to
					// KEY_DIR_SC_UP and sets the flags that keep the UI and suppress the
					// full-redraw coroutine; any other target stores the new pair, enters phase 11
					// and clears map_reload_flg.
					if ( app.scr_hensu[299] == worf && app.scr_hensu[300] == worm && app.map_reload_flg == 0 ) {
						app.gamPha = KEY_DIR_SC_UP;
						app.niku_reset_cancel_flg = 1;						///< 層を跨ぐワープのとき、肉ＵＩとスキャンＵＩを削除しないようにするときに立てるフラグ
						coroutine_make_flg = 2;								///< 全面描画のコルーチンを発生しないようにする。
					} else {
						// set_map_pos runs only for these floor pairs, each listed in both
						// directions.
						if ( (app.scr_hensu[299] == KEY_DIR_2 && worf == KEY_DIR_3) ||
							 (app.scr_hensu[299] == KEY_DIR_3 && worf == KEY_DIR_2) ||
							 (app.scr_hensu[299] == KEY_DIR_SC_UP && worf == KEY_DIR_7) ||
							 (app.scr_hensu[299] == KEY_DIR_7 && worf == KEY_DIR_SC_UP) ) {
							set_map_pos( app, worf );
						}
						app.scr_flg[KEY_DIR_1] = 0;
						app.scr_hensu[299] = worf;
						app.scr_hensu[300] = worm;
						app.gamPha = 11;									///< この遷移方法は、ワープはワープだが、階層をまたがないワープとか。
						app.map_reload_flg = 0;
						// The backed-up name and bit are applied only on the map-changing path,
						// but both backups are reset to -1 afterwards on either path, so one
						// warp's values never carry into the next.
						if ( app.worp_name_bk != -1 ) {
							app.scr_hensu[260] = app.worp_name_bk;
							if ( app.scr_hensu[260] <= 14 && app.scr_hensu[260] > 0 ) {
								app.scr_hensu[1114] = app.scr_hensu[260];
							}
						}
						if ( app.worp_bit_bk > 0 ) {
							app.scr_hensu[268] = app.worp_bit_bk;
							// The bit in the field at scr_hensu[312] is written only when
							// sint_bit_get returns 0 for it.
							if ( sint_bit_get( app, app.scr_hensu, 312, 3, app.worp_bit_bk ) == 0 ) {
								sint_bit_set( app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1 );
							}
						}
					}
					app.worp_name_bk = -1;
					app.worp_bit_bk = -1;
					app.scr_flg[59] = 0;
					app.scr_flg[KEY_DIR_MAX] = 0;
					app.worpWalk = 4;
				} else {
					// Any other nonzero code only resets not_flip_cnt, which key_proc checks
					// before adopting a new held-key state.
					app.not_flip_cnt = 0;
				}
			}
		}


		//	メッセージ送りコントロール関数
		private	int		msg_game_ctrl( GameLib app ) {
			// bln stays 1 except for shop-exit mode 7, which returns 0.
			int		bln = 1;
			int		i;
			// scr_hensu[276] selects the stage: 2 runs one-time setup for the mode in
			// scr_hensu[277], then sets the stage to 3 and jumps into the per-frame handler, so
			// setup and the first update happen in one call. Other stage values do nothing.
			switch ( app.scr_hensu[276] ) {
			
			case 2:		// ショップ起動
				switch ( app.scr_hensu[277] ) {
				
					// かばんの中身を確認
				case 0:
				// Modes 0 and 2 remember themselves in bk_HenMsgGamNum so mode 7 can restore the
				// mode on exit.
				case 2:
					app.map_rewrite_flg = 1;
					efe_set( app, KEY_DIR_8,KEY_DIR_SC_UP,0,0,0 );///< Ｓｅが必要のため。
					app.cptDrw &= ~8;
					snd_req_sub( app, KEY_DIR_16, 1 );
					app.bk_HenMsgGamNum = app.scr_hensu[277];
					break;
					
					// ショップ終了時
				case 7:
					app.map_rewrite_flg = 1;
					app.cptDrw &= ~8;
					// After the restore, control still reaches stage 3, so the restored mode's
					// frame handler runs once in this same call.
					app.scr_hensu[277] = app.bk_HenMsgGamNum;
					bln = 0;
					break;
					
					// 店内選択画面に突入（番号取得）
				case 1:
					shop_menu_make( app, app.scr_hensu[317], 0 );		// 旧マスターデータの情報を取る
					break;
					
					// 闘技場突入
				case 5:
					app.selGrp = 0;
					app.selMnu = 0;
					app.selEqu = 0;
					// The arena list offers 4 entries, or 3 while scr_flg[128] is 0; vector 1
					// makes sel_ctrl step it with joyCnt bits 128 and 64.
					i = 4;
					if ( app.scr_flg[128] == 0 ) {
						i = 3;
					}
					sel_ctrl_init( app, 1, app.selEqu, i );
					app.sftKeyChg = 3;
					break;
					
					// 課金チャレンジ突入
				case 8:
					app.selGrp = 0;															///< グループを一層下に入る。
					app.selSys = 0;															///< 0だとセーブ、それ以外だとロード。
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.sftKeyChg= 4;
					app.sftKeyChg2 = 0;
					app.player_max = (sbyte)player_num_get( app );
					kakin_sel_ctrl_init( app, 0 );
					break;
					
				// Mode 9 never enters stage 3: it resets the stage to 1 and the mode to 0 and
				// returns immediately.
				case 9:
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.cptDrw &= ~8;
					return bln;
					
				case 4:
					name_input_init( app, app.scr_hensu[317] );										///< 名前入力を初期化する。
					// scr_hensu[317] carries a parameter into setup and is set to -1 once
					// consumed; mode 10 does the same after copying it into itemIdxSta.
					app.scr_hensu[317] = -1;
					break;
				
				case 11:
				case 12:
					mayose_init( app );
					break;
				
				case 10:
					app.selSys = 1;
					app.selGrp = 1;
					app.selItm = 0;
					app.selOpt = 0;
					app.selOdr = 0;
					app.genFlg = 0;			///< 本編に飛ぶか
					app.selCurSubPos = 0;	///< 本編に飛びたいところ
					app.selBtl = 0;
					app.itemIdxSta = app.scr_hensu[317];
					app.kakin_gatya_flg = 1;
					app.scr_hensu[317] = -1;
					app.kakin_gatya_level = 0;
					app.sftKeyChg = 0;				///< 課金ＵＩ用
					app.sftKeyChg2 = 0;				///< 課金ＵＩ用	//ソフトキーの設定
					app.kakin_shop_flg = 1;			///< ガチャ開始
					app.gatya_event_flg = 1;		///< 課金イベント起動 01/30(月)
					app.cptDrw |= 0x04000000;
					app.sub_cock_draw_cancel_flg = 1;		///< サブ層の看板を書かない。02/21(火)
					break;
					
				}
				app.scr_hensu[276] = 3;
				goto case 3;
			// 通常通り
			case 3:
				switch ( app.scr_hensu[277] ) {
				// じじぃの居酒屋処理
				case 0:
				case 2:
					disp_efe_ctrl( app );		///< 単体で必要
					// Once bit 128 of efe_draw_flg is set after disp_efe_ctrl, the game moves to
					// phase KEY_DIR_18 with both soft-key codes zeroed.
					if ( (app.efe_draw_flg & 128) != 0 ) {
						app.gamPha = KEY_DIR_18;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
					app.cptDrw &= ~8;
					break;
				// ショップで購入するモードへ移行
				case 1:
					app.sftKeyChg = 3;								///< ソフトキーをちょんぎる
					select_shop_item( app, app.scr_hensu[301] );
					break;
				// ステージ選択の指示
				case 5:
					tougijyou_ctrl( app );
					break;
				// 課金システム起動
				case 8:
					kakin_chk_ctrl( app );
					break;
				case 9:
					review_jump_set( app );
					break;
				// 名前入れ
				case 4:
					name_input_ctrl( app, 0 );
					break;
				case 11:
				case 12:
					mayose_ctrl( app );
					break;
				// 課金システム一番最後の処理 ロード画面からアニメーションへ遷移状態
				case 10:
					app.sftKeyChg = 0;
					if ( app.selSys == 1 ) {
						// Because && binds tighter than ||, soft-key code 3 is chosen in load mode
						// when selItm is none of 0, 1 and 7, or whenever genFlg is nonzero;
						// otherwise it stays 0.
						if ( app.selItm != 1 && app.selItm != 7 && app.selItm != 0 ||  app.genFlg != 0 ) {
							app.sftKeyChg = 3;
						}
					}
					kakin_chk_ctrl( app );
					break;
				}
				break;
			}
			return bln;
		}
		
		//		キーの処理を行う
		private	void	key_proc( GameLib app ) {
			// key_stat is 1 only for the duration of key_make.
			app.key_stat = 1;
			key_make( app );
			app.key_stat = 0;
			// Auto-repeat: joyCnt starts as this frame's new presses; while the same nonzero state
			// is held, joyCnt_cnt counts up and, on reaching the threshold, joyCnt gets the full
			// held state and the counter drops back so later repeats come sooner. Plain keys
			// repeat first at 8 and then every 4 counts; _KEY_DIR_SELECT keys use KEY_DIR_19 and
			// KEY_DIR_16.
			app.joyCnt = app.joyNowTrg;
			if ( app.joy != 0 && app.joy == app.joy_mem ) {
				int fps = GSYS.get_fps();
				// At or above Glb.Def.BFPS the increment is 1 on odd sysTim and 0 on even, halving
				// the count rate.
				app.joyCnt_cnt += 1 + ( fps >= Glb.Def.BFPS ? ((app.sysTim & 1) != 0 ? 0 : -1) : 0);
				if ( (app.joy & _KEY_DIR_SELECT) != 0 ) {
					if ( app.joyCnt_cnt >= KEY_DIR_19 ) {
						app.joyCnt_cnt = KEY_DIR_16;
						app.joyCnt = app.joy;
					}
				} else {
					if ( app.joyCnt_cnt >= 8 ) {
						app.joyCnt_cnt = 4;
						app.joyCnt = app.joy;
					}
				}
			} else {
				// A changed key state becomes the new held state, resetting the counter, only when
				// not_flip_cnt and joy_wait are both zero; otherwise joy_mem keeps the older
				// state.
				if ( app.not_flip_cnt == 0 && app.joy_wait == 0 ) {
					app.joy_mem = app.joy;
					app.joyCnt_cnt = 0;
				}
			}
			// If any of the three drag buttons reports activity, the _KEY_DIR_SELECT bits are
			// removed from all four key fields.
			if ( (app.joy & _KEY_DIR_SELECT) != 0 ) {					// パッド使用時に、スワイプの移動量とパッド移動量が混ざらないようにするため。
				for ( int i=0; i<3; ++i ) {
					if ( drag_button_stat_chk( i ) != 0 ) {
						app.joy &= ~_KEY_DIR_SELECT;
						app.joyCnt &= ~_KEY_DIR_SELECT;
						app.joyTrg &= ~_KEY_DIR_SELECT;
						app.joyNowTrg &= ~_KEY_DIR_SELECT;
						break;
					}
				}
			}
			// While the save notice is drawn, all pad state and touch positions are wiped, so no
			// input reaches the rest of the frame.
			if ( isDrawNotifySaveNow() ) {
			    app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0;
			    touch_pos_clr();
			}
		}
		/// <summary>
		/// Draws a progress bar len pixels wide; the black background and message are drawn only
		/// when dialogFlg is 0, otherwise the bar goes over the current screen.
		/// </summary>
		private	void	draw_gage( GameLib app, int len ) {
			int		bar_x = 296;
			int		bar_y = 280;
			if ( app.dialogFlg == 0 ) {
				__setColor( app, 0x000000 );
				_fillRect( 0, 0, 960, 640 );
				__setColor( app, 0xffffff );
				if ( japan ) {
					drawStringCenter( "Wait a minute.", 480, 320 );
				}else{
					drawStringCenter( "Please wait...", 480, 320 );
				}
			}
			__setColor( app, 0xffffff );
			// Layers: a 366x14 white frame at (296,280), a 362x10 black inside, then the blue fill
			// from (300,284); len is capped at 360 so the fill ends at x 660, the inside's right
			// edge. Only the upper end is capped.
			_fillRect( bar_x, bar_y, 366, 14 );
			__setColor( app, 0x000000 );
			_fillRect( bar_x+2, bar_y+2, 362, 10 );
			__setColor( app, 0x0000ff );
			if( len > 360 ) len = 360;
			_fillRect( bar_x+4, bar_y+4, len, 8 );
		}
		
		/// <summary>
		/// Scales both inputs by 8, multiplies a1 by the whole part a2_a / SYS_KEY_BUTTON_ON, adds
		/// a fractional term (a1_a / KEY_DIR_2) * (low byte of a2_a) / KEY_DIR_2, then divides by 8
		/// and truncates to short.
		/// </summary>
		private	int		mulFX( GameLib app, int a1w, int a2w ) {
			int		a1w_a = a1w << 3;
			int		a2w_a = a2w << 3;
			int		ax;
			ax = a1w_a * ((a2w_a)/SYS_KEY_BUTTON_ON);
			// When the whole-part product is zero and a2 is negative, the product becomes -a1_a,
			// so the result keeps a negative sign.
			if ( ax == 0 && a2w_a < 0 ) {
				ax = a1w_a * -1;
			}
			ax += (a1w_a/KEY_DIR_2)*(a2w_a & 0xff) / KEY_DIR_2;
			// The cast keeps only 16 bits, so totals outside the short range wrap.
			return (short)(ax/8);
		}
		
		//		2点の位置関係から、角度を算出する。
		//		×--○	
		//		 | /	  これを求める	
		//		 ○
		private	short	sub_deg_get(GameLib app, int x1, int y1, int x2, int y2) {
			// Returns the direction from point 1 to point 2 in whole degrees 0..359, or 0 for
			// identical points. dy is divided by the distance from get_sqrt of the squared length,
			// giving a magnitude scaled by 65535 that is looked up in sin90_tbl; long arithmetic
			// widens the intermediate products.
			int		ix,iy,iz,ia;
			long	lo = ((long)x1-(long)x2) * ((long)x1-(long)x2);
			lo += ((long)y1-(long)y2) * ((long)y1-(long)y2);
			if ( lo == 0 ) {
				return 0;
			}
			lo = get_sqrt( app, lo );
			iy = (int)(((long)y2-(long)y1) * 65535 / lo);
			iz = Math.Abs( iy );
			// The search reads sin90_tbl[ix+1] up to index 90, so the table needs 91 entries.
			// Inside a bracket ix is advanced by one whenever iz is strictly above sin90_tbl[ix],
			// so only an exact match keeps the lower index; with no bracket ix ends at 90.
			for ( ix=0; ix<90; ++ix ) {
				if ( iz >= sin90_tbl[ix] && iz <= sin90_tbl[ix+1] ) {
					if ( iz - sin90_tbl[ix] > sin90_tbl[ix]-iz ) {
						++ix;
					}
					break;
				}
			}
			// Quadrant mapping: with y1 > y2, x1 < x2 gives ix, otherwise 180 - ix; with y1 <= y2,
			// x1 > x2 gives 180 + ix, otherwise 360 - ix, where 360 folds to 0 below. Example: y1
			// > y2, x1 > x2, ix 30 gives 150.
			if ( y1 > y2 ) {
				if ( x1 < x2 ) {
					ia = ix;
				} else {
					ia = (90-ix) + 90;
				}
			} else if ( x1 > x2 ) {
				ia = ix + 180;
			} else {
				ia = (90-ix) + 270;
			}
			if ( ia >= 360 ) {
				ia = ia - 360;
			}
			
			return (short)ia;
		}
		
		//		2点から距離を割り出す
		private	int		sub_dis_get(GameLib app,  int x1, int y1, int x2, int y2 ) {
			// Returns half the Manhattan distance rounded down: (0,0) to (6,8) gives (6 + 8) / 2 =
			// 7.
			int		iz, ix, iy;
			ix = x2-x1;
			if ( ix < 0 ) ix *= -1;
			iy = y2-y1;
			if ( iy < 0 ) iy *= -1;
			iz = (ix+iy) / 2;
			
			return iz;
		}
		
		/// <summary>
		/// Performs the same computation as sub_dis_get with the same arguments.
		/// </summary>
		private	int		sub_dis_get_light(GameLib app,  int x1, int y1, int x2, int y2 ) {
			int		iz, ix, iy;
			ix = x2-x1;
			if ( ix < 0 ) ix *= -1;
			iy = y2-y1;
			if ( iy < 0 ) iy *= -1;
			iz = (ix+iy) / 2;
			
			return iz;
		}

		/// <summary>
		/// Sets up a cursor with one column and loop mode 0; vec selects the key scheme in
		/// sel_ctrl.
		/// </summary>
		private	void	sel_ctrl_init( GameLib	app, int vec, int sel, int max ) {
			sel_ctrl_sub_init( app, vec, sel, max, 1, 0 );
		}
		/// <summary>
		/// A starting index at or beyond max is reset to 0; a negative sel is stored as given.
		/// </summary>
		private	void	sel_ctrl_sub_init( GameLib app, int vec, int sel, int max, int x_len, int loop_mode ) {
			if ( sel >= max ) {
				sel = 0;
			}
			app.selVec = vec;
			app.selNum = sel;
			app.selMax = max;
			app.selXlen = x_len;
			app.selLoopMode = loop_mode;
		}
		/// <summary>
		/// Moves app.selNum one step from joyCnt bits and returns it; nothing moves while selMax is
		/// 0. selVec 2 is a grid of selXlen columns, 3 accepts either bit pair (65 back, 136
		/// forward), and other values step linearly with bits 128/64 when nonzero or 1/8 when 0,
		/// wrapping at both ends. The cursor sound plays only when the index changed and isSeCur is
		/// true.
		/// </summary>
		private	int		sel_ctrl( GameLib	app, bool isSeCur = true ) {
			int		row;
			int		old_num = app.selNum;
			if ( app.selMax != 0 ) {
				if ( app.selVec == 2 ) {
					int		max_crp;
					// Loop mode 0 treats the grid as one list: bits 128/64 step by one and bits
					// 8/1 by a row, jumping to the opposite end (0 or selMax-1) on overflow rather
					// than keeping the column.
					if ( app.selLoopMode == 0 ) {
						if ( (app.joyCnt & 128) != 0 ) {
							if ( (--app.selNum) < 0 ) {
								app.selNum = app.selMax-1;
							}
						} else if ( (app.joyCnt & 64) != 0 ) {
							if ( (++app.selNum) >= app.selMax ) {
								app.selNum = 0;
							}
						} else if ( (app.joyCnt & 8) != 0 ) {
							app.selNum += app.selXlen;
							if ( app.selNum >= app.selMax ) {
								app.selNum = 0;
							}
						} else if ( (app.joyCnt & 1) != 0 ) {
							app.selNum -= app.selXlen;
							if ( app.selNum < 0 ) {
								app.selNum = app.selMax-1;
							}
						}
					} else {
						// max_crp is selMax rounded up to whole rows: 7 items in 3 columns gives
						// 9. Here horizontal moves wrap within the row and vertical moves within
						// the column. Example: selNum 1 with bit 1 gives 1 - 3 = -2, plus 9 is 7,
						// not below selMax 7, so one row back gives 4.
						max_crp = (( (int)app.selMax + (app.selXlen-1) ))/ (int)app.selXlen * (int)app.selXlen;
						if ( (app.joyCnt & 128) != 0 ) {
							row = app.selNum / app.selXlen;
							if ( (--app.selNum) < 0 || (app.selNum/app.selXlen) != row ) {
								app.selNum += app.selXlen;
								// Stepping back from a row's first cell moves to that row's end,
								// trimmed down to selMax-1 on a short last row.
								while( app.selNum >= app.selMax ) {
									--app.selNum;
								}
							}
						} else if ( (app.joyCnt & 64) != 0 ) {
							row = app.selNum / app.selXlen;
							// Stepping past a row's end wraps to its start; on a short last row,
							// passing selMax returns to the row's first cell: with 7 items in 3
							// columns, 6 steps to 7, still row 2, and is reset to 6.
							if ( (++app.selNum) / app.selXlen != row ) {			///< 折り返し
								app.selNum -= app.selXlen;
							} else if ( app.selNum >= app.selMax ) {
								app.selNum = row * app.selXlen;	// 折り返し。
							}
						} else if ( (app.joyCnt & 8) != 0 ) {
							app.selNum += app.selXlen;
							if ( app.selNum >= app.selMax ) {
								// Going down past the last row returns to the same column on the
								// first row.
								app.selNum %= app.selXlen;
							}
						} else if ( (app.joyCnt & 1) != 0 ) {
							app.selNum -= app.selXlen;
							if ( app.selNum < 0 ) {
								app.selNum += max_crp;
								if ( app.selNum >= app.selMax ) {
									app.selNum -= app.selXlen;	///< 一行前に戻す。
								}
							}
						}
					}
				} else if ( app.selVec == 3 ) {
					if ( (app.joyCnt & 65)  != 0 ) {
						if ( (--app.selNum) < 0 ) {
							app.selNum = app.selMax-1;
						}
					} else if ( (app.joyCnt & 136) != 0 ) {
						if ( (++app.selNum) >= app.selMax ) {
							app.selNum = 0;
						}
					}
				} else {
					if ( (app.joyCnt & (app.selVec!=0 ? 128 : 1)) != 0 ) {
						if ( (--app.selNum) < 0 ) {
							app.selNum = app.selMax-1;
						}
					} else if ( (app.joyCnt & (app.selVec!=0 ? 64 : 8)) != 0 ) {
						if ( (++app.selNum) >= app.selMax ) {
							app.selNum = 0;
						}
					}
				}
				if ( isSeCur == true ) {
					if ( old_num != app.selNum ) {
						snd_req_sub( app, KEY_DIR_9, 1 );
					}
				}
			}
			return app.selNum;
		}

		/// <summary>
		/// Returns 1 when reading record 0 into any_buff yields more than zero bytes, else 0.
		/// </summary>
		private	int		initRecordStore( GameLib app ) {
			int		ret = 0;
			if ( data_idx_load( app, app.any_buff, 0, app.sys_save.Length ) > 0 ) {
				ret = 1;
			}
			return ret;
		}
		/// <summary>
		/// Clears datLodFlg and the three init flags, then sets all four and runs game_language_set
		/// only when no system record could be read.
		/// </summary>
		private	void	_initRecordStore( GameLib app ) {
			app.datLodFlg = 0;
			
			app.gamIniFlg = false;
			app.gamIniFlg2 = false;
			app.gamIniFlg3 = false;
			
			if ( initRecordStore( app ) == 0 ) {
				app.datLodFlg = 1;
				app.gamIniFlg = true;
				app.gamIniFlg2 = true;
				app.gamIniFlg3 = true;
				game_language_set();
			}
		}
		/// <summary>
		/// For id 5 the shorts are packed low byte first into sys_save from byte SYS_KEY_BUTTON_ON
		/// and the whole 320-byte system record 0 is written, pos not being used; other ids pack
		/// datap[pos .. pos+size-1] into any_buff at byte pos*2 and write size*2 bytes under that
		/// id. Returns setRecord's result.
		/// </summary>
		private	int		data_idx_save_short( GameLib app, short[] datap, int id, int pos, int size ) {
			int		i,j;
			if( id == 5 ) {
				j = SYS_KEY_BUTTON_ON;
				for ( i=0; i<size; ++i ) {
					app.sys_save[j++] = (sbyte)(datap[i] & 0xff);
					app.sys_save[j++] = (sbyte)(datap[i] >> 8 & 0xff);
				}
				return data_idx_save( app, app.sys_save, 0, 0, 320 );
			} else {
				j = pos*2;
				for ( i=pos; i<pos+size; ++i ) {
					app.any_buff[j++] = (sbyte)(datap[i] & 0xff);
					app.any_buff[j++] = (sbyte)(datap[i] >> 8 & 0xff);
				}
			}
			return data_idx_save( app, app.any_buff, id, pos*2, size*2 );
		}
		/// <summary>
		/// pos is not passed on: setRecord receives only the id, the buffer and the byte count.
		/// </summary>
		private	int		data_idx_save( GameLib app, sbyte[] datap, int id, int pos, int size ) {
			return setRecord( app, id, datap, size );
		}
		/// <summary>
		/// Unpacks byte pairs, low byte first, from any_buff into datap and returns how many. id 5
		/// reads system record 0 and, if bytes came back, takes size/2 values from byte
		/// SYS_KEY_BUTTON_ON; other ids read size bytes and take half the returned count. A read
		/// returning zero or less copies nothing.
		/// </summary>
		private	int		data_idx_load_short( GameLib app, short[] datap, int id, int size ) {
			int		i,j;
			int		ofs = 0;
			if ( id == 5 ) {
				j = data_idx_load( app, app.any_buff, 0, app.sys_save.Length );
				if ( j > 0 ) {
					j = size/2;
					ofs = SYS_KEY_BUTTON_ON;
				}
			} else {
				j = data_idx_load( app, app.any_buff, id, size ) / 2;
			}
			for ( i=0; i<j; ++i ) {
				// Both bytes are masked to 0..255 before combining, so sign-extended sbyte values
				// cannot make either part negative; the second byte is weighted by
				// SYS_KEY_BUTTON_ON.
				datap[i] = (short)(( app.any_buff[ofs]&0xff ) + ( app.any_buff[ofs+1]&0xff )*SYS_KEY_BUTTON_ON);
				ofs += 2;
			}
			return j;
		}
		private	int		data_idx_load( GameLib app, sbyte[] datap, int id, int size ) {
			int		ret = getRecord( app, id, datap, size );
			return ret;
		}

		/// <summary>
		/// Reads resource resNam+num1 into data from offset 0, then, if that returned bytes and
		/// num1 &lt; num2, appends resNam+num2 right after it. Returns the total, -1 if
		/// shared_data.err_code is set after either read, and -1 without reading when errNum is
		/// nonzero. The final argument to res_data_read_sub is 2 here and 1 in scr_data_read.
		/// </summary>
		private int res_data_read_num(GameLib app, int resNam, sbyte[] data, int idx, int num1, int num2) {
			int a = -1;
			if(app.errNum==0) {
				a = res_data_read_sub(app, resNam + num1, data, 0, 2);
				if(shared_data.err_code != 0) {
					return -1;
				}
				if( a > 0 && num1 < num2 ) {
					a += res_data_read_sub(app, resNam + num2, data, a, 2);
					if(shared_data.err_code != 0) {
						return -1;
					}
				}
			}
			
			return a;
		}
		/// <summary>
		/// Like res_data_read_num but with final argument 1, returning 0 instead of -1 when errNum
		/// is nonzero, and appending name+num2 whenever num1 &lt; num2 even if the first read
		/// returned nothing.
		/// </summary>
		private int scr_data_read(GameLib app, int name, sbyte[] data, int idx, int num1, int num2) {
			int rtn_val = 0;
			if(app.errNum==0) {
				rtn_val = res_data_read_sub(app, name + num1, data, 0, 1);
				if(shared_data.err_code != 0) {
					return -1;
				}
				if(num1<num2) {
					rtn_val += res_data_read_sub(app, name + num2, data, rtn_val, 1);
					if(shared_data.err_code != 0) {
						return -1;
					}
				}
			}
			
			return rtn_val;
		}
		
}
