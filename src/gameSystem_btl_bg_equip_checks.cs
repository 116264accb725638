/*
 * Draws the battle background layers and answers the battle's many small checks: which equipment
 * effects apply, what a skill or item may do, and which characters form a pair. A pair is the
 * party slot below 3 plus the slot three above it. Party slots are read as app.scr_hensu[1050 +
 * slot], which holds a character number or -1 for empty. Battle entries map to slots through
 * app.btl_chr_area, and btl_area_chr_get turns a slot back into a battle index. For a member of a
 * pair, the HP getters report the lower slot's values, and btl_hp_hensu_set splits the pair's
 * damage between both characters. btl_map_draw draws one depth of layers per call, and only its
 * mode 1 pass advances the layer frame counters.
 */
using System;

public partial class gameSystem {
	// Battle background layouts (btbg_kousei_tbl_idx): layer count, then per layer {frames (a negative
	// count draws over the fighters), pattern, start x, y, end x, y, copies, pictures, frames per
	// picture, screen flag}. Layout 0: the picture of background 0 standing still. Layout 2 is the
	// farm's backdrop (menu_farm_init loads background 1 and draws layout 2): its picture standing
	// still. Layout 1 is used by nothing shipped; it is layout 0.
	private short[][] bt_map_kousei_dat = { new short[] { 1, 1, ACT_NAME_STANDBY, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, ACT_NAME_STANDBY, 0, 0, 0, 0, 1, 1, 0, 0 },
		new short[] { 1, 1, ACT_NAME_STANDBY, 0, 0, 0, 0, 1, 1, 0, 0 } };
	// The level bonus barrels (monster 29, from story 95 on; bonus_kibako_chk, gameSystem_btl_act_end_chest.cs:531): ten
	// tiers of the party's top level + 1 reached, the item and its count. None shipped: no tier
	// is within the levels (below 100).
	private short[] lv_toppa_bonus_taru_tbl = { 999, 0, 0, 999, 0, 0, 999, 0, 0, 999, 0, 0, 999, 0, 0,
		999, 0, 0, 999, 0, 0, 999, 0, 0, 999, 0, 0, 999, 0, 0 };
	// Monster and companion models that face the other way (mirrored in battle); none.
	private short[] hanten_emy_model_tbl = new short[0];
	/// <summary>
	/// hanten_otomo_chk scans this table the way hanten_emy_chk scans the monster table.
	/// </summary>
	private short[] hanten_otomo_model_tbl = new short[0];
	// The KEY_DIR_12 pairs that make a tag combination ({ front, back }; tag_energy_get): none is
	// shipped, so every row holds 4, which matches no member.
	private short[][] puchi_trust_data_tbl = {
		new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 },
		new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 },
		new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 },
		new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 }, new short[] { 4, 4 },
		new short[] { 4, 4 }, new short[] { 4, 4 },
	};
	// The member skills of combined skills 45-68 (KEY_DIR_31 + n: entries 2n and 2n + 1, in either
	// order; gattai_magic_chk): none is shipped, so each names the party's one skill, 36.
	private short[] gattai_magic_ptn_tbl = {
		36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36,
		36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36, 36,
	};
	// Effects of equipment 100-379 ([item - 100]): { effect, second effect, value, second value };
	// effect -1 is none. The shipped weapons have none.
	private int[][] soubi_kouka_tbl = soubi_kouka_tbl_make();

	//戦闘マップの描画処理
	void btl_map_draw( gameSystem.GameLib app, int ofs_x, int ab_col, int mode )
	{
		int i, j, kaiten, plus_x, id_no;
		float temp1, temp2;

		// Shake replaces or shifts the caller's ofs_x. Division binds before &, so cam_shake_time
		// 8 gives 8 / 4 = 2, 2 & 3 = 2, and ofs_x drops by 5, while 0 to 3 give 0 and set ofs_x to
		// 5. Odd phases leave it unchanged.
		if( cam_shake_flg ) {
			int time;
			time = cam_shake_time / 4 & 3;

			if( time == 0 ) {
				ofs_x = 5;
			} else if( time == 2 )  {
				ofs_x -= 5;
			}
		} else if( cam_shake_time2 != 0 ) {
			int time;
			// Here & 2 leaves only 0 or 2, so the offset flips every two ticks. For example,
			// cam_shake_time2 5 gives 2 and ofs_x drops by 1.
			time = cam_shake_time2 / 2 & 2;

			if( 0 == time ) {
				ofs_x = 1;
			} else if( 2 == time ) {
				ofs_x -= 1;
			}
		}

		// Nothing in this method changes plus_x, so it takes nothing away from the copy positions.
		plus_x = 0;
		//戦闘マップ
		for (i = 0; i < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][0]; i++)
		{
			// Each layer is 10 shorts starting at 1 + i * 10. The frame count's sign picks the
			// depth, and its absolute value is the animation length.
			kaiten = Math.Abs(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10]);

			// Mode 0 draws layers with a frame count of 0 or more, and mode 1 draws the negative
			// ones. The frame counter below still moves for every layer in mode 1, even for layers
			// that were not drawn.
			if ((mode == 0 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10] >= 0) || (mode == 1 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10] < 0))
			{
				// A frame count of 0 or 1 always lands here and uses the end position, so the
				// division below never sees kaiten 0 as long as the counter is not negative.
				if (app.btbg_act_koma[i] >= (kaiten - 1))
				{
					temp1 = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 4];
					temp2 = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 5];
				}
				else
				{
					//開始座標と終了座標から増分x,yを求める
					temp1 = (float)(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 4] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 2]) / (float)kaiten;
					temp2 = (float)(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 5] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 3]) / (float)kaiten;

					// The step is truncated after it is multiplied by the frame. For example,
					// start x 0, end x 100, kaiten 4 and frame 1 give 0 + (int)(25 * 1) = 25.
					temp1 = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 2] + (int)(temp1 * app.btbg_act_koma[i]);
					temp2 = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 3] + (int)(temp2 * app.btbg_act_koma[i]);
				}
				//スクリーン座標の切り替え
				if (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 9] != 0)
				{
					temp2 = temp2 + screen_ofy;
				}
				else
				{
					temp2 = temp2 - screen_ofy;
				}
				//背景画像
				if (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 8] == 0)
				{
					id_no = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 1];
				}
				else
				{
					// With a frames-per-picture entry, the picture cycles through the picture
					// count. For example, pattern 10, 2 frames per picture, 3 pictures and frame 5
					// give 10 + (5 / 2) % 3 = 12. A picture count of 0 with a non-zero
					// frames-per-picture would divide by zero.
					id_no = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 1] + (app.btbg_act_koma[i] / bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 8]) % bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 7];
				}
				// The copies are laid side by side. Each one is shifted by the picture's width
				// entry, all_ptn[id_no * 4 + 2], so the strip tiles across the screen.
				for (j = 0; j < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + i * 10 + 6]; j++)
				{
					SprReqSub(shared_data.all_img[app.all_idx[id_no]], (int)(temp1 + ofs_x + shared_data.btl_scr_ofs_x - plus_x + j * app.all_ptn[id_no * 4 + 2]), (int)(temp2), app.all_ptn[id_no * 4 + 0], app.all_ptn[id_no * 4 + 1], app.all_ptn[id_no * 4 + 2], app.all_ptn[id_no * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
				}
			}
			// The mode 1 pass ticks every layer's counter once, and the counter wraps to 0 at
			// kaiten. The mode 0 pass leaves the counters as they are.
			if (mode == 1)
			{
				app.btbg_act_koma[i]++;
				if (app.btbg_act_koma[i] >= kaiten)
				{
					app.btbg_act_koma[i] = 0;
				}
			}
		}
	}

	void def_action_set( gameSystem.GameLib app )
	{
		// The actor is always the head of the action queue. chr_no is the character number in that
		// actor's party slot.
		int chr_no	= app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]];
		int kank;
		int para_change_slot = 0;
		bool play;
		play = false;

		// Bit 1 of the actor's flags is set before any effect runs, and the defend animation (type
		// 2) is requested for the character.
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1;
		btl_animation_req( chr_no, 2, 0.0f, 0 );

		bpw_gauge_add_sub( app, app.btl_act_que_tbl[0], 1, 1 );
		chr_bskill_gauge_add_sub( app, chr_no, 1, 1 ); 
			
		// Equipment stat boosts apply only to actors in slots below 3. Each stat is skipped once
		// its modifier already equals KEY_DIR_ANA_ALL.
		if (app.btl_chr_area[app.btl_act_que_tbl[0]] < 3){
			if (app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				//攻撃力アップ効果
				kank = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_17 );
				if (kank != 0) {
					para_chg_dat_set( app, app.btl_act_que_tbl[0], kank, 0, 1, 5, 5, KEY_DIR_SC_UP, KEY_DIR_ANA_ALL, 1 );
					play = true;
					// Each boost that fires moves para_change_slot on by KEY_DIR_SC_UP. The next
					// boost is then passed a different slot value than the first one, which passes
					// 0 as a literal.
					para_change_slot = para_change_slot + KEY_DIR_SC_UP;
				}
			}
			if (app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				//防御力アップ効果
				kank = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_18 );
				if (kank != 0) {
					para_chg_dat_set( app, app.btl_act_que_tbl[0], kank, para_change_slot, 2, 5, 5, KEY_DIR_SC_DN, KEY_DIR_ANA_ALL, 1 );
					play = true;
					para_change_slot = para_change_slot + KEY_DIR_SC_UP;
				}
			}
			if (app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				//精神力アップ効果
				kank = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_19 );
				if (kank != 0) {
					para_chg_dat_set( app, app.btl_act_que_tbl[0], kank, para_change_slot, 3, 5, 5, 14, KEY_DIR_ANA_ALL, 1 );
					play = true;
					para_change_slot = para_change_slot + KEY_DIR_SC_UP;
				}
			}
			if (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				//技速度アップ効果
				kank = soubi_kouka_chk( app, app.btl_act_que_tbl[0], KEY_DIR_20 );
				if (kank != 0) {
					para_chg_dat_set( app, app.btl_act_que_tbl[0], kank, para_change_slot, 0, 5, 5, 11, KEY_DIR_ANA_ALL, 1 );
					play = true;
				}
			}
			//全ステータスアップ
			if (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL ||
				app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL ||
				app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL ||
				app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				// Mode 1 also adds the linked partner's equipment, unlike the mode 0 lookups
				// above. This check runs if at least one of the four stats is still below
				// KEY_DIR_ANA_ALL.
				kank = soubi_kouka_chk_sub( app, app.btl_act_que_tbl[0], KEY_DIR_21, 1 );
				if (kank != 0) {
					para_all_up_set( app, app.btl_act_que_tbl[0], kank, 0 );
					play = true;
				}
			}
		}
		if( play ) {
			// The message names app.kouka_hatudou_soubi, which the lookup functions set to the
			// last equipment that matched. If several boosts fired, only that last item is named.
			item_kouka_msg_set( app, app.kouka_hatudou_soubi, 1 );
		}

		// Set on every call, whether or not any effect fired.
		app.not_flip_cnt = 2;
	}

	//次の行動にセット
	int btl_com_dat_get( gameSystem.GameLib app, int skl_dat )
	{
		// Returns only 2 or 9. Numbers below 69 give 2, and 69 to 100 give 9. From 101 up, the
		// result depends on the skill's fields 3, 2, 10 and 13; for example, field 3 equal to 2
		// gives 9 unless field 10 is 118 or field 13 is -9.
		int result = 2;

		if( skl_dat < 69 ) {
			result = 2;
		} else if( skl_dat >= 69 && skl_dat < 101 ) {
			result = 9;
		} else if( skill_data_tbl[skl_dat][3] == 2 || skill_data_tbl[skl_dat][3] == 4 ) {
			result = 9;
			if( skill_data_tbl[skl_dat][10] == 118 || skill_data_tbl[skl_dat][13] == -9 || skill_data_tbl[skl_dat][3] == 1 ) {
				result = 2;
			}
		} else if( ( skill_data_tbl[skl_dat][3] == 9 || skill_data_tbl[skl_dat][3] == 11 ) && skill_data_tbl[skl_dat][2] == 0 ) {
			result = 9;
		} else if( skill_data_tbl[skl_dat][10] == 119 ) {
			result = 9;
		}

		return result;
	}

	//経験値アップアイテムを使用できるかのチェック
	int exp_up_item_use_chk( gameSystem.GameLib app, int item_no )
	{
		// 1 means usable and 0 means not. An item whose first effect entry is -1 is refused. An
		// item without bit 0x800 in field 2 is always allowed.
		int result = 1;

		if( item_effect_no_tbl[item_no][0] == -1 ) {
			result = 0;
		} else if( ( item_effect_no_tbl[item_no][2] & 0x800 ) != 0 ) {
			// Items with bit 0x800 are refused in several cases: while scr_hensu[317] is 171, 166
			// or 999, while scr_flg[142] is set, or while scr_hensu[20] is below 95.
			if( app.scr_hensu[317] == 999 || app.scr_hensu[317] == 171 || app.scr_hensu[317] == 166 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_flg[142] != 0 || app.scr_hensu[20] < 95 ) {
				result = 0;
			} else if( item_effect_no_tbl[item_no][3] == 0 ) {
				if (item_no == KEY_DIR_ASTER) {
					if (app.exp_up_item_use) {
						result = 0;
					}
				}
				else if (item_no == KEY_DIR_SHARP) {
					if (app.exp_up_item_use2) {
						result = 0;
					}
				}
			} else if( item_effect_no_tbl[item_no][3] == 1 ) {
				if (item_no == KEY_DIR_MOVE) {
					if (app.sp_up_item_use) {
						result = 0;
					}
				}
				else if (item_no == KEY_DIR_ANA_ALL) {
					if (app.sp_up_item_use2) {
						result = 0;
					}
				}
			} else if( item_effect_no_tbl[item_no][3] == 2 ) {
				if (item_no == KEY_DIR_ANA_ALL2) {
					if (app.gold_up_item_use) {
						result = 0;
					}
				}
				else if (item_no == KEY_DIR_ANA_ALL3) {
					if (app.gold_up_item_use2) {
						result = 0;
					}
				}
			}
		}
		return result;
	}

	//特殊効果タイプ
	int non_repeat_skill_chk( gameSystem.GameLib app, int skill_no )
	{
		int i, j;
		int result = 1;
		// This array is built again on every call. It lists 26 effect codes, and a match in either
		// effect field 9 or 10 makes the skill non-repeatable.
		short[] skl_type_tbl = { 84, 32, 202, 92, 60, 161, 31, 99, 159, 147, 156, 178, 150, 227, 139, 103, 41, 75, 22, 19, 182, 20, 64, 259, 262, 263 };

		// Skill numbers 113 to 154 return 0 without a table lookup.
		if( skill_no >= 113 && skill_no < 155 ) {
			result = 0;
		} else {
			j = skl_type_tbl.Length;
			for( i = 0; i < j; i++ ) {
				if( skill_data_tbl[skill_no][9] == skl_type_tbl[i] || skill_data_tbl[skill_no][10] == skl_type_tbl[i] ) {
					result = 0;
					break;
				}
			}
		}

		return result;
	}

	int soubi_kouka_chk( gameSystem.GameLib app, int idx, int chk_kouka )
	{
		// Mode 0 adds no equipment from a linked partner.
		return soubi_kouka_chk_sub( app, idx, chk_kouka, 0 );
	}

	/// <summary>
	/// Returns the sum of chk_kouka values over the equipment in the chosen party slots, or 0 if
	/// nothing matches. Mode 1 also adds the linked partner. Mode 2 becomes 1 for combined skills
	/// 45 to 68 and 0 otherwise. Mode 3 takes idx as a slot directly, ignoring the battle mapping
	/// and the enemy cut-off.
	/// </summary>
	int soubi_kouka_chk_sub( gameSystem.GameLib app, int idx, int chk_kouka, int mode )
	{
		int m, chr, s_no, s_no2;
		int hitR = 0;
		int soubi = 0;
		int start = idx;
		int end = idx + 1;

		// Enemy battle entries never have equipment effects, except when mode 3 is asked.
		if( app.battle_flg && idx >= app.btl_ply_max && mode != 3 ) {
			return 0;
		}

		if( mode == 2 ) {
			if( app.skillIdxSta >= 45 && app.skillIdxSta < 69 ) {
				mode = 1;
			} else {
				mode = 0;
			}
		}

		// idx -1 scans all six slots. In or just after battle, idx is a battle index and is mapped
		// to its slot. Otherwise idx is used as the slot itself.
		if( idx == -1 ) {
			start = 0;
			end = 6;
		} else if( app.battle_flg ||  app.battle_end_flg ) {
			if( mode != 3 ) {
				start = app.btl_chr_area[idx];
				end = app.btl_chr_area[idx] + 1;
			}
		}

		if( mode == 3 ) {
			mode = 0;
		}

		for( m = start; m < end; m++ ) {
			chr = app.scr_hensu[1050 + m];
			// Only character numbers 0 to 5 have equipment here. An empty slot (-1) is skipped.
			if( chr < 6 && chr != -1 ) {
				// Five equipment variables are read per character. Subtracting 100 turns equipment
				// numbers 100 and up into soubi_kouka_tbl rows, and a value below 100 becomes
				// negative and is skipped as unequipped.
				s_no = app.scr_hensu[514 + chr] - 100;
				s_no2 = app.scr_hensu[522 + chr] - 100;
				int s_no3 = app.scr_hensu[530 + chr] - 100;
				int s_no4 = app.scr_hensu[466 + chr] - 100;
				int s_no5;
				s_no5 = app.scr_hensu[594 + chr] - 100;
				if( s_no >= 0 ) {
					// The second effect is tried only when the first does not match, so one item
					// adds one value at most. Every match overwrites kouka_hatudou_soubi, so it
					// ends up naming the last matching item.
					if( soubi_kouka_tbl[s_no][0] == chk_kouka ) {
						soubi += soubi_kouka_tbl[s_no][2];
						app.kouka_hatudou_soubi = (short)( s_no + 100 );
						hitR = 1;
					} else {
						if( soubi_kouka_tbl[s_no][1] == chk_kouka ) {
							soubi += soubi_kouka_tbl[s_no][3];
							app.kouka_hatudou_soubi = (short)( s_no + 100 );
							hitR = 1;
						}
					}
				}
				if( s_no2 >= 0 ) {
					if( soubi_kouka_tbl[s_no2][0] == chk_kouka ) {
						soubi += soubi_kouka_tbl[s_no2][2];
						app.kouka_hatudou_soubi = (short)( s_no2 + 100 );
						hitR = 1;
					} else {
						if( soubi_kouka_tbl[s_no2][1] == chk_kouka ) {
							soubi += soubi_kouka_tbl[s_no2][3];
							app.kouka_hatudou_soubi = (short)( s_no2 + 100 );
							hitR = 1;
						}
					}
				}
				if( s_no3 >= 0 ) {
					if( soubi_kouka_tbl[s_no3][0] == chk_kouka ) {
						soubi += soubi_kouka_tbl[s_no3][2];
						app.kouka_hatudou_soubi = (short)( s_no3 + 100 );
						hitR = 1;
					} else {
						if( soubi_kouka_tbl[s_no3][1] == chk_kouka ) {
							soubi += soubi_kouka_tbl[s_no3][3];
							app.kouka_hatudou_soubi = (short)( s_no3 + 100 );
							hitR = 1;
						}
					}
				}
				if( s_no4 >= 0 ) {
					if( soubi_kouka_tbl[s_no4][0] == chk_kouka ) {
						soubi += soubi_kouka_tbl[s_no4][2];
						app.kouka_hatudou_soubi = (short)( s_no4 + 100 );
						hitR = 1;
					} else {
						if( soubi_kouka_tbl[s_no4][1] == chk_kouka ) {
							soubi += soubi_kouka_tbl[s_no4][3];
							app.kouka_hatudou_soubi = (short)( s_no4 + 100 );
							hitR = 1;
						}
					}
				}
				if( s_no5 >= 0 ) {
					if( soubi_kouka_tbl[s_no5][0] == chk_kouka ) {
						soubi += soubi_kouka_tbl[s_no5][2];
						app.kouka_hatudou_soubi = (short)( s_no5 + 100 );
						hitR = 1;
					} else {
						if( soubi_kouka_tbl[s_no5][1] == chk_kouka ) {
							soubi += soubi_kouka_tbl[s_no5][3];
							app.kouka_hatudou_soubi = (short)( s_no5 + 100 );
							hitR = 1;
						}
					}
				}
			}
		}

		// A match whose values add up to 0 still returns 1, so callers that only test for non-zero
		// see the effect.
		if( hitR != 0 && soubi == 0 ) {
			soubi = 1;
		}

		//「おとも」の効果を加える
		if( app.battle_flg || app.battle_end_flg ) {
			// The partner's share is added after the floor of 1. It is looked up in mode 0, so the
			// partner's lookup never comes back to this character, and it can overwrite
			// kouka_hatudou_soubi.
			if( idx != -1 && mode != 0 ) {
				if( app.btl_chr_area[idx] < 3 ) {
					if( app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1 ) {
						// btl_tidx_get turns the linked character number into its place among the
						// non-empty slots. That place is what the recursive call then receives as
						// idx.
						soubi += soubi_kouka_chk( app, btl_tidx_get( app, app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] ), chk_kouka );
					}
				} else {
					// A character in a slot of 3 or above always adds the lower slot's character.
					// There is no -1 check on this side.
					soubi += soubi_kouka_chk( app, btl_tidx_get( app, app.scr_hensu[1050 + app.btl_chr_area[idx] - 3] ), chk_kouka );
				}
			}
		}

		return soubi;
	}

	int hanten_emy_chk( int model_no )
	{
		int i, j;
		int result = 0;

		// A linear search. With the empty table above, every model gives 0.
		j = hanten_emy_model_tbl.Length;
		for( i = 0; i < j; i++ ) {
			if( model_no == hanten_emy_model_tbl[i] ) {
				result = 1;
				break;
			}
		}
		return result;
	}
	
	int hanten_otomo_chk( int model_no )
	{
		int i, j;
		int result = 0;

		// A linear search. With the empty table above, every model gives 0.
		j = hanten_otomo_model_tbl.Length;
		for( i = 0; i < j; i++ ) {
			if( model_no == hanten_otomo_model_tbl[i] ) {
				result = 1;
				break;
			}
		}

		return result;
	}

	int bonus_kibako_chk( gameSystem.GameLib app )
	{
		int lv, i, j;
		int result = 0;
		
		// scr_flg[218] acts as the count of tiers already paid out, and nothing is checked once it
		// reaches 10.
		if( app.scr_flg[218] < 10 ) {
			// The level starts from slot 0's character directly. Later entries go through
			// btl_chr_area, and the loop keeps the highest level + 1.
			lv = app.scr_hensu[738 + app.scr_hensu[1050]] + 1;
			i = 1;
			for( ; i < app.btl_ply_max; i++ ) {
				if( lv < app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[i]]]+1) {
					lv = app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + 1;
				}
			}

			// i ends at the first tier whose threshold (every third entry) is above lv. For
			// example, thresholds 10, 20, 30 and lv 25 stop at i = 2.
			for( i = 0; i < 10; i++ ) {
				if( lv < lv_toppa_bonus_taru_tbl[i * 3] ) {
					break;
				}
			}
			j = i - 1;
			// j is the last tier reached. In the example above, j = 1, so a count of 0 or 1 pays
			// out and 2 does not. With every threshold at 999, j is -1 and nothing pays out.
			if( app.scr_flg[218] <= j ) {
				result = 1;
			}
		}
		return result;
	}

	//敵の生存確認 1=生存
	int living_emy_chk( gameSystem.GameLib app, int emy_no )
	{
		int result = 0;
		// Enemy battle entries start at btl_ply_max, while btl_emy_no is indexed from 0. The test
		// uses the HP shown on screen, not btl_chr_hp.
		for( int i = app.btl_ply_max; i < app.btl_chr_max; i++ ) {
			if( app.btl_emy_no[i - app.btl_ply_max] == emy_no && app.btl_chr_hp_write[i] > 0 ) {
				result = 1;
			}
		}
		return result;
	}

	//プッチトラストの一致組合せを求める。-1=一致組合せなし
	int tag_energy_get( gameSystem.GameLib app, int team_idx )
	{
		int result = -1;
		{
			int ptn;
			for( int i = 0; i < KEY_DIR_12; i++ ) {
				ptn = 0;
				for( int j = 0; j < 2; j++ ) {
					// Each row tests entry 0 against slot team_idx and entry 1 against slot
					// team_idx + 3. -1 matches any value below 4 in that slot, and -6 matches 6 or
					// more.
					if( puchi_trust_data_tbl[i][j] == -1 ) {
						if( app.scr_hensu[1050 + team_idx + j * 3] < 4 ) {
							ptn++;
						}
					} else if( puchi_trust_data_tbl[i][j] == -6 ) {
						if( app.scr_hensu[1050 + team_idx + j * 3] >= 6 ) {
							ptn++;
						}
					} else if( puchi_trust_data_tbl[i][j] < 4 ) {
						if( app.scr_hensu[1050 + team_idx] == puchi_trust_data_tbl[i][j] || app.scr_hensu[1050 + team_idx + 3] == puchi_trust_data_tbl[i][j] ) {
							ptn++;
						}
					} else if( puchi_trust_data_tbl[i][j] >= 6 && app.scr_hensu[1050 + team_idx + 3] >= 6 ) {
						if( puchi_trust_data_tbl[i][j] == app.scr_hensu[248 + (app.scr_hensu[1050 + team_idx + 3]-6)] + 6 ) { 
							ptn++;
						}
					}
				}
				// Both entries must count. The first such row is returned, and -1 means no row
				// matched.
				if( ptn == 2 ) {
					result = i;
					break;
				}
			}
		}
		return result;
	}

	//渡した先のキャラ検索
	int btl_area_chr_get( gameSystem.GameLib app, int area )
	{
		int i;
		int result = -1;

		// Returns the first battle entry below KEY_DIR_SC_UP placed in the given slot, or -1.
		for( i = 0; i < KEY_DIR_SC_UP; i++ ) {
			if( app.btl_chr_area[i] == area ) {
				result = i;
				break;
			}
		}

		return result;
	}

	//キャラ番号から表パーティ手持ち番号を求める（裏パーも手持ちを進めて計算してある）
	int btl_tidx_get( gameSystem.GameLib app, int chr )
	{
		int idx, j;
		int result = -1;

		idx = 0;
		j = 0;
		// Counts the non-empty slots before the one holding chr. For example, slots { 3, -1, 5 }
		// and chr 5 give 1, and a character not found gives -1.
		for( ; idx < 6; idx++ ) {
			if( app.scr_hensu[1050 + idx] == chr ) {
				result = j;
				break;
			} else {
				if( app.scr_hensu[1050 + idx] != -1 ) {
					j++;
				}
			}
		}

		return result;
	}

	//戦闘パーティ番号から表パーティ手持ち番号を求める（裏パーも手持ちを進めて計算してある）
	int btl_tidx_get2( gameSystem.GameLib app, int idx )
	{
		int i, j;
		int result = -1;

		i = 0;
		j = 0;
		// The inverse of btl_tidx_get: it returns the slot of the idx-th non-empty one. For
		// example, slots { 3, -1, 5 } and idx 1 give 2.
		for( ; i < 6; i++ ) {
			if( app.scr_hensu[1050 + i] != -1 ) {
				if( j == idx ) {
					result = i;
					break;
				}
				j++;
			}
		}

		return result;
	}

	//指定キャラのHPを求める（リーダー位置なら連結してるキャラも含めて含んだHPを求める）
	int btl_chr_hp_get( gameSystem.GameLib app, int idx )
	{
		int result = 0;
		int i;

		// Enemies, and characters below slot 3, report their own HP. A character in slot 3 or
		// above reports the lower slot's HP and falls back to its own if that slot has no battle
		// entry.
		if( app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max ) {
			result = app.btl_chr_hp[idx];
		} else {
			i = btl_area_chr_get( app, app.btl_chr_area[idx] - 3 );
			if( i != -1 ) {
				result = app.btl_chr_hp[i];
			} else {
				result = app.btl_chr_hp[idx];
			}
		}
		return result;
	}

	//指定キャラのwriteHP（画面に反映されてるHP）を求める（リーダー位置なら連結してるキャラも含めて含んだwriteHPを求める）
	int btl_chr_hpw_get( gameSystem.GameLib app, int idx )
	{
		int result = 0;
		int i;

		// The same pairing rule as btl_chr_hp_get, but for the HP shown on screen.
		if( app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max ) {
			result = app.btl_chr_hp_write[idx];
		} else {
			i = btl_area_chr_get( app, app.btl_chr_area[idx] - 3 );
			if( i != -1 ) {
				result = app.btl_chr_hp_write[i];
			} else {
				result = app.btl_chr_hp_write[idx];
			}
		}
		return result;
	}

	//指定キャラのHPMAXを求める（リーダー位置なら連結してるキャラも含めて含んだHPMAXを求める）
	int btl_chr_hpmax_get( gameSystem.GameLib app, int idx )
	{
		int result = 0;
		int j;

		// Unlike the two getters above, this one has no btl_ply_max test, so it goes by the slot
		// alone.
		if( app.btl_chr_area[idx] < 3 ) {
			result = app.btl_chr_hp_max[idx];
		} else {
			j = btl_area_chr_get( app, app.btl_chr_area[idx] - 3 );
			if( j != -1 ) {
				result = app.btl_chr_hp_max[j];
			} else {
				result = app.btl_chr_hp_max[idx];
			}
		}

		return result;
	}

	void btl_hp_hensu_set( gameSystem.GameLib app )
	{
		int i, j;
		int idx = 0;
		{
			int tmp1, tmp2, k, max;
			int ply_max = leader_num_get( app );
			// Only lower-slot entries are processed. tmp1 is the pair's damage, and it is split so
			// that each character keeps at least 1 HP where the caps allow.
			for( k = 0; k < ply_max; k++ ) {
				i = app.scr_hensu[1050 + app.btl_chr_area[k]];
				if( app.btl_chr_area[k] < 3 ) {
					tmp1 = app.btl_chr_hp_max[k] - app.btl_chr_hp[k];	//現在HPと最大HPの差を求める

					j = btl_area_chr_get( app, app.btl_chr_area[k] + 3 );
					if( j != -1 ) {
						// For example, damage 100 with linked max 80 and main max 40 gives tmp2 =
						// 50. That fits 79, but the main character can take only 39, so tmp2
						// becomes 100 - 39 = 61. The linked character ends at 80 - 61 = 19 and the
						// main one at 40 - 39 = 1.
						tmp2 = tmp1 / 2;				//回復するHPの半分をとりあえず求める
						idx = app.scr_hensu[1050 + app.btl_chr_area[k] + 3];	//連結キャラの番号求める

						max = chr_para_get( app, idx, 8 );			//連結キャラの最大HP求める
						if( max - 1 < tmp2 ) {
							tmp2 = max - 1;				//もし連結キャラのHPが伝える数より少なければ合わせておく
						}
						if( chr_para_get( app, i, 8 ) - 1 < tmp1 - tmp2 ) {	//主キャラのHPが伝える数より少なければ
							tmp2 = tmp2 + tmp1 - ( tmp2 + ( chr_para_get( app, i, 8 ) - 1 ) ); //多い分は連結キャラに加える
						}
						// chr_para_get field 8 serves as the maximum here. Both characters' HP
						// goes through sint_set2 into scr_hensu 394 + n and 1115 + n.
						sint_set2( app, app.scr_hensu, 394 + idx, 1115 + idx, max - tmp2 );
						tmp1 = tmp1 - tmp2;
					}
					max =chr_para_get( app, i, 8 );
					sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, max - tmp1 );
				}
			}
		}
	}

	//主キャラの行動入力保存
	void btl_main_char_cmd_keep( gameSystem.GameLib app, int idx, int cmd_type, int dat, int tag )
	{
		// Columns hold idx, command, tag and data, with the tag stored before the data.
		// koudou_nyuuryoku_idx picks the row, 0 or 1.
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 0] = (short)idx;
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 1] = (short)cmd_type;
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 2] = (short)tag;
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 3] = (short)dat;

		// After the first input of a lower-slot actor with a linked character, input moves on to
		// the partner. The queue head is swapped to the partner's battle entry, and the command
		// menu is opened again at choice 2.
		if( app.koudou_nyuuryoku_idx == 0 && app.btl_chr_area[app.btl_act_que_tbl[0]] < 3 && app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]] + 3] != -1 ) {
			semi_auto_msg_get( app, app.btl_act_que_tbl[0] );
			// The first actor's message is kept before semi_auto_msg is refilled for the partner.
			app.kp_semi_auto_msg = app.semi_auto_msg;
			app.koudou_nyuuryoku_idx++;
			app.ret_btl_pha_idx = 0;
			app.btl_act_que_tbl[0] = (short)btl_area_chr_get( app, app.btl_chr_area[app.btl_act_que_tbl[0]] + 3 );
			semi_auto_msg_get( app, app.btl_act_que_tbl[0] );
			app.btl_pha = 2;
			app.selBtlBk = 2;
			sel_ctrl_sub_init( app, 0, app.selBtlBk, 3, 1, 1 );

			if( !app.btl_auto_flg && app.btl_pha != KEY_DIR_18 ) {
				if( app.sys_save[61] == 0 ) {
					// sys_save[61] picks which side the picture is drawn on. Both positions move
					// with the screen offsets.
					draw_2d_req( app, 443, 872 + screen_ofx * 2, 122 + screen_ofy, 0 );
				} else {
					draw_2d_req( app, 443, 80 - screen_ofx * 2, 110 + screen_ofy, 0 );
				}
			}
			// Reset so that the partner's input starts from the first skill.
			app.skillIdxSta = 0;
		}
	}

	//入力保存バッファの戻し（1人目の入力）
	void btl_main_char_cmd_reset( gameSystem.GameLib app )
	{
		// Both rows are cleared, covering the first input and the partner's input.
		for( int i = 0; i < 2; i++ ) {
			app.main_koudou_data[i, 0] = 0;
			app.main_koudou_data[i, 1] = 0;
			app.main_koudou_data[i, 2] = 0;
			app.main_koudou_data[i, 3] = 0;
		}
	}

	//入力時のキャンセルで前に.自分も戻るか、自分は戻らず技の入力保存だけするか
	void btl_main_char_ret( gameSystem.GameLib app, int mode )
	{
		// Always goes back to the first input, and the queue head goes back to the entry stored in
		// row 0.
		app.koudou_nyuuryoku_idx = 0;
		app.btl_act_que_tbl[0] = app.main_koudou_data[app.koudou_nyuuryoku_idx, 0];
		// Mode 0 reopens the command menu for the first character. It clears flag bit 4 and the
		// stored data, and the cursor is placed back on the stored command through
		// btl_com_idx_get.
		if( mode == 0 ) {
			app.btl_pha = 2;
			app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
			app.main_koudou_data[0, 3] = 0;
			app.selBtlBk = btl_com_idx_get( app, app.main_koudou_data[0, 1] );
			sel_ctrl_sub_init( app, 0, app.selBtlBk, 3, 1, 1 );
		} else if( mode == 1 ) {
			// Mode 1 only restores the stored skill and tag onto the first character.
			app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.main_koudou_data[app.koudou_nyuuryoku_idx, 3];
			app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.main_koudou_data[app.koudou_nyuuryoku_idx, 2];
		}
	}

	//fly判定チェック
	int btl_vector_flg_chk( gameSystem.GameLib app, int idx )
	{
		int result = 0;
		// A character counts if its own vector is non-zero, or if it is in slots 3 to 5 and the
		// lower slot's character has a non-zero vector.
		if( app.btl_chr_vector[idx] != 0 || ( app.btl_chr_area[idx] >= 3 && app.btl_chr_area[idx] < 6 && app.btl_chr_vector[btl_area_chr_get( app, app.btl_chr_area[idx] - 3 )] != 0 )) {
			result = 1;
		}
		return result;
	}

	//対象キャラのステータス状態チェック
	int btl_stat_chk( gameSystem.GameLib app, int idx, int flg )
	{
		// Returns 0, 1 or 2: how many of the character and its linked partner have any of the flg
		// bits set. Only player entries look at a partner.
		int result = 0;
	
		int rid1 = idx;
		int rid2 = -1;
		if( idx < app.btl_ply_max ) {
			if( app.btl_chr_area[idx] < 3 ) {
				if( app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1 ) {
					rid2 = btl_area_chr_get( app, app.btl_chr_area[idx] + 3 );
				}
			} else if( app.btl_chr_area[idx] < 6 && app.scr_hensu[1050 + app.btl_chr_area[idx] - 3] != -1 ) {
				rid2 = btl_area_chr_get( app, app.btl_chr_area[idx] - 3 );
			}
		}

		if( ( app.btl_chr_stat[rid1] & flg ) != 0 ) {
			result++;
		}
		if( rid2 != -1 && ( app.btl_chr_stat[rid2] & flg ) != 0 ) {
			result++;
		}

		return result;
	}

	//対象キャラのフラグチェック
	int btl_flg_chk( gameSystem.GameLib app, int idx, int flg, int mode )
	{
		int result = 0;

		int rid1 = idx;
		int rid2 = -1;

		if( idx < app.btl_ply_max ) {
			if( app.btl_chr_area[idx] < 3 ) {
				if( app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1 ) {
					rid2 = btl_area_chr_get( app, app.btl_chr_area[idx] + 3 );
				}
			} else if( app.btl_chr_area[idx] < 6 && app.scr_hensu[1050 + app.btl_chr_area[idx] - 3] != -1 ) {
				rid2 = btl_area_chr_get( app, app.btl_chr_area[idx] - 3 );
			}
		}

		// Mode picks the flag array: 0 and 1 use btl_chr_flg, 2 uses flg2 and 3 uses flg3. Any
		// other mode returns 0.
		if( mode == 0 || mode == 1 ) {
			if( ( app.btl_chr_flg[rid1] & flg ) != 0 ) {
				result++;
			}
			if( rid2 != -1 && ( app.btl_chr_flg[rid2] & flg ) != 0 ) {
				result++;
			}
		} else if( mode == 2 ) {
			if( ( app.btl_chr_flg2[rid1] & flg ) != 0 ) {
				result++;
			}
			if( rid2 != -1 && ( app.btl_chr_flg2[rid2] & flg ) != 0 ) {
				result++;
			}
		} else if( mode == 3 ) {
			if( ( app.btl_chr_flg3[rid1] & flg ) != 0 ) {
				result++;
			}
			if( rid2 != -1 && ( app.btl_chr_flg3[rid2] & flg ) != 0 ) {
				result++;
			}
		}

		return result;
	}

	//エフェクトの発生位置を決める （0=前衛、1=後衛、2=前後衛） 
	int btl_target_mode( gameSystem.GameLib app, int idx, int skl_idx )
	{
		int i;
		int result = 0;
		
		// Enemies always give 2. For players, the command selBtl decides, and a command that is
		// neither item nor skill gives 0.
		if( idx < app.btl_ply_max ) {
			if( app.selBtl == 1 ) {
				//アイテムの場合
				if( ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x60080002 ) != 0 ) {
					result = 1;
				}
			} else if( app.selBtl == 2 ) {
				//技の場合
				for( i = 0; i < 2; i++ ) {
					// Fields 9 and 10 are checked against 147, 273 and 241, and a match gives 2
					// only together with field 4 equal to 2.
					if( skill_data_tbl[skl_idx][9 + i] == 147 || skill_data_tbl[skl_idx][9 + i] == 273 || skill_data_tbl[skl_idx][9 + i] == 241 ) {
						if( skill_data_tbl[skl_idx][4] == 2 ) {
							result = 2;
							break;
						}
					}
					// This test does not depend on i, so it already decides on the first pass.
					if( skill_data_tbl[skl_idx][9] == KEY_DIR_10 && skill_data_tbl[skl_idx][12] == 1 ) {
						result = 1;
						break;
					}
				}
			}
		} else {
			result = 2;
		}
		return result;
	}

	//エフェクト発生位置を求め、必要ならポジションを装着する
	//efe_mode....0=戦闘対象キャラに設定、1=バトルポジションで設定、2=エフェクト対象キャラに設定
	void sub_chr_effect_req_chk( gameSystem.GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode )
	{
		int i;
		float temp = btl_efe_size_get( app, target );

		// Only a lower-slot target with a linked character gets an effect here, and it is placed
		// on that partner. Mode 0 also requires btl_target_mode to give 0.
		if( app.btl_chr_area[target] < 3 && app.scr_hensu[1050 + app.btl_chr_area[target] + 3] != -1 ) {
			if( mode != 0 || btl_target_mode( app, target, app.skillIdxSta ) == 0 ) {
				i = btl_area_chr_get( app, app.btl_chr_area[target] + 3 );
				// efe_mode 0 takes position kind 0 and lets pos_mov_efe_chk adjust it, 1 takes
				// kind 0 as is, and any other value takes kind 2. The size always comes from the
				// original target.
				if( efe_mode == 0 ) {
					efe_pos_set( app, i, 0 );
					//位置指定可能なエフェクトであったら
					pos_mov_efe_chk( draw_efe, i + 1, app.efe_pos );
				} else if( efe_mode == 1 ) {
					efe_pos_set( app, i, 0 );
				}else{
					efe_pos_set( app, i, 2 );
				}
				effect_request( draw_efe, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, temp, tag_pos_vec_get( app, act_idx ), tag_pos_vec_get( app, i ), 0 );
			}
		}
	}

	//エフェクト発生位置を求め、ポジションを装着する
	void sub_chr_effect_req_chk2( gameSystem.GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode  )
	{
		int i;
		float temp = btl_efe_size_get( app, target );

		// Unlike sub_chr_effect_req_chk, mode 0 never requests anything, and a non-zero mode still
		// needs btl_target_mode to give 0.
		if( mode != 0 ) {
			if( app.btl_chr_area[target] < 3 && app.scr_hensu[1050 + app.btl_chr_area[target] + 3] != -1 ) {
				if( btl_target_mode( app, target, app.skillIdxSta ) == 0 ) {
					i = btl_area_chr_get( app, app.btl_chr_area[target] + 3 );
					if( efe_mode == 0 ) {
						efe_pos_set( app, i, 0 );
						//位置指定可能なエフェクトであったら
						pos_mov_efe_chk( draw_efe, i + 1, app.efe_pos );
					} else if( efe_mode == 1 ) {
						efe_pos_set( app, i, 0 );
					} else {
						efe_pos_set( app, i, 2 );
					}
					effect_request2( draw_efe, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, temp, tag_pos_vec_get( app, act_idx ), tag_pos_vec_get( app, i ) );
				}
			}
		}
	}

	//合体魔法を引数で調べる→見つかったらそれ出力、見つからなければ引数の値／魔法
	int gattai_magic_chk( gameSystem.GameLib app, int magic1, int magic2 )
	{
		int i;
		int result = magic1;

		// Only the first KEY_DIR_10 pairs are searched, in either order. For example, with every
		// entry at 36, the pair 36 and 36 gives KEY_DIR_31 + 0, while 36 and 5 gives back 36.
		for( i = 0; i < KEY_DIR_10; i++ ) {
			if( ( gattai_magic_ptn_tbl[i * 2] == magic1 && gattai_magic_ptn_tbl[i * 2 + 1] == magic2 ) || ( gattai_magic_ptn_tbl[i * 2] == magic2 && gattai_magic_ptn_tbl[i * 2 + 1] == magic1 ) ) {
				result = KEY_DIR_31 + i;
				break;
			}
		}

		return result;
	}

	int act_chr_chk( gameSystem.GameLib app, int idx )
	{
		int result = 0;

		// Returns 1 for the queue head itself and for the player in the linked slot of the queue
		// head's pair, three above or three below it.
		if(idx == app.btl_act_que_tbl[0] ) {
			result = 1;
		} else if( idx < app.btl_ply_max ){
			if(app.btl_chr_area[idx] >= 3) {
				if( app.btl_chr_area[idx] - 3 == app.btl_chr_area[app.btl_act_que_tbl[0]] ) {
					result = 1;
				}
			} else {
				if( app.btl_chr_area[idx] + 3 == app.btl_chr_area[app.btl_act_que_tbl[0]] ) {
					result = 1;
				}
			}
		}
		return result;
	}
}
