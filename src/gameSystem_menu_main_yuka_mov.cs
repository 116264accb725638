/*
 * Builds the field menu screen: the main icon grid, its slide-in and slide-out animation, the lock
 * checks that dim icons, and the equipment stat previews that try an item on, read the changed
 * stats and then put the old item back. Conveyor tiles are handled through two tracking slots in
 * app.mov_yuka_chk_chr, with 200 marking a free slot. Each slot pairs a character with a pending
 * push in mov_yuka_x and mov_yuka_y. mov_yuka_chk_init must run first, because mov_yuka_chk
 * assumes the player sits in slot 0. The push for each slot is then set or cleared by
 * jidou_yuka_mov_chk, while ice_yuka_mov_chk turns a blocked diagonal step into a straight one.
 */
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem
{
	// Conveyor floor per map image group: {first tile (-1 none), last tile, layer}.
	short[][] MyukaTbl = { new short[] { -1, -1, 0 } };
	// item_soubi mode of the slots saikyou_soubi_set fills: 0 weapon, 1 armour.
	int[] soubi_type_tbl2 = { 0, 1 };
	// Icon patterns (set_005, patterns 0-399) of the field menu's ten entries (menu_main_draw), then
	// the system menu's seven (menu_sys_draw reads [10 + x]). The art is blank: any free patterns.
	short[] fld_menu_idx_tbl = { 240, 241, 242, 243, 244, 245, 246, 247, 248, 249, 250, 251, 252, 253, 254, 255, 256 };

	/// <summary>
	/// Draws the stat changes that equipping i_idx in slot mode would bring for character chr. It
	/// reads ATK, DEF, SPD and INT sums, calls item_soubi_sub with the candidate, reads them again
	/// and draws each difference. The equipment that was there before is passed back at the end, so
	/// the preview leaves the character as it found it. If the item is already equipped, the
	/// "Equip" label is drawn instead; pattern 95 is drawn when chr's bit is clear. Items whose
	/// column-0 bit 2 is set get no stat rows.
	/// </summary>
	void soubi_para_draw(GameLib app, /*S16*/ int chr, /*S16*/ int i_idx, /*S16*/ int x, /*S16*/ int y, /*S16*/ int mode)
    {
		int cnt, hit_dmg_old, hit_dmg;
	
		int eff = 0;
        int menu_eff = -1;
	
		int num_max = 4;
		int[] kou_idx_tbl = new int[]{ 2, 3, 4, 5, 6 };
	
		int def;
		int spd;
		int intrl;
	
		int item_idx;
		int item_old;
	
		def = 0;
		spd = 0;
		intrl = 0;

		hit_dmg_old = hit_dmg = 0;
        
        
		// chr must be 0–4, since it indexes this five-entry table.
		num_max = kou_idx_tbl[chr];

		__setColor(app, 0xffffff);
        setShadowColor(app, 0x000000);
	
		item_idx = i_idx;
	
		// A mode of 150 or more marks a weapon entry taken from the list at scr_hensu[1700 + n].
		// For example, 152 sets menu_eff to 2 and then runs as mode 0.
		if(mode >= 150)
        {
			menu_eff = mode - 150;
			mode = 0;
		}
	
		// Mode 2 compares against three consecutive slot bases, soubi_idx_tbl[2..4]. Mode 0 never
		// reaches this label.
		if( (i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr] && mode != 0 && mode != 2) ||
			(mode == 2 && (i_idx == app.scr_hensu[soubi_idx_tbl[mode + 0] + chr] || i_idx == app.scr_hensu[soubi_idx_tbl[mode + 1] + chr] || i_idx == app.scr_hensu[soubi_idx_tbl[mode + 2] + chr]) ) )
        {
			if(japan)drawString_sub(app, "装備中", x + 143 - 6, y + KEY_DIR_18, 9);
            else drawString_sub(app, "Equip", x + 143 - 6, y + KEY_DIR_18, 9);
		}
        else if((item_dat_tbl[i_idx][3] & (0x1 << chr)) == 0x0 && (item_dat_tbl[i_idx][0] & 0x1 << 2) == 0)
        {
			draw_ptn(app, 95, x + 110 - 6, y +  KEY_DIR_SC_UP);
		}
        else if((item_dat_tbl[i_idx][0] & 0x1 << 2) == 0x0)
        {
			setFont(0, KEY_DIR_4);
		
			// item_idx keeps the caller's index for the ATK/STR and DEF/VIT label choice, because
			// i_idx may be repacked below.
			hit_dmg_old = hit_dmg = def = spd = intrl = 0;
		
		
			hit_dmg_old = get_equ_wep_atk(app, chr, 0);
			// DEF is four stat arrays plus an armour bonus. The bonus applies only when the slot
			// value at 522 is 180 or more; for example, 183 reads amr_def_tbl[3]. The same sum is
			// rebuilt after the trial call so the two can be compared.
			def = (app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr]);
			if(app.scr_hensu[522 + chr] >= 180)
            {
				def += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			}
		
			spd = (app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr]);
			intrl = (app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr]);
		
			// item_old is saved before the trial call so it can be handed back to item_soubi_sub
			// at the end.
			item_old = app.scr_hensu[soubi_idx_tbl[mode] + chr];
			if(mode == 0)
            {
				eff = app.scr_hensu[1694 + chr];
				if(i_idx != 9999 && menu_eff != -1)
            {
                // Repacks a list entry into the weapon form: low byte plus 100, with the high byte
                // shifted left by KEY_DIR_2. For example, 0x0305 gives (3 << KEY_DIR_2) | 105.
                i_idx = (app.scr_hensu[1700 + menu_eff] & 0xff);
                i_idx = (((app.scr_hensu[1700 + menu_eff] >> 8) & 0xff & 0xff)<< KEY_DIR_2) | ((i_idx & 0xff) + 100);
				}
			}

			// Stats are read before and after this call, so every delta drawn below is whatever
			// change this call makes to them.
			item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1); 
		
			cnt = 0;

			hit_dmg = get_equ_wep_atk(app, chr, 0);
			
			// The ATK row is drawn even with a zero change when the slot base is 514. The DEF row
			// does the same for 522. The SPD and INT rows appear only when they change.
			if(hit_dmg - hit_dmg_old != 0 || soubi_idx_tbl[mode] == 514)
            {
			int wid = 3;
            if ((hit_dmg - hit_dmg_old) / 1000 != 0)
            {
                wid = 4;
            }
            // The magnitude is drawn right-aligned at x+167, and the sign is placed kt digit
            // widths to its left. A loss is drawn in red; a gain is drawn in cyan with "+".
            int col = (hit_dmg - hit_dmg_old);
            if (col < 0)
            {
                col *= (-1);
            }

            int kt = get_num_keta(app, col);
            if (hit_dmg < hit_dmg_old)
            {
                __setColor(app, 0x00ff0000);
                if (japan)
                {
                    drawString_sub(app, "－", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3, 8);
                }
                else
                {
                    drawString_sub(app, "-", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3, 8);
                }
            }
            else
            {
                __setColor(app, 0x0000ffff);

                if (japan)
                {
                    drawString_sub(app, "＋", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3, 8);
                }
                else
                {
                    drawString_sub(app, "+", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3, 8);
                }

            }

            draw_kazu_str_sub(app, col, 1, x + 77 + 90, y + 3, 1, 8, KEY_DIR_SC_UP, 0);

            if (japan)
            {
                if (item_idx < 230) drawString_sub(app, "ＡＴＫ", x + 77, y + 3, 8, 14); else drawString_sub(app, "ＳＴＲ", x + 77, y + 3, 8, 14);
            }
            else
            {
                if (item_idx < 230) drawString_sub(app, "ATK", x + 77, y + 3, 8, 14); else drawString_sub(app, "STR", x + 77, y + 3, 8, 14);
            }
 
            // cnt counts the rows already drawn, so each later row sits cnt * KEY_DIR_6 lower and
            // the rows never leave gaps.
            cnt++; 

			}

		
			hit_dmg = (app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr]);
		
			if(app.scr_hensu[522 + chr] >= 180)
            {
				hit_dmg += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
			}
			if(hit_dmg - def != 0 || soubi_idx_tbl[mode] == 522)
            {
			int wid = 3;
            if ((hit_dmg - def) / 1000 != 0)
            {
                wid = 4;
            }

            int col = (hit_dmg - def);
            if (col < 0)
            {
                col *= (-1);
            }

            int kt = get_num_keta(app, col);
            if (hit_dmg < def)
            {
                __setColor(app, 0x00ff0000);

                if (japan)
                {
                    drawString_sub(app, "－", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
                else
                {
                    drawString_sub(app, "-", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
            }
            else
            {
                __setColor(app, 0x0000ffff);
                if (japan)
                {
                    drawString_sub(app, "＋", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
                else
                {
                    drawString_sub(app, "+", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
            }

            draw_kazu_str_sub(app, col, 1, x + 77 + 90, y + 3 + cnt * KEY_DIR_6, 1, 8, KEY_DIR_SC_UP, 0);
            
            if (japan)
            {
                if (item_idx < 230) drawString_sub(app, "ＤＥＦ", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
                else drawString_sub(app, "ＶＩＴ", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
            }
            else
            {
                if (item_idx < 230) drawString_sub(app, "DEF", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
                else drawString_sub(app, "VIT", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
			}
			cnt++;
		
			}
		
			hit_dmg = (app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr]);
			if(hit_dmg - spd != 0)
            {
			int wid = 3;
            if ((hit_dmg - spd) / 1000 != 0)
            {
                wid = 4;
            }
            int col = (hit_dmg - spd);
            if (col < 0)
            {
                col *= (-1);
            }

            int kt = get_num_keta(app, col);

            if (hit_dmg < spd)
            {
                __setColor(app, 0x00ff0000);

                if (japan)
                {
                    drawString_sub(app, "－", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
                else
                {
                    drawString_sub(app, "-", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
            }
            else
            {
                if (japan)
                {
                    __setColor(app, 0x0000ffff);
                    drawString_sub(app, "＋", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
                else
                {
                    __setColor(app, 0x0000ffff);
                    drawString_sub(app, "+", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
            }
            if (japan)
            {
                draw_kazu_str_sub(app, col, 1, x + 77 + 90, y + 3 + cnt * KEY_DIR_6, 1, 8, KEY_DIR_SC_UP, 0);
                drawString_sub(app, "ＳＰＤ", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
            }
            else
            {
                draw_kazu_str_sub(app, col, 1, x + 77 + 90, y + 3 + cnt * KEY_DIR_6, 1, 8, KEY_DIR_SC_UP, 0);
                drawString_sub(app, "SPD", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
            }
            
			cnt++;
		
			}
		
			hit_dmg = (app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr]);
			if(hit_dmg - intrl != 0)
            {
			int wid = 3;
            if ((hit_dmg - intrl) / 1000 != 0)
            {
                wid = 4;
            }

            int col = (hit_dmg - intrl);
            if (col < 0)
            {
                col *= (-1);
            }

            int kt = get_num_keta(app, col);

            if (hit_dmg < intrl)
            {
                __setColor(app, 0x00ff0000);

                if (japan)
                {
                    drawString_sub(app, "－", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
                else
                {
                    drawString_sub(app, "-", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
            }
            else
            {
                if (japan)
                {
                    __setColor(app, 0x0000ffff);
                    drawString_sub(app, "＋", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }
                else
                {
                    __setColor(app, 0x0000ffff);
                    drawString_sub(app, "+", x + 77 + 90 - kt * KEY_DIR_SC_UP - 1, y + 3 + cnt * KEY_DIR_6, 8);
                }

            }
            if (japan)
            {
                draw_kazu_str_sub(app, col, 1, x + 77 + 90, y + 3 + cnt * KEY_DIR_6, 1, 8, KEY_DIR_SC_UP, 0);
                drawString_sub(app, "ＩＮＴ", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
            }
            else
            {
                draw_kazu_str_sub(app, col, 1, x + 77 + 90, y + 3 + cnt * KEY_DIR_6, 1, 8, KEY_DIR_SC_UP, 0);
                drawString_sub(app, "INT", x + 77, y + 3 + cnt * KEY_DIR_6, 8, 14);
            }
			}
		
			// Restores the default font size after the small font set for the rows.
			setFont(0, KEY_DIR_10);
		
			if(item_old >= 0){
				if(mode == 0 && eff > 0){
					// For a weapon with an extra byte in scr_hensu[1694 + chr], that byte is
					// packed back above the low 16 bits so the old weapon returns in full.
					item_old = (eff & 0xff ) << KEY_DIR_2| (item_old & 0xffff);
				}
				item_soubi_sub(app, mode, item_old, chr, -1, 1, 1);
			
			}
            else
            {
				// A negative saved item means the slot was empty, so the code passes 9999 to leave
				// it empty again.
				item_soubi_sub(app, mode, 9999, chr, -1, 1, 1);
			}
		}
	}

    /// <summary>
    /// Equips the highest-valued item for each slot of chr. Mode 0 covers weapon and armour; any
    /// other mode covers the weapon only. Weapons are measured by trying each one with
    /// item_soubi_sub and reading get_equ_wep_atk. Armour is read directly with get_soubi_dat. Only
    /// a strictly greater value replaces the current best, so a tie keeps the equipped item or the
    /// earliest list entry.
    /// </summary>
    void saikyou_soubi_set(GameLib app, /*S16*/ int chr, /*S16*/ int mode)
    {
		int i;
		int cnt, cnt_ed;
		int max, atk, use_item;
	
		int zg;
	
		cnt_ed = 2;
		if(mode != 0)cnt_ed -= 1;
	
		for(i = 0; i < cnt_ed; i++){
		
			// Refills have_item_list with the candidates for slot i; the loop below reads only
			// that list.
			soubi_list_set_sub(app, chr, i);
			if(app.have_item_list_max > 0)
            {
				if(i == 0)
					max = get_equ_wep_atk(app, chr, 0);
				else
					max = get_soubi_dat(app, app.scr_hensu[soubi_idx_tbl[i] + chr]);
			
				bool buki_same = false;
				int atk_old = -1;
				int item_old = -1;
				use_item = -1;
			
				if(i == 0)
                {
					// The current weapon and its extra byte are saved because every trial
					// overwrites the slot.
					atk_old = app.scr_hensu[514 + chr];
					item_old = app.scr_hensu[1694 + chr];
				}
				for(cnt = 0; cnt < app.have_item_list_max; cnt++){
				
					if(app.have_item_list[cnt] != 9999 )
                    {
						if(i == 0)
                        {
                        // List entries index the packed values at scr_hensu[1700 + n], repacked as
                        // in soubi_para_draw.
                        zg = (app.scr_hensu[1700 + app.have_item_list[cnt]] & 0xff);
                        zg = (((app.scr_hensu[1700 + app.have_item_list[cnt]] >> 8) & 0xff & 0xff ) << KEY_DIR_2 | ((zg & 0xff) + 100));
							item_soubi_sub(app, 0, zg, chr, -1, 1, 1);
						
							atk = get_equ_wep_atk(app, chr, 0);
							buki_same = true;
						}
                        else
                        {
							atk = get_soubi_dat(app, app.have_item_list[cnt]);
						}
					
						if(atk > max){
							use_item = cnt;
							max = atk;
						
						}
					
					}
				}
			
				// After any weapon trial, the saved weapon is put back (or 9999 if there was
				// none). This way the item_soubi call below starts from the real equipment.
				if(i == 0)
                {
					if(buki_same)
                    {
						if(atk_old >= 0)
                        {
							item_soubi_sub(app, 0, (item_old & 0xff) << KEY_DIR_2 | atk_old & 0xffff, chr, -1, 1, 1);
						}else{
							item_soubi_sub(app, 0, 9999, chr, -1, 1, 1);
						}
					}
				}
			
				if(use_item >= 0)
                {
					// cnt is no longer the loop counter here; it now holds the chosen item,
					// repacked for weapons.
					cnt = app.have_item_list[use_item];
                if (i == 0 && cnt != 9999)
                {
                    cnt = (app.scr_hensu[1700 + app.have_item_list[use_item]] & 0xff);
                    cnt = (((app.scr_hensu[1700 + app.have_item_list[use_item]] >> 8) & 0xff & 0xff) << KEY_DIR_2) | ((cnt & 0xff) + 100);
                }
					item_soubi(app, soubi_type_tbl2[i], cnt, chr, -1, 0);
				}
			
			}
		}
	}
	
	/// <summary>
	/// Draws the main field menu. The ten icons and the bottom button are drawn when no character
	/// is being chosen; otherwise a full-screen window with a selection list is drawn. Then the
	/// time/gold box, the party status and the queued 2D requests are drawn, unless flg bits 4, 13
	/// or 19 suppress the menu body.
	/// </summary>
	void menu_main_draw(GameLib app, /*S16*/ int mode, /*S16*/ int flg)
	{
		int i, cnt, lng, ofsx, ofsy, move, top, idx;
		int[] pram = new int[]{ -1, 0, -1, -1, KEY_DIR_19, -1, -1, -1, -1 };
		
		lng = top = ofsx = ofsy = 0;
	
		move = 0;
	
		draw_menu_back(app);
		
		
		ofsx = ofsy = 0;
		if((flg & ((1 << 4) | (1 << 13) | (1 << 19))) == 0)
        {
			if(app.show_chr_sel == 0)
            {
				// move is the squared slide distance taken from menu_act_time. For example, a time
				// of 7 gives 10 - 7 = 3, so move is 9; the bottom button below then slides by 36.
				// A negative time is used as is and then squared.
				move = 0;
				if(app.menu_act_time > 0)
                {
					move = (10 - app.menu_act_time);
					if(move < 0)
                    	move = 0;
				}
                else if(app.menu_act_time < 0)
                {
					move = app.menu_act_time;
					if(move > 0)
                    	move = 0;
				}
				move *= move;
				lng = (move << 2);
				if(lng > 84)
                	lng = 84;
			
				int mx = 0, my = 0;
			
				for(i = 0; i < 10; i++)
                {
					// Five columns spaced 160 apart and two rows spaced 176 apart. For example, i
					// = 7 is column 2, row 1, giving (410, 269) before the KEY_DIR_16 drop for
					// columns 1 and 3.
					mx = 90 + (i % 5) * 160 + ofsx;
					my = 93 + (i / 5) * 176 + ofsy;
				
					if(i % 5 == 1 || i % 5 == 3)
                    {
						my += KEY_DIR_16;
					}
				
					top = 100;
					// While animating, each icon has its own delay in menu_move_time[i]. The slide
					// is mv² × 4 capped at 100, moving the top row up and the bottom row down. For
					// example, time 4 with delay 1 gives mv = 5 - 3 = 2 and a slide of 16.
					if(app.menu_act_time != 0)
                    {
					int mv;
						if(i >= 5)
                        {
							if(app.menu_act_time < 0)
                            {
								mv = app.menu_act_time + app.menu_move_time[i];

								if(mv > 0)
                                	mv = 0;
							}
                            else
                            {
								mv = (5 - (app.menu_act_time - app.menu_move_time[i]));
								if(mv < 0)
                                	mv = 0;
							}
							lng = (mv*mv)<<2;
							if(lng > 100)
                            	lng = 100;
						
							my += lng;
						
						}
                        else
                        {
							if(app.menu_act_time < 0)
                            {
								mv = app.menu_act_time + app.menu_move_time[i];
								if(mv > 0)
                                	mv = 0;
							}
                            else
                            {
								mv = (5 - (app.menu_act_time - app.menu_move_time[i]));
								if(mv < 0)
                                	mv = 0;
							}
							lng = (mv*mv)<<2;
							if(lng > 100)
                            	lng = 100;
						
							my -= lng;
						
						}
					
						// When mv is 3 or more, top drops from 100 by 100 - (5 - mv) × KEY_DIR_16
						// and is clamped at 0. A negative mv below -1 is made positive before this
						// test.
						if(mv < -1)
                        	mv = (mv * (-1));
						if(mv >= 3){
							top -= 100 - (5 - mv) * KEY_DIR_16;
							if(top < 0)
                            	top = 0;
						}
					}
				
					// cnt is 100 by default. The selected icon takes the icade_col_par_get value
					// only when idle, with sys_save[KEY_DIR_17] set and top_change_menu_flg clear.
					cnt = 100;
					if(i == app.selMnu && app.menu_act_time == 0 && app.sys_save[KEY_DIR_17] != 0 && app.top_change_menu_flg == 0){
						cnt = icade_col_par_get( 0 );
					}
                    
                    // Locked icons use KEY_DIR_ANA_ALL: icon 9 when crack_flg is set, and any icon
                    // main_menu_lock_chk refuses. When selected, this value is scaled by the icade
                    // percentage.
                    if((shared_data.crack_flg != 0 && i == 9) || main_menu_lock_chk(app, i) == 0){
                        
                        cnt = KEY_DIR_ANA_ALL;
                        if(i == app.selMnu && app.sys_save[KEY_DIR_17] != 0 && app.top_change_menu_flg == 0){
						    cnt = (cnt * icade_col_par_get( 0 ))/100;
					    }
				    }
                    // This branch runs only with show_chr_sel == 0, so idx is 14 + i. It becomes 0
                    // while a dialog is open or the menu is moving.
                    idx = app.show_chr_sel != 0 ? KEY_DIR_6 + i : 14 + i;
				    if(app.dialogFlg != 0 || app.menu_act_time != 0)
                    	idx = 0;
				
                draw_menu_icon_button(app, fld_menu_idx_tbl[i], mx, my, 100, idx, top, cnt, 0, 0, 0, 0);
				
                // Icons 8 and 3 get pattern 299 bobbing -2..2 pixels through an eight-step table.
                // The table advances every 6 ticks of sysTim, so the cycle repeats every 48.
                if(i == 8 && farm_syuukaku_chk(app) != 0)
                {
                    int[] buji = new int[]{ 0, -1, -2, -1, 0, 1, 2, 1 };
                    draw_ptn_sub2(app, 299, mx + 71, my - KEY_DIR_4 + buji[app.sysTim / 6 % 8], 100, 100, 0, top, cnt, 0, 0, 0, 0, 0, 0);
				}
                else if(i == 3 && trophy_jyouken_clear_chk(app) != 0)
                {
	                int[] h = new int[]{ 0, -1, -2, -1, 0, 1, 2, 1 };
					            draw_ptn_sub2(app, 299, mx + 71, my - KEY_DIR_4 + h[app.sysTim / 6 % 8], 100, 100, 0, top, cnt,  0, 0, 0, 0, 0, 0); 
				}
                 
				}
				
				
                // The bottom button is dimmed when player_max is 1 and pulses while
                // top_change_menu_flg and sys_save[KEY_DIR_17] are both set.
                cnt = 100;
				if(app.player_max == 1){
					cnt = KEY_DIR_ANA_ALL;
				}
				if(app.top_change_menu_flg != 0 && app.sys_save[KEY_DIR_17] != 0){
					cnt = (cnt * icade_col_par_get( 0 ))/100;
				}
				
				lng = move * 4;
				if(lng > 180)lng = 180;
                draw_menu_icon_button(app, KEY_DIR_29, 10 + ofsx, 550+lng + ofsy, 100, app.menu_act_time != 0 ? 0 : KEY_DIR_21, 100, cnt, 0, 0, 0, 0);
			}
            else
            {
			window_draw(app, 0, 0, 960, 640, KEY_DIR_18, 11, 100);
                if (japan)
                {
                    sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[pram[app.selMnu]],
                    menu_sel_ans_str_tbl[pram[app.selMnu]], null, app.player_max, app.show_chr,
                    app.dialogFlg != 0 ? -1 : 14, 0, 0, 0, 0, 0);
                }
                else
                {
                    sel_window_draw_sub(app, 8, 205, e_menu_sel_str_tbl[pram[app.selMnu]],
                    e_menu_sel_ans_str_tbl[pram[app.selMnu]], null, app.player_max, app.show_chr,
                    app.dialogFlg != 0 ? -1 : 14, 0, 0, 0, 0, 0);
                }
            }
        }
	
		cnt = idx = -1;
		if(app.show_chr_sel != 0){
			idx = app.show_chr;
		}
		if(mode == 0 && app.sub_cock_draw_cancel_flg == 0)
        {
			// && binds tighter than ||, so selMnu 7 shows the time/gold box even when the other
			// conditions fail.
			if((flg & KEY_DIR_2) == 0 && app.show_chr_sel == 0 || app.selMnu == 7)
            {
				lng = move * 4;
				if(lng > 200)lng = 282;
			
				time_gold_draw(app, 827 + lng + ofsx, 456 + ofsy - KEY_DIR_1);
			}
			// Without KEY_DIR_2 in flg, the party status slides in by move × 4 (at most 106).
			// Otherwise it is drawn unmoved, and only when none of mnuFlg's 0x10002080 bits are
			// set.
			if((flg & KEY_DIR_2) == 0)
            {
				lng = move * 4;
				if(lng > 106)lng = 106;
				party_stat_draw(app, idx, cnt, 0, 0, lng, 0);
			}
            else
            {
				if((app.mnuFlg & 0x2080) != 0 && app.dialogFlg == 0)
                {
					if(app.item_use_mode == 6 || app.item_use_mode == 2)
						idx = 99;
					else
						idx = app.selUse;
				}
				if((app.mnuFlg & 0x10002080) == 0)
                {
					party_stat_draw(app, idx, cnt, 0, 0, 0, 1);
				}


			}
		}
        // Flushes the queued draws before resetting the 2D request state at the camera layer's
        // zoom. Queued requests are drawn with draw_2d_req_draw_sub except when selMnu is 8.
        req_flush(1);
		g2d_req_init( layer_zoom[cam_layer] );
		clip_enable_flg = true;

		if(app.selMnu != 8)
        	 draw_2d_req_draw_sub(app, 3);
    }
	
	/// <summary>
	/// Returns the position in have_item_list (not the quest number) of the first entry whose flag
	/// at scr_flg[400 + id] is 1. If there is none, it looks for 3, then for 2. It returns -1 when
	/// none match or the list is empty.
	/// </summary>
	short get_top_quest_no(GameLib app){
		short idx = -1;

		for(int i = 0; i < app.have_item_list_max; i++){
			if(app.scr_flg[400 + app.have_item_list[i]] == 1){
				idx = (short)i;
				break;
			}
		}
		if(idx == -1){
			for(int i = 0; i < app.have_item_list_max; i++){
				if(app.scr_flg[400 + app.have_item_list[i]] == 3){
					idx = (short)i;
					break;
				}
			}
			if(idx == -1){
				for(int i = 0; i < app.have_item_list_max; i++){
					if(app.scr_flg[400 + app.have_item_list[i]] == 2){
						idx = (short)i;
						break;
					}
				}
			}
		}
		return idx;
	}

	/// <summary>
	/// Walks quest_narabi_tbl in its listed order: entries 0–72, or 73–95 when mode is 1. It
	/// returns the quest number of the first one whose flag in flg is 1, or -1.
	/// </summary>
	short get_now_quest(GameLib app, sbyte[] flg, int mode){
		int cnt, cnt_st, cnt_ed;

		cnt_st = 0;
		cnt_ed = 73;
		if(mode == 1)
        {
			cnt_st = 73;
        	cnt_ed = 96;
		}

		short idx = -1;
		for(cnt = cnt_st; cnt < cnt_ed; cnt++)
        {	
			if(flg[400 + quest_narabi_tbl[cnt]] == 1)
            {
				idx = quest_narabi_tbl[cnt];
				break;
			}
		}


		return (short)idx;
	}

	/// <summary>
	/// The table holds pairs of (scr_hensu index, minimum value) for menu icons 0–9, with -1
	/// meaning always open. It returns 0 (locked) while the variable is below the minimum. For
	/// example, icon 8 stays locked while scr_hensu[KEY_DIR_6] is under 90, and icon 9 while
	/// scr_hensu[185] is under 99.
	/// </summary>
	int main_menu_lock_chk(GameLib app, int menu_idx)
    {
		short[] jyouken_tbl = new short[]{ -1, -1, KEY_DIR_6, KEY_DIR_21, -1, -1, -1, -1, -1,
		                        			   -1, -1, -1, -1, -1, -1, -1, KEY_DIR_6, 90, 185, 99};
	
		if(jyouken_tbl[menu_idx*2] != -1 && app.scr_hensu[jyouken_tbl[menu_idx*2]] < jyouken_tbl[menu_idx*2+1]){
			return 0;
		}
	
		return 1;
	}
	
	
	/// <summary>
	/// Uses the same pair layout for the seven system menu entries. Entry 2 is locked while
	/// scr_hensu[KEY_DIR_6] is under 95.
	/// </summary>
	int sub_menu_lock_chk(GameLib app, int menu_idx){
		short[] jyouken_tbl = new short[]{ -1, -1, -1, -1, KEY_DIR_6, 95, -1, -1, -1,
		                        		   -1, -1, -1, -1, -1 };
	
		// Entry 0 is also locked whenever scr_hensu[261] is nonzero, whatever the table says.
		if(menu_idx == 0 && app.scr_hensu[261] != 0)
			return 0;
	
		if(jyouken_tbl[menu_idx*2] != -1 && app.scr_hensu[jyouken_tbl[menu_idx*2]] < jyouken_tbl[menu_idx*2+1]){
			return 0;
		}
	
		return 1;
	}

	
	
	/// <summary>
	/// Empties both slots and their pushes, then puts the player in slot 0. mov_yuka_chk relies on
	/// this and always uses slot 0 for the player.
	/// </summary>
	void mov_yuka_chk_init(GameLib app){
	
		int i;
	
	
		for(i = 0; i < 2; i++){
			app.mov_yuka_x[i] = app.mov_yuka_y[i] = 0;
			app.mov_yuka_chk_chr[i] = 200;
		}
	
		app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
	
	}
	
	int mov_yuka_ctrl_idx_get(GameLib app, /*S16*/ int cidx){
		int i;
	
		for(i = 0; i < 2; i++){
			if(app.mov_yuka_chk_chr[i] == cidx)
				return i;
		}
	
		return -1;
	
	}
	
	/// <summary>
	/// Returns the slot already holding cidx, or else the first free one, and writes cidx there.
	/// Reusing a held slot means a character never takes both slots. It returns -1 when both slots
	/// hold other characters.
	/// </summary>
	int mov_yuka_ctrl_chr_set(GameLib app, /*S16*/ int cidx){
		int i;
	
		int empty = -1;
		for(i = 0; i < 2; i++){
			if(app.mov_yuka_chk_chr[i] == 200){
				if(empty == -1)
					empty = i;
			}else if(app.mov_yuka_chk_chr[i] == cidx){
				empty = i;
				break;
			}
		}
	
		if(empty != -1)
			app.mov_yuka_chk_chr[empty] = (short)cidx;
	
		return empty;
	}
	
	/// <summary>
	/// Frees the slot holding cidx and cancels its push; returns that slot, or -1 if cidx had none.
	/// </summary>
	int mov_yuka_ctrl_chr_clr(GameLib app, /*S16*/ int cidx){
		int i;
	
		for(i = 0; i < 2; i++){
			if(app.mov_yuka_chk_chr[i] == cidx){
				app.mov_yuka_chk_chr[i] = 200;
				app.mov_yuka_x[i] = app.mov_yuka_y[i] = 0;
				return i;
			}
		}
	
		return -1;
	}
	
	/// <summary>
	/// Returns 1 while cidx stands on a push tile on the 60-unit grid, has a push pending, or has
	/// not yet reached its target position; otherwise it returns 0. Untracked characters other than
	/// the player always give 0. Nothing is checked unless scr_hensu[299] is positive.
	/// </summary>
	int mov_yuka_chk(GameLib app, /*S16*/ int cidx){
	
		int cnt;
		
		int msk = 0;
		int pno;
	
		int mov_yuka_idx = 0;
	
		if(cidx != app.plyIdx){
			mov_yuka_idx = mov_yuka_ctrl_idx_get( app, cidx );
			if(mov_yuka_idx == -1) return 0;
		}
		msk = 0;
        if(app.scr_hensu[299] > 0)
        {
		// For the player, the check is skipped when scr_hensu[304] is set or soubi_kouka_chk
		// reports effect 203.
		if(cidx != app.plyIdx || (app.scr_hensu[304] == 0 && soubi_kouka_chk(app, -1, 203) == 0))
			{
			int tbl_pos = gctrl_map_png_idx_get(app);

                pno = map_ptn_no_get( app, (app.gchr_x[cidx]), (app.gchr_y[cidx]), (int)MyukaTbl[tbl_pos][2] );
				
				// The grouping is (tile in range) || (push pending); the tile test below also
				// needs the position to be on a multiple of 60.
				if(MyukaTbl[tbl_pos][0] != -1 && (pno >= MyukaTbl[tbl_pos][0] && pno <= MyukaTbl[tbl_pos][1]) || (app.mov_yuka_x[mov_yuka_idx] != 0 || app.mov_yuka_y[mov_yuka_idx] != 0) ){
					if( (app.gchr_x[cidx] % 60) == 0 && (app.gchr_y[cidx] % 60) == 0){
						for(cnt = 0; cnt < 4; cnt++){
							if(pno == (MyukaTbl[tbl_pos][0]+cnt)){
								msk = 1;
								break;
							}
						}
						
						if(msk != 0){
							return msk;
						}
					}
					
				}
				
				
				// A second tile, taken from KyukaTbl's column 0 on the layer in column 1, also
				// counts when it is hit exactly on the grid.
				if(KyukaTbl[tbl_pos][0] != -1 || app.mov_yuka_x[mov_yuka_idx] != 0 || app.mov_yuka_y[mov_yuka_idx] != 0){
                    pno = map_ptn_no_get(app, (app.gchr_x[cidx]), (app.gchr_y[cidx]), (int)KyukaTbl[tbl_pos][1]);
					if( (app.gchr_x[cidx] % 60) == 0 && (app.gchr_y[cidx] % 60) == 0 && pno == KyukaTbl[tbl_pos][0]){
							msk = 1;
					}
				}
				if(msk == 0){
					if(app.mov_yuka_x[mov_yuka_idx] != 0 || app.mov_yuka_y[mov_yuka_idx] != 0 || (app.gchr_object_x[cidx] != app.gchr_x[cidx]) || (app.gchr_object_y[cidx] != app.gchr_y[cidx]) ){
						msk = 1;
					}
				}
			}
		}
	
		return msk;
	}

	/// <summary>
	/// Visits each tracked slot and updates its push only when the character's target equals its
	/// position. This means a push starts or continues only between steps.
	/// </summary>
	void jidou_yuka_mov_chk(GameLib app){
		int oidx;
		int cidx, midx;
		for(oidx = 0; oidx < 2; oidx++){
			cidx = app.mov_yuka_chk_chr[oidx];
			midx = oidx;
			if(cidx != 200){
				if(midx != app.plyIdx || soubi_kouka_chk(app, -1, 203) == 0){
					if((app.gchr_object_x[cidx] == app.gchr_x[cidx]) && (app.gchr_object_y[cidx] == app.gchr_y[cidx])){
						jidou_yuka_mov_chk_sub(app, cidx, midx);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Samples the tile under the centre of cidx (position + 30). If it is one of the four push
	/// tiles, or a push is pending, it sets or keeps a 60-unit push in slot midx. It then moves the
	/// target one cell and sets the move flags.
	/// </summary>
	void jidou_yuka_mov_chk_sub(GameLib app, /*S16*/ int cidx, /*S16*/ int midx){
	
		int tbl;
		int pno;
        sbyte spec = 0;
		int org;
		int mass;
	
		mass = 60;
    
    tbl = gctrl_map_png_idx_get(app);
    
    // -1 means the current map has no row in MyukaTbl.
    if(tbl == -1){
        return;
    }
    
	pno = map_ptn_no_get( app, (app.gchr_x[cidx] + (mass >> 1)), (app.gchr_y[cidx] + (mass >> 1)), (int)MyukaTbl[tbl][2] );
	
	if((MyukaTbl[tbl][0] != -1 && (pno >= MyukaTbl[tbl][0] && pno <= MyukaTbl[tbl][1])) || (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)){

		GSYS.route_ctrl_init(1);
		ply_next_pos_init( app );
		org = 0;
		// A fresh push first snaps the cross axis of the target. For example, a horizontal tile
		// with y 95 gives (95 + 30) / 60 × 60 = 120. The push starts only once the current
		// coordinate on that axis is already a multiple of 60.
		if(app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0){
			if(pno == MyukaTbl[tbl][0] || pno == MyukaTbl[tbl][0]+2){
				app.gchr_object_y[cidx] = (short)(( ((app.gchr_y[cidx]) + (mass >> 1)) / mass ) * mass );
			}else if(pno == MyukaTbl[tbl][0]+1 || pno == MyukaTbl[tbl][0]+3){
				app.gchr_object_x[cidx] = (short)(( ((app.gchr_x[cidx]) + (mass >> 1)) / mass ) * mass );
			}
	
			if( ((pno == MyukaTbl[tbl][0]+1 || pno == MyukaTbl[tbl][0]+3) && (app.gchr_x[cidx] % mass) == 0) ||
				((pno == MyukaTbl[tbl][0] || pno == MyukaTbl[tbl][0]+2) && (app.gchr_y[cidx] % mass) == 0) ){
				org = 1;
			}
		}else{
			org = 1;
		}
		if(org != 0){
			// The tile offset picks the direction and facing: +0 is +x (0), +1 is -y (1), +2 is -x
			// (2), +3 is +y (3). With flag bit 11 set, spec is raised so that the push is still
			// applied below.
			if(pno == MyukaTbl[tbl][0]){
				app.mov_yuka_x[midx] = mass;
				app.mov_yuka_y[midx] = 0;
				app.gchr_move_muki[cidx] = 0;
				if((app.gchr_flg[cidx] & 0x1 << 11)!=0){
				    spec = 1;
			    }
			}else if(pno == MyukaTbl[tbl][0]+1){
				app.mov_yuka_x[midx] = 0;
				app.mov_yuka_y[midx] = -mass;
				app.gchr_move_muki[cidx] = 1;
				if((app.gchr_flg[cidx] & 0x1 << 11)!=0){
				    spec = 1;
			    }
			}else if(pno == MyukaTbl[tbl][0]+2){
				app.mov_yuka_x[midx] = -mass;
				app.mov_yuka_y[midx] = 0;
				app.gchr_move_muki[cidx] = 2;
				if((app.gchr_flg[cidx] & 0x1 << 11)!=0){
				    spec = 1;
			    }
			}else if(pno == MyukaTbl[tbl][0]+3){
				app.mov_yuka_x[midx] = 0;
				app.mov_yuka_y[midx] = mass;
				app.gchr_move_muki[cidx] = 3;
				if((app.gchr_flg[cidx] & 0x1 << 11)!=0){
				    spec = 1;
			    }
			}else if((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) != 0){
				// A push ends only on a non-push tile when the move-end flag is set, which also
				// clears bits 10 and 6. Without that flag, the push keeps its direction.
				app.mov_yuka_x[midx] = app.mov_yuka_y[midx] = 0;
				app.gchr_flg[cidx] &= ~((0x1 << 10) | (0x1 << 6));
			}
		}
	}
    
    // Characters with flag bit 11 are moved only when a push tile set spec in this call.
    if( (app.gchr_flg[cidx] & 0x1 << 11 ) == 0 || spec == 1 ){
        if(app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0){
            app.gchr_object_x[cidx] += (short)app.mov_yuka_x[midx];
            app.gchr_object_y[cidx] += (short)app.mov_yuka_y[midx];
            // Rounds the advanced target to the nearest multiple of 60. For example, 180 stays 180
            // and 170 becomes 180.
            app.gchr_object_x[cidx] = (short)(( ((app.gchr_object_x[cidx]) + (mass >> 1)) / mass ) * mass );
            app.gchr_object_y[cidx] = (short)(( ((app.gchr_object_y[cidx]) + (mass >> 1)) / mass ) * mass );
            // Speed is 120 / cel_move_cnt in integer steps; for example, a count of 6 gives 20.
            app.gchr_spd[cidx] = (short)(60 / cel_move_cnt * 2);
			
            app.gchr_flg[cidx] |= (0x1 << 10) | (0x1 << 6);
            // For the player, the pending soft-key and auto-facing state is cleared so input
            // cannot override the push.
            if(cidx == app.plyIdx){
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.jidou_muki = -1;
            }
        }
    }
	}
	
	
	
	/// <summary>
	/// Checks a diagonal step mvc (4–7) against walls with mov_hit_chk at the x offset. It returns
	/// a straight direction when blocked, or mvc unchanged when not blocked or for other values.
	/// </summary>
	int ice_yuka_mov_chk(GameLib app, /*S8*/ int mvc){
		int cnt;
		int mov_scr_x = 0, mov_scr_y = 0;
		int atr;
	
		if(mvc == 4){
			mov_scr_x = 60;
			mov_scr_y = -60;
		}else if(mvc == 7){
			mov_scr_x = 60;
			mov_scr_y = 60;
		}else if(mvc == 5){
			mov_scr_x = -60;
			mov_scr_y = -60;
		}else if(mvc == 6){
			mov_scr_x = -60;
			mov_scr_y = 60;
		}
		
		atr = 0;
        // atr stays 1 only if every one of the cel_move_cnt checks is blocked, meaning the value
        // is at least atrWlk[1] or bit 13 is set. The first open result leaves 0.
        for(cnt = 0; cnt < cel_move_cnt; cnt++)
        {
			
			atr = mov_hit_chk(app, app.plyIdx, (short)(app.gchr_x[app.plyIdx] + mov_scr_x), app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
				
			if(atr >= app.atrWlk[1] || (atr & (0x1 << 13)) != 0)
            {
				atr = 1;
			}
            else
            {
				atr = 0;
                break;
			}
		}
		
		// Only when the first pass is open, the second pass can yield 2.
		if(atr == 0)
        {
            for(cnt = 0; cnt < cel_move_cnt; cnt++)
                {
			    atr = mov_hit_chk(app, app.plyIdx, (short)(app.gchr_x[app.plyIdx] + mov_scr_x), app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
				
			    if(atr >= app.atrWlk[1] || (atr & (0x1 << 13)) != 0)
                {
				    atr = 2;
			    }
                else
                {
				    atr = 0;
                    break;
			    }
		    }
		
		}
        
		// Result 1 turns 4 or 5 into 1 and 6 or 7 into 3; result 2 turns 4 or 7 into 0 and 5 or 6
		// into 2. For example, step 4 blocked on the first pass returns 1.
		if(atr != 0)
        {
			if(mvc == 4)
            {
				if(atr == 1)
                {
					mvc = 1;
				}
                else
                {
					mvc = 0;
				}
			
			}
            else if(mvc == 7)
            {
				if(atr == 1)
                {
					mvc = 3;
				}
                else
                {
					mvc = 0;
				}
			
			}
            else if(mvc == 5)
            {
				if(atr == 1)
                {
					mvc = 1;
				}
                else
                {
					mvc = 2;
				}
			
			}
            else if(mvc == 6)
            {
				if(atr == 1)
                {
					mvc = 3;
				}
                else
                {
					mvc = 2;
				}
			
			}

		}
		return mvc;
	}
}
