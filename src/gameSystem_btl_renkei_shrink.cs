/*
 * Handles three battle effects: it queues damage popups for party members who join a linked attack
 * on a target, it removes the float and shrink offsets stored for a character model, and it
 * applies the shrink status. renkei_dam_set uses per-character flags to pick who joins and whether
 * each hit or crit, and it advances the shared popup position app.dam_draw_position. Both reset
 * methods map a character index to a model slot and subtract that character's stored offset.
 * btl_mini_dat_set sets the status counter and speed-down flags, then shrinks the character by an
 * animated request or at once; in some area layouts it also shrinks the character in area plus
 * three.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using Object=UnityEngine.Object;

//変態システム♪

public partial class gameSystem{


//*************************************************
//連携ダメージテーブル設定
//*************************************************
int renkei_dam_set( GameLib app, int tag )
{
	int  i,j, cnt;
	int  hit_flg = 0, d_num;
	long damage;
	long damage_bk;
	long buff;
	
	app.dam_draw_position = 1;
	
	d_num = KEY_DIR_8;
	// With status viewing on and auto battle off, popup slot numbering starts at 8 instead of
	// KEY_DIR_8.
	if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg ){ d_num = 8; }			//キャラステータス閲覧設定
	
	for( i = 0; i < app.btl_ply_max; i++ ){
		// Only party members with flag bit 0x80000 who target tag join. The acting character at
		// the head of the action queue is skipped.
		if( ( app.btl_chr_flg2[i] & 0x80000 ) != 0 && app.renkei_atk_chr_idx[i] == tag && i != app.btl_act_que_tbl[0] ){
			/////////////////////////////////////////////
			cnt = 1;
			
			damage = btl_damage_get( app, i, tag, 0 );		//通常攻撃は0
			
			buff = soubi_kouka_chk( app, i, 101 );				//威嚇の太刀補正
			// buff is a percent bonus: damage 200 with buff 50 becomes 200 + 100 = 300.
			if( buff != 0 ){ damage += ( damage * buff ) / 100; }
			
			if( damage != 0 ){
				//普通攻撃はここでバックアタック・士気による補正をかける
				damage -= damage / 4;
				damage = nor_atk_dam_chk_chk( app, i, tag, damage );
			}
			
			// A miss forces 0. A hit is raised to at least 1 and makes the method return 1.
			if( !app.renkei_atk_hit_flg[i] ){
				damage = 0;
			}else{
				if( damage <= 0 ){ damage = 1; }
				hit_flg = 1;
			}
			
			buff = 2;								//ダメージ変更タイプ（攻撃 = 2)
			
			if( app.renkei_atk_clr_flg[i] ){ buff = 6; }	//クリティカル（ダメージ2倍）
			
			damage_bk = damage;
			
			for( j = 0; j < cnt; j++ ){
				// Damage is negated and drawn as type 2 (attack) or 6 (critical). Any nonzero
				// result adds to the acting character's combo count.
				damage = dam_draw_req_sub( app, tag, damage * -1, d_num, (int)buff );
				if( damage != 0L ){ skl_combo_num_add( app, app.btl_act_que_tbl[0] ); }			//コンボ変数加算
				
				if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg ){ d_num += KEY_DIR_SC_UP; }//キャラステータス閲覧設定
				else{ d_num += 8; }
				
				app.dam_draw_position ++;
				// The position runs 1 to 6 and then wraps: 6 increments to 7, which resets to 0.
				if( app.dam_draw_position >= 7 ){ app.dam_draw_position = 0; }
				
				// Restores the original amount so each repeat draws the same value. With cnt at 1
				// the loop runs once.
				damage = damage_bk;
			}
			/////////////////////////////////////////////
		}
	}
	
	return hit_flg;
}

void btl_fuyuu_pos_reset( GameLib app, int chr_idx )
{
	int  t_num;
	Vector3  tm_mvd;
	int  num;
	
	// Party members use the slot stored at scr_hensu[1050 + area] and reset object 118 + slot.
	// Enemies use 8 + enemy index and reset object 126 + enemy index.
	t_num = app.scr_hensu[1050 + app.btl_chr_area[chr_idx] ];
	if( chr_idx < app.btl_ply_max ){
		num = t_num;
		GSYS.cobj_data_obj[118 + t_num].transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
	}else{
		num = 8 + ( chr_idx - app.btl_ply_max );
		GSYS.cobj_data_obj[126 + ( chr_idx - app.btl_ply_max )].transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
	}
	
	tm_mvd = GSYS.cobj_data_obj[num].transform.position;	//モデルの座標取得
	
	tm_mvd.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
	
	GSYS.cobj_data_obj[num].transform.position = tm_mvd;	//モデルの座標を戻す
	
	// Clearing the offset stops a second call from lowering the model again.
	app.kp_add_fuyuu_ofs_y[chr_idx] = 0.0f;
}

//縮小用
void btl_mini_pos_reset( GameLib app, int chr_idx )
{
	Vector3  tm_mvd;
	int  num;
	int  t_num;
	
	t_num = app.scr_hensu[1050 + app.btl_chr_area[chr_idx] ];
	
	if( chr_idx < app.btl_ply_max ){
		num = t_num;
		// Party members in slot 6 or higher also get scale_pow set to 0.
		if( app.scr_hensu[1050 + app.btl_chr_area[chr_idx] ] >= 6 ){//セリフの重なり対応
			app.scale_pow = 0;
		}
	}else{
		num = 8 + ( chr_idx - app.btl_ply_max );
	}
	
	tm_mvd = GSYS.cobj_data_obj[num].transform.position;	//モデルの座標取得
	// Only x is restored here, and the stored x offset is left in place.
	tm_mvd.x -= app.kp_add_mini_ofs_x[chr_idx];
	
	GSYS.cobj_data_obj[num].transform.position = tm_mvd;	//モデルの座標を戻す
}

//*************************************************
//縮小設定
//*************************************************
void  btl_mini_dat_set( GameLib app, int idx, int mode )
{
	int  num;
	int  t_num;
	
	num = 60;
	// num goes to every scale request below: 60 normally, 6 in auto battle.
	if( app.btl_auto_flg ){ num = 6; }
	
	// Mode 0 sets the counter to 3 and logs a message, which depends on whether the actor is an
	// enemy. Other modes set 99, log nothing and rescale at once.
	if( mode == 0 ){
		stat_counter_set( app, idx, KEY_DIR_13, 3, 3 );		// こら
		
		if( japan ){
			if( app.btl_act_que_tbl[0] >= app.btl_ply_max ){
				btl_msg_log_set( app, "体が小さくなってしまった・・・", "", 60 );
			}else{
				btl_msg_log_set( app, "体を小さくさせた", "", 60 );
			}
		}else{
			if( app.btl_act_que_tbl[0] >= app.btl_ply_max ){
				btl_msg_log_set( app, "Shrunk down...", "", 60 );
			}else{
				btl_msg_log_set( app, "Shrunk down!", "", 60 );
			}
		}
	}else{
		stat_counter_set( app, idx, KEY_DIR_13, 99, 99 );		// こら
	}
	
	// Sets bits 30 and 25 together.
	btl_chr_flg_set2( app, idx, ( 1 << 30 ) + (  1 << 25 ) );		//待機速度減少・超減少
	
	//セリフの重なり対応
	if( idx < app.btl_ply_max && app.scr_hensu[1050 + app.btl_chr_area[idx] ] >= 6 ){
		app.scale_pow = 0;
	}
	
	if( mode == 0 ){
		if( btl_vector_flg_chk( app, idx ) == 0 ){
			// Monsters whose table column 1 equals 2 use factor 60 instead of 30, or 0.6 instead
			// of 0.3.
			if( idx >= app.btl_ply_max && app.monster_dat_tbl[idx - app.btl_ply_max][1] == 2 ){		//Y軸は２倍大きくしない
				btl_chr_scale_req_set( app, idx, (int)( app.btl_chr_scale_kp[idx, 0] * 60.0f ), num, 0 );
			}else{
				btl_chr_scale_req_set( app, idx, (int)( app.btl_chr_scale_kp[idx, 0] * 30.0f ), num, 0 );
			}
			
			// This applies when scr_hensu[KEY_DIR_6] is at least 95, the character is in area 0 to
			// 2, and area + 3 is occupied (not -1). In that case the character found there is
			// shrunk as well.
			if( app.scr_hensu[KEY_DIR_6] >= 95 && app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1 ){
				t_num = btl_area_chr_get( app, (int)( app.btl_chr_area[idx] + 3 ) );
				btl_chr_scale_req_set( app, t_num, (int)( app.btl_chr_scale_kp[t_num, 0] * 30.0f ), num, 0 );
			}
		}else{
			if( idx >= app.btl_ply_max && app.monster_dat_tbl[idx - app.btl_ply_max][1] == 2 ){		//Y軸は２倍大きくしない
				btl_chr_scale_req_set2( app, idx, app.btl_chr_scale_kp[idx, 0] * 0.6f * -1.0f, app.btl_chr_scale_kp[idx, 1] * 0.6f, app.btl_chr_scale[idx, 2], num, 0 );
			}else{
				btl_chr_scale_req_set2( app, idx, app.btl_chr_scale_kp[idx, 0] * 0.3f * -1.0f, app.btl_chr_scale_kp[idx, 1] * 0.3f, app.btl_chr_scale[idx, 2], num, 0 );
			}
			
			if( app.scr_hensu[KEY_DIR_6] >= 95 && app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1 ){
				t_num = btl_area_chr_get( app, (int)( app.btl_chr_area[idx] + 3 ) );
				btl_chr_scale_req_set2( app, t_num, app.btl_chr_scale_kp[idx, 0] * 0.3f * -1.0f, app.btl_chr_scale_kp[idx, 1] * 0.3f, app.btl_chr_scale[idx, 2], num, 0 );
			}
		}
	}else{
		// Multiplies the current x and y scale by 0.3, for example 1.0 becomes 0.3, and passes the
		// result to M_postScale for the character's model slot.
		app.btl_chr_scale[idx, 0] = app.btl_chr_scale[idx, 0] * 0.3f;
		app.btl_chr_scale[idx, 1] = app.btl_chr_scale[idx, 1] * 0.3f;
		M_postScale( (int)( app.scr_hensu[1050 + app.btl_chr_area[idx] ] ), app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] );
		
		if( app.scr_hensu[KEY_DIR_6] >= 95 && app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1 ){
			t_num = btl_area_chr_get( app, (int)( app.btl_chr_area[idx] + 3 ) );
			app.btl_chr_scale[t_num, 0] = app.btl_chr_scale[t_num, 0] * 0.3f;
			app.btl_chr_scale[t_num, 1] = app.btl_chr_scale[t_num, 1] * 0.3f;
			M_postScale( (int)( app.scr_hensu[1050 + (int)( app.btl_chr_area[idx] + 3 )] ), app.btl_chr_scale[t_num, 0], app.btl_chr_scale[t_num, 1], app.btl_chr_scale[t_num, 2] );
		}
	}
	
	
	
}
}
