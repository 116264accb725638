public partial class gameSystem {
	/// <summary>
	/// Decides what follows a hit on character idx. When idx survives, no counter is running and a
	/// counter source is present, it sets up a counter against the acting character and returns at
	/// once. Otherwise, when idx is down or carries flag 131072, it may start a follow-up attack on
	/// a new target after a percent roll.
	/// </summary>
	void btl_tuigeki_chk(GameLib app, int idx) {
		int i, datk;
		int al = 0;
		if (app.btl_chr_hp[idx] > 0 && (app.other_flg & KEY_DIR_2) == 0) {
			// Any one of the four sources allows a counter: character flag 2048, equipment effect
			// 77, status bit 65536 or character flag 1048576.
			if ((app.btl_chr_flg[idx] & 2048) != 0 || soubi_kouka_chk_sub(app, idx, 77, 1) != 0 || (app.btl_chr_stat[idx] & 65536) != 0 || (app.btl_chr_flg[idx] & 1048576) != 0) {
				// Bit 8 of other_flg marks a counter in progress. It is set below and cleared in
				// the follow-up branch, so a counter cannot itself be countered while the bit
				// stays set.
				if ((app.other_flg & 8) == 0 && btl_vector_flg_chk(app, idx) == 0 && btl_stat_chk(app, idx, 9472) == 0) {
					app.skl_combo_draw_num_sub = app.skl_combo_draw_num = (short)(app.skl_combo_num = 0);
					app.btl_total_dam2 = 0;
					app.btl_pha = 4;
					app.other_flg |= 8;
					// keep_Target saves the counter's target. The follow-up branch reads it back
					// into idx and then resets it to -1.
					app.keep_Target = app.Attack_Target;
					app.btl_act_chr_idx = app.Attack_Target;
					app.btl_com_dat = 1;
					app.moji_time = KEY_DIR_SC_UP;
					// Equipment widens the counter: range 1 hits every enemy slot, range 0 hits
					// enemies sharing (area-6)%3 with the current actor, and range 2 hits enemies
					// in the actor's position. Otherwise only the actor is hit.
					if (atk_hani_chg_soubi_chk(app, idx, 1) != 0) {
						i = app.btl_ply_max;
						for (; i < app.btl_chr_max; i++) {
							app.nor_atk_hit_flg[i] = false;
							if (zen_tag_chk(app, i) != 0) {
								atk_hit_chk(app, idx, i, 1);
								app.nor_atk_hit_flg[i] = app.attack_hit_flg;
							}
						}
					} else if (atk_hani_chg_soubi_chk(app, idx, 0) != 0) {
						i = app.btl_ply_max;
						for (; i < app.btl_chr_max; i++) {
							app.nor_atk_hit_flg[i] = false;
							// Only enemies whose (area-6)%3 equals that of the acting character in
							// btl_act_que_tbl[0] are tested.
							if ((app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 6) % 3 == (app.btl_chr_area[i] - 6) % 3 && zen_tag_chk(app, i) != 0) {
								atk_hit_chk(app, idx, i, 1);
								app.nor_atk_hit_flg[i] = app.attack_hit_flg;
							}
						}
					} else if (atk_hani_chg_soubi_chk(app, idx, 2) != 0) {
						i = app.btl_ply_max;
						for (; i < app.btl_chr_max; i++) {
							app.nor_atk_hit_flg[i] = false;
							if (app.btl_chr_pos[i] == app.btl_chr_pos[(int)app.btl_act_que_tbl[0]] && zen_tag_chk(app, i) != 0) {
								atk_hit_chk(app, idx, i, 1);
								app.nor_atk_hit_flg[i] = app.attack_hit_flg;
							}
						}
					} else {
						// The default case tests only the acting character, so only that slot of
						// nor_atk_hit_flg is written.
						atk_hit_chk(app, idx, app.btl_act_que_tbl[0], 1);
						app.nor_atk_hit_flg[(int)app.btl_act_que_tbl[0]] = app.attack_hit_flg;
					}
					// Auto battle keeps the same start time but shortens btlaniTime to 8.
					app.btlaniTime = app.startbtlaniTime = KEY_DIR_2;
					app.atk_btl_wait = 0;
					if (app.btl_auto_flg) {
						app.startbtlaniTime = KEY_DIR_2;
						app.btlaniTime = 8;
						app.atk_btl_wait = 0;
					}
					// Slots below btl_ply_max are players and the rest are enemies. The two sides
					// set different effects, timers and name sources.
					if (idx < app.btl_ply_max) {
						app.btl_chr_flg[idx] |= 2;
						app.btl_effect = KEY_DIR_SC_DN;
						// When a range change applies, one hit effect is spawned for each enemy
						// marked in nor_atk_hit_flg. battle_efe_idx keeps only the last one
						// spawned.
						if (atk_hani_chg_soubi_chk(app, idx, -1) != 0) {
							i = app.btl_ply_max;
							for (; i < app.btl_chr_max; i++) {
								if (app.nor_atk_hit_flg[i]) {
									app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, i + 1, 0, UnityEngine.Vector3.zero);
								}
							}
						} else {
							app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, (int)app.btl_act_que_tbl[0] + 1, 0, UnityEngine.Vector3.zero);
						}
						app.btl_keep_sp = app.btl_chr_sp_write[idx];
						string s;
						if (japan) {
							// scr_hensu[1050 + area] turns a player's battle area into the
							// character number used for the name and the animation.
							s = string.Format("{0}の", get_chr_name(app, (int)app.scr_hensu[1050 + app.btl_chr_area[idx]]));
							btl_msg_log_set(app, s, "カウンター！", KEY_DIR_26);
						}
						else {
							s = string.Format("{0} ", get_chr_name(app, (int)app.scr_hensu[1050 + app.btl_chr_area[idx]]));
							btl_msg_log_set(app, s, "countered!", KEY_DIR_26);
						}
						app.act_chr_idx = (short)idx;
						app.non_pos_reset_flg = false;
						i = cobj_ani_type[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]];
						btl_animation_req2(app, (int)app.scr_hensu[1050 + app.btl_chr_area[idx]], 5, 0f, 0, 0);
					} else {
						app.btl_effect = KEY_DIR_6;
						// Adding -3 (~2) clears the bit of value 2 on the actor. That is the same
						// bit the player branch sets on the counterer.
						app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -3;
						app.btlemyTime = 4;
						if (app.btl_auto_flg) {
							app.btlemyTime = 2;
						}
						app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, (int)app.btl_act_que_tbl[0] + 1, 0, UnityEngine.Vector3.zero);
						string s;
						if (japan) {
							s = string.Format("{0}の", emy_name_get(app, idx));
							btl_msg_log_set(app, s, "カウンター！", KEY_DIR_26);
						}
						else {
							s = string.Format("{0} ", emy_name_get(app, idx));
							btl_msg_log_set(app, s, "countered!", KEY_DIR_26);
						}
						app.act_chr_idx = (short)idx;
					}
					// Records which character countered.
					app.btl_counter_use_idx = (short)idx;
					return;
				}
			}
		}
		// Follow-up branch: idx is down or flagged 131072, and other_flg lacks KEY_DIR_SHARP.
		if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
			// This is a percent roll. For example, a rate of 30 from datk_rand_get passes when
			// srnd%100 is 0–29.
			if ((app.other_flg & KEY_DIR_SHARP) == 0 && srnd(app) % 100 < datk_rand_get(app, (int)app.btl_act_que_tbl[0])) {
				// al counts living enemies. With kibako_open_flg set, each opened enemy slot is
				// subtracted: numbers 197–202 only when their btl_chr_agl is 0, all others always.
				al = living_chr_get(app, 1);
				if (app.kibako_open_flg) {
					i = app.btl_ply_max;
					for (; i < app.btl_chr_max; i++) {
						if (app.kibako_open_chr_flg[i - app.btl_ply_max]) {
							if (app.btl_emy_no[i - app.btl_ply_max] >= 197 && app.btl_emy_no[i - app.btl_ply_max] < 203) {
								if (app.btl_chr_agl[i] == 0) {
									al--;
								}
							} else {
								al--;
							}
						}
					}
				}
				// Nothing more happens when no enemy is left to attack.
				if (al != 0) {
					// Fades out either every character in tuigeki_tag_keep or idx alone. Alpha
					// goes to 0 and the Y scale is doubled.
					if (app.tuigeki_tag_keep_idx != 0) {
						i = 0;
						for (; i < app.tuigeki_tag_keep_idx; i++) {
							btl_chr_alpha_req_set(app, (int)app.tuigeki_tag_keep[i], 0, KEY_DIR_28, 0);
							btl_chr_scale_req_set2(app, (int)app.tuigeki_tag_keep[i], 0f, app.btl_chr_scale[(int)app.tuigeki_tag_keep[i], 1] * 2f, app.btl_chr_scale[(int)app.tuigeki_tag_keep[i], 2], KEY_DIR_28, 0);
						}
					} else {
						btl_chr_alpha_req_set(app, idx, 0, KEY_DIR_28, 0);
						btl_chr_scale_req_set2(app, idx, 0f, app.btl_chr_scale[idx, 1] * 2f, app.btl_chr_scale[idx, 2], KEY_DIR_28, 0);
					}
					app.tuigeki_tag_keep_idx = 0;
					app.btl_chr_flg3[idx] |= KEY_DIR_18;
					i = 0;
					for (; i < app.btl_chr_max; i++) {
						app.dam_keep_tbl[i] = 0;
						app.over_kill_num[i] = 0;
						app.renkei_atk_chr_idx[i] = 0;
						// Adding -524289 (~524288) clears flag 524288 on every character,
						// alongside the per-character damage tables.
						app.btl_chr_flg2[i] &= -524289;
					}
					app.other_flg |= KEY_DIR_18;
					// Clears the counter-in-progress bit 8 and sets KEY_DIR_18.
					app.other_flg &= -9;
					app.atk_tuigeki_flg = false;
					// A target saved by a counter replaces idx, so the retarget check below
					// applies to it.
					if (app.keep_Target != -1) {
						idx = app.keep_Target;
					}
					app.atk_btl_wait = 0;
					app.damage_wait = 0;
					app.keep_Target = -1;
					datk = idx;
					// Retargeting happens only if the chosen target is still down or flagged
					// 131072.
					if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
						item_kouka_msg_set(app, app.kouka_hatudou_soubi, 0);
						if (idx < app.btl_ply_max) {
							// On the player side, selUse already holds a player slot. On the enemy
							// side, selUse is offset by btl_ply_max to get the slot.
							fast_tag_set(app, 0);
							app.Attack_Target = (short)app.selUse;
							btl_attack_dat_set(app);
							app.Attack_Target = (short)nor_atk_tag_set(app, (int)app.btl_act_que_tbl[0], (int)app.Attack_Target);
						} else {
							fast_tag_set(app, 1);
							app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
							app.koudou_nyuuryoku_idx = 0;
							app.selBtl = 3;
							// Command 3 is kept first and then command 7 for the acting character,
							// both aimed at the selected enemy slot.
							btl_main_char_cmd_keep(app, (int)app.btl_act_que_tbl[0], (int)app.selBtl, 0, app.selUse + app.btl_ply_max);
							app.selBtl = 7;
							btl_main_char_cmd_keep(app, (int)app.btl_act_que_tbl[0], (int)app.selBtl, 0, app.selUse + app.btl_ply_max);
							if (app.selBtl == 7) {
								app.bcombo_ply_flg = true;
								app.bcombo_num_idx = 0;
								app.bcombo_num_max = 1;
								app.tuigeki_set_flg = true;
							}
							btl_attack_dat_set(app);
							app.Attack_Target = (short)nor_atk_tag_set(app, (int)app.btl_act_que_tbl[0], (int)app.Attack_Target);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Adds one target with mode 0, so no reflect effect is spawned.
	/// </summary>
	short btl_target_set(GameLib app, int idx) {
		return btl_target_set_sub(app, idx, 0);
	}
	/// <summary>
	/// Writes idx into the first -1 slot of the 3000-entry btl_tag_set_tbl. A reflected target is
	/// swapped for the actor. The front target is updated, and a character three areas behind may
	/// be appended recursively. It returns the index actually stored.
	/// </summary>
	short btl_target_set_sub(GameLib app, int idx, int mode) {
		int i, j;
		bool bl = false;
		// Marks an enemy being targeted by a player actor.
		if (idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			app.emy_attack_flg = true;
		}
		i = 0;
		for (; i < 3000; i++) {
			if (app.btl_tag_set_tbl[i] == -1) {
				// Reflection is checked only outside phases 7, 6 and KEY_DIR_8.
				if (app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8) {
					if (idx < app.btl_ply_max && idx != app.btl_act_que_tbl[0]) {
						if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || app.btl_com_dat == 1) {
							if (app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] < 10) {
								j = idx;
							}
						}
					}
					// Self-targets are never reflected. Mode 0 skips the effect but still
					// redirects to the actor and adds 10 to reflect_cnt.
					if (idx != app.btl_act_que_tbl[0] && reflect_chk(app, idx) != 0) {
						if (mode != 0) {
							efe_pos_set(app, idx, 0);
							if (idx < app.btl_ply_max) {
								effect_request(438, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), 0);
							} else {
								effect_request(439, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx), 0);
							}
						}
						app.btl_ref_draw_time[idx] = 6;
						idx = app.btl_act_que_tbl[0];
						app.reflect_cnt += 10;
						bl = true;
					}
				}
				app.btl_tag_set_tbl[i] = (short)idx;
				// tag_set_idx_max stays one past the highest filled slot.
				if (app.tag_set_idx_max < i + 1) {
					app.tag_set_idx_max = (short)(i + 1);
				}
				// top_tag_idx keeps the target with the smallest (area-6)%3. For example, areas 7
				// and 9 give 1 and 0, so area 9 wins.
				if (app.top_tag_idx == -1 || (app.btl_chr_area[idx] - 6) % 3 < (app.btl_chr_area[(int)app.top_tag_idx] - 6) % 3) {
					app.top_tag_idx = (sbyte)idx;
				}
				// For a non-reflected target in mode 1 with area below 3, an occupied area+3 is
				// added too. For example, area 1 also adds area 4. That character's area is 3 or
				// more, so the recursion stops there.
				if (!bl && btl_target_mode(app, idx, app.skillIdxSta) == 1 && app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1) {
					btl_target_set_sub(app, btl_area_chr_get(app, app.btl_chr_area[idx] + 3), mode);
				}
				// Only one slot is filled per call. If the table is full, nothing is stored, but
				// idx is still returned.
				break;
			}
		}
		return (short)idx;
	}
	/// <summary>
	/// Empties the target table and reflect counters. emy_attack_flg survives only in phase 5.
	/// </summary>
	void btl_target_reset(GameLib app) {
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		if (app.btl_pha != 5) {
			app.emy_attack_flg = false;
		}
		for (int i = 0; i < 3000; i++) {
			app.btl_tag_set_tbl[i] = -1;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}
	void skl_target_set(GameLib app, int idx, int tag) {
		skl_target_set_sub(app, idx, tag, 0);
	}
	/// <summary>
	/// Expands the shape code tag into characters and adds each through btl_target_set_sub. The
	/// default scan range is the side of idx: enemy slots btl_ply_max..btl_chr_max, or player slots
	/// 0..leader_num_get.
	/// </summary>
	void skl_target_set_sub(GameLib app, int idx, int tag, int mode) {
		int i, keta;
		int maxsta = 0;
		int maxend = app.btl_ply_max;
		if (idx >= app.btl_ply_max) {
			maxsta = app.btl_ply_max;
			maxend = app.btl_chr_max;
		} else {
			maxsta = 0;
			maxend = leader_num_get(app);
		}
		// A player's normal attack ignores tag and uses the equipment range instead: 1 gives
		// KEY_DIR_SC_UP, 0 gives 7, 2 gives 10, and none gives the single target 0.
		if (app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			tag = 0;
			if (atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], 1) != 0) {
				tag = KEY_DIR_SC_UP;
			} else if (atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], 0) != 0) {
				tag = 7;
			} else if (atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], 2) != 0) {
				tag = 10;
			}
		} else if ((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 2097152) != 0 && (app.btl_pha == 7 || app.btl_pha == 6)) {
			tag = 0;
		}
		switch (tag) {
			case 0:
			case 2:
			case 5:
			case 1:
				btl_target_set_sub(app, idx, mode);
				break;
			// Codes 14 and KEY_DIR_1 scan every slot on both sides that passes zen_tag_chk.
			case 14:
			case KEY_DIR_1:
				i = 0;
				for (; i < app.btl_chr_max; i++) {
					if (zen_tag_chk(app, i) != 0) {
						btl_target_set_sub(app, i, mode);
					}
				}
				break;
			default:
				if (tag >= KEY_DIR_SC_UP) {
					if (skill_data_tbl[app.skillIdxSta][3] >= 10) {
						if (idx < app.btl_ply_max) {
							maxsta = 0;
							maxend = leader_num_get(app);
						} else {
							maxsta = app.btl_ply_max;
							maxend = app.btl_chr_max;
						}
					}
					keta = 0;
					i = maxsta;
					for (; i < maxend; i++) {
						if (zen_tag_chk(app, i) != 0) {
							btl_target_set_sub(app, i, mode);
						}
					}
				} else if (tag == 10 || tag == 11) {
					i = maxsta;
					for (; i < maxend; i++) {
						// Column: same btl_chr_pos as idx, any size-2 character, or a size-4
						// character whose (area+3-6)/3 matches idx's (area-6)/3.
						if (app.btl_chr_pos[idx] == app.btl_chr_pos[i] || app.btl_chr_size[i] == 2 || (app.btl_chr_size[i] == 4 && (app.btl_chr_area[i] + 3 - 6) / 3 == (app.btl_chr_area[idx] - 6) / 3)) {
							if (zen_tag_chk(app, i) != 0) {
								btl_target_set_sub(app, i, mode);
							}
						}
					}
				} else if (tag == 7 || tag == 8) {
					// Row: a player idx adds only itself. For enemies, the match is the same
					// (area-6)%3. When that value is 0, size-3 enemies at value 1 also match.
					if (idx < app.btl_ply_max) {
						btl_target_set_sub(app, idx, mode);
					} else if (tag == 7 || tag == 8) {
						i = maxsta;
						for (; i < maxend; i++) {
							keta = (app.btl_chr_area[idx] - 6) % 3;
							if (keta == (app.btl_chr_area[i] - 6) % 3 || (keta == 0 && keta + 1 == (app.btl_chr_area[i] - 6) % 3 && app.btl_chr_size[i] == 3)) {
								if (zen_tag_chk(app, i) != 0) {
									btl_target_set_sub(app, i, mode);
								}
							}
						}
					}
				} else if (tag == 4 || tag == 6) {
					i = maxsta;
					for (; i < maxend; i++) {
						// Front: btl_chr_pos 0 or size 2, alive, no bit of mask 17301504, and not
						// the opened kibako_idx slot. zen_tag_chk is not used here.
						if (app.btl_chr_pos[i] == 0 || app.btl_chr_size[i] == 2) {
							if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 17301504) == 0 && (!app.kibako_open_flg || app.kibako_idx != i)) {
								btl_target_set_sub(app, i, mode);
							}
						}
					}
				}
				break;
		}
	}
	/// <summary>
	/// Mode 0 sets the status bits and shows an enemy's status icon for 80 ticks. Any other mode
	/// clears them.
	/// </summary>
	void btl_stat_flg_set(GameLib app, int idx, int flg, int mode) {
		if (mode == 0) {
			app.btl_chr_stat[idx] |= flg;
			if (idx >= app.btl_ply_max) {
				app.stat_icon_draw_time[idx - app.btl_ply_max] = 80;
			}
		} else {
			app.btl_chr_stat[idx] &= ~flg;
		}
	}
	/// <summary>
	/// Counts leading nonzero entries in btl_get_skill[idx], stopping at the first 0 or at
	/// KEY_DIR_16.
	/// </summary>
	int now_get_skill_max(GameLib app, int idx) {
		int i = 0;
		for (; i < KEY_DIR_16; i++) {
			if (app.btl_get_skill[idx][i] == 0) {
				break;
			}
		}
		return i;
	}
	/// <summary>
	/// Mode 0 counts living players in the first three slots. Mode 1 counts living enemies. Any
	/// other mode scans players with a condition that never holds, so it returns 0.
	/// </summary>
	int living_chr_get(GameLib app, int mode) {
		int i = 0;
		int maxend = app.btl_ply_max;
		int num2 = 0;
		if (mode == 1) {
			i = app.btl_ply_max;
			maxend = app.btl_chr_max;
		}
		for (; i < maxend; i++) {
			if (app.btl_chr_hp[i] > 0 && ((mode == 0 && i < 3) || mode == 1)) {
				num2++;
			}
		}
		return num2;
	}
	int jyogai_chk(GameLib app, int mode) {
		int i = 0;
		int maxend = app.btl_ply_max;
		int num2 = 0;
		if (mode == 1) {
			i = app.btl_ply_max;
			maxend = app.btl_chr_max;
		}
		for (; i < maxend; i++) {
			// Mode 0 counts players in the first three slots carrying flag 524288. Mode 1 counts
			// every enemy slot, whatever its flags.
			if (((app.btl_chr_flg[i] & 524288) != 0 && mode == 0 && i < 3) || mode == 1) {
				num2++;
			}
		}
		return num2;
	}
	/// <summary>
	/// Sets the flag and marks a hit. When no damage request is queued (req_dam_tbl[0][0] == -1),
	/// the animation time is zeroed and phase 5 is entered unless a level-up effect is pending. The
	/// next two methods do the same for btl_chr_flg2 and btl_chr_flg3.
	/// </summary>
	void btl_chr_flg_set(GameLib app, int idx, int flg) {
		app.btl_chr_flg[idx] |= flg;
		app.attack_hit_flg = true;
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			if (!app.blvup_efe_req_flg) {
				app.btl_pha = 5;
			}
		}
	}
	void btl_chr_flg_set2(GameLib app, int idx, int flg) {
		app.btl_chr_flg2[idx] |= flg;
		app.attack_hit_flg = true;
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			if (!app.blvup_efe_req_flg) {
				app.btl_pha = 5;
			}
		}
	}
	void btl_chr_flg_set3(GameLib app, int idx, int flg) {
		app.btl_chr_flg3[idx] |= flg;
		app.attack_hit_flg = true;
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			if (!app.blvup_efe_req_flg) {
				app.btl_pha = 5;
			}
		}
	}
	void btl_emy_pos_chg_chk(GameLib app) {
	}
	int emy_pos_sel_get(GameLib app, int mode, int @add) {
		int i = 0;
		int j, k;
		int num3 = app.area_check - 1;
		if (mode == 0) {
			// The start group is derived from area_check%3. Backward maps 0,1,2 to 2,0,1, and
			// forward maps them to 1,2,0. For example, area_check 4 moving forward starts at group
			// 2.
			if (@add != 1) {
				i = 1;
				if (app.area_check % 3 == 0) {
					i = 2;
				} else if (app.area_check % 3 == 1) {
					i = 0;
				}
			} else if (app.area_check % 3 == 0) {
				i = 1;
			} else if (app.area_check % 3 == 1) {
				i = 2;
			}
			j = 0;
			for (; j < 3; j++) {
				k = app.btl_ply_max;
				for (; k < app.btl_chr_max; k++) {
					if ((app.btl_chr_area[k] - 6) % 3 == i && app.btl_chr_hp[k] > 0) {
						// The result is the found enemy's area-6 plus @add, so a forward move
						// returns one more than a backward one.
						num3 = app.btl_chr_area[k] - 6 + @add;
						break;
					}
				}
				if (k != app.btl_chr_max) {
					break;
				}
				// Steps to the next group in the same cyclic order. Three tries cover every group
				// once.
				if (@add != 1) {
					if (i % 3 == 0) {
						i = 2;
					} else if (i % 3 == 1) {
						i = 0;
					} else {
						i = 1;
					}
				} else if (i % 3 == 0) {
					i = 1;
				} else if (i % 3 == 1) {
					i = 2;
				} else {
					i = 0;
				}
			}
		} else if (mode == 1) {
			// Mode 1 toggles between rows (area-6)/3 0 and 1, starting with the row area_check is
			// not in, and returns area-7.
			i = 0;
			if (app.area_check / 3 == 0) {
				i = 1;
			}
			j = 0;
			for (; j < 2; j++) {
				k = app.btl_ply_max;
				for (; k < app.btl_chr_max; k++) {
					if ((app.btl_chr_area[k] - 6) / 3 == i && app.btl_chr_hp[k] > 0) {
						num3 = app.btl_chr_area[k] - 6 - 1;
						break;
					}
				}
				if (k != app.btl_chr_max) {
					break;
				}
				if (i == 0) {
					i = 1;
				} else if (i == 1) {
					i = 0;
				}
			}
		} else if (mode == 2) {
			// Modes 2 and above run the same cycle over player btl_chr_pos%3, starting from
			// selUse's position, and return the player slot k.
			if (@add != 1) {
				i = 1;
				if (app.btl_chr_pos[app.selUse] == 0) {
					i = 2;
				} else if (app.btl_chr_pos[app.selUse] == 1) {
					i = 0;
				}
			} else {
				i = 0;
				if (app.btl_chr_pos[app.selUse] == 0) {
					i = 1;
				} else if (app.btl_chr_pos[app.selUse] == 1) {
					i = 2;
				}
			}
			j = 0;
			for (; j < 3; j++) {
				k = 0;
				for (; k < app.btl_ply_max; k++) {
					if (app.btl_chr_pos[k] % 3 == i && app.btl_chr_hp[k] > 0) {
						num3 = k;
						break;
					}
				}
				if (k != app.btl_ply_max) {
					break;
				}
				if (@add != 1) {
					if (i % 3 == 0) {
						i = 2;
					} else if (i % 3 == 1) {
						i = 0;
					} else {
						i = 1;
					}
				} else if (i % 3 == 0) {
					i = 1;
				} else if (i % 3 == 1) {
					i = 2;
				} else {
					i = 0;
				}
			}
		} else {
			if (@add != 1) {
				i = 1;
				if (app.btl_chr_pos[app.selUse] == 0) {
					i = 2;
				} else if (app.btl_chr_pos[app.selUse] == 1) {
					i = 0;
				}
			} else {
				i = 0;
				if (app.btl_chr_pos[app.selUse] == 0) {
					i = 1;
				} else if (app.btl_chr_pos[app.selUse] == 1) {
					i = 2;
				}
			}
			j = 0;
			for (; j < 3; j++) {
				k = 0;
				for (; k < app.btl_ply_max; k++) {
					if (app.btl_chr_pos[k] % 3 == i && app.btl_chr_hp[k] > 0) {
						num3 = k;
						break;
					}
				}
				if (k != app.btl_ply_max) {
					break;
				}
				if (@add != 1) {
					if (i % 3 == 0) {
						i = 2;
					} else if (i % 3 == 1) {
						i = 0;
					} else {
						i = 1;
					}
				} else if (i % 3 == 0) {
					i = 1;
				} else if (i % 3 == 1) {
					i = 2;
				} else {
					i = 0;
				}
			}
		}
		return num3;
	}
	/// <summary>
	/// Queues one sound, overwriting any pending one. Auto battle quarters the wait, so 10 becomes
	/// 2.
	/// </summary>
	void snd_req_set(GameLib app, int no, int wait) {
		if (app.btl_auto_flg) {
			wait /= 4;
		}
		app.req_sound[0] = (sbyte)no;
		app.req_sound[1] = (sbyte)wait;
	}
	/// <summary>
	/// Called once per tick. It plays the queued sound once its wait reaches 0 and frees the slot
	/// with -1, and it starts keep_bgm_no when keep_bgm_wait counts down to 0.
	/// </summary>
	void snd_req_chk(GameLib app) {
		if (app.req_sound[0] != -1) {
			if (app.req_sound[1] <= 0) {
				app.req_sound[1] = 0;
				snd_req_sub(app, (int)app.req_sound[0], 1);
				app.req_sound[0] = -1;
			} else {
				app.req_sound[1]--;
			}
		}
		if (app.keep_bgm_wait != 0) {
			app.keep_bgm_wait--;
			if (app.keep_bgm_wait == 0) {
				bgm_req(app, app.keep_bgm_no);
			}
		}
	}
	void btl_chr_ptn_chg_chk(GameLib app) {
		int i, area;
		for (i = 0; i < app.btl_ply_max; i++) {
			// The sign bit (int.MinValue) marks a player whose pattern change is running.
			if ((app.btl_chr_flg[i] & int.MinValue) != 0) {
				area = app.btl_chr_ptn[i];
				int psX = get_wep_type(app, (int)app.scr_hensu[1050 + app.btl_chr_area[i]], 0);
				// When the change target equals ptn+4 or ptn+6, the change ends: requests are
				// cleared and & int.MaxValue drops the sign bit. Otherwise request 5 is made
				// again.
				if (app.btl_chr_ptn_chg[i] == area + 4 || app.btl_chr_ptn_chg[i] == area + 6) {
					app.btl_chr_ptn_chg[i] = -1;
					app.btl_chr_ptn_chg_req[i] = -1;
					app.btl_chr_flg[i] &= int.MaxValue;
					app.other_flg |= SYS_KEY_BUTTON_OFF;
				} else {
					app.btl_chr_ptn_chg_req[i] = 5;
				}
			}
		}
	}
	/// <summary>
	/// Caps damage at 999999999. Outside mode 1, 0 or less becomes 1. For example, 0 becomes 1 in
	/// mode 0 but stays 0 in mode 1.
	/// </summary>
	long damage_counter_stop(GameLib app, long damage, int mode) {
		if (damage > 999999999) {
			damage = 999999999;
		}
		if (mode != 1 && damage <= 0) {
			damage = 1;
		}
		return damage;
	}
	/// <summary>
	/// Mirror of damage_counter_stop for negative values. For example, -5 stays -5, 0 becomes -1
	/// outside mode 1, and -2000000000 becomes -999999999.
	/// </summary>
	long damage_counter_stop2(GameLib app, long damage, int mode) {
		damage *= -1;
		if (damage > 999999999) {
			damage = 999999999;
		}
		if (mode != 1 && damage <= 0) {
			damage = 1;
		}
		damage *= -1;
		return damage;
	}
	/// <summary>
	/// Draws the target label box. The text is Ally or Enemy (Enemy in phase 7) plus the shape, or
	/// a single name. It sits lower by KEY_DIR_14 while a message log is showing.
	/// </summary>
	void skill_target_name_draw(GameLib app, int target) {
		int psX;
		int sofset = 66 - screen_ofy + 2;
		int j = 0;
		int psZ = 0;
		int ofset = 0;
		string s, s2 = string.Empty;
		int c = 1;
		psX = -screen_ofx;
		if (app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0) {
			ofset += KEY_DIR_14;
		}
		sofset += psZ;
		// The box is drawn in color 0, and req_col2 is restored so later drawing keeps its color.
		var keepColor = this.req_col2;
		setColor(0);
		draw_ptn_sub2(app, KEY_DIR_ANA_ALL4, 305, 66 - screen_ofy + ofset, 180, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		this.req_col2 = keepColor;
		psX = 480;
		__setColor(app, 16777215);
		if (japan) {
			s = "味方";
		} else {
			s = "Ally";
		}
		if (app.btl_pha == 7) {
			if (japan) {
				s = "敵";
			} else {
				s = "Enemy";
			}
		}
		// Uses the same equipment-range override as skl_target_set_sub, so the label matches the
		// targets actually chosen.
		if (app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			target = 0;
			if (atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], 1) != 0) {
				target = KEY_DIR_SC_UP;
			} else if (atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], 0) != 0) {
				target = 7;
			} else if (atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], 2) != 0) {
				target = 10;
			}
		}
		// In phase 2 without actor flag 4, the name of the pending command's enemy com_set_selUse
		// is shown instead.
		if (app.btl_pha == 2 && ((app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0 && app.com_set_selUse != -1)) {
			s = s2;
			s += emy_name_get(app, app.com_set_selUse + app.btl_ply_max);
			drawString_sub(app, s, psX + j, sofset + ofset, c);
		} else {
			switch (target) {
				case 0:
				case 5:
				case 1:
					// Phase 6 names the ally in slot selUse. Otherwise the enemy at selUse +
					// btl_ply_max is named.
					if (app.btl_pha == 6) {
						s = string.Format("{0}{1}", s2, get_chr_name(app, (int)app.scr_hensu[1050 + app.btl_chr_area[app.selUse]]));
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					} else {
						s = s2;
						s += emy_name_get(app, app.selUse + app.btl_ply_max);
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					}
					break;
				default:
					if (target == KEY_DIR_SC_UP || target == KEY_DIR_SC_DN) {
						if (japan) {
							s += "全体";
						} else {
							s += " All";
						}
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					} else if (target == 14 || target == KEY_DIR_1) {
						if (japan) {
							s = string.Format("{0}敵味方全体", s2);
						} else {
							s = string.Format("{0} All Allies/All Enemies", s2);
						}
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					} else if (target == 4 || target == 6) {
						if (japan) {
							s += "前列";
						} else {
							s += " Vanguard";
						}
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					} else if (target == 10 || target == 11) {
						if (japan) {
							s += "縦列";
						} else {
							s += " Column";
						}
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					} else if (target == 7 || target == 8) {
						if (japan) {
							s += "横列";
						} else {
							s += " Row";
						}
						drawString_sub(app, s, psX + j, sofset + ofset, c);
					}
					break;
			}
		}
	}
	/// <summary>
	/// Splits |dam| into digits, least significant first. Each entry holds the digit, a units
	/// marker and num2-1, with the units digit getting 1 and 0. For example, 305 gives
	/// (5,1,0),(0,0,0),(3,0,1) and returns 3. Zero writes nothing and returns 0.
	/// </summary>
	int damage_bunkai_set(GameLib app, int idx, long dam) {
		int i;
		int num2 = 0;
		if (dam < 0) {
			dam *= -1;
		}
		while (dam != 0) {
			i = (int)(dam % 10);
			dam /= 10;
			app.btl_dam_moji[idx][num2][0] = (sbyte)i;
			app.btl_dam_moji[idx][num2][1] = 0;
			app.btl_dam_moji[idx][num2][2] = (sbyte)(num2 - 1);
			if (num2 == 0) {
				app.btl_dam_moji[idx][num2][1] = 1;
				app.btl_dam_moji[idx][num2][2] = 0;
			}
			num2++;
		}
		return num2;
	}
	void draw_btl_kazu_img(GameLib app, long data, int zketa, int psX, int psY, int col, int img_no, int ofs_size) {
		int num;
		// Shifts psX to the rightmost digit so the number is centered, since digits are drawn
		// right to left.
		psX += num_size_tbl2[img_no, 1] * (kazu_keta_get(app, data) - 1) >> 1;
		psX -= num_size_tbl2[img_no, 1] >> 1;
		psX -= ofs_size * num_size_tbl2[img_no, 1] / 2;
		psX += ofs_size * num_size_tbl2[img_no, 1] / 2 * (kazu_keta_get(app, data) - 1);
		// A do-while loop, so 0 still draws one digit. zketa pads with leading zeros: data 7 with
		// zketa 3 draws 7, 0, 0, which reads 007.
		do {
			num = (int)(data % 10L);
			data /= 10L;
			draw_ptn_sub_rgb(app, num, psX, psY, num_size_tbl2[img_no, 0] + ofs_size, num_size_tbl2[img_no, 0] + ofs_size, 0, ptn_col_tbl[col]);
			psX -= num_size_tbl2[img_no, 1] + ofs_size * num_size_tbl2[img_no, 1];
			if (zketa != 0) {
				zketa--;
			}
		} while (data != 0 || zketa != 0);
	}
	/// <summary>
	/// Counts decimal digits of |num|, treating 0 as 1 digit. For example, -450 gives 3.
	/// </summary>
	int kazu_keta_get(GameLib app, long num) {
		int num2 = 0;
		if (num == 0) {
			return 1;
		}
		if (num < 0) {
			num *= -1;
		}
		while (num != 0) {
			num /= 10;
			num2++;
		}
		return num2;
	}
}
