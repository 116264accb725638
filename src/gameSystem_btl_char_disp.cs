/*
 * Draws one battle tick and advances the battle timers that depend on it. Characters are first
 * ordered in app.disp_pri_tbl, with enemies grouped by area and players placed last. That order
 * drives two passes: a 3D/2D drawing pass that picks each character's pattern and registers enemy
 * tap rectangles, then a pass that keeps attached effect objects on their owners. After draw3d_end
 * closes the 3D batch, HP bars and target selection are drawn in 2D. Phase-specific work for
 * btl_pha 4 and KEY_DIR_19 follows, which can change btl_pha, remove enemies or roll extra weapon
 * damage, and the countdown timers are decremented last.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Works on the shared state in app and shared_data and returns nothing. Later steps read
	/// values set earlier in the same call, such as disp_pri_tbl, dispNum, drawX and emyDrawY, so
	/// the order of the blocks matters.
	/// </summary>
	private void btl_char_disp(gameSystem.GameLib app)
	{
		int drawX = 0;
		int drawY = 0;
		int emyDrawY = 0;
		int work = 0;
		int ptn = 0;
		// The queue check runs only outside result and battle-end states, while no scroll offset
		// is active and btl_short_cut_num is below KEY_DIR_2.
		if (!app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < KEY_DIR_2 && (app.ply_stat_draw_flg != 0 || app.btl_pha != 2) && shared_data.btl_scr_ofs_x == 0)
		{
			this.que_tbl_move_chk(app);
		}
		// Cycles through fuyuu_pos_ofs as sysTim advances, so every character using it bobs in
		// step.
		float fuyuuOfs = this.fuyuu_pos_ofs[app.sysTim % KEY_DIR_26];
		int dispNum = 0;
		// With several enemies (or while escaping), enemies are added in pri_tbl order: all
		// enemies whose area equals pri_tbl[0] first, then pri_tbl[1], and so on through six
		// entries. An enemy whose area matches none of them is not drawn.
		if (app.btl_emy_max > 1 || app.btl_esc_flg)
		{
			for (int priIdx = 0; priIdx < 6; priIdx++)
			{
				for (int emy = 0; emy < app.btl_emy_max; emy++)
				{
					if ((int)app.btl_chr_area[app.btl_ply_max + emy] == gameSystem.pri_tbl[priIdx])
					{
						app.disp_pri_tbl[dispNum++] = app.btl_ply_max + emy;
					}
				}
			}
		}
		else
		{
			// A lone enemy needs no sorting and always sits at index btl_ply_max.
			app.disp_pri_tbl[dispNum++] = app.btl_ply_max;
		}
		// Players are appended after all enemies, so they are drawn on top of them.
		for (int ply = 0; ply < app.btl_ply_max; ply++)
		{
			app.disp_pri_tbl[dispNum++] = ply;
		}
		// Characters are placed without the screen offset. It is restored at the set_draw_ofs call
		// after tag_sel_draw.
		this.set_draw_ofs(0f, 0f);
		for (int dispIdx = 0; dispIdx < dispNum; dispIdx++)
		{
			int chr = (int)app.disp_pri_tbl[dispIdx];
			if (chr < app.btl_ply_max)
			{
				// Skips the acting player while efe_chr_draw_flg is set.
				if (shared_data.efe_chr_draw_flg == 0 || (int)app.btl_act_que_tbl[0] != chr)
				{
					int basePtn = (int)app.btl_chr_ptn[chr];
					// A player's 3D object slot comes from scr_hensu[1050 + area]. The same lookup
					// is used by the effect pass below.
					int objIdx = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]];
					this.btl_chr_2d_pos_set(app, chr, objIdx);
					drawX = this.pos_x_get(app, chr, (int)app.btl_chr_down_x[chr]) + shared_data.btl_scr_ofs_x;
					drawY = this.pos_y_get(app, chr, (int)app.btl_chr_down_y[chr]);
					int damNow = this.dam_draw_now_chk(app, chr, 1);
					sbyte damFlash = 0;
					// damFlash is set for a player who has a pending damage display
					// (dam_draw_now_chk mode 0) but none showing now, is not the actor, and when
					// the actor is an enemy or lacks flag bit 8.
					if (app.draw_dam_num_chk && (app.btl_act_que_tbl[0] >= app.btl_ply_max || ((int)app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 8) == 0) && damNow == 0 && this.dam_draw_now_chk(app, chr, 0) != 0 && (int)app.btl_act_que_tbl[0] != chr)
					{
						damFlash = 1;
					}
					// The else-if chain picks the first matching pattern. A forced ptn_chg wins,
					// then current damage (+3), then the actor's own pose (+9), then damFlash
					// (+7), and so on down to the low-HP check.
					if (this.btl_chr_hp_get(app, chr) != 0)
					{
						ptn = basePtn;
						sbyte idleAnim = 0;
						if (app.btl_chr_ptn_chg[chr] != -1)
						{
							ptn = (int)app.btl_chr_ptn_chg[chr];
						}
						else if (damNow != 0)
						{
							ptn = basePtn + 3;
						}
						else if (((int)app.btl_chr_flg[chr] & 4) != 0 && (int)app.btl_act_que_tbl[0] == chr && app.btl_effect == KEY_DIR_1 && ((int)app.btl_chr_flg[chr] & 2) == 0)
						{
							ptn = basePtn + 9;
						}
						else if (damFlash != 0)
						{
							ptn = basePtn + 7;
						}
						else if (((int)app.btl_chr_flg[chr] & 2) != 0)
						{
							this.btl_atk_snd_flg_set(app, chr);
						}
						else if (((int)app.btl_chr_flg[chr] & 2049) != 0)
						{
							ptn = basePtn + 3;
						}
						else if (((int)app.btl_chr_flg[chr] & 268435456) != 0)
						{
							ptn = basePtn + 9;
						}
						else if ((int)app.btl_act_que_tbl[0] < app.btl_ply_max && ((int)app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 8) != 0)
						{
							// The player slides by KEY_DIR_SC_UP for every step btlaniTime has
							// counted down from KEY_DIR_2, while the acting player has flag bit 8.
							drawX += KEY_DIR_SC_UP * (KEY_DIR_2 - app.btlaniTime);
							app.ply_stat_draw_flg = 1;
						}
						else if (app.btl_end_flg)
						{
							ptn = basePtn + 11;
						}
						else if (((int)app.btl_chr_flg[chr] & 4) != 0 && ((int)app.btl_act_que_tbl[0] != chr || !app.act_chr_flg || app.skill_eisyou_flg))
						{
							ptn = basePtn + 8;
						}
						else
						{
							// Low HP means HP below one fifth of max, using integer division. For
							// example, with max 250, 250/5 = 50 > 49, so a player with 49 HP takes
							// basePtn + 10.
							if (((int)app.btl_chr_stat[chr] & 7680) != 0 || (int)(app.btl_chr_hp_max[chr] / 5) > (int)app.btl_chr_hp[chr])
							{
								ptn = basePtn + 10;
							}
							else
							{
								// Only this fallback sets idleAnim, so btl_chr_ani_ctrl runs only
								// for players in none of the special states above.
								ptn = 0;
								idleAnim = 1;
							}
						}
						if (((int)app.btl_chr_flg2[chr] & 4) != 0)
						{
							// Removes last call's bob offset before adding the new one and stores
							// it, so the offset does not build up. For example, going from 0.05 to
							// 0.08 moves the object up by 0.03 in total.
							Vector3 position = gameSystem.GSYS.cobj_data_obj[objIdx].transform.position;
							position.y -= app.kp_add_fuyuu_ofs_y[chr];
							position.y += fuyuuOfs;
							gameSystem.GSYS.cobj_data_obj[objIdx].transform.position = position;
							// Object slot 118 + objIdx is moved opposite to the bob, so it stays
							// still in world space.
							gameSystem.GSYS.cobj_data_obj[118 + objIdx].transform.localPosition = new Vector3(0f, -0.1f - fuyuuOfs, 0f);
							app.kp_add_fuyuu_ofs_y[chr] = fuyuuOfs;
						}
						if (this.btl_flg_chk(app, (int)chr, 33554432, 2) != 0)
						{
							// Undoes the stored shift before applying -0.2 and stores -0.2. The
							// first call moves the object by -0.2 and later calls leave it there.
							Vector3 position2 = gameSystem.GSYS.cobj_data_obj[objIdx].transform.position;
							position2.x -= app.kp_add_mini_ofs_x[chr];
							position2.x -= 0.2f;
							gameSystem.GSYS.cobj_data_obj[objIdx].transform.position = position2;
							app.kp_add_mini_ofs_x[chr] = -0.2f;
						}
						this.g3d_req(gameSystem.GSYS.cobj_data_obj[objIdx]);
						// Slot KEY_DIR_1 + objIdx is an optional second object for the player and
						// is drawn only when present.
						if (gameSystem.GSYS.cobj_data_obj[KEY_DIR_1 + objIdx] != null)
						{
							this.g3d_req(gameSystem.GSYS.cobj_data_obj[KEY_DIR_1 + objIdx]);
						}
						if (idleAnim != 0)
						{
							this.btl_chr_ani_ctrl(app, objIdx, 0);
						}
					}
					else
					{
						// At zero HP the player is still drawn, with __setColor(app, 0), and
						// trans_mode is reset after the request.
						ptn = (int)app.btl_chr_ptn[chr] + KEY_DIR_SC_UP;
						this.__setColor(app, 0);
						this.g3d_req(gameSystem.GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]]);
						app.trans_mode = 0;
					}
				}
			}
			else if (app.btl_short_cut_num < KEY_DIR_2)
			{
				// Enemy 3D objects start at slot 8, so the first enemy (chr == btl_ply_max) uses
				// slot 8.
				this.btl_chr_2d_pos_set(app, chr, 8 + chr - app.btl_ply_max);
				// Anchors at the bottom centre: half the width, scaled by the percentage from
				// emy_draw_rate_get, is subtracted. For example, width 100 at rate 80 gives
				// 50*80/100 = 40 to the left of down_x, plus the table offsets.
				drawX = app.btl_chr_down_x[chr] - (int)(app.btl_chr_width[chr] >> 1) * this.emy_draw_rate_get(app, chr) / 100 + shared_data.btl_scr_ofs_x + this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[chr]][0];
				drawY = app.btl_chr_down_y[chr] - (int)app.btl_chr_height[chr] * this.emy_draw_rate_get(app, chr) / 100 + this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[chr]][1] + KEY_DIR_6;
				int tapW = this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[chr]][2];
				int tapH = this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[chr]][3];
				if (app.btl_chr_hp[chr] > 0)
				{
					ptn = (int)app.btl_chr_ptn[chr];
					emyDrawY = drawY;
					// During target selection (phase 7) a targeted enemy is not drawn here. It is
					// drawn once more after its tap rectangle, with a highlight count.
					if (app.btl_pha != 7 || this.target_set_chk(app, (int)chr) != 1)
					{
						this.emy_draw_ptn_sub(app, (int)chr, (int)ptn, app.btl_chr_img_idx[chr], (int)drawX, (int)emyDrawY, 0, 0);
					}
					// Tap rectangles are registered in phase 2 when sys_save[88] is 0 and the
					// actor lacks flag bit 4, or in phase 7 when sys_save[88] is 1 or
					// tap_key_select is set.
					if ((app.sys_save[88] == 0 && app.btl_pha == 2 && ((int)app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0) || ((app.sys_save[88] == 1 || app.tap_key_select) && app.btl_pha == 7))
					{
						// 100 means "register a tap rectangle". Either condition below switches it
						// to KEY_DIR_ANA_ALL, which leaves this enemy without one.
						int tapMode = 100;
						if (app.btl_com_dat == 3 && (int)app.btl_chr_size[chr] != 2 && this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] >= 4 && this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] <= 6 && (int)app.btl_chr_pos[chr] != 0)
						{
							tapMode = KEY_DIR_ANA_ALL;
						}
						else if (((app.btl_com_dat == 1 || (int)this.skill_data_tbl[app.skillIdxSta][4] == 5) && this.btl_atk_chk(app, chr) == 0) || (app.btl_com_dat != 1 && (int)app.btl_chr_size[chr] != 2 && ((int)this.skill_data_tbl[app.skillIdxSta][4] == 4 || (int)this.skill_data_tbl[app.skillIdxSta][4] == 6) && (int)app.btl_chr_pos[chr] != 0))
						{
							tapMode = KEY_DIR_ANA_ALL;
						}
						// Rectangles also wait for tag_area_draw_wait to reach zero. It is counted
						// down at the end of this method.
						if (app.tag_area_draw_wait <= 0 && tapMode == 100)
						{
							float defScaleX = this.btl_mon_def_size_get(app, chr - app.btl_ply_max, 0) * -1f;
							float defScaleY = this.btl_mon_def_size_get(app, chr - app.btl_ply_max, 1);
							// At or above the negated default X scale, the unscaled rectangle is
							// used, raised by btl_chr_pos_ofsz * 90 pixels. Flag2 bit 33554432
							// moves it down by KEY_DIR_26.
							if (app.btl_chr_scale[chr, 0] >= defScaleX)
							{
								if (((int)app.btl_chr_flg2[chr] & 33554432) != 0)
								{
									this.sys_key_req(KEY_DIR_14 + (int)app.btl_chr_area[chr] - 6, drawX, drawY - (int)(app.btl_chr_pos_ofsz[chr] * 90f) + KEY_DIR_26, (int)app.btl_chr_width[chr] + tapW, (int)app.btl_chr_height[chr] + tapH, 1, 2);
								}
								else
								{
									this.sys_key_req(KEY_DIR_14 + (int)app.btl_chr_area[chr] - 6, drawX, drawY - (int)(app.btl_chr_pos_ofsz[chr] * 90f), (int)app.btl_chr_width[chr] + tapW, (int)app.btl_chr_height[chr] + tapH, 1, 2);
								}
							}
							else
							{
								work = 0;
								if (((int)app.btl_chr_flg2[chr] & 4194304) != 0)
								{
									drawY += this.btl_mon_tap_aera_ofs_tbl[(int)app.btl_chr_img_no[chr]][4];
								}
								if (app.big_emy_flg && ((int)app.monster_dat_tbl[chr - app.btl_ply_max][KEY_DIR_7] & 4096) != 0)
								{
									work -= KEY_DIR_26;
								}
								// Below the default scale the rectangle shrinks around its centre
								// by the scale difference. For example, with a difference of
								// -0.25, width 100 and tapW 20, x moves by -(-25)/2 = +12 and the
								// width becomes 120 - 30 = 90.
								this.sys_key_req(KEY_DIR_14 + (int)app.btl_chr_area[chr] - 6, drawX - (int)((app.btl_chr_scale[chr, 0] - defScaleX) * (float)((int)app.btl_chr_width[chr])) / 2, drawY - (int)((app.btl_chr_scale[chr, 1] - defScaleY) * (float)((int)app.btl_chr_height[chr])) / 2 - (int)(app.btl_chr_pos_ofsz[chr] * 90f) + work, (int)app.btl_chr_width[chr] + tapW + (int)((app.btl_chr_scale[chr, 0] - defScaleX) * (float)((int)app.btl_chr_width[chr] + tapW)), (int)app.btl_chr_height[chr] + tapH + (int)((app.btl_chr_scale[chr, 1] - defScaleY) * (float)((int)app.btl_chr_height[chr] + tapH)), 1, 2);
							}
						}
					}
					if (app.btl_pha == 7 && this.target_set_chk(app, (int)chr) == 1)
					{
						// The highlight index is (sysTim % KEY_DIR_2) >> 2, because % binds
						// tighter than >>. It is reset right after, so other enemy draws are
						// unaffected.
						app.emy_draw_add_cnt = (short)(this.tag_ani[app.sysTim % KEY_DIR_2 >> 2] + 1);
						this.emy_draw_ptn_sub(app, (int)chr, (int)ptn, app.btl_chr_img_idx[chr], (int)drawX, (int)emyDrawY, 0, 1);
						app.emy_draw_add_cnt = 0;
					}
				}
				else if (((int)app.btl_chr_flg[chr] & KEY_DIR_18) != 0)
				{
					// Dead enemies that still have flag KEY_DIR_18 keep being drawn. If
					// double_atk_death_time is 0 or more, it stands in for btldeathTime during
					// this draw, and the saved value is put back below.
					int savedDeathTime = (int)app.btldeathTime;
					if (app.double_atk_death_time >= 0)
					{
						app.btldeathTime = (sbyte)app.double_atk_death_time;
					}
					this.emy_draw_rate_get(app, chr);
					this.emy_draw_ptn_sub(app, (int)chr, (int)ptn, app.btl_chr_img_idx[chr], (int)drawX, (int)emyDrawY, 0, 0);
					app.trans_mode = 0;
					if (app.btldeathTime <= 0)
					{
						// Adding -33 clears bit 32 of both flag words once the timer has run out.
						app.btl_chr_flg[chr] &= -33;
						app.btl_chr_flg3[chr] &= -33;
						// Moves the whole object hierarchy to layer KEY_DIR_6 unless
						// non_jaaku_mon_chk reports nonzero.
						if (this.non_jaaku_mon_chk(app, (int)chr) == 0 && gameSystem.GSYS.cobj_data_obj[8 + chr - app.btl_ply_max] != null)
						{
							Transform[] componentsInChildren = gameSystem.GSYS.cobj_data_obj[8 + chr - app.btl_ply_max].GetComponentsInChildren<Transform>();
							for (int childIdx = 0; childIdx < componentsInChildren.Length; childIdx++)
							{
								componentsInChildren[childIdx].gameObject.layer = KEY_DIR_6;
							}
						}
						app.btldeathTime = 0;
					}
					if (app.double_atk_death_time >= 0)
					{
						app.double_atk_death_time -= 1;
						// In auto battle the substitute timer drops by 7 per call instead of 1. If
						// it goes negative there, the same cleanup as above runs immediately.
						if (app.btl_auto_flg)
						{
							app.double_atk_death_time -= 6;
							if (app.double_atk_death_time < 0)
							{
								app.btl_chr_flg[chr] &= -33;
								app.btl_chr_flg3[chr] &= -33;
								if (this.non_jaaku_mon_chk(app, (int)chr) == 0 && gameSystem.GSYS.cobj_data_obj[8 + chr - app.btl_ply_max] != null)
								{
									Transform[] componentsInChildren2 = gameSystem.GSYS.cobj_data_obj[8 + chr - app.btl_ply_max].GetComponentsInChildren<Transform>();
									for (int childIdx = 0; childIdx < componentsInChildren2.Length; childIdx++)
									{
										componentsInChildren2[childIdx].gameObject.layer = KEY_DIR_6;
									}
								}
							}
						}
						app.btldeathTime = (sbyte)savedDeathTime;
					}
				}
			}
			// btl_ref_draw_time counts down to zero while any of these flag bits is set, resetting
			// trans_mode on each step.
			if (((int)app.btl_chr_flg[chr] & 536879104) != 0 || ((int)app.btl_chr_flg2[chr] & 16384) != 0)
			{
				if (app.btl_ref_draw_time[chr] != 0)
				{
					app.trans_mode = 0;
					app.btl_ref_draw_time[chr] -= 1;
				}
			}
		}
		if (!app.btl_result_flg)
		{
			shared_data.draw_3d_flg = 0;
			this.draw_req_effect(3, 500);
			shared_data.draw_counter = 0;
		}
		// The second pass keeps each attached effect object on its owner while flag bit 4 is set,
		// and asks for its deletion otherwise. btl_efe_obj_id_ijou objects are drawn whenever
		// present.
		for (int dispIdx = 0; dispIdx < dispNum; dispIdx++)
		{
			int chr = (int)app.disp_pri_tbl[dispIdx];
			if (chr < app.btl_ply_max)
			{
				if (app.btl_efe_obj_id[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]] != null)
				{
					if (((int)app.btl_chr_flg[chr] & 4) != 0)
					{
						if (gameSystem.GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]] != null)
						{
							app.btl_efe_obj_id[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]].transform.position = gameSystem.GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]].transform.position;
						}
						this.g3d_req(app.btl_efe_obj_id[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]]);
					}
					else
					{
						this.g3d_del_req(app.btl_efe_obj_id[(int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr]]]);
					}
				}
			}
			else if (app.btl_efe_obj_id_emy[chr - app.btl_ply_max] != null)
			{
				if (((int)app.btl_chr_flg[chr] & 4) != 0)
				{
					if (gameSystem.GSYS.cobj_data_obj[8 + chr - app.btl_ply_max] != null)
					{
						app.btl_efe_obj_id_emy[chr - app.btl_ply_max].transform.position = gameSystem.GSYS.cobj_data_obj[8 + chr - app.btl_ply_max].transform.position;
					}
					this.g3d_req(app.btl_efe_obj_id_emy[chr - app.btl_ply_max]);
				}
				else
				{
					this.g3d_del_req(app.btl_efe_obj_id_emy[chr - app.btl_ply_max]);
				}
			}
			if (app.btl_efe_obj_id_ijou[chr] != null)
			{
				this.g3d_req(app.btl_efe_obj_id_ijou[chr]);
			}
		}
		// The first object is skipped only when scr_hensu[317] is 166 and living_chr_get(app, 1)
		// returns 1 or less.
		if (app.lboss_gokou_id != null && (app.scr_hensu[317] != 166 || this.living_chr_get(app, 1) > 1))
		{
			this.g3d_req(app.lboss_gokou_id);
		}
		if (app.lboss_gokou_id2 != null)
		{
			this.g3d_req(app.lboss_gokou_id2);
		}
		// btlemyTime runs down only while an enemy acts or other_flg bit 8 is set.
		if (app.btlemyTime != 0 && (app.btl_act_que_tbl[0] >= app.btl_ply_max || ((int)app.other_flg & 8) != 0))
		{
			app.btlemyTime -= 1;
		}
		// Everything after draw3d_end is 2D drawing.
		this.draw3d_end();
		for (int emyIdx = app.btl_ply_max; emyIdx < app.btl_chr_max; emyIdx++)
		{
			// HP bars use the same phase-2/phase-7 conditions as the tap rectangles, or always
			// while dam_bar_write_flg is set for that enemy. They are never drawn during
			// btl_start_mov.
			if (!app.btl_start_mov && (app.btl_chr_hp[emyIdx] > 0 || ((int)app.btl_chr_flg[emyIdx] & KEY_DIR_18) != 0) && ((app.btl_pha == 2 && ((int)app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0 && (int)app.btl_act_que_tbl[0] < app.btl_ply_max && app.sys_save[88] == 0) || ((app.sys_save[88] == 1 || app.tap_key_select) && app.btl_pha == 7) || app.dam_bar_write_flg[emyIdx - app.btl_ply_max]))
			{
				this.emy_hp_bar_draw(app, emyIdx);
			}
		}
		if (app.emy_draw_stat_str_chg_tim != 0)
		{
			app.emy_draw_stat_str_chg_tim -= 1;
		}
		this.tag_sel_draw(app);
		this.set_draw_ofs(screen_ofx, screen_ofy);
		if (app.btl_pha == 4)
		{
			int btl_effect = app.btl_effect;
			switch (btl_effect)
			{
			// Effect draw for each target, held back until btl_acm_mov_wait reaches zero.
			case 13:
			case 14:
			case 20:
			{
				if (app.btl_acm_mov_wait == 0)
				{
					work = 0;
					int tagIdx;
					for (tagIdx = 0; tagIdx < app.tag_set_idx_max; tagIdx++)
					{
						if (app.btl_tag_set_tbl[tagIdx] != -1)
						{
							// Attack_Target is set to each target in turn. In counter mode
							// (other_flg bit 8) only btl_counter_use_idx is processed.
							int savedTarget = (int)app.Attack_Target;
							int target = (int)app.btl_tag_set_tbl[tagIdx];
							app.Attack_Target = (short)target;
							if (((int)app.other_flg & 8) != 0 && app.btl_counter_use_idx != (int)app.Attack_Target)
							{
								continue;
							}
							if (((int)app.other_flg & 8) != 0 && this.atk_hani_chg_soubi_chk(app, (int)app.Attack_Target, 1) != 0)
							{
								// The effect is drawn once from every enemy passing zen_tag_chk.
								// btl_act_que_tbl[0] is swapped to that enemy for the call and
								// restored after the loop.
								int savedQue = (int)app.btl_act_que_tbl[0];
								for (int scan = app.btl_ply_max; scan < app.btl_chr_max; scan++)
								{
									if (this.zen_tag_chk(app, (int)scan) != 0)
									{
										app.btl_act_que_tbl[0] = (short)scan;
										this.btl_efe_draw(app, (int)target);
										app.Attack_Target = (short)savedTarget;
									}
								}
								app.btl_act_que_tbl[0] = (short)savedQue;
							}
							else if (((int)app.other_flg & 8) != 0 && this.atk_hani_chg_soubi_chk(app, (int)app.Attack_Target, 0) != 0)
							{
								int savedQue = (int)app.btl_act_que_tbl[0];
								for (int scan = app.btl_ply_max; scan < app.btl_chr_max; scan++)
								{
									// Same column test, (area-6)%3, as the counter's hit test and tag 7 use.
									if (((int)app.btl_chr_area[savedQue] - 6) % 3 == ((int)app.btl_chr_area[scan] - 6) % 3 && this.zen_tag_chk(app, (int)scan) != 0)
									{
										app.btl_act_que_tbl[0] = (short)scan;
										this.btl_efe_draw(app, (int)target);
										app.Attack_Target = (short)savedTarget;
									}
								}
								app.btl_act_que_tbl[0] = (short)savedQue;
							}
							else if (((int)app.other_flg & 8) != 0 && this.atk_hani_chg_soubi_chk(app, (int)app.Attack_Target, 2) != 0)
							{
								// Same as above, but only enemies on the same btl_chr_pos as the
								// actor take part.
								int savedQue = (int)app.btl_act_que_tbl[0];
								for (int scan = app.btl_ply_max; scan < app.btl_chr_max; scan++)
								{
									if ((int)app.btl_chr_pos[scan] == (int)app.btl_chr_pos[savedQue] && this.zen_tag_chk(app, (int)scan) != 0)
									{
										app.btl_act_que_tbl[0] = (short)scan;
										this.btl_efe_draw(app, (int)target);
										app.Attack_Target = (short)savedTarget;
									}
								}
								app.btl_act_que_tbl[0] = (short)savedQue;
							}
							else
							{
								this.btl_efe_draw(app, (int)target);
							}
							// work counts targets that were handled; in counter mode only the
							// counter target counts.
							if (((int)app.other_flg & 8) == 0 || app.btl_counter_use_idx == (int)app.btl_tag_set_tbl[tagIdx])
							{
								work++;
							}
							if (((int)app.other_flg & 8) != 0 && this.atk_hani_chg_soubi_chk(app, app.btl_act_que_tbl[0], -1) != 0)
							{
								app.Attack_Target = (short)savedTarget;
								break;
							}
						}
					}
					// With nothing handled, counter mode picks a new counter target, and normal
					// mode moves to phase KEY_DIR_18.
					if (work == 0)
					{
						if (((int)app.other_flg & 8) != 0)
						{
							if ((int)app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] > 0)
							{
								// The loop has ended, so tagIdx - 1 is the last target entry.
								app.Attack_Target = (app.btl_counter_use_idx = (short)app.btl_tag_set_tbl[tagIdx - 1]);
							}
							else
							{
								// Falls back to the first player with btl_chr_hp_write above zero.
								// If none qualifies, the target stays unchanged.
								for (int plyIdx = 0; plyIdx < app.btl_ply_max; plyIdx++)
								{
									if ((int)app.btl_chr_hp_write[plyIdx] > 0)
									{
										app.Attack_Target = (app.btl_counter_use_idx = (short)plyIdx);
										break;
									}
								}
							}
						}
						else
						{
							app.btl_pha = KEY_DIR_18;
							app.atk_hit_draw_flg = (app.atk_hit_draw_flg2 = false);
						}
					}
					else
					{
						app.atk_hit_draw_flg = (app.atk_hit_draw_flg2 = false);
					}
					// After effect 14 ends, the main character gets animation 4 if a status bit in
					// 48896 is set or HP is below one fifth of max. Otherwise its current
					// animation is ended. A partner in area + 3 (only for areas below 3) gets the
					// same treatment when its slot is not -1.
					if (app.btl_effect == 14 && app.btl_pha == KEY_DIR_18 && ((int)app.other_flg & KEY_DIR_2) == 0)
					{
						int mainChr = this.btl_main_chr_get(app, (int)app.btl_act_que_tbl[0]);
						if (((int)app.btl_chr_stat[mainChr] & 48896) != 0 || (int)app.btl_chr_hp[mainChr] < (int)(app.btl_chr_hp_max[mainChr] / 5))
						{
							this.btl_animation_req(app.scr_hensu[1050 + (int)app.btl_chr_area[mainChr]], 4, 0f, 0);
							if ((int)app.btl_chr_area[mainChr] < 3 && app.scr_hensu[1050 + (int)(app.btl_chr_area[mainChr] + 3)] != -1)
							{
								this.btl_animation_req(app.scr_hensu[1050 + (int)(app.btl_chr_area[mainChr] + 3)], 4, 0f, 0);
							}
						}
						else
						{
							this.obj_ani_end_set(app, (int)app.scr_hensu[1050 + (int)app.btl_chr_area[mainChr]], this.anime_name_tbl[4]);
							if ((int)app.btl_chr_area[mainChr] < 3 && app.scr_hensu[1050 + (int)(app.btl_chr_area[mainChr] + 3)] != -1)
							{
								this.obj_ani_end_set(app, (int)app.scr_hensu[1050 + (int)(app.btl_chr_area[mainChr] + 3)], this.anime_name_tbl[4]);
							}
						}
					}
				}
				else
				{
					// not_flip_cnt is set to 2 on the call where the wait reaches zero.
					app.btl_acm_mov_wait -= 1;
					if (app.btl_acm_mov_wait == 0)
					{
						app.not_flip_cnt = 2;
					}
				}
				break;
			}
			case 21:
			{
				// While btlaniTime runs, the escaping enemy gets flag bit 8 and has its X scale
				// flipped once (btl_chr_vector goes 0 to 1). It is then sent 15 units left along
				// x. In a full escape, every living enemy gets bit 8.
				if (app.btlaniTime != 0)
				{
					if (!app.btl_all_esc_flg)
					{
						if (gameSystem.GSYS.cobj_data_obj[8 + (int)app.btl_act_que_tbl[0] - app.btl_ply_max] != null)
						{
							app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 8;
							if ((int)app.btl_chr_vector[(int)app.btl_act_que_tbl[0]] == 0)
							{
								app.btl_chr_vector[(int)app.btl_act_que_tbl[0]] = 1;
								this.M_postScale(8 + (int)app.btl_act_que_tbl[0] - app.btl_ply_max, app.btl_chr_scale[(int)app.btl_act_que_tbl[0], 0] * -1f, app.btl_chr_scale[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_scale[(int)app.btl_act_que_tbl[0], 2]);
							}
							Vector3 position = gameSystem.GSYS.cobj_data_obj[8 + (int)app.btl_act_que_tbl[0] - app.btl_ply_max].transform.position;
							position.x -= 15f;
							this.btl_chr_trans_req_set(app, (int)app.btl_act_que_tbl[0], position, this.field_of_view, KEY_DIR_16, 0);
						}
					}
					else
					{
						for (int emyIdx = app.btl_ply_max; emyIdx < app.btl_chr_max; emyIdx++)
						{
							if ((int)app.btl_chr_hp[emyIdx] > 0)
							{
								app.btl_chr_flg[emyIdx] |= 8;
							}
						}
					}
				}
				else if (app.btlaniTime == 0)
				{
					if (!app.btl_all_esc_flg)
					{
						// Skills whose data field 9 is 204 widen the range to all enemies. Even
						// then, only the actor and enemies with flag2 bit 131072 are removed.
						int delStart = (int)app.btl_act_que_tbl[0];
						int delEnd = delStart + 1;
						if ((int)this.skill_data_tbl[app.skillIdxSta][9] == 204)
						{
							delStart = app.btl_ply_max;
							delEnd = app.btl_chr_max;
						}
						for (int delIdx = delStart; delIdx < delEnd; delIdx++)
						{
							if ((int)app.btl_chr_hp[delIdx] > 0 && (delIdx == (int)app.btl_act_que_tbl[0] || ((int)app.btl_chr_flg2[delIdx] & 131072) != 0))
							{
								// A command selection that points at the removed enemy is cleared.
								if ((int)app.com_set_selUse == delIdx - app.btl_ply_max)
								{
									app.com_set_selUse = -1;
									app.com_set_area_check = -1;
								}
								if (app.btl_efe_obj_id_ijou[delIdx] != null)
								{
									UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[delIdx]);
									app.btl_efe_obj_id_ijou[delIdx] = null;
									gameSystem.GSYS.res_unload_req_flg = 1;
								}
								app.btl_chr_flg2[delIdx] &= -131073;
								this.area_data_del(app, (int)delIdx);
								app.btl_chr_hp[delIdx] = 0;
								app.btl_chr_hp_write[delIdx] = 0;
								app.btl_chr_flg[delIdx] = 0;
								// The AND keeps only the bits present in the mask and clears all
								// others.
								app.btl_chr_flg2[delIdx] &= 222299136;
								app.btl_chr_flg3[delIdx] = 0;
								app.btl_chr_stat[delIdx] = 0;
								app.btl_chr_alpha[delIdx] = 0;
								this.g3d_col_set_chr(app, (int)app.btl_chr_area[delIdx], (int)app.btl_chr_col[delIdx, 0], (int)app.btl_chr_col[delIdx, 1], (int)app.btl_chr_col[delIdx, 2], 0f, 0);
								this.btl_emy_pos_chg_chk(app);
								this.btl_que_chr_del(app, (int)delIdx);
								app.btl_mst_max -= 1;
								app.btl_chr_death += 1;
							}
						}
						// When only btl_mst_max - takara_num == 0 remain and emy_zenmetu_chk
						// returns 0, the battle moves to phase 5. This break leaves the switch, so
						// the dam_bar_write_flg reset below is skipped.
						if ((int)(app.btl_mst_max - app.takara_num) == 0 && this.emy_zenmetu_chk(app) == 0)
						{
							app.btl_pha = 5;
							app.other_flg |= KEY_DIR_2;
							break;
						}
						if ((int)this.skill_data_tbl[app.skillIdxSta][9] == 204)
						{
							app.btl_pha = 5;
						}
						else
						{
							app.btl_pha = 1;
							app.act_chr_flg = false;
						}
					}
					else
					{
						// A full escape removes every living enemy, marks every
						// kibako_open_chr_flg, and zeroes takara_num before phase 5.
						for (int delIdx = app.btl_ply_max; delIdx < app.btl_chr_max; delIdx++)
						{
							if ((int)app.btl_chr_hp[delIdx] > 0)
							{
								if ((int)app.com_set_selUse == delIdx - app.btl_ply_max)
								{
									app.com_set_selUse = -1;
									app.com_set_area_check = -1;
								}
								if (app.btl_efe_obj_id_ijou[delIdx] != null)
								{
									UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[delIdx]);
									app.btl_efe_obj_id_ijou[delIdx] = null;
									gameSystem.GSYS.res_unload_req_flg = 1;
								}
								this.area_data_del(app, (int)delIdx);
								app.btl_chr_hp[delIdx] = 0;
								app.btl_chr_hp_write[delIdx] = 0;
								app.btl_chr_flg[delIdx] = 0;
								app.btl_chr_flg2[delIdx] &= 222299136;
								app.btl_chr_stat[delIdx] = 0;
								this.btl_emy_pos_chg_chk(app);
								this.btl_que_chr_del(app, (int)delIdx);
								app.btl_mst_max -= 1;
								app.btl_chr_death += 1;
								app.btl_chr_alpha[delIdx] = 0;
								this.g3d_col_set_chr(app, (int)app.btl_chr_area[delIdx], (int)app.btl_chr_col[delIdx, 0], (int)app.btl_chr_col[delIdx, 1], (int)app.btl_chr_col[delIdx, 2], 0f, 0);
							}
						}
						app.btl_pha = 5;
						app.btl_all_esc_flg = false;
						for (int emyIdx = app.btl_ply_max; emyIdx < app.btl_chr_max; emyIdx++)
						{
							app.kibako_open_chr_flg[emyIdx - app.btl_ply_max] = true;
						}
						app.takara_num = 0;
					}
					for (int emyIdx = app.btl_ply_max; emyIdx < app.btl_chr_max; emyIdx++)
					{
						app.dam_bar_write_flg[emyIdx - app.btl_ply_max] = false;
					}
				}
				break;
			}
			case 24:
			{
				// When the countdown reaches zero, phase 5 follows, or phase 2 if btl_ranaway_flg
				// is set.
				if (app.btlaniTime != 0)
				{
					app.btlaniTime -= 1;
				}
				if (app.btlaniTime <= 0)
				{
					if (!app.btl_ranaway_flg)
					{
						app.btl_pha = 5;
					}
					else
					{
						app.btl_pha = 2;
					}
				}
				break;
			}
			default:
			{
				// Runs only while the low two bits of btl_moji_flg are clear.
				if (((int)app.btl_moji_flg & 3) == 0)
				{
					// The extra-damage roll needs no running effect, a player actor whose object
					// slot is below 6, skill field 3 at most 9, and soubi_kouka_chk 217 on the
					// actor.
					if ((app.battle_efe_idx == -1 || (int)shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1) && (int)app.btl_act_que_tbl[0] < app.btl_ply_max && (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] < 6 && (int)this.skill_data_tbl[app.skillIdxSta][3] <= 9 && this.soubi_kouka_chk(app, app.btl_act_que_tbl[0], 217) != 0)
					{
						for (int tagIdx = 0; tagIdx < app.tag_set_idx_max; tagIdx++)
						{
							if (app.btl_tag_set_tbl[tagIdx] >= app.btl_ply_max && !app.tuigeki_chk_flg[(int)app.btl_tag_set_tbl[tagIdx]])
							{
								int efeDelay = 0;
								bool extraDamage = false;
								// tuigeki_chk_flg makes each enemy roll only once until something
								// clears it.
								app.tuigeki_chk_flg[(int)app.btl_tag_set_tbl[tagIdx]] = true;
								int rate = this.get_wep_param_chk(app, app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]], 14);
								// srnd % 100 gives 0 to 99, so a rate of 25 succeeds for 25 of
								// those 100 values. Each hit sets one fa_tuika_dam_flg2 slot.
								if (this.srnd(app) % 100 < rate)
								{
									// Effects play only outside auto battle and when
									// sys_save[KEY_DIR_8] is at least 1. Each later hit starts 10
									// steps after the previous one, through efeDelay.
									if (!app.btl_auto_flg_chg_chk_flg && (int)app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg)
									{
										this.efe_pos_set(app, (int)app.btl_tag_set_tbl[tagIdx], 0);
										app.battle_efe_idx = (short)this.effect_request(KEY_DIR_9, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)app.btl_tag_set_tbl[tagIdx] + 1, KEY_DIR_16, this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[tagIdx]), this.tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[tagIdx]), 0);
									}
									app.fa_tuika_dam_flg2[(int)app.btl_tag_set_tbl[tagIdx] - app.btl_ply_max, 0] = true;
									extraDamage = true;
									efeDelay += 10;
								}
								rate = this.get_wep_param_chk(app, app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]], KEY_DIR_1);
								if (this.srnd(app) % 100 < rate)
								{
									if (!app.btl_auto_flg_chg_chk_flg && (int)app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg)
									{
										this.efe_pos_set(app, (int)app.btl_tag_set_tbl[tagIdx], 0);
										app.battle_efe_idx = (short)this.effect_request(KEY_DIR_25, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)app.btl_tag_set_tbl[tagIdx] + 1, KEY_DIR_16 + efeDelay, this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[tagIdx]), this.tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[tagIdx]), 0);
									}
									app.fa_tuika_dam_flg2[(int)app.btl_tag_set_tbl[tagIdx] - app.btl_ply_max, 1] = true;
									extraDamage = true;
									efeDelay += 10;
								}
								rate = this.get_wep_param_chk(app, app.scr_hensu[1694 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]], KEY_DIR_2);
								if (this.srnd(app) % 100 < rate)
								{
									if (!app.btl_auto_flg_chg_chk_flg && (int)app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg)
									{
										this.efe_pos_set(app, (int)app.btl_tag_set_tbl[tagIdx], 0);
										app.battle_efe_idx = (short)this.effect_request(KEY_DIR_ANA_ALL2, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], (int)app.btl_tag_set_tbl[tagIdx] + 1, KEY_DIR_16 + efeDelay, this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[tagIdx]), this.tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[tagIdx]), 0);
									}
									app.fa_tuika_dam_flg2[(int)app.btl_tag_set_tbl[tagIdx] - app.btl_ply_max, 2] = true;
									extraDamage = true;
								}
								// One log line per target, however many of the three rolls hit.
								// gameSystem.japan selects the Japanese text.
								if (extraDamage)
								{
									if (gameSystem.japan)
									{
										this.btl_msg_log_set2(app, "武器の追加ダメージの効果発動！", KEY_DIR_MAX);
									}
									else
									{
										this.btl_msg_log_set2(app, "Extra damage!", KEY_DIR_MAX);
									}
								}
							}
						}
					}
					int tagCount = 0;
					// skill_kouka_set runs for every valid target. With none, and no effect
					// running, the phase moves to KEY_DIR_18.
					for (int tagIdx = 0; tagIdx < app.tag_set_idx_max; tagIdx++)
					{
						if ((int)app.btl_tag_set_tbl[tagIdx] != -1)
						{
							app.Attack_Target = (short)app.btl_tag_set_tbl[tagIdx];
							this.skill_kouka_set(app, (int)app.Attack_Target);
							tagCount++;
						}
					}
					if (tagCount == 0 && (app.battle_efe_idx == -1 || (int)shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1))
					{
						app.btl_pha = KEY_DIR_18;
					}
				}
				break;
			}
			}
		}
		else if (app.btl_pha == KEY_DIR_19)
		{
			work = 0;
			app.damage_wait = 0;
			for (int tagIdx = 0; tagIdx < app.tag_set_idx_max; tagIdx++)
			{
				// Each target not excluded by ace_shade_chk gets its drain change shown, 10 steps
				// after the previous one. For example, the third shown starts at 20.
				if ((int)app.btl_tag_set_tbl[tagIdx] != -1 && this.ace_shade_chk(app, app.btl_tag_set_tbl[tagIdx], 0) == 0)
				{
					this.stat_chg_draw(app, (int)app.btl_tag_set_tbl[tagIdx], (int)app.btl_chr_drain_damage[(int)app.btl_tag_set_tbl[tagIdx]], work * 10);
					work++;
				}
			}
			if (work == 0)
			{
				app.btl_pha = KEY_DIR_18;
			}
		}
		else if (shared_data.btl_scr_ofs_x == 0)
		{
			int iconIdx;
			// iconIdx stays 4 only when all four stat_icon_draw_time entries are zero.
			for (iconIdx = 0; iconIdx < 4; iconIdx++)
			{
				if (app.stat_icon_draw_time[iconIdx] != 0)
				{
					break;
				}
			}
			if (iconIdx != 4)
			{
				this.set_draw_ofs(0f, 0f);
				this.set_draw_ofs(screen_ofx, screen_ofy);
			}
		}
		if (app.dam_ani_time != 0)
		{
			// Pending damage is looked for in req_dam_tbl for every living character. If it
			// resolves to a player, or a reflect_chk hit sends it back to a player actor,
			// dam_ani_time is zeroed.
			for (int chrIdx = 0; chrIdx < app.btl_chr_max; chrIdx++)
			{
				if (app.btl_chr_hp[chrIdx] > 0)
				{
					int reqIdx;
					for (reqIdx = 0; reqIdx < app.dam_req_idx_max; reqIdx++)
					{
						if (chrIdx == (int)app.req_dam_tbl[reqIdx][0] && (app.req_dam_tbl[reqIdx][2] != 0 || app.req_dam_tbl_num[reqIdx] != 0L))
						{
							break;
						}
					}
					if (reqIdx != app.dam_req_idx_max)
					{
						work = chrIdx;
						if (this.reflect_chk(app, work) != 0)
						{
							work = (int)app.btl_act_que_tbl[0];
						}
						if (work < app.btl_ply_max)
						{
							app.dam_ani_time = 0;
						}
					}
				}
			}
			if (app.dam_ani_time > 0)
			{
				app.dam_ani_time -= 1;
			}
			// Auto battle always cuts the damage animation.
			if (app.btl_auto_flg)
			{
				app.dam_ani_time = 0;
			}
		}
		if (app.btl_pha == 4 || app.btl_pha == KEY_DIR_16)
		{
			// While an enemy's btlemyTime is pending for effect KEY_DIR_10 outside auto battle,
			// all timers below are held.
			if (app.btlemyTime == 0 || app.btl_act_que_tbl[0] < app.btl_ply_max || app.btl_effect != KEY_DIR_10 || app.btl_auto_flg)
			{
				// atk_btl_wait must reach zero before btlaniTime and btlaniTime2 start counting.
				if (app.atk_btl_wait != 0)
				{
					app.atk_btl_wait -= 1;
				}
				else
				{
					if (app.btlaniTime > 0)
					{
						app.btlaniTime -= 1;
						if (app.kaiwa_flg)
						{
							if (app.btl_auto_flg)
							{
								app.btlaniTime -= 1;
							}
							// In dialogue, the select trigger skips the rest once at least
							// KEY_DIR_6 steps have passed since startbtlaniTime. A negative value
							// from the auto double decrement is clamped to 0.
							if (((int)(app.startbtlaniTime - app.btlaniTime) >= KEY_DIR_6 && (app.joyTrg & _KEY_DIR_SELECT) != 0L) || app.btlaniTime < 0)
							{
								app.btlaniTime = 0;
							}
						}
					}
					// btlaniTime2 stops at -1.
					if (app.btlaniTime2 > -1)
					{
						app.btlaniTime2 -= 1;
					}
				}
			}
		}
		if (app.tag_area_draw_wait > 0)
		{
			app.tag_area_draw_wait -= 1;
		}
		if (app.learning_msg_wait > 0)
		{
			app.learning_msg_wait -= 1;
		}
	}
}
