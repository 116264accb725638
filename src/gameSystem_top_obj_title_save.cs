/*
 * Runs the objects drawn over the map, the title screen's scrolling pieces and logo, and the copy
 * of game state to and from save slots. map_top_obj_draw spawns objects from top_obj_make_tbl on
 * frame timers, then moves and draws each of the 400 slots. map_top_obj_draw2 darkens the screen
 * to match the type-3 mode cycle (map_top_obj_mode and map_top_obj_sub_time), which
 * map_top_obj_draw advances. draw_title_init seeds the first three title pieces before draw_title
 * runs each frame. game_save packs scr_flg and scr_hensu into a 14000-byte buffer for one slot,
 * and game_load unpacks it and calls load_set.
 */
using System;
using System.IO;
using UnityEngine;

public partial class gameSystem
{


	// Per map from map 1, (scroll stop area, zoom limit) pairs; none (limit 10 everywhere).
	private short[][] map_zoom_limit_tbl = { new short[0], new short[0] };

	/// <summary>
	/// Pixel rows for title pieces, chosen with srnd % 4. title_bg_y holds plain pixels, not fixed
	/// point.
	/// </summary>
	private short[] title_bg_y_tbl = { 160, 220, 280, 340 };

	/// <summary>
	/// Speeds subtracted from title_bg_x each frame, in 65535-a-pixel units: about 0.5, 1 and 1.5
	/// pixels a frame.
	/// </summary>
	private int[] title_bg_spd_tbl = { 32767, 65535, 98302 };

	// Tinted areas drawn over the map: {flag, map, RGB, alpha, alpha mode, area...}; none.
	private int[][] top_half_area_tbl = new int[0][];

	// Clouds drifting over the map, one row picked at random every 600 frames: { x from the
	// screen's left, pattern (one of three from it), speed x, speed y } (speeds 65535 a pixel).
	// Rows 0-7 are the clouds of kumo00_ptn (555), rows 8-15 those of kumo02_ptn (558).
	private int[,] top_obj_make_tbl = {
		{ 60, 555, 16383, 65535 }, { 180, 555, -16383, 65535 }, { 300, 555, 16383, 65535 }, { 420, 555, -16383, 65535 },
		{ 540, 555, 16383, 65535 }, { 660, 555, -16383, 65535 }, { 780, 555, 16383, 65535 }, { 900, 555, -16383, 65535 },
		{ 60, 558, 16383, 65535 }, { 180, 558, -16383, 65535 }, { 300, 558, 16383, 65535 }, { 420, 558, -16383, 65535 },
		{ 540, 558, 16383, 65535 }, { 660, 558, -16383, 65535 }, { 780, 558, 16383, 65535 }, { 900, 558, -16383, 65535 },
	};

	/// <summary>
	/// Colour passed to SprReqSubRGB for type-2 clouds, indexed by scr_hensu[299] - 1.
	/// </summary>
	private int[] kumo2_col_tbl;

	/// <summary>
	/// Indexed [kind, channel, field]. kind is 0-7, taken from a type-2 pattern's top byte. Channel
	/// 0 drives alpha, 1 vertical scale and 2 horizontal scale, in percent. Fields are the start
	/// value, the peak value and the period in frames.
	/// </summary>
	private int[,,] kumo2_ctrl_tbl;

	// Map files of each area (map_dat_tbl[map] + place, which gctrl_map_idx_get counts the same
	// way): type 0 tiles, 1 and 2 the overlay layers, 3 scroll stops, 4 map warps, 5 encounter
	// zones ("" for an area without encounters), 6 unused, 7 heights (map_data_read).
	// Area 0 is the world map, 6 the village (map 1), 12 the field (map 2), 94 map 17 (where the
	// clear data starts, gameSystem_save_slot_game_end.cs clear_save_make).
	private string[][] map_ptn_file_tbl = {
		new string[] { "map_000_0", "map_000_1", "map_000_2", "map_000_3", "map_000_4", "", "", "map_000_7" },
		null, null, null, null, null,
		new string[] { "map_006_0", "map_006_1", "map_006_2", "map_006_3", "map_006_4", "", "", "map_006_7" },
		null, null, null, null, null,
		new string[] { "map_012_0", "map_012_1", "map_012_2", "map_012_3", "map_012_4", "map_012_5", "", "map_012_7" },
		null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		null, null, null, null, null, null,
		new string[] { "map_094_0", "map_094_1", "map_094_2", "map_094_3", "map_094_4", "", "", "map_094_7" },
	};


	/// <summary>
	/// Spawns type 0, 2 and 3 objects on the shared make_time counter, then steps each used slot
	/// and draws it. Kinds 0 and 2 hold world coordinates and draw relative to scr_x/scr_y; kinds 1
	/// and 3 hold screen coordinates. All positions are pixels times 65535.
	/// </summary>
	private void map_top_obj_draw(GameLib app)
	{
		int x = 0;
		int y = 0;
		int idx = 0;
		int ptn = 0;
		// Random sideways jitter of about -0.5, 0 or +0.5 pixel for type-1 objects.
		int[] shake_tbl = new int[3]
		{
			-32767,
			0,
			32767
		};
		int wind = 0;
		int count;
		int i;
		int kind;
		int col;
		int img;
		int j;
		int phase;
		int period;
		int[] scale = new int[3];
		if (app.map_top_obj_on == 0 || app.scr_flg[139] != 0)
		{
			return;
		}
		// While rireki_disp_flg is set, nothing spawns and types 1 and 2 stop moving. Types 0 and
		// 3 still move below.
		if (app.rireki_disp_flg == 0)
		{
			app.map_top_obj_make_time++;
			if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3)
			{
				if (app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182] == 0)
				{
					// The type-3 cycle starts only from mode 0, with a 30% chance at each
					// 600-frame tick, and only when no script lock or message wait is active.
					if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && srnd(app) % 100 < 30 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
					{
						app.map_top_obj_mode = 1;
					}
					// While the cycle runs (mode 1-3), no type-0 clouds spawn.
					if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0)
					{
						// Rows 0-7 only, so the base is pattern 555; adding srnd % 3 gives 555,
						// 556 or 557.
						idx = (srnd(app) & 7);
						ptn = top_obj_make_tbl[idx, 1] + srnd(app) % 3;
						// When zoomed, the row's x is doubled from the screen's left half-width,
						// and the cloud starts 320 pixels plus twice its height above the scroll
						// position. Example: scr_x 1000, screen_width 960, row x 300 gives 1000 -
						// 480 + 600 = 1120 before the srnd % 120 - 60 jitter.
						if (layer_zoom[1] != 1f || (int)zoom_normal_flg != 0)
						{
							x = app.scr_x - screen_width / 2 + top_obj_make_tbl[idx, 0] * 2 + srnd(app) % 120 - 60;
							y = app.scr_y - 320 - get_ptn_height(app, ptn) * 2;
						}
						else
						{
							x = app.scr_x + top_obj_make_tbl[idx, 0] + srnd(app) % 120 - 60;
							y = app.scr_y - get_ptn_height(app, ptn) * 2;
						}
						map_top_obj_make(app, 0, x * 65535, y * 65535, ptn, top_obj_make_tbl[idx, 2], top_obj_make_tbl[idx, 3]);
					}
				}
				// Mode 1 lasts 10 frames and then becomes mode 2. Mode 2 holds until a lock or
				// message appears, or a 40% roll at each 300-frame tick passes. Mode 3 lasts 20
				// frames and then returns to mode 0.
				if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1)
				{
					if (app.map_top_obj_mode == 3)
					{
						app.map_top_obj_sub_time++;
						if (app.map_top_obj_sub_time >= 20)
						{
							app.map_top_obj_mode = 0;
							app.map_top_obj_sub_time = 0;
						}
					}
					else if (app.map_top_obj_mode == 1)
					{
						app.map_top_obj_sub_time++;
						if (app.map_top_obj_sub_time >= 10)
						{
							app.map_top_obj_mode = 2;
							app.map_top_obj_sub_time = 0;
						}
					}
					else if (app.map_top_obj_mode == 2)
					{
						if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
						{
							app.map_top_obj_mode = 3;
							app.map_top_obj_sub_time = 0;
						}
						else if (app.map_top_obj_make_time % 300 == 0 && srnd(app) % 100 < 40)
						{
							app.map_top_obj_mode = 3;
							app.map_top_obj_sub_time = 0;
						}
						// Every 5 frames, 24 objects are spread across 1.5 screen widths. Because
						// make_time % 5 is 0 here, ptn is only 0 or 5, so every other row shifts
						// left. Example: width 960 gives a 60-pixel spacing; 60 / 10 * 5 shifts
						// the row 30 pixels, half a spacing.
						if (app.map_top_obj_make_time % 5 == 0)
						{
							ptn = app.map_top_obj_make_time % 10;
							count = 24;
							i = 0;
							while (i < count)
							{
								x = -screen_ofx - screen_width / 2 + (screen_width + screen_width / 2) / count * i + srnd(app) % 20 - 10 - (screen_width + screen_width / 2) / count / 10 * ptn;
								y = -screen_ofy - 50 + srnd(app) % 30;
								// Pattern -1 is never drawn by the loop below. Speeds are 30 -
								// srnd % 20 pixels across and 50 - srnd % 20 pixels down a frame,
								// in screen coordinates. A negative idx means no slot was given,
								// so work is not set.
								idx = map_top_obj_make(app, 3, x * 65535, y * 65535, -1, (20 - (srnd(app) % 20 - 10)) * 65535, (40 - (srnd(app) % 20 - 10)) * 65535);
								if (idx >= 0)
								{
									app.map_top_obj_work[idx] = 330;
								}
								i++;
							}
						}
					}
				}
			}
			else if (app.map_top_obj_type == 2 && app.map_top_obj_make_time % 600 == 0)
			{
				// Rows 8-15 give base pattern 558. A random kind 0-7 is packed into bits 24-31,
				// and the low 24 bits keep the pattern for size lookups. Unlike type 0, the height
				// is not doubled.
				idx = (srnd(app) & 7) + 8;
				ptn = (top_obj_make_tbl[idx, 1] | ((srnd(app) & 7) << 24));
				if (layer_zoom[1] != 1f || (int)zoom_normal_flg != 0)
				{
					x = app.scr_x - screen_width / 2 + top_obj_make_tbl[idx, 0] * 2 + srnd(app) % 120 - 60;
					y = app.scr_y - 320 - get_ptn_height(app, ptn & 0xFFFFFF);
				}
				else
				{
					x = app.scr_x + top_obj_make_tbl[idx, 0] + srnd(app) % 120 - 60;
					y = app.scr_y - get_ptn_height(app, ptn & 0xFFFFFF);
				}
				map_top_obj_make(app, 2, x * 65535, y * 65535, ptn, top_obj_make_tbl[idx, 2], top_obj_make_tbl[idx, 3]);
			}
		}
		// Wind in pixels a frame, turned to fixed point for type-1 objects.
		wind = app.map_top_obj_wind * 65535;
		clip_enable_flg = false;
		// A use value below 0 marks a free slot; 0-3 select the kind.
		for (i = 0; i < 400; i++)
		{
			if (app.map_top_obj_use[i] < 0)
			{
				continue;
			}
			if (app.map_top_obj_use[i] == 0)
			{
				app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
				app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
				x = app.map_top_obj_x[i] / 65535 - app.scr_x;
				y = app.map_top_obj_y[i] / 65535 - app.scr_y;
				// During the type-3 cycle, type-0 clouds fade by 10 alpha a frame. At 0 the check
				// below frees them.
				if (app.map_top_obj_mode >= 1)
				{
					app.map_top_obj_alpha[i] -= 10;
					if (app.map_top_obj_alpha[i] <= 0)
					{
						app.map_top_obj_alpha[i] = 0;
					}
				}
			}
			else if (app.map_top_obj_use[i] == 1)
			{
				if (app.rireki_disp_flg == 0)
				{
					// Falls 0-2 pixels plus its own speed. Wind pushes it only while it is inside
					// the visible strip.
					app.map_top_obj_x[i] += shake_tbl[srnd(app) % 3];
					app.map_top_obj_y[i] += srnd(app) % 3 * 65535 + app.map_top_obj_spdy[i];
					if (app.map_top_obj_x[i] / 65535 >= -screen_ofx && app.map_top_obj_x[i] / 65535 < 960 + screen_ofx)
					{
						app.map_top_obj_x[i] += wind;
					}
				}
				x = app.map_top_obj_x[i] / 65535;
				y = app.map_top_obj_y[i] / 65535;
				// With wind on, an object that has just crossed an edge by less than 10 pixels
				// wraps to the other side. One that overshoots further in a single frame does not
				// wrap; it is freed only by the bottom limit or zero alpha.
				if (app.map_top_obj_wind != 0)
				{
					if (app.map_top_obj_x[i] / 65535 >= 960 + screen_ofx && app.map_top_obj_x[i] / 65535 < 960 + screen_ofx + 10)
					{
						app.map_top_obj_x[i] = -screen_ofx * 65535;
					}
					else if (app.map_top_obj_x[i] / 65535 < -screen_ofx && app.map_top_obj_x[i] / 65535 > -screen_ofx - 10)
					{
						app.map_top_obj_x[i] = (960 + screen_ofx - 1) * 65535;
					}
				}
			}
			else if (app.map_top_obj_use[i] == 2)
			{
				if (app.rireki_disp_flg == 0)
				{
					app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
					app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
				}
				x = app.map_top_obj_x[i] / 65535 - app.scr_x;
				y = app.map_top_obj_y[i] / 65535 - app.scr_y;
			}
			else if (app.map_top_obj_use[i] == 3)
			{
				app.map_top_obj_x[i] += app.map_top_obj_spdx[i];
				app.map_top_obj_y[i] += app.map_top_obj_spdy[i];
				x = app.map_top_obj_x[i] / 65535;
				y = app.map_top_obj_y[i] / 65535;
			}
			if (app.rireki_disp_flg == 0)
			{
				app.map_top_obj_time[i]++;
			}
			// Type 3 is freed past the bottom or right screen edge. Any kind is freed 1.5 screen
			// heights down or at zero alpha.
			if (app.map_top_obj_use[i] == 3 && (y >= 640 + screen_ofy || x >= 960 + screen_ofx))
			{
				app.map_top_obj_use[i] = -1;
			}
			else if (y >= screen_height + screen_height / 2 || app.map_top_obj_alpha[i] == 0)
			{
				app.map_top_obj_use[i] = -1;
			}
			else if (app.map_top_obj_ptn[i] >= 0)
			{
				if (app.map_top_obj_use[i] == 2)
				{
					// Splits the packed value back into the kumo2_ctrl_tbl kind and the pattern.
					kind = ((app.map_top_obj_ptn[i] >> 24) & 0xFF);
					ptn = (app.map_top_obj_ptn[i] & 0xFFFFFF);
					for (j = 0; j < 3; j++)
					{
						// Triangle wave: the first half-period moves start to peak, the second
						// moves back. Example: start 80, peak 120, period 100, time 75 gives phase
						// 25 in the second half, so 120 + (80 - 120) * 25 / 50 = 100.
						phase = app.map_top_obj_time[i] % kumo2_ctrl_tbl[kind, j, 2];
						period = kumo2_ctrl_tbl[kind, j, 2];
						if (phase < period / 2)
						{
							scale[j] = kumo2_ctrl_tbl[kind, j, 0] + (kumo2_ctrl_tbl[kind, j, 1] - kumo2_ctrl_tbl[kind, j, 0]) * phase / (period / 2);
						}
						else
						{
							phase -= period / 2;
							scale[j] = kumo2_ctrl_tbl[kind, j, 1] + (kumo2_ctrl_tbl[kind, j, 0] - kumo2_ctrl_tbl[kind, j, 1]) * phase / (period / 2);
						}
					}
					// all_ptn holds four ints per pattern: source x, source y, width and height.
					// Subtracting half the scaled size keeps the cloud centred while it pulses.
					img = app.all_idx[ptn];
					idx = ptn * 4;
					col = kumo2_col_tbl[app.scr_hensu[299] - 1];
					SprReqSubRGB(shared_data.all_img[img], x - app.all_ptn[idx + 2] * scale[2] / 100 / 2, y - app.all_ptn[idx + 3] * scale[1] / 100 / 2, app.all_ptn[idx], app.all_ptn[idx + 1], app.all_ptn[idx + 2], app.all_ptn[idx + 3], 0, 0, (float)scale[2] / 100f, (float)scale[1] / 100f, 0, 0, 0, scale[0], col);
				}
				else if (app.map_top_obj_use[i] == 0)
				{
					// Type-0 clouds draw with their own fading alpha; other kinds draw with plain
					// draw_ptn.
					draw_ptn_sub2(app, app.map_top_obj_ptn[i], x, y, 200, 200, 0, app.map_top_obj_alpha[i], 100, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					draw_ptn(app, app.map_top_obj_ptn[i], x, y);
				}
			}
		}
		clip_enable_flg = true;
	}

	/// <summary>
	/// Draws the darkening that goes with the type-3 cycle over the whole screen, after the
	/// objects.
	/// </summary>
	private void map_top_obj_draw2(GameLib app)
	{
		if (app.map_top_obj_on == 0 || app.scr_flg[139] != 0)
		{
			return;
		}
		if (app.map_top_obj_mode == 1)
		{
			// sub_time 0-9 gives levels 0-4, an alpha of level * 10% of 255. At sub_time 9: 4 * 10
			// * 255 / 100 = 102.
			int level = app.map_top_obj_sub_time / 2;
			fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0 | ((level * 10 * 255 / 100) << 24), 0, 1);
		}
		else if (app.map_top_obj_mode == 3)
		{
			// Mode 3 holds level 0 (alpha 127) for its first 10 frames, then fades. At sub_time 19
			// the level is 4, so the alpha is 1 * 10 * 255 / 100 = 25.
			int level = 0;
			if (app.map_top_obj_sub_time >= 10)
			{
				level = (app.map_top_obj_sub_time - 10) / 2;
			}
			fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0 | (((5 - level) * 10 * 255 / 100) << 24), 0, 1);
		}
		else if (app.map_top_obj_mode == 2)
		{
			fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 2130706432, 0, 1);
		}
		clip_enable_flg = false;
		clip_enable_flg = true;
	}

	/// <summary>
	/// Shifts type-0 clouds by a pixel offset, only while scr_hensu[299] is 0 or below. Other kinds
	/// keep their positions.
	/// </summary>
	private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
	{
		if (app.scr_hensu[299] <= 0 && app.map_top_obj_on != 0 && app.scr_flg[139] == 0)
		{
			for (int i = 0; i < 400; i++)
			{
				if (app.map_top_obj_use[i] >= 0 && app.map_top_obj_use[i] == 0)
				{
					app.map_top_obj_x[i] += ofx * 65535;
					app.map_top_obj_y[i] += ofy * 65535;
				}
			}
		}
	}

	/// <summary>
	/// Fills the screen with the first entry whose map matches, whose flag is negative or set, and
	/// whose area list (from index 5) holds the player's scroll stop area. The alpha percent is
	/// scaled to 0-255, and alpha_mode is reset to 0 afterward.
	/// </summary>
	private void top_half_draw(GameLib app)
	{
		int area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		int count = top_half_area_tbl.Length;
		for (int i = 0; i < count; i++)
		{
			if (top_half_area_tbl[i][1] != app.scr_hensu[299] || (top_half_area_tbl[i][0] >= 0 && app.scr_flg[top_half_area_tbl[i][0]] == 0))
			{
				continue;
			}
			int len = top_half_area_tbl[i].Length;
			int j = 5;
			while (j < len)
			{
				if (top_half_area_tbl[i][j] == area)
				{
					break;
				}
				j++;
			}
			if (j < len)
			{
				shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
				fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, top_half_area_tbl[i][2] | ((top_half_area_tbl[i][3] * 255 / 100) << 24), 0, 1);
				shared_data.alpha_mode = 0;
				break;
			}
		}
	}

	private short get_ply_ptn(GameLib app, int chr)
	{
		// Player patterns are consecutive from 46, one per character number.
		short result = (short)(46 + chr);
		return result;
	}

	private int item_icon_ptn_get(GameLib app, int item_no)
	{
		int result = get_item_icon(item_no);
		return result;
	}

	/// <summary>
	/// Saves the four srnd state words, advances srnd 0-99 times by the clock's millisecond, places
	/// three pieces, then restores the state. The title's randomness therefore does not shift the
	/// game's random sequence. Piece k starts at a table x plus k * 30 pixels.
	/// </summary>
	private void draw_title_init(GameLib app)
	{
		int[] start_x_tbl = new int[4]
		{
			200,
			400,
			600,
			800
		};
		app.title_bg_cnt = 0;
		app.title_bg_cnt2 = 0;
		app.title_bg_add = 32767;
		for (int i = 0; i < 10; i++)
		{
			app.title_bg_use[i] = 0;
		}
		long saved_x = app.srnd_x[0];
		long saved_y = app.srnd_y[0];
		long saved_z = app.srnd_z[0];
		long saved_w = app.srnd_w[0];
		int skip_cnt = DateTime.Now.Millisecond % 100;
		for (int j = 0; j < skip_cnt; j++)
		{
			srnd(app);
		}
		for (int k = 0; k < 3; k++)
		{
			app.title_bg_use[k] = 1;
			app.title_bg_x[k] = (start_x_tbl[srnd(app) % 4] + k * 30) * 65535;
			app.title_bg_y[k] = title_bg_y_tbl[srnd(app) % 4];
			app.title_bg_spd[k] = title_bg_spd_tbl[srnd(app) % 3];
		}
		app.srnd_x[0] = saved_x;
		app.srnd_y[0] = saved_y;
		app.srnd_z[0] = saved_z;
		app.srnd_w[0] = saved_w;
	}

	/// <summary>
	/// The background is scaled to fit screen_height and drawn with clipping off. Every 1000 frames
	/// the first free of 10 slots gets a piece at the right edge; if all are busy, none is added.
	/// The counter wraps at 30000, a multiple of 1000, so the spawn rhythm stays even.
	/// </summary>
	private void draw_title(GameLib app)
	{
		int logo_y = 10;
		clip_enable_flg = false;
		int bg_width = 1280;
		int bg_height = 720;
		float bg_scale = (float)screen_height / (float)bg_height;
		SprReqSubF(shared_data.all_img[2], -88, 0, 0, 0, bg_width, bg_height, 0, 0, bg_scale, bg_scale, 0, -1, 0, 100, 100);
		clip_enable_flg = true;
		int ptn_ofs = 2236;
		if (app.title_bg_cnt2 % 1000 == 0)
		{
			for (int i = 0; i < 10; i++)
			{
				if (app.title_bg_use[i] == 0)
				{
					app.title_bg_use[i] = 1;
					app.title_bg_x[i] = screen_width * 65535;
					app.title_bg_y[i] = title_bg_y_tbl[srnd(app) % 4];
					app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app) % 3];
					break;
				}
			}
		}
		app.title_bg_cnt2++;
		if (app.title_bg_cnt2 >= 30000)
		{
			app.title_bg_cnt2 = 0;
		}
		for (int j = 0; j < 10; j++)
		{
			if (app.title_bg_use[j] != 0)
			{
				SprReqSubRGB(shared_data.all_img[app.all_idx[559]], app.title_bg_x[j] / 65535, app.title_bg_y[j], app.all_ptn[ptn_ofs], app.all_ptn[ptn_ofs + 1], app.all_ptn[ptn_ofs + 2], app.all_ptn[ptn_ofs + 3], 0, 0, 1f, 1f, 0, 0, 0, 100, 16777215);
				app.title_bg_x[j] -= app.title_bg_spd[j];
				if (app.title_bg_x[j] / 65535 < -screen_ofx - app.all_ptn[ptn_ofs + 2])
				{
					app.title_bg_use[j] = 0;
				}
			}
		}
		// The logo appears in 10-pixel slices. Slice k starts at logo_cnt k + 1 and gains 2 alpha
		// a frame; past 100 it joins the opaque prefix drawn in one piece. Example: slice 0 is
		// done at logo_cnt 51. Once the done slices cover the width, logo_cnt becomes -1 and the
		// logo draws whole.
		if (app.logo_cnt != -1)
		{
			ptn_ofs = 2216;
			app.logo_cnt++;
			int done_cnt = 0;
			for (int k = 0; k < (app.all_ptn[ptn_ofs + 2] + 9) / 10; k++)
			{
				if (app.logo_cnt <= k)
				{
					continue;
				}
				int alpha = (app.logo_cnt - k) * 2;
				if (alpha > 100)
				{
					done_cnt = k + 1;
					if (done_cnt * 10 >= app.all_ptn[ptn_ofs + 2])
					{
						app.logo_cnt = -1;
					}
					continue;
				}
				int slice_w = 10;
				// The last slice takes the remainder. A 205-pixel logo has 21 slices, and the last
				// one is 5 wide.
				if (k * 10 + 10 > app.all_ptn[ptn_ofs + 2])
				{
					slice_w = app.all_ptn[ptn_ofs + 2] - k * 10;
				}
				SprReqSub(shared_data.all_img[app.all_idx[554]], 480 - app.all_ptn[ptn_ofs + 2] / 2 + k * 10, -screen_ofy + logo_y, app.all_ptn[ptn_ofs] + k * 10, app.all_ptn[ptn_ofs + 1], slice_w, app.all_ptn[ptn_ofs + 3], 0, 0, 100, 100, 0, -1, 0, alpha, 100);
			}
			if (done_cnt > 0)
			{
				SprReqSub(shared_data.all_img[app.all_idx[554]], 480 - app.all_ptn[ptn_ofs + 2] / 2, -screen_ofy + logo_y, app.all_ptn[ptn_ofs], app.all_ptn[ptn_ofs + 1], done_cnt * 10, app.all_ptn[ptn_ofs + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
			}
		}
		else
		{
			draw_ptn(app, 554, 480 - get_ptn_width(app, 554) / 2, -screen_ofy + logo_y);
		}
		_drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 608 - Iget_image_height(3) + screen_ofy);
	}

	/// <summary>
	/// Both formulas give slot = save_no; for example, 5 becomes 4 + 1. Slot 3 differs: it skips
	/// the quest record, stores the player position instead of calling q_save, and sets
	/// sys_save[17] when the write succeeds.
	/// </summary>
	private int game_save(GameLib app, long timew, int save_no)
	{
		int sys_result = 1;
		int[] slot_base = new int[2] { 0, 4 };
		int slot;
		if (save_no <= 3)
		{
			slot = slot_base[0] + save_no;
		}
		else
		{
			slot = slot_base[1] + (save_no - 3 - 1);
		}
		app.startGameTime = currentTimeMillis();
		// The play time in ms is stored as four 16-bit words, then as whole hours and leftover
		// seconds. Example: 7384000 ms is 7384 s, giving 2 hours and 184 seconds.
		app.scr_hensu[280] = (short)(timew & 0xFFFF);
		app.scr_hensu[281] = (short)((timew >> 16) & 0xFFFF);
		app.scr_hensu[282] = (short)((timew >> 32) & 0xFFFF);
		app.scr_hensu[283] = (short)((timew >> 48) & 0xFFFF);
		timew /= 1000L;
		app.scr_hensu[284] = (short)(timew / 3600);
		timew %= 3600L;
		app.scr_hensu[285] = (short)timew;
		sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
		if (app.yuka_dam_ptn != -1)
		{
			app.scr_hensu[1083] = app.yuka_dam_posx;
			app.scr_hensu[1084] = app.yuka_dam_posy;
			app.scr_hensu[1082] = app.yuka_dam_ptn;
		}
		if (save_no != 3)
		{
			app.scr_hensu[765] = (short)get_now_quest(app, app.scr_flg, 0);
		}
		// mem_flg and mem_hensu are copied before q_save, so they hold the state from before that
		// call.
		for (int i = 0; i < 2000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (int j = 0; j < 6000; j++)
		{
			app.mem_hensu[j] = app.scr_hensu[j];
		}
		if (save_no == 3)
		{
			if (app.clr_save_flg == 0)
			{
				app.mem_hensu[294] = app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
				app.mem_hensu[295] = app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
				app.mem_hensu[1110] = app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			}
		}
		else
		{
			q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
		}
		// Buffer layout: 2000 flag bytes, then 6000 shorts from byte 2000 (12000 bytes), for 14000
		// bytes in all.
		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 6000);
		int result = data_idx_save(app, app.any_buff, 1 + slot, 0, 14000);
		// Saves other than slot 3 record the last slot in sys_save[4]. Above 3 it subtracts 1 (4
		// becomes 3, 5 becomes 4), closing the gap.
		if (save_no < 3 || save_no > 3)
		{
			if (app.sys_save[140] == 0 && get_have_item_num(app, 349, 0) != 0)
			{
				app.sys_save[140] = 1;
			}
			if (save_no < 3)
			{
				app.sys_save[4] = (sbyte)save_no;
			}
			else
			{
				app.sys_save[4] = (sbyte)(save_no - 1);
			}
			data_idx_save(app, app.sys_save, 0, 0, 320);
			data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
		}
		else if (save_no == 3 && result > 0)
		{
			app.sys_save[17] = 1;
			data_idx_save(app, app.sys_save, 0, 0, 320);
		}
		if (result < 0 || sys_result < 0)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Clears both live and mem copies, then reads the slot written by game_save into
	/// scr_flg/scr_hensu. Only slot 3 copies the loaded state into mem before load_set(true).
	/// </summary>
	private void game_load(GameLib app, int load_no)
	{
		int[] slot_base = new int[2] { 0, 4 };
		int slot;
		if (load_no <= 3)
		{
			slot = slot_base[0] + load_no;
		}
		else
		{
			slot = slot_base[1] + (load_no - 3 - 1);
		}
		for (int i = 0; i < 2000; i++)
		{
			app.mem_flg[i] = (app.scr_flg[i] = 0);
		}
		for (int j = 0; j < 6000; j++)
		{
			app.mem_hensu[j] = (app.scr_hensu[j] = 0);
		}
		data_idx_load(app, app.any_buff, 1 + slot, 14000);
		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 6000);
		// Gives item 349 back when the system save says it was once held.
		if (app.sys_save[140] != 0 && get_have_item_num(app, 349, 0) == 0)
		{
			item_chk(app, 349, 1);
		}
		item_dat_set2(app, 373, GetTicket(app));
		if (shared_data.crack_flg == 0)
		{
			app.scr_flg[29] = 0;
		}
		else
		{
			app.scr_flg[29] = 1;
		}
		app.scr_hensu[59] = 1;
		app.scr_flg[185] = 2;
		if (load_no < 3 || load_no > 3)
		{
			load_set(app, false);
		}
		else
		{
			for (int k = 0; k < 2000; k++)
			{
				app.mem_flg[k] = app.scr_flg[k];
			}
			for (int l = 0; l < 6000; l++)
			{
				app.mem_hensu[l] = app.scr_hensu[l];
			}
			load_set(app, true);
		}
		game_q_save_flg = 1L;
		app.bk_layer_zoom = 0f;
		app.game_load_flg = 1;
		trophy_data_chk(app, -1);
	}

	/// <summary>
	/// Returns 1 only when the file savedata4 exists under mem_path.
	/// </summary>
	private int quick_save_chk(GameLib app)
	{
		int result = 0;
		string path = mem_path + string.Format("savedata{0}", 4);
		if (File.Exists(path))
		{
			result = 1;
		}
		return result;
	}

	private void cock_half_wait_init(GameLib app)
	{
		// Held direction input skips the 40-frame wait; otherwise the wait starts with alpha 100.
		if (shared_data.key_deg != -1 || icade_move_key_on())
		{
			app.cock_half_wait = 0;
		}
		else
		{
			app.cock_half_wait = 40;
			app.cock_draw_alpha = 100;
		}
	}

	/// <summary>
	/// An empty file name returns 1 without reading. Otherwise it returns file_read's result,
	/// reading up to 524288 bytes.
	/// </summary>
	private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
	{
		int result = -1;
		if (map_ptn_file_tbl[idx][type].Length > 0)
		{
			result = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288);
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Returns 10 unless the map's table holds the player's scroll stop area, read as (area, limit)
	/// pairs.
	/// </summary>
	private int map_zoom_limit_chk(GameLib app)
	{
		int limit = 10;
		if (app.scr_hensu[299] > 0)
		{
			int area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			int i;
			for (i = 0; i < map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; i += 2)
			{
				if (map_zoom_limit_tbl[app.scr_hensu[299] - 1][i] == area)
				{
					limit = map_zoom_limit_tbl[app.scr_hensu[299] - 1][i + 1];
					break;
				}
			}
		}
		return limit;
	}

	private void pad_chg_draw(GameLib app, int alpha)
	{
		int scale = 100;
		int ofx = 0;
		int ofy = 0;
		if (app.key_pad_chg_draw == 0)
		{
			return;
		}
		// While pad_chg_wait is set, pattern 182 is drawn and no touch key is registered.
		if (app.pad_chg_wait > 0)
		{
			draw_ptn_sub2(app, 182, 890 + screen_ofx, 435 - screen_ofy, 50, 50, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			return;
		}
		if ((app.joy & key_idx_flg_tbl[35]) != 0L)
		{
			scale = 120;
			int half_w = get_ptn_width(app, 181) / 2;
			int half_h = get_ptn_height(app, 181) / 2;
			// Shifts the 120% icon by a quarter of the growth. Example: half_w 40 gives (40 - 48)
			// / 2 = -4.
			ofx = (half_w - half_w * scale / 100) / 2;
			ofy = (half_h - half_h * scale / 100) / 2;
		}
		draw_ptn_sub2(app, 181, 890 + screen_ofx + ofx, 435 - screen_ofy + ofy, 50 * scale / 100, 50 * scale / 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(35, 890 + screen_ofx, 435 - screen_ofy, get_ptn_width(app, 181) / 2, get_ptn_height(app, 181) / 2, 1, 2);
	}

	private void pad_chg_chk(GameLib app)
	{
		// Acts only on a fresh trigger, with no pending wait and no queued player move.
		if (app.key_pad_chg_draw != 0 && (app.joyTrg & 0x800000000L) != 0L && app.pad_chg_wait == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			snd_req_sub(app, 24, 1);
			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = (zoom_ty = -1);
			// At 0 or 1, sys_save[28] becomes sys_save[42] + 2. Otherwise it takes back
			// sys_save[62].
			if (app.sys_save[28] <= 1)
			{
				app.sys_save[28] = (sbyte)(app.sys_save[42] + 2);
			}
			else
			{
				app.sys_save[28] = app.sys_save[62];
			}
			app.pad_chg_wait = 5;
		}
	}
}
