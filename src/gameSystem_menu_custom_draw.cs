/*
 * Draws one frame of the weapon customization menu from the current state of app, without
 * assigning to any app field. With app.selEqu at 0 it shows three option boxes (upgrade, effect
 * transfer, favorites) and a choice window for the focused one, app.selGrp. Otherwise it shows a
 * weapon list screen for that group, and app.selEqu 2 switches it to the material list. A nonzero
 * app.selSys lays a confirmation or result overlay on top. Along the way it registers tap and key
 * areas through sys_key_req and drag_area_set.
 */
using UnityEngine;

public partial class gameSystem
{
	// -----------
	// バトル武器強化
	private void menu_custom_draw(GameLib app)
	{
		// Scratch locals are reused across branches for unrelated values: cnt serves as loop
		// counter, icon number, attack bonus, x-offset multiplier and style flags, and sel, prm
		// and xx are recycled the same way.
		int cnt;
		int xx;
		int yy;
		int ccrr;
		int sel;
		int prm;
		int i;
		int j;
		int next_exp;
		
		int btnItmMax = 2;
		// Indexed by app.selGrp to pick the question and answer entries for the choice window, so
		// selGrp must be 0 to 2 whenever selEqu is 0.
		int[] sel_str_num = new int[]			// OPEN_MENU_SELや、SELECT_MESが異なる場合があるので、書きなおし
		{
			KEY_DIR_19,
			KEY_DIR_20,
			KEY_DIR_MOVE,
		};
  	// Box labels, indexed by the loop counter; b_s_m_q_e holds the English labels in the same
  	// order and is used when japan is false.
  	string[] b_s_m_q =
		{
			"武器の強化",
			"付与効果の移植",
			"お気に入り設定"
		};
		string[] b_s_m_q_e =
		{
			"Upgrade",
			"Transfer effect",
			"Favorite Settings"
		};
		
		// -----
		if(app.selEqu == 0){
			// Lays the three 274x70 boxes in a row with a 300 px stride from KEY_DIR_30, so box 2
			// starts at KEY_DIR_30 + 600.
			for(cnt = 0;cnt < 3;cnt++) {
				xx = KEY_DIR_30 + cnt * 300;
				yy = 100;

				// 文字枠を描く
				__setColor(app, 0xffffff);
				sel = KEY_DIR_2;
				ccrr = 1;
				prm  = 100;
				// The blink bit and yellow tint apply only to the focused box, and only while
				// sys_save[KEY_DIR_17] is nonzero and selOptSta is 0.
				if(cnt == app.selGrp && app.sys_save[KEY_DIR_17] != 0 && app.selOptSta == 0){
					sel |= 0x4000;					// 点滅
					__setColor(app, 0xffff00);
				}
				window_draw(app, xx,yy, 274,70, sel,ccrr,prm);
				
				// 文字を表示する
				if(japan){
					// Text is centered on the box's horizontal midpoint, xx + 274/2 = xx + 137.
					drawString_sub(app, b_s_m_q[cnt],xx + 274/2,yy + KEY_DIR_10,9);
				}else{
					drawString_sub(app, b_s_m_q_e[cnt],xx + 274/2,yy + KEY_DIR_10,9);
				}
				// フォーカスが当たっていたら外枠を描く
				if(cnt == app.selGrp){
					// The focus frame sits 6 px outside the box on every side: 274 + 12 = 286 wide
					// and 70 + 12 = 82 high.
					window_draw(app, xx - 6,yy - 6, 286,82, SYS_KEY_BUTTON_ON,11,100);
				}
				// Each box is registered under id 14 + cnt, so the three boxes answer to ids 14,
				// 15 and 16.
				sys_key_req(14 + cnt,xx,yy,274,70,1,2);
			}

			// 選択肢
			if(japan) {	
				// Groups 0 and 1 use sel_window_draw with app.player_max answers, and group 2 uses
				// sel_window_draw_sub with a fixed count of 4. Either way the cursor is
				// app.show_chr only while selOptSta is nonzero, and -1 otherwise.
				if(app.selGrp != 2) {
					sel_window_draw(app, 8,205,menu_sel_str_tbl[sel_str_num[app.selGrp]],menu_sel_ans_str_tbl[sel_str_num[app.selGrp]],app.player_max,(app.selOptSta != 0) ? app.show_chr : -1, KEY_DIR_3,0);
				} else {
					sel_window_draw_sub(app, 8,205,menu_sel_str_tbl[sel_str_num[app.selGrp]],menu_sel_ans_str_tbl[sel_str_num[app.selGrp]],null,4,(app.selOptSta != 0) ? app.show_chr : -1 , KEY_DIR_3,0,0,1,0,0);
				}
			} else {
				// English path, identical to the Japanese one except that it reads the e_ string
				// tables.
				if(app.selGrp != 2) {
					sel_window_draw(app, 8,205,e_menu_sel_str_tbl[sel_str_num[app.selGrp]],e_menu_sel_ans_str_tbl[sel_str_num[app.selGrp]],app.player_max,(app.selOptSta != 0) ? app.show_chr : -1, KEY_DIR_3,0);
				} else {
					sel_window_draw_sub(app, 8,205,e_menu_sel_str_tbl[sel_str_num[app.selGrp]],e_menu_sel_ans_str_tbl[sel_str_num[app.selGrp]],null,4,(app.selOptSta != 0) ? app.show_chr : -1 , KEY_DIR_3,0,0,1,0,0);
				}
			}
		}else{
			// 合成選択時の表示
			window_draw(app, 6,8, 948,KEY_DIR_27, 4,1,100);
			// Header for the list screens: group 2 gets a favorites title and groups 0 and 1 a
			// base weapon title.
			__setColor(app, 0xffffff);
			setShadowColor(app, 0);
			if(japan) {
				if(app.selGrp == 2) {
					drawString_sub(app, "お気に入り武器",KEY_DIR_ALL,KEY_DIR_2,8);
				}else{
					drawString_sub(app, "ベース武器",KEY_DIR_ALL,KEY_DIR_2,8);
				}
			}else{
				if(app.selGrp == 2) {
					drawString_sub(app, "Favorite Weapons",KEY_DIR_ALL,KEY_DIR_2,8);
				}else{
					drawString_sub(app, "Base weapon",KEY_DIR_ALL,KEY_DIR_2,8);
				}
			}
			// Drag area 0 is set to the whole screen, starting at the negated screen offsets and
			// spanning screen_width by screen_height.
			drag_area_set(0, screen_ofx * -1, screen_ofy * -1, screen_width, screen_height,0,0,0,0,0,0,0,0);
			
			// Upgrade (group 0) and favorites (group 2) share this layout; the transfer group
			// takes the else branch further down.
			if(app.selGrp == 0 || app.selGrp == 2) {
				window_draw(app, 6,61, 948,86, KEY_DIR_2,0,100);

				// 素材選択人数
				if(app.selEqu == 2) {
					// selEqu 2 is material selection. The top row describes the already chosen
					// base weapon, have_item_list[itemIdx], by its name, icon, attack and
					// experience.
					wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2,0, 9);
					
					// アイコン[1st]攻撃力[2nd]攻撃力-必要経験値[3rd]
					if(app.have_item_list[app.itemIdx] >= 150) {
						cnt = get_item_icon(app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)]);
						prm =                app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					}else{
						cnt = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 100);
						cnt = get_item_icon(cnt);
						prm =((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]]>>8) & 0xff);
					}
					draw_ptn_sub2(app, cnt, KEY_DIR_13,66,60,60,0,100,100,0,0,0,0,0,0);
					draw_ptn(app, 275,KEY_DIR_8,118);

					// 攻撃力
					if(app.have_item_list[app.itemIdx] >= 150) {
						// The attack bonus is drawn only when positive, but cnt keeps the value,
						// and the offset logic below depends on it.
						cnt = get_equ_wep_atk(app, app.have_item_list[app.itemIdx] - 150, 2 );
						if(cnt > 0) {
							if(japan) {
								drawString_sub(app, "＋",71,76,8);
								draw_kazu_str_sub(app, cnt,1,135,76,1,8,KEY_DIR_2,0);
							}else{
								drawString_sub(app, "+",71,76,8);
								draw_kazu_str_sub(app, cnt,1,135,76,1,8,KEY_DIR_2,0);
							}
						}
						// next_exp is computed with custom_add_lv, so the target already accounts
						// for the levels the chosen materials add.
						next_exp = get_equ_wep_next_exp(app, app.have_item_list[app.itemIdx] - 150, app.custom_add_lv);
					}else{
						cnt = get_have_wep_atk(app, app.have_item_list[app.itemIdx], 2 );
						if(cnt > 0) {
							if(japan) {
								drawString_sub(app, "＋",71,76,8);
								draw_kazu_str_sub(app, cnt,1,135,76,1,8,KEY_DIR_2,0);
							}else{
								drawString_sub(app, "+",71,76,8);
								draw_kazu_str_sub(app, cnt,1,135,76,1,8,KEY_DIR_2,0);
							}
						}
						next_exp = get_have_wep_next_exp(app, app.have_item_list[app.itemIdx], app.custom_add_lv);
					}
					// xx now holds weapon parameter 1 of prm, which the 999 cap check further down
					// compares against.
					xx = get_wep_param(app, prm,1);
					
					// 素材武器で増加した分
					if(app.custom_add_lv > 0) {
						// cnt becomes an x-step multiplier: 5 if an attack value was printed, else
						// 0. With 0, the "+" lands at x 75 and the number at 71 + 4*KEY_DIR_2;
						// with 5 both shift right by 5*KEY_DIR_2.
						if(cnt != 0) {
							cnt = 5;
						}
						__setColor(app, 0xffff);
						if(japan) {
							drawString_sub(app, "＋",71+KEY_DIR_2*cnt+4,76,8);
							draw_kazu_str_sub(app, app.custom_add_lv,1,71+KEY_DIR_2*(cnt+4),76,1,8,KEY_DIR_2,0);
						}else{
							drawString_sub(app, "+",71+KEY_DIR_2*cnt+4,76,8);
							draw_kazu_str_sub(app, app.custom_add_lv,1,71+KEY_DIR_2*(cnt+4),76,1,8,KEY_DIR_2,0);
						}
					}
					__setColor(app, 0xffffff);
					
					// Once parameter 1 plus the added levels reaches 999, dashes replace both
					// experience numbers. For example, 995 + 4 is capped, while 995 + 3 still
					// shows numbers.
					if(xx + app.custom_add_lv >= 999) {
						if(japan) {
							minus_draw_str(app, 137,113,3,1,8,KEY_DIR_2);
							drawString_sub(app, "／",157,113,8);
							minus_draw_str(app, 209,113,3,1,8,KEY_DIR_2);
						}else{
							minus_draw_str(app, 137,113,3,1,8,KEY_DIR_2);
							drawString_sub(app, "/",157,113,8);
							minus_draw_str(app, 209,113,3,1,8,KEY_DIR_2);
						}
					}else{
						// Current experience is base + added - subtracted, for example 120 + 50 -
						// 20 = 150, drawn over next_exp.
						cnt = app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp;
						if(japan) {
							draw_kazu_str_sub(app, cnt,1,137,113,1,8,KEY_DIR_2,0);
							drawString_sub(app, "／",157,113,8);
							draw_kazu_str_sub(app, next_exp,1,209,113,1,8,KEY_DIR_2,0);
						}else{
							draw_kazu_str_sub(app, cnt,1,137,113,1,8,KEY_DIR_2,0);
							drawString_sub(app, "/",157,113,8);
							draw_kazu_str_sub(app, next_exp,1,209,113,1,8,KEY_DIR_2,0);
						}
					}
					wep_option_draw(app, 257,61, prm,1);
					// Page count rounds up at six entries per page, so mnuMax 13 gives (13 + 5) /
					// 6 = 3. While a flick jump is pending (index >= 0) its page is shown with no
					// x shift; otherwise the page comes from menu_idx_start with menu_pos_add_x.
					if(app.menu_flick_jump_idx >= 0) {
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960);
					} else {
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, (app.menu_idx_start/6), app.menu_pos_add_x, 960);
					}
				
					// The material list reads shop_item_list from menu_idx_start, six rows per
					// page, with the cursor at menu_csr.
					if(japan) {
						item_list_draw2(app,
							KEY_DIR_25, 211, 430,102,451,111,
							app.shop_item_list, item_nam_tbl,
							app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr,0, KEY_DIR_2, 0, 14
							);
					} else {
						item_list_draw2(app,
							KEY_DIR_25, 211, 430,102,451,111,
							app.shop_item_list, e_item_nam_tbl,
							app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr,0, KEY_DIR_2, 0, 14
							);
					}
					// Scroll arrows appear only beyond six entries. (sysTim/4)%4 runs 0 to 3, so
					// the left arrow moves between x 10 and 7 and the right between 900 and 903,
					// and each arrow registers its own scroll key area.
					if(app.mnuMax > 6){
						draw_ptn_sub2(app, 265,10 - ((app.sysTim/4)%4),288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_UP, 10,290,KEY_DIR_ANA_ALL,60,1,2);
						draw_ptn_sub2(app, 266,900 + (app.sysTim/4)%4,288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_DN, 895,290,KEY_DIR_ANA_ALL,60,1,2);
					}
				} else {
					// Base or favorite selection lists the owned weapons, have_item_list, paged by
					// itemIdxSta with the cursor at itemIdx.
					if(app.menu_flick_jump_idx >= 0) {
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960);
					}else{
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, (app.itemIdxSta/6), app.menu_pos_add_x, 960);
					}
					if(japan) {
						// The favorites list differs from the base list only in passing KEY_DIR_1
						// where the base list passes 14.
						if(app.selGrp == 2) {
							item_list_draw2(app,
								KEY_DIR_25, 211, 430,102,451,111,
								app.have_item_list, item_nam_tbl,
								app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx,0, KEY_DIR_1, 0, 14
								);
						}else{
							item_list_draw2(app,
								KEY_DIR_25, 211, 430,102,451,111,
								app.have_item_list, item_nam_tbl,
								app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx,0, 14, 0, 14
								);
						}
					} else {
						if(app.selGrp == 2) {
							item_list_draw2(app,
								KEY_DIR_25, 211, 430,102,451,111,
								app.have_item_list, e_item_nam_tbl,
								app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx,0, KEY_DIR_1, 0, 14
								);
						}else{
							item_list_draw2(app,
									KEY_DIR_25, 211, 430,102,451,111,
									app.have_item_list, e_item_nam_tbl,
									app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx,0, 14, 0, 14
									);
						}
					}
					if(app.have_item_list_max > 6){
						draw_ptn_sub2(app, 265,10 - ((app.sysTim/4)%4),288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_UP, 10,290,KEY_DIR_ANA_ALL,60,1,2);
						draw_ptn_sub2(app, 266,900 + (app.sysTim/4)%4,288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_DN, 895,290,KEY_DIR_ANA_ALL,60,1,2);
					}
				}
				__setColor(app, 0xffffff);
				// Bottom prompt, plus the button at KEY_DIR_25,555 that shows either "Select All"
				// or "Confirm".
				if(app.selEqu == 2) {
					window_draw(app, 206,569, 548,KEY_DIR_29, 4,3,100);
					if(japan) {
						drawString_sub(app, "素材となる武器を選択してください。（複数可）", 480,578,9);
					} else {
						drawString_sub(app, "Select the weapon(s) to be used. Multi-use: OK", 480,578,9);
					}
					cnt = 0x0001;
					sel = 0x0001;
					
					// The button gets style 0x4001/3 and a yellow tint when selOpt and
					// sys_save[KEY_DIR_17] are both nonzero. The 0x4000 blink bit is cleared again
					// while an overlay (selSys nonzero) is up.
					if(app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0) {
						cnt	= 0x4001;
						sel		= 3;
						__setColor(app, 0xffff00);
						if(app.selSys != 0) {
							cnt &= ~(0x4000);
						}
					}
					prm = 100;
					ccrr = 0xffff;
					// With no materials (mnuMax 0) the button is grayed, and ccrr holds the gray
					// label color used for "Select All".
					if(app.mnuMax == 0) {
						__setColor(app, 0x949494);
						prm = KEY_DIR_ANA_ALL;
						ccrr = 0x9494;
					}
					draw_win_cur_area(app, KEY_DIR_25, 555,140,70, cnt,sel,prm, 20);
					if(japan) {
						// shop_all_price at 0 or below gives the "Select All" label in the
						// possibly gray ccrr color. Any positive value gives "Confirm" in the
						// current color.
						if(app.shop_all_price <= 0) {
							__setColor(app, ccrr);
							drawString_sub(app, "全選択",109,577,9);
						}else{
							drawString_sub(app, "決　定",109,577,9);
						}
					}else{
						if(app.shop_all_price <= 0) {
							__setColor(app, ccrr);
							drawString_sub(app, "Select All",109,577,9);
						}else{
							drawString_sub(app, "Confirm",109,577,9);
						}
					}
				}else{
					if(japan) {
						if(app.selGrp == 2) {
							window_draw(app, 206,569, 548,KEY_DIR_29, 4,1,100);
							drawString_sub(app, "お気に入り登録する武器を選択してください。", 480,578,9);
						}else{
							window_draw(app, 236,569, 488,KEY_DIR_29, 4,1,100);
							drawString_sub(app, "ベースとなる武器を選択してください。", 480,578,9);
						}
					} else {
						if(app.selGrp == 2) {
							window_draw(app, 206,569, 548,KEY_DIR_29, 4,1,100);
							drawString_sub(app, "Select a favorite weapon to lock.", 480,578,9);
						}else{
							window_draw(app, 236,569, 488,KEY_DIR_29, 4,1,100);
							drawString_sub(app, "Select a base weapon.", 480,578,9);
						}
					}

					// Runs only with at least one owned weapon, so itemIdx indexes a real entry.
					// The description table holds two lines per item at cnt*2 and cnt*2 + 1, so
					// item 105 reads entries 210 and 211.
					if(app.have_item_list_max > 0) {
						if(app.have_item_list[app.itemIdx] >= 150) {
							cnt = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
						}else{
							cnt = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 100);
						}
						for(i=0; i<2; i++)
						{
							if(japan) {
								drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[ (cnt << 1) + i]), 480,76+i*KEY_DIR_18 - 6,9);
							}else{
								drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[ (cnt << 1) + i]), 480,76+i*KEY_DIR_18 - 6,9);
							}
						}
					}
				}
				// 合成処理中
				if(app.selSys != 0) {
					// A nonzero selSys covers the full 960x640 screen with 0x7f000000 before the
					// overlay. Values 1 and 2 show the synthesis confirmation and 3 and up the
					// result.
					fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );
					// 合成確認
					if(app.selSys < 3) {
						if(japan) {
							sel_window_draw(app, 8,205,menu_sel_str_tbl[KEY_DIR_21],menu_sel_ans_str_tbl[KEY_DIR_21], 2,app.selAsk,14,0);
							__setColor(app, 0xff0000);
							drawString_sub(app, "（素材武器は合成してしまうと消えてしまいます。）", 480,267,9);
						}else{
							sel_window_draw(app, 8,205,e_menu_sel_str_tbl[KEY_DIR_21],e_menu_sel_ans_str_tbl[KEY_DIR_21], 2,app.selAsk,14,0);
							__setColor(app, 0xff0000);
							drawString_sub(app, "(Material weapon(s) will disappear when synthesized.)", 480,267,9);
						}
					}else{
						// 終わった
						window_draw(app, 8,205, 944,230, 8,2,100);
						__setColor(app, 0xffffff);
						setShadowColor(app, 0);
						if(japan) {
							drawString_sub(app, "合成しました。", 480,307,9);
						}else{
							drawString_sub(app, "Synthesized.", 480,307,9);
						}
						// The marker cycles through five y positions, 355 to 359, advancing every
						// 4 ticks.
						draw_ptn(app, 225,902,355 + (app.sysTim/4)%5);
						// The whole screen is registered under id 14 while the result is shown.
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height,1,2);
					}
				}
			}else{
				// Effect transfer: the name window narrows to 747 px, which leaves room for the
				// material filter button at x 760.
				if(app.selEqu == 2) {
					window_draw(app, 6,61, 747,86, KEY_DIR_2,0,100);
					wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2,0, 9);
					if(app.have_item_list[app.itemIdx] >= 150) {
						// Only the parameter word is needed here, decoded by the same id >= 150
						// split as in the upgrade view.
						prm = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
					}else{
						prm = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]]>>8) & 0xff);
					}
					wep_option_draw(app,6,61, prm,2);
					
					// Paging here works as in the upgrade material list: flick jump index first,
					// else menu_idx_start.
					if(app.menu_flick_jump_idx >= 0) {
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, (app.menu_flick_jump_idx/6), 0, 960);
					} else {
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.mnuMax + 6 - 1) / 6, (app.menu_idx_start/6), app.menu_pos_add_x, 960);
					}

					if(japan) {
						item_list_draw2(app,
							KEY_DIR_25, 211, 430,102,451,111,
							app.shop_item_list, item_nam_tbl,
							app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, KEY_DIR_3, 0, 14
							);
					} else {
						item_list_draw2(app,
							KEY_DIR_25, 211, 430,102,451,111,
							app.shop_item_list, e_item_nam_tbl,
							app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, KEY_DIR_3, 0, 14
							);
					}
					if(app.mnuMax > 6){
						draw_ptn_sub2(app, 265,10 - ((app.sysTim/4)%4),288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_UP, 10,290,KEY_DIR_ANA_ALL,60,1,2);
						draw_ptn_sub2(app, 266,900 + (app.sysTim/4)%4,288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_DN, 895,290,KEY_DIR_ANA_ALL,60,1,2);
					}

				} else {
					// Base weapon selection for transfer uses the full-width info row and the
					// owned-weapon list.
					window_draw(app, 6,61, 948,86, KEY_DIR_2,0,100);
					if(app.menu_flick_jump_idx >= 0) {
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960);
					}else{
						page_window_draw(app, 480,174, KEY_DIR_14,KEY_DIR_22, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta/6, app.menu_pos_add_x, 960);
					}
					if(japan) {
						item_list_draw2(app,
							KEY_DIR_25, 211, 430,102,451,111,
							app.have_item_list, item_nam_tbl,
							app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx,0, 14, 0, 14
							);
					} else {
						item_list_draw2(app,
							KEY_DIR_25, 211, 430,102,451,111,
							app.have_item_list, e_item_nam_tbl,
							app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx,0, 14, 0, 14
							);
					}

					if(app.have_item_list_max > 6){
						draw_ptn_sub2(app, 265,10 - ((app.sysTim/4)%4),288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_UP, 10,290,KEY_DIR_ANA_ALL,60,1,2);
						draw_ptn_sub2(app, 266,900 + (app.sysTim/4)%4,288,100,100,0,70,100,0,0,0,0,0,0);
						sys_key_req(KEY_DIR_SC_DN, 895,290,KEY_DIR_ANA_ALL,60,1,2);
					}
				}
				__setColor(app, 0xffffff);
				if(app.selEqu == 2) {
					window_draw(app, 236,569, 488,KEY_DIR_29, 4,3,100);
					if(japan) {
						drawString_sub(app, "素材となる武器を選択してください。", 480,578,9);
					} else {
						drawString_sub(app, "Select the weapons to be used.", 480,578,9);
					}

					cnt = 0x0001;
					sel = 0x0001;
					// The filter button uses the same highlight rules as the upgrade confirm
					// button.
					if(app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0) {
						cnt	= 0x4001;
						sel		= 3;
						__setColor(app, 0xffff00);
						if(app.selSys != 0) {
							cnt &= ~(0x4000);
						}
					}
					
					prm = 100;
					// While an overlay is up the filter button is grayed, and its last argument
					// drops to 0 from KEY_DIR_6.
					if(app.selSys != 0) {
						__setColor(app, 0x949494);
						prm = KEY_DIR_ANA_ALL;
					}
					draw_win_cur_area(app, 760,61, 188,86, cnt,sel,prm, (app.selSys != 0 ? 0:KEY_DIR_6));
					// The font switches to KEY_DIR_8 only for the two label lines and goes back to
					// KEY_DIR_10 after them; keep these calls paired.
					set_font_type2(KEY_DIR_8);
					// 素材武器
					if(japan) {
						// selUse 0 means no filter. Otherwise both tables are offset by one:
						// selUse 1 reads wep_para_use_tbl[0], and a stored 3 reads
						// add_para_name[2].
						if(app.selUse == 0) {
							drawString_sub(app, "移植可能な",854,77,9);
							drawString_sub(app, "全ての武器",854,109,9);
						}else{
							drawString_sub(app, add_para_name[wep_para_use_tbl[app.selUse - 1]-1],854,77,9);
							drawString_sub(app, "含む武器",854,109,9);
						}
					}else{
						if(app.selUse == 0) {
							drawString_sub(app, "Transferable",854,77,9);
							drawString_sub(app, "All weapons",854,109,9);
						}else{
							drawString_sub(app, e_add_para_name[wep_para_use_tbl[app.selUse - 1]-1],854,77,9);
							drawString_sub(app, "-effect weapons",854,109,9);
						}
					}
					set_font_type2(KEY_DIR_10);
				}else{
					window_draw(app, 236,569, 488,KEY_DIR_29, 4,1,100);
					if(japan) {
						drawString_sub(app, "ベースとなる武器を選択してください。", 480,578,9);
					} else {
						drawString_sub(app, "Select a base weapon.", 480,578,9);
					}
					
					// The base weapon's two description lines, looked up as in the upgrade base
					// list.
					if(app.have_item_list_max > 0) {
						__setColor(app, 0xffffff);
						if(app.have_item_list[app.itemIdx] >= 150) {
							cnt = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
						} else {
							cnt = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xff) + 100);
						}
						for(i=0; i<2; i++)
						{
							if(japan) {
								drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[ (cnt << 1) + i]), 480,76+i*KEY_DIR_18 - 6,9);
							}else{
								drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[ (cnt << 1) + i]), 480,76+i*KEY_DIR_18 - 6,9);
							}
						}
					}
				}
				// selSys below 3, or 6 and above, shows a transfer confirmation. 3 is success, 4
				// means no empty slot and 5 means nothing to delete.
				if(app.selSys != 0) {
					fillRectRGB( 0, 0, 960, 640, 0x7f000000, 0, 1 );

					// 合成確認
					if(app.selSys < 3 || app.selSys >= 6) {
						// ベースの武器を表示
						window_draw(app, 6,8, 948,KEY_DIR_27, 4,1,100);
						// base-weapon
						window_draw(app, 106,61, 747,86, KEY_DIR_2,0,100);
						__setColor(app, 0xffffff);
						if(japan) {
							drawString_sub(app, "ベース武器",KEY_DIR_ALL,KEY_DIR_2,8);
						} else {
							drawString_sub(app, "Base weapon: ",KEY_DIR_ALL,KEY_DIR_2,8);
						}
						wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2,0, 9);
						
						if(app.have_item_list[app.itemIdx] >= 150) {
							prm = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx] - 150)];
						}else{
							prm = ((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]]>>8) & 0xff);
						}
						wep_option_draw(app, 106,61,prm,2);

						window_draw(app, 236,569,488,KEY_DIR_29,4,1,100);
						
						// 追加、削除時で違うようにしてみます
						if(app.shop_item_list[app.menu_csr] == 9999) {
							if(app.selSys == 6) {
								if(japan) {
									sel_window_draw_sub(app,8,205,menu_sel_str_tbl[KEY_DIR_MENU],menu_sel_ans_str_tbl[KEY_DIR_MENU],null,app.selPos,app.selItm,14,0,1,0,0,0);
								}else{
									sel_window_draw_sub(app,8,205,e_menu_sel_str_tbl[KEY_DIR_MENU],e_menu_sel_ans_str_tbl[KEY_DIR_MENU],null,app.selPos,app.selItm,14,0,1,0,0,0);
								}
							}else{
								if(japan) {
									sel_window_draw(app, 8,205,menu_sel_str_tbl[KEY_DIR_23],menu_sel_ans_str_tbl[KEY_DIR_23], 2,app.selAsk,14,0);
								}else{
									sel_window_draw(app, 8,205,e_menu_sel_str_tbl[KEY_DIR_23],e_menu_sel_ans_str_tbl[KEY_DIR_23], 2,app.selAsk,14,0);
								}
							}
							__setColor(app, 0xffff00);
							
							if(japan) {
								drawString_sub(app, "（効果の削除を行うと、やり直す事はできません。）", 480,267,9);
							}else{
								drawString_sub(app, "(Deleted effects will be permanent.)", 480,267,9);
							}
							
							// ベース武器の下に表示
							__setColor(app, 0xffffff);
							if(japan) {
								drawString_sub(app, "今回削除される効果", 480,578,9);
							} else {
								drawString_sub(app, "Effects to be deleted: ", 480,578,9);
							}
						} else {
							// 警告
							if(japan) {
								sel_window_draw(app, 8,205,menu_sel_str_tbl[KEY_DIR_22],menu_sel_ans_str_tbl[KEY_DIR_22], 2,app.selAsk,14,0);
								__setColor(app, 0xffff00);
								drawString_sub(app, "（素材武器は移植してしまうと消えてしまいます。）", 480,267,9);
								// ベース武器の下に表示
								__setColor(app, 0xffffff);
								drawString_sub(app, "今回追加される効果", 480,578,9);
							}else{
								sel_window_draw(app, 8,205,e_menu_sel_str_tbl[KEY_DIR_22],e_menu_sel_ans_str_tbl[KEY_DIR_22], 2,app.selAsk,14,0);
								__setColor(app, 0xffff00);
								drawString_sub(app, "(Material weapons will disappear when transferred.)", 480,267,9);
								// ベース武器の下に表示
								__setColor(app, 0xffffff);
								drawString_sub(app, "Effects to be added: ", 480,578,9);
							}
							
							// For an added effect, prm switches to the material weapon's
							// parameter, so the slot preview below shows what it brings. For
							// deletion prm stays the base weapon's.
							if(app.shop_item_list[app.menu_csr] >= 150) {
								prm = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr] - 150)];
							}else{
								prm = ((app.scr_hensu[1700 + app.shop_item_list[app.menu_csr]]>>8) & 0xff);
							}
						}
						
						// スロットの追加を表示
						cnt = 0;
						// Slots whose slot_param_lv is negative are skipped, so cnt ends up
						// between 0 and 4.
						for(i=0;i<4;i++) {
							if(app.slot_param_lv[i] >= 0) {
								cnt++;
							}
						}
						__setColor(app, 0xffffff);
						for(i=0;i<cnt;i++) {
							// Slot boxes are 160 px apart and centered on x 480. With cnt 2, boxes
							// start at 321 and 481 and their labels center at 400 and 560.
							window_draw(app, 401 - (cnt - 1) * 80 + i * 160,479, 158,86, KEY_DIR_2,3,100);
							if(japan) {
								// Slot numbers start at shop_all_price + 1 and count up by one per
								// box.
								drawString_sub(app, string.Format("スロット{0}",get_str_large_num(app, (app.shop_all_price + i+1), 1)),480 - (cnt - 1) * 80 + i * 160,494,9);
							}else{
								drawString_sub(app, string.Format("Slot {0}",get_str_large_num(app, (app.shop_all_price + i+1), 1)),480 - (cnt - 1) * 80 + i * 160,494,9);
							}
							// Parameter 10 + level holds a one-based effect kind used to pick the
							// icon, and parameter 2 + level holds its percentage. Level 1 reads
							// parameters 11 and 3.
							j = get_wep_param(app, prm,10+app.slot_param_lv[i]);
							draw_ptn_sub(app, para_icon_tbl[j - 1],425 - (cnt - 1) * 80 + i * 160,521,100,100,0);
							j = get_wep_param(app, prm,2+app.slot_param_lv[i]);

							draw_kazu_str_sub(app, j,1,498 - (cnt - 1) * 80 + i * 160,532,1,8,KEY_DIR_2,0);
							drawString_sub(app, "％",518 - (cnt - 1) * 80 + i * 160,532,8);
						} 

					} else{
						// 終わった
						window_draw(app, 8,205, 944,230, 8,2,100);
						// 失敗
						if(app.selSys == 4) {
							__setColor(app, 0xffffff);
							setShadowColor(app, 0);
							if(japan) {
								drawString_sub(app, "空きスロットがありません。",480,307,9);
							}else{
								drawString_sub(app, "No empty slots.",480,307,9);
							}
						}else if(app.selSys == 5) {
							__setColor(app, 0xffffff);
							setShadowColor(app, 0);
							if(japan) {
								drawString_sub(app, "削除するスロットがありません。",480,307,9);
							}else{
								drawString_sub(app, "No slots to delete.",480,307,9);
							}
						}else{
							__setColor(app, 0xffffff);
							setShadowColor(app, 0);
							if(japan) {
								// Success wording uses the same 9999 marker to tell deletion from
								// transfer.
								if(app.shop_item_list[app.menu_csr] == 9999) {
									drawString_sub(app, "削除しました。",480,307,9);
								}else{
									drawString_sub(app, "移植しました。",480,307,9);
								}
							}else{
								if(app.shop_item_list[app.menu_csr] == 9999) {
									drawString_sub(app, "Deleted.",480,307,9);
								}else{
									drawString_sub(app, "Transferred.",480,307,9);
								}
							}
						}
						draw_ptn(app, 225,902,355 + (app.sysTim/4)%5);
						// As in the upgrade result, the whole screen is registered under id 14.
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height,1,2);
					}
				}
			}
		}
	}
}
