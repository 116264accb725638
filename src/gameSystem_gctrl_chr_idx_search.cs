/*
 * Queries and per-frame upkeep over the shared GameLib, whose parallel gchr_* arrays are indexed
 * by character number. The central search scans event characters for one overlapping a position
 * and gives a warp hit priority. When the probe point lies exactly on a neighbour's edge, the
 * search re-enters itself once with edge bits. Other helpers pick the nearest live type 1
 * character by Manhattan distance, test height-matched neighbours through chr_wid_range_chk, split
 * a direction code into x and y speeds, work out which way a character faces the player, and clear
 * per-frame map attribute counts.
 */
using UnityEngine;

public partial class gameSystem
{

    /// <summary>
    /// Returns the index of a character blocking character num's box placed at (x, y), or -1. Mode
    /// bit 128 tests only the point (x, y) instead of the full box, and bit 256 skips the warp
    /// check. A remaining mode of 1 scans upward from 0, and any other value scans downward. sub is
    /// 0 on an outer call; a nested call gets edge bits in sub.
    /// </summary>
    private int gctrl_chr_idx_search_sub(gameSystem.GameLib app, int num, short x, short y, int mode, int sub)
	{
		int num2 = 0;
		int num3 = (int)app.gchr_x[num] + 30;
		int num4 = (int)app.gchr_y[num] + 30;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		int num10 = 0;
		int num11 = 0;
		int num12 = 0;
		int num13 = 0;
		num12 = 0;
		num10 = (int)x;
		num11 = (int)y;
		// Saved before the flag bits are stripped, so the nested call receives the caller's full
		// mode.
		int num14 = mode;
		if ((mode & 128) != 0)
		{
			mode &= -129;
			num2 = 1;
		}
		if ((mode & 256) != 0)
		{
			mode &= -257;
			num5 = 1;
		}
		if (sub == 0 && num5 == 0)
		{
			// A warp hit wins over characters; a type 1 searcher gets 256 instead of the warp
			// index, and worp_ret marks that a warp was returned.
			num9 = this.gctrl_worp_hit_chk(app, num, x, y, 0);
			if (num9 >= 0)
			{
				if (app.gchr_char_type[num] == 1)
				{
					num9 = 256;
				}
				app.worp_ret = 1;
				return num9;
			}
		}
		// num7 is one step past the last index and the loop stops on equality, so with eveChrCnt 5
		// an upward scan visits 0..4 and a downward one visits 4..0.
		if (mode == 1)
		{
			num9 = 0;
			num6 = 1;
			num7 = (int)app.eveChrCnt;
		}
		else
		{
			num9 = (int)(app.eveChrCnt - 1);
			num6 = -1;
			num7 = -1;
		}
		num8 = (int)x;
		int num15 = (int)y;
		if (num2 == 0)
		{
			// Inclusive far corner of the box: size 60 at x 100 covers 100..159.
			num8 += (int)(app.gchr_atr_size_x[num] - 1);
			num15 += (int)(app.gchr_atr_size_y[num] - 1);
		}
		// Centre of the searcher's current position, used only against move type 5 characters.
		num13 = (int)app.gchr_x[num] + (int)app.gchr_atr_size_x[num] / 2;
		int num25 = (int)app.gchr_y[num] + (int)app.gchr_atr_size_y[num] / 2;
		// A nested call shifts the probe point one unit: bit 1 adds one to x, bit 2 subtracts one,
		// bit 4 adds one to y, bit 8 subtracts one.
		if ((sub & 1) != 0)
		{
			num3++;
		}
		else if ((sub & 2) != 0)
		{
			num3--;
		}
		if ((sub & 4) != 0)
		{
			num4++;
		}
		else if ((sub & 8) != 0)
		{
			num4--;
		}
		for (;;)
		{
			// Skips the searcher, the active player, the warp character, dead characters, those
			// with flag 32, and type 14.
			if (num9 != num && num9 != (int)app.ply_act_num && num9 != (int)app.worp_chr_idx && this.gchr_chk_life(app, num9) && (app.gchr_flg[num9] & 32) <= 0 && app.gchr_char_type[num9] != 14)
			{
				if (app.gchr_move_type[num9] == 5)
				{
					if (sub == 0 && num13 >= (int)app.gchr_x[num9] && num13 <= (int)app.gchr_x[num9] + ((int)app.gchr_atr_size_x[num9] - 1) && num25 >= (int)app.gchr_y[num9] && num25 <= (int)app.gchr_y[num9] + ((int)app.gchr_atr_size_y[num9] - 1))
					{
						break;
					}
				}
				else if (app.gchr_char_type[num9] == 2 || app.gchr_char_type[num9] == 9 || app.gchr_char_type[num9] == 11 || app.gchr_char_type[num9] == 12)
				{
					// For num 0 and 1, the probe point's distance from the target's centre is
					// compared with its half size; strict inequality means inside, so with a half
					// width of 30 a distance of 29 hits and 30 does not.
					if (num < 2)
					{
						int num16 = (int)((int)app.gchr_atr_size_x[num9] / 2);
						int num17 = (int)app.gchr_x[num9] + num16;
						int num18;
						int num19 = num18 = (int)num3 - num17;
						if (num18 < 0)
						{
							num18 *= -1;
						}
						int num20 = (int)((int)app.gchr_atr_size_y[num9] / 2);
						int num21 = (int)app.gchr_y[num9] + num20;
						int num22;
						int num23 = num22 = (int)num4 - num21;
						if (num22 < 0)
						{
							num22 *= -1;
						}
						if (num18 < num16 && num22 < num20)
						{
							return num9;
						}
						if (sub == 0)
						{
							// When the probe sits exactly on an edge, num12 records the side from
							// the offset's sign and the search retries once. A result other than
							// -1 or this same target is returned; otherwise the bits are cleared
							// and the scan goes on.
							if (num18 <= num16 && num22 <= num20 && (num18 == num16 || num22 == num20))
							{
								if (num18 == num16)
								{
									if (num19 < 0)
									{
										num12 |= 2;
									}
									else
									{
										num12 |= 1;
									}
								}
								if (num22 == num20)
								{
									if (num23 < 0)
									{
										num12 |= 8;
									}
									else
									{
										num12 |= 4;
									}
								}
							}
							if (num12 != 0 && sub == 0)
							{
								int num24 = this.gctrl_chr_idx_search_sub(app, num, (short)num10, (short)num11, num14, num12);
								if (num24 != -1 && num24 != num9)
								{
									return num24;
								}
								num12 = 0;
							}
						}
					}
					else if (sub == 0 && num3 >= (int)app.gchr_x[num9] && num3 <= (int)app.gchr_x[num9] + ((int)app.gchr_atr_size_x[num9] - 1) && num4 >= (int)app.gchr_y[num9] && num4 <= (int)app.gchr_y[num9] + ((int)app.gchr_atr_size_y[num9] - 1))
					{
						return num9;
					}
				}
				else if ((int)x <= (int)app.gchr_x[num9] + ((int)app.gchr_atr_size_x[num9] - 1) && num8 >= (int)app.gchr_x[num9] && (int)y <= (int)app.gchr_y[num9] + ((int)app.gchr_atr_size_y[num9] - 1) && num15 >= (int)app.gchr_y[num9] && sub == 0)
				{
					// Plain inclusive box overlap, used for all other types and only on outer
					// calls.
					return num9;
				}
			}
			num9 += num6;
			if (num9 == num7)
			{
				return -1;
			}
		}
		return num9;
	}

	/// <summary>
	/// Returns the nearest type 1 character in mst_idx_sta..mst_idx_max that is alive, has positive
	/// hp and passes both screen checks, measured by |dx|+|dy|, or -1. A disChk above 0 is a strict
	/// limit, so with 100 a character at distance 100 is not taken; ties keep the lower index.
	/// </summary>
	private int near_mst_get(gameSystem.GameLib app, short posX, short posY, int height, short disChk)
	{
		// Bit 16 accepts any height; the low four bits must equal the character's height for its
		// facing.
		int num = height & 16;
		height &= 15;
		int num2 = -1;
		int num3 = 2147483647;
		if (disChk > 0)
		{
			num3 = (int)disChk;
		}
		for (int i = (int)app.mst_idx_sta; i <= (int)app.mst_idx_max; i++)
		{
			if (this.gchr_chk_life(app, i) && this.scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0 && this.chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0, 0))
			{
				if (app.gchr_hp[i] > 0 && app.gchr_char_type[i] == 1)
				{
					if (num != 0 || (int)app.gchr_height[i][(int)app.gchr_muki[i] & 3] == height)
					{
						int num4 = (int)app.gchr_x[i] - (int)posX;
						int num5 = (int)app.gchr_y[i] - (int)posY;
						if (num4 < 0)
						{
							num4 *= -1;
						}
						if (num5 < 0)
						{
							num5 *= -1;
						}
						num4 += num5;
						if (num3 > num4)
						{
							num3 = num4;
							num2 = i;
						}
					}
				}
			}
		}
		return num2;
	}

	/// <summary>
	/// True only when chk's gchr_mtk_cnt and num's act count are both 0 and both stand at the same
	/// height for their facing; after that, muki 9999 is enough, otherwise chr_wid_range_chk with
	/// range 8 must be non-zero.
	/// </summary>
	private bool char_atr_chk(gameSystem.GameLib app, int num, int muki, int chk)
	{
		bool result = false;
		sbyte b = app.gchr_mtk_cnt[chk];
		if (b == 0 && app.gchr_act_cnt[num] == 0)
		{
			if ((int)app.gchr_height[num][(int)app.gchr_muki[num] & 3] != (int)app.gchr_height[chk][(int)app.gchr_muki[chk] & 3])
			{
				return false;
			}
			if (muki == 9999)
			{
				return true;
			}
			if (this.chr_wid_range_chk(app, num, chk, muki, 8) != 0)
			{
				return true;
			}
		}
		return result;
	}

	/// <summary>
	/// Scans downward for the first type 1 character other than num and both player indices that is
	/// at num's height, on screen, alive, lacks flag 32, and is within tarDis by chr_wid_range_chk
	/// with direction 127. The loop ends at -1 when none qualifies.
	/// </summary>
	private int char_atr_chk2(gameSystem.GameLib app, int num, int tarDis)
	{
		int num2 = app.eveChrCnt - 1;
		while (num2 >= 0 && (app.gchr_char_type[(int)num2] != 1 || num2 == num || num2 == app.ply_act_num || num2 == app.ply_sub_num || (int)app.gchr_height[(int)num2][(int)app.gchr_muki[(int)num2] & 3] != (int)app.gchr_height[num][(int)app.gchr_muki[num] & 3] || !this.chk_scr_area(app, num2, (int)app.gchr_x[(int)num2], (int)app.gchr_y[(int)num2], 0, 0) || !this.gchr_chk_life(app, (int)num2) || (app.gchr_flg[(int)num2] & 32) > 0 || this.chr_wid_range_chk(app, num, (int)num2, 127, (int)tarDis) == 0))
		{
			num2 -= 1;
		}
		return (int)num2;
	}

	/// <summary>
	/// scr_move_flg and move_add_lock count down to zero. Each map cell keeps bit 8192 only if its
	/// attribute count was non-zero, and every count is then reset for the next frame.
	/// </summary>
	private void run_scr_work_clr(gameSystem.GameLib app)
{
	app.spd_mul = 0;
	app.gchr_main_sub_flg = 0;
	if (app.scr_move_flg > 0)
	{
		app.scr_move_flg -= 1;
	}
	if (app.move_add_lock > 0)
	{
		app.move_add_lock -= 1;
	}
	for (int i = 0; i < (int)app.map_size_x; i++)
	{
		for (int j = 0; j < (int)app.map_size_y; j++)
		{
			if ((app.map_data[i][j] & 8192) != 0 && app.map_atr_cnt[i][j] == 0)
			{
				app.map_data[i][j] &= -8193;
			}
			app.map_atr_cnt[i][j] = 0;
		}
	}
	app.map_top_obj_wind_flg = 0;
	this.ship_btn_ctrl_init(app);
}

	/// <summary>
	/// Returns -1 when flag 128 is set or the image lies outside 0..60. A 60 by 60 character uses
	/// the larger axis of its offset from ply_id, with ties going to y: for example dx 40, dy -10
	/// gives 2, and zero offset stays -1. Other sizes return their current muki.
	/// </summary>
	private int talk_dir_chk(gameSystem.GameLib app, int chr_id, int ply_id)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		int result = -1;
		if ((app.gchr_flg[chr_id] & 128) == 0 && app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= 60)
		{
			if (app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60)
			{
				num3 = (num = (int)app.gchr_x[chr_id] - (int)app.gchr_x[ply_id]);
				num4 = (num2 = (int)app.gchr_y[chr_id] - (int)app.gchr_y[ply_id]);
				if (num3 < 0)
				{
					num3 *= -1;
				}
				if (num4 < 0)
				{
					num4 *= -1;
				}
				if (num3 > num4)
				{
					num2 = 0;
				}
				else
				{
					num = 0;
				}
				if (num > 0)
				{
					result = 2;
				}
				else if (num < 0)
				{
					result = 0;
				}
				if (num2 > 0)
				{
					result = 1;
				}
				else if (num2 < 0)
				{
					result = 3;
				}
			}
			else
			{
				result = (int)app.gchr_muki[chr_id];
			}
		}
		return result;
	}

	/// <summary>
	/// Codes 0 to 3 move along one axis at full speed; diagonals 4 to 7 are scaled to three
	/// quarters and truncated, so spd 10 gives 7. Other codes give 0.
	/// </summary>
	private int muki_spd_x_get(gameSystem.GameLib app, int muki, int spd)
	{
		int result = 0;
		switch (muki)
		{
		case 0:
			result = spd;
			break;
		case 2:
			result = -spd;
			break;
		case 4:
		case 7:
			result = spd * 49152 / 65536;
			break;
		case 5:
		case 6:
			result = -(spd * 49152 / 65536);
			break;
		}
		return result;
	}

	/// <summary>
	/// Uses the same scaling as muki_spd_x_get: codes 1, 4 and 5 give negative y; codes 3, 6 and 7
	/// give positive y.
	/// </summary>
	private int muki_spd_y_get(gameSystem.GameLib app, int muki, int spd)
	{
		int result = 0;
		switch (muki)
		{
		case 1:
			result = -spd;
			break;
		case 3:
			result = spd;
			break;
		case 4:
		case 5:
			result = -(spd * 49152 / 65536);
			break;
		case 6:
		case 7:
			result = spd * 49152 / 65536;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns 1 when the pair uses images 69 and 70, in either order, at the same position; either
	/// index being -1 gives 0.
	/// </summary>
	private int swt_on_off_chr_chk(gameSystem.GameLib app, int talk_id, int bk_talk_id)
	{
		int result = 0;
		if (talk_id != -1 && bk_talk_id != -1)
		{
			if (((int)app.gchr_image_num[talk_id] == 69 && (int)app.gchr_image_num[bk_talk_id] == 70) || ((int)app.gchr_image_num[talk_id] == 70 && (int)app.gchr_image_num[bk_talk_id] == 69))
			{
				if ((int)app.gchr_x[talk_id] == (int)app.gchr_x[bk_talk_id] && (int)app.gchr_y[talk_id] == (int)app.gchr_y[bk_talk_id])
				{
					result = 1;
				}
			}
		}
		return result;
	}

	private bool hp_history_btn_chk(int mode)
	{
		bool result = false;
		if (this.IsButtonDownSoftKey(true, 41))
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// True only when top_chg_flg is 0, both top_chg coordinates are -1, joy is 0, and
	/// player_num_get reports more than one.
	/// </summary>
	private bool isEnableChangeFrontCharacter()
	{
		gameSystem.GameLib app = gameLibWork;
		bool result = false;
		if (app.top_chg_flg == 0 && app.top_chg_x == -1 && (int)app.top_chg_y == -1 && app.joy == 0L && (int)this.player_num_get(app) > 1)
		{
			result = true;
		}
		return result;
	}
}
