/*
 * Handles battle status for fighters indexed by idx, where indices from btl_ply_max up are read
 * through monster_dat_tbl[idx-btl_ply_max]. It draws ailment, resistance and countdown icons,
 * which alternate with stat-change arrows. It also rolls per-turn clearing of timed statuses,
 * applies capped stat raises and lowers, and reinserts a fighter into the action queue. The
 * per-slot arrays app.btl_chr_stat_counter, btl_stat_chk_start_cnt and btl_stat_chk_max_cnt are
 * shared state: stat_counter_set arms a slot, stat_counter_reset advances and rolls it,
 * para_chg_dat_set arms slots 8 to 11, and the draw routine reads slot KEY_DIR_2 for its countdown
 * number.
 */
using System.Xml.Serialization;
using  UnityEngine;
using  UnityEngine.UI;
using  System;
public partial class gameSystem {
	// The raised and lowered stat arrows of a fighter (agl, str, def, mnd): the status bits that show
	// them and each stat's icon. No shipped status has an arrow (as stat_darw_list, gameSystem_party_stat_draw.cs): none
	// is drawn.
	int [] stat_up_flg_list = { 0, 0, 0, 0 };
	int [] stat_down_flg_list = { 0, 0, 0, 0 };
	int [] stat_icon_list = { 0, 0, 0, 0 };
	// Resistance icons (stat_taisei_darw_list, gameSystem_mini_map_top_msg.cs): none shipped.
	short [] stat_taisei_darw_icon_tbl = { };
	void btl_stat_ptn_draw( GameLib app, int  idx, int  x, int  y, int  stat ) {
		int  a,b,c,d,f,g,h,i,j,l,n,o,p,r,t,u,v;
		// w is the icon count per row: 3 for party fighters, raised to 4 for idx at or past
		// btl_ply_max.
		int  w = 3;
		bool  z = false;
		// Holds each added stat's magnitude in units of KEY_DIR_11, in agl, str, def, mnd order to
		// match stat_icon_list; each value is passed directly as a pattern number drawn beside the
		// arrow.
		int [] ah = new int [] {
				Math.Abs( (int) (app.btl_chr_add_agl[idx]/KEY_DIR_11)),
				Math.Abs( (int) (app.btl_chr_add_str[idx]/KEY_DIR_11)),
				Math.Abs( (int) (app.btl_chr_add_def[idx]/KEY_DIR_11)),
				Math.Abs( (int) (app.btl_chr_add_mnd[idx]/KEY_DIR_11))
			};
		if( idx >= app.btl_ply_max ) {
			w = 4;
		}
		b = 0;
		// t sizes the arrow page (mode 0) and u sizes the icon page (modes 1 and 2); the tests
		// below add the extra icons that are drawn after the ailment loops.
		t = st_icon_draw_num_get( app, stat, 0, idx );
		u = st_icon_draw_num_get( app, stat, 1, idx );
		u += st_icon_draw_num_get( app, stat, 2, idx );
		// These flag tests must match the drawing tests further down, in the same order and with
		// the same exclusive else, or u and v will not match the icons actually drawn.
		if( ((app.btl_chr_flg[idx] & (1073741824|4194304|16384)) != 0 ) || ((app.btl_chr_flg2[idx] & (1048576|32768|128)) != 0 ) || ((app.btl_chr_flg3[idx] & (268435456|8388608|4194304|2097152|1048576|256|1)) != 0 ) || ((idx >= app.btl_ply_max ) && ((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7] & 8192) != 0 )) ) {
			u++;
		}
		else if( ((app.btl_chr_flg[idx] & (536870912|8192)) != 0 ) || ((app.btl_chr_flg2[idx] & (65536|16384)) != 0 ) || ((app.btl_chr_flg3[idx] & (32768)) != 0 ) ) {
			u++;
		}
		if( ((app.btl_chr_flg[idx] & (33554432)) != 0 ) || ((app.btl_chr_flg3[idx] & (16|4)) != 0 ) ) {
			u++;
		}
		if( ((app.btl_chr_flg[idx] & (67108864)) != 0 ) ) {
			// The countdown flag counts as two cells because it draws an icon plus a number.
			u++;
			u++;
		}
		else if( (((((t <= 2 )) && ((u <= w ))))) ) {
			z = true;
		}
		// v is the number of icons still to place, counted from the start of the current row; it
		// drops by w each time a row fills.
		v = u;
		g = 1;
		// i is the column pitch and g the left offset; both are wider for monster rows.
		i = KEY_DIR_11;
		if( idx >= app.btl_ply_max ) {
			i = KEY_DIR_12;
			g = KEY_DIR_ANA_ALL3;
		}
		// The icon page shows during the first 60 ticks of every 120 of sysTim, always when z is
		// set, and always when the arrow page would be empty (t 0, u not 0).
		if( (((((((app.sysTim%120 < 60 )) || ((z == true )))) || ((((t == 0 )) && (((u != 0 )))))))) ) {
			l = stat_taisei_darw_list.Length;
			for( a = 0; a < l; a++ ) {
				// A resistance shows only while its ailment is absent: entry 536870912 is checked
				// against btl_chr_flg2 bit 33554432, and every other entry is checked against the
				// matching stat_darw_list bit in stat.
				if( (((app.btl_chr_flg3[idx] & (stat_taisei_darw_list[a])) != 0 )) ) {
					if( (((((stat_taisei_darw_list[a] == 536870912 )) && (( (app.btl_chr_flg2[idx] & (33554432)) == 0 )))) || ((((stat_taisei_darw_list[a] != 536870912 )) && (( (stat & stat_darw_list[a]) == 0 ))))) ) {
						// For monsters, a row with fewer than w icons left is anchored
						// v*KEY_DIR_SC_DN left of x. Example with w 4 and u 6: the first row uses
						// x-g, then v becomes 2 and the second row starts at x-2*KEY_DIR_SC_DN.
						if( (((v < w )) && ((idx >= app.btl_ply_max ))) ) {
							draw_ptn_sub( app, (int) stat_taisei_darw_icon_tbl[a], x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
							// Pattern 95 is overlaid at size KEY_DIR_25 on each resistance icon.
							draw_ptn_sub2( app, 95, x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),KEY_DIR_25,KEY_DIR_25,(int) 0, 60, 100,(int) 0,(int) 0,(int) 0,(int) 0,(int) 0,(int) 0 );
						}
						else {
							draw_ptn_sub( app, (int) stat_taisei_darw_icon_tbl[a], x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
							draw_ptn_sub2( app, 95, x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11),KEY_DIR_25,KEY_DIR_25,(int) 0, 60, 100,(int) 0,(int) 0,(int) 0,(int) 0,(int) 0,(int) 0 );
						}
						b++;
						// Moving to a new row (b a multiple of w) removes one full row from v.
						if( (( (b%w) == 0 )) ) {
							v -= w;
						}
					}
				}
			}
			l = stat_darw_list.Length;
			for( a = 0; a < l; a++ ) {
				// Ailment icons follow the resistances in the same grid and continue the same b
				// counter.
				if( (((stat & stat_darw_list[a]) != 0 )) ) {
					if( (((((v < w )) && ((idx >= app.btl_ply_max ))))) ) {
						draw_ptn_sub( app, (int) stat_darw_icon_tbl[a], x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
					}
					else {
						draw_ptn_sub( app, (int) stat_darw_icon_tbl[a], x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
					}
					b++;
					if( (( (b%w) == 0 )) ) {
						v -= w;
					}
				}
			}
		}
		// f counts the arrow rows already drawn, which stack downward.
		f = 0;
		if( (((((app.sysTim%120 < 60 )) || ((z == true )))) || ((((t == 0 )) && (((u != 0 )))))) ) {
			// Pattern 114 and pattern 113 are exclusive, the first group winning; pattern 112 is
			// independent of both.
			if( ((app.btl_chr_flg[idx] & (1073741824|4194304|16384)) != 0 ) || ((app.btl_chr_flg2[idx] & (1048576|32768|128)) != 0 ) || ((app.btl_chr_flg3[idx] & (268435456|8388608|4194304|2097152|1048576|256|1)) != 0 ) || ((idx >= app.btl_ply_max ) && ((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7] & 8192) != 0 )) ) {
				if( (((v < w )) && ((idx >= app.btl_ply_max ))) ) {
					draw_ptn_sub( app, 114, x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
				}
				else {
					draw_ptn_sub( app, 114, x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
				}
				b++;
				if( (( (b%w) == 0 )) ) {
					v -= w;
				}
			}
			else if( ((app.btl_chr_flg[idx] & (536870912|8192)) != 0 ) || ((app.btl_chr_flg2[idx] & (65536|16384)) != 0 ) || ((app.btl_chr_flg3[idx] & (32768)) != 0 ) ) {
				if( (((v < w )) && ((idx >= app.btl_ply_max ))) ) {
					draw_ptn_sub( app, 113, x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
				}
				else {
					draw_ptn_sub( app, 113, x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
				}
				b++;
				if( (( (b%w) == 0 )) ) {
					v -= w;
				}
			}
			if( ((app.btl_chr_flg[idx] & (33554432)) != 0 ) || ((app.btl_chr_flg3[idx] & (16|4)) != 0 ) ) {
				if( (((v < w )) && ((idx >= app.btl_ply_max ))) ) {
					draw_ptn_sub( app, 112, x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
				}
				else {
					draw_ptn_sub( app, 112, x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
				}
				b++;
				if( (( (b%w) == 0 )) ) {
					v -= w;
				}
			}
			if( ((app.btl_chr_flg[idx] & (67108864)) != 0 ) ) {
				// The countdown needs two cells. Example with w 3: if b%w is 2, g grows by one
				// column and j by one pitch, so it is drawn one column left and one row lower.
				j = 0;
				if( (( (b%w) > w-2 )) ) {
					g += ((b%w)-(w-2))*i;
					j += i;
				}
				// Party fighters pin the countdown to the right edge of the panel, x+75,
				// regardless of column.
				if( ((idx < app.btl_ply_max )) ) {
					draw_ptn_sub( app, 263, x+75-KEY_DIR_11-KEY_DIR_13, y-1+((b/w)*KEY_DIR_11)+j,75,75,(int) 0 );
					// The number shown is max minus counter for slot KEY_DIR_2, which is the count
					// remaining before stat_counter_reset reaches the slot's max.
					draw_kazu_img_sub( app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x+75-KEY_DIR_13, y-1+((b/w)*KEY_DIR_11)+j,73,73,(int) 0, 1, 16 );
				}
				else {
					c = 0;
					// c is taken from btl_chr_flg2's sign bit and passed to draw_kazu_img_sub as
					// its eighth argument.
					if( (( (app.btl_chr_flg2[idx] & (int.MinValue)) != 0 )) ) {
						c = 1;
					}
					// The right-aligned anchor is skipped when the countdown was pushed to a new
					// row (j not 0).
					if( ((v < w )) && (j == 0) ) {
						draw_ptn_sub( app, 263, x-(v*KEY_DIR_SC_DN)+((b%w)*i), y-1+((b/w)*KEY_DIR_11),75,75,(int) 0 );
						draw_kazu_img_sub( app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x-(v*KEY_DIR_SC_DN)+((b%w)*i)+KEY_DIR_11, y-1+((b/w)*KEY_DIR_11),73,73,c, 1, 16 );
					}
					else {
						draw_ptn_sub( app, 263, x-g+((b%w)*i), y-1+((b/w)*KEY_DIR_11)+j,75,75,(int) 0 );
						draw_kazu_img_sub( app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x-g+((b%w)*i)+KEY_DIR_11, y-1+((b/w)*KEY_DIR_11)+j,73,73,c, 1, 16 );
					}
				}
			}
		}
		// The arrow page takes the other 60 ticks, shows always when z is set, and shows alone
		// when there are no icons (t not 0, u 0).
		if( ((app.sysTim%120 >= 60 )) || ((z == true )) || ((t != 0 ) && (u == 0 )) ) {
			h = 0;
			// h, p and r are the x shift, icon size and magnitude size; monsters use -28, 100 and
			// 59.
			p = 85;
			r = KEY_DIR_ANA_ALL;
			if( ((idx >= app.btl_ply_max )) ) {
				h = -28;
				p = 100;
				r = 59;
			}
			j = 0;
			// When both pages share the screen, the arrows move down one row so they sit below the
			// icons.
			if( (((((z == true )) && (((u != 0 )))))) ) {
				j = KEY_DIR_11;
			}
			for( a = 0; a < 4; a++ ) {
				if( (((stat & (stat_up_flg_list[a]|stat_down_flg_list[a])) != 0 )) ) {
					d = 1;
					// b is reused here as the arrow pattern, 226 up or 227 down, because the icon
					// layout that used it as a counter is finished.
					b = 226;
					if( (((((stat & stat_down_flg_list[a]) != 0 )))) ) {
						b = 227;
						d = -1;
					}
					// Each drawn stat moves one row down: KEY_DIR_6 for party fighters, KEY_DIR_7
					// for monsters.
					n = x;
					o = y + (f*KEY_DIR_6);
					if( (((((idx >= app.btl_ply_max ))))) ) {
						n = x;
						o = y + (f*KEY_DIR_7);
					}
					draw_ptn_sub( app, (int) stat_icon_list[a], n+h, o+j,p,p,(int) 0 );
					if( (((((idx < app.btl_ply_max ))))) ) {
						draw_ptn_sub( app, (int) ah[a], n+h+KEY_DIR_3, o+j,r,r,(int) 0 );
						draw_ptn_sub( app, (int) b, n+h+KEY_DIR_17, o+j,p,p,(int) 0 );
					}
					else {
						draw_ptn_sub( app, (int) ah[a], n+h+KEY_DIR_7, o+j,r,r,(int) 0 );
						draw_ptn_sub( app, (int) b, n+h+KEY_DIR_22, o+j,p,p,(int) 0 );
					}
					f++;
				}
			}
		}
	}
	/// <summary>
	/// Returns 1 only if fighter idx passes every nested check against the current skill row
	/// skill_data_tbl[app.skillIdxSta]; otherwise returns 0.
	/// </summary>
	int zen_tag_chk( GameLib app, int  idx ) {
		int  a = 0;
		// Passes if any of these holds: idx is alive, is not the opened kibako_idx, and column 9
		// is not KEY_DIR_8; idx is dead and column 9 is KEY_DIR_8; column 9 is 92; or item command
		// 3 is active with an item whose column 2 is KEY_DIR_25.
		if( ((app.btl_chr_hp[idx] > 0 ) && (((app.kibako_open_flg == false ) || (app.kibako_idx != idx )) && (skill_data_tbl[app.skillIdxSta][9] != KEY_DIR_8 ))) || ((app.btl_chr_hp[idx] <= 0 ) && (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_8 )) || (skill_data_tbl[app.skillIdxSta][9] == 92 ) || ((app.btl_com_dat == 3 ) && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25 )) ) {
			// Excludes fighters with btl_chr_flg bit 16777216. Column KEY_DIR_SC_UP -6 requires
			// act_chr_chk to return 0, and column KEY_DIR_SC_DN -10 requires a monster or a
			// non-zero scr_hensu entry for the fighter's area.
			if( ((skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] != -6 ) || (act_chr_chk( app, idx ) == 0 )) && ((app.btl_chr_flg[idx] & (16777216)) == 0 ) && ((skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] != -10 ) || (idx >= app.btl_ply_max ) || (app.scr_hensu[(1050+app.btl_chr_area[idx])] != 0 )) ) {
				// Fighters with btl_chr_flg bit 524288 pass only skills whose column 3 is neither
				// 11 nor 10 and whose column 4 is neither 14 nor KEY_DIR_1.
				if( ((app.btl_chr_flg[idx] & (524288)) == 0 ) || ((skill_data_tbl[app.skillIdxSta][3] != 11 ) && (skill_data_tbl[app.skillIdxSta][3] != 10 ) && (skill_data_tbl[app.skillIdxSta][4] != 14 ) && (skill_data_tbl[app.skillIdxSta][4] != KEY_DIR_1 )) ) {
					// Skill numbers 101 and above skip the final check.
					if( (((app.skillIdxSta < 101 ))) ) {
						if( (((((((((skill_data_tbl[app.skillIdxSta][4] == KEY_DIR_SC_DN )) || ((skill_data_tbl[app.skillIdxSta][4] == 11 )))) || ((skill_data_tbl[app.skillIdxSta][4] == 8 )))) || ((skill_data_tbl[app.skillIdxSta][4] == 6 )))) || ((((((skill_data_tbl[app.skillIdxSta][3] == 2 )) && ((skill_data_tbl[app.skillIdxSta][4] == KEY_DIR_SC_UP )))) || ((((skill_data_tbl[app.skillIdxSta][3] == 1 )) && ((skill_data_tbl[app.skillIdxSta][4] == KEY_DIR_SC_UP ))))))) ) {
							// For the listed column 4 kinds, the fighter at the head of
							// btl_act_que_tbl is refused unless column 3 is 11.
							if( (((((skill_data_tbl[app.skillIdxSta][3] == 11 )) || ((idx != app.btl_act_que_tbl[0] ))))) ) {
								a = 1;
							}
						}
						else {
							a = 1;
						}
					}
					else {
						a = 1;
					}
				}
			}
		}
		return a;
	}
	/// <summary>
	/// Advances counter slot cnt_flg by one turn and may clear stat_flg. It returns 1 when the
	/// status was cleared; mode selects btl_statu_reset (0) or a bit clear in btl_chr_flg, flg2 or
	/// flg3 (1 to 3).
	/// </summary>
	int stat_counter_reset( GameLib app, int  idx, int  cnt_flg, int  stat_flg, int  mode ) {
		int  a, b;
		int  c = 0;
		a = -1;
		// A max of 99 freezes the counter, so its keep chance never changes.
		if( ((app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99 )) ) {
			app.btl_chr_stat_counter[idx][cnt_flg]++;
		}
		if( ((app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg] )) ) {
			// a is the percent chance to keep the status. Example with start 2 and max 5: b is 25,
			// and counters 2, 3, 4 and 5 give a of 75, 50, 25 and 0, so by the max the status is
			// always cleared.
			b = 100 / (app.btl_stat_chk_max_cnt[idx][cnt_flg]-app.btl_stat_chk_start_cnt[idx][cnt_flg]+1);
			a = 100 - ((app.btl_chr_stat_counter[idx][cnt_flg]+1-app.btl_stat_chk_start_cnt[idx][cnt_flg])*b);
			// Any keep chance of 95 or more becomes 100. Since the roll is 1 to 100 and must
			// exceed a, that turn never clears.
			if( ((a >= 95 )) ) {
				a = 100;
			}
		}
		// a stays -1 until the counter reaches start, so no roll happens before then.
		if( ((a != -1 )) && ((((srnd( app ) % 100)+1) > a )) ) {
			if( (( mode == 0 )) ) {
				btl_statu_reset( app, idx, stat_flg );
			}
			else if( (( mode == 1 )) ) {
				app.btl_chr_flg[idx] &= ~ ((int) stat_flg);
			}
			else if( (( mode == 2 )) ) {
				app.btl_chr_flg2[idx] &= ~ ((int) stat_flg);
			}
			else if( (( mode == 3 )) ) {
				app.btl_chr_flg3[idx] &= ~ ((int) stat_flg);
			}
			// Zeroing counter, start and max disarms the slot after a clear.
			stat_counter_set( app, idx, cnt_flg,0,0 );
			// For monsters, clearing stat_flg 1024, 512, 2048, 4096 or 1107296256 also sets a
			// paired btl_chr_flg3 bit.
			if( ((idx >= app.btl_ply_max )) ) {
				if( (( stat_flg == 1024 )) ) {
					app.btl_chr_flg3[idx] |= 8192;
				}
				else if( (( stat_flg == 512 )) ) {
					app.btl_chr_flg3[idx] |= 4096;
				}
				else if( (( stat_flg == 2048 )) ) {
					app.btl_chr_flg3[idx] |= 524288;
				}
				else if( (( stat_flg == 4096 )) ) {
					app.btl_chr_flg3[idx] |= 33554432;
				}
				else if( (( stat_flg == 1107296256 )) ) {
					app.btl_chr_flg3[idx] |= 536870912;
				}
			}
			c = 1;
		}
		return c;
	}
	/// <summary>
	/// Always returns 0 whatever idx is.
	/// </summary>
	int fusegu_chk( GameLib app, int  idx ) {
		int  a = 1;
		a = 0;
		return a;
	}
	/// <summary>
	/// Returns 1 while a living fighter idx has a queued damage draw matching the test below; dead
	/// fighters return 0 at once.
	/// </summary>
	int dam_draw_now_chk( GameLib app, int  idx, int  mode ) {
		int  a;
		int  b = 0;
		if( (((( app.btl_chr_hp[idx] <= 0 )))) ) {
			return 0;
		}
		for( a = 0; a < app.dam_req_idx_max; a++ ) {
			// The entry must target idx, have column 3 not -1 and column 4 zero, and have a
			// negative req_dam_tbl_num.
			if( (((((((((app.req_dam_tbl[a][0] == idx )) && ((app.req_dam_tbl[a][3] != -1 )))) && ((app.req_dam_tbl[a][4] == 0 )))) && ((app.req_dam_tbl_num[a] < 0 )))))) {
				b = 1;
				break;
			}
		}
		return b;
	}
	/// <summary>
	/// Zeroes counter slot cnt_idx of fighter idx and stores its start and max turn counts for
	/// stat_counter_reset.
	/// </summary>
	void stat_counter_set( GameLib app, int  idx, int  cnt_idx, int  chk_start_time, int  chk_end_time ) {
		// For monsters, in slots 0 to 6, non-zero times are replaced: by 2 when btl_esc_flg is
		// false or btl_chr_flg2 bit 4194304 is set, otherwise by 3 for the skill row with column 9
		// at 101 and column KEY_DIR_SC_DN at 200. Zero times stay zero.
		if( ((idx >= app.btl_ply_max )) && ((cnt_idx <= 6 )) ) {
			if( ((app.btl_esc_flg == false )) ) {
				if( (( chk_start_time != 0 )) ) {
					chk_start_time = 2;
				}
				if( (( chk_end_time != 0 )) ) {
					chk_end_time = 2;
				}
			}
			else if( (((app.btl_chr_flg2[idx] & (4194304)) != 0 )) ) {
				if( (( chk_start_time != 0 )) ) {
					chk_start_time = 2;
				}
				if( (( chk_end_time != 0 )) ) {
					chk_end_time = 2;
				}
			}
			else if( (((((( skill_data_tbl[app.skillIdxSta][9] == 101 )) && ((skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN] == 200 )))))) ) {
				if( (( chk_start_time != 0 )) ) {
					chk_start_time = 3;
				}
				if( (( chk_end_time != 0 )) ) {
					chk_end_time = 3;
				}
			}
		}
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte) chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte) chk_end_time;
	}
	/// <summary>
	/// Modes 0 to 3 raise agl, str, def or mnd by chg_num up to max; modes 4 to 7 lower them down
	/// to max. Returns 1 when a damage-draw request was queued.
	/// </summary>
	int para_chg_dat_set( GameLib app, int  idx, int  chg_num, int  wait, int  mode, int  s_tim, int  e_tim, int  d_flg, int  max, int  miss_flg ) {
		int  a;
		int  b = 0;
		// attack_hit_flg is reset here and set true only when a change is applied, so callers can
		// read whether it took.
		app.attack_hit_flg = false;
		// Equipment effect KEY_DIR_ALL blocks any change. Lowering is also blocked by effect 60,
		// effect 199 or btl_chr_flg3 bit 256.
		if( (( soubi_kouka_chk_sub( app, idx, KEY_DIR_ALL, 1 ) != 0 )) ) {
			a = 0;
		}
		else {
			a = 1;
			if( (((((chg_num < 0 ))))) ) {
				if( (((((((( soubi_kouka_chk_sub( app, idx, 60, 1 ) != 0 )) || ((app.btl_chr_flg3[idx] & 256) != 0 )))) || (((( soubi_kouka_chk_sub( app, idx, 199, 1 ) != 0 ))))))) ) {
					a = 0;
				}
			}
		}
		if( ((app.btl_chr_def[idx] != -1 )) && ((a != 0)) ) {
			switch( mode ) {
			case 0 :
				// Clips chg_num to max minus the current bonus. Example with bonus 20, chg 15 and
				// max 30: chg becomes 10 and the bonus ends at 30. With a bonus already at max,
				// chg drops to 0 or below and nothing applies.
				if( (((app.btl_chr_add_agl[idx] + chg_num > max ))) ) {
					chg_num -= app.btl_chr_add_agl[idx] + chg_num-max;
				}
				if( (( chg_num > 0 )) ) {
					app.btl_chr_add_agl[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					// The bonus's sign picks which bit of the pair (1 and KEY_DIR_2) gets 0 and
					// which gets 1; a total of zero passes 1 for both.
					if( (((app.btl_chr_add_agl[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 1, 0 );
						btl_stat_flg_set( app, idx, KEY_DIR_2, 1 );
					}
					else if( (((app.btl_chr_add_agl[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_2, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_2, 1 );
					}
					// agl uses counter slot 10, str 8, def 9 and mnd 11. These are above 6, so
					// stat_counter_set keeps the caller's times for monsters.
					stat_counter_set( app, idx, 10, s_tim, e_tim );
				}
				break;
			case 1 :
				if( (((app.btl_chr_add_str[idx] + chg_num > max ))) ) {
					chg_num -= app.btl_chr_add_str[idx] + chg_num-max;
				}
				if( (( chg_num > 0 )) ) {
					app.btl_chr_add_str[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_str[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 2, 0 );
						btl_stat_flg_set( app, idx, KEY_DIR_18, 1 );
					}
					else if( (((app.btl_chr_add_str[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_18, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_18, 1 );
					}
					stat_counter_set( app, idx, 8, s_tim, e_tim );
				}
				break;
			case 2 :
				if( (((app.btl_chr_add_def[idx] + chg_num > max ))) ) {
					chg_num -= app.btl_chr_add_def[idx] + chg_num-max;
				}
				if( (( chg_num > 0 )) ) {
					app.btl_chr_add_def[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_def[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 4, 0 );
						btl_stat_flg_set( app, idx, 64, 1 );
					}
					else if( (((app.btl_chr_add_def[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 1 );
					}
					stat_counter_set( app, idx, 9, s_tim, e_tim );
				}
				break;
			case 3 :
				if( (((app.btl_chr_add_mnd[idx] + chg_num > max ))) ) {
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num-max;
				}
				if( (( chg_num > 0 )) ) {
					app.btl_chr_add_mnd[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_mnd[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 8, 0 );
						btl_stat_flg_set( app, idx, 128, 1 );
					}
					else if( (((app.btl_chr_add_mnd[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 1 );
					}
					stat_counter_set( app, idx, 11, s_tim, e_tim );
				}
				// mdef mirrors the mnd bonus even when no change was applied.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			case 4 :
				// Mirrors the raise cap as a floor. Example with bonus -20, chg -15 and max -30:
				// chg becomes -10 and the bonus ends at -30.
				if( (((app.btl_chr_add_agl[idx] + chg_num < max ))) ) {
					chg_num -= app.btl_chr_add_agl[idx] + chg_num-max;
				}
				if( (( chg_num < 0 )) ) {
					app.btl_chr_add_agl[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_agl[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 1, 0 );
						btl_stat_flg_set( app, idx, KEY_DIR_2, 1 );
					}
					else if( (((app.btl_chr_add_agl[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_2, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 1, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_2, 1 );
					}
					stat_counter_set( app, idx, 10, s_tim, e_tim );
					// When btl_esc_flg is false, a lowered stat lasts a third as long plus one.
					// Example: start 6 and max 9 become 3 and 4.
					if( (((app.btl_esc_flg == false ))) ) {
						app.btl_stat_chk_start_cnt[idx][10] = (sbyte) ((app.btl_stat_chk_start_cnt[idx][10]/3)+1);
						app.btl_stat_chk_max_cnt[idx][10] = (sbyte) ((app.btl_stat_chk_max_cnt[idx][10]/3)+1);
					}
				}
				break;
			case 5 :
				if( (((app.btl_chr_add_str[idx] + chg_num < max ))) ) {
					chg_num -= app.btl_chr_add_str[idx] + chg_num-max;
				}
				if( (( chg_num < 0 )) ) {
					app.btl_chr_add_str[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_str[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 2, 0 );
						btl_stat_flg_set( app, idx, KEY_DIR_18, 1 );
					}
					else if( (((app.btl_chr_add_str[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_18, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 2, 1 );
						btl_stat_flg_set( app, idx, KEY_DIR_18, 1 );
					}
					stat_counter_set( app, idx, 8, s_tim, e_tim );
					if( (((app.btl_esc_flg == false ))) ) {
						app.btl_stat_chk_start_cnt[idx][8] = (sbyte) ((app.btl_stat_chk_start_cnt[idx][8]/3)+1);
						app.btl_stat_chk_max_cnt[idx][8] = (sbyte) ((app.btl_stat_chk_max_cnt[idx][8]/3)+1);
					}
				}
				break;
			case 6 :
				if( (((app.btl_chr_add_def[idx] + chg_num < max ))) ) {
					chg_num -= app.btl_chr_add_def[idx] + chg_num-max;
				}
				if( (( chg_num < 0 )) ) {
					app.btl_chr_add_def[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_def[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 4, 0 );
						btl_stat_flg_set( app, idx, 64, 1 );
					}
					else if( (((app.btl_chr_add_def[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 4, 1 );
						btl_stat_flg_set( app, idx, 64, 1 );
					}
					stat_counter_set( app, idx, 9, s_tim, e_tim );
					if( (((app.btl_esc_flg == false ))) ) {
						app.btl_stat_chk_start_cnt[idx][9] = (sbyte) ((app.btl_stat_chk_start_cnt[idx][9]/3)+1);
						app.btl_stat_chk_max_cnt[idx][9] = (sbyte) ((app.btl_stat_chk_max_cnt[idx][9]/3)+1);
					}
				}
				break;
			case 7 :
				if( (((app.btl_chr_add_mnd[idx] + chg_num < max ))) ) {
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num-max;
				}
				if( (( chg_num < 0 )) ) {
					app.btl_chr_add_mnd[idx] += (short) chg_num;
					app.attack_hit_flg = true;
					if( (((app.btl_chr_add_mnd[idx] > 0 ))) ) {
						btl_stat_flg_set( app, idx, 8, 0 );
						btl_stat_flg_set( app, idx, 128, 1 );
					}
					else if( (((app.btl_chr_add_mnd[idx] < 0 ))) ) {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 0 );
					}
					else {
						btl_stat_flg_set( app, idx, 8, 1 );
						btl_stat_flg_set( app, idx, 128, 1 );
					}
					stat_counter_set( app, idx, 11, s_tim, e_tim );
					if( (((app.btl_esc_flg == false ))) ) {
						app.btl_stat_chk_start_cnt[idx][11] = (sbyte) ((app.btl_stat_chk_start_cnt[idx][11]/3)+1);
						app.btl_stat_chk_max_cnt[idx][11] = (sbyte) ((app.btl_stat_chk_max_cnt[idx][11]/3)+1);
					}
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			default :
				break;
			}
			if( ((app.attack_hit_flg == false )) ) {
				// A blocked or clipped lower still queues a draw with flag 0 when miss_flg is set;
				// raises queue nothing.
				if( (((miss_flg != 0 ))) ) {
					if( ((mode >= 4 )) ) {
						dam_draw_req( app, idx, 0, 0, KEY_DIR_6, wait );
						b = 1;
					}
				}
			}
			else {
				dam_draw_req( app, idx, 0, d_flg, KEY_DIR_6, wait );
				b = 1;
				// Restarts the monster's status icon display timer at 100.
				if( ((idx >= app.btl_ply_max )) ) {
					app.stat_icon_draw_time[idx - app.btl_ply_max] = 100;
				}
			}
		}
		else {
			// Fighters with btl_chr_def -1, or blocked by equipment, get the same lower-only draw
			// request.
			if( (((miss_flg != 0 ))) ) {
				if( ((mode >= 4 )) ) {
					dam_draw_req( app, idx, 0, 0, KEY_DIR_6, wait );
					b = 1;
				}
			}
		}
		return b;
	}
	/// <summary>
	/// Returns 1 if idx is listed in the first tag_set_idx_max entries of btl_tag_set_tbl. It also
	/// returns 1 when a party slot a in that range has area 3 or more and btl_target_mode returns 0
	/// for the fighter in area minus 3; that test reads slot a, not idx.
	/// </summary>
	int target_set_chk( GameLib app, int  idx ) {
		int  a;
		int  b = 0;
		for( a = 0; a < app.tag_set_idx_max; a++ ) {
			if( ((app.btl_tag_set_tbl[a] == idx )) ) {
				b = 1;
				break;
			}
			else if( (((((((a < app.btl_ply_max ))) && ((app.btl_chr_area[a] >= 3 )))) && ((btl_target_mode( app, btl_area_chr_get( app, (app.btl_chr_area[a]-3) ), app.skillIdxSta ) == 0 )))) ) {
				b = 1;
				break;
			}
		}
		return b;
	}
	/// <summary>
	/// Returns x unchanged; pos_y_get likewise returns y.
	/// </summary>
	int pos_x_get( GameLib app, int  idx, int  x ) {
		return x;
	}
	int pos_y_get( GameLib app, int  idx, int  y ) {
		return y;
	}
	/// <summary>
	/// Reinserts idx so queue time counts run from high to low, with ties placed after fighters
	/// already there.
	/// </summary>
	void btl_que_chr_sort( GameLib app, int  idx ) {
		// Dead fighters are left where they are.
		if( (((( app.btl_chr_hp[idx] <= 0 )))) ) {
			return;
		}
		int  a;
		// b, the old position, is taken before deletion and bounds the search, so the fighter is
		// never placed ahead of its old slot.
		int  b = que_tbl_pos_get( app, idx );
		btl_que_chr_del( app, idx );
		// Scans back from the last live slot, moving each passed entry one slot toward the end.
		// Example: with the queue reading A 50, B 30, C 10 after the delete, and idx at 20 from
		// old slot 1, C moves up, 20 is at most 30, and the result is A, B, idx, C.
		for( a = app.btl_chr_max-app.btl_chr_death-1; a > 0; a-- ) {
			if( ((app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[app.btl_act_que_tbl[a-1]] )) || ((a == b)) ) {
				app.btl_act_que_tbl[a] = (short) idx;
				break;
			}
			app.btl_act_que_tbl[a] = app.btl_act_que_tbl[a-1];
		}
		// Reaching slot 0 means idx outranked every remaining entry and its old slot was 0.
		if( ((a == 0 )) ) {
			app.btl_act_que_tbl[0] = (short) idx;
		}
	}
}
