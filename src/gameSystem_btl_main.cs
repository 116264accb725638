using UnityEngine;
using System;

/// <summary>
/// The battle loop (btl_main) and the battle set-up and action set-up methods it and the AI
/// call.
///
/// btl_pha, as the callers read and write it:
///   0  start: the party walks in and the start messages play.
///   5  next actor: the finished actor goes back in the queue, the next one starts its turn.
///   2  party command panel (btl_cock_draw draws it).
///   8  opening the skill (selBtl 2) or item (selBtl 1) list; 9 the list is open.
///   6  picking an ally, 7 picking an enemy (ret_btl_pha keeps where to go back).
///   4  an action plays (btl_char_disp resolves it and moves on to 32).
///   32 (KEY_DIR_18) the action has played: waits for the numbers, then btl_act_end applies
///      the damage and goes back to 5.
///   33 (KEY_DIR_19) drain shares are drawn (btl_char_disp), then 32.
///   1  an enemy fled (btl_char_disp): ends the action like 32.
///   49 (KEY_DIR_MOVE) "Flee from battle?"; 15 (KEY_DIR_1) the escape plays (btl_escape_set);
///   16 (KEY_DIR_2) the party got away.
///   38 (KEY_DIR_24) a help chart is up (btl_chart_draw returns to kepp_btl_pha).
///   19 (KEY_DIR_5) result screen (btl_pha_result_ini_set, drawn by btl_draw_result).
/// A lost battle goes to game phase 38 (pha_btl_game_over); a finished one to 47.
/// </summary>
public partial class gameSystem
{
	//==============================================================
	// Main loop
	//==============================================================

	private void btl_main(GameLib app)
	{
		// Death fade of a beaten enemy (btl_char_disp draws it while the flag is set).
		if (app.btldeathTime > 0) {
			app.btldeathTime--;
		}
		if (app.command_ini_wait_time > 0) {
			app.command_ini_wait_time--;
		}
		// The auto button stays hidden for a moment after it was pressed (btl_cock_draw).
		if (app.auto_chg_wait > 0) {
			app.auto_chg_wait--;
		}

		// The auto button registered by the cockpit last frame.
		btlm_auto_key_chk(app);

		switch (app.btl_pha) {
		case 0:
			btlm_start_ctrl(app);
			break;
		case 5:
			btlm_next_act(app, false);
			break;
		case 2:
			btlm_com_ctrl(app);
			break;
		case 8:
		case 9:
			btlm_menu_ctrl(app);
			break;
		case 6:
		case 7:
			btlm_tag_ctrl(app);
			break;
		case 4:
			// The action plays: btl_char_disp resolves it and moves on to 32 (or 5/1).
			break;
		case 32:	// KEY_DIR_18
		case 1:
			btlm_act_end_wait(app);
			break;
		case 49:	// KEY_DIR_MOVE
			btlm_esc_ask_ctrl(app);
			break;
		case 15:	// KEY_DIR_1
			btl_escape_set(app, 0);
			break;
		case 16:	// KEY_DIR_2
			btlm_esc_end(app);
			break;
		case 19:	// KEY_DIR_5
			btlm_result_ctrl(app);
			break;
		default:
			// 33 and 38 are run by btl_char_disp and btl_chart_draw.
			break;
		}
	}

	/// <summary>
	/// The auto button (drawn with key code b_key_tbl[1][1]: on the command panel, and while auto
	/// battle runs) switches auto battle. The change is kept in btl_auto_flg_keep, which
	/// btl_data_ini copies at every turn.
	/// </summary>
	private void btlm_auto_key_chk(GameLib app)
	{
		if (!isDrawAutoButton || app.scr_hensu[317] == 150) {
			return;
		}
		if (!btlm_key_on(app, b_key_tbl[1][1])) {
			return;
		}
		bool bak = app.btl_auto_flg;
		app.btl_auto_flg_keep = !app.btl_auto_flg_keep;
		if (app.btl_pha == 2 || app.btl_pha == 5 || !app.btl_auto_flg_keep) {
			// Switching off acts at once, and so does switching on between turns or on the
			// command panel (the fighter there then acts by itself); during an action the switch
			// on waits for the next turn.
			app.btl_auto_flg = app.btl_auto_flg_keep;
		}
		if (bak != app.btl_auto_flg) {
			btl_auto_motion_chg(app);
		}
		app.auto_chg_wait = 10;
		snd_req_sub(app, KEY_DIR_10, 1);
		app.joyTrg &= ~(1L << b_key_tbl[1][1]);
		app.not_flip_cnt = 2;
	}

	/// <summary>
	/// True when the touch area registered with sys_key_req code `code` was released this
	/// frame.
	/// </summary>
	private bool btlm_key_on(GameLib app, int code)
	{
		return code > 0 && (app.joyTrg & (1L << code)) != 0L;
	}

	//==============================================================
	// 0: start
	//==============================================================

	private void btlm_start_ctrl(GameLib app)
	{
		// The party walks in from the right for btl_start_mov_wait frames.
		if (app.btl_start_mov) {
			if (app.btl_start_mov_wait > 0) {
				app.btl_start_mov_wait--;
				return;
			}
			app.btl_start_mov = false;
		}
		// The status bar slides in and the first-strike / ambush message is read.
		if (app.command_ini_wait_time > 0 || (app.moji_time > 0 && app.btl_retry_flg == 0)) {
			return;
		}
		// A retried battle has started again; from here it runs like any other.
		app.btl_retry_flg = 0;
		btlm_next_act(app, true);
	}

	//==============================================================
	// 5: next actor
	//==============================================================

	/// <summary>
	/// Ends the turn of the queue head and starts the next one. first is set for the opening
	/// turn, when the head has not acted yet.
	/// </summary>
	private void btlm_next_act(GameLib app, bool first)
	{
		// A beaten enemy fades out first.
		if (app.btldeathTime > 0) {
			return;
		}
		// Messages of the last action (steals, box contents) are read out first.
		if (!first && btlm_msg_wait(app)) {
			return;
		}
		// Revived from the game-over screen: q_select marks the front row with flg3 bit 128.
		for (int m = 0; m < leader_num_get(app) && m < app.btl_ply_max; m++) {
			if ((app.btl_chr_flg3[m] & 128) != 0) {
				app.btl_chr_flg3[m] &= ~128;
				if (app.btl_chr_hp[m] <= 0) {
					revival_set(app, m, 100);
				} else {
					app.btl_chr_hp[m] = app.btl_chr_hp_write[m] = app.btl_chr_hp_max[m];
				}
			}
		}
		if (btlm_end_chk(app)) {
			return;
		}

		// A stored two-part command (two-input mode, or a support) runs its next part.
		if (app.bcombo_ply_flg) {
			if (app.bcombo_num_idx < app.bcombo_num_max) {
				int k = app.bcombo_num_idx;
				app.bcombo_num_idx++;
				btl_data_ini(app);
				btlm_cmd_exec(app, k);
				return;
			}
			app.bcombo_ply_flg = false;
			app.koudou_nyuuryoku_idx = 0;
			// The partner acted in the leader's turn; the leader gets its queue slot back, and
			// the turn counts as the leader's, so the queue moves on.
			app.now_turn_chr = app.btl_act_que_tbl[0] = app.main_koudou_data[0, 0];
			btl_main_char_cmd_reset(app);
		}

		// A skill prepared in the last action is let off now, in the same turn.
		int head = app.btl_act_que_tbl[0];
		if (!first && app.btl_chr_hp[head] > 0 && (app.btl_chr_flg[head] & 4) != 0 && btlm_skill_pending(app, head)) {
			btl_data_ini(app);
			btlm_skill_act_set(app, head, app.btl_chr_skill[head], app.btl_chr_skill_tag[head]);
			return;
		}

		if (!first) {
			// A partner (back row) acts in its leader's turn and has no queue slot of its own;
			// the slot goes back to the leader before the queue moves on.
			int hd = app.btl_act_que_tbl[0];
			if (hd < app.btl_ply_max && app.btl_chr_area[hd] >= 3 && app.btl_short_cut_num < KEY_DIR_2) {
				int ld = btl_area_chr_get(app, app.btl_chr_area[hd] - 3);
				if (ld >= 0) {
					app.btl_act_que_tbl[0] = (short)ld;
				}
			}
			app.koudou_nyuuryoku_idx = 0;
			btlm_que_rotate(app);
		} else {
			btlm_que_time_adv(app);
		}
		int idx = app.btl_act_que_tbl[0];
		if (app.btl_chr_max - app.btl_chr_death <= 0 || app.btl_chr_hp[idx] <= 0) {
			// Nobody can act (everyone left is down): let the end check decide next frame.
			return;
		}

		btl_data_ini(app);
		app.btl_start_mov = false;
		app.ret_btl_pha_idx = 0;
		app.tap_key_select = false;
		app.act_chr_flg = false;
		app.btl_menu_move_set_flg = false;
		btl_target_reset(app);

		// Statuses wear off at the start of the fighter's own turn.
		btlm_stat_turn(app, idx);

		// A prepared skill (two-input mode keeps the skill in btl_chr_skill with flag 4).
		if ((app.btl_chr_flg[idx] & 4) != 0) {
			btlm_skill_act_set(app, idx, app.btl_chr_skill[idx], app.btl_chr_skill_tag[idx]);
			return;
		}
		// Asleep, paralysed and the like lose the turn.
		if (btl_stat_chk(app, idx, 9216) != 0) {
			if (idx < app.btl_ply_max) {
				btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[1050 + app.btl_chr_area[idx]]), japan ? "は動けない！" : " cannot move!", 40);
			} else {
				btl_msg_log_set(app, emy_name_get(app, idx), japan ? "は動けない！" : " cannot move!", 40);
			}
			app.btl_pha = 32;	// KEY_DIR_18
			return;
		}

		if (idx < app.btl_ply_max) {
			semi_auto_msg_get(app, idx);
			if (app.btl_auto_flg || berserker_chk(app, idx) != 0) {
				btlm_auto_act(app, idx);
			} else {
				// Command input. The help chart is shown first where one is due.
				app.btl_pha = 2;
				app.btl_com_pha = 0;
				app.btl_menu_move_time = 6;
				app.command_ini_wait_time = 0;
				for (int i = 0; i < chart_chk_tbl.Length; i++) {
					if (btl_chart_draw_chk(app, i) != 0) {
						break;
					}
				}
			}
		} else {
			btlm_emy_brain(app, idx);
		}
	}

	/// <summary>
	/// Shows the messages an action left behind: stolen items one by one, then the contents of
	/// a box that was opened. Returns true while something is still being shown.
	/// </summary>
	private bool btlm_msg_wait(GameLib app)
	{
		// A message is being read (kaiwa_flg); select cuts it short.
		if (app.kaiwa_flg) {
			if (app.moji_time > 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L) {
				return true;
			}
			app.moji_time = 0;
			app.kaiwa_flg = false;
		}
		if (app.steal_msg_draw_idx < app.steal_msg_idx) {
			btl_msg_log_set2(app, app.steal_msg[app.steal_msg_draw_idx], 60);
			app.steal_msg_draw_idx++;
			app.kaiwa_flg = true;
			return true;
		}
		if (app.kibako_open_flg) {
			if (!app.kibako_set_flg) {
				// The box is open: its contents are given and shown (get_takara_set sets
				// kaiwa_flg and moji_time), then it goes.
				app.kibako_set_flg = true;
				get_takara_set(app, app.kibako_idx, 1);
				app.kaiwa_flg = true;
				return true;
			}
			app.kibako_set_flg = false;
			app.kibako_open_flg = false;
			if (app.btl_chr_hp[app.kibako_idx] > 0) {
				btl_death_set(app, app.kibako_idx, 2);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while the prepared skill of fighter idx has not been let off in this turn yet
	/// (btl_skill_use_dat_set marks it with btl_effect KEY_DIR_1).
	/// </summary>
	private bool btlm_skill_pending(GameLib app, int idx)
	{
		return app.btl_effect == 15 && app.act_chr_idx == idx;	// KEY_DIR_1
	}

	/// <summary>
	/// Ticks the status counters of fighter idx: each status set on it may wear off
	/// (stat_counter_reset).
	/// </summary>
	private void btlm_stat_turn(GameLib app, int idx)
	{
		// Status bit and its counter slot, as rand_ijyou_set pairs them.
		int[,] tbl = { { 512, 1 }, { 1024, 2 }, { 2048, 4 }, { 4096, 6 }, { 8192, 32 } };
		for (int i = 0; i < tbl.GetLength(0); i++) {
			// Only statuses given a duration (stat_counter_set) run out.
			if ((app.btl_chr_stat[idx] & tbl[i, 0]) != 0 && app.btl_stat_chk_max_cnt[idx][tbl[i, 1]] != 0) {
				stat_counter_reset(app, idx, tbl[i, 1], tbl[i, 0], 0);
			}
		}
	}

	/// <summary>
	/// Moves the fighter that just acted back in the queue. Every fighter has a wait counter
	/// (btl_act_que_time_cnt); the one that acted gets a new wait by its speed and goes behind
	/// the others with the same wait, the queue is ordered by the counters (ties keep their
	/// order), and the wait of the new head is taken off everybody (btlm_que_time_adv). When the
	/// actor has already left the queue (beaten in its own turn), the head has not acted yet and
	/// stays.
	/// </summary>
	private void btlm_que_rotate(GameLib app)
	{
		int live = app.btl_chr_max - app.btl_chr_death;
		if (live <= 0) {
			return;
		}
		int a = app.btl_act_que_tbl[0];
		if (a == app.now_turn_chr && a >= 0 && a < app.btl_chr_max && app.btl_chr_hp[a] > 0) {
			for (int i = 1; i < live; i++) {
				app.btl_act_que_tbl[i - 1] = app.btl_act_que_tbl[i];
			}
			app.btl_act_que_tbl[live - 1] = (short)a;
			app.btl_act_que_time_cnt[a] = act_time_get(app, a);
		}
		// Insertion sort keeps equal counters in their current order.
		for (int i = 1; i < live; i++) {
			short c = app.btl_act_que_tbl[i];
			int j = i - 1;
			while (j >= 0 && app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] > app.btl_act_que_time_cnt[c]) {
				app.btl_act_que_tbl[j + 1] = app.btl_act_que_tbl[j];
				j--;
			}
			app.btl_act_que_tbl[j + 1] = c;
		}
		// Positions forced by the battle script (K/TOP/NXT) win over the counters.
		for (int p = 0; p < 2; p++) {
			int req = app.btl_que_chr_pos_ini[p];
			if (req >= 0 && req < app.btl_chr_max && app.btl_chr_hp[req] > 0) {
				btl_que_chr_pos_set(app, req, p);
				app.btl_que_chr_pos_ini[p] = -1;
			}
		}
		btlm_que_time_adv(app);
	}

	/// <summary>
	/// Time passes until the queue head may act: its wait is taken off every fighter in the
	/// queue.
	/// </summary>
	private void btlm_que_time_adv(GameLib app)
	{
		int live = app.btl_chr_max - app.btl_chr_death;
		if (live <= 0) {
			return;
		}
		int d = app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]];
		if (d <= 0 || d >= int.MaxValue / 8) {
			return;
		}
		for (int i = 0; i < live; i++) {
			int c = app.btl_act_que_tbl[i];
			app.btl_act_que_time_cnt[c] -= d;
			if (app.btl_act_que_time_cnt[c] < 0) {
				app.btl_act_que_time_cnt[c] = 0;
			}
		}
	}

	/// <summary>
	/// Auto battle and berserk: the party brain picks the action. What auto_brain_set leaves
	/// in btl_pha decides the rest: 4 (attack or item) plays, 5 ends the turn (defence, or a
	/// skill prepared by btl_skill_use_dat_set that goes off at once). In two-input mode
	/// (story 95 on) the brain only stores the leader's command; the partner's input follows,
	/// and the stored commands then run as a combo.
	/// </summary>
	private void btlm_auto_act(GameLib app, int idx)
	{
		app.btl_pha = 5;
		app.btl_effect = 0;
		auto_brain_set(app, idx);
		if (app.scr_hensu[20] < 95) {
			if (app.btl_pha == 2) {
				// btl_main_char_cmd_keep handed the input to the partner, who has no input of
				// its own before two-input mode.
				app.koudou_nyuuryoku_idx = 0;
				app.btl_act_que_tbl[0] = (short)idx;
				app.btl_pha = 5;
			}
			return;
		}
		bool partner = false;
		if (app.btl_pha == 2) {
			partner = true;
			auto_brain_set(app, app.btl_act_que_tbl[0]);
		}
		if (app.btl_pha == 2 || (app.btl_pha == 5 && !app.bcombo_ply_flg && app.btl_effect != 15 && !partner)) {
			btlm_two_input_end(app);
		}
	}

	//==============================================================
	// 2: command panel
	//==============================================================

	private void btlm_com_ctrl(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		// A menu opened from the battle (tactics and the like) runs on the menu stack.
		if (app.mnuFlg != 0) {
			menu_ctrl(app);
			return;
		}
		if (app.btl_start_mov || app.efe_draw_flg != 0) {
			return;
		}
		if (app.btl_auto_flg) {
			// Auto was switched on while the panel was up.
			btlm_auto_act(app, idx);
			return;
		}
		app.btl_menu_move_set_flg = false;
		if (app.btl_menu_move_time != 0) {
			return;
		}

		int row = (app.scr_hensu[20] < 95) ? 0 : 1 + app.koudou_nyuuryoku_idx;
		int cnt = btl_com_tbl[row].Length;

		// Main buttons touched. b_key_tbl gives the side column some of the same key codes;
		// the main buttons are taken first.
		for (int i = 0; i < cnt && i < b_key_tbl[0].Length; i++) {
			if (btlm_key_on(app, b_key_tbl[0][i])) {
				app.btl_com_pha = 0;
				app.selBtlBk = i;
				app.tap_key_select = true;
				btlm_com_exec(app, btl_com_tbl[row][i]);
				return;
			}
		}
		// Side column: escape (while escape is allowed).
		if (app.btl_esc_flg && app.scr_hensu[317] != 150 && btlm_key_on(app, b_key_tbl[1][0])) {
			app.btl_com_pha = 1;
			app.selBtlBk = 0;
			btlm_esc_ask_set(app);
			return;
		}
		// Back: in two-input mode the partner's input returns to the leader's.
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			if (app.koudou_nyuuryoku_idx != 0) {
				snd_req_sub(app, KEY_DIR_10, 1);
				btl_main_char_ret(app, 0);
			}
			return;
		}
		// Left and right move between the main buttons and the side column.
		if ((app.joyCnt & (64L | 128L)) != 0L && app.btl_esc_flg && app.scr_hensu[317] != 150) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.btl_com_pha ^= 1;
			// The side column holds the escape button only; the main column starts on the
			// default command again.
			app.selBtlBk = (app.btl_com_pha != 0) ? 0 : ((app.scr_hensu[20] < 95) ? 3 : 2);
			sel_ctrl_sub_init(app, 0, app.selBtlBk, (app.btl_com_pha == 0) ? cnt : 1, 1, 1);
			return;
		}
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
			if (app.btl_com_pha == 1) {
				btlm_esc_ask_set(app);
			} else {
				btlm_com_exec(app, btl_com_tbl[row][app.selBtlBk]);
			}
			return;
		}
		if (app.btl_com_pha == 0) {
			app.selBtlBk = sel_ctrl(app, true);
		}
	}

	/// <summary>
	/// Runs the command chosen on the panel: 3 attack, 2 skill, 1 item, 0 defend, 7 support.
	/// </summary>
	private void btlm_com_exec(GameLib app, int cmd)
	{
		int idx = app.btl_act_que_tbl[0];
		// In the guided battle only the command that the guide points at is taken.
		if (app.scr_hensu[317] == 150) {
			int want = getTutorialCommand(app.btl_all_trun);
			if (want != -1 && want != app.selBtlBk) {
				return;
			}
		}
		app.selBtl = (short)cmd;
		switch (cmd) {
		case 3:		// attack
			snd_req_sub(app, KEY_DIR_10, 1);
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			app.area_check = 0;
			app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
			app.btl_pha = 7;
			fast_tag_set(app, 1);
			app.not_flip_cnt = 1;
			app.sftKeyChg = 3;	// the back key (戻る) while the picker or a list is open
			break;
		case 2:		// skill
		case 1:		// item
			if (cmd == 2 && btl_stat_chk(app, idx, 0x800) != 0) {
				snd_req_sub(app, KEY_DIR_9, 1);
				return;
			}
			snd_req_sub(app, KEY_DIR_10, 1);
			app.btl_pha = 8;
			app.not_flip_cnt = 1;
			app.sftKeyChg = 3;
			break;
		case 0:		// defend
			snd_req_sub(app, KEY_DIR_10, 1);
			if (app.scr_hensu[20] >= 95) {
				int inp = app.koudou_nyuuryoku_idx;
				btl_main_char_cmd_keep(app, idx, 0, 0, 0);
				if (app.koudou_nyuuryoku_idx != inp) {
					return;		// the partner's input comes next
				}
				btlm_two_input_end(app);
				return;
			}
			// The command is remembered for the panel's label (semi_auto_msg_get).
			semi_auto_dat_set(app, idx, 0, 0);
			def_action_set(app);
			app.btl_pha = 5;
			break;
		case 7:		// support of the leader's command
			snd_req_sub(app, KEY_DIR_10, 1);
			if (ouen_com_set(app) == 0) {
				// The support of an attack follows the leader's target at once.
				btlm_tag_fix(app);
			}
			break;
		}
	}

	/// <summary>
	/// Two-input mode: the inputs are stored in main_koudou_data; they now run one after the
	/// other as a combo, the leader's first.
	/// </summary>
	private void btlm_two_input_end(GameLib app)
	{
		app.bcombo_ply_flg = true;
		app.bcombo_num_idx = 0;
		app.bcombo_num_max = (app.koudou_nyuuryoku_idx != 0) ? 2 : 1;
		app.btl_act_que_tbl[0] = app.main_koudou_data[0, 0];
		app.btl_pha = 5;
	}

	/// <summary>
	/// Runs stored command k of main_koudou_data (actor, command, target, data).
	/// </summary>
	private void btlm_cmd_exec(GameLib app, int k)
	{
		int idx = app.main_koudou_data[k, 0];
		int cmd = app.main_koudou_data[k, 1];
		int tag = app.main_koudou_data[k, 2];
		int dat = app.main_koudou_data[k, 3];
		if (idx < 0 || idx >= app.btl_ply_max || btl_chr_hp_get(app, idx) <= 0) {
			app.btl_pha = 5;
			return;
		}
		app.btl_act_que_tbl[0] = (short)idx;
		switch (cmd) {
		case 3:
			app.btl_com_dat = 1;
			app.skillIdxSta = 0;
			if (tag < app.btl_ply_max) {
				tag = app.btl_ply_max;
			}
			tag = target_reset(app, tag, 0);
			btl_attack_dat_set(app);
			app.Attack_Target = (short)nor_atk_tag_set(app, idx, tag);
			break;
		case 2:
			btlm_skill_act_set(app, idx, dat, tag);
			break;
		case 1:
			btl_item_list_set(app, 100, 1, 27);
			app.itemIdx = -1;
			for (int i = 0; i < app.have_item_list_max; i++) {
				if (app.have_item_list[i] == dat) {
					app.itemIdx = i;
					break;
				}
			}
			if (app.itemIdx < 0) {
				app.itemIdx = 0;
				app.btl_pha = 5;
				return;
			}
			btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			break;
		case 0:
			def_action_set(app);
			app.btl_pha = 5;
			break;
		default:
			// A support only strengthens the leader's part, which has already run.
			app.btl_pha = 5;
			break;
		}
	}

	//==============================================================
	// 49 / 15 / 16: escape
	//==============================================================

	private void btlm_esc_ask_set(GameLib app)
	{
		snd_req_sub(app, KEY_DIR_10, 1);
		app.kepp_btl_pha = app.btl_pha;
		app.btl_pha = 49;	// KEY_DIR_MOVE
		app.genFlg = 0;
		app.not_flip_cnt = 2;
	}

	/// <summary>
	/// "Flee from battle?": yes starts the escape (btl_escape_set), no goes back to the panel.
	/// </summary>
	private void btlm_esc_ask_ctrl(GameLib app)
	{
		int ans = -1;
		// The two boxes of the question window use key codes KEY_DIR_4 and KEY_DIR_4 + 1.
		if (btlm_key_on(app, 18)) {
			ans = 0;
		} else if (btlm_key_on(app, 19)) {
			ans = 1;
		} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
			ans = app.genFlg & 1;
		} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			ans = 1;
		} else if ((app.joyCnt & (1L | 8L | 64L | 128L)) != 0L) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.genFlg ^= 1;
		}
		if (ans == 0) {
			snd_req_sub(app, KEY_DIR_10, 1);
			semi_auto_dat_set(app, app.btl_act_que_tbl[0], 4, 0);
			app.btl_pha = 15;	// KEY_DIR_1
			app.btl_com_pha = 0;
		} else if (ans == 1) {
			snd_req_sub(app, KEY_DIR_10, 1);
			app.btl_pha = 2;
			app.btl_com_pha = 0;
			app.selBtlBk = (app.scr_hensu[20] < 95) ? 3 : 2;
			btlm_com_sel_init(app);
		}
	}

	/// <summary>
	/// Puts the panel cursor (sel_ctrl) back on selBtlBk after a list or picker used it.
	/// </summary>
	private void btlm_com_sel_init(GameLib app)
	{
		int row = (app.scr_hensu[20] < 95) ? 0 : 1 + app.koudou_nyuuryoku_idx;
		sel_ctrl_sub_init(app, 0, app.selBtlBk, btl_com_tbl[row].Length, 1, 1);
	}

	/// <summary>
	/// The party got away: the HP goes back to the characters and the battle ends.
	/// </summary>
	private void btlm_esc_end(GameLib app)
	{
		btl_hp_hensu_set(app);
		app.btl_end_flg = true;
		app.result_start_flg = true;
		app.battle_end_flg = true;
		app.gamPha = KEY_DIR_ASTER;
	}

	//==============================================================
	// 8 / 9: skill and item lists
	//==============================================================

	private void btlm_menu_ctrl(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		int chr = app.scr_hensu[1050 + app.btl_chr_area[idx]];
		if (app.btl_pha == 8) {
			app.show_chr = (sbyte)idx;
			app.show_chr_sel = 1;
			app.itemIdx = app.itemIdxSta = 0;
			app.selGrp = 0;
			app.selPos = 0;
			app.have_item_list_max = 0;
			app.dialogFlg = 0;
			menu_flick_init(app);
			page_window_touch_init(app);
			if (app.selBtl == 1) {
				btl_item_list_set(app, 100, 1, 27);
				app.item_show_mode = 1;
				app.item_dust_flg = 0;
				app.genFlg = 0;
				sel_ctrl_init(app, 1, app.selGrp, 5);
				app.selSys = (app.have_item_list_max > 0) ? 1 : 0;
			} else {
				// The list opens on the group of the skill this character used last
				// (skl_pos_dat_get), among the character's own attributes.
				use_zoku_set(app, chr, 0);
				app.selSys = 1;
				skl_pos_dat_get(app, idx, 0);
			}
			app.btl_pha = 9;
			return;
		}
		app.cptDrw |= 4;
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L && app.dialogFlg == 0) {
			snd_req_sub(app, KEY_DIR_10, 1);
			btlm_menu_close(app);
			app.btl_pha = 2;
			btlm_com_sel_init(app);
			app.joyTrg &= ~_KEY_DIR_SOFT1;
			return;
		}
		if (app.selBtl == 1) {
			menu_item_ctrl(app);
		} else {
			menu_skill_ctrl(app);
		}
	}

	private void btlm_menu_close(GameLib app)
	{
		app.cptDrw &= ~4;
		app.item_show_mode = 0;
		app.dialogFlg = 0;
		app.sftKeyChg = 0;
	}

	//==============================================================
	// 6 / 7: target
	//==============================================================

	private void btlm_tag_ctrl(GameLib app)
	{
		if (app.efe_draw_flg != 0) {
			return;
		}
		// The support command needs no picker: it takes the leader's target.
		if (app.selBtl == 7) {
			btlm_tag_fix(app);
			return;
		}
		// The list is not drawn while the cockpit shows the target picker.
		app.cptDrw &= ~4;
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, KEY_DIR_10, 1);
			btlm_tag_cancel(app);
			return;
		}
		int old = app.selUse;
		if (app.btl_pha == 7) {
			// Enemy cells of the picker (19 + area - 6) and the enemies themselves
			// (KEY_DIR_14 + area - 6).
			for (int e = app.btl_ply_max; e < app.btl_chr_max; e++) {
				if (app.btl_chr_hp[e] <= 0) {
					continue;
				}
				int cell = app.btl_chr_area[e] - 6;
				if (btlm_key_on(app, 19 + cell) || btlm_key_on(app, 28 + cell)) {
					if (old == e - app.btl_ply_max || app.tap_key_select || app.sys_save[88] == 1) {
						app.selUse = e - app.btl_ply_max;
						btlm_tag_fix(app);
						return;
					}
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selUse = e - app.btl_ply_max;
					app.area_check = (sbyte)cell;
					return;
				}
			}
			if ((app.joyCnt & (1L | 64L)) != 0L) {
				btlm_tag_move(app, -1);
			} else if ((app.joyCnt & (8L | 128L)) != 0L) {
				btlm_tag_move(app, 1);
			}
		} else {
			for (int c = 0; c < app.btl_ply_max && c < 6; c++) {
				if (btlm_key_on(app, 14 + c)) {
					if (old == c || app.tap_key_select || app.sys_save[88] == 1) {
						app.selUse = c;
						btlm_tag_fix(app);
						return;
					}
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selUse = c;
					app.area_check = (sbyte)app.btl_chr_area[c];
					return;
				}
			}
			if ((app.joyCnt & (1L | 64L)) != 0L) {
				btlm_tag_move(app, -1);
			} else if ((app.joyCnt & (8L | 128L)) != 0L) {
				btlm_tag_move(app, 1);
			}
		}
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
			btlm_tag_fix(app);
		}
	}

	/// <summary>
	/// Moves the target cursor to the next valid fighter of the side being picked.
	/// </summary>
	private void btlm_tag_move(GameLib app, int add)
	{
		int sta, end;
		if (app.btl_pha == 7) {
			sta = app.btl_ply_max;
			end = app.btl_chr_max;
		} else {
			// Allies: the front row (the partners behind share the leader's slot).
			sta = 0;
			end = leader_num_get(app);
		}
		int num = end - sta;
		if (num <= 0) {
			return;
		}
		int cur = app.selUse + ((app.btl_pha == 7) ? app.btl_ply_max : 0);
		bool dead_tag = app.btl_pha == 6 && (app.btl_com_dat == 3
			? (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)
			: skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_8);
		for (int n = 0; n < num; n++) {
			cur += add;
			if (cur >= end) {
				cur = sta;
			} else if (cur < sta) {
				cur = end - 1;
			}
			bool ok = dead_tag ? app.btl_chr_hp[cur] <= 0 : app.btl_chr_hp[cur] > 0;
			if (ok) {
				break;
			}
		}
		int sel = cur - ((app.btl_pha == 7) ? app.btl_ply_max : 0);
		if (sel != app.selUse) {
			snd_req_sub(app, KEY_DIR_9, 1);
			app.selUse = sel;
			app.area_check = (sbyte)((app.btl_pha == 7) ? app.btl_chr_area[cur] - 6 : app.btl_chr_area[cur]);
		}
	}

	private void btlm_tag_cancel(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		if (app.btl_com_dat == 2 || app.btl_com_dat == 9) {
			// The skill list already marked the skill as chosen.
			app.btl_chr_flg[idx] &= ~4;
		}
		btl_target_reset(app);
		btl_chr_icade_reset(app);
		if (app.ret_btl_pha_idx > 0) {
			app.ret_btl_pha_idx--;
			app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
		} else {
			app.btl_pha = 2;
		}
		if (app.btl_pha == 9) {
			// Back to the list, on the entry that was chosen.
			app.itemIdx = app.itemIdxKeep;
			app.itemIdxSta = app.itemIdxStaKeep;
			app.cptDrw |= 4;
		} else {
			btlm_menu_close(app);
			if (app.btl_pha == 2) {
				btlm_com_sel_init(app);
			}
		}
		app.tap_key_select = false;
	}

	/// <summary>
	/// The target is chosen: the command runs (or, in two-input mode, is stored).
	/// </summary>
	private void btlm_tag_fix(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		int tag;
		if (app.selBtl == 7) {
			tag = app.main_koudou_data[0, 2];
		} else if (app.btl_pha == 7) {
			tag = app.selUse + app.btl_ply_max;
		} else {
			tag = app.selUse;
		}
		snd_req_sub(app, KEY_DIR_10, 1);
		btlm_menu_close(app);
		app.ret_btl_pha_idx = 0;
		app.Attack_Target = (short)tag;
		app.act_chr_flg = true;

		if (app.scr_hensu[20] >= 95 && app.selBtl != 7) {
			int cmd = 3;
			int dat = 0;
			if (app.btl_com_dat == 3) {
				cmd = 1;
				dat = app.have_item_list[app.itemIdx];
			} else if (app.btl_com_dat != 1) {
				cmd = 2;
				dat = app.btl_chr_skill[idx];
				app.btl_chr_skill_tag[idx] = (sbyte)tag;
			}
			int inp = app.koudou_nyuuryoku_idx;
			btl_main_char_cmd_keep(app, idx, cmd, dat, tag);
			if (app.koudou_nyuuryoku_idx != inp) {
				return;		// the partner's input comes next (btl_pha 2)
			}
			btlm_two_input_end(app);
			return;
		}

		switch (app.btl_com_dat) {
		case 1:
			if (app.selBtl == 7) {
				app.btl_act_que_tbl[0] = app.main_koudou_data[0, 0];
				idx = app.btl_act_que_tbl[0];
			}
			btl_attack_dat_set(app);
			app.Attack_Target = (short)nor_atk_tag_set(app, idx, tag);
			break;
		case 3:
			btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			break;
		default:
			// The skill is remembered for the next time the list opens.
			skl_pos_dat_set(app, idx, app.btl_chr_skill[idx], 0);
			btl_skill_use_dat_set(app, app.itemIdx, tag);
			app.btl_pha = 5;
			break;
		}
	}

	//==============================================================
	// 4 / 32: the action
	//==============================================================

	/// <summary>
	/// The action has played. Once the effects and numbers are done, the queued damage is
	/// applied (btl_act_end), used items are spent, and the next turn starts.
	/// </summary>
	private void btlm_act_end_wait(GameLib app)
	{
		// Effects still being spawned or pending.
		for (int i = 0; i < 200; i++) {
			if (shared_data.efe_buff_data_efe_no[i] != -1 && efe_buff_data_efe_file_no[i] != -1) {
				return;
			}
		}
		// Numbers still on screen (dam_draw clears this when none is left).
		if (app.draw_dam_num_chk) {
			return;
		}
		// The item used in this action is spent now; the list it came from is no longer read.
		if (app.btl_item_use_cnt > 0) {
			app.item_chk_cnt = 1;
			item_chk(app, app.use_item_num, 0);
			app.btl_item_use_cnt = 0;
		}
		app.act_chr_flg = false;
		app.btl_effect = 0;
		// btl_act_end goes to 5, or to 4 when a follow-up attack (btl_tuigeki_chk) starts.
		btl_act_end(app, 0);
	}

	//==============================================================
	// End of battle
	//==============================================================

	/// <summary>
	/// Decides whether the battle is over: all enemies beaten (boxes do not count), or the
	/// whole front row down. Returns true when it ended.
	/// </summary>
	private bool btlm_end_chk(GameLib app)
	{
		if (app.btl_end_flg) {
			// Won: the party holds its victory pose (btl_char_disp) for a moment, then the
			// result screen opens.
			app.genCnt++;
			if (app.genCnt >= 40) {
				app.result_start_flg = true;
				btl_pha_result_ini_set(app);
			}
			return true;
		}
		// Party wiped out.
		if (living_chr_get(app, 0) == 0) {
			btlm_lose_set(app);
			return true;
		}
		int emy = 0;
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 131072) == 0 && app.btl_chr_agl[i] > 0) {
				emy++;
			}
		}
		if (emy == 0 || app.btl_mst_max - app.takara_num <= 0) {
			btlm_win_set(app);
			return true;
		}
		return false;
	}

	private void btlm_lose_set(GameLib app)
	{
		app.zenmetu_flg = true;
		app.battle_end_flg = true;
		app.battle_flg = false;
		app.bcombo_ply_flg = false;
		app.scr_flg[KEY_DIR_24] = 1;
		btlm_menu_close(app);
		btl_end_fbx_mov(app);
		app.gamPha = 38;
	}

	private void btlm_win_set(GameLib app)
	{
		app.bcombo_ply_flg = false;
		btlm_menu_close(app);
		// A lure chain goes on to its next battle with the same party.
		if (app.mayose_btl_flg && app.mayose_btl_num > 1) {
			app.mayose_btl_num--;
			app.btl_mayose_next_btl_flg = 1;
			btl_hp_hensu_set(app);
			app.gamPha = KEY_DIR_MOVE;
			return;
		}
		app.btl_end_flg = true;
		app.battle_end_flg = true;
		app.genCnt = 0;
		// The action that ended the battle is closed as btl_data_ini closes one before the next
		// turn: a party member's total goes into the best one-action damage the result screen
		// shows, and the total and combo counters are cleared.
		if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2) {
			app.btl_high_total_dam2 = app.btl_total_dam2;
		}
		app.btl_total_dam2 = 0;
		app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
		btl_msg_log_clear(app);
	}

	//==============================================================
	// 19: result
	//==============================================================

	/// <summary>
	/// Result screen, in steps kept in result_phase (btl_draw_result draws them):
	/// experience and level-ups first, then (bit 1) the skill points and rank-ups, then (bit 4)
	/// the skills learned, then (bit 2) the items won. A press moves on once a step has
	/// finished; the last press leaves the battle.
	/// </summary>
	private void btlm_result_ctrl(GameLib app)
	{
		int i;
		app.cptDrw |= 2048;
		app.genCnt++;
		if (app.genCnt == 1) {
			get_skill_tbl_clear(app);
			for (i = 0; i < 4; i++) {
				for (int c = 0; c < app.lvup_cnt[i].Length; c++) {
					app.lvup_cnt[i][c] = 0;
					app.lvup_ani[i][c] = 0;
				}
			}
			for (i = 0; i < app.btl_ply_max; i++) {
				app.btl_chr_flg[i] &= ~(USER_KEY_BUTTON_MAX | 128 | SYS_KEY_BUTTON_ON | SYS_KEY_BUTTON_OFF | SYS_KEY_BUTTON_MOVE_END | 4096);
				exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
			}
			otomo_exp_dat_set(app, app.btl_get_exp + app.btl_get_exp_bonus);
			bskill_bonus(app);
			return;
		}
		bool push = (app.joyTrg & (_KEY_DIR_SELECT | (1L << 14))) != 0L || (app.btl_auto_flg && app.genCnt % 60 == 0);
		// Level-ups and rank-ups play out first (the learned-skill slide later keeps
		// lvup_ani[0] up, so the check stops once that step has begun).
		if (app.genCnt < 20 || ((app.result_phase & 4) == 0 && party_lvup_ani_end_chk(app, -1) != 0)) {
			return;
		}
		if ((app.result_phase & 1) == 0) {
			if (!push) {
				return;
			}
			// Skill points go to every category the character uses that is below its rank cap
			// (a capped one keeps no points, as magic_lv_up_chk does); the rank-ups then play.
			int sp = app.btl_get_skill_point + app.btl_get_skill_point_bonus;
			for (i = 0; i < app.btl_ply_max; i++) {
				int chr = app.scr_hensu[1050 + app.btl_chr_area[i]];
				if (chr < 0 || chr >= 6 || btl_chr_hp_get(app, i) <= 0 || (app.btl_chr_flg[i] & 0x00080000) != 0) {
					continue;
				}
				for (int z = 0; z < 4; z++) {
					int zoku = app.scr_hensu[864 + z + chr * 4];
					if (zoku >= 0 && lv_up_cap_chk(app, chr, app.scr_hensu[896 + chr + zoku * 8] + 1, z) == 0) {
						int pt = app.scr_hensu[426 + chr + zoku * 8] + sp;
						if (pt > 30000) {
							pt = 30000;
						}
						app.scr_hensu[426 + chr + zoku * 8] = (short)pt;
					}
				}
				skl_point_dat_set(app, i, 1);
			}
			app.result_phase |= 1;
			snd_req_sub(app, KEY_DIR_10, 1);
			return;
		}
		if ((app.result_phase & 4) == 0) {
			app.result_phase |= 4;
			return;
		}
		if (party_skill_get_chk(app, 1) < app.btl_ply_max) {
			// One learned skill per character per press.
			if (!push) {
				return;
			}
			for (i = 0; i < app.btl_ply_max; i++) {
				if (app.get_skill_tbl_idx[i] < now_get_skill_max(app, i) && app.lvup_ani[0][i] >= KEY_DIR_2) {
					app.get_skill_tbl_idx[i]++;
					app.lvup_ani[0][i] = 0;
				}
			}
			snd_req_sub(app, KEY_DIR_10, 1);
			return;
		}
		if ((app.result_phase & 2) == 0) {
			app.result_phase |= 2;
			app.btlaniTime = 0;
			return;
		}
		if (!push) {
			return;
		}
		snd_req_sub(app, KEY_DIR_10, 1);
		app.btl_result_flg = false;
		// Out of the battle, as fleeing (btl_escape_set) and losing (btlm_lose_set) leave it.
		app.battle_flg = false;
		app.cptDrw &= ~2048;
		app.gamPha = KEY_DIR_ASTER;
	}

	//==============================================================
	// Enemy brain
	//==============================================================

	/// <summary>
	/// The enemy at idx picks its action: a skill from its list (btl_emy_skill) about half the
	/// time, otherwise a normal attack. Boxes and rocks (no speed) do nothing. A skill that
	/// revives is kept for a fallen companion, and skills that work on allies aim at the enemy
	/// side.
	/// </summary>
	private void btlm_emy_brain(GameLib app, int idx)
	{
		int e = idx - app.btl_ply_max;
		if (app.btl_chr_agl[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
			app.btl_pha = 5;
			return;
		}
		// A partner in the back row is hit through its leader (they share the HP).
		int tag = btl_main_chr_get(app, target_reset(app, srnd(app) % app.btl_ply_max, 1));
		// Enemy target locks (tag_lock_idx) are kept while the locked fighter stands.
		if (app.tag_lock_idx[e] >= 0 && app.tag_lock_idx[e] < app.btl_ply_max && app.btl_chr_hp[app.tag_lock_idx[e]] > 0) {
			tag = app.tag_lock_idx[e];
		}
		// Enemy cooldowns run down on the enemy's own turns (btl_data_ini does the party's).
		for (int s = 0; s < 401; s++) {
			if (app.skill_cool_time[idx, s] > 0) {
				app.skill_cool_time[idx, s]--;
			}
		}
		short[] skl = app.btl_emy_skill[e];
		int skill = -1;
		if (skl != null && btl_stat_chk(app, idx, 0x800) == 0 && srnd(app) % 100 < 50) {
			int n = srnd(app) % skl.Length;
			for (int i = 0; i < skl.Length; i++) {
				int s = skl[(n + i) % skl.Length];
				if (s <= 0 || s >= skill_data_tbl.Length || app.skill_cool_time[idx, s] > 0) {
					continue;
				}
				if (skill_data_tbl[s][9] == KEY_DIR_8) {
					// Revive: only while a companion is down.
					int dead = -1;
					for (int j = app.btl_ply_max; j < app.btl_chr_max; j++) {
						if (app.btl_chr_hp[j] <= 0 && app.btl_chr_death_turn[j - app.btl_ply_max] > 0) {
							dead = j;
							break;
						}
					}
					if (dead < 0) {
						continue;
					}
					tag = dead;
				} else if (skill_data_tbl[s][3] == 10 || skill_data_tbl[s][3] == 11) {
					tag = idx;
				}
				skill = s;
				break;
			}
		}
		if (skill >= 0) {
			btlm_skill_act_set(app, idx, skill, tag);
			return;
		}
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		app.Attack_Target = (short)tag;
		btl_attack_dat_set(app);
		app.Attack_Target = (short)nor_atk_tag_set(app, idx, tag);
	}

	//==============================================================
	// Action set-up
	//==============================================================

	/// <summary>
	/// Sets up a normal attack by the queue head: command 1, the attack pose and message, and
	/// the animation timer that btl_char_disp counts down before btl_efe_draw resolves the hit
	/// (effect KEY_DIR_SC_DN for the party, KEY_DIR_6 for enemies). The targets follow in
	/// nor_atk_tag_set.
	/// </summary>
	private void btl_attack_dat_set(GameLib app)
	{
		int idx = app.btl_act_que_tbl[0];
		app.btl_com_dat = 1;
		app.skillIdxSta = 0;
		app.k_skl_idx = 0;
		app.btl_pha = 4;
		app.moji_time = KEY_DIR_SC_UP;
		app.btl_act_chr_idx = (short)idx;
		app.act_chr_idx = (short)idx;
		app.act_chr_flg = true;
		app.btlaniTime = app.startbtlaniTime = KEY_DIR_2;
		app.atk_btl_wait = 0;
		if (app.btl_auto_flg) {
			app.btlaniTime = 8;
		}
		string s;
		if (idx < app.btl_ply_max) {
			int chr = app.scr_hensu[1050 + app.btl_chr_area[idx]];
			semi_auto_dat_set(app, idx, 3, 0);
			app.btl_chr_flg[idx] |= 2;
			app.btl_effect = KEY_DIR_SC_DN;
			app.btl_keep_sp = app.btl_chr_sp_write[idx];
			if (japan) {
				s = string.Format("{0}の", get_chr_name(app, chr));
				btl_msg_log_set(app, s, "攻撃！", KEY_DIR_26);
			} else {
				s = string.Format("{0} ", get_chr_name(app, chr));
				btl_msg_log_set(app, s, "attacks!", KEY_DIR_26);
			}
			btl_animation_req2(app, chr, 5, 0f, 0, 0);
		} else {
			app.btl_effect = KEY_DIR_6;
			app.btlemyTime = app.btl_auto_flg ? 2 : 4;
			if (japan) {
				s = string.Format("{0}の", emy_name_get(app, idx));
				btl_msg_log_set(app, s, "攻撃！", KEY_DIR_26);
			} else {
				s = string.Format("{0} ", emy_name_get(app, idx));
				btl_msg_log_set(app, s, "attacks!", KEY_DIR_26);
			}
		}
	}

	/// <summary>
	/// Sets the targets of the normal attack by chr_idx aimed at target and rolls each hit:
	/// the weapon range (skl_target_set widens command 1 by the equipment), a hit and critical
	/// roll per target (atk_hit_chk, which may also bring in a joint attack), and the hit
	/// effects. Returns the target the attack is shown against.
	/// </summary>
	private int nor_atk_tag_set(GameLib app, int chr_idx, int target)
	{
		if (target < 0 || target >= app.btl_chr_max) {
			target = (chr_idx < app.btl_ply_max) ? app.btl_ply_max : 0;
		}
		target = target_reset(app, target, 0);
		btl_target_reset(app);
		nor_atk_flg_reset(app);
		skl_target_set(app, target, 0);
		int first = -1;
		for (int i = 0; i < app.tag_set_idx_max; i++) {
			int t = app.btl_tag_set_tbl[i];
			if (t < 0) {
				continue;
			}
			if (first < 0) {
				first = t;
			}
			atk_hit_chk(app, chr_idx, t, (t == target) ? 0 : 1);
			app.nor_atk_hit_flg[t] = app.attack_hit_flg;
			app.nor_atk_cri_flg[t] = (app.other_flg & SYS_KEY_BUTTON_ON) != 0;
			// btl_nor_atk_efe_set picks the light effect itself in auto battle.
			app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, chr_idx, t + 1, 0, Vector3.zero);
		}
		if (first < 0) {
			first = target;
			btl_target_set(app, target);
		}
		if (first >= app.btl_ply_max) {
			app.selUse = first - app.btl_ply_max;
		}
		return first;
	}

	/// <summary>
	/// A skill is chosen (list entry list_idx of have_item_list, aimed at target): its cost is
	/// checked, it is stored on the actor (flag 4, btl_chr_skill, btl_chr_skill_tag) and
	/// announced. The caller ends the input with btl_pha 5, and btl_main lets the skill off
	/// straight away.
	/// </summary>
	private void btl_skill_use_dat_set(GameLib app, int list_idx, int target)
	{
		int idx = app.btl_act_que_tbl[0];
		int skill = app.have_item_list[list_idx];
		if (skill < 0 || skill >= skill_data_tbl.Length) {
			return;
		}
		app.skillIdxSta = skill;
		app.k_skl_idx = (short)skill;
		app.btl_com_dat = btl_com_dat_get(app, skill);
		app.btl_chr_flg[idx] |= 4;
		app.btl_chr_skill[idx] = (short)skill;
		app.btl_chr_skill_tag[idx] = (sbyte)target;
		app.Attack_Target = (short)target;
		// KEY_DIR_1 marks the skill as prepared by this actor and not let off yet.
		app.btl_effect = 15;
		app.act_chr_idx = (short)idx;
	}

	/// <summary>
	/// Lets off skill `skill` by fighter idx at target tag: cost and cooldown, targets
	/// (skl_target_set by the skill's range, column 4), message and pose, then phase 4; the
	/// hits come from skill_kouka_set once the animation timer has run out.
	/// </summary>
	private void btlm_skill_act_set(GameLib app, int idx, int skill, int tag)
	{
		if (skill < 0 || skill >= skill_data_tbl.Length) {
			app.btl_pha = 5;
			app.btl_chr_flg[idx] &= ~4;
			return;
		}
		app.btl_act_que_tbl[0] = (short)idx;
		app.skillIdxSta = skill;
		app.k_skl_idx = (short)skill;
		app.btl_com_dat = btl_com_dat_get(app, skill);
		app.btl_act_chr_idx = (short)idx;
		app.act_chr_idx = (short)idx;
		app.act_chr_flg = true;
		app.btl_chr_flg[idx] |= 4;
		if (idx < app.btl_ply_max) {
			semi_auto_dat_set(app, idx, 2, skill);
		}

		// Cost: SP (BP for the brave skills 113-154).
		int cost = skill_data_tbl[skill][0];
		if (idx < app.btl_ply_max) {
			cost = ace_shouhi_sp_get(app, idx, skill_data_tbl[skill][0], skill);
			if (skill >= 113 && skill < 155) {
				int chr = app.scr_hensu[1050 + app.btl_chr_area[idx]];
				chr_bskill_gauge_add(app, chr, -cost);
				app.btl_chr_bp_write[idx] = app.scr_hensu[800 + chr];
			} else {
				app.btl_chr_sp[idx] -= cost;
				if (app.btl_chr_sp[idx] < 0) {
					app.btl_chr_sp[idx] = 0;
				}
				app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
				app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] = (short)app.btl_chr_sp[idx];
			}
			bskill_exp_add(app, idx, skill);
		} else if (app.btl_chr_sp[idx] >= cost) {
			app.btl_chr_sp[idx] -= cost;
			app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
		}
		app.skill_cool_time[idx, skill] = (sbyte)get_cool_time(app, idx, skill, 0);

		// Targets.
		btl_target_reset(app);
		if (tag < 0 || tag >= app.btl_chr_max) {
			tag = idx;
		}
		if (skill_data_tbl[skill][9] == KEY_DIR_8) {
			btl_target_set(app, tag);
		} else {
			if (app.btl_chr_hp[tag] <= 0) {
				tag = target_reset(app, tag, 0);
			}
			skl_target_set(app, tag, skill_data_tbl[skill][4]);
		}
		if (app.tag_set_idx_max == 0) {
			btl_target_set(app, tag);
		}
		app.Attack_Target = (short)tag;

		// Message and pose.
		string name = (idx < app.btl_ply_max) ? get_chr_name(app, app.scr_hensu[1050 + app.btl_chr_area[idx]]) : emy_name_get(app, idx);
		string sname = japan ? skill_name_tbl[skill] : e_skill_name_tbl[skill];
		if (japan) {
			btl_msg_log_set(app, name + "の", sname + "！", KEY_DIR_26);
		} else {
			btl_msg_log_set(app, name + ": ", sname + "!", KEY_DIR_26);
		}
		app.btl_skl_msg_flg = true;
		if (idx < app.btl_ply_max) {
			btl_animation_req2(app, app.scr_hensu[1050 + app.btl_chr_area[idx]], 5, 0f, 0, 0);
		}
		// 16: an effect number btl_char_disp has no case of its own for, so the hits go through
		// skill_kouka_set.
		app.btl_effect = 16;
		app.btlaniTime = app.startbtlaniTime = KEY_DIR_2;
		if (app.btl_auto_flg) {
			app.btlaniTime = 8;
		}
		app.atk_btl_wait = 0;
		app.battle_efe_idx = -1;
		app.skl_effect_on = true;
		app.ambient_light_chg_tim = KEY_DIR_6;
		app.btl_pha = 4;
	}

	/// <summary>
	/// Applies the running skill to target (called by btl_char_disp once per frame for every
	/// entry still in btl_tag_set_tbl). It waits for the animation timer, then queues the
	/// numbers (applied by btl_act_end) and takes the target off the list: a revive, a heal
	/// (skills for allies, columns 3 = 10/11) or damage (btl_damage_get, hit count
	/// skl_atk_num_get, critical skl_critical_chk).
	/// </summary>
	private void skill_kouka_set(GameLib app, int target)
	{
		if (app.btlaniTime > 0) {
			return;
		}
		int slot = -1;
		for (int i = 0; i < app.tag_set_idx_max; i++) {
			if (app.btl_tag_set_tbl[i] == target) {
				slot = i;
				break;
			}
		}
		if (slot < 0) {
			return;
		}
		app.btl_tag_set_tbl[slot] = -1;
		int use = app.btl_act_que_tbl[0];
		int skill = app.skillIdxSta;
		int wait = app.damage_wait;
		app.damage_wait += 10;

		if (skill_data_tbl[skill][9] == KEY_DIR_8) {
			// Revive.
			if (app.btl_chr_hp[target] <= 0) {
				int par = skill_data_tbl[skill][8];
				if (par <= 0 || par > 100) {
					par = 50;
				}
				// revival_set puts the HP back itself (shown HP included).
				revival_set(app, target, par);
			}
			return;
		}
		if (app.btl_chr_hp[target] <= 0 && skill_data_tbl[skill][9] != 92) {
			return;
		}
		if (skill_data_tbl[skill][3] == 10 || skill_data_tbl[skill][3] == 11) {
			// Heal by the caster's mind.
			int mnd = app.btl_chr_mnd[use] + app.btl_chr_mnd2[use];
			int heal = heel_hp_damage_get(app, mnd, skill, use);
			if (heal > 0 && app.btl_chr_area[target] < 3) {
				dam_draw_req(app, target, heal, 0, KEY_DIR_26, wait);
			} else if (heal > 0) {
				dam_draw_req(app, btl_main_chr_get(app, target), heal, 0, KEY_DIR_26, wait);
			}
			app.attack_hit_flg = true;
			return;
		}
		// Damage.
		int hp = app.btl_chr_hp[use];
		int sp = app.btl_chr_sp[use];
		int hits = skl_atk_num_get(app, skill, hp, sp, 0, use);
		skl_critical_chk(app, use, target);
		for (int h = 0; h < hits; h++) {
			if (app.btl_chr_hp[target] <= 0) {
				break;
			}
			long dam = btl_damage_get(app, use, target, 1);
			if (app.atk_critical_flg) {
				dam += dam / 2;
			}
			if (dam < 0) {
				dam = 0;
			}
			// The number counts into the action's total damage when dam_draw shows it.
			dam = dam_draw_req_sub(app, target, -dam, wait + h * 10, 0) * -1;
			if (dam != 0) {
				skl_combo_num_add(app, use);
			}
		}
		app.attack_hit_flg = true;
		// The hit effect of a normal attack marks the target. battle_efe_idx is left alone so
		// the skill does not wait for the effect to end.
		if (app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg) {
			efe_pos_set(app, target, 0);
			effect_request(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], target + 1, wait, btl_efe_size_get(app, target), tag_pos_vec_get(app, use), tag_pos_vec_get(app, target), 0);
		}
	}

	/// <summary>
	/// Builds the battle item list: held items with numbers below max that have a battle use
	/// (a row in item_effect_no_tbl), at most list_max entries. mode 1 also leaves out items
	/// that cannot be used by the party now (exp_up_item_use_chk).
	/// </summary>
	private void btl_item_list_set(GameLib app, int max, int mode, int list_max)
	{
		app.have_item_list_max = 0;
		for (int i = 0; i < max && i < item_effect_no_tbl.Length; i++) {
			if (app.have_item_list_max >= list_max || app.have_item_list_max >= app.have_item_list.Length) {
				break;
			}
			if (app.scr_flg[660 + i] <= 0) {
				continue;
			}
			if (mode == 1 && exp_up_item_use_chk(app, i) == 0) {
				continue;
			}
			app.have_item_list[app.have_item_list_max] = (short)i;
			app.have_item_list_max++;
		}
	}

	/// <summary>
	/// Uses item list entry list_idx on target: command 3 (effect 14), the amount btl_efe_draw
	/// applies (btl_damage_point, -1 for items that do not change HP), the targets by the item's
	/// range, message, and phase 4. The item is spent when the action ends. mode 1 is a use
	/// from the battle.
	/// </summary>
	private void btl_item_use_dat_set(GameLib app, int list_idx, int mode, int target)
	{
		int idx = app.btl_act_que_tbl[0];
		int item = app.have_item_list[list_idx];
		app.itemIdx = list_idx;
		app.itemIdxKeep = list_idx;
		app.btl_com_dat = 3;
		app.use_item_num = item;
		app.btl_item_use_cnt = (mode == 1) ? 1 : 0;
		semi_auto_dat_set(app, idx, 1, item);
		app.btl_act_chr_idx = (short)idx;
		app.act_chr_idx = (short)idx;
		app.act_chr_flg = true;
		if (item_dat_tbl[item][2] == KEY_DIR_15) {
			app.skillIdxSta = item_effect_no_tbl[item][4];
		} else {
			app.skillIdxSta = 0;
		}

		// Amount: the HP items of the field menu (effect up to 8 and 14-19) heal by the same
		// tables; damage items (bit 0x02) use column 3.
		int eff = item_dat_tbl[item][2];
		app.btl_damage_point = -1;
		if (eff >= 1 && eff <= 8) {
			app.btl_damage_point = item_heal_hp_add_tbl[eff - 1];
		} else if (eff >= 14 && eff <= KEY_DIR_5) {
			app.btl_damage_point = item_heal_hmp_add_tbl[0][eff - 14];
		} else if ((item_effect_no_tbl[item][2] & 0x02) != 0) {
			app.btl_damage_point = item_effect_no_tbl[item][3];
		}

		btl_target_reset(app);
		if (eff == KEY_DIR_13 || eff == KEY_DIR_14 || eff == KEY_DIR_25) {
			btl_target_set(app, target);
		} else {
			skl_target_set(app, target, item_effect_no_tbl[item][1]);
		}
		if (app.tag_set_idx_max == 0) {
			btl_target_set(app, target);
		}
		app.Attack_Target = (short)target;

		string name = get_chr_name(app, app.scr_hensu[1050 + app.btl_chr_area[idx]]);
		if (japan) {
			btl_msg_log_set(app, name + "は", item_nam_tbl[item] + "を使った！", KEY_DIR_26);
		} else {
			btl_msg_log_set(app, name + " used ", e_item_nam_tbl[item] + "!", KEY_DIR_26);
		}
		btl_animation_req2(app, app.scr_hensu[1050 + app.btl_chr_area[idx]], 5, 0f, 0, 0);
		app.btl_effect = 14;
		app.btlaniTime = app.startbtlaniTime = KEY_DIR_2;
		if (app.btl_auto_flg) {
			app.btlaniTime = 8;
		}
		app.atk_btl_wait = 0;
		app.battle_efe_idx = -1;
		if (app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg) {
			efe_pos_set(app, target, 0);
			app.battle_efe_idx = (short)effect_request(item_effect_no_tbl[item][4], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], target + 1, 0, btl_efe_size_get(app, target), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, target), 0);
		}
		app.btl_pha = 4;
	}

	//==============================================================
	// Battle set-up
	//==============================================================

	/// <summary>
	/// Clears the battle work before the fighters are made (pha_btl_ini_map2). A chained lure
	/// battle (btl_mayose_next_btl_flg) keeps the party, its state and the winnings so far.
	/// </summary>
	private void btl_init(GameLib app)
	{
		int i;
		bool keep = app.btl_mayose_next_btl_flg != 0;
		int sta = keep ? app.btl_ply_max : 0;

		app.battle_flg = true;
		app.battle_end_flg = false;
		app.btl_end_flg = false;
		app.result_start_flg = false;
		app.btl_result_flg = false;
		app.zenmetu_flg = false;
		app.btl_emy_max = 0;
		app.btl_mst_max = 0;
		app.takara_num = 0;
		app.kibako_open_flg = app.kibako_set_flg = false;
		app.bcombo_ply_flg = false;
		app.bcombo_num_idx = app.bcombo_num_max = 0;
		app.koudou_nyuuryoku_idx = 0;
		app.btl_effect = 0;
		app.btl_moji_flg = 0;
		app.moji_time = 0;
		app.btldeathTime = 0;
		app.btl_jump = 0;
		app.btl_all_esc_flg = false;
		app.btl_ranaway_flg = false;
		app.auto_chg_wait = 0;
		app.ret_btl_pha_idx = 0;
		app.com_set_selUse = -1;
		app.com_set_area_check = -1;
		app.kp_tag_lock_idx = -1;
		app.btl_item_use_cnt = 0;
		app.btl_start_mov = false;
		if (!keep) {
			// The party order as the battle finds it, which pha_btl_end puts back.
			for (i = 0; i < 6; i++) {
				app.keep_chr_narabi[i] = app.scr_hensu[269 + i];
				app.keep_chr_tairetu[i] = app.scr_hensu[1050 + i];
			}
			app.btl_ply_max = (short)tairetu_num_get(app);
			app.btl_chr_max = 0;
			app.btl_ply_death = 0;
			app.btl_chr_death = 0;
			app.btl_all_trun = 0;
			app.btl_get_exp = app.btl_get_gold = app.btl_get_skill_point = 0;
			app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
			app.get_item_cnt = 0;
			app.skl_combo_draw_num_max = 0;
			app.btl_high_total_dam2 = 0;
			app.res_bonus_end_flg = false;
			if (app.btl_retry_flg == 0) {
				app.sensei_flg = false;
				app.fuiuchi_flg = false;
			}
		} else {
			app.btl_chr_max = app.btl_ply_max;
			app.btl_chr_death = app.btl_ply_death;
		}
		for (i = sta; i < 12; i++) {
			app.btl_chr_flg[i] = 0;
			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.btl_chr_stat[i] = 0;
			app.btl_chr_hp[i] = 0;
			app.btl_chr_hp_write[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.btl_chr_pos[i] = 0;
			app.btl_chr_pos_ofsz[i] = 0f;
			app.btl_chr_alpha[i] = 100;
			app.btl_chr_col[i, 0] = app.btl_chr_col[i, 1] = app.btl_chr_col[i, 2] = 1f;
			app.btl_chr_turn[i] = 0;
			app.btl_act_que_time_cnt[i] = 0;
			app.btl_chr_ptn_chg[i] = -1;
		}
		for (i = 0; i < 4; i++) {
			app.btl_emy_no[i] = -1;
			app.takara_kara_flg[i] = false;
			app.kibako_open_chr_flg[i] = false;
			app.tag_lock_idx[i] = -1;
			app.emy_req_use_item[i] = -1;
			app.dam_bar_write_flg[i] = false;
			for (int j = 0; j < app.steal_end_chk[i].Length; j++) {
				app.steal_end_chk[i][j] = false;
			}
		}
		for (i = 0; i < 9; i++) {
			app.area_emy_idx_tbl[i] = -1;
		}
		for (i = 0; i < app.req_dam_tbl.Length; i++) {
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl[i][1] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl_num[i] = 0L;
		}
		app.dam_req_idx_max = 0;
		for (i = 0; i < 12; i++) {
			app.btl_act_que_tbl[i] = 0;
			app.btl_act_que_tbl_back[i] = 0;
		}
		btl_target_reset(app);
		btl_que_chr_pos_ini_init(app);
		mov_rol_req_reset(app);
		btl_msg_log_clear(app);
		btl_main_char_cmd_reset(app);
		btlm_que_move_time = 0;
	}

	/// <summary>
	/// Makes one fighter. type 0 is a party member (img is -(1 + character id), and the
	/// member's slot is its place among the filled formation slots); type 1 is an enemy,
	/// appended after the others, whose model img (low byte) and colour (high byte) are loaded
	/// at its area. flg is the monster's flag word (bit 16: acts twice).
	/// </summary>
	private void btl_chr_make(GameLib app, int type, int hp_max, int hp, int sp_max, int sp, int str, int str_base, int def, int def_base, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{
		int idx;
		if (type == 0) {
			idx = btl_tidx_get(app, -img - 1);
			if (idx < 0) {
				return;
			}
		} else {
			idx = app.btl_chr_max;
		}
		app.btl_chr_hp_max[idx] = hp_max;
		app.btl_chr_hp[idx] = hp;
		app.btl_chr_hp_write[idx] = hp;
		app.btl_chr_sp_max[idx] = sp_max;
		app.btl_chr_sp[idx] = sp;
		app.btl_chr_sp_write[idx] = sp;
		app.btl_chr_str[idx] = app.btl_chr_str_keep[idx] = str;
		app.btl_chr_def[idx] = app.btl_chr_def_keep[idx] = def;
		app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx] = mnd;
		app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx] = mdef;
		app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx] = agl;
		app.btl_chr_add_str[idx] = app.btl_chr_add_def[idx] = app.btl_chr_add_agl[idx] = 0;
		app.btl_chr_add_mnd[idx] = app.btl_chr_add_mdef[idx] = 0;
		app.btl_chr_atk2[idx] = app.btl_chr_def2[idx] = app.btl_chr_mnd2[idx] = app.btl_chr_mdef2[idx] = 0;
		app.btl_chr_flg[idx] = 0;
		app.btl_chr_flg3[idx] = 0;
		app.btl_chr_stat[idx] = stat;
		app.btl_chr_size[idx] = size;
		app.btl_chr_area[idx] = (short)area;
		app.btl_chr_ptn[idx] = ptn;
		app.btl_chr_ptn_chg[idx] = -1;
		app.btl_chr_img_idx[idx] = img;
		app.btl_chr_alpha[idx] = 100;
		app.btl_chr_alpha_now[idx] = 1f;
		app.btl_chr_vector[idx] = 0;
		app.btl_chr_turn[idx] = 0;
		app.btl_chr_pos[idx] = 0;
		app.btl_chr_pos_ofsz[idx] = 0f;
		app.btl_chr_skill[idx] = 0;
		app.btl_chr_skill_tag[idx] = 0;
		for (int i = 0; i < KEY_DIR_24; i++) {
			stat_counter_set(app, idx, i, 0, 0);
		}
		for (int i = 0; i < 401; i++) {
			app.skill_cool_time[idx, i] = 0;
		}
		if (type == 0) {
			int chr = -img - 1;
			app.btl_chr_img_no[idx] = chr;
			app.btl_chr_bp_write[idx] = app.scr_hensu[800 + chr];
			app.btl_chr_width[idx] = 100;
			app.btl_chr_height[idx] = 150;
		} else {
			int e = idx - app.btl_ply_max;
			app.btl_chr_img_no[idx] = (img < 0) ? 0 : (img & 255);
			if ((flg & 16) != 0) {
				app.btl_chr_flg2[idx] |= 262144;
			}
			app.btl_chr_death_turn[e] = 0;
			for (int i = 0; i < 20; i++) {
				app.btl_mon_ev_cnt[e][i] = 0;
				app.btl_mon_ev_chk[e][i] = false;
			}
			app.steal_end_chk[e][0] = app.steal_end_chk[e][1] = app.steal_end_chk[e][2] = app.steal_end_chk[e][3] = false;
			app.kibako_open_chr_flg[e] = false;
			app.btl_chr_width[idx] = (int)(150 * Mathf.Abs(app.btl_chr_scale[idx, 0]));
			app.btl_chr_height[idx] = (int)(150 * app.btl_chr_scale[idx, 1]);
			btl_mon_fbx_road(app, (img < 0) ? -1 : (img & 255), (img >> 8) & 255, e, area - 6);
			app.btl_emy_max++;
		}
		app.btl_chr_max++;
	}

	/// <summary>
	/// Places every fighter: the party at btl_chr_pos_dat (front row, btl_chr_pos 0), the
	/// enemies at their areas (btl_chr_pos is their row, 0 = front) with their scale.
	/// </summary>
	private void btl_chr_pos_set(GameLib app)
	{
		int i;
		for (i = 0; i < app.btl_ply_max; i++) {
			app.btl_chr_pos[i] = 0;
			int obj = app.scr_hensu[1050 + app.btl_chr_area[i]];
			if (obj >= 0 && GSYS.cobj_data_obj[obj] != null) {
				btl_chr_pos_reset(app, i, 0, 0f, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
				M_postRotate2(obj, app.btl_chr_pos_dat[i, 3], app.btl_chr_pos_dat[i, 4], app.btl_chr_pos_dat[i, 5]);
			}
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			int area = app.btl_chr_area[i] - 6;
			app.btl_chr_pos[i] = area / 3;
			int obj = 8 + i - app.btl_ply_max;
			if (GSYS.cobj_data_obj[obj] != null) {
				M_postTranslate2(obj, emy_pos_get(app, i, area, 0), emy_pos_get(app, i, area, 1), emy_pos_get(app, i, area, 2) + app.btl_chr_pos_ofsz[i]);
				M_postRotate2(obj, emy_pos_get(app, i, area, 3), emy_pos_get(app, i, area, 4), emy_pos_get(app, i, area, 5));
				M_postScale(obj, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
			}
		}
	}

	/// <summary>
	/// Releases the battle models and effects: the enemy models and shadows (objects 8-11 and
	/// 126-129) and their textures (108-111), the effect objects on every fighter, and the
	/// boss glows.
	/// </summary>
	private void btl_chr_img_init(GameLib app)
	{
		int m;
		for (m = 0; m < 4; m++) {
			deleteGameObjectRec(8 + m);
			deleteGameObjectRec(126 + m);
			deleteTexRec(108 + m);
		}
		for (m = 0; m < 12; m++) {
			if (app.btl_efe_obj_id_ijou[m] != null) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[m]);
				app.btl_efe_obj_id_ijou[m] = null;
			}
		}
		for (m = 0; m < 4; m++) {
			if (app.btl_efe_obj_id_emy[m] != null) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[m]);
				app.btl_efe_obj_id_emy[m] = null;
			}
		}
		for (m = 0; m < 8; m++) {
			if (app.btl_efe_obj_id[m] != null) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[m]);
				app.btl_efe_obj_id[m] = null;
			}
		}
		if (app.lboss_gokou_id != null) {
			UnityEngine.Object.Destroy(app.lboss_gokou_id);
			app.lboss_gokou_id = null;
		}
		if (app.lboss_gokou_id2 != null) {
			UnityEngine.Object.Destroy(app.lboss_gokou_id2);
			app.lboss_gokou_id2 = null;
		}
		GSYS.res_unload_req_flg = 1;
	}
}
