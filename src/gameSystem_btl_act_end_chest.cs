/*
 * Applies the queued effects of a finished battle action and handles rolling and handing out
 * chest-style rewards for certain enemies. btl_act_end drains req_dam_tbl, applying each entry to
 * HP, SP or a gauge according to its type code. It resolves death or survival, picks one follow-up
 * target for btl_tuigeki_chk, refreshes player idle animations and clears per-action flags.
 * get_kibako_item_set rolls an item and a flag per enemy slot and caches them per retry key, and
 * get_takara_set later reads those arrays to grant the item and log a message. btl_statu_reset
 * clears status bits together with their counters and stat modifiers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;

public partial class gameSystem
{

	/// <summary>
	/// Returns 0 to 3 from equipment effect checks on character idx. mode -1 runs every check and
	/// later matches overwrite earlier ones, so with effects 5 and 6 both present num goes 1, then
	/// 3, then 2. Characters in area 3 or above can only get 2, through tag energy 11.
	/// </summary>
	private int atk_hani_chg_soubi_chk(gameSystem.GameLib app, int idx, int mode)
	{
		int num = 0;
		if (app.btl_chr_area[idx] < 3)
		{
			if (mode == -1 || mode == 0)
			{
				if (this.soubi_kouka_chk(app, idx, 5) != 0)
				{
					num = 1;
				}
			}
			if (mode == -1 || mode == 2)
			{
				if (this.soubi_kouka_chk(app, idx, 6) != 0)
				{
					num = 3;
				}
			}
			if (mode == -1 || mode == 1)
			{
				// Effect 4 or tag energy 11 gives 2, and so does having effects 5 and 6 together.
				if (this.soubi_kouka_chk(app, idx, 4) != 0 || this.btl_tag_energy_chk(app, idx, 0) == 11)
				{
					num = 2;
				}
				else if (this.soubi_kouka_chk(app, idx, 5) != 0 && this.soubi_kouka_chk(app, idx, 6) != 0)
				{
					num = 2;
				}
			}
		}
		else if (mode == -1 || mode == 1)
		{
			if (this.btl_tag_energy_chk(app, idx, 0) == 11)
			{
				num = 2;
			}
		}
		return num;
	}

	/// <summary>
	/// Always sets btl_pha to 5 and ply_stat_draw_flg to 1, but the request table is only applied
	/// once the combo index has reached its max or the combo is not a player combo. Until then
	/// entries stay queued for a later call.
	/// </summary>
	private void btl_act_end(gameSystem.GameLib app, int mode)
	{
		int tuigeki_idx = -1;
		bool tuigeki_found = false;
		app.btl_pha = 5;
		if ((app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg))
		{
			// A slot is in use when column 0 (the target index) is not -1. Column 2 is a type
			// code, and req_dam_tbl_num holds a signed amount that is added, so negative values
			// are damage.
			for (int i = 0; i < 3000; i++)
			{
				if (app.req_dam_tbl[i][0] != -1)
				{
					// HP before this entry, used later so that equipment effect 116 only saves a
					// target that had more than 1 HP.
					int num = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
					long num2;
					// Living targets without flag 131072 take every type except 20, 28 and 31.
					// Those three are handled in their own branches below, even for dead or
					// flagged targets.
					if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) == 0 && app.req_dam_tbl[i][2] != 20 && app.req_dam_tbl[i][2] != 28 && app.req_dam_tbl[i][2] != 31)
					{
						if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 27 && app.req_dam_tbl[i][2] != 30 && app.req_dam_tbl[i][2] != 29 && app.req_dam_tbl[i][2] != 32)
						{
							// The sum is taken in a long, cast back to int, then clamped to the
							// range 0 to max HP.
							num2 = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
							num2 += app.req_dam_tbl_num[i];
							app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = (int)num2;
							if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]])
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
							if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] < 0)
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 0;
							}
							// For these enemies HP is put back to max right after the change.
							if (app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.scr_hensu[317] == 173 || app.btl_emy_no[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] == 999 || app.btl_emy_no[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] == 999 || app.btl_emy_no[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] == 999 || app.btl_emy_no[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] == 999))
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
							if (app.req_dam_tbl_num[i] < 0L)
							{
								// With other_flg bit 64 and target flag 32768 clear, a target that
								// still showed HP and had a nonzero vector gets its vector zeroed
								// and its scale reapplied. Players use object scr_hensu[1050+area]
								// plus the 1053+area object when that is not -1, and enemies use
								// object 8 plus the enemy slot.
								if ((app.other_flg & 64) == 0 && (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 32768) == 0 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0 && app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] != 0)
								{
									app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] = 0;
									if (app.req_dam_tbl[i][0] < app.btl_ply_max)
									{
										this.M_postScale((int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
										if (app.btl_chr_area[(int)app.req_dam_tbl[i][0]] < 3 && app.scr_hensu[1053 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]] != -1)
										{
											this.M_postScale((int)app.scr_hensu[1053 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
										}
									}
									else
									{
										this.M_postScale(8 + app.req_dam_tbl[i][0] - app.btl_ply_max, app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
									}
								}
								if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
								{
									// A damaged enemy's pending item use is cancelled.
									app.emy_req_use_item[app.req_dam_tbl[i][0] - app.btl_ply_max] = -1;
								}
								// Type 8 skips the following flag clearing and the hako_break_chk
								// call.
								if (app.req_dam_tbl[i][2] != 8)
								{
									if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & 512) != 0)
									{
										// -513 clears flag2 bit 512 and -5 clears flag bit 4. For
										// players the matching effect object is destroyed and a
										// resource unload is requested.
										app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] &= -513;
										app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] &= -5;
										if (app.req_dam_tbl[i][0] < app.btl_ply_max && app.btl_efe_obj_id[(int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]] != null)
										{
											UnityEngine.Object.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]]);
											app.btl_efe_obj_id[(int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]] = null;
											GSYS.res_unload_req_flg = 1;
										}
									}
									if (app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.monster_dat_tbl[app.req_dam_tbl[i][0] - app.btl_ply_max][21] & 256) != 0 && !app.kibako_open_chr_flg[app.req_dam_tbl[i][0] - app.btl_ply_max])
									{
										this.hako_break_chk(app, (int)app.req_dam_tbl[i][0]);
									}
								}
							}
							// The displayed HP mirror follows the clamped value.
							app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
						}
						else if (app.req_dam_tbl[i][2] != 27 && app.req_dam_tbl[i][2] != 30 && app.req_dam_tbl[i][2] != 32)
						{
							num2 = app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
							num2 += app.req_dam_tbl_num[i];
							app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = (int)num2;
							if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]])
							{
								app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
							}
							if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
							{
								app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
							}
							app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
						}
						else if (app.req_dam_tbl[i][0] < app.btl_ply_max)
						{
							if (app.req_dam_tbl[i][2] == 30)
							{
								this.chr_bskill_gauge_add(app, (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]], (int)app.req_dam_tbl_num[i]);
							}
							else
							{
								this.chr_bskill_gauge_add_sub(app, (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]], (int)app.req_dam_tbl_num[i], 1);
							}
							app.btl_chr_bp_write[(int)app.req_dam_tbl[i][0]] = app.scr_hensu[800 + (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]];
						}
						// Enemy number 999 at or below 20000 HP, while kuishibari_chk is false, is
						// pinned at 20000 and sets kuishibari_on_flg. Because this is checked
						// first, such an enemy skips the death handling below.
						if (app.req_dam_tbl[i][0] >= app.btl_ply_max && app.btl_emy_no[app.req_dam_tbl[i][0] - app.btl_ply_max] == 999 && app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 20000 && !app.kuishibari_chk)
						{
							app.kuishibari_on_flg = true;
							app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 20000;
							app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 20000;
						}
						else if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0)
						{
							// Type 8 never kills: 50 HP hit by -80 clamps to 0 and is then raised
							// to 1.
							if (app.req_dam_tbl[i][2] == 8)
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
							}
							else if (this.non_death_chk(app, app.req_dam_tbl[i][0]) != 0 || (num > 1 && this.soubi_kouka_chk_sub(app, app.req_dam_tbl[i][0], 116, 1) != 0))
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
							}
							else
							{
								this.btl_death_set(app, (int)app.req_dam_tbl[i][0], 0);
							}
						}
						if (app.req_dam_tbl[i][0] < app.btl_ply_max)
						{
							// Player SP is mirrored as a short into scr_hensu[410 + object index].
							app.scr_hensu[410 + (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
						}
					}
					else if (app.req_dam_tbl[i][2] == 20)
					{
						// Type 20 changes SP even on dead or flagged targets and is clamped only
						// at 0, not at max.
						num2 = app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
						num2 += app.req_dam_tbl_num[i];
						app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = (int)num2;
						if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
						{
							app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
						}
						if (app.req_dam_tbl[i][0] < app.btl_ply_max)
						{
							app.scr_hensu[410 + (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
						}
					}
					else if (app.req_dam_tbl[i][2] == 28 || app.req_dam_tbl[i][2] == 31)
					{
						if (app.req_dam_tbl[i][0] < app.btl_ply_max)
						{
							if (app.req_dam_tbl[i][2] == 31)
							{
								this.chr_bskill_gauge_add(app, (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]], (int)app.req_dam_tbl_num[i]);
							}
							else
							{
								this.chr_bskill_gauge_add_sub(app, (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]], (int)app.req_dam_tbl_num[i], 1);
							}
							app.btl_chr_bp_write[(int)app.req_dam_tbl[i][0]] = app.scr_hensu[800 + (int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.req_dam_tbl[i][0]]]];
						}
					}
					// Follow-up target selection runs only when btl_com_dat is 1 and the target is
					// on the opposite side from the actor btl_act_que_tbl[0], or when
					// atk_tuigeki_flg is already set.
					if (app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[i][2] == 6)
					{
						if (app.btl_com_dat == 1)
						{
							if ((app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) || (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max) || app.atk_tuigeki_flg)
							{
								// With a nonzero range code, a pending atk_tuigeki_flg first hands
								// over keep_tuigeki_idx and is cleared. Otherwise a dead or
								// flagged target becomes the candidate if none was found yet, is
								// stored in keep_tuigeki_idx and added once to tuigeki_tag_keep,
								// and sets atk_tuigeki_flg again.
								if (this.atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], -1) != 0)
								{
									if (!tuigeki_found && app.atk_tuigeki_flg)
									{
										tuigeki_idx = app.keep_tuigeki_idx;
										app.other_flg &= -33;
										tuigeki_found = true;
										app.atk_tuigeki_flg = false;
									}
									else if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) != 0)
									{
										if (!tuigeki_found)
										{
											tuigeki_idx = app.req_dam_tbl[i][0];
											app.other_flg &= -33;
											tuigeki_found = true;
										}
										app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
										int j;
										// Linear search, where j equal to the count means the
										// index is not yet listed, so it is appended.
										for (j = 0; j < (int)app.tuigeki_tag_keep_idx; j++)
										{
											if (app.tuigeki_tag_keep[j] == app.req_dam_tbl[i][0])
											{
												break;
											}
										}
										if (j == (int)app.tuigeki_tag_keep_idx)
										{
											app.tuigeki_tag_keep[(int)app.tuigeki_tag_keep_idx++] = app.req_dam_tbl[i][0];
										}
										app.atk_tuigeki_flg = true;
									}
								}
								else if (!tuigeki_found)
								{
									// Without a range code the first qualifying target is chosen
									// whatever its HP.
									tuigeki_idx = app.req_dam_tbl[i][0];
									app.other_flg &= -33;
									tuigeki_found = true;
								}
							}
						}
						// Cleared after the first entry that reaches this block, so later entries
						// need type 2 or 6.
						app.nor_atk_heel_flg = false;
					}
					// Resetting every column marks the slot free for new requests.
					app.req_dam_tbl[i][0] = -1;
					app.req_dam_tbl[i][1] = 0;
					app.req_dam_tbl_num[i] = 0L;
					app.req_dam_tbl[i][2] = 0;
				}
			}
			app.dam_req_idx_max = 0;
			app.stan_chk_dam_idx = -1;
			app.tuigeki_set_flg = false;
			// btl_tuigeki_chk runs once, after the whole table has been applied, with the single
			// chosen index.
			if (tuigeki_idx != -1)
			{
				this.btl_tuigeki_chk(app, tuigeki_idx);
			}
			// For living players in area below 3 without flag 16777216, status bits 48896 or HP
			// under a fifth of max request animation 4. With max 1000 (integer division gives
			// 200), HP 199 starts it, while HP 200 with no such status ends a running animation 4.
			for (int i = 0; i < app.btl_chr_max; i++)
			{
				if (app.btl_chr_hp_write[i] > 0 && i < app.btl_ply_max)
				{
					if ((app.btl_chr_flg[i] & 16777216) == 0 && app.btl_chr_area[i] < 3)
					{
						if ((app.btl_chr_stat[i] & 48896) != 0 || app.btl_chr_hp[i] < app.btl_chr_hp_max[i] / 5)
						{
							this.btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[i]], 4, 0f, 0);
							if (app.scr_hensu[1053 + app.btl_chr_area[i]] != -1)
							{
								this.btl_animation_req(app.scr_hensu[1053 + app.btl_chr_area[i]], 4, 0f, 0);
							}
						}
						if (this.cobj_ani_type[(int)app.scr_hensu[1050 + app.btl_chr_area[i]]] == 4 && (app.btl_chr_stat[i] & 48896) == 0 && app.btl_chr_hp[i] >= app.btl_chr_hp_max[i] / 5)
						{
							this.obj_ani_end_set(app, (int)app.scr_hensu[1050 + app.btl_chr_area[i]], this.anime_name_tbl[4]);
							if (app.scr_hensu[1053 + app.btl_chr_area[i]] != -1)
							{
								this.obj_ani_end_set(app, (int)app.scr_hensu[1053 + app.btl_chr_area[i]], this.anime_name_tbl[4]);
							}
						}
					}
				}
			}
		}
		// mode 1 skips the flag cleanup. btl_pha is rechecked because calls above may have changed
		// it from 5.
		if (mode != 1 && app.btl_pha == 5)
		{
			// Unless other_flg bit 16 is set, the actor loses flag bit 4 and flag2 bit 512.
			if ((app.other_flg & 16) == 0)
			{
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -5;
				app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] &= -513;
			}
			for (int i = 0; i < app.btl_chr_max; i++)
			{
				// -268435459 clears flag bits 2 and 268435456 and -524289 clears flag2 bit 524288
				// on every character.
				app.btl_chr_flg[i] &= -268435459;
				app.btl_chr_flg2[i] &= -524289;
			}
			app.other_flg &= -257;
			this.nor_atk_flg_reset(app);
			if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg)
			{
				app.dam_req_idx_max = 0;
			}
		}
		app.ply_stat_draw_flg = 1;
	}

	/// <summary>
	/// Returns 1 when both indices fall on the same side of btl_ply_max, else 0. With btl_ply_max
	/// 4, indices 1 and 3 give 1 and indices 3 and 4 give 0.
	/// </summary>
	private int chr_grp_chk(gameSystem.GameLib app, int idx, int idx2)
	{
		int num = 0;
		if ((idx < app.btl_ply_max && idx2 < app.btl_ply_max) || (idx >= app.btl_ply_max && idx2 >= app.btl_ply_max))
		{
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// idx is an enemy slot, without the btl_ply_max offset. Enemy numbers 191 to 196 roll from
	/// takara_tbl and 203 or above from iwa_tbl, and any other number keeps item -1 and a false
	/// flag.
	/// </summary>
	private void get_kibako_item_set(gameSystem.GameLib app, int idx)
	{
		int num2 = 0;
		int num4 = 0;
		int num5 = 0;
		// Second index of the cache arrays, 0 unless mayose_btl_flg is set.
		if (app.mayose_btl_flg)
		{
			num5 = app.mayose_btl_chk;
		}
		num4 = this.soubi_kouka_chk(app, -1, 175);
		app.takara_item_idx[idx] = -1;
		app.takara_kara_flg[idx] = false;
		if (app.btl_emy_no[idx] >= 191 && app.btl_emy_no[idx] < 197)
		{
			int num6 = app.btl_emy_no[idx] - 191;
			// Roll 0 to 999, doubled when flag2 bit 4194304 is set, plus effect 151, capped at
			// 999.
			int num7 = this.srnd(app) % 1000;
			if ((app.btl_chr_flg2[idx + app.btl_ply_max] & 4194304) != 0)
			{
				num7 *= 2;
			}
			num7 += this.soubi_kouka_chk(app, -1, 151);
			if (num7 >= 1000)
			{
				num7 = 999;
			}
			// One time in ten a weapon is chosen instead. The loop accepts 0 at once and any other
			// num8 with chance 1 in num8, so lower indices are favoured, and the item id adds a
			// random multiple of 20 from 0 to 100.
			if (this.srnd(app) % 100 < 10)
			{
				int num8;
				while (true)
				{
					num8 = this.srnd(app) % this.wep_takara_max[num6];
					if (num8 == 0 || this.srnd(app) % num8 == 0)
					{
						break;
					}
				}
				app.takara_item_idx[idx] = (short)(100 + this.wep_atk_upper_idx[num8] + 20 * (this.srnd(app) % 6));
			}
			else
			{
				// Rows hold pairs of item id and weight. The first pair whose running weight total
				// exceeds the roll wins, so with pairs (a,600) and (b,400) a roll of 650 picks b,
				// and weights that never pass the roll leave -1.
				int num9 = this.takara_tbl[num6].Length / 2;
				for (int i = 0; i < num9; i++)
				{
					num2 += (int)this.takara_tbl[num6][i * 2 + 1];
					if (num7 < num2)
					{
						app.takara_item_idx[idx] = this.takara_tbl[num6][i * 2];
						break;
					}
				}
			}
			// Chance of the flag is kara_percent for the row plus effect 175, out of 100.
			if (this.srnd(app) % 100 < (int)(this.kara_percent[num6] + num4))
			{
				app.takara_kara_flg[idx] = true;
			}
		}
		else if (app.btl_emy_no[idx] >= 203)
		{
			int num6 = app.btl_emy_no[idx] - 203;
			// A quarter of the time item 362 is chosen directly. Otherwise the roll is 0 to 499,
			// with effect 151 halved and a cap of 499.
			if (this.srnd(app) % 100 < 25)
			{
				app.takara_item_idx[idx] = 362;
			}
			else
			{
				int num7 = this.srnd(app) % 500;
				if ((app.btl_chr_flg2[idx + app.btl_ply_max] & 4194304) != 0)
				{
					num7 *= 2;
				}
				num7 += this.soubi_kouka_chk(app, -1, 151) / 2;
				if (num7 >= 500)
				{
					num7 = 499;
				}
				int num9 = this.iwa_tbl[num6].Length / 2;
				for (int i = 0; i < num9; i++)
				{
					num2 += (int)this.iwa_tbl[num6][i * 2 + 1];
					if (num7 < num2)
					{
						app.takara_item_idx[idx] = this.iwa_tbl[num6][i * 2];
						break;
					}
				}
			}
			if (this.srnd(app) % 100 < (int)(this.iwa_kara_percent[num6] + num4))
			{
				app.takara_kara_flg[idx] = true;
			}
		}
		// A first attempt, or a mayose retry whose check value has moved past the kept one, stores
		// the fresh result. Any other retry overwrites the fresh roll with the stored one, so the
		// retry shows the same reward.
		if (app.btl_retry_flg == 0)
		{
			if (!app.mayose_btl_retry_flg || app.mayose_btl_chk_keep < app.mayose_btl_chk)
			{
				app.takara_item_idx_kp[idx, num5] = app.takara_item_idx[idx];
				app.takara_kara_flg_kp[idx, num5] = app.takara_kara_flg[idx];
				return;
			}
		}
		app.takara_item_idx[idx] = app.takara_item_idx_kp[idx, num5];
		app.takara_kara_flg[idx] = app.takara_kara_flg_kp[idx, num5];
	}



	/// <summary>
	/// Per-row pairs of item id and weight, indexed by enemy number minus 191.
	/// </summary>
	private short[][] takara_tbl;

	/// <summary>
	/// Same layout as takara_tbl, indexed by enemy number minus 203.
	/// </summary>
	private short[][] iwa_tbl;

	/// <summary>
	/// Base percent for the flag roll, added to effect 175.
	/// </summary>
	private short[] kara_percent;

	private short[] iwa_kara_percent;

	/// <summary>
	/// Item id offsets for weapon picks, indexed by the biased roll.
	/// </summary>
	private int[] wep_atk_upper_idx;

	/// <summary>
	/// Exclusive upper bound of the weapon index roll per row.
	/// </summary>
	private int[] wep_takara_max;


	/// <summary>
	/// Amount added to btl_shouhi_agp_num when item 362 is found.
	/// </summary>
	public static readonly int ADD_KAKIN_PT_IWA;


	/// <summary>
	/// idx is a full battle index, and the enemy slot is idx minus btl_ply_max. mode 0 only sets
	/// flag 131072, which btl_act_end then treats as excluding that character from most table
	/// entries. Other modes grant the item and log a message when the flag from get_kibako_item_set
	/// or turuhasi_flg is set, or log a nothing-found message otherwise.
	/// </summary>
	private void get_takara_set(gameSystem.GameLib app, int idx, int mode)
	{
		if (app.takara_kara_flg[idx - app.btl_ply_max] || app.turuhasi_flg)
		{
			if (mode == 0)
			{
				app.btl_chr_flg[idx] |= 131072;
				return;
			}
			// Enemy 29 reads triples from lv_toppa_bonus_taru_tbl at scr_flg[218]*3, with +1 the
			// item and +2 the count. With scr_flg[218] at 2, entries 7 and 8 are used, and the
			// counter then advances to the next triple.
			if (app.btl_emy_no[idx - app.btl_ply_max] == 29)
			{
				string text2;
				string text;
				if (gameSystem.japan)
				{
					text = gameSystem.item_nam_tbl[(int)this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 1]] + "を";
					text2 = this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 2] + "個手に入れた！";
				}
				else
				{
					text = gameSystem.e_item_nam_tbl[(int)this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 1]] + string.Empty;
					text2 = this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 2] + " found!";
				}
				this.btl_msg_log_set(app, text, text2, 80);
				for (int i = 0; i < (int)this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 2]; i++)
				{
					// Each unit is added only while fewer than 99 are held, so extra units are
					// dropped.
					if (this.get_have_item_num(app, (int)this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 1], 0) < 99)
					{
						this.item_chk(app, (int)this.lv_toppa_bonus_taru_tbl[(int)app.scr_flg[218] * 3 + 1], 1);
					}
				}
				app.scr_flg[218] += 1;
			}
			else if (app.takara_item_idx[idx - app.btl_ply_max] == 362)
			{
				int num = gameSystem.ADD_KAKIN_PT_IWA;
				int num2 = this.srnd(app) % (app.btl_emy_no[idx - app.btl_ply_max] - 203 + 1);
				if (gameSystem.japan)
				{
					this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max]], "を発見した！", 80);
				}
				else
				{
					this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max]], " discovered!", 80);
				}
				app.btl_shouhi_agp_num += num;
				// Caps the pending amount so the total stays at or below 99999. With kakin_dat_get
				// at 99990, the pending amount becomes 9.
				if (this.kakin_dat_get(app) + app.btl_shouhi_agp_num > 99999)
				{
					app.btl_shouhi_agp_num = 99999 - this.kakin_dat_get(app);
				}
			}
			else
			{
				if (gameSystem.japan)
				{
					if (app.btl_emy_no[idx - app.btl_ply_max] >= 203)
					{
						this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max]], "を発見した！", 80);
					}
					else
					{
						this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max]], "を手に入れた！", 80);
					}
				}
				else if (app.btl_emy_no[idx - app.btl_ply_max] >= 203)
				{
					this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max]], " discovered!", 80);
				}
				else
				{
					this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.takara_item_idx[idx - app.btl_ply_max]], " found!", 80);
				}
				// The item is granted only when one was rolled and fewer than 99 are held.
				if (app.takara_item_idx[idx - app.btl_ply_max] != -1 && this.get_have_item_num(app, (int)app.takara_item_idx[idx - app.btl_ply_max], 0) < 99)
				{
					this.item_chk(app, (int)app.takara_item_idx[idx - app.btl_ply_max], 1);
				}
			}
			// Reward messages stay for 80 and the empty message for 50.
			app.moji_time = 80;
			app.kaiwa_flg = true;
			return;
		}
		if (mode == 0)
		{
			app.btl_chr_flg[idx] |= 131072;
			return;
		}
		if (gameSystem.japan)
		{
			if (app.btl_emy_no[idx - app.btl_ply_max] >= 203)
			{
				this.btl_msg_log_set2(app, "何も発見できなかった・・・", 80);
			}
			else
			{
				this.btl_msg_log_set2(app, "からっぽだった・・・", 80);
			}
		}
		else if (app.btl_emy_no[idx - app.btl_ply_max] >= 203)
		{
			this.btl_msg_log_set2(app, "Nothing discovered...", 80);
		}
		else
		{
			this.btl_msg_log_set2(app, "Empty...", 80);
		}
		app.moji_time = 50;
		app.kaiwa_flg = true;
	}

	/// <summary>
	/// Clears the bits in flg through btl_stat_flg_set and zeroes the counter paired with each
	/// status bit. The low byte pairs two bits per stat modifier, so 17 resets agility, 34
	/// strength, 68 defence and 136 mind.
	/// </summary>
	private void btl_statu_reset(gameSystem.GameLib app, int idx, int flg)
	{
		this.btl_stat_flg_set(app, idx, flg, 1);
		if ((flg & 512) != 0)
		{
			this.stat_counter_set(app, idx, 1, 0, 0);
		}
		if ((flg & 1024) != 0)
		{
			this.stat_counter_set(app, idx, 2, 0, 0);
		}
		if ((flg & 4096) != 0)
		{
			this.stat_counter_set(app, idx, 6, 0, 0);
		}
		if ((flg & 8192) != 0)
		{
			// For players, bit 8192 also sets the animator speed back to 1.5, including the
			// 1053+area object when scr_hensu[20] is at least 95.
			if (idx < app.btl_ply_max)
			{
				Animator component = GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]].GetComponent<Animator>();
				component.speed = 1.5f;
				if (app.scr_hensu[20] >= 95)
				{
					component = GSYS.cobj_data_obj[(int)app.scr_hensu[1053 + app.btl_chr_area[idx]]].GetComponent<Animator>();
					component.speed = 1.5f;
				}
			}
			this.stat_counter_set(app, idx, 32, 0, 0);
		}
		if ((flg & 2048) != 0)
		{
			this.stat_counter_set(app, idx, 4, 0, 0);
		}
		if ((flg & 32768) != 0)
		{
			this.stat_counter_set(app, idx, 5, 0, 0);
		}
		if ((flg & 17) != 0)
		{
			app.btl_chr_add_agl[idx] = 0;
		}
		if ((flg & 34) != 0)
		{
			app.btl_chr_add_str[idx] = 0;
		}
		if ((flg & 68) != 0)
		{
			app.btl_chr_add_def[idx] = 0;
		}
		if ((flg & 136) != 0)
		{
			app.btl_chr_add_mnd[idx] = 0;
		}
	}


}
