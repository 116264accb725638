/*
 * Sets up one battle in a fixed order. First it builds the ally side from the six formation slots,
 * unless btl_mayose_next_btl_flg says the allies carry over. Then it places each enemy group on a
 * free area and may roll enlarged, bomb or kachin variants, storing each choice in the kp_* tables
 * so a retry replays it instead of rerolling. A second enemy pass scales each enemy's stats by
 * percentage multipliers and creates it. The rest applies battle-start effects, rolls preemptive
 * or surprise turns, may skip the fight, and hands control to gamPha 77 with a loading screen
 * drawn.
 */
using UnityEngine;
public partial class gameSystem{
	void pha_btl_ini2(GameLib app)
	{
		int c,d,f,h,i,j,k,l,m,n,o,p,q,r;
		long a;
		bool b_power_flg=false;
		bool b_avoid_flg=false;
		
		narabi_chk(app);
		
		// Allies are only rebuilt when this flag is 0. Otherwise btl_chr_max is cut back to the
		// ally count, so enemies made below are appended right after the kept allies.
		if(app.btl_mayose_next_btl_flg == 0){
			//味方を設定
			app.nor_atk_num = 1;
			for(i=0;i<6;i++){
				// scr_hensu[1050+i] holds the character in formation slot i, or -1 when empty. Ids
				// below 6 read stats from scr_hensu tables offset by the id; higher ids are
				// partners looked up through scr_hensu[248+(j-6)].
				j = app.scr_hensu[1050+i];
				if(j != -1){
					k = btl_tidx_get(app,j);
					
					if(j < 6){
						// l, n, p and r each sum several stat tables for this id. m, o and q are
						// the copies that get capped at 9999, while l and p stay uncapped.
						l = app.scr_hensu[474+j] + app.scr_hensu[562+j] + app.scr_hensu[936+j] + app.scr_hensu[968+j];
						m = l;
						n = o = app.scr_hensu[498+j] + app.scr_hensu[586+j] + app.scr_hensu[960+j];
						p = q = app.scr_hensu[490+j] + app.scr_hensu[570+j] + app.scr_hensu[944+j] + app.scr_hensu[976+j];
						r = app.scr_hensu[506+j] + app.scr_hensu[578+j] + app.scr_hensu[952+j];
						
						if(q > 9999){q = 9999;}
						if(m > 9999){m = 9999;}
						if(n > 9999){
							n = 9999;
							o = 9999;
						}
						
						app.btl_chr_area[k] = (short)i;
						
						// A front slot i whose slot i+3 is occupied gets a percentage bonus on all
						// four stats. Example: l=500 with sbikouka=10 gives 500+500*10/100=550.
						// Integer division drops fractions, and m and q are re-copied from the
						// boosted values after the cap.
						if(i < 3 && app.scr_hensu[1050+i+3] != -1){
							//尻尾の効果
							int sbikouka = soubi_kouka_chk_sub(app,i+3,167,3);
							if(btl_tag_energy_chk(app,i,1) == KEY_DIR_6){//体力ネギ
								sbikouka -= 5;
							}
							if(sbikouka != 0){
								l += l * sbikouka / 100;
								m = l;
								p += p * sbikouka / 100;
								q = p;
								n += n * sbikouka / 100;
								r += r * sbikouka / 100;
							}
						}
						
						if(i >= 3){//うしろ
							int sbikouka = soubi_kouka_chk_sub(app,i+3,218,3);
							if(sbikouka != 0){
								l += l * sbikouka / 100;
								m = l;
								p += p * sbikouka / 100;
								q = p;
								n += n * sbikouka / 100;
								r += r * sbikouka / 100;
							}
						}
						
						// Halving defence also moves the removed amount into attack. Example:
						// p=300 gives p=q=150 and m grows by 150.
						if(soubi_kouka_chk_sub(app,k,74,3) != 0){//お札(守備力半減)
							q = p = p / 2;
							m += p;
						}
						
						// Weapon ids of 100 and above add extra attack through get_equ_wep_atk,
						// and armour ids of 180 and above index amr_def_tbl from 0.
						if(app.scr_hensu[514 + j] >= 100){//武器が両手持ち
							m += get_equ_wep_atk(app,j,3);
						}
						
						if(app.scr_hensu[522+j] >= 180){//鎧
							q += amr_def_tbl[app.scr_hensu[522+j]-180];
						}
					}else{
						// Each partner stat comes from otomon_para_get with a parameter number (3,
						// 4, 5 or 6) and the character in slot i-3.
						l = otomon_para_get(app,app.scr_hensu[248 + (j - 6)],3,app.scr_hensu[1050+i-3]);
						m = l;
						n = o = otomon_para_get(app,app.scr_hensu[248 + (j - 6)],5,app.scr_hensu[1050+i-3]);
						p = q = otomon_para_get(app,app.scr_hensu[248 + (j - 6)],4,app.scr_hensu[1050+i-3]);
						r = otomon_para_get(app,app.scr_hensu[248 + (j - 6)],6,app.scr_hensu[1050+i-3]);
						
						if(q > 9999){q = 9999;}
						if(m > 9999){m = 9999;}
						if(n > 9999){
							n = 9999;
							o = 9999;
						}
						
						int sbikouka = soubi_kouka_chk_sub(app,-1,139,3);
						if(sbikouka != 0){
							l += l * sbikouka / 100;
							m = l;
							o += o * sbikouka / 100;
							n = o;
						}
						
						//尻尾の効果
						sbikouka = soubi_kouka_chk_sub(app,btl_area_chr_get(app,i-3),158,3);
						if(btl_tag_energy_chk(app,i,1) == KEY_DIR_6){//体力ネギ
							sbikouka += KEY_DIR_6;
						}
						if(sbikouka != 0){
							l += l * sbikouka / 100;
							m = l;
							p += p * sbikouka / 100;
							q = p;
							n += n * sbikouka / 100;
							r += r * sbikouka / 100;
						}
						
						if(i >= 3){//お供で後ろ
							sbikouka = soubi_kouka_chk_sub(app,btl_area_chr_get(app,i-3),218,3);
							if(sbikouka != 0){
								l += l * sbikouka / 100;
								m = l;
								p += p * sbikouka / 100;
								q = p;
								n += n * sbikouka / 100;
								r += r * sbikouka / 100;
							}
						}
					}	
					
					//陣形の効果判定
					int binige = otachidai_kouka_chk(app,2);//逆境力
					if(binige != 0){
						r += r  *binige/100;
					}					
					
					int avoid,vital;
					avoid = chr_para_get(app,j,8);
					vital = chr_para_get(app,j,6);
					// A front slot with a partner behind it adds that partner's avoid and vital
					// values to its own.
					if(i < 3 && app.scr_hensu[1050+i+3] != -1){//しっぽ
						avoid += chr_para_get(app,app.scr_hensu[1050+i+3],8);
						vital += chr_para_get(app,app.scr_hensu[1050+i+3],6);
					}
					
					//体力ネギ効果
					if(btl_tag_energy_chk(app,i,1) == KEY_DIR_6){
						int tail_vit = KEY_DIR_1;
						avoid += avoid*tail_vit/100;
						vital += vital*tail_vit/100;
					}
					
					int vdef = app.scr_hensu[418+j] + app.scr_hensu[554+j] + app.scr_hensu[730+j];
					int sdef = app.scr_hensu[410+j];
					
					// For scr_hensu[317]==150, character 3 always gets r=14, overriding everything
					// computed above.
					if(app.scr_hensu[317] == 150 && j == 3){
						r = 14;
					}
					// The ally is created with side 0 and its id encoded as -(1+j), so id 0
					// becomes -1.
					btl_chr_make(app,0,avoid,vital,vdef,sdef,m,l,q,p,n,o,r,-(1+j),btl_ptn_start[j],app.scr_hensu[1040+j],1,i,app.scr_hensu[738+j],0);
					
					// Scale shrinks with column and with the back row. Slot 0 gives
					// 1.2-0.0575*2-0.02=1.065, slot 2 gives 1.18, and slot 3 gives 1.085. X is
					// negated to face the other way.
					app.btl_chr_scale_kp[k,0] = app.btl_chr_scale[k,0] = (1.2f-0.0575f * (3-((i%3)+1)) - 0.02f*(1-(i/3)))*-1;
					app.btl_chr_scale_kp[k,1] = app.btl_chr_scale[k,1] =  1.2f-0.0575f * (3-((i%3)+1)) - 0.02f*(1-(i/3));
					app.btl_chr_scale_kp[k,2] = app.btl_chr_scale[k,2] =  1;
					
					//裏面を向いてるおとも用
					if(j >= 6 && hanten_otomo_chk(app.scr_hensu[248 + (j - 6)]) != 0){
						app.btl_chr_scale[k,0] *= -1;
						app.btl_chr_scale_kp[k,0] = app.btl_chr_scale[k,0];
					}
				}
			}
			
			btl_brain_set(app);
			
			k = 0;
		}else{
			app.btl_chr_max = app.btl_ply_max;
			app.btl_chr_death = app.btl_ply_death;
		}
		
			j = app.scr_hensu[317];
			f = 0;
			
			// On a retry at or before the saved point, the enemy group list is restored from the
			// column saved at mayose_btl_chk, which skips the now_monster_set roll.
			if(app.mayose_btl_retry_flg && app.mayose_btl_chk_keep >= app.mayose_btl_chk){//リトライ時ハックでかえてた値を戻す
				for(i=0;i<4;i++){
					app.now_monster_group_tbl[i] = app.now_monster_group_keep_tbl[i,app.mayose_btl_chk];
				}
			}else if(app.btl_retry_flg == 0){
				now_monster_set(app,j);
			}
		
			monster_set(app,j);		//モンスターグループのセット
			btl_mon_name_get(app,j);	//モンスターグループのセット
			
			area_data_del(app,-1);
			
			k=0;
			
			// mons_num counts the filled group entries before placement. Later it forces a lone
			// enemy onto area 10.
			int mons_num = 0;
			app.wlong_emy_num = 0;
			for(i=0;i<4;i++){
				if(app.now_monster_group_tbl[i] != -1){
					mons_num++;
				}
			}
			
			c = h = 0;
			
			app.leader_kouka = -1;
			app.middle_emy_flg = false;
			
			app.big_emy_flg = app.emy_heni_flg = app.emy_taru_iwa_flg = app.leader_emy_flg = false;
			
			for(j=0;j<4;j++){
				if(app.mayose_btl_flg){
					// Each group entry is saved in the keep table so a later retry can restore it.
					app.now_monster_group_keep_tbl[j,app.mayose_btl_chk] = app.now_monster_group_tbl[j];
				}
			
				if(app.now_monster_group_tbl[j] >= 0){
					int b_mayose_array_x = 0;
					if(app.mayose_btl_flg == true){
						b_mayose_array_x = app.mayose_btl_chk;
					}
					
					// A fresh battle clears this enemy's stored area and variant flags before they
					// are decided again. Retries keep them so they can be replayed.
					if(app.btl_retry_flg == 0){
						if(app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk){
							app.kp_mon_set_area_tbl[k,b_mayose_array_x] = -1;
							
							app.kp_big_emy_flg[k,b_mayose_array_x] = false;
							app.kp_kachin_emy_flg[k,b_mayose_array_x] = false;
							app.kp_bom_emy_flg[k,b_mayose_array_x] = false;
						}
					}
					
					if(app.scr_hensu[317] < 150){
						if(app.btl_retry_flg == 0 && (app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk)){//通常戦闘(リトライ、巻き戻し以外)
							int try_cnt = 0;
							// An enemy is skipped entirely when area_free_chk returns 0, and k
							// does not advance for it.
							if(area_free_chk(app,app.monster_dat_tbl[k][1],mons_num,k) == 0){
								continue;
							}
							
							//---------巨大ボスの場合--------------
							if(app.monster_dat_tbl[k][1] == 4){
								// Giant bosses only accept f=6 or 7, and both f and f+3 must be
								// free. After 200 tries the inner loop stops and the enemy is
								// skipped.
								do{
									do{
										f = 6 + srnd(app)%6;
										try_cnt++;
										if(try_cnt >= 200){break;}
									}while(((f-6)%3) == 2 || ((f-6)/3) != 0 || 
									 area_chr_chk(app,f,1) != 0 || area_chr_chk(app,f+3,1) != 0);
								}while(f == -1);
							//------------中(彩画)ボスの場合--------------
							}else if(app.monster_dat_tbl[k][1] == 3){
								// Medium bosses are fixed to area 10 and need both area 10 and
								// area 9 free.
								do{
									do{
										f = 10;
										try_cnt++;
										if(try_cnt >= 200){break;}
									}while(area_chr_chk(app,f,1) != 0 || area_chr_chk(app,f-1,1) != 0);
								}while(f == -1);
							//------------------------------------
							}else if(k == 0){
								//一人目の奴だけ前衛に配置
								f = 6 + srnd(app)%2;
							}else {
								// The rejections leave f-6 in {0,1,3,4}, so only areas 6, 7, 9 and
								// 10 can be chosen.
								do{
									do{
										f = 6 + srnd(app)%9;
										try_cnt++;
										if(try_cnt >= 200){break;}
									}while(((f-6)%3) == 2 || 
									((f-6)/3) == 2 ||
									area_chr_chk(app,f,1) != 0);
								}while(f == -1);
							}
							
							// A single enemy in group slot 0 overrides the chosen area with the
							// centre area 10.
							if(mons_num <= 1 && j == 0){f = 10;}
							
							if(try_cnt >= 200){continue;}
						}else{
							// On a retry, the area stored at the first placement is reused. A
							// negative stored value means the enemy was not placed, so it is
							// skipped again.
							if(app.mayose_btl_flg == true){
								app.mon_set_area_tbl[k] = app.kp_mon_set_area_tbl[k,b_mayose_array_x];
							}
							
							if(app.mon_set_area_tbl[k] >= 0){
								f = app.mon_set_area_tbl[k];
							}else{
								continue;
							}
						}
					}else{
						// Battle ids 150 and above place by group slot through this table.
						// Example: j=2 gives 6+3=9.
						int[] area_btl_num = {0,1,3,4,6,7};
						f = 6+area_btl_num[j];
					}
					
					h++;
					app.big_emy_flg = app.big_emy_flg2 = false;
					
					//自分の雑魚の配置場所を保存
					app.mon_set_area_tbl[k] = (short)f;
					
					// Enemy scale is the table size times btl_mon_def_size_get divided by 100,
					// with x negated like the allies'.
					app.btl_chr_scale[k+app.btl_ply_max,0] = (float)((app.monster_dat_tbl[k][2] * btl_mon_def_size_get(app,k,0)/100f)*-1);
					app.btl_chr_scale[k+app.btl_ply_max,1] = app.monster_dat_tbl[k][2] * btl_mon_def_size_get(app,k,1)/100f;
					app.btl_chr_scale[k+app.btl_ply_max,2] = 1;
					
					area_emy_idx_set(app,f,k+app.btl_ply_max,app.monster_dat_tbl[k][1]);
					
					if(app.btl_retry_flg == 0){//リトライ時でない場合のみ実行
						if(app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk){//リトライでない or 巻き戻しの前
							app.kp_mon_set_area_tbl[k,b_mayose_array_x] = app.mon_set_area_tbl[k];
						}
					}
					
					//メインのハック
					//------------------------
					if(app.scr_flg[142] != 0 && app.scr_hensu[KEY_DIR_4]*3 + app.scr_hensu[KEY_DIR_5] == 11){//カチン化
						app.btl_chr_flg2[k+app.btl_ply_max] |= 134217728;
						app.kp_kachin_emy_flg[k,b_mayose_array_x] = true;
						app.emy_heni_flg = true;
					//--変化判定---敵を大きくするとか
					}else if(app.btl_esc_flg && app.scr_hensu[KEY_DIR_6] >= 95 && app.now_monster_group_tbl[j] != KEY_DIR_15){
						// b_power_flg is set once an enemy passes this roll. Later enemies in the
						// same call skip the enlargement block.
						if(!b_power_flg){
							int field_change = 0;
							bool b_shokutaku_bigflg = false;
							bool b_shokutaku_boomflg = false;
							
							//食卓
							if(field_change != -1){
								if(app.btl_retry_flg == 0){//リトライ時でない場合のみ実行
									if(app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk){//リトライでない or 巻き戻しの前
										if(srnd(app)%100 < soubi_kouka_chk(app,-1,85)){
											b_shokutaku_bigflg = true;
										}
									}
								}
								
								// Because && binds tighter than ||, this passes on a fresh random
								// roll, on a retry whose stored kp_big_emy_flg is set, or when an
								// equipment roll forced it.
								if(srnd(app)%KEY_DIR_11 <= field_change
								 && app.btl_retry_flg == 0 
								 && (app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk)
								 || ((app.btl_retry_flg != 0 || 
								(app.mayose_btl_retry_flg == true && app.mayose_btl_chk_keep >= app.mayose_btl_chk))
								 && app.kp_big_emy_flg[k,b_mayose_array_x])

								 || b_shokutaku_bigflg || b_shokutaku_boomflg){
									b_power_flg = true;
									if(b_shokutaku_boomflg == false || app.kp_big_emy_flg[k,b_mayose_array_x] || b_shokutaku_bigflg){
										// Enlargement lowers btl_short_cut_num by 5, sets bit
										// 4194304 (0x400000) and tints the enemy red. Non-boss
										// type 0 grows by 1.2 instead of 1.1.
										app.btl_short_cut_num -= 5;//ランク下げる
										app.btl_chr_flg2[k+app.btl_ply_max] |= 4194304;
										app.btl_chr_col[k+app.btl_ply_max,0] = 1;
										app.btl_chr_col[k+app.btl_ply_max,1] = 0.1f;
										app.btl_chr_col[k+app.btl_ply_max,2] = 0.1f;
										if(app.monster_dat_tbl[k][1] == 1){
											app.btl_chr_scale[k+app.btl_ply_max,0] *= 1.1f;
											app.btl_chr_scale[k+app.btl_ply_max,1] *= 1.1f;
										}else if(app.monster_dat_tbl[k][1] == 4 || app.monster_dat_tbl[k][1] == 3){
											app.btl_chr_scale[k+app.btl_ply_max,0] *= 1.1f;
											app.btl_chr_scale[k+app.btl_ply_max,1] *= 1.1f;
										}else if(app.monster_dat_tbl[k][1] == 2){
											app.btl_chr_scale[k+app.btl_ply_max,0] *= 1.1f;
											app.btl_chr_scale[k+app.btl_ply_max,1] *= 1.1f;
										}else{
											app.btl_chr_scale[k+app.btl_ply_max,0] *= 1.2f;
											app.btl_chr_scale[k+app.btl_ply_max,1] *= 1.2f;
										}
										
										app.big_emy_flg = true;
										app.emy_heni_flg = true;
										app.kp_big_emy_flg[k,b_mayose_array_x] = true;
									}
								}
							}
						}
						
						if(app.monster_dat_tbl[k][9] != -1){
						
							//食卓
							if(((app.monster_dat_tbl[k][0] < 0 ? -1 : app.monster_dat_tbl[k][0] & 0xFF) < KEY_DIR_4)
							 && ((app.monster_dat_tbl[k][KEY_DIR_7] & SYS_KEY_BUTTON_ON)==0)){
								//食卓ハック
								bool b_shokutaku = false;
								
								//装備効果の確率で発生
								if(srnd(app)%100 < soubi_kouka_chk(app,-1,208)){
									b_shokutaku = true;
								}
								
								// Same replay rule as the enlargement roll. A fresh battle rolls,
								// and a retry repeats the stored kp_bom_emy_flg. A bomb sets the
								// sign bit of btl_chr_flg2.
								if((srnd(app)%KEY_DIR_6 <= 0 || b_shokutaku)
								 && (app.btl_retry_flg == 0 && (app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk))
								 || (app.btl_retry_flg != 0 || 
								(app.mayose_btl_retry_flg == true && app.mayose_btl_chk_keep >= app.mayose_btl_chk))
								 && app.kp_bom_emy_flg[k,b_mayose_array_x]){
									app.btl_short_cut_num -= 10;//ランク下げる
								    
									app.btl_chr_flg2[k+app.btl_ply_max] |= -2147483648;
									app.kp_bom_emy_flg[k,b_mayose_array_x] = true;
									app.emy_heni_flg = true;
								}
							}
							
							// The kachin roll is only tried when the enemy did not become a bomb,
							// so this branch never gives both to one enemy.
							if(app.kp_bom_emy_flg[k,b_mayose_array_x] == false){
								//食卓コロモードハック
								bool b_shokutaku_coro = false;
								
								//装備効果の確率で発生
								if(srnd(app)%100 < soubi_kouka_chk(app,-1,87)){
									b_shokutaku_coro = true;
								}
								
								if((srnd(app)%KEY_DIR_ANA_ALL <= 0 || b_shokutaku_coro)
								 && (app.btl_retry_flg == 0 && (app.mayose_btl_retry_flg == false || app.mayose_btl_chk_keep < app.mayose_btl_chk))
								 || (app.btl_retry_flg != 0 || 
								(app.mayose_btl_retry_flg == true && app.mayose_btl_chk_keep >= app.mayose_btl_chk))
								 && app.kp_kachin_emy_flg[k,b_mayose_array_x]){
									//ランク下げる
									app.btl_short_cut_num -= 10;
									
									app.btl_chr_flg2[k+app.btl_ply_max] |= 134217728;
									app.kp_kachin_emy_flg[k,b_mayose_array_x] = true;
									app.emy_heni_flg = true;
								}
							}
						}
					}
					
					// Kept copies of the scale are taken after any enlargement so they include the
					// 1.1 or 1.2 factor.
					app.btl_chr_scale_kp[k+app.btl_ply_max,0] = app.btl_chr_scale[k+app.btl_ply_max,0];
					app.btl_chr_scale_kp[k+app.btl_ply_max,1] = app.btl_chr_scale[k+app.btl_ply_max,1];
					app.btl_chr_scale_kp[k+app.btl_ply_max,2] = app.btl_chr_scale[k+app.btl_ply_max,2];
					
					//------------------------
					//敵集団の最大レベル
					if(c < app.btl_emy_lv[k]){
						c = app.btl_emy_lv[k];
					}
					
					k++;
				}
			}
			
			app.takara_num = 0;
			
			// Each unused character slot adds one to btl_short_cut_num. Example: btl_ply_max 6
			// with 3 enemies placed adds 3.
			app.btl_short_cut_num = (short)(app.btl_short_cut_num + (app.btl_ply_max - k));//主人公が後ろに行く(人数分ランクボーナス)
			
			
			k = 0;
			for(i=0;i<6;i++){
				if((app.scr_hensu[1050+i] != -1) && (app.scr_hensu[1050+i] < 6)){
					// Only ids below 6 count, each as its scr_hensu[738+id] value plus 1.
					k += app.scr_hensu[738 + app.scr_hensu[1050+i]]+1;//レベル集計
				}
			}
			
			app.btl_chr_lv_ave = (short)(k/player_num_get(app));//レベル平均
			// The enemy max level is scaled by slv_late as a percentage. Example: c=40 with a rate
			// of 120 gives 48.
			app.btl_emy_max_lv = (short)(c*slv_late[app.scr_flg[140]]/100);//レベル補正以前の敵の集団の最大レベル*ゲームレベルによる補正
		
			// All btl_short_cut_num changes made above only survive in this branch. Otherwise the
			// value is reset to 0, which also disables the skip below.
			if(app.btl_esc_flg && ((app.sys_save[KEY_DIR_31] & 0x1) != 0) && app.mayose_btl_flg == false){//魔獣の赤囲い時レベルによる影響が強くなる
				app.btl_short_cut_num = (short)(app.btl_short_cut_num + (app.btl_chr_lv_ave - app.btl_emy_max_lv));//主人公平均レベルランクボーナス
			}else{
				app.btl_short_cut_num = 0;
			}
			
			app.fast_emy_num = 0;
			
			for(j=0;j<4;j++){
				// The enemy index comes from btl_chr_max rather than j. Code after btl_chr_make
				// addresses the new enemy as btl_chr_max-1, so this loop relies on each make call
				// adding one character.
				if(app.now_monster_group_tbl[j] >= 0 && app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] >= 0){
					i = app.btl_chr_max - app.btl_ply_max;
					
					// a is a long because it is multiplied by 10 for bosses and later by o, which
					// can reach 2000000.
					a = app.monster_dat_tbl[i][6];
					r = app.monster_dat_tbl[i][7];
					int agl_base = app.monster_dat_tbl[i][KEY_DIR_SC_UP];
					int binige_kouka = otachidai_kouka_chk(app,7);
					if(binige_kouka != 0){
						agl_base -= agl_base * binige_kouka / 100;
					}
					f = app.mon_set_area_tbl[i];
					
					c = app.monster_dat_tbl[i][1];
					// Type 8 enemies keep their stored area even when they are alone.
					if(mons_num <= 1 && j == 0 && c != 8){//体力ネギなどの特殊に配置入れ替えを行わない
						f = 10;
					}
					
					if((app.monster_dat_tbl[i][KEY_DIR_7] & 1) != 0){//ボス
						a *= 10L;
						r *= 10;
					}
					
					// m, p, o, l and n are percentage multipliers starting at 100 and scaled by
					// the difficulty tables indexed by scr_flg[140]. Example: a table value of 150
					// makes n=150, giving 1.5 times the base value.
					m = p = o = l = n = 100;
					
					if(app.scr_hensu[317] != 150){
						n = n * game_lv_late[app.scr_flg[140]]/100;
						l = l * game_lv_spd_late[app.scr_flg[140]]/100;
						o = o * game_lv_late[app.scr_flg[140]]/100;
						p = p * game_lv_def_late[app.scr_flg[140]]/100;
						m = m * game_lv_def_late[app.scr_flg[140]]/100;
					}
					
					//サイコロステーキ状態
					m = m * 100/100;
					p = p * 100/100;
					
					if((app.btl_chr_flg2[i+app.btl_ply_max] & 0x01400000) != 0){//食卓
						// The 0x400000 bit set by enlargement picks the big profile. Type 0 is
						// also promoted to 1 here.
						if((app.btl_chr_flg2[i+app.btl_ply_max] & 0x400000) != 0){//でかい
							n = 200;
							l = 75;
							o = 300;
							p = 135;
							m = 200;
							
							if(c == 0){c = 1;}
						}else{
							p = 75;
							l = 200;
						}
					}
					
					if((app.btl_chr_flg2[i+app.btl_ply_max] & -2147483648) != 0){//爆発
						o += 100;
					}
					
					// This flag discards every earlier multiplier. Example: scr_hensu[KEY_DIR_5]=3
					// makes all five 124.
					if(app.scr_flg[142] != 0){//ベラボーHV(才能開花能力)
						p = m = o = l = n = 100;
						
						n += app.scr_hensu[KEY_DIR_5] * 8;
						l += app.scr_hensu[KEY_DIR_5] * 8;
						o += app.scr_hensu[KEY_DIR_5] * 8;
						p += app.scr_hensu[KEY_DIR_5] * 8;
						m += app.scr_hensu[KEY_DIR_5] * 8;
					}
					
					if((app.btl_chr_flg2[i+app.btl_ply_max] & 0x08000000) != 0){//カチン状態
						// Writing -1 into monster_dat_tbl[i][9] makes the later check force p to
						// 100, so the defence passed in is -1.
						app.monster_dat_tbl[i][9] = -1;//守備力0にするハック
						if(a >= 5){
							o = KEY_DIR_6;//カチン時(HPは5以上の場合のみ)に攻撃力0にさせないハック
						}
					}
					
					if(app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999){
						int hamunaga_zako_para = 100;
						
						p = hamunaga_zako_para;
						o = hamunaga_zako_para;
						l = hamunaga_zako_para;
						n = hamunaga_zako_para;
						o = hamunaga_zako_para;
						
						if(a == 0){
							a = 9999999;
						}
					}
						
					
					// Fixed huge multipliers for battle 151 replace all earlier values.
					if(app.scr_flg[KEY_DIR_15] != 0 && app.scr_hensu[317] == 151){//マヨイガボス
						n = 1000000;
						l = 1000000;//素速さ0にならないように
						o = 2000000;
						p = 10000;
						m = 100000;
					}
					
					if(app.monster_dat_tbl[i][9] == -1){//守備力が0の場合は攻撃力1でダメージ
						p = 100;
					}
					
					mon_zukan_set(app,app.now_monster_group_tbl[j],1);//登場モンスター
					
					if(hanten_emy_chk(app.monster_dat_tbl[i][0] < 0 ? -1 : app.monster_dat_tbl[i][0] & 0xFF) != 0){//裏対応敵
						app.btl_chr_scale[i+app.btl_ply_max,0] *= -1;
					}
					
					app.btl_chr_scale_kp[i+app.btl_ply_max,0] = app.btl_chr_scale[i+app.btl_ply_max,0];
					app.btl_chr_scale_kp[i+app.btl_ply_max,1] = app.btl_chr_scale[i+app.btl_ply_max,1];
					app.btl_chr_scale_kp[i+app.btl_ply_max,2] = app.btl_chr_scale[i+app.btl_ply_max,2];
					// Each enemy stat is its table value times a multiplier divided by 100.
					// Example: attack 80 with m=150 gives 120.
					btl_chr_make(app,1,(int)(a*o/100),(int)(a*o/100),r*n/100,r*n/100,app.monster_dat_tbl[i][8]*m/100
						,app.monster_dat_tbl[i][8]*m/100,app.monster_dat_tbl[i][9]*p/100,0,app.monster_dat_tbl[i][10]*n/100,app.monster_dat_tbl[i][11]*n/100*100/100
						,agl_base*l/100,app.monster_dat_tbl[i][0],0,0,c,f,0,app.monster_dat_tbl[i][KEY_DIR_7]);
					
					//ランを逃れられない
					if((app.btl_chr_flg2[app.btl_chr_max-1] & -2147483648) == 0){
						app.steal_end_chk[app.btl_chr_max-1-app.btl_ply_max][3] = true;
					}
					
					area_emy_idx_set(app,f,app.btl_chr_max-1,app.monster_dat_tbl[i][1]);
					
					app.btl_emy_no[i] = app.now_monster_group_tbl[j];
					
					// c is reused here as the skill row, stored 1-based in the table, so 0 means
					// no skill.
					c = app.monster_dat_tbl[i][KEY_DIR_6] - 1;
					if(app.monster_dat_tbl[i][KEY_DIR_6] != 0){
						monster_skill_tbl_set(app,i,c,5);
					}
					
					// Treasure enemies remember their agility in takara_spd and then get agility
					// 0. Ids 197 to 202 get no item setup, and KEY_DIR_15 is marked empty instead.
					if((app.monster_dat_tbl[i][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0){
						if(app.btl_retry_flg != 0){
							btl_obj_animation_req(8+app.btl_chr_max-1-app.btl_ply_max,emy_anime_name_tbl[0],0,0);
			                obj_ani_end_set(app,8+app.btl_chr_max-1-app.btl_ply_max,emy_anime_name_tbl[1]);
						}
						
						if((app.btl_emy_no[i] >= 197 && app.btl_emy_no[i] < 203) == false){
							if(app.btl_emy_no[i] != KEY_DIR_15){
								get_kibako_item_set(app,i);
							}else{
								app.takara_kara_flg[i] = true;
							}
						}
						
						app.takara_spd[i] = app.btl_chr_agl[app.btl_chr_max-1];	
						app.btl_chr_agl[app.btl_chr_max - 1] = 0;
						
						app.takara_num++;
						app.emy_taru_iwa_flg = true;
						
					//鳴き声
					}else if((app.monster_dat_tbl[i][KEY_DIR_7] & 16384) != 0 && app.btl_short_cut_num < KEY_DIR_2){
						btl_obj_animation_req(8+(app.btl_chr_max-1-app.btl_ply_max),emy_anime_name_tbl[2],0,0);
						obj_ani_end_set(app,8+(app.btl_chr_max-1-app.btl_ply_max),emy_anime_name_tbl[0]);
						cobj_ani_type[8+(app.btl_chr_max-1-app.btl_ply_max)] = 2;//マヨイガリセットできるのではってるのでダメ(もとに戻るため)
					}
					
					app.btl_mst_thk[i] = (short)app.monster_dat_tbl[i][KEY_DIR_5];
					
					c = 0;
					// The row is read as pairs of percent chance and result. The first pair whose
					// roll succeeds wins, and c+1 holds its result. Example: pairs (30,A),(100,B)
					// give A 30% of the time and otherwise B.
					while(true){
						d = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[i]][0]][c];
						if(srnd(app)%100 < d){
							break;
						}
						c += 2;
					}
					
					app.btl_mst_tag_thk[i] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[i]][0]][c+1];
					
					app.btl_mst_zoku[i] = (sbyte)app.monster_dat_tbl[i][KEY_DIR_SC_DN];
					jskill_chk(app,i+app.btl_ply_max,1);
					
					app.btl_mst_max++;
					app.fast_emy_num++;
				}
			}
		
		//瘴気/ハリセン
		if(app.btl_mayose_next_btl_flg == 0){
			// j carries a value that depends on which earlier effects fired. It is passed to the
			// later kyoutuu_stat_set and para_all_up_set calls.
			i = soubi_kouka_chk(app,-1,KEY_DIR_ANA_ALL);
			j = 0;
			if(i != 0){
				for(k = app.btl_ply_max;k < app.btl_chr_max;k++){
					para_all_down_set(app,k,i,100,0,0,0);
					j = KEY_DIR_SHARP;
				}
			}
			
			i = soubi_kouka_chk(app,-1,213);
			if(i != 0){
				for(k = app.btl_ply_max;k < app.btl_chr_max;k++){
					// The strength is -50 in battles with btl_esc_flg and -25 otherwise. Then one
					// of four parameter changes is picked at random for each enemy.
					n = -50;
					if(app.btl_esc_flg == false){
						n = -25;
					}
					
					l = srnd(app)%4;
					
					if(l == 0){
						para_chg_dat_set(app,k,i*-1,0,4,5,5,KEY_DIR_1,n,1);
					}else if(l == 1){
						para_chg_dat_set(app,k,i*-1,0,5,5,5,KEY_DIR_2,n,1);
					}else if(l == 2){
						para_chg_dat_set(app,k,i*-1,0,7,5,5,KEY_DIR_4,n,1);
					}else if(l == 3){
						para_chg_dat_set(app,k,i*-1,0,6,5,5,KEY_DIR_3,n,1);
					}
					
					j = KEY_DIR_SC_UP;
				}
			}
						
			i = soubi_kouka_chk(app,-1,142);
			if(i != 0){
				for(k = app.btl_ply_max;k < app.btl_chr_max;k++){
					kyoutuu_stat_set(app,k,11,0,i,j,0);
				}
			}
			
			i = otachidai_kouka_chk(app,KEY_DIR_10);
			if(srnd(app)%100 < i){
				for(k = app.btl_ply_max;k < app.btl_chr_max;k++){
					kyoutuu_stat_set(app,k,KEY_DIR_SC_UP,0,200,j,0);
				}
			}
						
			i = otachidai_kouka_chk(app,KEY_DIR_12);
			if(srnd(app)%100 < i){
				for(k = app.btl_ply_max;k < app.btl_chr_max;k++){
					kyoutuu_stat_set(app,k,10,1,200,j,0);
				}
			}
			
			if(app.scr_flg[142] != 0){//ベラボーHV
				if((app.scr_hensu[KEY_DIR_4]*3 + app.scr_hensu[KEY_DIR_5]) == 1){//透明状態パリボーハックに返還
					for(k = app.btl_ply_max;k < app.btl_chr_max;k++){
						para_all_up_set(app,k,KEY_DIR_ANA_ALL,j);
					}
				}else if((app.scr_hensu[KEY_DIR_4]*3 + app.scr_hensu[KEY_DIR_5]) == 4){//逆さま状態反転させる
					// Each leader is mirrored through M_postScale, and so is the partner behind it
					// when there is one.
					for(k=0;k<leader_num_get(app);k++){
						app.btl_chr_vector[k] = 1;
						M_postScale(app.scr_hensu[1050+app.btl_chr_area[k]],app.btl_chr_scale[k,0]*-1,app.btl_chr_scale[k,1],app.btl_chr_scale[k,2]);
						
						if(app.btl_chr_area[k] < 3 && app.scr_hensu[1050+app.btl_chr_area[k]+3] != -1){
							M_postScale(app.scr_hensu[1050+app.btl_chr_area[k]+3],app.btl_chr_scale[k,0]*-1,app.btl_chr_scale[k,1],app.btl_chr_scale[k,2]);
						}
					}
				}
			}
		}
		
		//ロングの悪魔カジノ
		if(app.scr_hensu[317] == 171 && GSYS.cobj_data_obj[8] != null){
			// Extra enemies after the first are parented to object 8 under names built from
			// long_config. The first extra enemy uses "boss05".
			int[] long_config = {5,4,3};
			for(i = app.btl_ply_max + 1;i < app.btl_chr_max;i++){
				if(GSYS.cobj_data_obj[8+(i-app.btl_ply_max)] != null){
					GSYS.obj_parent_set(8,8+(i-app.btl_ply_max),"boss0"+long_config[i - (app.btl_ply_max+1)]);
				}
			}
		}
		
		btl_chr_pos_set(app);	//座標の計算
		obj_size_set(app);		//キャラクタのサイズを決める
		btl_cam_alpha_tra_reset(app,0);
		
		que_tbl_fset(app,0,0,app.btl_chr_max);	//キャラが何番目に並ぶか
		
		app.btl_act_stn_time = (short)((app.btl_chr_agl[(int)app.btl_act_que_tbl[0]] + app.btl_chr_agl[(int)app.btl_act_que_tbl[app.btl_chr_max-1]])/2); //一番早い敵と一番遅い味方の素速さの平均が行動時間25frame
		
		for(i = 0;i < app.btl_chr_max;i++){
			// Every character starts with the same action counter, stn_time times KEY_DIR_26.
			app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * KEY_DIR_26;
			j = srnd(app);
		}
		
		//不意打ち判定
		i = srnd(app)%100;
		if(app.btl_esc_flg && (app.btl_retry_flg == 0) && (app.btl_mayose_next_btl_flg == 0) && (app.btl_short_cut_num < KEY_DIR_2)){
			k = 10;
			
			// An equipment or support chance sets k=i+1, which guarantees i<k and so a preemptive
			// strike.
			if((srnd(app)%100) < (soubi_kouka_chk(app,-1,2) + otachidai_kouka_chk(app,KEY_DIR_7))){
				k = i + 1;
			}
		}else{
			k = -200;
		}
		
		// Retries replay the last result. Example: with k=-200 from retry, sensei gives i=-201<k,
		// and fuiuchi gives i=-199<k+2.
		if(app.btl_retry_flg != 0){
			if(app.sensei_flg){
				i = k - 1;
			}else if(app.fuiuchi_flg){
				i = k + 1;
			}
		}
		
		//先制攻撃
		if(i < k){
			btl_que_tbl_set(app,1);
			
			if(japan){
				btl_msg_log_set(app,"","先制攻撃！",KEY_DIR_26);
			}else{
				btl_msg_log_set(app,"","Preemptive strike!",KEY_DIR_26);
			}
			app.sensei_flg = true;
		}else if(i < k + 2 && app.big_emy_flg == false && player_num_get(app) >= 5){//不意打ち
			btl_que_tbl_set(app,2);
			
			if(japan){
				btl_msg_log_set(app,"","不意をつかれた！",KEY_DIR_26);
			}else{
				btl_msg_log_set(app,"","Caught off guard!",KEY_DIR_26);
			}
			
			app.fuiuchi_flg = true;
		}else{
			btl_que_tbl_set(app,0);
		}
	
		// Only front slots 0 to 2 are handled. Battle-start effects run only when allies were
		// rebuilt.
		for(i = 0;i < 3;i++){
			if(app.scr_hensu[1050+i] != -1){
				if(app.btl_mayose_next_btl_flg == 0){
					j = 5;
					
					jskill_chk(app,i,1);//戦闘開始時行動
					
					k = 0;
					
					//体力ネギ判定
					if(btl_tag_energy_chk(app,i,0) == 8){
						k = 1;
					}
					// k is set to 1 only by the tag check above.
					if(k == 1){
						app.btl_chr_flg3[i] |= KEY_DIR_2;//先制攻撃
					}else if(k == 2){
						app.btl_chr_flg[i] |= 33554432;//素早さのタグ無視
					}
					
					//チビアビチビオビ
					if(soubi_kouka_chk_sub(app,i,83,1) != 0){
						app.btl_act_que_time_cnt[i] = 0;
					}
					
					//不意打ち状態
					if(app.sensei_flg && soubi_kouka_chk_sub(app,i,185,1) != 0){
						para_all_up_set(app,i,KEY_DIR_ANA_ALL,j);
						j += KEY_DIR_26;
					}else{
						int skoukouka = soubi_kouka_chk(app,i,KEY_DIR_5);
						if(skoukouka != 0){
							para_all_up_set(app,i,skoukouka,j);
							j += KEY_DIR_26;
						}
					}
				
					//主人公五使タグ
					if(btl_tag_energy_chk(app,i,0) == 10){
						para_chg_dat_set(app,i,KEY_DIR_ANA_ALL,j,1,5,5,KEY_DIR_SC_UP,KEY_DIR_ANA_ALL,1);
					}else if(btl_tag_energy_chk(app,i,0) == KEY_DIR_3){
						para_chg_dat_set(app,i,KEY_DIR_ANA_ALL,j,1,5,5,KEY_DIR_SC_UP,KEY_DIR_ANA_ALL,1);
						para_chg_dat_set(app,i,KEY_DIR_ANA_ALL,j+KEY_DIR_2,3,5,5,14,KEY_DIR_ANA_ALL,1);
						para_chg_dat_set(app,i,-25,j+KEY_DIR_18,6,5,5,KEY_DIR_3,-50,1);
					}else if(btl_tag_energy_chk(app,i,0) == KEY_DIR_9){
						para_all_up_set(app,i,KEY_DIR_ANA_ALL,j);
					}else if(btl_tag_energy_chk(app,i,0) == KEY_DIR_7){
						chr_bskill_gauge_add(app,app.scr_hensu[1050+app.btl_chr_area[i]],100);
						bpw_gauge_add(app,i,100);
					}
					
					//ロングの悪魔カジノ
					if(app.scr_hensu[317] == 150){
						// Inside this loop, the same fixed counters and gauges are set again for
						// each occupied front slot, with identical results each time.
						app.btl_act_que_time_cnt[btl_tairetu_idx_get(app,0)] = 0;
						app.btl_act_que_time_cnt[btl_tairetu_idx_get(app,3)] = 1;
						
						chr_bskill_gauge_add(app,0,100);
						bpw_gauge_add(app,0,100);
						
						chr_bskill_gauge_add(app,3,100);
						bpw_gauge_add(app,1,100);
					}
				}
				
				// A character plays animation 4 when any masked status bit is set or when its HP
				// is nonzero but below a fifth of max. Example: max 500 triggers below 100. Its
				// partner behind it plays the same animation.
				if((app.btl_chr_stat[i] & 48896) != 0 || ((app.btl_chr_hp[i] != 0) && ((int)app.btl_chr_hp[i] < app.btl_chr_hp_max[i]/5))){//状態か緊急
					btl_animation_req(app.scr_hensu[1050+i],4,0,0);
					
					//お供状態
					if(i < 3 && app.scr_hensu[1050+i+3] != -1){
						btl_animation_req(app.scr_hensu[1050+i+3],4,0,0);
					}
				}
			}
		}
		
		app.result_start_flg = false;
		app.btl_menu_move_time = 0;
		app.btl_pha = 0;
		
		//猛者のしゅぎょう
		if(app.btl_short_cut_num >= KEY_DIR_2){
			//敵お供無視
			for(i=3;i<6;i++){
				if(app.scr_hensu[1050+i] != -1){
					btl_que_chr_del(app,btl_area_chr_get(app,i));
					app.btl_ply_death++;
					app.btl_chr_death++;
				}
			}
			
			btl_data_ini(app);
			
			for(i = app.btl_ply_max;i < app.btl_chr_max;i++){
				btl_death_set(app,i,1);
				
				// -33 clears only the bit with value 32 in each flag word.
				app.btl_chr_flg[i] &= -33;//タグ無視解除
				app.btl_chr_flg3[i] &= -33;//先制を無視する
			}
			
			app.btldeathTime = 0;
			shared_data.btl_scr_ofs_x = 0;
			shared_data.btl_scr_ofs_spd = 0;
			
			// Phase 5 is set here, after the btl_pha=0 above, and the loot rates are reset to 1
			// with no treasure.
			app.btl_pha = 5;
			btl_msg_log_clear(app);
			
			//値をまとめて代入
			app.kibako_set_flg = app.kibako_open_flg = false;
			app.takara_num = 0;
			app.sftKeyChg2 = 0;
			
			app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		}
		
		app.sync_time = 80;
		app.command_ini_wait_time = 8;
		
		// Requesting a resource unload and moving to gamPha 77 hand the frame over, while the
		// screen is filled black and the loading indicator is drawn.
		GSYS.res_unload_req_flg = 1;
		app.gamPha = 77;
		
		__setColor(app,0);
		_fillRect(0,0,960,640);
		draw_now_loading(app,app.sysTim,b_icade_col_par_get());
	}
}
