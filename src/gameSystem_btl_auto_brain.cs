/*
 * Chooses an automatic battle action for a party member and answers the target and skill queries
 * that choice needs. auto_brain_set rolls an action code from weighted rows in job_brain_tbl and
 * adjusts it for status, the scr_hensu[20] threshold and the battle area. It then tries to carry
 * the action out as an attack, a defend, a heal or support skill, another skill, or an item. If
 * that fails, it falls back to attack or defend and rolls again. Skill candidates are collected
 * into bh_item_list by have_skill_list_data_get and ranked with skl_pw_data_get. The helpers share
 * state through app fields: have_item_list, bh_item_list, k_skl_idx, skillIdxSta, Attack_Target
 * and itemIdx. Several of them write Attack_Target and itemIdx as side effects, so callers read
 * those fields right after the call.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
	/// <summary>
	/// Status bit masks checked in order by stat_abnormal_chr_get; heel_item_tbl and heel_skill_tbl
	/// are indexed with the same j, so both must be at least this long.
	/// </summary>
	private int[] ijyou_tbl;
	private int[] heel_item_tbl;
	private int[] heel_skill_tbl;
	/// <summary>
	/// Skill numbers that are the only type-11 skills have_skill_list_data_get will accept.
	/// </summary>
	private int[] sup_skill_tbl;
	/// <summary>
	/// Effect codes that make koudou_ply_chk reject a skill when they appear in column 9 or 10 of
	/// skill_data_tbl.
	/// </summary>
	private short[] jidou_non_use_skill_kouka_list;

	/// <summary>
	/// Runs until some action code survives the switch, then updates the per-character counters
	/// brain_action_time and auto_brain_hosei_chk that bias later turns.
	/// </summary>
	private void auto_brain_set(GameLib app, int chr_idx)
	{
		int koudou;
		int i;
		int bsAi_ptr;
		int syu;
		int job_no;
		int kou_rate;
		int mttno;
		int tag_chr;

		int prn_base = 1;

		// job_no is both the row of job_brain_tbl and an offset into the tactic values at
		// scr_hensu[1013 + job_no].
		job_no = app.scr_hensu[1050 + app.btl_chr_area[chr_idx]];

		app.skillIdxSta = 0;
		app.k_skl_idx = 0;
		koudou = -1;
		btl_target_reset(app);
		int koudou_max = 6;
		short target = -1;
		mttno = 0;
		use_zoku_set(app, job_no, 0);

		// Builds a bit mask of usable attributes, one bit per use_zoku_tbl entry; entries 0 and 3
		// give 0b1001 = 9.
		for (i = 0; i < app.use_zoku_max; i++)
		{
			mttno = (mttno | (0x0001 << app.use_zoku_tbl[i]));
		}

		// Tries area_emy_idx_get with 6 through 10 until it returns a target; on the pass that
		// lifts koudou_max past 10, target becomes btl_ply_max and the search ends.
		do {
			target = (short)area_emy_idx_get(app, koudou_max);
			koudou_max++;
			if (koudou_max > 10)
			{
				koudou_max = 6;
				target = app.btl_ply_max;
				break;
			}
		} while (target == -1);

		target = app.Attack_Target = target_reset(app, target, 0);

		// The only exit is the break after the switch, reached when a case leaves koudou other
		// than -1.
		while (true) {
			// With tactic 0 or 6 and a positive correction counter, the roll is skipped and the
			// action in column 1 (row 0's action) is forced; the counter is cleared so this
			// happens once per build-up.
			if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + job_no] == 0 || app.scr_hensu[1013 + job_no] == 6) && app.auto_brain_hosei_chk[chr_idx] > 0)
			{
				koudou = app.job_brain_tbl[job_no, 1];
				app.auto_brain_hosei_chk[chr_idx] = 0;
			}
			else
			{
				// Columns 2i and 2i+1 hold a rate and an action; the rate is scaled by
				// sakusen_num_chg_get and compared to srnd%100 + 1, so a scaled rate of 30 passes
				// on 29 of 100 values; if no row passes, all seven rows are rolled again.
				while (koudou == -1)
				{
					for (i = 0; i < 7; i++)
					{
						kou_rate = app.job_brain_tbl[job_no, i * 2];
						syu = app.job_brain_tbl[job_no, i * 2 + 1];
						kou_rate = (kou_rate * sakusen_num_chg_get(app, syu, 4, chr_idx));
						if ((srnd(app) % 100 + prn_base) < kou_rate)
						{
							koudou = syu;

							// Status bit 0x0800 rules out actions 1, 2 and 3; continue moves on to
							// the next row with koudou cleared.
							if (koudou == 3 && btl_stat_chk(app, chr_idx, 0x0800) != 0)
							{
								koudou = -1;
								continue;
							}
							if ((koudou == 1 || koudou == 2) && btl_stat_chk(app, chr_idx, 0x0800) != 0)
							{
								koudou = -1;
								continue;
							}

							if ((koudou == 5 || koudou == 4) && app.scr_hensu[20] >= 95 && app.btl_chr_area[chr_idx] < 3)
							{
								koudou = -1;
								continue;
							}

							// Here continue keeps koudou at 7 but a later row that passes still
							// overwrites it; if none does, the while ends with 7.
							if ((koudou == 0 || koudou == 6) && app.scr_hensu[20] >= 95 && app.btl_chr_area[chr_idx] >= 3)
							{
								koudou = 7;
								continue;
							}

							break;
						}
					}
				}
			}

			// Tactics 4 and 10 turn a plain attack into a defend, or into 7 under the same
			// threshold and back-area rule.
			if (app.scr_hensu[1013 + job_no] == 4 || app.scr_hensu[1013 + job_no] == 10)
			{
				if (koudou == 0)
				{
					koudou = 6;
					if (app.scr_hensu[20] >= 95 && app.btl_chr_area[chr_idx] >= 3)
					{
						koudou = 7;
					}
				}
			}

			if (koudou != -1)
			{
				app.have_item_list_max = 0;
				app.itemIdx = app.itemIdxSta = 0;
				bool no_skill_flg = false;

				// A case that succeeds breaks with koudou intact; a case that fails sets koudou to
				// -1 so the fallback below runs.
				switch (koudou)
				{
					// Below the threshold the attack is aimed at once; the enemy index is selUse
					// offset by btl_ply_max, since enemies follow the players in the character
					// arrays.
					case 0:
						app.btl_com_dat = 1;
						app.area_check = 0;
						fast_tag_set(app, 1);
						if (app.scr_hensu[20] < 95)
						{
							btl_attack_dat_set(app);
							btl_target_reset(app);
							app.Attack_Target = target_reset(app, (short)(app.selUse + app.btl_ply_max), 0);
							app.Attack_Target = (short)nor_atk_tag_set(app, chr_idx, app.Attack_Target);
						}
						else
						{
							btl_main_char_cmd_keep(app, chr_idx, 3, 0, app.selUse + app.btl_ply_max);
						}
						break;

					// Branches on main_koudou_data[0, 1]: 3 sets up a one-step combo with an
					// attack, 0 defends, and anything else keeps command 7 and starts the combo
					// without aiming.
					case 7:
						if (app.main_koudou_data[0, 1] == 3)
						{
							app.btl_com_dat = 1;
							app.area_check = 0;
							btl_main_char_cmd_keep(app, chr_idx, 7, 0, app.selUse + app.btl_ply_max);
							app.bcombo_ply_flg = true;
							app.bcombo_num_idx = 0;
							app.bcombo_num_max = 1;
							btl_attack_dat_set(app);
							btl_target_reset(app);
							app.Attack_Target = target_reset(app, (short)(app.selUse + app.btl_ply_max), 0);
							app.Attack_Target = (short)nor_atk_tag_set(app, chr_idx, app.Attack_Target);
						}
						else if (app.main_koudou_data[0, 1] == 0)
						{
							def_action_set(app);
							app.btl_pha = 5;
							// Equipment effect 166 switches to phase 32 and requests a draw with
							// the character's max HP as the value.
							if (soubi_kouka_chk_sub(app, chr_idx, 166, 1) != 0)
							{
								app.btl_pha = 32;

								dam_draw_req(app, app.main_koudou_data[0, 0], btl_chr_hpmax_get(app, chr_idx), 0, 28, 0);
							}
						}
						else
						{
							btl_main_char_cmd_keep(app, chr_idx, 7, 0, app.selUse + app.btl_ply_max);
							app.btl_pha = 5;
							app.bcombo_ply_flg = true;
							app.bcombo_num_idx = 0;
							app.bcombo_num_max = 1;
						}
						break;

					case 6:
						if (app.scr_hensu[20] < 95)
						{
							def_action_set(app);
							app.btl_pha = 5;
						}
						else
						{
							btl_main_char_cmd_keep(app, chr_idx, 0, 0, app.selUse + app.btl_ply_max);
						}
						break;

					// Heal-type skills (types 10 and 11) are tried in priority order: ally at or
					// below 30 percent HP, downed ally with list code 9, status ailment, ally
					// under the tactic HP line, then skill_all_up_kouka_tag_chk.
					case 2:
						app.have_item_list_max = 0;
						use_skill_list_set(app, mttno, job_no, prn_base);

						if (app.have_item_list_max != 0)
						{
							have_skill_list_data_get(app, 10, 11);

							if (app.bh_item_list_max != 0)
							{
								app.skillIdxSta = -1;
								app.k_skl_idx = -1;
								bsAi_ptr = -1;

								tag_chr = hp_down_chr_get(app, 30, -1);
								if (tag_chr != -1)
								{
									bsAi_ptr = best_heel_skill_get(app, tag_chr, 0, chr_idx);
									if (bsAi_ptr != -1)
									{
										target = app.Attack_Target = (short)tag_chr;
									}
								}

								if (bsAi_ptr == -1)
								{
									// Percent 0 makes hp_line 0, so only characters at 0 HP
									// qualify.
									tag_chr = hp_down_chr_get(app, 0, -1);
									if (tag_chr != -1)
									{
										bsAi_ptr = have_item_list_idx_get(app, 9);
										if (bsAi_ptr != -1)
										{
											target = app.Attack_Target = (short)tag_chr;
										}
									}
								}

								if (bsAi_ptr == -1)
								{
									// stat_abnormal_chr_get in mode 1 sets Attack_Target and
									// itemIdx itself, which is why itemIdx is read here.
									if (stat_abnormal_chr_get(app, 1) != -1)
									{
										bsAi_ptr = app.itemIdx;
									}
									else
									{
										tag_chr = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
										if (tag_chr != -1)
										{
											bsAi_ptr = best_heel_skill_get(app, tag_chr, 0, chr_idx);
											if (bsAi_ptr != -1)
											{
												target = app.Attack_Target = (short)tag_chr;
											}
										}

										if (bsAi_ptr == -1)
										{
											tag_chr = skill_all_up_kouka_tag_chk(app, 0);
											if (tag_chr != -1)
											{
												target = app.Attack_Target = (short)tag_chr;
												bsAi_ptr = app.itemIdx;
											}
										}
									}
								}

								// bsAi_ptr indexes have_item_list; koudou_ply_chk reads k_skl_idx
								// and skillIdxSta, so both are set before the check.
								if (bsAi_ptr != -1)
								{
									app.k_skl_idx = app.have_item_list[bsAi_ptr];
									app.skillIdxSta = app.have_item_list[bsAi_ptr];
									if (koudou_ply_chk(app, koudou, app.Attack_Target, chr_idx) != 0)
									{
										// Below the threshold, or when koudou_nyuuryoku_idx is
										// set, the skill is issued now; otherwise it is stored in
										// the character's slots with flag bit 4.
										if (app.scr_hensu[20] < 95 || app.koudou_nyuuryoku_idx != 0)
										{
											btl_main_char_cmd_keep(app, chr_idx, 2, 0, app.Attack_Target);
											app.selUse = app.Attack_Target;
											btl_target_set(app, app.Attack_Target);
											btl_skill_use_dat_set(app, bsAi_ptr, app.Attack_Target);
										}
										else
										{
											app.btl_chr_flg[chr_idx] |= 4;
											app.btl_chr_skill[chr_idx] = (short)app.skillIdxSta;
											app.selUse = app.Attack_Target;
											app.btl_chr_skill_tag[chr_idx] = (sbyte)app.selUse;
											btl_main_char_cmd_keep(app, chr_idx, 2, app.btl_chr_skill[chr_idx], app.btl_chr_skill_tag[chr_idx]);
										}

										break;
									}
								}
							}
						}
						// Any failed step ends up here and clears the skill selection.
						app.k_skl_idx = 0;
						app.skillIdxSta = 0;
						koudou = -1;
						break;

					case 1:
					case 3:
						// Action 1 uses the attribute mask and prn_base; action 3 passes -1 and 5
						// to use_skill_list_set instead.
						if (koudou == 1)
						{
							app.have_item_list_max = 0;
							use_skill_list_set(app, mttno, job_no, prn_base);
						}
						else
						{
							app.have_item_list_max = 0;
							use_skill_list_set(app, -1, job_no, 5);
						}

						if (app.have_item_list_max != 0)
						{
							int mode = 6;
							bool eno_flg = false;
							// Because && binds tighter than ||, tactic 4 always takes mode 0.
							// Otherwise mode 0 needs no combo, 6 counted turns or turn 1, no
							// escape flag and a 60 in 100 roll.
							if (!app.bcombo_ply_flg && (app.brain_action_time[chr_idx] >= mode || app.btl_chr_turn[chr_idx] == 1) && !app.btl_esc_flg && srnd(app) % 100 < 60 || app.scr_hensu[1013 + job_no] == 4)
							{
								have_skill_list_data_get_sub(app, koudou, 0, chr_idx);
								app.brain_action_time[chr_idx] = 0;
								eno_flg = true;
							}
							else
							{
								have_skill_list_data_get_sub(app, koudou, 1, chr_idx);
							}

							if (app.bh_item_list_max != 0)
							{
								// Candidates are tried from the front. In mode 1 they are sorted
								// by power, strongest first. Each is taken on a rate2 roll, and
								// the last list entry is always taken.
								app.k_skl_idx = -1;
								app.skillIdxSta = -1;
								kou_rate = sakusen_num_chg_get(app, 0, 2, chr_idx);
								for (i = 0; i < kou_rate; i++)
								{
									int rate2 = sakusen_num_chg_get(app, i, 0, chr_idx);
									if (srnd(app) % 100 < rate2 || i == app.bh_item_list_max - 1)
									{
										app.k_skl_idx = app.have_item_list[app.bh_item_list[i]];
										app.skillIdxSta = app.have_item_list[app.bh_item_list[i]];
										// Skills with effect code 22 in column 9 are skipped here,
										// as are targets of -1.
										if (app.Attack_Target != -1 && koudou_ply_chk(app, koudou, app.Attack_Target, chr_idx) != 0 && skill_data_tbl[app.skillIdxSta][9] != 22)
										{
											if (!app.bcombo_ply_flg)
											{
												if (!eno_flg)
												{
													// Converts the enemy character index back to an
													// enemy-relative selUse; mode 0 skills instead
													// target the user itself.
													app.selUse = app.Attack_Target - app.btl_ply_max;
												}
												else
												{
													app.selUse = app.Attack_Target = (short)chr_idx;
												}

												if (app.scr_hensu[20] < 95 || app.koudou_nyuuryoku_idx != 0)
												{
													btl_main_char_cmd_keep(app, chr_idx, 2, app.skillIdxSta, app.Attack_Target);
													btl_skill_use_dat_set(app, app.bh_item_list[i], app.Attack_Target);
													app.btl_pha = 5;
												}
												else
												{
													app.btl_chr_flg[chr_idx] |= 4;
													app.btl_chr_skill[chr_idx] = (short)app.skillIdxSta;
													app.btl_chr_skill_tag[chr_idx] = (sbyte)app.Attack_Target;
													btl_main_char_cmd_keep(app, chr_idx, 2, app.btl_chr_skill[chr_idx], app.btl_chr_skill_tag[chr_idx]);
												}
											}

											break;
										}
										else
										{
											app.k_skl_idx = -1;
											app.skillIdxSta = -1;
										}
									}
								}
								// A stored skill keeps koudou set, so the outer loop ends; a
								// rejected candidate was reset to -1 above.
								if (app.skillIdxSta != -1)
								{
									break;
								}
							}
							else if ((app.scr_hensu[1013 + job_no] != 3 && app.scr_hensu[1013 + job_no] != 9))
							{
								no_skill_flg = true;
							}
						}
						else if ((app.scr_hensu[1013 + job_no] != 3 && app.scr_hensu[1013 + job_no] != 9))
						{
							no_skill_flg = true;
						}

						app.k_skl_idx = 0;
						app.skillIdxSta = 0;
						koudou = -1;
						break;

					case 5:
						app.have_item_list_max = 0;

						btl_item_list_set(app, 100, 1, 27);

						app.itemIdx = -1;

						if (app.have_item_list_max != 0)
						{
							// Every path through the body ends in a break, so it runs once; the
							// breaks stop at the first rule that finds an item.
							while (true) {
								tag_chr = hp_down_chr_get(app, 30, -1);
								if (tag_chr != -1)
								{
									app.itemIdx = best_heel_item_get(app, tag_chr, 0);
									if (app.itemIdx != -1)
									{
										target = app.Attack_Target = (short)tag_chr;
										break;
									}
								}
								// stat_abnormal_chr_get in mode 0 sets Attack_Target and itemIdx
								// itself, or clears Attack_Target when nothing is found.
								if (stat_abnormal_chr_get(app, 0) != -1)
								{
									break;
								}

								tag_chr = hp_down_chr_get(app, sakusen_num_chg_get(app, 0, 1, chr_idx), -1);

								if (tag_chr != -1)
								{
									app.itemIdx = best_heel_item_get(app, tag_chr, 0);
									if (app.itemIdx != -1)
									{
										target = app.Attack_Target = (short)tag_chr;
										break;
									}
								}

								tag_chr = hp_down_chr_get(app, 0, -1);
								if (tag_chr != -1)
								{
									app.itemIdx = have_item_list_idx_get(app, 13);
									if (app.itemIdx == -1)
									{
										app.itemIdx = have_item_list_idx_get(app, 14);
									}

									if (app.itemIdx != -1)
									{
										target = app.Attack_Target = (short)tag_chr;
										break;
									}
								}

								// Support items wait for 2 counted turns, or 4 while btl_esc_flg
								// is set.
								int keep_flg = 4;
								if (!app.btl_esc_flg)
								{
									keep_flg = 2;
								}

								if (app.brain_action_time[chr_idx] >= keep_flg)
								{
									app.itemIdx = support_item_tag_set(app);
									if (app.itemIdx != -1)
									{
										target = app.Attack_Target;
										break;
									}
								}

								if (app.itemIdx == -1)
								{
									break;
								}
							}

							// itemIdxKeep is saved only when the item is used immediately.
							if (app.itemIdx != -1)
							{
								semi_auto_dat_set(app, chr_idx, 1, app.have_item_list[app.itemIdx]);
								if (app.scr_hensu[20] < 95 || app.koudou_nyuuryoku_idx != 0)
								{
									app.selUse = app.Attack_Target;
									btl_target_set(app, app.Attack_Target);
									btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);
									if (app.koudou_nyuuryoku_idx != 0)
									{
										if (app.main_koudou_data[0, 1] == 2 || app.main_koudou_data[0, 1] == 3)
										{
											app.bcombo_ply_flg = true;
											app.bcombo_num_idx = 0;
											app.bcombo_num_max = 1;
										}
									}
									app.itemIdxKeep = app.itemIdx;
								}
								break;
							}
						}

						koudou = -1;
						break;
				}

				if (koudou != -1)
				{
					target = app.Attack_Target;
					break;
				}
				// Restores the target chosen at the start, since the helpers above may have
				// overwritten Attack_Target.
				app.Attack_Target = target;

				if (!app.bcombo_ply_flg)
				{
					// A 90 in 100 roll, or no usable skill, gives attack; otherwise both later
					// rolls must pass for defend. If neither holds, koudou stays -1 and the loop
					// rolls again.
					if (srnd(app) % 100 < 90 || no_skill_flg)
					{
						koudou = 0;
						if (app.scr_hensu[20] >= 95 && app.btl_chr_area[chr_idx] >= 3)
						{
							koudou = 7;
						}
					}
					else if (srnd(app) % 100 < 5 && srnd(app) % 100 < 50)
					{
						koudou = 6;
						if (app.scr_hensu[20] >= 95 && app.btl_chr_area[chr_idx] >= 3)
						{
							koudou = 7;
						}
					}

					// When this tactic value is 2, a def_rate roll can replace whatever was
					// picked, including -1, with defend.
					if (sakusen_num_chg_get(app, 6, 4, chr_idx) == 2)
					{
						int def_rate = sakusen_num_chg_get(app, 0, 5, chr_idx);
						if (srnd(app) % 100 < def_rate)
						{
							koudou = 6;
							if (app.scr_hensu[20] >= 95 && app.btl_chr_area[chr_idx] >= 3)
							{
								koudou = 7;
							}
						}
					}
				}
			}
		}

		// Counts turns spent on anything other than attack or defend; the skill and item rules
		// compare this against 6, 2 or 4.
		if (!app.bcombo_ply_flg && koudou != 0 && koudou != 6 && koudou != 7)
		{
			app.brain_action_time[chr_idx]++;
		}

		if (!app.bcombo_ply_flg)
		{
			// Each turn under tactic 0 or 6 that ends off the column 1 action raises the counter
			// that forces that action next time.
			if (app.scr_hensu[1013 + job_no] == 0 || app.scr_hensu[1013 + job_no] == 6)
			{
				if (koudou != app.job_brain_tbl[job_no, 1])
				{
					app.auto_brain_hosei_chk[chr_idx]++;
				}
			}
		}
	}

	/// <summary>
	/// Estimates a skill's power for ranking, using column 8 times the hit count, then adjusting by
	/// the effect code in column 9 or 10. Only the first matching branch of the else-if chain
	/// applies.
	/// </summary>
	private int skl_pw_data_get(GameLib app, int skl_no, int chr_idx, int mode)
	{
		int atk_num = 1;
		int forward_idx = app.scr_hensu[1050 + app.btl_chr_area[chr_idx]];
		int nowhp;
		int maxhp;
		int wrtsp;
		int maxsp;
		int wrtbp;

		if (!app.battle_flg)
		{
			// Outside battle, stats come from scr_hensu through sint_get2; max HP is the sum of
			// three such parts.
			nowhp = sint_get2(app, app.scr_hensu, 394 + forward_idx, 1115 + forward_idx);
			maxhp = sint_get2(app, app.scr_hensu, 402 + forward_idx, 1123 + forward_idx) + sint_get2(app, app.scr_hensu, 546 + forward_idx, 1131 + forward_idx) + sint_get2(app, app.scr_hensu, 722 + forward_idx, 1139 + forward_idx);
			wrtsp = app.scr_hensu[410 + forward_idx];
			maxsp = app.scr_hensu[418 + forward_idx];
			wrtbp = app.scr_hensu[800 + forward_idx];
		}
		else
		{
			nowhp = btl_chr_hpw_get(app, chr_idx);
			maxhp = btl_chr_hpmax_get(app, chr_idx);
			wrtsp = app.btl_chr_sp_write[chr_idx];
			maxsp = app.btl_chr_sp_max[chr_idx];
			wrtbp = app.btl_chr_bp_write[chr_idx];
		}

		if (skill_data_tbl[skl_no][3] == 2 || skill_data_tbl[skl_no][4] == 13 || skill_data_tbl[skl_no][4] == 11 || skill_data_tbl[skl_no][4] == 8 || skill_data_tbl[skl_no][4] == 6 || skill_data_tbl[skl_no][3] == 1)
		{
			atk_num = skl_atk_num_get(app, skl_no, nowhp, wrtsp, mode, chr_idx);
		}

		int pw = 0;
		pw = skill_data_tbl[skl_no][8] * atk_num;

		if (skill_data_tbl[skl_no][9] == 112)
		{
			if (mode == 2)
			{
				pw += skill_data_tbl[skl_no][14];
			}
		}
		else if (skill_data_tbl[skl_no][9] == 143)
		{
			if (mode == 2)
			{
				pw = pw * skill_data_tbl[skl_no][14] / 100;
			}
		}
		else if (skill_data_tbl[skl_no][9] == 40)
		{
			// Uses long so pw * nowhp cannot overflow; pw 200 with HP 300 of 1200 gives 50.
			long t_pw;
			t_pw = pw;
			t_pw = t_pw * nowhp / maxhp;
			pw = (int)t_pw;
		}
		else if (skill_data_tbl[skl_no][9] == 169)
		{
			pw = skill_data_tbl[skl_no][14];
		}
		else if (skill_data_tbl[skl_no][9] == 233)
		{
			// Scales by missing HP; pw 200 with HP 300 of 1200 gives 150.
			long t_pw;
			t_pw = pw;
			t_pw = t_pw * (maxhp - nowhp) / maxhp;
			pw = (int)t_pw;
		}
		else if (skill_data_tbl[skl_no][9] == 168)
		{
			pw = 3 * wrtbp;
		}
		else if (skill_data_tbl[skl_no][9] == 247 && (nowhp % 2) == 0)
		{
			pw *= 2;
		}
		else if (skill_data_tbl[skl_no][9] == 121 || skill_data_tbl[skl_no][10] == 121 || skill_data_tbl[skl_no][9] == 265 || skill_data_tbl[skl_no][10] == 265)
		{
			// Only player characters, indexes below btl_ply_max, get this bonus.
			if (chr_idx < app.btl_ply_max)
			{
				int accm;

				if (app.scr_hensu[1050 + app.btl_chr_area[chr_idx]] < 6)
				{
					accm = app.scr_hensu[738 + forward_idx] + 1;
				}
				else
				{
					accm = app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[chr_idx] - 3]] + 1;
				}

				if (skill_data_tbl[skl_no][9] == 265 || skill_data_tbl[skl_no][10] == 265)
				{
					// Effect 265 averages with the paired slot three areas away; values 3 and 5
					// give (4 + 6) / 2 = 5.
					if (app.btl_chr_area[chr_idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[chr_idx] + 3] != -1)
					{
						if (app.scr_hensu[1050 + app.btl_chr_area[chr_idx] + 3] < 6)
						{
							accm += app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[chr_idx] + 3]] + 1;
							accm /= 2;
						}
						else
						{
							// For a paired slot of 6 or more, half of another table value plus one
							// is added without averaging.
							int min_accm = app.scr_hensu[3629 + app.scr_hensu[248 + (app.scr_hensu[1050 + app.btl_chr_area[chr_idx] + 3] - 6)]];
							accm += (min_accm + 1)/2;
						}
					}
					else if (app.btl_chr_area[chr_idx] >= 3 && app.scr_hensu[1050 + app.btl_chr_area[chr_idx] - 3] != -1)
					{
						accm += app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[chr_idx] - 3]] + 1;
						accm /= 2;
					}
				}

				// With accm 5 and column 13 at 10 this adds 50, capped at column 14 times 100.
				pw += accm * skill_data_tbl[skl_no][13];
				if (pw > skill_data_tbl[skl_no][14] * 100)
				{
					pw = skill_data_tbl[skl_no][14] * 100;
				}
			}
		}

		// Effect 122 at full HP and full SP replaces the whole result with column 14.
		if (skill_data_tbl[skl_no][10] == 122 && nowhp == maxhp && wrtsp == maxsp)
		{
			pw = skill_data_tbl[skl_no][14];
		}

		if (skill_data_tbl[skl_no][10] == 266)
		{
			// A table value of 150 adds 50 percent, so 200 becomes 300, also capped at column 14
			// times 100.
			pw += pw * (app.scr_hensu[39 + skill_data_tbl[skl_no][12]] - 100) / 100;
			if (pw > skill_data_tbl[skl_no][14] * 100)
			{
				pw = skill_data_tbl[skl_no][14] * 100;
			}
		}

		return pw;
	}

	/// <summary>
	/// Sorts bh_item_list by power, highest first; after pass i, slot i holds the strongest of the
	/// rest. Power is recomputed on every comparison.
	/// </summary>
	private void bh_item_list_sort(GameLib app, int chr_idx)
	{
		for (int i = 0; i < app.bh_item_list_max - 1; i++)
		{
			int j, work;
			int pw_max = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[i]], chr_idx, 0);
			for (j = i + 1; j < app.bh_item_list_max; j++)
			{
				int pw = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[j]], chr_idx, 0);
				if (pw_max < pw)
				{
					work = app.bh_item_list[i];
					app.bh_item_list[i] = app.bh_item_list[j];
					app.bh_item_list[j] = (short)work;
					pw_max = pw;
				}
			}
		}
	}

	private void have_skill_list_data_get_sub(GameLib app, int koudou, int mode, int chr_idx)
	{
		// Mode 0 keeps type 11 skills; mode 1 keeps types 0 to 8 and sorts them; any other mode
		// changes nothing.
		if (mode == 0)
		{
			have_skill_list_data_get(app, 11, 11);
		}
		else if (mode == 1)
		{
			have_skill_list_data_get(app, 0, 8);
			bh_item_list_sort(app, chr_idx);
		}
	}

	/// <summary>
	/// Stores indexes into have_item_list, not skill numbers, walking from the end so later entries
	/// come first. Skills still cooling down for the acting character btl_act_que_tbl[0] are left
	/// out.
	/// </summary>
	private void have_skill_list_data_get(GameLib app, int type_min, int type_max)
	{
		app.bh_item_list_max = 0;
		for (int i = app.have_item_list_max - 1; i >= 0; i--)
		{
			if (skill_data_tbl[app.have_item_list[i]][3] >= type_min &&
			        skill_data_tbl[app.have_item_list[i]][3] <= type_max &&
			        app.skill_cool_time[app.btl_act_que_tbl[0], app.have_item_list[i]] == 0)
			{
				int k;
				if (skill_data_tbl[app.have_item_list[i]][3] != 11)
				{
					app.bh_item_list[app.bh_item_list_max++] = (short)i;
				}
				else
				{
					int sup_skill_tbl_len = sup_skill_tbl.Length;
					for (k = 0; k < sup_skill_tbl_len; k++)
					{
						if (sup_skill_tbl[k] == app.have_item_list[i])
						{
							app.bh_item_list[app.bh_item_list_max++] = (short)i;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Column 0 of skill_data_tbl is returned as the skill's point cost.
	/// </summary>
	private int btl_skl_sp_get(GameLib app, int skl_no)
	{
		return skill_data_tbl[skl_no][0];
	}

	/// <summary>
	/// Returns 1 when the action may be used and 0 when it may not. Only actions 1 to 3 are
	/// checked; they use k_skl_idx and skillIdxSta, which the caller must set first.
	/// </summary>
	private int koudou_ply_chk(GameLib app, int koudou, int tag, int chr_idx)
	{
		int ply_ok = 1;
		if (koudou == -1)
		{
			return 0;
		}

		if (koudou == 1 || koudou == 2 || koudou == 3)
		{
			int i, list_len;
			int act_chr = app.btl_act_que_tbl[0];
			int act_job = app.scr_hensu[1050 + app.btl_chr_area[act_chr]];

			if (koudou == 1 || koudou == 2)
			{
				if (skill_use_chk(app, act_job, app.k_skl_idx, app.btl_chr_sp_write[act_chr], 1) != 0)
				{
					ply_ok = 0;
				}
			}
			else
			{
				// Action 3 pays with BP for jobs below 6 and with SP otherwise.
				int point = app.btl_chr_sp_write[act_chr];
				if (koudou == 3 && act_job < 6)
				{
					point = app.btl_chr_bp_write[act_chr];
				}
				if (skill_use_chk(app, act_job, app.k_skl_idx, point, 1) != 0)
				{
					ply_ok = 0;
				}
			}

			if (skill_kouka_tag_chk(app, app.skillIdxSta, tag, chr_idx) != 0)
			{
				ply_ok = 0;
			}

			if (skill_data_tbl[app.skillIdxSta][4] == 14 || skill_data_tbl[app.skillIdxSta][4] == 15)
			{
				ply_ok = 0;
			}

			list_len = jidou_non_use_skill_kouka_list.Length;
			for (i = 0; i < list_len; i++)
			{
				if (skill_data_tbl[app.skillIdxSta][9] == jidou_non_use_skill_kouka_list[i] || skill_data_tbl[app.skillIdxSta][10] == jidou_non_use_skill_kouka_list[i])
				{
					ply_ok = 0;
					break;
				}
			}
		}

		return ply_ok;
	}

	/// <summary>
	/// Counts players standing in the same btl_chr_pos as idx whose HP is at or below percent of
	/// max; 0 HP counts only when percent is 0.
	/// </summary>
	private int hp_down_chr_tate_get(GameLib app, int percent, int idx)
	{
		int cnt = 0;
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_pos[idx] == app.btl_chr_pos[i])
			{
				int hp_line = app.btl_chr_hp_max[i] * percent / 100;
				if (hp_line >= app.btl_chr_hp_write[i])
				{
					if (app.btl_chr_hp_write[i] != 0 || percent == 0)
					{
						cnt++;
					}
				}
			}
		}
		return cnt;
	}

	/// <summary>
	/// With dat 0 it counts qualifying players. With -1 it returns the player with the lowest HP
	/// ratio. With another value it checks player dat-1 alone. Characters with flg3 bit 0x10000 are
	/// skipped.
	/// </summary>
	private int hp_down_chr_get(GameLib app, int percent, int dat)
	{
		int hp_line;
		int low_rate = 100;
		int rate = 0;
		int i;
		int ret = -1;

		if (dat == 0)
		{
			ret = 0;
			for (i = 0; i < app.btl_ply_max; i++)
			{
				// Percent 30 with max 1000 gives 300; HP 250 qualifies with rate 25. low_rate
				// starts at 100 and ties keep the first player.
				hp_line = app.btl_chr_hp_max[i] * percent / 100;
				if (hp_line >= app.btl_chr_hp_write[i])
				{
					if (app.btl_chr_hp_write[i] != 0 || percent == 0)
					{
						if ((app.btl_chr_flg3[i] & 0x10000) == 0)
						{
							ret++;
						}
					}
				}
			}
		}
		else if (dat == -1)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				hp_line = app.btl_chr_hp_max[i] * percent / 100;
				rate = app.btl_chr_hp_write[i] * 100 / app.btl_chr_hp_max[i];
				if (hp_line >= app.btl_chr_hp_write[i] && rate < low_rate)
				{
					if (app.btl_chr_hp_write[i] != 0 || percent == 0)
					{
						if ((app.btl_chr_flg3[i] & 0x10000) == 0)
						{
							ret = i;
							low_rate = rate;
						}
					}
				}
			}
		}
		else
		{
			hp_line = app.btl_chr_hp_max[dat - 1] * percent / 100;
			if (hp_line >= app.btl_chr_hp_write[dat - 1])
			{
				if (app.btl_chr_hp_write[dat - 1] != 0 || percent == 0)
				{
					if ((app.btl_chr_flg3[dat - 1] & 0x10000) == 0)
					{
						ret = dat - 1;
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Same three modes as hp_down_chr_get for SP, but it has no zero-value or flag filter.
	/// </summary>
	private int sp_down_chr_get(GameLib app, int percent, int dat)
	{
		int sp_line;
		int low_rate = 100;
		int rate = 0;
		int i;
		int ret = -1;

		if (dat == 0)
		{
			ret = 0;
			for (i = 0; i < app.btl_ply_max; i++)
			{
				sp_line = app.btl_chr_sp_max[i] * percent / 100;
				if (sp_line >= app.btl_chr_sp_write[i])
				{
					ret++;
				}
			}
		}
		else if (dat == -1)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				sp_line = app.btl_chr_sp_max[i] * percent / 100;
				rate = app.btl_chr_sp_write[i] * 100 / app.btl_chr_sp_max[i];
				if (sp_line >= app.btl_chr_sp_write[i] && rate < low_rate)
				{
					ret = i;
					low_rate = rate;
				}
			}
		}
		else
		{
			sp_line = app.btl_chr_sp_max[dat - 1] * percent / 100;
			if (sp_line >= app.btl_chr_sp_write[dat - 1])
			{
				ret = dat - 1;
			}
		}
		return ret;
	}

	/// <summary>
	/// Finds a player to cure and the have_item_list index that cures them; mode 0 uses items and
	/// mode 1 uses skills. Returns 1 on success and -1 otherwise.
	/// </summary>
	private int stat_abnormal_chr_get(GameLib app, int mode)
	{
		int i, j, k;
		int ret = -1;
		int list_idx = -1;
		int ijyou_len = ijyou_tbl.Length;

		// Cleared on every call, so on failure callers see Attack_Target as -1.
		app.Attack_Target = -1;

		if (mode == 0)
		{
			// Only mode 0 first tries list code 17 on players flagged by btl_flg_chk with
			// 0x42000000.
			list_idx = have_item_list_idx_get(app, 17);
		}

		if (list_idx != -1)
		{
			for (i = 0; i < app.btl_ply_max; i++)
			{
				if (btl_flg_chk(app, i, 0x42000000, 2) != 0)
				{
					app.Attack_Target = (short)i;
					ret = 1;
					app.itemIdx = list_idx;
					break;
				}
			}
		}

		if (app.Attack_Target == -1)
		{
			// Ailments are tried in ijyou_tbl order; the first owned cure with an afflicted player
			// wins, so earlier entries take priority.
			for (j = 0; j < ijyou_len; j++)
			{
				if (mode == 0)
				{
					list_idx = have_item_list_idx_get(app, heel_item_tbl[j]);
				}
				else
				{
					list_idx = have_item_list_idx_get(app, heel_skill_tbl[j]);
				}

				if (list_idx != -1)
				{
					for (i = 0; i < app.btl_ply_max; i++)
					{
						if ((app.btl_chr_stat[i] & ijyou_tbl[j]) != 0)
						{
							app.Attack_Target = (short)i;
							break;
						}
					}
				}

				if (app.Attack_Target != -1)
				{
					ret = 1;
					app.itemIdx = list_idx;
					if (list_idx != -1)
					{
						for (k = j + 1; k < ijyou_len; k++)
						{
							if ((app.btl_chr_stat[app.Attack_Target] & ijyou_tbl[k]) != 0)
							{
								app.itemIdx = list_idx;
								break;
							}
						}
					}
					break;
				}
			}
		}

		return ret;
	}
}
