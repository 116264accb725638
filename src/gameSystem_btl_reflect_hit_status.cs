using UnityEngine;
using System.Runtime.CompilerServices;

public partial class gameSystem
{

	/// <summary>
	/// Clears bits 0x2000, 0x4000 and 0x20000000 of btl_chr_flg, bit 0x4000 of btl_chr_flg2, and
	/// bits 0x400000, 0x800000 and 0x10000000 of btl_chr_flg3 for character idx; all other bits are
	/// kept.
	/// </summary>
	private void ref_ere_del(gameSystem.GameLib app, int idx)
	{
		app.btl_chr_flg[idx] &= -536895489;
		app.btl_chr_flg2[idx] &= -16385;
		app.btl_chr_flg3[idx] &= -281018369;
	}
	private void ref_dam_set(gameSystem.GameLib app, int idx)
	{
		// dam_ref_flg makes this run once: both branches set it, so a second call does nothing
		// until something resets the flag.
		if (!app.dam_ref_flg)
		{
			if (this.skill_data_tbl[app.skillIdxSta][10] == 82)
			{
				// Damage is the acting character's max HP / 50. For example, 60000 gives 1200,
				// which is over 950, so it becomes 950 plus srnd % 100 minus 50. A max HP of 30
				// gives 0, which is raised to 1.
				int num = app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 50;
				if (num > 950)
				{
					num = 950 + (int)(this.srnd(app) % 100 - 50);
				}
				else if (num <= 0)
				{
					num = 1;
				}
				// For enemies the amount is negated and drawn with mode 8. For players, a nonzero
				// equipment effect 98 replaces it with that percentage of max HP, and the amount
				// is drawn unnegated with mode 0.
				if ((int)app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					this.dam_draw_req_sub(app, app.btl_act_que_tbl[0], num * -1, 3, 8);
				}
				else
				{
					int num2 = this.soubi_kouka_chk(app, app.btl_act_que_tbl[0], 98);
					if (num2 != 0)
					{
						num = app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] * num2 / 100;
					}
					this.dam_draw_req_sub(app, app.btl_act_que_tbl[0], num, 3, 0);
				}
				app.dam_ref_flg = true;
			}
			if (app.ref_dam_pt != 0L)
			{
				// The stored amount is negated before damage_counter_stop and negated back after
				// it, so the sign it was stored with is kept. It is then cleared so it is not
				// drawn again.
				app.ref_dam_pt = this.damage_counter_stop(app, app.ref_dam_pt * -1L, 0) * -1L;
				this.dam_draw_req_sub(app, app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8);
				app.dam_ref_flg = true;
				app.ref_dam_pt = 0L;
			}
		}
	}
	private Vector3 tag_pos_vec_get(gameSystem.GameLib app, int idx)
	{
		// efe_pos_set writes into the shared app.efe_pos, so the caller's three values are saved
		// here and restored after the read.
		int[] array = new int[]
		{
			app.efe_pos[0],
			app.efe_pos[1],
			app.efe_pos[2]
		};
		this.efe_pos_set(app, idx, 0);
		// Positions are held in hundredths, so 250 becomes 2.5f.
		Vector3 result = new Vector3((float)app.efe_pos[0] / 100f, (float)app.efe_pos[1] / 100f, (float)app.efe_pos[2] / 100f);
		app.efe_pos[0] = array[0];
		app.efe_pos[1] = array[1];
		app.efe_pos[2] = array[2];
		return result;
	}
	private int skl_atk_num_get(gameSystem.GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx)
	{
		int num = (int)this.skill_data_tbl[skl_no][12];
		// Multi-hit skills. Mode 0 rolls the count, mode 1 takes the low end, and any other mode
		// takes the high end. With column 14 at 99 these are 3 + srnd % 3, 3 and 5. Otherwise they
		// are base + srnd % (c14 + 1), base and base + c14.
		if (this.skill_data_tbl[skl_no][9] == 120 || this.skill_data_tbl[skl_no][10] == 120 || this.skill_data_tbl[skl_no][9] == 114)
		{
			if (mode == 0)
			{
				if (this.skill_data_tbl[skl_no][14] == 99)
				{
					num = 3 + (int)(this.srnd(app) % 3);
				}
				else
				{
					num += (int)(this.srnd(app) % (int)(this.skill_data_tbl[skl_no][14] + 1));
				}
			}
			else
			{
				if (mode == 1)
				{
					if (this.skill_data_tbl[skl_no][14] == 99)
					{
						num = 3;
					}
					else
					{
						num = num;
					}
				}
				else if (this.skill_data_tbl[skl_no][14] == 99)
				{
					num = 5;
				}
				else
				{
					num += (int)this.skill_data_tbl[skl_no][14];
				}
			}
			if (this.skill_data_tbl[skl_no][9] == 114)
			{
				// Adds half of a scr_hensu value looked up through the character's area, capped at
				// column 13.
				num += (int)(app.scr_hensu[738 + app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx]]] / 2);
				if (num > (int)this.skill_data_tbl[skl_no][13])
				{
					num = (int)this.skill_data_tbl[skl_no][13];
				}
			}
			if (this.skill_data_tbl[skl_no][10] == 260 && (int)app.btl_chr_area[chr_idx] < 3 && app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx] + 3] >= 6)
			{
				num += (int)this.skill_data_tbl[skl_no][13];
			}
		}
		else if (this.skill_data_tbl[skl_no][9] == 172)
		{
			// Column 12 picks a digit pattern of hp. For example, hp 1234 with pattern 1 gives
			// 1234 % 100 / 10 = 3, and with pattern 8 gives 234 / 100 * 10 = 20.
			if (this.skill_data_tbl[skl_no][12] == 0)
			{
				num = hp % 10;
			}
			else if (this.skill_data_tbl[skl_no][12] == 1)
			{
				num = hp % 100 / 10;
			}
			else if (this.skill_data_tbl[skl_no][12] == 2)
			{
				num = hp % 100 / 10 * 10;
			}
			else if (this.skill_data_tbl[skl_no][12] == 3)
			{
				num = hp % 100 / 10 * 20;
			}
			else if (this.skill_data_tbl[skl_no][12] == 4)
			{
				num = hp % 100 / 10 + (int)this.skill_data_tbl[skl_no][14];
			}
			else if (this.skill_data_tbl[skl_no][12] == 5)
			{
				num = hp % 100 / 10;
			}
			else if (this.skill_data_tbl[skl_no][12] == 6)
			{
				num = hp % 10 * 2;
			}
			else if (this.skill_data_tbl[skl_no][12] == 7)
			{
				num = hp % 100 / 10 * 6;
			}
			else if (this.skill_data_tbl[skl_no][12] == 8)
			{
				num = hp % 1000 / 100 * 10;
			}
			else
			{
				num = hp % 1000 / 100 * 2;
			}
			if (num <= 0)
			{
				num = 1;
			}
		}
		else if (this.skill_data_tbl[skl_no][9] == 188)
		{
			// Tens digit of sp, so 57 gives 5. A 0 is raised to 1 below.
			num = sp % 100 / 10;
		}
		else if (this.skill_data_tbl[skl_no][10] == 286 && chr_idx < app.btl_ply_max && this.skill_data_tbl[app.skillIdxSta][14] == 8)
		{
			if (app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx]] == 0 || app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx]] == 3)
			{
				num += (int)this.skill_data_tbl[app.skillIdxSta][13];
			}
		}
		// Every path returns at least 1.
		if (num == 0)
		{
			num = 1;
		}
		return num;
	}
	private int btl_status_rnd_get(gameSystem.GameLib app, int idx, int status_idx, int rnd)
	{
		// A rate of 200 skips the target's resistances and the enemy halving, but the later boosts
		// and zeroing checks still apply.
		if (rnd != 200)
		{
			if (idx >= app.btl_ply_max && ((status_idx == 10 && (app.btl_chr_flg3[idx] & 8192) != 0) || (status_idx == 9 && (app.btl_chr_flg3[idx] & 4096) != 0) || (status_idx == 11 && (app.btl_chr_flg3[idx] & 524288) != 0) || (status_idx == 12 && (app.btl_chr_flg3[idx] & 33554432) != 0) || (status_idx == 26 && (app.btl_chr_flg3[idx] & 536870912) != 0)))
			{
				rnd = 0;
			}
			if (idx < app.btl_ply_max)
			{
				// Each reduction is a percentage of the current rate, truncated. For example, rate
				// 60 with effect 70 at 25 gives 60 - 15 = 45.
				rnd -= rnd * this.soubi_kouka_chk_sub(app, idx, 70, 1) / 100;
				if (status_idx == 9)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 52, 1) + this.soubi_kouka_chk_sub(app, idx, 202, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 11)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 202, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 10 || status_idx == 12)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 147, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				else if (status_idx == 13)
				{
					rnd -= rnd * (this.soubi_kouka_chk_sub(app, idx, 57, 1) + this.soubi_kouka_chk_sub(app, idx, 148, 1)) / 100;
				}
				if (status_idx == 10 || status_idx == 9)
				{
					if (this.btl_tag_energy_chk(app, idx, 0) == 12)
					{
						rnd = 0;
					}
				}
				rnd -= rnd * this.otachidai_kouka_chk(app, 8) / 100;
			}
			else if (status_idx == 9)
			{
				rnd += rnd * this.otachidai_kouka_chk(app, 13) / 100;
			}
			else if (status_idx == 10)
			{
				rnd += rnd * this.otachidai_kouka_chk(app, 14) / 100;
			}
		}
		if (idx >= app.btl_ply_max)
		{
			if (!app.btl_esc_flg && rnd != 200)
			{
				// Enemies take half the rate unless btl_esc_flg is set.
				rnd /= 2;
			}
			if ((app.monster_dat_tbl[idx- app.btl_ply_max][21] & 256) != 0 && app.btl_emy_no[idx - app.btl_ply_max] != 29)
			{
				// Monster data bit 256 blocks the status, except for enemy numbers 29 and 197 to
				// 202.
				if (app.btl_emy_no[idx - app.btl_ply_max] < 197 || app.btl_emy_no[idx - app.btl_ply_max] >= 203)
				{
					rnd = 0;
				}
			}
			if (app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999 || app.btl_emy_no[idx - app.btl_ply_max] == 999)
			{
				rnd = 0;
			}
		}
		// The acting character's equipment effects 49, and 188 for status 9, raise the rate. These
		// apply even to a rate of 200.
		int num = this.soubi_kouka_chk(app, app.btl_act_que_tbl[0], 49);
		if (num != 0)
		{
			rnd += rnd * num / 100;
		}
		if (status_idx == 9)
		{
			num = this.soubi_kouka_chk(app, app.btl_act_que_tbl[0], 188);
			if (num != 0)
			{
				rnd += rnd * num / 100;
			}
		}
		if (this.soubi_kouka_chk_sub(app, idx, 60, 1) != 0)
		{
			rnd = 0;
		}
		// A character that already has the matching status bit gets rate 0, and so does one with
		// flg3 bit 1 set below.
		if ((status_idx == 10 && (app.btl_chr_stat[idx] & 1024) != 0) || (status_idx == 9 && (app.btl_chr_stat[idx] & 512) != 0) || (status_idx == 11 && (app.btl_chr_stat[idx] & 2048) != 0) || (status_idx == 12 && (app.btl_chr_stat[idx] & 4096) != 0) || (status_idx == 26 && (app.btl_chr_flg2[idx] & 33554432) != 0))
		{
			rnd = 0;
		}
		if ((app.btl_chr_flg3[idx] & 1) != 0)
		{
			rnd = 0;
		}
		return rnd;
	}
	private void btl_status_set(gameSystem.GameLib app, int idx, int status_idx, int rnd)
	{
		rnd = this.btl_status_rnd_get(app, idx, status_idx, rnd);
		// The roll srnd % 100 must be below the rate, so a rate of 0 never succeeds.
		if ((int)(this.srnd(app) % 100) < rnd)
		{
			// The status bit set is 1 << status_idx, and attack_hit_flg records the success.
			this.btl_stat_flg_set(app, idx, 1 << status_idx, 0);
			app.attack_hit_flg = true;
		}
	}
	private int drop_item_efe_no_get(gameSystem.GameLib app, int item_no, int rare)
	{
		// The table has rows of three per rare value, and item_no picks the column.
		int[] array = new int[]
		{
			18,
			400,
			403,
			19,
			401,
			404,
			20,
			402,
			405
		};
		int num = 0;
		// Items 100 to 229 use column 1, items 230 to 319 use column 2, and all other items use
		// column 0.
		if (item_no >= 100 && item_no < 230)
		{
			num = 1;
		}
		else if (item_no >= 230 && item_no < 320)
		{
			num = 2;
		}
		// For example, item 150 with rare 1 gives index 4, which is 401. Rare must be 0 to 2 to
		// stay inside the nine entries.
		return array[3 * rare + num];
	}
}
