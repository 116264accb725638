using UnityEngine;

// Constants the files use and nobody declares. The code went through a literal->name
// substitution, so most of these names only stand for a number; each value is argued from the
// places that use it (file:line in the comment).
public partial class gameSystem
{
	//----------------------------------------------------------------------------------------
	// Button slots (sys_key_req index). KEY_DIR_n = n + 14, as the declared ones are.
	//----------------------------------------------------------------------------------------

	// Sound volume slot: BGM uses sys_save[2], the others sys_save[KEY_DIR_12] (gameSystem_effect_req_sound.cs:935-939),
	// and the option reset sets exactly sys_save[2] and sys_save[26] to 50 (gameSystem_menu_load_draw_option.cs:649-650).
	public const int KEY_DIR_12 = 0x001a;
	// gameSystem_ver_kakin_dat_ueki.cs:447 image slot of sys08 (n + 14).
	public const int KEY_DIR_19 = 0x0021;
	// Phase 34 is the battle (Src:1602 "case 34: pha_btl") = gamPha KEY_DIR_20 (gameSystem_btl_phase_flow.cs:33).
	public const int KEY_DIR_20 = 0x0022;
	// n + 14.
	public const int KEY_DIR_24 = 0x0026;
	// gameSystem_world_draw_image_set.cs:214 sys_key_req(0x27) pairs with joyTrg & _KEY_DIR_25 at gameSystem_world_player_main.cs:567.
	public const int KEY_DIR_25 = 0x0027;
	// n + 14.
	public const int KEY_DIR_27 = 0x0029;
	// n + 14.
	public const int KEY_DIR_28 = 0x002a;
	// sys_save[KEY_DIR_29] = sys_save[43], gameSystem_btl_ini_map.cs:43.
	public const int KEY_DIR_29 = 0x002b;
	// gameSystem_ver_kakin_dat_ueki.cs:387 image slot of sys01 (n + 14).
	public const int KEY_DIR_30 = 0x002c;
	// Slot after KEY_DIR_31 (45) and before KEY_DIR_ASTER (47); sys_save[KEY_DIR_MENU] is the
	// touch-effect switch (gameSystem_g3d_req_touch_event.cs:450) and the option reset sets sys_save[46] = 1 (gameSystem_menu_load_draw_option.cs:667).
	public const int KEY_DIR_MENU = 0x002e;
	// Comment at gameSystem_btl_phase_flow.cs:196 (gamPha != KEY_DIR_ASTER /*47*/); phase 47 = battle end init (Src:1699).
	public const int KEY_DIR_ASTER = 0x002f;
	// gameSystem_menu_load_draw_option.cs:273 the analog keys are bits 51..53 (1L << slot); gameSystem_key_button_tilt.cs:960 the analog slots run
	// KEY_DIR_ANA_ALL (50) .. KEY_DIR_ANA_ALL4 and index analog_gage_x_w[4].
	public const int KEY_DIR_ANA_ALL2 = 0x0033;
	public const int KEY_DIR_ANA_ALL3 = 0x0034;
	public const int KEY_DIR_ANA_ALL4 = 0x0035;
	// Items from 320 are counted in scr_flg[600 + n - 320] up to 659 (gameSystem_cock_wrt_overlay.cs:361), item 374 exists
	// (scr_flg[654], gameSystem_skill_tables_btl_exp.cs:1553) so the list loops (gameSystem_encounter_map_name.cs:714) need at least 55; the option reset
	// (gameSystem_menu_load_draw_option.cs:672) sets sys_save[55] = 1 (the tap-menu switch, gameSystem_gctrl_player_main.cs:983); scr_flg[56], [58], [59]
	// and [60] have other uses (gameSystem_gctrl_map_write_v2.cs:503, gameSystem_scr_msg_draw_flg_set.cs:493, gameSystem_auto_heal_res_download.cs:906-922), [55] is free for the '\S'
	// default (gameSystem_scr_go_interpreter.cs:225).
	public const int KEY_DIR_ALL = 0x0037;
	// scr_flg[KEY_DIR_MAX] is the screen-dim mode read at gameSystem_cock_wrt_overlay.cs:64-81 (alpha_mode = value - 1,
	// cleared when the alpha in scr_flg[64] reaches 0); the only writer of that mode is the HALF
	// command, which stores it in scr_flg[19] (gameSystem_code_draw_string.cs:2017-2089). Note: the eff_no branch at
	// gameSystem_menu_ctrl_main.cs:609 is then shadowed by eff_no <= KEY_DIR_5 (19) at gameSystem_menu_ctrl_main.cs:454, and the farm prompt at
	// gameSystem_menu_farm_draw.cs:665 shares menu_sel_str_tbl[19] with the shop prompt at gameSystem_cock_wrt_overlay.cs:1001.
	public const int KEY_DIR_MAX = 0x0013;

	// item_effect_no_tbl column 0 runs 46,47,48,49,50,51,X,53..58,Y,60,Z,62..68 (gameSystem_btl_cockpit_draw.cs:86):
	// X = 52, Y = 59, Z = 61. Rows 57 and 59 are twins with column 3 = 59 / KEY_DIR_SCMAX_STEP.
	public const int KEY_DIR_CHK_ALLOW_BROTH = 0x0034;
	public const int KEY_DIR_SCMAX_STEP = 0x003b;
	public const int KEY_DIR_SCMAX_REC = 0x003d;
	// item_effect_no_tbl (gameSystem_btl_cockpit_draw.cs:86): every other row with column 4 = 402 has column 1 = 12 (rows
	// 8-13, 20), so row 19 {31, SCMAX_SPD, 3, 21, 402} gives 12.
	public const int SCMAX_SPD = 0x000c;
	// item_effect_no_tbl row 7 column 3 lies between 14 and 17, and column 4 = 401 = value + 385
	// as in the rows with 17 -> 402 and 20 -> 405.
	public const int CHK_ALLOW_KEIZ = 0x0010;

	// Flag 54 is the vehicle flag: scr_flg_set case 54 -> world_flg_ride_map_set(1) (gameSystem_scr_msg_draw_flg_set.cs:489)
	// and gameSystem_scr_action_chk_msg.cs:403 tests prm == KEY_SENSOR_INIT against world_flg_ride_map_get(1); the option
	// reset gives sys_save[54] = 2 (gameSystem_menu_load_draw_option.cs:671), the middle of the 1/3 tests at gameSystem_encounter_map_name.cs:63-69.
	public const int KEY_SENSOR_INIT = 0x0036;

	// Button slot count: sys_button_key/sys_button_set_idx are sized by it, and literal 120 is
	// used in its place (gameSystem_hit_worp_run_scr.cs:877 vs gameSystem_ver_kakin_dat_ueki.cs:445; scale 120 at gameSystem_mem_init_cock_waku.cs:568 vs gameSystem_menu_ckpt_item_mbup.cs:78).
	public const int KEY_ALL_WORK_IDX = 120;

	//----------------------------------------------------------------------------------------
	// Key bits: the bit of button slot s is 1L << s (key_idx_flg_tbl, sc_key_tbl), e.g.
	// _KEY_DIR_SOFT1 = 0x100 is slot 8 and _KEY_DIR_SELECT = 0x400 is slot 10 (sys_key_req(10, ...)
	// over the whole screen, Src:937). So _KEY_DIR_x = 1L << KEY_DIR_x.
	//----------------------------------------------------------------------------------------

	public const long _KEY_DIR_SC_UP = 1L << KEY_DIR_SC_UP;		// slot 12, left arrow (gameSystem_world_draw_image_set.cs:221)
	public const long _KEY_DIR_SC_DN = 1L << KEY_DIR_SC_DN;		// slot 13, right arrow (gameSystem_world_draw_image_set.cs:223)
	public const long _KEY_DIR_0 = 1L << 14;					// 49152 = _KEY_DIR_0 | _KEY_DIR_1
	public const long _KEY_DIR_1 = 1L << KEY_DIR_1;
	// int: it is also the 16.16 divisor whose quotient goes into int (gameSystem_effect_req_sound.cs:131).
	public const int _KEY_DIR_2 = 1 << KEY_DIR_2;
	public const long _KEY_DIR_3 = 1L << KEY_DIR_3;				// sys_key_req(17) / joy & key_idx_flg_tbl[17], gameSystem_mem_init_cock_waku.cs
	public const long _KEY_DIR_4 = 1L << KEY_DIR_4;
	public const long _KEY_DIR_5 = 1L << KEY_DIR_5;
	public const long _KEY_DIR_6 = 1L << KEY_DIR_6;				// gameSystem_menu_zukan_ctrl.cs:252: bits 20..22 - 6 = selAsk 0..2
	public const long _KEY_DIR_8 = 1L << KEY_DIR_8;				// 566231040 = bits 22,23,24,29 (gameSystem_gctrl_player_main.cs:1119)
	public const long _KEY_DIR_9 = 1L << KEY_DIR_9;
	public const long _KEY_DIR_14 = 1L << KEY_DIR_14;
	public const long _KEY_DIR_15 = 1L << KEY_DIR_15;
	public const long _KEY_DIR_17 = 1L << KEY_DIR_17;
	public const long _KEY_DIR_20 = 1L << KEY_DIR_20;
	public const long _KEY_DIR_21 = 1L << KEY_DIR_21;			// 35433463808 = bits 14..29 | bit 35 (gameSystem_menu_ctrl_main.cs:1832)
	public const long _KEY_DIR_25 = 1L << KEY_DIR_25;
	public const long _KEY_DIR_MENU = 1L << KEY_DIR_MENU;
	public const long _KEY_DIR_MOVE = 1L << KEY_DIR_MOVE;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;	// 2251799813685248, gameSystem_menu_load_draw_option.cs:275
	public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;	// 4503599627370496, gameSystem_menu_zukan_ctrl.cs:260
	// Bits of slots 14..23 (the ten menu buttons 14 + i, gameSystem_menu_main_yuka_mov.cs:602); the same mask is written
	// 16760832 in get_sc_key_idx(joyTrg & 16760832) at gameSystem_menu_help_ctrl_text.cs:27 and gameSystem_menu_farm_ctrl.cs:725.
	public const long _KEY_DIR_NUM = 0xFFC000L;

	//----------------------------------------------------------------------------------------
	// Touch button states (SYS_KEY_BUTTON_ON = 0x100, MOVE_END = 0x400 are declared).
	//----------------------------------------------------------------------------------------

	// Comments /*512*/ at gameSystem_btl_phase_flow.cs:204/214; {513, SYS_KEY_BUTTON_OFF, 514} at gameSystem_menu_sys_kakin_shop.cs:889; tag bits
	// 128/256/512/1024 = directions 0..3 (1920 at gameSystem_dim_key_pad_move.cs:361).
	public const int SYS_KEY_BUTTON_OFF = 0x0200;
	// A further state bit: case label beside ON, OFF and 0x400 (gameSystem_key_button_tilt.cs:956-968, 1005-1018) and
	// tested with & against a slot holding ON (gameSystem_key_button_tilt.cs:405), so a bit of its own: the next one.
	public const int SYS_KEY_BUTTON_MOVE = 0x0800;

	//----------------------------------------------------------------------------------------
	// Other numbers.
	//----------------------------------------------------------------------------------------

	// Radians to degrees: line_rad_get(...) * 180 / PI (gameSystem_key_button_tilt.cs:677).
	public const float PI = Mathf.PI;
	// The same loop in gameSystem.cs:884 runs columns 8..16 of ini_ply_data.
	public const int SKL_HAS_BIT = 16;
	// scr_hensu[X] >= 95 opens party rows 3..5 everywhere else with X = KEY_DIR_6 = 20
	// (gameSystem_btl_turn_ini_stat.cs:71, gameSystem_imgctrl_notify_util.cs:57); gameSystem_code_draw_string.cs:1540 fills rows 3..5 under the same test.
	public const int SYS_DATA_287 = 20;
	// SYS_SCR_x = KEY_DIR_x: scr_flg_set lets the script set flag KEY_DIR_13 (27) (gameSystem_scr_msg_draw_flg_set.cs:461),
	// the SAVPOS warp flag read at gameSystem_code_draw_string.cs:2634.
	public const int SYS_SCR_13 = 27;
	// scr_flg[36] is "event running" (gameSystem_scr_make_mov_ctrl.cs:949/997); CLRSAV/TKSAV clear it in the saved copy
	// with the other script state (gameSystem_code_draw_string.cs:1877/1905).
	public const int SYS_SCR_22 = 36;
	// Warp effect flag: set to 2/3 at gameSystem_code_draw_string.cs:2623/2632, consumed as scr_flg[53] >= 2 / == 3 after
	// the map load (gameSystem_auto_heal_res_download.cs:813, 931).
	public const int SYS_SCR_ANA_ALL4 = 53;
	// Minutes of a transfer-machine stay (ueki_time_get state 3, gameSystem_ver_kakin_dat_ueki.cs:839). Nothing in the code
	// gives the value: one hour is a placeholder until the data is known.
	public const int TENSOU_KIKAN_TIME = 60;

	//----------------------------------------------------------------------------------------
	// Battle (gameSystem_btl_chr_tween_req.cs).
	//----------------------------------------------------------------------------------------

	// btl_map_png_set: field n loads set_0(50+n); fields 7-18 pass 57..68 and field 14 passes
	// USER_KEY_BUTTON_MAX (64), so STAND_OFS_5x = 5x (gameSystem_btl_chr_tween_req.cs:781-858).
	public const int STAND_OFS_50 = 50;
	public const int STAND_OFS_51 = 51;
	public const int STAND_OFS_52 = 52;
	public const int STAND_OFS_53 = 53;
	public const int STAND_OFS_54 = 54;
	public const int STAND_OFS_55 = 55;
	public const int STAND_OFS_56 = 56;
	// Last argument of image_ptn_set_name_png, 120 / KEY_ALL_WORK_IDX in every other call.
	public const int DST_IMG_WORK = 120;
	// Image slot of the battle background. The name reads "battle types": btl_map_png_set knows
	// 19 fields (0..18), and slot 19 is not used by the field or battle images. Not proven.
	public const int BTYP_MAX = 19;
	// Pattern base of the battle background (the ids in bt_map_kousei_dat must match it). The code
	// does not give it: 723 is the first pattern after the st_mbup blocks (705 + 9 * 0..1) and
	// before bup00 (805), a free range. Placeholder.
	public const int ACT_NAME_STANDBY = 723;

	// Monster size (monster_dat_tbl[m][1]): 4 takes a slot and the one behind it (gameSystem_menu_farm_draw.cs:1052,
	// placement gameSystem_btl_ini_fighters.cs:261) = LONG in area_free_chk; 3 takes a slot and the one beside it
	// (gameSystem_menu_farm_draw.cs:1058, gameSystem_btl_ini_fighters.cs:274) = BIGW; 2 fills all nine slots (gameSystem_menu_farm_draw.cs:1063) = BIG; S = 1; MAX the
	// count after them.
	public const int BTL_CHR_SIZE_S = 1;
	public const int BTL_CHR_SIZE_BIG = 2;
	public const int BTL_CHR_SIZE_BIGW = 3;
	public const int BTL_CHR_SIZE_LONG = 4;
	public const int BTL_CHR_SIZE_MAX = 5;
	// Enemy areas start at 6 (gameSystem_btl_ini_fighters.cs:266: area_chr_chk(app, 6 + slot, 1)).
	public const int AREA_1 = 6;
	// Enemy objects start at 8 (8 + idx - btl_ply_max, gameSystem_btl_motion_req.cs:257, gameSystem_g3d_req_touch_event.cs:142).
	public const int CHR_OBJ_IDX_8 = 8;
	// Player object numbers are scr_hensu[1050 + area] (gameSystem_btl_anime_revival.cs:110).
	public const int HENSU_BTLEND_FBX = 1050;
	// scr_stop rows are x1, y1, x2, y2 (gameSystem_gctrl_map_png_scroll.cs:128-149).
	public const int BSTOP_X1 = 0;
	public const int BSTOP_Y1 = 1;
	public const int BSTOP_X2 = 2;
	public const int BSTOP_Y2 = 3;
	// The counter flag shown with counter 16 (gameSystem_btl_status_counter.cs:140-150: btl_chr_flg & 67108864 draws
	// btl_stat_chk_max_cnt[idx][KEY_DIR_2]); dcount_dat_set starts counter KEY_DIR_2.
	public const int DAMAGE_CALC_FLG = 0x4000000;
	// Equipment effect that blocks the counter (soubi_kouka_chk_sub). The code does not give the
	// number; 220 is past every effect number the code tests (up to 219), so it aliases none.
	// Placeholder until soubi_kouka_tbl is known.
	public const int SPA_EFCT_INVALID_TOP_DAMAGE = 220;

	//----------------------------------------------------------------------------------------
	// Enums.
	//----------------------------------------------------------------------------------------

	// main_koudou_data[0, 1]: gameSystem_btl_auto_brain.cs:152-176 runs the same two branches as gameSystem_imgctrl_notify_util.cs:155-193 with 3
	// (attack follows) and 0 (def_action_set, full heal with effect 166).
	enum eMainKoudouType
	{
		MAIN_KOUDOU_SELF_CURE = 0,
		MAIN_KOUDOU_USE = 3,
	}

	// Block command whose bytes are the parameters (gameSystem_scr_action_chk_msg.cs:546 0xEC): the chest reads them as
	// type, index, count (gameSystem_scr_go_interpreter.cs:1509), as getItemNumScrData does.
	enum eScrCode
	{
		EVT_SET_MSG_ITEM = 0xEC,
	}

	// 0xFE ends a block (gameSystem_scr_action_chk_msg.cs scan).
	enum eType
	{
		type_254 = 254,
	}

	// Callers pass 1 and take entry 0 as the nearest (gameSystem_world_player_main.cs:290): ascending is 1.
	enum eEXE_SORT
	{
		TYP_BIG = 0,
		TYP_ASC = 1,
	}

	// LayoutItem.type set by its constructors (gameSystem_nested_classes.cs:326-329): 1 placement, 2 pattern, 3 string.
	enum eLayout
	{
		LY_BASE = 1,
		LY_PTN = 2,
		LY_STR = 3,
	}

	// btl_chr_stat bit of the stone state (only btl_ply_rock_cnt_get, which has no caller).
	// 0x2000: hits on it deal max HP (gameSystem_btl_dam_draw_req.cs:109) and item effect 72 cures it alone (gameSystem_menu_ctrl_main.cs:611).
	enum mon_status_str
	{
		MST_STAT_B_STONE = 0x2000,
	}
}
