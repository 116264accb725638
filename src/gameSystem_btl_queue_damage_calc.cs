/*==============================================================================*/
/*                                                                              */
/*==============    ゲームシステム                        ======================*/
/*                                                                              */
/*==============================================================================*/

using UnityEngine;

public partial class gameSystem
{


	//--------------------------------------------------------------
	//行動順ソート
	//--------------------------------------------------------------
	void btl_que_chr_pos_set(GameLib app,int idx,int set_idx)
	{
		// Moves character idx to slot set_idx of btl_act_que_tbl and pushes the entries from that
		// slot onward one place back; n holds the queue position lookup first and is then reused
		// as the slide index.
		int n;

		//死亡キャラ？
		if(app.btl_chr_hp[idx]<=0){
			// A character with HP zero or below keeps its place in the queue.
			return;
		}

		//既に行動命令を受けているキャラ？
		n=que_tbl_pos_get(app,idx);
		// A position at or above KEY_DIR_SC_UP from que_tbl_pos_get leaves the queue untouched.
		if(n>=KEY_DIR_SC_UP) return;

		//キューからこのキャラを削除
		btl_que_chr_del(app,idx);

		//後半から行動順ポジションまでスライド -1（スリープ状態を除く
		n=(app.btl_chr_max-app.btl_chr_death-1);
		// The slide starts at the last slot held by living characters (btl_chr_max minus
		// btl_chr_death, minus one) and walks toward the front. With 6 characters, 1 dead and
		// set_idx 1, slots 4, 3 and 2 take the values of slots 3, 2 and 1, and slot 1 receives
		// idx.
		for(;n>=0;n--){
			// When set_idx is at or past the starting slot, idx is written there at once and
			// nothing shifts.
			if(n<=set_idx) {
				app.btl_act_que_tbl[n]=(short)idx;
				break;
			}

			// The n>0 guard keeps slot 0 from reading index -1.
			if(n>0) app.btl_act_que_tbl[n]=app.btl_act_que_tbl[n - 1];
		}

		//時間カウンタクリア
		if(app.btl_tut_flg!=0){
			// The time counters for the first KEY_DIR_SC_UP slots are zeroed only while
			// btl_tut_flg is nonzero.
			for(n=0;n<KEY_DIR_SC_UP;n++){
				app.btl_act_que_time_cnt[n]=0;
			}
		}
	}

	//--------------------------------------------------------------
	//二回攻撃のときのカウンタ位置指定の初期化
	//--------------------------------------------------------------
	void btl_que_chr_pos_ini_init(
		GameLib app
	)
	{
		// -1 marks every entry as having no counter position yet.
		for(int i = 0; i < KEY_DIR_SC_UP; i++){
			app.btl_que_chr_pos_ini[i]=-1;
		}
	}

	//--------------------------------------------------------------
	//状態をクリアする
	//--------------------------------------------------------------
	void btl_chr_clear(GameLib app,int idx)
	{
		int i;

		// btl_chr_flg is cleared completely, while flg2 and flg3 below keep the bits inside their
		// masks. The flg2 mask needs unchecked because the hex value is larger than int.MaxValue.
		app.btl_chr_flg[idx]=0;

		// 一部のビットだけ残す．
		app.btl_chr_flg2[idx] &= unchecked((int)0x8D400400);

		// Only bit 16 of btl_chr_flg3 survives.
		app.btl_chr_flg3[idx]&=(1<<16);	//フラグ1ビット残し

		app.btl_chr_stat[idx]=0;

		// 攻撃力，防御力，魔力，魔防力，素早さの付加分．
		app.btl_chr_add_str[idx]=0;
		app.btl_chr_add_def[idx]=0;
		app.btl_chr_add_agl[idx]=0;
		app.btl_chr_add_mnd[idx]=0;
		app.btl_chr_add_mdef[idx]=0;
		app.btl_chr_add_str2[idx]=0;
		app.btl_chr_add_def2[idx]=0;
		app.btl_chr_add_agl2[idx]=0;
		app.btl_chr_add_mnd2[idx]=0;
		app.btl_chr_add_mdef2[idx]=0;
		// The second set of bonus fields is cleared together with the first, so no temporary boost
		// outlives this reset.
		app.btl_chr_atk2[idx]=0;
		app.btl_chr_mnd2[idx]=0;
		app.btl_chr_mdef2[idx]=0;

		// Both opacity fields are reset to full: 100 on the integer scale and 1.0f on the float
		// scale.
		app.btl_chr_alpha[idx]=100;
		app.btl_chr_alpha_now[idx]=1.0f;

		//攻撃力，防御力，魔力，魔防力，速度．
		app.btl_chr_str[idx]=app.btl_chr_str_keep[idx];
		// Current stats are copied back from the *_keep arrays, which drops any change made to
		// them during battle.
		app.btl_chr_def[idx]=app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx]=app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx]=app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx]=app.btl_chr_agl_keep[idx];

		app.kp_add_fuyuu_ofs_y[idx]=0.0f;

		app.kp_add_mini_ofs_x[idx]=0.0f;

		app.btl_up_damage[idx]=0;

		//状態カウンタをクリア
		for(i=0;i<KEY_DIR_24;i++){
			// Status counters 0 through KEY_DIR_24-1 are each reset through stat_counter_set
			// rather than by direct writes.
			stat_counter_set(app,idx,i,0,0);
		}
	}
	//--------------------------------------------------------------
	//状態でダメージを計算を変えるために、その時の状態を保存
	//--------------------------------------------------------------
	void jskill_chk(GameLib app,int idx,int mode=0)
	{
		// Applies per-battle traits. For players these are equipment effects for a random hit
		// count, charm, and a script-driven hit count. For monsters they are monster_dat_tbl
		// traits and element bits. Random results are stored per character and per seed2 slot, so
		// a retry can replay them.
		int i;
		int seed=0;
		int seed2=0;
		int id;

		// seed2 selects the column of btl_keep_d_count and kp_btl_chr_flg3. It is 0 unless
		// mayose_btl_flg is set.
		if(app.mayose_btl_flg) seed2=app.mayose_btl_chk;

		// jskl_set_flg stays raised for the whole body and is lowered at the end, so every helper
		// called here sees it set.
		app.jskl_set_flg=true;

		if(idx<app.btl_ply_max){	//プレイヤー
			id=app.scr_hensu[1050+app.btl_chr_area[idx]];

			if(soubi_kouka_chk_sub(app,idx,84,1)!=0){	//発散率
				//連射回数
				seed=3+(srnd(app)%3);
				// With mode 0 the fresh roll is used and nothing is stored. With a nonzero mode, a
				// first attempt stores the roll. A first attempt means btl_retry_flg is 0 and
				// either mayose_btl_retry_flg is off or mayose_btl_chk_keep is below
				// mayose_btl_chk. Every other case replays the stored count.
				if(mode!=0){
					if(app.btl_retry_flg==0){
						if((!app.mayose_btl_retry_flg)
						|| (app.mayose_btl_chk_keep<app.mayose_btl_chk)){
							app.btl_keep_d_count[idx,seed2]=(sbyte)seed;
						}
						else seed=app.btl_keep_d_count[idx,seed2];
					}
					else seed=app.btl_keep_d_count[idx,seed2];
				}
				dcount_dat_set(app,idx,seed,0,1);
			}
			if(soubi_kouka_chk_sub(app,idx,195,1)!=0){	//魅了率
				btl_mini_dat_set(app,idx,1);	//全員魅了
			}
			if(app.scr_flg[142]!=0){	//極悪攻撃
				// The two script values combine as scr_hensu[KEY_DIR_4]*3 plus
				// scr_hensu[KEY_DIR_5]. A total of 7 sets 7 hits, a total of 8 sets 5 hits, and
				// any other total adds nothing.
				if((app.scr_hensu[KEY_DIR_4]*3)+app.scr_hensu[KEY_DIR_5]==7){
					dcount_dat_set(app,idx,7,0,1);
				}
				else if((app.scr_hensu[KEY_DIR_4]*3)+app.scr_hensu[KEY_DIR_5]==8){
					dcount_dat_set(app,idx,5,0,1);
				}
			}
		}
		else{	//モンスター
			// Monsters occupy indices from btl_ply_max upward, so their monster_dat_tbl row is idx
			// minus btl_ply_max.
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&KEY_DIR_2)!=0){	//アイシクルファング
				app.btl_chr_flg2[idx]|=262144;
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&KEY_DIR_18)!=0){	//ブルータルバイト
				app.btl_chr_flg[idx]|=8192;		//バリア
				stat_counter_set(app,idx,7,99,99);	// 戦闘終了まで
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&USER_KEY_BUTTON_MAX)!=0){	//ブルータルキック
				app.btl_chr_flg[idx]|=536870912;		//キック
				stat_counter_set(app,idx,7,99,99);	// 戦闘終了まで
			}

			// int.MinValue has only bit 31 set, so this tests the sign bit of btl_chr_flg2. The
			// count here is 2 or 3 and follows the same store-or-replay rule as the player count.
			if((app.btl_chr_flg2[idx]&int.MinValue)!=0){	//決まった威力の分を降らす
				seed=2+(srnd(app)%2);
				if(mode!=0){
					if(app.btl_retry_flg==0){
						if((!app.mayose_btl_retry_flg)
						|| (app.mayose_btl_chk_keep<app.mayose_btl_chk)){
							app.btl_keep_d_count[idx,seed2]=(sbyte)seed;
						}
						else seed=app.btl_keep_d_count[idx,seed2];
					}
					else seed=app.btl_keep_d_count[idx,seed2];
				}
				dcount_dat_set(app,idx,seed,0,1);
			}
			// The element roll ignores mode. It either rolls fresh and saves the result or
			// restores the saved btl_chr_flg3 word.
			if((app.btl_chr_flg2[idx]&4194304)!=0){	// 属性攻撃
				if(app.btl_retry_flg==0){
					if((!app.mayose_btl_retry_flg) || (app.mayose_btl_chk_keep<app.mayose_btl_chk)){
						int[] ri;
						ri=new int[2];
						// Two independent rolls of 0..4 each set one of five flg3 bits. If both
						// rolls match, only one bit is added; for example, rolls 2 and 2 set only
						// 524288.
						ri[0]=srnd(app)%5;
						ri[1]=srnd(app)%5;
						
						for(i=0;i<2;i++){
							if (ri[i] == 0) {
								app.btl_chr_flg3[idx]|=8192;
							}
							else if (ri[i] == 1) {
								app.btl_chr_flg3[idx]|=4096;
							}
							else if (ri[i] == 2) {
								app.btl_chr_flg3[idx]|=524288;
							}
							else if (ri[i] == 3) {
								app.btl_chr_flg3[idx]|=33554432;
							}
							else if (ri[i] == 4) {
								app.btl_chr_flg3[idx]|=536870912;
							}
						}

						// The whole flg3 word is saved, including any bits set before this roll.
						app.kp_btl_chr_flg3[idx,seed2]=app.btl_chr_flg3[idx];
					}
					else app.btl_chr_flg3[idx]=app.kp_btl_chr_flg3[idx,seed2];
				}
				else app.btl_chr_flg3[idx]=app.kp_btl_chr_flg3[idx,seed2];
			}

			// The table's element bits are ORed in after the rolled or restored word, so they add
			// to it rather than replace it.
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&32768)!=0){	//氷属性
				app.btl_chr_flg3[idx]|=4096;
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&65536)!=0){	//雷属性
				app.btl_chr_flg3[idx]|=8192;
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&131072)!=0){	//火属性
				app.btl_chr_flg3[idx]|=524288;
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&262144)!=0){	//風属性
				app.btl_chr_flg3[idx]|=33554432;
			}
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&524288)!=0){	//土属性
				app.btl_chr_flg3[idx]|=536870912;
			}
		}

		app.jskl_set_flg=false;
	}
	//--------------------------------------------------------------
	//ダメージ計算
	//--------------------------------------------------------------
	long btl_damage_get(GameLib app,int use_idx,int target_idx,int mode)
	{
		// Returns the damage use_idx deals to target_idx. Mode 0 uses attack squared over defense,
		// and any other mode uses mind squared over magic defense. The skill row at skillIdxSta
		// can change the mode or replace the formula with a direct value. Every working stat
		// includes its *2 bonus field.
		int def=app.btl_chr_def[target_idx]+app.btl_chr_def2[target_idx];
		int mnd=app.btl_chr_mnd[use_idx]+app.btl_chr_mnd2[use_idx];
		int mdef=app.btl_chr_mdef[target_idx]+app.btl_chr_mdef2[target_idx];
		int atk,id,add;
		int hp;
		long damage=0;

		atk=app.btl_chr_str[use_idx]+app.btl_chr_atk2[use_idx];

		//守っている！
		if((app.btl_chr_area[target_idx]<3)
			&& (app.scr_hensu[1050+app.btl_chr_area[target_idx]+3]!=-1)
		){
			// If the target's area is below 3 and its area+3 slot is not -1, the guard in that
			// slot is averaged into defense and magic defense. For example, def 40 and a guard def
			// of 60 give 50.
			id=btl_area_chr_get(app,app.btl_chr_area[target_idx]+3);
			def=(def+app.btl_chr_def[id]+app.btl_chr_def2[id])/2;
			mdef=(mdef+app.btl_chr_mdef[id]+app.btl_chr_mdef2[id])/2;
		}
		//ガードのカウンター
		if((app.btl_chr_area[use_idx]<3)
		&& (app.skillIdxSta>=KEY_DIR_31) && (app.skillIdxSta<69)
		&& (app.scr_hensu[1050+app.btl_chr_area[use_idx]+3]!=-1)
		){
			// For skill indices from KEY_DIR_31 to 68, an attacker with a guard averages its mind
			// and attack with the guard's.
			id=btl_area_chr_get(app,app.btl_chr_area[use_idx]+3);
			//守っているキャラと平均する
			mnd=(mnd+app.btl_chr_mnd[id]+app.btl_chr_mnd2[id])/2;
			atk=(atk+app.btl_chr_str[id]+app.btl_chr_atk2[id])/2;
		}

		if((app.btl_com_dat==9)
		|| (app.btl_com_dat==2)){
			// For commands 9 and 2 with a skill index of 101 or above, the caller's mode is
			// overwritten. It becomes 1 when either skill-row test matches or the command is 2,
			// and 0 otherwise.
			if(app.skillIdxSta>=101){
				mode=0;
				if((skill_data_tbl[app.skillIdxSta][10]==118)
				|| (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN]==-9)
				|| (app.btl_com_dat==2)){
					mode=1;
				}
			}
		}

		if(mode==0){	//ガンマの計算
			//防御力無限
			if(app.btl_chr_def[target_idx]<=-1){
				if(app.btl_com_dat==1){
					// For command 1, a nonzero value from this equipment check is returned
					// directly as the damage.
					damage=soubi_kouka_chk(app,use_idx,KEY_DIR_SHARP);
					if(damage!=0) return damage;
				}
				// Skill type 79 returns the fixed value in column 8.
				if(skill_data_tbl[app.skillIdxSta][9]==79) {
					damage=skill_data_tbl[app.skillIdxSta][8];
					return damage;
				}

				// With no critical source (the other_flg bit, the link or normal critical flags,
				// atk_critical_flg, or effect 112), the result is 0 with a 70% chance, which also
				// clears attack_hit_flg, and 1 otherwise. Effect 0x43 on command 1 forces the
				// result to 1.
				if(((app.other_flg&SYS_KEY_BUTTON_ON)==0) && (app.renkei_atk_clr_flg[use_idx]==false)
				&& (app.nor_atk_cri_flg[target_idx]==false) && (app.atk_critical_flg==false)
				&& (soubi_kouka_chk(app,use_idx,112)==0)){
					add=1;
					if((srnd(app)%100)<70){
						app.attack_hit_flg=false;
						add=0;
					}
					if((app.btl_com_dat==1)
					&& (soubi_kouka_chk(app,use_idx,0x43)!=0)){	//外道さん
						add=1;
					}
					return add;
				}
				else{
					// When a critical source is present, defense becomes 100 and the normal
					// formula continues.
					def=100;
				}
			}
		}
		else{	//ベータの計算
			// In this branch only a defense of exactly -1 triggers the 0-or-1 roll. The other_flg,
			// link and normal critical flags are not consulted.
			if((app.btl_chr_def[target_idx]==-1)
			&& (soubi_kouka_chk(app,use_idx,112)==0)
			&& (app.atk_critical_flg==false)){
				add=1;
				if((srnd(app)%100)<70){
					app.attack_hit_flg=false;
					add=0;
				}
				return add;
			}
		}

		if(skill_data_tbl[app.skillIdxSta][9]==KEY_DIR_24){	//ホンダラの直接計算
			// This path applies only while the escape flag is set or the target is a player.
			// Otherwise the checks below continue.
			if((app.btl_esc_flg) || (target_idx<app.btl_ply_max)){
				damage=skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP];
				//会心の一撃特効
				if((use_idx<app.btl_ply_max) && (app.scr_hensu[1050+app.btl_chr_area[use_idx]]>=6)) {
					damage=skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_DN];
				}
				hp=app.btl_chr_hp_write[target_idx];
				// The skill value is a percentage of the target's hp_write. For example, hp 300
				// and a value of 20 give 60.
				damage=(long)(hp*damage)/100;
				damage=damage_counter_stop(app,damage,0);

				if(((app.btl_chr_flg[target_idx]&1)!=0) &&
					(target_idx<app.btl_ply_max)
				){
					// A player target with btl_chr_flg bit 0 set takes half when btl_flg_chk
					// returns 1 and a quarter otherwise. The same rule is repeated in the direct
					// paths and at the end.
					if(btl_flg_chk(app,target_idx,1,0)==1) {
						damage/=2;
					}
					else{
						damage/=4;
					}
				}
				return damage;
			}
		}
		if(skill_data_tbl[app.skillIdxSta][9]==291){	//ランダム回数決定の直接計算
			damage=skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP];
			// The per-hit value is multiplied by all_hit_count; 15 per hit over 4 hits gives 60.
			damage=(long)(app.all_hit_count*damage);
			damage=damage_counter_stop(app,damage,0);

			if(((app.btl_chr_flg[target_idx]&1)!=0) &&
				(target_idx<app.btl_ply_max)
			){
				if(btl_flg_chk(app,target_idx,1,0)==1) {
					damage/=2;
				}
				else{
					damage/=4;
				}
			}
			return damage;
		}
		if(skill_data_tbl[app.skillIdxSta][9]==KEY_DIR_ANA_ALL2){	// まったく効かない
			damage=app.btl_chr_hp_write[use_idx];		//使用者の残りＨＰでやっつけられる
			return damage;
		}
		if(skill_data_tbl[app.skillIdxSta][9]==KEY_DIR_30){	//プレイヤー専用（直接計算）
			// Both fixed values set dam_limit_flg first. 99999/10 is integer division and gives
			// 9999.
			app.dam_limit_flg=true;
			if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP]==0){
				return (99999/10);
			}
			return 99999;
		}
		if(skill_data_tbl[app.skillIdxSta][9]==70){	//にげるスキルの時の必殺技
			// The attack succeeds when the skill's percentage exceeds a roll of 0..99, so a value
			// of 100 always succeeds. The critical message appears only for values below 100.
			if( (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP])>(srnd(app)%100) ){
				if( app.btl_esc_flg || (target_idx<app.btl_ply_max) ){
					app.dam_limit_flg=true;
					app.hinshi_hit_flg=(true);
					// This damage leaves the target with exactly 1 HP.
					damage=app.btl_chr_hp_write[target_idx]-1;
					if(japan){
						if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP]!=100){
							btl_msg_log_set(app,"急所に当たった！！",string.Empty,60);
						}
					}
					else{
						if(skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP]!=100){
							btl_msg_log_set(app,"Critical!",string.Empty,60);
						}
					}
					if(app.scr_hensu[KEY_DIR_6]<95 &&
						target_idx<app.btl_ply_max){
						// Subtracting half, rounded down, keeps the larger half: 99 becomes 50.
						damage-=damage/2;
					}
					return damage;
				}
			}
		}

		// Every hit that reaches the stat formula sets dam_limit_flg.
		app.dam_limit_flg=true;

		if(mode!=0 ){
			// For example, mnd 30 against mdef 20 gives 900/20 = 45 before add_para_hosei_dam_get.
			damage=(mnd*mnd)/mdef;
			damage=add_para_hosei_dam_get(app,use_idx,target_idx,(long)damage,mode);
		}
		else{
			// For example, atk 50 against def 25 gives 2500/25 = 100.
			damage=(atk*atk)/def;
			damage=add_para_hosei_dam_get(app,use_idx,target_idx,(long)damage,mode);
			//武器使用状態補正
			if(use_idx<app.btl_ply_max){
				id =app.scr_hensu[1050+app.btl_chr_area[use_idx]];		// ポインタ
				// This applies when the weapon slot is negative or item_dat_tbl column 1 is not 3.
				// Position 1 then loses a quarter and position 2 a third, so 120 becomes 90 or 80.
				if((app.scr_hensu[514+id]<0) || (item_dat_tbl[app.scr_hensu[514+id]][1]!=3)){	// 両手持ち
					if(app.btl_chr_pos[use_idx]==1){	//後ろ
						damage-=(damage/4);	//ヽ(・∀・)ﾉ
					}
					else if(app.btl_chr_pos[use_idx]==2){	//真ん中
						damage-=(damage/3);
					}
				}
				//前衛補正
				if(target_idx<app.btl_ply_max){
					// A player hitting a player target keeps only a quarter.
					damage/=4;
				}
			}
			else{
				// For monster attackers, the target's position decides the cut instead.
				if(app.btl_chr_pos[target_idx]==2){	//プレイヤーが真ん中
					damage-=(damage/3);
				}
				else if(app.btl_chr_pos[target_idx]==1){	//プレイヤーが前
					damage-=(damage/4);	//ヽ(・∀・)ﾉ
				}
			}
		}

		if((app.btl_com_dat==9)
		|| (app.btl_com_dat==2)
		|| (mode!=0)){
			// Element correction runs for commands 9 and 2 and for any hit in the magic mode. mszk
			// starts as skill column 2.
			int mszk=skill_data_tbl[app.skillIdxSta][2];
			//スキルの属性ビット
			if(skill_data_tbl[app.skillIdxSta][9]==271){
				if(app.scr_hensu[1050+app.btl_chr_area[use_idx]]<3){	//プレイヤー
					// For skill type 271 the element comes from otomon_para_get. A result n
					// becomes the bit 1<<n, and -1 becomes 0, which zoku_hosei_chk treats as no
					// element.
					mszk=otomon_para_get(app,app.scr_hensu[248+(app.scr_hensu[1050+app.btl_chr_area[use_idx]+3]-6)],0,app.scr_hensu[1050+app.btl_chr_area[use_idx]]);
					if(mszk!=-1) mszk=1<<mszk;
					else mszk=0;
				}
				else{	//モンスター
					mszk=otomon_para_get(app,app.scr_hensu[248+(app.scr_hensu[1050+app.btl_chr_area[use_idx]]-6)],0,app.scr_hensu[1050+app.btl_chr_area[use_idx]-3]);
					if(mszk!=-1) mszk=1<<mszk;
					else mszk=0;
				}
			}
			else if((use_idx>=app.btl_ply_max) && ((btl_com_dat_get(app,app.skillIdxSta))==9)
			&& (app.btl_mst_zoku[use_idx-app.btl_ply_max]!=0)){
				// A monster element z becomes the bit 1<<(z-1).
				mszk=1<<(app.btl_mst_zoku[use_idx-app.btl_ply_max]-1);
			}
			damage=zoku_hosei_chk(app,use_idx,target_idx,damage,mszk);
		}

		// Both branches then add a spread of ±damage/10. For 100, srnd%21 minus 10 gives -10..+10;
		// for damage below 10 the spread is 0.
		if(((app.other_flg&SYS_KEY_BUTTON_ON)!=0) || (app.renkei_atk_clr_flg[use_idx] )
		|| (app.nor_atk_cri_flg[target_idx]) || (app.atk_critical_flg)){	// 会心の一撃
			// With effect 180, the critical bonus is that percentage only while HP is under a
			// fifth of max, so 200 with 30 becomes 260. If HP is not that low there is no bonus at
			// all. Without the effect, damage grows by half.
			id=soubi_kouka_chk(app,use_idx,180);
			if(id!=0){		// 狂化
				if(btl_chr_hp_get(app,use_idx) < (btl_chr_hpmax_get(app,use_idx)/5)){	// 一定以下
					damage=(long)(damage+(damage*id)/100);		// パーセント上昇
				}
			}
			else{
				damage+=(damage/2);
			}
			//ばらつき±
			damage+=((srnd(app)%((damage/10*2)+1))-(damage/10));
			//ラッシュ中は飛ばさない
			if((skill_data_tbl[app.skillIdxSta][4]!=KEY_DIR_SC_DN) && (skill_data_tbl[app.skillIdxSta][4]!=KEY_DIR_1)
			&& (skill_data_tbl[app.skillIdxSta][4]!=11)
			&& (skill_data_tbl[app.skillIdxSta][4]!=8) && (skill_data_tbl[app.skillIdxSta][4]!=6) 
			&& (skill_data_tbl[app.skillIdxSta][3]!=2) && (skill_data_tbl[app.skillIdxSta][3]!=1)){
				//ダメージの表示と死亡位置に飛ばす
				dam_draw_req(app,target_idx,0,3,8,0);
			}
		}
		else{
			//ばらつき±
			damage+=((srnd(app)%((damage/10*2)+1))-(damage/10));
		}
		//守る
		if(((app.btl_chr_flg[target_idx]&1)!=0) && (target_idx<app.btl_ply_max)
		){
				// The shifts halve or quarter nonnegative damage, like the divisions in the direct
				// paths.
				if(btl_flg_chk(app,target_idx,1,0)==1) {
					damage>>=1;
				}
				else{
					damage>>=2;
				}
		}

		// damage_counter_stop is applied to the final value after every adjustment.
		damage=damage_counter_stop(app,damage,0);

		return (damage);
	}
	//--------------------------------------------------------------
	//相性補整チェック
	//引数：use_idx:攻撃側の指定 target_idx:受ける側の指定
	//	:damage:攻撃値 zoku:攻撃側の属性 zokuは0のときはなし
	//--------------------------------------------------------------
	long zoku_hosei_chk(GameLib app,int use_idx,int target_idx,long damage,int zoku)
	{
		// Damage changes only when the attack has an element, the target is a monster, and that
		// monster's element is nonzero.
		int a,max=0;
		// Each row holds a strong pair (attack element, target element) and a weak pair (target
		// element, attack element). The third row is never read because max is 2.
		int[,] aiso=new int[,] {
					{1, 3, 1, 4},
					{2, 1, 2, 1},
					{4, 1, 3, 2}
		};	//相性補整表

		// 敵に対する攻撃の場合
		if(zoku!=0 && target_idx>=app.btl_ply_max && (app.btl_mst_zoku[target_idx-app.btl_ply_max]!=0)
		){
			//相性補整でダメージ計算に反映する
			max=2;
			// zoku 1 against target element 3 matches row 0's strong pair, so 100 becomes 125.
			// Target element 2 against zoku 1 matches row 1's weak pair, so 100 becomes 75.
			for(a=0;a<max;a++){
				if((zoku==aiso[a,0])
				&& ((app.btl_mst_zoku[target_idx-app.btl_ply_max])==aiso[a,1])
				){
					// The quarter rounds down, so damage below 4 is unchanged.
					damage+=damage/4;
				}
				if((app.btl_mst_zoku[target_idx-app.btl_ply_max])==aiso[a,2]
				&& (zoku==aiso[a,3])
				){
					damage-=damage/4;
				}
			}
		}
		return (damage);
	}
	//--------------------------------------------------------------
	//連携攻撃設定する
	//--------------------------------------------------------------
	int renkei_set(GameLib app,int tag)
	{
		// Lets other players join an attack on tag and returns how many joined.
		int idx;
		int cnt=0;
		int vx_cnt=1;
		int evx;
		short oflg;
		sbyte wait;

		// evx is passed to the effect and animation calls. It starts at 6 and grows by
		// KEY_DIR_SC_UP per participant.
		evx=6;

		// other_flg and atk_btl_wait are saved here and restored at the end, so the participants'
		// hit checks do not leave their flags behind. The wait stays at 10 in between.
		oflg=app.other_flg;
		wait=app.atk_btl_wait;
		app.atk_btl_wait=10;

		for(idx=0;idx<app.btl_ply_max;idx++){
			if((act_chr_chk(app,idx)==0) && (btl_chr_hp_get(app,idx) > 0) &&
				(btl_stat_chk(app,idx,9216)==0) && //ベティル除外
				(soubi_kouka_chk(app,idx,79)!=0) && //連携可能
				(btl_flg_chk(app,idx,1107296256,2)==0) && //反射・連携攻撃でない
				( ((app.btl_chr_flg2[idx])&524288)==0 ) &&
				(tag!=idx) &&
				(btl_vector_flg_chk(app,idx)==0) &&	// 融合中はダメ
				((app.btl_chr_flg[idx]&17432580)==0)){		//ボム技できるようになったので追加

				//連携発生判定
				if(((srnd(app)%100) < KEY_DIR_ANA_ALL) || (soubi_kouka_chk(app,idx,108)!=0)){
					// The link bit is part of the eligibility test above, so a character that
					// carries it is skipped by later calls.
					app.btl_chr_flg2[idx] |= 524288;
					app.other_flg &= ~SYS_KEY_BUTTON_ON;
					// Mode 2 keeps atk_hit_chk from calling renkei_set again, since it does so
					// only with mode 0.
					atk_hit_chk(app,idx,tag,2);
					app.renkei_atk_hit_flg[idx]=app.attack_hit_flg;

					app.renkei_atk_clr_flg[idx]=false;
					// The other_flg bit left by the hit check becomes this participant's
					// renkei_atk_clr_flg.
					if((app.other_flg&SYS_KEY_BUTTON_ON)!=0){
						app.renkei_atk_clr_flg[idx]=true;
					}
					app.renkei_atk_chr_idx[idx]=(sbyte)tag;
					if(((app.attack_hit_flg) && (!app.btl_auto_flg_chg_chk_flg)) &&
						(app.sys_save[KEY_DIR_8]>=1) && !app.btl_auto_flg
					){
						Vector3 ofs=Vector3.zero;
						//重ならないように表示位置をずらす
						if((app.scr_hensu[1050+app.btl_chr_area[idx]]!=1) && (app.scr_hensu[1050+app.btl_chr_area[idx]]!=3)){
							// Offsets apply to areas other than 1 and 3. vx_cnt starts at 1, so
							// the first shifted participant gets z+20, x+0.5, y 0, and the second
							// gets z+30, x+0.25, y-0.2.
							ofs.z+=10.0f*(vx_cnt+1);
							ofs.x+=((vx_cnt%2)*0.5f+(vx_cnt/2)*0.25f);
							ofs.y+=(vx_cnt/2)*-0.2f;
							vx_cnt++;
						}
						app.battle_efe_idx=(short)btl_nor_atk_efe_set(app,idx,tag+1,evx,ofs);
					}
					btl_animation_req2(app,app.scr_hensu[1050+app.btl_chr_area[idx]],5,0.0f,0,evx);
					cnt++;
					evx+=KEY_DIR_SC_UP;
				}
			}
		}
		// attack_hit_flg is forced true whatever the participants rolled.
		app.other_flg=oflg;
		app.attack_hit_flg=true;

		//連携攻撃が実行されたら行動したキャラの状態を連携にする
		if(cnt!=0){
			// The acting character is read from the head of the queue. It loses btl_chr_flg value
			// 2 and gains the link bit. Its critical mark comes from the restored other_flg.
			app.btl_chr_flg[app.btl_act_que_tbl[0]]&=~2;
			app.btl_chr_flg2[app.btl_act_que_tbl[0]]|=524288;
			app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]]=false;
			if((app.other_flg&SYS_KEY_BUTTON_ON)!=0){
				app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]]=true;
			}
			//連携時座標設定する
			if(!app.btl_auto_flg_chg_chk_flg && (app.sys_save[KEY_DIR_8]>=1)
				&& !app.btl_auto_flg){
				app.battle_efe_idx=(short)btl_nor_atk_efe_set(app,app.btl_act_que_tbl[0],tag+1,0,Vector3.zero);
			}
			app.other_flg&=~SYS_KEY_BUTTON_ON;
		}

		app.atk_btl_wait=wait;

		return (cnt);
	}
	//--------------------------------------------------------------
	//スキル攻撃の会心の一撃チェック
	//--------------------------------------------------------------
	void skl_critical_chk(GameLib app,int idx,int tag)
	{
		// rnd is a percentage. Only targets in the monster range are rolled, so otherwise
		// atk_critical_flg stays false.
		int rnd=3;	//基本ダイス

		app.atk_critical_flg=false;
		if(tag>=app.btl_ply_max){
			//プレイヤー
			if((idx<app.btl_ply_max)
			&& ((app.scr_hensu[1050+app.btl_chr_area[idx]])<6)
			){
				//武器による会心の一撃ダイス値変動
				int wep=get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[idx]]],KEY_DIR_SC_DN);	//会心補正がついているか
				// A weapon value of -1 means no bonus.
				if(wep!=-1) rnd+=wep;

				//会心玉
				if((app.scr_hensu[KEY_DIR_6]>=95)
				//守るキャラはクリティカルしない対策
				&& (app.btl_chr_area[idx]<3)){
					// This bonus applies only outside skill indices 113..154, when
					// main_koudou_data[1,1] is 2 and the referenced skill's column 3 is neither 11
					// nor 10.
					if((app.skillIdxSta<113) || (app.skillIdxSta>=155)){
						if((app.main_koudou_data[1,1]==2)
						&& (skill_data_tbl[(int)(app.main_koudou_data[1,3])][3]!=11)
						&& (skill_data_tbl[(int)(app.main_koudou_data[1,3])][3]!=10)){
							rnd+=KEY_DIR_1;
						}
					}
				}
				// Setting rnd to 0 clears the chance so far, but the energy and hidden-target
				// bonuses below are still added.
				if(app.scr_hensu[317]==150) rnd=0;	//会心確率0
			}

			//4の時
			if(btl_tag_energy_chk(app,idx,0)==5){
				rnd+=KEY_DIR_6;
			} 
			else if ((app.btl_com_dat == 9) && 
				(btl_tag_energy_chk(app,idx,0)==KEY_DIR_SC_DN)){
				rnd+=KEY_DIR_16;
			}

			//隠れているとき 防御力無限とき
			if(((app.btl_chr_flg2[tag]&134217728)!=0) || (app.btl_chr_def[tag]<=-1)){
				if(skill_data_tbl[app.skillIdxSta][9]==SYS_KEY_BUTTON_ON){	//隠れている相手と防御力無限を打ち抜く
					rnd+=skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP];
				}
			}

			//ダイス判定
			if((srnd(app)%100)<rnd){
				// The roll of 0..99 must fall below rnd, so a base of 3 gives 3 chances in 100.
				app.atk_critical_flg=true;		//会心フラグ
				vib_time_set(app,6);
			}
		}
	}
	//--------------------------------------------------------------
	//命中率チェック
	//--------------------------------------------------------------
	void atk_hit_chk(GameLib app,int idx,int target,int mode)
	{
		// rnd is the critical chance and er_rnd the miss chance, both in percent.
		int rnd=3+app.cr_rnd_ofs;
		int er_rnd=2;
		int wep;

		if((app.btl_chr_flg2[idx]&536870912)!=0){		//こんふらぐ
			// Bit 29 of btl_chr_flg2 raises the critical chance to 100.
			rnd=100;
		}
		if((idx< app.btl_ply_max) && (app.scr_hensu[1050+app.btl_chr_area[idx]]<6)){
			wep=get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[idx]]],KEY_DIR_SC_DN);	//回避補正がついているか
			if(wep!=-1) rnd+=wep;
		}

		//回避率減少
		if((app.btl_chr_flg2[target]&(1<<27))!=0){		//隠れる
			//回避
			rnd+=soubi_kouka_chk(app,idx,86);
		}

		//鉄壁時,盗賊時のミス率
		if(((app.btl_chr_flg3[target]&(int)(1<<28))!=0) || (btl_tag_energy_chk(app,target,0)==6)){
			er_rnd=100;
		}

		//外道さん
		if(soubi_kouka_chk(app,idx,67)!=0){
			// This check comes later, so effect 67 overrides the guaranteed miss above. The amulet
			// value is still added after it.
			er_rnd=0;
		}

		er_rnd+=soubi_kouka_chk_sub(app,target,144,1);		//緑葉のお守り

		// The flags are reset before the tutorial return, so in the tutorial every hit lands and
		// none is critical.
		app.other_flg&=~SYS_KEY_BUTTON_ON;
		app.nor_atk_hit_flg[target]=false;
		app.nor_atk_cri_flg[target]=false;
		app.attack_hit_flg=(true);
		if(app.btl_tut_flg!=0) return;

		// The critical roll is drawn only when the miss roll fails, so a miss never carries a
		// critical.
		if(((srnd(app)%100) < er_rnd)){
			app.attack_hit_flg=false;
		}
		else if((srnd(app)%100) < rnd){
			app.other_flg|=SYS_KEY_BUTTON_ON;
		}
		// Statuses in mask 9472 force a hit after the rolls. The critical bit keeps whatever the
		// rolls left, which is off if the miss roll hit.
		if(btl_stat_chk(app,target,9472)!=0) app.attack_hit_flg=true;	//避けない状態異常

		//相手が連携をしかけるチェック
		if(  (idx < app.btl_ply_max) && ((app.other_flg&8)==0) && (mode==0)
			&& (app.attack_hit_flg)
			&& (target >= app.btl_ply_max) && (renkei_set(app,target)!=0)
		){
			// The link check needs a player hitting a monster with mode 0 and other_flg bit 8
			// clear. renkei_set runs inside the condition, and its count decides whether the
			// message is set.
			item_kouka_msg_set(app,260,0);
		}
	}
	//--------------------------------------------------------------
	//対象キャラを設定しなおす
	//--------------------------------------------------------------
	short target_reset(GameLib app,int idx,int mode)
	{
		// idx is returned unchanged if it is alive and lacks btl_chr_flg bit 24. Otherwise a
		// replacement is picked on the same side. six and mox bound the monster area scan to 6
		// through 14.
		int i,str,end,rnd=0,sth,cnt,six=6,mox=six+9;

		//死んでいる？
		if((app.btl_chr_hp[idx]<=0) || (app.btl_chr_flg[idx]&(1<<24))!=0){

			str=app.btl_ply_max;
			end=app.btl_chr_max;

			// Players search 0..btl_ply_max-1, and monsters search btl_ply_max..btl_chr_max-1.
			if(idx<app.btl_ply_max){	//味方!
				str=0;
				end=app.btl_ply_max;
			}

			sth=str;

			//位置指定してる相手が生きてる
			if(mode==3){
				// Mode 3 returns the first live candidate whose position is neither 1 nor 2. If
				// there is none, it falls through to the random pick because mode is not 0.
				for(i=str;i<end;i++){
					if( (app.btl_chr_hp[i]>0) && (((app.btl_chr_flg[i])&(1<<24))==0)
					&& (app.btl_chr_pos[i]!=2) && (app.btl_chr_pos[i]!=1)){
						break;
					}
				}
				if(i!=end) return (short)i;
				str=sth;
			}

			if(mode==0){	//最初のキャラ
				// If nobody qualifies, the result is 0.
				idx=0;
				for(i=str;i<end;i++){
					rnd=i;
					//モンスターでエリアを指定しているとき
					if(sth==app.btl_ply_max){
						// On the monster side the lowest area value from 6 that holds a live
						// monster wins. After 14 with no match, rnd falls back to the range start.
						// The search does not depend on i, so every outer pass finds the same
						// result.
						while(true){

							for(rnd=sth;rnd<end;rnd++){
								if( six==app.btl_chr_area[rnd] && (app.btl_chr_hp[rnd]>0) &&
									(((app.btl_chr_flg[rnd])&(1<<24))==0)){
									break;
								}
							}
							if(rnd!=end) break;
							six++;
							if(six>=mox){
								if(sth==app.btl_ply_max){
									six=6;
								}
								else{
									six=0;
								}
								rnd=sth;
								break;
							}
						}
					}

					// On the player side rnd is simply i, which picks the first living player.
					if((app.btl_chr_hp[rnd]>0) && (((app.btl_chr_flg[rnd])&(1<<24))==0)){
						idx=rnd;
						break;
					}
				}
			}
			else{	// ランダムにキャラ選択
				// Each living candidate, in index order, is taken with a KEY_DIR_ANA_ALL percent
				// chance. The pass repeats until one is taken; if nobody is alive, the range start
				// is returned.
				while(true){
					idx=-1;
					str=sth;
					rnd=0;
					for(i=str;i<end;i++){
						if((app.btl_chr_hp[i]>0) && (((app.btl_chr_flg[i])&0x1000000)==0)){
							rnd++;
							if((srnd(app)%100) < KEY_DIR_ANA_ALL){
								idx=i;
								break;
							}
						}
					}
					if(idx!=-1) break;
					if(rnd==0){
						idx=str;
						break;
					}
				}
			}
		}
		return (short)idx;
	}
	//--------------------------------------------------------------
	//行動順カウンタとキューのセット
	//--------------------------------------------------------------
	void btl_que_tbl_set(GameLib app,int mode)
	{
		int i,j;

		app.moji_time=KEY_DIR_SC_UP;	//ターゲット文字列の初期化

		//キャラをいためた後の状態でリトライするためのもの
		if(mode==1){
			app.btl_moji_flg|=4;
			// que_tbl_fset expects the first slot of its range to already hold the group's first
			// index, so that slot is written before each call.
			app.btl_act_que_tbl[0]=0;
			que_tbl_fset(app,0,0,app.btl_ply_max);
			app.btl_act_que_tbl[app.btl_ply_max]=(short)app.btl_ply_max;
			que_tbl_fset(app,app.btl_ply_max,app.btl_ply_max,app.btl_emy_max);
			act_time_ini(app,2);

			// A value of 171 in scr_hensu[317] skips turning. Enemy models are addressed as 8 plus
			// the enemy number.
			if(app.scr_hensu[317]!=171){	//デバッグ戦闘じゃ無いとき
				for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
					// 敵はすべて方向転換する
					if(app.btl_emy_no[i-app.btl_ply_max]!=KEY_DIR_15){	//処刑鳥以外
						app.btl_chr_vector[i]=1;
						// Negating the x scale mirrors the model.
						M_postScale(8+i-app.btl_ply_max,app.btl_chr_scale[i,0]*-1,app.btl_chr_scale[i,1],app.btl_chr_scale[i,2]);
					}
				}
			}
		}
		else if(mode==2){
			app.btl_moji_flg|=8;
			app.btl_act_que_tbl[0]=(short)app.btl_ply_max;
			que_tbl_fset(app,0,app.btl_ply_max,app.btl_emy_max);
			app.btl_act_que_tbl[app.btl_emy_max]=0;
			que_tbl_fset(app,app.btl_emy_max,0,app.btl_ply_max);
			for(i=0;i<app.btl_ply_max;i++){
				if(app.btl_chr_area[i]<3){	//守っていないとき
					//キャラの当たり判定関係の更新
					app.btl_chr_vector[i]=1;
					// Positions toggle: 0 becomes 1, and any other value becomes 0.
					if(app.btl_chr_pos[i]==0){
						app.btl_chr_pos[i]=1;
					}
					else app.btl_chr_pos[i]=0;

					//	前に
					btl_chr_pos_reset(app,i,0,(app.btl_chr_pos[i]*0.6f),-1.2f,1.2f,1.0f);
					M_postScale(app.scr_hensu[1050+app.btl_chr_area[i]],app.btl_chr_scale[i,0]*-1,app.btl_chr_scale[i,1],app.btl_chr_scale[i,2]);

					if((app.btl_chr_area[i]<3) &&
						(app.scr_hensu[1050+app.btl_chr_area[i]+3]!=-1)
					){
						j=btl_area_chr_get(app,(app.btl_chr_area[i]+3));
						// The guard in area+3 copies its partner's new position and facing.
						app.btl_chr_pos[j]=app.btl_chr_pos[i];
						btl_chr_pos_reset(app,j,0,(app.btl_chr_pos[j]*0.6f),-1.2f,1.2f,1.0f);
						M_postScale(app.scr_hensu[1050+app.btl_chr_area[j]],app.btl_chr_scale[j,0]*-1,app.btl_chr_scale[j,1],app.btl_chr_scale[j,2]);
					}
				}
			}
			act_time_ini(app,3);
		}
		else{

			//行動順カウンタとキューのクリア
			app.btlaniTime=0;
			app.moji_time=0;
			app.btl_act_que_tbl[0]=0;
			que_tbl_fset(app,0,0,app.btl_chr_max);
			act_time_ini(app,0);
			act_time_ini(app,1);
		}
	}
	//-------------------------------------------------------------------
	//エネミー行動順番決めサブ
	//-------------------------------------------------------------------
	void que_tbl_fset(GameLib app,int str_idx,int min_idx,int max)
	{
		// Insertion sort: writes indices min_idx..min_idx+max-1 into the table from str_idx,
		// highest btl_chr_agl first. Equal agility keeps the earlier entry ahead. Slot str_idx
		// must already hold min_idx.
		int i;
		int j,rnd1,rnd2;

		for(i=1;i<max;i++){
			for(j=i-1;j>=0;j--){

				// Agility 5, 9 and 7 for indices 0..2 yields the order 1, 2, 0.
				rnd1=app.btl_chr_agl[app.btl_act_que_tbl[j+str_idx]];
				rnd2=app.btl_chr_agl[i+min_idx];

				if(rnd1<rnd2){
					// The index reduces to j+1+str_idx, so a slower entry moves back one slot.
					app.btl_act_que_tbl[i-(i-(j+1))+str_idx]=app.btl_act_que_tbl[j+str_idx];
				}
				else{
					break;
				}
			}
			// The new index lands just behind the first entry that is at least as fast.
			app.btl_act_que_tbl[j+1+str_idx]=(short)(i+min_idx);
		}
	}
}
