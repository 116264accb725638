public partial class gameSystem {



	// Hidden floor per image group: {tile, tile shown while scr_hensu[1096] runs}; none.
	private short[][] kakusi_yuka_tbl = { new short[] { -1, -1 } };

	// Tile animations per image group and layer (0 ground, 1 and 2 overlays): rows {tile, wait,
	// frame...}, a first row of -1 for none. The one group has none.
	private short[][][][] map_ani_ofs_tbl = {
		new short[][][] { new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } }, new short[][] { new short[] { -1 } } },
	};

	// Per map, (scroll stop area, tile) pairs for what is drawn beyond the map's edge; none, so
	// nothing is drawn there. Maps 0-2 and 17 (where the clear data starts) are shipped.
	private short[][] map_over_ptn_tbl = { new short[0], new short[0], new short[0],
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, new short[0] };

	// Fade (percent taken off) of the walk target marker over 10 steps of 4 frames: a pulse.
	private int[] mark_alpha_tbl = { 0, 10, 20, 30, 40, 50, 40, 30, 20, 10 };

	// Per map, the tile drawn for an empty ground cell; -1 draws nothing.
	private short[] map_null_parts_idx_tbl = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

	// Per map, the tile sheet row from which overlay tiles are drawn over the characters.
	private sbyte[] map_kabuse_start_tbl = { 0, 0, 0 };

	/// <summary>
	/// Draws one layer of map cells into the screen area starting at (wx, wy), whose size is sizex
	/// by sizey cells. The map is read from pixel scroll position (sx, sy). put_mode picks the
	/// layer: 0 is ground from map_data_put, 1 and 2 split map_ex_data at the overlay start tile, 3
	/// is map_ex2_data, and 999 is the scaled mini map. Mode 99 draws ground but drops a partial
	/// last cell instead of clipping it.
	/// </summary>
	private void gctrl_map_write(gameSystem.GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode) {
		int drawX;
		int drawY;
		int startWy;
		int startSy;
		int minCellX;
		int maxCellX;
		int minCellY;
		int maxCellY;
		int cellOfsX;
		int cellOfsY;
		int startCellOfsY;
		int cellW;
		int cellH;
		int startCellH;
		int saved3gs;
		int partsIdx;
		int over;
		int tmp;
		int aniIdx;
		int aniFrames;
		int aniWait;
		int aniBase;
		int aniTblIdx = 9999;
		int cellsX = sizex;
		int cellsY = sizey;
		int stopArea;
		int outParts = 65535;
		int aniLayer = put_mode;
		int pngIdx = 0;
		// With no map loaded (zero width), nothing is drawn and no shared state is touched.
		if (app.map_size_x == 0) {
			return;
		}
		wx -= this.screen_ofx;
		wy -= this.screen_ofy;
		// sizex and sizey now hold the right and bottom pixel edges, not cell counts; for example,
		// wx 0 and 12 cells give 720.
		sizex = wx + 60 * sizex;
		sizey = wy + 60 * sizey;
		cellW = cellH = 60;
		// cellOfsX is the pixel offset inside the first cell, always 0 to 59 even for a negative
		// scroll: sx -10 gives 60-10 = 50, and sx -60 gives 60, which the modulo turns back into
		// 0.
		if (sx < 0) {
			cellOfsX = 60 - -sx % 60;
			cellOfsX %= 60;
		} else {
			cellOfsX = sx % 60;
		}
		// Only the first column is narrowed by the offset; for example, an offset of 10 leaves it
		// 50 pixels wide. Later columns reset to 60.
		if (cellOfsX != 0) {
			cellW = 60 - cellOfsX;
		}
		if (sy < 0) {
			cellOfsY = 60 - -sy % 60;
			cellOfsY %= 60;
		} else {
			cellOfsY = sy % 60;
		}
		if (cellOfsY != 0) {
			cellH = 60 - cellOfsY;
		}
		startCellH = cellH;
		// C# division truncates toward zero, so subtracting 59 makes this a floor division: sx -10
		// gives cell -1, -60 gives -1, and -61 gives -2.
		if (sx < 0) {
			sx = (sx - 59) / 60;
		} else {
			sx /= 60;
		}
		if (sy < 0) {
			sy = (sy - 59) / 60;
		} else {
			sy /= 60;
		}
		// These starting values are put back at the top of every column, because the row loop
		// changes wy, sy, cellOfsY and cellH.
		startWy = wy;
		startSy = sy;
		startCellOfsY = cellOfsY;
		// The scroll limits in cells mark the map area; any cell outside them is drawn as
		// out-of-map.
		minCellX = app.scr_min_x / 60;
		maxCellX = app.scr_max_x / 60;
		minCellY = app.scr_min_y / 60;
		maxCellY = app.scr_max_y / 60;
		__setColor(app, 0);
		// In mini map mode the pixel edges are divided by the zoom, so the cells are laid out
		// smaller on screen while cellW and cellH stay in source pixels.
		if (put_mode == 999) {
			sizex /= app.mini_map_zoom;
			sizey /= app.mini_map_zoom;
		}
		saved3gs = shared_data.sys_flag_3gs;
		if (put_mode == 999) {
			if (saved3gs != 0) {
				shared_data.sys_flag_3gs = 1;
			} else {
				shared_data.sys_flag_3gs = 0;
			}
		} else {
			shared_data.sys_flag_3gs = 0;
			// The animation table has only three layers, so overlay mode 3 shares layer 2's
			// animations.
			if (aniLayer >= 2) {
				aniLayer = 2;
			}
			pngIdx = gctrl_map_png_idx_get(app);
			// Animation is used only when scr_flg[139] is 0, the image group is inside the table
			// and the layer's first row is not -1. Otherwise aniTblIdx keeps the 9999 sentinel
			// that turns animation off.
			if (app.scr_flg[139] == 0 && pngIdx >= 0 && pngIdx < this.map_ani_ofs_tbl.Length && this.map_ani_ofs_tbl[pngIdx][aniLayer][0][0] != -1) {
				aniTblIdx = pngIdx;
			}
		}
		// When zoomed, the area grows by half the cell count on every side so the wider visible
		// area is covered; for example, 12 columns add 6 cells left and 6 right.
		if ((double)this.layer_zoom[1] != 1 || this.zoom_normal_flg != 0) {
			tmp = (cellsX + 1) / 2;
			wx -= tmp * 60;
			sx -= tmp;
			sizex += tmp * 60;
			tmp = (cellsY + 1) / 2;
			wy -= tmp * 60;
			sy -= tmp;
			sizey += tmp * 60;
			startWy = wy;
			startSy = sy;
		}
		// Only the ground layer searches (stop area, tile) pairs for the player's stop area. If
		// nothing matches, outParts stays 65535, which reads as -1 when cast to short, so nothing
		// is drawn.
		if (put_mode == 0) {
			stopArea = map_stop_area_chk(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
			tmp = 0;
			while (tmp < this.map_over_ptn_tbl[(int)app.scr_hensu[299]].Length) {
				if ((int)this.map_over_ptn_tbl[(int)app.scr_hensu[299]][tmp] == stopArea) {
					outParts = (int)this.map_over_ptn_tbl[(int)app.scr_hensu[299]][tmp + 1];
					break;
				} else {
					tmp += 2;
				}
			}
		}
		// The texture offset of 0.5 applies only while the cells are drawn and is reset to 0 after
		// the loops.
		set_tex_pofs(0.5f);
		// The outer loop walks columns and the inner loop walks rows. The cell indices sx and sy
		// step by one, while the pixel positions step by each cell's drawn width or height.
		for (drawX = wx; drawX < sizex; sx++) {
			wy = startWy;
			sy = startSy;
			cellOfsY = startCellOfsY;
			cellH = startCellH;
			for (drawY = wy; drawY < sizey; sy++) {
				// A cell outside the scroll limits has no data to read: overlays get nothing,
				// while ground and mini map get the out-of-map tile.
				if (sy < minCellY || sy >= maxCellY || sx < minCellX || sx >= maxCellX) {
					if (put_mode == 1 || put_mode == 2 || put_mode == 3) {
						partsIdx = -1;
					} else {
						partsIdx = outParts;
					}
				} else if (put_mode == 1 || put_mode == 2) {
					// Overlay values are masked to 16 bits unless they are -1. An empty cell
					// therefore stays -1 as an int and fails the partsIdx != -1 test before
					// drawImageMapUP.
					partsIdx = (int)app.map_ex_data[sx][sy];
					if ((short)partsIdx != -1) {
						partsIdx &= 65535;
					}
				} else if (put_mode == 3) {
					partsIdx = (int)app.map_ex2_data[sx][sy];
					if ((short)partsIdx != -1) {
						partsIdx &= 65535;
					}
				} else {
					// Ground values are always masked. While scr_hensu[1096] is positive, the
					// hidden floor tile of this image group is swapped for its shown tile.
					partsIdx = (int)app.map_data_put[sx][sy] & 65535;
					if ((int)app.scr_hensu[1096] > 0 && partsIdx == (int)this.kakusi_yuka_tbl[pngIdx][0]) {
						partsIdx = (int)this.kakusi_yuka_tbl[pngIdx][1];
					}
				}
				// An empty ground cell takes the map's null tile. A -1 entry masks to 65535, which
				// still reads as -1 when cast to short, so the cell stays empty.
				if ((short)partsIdx == -1 && put_mode == 0) {
					partsIdx = (int)this.map_null_parts_idx_tbl[(int)app.null_parts_map_num] & 65535;
				}
				// Empty cells still reach the ground and mini map draw calls with index -1;
				// overlay modes draw nothing for them.
				if ((short)partsIdx == -1) {
					if (put_mode == 0) {
						drawImageMap(app, -1, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
					} else if (put_mode == 999) {
						drawImageMapSml(app, -1, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
					}
				} else {
					// Each animation row is {tile, wait, frame...}, and aniFrames counts the tile
					// itself plus its frames. For row {10, 8, 11, 12}, aniFrames is 3 and sysTim/8
					// % 3 selects 10, 11 or 12.
					if (put_mode != 999 && aniTblIdx != 9999) {
						for (aniIdx = 0; aniIdx < this.map_ani_ofs_tbl[aniTblIdx][aniLayer].Length; aniIdx++) {
							aniFrames = (int)this.map_ani_ofs_tbl[aniTblIdx][aniLayer][aniIdx].Length - 2 + 1;
							aniBase = (int)this.map_ani_ofs_tbl[aniTblIdx][aniLayer][aniIdx][0];
							aniWait = (int)this.map_ani_ofs_tbl[aniTblIdx][aniLayer][aniIdx][1];
							// At phase 0 the base tile is kept and the search goes on to later
							// rows; only a nonzero phase ends it.
							if (aniBase == partsIdx) {
								tmp = (int)(app.sysTim / aniWait % aniFrames);
								if (tmp != 0) {
									partsIdx = (int)this.map_ani_ofs_tbl[aniTblIdx][aniLayer][aniIdx][2 + tmp - 1];
									break;
								}
							}
						}
					}
					if (put_mode == 0) {
						drawImageMap(app, partsIdx, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
					} else if (put_mode == 999) {
						drawImageMapSml(app, partsIdx, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
					} else if (sx >= 0 && sy >= 0 && partsIdx != -1) {
						// The threshold is the map's overlay start row times 17. Mode 1 draws
						// tiles at or above it and mode 2 draws tiles below it, so between them
						// the two calls cover every map_ex_data tile once.
						if (put_mode == 1 && partsIdx >= (int)this.map_kabuse_start_tbl[(int)app.null_parts_map_num] * 17) {
							drawImageMapUP(app, partsIdx, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
						} else if (put_mode == 2 && partsIdx < (int)this.map_kabuse_start_tbl[(int)app.null_parts_map_num] * 17) {
							drawImageMapUP(app, partsIdx, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
						} else if (put_mode == 3) {
							drawImageMapUP(app, partsIdx, drawX, drawY, cellOfsX, cellOfsY, cellW, cellH);
						}
					}
				}
				// Only the first row is cut by the pixel offset; every later row starts at offset
				// 0.
				cellOfsY = 0;
				// In the mini map, the last row is clipped in screen pixels and the clip is then
				// scaled back to source pixels. For example, with zoom 4, drawY 230 and sizey 240:
				// 230+15 = 245, so the overlap is 5, times 4 gives 20, and cellH becomes 40.
				if (put_mode == 999) {
					drawY += cellH / app.mini_map_zoom;
					cellH = 60;
					if (drawY + 60 / app.mini_map_zoom > sizey) {
						over = drawY + 60 / app.mini_map_zoom - sizey;
						over *= app.mini_map_zoom;
						cellH -= over;
					}
				} else {
					// The last row is clipped to the area; for example, drawY 690 and sizey 720
					// leave cellH 30. Mode 99 instead sets drawY to sizey, which ends the loop
					// without drawing the partial row.
					drawY += cellH;
					cellH = 60;
					if (drawY + 60 > sizey) {
						if (put_mode != 99) {
							over = drawY + 60 - sizey;
							cellH -= over;
						} else {
							drawY = sizey;
						}
					}
				}
			}
			// Columns advance and clip the same way the rows do.
			cellOfsX = 0;
			if (put_mode == 999) {
				drawX += cellW / app.mini_map_zoom;
				cellW = 60;
				if (drawX + 60 / app.mini_map_zoom > sizex) {
					over = drawX + 60 / app.mini_map_zoom - sizex;
					over *= app.mini_map_zoom;
					cellW -= over;
				}
			} else {
				drawX += cellW;
				cellW = 60;
				if (drawX + 60 > sizex) {
					if (put_mode != 99) {
						over = drawX + 60 - sizex;
						cellW -= over;
					} else {
						drawX = sizex;
					}
				}
			}
		}
		set_tex_pofs(0);
		// Only the ground pass sorts and sends the queued sprite requests here.
		if (put_mode == 0) {
			SprReqSort(0, (int)shared_data.spr_req_cnt);
			SprReqTrans(0, (int)shared_data.spr_req_cnt, 0);
		}
		shared_data.sys_flag_3gs = saved3gs;
	}

	/// <summary>
	/// Draws a mini map of szx by szy cells at (x, y), centred on v2_scr_chr. It saves the scroll
	/// state, scrolls a temporary view and draws it with gctrl_scr_map_write in mode 999. It then
	/// marks the character and, when the target is on this map, the objective cell, and finally
	/// restores every saved value.
	/// </summary>
	private void mini_map_write(gameSystem.GameLib app, int x, int y, int szx, int szy) {
		int viewX;
		int viewY;
		int nowX;
		int nowY;
		int maxX;
		int maxY;
		int dotSizeX;
		int dotSizeY;
		int minX;
		int minY;
		int addX;
		int addY;
		int addXWork;
		int addYWork;
		int scrX;
		int scrY;
		int putSizeX;
		int putSizeY;
		int srollInit;
		int[] ofsX = new int[]{
			0,
			0
		};
		int[] ofsY = new int[]{
			0,
			0
		};
		// No mini map is drawn while the screen is split.
		if (app.scr_hensu[290] != 0) {
			return;
		}
		// Every scroll field that the temporary view or the called scroll functions change is
		// saved here and restored at the end.
		putSizeX = app.scr_put_size_x;
		putSizeY = app.scr_put_size_y;
		ofsX[0] = (int)app.v2_scr_ofs_x[0];
		ofsY[0] = (int)app.v2_scr_ofs_y[0];
		ofsX[1] = (int)app.v2_scr_ofs_x[1];
		ofsY[1] = (int)app.v2_scr_ofs_y[1];
		srollInit = app.next_sroll_init;
		viewX = app.view_x;
		viewY = app.view_y;
		nowX = app.scr_now_x;
		nowY = app.scr_now_y;
		dotSizeX = app.scr_put_dot_size_x;
		dotSizeY = app.scr_put_dot_size_y;
		maxX = app.scr_max_x;
		maxY = app.scr_max_y;
		minX = app.scr_min_x;
		minY = app.scr_min_y;
		addX = app.add_scr_x;
		addY = app.add_scr_y;
		addXWork = app.add_scr_x_work;
		addYWork = app.add_scr_y_work;
		scrX = app.scr_x;
		scrY = app.scr_y;
		app.scr_put_size_x = szx;
		app.scr_put_size_y = szy;
		app.scr_put_dot_size_x = szx * 60;
		app.scr_put_dot_size_y = szy * 60;
		app.add_scr_x = app.add_scr_y = 0;
		app.add_scr_x_work = app.add_scr_y_work = 0;
		// Centres the temporary view: its origin is the character position minus half the view
		// size in pixels.
		app.scr_now_x = (int)app.gchr_x[(int)app.v2_scr_chr] - app.scr_put_dot_size_x / 2;
		app.scr_now_y = (int)app.gchr_y[(int)app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		gctrl_scroll_base_pos_get(app, (int)app.gchr_x[(int)app.v2_scr_chr], (int)app.gchr_y[(int)app.v2_scr_chr]);
		// next_sroll_init is set only for this scroll and put back from srollInit afterwards.
		app.next_sroll_init = 1;
		gctrl_scroll_map(app, (int)app.gchr_x[(int)app.v2_scr_chr], (int)app.gchr_y[(int)app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		// The 2D offset moves the mode 999 drawing to (x-1, y-1) and is cleared straight after, so
		// later drawing is not shifted.
		shared_data.sys_2d_ofs_x = x - 1;
		shared_data.sys_2d_ofs_y = y - 1;
		gctrl_scr_map_write(app, 0, 0, 999);
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;
		SprReqSort(0, (int)shared_data.spr_req_cnt);
		SprReqTrans(0, (int)shared_data.spr_req_cnt, 1);
		{
			int markX;
			int markY;
			int fillTex = (int)shared_data.fill_tex_no;
			// Marks the centre of the character's cell in mini map pixels. For example, with zoom
			// 4 and the character 300 pixels right of scr_x, the mark sits at x + 330/4 = x + 82.
			markX = x + ((int)app.gchr_x[(int)app.v2_scr_chr] - app.scr_x + 30) / app.mini_map_zoom;
			markY = y + ((int)app.gchr_y[(int)app.v2_scr_chr] - app.scr_y + 30) / app.mini_map_zoom;
			// Bit 2 of sysTim switches the marker colour every 4 frames, which makes it blink.
			if ((app.sysTim >> 2 & 1) != 0) {
				shared_data.fill_tex_no = -1;
				__setColor(app, 16718311);
			} else {
				__setColor(app, 0);
				shared_data.fill_tex_no = -1;
			}
			// The square is one scaled cell wide (60/zoom) and centred on the mark.
			_fillRect(markX - 60 / app.mini_map_zoom / 2, markY - 60 / app.mini_map_zoom / 2, 60 / app.mini_map_zoom, 60 / app.mini_map_zoom);
			__setColor(app, 0);
			shared_data.fill_tex_no = fillTex;
			// The objective is drawn only when the current map is the one in scr_hensu[3708], and
			// only if its cell at (scr_hensu[3709], scr_hensu[3710]) overlaps the mini map view.
			if ((int)app.mapNum == (int)app.scr_hensu[3708]) {
				int objX = (int)app.scr_hensu[3709] * 60;
				int objY = (int)app.scr_hensu[3710] * 60;
				int relX = objX - app.scr_x;
				int relY = objY - app.scr_y;
				if (relX + 60 / app.mini_map_zoom > 0 && relX < app.scr_put_dot_size_x && relY + 60 / app.mini_map_zoom > 0 && relY < app.scr_put_dot_size_y) {
					markX = x + relX / app.mini_map_zoom;
					markY = y + relY / app.mini_map_zoom;
					mini_map_obj_pos_draw(app, markX, markY, 60 / app.mini_map_zoom);
				}
			}
			app.next_sroll_init = srollInit;
			app.view_x = viewX;
			app.view_y = viewY;
			app.scr_now_x = nowX;
			app.scr_now_y = nowY;
			app.scr_put_dot_size_x = dotSizeX;
			app.scr_put_dot_size_y = dotSizeY;
			app.scr_max_x = maxX;
			app.scr_max_y = maxY;
			app.scr_min_x = minX;
			app.scr_min_y = minY;
			app.add_scr_x = addX;
			app.add_scr_y = addY;
			app.add_scr_x_work = addXWork;
			app.add_scr_y_work = addYWork;
			app.scr_x = scrX;
			app.scr_y = scrY;
			app.v2_scr_ofs_x[0] = ofsX[0];
			app.v2_scr_ofs_y[0] = ofsY[0];
			app.v2_scr_ofs_x[1] = ofsX[1];
			app.v2_scr_ofs_y[1] = ofsY[1];
			app.scr_put_size_x = putSizeX;
			app.scr_put_size_y = putSizeY;
		}
	}

	/// <summary>
	/// Draws each view in turn (one, or two when split) between v2_scr_push and v2_scr_pop. It then
	/// draws the mini map, the split divider, the floor number and the top layers. Within a view,
	/// overlay mode 2 is drawn before the characters and modes 1 and 3 after, so characters pass
	/// under tiles at or above the overlay start.
	/// </summary>
	private void gctrl_v2_ctrl_draw(gameSystem.GameLib app) {
		top_draw_chr_init(app);
		int viewIdx = 0;
		while (viewIdx <= (int)app.scr_hensu[290]) {
			app.v2_scr_idx = viewIdx;
			app.v2_scr_chr = (int)app.scr_hensu[291 + viewIdx];
			v2_scr_push(app, viewIdx);
			// Clipping is turned off while zoomed and turned back on before the view is popped.
			if ((double)this.layer_zoom[1] != 1 || this.zoom_normal_flg != 0) {
				this.clip_enable_flg = false;
			}
			// A single view uses the whole screen; a split view is scrolled with half the screen
			// width.
			if (app.scr_hensu[290] == 0) {
				gctrl_scroll_map(app, (int)app.gchr_x[(int)app.v2_scr_chr], (int)app.gchr_y[(int)app.v2_scr_chr], 0, 0, this.screen_width, this.screen_height, 0);
			} else {
				gctrl_scroll_map(app, (int)app.gchr_x[(int)app.v2_scr_chr], (int)app.gchr_y[(int)app.v2_scr_chr], this.screen_width / 2, 0, this.screen_width / 2, this.screen_height, 0);
			}
			this.mini_map_posi_w = this.mini_map_posi;
			if (app.scr_flg[59] == 0) {
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[viewIdx], (int)app.v2_scr_ofs_y[viewIdx], 0);
				char_disp_sub2(app);
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[viewIdx], (int)app.v2_scr_ofs_y[viewIdx], 2);
				SprReqSort(0, (int)shared_data.spr_req_cnt);
				SprReqTrans(0, (int)shared_data.spr_req_cnt, 1);
				cobweb_draw(app);
				ImageEffect.Draw();
				char_disp(app);
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[viewIdx], (int)app.v2_scr_ofs_y[viewIdx], 1);
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[viewIdx], (int)app.v2_scr_ofs_y[viewIdx], 3);
				char_disp_sub(app);
				// The walk target marker shows only for a non-negative position and a talk id
				// other than 9999. Its alpha pulses between 100 and 50 over 40 frames (10 steps of
				// 4).
				if ((int)app.ply_next_pos_disp_x >= 0 && (int)app.ply_next_pos_disp_y >= 0 && (int)app.ply_next_talk_id != 9999) {
					int markX = (int)app.ply_next_pos_disp_x - app.scr_x + (int)app.map_write_ofx + (int)app.map_stop_err_ofx - this.screen_ofx;
					int markY = (int)app.ply_next_pos_disp_y - app.scr_y + (int)app.map_write_ofy - this.screen_ofy;
					draw_ptn_sub2(app, 145, markX + 4, markY + 32, 100, 100, 0, 100 - this.mark_alpha_tbl[app.sysTim / 4 % 10], 100, 0, 0, 0, 0, 0, 0);
				}
				// Queued sprites are flushed with sys_flag_3gs cleared, and the flag is then
				// restored for later drawing.
				if (shared_data.sys_flag_3gs != 0) {
					int saved3gs = (int)shared_data.sys_flag_3gs;
					shared_data.sys_flag_3gs = 0;
					SprReqSort(0, (int)shared_data.spr_req_cnt);
					SprReqTrans(0, (int)shared_data.spr_req_cnt, 1);
					shared_data.sys_flag_3gs = saved3gs;
				}
				fukidasi_draw(app);
				map_top_obj_chk(app);
				map_top_obj_draw(app);
				top_draw_chr_disp(app);
				SprReqSort(0, (int)shared_data.spr_req_cnt);
				SprReqTrans(0, (int)shared_data.spr_req_cnt, 1);
				this.mini_map_posi = -1;
			} else {
				// When scr_flg[59] is set, no map is drawn for the view and only a 1 by 1 fill is
				// made.
				__setColor(app, 0);
				_fillRect(0, 0, 1, 1);
			}
			if ((double)this.layer_zoom[1] != 1 || this.zoom_normal_flg != 0) {
				this.clip_enable_flg = true;
			}
			v2_scr_pop(app, viewIdx);
			viewIdx++;
		}
		if (app.gamPha != 41) {
			// The mini map is drawn outside phase 41 and only when scr_hensu[301] is 0. It also
			// needs phase 13 to have no open menu and scr_flg[56] clear, and it needs no lock or
			// message wait unless scr_hensu[3] is 39, 40, 26 or 27.
			if (app.mnuFlg == 0 && app.scr_flg[56] == 0 || app.gamPha != 13) {
				if (app.scr_hensu[301] == 0) {
					if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 || (int)app.scr_hensu[3] == 39 || (int)app.scr_hensu[3] == 40 || (int)app.scr_hensu[3] == 26 || (int)app.scr_hensu[3] == 27) {
						// With a split screen, the views are pushed in reverse order, and the mini
						// map is drawn only for the view that follows the player.
						if (app.scr_hensu[290] > 0) {
							viewIdx = (int)app.scr_hensu[290];
							while (viewIdx >= 0) {
								app.v2_scr_idx = viewIdx;
								app.v2_scr_chr = (int)app.scr_hensu[291 + viewIdx];
								v2_scr_push(app, viewIdx);
								if ((int)app.v2_scr_chr == (int)app.plyIdx) {
									mini_map_draw(app);
								}
								v2_scr_pop(app, viewIdx);
								viewIdx--;
							}
						} else {
							mini_map_draw(app);
						}
					}
				}
			}
		}
		// The split divider is a 2 pixel white bar centred on view 1's left edge.
		if (app.scr_hensu[290] != 0) {
			__setColor(app, 16777215);
			_fillRect((int)app.v2_scr_ofs_x[1] - 1, (int)app.v2_scr_ofs_y[1], 2, (int)app.v2_scr_put_dot_size_y[1]);
		}
		map_floor_num_sp_get(app);
		if ((int)app.map_floor_num_flo != 0) {
			map_floor_num_draw(app);
		}
		req_flush(1);
		g2d_req_init(this.layer_zoom[this.cam_layer]);
		map_top_obj_draw2(app);
		top_half_draw(app);
	}

	/// <summary>
	/// Loads view idx's saved scroll state into the working fields that the scroll and draw
	/// functions use; gctrl_v2_scr_pop stores it back.
	/// </summary>
	private void gctrl_v2_scr_push(gameSystem.GameLib app, int idx) {
		app.add_scr_x = app.v2_add_scr_x[idx];
		app.add_scr_y = app.v2_add_scr_y[idx];
		app.scr_x = app.scr_y = -1;
		app.scr_now_x = (int)app.v2_scr_x[idx];
		app.scr_now_y = (int)app.v2_scr_y[idx];
		app.scr_x = app.v2_old_scr_x[idx];
		app.scr_y = app.v2_old_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = (int)app.v2_scr_max_x[idx];
		app.scr_max_y = (int)app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = (int)app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = (int)app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = (int)app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = (int)app.v2_scr_ofs_y[idx];
	}

	/// <summary>
	/// Writes the working scroll state back to view idx. scr_now goes to both v2_scr and
	/// v2_scr_now, and push reads v2_scr back into scr_now.
	/// </summary>
	private void gctrl_v2_scr_pop(gameSystem.GameLib app, int idx) {
		app.v2_old_scr_x[idx] = app.scr_x;
		app.v2_old_scr_y[idx] = app.scr_y;
		app.v2_scr_x[idx] = app.scr_now_x;
		app.v2_scr_y[idx] = app.scr_now_y;
		app.v2_add_scr_x[idx] = app.add_scr_x;
		app.v2_add_scr_y[idx] = app.add_scr_y;
		app.v2_scr_now_x[idx] = app.scr_now_x;
		app.v2_scr_now_y[idx] = app.scr_now_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
	}

	private void gctrl_v2_scr_stop_set(gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	/// <summary>
	/// The view layout is rewritten unless map_continue_flg is 0 and bit 2048 of scr_hensu[4000] is
	/// set. The view's scroll origin is always reset to the character's position.
	/// </summary>
	private void gctrl_v2_scr_data_set(gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y) {
		if ((int)app.map_continue_flg != 0 || ((int)app.scr_hensu[4000] & 2048) == 0) {
			app.scr_hensu[291 + idx] = (short)chr;
			app.v2_scr_put_size_x[idx] = put_x;
			app.v2_scr_put_size_y[idx] = put_y;
			app.v2_scr_put_dot_size_x[idx] = put_dot_x;
			app.v2_scr_put_dot_size_y[idx] = put_dot_y;
			app.v2_scr_ofs_x[idx] = ofs_x;
			app.v2_scr_ofs_y[idx] = ofs_y;
		}
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
	}

	/// <summary>
	/// Returns 1 only when chr follows view 1 and not view 0; the split flag is not checked.
	/// </summary>
	private int gctrl_v2_chr_view_idx_get(gameSystem.GameLib app, int chr) {
		if ((int)app.scr_hensu[292] == chr && (int)app.scr_hensu[291] != chr) {
			return 1;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Returns the first view whose area, widened by 60 pixels up and left, overlaps the
	/// character's box, or -1. For example, a character at x 100 with size 60 overlaps a view
	/// starting at x 150.
	/// </summary>
	private int gctrl_v2_chr_view_idx_area_get(gameSystem.GameLib app, int chr) {
		int viewIdx;
		int chrX = (int)app.gchr_x[chr];
		int chrY = (int)app.gchr_y[chr];
		int sizeX = (int)app.gchr_atr_size_x[chr];
		int sizeY = (int)app.gchr_atr_size_y[chr];
		for (viewIdx = 0; viewIdx <= (int)app.scr_hensu[290]; viewIdx++) {
			if (chrX + sizeX > (int)app.v2_scr_x[viewIdx] - 60 && chrX < (int)app.v2_scr_x[viewIdx] + (int)app.v2_scr_put_dot_size_x[viewIdx] && chrY + sizeY > (int)app.v2_scr_y[viewIdx] - 60 && chrY < (int)app.v2_scr_y[viewIdx] + (int)app.v2_scr_put_dot_size_y[viewIdx]) {
				return viewIdx;
			}
		}
		return -1;
	}

	/// <summary>
	/// Recentres the scroll limits and origin on character num. With one view it also makes num
	/// view 0's character. When split, it updates only the view that already follows num, and does
	/// nothing if neither view does.
	/// </summary>
	private void gctrl_char_view_change(gameSystem.GameLib app, int num) {
		gctrl_map_stop_set(app, app.gchr_x[num], app.gchr_y[num]);
		if (app.scr_hensu[290] == 0) {
			gctrl_scroll_base_pos_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num]);
			app.v2_scr_x[0] = app.scr_now_x;
			app.v2_scr_y[0] = app.scr_now_y;
			app.scr_hensu[291] = (short)num;
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		} else {
			for (int viewIdx = 0; viewIdx < 2; viewIdx++) {
				if ((int)app.scr_hensu[291 + viewIdx] == num) {
					gctrl_scroll_base_pos_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num]);
					app.v2_scr_x[viewIdx] = app.scr_now_x;
					app.v2_scr_y[viewIdx] = app.scr_now_y;
					gctrl_v2_scr_stop_set(app, viewIdx, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
					break;
				}
			}
		}
		// next_sroll_init is raised by 5 rather than set, so it keeps any count already pending.
		app.next_sroll_init += 5;
	}

	/// <summary>
	/// Returns 0 for view 0's character, 1 only when split for view 1's character, and -1
	/// otherwise; a character that both views follow gives 0.
	/// </summary>
	private int gctrl_v2_chr_view_chk(gameSystem.GameLib app, int chr) {
		if ((int)app.scr_hensu[291] == chr) {
			return 0;
		} else if ((int)app.scr_hensu[290] == 1 && (int)app.scr_hensu[292] == chr) {
			return 1;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Resets per-map player, character, menu, warp and effect state before a map starts.
	/// </summary>
	private void gctrl_gchr_init(gameSystem.GameLib app) {
		gchr_rinsetu_idx = -1;
		app.move_masu_flg = 0;
		app.chr_disp_off_y = 0;
		app.chr_disp_off_x = 0;
		app.omori_wit_old = app.omori_wit = -1;
		app.not_worp_dialog_flg = 0;
		int idx = 0;
		while (idx < 8) {
			app.itemDspCnt[idx] = 0;
			idx++;
		}
		idx = 0;
		while (idx < 1) {
			app.tama_flg[idx] = 0;
			idx++;
		}
		ply_efe_draw_clr(app);
		app.sikake_idx_max = 0;
		app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = 0;
		app.mst_idx_sta = 0;
		app.mst_idx_max = -1;
		app.brk_idx_sta = 0;
		app.brk_idx_max = -1;
		app.flo_idx_max = 0;
		app.flo_ply_sub_flg = 0;
		app.scr_flg[15] = 0;
		app.iniMesFlg = 0;
		app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
		app.mnuFlg = 0;
		app.plyDth = 0;
		app.magSelFlg = 0;
		app.squ_hit_cnt = 0;
		app.brkChrIdx = -1;
		app.item_chk_cnt = 1;
		idx = 0;
		while (idx < 2) {
			app.ply_rep_pos_flg[idx] = 0;
			idx++;
		}
		idx = 0;
		while (idx < 190) {
			app.gchr_flg[idx] = 0;
			app.gchr_flg2[idx] = 0;
			idx++;
		}
		app.draw_chr_zoom = 100;
		// The character draw line is the screen height rounded up to a whole cell; for example,
		// 544 becomes 600.
		app.draw_chr_line = (short)((this.screen_height + 59) / 60 * 60);
		app.draw_fall_line = 0;
		app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (short)((this.screen_height + 59) / 60 * 60);
		app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
		app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
		app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
		app.pshChr = app.pshCnt = -1;
		app.eveChrCnt = 0;
		app.tboxIdx = -1;
		app.mov_vec = app.mov_joy_old = 0;
		move_chr_init(app);
		// The backed-up walk end flag is taken over once and the backup is then cleared.
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;
		int mapX;
		for (mapX = 0; mapX < (int)app.map_size_x; mapX++) {
			for (int mapY = 0; mapY < (int)app.map_size_y; mapY++) {
				// Clears bit 0x2000 in every cell of the map.
				app.map_data[mapX][mapY] &= -8193;
			}
		}
		app.next_sroll_init = 2;
		app.scr_x = app.scr_y = -9999;
		app.map_jamp_flg = true;
		app.add_scr_x = app.add_scr_y = 0;
		app.ply_sub_jmp_flg_wait = 0;
		app.ply_buf_chk = 0;
		app.ply_sub_num = app.ply_sub_jmp_flg = app.ply_sub_mov_flg = app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = 0;
		app.ply_act_flg = app.ply_act_num = -1;
		app.old_ply_act_num = -1;
		app.ply_efe_dis = 0;
		app.chr_eve_num = app.chr_eve_num_sub = -1;
		app.ply_jmp_cnt = 0;
		app.ply_hit_mst = 0;
		app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
		app.chr_eve_fal_siz = 0;
		// Effect 5 is kept across this reset; every other effect is cleared.
		if ((int)app.ply_efe_num != 5) {
			app.ply_efe_num = app.ply_efe_cnt = -1;
			app.ply_efe_level = 0;
			app.ply_efe_vec = 0;
		}
		app.mag_atk_cnt = 0;
		app.not_mag_cnt = 0;
		app.worp_chr_idx = -1;
		app.ship_chr_idx = -1;
		app.ship_ori_idx = -1;
		app.bomb_chr_idx = -1;
		app.bom_act_pha = 0;
		app.flo_start_idx = get_map_item_num2(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], 0);
		app.lif_thw_flg = 0;
		app.mst_eve_suc = 0;
		app.mst_eve_cnt = 0;
		for (idx = 0; idx < 20; idx++) {
			app.mst_eve_pat[idx] = (sbyte)0;
		}
		for (idx = 0; idx < 10; idx++) {
			app.brk_hit_atr[idx] = 0;
			app.brk_hit_cnt[idx] = 0;
		}
		for (idx = 0; idx < 120; idx++) {
			app.worp_flg[idx] = 0;
		}
		app.bk_talk_id = -1;
		app.now_hit_worp_idx = -1;
		app.now_hit_chr_num = -1;
		app.worpMukiSub = -1;
		app.worpPosXSub = app.worpPosYSub = -1;
		app.worpPosAddX = app.worpPosAddY = 0;
		ply_npc_init(app);
		app.worp_name_bk = -1;
		app.worp_bit_bk = -1;
		ply_next_pos_init(app);
		app.top_chg_flg = (sbyte)0;
		app.top_chg_x = -1;
		app.top_chg_y = -1;
		app.yuka_dam_posx = -1;
		app.yuka_dam_posy = -1;
		app.yuka_dam_ptn = -1;
		// Pending floor damage set in scr_hensu[1082..1084] is moved into the app fields and
		// consumed by zeroing scr_hensu[1082].
		if ((int)app.scr_hensu[1082] > 0) {
			app.yuka_dam_posx = app.scr_hensu[1083];
			app.yuka_dam_posy = app.scr_hensu[1084];
			app.yuka_dam_ptn = app.scr_hensu[1082];
			app.scr_hensu[1082] = (short)0;
		}
		// An active talk releases its character's talk flag before the id is cleared.
		if ((int)app.gchr_talk_id != -1) {
			app.gchr_talk_flg[(int)app.gchr_talk_id] = (sbyte)-1;
			app.gchr_talk_id = (sbyte)-1;
		}
		this.cntPlayMoveStop = 0;
	}

	private void gctrl_game_init(gameSystem.GameLib app) {
		sys_dialog_ctrl_init(app);
		app.mst_lok_fall = (sbyte)0;
		app.map_png_num = -1;
		app.worpMuki2 = 3;
		app.local_map_jmp = (sbyte)0;
		app.chr_make_pos_typ = (sbyte)0;
	}

	/// <summary>
	/// Places character num, and when chr_make_pos_typ is 1 it uses the warp position instead. The
	/// position is snapped to the move grid, copied into every position field and recorded per
	/// character with its map code in scr_hensu.
	/// </summary>
	private void gctrl_play_make(gameSystem.GameLib app, int num) {
		int posX = (int)app.gchr_x[num];
		int posY = (int)app.gchr_y[num];
		if ((int)app.chr_make_pos_typ == 1) {
			posX = app.worpPosX;
			posY = app.worpPosY;
		}
		// The position type is used once and reset, so the next character is placed at its own
		// position.
		app.chr_make_pos_typ = (sbyte)0;
		// Snaps to the move step of 60/cel_move_cnt pixels; for example, a step of 15 turns 137
		// into 135.
		posX = posX / (60 / (int)cel_move_cnt) * (60 / (int)cel_move_cnt);
		posY = posY / (60 / (int)cel_move_cnt) * (60 / (int)cel_move_cnt);
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short)posX;
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short)posY;
		if (num == (int)app.plyIdx) {
			app.ply_sub_num = 189;
		}
		// The movement position is stored in 16.16 fixed point.
		app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
		app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
		app.ply_fmov_muki[num] = app.gchr_muki[num];
		// Packs the low 6 bits of map number scr_hensu[299], shifted left 2, with scr_hensu[300];
		// for example, map 17 and sub 1 give 69.
		int mapCode = ((int)app.scr_hensu[299] & 63) << 2 | (int)app.scr_hensu[300];
		app.scr_hensu[3730 + num] = (short)mapCode;
		app.scr_hensu[3732 + num] = app.gchr_x[num];
		app.scr_hensu[3734 + num] = app.gchr_y[num];
	}
}
