public partial class gameSystem
{
	public const int KEY_DIR_SC_UP = 0xC;

	public const int KEY_DIR_SC_DN = 0xD;

	public const int KEY_DIR_1 = 0xF;






	public const int KEY_DIR_7 = 0x15;

	public const int KEY_DIR_9 = 0x17;

	public const int KEY_DIR_11 = 0x19;


	public const int KEY_DIR_23 = 0x25;

	public const int KEY_DIR_31 = 0x2D;

	public const long KEY_MANUVA = 25L;

	public const int SYS_KEY_BUTTON_ON = 256;

	public const int SYS_KEY_BUTTON_MOVE_END = 1024;



	/// <summary>
	/// Applies a chain of percentage modifiers to dam, in a fixed order, and returns the result
	/// after passing it through damage_counter_stop. use_idx and target_idx below btl_ply_max
	/// select player-side tables; at or above it, btl_mst_zoku and monster_dat_tbl are read at
	/// index minus btl_ply_max. Each step works on the running value with long integer division,
	/// which truncates toward zero, so order changes the outcome: 1000 raised 50% and then cut 50%
	/// gives 750, not 1000. The method also changes app.dam_req_num near its end, so each call can
	/// affect the next.
	/// </summary>
	private long add_para_hosei_dam_get(gameSystem.GameLib app, int use_idx, int target_idx, long dam, int mode)
	{
		int num = use_idx;
		long num2 = dam;
		// The loop bound is 1, so the body runs exactly once.
		int num5 = 1;
		for (int i = 0; i < num5; i++)
		{
			long num6;
			// Mode 0 reads the str/def bonus arrays and mode 1 reads the mnd/mdef arrays. Any
			// other mode skips both blocks and goes straight to the shared steps.
			if (mode == 0)
			{
				int index = this.btl_main_chr_get(app, use_idx);
				if (app.btl_chr_add_str[index] + app.btl_chr_add_str2[index] != 0L)
				{
					// A positive total counts the first array twice: str 10 and str2 5 on 1000
					// give 1000 + 1000*25/100 = 1250. A negative total is used as it is: -10 gives
					// 900.
					if (app.btl_chr_add_str[index] + app.btl_chr_add_str2[index] > 0L)
					{
						num2 += num2 * (app.btl_chr_add_str[index] * 2L + app.btl_chr_add_str2[index]) / 100L;
					}
					else
					{
						num2 += num2 * (app.btl_chr_add_str[index] + app.btl_chr_add_str2[index]) / 100L;
					}
				}
				index = this.btl_main_chr_get(app, target_idx);
				// The target's def total is skipped when skill column 9 is 0xAE, unless that total
				// is negative, so penalties still apply. For example, def 20 turns 1000 into 800,
				// and def -10 turns 1000 into 1100.
				if (this.skill_data_tbl[app.skillIdxSta][9] != 0xAE || app.btl_chr_add_def[index] + app.btl_chr_add_def2[index] < 0L)
				{
					if (app.btl_chr_add_def[index] + app.btl_chr_add_def2[index] != 0L)
					{
						num2 -= num2 * (app.btl_chr_add_def[index] + app.btl_chr_add_def2[index]) / 100L;
					}
				}
				// Runs only for btl_com_dat 9 with a player-side user.
				if (app.btl_com_dat == 9 && use_idx < (int)app.btl_ply_max)
				{
					num6 = this.soubi_kouka_chk_sub(app, use_idx, 165, 1);
					// Effect 165 needs both main_koudou_data rows to hold 2 in column 1, and both
					// column-3 entries must map to btl_com_dat 9.
					if (num6 != 0L && app.main_koudou_data[0, 1] == 2 && app.main_koudou_data[1, 1] == 2L && this.btl_com_dat_get(app, (int)app.main_koudou_data[0, 3]) == 9 && this.btl_com_dat_get(app, (int)app.main_koudou_data[1, 3]) == 9)
					{
						num2 += num2 * num6 / 100L;
					}
					// The HP threshold uses integer division, so hpmax 99 gives 19. When effect
					// 173 is present, the damage is doubled, whatever the effect's value.
					if ((long)this.btl_chr_hp_get(app, use_idx) <= (long)this.btl_chr_hpmax_get(app, use_idx) / 5L)
					{
						num6 = this.soubi_kouka_chk(app, use_idx, 173);
						if (num6 != 0L)
						{
							num2 += num2;
						}
					}
					// The skill's columns 4 and 3 choose whether effect 206 or effect 207 is the
					// bonus that gets checked.
					if (this.skill_data_tbl[app.skillIdxSta][4] == 13 || this.skill_data_tbl[app.skillIdxSta][3] == 2 || this.skill_data_tbl[app.skillIdxSta][3] == 1)
					{
						num6 = this.soubi_kouka_chk(app, use_idx, 206);
						if (num6 != 0L)
						{
							num2 += num2 * num6 / 100L;
						}
					}
					else
					{
						num6 = this.soubi_kouka_chk(app, use_idx, 207);
						if (num6 != 0L)
						{
							num2 += num2 * num6 / 100L;
						}
					}
				}
				// Effect 75 reduces damage when the user has it and again when the target has it,
				// and the second cut applies to the already-reduced value.
				num6 = this.soubi_kouka_chk(app, use_idx, 75);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 75, 1);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 113, 1);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk(app, use_idx, 66);
				if (num6 != 0L)
				{
					num2 += num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 66, 1);
				if (num6 != 0L)
				{
					num2 += num2 * num6 / 100L;
				}
				// Truncating division: 10 becomes 3.
				if ((app.btl_chr_flg3[target_idx] & 64L) != 0L)
				{
					num2 /= 3L;
				}
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 146, 1);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
				// A player-side user gets the otachidai_kouka_chk(18) percentage, plus 20% when
				// the tag energy check returns 1.
				if (use_idx < (int)app.btl_ply_max)
				{
					num2 += num2 * this.otachidai_kouka_chk(app, 18) / 100L;
					if (this.btl_tag_energy_chk(app, use_idx, 0) == 1)
					{
						num2 += num2 / 5L;
					}
				}
				// This mirrors the user-side block as a reduction for a player-side target: code
				// 17 and tag energy 3.
				if (target_idx < (int)app.btl_ply_max)
				{
					num2 -= num2 * this.otachidai_kouka_chk(app, 17) / 100L;
					if (this.btl_tag_energy_chk(app, target_idx, 0) == 3)
					{
						num2 -= num2 / 5L;
					}
				}
			}
			else if (mode == 1)
			{
				int index = this.btl_main_chr_get(app, use_idx);
				if (app.btl_chr_add_mnd[index] + app.btl_chr_add_mnd2[index] != 0L)
				{
					if (app.btl_chr_add_mnd[index] + app.btl_chr_add_mnd2[index] > 0L)
					{
						num2 += num2 * (app.btl_chr_add_mnd[index] * 2L + app.btl_chr_add_mnd2[index]) / 100L;
					}
					else
					{
						num2 += num2 * (app.btl_chr_add_mnd[index] + app.btl_chr_add_mnd2[index]) / 100L;
					}
				}
				index = this.btl_main_chr_get(app, target_idx);
				// Unlike the mode-0 strength rule, a negative mdef total here counts mdef twice:
				// mdef -10 on 1000 gives 1000 - 1000*(-20)/100 = 1200. A positive total is not
				// doubled.
				if (app.btl_chr_add_mdef[index] + app.btl_chr_add_mdef2[index] != 0L)
				{
					if (this.skill_data_tbl[app.skillIdxSta][9] != 0xDC || app.btl_chr_add_mdef[index] + app.btl_chr_add_mdef2[index] < 0L)
					{
						if (app.btl_chr_add_mdef[index] + app.btl_chr_add_mdef2[index] < 0L)
						{
							num2 -= num2 * (app.btl_chr_add_mdef[index] * 2L + app.btl_chr_add_mdef2[index]) / 100L;
						}
						else
						{
							num2 -= num2 * (app.btl_chr_add_mdef[index] + app.btl_chr_add_mdef2[index]) / 100L;
						}
					}
				}
				// btl_com_dat 3 skips the whole block, including effect 23. Only btl_com_dat 2
				// reaches the per-type bonuses.
				if (app.btl_com_dat != 3)
				{
					if (app.btl_com_dat == 2)
					{
						// Skill column 2 values 1, 2 and 4 select effects 152, 153 and 205. Any
						// other value gets none of them.
						if (this.skill_data_tbl[app.skillIdxSta][2] == 1)
						{
							num6 = this.soubi_kouka_chk(app, use_idx, 152);
							if (num6 != 0L)
							{
								num2 += num2 * num6 / 100L;
							}
						}
						else if (this.skill_data_tbl[app.skillIdxSta][2] == 2)
						{
							num6 = this.soubi_kouka_chk(app, use_idx, 153);
							if (num6 != 0L)
							{
								num2 += num2 * num6 / 100L;
							}
						}
						else if (this.skill_data_tbl[app.skillIdxSta][2] == 4)
						{
							num6 = this.soubi_kouka_chk(app, use_idx, 205);
							if (num6 != 0L)
							{
								num2 += num2 * num6 / 100L;
							}
						}
						// For skill indices 45 to 68, effect 160 is applied even when it is zero,
						// which adds nothing. Tag energy 18 adds 50 more points.
						if (app.skillIdxSta >= 45 && app.skillIdxSta < 69)
						{
							num6 = this.soubi_kouka_chk_sub(app, use_idx, 160, 1);
							if (this.btl_tag_energy_chk(app, use_idx, 0) == 18)
							{
								num6 += 50L;
							}
							num2 += num2 * num6 / 100L;
						}
						else
						{
							num6 = this.soubi_kouka_chk_sub(app, use_idx, 164, 1);
							// Effect 164 applies only when both action rows hold 2 in column 1 and
							// both actions' skills share column 2.
							if (num6 != 0L && app.main_koudou_data[0, 1] == 2 && app.main_koudou_data[1, 1] == 2L && this.skill_data_tbl[(int)app.main_koudou_data[0, 3]][2] == this.skill_data_tbl[(int)app.main_koudou_data[1, 3]][2])
							{
								num2 += num2 * num6 / 100L;
							}
						}
						if (use_idx < (int)app.btl_ply_max)
						{
							num2 += num2 * this.otachidai_kouka_chk(app, 25) / 100L;
							if (this.btl_tag_energy_chk(app, use_idx, 0) == 4)
							{
								num2 += num2 / 5L;
							}
						}
						if (target_idx < (int)app.btl_ply_max && this.btl_tag_energy_chk(app, target_idx, 0) == 7)
						{
							num2 -= num2 / 5L;
						}
					}
					num6 = this.soubi_kouka_chk(app, use_idx, 23);
					if (num6 != 0L)
					{
						num2 += num2 * num6 / 100L;
					}
				}
				num6 = this.soubi_kouka_chk(app, use_idx, 145);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 145, 1);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 192, 1);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
			}
			// A monster target gains bonuses keyed to its btl_mst_zoku value: 1 uses effect 16, 2
			// uses 17, 3 uses 172, any non-zero value uses 173, and 0 uses 15. Several of these
			// can stack.
			if (target_idx >= (int)app.btl_ply_max)
			{
				num6 = this.soubi_kouka_chk(app, use_idx, 16);
				if (num6 != 0L && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1)
				{
					num2 += num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk(app, use_idx, 17);
				if (num6 != 0L && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)
				{
					num2 += num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk(app, use_idx, 172);
				if (num6 != 0L && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3)
				{
					num2 += num2 * num6 / 100L;
				}
				num6 = this.soubi_kouka_chk(app, use_idx, 173);
				if (num6 != 0L && app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0)
				{
					num2 += num2 * num6 / 100L;
				}
				if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 0)
				{
					num6 = this.soubi_kouka_chk(app, use_idx, 15);
					if (num6 != 0L)
					{
						num2 += num2 * num6 / 100L;
					}
					// This adds a further 25% for skill column 10 value 270, against btl_mst_zoku
					// 0 only.
					if (this.skill_data_tbl[app.skillIdxSta][10] == 270)
					{
						num2 += num2 / 4L;
					}
				}
				// This tests bit 1024 of column 21 in the monster's row.
				if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][21] & 1024L) != 0L)
				{
					num6 = this.soubi_kouka_chk(app, use_idx, 136);
					if (num6 != 0L)
					{
						num2 += num2 * num6 / 100L;
					}
				}
				// int.MinValue widens to a long with bit 31 and every higher bit set, so any of
				// those bits in the flag word passes the test.
				if ((app.btl_chr_flg2[target_idx] & int.MinValue) != 0L)
				{
					num6 = this.soubi_kouka_chk(app, use_idx, 184);
					if (num6 != 0L)
					{
						num2 += num2 * num6 / 100L;
					}
				}
			}
			else
			{
				// This is the player-target branch. When the script flag and the variable
				// combination both match, the damage is doubled before anything else in the
				// branch.
				if (app.scr_flg[142] != 0L && app.scr_hensu[18] * 3 + app.scr_hensu[19] == 2)
				{
					num2 *= 2L;
				}
				int num8;
				if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
				{
					// num7 is the skill attribute used to choose the weapon parameter column (17,
					// 18 or 19) and the otachidai_kouka_chk code.
					int num7 = this.btl_emy_skill_zoku_get(app, use_idx, app.skillIdxSta);
					if (app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx]] < 6 && (app.btl_com_dat == 9 || app.btl_com_dat == 2))
					{
						if (num7 == 1)
						{
							// The slot at scr_hensu[1050 + area] indexes scr_hensu[1694 + slot]
							// for a weapon parameter. The slot three places further on is added
							// when it is neither -1 nor 6 or more; -1 from get_wep_param_chk means
							// no value. For example, 30 and 80 add up to 110, which is capped to
							// 100 and turns the damage into 0.
							num8 = this.get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx]]], 17);
							if (app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3] != -1L && app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3] < 6L)
							{
								int num9 = this.get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3]], 17);
								if (num9 != -1)
								{
									if (num8 == -1)
									{
										num8 = num9;
									}
									else
									{
										num8 += num9;
									}
								}
								// The 100 cap sits only inside the second-slot block, so a single
								// slot's value is used uncapped.
								if (num8 > 100)
								{
									num8 = 100;
								}
							}
							// Attribute 1 applies its value only when it is positive, while
							// attributes 2 and 4 apply any value other than -1.
							if (num8 > 0)
							{
								num2 -= num2 * (long)num8 / 100L;
							}
						}
						else if (num7 == 2)
						{
							num8 = this.get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx]]], 18);
							if (app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3] != -1L && app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3] < 6L)
							{
								int num9 = this.get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3]], 18);
								if (num9 != -1)
								{
									if (num8 == -1)
									{
										num8 = num9;
									}
									else
									{
										num8 += num9;
									}
								}
								if (num8 > 100)
								{
									num8 = 100;
								}
							}
							if (num8 != -1)
							{
								num2 -= num2 * (long)num8 / 100L;
							}
						}
						else if (num7 == 4)
						{
							num8 = this.get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx]]], 19);
							if (app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3] != -1L && app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3] < 6L)
							{
								int num9 = this.get_wep_param_chk(app, (int)app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[target_idx] + 3]], 19);
								if (num9 != -1)
								{
									if (num8 == -1)
									{
										num8 = num9;
									}
									else
									{
										num8 += num9;
									}
								}
								if (num8 > 100)
								{
									num8 = 100;
								}
							}
							if (num8 != -1)
							{
								num2 -= num2 * (long)num8 / 100L;
							}
						}
					}
					if (num7 == 1)
					{
						num8 = this.otachidai_kouka_chk(app, 11);
						if (num8 != 0)
						{
							num2 -= num2 * (long)num8 / 100L;
						}
					}
					else if (num7 == 2)
					{
						num8 = this.otachidai_kouka_chk(app, 9);
						if (num8 != 0)
						{
							num2 -= num2 * (long)num8 / 100L;
						}
					}
					else if (num7 == 4)
					{
						num8 = this.otachidai_kouka_chk(app, 15);
						if (num8 != 0)
						{
							num2 -= num2 * (long)num8 / 100L;
						}
					}
				}
				// Every player target gets the otachidai_kouka_chk(3) reduction.
				num8 = this.otachidai_kouka_chk(app, 3);
				if (num8 != 0)
				{
					num2 -= num2 * (long)num8 / 100L;
				}
			}
			// For a monster user, the target's effect 190 or effect 191 reduces damage, chosen by
			// the user's btl_mst_zoku (3 or 0).
			if (use_idx >= (int)app.btl_ply_max)
			{
				if (app.btl_mst_zoku[use_idx - app.btl_ply_max] == 3)
				{
					num6 = this.soubi_kouka_chk_sub(app, target_idx, 190, 1);
					if (num6 != 0L)
					{
						num2 -= num2 * num6 / 100L;
					}
				}
				else if (app.btl_mst_zoku[use_idx - app.btl_ply_max] == 0)
				{
					num6 = this.soubi_kouka_chk_sub(app, target_idx, 191, 1);
					if (num6 != 0L)
					{
						num2 -= num2 * num6 / 100L;
					}
				}
			}
			else
			{
				// The skill's column 10 selects one pairing rule that compares the two
				// main_koudou_data rows. Rule 290 checks the partner's skill type (column 2)
				// against this skill's column 13, whichever row belongs to use_idx.
				if (this.skill_data_tbl[app.skillIdxSta][10] == 252)
				{
					if (app.main_koudou_data[0, 1] == app.main_koudou_data[1, 1] && app.main_koudou_data[0, 3] == app.main_koudou_data[1, 3])
					{
						num2 += num2 / 4L;
					}
				}
				else if (this.skill_data_tbl[app.skillIdxSta][10] == 215)
				{
					if ((long)this.skill_data_tbl[app.skillIdxSta][12] == app.main_koudou_data[0, 1] || (long)this.skill_data_tbl[app.skillIdxSta][12] == app.main_koudou_data[1, 1])
					{
						num2 += num2 / 4L;
					}
				}
				else if (this.skill_data_tbl[app.skillIdxSta][10] == 275)
				{
					if (app.main_koudou_data[0, 1] == app.main_koudou_data[1, 1] && this.skill_data_tbl[(int)app.main_koudou_data[0, 3]][2] == this.skill_data_tbl[(int)app.main_koudou_data[1, 3]][2])
					{
						num2 += num2 / 5L;
					}
				}
				else if (this.skill_data_tbl[app.skillIdxSta][10] == 290 && app.main_koudou_data[0, 1] == app.main_koudou_data[1, 1] && ((app.main_koudou_data[0, 0] == (long)use_idx && (long)this.skill_data_tbl[(int)app.main_koudou_data[1, 3]][2] == (long)this.skill_data_tbl[app.skillIdxSta][13]) || (app.main_koudou_data[1, 0] == (long)use_idx && (long)this.skill_data_tbl[(int)app.main_koudou_data[0, 3]][2] == (long)this.skill_data_tbl[app.skillIdxSta][13])))
				{
					num2 += num2 / 5L;
				}
				// For skills 45 to 68, with the user in areas 0 to 2 and the slot three places on
				// filled, that slot's character is found with btl_tidx_get. The damage rises 25%
				// when its effect 140 value minus 1 matches either slot in the user's column (area
				// % 3 and area % 3 + 3).
				if (app.skillIdxSta >= 45 && app.skillIdxSta < 69 && app.btl_chr_area[use_idx] < 3 && app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] + 3] != -1L)
				{
					int index = this.btl_tidx_get(app, (int)app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] + 3]);
					num6 = this.soubi_kouka_chk(app, index, 140);
					if (num6 != 0L && (app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3] == num6 - 1L || app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3 + 3] == num6 - 1L))
					{
						num2 += num2 / 4L;
					}
				}
				if (app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx]] >= 6)
				{
					// scale_pow is in tenths: a value of 5 adds 50%.
					num2 += num2 * app.scale_pow / 10L;
				}
				if (app.skillIdxSta >= 113 && app.skillIdxSta < 155)
				{
					num6 = this.soubi_kouka_chk_sub(app, use_idx, 138, 1);
					if (num6 != 0L)
					{
						num2 += num2 * num6 / 100L;
					}
					num6 = this.soubi_kouka_chk_sub(app, use_idx, 161, 1);
					// Effect 161 is added without a zero check, and zero adds nothing.
					num2 += num2 * num6 / 100L;
				}
				// This block runs when either slot in the user's column is 6 or more. A slot of 6
				// or more minus 6 indexes scr_hensu from 248 to reach the value passed to
				// otomon_para_get.
				if (app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3] >= 6 || app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3 + 3] >= 6)
				{
					num6 = this.soubi_kouka_chk_sub(app, use_idx, 156, 1);
					if (num6 != 0L)
					{
						num2 += num2 * num6 / 100L;
					}
					if (app.btl_com_dat == 2)
					{
						int num10 = this.otomon_para_get(app, (int)app.scr_hensu[248 + ((int)app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3] - 6)], 0, 0);
						if (num10 != -1)
						{
							// A returned n becomes the bit mask 1 << n, compared against skill
							// column 2. A return of -1 becomes 0 and never matches a non-zero
							// column.
							num10 = 1 << num10;
						}
						else
						{
							num10 = 0;
						}
						int num11 = this.otomon_para_get(app, (int)app.scr_hensu[248 + ((int)app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3 + 3] - 6)], 0, 0);
						if (num11 != -1)
						{
							num11 = 1 << num11;
						}
						else
						{
							num11 = 0;
						}
						if ((app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3] >= 6 && (long)num10 == (long)this.skill_data_tbl[app.skillIdxSta][2]) || (app.scr_hensu[1050 + (int)app.btl_chr_area[use_idx] % 3 + 3] >= 6 && (long)num11 == (long)this.skill_data_tbl[app.skillIdxSta][2]))
						{
							num6 = this.soubi_kouka_chk_sub(app, use_idx, 157, 1);
							if (num6 != 0L)
							{
								num2 += num2 * num6 / 100L;
							}
						}
					}
				}
				// Skill column 9 value 254 doubles the damage for users in area 3 or higher.
				if (this.skill_data_tbl[app.skillIdxSta][9] == 254 && app.btl_chr_area[use_idx] >= 3)
				{
					num2 += num2;
				}
				if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
				{
					// Skill column 2 values 1, 2 and 4 select otachidai_kouka_chk codes 12, 10 and
					// 16.
					if (this.skill_data_tbl[app.skillIdxSta][2] == 1)
					{
						int num8 = this.otachidai_kouka_chk(app, 12);
						if (num8 != 0)
						{
							num2 += num2 * (long)num8 / 100L;
						}
					}
					else if (this.skill_data_tbl[app.skillIdxSta][2] == 2)
					{
						int num8 = this.otachidai_kouka_chk(app, 10);
						if (num8 != 0)
						{
							num2 += num2 * (long)num8 / 100L;
						}
					}
					else if (this.skill_data_tbl[app.skillIdxSta][2] == 4)
					{
						int num8 = this.otachidai_kouka_chk(app, 16);
						if (num8 != 0)
						{
							num2 += num2 * (long)num8 / 100L;
						}
					}
				}
			}
			// Skill column 9 value 190 rescales the damage by agility over 200. For example, agl
			// 100, agl2 20 and an add percentage of 10 give 130, so 1000 becomes 650.
			if (this.skill_data_tbl[app.skillIdxSta][9] == 190)
			{
				num = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] + app.btl_chr_agl[use_idx] * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx]) / 100;
				num2 = num2 * (long)num / 200L;
			}
			if ((app.btl_chr_flg2[target_idx] & 4L) != 0L)
			{
				// Skill 124 in column 9 or 10 adds 60% against a target with flag bit 4. The
				// column-13 percentage for value 179 applies only when that bit is clear.
				if (this.skill_data_tbl[app.skillIdxSta][9] == 124 || this.skill_data_tbl[app.skillIdxSta][10] == 124)
				{
					num2 += num2 * 6L / 10L;
				}
			}
			else if (this.skill_data_tbl[app.skillIdxSta][10] == 179)
			{
				num2 = num2 * (long)this.skill_data_tbl[app.skillIdxSta][13] / 100L;
			}
			if ((app.btl_chr_flg2[use_idx] & 2048L) != 0L)
			{
				num2 += num2 * 30L / 100L;
			}
			if ((app.btl_chr_flg2[use_idx] & 256L) != 0L)
			{
				// Adding four times the value multiplies the damage by 5.
				num2 += num2 * 4L;
			}
			if (this.btl_stat_chk(app, use_idx, 4096) != 0)
			{
				num2 += num2 / 2L;
				num6 = this.soubi_kouka_chk(app, use_idx, 182);
				if (num6 != 0L)
				{
					num2 += num2 * num6 / 100L;
				}
			}
			// The target's effect 182 cuts the value that has already been raised 50%: 1000
			// becomes 1500, and a value of 20 then brings it to 1200.
			if ((app.btl_chr_stat[target_idx] & 4096) != 0)
			{
				num2 += num2 / 2L;
				num6 = this.soubi_kouka_chk_sub(app, target_idx, 182, 1);
				if (num6 != 0L)
				{
					num2 -= num2 * num6 / 100L;
				}
			}
			if ((app.btl_chr_flg2[target_idx] & 256L) != 0L)
			{
				num2 += num2 * 4L;
			}
			if (this.btl_tag_energy_chk(app, target_idx, 0) == 25)
			{
				num2 -= num2 / 5L;
			}
			if ((app.btl_chr_flg2[target_idx] & 4194304L) != 0L)
			{
				num6 = this.soubi_kouka_chk(app, use_idx, 37);
				if (num6 != 0L)
				{
					num2 += num2 * num6 / 100L;
				}
			}
			num6 = this.soubi_kouka_chk(app, use_idx, 210);
			if (num6 != 0L)
			{
				num2 += num2 * num6 / 100L;
			}
			num6 = this.soubi_kouka_chk(app, use_idx, 216);
			if (num6 != 0L)
			{
				// The percentage scales with the count from otachidai_cnt_get: 10 with a count of
				// 3 adds 30%.
				num2 += num2 * num6 * (long)this.otachidai_cnt_get(app) / 100L;
			}
			if ((app.btl_chr_stat[use_idx] & 65536) != 0)
			{
				num2 += num2 * 30L / 100L;
			}
			else if ((app.btl_chr_stat[use_idx] & 256) != 0)
			{
				// Subtracting a right shift by 2 removes a quarter, and this applies only when bit
				// 65536 is clear.
				num2 -= num2 >> 2;
			}
			if ((app.btl_chr_stat[target_idx] & 65536) != 0)
			{
				num2 += num2 * 30L / 100L;
			}
			// The damage is doubled only when user and target are on opposite sides and the
			// target's btl_chr_vector is non-zero.
			if ((target_idx < (int)app.btl_ply_max && use_idx >= (int)app.btl_ply_max) || (target_idx >= (int)app.btl_ply_max && use_idx < (int)app.btl_ply_max))
			{
				if (app.btl_chr_vector[target_idx] != 0)
				{
					num2 <<= 1;
				}
			}
			if (app.nakama_kougeki_flg)
			{
				num2 >>= 1;
			}
			// The combo count is capped at 200 and used in steps of 5 over 25. For example, a
			// combo of 37 gives 7, so 1000 gains 280; the cap gives at most 40/25, which adds
			// 160%.
			if (app.skl_combo_num > 0L)
			{
				int num12 = (int)app.skl_combo_num;
				if (num12 >= 200)
				{
					num12 = 200;
				}
				num2 += num2 * (long)(num12 / 5) / 25L;
			}
			if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
			{
				if (this.skill_data_tbl[app.skillIdxSta][10] == 160 && !app.btl_esc_flg)
				{
					num2 >>= 1;
				}
			}
			if (this.skill_data_tbl[app.skillIdxSta][9] == 189 || this.skill_data_tbl[app.skillIdxSta][10] == 189)
			{
				if (app.btl_chr_pos[target_idx] != 0)
				{
					num2 >>= 1;
				}
			}
			// The skill's column 14 is compared with the area slot of the first character in the
			// action queue, which must be player-side. A column value of 6 matches any slot of 6
			// or more.
			if (this.skill_data_tbl[app.skillIdxSta][10] == 284 && app.btl_act_que_tbl[0] < (short)app.btl_ply_max)
			{
				if (app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] == (long)this.skill_data_tbl[app.skillIdxSta][14] || (this.skill_data_tbl[app.skillIdxSta][14] == 6 && app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] >= 6L))
				{
					num2 += num2 >> 1;
				}
			}
			if ((app.btl_chr_flg[use_idx] & 8388608L) != 0L)
			{
				num2 += num2;
			}
			// The same btl_flg_chk bit halves the damage on the user and doubles it on the target.
			if (this.btl_flg_chk(app, use_idx, 33554432, 2) != 0L)
			{
				num2 /= 2L;
			}
			if (this.btl_flg_chk(app, target_idx, 33554432, 2) != 0L)
			{
				num2 *= 2L;
			}
			if (app.sensei_flg)
			{
				num6 = this.soubi_kouka_chk(app, use_idx, 20);
				if (num6 != 0L)
				{
					num2 += num2 * num6 / 100L;
				}
			}
			if (app.btl_up_damage[use_idx] != 0L)
			{
				num2 += num2 * app.btl_up_damage[use_idx] / 100L;
			}
			// With effect 80, the combo count, capped at 400, is read directly as a percentage: a
			// combo of 150 adds 150%.
			if (this.soubi_kouka_chk(app, use_idx, 80) != 0L)
			{
				num = (int)app.skl_combo_num;
				if (num > 400)
				{
					num = 400;
				}
				num2 += num2 * (long)num / 100L;
			}
			num6 = this.soubi_kouka_chk(app, use_idx, 21);
			if (num6 != 0L)
			{
				num2 += num2 * num6 / 100L;
			}
			num6 = this.soubi_kouka_chk_sub(app, target_idx, 115, 1);
			if (num6 != 0L)
			{
				num2 -= num2 * num6 / 100L;
			}
			num6 = this.soubi_kouka_chk_sub(app, target_idx, 162, 1);
			// Effect 162 gives a flat 25% cut once its value is 2 or more, whatever the exact
			// value is.
			if (num6 >= 2L)
			{
				num2 -= num2 / 4L;
			}
			if (app.btl_com_dat == 9)
			{
				num6 = this.soubi_kouka_chk(app, use_idx, 28);
				if (num6 != 0L)
				{
					num2 += num2 * num6 / 100L;
				}
			}
			// A player-side user in area 3 or higher has the damage halved at this point.
			if (use_idx < (int)app.btl_ply_max && app.btl_chr_area[use_idx] >= 3)
			{
				num2 /= 2L;
			}
			// ouen_flg2 doubles the damage, otherwise it rises 50%, and ouen_flg3 then adds
			// another 50%. With both set, 1000 becomes 2000 and then 3000.
			if (app.ouen_flg)
			{
				if (app.ouen_flg2)
				{
					num2 += num2;
				}
				else
				{
					num2 += num2 / 2L;
				}
				if (app.ouen_flg3)
				{
					num2 += num2 / 2L;
				}
			}
		}
		// Subtracting half rounds the kept part up: 7 becomes 4.
		if (app.scr_hensu[20] < 95L && target_idx < (int)app.btl_ply_max)
		{
			num2 -= num2 / 2L;
		}
		if (this.skill_data_tbl[app.skillIdxSta][9] == 187 || this.skill_data_tbl[app.skillIdxSta][10] == 187)
		{
			if (this.skill_data_tbl[app.skillIdxSta][4] == 13 || this.skill_data_tbl[app.skillIdxSta][4] == 15 || this.skill_data_tbl[app.skillIdxSta][4] == 11 || this.skill_data_tbl[app.skillIdxSta][4] == 6 || this.skill_data_tbl[app.skillIdxSta][4] == 8 || this.skill_data_tbl[app.skillIdxSta][3] == 2 || this.skill_data_tbl[app.skillIdxSta][3] == 1)
			{
				// Column 10 value 226 adds half the damage for each request beyond the first: 1000
				// with dam_req_num 3 becomes 2000. The other skills lose 5% per request instead, 2
				// requests costing 10%, and then count this hit.
				if (this.skill_data_tbl[app.skillIdxSta][10] == 226)
				{
					num2 += (num2 >> 1) * (long)(app.dam_req_num - 1);
				}
				else
				{
					num2 -= num2 * (long)(app.dam_req_num * 5) / 100L;
					// For column 10 value 197, or for types 1 and 2 with a non-zero column 4, the
					// counter advances only when dam_req_idx equals target_idx. Every other skill
					// advances it on each call.
					if (this.skill_data_tbl[app.skillIdxSta][10] == 197 || ((this.skill_data_tbl[app.skillIdxSta][3] == 2 || this.skill_data_tbl[app.skillIdxSta][3] == 1) && this.skill_data_tbl[app.skillIdxSta][4] != 0))
					{
						if (app.dam_req_idx == target_idx)
						{
							app.dam_req_num++;
						}
					}
					else
					{
						app.dam_req_num++;
					}
				}
			}
		}
		// Mode 0 is passed for the final adjustment, and its result is what the method returns.
		dam = this.damage_counter_stop(app, num2, 0);
		return dam;
	}

	/// <summary>
	/// Counts how many of six paired scr_hensu entries have a positive value at 3536 + i and 2 at
	/// 3530 + i, so the result is from 0 to 6. Effect 216 multiplies by this count.
	/// </summary>
	private int otachidai_cnt_get(gameSystem.GameLib app)
	{
		int num = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[3536 + i] > 0L && app.scr_hensu[3530 + i] == 2L)
			{
				num++;
			}
		}
		return num;
	}
}
