/*
 * Draws one frame of the paid-shop menu on top of a background chosen by isKakinShop. Its panels
 * are the gem item exchange, the jar-breaking draw pages with their rules, lists, confirmations
 * and result screens, the gem purchase and restore panels, and the review prompt. The panel is
 * picked by app state: selSys separates the top page from a section, selGrp names the section, and
 * selItm names the step within it, while kakin_shop_flg, mnuFlg and title_jump decide the header
 * and gem counter and when to stop early. Every text has a Japanese and an English branch keyed on
 * japan. Besides drawing, the result screens read joyTrg to move app.genCnt and the result
 * selection, register tap areas through sys_key_req, and destroy GatyaObject when its screens end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;

public partial class gameSystem {
    /// <summary>
    /// Bit 0x1000 of flg skips the whole frame. All other input comes from app and the partial
    /// class's fields, and the draw-result branch also writes app.genCnt, app.code_put_work_str[0],
    /// GatyaObject and the camera-shake fields.
    /// </summary>
    void kakin_menu_draw(GameLib app, int flg) {
        int i, j, k, l, n;
        int x = 0;
        int y = 0;
		string s;
		// Three lines per selGrp, read at selGrp * 3, selGrp * 3 + 1 and selGrp * 3 + 2 (selGrp 2
		// uses entries 6 to 8). The 18 entries therefore cover selGrp 0 to 5, and e_exp_str must
		// keep the same layout.
		string[] exp_str = {
"ジェムと便利アイテムを",
"交換できます。",
"",
"ツボチケットやジェムを使用して",
"強力な武具・リング・エイユウリングを",
"練成することができます。",
"ジェムの購入はこちらから行えます。",
"ジェムの購入は有料コンテンツです。",
"",
"ジェム購入後に、反映されていない場合は",
"こちらから情報取得のため通信を行ってください。",
"未反映のジェムがあればアプリへ反映させます。",
"有料コンテンツをご利用の前に、 ",
"必ず特定商取引法に基づく表記をご確認下さい。",
"",
"Google Playにアクセスします。",
"",
"",
		};
		string[] e_exp_str = {
"Use Gems to purchase an item.",
"",
"",
"Various weapons and rings can be won playing",
"Jar Breakers through the use of Tickets or Gems.",
"",
"Purchase the Ad Eliminator or Gems.",
"Both of these are paid download content.",
"",
"If a purchase is not reflected in-game, tapping this",
"will transmit the relevant information in order for",
"it to be listed in the application.",
"Before attempting any in-game transactions, please read the",
"Notation based on the Specified Commercial Transaction Act.",
"",
"Accesses Google Play.",
"",
"",
		};
		// Button labels for the review prompt (selGrp 5), read as k4_str[i] for i = 0 and 1.
		string[] k4_str = {
"レビューを書く",
"戻る"
		};
		string[] e_k4_str = {
"Write a review",
"Return"
		};
		// Entries 0 and 1 label the two header buttons of the draw page. Entries 2 and 3 label the
		// two draw buttons of categories drawn as text windows (index 2 + i).
		string[] e_gatya_draw_str = {
"Rules",
"List",
"Use 1 Ticket and play Jar Breakers once!",
"Use 10 Tickets and play Jar Breakers 10 times!"
		};
		string[] gatya_draw_str = {
"説明",
"リスト",
"ツボチケット１枚で１回挑戦！",
"ツボチケット１０枚で１０回挑戦！"
		};
        // Returns before the background is drawn, so the caller's frame stays untouched.
        if ((flg & 0x1000) != 0) return;
		int drag_idx;
		// A single drawing pass by default. When a page is being dragged sideways, drag_max
		// becomes 2 and the second pass draws the neighbouring page, with drag_dir giving its
		// direction.
		int drag_dir = 1, drag_max = 1;
		if(isKakinShop(app)) {
			drawKakinShopBack(app);
		} else {
			draw_menu_back(app);
		}
		// The header window, the gem/ticket counter and the early return below run only when
		// title_jump is 0. Otherwise drawing goes straight to the section body.
		if(app.title_jump == 0) {
			// The header window appears only after the intro flag sys_save[KEY_DIR_ASTER] is set.
			// While that flag is 0 the selSys 0 branch shows the intro text instead.
			if(app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0) {
				if(app.kakin_shop_flg == 0 && app.mnuFlg == 0 ||
						(app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0)) {
					window_draw(app , 6, 8, 948, 102, KEY_DIR_2, 0, 100);
				}
			}
			if(app.scr_hensu[277] != 9) {
				// The counter shows in the shop with no draw running, on draw pages of group 1
				// other than rules (3) and list (4) outside selSys 0, and on the plain menu
				// (kakin_shop_flg 0) when no submenu is open.
				if(app.kakin_shop_flg == 1 && ((app.kakin_gatya_flg == 0) ||
					(app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0))
						|| (app.kakin_shop_flg == 0 && app.mnuFlg == 0)) {
					// Outside the draw group, or before a draw starts, the gem total goes in the
					// large lower window. On the draw group with a draw flag set, a small counter
					// is drawn top right instead, and only while no drag offset is present.
					if(!(app.selGrp == 1 && app.kakin_gatya_flg != 0)) {
						window_draw(app , 627, 581, 194, KEY_DIR_ALL, KEY_DIR_2, 0, 100);
						draw_ptn(app , 293, 655, 593);
						__setColor(app , 16777215);
						draw_kazu_str_sub(app , kakin_dat_get(app), 1, 770, 597, 1, 8, KEY_DIR_5 , 0);
					} else {
						if(app.menu_pos_add_x == 0) {
							window_draw(app , 766, 0, 194, 62, KEY_DIR_2, 0, 100);
							i = 1;
							// Row 1 of gatya_category_tbl, indexed by the current page itemIdxSta,
							// gives the page's category. Category 2 pages show the count of item
							// 360 with a counter suffix in Japanese, and all other categories show
							// the gem total.
							if(gatya_category_tbl[i,app.itemIdxSta] == 2) {
								draw_ptn(app , 294, 792, KEY_DIR_3);
								__setColor(app , 16777215);
								draw_kazu_str_sub(app , get_have_item_num(app , 360, 0), 1, 878, KEY_DIR_7, 1, 8, KEY_DIR_5 , 0);
								if(japan) {
									drawString_sub(app , "枚", 902, KEY_DIR_7, 8);
								} else {
									drawString_sub(app , "", 902, KEY_DIR_7, 8);
								}
							} else {
								draw_ptn(app , 293, 792, KEY_DIR_6);
								__setColor(app , 16777215);
								draw_kazu_str_sub(app , kakin_dat_get(app), 1, 902, KEY_DIR_7, 1, 8, KEY_DIR_5 , 0);
							}
						}
					}
				}
			}
			// These states draw nothing more here: a submenu on the plain menu, shop states 2 and
			// 3, or the exchange section's first step while a draw flag is set. Only the
			// background, header and counter are left on screen.
			if((app.kakin_shop_flg == 0 && app.mnuFlg != 0) || app.kakin_shop_flg == 2 ||
				app.kakin_shop_flg == 3 || (app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0)) {
				return;
			}
			
		}
		// selSys 0 is the section picker's top screen, and selSys 1 is inside the chosen section.
		if(app.selSys == 0) {
			// First visit: the intro text and a single OK button are shown until
			// sys_save[KEY_DIR_ASTER] becomes nonzero.
			if(app.sys_save[KEY_DIR_ASTER] == 0) {
				__setColor(app , 16777215);
				setShadowColor(app , 0);
				if(japan) {
					drawString_sub(app , "ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。", 480, 210, 9);
					string s_erw = string.Format("アイテム入手には「{0}」を消費します。", "ジェム");
					drawString_sub(app , s_erw, 480, (210 + 52), 9);
					s_erw = string.Format("「{0}」はゲーム内で入手できます。", "ジェム");
					drawString_sub(app , s_erw, 480, 288, 9);
					s_erw = string.Format("本アプリの特典として、{0}を{1}個プレゼントします！", "ジェム", (int)(1000));
					drawString_sub(app , s_erw, 480, (210 + 130), 9);
				} else {
					drawString_sub(app , "Items may be acquired here for further enjoyment of", 480, 210, 9);
					string s_et = string.Format("the game, but each cost a certain number of {0}.", "ジェム");
					drawString_sub(app , s_et, 480, (210 + 52), 9);
					s_et = string.Format("{0} may be obtained in-game or through transactions.", "ジェム");
					drawString_sub(app , s_et, 480, 288, 9);
					s_et = string.Format("{0} x{1} received as a present for playing!", "ジェム", (int)(1000));
					drawString_sub(app , s_et, 480, (210 + 130), 9);
				}
				// The 0x4000 bit is the same one the choice lists OR in for the selected row, so
				// this single button is always drawn in its selected style.
				draw_win_cur_area(app , 138, 420, 684, 80, 0x4000 | 0x10, 3, 100, 14);
				__setColor(app , 16776960);
				if(japan) {
					drawString_sub(app , "ＯＫ", 480, 448, 9);
				} else {
					drawString_sub(app , "OK", 480, 448, 9);
				}
			} else {
				// j is 0 while ads are active and 1 otherwise. drawLayoutKakinMenuTop receives it
				// through k.
				if(isActiveKoukoku(app)) {
					j = 0;
				} else {
					j = 1;
				}

				k = j;
				drawLayoutKakinMenuTop(app , k);
				__setColor(app , 16777215);
				setShadowColor(app , 0);
				// In the purchase group, a balance of 15000 gems or more replaces the group
				// description with a limit warning.
				if(app.selGrp == 2 && kakin_dat_get(app) >= 15000) {
					if(japan) {
						drawString_sub(app , "ジェムの所持制限を超えています。", 480, KEY_DIR_1 , 9);
						drawString_sub(app , "ジェムを消費した後、新たにジェムを", 480, KEY_DIR_ASTER , 9);
						drawString_sub(app , "ご購入ください。", 480, 79 , 9);
					} else {
						drawString_sub(app , "Too many Gems!", 480, KEY_DIR_1 , 9);
						drawString_sub(app , "Please use some before trying to purchase more.", 480, KEY_DIR_ASTER , 9);
						drawString_sub(app , "", 480, 79 , 9);
					}
				} else {
					if(japan) {
						// Groups above 1 draw their second and third description lines in the
						// colour 16775047, and the first line keeps the default colour.
						drawString_sub(app , exp_str[app.selGrp * 3] , 480, KEY_DIR_1 , 9);
						if(app.selGrp > 1) {
							__setColor(app , 16775047);
						}
						drawString_sub(app , exp_str[app.selGrp * 3 + 1] , 480, KEY_DIR_ASTER , 9);
						drawString_sub(app , exp_str[app.selGrp * 3 + 2] , 480, 79 , 9);
					} else {
						drawString_sub(app , e_exp_str[app.selGrp * 3] , 480, KEY_DIR_1 , 9);
						if(app.selGrp > 1) {
							__setColor(app , 16775047);
						}
						drawString_sub(app , e_exp_str[app.selGrp * 3 + 1] , 480, KEY_DIR_ASTER , 9);
						drawString_sub(app , e_exp_str[app.selGrp * 3 + 2] , 480, 79 , 9);
					}
				}
			}
		} else if(app.selSys == 1) {
			// posX and posY are the drawing origin of the current drag pass. bsx and sub_i are the
			// base offsets applied while dragging, and eq selects row 1 of gatya_category_tbl.
			int posX, posY, bsx, sub_i, nn, eq;
			if(app.selGrp == 0) {
				string[] ask_str= {
					"アイテム購入",
					"買い物終了",
				};
				string[] e_ask_str= {
					"Buy items",
					"Quit shopping"
				};
				// Exchange group steps: 0 is the save notice with a proceed button, 1 is a two-way
				// choice, 2 to 4 draw nothing here, 5 asks to save, and 6 reports the cancel.
				if(app.selItm == 0) {
					window_draw(app , 6, 192, 948, 62, KEY_DIR_2, 0, 100);
					__setColor(app , 16777215);
					if(japan) {
						drawStringCenter("ジェムでの買い物終了後", 480, 200);
						drawStringCenter("データのセーブが必要となります。", 480, 224);
					} else {
						drawStringCenter("Point purchases will be confirmed once saved.", 480, 200);
						drawStringCenter("", 480, 224);
					}
					draw_win_cur_area(app , 138, 320, 684, 80, 0x4000 | 0x1 , 1, 100, 14);
					__setColor(app , 16776960);
					setShadowColor(app , 0);
					if(japan) {
						drawString_sub(app , "買い物画面へ進む", 480, 348, 9);
					} else {
						drawString_sub(app , "Proceed to purchase screen", 480, 348, 9);
					}
					
				} else if(app.selItm == 1) {
					// The rows sit 90 px apart (45 * 2), with the label 28 px below its box. Row
					// 1's box is at 270 + 90 = 360 and its text at 388. The last argument, 14 + i,
					// gives each row its own key id, and the selected row (selAsk) gets the 0x4000
					// bit and k = 3.
					for(i = 0 ; i < 2 ; i++) {
						k = 0;
						j = KEY_DIR_2;
						__setColor(app , 16777215);
						setShadowColor(app , 0);
						if(app.selAsk == i) {
							__setColor(app , 16776960);
							j |= 0x4000;
							k = 3;
						}
						draw_win_cur_area(app , 138, (270 + i * 45 * 2), 684, 80, j, k, 100, 14 + i);
						if(japan) {
							drawString_sub(app , ask_str[i] , 480, (298 + i * 45 * 2), 9);
						} else {
							drawString_sub(app , e_ask_str[i] , 480, (298 + i * 45 * 2), 9);
						}
					}
				} else if (app.selItm >= 2 && app.selItm <= 4) {
				} else if(app.selItm == 5) {
					__setColor(app , 16777215);
					if(japan) {
						drawStringCenter("現在のデータをセーブします。", 480, 150);
						drawStringCenter("｢いいえ｣を選ぶと購入結果は", 480, 280);
						drawStringCenter("全てキャンセルされます。　", 480, 304);
					} else {
						drawStringCenter("Save the current game data?", 480, 150);
						drawStringCenter("Selecting ”No” will cancel the current purchase.", 480, 280);
						drawStringCenter("", 480, 304);
					}

					// Same two-row layout, 100 px lower. The labels are read as ask_str[1 - i], so
					// row 0 shows entry 1 and row 1 shows entry 0.
					for(i = 0 ; i < 2 ; i++) {
						k=0;
						j=KEY_DIR_2;
						__setColor(app , 16777215);
						setShadowColor(app , 0);
						if(app.selAsk == i) {
							__setColor(app , 16776960);
							j |= 0x4000;
							k=3;
						}
						draw_win_cur_area(app , 138, (370 + (i * 45 * 2)), 684, 80, j, k, 100, 14 + i);
						if(japan) {
							drawString_sub(app , ask_str[1 - i] , 480, (398 + i * 45 * 2), 9);
						} else {
							drawString_sub(app , e_ask_str[1 - i] , 480, (398 + i * 45 * 2), 9);
						}
					}
				} else if (app.selItm == 6) {
					if(japan) {
						__setColor(app , 16777215);
						drawStringCenter("データのセーブを", 480, 150);
						drawStringCenter("キャンセルしました。", 480, 174);
						__setColor(app , 16776960);
						setHutiColor(app , 0);
						j = 5;
						drawString_sub(app , "アイテムの購入は" , 480, 250, j);
						drawString_sub(app , "キャンセルされました。" , 480, 274, j);
					} else {
						__setColor(app , 16777215);
						drawStringCenter("Data save canceled.", 480, 150);
						drawStringCenter(" ", 480, 174);
						__setColor(app , 16776960);
						setHutiColor(app , 0);
						j = 5;
						drawString_sub(app , "Item purchase canceled." , 480, 250, j);
						drawString_sub(app , " " , 480, 274, j);
					}
					// The single return button uses the always-selected style, as on the intro's
					// OK button.
					draw_win_cur_area(app , 138, 420, 684, 80, 0x10 | 0x4000, 3, 100, 14);
					__setColor(app , 16776960);
					setHutiColor(app , 0);
					if(japan) {
						drawString_sub(app , "購入選択画面に戻る" , 480, 448, 5);
					} else {
						drawString_sub(app , "Return to selection screen" , 480, 448, 5);
					}
					
				}
			} else if(app.selGrp == 1) {

				// Step 8 of the draw group draws nothing in this body.
				if(app.selItm == 8) {
				} else {
					eq = 1;
					// Rules page: the help text depends on the category of the current page.
					// Category 1 uses the gatya_ace_help lines and every other category uses
					// gatya_help, one line every KEY_DIR_16 px from y = 76.
					if(app.selItm == 3) {
						__setColor(app , 0);
						setShadowColor(app, 16777215);
							if(gatya_category_tbl[eq , app.itemIdxSta] != 1) {
								int _ln;
								if(japan) {
									_ln = gatya_help.Length;
								} else {
									_ln = e_gatya_help.Length;
								}
								for(i = 0 ; i < _ln ; i++) {
									if(japan) {
										drawString_sub(app , gatya_help[i] , 480, 76 + i * KEY_DIR_16, 9);
									} else {
										drawString_sub(app , e_gatya_help[i] , 480, 76 + i * KEY_DIR_16, 9);
									}
								}
								// During the first-draw event, a red note is added below the help
								// text. It sits at 496 under the longer general help and at 376
								// under the ace help.
								if(app.gatya_event_flg != 0) {
									__setColor(app , 0xff0000);
									if(japan) {
										drawString_sub(app , "初回サービスの練成ではレアのアイテムしか当たりません。" , 480, 496, 9);
									} else {
										drawString_sub(app , "A rare item will pop up this once as a bonus for playing!" , 480, 496, 9);
									}
								}
							} else {
								int _ln;
								if(japan) {
									_ln = gatya_ace_help.Length;
								} else {
									_ln = e_gatya_ace_help.Length;
								}
								for(i = 0 ; i < _ln ; i++) {
									if(japan) {
										drawString_sub(app , gatya_ace_help[i] , 480, 76 + i * KEY_DIR_16, 9);
									} else {
										drawString_sub(app , e_gatya_ace_help[i] , 480, 76 + i * KEY_DIR_16, 9);
									}
								}
								if(app.gatya_event_flg != 0) {
									__setColor(app , 0xff0000);
									if(japan) {
										drawString_sub(app , "初回サービスの練成ではレアのアイテムしか当たりません。" , 480, 376, 9);
									} else {
										drawString_sub(app , "A rare item will pop up this once as a bonus for playing!" , 480, 376, 9);
									}
								}
							}
							setShadowColor(app, 0);
							
						} else if(app.selItm == 4) {
							string tyu_str;
							int text_col = 0, fill_col = 16777215;
							// The page indicator follows the flick target when menu_flick_jump_idx
							// is 0 or more. Otherwise it shows itemIdxSta together with the
							// current drag offset.
							if(app.menu_flick_jump_idx >= 0) {
								page_window_draw(app , 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, app.mnuMax, app.menu_flick_jump_idx, 0, 960);
							} else {
								page_window_draw(app , 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, app.mnuMax, app.itemIdxSta, app.menu_pos_add_x, 960);
							}
							window_draw(app , 6, USER_KEY_BUTTON_MAX, 948 * 1, 240 * 2, KEY_DIR_2, 0, 100);
							posX = posY = 0;
							bsx = sub_i = 0;
							// drag_area_set is called with the full screen rectangle.
							drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
							if(app.menu_pos_add_x != 0) {
								req_flush(1);
								g2d_req_init(layer_zoom[cam_layer], bsx + screen_ofx, sub_i - screen_ofy, 960, 640, 480, 320);
								clip_enable_flg = false;
								bsx -= screen_ofx;
								sub_i -= screen_ofy;
								drag_max = 2;
							}
							__setColor(app , 16777215);
							setShadowColor(app , 0);
							n = app.itemIdxSta;
                            
							// Pass 0 draws page itemIdxSta shifted by menu_pos_add_x. Pass 1 draws
							// the next page 960 px to the right, or, when the drag offset is
							// positive, the previous page 960 px to the left. Example: itemIdxSta
							// 3 and offset 200 put page 3 at x 200 and page 2 at 200 - 960 = -760.
							// A pending flick jump replaces pass 1's page number with the jump
							// target.
							for(drag_idx = 0; drag_idx < drag_max; drag_idx++) {
								posX = bsx + app.menu_pos_add_x;
								if(drag_idx != 0 && app.menu_pos_add_x > 0) {
									drag_dir = -1;
								}
								if(app.menu_flick_jump_idx >= 0 && drag_idx > 0) {
									n = app.menu_flick_jump_idx;
								} else {
									n += drag_idx * drag_dir;
								}
								posX += 960 * (drag_idx * drag_dir);
								posY = sub_i;
								// The layout is chosen by the category of selEqu, not of page n.
								// Categories other than 1 split their pages into rarity lists
								// below gatya_item_page, an effects page at gatya_item_page, and a
								// strength/rarity table after it. Category 1 uses the single
								// accessory layout in the else branch.
								if(gatya_category_tbl[1 , app.selEqu] != 1) {
									if(n < gatya_item_page) {
										__setColor(app , 0xffff00);
										if(japan) {
											drawString_sub(app , "出現する武具" , posX + 480, posY + 76 - 2, 9);
										} else {
											drawString_sub(app , "Weapon: " , posX + 480, posY + 76 - 2, 9);
										}
										// Page n starts at rarity index n * gatya_item_draw_cnt.
										// shop_price_list[j] is the number of names listed for
										// rarity j, and have_item_list holds those names KEY_DIR_6
										// slots apart per rarity.
										nn = n * gatya_item_draw_cnt;
										y = 0;
										// y counts grid cells, four per row. Each rarity heading
										// takes a whole row (y += 4), and each name takes one cell
										// at column y % 4 (205 px wide from x + 80) and row y / 4.
										// Example: with y = 4 after a heading, five names bring y
										// to 9, rounding gives ((9 + 3) / 4) * 4 = 12, and the gap
										// row makes 16, so the next heading lands on row 4.
										for(i = 0 ; i < gatya_item_draw_cnt ; i++) {
											j = nn + i;
											// A rarity whose count in shop_price_list is 0 is
											// skipped whole, and it leaves no heading or gap row.
											if(app.shop_price_list[j] > 0) {
												if(japan) {
													s = gatya_rare_str_tbl[j];
												} else {
													s = e_gatya_rare_str_tbl[j];
												}
												// Category 0 reads its rarity label one entry
												// further on (j + 1). The rarity tables at 486 and
												// 658 are shifted the same way.
												if(gatya_category_tbl[eq , app.selEqu] == 0) {
													if(japan) {
														s = gatya_rare_str_tbl[j + 1];
													} else {
														s = e_gatya_rare_str_tbl[j + 1];
													}
												}
												__setColor(app , 0xffff00);
												if(japan) {
													drawString_sub(app , s + "出現確率【" + get_str_large_num(app , gatya_rare_tbl[0][app.selOpt][j], 1) + "％】", posX + 480, posY + (102) - 2 + (y / 4) * KEY_DIR_14, 9);
												} else {
													drawString_sub(app , s + " Rate: 【" + get_str_large_num(app , gatya_rare_tbl[0][app.selOpt][j], 1) + "％】", posX + 480, posY + (102) - 2 + (y / 4) * KEY_DIR_14, 9);
												}
												y = y + 4;
												setFont(0, KEY_DIR_4);
												__setColor(app , 0xffffff);
												for(k = 0 ; k < app.shop_price_list[j] ; k++) {
													if(japan) {
														drawString_sub(app , item_nam_tbl[(int)(app.have_item_list[j * KEY_DIR_6 + k])] , posX + 80 + (y % 4) * 205, posY + 102 - 2 + (y / 4) * KEY_DIR_14, 8);
													} else {
														drawString_sub(app , e_item_nam_tbl[(int)(app.have_item_list[j * KEY_DIR_6 + k])] , posX + 80 + (y % 4) * 205, posY + 102 - 2 + (y / 4) * KEY_DIR_14, 8);
													}
													// Names for which tex_fbx_chg_soubi_chk is nonzero
													// get the KEY_DIR_20 mark just left of the text, the
													// same mark the footnote drawn after the loop
													// explains.
													if(tex_fbx_chg_soubi_chk(app.have_item_list[j * KEY_DIR_6 + k]) != 0) {
														draw_ptn_sub2(app , KEY_DIR_20, posX + 80 + (y % 4) * 205 - KEY_DIR_6, posY + 102 - 2 + (y / 4) * KEY_DIR_14 + 1, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
													}
													y = y + 1;
												}
												setFont(0, KEY_DIR_10);
												y = ((y + 3) / 4) * 4;
												y = y + 4;
											}
										}
									} else if(n == gatya_item_page) {
										__setColor(app , 0xffff00);
										if(japan) {
											drawString_sub(app , "付与される効果" , posX + 536 - KEY_DIR_MAX, posY + 76, 9);
										} else {
											drawString_sub(app , "Effects: " , posX + 536 - KEY_DIR_MAX, posY + 76, 9);
										}
										y = 0;
										// The effects list is drawn only when gatya_op_num_tbl
										// gives the selected option a nonzero count. Each tier i
										// gets a rate heading and then its effect names in three
										// 200 px columns. y counts cells three per row, and i *
										// KEY_DIR_15 adds one extra line of spacing per tier.
										for(i = 0 ; gatya_op_num_tbl[app.selOpt] > 0 && i < gatya_rare_tbl[1][app.selOpt].Length ; i++) {
											__setColor(app , 0xffff00);
											if(japan) {
												drawString_sub(app , "付与確率【" + get_str_large_num(app , gatya_rare_tbl[1][app.selOpt][i] , 1) + "％】" , posX + 536 - KEY_DIR_MAX, posY + (102) + (y / 3) * KEY_DIR_15 + i * KEY_DIR_15, 9);
											} else {
												drawString_sub(app , " Rate: 【" + get_str_large_num(app , gatya_rare_tbl[1][app.selOpt][i] , 1) + "％】" , posX + 536 - KEY_DIR_MAX, posY + (102) + (y / 3) * KEY_DIR_15 + i * KEY_DIR_15, 9);
											}
											y = y + 3;
											for(j = 0 ; j < gatya_op_tbl[i][app.selOpt].Length ; j++) {
												__setColor(app , 0xffffff);
												if(japan) {
													// Values in gatya_op_tbl are 1-based and are shifted
													// down by one to index the name table. Rank 0's pool
													// holds a 0, but rank 0 gives no effects
													// (gatya_op_num_tbl), so its list shows none.
													drawString_sub(app , add_para_name[gatya_op_tbl[i][app.selOpt][j] - 1] , posX + 536 - KEY_DIR_MAX - 200 + (y % 3) * 200 , posY + 102 + (y / 3) * KEY_DIR_15 + i * KEY_DIR_15, 9);
												} else {
													drawString_sub(app , e_add_para_name[gatya_op_tbl[i][app.selOpt][j] - 1] , posX + 536 - KEY_DIR_MAX - 200 + (y % 3) * 200 , posY + 102 + (y / 3) * KEY_DIR_15 + i * KEY_DIR_15, 9);
												}
												y = y + 1;
											}
											// Rounds y to a multiple of three with (y + 1) / 3 *
											// 3, so y = 5 becomes 6, before the next tier's
											// heading.
											y = (y + 1) / 3 * 3;
										}
									} else {
										__setColor(app , 0xffff00);
										if(japan) {
											drawString_sub(app , "付与される強さ" , posX + 400 - KEY_DIR_ANA_ALL, posY + 76, 9);
											drawString_sub(app , "付与されるレア度" , posX + 400 - KEY_DIR_ANA_ALL + 130 * 2, posY + 76, 9);
										} else {
											drawString_sub(app , "Strength: " , posX + 400 - KEY_DIR_ANA_ALL, posY + 76, 9);
											drawString_sub(app , "Rarity: " , posX + 400 - KEY_DIR_ANA_ALL + 130 * 2, posY + 76, 9);
										}
										// j = 1 shifts the rarity names by one for category 0,
										// matching the list pages.
										j = 0;
										if(gatya_category_tbl[1 , app.selEqu] == 0) {
											j = 1;
										}
										__setColor(app , 0xffffff);
										// One row per entry of gatya_atk_tbl for the selected
										// option: the "+value" strength on the left and the rarity
										// name 260 px (130 * 2) to the right.
										for(i = 0 ; i < gatya_atk_tbl[app.selOpt].Length ; i++) {
											drawString_sub(app , gatya_rare_str_tbl[i + j], posX + 400 - KEY_DIR_ANA_ALL + 130 * 2, posY + 76 + KEY_DIR_15 + i * KEY_DIR_15, 9);
											if(japan) {
												drawString_sub(app , string.Format("＋{0}", get_str_large_num(app , gatya_atk_tbl[app.selOpt][i] , 1)), posX + 400 - KEY_DIR_ANA_ALL, posY + 76 + KEY_DIR_15 + i * KEY_DIR_15, 9);
											} else {
												drawString_sub(app , string.Format("+{0}", get_str_large_num(app , gatya_atk_tbl[app.selOpt][i] , 1)), posX + 400 - KEY_DIR_ANA_ALL, posY + 76 + KEY_DIR_15 + i * KEY_DIR_15, 9);
											}
										}
										__setColor(app , 0xffff00);
										if(japan) {
											drawString_sub(app , "付与される効果の数値" , posX + 400 - KEY_DIR_ANA_ALL, posY + 76 + (87 * 2), 9);
											drawString_sub(app , "付与確率" , posX + 400 - KEY_DIR_ANA_ALL + 130 * 2, posY + 76 + (87 * 2), 9);
										} else {
											drawString_sub(app , "Effects' values: " , posX + 400 - KEY_DIR_ANA_ALL, posY + 76 + (87 * 2), 9);
											drawString_sub(app , "Rate: " , posX + 400 - KEY_DIR_ANA_ALL + 130 * 2, posY + 76 + (87 * 2), 9);
										}
										__setColor(app , 0xffffff);
										// The effect-value table starts 203 px below the page
										// heading, 29 px under its own column titles at 76 + 174.
										// It is skipped entirely when the option gives no effects.
										for(i = 0 ; gatya_op_num_tbl[app.selOpt] > 0 && i < gatya_rare_tbl[2][app.selOpt].Length ; i++) {
											drawString_sub(app , get_str_large_num(app , gatya_rare_tbl[2][app.selOpt][i] , 1) + "％", posX + 400 - KEY_DIR_ANA_ALL + 130 * 2, posY + 76 + 203 + i * KEY_DIR_15, 9);
											drawString_sub(app , string.Format("{0}", get_str_large_num(app , gatya_op_lv_tbl[app.selOpt][i] , 1)), posX + 400 - KEY_DIR_ANA_ALL, posY + 76 + 203 + i * KEY_DIR_15, 9);
										}
									}
								} else {
									// The accessory layout walks four rarity tiers, with counts in
									// shop_price_list[0..3] (j stays 0). Their names are packed
									// one after another in have_item_list with a stride of 7, and
									// k counts the names already drawn. If tier 0 lists 2 names,
									// tier 1's first name is read at index 2 * 7 = 14. The rarity
									// label is offset by selOpt, and the heading is drawn again
									// for each tier at the same place.
									j = 0;
									y = 0;
									k = 0;
									for(i = 0 ; i < 4 ; i++) {
										if(app.shop_price_list[j + i] > 0) {
											__setColor(app , 0xffff00);
											if(japan) {
												drawString_sub(app , "出現するアクセサリ" , posX + 480, posY + 76 - 2, 9);
												s = gatya_rare_str_tbl[app.selOpt + i];
												drawString_sub(app , s + "の出現確率【" + get_str_large_num(app , gatya_rare_tbl[3][app.selOpt][i], 1) + "％】", posX + 480, posY + (102) - 2 + (y / 4) * KEY_DIR_14, 9);
											} else {
												drawString_sub(app , "Accessory: " , posX + 480, posY + 76 - 2, 9);
												s = e_gatya_rare_str_tbl[app.selOpt + i];
												drawString_sub(app , s + " Rate: 【" + get_str_large_num(app , gatya_rare_tbl[3][app.selOpt][i], 1) + "％】", posX + 480, posY + (102) - 2 + (y / 4) * KEY_DIR_14, 9);
											}
											y = y + 4;
											__setColor(app , 0xffffff);
											setFont(0, KEY_DIR_4);
											for(l = 0 ; l < app.shop_price_list[j + i] ; l++) {
												if(japan) {
													drawString_sub(app , item_nam_tbl[(int)(app.have_item_list[k * 7 + l * 7])] , posX + 80 + (y % 4) * 205, posY + 102 - 2 + (y / 4) * KEY_DIR_14, 8);
												} else {
													drawString_sub(app , e_item_nam_tbl[(int)(app.have_item_list[k * 7 + l * 7])] , posX + 80 + (y % 4) * 205, posY + 102 - 2 + (y / 4) * KEY_DIR_14, 8);
												}
												if(tex_fbx_chg_soubi_chk(app.have_item_list[k * 7 + l * 7]) != 0) {
													draw_ptn_sub2(app , KEY_DIR_20, posX + 80 + (y % 4) * 205 - KEY_DIR_6, posY + 102 - 2 + (y / 4) * KEY_DIR_14 + 1, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
												}
												y = y + 1;
											}
											// When the inner loop ends, l equals that tier's
											// count, so k moves past the names just drawn.
											k = k + l;
											setFont(0, KEY_DIR_10);
											// Rounds y up to the next whole row with no extra gap
											// row, unlike the weapon lists.
											y = ((y + 3) / 4) * 4;
										}
									}
								}
							}
							// Flushes the dragged passes and brings back the plain 2D layer and
							// clipping set up before the loop.
							if(app.menu_pos_add_x != 0) {
								req_flush(1);
								g2d_req_init(layer_zoom[cam_layer]);
								clip_enable_flg = true;
							}
							__setColor(app , text_col);
							setShadowColor(app , fill_col);
							if(japan) {
								// The string starts with a space where the KEY_DIR_20 mark is
								// drawn. Its x is 480 minus half the text width minus a small
								// margin: a 600 px wide string puts the Japanese mark at 480 - 300
								// - 5 = 175.
								tyu_str = "　付きのものは、装備時に戦闘中のキャラの見た目が変わります。" ;
							} else {
								tyu_str = "-marked equipment will change appearance.";
							}
							// In Japanese the bracketed template is drawn first, and a red string
							// of the same layout, padded with full-width spaces, is drawn over it
							// at the same spot so only the bracket contents turn red.
							if(gatya_category_tbl[1 , app.selEqu] != 1) {
								if(japan) {
									drawString_sub(app , "「　　　　　　　　　　　　　　」は「　　　　　　　　　　」になります。" , 442, 565, 9);
									__setColor(app , 0xff0000);
									setShadowColor(app , 0);
									drawString_sub(app , "　気絶・回避・ＢＳＧ回復アップ　　　効果の数値が４分の１　　　　　　　" , 442, 565, 9);
								} else {
									__setColor(app , 0xff0000);
									setShadowColor(app , 0);
									drawString_sub(app , "Swoon/Evade/BG Restore effect value will be reduced to 1/4." , 442, 565, 9);
								}
								// The appearance footnote appears here only for category 0.
								// Category 1 gets it at y 565 in the else branch.
								if(gatya_category_tbl[1 , app.selEqu] == 0) {
									__setColor(app , text_col);
									setShadowColor(app , fill_col);
									drawString_sub(app , tyu_str, 480, 595, 9);
									if(japan) {
										draw_ptn_sub2(app , KEY_DIR_20, 480 - get_str_width(tyu_str) / 2 - 5, 595, 100, 100,0, 100, 100, 0, 0, 0, 0, 0, 0);
									} else {
										draw_ptn_sub2(app , KEY_DIR_20, 480 - get_str_width(tyu_str) / 2 - KEY_DIR_18, 595, 100, 100,0, 100, 100, 0, 0, 0, 0, 0, 0);
									}
								}
								// The page arrows move 0 to 3 px outward with (sysTim / 4) % 4.
								// sys_key_req turns them into the KEY_DIR_SC_UP and KEY_DIR_SC_DN
								// tap areas.
								draw_ptn_sub2(app , 0x109, 10 - ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
								sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
								draw_ptn_sub2(app , 0x10a, 900 + ((app.sysTim / 4) % 4), 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
								sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
							} else {
								__setColor(app , text_col);
								drawString_sub(app , tyu_str, 480, 565, 9);
								if(japan) {
									draw_ptn_sub2(app , KEY_DIR_20, 480 - get_str_width(tyu_str) / 2 - 5, 565, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
								} else {
									draw_ptn_sub2(app , KEY_DIR_20, 480 - get_str_width(tyu_str) / 2 - KEY_DIR_18, 565, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
								}
							}
							setShadowColor(app , 0);
                
					} else if(app.selItm == 5 || app.selItm == 6) {
						if(app.selItm == 6) {
							// Dims the whole 960x640 screen before the message window. GatyaObject
							// is destroyed here, and key 14 is registered over the whole screen so
							// any tap counts as that key.
							fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
							window_draw(app , 8, 205, 944, 230, 8, 1, 100);
							__setColor(app , 16777215);
							if(japan) {
								if(app.kakin_gatya_flg == 1) {
									drawString_sub(app , "武器がいっぱいなのでチケット練成を終了します。" , 480, 307, 9);
								} else {
									drawString_sub(app , "武器がいっぱいなので武具練成を終了します。" , 480, 307, 9);
								}
							} else {
								if(app.kakin_gatya_flg == 1) {
									drawString_sub(app , "Carrying too many weapons to continue." , 480, 307, 9);
								} else {
									drawString_sub(app , "Carrying too many weapons to continue." , 480, 307, 9);
								}
							}
							draw_ptn(app , 225, 860, 355 + (app.sysTim / 4) % 5);
							sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
							if(GatyaObject != null) {
								GatyaObject.Destroy();
								GatyaObject = null;
							}
						} else {
							// genCnt 0: the animation is playing. A joyTrg bit in 0x40500 skips
							// it, which clears the camera shake state and ends the animation. Once
							// GatyaObject reports endAnimation, genCnt moves to 1 as well.
							if(app.genCnt == 0) {
								if(japan) {
									drawString_sub(app , "練成中････" , 480, KEY_DIR_ASTER, 9);
								} else {
									drawString_sub(app , "Playing..." , 480, KEY_DIR_ASTER, 9);
								}
								j = 0;
								k = KEY_DIR_2;
								__setColor(app , 16777215);
								setShadowColor(app , 0);
								if(app.sys_save[KEY_DIR_17] != 0) {
									__setColor(app , 16776960);
									k |= 16384;
									j = 3;
								}
								// The Skip button is drawn in the selected style only when
								// sys_save[KEY_DIR_17] is nonzero.
								draw_win_cur_area(app , 750, 480, 100 * 2, 35 * 2, k, j, 100, 18);
								if(japan) {
									drawString_sub(app , "スキップ", 750 + 200 / 2, 480 + 44 / 2, 9);
								} else {
									drawString_sub(app , "Skip", 750 + 200 / 2, 480 + 44 / 2, 9);
								}
								if (GatyaObject != null) {
									if((app.joyTrg & 0x40500) != 0) {
										app.genCnt = 1;
										cam_shake_set_id = -1;
										cam_shake_flg = false;
										cam_shake_time = 0;
										GatyaObject.EndAnimation();
									}
									if (GatyaObject.endAnimation) app.genCnt = 1;
								}
							} else if(app.genCnt == 1) {
								// With no GatyaObject, the single result is drawn from app fields.
								// Otherwise the else branch draws the object's result list.
								if(GatyaObject == null) {
									fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
									window_draw(app , 8, 205, 944, 230, KEY_DIR_2, 0, 100);
									// i = 1 shifts the rarity name and patterns by one unless
									// kakin_gatya_flg is 1, matching the shifted rarity tables on
									// the list pages.
									i = 0;
									if(app.kakin_gatya_flg != 1) {
										i = 1;
									}
									__setColor(app , 16776960);
									if(japan) {
										drawString_sub(app , "【" + gatya_rare_str_tbl[app.gatya_rare + i] + "】", 480, 227, 9);
									} else {
										drawString_sub(app , "【" + e_gatya_rare_str_tbl[app.gatya_rare + i] + "】", 480, 227, 9);
									}
									draw_ptn(app , 460 + app.gatya_rare + i, KEY_DIR_MOVE, 281);
                                    // Moves the rarity sub-pattern 7 px right for rarity indexes
                                    // below 2.
                                    int _d = (app.gatya_rare + i >= 2) ? 0 : 7;
                                    draw_ptn_sub2(app , 455 + app.gatya_rare + i, 86 + _d, 359, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
									__setColor(app , 16777215);
									// Mode 0: generate_data[0] is an item id. Ids of 180 and up
									// are used as they are. Below 180, the weapon word
									// scr_hensu[1700 + selUse] supplies an option id in bits 8 to
									// 15 and, in its low byte plus 100, the item index. Example:
									// 0x0A05 gives option 10 and k = 105. Non-weapon names are
									// drawn KEY_DIR_6 px lower.
									if(app.kakin_gatya_mode == 0) {
										
										j = (app.generate_data[0] < 180) ? 0 : KEY_DIR_6;
										_code_drawString2(app, app.code_put_work_str[0], 480, 279 + j, 0, 1, 0);
										draw_ptn(app, 225, 860, 355 + (app.sysTim / 4) % 5);
										if (app.generate_data[0] >= 180) {
											k = app.generate_data[0];
										} else {
											i = get_wep_slot_num(app , (int)((short)((app.scr_hensu[1700 + app.selUse] >> 8) & 255)));
											if(i > 0) {
												wep_option_draw(app , 480 - (((i - 1)) * 60), 316, (int)((short)((app.scr_hensu[1700 + app.selUse] >> 8) & 255)), 3 );
											}
											k = (short)((app.scr_hensu[1700 + app.selUse] & 255) + 100);
										}
										window_draw(app , 6, 123, 948, 74, KEY_DIR_2, 0, 100);
										// item_setumei_tbl holds two lines per item at k * 2 and k
										// * 2 + 1, so k = 105 reads entries 210 and 211.
										for(j = 0 ; j < 2 ; j++) {
											if(japan) {
												drawString_sub(app , get_quest_setumei_chg(app , item_setumei_tbl[(k << 1) + j]), 480, 138 + j * KEY_DIR_18 - 6, 9);
											} else {
												drawString_sub(app , get_quest_setumei_chg(app , e_item_setumei_tbl[(k << 1) + j]), 480, 138 + j * KEY_DIR_18 - 6, 9);
											}
										}
										draw_ptn_sub2(app , get_item_icon(k), 438, 360, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
									} else {
										// In other modes generate_data[0] is the number of
										// results. The lines are centred around y 289, starting
										// (count - 1) * KEY_DIR_2 px higher and stepping
										// KEY_DIR_18 px.
										for(i = 0 ; i < app.generate_data[0] ; i++) {
											if(japan) {
												drawString_sub(app , app.code_put_work_str[i] + "を手に入れました！", 480, 279 - (app.generate_data[0] - 1) * KEY_DIR_2 + i * KEY_DIR_18 + 10, 9);
											} else {
												drawString_sub(app , app.code_put_work_str[i] + " received!", 480, 279 - (app.generate_data[0] - 1) * KEY_DIR_2 + i * KEY_DIR_18 + 10, 9);
											}
										}
										draw_ptn(app , 225, 860, 355 + (app.sysTim / 4) % 5);
										draw_ptn_sub2(app , get_item_icon(app.renzoku_wep_idx_save[0]), 438, 360, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
									}
									// Key 14 over the whole screen, so any tap continues from the
									// single result.
									sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
								} else {
									fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
									window_draw(app , 8, 185, 944, 230, KEY_DIR_2, 0, 100);
                                    Gatya.Object obj = GatyaObject;
                                    var list = obj.GetList();
                                    // mod is half the result count rounded up (11 results give 6).
                                    // It splits the tiles into two halves for the vertical moves
                                    // below.
                                    var mod = list.Count / 2 + list.Count % 2;

                                    // A direct tap on a tile (bits 0x3ff8000) sets select through
                                    // get_sc_key_idx minus one. Bits 7 and 6 then step select by
                                    // -1 and +1. Bit 0 moves from the second half back by mod, and
                                    // bit 3 moves from the first half forward by mod, so with mod
                                    // 6, select 7 becomes 1.
                                    if ((app.joyTrg & 0x3ff8000) != 0) {
                                        obj.select = (int)(get_sc_key_idx(app.joyTrg & 0x3ff8000)) - 1;
                                    }
                                    if ((app.joyTrg & (1 << 7)) != 0) {
                                        obj.select = obj.select - 1;
                                    } else if ((app.joyTrg & (1 << 6)) != 0) {
                                        obj.select = obj.select + 1;
                                    } else if ((app.joyTrg & 1) != 0 && obj.select >= mod) {
                                        obj.select = obj.select - mod;
                                    } else if ((app.joyTrg & (1 << 3)) != 0 && obj.select < mod) {
                                        obj.select = obj.select + mod;
                                    }

                                    x = KEY_DIR_23;
                                    y = 78;

                                    int sel = obj.select;
                                    for (int idx = 0; idx < list.Count; idx++) {
                                        var mx_ = obj.GetResultPosX(idx, 480);
                                        var my_ = obj.GetResultPosY(idx, 320);
                                        j = (list[idx].Rarity >= 2) ? 0 : 7;
                                        // The selected tile bobs and is tinted with
                                        // icade_col_par_get(0). Each other tile registers tap key
                                        // KEY_DIR_1 + idx over an 84 px square inset 6 px, which
                                        // is where the direct-pick bits come from.
                                        if (sel == idx) {
                                            draw_ptn_sub2(app, 460 + list[idx].Rarity, mx_, my_ + ((app.sysTim / 4) % 4), 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                            draw_ptn_sub2(app, 455 + list[idx].Rarity, mx_ + x + j, my_ + y + ((app.sysTim / 4) % 4), 70, 70, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                        } else {
                                            draw_ptn(app, 460 + list[idx].Rarity, mx_, my_);
                                            draw_ptn_sub2(app, 455 + list[idx].Rarity, mx_ + x + j, my_ + y, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                            sys_key_req(KEY_DIR_1 + idx, mx_ + 3 * 2, my_ + 3 * 2, 42 * 2, 42 * 2, 1, 2);
                                        }
                                    }
                                    // The selected result is repeated at a fixed spot above the
                                    // detail text.
                                    var mx_2 = KEY_DIR_MOVE;
                                    var my_2 = 261;
                                    draw_ptn(app, 460 + list[sel].Rarity, mx_2, my_2);
                                    j = (list[sel].Rarity >= 2) ? 0 : 7;
                                    draw_ptn_sub2(app, 455 + list[sel].Rarity, mx_2 + x + j, my_2 + y, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);

                                    // Each frame copies the selected result's text into
                                    // code_put_work_str[0] before it is drawn.
                                    app.code_put_work_str[0] = list[sel].text;
                                    __setColor(app, 16776960);
                                    if (japan) {
                                        drawString_sub(app, "【" + gatya_rare_str_tbl[list[sel].Rarity] + "】", 480, 207, 9);
                                    } else {
                                        drawString_sub(app, "【" + e_gatya_rare_str_tbl[list[sel].Rarity] + "】", 480, 207, 9);
                                    }
                                    // The same item decoding as the single result at 671, using
                                    // list[sel].ItemID as both the id and the scr_hensu slot, and
                                    // drawn 20 px higher.
                                    if (app.kakin_gatya_mode == 0) {
                                        var _id = (list[sel].ItemID < 180) ? 0 : KEY_DIR_6;
                                        _code_drawString2(app, app.code_put_work_str[0], 480, 259 + _id, 0, 1, 0);
                                        if (list[sel].ItemID >= 180) {
                                            k = list[sel].ItemID;
                                        } else {
                                            i = get_wep_slot_num(app , (int)((short)((app.scr_hensu[1700 + list[sel].ItemID] >> 8) & 255)));
                                            if(i > 0) {
                                                wep_option_draw(app , 480 - (((i - 1)) * 60), 296, (int)((short)((app.scr_hensu[1700 + list[sel].ItemID] >> 8) & 255)), 3 );
                                            }
                                            k = (short)((app.scr_hensu[1700 + list[sel].ItemID] & 255) + 100);
                                        }
                                        window_draw(app , 6, 103, 948, 74, KEY_DIR_2, 0, 100);
                                        __setColor(app , 16777215);
                                        for(j = 0 ; j < 2 ; j++) {
                                            if(japan) {
                                                drawString_sub(app , get_quest_setumei_chg(app , item_setumei_tbl[(k << 1) + j]), 480, 138 + j * KEY_DIR_18 - 6 - KEY_DIR_6, 9);
                                            } else {
                                                drawString_sub(app , get_quest_setumei_chg(app , e_item_setumei_tbl[(k << 1) + j]), 480, 138 + j * KEY_DIR_18 - 6 - KEY_DIR_6, 9);
                                            }
                                        }
                                        draw_ptn_sub2(app , get_item_icon(k), 438, 340, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                    } else {
                                        __setColor(app , 16777215);
                                        if(japan) {
                                            drawString_sub(app, list[sel].text+"を手に入れました！", 480, 275, 9);
                                        } else {
                                            drawString_sub(app, list[sel].text+" received!", 480, 275, 9);
                                        }
                                        draw_ptn_sub2(app , get_item_icon(list[sel].ItemID), 438, 340, 80, 80, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                    }
                                }
							} else if(app.dialogFlg == 0) {

								if(GatyaObject != null) {
									GatyaObject.Destroy();
									GatyaObject = null;
								}
								if(ticket_zero) {
									app.selItm = 0;
								} else {
									fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
									if(japan) {
										sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_26], menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos, 7 << 1, 0);
									} else {
										sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_26], e_menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos, 7 << 1, 0);
									}
									__setColor(app , 16777215);
									if(japan) {
										drawString_sub(app , "続けて、挑戦しますか？", 480, 227, 9);
									} else {
										drawString_sub(app , "Continue playing?", 480, 227, 9);
									}
									__setColor(app , 16775047);
									// Cost line: ticket draws cost one ticket, or
									// gatya_10_price_tbl[0] for a multi-draw. Other draws cost one
									// ticket while tickets remain and the draw is single.
									// Otherwise they cost gems, in mode 0 from
									// gatya_price_tbl[selOpt] or gatya_10_price_tbl[1], and in
									// other modes from gatya_price_tbl[3] or
									// gatya_10_price_tbl[2].
									if(app.kakin_gatya_flg == 1) {
										if(japan) {
											if(app.gatya_renzoku_flg != 0) {
												drawString_sub(app , string.Format("ツボチケット{0}枚消費", get_str_large_num(app , gatya_10_price_tbl[0] , 1)), 480, 259, 9);
											} else {
												drawString_sub(app , "ツボチケット１枚消費", 480, 259, 9);
											}
										} else {
											if(app.gatya_renzoku_flg != 0) {
												drawString_sub(app , string.Format("Cost: {0} Tickets", get_str_large_num(app , gatya_10_price_tbl[0] , 1)), 480, 259, 9);
											} else {
												drawString_sub(app , "Cost: 1 Ticket", 480, 259, 9);
											}
										}
									} else {
										if(GetTicket(app) > 0 && app.gatya_renzoku_flg == 0) {
											if(japan) {
												drawString_sub(app , "チケット１枚消費", 480, 259, 9);
											} else {
												drawString_sub(app , "Cost: 1 Ticket", 480, 259, 9);
											}
										} else {
											if(app.kakin_gatya_mode == 0) {
												if(japan) {
													if(app.gatya_renzoku_flg != 0) {
														drawString_sub(app , string.Format("{0}ジェム消費", get_str_large_num(app , gatya_10_price_tbl[1] , 1)), 480, 259, 9);
													} else {
														drawString_sub(app , string.Format("{0}ジェム消費", get_str_large_num(app , gatya_price_tbl[app.selOpt] , 1)), 480, 259, 9);
													}
												} else {
													if(app.gatya_renzoku_flg != 0) {
														drawString_sub(app , string.Format("Cost: {0} Gems", get_str_large_num(app , gatya_10_price_tbl[1] , 1)), 480, 259, 9);
													} else {
														drawString_sub(app , string.Format("Cost: {0} Gems", get_str_large_num(app , gatya_price_tbl[app.selOpt] , 1)), 480, 259, 9);
													}
												}
											} else {
												if(japan) {
													if(app.gatya_renzoku_flg != 0) {
														drawString_sub(app , string.Format("{0}ジェム消費", get_str_large_num(app , gatya_10_price_tbl[2] , 1)), 480, 259, 9);
													} else {
														drawString_sub(app , string.Format("{0}ジェム消費", get_str_large_num(app , gatya_price_tbl[3] , 1)), 480, 259, 9);
													}
												} else {
													if(app.gatya_renzoku_flg != 0) {
														drawString_sub(app , string.Format("Cost: {0} Gems", get_str_large_num(app , gatya_10_price_tbl[2] , 1)), 480, 259, 9);
													} else {
														drawString_sub(app , string.Format("Cost: {0} Gems", get_str_large_num(app , gatya_price_tbl[3] , 1)), 480, 259, 9);
													}
												}
											}
										}
									}
								}
							}
                            draw_2d_req_draw(app);
						}
					} else {
						// Main draw page, for every step not handled above: header buttons, the
						// category banner with its draw buttons, page arrows and confirmation
						// dialogs.
						eq = 1;
						posX = posY = 0;
						bsx = sub_i = 0;
						// The two header buttons are drawn only when no drag is in progress.
						// During the first-draw event the loop breaks after the first one. Their
						// keys KEY_DIR_2 + i are registered only on step 0 with no dialog open.
						if(app.menu_pos_add_x == 0) {
							for (i = 0; i < 2; i++) {
								if(i != 0 && app.gatya_event_flg != 0) break;
								__setColor(app , 16777215);
								k = 1;
								l = 1;
								// A header button is highlighted when selBtl points at it and the
								// sub-cursor is on the header row (selCurSubPos 3).
								if(app.selBtl == i && app.selCurSubPos == 3 && app.sys_save[KEY_DIR_17] != 0) {
									k |= 16384;
									__setColor(app , 16776960);
								}
								window_draw(app, 14 + i * KEY_ALL_WORK_IDX, KEY_DIR_SC_DN, 116, 62, k, l, 100);
								if(japan) {
									drawString_sub(app, gatya_draw_str[i] , 72 + i * KEY_ALL_WORK_IDX, KEY_DIR_17, 9);
								} else {
									drawString_sub(app, e_gatya_draw_str[i] , 72 + i * KEY_ALL_WORK_IDX, KEY_DIR_17, 9);
								}
								if(app.selItm == 0 && app.dialogFlg == 0) {
									sys_key_req((KEY_DIR_2 + i), 14 + i * KEY_ALL_WORK_IDX, KEY_DIR_SC_DN, 116, 62, 1, 2);
								}
							}
						}
						drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
						if(app.menu_pos_add_x != 0) {
							req_flush(1);
							g2d_req_init(layer_zoom[cam_layer], bsx + screen_ofx, sub_i - screen_ofy, 960, 640, 480, 320);
							clip_enable_flg = false;
							bsx -= screen_ofx;
							sub_i -= screen_ofy;
							drag_max = 2;
						}
						__setColor(app , 16777215);
						setShadowColor(app , 0);
						n = app.itemIdxSta;
						// Same two-pass drag loop as the list page, but here n is the page whose
						// category picks the banner and buttons.
						for(drag_idx = 0; drag_idx < drag_max; drag_idx++) {
							posX = bsx + app.menu_pos_add_x;
							if(drag_idx != 0 && app.menu_pos_add_x > 0) {
								drag_dir = -1;
							}
							if(app.menu_flick_jump_idx >= 0 && drag_idx > 0) {
								n = app.menu_flick_jump_idx;
							} else {
								n += drag_idx * drag_dir;
							}
							posX += 960 * (drag_idx * drag_dir);
							posY = sub_i;
							// Banner pattern 495 plus the page's category.
							draw_ptn(app , (460 + 35) + gatya_category_tbl[eq , n], posX + KEY_ALL_WORK_IDX, posY + 84);
							// Categories 0 and 1 draw the same two image buttons: i = 0 for a
							// single draw and i = 1 for the ten-draw. During the event the single
							// button uses pattern 500, and the ten-draw button is dimmed to
							// KEY_DIR_16 and gets no tap key.
							if(gatya_category_tbl[eq , n] == 0) {
								for (i = 0; i < 2; i++) {
									k = 100;
									// The button under the sub-cursor is tinted only when
									// sys_save[KEY_DIR_17] is set and isActiveGatyaIcom is true.
									if(app.selCurSubPos == i && app.sys_save[KEY_DIR_17] != 0 && isActiveGatyaIcom()) {
										k = icade_col_par_get(0);
									}
									if(i == 1 && app.gatya_event_flg != 0) {
										k = KEY_DIR_16;
									}
									l = 458 + 40 + i;
									if(i == 0 && app.gatya_event_flg != 0) {
										l = 458 + 40 + 2;
									}
									draw_ptn_sub2(app , l, posX + 172, posY + 390 + i * KEY_ALL_WORK_IDX, 100, 100, 0, 100, k, 0, 0, 0, 0, 0, 0);
									// A ticket badge goes on the single button when tickets are
									// held and no event is running. English text is drawn twice,
									// black 1 px down-right and then white, to make a shadow.
									if(i == 0 && GetTicket(app) > 0 && app.gatya_event_flg == 0) {
										draw_ptn_sub2(app, 458 + 40 + 12, posX + 565, 442, 100, 100, 0, 100, k, 0, 0, 0, 0, 0, 0);
										if (!japan) {
											__setColor(app, 0x000000);
											setShadowColor(app, 0);
											drawString_sub(app, " Ticket(s) 1", posX + 565 + KEY_DIR_ANA_ALL + 1, 453, 8);
											__setColor(app, 0xffffff);
											drawString_sub(app, " Ticket(s) 1", posX + 565 + KEY_DIR_ANA_ALL, 452, 8);
										}
									} else {
										if(!japan) {
											// The size setFont returns is kept in j, raised by 4
											// for the English cost text, and set back at the end
											// of the branch.
											j = setFont(0, 999);
											setFont(0, j + 4);
											if(i == 0) {
												if(app.gatya_event_flg == 0) {
													__setColor(app, 0x000000);
													setShadowColor(app, 0);
													drawString_sub(app, "Cost:     100", posX + 565 + 8 + 1, 449, 8);
													__setColor(app, 0xffffff);
													drawString_sub(app, "Cost:     100", posX + 565 + 8, 448, 8);
												}
											} else {
												__setColor(app, 0x000000);
												setShadowColor(app, 0);
												drawString_sub(app, "Cost:     1000", posX + 565 + 8 + 1, 569, 8);
												__setColor(app, 0xffffff);
												drawString_sub(app, "Cost:     1000", posX + 565 + 8, 568, 8);
											}
											setFont(0, j);
										}
									}
									// Tap keys 14 + i are registered only on step 0 with no drag
									// and no dialog.
									if(app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
										if (!(i != 0 && app.gatya_event_flg != 0)) {
											sys_key_req((2 + 12) + i, posX + 172, posY + 390 + i * KEY_ALL_WORK_IDX, 308 * 2, 50 * 2, 1, 2);
										}
									}
								}
							} else if(gatya_category_tbl[eq , n] == 1) {
								for(i = 0 ; i < 2 ; i++) {
									k = 100;
									if(app.selCurSubPos == i && app.sys_save[KEY_DIR_17] != 0 && isActiveGatyaIcom()) {
										k = icade_col_par_get(0);
									}
									if(i == 1 && app.gatya_event_flg != 0) {
										k = KEY_DIR_16;
									}
									l = 458 + 40 + i;
									if(i == 0 && app.gatya_event_flg != 0) {
										l = 458 + 40 + 2;
									}
									draw_ptn_sub2(app , l, posX + 172, posY + 390 + i * KEY_ALL_WORK_IDX, 100, 100, 0, 100, k, 0, 0, 0, 0, 0, 0);
									if(i == 0 && GetTicket(app) > 0 && app.gatya_event_flg == 0) {
										draw_ptn_sub2(app, 458 + 40 + 12, posX + 565, 442, 100, 100, 0, 100, k, 0, 0, 0, 0, 0, 0);
										if (!japan) {
											__setColor(app, 0x000000);
											setShadowColor(app, 0);
											drawString_sub(app, " Ticket(s) 1", posX + 565 + KEY_DIR_ANA_ALL + 1, 453, 8);
											__setColor(app, 0xffffff);
											drawString_sub(app, " Ticket(s) 1", posX + 565 + KEY_DIR_ANA_ALL, 452, 8);
										}
									} else {
										if(!japan) {
											j = setFont(0, 999);
											setFont(0, j + 4);
											if(i == 0) {
												if(app.gatya_event_flg == 0) {
													__setColor(app, 0x000000);
													setShadowColor(app, 0);
													drawString_sub(app, "Cost:     100", posX + 565 + 8 + 1, 449, 8);
													__setColor(app, 0xffffff);
													drawString_sub(app, "Cost:     100", posX + 565 + 8, 448, 8);
												}
											} else {
												__setColor(app, 0x000000);
												setShadowColor(app, 0);
												drawString_sub(app, "Cost:     1000", posX + 565 + 8 + 1, 569, 8);
												__setColor(app, 0xffffff);
												drawString_sub(app, "Cost:     1000", posX + 565 + 8, 568, 8);
											}
											setFont(0, j);
										}
									}
									if(app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
										if (!(i != 0 && app.gatya_event_flg != 0)) {
											sys_key_req((2 + 12) + i, posX + 172, posY + 390 + i * KEY_ALL_WORK_IDX, 308 * 2, 50 * 2, 1, 2);
										}
									}
								}
							} else {
								// Categories other than 0 and 1 use framed text windows labelled
								// from gatya_draw_str[2 + i] in place of image buttons.
								for(i = 0 ; i < 2 ; i++) {
									__setColor(app , 16777215);
									k = 1;
									l = 1;
									if(app.selCurSubPos == i && app.sys_save[KEY_DIR_17] != 0) {
										if(isActiveGatyaIcom()) {
											k |= 16384;
										}
										__setColor(app , 16776960);
									}
									window_draw(app , posX + 172, posY + 390 + i * KEY_ALL_WORK_IDX, 308 * 2, 50 * 2, k, l, 100);
									if(japan) {
										drawString_sub(app, gatya_draw_str[2 + i], posX + 172 + 308, posY + 390 + i * KEY_ALL_WORK_IDX + KEY_DIR_24, 9);
									} else {
										drawString_sub(app, e_gatya_draw_str[2 + i], posX + 172 + 308, posY + 390 + i * KEY_ALL_WORK_IDX + KEY_DIR_24, 9);
									}
									if(app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
										sys_key_req((2 + 12) + i, posX + 172, posY + 390 + i * KEY_ALL_WORK_IDX, 308 * 2, 50 * 2, 1, 2);
									}
								}
							}
						}
						if(app.menu_pos_add_x != 0) {
							req_flush(1);
							g2d_req_init(layer_zoom[cam_layer]);
							clip_enable_flg = true;
						}
						// The page arrows are hidden during the event. Their bobbing stops while
						// isActiveGatyaIcom is false.
						if(app.gatya_event_flg == 0) {
							i = ((app.sysTim / 4) % 4);
							if(!isActiveGatyaIcom()) {
								i = 0;
							}
							draw_ptn_sub2(app , 265, 10 - ((i)), 170 , 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							draw_ptn_sub2(app , 266, 900 + ((i)), 170, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
							if(app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0) {
								sys_key_req(KEY_DIR_SC_UP, 10, 172, KEY_DIR_ANA_ALL, 60, 1, 2);
								sys_key_req(KEY_DIR_SC_DN, 895, 172, KEY_DIR_ANA_ALL, 60, 1, 2);
							}
						}
						// Confirmation dialogs over a dimmed screen. When genFlg is set, the
						// ticket draw shows a ticket prompt. Step 9 shows a prompt whose cost
						// follows the same rules as the continue prompt, and during the event a
						// plain question drawn 16 px lower.
						if(app.selItm == 1 || app.selItm == 9) {
							if(app.dialogFlg == 0) {
								if(app.genFlg != 0) {
									fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
									if(app.kakin_gatya_flg == 1) {
										if(japan) {
											sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ASTER], menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selEqu, 7 << 1, 0);
										} else {
											sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_ASTER], e_menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selEqu, 7 << 1, 0);
										}
										__setColor(app , 16777215);
										if(japan) {
											drawString_sub(app , "ツボチケットを消費して挑戦します。", 480, 227, 9);
											__setColor(app , 16776960);
											drawString_sub(app , "（挑戦するを選択するとツボチケットを消費します。）", 480, 259, 9);
										} else {
											drawString_sub(app , "Use a ticket and do some jar breaking?", 480, 227, 9);
											__setColor(app , 16776960);
											drawString_sub(app , "(Selecting ”Play” uses a Ticket.)", 480, 259, 9);
										}
									}
								} else if(app.selItm == 9) {
									fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
									if(japan) {
										sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_SHARP], menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu, 7 << 1, 0);
									} else {
										sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_SHARP], e_menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu, 7 << 1, 0);
									}
									if(app.kakin_gatya_flg == 1) {
										if(japan) {
											__setColor(app , 16777215);
											drawString_sub(app , "ツボチケットを消費して挑戦します。", 480, 227, 9);
											__setColor(app , 16776960);
											drawString_sub(app , "（挑戦するを選択するとチケットを消費します。）" , 480, 259, 9);
										} else {
											__setColor(app , 16777215);
											drawString_sub(app , "Use a ticket and do some jar breaking?", 480, 227, 9);
											__setColor(app , 16776960);
											drawString_sub(app , "(Selecting ”Play” uses a Ticket.)" , 480, 259, 9);
										}
									} else {
										__setColor(app , 16777215);
										if(app.gatya_event_flg == 0) {
											if(GetTicket(app) > 0 && app.gatya_renzoku_flg == 0) {
												if(japan) {
													s = "チケットを消費して１回挑戦します。";
													drawString_sub(app , s , 480, 227, 9);
													__setColor(app , 16776960);
													drawString_sub(app , "（挑戦するを選択するとチケットを消費します。）" , 480, 259, 9);
												} else {
													s = "Use a ticket and play Jar Breakers once?";
													drawString_sub(app , s, 480, 227, 9);
													__setColor(app , 16776960);
													drawString_sub(app , "(Selecting ”Play” uses a Ticket.)", 480, 259, 9);
												}
											} else {
												if(app.kakin_gatya_mode == 0) {
													if(japan) {
														if(app.gatya_renzoku_flg == 0) {
															s = string.Format("{0}ジェムを消費して１回挑戦します。", get_str_large_num(app , gatya_price_tbl[app.selOpt] , 1));
														} else {
															s = string.Format("{0}ジェムを消費して{1}回挑戦します。", get_str_large_num(app , gatya_10_price_tbl[1] , 1), get_str_large_num(app , 10 + 1 , 1));
														}
													} else {
														if(app.gatya_renzoku_flg == 0) {
															s = string.Format("Use {0} Gems and play Jar Breakers once?", get_str_large_num(app , gatya_price_tbl[app.selOpt] , 1));
														} else {
															s = string.Format("Use {0} Gems and play Jar Breakers 11 times?", get_str_large_num(app , gatya_10_price_tbl[1] , 1), get_str_large_num(app , 10 + 1 , 1));
														}
													}
												} else {
													if(japan) {
														if(app.gatya_renzoku_flg == 0) {
															s = string.Format("{0}ジェムを消費して１回挑戦します。", get_str_large_num(app , gatya_price_tbl[3] , 1));
														} else {
															s = string.Format("{0}ジェムを消費して{1}回挑戦します。", get_str_large_num(app , gatya_10_price_tbl[2] , 1), get_str_large_num(app , 10 + 1 , 1));
														}
													} else {
														if(app.gatya_renzoku_flg == 0) {
															s = string.Format("Use {0} Gems and play Jar Breakers once?", get_str_large_num(app , gatya_price_tbl[3] , 1));
														} else {
															s = string.Format("Use {0} Gems and play Jar Breakers 11 times?", get_str_large_num(app , gatya_10_price_tbl[2] , 1), get_str_large_num(app , 10 + 1 , 1));
														}
													}
												}
												
												drawString_sub(app , s, 480, 227, 9);
												__setColor(app , 16776960);
												if(japan) {
													drawString_sub(app , "（挑戦するを選択するとジェムを消費します。）" , 480, 259, 9);
												} else {
													drawString_sub(app , "(Selecting ”Play” uses Gems.)" , 480, 259, 9);
												}
											}
										} else {
											__setColor(app , 16777215);
											if(japan) {
												drawString_sub(app , "挑戦しますか？", 480, 227 + 16 , 9);
											} else {
												drawString_sub(app , "Play Jar Breakers?", 480, 227 + 16 , 9);
											}
										}
									}
								}
							}
						}
					}
				}
			} else if(app.selGrp == 2) {
				// Purchase group: drawPointIn gets 0 while ads are active and 1 otherwise. Group 3
				// passes 2.
				if(isActiveKoukoku(app)) {
					j=0;
				} else {
					j=1;
				}
				drawPointIn(app , j);
			} else if(app.selGrp == 3) {
				drawPointIn(app , 2);
			} else if(app.selGrp == 4) {
			} else if(app.selGrp == 5) {
				// Review prompt: the window is 158 px tall when title_jump is 0 so it can hold the
				// two extra lines about saving first, and 62 px otherwise.
				if(app.title_jump == 0) {
					window_draw(app, 6, 130/2*2, 948*1, (158 * 1), 0x1, 1, 100);
				} else {
					window_draw(app, 6, 130/2*2, 948*1, 62, 0x1, 1, 100);
				}
				__setColor(app , 16777215);
				if(japan) {
					drawStringCenter("このアプリのレビューを書いてみませんか？",480, 138);
					drawStringCenter("あなたのご意見・ご感想はゲームの発展に役立てられます！",480, 162);
				} else {
					drawStringCenter("Come write a review!", 480, 138);
					drawStringCenter("Your ideas will help make our games even better!", 480, 162);
				}
				if (app.title_jump == 0) {
					if(japan) {
						drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に",480, 234);
						drawStringCenter("移行し､セーブ完了後に通信を行います。",480, 258);
					} else {
						drawStringCenter("Selecting ”Write a review” will take you to the save", 480, 234);
						drawStringCenter("screen and after saving a transmission will occur.", 480, 258);
					}
				}
				// Two buttons 90 px apart from y 320. The one matching selAsk gets the 0x4000 bit,
				// and each gets key 14 + i.
				for(i = 0 ; i < 2 ; i++) {
					__setColor(app , 16777215);
					setShadowColor(app , 0);
					j = KEY_DIR_2;
					k=0;
					if(app.selAsk == i) {
						__setColor(app , 16776960);
						j |= 0x4000;
						k = 3;
					}
					draw_win_cur_area(app , 138, (320 + i * 45 * 2), 684, 80, j, k,100, 14 + i);
					if(japan) {
						drawString_sub(app , k4_str[i] , 480, 348 + i * 45 * 2, 9);
					} else {
						drawString_sub(app , e_k4_str[i] , 480, 348 + i * 45 * 2, 9);
					}
					
				}
			}
        }
    }
}
