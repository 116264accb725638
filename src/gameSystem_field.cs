using System;
using System.Linq;

public partial class gameSystem
{
	/*-------------------------------------------------------------------------
	// フィールド・メニューの作業変数
	-------------------------------------------------------------------------*/

	// 1マス(60)を何回の移動で渡るか。フィールド開始時(フェーズ12)に4が入る。
	private static sbyte cel_move_cnt = 4;

	private static int mag_trg_flg;				// 決定キーが押されている間 1
	private static int mag_trg_cnt;				// 決定キーを離した回数（2まで）
	private static int old_select_out_flg;

	private long game_synch_timer;
	private long game_synch_timer_old;
	private long game_q_save_wait;				// 移動停止からクイックセーブまでの待ち
	private long game_q_save_data;				// タイトル：クイックセーブの有無（-1 未確認）
	private float movie_loop_cnt;				// タイトル開始時刻

	private int cntPlayMoveStop;				// 進めなかったフレーム数（4まで）
	private int player_old_mov;
	private int move_time_cnter;
	private int move_time_cnter_w;
	private int warp_chk_flg;
	private int kumo_stop;

	private int zoom_tx;						// ピンチ拡大の目標（-1 なし）
	private int zoom_ty;

	private int mini_map_posi;
	private int mini_map_posi_w;
	private int map_name_pos_y;					// マップ名看板の下端

	private int spc_key_st;						// 滑りバッファの先頭
	private int spc_key_ed;						// 滑りバッファの末尾

	private int cobweb_ctrl_cnt;
	private COBWEB_TCB cobweb_mag_lock;

	private bool isDrawButtonMapPage;
	private bool isEnableFieldButtonMapEscape;
	private bool isEnableFieldButtonPortableCurio;

	private int lenIdxSelCtrl;

	private int menu_func_exec_idx;
	private int menu_ret_cancel_flg;
	private int menu_ret_req_flg;
	private sbyte menu_stat_img_set_flg;
	private int cntOptNarabiTbl;
	private bool enableDiscardButton;
	private int page_up_down;					// マウスホイール
	private int page_window_touch_id;
	private int page_window_touch_idx;
	private int waitZukanSearch;

	private int gatya_item_draw_cnt;
	private int gatya_item_page;
	private bool ticket_zero;
	private int cam_shake_set_id;
	private bool req_star3_efe_delete;

	private int trppy_data_ana_ach_hidx;
	private int trppy_data_ana_ach_fidx;
	private int trppy_data_ana_ach_fmem;

	/// <summary>
	/// Enemy HP and attack in percent by difficulty scr_flg[140] (easy, normal, hard, expert),
	/// beside game_lv_spd_late and game_lv_def_late.
	/// </summary>
	private int[] game_lv_late = { 80, 100, 150, 200 };

	/// <summary>
	/// Battle position correction x, y, z per monster image (btl_chr_img_no, 0 to 255). No
	/// per-image values are known, so every image keeps the position from btl_mon_pos_dat.
	/// </summary>
	private short[][] monster_pos_hosei = Enumerable.Range(0, 256).Select(i => new short[3]).ToArray();

	/*-------------------------------------------------------------------------
	// 画面
	-------------------------------------------------------------------------*/

	/// <summary>
	/// Draws the overlays of the screen: the place name sign of a newly entered place
	/// (map_name_ctrl moves it on each frame; messages wait while it shows, gameSystem_scr_go_interpreter.cs), then the
	/// layers requested in cptDrw (message window, menus, shop, portraits and the rest) through
	/// cock_wrt. On top: the message log while it is open (rireki_draw runs it and draws the
	/// cockpit over it), else in the field the cockpit itself (cock_waku_draw: the field's buttons,
	/// the escape dialog). The battle, the lure screen and the world map viewer draw their cockpit
	/// after their own layers.
	/// The layers drawn (cock_wrt's result) are taken out of cptDrw: their controls request them
	/// again each frame (menu_ctrl mirrors mnuFlg, the message, shop and name entry set theirs),
	/// while the portraits (512, which cock_wrt never reports) stay until bup clears them.
	/// </summary>
	private void cock_disp(GameLib app)
	{
		map_name_ctrl(app);
		app.cptDrw &= ~cock_wrt(app, app.cptDrw);
		if (app.rireki_disp_flg != 0)
		{
			rireki_draw(app);
		}
		else if (app.gamPha == KEY_DIR_SC_DN)
		{
			cock_waku_draw(app, 0);
		}
	}

	/*-------------------------------------------------------------------------
	// 主人公の移動
	-------------------------------------------------------------------------*/

	/// <summary>
	/// The leader's walking speed: one step of the movement grid per frame, 60 / cel_move_cnt.
	/// </summary>
	private int chr_mov_spd_get(GameLib app)
	{
		return 60 / cel_move_cnt;
	}

	/// <summary>
	/// Puts character num back on the movement grid (multiples of 60 / cel_move_cnt) before a
	/// step, dropping the remainder the same way the walk code does after a fall. speed is the
	/// step about to be taken; gctrl_gchr_move keeps any speed on that grid itself.
	/// </summary>
	private void ply_pos_correct(GameLib app, int num, int speed)
	{
		int step = 60 / cel_move_cnt;
		int ofs_x = app.gchr_x[num] % step;
		int ofs_y = app.gchr_y[num] % step;

		if (ofs_x != 0)
		{
			app.gchr_x[num] = app.gchr_object_x[num] = (short)(app.gchr_object_x[num] - ofs_x);
		}
		if (ofs_y != 0)
		{
			app.gchr_y[num] = app.gchr_object_y[num] = (short)(app.gchr_object_y[num] - ofs_y);
		}
		if ((ofs_x != 0 || ofs_y != 0) && num < 2)
		{
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}

	/// <summary>
	/// Per step of the party on the field: members who are floating (bit 0x4000 of
	/// scr_hensu[1040 + id], from items, skills or flight equipment) count their steps in
	/// scr_hensu[1029 + id], the counter every float change resets.
	/// </summary>
	private void boots_ctrl(GameLib app)
	{
		int i;
		int id;

		for (i = 0; i < 6; i++)
		{
			id = app.scr_hensu[1050 + i];
			if (id < 0)
			{
				continue;
			}
			if ((app.scr_hensu[1040 + id] & 0x4000) != 0 && app.scr_hensu[1029 + id] < short.MaxValue)
			{
				app.scr_hensu[1029 + id]++;
			}
		}
	}

	/// <summary>
	/// Facing from (x, y) toward (tx, ty): 0 right, 1 up, 2 left, 3 down. The longer axis decides
	/// and equal distances go to the vertical one, as in talk_dir_chk. The same point gives 3.
	/// </summary>
	private sbyte move_muki_get(GameLib app, int x, int y, int tx, int ty)
	{
		int dx = tx - x;
		int dy = ty - y;

		if (Math.Abs(dx) > Math.Abs(dy))
		{
			return (sbyte)((dx > 0) ? 0 : 2);
		}
		return (sbyte)((dy < 0) ? 1 : 3);
	}

	/// <summary>
	/// The living character standing within one cell (60 on both axes) of character num at
	/// (x, y), the nearest one if several, or -1.
	/// </summary>
	private int chr_touch_chk(GameLib app, int num, int x, int y)
	{
		int ret = -1;
		int ret_dis = 0;
		int dx;
		int dy;

		for (int i = 0; i < app.eveChrCnt; i++)
		{
			if (i == num || !gchr_chk_life(app, i))
			{
				continue;
			}
			dx = Math.Abs(app.gchr_x[i] - x);
			dy = Math.Abs(app.gchr_y[i] - y);
			if (dx <= 60 && dy <= 60 && (ret == -1 || dx + dy < ret_dis))
			{
				ret = i;
				ret_dis = dx + dy;
			}
		}
		return ret;
	}

	/// <summary>
	/// Stops the looping move of character chr: its route runs to the end and is then removed,
	/// which lets a message waiting for moving characters (wait 3) go on.
	/// </summary>
	private void move_lop_end_set(GameLib app, int chr)
	{
		int idx = move_chr_chk(app, chr);

		if (idx != -1)
		{
			app.move_lop_flg[idx] = 0;
		}
		app.move_lop_chr = -1;
	}

	/// <summary>
	/// Puts character num at (x, y) facing muki with no move pending. The player's fixed-point
	/// position follows, and the step count starts from the new place so the warp is not walked.
	/// gchr_old_x/y are left for the per-frame hit-map update to clear the old cell.
	/// </summary>
	private void gctrl_chara_worp(GameLib app, int num, short x, short y, sbyte muki)
	{
		app.gchr_x[num] = app.gchr_object_x[num] = x;
		app.gchr_y[num] = app.gchr_object_y[num] = y;
		app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
		if (num < 2)
		{
			app.ply_fmov_x[num] = x * 65536;
			app.ply_fmov_y[num] = y * 65536;
			app.ply_fmov_muki[num] = muki;
		}
		if (num == app.plyIdx)
		{
			app.ply_old_x = x;
			app.ply_old_y = y;
		}
		app.map_rewrite_flg = 1;
	}
}
