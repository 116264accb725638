using UnityEngine;
using System;

/// <summary>
/// Battle work fields that no other file declares, the battle data tables they need, and the
/// smaller battle and encounter helpers that btl_main and the field code call.
/// </summary>
public partial class gameSystem
{
	//--------------------------------------------------------------
	// Effect request side buffers. efe_req (gameSystem_effect_req_sound.cs) fills one slot per request and
	// draw_req_effect spawns it; shared_data keeps the number and position of each slot.
	//--------------------------------------------------------------
	sbyte[] efe_buff_data_mode = new sbyte[200];		// target + 1 (0 = none)
	sbyte[] efe_buff_data_act_mode = new sbyte[200];	// nonzero: spawn against now_act_ply_*2
	short[] efe_buff_data_efe_file_no = new short[200];	// -1 = nothing left to spawn
	short[] efe_buff_data_mk_wait = new short[200];		// frames before spawning
	Vector3[] efe_buff_hatudou_pos = new Vector3[200];	// start point
	Vector3[] efe_buff_target_pos = new Vector3[200];	// end point
	float[] efe_buff_data_size = new float[200];

	// The acting character captured for each request slot.
	byte[] kp_now_act_ply_obj_idx = new byte[200];
	GameObject[] kp_now_act_ply_obj = new GameObject[200];
	string[] kp_now_ply_motion_name = new string[200];
	Vector3[] kp_now_act_ply_pos = new Vector3[200];
	Vector3[] kp_now_act_ply_scale = new Vector3[200];

	// Acting character used for effects and motions (the object index of now_act_ply_obj).
	public byte now_act_ply_obj_idx;
	// Second actor, used by requests whose act_mode is set.
	public byte now_act_ply_obj_idx2;
	public GameObject now_act_ply_obj2;
	public string now_ply_motion_name2 = string.Empty;
	public Vector3 now_act_ply_pos2;

	// Effect requests still pending; efe_control frees the slots once both reach 0.
	int req_efe_idx;
	int req_efe_idx2;
	float req_efe_speed = 1f;
	float req_efe_delay;
	float req_efe_size = 1f;

	// Effect camera request.
	int efe_cam_idx = -1;
	int efe_cam_time;
	bool efe_cam_idx_off_flg;

	// Camera shake: strong while cam_shake_flg is set, weak while cam_shake_time2 counts down.
	bool cam_shake_flg;
	int cam_shake_time;
	int cam_shake_time2;

	// Set by btl_cock_draw when it registers the auto button; pha_btl clears it after btl_main,
	// so btl_main sees whether the button was on screen last frame.
	bool isDrawAutoButton;

	// 1 while the player walks on the field (gameSystem_gctrl_gchr_move.cs); the battle start clears it.
	int player_move_flg;

	// Counted up by the field after a battle that asks for a quick save (gameSystem_btl_phase_flow.cs:460, gameSystem_gctrl_player_main.cs:1503).
	long game_q_save_flg;

	//--------------------------------------------------------------
	// Tables
	//--------------------------------------------------------------

	/// <summary>
	/// Enemy placement: rows 0-8 are the nine enemy areas (area - 6; row = depth (area-6)/3,
	/// column = side (area-6)%3), then the same nine for sizes S (+9), LONG (+18), BIGW (+27),
	/// BIG (+36) and MAX (+45). Columns are x, y, z and rotation x, y, z. Enemies stand on the -x
	/// side, the party on +x (pha_btl_ini3 brings the party in from +5).
	/// </summary>
	float[,] btl_mon_pos_dat = btl_mon_pos_dat_make();

	static float[,] btl_mon_pos_dat_make()
	{
		float[,] tbl = new float[54, 6];
		float[] depth = { -2.6f, -3.8f, -5.0f };
		float[] side = { -1.5f, 0.0f, 1.5f };
		for (int blk = 0; blk < 6; blk++) {
			for (int area = 0; area < 9; area++) {
				int row = area / 3;
				int col = area % 3;
				float x = depth[row];
				float z = side[col];
				if (blk == 3) {
					// BIGW covers its area and the one beside it (area - 1).
					if (col > 0) {
						z = (side[col] + side[col - 1]) / 2f;
					}
				} else if (blk == 2 || blk == 4) {
					// LONG and BIG cover their area and the one behind it (area + 3).
					if (row < 2) {
						x = (depth[row] + depth[row + 1]) / 2f;
					}
				} else if (blk == 5) {
					// MAX covers the whole field.
					x = depth[1];
					z = side[1];
				}
				tbl[blk * 9 + area, 0] = x;
				tbl[blk * 9 + area, 1] = 0f;
				tbl[blk * 9 + area, 2] = z;
				tbl[blk * 9 + area, 3] = 0f;
				tbl[blk * 9 + area, 4] = 0f;
				tbl[blk * 9 + area, 5] = 0f;
			}
		}
		return tbl;
	}

	/// <summary>
	/// First pattern of each character's battle sprite set, by character id (0-7). btl_char_disp
	/// adds 3, 7, 8, 9, 10 and 11 to it for the other poses, so each set spans 12 patterns.
	/// </summary>
	short[] btl_ptn_start = { 0, 12, 24, 36, 48, 60, 72, 84 };

	/// <summary>
	/// Tint steps for the targeted enemy, indexed by (sysTim % 16) >> 2.
	/// </summary>
	int[] tag_ani = { 0, 2, 4, 2 };

	/// <summary>
	/// Enemy numbers that appear only in the arena. None is known, so the list is empty and the
	/// check in gameSystem_menu_farm_draw.cs returns 0.
	/// </summary>
	short[] tougijyou_senyou_monster = new short[0];

	/// <summary>
	/// Enemy multipliers in percent by difficulty scr_flg[140] (easy, normal, hard, expert):
	/// speed, defence, and the level used for the rank bonus.
	/// </summary>
	int[] game_lv_spd_late = { 90, 100, 110, 120 };
	int[] game_lv_def_late = { 80, 100, 120, 150 };
	int[] slv_late = { 80, 100, 120, 150 };

	//--------------------------------------------------------------
	// Character stats
	//--------------------------------------------------------------

	// scr_hensu slots per stat: 0 max HP (two-word), 1 SP, 2 STR, 3 VIT, 4 INT, 5 SPD.
	static readonly int[] stat_base_idx = { 402, 418, 474, 490, 498, 506 };

	static readonly int[] stat_add_idx = { 722, 730, 936, 944, 960, 952 };
	// High words of the two-word HP slots.
	static readonly int[] stat_hp_idx2 = { 1123, 1131, 1139 };
	// chr_para_get modes for the totals.
	static readonly int[] stat_para_mode = { 8, 9, 2, 3, 4, 5 };

	/// <summary>
	/// Stat of character chr: mode 0 the level base, 1 the part added by seeds and events,
	/// 2 the total (base + equipment + added, capped as chr_para_get caps it).
	/// </summary>
	int get_stat(GameLib app, int chr, int stat, int mode)
	{
		int ret;
		if (mode == 2) {
			ret = chr_para_get(app, chr, stat_para_mode[stat]);
		} else if (mode == 0) {
			if (stat == 0) {
				ret = sint_get2(app, app.scr_hensu, stat_base_idx[0] + chr, stat_hp_idx2[0] + chr);
			} else {
				ret = app.scr_hensu[stat_base_idx[stat] + chr];
			}
		} else {
			if (stat == 0) {
				ret = sint_get2(app, app.scr_hensu, stat_add_idx[0] + chr, stat_hp_idx2[2] + chr);
			} else {
				ret = app.scr_hensu[stat_add_idx[stat] + chr];
			}
		}
		return ret;
	}

	/// <summary>
	/// Changes the added part of a stat: mode 1 adds val, mode 0 sets it to val. Callers check
	/// the caps before calling.
	/// </summary>
	void stat_add_set(GameLib app, int chr, int stat, int val, int mode)
	{
		if (stat == 0) {
			if (mode == 0) {
				sint_set2(app, app.scr_hensu, stat_add_idx[0] + chr, stat_hp_idx2[2] + chr, val);
			} else {
				sint_add2(app, app.scr_hensu, stat_add_idx[0] + chr, stat_hp_idx2[2] + chr, val);
			}
		} else {
			if (mode == 0) {
				app.scr_hensu[stat_add_idx[stat] + chr] = (short)val;
			} else {
				app.scr_hensu[stat_add_idx[stat] + chr] = (short)(app.scr_hensu[stat_add_idx[stat] + chr] + val);
			}
		}
	}

	/// <summary>
	/// Refreshes a character after its equipment changed. Weapon attack and armour defence are
	/// read from the equipped items whenever chr_para_get runs, so what is left is to keep the
	/// current HP and SP within the new maxima. hp_mode 1 is the equipment preview, which must
	/// leave the character unchanged, so it does nothing.
	/// </summary>
	void all_stat_add(GameLib app, int chr, int hp_mode)
	{
		if (hp_mode != 0 || chr < 0 || chr >= 6) {
			return;
		}
		int max = chr_para_get(app, chr, 8);
		if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > max) {
			sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, max);
		}
		max = chr_para_get(app, chr, 9);
		if (app.scr_hensu[410 + chr] > max) {
			app.scr_hensu[410 + chr] = (short)max;
		}
	}

	/// <summary>
	/// Level growth of the base stats: value at stored level lv (0-based) is
	/// start + lv * step + lv * lv / curve, per stat in get_stat order.
	/// </summary>
	static readonly int[][] lvup_grow_tbl = {
		new int[] { 40, 12, 8 },	// max HP
		new int[] { 10, 2, 40 },	// SP
		new int[] { 8, 2, 30 },		// STR
		new int[] { 6, 2, 30 },		// VIT
		new int[] { 6, 2, 30 },		// INT
		new int[] { 6, 2, 40 },		// SPD
	};

	/// <summary>
	/// Sets the level base stats of character chr (0-5) from its stored level
	/// scr_hensu[738 + chr]. Mode 2 also resets the experience still needed for the next level
	/// (746 + chr*2) and the experience total (808 + chr*2) to match the level, as when a level is
	/// set directly (new game, script). Companions (6 and up) take their values from
	/// otomon_para_get and are left alone.
	/// </summary>
	void lvup_dat_set(GameLib app, int chr, int mode)
	{
		if (chr < 0 || chr >= 6) {
			return;
		}
		int lv = app.scr_hensu[738 + chr];
		if (lv < 0) {
			lv = 0;
		}
		int[] val = new int[6];
		for (int s = 0; s < 6; s++) {
			long v = lvup_grow_tbl[s][0] + (long)lv * lvup_grow_tbl[s][1] + (long)lv * lv / lvup_grow_tbl[s][2];
			long cap = (s == 0) ? 99999 : 9999;
			if (v > cap) {
				v = cap;
			}
			val[s] = (int)v;
		}
		sint_set2(app, app.scr_hensu, 402 + chr, 1123 + chr, val[0]);
		for (int s = 1; s < 6; s++) {
			app.scr_hensu[stat_base_idx[s] + chr] = (short)val[s];
		}
		if (mode == 2) {
			// Experience to the next level uses the same tables as exp_dat_set.
			sint_set(app, app.scr_hensu, 746 + chr * 2, lvup_next_exp_get(lv + 1));
			long total = 0;
			for (int i = 1; i <= lv; i++) {
				total += lvup_next_exp_get(i);
				if (total > 999999999) {
					total = 999999999;
					break;
				}
			}
			sint_set(app, app.scr_hensu, 808 + chr * 2, (int)total);
		}
	}

	/// <summary>
	/// Experience needed to reach stored level lv, read like exp_dat_set reads it.
	/// </summary>
	int lvup_next_exp_get(int lv)
	{
		if (lv < 98) {
			return ply_next_lv[lv];
		}
		int index = (lv - 99) / 100;
		if (index < 0) {
			index = 0;
		} else if (index >= ply_next_lv2.Length) {
			index = ply_next_lv2.Length - 1;
		}
		return ply_next_lv2[index];
	}

	//--------------------------------------------------------------
	// Encounter groups
	//--------------------------------------------------------------

	/// <summary>
	/// Encounter group of map cell (cx, cy): the zone byte of map_emy_data, which indexes
	/// map_monster_group_tbl (and map_mayose_dat_tbl by group * 2). Zone 0 or below means no
	/// monsters. Mode 0 is the random-encounter lookup and also answers -1 while the map has no
	/// enemy table; mode 1 (lure, chained battles) only reads the cell.
	/// </summary>
	int monster_group_get(GameLib app, int cx, int cy, int mode)
	{
		if (mode == 0 && app.map_emy_flg == 0) {
			return -1;
		}
		if (app.map_emy_data == null || cx < app.map_emy_data_x_st || cx >= app.map_emy_data_x_ed || cy < app.map_emy_data_y_st || cy >= app.map_emy_data_y_ed) {
			return -1;
		}
		int grp = app.map_emy_data[cx][cy];
		if (grp <= 0 || grp >= map_monster_group_tbl.Length) {
			return -1;
		}
		return grp;
	}

	/// <summary>
	/// Encounter group at sea. The caller indexes map_monster_group_tbl with the result
	/// directly, so it is always a group: the cell's own zone, else the nearest cell that has one,
	/// else group 0.
	/// </summary>
	int sea_monster_group_get(GameLib app, int cx, int cy)
	{
		int grp = monster_group_get(app, cx, cy, 1);
		if (grp >= 0) {
			return grp;
		}
		int w = app.map_emy_data_x_ed - app.map_emy_data_x_st;
		int h = app.map_emy_data_y_ed - app.map_emy_data_y_st;
		int rmax = (w > h) ? w : h;
		for (int r = 1; r < rmax; r++) {
			for (int dy = -r; dy <= r; dy++) {
				for (int dx = -r; dx <= r; dx++) {
					if (dx != -r && dx != r && dy != -r && dy != r) {
						continue;
					}
					grp = monster_group_get(app, cx + dx, cy + dy, 1);
					if (grp >= 0) {
						return grp;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Highest monster level in encounter group grp (monster_dat_tbl2 column 3, 0-based).
	/// </summary>
	int monster_group_lv_get(int grp)
	{
		int lv = 0;
		if (grp < 0 || grp >= map_monster_group_tbl.Length) {
			return 0;
		}
		for (int i = 0; i < map_monster_group_tbl[grp].Length; i++) {
			int btl = map_monster_group_tbl[grp][i];
			if (btl < 0 || btl >= monster_group_tbl.Length) {
				continue;
			}
			// Rows below 150 list candidates in columns 0-3; other rows are fixed monsters.
			int cnt = (btl < 150) ? 4 : monster_group_tbl[btl].Length;
			for (int j = 0; j < cnt && j < monster_group_tbl[btl].Length; j++) {
				int mon = monster_group_tbl[btl][j];
				if (mon >= 0 && mon < monster_dat_tbl2.Length && monster_dat_tbl2[mon][3] > lv) {
					lv = monster_dat_tbl2[mon][3];
				}
			}
		}
		return lv;
	}

	/// <summary>
	/// Highest level in the party, 0-based like scr_hensu[738 + id].
	/// </summary>
	int party_max_lv_get(GameLib app)
	{
		int lv = 0;
		for (int i = 0; i < 6; i++) {
			int chr = app.scr_hensu[1050 + i];
			if (chr >= 0 && chr < 6 && app.scr_hensu[738 + chr] > lv) {
				lv = app.scr_hensu[738 + chr];
			}
		}
		return lv;
	}

	/// <summary>
	/// How far the party is above the monsters of group grp, in steps of 5 levels (negative when
	/// the monsters are stronger, 0 for no group). The field lengthens the encounter interval by
	/// 10% per step.
	/// </summary>
	int monster_lv_chk_sub(GameLib app, int grp)
	{
		if (grp < 0) {
			return 0;
		}
		return (party_max_lv_get(app) - monster_group_lv_get(grp)) / 5;
	}

	/// <summary>
	/// 1 when the monsters of zone grp are not weaker than the party. While the encounter charm
	/// (scr_hensu[1094]) runs, a 0 here cancels the battle.
	/// </summary>
	int monster_lv_chk(GameLib app, int grp)
	{
		return (grp > 0 && monster_lv_chk_sub(app, grp) <= 0) ? 1 : 0;
	}

	/// <summary>
	/// Tier of the treasure chests and rocks that can join a battle, per encounter zone (the zone
	/// byte of map_emy_data): 0-5, or -1 where none are placed. None on the shipped maps (zones
	/// 0-2), which have no chest or rock monsters.
	/// </summary>
	sbyte[] haichi_tier_tbl = { -1, -1, -1 };

	/// <summary>
	/// Tier of the treasure chests that can join the current battle (191 + tier, 197 + tier for
	/// the rare ones), from the zone at the player's cell: 0-5, or -1 where none are placed or no
	/// monsters live. It also sets emy_takara_num, the number of chest rolls now_monster_set
	/// makes.
	/// </summary>
	int haichi_kibako_idx(GameLib app)
	{
		int tier = haichi_tier_get(app);
		app.emy_takara_num = (tier >= 0) ? 1 : 0;
		return tier;
	}

	/// <summary>
	/// Tier of the rocks (203 + tier) and of the lure jars and blocks (220/226 + tier), in the
	/// same way as haichi_kibako_idx. It sets emy_iwa_num, the number of rock rolls.
	/// </summary>
	int haichi_iwa_idx(GameLib app)
	{
		int tier = haichi_tier_get(app);
		app.emy_iwa_num = (tier >= 0) ? 1 : 0;
		return tier;
	}

	int haichi_tier_get(GameLib app)
	{
		int grp = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1);
		if (grp < 0 || grp >= haichi_tier_tbl.Length) {
			return -1;
		}
		return haichi_tier_tbl[grp];
	}

	//--------------------------------------------------------------
	// Field helpers
	//--------------------------------------------------------------

	/// <summary>
	/// Nonzero while the player walks at the doubled speed, so the scroll is not doubled again.
	/// </summary>
	int speed_max_chk(GameLib app)
	{
		return (app.gchr_spd[app.plyIdx] >= 60 / cel_move_cnt * 2) ? 1 : 0;
	}

	/// <summary>
	/// True when slippery tiles do not make the player slide: the same protection (event flag
	/// scr_hensu[304] or equipment effect 204) that keeps the player from sliding on ice.
	/// </summary>
	bool spike_chk(GameLib app)
	{
		return app.scr_hensu[304] != 0 || soubi_kouka_chk(app, -1, 204) != 0;
	}

	//--------------------------------------------------------------
	// Small battle helpers
	//--------------------------------------------------------------

	/// <summary>
	/// 1 when monster mon_no counts the turns its fallen companions stay down
	/// (btl_chr_death_turn): a monster of that number in this battle has a revive skill
	/// (skill_data_tbl column 9 == KEY_DIR_8), which the enemy brain uses on them.
	/// </summary>
	int death_cnt_add_mon_no_chk(int mon_no)
	{
		GameLib app = gameLibWork;
		for (int i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			if (app.btl_emy_no[i - app.btl_ply_max] != mon_no) {
				continue;
			}
			short[] skl = app.btl_emy_skill[i - app.btl_ply_max];
			for (int j = 0; skl != null && j < skl.Length; j++) {
				if (skl[j] >= 0 && skl[j] < skill_data_tbl.Length && skill_data_tbl[skl[j]][9] == KEY_DIR_8) {
					return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 1 when a confused fighter may turn on the other side: both sides still have someone
	/// standing, and the battle is not the guided one (317 == 150).
	/// </summary>
	int tag_emy_chr_chg_chk(GameLib app)
	{
		if (app.scr_hensu[317] == 150) {
			return 0;
		}
		return (living_chr_get(app, 0) > 0 && living_chr_get(app, 1) > 0) ? 1 : 0;
	}

	/// <summary>
	/// Clears the per-target effect delays that stat_chg_draw staggers.
	/// </summary>
	void tag_req_wait_reset(GameLib app)
	{
		for (int i = 0; i < app.btl_req_wait_time.Length; i++) {
			app.btl_req_wait_time[i] = 0;
		}
	}

	/// <summary>
	/// Clears the per-target hit and critical results of a normal attack.
	/// </summary>
	void nor_atk_flg_reset(GameLib app)
	{
		for (int i = 0; i < app.btl_chr_max; i++) {
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
		}
		app.attack_hit_flg = false;
	}

	/// <summary>
	/// Steals from enemy idx. Each enemy holds three items, monster_dat_tbl columns 16
	/// (common), 17 (rare) and 18 (very rare); steal_end_chk marks the ones already taken.
	/// Mode 0 is the steal skill, mode 1 the weapon's steal option (rarer). The message goes to
	/// steal_msg and is shown by btl_main at the end of the action.
	/// </summary>
	void skill_steal_set(GameLib app, int idx, int mode)
	{
		if (idx < app.btl_ply_max || idx >= app.btl_chr_max) {
			return;
		}
		int e = idx - app.btl_ply_max;
		if (app.steal_msg_idx >= app.steal_msg.Length) {
			return;
		}
		// Rarity: 3 in 100 very rare, 17 in 100 rare, else common (the weapon option only
		// reaches the common item).
		int rare = 0;
		int rnd = srnd(app) % 100;
		if (mode == 0) {
			if (rnd < 3) {
				rare = 2;
			} else if (rnd < 20) {
				rare = 1;
			}
		}
		int item = app.monster_dat_tbl[e][KEY_DIR_2 + rare];
		if (item < 0 || app.steal_end_chk[e][rare]) {
			if (japan) {
				app.steal_msg[app.steal_msg_idx] = "何も盗めなかった";
			} else {
				app.steal_msg[app.steal_msg_idx] = "Couldn't steal anything!";
			}
		} else {
			app.steal_end_chk[e][rare] = true;
			app.steal_item_no[app.steal_msg_idx] = item;
			steal_item_set(app, item, idx, rare, false);
		}
		app.steal_msg_idx++;
	}

	//--------------------------------------------------------------
	// Turn order
	//--------------------------------------------------------------

	/// <summary>
	/// Full wait of one turn, in the units of btl_act_que_time_cnt.
	/// </summary>
	int act_time_full_get(GameLib app)
	{
		int stn = app.btl_act_stn_time;
		if (stn <= 0) {
			stn = 1;
		}
		return stn * KEY_DIR_26;
	}

	/// <summary>
	/// Wait of fighter idx after acting: a full turn at the standard speed, shorter for faster
	/// fighters. Fighters with no speed (boxes) never come round.
	/// </summary>
	int act_time_get(GameLib app, int idx)
	{
		int agl = app.btl_chr_agl[idx];
		if (agl <= 0) {
			return int.MaxValue / 4;
		}
		long full = act_time_full_get(app);
		long t = full * app.btl_act_stn_time / agl;
		if (t > full * 4) {
			t = full * 4;
		}
		if (t < 1) {
			t = 1;
		}
		return (int)t;
	}

	/// <summary>
	/// Sets the wait counters after the queue has been ordered (btl_que_tbl_set): mode 0 the
	/// party and 1 the enemies get one turn's wait by speed; 2 (first strike) does both and
	/// puts the enemies a full turn behind; 3 (ambush) puts the party a full turn behind.
	/// </summary>
	void act_time_ini(GameLib app, int mode)
	{
		int i;
		int full = act_time_full_get(app);
		if (mode == 0 || mode == 2 || mode == 3) {
			for (i = 0; i < app.btl_ply_max; i++) {
				app.btl_act_que_time_cnt[i] = act_time_get(app, i);
				if (mode == 3) {
					app.btl_act_que_time_cnt[i] += full;
				}
			}
		}
		if (mode == 1 || mode == 2 || mode == 3) {
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
				app.btl_act_que_time_cnt[i] = act_time_get(app, i);
				if (mode == 2) {
					app.btl_act_que_time_cnt[i] += full;
				}
			}
		}
		// The order was already fixed by the caller; from here the queue entries that wait
		// less go first.
		for (i = 0; i < app.btl_chr_max; i++) {
			app.btl_act_que_tbl_back[i] = app.btl_act_que_tbl[i];
		}
		btlm_que_move_time = 0;
	}

	//--------------------------------------------------------------
	// Turn order strip
	//--------------------------------------------------------------

	// Order shown by the strip and its slide timer (0 = at rest).
	int[] btlm_que_disp_tbl = new int[12];
	int btlm_que_move_time;

	/// <summary>
	/// Checks the shown order (btl_act_que_tbl_back) against the real one and starts the slide
	/// when they differ.
	/// </summary>
	void que_tbl_move_chk(GameLib app)
	{
		int live = app.btl_chr_max - app.btl_chr_death;
		bool diff = false;
		for (int i = 0; i < live && i < 12; i++) {
			if (app.btl_act_que_tbl_back[i] != app.btl_act_que_tbl[i]) {
				diff = true;
				break;
			}
		}
		if (diff && btlm_que_move_time == 0) {
			for (int i = 0; i < 12; i++) {
				btlm_que_disp_tbl[i] = app.btl_act_que_tbl_back[i];
				app.btl_act_que_tbl_back[i] = app.btl_act_que_tbl[i];
			}
			btlm_que_move_time = 8;
		}
		if (btlm_que_move_time > 0) {
			btlm_que_move_time--;
		}
	}

	/// <summary>
	/// Draws the turn order along the top of the screen: a portrait per fighter still
	/// standing, the next actor first (marked), sliding from the old order while the slide runs.
	/// </summary>
	void que_tbl_move_draw(GameLib app)
	{
		int live = app.btl_chr_max - app.btl_chr_death;
		int x0 = 10 - screen_ofx;
		int y0 = 8 - screen_ofy;
		const int step = 56;
		for (int i = 0; i < live && i < 12; i++) {
			int chr = app.btl_act_que_tbl_back[i];
			if (chr < 0 || chr >= app.btl_chr_max || app.btl_chr_hp[chr] <= 0) {
				continue;
			}
			int x = x0 + i * step;
			if (btlm_que_move_time > 0) {
				// Slide from the place the fighter had in the old order.
				int old = i;
				for (int j = 0; j < 12; j++) {
					if (btlm_que_disp_tbl[j] == chr) {
						old = j;
						break;
					}
				}
				x = x0 + (i * step * (8 - btlm_que_move_time) + old * step * btlm_que_move_time) / 8;
			}
			if (chr < app.btl_ply_max) {
				int id = app.scr_hensu[1050 + app.btl_chr_area[chr]];
				int ptn = btl_cmd_bup_tbl[(id >= 0 && id < btl_cmd_bup_tbl.Length) ? id : 0] + 1;
				draw_ptn_sub(app, ptn, x, y0, 60, 60, 0);
			} else {
				// Enemies are shown by their target-picker mark (295 + grid cell).
				int cell = app.btl_chr_area[chr] - 6;
				draw_ptn_sub(app, 295 + ((cell % 3) * 2 + (cell / 3)) % 4, x, y0, 50, 50, 0);
			}
			if (i == 0) {
				draw_ptn_sub(app, 146, x + 14, y0 + 44 + app.curTim2, 60, 60, 0);
			}
		}
	}
}
