/*
 * Runs per-map floor and warp logic, storing what must persist in the shared script arrays
 * scr_hensu and scr_flg. Moving floors get a route from flo_thk_tbl in mov_flor_init. They save
 * their position and a packed speed and direction in scr_hensu, bounce between two tile stops in
 * mov_flor_think, and carry characters standing on them in mov_flor_hit_chk. Floors with no table
 * row go into a small fixed-floor table that kotei_flo_chk queries by tile. A slot table at
 * scr_hensu[3736] onward records lift characters' positions, which lift_suc_chk tests for free
 * space. Weight-driven platforms, a pair-matching event and warp hit tests that set up the
 * destination in makParDat complete the file.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Indexed by gchr_weight % 10; the amount each qualifying character adds to the weight total
	/// in eve_sikake_ctrl.
	/// </summary>
	private sbyte[] sikake_wit;
	/// <summary>
	/// Resting y per platform slot; eve_sikake_ctrl pushes slot 0 down by the weight and slot 1 up
	/// by it, and uses the midpoint of slots 0 and 1 as the completion position.
	/// </summary>
	private short[] sikake_pos;
	/// <summary>
	/// One row per think value; column 0 is the move type restored to a character when a pair match
	/// fails.
	/// </summary>
	private sbyte[][] mst_think_tbl;

	/// <summary>
	/// Makes two passes: live moving floors (move type 5) into the per-floor save area, then every
	/// occupied lift slot's live position, image and facing into the slot arrays.
	/// </summary>
	private void sp_chr_save(gameSystem.GameLib app, int map, int pla) {
		int idx;
		int count;
		int chrNum;
		int saveIdx;
		int saveCnt = 0;
		// The floor pass runs only when this map and place list at least one floor in
		// map_flo_max_tbl.
		count = this.map_flo_max_tbl[map][pla];
		if(count > 0) {
			// Indices 0 and 1 are skipped, so only event characters are saved.
			for(idx = 2; idx < app.eveChrCnt; idx++) {
				if(app.gchr_move_type[idx] == 5 && gchr_chk_life(app, idx)) {
					// No more floors are saved than mov_flor_init registered on this map
					// (flo_idx_max).
					if(saveCnt == app.flo_idx_max) {
						continue;
					}
					// Column 1 of the floor's table row is its order on the map, the same key
					// mov_flor_init uses to read the save back.
					saveIdx = app.flo_start_idx + this.flo_thk_tbl[app.gchr_think_val[idx]][1];
					app.scr_hensu[3737 + saveIdx] = app.gchr_x[idx];
					app.scr_hensu[3738 + saveIdx] = app.gchr_y[idx];
					// Speed goes in the high byte and direction in the low byte, e.g. speed 4 with
					// direction 2 stores 1026; mov_flor_init unpacks it with >> 8 & 255 and & 255.
					app.scr_hensu[3739 + saveIdx] = (short)(app.gchr_spd[idx] << 8 | app.gchr_move_muki[idx]);
					saveCnt++;
				}
			}
		}
		// scr_hensu[3736] is the slot count; a slot whose character number is 0 or less is empty
		// and left untouched.
		count = app.scr_hensu[3736];
		idx = 0;
		while(idx < count) {
			int slot = idx;
			chrNum = app.scr_hensu[3780 + slot];
			if(chrNum > 0) {
				app.scr_hensu[3740 + slot] = app.gchr_x[chrNum];
				app.scr_hensu[3760 + slot] = app.gchr_y[chrNum];
				app.scr_hensu[3800 + slot] = (short)(app.gchr_image_num[chrNum] & 255);
				app.scr_hensu[3820 + slot] = (short)(app.gchr_muki[chrNum] & 255);
			}
			idx++;
		}
	}

	/// <summary>
	/// Mode 0 refreshes every occupied slot from its character's live state. Any other mode
	/// refreshes only the slot holding character num and stops at the first match.
	/// </summary>
	private void chr_lift_save(gameSystem.GameLib app, int map, int pla, int num, int mode) {
		{
			int idx;
			int count = app.scr_hensu[3736];
			idx = 0;
			while(idx < count) {
				int slot = idx;
				int chrNum = app.scr_hensu[3780 + slot];
				if(mode == 0) {
					if(chrNum != 0) {
						app.scr_hensu[3740 + slot] = app.gchr_x[chrNum];
						app.scr_hensu[3760 + slot] = app.gchr_y[chrNum];
						app.scr_hensu[3800 + slot] = (short)(app.gchr_image_num[chrNum] & 255);
						app.scr_hensu[3820 + slot] = (short)(app.gchr_muki[chrNum] & 255);
					}
				} else {
					if(chrNum != 0 && chrNum == num) {
						app.scr_hensu[3740 + slot] = app.gchr_x[chrNum];
						app.scr_hensu[3760 + slot] = app.gchr_y[chrNum];
						app.scr_hensu[3800 + slot] = (short)(app.gchr_image_num[chrNum] & 255);
						app.scr_hensu[3820 + slot] = (short)(app.gchr_muki[chrNum] & 255);
						break;
					}
				}
				idx++;
			}
		}
	}

	/// <summary>
	/// Returns true when the box from (x, y) to (x + sizX, y + sizY) meets no lift slot other than
	/// num's and does not touch the player. Edges are inclusive, so a box at x = 120 with sizX = 59
	/// ends at 179 and just misses a slot at 180.
	/// </summary>
	private bool lift_suc_chk(gameSystem.GameLib app, int num, int x, int y, int sizX, int sizY) {
		int idx;
		int slot;
		int left = x;
		int top = y;
		int right = left + sizX;
		int bottom = top + sizY;
		int count;
		int chrLeft;
		int chrRight;
		int chrTop;
		int chrBottom;
		count = app.scr_hensu[3736];
		idx = 0;
		while(idx < count) {
			slot = idx;
			int chrNum = app.scr_hensu[3780 + slot];
			if(chrNum != 0 && chrNum != num) {
				// Slots are tested at their saved coordinates, not live ones, as a 60-by-60 box.
				chrLeft = app.scr_hensu[3740 + slot];
				chrTop = app.scr_hensu[3760 + slot];
				chrRight = chrLeft + 59;
				chrBottom = chrTop + 59;
				if(left <= chrRight && right >= chrLeft && top <= chrBottom && bottom >= chrTop) {
					return false;
				}
			}
			idx++;
		}
		// The player is tested at its live position with its own size, unless num is the player.
		if(num != app.plyIdx) {
			chrLeft = app.gchr_x[app.plyIdx];
			chrTop = app.gchr_y[app.plyIdx];
			chrRight = chrLeft + (app.gchr_atr_size_x[app.plyIdx] - 1);
			chrBottom = chrTop + (app.gchr_atr_size_y[app.plyIdx] - 1);
			if(left <= chrRight && right >= chrLeft && top <= chrBottom && bottom >= chrTop) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Empties all KEY_DIR_2 fixed-floor slots; -1 marks a free slot.
	/// </summary>
	private void kotei_flo_init(gameSystem.GameLib app) {
		app.kotei_flo_cnt = 0;
		int idx;
		idx = 0;
		while(idx < KEY_DIR_2) {
			app.kotei_flo_num[idx] = -1;
			idx++;
		}
	}

	/// <summary>
	/// Registers character num as a fixed floor in the first free slot, stored in tile units (pixel
	/// value / 60). Nothing changes if num is already listed or no slot is free.
	/// </summary>
	private void kotei_flo_req(gameSystem.GameLib app, int num) {
		int idx;
		int slot = -1;
		idx = 0;
		while(idx < KEY_DIR_2) {
			// The first free slot is remembered, but meeting num itself breaks the scan early,
			// which leaves idx below KEY_DIR_2.
			if(app.kotei_flo_num[idx] == -1 && slot == -1) {
				slot = idx;
			} else {
				if(app.kotei_flo_num[idx] == num) {
					slot = idx;
					break;
				}
			}
			idx++;
		}
		// idx reaching KEY_DIR_2 means no duplicate was found; the recorded free slot is then
		// used.
		if(idx == KEY_DIR_2 && slot != -1) {
			app.kotei_flo_num[slot] = (short)num;
			app.kotei_flo_x[slot] = (short)(app.gchr_x[num] / 60);
			app.kotei_flo_y[slot] = (short)(app.gchr_y[num] / 60);
			app.kotei_flo_sx[slot] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[slot] = (short)(app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt++;
		}
	}

	/// <summary>
	/// Frees the slot holding num; an unknown num changes nothing.
	/// </summary>
	private void kotei_flo_free(gameSystem.GameLib app, int num) {
		int idx;
		int slot = -1;
		for(idx = 0; idx < KEY_DIR_2; idx++) {
			if(app.kotei_flo_num[idx] == num) {
				slot = idx;
				break;
			}
		}
		if(slot != -1) {
			app.kotei_flo_num[slot] = -1;
			app.kotei_flo_cnt--;
			// If the count goes below zero, the whole table is reset so count and slots agree
			// again.
			if(app.kotei_flo_cnt < 0) {
				this.kotei_flo_init(app);
			}
		}
	}

	/// <summary>
	/// Returns 1 when tile (mx, my) lies in any registered fixed floor, else 0.
	/// </summary>
	private int kotei_flo_chk(gameSystem.GameLib app, int mx, int my) {
		int idx;
		int found;
		int result = 0;
		// The scan stops once kotei_flo_cnt occupied slots have been checked without a hit, so
		// free slots after the last entry are not read.
		for(idx = 0, found = 0; found < app.kotei_flo_cnt && idx < KEY_DIR_2; idx++) {
			if(app.kotei_flo_num[idx] != -1) {
				// Ranges are half-open: a floor at tile 3 with width 2 covers mx 3 and 4.
				if(mx >= app.kotei_flo_x[idx] && mx < app.kotei_flo_x[idx] + app.kotei_flo_sx[idx] && my >= app.kotei_flo_y[idx] && my < app.kotei_flo_y[idx] + app.kotei_flo_sy[idx]) {
					result = 1;
					break;
				}
				found++;
			}
		}
		return result;
	}

	/// <summary>
	/// Looks up the table row for the current map whose column 1 equals the number of floors
	/// registered so far. Only then does it set the floor's think state, speed, direction and
	/// target, restoring a saved position when one exists. Without a matching row the character
	/// becomes a fixed floor.
	/// </summary>
	private void mov_flor_init(gameSystem.GameLib app, int num) {
		int tblIdx;
		int dir;
		int endPos;
		int saveIdx;
		int savedSpd;
		int mapNo;
		int freeMoveFlg = 0;
		// E.g. scr_hensu[299] = 5 and scr_hensu[300] = 2 give (5 << 2) | 2 = 22.
		mapNo = (app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300];
		// The table ends at a row whose column 0 is -1.
		for(tblIdx = 0; this.flo_thk_tbl[tblIdx][0] != -1; tblIdx++) {
			if(this.flo_thk_tbl[tblIdx][0] == mapNo && this.flo_thk_tbl[tblIdx][1] == app.flo_idx_max) {
				freeMoveFlg = 1;
				app.gchr_think_val[num] = (short)tblIdx;
				app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[tblIdx][5];
				// Column 6 holds half the speed; the floor starts at that base speed.
				app.gchr_bas_spd[num] = (short)(this.flo_thk_tbl[tblIdx][6] * 2);
				app.gchr_flg[num] |= 128;
				app.gchr_spd[num] = app.gchr_bas_spd[num];
				// Column 7 names a script flag, or 999 for none; while that flag is clear the
				// floor stands still until mov_flor_flg_chk starts it.
				if(this.flo_thk_tbl[tblIdx][7] != 999 && app.scr_flg[(int)this.flo_thk_tbl[tblIdx][7]] == 0) {
					app.gchr_spd[num] = 0;
				}
				// Bit 0 of column 2 picks the axis: directions 0 and 2 move along x, 3 and 1 along
				// y. Start tile (column 3) at or below end tile (column 4) picks 0 or 3, the
				// increasing direction.
				if((this.flo_thk_tbl[tblIdx][2] & 1) == 0) {
					dir = this.flo_thk_tbl[tblIdx][3] <= this.flo_thk_tbl[tblIdx][4] ? 0 : 2;
				} else {
					dir = this.flo_thk_tbl[tblIdx][3] <= this.flo_thk_tbl[tblIdx][4] ? 3 : 1;
				}
				app.gchr_move_muki[num] = (sbyte)dir;
				endPos = this.flo_thk_tbl[tblIdx][4] * 60;
				saveIdx = app.flo_start_idx + app.flo_idx_max;
				savedSpd = app.scr_hensu[3739 + saveIdx] >> 8 & 255;
				// With no saved x (-1) or a saved speed of zero, the spawn position is written as
				// the save, and the floor heads for the end tile.
				if(app.scr_hensu[3737 + saveIdx] == -1 || savedSpd <= 0) {
					app.scr_hensu[3737 + saveIdx] = app.gchr_object_x[num];
					app.scr_hensu[3738 + saveIdx] = app.gchr_object_y[num];
				} else {
					// Otherwise position and direction come from the save, and the pause count is
					// cleared.
					app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3737 + saveIdx];
					app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3738 + saveIdx];
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739 + saveIdx] & 255);
					app.gchr_think_cnt[num] = 0;
					// A saved direction against the default one means the floor was heading back,
					// so the target becomes the start tile.
					if(dir != app.gchr_move_muki[num]) {
						endPos = this.flo_thk_tbl[tblIdx][3] * 60;
					}
				}
				// Column 2 equal to 0 stores the target in gchr_bef_x, any other value in
				// gchr_bef_y.
				if(this.flo_thk_tbl[tblIdx][2] == 0) {
					app.gchr_bef_x[num] = (short)endPos;
				} else {
					app.gchr_bef_y[num] = (short)endPos;
				}
				// Counting registered floors makes the next floor on this map match the next
				// column 1 value.
				app.flo_idx_max++;
				break;
			}
		}
		if(freeMoveFlg == 0) {
			this.kotei_flo_req(app, num);
		}
	}

	/// <summary>
	/// Returns 1 on the call where a halted floor's flag is found set, restoring its base speed;
	/// otherwise 0 with nothing changed.
	/// </summary>
	private int mov_flor_flg_chk(gameSystem.GameLib app, int num) {
		int result = 0;
		int tblIdx = app.gchr_think_val[num];
		if(this.flo_thk_tbl[tblIdx][7] != 999 && app.gchr_spd[num] == 0 && app.scr_flg[(int)this.flo_thk_tbl[tblIdx][7]] != 0) {
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Finds characters standing on floor num. With mode non-zero it only reports whether one
	/// exists. With mode 0 it moves each one by the floor's direction and speed and keeps the
	/// acting character placed on top of character 0.
	/// </summary>
	private int mov_flor_hit_chk(gameSystem.GameLib app, int num, int x, int y, int mode) {
		int idx;
		int right;
		int bottom;
		int chkX;
		int chkY;
		int posY;
		sbyte dir = app.gchr_move_muki[num];
		right = app.gchr_x[num] + 59;
		bottom = app.gchr_y[num] + 59;
		// Skipped: the floor itself, the acting character, other floors, the sub character unless
		// bit 2 of scr_hensu[4000] is set, and character 0 while ply_efe_num is 1 and ply_efe_cnt
		// is positive.
		for(idx = app.eveChrCnt - 1; idx >= 0; idx--) {
			if(idx == num || idx == app.ply_act_num || app.gchr_move_type[idx] == 5 || (idx == app.ply_sub_num && (app.scr_hensu[4000] & 2) == 0 || (idx == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0))) {
				continue;
			}
			if(gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0) {
				// The probe point sits near the character's bottom edge; it must lie in the
				// floor's 60-by-60 box.
				chkX = app.gchr_x[idx] + KEY_DIR_16;
				chkY = app.gchr_y[idx] + (60 - 60 / cel_move_cnt);
				if(chkX >= app.gchr_x[num] && chkX <= right && chkY >= app.gchr_y[num] && chkY <= bottom) {
					if(mode != 0) {
						return 1;
					}
					app.now_mov_flg = 4;
					// Flag 128 is set only for the duration of the carry move and cleared right
					// after.
					app.gchr_flg[idx] |= 128;
					if(app.plyIdx == idx) {
						app.flo_ply_sub_flg = 2;
					}
					gctrl_gchr_move(app, idx, dir, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
					app.gchr_flg[idx] &= ~128;
					if(idx == 0 && this.ply_status_chk(app, 0)) {
						// The acting character is placed so its bottom edge sits 8 pixels below
						// character 0's top edge.
						posY = app.gchr_y[idx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
						app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[idx];
						app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)posY;
						if(app.ply_act_num < 2) {
							// Characters 0 and 1 also keep a 16.16 fixed-point position, which
							// must be resynced after a direct move.
							app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
							app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						}
					}
					if(idx == app.ply_sub_num) {
						app.ply_sub_mov_flg = 1;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Once the floor reaches or passes its target, snaps it onto the target, reloads the pause
	/// count, swaps the target to the other end tile and reverses direction.
	/// </summary>
	private void mov_flor_think(gameSystem.GameLib app, int num, int x, int y) {
		int pos;
		int tblIdx = app.gchr_think_val[num];
		int dir = app.gchr_move_muki[num];
		if(this.flo_thk_tbl[tblIdx][2] == 0) {
			pos = app.gchr_bef_x[num];
			// Direction 2 or 1 moves toward smaller values and arrives at x or y <= target;
			// direction 0 or 3 arrives at x or y >= target.
			if((dir == 2 && x <= pos || (dir == 0 && x >= pos))) {
				app.gchr_x[num] = app.gchr_object_x[num] = (short)pos;
				pos /= 60;
				// With start tile 2 and end tile 5, arriving at 300 gives tile 5, so the new
				// target is tile 2 (120).
				pos = (pos == this.flo_thk_tbl[tblIdx][3]) ? this.flo_thk_tbl[tblIdx][4] : this.flo_thk_tbl[tblIdx][3];
				app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[tblIdx][5];
				app.gchr_bef_x[num] = (short)(pos * 60);
				// Adding 2 modulo 4 reverses: 0 becomes 2, 3 becomes 1.
				app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
			}
		} else {
			pos = app.gchr_bef_y[num];
			if((dir == 1 && y <= pos || (dir == 3 && y >= pos))) {
				app.gchr_y[num] = app.gchr_object_y[num] = (short)pos;
				pos /= 60;
				pos = (pos == this.flo_thk_tbl[tblIdx][3]) ? this.flo_thk_tbl[tblIdx][4] : this.flo_thk_tbl[tblIdx][3];
				app.gchr_think_cnt[num] = (sbyte)this.flo_thk_tbl[tblIdx][5];
				app.gchr_bef_y[num] = (short)(pos * 60);
				app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
			}
		}
	}

	/// <summary>
	/// Mode 0 reports whether the centres of num and idx lie within KEY_DIR_2 of each other, as
	/// measured by sub_dis_get. Any other mode reports whether a live, unflagged idx overlaps num's
	/// box, edges inclusive.
	/// </summary>
	private int chr_succes_chk(gameSystem.GameLib app, int num, int idx, int mod) {
		int dist;
		int x1;
		int y1;
		int x2;
		int y2;
		if(mod == 0) {
			// A size of 0 or less counts as 60. Otherwise size - 1 is used, so a 60-wide character
			// has its centre at x + 29.
			int sizeX = (app.gchr_atr_size_x[num] <= 0) ? 60 : (app.gchr_atr_size_x[num] - 1);
			int sizeY = (app.gchr_atr_size_y[num] <= 0) ? 60 : (app.gchr_atr_size_y[num] - 1);
			x1 = app.gchr_x[num] + sizeX / 2;
			y1 = app.gchr_y[num] + sizeY / 2;
			sizeX = (app.gchr_atr_size_x[idx] <= 0) ? 60 : (app.gchr_atr_size_x[idx] - 1);
			sizeY = (app.gchr_atr_size_y[idx] <= 0) ? 60 : (app.gchr_atr_size_y[idx] - 1);
			x2 = app.gchr_x[idx] + sizeX / 2;
			y2 = app.gchr_y[idx] + sizeY / 2;
			dist = sub_dis_get(app, x1, y1, x2, y2);
			if(dist <= KEY_DIR_2) {
				return 1;
			}
		} else {
			// Here sizes are used as given, with no fallback for zero.
			x1 = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
			y1 = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);
			if(gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0) {
				x2 = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
				y2 = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
				if(app.gchr_x[num] <= x2 && x1 >= app.gchr_x[idx] && (app.gchr_y[num] <= y2 && y1 >= app.gchr_y[idx])) {
					return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Sums the weight of characters standing in the region x 432..576, y 288..432. It moves each
	/// platform one pixel per call toward its weighted target. The event finishes once the
	/// platforms level out under a steady total of KEY_DIR_4.
	/// </summary>
	private void eve_sikake_ctrl(gameSystem.GameLib app) {
		int idx;
		int ofs;
		int chrNum = 0;
		int weight = 0;
		for(idx = app.eveChrCnt - 1; idx >= 0; idx--) {
			// Only characters with a non-zero type and a weight class (weight % 10) above 0 count,
			// and never the acting character.
			if(app.gchr_char_type[idx] != 0 && app.gchr_weight[idx] % 10 > 0) {
				if(idx != app.ply_act_num) {
					int right;
					int bottom;
					int overX;
					int overY;
					overX = overY = 0;
					right = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
					bottom = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);
					// Overlap is measured from whichever edge lies strictly inside the region,
					// e.g. x = 400 with width 60 gives right edge 459 and overlap 27; both
					// overlaps must reach KEY_DIR_18.
					if(right > 432 && right < 576) {
						overX = right - 432;
					} else if(app.gchr_x[idx] > 432 && app.gchr_x[idx] < 576) {
						overX = 576 - app.gchr_x[idx];
					}
					if(bottom > 288 && bottom < 432) {
						overY = bottom - 288;
					} else if(app.gchr_y[idx] > 288 && app.gchr_y[idx] < 432) {
						overY = 432 - app.gchr_y[idx];
					}
					if(overX >= KEY_DIR_18 && overY >= KEY_DIR_18) {
						weight += this.sikake_wit[app.gchr_weight[idx] % 10];
					}
				}
			}
		}
		for(idx = 0; idx < app.sikake_idx_max; idx++) {
			chrNum = app.sikake_num[idx];
			if(weight > 0) {
				ofs = weight;
				// Slot 1 moves opposite to slot 0, so the pair acts as a balance.
				if(idx == 1) {
					ofs *= -1;
				}
				app.sikake_chk_y[idx] = (short)(this.sikake_pos[idx] + ofs);
			} else {
				app.sikake_chk_y[idx] = this.sikake_pos[idx];
			}
			if(app.gchr_y[chrNum] != app.sikake_chk_y[idx]) {
				// gchr_y takes gchr_object_y's value from before the one-pixel step.
				if(app.gchr_y[chrNum] < app.sikake_chk_y[idx]) {
					app.gchr_y[chrNum] = app.gchr_object_y[chrNum]++;
				} else {
					app.gchr_y[chrNum] = app.gchr_object_y[chrNum]--;
				}
			}
		}
		// Nothing more happens once flag 1657 has latched, when there are no platforms, or while
		// flag 1650 is clear.
		if(app.scr_flg[1657] != 0 || app.sikake_idx_max == 0 || app.scr_flg[1650] == 0) {
			return;
		}
		app.omori_wit = weight;
		// The check uses the last slot's character; the total must also equal the previous call's,
		// so the weight has held for two calls.
		if(app.scr_flg[1657] == 0 && app.gchr_y[chrNum] == (this.sikake_pos[0] + this.sikake_pos[1]) / 2 && app.omori_wit_old == app.omori_wit && app.omori_wit == KEY_DIR_4) {
			if(this.ply_status_chk(app, 2)) {
				ply_act_end(app, app.ply_act_num);
			}
			app.scr_hensu[0] = 3;
			app.scr_flg[1657] = 1;
			return;
		}
		// Saved for the next call's steadiness check.
		app.omori_wit_old = app.omori_wit;
	}

	/// <summary>
	/// Records picked characters in pairs. A pick that starts a pair or matches the previous pick's
	/// image is kept and its character frozen (move type 1). A mismatch restores every recorded
	/// character and clears the progress.
	/// </summary>
	private void eve_sinkei_ctrl(gameSystem.GameLib app, int num, int img, sbyte thk) {
		// An even count starts a new pair, so index mst_eve_cnt - 1 is never read when the count
		// is 0.
		if(app.mst_eve_cnt % 2 == 0 || img == app.mst_eve_pat[app.mst_eve_cnt - 1]) {
			app.mst_eve_num[(int)app.mst_eve_cnt] = num;
			app.mst_eve_thk[(int)app.mst_eve_cnt] = thk;
			app.mst_eve_pat[(int)app.mst_eve_cnt] = img;
			app.gchr_move_type[num] = 1;
			app.gchr_think_val[num] = 0;
			// An odd count before the increment means this pick completed a pair; the fourth
			// completed pair sets scr_hensu[4002] to 4 and scr_hensu[0] to 3.
			if(app.mst_eve_cnt % 2 != 0) {
				snd_req_sub(app, KEY_DIR_10, 1);
				app.mst_eve_suc++;
				if(app.mst_eve_suc >= 4) {
					app.scr_hensu[4002] = 4;
					app.scr_hensu[0] = 3;
				}
			}
			app.mst_eve_cnt++;
		} else {
			// The mismatching pick itself is not recorded; earlier picks get their think value and
			// the move type from mst_think_tbl back.
			app.scr_hensu[4002] = 2;
			int idx = app.mst_eve_cnt - 1;
			for(; idx >= 0; idx--) {
				app.gchr_think_val[app.mst_eve_num[idx]] = app.mst_eve_thk[idx];
				app.gchr_move_type[app.mst_eve_num[idx]] = this.mst_think_tbl[(int)app.mst_eve_thk[idx]][0];
				app.mst_mov_typ[app.mst_eve_num[idx]] = 0;
			}
			app.mst_eve_cnt = app.mst_eve_suc = 0;
			idx = 0;
			while(idx < KEY_DIR_6) {
				app.mst_eve_pat[idx] = 0;
				idx++;
			}
		}
	}

	/// <summary>
	/// Maps flg to a bit of scr_hensu[4000]: 0 to KEY_DIR_SC_UP, 1 to 4, 2 to 8, 3 to 2, 4 to 128.
	/// Any other flg returns false.
	/// </summary>
	private bool ply_status_chk(gameSystem.GameLib app, int flg) {
		if(flg == 0) {
			if((app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0) {
				return true;
			}
		} else {
			if(flg == 1) {
				if((app.scr_hensu[4000] & 4) != 0) {
					return true;
				}
			} else {
				if(flg == 2) {
					if((app.scr_hensu[4000] & 8) != 0) {
						return true;
					}
				} else {
					if(flg == 3) {
						if((app.scr_hensu[4000] & 2) != 0) {
							return true;
						}
					} else {
						if(flg == 4) {
							if((app.scr_hensu[4000] & 128) != 0) {
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when tile (x, y) lies outside the map, or outside the view area the character
	/// belongs to when gctrl_v2_chr_view_idx_area_get finds one; the maxima are exclusive.
	/// </summary>
	private bool map_over_chk(gameSystem.GameLib app, int num, int x, int y) {
		int area;
		int minX;
		int minY;
		int maxX;
		minX = (minY = 0);
		maxX = app.map_size_x;
		int maxY = app.map_size_y;
		area = gctrl_v2_chr_view_idx_area_get(app, num);
		if(area >= 0) {
			minX = app.v2_scr_min_x[area] / 60;
			minY = app.v2_scr_min_y[area] / 60;
			maxX = app.v2_scr_max_x[area] / 60;
			maxY = app.v2_scr_max_y[area] / 60;
		}
		if(x < minX || x >= maxX || y < minY || y >= maxY) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when the character's centre lies within the warp's half-size on both axes. The
	/// sub_dis_get distance between the two centres must also be below the distance to the point
	/// (character half-size + warp half-size).
	/// </summary>
	private bool worp_area_in_chk(gameSystem.GameLib app, int num, int i) {
		bool result = false;
		int chrX;
		int chrY;
		int hitX;
		int hitY;
		hitX = (hitY = 0);
		int centerX = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		int centerY = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		chrX = centerX;
		chrY = centerY;
		int diffX;
		int diffY;
		int worpCX;
		int worpCY;
		int halfW = app.worp_atr_size_x[i] / 2;
		int halfH = app.worp_atr_size_y[i] / 2;
		worpCX = app.worp_x[i] + halfW;
		worpCY = app.worp_y[i] + halfH;
		diffX = centerX - worpCX;
		if(diffX < 0) {
			diffX *= -1;
		}
		diffY = centerY - worpCY;
		if(diffY < 0) {
			diffY *= -1;
		}
		// E.g. a 60-by-60 character centred at (150, 150) and a 60-by-60 warp centred at (160,
		// 170) differ by 10 and 20, both under 30, so the distance test follows with a limit
		// measured to (60, 60).
		if(diffX < halfW && diffY < halfH) {
			int limX = app.gchr_atr_size_x[num] / 2 + halfW;
			int limY = app.gchr_atr_size_y[num] / 2 + halfH;
			int limDist = sub_dis_get(app, 0, 0, limX, limY);
			int dist = sub_dis_get(app, centerX, centerY, worpCX, worpCY);
			if(dist >= 0 && dist < limDist) {
				hitX = 1;
				hitY = 1;
			}
		}
		if(hitX == 1 && hitY == 1) {
			result = true;
		} else {
			if(hitX != 0 && chrY == app.worp_y[i] - KEY_DIR_16) {
				int mapX;
				int mapY;
				int atr;
				int atrStart = app.atrWlk[9];
				int atrCnt = app.atrWlkCnt[9];
				if(atrCnt > 0) {
					mapX = chrX / 60;
					mapY = (chrY + 59) / 60;
					atr = map_hit_get(app, num, mapX, mapY, 0);
					if(atr >= atrStart && atr < atrStart + atrCnt) {
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Looks for an active warp at point (x, y), highest index first. Character type 1 gets the
	/// warp index back. For others it fills worp_chr_idx with the destination setup unless mode is
	/// 4, and returns worp_chr_idx, or -1 on no hit or when blocked.
	/// </summary>
	private int gctrl_worp_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mode) {
		// Characters other than the player and type 1 set worp_chr_idx's flags to KEY_DIR_3 and
		// never warp.
		if(num != app.plyIdx && app.gchr_char_type[num] != 1) {
			app.gchr_flg[app.worp_chr_idx] = KEY_DIR_3;
			return -1;
		}
		for(int worpIdx = app.worp_chr_cnt - 1; worpIdx >= 0; worpIdx--) {
			if(app.worp_flg[worpIdx] != 0) {
				// The warp box is widened by KEY_DIR_1 on each side. Such a hit counts when the
				// warp has 3 parameters, bit 8 of scr_hensu[4000] is clear or the character is
				// type 1. Mode 1 also accepts worp_hani_chk.
				if((x >= app.worp_x[worpIdx] - KEY_DIR_1 && x < app.worp_x[worpIdx] + app.worp_atr_size_x[worpIdx] + KEY_DIR_1 && y >= app.worp_y[worpIdx] - KEY_DIR_1 && y < app.worp_y[worpIdx] + app.worp_atr_size_y[worpIdx] + KEY_DIR_1 && (app.worp_para_cnt[worpIdx] == 3 || (app.scr_hensu[4000] & 8) == 0 || app.gchr_char_type[num] == 1)) || mode == 1 && worp_hani_chk(app, x, y, worpIdx)) {
					if(app.gchr_char_type[num] == 1) {
						return worpIdx;
					}
					// The first candidate decides: failing the centre test returns -1 without
					// trying lower warps.
					if(!this.worp_area_in_chk(app, num, worpIdx)) {
						return -1;
					}
					int work;
					int chrIdx;
					// With flag KEY_DIR_23 set and scr_hensu[3871] positive, a live character of
					// gchr_spc 2 covering the point can block the player.
					if(num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 && app.scr_hensu[3871] > 0) {
						for(int idx = app.eveChrCnt - 1; idx >= 2; idx--) {
							if(app.gchr_spc[idx] == 2 && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_18) == 0 && (x >= app.gchr_x[idx] && x < app.gchr_x[idx] + app.gchr_atr_size_x[idx] && y >= app.gchr_y[idx] && y < app.gchr_y[idx] + app.gchr_atr_size_y[idx])) {
								int block = 0;
								// Blocking depends on that character's facing (0..3) and the
								// player's move direction, diagonals 4..7 included; e.g. facing 0
								// blocks moves 2, 5 and 6.
								switch(app.gchr_muki[idx] & 3) {
								case 0:
									if(app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6) {
										block = 1;
									}
									break;
								case 1:
									if(app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7) {
										block = 1;
									}
									break;
								case 2:
									if(app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7) {
										block = 1;
									}
									break;
								case 3:
									if(app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4) {
										block = 1;
									}
									break;
								}
								if(block != 0) {
									return -1;
								}
								// Only the first covering character found is checked.
								break;
							}
						}
					}
					chrIdx = app.worp_chr_idx;
					app.worp_on_flg = 1;
					app.worp_hit_idx = worpIdx;
					// Mode 4 records the hit in worp_on_flg and worp_hit_idx but leaves the
					// destination untouched.
					if(mode != 4) {
						app.gchr_flg[chrIdx] = 1;
						app.gchr_make_x[chrIdx] = app.gchr_old_x[chrIdx] = app.gchr_object_x[chrIdx] = app.gchr_x[chrIdx] = app.worp_x[worpIdx];
						app.gchr_make_y[chrIdx] = app.gchr_old_y[chrIdx] = app.gchr_object_y[chrIdx] = app.gchr_y[chrIdx] = app.worp_y[worpIdx];
						app.gchr_muki[chrIdx] = app.worp_muki[worpIdx];
						// Warp facings above 3 are folded into 0..3 for the character and for
						// makParDat[2].
						if(app.gchr_muki[chrIdx] > 3) {
							app.gchr_muki[chrIdx] -= 4;
						}
						if(chrIdx < 2) {
							app.ply_fmov_x[chrIdx] = app.gchr_x[chrIdx] * 65536;
							app.ply_fmov_y[chrIdx] = app.gchr_y[chrIdx] * 65536;
							app.ply_fmov_muki[chrIdx] = app.gchr_muki[chrIdx];
						}
						work = 0;
						for(; work < 4; work++) {
							app.gchr_height[chrIdx][work] = app.worp_height[worpIdx];
						}
						app.makParCnt = app.worp_para_cnt[worpIdx];
						work = 0;
						while(work < app.makParCnt) {
							app.makParDat[work] = app.worp_para[worpIdx][work];
							work++;
						}
						if(app.worp_para[worpIdx][2] > 3) {
							app.makParDat[2] -= 4;
						}
						// Flag bits are tested in order 2, 4, 8 and only the first set one
						// applies. Bit 2 keeps the player's x tile, bit 4 the y tile, and bit 8
						// offsets the destination along its direction by muki_pos_get.
						if((app.worp_flg[worpIdx] & 2) != 0) {
							app.makParDat[0] = app.gchr_object_x[num] / 60;
						} else {
							if((app.worp_flg[worpIdx] & 4) != 0) {
								app.makParDat[1] = app.gchr_object_y[num] / 60;
							} else {
								if((app.worp_flg[worpIdx] & 8) != 0) {
									work = 60;
									// The offset is 60, or half of (target size + 60) along the
									// direction's axis when the target is wider; a target 180 wide
									// facing 0 gives 120.
									if((app.makParDat[2] == 2 || app.makParDat[2] == 0) && app.worp_target_atr_size_x[worpIdx] > 60) {
										work = (app.worp_target_atr_size_x[worpIdx] + 60) / 2;
									} else if((app.makParDat[2] == 1 || app.makParDat[2] == 3) && app.worp_target_atr_size_y[worpIdx] > 60) {
										work = (app.worp_target_atr_size_y[worpIdx] + 60) / 2;
									}
									app.makParDat[0] = muki_pos_get(app, 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], work);
									app.makParDat[1] = muki_pos_get(app, 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], work);
								}
							}
						}
						app.gchr_atr_size_x[chrIdx] = app.worp_atr_size_x[worpIdx];
						app.gchr_atr_size_y[chrIdx] = app.worp_atr_size_y[worpIdx];
						app.worpPosAddX = app.worp_x_ofs[worpIdx];
						app.worpPosAddY = app.worp_y_ofs[worpIdx];
						// Map name and bit number are copied only when positive; the name is
						// stored minus one.
						if(app.worp_map_name[worpIdx] > 0) {
							app.worp_name_bk = (sbyte)(app.worp_map_name[worpIdx] - 1);
						}
						if(app.worp_bit_num[worpIdx] > 0) {
							app.worp_bit_bk = app.worp_bit_num[worpIdx];
						}
					}
					return chrIdx;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 for a warp found by gctrl_worp_idx_search when its facing is above 3, no move key
	/// is held, and its index differs from ply_next_talk_id minus 1000. Otherwise it returns -1,
	/// and always -1 while now_worp_hit is non-zero.
	/// </summary>
	private int gctrl_ex_worp_hit_chk(gameSystem.GameLib app, int num, short x, short y) {
		int worpIdx;
		int result = -1;
		if(app.now_worp_hit != 0) {
			return -1;
		}
		int found = this.gctrl_worp_idx_search(app, num, x, y);
		worpIdx = found;
		if(found >= 0 && app.worp_muki[worpIdx] > 3 && (app.joy & DEF_KEY_MOVE) == 0L && app.ply_next_talk_id - 1000 != worpIdx) {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns the highest-index active warp whose box meets the character's box placed at (x, y);
	/// touching the warp's near edge counts.
	/// </summary>
	private int gctrl_worp_idx_search(gameSystem.GameLib app, int num, short x, short y) {
		for(int idx = app.worp_chr_cnt - 1; idx >= 0; idx--) {
			if(app.worp_flg[idx] != 0 && x + app.gchr_atr_size_x[num] >= app.worp_x[idx] && x < app.worp_x[idx] + app.worp_atr_size_x[idx] && y + app.gchr_atr_size_y[num] >= app.worp_y[idx] && y < app.worp_y[idx] + app.worp_atr_size_y[idx]) {
				return idx;
			}
		}
		return -1;
	}

	/// <summary>
	/// Same overlap test as gctrl_worp_idx_search, with a fixed 60-by-60 box in place of a
	/// character's size.
	/// </summary>
	public int map_worp_chk(gameSystem.GameLib app, short x, short y) {
		for(int idx = app.worp_chr_cnt - 1; idx >= 0; idx--) {
			if(app.worp_flg[idx] != 0 && x + 60 >= app.worp_x[idx] && x < app.worp_x[idx] + app.worp_atr_size_x[idx] && y + 60 >= app.worp_y[idx] && y < app.worp_y[idx] + app.worp_atr_size_y[idx]) {
				return idx;
			}
		}
		return -1;
	}

	/// <summary>
	/// Always passes 0 as the last argument to gctrl_chr_idx_search_sub.
	/// </summary>
	private int gctrl_chr_idx_search(gameSystem.GameLib app, int num, short x, short y, int mode) {
		return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
	}
}
