public partial class gameSystem{

	/// <summary>
	/// Adjusts a signed amount (negative is damage, positive is healing) for the target's states
	/// and equipment, queues it in the first free slot of req_dam_tbl, and returns the adjusted
	/// value. If none of the 3000 slots is free, the value is still returned but nothing is queued.
	/// A zero amount skips both branches and is queued unchanged.
	/// </summary>
	private long dam_draw_req(GameLib app,int idx,long damage,int flg,int time,int wait){			//  ダメージエフェクト表示依頼
		int		i, hituTmp;
		
		// The source defaults to the head of the action queue, and bit 8 of other_flg switches it
		// to Attack_Target. It is stored as the source in slot column 1 and used for the healing
		// equipment check.
		int		sta_spe_num = app.btl_act_que_tbl[0];
		if((app.other_flg & 8) != 0){
			sta_spe_num = app.Attack_Target;
		}

		if(damage < 0){													// ダメージの場合
			if( flg != KEY_DIR_12 && flg != 8 ){
				// damage_counter_stop works on a positive magnitude, so the value is negated in
				// and out: -50 is passed as 50, and a returned 40 becomes -40.
				damage = damage_counter_stop(app,-damage,0) * -1;			// ステータスが薬ハン状態、薬草状態ならダメージを軽減する
				
				// If the reduction brings damage to zero, all of the state checks below are
				// skipped.
				if((damage<0) && flg!=KEY_DIR_11 && flg!=KEY_DIR_15 && flg!=KEY_DIR_18){
					// Setting -1 forces the hit down to a single point.
					if((app.btl_chr_flg[idx]&1)!=0 && idx>=app.btl_ply_max){
						damage = -1;
					}
					// Several blocking cases here queue an extra effect on the source with type
					// KEY_DIR_10 before zeroing damage. A request whose flg is already KEY_DIR_10
					// or 7 skips these cases, so it does not spawn another one.
					if( app.btl_com_dat==1 || app.btl_com_dat==9 ){	// 「敵のスキル」かどうか
						if( (app.btl_chr_flg2[idx]&0x10000) != 0 && flg!=KEY_DIR_10 && flg!=7 ){		// 凍結 //
							dam_draw_req_sub(app,btl_main_chr_get(app,sta_spe_num),damage,wait,KEY_DIR_10);		// ダメージエフェクトデータの設定
							damage = 0;
						}
						else if( (app.btl_chr_flg[idx]&0x20000000) != 0 && flg!=KEY_DIR_10 && flg!=7 ){	// 恩寵武器で与えるダメージ(血痕を消す) //
							dam_draw_req_sub(app,btl_main_chr_get(app,sta_spe_num),damage,wait,KEY_DIR_10);			// ダメージエフェクトデータの設定
							// Both bits 0x20000000 and 0x2000 are cleared together, so the state
							// is used up by this hit.
							app.btl_chr_flg[idx] &= ~(0x20002000);
							damage = 0;
						}
						else if( btl_flg_chk(app,idx,0x800000,3) != 0 || idx>=app.btl_ply_max&&(app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&0x2000) != 0 ){		// 対象が無敵色、もしくはNPCキャラの場合
							damage = 0;
						}
						else if( (app.btl_chr_flg2[idx]&0x80) != 0 ){		// 空中浮遊
							damage = -1;
						}
						else if( app.btl_com_dat==9){
							if( (app.btl_chr_flg3[idx]&0x8000000) != 0 && btl_emy_skill_zoku_get(app,sta_spe_num,app.skillIdxSta)==4 ){		// 神聖守備 //
								damage = -1;
							}
							else if( soubi_kouka_chk_sub(app,idx,181,1)!=0 && skill_data_tbl[app.skillIdxSta][10]==0x89 ){	// 対ヨサカラ族性能アップ■
								damage = -1;
							}
						}
						else if( app.btl_com_dat==1 ){
							if( (app.btl_chr_flg3[idx]&0x8000) != 0 && flg!=KEY_DIR_10 && flg!=7  ){		// 凍結 //
								dam_draw_req_sub(app,btl_main_chr_get(app,sta_spe_num),damage,wait,KEY_DIR_10);	// ダメージエフェクトデータの設定
								damage = 0;
							}
							else if( idx < app.btl_ply_max ){
								// Either check queues the extra effect, but only equipment effect
								// 143 zeroes the damage. The otachidai check on its own leaves the
								// damage as it was.
								if( soubi_kouka_chk_sub(app,idx,143,1)!=0 || otachidai_kouka_chk(app,1)!=0 ){		// 恐怖（敵からの打撃ダメージを無効） //
									if( flg!=KEY_DIR_10 && flg!=7 ){
										dam_draw_req_sub(app,btl_main_chr_get(app,sta_spe_num),damage,wait,KEY_DIR_10);	// ダメージエフェクトデータの設定
										if( soubi_kouka_chk_sub(app,idx,143,1)!=0 ){
											damage = 0;
										}
									}
								}
							}
						}
					}
					else if( app.btl_com_dat==2 ){
						if( (app.btl_chr_flg[idx]&0x2000) != 0 && flg!=KEY_DIR_10 && flg!=7  ){		// 凍結
							dam_draw_req_sub(app,btl_main_chr_get(app,sta_spe_num),damage,wait,KEY_DIR_10);	// ダメージエフェクトデータの設定
							app.btl_chr_flg[idx] &= ~(0x20002000);	// 解凍
							damage = 0;
						}
						else if( (app.btl_chr_flg2[idx]&0x4000) != 0 && flg!=KEY_DIR_10 && flg!=7 ){		// 怪人消滅
							dam_draw_req_sub(app,btl_main_chr_get(app,sta_spe_num),damage,wait,KEY_DIR_10);	// ダメージエフェクトデータの設定
							damage = 0;
						}
						else if( btl_flg_chk(app,idx,0x400000,3) != 0 ){		// 攻撃反射バリア
							damage = 0;
						}
						else if( soubi_kouka_chk_sub(app,idx,135,1) != 0 && btl_chr_hpw_get(app,idx)<(btl_chr_hpmax_get(app,idx)/5) ){	//	HP切捨護符装備中でHPが最大HPの1/5未満ならダメージ無効
							damage = 0;
						}
						else if( (app.btl_chr_flg2[idx]&0x8000) != 0 ){
							damage = -1;
						}
						else if( (app.btl_chr_flg3[idx]&0x8000000) != 0 && btl_emy_skill_zoku_get(app,sta_spe_num,app.skillIdxSta)==4 ){		// 神聖守備 //
							damage = -1;
						}
						else if( soubi_kouka_chk_sub(app,idx,181,1)!=0 && skill_data_tbl[app.skillIdxSta][10]==0x89 ){	//	対ヨサカラ族性能アップ■
							damage = -1;
						}
					}
					// This runs after every branch above, so these bits zero damage whatever the
					// command type.
					if( (app.btl_chr_flg[idx]&0x40400000) != 0 ){			// 該当フラグ中はダメージはゼロ //
						damage = 0;
					}
					// This is the same flg list as the switch below, and damage of these types is
					// kept as given.
					if( flg!=025 && flg!=027 && flg!=KEY_DIR_14 && flg!=KEY_DIR_15 && flg!=KEY_DIR_18 && flg!=KEY_DIR_6 && flg!=001 && flg!=KEY_DIR_16 && flg!=KEY_DIR_17 && damage!=0 ){
						if( idx>=app.btl_ply_max && app.btl_emy_no[idx-app.btl_ply_max]==999 && app.kuishibari_chk ){	// 対象敵はコンボ数をダメージとする
							// For example, a skl_combo_num of 7 gives -7, and a count of 0 becomes
							// -1 so the hit is never zero.
							damage = app.skl_combo_num * -1;
							if( damage==0 ){
								damage = -1;
							}
						}
						// A non-zero hit is replaced by the full maximum HP unless bit 0x8000000
						// of btl_chr_flg is set.
						if( (app.btl_chr_stat[idx]&0x2000) != 0 && (app.btl_chr_flg[idx]&0x8000000) == 0 ){	// 最大HP分のダメージ
							damage = app.btl_chr_hp_max[idx] * -1;
						}
					}
				}
				// C# has no octal literals, so 025, 027, 001, 002, 000 and 008 are plain decimal
				// values.
				switch( flg ) {
					case  025 :		// シブで怪我をするというやつの処理
					case  027 :		// 呪文バリヤー
					case  KEY_DIR_14 :		// ダークウェーブ
					case  KEY_DIR_15 :		// ダークスフィア
					case  KEY_DIR_18 :		// 魔道士の眼
					case  KEY_DIR_6 :		// ベギラマ姿なき者
					case  001 :		// エフェクトNONE
					case  KEY_DIR_16 :		// ダメージのみ
					case  KEY_DIR_17 :		// ダメージのみ(男勇者盗賊の鍵)
						break;
					default :
						// The sign flips so that the damage heals the target, and flg 0 is stored
						// so no effect plays. A flg of 2 also raises nor_atk_heel_flg.
						if( (app.btl_chr_flg2[idx]&0x100000) != 0 ){		// ^タイプ持ちには吸収
							if( flg==002 ){						// ダメージステータスが通常(2)の場合は吸収フラグをON
								app.nor_atk_heel_flg = true;		// 攻撃時の回復フラグを ON
							}
							damage *= -1;							// ダメージの計算式が正負逆転
							flg = 000;							// エフェクト表示なし
						}
						else if( app.btl_com_dat==1 || app.btl_com_dat==9 ){
							// This applies only when the actor is an enemy. Its btl_mst_zoku value
							// of 1, 2 or 3 selects equipment effect 196, 197 or 198 on the target,
							// and each match flips the sign exactly as in the branch above.
							if( app.btl_act_que_tbl[0] >= app.btl_ply_max ){						// 行動者が敵の場合
								hituTmp = 0;											// hituTmpはダメージ吸収効果発動のフラグ
								if( app.btl_mst_zoku[app.btl_act_que_tbl[0]-app.btl_ply_max]==1 ){			// 敵に対しダメージ吸収効果  //
									i = soubi_kouka_chk_sub(app,idx,196,1);
									if( i!=0 ){
										hituTmp = 1;								// ダメージ吸収効果発動
									}
								}
								if( app.btl_mst_zoku[app.btl_act_que_tbl[0]-app.btl_ply_max]==2 ){				//	敵に対しダメージ無効効果  //
									i = soubi_kouka_chk_sub(app,idx,197,1);
									if( i!=0 ){
										hituTmp = 1;								// ダメージ無効効果発動
									}
								}
								if( app.btl_mst_zoku[app.btl_act_que_tbl[0]-app.btl_ply_max]==3 ){				//	敵に対しダメージ反射効果  //
									i = soubi_kouka_chk_sub(app,idx,198,1);
									if( i!=0 ){
										hituTmp = 1;								// ダメージ反射効果発動
									}
								}
	
								if( hituTmp!=0 ){
									if( flg==002 ){						// ダメージステータスが通常(2)の場合は吸収フラグをON
										app.nor_atk_heel_flg=true;		// 攻撃時の回復フラグを ON
									}
									damage *= -1;							// ダメージの計算式が正負逆転
									flg = 000;							// エフェクト表示なし
									
								}
							}
						}
						break;
				}
				// The signed value is passed here with mode 1, unlike the first call, which used
				// the magnitude.
				damage = damage_counter_stop2(app,damage,1);						// ステータスが天使防御、天使の守りならダメージを軽減する
			}
			if( app.scr_hensu[317]==0xad && damage<0 && idx>=app.btl_ply_max){			// ククールの必殺技>双竜剣　専用時
				// btl_damage_flg is only ever set in this method, never cleared.
				app.btl_damage_flg = true;
			}
		}
		else if( damage > 0 ){															// 回復の場合
			i=soubi_kouka_chk_sub(app,sta_spe_num,128,1);				// 回復の場合はHP長符の装備チェック
			if( i!=0){
				// The bonus is a percentage: 100 healing with i = 20 becomes 120.
				damage += ((long)damage*i)/100;											// 回復値が上昇
			}
			// Here the healing value is passed unchanged with mode 1.
			damage = damage_counter_stop(app,damage,1);										// ステータスが薬ハン状態、薬草状態ならダメージを軽減する
			switch( flg ) {
				case 008 :
				case  025 :		// シブで怪我をするというやつの処理
				case  027 :		// 呪文バリヤー
				case  KEY_DIR_14 :		// ダークウェーブ
				case  KEY_DIR_15 :		// ダークスフィア
				case  KEY_DIR_18 :		// 魔道士の眼
				case  KEY_DIR_6 :		// ベギラマ姿なき者
				case  001 :		// エフェクトNONE
				case  KEY_DIR_16 :		// ダメージのみ
				case  KEY_DIR_17 :		// ダメージのみ(男勇者盗賊の鍵)
					break;
				default :
					// On such a target, healing becomes damage, and flg is left as it was.
					if( (app.btl_chr_flg2[idx]&0x100000) != 0 ){		// ^タイプ持ちには吸収
						damage *= -1;											// ダメージの計算式が正負逆転
					}
					break;
			}
		}
		
		for(i=0;i<3000;i++){
			// A slot is free when its column 0 holds -1.
			if(app.req_dam_tbl[i][0]==-1){					// ダメージエフェクトが表示されるなら↓
				app.req_dam_tbl[i][0] = (short)idx;				// データ配列（ダメージを受けた敵ID）
				app.req_dam_tbl_num[i] = damage;				// データ配列（ダメージ値）
				app.req_dam_tbl[i][2]=  (short)flg;					// データ配列（ダメージ表示タイプ）
				app.req_dam_tbl[i][3] = (short)time;				// データ配列（ダメージの描画や処理にかかるカウント数）
				// Column 6 holds a copy of the duration in column 3, and the two are updated
				// together below.
				app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];		// データ配列（ダメージの描画や処理にかかるカウント数）
				// The wait is the caller's wait plus the target's btl_req_wait_time, and its sign
				// is interpreted below.
				app.req_dam_tbl[i][4] = (short)(wait+app.btl_req_wait_time[idx]);	// データ配列（ダメージ表示前の待機時間を延長する場合）
				app.req_dam_tbl[i][5] = app.dam_draw_position;			// データ配列（ダメージの表示位置）
				app.req_dam_tbl[i][1] = (short)sta_spe_num;				// データ配列（ダメージを与えた敵ID）
				app.req_dam_tbl[i][7] = 0;							// データ配列（ディレイカウンター）
				// In auto battle, a wait of zero or more becomes 0 and a negative one becomes half
				// its size (-10 gives 5). Otherwise only the sign is dropped (-10 gives 10), and
				// number splitting is done only in this mode.
				if( app.btl_auto_flg ){
					if( app.req_dam_tbl[i][4]>=0 ){
						app.req_dam_tbl[i][4] = 0;
					}
					else{
						app.req_dam_tbl[i][4] /= -2;
					}
				}
				else{
					if( app.req_dam_tbl[i][4]<0 ){
						app.req_dam_tbl[i][4] *= -1;
					}
					hituTmp=damage_bunkai_set(app,i,damage);			// 数値分割する場合には情報セット
					// When damage_bunkai_set returns 4 or more, the duration grows by that value
					// minus 2; for example, 5 adds 3 counts.
					if( hituTmp>=4 ){
						app.req_dam_tbl[i][3] += (short)(hituTmp-2);
						app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];	
					}
				}
				// dam_req_idx_max holds one past the highest slot ever filled, and it only grows
				// here.
				if( app.dam_req_idx_max<(i+1) ){				// データ配列（ダメージエフェクトidx） 
					app.dam_req_idx_max = (short)(i+1); 			// idx+1で次を指し進める
				}
				break;
			}
		}
		return damage;
	}
}
