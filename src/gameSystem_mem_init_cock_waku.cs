/*
 * Groups helpers for one game system: item attribute checks and carry limits, paged menu cursor
 * arithmetic, a five-slot menu input handler, one-time allocation of the nested arrays in GameLib,
 * sound volume setting, unscaled and centred pattern drawing, stretched window frames, the
 * on-screen control overlay drawn each frame, and large-glyph number strings. Most methods read or
 * update the shared GameLib passed as app or taken from gameLibWork. draw_ptn2 and
 * draw_ptn_center3 save the scaling flags, clear them for one draw and restore them.
 * cock_waku_draw resets the two field-button flags first and sets them again only for buttons it
 * draws as active. app_mem_init must run before any code indexes the inner arrays it allocates.
 */
using UnityEngine;
using System;
using System.Text;

public partial class gameSystem
{

	/// <summary>
	/// Returns true when the first word of item row num shares any bit with zoku, so a zoku holding
	/// several bits matches if either bit is set.
	/// </summary>
	private bool isZokuItem (int num, int zoku)
	{
		bool isIt = false;

		if ((item_dat_tbl [num] [0] & zoku) != 0) {
			isIt = true;
		}
		return isIt;
	}

	/// <summary>
	/// Items with attribute bit 1 use the weapon limit from get_now_wep_have_max; every other item
	/// is capped at 99.
	/// </summary>
	private int getHaveItemMax (int num)
	{
		gameSystem.GameLib app = gameLibWork;
		int maxitem = 99;

		if (isZokuItem (num, 1))
			maxitem = get_now_wep_have_max (app);
		return maxitem;
	}

	/// <summary>
	/// The caller's max comes back unchanged unless the item has a zoku bit, in which case it
	/// becomes 99 or the weapon limit.
	/// </summary>
	private int getZokuHaveItemMax (int num, int zoku, int max)
	{
		if (isZokuItem (num, zoku)) {
			max = getHaveItemMax (num);
		}
		return max;
	}

	/// <summary>
	/// For bit-1 items the count is the total weapon count, not a per-item count; add lets a caller
	/// ask what the count would be after gaining add more.
	/// </summary>
	private int getHaveItemCnt (int num, int add = 0)
	{
		gameSystem.GameLib app = gameLibWork;
		int cnt = 0;

		if (isZokuItem (num, 1)) {
			cnt = get_have_wep_num (app) + add;
		} else {
			cnt = get_have_item_num (app, num, 0) + add;
		}
		return cnt;
	}

	/// <summary>
	/// Moves one page back, wrapping from the first page to the last. Example: max 23, show 10,
	/// start 0, csr 3 gives start 20 and csr 23, clamped to 22. With max 20 the computed start
	/// equals max, so start becomes 10 and csr 13. Otherwise start 10, csr 14 becomes 0, 4.
	/// </summary>
	private void menu_page_up (ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max)
	{
		if (menu_start - menu_show_max < 0) {
			menu_start = (menu_max / menu_show_max) * menu_show_max;
			if (menu_start == menu_max) {
				menu_start = menu_max - menu_show_max;
				menu_csr = menu_csr + ((menu_max - menu_show_max) / menu_show_max) * menu_show_max;	
			} else {
				menu_csr = menu_csr + ((menu_max / menu_show_max) * menu_show_max);
			}
			if (menu_csr >= menu_max)
				menu_csr = menu_max - 1;
		} else {
			menu_start = menu_start - menu_show_max;
			menu_csr = menu_csr - menu_show_max;
		}
	}
	
	/// <summary>
	/// Moves one page forward. When no later page exists it wraps to start 0 and keeps the cursor's
	/// offset within the page (csr 24, show 10 gives 4).
	/// </summary>
	private void menu_page_down (ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen)
	{
		if (menu_start + menu_show_max >= menu_max) {
			menu_start = 0;
			menu_csr = menu_csr % menu_show_max;
		} else {
			menu_start = menu_start + menu_show_max;
			menu_csr = menu_csr + menu_show_max;
			// A cursor past the last item moves to the first column of the last row: max 23, xlen
			// 2 gives (22 / 2) * 2 = 22.
			if (menu_csr >= menu_max)
				menu_csr = ((menu_max - 1) / menu_xlen) * menu_xlen;
		}
	}
	
	/// <summary>
	/// Returns the cursor slot on confirm and -1 otherwise. Input is read only with no dialog open,
	/// a non-empty list and no slide animation running (menu_pos_spd_x 0).
	/// </summary>
	private int menu_proc (gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
	{
		int i;
		int input_flg = 0;
		int ret = -1;

		if (bcol != -1) {
			__setColor (app, bcol);
			_fillRect (x, y, sizex, sizey);
		}
		if (app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0) {
			// The four shortcut triggers count only while none of the listed held bits are down.
			// The first press moves the cursor to that slot; pressing the slot already under the
			// cursor sets input_flg, which confirms it below.
			if ((app.joyCnt & (1024L | 128L | 64L | 8L | 1L)) == 0 && (app.joyTrg & (262144L | 524288L | 1048576L | 2097152L)) != 0) {
				i = app.menu_idx_start + get_sc_key_idx (app.joyTrg & (262144L | 524288L | 1048576L | 2097152L)) - 4;
				if (app.menu_csr != i) {
					app.menu_csr = i;
					snd_req_sub (app, KEY_DIR_9, 1);
				} else {
					input_flg = 1;
				}
			}
			// Confirm returns at once with the current slot, skipping the -1 return.
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || input_flg != 0) {
				snd_req_sub (app, KEY_DIR_10, 1);
				return app.menu_csr;
			} else if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0) {
				snd_req_sub (app, KEY_DIR_9, 1);
				// Up at slot 0 flicks round to slot 4. From any other slot it starts a slide with
				// speed +1, and the slide blocks further input until it ends.
				if (app.menu_csr == 0) {
					menu_flick_set (app, 4, app.menu_csr, 1, 1);
				} else {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
				}
			} else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0) {
				snd_req_sub (app, KEY_DIR_9, 1);
				// Down mirrors up: slot 4 flicks to slot 0; otherwise a slide with speed -1
				// starts.
				if (app.menu_csr == 4) {
					menu_flick_set (app, 0, app.menu_csr, 1, 1);
				} else {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
				}
			}
		}

		return ret;
	}
	
	/// <summary>
	/// Fills already-created outer arrays with fresh zeroed rows, so calling it again discards all
	/// stored contents. The sizes here set the index ranges the rest of the code relies on.
	/// effect_work_init runs last.
	/// </summary>
	private void app_mem_init (gameSystem.GameLib app)
	{
		int i;

		for (i = 0; i < 256; i++) {
			app.map_emy_data [i] = new sbyte[256];
			app.map_ex_data [i] = new short[256];
			app.map_ex2_data [i] = new short[256];
			app.map_ex_data_hit [i] = new short[256];
		}

		for (i = 0; i < 50; i++) {
			app.scr_stop [i] = new short[4];
		}

		for (i = 0; i < 102; i++) {
			app.map_worp [i] = new sbyte[11];
		}

		for (i = 0; i < 5; i++) {
			app.sav_tmp_dat [i] = new short[124];
			app.sav_tmp_dat_name [i] = new string[8];
		}

		for (i = 0; i < 4; i++) {
			app.map_item_max_keep_tbl [i] = new sbyte[2];
			app.lvup_cnt [i] = new sbyte[6];
			app.lvup_ani [i] = new sbyte[6];
		}

		for (i = 0; i < 6; i++) {
			app.map_mon_put_dat [i] = new short[2];
		}

		for (i = 0; i < 3; i++) {
			app.map_mon_pat_tbl [i] = new short[6];
		}

		for (i = 0; i < 4; i++) {
			app.monster_dat_tbl [i] = new int[22];
			app.btl_mon_ev_cnt [i] = new sbyte[20];
			app.steal_end_chk [i] = new bool[4];
			app.btl_mon_ev_chk [i] = new bool[20];
			app.btl_emy_skill [i] = new short[5];
		}
		for (i = 0; i < 300; i++) {
			app._tex_size [i] = new short[2];	
		}

		for (i = 0; i < 6; i++) {
			app.btl_get_skill [i] = new short[30];
		}
		
		for (i = 0; i < 100; i++) {
			app.draw_2d_req_efe_tbl [i] = new int[4];
		}
		
		// Each of the 3000 damage entries gets 9 shorts and 9 groups of 3 sbytes.
		for (i = 0; i < 3000; i++) {
			app.req_dam_tbl [i] = new short[9];
			app.btl_dam_moji [i] = new sbyte[9][];
			for (int j = 0; j < 9; j++) {
				app.btl_dam_moji [i] [j] = new sbyte[3];
			}
		}
		
		for (i = 0; i < 12; i++) {
			app.btl_chr_stat_counter [i] = new sbyte[38];
			app.btl_stat_chk_start_cnt [i] = new sbyte[38];
			app.btl_stat_chk_max_cnt [i] = new sbyte[38];
		}
		
		for (i = 0; i < 16; i++) {
			app.move_pos_x [i] = new short[20];
			app.move_pos_y [i] = new short[20];
			app.move_spd [i] = new short[20];
			app.move_wait [i] = new short[20];
			app.move_muki [i] = new sbyte[20];
			app.move_jmp [i] = new sbyte[20];
			app.move_pyon_cnt [i] = new sbyte[20];
			app.move_flg_set [i] = new int[20];
			app.move_flg_clr [i] = new int[20];
			app.move_pyon_rot [i] = new sbyte[20];
			app.move_pru_cnt [i] = new sbyte[20];
			app.move_ptn_num [i] = new short[20];
			app.move_ang [i] = new sbyte[20];
			app.move_ang_cnt [i] = new sbyte[20];
			app.move_alpha [i] = new sbyte[20];
			app.move_alpha_time [i] = new sbyte[20];
			app.move_efe_para [i] = new sbyte[20][];
			app.move_snd_para [i] = new sbyte[20][];
			for (int j = 0; j < 20; j++) {
				app.move_efe_para [i] [j] = new sbyte[7];
				app.move_snd_para [i] [j] = new sbyte[2];
			}
			// These parameter tables nest four levels deep, and the third level holds a single
			// entry of 2 shorts.
			app.move_fset_para [i] = new short[20][][];
			app.move_hset_para [i] = new short[20][][];
			app.move_cmd_para [i] = new short[20][][];
			for (int j = 0; j < 20; j++) {
				app.move_fset_para [i] [j] = new short[1][];
				app.move_hset_para [i] [j] = new short[1][];
				app.move_cmd_para [i] [j] = new short[1][];
				for (int k = 0; k < 1; k++) {
					app.move_fset_para [i] [j] [k] = new short[2];
					app.move_hset_para [i] [j] [k] = new short[2];
					app.move_cmd_para [i] [j] [k] = new short[2];
				}
			}
			app.move_pyon_rot_frame [i] = new sbyte[20];
			app.move_draw_ofx [i] = new sbyte[20];
			app.move_draw_ofy [i] = new sbyte[20];
			app.move_blend_add [i] = new sbyte[20];
			app.move_blend_add_cnt [i] = new sbyte[20];
			app.move_blend_add_time [i] = new sbyte[20];
			app.move_pos_z [i] = new int[20];
			app.move_zspd [i] = new int[20];
		}
		
		// The wk_ rows match one row of the move_ tables: 20 entries with the same inner sizes.
		for (i = 0; i < 20; i++) {
			app.wk_move_efe_para [i] = new sbyte[7];
			app.wk_move_snd_para [i] = new sbyte[2];
			app.wk_move_fset_para [i] = new short[1][];
			app.wk_move_hset_para [i] = new short[1][];
			app.wk_move_cmd_para [i] = new short[1][];
			for (int k = 0; k < 1; k++) {
				app.wk_move_fset_para [i] [k] = new short[2];
				app.wk_move_hset_para [i] [k] = new short[2];
				app.wk_move_cmd_para [i] [k] = new short[2];
			}
		}
		
		for (i = 0; i < 120; i++) {
			app.worp_para [i] = new int[4];	
		}
		
		for (i = 0; i < 4; i++) {
			app.uin_posi [i] = new short[4];	
		}
		
		for (i = 0; i < 30; i++) {
			app.top_msg_tbl [i] = new short[9];	
		}
		
		// key_disp_ofs lives in shared_data, not in app; cock_waku_draw reads entry 0 for the
		// virtual stick position.
		for (i = 0; i < 11; i++) {
			shared_data.key_disp_ofs [i] = new KeyOfs (); 
		}
		
		effect_work_init ();
	}
	/// <summary>
	/// sys_save stores volumes as percentages and they are divided down to 0..1, so 80 becomes 0.8.
	/// Slot 2 is the main volume and is also cached in shared_data.
	/// </summary>
	private void snd_vol_chg (gameSystem.GameLib app)
	{
		shared_data.sound_main_vol = (float)app.sys_save [2] / 100;
		Slb.SndDrv.vol_set (shared_data.sound_main_vol, (float)app.sys_save [26] / 100, (float)app.sys_save [27] / 100);
	}
	
	/// <summary>
	/// Only channel idx, which must be 0..2, changes; the other two are passed as -1. Setting
	/// channel 0 to zero also stops sound effect slot 0.
	/// </summary>
	private void snd_vol_chg_idx (int idx, float vol)
	{
		float[] setVol = new float[]{ -1f, -1f, -1f };
		setVol [idx] = vol / 100;
		Slb.SndDrv.vol_set (setVol [0], setVol [1], setVol [2]);
		if (vol == 0) {
			if (idx == 0)
				Slb.SndDrv.se_stop (0);
		}
	}
	
	/// <summary>
	/// Clearing both scaling flags makes this one draw unscaled. Restoring them afterwards keeps
	/// the caller's setting for later draws.
	/// </summary>
	private void draw_ptn2 (gameSystem.GameLib app, int ptn, int x, int y)
	{
		int tmp_cut_bai_flg = draw_cut_bai_flg;
		int tmp_pos_bai_flg = draw_pos_bai_flg;

		draw_cut_bai_flg = 0;
		draw_pos_bai_flg = 0;
		draw_ptn (app, ptn, x, y);
		draw_cut_bai_flg = tmp_cut_bai_flg;
		draw_pos_bai_flg = tmp_pos_bai_flg;
		
	}
	
	/// <summary>
	/// all_ptn holds four ints per pattern, and the low 16 bits of the third are the width. Width
	/// 64 and x 100 draw from x 68.
	/// </summary>
	private void draw_ptn_center2 (gameSystem.GameLib app, int ptn, int x, int y)
	{
		int n;
		n = ptn * 4;
		x -= (app.all_ptn [n + 2] & 0xffff) / 2;
		draw_ptn2 (app, ptn, x, y);
	}
	
	/// <summary>
	/// Centres on both axes, using the fourth int as height, and draws at 100% scale with colour
	/// col and the scaling flags suspended.
	/// </summary>
	private void draw_ptn_center3 (gameSystem.GameLib app, int ptn, int x, int y, int col)
	{
		int n;
		int tmp_cut_bai_flg = draw_cut_bai_flg;
		int tmp_pos_bai_flg = draw_pos_bai_flg;
		
		n = ptn * 4;
		x -= (app.all_ptn [n + 2] & 0xffff) / 2;
		y -= (app.all_ptn [n + 3] & 0xffff) / 2;
		draw_cut_bai_flg = 0;
		draw_pos_bai_flg = 0;
		draw_ptn_sub2 (app, ptn, x, y, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
		draw_cut_bai_flg = tmp_cut_bai_flg;
		draw_pos_bai_flg = tmp_pos_bai_flg;
	}
	
	private void window_draw3 (gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
	{
		int backcol = 100, frameMoji = 532;
		int base_cel = 0, c_w, c_h;
		float new_h, new_w;

		// Bit 1048576 blinks the background between 50 and 100, toggling every two sysTim ticks.
		// Bit 32768 then overrides either choice with 30.
		if ((mode & 1048576) != 0) {
			backcol = 50 + (app.sysTim / 2 & 1) * 50;
		} else if ((mode & 16384) != 0) {
			backcol = icade_col_par_get (0);
		}
		if ((mode & 32768) != 0)
			backcol = 30;
		// Nothing is drawn unless one of bits 4096, 2048, 64 or 32 is set.
		if ((mode & (4096 | 2048 | 64 | 32)) != 0) {
			// Scales are percentages of a 52 px base. wh 270 gives 260 / 52 = 5.0 and c_w 500; the
			// added 0.009 lifts a float just under a whole percent before truncation.
			new_w = (wh - 10) / (float)52;
			new_h = (ht - 10) / (float)52;
			c_w = (int)(((new_w) + 0.009) * 100);
			c_h = (int)(((new_h) + 0.009) * 100);
			// Bit 64 shifts every frame cell down by 9 and uses background pattern 523; bits 16384
			// and 4096 together also use 523.
			if ((mode & 64) != 0) {
				base_cel = 9;
				frameMoji = 523;
			} else if ((mode & (16384|4096)) == (16384|4096)) {
				frameMoji = 523;
			}
			if ((mode & 2048) == 0)
				draw_ptn_sub2 (app, frameMoji, x + 5, y + 5, c_w, c_h, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//背景
			if ((mode & 4096) == 0) {
				// Corners are 28 px, so the edges stretch a 4 px pattern over wh - 56. wh 260
				// gives 51, drawn at 5100%, which is 204 px between x + 28 and x + wh - 28.
				new_w = (wh - 8 * 7) / (float)4;
				c_w = (int)(((new_w) + 0.009) * 100);
				draw_ptn_sub2 (app, 525 - base_cel, x + 28, y, c_w, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//横上線
				draw_ptn_sub2 (app, 530 - base_cel, x + 28, y + ht - 28, c_w, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//横下線
				new_h = (ht - 8 * 7) / (float)4;
				c_h = (int)(((new_h) + 0.009) * 100);
				draw_ptn_sub2 (app, 527 - base_cel, x, y + 28, 100, c_h, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//縦左線
				draw_ptn_sub2 (app, 528 - base_cel, x + wh - 28, y + 28, 100, c_h, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//縦右線
				draw_ptn_sub2 (app, 524 - base_cel, x, y, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//左上
				draw_ptn_sub2 (app, 526 - base_cel, x + wh - 28, y, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//右上
				draw_ptn_sub2 (app, 529 - base_cel, x, y + ht - 28, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//左下
				draw_ptn_sub2 (app, 531 - base_cel, x + wh - 28, y + ht - 28, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);				//右下
			}
		}
	}
	
	/// <summary>
	/// Reset at the start of each cock_waku_draw, so the flags reflect only buttons drawn active in
	/// the current call.
	/// </summary>
	private void initFieldButton ()
	{
		isEnableFieldButtonMapEscape = false;
		isEnableFieldButtonPortableCurio = false;
	}

	/// <summary>
	/// True only when scr_hensu 264 and 261 are both 0 and scr_hensu 299 is 13 or 16.
	/// </summary>
	private bool isEnableEscapeTown ()
	{
		gameSystem.GameLib app = gameLibWork;
		bool bOK = false;

		if (app.scr_hensu [264] == 0 && app.scr_hensu [261] == 0) {
			if (app.scr_hensu [299] == 13 || app.scr_hensu [299] == 16) {
				bOK = true;
			}
		}
		return bOK;
	}

	/// <summary>
	/// One flag bit per button slot, ORed into the touch key buffers (slot i gives bit i).
	/// </summary>
	private static long[] key_idx_flg_tbl = key_idx_flg_tbl_make();

	/// <summary>
	/// Read once from LogWin when the class is initialised; it picks Japanese or English strings
	/// throughout.
	/// </summary>
	public static bool japan = LogWin.japan;

	private void cock_waku_draw (gameSystem.GameLib app, int mode)
	{
		int x, y, i, group, scale, find, key_size;
		int menu_flg = 1;
		int key_flg = 1;
		int alpha = 100;
		int curio_scale = 100;
		int curio_ofx = 0;
		int curio_ofy = 0;
		int ptn_w, ptn_h;

		initFieldButton ();
		x = 0;
		y = 0;
		// Menu buttons hide during an effect wait or when the low 7 bits of efe_draw_flg are 11 or
		// 12. Phase 13 with player flag 1024 hides the touch keys as well.
		if (app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 && (app.efe_draw_flg & 127) == 11 || (app.efe_draw_flg & 127) == 12)) {
			menu_flg = 0;
		} else if (app.gamPha == 13 && (app.gchr_flg [app.plyIdx] & 1024) != 0) {
			menu_flg = 0;
			key_flg = 0;
		}
		// Outside phase 13 the overlay always draws. In phase 13 it draws only when the script is
		// idle and all airship values are 0, or scr_hensu 3 is 14 or 15, or an effect wait is
		// running.
		if (app.gamPha != 13 || (!Scr_lock_chk (app) && app.scr_msg_wait == 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0 || (app.scr_hensu [3] == 14 || app.scr_hensu [3] == 15 || app.efe_wait_pha != 0))) {
			if (shared_data.key_spr_not_draw == 0 && key_flg != 0 && app.heal_auto_pha == 0 && app.riremito_pha == 0 && app.map_portal_pha == 0) {
				if (shared_data.syswindow_key_on_wait > 0 || (shared_data.sys_window_flg & 257) == 0 && ((shared_data.sys_window_flg & 32) == 0 && (shared_data.sys_window_flg & 16) != 0 || (shared_data.sys_window_flg & 47) == 0)) {
					// While cock_half_wait is under 40, alpha falls 10 per call to a floor of 40,
					// so 100 reaches 40 in six calls. After that it climbs back 10 per call to
					// 100.
					if (app.cock_half_wait < 40) {
						if (app.cock_draw_alpha > 40) {
							app.cock_draw_alpha -= 10;
						} else {
							app.cock_draw_alpha = 40;
						}
						alpha = app.cock_draw_alpha;
					} else if (app.cock_draw_alpha != 100) {
						if (app.cock_draw_alpha < 100) {
							app.cock_draw_alpha += 10;
						} else {
							app.cock_draw_alpha = 100;
						}
						alpha = app.cock_draw_alpha;
					}
					// sys_save 44 scales the result as a percentage: 40 at a setting of 70 gives
					// 28.
					alpha = alpha * app.sys_save [44] / 100;
					int font_idx;
					int btn_typ = select_btn_typ_get (app);
					if (btn_typ != 0) {
						x = 746 + disp_size_ofs;
						y = 468 + screen_ofy;
						select_btn_draw (app, btn_typ, x, y, alpha);
					}
					// The virtual stick draws when sys_save 28 is above 1 and sys_save 31 is 0; a
					// value of 3 draws it at 120%.
					if (app.sys_save [28] > 1 && app.sys_save [31] == 0) {
						x = 44 + shared_data.key_disp_ofs [0].ofsX - disp_size_ofs;
						y = 340 + shared_data.key_disp_ofs [0].ofsY + screen_ofy;
						scale = 100;
						if (app.sys_save [28] == 3) {
							scale = 120;
						}
						find = 0;
						if (shared_data.key_deg != -1) {
							// The direction must match one of these eight flag values exactly,
							// including the two-bit combinations. Otherwise, or when key_deg is
							// -1, font image 2 is drawn.
							long[] dir_flg_tbl = new long[]{ 64L, 65L, 1L, 129L, 128L, 136L, 8L, 72L };
							int[] dir_font_tbl = new int[]{ 3, 7, 4, 8, 5, 9, 6, 10 };
							for (i = 0; i < 8; i++) {
								if (shared_data.analog_key_dir_flg == dir_flg_tbl [i]) {
									font_idx = dir_font_tbl [i];
									SprReqSub (shared_data.sys_tex_font [font_idx], x, y, -1, -1, -1, -1, 0, 0, scale, scale, 0, -1, 0, alpha, 100);
									find = 1;
									break;
								}
							}
						}
						if (find == 0) {
							SprReqSub (shared_data.sys_tex_font [2], x, y, -1, -1, -1, -1, 0, 0, scale, scale, 0, -1, 0, alpha, 100);
						}
					}
					// The touch key 10 area is the system image size plus 40 px each way, scaled
					// by key_size.
					if (gchr_rinsetu_idx != -1) {
						x = 746 + disp_size_ofs;
						y = 468 + screen_ofy;
						select_btn_draw (app, 1, x, y, alpha);
						key_size = 100;
						x = 726 + disp_size_ofs;
						y = 448 + screen_ofy;
						sys_key_req (10, x, y, (get_sys_image_size (0, 0) + 40) * key_size / 100, (get_sys_image_size (0, 1) + 40) * key_size / 100, 1, 2);
					}
					if (menu_flg != 0) {
						if (app.scr_flg [15] == 0 && app.scr_hensu [261] == 0 && app.btl_jump == 0 && app.sys_save [55] != 0) {
							menu_ckpt_item_draw (app, 2, 875 + screen_ofx, 15 - screen_ofy, 3, 0, 16);
							icase_joy_act_req (106, 0);
						}
						// The curio button appears only while item 371 is held. Under the same
						// progress condition that places the escape button at y 115, the curio
						// drops to y 215.
						if (get_have_item_num (app, 371, 0) != 0) {
							int curio_alpha = 100;
							x = 875 + screen_ofx;
							y = 115 - screen_ofy;
							if (app.scr_hensu [20] >= 90 && app.scr_hensu [184] >= 10) {
								y = 215 - screen_ofy;
							}
							curio_scale = 100;
							curio_ofx = 0;
							curio_ofy = 0;
							// While key 17 is held the icon grows to 120%, shifted by half the
							// growth so it stays centred: width 80 gives an offset of -8.
							if ((app.joy & key_idx_flg_tbl [17]) != 0L) {
								curio_scale = 120;
								ptn_w = get_ptn_width (app, 72);
								ptn_h = get_ptn_height (app, 72);
								curio_ofx = (ptn_w - ptn_w * curio_scale / 100) / 2;
								curio_ofy = (ptn_h - ptn_h * curio_scale / 100) / 2;
							}
							curio_alpha = curio_alpha * app.sys_save [141] / 100;
							// While fading, the fade alpha replaces the sys_save 141 setting
							// rather than being scaled by it.
							if (app.cock_half_wait < 40) {
								curio_alpha = app.cock_draw_alpha;
							} else if (app.cock_draw_alpha != 100) {
								curio_alpha = app.cock_draw_alpha;
							}
							group = monster_group_get (app, app.gchr_x [app.plyIdx] / app.map_cel_size, app.gchr_y [app.plyIdx] / app.map_cel_size, 1);
							// Active only when the player's map cell belongs to a monster group
							// with a map_mayose entry other than -1. Only then is touch key 17
							// registered; otherwise the icon is dimmed and overlaid with pattern
							// 95.
							if (group >= 0 && map_mayose_dat_tbl [group * 2] != -1) {
								draw_ptn_sub2 (app, 72, x + 10 + curio_ofx, y + 10 + curio_ofy, curio_scale, curio_scale, 0, curio_alpha, 100, 0, 0, 0, 0, 0, 0);
								sys_key_req (17, x - 20, y, 90, 90, 1, 2);
								isEnableFieldButtonPortableCurio = true;
							} else {
								draw_ptn_sub2 (app, 72, x + 10 + curio_ofx, y + 10 + curio_ofy, curio_scale, curio_scale, 0, curio_alpha, 50, 0, 0, 0, 0, 0, 0);
								draw_ptn_sub2 (app, 95, x + 24 + curio_ofx, y + 23 + curio_ofy, 60, 60, 0, curio_alpha, 50, 0, 0, 0, 0, 0, 0);
							}
						}
						pad_chg_draw (app, alpha);
					}
				}
			}
			if (app.riremito_pha != 0) {
				__setColor (app, 0xffffff);
				// Phase 1 of riremito shows a two-choice window, with the highlight taken from
				// (selAsk + 1) & 1.
				if (app.riremito_pha == 1) {
					if (japan) {
						sel_window_draw (app, 8, 205, menu_sel_str_tbl [15], menu_sel_ans_str_tbl [15], 2, (app.selAsk + 1) & 1, 19, 1);
					} else {
						sel_window_draw (app, 8, 205, e_menu_sel_str_tbl [15], e_menu_sel_ans_str_tbl [15], 2, (app.selAsk + 1) & 1, 19, 1);
					}
				}
			}
		}
		if (menu_flg != 0 && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) {
			// The script-idle test is ORed with scr_hensu 3 being neither 26 nor 27, so either one
			// lets the return buttons draw.
			if (!Scr_lock_chk (app) && app.scr_msg_wait == 0 || app.scr_hensu [3] != 26 && app.scr_hensu [3] != 27) {
				// Mode 1 draws only return code 3, at the lower right.
				if (mode != 1) {
					if (app.c_menu_return [0] != 0) {
						// Outside phase 34, or with a menu open, codes 3, 2, 4 and 9 use
						// right-side positions. Phase 34 with no menu puts codes 3, 2 and 4 near
						// the top left.
						if (app.gamPha != 34 || app.mnuFlg != 0) {
							if (app.c_menu_return [0] == 3) {
								menu_ckpt_item_draw (app, 0, 872, 546, 2, 0, 8);
							} else if (app.c_menu_return [0] == 2) {
								menu_ckpt_item_draw (app, 1, 875 + screen_ofx, 315 - screen_ofy, 2, 0, 8);
							} else if (app.c_menu_return [0] == 4) {
								menu_ckpt_item_draw (app, 0, 872, 546, 0, 0, 8);
							} else if (app.c_menu_return [0] == 9) {
								menu_ckpt_item_draw (app, 3, 872, 546, 2, 0, 8);
							} else if (app.c_menu_return [0] == 17) {
								// Code 17 enables double-touch detection once and draws the skip
								// hint.
								if (!double_touch_chk_flg) {
									double_touch_init (true);
								}
								__setColor (app, 0xffffff);
								if (japan) {
									_drawString ("ダブルクリックでスキップ", 670, 6);
								} else {
									_drawString ("Double Click to Skip", 670, 6);
								}
							}
						} else if (app.c_menu_return [0] == 3) {
							menu_ckpt_item_draw (app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
						} else if (app.c_menu_return [0] == 2) {
							menu_ckpt_item_draw (app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8);
						} else if (app.c_menu_return [0] == 4) {
							menu_ckpt_item_draw (app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
						}
					}
					if (app.c_menu_return [1] != 0) {
						if (app.c_menu_return [1] == 5) {
							// The escape button shares the curio's progress condition. It is
							// active when the monster group has an entry or isEnableEscapeTown
							// holds, and dimmed with pattern 95 otherwise.
							if (app.scr_hensu [20] >= 90 && app.scr_hensu [184] >= 10 && app.map_portal_pha == 0) {
								int escape_group = monster_group_get (app, app.gchr_x [app.plyIdx] / app.map_cel_size, app.gchr_y [app.plyIdx] / app.map_cel_size, 1);
								if (escape_group >= 0 && map_mayose_dat_tbl [escape_group * 2] != -1 || isEnableEscapeTown ()) {
									menu_ckpt_item_draw (app, 35, 875 + screen_ofx, 115 - screen_ofy, 3, 0, 9);
									isEnableFieldButtonMapEscape = true;
								} else {
									int escape_alpha = 100;
									menu_ckpt_item_draw (app, 35, 875 + screen_ofx, 115 - screen_ofy, 3, 0, 0);
									if (app.cock_half_wait < 40) {
										escape_alpha = app.cock_draw_alpha;
									} else if (app.cock_draw_alpha != 100) {
										escape_alpha = app.cock_draw_alpha;
									}
									escape_alpha = escape_alpha * app.sys_save [141] / 100;
									draw_ptn_sub2 (app, 95, 875 + screen_ofx + 24, 115 - screen_ofy + 23, 60, 60, 0, escape_alpha, 50, 0, 0, 0, 0, 0, 0);
								}
							}
						} else if (app.c_menu_return [1] == 41) {
							menu_ckpt_item_draw (app, 5, 15 - screen_ofx, 15 - screen_ofy, 3, 0, 9);
						} else if (app.c_menu_return [1] == 6) {
							menu_ckpt_item_draw (app, 7, 685, 18, 3, 0, 9);
						} else if (app.c_menu_return [1] == 16) {
							menu_ckpt_item_draw (app, 0, 685, 18, 3, 0, 9);
						}
					}
				} else {
					if (app.c_menu_return [0] != 0 && app.c_menu_return [0] == 3) {
						menu_ckpt_item_draw (app, 0, 879 + screen_ofx, 559 + screen_ofy, 2, 0, 8);
					}
				}
			}
		}
	}

	/// <summary>
	/// Digits are produced least significant first and inserted at the front. zketa sets a minimum
	/// digit count, padded with the zero glyph, and the do-while always emits at least one digit.
	/// -7 with zketa 3 gives the glyphs for 007 with the full-width minus in front.
	/// </summary>
	private string get_str_large_num (gameSystem.GameLib app, int data, int zketa)
	{
		int kuri;
		int hugou = 0;
		System.Text.StringBuilder item = new System.Text.StringBuilder ();
		if (data < 0) {
			hugou = 1;
			data *= -1;
		}
		do {
			kuri = data % 10;
			data /= 10;
			if (japan) {
				item.Insert (0, num_str_large [kuri]);
			} else {
				item.Insert (0, e_num_str_large [kuri]);
			}
			if (zketa != 0) {
				zketa--;
			}
		} while (data != 0 || zketa != 0);
		if (hugou != 0) {
			item.Insert (0, "－");
		}
		return item.ToString ();
	}
	
	/// <summary>
	/// Same digit loop for long values, with no sign handling.
	/// </summary>
	private string get_str_large_numL (gameSystem.GameLib app, long data, int zketa)
	{
		long kuri;
		System.Text.StringBuilder item = new System.Text.StringBuilder ();

		do {
			kuri = data % 10;
			data /= 10;
			if (japan) {
				item.Insert (0, num_str_large [kuri]);
			} else {
				item.Insert (0, e_num_str_large [kuri]);
			}
			if (zketa != 0) {
				zketa--;
			}
		} while (data != 0 || zketa != 0);
		return item.ToString ();
	}

	/// <summary>
	/// Counts decimal digits up to six. 1234 stops at index 3 and returns 4, any value of 0 or less
	/// returns 1, and anything above 99999 returns 6.
	/// </summary>
	private int get_num_keta (gameSystem.GameLib app, int data)
	{
		int[] tbl = {
			9, 99, 999, 9999, 99999, 999999
		};
		int keta = 0;
		
		for (keta = 0; keta < tbl.Length - 1; keta++) {
			if (data <= tbl [keta])
				break;
		}
		return keta + 1;
	}
}
