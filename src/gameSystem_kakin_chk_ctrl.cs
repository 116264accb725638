/*
 * Runs one frame of the paid shop and gacha screen, moving state kept in fields of the GameLib
 * object rather than returning anything. It first polls the purchase thanks dialog and the
 * background point request, and locks touch input while either is active. It then either hands the
 * frame to menu_ctrl or branches on selSys (0 for choosing a group, 1 for working inside one) and
 * selGrp. Inside the gacha group, selItm picks the page, selAsk, selEqu and selPos hold cursors,
 * and genCnt steps through the result display. Both the early-return path and the normal end call
 * returnLockJoy, pairing the checkLockJoy made at the start.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Called once per frame with the shared game state; every result is a change to app fields,
	/// sound requests or dialogs.
	/// </summary>
	void kakin_chk_ctrl(GameLib app)
	{

		int i;
		int j, k, l, m, n, idx;
		// tempSelAsk mostly works as a "confirm now" flag: a tap on an entry that is already
		// selected sets it to 1, so the same code path runs as for the SELECT key. In several
		// places it is reused as a plain scratch value, such as a bound, a packed result or a
		// write offset.
		int tempSelAsk=0;

		//ショップ購入待ち完了処理
		//購入待ち完了うけとり
		checkRequestThanksDialog(app);
		// Both checks run before checkLockJoy so that the lock decision uses the wait and dialog
		// states as updated in this same frame.
		checkWaitGoKakinPointThread(app);
		///タッチロック
		checkLockJoy(app, (isWaitGoKakinPointThread()||isDrawThanksDialog()));
		
		// This cptDrw bit is set again on every frame this controller runs; the event-gacha exit
		// path further down is where it is cleared.
		app.cptDrw |= 67108864;
		
		// While a menu is open outside shop-flag mode, menu_ctrl owns the frame. returnLockJoy
		// must still run before returning so that it pairs with the checkLockJoy above.
		if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0) {
			menu_ctrl(app);
			returnLockJoy(app);
			return;
		}
		// selSys 0 is the group-choice screen, and selGrp is the highlighted group there.
		if (app.selSys == 0) {
			// SOFT1 leaves the shop. With kakin_shop_flg at 0 it writes scr_hensu[276]=1 and
			// [277]=0; otherwise it sets kakin_shop_flg to 99. The same split appears again under
			// the jewel shop page.
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, KEY_DIR_10, 1);
				if (app.kakin_shop_flg == 0) {
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				} else {
					app.kakin_shop_flg = 99;
				}
				app.not_flip_cnt = 1;
			} else if (app.sys_save[KEY_DIR_ASTER] == 0) {
				if ((app.joyTrg & 17408L) != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					app.sys_save[KEY_DIR_ASTER] = 1;
					data_idx_save(app, app.sys_save, 0, 0, 320);
					menu_kakin_save_init(app);
				}
			}
			else {
				//購入タイプ選択
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 507904L) != 0) {
					idx = get_sc_key_idx(app.joyTrg & 507904L);
					if(app.selGrp!=idx) {
						app.selGrp = idx;
						kakin_sel_ctrl_init(app, app.selGrp);
						snd_req_sub(app, KEY_DIR_9, 1);
					}else{
						tempSelAsk=1;
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
					// Group 2 can be entered only while kakin_dat_get is under 15000. For example,
					// at 15000 or more the confirm is dropped without a sound.
					if (app.selGrp != 2 || kakin_dat_get(app) < 15000) {
						snd_req_sub(app, KEY_DIR_10, 1);
						// These are the defaults on entering any group: page 0 and selAsk 1. The
						// gacha and group 4 branches below then return selSys to 0.
						app.sftKeyChg = 3;
						app.selSys = 1;
						app.selItm = 0;
						app.selAsk = 1;
						if (app.selGrp == 0) {
							///ジュエルショップ
							app.selCurSubPos=0;
							shop_menu_make(app, 9, 0);
							// tap_key_select ends up true only when the SELECT bit was set this
							// frame. It stays false when the confirm came only from a repeated
							// tap.
							app.tap_key_select = false;
							if((app.joyTrg & _KEY_DIR_SELECT) != 0){
								app.tap_key_select = true;
							}
							//購入可能項目を決める
							changePhaseItemShop(app);
						} else if (app.selGrp == 1) {
							///ガチャ
							app.selItm = 0;
							// Gacha entry puts selSys back to 0, so selOpt copies that 0, and
							// selUse copies selGrp (1). The page itself is then started by
							// changePhaseKakinShop(app, 1).
							app.kakin_gatya_flg = 1;
							app.selSys = 0;
							app.selOpt = app.selSys;
							app.selUse = app.selGrp;
							app.selCurSubPos = 0;
							app.selBtl = 0;
							app.itemIdxSta = 0;
							app.kakin_gatya_level = 0;
							// The first test that matches wins. Level 2 needs scr_hensu[KEY_DIR_7]
							// >= KEY_DIR_1; otherwise level 1 needs scr_hensu[KEY_DIR_6] >= 195;
							// otherwise the level stays 0.
							if (app.scr_hensu[KEY_DIR_7] >= KEY_DIR_1) {
								app.kakin_gatya_level = 2;
							} else if (app.scr_hensu[KEY_DIR_6] >= 195) {
								app.kakin_gatya_level = 1;
							}
							changePhaseKakinShop(app, 1);
						} else if (app.selGrp == 2 || app.selGrp == 3) {
							///継続店・復活店
							///出現チェック
							//ビット計算
							idx = getBitSysKakinPointIn(app.selGrp);
							// The bit from getBitSysKakinPointIn(selGrp) is tested against
							// sys_save[109] after a cast to sbyte. When the bit is clear, nothing
							// is requested and selSys stays at 1.
							if((app.sys_save[109] & (sbyte)idx) != 0){
								//リクエスト開始
								requestGoKakinPointThread(app, app.selGrp, -1);
							}
						} else if (app.selGrp == 4) {
							///配信ガチャ
							app.selSys = 0;
						}
					}
				} 
				else {
					//様子を選ぶ
					app.selGrp = (sbyte)sel_ctrl(app, true);
					if (app.selGrp > 1) {
						if (app.selGrp == 2) {
							//継続店
							app.selGrp = 0;
						} else if (app.selGrp == 4) {
							//配信ガチャ
							app.selGrp = 1;
						}
						kakin_sel_ctrl_init(app, app.selGrp);
					}
				}
			} 
		}
		else if (app.selSys == 1) {
			// Jewel shop: selItm 0 is its list page, 1 a yes/no prompt, and 2 to 4 the
			// confirmation pages.
			if (app.selGrp == 0) {
				if (app.selItm == 0) {
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						if (app.kakin_shop_flg == 0) {
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.sftKeyChg = 0;
						} else {
							app.kakin_shop_flg = 99;
						}
						app.not_flip_cnt = 1;
					} else if ((app.joyTrg & 17408L) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selItm = 2;
						app.selAsk = 0;
						// This snapshot of the point total, together with the copy of 2000 scr_flg
						// entries into mem_flg_btl, is what the prompt on page 1 compares against
						// to see whether a purchase changed the points.
						app.keep_kakin_point = kakin_dat_get(app);  ///保存条件してフラグを戻す
						for (i = 0;i < 2000; i++) {
							app.mem_flg_btl[i] = app.scr_flg[i];
						}
					}
				}
				else if (app.selItm == 1) {
					// SOFT1 on the prompt sets tempSelAsk to 2, which forces selAsk to 1 ("no")
					// further down.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
						tempSelAsk = 2;
					}

					// The tap is ignored when SOFT1 already set tempSelAsk. Otherwise it picks one
					// of the two choices, and a second tap on the same choice confirms it.
					if ((app.joyCnt & 1225L) == 0 && tempSelAsk == 0 && (app.joyTrg & 49152L) != 0) {
						i = get_sc_key_idx(app.joyTrg & 49152L);
						if (app.selAsk != i) {
							app.selAsk = i;
							snd_req_sub(app, KEY_DIR_9, 1);
						}else{
							tempSelAsk=1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
						if(tempSelAsk == 2){
							app.selAsk=1;
							snd_req_sub(app, KEY_DIR_10, 1);
						}else{
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						// selAsk 0 goes to confirmation page 2. Otherwise, if the points differ
						// from the snapshot taken when page 2 was first entered, the page becomes
						// 5 with selAsk 1; if they are equal, control returns to group choice.
						if (app.selAsk == 0) {
							app.selItm = 2;
							app.sftKeyChg = 3;
						}else if (app.keep_kakin_point != kakin_dat_get(app)) {
							app.selItm = 5;
							app.selAsk = 1;
							app.sftKeyChg = 3;
						} else {
							app.sftKeyChg = 4;		  ///選択解除待ち
							app.selSys=0;							  ///様子を戻す
							kakin_sel_ctrl_init(app, app.selGrp);
						}
					} else if ((app.joyTrg & 9L) != 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selAsk++;
						app.selAsk &= 1;
					}
				}
				else if (app.selItm >= 2 && app.selItm <= 4) {	///確認中
					// Pages 2 to 4 are driven by select_shop_item with the same 9 that was passed
					// to shop_menu_make when the shop opened.
					select_shop_item(app, 9);
				}
			}
			else if (app.selGrp == 1) {
				
				// Gacha pages by selItm: 8 mode choice, 1 and 7 pull count, 9 ticket confirmation,
				// 6 blocked notice, 4 contents viewer, 3 event text, 5 draw and result, and any
				// other value the main list.
				switch (app.selItm) {
					case 8:
						//ガチャを回すページ
						if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {
							i = get_sc_key_idx(app.joyTrg & 49152L);
							if(app.kakin_gatya_mode!=i) {
								app.kakin_gatya_mode = (byte)i;
								snd_req_sub(app, KEY_DIR_9, 1);
							}else{
								tempSelAsk=1;
							}
						}

						if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
							snd_req_sub(app, KEY_DIR_10, 1);
							app.selSys = 0;
							app.sftKeyChg = 4;		  ///選択解除待ち
							kakin_sel_ctrl_init(app, app.selGrp);
						}else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							//購入メニューへ戻る
							app.selItm = 0;
							app.selAsk = 0;
						} else if ((app.joyCnt & 9L) != 0) {
							snd_req_sub(app, KEY_DIR_9, 1);
							app.kakin_gatya_mode++;
							app.kakin_gatya_mode &= 1;
						}
					break;
				
					case 1:
					case 7:
						// Page 7 becomes page 1 in the same frame, and the rest of this case then
						// runs as page 1. selOpt is restored from kakin_gatya_level only for mode
						// 0 with kakin_gatya_flg 2.
						if(app.selItm == 7){
							///ここで状態を戻す。
							if(app.kakin_gatya_mode==0 && app.kakin_gatya_flg == 2){
								app.selOpt=app.kakin_gatya_level;
							}
							app.selItm = 1;
						}
						// Input on this page is read only while genFlg is nonzero.
						if (app.genFlg == 0) {
						}
						else{
							///ガチャを開始
							if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 114688L) != 0) {
								app.selEqu = get_sc_key_idx(app.joyTrg & 114688L);
								tempSelAsk=1;
							}
							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
								snd_req_sub(app, KEY_DIR_10, 1);
								app.genFlg = 0;
								app.selEqu = 0;
								app.selItm = 0;
							} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
								//ここで、条件を満たした場合だけ、抜けるよう変更
								app.joyTrg &= ~1024L;
									
								snd_req_sub(app, KEY_DIR_10, 1);
								app.genFlg = 0;
								// selEqu 0 closes the page. For 1 or more, kakin_gatya_flg 1 or an
								// event draws straight away on page 5; otherwise the ticket page 9
								// opens, where choosing 2 also sets gatya_renzoku_flg and selEqu
								// is reset to 1.
								if (app.selEqu == 0) {
									app.selEqu=0;
									//閉じる
									app.selItm = 0;
								}else if(app.selEqu >= 1){
									//リクエスト開始
									tempSelAsk = 0;
									if(tempSelAsk == 0){
										if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0) {
											app.selItm = 5;
											app.genCnt = 0;
											app.selEqu = 0;
											//結果抽選
											app.gatya_rare=gatya_play(app, app.kakin_gatya_flg, out app.selUse,false);
										} else {
											///券のページへ
											app.selItm = 9;
											if (app.selEqu == 2) {
												app.gatya_renzoku_flg = 1;
											}
											app.selEqu = 1;
										}
									}
								}

							} else if ((app.joyCnt & 128L) != 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selEqu--;
								if (app.selEqu < 0) {
									if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0) {///ツボ or イベント
										app.selEqu = 1;
									} else {///武具リング
										app.selEqu = 2;
									}
								}
							} else if ((app.joyCnt & 64L) != 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selEqu++;
								if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0) {	///ツボ or イベント
									tempSelAsk=1;
								}else{	///武具リング
									tempSelAsk=2;
								}
								if (app.selEqu > tempSelAsk) {
									app.selEqu = 0;
								}
							}
						}
						break;
					// On the ticket page, idx is reused as a "leave" flag. It is set by SOFT1, or
					// by confirming while selEqu is 0.
					case 9:
						//券のページ
						if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {
							app.selEqu = get_sc_key_idx(app.joyTrg & 49152L);
							tempSelAsk=1;
						}

						idx=0;
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							idx=1;
						}else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
							///ここで、条件を満たした場合だけ、抜けるよう変更
							app.joyTrg &= ~1024L;
								
							snd_req_sub(app, KEY_DIR_10, 1);
							// Only selEqu 1 starts the draw, on page 5 with genCnt 0; selEqu 0
							// acts as cancel.
							if (app.selEqu == 1) {
								
								app.selItm = 5;
								app.genCnt = 0;
								app.selEqu = 0;
								//結果抽選
								app.gatya_rare=gatya_play(app,app.kakin_gatya_flg, out app.selUse,false);
							} else {
								idx=1;
							}
						} else if ((app.joyCnt & 192L) != 0) {
							snd_req_sub(app, KEY_DIR_9, 1);
							app.selEqu++;
							app.selEqu &= 1;
						}

						// Leaving clears the multi-pull flag so that a later single pull is not
						// treated as a multi-pull.
						if(idx!=0){///やめたい
							app.gatya_renzoku_flg=0;
							app.genFlg = 0;
							app.selEqu = 0;
							app.selItm = 0;
						}
					break;
					case 6:
						//もらったページ
						if (app.genCnt > 0) {
							app.genCnt--;
						}
						else if ((app.joyTrg & 17664L) != 0) {//何かボタン
							snd_req_sub(app, KEY_DIR_10, 1);
							app.selItm = 0;
							app.kakin_gatya_flg = 1;
							app.genFlg = 0;
							app.selEqu = 0;
						}
					break;
					// In the contents viewer, idx is the page count taken from mnuMax, and j=1
					// selects the row of gatya_category_tbl that is read.
					case 4:
						//ガチャの中身
						idx=app.mnuMax;
						j=1;///武具
						
						// menu_flick_chk returns 0 when there is no flick, in which case the
						// page-window tap is handled. Return values 2 and 3 wrap to the first and
						// last page. The touch control returns a 1-based page number: a different
						// page flicks to it, and the current page only resets the touch state.
						tempSelAsk=menu_flick_chk(app, app.itemIdxSta, idx - 1);
						if (tempSelAsk == 0) {
							tempSelAsk = page_window_touch_ctrl(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, idx, app.itemIdxSta);
							if(tempSelAsk > 0){
								if((tempSelAsk - 1) != app.itemIdxSta){
									snd_req_sub(app, KEY_DIR_10, 1);
									menu_flick_set(app, tempSelAsk - 1, app.itemIdxSta, 1, 0);
								}else{
									page_window_touch_init(app);
								}
							}
						}else if(tempSelAsk == 2){
							menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
						}else if(tempSelAsk == 3){
							menu_flick_set(app, idx - 1, app.itemIdxSta, 1, 1);
						}
						
						
						//ページ作成
						if(tempSelAsk == 0){	
							///移動による描画切替新規作成
							m=app.selOdr;
							///上下に移動できる場合
							if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 507904L) != 0) {///前移動できる時
								app.selOdr = get_sc_key_idx(app.joyTrg & 507904L);
							}
							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
								snd_req_sub(app, KEY_DIR_10, 1);
								app.selItm = 0;
								app.kakin_gatya_flg = 1;
								app.selAsk = app.selSubMnu;
								app.itemIdxSta = app.selEqu;
							} else if ( idx > 1) {
								///方向キーによる移動
								if((app.joy & DEF_KEY_MOVE) == 0){
									// The soft keys 106 and 107 are injected as SC_UP and SC_DN in
									// joyTrg only while no DEF_KEY_MOVE bit is held.
									if(IsButtonDownSoftKey(true,106)){
										app.joyTrg|=_KEY_DIR_SC_UP;
									}else if(IsButtonDownSoftKey(true,107)){
										app.joyTrg|=_KEY_DIR_SC_DN;
									}
								}
								// When a page exists in the chosen direction, menu_pos_spd_x of ±1
								// starts the slide. At an edge the view wraps to the far end
								// instead; for example, with 3 pages, pressing next on page 2
								// flicks to page 0.
								if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {///前移動できる時
									snd_req_sub(app, KEY_DIR_9, 1);
									if (app.itemIdxSta > 0) {
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = 1;
									} else {
										menu_flick_set(app, idx - 1, app.itemIdxSta, 1, 1);
									}
								} else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {///後
									snd_req_sub(app, KEY_DIR_9, 1);
									if (app.itemIdxSta < idx - 1) {
										app.menu_pos_add_x = 0; app.menu_pos_spd_x = -1;
									} else {
										menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
									}
								}
							}
							///切替
							if (m != app.selOdr) {
								snd_req_sub(app, KEY_DIR_9, 1);

								// selOpt is chosen by category: 0 gives kakin_gatya_level + 1, 1
								// gives 1, and anything else gives 0. This value is the first
								// index into the item and rarity tables below.
								if (gatya_category_tbl[j, app.selEqu] == 0) {///武具
									app.selOpt = app.kakin_gatya_level + 1;
								} else if (gatya_category_tbl[j, app.selEqu] == 1) {////アミュレット
									app.selOpt = 1;
								} else {
									app.selOpt = 0;
								}
								tempSelAsk = app.selOdr;
								app.have_item_list_max = 0;
								app.mnuMax = 0;
								for (i = 0; i < KEY_DIR_2; i++) {
									app.shop_price_list[i] = 0;	///価格格納に使う
								}
								// Each rarity row i is copied to have_item_list starting at
								// i*KEY_DIR_6, and shop_price_list[i] counts its entries. Only
								// rows with a positive gatya_rare_tbl[0] entry add to mnuMax.
								if (gatya_category_tbl[j, app.selEqu] == 0 || gatya_category_tbl[j, app.selEqu] == 2) {///武具かリング
									for (i = 0; i < gatya_item_tbl[app.selOpt][tempSelAsk].Length; i++) {
										///値段を固定値とする。
										idx = 0;
										for (n = 0; n < gatya_item_tbl[app.selOpt][tempSelAsk][i].Length; n++) {
											app.have_item_list[app.have_item_list_max + idx] = gatya_item_tbl[app.selOpt][tempSelAsk][i][n];
											app.shop_price_list[i]++;
											idx++;
										}
										app.have_item_list_max = (short)((i + 1) * KEY_DIR_6);
										if (gatya_rare_tbl[0][app.selOpt][i] > 0) {
											app.mnuMax++;
										}
									}
									gatya_item_draw_cnt = 2;///1ページに2個表示
									// Two items are shown per page, so the page count is i/2
									// rounded up; for example, 5 rows give (5+1)/2 = 3 pages.
									// Pages beyond the first are added to mnuMax.
									gatya_item_page = (i + (gatya_item_draw_cnt - 1)) / gatya_item_draw_cnt;
									app.mnuMax +=(short)(gatya_item_page - 1);
								}
								else {
									//全部作る
									for (l = 0; l < gatya_seed_item_tbl[app.selOpt].Length; l++) {
										idx = 0;
										for (i = 0; i < gatya_seed_item_tbl[app.selOpt][l].Length; i++) {
											for (n = 0; n < gatya_seed_item_tbl[app.selOpt][l][i].Length; n++) {
												app.have_item_list[tempSelAsk + n] = gatya_seed_item_tbl[app.selOpt][l][i][n];
											}
											for (; n < 7; n++) {
												app.have_item_list[tempSelAsk + n] = -1;
											}
											app.have_item_list_max++;
											tempSelAsk = app.have_item_list_max * 7;
											idx++;
										}
										// A group's entry count goes into shop_price_list[l], and
										// the group counts toward mnuMax, only when its
										// gatya_rare_tbl[3] value is positive.
										if (gatya_rare_tbl[3][app.selOpt][l] > 0) {
											app.shop_price_list[l] = idx;
											app.mnuMax++;
										}
									}
								}
								
								// The flick and touch state are reset after the rebuild so that no
								// slide or tap carries over to the new list.
								menu_flick_init(app);
								page_window_touch_init(app);
							}
						}
						///フリックにより制御しているならば、return
						tempSelAsk=menu_flick_ctrl(app, ref app.itemIdxSta, 1);
						if(tempSelAsk!=0 && app.menu_flick_jump_idx>=0){
							app.itemIdxSta=app.menu_flick_jump_idx;
							app.menu_flick_jump_idx=-1;
						}
					break;
					// The event text page only listens for SOFT1, which returns to the list with
					// kakin_gatya_flg back at 1.
					case 3:
						///イベント中
						if((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							app.selItm  = 0;
							app.kakin_gatya_flg = 1;
						}
					break;
					// Result page phases: genCnt 0 plays the draw effect, 1 shows what was won,
					// and any larger value shows the continue prompt held in selPos.
					case 5:
						///結果表示待ち
						if (app.genCnt == 0) {
							// While an effect is pending, a tap in mask 263424 skips it by
							// destroying the effect objects and clearing the effect and
							// camera-shake state, then moving to genCnt 1.
							if (req_efe_idx != 0) {
								///タップで演出をスキップ
								if ((app.joyTrg & 263424L) != 0) {
									snd_req_sub(app, KEY_DIR_10, 1);
									draw_2d_req_init(app);
									string[][][] efe_name_tbl = new string[][][]{
										new string[][]{new string[]{"ef411", "ef412"}, new string[]{"ef413", "ef417"}, new string[]{"ef414", "ef422"}, new string[]{"ef415", "ef427"}, new string[]{"ef416", "ef432"}},
										new string[][]{new string[]{"ef406", "ef412"}, new string[]{"ef407", "ef417"}, new string[]{"ef408", "ef422"}, new string[]{"ef409", "ef427"}, new string[]{"ef410", "ef432"}}
									};
									// The offset is 1 unless kakin_gatya_flg is 1, which shifts
									// the row by one rarity. For example, mode 0, rarity 2 and
									// flag 2 select the fourth pair in the first block.
									int efe_ofs = 0;
									if (app.kakin_gatya_flg != 1) {
										efe_ofs = 1;
									}
									for (i = 0; i < efe_name_tbl[app.kakin_gatya_mode][app.gatya_rare + efe_ofs].Length; i++) {
										// The lookup appends "(Clone)" because Unity gives that
										// suffix to instantiated copies. A name that is not found
										// returns null and is skipped.
										GameObject efe_obj = GameObject.Find(efe_name_tbl[app.kakin_gatya_mode][app.gatya_rare + efe_ofs][i] + "(Clone)");
										if (efe_obj != null) {
											UnityEngine.Object.Destroy(efe_obj);
										}
									}
									req_efe_idx = 0;
									req_efe_idx2 = 0;
									req_star3_efe_delete = false;
									cam_shake_set_id = -1;
									cam_shake_flg = false;
									cam_shake_time = 0;
									app.genCnt = 1;
									if(GatyaObject!=null){
										GatyaObject.EndAnimation();
									}
								}
							} else if (GatyaObject == null) {
								app.genCnt = 1;
							}
							// The result text is built in the same frame that genCnt becomes 1, so
							// it is ready before the next key press is read.
							if (app.genCnt == 1) {
								//獲得したアイテムを作成。
								//個数表示
								if (app.kakin_gatya_mode == 0) {///武器
									//連続武器？
									if(app.renzoku_wep_idx_save[0] >= 180){///防具
										if(japan) {
											app.code_put_work_str[0]=string.Format("{0}を手に入れました！防御値{1}",item_nam_tbl[app.renzoku_wep_idx_save[0]],get_str_large_num(app,amr_def_tbl[app.renzoku_wep_idx_save[0]-180],1));
										}else{
											app.code_put_work_str[0]=string.Format("{0} received! DEF {1}",e_item_nam_tbl[app.renzoku_wep_idx_save[0]],get_str_large_num(app,amr_def_tbl[app.renzoku_wep_idx_save[0]-180],1));
										}
									}else{
										// The weapon is unpacked from scr_hensu[1700 + selUse]:
										// the low byte plus 100 gives i, and the next byte gives
										// j. For example, 0x0305 gives i = 105 and j = 3.
										i = (short)((app.scr_hensu[1700 + app.selUse] & 255)) + 100;
										j = (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 255);
										if(japan) {
											app.code_put_work_str[0]=string.Format("{0}を手に入れました！攻撃値{1}",get_wep_name_code(app, i, get_wep_param(app, j, 1), get_wep_slot_num(app, j),0),get_str_large_num(app,get_wep_atk(app, i,j,3,0),1));
										}else{
											app.code_put_work_str[0]=string.Format("{0} received! ATK {1}",get_wep_name_code(app, i, get_wep_param(app, j, 1), get_wep_slot_num(app, j),0),get_str_large_num(app,get_wep_atk(app, i,j,3,0),1));
										}
									}
								}else{
									///一応全部ぶんを用意しておく。
									idx = 0;
									// generate_data holds the count at index 0, then pairs of item
									// and amount at 2+2i and 3+2i. For a multi-pull, these are
									// refilled from the renzoku_* saves for selUse first.
									if(app.gatya_renzoku_flg!=0){
										app.generate_data[0]=(short) app.renzoku_wep_idx_save[app.selUse];
										for (i = 0; i < app.generate_data[0]; i++) {///最大で11
											if (japan) {
												app.code_put_work_str[i] = item_nam_tbl[app.renzoku_item_no_save[app.selUse,i]];
											}else{
												app.code_put_work_str[i] = e_item_nam_tbl[app.renzoku_item_no_save[app.selUse,i]];
											}
											app.generate_data[3 + (i * 2)]=app.renzoku_item_num_save[app.selUse,i];
										}
									}else{
										for (i = 0; i < app.generate_data[0]; i++) {///最大で11
											if (japan) {
												app.code_put_work_str[i] = item_nam_tbl[app.generate_data[2 + (i * 2)]];
											}else{
												app.code_put_work_str[i] = e_item_nam_tbl[app.generate_data[2 + (i * 2)]];
											}
										}
									}
								}
							}
						}
						else if (app.genCnt == 1) {
							// Any key in mask 17664 moves on from the shown result.
							if ((app.joyTrg & 17664L) != 0) {
								snd_req_sub(app, KEY_DIR_10, 1);
								//リクエスト開始
								tempSelAsk = 0;
								if(tempSelAsk == 0){
									// When the event gacha ends, it leaves the whole shop: the
									// flags are cleared, scr_hensu 276/277 are written, and the
									// cptDrw bit set at the top of this method is removed.
									if(app.gatya_event_flg!=0){
										app.selSys=0;
										app.kakin_gatya_flg=0;
										app.kakin_shop_flg=0;
										app.gatya_event_flg = 0;///イベントガチャ終わり発行
										app.genFlg = 0;
										app.scr_hensu[276] = 1;
										app.scr_hensu[277] = 0;
										app.cptDrw &= ~67108864;
										app.not_flip_cnt=1;
									}else if(app.kakin_gatya_mode==0){
										//武器がいっぱい
										if(get_have_wep_num(app)>=get_now_wep_have_max(app)){
											app.selItm=6;///獲得表示中
											app.genFlg=1;
											app.genCnt=5;///スキップ無効
											app.sftKeyChg=3;
											
										}else{
											app.genCnt = 2;
											app.selPos = 0;
										}
									}else{
										///リングがいっぱい
										m=get_have_seed_max(app, app.kakin_gatya_flg - 1, 1);
										if(m!=0){
											app.selItm=6;///獲得表示中
											app.genFlg=1;
											app.genCnt=5;///スキップ無効
											app.sftKeyChg=3;
											
										}else{
											app.genCnt = 2;
											app.selPos = 0;
										}
									}
								}
							}
						}
						else {
							///続けるかの選択肢を処理する
							///行動選択
							if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {
								app.selPos = (short)get_sc_key_idx(app.joyTrg & 49152L);
								tempSelAsk=1;
							}
							if ((app.joyTrg & 1280L) != 0 || tempSelAsk != 0) {
								///ここで、条件を満たした場合だけ、抜けるよう変更
								app.joyTrg &= ~1024L;
								
								snd_req_sub(app, KEY_DIR_10, 1);
								// Another pull runs only when selPos is 1 and SOFT1 was not
								// pressed; everything else falls to the quit branch, which clears
								// the multi-pull state and returns to page 0.
								if (((app.joyTrg & (_KEY_DIR_SOFT1)) == 0) && app.selPos == 1) {
									if (app.gatya_renzoku_flg != 0) {
										if (app.kakin_gatya_mode == 0) {
											///ツボ券
											if (app.kakin_gatya_flg == 1 && (get_have_item_num(app,360,0) - gatya_10_price_tbl[0]) < 0) {
												app.dialogFlg = 4;
												if(japan) dialog(app, "ツボチケットが足りません！");
												else dialog(app, "Insufficient tickets!");
												app.not_flip_cnt = 1;
											}else if ((get_have_wep_num(app) + gacha_renzoku_max_get(app)) > get_now_wep_have_max(app)) {///
												app.dialogFlg = 4;
												if(japan) dialog(app, "武器が持ちきれません！");
												else dialog(app, "Cannot carry anymore weapons!");
												app.not_flip_cnt = 1;
											} else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_10_price_tbl[1]) {
												app.dialogFlg = 4;
												if(japan) {
													app.diaSubStr=string.Format("【武具練成】{0}回でジェム{1}個必要です。",get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
													dialog(app, "ジェムが足りません！");
												}else {
													app.diaSubStr = string.Format("{1} Gems are required to play {0} times.",get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
													dialog(app, "Insufficient Gems!");
												}
												app.not_flip_cnt = 1;
											} else {
												///発生処理
												app.selItm = 5;
												app.genFlg = 0;
												app.genCnt = 0;
												app.selEqu = 0;
												//結果抽選
												app.gatya_rare=gatya_play(app,app.kakin_gatya_flg, out app.selUse,false);
											}
										}else{
											///リング券
											m=get_have_seed_max(app,app.kakin_gatya_flg - 1,11);
											if(m!=0){
												app.dialogFlg = 4;
												if(japan) {
													app.diaSubStr="可能性があります！";
													if(((m>>KEY_DIR_2)&65535)>1)
														dialog(app, item_nam_tbl[(m&65535)]+"等が持ちきれなくなる");
													else
														dialog(app, item_nam_tbl[(m&65535)]+"が持ちきれなくなる");
												}else {
													app.diaSubStr=" is possible!";
													if(((m>>KEY_DIR_2)&65535)>1)
														dialog(app, e_item_nam_tbl[(m&65535)]+", etc. cannot be carried!");
													else
														dialog(app, e_item_nam_tbl[(m&65535)]+" cannot be carried!");
												}
												app.not_flip_cnt = 1;
											} else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_10_price_tbl[2]) {
												app.dialogFlg = 4;
												if(japan) {
													app.diaSubStr=string.Format("【リング練成】{0}回でジェム{1}個必要です。",get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
													dialog(app, "ジェムが足りません！");
												}else {
													app.diaSubStr = string.Format("{1} Gems are required to play {0} times.",get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
													dialog(app, "Insufficient Gems!");
												}
												app.not_flip_cnt = 1;
											} else {
												///発生処理
												app.selItm = 5;
												app.genFlg = 0;
												app.genCnt = 0;
												app.selEqu = 0;
												//結果抽選
												app.gatya_rare=gatya_play(app,app.kakin_gatya_flg, out app.selUse,false);
											}
										}
									}else{
										///一括ガチャ
										if(app.kakin_gatya_mode==0){
											//ツボ券か
											if (app.kakin_gatya_flg == 1 && (get_have_item_num(app,360,0) <= 0)) {
												app.dialogFlg = 4;
												if(japan) dialog(app, "ツボチケットが足りません！");
												else dialog(app, "Insufficient tickets!");
												app.not_flip_cnt = 1;
											} else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_price_tbl[app.selOpt] && GetTicket(app)<=0) {
												app.dialogFlg = 4;
												if(japan) {
													app.diaSubStr=string.Format("【武具練成】１回でジェム{0}個必要です。",get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
													dialog(app, "ジェムが足りません！");
												}else {
													app.diaSubStr = string.Format("{0} Gems are required to play each time.",get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
													dialog(app, "Insufficient Gems!");
												}
												app.not_flip_cnt = 1;
											}else{
												///発生処理
												app.selItm = 5;
												app.genFlg = 0;
												app.genCnt = 0;
												app.selEqu = 0;
												//結果抽選
												app.gatya_rare=gatya_play(app,app.kakin_gatya_flg, out app.selUse,false);
											}
										}else{
											//リング予定石
											if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_price_tbl[3] && GetTicket(app)<=0) {
												app.dialogFlg = 4;
												if(japan) {
													app.diaSubStr = string.Format("【リング練成】１回でジェム{0}個必要です。",get_str_large_num(app, gatya_price_tbl[3], 1));
													dialog(app, "ジェムが足りません！");
												}else {
													app.diaSubStr = string.Format("{0} Gems are required to play each time.",get_str_large_num(app, gatya_price_tbl[3], 1));
													dialog(app, "Insufficient Gems!");
												}
												app.not_flip_cnt = 1;
											}else{
												///発生処理
												app.selItm = 5;
												app.genFlg = 0;
												app.genCnt = 0;
												app.selEqu = 0;
												//結果抽選
												app.gatya_rare=gatya_play(app,app.kakin_gatya_flg, out app.selUse,false);
											}
											
										}
									}
								}else{
									///やめる
									app.sftKeyChg = 3;
									app.gatya_renzoku_flg = 0;
									app.genFlg = 0;
									app.selEqu = 0;
									app.selItm = 0;
								}
							}else if ((app.joyCnt & 192L) != 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selPos = (short)((app.selPos + 1) & 1);
							}
						}
					break;
					// On the main gacha list, idx is fixed at 3 pages, and j=1 again selects the
					// gatya_category_tbl row.
					default:
						idx=3;
						j=1;///武具
						// The soft keys are injected here into joyCnt bits 128 and 64, unlike the
						// joyTrg injection on the contents page. During an event, flicking is
						// skipped entirely.
						if(app.gatya_event_flg==0){
							if ((app.joy & DEF_KEY_MOVE) == 0) {
								if(IsButtonDownSoftKey(true,106)){
									app.joyCnt|=128L;
								}else if(IsButtonDownSoftKey(true,107)){
									app.joyCnt|=64L;
								}
							}
							tempSelAsk=menu_flick_chk(app, app.itemIdxSta, idx - 1);
							if(tempSelAsk==0){
							}else if(tempSelAsk == 2){
								menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
							}else if(tempSelAsk == 3){
								menu_flick_set(app, idx-1, app.itemIdxSta, 1, 1);
							}
						}else{
							tempSelAsk=0;
						}	
						
						
						///何らかの理由で、スワイプしてページが動いたときは
						if(tempSelAsk == 0){
							///移動による描画切替新規作成
							m=app.selCurSubPos;
							///上下に移動できる場合
							if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 507904L) != 0) {///前移動できる時
								i = get_sc_key_idx(app.joyTrg & 507904L);
								if(i<2 || i==4){ app.selCurSubPos=(short)i; }
								else{
									app.selCurSubPos=(short)3;
									app.selBtl=(short)(i - 2);
								}
								tempSelAsk=1;
							}

							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
								// During an event, SOFT1 is ignored, so the list cannot be left
								// from here.
								if(app.gatya_event_flg==0){
									snd_req_sub(app, KEY_DIR_10, 1);
									app.selSys = 0;
									app.kakin_gatya_flg = 0;
									app.sftKeyChg = 4;                        ///選択解除待ち
									///様子を戻す
									kakin_sel_ctrl_init(app, app.selGrp);
								}
							} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0||tempSelAsk != 0) {
								///ここで、条件を満たした場合だけ、抜けるよう変更
								app.joyTrg &= ~1024L;
								
								// Position 2 plays no sound here; it only raises a bit in joyTrg
								// further down.
								if(app.selCurSubPos!=2){
									snd_req_sub(app, KEY_DIR_10, 1);
								}
								// k becomes 1 only when every check for the chosen pull has
								// passed. It gates the shared page setup that follows each block.
								k=0;
								if(app.selCurSubPos==0 ){
									//ツボ券
									if(gatya_category_tbl[j, app.itemIdxSta]==0){
										if (app.gatya_event_flg==0 && get_have_wep_num(app) >= get_now_wep_have_max(app)) {
											app.dialogFlg = 4;
											if(japan) dialog(app, "武器が持ちきれません！");
											else dialog(app, "Cannot carry anymore weapons!");
										}else if (app.gatya_event_flg==0 && kakin_dat_get(app) < gatya_price_tbl[0] && (GetTicket(app)<=0)) {
											app.dialogFlg = 4;
											if(japan) {
												app.diaSubStr=string.Format("【武具練成】１回でジェム{0}個必要です。",get_str_large_num(app, gatya_price_tbl[0], 1));
												dialog(app, "ジェムが足りません！");
											}else {
												app.diaSubStr = string.Format("{0} Gems are required to play each time.",get_str_large_num(app, gatya_price_tbl[0], 1));
												dialog(app, "Insufficient Gems!");
											}
										}else{
											app.kakin_gatya_flg = 2;
											app.genFlg = 1;
											app.selEqu = 0;
											k = 1;
										}
									}else if(gatya_category_tbl[j, app.itemIdxSta]==1){
										///予定石券
										tempSelAsk=get_have_seed_max(app,1,1);
										if(app.gatya_event_flg==0 && tempSelAsk!=0){
											app.dialogFlg = 4;
											if(japan) {
												app.diaSubStr="可能性があります！";
												if(((tempSelAsk>>KEY_DIR_2)&65535)>1)
													dialog(app, item_nam_tbl[(tempSelAsk&65535)]+"等が持ちきれなくなる");
												else
													dialog(app, item_nam_tbl[(tempSelAsk&65535)]+"が持ちきれなくなる");
											}else {
												app.diaSubStr=" is possible!";
												if(((tempSelAsk>>KEY_DIR_2)&65535)>1)
													dialog(app, e_item_nam_tbl[(tempSelAsk&65535)]+", etc. cannot be carried!");
												else
													dialog(app, e_item_nam_tbl[(tempSelAsk&65535)]+" cannot be carried!");
											}
										}else if (app.gatya_event_flg==0 && kakin_dat_get(app) < gatya_price_tbl[3] && (GetTicket(app)<=0)) {
											app.dialogFlg = 4;
											if(japan) {
												app.diaSubStr = string.Format("【リング練成】１回でジェム{0}個必要です。",get_str_large_num(app, gatya_price_tbl[3], 1));
												dialog(app, "ジェムが足りません！");
											}else {
												app.diaSubStr = string.Format("{0} Gems are required to play each time.",get_str_large_num(app, gatya_price_tbl[3], 1));
												dialog(app, "Insufficient Gems!");
											}
										}else{
											app.kakin_gatya_flg = 2;
											app.genFlg = 1;
											app.selEqu = 0;
											k = 1;
										}
									}else{
										///リング券
										if (get_have_wep_num(app) >= get_now_wep_have_max(app)) {
											app.dialogFlg = 4;
											if(japan) dialog(app, "武器が持ちきれません！");
											else dialog(app, "Cannot carry anymore weapons!");
										}else if (get_have_item_num(app,360,0) <= 0) {///数がマイナスになることはない。
											app.dialogFlg = 4;
											if(japan) dialog(app, "ツボチケットが足りません！");
											else dialog(app, "Insufficient tickets!");
										}else{
											app.kakin_gatya_flg = 1;
											app.genFlg = 1;
											app.selEqu = 0;
											k = 1;
										}
									}
									///ここにきた時は条件が満たせた場合
									if(k!=0){
										app.selOpt=0;
										app.selOdr=0;
										app.selItm=1;
										app.gatya_renzoku_flg=0;
										app.kakin_gatya_mode=0;
										
										if(app.kakin_gatya_flg==2){
											///ガチャ中身閲覧用ページ行き
											app.selItm=9;
											app.genFlg=0;
										}
										if(gatya_category_tbl[j, app.itemIdxSta]==0){///武具
											app.selOpt=app.kakin_gatya_level;
										}else if(gatya_category_tbl[j, app.itemIdxSta]==1){////アミュレット
											app.kakin_gatya_mode=1;
										}
									}
								}else if (app.selCurSubPos == 1) {
									if(gatya_category_tbl[j, app.itemIdxSta]==0){
										///一括ツボ券
										if((get_have_wep_num(app)+11) > get_now_wep_have_max(app)){
											app.dialogFlg = 4;
											if(japan) dialog(app, "武器が持ちきれません！");
											else dialog(app, "Cannot carry anymore weapons!");
											app.not_flip_cnt = 1;
											app.genFlg=1;
										}else if(kakin_dat_get(app) < gatya_10_price_tbl[1]){
											app.dialogFlg = 4;
											if(japan) {
												app.diaSubStr=string.Format("【武具練成】{0}回でジェム{1}個必要です。",get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[1], 1));
												dialog(app, "ジェムが足りません！");
											}else {
												app.diaSubStr = string.Format("{1} Gems are required to play {0} times.",get_str_large_num(app, 11, 1),  get_str_large_num(app, gatya_10_price_tbl[1], 1));
												dialog(app, "Insufficient Gems!");
											}
											app.not_flip_cnt = 1;
											app.genFlg=1;
										}else{
											app.kakin_gatya_flg = 2;
											app.genFlg = 1;
											app.selEqu = 0;
											k = 1;
										}
									}else if(gatya_category_tbl[j, app.itemIdxSta]==1){
										///一括予定石券
										tempSelAsk=get_have_seed_max(app,1,11);
										if(tempSelAsk!=0){
											app.dialogFlg = 4;
											if(japan) {
												app.diaSubStr="可能性があります！";
												if(((tempSelAsk>>KEY_DIR_2)&65535)>1)
													dialog(app, item_nam_tbl[(tempSelAsk&65535)]+"等が持ちきれなくなる");
												else
													dialog(app, item_nam_tbl[(tempSelAsk&65535)]+"が持ちきれなくなる");
											}else {
												app.diaSubStr=" is possible!";
												if(((tempSelAsk>>KEY_DIR_2)&65535)>1)
													dialog(app, e_item_nam_tbl[(tempSelAsk&65535)]+", etc. cannot be carried!");
												else
													dialog(app, e_item_nam_tbl[(tempSelAsk&65535)]+" cannot be carried!");
											}
										}else if (kakin_dat_get(app) < gatya_10_price_tbl[2]) {
											app.dialogFlg = 4;
											if(japan) {
												app.diaSubStr=string.Format("【リング練成】{0}回でジェム{1}個必要です。",get_str_large_num(app, 11, 1), get_str_large_num(app, gatya_10_price_tbl[2], 1));
												dialog(app, "ジェムが足りません！");
											}else {
												app.diaSubStr = string.Format("{1} Gems are required to play {0} times.",get_str_large_num(app, 11, 1) , get_str_large_num(app, gatya_10_price_tbl[2], 1));
												dialog(app, "Insufficient Gems!");
											}
										}else{
											app.kakin_gatya_flg = 2;
											app.genFlg = 1;
											app.selEqu = 0;
											k = 1;
										}
									}else{
										///一括リング券
										if((get_have_wep_num(app)+10) > get_now_wep_have_max(app)){
											app.dialogFlg = 4;
											if(japan) dialog(app, "武器が持ちきれません！");
											else dialog(app, "Cannot carry anymore weapons!");
										}else if(get_have_item_num(app,360,0) - gatya_10_price_tbl[0] < 0){
											app.dialogFlg = 4;
											if(japan) dialog(app, "ツボチケットが足りません！");
											else dialog(app, "Insufficient tickets!");
										}else{
											app.kakin_gatya_flg = 1;
											app.genFlg = 1;
											app.selEqu = 0;
											k = 1;
										}
									}
									///ここにきた時は条件が満たせた場合
									if(k!=0){
										app.selOpt=0;
										app.selOdr=0;
										app.selItm=1;
										// Same setup as the single pull except that
										// gatya_renzoku_flg is set, and page 5 later reads that
										// flag to build the multi-item result.
										app.gatya_renzoku_flg=1;
										app.kakin_gatya_mode=0;
										
										if(app.kakin_gatya_flg==2){
											///ガチャ中身閲覧用ページ行き
											app.selItm=9;
											app.genFlg=0;
										}
										if(gatya_category_tbl[j, app.itemIdxSta]==0){///武具
											app.selOpt=app.kakin_gatya_level;
										}else if(gatya_category_tbl[j, app.itemIdxSta]==1){////アミュレット
											app.kakin_gatya_mode=1;
										}
									}
								}else if (app.selCurSubPos == 2) {
									///購入商品表示
									app.joyTrg|=17592186044416L;
								}else if (app.selBtl == 0) {
									app.selItm = 3;	///イベント文を送る
								}else {
									app.selItm = 4;	///進行状況
									app.selAsk = 0;	
									app.selOpt = 0;
									app.selOdr = 0;
									// selEqu keeps the list page, so SOFT1 in the viewer can
									// restore itemIdxSta from it.
									app.selEqu=app.itemIdxSta;
									
									menu_flick_init(app);
									page_window_touch_init(app);
									app.itemIdx = 0;
									app.itemIdxSta = 0;

									app.have_item_list_max = 0;
									app.mnuMax = 1;
									if(gatya_category_tbl[j, app.selEqu]==0){///武具
										app.selOpt=app.kakin_gatya_level+1;
									}else if(gatya_category_tbl[j, app.selEqu]==1){////アミュレット
										app.selOpt=1;
									}else{
										app.selOpt=0;
									}
									tempSelAsk=app.selOdr;
									for (i = 0; i < KEY_DIR_2; i++) {
										app.shop_price_list[i]=0;	///価格格納に使う
									}
									///ガチャ一覧をカテゴリー別に取得
									if (gatya_category_tbl[j, app.selEqu]!=1) {
										//武具
										for (i = 0; i < gatya_rare_tbl[0][app.selOpt].Length; i++) {
											///値段を固定値とする。
											idx = 0;
											for (n = 0; n < gatya_item_tbl[app.selOpt][app.selOdr][i].Length; n++) {
												app.have_item_list[app.have_item_list_max + idx] = gatya_item_tbl[app.selOpt][app.selOdr][i][n];
												app.shop_price_list[i]++;
												idx++;
											}
											app.have_item_list_max = (short)((i + 1) * KEY_DIR_6);							
										}
										app.mnuMax = 3;
										gatya_item_draw_cnt = 2;///1ページに2個表示
										gatya_item_page = (i + (gatya_item_draw_cnt - 1)) / gatya_item_draw_cnt;
										app.mnuMax += (short)(gatya_item_page - 1);
									}else{
										//リング
										//全部作る
										for (l = 0; l < gatya_seed_item_tbl[app.selOpt].Length; l++) {
											idx = 0;
											for (i = 0; i < gatya_seed_item_tbl[app.selOpt][l].Length; i++) {
												for (n = 0; n < gatya_seed_item_tbl[app.selOpt][l][i].Length; n++) {
													app.have_item_list[tempSelAsk + n] = gatya_seed_item_tbl[app.selOpt][l][i][n];
												}
												for (; n < 7; n++) {
													app.have_item_list[tempSelAsk + n] = -1;
												}
												app.have_item_list_max++;
												tempSelAsk = app.have_item_list_max * 7;
												idx++;
											}
											if (gatya_rare_tbl[3][app.selOpt][l] > 0) {
												app.shop_price_list[l] = idx;
											}
										}
									}
								}
								
							} else if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {
								// i records whether anything moved, so the cursor sound plays only
								// then. On position 3, the held key toggles selBtl; elsewhere the
								// cursor goes back to position 0 and the page moves or wraps.
								i=0;
								if (app.gatya_event_flg==0) {
									if ((app.joyCnt & 128L) != 0 && (app.selCurSubPos == 3)) {
										app.selBtl++;
										app.selBtl &= 1;
										i = 1;
									} else {
										app.selCurSubPos=(short)0;
										///前移動
										if (app.itemIdxSta > 0) {
											app.menu_pos_add_x = 0;
											app.menu_pos_spd_x = 1;
										} else {
											menu_flick_set(app, idx - 1, app.itemIdxSta, 1, 1);
										}
										i = 1;
									}
								}
								if (i != 0) {
									snd_req_sub(app, KEY_DIR_9, 1);
								}
							} else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {
								i=0;
								if (app.gatya_event_flg==0) {
									if ((app.joyCnt & 64L) != 0 && (app.selCurSubPos == 3)) {
										app.selBtl++;
										app.selBtl &= 1;
										i = 1;
									} else {
										app.selCurSubPos=(short)0;
										///後移動
										if (app.itemIdxSta < idx - 1) {
											app.menu_pos_add_x = 0; app.menu_pos_spd_x = -1;
										} else {
											menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
										}
										i = 1;
									}
								}
								if (i != 0) {
									snd_req_sub(app, KEY_DIR_9, 1);
								}
							}else{
								// Left and right cycle selCurSubPos through 0 to 3, always
								// skipping 2, and also skipping 1 during an event. For example,
								// moving right from 1 lands on 3, moving right from 3 wraps to 0,
								// and moving left from 0 wraps to 3.
								if ((app.joyCnt & 1L) != 0) {///前移動できる時
										app.selCurSubPos--;
										if(app.gatya_event_flg!=0 && app.selCurSubPos == 2){ app.selCurSubPos--; }
										else if(app.selCurSubPos == 2){ app.selCurSubPos--; }///無限スキップゲートを無効化
										if(app.gatya_event_flg!=0 && app.selCurSubPos == 1){ app.selCurSubPos--; }
										if(app.selCurSubPos<0){
											app.selCurSubPos=(short)3;
										}
								}else if ((app.joyCnt & 8L) != 0) {///後移動できる時
										app.selCurSubPos++;
										if(app.gatya_event_flg!=0 && app.selCurSubPos == 1){ app.selCurSubPos++; }
										if(app.gatya_event_flg!=0 && app.selCurSubPos == 2){ app.selCurSubPos++; }
										else if(app.selCurSubPos == 2){ app.selCurSubPos++; }///無限スキップゲートを無効化
										if(app.selCurSubPos>=4){
											app.selCurSubPos=(short)0;
										}
								}
								// Moving onto position 3 resets selBtl to 0. The sound plays only
								// when the position actually changed.
								if(m!=app.selCurSubPos){
									///イベントボス前と一括選択
									if(m!=2 && app.selCurSubPos == 3 ){
										app.selBtl = 0;
									}
									snd_req_sub(app, KEY_DIR_9, 1);
								}
							}	
						}	
						///フリックにより制御しているならば、return
						tempSelAsk=menu_flick_ctrl(app, ref app.itemIdxSta, 1);
						if(tempSelAsk!=0 && app.menu_flick_jump_idx>=0){
							app.itemIdxSta=app.menu_flick_jump_idx;
							app.menu_flick_jump_idx=-1;
						}
					break;
				}
			}
			else if (app.selGrp == 2) {
				// Group 2 prompt: selAsk 0 requests the point thread with memoPhaseKakinShop,
				// while 1 or SOFT1 returns through returnPhasePointShop.
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {
					i = get_sc_key_idx(app.joyTrg & 49152L);
					if(app.selAsk!=i) {
						app.selAsk = i;
						snd_req_sub(app, KEY_DIR_9, 1);
					}else{
						tempSelAsk=1;
					}
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					returnPhasePointShop(app);
				}else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 0) {
						requestGoKakinPointThread(app, app.selGrp, (int)memoPhaseKakinShop);
					} else {
						returnPhasePointShop(app);
					}
				} else if ((app.joyTrg & 9L) != 0) {
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selAsk++;
					app.selAsk &= 1;
				}
			}
			else if (app.selGrp == 3) {
				// Group 3 works the same way, but requests with -1 and returns straight to group
				// choice with sftKeyChg 4.
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {
					i = get_sc_key_idx(app.joyTrg & 49152L);
					if(app.selAsk!=i) {
						app.selAsk = i;
						snd_req_sub(app, KEY_DIR_9, 1);
					}else{
						tempSelAsk=1;
					}
				}

				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					//購入メニューへ戻る
					app.selSys = 0;
					app.sftKeyChg = 4;
				}else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 0) {
						requestGoKakinPointThread(app, app.selGrp, -1);
					} else {
						//購入メニューへ戻る
						app.selSys = 0;
						app.sftKeyChg = 4;
					}
				} else if ((app.joyTrg & 9L) != 0) {
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selAsk++;
					app.selAsk &= 1;
				}
			}
			else if (app.selGrp == 4) {
				// Group 4 only listens for SOFT1.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					//購入メニューへ戻る
					app.selSys = 0;
					app.sftKeyChg = 4;
				}
			}
			else if (app.selGrp == 5) {
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0) {
					i = get_sc_key_idx(app.joyTrg & 49152L);
					if(app.selAsk!=i) {
						app.selAsk = i;
						snd_req_sub(app, KEY_DIR_9, 1);
					}else{
						tempSelAsk=1;
					}
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					// title_jump distinguishes the two ways of arriving at group 5. When it is
					// set, leaving restores gamPha and the BGM from their bk_ copies and clears
					// both soft-key states. When it is clear, scr_hensu[277] == 9 leaves the shop,
					// and any other value returns to group choice.
					if (app.title_jump == 0) {
						if (app.scr_hensu[277] == 9) {
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
						}else {
							//購入メニューへ戻る
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					} else {
						app.title_jump = 0;
						app.gamPha = app.bk_gamPha;
						bgm_req(app, app.bk_bgm);
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || tempSelAsk != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					// When title_jump is set, the "yes" choice also calls review_jump_set before
					// restoring the saved phase.
					if (app.selAsk == 0) {
						if (app.title_jump == 0) {
							kakin_menu_save_init(app, 0);///遷移時に設定する
						} else {
							review_jump_set(app);
							app.title_jump = 0;
							app.gamPha = app.bk_gamPha;
							bgm_req(app, app.bk_bgm);
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					} else if (app.title_jump == 0) {
						if (app.scr_hensu[277] == 9) {
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
						}else {
							//購入メニューへ戻る
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					} else {
						app.title_jump = 0;
						app.gamPha = app.bk_gamPha;
						bgm_req(app, app.bk_bgm);
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
				} else if ((app.joyTrg & 9L) != 0) {
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selAsk++;
					app.selAsk &= 1;
				}
			}
		}
		// This releases the touch lock taken by checkLockJoy at the top, on every path that did
		// not return early.
		returnLockJoy(app);

	}
}
