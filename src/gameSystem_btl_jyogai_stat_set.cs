/*
 * Removes a character from battle and applies status effects to a battle target, working on the
 * shared battle arrays in the GameLib instance. jyogai_set zeroes the character's HP and drops it
 * from the action queue. It updates the death counters and changes its flag bits, logs a message
 * chosen by the side of the acting character at the head of the queue, and flattens its scale.
 * kyoutuu_stat_set maps a status code either to a parameter change through para_chg_dat_set or to
 * btl_status_set. A hit from btl_status_set then drives the counter, effect and sub-effect
 * requests.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Indices below btl_ply_max are counted as player-side deaths; other indices also lose their
	/// area data and reduce btl_mst_max by one.
	/// </summary>
	private void jyogai_set(gameSystem.GameLib app, int idx)
	{
		app.btl_chr_hp[idx] = app.btl_chr_hp_write[idx] = 0;
		btl_que_chr_del(app, idx);
		app.btl_chr_death++;
		if (idx < app.btl_ply_max)
		{
			app.btl_ply_death++;
		}
		else
		{
			area_data_del(app, idx);
			app.btl_mst_max--;
		}
		// The two AND masks and the btl_chr_flg2 mask clear bits before bit 524288 is set, so that
		// bit is present afterwards whatever the masks held.
		app.btl_chr_flg[idx] &= 802840576;
		app.btl_chr_flg[idx] &= -1111515137;
		app.btl_chr_flg2[idx] &= -1067265;
		app.btl_chr_flg[idx] |= 524288;
		app.bcombo_ply_flg = false;
		if (japan)
		{
			// The log line depends on the acting character at queue head, not on idx; in the
			// English branch both sides get the same text.
			if (app.btl_act_que_tbl[0] < app.btl_ply_max)
			{
				btl_msg_log_set2(app, "弾き飛ばした！", 60);
			}
			else
			{
				btl_msg_log_set2(app, "弾き飛ばされた！", 60);
			}
		}
		else
		{
			if (app.btl_act_que_tbl[0] < app.btl_ply_max)
			{
				btl_msg_log_set2(app, "Deflected!", 60);
			}
			else
			{
				btl_msg_log_set2(app, "Deflected!", 60);
			}
		}
		// The scale slot is 8 + idx - btl_ply_max, e.g. idx = btl_ply_max + 2 gives slot 10; X
		// becomes 0 while Y and Z keep the stored scale.
		M_postScale(8 + idx - app.btl_ply_max, (float)0, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
	}

	/// <summary>
	/// Returns the queue head, the acting character, cast to int.
	/// </summary>
	private int btl_skl_act_cha_get(gameSystem.GameLib app)
	{
		int num = (int)app.btl_act_que_tbl[0];
		return num;
	}

	/// <summary>
	/// attack_hit_flg is reset first, so the later hit checks in codes 9 to 13 only see a value
	/// left by btl_status_set in this call; flg codes not listed do nothing beyond that reset.
	/// </summary>
	private void kyoutuu_stat_set(gameSystem.GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
	{
		int num2 = 0;
		bool flag = false;
		app.attack_hit_flg = false;
		if (flg == 4)
		{
			// The change amount is -50 unless the battle is not in escape mode and tag is at or
			// above btl_ply_max, which halves it to -25.
			int num3 = -50;
			if (!app.btl_esc_flg && tag >= (int)app.btl_ply_max)
			{
				num3 = -25;
			}
			if (app.btl_com_dat == 8)
			{
				para_chg_dat_set(app, tag, num, wait, 4, 5, 5, 15, (int)num3, miss_flg);
			}
			else
			{
				para_chg_dat_set(app, tag, num, wait, 4, 5, 5, 15, (int)num3, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		}
		else if (flg == 7)
		{
			int num4 = -50;
			if (!app.btl_esc_flg && tag >= (int)app.btl_ply_max)
			{
				num4 = -25;
			}
			if (app.btl_com_dat == 8)
			{
				para_chg_dat_set(app, tag, num, wait, 7, 5, 5, 18, num4, miss_flg);
			}
			else
			{
				para_chg_dat_set(app, tag, num, wait, 7, 5, 5, 18, num4, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		}
		else if (flg == 6)
		{
			int num5 = -50;
			if (!app.btl_esc_flg && tag >= (int)app.btl_ply_max)
			{
				num5 = -25;
			}
			if (app.btl_com_dat == 8)
			{
				para_chg_dat_set(app, tag, num, wait, 6, 5, 5, 17, num5, miss_flg);
			}
			else
			{
				para_chg_dat_set(app, tag, num, wait, 6, 5, 5, 17, num5, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		}
		else if (flg == 5)
		{
			int num6 = -50;
			if (!app.btl_esc_flg && tag >= (int)app.btl_ply_max)
			{
				num6 = -25;
			}
			if (app.btl_com_dat == 8)
			{
				para_chg_dat_set(app, tag, num, wait, 5, 5, 5, 16, num6, miss_flg);
			}
			else
			{
				para_chg_dat_set(app, tag, num, wait, 5, 5, 5, 16, num6, miss_flg);
			}
			app.ply_stat_draw_flg = 1;
		}
		else if (flg == 11)
		{
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg)
			{
				stat_counter_set(app, tag, 4, 3, 3);
				efe_pos_set(app, tag, num2);
				effect_request2(14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				sub_chr_effect_req_chk2(app, 14, (int)app.btl_act_que_tbl[0], tag, wait, 1, 1);
			}
		}
		else if (flg == 13)
		{
			// Bit 8192 is sampled before btl_status_set runs, so bit 134217728 is added only when
			// the target did not already carry that status.
			if (this.btl_stat_chk(app, tag, 8192) != 0)
			{
				flag = true;
			}
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg)
			{
				if (!flag)
				{
					app.btl_chr_flg[tag] |= 134217728;
				}
				stat_counter_set(app, tag, 32, 3, 3);
				efe_pos_set(app, tag, num2);
				effect_request2(13, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				sub_chr_effect_req_chk2(app, 13, (int)app.btl_act_que_tbl[0], tag, wait, 1, 1);
				// Only targets below btl_ply_max get bit 262144 in btl_chr_flg3.
				if (tag < (int)app.btl_ply_max)
				{
					app.btl_chr_flg3[tag] |= 262144;
				}
			}
		}
		else if (flg == 10)
		{
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg)
			{
				if (app.btl_com_dat == 8)
				{
					stat_counter_set(app, tag, 2, 3, 3);
				}
				else if (rnd == 200)
				{
					// The 2,2 counter is used only when btl_com_dat is not 8, rnd is 200 and num
					// is 0; every other hit uses 3,3.
					if (num == 0)
					{
						stat_counter_set(app, tag, 2, 2, 2);
					}
					else
					{
						stat_counter_set(app, tag, 2, 3, 3);
					}
				}
				else
				{
					stat_counter_set(app, tag, 2, 3, 3);
				}
				efe_pos_set(app, tag, num2);
				effect_request2(11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				sub_chr_effect_req_chk2(app, 11, (int)app.btl_act_que_tbl[0], tag, wait, 1, 1);
			}
		}
		else if (flg == 12)
		{
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg)
			{
				if (rnd == 200)
				{
					// With rnd 200 and escape mode set, the counter becomes 99,99 instead of 3,3.
					if (app.btl_esc_flg)
					{
						stat_counter_set(app, tag, 6, 99, 99);
					}
					else
					{
						stat_counter_set(app, tag, 6, 3, 3);
					}
				}
				else
				{
					stat_counter_set(app, tag, 6, 3, 3);
				}
				efe_pos_set(app, tag, num2);
				effect_request2(16, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				sub_chr_effect_req_chk2(app, 16, (int)app.btl_act_que_tbl[0], tag, wait, 1, 1);
			}
		}
		else if (flg == 9)
		{
			btl_status_set(app, tag, flg, rnd);
			if (app.attack_hit_flg)
			{
				stat_counter_set(app, tag, 1, 3, 3);
				efe_pos_set(app, tag, num2);
				effect_request2(10, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait, btl_efe_size_get(app, tag), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				sub_chr_effect_req_chk2(app, 10, (int)app.btl_act_que_tbl[0], tag, wait, 1, 1);
			}
		}
	}
}
