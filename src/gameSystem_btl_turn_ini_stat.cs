/*
 * Prepares battle state at the start of each action and supplies helpers for stat changes, damage
 * display and evasion checks. btl_data_ini reads the actor at the head of the action queue,
 * btl_act_que_tbl[0]. It advances that actor's turn counters, cooldowns and heals unless bit 0x4
 * of its flag is set or bcombo_ply_flg is on, then resets the per-action fields on app and the
 * Unity-side fields declared here. Indices below btl_ply_max are handled as party slots, and
 * higher ones index enemy tables after subtracting btl_ply_max. The stat helpers fan one request
 * out into several btl_status_set or para_chg_dat_set calls and report success through
 * app.attack_hit_flg.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class gameSystem  {
	
	
	
	
	
	
	
	
	
	/// <summary>
	/// KEY_DIR_8 is the hit type dam_draw_req_sub falls back to when dam_flg is 0; the other
	/// constants below serve as hit types, draw types and table columns.
	/// </summary>
	public const  int KEY_DIR_8 = 22;
	
	
	
	
	public const  int KEY_DIR_15 = 29;
	
	
	public const  int KEY_DIR_17 = 31;
	
	public const  int KEY_DIR_18 = 32;
	
	public const  int KEY_DIR_21 = 35;
	
	public const  int KEY_DIR_22 = 36;
	
	public const  int KEY_DIR_26 = 40;
	
	public const  int KEY_DIR_SHARP = 48;
	
	/// <summary>
	/// Passed as dat to para_all_down_set, where it is negated, so each of the four stat drops is
	/// requested with a max_val of -50.
	/// </summary>
	public const  int KEY_DIR_ANA_ALL = 50;
	
	/// <summary>
	/// The user button max.
	/// </summary>
	public const int USER_KEY_BUTTON_MAX = 64;
	
	/*All------------------*/
	public GameObject now_act_ply_obj;
	/// <summary>
	/// These Unity-side fields are cleared to null, string.Empty and Vector3.zero on every
	/// btl_data_ini call, so they only hold data for the current action.
	/// </summary>
	public GameObject now_tag_obj;

	public string del_motion_name;
	public Vector3 now_act_ply_pos;
	public Vector3 now_tag_pos;
	public string now_ply_motion_name;
	public Vector3 now_act_ply_scale;

	

	/// <summary>
	/// Called when a new action starts; the order matters because keep_act_chr_idx is read as the
	/// previous actor before it is overwritten further down.
	/// </summary>
	void btl_data_ini( GameLib app ){
		
		int i , j , k;
		// The old auto flag is saved so that btl_auto_motion_chg only runs when copying
		// btl_auto_flg_keep actually changes the value.
		bool btl_auto_flg_bak = app.btl_auto_flg;
		app.btl_auto_flg = app.btl_auto_flg_keep;		//戦闘に入った時のみ実行
		if( btl_auto_flg_bak != app.btl_auto_flg ){
			btl_auto_motion_chg( app );
		}
		app.trans_action_time = 0;
		app.trans_chg_flg = false;
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.moji_time = 0;
		app.btl_moji_flg = 0;
		app.selBtl = 3;
		// The same scr_hensu[KEY_DIR_6] threshold of 95 also chooses between 4 and 3 entries in
		// sel_ctrl_sub_init below, so the default cursor 3 or 2 stays inside the menu.
		if( app.scr_hensu[KEY_DIR_6] < 95 ){
			app.selBtlBk = 3;
		}
		else{
			app.selBtlBk = 2;
		}
		app.other_flg = 0;
		app.btlemyTime = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.nor_atk_num = 1;
		
		// With bit 0x4 clear the full turn bookkeeping runs; with it set only the combo counters
		// may be reset, and only when the actor changed.
		if( ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x4 ) == 0x0 ){
			// While bcombo_ply_flg is set, turn counts, cooldowns and damage totals are left
			// untouched.
			if( app.bcombo_ply_flg == false ){
				app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
			
				if( app.btl_act_que_tbl[0] >= app.btl_ply_max ){
					// btl_chr_death_turn is indexed by enemy slot, so each enemy at hp 0 or below
					// counts one more turn down.
					if( death_cnt_add_mon_no_chk( app.btl_emy_no[app.btl_act_que_tbl[0]-app.btl_ply_max] ) != 0 ){
						for( i = app.btl_ply_max; i < app.btl_chr_max; i++ ){
							if( app.btl_chr_hp[i] <= 0 ){
								app.btl_chr_death_turn[i-app.btl_ply_max]++;
							}
						}
					}
					
					// For enemy numbers 7 and 10 the skill slot alternates: with column value 5, i
					// is 4 on odd turns and 5 on even ones, and because the turn count was just
					// raised, turn 1 uses 4.
					if( app.btl_emy_no[app.btl_act_que_tbl[0]-app.btl_ply_max] == 7 ||
						app.btl_emy_no[app.btl_act_que_tbl[0]-app.btl_ply_max] == 10 ){
						i = app.monster_dat_tbl[app.btl_act_que_tbl[0]-app.btl_ply_max][KEY_DIR_6] - 1;
						if( ( app.btl_chr_turn[app.btl_act_que_tbl[0]] % 2 ) == 0 ){
							i++;
						}
						monster_skill_tbl_set( app , app.btl_act_que_tbl[0]-app.btl_ply_max , i , 5 );
					}
				}
				else{
					j = app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]];
					
					// The actor is healed, and when the threshold is reached the character in area
					// +3, if btl_area_chr_get finds one, is healed as well.
					f_turn_bg_heal( app , (sbyte)(app.btl_act_que_tbl[0]) );
					k = btl_area_chr_get( app , (sbyte)(app.btl_chr_area[app.btl_act_que_tbl[0]] + 3) );
					if( app.scr_hensu[KEY_DIR_6] >= 95 && k != -1 ){
						f_turn_bg_heal( app , (sbyte)k );
					}
					// srnd % 100 gives 0 to 99, so a returned value of 30 fires the message on 30
					// of 100 rolls, and 0 never fires.
					if( srnd( app ) % 100 < soubi_kouka_chk_sub( app , app.btl_act_que_tbl[0] , 168 , 1 ) ){		//杖「オートシトリス」装備
						item_kouka_msg_set( app , app.kouka_hatudou_soubi , 0 );
						app.stat_msg_set = true;
					}
					// All 401 cooldowns tick down once per own turn and stop at zero. When
					// scr_hensu[KEY_DIR_6] is at least 95, the character in area +3 ticks too, if there is one.
					for( i = 0; i < 401; i++ ){
						if( app.skill_cool_time[app.btl_act_que_tbl[0],i] > 0 ){
							app.skill_cool_time[app.btl_act_que_tbl[0],i]--;
						}
						if( app.scr_hensu[KEY_DIR_6] >= 95 && k != -1 ){
							if( app.skill_cool_time[k,i] > 0 ){
								app.skill_cool_time[k,i]--;
							}
						}
					}
				}
				
				// Counts every turn that passes the checks above, for party and enemies alike; the
				// tutorial table and the voice release below both read it.
				app.btl_all_trun++;
				
				
				// keep_act_chr_idx still holds the previous actor here, so the best per-action
				// total is only recorded when that actor was a party member.
				if( app.keep_act_chr_idx < app.btl_ply_max ){
					if( app.btl_high_total_dam2 < app.btl_total_dam2 ){
						app.btl_high_total_dam2 = app.btl_total_dam2;
					}
				}
				app.btl_total_dam2 = 0;
				app.koudou_nyuuryoku_idx = 0;
				app.cr_rnd_ofs = 0;
			}
			
			// Combo counters are cleared only when neither combo flag keeps a chain alive.
			if( ( app.skl_combo_num_flg == false && app.bcombo_ply_flg == false ) ){
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		}
		else if( app.keep_act_chr_idx != app.btl_act_que_tbl[0] ){
			if( ( app.skl_combo_num_flg == false && app.bcombo_ply_flg == false ) ){
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		}
		
		if( app.btl_code_msg_draw_flg ){
			btl_msg_log_clear( app );
		}
		
		// Updated only after the damage record and combo checks above, which rely on the old
		// value.
		app.keep_act_chr_idx = (sbyte)(app.btl_act_que_tbl[0]);

		for( i = 0; i < 6; i++ ){
			app.renkei_atk_clr_flg[i] = false;
		}
		for( i = 0; i < 4; i++ ){
			app.fa_tuika_dam_flg2[i,0] = app.fa_tuika_dam_flg2[i,1] = app.fa_tuika_dam_flg2[i,2] = false;
		}
		
		for( i = 0; i < 12; i++ ){
			app.btl_chr_drain_damage[i] = 0;
			app.btl_req_wait_time[i] = 0;
			app.buki_kouka_chk_flg[i] = false;
			app.tuigeki_chk_flg[i] = false;
			app.tuigeki_tag_keep[i] = 0;
		}
		// Outside a combo, per-target damage and overkill counts start at zero; inside one they
		// carry on and the text and animation timers start at 60 instead of the 0 set earlier.
		if( app.bcombo_ply_flg == false ){
			for( i = 0; i < 12; i++ ){
				app.dam_keep_tbl[i] = 0;
				app.over_kill_num[i] = 0;
			}
			
			app.btl_auto_flg_chg_chk_flg = false;

			app.subsuteyu_flg = false;			//栞システム関係フラグ削除
			app.skill_act_flg = false;

			app.skl_death_set_flg = false;

			app.bcombo_num_idx = 0;
			
			app.stan_chk_dam_idx = -1;
		}
		else{
			app.btlaniTime = app.moji_time = 60;
		}

		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse = 0;
		app.damage_wait = 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.double_atk_death_time = -1;
		app.mov_chk_cnt = app.efe_chk_cnt = 0;
		app.btlaniTime2 = -1;
		app.btl_shouhi_hp = app.btl_shouhi_ep = 0;

		// All 16 steal slots are marked empty with -1 and string.Empty before the action can fill
		// them.
		for( i = 0; i < 16; i++ ){
			app.steal_item_no[i] = -1;
			app.steal_msg[i] = string.Empty;
		}
		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.steal_msg_idx = app.steal_msg_draw_idx = 0;
		
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = app.btl_keep_bp = 0;		//消音SP・BP

		app.stan_button_draw_time = 0;

		// Every per-action flag in this chain is cleared in one assignment; a new flag of this
		// kind needs adding here or it leaks into the next action.
		app.btl_menu_flg = app.kaiwa_flg = app.inferno_flg = app.d_dnt_chk = app.esc_win_flg = 
			app.death_set_flg = app.non_act_flg = app.chr_hanten_reset_flg = app.mahi_sleep_flg = 
			app.rand_dam_req_flg = app.dam_limit_flg = app.dam_ref_flg = app.non_pos_reset_flg = 
			app.ran_dam_flg = app.nor_atk_heel_flg = app.tag_set_flg = app.nakama_kougeki_flg = 
			app.steal_msg_flg = app.semi_auto_flg = app.trust_skill_flg = app.she_hit_flg = 
			app.jyogai_flg = app.atk_tuigeki_flg = false;
		
		shared_data.efe_chr_draw_flg = 0;		//オプションの輝き判定
		
		app.now_turn_chr = app.btl_act_que_tbl[0];
		
		app.item_show_mode = 0;
		
		if( app.bcombo_ply_flg == false ){
			app.skl_combo_num_flg = false;		//連携カウントフラグ解除, バトル開始時はリセット
		}
		app.skill_miss_flg = false;

		
		// Only party actors get the command menu; enemy actions leave the selection state
		// untouched.
		if( app.btl_act_que_tbl[0] < app.btl_ply_max ){
			if( app.scr_hensu[KEY_DIR_6] < 95 ){
				sel_ctrl_sub_init( app , 0 , app.selBtlBk , 4 , 1 , 1 );
			}
			else{
				sel_ctrl_sub_init( app , 0 , app.selBtlBk , 3 , 1 , 1 );
			}
		}

		if( app.btl_msg_log_time < 0 && app.bcombo_ply_flg == false ){
			btl_msg_log_clear( app );		//早回し(8倍)なら, メッセージ履歴削除(ターン頭のため)
		}
		for( i = 0; i < 35; i++ ){
			shared_data.one_draw_efe_idx[i] = -1;
		}
	
		app.ply_stat_draw_flg = 1;

		app.dam_ref_cnt = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.hoshoku_flg = false;
		app.ncall_idx = 0;

		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_acm_mov_wait = 0;
		app.death_voi_wait = 0;
		app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
		app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.tag_area_draw_wait = 0;

		app.drop_item_msg_idx = 0;

		app.keep_atk_wait = app.keep_snd_wait = 0;
		app.btl_com_pha = 0;
		app.btl_over_kill_max = 0;
		app.btl_damage_max = 0;
		app.btl_item_use_cnt = 0;
		app.kp_tag_lock_idx = -1;		//ターゲットロック解除
		
		app.btl_menu_move_set_time = 0;
		app.voice_req_dat = -1;		//v1.19.8 ボイス重複チェック
		app.voice_req_wait = 0;

		app.ran_critical_flash_wait = 0;

		app.learning_skill_no = -1;
		app.learning_msg_wait = 0;

		app.moshasu_chg_idx = 0;

		app.moshasu_wait = 0;

		app.tuigeki_tag_keep_idx = 0;
		app.stat_chk_wait = 0;
		app.btl_menu_move_set_flg = false;
		app.dcounter_end_flg = app.dcounter_chk_flg = false;

		app.hinshi_hit_flg = false;	//v2.26_1

		now_act_ply_obj = now_tag_obj = null;
			del_motion_name = string.Empty;
		now_act_ply_pos = now_tag_pos = now_act_ply_scale = Vector3.zero;
		now_ply_motion_name = string.Empty;

		// From the second counted turn on, voice data is released and the GC runs, waits for
		// finalizers and runs again, so objects freed by finalizers are reclaimed in the same
		// step.
		if( app.btl_all_trun > 1 ){
			btl_voi_all_release();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
		
		app.atk_spd_up_flg = false;

		app.efe_req_wait_chk = false;

		app.two_active_flg = false;

		app.kiri_kouka_set_flg = false;
		app.stat_wep_kouka_chk = false;

		app.blvup_efe_req_flg = false;

		app.ouen_flg = app.ouen_flg2 = app.ouen_flg3 = app.tap_key_select = false;

		app.fa_tuika_dam_flg[0] = app.fa_tuika_dam_flg[1] = app.fa_tuika_dam_flg[2] = app.fa_tuika_dam_flg[3] = false;
		
		app.tuigeki_set_flg = false;
		
		// バトル発動モーション終了フラグクリア
		app.btl_hatudou_motion_end_flg = false;
		
		// チュートリアル戦闘時のコマンドセット
		if (isTutorialBattle()) {
			// The tutorial lookup is keyed on btl_all_trun and, unlike the check above, is not
			// limited to party actors; when it returns a command it overrides the default cursor.
			int cmd = getTutorialCommand(app.btl_all_trun);
			if (cmd != -1) {
				app.selBtlBk = cmd;
				if( app.scr_hensu[KEY_DIR_6] < 95 ){
					sel_ctrl_sub_init( app , 0 , app.selBtlBk , 4 , 1 , 1 );
				}
				else{
					sel_ctrl_sub_init( app , 0 , app.selBtlBk , 3 , 1 , 1 );
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the forced command for a tutorial turn, or -1 when none is set or the turn is
	/// outside the table; for example turn 1 gives 3, turn 4 gives 1 and turn 9 gives -1.
	/// </summary>
	private int getTutorialCommand(int turn) {
		int[] commands = {
			-1,
			3,
			2,
			-1,
			1,
			2,
			-1,
			2,
			2,
		};
		
		int ret_cmd = -1;
		if (turn >= 0 && turn < commands.Length) {
			ret_cmd = commands[turn];
		}
		return ret_cmd;
	}

	/// <summary>
	/// Returns 1 when no living party slot maps to chr through scr_hensu[1050 + area], and 0 as
	/// soon as one does; with btl_ply_max of 0 it returns 1.
	/// </summary>
	private int chr_death_get(GameLib app , int chr ){
		int ply_death_cnt = 1;
		for( int i = 0; i < app.btl_ply_max; i++ ){
			if( app.btl_chr_hp[i] > 0 && app.scr_hensu[1050+app.btl_chr_area[i]] == chr ){
				ply_death_cnt = 0;
				break;
			}
		}
		
		return ply_death_cnt;
	}

	/// <summary>
	/// Requests a damage number for target idx and, for enemies, keeps the running damage used for
	/// overkill counting; the value returned is the damage after dam_draw_req has processed it.
	/// </summary>
	private long dam_draw_req_sub( GameLib app , int idx , long dam , int wait , int dam_flg ){
		int hit_flg = KEY_DIR_8;
		if( dam_flg != 0 ){
			hit_flg = dam_flg;
		}
		// Taken when the target has already been overkilled and dam is negative; a downed marker
		// is drawn first and the number follows 16 frames later.
		if( app.over_kill_num[idx] != 0 && dam < 0 && ( ( idx >= app.btl_ply_max && app.scr_hensu[317] != ( 173 ) && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 ) || idx < app.btl_ply_max ) ){
			dam_draw_req( app , idx , 0 , KEY_DIR_7 , KEY_DIR_6 , wait );		//戦闘不能表示
			if( idx < app.btl_ply_max ){
				// Party damage is shown at one twentieth, with at least -1: -50 becomes -2, and
				// -10 becomes 0 and is then set to -1; the returned dam is this reduced value.
				dam /= 20;
				if( dam == 0 ){
					dam = -1;
				}
				dam_draw_req( app , idx , dam , KEY_DIR_6 , KEY_DIR_14 , wait+16 );	//味方も一度だけは描画
			}
			else{
				dam = dam_draw_req( app , idx , dam , hit_flg , KEY_DIR_14 , wait+16 );
			}
		}
		else{
			// With scr_hensu[317] at 150 the number is drawn with draw type KEY_DIR_26 instead of
			// KEY_DIR_14.
			if( app.scr_hensu[317] == ( 150 ) ){
				dam = dam_draw_req( app , idx , dam , hit_flg , KEY_DIR_26 , wait );//魔剣「魔竜の卵」装備
			}
			else{
				dam = dam_draw_req( app , idx , dam , hit_flg , KEY_DIR_14 , wait );
			}
		}
		// Damage is only accumulated for enemy slots when dam is nonzero, non_death_chk returns 0
		// and the hit type is not one of the excluded codes.
		if( dam != 0 && non_death_chk( app , idx ) == 0 && hit_flg != 1 && hit_flg != KEY_DIR_13 && hit_flg != KEY_DIR_16 && hit_flg != KEY_DIR_15 && hit_flg != KEY_DIR_14 && hit_flg != KEY_DIR_17 && hit_flg != KEY_DIR_18 && idx >= app.btl_ply_max ){
			if( app.over_kill_num[idx] == 0 || dam < 0 ){
				// Damage arrives negative, so dam * -1 adds it; a positive dam lowers the total,
				// but only while the target has no overkill yet.
				app.dam_keep_tbl[idx] += dam * -1;
				if( app.dam_keep_tbl[idx] > 99999999 ){
					app.dam_keep_tbl[idx] = 99999999;
				}
				// For enemy number 999 the total is held at hp - 20000 unless kuishibari_chk is
				// set, so this path always leaves 20000 hp.
				if( idx >= app.btl_ply_max && app.btl_emy_no[idx-app.btl_ply_max] == 999 && app.dam_keep_tbl[idx] > app.btl_chr_hp[idx]-20000 && app.kuishibari_chk == false ){
					app.dam_keep_tbl[idx] = app.btl_chr_hp[idx]-20000;		//ヌルなら皿むり2万残す
				}
				else if( hit_flg == 8 && app.over_kill_num[idx] == 0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] ){
					app.dam_keep_tbl[idx] = app.btl_chr_hp[idx]-1;
				}
				// Each time the total reaches the target's hp the overkill count goes up, except
				// for hit types KEY_DIR_10 and 8.
				if( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] && hit_flg != KEY_DIR_10 && hit_flg != 8 ){
					app.over_kill_num[idx]++;
				}
			}
		}
		return dam;
	}
	
	/// <summary>
	/// モートン(全ステータス)系
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="mode"></param>
	/// <param name="rnd"></param>
	/// <param name="wait"></param>
	private void all_stat_set( GameLib app , int idx , int mode , int rnd , int wait ){
		// ofs and percent are both 3 and are passed to each stat_counter_set call; a mode other
		// than 0, 1 or 2 does nothing and leaves attack_hit_flg false.
		int ok_flg = 0;
		int ofs = 3;
		int percent = 3;
		
		// Cleared first so that only the stat 10 request made here decides whether the rest of the
		// chain runs.
		app.attack_hit_flg = false;
		
		if( mode == 0 ){	//魔力強化、体力強化、速度強化、防御強化
			btl_status_set( app , idx , 10 , rnd );
			if( app.attack_hit_flg == true ){
				ok_flg = 1;
				stat_counter_set( app , idx , 2 , ofs , percent );		//テクニック防止
				// The follow-up requests use 200 as their chance value; ok_flg remembers the first
				// hit because these calls can change attack_hit_flg.
				btl_status_set( app , idx , 9 , 200 );
				stat_counter_set( app , idx , 1 , ofs , percent );		//スピードマイナス防止
				btl_status_set( app , idx , 11 , 200 );
				stat_counter_set( app , idx , 4 , ofs , percent );		//パワーマイナス防止
				btl_status_set( app , idx , 12 , 200 );
				stat_counter_set( app , idx , 6 , ofs , percent );		//ディフェンスマイナス防止
			}
		}
		else if( mode == 1 ){	//体力強化、オーバーブースト、整息、速度強化、防御強化
			btl_status_set( app , idx , 10 , rnd );
			if( app.attack_hit_flg == true ){
				ok_flg = 1;
				stat_counter_set( app , idx , 2 , ofs , percent );		//テクニック防止
				btl_status_set( app , idx , 9 , 200 );
				stat_counter_set( app , idx , 1 , ofs , percent );		//スピードマイナス防止
				btl_status_set( app , idx , 12 , 200 );
				stat_counter_set( app , idx , 6 , ofs , percent );		//ディフェンスマイナス防止
				btl_status_set( app , idx , 11 , 200 );
				stat_counter_set( app , idx , 4 , ofs , percent );		//パワーマイナス防止
				
				efe_pos_set( app , idx , 0 );		//エフェクト生成位置算出
			}
		}
		else if( mode == 2 ){	//全強化回復
			bool wind_pop_end_flg = false;
			// The 8192 state is checked before any stat changes, since the changes below may alter
			// it.
			if( btl_stat_chk( app , idx , 8192 ) != 0 ){//かすり指栞が憑いていたらなくなる
				wind_pop_end_flg = true;
			}
			
			btl_status_set( app , idx , 10 , rnd );
			if( app.attack_hit_flg == true ){
				ok_flg = 1;
				stat_counter_set( app , idx , 2 , ofs , percent );		//テクニック防止
				btl_status_set( app , idx , 9 , 200 );
				stat_counter_set( app , idx , 1 , ofs , percent );		//スピードマイナス防止
				btl_status_set( app , idx , 12 , 200 );
				stat_counter_set( app , idx , 6 , ofs , percent );		//ディフェンスマイナス防止
				btl_status_set( app , idx , 13 , 200 );
				stat_counter_set( app , idx , 32 , ofs , percent );	//マインドマイナス防止
				
				if( wind_pop_end_flg != true ){
					app.btl_chr_flg[idx] |= 0x8000000;	//カスリ指栞解除
				}
				
				btl_status_set( app , idx , 11 , 200 );
				stat_counter_set( app , idx , 4 , ofs , percent );		//パワーマイナス防止
				
				efe_pos_set( app , idx , 0 );		//エフェクト生成位置算出
				
				// Runs after the stat changes with a wait 48 frames later; a chance value of 200
				// always passes the roll in para_all_down_set.
				para_all_down_set( app , idx , KEY_DIR_ANA_ALL , 200 , wait+48 , 0 );
			}
		}

		if( ok_flg == 1 ){
			app.attack_hit_flg = true;								//攻撃ヒットフラグ正常化
		}
	}
		
	/// <summary>
	/// 全ステータス下降
	/// </summary>
	/// <param name="app"></param>
	/// <param name="idx"></param>
	/// <param name="dat"></param>
	/// <param name="rnd"></param>
	/// <param name="wait"></param>
	/// <param name="mode"></param>
	private int para_all_down_set( GameLib app , int idx , int dat , int rnd , int wait , int mode , int miss_flg = 0 ){
		int num = 0;
		int bad_num;
		// srnd % 100 is 0 to 99, so any rnd of 100 or more always passes and 0 never does.
		if( ( srnd( app ) % 100 ) < rnd ){
			bad_num = -50;
			int max_val = dat * -1;
			// An enemy target outside escape gets -25 instead of -50, unless rnd is 200.
			if( app.btl_esc_flg == false && idx >= app.btl_ply_max && rnd != 200 ){
				bad_num = -25;
			}
			// The four stat changes start 12 frames apart; the return value counts those that
			// para_chg_dat_set accepted, from 0 to 4, while attack_hit_flg is set after any passed
			// roll even if none were accepted.
			if( para_chg_dat_set( app , idx , max_val , wait , 4 , 5 , 5 , 15 , bad_num , miss_flg ) != 0 ){
				num++;
			}
			if( para_chg_dat_set( app , idx , max_val , wait+12 , 5 , 5 , 5 , 16 , bad_num , miss_flg ) != 0 ){
				num++;
			}
			if( para_chg_dat_set( app , idx , max_val , wait+24 , 7 , 5 , 5 , 18 , bad_num , miss_flg ) != 0 ){
				num++;
			}
			if( para_chg_dat_set( app , idx , max_val , wait+36 , 6 , 5 , 5 , 17 , bad_num , miss_flg ) != 0 ){
				num++;
			}
			
			app.attack_hit_flg = true;
		}
		return num;
	}

	/// <summary>
	/// Paras all up.
	/// 全ステータス上昇
	/// </summary>
	/// <param name='app'>
	/// App.
	/// </param>
	/// <param name='idx'>
	/// Index.
	/// </param>
	/// <param name='dat'>
	/// Dat.
	/// </param>
	/// <param name='wait'>
	/// Wait.
	/// </param>
	private void para_all_up_set( GameLib app , int idx , int dat , int wait ){
		// Same four-step schedule as para_all_down_set, with a value of 50 and miss_flg 1; the
		// results are not checked, so nothing reports whether a change was applied.
		para_chg_dat_set( app , idx , dat , wait , 0 , 5 , 5 , 11 , 50 , 1 );
		para_chg_dat_set( app , idx , dat , wait+12 , 1 , 5 , 5 , 12 , 50 , 1 );
		para_chg_dat_set( app , idx , dat , wait+24 , 2 , 5 , 5 , 13 , 50 , 1 );
		para_chg_dat_set( app , idx , dat , wait+36 , 3 , 5 , 5 , 14 , 50 , 1 );
	}

	/// <summary>
	/// Returns 0 when soubi_kouka_chk finds effect 69 on idx, otherwise 1.
	/// </summary>
	private int fly_down_chk( GameLib app , int idx ){
		int num = 1;
		if( soubi_kouka_chk( app , idx , 69 ) != 0 ){//v1.14 コロシアム・避雷針は飛翔無く使えるに
			num = 0;
		}
		return num;
	}
	
	/// <summary>
	/// All party evasion flags are cleared first, so only targets rolled in this pass can be set.
	/// </summary>
	private void target_kaihi_chk( GameLib app ){
		int i;
		for( i = 0; i < app.btl_ply_max; i++ ){
			app.btl_kaihi_flg[i] = false;
		}
		
		for( i = 0; i < app.tag_set_idx_max; i++ ){
			if( app.btl_tag_set_tbl[i] != -1 && app.btl_tag_set_tbl[i] < app.btl_ply_max ){
				int kaihi = get_wep_param_chk( app , app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]]] , KEY_DIR_6 );
				// The roll happens only when the area +3 slot holds a value from 0 to 5; the two
				// weapon values add up, so 10 and 15 give a 25 in 100 chance, and a target with no
				// one there never evades.
				if( app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]+3] != -1 && app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]+3] < 6 ){//後衛いる
					kaihi += get_wep_param_chk( app , app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]+3]] , KEY_DIR_6 );
					if( ( srnd( app ) % 100 ) < kaihi ){
						app.btl_kaihi_flg[app.btl_tag_set_tbl[i]] = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 1 when the action against idx is avoided; effect 437 is used for party targets and
	/// 440 for enemies, while a pass on btl_kaihi_flg alone requests no effect.
	/// </summary>
	private int ace_shade_chk( GameLib app , int idx , int mode ){
		int flg = 0;
		if( app.btl_com_dat == 2 ){	//スキル
			if( ( ( app.btl_chr_flg[idx] & 0x1084000 ) != 0 ) ||
				( soubi_kouka_chk( app , idx , 65 ) != 0) ){
					flg = 1;
					efe_pos_set( app , idx , 0 );		//エフェクト生成位置算出
					if( idx < app.btl_ply_max ){
						effect_request( 437/*EFFECT_ONTIME_ACE_SHADOW_END*/ , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , idx+1 , 0 , btl_efe_size_get( app , idx ) , tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
					}
					else{
						effect_request( 440 , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , idx+1 , 0 , btl_efe_size_get( app , idx ) , tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
					}
			}
			else if( app.btl_kaihi_flg[idx] ){
				flg = 1;
			}
		}
		else if( app.btl_com_dat == 9 || app.btl_com_dat == 1 ){
			// Command 9 with equipment effect 126 only counts when skillIdxSta is outside 113 to
			// 154.
			if( ( ( app.btl_chr_flg3[idx] & 0x100000 )/*脚切りの刃*/ != 0 && mode == 0 ) || ( app.btl_com_dat == 9 && soubi_kouka_chk_sub( app , idx , 126/*忠烈の槍*/ , 1 ) != 0 && ( app.skillIdxSta < 113 || app.skillIdxSta >= 155 ) ) ){
					flg = 1;
					efe_pos_set( app , idx , 0 );		//エフェクト生成位置算出
					if( idx < app.btl_ply_max ){
						effect_request( 437/*EFFECT_ONTIME_ACE_SHADOW_END*/ , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , idx+1 , 0 , btl_efe_size_get( app , idx ) , tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
					}
					else{
						effect_request( 440 , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , idx+1 , 0 , btl_efe_size_get( app , idx ) , tag_pos_vec_get( app , idx ) , tag_pos_vec_get( app , idx ) );
					}
			}
			else if( app.btl_kaihi_flg[idx] ){
				flg = 1;
			}
		}
		if( mode == 0 ){
			if( app.btl_com_dat == 2 || app.btl_com_dat == 9 ){
				// In mode 0, a skill whose column 3 is 9 or less against a holder of bit 0x200000
				// also avoids, and the bit is cleared on every party slot.
				if( skill_data_tbl[app.skillIdxSta][3] <= 9 && ( app.btl_chr_flg3[idx] & 0x200000/*消乃刃*/ ) != 0 ){
					for( int i = 0; i < app.btl_ply_max; i++ ){		//出した奴は解除 発動タイプが連続、断ち、全体断ちではこの限りではないに
						app.btl_chr_flg3[i] &= ~0x200000/*消乃刃*/;
					}
					
					flg = 1;
				}
			}
		}
		return flg;
	}
	
	/// <summary>
	/// Only negative stat bonuses are raised to 0; positive ones are kept, and the four state flags
	/// 16, 32, 64 and 128 are then each set with 1.
	/// </summary>
	private void bad_stat_del( GameLib app , int idx ){
		if( app.btl_chr_add_agl[idx] < 0 ){
			app.btl_chr_add_agl[idx] = 0;
		}
		if( app.btl_chr_add_str[idx] < 0 ){
			app.btl_chr_add_str[idx] = 0;
		}
		if( app.btl_chr_add_def[idx] < 0 ){
			app.btl_chr_add_def[idx] = 0;
		}
		if( app.btl_chr_add_mnd[idx] < 0 ){
			app.btl_chr_add_mnd[idx] = 0;
		}
		
		btl_stat_flg_set( app , idx , 16 , 1 );		//v1.19.6 スパイラルトランス
		btl_stat_flg_set( app , idx , 32 , 1 );
		btl_stat_flg_set( app , idx , 64 , 1 );
		btl_stat_flg_set( app , idx , 128 , 1 );
	}
}
