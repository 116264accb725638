/*
 * Probes character movement, talking and jumping against a map of 60-pixel tiles, its attribute
 * values, per-tile levels and other characters. mov_hit_chk tests the corners of a body's leading
 * edge at a candidate position, hands partial-tile attributes to hedge_hit_chk, L_hit_chk or
 * blk_hit_chk, and may write the accepted corner levels back into gchr_height. talk_chk_sub probes
 * the same corners and picks the nearest character or floor, stair or other tile in reach, and
 * talk_chk stores the event position it leaves. map_floor_chk counts stair corners.
 * ply_jump_chk_sub scans ahead of the player for a lower landing and, like chr_throw_chk, writes
 * its target into ply_act_mov_pos.
 */
using UnityEngine;
public partial class gameSystem
{
	/// <summary>
	/// Corner codes probed per direction: 0 is the body's top-left, 1 adds the width, 2 adds the
	/// height, 3 adds both. The codes also index gchr_height, so each corner keeps its own level.
	/// Directions: 0 right, 1 up, 2 left, 3 down, 4 up-right, 5 up-left, 6 down-left, 7
	/// down-right (gameSystem_mov_flor_sikake_worp.cs blocks 2, 5, 6 against a warp facing right). A straight move probes the
	/// two corners of its leading edge, a diagonal the three around its leading corner, that one
	/// first.
	/// </summary>
	private sbyte[][] move_point_tbl = {
		new sbyte[] { 1, 3 }, new sbyte[] { 0, 1 }, new sbyte[] { 0, 2 }, new sbyte[] { 2, 3 },
		new sbyte[] { 1, 0, 3 }, new sbyte[] { 0, 1, 2 }, new sbyte[] { 2, 0, 3 }, new sbyte[] { 3, 1, 2 },
	};
	/// <summary>
	/// Per-direction x and y offsets that ply_jump_chk_sub adds to the player's object position
	/// when it scans ahead from the second corner.
	/// </summary>
	private short[][] jmp_chk_hosei_tbl;
	/// <summary>
	/// Indexed by two corner codes; the value (0 to 3) picks which edge talk_chk_sub snaps
	/// chr_eve_pos_x or chr_eve_pos_y to on the tile grid.
	/// </summary>
	private short[][] chr_ver_chk_tbl;
	/// <summary>
	/// Returns the blocking attribute of the first failing corner, a value carrying the 8192 bit
	/// when stopped by a special case, 63 for free corners on different levels, or the last
	/// corner's attribute when every corner passes; bit 16384 is always cleared. With mod 0 a free
	/// move also stores the corner levels.
	/// </summary>
	private int mov_hit_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mod)
	{
		// Move type 5 never collides.
		if (app.gchr_move_type[num] == 5)
		{
			return 0;
		}
		// Straight moves probe two corners; diagonals (vec 4 to 7) probe three.
		int pointCount = 2;
		if (vec >= 4)
		{
			pointCount = 3;
		}
		// Size minus one puts the far corner on the body's last pixel: a 40-wide body at x 100
		// probes x 139, tile 2, not 140.
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		int[] hits = new int[3];
		int[] heights = new int[3];
		int hit = 0;
		int ignoreHeight = 0;
		// Move type 11 ignores level differences between corner and tile.
		if (app.gchr_move_type[num] == 11)
		{
			ignoreHeight = 1;
		}
		for (int point = 0; point < pointCount; point++)
		{
			int posX = (int)x;
			int posY = (int)y;
			// The same corner at the current object position; when climbing, the tile under it is
			// the one tested.
			int objX = (int)app.gchr_object_x[num];
			int objY = (int)app.gchr_object_y[num];
			switch (this.move_point_tbl[(int)vec][point])
			{
			case 1:
				posX += sizeX;
				objX += sizeX;
				break;
			case 2:
				posY += sizeY;
				objY += sizeY;
				break;
			case 3:
				posX += sizeX;
				posY += sizeY;
				objX += sizeX;
				objY += sizeY;
				break;
			}
			int mapX = posX / 60;
			int mapY = posY / 60;
			// Negative or off-map positions count as fully blocked (atrWlk[1]).
			if (posX < 0 || posY < 0 || map_over_chk(app, num, mapX, mapY))
			{
				hit = (int)app.atrWlk[1];
				break;
			}
			// map_hit_get also sets map_hit_base, read on the next line, so the order matters.
			hit = hits[point] = map_hit_get(app, num, mapX, mapY, 0);
			int baseHit = app.map_hit_base;
			// The low four bits of map_dat_height are the tile's level.
			int heightDiff = (int)app.map_dat_height[mapX][mapY] & 15;
			heights[point] = (int)app.gchr_height[num][(int)this.move_point_tbl[(int)vec][point]];
			// A level change passes only if it is one step and toti_kaidan_chk accepts the tile:
			// going down tests the target tile; going up (negative difference) tests the tile
			// under the current position. Corner level 2 into a level 1 tile gives 1; level 1 into
			// level 3 gives 2 and blocks.
			if (heights[point] != heightDiff && ignoreHeight == 0)
			{
				heightDiff = heights[point] - heightDiff;
				if (heightDiff < 0)
				{
					hits[point] = map_hit_get(app, num, objX / 60, objY / 60, 0);
					baseHit = app.map_hit_base;
					heightDiff *= -1;
				}
				if (heightDiff != 1 || !toti_kaidan_chk(app, hits[point]))
				{
					hit = (int)app.atrWlk[1];
					baseHit = hit;
				}
				else
				{
					// The accepted step gives this corner the new tile's level, committed after
					// the loop.
					heights[point] = (int)app.map_dat_height[mapX][mapY] & 15;
				}
			}
			// Character type 4 stops with the 8192 bit on any attribute or base value below
			// atrWlk[23].
			if (app.gchr_char_type[num] == 4 && (hit < (int)app.atrWlk[23] || baseHit < (int)app.atrWlk[23]))
			{
				hit |= 8192;
				break;
			}
			// Values above atrWlk[22] may be partial-tile shapes. The hedge range tops out at
			// atrWlk[11], or, if that is zero, at the first non-zero of atrWlk[10] and atrWlk[9].
			if (hit > (int)app.atrWlk[22])
			{
				int hedgeMax = (int)app.atrWlk[11];
				if (hedgeMax == 0)
				{
					for (int idx = 10; hedgeMax == 0 && idx > 8; idx--)
					{
						hedgeMax = (int)app.atrWlk[idx];
					}
				}
				// Ranges are tried in order hedge, L, block. A sub-check returning -1 means the
				// body misses the solid part, so hit is cut down to its 8192 bit and the corner
				// counts as free.
				if (hit <= hedgeMax && app.atrCnt_hedge_hit > 0)
				{
					if (this.hedge_hit_chk(app, hit, (int)this.move_point_tbl[(int)vec][point], objX, objY, posX, posY, mapX, mapY) < 0)
					{
						hit &= 8192;
					}
				}
				else if (hit <= (int)app.atrWlk[15] && app.atrCnt_L_hit > 0)
				{
					if (this.L_hit_chk(app, hit, (int)this.move_point_tbl[(int)vec][point], objX, objY, posX, posY, mapX, mapY) < 0)
					{
						hit &= 8192;
					}
				}
				else if (hit <= (int)app.atrWlk[19] && app.atrCnt_blk_hit > 0 && this.blk_hit_chk(app, hit, (int)this.move_point_tbl[(int)vec][point], (int)x, (int)y, sizeX, sizeY, mapX, mapY) < 0)
				{
					hit &= 8192;
				}
			}
			// Any block or flag ends probing. For character type 0 moving straight and blocked at
			// its first corner, the second corner is also tested for characters (setting
			// ply_hit_mst and returning exactly 8192) and then with gctrl_ex_worp_hit_chk.
			if (hit >= (int)app.atrWlk[1] || (hit & 8192) != 0)
			{
				if (app.gchr_char_type[num] == 0 && (hit & 8192) == 0 && point == 0 && (int)vec <= 3)
				{
					posX = (int)x;
					posY = (int)y;
					switch (this.move_point_tbl[(int)vec][1])
					{
					case 1:
						posX += sizeX;
						break;
					case 2:
						posY += sizeY;
						break;
					case 3:
						posX += sizeX;
						posY += sizeY;
						break;
					}
					if (chr_hit_chk(app, num, (short)posX, (short)posY, 0) > 0)
					{
						app.ply_hit_mst = 1;
						hit = 8192;
					}
					else if (gctrl_ex_worp_hit_chk(app, num, (short)posX, (short)posY) == 0)
					{
						hit |= 8192;
					}
				}
				break;
			}
			// Character type 1 (except move type 9) treats attributes from atrWlk[21] up to
			// atrWlk[3] as walls. A cobweb on that tile whose ptn is already set ends the call
			// with atrWlk[23]; otherwise, when gchr_spc is 0, its ptn is restored from ptn_mem.
			if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 9 && (int)app.atrWlk[21] <= hit && app.atrWlk[3] > 0 && hit <= (int)app.atrWlk[3])
			{
				hit = (int)app.atrWlk[1];
				gameSystem.COBWEB_TCB cobweb = pos_cobweb_tcb_get(app, mapX * 60, mapY * 60);
				if (cobweb != null && cobweb.ptn_mem != -1)
				{
					if (cobweb.ptn != -1)
					{
						hit = (int)app.atrWlk[23];
						return hit;
					}
					if (app.gchr_spc[num] == 0)
					{
						cobweb.ptn = cobweb.ptn_mem;
					}
				}
				break;
			}
			// Another character at this corner flags the move; the player touching a type 1
			// character also sets ply_hit_mst.
			int hitChr = chr_hit_chk(app, num, (short)posX, (short)posY, 2);
			if (hitChr >= 0)
			{
				if (num == app.plyIdx && app.gchr_char_type[hitChr] == 1)
				{
					app.ply_hit_mst = 1;
				}
				hit |= 8192;
				break;
			}
			if (gctrl_ex_worp_hit_chk(app, num, (short)posX, (short)posY) == 0)
			{
				hit |= 8192;
				break;
			}
		}
		// For an unblocked move, corners that are all at least atrWlk[23] must share a level:
		// heights 1 and 2 return 63 and commit nothing.
		if (hit < (int)app.atrWlk[1] && (hit & 8192) == 0)
		{
			for (int point = 1; point < pointCount; point++)
			{
				if (hits[0] >= (int)app.atrWlk[23] && hits[point] >= (int)app.atrWlk[23] && heights[0] != heights[point])
				{
					return 63;
				}
			}
			if (mod == 0)
			{
				for (int point = 0; point < pointCount; point++)
				{
					app.gchr_height[num][(int)this.move_point_tbl[(int)vec][point]] = (sbyte)heights[point];
				}
			}
		}
		return hit & -16385;
	}
	/// <summary>
	/// Sets all four corner levels of the character to the level of the tile containing (x, y).
	/// </summary>
	private void gchr_hig_get(gameSystem.GameLib app, int num, short x, short y)
	{
		int mapX = (int)x / 60;
		int mapY = (int)y / 60;
		sbyte height = (sbyte)((int)app.map_dat_height[mapX][mapY] & 15);
		for (int i = 0; i < 4; i++)
		{
			app.gchr_height[num][i] = height;
		}
	}
	/// <summary>
	/// Returns talk_chk_sub's result; for characters 0 and 1, a positive result outside mode 99 is
	/// also saved as their fall position, copied from chr_eve_pos_x and chr_eve_pos_y.
	/// </summary>
	private int talk_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode)
	{
		int result = this.talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
		if (mode != 99 && result > 0 && num < 2)
		{
			app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return result;
	}
	/// <summary>
	/// Returns -1 when nothing is found. In modes 3 and 99 the result is the nearest tile's
	/// attribute value, otherwise a character index; dist caps the search distance, and -1 derives
	/// it from the two bodies' half sizes.
	/// </summary>
	private int talk_chk_sub(gameSystem.GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist)
	{
		// One row per probed corner: [0] attribute or character index (-1 for none), [1] and [2]
		// tile coordinates or pixel position, [3] kind: 0 tile, 1 character, 2 the character
		// matching worp_chr_idx.
		int[][] candidates = new int[4][];
		for (int i = 0; i < 4; i++)
		{
			candidates[i] = new int[4];
		}
		sbyte[] cornerPoints = new sbyte[4];
		int buttonFlag = 0;
		int foundX = 0;
		int foundY = 0;
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		int effectOn = 0;
		int cornerCount = 0;
		int stairCount = 0;
		int floorCount = 0;
		int found = 0;
		int floorDist = -1;
		int pointCount = 2;
		// Clearing bit 256 strips the button flag so mode compares as a plain number; the flag is
		// passed on to gctrl_chr_idx_search separately.
		if ((mode & gameSystem.SYS_KEY_BUTTON_ON) != 0)
		{
			mode &= -257;
			buttonFlag = gameSystem.SYS_KEY_BUTTON_ON;
		}
		// Mode 1 probes one step of gchr_spd ahead in direction vec.
		if (mode == 1)
		{
			x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
			y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
		}
		if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
		{
			effectOn = 1;
		}
		// Mode 3 and above, gchr_flg bit 32768, or the player's effect 1 running probe all four
		// corners using the facing from gchr_muki; floorDist then comes from mov_flo_dis_chk.
		if (mode >= 3 || (app.gchr_flg[num] & 32768) != 0 || effectOn != 0)
		{
			pointCount = 4;
			vec = (sbyte)(app.gchr_muki[num] & 3);
			floorDist = mov_flo_dis_chk(app, num, 0, 0);
		}
		else if (vec >= 4 && mode != 0)
		{
			pointCount = 3;
		}
		for (int i = 0; i < pointCount; i++)
		{
			int posX = (int)x;
			int posY = (int)y;
			candidates[i][0] = -1;
			cornerPoints[i] = 4;
			int point;
			if (pointCount != 4)
			{
				point = (int)this.move_point_tbl[(int)vec][i];
			}
			else
			{
				point = (int)this.move_point_tbl2[(int)(vec & 3)][i];
			}
			switch (point)
			{
			case 1:
				posX += sizeX;
				break;
			case 2:
				posY += sizeY;
				break;
			case 3:
				posX += sizeX;
				posY += sizeY;
				break;
			}
			int mapX = posX / 60;
			int mapY = posY / 60;
			// Off-map corners are skipped, leaving their candidate at -1.
			if (mapX < 0 || mapX >= (int)app.map_size_x || mapY < 0 || mapY >= (int)app.map_size_y)
			{
				continue;
			}
			if (mode == 3 || mode == 99)
			{
				int hitValue = map_hit_get(app, num, mapX, mapY, 0);
				if (hitValue > 0)
				{
					if ((hitValue >= (int)app.atrWlk[21] && hitValue <= (int)app.atrWlk[7]) || ((int)app.atrWlk[7] == 0 && hitValue >= (int)app.atrWlk[21] && (hitValue <= (int)app.atrWlk[3] || hitValue <= (int)app.atrWlk[5])))
					{
						int centerX;
						int centerY;
						if (mode != 99)
						{
							// Mode 99 measures from the passed position instead of the character's
							// current one.
							centerX = (int)app.gchr_x[num] + (sizeX + 1) / 2;
							centerY = (int)app.gchr_y[num] + (sizeY + 1) / 2;
						}
						else
						{
							centerX = (int)x + (sizeX + 1) / 2;
							centerY = (int)y + (sizeY + 1) / 2;
						}
						// The reference point sits a quarter height below center: a 40-tall body
						// at y 100 uses y 130.
						centerY += (sizeY + 1) / 4;
						int tileCenterY = mapY * 60 + 30;
						int distX = sub_dis_get2(app, centerX, 0, mapX * 60 + 30, 0);
						int distY = sub_dis_get2(app, 0, centerY, 0, tileCenterY);
						// Floor range: sets worp_on_flg, and any distance from mov_flo_dis_chk
						// abandons probing. The body center must lie within a limit of the tile
						// center, shrunk by one movement step (60 / cel_move_cnt) while characters
						// 0 and 1 are moving; once one floor corner is accepted, later ones need
						// not.
						if (hitValue <= (int)app.atrWlk[3])
						{
							app.worp_on_flg = 1;
							// A stair found at the first corner is dropped when the second corner
							// is floor.
							if (i == 1 && stairCount > 0)
							{
								candidates[0][0] = -1;
							}
							if (floorDist > 0)
							{
								break;
							}
							int limitX;
							int limitY;
							if (num < 2 && app.now_mov_flg > 0)
							{
								limitX = 30 - 60 / (int)gameSystem.cel_move_cnt;
								limitY = 30 - 60 / (int)gameSystem.cel_move_cnt;
							}
							else
							{
								limitX = 30;
								limitY = 30;
							}
							if ((distX <= limitX && distY <= limitY) || floorCount > 0)
							{
								cornerPoints[cornerCount] = (sbyte)point;
								cornerCount++;
								candidates[i][0] = hitValue;
								candidates[i][1] = mapX;
								candidates[i][2] = mapY;
								candidates[i][3] = 0;
								found = 1;
								floorCount++;
								// The player's first floor hit at a later corner counts twice, so
								// one such corner already reaches two in the checks below.
								if (num == app.plyIdx && i > 0 && floorCount < 2)
								{
									floorCount++;
								}
							}
						}
						else if (hitValue <= (int)app.atrWlk[5])
						{
							if (i == 0 && pointCount != 4)
							{
								if (vec >= 4)
								{
									vec = (sbyte)(app.gchr_muki[num] & 3);
								}
								pointCount = 4;
								i = -1;
							}
							else if (i == 0 || stairCount > 0)
							{
								candidates[i][0] = hitValue;
								candidates[i][1] = mapX;
								candidates[i][2] = mapY;
								candidates[i][3] = 0;
								found = 1;
								stairCount++;
							}
							else
							{
								if (floorCount == 0)
								{
									found = 0;
								}
								stairCount = 0;
							}
						}
						else if (hitValue <= (int)app.atrWlk[7])
						{
							// The third range ends probing at its first match; mode 3 with
							// warp_chk_flg set allows 24 by 40 pixels from the tile center,
							// otherwise 16 by 16.
							if (mode == 3 && this.warp_chk_flg != 0)
							{
								if (distX <= 24 && distY <= 40)
								{
									candidates[i][0] = hitValue;
									candidates[i][1] = mapX;
									candidates[i][2] = mapY;
									candidates[i][3] = 0;
									found = 1;
									break;
								}
							}
							else if (distX <= 16 && distY <= 16)
							{
								candidates[i][0] = hitValue;
								candidates[i][1] = mapX;
								candidates[i][2] = mapY;
								candidates[i][3] = 0;
								found = 1;
								break;
							}
						}
					}
				}
			}
			else
			{
				// Reset so the search below can set worp_ret; a match on worp_chr_idx then marks
				// kind 2.
				app.worp_ret = -1;
				// Mode 0 or a tile with bit 8192 searches with gctrl_chr_idx_search: mode 0
				// accepts only talk types (2, 9, 11, 12), other modes only non-talk types, and the
				// target must pass chk_scr_area.
				if (mode == 0 || ((int)app.map_data[mapX][mapY] & 4095 & 8192) != 0)
				{
					int chrIdx = gctrl_chr_idx_search(app, num, (short)posX, (short)posY, 128 | buttonFlag | mode);
					if (chrIdx != -1)
					{
						bool talkType = app.gchr_char_type[chrIdx] == 2 || app.gchr_char_type[chrIdx] == 9 || app.gchr_char_type[chrIdx] == 11 || app.gchr_char_type[chrIdx] == 12;
						if (((mode != 0 && !talkType) || (mode == 0 && talkType)) && chk_scr_area(app, chrIdx, (int)app.gchr_x[chrIdx], (int)app.gchr_y[chrIdx], 0, 0))
						{
							found = 1;
							candidates[i][3] = 1;
							if (app.worp_ret != -1 && app.worp_chr_idx == chrIdx)
							{
								candidates[i][3] = 2;
							}
							candidates[i][0] = chrIdx;
							candidates[i][1] = posX;
							candidates[i][2] = posY;
						}
					}
				}
				else
				{
					// Here only indices above 0 count, and not_chk is passed on to the search.
					int chrIdx = chr_hit_chk_sub(app, num, (short)posX, (short)posY, 0, 0, not_chk);
					if (chrIdx > 0)
					{
						found = 1;
						candidates[i][3] = 1;
						if (app.worp_ret != -1 && app.worp_chr_idx == chrIdx)
						{
							candidates[i][3] = 2;
						}
						candidates[i][0] = chrIdx;
						candidates[i][1] = posX;
						candidates[i][2] = posY;
					}
				}
			}
		}
		if (found <= 0)
		{
			return -1;
		}
		// The nearest candidate wins by strictly smaller distance from the body's center to the
		// candidate's center; tiles use their 60 by 60 box, characters their object box. With dist
		// -1 the limit is set once, from the first candidate.
		int bestDist = dist;
		int hitIdx = -1;
		int hitKind = -1;
		int baseX = (int)(app.gchr_x[num] + app.gchr_atr_size_x[num] / 2);
		int baseY = (int)(app.gchr_y[num] + app.gchr_atr_size_y[num] / 2);
		for (int i = 0; i < pointCount; i++)
		{
			int candidate = candidates[i][0];
			if (candidate == -1)
			{
				continue;
			}
			int posX;
			int posY;
			int width;
			int height;
			if (mode == 99 || mode == 3 || candidates[i][3] == 0)
			{
				posX = candidates[i][1] * 60;
				posY = candidates[i][2] * 60;
				width = 60;
				height = 60;
			}
			else
			{
				posX = (int)app.gchr_object_x[candidate];
				posY = (int)app.gchr_object_y[candidate];
				width = (int)app.gchr_atr_size_x[candidate];
				height = (int)app.gchr_atr_size_y[candidate];
			}
			if (bestDist == -1)
			{
				int reachX = (int)(app.gchr_atr_size_x[num] / 2 + width / 2);
				int reachY = (int)(app.gchr_atr_size_y[num] / 2 + height / 2);
				bestDist = sub_dis_get(app, 0, 0, reachX, reachY);
			}
			int curDist = sub_dis_get(app, baseX, baseY, posX + width / 2, posY + height / 2);
			if (curDist >= 0 && curDist < bestDist)
			{
				bestDist = curDist;
				hitIdx = candidate;
				hitKind = candidates[i][3];
				if (mode == 3)
				{
					app.chr_eve_pos_x = (short)posX;
					app.chr_eve_pos_y = (short)posY;
				}
				foundX = posX;
				foundY = posY;
			}
		}
		// A tile result at or below atrWlk[3] is cancelled by a cobweb at the chosen tile.
		if (mode == 3 || mode == 99)
		{
			if (hitIdx <= (int)app.atrWlk[3])
			{
				if (cobweb_pos_chk(app, foundX, foundY) != -1)
				{
					return -1;
				}
				if (mode == 3)
				{
					// In mode 3 four floor corners keep the character's own position; two floor
					// corners keep it but snap one axis per chr_ver_chk_tbl, e.g. case 0 with
					// gchr_x 130 and sizeX 39 gives (169 / 60) * 60 = 120.
					if (floorCount >= 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
					}
					else if (floorCount > 1 && cornerPoints[0] < 4 && cornerPoints[1] < 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
						switch (this.chr_ver_chk_tbl[(int)cornerPoints[0]][(int)cornerPoints[1]])
						{
						case 0:
							app.chr_eve_pos_x = (short)(((int)app.gchr_x[num] + sizeX) / 60 * 60);
							break;
						case 1:
							app.chr_eve_pos_y = (short)((int)app.gchr_y[num] / 60 * 60);
							break;
						case 2:
							app.chr_eve_pos_x = (short)((int)app.gchr_x[num] / 60 * 60);
							break;
						case 3:
							app.chr_eve_pos_y = (short)(((int)app.gchr_y[num] + sizeY) / 60 * 60);
							break;
						}
					}
				}
			}
			else if (hitIdx <= (int)app.atrWlk[5])
			{
				// Stairs need all four corners when facing 0 or 2, otherwise at least two.
				if (vec == 2 || vec == 0)
				{
					if (stairCount < 4)
					{
						hitIdx = -1;
					}
				}
				else if (stairCount < 2)
				{
					hitIdx = -1;
				}
			}
		}
		else if (hitIdx != -1 && hitKind > 0)
		{
			if (app.gchr_char_type[hitIdx] == 2 || app.gchr_char_type[hitIdx] == 9 || app.gchr_char_type[hitIdx] == 11 || app.gchr_char_type[hitIdx] == 12)
			{
				// A talk-type target with move type 5 sets bit 32768 on the player, forcing
				// four-corner probing on later calls.
				if (app.gchr_move_type[hitIdx] == 5)
				{
					if (num == app.plyIdx)
					{
						app.gchr_flg[num] |= 32768;
					}
				}
				else if (hitKind == 2)
				{
					// For kind 2 the prober's center must lie within the target's half sizes on
					// both axes.
					int halfX = (int)app.gchr_atr_size_x[hitIdx] / 2;
					int halfY = (int)app.gchr_atr_size_y[hitIdx] / 2;
					int chrCenterX = (int)app.gchr_x[hitIdx] + halfX;
					int chrCenterY = (int)app.gchr_y[hitIdx] + halfY;
					int diffX = baseX - chrCenterX;
					if (diffX < 0)
					{
						diffX *= -1;
					}
					int diffY = baseY - chrCenterY;
					if (diffY < 0)
					{
						diffY *= -1;
					}
					if (diffX > halfX || diffY > halfY)
					{
						hitIdx = -1;
					}
				}
			}
			else if (app.gchr_char_type[hitIdx] != 1 && bestDist > (int)app.gchr_atr_size_x[hitIdx] + 60 / (int)gameSystem.cel_move_cnt / 2 && bestDist > (int)app.gchr_atr_size_y[hitIdx] + 60 / (int)gameSystem.cel_move_cnt / 2 && (int)(app.gchr_weight[hitIdx] % 10) == 0)
			{
				hitIdx = -1;
			}
		}
		return hitIdx;
	}
	/// <summary>
	/// Probes all four corners for direction vec. Floor-range tiles are skipped; flg 1 returns 1
	/// when all four corners are stairs, flg 2 returns 1 at the first corner in the third range
	/// (unless atrWlk[7]'s low byte reads -1); otherwise 0.
	/// </summary>
	private int map_floor_chk(gameSystem.GameLib app, int num, int x, int y, int vec, int flg)
	{
		int stairCount = 0;
		int sizeX = (int)(app.gchr_atr_size_x[num] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[num] - 1);
		for (int i = 0; i < 4; i++)
		{
			int posX = x;
			int posY = y;
			switch (this.move_point_tbl2[vec & 3][i])
			{
			case 1:
				posX += sizeX;
				break;
			case 2:
				posY += sizeY;
				break;
			case 3:
				posX += sizeX;
				posY += sizeY;
				break;
			}
			int hitValue = app.map_data[posX / 60][posY / 60] & 4095;
			if ((hitValue >= (int)app.atrWlk[21] && hitValue <= (int)app.atrWlk[7]) || ((int)app.atrWlk[7] == 0 && hitValue >= (int)app.atrWlk[21] && (hitValue <= (int)app.atrWlk[3] || hitValue <= (int)app.atrWlk[5])))
			{
				if (hitValue <= (int)app.atrWlk[3])
				{
					continue;
				}
				if (hitValue <= (int)app.atrWlk[5])
				{
					stairCount++;
					if (flg == 1 && stairCount >= 4)
					{
						return 1;
					}
				}
				else if ((int)((sbyte)app.atrWlk[7]) != -1 && hitValue <= (int)app.atrWlk[7] && flg == 2)
				{
					return 1;
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// sou is the corner at the object position, dis the same corner at the target; sorting makes
	/// them a swept span. Ranges atrWlk[8] to [11] describe a solid band at the tile's top, bottom,
	/// left or right edge: one movement step wide at top and left, two at bottom and right. Returns
	/// -1 when the span misses the band (a corner on the band's far side must also be within a
	/// tile), otherwise toti.
	/// </summary>
	private int hedge_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		if (souX > disX)
		{
			int tmp = disX;
			disX = souX;
			souX = tmp;
		}
		if (souY > disY)
		{
			int tmp = disY;
			disY = souY;
			souY = tmp;
		}
		mapX *= 60;
		mapY *= 60;
		if (toti <= (int)app.atrWlk[8] && app.atrWlkCnt[8] > 0)
		{
			if ((souY > mapY + 60 / (int)gameSystem.cel_move_cnt || disY < mapY) && ((point & 2) == 0 || souY - (mapY + 60 / (int)gameSystem.cel_move_cnt) > 60))
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[9] && app.atrWlkCnt[9] > 0)
		{
			if ((souY > mapY + 60 || disY < mapY + (60 - 60 / (int)gameSystem.cel_move_cnt * 2)) && ((point & 2) == 2 || mapY + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) - souY > 60))
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[10] && app.atrWlkCnt[10] > 0)
		{
			if ((souX > mapX + 60 / (int)gameSystem.cel_move_cnt || disX < mapX) && ((point & 1) == 0 || souX - (mapX + 60 / (int)gameSystem.cel_move_cnt) > 60))
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[11] && app.atrWlkCnt[11] > 0)
		{
			if ((souX > mapX + 60 || disX < mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2)) && ((point & 1) == 1 || mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) - souX > 60))
			{
				return -1;
			}
		}
		return toti;
	}
	/// <summary>
	/// Combines a top (atrWlk[13]) or bottom (atrWlk[15]) band with a left or right band chosen by
	/// atrWlk[12] or atrWlk[14]; -1 only when the swept span misses both bands, otherwise toti.
	/// </summary>
	private int L_hit_chk(gameSystem.GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		if (souX > disX)
		{
			int tmp = disX;
			disX = souX;
			souX = tmp;
		}
		if (souY > disY)
		{
			int tmp = disY;
			disY = souY;
			souY = tmp;
		}
		mapX *= 60;
		mapY *= 60;
		if (toti <= (int)app.atrWlk[13] && app.atrWlkCnt[13] > 0)
		{
			if ((souY > mapY + 60 / (int)gameSystem.cel_move_cnt || disY < mapY) && ((point & 2) == 0 || souY - (mapY + 60 / (int)gameSystem.cel_move_cnt) > 60))
			{
				if (toti <= (int)app.atrWlk[12])
				{
					if ((souX > mapX + 60 / (int)gameSystem.cel_move_cnt || disX < mapX) && ((point & 1) == 0 || souX - (mapX + 60 / (int)gameSystem.cel_move_cnt) > 60))
					{
						return -1;
					}
				}
				else if ((souX > mapX + 60 || disX < mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2)) && ((point & 1) == 1 || mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) - souX > 60))
				{
					return -1;
				}
			}
		}
		else if (toti <= (int)app.atrWlk[15] && app.atrWlkCnt[15] > 0)
		{
			if ((souY > mapY + 60 || disY < mapY + (60 - 60 / (int)gameSystem.cel_move_cnt * 2)) && ((point & 2) == 2 || mapY + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) - souY > 60))
			{
				if (toti <= (int)app.atrWlk[14])
				{
					if ((souX > mapX + 60 / (int)gameSystem.cel_move_cnt || disX < mapX) && ((point & 1) == 0 || souX - (mapX + 60 / (int)gameSystem.cel_move_cnt) > 60))
					{
						return -1;
					}
				}
				else if ((souX > mapX + 60 || disX < mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2)) && ((point & 1) == 1 || mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) - souX > 60))
				{
					return -1;
				}
			}
		}
		return toti;
	}
	/// <summary>
	/// Ranges atrWlk[16] to [19] mark a solid region at the top-left, top-right, bottom-left or
	/// bottom-right of the tile; returns -1 when the body box from (x, y) with sizes sizX, sizY
	/// does not overlap it, otherwise toti.
	/// </summary>
	private int blk_hit_chk(gameSystem.GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY)
	{
		mapX *= 60;
		mapY *= 60;
		if (toti <= (int)app.atrWlk[16] && app.atrWlkCnt[16] > 0)
		{
			if (x > mapX + 60 / (int)gameSystem.cel_move_cnt || x + sizX < mapX || y > mapY + 60 / (int)gameSystem.cel_move_cnt || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[17] && app.atrWlkCnt[17] > 0)
		{
			if (x > mapX + 60 || x + sizX < mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) || y > mapY + 60 / (int)gameSystem.cel_move_cnt || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[18] && app.atrWlkCnt[18] > 0)
		{
			if (x > mapX + 60 / (int)gameSystem.cel_move_cnt || x + sizX < mapX || y > mapY + 60 || y + sizY < mapY + (60 - 60 / (int)gameSystem.cel_move_cnt * 2))
			{
				return -1;
			}
		}
		else if (toti <= (int)app.atrWlk[19] && app.atrWlkCnt[19] > 0 && (x > mapX + 60 || x + sizX < mapX + (60 - 60 / (int)gameSystem.cel_move_cnt * 2) || y > mapY + 60 || y + sizY < mapY + (60 - 60 / (int)gameSystem.cel_move_cnt * 2)))
		{
			return -1;
		}
		return toti;
	}
	/// <summary>
	/// In mode 0 only direction 3 is checked, and the landing is stored on success.
	/// </summary>
	private int ply_jump_chk(gameSystem.GameLib app, int x, int y, sbyte vec)
	{
		return this.ply_jump_chk_sub(app, x, y, vec, 0);
	}
	/// <summary>
	/// Returns 1 for a jump of jumpDist tiles, 2 for the case marked by the tens digit of
	/// stepCount, -1 for no jump, -2 when blocked or off map, -3 when a character is in the path.
	/// </summary>
	public int ply_jump_chk_sub(gameSystem.GameLib app, int x, int y, sbyte vec, int mode)
	{
		int[] heights = new int[2];
		int result = -1;
		if (mode == 0 && vec != 3)
		{
			return -1;
		}
		if (app.plyIdx == 0 && app.ply_efe_num >= 0)
		{
			return -1;
		}
		int sizeX = (int)(app.gchr_atr_size_x[app.plyIdx] - 1);
		int sizeY = (int)(app.gchr_atr_size_y[app.plyIdx] - 1);
		int jumpDist = 0;
		int stepCount = 0;
		for (int i = 0; i < 2; i++)
		{
			int posX = x;
			int posY = y;
			int dist = 1;
			jumpDist = 1;
			switch (this.move_point_tbl[(int)vec][i])
			{
			case 1:
				posX += sizeX;
				break;
			case 2:
				posY += sizeY;
				break;
			case 3:
				posX += sizeX;
				posY += sizeY;
				break;
			}
			int mapX = posX / 60;
			int mapY = posY / 60;
			int startX = posX;
			int startY = posY;
			if (posX < 0 || posY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
			{
				break;
			}
			int hitValue = app.map_data[mapX][mapY] & 4095;
			// atrWlk[20] equal to 1499 disables jumping; values above atrWlk[20], or at least
			// atrWlk[1] in an even-numbered direction, block.
			if (app.atrWlk[20] == 1499 || hitValue > (int)app.atrWlk[20] || ((vec & 1) == 0 && hitValue >= (int)app.atrWlk[1]))
			{
				result = -2;
				break;
			}
			int heightDiff = (int)app.map_dat_height[mapX][mapY] & 15;
			heights[i] = (int)app.gchr_height[app.plyIdx][(int)this.move_point_tbl[(int)vec][i]];
			if (heights[i] != heightDiff)
			{
				heightDiff = heights[i] - heightDiff;
				if (heightDiff < 0)
				{
					// From a tile that is higher than the corner, scan forward from the object
					// position: values from atrWlk[1] to atrWlk[20] let the jump reach one more
					// tile, up to 2; a lower landing adds one to stepCount's units digit; an equal
					// or higher one gives -1.
					if ((vec & 1) == 1 && hitValue >= (int)app.atrWlk[1] && hitValue <= (int)app.atrWlk[20])
					{
						while (true)
						{
							result = 0;
							int objX = (int)app.gchr_object_x[app.plyIdx];
							int objY = (int)app.gchr_object_y[app.plyIdx];
							if (i > 0)
							{
								objX += (int)this.jmp_chk_hosei_tbl[(int)vec][0];
								objY += (int)this.jmp_chk_hosei_tbl[(int)vec][1];
							}
							startX = muki_pos_get(app, 0, (short)objX, vec, 60 * dist);
							startY = muki_pos_get(app, 1, (short)objY, vec, 60 * dist);
							mapX = startX / 60;
							mapY = startY / 60;
							if (startX < 0 || startY < 0 || map_over_chk(app, app.plyIdx, mapX, mapY))
							{
								result = -2;
							}
							else
							{
								hitValue = map_data_get(app, mapX, mapY);
								if (hitValue >= (int)app.atrWlk[1])
								{
									if (hitValue <= (int)app.atrWlk[20])
									{
										dist++;
										if (dist <= 2)
										{
											continue;
										}
									}
									result = -2;
								}
								else if (heights[i] - ((int)app.map_dat_height[mapX][mapY] & 15) > 0)
								{
									stepCount++;
								}
								else
								{
									result = -1;
								}
							}
							break;
						}
						if (result < 0)
						{
							break;
						}
						// The collision sweep starts dist - 1 tiles ahead of the corner.
						startX = muki_pos_get(app, 0, (short)posX, vec, 60 * (dist - 1));
						startY = muki_pos_get(app, 1, (short)posY, vec, 60 * (dist - 1));
						// Units digit 2 means both corners found a lower landing, so the jump is
						// accepted.
						if (stepCount % 10 == 2)
						{
							jumpDist = dist;
							result = 1;
						}
					}
					else
					{
						result = -1;
						break;
					}
				}
				else
				{
					// A corner above its tile adds 10; the second such corner gives 2, which
					// stands only if both corners share a level.
					if (stepCount / 10 == 1)
					{
						result = 2;
					}
					stepCount += 10;
				}
			}
			// Sweeps one tile in steps of 60 / cel_move_cnt pixels; the count equals cel_move_cnt
			// when it divides 60.
			for (int step = 0; step < 60 / (60 / (int)gameSystem.cel_move_cnt); step++)
			{
				posX = muki_pos_get(app, 0, (short)startX, vec, 60 / (int)gameSystem.cel_move_cnt * step);
				posY = muki_pos_get(app, 1, (short)startY, vec, 60 / (int)gameSystem.cel_move_cnt * step);
				if (chr_hit_chk(app, app.plyIdx, (short)posX, (short)posY, 0) >= 0)
				{
					result = -3;
					break;
				}
			}
			if (result == -3)
			{
				break;
			}
		}
		if (result == 2 && heights[0] != heights[1])
		{
			result = -1;
		}
		// The landing, jumpDist tiles ahead of the object position, goes to slot (plyIdx + 1) * 2:
		// slots 2 and 3 for plyIdx 0.
		if (result > 0 && mode == 0)
		{
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, app.gchr_object_x[app.plyIdx], vec, 60 * jumpDist);
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, app.gchr_object_y[app.plyIdx], vec, 60 * jumpDist);
		}
		return result;
	}
	/// <summary>
	/// On result 1, throw_chk_pos is copied to slot (num + 1) * 2 for characters 0 and 1 (num 1
	/// uses slots 4 and 5), and to slots 0 and 1 for any other num.
	/// </summary>
	private int chr_throw_chk(gameSystem.GameLib app, int num, int masu, int ofsy)
	{
		int result = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
		if (result == 1)
		{
			if (num < 2)
			{
				app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
			}
			else
			{
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}
		return result;
	}
}
