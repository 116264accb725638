/*
 * Runs the battle phases inside gameSystem: setup in pha_btl_ini3, the per-frame battle update and
 * draw in pha_btl, teardown in pha_btl_end_ini then pha_btl_end, and the game-over menu in
 * pha_btl_game_over. Each setup or teardown routine writes app.gamPha to hand control on
 * (KEY_DIR_20, 37 and 71). Almost all state lives on the shared GameLib app, such as scr_hensu,
 * the btl_chr_* arrays and the battle flags. The cam_flush arrays declared here are counted down
 * by pha_btl. The scale that pha_btl_ini3 puts on gobj2d_tbl[1] is put back to 1 by pha_btl_end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Debug = UnityEngine.Debug;
using Rand = UnityEngine.Random;
using System.Runtime.CompilerServices;

public partial class gameSystem
{

	/// <summary>
	/// Three full-screen flash slots, indexed 0 to 2, which pha_btl steps once per frame. While a
	/// slot's flag is set, it fills the screen with its colour whenever tim % 4 == 0 and takes one
	/// off num, then bumps tim until num reaches 0 and the flag clears. For example, num 2 and tim
	/// 0 flash on the first frame and again 4 frames later, then stop.
	/// </summary>
	public bool[] cam_flush_flg;
	public byte[] cam_flush_num;    //
	public byte[] cam_flush_tim;    //
	public Color[] cam_flush_col;    //
	// Battle groups with a music of their own: {scr_hensu[317], track}; none, so every battle plays
	// track 1.
	short[,] btl_bgm_bos_tbl = new short[0, 2];
	// Enemy model clips (legacy Animation, slots 8+): 0 the standing loop, 1 its variant, 2 the cry
	// (monsters with bit 14 or 8 of monster_dat_tbl column 21 stand in it), 3 its variant, 4 hit.
	string[] emy_anime_name_tbl = { "wait", "wait2", "cry", "cry2", "damage" };


	/// <summary>
	/// Japanese labels for the two rows of the game-over confirmation box, indexed by row number;
	/// e_ask_str2 holds the English labels in the same order.
	/// </summary>
	static string[] ask_str2 = {
		"戦闘を再開(評価系統+ )",
		"戦闘を再開(評価系統- )"
	};

	static string[] e_ask_str2 = {
		"Resume battle fully restored (positive evaluation)",
		"Resume battle fully restored (negative evaluation)"
	};

	/// <summary>
	/// Prepares the first battle frame: slides the party in, fills skill cool times, loads voices,
	/// resets the camera, attaches aura particles, frees memory, picks the battle music and marks
	/// downed or reserve characters. It sets gamPha first, so the battle loop takes over on the
	/// next frame.
	/// </summary>
	private void pha_btl_ini3(GameLib app)
	{
		app.gamPha = KEY_DIR_20;
		int ll, ply, melody;


		if (app.btl_short_cut_num < 16)       //離脱クエスト中の再戦戦闘以外
		{
			// Each sliding character is pushed 5 units along x and handed a move request back to
			// its saved position over btl_start_mov_wait. This is what makes the party slide in;
			// when btl_short_cut_num is 16 or more the wait is 0 and no one moves.
			app.btl_start_mov_wait = KEY_DIR_2;
			ll = 0;
			while (ll < app.btl_chr_max) {
				if (ll < app.btl_ply_max) {
					// The object slot comes from the character's area through scr_hensu[1050 +
					// area]. An empty slot is skipped, so no move request is made for it.
					if (GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[ll]]] != null) {
						Vector3 vec = GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[ll]]].transform.position;
						GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[ll]]].transform.position = new Vector3(vec.x + 5f, vec.y, vec.z);
						btl_chr_trans_req_set(app, ll, vec, 20f, app.btl_start_mov_wait, 0);
					}
				}
				ll += 1;
			}
			// Only when btl_mayose_next_btl_flg is 0, every skill in the first 155 table rows
			// whose column 9 is 277 starts the battle with the cool time from its KEY_DIR_SC_UP
			// column, for each player.
			if (app.btl_mayose_next_btl_flg == 0) {
				ply = 0;
				while (ply < app.btl_ply_max) {
					for (int l = 0; l < 155; l++) {
						if (skill_data_tbl[l][9] == 277) {
							app.skill_cool_time[ply, l] = (sbyte)skill_data_tbl[l][KEY_DIR_SC_UP];
						}
					}
					ply += 1;
				}
			}
		} else {
			app.btl_start_mov_wait = 0;
		}

		// Voice data is loaded only on a first attempt; retries skip the load.
		if (app.btl_retry_flg == 0) {
			btl_voi_data_set(app, app.scr_hensu[317]);
		}
		app.btl_in_voi_req_flg = false;
		if (app.fuiuchi_flg) {
			app.btl_in_voi_req_flg = true;
		}

		app.btl_gcam_type = -1;
		app._up = new Vector3(0f, 1f, 0f);
		set_3d_camera(app, 0, 0, 0, 0);
		app.btl_start_mov = true;
		app.gcam_angle = 6f;
		app.gcam_angle_add = -0.01f;

		app.chr_move_flg = false;
		app.kp_ye_cam = new Vector3(0f, 0f, 0f);
		player_move_flg = 0;
		GSYS.btl_release_tex_flg2 = false;
		btl_chr_icade_reset(app);
		semi_auto_com_chk(app);

		// Gives characters a named particle "aura{n}" and keeps the handle in btl_efe_obj_id_ijou.
		// Players who pass ace_soubi_chk(…, 245), outside a mayose follow-up battle, get effect
		// 252. Characters with bit 31 of btl_chr_flg2 set get effect 250. The now_act_* fields are
		// filled in ahead of the effect calls.
		for (melody = 0; melody < app.btl_chr_max; melody += 1) {
			if ((ace_soubi_chk(app, melody, 245) != 0) && app.btl_mayose_next_btl_flg == 0) {
				now_act_ply_obj_idx = (byte)app.scr_hensu[1050 + app.btl_chr_area[melody]];
				now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[melody]]];
				now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[1050 + app.btl_chr_area[melody]]];
				now_act_ply_pos = new Vector3(app.btl_chr_pos_dat[melody, 0] + (app.btl_chr_pos[melody]) * 0.6f, app.btl_chr_pos_dat[melody, 1], app.btl_chr_pos_dat[melody, 2]);
				now_act_ply_scale = new Vector3(app.btl_chr_scale[melody, 0], app.btl_chr_scale[melody, 1], app.btl_chr_scale[melody, 2]);

				String obj_name = string.Format("aura{0}", melody);

				efe_pos_set(app, melody, 1);
				efe_particle_set(252, app.efe_pos[0] / 100f, 0f, app.efe_pos[2] / 100f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), obj_name);
				app.btl_efe_obj_id_ijou[melody] = GameObject.Find(obj_name);
			} else if ((app.btl_chr_flg2[(melody)] & int.MinValue) != 0) {
				// Enemy objects start at slot 8. With btl_ply_max 3, character 4 uses slot 9.
				now_act_ply_obj_idx = (byte)(8 + melody - app.btl_ply_max);
				now_act_ply_obj = GSYS.cobj_data_obj[(8 + melody - app.btl_ply_max)];
				now_ply_motion_name = emy_anime_name_tbl[0];
				now_act_ply_pos = new Vector3(emy_pos_get(app, melody, 0, 0), emy_pos_get(app, melody, 0, 1), emy_pos_get(app, melody, 0, 2));
				now_act_ply_scale = new Vector3(app.btl_chr_scale[melody, 0], app.btl_chr_scale[melody, 1], app.btl_chr_scale[melody, 2]);

				String obj_name = string.Format("aura{0}", melody);

				efe_pos_set(app, melody, 1);
				efe_particle_set(250, app.efe_pos[0] / 100f, 0f, app.efe_pos[2] / 100f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), obj_name);
				app.btl_efe_obj_id_ijou[melody] = GameObject.Find(obj_name);
			}
		}

		// The second Collect picks up objects that were only released after their finalizers ran.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		draw_now_loading(app, app.sysTim, b_icade_col_par_get());
		GSYS.res_unload_req_flg = 1;
		// The music playing before the battle is kept in bk_bgm2 before the battle track is
		// requested.
		app.bk_bgm2 = shared_data.bgm_no;
		// Linear search for the battle group in column 0. If nothing is found, melody ends equal
		// to lenny and track 1 is used.
		int lenny = btl_bgm_bos_tbl.GetLength(0);
		melody = 0;
		for (; melody < lenny; melody += 1) {
			if (btl_bgm_bos_tbl[melody, 0] == app.scr_hensu[317]) {
				break;
			}
		}

		if (melody < lenny) {
			bgm_req(app, btl_bgm_bos_tbl[melody, 1]);
			app.keep_bgm_no = (sbyte)btl_bgm_bos_tbl[melody, 1];
		} else {
			bgm_req(app, 1);
			app.keep_bgm_no = (sbyte)1;
		}

		// Areas 3 to 5 that hold a character are removed from the turn queue and counted in both
		// death totals, so only the front areas fight.
		if (app.btl_short_cut_num < 16) {
			for (melody = 3; melody < 6; melody += 1) {
				if (app.scr_hensu[1050 + melody] != -1) {
					btl_que_chr_del(app, btl_area_chr_get(app, melody));
					app.btl_ply_death += 1;
					app.btl_chr_death += 1;
				}
			}
		}

		// Front-area players who start at 0 HP are put into the death state before the first turn.
		for (melody = 0; melody < app.btl_ply_max; melody += 1) {
			if ((app.btl_chr_area[melody] < 3) && (app.btl_chr_hp[melody] == 0)) {
				btl_death_set(app, melody, 3);
			}
		}
		app.now_loading_type = 0;

		// Stretches the 2D layer vertically to cover the extra margin. For example, screen_ofy 40
		// gives 1 + 80/640 = 1.125.
		gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f + (screen_ofy * 2) / 640f, 1f);
	}

	/// <summary>
	/// Each frame, runs btl_main when allowed, then draws the map, characters, combo and damage
	/// labels, flashes, effects and the cockpit. The draw is skipped for one frame when a load has
	/// just happened.
	/// </summary>
	private void pha_btl(GameLib app)    //Normal battle
	{
		app.cptDrw |= 2;

		int ll;
		// The battle logic advances only when btl_moji_flg has none of the KEY_DIR_SC_UP bits set,
		// or during either kind of retry. srnd is called before each btl_main.
		if ((((app.btl_moji_flg & KEY_DIR_SC_UP/*12*/) == 0) || app.btl_retry_flg != 0 || app.mayose_btl_retry_flg == true))
		{
			srnd(app);
			for (ll = 0; ll < 1; ll++) {
				btl_main(app);
			}

		}

		isDrawAutoButton = false;

		// A pending game_load_flg uses up this frame: the flag is cleared and nothing is drawn.
		if (app.game_load_flg != 0) {
			app.game_load_flg = 0;
		} else {
			if (app.gamPha != KEY_DIR_ASTER/*47*/) {
				int ii;
				int ll2 = 100;
				ran_critical_flash_chk(app);

				// When other_flg bit 512 is set and no attack wait remains, this frame draws a
				// half-strength white fill instead of the map. The bit is then cleared, so the
				// flash lasts one frame.
				if ((app.other_flg & /*512*/ SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0) {

					// req_col2 is saved and restored so that the white fill does not change the
					// colour used by later requests.
					Color tmp = req_col2;

					req_flush(1);
					g2d_req_init(1f);
					setColor(0xffffff);
					fillRect_half(-screen_ofx, -screen_ofy, screen_width, 640 + screen_ofy * 2, 70);
					req_col2 = tmp;

					app.other_flg &= ~/*512*/ SYS_KEY_BUTTON_OFF;
					draw3d_start(0, 0, 960, 640);
					draw3d_camera2(_cam, _rot, app._up, field_of_view);
				} else {
					req_flush(1);
					g2d_req_init(1f);
					app.chr_move_flg = false;

					// ll2 is the map brightness percent passed to btl_map_draw, and
					// ambient_light_chg_tim counts down from 20. During a skill effect it dims: t
					// 20 gives 100, t 10 gives 65 and t 0 gives 30. Afterwards it brightens from
					// 30 back up while the timer runs out.
					if (app.skl_effect_on) {
						float tmp_f = 1f - (KEY_DIR_6 /*20*/ - app.ambient_light_chg_tim) * 0.035f;
						ll2 = (int)(tmp_f * 100);
						if (app.ambient_light_chg_tim != 0) {
							app.ambient_light_chg_tim--;
						}
					} else if (app.ambient_light_chg_tim != 0) {
						float tmp_f = 0.3f + (KEY_DIR_6 /*20*/ - app.ambient_light_chg_tim) * 0.035f;
						ll2 = (int)(tmp_f * 100);
						app.ambient_light_chg_tim--;

					}
					btl_map_draw(app, 0, ll2, 0);
					draw3d_start(0, 0, 960, 640);
					draw3d_camera2(_cam, _rot, app._up, field_of_view);
				}

				// The colour, alpha, move, rotate and scale requests are applied before
				// btl_char_disp, so characters are drawn in their updated state this frame.
				app.chr_move_flg = false;
				btl_chr_color_req_chk(app);
				btl_chr_alpha_req_chk(app);
				btl_chr_trans_req_chk(app);
				btl_chr_rotate_req_chk(app);
				btl_chr_scale_req_chk(app);
				btl_chr_scale_req_chk2(app);
				obj_ani_end_set_chk(app);
				btl_obj_animation_chk(app);
				btl_char_disp(app);

				// Pass 1 of the map is drawn after the characters; pass 0 was drawn before them.
				btl_map_draw(app, 0, ll2, 1);
				// The combo label appears only from 2 hits. Its backing width is (text width +
				// 100) * 100 / 184; for example, 84 pixels of text gives 100.
				if (app.skl_combo_draw_num > 1) {
					string tmp_str = string.Empty;
					string str_tmp2 = string.Empty;
					if (japan) {
						tmp_str = (get_str_large_num(app, app.skl_combo_draw_num, 1) + "ＨＩＴ");
					} else {
						tmp_str = (get_str_large_num(app, app.skl_combo_draw_num, 1) + " hits!");
					}
					set_font_type2(KEY_DIR_10);
					ii = ((str_getWidth(tmp_str) + 100) * 100 / 184);
					draw_ptn_sub(app, 11, 577, -screen_ofy, ii, 114, 0);
					__setColor(app, 0xffffff);
					_drawString(tmp_str, 581, 4 - screen_ofy); //combo text location
				}

				// The total-damage label moves 32 pixels down when the combo label is shown. Its
				// number is right-aligned from x 725 + (digits − 1) * 18, so 3 digits start at
				// 761.
				if (app.btl_total_dam2 > 1L) {
					string str_tmp = string.Empty;
					string tmp_str = string.Empty;
					if (japan) {
						str_tmp = "総ダメージ：";
						tmp_str = get_str_large_numL(app, app.btl_total_dam2, 1);
					} else {
						str_tmp = "Total damage: ";
						tmp_str = get_str_large_numL(app, app.btl_total_dam2, 1);
					}
					set_font_type2(KEY_DIR_10);
					ii = ((str_getWidth(str_tmp) + str_getWidth(tmp_str) / 2 + 100) * 100 / 184);
					ll = 0;
					if (app.skl_combo_draw_num > 1) {
						ll = KEY_DIR_18/*32*/;
					}
					draw_ptn_sub(app, 11, 577, -screen_ofy + ll, ii, 114, 0);
					__setColor(app, 0xffffff);
					_drawString(str_tmp, 581, 4 - screen_ofy + ll);
					draw_kazu_str_sub(app, app.btl_total_dam2, 1, 725 + (kazu_keta_get(app, app.btl_total_dam2) - 1) * KEY_DIR_4/*18*/, 4 - screen_ofy + ll, 1, 0, KEY_DIR_4/*18*/, 0);
				}

				draw_2d_req_draw_sub(app, 3);
				ll = 0;

				while (ll < 3) {
					if (cam_flush_flg[(ll)]) {
						if (cam_flush_tim[ll] % 4 == 0) {
							// Converts the 0 to 1 float colour to 0xRRGGBB for __setColor.
							__setColor(app, (((int)(cam_flush_col[ll].r * 255f)) << 16) + ((int)(cam_flush_col[ll].g * 255f) << 8) + (int)(cam_flush_col[ll].b * 255f));
							_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
							cam_flush_num[ll] = (byte)(cam_flush_num[ll] - 1);
						}
						if (cam_flush_num[ll] != 0) {
							cam_flush_tim[ll] = (byte)(cam_flush_tim[ll] + 1);
						} else {
							cam_flush_flg[ll] = false;
						}
					}
					ll += 1;
				}
				efe_control();
				dam_draw(app);

				// The shown combo count catches up with skl_combo_draw_num_sub by at most 2 per
				// frame. For example, 3 against 7 becomes 5.
				if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
					app.skl_combo_draw_num++;
					if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
						app.skl_combo_draw_num++;
					}
				}
				// The turn queue is drawn only while neither the result screen nor the battle end
				// has started, and outside the short-cut battles of 16 and up.
				if ((((app.result_start_flg == false) && (app.btl_end_flg == false)) && app.btl_short_cut_num < 16)) {
					que_tbl_move_draw(app);
				}
				app.dram_draw_flg = false;
				if (app.btl_jump != 1) {
					btl_cock_draw(app);
				}
			}

			// At btl_pha 28 the battle text is drawn before the cockpit, and in every other phase
			// after it. Both calls are skipped on retry.
			if (app.btl_pha == 28 && app.btl_retry_flg == 0) {
				btl_moji_disp(app);
			}
			cock_disp(app);
			cock_waku_draw(app, 1);

			if (app.btl_pha == 38) {
				btl_chart_draw(app);
			}
			obj_ani_end_chk(app);
			if ((app.btl_pha != 28 && app.btl_retry_flg == 0)) {
				btl_moji_disp(app);
			}
			if (app.gamPha != 47) {
				btl_chr_ptn_chg_chk(app);
				snd_req_chk(app);
			} else if (app.gamPha == KEY_DIR_ASTER/*47*/) {
				__setColor(app, 0);
				_fillRect(0, 0, app.scr_width, app.scr_height);
				btl_eve_work_init(app);
			}
			game_end_chk(app);
			app.btl_pause_flg = 0;
		}
	}

	void pha_btl_end_ini(GameLib app)
	{
		// Blacks the screen, clears the battle flag and shows loading. It sets gamPha 37 so that
		// pha_btl_end runs next.
		app.gamPha = 37;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		GSYS.game_btl_flg = false;
		draw_now_loading(app, app.sysTim, icade_col_par_get(0));
	}

	/// <summary>
	/// Undoes the battle state: music, enemy particles, party HP and MP, formation and resources.
	/// It then sets gamPha 71 with genCnt 5.
	/// </summary>
	private void pha_btl_end(GameLib app)
	{
		app.sync_time = KEY_DIR_ALL;
		snd_stop(app, 1);

		app.result_start_flg = false;
		// When scr_hensu[276] is 0, the map music and soft keys are restored and input waits 12.
		// sftKeyChg2 becomes 5 only when scr_hensu[KEY_DIR_6] is at least 90 and scr_hensu[184] is
		// at least 10. Otherwise 276 is forced to 1 and the music stops.
		if (app.scr_hensu[276] == 0) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_hensu[KEY_DIR_6] >= 90) {
				if (app.scr_hensu[184] >= 10) {
					app.sftKeyChg2 = 5;
				}
			}
			map_bgm_req_set(app);
			app.joy_wait = 12L;
		} else {
			app.scr_hensu[276] = 1;
			bgm_stop(app);
		}
		int ll = app.btl_ply_max;
		while (ll < app.btl_chr_max) {
			// Enemy particle slots are indexed from 0, hence the ll − btl_ply_max offset.
			if ((app.btl_efe_obj_id_emy[ll - app.btl_ply_max] != null)) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[ll - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[ll - app.btl_ply_max] = null;
			} //Delete emy particle
			ll += 1;
		}

		for (int ply = 0; ply < app.btl_ply_max; ply += 1) {
			// When scr_hensu[KEY_DIR_6] is in the range 50 to 224, characters 2 and 3 get
			// lvup_dat_set, and otomon_hp_mp_reset runs once for each player.
			if ((((app.scr_hensu[KEY_DIR_6] >= KEY_DIR_ANA_ALL/*50*/) && (app.scr_hensu[KEY_DIR_6] < 225)))) {
				if ((((app.scr_hensu[1050 + app.btl_chr_area[ply]] == 2)) || ((app.scr_hensu[1050 + app.btl_chr_area[ply]] == 3)))) {
					lvup_dat_set(app, app.scr_hensu[1050 + app.btl_chr_area[ply]], 1);
				}
				otomon_hp_mp_reset(app, -1);
			}
			// HP is stored split across scr_hensu[394 + c] and [1115 + c]. It is clamped to
			// parameter 8 and held at a minimum of 1. MP at [410 + c] is clamped to the sum of
			// [418 + c], [554 + c] and [730 + c].
			if ((chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[ply]], 6) > chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[ply]], 8))) {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[ply]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[ply]], chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[ply]], 8));
			}
			if ((app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] > app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[ply]]])) {
				app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] = (short)(app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[ply]]]);
				//Upper bound mp
			}
			if ((sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[ply]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[ply]]) <= 0)) {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[ply]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[ply]], 1);
			}

			// melody is fixed at 100, so this branch always runs and sets HP to parameter 8 and MP
			// to the full sum.
			int melody = 100;
			if (melody != 0) {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[ply]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[ply]], (chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[ply]], 8) * melody / 100));
				app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] = (short)(((app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[ply]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[ply]]]) * melody / 100));
			}
		}

		// Restores the six formation and order slots saved before the battle.
		for (int ll5 = 0; ll5 < 6; ll5 += 1) {
			app.scr_hensu[269 + ll5] = app.keep_chr_narabi[ll5];
			app.scr_hensu[1050 + ll5] = app.keep_chr_tairetu[ll5];
		}

		GSYS.res_unload_req_flg = 1;
		btl_chr_img_init(app);

		btl_voi_all_release();

		app.gamPha = 71;
		app.genCnt = 5;
		app.player_max = (sbyte)player_num_get(app);
		app.battle_end_flg = false;

		// A quick save is flagged when scr_flg 142 or 198 is set, and 198 is cleared.
		if (app.scr_flg[142] != 0 || app.scr_flg[198] != 0) {
			game_q_save_flg = 1;
			app.scr_flg[198] = 0;
		}

		if (app.map_portal_pha != 0) {
			app.map_portal_pha = 0;
		}
		// After a mayose battle with scr_hensu[1077] at 220 or more, kakin_dat_add is called with
		// −10.
		if ((app.mayose_btl_flg == true && app.scr_hensu[1077] >= 220)) {
			kakin_dat_add(app, -10, 1);
		}
		gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get(0));
	}

	/// <summary>
	/// Shows the game-over screen. It counts genCnt each call and opens the menu on the first call
	/// where genCnt passes 5 with no menu active, so the screen shows a few frames before any
	/// choice is taken.
	/// </summary>
	private void pha_btl_game_over(GameLib app)
	{
		shared_data.sys_window_flg = KEY_DIR_2;
		app.genCnt++;

		if (app.q_active == 0 && app.genCnt > 5) {
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}

		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		req_flush(1);
		g2d_req_init(1f);
		__setColor(app, 0xffffff);
		setFont(0, KEY_DIR_18);
		if (japan) {
			if (app.q_active2 == 0) {
				_drawStringWidthCenter("ゲームオーバー", 480, 204 + app.fonty);
			}
			// If the player holds item 374, its count is shown. Otherwise the total of
			// kakin_dat_get and btl_shouhi_agp_num is shown.
			if (get_have_item_num(app, 374, 1) > 0) {
				_drawStringWidthCenter("「全快復活の宝玉」の所持数：" + get_str_large_num(app, get_have_item_num(app, 374, 1), 1), 480, 489 + app.fonty);
			} else {
				_drawStringWidthCenter("現在の所持ジェム：" + (kakin_dat_get(app) + app.btl_shouhi_agp_num), 480, 489 + app.fonty);
			}
		}
		else {
			if (app.q_active2 == 0) {
				_drawStringWidthCenter("Game Over", 480, 204 + app.fonty);
			}
			if (get_have_item_num(app, 374, 1) > 0) {
				_drawStringWidthCenter("Phoenix Heart: " + get_str_large_num(app, get_have_item_num(app, 374, 1), 1), 480, 489 + app.fonty);
			} else {
				_drawStringWidthCenter("Current Gems: " + (kakin_dat_get(app) + app.btl_shouhi_agp_num), 480, 489 + app.fonty);
			}
		}
		setFont(0, KEY_DIR_10);
		if (app.q_active == 1) {
			// q_select runs while no confirmation is open, and keeps running while a confirmation
			// effect plays.
			if ((app.q_active2 == 0 || app.efe_draw_flg != 0)) {
				q_select(app);
			}
			// q_active2 holds the choice being confirmed: 1 resumes restored, 2 retries from the
			// start, and 3 quits or returns to the title.
			if (app.q_active2 != 0) {
				int win_type;
				int win_col;
				int sel;
				int sel_result = 0;
				setFont(0, KEY_DIR_16);
				if (app.q_active2 == 1) {
					if (japan) {
						if (get_have_item_num(app, 374, 1) > 0) {
							_drawStringWidthCenter("「全快復活の宝玉」で全回復し、途中から戦闘を再開します。", 480, 126 + app.fonty);
						} else {
							_drawStringWidthCenter("ジェム１２０個で全回復し、途中から戦闘を再開します。", 480, 126 + app.fonty);
						}
					} else {
						if (get_have_item_num(app, 374, 1) > 0) {
							_drawStringWidthCenter("Resume battle fully restored (Cost: Phoenix Heart)", 480, 126 + app.fonty);
						} else {
							_drawStringWidthCenter("Resume battle fully restored (Cost: 120 Gems)", 480, 126 + app.fonty);
						}
					}
				} else if (app.q_active2 == 2) {
					if (japan) {
						_drawStringWidthCenter("この戦闘の始めから再挑戦します。", 480, 126 + app.fonty);
						__setColor(app, 0xff0000);
						_drawStringWidthCenter("※この戦闘で得た経験値やアイテムは全て失われます。", 480, 250 + app.fonty);
						__setColor(app, 0xffffff);
					} else {
						_drawStringWidthCenter("Retry", 480, 126 + app.fonty);
						__setColor(app, 0xff0000);
						_drawStringWidthCenter("※All experience and items gained in this battle will be lost.", 480, 250 + app.fonty);
						__setColor(app, 0xffffff);
					}
				} else if (app.q_active2 == 3) {
					// The title wording is used when btl_esc_flg is set, or when scr_hensu[276] is
					// set and scr_hensu[277] is not 2.
					if ((app.btl_esc_flg || ((app.scr_hensu[276] != 0) && (app.scr_hensu[277] != 2)))) {
						if (japan) {
							_drawStringWidthCenter("タイトルへ戻ります。", 480, 126 + app.fonty);
							__setColor(app, 0xff0000);
							_drawStringWidthCenter("※この戦闘で得た経験値やアイテム全ては失われます。", 480, 250 + app.fonty);
						} else {
							_drawStringWidthCenter("Return to title", 480, 126 + app.fonty);
							__setColor(app, 0xff0000);
							_drawStringWidthCenter("※All experience and items gained in this battle will be lost.", 480, 250 + app.fonty);
						}
					} else if (japan) {
						_drawStringWidthCenter("このまま戦闘を終了します。", 480, 126 + app.fonty);
					} else {
						_drawStringWidthCenter("Quit battle", 480, 126 + app.fonty);
					}
					__setColor(app, 0xffffff);
				}
				if (japan) {
					_drawStringWidthCenter("よろしいですか？", 480, 188 + app.fonty);
				} else {
					_drawStringWidthCenter("Is this okay?", 480, 188 + app.fonty);
				}
				// Two rows are drawn, each 82 pixels apart, so row 1's window sits at y 387. The
				// selected row gets window bit 0x4000, yellow text, window colour 3 and text flag
				// 4.
				for (sel = 0; sel < (1 + 1); sel += 1) {
					win_type = 8;
					win_col = 0;
					int str_type = 1;
					__setColor(app, 0xffffff);
					if (sel == app.q_selAsk) {
						win_type |= 0x4000;
						__setColor(app, 0xffff00);
						win_col = 3;
						str_type |= 4;
						setHutiColor(app, 0);
					} //Selected box
					// sys_key_req_hosei_flg is 0 only while the row windows are drawn.
					app.sys_key_req_hosei_flg = 0;
					draw_win_cur_area(app, /*x*/80, /*y*/312 + sel * 82 - 7, /*w*/800,/*h*/66, /*type*/win_type, /*win_col*/win_col, 100, /*com_num*/14 + sel);
					app.sys_key_req_hosei_flg = 1;
					if (japan) {
						drawString_sub(app, ask_str2[sel], /*x*/480, /*y*/322 + sel * 82, str_type);
					} else {
						drawString_sub(app, e_ask_str2[sel], /*x*/480, /*y*/322 + sel * 82, str_type);
					}
				} //Draws text on the mini boxes, shadowing.
				setFont(0, KEY_DIR_10);
				if (app.efe_draw_flg == 0) {
					// Input is read only while no effect plays. A touch in the 49152 bits, with
					// none of the 1225 bits held, selects a row. Touching the row that is already
					// selected confirms it; touching the other row only moves the cursor and plays
					// sound 23.
					if (((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)) {
						sel = app.q_selAsk;
						app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 49152L);
						if (sel == app.q_selAsk) {
							sel_result = 1;
						} else {
							snd_req_sub(app, KEY_DIR_9/*23*/, 1);
							sel_result = 2;
						}
					}
					if ((sel_result != 2)) {
						if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || sel_result != 0)) {
							snd_req_sub(app, KEY_DIR_10/*24*/, 1);
							// Confirming row 0 starts effect 0xe. Row 1 clears q_active2, which
							// returns to the first menu.
							if (app.q_selAsk == 0) {
								efe_set(app, 0xe, 5, 0, 0, 0);
							} else {
								app.q_active2 = 0;
							}
						} else if ((app.joyCnt & 9L) != 0L) {
							snd_req_sub(app, KEY_DIR_9/*23*/, 1);
							// The 9 bits flip the cursor between rows 0 and 1 through & 1.
							app.q_selAsk = (sbyte)((app.q_selAsk + 1 & 1));
						}
					}
				}
			}
		}

		cock_waku_draw(app, 1);
		// While an effect runs, bit 128 of efe_draw_flg shows black instead of the effect. With no
		// effect and gamPha not 39, the screen is blacked out and scr_flg[59] is cleared.
		if (app.efe_draw_flg != 0) {
			disp_efe_ctrl(app);
			if ((app.efe_draw_flg & 128) != 0) {
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
			} else {
				efe_draw(app);
			}
		} else if (app.gamPha != 39) {
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			app.scr_flg[59] = 0;
		}
	}

	/// <summary>
	/// item_show_mode 1 draws the item menu, and any other value draws the skill status menu.
	/// </summary>
	private void btl_skill_item_menu(GameLib app)
	{
		if (app.item_show_mode == 1) {
			menu_item_draw(app);
		} else {
			menu_stat_skill_draw(app);
		}
	}
}
