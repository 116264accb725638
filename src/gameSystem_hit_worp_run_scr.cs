public partial class gameSystem
{


	/// <summary>
	/// Shared drawing and loading state: run_scr clears key_spr_not_draw when the script is locked
	/// outside the scr_hensu[299] mode, paint_scr zeroes draw_3d_flg and draw_counter after each
	/// effect pass, and char_font_set resets cut_cen_idx before loading the player model.
	/// </summary>
	private gameSystem.SHARED_DATA shared_data = new gameSystem.SHARED_DATA();

	// set_005 (slot KEY_DIR_17), patterns 0-399: u, v, w, h and an unused attribute each. The art is
	// blank, so besides pattern 0 only the patterns whose size the code lays out with have one:
	// 195, the page tab that page_window_draw scales to the width its callers ask for (28);
	// KEY_DIR_25, the button of the gem shop's dialogs, which drawPointIn centres on the screen and
	// stacks 90 apart, as wide as the shop's other buttons (684 x 80, gameSystem_kakin_menu_draw.cs); the battle command
	// panel's buttons, whose touch areas btl_cock_draw sizes by them (gameSystem_btl_cockpit_draw.cs): the four main
	// buttons 66, 61, 65, 63 in a column at x 870 stacked 112 apart (90 x 104), the side buttons
	// 67 (escape), 74 (auto) and 73 at x 10 and the auto-battle button 64, which is given a
	// 68 x 68 touch area (68 x 68).
	private short[] sys00_ptn = cut_tbl_make(400, new short[] { 0, 2, 3, 4, 3, 2 }, new short[] { 195, 0, 0, 28, 28, 0 }, new short[] { KEY_DIR_25, 0, 0, 684, 80, 0 },
		new short[] { 61, 0, 0, 90, 104, 0 }, new short[] { 63, 0, 0, 90, 104, 0 }, new short[] { 65, 0, 0, 90, 104, 0 }, new short[] { 66, 0, 0, 90, 104, 0 },
		new short[] { 64, 0, 0, 68, 68, 0 }, new short[] { 67, 0, 0, 68, 68, 0 }, new short[] { 73, 0, 0, 68, 68, 0 }, new short[] { 74, 0, 0, 68, 68, 0 });

	/// <summary>
	/// Six-entry table that char_font_set hands to image_ptn_set_name_png for set slot KEY_DIR_30,
	/// with 400 where sys00_ptn gets 0, when flag bit 1 is given.
	/// </summary>
	private short[] sys01_ptn = new short[6] { 2, 2, 3, 3, 4, 4 };


	/// <summary>
	/// Loaded with sys05_ptn to sys07_ptn under the same flag bit 1, on slots 58 to 61 with 495,
	/// 498, 511 and 512 as the fourth argument.
	/// </summary>
	private short[] sys04_ptn = new short[6] { 0, 1, 2, 1, 0, 0 };

	private short[] sys05_ptn = new short[7] { 0, 1, 1, 2, 2, 1, 0 };

	private short[] sys06_ptn = new short[8] { 0, 1, 2, 1, 0, 0, 0, 0 };

	private short[] sys07_ptn = new short[9] { 0, 1, 1, 2, 2, 1, 1, 1, 0 };

	/// <summary>
	/// Interleaves patterns 0-9 as pairs k, k+6 for k 0-3, then 4 and 5. char_font_set loads it on
	/// slot KEY_DIR_MOVE with 555 under flag 0x40, unless the area row's first entry is 2.
	/// </summary>
	private short[] kumo00_ptn = new short[10] { 0, 6, 1, 7, 2, 8, 3, 9, 4, 5 };

	/// <summary>
	/// Same ten patterns paired k, k+5 (0,5,1,6,...). It is loaded on slot KEY_DIR_MOVE with 555
	/// under flag 0x20.
	/// </summary>
	private short[] kumo01_ptn = new short[10] { 0, 5, 1, 6, 2, 7, 3, 8, 4, 9 };

	/// <summary>
	/// Straight run 0-5, loaded with 558 on slot KEY_DIR_MOVE in place of kumo00_ptn when the area
	/// row's first entry is 2.
	/// </summary>
	private short[] kumo02_ptn = new short[6] { 0, 1, 2, 3, 4, 5 };

	// Per character image number: pattern set (image_ptn), image slot, and two values no code
	// reads. The code draws image numbers up to 87 (gameSystem_gchr_disp_fukidasi.cs gchr_disp: 61-64 map monsters, 65 and
	// up objects such as the chests 65-68), but only rows 0-19 are given; rows 20-68 are added
	// for the images the maps use: pattern set 0 on slot 0 (set_002, loaded with every map,
	// gameSystem_auto_heal_res_download.cs).
	private short[][] chr_ptn_idx_tbl = new short[69][]
	{
		new short[4] { 0, 1, 0, 2 },
		new short[4] { 3, 4, 0, 2 },
		new short[4] { 5, 6, 0, 2 },
		new short[4] { 7, 8, 0, 2 },
		new short[4] { 9, 10, 11, 12 },
		new short[4] { 13, 14, 11, 12 },
		new short[4] { 15, 16, 17, 18 },
		new short[4] { 19, 20, 17, 18 },
		new short[4] { 21, 22, 17, 18 },
		new short[4] { 23, 24, 17, 18 },
		new short[4] { 25, 26, 27, 28 },
		new short[4] { 29, 30, 27, 28 },
		new short[4] { 31, 32, 0, 2 },
		new short[4] { 33, 34, 0, 2 },
		new short[4] { 35, 36, 0, 2 },
		new short[4] { 37, USER_KEY_BUTTON_MAX, 0, 2 },
		new short[4] { 39, 40, 0, 2 },
		new short[4] { 41, 42, 0, 2 },
		new short[4] { 43, 44, 0, 2 },
		new short[4] { 45, 46, 0, 2 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 },
		new short[4] { 0, 0, 0, 0 }
	};

	/// <summary>
	/// Per-area rows of differing length. char_font_set reads only element 0 of row scr_hensu[299]
	/// - 1, so scr_hensu[299] must be 1-21 whenever flag 0x40 is passed. Row 0 is the only one with
	/// eight entries.
	/// </summary>
	private short[][] top_obj_make_area_tbl = new short[21][]
	{
		new short[8] { 0, 0, 32, 16, 10, 18, 12, 20 },
		new short[1] { 1 },
		new short[16]
		{
			1, 2, 3, 4, 5, 6, 34, 35, 20, 24,
			36, 37, 40, 41, 42, 43
		},
		new short[2] { 1, 35 },
		new short[21]
		{
			1, 15, 26, 29, 32, 34, 35, 40, 41, 42,
			31, 33, 30, 27, 28, 47, 48, 49, 50, 51,
			52
		},
		new short[5] { 1, 7, 8, 9, 27 },
		new short[7] { 1, 28, 10, 36, 37, 30, 35 },
		new short[6] { 1, 21, 25, 22, 23, 28 },
		new short[4] { 1, 5, 30, 35 },
		new short[1] { 0 },
		new short[1] { 1 },
		new short[1] { 28 },
		new short[1] { 1 },
		new short[1] { 0 },
		new short[1] { 1 },
		new short[1] { 7 },
		new short[4] { 1, 38, 39, 21 },
		new short[2] { 1, 5 },
		new short[11] { 1, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52 },
		new short[2] { 1, 37 },
		new short[1] { 9 }
	};

	/// <summary>
	/// Packs 4 of the 8 low bits of hit into a nibble chosen by muki: 0 takes bits 5,4,1,0; 1 takes
	/// bits 7-4; 2 takes bits 7,6,3,2; 3 takes bits 3-0; any other muki gives 0. Example hit 0xA5:
	/// muki 0 gives 9, 1 gives 0xA, 2 gives 9, 3 gives 5.
	/// </summary>
	private int get_muki_atr(gameSystem.GameLib app, int hit, int muki)
	{
		return muki switch
		{
			0 => (hit >> 2) & 0xC | (hit & 3), 
			1 => (hit >> 4) & 0xF, 
			2 => ((hit >> 4) & 0xC) | ((hit >> 2) & 3), 
			3 => hit & 0xF, 
			_ => 0, 
		};
	}

	private void set_hit_atr(gameSystem.GameLib app, short x, short y, int sizX, int sizY, bool flg)
	{
	}

	/// <summary>
	/// Cell test on map_data at the grid set by map_cel_size. The pixel position is cut to a cell
	/// first, then stepped chrDis / map_cel_size cells toward muki.
	/// </summary>
	private int hit_chk2(gameSystem.GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, chrDis / app.map_cel_size);
		y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, chrDis / app.map_cel_size);
		// hitX/hitY get the stepped cell's pixel corner before the bounds test, so they are set
		// even when 255 is returned.
		app.hitX = (short)(x * app.map_cel_size);
		app.hitY = (short)(y * app.map_cel_size);
		// Division truncates toward zero, so pixel positions from -(map_cel_size - 1) to -1 land
		// in cell 0 and pass this test.
		if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
		{
			return 255;
		}
		// Only the low byte of the map cell is the result, so in-map values are 0-255. An in-map
		// 255 cannot be told apart from off-map.
		return app.map_data[x][y] & 0xFF;
	}

	/// <summary>
	/// Like hit_chk2 but on a fixed 60-pixel grid twice the map's size in each axis. Off-grid
	/// returns 256, which has none of the 0xAA bits that talk_chk tests.
	/// </summary>
	private int hit_chk(gameSystem.GameLib app, short x, short y, sbyte muki, short chrDis)
	{
		x = muki_pos_get(app, 0, (short)(x / 60), muki, chrDis / 60);
		y = muki_pos_get(app, 1, (short)(y / 60), muki, chrDis / 60);
		app.hitX = (short)(x * 60);
		app.hitY = (short)(y * 60);
		if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2)
		{
			return 256;
		}
		int atr = get_atr_data(app, x * 60, y * 60);
		return atr;
	}

	private short get_atr_data(gameSystem.GameLib app, int x, int y)
	{
		return 0;
	}

	/// <summary>
	/// Reports 1 when any scanned cell's low byte equals ptn, else 0. Mode 0 steps columns by 2 and
	/// rows by 1 over size*2; other modes step both by 2. Example size 1x1: mode 0 checks (x,y) and
	/// (x,y+1), mode 1 checks only (x,y). There is no bounds check, so the scanned block must lie
	/// inside map_data.
	/// </summary>
	private int map_ptn_chk(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
	{
		x /= app.map_cel_size;
		y /= app.map_cel_size;
		if (mode == 0)
		{
			for (int i = 0; i < size_x * 2; i += 2)
			{
				for (int j = 0; j < size_y * 2; j++)
				{
					if ((app.map_data[x + i][y + j] & 0xFF) == ptn)
					{
						return 1;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < size_x * 2; i += 2)
			{
				for (int k = 0; k < size_y * 2; k += 2)
				{
					if ((app.map_data[x + i][y + k] & 0xFF) == ptn)
					{
						return 1;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Finds the character to interact with. Modes 0 and 3 test the given position itself; every
	/// other mode first moves it 60 pixels toward muki.
	/// </summary>
	private int talk_chk(gameSystem.GameLib app, short x, short y, sbyte muki, int mode)
	{
		switch (mode)
		{
		default:
			x = muki_pos_get(app, 0, x, muki, 60);
			y = muki_pos_get(app, 1, y, muki, 60);
			break;
		case 0:
		case 3:
			break;
		}
		// muki 0 with distance 0 makes hit_chk look at exactly this position.
		int hit = hit_chk(app, x, y, 0, 0);
		// Modes 1, 2 and 4 (and any above 5) need at least one 0xAA attribute bit at the target;
		// modes 0, 3 and 5 skip this.
		if (mode != 0 && mode != 3 && mode != 5 && (hit & 0xAA) == 0)
		{
			return -1;
		}
		int idx = chr_idx_search(app, app.plyIdx, x, y, mode);
		if (idx == -1)
		{
			return -1;
		}
		// Types 2, 11, 9 and KEY_DIR_SC_UP count as talk targets. Modes 0 and 3 accept only those,
		// the other modes only the rest.
		bool talk_type = app.gchr_char_type[idx] == 2 || app.gchr_char_type[idx] == 11 || app.gchr_char_type[idx] == 9 || app.gchr_char_type[idx] == gameSystem.KEY_DIR_SC_UP;
		if (mode == 0 || mode == 3)
		{
			return talk_type ? idx : -1;
		}
		return talk_type ? -1 : idx;
	}

	/// <summary>
	/// True when both offsets to warp point i lie strictly inside ±24 pixels. Example: worp_x 600
	/// with x 577 hits (dx 23), with x 576 misses (dx 24).
	/// </summary>
	private bool worp_hani_chk(gameSystem.GameLib app, int x, int y, int i)
	{
		int dx = app.worp_x[i] - x;
		int dy = app.worp_y[i] - y;
		if (dx > -24 && dx < 24 && dy > -24 && dy < 24)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Callers other than the player must be of type 1, and the player only counts while
	/// scr_flg[KEY_DIR_23] is 0. Otherwise the warp character's flags are overwritten with
	/// KEY_DIR_3 and -1 returned.
	/// </summary>
	private int worp_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mode)
	{
		if ((num != app.plyIdx && app.gchr_char_type[num] != 1) || (num == app.plyIdx && app.scr_flg[gameSystem.KEY_DIR_23] != 0))
		{
			app.gchr_flg[app.worp_chr_idx] = gameSystem.KEY_DIR_3;
			return -1;
		}
		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			// A warp hits when the character's box lies wholly inside the warp's box. In mode 1
			// the looser ±23-pixel test of worp_hani_chk also hits. Entries with worp_flg 0 are
			// skipped, and the first match in index order wins.
			if (app.worp_flg[i] != 0 && ((x >= app.worp_x[i] && x + app.gchr_atr_size_x[num] <= app.worp_x[i] + app.worp_atr_size_x[i] && y >= app.worp_y[i] && y + app.gchr_atr_size_y[num] <= app.worp_y[i] + app.worp_atr_size_y[i]) || (mode == 1 && worp_hani_chk(app, x, y, i))))
			{
				// Type-1 callers get the warp entry index. Others get the warp character's index,
				// with the entry parked in worp_hit_idx for worp_hit_para_set.
				if (app.gchr_char_type[num] == 1)
				{
					return i;
				}
				app.worp_hit_idx = i;
				return app.worp_chr_idx;
			}
		}
		return -1;
	}

	/// <summary>
	/// Moves the warp character onto the entry that worp_hit_chk last stored in worp_hit_idx, so it
	/// must run after a hit. All four position copies get the warp point so no movement is
	/// interpolated.
	/// </summary>
	private void worp_hit_para_set(gameSystem.GameLib app)
	{
		int worp_hit_idx = app.worp_hit_idx;
		app.gchr_flg[app.worp_chr_idx] = 1;
		app.gchr_make_x[app.worp_chr_idx] = (app.gchr_old_x[app.worp_chr_idx] = (app.gchr_object_x[app.worp_chr_idx] = (app.gchr_x[app.worp_chr_idx] = app.worp_x[worp_hit_idx])));
		app.gchr_make_y[app.worp_chr_idx] = (app.gchr_old_y[app.worp_chr_idx] = (app.gchr_object_y[app.worp_chr_idx] = (app.gchr_y[app.worp_chr_idx] = app.worp_y[worp_hit_idx])));
		app.gchr_muki[app.worp_chr_idx] = app.worp_muki[worp_hit_idx];
		app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[worp_hit_idx];
		app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[worp_hit_idx];
		app.worp_snd_flg = 1;
		app.makParCnt = app.worp_para_cnt[worp_hit_idx];
		// Copies the entry's parameter list into makParDat, the same buffer worp_pos_para_set
		// fills. makParDat must hold worp_para_cnt values.
		for (int i = 0; i < app.makParCnt; i++)
		{
			app.makParDat[i] = app.worp_para[worp_hit_idx][i];
		}
		// Map names are stored one-based with 0 as none. Example: 5 sets scr_hensu[260] and [1114]
		// to 4; 1 sets [260] to 0 and leaves [1114]; 16 gives 15, which is not copied.
		if (app.worp_map_name[worp_hit_idx] > 0)
		{
			app.scr_hensu[260] = (short)(app.worp_map_name[worp_hit_idx] - 1);
			if (app.scr_hensu[260] <= 14 && app.scr_hensu[260] > 0)
			{
				app.scr_hensu[1114] = app.scr_hensu[260];
			}
		}
		// A positive bit number is recorded in scr_hensu[268] and marked in the bit field read
		// through scr_hensu from 312; the set is skipped if the bit is already on.
		if (app.worp_bit_num[worp_hit_idx] > 0)
		{
			app.scr_hensu[268] = app.worp_bit_num[worp_hit_idx];
			if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[worp_hit_idx]) == 0)
			{
				sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[worp_hit_idx], 1);
			}
		}
	}

	private void worp_chr_clr(gameSystem.GameLib app)
	{
		// Only indices 1-189 are touched; 190 is also the size char_disp gives its sort buffer.
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 190)
		{
			app.gchr_flg[app.worp_chr_idx] |= gameSystem.KEY_DIR_2;
		}
	}

	/// <summary>
	/// Returns the character index found at x,y for caller my, or -1. It returns 256 when caller my
	/// is of type 1 and stands on a warp in modes 0 or 4.
	/// </summary>
	private int chr_idx_search(gameSystem.GameLib app, int my, short x, short y, int mode)
	{
		int worp_idx = -1;
		if (mode == 0 || mode == 4)
		{
			worp_idx = worp_hit_chk(app, my, x, y, 0);
			if (worp_idx >= 0 && app.gchr_char_type[my] == 1)
			{
				return 256;
			}
		}
		int idx;
		int step;
		int end;
		// Modes 0, 3 and 4 scan from the last character down to 0; other modes scan upward to
		// eveChrCnt.
		switch (mode)
		{
		default:
			if (mode != 4)
			{
				idx = 0;
				step = 1;
				end = app.eveChrCnt;
				break;
			}
			goto case 3;
		case 0:
		case 3:
			idx = app.eveChrCnt - 1;
			step = -1;
			end = -1;
			break;
		}
		while (true)
		{
			bool hit = false;
			// Modes 2 and 5 and up compare centres: both positions are offset by 30 and a distance
			// under 60 hits.
			if (mode > 1 && mode != 3 && mode != 4)
			{
				int dis = sub_dis_get(app, x + 30, y + 30, app.gchr_x[idx] + 30, app.gchr_y[idx] + 30);
				if (dis < 60)
				{
					hit = true;
				}
			}
			else
			{
				// Reaching the warp character returns it at once, ahead of the life and flag
				// checks below. Its parameters are set up unless mode is 4 or the player already
				// stands on that event.
				if (worp_idx >= 0 && idx == worp_idx)
				{
					if (mode != 4 && worp_idx != app.ply_atr_now_eve)
					{
						worp_hit_para_set(app);
					}
					return worp_idx;
				}
				// Other modes need the caller's box, placed at x,y, to lie fully inside the
				// target's object box.
				if (x >= app.gchr_object_x[idx] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[idx] + app.gchr_atr_size_x[idx] && y >= app.gchr_object_y[idx] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[idx] + app.gchr_atr_size_y[idx])
				{
					hit = true;
				}
			}
			// Skips the caller itself, dead characters and those with KEY_DIR_18 set in their
			// flags.
			if (idx != my && gchr_chk_life(app, idx) && (app.gchr_flg[idx] & gameSystem.KEY_DIR_18) == 0 && hit)
			{
				return idx;
			}
			idx += step;
			if (idx == end)
			{
				break;
			}
		}
		return -1;
	}

	/// <summary>
	/// Steps pos by size along one axis. Odd muki move y (cod 1), even muki move x (cod 0). muki 1
	/// and 2 subtract, muki 0 and 3 add. Example: muki 2, pos 5, size 1 gives 4 for cod 0 and
	/// leaves 5 for cod 1.
	/// </summary>
	private short muki_pos_get(gameSystem.GameLib app, int cod, short pos, sbyte muki, int size)
	{
		if ((muki & 1) == cod)
		{
			if (((muki + 1) & 2) != 0)
			{
				pos -= (short)size;
			}
			else
			{
				pos += (short)size;
			}
		}
		return pos;
	}

	/// <summary>
	/// Per-frame map update. The script runs first, then any effect wait, floor movement, queued
	/// NPC events, the menu, screen effects, the shop and player input take turns. Each of the
	/// menu, effect and shop branches ends the frame early. Last, every live character thinks or
	/// follows a scripted move and has its counter and previous position updated.
	/// </summary>
	private void run_scr(gameSystem.GameLib app)
	{
		run_scr_work_clr(app);
		scr_go(app, 0);
		if (app.eveChrCnt == 0)
		{
			return;
		}
		// While an effect wait is active only the effect advances; phase 2 is moved on to 3 first.
		if (app.efe_wait_pha != 0)
		{
			if (app.efe_wait_pha == 2)
			{
				efe_wait_set(app, 3);
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0)
		{
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
			if (app.scr_flg[177] == 3)
			{
				app.scr_flg[177] = 0;
			}
		}
		// A queued NPC event starts only when no script runs and the player is not mid-step (drawn
		// position equals target position). The request is then cleared so it fires once.
		if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
		{
			app.scr_hensu[3] = 0;
			app.scr_hensu[10] = 200;
			app.scr_hensu[11] = (short)app.npc_eve_req;
			app.scr_hensu[0] = 4;
			app.scr_flg[gameSystem.KEY_DIR_22] = 1;
			app.npc_eve_req = -1;
		}
		fukidasi_ctrl(app, 100);
		// A locked script or open menu drops any touch route and zoom target, so movement does not
		// resume afterwards.
		if (Scr_lock_chk(app) || app.mnuFlg != 0)
		{
			GSYS.route_ctrl_init(1);
			zoom_tx = (zoom_ty = -1);
			ply_next_pos_init(app);
		}
		if (!Scr_lock_chk(app))
		{
			// Encounter setup is consumed once even on maps with map_emy_flg off.
			if (app.encounter_init_flg != 0)
			{
				if (app.map_emy_flg != 0)
				{
					encounter_init(app);
				}
				app.encounter_init_flg = 0;
			}
			if (app.mnuFlg != 0)
			{
				// With a menu open, characters still animate but do not think or move.
				for (int i = 0; i < app.eveChrCnt; i++)
				{
					if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & gameSystem.KEY_DIR_SHARP) == 0)
					{
						gchr_cnt_ctrl(app, i);
					}
				}
				if (app.mnuFlg == gameSystem.KEY_DIR_18)
				{
					app.map_rewrite_flg = 1;
				}
				menu_ctrl(app);
				return;
			}
			// Bit 0x80 of efe_draw_flg marks the effect finished; it is tested again after drawing
			// to catch the frame it ends on. Map effect mode 1 then switches gamPha to KEY_DIR_18.
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80) == 0)
			{
				disp_efe_ctrl(app);
				app.map_rewrite_flg = 1;
				// -9 clears only bit 3 (value 8) of cptDrw.
				app.cptDrw &= -9;
				if ((app.efe_draw_flg & 0x80) != 0)
				{
					switch (app.map_effect_mode)
					{
					case 1:
						app.gamPha = gameSystem.KEY_DIR_18;
						break;
					}
					app.map_effect_mode = 0;
					app.efe_draw_flg = 0;
				}
				return;
			}
			if (app.scr_hensu[301] != 0)
			{
				if (app.shop_sel_flg < gameSystem.KEY_DIR_7)
				{
					app.sftKeyChg = 3;
				}
				select_shop_item(app, app.scr_hensu[301]);
				return;
			}
			if (app.scr_hensu[299] > 0)
			{
				gctrl_player_main(app);
			}
			else
			{
				player_world_main(app);
			}
			if (app.scr_msg_wait != 0)
			{
				ply_next_pos_init(app);
			}
		}
		else
		{
			ply_next_pos_init(app);
			if (app.scr_hensu[299] <= 0)
			{
				shared_data.key_spr_not_draw = 0;
			}
		}
		if (app.mnuFlg != 0)
		{
			return;
		}
		int stop_cnt = 0;
		app.map_rewrite_flg = 1;
		// The lock state is read once here, so script changes made by thinking characters take
		// effect next frame.
		bool locked = Scr_lock_chk(app);
		view_scrl_ctrl(app);
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (app.gchr_flg[i] == 0)
			{
				continue;
			}
			int think_ret = 0;
			// The player thinks only while the script is locked or move_play_chk allows; others
			// always qualify. Thinking itself waits for any open message unless move_char_chk lets
			// the character act anyway.
			if (i != app.plyIdx || locked || move_play_chk(app, i))
			{
				think_ret = 1;
				if (move_char_chk(app, i) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0))
				{
					think_ret = gchr_think(app, i, 0);
					if (i == app.plyIdx)
					{
						app.map_rewrite_flg = 1;
					}
				}
			}
			// When no think step took over, a scripted move is applied. An explicit target sets
			// the object position and speed directly; otherwise gchr_move steps by code and
			// distance.
			if (think_ret == 0 && chr_mov_code_get(app, i))
			{
				if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
				{
					app.gchr_object_x[i] = app.chr_mov_x;
					app.gchr_object_y[i] = app.chr_mov_y;
					app.gchr_spd[i] = app.chr_mov_spd;
				}
				else
				{
					gchr_move(app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
				}
			}
			if ((app.gchr_flg[i] & gameSystem.KEY_DIR_SHARP) == 0)
			{
				if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != gameSystem.KEY_DIR_SC_UP)
				{
					set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], flg: false);
				}
				if (stop_cnt == 0)
				{
					gchr_cnt_ctrl(app, i);
				}
				if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != gameSystem.KEY_DIR_SC_UP && (app.gchr_flg[i] & gameSystem.KEY_DIR_SHARP) == 0 && (app.scr_flg[gameSystem.KEY_DIR_1] != 0 || (app.gchr_flg[i] & 8) == 0 || app.gchr_hp[i] > 0))
				{
					set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], flg: true);
				}
			}
			// Stores this frame's target as the previous position for the next frame's
			// hit-attribute pass.
			app.gchr_old_x[i] = app.gchr_object_x[i];
			app.gchr_old_y[i] = app.gchr_object_y[i];
		}
	}

	/// <summary>
	/// Counts gchr_act_cnt down to a floor of 0 on every call, then reports whether the character
	/// may act. It is refused when flag 0x4000 is set with 0 HP. It is allowed when flag 0x2000 is
	/// set, or when the counter has reached 0 and the script is not locked. Example: a count of 1
	/// becomes 0 and allows action if unlocked.
	/// </summary>
	private bool tnk_act_chk(gameSystem.GameLib app, int num)
	{
		bool result = false;
		if (app.gchr_act_cnt[num] != 0)
		{
			app.gchr_act_cnt[num]--;
		}
		if ((app.gchr_flg[num] & 0x4000) != 0 && app.gchr_hp[num] == 0)
		{
			return result;
		}
		if ((app.gchr_flg[num] & 0x2000) != 0 || (app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app)))
		{
			result = true;
		}
		return result;
	}

	private void paint_scr(gameSystem.GameLib app)
	{
		int[] draw_order = new int[2] { 1, 0 };
		// With no characters loaded, the 960x640 screen is filled white (0xFFFFFF) when
		// scr_flg[101] is 2, otherwise black.
		if (app.eveChrCnt == 0)
		{
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			return;
		}
		if (app.scr_hensu[299] > 0)
		{
			gctrl_v2_ctrl_draw(app);
		}
		else
		{
			world_point_draw(app);
		}
		// By default effects are drawn before the cockpit, so the cockpit lies on top. With a menu
		// open the order flips and effects cover it.
		if (msg_game_ctrl(app) != 0)
		{
			if (app.mnuFlg != 0)
			{
				draw_order[0] = 0;
				draw_order[1] = 1;
			}
			for (int i = 0; i < 2; i++)
			{
				if (draw_order[i] == 0)
				{
					cock_disp(app);
					continue;
				}
				efe_control();
				shared_data.draw_3d_flg = 0;
				draw_req_effect(0, 500);
				draw_req_effect(3, 500);
				shared_data.draw_counter = 0;
			}
		}
		else
		{
			cock_disp(app);
		}
	}

	/// <summary>
	/// Returns gchridx when the player is within size pixels on both axes, else 0. Example: player
	/// at (300,300), character at (360,240), size 60 gives dx and dy of 60, so adjacent.
	/// </summary>
	private int rinsetu_chk(gameSystem.GameLib app, int gchridx, int size)
	{
		int dx = app.gchr_x[app.plyIdx] - app.gchr_x[gchridx];
		if (dx < 0)
		{
			dx *= -1;
		}
		if (dx > size)
		{
			return 0;
		}
		int dy = app.gchr_y[app.plyIdx] - app.gchr_y[gchridx];
		if (dy < 0)
		{
			dy *= -1;
		}
		if (dy > size)
		{
			return 0;
		}
		return gchridx;
	}

	/// <summary>
	/// Draws visible characters in two groups. Those skipped here (image 90, type KEY_DIR_1, the
	/// player hidden by scr_flg[KEY_DIR_23] 2) are drawn by char_disp_sub and char_disp_sub2.
	/// </summary>
	private void char_disp(gameSystem.GameLib app)
	{
		short[] sort_idx = new short[190];
		int sort_cnt = 0;
		gchr_rinsetu_idx = -1;
		for (int idx = app.eveChrCnt - 1; idx >= 0; idx--)
		{
			if (!gchr_chk_life(app, idx) || !chk_scr_area(app, idx, app.gchr_x[idx], app.gchr_y[idx], 0) || app.gchr_image_num[idx] == 90 || app.gchr_char_type[idx] == gameSystem.KEY_DIR_1 || (idx == app.plyIdx && app.scr_flg[gameSystem.KEY_DIR_23] == 2))
			{
				continue;
			}
			// Scanning downward, the lowest-index special character of type 1 or 2 next to the
			// player ends up in gchr_rinsetu_idx.
			switch (app.gchr_spc_type[idx])
			{
			case 1:
			case 2:
				if (rinsetu_chk(app, idx, 60) != 0)
				{
					gchr_rinsetu_idx = idx;
				}
				break;
			}
			// One-cell-wide characters (atr size 60-119) outside types 2, KEY_DIR_SC_UP, 11 and 14
			// are depth-sorted. All others are drawn at once, so they sit beneath the sorted
			// group.
			if (app.gchr_atr_size_x[idx] / 60 == 1 && app.gchr_char_type[idx] != 2 && app.gchr_char_type[idx] != gameSystem.KEY_DIR_SC_UP && app.gchr_char_type[idx] != 11 && app.gchr_char_type[idx] != 14)
			{
				sort_idx[sort_cnt++] = (short)idx;
			}
			else
			{
				gchr_disp(app, idx);
			}
		}
		int i;
		// Bubble sort by ascending y, so characters lower on screen are drawn later and overlap
		// those above.
		for (i = 0; i < sort_cnt - 1; i++)
		{
			for (int j = sort_cnt - 1; j > i; j--)
			{
				int y1 = app.gchr_y[sort_idx[j]];
				int y2 = app.gchr_y[sort_idx[j - 1]];
				if (y1 < y2 || app.gchr_image_num[sort_idx[j - 1]] == 90)
				{
					int tmp = sort_idx[j];
					sort_idx[j] = sort_idx[j - 1];
					sort_idx[j - 1] = (short)tmp;
				}
			}
		}
		for (i = 0; i < sort_cnt; i++)
		{
			gchr_disp(app, sort_idx[i]);
		}
	}

	private void char_disp_sub(gameSystem.GameLib app)
	{
		for (int idx = app.eveChrCnt - 1; idx >= 0; idx--)
		{
			// Draws only the image-90 characters and the player while scr_flg[KEY_DIR_23] is 2,
			// with the same life and on-screen tests as char_disp.
			if ((app.gchr_image_num[idx] == 90 || (idx == app.plyIdx && app.scr_flg[gameSystem.KEY_DIR_23] == 2)) && gchr_chk_life(app, idx) && chk_scr_area(app, idx, app.gchr_x[idx], app.gchr_y[idx], 0))
			{
				gchr_disp(app, idx);
			}
		}
	}

	private void char_disp_sub2(gameSystem.GameLib app)
	{
		for (int idx = app.eveChrCnt - 1; idx >= 0; idx--)
		{
			if (app.gchr_char_type[idx] == gameSystem.KEY_DIR_1 && gchr_chk_life(app, idx) && chk_scr_area(app, idx, app.gchr_x[idx], app.gchr_y[idx], 0))
			{
				gchr_disp(app, idx);
			}
		}
	}

	/// <summary>
	/// Moves the player to chipx, chipy facing muki. A quick save is flagged when scr_hensu[261] is
	/// 0. During effect wait phase 1 only the target is stored and the player stays put.
	/// </summary>
	private void chara_worp(gameSystem.GameLib app, short chipx, short chipy, sbyte muki)
	{
		if (app.scr_hensu[261] == 0)
		{
			app.q_save_flg = true;
		}
		if (app.efe_wait_pha == 1)
		{
			app.efe_wait_worp_x = chipx;
			app.efe_wait_worp_y = chipy;
			app.efe_wait_worp_muki = muki;
			return;
		}
		gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
		ply_next_pos_init(app);
		app.scr_flg[gameSystem.KEY_DIR_14] = gameSystem.KEY_DIR_2;
	}

	/// <summary>
	/// Puts the character's spawn x, y and direction into the same parameter buffer
	/// worp_hit_para_set fills.
	/// </summary>
	private void worp_pos_para_set(gameSystem.GameLib app, int num)
	{
		app.makParCnt = 3;
		app.makParDat[0] = app.gchr_make_x[num];
		app.makParDat[1] = app.gchr_make_y[num];
		app.makParDat[2] = app.gchr_make_muki[num];
	}

	/// <summary>
	/// On-screen test with ofs plus 60 pixels of margin. A zero or negative width means a 60x60
	/// box, overriding the height too.
	/// </summary>
	private bool chk_scr_area(gameSystem.GameLib app, int num, int x, int y, int ofs)
	{
		int size_x = app.gchr_atr_size_x[num];
		int size_y = app.gchr_atr_size_y[num];
		if (size_x <= 0)
		{
			size_y = (size_x = 60);
		}
		// Tests each viewport 0 through scr_hensu[290] inclusive.
		for (int i = 0; i <= app.scr_hensu[290]; i++)
		{
			int area_x = app.v2_scr_x[i];
			int area_y = app.v2_scr_y[i];
			int area_w = app.v2_scr_put_dot_size_x[i];
			int area_h = app.v2_scr_put_dot_size_y[i];
			// When zoomed, each viewport is widened by half a screen width to the left and 380
			// upward, grown by a screen width and 640, and clipped to the scroll limits.
			if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
			{
				area_x = app.v2_scr_x[i] - screen_width / 2;
				area_y = app.v2_scr_y[i] - 380;
				area_w = app.v2_scr_put_dot_size_x[i] + screen_width;
				area_h = app.v2_scr_put_dot_size_y[i] + 640;
				if (area_x < app.scr_min_x)
				{
					area_x = app.scr_min_x;
				}
				if (area_y < app.scr_min_y)
				{
					area_y = app.scr_min_y;
				}
				if (area_x + area_w > app.scr_max_x)
				{
					area_w = app.scr_max_x - area_x;
				}
				if (area_y + area_h > app.scr_max_y)
				{
					area_h = app.scr_max_y - area_y;
				}
			}
			// Example: viewport x 0, width 960, ofs 0 and size 60 accept x from -119 to 1019.
			if (x + size_x > area_x - ofs - 60 && x < area_x + ofs + area_w + 60 && y + size_y > area_y - ofs - 60 && y < area_y + ofs + area_h + 60)
			{
				return true;
			}
		}
		if (app.scr_flg[gameSystem.KEY_DIR_SC_DN] != 0 && x + size_x > app.scr_x - ofs - 60 && x < app.view_x + ofs + app.scr_put_dot_size_x + 60 && y + size_y > app.scr_y - ofs - 60 && y < app.scr_y + ofs + app.scr_put_dot_size_y + 60)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each up_no 0-5 maps to one stat_add_set call; 3 and 5 pass 2 as the third argument where the
	/// others pass 1. Other values do nothing.
	/// </summary>
	private void bonus_status_up(gameSystem.GameLib app, int up_no, int idx)
	{
		switch (up_no)
		{
		case 0:
			stat_add_set(app, idx, 2, 1, 1);
			break;
		case 1:
			stat_add_set(app, idx, 3, 1, 1);
			break;
		case 2:
			stat_add_set(app, idx, 5, 1, 1);
			break;
		case 3:
			stat_add_set(app, idx, 0, 2, 1);
			break;
		case 4:
			stat_add_set(app, idx, 4, 1, 1);
			break;
		case 5:
			stat_add_set(app, idx, 1, 2, 1);
			break;
		}
	}

	/// <summary>
	/// Loads resources by flag bits, each bit independent. 1 loads the system sets, 0x80 sizes the
	/// map grid and loads images, KEY_DIR_2 loads the player model, 2 fills character pattern
	/// numbers, and 0x20 and 0x40 load the cloud sets.
	/// </summary>
	private void char_font_set(gameSystem.GameLib app, int flg)
	{
		if ((flg & 1) != 0)
		{
			image_ptn_set_name_png(app, "set", gameSystem.KEY_DIR_17, sys00_ptn, 0, 5, 120);
			image_ptn_set_name_png(app, "set", gameSystem.KEY_DIR_30, sys01_ptn, 400, 6, 120);
			image_ptn_set_name_png(app, "set", gameSystem.KEY_DIR_31, sys02_ptn, 460, gameSystem.KEY_DIR_4, 120);
			image_ptn_set_name_png(app, "set", 58, sys04_ptn, 495, gameSystem.KEY_DIR_6, 120);
			image_ptn_set_name_png(app, "set", 59, sys05_ptn, 498, gameSystem.KEY_DIR_7, 120);
			image_ptn_set_name_png(app, "set", 60, sys06_ptn, 511, gameSystem.KEY_DIR_8, 120);
			image_ptn_set_name_png(app, "set", 61, sys07_ptn, 512, gameSystem.KEY_DIR_9, 120);
			image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_25, null, -1, gameSystem.KEY_DIR_11, 120);
		}
		if ((flg & 0x80) != 0)
		{
			// Cell counts round up: a 960x640 screen gives 16 columns and 11 rows of 60 pixels.
			app.map_put_size_x = (short)((screen_width + 59) / 60);
			app.map_put_size_y = (short)((screen_height + 59) / 60);
			app.map_cel_size = 60;
			app.map_cel_line_x = (short)((screen_width + 59) / 60);
			mov_yuka_chk_init(app);
			app_image_load();
			menu_bup_img_set(app);
		}
		if ((flg & gameSystem.KEY_DIR_2) != 0)
		{
			shared_data.cut_cen_idx = 0;
			app.cut_cen_data_flg = true;
			// The model is loaded with mode 2 when scr_hensu[1050 + ply_fbx_load_idx] is set (not
			// -1) and at least sys_save[KEY_DIR_29], else with mode 1. cut_cen_data_flg is raised
			// only for the call.
			if (app.scr_hensu[1050 + app.ply_fbx_load_idx] != -1 && app.scr_hensu[1050 + app.ply_fbx_load_idx] >= app.sys_save[gameSystem.KEY_DIR_29])
			{
				btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 2);
			}
			else
			{
				btl_chr_fbx_road_idx(app, 0, app.ply_fbx_load_idx, 1);
			}
			app.cut_cen_data_flg = false;
		}
		if ((flg & 2) != 0)
		{
			int tbl_cnt = chr_ptn_idx_tbl.Length;
			// Rows from 1 take their first column, so rows 20-68 give pattern 0. image_ptn[0] is
			// left untouched.
			for (int i = 1; i < tbl_cnt; i++)
			{
				app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
			}
			// Slot 1 is overridden to 46 after the loop, where row 1 would give 3.
			app.image_ptn[1] = 46;
		}
		if ((flg & 0x20) != 0)
		{
			image_ptn_set_name_png(app, "set1", 11, null, -1, gameSystem.KEY_DIR_7, 120);
			image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_MOVE, kumo01_ptn, 555, gameSystem.KEY_DIR_10, 120);
			// When map_op_del_flg is set, the KEY_DIR_25 and KEY_DIR_31 sets are loaded again and
			// app_image_load is run.
			if (app.map_op_del_flg)
			{
				image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_25, null, -1, gameSystem.KEY_DIR_11, 120);
				image_ptn_set_name_png(app, "set", gameSystem.KEY_DIR_31, sys02_ptn, 460, gameSystem.KEY_DIR_4, 120);
				app_image_load();
			}
		}
		if ((flg & 0x40) != 0)
		{
			image_ptn_set_name_png(app, "set1", 11, null, -1, gameSystem.KEY_DIR_5, 120);
			// Needs scr_hensu[299] in 1-21, as it indexes top_obj_make_area_tbl minus one.
			if (top_obj_make_area_tbl[app.scr_hensu[299] - 1][0] == 2)
			{
				image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_MOVE, kumo02_ptn, 558, gameSystem.KEY_DIR_12, 120);
			}
			else
			{
				image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_MOVE, kumo00_ptn, 555, gameSystem.KEY_DIR_9, 120);
			}
			if (app.map_op_del_flg)
			{
				image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_25, null, -1, gameSystem.KEY_DIR_11, 120);
				image_ptn_set_name_png(app, "set", gameSystem.KEY_DIR_31, sys02_ptn, 460, gameSystem.KEY_DIR_4, 120);
				app_image_load();
			}
		}
	}
}
