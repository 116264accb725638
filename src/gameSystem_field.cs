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
	/// (map_name_ctrl moves it on each frame; messages wait while it shows, 23.cs), then the
	/// layers requested in cptDrw (message window, menus, shop, portraits and the rest) through
	/// cock_wrt.
	/// </summary>
	private void cock_disp(GameLib app)
	{
		map_name_ctrl(app);
		cock_wrt(app, app.cptDrw);
	}

	/*-------------------------------------------------------------------------
	// ショップ
	-------------------------------------------------------------------------*/

	/// <summary>
	/// Builds the list select_shop_item works on. shop_no is the shop kind: shop_mode is
	/// shop_no - 1, so 9 is the gem shop (mode 8), 1 buying, 2 selling and 5 the coin exchange;
	/// 0 (scr_hensu[301] set back to 0) opens nothing. Selling lists the inventory, with par as
	/// shop_sell_type (0 weapons, otherwise items), built the same way select_shop_item rebuilds it
	/// after a sale. The gem shop lists the rows of kakin_item_para (column 0 item, column 1
	/// price). Other shops list the items given as parameters of the event (makParDat).
	/// </summary>
	private void shop_menu_make(GameLib app, int shop_no, int par)
	{
		int i;
		int id;

		if (shop_no <= 0)
		{
			return;
		}
		app.shop_mode = shop_no - 1;
		app.shop_sell_type = 0;
		app.mnuMax = 0;

		if (app.shop_mode == 1)
		{
			app.shop_sell_type = par;
			have_item_list_reset(app);
			if (app.shop_sell_type == 0)
			{
				// have_item_list holds weapon slot indices; the price is half the base price plus
				// 5% of that per option slot.
				for (i = 0; i < get_now_wep_have_max(app); i++)
				{
					if (app.scr_hensu[1700 + i] != -1)
					{
						app.have_item_list[app.mnuMax++] = (short)i;
					}
				}
				wep_sort_list(app, app.have_item_list, 0, app.mnuMax);
				for (i = 0; i < app.mnuMax; i++)
				{
					id = (short)(app.scr_hensu[1700 + app.have_item_list[i]] & 255) + 100;
					app.shop_item_list[i] = (short)id;
					if (item_price_tbl[id] >= 0)
					{
						app.shop_price_list[i] = item_price_tbl[id] / 2;
						app.shop_price_list[i] += (app.shop_price_list[i] * (get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.have_item_list[i]] >> 8) & 255)) * 5)) / 100;
					}
					else
					{
						app.shop_price_list[i] = -1;
					}
					app.shop_buy_num_list[i] = 0;
				}
			}
			else
			{
				for (i = 0; i < 320; i++)
				{
					if (app.scr_flg[660 + i] != 0 && (item_dat_tbl[i][0] & 1) == 0)
					{
						shop_menu_item_add(app, i, item_price_tbl[i] / 2);
					}
				}
				for (i = 0; i < KEY_DIR_ALL; i++)
				{
					if (app.scr_flg[600 + i] != 0)
					{
						shop_menu_item_add(app, i + 320, item_price_tbl[i + 320] / 2);
					}
				}
			}
		}
		else if (app.shop_mode == 8)
		{
			for (i = 0; i < kakin_item_para.GetLength(0); i++)
			{
				shop_menu_item_add(app, kakin_item_para[i, 0], kakin_item_para[i, 1]);
			}
		}
		else
		{
			for (i = 0; i < app.makParCnt; i++)
			{
				id = app.makParDat[i] & 255;
				shop_menu_item_add(app, id, item_price_tbl[id]);
			}
		}

		app.shop_sel_flg = 0;
		app.shop_all_price = 0;
		app.shop_buy_all_wepon = 0;
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.selOdr = 0;
		app.selGrp = 0;
		app.selMnu = 0;
		app.selAsk = 0;
		menu_flick_init(app);
		page_window_touch_init(app);
	}

	/// <summary>
	/// Adds one line to the shop list. A negative price leaves the item out, as in the sell list.
	/// </summary>
	private void shop_menu_item_add(GameLib app, int item, int price)
	{
		if (price < 0)
		{
			return;
		}
		app.shop_item_list[app.mnuMax] = (short)item;
		if (japan)
		{
			app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item];
		}
		else
		{
			app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[item];
		}
		app.shop_price_list[app.mnuMax] = price;
		app.shop_buy_num_list[app.mnuMax] = 0;
		app.mnuMax++;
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
