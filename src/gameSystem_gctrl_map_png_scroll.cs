/*
 * Loads one map place's data and images and keeps the scrolling view over it. gctrl_map_png_set
 * reads the attribute file and renumbers the tile codes into app.chgWlk, with the group bounds in
 * app.atrWlk. gctrl_map_ptn_tbl_get then uses chgWlk to turn raw tile numbers into map_data, while
 * the other *_get methods fill heights, scroll stop rectangles and warps from map_data_read into
 * app. gctrl_map_stop_set turns a stop rectangle into the scroll limits scr_min/scr_max.
 * gctrl_scroll_map sets the target scroll scr_now and raises map_rewrite_flg, and
 * gctrl_scr_map_write then moves the drawn scroll scr_x toward that target in limited steps and
 * draws the map.
 */
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{

	// Field character patterns, six values each: source x, y, width, height and the anchor x, y
	// drawn at the character's position (gameSystem_gchr_setup_draw_chr.cs draw_chr). One 60 px cell.
	short[] chr_ptn = { 0, 0, 60, 60, 0, 0 };

	// Per map file set (map_file_tbl_idx_get): the attribute file, the map image (slot 50), the
	// tile sheet (slot 51, 17 columns of 60 px cells) and the mini map (slot 57). The maps shipped
	// (0-2 and 17) share one set.
	string[][] map_atr_file_table = {
		new string[] { "map_atr", "map_img", "map_chip", "map_mini" },
		new string[] { "map_atr", "map_img", "map_chip", "map_mini" },
		new string[] { "map_atr", "map_img", "map_chip", "map_mini" },
		null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new string[] { "map_atr", "map_img", "map_chip", "map_mini" },
	};
	// Areas (places) of each map: the steps of map_dat_tbl (gameSystem_map_load_scroll.cs), so that gctrl_map_idx_get and
	// map_idx_get give the same area.
	sbyte[] map_pla_cnt_tbl = { 6, 6, 6, 6, 6, 6, 2, 6, 6, 6, 6, 2, 6, 6, 6, 6, 6, 2, 6, 6, 6, 6, 6, 2, 6 };
	// Field of map_worp that byte j of an 11-byte map warp record goes to (the fields in file
	// order: x, y, facing, width, height, height level, target x, target y, unused, target width,
	// target height; gameSystem_scr_make_mov_ctrl.cs worp_make_ctrl).
	short[] worp_data_get_tbl = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
	// {map << 2 | place, file set} pairs for places that use another file set; none.
	short[][] map_file_chg_tbl = { new short[] { -1, -1 } };


	/// <summary>
	/// Draws one cell of the tile sheet (slot 51) at screen x, y, skipping cells wholly left of,
	/// above or below the visible area. The sheet is read as rows of map_haba cells of 60 px: with
	/// map_haba 17 and idx 40, column 6 and row 2 give source 360 + ofsx, 120 + ofsy.
	/// </summary>
	private void drawImageMapUP(gameSystem.GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy) {
		int kx;
		int ky;
		int dat_x;
		int dat_y;
		int ox = -this.screen_ofx;
		int oy = -this.screen_ofy;
		int oy2 = app.scr_put_dot_size_y;
		// Under zoom or zoom_normal_flg the visible bounds widen by half the screen size to the
		// left, top and bottom.
		if (this.layer_zoom[1] != 1 || this.zoom_normal_flg != 0) {
			ox = -this.screen_ofx - this.screen_width / 2;
			oy = -this.screen_ofy - this.screen_height / 2;
			oy2 = app.scr_put_dot_size_y + this.screen_height / 2;
		}
		// A negative idx draws nothing.
		if (idx < 0 || x + szx < ox) return;
		if (x + szx < ox || y >= oy2 || y + szy < oy) return;
		kx = idx % app.map_haba;
		ky = idx / app.map_haba;
		dat_x = kx * 60 + ofsx;
		dat_y = ky * 60 + ofsy;
		SprReq(this.shared_data.all_img[51], x, y, dat_x, dat_y, szx, szy, 0, 0, 100, 100, 0, y, 0);
		return;
	}
	/// <summary>
	/// Looks up which image slot pattern ptn lives in through app.all_idx and draws it with zoom
	/// percent.
	/// </summary>
	private void draw_ptn_zoom(gameSystem.GameLib app, int ptn, int x, int y, int zoom) {
		int img = (int)app.all_idx[ptn];
		draw_ptn_sub(app, ptn, x, y, img, zoom);
		return;
	}
	/// <summary>
	/// Draws nothing when the image slot has not been loaded (-1).
	/// </summary>
	private void draw_ptn_sub(gameSystem.GameLib app, int ptn, int x, int y, int img, int zoom) {
		int ptn_work;
		int ox;
		int oy;
		int cx;
		int cy;
		int zoom_work;
		if (this.shared_data.all_img[img] == -1) {
			return;
		}
		// app.all_ptn holds four values per pattern: source x, y, width and height.
		ptn_work = ptn * 4;
		// The source rectangle is divided by the whole-number part of zoom / 100, while zoom
		// itself is passed to SprReq twice. With zoom 200, a 40 px wide pattern reads 20 px of
		// source.
		zoom_work = zoom / 100;
		ox = (int)(app.all_ptn[ptn_work + 0] / zoom_work);
		oy = (int)(app.all_ptn[ptn_work + 1] / zoom_work);
		cx = (int)(app.all_ptn[ptn_work + 2] / zoom_work);
		cy = (int)(app.all_ptn[ptn_work + 3] / zoom_work);
		SprReq(this.shared_data.all_img[img], x, y, ox, oy, cx, cy, 0, 0, zoom, zoom, 0, -1, 0);
	}
	//キャラパターンの幅を求める 
	int get_chr_ptn_width(gameSystem.GameLib app, int pat) {
		int ptn;
		int w;
		ptn = pat * 4;
		// Reads the low byte of the width entry and doubles it: pattern 0 reads chr_ptn[2] = 60
		// and returns 120.
		w = (this.chr_ptn[ptn + 2]&0xff) * 2; //width
		return w;
	}
	//キャラパターンの高さを求める 
	int get_chr_ptn_height(gameSystem.GameLib app, int pat) {
		int ptn;
		int h;

		ptn = pat * 4;
		// Same for the height entry: pattern 0 reads chr_ptn[3] = 60 and returns 120.
		h = (this.chr_ptn[ptn + 3]&0xff) * 2; //height
		return h;
	}

	/// <summary>
	/// Turns map and place into one running area index by adding the place counts of all earlier
	/// maps: map 2, place 3 gives 6 + 6 + 3 = 15. Every map_data_read call below passes this index.
	/// </summary>
	private int gctrl_map_idx_get(gameSystem.GameLib app, int map_no, int pla_no) {
		int ret;
		int i;
		ret = 0;
		for (i = 0; (i < map_no) && (i < 29); i++) {
			ret += this.map_pla_cnt_tbl[i];
		}
		ret += pla_no;
		return ret;
	}
	private void gctrl_map_stop_get(gameSystem.GameLib app, int map_no, int pla_no) {
		int ret;
		int i;
		int j;
		int p;

		// Data kind 3 holds the scroll stop rectangles: a count byte, then four 2-byte values per
		// rectangle, in cells.
		ret = this.map_data_read(app, 3, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);

		app.map_stop_no = (sbyte)pla_no;
		app.scr_stop_cnt = 0;
		if (ret > 0) {
			app.scr_stop_cnt = app.any_buff[0];
			// Records are only read for counts up to 50.
			if (app.scr_stop_cnt <= 50) {
				p = 1;
				for (i = 0; i < app.scr_stop_cnt; i++) {
					for (j = 0; j < 4; j++) {
						app.scr_stop[i][j] = (short)this.bdat_get(app, app.any_buff, p, 2);
						// Cells to pixels: a stored 3 becomes 180.
						app.scr_stop[i][j] = (short)(app.scr_stop[i][j] * 60);
						p += 2;
					}
				}
			}
		}
		// -1 marks that no rectangle has been chosen yet; gctrl_map_stop_set picks one.
		app.scr_stop_idx = -1;
	}
	/// <summary>
	/// Finds the first stop rectangle holding x, y and leaves the limits unchanged. Entries
	/// [0]..[2] are the x range and [1]..[3] the y range, each excluding its upper end. No match
	/// leaves index 0, the same as a match on the first rectangle.
	/// </summary>
	private void gctrl_map_stop_set_sub(gameSystem.GameLib app, short x, short y) {
		int i;

		app.scr_stop_idx = 0;
		for (i = 0; i < app.scr_stop_cnt; i++) {
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2]) {
				if (y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
					app.scr_stop_idx = i;
					return;
				}
			}
		}
	}
	//スクロール移動制限座標取得 
	private void gctrl_map_stop_set(gameSystem.GameLib app, short x, short y) {
		// Like gctrl_map_stop_set_sub, but also makes the found rectangle the scroll limits.
		int i;

		app.scr_stop_idx = 0;

		for (i = 0; i < app.scr_stop_cnt; i++) {
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2]) {
				if (y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
					app.scr_stop_idx = i;
					app.scr_min_x = app.scr_stop[i][0];
					app.scr_min_y = app.scr_stop[i][1];
					app.scr_max_x = app.scr_stop[i][2];
					app.scr_max_y = app.scr_stop[i][3];
					break;
				}
			}
		}
		// Outside every rectangle, or with none loaded, the whole map is the limit: a 40 by 30
		// cell map gives 2400 by 1800 px.
		if (i >= app.scr_stop_cnt) {
			app.scr_min_x = app.scr_min_y = 0;
			app.scr_max_x = app.map_size_x * 60;
			app.scr_max_y = app.map_size_y * 60;
		}
	}
	private void gctrl_map_worp_get(gameSystem.GameLib app, int map_no, int pla_no) {
		int ret;
		int i;
		int j;
		int p;
		int work;

		// Data kind 4 holds the warps: a count byte, then 11 bytes per warp in the order described
		// at worp_data_get_tbl.
		ret = this.map_data_read(app, 4, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_worp_make_flg = 0;
		app.map_worp_cnt = 0;
		if (ret > 0) {
			app.map_worp_cnt = app.any_buff[0];
			// Counts above 102 leave map_worp unread.
			if (app.map_worp_cnt <= 102) {
				p = 1;
				for (i = 0; i < app.map_worp_cnt; i++) {
					for (j = 0; j < 11; j++) {
						work = this.worp_data_get_tbl[j];
						// A negative table entry would drop that byte while p still steps past it,
						// keeping the records aligned.
						if (work >= 0) {
							app.map_worp[i][work] = app.any_buff[p];
							work++;
						}
						p++;
					}
				}
			}
		}
	}
	//地面高さ取得 
	private void gctrl_map_height_get(gameSystem.GameLib app, int map_no, int pla_no) {
		int ret;
		int p;
		int x;
		int y;
		int split_flg;
		int h = 14;
		int width;
		int height;
		int buff;

		ret = 0;
		p = 0;
		width = height = 0;
		// Retries the read of kind 7 up to 50 failed times; if all fail, width and height stay 0
		// and no heights are written.
		while (ret == 0) {
			if (p >= 50) {
				break;
			}
			ret = this.map_data_read(app, 7, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if (ret > 0) {
				width = (short)(app.any_buff[0]&0xff);
				height = (short)(app.any_buff[1]&0xff);
			}
			else {
				p++;
			}
		}
		buff = 0;
		p = 2;
		split_flg = 0;

		// Heights are packed two per byte, high nibble first. split_flg runs on across rows, so
		// with an odd width a row can end on the high nibble of a byte whose low nibble starts the
		// next row.
		for (y = 0; y < height; y++) {
			for (x = 0; x < width; x++) {
				if ((split_flg%2) ==0) {
					buff = (app.any_buff[p++]&0xff);
					h = buff >> 4;
				}
				else {
					h = buff & 0xf;
				}
				split_flg++;

				// A stored 0 means the default 14: byte 0x30 gives 3 for one cell and 14 for the
				// next.
				if (h == 0) {
					h = 14;
				}
				app.map_dat_height[x][y] = (sbyte)h;
			}
		}
	}
	//地面タイル番号テーブル取得 
	private void gctrl_map_ptn_tbl_get(gameSystem.GameLib app, int map_no, int pla_no) {
		int ret;
		int p;
		int x;
		int y;
		int w;

		ret = 0;
		p = 0;
		while (ret == 0) {
			if (p >= 50) {
				break;
			}
			// Kind 0 is the tile number table: bytes 0 and 2 give the map width and height in
			// cells, and tile numbers start at byte 4.
			ret = this.map_data_read(app, 0, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
			if (ret > 0) {
				app.map_size_x = (short)(app.any_buff[0]&0xff);
				app.map_size_y = (short)(app.any_buff[2]&0xff);
			}
			else {
				p++;
			}
		}
		w = 4;
		for (y = 0; y < app.map_size_y; y++) {
			for (x = 0; x < app.map_size_x; x++) {
				// Each tile is a 2-byte little-endian number, stored x-fastest within each row:
				// bytes 0x05 0x01 give 261.
				app.map_data_put[x][y] = ((app.any_buff[w + 1]&0xff) << 8) | (app.any_buff[w]&0xff);
				// 65535 takes chgWlk[1499], and numbers 1500 and up are logged and leave map_data
				// as it was. The rest go through chgWlk as built by gctrl_map_png_set for this
				// map.
				if ( app.map_data_put[x][y] == 65535) {
					app.map_data[x][y] = app.chgWlk[1499];
				}
				else if ( app.map_data_put[x][y] >= 1500) {
					Debug.LogError("Basic MAP Parts err ="+x+" "+y+" "+ app.map_data_put[x][y]);
				}
				else {
					app.map_data[x][y] = app.chgWlk[app.map_data_put[x][y]];
				}
				w += 2;
			}
		}
	}
	/// <summary>
	/// Picks the file set row of map_atr_file_table for a place. The key packs map and place as map
	/// &lt;&lt; 2 | place, so map 17 place 1 gives 69. The scan stops at the -1 row, and with no
	/// match the map number itself is the row.
	/// </summary>
	private int map_file_tbl_idx_get(gameSystem.GameLib app, int map_no, int pla_no) {
		int ret;
		int i;
		int key;

		ret = map_no;
		key = (map_no << 2) | pla_no;
		for (i = 0; this.map_file_chg_tbl[i][0] != -1; i++) {
			if (key == this.map_file_chg_tbl[i][0]) {
				ret = this.map_file_chg_tbl[i][1];
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Loads the attribute file and images for a place and renumbers its tiles so that tiles with
	/// the same attribute code get consecutive numbers. sys_flag_3gs is cleared and sys_spc_col_flg
	/// set to 2 for the load, and both are put back at the end.
	/// </summary>
	private void gctrl_map_png_set(gameSystem.GameLib app, int map_no, int pla_no) {
		int i;
		int j;
		int k;
		int p;
		int n;
		int work2;
		int work;
		int idx;
		int sub_idx;
		int backup;
		short werk;
		short chgWlkstart;

		//クモの糸は有効にする 
		GSYS.route_ctrl_init(1);

		this.game_q_save_wait = 3;

		app.scr_loop_flg = 0;
		// Map 0 and below scroll in a loop (see gctrl_scroll_map).
		if (map_no <= 0) {
			app.scr_loop_flg = 1;
		}

		backup = this.shared_data.sys_flag_3gs;
		this.shared_data.sys_flag_3gs = 0;
		this.shared_data.sys_spc_col_flg = 2;

		app.mini_map_wait = 0;
		this.kumo_stop = 0;

		idx = map_file_tbl_idx_get(app, map_no, pla_no);
		app.map_png_num = (sbyte)idx;
		sub_idx = 0;

		Iimage_free(50);

		// Attribute codes in the order their groups are numbered; -1 ends the list.
		int[] set_work_tbl = new int[]{23,0,2,21,3,4,5,6,7,1,20,22,8,9,10,11,12,13,14,15,16,17,18,19,-1 };
		i = 0;
		p = 0;
		// The attribute file holds a 123-byte head and then one attribute byte per tile number; i
		// becomes the count of those bytes.
		n = file_cash_set(map_atr_file_table[idx][0]);
		if (n != -1) {
			k = file_cash_size_get(n);
			p = 123;
			i = k - 123;
		}

		app.chgWlkCnt = 0;

		// Resets all 1500 entries. Since chgWlkCnt rises with j, tile j gets byte 123 + j, and
		// chgWlk stays -1 past the end of the file or when it is absent.
		for (j = 0; j < 1500; j++) {
			app.atrWlk[j] = 0;
			app.atrWlkCnt[j] = 0;
			app.chgWlk[j] = -1;
			if (n != -1 && j < i) {
				app.chgWlk[app.chgWlkCnt] = (short)(this.file_cash_buff_get(n)[p + j] & 0xff);
				app.chgWlkCnt++;
			}
		}
		i = 0;
		// Renumbering pass: for each code, every tile with that code or code + 34 gets the next
		// number i. 0x8000 marks a tile as done (the short is then negative, so no later code
		// matches it), and 0x4000 marks the + 34 form. Example: bytes 23, 0, 57 for tiles 0-2 give
		// tile 0 → 0x8000 and tile 2 → 1 | 0xC000, then tile 1 → 2 | 0x8000; atrWlk[23] = 2 and
		// atrWlk[0] = 2.
		for (j = 0; set_work_tbl[j] != -1; j++) {
			int id0;
			work2 = set_work_tbl[j];
			work = work2 + 34;
			k = 0;
			id0 = -1;
			app.atrWlk[work2] = 0;
			app.atrWlkCnt[work2] = 0;
			for (p = 0; p < 1500; p++) {
				if (app.chgWlk[p] == work2 || app.chgWlk[p] == work) {
					// When code 1 left atrWlk[1] at 0, it takes the first number of the code 20
					// group, if that is above 0.
					if (work2 == 20) {
						if (app.atrWlk[1] == 0) {
							if(i > 0){
								app.atrWlk[1] = (short)i;
							}
						}
					}
					if (id0 == -1) {
						id0 = i;
					}
					if (app.chgWlk[p] == work) {
						app.chgWlk[p] = (short)(i | 0x8000 | 0x4000);
					}
					else {
						app.chgWlk[p] = (short)(i | 0x8000);
					}
					k++;
					i++;
				}
			}
			// Each group records its tile count and, for most codes, its last number. Code 23
			// keeps its first number in atrWlkStiStart and one past its last in atrWlk.
			if (k > 0) {
				switch (work2) {
				case 23:
					app.atrWlkStiStart = (short)id0;
					app.atrWlk[work2] = (short)i;
					break;
				case 22:
					app.atrWlk[work2] = (short)(i - 1);
					break;
				case 20:
				case 21:
					app.atrWlk[work2] = (short)(i - 1);
					break;
				case 8:
				case 9:
				case 10:
				case 11:
					app.atrWlk[work2] = (short)(i - 1);
					break;
				case 1:
					app.atrWlk[work2] = (short)(i - 1);
					break;
				default:
					app.atrWlk[work2] = (short)(i - 1);
					break;
				}
				app.atrWlkCnt[work2] = (short)(k);
			}
			else {
				// An empty code 22 group takes the next free number, so atrWlk[22] + 1 still gives
				// a start for the fill of codes 8 to 19 below.
				if (work2 == 22) {
					if (id0 != -1) {
						app.atrWlk[work2] = (short)(id0);
					}
					else {
						app.atrWlk[work2] = (short)(i);
					}
				}
			}
		}
		// Groups left at 0 borrow a neighbour's bound. Code 21 takes one below code 3's, then code
		// 7's, then 1499. Code 20 takes code 7's, then 21's. Code 1 takes 20's, falling back to
		// code 0's when that is 1499.
		if (app.atrWlk[21] == 0) {
			app.atrWlk[21] = (short)(app.atrWlk[3] - 1);
			if (app.atrWlk[21] <= 0) {
				app.atrWlk[21] = app.atrWlk[4 + 3];
				if (app.atrWlk[21] == 0) {
					app.atrWlk[21] = 1500 - 1;
				}
			}
		}
		if (app.atrWlk[20] == 0) {
			app.atrWlk[20] = app.atrWlk[4 + 3];
			if (app.atrWlk[20] == 0) {
				app.atrWlk[20] = app.atrWlk[21];
			}
		}
		if (app.atrWlk[1] == 0) {
			app.atrWlk[1] = app.atrWlk[20];
			if (app.atrWlk[1] == 1500 - 1) {
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		//1Fからのワラクモ最適化（赤ワラクモを生成しない為、状態１のチャットをなくしてIdle（１段目）と逃げ（２段目）のみにする）
		//「大きい」の地面一段、二段目が生成されないように
		if (app.atrWlkCnt[3] > 0 && app.atrWlkCnt[1]==0 ) {
			if (app.atrWlk[1] > app.atrWlk[3]) {
				app.atrWlk[1] = app.atrWlk[0];
			}

			//「大きい」の天井一段目が生成されないように
			if (app.atrWlkCnt[21] == 0 && app.atrWlk[21] > app.atrWlk[0] ) {
				app.atrWlk[21]= app.atrWlk[0];
			}
		}
		//「時」の地面二段目が無い場合は「時」の一段目で上書きするように
		if (app.atrWlk[2] == 0) {
			app.atrWlk[2] = app.atrWlk[1];
		}

		// Drops the 0x8000 done mark and keeps 0x4000, so remapped tiles hold their new number
		// plus the + 34 mark. Bytes of codes not in the list keep their raw value.
		for (j = 0; j < 1500; j++) {
			if (app.chgWlk[j] != -1) {
				if ((app.chgWlk[j] & 0x8000) != 0) {
					app.chgWlk[j] &= 0x7fff;
				}
			}
		}
		//斜め時帯は無効にする　安全対策
		if (app.atrWlk[12] > app.atrWlk[15]) {
			// When the code 12 bound is above the code 15 bound, empty entries of 12 to 15 take
			// the highest of the four.
			werk = -1;
			for (i = 12; i <= 15; i++) {
				if (werk < app.atrWlk[i]) {
					werk = app.atrWlk[i];
				}
			}
			for (i = 12; i <= 15; i++) {
				if (app.atrWlk[i] == 0) {
					app.atrWlk[i] = werk;
				}
			}
		}
		//斜めは無効にする　安全対策 
		chgWlkstart = (short)(app.atrWlk[22]+1);
		// Codes 8 to 19 left at 0 take the previous code's bound, starting from atrWlk[22] + 1.
		// With atrWlk[22] = 40, code 8 empty and code 9 at 45, code 8 gets 41 and an empty code 10
		// gets 45.
		for (i = 8; i <= 19; i++) {
			if (app.atrWlk[i] == 0) {
				app.atrWlk[i] = chgWlkstart;
			}
			else {
				chgWlkstart = app.atrWlk[i];
			}
		}
		//当たり判定用のパターンとパターン数を保存
		app.atrCnt_hedge_hit = app.atrWlkCnt[8]+app.atrWlkCnt[9]+app.atrWlkCnt[10]+app.atrWlkCnt[11];
		app.atrCnt_L_hit = app.atrWlkCnt[12]+app.atrWlkCnt[13]+app.atrWlkCnt[14]+app.atrWlkCnt[15];
		app.atrCnt_blk_hit = app.atrWlkCnt[16] + app.atrWlkCnt[17] + app.atrWlkCnt[18] + app.atrWlkCnt[19];

		// Slot 51 is the tile sheet read by drawImageMapUP, whose column count is set into
		// map_haba after loading.
		Iimage_free(51);

		{
			image_set_png(app, map_atr_file_table[idx][2 + sub_idx], 51);
		}

		image_set_png(app, map_atr_file_table[idx][1 + sub_idx], 50);
		{
			// The mini map slot is always emptied first, so a file set row without a fourth name
			// leaves no mini map.
			image_delete(app, 57);
			if (map_atr_file_table[idx].Length > 3) {
				image_set_png(app, map_atr_file_table[idx][3 + sub_idx], 57);
			}
		}

		app.map_haba = 17;

		this.shared_data.sys_flag_3gs = backup;
		this.shared_data.sys_spc_col_flg = 0;
	}
	//マップのメイン処理 
	//マップスクロール 
	private void gctrl_scroll_map(gameSystem.GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode) {
		int i;

		//プレイヤーを中央に移動 
		int poldx;

		// In mode 0 while scr_flg[13] is set, the view follows view_x, view_y directly. Each axis
		// is clamped only on the side it moved toward, unless scr_flg[63] is set.
		if (mode == 0 && app.scr_flg[13] != 0) {           //移動中 
			poldx = app.scr_now_x;
			i = app.view_x - app.scr_now_x;
			if (i > 0) {
				app.scr_now_x = app.view_x;
				if (app.scr_flg[63] == 0) {
					if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x) {
						app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
					}
				}
			}
			else if (i < 0) {
				app.scr_now_x = app.view_x;
				if (app.scr_flg[63] == 0) {
					if (app.scr_now_x < app.scr_min_x) {
						app.scr_now_x = app.scr_min_x;
					}
				}
			}

			i = app.view_y - app.scr_now_y;
			if (i > 0) {
				app.scr_now_y = app.view_y;
				if (app.scr_flg[63] == 0) {
					if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y) {
						app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
					}
				}
			}
			else if (i < 0) {
				app.scr_now_y = app.view_y;
				if (app.scr_flg[63] == 0) {
					if (app.scr_now_y < app.scr_min_y) {
						app.scr_now_y = app.scr_min_y;
					}
				}
			}
		}
		else {
			poldx = app.scr_now_x;
			int pold = app.scr_now_y;

			// Otherwise the view is centred on xpos, ypos plus half a 60 px cell: xpos 600 with a
			// 480 px wide view gives 390.
			app.scr_now_x = xpos - app.scr_put_dot_size_x / 2 + 30;
			app.scr_now_y = ypos - app.scr_put_dot_size_y / 2 + 30;

			i = 0;
			// Loop maps wrap the player when within 10 cells (600 px) of an edge; bits 1, 2, 4 and
			// 8 of i record left, top, right and bottom wraps.
			int pmargin = 60 * 10;
			//プレイヤーの現在位置 
			int plx = app.gchr_x[app.plyIdx];
			int ply = app.gchr_y[app.plyIdx];


			//ループスクロール処理 
			if (app.scr_loop_flg != 0) {
				//左端に来たか？ 
				if (plx < app.scr_min_x + pmargin) {
					//左端からの戻り具合を求める 
					int wloopPos_x = app.scr_min_x + pmargin - plx;
					//マップ右端からの表示座標を求める 
					plx = app.scr_max_x - pmargin - wloopPos_x;
					// With limits 0 to 3000 and the player at x 550, the overshoot is 50 and the
					// player goes to 3000 - 600 - 50 = 2350.
					i |= 0x1;
				}
				else if (plx > app.scr_max_x - pmargin) {  //右端に来たか？ 
					int wloopPos_x = plx - (app.scr_max_x - pmargin);
					plx = app.scr_min_x + pmargin + wloopPos_x;
					i |= 0x4;
				}
			}
			else {
				// Non-loop maps clamp the view inside the limits here; loop maps leave it
				// unclamped.
				if (app.scr_flg[63] == 0) {
					//スクロール座標を調整 
					if (app.scr_now_x < app.scr_min_x) {
						app.scr_now_x = app.scr_min_x;
					}
					else if (app.scr_now_x + app.scr_put_dot_size_x >= app.scr_max_x) {
						app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
					}
				}
			}
			//ループスクロール 
			if (app.scr_loop_flg != 0) {
				//左端に来たか？ 
				if (ply < app.scr_min_y + pmargin) {
					//左端からの戻り具合を求める 
					int wloopPos_y = app.scr_min_y + pmargin - ply;
					//マップ右端からの表示座標を求める 
					ply = app.scr_max_y - pmargin - wloopPos_y;
					i |= 0x2;
				}
				else if (ply > app.scr_max_y - pmargin) {  //右端に来たか？ 
					int wloopPos_y = ply - (app.scr_max_y - pmargin);
					ply = app.scr_min_y + pmargin + wloopPos_y;
					i |= 0x8;
				}
			}
			else {
				if (app.scr_flg[63] == 0) {
					//スクロール座標を調整 
					if (app.scr_now_y < app.scr_min_y) {
						app.scr_now_y = app.scr_min_y;
					}
					else if (app.scr_now_y + app.scr_put_dot_size_y >= app.scr_max_y) {
						app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
					}
				}
			}

			// After a wrap, the same shift goes to top objects and, when sys_save[28] is 1, to a
			// pending next player position, before the player is moved. With sys_save[28] at 0,
			// the route search is redone for the wrap instead. In the example above the shift is
			// 2350 - 550 = 1800.
			if (i > 0) {
				app.map_loop_worp_flg = true;
				int boss_ofs_x = 0;
				int boss_ofs_y = 0;

				if ((i & 0x5) != 0) {
					boss_ofs_x = plx - app.gchr_x[app.plyIdx];
				}
				if ((i & 0xa) != 0) {
					boss_ofs_y = ply - app.gchr_y[app.plyIdx];
				}
				map_top_obj_ofs_add(app, boss_ofs_x, boss_ofs_y);


				if (app.sys_save[28] == 1) {
					if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
						ply_next_pos_add(app, boss_ofs_x, boss_ofs_y);
					}
				}

				gctrl_chara_worp(app, app.plyIdx, (short)plx, (short)ply, app.gchr_muki[app.plyIdx]);

				//ループスクロールの後の経路探索 
				if (app.sys_save[28] == 0) {
					route_search_loop(app, i, pmargin);
				}
			}
		}

		//限界値超えてモザイクかかってた場合の補正値
		int soverx = app.scr_max_x - app.scr_min_x - ssizex;
		int sovery = app.scr_max_y - app.scr_min_y - ssizey;

		if (soverx <= 0) {
			soverx /= 2;
			app.scr_now_x = app.scr_min_x + soverx;
		}
		if (sovery <= 0) {
			sovery /= 2;
			app.scr_now_y = app.scr_min_y + sovery;
		}

		//屋外画面　風向き更新
		if (app.map_top_obj_wind_flg != 0) {
			// The wind update runs only when the horizontal scroll changed during this call.
			if (poldx != app.scr_now_x) {
				map_top_obj_wind_set(app, (short)(app.map_top_obj_wind_flg - 1)); //wind_flg 0:右  1:左
			}
		}

		app.add_scr_x_work = 0;
		app.add_scr_y_work = 0;

		// While next_sroll_init is above 0, and in any mode other than 0, extra scroll offsets are
		// cleared so the new position is used as is.
		if (app.next_sroll_init > 0) {
			app.add_scr_x = app.add_scr_y = 0;
		}

		this.mini_map_posi = -1;

		if (mode != 0) {
			app.add_scr_x_work = 0;
			app.add_scr_y_work = 0;
			app.add_scr_x = 0;
			app.add_scr_y = 0;
		}

		// Makes gctrl_scr_map_write redraw on its next call.
		app.map_rewrite_flg = 1;
	}
	//中央基準スクロール値求め 
	private void gctrl_scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos) {
		int work;

		work = xpos - (app.scr_now_x + app.scr_put_dot_size_x / 2);
		if (work > app.map_cel_size / 2) {
			app.scr_now_x += work - app.map_cel_size / 2;
			if (app.scr_now_x > app.scr_max_x - app.scr_put_dot_size_x) {
				app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		if (work < -app.map_cel_size / 2) {
			app.scr_now_x += work - (-app.map_cel_size / 2);
			if (app.scr_now_x < app.scr_min_x) {
				app.scr_now_x = app.scr_min_x;
			}
		}
		work = ypos - (app.scr_now_y + app.scr_put_dot_size_y / 2);
		if (work > app.map_cel_size / 2) {
			app.scr_now_y += work - app.map_cel_size / 2;
			if (app.scr_now_y > app.scr_max_y - app.scr_put_dot_size_y) {
				app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		if (work < -app.map_cel_size / 2) {
			app.scr_now_y += work - (-app.map_cel_size / 2);
			if (app.scr_now_y < app.scr_min_y) {
				app.scr_now_y = app.scr_min_y;
			}
		}
	}
	//中央基準Ｘスクロール位置取得 
	private int gctrl_scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz) {
		int spos;

		spos = xpos - (app.scr_put_dot_size_x - siz) / 2;
		if (spos > app.scr_max_x - app.scr_put_dot_size_x) {
			spos = app.scr_max_x - app.scr_put_dot_size_x;
		}
		else {
			if (spos < app.scr_min_x) {
				spos = app.scr_min_x;
			}
		}
		return spos;
	}
	//中央基準Ｙスクロール位置取得 
	private int gctrl_scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz) {
		int spos;

		spos = ypos - (app.scr_put_dot_size_y - siz) / 2;
		if (spos > app.scr_max_y - app.scr_put_dot_size_y) {
			spos = app.scr_max_y - app.scr_put_dot_size_y;
		}
		else {
			if (spos < app.scr_min_y) {
				spos = app.scr_min_y;
			}
		}
		return spos;
	}
	//----------------------------------------------
	// マップ画面作成 
	//---------------------------------------------- 
	private void  gctrl_scr_map_write(gameSystem.GameLib app, int xpos, int ypos, int put_mode) {
		int xw;
		int yw;

		//障害物判定の為、マップがセットされていない場合は処理をしない 
		if (app.map_size_x == 0) {
			return;
		}
		//スクロール座標を調整 
		if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw & 0x1) != 0) {
			int absx;
			int absy;
			int px;
			int py;
			if (put_mode == 0 || put_mode == 999) {
				//移動量 
				px = absx = app.scr_now_x + app.add_scr_x - app.scr_x;
				py = absy = app.scr_now_y + app.add_scr_y - app.scr_y;

				//移動量の取得 
				if (px < 0) {
					px *= -1;
				}
				if (py < 0) {
					py *= -1;
				}
				//移動量が一定以上を超えていた場合、スクロール座標を補正する 
				if (app.next_sroll_init != 0 || app.scr_x == -9999 || px > 300 || py > 300) {
					app.scr_x = app.scr_now_x + app.add_scr_x;
					app.scr_y = app.scr_now_y + app.add_scr_y;

					if (app.next_sroll_init > 0) {
						app.next_sroll_init--;
					}
				}
				else {
					//一定量のみ移動 

					//スクロール値の補正 
					int move_max;
					if (put_mode == 0 && app.scr_flg[13] != 0) {
						move_max = 600;		//ワープ時は高速で動かす。（fadeが間に合わない）
					}
					else {
						//移動速度が最大の場合は無効 
						//文章表示中は２倍速にしない 
						move_max = 60 / cel_move_cnt;
						if (app.worpWalk == 0) {
							if (!Scr_lock_chk(app) && app.pshChr == -1) {
								//移動速度が最大になた場合はスクロールも２倍速にしない 
								if (speed_max_chk(app) != 0 || (app.scr_flg[37] != 0) || ((app.gchr_flg[app.plyIdx] & 1024) != 0)) {
									move_max = 60 / cel_move_cnt * 2;
								}
							}
						}
					}

					// Within the step limit the view lands on the target; otherwise it moves by
					// the limit toward the target, with the sign taken from absx or absy.
					if (px + app.add_scr_x_work <= move_max) {
						app.scr_x = app.scr_now_x + app.add_scr_x;
					}
					else {
						if (px + app.add_scr_x_work > move_max) {
							px = move_max - app.add_scr_x_work;
						}
						if (absx < 0) {
							px *= -1;
						}
						app.scr_x += px + app.add_scr_y_work;
					}
					if (py + app.add_scr_y_work <= move_max) {
						app.scr_y = app.scr_now_y + app.add_scr_y;
					}
					else {
						if (py + app.add_scr_y_work > move_max) {
							py = move_max - app.add_scr_y_work;
						}
						if (absy < 0) {
							py *= -1;
						}
						app.scr_y += py + app.add_scr_y_work;
					}
				}
			}

			//揺れ
			int ofsx, ofsy;
			ofsx = ofsy = 0;
			// Screen shake: while efe_draw_flg is 7 and efe_draw_time is above 1, the map is
			// offset by a shake_pos_tbl entry picked by elapsed time modulo 6.
			if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3) {
				if (app.efe_draw_flg == 7) {
					if (app.efe_draw_time > 1) {
						int w = (app.efe_draw_st_time - app.efe_draw_time) % 6;
						ofsx = shake_pos_tbl[w][0];
						ofsy = shake_pos_tbl[w][1];
						//背景色で塗りつぶし
						if (put_mode == 0) {
							__setColor(app, 0);		//色有効化
							shared_data.fill_tex_no = -1;
							_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
						}
					}
				}
			}
			// The shake offset is added only for this draw and is not stored in scr_x, scr_y.
			gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, xw = app.scr_x + ofsx, yw = app.scr_y + ofsy, app.scr_put_size_x, app.scr_put_size_y, put_mode);
		}
	}
}
