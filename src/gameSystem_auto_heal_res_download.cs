/*
 * Collects field-map helpers: an out-of-battle auto-heal that spends party SP on healing skills, a
 * small eat queue, item icon and texture-variant lookups, loading-indicator and bust-portrait
 * drawing, ride-map accessors keyed by world, and coroutines. The map coroutine goes through
 * phases kept in coroutine_pha. It frees memory and yields a frame between heavy steps, then loads
 * the script, scrolling and map tables for the place in scr_hensu[299] and [300]. The download
 * coroutines fetch files with WWW under a timeout, write them under the path chosen by
 * storage_mode, and report through data_download_end_flg and the shared progress fields.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Indexed by data_download_idx; gives the two-digit file number in the download names and the
	/// index into download_file_ext_tbl.
	/// </summary>
	private short[] data_download_tbl;
	// Escape target per place (scr_hensu[260]): map, x, y, the place after (-1 unchanged); a
	// negative map forbids escaping. 0 world map, 1 village, 2 field (back to the village), 17
	// where the clear data starts.
	private short[][] map_escape_tbl = {
		new short[] { -1, 0, 0, -1 },
		new short[] { -1, 0, 0, -1 },
		new short[] { 1, 17, 11, 1 },
		null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new short[] { -1, 0, 0, -1 },
	};
	/// <summary>
	/// Maps [mode, world] to an scr_flg index, -1 for none; only world column 0 is read, because
	/// the accessors require get_now_world to return 0 or less.
	/// </summary>
	private short[,] world_ride_map_flg_idx_tbl;
	/// <summary>
	/// Rows mode*2+pos_mode (pos_mode 0 or 1) hold scr_hensu indexes of a ride position; row 6+mode
	/// holds an scr_flg index used for pos_mode 2; -1 means none.
	/// </summary>
	private short[,] world_ride_pos_idx_tbl;
	/// <summary>
	/// Per bust character: [0],[1] face x,y offset and [2],[3] mouth x,y offset from the bust
	/// origin; row 10 is used instead for character 2 with face_type 7 or more.
	/// </summary>
	private short[][] face_pos_tbl;
	/// <summary>
	/// Pattern offsets added to base_ptn: face types at face_type-1, mouths at 18+mouth_type-1,
	/// blush faces at 36+face_type.
	/// </summary>
	private short[] face_ptn_ofs_tbl;
	/// <summary>
	/// Read by get_item_icon at the icon row minus 2, so rows 2-5 (weapons in 20-item groups from
	/// 100) map to entries 0-3.
	/// </summary>
	private short[] rwep_icon_tbl;
	private string[] download_file_ext_tbl;
	// Texture variant (p0, p1..) of the party models by weapon (items 100-179) and armour (180-229),
	// and the accessory models by item 230-319: every item keeps the plain texture and has no
	// model of its own.
	private byte[] wep_tex_chg_tbl = new byte[80];
	private byte[] amr_tex_chg_tbl = new byte[50];
	private string[] ace_fbx_name = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(string.Empty, 90));
	/// <summary>
	/// Deadline shared by the data and version download coroutines; each request starts it at now
	/// plus 10 seconds.
	/// </summary>
	private static DateTime photon_www_time_out = new DateTime(0);
	/// <summary>
	/// Last bytesDownloaded value seen; a change pushes the deadline forward during the main data
	/// download.
	/// </summary>
	private static long www_load_size = 0;

	/// <summary>
	/// Returns 1 when no living member misses HP, 2 when HP is missing but nobody has the SP for a
	/// known healing skill, 0 once healing fills everyone, and 3 when all healers run out of SP
	/// first.
	/// </summary>
	private int hp_auto_heal(GameLib app)
	{
		int num = 3;
		int num3 = 0;
		// Skill numbers in two groups: group 0 heals one member, group 999 in group 1 heals every
		// formation slot; within a group the first listed skill the member knows is chosen.
		int[][] array = new int[2][]
		{
			new int[5]
			{
				0,
				4,
				8,
				11,
				14
			},
			new int[1]
			{
				999
			}
		};
		// [member 0-6, group, {SP cost, heal amount, skill number}]; all three are -1 when the
		// member knows no skill of that group.
		int[,,] array3 = new int[7, 2, 3];
		int num4 = 0;
		int num5 = 0;
		int[] array4 = new int[6];
		int[] array5 = new int[6];
		// Order in which formation slots are scanned, so the first hurt member is found in slot
		// order 0,3,1,4,2,5.
		int[] array6 = new int[6]
		{
			0,
			3,
			1,
			4,
			2,
			5
		};
		// The scan runs at most twice; it stops after a pass that finds nothing missing or at
		// least one healer.
		for (int i = 0; i < 2; i++)
		{
			num3 = 0;
			num4 = 0;
			num5 = 0;
			for (int num6 = 0; num6 < 6; num6++)
			{
				// scr_hensu[1050+slot] holds the member in that formation slot, -1 for an empty
				// slot.
				int num7 = app.scr_hensu[1050 + array6[num6]];
				if (num7 == -1)
				{
					continue;
				}
				// The member's skills are looked up in have_item_list right after this call.
				use_skill_list_set(app, 7, num7, 0);
				for (int j = 0; j < array.Length; j++)
				{
					int num8;
					for (num8 = 0; num8 < array[j].Length; num8++)
					{
						int num9;
						for (num9 = 0; num9 < app.have_item_list_max; num9++)
						{
							int num10 = app.have_item_list[num9];
							if (array[j][num8] != num10)
							{
								continue;
							}
							array3[num7, j, 0] = ace_shouhi_sp_get(app, array6[num6], skill_data_tbl[num10][0], num10);
							// Members 6 and up take their heal power from otomon parameter 5 of
							// the creature in scr_hensu[248+(m-6)]; the others sum three stat
							// entries.
							if (num7 >= 6)
							{
								array3[num7, j, 1] = heel_hp_damage_get(app, otomon_para_get(app, app.scr_hensu[248 + (num7 - 6)], 5, 0), num10, 5);
							}
							else
							{
								array3[num7, j, 1] = heel_hp_damage_get(app, app.scr_hensu[498 + num7] + app.scr_hensu[586 + num7] + app.scr_hensu[960 + num7], num10, btl_narabi_idx_get(app, num7));
							}
							array3[num7, j, 2] = num10;
							break;
						}
						if (num9 < app.have_item_list_max)
						{
							break;
						}
					}
					// Running off the end of the group means none of its skills was found.
					if (num8 >= array[j].Length)
					{
						array3[num7, j, 0] = -1;
						array3[num7, j, 1] = -1;
						array3[num7, j, 2] = -1;
					}
				}
				// A member heals only while alive (HP above 0), with bit 1024 of scr_hensu[1040+m]
				// clear, and with SP in scr_hensu[410+m] covering the cost; a single-target skill
				// is preferred, so each member lands in at most one list.
				if (sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7) > 0 && (app.scr_hensu[1040 + num7] & 1024) == 0)
				{
					if (array3[num7, 0, 0] >= 0 && app.scr_hensu[410 + num7] >= array3[num7, 0, 0])
					{
						array4[num4++] = num7;
					}
					else if (array3[num7, 1, 0] >= 0 && app.scr_hensu[410 + num7] >= array3[num7, 1, 0])
					{
						array5[num5++] = num7;
					}
				}
				// Total missing HP over the living party: max HP (parameter 8) minus current HP.
				if (sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7) > 0)
				{
					num3 += chr_para_get(app, num7, 8) - sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7);
				}
			}
			if (num3 == 0 || num4 > 0 || num5 > 0)
			{
				break;
			}
		}
		if (num3 == 0)
		{
			return 1;
		}
		if (num4 == 0 && num5 == 0)
		{
			return 2;
		}
		// Bubble sort of single-target healers by heal per SP, highest first: heal 100 for 5 SP
		// (20) ranks before heal 120 for 8 SP (15).
		for (int num6 = 0; num6 < num4 - 1; num6++)
		{
			int num7;
			for (num7 = num4 - 1; num7 > num6; num7--)
			{
				float num11 = (float)array3[array4[num7], 0, 1] / (float)array3[array4[num7], 0, 0];
				float num12 = (float)array3[array4[num7 - 1], 0, 1] / (float)array3[array4[num7 - 1], 0, 0];
				if (num12 < num11)
				{
					int num9 = array4[num7];
					array4[num7] = array4[num7 - 1];
					array4[num7 - 1] = num9;
				}
			}
		}
		// Same sort for party healers, but the swap test is reversed, so the lowest heal per SP
		// comes first.
		for (int num6 = 0; num6 < num5 - 1; num6++)
		{
			int num7;
			for (num7 = num5 - 1; num7 > num6; num7--)
			{
				float num11 = (float)array3[array5[num7], 1, 1] / (float)array3[array5[num7], 1, 0];
				float num12 = (float)array3[array5[num7 - 1], 1, 1] / (float)array3[array5[num7 - 1], 1, 0];
				if (num11 < num12)
				{
					int num9 = array5[num7];
					array5[num7] = array5[num7 - 1];
					array5[num7 - 1] = num9;
				}
			}
		}
		// Round-robin cursor into the single-target list while it has members, otherwise into the
		// party list.
		int num13 = 0;
		do
		{
			// Recomputes the missing HP total and picks the first hurt member in scan order as the
			// single-target recipient.
			int num21 = 0;
			int num14 = -1;
			for (int num6 = 0; num6 < 6; num6++)
			{
				int num7 = app.scr_hensu[1050 + array6[num6]];
				if (num7 != -1 && sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7) > 0)
				{
					int num15 = chr_para_get(app, num7, 8) - sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7);
					num21 += num15;
					if (num15 != 0 && num14 < 0)
					{
						num14 = num7;
					}
				}
			}
			if (num21 == 0)
			{
				num = 0;
				break;
			}
			int num16 = 0;
			int num17;
			num17 = -1;
			int num9 = 0;
			int num18 = 0;
			if (num4 > 0)
			{
				num17 = array4[num13];
				num9 = array3[num17, 0, 0];
				num16 = array3[num17, 0, 1];
				num18 = array3[num17, 0, 2];
			}
			else if (num5 > 0)
			{
				num17 = array5[num13];
				num9 = array3[num17, 1, 0];
				num16 = array3[num17, 1, 1];
				num18 = array3[num17, 1, 2];
			}
			// A zero heal amount casts nothing and spends no SP; only the cursor moves on.
			if (num16 > 0)
			{
				int num19 = 0;
				int num22 = 0;
				if (num4 > 0)
				{
					// A single-target cast covers just the recipient's formation slot; a party
					// cast covers slots 0 to tairetu_num_get.
					num22 = tairetu_idx_get(app, num14);
					num19 = num22 + 1;
				}
				else if (num5 > 0)
				{
					num22 = 0;
					num19 = tairetu_num_get(app);
				}
				for (int num6 = num22; num6 < num19; num6++)
				{
					int num7 = app.scr_hensu[1050 + num6];
					if (num7 == -1 || sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7) <= 0)
					{
						continue;
					}
					int num20 = chr_para_get(app, num7, 8);
					// HP is clamped to at most 99999 even when the max parameter is higher.
					if (num20 > 99999)
					{
						num20 = 99999;
					}
					if (sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7) < num20)
					{
						// Adds the heal amount, then clamps the result back to the capped max.
						sint_add2(app, app.scr_hensu, 394 + num7, 1115 + num7, num16);
						if (sint_get2(app, app.scr_hensu, 394 + num7, 1115 + num7) > num20)
						{
							sint_set2(app, app.scr_hensu, 394 + num7, 1115 + num7, num20);
						}
					}
				}
				// Each cast bumps counter 1101 by one, spends the cost and grants skill experience
				// for the skill used.
				Update_Counter(app, 1101, 1);
				app.scr_hensu[410 + num17] -= (short)num9;
				bskill_exp_add(app, btl_narabi_idx_get(app, num17), num18);
				// A healer who can no longer pay is removed by shifting the list left; the cursor
				// steps back so the increment below lands on the next healer. Example: {A,B,C}
				// with B at cursor 1 becomes {A,C}, the cursor goes to 0 and then to 1, which is
				// C.
				if (app.scr_hensu[410 + num17] < num9)
				{
					if (num4 > 0)
					{
						for (int num6 = num13; num6 < num4 - 1; num6++)
						{
							array4[num6] = array4[num6 + 1];
						}
						num4--;
						if (num4 == 0)
						{
							// -1 marks that the single-target list emptied, so the cursor restarts
							// at 0 in the party list.
							num13 = -1;
						}
					}
					else if (num5 > 0)
					{
						for (int num6 = num13; num6 < num5 - 1; num6++)
						{
							array5[num6] = array5[num6 + 1];
						}
						num5--;
					}
					if (num13 >= 0)
					{
						num13--;
					}
				}
			}
			// Wraps the cursor to 0 past the end of the list in use.
			if (num13 >= 0)
			{
				num13++;
				if (num4 > 0)
				{
					if (num13 >= num4)
					{
						num13 = 0;
					}
				}
				else if (num5 > 0 && num13 >= num5)
				{
					num13 = 0;
				}
			}
			else
			{
				num13 = 0;
			}
		}
		while (num4 > 0 || num5 > 0);
		return num;
	}

	/// <summary>
	/// Empties the eat queue: every entry becomes the pair (-1, -1) and the count becomes 0.
	/// </summary>
	private void eat_data_init(GameLib app)
	{
		for (int i = 0; i < app.eat_keep_data.GetLength(0); i++)
		{
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}
		app.eat_keep_max = 0;
	}

	/// <summary>
	/// Appends a (mode, idx) pair; when the queue is full the pair is dropped without notice.
	/// </summary>
	private void set_eat_data(GameLib app, int mode, int idx)
	{
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0))
		{
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}

	/// <summary>
	/// Returns 1 when the item uses a texture or model variant: weapons 100-179 and armour 180-229
	/// by their tables, accessories 230-319 by a non-empty model name or item 245; any other number
	/// gives 0.
	/// </summary>
	private int tex_fbx_chg_soubi_chk(int item_no)
	{
		int result = 0;
		if (item_no >= 100 && item_no < 180)
		{
			if (wep_tex_chg_tbl[item_no - 100] != 0)
			{
				result = 1;
			}
		}
		else if (item_no >= 180 && item_no < 230)
		{
			if (amr_tex_chg_tbl[item_no - 180] != 0)
			{
				result = 1;
			}
		}
		else if (item_no >= 230 && item_no < 320 && (ace_fbx_name[item_no - 230] != string.Empty || item_no == 245))
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Rows hold {icon, first item, end item exclusive}; the first matching row wins, and row
	/// (320,320) is empty so it never matches. Example: item 130 hits row 3, icon 55, or
	/// rwep_icon_tbl[1] if it has a variant; items outside 0-374 give -1.
	/// </summary>
	private int get_item_icon(int item_no)
	{
		int num = -1;
		int[,] array = new int[10, 3]
		{
			{
				61,
				0,
				57
			},
			{
				60,
				57,
				100
			},
			{
				54,
				100,
				120
			},
			{
				55,
				120,
				140
			},
			{
				56,
				140,
				160
			},
			{
				57,
				160,
				180
			},
			{
				59,
				180,
				230
			},
			{
				60,
				230,
				320
			},
			{
				60,
				320,
				320
			},
			{
				62,
				320,
				375
			}
		};
		for (int i = 0; i < array.GetLength(0); i++)
		{
			if (item_no >= array[i, 1] && item_no < array[i, 2])
			{
				num = array[i, 0];
				if (item_no >= 100 && item_no < 180)
				{
					if (tex_fbx_chg_soubi_chk(item_no) != 0)
					{
						num = rwep_icon_tbl[i - 2];
					}
				}
				else if (item_no >= 180 && item_no < 230)
				{
					if (tex_fbx_chg_soubi_chk(item_no) != 0)
					{
						num = 302;
					}
				}
				else if (item_no >= 230 && item_no < 320 && tex_fbx_chg_soubi_chk(item_no) != 0)
				{
					num = 303;
				}
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// The style is picked once from the clock, second/10 % 3 + 1, so seconds 0-9 give 1, 10-19
	/// give 2, 20-29 give 3 and 30-39 give 1 again; it stays until now_loading_type is set back to
	/// 0.
	/// </summary>
	private void draw_now_loading(GameLib app, int time, int alpha)
	{
		if (app.now_loading_type == 0)
		{
			app.now_loading_type = (byte)(DateTime.Now.Second / 10 % 3 + 1);
		}
		draw_ptn_sub2(app, 31, 685, 608 + screen_ofy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		if (app.now_loading_type == 1)
		{
			// Style 1 shifts the sprite 5 pixels left on odd frames, style 2 shifts it up, and the
			// last style passes 45*(time%8), cycling through 0 to 315.
			draw_ptn_sub2(app, 159, 600 - (time & 1) * 5, 610 + screen_ofy - 60 + 15 - 5, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else if (app.now_loading_type == 2)
		{
			draw_ptn_sub2(app, 159, 600, 610 + screen_ofy - 60 + 15 - 5 - (time & 1) * 5, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			draw_ptn_sub2(app, 159, 600, 610 + screen_ofy - 60, 100, 100, 0, 100, 100, 0, 0, 0, 0, 45 * (time % 8), 0);
		}
	}

	/// <summary>
	/// Draws the bust, then optional face and mouth overlays at per-character offsets; a blush face
	/// replaces face_type, and face_type 0 without blush draws no face part.
	/// </summary>
	private void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
	{
		int num = 0;
		int num2 = 0;
		draw_ptn_sub2(app, base_ptn, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		int num3 = -1;
		int num4 = -1;
		if (tere_type != 0)
		{
			num3 = base_ptn + face_ptn_ofs_tbl[36 + face_type];
		}
		else if (face_type > 0)
		{
			num3 = base_ptn + face_ptn_ofs_tbl[face_type - 1];
		}
		if (num3 >= 0)
		{
			if (bup_chr != 2 || face_type < 7)
			{
				num2 = y + face_pos_tbl[bup_chr][1];
				num = x + face_pos_tbl[bup_chr][0];
				if (shared_data.sprite_hanten_flg == 1)
				{
					// When sprites are mirrored the x offset is measured from the bust's right
					// edge: base width 200, offset 40, part width 30 puts the part at x+130.
					num = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][0] - get_ptn_width(app, num3);
				}
			}
			else
			{
				num2 = y + face_pos_tbl[10][1];
				num = x + face_pos_tbl[10][0];
				if (shared_data.sprite_hanten_flg == 1)
				{
					num = x + get_ptn_width(app, base_ptn) - face_pos_tbl[10][0] - get_ptn_width(app, num3);
				}
			}
			draw_ptn_sub2(app, num3, num, num2, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		if (mouth_type > 0)
		{
			num4 = base_ptn + face_ptn_ofs_tbl[18 + (mouth_type - 1)];
		}
		if (num4 >= 0)
		{
			num2 = y + face_pos_tbl[bup_chr][3];
			num = x + face_pos_tbl[bup_chr][2];
			if (shared_data.sprite_hanten_flg == 1)
			{
				num = x + get_ptn_width(app, base_ptn) - face_pos_tbl[bup_chr][2] - get_ptn_width(app, num4);
			}
			draw_ptn_sub2(app, num4, num, num2, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
	}

	private int get_now_world(GameLib app)
	{
		return get_now_world_sub(app);
	}

	/// <summary>
	/// Maps a map number, by default scr_hensu[299], to world 0, 1 or 2; the number must be 0-28 or
	/// the lookup throws.
	/// </summary>
	private int get_now_world_sub(GameLib app, int map_idx = -1)
	{
		int[] array = new int[29]
		{
			0,
			0,
			0,
			1,
			2,
			2,
			1,
			0,
			0,
			0,
			0,
			1,
			1,
			2,
			2,
			2,
			1,
			1,
			1,
			1,
			1,
			2,
			0,
			0,
			2,
			2,
			1,
			0,
			0
		};
		if (map_idx == -1)
		{
			return array[app.scr_hensu[299]];
		}
		return array[map_idx];
	}

	/// <summary>
	/// Returns the ride-map flag only in world 0, where a table entry exists; otherwise 0.
	/// </summary>
	private int world_flg_ride_map_get(GameLib app, int mode)
	{
		int result = 0;
		int num = get_now_world(app);
		if (num <= 0 && world_ride_map_flg_idx_tbl[mode, num] != -1)
		{
			result = app.scr_flg[world_ride_map_flg_idx_tbl[mode, num]];
		}
		return result;
	}

	private void world_flg_ride_map_set(GameLib app, int mode, int value)
	{
		int num = get_now_world(app);
		if (num <= 0 && world_ride_map_flg_idx_tbl[mode, num] != -1)
		{
			app.scr_flg[world_ride_map_flg_idx_tbl[mode, num]] = (sbyte)value;
		}
	}

	/// <summary>
	/// pos_mode 0 or 1 reads a position from scr_hensu, pos_mode 2 reads a flag from scr_flg;
	/// outside world 0, or with no entry, it returns 0.
	/// </summary>
	private short world_ride_pos_get(GameLib app, int mode, int pos_mode)
	{
		short result = 0;
		int num = get_now_world(app);
		if (num <= 0)
		{
			if (pos_mode != 2)
			{
				if (world_ride_pos_idx_tbl[mode * 2 + pos_mode, num] != -1)
				{
					result = app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, num]];
				}
			}
			else if (world_ride_pos_idx_tbl[6 + mode, num] != -1)
			{
				result = app.scr_flg[world_ride_pos_idx_tbl[6 + mode, num]];
			}
		}
		return result;
	}

	/// <summary>
	/// Mirror of world_ride_pos_get; values are cut to short or sbyte when stored.
	/// </summary>
	private void world_ride_pos_set(GameLib app, int mode, int pos_mode, int value)
	{
		int num2 = get_now_world(app);
		if (num2 <= 0)
		{
			if (pos_mode != 2)
			{
				if (world_ride_pos_idx_tbl[mode * 2 + pos_mode, num2] != -1)
				{
					app.scr_hensu[world_ride_pos_idx_tbl[mode * 2 + pos_mode, num2]] = (short)value;
				}
			}
			else if (world_ride_pos_idx_tbl[6 + mode, num2] != -1)
			{
				app.scr_flg[world_ride_pos_idx_tbl[6 + mode, num2]] = (sbyte)value;
			}
		}
	}

	/// <summary>
	/// Each collect, unload and yield step frees memory and spreads the loading over frames.
	/// </summary>
	public IEnumerator coroutine_map_res_read(GameLib app)
	{
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		if (coroutine_pha == 1)
		{
			// Map graphics and enemy tables reload only when the field or place differs from
			// fldNum and plaNum, which record what is loaded.
			if (app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300])
			{
				if (app.scr_hensu[299] <= 0)
				{
					// (w+59)/60 rounds up to whole 60-pixel cells, so width 960 gives 16 and 1000
					// gives 17; the world map uses a 24 mini-map cell, other maps 48.
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59) / 60);
					app.mini_map_put_size_x = 24;
					app.mini_map_put_size_y = 24;
				}
				else
				{
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59) / 60);
					app.mini_map_put_size_x = 48;
					app.mini_map_put_size_y = 48;
				}
				mov_yuka_chk_init(app);
				app.enco_chk_flg = 0;
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				map_emy_tbl_get(app, app.scr_hensu[299], app.scr_hensu[300]);
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				yield return 0;
				if (app.scr_hensu[299] <= 0)
				{
					char_font_set(app, 32);
				}
				else
				{
					char_font_set(app, 64);
				}
				app.map_op_del_flg = false;
			}
			else if (app.map_op_del_flg)
			{
				if (app.scr_hensu[299] <= 0)
				{
					char_font_set(app, 32);
				}
				else
				{
					char_font_set(app, 64);
				}
				app.map_op_del_flg = false;
			}
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			image_ptn_set_name_png(app, "set1", 12, null, -1, 20, 120);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			map_chr_img_set2(app, app.scr_hensu[299]);
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
		}
		// Both entry phases continue here, so phase 2 does the rest of the setup.
		coroutine_pha = 2;
		// Field times 4 plus place: field 3, place 2 gives 14.
		app.mapNum = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
		gctrl_gchr_init(app);
		gchr_init(app);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// The common script file _000 is read first and the field's file (field+1, so field 4
		// reads _005) is appended after it; scr_size carries the write offset.
		string file_name = $"{(!japan ? "emstr" : "mstr")}_{0, 3:d3}";
		int scr_size = file_read(file_name, app.scr_data, 0, app.scr_data.Length);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		file_name = $"{(!japan ? "emstr" : "mstr")}_{app.scr_hensu[299] + 1, 3:d3}";
		scr_size += file_read(file_name, app.scr_data, scr_size, app.scr_data.Length);
		scr_init(app, 0, scr_size);
		app.scr_hensu[0] = 3;
		effect_work_init();
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		if (app.scr_flg[62] != 0 && app.scr_hensu[299] <= 0)
		{
			app.air_ship_ofy = 18;
			app.scr_flg[62] = 0;
			app.scr_flg[37] = (sbyte)airship_typ_get(app);
			app.scr_flg[58] = 0;
			if (app.scr_flg[53] == 3)
			{
				efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[53] = 0;
			}
		}
		if (app.continue_flg != 0)
		{
			if (app.scr_flg[37] == 2 || app.scr_flg[37] == 5)
			{
				app.air_ship_ofy = 18;
			}
			if (app.scr_flg[60] != 0)
			{
				app.map_name_cancel = 1;
			}
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// A fresh entry clears scr_hensu[100..119], keeping 100 and 101 when niku_reset_cancel_flg
		// is set.
		if (app.continue_flg == 0)
		{
			for (int i = 0; i < 20; i++)
			{
				if (app.niku_reset_cancel_flg == 0 || i >= 2)
				{
					app.scr_hensu[100 + i] = 0;
				}
			}
			app.encounter_init_flg = 1;
			sp_chr_init(app);
		}
		else if (app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1107] >= 0 && app.scr_hensu[1107] + 1 < 5)
		{
			app.scr_hensu[310] = (short)(srnd(app) % 4 + 1);
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		app.scr_hensu[261] = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		app.map_rewrite_flg = 1;
		app.joy_wait = 8L;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[299];
		int map_idx = app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		// Only the low four bits of the place select the map tables.
		map_idx &= 0xF;
		gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], map_idx);
		map_ex_ptn_tbl_get(app, app.scr_hensu[299], map_idx);
		app.scr_max_x = (int)(app.map_size_x * 60);
		app.scr_max_y = (int)(app.map_size_y * 60);
		app.scr_min_y = 0;
		app.scr_min_x = 0;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// A nonzero scr_hensu[290] splits the screen into two half-width views, each (cells+1)>>1
		// columns wide: 16 cells give 8.
		if (app.scr_hensu[290] == 0)
		{
			gctrl_v2_scr_data_set(app, 0, (int)app.scr_hensu[4001], 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60), screen_width, screen_height);
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		else
		{
			v2_scr_cnt_set(app, 1);
			gctrl_v2_scr_data_set(app, 0, 0, 0, 0, (short)((screen_width + 59) / 60 + 1 >> 1), (short)((screen_height + 59) / 60), screen_width >> 1, screen_height);
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
			gctrl_v2_scr_data_set(app, 1, 1, screen_width >> 1, 0, (short)((screen_width + 59) / 60 + 1 >> 1), (short)((screen_height + 59) / 60), screen_width >> 1, screen_height);
			gctrl_v2_scr_stop_set(app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		gctrl_v2_scr_push(app, 0);
		gctrl_map_height_get(app, app.scr_hensu[299], map_idx);
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		gctrl_map_stop_get(app, app.scr_hensu[299], map_idx);
		gctrl_map_worp_get(app, app.scr_hensu[299], map_idx);
		app.map_scroll_hosei_flg = 1;
		// scr_flg[60] becomes scr_flg[59]: 0 gives 0, 1 gives 1, any other value gives 3, and 60
		// is then cleared.
		if (app.scr_flg[60] == 0)
		{
			app.scr_flg[59] = 0;
		}
		else
		{
			if (app.scr_flg[60] == 1)
			{
				app.scr_flg[59] = 1;
			}
			else
			{
				app.scr_flg[59] = 3;
			}
			app.scr_flg[60] = 0;
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		app.scr_btl_field = -1;
		map_name_chk(app, app.scr_hensu[260]);
		if (app.scr_flg[53] >= 2)
		{
			efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[53] = 0;
		}
		// scr_hensu[268] is cleared unless the place's escape entry has map 9999.
		if (map_escape_tbl[app.scr_hensu[260]][0] != 9999)
		{
			app.scr_hensu[268] = 0;
		}
		app.niku_reset_cancel_flg = 0;
		btl_wait_jyoken_reset(app);
		btl_eve_work_init(app);
		cock_half_wait_init(app);
		map_top_obj_init(app);
		// Phase 0 tells callers the load is finished.
		coroutine_pha = 0;
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		// Negative values in these two entries are raised to 0.
		if (app.scr_hensu[1094] < 0)
		{
			app.scr_hensu[1094] = 0;
		}
		if (app.scr_hensu[1096] < 0)
		{
			app.scr_hensu[1096] = 0;
		}
	}

	/// <summary>
	/// Fetches a file's _hs.bin header, then the file itself; the remote names use dl_fname and the
	/// local ones use "data" with the same number.
	/// </summary>
	public IEnumerator coroutine_data_download(GameLib app)
	{
		string url = "https://downloads.example/apk_files/AD01210000/";
		bool time_out_flg = false;
		string path;
		if (storage_mode == 1)
		{
			path = sdcard_path;
		}
		else
		{
			path = mem_path;
		}
		string file_name = $"{dl_fname}{data_download_tbl[data_download_idx], 2:d2}_hs.bin";
		string file_name2 = $"{"data"}{data_download_tbl[data_download_idx], 2:d2}_hs.bin";
		www_load_size = 0L;
		photon_www_time_out = DateTime.Now;
		photon_www_time_out = photon_www_time_out.AddSeconds(10.0);
		WWW www = new WWW(url + file_name);
		// The header has a flat 10-second limit, checked once per frame.
		while (!www.isDone && !time_out_flg)
		{
			if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
			{
				time_out_flg = true;
			}
			yield return 0;
		}
		if (www.error == null && !time_out_flg)
		{
			// down_file_write sets data_download_end_flg to 1 on success, which is what lets the
			// second fetch start.
			down_file_write(path + file_name2, www.bytes);
			if (data_download_end_flg == 1)
			{
				data_download_end_flg = 0;
				// The flag goes back to 0 while the data file downloads.
				file_name = $"{dl_fname}{data_download_tbl[data_download_idx], 2:d2}.{download_file_ext_tbl[data_download_tbl[data_download_idx]]}";
				file_name2 = $"{"data"}{data_download_tbl[data_download_idx], 2:d2}.{download_file_ext_tbl[data_download_tbl[data_download_idx]]}";
				www_load_size = 0L;
				photon_www_time_out = DateTime.Now;
				photon_www_time_out = photon_www_time_out.AddSeconds(10.0);
				www = new WWW(url + file_name);
				while (!www.isDone && !time_out_flg)
				{
					if (www.error == null)
					{
						data_download_progress_add = (short)(www.progress * 100f);
						if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
						{
							time_out_flg = true;
						}
						// After any new bytes the deadline becomes now plus 1 second, so the
						// 10-second limit only covers the wait for the first bytes and later
						// stalls end sooner.
						if (www.bytesDownloaded != www_load_size)
						{
							www_load_size = www.bytesDownloaded;
							photon_www_time_out = DateTime.Now;
							photon_www_time_out = photon_www_time_out.AddSeconds(1.0);
						}
						if (data_download_progress_keep != www.progress)
						{
							data_download_progress_keep = www.progress;
							data_download_progress_time_out = 0;
						}
					}
					yield return 0;
				}
				if (!time_out_flg && www.error == null)
				{
					data_download_progress_add = (short)(www.progress * 100f);
				}
				if (www.error == null && !time_out_flg)
				{
					data_download_progress_add = 100;
					yield return 0;
					down_file_write(path + file_name2, www.bytes);
				}
				else
				{
					data_download_end_flg = 2;
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0f;
				}
			}
			else
			{
				// The header could not be written locally.
				data_download_end_flg = 3;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0f;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0f;
		}
		www.Dispose();
		www = null;
	}

	/// <summary>
	/// Fetches the _hs.bin file numbered by data_download_idx itself, not through
	/// data_download_tbl, and keeps it only if it is exactly 16 bytes.
	/// </summary>
	public IEnumerator coroutine_data_chk(GameLib app)
	{
		string url = "https://downloads.example/apk_files/AD01210000/";
		string file_name = $"{dl_fname}{data_download_idx, 2:d2}_hs.bin";
		string file_name2 = $"{"data"}{data_download_idx, 2:d2}_hs.bin";
		bool time_out_flg = false;
		WWW www = new WWW(url + file_name);
		while (!www.isDone && !time_out_flg)
		{
			if (www.error == null)
			{
				data_download_progress_add = (short)(www.progress * 100f);
				if (data_download_progress_keep != www.progress)
				{
					data_download_progress_keep = www.progress;
					data_download_progress_time_out = 0;
				}
				else
				{
					// The timeout counts polled frames without a change in progress; 300 in a row
					// end the fetch.
					data_download_progress_time_out++;
					if (data_download_progress_time_out >= 300)
					{
						time_out_flg = true;
					}
				}
			}
			yield return 0;
		}
		if (!time_out_flg)
		{
			if (www.error == null)
			{
				data_download_progress_add = (short)(www.progress * 100f);
			}
			yield return www;
		}
		if (www.error == null && !time_out_flg)
		{
			data_download_progress_add = 100;
			yield return 0;
			string path;
			if (storage_mode == 1)
			{
				path = sdcard_path;
			}
			else
			{
				path = mem_path;
			}
			if (www.bytes.Length == 16)
			{
				ver_file_write(path + file_name2, www.bytes);
			}
			else
			{
				data_download_end_flg = 2;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0f;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0f;
		}
		www.Dispose();
		www = null;
	}

	/// <summary>
	/// Fetches app.download_file_name as text into app.download_text under a flat 10-second limit,
	/// with flag 1 on success and 2 on failure.
	/// </summary>
	public IEnumerator coroutine_ver_download(GameLib app)
	{
		string url = "https://downloads.example/apk_files/AD01210000/";
		bool time_out_flg = false;
		string download_file_name = app.download_file_name;
		www_load_size = 0L;
		photon_www_time_out = DateTime.Now;
		photon_www_time_out = photon_www_time_out.AddSeconds(10.0);
		WWW www = new WWW(url + download_file_name);
		while (!www.isDone && !time_out_flg)
		{
			if (DateTime.Compare(photon_www_time_out, DateTime.Now) < 0)
			{
				time_out_flg = true;
			}
			yield return 0;
		}
		if (www.error == null && !time_out_flg)
		{
			app.download_text = www.text;
			data_download_end_flg = 1;
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0f;
		}
		www.Dispose();
		www = null;
	}

	/// <summary>
	/// Writes the whole file; any exception sets data_download_end_flg to 3 instead of 1.
	/// </summary>
	private void down_file_write(string path, byte[] data)
	{
		try
		{
			File.WriteAllBytes(path, data);
			data_download_end_flg = 1;
		}
		catch (Exception)
		{
			data_download_end_flg = 3;
		}
	}
}
