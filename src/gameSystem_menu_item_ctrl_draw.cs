/*
 * Runs the inventory screen's five tabs, each listed by page: menu_item_ctrl turns key and touch
 * input into state changes on the shared GameLib, menu_item_draw renders that state, and
 * menu_item_ret handles the back action. The three share app.selGrp (tab), app.selSys (0 while the
 * tab row has focus, 1 while the list does), app.itemIdx and app.itemIdxSta (cursor and first item
 * of the page), and the app.mnuFlg overlay bits: 134217728 for the discard confirmation, 128 and
 * 268435456 for the use sub-menus, and 1048576 for the world-map warp. In the weapon tab,
 * app.shop_price_list serves as a per-entry discard mark, and app.item_dust_flg tracks focus on
 * the discard button.
 */
using UnityEngine;
using System;
public partial class gameSystem{


// item_list_make group of each tab of the item menu: items, weapons, armour, items that cannot
// be thrown away, key items.
int[] item_grp_tbl = { 0, 1, 2, 3, 4 };
// Two lines of description per item ([item * 2 + line]), for the items the game deals in.
static string[] item_setumei_tbl = item_setumei_make(
	0, "ＨＰを３０回復する。", "",
	1, "ＨＰを８０回復する。", "",
	2, "毒を治す。", "",
	3, "行ったことのある町へ飛んで行ける。", "ワールドマップで使う。",
	104, "攻撃力１５の剣。", "",
	106, "攻撃力８の杖。", "");
/// <summary>
/// English twin of item_setumei_tbl, built with the same item numbers, so the same index (item * 2
/// + line) reads the matching text.
/// </summary>
static string[] e_item_setumei_tbl = item_setumei_make(
	0, "Restores 30 HP.", "",
	1, "Restores 80 HP.", "",
	2, "Cures poison.", "",
	3, "Flies you to a town you have visited.", "Use it on the world map.",
	104, "A sword with an attack of 15.", "",
	106, "A wand with an attack of 8.", "");







/// <summary>
/// Handles one frame of input for the item menu; exactly one of three states runs: the discard
/// dialog, the normal list, or nothing while a use sub-menu or item_chg_flg is active.
/// </summary>
void menu_item_ctrl(GameLib app)
{
int i;
int isTouch=0;
int isToolMenu=0;
// The weapon tab shows 6 entries per page, the others 8; entries pair up by index parity, which is
// why cursor jumps below step by 2.
int itemNumInPage=8;
if(app.selGrp==1){
	itemNumInPage=6;
}
// Discard dialog: genCnt 0 shows the yes/no question, and any other value shows the result
// message.
if((app.mnuFlg&134217728)!=0)
{
	if(app.genCnt==0){
		// A touch on an answer is taken only while no direction is held; in touch mode, or on a
		// second tap of the same answer, it confirms at once.
		if((app.joyCnt&1225L)==0 && (app.joyTrg&49152L)!=0)
		{
			i=get_sc_key_idx(app.joyTrg&49152L);
			if(app.selAsk!=i){
				app.selAsk=(short)i;
				if(touch_mode==0){
					snd_req_sub(app,KEY_DIR_9,1);
				}
				else{
					isTouch=1;
				}
			}
			else{
				isTouch=1;
			}
		}
		if((app.joyTrg&_KEY_DIR_SELECT)!=0 || isTouch!=0)
		{
			snd_req_sub(app,KEY_DIR_10,1);
			// Answer 1 carries out the discard: each marked weapon is deleted, then the list is
			// rebuilt from the 150 slots at scr_hensu[1700..1849], where -1 means an empty slot.
			if(app.selAsk==1)
			{
				app.genCnt=1;
				for(i=0;i<app.have_item_list_max;i++){
					if(app.shop_price_list[i]!=0){
						del_have_wep_item_list(app,app.shop_item_list[i],0);
					}
				}
				// A closing call with -1 and 1 follows the per-weapon deletions.
				del_have_wep_item_list(app,-1,1);
				app.have_item_list_max=0;
				for(i=0;i<150;i++){
					if(app.scr_hensu[1700+i]!=-1)
					{
						app.shop_item_list[app.have_item_list_max++]=(Int16)i;
					}
				}
				wep_sort_list(app,app.shop_item_list,0,app.have_item_list_max);
				for(i=0;i<app.have_item_list_max;i++)
				{
					// A slot's low byte plus 100 gives the weapon's item number, in the 100..179
					// range that menu_item_draw accepts for this tab; marks are cleared for the
					// shorter list.
					app.have_item_list[i]=(Int16)((Int16)(app.scr_hensu[1700+app.shop_item_list[i]]&0xff)+100);
					app.shop_price_list[i]=0;
				}
				// Keeps the page start inside the shrunken list, 6 per page; e.g. start 12 with 12
				// weapons left gives 12/6*6 = 12, equal to the count, so it moves back to 6 and
				// the cursor goes back one.
				if(app.have_item_list_max<=6){
					app.itemIdxSta=0;
				}
				else if(app.itemIdxSta+6>app.have_item_list_max)
				{
					app.itemIdxSta=(Int16)(app.have_item_list_max/6*6);
					if(app.itemIdxSta==app.have_item_list_max){
						app.itemIdxSta-=6;
						app.itemIdx--;
					}
				}
				// Pulls the cursor onto the last entry; an empty list leaves itemIdx untouched.
				while(app.have_item_list_max>0 && app.itemIdx>=app.have_item_list_max){
					app.itemIdx--;
				}
			}
			else
			{
				app.mnuFlg&=~134217728;
				app.use_item_num=-1;
			}
		}
		else if((app.joyTrg&192L)!=0)
		{
			snd_req_sub(app,KEY_DIR_9,1);
			// Left/right toggles between the two answers, 0 and 1.
			app.selAsk=(short)((app.selAsk+1)&1);
		}
	}
	else if((app.joyTrg&17408L)!=0)
	{
		snd_req_sub(app,KEY_DIR_10,1);
		app.mnuFlg&=~134217728;
		app.use_item_num=-1;
		app.genCnt=0;
		if(app.have_item_list_max<=0){
			app.selSys=0;
			sel_ctrl_init(app,1,app.selGrp,5);
		}
	}
}
else if((app.mnuFlg&268435584)==0 && app.item_chg_flg==0)
{
	// Touch keys are read only while no direction is held and the page isn't sliding.
	if((app.joyCnt&1225L)==0 && app.menu_pos_add_x==0)
	{
		if(IsButtonDownSoftKey(isEnableDiscardButton(),KEY_DIR_8)){
			isTouch=2;
		}
		else if((app.joyTrg&507904L)!=0)
		{
			// Tab touch keys: tapping another tab rebuilds its list, and tapping the current tab
			// moves focus into a non-empty list.
			i=get_sc_key_idx(app.joyTrg&507904L);
			if(app.selGrp!=i){
				snd_req_sub(app,KEY_DIR_9,1);
				app.selGrp=(short)i;
				app.itemIdx=0;
				app.itemIdxSta=0;
				item_list_make(app,item_grp_tbl[app.selGrp]);
				sel_ctrl_init(app,1,app.selGrp,5);
				app.selSys=0;
				if(app.have_item_list_max>0){
					app.selSys=1;
				}
				app.item_dust_flg=0;
				if(app.selGrp==1){
					app.item_dust_flg=1;
				}
			}
			else if(app.selSys==0 && app.have_item_list_max>0){
				snd_req_sub(app,KEY_DIR_10,1);
				app.selSys=1;
			}
			// Skips the keyboard tab and list handling below for this frame, so the tap isn't also
			// read as a key press.
			isToolMenu=1;
		}
		else if((app.joyTrg&133693440L)!=0)
		{
			// The touched slot key, less 5 and plus the page start, gives the absolute item index;
			// a second tap on the selected item counts as confirm.
			i=get_sc_key_idx(app.joyTrg&133693440L)-5+app.itemIdxSta;
			if(app.itemIdx!=i){
				snd_req_sub(app,KEY_DIR_9,1);
				app.itemIdx=(Int16)i;
			}
			else
				isTouch=1;
			app.selSys=1;
		}
		else if((app.joyTrg&134217728L)!=0){
			// Same discard request as the soft button; isTouch 2 is read by the discard check
			// further down.
			isTouch=2;
		}
	}
	if(isToolMenu==0){
		if(app.selSys==0 && app.menu_pos_add_x==0){
			// sel_ctrl returns the highlighted tab; a new tab resets the cursor and rebuilds the
			// list, and item_dust_flg 1 marks the weapon tab.
			i=sel_ctrl(app,true);
			if(i!=app.selGrp)
			{
				app.selGrp=(short)i;
				app.itemIdx=0;
				app.itemIdxSta=0;
				item_list_make(app,item_grp_tbl[app.selGrp]);
				app.item_dust_flg=0;
				if(app.selGrp==1){
					app.item_dust_flg=1;
				}
			}
			else if(app.have_item_list_max>0)
			{
				if((app.joyTrg&_KEY_DIR_SELECT)!=0){
					snd_req_sub(app,KEY_DIR_10,1);
					app.selSys=1;
					app.itemIdx=app.itemIdxSta;
				}
				else if((app.joyTrg&1L)!=0){
					snd_req_sub(app,KEY_DIR_9,1);
					app.selSys=1;
					// Entering from below lands on the last row of the page in the same column;
					// e.g. 8 per page, start 8, 11 items: 14, then 12, then 10.
					app.itemIdx=(Int16)(app.itemIdxSta+itemNumInPage-2);
					while(app.itemIdx>=app.have_item_list_max){
						app.itemIdx-=2;
					}
				}
				else if((app.joyTrg&8L)!=0){
					snd_req_sub(app,KEY_DIR_9,1);
					app.selSys=1;
					app.itemIdx=app.itemIdxSta;
				}
			}
		}
		else
		{
			// w is the page start of the last page; e.g. 17 items at 8 per page give 16, but 16
			// items give 8, since 16/8*8 equals the count.
			int w=app.have_item_list_max/itemNumInPage*itemNumInPage;
			if(w==app.have_item_list_max){
				w-=itemNumInPage;
			}
			// From how the result is used: 0 means no flick, 2 jumps to the first page, 3 to the
			// last.
			i=menu_flick_chk(app,app.itemIdxSta,w);
			if(i==0)
			{
				// Page indicator tap, with ceil(count / per page) pages; the result is the tapped
				// page plus one, and 0 means no tap.
				i=page_window_touch_ctrl(app,480,184,KEY_DIR_14,KEY_DIR_22,(app.have_item_list_max+itemNumInPage-1)/itemNumInPage,app.itemIdxSta/itemNumInPage);
				if(i>0){
					if(i-1!=app.itemIdxSta/itemNumInPage){
						snd_req_sub(app,KEY_DIR_10,1);
						menu_flick_set(app,i-1,app.itemIdxSta,itemNumInPage,0);
					}
					else{
						page_window_touch_init(app);
					}
				}
			}
			else if(i==2){
				menu_flick_set(app,0,app.itemIdxSta,itemNumInPage,1);
			}
			else if(i==3){
				menu_flick_set(app,w/itemNumInPage,app.itemIdxSta,itemNumInPage,1);
			}
			// Selection and cursor handling run only when no page flick was started this frame.
			if(i==0){
				// Select is ignored while the discard button has focus, so it doesn't also toggle
				// a mark.
				if((app.item_dust_flg!=2 && (app.joyTrg&_KEY_DIR_SELECT)!=0)
					|| isTouch==1){
					if(app.item_dust_flg>=2){
						app.item_dust_flg=1;
					}
					if(app.have_item_list_max>0){
						if(app.selGrp==0){
							app.joy_wait=3;
							app.team_use_mode=0;
							if(app.battle_flg){
								// In battle the item is refused only when its type is KEY_DIR_13,
								// isn't KEY_DIR_25, and living_chr_get plus jyogai_chk equals
								// btl_ply_max.
								if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]!=KEY_DIR_13
									|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_25
									|| living_chr_get(app,0)+jyogai_chk(app,0)!=app.btl_ply_max){
									if(exp_up_item_use_chk(app,app.have_item_list[app.itemIdx])!=0){
										// Switches to battle phase 6 (phase 7 for KEY_DIR_15 area
										// items), saving the cursor and pushing the old phase onto
										// ret_btl_pha so it can be restored.
										int pha=app.btl_pha;
										app.btl_pha=6;
										app.btl_com_dat=3;
										app.tag_set_flg=false;
										app.not_flip_cnt=1;
										app.itemIdxKeep=app.itemIdx;
										app.itemIdxStaKeep=app.itemIdxSta;
										if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_15)
										{
											app.area_check=0;
											app.btl_pha=7;
											app.skillIdxSta=item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
											fast_tag_set_sub(app,1,0,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
										}
										else{
											fast_tag_set_sub(app,0,0,item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
											btl_alpha_pos_reset(app);
										}
										if((app.joyTrg&_KEY_DIR_SELECT)!=0){
											app.tap_key_select=true;
										}
										snd_req_sub(app,KEY_DIR_10,1);
										app.ret_btl_pha[app.ret_btl_pha_idx++]=pha;
									}
								}
							}
							else{
								// Each item's availability flag is at scr_flg[660 + id], or at
								// scr_flg[600 + id - 320] for ids 320 and up; the item also needs
								// the KEY_DIR_2 bit in its attributes.
								int adr=660;
								int idx=app.have_item_list[app.itemIdx];
								if(app.have_item_list[app.itemIdx]>=320){
									adr=600;
									idx=app.have_item_list[app.itemIdx]-320;
								}
								if(app.scr_flg[adr+idx]!=0 && (item_dat_tbl[app.have_item_list[app.itemIdx]][0]&KEY_DIR_2)!=0){
									snd_req_sub(app,KEY_DIR_10,1);
									app.sftKeyChg2=0;
									app.max_use_flg=0;
									// These types open a two-choice confirmation (item_use_mode 2)
									// rather than target selection, after the blocking checks
									// below.
									if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_24
										|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_26
										|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_27
										|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=6
											&& item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=8)
										|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=KEY_DIR_4
											&& item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_5)
										|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==62
										|| item_dat_tbl[app.have_item_list[app.itemIdx]][0]==KEY_DIR_6)
									{
										if((item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_26
												&& (map_escape_tbl[app.scr_hensu[260]][0]<0 || app.scr_hensu[264]!=0))
											|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_27 && app.scr_hensu[1089]!=0)
											|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_24 && app.scr_flg[183]!=0))
										{
											app.sftKeyChg=0;
											app.dialogFlg=2;
											if(japan){
												dialog(app,"使用できませんでした。");
											}
											else{
												dialog(app,"Cannot use.");
											}
										}
										else if(item_dat_tbl[app.have_item_list[app.itemIdx]][0]==KEY_DIR_6
											&& app.scr_hensu[3629+(app.have_item_list[app.itemIdx]-57)]>=99)
										{
											app.sftKeyChg=0;
											app.dialogFlg=2;
											if(japan){
												dialog(app,"このエイユウは既にＬＶＭＡＸです。");
											}
											else{
												dialog(app,"Already at max level!");
											}
										}
										else
										{
											app.item_use_mode=2;
											app.selUse=0;
											sel_ctrl_init(app,1,app.selUse,2);
											app.mnuFlg|=128;
											if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_5
												&& item_dat_tbl[app.have_item_list[app.itemIdx]][0]!=KEY_DIR_6){
												app.max_use_flg=1;
											}
										}
									}
									else if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_29){
										// KEY_DIR_29 items open the world-map warp only when
										// scr_hensu[257] is 0 and scr_hensu[299] is not positive.
										if(app.scr_hensu[257]==0 && app.scr_hensu[299]<=0){
											app.mnuFlg|=1048576;
											menu_item_warp_init(app,menu_item_draw);
											app.item_use_mode=1;
										}
										else{
											app.sftKeyChg=0;
											app.dialogFlg=2;
											if(japan){
												dialog(app,"使用できませんでした。");
											}
											else{
												dialog(app,"Cannot use.");
											}
										}
									}
									else
									{
										app.item_use_mode=1;
										app.selUse=0;
										// These types pick among all app.player_max characters;
										// the rest pick among leader_num_get entries in team mode.
										if((item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=KEY_DIR_17
												&& item_dat_tbl[app.have_item_list[app.itemIdx]][2]<KEY_DIR_24)
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==74
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==75
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_23
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==71
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==70)
										{
											sel_ctrl_init(app,1,app.selUse,app.player_max);
										}
										else
										{
											sel_ctrl_init(app,1,app.selUse,leader_num_get(app));
											app.team_use_mode=1;
										}
										if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]==70){
											app.mnuFlg|=268435456;
										}
										else{
											app.mnuFlg|=128;
										}
										if(item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_5
											|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=KEY_DIR_17
												&& item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=KEY_DIR_22)
											|| (item_dat_tbl[app.have_item_list[app.itemIdx]][2]>=66
												&& item_dat_tbl[app.have_item_list[app.itemIdx]][2]<=69)
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==KEY_DIR_23
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==71
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==74
											|| item_dat_tbl[app.have_item_list[app.itemIdx]][2]==75){
											app.max_use_flg=1;
										}
									}
									// The use sub-menus, and the description in menu_item_draw,
									// read the item from use_item_num, so it is set on every
									// accepted use.
									app.use_item_num=app.have_item_list[app.itemIdx];
									app.use_item_wait_cnt=0;
									app.last_cur_col=app.cur_col;
									app.max_use_mode=0;
								}
							}
						}
						else if(app.selGrp==1){
							snd_req_sub(app,KEY_DIR_10,1);
							// Weapons with the USER_KEY_BUTTON_MAX attribute bit cannot be marked;
							// any other weapon's mark toggles between 0 and 1.
							if((item_dat_tbl[app.have_item_list[app.itemIdx]][0]&USER_KEY_BUTTON_MAX)!=0){
								app.sftKeyChg=0;
								app.dialogFlg=2;
								if(japan){
									dialog(app,"このアイテムは捨てられません。");
								}
								else{
									dialog(app,"Cannot discard.");
								}
							}
							else{
								app.shop_price_list[app.itemIdx]=(Int16)((app.shop_price_list[app.itemIdx]+1)&1);
							}
						}
					}
				}
				else
				{
					// A discard request opens the confirmation only if at least one weapon is
					// marked; the answer starts at 0.
					if(app.selGrp==1 &&
						app.selSys==1 && app.have_item_list_max>0
						&& ((app.item_dust_flg==2 && (app.joyTrg&_KEY_DIR_SELECT)!=0) || isTouch==2)
					){
						for(i=0;i<app.have_item_list_max;i++){
							if(app.shop_price_list[i]!=0){
								break;
							}
						}
						if(i<app.have_item_list_max){
							snd_req_sub(app,KEY_DIR_10,1);
							app.mnuFlg|=134217728;
							app.use_item_num=app.have_item_list[app.itemIdx];
							app.selAsk=0;
						}
					}
					else
					{
						// The old index shows whether item_csr_ctrl3 moved the cursor; if it
						// didn't, the press hit an edge, handled below.
						i=app.itemIdx;
						if(app.item_dust_flg!=2){
							item_csr_ctrl3(app,itemNumInPage/2,app.have_item_list_max,2,ref app.itemIdx,ref app.itemIdxSta);
						}
						if(i==app.itemIdx){
							// Outside battle, pressing past the list's edge cycles between the
							// list, the discard button (item_dust_flg 2) and the tab row; on tabs
							// without the button (flag 0) it returns to the tab row.
							if(!app.battle_flg)
							{
								if((app.joyCnt&1L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									if(app.item_dust_flg==2){
										app.item_dust_flg=1;
										app.itemIdx=(Int16)(app.itemIdxSta+itemNumInPage-2);
										while(app.itemIdx>=app.have_item_list_max){
											app.itemIdx-=2;
										}
									}
									else if(app.item_dust_flg==1){
										app.item_dust_flg=2;
									}
									else{
										app.selSys=0;
										sel_ctrl_init(app,1,app.selGrp,5);
									}
								}
								else if((app.joyCnt&8L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									if(app.item_dust_flg==1){
										app.item_dust_flg=2;
									}
									else if(app.item_dust_flg==2){
										app.item_dust_flg=1;
										app.itemIdx=app.itemIdxSta;
									}
									else{
										app.selSys=0;
										sel_ctrl_init(app,1,app.selGrp,5);
									}
								}
								else if(app.item_dust_flg==2 && (app.joyCnt&192L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.item_dust_flg=1;
									app.selSys=0;
								}
							}
							else{
								if((app.joyCnt&1L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.itemIdx=(Int16)(app.itemIdx+itemNumInPage-2);
									while(app.itemIdx>=app.have_item_list_max){
										app.itemIdx-=2;
									}
								}
								else if((app.joyCnt&8L)!=0){
									snd_req_sub(app,KEY_DIR_9,1);
									app.itemIdx=(Int16)(app.itemIdxSta+(app.itemIdx&1));
								}
							}
						}
					}
				}
			}
			i=app.itemIdxSta;
			// During a flick the cursor moves with the page, keeping its offset; e.g. a page start
			// moving 0 to 8 takes cursor 3 to 11.
			int flick=menu_flick_ctrl(app,ref app.itemIdxSta,itemNumInPage);
			if(flick!=0){
				// A pending jump from the page indicator or flick ends sets the page start
				// directly; a cursor target of -1 leaves the cursor at the page start.
				if(app.menu_flick_jump_idx>=0){
					app.itemIdx=app.itemIdxSta=(Int16)app.menu_flick_jump_idx;
					if(app.menu_flick_jump_csr>=0){
						app.itemIdx=(Int16)app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx=-1;
					app.menu_flick_jump_csr=-1;
				}
				else{
					app.itemIdx+=(Int16)(app.itemIdxSta-i);
				}
				// A shorter last page can leave the shifted cursor past the end, so it is pulled
				// back to the last item.
				if(app.itemIdx>=app.have_item_list_max){
					app.itemIdx=(Int16)(app.have_item_list_max-1);
				}
			}
		}
	}
}
// Cleared every frame; only menu_item_draw sets it again when it draws the button, so the soft-key
// check above sees the state from the most recent draw.
setEnableDiscardButton(false);
}


/// <summary>
/// Draws the item menu from the state menu_item_ctrl leaves on app, and registers the touch keys
/// that menu_item_ctrl reads back.
/// </summary>
void menu_item_draw(GameLib app)
{
int i,j,k,wx,wy,icol,cnt,scale,w,h,y,mode,dy;
int skip=0;
int itemNumInPage=8;
int[] icon_no={61,
				KEY_SENSOR_INIT,
				59,
				60,
				62,
				};
wx=86;
mode=383;
cnt=74;
y=404;
dy=80;
// The weapon tab has its own list geometry: 6 per page, different origin and spacing, and skip 9.
if(app.selGrp==1){
	itemNumInPage=6;
	wx=39;
	mode=430;
	cnt=102;
	y=450;
	dy=111;
	skip=9;
}
// In battle only the first icon is drawn and no tab touch keys are registered, so tabs can't be
// switched there.
if(app.battle_flg){
	draw_ptn_sub2(app,icon_no[0],448,559,100,100,0,100,100,0,0,0,0,0,0);
}
else{
	for(i=0;i<icon_no.Length;i++)
	{
		icol=100;
		h=266;w=95;
		// The selected tab is tinted only while the tab row has focus and sys_save[KEY_DIR_17] is
		// set; while a dialog is open, the tint comes from diaTim.
		if(i==app.selGrp && (app.sys_save[KEY_DIR_17]!=0 && app.selSys==0))
		{
			if(app.dialogFlg==0){
				icol=icade_col_par_get(0);
			}
			else{
				icol=icade_col_par_get_sub(1,app.diaTim,0);
			}
		}
		draw_ptn_sub2(app,395,h+i*w,KEY_DIR_5,100,100,0,100,icol,0,0,0,0,0,0);
	}
	for(i=0;i<icon_no.Length;i++)
	{
		icol=100;
		scale=100;
		h=268;w=95;
		wy=KEY_DIR_6;
		if(i==app.selGrp)
		{
			if((app.sys_save[KEY_DIR_17]!=0 && app.selSys==0))
			{
				if(app.dialogFlg==0){
					icol=icade_col_par_get(0);
				}
				else{
					icol=icade_col_par_get_sub(1,app.diaTim,0);
				}
			}
			window_draw(app,h+i*w-6,wy-6,80,80,SYS_KEY_BUTTON_ON,11,100);
		}
		draw_ptn_sub2(app,icon_no[i],h+i*w,wy,100,100,0,100,icol,0,0,0,0,0,0);
		// Tab touch keys 14 to 18 are registered only with no overlay bit from the mask set, no
		// dialog, and a still page.
		if((app.mnuFlg&403710080)==0
			&& app.dialogFlg==0 && app.menu_pos_spd_x==0)
		{
			sys_key_req(14+i,h+i*w,wy,
				get_ptn_width(app,icon_no[i])*scale/100,get_ptn_height(app,icon_no[i])*scale/100,1,2);
		}
	}
	if(app.selGrp==1 && app.item_dust_flg!=0){
		__setColor(app,16777215);
		setShadowColor(app,0);
		if(app.sys_save[KEY_DIR_17]!=0 && app.item_dust_flg==2 && app.selSys!=0){
			__setColor(app,16776960);
		}
		i=0;
		// The discard button is enabled only while the confirmation is closed; while it is open,
		// key id 0 skips the registration below.
		if((app.mnuFlg&134217728)==0){
			i=KEY_DIR_13;
			setEnableDiscardButton(true);
		}
		for(j=0;j<app.have_item_list_max;j++){
			if(app.shop_price_list[j]!=0){
				break;
			}
		}
		icol=100;
		// The button is grayed when no weapon is marked or the tab row has focus, and pulses while
		// focused.
		if(j>=app.have_item_list_max
			|| (app.selSys==0 && app.menu_pos_add_x==0)){
			__setColor(app,9737364);
			icol=KEY_DIR_ANA_ALL;
		}
		if(app.item_dust_flg==2){
			icol=icade_col_par_get(0)*icol/100;
		}
		draw_ptn_sub2(app,421,100,14,100,100,0,100,icol,0,0,0,0,0,0);
		if(i!=0){
			sys_key_req(i,100,14,get_ptn_width(app,421),get_ptn_height(app,421),1,2);
		}
		window_draw(app,782,KEY_DIR_26,172,KEY_SENSOR_INIT,SYS_KEY_BUTTON_MOVE_END,0,100);
		__setColor(app,16777215);
		if(gameSystem.japan){
			// Shows the weapon count over the limit; the two language branches differ only in the
			// slash glyph.
			draw_kazu_str_sub(app,get_now_wep_have_max(app),1,910,KEY_SENSOR_INIT,1,8,KEY_DIR_5,0);
			drawString_sub(app,"／",856,KEY_SENSOR_INIT,8);
			draw_kazu_str_sub(app,get_have_wep_num(app),1,837,KEY_SENSOR_INIT,1,8,KEY_DIR_5,0);
		}
		else{
			draw_kazu_str_sub(app,get_now_wep_have_max(app),1,910,KEY_SENSOR_INIT,1,8,KEY_DIR_5,0);
			drawString_sub(app,"/",856,KEY_SENSOR_INIT,8);
			draw_kazu_str_sub(app,get_have_wep_num(app),1,837,KEY_SENSOR_INIT,1,8,KEY_DIR_5,0);
		}
	}
}
// A pending jump shows the target page, not the page currently drawn.
if(app.menu_flick_jump_idx>=0){
	page_window_draw(app,480,178,KEY_DIR_14,KEY_DIR_22,(app.have_item_list_max+itemNumInPage-1)/itemNumInPage,
					app.menu_flick_jump_idx/itemNumInPage,0,960);
}
else{
	int isFlick=app.menu_pos_add_x;
	// With the tab row focused and no slide, 2 is passed as the slide value.
	if(app.selSys==0 && isFlick==0){
		isFlick=2;
	}
	page_window_draw(app,480,178,KEY_DIR_14,KEY_DIR_22,(app.have_item_list_max+itemNumInPage-1)/itemNumInPage,
					app.itemIdxSta/itemNumInPage,isFlick,960);
}
window_draw(app,6,96,948,74,KEY_DIR_2,0,100);
drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);

// Picks the item to describe, with -1 meaning none; items need the same scr_flg availability flag
// as in menu_item_ctrl, and weapons must be in 100..179.
i=-1;
if((app.mnuFlg&134217728)==0){
	if(app.have_item_list_max>0)
	{
		if( (app.selGrp!=1 && ((app.have_item_list[app.itemIdx]<320
				&& app.scr_flg[660+app.have_item_list[app.itemIdx]]!=0)
			|| (app.have_item_list[app.itemIdx]>=320
				&& app.scr_flg[600+(app.have_item_list[app.itemIdx]-320)]!=0)))
			|| (app.selGrp==1
				&& ((app.have_item_list[app.itemIdx]>=100
				&& app.have_item_list[app.itemIdx]<180))) )
		{
			// While a use sub-menu is open, the item in use is described, not the one under the
			// cursor.
			if((app.mnuFlg&128)==0){
				i=app.have_item_list[app.itemIdx];
			}
			else{
				i=app.use_item_num;
			}
		}
	}
	else{
		if(app.use_item_num>0){
			i=app.use_item_num;
		}
	}
}
else{
	if(app.have_item_list_max>0){
		i=app.have_item_list[app.itemIdx];
	}
}
// Descriptions appear only for ids below 375, with the list focused and the page still.
if(i>=0 && i<375 && app.selSys!=0 && app.menu_pos_spd_x==0)
{
	__setColor(app,16777215);
	setShadowColor(app,0);
	if(app.item_dust_flg==2){
		if(gameSystem.japan){
			drawString_sub(app,"選択した武器を捨てます。",480,111-6,9);
		}
		else{
			drawString_sub(app,"Discards selected weapons.",480,111-6,9);
		}
	}
	else{
		for(j=0;j<2;j++){
			if(gameSystem.japan){
				// Each item has two lines at (id * 2) and (id * 2 + 1); e.g. id 3 reads entries 6
				// and 7.
				drawString_sub(app,get_quest_setumei_chg(app,gameSystem.item_setumei_tbl[(i<<1)+j]),480,111+j*32-6,9);
			}
			else{
				drawString_sub(app,get_quest_setumei_chg(app,gameSystem.e_item_setumei_tbl[(i<<1)+j]),480,111+j*32-6,9);
			}
		}
	}
}
// Cursor state passed to item_list_draw2: 2 while a sub-menu, the warp or the confirmation is open
// (the latter only when sys_save[KEY_DIR_17] is 0), and 1 while focus is on the tabs or the
// discard button.
k=0;
if((app.mnuFlg&128)!=0
	|| (app.mnuFlg&1048576)!=0
	|| ((app.mnuFlg&134217728)!=0 && app.sys_save[KEY_DIR_17]==0)){
	k=2;
}
else if(app.selSys==0 || app.item_dust_flg==2){
	k=1;
}
if(gameSystem.japan){
	item_list_draw2(app,wx,215,
		mode,cnt,
		y,dy,
		app.have_item_list,gameSystem.item_nam_tbl,
		app.itemIdxSta,
		itemNumInPage,app.have_item_list_max,
		2,
		app.itemIdx,k,skip,0,KEY_DIR_5);
}
else{
	item_list_draw2(app,wx,215,
		mode,cnt,
		y,dy,
		app.have_item_list,gameSystem.e_item_nam_tbl,
		app.itemIdxSta,
		itemNumInPage,app.have_item_list_max,
		2,
		app.itemIdx,k,skip,0,KEY_DIR_5);
}
// Page arrows and their touch keys appear only with more than one page, no overlay open, and focus
// in the list; they bob by 0 to 3 pixels from sysTim.
if(app.have_item_list_max>itemNumInPage
	&& (app.mnuFlg&402653312)==0 && app.item_chg_flg==0
	&& app.selSys!=0 && app.item_dust_flg!=2){
	draw_ptn_sub2(app,265,10-((app.sysTim>>2)&3),288,100,100,0,70,100,0,0,0,0,0,0);
	sys_key_req(KEY_DIR_SC_UP,10,290,KEY_DIR_ANA_ALL,60,1,2);
	draw_ptn_sub2(app,266,900+((app.sysTim>>2)&3),288,100,100,0,70,100,0,0,0,0,0,0);
	sys_key_req(KEY_DIR_SC_DN,895,290,KEY_DIR_ANA_ALL,60,1,2);
}
if((app.mnuFlg&1048576)!=0){
	world_map_show(app);
	if(app.efe_draw_flg!=0){
		efe_draw(app);
	}
}
else if((app.mnuFlg&134217728)!=0){
	// The confirmation dims the whole 960x640 screen behind it.
	fillRectRGB(0,0,960,640,2130706432,0,1);
	if(app.genCnt==0){
		if(japan){
			sel_window_draw(app,8,205,menu_sel_str_tbl[KEY_DIR_10],menu_sel_ans_str_tbl[KEY_DIR_10],2,app.selAsk,14,0);
		}
		else{
			sel_window_draw(app,8,205,e_menu_sel_str_tbl[KEY_DIR_10],e_menu_sel_ans_str_tbl[KEY_DIR_10],2,app.selAsk,14,0);
		}
	}
	else{
		window_draw(app,8,205,944,230,1,2,100);
		__setColor(app,16777215);
		setShadowColor(app,0);
		if(japan){
			drawString_sub(app,"武器を捨てました。",480,307,9);
		}
		else{
			drawString_sub(app,"Discarded.",480,307,9);
		}
		draw_ptn(app,225,902,355+((app.sysTim>>2)%5));
		// On the result message, touch key 14 covers the whole screen, so any tap is taken.
		sys_key_req(14,-screen_ofx,
			-screen_ofy,screen_width,screen_height,1,2);
	}
}
}






/// <summary>
/// Back action for the item menu: steps back one level from the confirmation, then the list, then
/// the menu itself.
/// </summary>
void menu_item_ret(GameLib app)
{
if((app.mnuFlg&134217728)==0)
{
	// From the list, back returns focus to the tab row, unless the back came from isTapReturn,
	// which closes the menu at once.
	if(app.selSys!=0 && !isTapReturn()){
		sel_ctrl_init(app,1,app.selGrp,5);
		app.selSys=0;
	}
	else{
		app.selSys=0;
		sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
		app.sftKeyChg2=0;
		app.item_dust_flg=0;
		// Leaving the menu resets the main menu's 10-entry selector and discard state, and
		// requests a resource unload before kill_menu.
		GSYS.res_unload_req_flg=1;
		kill_menu();
	}
}
else{
	// Closes the discard dialog just as menu_item_ctrl's dismiss keys do, including the return to
	// the tab row when the list is empty.
	app.mnuFlg&=~134217728;
	app.use_item_num=-1;
	app.genCnt=0;
	if(app.have_item_list_max<=0){
		app.selSys=0;
		sel_ctrl_init(app,1,app.selGrp,5);
	}
}
}




}
