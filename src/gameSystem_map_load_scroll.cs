/*
 * Loads map layers and enemy grids from packed binary records, sets the map tile images, moves the
 * main and mini cameras, draws the tile map or a small passability preview, and prepares the world
 * map screen. Nearly all state lives on the shared GameLib object: the loaders fill its
 * map_ex_data, map_ex2_data and map_emy_data grids, and the scroll methods update scr_x/scr_y and
 * mini_scr_x/mini_scr_y. scroll_map also sets map_rewrite_flg, which scr_map_write checks before
 * it clamps the camera and calls map_write. The passability checks read the tile attributes that
 * map_write's preview mode colours.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{




/// <summary>
/// Handed with the count 533 to image_ptn_set_name_png when world_data_init loads its fourth image
/// set.
/// </summary>
short[] w_kumo02_ptn = { 0x0001, 0x0000, 
  0x0001,    0,  0,  0x00, 0x60, 64, 56,
};

/// <summary>
/// One pair per map number from 1 up; map_png_set copies row map_num - 1 into trwWlk[0] and
/// trwWlk[1], so map_num may be at most 24.
/// </summary>
sbyte[][] trwTbl =
{
	new sbyte[]{  2,  6 },
	new sbyte[]{  0,  5 },
	new sbyte[]{  3,  8 },
	new sbyte[]{  5, 10 },
	new sbyte[]{ 11, 10 },
	new sbyte[]{  9, 11 },
	new sbyte[]{ 10, 13 },
	new sbyte[]{  0, 12 },
	new sbyte[]{ 13, 13 },
	new sbyte[]{ 15, 14 },
	new sbyte[]{ 17, 15 },
	new sbyte[]{ 16, 16 },
	new sbyte[]{ 17, 18 },
	new sbyte[]{ 12, 17 },
	new sbyte[]{  1, 20 },
	new sbyte[]{  0, 19 },
	new sbyte[]{ 24, 19 },
	new sbyte[]{ 23, 20 },
	new sbyte[]{ 23, 20 },
	new sbyte[]{ 22, 22 },
	new sbyte[]{ 21, 20 },
	new sbyte[]{ 19, 16 },
	new sbyte[]{ 20, 19 },
	new sbyte[]{ 18, 20 },
};

/// <summary>
/// Start index of each map's records, indexed by map number; map_idx_get adds the place number to
/// it. The two entries past 0x7F are stored through unchecked casts and are read back with &amp;
/// 0xff.
/// </summary>
sbyte[] map_dat_tbl =
{
	0x00,0x06,0x0C,0x12,0x18,0x1E,0x24,0x26,0x2C,0x32,0x38,0x3E,0x40,0x46,0x4C,0x52,0x58,0x5E,0x60,0x66,0x6C,0x72,0x78,0x7A,unchecked((sbyte)0x80),unchecked((sbyte)0x86),
};

/// <summary>
/// Frame offsets added to animated sea tiles; map_write reads only row 0, at columns 0 to 3.
/// </summary>
sbyte[][] map_sea_ofs_tbl =
{
	new sbyte[]{0,0,0,1,1,1,1,1,-1,-1,-1,-1,-1,-1,0,0,},
	new sbyte[]{1,0,0,0,0,1,1,1,1,1,-1,-1,-1,-1,-1,-1,},
	new sbyte[]{-1,0,0,0,1,1,1,1,1,-1,-1,-1,-1,-1,-1,0,},
	new sbyte[]{-1,-1,0,0,0,1,1,1,1,1,-1,-1,-1,-1,-1,-1,},
	new sbyte[]{-1,-1,-1,0,0,0,1,1,1,1,1,-1,-1,-1,-1,-1,},
	new sbyte[]{-2,0,0,0,0,0,0,0,-1,-1,-1,-1,-1,-1,-1,-1,},
};

/// <summary>
/// Six x/y jitter offsets for screen shake, indexed by a timer taken modulo 6, so the last row ends
/// each cycle near rest.
/// </summary>
sbyte[][] shake_pos_tbl =
{
	new sbyte[]{ 10, 10,},
	new sbyte[]{ -10, 10,},
	new sbyte[]{ -10, -10,},
	new sbyte[]{ 10, -10,},
	new sbyte[]{ 0, 0,},
	new sbyte[]{ -2, 2,},
};

/// <summary>
/// Pattern list given with the count 1539 to image_ptn_set_name in map_png_set. Entries that no
/// longer fit in a short after multiplying by SYS_KEY_BUTTON_ON go through an unchecked cast, which
/// keeps only their low 16 bits.
/// </summary>
short[] map_ex_ptn =
{
  32,    
  228,  24,  60,  0xff, 0xff, 64, 64,
  7,
  283+(15+0*15) *SYS_KEY_BUTTON_ON,
  283+(15+2*15) *SYS_KEY_BUTTON_ON,
  283+(0+2*15) *SYS_KEY_BUTTON_ON,
  283+(7+2*15) *SYS_KEY_BUTTON_ON,
  283+(15+2*15) *SYS_KEY_BUTTON_ON,
  283+(0+7*15) *SYS_KEY_BUTTON_ON,
  283+(4+7*15) *SYS_KEY_BUTTON_ON,
  282+(15+6*15) *SYS_KEY_BUTTON_ON,
  282+(0+7*15) *SYS_KEY_BUTTON_ON,
  282+(1+7*15) *SYS_KEY_BUTTON_ON,
  282+(2+7*15) *SYS_KEY_BUTTON_ON,
  
  282+(15+7*15) *SYS_KEY_BUTTON_ON,
  283+(0+6*15) *SYS_KEY_BUTTON_ON,
  283+(1+6*15) *SYS_KEY_BUTTON_ON,
  283+(2+6*15) *SYS_KEY_BUTTON_ON,
  283+(0+5*15) *SYS_KEY_BUTTON_ON,
  283+(1+5*15) *SYS_KEY_BUTTON_ON,
  283+(2+5*15) *SYS_KEY_BUTTON_ON,3,2,
  283+(3+5*15) *SYS_KEY_BUTTON_ON,
  283+(3+6*15) *SYS_KEY_BUTTON_ON,
  283+(3+7*15) *SYS_KEY_BUTTON_ON,
  283+(5+2*15) *SYS_KEY_BUTTON_ON,
  283+(6+2*15) *SYS_KEY_BUTTON_ON,
  
  283+(4+2*15) *SYS_KEY_BUTTON_ON,
  283+(2+2*15) *SYS_KEY_BUTTON_ON,
  
  283+(1+2*15) *SYS_KEY_BUTTON_ON,3,14,
  285+(4+5*15) *SYS_KEY_BUTTON_ON,
  284+(3+8*15) *SYS_KEY_BUTTON_ON,
  unchecked((short)(284+(3+11*15) *SYS_KEY_BUTTON_ON)),
  unchecked((short)(284+(0+11*15) *SYS_KEY_BUTTON_ON)),
  unchecked((short)(284+(1+11*15) *SYS_KEY_BUTTON_ON)),
  284+(2+0*15) *SYS_KEY_BUTTON_ON,
  284+(3+0*15) *SYS_KEY_BUTTON_ON,
  284+(4+4*15) *SYS_KEY_BUTTON_ON,
  
  285+(4+3*15) *SYS_KEY_BUTTON_ON,
  285+(4+6*15) *SYS_KEY_BUTTON_ON,
  
  285+(4+4*15) *SYS_KEY_BUTTON_ON,
  285+(4+8*15) *SYS_KEY_BUTTON_ON,
  unchecked((short)(285+(4+9*15) *SYS_KEY_BUTTON_ON)),
};

// World points, per world: x, y (screen), condition kind, variable, minimum, hide variable (-1
// none), hide range, map id (row of world_map_data_tbl). World 0 holds the village and the field.
int[][][] world_point_tbl2 =
{
new int[][]
{
  new int[]{ 300, 300, 0, 20, 0, -1, 0, 0, 0 },
  new int[]{ 600, 300, 0, 20, 0, -1, 0, 0, 1 },
},
new int[0][],
new int[0][],
};

/// <summary>
/// Coordinate pairs used by world_point_get when a point's x is -1; the point's second column then
/// selects the row here. Example: row 1 gives x 2970 and y 750.
/// </summary>
int[][] world_point_tbl_sub =
{
  new int[]{ 32*60, 6*60 },
  new int[]{ 49*60+30, 12*60+30 },
  new int[]{ 30*60, 48*60 },
  new int[]{ 35*60+30, 34*60+30 },
  new int[]{ 49*60, 31*60 },
};

// Per map id: the map (also the place number), arrival x, y (cells), facing, its point row.
short[,] world_map_data_tbl =
{
{1, 17, 11, 2, 0},
{2, 17, 12, 2, 1},
};

// Point row of world 0 per place number - 1 (scr_hensu[1087], scr_flg[133]).
short[] world_map_data_tbl2 = { 0, 1 };

/// <summary>
/// Reads two numbered script files, named with a three-digit suffix (for example "ev", 5 and 12
/// give "ev_005" and "ev_012"). Both go into app.scr_data, the second directly after the first, and
/// the return value is the combined size.
/// </summary>
int scr_file_read(GameLib app, string scr_name, sbyte[] data, int num1, int num2)
{
	string spr_name = string.Format("{0}_{1:D3}", scr_name, num1);
	int data_size = file_read(spr_name, app.scr_data, 0, app.scr_data.Length);
	spr_name = string.Format("{0}_{1:D3}", scr_name, num2);
	data_size += file_read(spr_name, app.scr_data, data_size, app.scr_data.Length);
	return data_size;
}

int get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
{
	return java_get_bar_data(app, name, buff, pack, ofs);
}

/// <summary>
/// Reads a resource with pack 0.
/// </summary>
int res_data_read(GameLib app, int resNam, sbyte[] data, int idx)
{
	return res_data_read_sub(app, resNam, data, idx, 0);
}

/// <summary>
/// Returns -1 without reading when app.errNum is already set. It also returns -1 when the read
/// leaves shared_data.err_code nonzero; otherwise it returns the size from get_bar_data.
/// </summary>
int res_data_read_sub(GameLib app, int resNam, sbyte[] data, int idx, int pack)
{
	int read_siz = -1;
	int data_siz = idx;

	if (app.errNum == 0)
	{
		read_siz = get_bar_data(app, resNam, data, pack, idx);
		if (shared_data.err_code != 0)
		{
			return -1;
		}
	}
	return read_siz;
}

/// <summary>
/// Masking with 0xff restores entries stored as negative sbytes: map 24 holds 0x80, which reads as
/// -128 but gives 128, so place 2 of map 24 is record 130.
/// </summary>
int map_idx_get(GameLib app, int map_no, int pla_no)
{
	int ret = (map_dat_tbl[map_no] & 0xff) + pla_no;
	return ret;
}

/// <summary>
/// Loads the two 16-bit map layers for one map and place. Each record begins with a little-endian
/// width and height, followed by two-byte cells with x varying fastest. They are stored as [x][y].
/// </summary>
void map_ex_ptn_tbl_get(GameLib app, int map_num, int pla_num)
{
	int x, y, map_size_x, map_size_y, i, retry, num, c;

	map_size_x = 0;
	map_size_y = 0;

	retry = 0;
	num = i = 4;
	c = 0;

	// Loops only while map_data_read returns 0, counting up to KEY_DIR_ANA_ALL tries. A positive
	// result ends the loop after reading the header, and a negative one also ends it. In every
	// case other than a positive result the size stays 0, and the grid loops below then copy
	// nothing.
	while (retry == 0 && c < KEY_DIR_ANA_ALL)
	{
		retry = map_data_read(app, 1, map_idx_get(app, map_num, pla_num), app.any_buff);

		if (retry > 0)
		{
			// Header bytes are little-endian: 0x20,0x00,0x10,0x00 give a 32 by 16 map.
			map_size_x = (short)((app.any_buff[0] & 0xff) + (app.any_buff[1] & 0xff) * 256);
			map_size_y = (short)((app.any_buff[2] & 0xff) + (app.any_buff[3] & 0xff) * 256);
		}
		else
		{
			c++;
		}
	}

	if (c >= KEY_DIR_ANA_ALL)
	{
		map_size_x = map_size_y = 0;
	}

	for (y = 0; y < map_size_y; ++y)
	{
		for (x = 0; x < map_size_x; ++x)
		{
			int data = ((app.any_buff[i] & 0xff) | ((app.any_buff[i + 1] & 0xff) << 8)) & 0x0000ffff;
			app.map_ex_data[x][y] = (short)data;

			// 0xFFFF marks an empty cell and takes walk class chgWlk[0]. Values below 1211 index
			// chgWlk 289 places further on, so cell 5 uses chgWlk[294]. Larger values log an error
			// and leave that hit cell as it was.
			if ((short)data == -1)
			{
				app.map_ex_data_hit[x][y] = app.chgWlk[0];
			}
			else if (app.map_ex_data[x][y] < 1211)
			{
				app.map_ex_data_hit[x][y] = app.chgWlk[app.map_ex_data[x][y] + 289];
			}
			else
			{
				Debug.LogError("MAP Parts err ="+x+" "+y+" "+app.map_ex_data[x][y]);
			}

			i += 2;
		}
	}

	/* マップ属性テーブル読み込み */
	map_size_x = 0;
	map_size_y = 0;

	retry = 0;
	num = i = 4;
	c = 0;

	// Same read loop as above, for the second layer (record kind 2); those cells are copied
	// without a hit lookup.
	while (retry == 0 && c < KEY_DIR_ANA_ALL)
	{
		retry = map_data_read(app, 2, map_idx_get(app, map_num, pla_num), app.any_buff);

		if (retry > 0)
		{
			map_size_x = (short)((app.any_buff[0] & 0xff) + (app.any_buff[1] & 0xff) * 256);
			map_size_y = (short)((app.any_buff[2] & 0xff) + (app.any_buff[3] & 0xff) * 256);
		}
		else
		{
			c++;
		}
	}

	if (c >= KEY_DIR_ANA_ALL)
	{
		map_size_x = map_size_y = 0;
	}

	for (y = 0; y < map_size_y; ++y)
	{
		for (x = 0; x < map_size_x; ++x)
		{
			int data = ((app.any_buff[i] & 0xff) | ((app.any_buff[i + 1] & 0xff) << 8)) & 0x0000ffff;
			app.map_ex2_data[x][y] = (short)data;
			i += 2;
		}
	}
}

/// <summary>
/// Loads the one-byte-per-cell enemy grid (record kind 5) and records its bounds. The start offsets
/// ex/ey stay 0, so the grid always begins at cell 0,0.
/// </summary>
void map_emy_tbl_get(GameLib app, int map_num, int pla_num)	 
{
	int x, y, sx, ex, sy, ey, retry;

	sbyte emyNum;

	sx = 0; ex = 0;
	sy = 0; ey = 0;

	retry = 0;
	int i = 4;
	int c = 0;
	// Marked as present until a read returns exactly 1, which clears the flag and leaves the size
	// at 0 so that nothing is copied.
	app.map_emy_flg = 1;

	while (retry == 0 && c < KEY_DIR_ANA_ALL)
	{
		retry = map_data_read(app, 5, map_idx_get(app, map_num, pla_num), app.any_buff);

		if (retry == 1)
		{
			app.map_emy_flg = 0;
			break;
		}
		else if (retry > 0)
		{
			sx = (short)((app.any_buff[0] & 0xff) + (app.any_buff[1] & 0xff) * 256);
			sy = (short)((app.any_buff[2] & 0xff) + (app.any_buff[3] & 0xff) * 256);
		}
		else
		{
			c++;
		}
	}

	if (c >= KEY_DIR_ANA_ALL)
	{
		sx = sy = 0;
	}

	for (y = ey; y < sy + ey; y++)
	{
		for (x = ex; x < sx + ex; x++)
		{
			emyNum = (sbyte)(app.any_buff[i++] & 0xff);
			app.map_emy_data[x][y] = emyNum;
		}
	}

	// The end bounds are exclusive: a 10 by 8 grid gives x 0 to 10 and y 0 to 8.
	app.map_emy_data_x_st = ex;
	app.map_emy_data_y_st = ey;
	app.map_emy_data_x_ed = sx + ex;
	app.map_emy_data_y_ed = sy + ey;
}

/// <summary>
/// Frees image KEY_DIR_28 and loads the tile set for map_num with id 9999 + map_num. It uses the
/// palette map_pal when that is 0 or more, otherwise KEY_ALL_WORK_IDX. For map_num above 0 it also
/// sets trwWlk from trwTbl and loads the extra patterns with id one lower. Example: map 3 uses
/// trwTbl[2] = {3, 8} and ids 10002 and 10001.
/// </summary>
void map_png_set(GameLib app, int map_num, int map_pal)
{
	int pal_idx;

	game_q_save_wait = 3;

	Iimage_free(KEY_DIR_28);

	pal_idx = KEY_ALL_WORK_IDX;
	if (map_pal >= 0)
	{
		pal_idx = map_pal;
	}

	image_ptn_set_name(app, "set1", 42, null, -1, 9999 + map_num, pal_idx);

	app.trwWlk[0] = -1;
	app.trwWlk[1] = -1;

	// Map 0 keeps trwWlk at -1 and returns before the second load, since trwTbl has no row for it.
	if (map_num > 0)
	{
		app.trwWlk[0] = trwTbl[map_num - 1][0];
		app.trwWlk[1] = trwTbl[map_num - 1][1];
	}

	if (map_num == 0)
	{
		return;
	}

	pal_idx = KEY_ALL_WORK_IDX;

	if (map_pal >= 0)
	{
		pal_idx = map_pal;
	}
	image_ptn_set_name(app, "set1", 29, map_ex_ptn, 1539, 9999 + map_num - 1, pal_idx);
	return;
}

/// <summary>
/// Moves the main and mini cameras toward a target. When scr_flg[KEY_DIR_SC_DN] is set they jump
/// straight to view_x/view_y. Otherwise they follow xpos/ypos with a dead zone around the screen
/// centre. Both branches end by setting map_rewrite_flg, so the next scr_map_write redraws.
/// </summary>
void scroll_map(GameLib app, int xpos, int ypos)
{
	int d1, w1, w2, w3, w4;
	int moni_f;
	int moni_mode;

	moni_mode = 0;

	app.map_write_ofy = app.map_write_ofx = 0;

	if (app.scr_flg[KEY_DIR_SC_DN] != 0)
	{
		// In this branch the camera takes the view position, and only the bound in the direction
		// of travel is checked: moving right is capped at scr_max_x minus the view width, and
		// moving left is held at scr_min_x.
		d1 = app.view_x - app.scr_x;
		if (d1 > 0)
		{
			app.scr_x = app.view_x;
			if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
			{
				app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
			}
		}
		else
		{
			if (d1 < 0)
			{
				app.scr_x = app.view_x;
				if (app.scr_x < app.scr_min_x)
				{
					app.scr_x = app.scr_min_x;
				}
			}
		}
		d1 = app.view_y - app.scr_y;
		if (d1 > 0)
		{
			app.scr_y = app.view_y;
			if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
			{
				app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
			}
		}
		else
		{
			if (d1 < 0)
			{
				app.scr_y = app.view_y;
				if (app.scr_y < app.scr_min_y)
				{
					app.scr_y = app.scr_min_y;
				}
			}
		}
		d1 = app.view_x - app.mini_scr_x;
		if (d1 > 0)
		{
			app.mini_scr_x = app.view_x;
			if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
			{
				app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
			}
		}
		else
		{
			if (d1 < 0)
			{
				app.mini_scr_x = app.view_x;
				if (app.mini_scr_x < app.scr_min_x)
				{
					app.mini_scr_x = app.scr_min_x;
				}
			}
		}

		d1 = app.view_y - app.mini_scr_y;
		if (d1 > 0)
		{
			app.mini_scr_y = app.view_y;
			if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
			{
				app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
			}
		}
		else
		{
			if (d1 < 0)
			{
				app.mini_scr_y = app.view_y;
				if (app.mini_scr_y < app.scr_min_y)
				{
					app.mini_scr_y = app.scr_min_y;
				}
			}
		}
	}
	else
	{
		// Dead zone of half a cell each way. With a 60-pixel cell, a 960-pixel view, scr_x 0 and
		// xpos 540, the centre is 480 and d1 is 60, so scr_x moves by 30 to 30.
		d1 = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
		if (d1 > app.map_cel_size / 2)
		{
			app.scr_x = app.scr_x + (d1 - app.map_cel_size / 2);
			// On a looping map, once the camera comes within six cells of the far edge, the player
			// is warped near the start and the camera is set seven cells in. scr_y is saved around
			// chara_worp so that only the wrapped axis changes. moni_mode then stops the mini
			// camera from following this frame.
			if (app.scr_loop_flg != 0)
			{
				if (app.scr_x >= app.scr_max_x - (app.scr_put_dot_size_x + 6 * app.map_cel_size))
				{
					moni_f = app.scr_y;
					chara_worp(app, (short)(KEY_DIR_SC_DN * app.map_cel_size), app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
					app.scr_x = app.scr_min_x + app.map_cel_size + 6 * app.map_cel_size;
					app.scr_y = moni_f;
					app.mini_scr_x = app.scr_x - 6 * app.map_cel_size;
					moni_mode = 1;
				}
			}
			else
			{
				if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
				{
					app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
					// With scr_hensu[299] set and the camera at the right edge, a distance past
					// 180 shifts the drawn map left by the excess, capped at 60 pixels: d1 200
					// gives -20, and d1 300 gives -60.
					if (app.scr_hensu[299] != 0 && d1 > 180)
					{
						app.map_write_ofx = (short)((d1 - 180) * -1);
						if (app.map_write_ofx < -60)
						{
							app.map_write_ofx = -60;
						}
					}
				}
			}
		}
		if (d1 < -app.map_cel_size / 2)
		{
			app.scr_x = app.scr_x + (d1 - -app.map_cel_size / 2);
			if (app.scr_loop_flg != 0)
			{
				if (app.scr_x <= app.scr_min_x + 6 * app.map_cel_size)
				{
					moni_f = app.scr_y;
					chara_worp(app, (short)(app.scr_max_x - app.scr_put_dot_size_x - 6 * app.map_cel_size + 4 * app.map_cel_size), app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
					app.scr_x = app.scr_max_x - app.scr_put_dot_size_x - app.map_cel_size - 6 * app.map_cel_size;
					app.scr_y = moni_f;
					app.mini_scr_x = app.scr_x - 6 * app.map_cel_size;
					moni_mode = 1;
				}
			}
			else
			{
				if (app.scr_x < app.scr_min_x)
				{
					app.scr_x = app.scr_min_x;
					// Mirror of the right-edge case: a distance past -180 shifts the map right,
					// capped at 60.
					if (app.scr_hensu[299] != 0 && d1 < -180)
					{
						app.map_write_ofx = (short)((d1 - -180) * -1);
						if (app.map_write_ofx > 60)
						{
							app.map_write_ofx = 60;
						}
					}
				}
			}
		}
		// The vertical axis follows the same dead zone and wrap rules, but has no edge draw
		// offset.
		d1 = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
		if (d1 > app.map_cel_size / 2)
		{
			app.scr_y = app.scr_y + (d1 - app.map_cel_size / 2);
			if (app.scr_loop_flg != 0)
			{
				if (app.scr_y >= app.scr_max_y - app.scr_put_dot_size_y - 6 * app.map_cel_size)
				{
					moni_f = app.scr_x;
					chara_worp(app, app.gchr_x[app.plyIdx], (short)(KEY_DIR_SC_DN * app.map_cel_size), app.gchr_muki[app.plyIdx]);
					app.scr_y = app.scr_min_y + app.map_cel_size + 6 * app.map_cel_size;
					app.scr_x = moni_f;
					app.mini_scr_y = app.scr_y - 6 * app.map_cel_size;
					moni_mode = 1;
				}
			}
			else
			{
				if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
				{
					app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
				}
			}
		}
		if (d1 < -app.map_cel_size / 2)
		{
			app.scr_y = app.scr_y + (d1 - -app.map_cel_size / 2);
			if (app.scr_loop_flg != 0)
			{
				if (app.scr_y <= app.scr_min_y + 6 * app.map_cel_size)
				{
					moni_f = app.scr_x;
					chara_worp(app, app.gchr_x[app.plyIdx], (short)(app.scr_max_y - app.scr_put_dot_size_y - 6 * app.map_cel_size + 4 * app.map_cel_size), app.gchr_muki[app.plyIdx]);
					app.scr_y = app.scr_max_y - app.scr_put_dot_size_y - app.map_cel_size - 6 * app.map_cel_size;
					app.scr_x = moni_f;
					app.mini_scr_y = app.scr_y - 6 * app.map_cel_size;
					moni_mode = 1;
				}
			}
			else
			{
				if (app.scr_y < app.scr_min_y)
				{
					app.scr_y = app.scr_min_y;
				}
			}
		}
		// The mini camera follows only when no wrap happened. Its dead zone is half a cell to the
		// right and down but a full cell to the left and up.
		if (moni_mode == 0)
		{
			d1 = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
			if (d1 > app.map_cel_size / 2)
			{
				app.mini_scr_x = app.mini_scr_x + (d1 - app.map_cel_size / 2);
				if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
				{
					app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
				}

			}
			if (d1 < -app.map_cel_size)
			{
				app.mini_scr_x = app.mini_scr_x + (d1 - -app.map_cel_size);
				if (app.mini_scr_x < app.scr_min_x)
				{
					app.mini_scr_x = app.scr_min_x;
				}
			}
			d1 = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
			if (d1 > app.map_cel_size / 2)
			{
				app.mini_scr_y = app.mini_scr_y + (d1 - app.map_cel_size / 2);
				if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
				{
					app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
				}
			}
			if (d1 < -app.map_cel_size)
			{
				app.mini_scr_y = app.mini_scr_y + (d1 - -app.map_cel_size);
				if (app.mini_scr_y < app.scr_min_y)
				{
					app.mini_scr_y = app.scr_min_y;
				}
			}
		}
	}
	// Every path sets this flag, so each call forces the next redraw.
	app.map_rewrite_flg = 1;
}

/// <summary>
/// Follows xpos/ypos the same way as scroll_map's normal mode, but with no wrapping and no edge
/// offset, and it clamps to both bounds whichever way it moves. For the mini camera, a map narrower
/// than its view puts mini_scr_x at scr_min_x and shrinks the mini view size to scr_max_x.
/// </summary>
void scroll_base_pos_get(GameLib app, int xpos, int ypos)
{
	int d1;

	d1 = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
	if (d1 > app.map_cel_size / 2)
	{
		app.scr_x = app.scr_x + (d1 - app.map_cel_size / 2);
		if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
		{
			app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
		}
	}
	if (d1 < -app.map_cel_size / 2)
	{
		app.scr_x = app.scr_x + (d1 - -app.map_cel_size / 2);
		if (app.scr_x < app.scr_min_x)
		{
			app.scr_x = app.scr_min_x;
		}
		else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
		{
			app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
		}
	}
	d1 = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
	if (d1 > app.map_cel_size / 2)
	{
		app.scr_y = app.scr_y + (d1 - app.map_cel_size / 2);
		if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
		{
			app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
		}
	}
	if (d1 < -app.map_cel_size / 2)
	{
		app.scr_y = app.scr_y + (d1 - -app.map_cel_size / 2);
		if (app.scr_y < app.scr_min_y)
		{
			app.scr_y = app.scr_min_y;
		}
		else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
		{
			app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
		}
	}
	d1 = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
	if (d1 > app.map_cel_size / 2)
	{
		app.mini_scr_x = app.mini_scr_x + (d1 - app.map_cel_size / 2);
		if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
		{
			if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
			{
				app.mini_scr_x = app.scr_min_x;
				app.mini_scr_put_dot_size_x = app.scr_max_x;
			}
			else
			{
				app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
			}
		}
	}
	if (d1 < -app.map_cel_size)
	{
		app.mini_scr_x = app.mini_scr_x + (d1 - -app.map_cel_size);
		if (app.mini_scr_x < app.scr_min_x)
		{
			app.mini_scr_x = app.scr_min_x;
		}
		else if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
		{
			if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
			{
				app.mini_scr_x = app.scr_min_x;
				app.mini_scr_put_dot_size_x = app.scr_max_x;
			}
			else
			{
				app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
			}
		}
	}
	d1 = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
	if (d1 > app.map_cel_size / 2)
	{
		app.mini_scr_y = app.mini_scr_y + (d1 - app.map_cel_size / 2);
		if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
		{
			if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
			{
				app.mini_scr_y = app.scr_min_y;
				app.mini_scr_put_dot_size_y = app.scr_max_y;
			}
			else
			{
				app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
			}
		}
	}
	if (d1 < -app.map_cel_size)
	{
		app.mini_scr_y = app.mini_scr_y + (d1 - -app.map_cel_size);
		if (app.mini_scr_y < app.scr_min_y)
		{
			app.mini_scr_y = app.scr_min_y;
		}
		else if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
		{
			if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
			{
				app.mini_scr_y = app.scr_min_y;
				app.mini_scr_put_dot_size_y = app.scr_max_y;
			}
			else
			{
				app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
			}
		}
	}
}

/// <summary>
/// Returns the camera x that centres an object of width siz at xpos: view 960, siz 60 and xpos 1000
/// give 1000 - 450 = 550. It is clamped to the scroll range unless scr_flg[63] is set.
/// </summary>
int scroll_base_x_get(GameLib app, int xpos, int siz)
{
	int d1;

	d1 = xpos - ((app.scr_put_dot_size_x - siz) / 2);
	if (app.scr_flg[63] == 0)
	{
		if (d1 > app.scr_max_x - app.scr_put_dot_size_x)
		{
			d1 = app.scr_max_x - app.scr_put_dot_size_x;
		}
		else if (d1 < app.scr_min_x)
		{
			d1 = app.scr_min_x;
		}
	}
	return d1;
}

/// <summary>
/// Vertical counterpart of scroll_base_x_get, with the same centring and the same scr_flg[63]
/// exception to clamping.
/// </summary>
int scroll_base_y_get(GameLib app, int ypos, int siz)
{
	int d1;

	d1 = ypos - ((app.scr_put_dot_size_y - siz) / 2);
	if (app.scr_flg[63] == 0)
	{
		if (d1 > app.scr_max_y - app.scr_put_dot_size_y)
		{
			d1 = app.scr_max_y - app.scr_put_dot_size_y;
		}
		else if (d1 < app.scr_min_y)
		{
			d1 = app.scr_min_y;
		}
	}
	return d1;
}

/// <summary>
/// Draws the map only when a redraw is pending, when bit 0 of cptDrw is set, or when
/// scr_flg[KEY_DIR_MAX] is set. Before drawing it clamps the camera, then picks a shake offset and
/// passes the camera position to map_write in whole cells.
/// </summary>
void scr_map_write(GameLib app)
{
	int sx, sy, ox, oy, supOfsX, supOfsY;

	if (app.map_size_x == 0)
	{
		return; 
	}

	if (app.map_rewrite_flg != 0 || (app.cptDrw & 1) != 0 || app.scr_flg[KEY_DIR_MAX] != 0)
	{
		supOfsX = ((app.map_put_size_x - app.scr_put_size_x) * app.map_cel_size) >> 1;
		supOfsY = ((app.map_put_size_y - app.scr_put_size_y) * app.map_cel_size) >> 1;

		__setColor(app, 0);

		if (app.scr_x < app.scr_min_x)
		{
			app.scr_x = app.scr_min_x;
		}
		else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
		{
			app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
		}

		if (app.scr_y < app.scr_min_y)
		{
			app.scr_y = app.scr_min_y;
		}
		else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
		{
			app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
		}

		sx = sy = 0;
		// Effect shake (efe_draw_flg 7) steps through shake_pos_tbl by time elapsed since the
		// effect began; otherwise back_shake steps by the system timer. Either way the 960 by 640
		// screen is first filled with colour 0, so the shifted map leaves no old pixels at its
		// edges.
		if (app.efe_draw_flg == 7 && app.efe_draw_time > 1)
		{
			int timer = (app.efe_draw_st_time - app.efe_draw_time) % 6;

			sx = shake_pos_tbl[timer][0];
			sy = shake_pos_tbl[timer][1];

			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
		}
		else if (shared_data.back_shake != 0)
		{
			int timer = app.sysTim % 6;

			sx = shake_pos_tbl[timer][0];
			sy = shake_pos_tbl[timer][1];

			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
		}

		map_write(app, app.map_rewrite_flg, app.scr_x / app.map_cel_size, app.scr_y / app.map_cel_size, app.scr_put_size_x, app.scr_put_size_y, sx, sy);
	}
}

/// <summary>
/// Draws the tile grid from cell sx,sy in screen space or, when sml is nonzero, a small passability
/// preview at fixed position 120,40. It then ends the texture request and sorts and sends the
/// queued sprite requests.
/// </summary>
void map_write(GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy, int sml = 0)
{
	int imgNum, i, j, xx, yy, sxx, syy;
	int put_cel_size_x, put_cel_size_y;
	int mx, my, oy, scrx, scry, wareitoX, wareitoX2, wareitoY, wareitoY2, moni, sea_no;
	int[] hitlist = new int[3];

	hitlist[0] = 0;
	hitlist[1] = 0;
	hitlist[2] = 0;

	
	imgNum = -1;

	if (app.map_size_x == 0)
	{
		return;
	}

	if (screen_shot_timer > 0)
	{
		fillRectRGB(0, 0, 960, 640,-1,-1,1);
	}

	// Adds one column or row unless the view already reaches the map's last cells, so that a
	// partly scrolled cell at the far edge is still drawn. On a 40-wide map with a 16-cell view
	// this applies while sx is below 24.
	if (sx < app.map_size_x - app.scr_put_size_x)
	{
		sizex = sizex + 1;
	}
	if (sy < app.map_size_y - app.scr_put_size_y)
	{
		sizey = sizey + 1;
	}
	mx = sx + sizex;
	my = sy + sizey;

	int map_draw_base_x;
	int map_draw_base_y;


	if (sml == 0)
	{
		// Subtracting the remainder below one cell aligns the first tile: scr_x 95 with 60-pixel
		// cells starts drawing 35 pixels before scr_ofs_x.
		map_draw_base_x = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx;
		map_draw_base_y = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy - this.screen_ofy;
	}
	else
	{
		map_draw_base_x = 120;
		map_draw_base_y = 40;
	}

	wareitoX = map_draw_base_x;
	wareitoY = map_draw_base_y;

	__setColor(app, 0);


	// Sea frame from 0 to 3, advancing every 16 ticks. With row 0 of map_sea_ofs_tbl, frames 0 to
	// 2 add 0 and frame 3 adds 1 to tiles from KEY_DIR_23 to KEY_DIR_SHARP.
	sea_no = app.sysTim >> 4 & 3;
	set_tex_pofs(0.5f);
	if (sml == 0)
	{
		put_cel_size_x = app.map_cel_size;
		put_cel_size_y = app.map_cel_size;

		if (drawAtPointMapBuff_Write_id_init())
		{
			// Columns run in the outer loop, so the y position is reset to the top row at the
			// start of each column. Tile 255 is drawn as image -1.
			for (xx = sx; xx < mx; ++xx)
			{
				map_draw_base_y = wareitoY;
				for (yy = sy; yy < my; ++yy)
				{
					imgNum = app.map_data[xx][yy] & 0xff;
					if (imgNum < 255)
					{
						// The sea offset is applied only while scr_hensu[299] is 0 or less;
						// otherwise every tile is drawn unchanged.
						if (app.scr_hensu[299] <= 0)
						{
							if (imgNum >= KEY_DIR_23 && imgNum <= KEY_DIR_SHARP)
							{
								id_drawImageNum(app, imgNum + map_sea_ofs_tbl[0][sea_no], map_draw_base_x + ofx, map_draw_base_y + ofy);
							}
							else
							{
								id_drawImageNum(app, imgNum, map_draw_base_x + ofx, map_draw_base_y + ofy);
							}
						}
						else
						{
							if (hitlist[0] != -1)
							{
								wareitoX2 = 0;
								wareitoY2 = 0;
								if (wareitoY2 == 0)
								{
									id_drawImageNum(app, imgNum, map_draw_base_x + ofx, map_draw_base_y + ofy);
								}
							}
							else
							{
								id_drawImageNum(app, imgNum, map_draw_base_x + ofx, map_draw_base_y + ofy);
							}
						}
					}
					else
					{
						id_drawImageNum(app, -1, map_draw_base_x + ofx, map_draw_base_y + ofy);
					}
					map_draw_base_y += put_cel_size_y;
				}
				map_draw_base_x += put_cel_size_x;
			}




			drawAtPointMapBuff_Write_id_end();

	

		}
	}
	else
	{
		// Preview mode: the cell pixel size is divided by 60 and the cell bounds are doubled, so
		// each map cell becomes two by two preview points. These are sampled at multiples of
		// KEY_DIR_16 through land_hit_chk4_sub.
		put_cel_size_x = app.map_cel_size / 60;
		put_cel_size_y = app.map_cel_size / 60;
		int temp = 0;

		sx *= 2;
		mx *= 2;
		sy *= 2;
		my *= 2;
		for (xx = sx; xx < mx; ++xx)
		{
			map_draw_base_y = wareitoY;
			for (yy = sy; yy < my; ++yy)
			{
				int map_hit_flag = land_hit_chk4_sub(app, app.plyIdx, xx * KEY_DIR_16, yy * KEY_DIR_16);

				// A layer value of 283 in the cell containing the sample forces it to draw as
				// passable green.
				if ((app.map_ex_data[xx * KEY_DIR_16 / 60][yy * KEY_DIR_16 / 60] & 0xffff) == 283)
				{
					map_hit_flag = 0;
				}

				if (map_hit_flag == 9)
				{
					__setColor(app, 0x00ffffff);
					_fillRect(map_draw_base_x, map_draw_base_y, put_cel_size_x, put_cel_size_y);
				}
				else if (map_hit_flag == 0)
				{
					__setColor(app, 0x0000ff00);
					_fillRect(map_draw_base_x, map_draw_base_y, put_cel_size_x, put_cel_size_y);
				}
				else
				{
					__setColor(app, 0x00101010);
					_fillRect(map_draw_base_x, map_draw_base_y, put_cel_size_x, put_cel_size_y);
				}

				// Flushes the draw queue and starts a new one every 10000 preview points.
				temp++;
				if(temp>=10000)
				{
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer]);
					temp=0;
				}

				map_draw_base_y += put_cel_size_y;
			}
			map_draw_base_x += put_cel_size_x;
		}
	}

	tex_req_end();

	set_tex_pofs(0);

	SprReqSort(0, shared_data.spr_req_cnt);
	SprReqTrans(0, shared_data.spr_req_cnt, 0);
}

/// <summary>
/// Returns 1 only when all four points, at x and y and KEY_DIR_16 further along each axis, are
/// free. The first blocked point returns 0 at once.
/// </summary>
int land_hit_chk4(GameLib app, int idx, int x, int y)
{
	sbyte data;
	byte hit;

	hit = (byte)land_hit_chk4_sub(app, idx, x, y);

	if (hit == 0)
	{
		return 0;
	}
	hit = (byte)land_hit_chk4_sub(app, idx, x + KEY_DIR_16, y);

	if (hit == 0)
	{
		return 0;
	}
	hit = (byte)land_hit_chk4_sub(app, idx, x, y + KEY_DIR_16);

	if (hit == 0)
	{
		return 0;
	}
	hit = (byte)land_hit_chk4_sub(app, idx, x + KEY_DIR_16, y + KEY_DIR_16);

	if (hit == 0)
	{
		return 0;
	}

	return 1;
}

/// <summary>
/// Tests one pixel point and returns 1 if it is free and 0 if it is blocked. The point is split
/// into a 60-pixel cell and an offset within it; for example 75,130 gives cell 1,2 and offset
/// 15,10. Cells whose hit value is below atrWlk[1] are free.
/// </summary>
int land_hit_chk4_sub(GameLib app, int idx, int x, int y)
{
	int data;
	char[,] hit_tbl = new char[2, 2];
	int hitflg, mapx, mapy, pointX, j, pointY;

	sbyte[,] temp;
	sbyte[] temp2;

	pointY = y % 60;
	mapy = y / 60;
	pointX = x % 60;
	mapx = x / 60;

	hitflg = 0;

	data = map_hit_get(app, 0, mapx, mapy, 1);
	if (data >= app.atrWlk[1])
	{
		data = Glb.Wk.game_system.map_data_get(gameLibWork, mapx, mapy);
		data = Glb.Wk.game_system.map_hit_grp_chk(gameLibWork, data);
		// A group of -1 blocks the whole cell. Any other group picks a row of char_map_hit_tbl
		// holding four flags for the cell's quarters: entries 0 and 1 for the upper pair and 2 and
		// 3 for the lower pair, where '#' means blocked. The offset divided by KEY_DIR_16 must
		// come out as 0 or 1 to index that table.
		if (data == -1)
		{
			hitflg = 1;
		}
		else
		{
			pointX = pointX / KEY_DIR_16;
			pointY = pointY / KEY_DIR_16;
			hit_tbl[0, 0] = GSYS.char_map_hit_tbl[data, 0];
			hit_tbl[1, 0] = GSYS.char_map_hit_tbl[data, 1];
			hit_tbl[0, 1] = GSYS.char_map_hit_tbl[data, 2];
			hit_tbl[1, 1] = GSYS.char_map_hit_tbl[data, 3];

			if (hit_tbl[pointX, pointY] == '#')
			{
				hitflg = 1;
			}
		}
	}

	if (hitflg == 0)
	{
		return 1;
	}
	else
	{
		return 0;
	}
}

/// <summary>
/// Mode 0 returns x and any other mode returns y. A point whose x is -1 takes both values from
/// world_point_tbl_sub, using its second column as the row.
/// </summary>
int world_point_get(GameLib app, int world, int map_num, int get_mode)
{
	int retVal = 0;

	if (world_point_tbl2[world][map_num][0] != -1)
	{
		if (get_mode == 0)
		{
			retVal = world_point_tbl2[world][map_num][0];
		}
		else
		{
			retVal = world_point_tbl2[world][map_num][1];
		}
	}
	else
	{
		if (get_mode == 0)
		{
			retVal = world_point_tbl_sub[world_point_tbl2[world][map_num][1]][0];
		}
		else
		{
			retVal = world_point_tbl_sub[world_point_tbl2[world][map_num][1]][1];
		}
	}
	return retVal;
}

/// <summary>
/// Picks the current place and world, loads the world map images, and sets up any walk of the
/// party. It then counts the worlds that can be drawn, picks the initially selected entry, and
/// finally builds the world objects.
/// </summary>
void world_data_init(GameLib app)
{
	int world;

	// A valid scr_hensu[260] (1 to KEY_DIR_15) becomes the current place. A nonzero scr_flg[88]
	// then overrides it and is cleared, so it takes effect only once.
	if (app.scr_hensu[260] <= KEY_DIR_15 && app.scr_hensu[260] > 0)
	{
		app.scr_hensu[1087] = app.scr_hensu[260];
	}

	if (app.scr_flg[88] != 0)
	{
		app.scr_hensu[1087] = app.scr_flg[88];
		app.scr_flg[88] = 0;
	}

	world = app.genFlg = (sbyte)get_now_world_sub(app, app.scr_hensu[1087]);

	// A nonzero zukan_jump_flg chooses world zukan_jump_flg - 1 for display, while genFlg keeps
	// the world computed from the place.
	if (app.zukan_jump_flg != 0)
	{
		world = app.zukan_jump_flg - 1;
	}

	world_point_list_set(app);

	/* ワールド用画像読み込み */
	app.map_ask_flg = 0;
	app.selUse = 0;
	app.map_ask_flg = 0;

	shared_data.key_spr_not_draw = 1;

	if (app.zukan_jump_flg == 0)
	{
		image_ptn_set_name_png(app, "set", 1, null, -1, KEY_DIR_12 + world, KEY_ALL_WORK_IDX);
	}
	else
	{
		image_ptn_set_name_png(app, "set", 1, null, -1, KEY_DIR_12 + app.zukan_jump_flg - 1, KEY_ALL_WORK_IDX);
	}
	image_ptn_set_name_png(app, "set", KEY_DIR_14, null, -1, KEY_DIR_15, KEY_ALL_WORK_IDX);
	image_ptn_set_name_png(app, "set", KEY_DIR_29, null, -1, KEY_DIR_16, KEY_ALL_WORK_IDX);
	image_ptn_set_name_png(app, "set", KEY_DIR_13, w_kumo02_ptn, 533, KEY_DIR_17, KEY_ALL_WORK_IDX);

	app.draw_world_idx = 0;
	app.draw_world_max = 0;
	app.draw_world_anim_x = 0;

	app.world_mov_time = 0;
	app.world_mov_muki = 3;

	if (app.scr_flg[133] != 99 && app.zukan_jump_flg == 0)
	{
		// scr_flg[133] names the place the party is led to (place number - 1): it walks there from
		// the point of place scr_hensu[1087], both rows of world_map_data_tbl2.
		app.world_mov_x = (short)world_point_get(app, world, world_map_data_tbl2[app.scr_hensu[1087] - 1], 0);
		app.world_mov_y = (short)world_point_get(app, world, world_map_data_tbl2[app.scr_hensu[1087] - 1], 1);
		app.world_mov_x2 = (short)world_point_get(app, world, world_map_data_tbl2[app.scr_flg[133]], 0);
		app.world_mov_y2 = (short)world_point_get(app, world, world_map_data_tbl2[app.scr_flg[133]], 1);
		int i = app.world_mov_x2 - app.world_mov_x;
		int j = app.world_mov_y2 - app.world_mov_y;
		// Facing follows the larger axis: 0 right, 2 left, 3 down and 1 up, and ties go to the
		// vertical choice. Walking from 300,300 to 600,300 gives i = 300 and facing 0. Without a
		// walk the facing stays 3 and world_mov_time stays 0.
		if (abs(i) > abs(j))
		{
			if (i > 0)
			{
				app.world_mov_muki = 0;
			}
			else
			{
				app.world_mov_muki = 2;
			}
		}
		else if (j > 0)
		{
			app.world_mov_muki = 3;
		}
		else
		{
			app.world_mov_muki = 1;
		}
		app.world_mov_time = KEY_ALL_WORK_IDX;
	}

	int moniLen;
	// Counts each of the three worlds that has at least one drawable point.
	for (int i1 = 0; i1 < 3; i1++)
	{
		moniLen = world_point_tbl2[i1].Length;
		for (int i2 = 0; i2 < moniLen; i2++)
		{
			if (world_point_draw_chk(app, i1, i2, -1) != 0)
			{
				app.draw_world_max++;
				break;
			}
		}
	}

	app.mini_scr_x = 0;
	app.help_idx_ana_y = -1;
	app.help_idx_ana_spd = 0;

	/* 選択マップ設定 */
	for (int i = 0; i < app.have_item_list_max2; i++)
	{
		// Each listed entry is a point row; its map id in column 8 leads to its place number in
		// world_map_data_tbl. The first entry matching the current place becomes selUse, and
		// selUse stays 0 when none matches.
		if (app.scr_hensu[1087] == world_map_data_tbl[world_point_tbl2[world][app.shop_item_list[i]][8], 0])
		{
			app.selUse = i;
			break;
		}
	}

	world_obj_init(app, world);

	isDrawButtonMapPage = false;
}

}
