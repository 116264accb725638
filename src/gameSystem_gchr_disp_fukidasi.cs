/*
 * Draws one character sprite per call and the speech-bubble and "!" markers above characters, and
 * keeps their animation counts and bubble timers moving. gchr_disp picks one of three paths by
 * image number: patterned objects (65 and up), map monsters (61 to 64), and event characters
 * including the player, whose pose may be swapped by script flags and equipment. All paths share
 * per-character arrays on GameLib plus app.trans_mode, shared_data.alpha_mode and
 * chr_draw_scale_half_flg, which are set just before a draw and reset after it. fukidasi_draw asks
 * check_up_ptn which bubble to show, while fukidasi_ctrl clears bubbles or counts them down.
 */
using System.Diagnostics;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug=UnityEngine.Debug;

public partial class gameSystem {

	/// <summary>
	/// Screen position is world position minus scroll plus map offsets, raised by height z/4096 and
	/// shifted by gchr_ofs; e.g. z = 8192 lifts the sprite 2 pixels. For event characters the
	/// method also changes state (facing rotation, hop toggle, falling), so calling it twice in a
	/// frame advances those effects twice.
	/// </summary>
	void gchr_disp( GameLib app, int num ) {
		// 処理速度向上のため、最初にやらないキャラの条件をチェック
		if( (app.gchr_flg[num] & 32) == 0 && app.gchr_image_num[num] != 0 ) {
			// Position (0,0) serves as the hidden marker, so a character placed exactly at the map
			// origin is never drawn.
			if( app.gchr_x[num] == 0 && app.gchr_y[num] == 0 ) {
				// 画面外
				return;
			}
			if( (app.gchr_flg[num] & 256) != 0 ) {
				// キーボタン押下時は、キャラを点滅させる
				if( (app.sysTim & 0x01) == 0 ) {
					return; // フレームカウンタが偶数の時は表示しない
				}
			}

			// Opacity comes from the low byte of gchr_alpha; trans stays 100 except in the item
			// cases below.
			int blend = app.gchr_alpha[num] & 0xff;
			int trans = 100;

			// 画面外を描画する場合は描画先がずれそうな気がするので調整
			int view_x = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
			int view_y = app.gchr_y[num] - app.scr_y + app.map_write_ofy - screen_ofy;

			// zは高さなので,ずらす座標をプラス
			view_y -= (int)((float)app.gchr_z[num]/4096.0f);
            
			// offset座標を足したら画面内になるかも
			view_x += app.gchr_ofs_x[num];
			view_y += app.gchr_ofs_y[num];

            // Height in pixels on its own, passed to gchr_draw_chr only for the ground-reflected
            // draw.
            int g_view_y = (int)((float)app.gchr_z[num]/4096.0f);

			// エフェクトイメージ
			if( app.gchr_add_pru_cnt[num] != 0 ) {
				view_x += app.gchr_add_pru[num];
			}

			// Bit 4194304 forces a dim blend of 10 that rises with layer zoom: zoom 1.25 gives 10
			// + 50 = 60, and from zoom 1.45 up it is capped at 100.
			if( (app.gchr_flg[num] & 4194304) != 0 ) {
				blend = 10;
				// カメラを近づけた分は明るくなるように
				if( this.layer_zoom[1] >= 1.05f ) {
					blend += (int)( ( this.layer_zoom[1] - 1.0f ) * 200 );
					if( blend > 100 ) { blend = 100; } 
				}
			}

			// イメージあり
			if( app.gchr_image_num[num] >= 65 ) {
				// ptn_num selects the image sheet from chr_ptn_idx_tbl; num2 is the frame inside
				// it for the current facing and count.
				int ptn_num = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
				int num2 = chr_pat_get( app, app.gchr_image_num[num], app.gchr_muki[num], app.gchr_ptn_cnt[num] );

				if( app.gchr_image_num[num] >= 86 && app.gchr_image_num[num] <= 87 ) {
					// Tiles the frame in 60-pixel steps over the attribute size; e.g. 120 by 60
					// gives two draws at x offsets 0 and 60.
					for( int k = 0 ; k < app.gchr_atr_size_x[num] ; k+=60 ) {
						for( int l = 0 ; l < app.gchr_atr_size_y[num] ; l+=60 ) {
							gchr_draw_chr( app, ptn_num, view_x + k, view_y + l, (short)num2, blend, trans, 0, 0 );// normal
						}
					}
				} else {
					app.trans_mode = 0;
					if( app.gchr_ang[num] != 0 ) { app.trans_mode = app.gchr_ang[num]; }
					// For 74, 76, 78 and 85 the computed frames 252 and 253 become 70 and 40
					// transparency, and the frame is then replaced by one fixed pattern per image.
					switch( app.gchr_image_num[num] ) {
					case 74:
					case 76:
					case 78:
					case 85:
						trans = 100;
						if( num2 == 252 ) {
							trans = 70;
						} else if( num2 == 253 ) {
							trans = 40;
						}
						if( app.gchr_image_num[num] == 76 ) { num2 = 207; }
						else if( app.gchr_image_num[num] == 74 ) { num2 = 206; }
						else if( app.gchr_image_num[num] == 78 ) { num2 = 208; }
						else if( app.gchr_image_num[num] == 85 ) { num2 = 214; }
						break;
					// Images 38 and 107 facing 0 are mirrored with trans_mode 4, or angle + 4 when
					// rotated, e.g. angle 2 gives 6.
					case 38:
					case 107:
						if( app.gchr_muki[num] == 0 ) {
							app.trans_mode = 4;
							if( app.gchr_ang[num] != 0 ) { app.trans_mode = (short)(app.gchr_ang[num] + 4); }
						}
						break;
					default:
						break;
					}
					gchr_draw_chr( app, ptn_num, view_x, view_y, (short)num2, blend, trans, 0, 0 );// normal
					chr_draw_scale_half_flg = 0;	// 通常サイズに描画するので拡大フラグをリセット
					app.trans_mode = 0;
				}
				// Each of gchr_blend_add_cnt extra passes redraws the same frame at
				// gchr_blend_add_num percent of blend, e.g. 50 with blend 100 gives 50; alpha_mode
				// goes back to 0 so later draws are normal.
				if( app.gchr_blend_add_cnt[num] != 0 ) {	// 加算
					shared_data.alpha_mode = 1;
					app.trans_mode = 0;
					if( app.gchr_ang[num] != 0 ) { app.trans_mode = app.gchr_ang[num]; }
					for( int j = 0 ; j < app.gchr_blend_add_cnt[num] ; j++ ) {
						gchr_draw_chr( app, ptn_num, view_x, view_y, (short)num2, app.gchr_blend_add_num[num]*blend/100, trans, 0, 0 );
					}
					app.trans_mode = 0;
					shared_data.alpha_mode = 0;
				}
			} else if( app.gchr_image_num[num] >= 61 ) {	// モンスター
				// A map_mon_put_dat row holds the graphic index in [0], with 9999 meaning empty,
				// and in [1] an animation frame in the low byte plus a flag in bits 8 to 15; e.g.
				// 0x0103 gives frame 3 with the flag set, so draw_chr_trans receives 1.
				int no = app.gchr_image_num[num] - 61;
				if( app.map_mon_put_dat[no][0] != 9999 ) {	// 有効なキャラ
					int cg_idx, ani_frame;
					int hitotsumeFlag = 0;
					cg_idx = app.map_mon_put_dat[no][0];
                    ani_frame = app.map_mon_put_dat[no][1] & 255;
                    hitotsumeFlag = app.map_mon_put_dat[no][1] & 65280;

					// Rows of map_mon_pat_tbl are indexed from graphic 14, hence cg_idx - 14;
					// frame 0 uses the plain table draw.
					short[] sp = app.map_mon_pat_tbl[cg_idx-14];
					if( ani_frame == 0 ) {
						draw_chr_tbl( app, cg_idx, view_x, view_y, sp );
					} else if( hitotsumeFlag == 0 ) {
						draw_chr_trans( app, cg_idx, view_x, view_y, sp, 8, 0 );
					} else {
						draw_chr_trans( app, cg_idx, view_x, view_y, sp, 8, 1 );
					}
				}
			} else {
				// イベントキャラ
				int ptn_num = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
				int muki = app.gchr_muki[num];
				int chrFlipFlg = 0;
				if( app.gchr_talk_flg[num] != -1 ) { muki = app.gchr_talk_flg[num]; }	// 会話中は会話時の向きを使用
				// Rotation flags turn the stored facing one step per frame, wrapping within 0 to
				// 3, so the character spins for as long as a flag stays set.
				if( (app.gchr_flg[num] & 8388608) != 0 ) {			// 回転（R）
					app.gchr_muki[num]++;
					if( app.gchr_muki[num] > 3 ) {
						app.gchr_muki[num] = 0;
					}
					muki = app.gchr_muki[num];
				}
				if( (app.gchr_flg[num] & 268435456) != 0 ) {			// 回転（L）
					app.gchr_muki[num]--;
					if( app.gchr_muki[num] < 0 ) {
						app.gchr_muki[num] = 3;
					}
					muki = app.gchr_muki[num];
				}
				// While bit 4096 is set, gchr_add_pru toggles between 0 and 3 every frame and
				// gchr_add_pru_cnt is cleared.
				if( (app.gchr_flg[num] & 4096) != 0 ) {	// はねる（画像変更）
					app.gchr_add_pru_cnt[num] = 0;
					if( app.gchr_add_pru[num] == 0 ) { app.gchr_add_pru[num] = 3; }
					else { app.gchr_add_pru[num] = 0; }
				}
				// The sign bit starts a fall; gchr_old_z packs kind * 10 + count, e.g. 53 is kind
				// 5 with count 3, and each frame the vertical speed loses the kind's second column
				// of pyon_spd_tbl before being added to z.
				if( ( app.gchr_flg[num] & int.MinValue ) != 0 ) {
					// 落ちる処理
					int o_speed = app.gchr_old_z[num]/10;
					int time = app.gchr_old_z[num] % 10;
					app.gchr_object_z[num] -= pyon_spd_tbl[o_speed][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					// On landing z is clamped to 0; with a count left the speed restarts from
					// gchr_make_z, otherwise kind, count and the rotation add are cleared, and the
					// packed value is written back either way.
					if( app.gchr_z[num] <= 0 ) {
						// 地面についた（0以下になった）
						app.gchr_z[num] = 0;
						if( time > 0 ) {
							app.gchr_object_z[num] = app.gchr_make_z[num];
						} else {
							o_speed = time = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = o_speed*10+time;
					}
				}

				// キャラ表示
				int num2 = chr_pat_get( app, app.gchr_image_num[num], muki, app.gchr_ptn_cnt[num] );
				// For the player under these flags the body is not drawn; only when scr_flg[37] is
				// 1 is the tail (image 38 on sheet 11) drawn, mirrored when facing 0.
				if( num == app.plyIdx && app.scr_flg[37] != 0 && app.scr_hensu[299] <= 0 ) {
					// しっぽ表示
					app.trans_mode = 0;
					if( muki == 0 ) { app.trans_mode = 4; }
					if( app.scr_flg[37] == 1 ) {
						int img_ptn = 38;	// しっぽアニメーション
						ptn_num = 11;
						num2 = chr_pat_get( app, img_ptn, muki, app.gchr_ptn_cnt[num] );
						draw_chr( app, ptn_num, view_x, view_y, (short)num2, 0, 0 );
					}
					app.trans_mode = 0;
				} else {
					// out_ptn_num is the pose actually drawn; images 1 to 3 can be swapped by
					// flags 82, 74, 84 and 86 before the equipment check.
					int out_ptn_num = app.gchr_image_num[num];
					if( out_ptn_num == 1 && app.scr_flg[82] != 0 ) {
						out_ptn_num = 38;	// すわり
						ptn_num = chr_ptn_idx_tbl[out_ptn_num][1];
						num2 = chr_pat_get( app, out_ptn_num, muki, app.gchr_ptn_cnt[num] );
					} else {
						// Poses 12 and 13 leave ptn_num unchanged here, but both are below 38, so
						// the block below reloads it.
						if( ( out_ptn_num == 1 && app.image_ptn[out_ptn_num] == 46 ) || out_ptn_num == 2 ) {
							if( app.scr_flg[74] == 0 ) {
								out_ptn_num = 12;
								num2 = chr_pat_get( app, out_ptn_num, muki, app.gchr_ptn_cnt[num] );
							}
						}
						if( ( out_ptn_num == 1 && app.image_ptn[out_ptn_num] == 47 ) || out_ptn_num == 3 ) {
							if( app.scr_flg[84] == 0 ) {
								out_ptn_num = 13;
								num2 = chr_pat_get( app, out_ptn_num, muki, app.gchr_ptn_cnt[num] );
							}
						}
						if( out_ptn_num == 1 && app.scr_flg[86] != 0 ) {
							out_ptn_num = 39;
							ptn_num = chr_ptn_idx_tbl[out_ptn_num][1];
							num2 = chr_pat_get( app, out_ptn_num, muki, app.gchr_ptn_cnt[num] );
						}
					}
					// These poses switch to 11 when the sword skill is equipped, or else to 6 with
					// the shield skill, keeping pose 10; sheet and frame are then reloaded for the
					// final pose.
					if( out_ptn_num < 38 || out_ptn_num == 40
						|| ( out_ptn_num == 42 && muki == 3 ) || out_ptn_num == 48 ) {
						if( all_chr_soubi_chk( app, 224/*ソードスキル*/, 0/*装備チェック*/ ) != 0 ) {
							if( out_ptn_num != 10 ) { out_ptn_num = 11; }
						} else if( all_chr_soubi_chk( app, 225/*盾スキル*/, 0/*装備チェック*/ ) != 0 ) {
							if( out_ptn_num != 10 ) { out_ptn_num = 6; }
						}
						ptn_num = chr_ptn_idx_tbl[out_ptn_num][1];
						num2 = chr_pat_get( app, out_ptn_num, muki, app.gchr_ptn_cnt[num] );
					} else if( app.gchr_image_num[num] != out_ptn_num ) {
						ptn_num = chr_ptn_idx_tbl[out_ptn_num][1];
						num2 = chr_pat_get( app, out_ptn_num, muki, app.gchr_ptn_cnt[num] );
					}
					app.trans_mode = 0;
					if( app.gchr_ang[num] != 0 ) { app.trans_mode = app.gchr_ang[num]; }

					// Left facing is drawn by mirroring poses 1 to 60, adding 4 to any rotation
					// angle.
					if( muki == 0 && ( out_ptn_num >= 1 && out_ptn_num <= 60 ) ) {// 反転フラグ(左のみ)
						app.trans_mode = 4;
						if( app.gchr_ang[num] != 0 ) { app.trans_mode = (short)(app.gchr_ang[num] + 4); }
					}

					// Poses up to 15 use the idle frame set (image_ptn + 16) when standing on
					// their target point, or when bit 64 or 2048 is set; for the player standing
					// also needs mini_map_wait to be 0.
					if( out_ptn_num <= 15 ) {
						if( ( app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]
							&& ( app.gchr_image_num[num] != 1 || app.mini_map_wait == 0 ) )
							|| ( app.gchr_flg[num] & 2112 ) != 0 ) {
							num2 = chr_pat_get_sub( app, app.image_ptn[out_ptn_num] + 16, muki, app.gchr_ptn_cnt[num] );
						}
					}

					// These poses get a mirrored copy on the ground placed with g_view_y, unless
					// bit 1073741824 is set.
					if( ( out_ptn_num >= 1 && out_ptn_num <= 37 )
						|| out_ptn_num == 48 || out_ptn_num == 39 || out_ptn_num == 40 ) {
						if( out_ptn_num != 54
							&& ( app.gchr_flg[num] & 1073741824 ) == 0 ) {	// 反射描画を無効にする
							chrFlipFlg = 1;		// 地面に反射させて描画する
						}
					}
					chr_draw_scale_half_flg = 1;	// 拡大してもＱＶＧＡキャラサイズのまま描画する
					if( num == app.plyIdx && app.scr_flg[79] != 0 ) {
						blend = 60;
					}
					gchr_draw_chr( app, ptn_num, view_x, view_y, (short)num2, blend, trans, chrFlipFlg, g_view_y );
					if( app.gchr_blend_add_cnt[num] != 0 ) {	// 加算
						shared_data.alpha_mode = 1;
						for( int j = 0 ; j < app.gchr_blend_add_cnt[num] ; j++ ) {
							gchr_draw_chr( app, ptn_num, view_x, view_y, (short)num2, app.gchr_blend_add_num[num]*blend/100, trans, 0, 0 );
						}
						shared_data.alpha_mode = 0;
					}
					app.trans_mode = 0;
					chr_draw_scale_half_flg = 0;	// 通常サイズに描画するので拡大フラグをリセット
				}
			}
		}
    }
    /// <summary>
    /// Advances the animation count by one unless bit 32 is set, the same bit that makes gchr_disp
    /// skip the character.
    /// </summary>
    void gchr_cnt_ctrl( GameLib app, int num ) {
        if( ( app.gchr_flg[num] & 32 ) == 0 )
        {
            // ループでなく常に１進める
            gchr_ptn_add( app, num, 1 );
        }
    }

  	// ptnの加算
	void gchr_ptn_add( GameLib app, int num, int add ) {
	    // Counting is frozen by bit 32768 of the image entry or bit 64 of the character. The count
	    // runs 0 to 23 and picks one of four frames per facing as count/6; e.g. facing 2 with
	    // count 13 reads slot 8 + 2 = 10. A -1 slot wraps the count to 0, and bit 16777216 doubles
	    // the step.
	    int i = app.image_ptn[app.gchr_image_num[num]];
	    if( (i & 32768) == 0 && (app.gchr_flg[num] & 64) == 0 ) {
	        // ｶｳﾝﾄ更新可能状態
	        if( (app.gchr_flg[num] & 16777216) != 0 ) {
	            add *= 2;
	        }
            app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + add) % 24);		// カウント更新
            if( chr_ptn_tbl[app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num]*4 + app.gchr_ptn_cnt[num]/2/3] == -1 ) {
				app.gchr_ptn_cnt[num] = 0;
	        }
	    }
	}

	// gchr_control_(1,2,3)が呼ばれた様なら フキダシを表示できる様にする
	void fukidasi_ctrl( GameLib app, int mode ) {
		// Mode -1 clears every bubble and a matching stored mode clears that character's; mode 100
		// is the tick that shortens active bubbles with mode below 100, ends them once below 0,
		// and counts move counters down.
		for( int i = 0 ; i < 190 ; i++ ) {	// 全キャラ分
			if( app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1 ) {
				app.gchr_fuk[i] = -1;
				app.gchr_fuk_move_cnt[i] = 0;
			} else if( mode == 100 && app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100 ) {
				// gchr_control持続カウント
				if( (short)(app.gchr_fuk_mode[i] & 0xff) != 254 && (short)(app.gchr_fuk_mode[i] & 0xff) != 253 ) {	// 254と253は永久持続
					app.gchr_fuk_mode[i]--;
					if( app.gchr_fuk_mode[i] < 0 ) {
						// 持続終了
						app.gchr_fuk_mode[i] = -1;
						app.gchr_fuk[i] = -1;
					}
				}
				if( app.gchr_fuk_move_cnt[i] > 0 ) {
					app.gchr_fuk_move_cnt[i]--;
				}
			}
		}
	}
	//吹き出し
	void fukidasi_draw( GameLib app ) {
		int i, j, k, sx, sy, cnt;
		// pt maps the move counter to arrow frames 0 to 3, ofs gives per-frame offsets with frame
		// 2 raised 4 pixels, and arrowNumTbl alternates frames 3 and 4 once settled; patterns are
		// 132 + frame.
		int[] pt = { 0, 1, 2, 3 };
		int[][] ofs = { new int[2], new int[2], new int[]{ 0, 4 }, new int[2], new int[2] };
		int[] arrowNumTbl = { 3, 4, 3, 2 };

		//サイン
		for( i = app.eveChrCnt-1 ; i >= 0 ; i-- ) {		// 逆順から描画
            if( gchr_chk_life( app, i ) && chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0 ) && (app.gchr_flg[i] & 32) == 0 ) {
				if( app.gchr_image_num[i] != 0 ) {	// 何も表示してないキャラも除外
					// 吹き出し
					k = check_up_ptn( app, i );
					if( k != -1 ) {
						sx = app.gchr_x[i] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx + 3;
						sy = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
						sy -= (int)((float)app.gchr_z[i]/4096.0f);	// zは高さなので,ずらす座標をプラス

						cnt = 0;
						if( app.gchr_fuk_move_cnt[i] > 0 ) {
							// While moving, counter 12 shows frame 0, 5 shows frame 2 and 1 to 3
							// show frame 3; the bubble picture appears once the arrow reaches
							// frame 3 or the counter is 0.
							j = pt[ 3 - app.gchr_fuk_move_cnt[i]/4 % 4 ];
							draw_ptn( app, 132 + j,
								(int)(sx - ofs[j][0]),
								(int)(sy - 60 - cnt - ofs[j][1]) );
						} else {
							j = arrowNumTbl[ app.sysTim/4 % 2 ];
							draw_ptn( app, 132 + j,
								(int)(sx - ofs[j][0]),
								(int)(sy - 60 - cnt - ofs[j][1]) );
						}

						if( j >= 3 || app.gchr_fuk_move_cnt[i] == 0 ) {
							// Row k-1 gives the picture; a second column other than -1 makes it
							// alternate between both columns every 4 frames.
							j = hukidasi_ptn_tbl[k-1,0];
							if( hukidasi_ptn_tbl[k-1,1] != -1 ) {
								j = hukidasi_ptn_tbl[k-1,app.sysTim/4%2];
							}
							draw_ptn( app, j, sx+1, sy - 60 - cnt );
						}
					}
				}
				// Within 120 units of the player the "!" counter starts at 12, counts down, then
				// parks at -1 so the pop-in plays once; leaving range resets it to 0 so it replays
				// on the next approach.
				if( (app.gchr_flg[i] & 2097152 ) != 0 )
					 {
					if(get_distance(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.gchr_x[i],app.gchr_y[i])<120) {
						if( app.gchr_fuk_move_cnt[i] == 0 ) {
							app.gchr_fuk_move_cnt[i] = 12;
						} else if( app.gchr_fuk_move_cnt[i] > 0 ) {
							app.gchr_fuk_move_cnt[i]--;
							if( app.gchr_fuk_move_cnt[i] == 0 ) app.gchr_fuk_move_cnt[i] = -1;
						}
						sx = app.gchr_x[i] - app.scr_x +
							 app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
						sy = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
						sy -= (int)((float)app.gchr_z[i]/4096.0f);	// zは高さなので,ずらす座標をプラス

						if( app.gchr_fuk_move_cnt[i] > 0 ) {
							j = pt[ 3 - app.gchr_fuk_move_cnt[i]/4 % 4 ];
							draw_ptn(
								app,132 + j,
								sx - ofs[j][0],
								sy - 60 - ofs[j][1]
							);
						} else {
							j = arrowNumTbl[ app.sysTim/4 % 2 ];
							draw_ptn(
								app,132 + j,
								sx - ofs[j][0],
								sy - 60 - ofs[j][1]
							);
						}

						if( j >= 3 || app.gchr_fuk_move_cnt[i] <= 0 ) {
							draw_ptn( app, 137/*！マーク*/, sx, sy - 60 );
						}
					} else {
						app.gchr_fuk_move_cnt[i] = 0;
					}
				}
			}
		}
	}

	// 絵文字のチェック 表示番号を取得　-1のときは表示しない
	int check_up_ptn( GameLib app, int chr_num ) {
		// Priority rises through three sources: the event number reads scr_hensu[60 + eve], e.g.
		// eve 3 reads scr_hensu[63], with 0 meaning none; a script-set gchr_fuk overrides it; the
		// character matching gchr_rinsetu_idx gets bubble 1.
		int rc = -1;
		if( chr_num >= 0 ) {
			if( app.gchr_eve[chr_num] != 0 ) {
				rc = app.scr_hensu[61+app.gchr_eve[chr_num]-1];
				if( rc == 0 ) {
					rc = -1;
				}
			}
			if( app.gchr_fuk[chr_num] != -1 ) {
				// スクリプトでセットするやつ
				rc = app.gchr_fuk[chr_num];
			}
			if( gchr_rinsetu_idx == chr_num ) {
				rc = 1;
			}
		}
		return rc;
	}

	// --------------------------------------------------
	// 図形の表示状態のデータ．
	// --------------------------------------------------


	// --------------------------------------------------
	// 共通の作業エリア． 
	// --------------------------------------------------

	// -- 描画用に共通化されたワーク．

	int[,] hukidasi_ptn_tbl;
	// Hops {upward speed, speed lost per frame} by kind (gchr_old_z / 10; row 5 is the leader
	// swap hop of gameSystem_gctrl_player_main.cs, which must still be in the air on its 7th frame): one plain hop for all.
	int[][] pyon_spd_tbl = { new int[] { 12, 2 }, new int[] { 12, 2 }, new int[] { 12, 2 }, new int[] { 12, 2 }, new int[] { 12, 2 }, new int[] { 12, 2 } };
}
