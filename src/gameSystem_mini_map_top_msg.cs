/*
 * Draws parts of the field and battle screens and answers small lookups for them. mini_map_write
 * copies a window of the mini-map image to the screen and marks the scrolling character with a
 * blinking dot. top_msg_draw ages and renders up to 30 queued top messages and moves each expired
 * one into the message history, and skl_setumei_chk expands numeric placeholders in skill
 * descriptions. Most other methods read or write party data in app.scr_hensu at fixed offsets:
 * slots 1050+ and 269+ hold two six-entry character orderings, and per-character values sit at
 * offsets such as 466, 530, 594, 784, 984 and 992 plus the character number.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// RGB colours indexed by column 3 of each top_msg_tbl row. It has no initializer here, so it
	/// is null until assigned.
	/// </summary>
	private int[] top_msg_col_tbl;
	private int[] stat_taisei_darw_list = { };	// resistance bits shown as icons (gameSystem_btl_status_counter.cs): none shipped
	/// <summary>
	/// With scale 3, each map cell becomes 3 mini-map pixels, and the source position inside a cell
	/// is rem/(60/3). For example, with sx_base 250 and a cell size of 60, cel_x is 4, rem_x is 10
	/// and the source x is 4*3+10/20 = 12. The method returns early when no map is loaded or image
	/// slot 57 is absent.
	/// </summary>
	private void mini_map_write(gameSystem.GameLib app, int mode, int sx_base, int sy_base, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy)
	{
		int scale = 3;
		int div = 1;
		if (app.map_size_x == 0 || this.shared_data.all_img[57] == -1)
		{
			return;
		}
		int cel_x = sx_base / app.map_cel_size;
		int cel_y = sy_base / app.map_cel_size;
		int rem_x = sx_base % app.map_cel_size;
		int rem_y = sy_base % app.map_cel_size;
		int view_w = (app.scr_max_x - app.scr_min_x) / 60;
		int view_h = (app.scr_max_y - app.scr_min_y) / 60;
		int draw_w = view_w;
		int draw_h = view_h;
		// Mode 2 draws the window starting at the scroll origin. The other mode centres the window
		// on the character.
		if ((int)app.sys_save[65] == 2)
		{
			// Shrinks the window in cells so it does not run past the map's right or bottom edge.
			if (cel_x + draw_w > app.scr_max_x / app.map_cel_size)
			{
				draw_w = app.scr_max_x / app.map_cel_size - cel_x;
			}
			if (cel_y + draw_h > app.scr_max_y / app.map_cel_size)
			{
				draw_h = app.scr_max_y / app.map_cel_size - cel_y;
			}
			this.SprReqSub(this.shared_data.all_img[57], map_px + ofx * scale, map_py + ofy * scale, (cel_x * scale + rem_x / (60 / scale)) / div, (cel_y * scale + rem_y / (60 / scale)) / div, draw_w * scale / div, draw_h * scale / div, 0, 0, 100 * div, 100 * div, 0, -1, 0, 65, 100);
			this.mini_map_parts_set(app, cel_x * scale + rem_x / (60 / scale), cel_y * scale + rem_y / (60 / scale), draw_w * scale, draw_h * scale, 0, 0, map_px + ofx * scale, map_py + ofy * scale);
			// sysTim/8 & 1 flips every 8 ticks, so the marker alternates between two colours.
			if ((app.sysTim / 8 & 1) == 0)
			{
				this.__setColor(app, 16728878);
			}
			else
			{
				this.__setColor(app, 16777215);
			}
			// The marker offset is the character's distance from the scroll origin in half-cells,
			// times scale/2. For example, 90 pixels with a 60-pixel cell gives 90/30 = 3, then
			// 3*3/2 = 4 mini-map pixels.
			this._fillRect(map_px + ofx * scale + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * scale / 2, map_py + ofy * scale + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * scale / 2, scale, scale);
		}
		else
		{
			// The window is twice the screen size in cells, rounded up, times scale. For example,
			// a width of 960 gives (1019/60)*2*3 = 96 pixels.
			draw_w = (short)((this.screen_width + 59) / 60) * 2 * scale;
			draw_h = (short)((this.screen_height + 59) / 60) * 2 * scale;
			int ofs_x = map_px + this.screen_ofx + ofx * scale + (app.gchr_x[app.v2_scr_chr] - sx_base) / app.map_cel_size * scale + (app.gchr_x[app.v2_scr_chr] - sx_base) % app.map_cel_size / (60 / scale);
			int ofs_y = map_py + this.screen_ofy + ofy * scale + (app.gchr_y[app.v2_scr_chr] - sy_base) / app.map_cel_size * scale + (app.gchr_y[app.v2_scr_chr] - sy_base) % app.map_cel_size / (60 / scale);
			// Steps back half a window so the character sits in the middle.
			ofs_x -= (short)((this.screen_width + 59) / 60) * scale;
			ofs_y -= (short)((this.screen_height + 59) / 60) * scale;
			// The right and bottom clamps run first and the clamps to zero run after them. On a
			// map narrower than the window, the offset therefore ends at 0.
			if (ofs_x + (short)((this.screen_width + 59) / 60) * 2 * scale > (app.scr_max_x - sx_base) / app.map_cel_size * scale)
			{
				ofs_x = (app.scr_max_x - sx_base) / app.map_cel_size * scale - (short)((this.screen_width + 59) / 60) * 2 * scale;
			}
			if (ofs_y + (short)((this.screen_height + 59) / 60) * 2 * scale > (app.scr_max_y - sy_base) / app.map_cel_size * scale)
			{
				ofs_y = (app.scr_max_y - sy_base) / app.map_cel_size * scale - (short)((this.screen_height + 59) / 60) * 2 * scale;
			}
			if (ofs_x < 0)
			{
				ofs_x = 0;
			}
			if (ofs_y < 0)
			{
				ofs_y = 0;
			}
			// Keeps the window no larger than the whole map at mini-map scale.
			if (draw_w > (app.scr_max_x - app.scr_min_x) / app.map_cel_size * scale)
			{
				draw_w = (app.scr_max_x - app.scr_min_x) / app.map_cel_size * scale;
			}
			if (draw_h > (app.scr_max_y - app.scr_min_y) / app.map_cel_size * scale)
			{
				draw_h = (app.scr_max_y - app.scr_min_y) / app.map_cel_size * scale;
			}
			this.SprReqSub(this.shared_data.all_img[57], map_px, map_py, (cel_x * scale + rem_x / (60 / scale) + ofs_x) / div, (cel_y * scale + rem_y / (60 / scale) + ofs_y) / div, draw_w / div, draw_h / div, 0, 0, 100 * div, 100 * div, 0, -1, 0, 75, 100);
			this.mini_map_parts_set(app, cel_x * scale + rem_x / (60 / scale) + ofs_x, cel_y * scale + rem_y / (60 / scale) + ofs_y, draw_w, draw_h, 0, 0, map_px, map_py);
			if ((app.sysTim / 8 & 1) == 0)
			{
				this.__setColor(app, 1052896);
			}
			else
			{
				this.__setColor(app, 16777215);
			}
			// The marker is placed relative to the window, so the window offset is subtracted.
			this._fillRect(map_px - ofs_x + (app.gchr_x[app.v2_scr_chr] - sx_base) / (app.map_cel_size / 2) * scale / 2, map_py - ofs_y + (app.gchr_y[app.v2_scr_chr] - sy_base) / (app.map_cel_size / 2) * scale / 2, scale, scale);
		}
	}
	private void mini_map_point_set(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int mode)
	{
	}
	/// <summary>
	/// Draws num dash strings leftward from x, each ofs pixels apart. mode picks entry 0 or 1 and
	/// must be one of these; in Japanese, entry 1 is a full-width dash.
	/// </summary>
	private void minus_draw_str(gameSystem.GameLib app, int x, int y, int num, int mode, int type, int ofs)
	{
		string[] jp_str = new string[]
		{
			"-",
			"－",
		};
		string[] en_str = new string[]
		{
			"-",
			"-",
		};
		for (int i = 0; i < num; i++)
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, jp_str[mode], x - i * ofs, y, type);
			}
			else
			{
				this.drawString_sub(app, en_str[mode], x - i * ofs, y, type);
			}
		}
	}
	/// <summary>
	/// In mode 0, masks 17, 34, 68 and 136 each join bit n with bit n+4, and the method counts how
	/// many of the four pairs have any bit set. Mode 1 counts stat_darw_list entries present in
	/// stat. Mode 2 counts resistances of battler idx, and any other mode returns 0.
	/// </summary>
	private int st_icon_draw_num_get(gameSystem.GameLib app, int stat, int mode, int idx)
	{
		int count = 0;
		if (mode == 0)
		{
			if ((stat & 17) != 0)
			{
				count++;
			}
			if ((stat & 34) != 0)
			{
				count++;
			}
			if ((stat & 68) != 0)
			{
				count++;
			}
			if ((stat & 136) != 0)
			{
				count++;
			}
		}
		else
		{
			int i;
			if (mode == 1)
			{
				int len = this.stat_darw_list.Length;
				i = 0;
				for (; i < len; i++)
				{
					if ((stat & this.stat_darw_list[i]) != 0)
					{
						count++;
					}
				}
			}
			else
			{
				if (mode == 2)
				{
					int len = this.stat_taisei_darw_list.Length;
					i = 0;
					for (; i < len; i++)
					{
						// An entry equal to 536870912 counts only while btl_chr_flg2 lacks bit
						// 33554432. Any other entry counts only when the stat_darw_list entry at
						// the same index is not active in stat, so the two lists are read in step
						// by index.
						if ((app.btl_chr_flg3[idx] & this.stat_taisei_darw_list[i]) != 0 && ((this.stat_taisei_darw_list[i] == 536870912 && (app.btl_chr_flg2[idx] & 33554432) == 0) || (this.stat_taisei_darw_list[i] != 536870912 && (stat & this.stat_darw_list[i]) == 0)))
						{
							count++;
						}
					}
				}
			}
		}
		return count;
	}
	/// <summary>
	/// Linear search of the first have_item_list_max entries. It returns the first matching index,
	/// or -1 when the item is absent.
	/// </summary>
	private int have_item_list_idx_get(gameSystem.GameLib app, int item_idx)
	{
		int result = -1;
		for (int i = 0; i < app.have_item_list_max; i++)
		{
			int item = app.have_item_list[i];
			if (item == item_idx)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// Sums chr_soubi_chk over each character. Mode 0 uses player_num_get for the count, and any
	/// other mode uses btl_ply_max.
	/// </summary>
	private int all_chr_soubi_chk(gameSystem.GameLib app, int item_no, int mode)
	{
		int count = 0;
		int chr_max;
		if (mode == 0)
		{
			chr_max = this.player_num_get(app);
		}
		else
		{
			chr_max = app.btl_ply_max;
		}
		for (int i = 0; i < chr_max; i++)
		{
			count += this.chr_soubi_chk(app, i, item_no);
		}
		return count;
	}
	/// <summary>
	/// Counts how many of the three equipment slots (offsets 530, 466 and 594) of the character in
	/// ordering slot idx hold item_no, so an item in two slots gives 2. In battle, indexes from
	/// btl_ply_max up give 0.
	/// </summary>
	private int ace_soubi_chk(gameSystem.GameLib app, int idx, int item_no)
	{
		int count = 0;
		if (!app.battle_flg || idx < app.btl_ply_max)
		{
			if (app.scr_hensu[530 + app.scr_hensu[1050 + idx]] == item_no)
			{
				count++;
			}
			if (app.scr_hensu[466 + app.scr_hensu[1050 + idx]] == item_no)
			{
				count++;
			}
			if (app.scr_hensu[594 + app.scr_hensu[1050 + idx]] == item_no)
			{
				count++;
			}
		}
		return count;
	}
	private int ring_soubi_ok_chk(gameSystem.GameLib app, int chr_idx, int soubi_idx, int soubi_item)
	{
		int result = 1;
		short[] soubi = new short[3];
		int chr = app.scr_hensu[269 + chr_idx];
		soubi[0] = app.scr_hensu[530 + chr];
		soubi[1] = app.scr_hensu[466 + chr];
		soubi[2] = app.scr_hensu[594 + chr];
		soubi[soubi_idx] = (short)soubi_item;
		return result;
	}
	/// <summary>
	/// Row layout: [0] is x, and 9999 marks a free slot. [1] is y, [2] is the index into top_msg,
	/// [3] is the colour index, [4] holds flags, [5] is the delay before showing, [6] is the frames
	/// left, [7] is compared with [6] for elapsed time, and [8] is the font size, where 0 means 32.
	/// Both counters freeze while rireki_disp_flg is nonzero.
	/// </summary>
	private void top_msg_draw(gameSystem.GameLib app)
	{
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = (app.scr_msg_draw_cnt = 0);
		for (int i = 0; i < 30; i++)
		{
			if (app.top_msg_tbl[i][0] != 9999)
			{
				if (app.top_msg_tbl[i][5] > 0)
				{
					if (app.rireki_disp_flg == 0)
					{
						app.top_msg_tbl[i][5] -= 1;
					}
				}
				else
				{
					if (app.top_msg_tbl[i][6] > 0)
					{
						// Draw mode 4 is the default. Flag bit 2 switches it to 0, and flag bit 1
						// then ORs in 1.
						int mode = 4;
						this.setHutiColor(app, 0);
						if ((app.top_msg_tbl[i][4] & 2) != 0)
						{
							mode = 0;
						}
						if (((int)app.top_msg_tbl[i][4] & 1) == 1)
						{
							mode |= 1;
							this.setHutiColor(app, 0);
						}
						int alpha = 96;
						// During the first three shown frames or the last three, text is drawn at
						// 33% brightness with band alpha 31. The next step is 66% brightness with
						// alpha 63, and otherwise full colour with alpha 96. For example, with
						// [7]=60 and [6]=59 the elapsed value is 1, 1/3 = 0, so 33% is used.
						if ((int)((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3) == 0 || app.top_msg_tbl[i][6] <= 3)
						{
							int red = ((int)this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 16 & 255) * 33 / 100;
							int green = ((int)this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 255) * 33 / 100;
							int blue = ((int)this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 255) * 33 / 100;
							this.__setColor(app, red << 16 | green << 8 | blue);
							alpha = 31;
						}
						else
						{
							if ((int)((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3) == 1 || app.top_msg_tbl[i][6] <= 6)
							{
								int red = ((int)this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 16 & 255) * 66 / 100;
								int green = ((int)this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 255) * 66 / 100;
								int blue = ((int)this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 255) * 66 / 100;
								this.__setColor(app, red << 16 | green << 8 | blue);
								alpha = 63;
							}
							else
							{
								this.__setColor(app, this.top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]);
							}
						}
						// Draws a translucent black band 4 pixels above the text, covering 960
						// pixels or, when the screen is offset, screen_width shifted back by
						// screen_ofx. Its height of 44 grows with the font size above 32, so font
						// 40 gives 52. The alpha goes in the top byte.
						if (app.scr_flg[179] == 1)
						{
							int rect_x = 0;
							int rect_w = 960;
							int rect_h = 44;
							if (this.screen_ofx != 0)
							{
								rect_x = -this.screen_ofx;
								rect_w = this.screen_width;
							}
							if (app.top_msg_tbl[i][8] != 0)
							{
								rect_h += (int)(app.top_msg_tbl[i][8] - 32);
							}
							this.fillRectRGB(rect_x, (int)app.top_msg_tbl[i][1] - 4, rect_w, rect_h, 0 | (alpha & 255) << 24, 0, 1);
						}
						if ((int)app.top_msg_tbl[i][8] == 0)
						{
							this.setFont(0, 32);
						}
						else
						{
							this.setFont(0, (int)app.top_msg_tbl[i][8]);
						}
						this.drawString_sub(app, this.get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]]), (int)app.top_msg_tbl[i][0], (int)app.top_msg_tbl[i][1], mode);
						// Restores the default font size of 24 for later drawing.
						this.setFont(0, 24);
						if (app.rireki_disp_flg == 0)
						{
							app.top_msg_tbl[i][6] -= 1;
						}
					}
					// A row whose delay and frames are both 0 also reaches this point directly.
					// Its text is logged through save_now_scr_msg and msg_rireki_set, then the
					// slot is freed and top_msg_tbl_cnt is decremented.
					if (app.top_msg_tbl[i][6] == 0)
					{
						app.keep_scr_name = string.Empty;
						app.save_now_scr_msg[0] = string.Empty;
						app.save_now_scr_msg[1] = this.get_pname_chg(app, app.top_msg[i]);
						for (int j = 2; j < 4; j++)
						{
							app.save_now_scr_msg[j] = string.Empty;
						}
						this.msg_rireki_set(app);
						app.not_key_zero_cnt_time = 300;
						app.key_zero_cnt_time = 0;
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[i] = string.Empty;
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns the position of chr in the 269 ordering, or 0 when absent, which cannot be told
	/// apart from the first slot. btl_narabi_idx_get2 returns -1 instead, and the tairetu pair does
	/// the same over the 1050 ordering.
	/// </summary>
	private int btl_narabi_idx_get(gameSystem.GameLib app, int chr)
	{
		int result = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] == chr)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	private int btl_narabi_idx_get2(gameSystem.GameLib app, int chr)
	{
		int result = -1;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] == chr)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	private int btl_tairetu_idx_get(gameSystem.GameLib app, int chr)
	{
		int result = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[1050 + i] == chr)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	private int btl_tairetu_idx_get2(gameSystem.GameLib app, int chr)
	{
		int result = -1;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[1050 + i] == chr)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// Stores the action and its data, truncated to short, under the character found through
	/// btl_chr_area[idx] and the 1050 ordering. Nothing is stored in a tutorial battle.
	/// </summary>
	private void semi_auto_dat_set(gameSystem.GameLib app, int idx, int koudou, int dat)
	{
		if (!this.isTutorialBattle())
		{
			app.scr_hensu[984 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] = (short)koudou;
			app.scr_hensu[992 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] = (short)dat;
		}
	}
	/// <summary>
	/// Saves the last chosen skill at offset 784 for that character. mode is not read.
	/// </summary>
	private void skl_pos_dat_set(gameSystem.GameLib app, int idx, int itemidx, int mode)
	{
		app.scr_hensu[784 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] = (short)itemidx;
	}
	/// <summary>
	/// Restores the skill menu to the saved skill. Item numbers below 69 belong to the attribute
	/// groups, and 69 to 100 to the group after them. 101 to 112 go one group further, or two if
	/// scr_flg[89] is set; for example, with use_zoku_max 3 and the flag set, item 105 gives selGrp
	/// 5. Items from 113 pick a later group counted from the optional types.
	/// </summary>
	private void skl_pos_dat_get(gameSystem.GameLib app, int idx, int mode)
	{
		int item_no = 0;
		int chr = (int)app.scr_hensu[1050 + app.btl_chr_area[idx]];
		app.selGrp = 0;
		item_no = (int)app.scr_hensu[784 + chr];
		if (item_no < 69)
		{
			if (app.use_zoku_max == 0)
			{
				app.selSys = 1;
				this.use_skill_list_set(app, -1, chr, 5);
				app.item_show_mode = 3;
			}
			else
			{
				int i;
				// Refills have_item_list for each attribute group until it contains the saved
				// item. If no group contains it, the method falls back to group 0.
				for (i = 0; i < app.use_zoku_max; i++)
				{
					this.use_skill_list_set(app, 1 << app.use_zoku_tbl[i], chr, 1);
					if (this.have_item_list_idx_get(app, item_no) != -1)
					{
						break;
					}
				}
				if (i == app.use_zoku_max)
				{
					this.use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 1);
				}
				else
				{
					app.selGrp = i;
				}
				app.item_show_mode = 2;
			}
		}
		else
		{
			if (item_no < 101)
			{
				this.use_skill_list_set(app, -1, chr, 5);
				app.selGrp = app.use_zoku_max;
				app.item_show_mode = 3;
			}
			else
			{
				if (item_no < 113)
				{
					this.use_skill_list_set(app, -1, chr, 19);
					int grp_ofs = 1;
					if (app.scr_flg[89] != 0)
					{
						grp_ofs++;
					}
					app.selGrp = app.use_zoku_max + grp_ofs;
					app.item_show_mode = 3;
				}
				else
				{
					this.use_skill_list_set(app, -1, chr, 14);
					int grp_ofs = 0;
					if (chr < 6)
					{
						if (app.scr_flg[89] != 0)
						{
							grp_ofs++;
						}
						if ((int)app.scr_hensu[20] >= 125)
						{
							grp_ofs++;
						}
						if (this.otomon_jewel_soubi_chk(app, chr) != 0)
						{
							grp_ofs++;
						}
						app.selGrp = app.use_zoku_max + grp_ofs;
					}
					else
					{
						app.selGrp = 0;
					}
					// A saved item of 155 or more that is not in the list, with no jewel equipped,
					// also falls back to the first attribute group.
					if (this.have_item_list_idx_get(app, item_no) == -1 && (int)app.scr_hensu[784 + chr] >= 155 && this.otomon_jewel_soubi_chk(app, chr) == 0)
					{
						app.selGrp = 0;
						this.use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 1);
						app.item_show_mode = 2;
					}
				}
			}
		}
		// If the item stored at offset 992 is not in the current list, the cursor resets to the
		// first group with item_no 0.
		if (this.have_item_list_idx_get(app, (int)app.scr_hensu[992 + chr]) == -1)
		{
			item_no = 0;
			app.selGrp = 0;
			if (app.use_zoku_max == 0)
			{
				app.selSys = 1;
				this.use_skill_list_set(app, -1, chr, 5);
				app.item_show_mode = 3;
			}
			else
			{
				this.use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 1);
				app.item_show_mode = 2;
			}
		}
		// type_cnt counts one base type plus each optional skill type present. use_skl_type_tbl
		// records those optional types in order, and the total number of groups is
		// use_zoku_max+type_cnt.
		int type_cnt = 1;
		if (app.scr_flg[89] != 0)
		{
			app.use_skl_type_tbl[type_cnt - 1] = 0;
			type_cnt++;
		}
		if ((int)app.scr_hensu[20] >= 125)
		{
			app.use_skl_type_tbl[type_cnt - 1] = 1;
			type_cnt++;
		}
		if (this.otomon_jewel_soubi_chk(app, chr) != 0)
		{
			app.use_skl_type_tbl[type_cnt - 1] = 2;
			type_cnt++;
		}
		this.sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + type_cnt);
		// Places the cursor on the saved item and scrolls to its page.
		int list_idx = this.have_item_list_idx_get(app, item_no);
		if (list_idx != -1)
		{
			app.itemIdx = list_idx;
			app.itemIdxSta = this.bitem_idx_start_get(app, app.selBtl);
		}
	}
	private void ace_soubi_hensu_chk(gameSystem.GameLib app)
	{
	}
	/// <summary>
	/// Returns the start of the 8-item page holding itemIdx, so 13 gives 8. mode is not read.
	/// </summary>
	private int bitem_idx_start_get(gameSystem.GameLib app, int mode)
	{
		int start = 0;
		int page_size = 8;
		if (app.itemIdx >= page_size)
		{
			start = app.itemIdx / page_size * page_size;
		}
		return start;
	}
	/// <summary>
	/// The result is the power in column 8 times use_chr_mnd/100, clamped between 0 and column 12
	/// unless column 12 is -1. Party members get bskill_pw_get adjustments, and in battle, column 9
	/// equal to 254 with an area of 3 or more adds 25%. For example, power 40 with mnd 150 gives
	/// 60, and a cap of 50 makes it 50.
	/// </summary>
	private int heel_hp_damage_get(gameSystem.GameLib app, int use_chr_mnd, int skl_no, int idx)
	{
		int pw = (int)this.skill_data_tbl[skl_no][8];
		int a_max = (int)this.skill_data_tbl[skl_no][12];
		int a_min = 0;
		int chr;
		if (app.battle_flg && idx < app.btl_ply_max)
		{
			chr = (int)app.scr_hensu[1050 + idx];
			pw = this.bskill_pw_get(app, chr, skl_no, pw, 0);
			if (this.skill_data_tbl[skl_no][9] == 254 && app.btl_chr_area[idx] >= 3)
			{
				pw += pw / 4;
			}
			if (this.skill_data_tbl[skl_no][12] != -1)
			{
				a_max = this.bskill_pw_get(app, chr, skl_no, a_max, 0);
			}
		}
		else
		{
			if (!app.battle_flg)
			{
				chr = (int)app.scr_hensu[1050 + idx];
				pw = this.bskill_pw_get(app, chr, skl_no, pw, 0);
				if (this.skill_data_tbl[skl_no][12] != -1)
				{
					a_max = this.bskill_pw_get(app, chr, skl_no, a_max, 0);
				}
			}
		}
		int result = pw * use_chr_mnd / 100;
		if (this.skill_data_tbl[skl_no][12] != -1)
		{
			if (result < a_min)
			{
				result = a_min;
			}
			if (result > a_max)
			{
				result = a_max;
			}
		}
		return result;
	}
	private string skl_setumei_chk(gameSystem.GameLib app, int chr, string str, int skl_no)
	{
		string result;
		// On an exception, the call is repeated once with the same arguments, and a second
		// exception propagates.
		try {
			result = this.skl_setumei_chk_sub(app, chr, str, skl_no);
		} catch (System.Exception) {
			result = this.skl_setumei_chk_sub(app, chr, str, skl_no);
		}
		return result;
		
	}
	/// <summary>
	/// Replaces each "&amp;digits&amp;" with a formatted number. When chr is -1 the literal value
	/// is used, and otherwise the value is adjusted by bskill_pw_get. For example, "Heals
	/// &amp;30&amp; HP" becomes "Heals " plus the formatted 30 plus " HP". A placeholder without a
	/// closing &amp; reads to the end, and int.Parse then throws on any non-digit.
	/// </summary>
	private string skl_setumei_chk_sub(gameSystem.GameLib app, int chr, string str, int skl_no)
	{
		string text = string.Empty;
		int pos = 0;
		int length = str.Length;
		int i = 0;
		for (; i < length; i++)
		{
			if (str[i] == '&' && i + 1 < length && str[i + 1] >= '0' && str[i + 1] <= '9')
			{
				if (pos != 0)
				{
					text += str.Substring(pos, i - pos);
				}
				else
				{
					if (i != 0)
					{
						text = str.Substring(0, i);
					}
				}
				pos = 1;
				while (i + pos < length && str[i + pos] != '&')
				{
					pos++;
				}
				int value;
				if (chr == -1)
				{
					value = int.Parse(str.Substring(i + 1, pos - 1));
				}
				else
				{
					value = this.bskill_pw_get(app, chr, skl_no, int.Parse(str.Substring(i + 1, pos - 1)), 0);
				}
				text += this.get_str_large_num(app, value, 1);
				// Jumps i past the closing &, and pos marks where the following literal text
				// starts.
				i = i + pos + 1;
				pos = i;
			}
		}
		// Appends the literal text left after the last placeholder, or the whole string when it
		// held none.
		if (i - pos > 0 && pos < str.Length)
		{
			text += str.Substring(pos, i - pos);
		}
		text = this.get_pname_chg(app, text);
		return text;
	}
}
