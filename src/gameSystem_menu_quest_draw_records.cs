/*
 * Draws and drives the quest detail pages, the records screen with its reward gauges, and the
 * lure-rate gauge. menu_quest_draw renders one quest page from have_item_list and the quest flags
 * scr_flg[400 + quest], or two pages while a horizontal slide is under way. menu_rireki_init
 * totals the chests into genCnt, counts cleared main and sub quests, then pushes
 * menu_rireki_ctrl/draw/ret. The control reads each record through rireki_hen_dat_get and compares
 * the stage reached with the stages claimed in scr_hensu[4243 + record]. It hands out the reward
 * from trophy_housyuu_tbl once the pickup effect ends, and memori_gauge_draw and mayose_gauge_draw
 * draw framed bars with markers from gauge_memori_tbl and mayose_gauge_kijyun.
 */
using UnityEngine;
using System;
using System.IO.Compression;

public partial class gameSystem {

	// Names of quests 0-95 (flag scr_flg[400 + n]); one quest is shipped: 0, the way to the field.
	private string[] quest_name_tbl = quest_tbl_make("野原へ行こう");
	private string[] e_quest_name_tbl = quest_tbl_make("To the Field");
	// Chests left out of the total chest count until a variable (kind 0, scr_hensu) or flag
	// (kind 1, scr_flg) is set: { index, chests, kind } triples. Every shipped chest counts.
	private short[] takara_sousuu_minus_chk = { };
	// Sub-quests that count beaten monsters: {quest, flag of the quest taken, count wanted, flag
	// that counts, monster}; none shipped.
	private short[,] sub_quest_mon_cnt = new short[0, 5];
	// The lure's rate stops 0-4 (none, half, normal, double, triple): the range value
	// (scr_hensu[1275 + area]) each needs, as mayose_lv_min_get / mayose_lv_max_get open them:
	// 100 all five, 50 stops 1-3, less only stop 2.
	private int[] mayose_gauge_kijyun = { 100, 50, 0, 50, 100 };
	// Gauge rows of the records screen, row 3 + record (rows 0-2 are read by no code): the reward
	// icon's scale in percent and its y offset from the gauge, then { threshold, icon pattern }
	// for the three reward stages (the icon of the stage's reward item, get_item_icon).
	private int[][] gauge_memori_tbl = {
		null, null, null,
		new int[] { 50, -24, 100, 61, 1000, 61, 10000, 61 },		// steps walked
		new int[] { 50, -24, 1, 61, 5, 61, 10, 61 },				// chests opened
		new int[] { 50, -24, 1, 61, 5, 61, 10, 61 },				// quests cleared
		new int[] { 50, -24, 1, 61, 3, 61, 5, 61 },					// subquests cleared
		new int[] { 50, -24, 10, 61, 100, 61, 1000, 61 },			// monsters defeated
		new int[] { 50, -24, 5, 61, 10, 61, 20, 61 },				// longest combo
		new int[] { 50, -24, 1, 61, 3, 61, 5, 61 },					// longest overkill chain
		new int[] { 50, -24, 100, 61, 1000, 61, 10000, 61 },		// highest damage
		new int[] { 50, -24, 500, 61, 5000, 61, 50000, 61 },		// highest damage in a battle
		new int[] { 50, -24, 10, 61, 50, 61, 100, 61 },				// field skills cast
		new int[] { 50, -24, 1000, 61, 10000, 61, 100000, 61 },	// gold spent
		new int[] { 50, -24, 10, 61, 50, 61, 100, 61 },				// medals spent
		new int[] { 50, -24, 5, 61, 10, 61, 20, 61 },				// highest customise level
		new int[] { 50, -24, 1, 61, 10, 61, 100, 61 },				// harvests
		new int[] { 50, -24, 1, 61, 10, 61, 100, 61 },				// items harvested
		new int[] { 50, -24, 1, 61, 10, 61, 100, 61 },				// dispatches
		new int[] { 50, -24, 1, 61, 5, 61, 10, 61 },				// buddies released
		new int[] { 50, -24, 1, 61, 10, 61, 100, 61 },				// pot draws
		new int[] { 50, -24, 1, 61, 10, 61, 50, 61 },				// monsters let go
		new int[] { 50, -24, 1, 61, 5, 61, 12, 61 },				// special skills learned
	};
	// The counter of each record (4 pages of 5): { index, kind, unused, total }. Index 120/121
	// are the cleared main/sub quests, otherwise a scr_hensu slot read as a short (kind 0), an
	// int of two (1) or three shorts (2) (the forms Update_Counter and trophy_data_chk keep them
	// in). total is shown after the last stage (0: the bare count; the chests show genCnt).
	private int[][] rireki_hen_tbl = {
		new int[] { 1097, 1, 0, 0 },
		new int[] { 1106, 0, 0, 0 },
		new int[] { gameSystem.KEY_ALL_WORK_IDX, 0, 0, 0 },
		new int[] { 121, 0, 0, 0 },
		new int[] { 1099, 1, 0, 0 },
		new int[] { 1012, 0, 0, 0 },
		new int[] { 1009, 0, 0, 0 },
		new int[] { 1103, 2, 0, 0 },
		new int[] { 1079, 2, 0, 0 },
		new int[] { 1101, 1, 0, 0 },
		new int[] { 1005, 1, 0, 0 },
		new int[] { 1007, 1, 0, 0 },
		new int[] { 1078, 0, 0, 0 },
		new int[] { 1049, 0, 0, 0 },
		new int[] { 1037, 0, 0, 0 },
		new int[] { 1048, 0, 0, 0 },
		new int[] { 1039, 0, 0, 0 },
		new int[] { 1073, 1, 0, 0 },
		new int[] { 763, 0, 0, 0 },
		new int[] { 767, 0, 0, 12 },
	};
	// Reward item of each record's three stages, [record * 3 + stage]: herb, holy water and
	// antidote herb.
	private int[] trophy_housyuu_tbl = {
		0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,
		0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,
		0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,
		0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,  0, 1, 2,
	};

	/// <summary>
	/// Draws the quest detail page for the list picked by show_quest (0 main, 1 sub, other
	/// special). The quest shown is the one under itemIdxSta, or itemIdxStaKeep3 when
	/// itemIdxKeepFlag is set, with its number, name, state and description, plus the page
	/// indicator and the jump and scroll keys.
	/// </summary>
	private void menu_quest_draw(GameLib app) {
		int i,j,k,l,px,n,m,x,y;
		int loop_max=1;
		int dir=1;
		
		x=KEY_DIR_10;
		y=130;
		l=app.show_quest;
		window_draw(app,x,y,916,410,KEY_DIR_2,0,100);
		// For lists other than subquests the page indicator counts pages of ten: 23 quests give
		// (23+9)/10 = 3 pages, and quest 14 sits on page 14/10 = 1. Subquests get one page per
		// quest.
		if(app.show_quest!=1) {
			if(app.menu_flick_jump_idx>=0) {
				page_window_draw(app,480,94,KEY_DIR_14,KEY_DIR_22,(app.have_item_list_max+10-1)/10,app.menu_flick_jump_idx/10,0,960);
			} else {
				n=0;
				// The indicator only slides when the move crosses a ten-quest page boundary:
				// leftward from an index ending in 9, rightward from one ending in 0.
				if(app.menu_pos_add_x<0 && (app.itemIdxSta+1)%10==0) {
					n=app.menu_pos_add_x;
				} else if(app.menu_pos_add_x>0 && app.itemIdxSta%10==0) {
					n=app.menu_pos_add_x;
				}
				// With no slide and selOptSta 0, the indicator is given 2 in place of an offset.
				if(app.selOptSta==0 && n==0) {
					n=2;
				}
				page_window_draw(app,480,94,KEY_DIR_14,KEY_DIR_22,(app.have_item_list_max+10-1)/10,app.itemIdxSta/10,n,960);
			}
		} else {
			if(app.menu_flick_jump_idx>=0) {
				page_window_draw(app,480,94,KEY_DIR_14,KEY_DIR_22,app.have_item_list_max,app.menu_flick_jump_idx,0,960);
			} else {
				n=app.menu_pos_add_x;
				if(app.selOptSta==0 && n==0) {
					n=2;
				}
				page_window_draw(app,480,94,KEY_DIR_14,KEY_DIR_22,app.have_item_list_max,app.itemIdxSta,n,960);
			}
		}

		if(app.have_item_list_max>0) {
			// While sliding, drawing goes through a 960×410 request region with clipping off; x
			// loses screen_ofx, y becomes -screen_ofy (y -= y + screen_ofy), and two pages are
			// drawn.
			if(app.menu_pos_add_x!=0) {
				req_flush(1);
				g2d_req_init(layer_zoom[cam_layer],screen_ofx,y-screen_ofy,960,410,480,205);
				clip_enable_flg=false;
				x-=screen_ofx;
				y-=y+screen_ofy;
				loop_max=2;
			}
			
			int idx;
			if(app.itemIdxKeepFlag) {
				idx=app.itemIdxStaKeep3;
			} else {
				idx=app.itemIdxSta;
			}
			i=app.have_item_list[idx];
			
			for(m=0;m<loop_max;m++) {
				px=x+app.menu_pos_add_x;
				// The second page is the neighbour the slide reveals: the previous quest (dir -1)
				// when moving right, the next one otherwise, placed 960 pixels to that side. A
				// flick jump draws its target instead.
				if(m!=0 && app.menu_pos_add_x>0) {
					dir=-1;
				}
				if(app.menu_flick_jump_idx>=0 && m>0) {
					idx=app.menu_flick_jump_idx;
				} else {
					idx=idx+m*dir;
				}
				px+=960*(m*dir);

				i=app.have_item_list[idx];
				
				__setColor(app,16756736);
				setShadowColor(app,0);
				if(l==0) {
					// The shown number comes from the quest's position in quest_narabi_tbl: main
					// quests count from 1, subquests from position 73 and special quests from 96,
					// so position 75 in the sub list reads 75+1-73 = 3.
					j=System.Array.IndexOf<short>(quest_narabi_tbl,(short)i);
					if(japan) {
						string str=string.Format("メインクエスト{0}",get_str_large_num(app,j+1,2));
						drawString_sub(app,str,px+456,y+KEY_DIR_4,9);
					} else {
						string str=string.Format("Main Quest {0}",get_str_large_num(app,j+1,2));
						drawString_sub(app,str,px+456,y+KEY_DIR_4,9);
					}
				} else if(l==1) {
					j=System.Array.IndexOf<short>(quest_narabi_tbl,(short)i);
					if(japan) {
						string str=string.Format("サブクエスト{0}",get_str_large_num(app,j+1-73,2));
						drawString_sub(app,str,px+456,y+KEY_DIR_4,9);
					} else {
						string str=string.Format("Subquest {0}",get_str_large_num(app,j+1-73,2));
						drawString_sub(app,str,px+456,y+KEY_DIR_4,9);
					}
				} else {
					j=System.Array.IndexOf<short>(quest_narabi_tbl,(short)i);
					if(japan) {
						string str=string.Format("ＳＰクエスト{0}",get_str_large_num(app,j+1-96,2));
						drawString_sub(app,str,px+456,y+KEY_DIR_4,9);
					} else {
						string str=string.Format("Special Quest {0}",get_str_large_num(app,j+1-96,2));
						drawString_sub(app,str,px+456,y+KEY_DIR_4,9);
					}
				}

				// A quest whose flag is 0 shows only its number; its name and details are left
				// out.
				if(app.scr_flg[400+i]==0) {
					continue;
				}

				__setColor(app,16777215);
				if(japan) {
					drawString_sub(app,get_pname_chg(app,quest_name_tbl[i]),px+456,y+KEY_DIR_4+KEY_DIR_16+KEY_DIR_1,9);
				} else {
					drawString_sub(app,get_pname_chg(app,e_quest_name_tbl[i]),px+456,y+KEY_DIR_4+KEY_DIR_16+KEY_DIR_1,9);
				}
				
				// Subquest flag 2 gets the resolved label and flag 3 the open-again label; other
				// flags draw no label.
				if(l==1) {
					if(app.scr_flg[400+i]==2) {
						__setColor(app,16711680);
						setShadowColor(app,0);
						if(japan) {
							drawString_sub(app,"解決済み",px+KEY_DIR_24+KEY_DIR_SHARP,y+KEY_DIR_SC_DN,9);
						} else {
							drawString_sub(app,"Resolved",px+KEY_DIR_24+KEY_DIR_SHARP,y+KEY_DIR_SC_DN,9);
						}
						__setColor(app,16777215);
					} else if(app.scr_flg[400+i]==3) {
						__setColor(app,65280);
						setShadowColor(app,0);
						if(japan) {
							drawString_sub(app,"再受付可能",px+KEY_DIR_24+KEY_DIR_SHARP,y+KEY_DIR_SC_DN,9);
						} else {
							drawString_sub(app,"Available",px+KEY_DIR_24+KEY_DIR_SHARP,y+KEY_DIR_SC_DN,9);
						}
						__setColor(app,16777215);
					}
				}
				
				__setColor(app,16777215);
				// Non-sub quests print every description line in one column; subquests use a fixed
				// layout instead.
				if(l!=1) {
					if(japan) {
						j=quest_setumei_tbl[i].Length;
						for(k=0;k<j;k++) {
							drawString_sub(app,get_quest_setumei_chg(app,quest_setumei_tbl[i][k]),px+456,y+79+KEY_DIR_16+k*KEY_DIR_16,9);
						}
					} else {
						j=e_quest_setumei_tbl[i].Length;
						for(k=0;k<j;k++) {
							drawString_sub(app,get_quest_setumei_chg(app,e_quest_setumei_tbl[i][k]),px+456,y+79+KEY_DIR_16+k*KEY_DIR_16,9);
						}
					}
				} else {
					// Subquest description lines are 0 client (passed through get_pname_chg), 1
					// location, 2-4 body and 5-6 reward. Each block is drawn only when the array
					// is long enough to hold it, while the reward heading is drawn regardless.
					if((japan && quest_setumei_tbl[i].Length>=2) || (!japan && e_quest_setumei_tbl[i].Length>=2)) {
						__setColor(app,65535*256);
						if(japan) {
							drawString_sub(app,"■依頼主",px+456-100,y+79+KEY_DIR_16,9);
							__setColor(app,255*256+255);
							drawString_sub(app,"■場所",px+456+100,y+79+KEY_DIR_16,9);
							__setColor(app,16777215);
							drawString_sub(app,get_pname_chg(app,quest_setumei_tbl[i][0]),px+456-100,y+79+60,9);
							drawString_sub(app,quest_setumei_tbl[i][1],px+456+100,y+79+60,9);
						} else {
							drawString_sub(app,"■Client",px+456-100,y+79+KEY_DIR_16,9);
							__setColor(app,255*256+255);
							drawString_sub(app,"■Location",px+456+100,y+79+KEY_DIR_16,9);
							__setColor(app,16777215);
							drawString_sub(app,get_pname_chg(app,e_quest_setumei_tbl[i][0]),px+456-100,y+79+60,9);
							drawString_sub(app,e_quest_setumei_tbl[i][1],px+456+100,y+79+60,9);
						}
					}
					if((japan && quest_setumei_tbl[i].Length>=5) || (!japan && e_quest_setumei_tbl[i].Length>=5)) {
						for(j=0;j<3;j++) {
							if(japan) {
								drawString_sub(app,get_quest_setumei_chg(app,quest_setumei_tbl[i][j+2]),px+456,y+96+KEY_DIR_16*(3+j),9);
							} else {
								drawString_sub(app,get_quest_setumei_chg(app,e_quest_setumei_tbl[i][j+2]),px+456,y+96+KEY_DIR_14*(3+j),9);
							}
						}
					}
					
					__setColor(app,16756736);
					if(japan) {
						drawString_sub(app,"報酬",px+456,y+322-60+KEY_DIR_16-KEY_DIR_15,9);
					} else {
						drawString_sub(app,"Reward: ",px+456,y+322-60+KEY_DIR_16-KEY_DIR_15+1,9);
					}
					if((japan && quest_setumei_tbl[i].Length>=7) || (!japan && e_quest_setumei_tbl[i].Length>=7)) {
						__setColor(app,16777215);
						for(j=0;j<2;j++) {
							if(japan) {
								drawString_sub(app,get_quest_setumei_chg(app,quest_setumei_tbl[i][5+j]),px+456,y+322+KEY_DIR_16*j-KEY_DIR_15,9);
							} else {
								drawString_sub(app,get_quest_setumei_chg(app,e_quest_setumei_tbl[i][5+j]),px+456,y+322+2+KEY_DIR_16*j-KEY_DIR_15,9);
							}
						}
					}
				}
				
				__setColor(app,16777215);
				// Only the first row of sub_quest_mon_cnt for this quest whose taken flag is above
				// 0 is used. It shows the count wanted minus the counting flag, so 10 wanted and 7
				// counted shows 3.
				for(n=0;n<sub_quest_mon_cnt.GetLength(0);n++) {
					if(i==sub_quest_mon_cnt[n,0] && app.scr_flg[sub_quest_mon_cnt[n,1]]>0) {
						j=sub_quest_mon_cnt[n,2];
						k=app.scr_flg[sub_quest_mon_cnt[n,3]];
						if(japan) {
							string str=string.Format("残り討伐数：{0}",get_str_large_num(app,j-k,1));
							drawString_sub(app,str,px+456,y+100+270-KEY_DIR_MENU,1);
						} else {
							string str=string.Format("Left to kill:  {0}",get_str_large_num(app,j-k,1));
							drawString_sub(app,str,px+456,y+100+270-KEY_DIR_MENU,1);
						}
						break;
					}
				}
			}

			// Restores the normal request region and clipping after a slide, before the fixed keys
			// are drawn.
			if(app.menu_pos_add_x!=0) {
				req_flush(1);
				g2d_req_init(layer_zoom[cam_layer]);
				clip_enable_flg=true;
			}
			if(app.have_item_list_max>1) {
				drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);
				
				__setColor(app,16777215);
				setShadowColor(app,0);
				
				n=1;
				m=1;
				// Bit 256*64 is added to the jump window's style and the text colour changes when
				// sys_save[KEY_DIR_17] is set and selOptSta is nonzero.
				if(app.sys_save[KEY_DIR_17]!=0 && app.selOptSta!=0) {
					n|=256*64;
					__setColor(app,65535*256);
				}
				// The jump button appears only when not sliding and get_quest_no_end_num returns 0
				// or more. It sits at x 640, or 320 pixels from the right screen edge when
				// scr_hensu[299] is 0 or less.
				if(app.menu_pos_add_x==0 && get_quest_no_end_num(app,0,app.itemIdx,1)>=0) {
					int win_x=640;
					if(app.scr_hensu[299]<=0) {
						win_x=-screen_ofx+(screen_width-320);
					}
					// In the main list the button is hidden on the last entry. For subquests it
					// needs a genCnt of 2 or more, or of 1 while the shown quest's flag is not 1.
					if(l==0 && app.itemIdx!=app.have_item_list_max-1) {
						window_draw(app,win_x,KEY_DIR_1,300,60,n,m,100);
						if(japan) {
							drawString_sub(app,"進行中検索",win_x+150,KEY_DIR_19,9);
						} else {
							drawString_sub(app,"Current Main Quest",win_x+150,KEY_DIR_19,9);
						}
						sys_key_req(14,win_x,KEY_DIR_1,300,60,1,2);
					} else if(l==1) {
						if(app.genCnt>=2 || (app.genCnt==1 && app.scr_flg[400+i]!=1)) {
							window_draw(app,win_x,KEY_DIR_1,300,60,n,m,100);
							if(japan) {
								drawString_sub(app,"進行中のサブクエスト",win_x+150,KEY_DIR_19,9);
							} else {
								drawString_sub(app,"Current Subquests",win_x+150,KEY_DIR_19,9);
							}
							sys_key_req(14,win_x,KEY_DIR_1,300,60,1,2);
						}
					}
				}
			}
			if(app.have_item_list_max>1 && app.selOptSta!=0) {
				// The left and right arrows bob by sysTim/4%4 (0-3 pixels) and register the scroll
				// keys.
				draw_ptn_sub2(app,265,10-app.sysTim/4%4,287+1,100,100,0,70,100,0,0,0,0,0,0);
				sys_key_req(KEY_DIR_SC_UP,10,290,KEY_DIR_ANA_ALL,60,1,2);
				draw_ptn_sub2(app,266,900+app.sysTim/4%4,287+1,100,100,0,70,100,0,0,0,0,0,0);
				sys_key_req(KEY_DIR_SC_DN,895,290,KEY_DIR_ANA_ALL,60,1,2);
			}

		} else {
			// An empty list shows one centred message in place of the page.
			__setColor(app,16777215);
			if(japan) {
				drawStringCenter("受注しているクエストがありません。",480,y+79+KEY_ALL_WORK_IDX);
			} else {
				drawStringCenter("Current Special Quest",480,y+79+KEY_ALL_WORK_IDX);
			}
		}
	}

	/// <summary>
	/// Draws a record gauge: a frame, a fill for num, and a marker with a reward icon at each stage
	/// threshold of row memori_tbl_idx. num above the last threshold is clamped, and a full gauge
	/// with cmp_draw_flg nonzero gets a completion pattern after it.
	/// </summary>
	private void memori_gauge_draw(GameLib app,int x,int y,int width,long num,int memori_tbl_idx,int cmp_draw_flg) {
		int i,j,k;
		int w=0;
		// max_num is the row's second-to-last entry, the last stage's threshold: 10000 for the
		// steps-walked row.
		int h,max_num=gauge_memori_tbl[memori_tbl_idx][gauge_memori_tbl[memori_tbl_idx].Length-2];
		
		if(num>max_num) {
			num=max_num;
		}
		
		draw_ptn_sub(app,326,x,y,100,100,0);
		draw_ptn_sub(app,327,x+KEY_DIR_5,y,(width-KEY_DIR_26)*100/KEY_DIR_4+7,100,0);
		draw_ptn_sub(app,328,x+width-KEY_DIR_6,y,100,100,0);
		if(num==max_num && cmp_draw_flg!=0) {
			draw_ptn(app,314,x+width+5,y-1);
		}
		// Fill width is (width-6)*num/max_num, forced to width-6 when full and to at least 4 so a
		// small count still shows. With width 306, 1000 of 10000 steps gives 300*1000/10000 = 30.
		if(num>0) {
			w=(int)((width-6)*num/max_num);
			if(num==max_num) {
				w=width-6;
			}
			if(w<4) {
				w=4;
			}
			draw_ptn_sub(app,329,x+3,y+2,100*w/KEY_DIR_18,100,0);
		}
		
		h=gauge_memori_tbl[memori_tbl_idx][0];
		int ofs_y=gauge_memori_tbl[memori_tbl_idx][1];
		// There is one marker per {threshold, pattern} pair, (length-2)/2 = 3 per shipped row, at
		// (width-6)*threshold/max_num computed in long. The icon is scaled to h percent and
		// centred by half its width, taken from the low 16 bits of all_ptn[pattern*4+2].
		for(k=(gauge_memori_tbl[memori_tbl_idx].Length-2)/2,i=0;i<k;i++) {
			j=(int)((long)(width-6)*(long)gauge_memori_tbl[memori_tbl_idx][2+i*2]/max_num);
			draw_ptn(app,335,x+j-2,y-4);
			int half_w=(app.all_ptn[gauge_memori_tbl[memori_tbl_idx][2+i*2+1]*4+2]&65535)*h/100/2;
			draw_ptn_sub(app,gauge_memori_tbl[memori_tbl_idx][2+i*2+1],x+j-half_w,y+ofs_y,h,h,0);
		}
	}

	/// <summary>
	/// Draws the lure-rate gauge of area mayose_idx: a bar filled to the area's range value
	/// scr_hensu[1275 + area], out of 100, and a button per rate stop. The current setting
	/// scr_hensu[1235 + area] is drawn with its own pattern and named in a line at 480,326.
	/// </summary>
	private void mayose_gauge_draw(GameLib app,int x,int y,int mode,int mayose_idx,int active_idx) {
		int i,j,k,n,end_idx,sta_idx;
		int now=app.scr_hensu[1275+mayose_idx];
		string[] str_tbl={"無し","半分","標準","２倍","３倍"};
		string[] str_tbl2={"None","Half","Normal","Double","Triple"};

		sta_idx=0;
		end_idx=5;
		n=600;
		// mode 0 shows stops 0-4 on a 600-wide frame; any other mode shows stops 1-3 on a 300-wide
		// frame shifted 150 to the right to sit under them.
		if(mode!=0) {
			sta_idx=1;
			end_idx=4;
			n=300;
		}
		draw_ptn_sub(app,326,x+sta_idx*150,y,100,100,0);
		draw_ptn_sub(app,327,x+KEY_DIR_5+sta_idx*150,y,(n-KEY_DIR_26)*100/KEY_DIR_4+7,100,0);
		draw_ptn_sub(app,328,x+n-KEY_DIR_6+sta_idx*150,y,100,100,0);
		// The fill is sized on 600 and centred at x+300 in both modes: now 50 gives k = 594*50/100
		// = 297, starting at x+300-148 = x+152.
		n=600;
		if(now>0) {
			k=(int)((n-6)*now/100);
			if(now==100) {
				k=n-6;
			}
			if(k<4) {
				k=4;
			}
			draw_ptn_sub(app,329,x+3+300-3-k/2,y+2,100*k/KEY_DIR_18,100,0);
		}
		// A stop whose requirement in mayose_gauge_kijyun exceeds now is drawn at half alpha, and
		// the active stop takes icade_col_par_get(0). Touch key 14+i is registered only while the
		// alpha is 100, so locked stops get none.
		for(i=sta_idx;i<end_idx;i++) {
			j=100;
			if(active_idx==i) {
				j=icade_col_par_get(0);
			}
			if(mayose_gauge_kijyun[i]>now) {
				j/=2;
			}
			if(app.scr_hensu[1235+mayose_idx]!=i) {
				draw_ptn_sub2(app,318,x+i*150-KEY_DIR_5-7,y-KEY_DIR_5,100,100,0,90,j,0,0,0,0,0,0);
			} else {
				draw_ptn_sub2(app,KEY_DIR_16,x+i*150-KEY_DIR_12-7,y-KEY_DIR_12,100,100,0,90,j,0,0,0,0,0,0);
			}
			if(j==100) {
				sys_key_req(14+i,x+i*150-KEY_DIR_12-7,y-KEY_DIR_12,67,67,1,2);
			}
		}

		__setColor(app,16777215);
		// The current and active stops are highlighted, and a locked stop's grey overrides both
		// because it is set last.
		for(i=sta_idx;i<end_idx;i++) {
			__setColor(app,16777215);
			if(app.scr_hensu[1235+mayose_idx]==i) {
				if(japan) {
					drawString_sub(app,"現在の設定："+str_tbl[i],480,326,9);
				} else {
					drawString_sub(app,"Current: "+str_tbl2[i],480,326,9);
				}
				__setColor(app,65535*256);
			}
			if(active_idx==i) {
				__setColor(app,65535*256);
			}
			if(mayose_gauge_kijyun[i]>now) {
				__setColor(app,9737364);
			}
			if(japan) {
				drawString_sub(app,str_tbl[i],x+i*150+8-7,y+KEY_DIR_ANA_ALL4,9);
			} else {
				drawString_sub(app,str_tbl2[i],x+i*150+8-7,y+KEY_DIR_ANA_ALL4,9);
			}
		}
	}

	/// <summary>
	/// Leaves the quest screen: resets the soft-key state and genCnt, then closes this menu through
	/// kill_menu.
	/// </summary>
	private void menu_quest_ret(GameLib app) {
		app.sftKeyChg=3;
		app.sftKeyChg2=0;
		app.sub_cock_draw_cancel_flg=0;
		app.genCnt=0;
		
		kill_menu();
	}

	/// <summary>
	/// Opens the records screen at page 0, row 0 and fills genCnt with the chest total. That total
	/// is the sum of each positive map_item_max_tbl entry, less the chests of
	/// takara_sousuu_minus_chk rows whose variable or flag is still 0.
	/// </summary>
	private void menu_rireki_init(GameLib app) {
		app.sub_cock_draw_cancel_flg=1;
		app.selGrp=0;
		app.selOpt=0;
		
		app.genCnt=0;
		int i,j;
		for(i=0;i<map_item_max_tbl.Length;i++) {
			for(j=0;j<map_item_max_tbl[i].Length;j++) {
				if(map_item_max_tbl[i][j]>0) {
					app.genCnt+=map_item_max_tbl[i][j];
				}
			}
		}
		for(i=0;i<takara_sousuu_minus_chk.Length/3;i++) {
			if((takara_sousuu_minus_chk[i*3+2]==0 && app.scr_hensu[takara_sousuu_minus_chk[i*3]]==0) || (takara_sousuu_minus_chk[i*3+2]==1 && app.scr_flg[takara_sousuu_minus_chk[i*3]]==0)) {
				app.genCnt-=takara_sousuu_minus_chk[i*3+1];
			}
		}

		// Counts the same way as rireki_hen_dat_init: flag-2 quests in the main list go to
		// quest_clear_num, those in the sub list to quest_clear_num2. set_quest_list rebuilds
		// have_item_list, so afterwards it holds the sub list.
		set_quest_list(app,0);
		app.quest_clear_num=0;
		for(i=0;i<app.have_item_list_max;i++) {
			if(app.scr_flg[400+app.have_item_list[i]]==2) {
				app.quest_clear_num+=1;
			}
		}
		set_quest_list(app,1);
		app.quest_clear_num2=0;
		for(i=0;i<app.have_item_list_max;i++) {
			if(app.scr_flg[400+app.have_item_list[i]]==2) {
				app.quest_clear_num2+=1;
			}
		}

		
		// farm_efe_set 0 means no reward pickup is pending.
		app.farm_efe_set=0;
		menu_flick_init(app);
		page_window_touch_init(app);
		draw_2d_req_init(app);
		add_menu(menu_rireki_ctrl,menu_rireki_draw,menu_rireki_ret);
	}

	/// <summary>
	/// Per-frame control of the records screen. Record r = selGrp*5 + selOpt (4 pages of 5 rows, so
	/// 0-19), and scr_hensu[4243 + r] counts the stages already claimed, 0-3.
	/// </summary>
	private void menu_rireki_ctrl(GameLib app) {
		int i;
		int decide_flg=0;
		int j;
		int page_max=4;
		
		// While a pickup is pending, input is ignored. Once req_efe_idx is 0 again, the next
		// reward trophy_housyuu_tbl[r*3 + claimed] is announced and added by item_chk, and the
		// claimed count goes up by one.
		if(app.farm_efe_set!=0) {
			if(req_efe_idx==0) {
				if(japan) {
					dialog(app,item_nam_tbl[trophy_housyuu_tbl[(app.selGrp*5+app.selOpt)*3+app.scr_hensu[4243+app.selGrp*5+app.selOpt]]]+"　を報酬として受け取った！");
				} else {
					dialog(app,e_item_nam_tbl[trophy_housyuu_tbl[(app.selGrp*5+app.selOpt)*3+app.scr_hensu[4243+app.selGrp*5+app.selOpt]]]+" received as a reward!");
				}
				item_chk(app,trophy_housyuu_tbl[(app.selGrp*5+app.selOpt)*3+app.scr_hensu[4243+app.selGrp*5+app.selOpt]],1);
				app.scr_hensu[4243+app.selGrp*5+app.selOpt]+=1;
				app.farm_efe_set=0;
			}
		} else {
			// Soft keys 106 and 107 act as page left and right (joyCnt bits 128 and 64) only while
			// no move key is held.
			if((app.joy&gameSystem.DEF_KEY_MOVE)==0) {
				if(IsButtonDownSoftKey(true,106)) {
					app.joyCnt|=128;
				} else if(IsButtonDownSoftKey(true,107)) {
					app.joyCnt|=64;
				}
			}
			
			// menu_flick_chk returns 0 for normal input, while 2 and 3 wrap to the first and last
			// page. A tapped page indicator returns its page plus one: another page starts a flick
			// there, and the same page just resets the touch state.
			j=menu_flick_chk(app,app.selGrp,(page_max-1));
			if(j==0) {
				j=page_window_touch_ctrl(app,480,KEY_DIR_29,KEY_DIR_14,KEY_DIR_22,page_max,app.selGrp);
				if(j>0) {
					if((j-1)!=app.selGrp) {
						snd_req_sub(app,24,1);
						menu_flick_set(app,(j-1),app.selGrp,1,0);
					} else {
						page_window_touch_init(app);
					}
				}
			} else if(j==2) {
				menu_flick_set(app,0,app.selGrp,1,1);
			} else if(j==3) {
				menu_flick_set(app,(page_max-1),app.selGrp,1,1);
			}
			
			if(j==0) {
				// Since + binds tighter than &, these masks are 1225 and 2031616. A tapped row key
				// selects the row (its key index minus 2), and tapping the row already selected
				// decides it.
				if((app.joyCnt&1224+1)==0 && (app.joyTrg&2030592+1024)!=0) {
					i=get_sc_key_idx(app.joyTrg&2030592+1024)-2;
					if(app.selOpt==i) {
						decide_flg=1;
					} else {
						app.selOpt=i;
						snd_req_sub(app,23,1);
					}
				}
				if((app.joyTrg&1024)!=0 || decide_flg!=0) {
					snd_req_sub(app,24,1);
					// hensu_dat is the record's current value, and quest_clear_dankai_get turns it
					// into the stage reached. A reward is offered only while the claimed count is
					// below that stage.
					long hensu_dat=rireki_hen_dat_get(app,app.selGrp*5+app.selOpt);
					i=quest_clear_dankai_get(app,app.selGrp*5+app.selOpt,hensu_dat);
					if(app.scr_hensu[4243+app.selGrp*5+app.selOpt]<i) {
						int item_no=trophy_housyuu_tbl[(app.selGrp*5+app.selOpt)*3+app.scr_hensu[4243+app.selGrp*5+app.selOpt]];
						// When item_max_chk reports the item cannot be added, a dialog says so,
						// with its own wording for items 100-179. Otherwise pickup effect 495
						// starts, and the pending branch above gives the reward on a later frame.
						if(item_max_chk(app,item_no,1)!=0) {
							app.dialogFlg=2;
							if(japan) {
								if(item_no>=100 && item_no<180) {
									dialog(app,"武器の所持数が限界のため受け取れません。");
								} else {
									dialog(app,"報酬アイテムの所持数が限界のため受け取れません。");
								}
							} else {
								if(item_no>=100 && item_no<180) {
									dialog(app,"Cannot carry anymore weapons!");
								} else {
									dialog(app,"Cannot carry anymore of this item!");
								}
							}
						} else {
							draw_2d_req_init(app);
							draw_2d_req(app,495,screen_ofx+466,screen_ofy+320,0);
							req_efe_idx+=1;
							app.farm_efe_set=1;
						}
					} else {
						// With nothing to claim, a claimed count of 3 means all three rewards are
						// taken; any other count means the next stage is not reached yet.
						app.dialogFlg=2;
						if(japan) {
							if(app.scr_hensu[4243+app.selGrp*5+app.selOpt]==3) {
								dialog(app,"既に全ての報酬を受け取っている項目です。");
							} else {
								dialog(app,"まだ報酬条件に達していません。");
							}
						} else {
							if(app.scr_hensu[4243+app.selGrp*5+app.selOpt]==3) {
								dialog(app,"All rewards for this category have been received!");
							} else {
								dialog(app,"Not yet met the conditions for this reward!");
							}
						}
					}
				} else if((app.joyCnt&128)!=0 || (app.joyTrg&4096)!=0) {
					// Page left slides to the previous page with menu_pos_spd_x 1, or flicks round
					// from page 0 to the last page; page right mirrors this.
					snd_req_sub(app,23,1);
					if(app.selGrp>0) {
						app.menu_pos_add_x=0;
						app.menu_pos_spd_x=1;
					} else {
						menu_flick_set(app,(page_max-1),app.selGrp,1,1);
					}
				} else if((app.joyCnt&64)!=0 || (app.joyTrg&8192)!=0) {
					snd_req_sub(app,23,1);
					if(app.selGrp<(page_max-1)) {
						app.menu_pos_add_x=0;
						app.menu_pos_spd_x=-1;
					} else {
						menu_flick_set(app,0,app.selGrp,1,1);
					}
				} else if((app.joyCnt&1)!=0) {
					// Up and down move the row, wrapping within 0-4.
					snd_req_sub(app,23,1);
					app.selOpt-=1;
					if(app.selOpt<0) {
						app.selOpt=4;
					}
				} else if((app.joyCnt&8)!=0) {
					snd_req_sub(app,23,1);
					app.selOpt+=1;
					if(app.selOpt>=5) {
						app.selOpt=0;
					}
				}
			}

			// menu_flick_ctrl moves selGrp along the flick. When it reports a result and a jump
			// target is set, selGrp takes the target and the target is cleared to -1.
			j=menu_flick_ctrl(app,ref app.selGrp,1);
			if(j!=0 && app.menu_flick_jump_idx>=0) {
				app.selGrp=app.menu_flick_jump_idx;
				app.menu_flick_jump_idx=-1;
			}
		}
	}

	/// <summary>
	/// Returns the current value of record idx. Index KEY_ALL_WORK_IDX gives quest_clear_num and
	/// 121 gives quest_clear_num2, both checked before the kind; otherwise scr_hensu is read by
	/// kind, and kind 2 passes three consecutive slots to sint_get2.
	/// </summary>
	private long rireki_hen_dat_get(GameLib app,int idx) {
		long ret;
		if(rireki_hen_tbl[idx][0]==gameSystem.KEY_ALL_WORK_IDX) {
			ret=app.quest_clear_num;
		} else if(rireki_hen_tbl[idx][0]==121) {
			ret=app.quest_clear_num2;
		} else if(rireki_hen_tbl[idx][1]==0) {
			ret=app.scr_hensu[rireki_hen_tbl[idx][0]];
		} else if(rireki_hen_tbl[idx][1]==1) {
			ret=sint_get(app,app.scr_hensu,rireki_hen_tbl[idx][0]);
		} else {
			ret=sint_get2(app,app.scr_hensu,rireki_hen_tbl[idx][0],rireki_hen_tbl[idx][0]+1,rireki_hen_tbl[idx][0]+2);
		}
		return ret;
	}

	/// <summary>
	/// Recounts the cleared main and sub quests (flag 2) into quest_clear_num and quest_clear_num2.
	/// have_item_list is left holding the sub list from the last set_quest_list call.
	/// </summary>
	private void rireki_hen_dat_init(GameLib app) {
		int i;
		set_quest_list(app,0);
		app.quest_clear_num=0;
		for(i=0;i<app.have_item_list_max;i++) {
			if(app.scr_flg[400+app.have_item_list[i]]==2) {
				app.quest_clear_num+=1;
			}
		}
		set_quest_list(app,1);
		app.quest_clear_num2=0;
		for(i=0;i<app.have_item_list_max;i++) {
			if(app.scr_flg[400+app.have_item_list[i]]==2) {
				app.quest_clear_num2+=1;
			}
		}
	}
}
