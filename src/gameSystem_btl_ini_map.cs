/*
 * Sets up a battle in steps, each of which ends by setting app.gamPha to the next phase and
 * drawing the loading screen. pha_btl_retry_ini stops the party's 3D objects, queues them for
 * deletion and forces a garbage collection. pha_btl_ini_map picks the battle background from a
 * fixed field or the player's location, then picks a layout row. pha_btl_ini_map2 resets effect,
 * camera and menu state and sets the battle flags. It then fills app.btl_chr_pos_dat from the
 * placement table for the current party size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem
{
	// World map tiles that take another background: {first tile, last tile, background}; none.
	private short[][] world_ptn_btl_btbg_tbl = new short[0][];
	// Party placement by party size (gameSystem_btl_data.cs).
	private float[][][] btl_chr_pos_dat_sub = btl_chr_pos_dat_sub_make();
	// Per background, the layouts (bt_map_kousei_dat rows) a battle on it takes one of.
	private sbyte[][] bt_map_kousei_dat_sub = { new sbyte[] { 0 } };
	// Per map from map 1: the battle layouts (bt_map_kousei_dat rows) one of which a battle on
	// that map's own background takes; layout 0 on the village and the field.
	private sbyte[][] bt_map_kousei_dat_sub2 = { new sbyte[] { 0 }, new sbyte[] { 0 } };
	// Per map from map 1: the battle background; background 0 on the village and the field.
	private sbyte[] btl_btbg_tbl = { 0, 0 };

	private void pha_btl_retry_ini(gameSystem.GameLib app)
	{
		// While a previous effect is still being removed, this only draws the loading screen and
		// leaves gamPha unchanged.
		if (app.mayose_btl_num != 0 && this.next_btl_efe_delete_wait() != 0)
		{
			this.draw_now_loading(app, app.sysTim, this.b_icade_col_par_get());
			return;
		}
		app.jidou_muki = -1;
		if (app.scr_hensu[261] == 0)
		{
			app.scr_hensu[261] = 2;
		}
		app.scr_flg[59] = 0;
		app.btl_pause_flg = 0;
		app.gamPha = 33;
		app.sftKeyChg = 0;
		app.ply_stat_draw_flg = 1;
		if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
		{
			this.btl_chr_img_init(app);
			this.btl_voi_all_release();
		}
		this.draw_now_loading(app, app.sysTim, this.b_icade_col_par_get());
		int i = 0;
		// Only slots below the count in sys_save[43] that hold an object are stopped and queued
		// for deletion.
		while (i < 6)
		{
			if (i < (int)app.sys_save[43] && GSYS.cobj_data_obj[i] != null)
			{
				this.chr_btl_animation_all_stop(app, i, -1);
				GSYS.cobj_data_obj[i].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
				GSYS.cobj_data_obj[i].transform.position.Set(0f, 0f, 0f);
				this.g3d_del_req(GSYS.cobj_data_obj[i]);
				GSYS.cobj_data_obj[i].GetComponent<Animator>().cullingMode = AnimatorCullingMode.CullCompletely;
			}
			i++;
		}
		// The second Collect picks up objects released by the finalizers that the wait lets run.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	private void pha_btl_ini_map(gameSystem.GameLib app)
	{
		app.sftKeyChg2 = 0;
		int num = 0;
		// A negative scr_btl_field means no fixed field was requested, so the background comes
		// from where the player stands.
		if (app.scr_btl_field < 0 || app.scr_hensu[317] == 220)
		{
			if (app.scr_hensu[299] < 1)
			{
				// The player's pixel position is divided by 60 to get the tile cell, and only the
				// low 16 bits of the cell value are used as the tile index.
				int index = (int)(app.map_data_put[app.gchr_x[app.plyIdx] / 60][app.gchr_y[app.plyIdx] / 60] & 65535);
				if (app.scr_flg[37] == 1)
				{
					num = 0;
				}
				else
				{
					int i = 0;
					int num2 = this.world_ptn_btl_btbg_tbl.Length;
					// The first range containing the tile wins; with an empty table the loop ends
					// at once and background 0 is used.
					while (i < num2)
					{
						if (index >= (int)this.world_ptn_btl_btbg_tbl[i][0] && index <= (int)this.world_ptn_btl_btbg_tbl[i][1])
						{
							num = (int)this.world_ptn_btl_btbg_tbl[i][2];
							break;
						}
						i++;
					}
					if (i == num2)
					{
						num = 0;
					}
				}
				// srnd modulo the row length picks one layout: for a row {3, 5} and srnd 7, 7 % 2
				// = 1 gives layout 5.
				app.btbg_kousei_tbl_idx = (int)this.bt_map_kousei_dat_sub[num][this.srnd(app) % this.bt_map_kousei_dat_sub[num].Length];
			}
			else
			{
				num = this.btl_map_num_set(app, app.scr_hensu[299] - 1);
				// The map's own background takes its layout from bt_map_kousei_dat_sub2, and any
				// other background takes it from bt_map_kousei_dat_sub.
				if (num != (int)this.btl_btbg_tbl[app.scr_hensu[299] - 1])
				{
					app.btbg_kousei_tbl_idx = (int)this.bt_map_kousei_dat_sub[num][this.srnd(app) % this.bt_map_kousei_dat_sub[num].Length];
				}
				else
				{
					app.btbg_kousei_tbl_idx = (int)this.bt_map_kousei_dat_sub2[app.scr_hensu[299] - 1][this.srnd(app) % this.bt_map_kousei_dat_sub2[app.scr_hensu[299] - 1].Length];
				}
			}
		}
		else
		{
			num = app.scr_btl_field;
			// A fixed field always takes the first layout of its row.
			app.btbg_kousei_tbl_idx = (int)this.bt_map_kousei_dat_sub[num][0];
		}
		// Clearing scr_btl_field stops the next battle from reusing this field, while
		// keep_btl_field keeps the chosen background.
		app.scr_btl_field = -1;
		app.keep_btl_field = (short)num;
		// A retry, or the next battle of a chain, keeps the images and the map that are already
		// loaded.
		if (app.btl_retry_flg == 0 && app.btl_mayose_next_btl_flg == 0)
		{
			this.btl_chr_img_init(app);
			this.btl_voi_all_release();
			this.btl_map_png_set(app, num);
		}
		app.gamPha = 52;
		this.draw_now_loading(app, app.sysTim, this.b_icade_col_par_get());
	}

	private void pha_btl_ini_map2(gameSystem.GameLib app)
	{
		this.req_efe_idx = 0;
		this.req_efe_idx2 = 0;
		this.req_star3_efe_delete = false;
		this.req_efe_speed = 1f;
		this.req_efe_delay = 0f;
		this.req_efe_size = 1f;
		this.cam_shake_flg = false;
		app.now_def_cam_type = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		app.selBtl = 0;
		app.map_rewrite_flg = 1;
		app.gamPha = 34;
		app.btl_pha = 0;
		app.joy_wait = 4L;
		app.btl_mst_max = 0;
		app.efe_draw_flg = 0;
		app.worpWalk = 0;
		app.player_max = (sbyte)this.player_num_get(app);
		app.btl_jinkei_type = 0;
		int num = this.tairetu_num_get(app);
		this.btl_init(app);
		app.btl_esc_flg = false;
		if (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
		{
			app.btl_esc_flg = true;
		}
		// The stored group in scr_hensu[1077] replaces the 220 marker, and values below 220 give
		// mayose_btl_num 3.
		if (app.scr_hensu[317] == 220)
		{
			app.scr_hensu[317] = app.scr_hensu[1077];
			app.btl_esc_flg = true;
			if ((int)app.scr_hensu[1077] < 220)
			{
				app.mayose_btl_num = 3;
			}
			else
			{
				app.mayose_btl_num = 1;
			}
			app.mayose_btl_flg = true;
			app.mayose_btl_chk = 0;
		}
		else if (app.mayose_btl_flg)
		{
			// A result of -1 means there is no monster group at the player's cell, so
			// scr_hensu[1077] is left as it is.
			int num2 = this.monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 1);
			if (num2 != -1)
			{
				int num3 = this.srnd(app) % (int)this.map_monster_group_tbl[num2].Length;
				app.scr_hensu[1077] = this.map_monster_group_tbl[num2][num3];
				app.btl_esc_flg = true;
			}
			app.mayose_btl_chk++;
		}
		else
		{
			app.mayose_btl_chk = 0;
		}
		int i = 0;
		int num4 = 0;
		// num4 counts only the filled slots, so members are packed into consecutive placement
		// rows, and party size num selects table num - 1.
		while (i < 6)
		{
			if (app.scr_hensu[1050 + i] >= 0)
			{
				if (app.scr_flg[142] == 0 || num != 2)
				{
					for (int j = 0; j < 6; j++)
					{
						app.btl_chr_pos_dat[num4, j] = this.btl_chr_pos_dat_sub[num - 1][num4][j];
					}
				}
				else
				{
					for (int k = 0; k < 6; k++)
					{
						app.btl_chr_pos_dat[num4, k] = this.btl_chr_pos_dat_sub[6][num4][k];
					}
				}
				// For members 2 or 3, a value more than 2 above scr_hensu[738] is capped while
				// lvup_dat_set runs and then restored. For example, 10 against 5 runs with 7 and
				// then goes back to 10.
				if (app.scr_hensu[20] >= 50 && app.scr_hensu[20] < 225 && (app.scr_hensu[1050 + i] == 2 || app.scr_hensu[1050 + i] == 3) && (int)app.scr_hensu[738 + (int)app.scr_hensu[1050 + i]] > (int)app.scr_hensu[738] + 2)
				{
					int num5 = (int)app.scr_hensu[738 + (int)app.scr_hensu[1050 + i]];
					app.scr_hensu[738 + (int)app.scr_hensu[1050 + i]] = (short)((int)app.scr_hensu[738] + 2);
					this.lvup_dat_set(app, (int)app.scr_hensu[1050 + i], 1);
					app.scr_hensu[738 + (int)app.scr_hensu[1050 + i]] = (short)num5;
				}
				num4++;
			}
			i++;
		}
		if ((int)app.scr_hensu[20] < 225)
		{
			this.otomon_hp_mp_reset(app, -1);
		}
		app.player_max = (sbyte)this.tairetu_num_get(app);
		app.btl_short_cut_num = 0;
		app.btl_chr_lv_ave = 0;
		app.btl_emy_max_lv = 0;
		app.emy_iwa_num = 0;
		app.emy_takara_num = 0;
		app.gamPha = 75;
		app.ply_fbx_load_idx = 0;
		this.draw_now_loading(app, app.sysTim, this.b_icade_col_par_get());
	}
}
