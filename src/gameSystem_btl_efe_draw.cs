/*
 * Resolves what a battle action does to the character in slot idx. It branches on app.btl_effect:
 * case 14 applies the effect of the item selected by have_item_list[itemIdx], and cases 13 and 20
 * resolve a normal attack, including repeat hits, extra strikes and equipment side effects. Damage
 * and healing are shown through dam_draw_req or dam_draw_req_sub, and pha_tic is passed as a frame
 * offset that grows with each popup so later numbers play after earlier ones. The main work
 * happens on the frame where btlaniTime is zero, and most paths then write KEY_DIR_18 into
 * btl_pha.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Slots below app.btl_ply_max are players. Higher slots are enemies, and their enemy data is
	/// read at idx - btl_ply_max. The acting character is normally the head of btl_act_que_tbl.
	/// </summary>
	void btl_efe_draw(GameLib app,int idx)
	{
		int atk_pos_x;
		int atk_pos_y;
		int tmp_atk_idx = 0;
		int tmp_idx = 0;
		int tmp_dra = 0;
		int tmp_val = 0;
		// Starts at keep_atk_wait. Critical hits, popups and the drain and delay effects push it
		// forward so each queued effect gets its own later start frame.
		int pha_tic = app.keep_atk_wait;
		int steal_rate;
		int hit_type;
		int drain_rate;
		bool hit_flg = false;

		// The body runs if any one of these holds. It is skipped only when btlemyTime is nonzero,
		// the queue head is an enemy, the target still has HP, the target is an enemy, auto battle
		// is off and sys_save[KEY_DIR_8] is nonzero, all at once.
		if ((app.btlemyTime == 0) ||
			(app.btl_act_que_tbl[0] < app.btl_ply_max) ||
			(app.btl_chr_hp[idx] > 0) ||
			(idx < app.btl_ply_max) ||
			(app.btl_auto_flg == true) ||
			(app.sys_save[KEY_DIR_8] == 0))
		{
			atk_pos_x = app.btl_chr_down_x[idx];
			// Targets the middle of the body by raising the y value by half the character height.
			// For example, down_y 200 with height 64 gives 168. atk_pos_x is reused later as a
			// scratch value and loop counter.
			atk_pos_y = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);

			switch (app.btl_effect)
			{
					//欠片効果
				case 14:

					// Item effects resolve once, on the frame the animation timer reaches zero.
					if (app.btlaniTime == 0)
					{

						// Waits until no battle effect is still buffered. The -1 test comes first,
						// so efe_buff_data_efe_no is never indexed with -1.
						if ((app.battle_efe_idx == -1) ||
							(shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1))
						{

							// Evasion check. A target whose btl_chr_def is -1 dodges the item
							// unless bit 0x800000 is set in the item's flag word, which is column
							// 2 of item_effect_no_tbl.
							app.attack_hit_flg = true;

							//回避確認
							if (app.btl_chr_def[idx] == -1
								&& (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800000) == 0)
							{

								// The dodge popup is only requested when column 3 of the current
								// skill's row is neither 1 nor 2. The phase still advances either
								// way.
								if (skill_data_tbl[app.skillIdxSta][3] != 2
									&& skill_data_tbl[app.skillIdxSta][3] != 1)
								{

									dam_draw_req(app,
										idx, 0,
										0, KEY_DIR_6, 0);
								}
								app.btl_pha = KEY_DIR_18;
							}
							else if (app.btl_chr_hp[idx] > 0)
							{

								// The target is alive. The popup slot restarts at 0 so this item's
								// numbers begin at the first position.
								app.dam_draw_position = 0;
								// With btl_damage_point at -1 and none of the bits in 0x40480000
								// set, the item is a support effect. The else-if chain means only
								// the first matching flag bit takes effect, so the order of the
								// tests sets their priority.
								if (app.btl_damage_point == -1
									&& (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40480000) == 0)
								{

									app.btl_pha = KEY_DIR_18;

									//効果が回復の場合、そのままつかう
									if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0)
									{
										//何もしない
									}
									//効果がエナジー全回復の場合はtarget_idxにたいしてセット
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000000) != 0)
									{

										// Column 3 of the item row is the amount, passed to
										// para_all_up_set through atk_pos_x.
										atk_pos_x = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
										para_all_up_set(app,
											idx, atk_pos_x, 0);

									}
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000) != 0)
									{
										// The bonus stacks but is capped at 100. For example, 90
										// plus an item value of 20 gives 110, which is stored as
										// 100.
										app.rare_percentage_up += (short)item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
										if (app.rare_percentage_up > 100)
										{
											app.rare_percentage_up = 100;
										}
										btl_target_reset(app);
									}
									//スキルクールタイム短縮
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200000) != 0)
									{

										// Walks every one of the 401 cool-time slots of the
										// target. Slots already at 0 are left alone.
										for (atk_pos_x = 0;
											atk_pos_x < 401;
											atk_pos_x++)
										{

											if (app.skill_cool_time[idx, atk_pos_x] > 0)
											{
												// Column 3 is cast to sbyte and subtracted, and a
												// negative result is clamped to 0. For example, a
												// cool time of 3 minus 5 gives -2, which becomes 0.
												app.skill_cool_time[idx, atk_pos_x] -= (sbyte)item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
												if (app.skill_cool_time[idx, atk_pos_x] < 0)
												{
													app.skill_cool_time[idx, atk_pos_x] = 0;
												}
											}

											//エリアスキル
											if (app.scr_hensu[KEY_DIR_6] >= 95)
											{
												// When scr_hensu[KEY_DIR_6] is 95 or more, the
												// character found in area btl_chr_area[idx] + 3 gets
												// the same reduction. This lookup is repeated on
												// every pass of the loop.
												tmp_idx = btl_area_chr_get(app,
													(app.btl_chr_area[idx] + 3));

												if (app.skill_cool_time[tmp_idx, atk_pos_x] > 0)
												{
													app.skill_cool_time[tmp_idx, atk_pos_x] -= (sbyte)item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
													if (app.skill_cool_time[tmp_idx, atk_pos_x] < 0)
													{
														app.skill_cool_time[tmp_idx, atk_pos_x] = 0;
													}
												}

											}

										}

									}
									//ステータス上昇時の共通部分
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80) != 0)
									{

										// Raises a stat on the target through kyoutuu_stat_set
										// with category KEY_DIR_2 and column 3 as the amount. The
										// next branch does the same with category 8.
										kyoutuu_stat_set(app,
											idx, KEY_DIR_2, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3],
											0, 1);

									}
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_ON) != 0)
									{

										kyoutuu_stat_set(app,
											idx, 8, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3],
											0, 1);

									}//全効果除去
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & USER_KEY_BUTTON_MAX) != 0)
									{

										// Clears the target's mini stat changes through
										// stat_mini_reset.
										stat_mini_reset(app,
											idx);

									}
									//状態異常系
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & KEY_DIR_18) != 0)
									{

										// Passes the fixed mask 0x0A000 to btl_statu_reset.
										btl_statu_reset(app,
											idx, 0x0A000);

									}
									//ボーナスED系
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x00000800) != 0)
									{

										//EXP
										if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0)
										{
											// Column 3 selects the bonus kind: 0 for EXP, 1 for SP
											// and 2 for gold. Column 4 is the amount added to the
											// bonus earned after battle, and EXP is capped at
											// 9999999.
											app.btl_get_exp_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];

											//最大量チェック
											if (app.btl_get_exp_bonus > 9999999)
											{
												app.btl_get_exp_bonus = 9999999;
											}

											// The japan flag chooses between the Japanese and
											// English battle log text. Every message in this
											// method works the same way.
											if (japan)
											{
												btl_msg_log_set2(app,
													"ボーナスＥＸＰが増加した！", KEY_DIR_MAX);
											}
											else
											{
												btl_msg_log_set2(app,
													"EXP bonus!", KEY_DIR_MAX);
											}

											// The item id decides which of the two EXP flags is
											// raised. The SP and gold branches below follow the
											// same pattern with their own item ids.
											if (app.have_item_list[app.itemIdx] == KEY_DIR_ASTER)
											{
												app.exp_up_item_use = true;
											}
											else
											{
												app.exp_up_item_use2 = true;
											}

										}

										//SP
										else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1)
										{
											app.btl_get_skill_point_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
											// The SP bonus is capped at 9999. Because the test is
											// >=, a total of exactly 9999 is simply rewritten with
											// the same value.
											if (app.btl_get_skill_point_bonus >= 9999)
											{
												app.btl_get_skill_point_bonus = 9999;
											}

											if (japan)
											{
												btl_msg_log_set2(app,
													"ボーナスＳＰが増加した！", KEY_DIR_MAX);
											}
											else
											{
												btl_msg_log_set2(app,
													"SP bonus!", KEY_DIR_MAX);
											}


											if (app.have_item_list[app.itemIdx] == KEY_DIR_MOVE)
											{
												app.sp_up_item_use = true;
											}
											else
											{
												app.sp_up_item_use2 = true;
											}

										}

										//GOLD
										else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 2)
										{
											app.btl_get_gold_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];

											//最大量チェック
											if (app.btl_get_gold_bonus > 9999999)
											{
												app.btl_get_gold_bonus = 9999999;
											}

											if (japan)
											{
												btl_msg_log_set2(app,
													"ボーナスＧＯＬＤが増加した！", KEY_DIR_MAX);
											}
											else
											{
												btl_msg_log_set2(app,
													"Gold bonus!", KEY_DIR_MAX);
											}

											if (app.have_item_list[app.itemIdx] == KEY_DIR_ANA_ALL2)
											{
												app.gold_up_item_use = true;
											}
											else
											{
												app.gold_up_item_use2 = true;
											}

										}
										// Runs after any bonus kind, including a column 3 value
										// that matches none of the three.
										btl_target_reset(app);

									}
									//マニュアル状態異常系
									else
									{
										// Fallback. Column 3 of the item row is passed straight to
										// btl_statu_reset as the status value.
										btl_statu_reset(app,
											idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
									}

									// Clears bit 0x10000000 on the acting character once a support
									// item has resolved.
									app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x10000000;
								}
								else
								{

									//味方に対してダメージをあたえる場合
									if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x02) != 0)
									{

										//ダメージ
										if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x01) != 0)
										{

											// Only targets with btl_chr_area below 3 get this
											// first popup. Its value comes from
											// item_heal_hmp_add_tbl[0] at index
											// item_dat_tbl[item][2] - 14, so that column must be
											// 14 or more. A second request then shows
											// btl_damage_point.
											if (app.btl_chr_area[idx] < 3)
											{
												dam_draw_req(app,
													idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2] - 14], 0, KEY_DIR_6, 0);
											}
											// Resets the popup position so the second number
											// starts at slot 0 again.
											app.dam_draw_position = 0;

											dam_draw_req(app,
												idx, app.btl_damage_point, 1, KEY_DIR_26, KEY_DIR_2);

										}
										else
										{

											dam_draw_req(app,
												idx, app.btl_damage_point, 1, KEY_DIR_26, 0);

										}


									}
									//ボスゲージ回復
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20000000) != 0)
									{

										if (japan)
										{
											btl_msg_log_set2(app,
												"ブレイブストライクゲージが回復した！", KEY_DIR_MAX);
										}
										else
										{
											btl_msg_log_set2(app,
												"Brave Gauge restored!", KEY_DIR_MAX);
										}

										// Requests the gauge popup with type KEY_DIR_13 for
										// btl_damage_point.
										dam_draw_req(app,
											idx, app.btl_damage_point, KEY_DIR_13, KEY_DIR_26, 0);

									}
									//全回復効果
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40080000) != 0)
									{

										if (app.btl_chr_area[idx] < 3)
										{
											// Shows the target's maximum HP as the amount, for
											// btl_chr_area below 3. Status and stat resets follow.
											dam_draw_req(app,
												idx, app.btl_chr_hp_max[idx], 0, KEY_DIR_6, 0);
										}
										app.dam_draw_position = 0;

										// Passes mask 0xbf00 to btl_statu_reset, then runs
										// stat_mini_reset.
										btl_statu_reset(app,
											idx, 0xbf00);

										stat_mini_reset(app,
											idx);

										// Among the two bits of 0x40080000, only bit 0x00080000
										// also calls bad_stat_del.
										if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x00080000) != 0)
										{
											bad_stat_del(app, idx);
										}


									}
									//岩つかったときのみ戦闘不能になる処理とする
									else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x00800000) != 0)
									{

										// Enemies numbered 203 to 208 are removed at once by
										// btl_death_set, but only when column 3 of the item row is
										// 1.
										if ((idx >= app.btl_ply_max) &&
											(app.btl_emy_no[idx - app.btl_ply_max] >= 203) &&
											(app.btl_emy_no[idx - app.btl_ply_max] < 209) &&
											(item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1))
										{

											app.attack_hit_flg = true;

											// Both animation timers are zeroed so the removal
											// happens without the usual damage animation.
											app.btlaniTime = app.dam_ani_time = 0;
											app.turuhasi_flg = true;

											btl_death_set(app,
												idx, 0);

											if (japan)
												btl_msg_log_set2(app,
													"岩をうまく砕いた！", 80);
											else
												btl_msg_log_set2(app,
													"Broke the stone block!", 80);

										}
										//ジャンピングジャグ,ポット,ガーゴイル,ポットに使ったとき戦闘不能
										else if ((idx >= app.btl_ply_max) &&
											(((app.btl_emy_no[idx - app.btl_ply_max] >= 191) &&
											(app.btl_emy_no[idx - app.btl_ply_max] < 197)) ||
											(app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_15)) &&
											(item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0))
										{

											// Enemies numbered 191 to 196, or equal to KEY_DIR_15,
											// are handled the same way when column 3 is 0.
											app.attack_hit_flg = true;

											app.btlaniTime = app.dam_ani_time = 0;
											app.turuhasi_flg = true;

											btl_death_set(app,
												idx, 0);

											if (japan)
												btl_msg_log_set2(app,
													"壺をうまくこじあけた！", 80);
											else
												btl_msg_log_set2(app,
													"Opened the jar!", 80);

										}
										else
										{

											// Any other target takes a fixed 1 damage. It is sent
											// negated, and dam_draw_req's return value replaces
											// btl_damage_point.
											app.btl_damage_point = 1;
											app.btl_damage_point = dam_draw_req(app,
												idx, app.btl_damage_point * -1, KEY_DIR_8, KEY_DIR_14, 0);

											//ダメージ確実決定なので、死にくわ保持配列を更新
											if (non_death_chk(app, idx) == 0)
											{
												// Adds the positive damage to dam_keep_tbl, so a
												// returned -1 adds 1. Once the kept total reaches
												// the target's current HP, over_kill_num is counted
												// up. This only happens when non_death_chk returns
												// 0.
												app.dam_keep_tbl[idx] += app.btl_damage_point * -1;

												//オーバーキル際保持Numを更新
												if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
												{
													app.over_kill_num[idx]++;
												}
											}

											// Only nonzero damage counts toward the skill combo.
											if (app.btl_damage_point != 0)
											{
												skl_combo_num_add(app,
													app.btl_act_que_tbl[0]);
											}

										}

									}
									else if (app.btl_chr_area[idx] < 3)
									{
										// When no damage flag matched, btl_damage_point is shown
										// as a type 0 popup for btl_chr_area below 3.
										dam_draw_req(app,
											idx, app.btl_damage_point, 0, KEY_DIR_26, 0);
									}

									app.btl_pha = KEY_DIR_18;
								}
							}
							//蘇生
							else if (((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) &&
								((app.btl_chr_flg3[idx] & 0x10000) == 0))
							{
								// Revival needs the SYS_KEY_BUTTON_OFF bit on the item and bit
								// 0x10000 clear in btl_chr_flg3. Column 3 of the item row is the
								// amount passed to revival_set.
								tmp_val = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								revival_set(app,
									idx, tmp_val);
								app.btl_pha = KEY_DIR_18;
								btl_msg_log_clear(app);
								app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x10000000;
							}
							else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40080000) != 0)
							{
								// Items with either bit of 0x40080000 revive the target with the
								// value 100.
								revival_set(app,
									idx, 100);
							}
							else
							{
								app.btl_pha = KEY_DIR_18;
							}

						}
					}
					break;

				case 13:
				case 20:

					// By default the attacker is the queue head and the target is idx.
					tmp_atk_idx = app.btl_act_que_tbl[0];
					tmp_idx = idx;

					//アイテム使用idx間違い対策
					if ((app.other_flg & 0x08) != 0)
					{
						// When bit 0x08 of other_flg is set, the roles change: Attack_Target
						// attacks and the queue head is struck. The case is abandoned unless that
						// attacker is btl_counter_use_idx.
						tmp_atk_idx = app.Attack_Target;
						tmp_idx = app.btl_act_que_tbl[0];

						if (tmp_atk_idx != app.btl_counter_use_idx)
						{
							break;
						}
					}

					app.other_flg &= ~0x200;

					if ((app.atk_hit_draw_flg == true) ||
						(app.atk_hit_draw_flg2 == true) ||
						((tmp_atk_idx >= app.btl_ply_max) && (app.btlaniTime == KEY_DIR_SC_UP)))
					{
						// During hit display, either a pending critical bit or a critical flag on
						// the target sets the SYS_KEY_BUTTON_OFF bit. A player's atk_critical_flg
						// is also consumed here.
						if (((app.other_flg & SYS_KEY_BUTTON_ON) != 0) ||
							(app.nor_atk_cri_flg[tmp_idx] == true))
						{
							app.other_flg |= SYS_KEY_BUTTON_OFF;

							if ((tmp_atk_idx < app.btl_ply_max) && (app.atk_critical_flg == true))
							{
								app.atk_critical_flg = false;
							}
						}
					}

					// Damage is resolved once, on the frame btlaniTime is zero, or while
					// atk_hit_draw_flg2 forces an earlier resolution.
					if ((app.btlaniTime == 0) || (app.atk_hit_draw_flg2 == true))
					{

						// The number of hits comes from nor_atk_num. Equipment effect 7 forces it
						// to 2.
						int atk_num = app.nor_atk_num;
						int hit_cnt;
						int wep_val = 0;

						// This is the chance used by the steal roll after each hit. A swoon sets
						// it to 0.
						steal_rate = KEY_DIR_19;

						if (soubi_kouka_chk(app,
							tmp_atk_idx, 7) != 0)
						{
							atk_num = 2;
						}

						for (hit_cnt = 0; hit_cnt < atk_num; hit_cnt++)
						{

							// Damage is recomputed for each hit, so repeat hits can differ.
							app.btl_damage_point = btl_damage_get(app,
								tmp_atk_idx, tmp_idx, 0);
							app.atk_dam_late = 1;

							//攻撃当たり判定
							if ((app.nor_atk_hit_flg[tmp_idx] == false) ||
								((app.btl_chr_flg[tmp_idx] & 0x01080000) != 0) ||
								(ace_shade_chk(app, tmp_idx, 0) != 0))
							{
								// The hit is a miss if nor_atk_hit_flg is false, any bit of
								// 0x01080000 is set on the target, or ace_shade_chk is nonzero. A
								// miss deals 0.
								app.btl_damage_point = 0;
							}
							else
							{
								hit_flg = true;

								//攻撃当たりかつ、敵の防御HP持ちでダメージ０なら1にする
								if ((app.btl_damage_point <= 0) &&
									(app.btl_chr_def[tmp_idx] > -1))
								{
									// A landed hit on a target with btl_chr_def above -1 deals at
									// least 1.
									app.btl_damage_point = 1;
								}
							}

							if (app.btl_damage_point > 1)
							{
								// Only damage above 1 goes through nor_atk_dam_chk_chk, which can
								// change the amount.
								app.btl_damage_point = nor_atk_dam_chk_chk(app,
									tmp_atk_idx, tmp_idx, app.btl_damage_point);

								//ブロック攻撃だったら、damage_counter_stop()を通過させる
								if ((app.nor_atk_hit_flg[tmp_idx] == false) ||
									((app.btl_chr_flg[tmp_idx] & 0x01080000) != 0))
								{
									app.btl_damage_point = damage_counter_stop(app,
										app.btl_damage_point, 0);
								}
							}

							// dam_non_hendou marks damage that was rolled rather than calculated.
							// The effect 81 branch below uses it to decide whether to keep the
							// damage.
							app.dam_non_hendou = false;
							//上限突破させる場合は防御によらずダメージを上げよう
							if (app.btl_damage_point >= 1)
							{
								if (app.btl_chr_def[tmp_idx] != -1)
								{
									//上限突破効果２
									if (soubi_kouka_chk(app,
										tmp_atk_idx, 93) != 0)
									{
										// Equipment effect 93 replaces damage on targets whose
										// btl_chr_def is not -1. A 5 percent roll picks the larger
										// pair of caps. Inside each pair, a KEY_DIR_11 percent
										// roll picks the higher cap. For example, if srnd returns
										// 12345 in the lowest tier, 12345 % 9999 + 1 gives 2347.
										if (srnd(app) % 100 < 5)
										{
											if (srnd(app) % 100 < KEY_DIR_11)
											{
												app.btl_damage_point = (srnd(app) % 999999) + 1;
											}
											else
											{
												app.btl_damage_point = (srnd(app) % 499999) + 1;
											}
										}
										else
										{
											if (srnd(app) % 100 < KEY_DIR_11)
											{
												app.btl_damage_point = (srnd(app) % 99999) + 1;
											}
											else
											{
												app.btl_damage_point = (srnd(app) % 9999) + 1;
											}
										}

										app.dam_non_hendou = true;

									}
								}

								//上限突破効果１
								tmp_dra = soubi_kouka_chk(app,
									tmp_atk_idx, 10);
								if (tmp_dra != 0)
								{
									// A nonzero effect 10 value overrides any rolled damage with
									// that fixed amount and clears dam_non_hendou.
									app.btl_damage_point = tmp_dra;
									app.dam_non_hendou = false;
								}

							}

							// Hit type 2 is the normal popup. The critical branch switches to 6,
							// starts a vibration and delays later popups by KEY_DIR_2 frames.
							hit_type = 2;

							//クリティカル演出状態
							if (((app.other_flg & SYS_KEY_BUTTON_ON) != 0) ||
								(app.renkei_atk_clr_flg[tmp_atk_idx] == true) ||
								(app.nor_atk_cri_flg[tmp_idx] == true))
							{

								vib_time_set(app, 6);
								hit_type = 6;

								pha_tic += KEY_DIR_2;
							}

							if (app.btl_damage_point >= 1)
							{
								bool swoon_flg = false;

								//装備状態異常効果
								//初撃のみ
								if ((tmp_atk_idx < app.btl_ply_max) &&
									(hit_cnt == 0) &&
									(app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]] < 6))
								{
									// Only player attackers whose scr_hensu[1050 + area] is below
									// 6 use these weapon parameters, and only on the first hit.
									// Parameter KEY_DIR_SC_UP is a percent chance to steal, which
									// runs with skillIdxSta set to 123.
									wep_val = get_wep_param_chk(app,
										app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], KEY_DIR_SC_UP);
									if (srnd(app) % 100 < wep_val)
									{
										app.skillIdxSta = 123;
										skill_steal_set(app,
											tmp_idx, 1);

										if (japan)
										{
											btl_msg_log_set2(app,
												"武器の盗む効果が発動した！", KEY_DIR_MAX);
										}
										else
										{
											btl_msg_log_set2(app,
												"Stole!", KEY_DIR_MAX);
										}
									}

									// Parameter 11 becomes the swoon chance. When equipment effect
									// 105 is active and the enemy target has btl_mst_zoku 1, the
									// chance becomes KEY_DIR_6 instead. For other attackers
									// wep_val keeps its value of 0.
									wep_val = get_wep_param_chk(app,
										app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], 11);
									//敵に対して気絶攻撃かつ、ボスじゃない場合
									if ((tmp_idx >= app.btl_ply_max) &&
										(soubi_kouka_chk(app,
											tmp_atk_idx, 105) != 0) &&
										(app.btl_mst_zoku[tmp_idx - app.btl_ply_max] == 1))
									{

										wep_val = KEY_DIR_6;

									}
								}

								if ((srnd(app) % 100 < wep_val) &&
									(hit_cnt == 0))
								{
									// Swoon only applies to players, or to any target when
									// btl_esc_flg is set, and it needs btl_chr_def to be something
									// other than -1. It kills through btl_death_set and disables
									// the steal roll.
									if ((app.btl_esc_flg == true) ||
										(tmp_idx < app.btl_ply_max))
									{

										if (app.btl_chr_def[tmp_idx] != -1)
										{
											btl_death_set(app,
												tmp_idx, 0);

											if (japan)
												btl_msg_log_set(app,
													"武器の気絶効果が発動した！", "", KEY_DIR_MAX);
											else
												btl_msg_log_set(app,
													"Swoon!", "", KEY_DIR_MAX);

											steal_rate = 0;
											swoon_flg = true;
										}
									}
								}

								if (swoon_flg == false)
								{
									//元素スキル
									tmp_dra = soubi_kouka_chk(app,
										tmp_atk_idx, 81);
									if (tmp_dra != 0)
									{

										if ((app.btl_damage_point > tmp_dra) ||
											(app.dam_non_hendou == true))
										{

											plu_hit_dam_set(app,
												tmp_idx, app.btl_damage_point, pha_tic, tmp_dra, 1, tmp_atk_idx, hit_type);


										}
										else
										{

											app.btl_damage_point = 0;

											plu_hit_dam_set(app,
												tmp_idx, app.btl_damage_point, pha_tic, tmp_dra, 1, tmp_atk_idx, hit_type);

										}

									}
									else
									{
										// Player attacks show at pha_tic. Other attackers' popups
										// are delayed by KEY_DIR_16 more frames. The returned
										// value is negated back to a positive damage and copied to
										// all_damage_point.
										if (tmp_atk_idx < app.btl_ply_max)
										{
											app.btl_damage_point = dam_draw_req_sub(app,
												tmp_idx, app.btl_damage_point * -1, pha_tic, hit_type);
										}
										else
										{
											//ここは追撃
											app.btl_damage_point = dam_draw_req_sub(app,
												tmp_idx, app.btl_damage_point * -1, pha_tic + KEY_DIR_16, hit_type);
										}

										pha_tic += 10;

										app.btl_damage_point *= -1;

										app.all_damage_point = app.btl_damage_point;

										if (app.btl_damage_point != 0)
										{
											skl_combo_num_add(app,
												tmp_atk_idx);
										}
									}

									// Keeps the main hit's damage so the extra strikes below can
									// reuse btl_damage_point. It is restored afterward.
									long keep_damage = app.btl_damage_point;

									//0ダメージでも多段ヒットの場合はエフェクト出したい
									if (app.btl_damage_point != 0 ||
										(app.btl_chr_flg2[tmp_idx] & 0x00010000) != 0)
									{

										if (app.fa_tuika_dam_flg[1] == true)
										{

											// Each extra strike moves to the next popup slot,
											// wrapping from 6 back to 0. Its damage is twice a
											// fresh btl_damage_get result, adjusted by
											// zoku_hosei_chk with 1, 2 or 4 depending on which
											// flag is set.
											app.dam_draw_position++;
											if (app.dam_draw_position >= 7)
											{
												app.dam_draw_position = 0;
											}

											app.btl_damage_point = btl_damage_get(app,
												tmp_atk_idx, tmp_idx, 0) * 2;

											app.btl_damage_point = damage_counter_stop(app,
												zoku_hosei_chk(app, tmp_atk_idx, tmp_idx, app.btl_damage_point, 1), 0);

											//攻撃する場合
											dam_draw_req_sub(app,
												tmp_idx, app.btl_damage_point * -1, pha_tic + KEY_DIR_16, 0);

											if (app.btl_damage_point != 0)
											{
												skl_combo_num_add(app,
													tmp_atk_idx);
											}


											// Outside auto battle, strikes after the first two
											// extras wait 10 more frames. The third extra strike
											// adds no delay.
											if (!app.btl_auto_flg)
											{
												pha_tic += 10;
											}

										}

										if (app.fa_tuika_dam_flg[2] == true)
										{

											app.dam_draw_position++;
											if (app.dam_draw_position >= 7)
											{
												app.dam_draw_position = 0;
											}

											app.btl_damage_point = btl_damage_get(app,
												tmp_atk_idx, tmp_idx, 0) * 2;

											app.btl_damage_point = damage_counter_stop(app,
												zoku_hosei_chk(app, tmp_atk_idx, tmp_idx, app.btl_damage_point, 2), 0);

											//攻撃する場合
											dam_draw_req_sub(app,
												tmp_idx, app.btl_damage_point * -1, pha_tic + KEY_DIR_16, 0);

											if (app.btl_damage_point != 0)
											{
												skl_combo_num_add(app,
													tmp_atk_idx);
											}


											if (!app.btl_auto_flg)
											{
												pha_tic += 10;
											}

										}

										if (app.fa_tuika_dam_flg[3] == true)
										{

											app.dam_draw_position++;
											if (app.dam_draw_position >= 7)
											{
												app.dam_draw_position = 0;
											}

											app.btl_damage_point = btl_damage_get(app,
												tmp_atk_idx, tmp_idx, 0) * 2;

											app.btl_damage_point = damage_counter_stop(app,
												zoku_hosei_chk(app, tmp_atk_idx, tmp_idx, app.btl_damage_point, 4), 0);

											//攻撃する場合
											dam_draw_req_sub(app,
												tmp_idx, app.btl_damage_point * -1, pha_tic + KEY_DIR_16, 0);

											if (app.btl_damage_point != 0)
											{
												skl_combo_num_add(app,
													tmp_atk_idx);
											}

										}

									}

									app.btl_damage_point = keep_damage;
									app.dam_draw_position++;
									if (app.dam_draw_position >= 7)
									{
										app.dam_draw_position = 0;
									}
								}

								//コマンドダメージ
								//コマンドの連撃も含める
								if ((app.btl_com_dat == 1) && (app.all_damage_point != 0))
								{

									//撃の回数増加
									tmp_dra = soubi_kouka_chk(app,
										tmp_atk_idx, KEY_DIR_ASTER);
									if (tmp_dra != 0)
									{

										if (tmp_dra == 1)
										{
											// An equipment value of 1 adds 3 to KEY_DIR_14 + 2
											// hits. Any other nonzero value draws from KEY_DIR_24
											// instead. Both counters are capped at 999, so 995 + 7
											// is stored as 999.
											tmp_val = (srnd(app) % KEY_DIR_14) + 3;
										}
										else
										{
											tmp_val = (srnd(app) % KEY_DIR_24) + 3;
										}

										app.skl_combo_draw_num_sub = (short)(app.skl_combo_draw_num_sub + tmp_val);
										app.skl_combo_num = (short)(app.skl_combo_num + tmp_val);

										if (app.skl_combo_num > 999)
										{
											app.skl_combo_num = 999;
										}

										//多段ヒット演出
										if (app.skl_combo_draw_num_sub > 999)
										{
											app.skl_combo_draw_num_sub = 999;
										}

										total_hit_add(app,
											tmp_val);

										//アイテム名
										if (japan)
										{
											btl_msg_log_set2(app,
												item_nam_tbl[app.kouka_hatudou_soubi] + "の効果でヒット数が増加！", KEY_DIR_ANA_ALL);
										}
										else
										{
											btl_msg_log_set2(app,
												e_item_nam_tbl[app.kouka_hatudou_soubi] + "'s effects increased combo!", KEY_DIR_ANA_ALL);
										}


										app.attack_hit_flg = true;
										app.skl_combo_num_flg = true;
									}


									if (app.btl_chr_def[tmp_idx] != -1)
									{

										//メイン対象(-50%)+ランダム対象(-25%)
										drain_rate = -50;
										// Drain is -50 percent for the main target. It is reduced
										// to -25 for enemy targets while btl_esc_flg is clear.
										if ((app.btl_esc_flg == false) &&
											(tmp_idx >= app.btl_ply_max))
										{
											drain_rate = -25;
										}

										//毒効果
										tmp_dra = soubi_kouka_chk(app,
											tmp_atk_idx, KEY_DIR_27);
										if (tmp_dra != 0)
										{
											// Both of these poison requests name the attacker
											// slot, not the target.
											para_chg_dat_set(app,
												tmp_atk_idx, tmp_dra, pha_tic + 2, 1, 5, 5, KEY_DIR_SC_UP, KEY_DIR_ANA_ALL, 0);
											para_chg_dat_set(app,
												tmp_atk_idx, tmp_dra, pha_tic + 2 + KEY_DIR_2, 2, 5, 5, KEY_DIR_SC_DN, KEY_DIR_ANA_ALL, 0);

										}

										//TPｶｯﾄ効果
										tmp_dra = soubi_kouka_chk(app,
											tmp_atk_idx, 95);
										if (tmp_dra != 0)
										{
											// The value returned by each para_*_set call,
											// multiplied by KEY_DIR_2, is added to pha_tic so the
											// next effect starts after the current one.
											pha_tic += (para_all_down_set(app,
												tmp_idx, tmp_dra, 100, pha_tic + 2, 0, 0) * KEY_DIR_2);
										}

										//HP吸収効果
										tmp_dra = soubi_kouka_chk(app,
											tmp_atk_idx, KEY_DIR_22);
										// HP drain only applies to enemy targets whose
										// btl_mst_zoku is 0.
										if ((tmp_dra != 0) &&
											(tmp_idx >= app.btl_ply_max) &&
											(app.btl_mst_zoku[tmp_idx - app.btl_ply_max] == 0))
										{

											pha_tic += (para_chg_dat_set(app,
												tmp_idx, tmp_dra * -1, pha_tic + 2, 4, 5, 5, KEY_DIR_1, drain_rate, 0) * KEY_DIR_2);

											pha_tic += (para_chg_dat_set(app,
												tmp_idx, tmp_dra * -1, pha_tic + 2, 6, 5, 5, KEY_DIR_3, drain_rate, 0) * KEY_DIR_2);

										}

										//TP吸収効果
										tmp_dra = soubi_kouka_chk(app,
											tmp_atk_idx, KEY_DIR_24);
										if (tmp_dra != 0)
										{

											pha_tic += (para_chg_dat_set(app,
												tmp_idx, tmp_dra * -1, pha_tic + 2, 5, 5, 5, KEY_DIR_2, drain_rate, 0) * KEY_DIR_2);

											pha_tic += (para_chg_dat_set(app,
												tmp_idx, tmp_dra * -1, pha_tic + 2, 7, 5, 5, KEY_DIR_4, drain_rate, 0) * KEY_DIR_2);

										}

										tmp_dra = soubi_kouka_chk(app,
											tmp_atk_idx, KEY_DIR_31);
										if (tmp_dra != 0)
										{

											pha_tic += (para_chg_dat_set(app,
												tmp_idx, tmp_dra * -1, pha_tic + 2, 6, 5, 5, KEY_DIR_3, drain_rate, 0) * KEY_DIR_2);

										}

										// When btl_tag_energy_chk returns KEY_DIR_2, a fixed -50
										// change is added with the same timing rules as the
										// drains.
										if (btl_tag_energy_chk(app,
											tmp_atk_idx, 0) == KEY_DIR_2)
										{

											pha_tic += (para_chg_dat_set(app,
												tmp_idx, -50, pha_tic + 2, 4, 5, 5, KEY_DIR_1, drain_rate, 0) * KEY_DIR_2);

										}


										//プレイヤーなら、装備状態異常耐性のチェックする
										if (tmp_atk_idx < app.btl_ply_max)
										{
											// Sets app.efe_pos for the target. The paralysis
											// effect_request2 below reads that position.
											efe_pos_set(app,
												tmp_idx, 0);


											if (app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]] < 6)
											{

												// Weapon parameters 6 to 9 apply statuses 9, 10, 11
												// and KEY_DIR_SC_UP with strength value + 1. A
												// parameter of -1 means the weapon has none of that
												// status.
												wep_val = get_wep_param_chk(app,
													app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], 6);
												if (wep_val != -1)
													kyoutuu_stat_set(app,
														tmp_idx, 9, 0, wep_val + 1, 0, 0);

												wep_val = get_wep_param_chk(app,
													app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], 7);
												if (wep_val != -1)
													kyoutuu_stat_set(app,
														tmp_idx, 10, 0, wep_val + 1, 0, 0);

												wep_val = get_wep_param_chk(app,
													app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], 8);
												if (wep_val != -1)
													kyoutuu_stat_set(app,
														tmp_idx, 11, 0, wep_val + 1, 0, 0);

												wep_val = get_wep_param_chk(app,
													app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], 9);
												if (wep_val != -1)
													kyoutuu_stat_set(app,
														tmp_idx, KEY_DIR_SC_UP, 0, wep_val + 1, 0, 0);

												// Parameter 10 feeds btl_status_rnd_get for a
												// percent roll. Either bit 0x01000000 or 0x02000000
												// in btl_chr_flg2 blocks the effect entirely.
												wep_val = get_wep_param_chk(app,
													app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[tmp_atk_idx]]], 10);

												if (wep_val != -1)
												{
													if ((app.btl_esc_flg == true) ||
														(tmp_idx < app.btl_ply_max))
													{

														//孤高の戦士戦闘中は、麻痺になりづらい
														if ((app.btl_chr_flg2[tmp_idx] & 0x01000000) == 0 &&
															(srnd(app) % 100 < (btl_status_rnd_get(app,
																tmp_idx, KEY_DIR_12, wep_val))) &&
																((app.btl_chr_flg2[tmp_idx] & 0x02000000) == 0))
														{

															app.attack_hit_flg = true;

															effect_request2(KEY_DIR_SC_UP, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tmp_idx + 1, 0, btl_efe_size_get(app, tmp_idx), new Vector3(0, 0, 0), new Vector3(0, 0, 0));

															//状態異常顔文字表示要求
															sub_chr_effect_req_chk(app,
																KEY_DIR_SC_UP, app.btl_act_que_tbl[0], tmp_idx, 0, 1, 1);

															btl_mini_dat_set(app,
																tmp_idx, 0);
														}
													}
												}

											}

											//追加攻撃
											wep_val = otachidai_kouka_chk(app, 4);
											if (wep_val != 0)
											{
												kyoutuu_stat_set(app,
													tmp_idx, 9, 0, wep_val, 0, 0);
											}

											wep_val = otachidai_kouka_chk(app, 5);
											if (wep_val != 0)
											{
												kyoutuu_stat_set(app,
													tmp_idx, KEY_DIR_SC_UP, 0, wep_val, 0, 0);
											}

											// Status 10 is requested with KEY_DIR_11 when the tag
											// energy check returns KEY_DIR_1, and with 0
											// otherwise.
											wep_val = 0;
											if (btl_tag_energy_chk(app,
												tmp_atk_idx, 0) == KEY_DIR_1)
											{

												wep_val = KEY_DIR_11;

											}
											if (wep_val != -1)
												kyoutuu_stat_set(app,
													tmp_idx, 10, 0, wep_val, 0, 0);

										}
									}

									//逆ダメージ
									tmp_dra = soubi_kouka_chk(app,
										tmp_atk_idx, 3);
									if (tmp_dra != 0)
									{
										// Sends a percentage of all_damage_point back to
										// btl_main_chr_get(attacker), with a minimum of 1. For
										// example, 250 damage at 10 percent gives 25, and 5 damage
										// gives 0, which becomes 1. Each hit is offset by hit_cnt
										// * KEY_DIR_4 frames.
										long reverse_damage = app.all_damage_point * tmp_dra / 100;
										if (reverse_damage <= 0)
										{
											reverse_damage = 1;
										}
										dam_draw_req(app,
											btl_main_chr_get(app, tmp_atk_idx),
											reverse_damage, 0, KEY_DIR_14,
											pha_tic + 2 + hit_cnt * KEY_DIR_4
										);

										pha_tic += KEY_DIR_4;
									}

									tmp_dra = soubi_kouka_chk(app,
										tmp_atk_idx, 9);
									if (tmp_dra != 0)
									{
										// Same calculation as above, but requested with type 1
										// instead of type 0.
										long reverse_heal = app.all_damage_point * tmp_dra / 100;
										if (reverse_heal <= 0)
										{
											reverse_heal = 1;
										}
										dam_draw_req(app,
											btl_main_chr_get(app, tmp_atk_idx),
											reverse_heal, 1, KEY_DIR_14,
											pha_tic + 2 + hit_cnt * KEY_DIR_4
										);

										pha_tic += KEY_DIR_4;
									}

									// Effect 14 gives the turn delay percent. For enemies it is
									// replaced by effect 187 when btl_mst_zoku is 3, and by effect
									// 174 when bit 0x80000000 is set; if both apply, 174 wins. A
									// nonzero value gets 100 added.
									tmp_dra = soubi_kouka_chk(app,
										tmp_atk_idx, 14);

									if (tmp_idx >= app.btl_ply_max)
									{

										//意志、魂の欠片は2倍
										if (app.btl_mst_zoku[tmp_idx - app.btl_ply_max] == 3)
										{
											tmp_dra = soubi_kouka_chk(app,
												tmp_atk_idx, 187);
										}

										if ((app.btl_chr_flg2[tmp_idx] & 0x80000000) != 0)
										{

											tmp_dra = soubi_kouka_chk(app,
												tmp_atk_idx, 174);

										}

									}

									if (tmp_dra != 0)
									{
										tmp_dra += 100;
									}

									if (btl_tag_energy_chk(app,
										tmp_atk_idx, 0) == KEY_DIR_2)
									{
										tmp_dra += KEY_DIR_ANA_ALL;
									}

									//攻撃相当スキル効果
									if (tmp_dra != 0)
									{
										if ((tmp_idx < app.btl_ply_max) ||
											((app.btl_emy_no[tmp_idx - app.btl_ply_max] != 999) &&
											(app.btl_emy_no[tmp_idx - app.btl_ply_max] != 999) &&
											(app.btl_emy_no[tmp_idx - app.btl_ply_max] != 999) &&
											(app.btl_emy_no[tmp_idx - app.btl_ply_max] != 999)))
										{
											// Pushes the target's action gauge back by tmp_dra
											// percent of a full gauge, which is btl_act_stn_time *
											// KEY_DIR_26. For example, 120 percent against an
											// enemy without btl_esc_flg is halved to 60 percent.
											// The result is capped at a full gauge.
											tmp_val = ((app.btl_act_stn_time * KEY_DIR_26 * tmp_dra) / 100);

											//逆スキルはデメリットなので効きも減らす
											if (tmp_idx >= app.btl_ply_max)
											{

												if (app.btl_esc_flg == false)
												{
													tmp_val = tmp_val / 2;
												}

											}

											app.btl_act_que_time_cnt[tmp_idx] += tmp_val;
											if (app.btl_act_que_time_cnt[tmp_idx] >= (app.btl_act_stn_time * KEY_DIR_26))
											{
												app.btl_act_que_time_cnt[tmp_idx] = (app.btl_act_stn_time * KEY_DIR_26);
											}

											if (japan)
											{
												btl_msg_log_set(app,
													"行動順番を遅らせた", "", 60);
											}
											else
											{
												btl_msg_log_set(app,
													"Delayed turn!", "", 60);
											}
										}
									}

									//ダムドリースチールの処理
									if (srnd(app) % 100 < steal_rate)
									{
										// A steal_rate percent roll applies equipment effect
										// KEY_DIR_26 through dcount_dat_set. It is skipped for
										// targets with bit 0x04000000 in btl_chr_flg.
										if ((app.btl_esc_flg == true) || (tmp_idx < app.btl_ply_max))
										{

											//SP失い系はステルス状態だと発生しない
											if ((app.btl_chr_flg[tmp_idx] & 0x04000000) == 0)
											{
												tmp_dra = soubi_kouka_chk(app,
													tmp_atk_idx, KEY_DIR_26);
												if (tmp_dra != 0)
												{
													dcount_dat_set(app,
														tmp_idx, tmp_dra, 0, 0);
												}
											}

										}
									}

								}
							}
							else
							{

								//ダメージ
								if (tmp_atk_idx < app.btl_ply_max)
								{
									// Damage below 1 is still sent for display, but none of the
									// equipment side effects run.
									app.btl_damage_point = dam_draw_req_sub(app,
										tmp_idx, app.btl_damage_point * -1, pha_tic, hit_type);
								}
								else
								{
									//ここは追撃
									app.btl_damage_point = dam_draw_req_sub(app,
										tmp_idx, app.btl_damage_point * -1, pha_tic + KEY_DIR_16, hit_type);
								}

								pha_tic += 10;
								app.btl_damage_point *= -1;

								app.all_damage_point = app.btl_damage_point;
							}

							//2段ヒット以上なら判定付ける
							if ((hit_cnt + 1) < atk_num)
							{
								// Before each following hit, atk_hit_chk rolls again whether that
								// hit lands.
								atk_hit_chk(app,
									tmp_atk_idx, tmp_idx, 1);

								//当たり判定を保存
								app.nor_atk_hit_flg[tmp_idx] = app.attack_hit_flg;
							}

						}

						if (app.btl_chr_hp[tmp_idx] > 0)
						{
							//リフレクト時は当たり判定強制
							if ((hit_flg == true) && (app.btl_chr_def[tmp_idx] != -1) && (tmp_atk_idx < app.btl_ply_max))
							{
								// A player's hit on a living target with btl_chr_def above -1
								// leaves attack_hit_flg false.
								app.attack_hit_flg = false;
							}

							app.dam_draw_position = 0;
						}

						//通常版
						if (app.btlaniTime != 0)
						{
							// When resolution happened early through atk_hit_draw_flg2, the hit is
							// checked again for the animation that is still running, and popups
							// restart at slot 1.
							app.dam_draw_position = 1;
							atk_hit_chk(app,
								tmp_atk_idx, tmp_idx, 1);

							//当たり判定を保存
							app.nor_atk_hit_flg[tmp_idx] = app.attack_hit_flg;

						}
						else
						{
							//攻撃でのダメージ通知
							if ((tmp_atk_idx < app.btl_ply_max) &&
								((app.btl_chr_flg2[tmp_atk_idx] & 0x00080000) != 0) &&
								(app.btlaniTime == 0))
							{
								// Reports the damage for linked attacks when the player attacker
								// has bit 0x00080000 in btl_chr_flg2.
								renkei_dam_set(app,
									tmp_idx);

							}
						}

						app.Attack_Target = (short)tmp_idx;

						if (tmp_idx >= app.btl_ply_max)
						{
							// For enemy targets, selUse also stores the enemy-table index.
							app.selUse = tmp_idx - app.btl_ply_max;
						}

					}

					if (app.btlaniTime == 0)
					{
						if (app.btl_effect != KEY_DIR_SC_DN)
						{
							if (app.nor_atk_hit_flg[tmp_idx] == true)
							{
								// On the final frame a landed hit starts an 8-frame damage
								// animation, and a miss plays a sound instead. Both are skipped
								// when btl_effect equals KEY_DIR_SC_DN.
								app.dam_ani_time = 8;
							}
							else
							{
								snd_req_sub(app,
									KEY_DIR_26, 1);
							}
						}

						app.btl_pha = KEY_DIR_18;
					}
					break;
			}
		}
	}
}
