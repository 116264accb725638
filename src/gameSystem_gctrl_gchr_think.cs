public partial class gameSystem {


	/// <summary>
	/// For the first two character slots only, stores the tile position as 16.16 fixed point by
	/// shifting left 16 bits before calling gchr_hig_get with the same position; for example, x =
	/// 120 becomes 7864320. Slots 2 and above are left untouched.
	/// </summary>
	private void gctrl_play_pos_set(GameLib app, int num) {
		if(num<2) {
			app.ply_fmov_x[num] = (int)app.gchr_x[num] << 16;
	        app.ply_fmov_y[num] = (int)app.gchr_y[num] << 16;
			gchr_hig_get(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num]);
		}
	}

	/// <summary>
	/// Copies the current facing into ply_fmov_muki, but only for slots 0 and 1, which are the only
	/// slots with ply_fmov entries updated here.
	/// </summary>
	private void gctrl_play_muki_set(GameLib app, int num) {
		if(num<2) {
			app.ply_fmov_muki[num] = app.gchr_muki[num];
		}
	}

	/// <summary>
	/// Sets the make-position type to 1 and initialises route control before ply_next_pos_init
	/// runs.
	/// </summary>
	private void worp_char_make_set(GameLib app) {
		app.chr_make_pos_typ = 1;
		GSYS.route_ctrl_init(1);

		ply_next_pos_init(app);
	}

	/// <summary>
	/// Moves pos by size along the axis picked by cod. When the facing's parity matches cod,
	/// facings 0 and 3 add size and facings 1 and 2 subtract it; for example, cod = 0, muki = 2,
	/// pos = 100 and size = 60 gives 40. When the parity does not match, pos changes only if bit 2
	/// of muki is set, so facings 0 to 3 then return pos unchanged.
	/// </summary>
	private short muki_pos_get2(GameLib app, int cod, short pos, sbyte muki, int size) {
	    if((muki&1) == cod) {
			if(((muki+1)&2) == 0) {
				pos += (short)size;
	        } else {
				pos -= (short)size;
			}
		} else {
			if((muki&4) != 0) {
				if((muki&2) == 0) {
					pos -= (short)size;
				} else {
					pos += (short)size;
				}
			}
		}
		return pos;
	}

	/// <summary>
	/// Returns the city-block distance |x1-x2| + |y1-y2|; for example, (0,0) and (3,-4) give 7. The
	/// app argument is not read.
	/// </summary>
	private int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2) {
		int w, h;
		w = x1 - x2;
		if(w < 0) w *= -1;
		h = y2 - y1;
		if(h < 0) h *= -1;
		w += h;
		return w;
	}

	/// <summary>
	/// Splits a speed into x and y parts with mulFX on the cosine and sine of deg, truncated to
	/// short. The y part is negated, so the sine's sign is inverted on the character's y axis.
	/// </summary>
	private void chr_spd_set(GameLib app, int num, short deg, int spd) { // キャラスピード算出
		app.gchr_spd_x[num] = (short)mulFX(app, spd, cos_get(deg));
		app.gchr_spd_y[num] = (short)(mulFX(app, spd, sin_get(deg)) * -1);
	}

	/// <summary>
	/// Uses the same decomposition as chr_spd_set, writing the bullet's per-axis speed.
	/// </summary>
	private void tama_spd_set(GameLib app, int num, short deg, int sped) { // 弾速度算出
		app.tama_spd_x[num] = (short)mulFX(app, sped, cos_get(deg)); // 角度速度算出 X
		app.tama_spd_y[num] = (short)(mulFX(app, sped, sin_get(deg)) * -1); // 角度速度算出 Y
	}

	/// <summary>
	/// The search loop checks only slot 0, so this returns 0 when that slot is free and -1
	/// otherwise, which limits the game to one bullet at a time. A claimed slot gets tama_flg 1 and
	/// default values: full alpha and zoom (100), image 62, effect 99, and -1 for search, owner and
	/// trail patterns. Callers add further flag bits on top.
	/// </summary>
	private int tama_make(GameLib app) { // 弾の生成
		int i;
		int no = -1;
		for(i=0; i<1; i++) {
			if(app.tama_flg[i] == 0) break;
		}
		if(i != 1) no = i;
		if(no != -1) {
			app.tama_near_search_cnt[no] = 0;
			app.tama_near_search_deg[no] = -1;
			
			app.tama_lv[no] = 0;
			app.tama_flg[no] = 1;
			app.tama_next[no] = 0;
			app.tama_tim[no] = 0;
			app.tama_sch[no] = -1;
			app.tama_ofs_chr[no] = -1;
			app.tama_img[no] = 62;
			app.tama_zan_pat[no] = -1;
			app.tama_zan_pat2[no] = -1;
			app.tama_zof_x[no] = 0;
			app.tama_zof_y[no] = 0;
			app.tama_deg_add[no] = 0;
			app.tama_blink[no] = 0;
			app.tama_height[no] = 0;
			app.tama_map_not_hit_cnt[no] = 1;
			app.tama_efe[no] = 99;
			app.tama_img_pat_base[no] = 0;
			app.tama_wait[no] = 0;
			app.tama_life_cnt[no] = 0;
			app.tama_make_chr[no] = 0;
			app.tama_alpha[no] = 100;
			app.tama_zoom[no] = 100;
			app.tama_search_wait[no] = 0;
			app.tama_search_dis[no] = 0;
			app.tama_data[no] = 0;
		}
		return no;
	}

	/// <summary>
	/// Returns -1 without side effects when tama_make finds no slot. posX and posY index the height
	/// map in cells of 60, so they must be non-negative and inside the map.
	/// </summary>
	private int time_tama_make(GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg) {
		int no = tama_make(app);
    	if(no != -1) {
			app.tama_x[no] = posX*KEY_DIR_18; app.tama_y[no] = posY*KEY_DIR_18;
			app.tama_size_x[no] = sizX; app.tama_size_y[no] = sizY; app.tama_str[no] = str;
			app.tama_height[no] = (sbyte)((app.map_dat_height[posX/60][posY/60])&KEY_DIR_1);
			app.tama_spd[no] = app.tama_spd_x[no] = app.tama_spd_y[no] = 0;
			app.tama_tim[no] = tim;
			// OR keeps the 1 set by tama_make and adds the caller's flags.
			app.tama_flg[no] |= flg|KEY_DIR_2|2|KEY_DIR_18;
			// Overrides the near-search count of 0 set by tama_make with 1 for timed bullets.
			app.tama_near_search_cnt[no] = 1; app.tama_near_search_deg[no] = -1;
		}
		return no;
	}

	/// <summary>
	/// Draws unclipped by zoom at full alpha (100) and 100% zoom.
	/// </summary>
	private void draw_chr(GameLib app, int idx, int x, int y, int pat, int pri) {
		draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
	}

	/// <summary>
	/// chr_ptn holds four entries per pattern: source x, source y, half width and half height.
	/// Masking with 0xff reads the size bytes as 0 to 255, and doubling gives the full size.
	/// Shifting by half of it centres the sprite on (x,y); for example, a width byte of 30 gives dx
	/// = 60 and moves x left by 30.
	/// </summary>
	private void draw_chr_center(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
		int dx, dy;
		int pp = pat * 4;
		dx = (chr_ptn[pp+2] & 0xff) * 2;
        dy = (chr_ptn[pp+3] & 0xff) * 2;
		x -= dx/2; y-= dy/2;
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
		
	}

	private void draw_chr_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom) {
		draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	/// <summary>
	/// Maps priority as follows: below -10000 becomes -1, 0 becomes the unclipped y (depth sort by
	/// screen line), positive values are raised by 9216, and -10000 to -1 pass through unchanged.
	/// With zoomFlg 0, the sprite is clipped to scr_put_dot_size_x and draw_chr_line. por and pory
	/// count the cut-off leading pixels so the source rectangle shifts with them; for example, x =
	/// -10 with vx = 40 gives por = 10, x = 0 and a drawn width of (40-10)/2 = 15.
	/// </summary>
	private void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg) {
		int vx, vy, ofsx, ofsy, por, pory;
		int dispLine;
		ofsx = app.chr_disp_off_x;
		ofsy = app.chr_disp_off_y;
		dispLine = app.draw_chr_line;
		
		if(pri < -10000) {
			pri = -1;
		} else if(pri >= 0) {
			if(pri == 0) {
				pri = y;
			} else {
				pri += 9216;
			}
		}
		pat *= 4;
    	vx = chr_ptn[pat+2] * 2;
		por = 0;
		if(zoomFlg == 0) {
			if(x+vx > app.scr_put_dot_size_x) {
				vx = app.scr_put_dot_size_x - x;
				if(vx <= 0) return;
			} else if(x+vx <= 0) return;
			por = 0;
			if(x < 0) {
				por = -x;
				x = 0;
			}
	    }
		vy = chr_ptn[pat+3] * 2;
		pory = 0;
		if(zoomFlg == 0) {
			if(y+vy > dispLine) {
				vy = dispLine - y;
				if(vy <= 0) return;
			} else if(y+vy <= 0) return;
			pory = 0;
			if(y < 0) {
				pory = -y;
				y = 0;
			}
		}
		x += app.scr_ofs_x; y += app.scr_ofs_y;
		// Below 100% zoom, x keeps the horizontal centre and y keeps the bottom edge. For example,
		// vx = vy = 40 at zoom 50 adds 10 to x and 20 to y.
		if(zoomX < 100 || zoomY < 100) {
			if(zoomX < 1 || zoomY < 1) return;
			if(zoomFlg == 0) {
				x += vx/2 - ((((vx/2 - por) * zoomX) / 100));
				y += vy - ((((vy - pory) * zoomY) / 100));
			}
		}
		// Skips the request when less than two units remain visible on either axis or when the
		// image index has no loaded image. Coordinates are in doubled units, so they are halved
		// here and the zoom is doubled.
		if ((por >= 0) && (pory >= 0) && (vy-pory > 1) && (vx-por > 1) && (idx >= 0) && shared_data.all_img[idx] != -1) {
        	SprReqSub(shared_data.all_img[idx], x, y, (chr_ptn[pat] * 2 + por + ofsx)/2, (chr_ptn[pat+1] * 2 + pory + ofsy)/2,
                ((vx - por)/2), ((vy-pory)/2), 0, 0, zoomX*2, zoomY*2, 0, pri, 0, alpha, 100);
		}
	}

	/// <summary>
	/// Does the same clip and zoom as draw_chr_sub_sub, but for an explicit source rectangle (sx,
	/// sy, sizX, sizY) after subtracting the ofs anchor. It has no alpha and no zoomFlg. The
	/// priority test is pri != -1, so negatives from -10000 to -2 are also raised by 9216 here.
	/// </summary>
	private void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom) {
		int i, j;
		int dispLine;
		x -= ofsx; y -= ofsy;
		
		dispLine = app.draw_chr_line;
		if(pri < -10000) {
			pri = -1;
		} else if(pri != -1) {
			if(pri == 0) {
				pri = y;
			} else {
				pri += 9216;
			}
		}
		if(x+sizX > app.scr_put_dot_size_x) {
			sizX = app.scr_put_dot_size_x - x;
			if(sizX <= 0) return;
		} else if(x+sizX <= 0) return;
		i = 0;
		if(x < 0) {
			i = -x;
			x = 0;
		}
		if(y+sizY > dispLine) {
			sizY = dispLine - y;
			if(sizY <= 0) return;
		} else if(y+sizY <= 0) return;
		j = 0;
		if(y < 0) {
			j = -y;
			y = 0;
		}
		x += app.scr_ofs_x; y += app.scr_ofs_y;
		if(zoom < 100) {
			if(zoom < 1) return;
			x += sizX/2 - ((((sizX/2 - i) * zoom) / 100));
			y += sizY - ((((sizY - j) * zoom) / 100));
		}
		if ((i >= 0) && (j >= 0) && (sizY-j > 1) && (sizX-i > 1) && (idx >= 0) && shared_data.all_img[idx] != -1) {
        	SprReq(shared_data.all_img[idx], x, y, (sx + i)/2, (sy + j)/2,
                ((sizX - i)/2), ((sizY-j)/2), 0, 0, zoom*2, zoom*2, 0, pri, 0);
		}
	}

	/// <summary>
	/// Hides the character being acted on unless ply_act_flg is 4 or 11. While effect 3 or 4 is
	/// running (ply_efe_cnt &gt;= 0), it also hides every character except index 1.
	/// </summary>
	private bool obj_draw_chk(GameLib app, int num) {
		if(num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11) {
			return false;
		}
		if(app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4)) { // 壁ぬけ以外はそのまま
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns 1 only when flag bit 0 is set and the character type is 1; otherwise it returns -1.
	/// </summary>
	private int ply_disp_chk(GameLib app, int num) {
		if((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1) return -1;
		return 1;
	}

	/// <summary>
	/// Uses the low 16 bits of gchr_stat_idx as the monster number and returns 0, meaning no
	/// shadow, when bit 1 of that status is set.
	/// </summary>
	private int monster_shadow_disp_chk(GameLib app, int num) {
		int ch = 1;
	    int mnum = (int)(app.gchr_stat_idx[num] & 0xffff);
	    if((monster_status_get(app, mnum, KEY_DIR_SC_DN) & 2) != 0) {
	    	ch = 0;
	    }
		return ch;
	}
	
	/// <summary>
	/// mod 0 tests character num and mod 1 tests bullet num. For mod 0, these always count as on
	/// screen: slots 0 and 1 while scr_flg[KEY_DIR_1] is set, the acting character, and characters
	/// with flag bit 13. A character with width &lt;= 0 is treated as 60x60.
	/// </summary>
	private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod) {
		int w, h;
		if(mod == 0) {
			if((num < 2 && app.scr_flg[KEY_DIR_1] != 0) || (app.ply_act_num == num || (app.gchr_flg[num] & (1<<13)) != 0)) return true;
			w = app.gchr_atr_size_x[num];
			h = app.gchr_atr_size_y[num];
			if(w <= 0) w = h = 60;
		} else {
			w = app.tama_size_x[num];
			h = app.tama_size_y[num];
		}
		// Checks each view from 0 to scr_hensu[290] inclusive, with margin ofs on every side and
		// an extra 60 on the left and top. For example, with w = 60, view x = 0 and ofs = 0, any x
		// > -120 overlaps.
		for(int i=0; i<=app.scr_hensu[290]; i++) { // 対象 画面外・飛び道具チェック判定用
			if(x+w > app.v2_scr_x[i]-ofs-60 && x < app.v2_scr_x[i]+ofs+app.v2_scr_put_dot_size_x[i] &&
			   y+h > app.v2_scr_y[i]-ofs-60 && y < app.v2_scr_y[i]+ofs+app.v2_scr_put_dot_size_y[i]) {
				return true;
			}
		}
		return false;
	}

	private void ply_efe_draw_clr(GameLib app) {
		app.ply_plt_cnt = 0;
	}

	/// <summary>
	/// Runs once per frame per character and returns 1 when the character is skipped; otherwise it
	/// returns dam_f from the move and act helpers. First come the skip checks, then one of four
	/// movement modes (player action, effect lock, move type 5, stepping toward gchr_object), and
	/// finally the arrival handling: end-of-move bounce, fade-out turning, or stepping along the
	/// move path given by hit.
	/// </summary>
	private int gctrl_gchr_think(GameLib app, int num, int flg) {
		sbyte i1;
		int dam_f, bound, n1, hit;
		int fall_c, n2, sub;
		short dir;
		int shadow;
		int i;
		
		bool act_flg = true;
		sub = 0;
		
		// Characters from slot 2 up with type 1 that are not being acted on are skipped outside
		// the scroll area.
		if(num >= 2 && app.gchr_move_type[num] != 9 && app.gchr_char_type[num] == 1 && 
		   app.ply_act_num != num && scroll_area_chk(app, (int)app.gchr_x[num], (int)app.gchr_y[num]) == 0) {
			sub = 1;
		}
		// Off-screen characters alternate by frame and slot parity, so each is processed every
		// other frame. sub = -1 does not skip by itself, but the check at the next condition can
		// still skip it.
		if(app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & (1<<16)) == 0 && app.gchr_atr_type[num] != 1 && chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], KEY_ALL_WORK_IDX, 0) == false) {
			if((app.game_think_cnt&1) == (num&1)) {
				sub = 1;
			} else {
				sub = -1;
			}
		}
		hit = move_chr_chk(app, num);
		// A skipped character that has a nonzero fade-out count gets flag KEY_DIR_2, its think
		// count reset, and its fade-out count cleared.
		if(sub == 1 || gchr_chk_life(app, num) == false || ((app.gchr_flg[num] & (1 << 13)) == 0 && hit == -1 && app.gchr_move_type[num] != 5 && chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], KEY_ALL_WORK_IDX, 0) == false)) {
			if(app.gchr_out_cnt[num] > 0) {
				app.gchr_flg[num] |= KEY_DIR_2;
				app.gchr_think_cnt[num] = KEY_ALL_WORK_IDX;
				app.gchr_out_cnt[num] = 0;
			}
			return 1;
		}
		// Move type 5 does not record the previous position.
		if(app.gchr_move_type[num] != 5) {
			app.gchr_bef_x[num] = app.gchr_x[num]; app.gchr_bef_y[num] = app.gchr_y[num];
		}
		dam_f = 0;
		shadow = 1;
		// Wide characters (width over 60) with an image number below 65 use shadow mode 2.
		if(app.gchr_image_num[num] < 65 && app.gchr_atr_size_x[num] > 60) {
			shadow = 2;
		}
		// While a player action runs, only the acting character, plus plyIdx in the
		// scr_hensu[4000] case, goes on to ply_act_go. Every other character returns 1 here.
		if(app.ply_act_flg > 0) { // プレイヤー移動処理中ならば
			if(app.ply_act_flg == 10 && num >= 2 && app.ply_act_num != num) {
				return 1;
			}
			if((app.ply_act_flg != 11 || num >= 2) && (app.scr_hensu[4000]&KEY_DIR_SHARP) != 0) {
				if(num != app.ply_act_num && num != app.plyIdx) {
					return 1;
				}
			} else {
				if((app.ply_act_flg != 11 || app.move_masu_flg != 2) && num != app.ply_act_num) {
					return 1;
				}
				if(app.ply_act_flg == 11 && num >= 2) {
					return 1;
				}
			}
			dam_f = ply_act_go(app, num);
		} else {
			// During effects 3 to 5, only plyIdx continues. It keeps act_flg true and falls
			// through to the arrival block.
			if(app.ply_efe_cnt >= 0 && ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5))) {
				if(num != app.plyIdx) return 1;
	    	} else {
				// With speed above 0, the character moves when its think count is 0; otherwise the
				// count is decremented and clamped at 0. With speed 0 or less, only the floor
				// check runs.
				if(app.gchr_move_type[num] == 5) { // 移動先表示
					if(app.plyDth == 0) {
						bound = app.gchr_spd[num];
						if(bound > 0) {
							if(app.gchr_think_cnt[num] == 0) {
								gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)bound, 3, app.gchr_spd[num], shadow);
							} else {
								app.gchr_think_cnt[num]--;
								if(app.gchr_think_cnt[num] < 0) {
									app.gchr_think_cnt[num] = 0;
								}
							}
						} else {
							mov_flor_flg_chk(app, num);
						}	
					}
				} else if((num == app.plyIdx && (app.ply_fmov_x[num] != app.gchr_object_x[num]*(1<<16) || app.ply_fmov_y[num] != app.gchr_object_y[num]*(1<<16))) ||
						  (num != app.plyIdx && (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])) ||
						  (app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0)) {
					act_flg = false;
					if(num == app.plyIdx) {
						// Once within one speed step of the next position, this clears the
						// x-related bits (192) and y-related bits (9) of the queued key, each axis
						// separately.
						if(app.sys_save[KEY_DIR_14] <= 1 && app.ply_next_pos_key != 0) { // 入力移動以外は自動移動でキャンセル
							n1 = app.ply_next_pos_x - app.gchr_x[num];
							n2 = app.ply_next_pos_y - app.gchr_y[num];
							if(n1 < 0) n1 *= -1;
							if(n2 < 0) n2 *= -1;
							if(n1 < app.gchr_spd[num]) app.ply_next_pos_key &= ~192L;
							if(n2 < app.gchr_spd[num]) app.ply_next_pos_key &= ~9L;
						}
					}
					dam_f = gctrl_gchr_move_add(app, num, 1, hit);
					app.gchr_stp_cnt[num] = 0;
					// chg_key_flgw is set to 6 on both branches, so this block runs only once
					// until something resets it to -1. The swap happens only when the key bits are
					// set, scr_hensu[269] and [270] are 0 or 1, and the scr_hensu[4000] and
					// scr_flg[1652] tests pass.
					if(num == app.plyIdx && app.chg_key_flgw == -1) {
						if((app.chg_key_flg & ((1L<<29) | (1L<<23) | (1L<<22))) != 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2) {
							app.chg_key_flgw = 6;
							app.chg_key_flg = 0;
							app.last_sepa_cnt = 6;
							if((app.scr_hensu[4000] & 76) == 0 && app.scr_flg[1652] == 0) {
								ply_main_chg(app);
								if(app.continue_flg != 2) {
									sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
								} else {
									app.last_sepa_cnt = KEY_DIR_6;
								}
								app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0;
								snd_req_sub(app, KEY_DIR_10, 1);
								dam_f = 0;
							}
						} else {
							app.chg_key_flgw = 6;
							app.joy = app.joyTrg = 0;
							dam_f = 0;
						}
					}
					app.gchr_stp_cnt[num] = 0;
					// Alternates gchr_add_pru between 3 and 0, decrementing the count on each
					// return to 0. A count of 2 gives the sequence 3, 0, 3, 0 and then stops.
					if(app.gchr_add_pru_cnt[num] != 0) { // ぶるぶる振動
						if(app.gchr_add_pru[num] == 0) {
							app.gchr_add_pru_cnt[num]--;
							if(app.gchr_add_pru_cnt[num] == 0) {
								app.gchr_add_pru[num] = 0;
							} else {
								app.gchr_add_pru[num] = 3;
							}
						} else {
							app.gchr_add_pru[num] = 0;
						}
					}
					// Turns one facing step after (rot_add % 10) + 1 calls; for example, rot_add
					// 15 turns every 6th call. Facing wraps with &3, and the rotation stops when
					// it reaches gchr_rot_muki. Because the start point sets gchr_rot_muki to the
					// facing at that moment, this is a full turn.
					if(app.gchr_rot_add[num] != 0) { // 回転移動中
						dir = (short)(app.gchr_rot_add[num] % 10);
		    			i1 = 1;
						if(app.gchr_rot_add[num] < KEY_DIR_6) i1 = -1;
						if(((app.gchr_rot_cnt[num] & 0xff) >= dir)) {
							app.gchr_muki[num] += i1;
							app.gchr_muki[num] &= 0x3;
							if(app.gchr_muki[num] == app.gchr_rot_muki[num]) {
								app.gchr_rot_add[num] = 0; // 回転終了
							}
							app.gchr_rot_cnt[num] = 0;
						} else {
							app.gchr_rot_cnt[num]++;
						}
					}
					// gchr_object_z works as the vertical speed: it drops by SYS_KEY_BUTTON_ON per
					// frame and is added to z. On landing, z is clamped to 0 and gchr_old_z counts
					// down one bounce, which restarts from gchr_make_z. A nonzero gchr_bef_z also
					// spins the facing once per frame.
					if(app.gchr_old_z[num] != 0) { // ジャンプ中
						if(app.gchr_bef_z[num] != 0) {
		    				i1 = 1;
							if(app.gchr_bef_z[num] == 1) i1 = -1;
							app.gchr_muki[num] += i1;
							app.gchr_muki[num] &= 0x3;
						}
						app.gchr_object_z[num] -= SYS_KEY_BUTTON_ON;
						app.gchr_z[num] += app.gchr_object_z[num];
						if(app.gchr_z[num] <= 0) {
							app.gchr_z[num] = 0;
							app.gchr_old_z[num]--;
							if(app.gchr_old_z[num] > 0) {
								app.gchr_object_z[num] = app.gchr_make_z[num];
							}
						}
					} else if(hit != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] &&
							   app.gchr_old_z[num] != 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0) {
						act_flg = true;
					}
				} else if(app.ply_act_num == num && ply_status_chk(app, 0)) { // マルチプレイヤーのサポート処理
					if(app.ply_act_num == 1) {
						app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
					}
					n1 = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num]-1)+8;
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)n1;
					if(app.ply_act_num < 2) {
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * (1<<16);
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * (1<<16);
					}
				}
			}
		}

		// Runs only once act_flg is true and flag bit 1 is clear.
		if(act_flg && (app.gchr_flg[num] & 2) == 0) { // 移動を完了した時
			app.gchr_flg[num] &= ~SYS_KEY_BUTTON_OFF;
			// Steps back one unit, 60 / cel_move_cnt, opposite to the facing. For the player it
			// then runs talk_chk on the cell at the new position and returns dam_f = 1.
			if((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0) {
				fall_c = -1;
				app.gchr_flg[num] |= 192;
				i1 = (sbyte)(((app.gchr_muki[num] + 2))&3);
				i = 60 / cel_move_cnt;
				gctrl_gchr_move(app, num, i1, (short)i, 1, i, shadow);
				if(num == app.plyIdx) {
					fall_c = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3);
					if(app.atrWlk[3] > 0 && fall_c >= 0 && fall_c <= app.atrWlk[3]) {
						// 特殊判定は常に描画の際にチェック
					} else if(app.atrWlk[5] > 0 && fall_c >= 0 && fall_c <= app.atrWlk[5]) {
						app.ply_srp_flg = 1; // サーチライトフラグ(発動後、時間経過で消える)
						app.ply_srp_cnt = 8;
					}
					dam_f = 1;
				}
				// The end-of-move flags are cleared unless talk_chk found nothing and bit 20 is
				// set. In that case they are cleared only once gchr_stp_cnt is positive.
				if(fall_c >= 0 || (app.gchr_flg[num] & (1<<20)) == 0) {
					app.gchr_flg[num] &= ~((1<<20) | SYS_KEY_BUTTON_MOVE_END | 192);
					if(app.ply_srp_flg == 0) {
						app.gchr_move_muki[num] = app.gchr_muki[num];
					}
					if(app.gchr_dam_cnt[num] > 6) app.gchr_dam_cnt[num] = 6;
				} else {
					if(app.gchr_stp_cnt[num] > 0) {
						app.gchr_flg[num] &= ~((1<<20) | SYS_KEY_BUTTON_MOVE_END | 192);
					}
				}
			} else if(app.gchr_out_cnt[num] != 0) { // フェードアウト時(画面外に出たとき)
				// Rotates the facing whenever the fade-out count is a multiple of 4; this block
				// does not change the count.
				if((app.gchr_out_cnt[num]&3) == 0) {
					app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)((app.gchr_muki[num] + 1)&3);
				}
			}
			// While a wait is pending, the path only counts down. Otherwise the next point becomes
			// the target, and its settings are applied in order: jump type, speed, facing, flags,
			// jump or rotation, shake, command, and wait.
			if(hit != -1) { // 移動先表示使用時
				if(app.move_wait_time[hit] > 0) {
					app.move_wait_time[hit]--; // 待ち時間を減らす
					if((app.joy & _KEY_DIR_SELECT) != 0 && app.scr_flg[59] != 0 && num == 0) {
						shared_data.frate_high = 200;
					}
				} else if(app.move_pos_idx[hit] < app.move_pos_cnt[hit]) {
				    int _spo = 0;
					int idx, jmp = 0;
					app.gchr_object_x[num] = app.move_pos_x[hit][app.move_pos_idx[hit]];
                	app.gchr_object_y[num] = app.move_pos_y[hit][app.move_pos_idx[hit]];
                	// Jump type 2 moves the character to the point at once. Other nonzero types do
                	// the same for non-player characters, but for the player they only record the
                	// warp target and set local_map_jmp = 2.
                	if(app.move_jmp[hit][app.move_pos_idx[hit]] == 2) { // ワープして向きが変更するならば
						app.gchr_x[num] = app.move_pos_x[hit][app.move_pos_idx[hit]];
						app.gchr_y[num] = app.move_pos_y[hit][app.move_pos_idx[hit]];
						if(num < 2) {
							app.ply_fmov_x[num] = app.gchr_x[num] * (1<<16);
				        	app.ply_fmov_y[num] = app.gchr_y[num] * (1<<16);
						}
					} else if(app.move_jmp[hit][app.move_pos_idx[hit]] != 0) {
                    	if(app.plyIdx == num) {
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							app.worpPosX = app.move_pos_x[hit][app.move_pos_idx[hit]];
                    		app.worpPosY = app.move_pos_y[hit][app.move_pos_idx[hit]];
                    		app.worpMuki = app.gchr_muki[num];
                    		app.worpMap = app.mapNum;
							app.local_map_jmp = 2;
							app.scr_hensu[6] = 6;
							if(app.scr_hensu[261] == 0) {
								app.q_save_flg = true;
							}
						} else {
							app.gchr_x[num] = app.move_pos_x[hit][app.move_pos_idx[hit]];
							app.gchr_y[num] = app.move_pos_y[hit][app.move_pos_idx[hit]];
							if(num < 2) {
								app.ply_fmov_x[num] = app.gchr_x[num] * (1<<16);
								app.ply_fmov_y[num] = app.gchr_y[num] * (1<<16);
							}
							idx = v2_chr_view_chk(app, num);
							if(idx != -1) { // 対象キャラの指定画像に切り替える
								gctrl_char_view_change(app, num);
							}
						}
                    	jmp = 1;
					}
					app.gchr_spd[num] = (short)app.move_spd[hit][app.move_pos_idx[hit]];
					// Facing is applied only when flag bit 7 is clear or flg2 bit 3 is set.
					if((app.gchr_flg[num] & ((1<<7)) ) == 0 || (app.gchr_flg2[num] & (1<<3)) != 0) {
	                	if(app.move_muki[hit][app.move_pos_idx[hit]] == 127) { // 自動振り向き
							if(app.gchr_x[num] != app.move_pos_x[hit][app.move_pos_idx[hit]] || app.gchr_y[num] != app.move_pos_y[hit][app.move_pos_idx[hit]]) {
		                		dir = sub_deg_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.gchr_object_x[num], (int)app.gchr_object_y[num]);
		                		// Rounds the angle to the nearest quadrant: 100 gives 145/90 = 1,
		                		// and 350 gives 395/90 = 4, which &3 makes 0.
		                		app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)((dir + 45) / 90 & 3);
		                		if(num == app.plyIdx) {
		                			app.worpMuki = app.gchr_move_muki[num];
								}
								app.gchr_talk_flg[num] = -1; // トークを解除
								if(num < 2) {
									app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								}
								_spo = 1;
							}
		                } else {
		                    app.gchr_move_muki[num] = app.gchr_muki[num] = app.move_muki[hit][app.move_pos_idx[hit]];
		                    if(num == app.plyIdx) {
		                    	app.worpMuki = app.gchr_move_muki[num];
		                    	if(app.gchr_talk_id != -1) { // トークを解除
									app.gchr_talk_flg[app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
		                    }
							if(num < 2) {
								app.ply_fmov_muki[num] = app.gchr_move_muki[num];
							}
		                    _spo = 1;
						}
				    }
				    if(jmp != 0 && num == app.ply_sub_num) { // ワープ先の向きとプレイヤー座標を記憶
						app.worpMukiSub = app.gchr_move_muki[num];
						app.worpPosXSub = app.gchr_x[num];
						app.worpPosYSub = app.gchr_y[num];
					}
					int n = ply_npc_get(app);
                	if(n > 0 && n == num) { // 同行者の向きを記憶
                		app.ply_npc_muki = app.gchr_muki[num];
					}
	                app.move_wait_time[hit] = app.move_wait[hit][app.move_pos_idx[hit]];
	                if(app.move_flg_set[hit][app.move_pos_idx[hit]] != 0) {
	                	app.gchr_flg[num] |= app.move_flg_set[hit][app.move_pos_idx[hit]];
						if((app.move_flg_set[hit][app.move_pos_idx[hit]]&KEY_DIR_18) != 0) _spo = 1;
					}
	                if(app.move_flg_clr[hit][app.move_pos_idx[hit]] != 0) {
	                	app.gchr_flg[num] &= ~app.move_flg_clr[hit][app.move_pos_idx[hit]];
						_spo = 1;
					}
	                if(app.move_pyon_cnt[hit][app.move_pos_idx[hit]] != 0) { // ジャンプ量が0以外
	                	app.gchr_old_z[num] = app.move_pyon_cnt[hit][app.move_pos_idx[hit]];
	                	app.gchr_object_z[num] = app.gchr_make_z[num] = 576;
	                	app.gchr_bef_z[num] = app.move_pyon_rot[hit][app.move_pos_idx[hit]];
						_spo = 1;
	                } else if(app.move_pyon_rot[hit][app.move_pos_idx[hit]] != 0) {
						// Uses the low 8 bits, and values below 10 are multiplied by 10; for
						// example, 3 becomes 30.
						int rot = app.move_pyon_rot[hit][app.move_pos_idx[hit]]&((1<<8)-1);
						if(rot < 10) {
							rot *= 10;
						}
	                    app.gchr_rot_add[num] = (sbyte)(rot);
	                    app.gchr_rot_cnt[num] = 0;
	                    app.gchr_rot_muki[num] = app.gchr_muki[num];
						_spo = 1;
					}
					if(app.move_pru_cnt[hit][app.move_pos_idx[hit]] != 0) { // ぶるぶる振動
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[hit][app.move_pos_idx[hit]];
						app.gchr_add_pru[num] = 3;
						_spo = 1;
					}
					// Only command slot 0 of each point is dispatched, and unknown codes are
					// ignored.
					for(i=0; i<1; i++) {
						switch(app.move_cmd_para[hit][app.move_pos_idx[hit]][i][0]) {
							case 0x45: // 移動中エフェクト
								efe_set(app, app.move_cmd_para[hit][app.move_pos_idx[hit]][i][1], app.move_cmd_para[hit][app.move_pos_idx[hit]][i][2],
								             app.move_cmd_para[hit][app.move_pos_idx[hit]][i][3], app.move_cmd_para[hit][app.move_pos_idx[hit]][i][4], app.move_cmd_para[hit][app.move_pos_idx[hit]][i][5]);   
	                			break;
	        				case 0x4d: // 移動中サウンド
	                			scr_snd_req(app, app.move_cmd_para[hit][app.move_pos_idx[hit]][i][1], app.move_cmd_para[hit][app.move_pos_idx[hit]][i][2]);
	 	               			break;
	        				case 0x44: // 移動中FALG操作
							case 0x46: // 移動中FALG操作
							case 0x55: // 移動中FALG操作
	                			scr_flg_set(app, app.move_cmd_para[hit][app.move_pos_idx[hit]][i][1], app.move_cmd_para[hit][app.move_pos_idx[hit]][i][2]);
	    	           			break;
	        				case 0x48: // 移動中変数操作
	                			scr_hensu_set(app, app.move_cmd_para[hit][app.move_pos_idx[hit]][i][1], app.move_cmd_para[hit][app.move_pos_idx[hit]][i][2]);
	        	        		break;
							case 0x56: // 移動中振動設定
								vib_time_set(app, app.move_cmd_para[hit][app.move_pos_idx[hit]][i][1]);
								break;
	        			}
					}
	                app.move_pos_idx[hit]++;
	                // A non-looping path whose last point is reached with no wait, no movement, no
	                // jump, no shake and no rotation is removed in the same frame.
	                if(app.move_lop_flg[hit] == 0 && app.move_wait_time[hit] == 0 && app.move_pos_idx[hit] >= app.move_pos_cnt[hit] && app.gchr_object_x[num] == app.gchr_x[num] &&
	                   app.gchr_object_y[num] == app.gchr_y[num] && app.gchr_old_z[num] == 0 && app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0) {
	                	move_chr_kill(app, num);
					}
				} else { // 移動配置表示終了の時
	                // Past the last point, a looping path restarts at index 0; otherwise the path
	                // is removed.
	                if(app.move_lop_flg[hit] != 0) { // ループの時
	                    app.move_pos_idx[hit] = 0;
	                } else {
	                    move_chr_kill(app, num);
	                }
	            }
			} else if(tnk_act_chk(app, num) && muki_chg_chk(app, num)) { // スイッチ判定 && 向き操作遅延中は判定・モードで遅延中は判定しない
		        if(app.gchr_move_type[num] == KEY_DIR_3) {
		    		switch_on_chr_chk(app, num);
				} else if(app.gchr_move_type[num] == KEY_DIR_5) {
	    			tbox_tmp_think(app, num);
        		}
			}
		}
		
		return dam_f;
	}

	/// <summary>
	/// Returns false and counts down once per call while the delay is nonzero; for example, a delay
	/// of 2 gives false, false, true.
	/// </summary>
	private bool muki_chg_chk(GameLib app, int num) { // 向き操作遅延中は判定・モードで遅延中は判定しない
		if(app.gchr_muki_chg[num] != 0) {
			app.gchr_muki_chg[num]--;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns atrWlk[1] - 1, clamped at 0.
	/// </summary>
	private int move_ok_hit_get(GameLib app) {
		int w = app.atrWlk[1] - 1;
        if(w < 0) w = 0;
		return w;
	}
	

	/// <summary>
	/// True when hit lies in the half-open range from atrWlkStiStart to atrWlk[KEY_DIR_9].
	/// Otherwise the same test is repeated once with map_hit_base.
	/// </summary>
	public bool toti_kaidan_chk(GameLib app, int hit) {
		bool flg = false;
	    if(hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9]) {
	        flg = true;
		} else if(hit != app.map_hit_base) {
			hit = app.map_hit_base;
			if(hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9]) {
	        	flg = true;
			}
		}
		return flg;
	}
}
