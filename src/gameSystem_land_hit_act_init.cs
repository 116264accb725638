public partial class gameSystem {
	// All four corners per facing (0 right, 1 up, 2 left, 3 down), the leading edge first as in
	// move_point_tbl.
	sbyte[][]	 move_point_tbl2 = {
		new sbyte[] { 1, 3, 0, 2 }, new sbyte[] { 0, 1, 2, 3 }, new sbyte[] { 0, 2, 1, 3 }, new sbyte[] { 2, 3, 0, 1 },
	};
	/// <summary>
	/// Indexed by the acting character's gchr_weight % 10 in ply_act_chk; the entry is passed to
	/// chr_throw_chk as its reach.
	/// </summary>
	sbyte[]		 ply_act_kyori_tbl;

	//	壁衝突チェック
	int chr_nuru_move_chk( GameLib app, int num, int vec, int speed ){
		// Returns 0 when the move is refused or no candidate fits. Returns 1 when a candidate
		// passes, leaving nuru_xw, nuru_yw and nuru_vec at that candidate. Returns 2 when the
		// player meets a type-1 character whose image is 1 and char_atr_chk accepts it.
		int	 tmpX;
		int	 tmpY;
		int	 flg	= 0;
		int	 tmp	= 0;
		int	 stp;

		if( app.sys_save[gameSystem.KEY_DIR_14] == 0 && app.ply_next_pos_x != -1 )
			return 0;
		if( app.gchr_char_type[num] != 0 || ( app.gchr_flg[num] & 1024 ) != 0 || app.worpWalkOld > 0 )
			return 0;
		if( app.gchr_char_type[num] == 0 ){
			if( app.ply_fal_flg >= 2 || ( app.scr_hensu[4000] & 128 ) != 0 )
				return 0;
		}
		if( ( app.gchr_flg[num] & 262144 ) != 0 )
			return 0;

		// Cleared first so a refused call does not leave the direction from an earlier call.
		app.nuru_vec	= 0;
		// A speed above one cell step (60 / cel_move_cnt) starts at entry 0 of the row; a slower
		// one starts at entry 2.
		if( speed > 60 / cel_move_cnt )
			stp = 0;
		else
			stp = 2;
		while( true ){
			if( flg == 0 ){
				// Snaps the offset position down to a whole cell step. For example, if the step is
				// 15 and x plus the offset is 107, then 107 / 15 = 7 and 7 * 15 = 105.
				app.nuru_xw = (short)( ( app.gchr_x[num] + nuru_chk_tbl[vec][stp][0] ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
				app.nuru_yw = (short)( ( app.gchr_y[num] + nuru_chk_tbl[vec][stp][1] ) / ( 60 / cel_move_cnt ) * ( 60 / cel_move_cnt ) );
				app.nuru_vec= nuru_chk_tbl[vec][stp][2];
				// Entry 0 only seeds the position; the land and character checks run from entry 1
				// onward.
				if( stp > 0 ){
					if( app.gchr_move_muki[num] <= 3 ){
						tmpX	= muki_pos_get( app, 0, app.nuru_xw, app.gchr_move_muki[num], 60 / cel_move_cnt );
						tmpY	= muki_pos_get( app, 1, app.nuru_yw, app.gchr_move_muki[num], 60 / cel_move_cnt );
					} else {
						tmpX	= app.nuru_xw;
						tmpY	= app.nuru_yw;
					}
					// A nonzero land_hit_chk means the cell is open. Only then are characters on
					// it looked up.
					if( land_hit_chk( app, num, tmpX, tmpY ) != 0 ){
						flg	= squ_hit_chk( app, num, tmpX, tmpY, 0 );
						//	壁当たり・ワープ可能かどうか
						if( flg == -1 && gctrl_ex_worp_hit_chk( app, num, (short)tmpX, (short)tmpY ) == 0 ){
							return 0;
						}
						if( flg >= 0 ){
							if( app.gchr_char_type[flg] == 4 || app.scr_flg[gameSystem.KEY_DIR_1] != 0 )
								return 0;
							if( app.gchr_image_num[flg] == 1 ){
								if( app.gchr_char_type[num] == 0 && app.gchr_char_type[flg] == 1 &&
									char_atr_chk( app, app.plyIdx, app.nuru_vec, flg ) )
									return 2;
								return 0;
							} else {
								// A character whose image is not 1 is treated as no obstacle, so
								// the next entries keep being tested.
								flg	= 0;
							}
						}
					}
				}
			}
			stp++;	//	次の座標をセットする
			//	区切り(-1)に達したら判定する
			if( nuru_chk_tbl[vec][stp][0] == -1 ){
				if( nuru_chk_tbl[vec][stp][1] == -2 ){
					if( flg == 0 ){
						// A -2 marker adds a movement check in the masked direction, unless a
						// character or warp result is already held.
						flg = mov_hit_chk( app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec&3), 0 );
					}
					// A negative result, a value at or above atrWlk[1], or bit 8192 rejects this
					// group. stp++ then steps past the marker to the next group.
					if( flg < 0 || flg >= app.atrWlk[1] || ( flg & 8192 ) != 0 ){
						stp++;
						flg	= 0;
					} else {
						tmp = 1;
						break;
					}
				} else {
					//	-1で抜けた場合は壁ありにしておく
					if( flg < 0 ){
						tmp	= 1;
						break;
					}
					if( nuru_chk_tbl[vec][stp][1] == -1 ){
						//	終端ならそのまま終了
						break;
					} else {
						//	次の候補をチェックする
						stp++;
						flg = 0;
					}
				}
			}
		}
		return tmp;
	}
	//	四角い当たり判定チェック (キャラデータ上から順番に)
	int squ_hit_chk( GameLib app, int num, int x, int y, int mod ){
		// Returns the index of the first character found whose box overlaps the box at x, y, or -1
		// when none does. With mod 2 it also counts every overlap in squ_hit_cnt.
		int i,right,bottom,xw,yw,xww,yyw,yy,dispDat;
		int rtn	= -1;

		// The tested box spans x+1 to x+size-2 on each axis, so it is one pixel smaller than the
		// character on every side.
		right	= x + ( app.gchr_atr_size_x[num] - 2 );
		bottom	= y + ( app.gchr_atr_size_y[num] - 2 );
		x++;
		y++;
		dispDat	= 0;
		if( num == app.plyIdx && ( app.scr_hensu[4000] & 12 ) != 0 )
			dispDat	= 1;
		app.squ_hit_cnt = 0;
		// Scans from the highest index down, so the higher index wins when two characters overlap
		// the box. If no break happens the loop leaves i at -1.
		for( i = app.eveChrCnt - 1 ; i >= 0 ; i-- ){
			// The character itself, the acting character, the sub character and type 14 never
			// block.
			if( i == num || i == app.ply_act_num || i == app.ply_sub_num || app.gchr_char_type[i] == 14 ){
				continue;
			}
			yyw= y;
			//	シーンエリアにいる場合
			if( chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0, 0 ) &&
				//	生死チェック
				gchr_chk_life( app, i ) &&
				//	キャラ表示フラグOFF
				( app.gchr_flg[i] & 32 ) == 0 ){
				// Mode 0 ignores types 2, 9, 11 and 12. Other modes test them with a fixed 60x60
				// box from their position.
				if( mod == 0 && ( app.gchr_char_type[i] == 2 ||
									app.gchr_char_type[i] == 9 ||
									app.gchr_char_type[i] == 11 ||
									app.gchr_char_type[i] == 12 ) )
					continue;
				xww	= app.gchr_x[i];
				yw	= app.gchr_y[i];
				if( app.gchr_char_type[i] != 2 &&
					app.gchr_char_type[i] != 9 &&
					app.gchr_char_type[i] != 11 &&
					app.gchr_char_type[i] != 12 ){
					xw	= app.gchr_x[i] + ( app.gchr_atr_size_x[i] - 1 );
					yy	= app.gchr_y[i] + ( app.gchr_atr_size_y[i] - 1 );
				} else {
					xw	= app.gchr_x[i] + 59;
					yy	= app.gchr_y[i] + 59;
				}
				//	チェック対象と当たっていないならもどる
				if( x <= xw && right >= xww && yyw <= yy && bottom >= yw ){
				} else {
					continue;
				}
				if( mod == 2 ){
					if( app.squ_hit_cnt == 0 )
						rtn	= i;
					app.squ_hit_cnt++;
				} else {
					// Any mode other than 2 stops at the first overlap and returns its index.
					break;
				}
			}
		}
		if( mod == 2 )
			i	= rtn;
		return i;
	}
	/*----------------------------------------------------------------------*/
	int spc_land_hit_chk( GameLib app, int num, int x, int y ){
		int	 atr, hit;
		int flg = 0;

		//	レリーフ壁衝突チェック
		atr	= app.map_dat_height[x][y] & KEY_DIR_1;
		// A height value with every KEY_DIR_1 bit set returns 2 before the hit value is read.
		if( atr == KEY_DIR_1 ){
			return 2;
		}
		hit	= map_hit_get( app, 0, x, y, 1 );
		if( hit >= app.atrWlk[1] ){
			return 1;
		} else {
			return 0;
		}
	}
	/*----------------------------------------------------------------------*/
	int land_hit_chk( GameLib app, int num, int x, int y ){
		int	 hit, i;
		int	 flg = 0;
		int	 blk_flg	= 0;
		int	 posX, posY, posCX, posCY, cellX, cellY, mukiOfs, tmpMuki, atrX, atrY;

		// Corner offsets are size-1, so corner codes 1 to 3 land on the last pixel of the box.
		atrX	= app.gchr_atr_size_x[num] - 1;
		atrY	= app.gchr_atr_size_y[num] - 1;
		tmpMuki	= app.gchr_muki[num] & 3;
		// Tests the four corners in the order move_point_tbl2 gives for the facing. It breaks at
		// the first blocking corner, which makes i less than 4 and the result 0.
		for( i = 0 ; i < 4 ; i++ ){
			posX	= x;
			posY	= y;
			posCX	= app.gchr_x[num];
			posCY	= app.gchr_y[num];
			// Corner code 0 is the top-left and needs no offset. Code 1 adds width, 2 adds height,
			// and 3 adds both, to the target corner and to the current corner alike.
			switch( move_point_tbl2[tmpMuki][i] ){
				case 1:	posX += atrX;	posCX += atrX;				break;
				case 2:	posY += atrY;	posCY += atrY;				break;
				case 3:	posX += atrX;	posY += atrY;	posCX += atrX;	posCY += atrY;	break;
			}

			cellX	= posX / 60;
			cellY	= posY / 60;
			// A negative pixel position is tested before dividing, because integer division would
			// turn -30 / 60 into cell 0 and hide it.
			if( posX < 0 || posY < 0 || map_over_chk( app, num, cellX, cellY ) ){
				hit = app.atrWlk[1];
				break;
			}
			hit	= map_hit_get( app, num, cellX, cellY, 0 );

			// flg is set when any corner cell has all KEY_DIR_1 bits set. It stays set for the
			// later corners.
			mukiOfs	= app.map_dat_height[cellX][cellY] & KEY_DIR_1;
			if( mukiOfs == KEY_DIR_1 )
				flg	= 1;

			//	足元と移動先の高さが違う場合は壁扱いにする
			int tmpHit	= map_hit_get( app, num, posCX / 60, posCY / 60, 0 );
			// Both the current and the target cell are at or above atrWlk[KEY_DIR_9], and the
			// target height differs from the height stored for this corner, so the corner is
			// blocked.
			if( tmpHit >= app.atrWlk[KEY_DIR_9] && hit >= app.atrWlk[KEY_DIR_9] && mukiOfs != app.gchr_height[num][move_point_tbl2[tmpMuki][i]] ){
				hit	= app.atrWlk[1];
				break;
			}

			// Hits above atrWlk[KEY_DIR_8] are routed by the first bound they do not exceed:
			// atrWlk[11], then atrWlk[KEY_DIR_1], then atrWlk[KEY_DIR_5]. A negative answer from
			// the matching check clears the hit so the corner passes.
			if( ( hit > app.atrWlk[KEY_DIR_8] && mukiOfs < KEY_DIR_1 ) ){
				if( hit <= app.atrWlk[11] ){
					//	壁衝突の場合
					if( hedge_hit_chk( app, hit, move_point_tbl2[tmpMuki][i], posCX, posCY, posX, posY, cellX, cellY ) < 0 ){
						hit	= 0;
					}
				}else if( hit	<= app.atrWlk[KEY_DIR_1] ){
					//	Ｌ壁の場合は周りこめるかチェックする
					if( L_hit_chk( app, hit, move_point_tbl2[tmpMuki][i], posCX, posCY, posX, posY, cellX, cellY ) < 0 ){
						hit	= 0;
					}
				}else if( hit	<= app.atrWlk[KEY_DIR_5] ){
					// Unlike the other two checks, blk_hit_chk gets the target origin and the box
					// size instead of the corner positions.
					if( blk_hit_chk( app, hit, move_point_tbl2[tmpMuki][i], x, y, atrX, atrY, cellX, cellY ) < 0 ){
						hit	= 0;
					}
				}
			}else if( mukiOfs >= KEY_DIR_1 && toti_kaidan_chk( app, hit ) ){
				//	地形階段の場合はこれで上がれるので、0にしない
				blk_flg = 1;
			}
			if( hit >= app.atrWlk[1] ){
				break;
			}
		}
		// Reached only when all four corners pass. blk_flg takes precedence and gives 0, then flg
		// gives 2, and otherwise the result is 1.
		if( i == 4 ){
			//	地形階段のみ当たっていた場合は、まだ移動可能判定にしておく
			if( blk_flg != 0 ){
				return 0;
			} else if( flg != 0 ){
				return 2;
			} else {
				return 1;
			}
		}
		return 0;
	}
	/*----------------------------------------------------------------------*/
	//	地面にいるか
	int presence_chk( GameLib app, int num ){
		// Looks one full cell (60) ahead in the current facing.
		int x		= muki_pos_get( app, 0, app.gchr_x[num], app.gchr_muki[num], 60 );
		int y		= muki_pos_get( app, 1, app.gchr_y[num], app.gchr_muki[num], 60 );

		// Returns 1 only when the land there is open and no character overlaps it.
		if( land_hit_chk( app, num, x, y ) != 0 && squ_hit_chk( app, num, x, y, 0 ) < 0 ){
			return 1;
		}
		return 0;
	}
	/*----------------------------------------------------------------------*/
	int ply_mov_add_get( GameLib app, int pos, int spd ){
		// Clamps the size of pos to spd and keeps its sign. For example, pos -25 with spd 10 gives
		// -10, and pos 7 gives 7.
		int	 tmp	= pos;

		if( tmp < 0 )
			tmp	*= -1;
		if( tmp > spd )
			tmp	= spd;
		if( pos < 0 )
			tmp	*= -1;
		return tmp;
	}
	/*----------------------------------------------------------------------*/
	void ply_status_set( GameLib app, int pidx, int mode ){
		int PNum;

		// PNum selects the HP slot. Only 0 and 1 are written, and anything else skips the HP
		// store.
		PNum	= app.scr_hensu[269 + pidx];
		if( ( app.gchr_flg[pidx] & 1 ) != 0 ){
			if( PNum >= 0 && PNum < 2 ){
				app.scr_hensu[3718 + PNum] = app.gchr_hp[pidx];
			}
			if( pidx == app.ply_sub_num && ( app.scr_hensu[4000] & 2 ) != 0 ){
				// The sub character's position is stored only while bit 2 of scr_hensu[4000] is
				// set. Its move flag is reset at the same time.
				app.scr_hensu[3714 + pidx] = app.gchr_x[pidx];
				app.scr_hensu[3716 + pidx] = app.gchr_y[pidx];
				app.ply_sub_mov_flg	= 0;
			}
		}
	}
	/*--------------------------------------------------------------------*/
	//	影表示判定
	int gchr_shadow_disp( GameLib app, int num, int ChrX, int ChrY ){
		// Gives 1 for every character and position.
		return 1;
	}
	/*----------------------------------------------------------------------*/
	//	指定キャラが投げれるか(届くか)をチェックする
	int ply_act_chk( GameLib app, int num ){
		int	 adr, kyori, muki;
		int rtn = -1;

		// adr is 2 for character 0, 4 for character 1 and 0 for any other.
		if( num < 2 ){
			adr	= ( num + 1 ) * 2;
		} else {
			adr	= 0;
		}
		// With bits 4 and 8 both clear, results are -1 (nothing), 2, 3 or 4, and only when plyIdx
		// is 0. When those bits are clear and ply_fal_flg is 2, the function falls through and
		// returns -1.
		if( ( app.scr_hensu[4000] & 12 ) == 0 && app.ply_fal_flg != 2 ){
			if( app.plyIdx == 0 ){
				if( num == 1 ){
					kyori	= sub_deg_get( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num] );
					// Splits the angle into eight sectors with a shift of one, then pairs them
					// into four facings. For example, if the quotient is 2, then (3 & 7) / 2 = 1.
					muki	= ( ( kyori / KEY_DIR_31 + 1 ) & 7 ) / 2;
					//	距離を見て抱えるかは決める、横かどうかを見る
					if( chr_dis_get( app, app.plyIdx, num, 1 ) <= 68 ){
						int disX	= app.gchr_x[app.plyIdx] + KEY_DIR_16 - ( app.gchr_x[num] + KEY_DIR_16 );
						if( disX < 0 )
							disX	*= -1;
						// Character 1 must be within 68 by chr_dis_get and less than one cell
						// apart horizontally. The player then turns to face it.
						if( disX < 60 ){
							app.scr_hensu[4000]	&= ~2;
							rtn	= 2;
							app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)muki;
						}
					}
				} else if( app.gchr_char_type[num] != 0 ){
					rtn	= 3;
				}
				//	右向きの場合は別の判定になる
				if( app.gchr_muki[app.plyIdx] == 1 ){
					if( rtn == 2 || rtn == 3 ){
						rtn	= 4;
					}
				}
			}
		} else if( ( app.scr_hensu[4000] & 12 ) != 0 ){
			ply_status_init( app );

			//	指定キャラからの当たり判定を呼び出す
			rtn	= chr_throw_chk( app, app.ply_act_num, ply_act_kyori_tbl[ app.gchr_weight[app.ply_act_num] % 10 ], 0 );
			//	届かない場合は向き調整してみる
			if( rtn <= 0 ){
				if( app.ply_act_num >= 2 )
					rtn	= chr_throw_chk( app, app.ply_act_num, ply_act_kyori_tbl[ app.gchr_weight[app.ply_act_num] % 10 ], -(60/cel_move_cnt) );
				//	それでもダメなら足元
				if( rtn <= 0 ){
					if( app.ply_act_num == app.ply_sub_num || ( app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx ) ){
						//	爆弾を掴んだ場合と主人公の場合は足元が範囲内なら取れる
						rtn	= chr_throw_chk( app, app.ply_act_num, 0, 0 );
					}
				}
			}

			if( rtn > 0 ){
				rtn	= 5;
				// 1036 is 1024 | 8 | 4, so a success also clears both flags that led into this
				// branch.
				app.scr_hensu[4000] &= ~1036;
			} else {
				rtn	= 100;
			}
		}
		return rtn;
	}
	/*----------------------------------------------------------------------*/
	//	アクション初期化
	void ply_act_init( GameLib app, int num, int act ){
		// Added on every call, including the early returns just below.
		shared_data.syswindow_key_on_wait	+= 4;

		int	 adr, sx, sy, spd, tmp, muki;
		short	 deg;

		if( num < 2 ){
			if( act == 10 && num == app.ply_sub_num && ( app.scr_hensu[4000] & 4 ) != 0 ){
				return;
			}
			// ply_act_mov_pos holds one x, y pair per character: pair 2 and 3 for character 0,
			// pair 4 and 5 for character 1, and pair 0 and 1 for any other.
			adr	= ( num + 1 ) * 2;
			if( num == app.plyIdx && app.gchr_hp[num] == 0 )
				return;
		} else {
			adr	= 0;
		}
		app.ply_act_time_out	= 0;
		if( act == 4 ){
			app.ply_act_flg		= act;
			app.ply_act_num		= num;
			app.gchr_flg[num]	|= 64;
			app.ply_act_mov_pos[adr+1] = (short)( app.gchr_object_y[app.plyIdx] - ( app.gchr_atr_size_y[num] / 4 ) );
		} else if( act == 2 || act == 3 ){
			// Runs only when neither bit 4 nor bit 8 is set, so a second act 2 or 3 is ignored.
			// Act 2 sets bit 4 and act 3 sets bit 8.
			if( ( app.scr_hensu[4000] & 12 ) == 0 ){
				app.ply_act_flg		= act;
				app.ply_act_num		= num;
				if( act == 2 )
					app.scr_hensu[4000]	|= 4;
				else
					app.scr_hensu[4000]	|= 8;

				// Moves from the bottom centre of the character toward the player's centre x, 8
				// pixels below the player's object top, at speed 10 * KEY_DIR_18.
				sx	= app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2;
				sy	= app.gchr_object_y[num] + ( app.gchr_atr_size_y[num] - 1 );
				app.ply_act_mov_pos[adr+0]	= (short)(app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
				app.ply_act_mov_pos[adr+1]	= (short)(app.gchr_object_y[app.plyIdx] + 8);
				deg	= sub_deg_get( app, sx, sy, app.ply_act_mov_pos[adr+0], app.ply_act_mov_pos[adr+1] );
				spd	= 10;
				chr_spd_set( app, num, deg, spd * KEY_DIR_18 );
				app.ply_fmov_muki[app.plyIdx]	= app.gchr_muki[app.plyIdx];
				app.ply_fmov_muki[app.ply_sub_num]	= app.gchr_muki[app.ply_sub_num];
			}
		} else if( act == 5 || act == 10 ){
			if( shared_data.syswindow_key_on_wait < KEY_DIR_8 )
				shared_data.syswindow_key_on_wait	= KEY_DIR_8;
			snd_req_sub( app, 28, 1 );
			muki	= app.gchr_muki[app.plyIdx];
			app.throw_ofs	= 0 ;
			// Facings 1 and 3 use flag 6 with a target straight above the player. Facings 0 and 2
			// use flag 7 with a horizontal move over several steps.
			if( ( muki & 1 ) == 1 ){
				app.ply_act_flg	= 6;
				if( muki == 1 ){
					if( act == 10 ){
						app.ply_act_mov_sub[ adr + 1 ]	= (short)( app.gchr_y[app.plyIdx] - ( 60 + ( 60 / cel_move_cnt ) * 2 ) );
						app.ply_act_mov_sub[ adr + 0 ]	= app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num]	= -10;
					} else if( num == app.ply_sub_num ){
						// Measures how far the sub character's stored target is from the player.
						// If either axis is more than 8 away, the higher target and the faster
						// rise are used.
						sx	= app.ply_act_mov_pos[(num+1)*2+0] - app.gchr_x[app.plyIdx];
						sy	= app.ply_act_mov_pos[(num+1)*2+1] - app.gchr_y[app.plyIdx];
						if( sx < 0 )	sx	*= -1;
						if( sy < 0 )	sy	*= -1;
						if( sx > 8 || sy > 8 ){
							app.ply_act_mov_sub[ adr + 1 ]	= (short)( app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - ( 60 / cel_move_cnt ) );
							app.ply_act_mov_sub[ adr + 0 ]	= app.gchr_x[app.plyIdx];
							app.gchr_spd_y[num]	= -10;
						} else {
							app.ply_act_mov_sub[ adr + 0 ]	= app.gchr_x[app.plyIdx];
							app.ply_act_mov_sub[ adr + 1 ]	= (short)( app.gchr_y[app.plyIdx] - ( 60 / cel_move_cnt ) );
							app.gchr_spd_y[num]	= -5;
						}
					} else {
						app.ply_act_mov_sub[ adr + 1 ]	= (short)( app.gchr_y[app.plyIdx] - ( 2 * 60 ) - (60/cel_move_cnt) );
						app.ply_act_mov_sub[ adr + 0 ]	= app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num]	= -10;
					}
				//	左向きのみ
				} else if( muki == 3 ){
					app.ply_act_mov_sub[ adr + 0 ]	= app.gchr_x[app.plyIdx];
					app.ply_act_mov_sub[ adr + 1 ]	= (short)( app.gchr_y[app.plyIdx] - ( 60 / cel_move_cnt ) );
					app.gchr_spd_y[num]	= -5;
				}
			} else {
				// Saved before the move so the vertical gap between the player and the carried
				// character can be used later.
				app.throw_ofs	= app.gchr_y[app.plyIdx] - app.gchr_y[num];
				app.ply_act_flg	= 7;
				app.ply_act_ach_cnt	= 0;
				if( num == app.plyIdx ){
					app.ply_act_ach_max	= 4;
				} else {
					sx	= app.gchr_x[num] - app.ply_act_mov_pos[adr+0];
					if( sx < 0 ) sx	*= -1;
					// Converts the horizontal gap into whole cells to pick the step count. For
					// example, 200 pixels gives 3 cells, so the count is 6.
					sx	/= 60;
					app.ply_act_ach_max	= 5;
					if( sx >= 4 ){
						app.ply_act_ach_max	= 7;
					} else if( sx >= 3 ){
						app.ply_act_ach_max	= 6;
					}
				}
				//	目的地に着くまでの移動時間を、敵・主人公間の距離により変える
				app.gchr_spd_x[num]	= (short)( ( app.ply_act_mov_pos[adr+0] - app.gchr_object_x[app.plyIdx] ) / app.ply_act_ach_max );
			}
		} else if( act == 9 ){
			app.ply_act_flg		= act;
		} else if( act == 8 ){
			//	主人公をチェンジする
			tmp	= app.scr_hensu[269 + app.ply_sub_num];
			app.scr_hensu[4000]	|= 2;
			// Packs the low six bits of scr_hensu[299] above the value of scr_hensu[300]. For
			// example, 5 and 1 give (5 << 2) | 1 = 21. Both characters get the same value.
			app.scr_hensu[3730 + app.plyIdx]	= (short)(
					( ( app.scr_hensu[299] & 0x3f ) << 2 )
					| app.scr_hensu[300]
				);
			app.scr_hensu[3730 + app.ply_sub_num]	= app.scr_hensu[3730 + app.plyIdx];

			if( tmp >= 0 && tmp < 2 ){
				app.scr_hensu[3718 + tmp] = app.gchr_hp[app.ply_sub_num];
			}
			app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
			app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
		} else if( act >= 11 && act <= KEY_DIR_SC_DN ){
			// Repeating the same action on the same character does nothing, so an action already
			// running is not restarted.
			if( num != app.ply_act_num || app.ply_act_flg != act ){
				//	入力ロック
				shared_data.sys_key_req_wait	= KEY_DIR_1;
				//	SE
				if( num < 2 && app.ply_act_flg == 11 ){
					if( num != app.ply_act_num ){
						app.scr_hensu[4000]	|= 4096;
					}
				} else {
					snd_req_sub( app, 24, 1 );
				}

				app.ply_act_mov_pos[adr+0]	= app.chr_eve_pos_x;
				app.ply_act_mov_pos[adr+1]	= app.chr_eve_pos_y;
				// Uses ply_act_flg before it is overwritten below. The joining character heads to
				// its own fall position, and the shared event position is moved there too.
				if( num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num ){
					app.chr_eve_pos_x	= app.ply_act_mov_pos[adr+0]	= app.chr_eve_pos_fall_x[num];
					app.chr_eve_pos_y	= app.ply_act_mov_pos[adr+1]	= app.chr_eve_pos_fall_y[num];
				}
				app.ply_act_flg		= act;
				deg	= sub_deg_get( app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y );
				chr_spd_set( app, num, deg, ( 60 / cel_move_cnt ) * KEY_DIR_18 );

				app.draw_chr_zoom	= 100;
				app.draw_chr_zoom_fall[0]	= app.draw_chr_zoom_fall[1]	= 100;
				//	表示持ち上がり量
				app.draw_fall_line	= 0;
				app.draw_fall_line_fall[0]	= app.draw_fall_line_fall[1]	= 0;

				app.chr_eve_fal_siz	= -1;
				app.inhala_dis	= 100;
				// Without bit 4096, the previous acting character is remembered only when bit 8 is
				// set, and -1 is stored otherwise. With bit 4096, only a character other than the
				// player replaces ply_act_num, and for the player only bit 32 is set.
				if( ( app.scr_hensu[4000] & 4096 ) == 0 ){
					if( ( app.scr_hensu[4000] & 8 ) != 0 ){
						app.old_ply_act_num	= app.ply_act_num;
					} else {
						app.old_ply_act_num	= -1;
					}
					app.ply_act_num	= num;
					app.scr_hensu[4000]	|= 32;
				} else {
					if( num != app.plyIdx ){
						app.ply_act_num	= num;
					} else {
						app.scr_hensu[4000]	|= 32;
					}
				}
			}
		}
	}
}
