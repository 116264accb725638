/*
 * Runs one frame of field control for the lead character and returns 10 only on a frame where
 * ply_main_chg was called, otherwise 0. It first folds on-screen soft-key presses into joy and
 * joyTrg and puts both words back before every return. Several states end the frame early: queued
 * eat_keep entries, move_play_chk, airship gliding and landing, and the top_chg_flg hop. When
 * gctrl_gchr_think returns 0 and HP is positive, it handles arrival triggers, command keys (menus,
 * prompts, portal, party split or swap, talk and action), then works out a direction from keys,
 * touch, ice and auto-walk and moves through gctrl_gchr_move with blocked-move handling. Each path
 * then reaches a damage-floor check that samples four points under the player.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// app carries all per-frame input and character state. Locals declared below are reset on
	/// every call, so nothing but app and the gameSystem statics carries over between frames.
	/// </summary>
	private int gctrl_player_main(gameSystem.GameLib app)
	{
		int result;
		int slipDecrement;
		int talkIdx;
		int actTarget;
		sbyte sliding;
		sbyte pushed;
		sbyte actPending;
		sbyte onFloor;
		// Every return path writes these two values back. Soft-key bits ORed in below, and bits
		// masked or remapped later, therefore last only for this call. joyAdd and joyAddTrg are
		// not saved, so their changes do persist.
		long savedJoy = app.joy;
		long savedJoyTrg = app.joyTrg;
		bool menuSoftKey = false;
		// Soft keys are folded in only when no DEF_KEY_MOVE bit is held. A key that is down sets
		// its bit in both joy and joyTrg, so later code treats it as a fresh press.
		if ((app.joy & gameSystem.DEF_KEY_MOVE) == 0L)
		{
			if (this.IsButtonDownSoftKey(true, 2))
			{
				app.joy |= _KEY_DIR_SOFT1;
				app.joyTrg |= _KEY_DIR_SOFT1;
			}
			if (this.IsButtonDownSoftKey(true, KEY_DIR_6))
			{
				app.joy |= _KEY_DIR_2;
				app.joyTrg |= _KEY_DIR_2;
				// menuSoftKey lets the _KEY_DIR_2 menu branch open even when sys_save[KEY_DIR_ALL]
				// is 0.
				menuSoftKey = true;
			}
			if (this.IsButtonDownSoftKey(this.isEnableFieldButtonPortableCurio, 100))
			{
				app.joy |= _KEY_DIR_3;
				app.joyTrg |= _KEY_DIR_3;
			}
			if (this.IsButtonDownSoftKey(this.isEnableFieldButtonMapEscape, 116))
			{
				// The 512 bit injected here is the key that the riremito prompt branch tests. That
				// branch also needs scr_hensu[KEY_DIR_6] >= 90 and scr_hensu[184] >= 10.
				app.joy |= 512L;
				app.joyTrg |= 512L;
			}
		}
		// Queued eat_keep rows are consumed from the highest index down, one per call, and each
		// one ends the frame. Column 0 picks the item table when 0 and the skill table otherwise.
		// Column 1 is the name index. gameSystem.japan selects the unprefixed tables, otherwise
		// the e_ tables are used. For example, with eat_keep_max 3 row 2 is read and the count
		// drops to 2.
		if (app.eat_keep_max != 0)
		{
			app.scr_hensu[1095] = 0;
			if ((int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1] >= 0)
			{
				if (gameSystem.japan)
				{
					if ((int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 0] == 0)
					{
						app.code_put_work_str[0] = item_nam_tbl[(int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1]];
					}
					else
					{
						app.code_put_work_str[0] = skill_name_tbl[(int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1]];
					}
				}
				else if ((int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 0] == 0)
				{
					app.code_put_work_str[0] = e_item_nam_tbl[(int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1]];
				}
				else
				{
					app.code_put_work_str[0] = e_skill_name_tbl[(int)app.eat_keep_data[(int)(app.eat_keep_max - 1), 1]];
				}
			}
			else
			{
				app.code_put_work_str[0] = string.Empty;
				app.code_put_work_str[1] = string.Empty;
				app.scr_hensu[1095] = 1;
			}
			app.eve_chr_num = 0;
			app.scr_hensu[3] = KEY_DIR_24;
			app.scr_hensu[0] = 1;
			app.eat_keep_max--;
			app.joy = savedJoy;
			app.joyTrg = savedJoyTrg;
			return 0;
		}
		// Clamps ply_next_pos_set_wait to 8, counts it down by one, then floors it at 0. A value
		// of 12 ends this frame as 7, 1 ends as 0, and -3 ends as 0.
		if (app.ply_next_pos_set_wait > 8)
		{
			app.ply_next_pos_set_wait = 8;
		}
		if (app.ply_next_pos_set_wait > 0)
		{
			app.ply_next_pos_set_wait--;
		}
		if (app.ply_next_pos_set_wait < 0)
		{
			app.ply_next_pos_set_wait = 0;
		}
		// Per-frame locals. talkIdx and actTarget use -1 for "none". result stays 0 unless the
		// party swap sets it to 10.
		onFloor = 0;
		actPending = 0;
		pushed = 0;
		sliding = 0;
		talkIdx = (actTarget = -1);
		result = 0;
		slipDecrement = 0;
		this.game_synch_timer += 1L;
		app.map_top_obj_wind = 0;
		app.dmg_yuka_chk = 0;
		if (gameSystem.old_select_out_flg > 0)
		{
			gameSystem.old_select_out_flg = 0;
		}
		// mag_trg_flg is set on the frame select is triggered. On the first later frame with
		// select released in both words, the flag is cleared and mag_trg_cnt counts one completed
		// press, capped at 2. Three press-release cycles leave the count at 2.
		if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L)
		{
			if (gameSystem.mag_trg_flg != 0)
			{
				gameSystem.mag_trg_flg = 0;
				if (++gameSystem.mag_trg_cnt > 1)
				{
					gameSystem.mag_trg_cnt = 2;
				}
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
		{
			gameSystem.mag_trg_flg = 1;
		}
		// chg_key_flgw counts down once per frame. At 0, chg_key_flg is cleared only when
		// chg_not_cnt and last_sepa_cnt are also 0. A negative value clears both at once. After
		// the split branch sets it to 7, the flag can be cleared on the eighth frame.
		if (app.chg_key_flgw == 0L)
		{
			if (app.chg_not_cnt == 0 && (int)app.last_sepa_cnt == 0)
			{
				app.chg_key_flg = 0L;
			}
		}
		else if (app.chg_key_flgw > 0L)
		{
			app.chg_key_flgw -= 1L;
		}
		else
		{
			app.chg_key_flgw = 0L;
			app.chg_key_flg = 0L;
		}
		// now_mov_flg is a countdown that never goes below 0. A positive value shortens the
		// blocked-move wait later in this method.
		if ((int)app.now_mov_flg > 0)
		{
			app.now_mov_flg -= 1;
		}
		else
		{
			app.now_mov_flg = 0;
		}
		if ((int)app.first_suberi_flg > 0)
		{
			app.first_suberi_flg -= 1;
		}
		app.chr_ind_spd = 0;
		app.move_masu_flg = 0;
		// Bits 2 and 128 of scr_hensu[4000] together set move_masu_flg to 2. The same pair later
		// makes ply_sub_num repeat the player's move.
		if ((app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0)
		{
			app.move_masu_flg = 2;
		}
		if ((app.joy & _KEY_DIR_SELECT) == 0L)
		{
			app.select_cnt = 0;
		}
		app.map_rewrite_flg = 1;
		if ((int)app.last_sepa_cnt > 0)
		{
			app.last_sepa_cnt -= 1;
		}
		if ((int)app.ply_next_pos_wait > 0)
		{
			app.ply_next_pos_wait -= 1;
		}
		// plyIdx is rebuilt from scr_hensu[4001] on every frame, and every per-character array
		// below is indexed with it.
		app.plyIdx = (sbyte)app.scr_hensu[4001];
		// One movement step in pixels. The code maps pixels to cells by dividing by 60, so with
		// cel_move_cnt 4 a step is 15 px and four steps cross a cell.
		int cellStep = 60 / cel_move_cnt;
		// inTown starts from town_in_flg and is forced to 1 when chk_ply_spc reports modes 0 or 4.
		// Its only use here is to stop magTrg being armed.
		int inTown = (int)app.town_in_flg;
		if (this.chk_ply_spc(app, (int)app.plyIdx, 0) != 0 || this.chk_ply_spc(app, (int)app.plyIdx, 4) != 0)
		{
			inTown = 1;
		}
		// Both checks end the frame before any input handling, but still restore the saved key
		// words.
		if (this.move_play_chk(app, (int)app.plyIdx))
		{
			app.joy = savedJoy;
			app.joyTrg = savedJoyTrg;
			return result;
		}
		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3)
		{
			app.joy = savedJoy;
			app.joyTrg = savedJoyTrg;
			return result;
		}
		if (app.scr_flg[59] != 0)
		{
			app.scr_flg[59] = 0;
		}
		// This is a one-shot. It records the character already under the player, so the arrival
		// check below does not fire for it on the next step. If that character is the warp
		// character, the warp hit index is recorded and gctrl_chr_idx_search_sub is asked for a
		// different candidate.
		if (app.ply_atr_now_eve_set_flg)
		{
			int foundIdx = this.gctrl_chr_idx_search(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], 4);
			if (foundIdx == app.worp_chr_idx)
			{
				app.now_hit_worp_idx = (short)app.worp_hit_idx;
				foundIdx = this.gctrl_chr_idx_search_sub(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], 4, 1);
			}
			if (foundIdx >= 0)
			{
				app.now_hit_chr_num = (short)foundIdx;
				app.makParCnt = 0;
			}
			app.ply_atr_now_eve_set_flg = false;
		}
		// Airship movement owns the frame while a vertical rate or either target coordinate is
		// nonzero. X is approached first, then Y, one step per frame, and the last step snaps onto
		// the target. For example, with step 15, x 100 and target 130, x goes to 115 and then
		// snaps to 130, clearing the target. A target of 0 looks the same as no target.
		if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0)
		{
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if (app.air_ship_obj_x != 0)
			{
				int diffX = app.air_ship_obj_x - (int)app.gchr_x[(int)app.plyIdx];
				int dist = diffX;
				int step = 60 / cel_move_cnt;
				if (dist < 0)
				{
					dist *= -1;
					step *= -1;
					// Facing is set from the sign of the distance: 2 for decreasing x and 0 for
					// increasing x. A zero distance leaves facing unchanged.
					app.gchr_muki[(int)app.plyIdx] = 2;
				}
				else if (dist > 0)
				{
					app.gchr_muki[(int)app.plyIdx] = 0;
				}
				int newX;
				if (dist <= 60 / cel_move_cnt)
				{
					newX = app.air_ship_obj_x;
					app.air_ship_obj_x = 0;
				}
				else
				{
					newX = (int)app.gchr_x[(int)app.plyIdx] + step;
				}
				app.gchr_x[(int)app.plyIdx] = (app.gchr_object_x[(int)app.plyIdx] = (short)newX);
				// ply_fmov_x holds the same position in 16.16 fixed point (times 65536), so it
				// stays in line with the snapped pixel value.
				app.ply_fmov_x[(int)app.plyIdx] = newX * 65536;
			}
			if (app.air_ship_obj_y != 0)
			{
				int diffY = app.air_ship_obj_y - (int)app.gchr_y[(int)app.plyIdx];
				int dist = diffY;
				int step = 60 / cel_move_cnt;
				if (dist < 0)
				{
					dist *= -1;
					step *= -1;
					// Decreasing y faces 1 and increasing y faces 3.
					app.gchr_muki[(int)app.plyIdx] = 1;
				}
				else if (dist > 0)
				{
					app.gchr_muki[(int)app.plyIdx] = 3;
				}
				int newY;
				if (dist <= 60 / cel_move_cnt)
				{
					newY = app.air_ship_obj_y;
					app.air_ship_obj_y = 0;
				}
				else
				{
					newY = (int)app.gchr_y[(int)app.plyIdx] + step;
				}
				app.gchr_y[(int)app.plyIdx] = (app.gchr_object_y[(int)app.plyIdx] = (short)newY);
				app.ply_fmov_y[(int)app.plyIdx] = newY * 65536;
			}
			// Once both targets are reached, the height offset changes by air_ship_addy. At 0 or
			// below it clamps to 0 and asks airship_oriru_chk. A result of 0 sets the rate to +4,
			// so the craft climbs again. Any other result lands it.
			if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
			{
				app.air_ship_ofy += app.air_ship_addy;
				if (app.air_ship_ofy <= 0)
				{
					app.air_ship_ofy = 0;
					int landCheck = this.airship_oriru_chk(app, 0);
					if (landCheck == 0)
					{
						app.air_ship_addy = 4;
					}
					else
					{
						app.air_ship_addy = 0;
						// scr_flg[KEY_DIR_23] equal to 5 stores the landing point in character
						// slot 3, scr_hensu 245/246 and ride slot 2. Any other value uses slot 2,
						// scr_hensu 243/244 and ride slot 1. Only that second path requests map
						// BGM. Both paths call encounter_init.
						if ((int)app.scr_flg[KEY_DIR_23] == 5)
						{
							app.scr_hensu[3] = KEY_DIR_26;
							app.scr_hensu[0] = 1;
							app.gchr_x[3] = app.gchr_x[(int)app.plyIdx];
							app.scr_hensu[245] = app.gchr_x[3];
							app.gchr_y[3] = app.gchr_y[(int)app.plyIdx];
							app.scr_hensu[246] = app.gchr_y[3];
							this.world_ride_pos_set(app, 2, 0, app.scr_hensu[245]);
							this.world_ride_pos_set(app, 2, 1, app.scr_hensu[246]);
						}
						else
						{
							app.scr_hensu[3] = KEY_DIR_15;
							app.scr_hensu[0] = 1;
							app.gchr_x[2] = app.gchr_x[(int)app.plyIdx];
							app.scr_hensu[243] = app.gchr_x[2];
							app.gchr_y[2] = app.gchr_y[(int)app.plyIdx];
							app.scr_hensu[244] = app.gchr_y[2];
							this.world_ride_pos_set(app, 1, 0, app.scr_hensu[243]);
							this.world_ride_pos_set(app, 1, 1, app.scr_hensu[244]);
							this.map_bgm_req_set(app);
						}
						this.encounter_init(app);
					}
				}
				else if (app.air_ship_ofy >= KEY_DIR_4)
				{
					app.air_ship_ofy = KEY_DIR_4;
					app.air_ship_addy = 0;
				}
			}
			app.joy = savedJoy;
			app.joyTrg = savedJoyTrg;
			return result;
		}
		// Hop animation, counted up once per frame. On ticks up to 3 and from KEY_DIR_SC_UP on,
		// pyon_spd_tbl[5][1] is subtracted from the vertical speed held in gchr_object_z, which is
		// then added to height and floored at 0. Ticks 4 to 11 turn the facing one step per tick,
		// eight steps in all, so it ends where it began.
		if ((int)app.top_chg_flg != 0)
		{
			app.top_chg_flg += 1;
			if ((int)app.top_chg_flg <= 3 || (int)app.top_chg_flg >= KEY_DIR_SC_UP)
			{
				app.gchr_object_z[(int)app.plyIdx] -= pyon_spd_tbl[5][1];
				app.gchr_z[(int)app.plyIdx] += app.gchr_object_z[(int)app.plyIdx];
				if ((int)app.gchr_z[(int)app.plyIdx] <= 0)
				{
					app.gchr_z[(int)app.plyIdx] = 0;
				}
			}
			if ((int)app.top_chg_flg >= 4 && (int)app.top_chg_flg <= 11)
			{
				app.gchr_muki[(int)app.plyIdx] -= 1;
				if ((int)app.gchr_muki[(int)app.plyIdx] < 0)
				{
					app.gchr_muki[(int)app.plyIdx] = 3;
				}
			}
			// On tick 7 the lead member in scr_hensu[1058] moves to the next battle-order slot and
			// wraps to 0 at the party size. With 3 members, order 2 becomes 0 and scr_hensu[269]
			// is taken. image_ptn[1] then follows the new member.
			if ((int)app.top_chg_flg == 7)
			{
				int nextOrder = this.btl_narabi_idx_get(app, app.scr_hensu[1058]) + 1;
				if (nextOrder >= this.player_num_get(app))
				{
					nextOrder = 0;
				}
				app.scr_hensu[1058] = app.scr_hensu[269 + nextOrder];
				app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1058]);
			}
			// The hop ends, and normal control returns, on the first tick that finds height 0.
			// This check runs every tick, not only after the turning ticks.
			if ((int)app.gchr_z[(int)app.plyIdx] == 0)
			{
				app.top_chg_flg = 0;
				app.gchr_object_z[(int)app.plyIdx] = 0;
			}
			app.joy = savedJoy;
			app.joyTrg = savedJoyTrg;
			return result;
		}
		// The default soft-key layout applies only when the player has neither flag bit 1024 nor
		// 2048 and neither the heal nor the riremito prompt is open. sftKeyChg2 becomes 5 under
		// the same scr_hensu thresholds that enable the 512 key. scr_flg[219] zeroes sftKeyChg.
		if ((app.gchr_flg[(int)app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0 && app.riremito_pha == 0)
		{
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_hensu[KEY_DIR_6] >= 90 && app.scr_hensu[184] >= 10)
			{
				app.sftKeyChg2 = 5;
			}
			if (app.scr_flg[219] != 0)
			{
				app.sftKeyChg = 0;
			}
		}
		// -202 equals ~201, and 201 is the four direction bits (1, 8, 64, 128). So any
		// non-direction key, when route_ctrl_init(3) is nonzero, is kept in next_key_trg and the
		// touch destination is cleared.
		if (((app.joy | app.joyTrg) & -202L) != 0L && GSYS.route_ctrl_init(3) != 0)
		{
			app.next_key_trg = app.joyTrg;
			this.ply_next_pos_init(app);
		}
		// The main control path runs only when gctrl_gchr_think returns 0 and the player has HP.
		// Otherwise the final else branch runs instead.
		if (this.gctrl_gchr_think(app, (int)app.plyIdx, 1) == 0 && (int)app.gchr_hp[(int)app.plyIdx] > 0)
		{
			// A key word stored in next_key_trg is replayed once into joy and joyTrg. -1 means
			// nothing is stored.
			if (app.next_key_trg != -1L)
			{
				app.joy = (app.joyTrg = app.next_key_trg);
			}
			app.next_key_trg = -1L;
			if (app.scr_hensu[299] <= 0)
			{
				app.scr_hensu[251] = app.gchr_x[(int)app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[(int)app.plyIdx];
			}
			// -193 equals ~192, so this clears the 64 and 128 flag bits once ply_efe_cnt has gone
			// negative.
			if (app.ply_efe_cnt < 0)
			{
				app.gchr_flg[(int)app.plyIdx] &= -193;
			}
			app.scr_flg[10] = (sbyte)(1 + (int)app.plyIdx);
			app.ply_fal_flg = 0;
			// A pending opening message ends the frame. A value of 1 starts script 4. Any other
			// nonzero value starts KEY_DIR_8 after eve_msg_go_chk. The flag is cleared, so this
			// happens once.
			if (app.iniMesFlg != 0)
			{
				if (app.iniMesFlg == 1)
				{
					app.scr_hensu[3] = 4;
				}
				else
				{
					app.scr_hensu[3] = KEY_DIR_8;
					this.eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				app.joy = savedJoy;
				app.joyTrg = savedJoyTrg;
				return result;
			}
			// onFloor is set only when moving floors exist, ply_status_chk(2) passes and
			// mov_flo_dis_chk reports a positive distance. It later blocks the 16777216 action and
			// clears sftKeyChg2 now.
			if (app.flo_idx_max > 0 && this.ply_status_chk(app, 2))
			{
				int floorDist = this.mov_flo_dis_chk(app, (int)app.plyIdx, 0, 0);
				if (floorDist > 0)
				{
					onFloor = 1;
					app.sftKeyChg2 = 0;
				}
			}
			// ply_fal_flg was cleared a few lines up, so a nonzero value here comes from the calls
			// made since then. It is raised to 2, and scr_hensu[4000] gets SYS_KEY_BUTTON_ON if
			// its bit 2 is clear.
			if (this.map_fal_chk(app, (int)app.plyIdx) != 0)
			{
				if (app.ply_fal_flg != 0)
				{
					app.ply_fal_flg = 2;
					if ((app.scr_hensu[4000] & 2) == 0)
					{
						app.scr_hensu[4000] |= SYS_KEY_BUTTON_ON;
					}
				}
				else
				{
					this.mov_flo_dis_chk(app, (int)app.plyIdx, 0, 0);
				}
			}
			else if (app.ply_fal_flg != 0 || ((int)app.ply_slw_cnt[(int)app.plyIdx] <= 0 && (int)app.scr_flg[KEY_DIR_3] != 0))
			{
				int offsetX = (int)app.gchr_x[(int)app.plyIdx] % (60 / cel_move_cnt);
				int offsetY = (int)app.gchr_y[(int)app.plyIdx] % (60 / cel_move_cnt);
				if (offsetX != 0)
				{
					app.gchr_x[(int)app.plyIdx] = (app.gchr_object_x[(int)app.plyIdx] = (short)(app.gchr_object_x[(int)app.plyIdx] - (short)offsetX));
				}
				if (offsetY != 0)
				{
					app.gchr_y[(int)app.plyIdx] = (app.gchr_object_y[(int)app.plyIdx] = (short)(app.gchr_object_y[(int)app.plyIdx] - (short)offsetY));
				}
			}
			if ((int)app.ply_slw_cnt[(int)app.plyIdx] <= 0 && (int)app.scr_flg[KEY_DIR_3] != 0)
			{
				app.scr_flg[2] = 0;
			}
			// worpWalkOld keeps the value from before this frame's countdown.
			app.worpWalkOld = app.worpWalk;
			// Arrival handling runs once per finished step, when no character is being pushed and
			// bit 4 of player_walk_end_flg is set. Clearing the flag afterwards stops it repeating
			// on the next frame.
			if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
			{
				if (app.worpWalk != 0)
				{
					// worpWalk counts forced steps down by one per arrival. When touch_mov_cel_chk
					// reports a cell, more than 2 remaining steps are cut to 2 first.
					if (this.touch_mov_cel_chk(app, (int)app.plyIdx, 0) != 0 && app.worpWalk > 2)
					{
						app.worpWalk = 2;
					}
					app.worpWalk -= 1;
				}
				app.player_walk_end_flg = 0;
				if ((int)app.gchr_hp[(int)app.plyIdx] <= 0)
				{
					app.joy = savedJoy;
					app.joyTrg = savedJoyTrg;
					return result;
				}
				app.worp_on_flg = 0;
				if (app.ms_lock_cnt > 0)
				{
					talkIdx = -1;
				}
				else
				{
					// Contact lookup in mode 0 along the move direction. For a positive index,
					// vehicle states 2 and 5 accept only character type 11, and every other state
					// rejects type 11. Move type KEY_DIR_3 is always rejected. Index 0 skips this
					// filtering.
					talkIdx = this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], 0);
					if (talkIdx > 0)
					{
						if ((int)app.scr_flg[KEY_DIR_23] != 2 && (int)app.scr_flg[KEY_DIR_23] != 5 && (int)app.gchr_char_type[talkIdx] == 11)
						{
							talkIdx = -1;
						}
						else if (((int)app.scr_flg[KEY_DIR_23] == 2 || (int)app.scr_flg[KEY_DIR_23] == 5) && (int)app.gchr_char_type[talkIdx] != 11)
						{
							talkIdx = -1;
						}
						else if ((int)app.gchr_move_type[talkIdx] == KEY_DIR_3)
						{
							talkIdx = -1;
						}
					}
				}
				// hitIdx keeps the raw hit. The recorded warp and recorded character are
				// suppressed while the player still stands on them. Moving off clears the records,
				// so each trigger fires on entry and not on every frame spent standing there.
				int hitIdx = talkIdx;
				if (talkIdx == app.worp_chr_idx)
				{
					if ((int)app.now_hit_worp_idx == app.worp_hit_idx)
					{
						talkIdx = -1;
					}
				}
				else if (hitIdx < 0 || hitIdx != (int)app.now_hit_chr_num)
				{
					app.now_hit_worp_idx = -1;
				}
				if (talkIdx == (int)app.now_hit_chr_num)
				{
					talkIdx = -1;
				}
				else if (hitIdx < 0 || hitIdx != app.worp_chr_idx || (int)app.now_hit_worp_idx != app.worp_hit_idx)
				{
					app.now_hit_chr_num = -1;
				}
				// bk_talk_id holds the last character that fired. A miss clears it. A hit on that
				// same character, or on one swt_on_off_chr_chk links to it, is dropped, so the
				// player must step off before it fires again.
				if (talkIdx < 0)
				{
					app.bk_talk_id = (short)talkIdx;
					app.makParCnt = 0;
				}
				else
				{
					app.scr_move_flg = 4;
					if (talkIdx == (int)app.bk_talk_id || this.swt_on_off_chr_chk(app, talkIdx, (int)app.bk_talk_id) != 0)
					{
						talkIdx = -1;
					}
				}
				// Dispatch for a new contact. Move type 5 without image 8 is ignored and sets
				// flo_ply_sub_flg to 2 if it is moving. map_floor_chk mode 2 blocks the contact.
				// Move type KEY_DIR_2 starts script 58 with the index in scr_hensu[10]. Anything
				// else runs only if Scr_event_go_chk accepts it.
				if (talkIdx != -1 && talkIdx != (int)app.bk_talk_id)
				{
					app.bk_talk_id = (short)talkIdx;
					if ((int)app.gchr_move_type[talkIdx] == 5 && (int)app.gchr_image_num[talkIdx] != 8)
					{
						if ((int)app.gchr_spd[talkIdx] > 0)
						{
							app.flo_ply_sub_flg = 2;
						}
						app.bk_talk_id = (short)(talkIdx = -1);
					}
					else if (this.map_floor_chk(app, (int)app.plyIdx, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_muki[(int)app.plyIdx], 2) != 0)
					{
						app.bk_talk_id = (short)(talkIdx = -1);
					}
					else
					{
						app.scr_hensu[11] = app.plyIdx;
						if ((int)app.gchr_move_type[talkIdx] == KEY_DIR_2)
						{
							app.scr_hensu[10] = (short)talkIdx;
							app.scr_hensu[3] = 58;
							app.scr_hensu[0] = 1;
						}
						else if (this.Scr_event_go_chk(app, (short)talkIdx))
						{
							app.msg_next_lock = 1;
							app.ply_plt_cnt = 0;
							app.map_name_pha = 0;
							app.jidou_muki = -1;
							if (talkIdx != app.worp_chr_idx)
							{
								// The warp character does not get the suikomi move request, only
								// the event start.
								this.scr_eve_move_suikomi_req(app, talkIdx, (int)app.plyIdx);
							}
						}
						else
						{
							app.bk_talk_id = (short)(talkIdx = -1);
						}
					}
				}
				else if (app.ply_fal_flg == 2)
				{
					if ((app.scr_hensu[4000] & 5) == 4 || (app.scr_hensu[4000] & 8) != 0)
					{
						this.ply_act_init(app, (int)app.plyIdx, 9);
						talkIdx = -2;
					}
				}
				else
				{
					this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 3);
					app.gchr_flg[(int)app.plyIdx] &= -32769;
					if ((int)app.ply_act_flg == -1)
					{
						this.encounter_chk(app);
					}
				}
				// On every fifth arrival not_srip_cnt passes 4, resets, and calls spc_key_set in
				// mode 2.
				app.not_srip_cnt += 1;
				if (app.not_srip_cnt > 4)
				{
					app.not_srip_cnt = 0;
					this.spc_key_set(app, 0L, 0, 2);
				}
				// The cobweb timer is checked at the centre of the character's collision box,
				// which is the position plus half of gchr_atr_size.
				int centerX = (int)(app.gchr_x[(int)app.plyIdx] + app.gchr_atr_size_x[(int)app.plyIdx] / 2);
				int centerY = (int)(app.gchr_y[(int)app.plyIdx] + app.gchr_atr_size_y[(int)app.plyIdx] / 2);
				this.cobweb_timer_chk(app, centerX, centerY);
				this.boots_ctrl(app);
			}
			// Exactly one of three paths runs. The KEY_DIR_SHARP state or a sub jump only clears
			// ply_buf_chk. Otherwise normal input is read when no arrival event claimed the frame
			// (talkIdx -1) and map_effect_mode is 0.
			if ((app.scr_hensu[4000] & KEY_DIR_SHARP) != 0 || (int)app.ply_sub_jmp_flg != 0)
			{
				if ((app.scr_hensu[4000] & KEY_DIR_18) == 0)
				{
					app.ply_buf_chk = 0;
				}
			}
			else if (actPending != 0)
			{
				app.chr_eve_pos_x = app.gchr_x[(int)app.plyIdx];
				app.chr_eve_pos_y = app.gchr_y[(int)app.plyIdx];
				this.ply_act_init(app, (int)app.plyIdx, 11);
			}
			else if (talkIdx == -1 && app.map_effect_mode == 0)
			{
				// Releases the talk flag of the character spoken to last, so it no longer faces
				// the player.
				if (app.gchr_talk_id != -1)
				{
					app.gchr_talk_flg[(int)app.gchr_talk_id] = -1;
					app.gchr_talk_id = -1;
				}
				// A preset gchr_rinsetu_idx is used instead of a lookup. When ply_srp_cnt is 0 and
				// nothing was found along the move direction, the facing direction is tried next.
				if (gameSystem.gchr_rinsetu_idx == -1)
				{
					talkIdx = this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], 1);
				}
				else
				{
					talkIdx = gameSystem.gchr_rinsetu_idx;
				}
				if (app.ply_srp_cnt == 0 && talkIdx == -1)
				{
					talkIdx = this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_muki[(int)app.plyIdx], 1);
				}
				// ship_btn_ctrl gets the talk target, or a fresh lookup in SYS_KEY_BUTTON_ON mode
				// along the move direction when there is none.
				if (talkIdx == -1)
				{
					this.ship_btn_ctrl(app, this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], SYS_KEY_BUTTON_ON));
				}
				else
				{
					this.ship_btn_ctrl(app, talkIdx);
				}
				// Input is read only when the think counter is 0, or tnk_act_chk passes with no
				// push in progress.
				if (app.gchr_think_cnt[(int)app.plyIdx] == 0 || (this.tnk_act_chk(app, (int)app.plyIdx) && app.pshChr == -1))
				{
					// While a looping character runs and the message wait is 3, a select press
					// ends the loop, but only if the character being touched is that same one.
					if (app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						talkIdx = this.chr_touch_chk(app, (int)app.plyIdx, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
						if (talkIdx == app.move_lop_chr)
						{
							this.move_lop_end_set(app, app.move_lop_chr);
						}
						app.genFlg = 0;
					}
					else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && (int)sliding == 0 && (int)app.ply_efe_cnt < 0 && (int)pushed == 0)
					{
						shared_data.sys_window_flg |= KEY_DIR_2;
						// If game_synch_timer moved more than 1 since the last frame that reached
						// here, one extra tick is added. With old 10 and timer 13, the gap is 3
						// and both become 14.
						int synchGap = (int)(this.game_synch_timer - this.game_synch_timer_old);
						if (synchGap > 1)
						{
							this.game_synch_timer += 1L;
						}
						this.game_synch_timer_old = this.game_synch_timer;
						app.genFlg = 0;
						// For player slot 1, either of the 67108864 and 134217728 bits (201326592
						// is their sum) becomes a _KEY_DIR_17 trigger and zeroes
						// ply_nor_skill_button, unless move_add_lock is set.
						if (app.plyIdx == 1 && (app.joyTrg & 201326592L) != 0L && app.move_add_lock == 0)
						{
							app.ply_nor_skill_button = 0;
							app.joyTrg |= _KEY_DIR_17;
						}
						// With sys_save[KEY_DIR_SC_DN] at 0, one key does two jobs. While 67108864
						// is down in any of the four words, both bits are stripped and ply_up_cnt
						// counts. Reaching KEY_DIR_6 while scr_flg[KEY_DIR_23] is 0 injects
						// 16777216 into all four words.
						if (app.sys_save[KEY_DIR_SC_DN] == 0)
						{
							if ((app.joy & 67108864L) != 0L || (app.joyTrg & 67108864L) != 0L || (app.joyAddTrg & 67108864L) != 0L || (app.joyAdd & 67108864L) != 0L)
							{
								app.joy &= -201326593L;
								app.joyTrg &= -201326593L;
								app.joyAddTrg &= -201326593L;
								app.joyAdd &= -201326593L;
								if (app.ply_up_cnt < KEY_DIR_6)
								{
									app.ply_up_cnt += 1;
									if (app.ply_up_cnt == KEY_DIR_6 && app.scr_flg[KEY_DIR_23] == 0)
									{
										app.joy |= 16777216L;
										app.joyTrg |= 16777216L;
										app.joyAddTrg |= 16777216L;
										app.joyAdd |= 16777216L;
									}
								}
							}
							else if (app.ply_up_cnt > 0)
							{
								if (app.plyIdx == 0 && (app.ply_up_cnt < KEY_DIR_6 || app.scr_flg[KEY_DIR_23] != 0))
								{
									app.joyTrg |= 67108864L;
									app.joy |= 67108864L;
								}
								app.ply_up_cnt = 0;
							}
						}
						else
						{
							// With the setting on, 67108864 is stripped, and separate keys take
							// its roles. A 134217728 trigger is remapped to 67108864, and a
							// _KEY_DIR_14 trigger to 16777216.
							app.joy &= -67108865L;
							app.joyTrg &= -67108865L;
							app.joyAddTrg &= -67108865L;
							app.joyAdd &= -67108865L;
							if ((app.joyTrg & 134217728L) != 0L)
							{
								app.joy |= 67108864L;
								app.joyTrg |= 67108864L;
								app.joyAddTrg |= 67108864L;
								app.joyAdd |= 67108864L;
							}
							else if ((app.joyTrg & _KEY_DIR_14) != 0L)
							{
								app.joy |= 16777216L;
								app.joyTrg |= 16777216L;
								app.joyAddTrg |= 16777216L;
								app.joyAdd |= 16777216L;
							}
						}
						// For player 0, select in the scr_hensu[4000] KEY_DIR_SC_UP state loses
						// trigger bit 1024 (-1025 is ~1024) and becomes a 67108864 trigger.
						if (app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && (app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0)
						{
							app.joyTrg &= -1025L;
							app.joyTrg |= 67108864L;
						}
						// The 566231040 bits, which include the swap keys tested further down, are
						// stripped while these states hold, and chg_not_cnt is set to 5. The next
						// lines keep stripping them while the counter is positive and count it
						// down, so the block lasts five frames after the state ends.
						if ((app.scr_hensu[4000] & 76) != 0 || (int)app.ply_act_flg == 3 || (int)app.ply_act_flg == 2 || app.scr_flg[1652] != 0)
						{
							app.joyTrg &= -566231041L;
							app.joyAddTrg &= -566231041L;
							app.joyAdd &= -566231041L;
							app.chg_not_cnt = 5;
						}
						if (app.chg_not_cnt > 0)
						{
							app.joyTrg &= -566231041L;
							app.joyAddTrg &= -566231041L;
							app.joyAdd &= -566231041L;
						}
						if (app.chg_not_cnt > 0)
						{
							app.chg_not_cnt -= 1;
						}
						if (app.movKey == 0 && app.worpWalk == 0 && (app.joy & gameSystem.DEF_KEY_MOVE) == 0L)
						{
							shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
						// When layer_zoom[1] is not 1, the 230144 trigger bits call efe_set and
						// clear pinch_flg, and are removed (-230145 is ~230144) so they do nothing
						// else this frame.
						if (this.layer_zoom[1] != 1f && (app.joyTrg & 230144L) != 0L)
						{
							this.efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
							pinch_flg = 0;
							app.joyTrg &= -230145L;
						}
						// The riremito prompt owns input while open. Keys in joyCnt bits 192 flip
						// selAsk between 0 and 1, because + binds before &, so 1 becomes 0 and 0
						// becomes 1. The 263424 keys either confirm or close the prompt.
						if (app.riremito_pha != 0)
						{
							if ((app.joyCnt & 192L) != 0L)
							{
								this.snd_req_sub(app, KEY_DIR_9, 1);
								app.selAsk = (app.selAsk + 1 & 1);
							}
							else if ((app.joyTrg & 263424L) != 0L)
							{
								shared_data.key_spr_not_draw = 0;
								// A confirm in phase 1 that is not SOFT1 closes the prompt and
								// starts script KEY_DIR_19 when _KEY_DIR_4 is pressed or selAsk is
								// 0. selAsk starts at 1 when the prompt opens, so the default
								// choice just closes it.
								if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.riremito_pha == 1)
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									app.riremito_pha = 0;
									if ((app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0)
									{
										app.scr_hensu[3] = KEY_DIR_19;
										app.scr_hensu[0] = 1;
										app.scr_hensu[7] = 0;
										app.map_rewrite_flg = 1;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										// A negative first entry in map_escape_tbl for the map in
										// scr_hensu[260] marks scr_hensu[264] as 2. Only when 264
										// stays 0 are the last event and talk ids cleared.
										if (this.map_escape_tbl[(int)app.scr_hensu[260]][0] < 0 && app.scr_hensu[264] == 0)
										{
											app.scr_hensu[264] = 2;
										}
										if (app.scr_hensu[264] == 0)
										{
											app.ply_atr_now_eve = -1;
											app.bk_talk_id = -1;
										}
									}
								}
								else
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									app.riremito_pha = 0;
								}
							}
							else if (app.riremito_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L)
							{
								this.snd_req_sub(app, KEY_DIR_10, 1);
								app.riremito_pha = 0;
								shared_data.key_spr_not_draw = 0;
							}
							// Closing restores the default soft keys and sets ply_next_pos_wait to
							// 5.
							if (app.riremito_pha == 0)
							{
								app.sftKeyChg = 2;
								if (app.scr_hensu[KEY_DIR_6] >= 90 && app.scr_hensu[184] >= 10)
								{
									app.sftKeyChg2 = 5;
								}
								app.ply_next_pos_wait = 5;
							}
						}
						else if (app.heal_auto_pha != 0)
						{
							if ((app.joyCnt & 192L) != 0L)
							{
								this.snd_req_sub(app, KEY_DIR_9, 1);
								app.selAsk = (app.selAsk + 1 & 1);
							}
							else if ((app.joyTrg & 263424L) != 0L)
							{
								if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.heal_auto_pha == 1)
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									if ((app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0)
									{
										int healResult = this.hp_auto_heal(app);
										app.heal_auto_pha = 2;
										if (healResult == 1)
										{
											app.heal_auto_pha = 3;
										}
										else if (healResult == 2)
										{
											app.heal_auto_pha = 4;
										}
									}
									else
									{
										app.heal_auto_pha = 0;
									}
								}
								else
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									app.heal_auto_pha = 0;
								}
							}
							else if (app.heal_auto_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L)
							{
								this.snd_req_sub(app, KEY_DIR_10, 1);
								app.heal_auto_pha = 0;
							}
							if (app.heal_auto_pha == 0)
							{
								app.sftKeyChg = 2;
								if (app.scr_hensu[KEY_DIR_6] >= 90 && app.scr_hensu[184] >= 10)
								{
									app.sftKeyChg2 = 5;
								}
								app.ply_next_pos_wait = 5;
							}
						}
						else
						{
							// handled makes a held SOFT1 or _KEY_DIR_2 shut out every later
							// command this frame, even when it is held and not a new press.
							bool handled = false;
							// The SOFT1 menu needs no movKey, no touch destination (both -1) and
							// scr_flg[219] at 0. It opens only on the trigger frame. Position and
							// facing are saved in scr_hensu 294, 295 and 1110.
							if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_SOFT1) != 0L || (app.joyTrg & _KEY_DIR_SOFT1) != 0L) && app.scr_flg[219] == 0)
							{
								handled = true;
								if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									app.mnuFlg = KEY_DIR_18;
									app.sftKeyChg2 = 0;
									app.sftKeyChg = 0;
									app.scr_hensu[7] = 1;
									app.selMnu = 0;
									this.draw_2d_req_init(app);
									this.syuukaku_time_err_chk(app);
									this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
									app.scr_hensu[294] = app.gchr_object_x[(int)app.plyIdx];
									app.scr_hensu[295] = app.gchr_object_y[(int)app.plyIdx];
									app.scr_hensu[1110] = app.gchr_muki[(int)app.plyIdx];
									app.cur_col = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.show_skill_flg = 0;
									app.show_chr_sel = 0;
									app.sub_menu_flg = 0;
									app.item_chg_flg = 0;
									app.player_max = (sbyte)this.player_num_get(app);
									app.map_name_pha = 0;
									app.show_item_sel = 0;
									app.show_quest_sel = 0;
									app.jidou_muki = -1;
									app.genCnt = 0;
									app.menu_act_time = -10;
									// Both halves of menu_move_time count from 5 at their outer
									// end down to 1. Indexes 0 to 4 get 5 to 1, and indexes 9 down
									// to 5 get 5 to 1 as well.
									for (int i = 0; i <= 4; i++)
									{
										app.menu_move_time[i] = 5 - i;
									}
									for (int i = 9; i > 4; i--)
									{
										app.menu_move_time[i] = 5 - (9 - i);
									}
									app.sub_cock_draw_cancel_flg = 0;
									shared_data.key_spr_not_draw = 1;
									this.cock_half_wait_init(app);
									this.ply_next_pos_init(app);
									this.sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
									this.rireki_hen_dat_init(app);
									this.wep_work_err_chk(app);
									app.top_change_menu_flg = 0;
								}
							}
							// The _KEY_DIR_2 menu needs sys_save[KEY_DIR_ALL] or the soft key. It
							// opens on the trigger only when scr_flg[KEY_DIR_1], scr_hensu[261]
							// and btl_jump are all 0. It starts at selMnu 10 and calls
							// menu_save_init.
							if (!handled && app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_2) != 0L && (app.sys_save[KEY_DIR_ALL] != 0 || menuSoftKey))
							{
								handled = true;
								if ((app.joyTrg & _KEY_DIR_2) != 0L && app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && (int)app.btl_jump == 0)
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									app.mnuFlg = KEY_DIR_SHARP;
									app.sftKeyChg2 = 0;
									app.scr_hensu[7] = 1;
									app.scr_hensu[294] = app.gchr_object_x[(int)app.plyIdx];
									app.scr_hensu[295] = app.gchr_object_y[(int)app.plyIdx];
									app.scr_hensu[1110] = app.gchr_muki[(int)app.plyIdx];
									app.selMnu = 10;
									app.selSys = 0;
									app.player_max = (sbyte)this.player_num_get(app);
									app.map_name_pha = 0;
									app.itemIdxSta = 0;
									app.itemIdx = 0;
									app.show_stat_sel = 0;
									app.show_chr = 0;
									app.selGrp = 0;
									app.selCurPos = -1;
									app.selCurSubPos = -1;
									app.item_use_mode = 0;
									app.use_item_num = -1;
									app.use_item_chr = -1;
									app.selEqu = 0;
									app.selUse = 0;
									app.selSubMnu = 0;
									app.jidou_muki = -1;
									app.menu_act_time = -1;
									app.sub_cock_draw_cancel_flg = 0;
									app.scut_save_flg = 1;
									shared_data.key_spr_not_draw = 1;
									this.cock_half_wait_init(app);
									this.draw_2d_req_init(app);
									this.ply_next_pos_init(app);
									this.menu_save_init(app);
									app.sftKeyChg = 0;
								}
							}
							if (!handled)
							{
								if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_3) != 0L)
								{
									// The portal needs at least one of item 371. It opens on the
									// trigger frame, or while the key is held if the current
									// cell's monster group has an entry in map_mayose_dat_tbl.
									// Cells come from pixels divided by map_cel_size.
									// map_portal_pha stops it reopening, and the old gamPha is
									// kept in bk_gamPha.
									if (this.get_have_item_num(app, 371, 0) != 0)
									{
										int monsterGroup = this.monster_group_get(app, (int)(app.gchr_x[(int)app.plyIdx] / (short)app.map_cel_size), (int)(app.gchr_y[(int)app.plyIdx] / (short)app.map_cel_size), 0);
										if ((app.joyTrg & _KEY_DIR_3) != 0L || (monsterGroup != -1 && (int)map_mayose_dat_tbl[monsterGroup * 2] != -1))
										{
											if (app.map_portal_pha == 0)
											{
												this.snd_req_sub(app, KEY_DIR_10, 1);
												app.map_portal_pha = 1;
												app.map_name_pha = 0;
												app.bk_gamPha = app.gamPha;
												app.gamPha = 82;
												app.jidou_muki = -1;
												app.not_flip_cnt = 1;
											}
										}
									}
								}
								else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_21) != 0L)
								{
									if ((app.joyTrg & _KEY_DIR_21) != 0L)
									{
										this.ply_next_pos_init(app);
									}
								}
								else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_20) != 0L)
								{
									// Toggles sys_save[65] between 1 and 2; any other value
									// becomes 1. The first 320 sys_save entries are then written
									// with data_idx_save. This needs a loaded map size and
									// all_img[57].
									if ((int)app.map_size_x != 0 && shared_data.all_img[57] != -1 && (app.joyTrg & _KEY_DIR_20) != 0L)
									{
										this.snd_req_sub(app, KEY_DIR_10, 1);
										if (app.sys_save[65] == 1)
										{
											app.sys_save[65] = 2;
										}
										else
										{
											app.sys_save[65] = 1;
										}
										this.data_idx_save(app, app.sys_save, 0, 0, 320);
									}
								}
								else if (app.movKey == 0 && (app.scr_hensu[4000] & 1) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && (int)app.ply_fal_flg != 2 && (int)app.last_sepa_cnt == 0 && ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L)
								{
									if ((app.scr_hensu[4000] & 2) != 0 && this.chr_dis_get(app, (int)app.plyIdx, (int)app.ply_sub_num, 0) < 60)
									{
										app.scr_hensu[4000] &= -3;
										app.ply_sub_mov_flg = 0;
										app.last_sepa_cnt = 7;
										this.snd_req_sub(app, KEY_DIR_10, 1);
									}
									else if ((app.scr_hensu[4000] & 2) == 0)
									{
										this.ply_act_init(app, (int)app.plyIdx, 8);
										app.gchr_muki[(int)app.ply_sub_num] = 3;
										app.last_sepa_cnt = 7;
										this.snd_req_sub(app, KEY_DIR_10, 1);
									}
									// chg_key_flgw 7 holds chg_key_flg off, and last_sepa_cnt 7
									// blocks a repeat for the next frames.
									app.chg_key_flg = 0L;
									app.chg_key_flgw = 7L;
								}
								else if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L)
								{
									this.snd_req_sub(app, KEY_DIR_9, 1);
									app.magSelFlg = 1;
									this.ply_efe_draw_clr(app);
									app.map_name_pha = 0;
									app.sftKeyChg = 3;
									app.sftKeyChg2 = 0;
									shared_data._selNum = -1;
									shared_data.syswindow_key_on_wait = 1;
									shared_data.sys_window_flg &= -17;
								}
								else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & 512L) != 0L && app.scr_hensu[KEY_DIR_6] >= 90 && app.scr_hensu[184] >= 10)
								{
									if ((app.joyTrg & 512L) != 0L && app.riremito_pha == 0)
									{
										this.snd_req_sub(app, KEY_DIR_10, 1);
										app.riremito_pha = 1;
										app.selAsk = 1;
										this.ply_next_pos_init(app);
										app.sftKeyChg = 3;
										app.sftKeyChg2 = 0;
										app.map_name_pha = 0;
										shared_data.key_spr_not_draw = 1;
									}
								}
								else if (app.movKey == 0 && app.worpWalk == 0 && (int)app.last_sepa_cnt == 0 && ((app.joyAddTrg & 566231040L) == _KEY_DIR_8 || (app.joyAddTrg & 566231040L) == _KEY_DIR_9 || (app.joyAddTrg & 566231040L) == _KEY_DIR_15))
								{
									app.chg_key_flg = 0L;
									app.chg_key_flgw = 5L;
									if ((app.scr_hensu[4000] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1652] == 0)
									{
										// In the falling states (mask 5 giving 4, or bit 8), a
										// 16777216 trigger starts action 9 unless the player is on
										// a moving floor. All four key words are then cleared so
										// nothing else reacts.
										if ((app.joyTrg & 16777216L) != 0L && ((app.scr_hensu[4000] & 5) == 4 || (app.scr_hensu[4000] & 8) != 0))
										{
											if (onFloor == 0)
											{
												app.last_sepa_cnt = 6;
												this.ply_act_init(app, (int)app.plyIdx, 9);
												this.snd_req_sub(app, KEY_DIR_10, 1);
												app.joyTrg = (app.joy = (app.joyAdd = (app.joyAddTrg = 0L)));
											}
										}
										else if ((app.scr_hensu[4000] & 1) == 0)
										{
											// When not joined (bit 1 clear), player 0 swaps with
											// _KEY_DIR_9, player 1 with _KEY_DIR_8, and either
											// with _KEY_DIR_15. continue_flg 2 skips sp_chr_save
											// and sets the longer KEY_DIR_6 cooldown. Returning 10
											// tells the caller a swap happened.
											if ((app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L) || (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L) || (app.joyAddTrg & _KEY_DIR_15) != 0L)
											{
												app.last_sepa_cnt = 6;
												this.ply_main_chg(app);
												if (app.continue_flg != 2)
												{
													this.sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
												}
												else
												{
													app.last_sepa_cnt = KEY_DIR_6;
												}
												app.joyTrg = (app.joy = (app.joyAdd = (app.joyAddTrg = 0L)));
												this.snd_req_sub(app, KEY_DIR_10, 1);
												result = 10;
											}
										}
									}
								}
								else if (app.movKey == 0 && ((app.joyTrg & 2348810240L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && (int)app.ply_next_talk_id == talkIdx && app.gchr_x[(int)app.plyIdx] % 60 == 0 && app.gchr_y[(int)app.plyIdx] % 60 == 0) || app.magTrg != 0 || app.mag_atk_cnt != 0))
								{
									// While zoomed, these keys only cancel the zoom and any touch
									// destination.
									if (this.layer_zoom[1] != 1f)
									{
										this.efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
										pinch_flg = 0;
										if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
										{
											this.ply_next_pos_init(app);
										}
									}
									else
									{
										bool eventStarted = false;
										app.genFlg = 1;
										app.chg_key_flg = 0L;
										app.chg_key_flgw = 5L;
										// A 67108864 trigger by player 0 marks a target of type 3,
										// 8 or 10, or of type 1 without flag 8 and with gchr_dmg
										// -1. The weight's last digit must be nonzero: 23
										// qualifies and 20 does not.
										if ((app.joyTrg & 67108864L) != 0L)
										{
											if (talkIdx != -1 && (int)app.plyIdx == 0 && ((int)app.gchr_char_type[talkIdx] == 3 || (int)app.gchr_char_type[talkIdx] == 8 || (int)app.gchr_char_type[talkIdx] == 10 || ((int)app.gchr_char_type[talkIdx] == 1 && (app.gchr_flg[talkIdx] & 8) == 0 && (int)app.gchr_dmg[talkIdx] == -1)) && (int)app.gchr_weight[talkIdx] % 10 > 0)
											{
												actTarget = talkIdx;
												eventStarted = false;
											}
										}
										else if ((app.joyNowTrg & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && (int)app.ply_next_talk_id == talkIdx))
										{
											app.jidou_muki = -1;
											if (talkIdx != -1 && (int)app.scr_flg[KEY_DIR_23] == 0)
											{
												if (talkIdx != -1 && gameSystem.gchr_rinsetu_idx != -1)
												{
													sbyte spcType = app.gchr_spc_type[gameSystem.gchr_rinsetu_idx];
													if (spcType == 2)
													{
														app.gchr_muki[(int)app.plyIdx] = (sbyte)this.talk_dir_chk(app, (int)app.plyIdx, talkIdx);
													}
													gameSystem.gchr_rinsetu_idx = -1;
												}
												app.scr_hensu[11] = app.plyIdx;
												eventStarted = this.Scr_event_go_chk(app, (short)talkIdx);
												if (eventStarted)
												{
													app.genFlg = 0;
													app.gchr_talk_id = (short)talkIdx;
													app.gchr_talk_flg[talkIdx] = (sbyte)this.talk_dir_chk(app, talkIdx, (int)app.plyIdx);
													// A talk flag of d turns the player to (d + 2) & 3,
													// the opposite side, so 1 gives 3 and 3 gives 1.
													// With no flag, the player faces the target through
													// move_muki_get, but only when move and facing
													// directions differ.
													if ((int)app.gchr_talk_flg[talkIdx] != -1)
													{
														app.gchr_muki[(int)app.plyIdx] = (sbyte)((int)app.gchr_talk_flg[talkIdx] + 2 & 3);
													}
													else if ((int)app.gchr_move_muki[(int)app.plyIdx] != (int)app.gchr_muki[(int)app.plyIdx])
													{
														sbyte faceToward = (sbyte)this.move_muki_get(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_x[talkIdx], (int)app.gchr_y[talkIdx]);
														app.gchr_move_muki[(int)app.plyIdx] = (app.gchr_muki[(int)app.plyIdx] = faceToward);
													}
													app.map_name_pha = 0;
												}
											}
											else if (app.scr_hensu[299] <= 0)
											{
												if ((int)app.scr_flg[KEY_DIR_23] == 0)
												{
													talkIdx = this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], SYS_KEY_BUTTON_ON);
													if (talkIdx == 2 && this.world_flg_ride_map_get(app, 2) != 0)
													{
														app.scr_hensu[3] = KEY_DIR_14;
														app.scr_hensu[0] = 1;
														app.air_ship_ofy = 0;
														app.air_ship_addy = 4;
														app.jidou_muki = -1;
													}
													else if (talkIdx == 3 && this.world_flg_ride_map_get(app, 3) != 0)
													{
														app.scr_hensu[3] = KEY_DIR_25;
														app.scr_hensu[0] = 1;
														app.air_ship_ofy = 0;
														app.air_ship_addy = 4;
														app.jidou_muki = -1;
													}
												}
												else if ((int)app.scr_flg[KEY_DIR_23] == 1)
												{
													if (this.ship_oriru_chk(app) != 0)
													{
														app.scr_hensu[3] = KEY_DIR_13;
														app.scr_hensu[0] = 1;
														// The ship is parked at the player's spot in
														// character slot 1, scr_hensu 253/254 and ride slot
														// 0.
														app.gchr_x[1] = app.gchr_x[(int)app.plyIdx];
														app.scr_hensu[253] = app.gchr_x[1];
														app.gchr_y[1] = app.gchr_y[(int)app.plyIdx];
														app.scr_hensu[254] = app.gchr_y[1];
														this.world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
														this.world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
														app.jidou_muki = -1;
													}
												}
												else if ((int)app.scr_flg[KEY_DIR_23] == 2)
												{
													if (this.airship_oriru_chk(app, 2) != 0)
													{
														this.airship_ori_pos_hosei(app);
														app.air_ship_addy = -4;
														app.jidou_muki = -1;
													}
												}
												else if ((int)app.scr_flg[KEY_DIR_23] == 5 && this.rikka_oriru_chk(app, 2) != 0)
												{
													this.airship_ori_pos_hosei(app);
													app.air_ship_addy = -4;
													app.jidou_muki = -1;
												}
											}
										}
										// With no event and no fall state 2, the action target is
										// ply_act_num when positive, else the target marked above,
										// else ply_sub_num. Only a 67108864 trigger outside slot 1
										// with no magic attack runs ply_act_chk, and a positive
										// kind starts that action.
										if (!eventStarted && (int)app.ply_fal_flg != 2)
										{
											if ((int)app.ply_act_num > 0)
											{
												actTarget = (int)app.ply_act_num;
											}
											else if (actTarget < 0)
											{
												actTarget = (int)app.ply_sub_num;
											}
											if ((app.joyTrg & 67108864L) != 0L && (int)app.plyIdx != 1 && app.mag_atk_cnt == 0)
											{
												int actKind = this.ply_act_chk(app, actTarget);
												if (actKind > 0)
												{
													this.ply_act_init(app, actTarget, actKind);
												}
											}
											app.spCnt = 0;
										}
									}
								}
								else if ((app.gchr_flg[(int)app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0)
								{
									app.genFlg = 1;
									if (app.q_save_flg)
									{
										this.q_save(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_muki[(int)app.plyIdx]);
										app.q_save_flg = false;
									}
								}
							}
						}
					}
					else
					{
						// Movement is still allowed outside the command window. The pending quick
						// save waits until no lock, slide, push or movKey is active.
						app.genFlg = 1;
						if ((app.gchr_flg[(int)app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0 && ((int)sliding == 0 || (int)app.ply_srp_cnt == 0) && (int)pushed == 0 && app.movKey == 0 && app.q_save_flg)
						{
							this.q_save(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], (int)app.gchr_muki[(int)app.plyIdx]);
							app.q_save_flg = false;
						}
					}
					// genFlg 1 is the movement step. It resets the think counter and first reads
					// the speed from chr_mov_spd_get.
					if (app.genFlg == 1)
					{
						app.gchr_think_cnt[(int)app.plyIdx] = 0;
						int moveDir = -1;
						int moveSpeed = this.chr_mov_spd_get(app);
						// If joy has no direction, a direction from chk_real_ana_key is used.
						if ((app.joy & gameSystem.DEF_KEY_MOVE) == 0L && (this.chk_real_ana_key & gameSystem.DEF_KEY_MOVE) != 0L)
						{
							app.joy |= (this.chk_real_ana_key & gameSystem.DEF_KEY_MOVE);
						}
						if ((int)sliding == 0)
						{
							app.ply_srp_cnt = 0;
						}
						// During a forced warp walk, the player keeps moving along the facing and
						// joy_wait is at least 3.
						if (app.worpWalk != 0)
						{
							moveDir = (int)app.gchr_muki[(int)app.plyIdx];
							if (app.joy_wait < 3L)
							{
								app.joy_wait = 3L;
							}
						}
						else if (app.play_lock_cnt == 0 && ((int)sliding == 0 || (int)app.ply_srp_cnt == 0) && (int)pushed == 0 && app.movKey == 0 && pinch_flg == 0 && (app.joy & 50176L) == 0L)
						{
							app.itemIdx = (app.itemIdxSta = 0);
							app.player_walk_end_flg_bk = 0;
							this.chk_ply_spc_ctrl(app);
							shared_data.sys_window_flg |= KEY_DIR_2;
							int touchX;
							int touchY;
							// When the player has not come back to the recorded top_chg spot, the
							// first touch position is used. Once back there, the last touch
							// position is used.
							if (app.top_chg_x != app.gchr_x[(int)app.plyIdx] || app.top_chg_y != app.gchr_y[(int)app.plyIdx])
							{
								touchX = first_touch_pos_x[0];
								touchY = first_touch_pos_y[0];
							}
							else
							{
								touchX = last_touch_pos_x[0];
								touchY = last_touch_pos_y[0];
							}
							int newKeys;
							// newKeys holds direction bits down now but not last frame: old 64 and
							// new 64|1 give 1. When sys_save[KEY_DIR_14] is 1 or less,
							// touch_pos_chg_key can add touch-derived keys and a destination.
							if (app.sys_save[KEY_DIR_14] > 1)
							{
								newKeys = (int)((app.joy ^ app.mov_joy_old) & app.joy & gameSystem.DEF_KEY_MOVE);
							}
							else
							{
								newKeys = (int)((app.joy ^ app.mov_joy_old) & app.joy & gameSystem.DEF_KEY_MOVE);
								this.touch_pos_chg_key(app, ref newKeys, moveSpeed);
								if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
								{
									app.jidou_muki = -1;
								}
							}
							// A tap within KEY_DIR_16 of the player's offset centre records the
							// spot, but only with more than one member. A second tap near the
							// player while still at that spot starts the hop with speed
							// pyon_spd_tbl[5][0]. Any key or destination clears the record.
							if (newKeys != 0 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
							{
								app.top_chg_x = -1;
								app.top_chg_y = -1;
							}
							else
							{
								app.top_chg_flg = 0;
								if (app.top_chg_x != app.gchr_x[(int)app.plyIdx] || app.top_chg_y != app.gchr_y[(int)app.plyIdx])
								{
									if (touchX != -1 && this.player_num_get(app) > 1 && this.get_distance((int)app.gchr_x[(int)app.plyIdx] + KEY_DIR_16, (int)app.gchr_y[(int)app.plyIdx] + KEY_DIR_16, touchX + app.scr_x, touchY + app.scr_y) < KEY_DIR_16)
									{
										app.top_chg_x = app.gchr_x[(int)app.plyIdx];
										app.top_chg_y = app.gchr_y[(int)app.plyIdx];
									}
								}
								else if (touchX != -1)
								{
									if (this.get_distance((int)app.gchr_x[(int)app.plyIdx] + KEY_DIR_16, (int)app.gchr_y[(int)app.plyIdx] + KEY_DIR_16, touchX + app.scr_x, touchY + app.scr_y) < KEY_DIR_16)
									{
										app.top_chg_flg = 1;
										app.gchr_object_z[(int)app.plyIdx] = pyon_spd_tbl[5][0];
									}
									app.top_chg_x = -1;
									app.top_chg_y = -1;
								}
							}
							// The soft button 105, when isEnableChangeFrontCharacter allows it,
							// starts the same hop directly.
							if (this.IsButtonDownSoftKey(this.isEnableChangeFrontCharacter(), 105))
							{
								app.top_chg_flg = 1;
								app.gchr_object_z[(int)app.plyIdx] = pyon_spd_tbl[5][0];
							}
							// While zoomed, any new key or touch clears joy, cancels the zoom and
							// drops the touch destination instead of moving.
							if ((newKeys != 0 || (app.sys_save[KEY_DIR_14] <= 1 && touch_pos_x[0] != -1)) && this.layer_zoom[1] != 1f)
							{
								app.joy = 0L;
								this.efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
								pinch_flg = 0;
								if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
								{
									this.ply_next_pos_init(app);
								}
							}
							else if ((newKeys & gameSystem.DEF_KEY_MOVE) == 0L && (app.joy & gameSystem.DEF_KEY_MOVE) != 0L && (app.mov_joy_old & gameSystem.DEF_KEY_MOVE) == (app.joy & gameSystem.DEF_KEY_MOVE))
							{
								moveDir = app.mov_vec;
							}
							else
							{
								// heldKeys combines keys held on both frames with new ones. Pairs
								// give diagonals: 128+1 gives 5, 128+8 gives 6, 64+1 gives 4, and
								// 64+8 gives 7. ice_yuka_mov_chk may change these when on ice. A
								// single direction is taken from newKeys only: 128 gives 2, 64
								// gives 0, 1 gives 1, and 8 gives 3.
								int heldKeys = (int)((app.mov_joy_old & app.joy | (long)newKeys) & gameSystem.DEF_KEY_MOVE);
								bool onIce = false;
								if (this.ice_yuka_chk(app) != 0)
								{
									onIce = true;
								}
								if ((heldKeys & 128) != 0 && (heldKeys & 1) != 0)
								{
									moveDir = 5;
									if (onIce)
									{
										moveDir = this.ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((heldKeys & 128) != 0 && (heldKeys & 8) != 0)
								{
									moveDir = 6;
									if (onIce)
									{
										moveDir = this.ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((heldKeys & 64) != 0 && (heldKeys & 1) != 0)
								{
									moveDir = 4;
									if (onIce)
									{
										moveDir = this.ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((heldKeys & 64) != 0 && (heldKeys & 8) != 0)
								{
									moveDir = 7;
									if (onIce)
									{
										moveDir = this.ice_yuka_mov_chk(app, moveDir);
									}
								}
								else if ((newKeys & 128) != 0)
								{
									moveDir = 2;
								}
								else if ((newKeys & 64) != 0)
								{
									moveDir = 0;
								}
								else if ((newKeys & 1) != 0)
								{
									moveDir = 1;
								}
								else if ((newKeys & 8) != 0)
								{
									moveDir = 3;
								}
								// Quick save after walking. A step bumps game_q_save_flg and sets
								// the wait to 1. The first still frame counts the wait to 0, and
								// the second still frame saves in mode 3, as long as
								// scr_hensu[261] is 0.
								if (moveDir == -1)
								{
									if (game_q_save_wait > 0L)
									{
										game_q_save_wait -= 1L;
									}
									else if (game_q_save_flg > 0L && app.scr_hensu[261] == 0)
									{
										game_q_save_flg = 0L;
										this.game_save(app, this.now_get_game_time(app), 3);
									}
								}
								else
								{
									game_q_save_flg += 1L;
									game_q_save_wait = 1L;
								}
							}
							// Anything unresolved falls back to key_vect_get on the raw joy word.
							if (moveDir == -1)
							{
								moveDir = this.key_vect_get(app.joy);
							}
							// Saved for the next frame's new-key and repeat-direction checks.
							app.mov_joy_old = (int)app.joy;
							app.mov_vec = (sbyte)moveDir;
						}
						// With sys_save[KEY_DIR_ANA_ALL2] on and no key, the stored auto-walk
						// direction keeps the player moving.
						if (moveDir == -1 && app.sys_save[KEY_DIR_ANA_ALL2] != 0)
						{
							moveDir = (int)app.jidou_muki;
						}
						if (moveDir >= 0)
						{
							// scr_flg[KEY_DIR_2] latches movKey, and movKey then keeps the player
							// moving through the no-direction branch below.
							if ((int)app.scr_flg[KEY_DIR_2] != 0)
							{
								app.movKey = 1;
							}
							app.ply_srp_flg = 0;
							// In fall state 2, diagonals fold onto 0 to 3 by subtracting 4, so 6
							// becomes 2. A KEY_DIR_MENU script state or ply_ent_flg cancels the
							// move in any state.
							if ((int)app.ply_fal_flg == 2)
							{
								if (moveDir > 3)
								{
									moveDir -= 4;
								}
								if ((int)app.scr_hensu[3] == KEY_DIR_MENU || (int)app.ply_ent_flg != 0)
								{
									moveDir = -1;
								}
							}
							else if ((int)app.scr_hensu[3] == KEY_DIR_MENU || (int)app.ply_ent_flg != 0)
							{
								moveDir = -1;
							}
							else if ((int)app.gchr_move_muki[(int)app.plyIdx] != moveDir)
							{
								// A diagonal picks a facing: 4 and 7 face 0, and 5 and 6 face 2.
								// With player_old_mov at 0, a change of direction only turns the
								// player this frame, and the step comes next frame.
								int faceDir = moveDir;
								if (moveDir > 3)
								{
									if (moveDir != 4)
									{
										if (moveDir != 5)
										{
											if (moveDir != 6)
											{
												if (moveDir == 7)
												{
													faceDir = 0;
												}
											}
											else
											{
												faceDir = 2;
											}
										}
										else
										{
											faceDir = 2;
										}
									}
									else
									{
										faceDir = 0;
									}
								}
								app.ply_fmov_muki[(int)app.plyIdx] = (app.gchr_move_muki[(int)app.plyIdx] = (sbyte)moveDir);
								app.gchr_muki[(int)app.plyIdx] = (sbyte)faceDir;
								if (this.player_old_mov == 0)
								{
									moveDir = -1;
									app.movKey = 0;
								}
							}
							// Auto-walk remembers the direction only while there is no touch
							// destination. After a turn-only frame this stores -1.
							if (app.sys_save[KEY_DIR_ANA_ALL2] != 0 && (int)app.ply_next_pos_x == -1 && (int)app.ply_next_pos_y == -1)
							{
								app.jidou_muki = (sbyte)moveDir;
							}
						}
						else
						{
							// Without a direction, a latched movKey, an active slide or a push
							// keeps the player going and marks the frame so ply_srp_cnt counts
							// down at the end. A slide moves along the move direction at twice the
							// step. A latched move uses the facing at one step.
							if (app.movKey == 1 || ((int)sliding != 0 && (int)app.ply_srp_cnt > 0) || (int)pushed != 0)
							{
								app.gchr_flg[(int)app.plyIdx] |= 192;
								slipDecrement = 1;
								if ((int)sliding != 0)
								{
									moveSpeed = 60 / cel_move_cnt;
									moveDir = (int)app.gchr_move_muki[(int)app.plyIdx];
									moveSpeed *= 2;
									if ((int)app.gchr_move_muki[(int)app.plyIdx] <= 3)
									{
										// During a slide, facing snaps to the move direction
										// unless it already matches that direction or its reverse,
										// found with (d + 2) & 3.
										sbyte backDir = (sbyte)((int)(app.gchr_move_muki[(int)app.plyIdx] + 2 & 3));
										if ((int)app.gchr_muki[(int)app.plyIdx] != (int)app.gchr_move_muki[(int)app.plyIdx] && (int)app.gchr_muki[(int)app.plyIdx] != (int)backDir)
										{
											app.gchr_muki[(int)app.plyIdx] = app.gchr_move_muki[(int)app.plyIdx];
										}
									}
								}
								else
								{
									moveDir = (int)app.gchr_muki[(int)app.plyIdx];
									moveSpeed = 60 / cel_move_cnt;
								}
								// mov_srp_chk returns the step it allows, and that step becomes
								// both the cell step and the speed for the move call.
								cellStep = this.mov_srp_chk(app, (int)app.plyIdx, moveSpeed, ((int)sliding != 0) ? 0 : 1);
								moveSpeed = cellStep;
							}
							// No step this frame, so the step and jump counters restart.
							app.gchr_stp_cnt[(int)app.plyIdx] = 0;
							app.ply_jmp_cnt = 0;
						}
						app.scr_hensu[242] = app.gchr_muki[(int)app.plyIdx];
						if (moveDir >= 0)
						{
							// Inside a cobweb, an even speed is halved and an odd one is divided
							// by 3, so 30 becomes 15 and 15 becomes 5.
							if (this.cobweb_ctrl_cnt > 0 && this.cobweb_speed_down_chk(app, (int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]) != -1)
							{
								if (moveSpeed / 2 * 2 == moveSpeed)
								{
									moveSpeed /= 2;
								}
								else
								{
									moveSpeed /= 3;
								}
							}
							app.player_walk_end_flg = 1;
							// Position correction is skipped while falling or sliding, where
							// position comes from those mechanics.
							if (app.ply_fal_flg == 0 && (int)sliding == 0)
							{
								this.ply_pos_correct(app, (int)app.plyIdx, moveSpeed);
							}
							int oldX = (int)app.gchr_x[(int)app.plyIdx];
							int oldY = (int)app.gchr_y[(int)app.plyIdx];
							app.move_add_muki = (sbyte)moveDir;
							// Position before the move, kept so a blocked move can be reverted.
							// gctrl_gchr_move returning 0 sends the result through the checks
							// below.
							int moveRet = this.gctrl_gchr_move(app, (int)app.plyIdx, (sbyte)moveDir, (short)cellStep, 0, moveSpeed, 1);
							if (moveRet == 0)
							{
								// When the move left the position unchanged, spc_key_set runs in
								// mode 4. cntPlayMoveStop counts up, and when it reaches 4
								// chr_height_set runs once. Any real step resets the count.
								if ((int)app.gchr_x[(int)app.plyIdx] == oldX && (int)app.gchr_y[(int)app.plyIdx] == oldY)
								{
									this.spc_key_set(app, 0L, 0, 4);
									if (this.cntPlayMoveStop < 4)
									{
										this.cntPlayMoveStop += 1;
										if (this.cntPlayMoveStop == 4)
										{
											this.chr_height_set(app, (int)app.plyIdx);
										}
									}
								}
								else
								{
									this.cntPlayMoveStop = 0;
								}
								if ((int)app.gchr_x[(int)app.plyIdx] != oldX)
								{
									app.map_top_obj_wind_flg = (sbyte)(moveDir + 1);
								}
								// In touch mode 1, a destination that has kept the player stuck
								// for more than five frames is dropped.
								if (app.sys_save[KEY_DIR_14] == 1 && (int)app.gchr_x[(int)app.plyIdx] == oldX && (int)app.gchr_y[(int)app.plyIdx] == oldY)
								{
									app.ply_next_move_not_cnt += 1;
									if (app.ply_next_move_not_cnt > 5)
									{
										this.ply_next_pos_init(app);
										app.ply_next_move_not_cnt = 0;
									}
								}
								else
								{
									app.ply_next_move_not_cnt = 0;
								}
								// Probe ahead. The object position is copied into gchr_x/y for a
								// mode 99 talk_chk with a speed chosen by direction: 3 steps for 6
								// and 7, otherwise 2. The saved speed is then restored.
								if ((int)app.scr_move_flg == 0)
								{
									if ((int)app.ply_fal_flg != 2 || (int)app.ply_act_flg == 11)
									{
										int savedSpd = (int)app.gchr_spd[(int)app.plyIdx];
										int prevX = (int)app.gchr_x[(int)app.plyIdx];
										app.gchr_x[(int)app.plyIdx] = app.gchr_object_x[(int)app.plyIdx];
										int prevY = (int)app.gchr_y[(int)app.plyIdx];
										app.gchr_y[(int)app.plyIdx] = app.gchr_object_y[(int)app.plyIdx];
										int stepSpd;
										switch (app.move_add_muki)
										{
										case 3:
											stepSpd = (int)(app.gchr_spd[(int)app.plyIdx] = (short)(60 / cel_move_cnt * 2));
											break;
										case 6:
										case 7:
											stepSpd = (int)(app.gchr_spd[(int)app.plyIdx] = (short)(60 / cel_move_cnt * 3));
											break;
										default:
											stepSpd = (int)(app.gchr_spd[(int)app.plyIdx] = (short)(60 / cel_move_cnt * 2));
											break;
										}
										int hitAttr = this.talk_chk(app, (int)app.plyIdx, app.gchr_object_x[(int)app.plyIdx], app.gchr_object_y[(int)app.plyIdx], (sbyte)moveDir, 99);
										app.gchr_spd[(int)app.plyIdx] = (short)savedSpd;
										if (hitAttr >= 0)
										{
											// Attributes up to atrWlk[3] block the move, and the
											// player is pinned at oldX/oldY, including the 16.16
											// copies. The wait is 1 frame while now_mov_flg is
											// positive, else 6 or 7 depending on gameSystem.japan,
											// plus 10 during a special key, then doubled. For
											// example, 6 gives 12.
											if (app.atrWlk[3] > 0 && hitAttr <= app.atrWlk[3])
											{
												int blockWait;
												if ((int)app.now_mov_flg > 0)
												{
													if (gameSystem.japan)
													{
														blockWait = 1;
													}
													else
													{
														blockWait = 1;
													}
												}
												else if (gameSystem.japan)
												{
													blockWait = 6;
												}
												else
												{
													blockWait = 7;
												}
												if (this.spc_key_info(app) != 0)
												{
													blockWait += 10;
												}
												app.gchr_x[(int)app.plyIdx] = (short)oldX;
												app.gchr_y[(int)app.plyIdx] = (short)oldY;
												app.ply_fmov_x[(int)app.plyIdx] = oldX * 65536;
												app.ply_fmov_y[(int)app.plyIdx] = oldY * 65536;
												blockWait *= 2;
												// While ply_hit_mv_cnt is below the wait, the player
												// stays pinned. Above KEY_DIR_SC_UP a random check,
												// or above 6 a plain check, can advance or end the
												// special key, and ending it takes 10 off the count,
												// floored at 0.
												if ((int)app.ply_hit_mv_cnt < blockWait)
												{
													app.ply_hit_mv_cnt += 1;
													if ((int)app.ply_hit_mv_cnt > KEY_DIR_SC_UP && (this.srnd(app) & KEY_DIR_1) == 0)
													{
														if (this.spc_key_info(app) != 0)
														{
															this.spc_key_set(app, 0L, 0, 4);
															if (this.spc_key_info(app) == 0)
															{
																app.ply_hit_mv_cnt -= 10;
															}
															if ((int)app.ply_hit_mv_cnt < 0)
															{
																app.ply_hit_mv_cnt = 0;
															}
														}
													}
													else if ((int)app.ply_hit_mv_cnt > 6 && this.spc_key_info(app) != 0)
													{
														this.spc_key_chk(app);
														if (this.spc_key_info(app) == 0)
														{
															app.ply_hit_mv_cnt -= 10;
														}
														if ((int)app.ply_hit_mv_cnt < 0)
														{
															app.ply_hit_mv_cnt = 0;
														}
													}
													app.gchr_object_x[(int)app.plyIdx] = (short)oldX;
													app.gchr_object_y[(int)app.plyIdx] = (short)oldY;
												}
												else
												{
													// Once the wait runs out, one forced move is made
													// with move_masu_flg temporarily 1, a doubled probe
													// speed as cell step and a single step as speed. The
													// counter then resets.
													app.gchr_object_x[(int)app.plyIdx] = (short)oldX;
													app.gchr_object_y[(int)app.plyIdx] = (short)oldY;
													int savedMasu = (int)app.move_masu_flg;
													app.move_masu_flg = 1;
													moveRet = this.gctrl_gchr_move(app, (int)app.plyIdx, (sbyte)moveDir, (short)(stepSpd * 2), 0, 60 / cel_move_cnt, 1);
													app.move_masu_flg = (sbyte)savedMasu;
													app.ply_hit_mv_cnt = 0;
												}
											}
											else if (app.atrWlk[5] > 0 && hitAttr <= app.atrWlk[5])
											{
												if (app.spc_key_on == 0 && !this.spike_chk(app))
												{
													this.spc_key_set(app, app.joy & gameSystem.DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
												}
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[(int)app.plyIdx] = (short)prevX;
												app.gchr_y[(int)app.plyIdx] = (short)prevY;
											}
											else
											{
												app.ply_hit_mv_cnt = 0;
												app.gchr_x[(int)app.plyIdx] = (short)prevX;
												app.gchr_y[(int)app.plyIdx] = (short)prevY;
											}
										}
										else
										{
											app.ply_hit_mv_cnt = 0;
											app.gchr_x[(int)app.plyIdx] = (short)prevX;
											app.gchr_y[(int)app.plyIdx] = (short)prevY;
											app.mini_map_wait = KEY_DIR_2;
										}
									}
									else
									{
										app.ply_hit_mv_cnt = 0;
									}
								}
								else
								{
									app.ply_hit_mv_cnt = 0;
									if ((int)app.gchr_x[(int)app.plyIdx] != oldX || (int)app.gchr_y[(int)app.plyIdx] != oldY)
									{
										app.mini_map_wait = KEY_DIR_2;
									}
								}
							}
							else
							{
								app.ply_hit_mv_cnt = 0;
							}
							// Joined with bit 128, the sub character makes the same move.
							if ((app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0)
							{
								this.gctrl_gchr_move(app, (int)app.ply_sub_num, (sbyte)moveDir, (short)cellStep, 0, moveSpeed, 1);
							}
						}
						else
						{
							this.cntPlayMoveStop = 0;
						}
						// ply_nor_skill_button counts down by one each movement frame. For player
						// 0 this happens only while ply_nor_skill is 0, and for others whenever it
						// is nonzero.
						if ((app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && (int)app.plyIdx == 0) || (app.ply_nor_skill_button != 0 && (int)app.plyIdx != 0))
						{
							if (app.ply_nor_skill_button > 0)
							{
								app.ply_nor_skill_button -= 1;
							}
						}
					}
				}
			}
			// magTrg lasts one frame. It is set in the other branch below and used by the talk and
			// action check.
			app.magTrg = 0;
			// The damage floor is checked only when the player has settled exactly on the object
			// position and no lock, message or scr_hensu[304] state is active.
			if (app.scr_hensu[304] == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.gchr_x[(int)app.plyIdx] == app.gchr_object_x[(int)app.plyIdx] && app.gchr_y[(int)app.plyIdx] == app.gchr_object_y[(int)app.plyIdx])
			{
				app.dmg_yuka_chk = 2;
			}
			// When scr_hensu[4000] has neither bit 2 nor bit 4, the sub loses flag bits 64 and
			// 128. Slots 0 and 1 pair up by ply_sub_num & 1, so sub 1 pairs with 0. If the partner
			// has flag 8, the sub copies its facing. A slide or push sets the bits again.
			if ((app.scr_hensu[4000] & 6) == 0)
			{
				app.gchr_flg[(int)app.ply_sub_num] &= -193;
				int subIdx = (int)(app.ply_sub_num & 1);
				int otherIdx = (int)(subIdx + 1 & 1);
				if ((app.gchr_flg[otherIdx] & 8) != 0)
				{
					app.gchr_flg[subIdx] |= 192;
					app.gchr_muki[subIdx] = app.gchr_muki[otherIdx];
				}
				if (app.ply_srp_cnt > 0 || (int)pushed != 0)
				{
					app.gchr_flg[(int)app.ply_sub_num] |= 192;
				}
			}
		}
		else
		{
			// When think is busy or HP is 0, a select press after a finished walk outside town
			// arms magTrg for the next frame. The sub can still move on its own through
			// chr_ind_spd, and ship buttons keep updating in a vehicle.
			if (inTown == 0 && (int)app.player_walk_end_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				app.magTrg = 1;
			}
			if (app.chr_ind_spd != 0)
			{
				this.gctrl_gchr_move(app, (int)app.ply_sub_num, (sbyte)app.chr_ind_muki, (short)app.chr_ind_spd, 0, (int)app.chr_ind_spd, 1);
			}
			if (app.scr_flg[KEY_DIR_23] != 0)
			{
				this.ship_btn_ctrl(app, this.talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], SYS_KEY_BUTTON_ON));
			}
		}
		// The slide counter drops by one only on frames that carried momentum.
		if (slipDecrement != 0 && app.ply_srp_cnt > 0)
		{
			app.ply_srp_cnt -= 1;
		}
		// The damage-floor row for this map graphic gives a pattern range in columns 0 and 1, and
		// column 2 is passed to map_ptn_no_get. -1 in column 0 means the map has none. Four points
		// are sampled: corner % 2 adds 0 or KEY_DIR_15 to x, and corner / 2 adds 0 or KEY_DIR_6 to
		// y.
		if (app.dmg_yuka_chk != 0)
		{
			int dmgHit = 0;
			int dmgCelX = 0;
			int dmgCelY = 0;
			int ptnTblIdx = this.gctrl_map_png_idx_get(app);
			int ptnNo = -1;
			if (map_dmg_ptn_tbl[ptnTblIdx, 0] != -1)
			{
				for (int corner = 0; corner < 4; corner++)
				{
					int checkX = (int)app.gchr_x[(int)app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + corner % 2 * KEY_DIR_15;
					int checkY = (int)app.gchr_y[(int)app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + corner / 2 * KEY_DIR_6;
					ptnNo = this.map_ptn_no_get(app, checkX, checkY, map_dmg_ptn_tbl[ptnTblIdx, 2]);
					if (ptnNo >= map_dmg_ptn_tbl[ptnTblIdx, 0] && ptnNo <= map_dmg_ptn_tbl[ptnTblIdx, 1])
					{
						dmgHit = 1;
						dmgCelX = checkX / 60;
						dmgCelY = checkY / 60;
						break;
					}
				}
			}
			if (dmgHit != 0)
			{
				// Damage lands once per tile entered. party_dmg must succeed before the tile's
				// pattern and cell are stored. While a tile is stored, no further damage happens,
				// and it is only checked whether a sample still lies in that cell.
				if (app.yuka_dam_ptn == -1)
				{
					if (this.party_dmg(app, -1, KEY_DIR_1) != 0)
					{
						this.snd_req_sub(app, KEY_DIR_2, 1);
						this.efe_set(app, 1, 1, 1, 2, 0);
						app.yuka_dam_ptn = (short)ptnNo;
						app.yuka_dam_posx = (short)dmgCelX;
						app.yuka_dam_posy = (short)dmgCelY;
					}
				}
				else
				{
					dmgHit = 0;
					for (int corner = 0; corner < 4; corner++)
					{
						int checkX = (int)app.gchr_x[(int)app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + corner % 2 * KEY_DIR_15;
						int checkY = (int)app.gchr_y[(int)app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + corner / 2 * KEY_DIR_6;
						if (app.yuka_dam_posx == checkX / 60 && app.yuka_dam_posy == checkY / 60)
						{
							dmgHit = 1;
							break;
						}
					}
					// Once no sample lies in the stored cell, the record clears and damage can
					// trigger again.
					if (dmgHit == 0)
					{
						app.yuka_dam_posx = -1;
						app.yuka_dam_posy = -1;
						app.yuka_dam_ptn = -1;
					}
				}
			}
			else
			{
				app.yuka_dam_ptn = -1;
				app.yuka_dam_posx = -1;
				app.yuka_dam_posy = -1;
			}
			app.dmg_yuka_chk = 0;
		}
		// Puts back the joy and joyTrg values seen on entry, as every earlier return also does.
		app.joy = savedJoy;
		app.joyTrg = savedJoyTrg;
		return result;
	}
}
