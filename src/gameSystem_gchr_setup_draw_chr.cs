/*
 * Places field characters into the per-index gchr_* arrays of the GameLib and draws their sprite
 * patterns. gchr_Chara turns a map entry into a character: it scales tile coordinates by 60,
 * applies warp or continue overrides for the player index, fills every state array, and then
 * branches on image and char_type to register treasure boxes, warp/monster/object markers, special
 * or moving-floor characters, before finishing with gchr_hig_get. Treasure box open state is kept
 * as bits in scr_hensu word pairs found through tbx_open_hen_idx_get. Drawing resolves a pattern
 * through chr_pat_get, and gchr_draw_chr then picks draw_chr or draw_chr_alpha. top_draw_chr_req
 * queues up to two draws for top_draw_chr_disp to replay later, and top_draw_chr_init must reset
 * that queue or later requests are dropped.
 */
using UnityEngine;
using UnityEngine.UI;

/*
	ゲーム本編
*/
	
public partial class gameSystem
{
	// Field character animations: per pattern set (image_ptn of the character's image, the
	// leader's 46 + character included, and its standing set 16 on: up to 65 for the fourth
	// hero), 4 frames per facing (right, up, left, down) of a chr_ptn pattern, -1 for a shorter
	// loop. The art is blank: every set shows pattern 0.
	private short[][] chr_ptn_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 66), i => new short[16]));

	/// <summary>
	/// Builds character slot num from one map entry; several parameters are reused for other
	/// purposes (char_str and char_def1 as collision size, char_def2 and char_spd as offsets,
	/// char_hp as gchr_spc_type, char_dam as a treasure item argument).
	/// </summary>
	private void gchr_Chara( gameSystem.GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang )
	{
		short okx, oky;
		
		int i, j, k;
		
		// Indexed by char_think minus 1, so char_think 1 to 8 picks a pair whose first value is
		// ORed into gchr_flg and second into gchr_flg2; 0 adds nothing.
		int[][] true_flg = new int[][]
		{
			new int[2] { 64 , 0 },
			new int[2] { 256 , 0 },
			new int[2] { 128 , 0 },
			new int[2] { 128 , 8 },
			new int[2] { 192 , 8 },
			new int[2] { 1 << 21, 0 },
			new int[2] { 1 << 22, 0 },
			new int[2] { 1 << 23, 0 },
		};
		
		// Slot indices of 190 or more are ignored entirely.
		if (num >= 190)return;
		k = j = i = 0;

		// Tile to 60-unit position: tile 5 becomes 300; past tile 546 the short cast wraps (547*60
		// = 32820).
		x = (short) ((int)x * 60);
		y = (short)((int)y * 60);
		
		// For the player during a warp, the map's own position and facing are saved to scr_hensu
		// 1111, 1112 and 316 before being replaced; a negative worpPosX keeps the map position,
		// and clearing worpFlg makes this happen once.
		if (num == app.plyIdx && app.worpFlg != 0)
		{
			app.scr_hensu[1111] = x;
			app.scr_hensu[1112] = y;
			app.scr_hensu[316] = muki;
			if (app.worpPosX >= 0)
			{
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = (sbyte)app.worpMuki;
			}
			if (app.worpFlg == 2)
			{
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
		}
		
		// gchr_spc stays -1 except for char_type 5; move_type 5 or 6 is turned into char_type 4
		// with move_type 1, so a non-player slot then reaches sp_chr_req below.
		app.gchr_spc[num] = -1;
		if( char_type == 5 )
		{
			app.gchr_spc[num] = move_type;
			switch( move_type )
			{
				case 5:case 6:
					char_type = 4;
					move_type = 1;
				break;
			}
		}
		
		app.gchr_eve[num] = (sbyte)char_eve;
		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;
		
		app.gchr_ofs_x[num] = 0;
		app.gchr_ofs_y[num] = 0;
		// A value above 100 is stored as a separate x offset (104 gives 4); otherwise it is added
		// to the position (30 gives x+30) before the spawn point is recorded. char_spd does the
		// same for y.
		if( char_def2 > 100 )
		{
			app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
		}
		else
		{
			x += (short)char_def2;
		}
		
		if( char_spd > 100 )
		{
			app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
		}
		else
		{
			y += (short)char_spd;
		}
		
		// okx and oky hold the spawn point; for the player a continue can replace them with saved
		// values.
		app.gchr_make_x[num] = okx = x;
		app.gchr_make_y[num] = oky = y;
		app.gchr_make_muki[num] =
		app.gchr_muki[num] = 
		app.gchr_move_muki[num] = (sbyte)muki;
		
		app.gchr_make_ang[num] =
		app.gchr_ang[num] = (sbyte)char_ang;
		
		app.gchr_move_type[num] = (sbyte)move_type;
		app.gchr_ptn_cnt[num] = 0;
		app.gchr_think_cnt[num] = 0;
		app.gchr_muki_chg[num] =
		app.gchr_act_cnt[num] = 
		app.gchr_stp_cnt[num] = (sbyte)0;
		app.gchr_old_x[num] =
		app.gchr_object_x[num] =
		app.gchr_x[num] = (short)x;
		app.gchr_old_y[num] =
		app.gchr_object_y[num] =
		app.gchr_y[num] = (short)y;
		app.gchr_char_type[num] = (sbyte)char_type;
		app.gchr_atr_type[num] = 1;
		// Collision size comes in tiles and is scaled by 60 like the position.
		app.gchr_atr_size_x[num] = char_str * 60;
		app.gchr_atr_size_y[num] = char_def1 * 60;
		
		if (char_think != 0)
		{
			app.gchr_flg[num] |= true_flg[char_think - 1][0];
			app.gchr_flg2[num] |= true_flg[char_think - 1][1];
		}

		// A low byte above 100 sets bit 30 and keeps the remainder: 150 becomes 50 with the flag;
		// a negative sbyte such as -56 reads as 200 and becomes 100.
		if( char_alp != 0 )
		{
			i = char_alp & 0xff;
			if( i > 100 )
			{
				char_alp = (sbyte)(i - 100);
				app.gchr_flg[num] |= 1073741824; // 1 << 30
			}
		}

		// 0, negatives and values over 100 become fully opaque 100, while exactly 1 becomes 0.
		if( char_alp <= 0 || char_alp > 100 )
		{
			char_alp = 100;
		}
		else if( char_alp == 1 )
		{
			char_alp = 0;
		}
		app.gchr_alpha[num] = char_alp;
		
		// Hit points start at 0 here; the player and move_type 10 to 13 get 1 further down.
		app.gchr_spc_type[num] = (sbyte)char_hp;
		app.gchr_hp[num] =
		app.gchr_hp_max[num] = (short)0;
		app.gchr_spd[num] = 12;
		app.gchr_bas_spd[num] = 8;
		app.gchr_make_z[num] =
		app.gchr_old_z[num] =
		app.gchr_object_z[num] =
		app.gchr_z[num] = 
		app.gchr_bef_z[num] = 0;
		app.gchr_add_pru[num] = 0;
		app.gchr_add_pru_cnt[num] =
		app.gchr_rot_add[num] =
		app.gchr_rot_add_frame[num] = (sbyte)0;
		app.gchr_talk_flg[num] = -1;
		app.gchr_ang_idx[num] = 0;
		app.gchr_blend_add_cnt[num] = 0;
		
		// The player slot either restores its position, spawn point and facing from scr_hensu 294
		// to 297 and 1110 when continuing, or is pushed along its facing by worpWalk.
		if( num == app.plyIdx )
		{
			app.con_mst_flg = 0;
			if( app.continue_flg != 0 )
			{
				app.gchr_old_x[num] =
				app.gchr_object_x[num] =
				app.gchr_x[num] = (short)(x = app.scr_hensu[294]);
				app.gchr_old_y[num] =
				app.gchr_object_y[num] =
				app.gchr_y[num] = (short)(y = app.scr_hensu[295]);
				okx = (short)app.scr_hensu[296];
				oky = (short)app.scr_hensu[297];
				app.gchr_make_muki[num] =
				app.gchr_muki[num] =
				app.gchr_move_muki[num] = (sbyte)( muki = (sbyte)app.scr_hensu[1110] );
				app.gchr_make_ang[num] =
				app.gchr_ang[num] = (sbyte)( char_ang = (sbyte)0 );
				app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
			}
			else
			{
				if( app.worpWalk != 0 )
				{
					// Even facings move on x with sign muki-1 (0 left, 2 right), odd facings on y
					// with sign 2-muki (1 down, 3 up); worpWalk 8 with muki 2 adds 2*60 = 120 to
					// x, and worpWalk below 4 moves nothing.
					if( ( muki &1) == 0 )
					{
						x += (short)( ( ( muki - 1 ) * (app.worpWalk / 4) ) * 60 );
						app.gchr_old_x[num] =
						app.gchr_object_x[num] =
						app.gchr_x[num] = (short)x;
					}
					else
					{
						y += (short)( ( ( 2 - muki ) * (app.worpWalk / 4) ) * 60 );
						app.gchr_old_y[num] =
						app.gchr_object_y[num] =
						app.gchr_y[num] = (short)y;
					}
				}
			}
			
			// When scr_hensu[299] is zero or negative the player position is also copied to
			// scr_hensu 251 and 252.
			if( app.scr_hensu[299] <= 0 )
			{
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			
			// Writes the final position, spawn point and facing back to the scr_hensu slots a
			// later continue reads.
			app.gchr_hp[num] = app.gchr_hp_max[num] = 1;
			app.scr_hensu[294] = x;
			app.scr_hensu[295] = y;
			app.scr_hensu[296] = app.gchr_make_x[app.plyIdx] = okx;
			app.scr_hensu[297] = app.gchr_make_y[app.plyIdx] = oky;
			app.scr_hensu[1110] = muki;
			// chara_worp receives the object position and facing only after all overrides above
			// have been applied.
			chara_worp( app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx] );
			app.gchr_flg[num] |= 24576; // 8192 + 16384
			app.gchr_atr_type[num] = 1;
			app.scr_hensu[242] = app.gchr_muki[app.plyIdx];
			
			gctrl_play_make( app, num );
		}
		else if( num == 1 && image_num == 38)
		{
			// Slot 1 with image 38 takes position and facing from world_ride_pos_get slots 0, 1
			// and 2, overwriting the spawn values too so gchr_Reset returns there.
			app.gchr_make_x[num] =
			app.gchr_old_x[num] =
			app.gchr_object_x[num] =
			app.gchr_x[num] = (short)( x = world_ride_pos_get( app, 0, 0 ) );
			app.gchr_make_y[num] =
			app.gchr_old_y[num] =
			app.gchr_object_y[num] =
			app.gchr_y[num] = (short)( y = world_ride_pos_get( app, 0, 1 ) );
			app.gchr_make_muki[num] =
			app.gchr_muki[num] =
			app.gchr_move_muki[num] = (sbyte)( muki = (sbyte)world_ride_pos_get( app, 0, 2 ) );
			app.gchr_make_ang[num] =
			app.gchr_ang[num] = (sbyte)( char_ang = (sbyte)0 );
		}
		else
		{
			i = image_num;
			// The first treasure image slot seen becomes tboxIdx, and later boxes are numbered
			// from it: k is the map's item base plus num minus tboxIdx.
			if( ( i == 65 ) || ( i == 67 ) )
			{
				if( app.tboxIdx == -1 )
				{
					app.tboxIdx = (short)num;
				}
				
				j = get_map_item_num( app, app.scr_hensu[299], app.scr_hensu[300] );
			
				k = num - (int)app.tboxIdx + j;
				j = get_map_item_cnt( app, app.scr_hensu[299], app.scr_hensu[300] );
				
				// A box counts as opened only if k is below 32, its offset is within the map's
				// item count and bit k+1 is set in the map's scr_hensu pair; otherwise its picture
				// may be swapped and it is marked with minimap type 3 instead of -1.
				if( ( k < 32 ) && ( (num - (int)app.tboxIdx) < j ) && ( sint_bit_get( app, app.scr_hensu, tbx_open_hen_idx_get( app, app.scr_hensu[299] ), 2, k + 1 ) != 0 ) )
				{
					tbx_open_set( app, (int)num );
					mini_map_point_set( app, (int)x, (int)y, (int)app.gchr_atr_size_x[num],(int) app.gchr_atr_size_y[num], -1 );
				}
				else
				{
					gameSystem.ItemTbxPicChangeTbl d = getClassItemTbxPicChangeTbl( app, num );
					if( d != null )
					{
						app.gchr_image_num[num] = (sbyte)d.picCl;
					}
					
					mini_map_point_set( app,(int)x, (int)y, (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], 3 );
				}
				
				map_item_max_add( app, (int)char_dam - 1, (int)k );
			}
			else
			{
				switch( (int)char_type )
				{
					case 12:
						mini_map_point_set( app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2 );
						break;
					case 13:
						// Assigning 2 replaces any gchr_flg2 bits set from char_think.
						app.gchr_flg2[num] = 2;
						switch( move_type )
						{
							case 0:
								// Only one warp index is kept, so the last such slot wins; monster
								// and object indices keep the lowest slot because they are
								// replaced only by a smaller num.
								app.worp_chr_idx = (short)num;
								// Bit 16 makes gchr_chk_life report these slots as not alive.
								app.gchr_flg[num] |= 16;
								app.gchr_char_type[num] = 2;
								app.gchr_move_type[num] = 1;
							break;
							case 1:
								if(  (int)app.mst_chr_idx > num )
								{
									app.mst_chr_idx = (short)num;
								}
								app.gchr_flg[num] |= 16;
								app.gchr_char_type[num] = 2;
								app.gchr_move_type[num] =  1;
							break;
							case 2:
								if(  (int)app.obj_chr_idx > num )
								{
									app.obj_chr_idx = (short)num;
								}
								app.gchr_flg[num] |= 16;
								app.gchr_char_type[num] = 2;
								app.gchr_move_type[num] =  1;
							break;
							case 3:break;
						}
						break;
					case 4:
						sp_chr_req( app, num );
						break;
					default:
						// move_type 5 becomes a moving floor, and move_type 10 to 13 gets 1 hp and
						// speed 6 in place of the defaults 12 and 8.
						if( move_type == 5 )
						{
							mov_flor_init( app, num );
						}
						else if( ( move_type >= 10 ) && ( move_type <= 13 ) )
						{
							app.gchr_hp[num] = 1;
							app.gchr_spd[num] =
							app.gchr_bas_spd[num] = 6;
						}
						break;
				}
			}
		}
		
		// Height is looked up at the final position, after every override above.
		gchr_hig_get( app, num, app.gchr_x[num], app.gchr_y[num] );
				
	}
	
	private void tbx_open_set( gameSystem.GameLib app, int num )
	{
		
		// Closed-to-open picture pairs (65 to 66, 67 to 68), ended by a -1 row that stops the
		// search.
		sbyte[][] pic_tbl = { new sbyte[2]{65, 66}, new sbyte[2]{67, 68}, new sbyte[2]{-1, 0}};
		
		int i = 0;
		sbyte op_type = 0;
		
		// A per-slot entry from getClassItemTbxPicChangeTbl takes priority; with no entry and no
		// table match, op_type stays 0 and the image becomes 0.
		gameSystem.ItemTbxPicChangeTbl c = getClassItemTbxPicChangeTbl( app, (int)num);
		if( c != null ) {
			op_type = (sbyte) c.picOp;
		} else {
			for( ;pic_tbl[i][0] != -1 ;i++ )
			{
				if( app.gchr_image_num[num] == pic_tbl[i][0] )
				{
					op_type = pic_tbl[i][1];
					break;
				}
			}
		}
		app.gchr_image_num[num] = op_type;
		app.gchr_flg[num] |= 536870912; // 1 << 29
	}
	
	/// <summary>
	/// Joins the map's two 16-bit scr_hensu words, the second as high bits: words 0x0003 then
	/// 0x0001 give 0x00010003.
	/// </summary>
	private int tbx_bit_data_get(gameSystem.GameLib app, int mapNum) {
		int i, j;
		int hen;
		hen = tbx_open_hen_idx_get(app, mapNum);
		j = 0;
		for (i = 1; i >= 0; i--) {
			j <<= 16;
			j |= (app.scr_hensu[hen + i] & 65535);
		}
		return j;
	}
	
	private int tbx_open_hen_idx_get(gameSystem.GameLib app, int map_num) {
		int res;
		// Maps 0 to 36 use pairs from 319 (map 36 uses 391 and 392); map 37 and above start again
		// at 1680.
		if (map_num < 37) {
			res = 319 + (map_num * 2);
		} else {
			res = 1680 + ((map_num - 37) * 2);
		}
		return res;
	}
	
	private bool gchr_chk_life(gameSystem.GameLib app, int num) {
		// Alive means bit 1 set and bit 16 clear, so flags 1 and 17 give true and false.
		if ((app.gchr_flg[num] & 17) == 1) {
			return true;
		} else {
			return false;
		}
	}
	
	private void gchr_Reset(gameSystem.GameLib app, int num) {
		// The hit attribute is cleared at the current object position before the slot is moved
		// back to its spawn point, position, facing and angle.
		set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num];
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num];
		app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num];
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}
	
	private void top_draw_chr_init(gameSystem.GameLib app) {
		app.top_draw_cnt = 0;
	}
	
	private void top_draw_chr_req(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode) {
		int i;
		
		// Only two entries fit; further requests are dropped until top_draw_chr_init clears the
		// count, and the current trans_mode is captured with each entry.
		if (app.top_draw_cnt < 2) {
			i = app.top_draw_cnt;
			app.top_draw_idx[i   ] = idx;
			app.top_draw_x[i     ] = x;
			app.top_draw_y[i     ] = y;
			app.top_draw_pat[i   ] = pat;
			app.top_draw_alpha[i ] = alpha;
			app.top_draw_rgb_alpha[i]  = rgb_alpha;
			app.top_draw_kage[i  ] = kage;
			app.top_draw_mode[i  ] = app.trans_mode;
			app.top_draw_img_mode[i] = (short)img_mode;
			app.top_draw_cnt++;
		}
	}
	
	/// <summary>
	/// Replays queued entries with their saved trans_mode: image mode 0 draws at half scale, mode 2
	/// at full scale, and any other mode draws pat directly through draw_ptn_sub2; trans_mode is
	/// left at 0 afterwards.
	/// </summary>
	private void top_draw_chr_disp(gameSystem.GameLib app) {
		int i;
		for (i = 0; i < app.top_draw_cnt; i++) {
			app.trans_mode = app.top_draw_mode[i];
			if (app.top_draw_alpha[i] == 100 && app.top_draw_rgb_alpha[i] == 100) {
				if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2) {
					if (app.top_draw_img_mode[i] == 0) {
						chr_draw_scale_half_flg = 1;
					}
					draw_chr(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_kage[i], 0);
					chr_draw_scale_half_flg = 0;
				} else {
					draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
				}
			} else {
				if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2) {
					if (app.top_draw_img_mode[i] == 0) {
						chr_draw_scale_half_flg = 1;
					}
					draw_chr_alpha(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], app.top_draw_kage[i], 0);
					chr_draw_scale_half_flg = 0;
				} else {
					draw_ptn_sub2(app, app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0 , app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
				}
			}
		}
		
		app.trans_mode = 0;
	}
	
	private void draw_chr_alpha(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy) {
		int dx, dy, dw, dh;
		int[] dst = new int[4];
		
		int rot_cx, rot_cy, angle;
		int rgb;
		int xx;
		int chr20 = 100;
		
		// Each pattern is six chr_ptn entries: entries 0 to 2 and 3 go to the sprite call, 4 is
		// subtracted from x and 5 from y.
		pat *= 6;
		dx = chr_ptn[pat + 0x3];
		dy = chr_ptn[pat + 0x4];
		dh = chr_ptn[pat + 0x5];
		dw = chr_ptn[pat + 0x2];
		int checkStep1 = -screen_ofx;
		int checkStep2 = app.scr_put_dot_size_x;
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
			checkStep1 = -screen_ofx - screen_width / 2;
			checkStep2 = app.scr_put_dot_size_x + screen_width / 2;
		}
		// Horizontal culling only: with checkStep2 480 and a left edge of 470, a width of 32 is
		// clipped to 10, while a left edge of 490 gives -10 and returns. Zoom widens both limits
		// by half a screen.
		if (x - dy + dw > checkStep2) {
			dw = checkStep2 - (x - dy);
			if (dw <= 0) {
				return;
			}
		} else if (x - dy + dw <= checkStep1) {
			return;
		}
		
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		
		if (kage != 0) {
			// The extra pattern is drawn at 70 percent of alpha, so alpha 50 gives 35.
			int kage_alpha = (70*alpha)/100;
			draw_ptn_sub2(app, 289, (x+11)-dy, (y+36)+kage_ofy, 100, 100, 0, kage_alpha, 100, 0,0,0,0,0,0);
		}
		if (app.trans_mode == 4) {
			shared_data.sprite_hanten_flg = 1;
		}
		angle = rot_cx = rot_cy = 0;
		// The low two bits of trans_mode rotate the sprite by 90-degree steps about half its size.
		if( ( xx = (app.trans_mode & 3) ) != 0 )
		{
			dw = chr_ptn[pat + 0x2];
			angle = xx * 90;
			rot_cx = dw / 2;
			rot_cy = dx / 2;
		}
		rgb = 0;
		if( shared_data.alpha_mode == 1 )
		{
			rgb = 0x1000;
		}
		
		// Scale is 100 normally, 50 when the half flag is 1 and 30 when it is 2.
		if( chr_draw_scale_half_flg != 0 )
		{
			chr20 = 50;
			if( chr_draw_scale_half_flg == 2 )
			{
				chr20 = 30;
			}
		}
		
		SprReqSub( shared_data.all_img[idx], x - dy, y - dh, chr_ptn[pat], chr_ptn[pat+1], chr_ptn[pat+2], dx, rot_cx, rot_cy, chr20, chr20, angle, -1, rgb, alpha, rgb_alpha );
		
		// The flip flag is shared, so it is cleared after every draw.
		shared_data.sprite_hanten_flg = 0;
	}
	
	private void draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy) {
		int dx,dy,dw,dh;
		int[] dst = new int[4];
		
		pat *= 6;
		dx = chr_ptn[pat + 0x3];
		dy = chr_ptn[pat + 0x4];
		dh = chr_ptn[pat + 0x5];
		dw = chr_ptn[pat + 0x2];
		int step1 = -(screen_ofx);
		int step2 = app.scr_put_dot_size_x;
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0) {
			step1 = -screen_ofx - screen_width / 2;
			step2 = app.scr_put_dot_size_x + screen_width / 2;
		}
		// Same culling as draw_chr_alpha; the extra pattern here uses a fixed alpha of 70 and
		// offsets 9 and 34.
		if (x - dy + dw > step2) {
			dw = step2 - (x - dy);
			if (dw <= 0) {
				return;
			}
		} else if (x - dy + dw <= step1) {
			return;
		}
		
		x = x + app.scr_ofs_x;
		y = y + app.scr_ofs_y;
		
		if (kage != 0) {
			draw_ptn_sub2(app, 289, (x+9)-dy, (y+34)+kage_ofy, 100, 100, 0, 70, 100,0 ,0,0,0,0,0);
		}
		if (app.trans_mode == 4) {
			shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1) {
			IdrawImageNumCut(idx, x - dy, y - dh, chr_ptn[pat], chr_ptn[pat + 1], chr_ptn[pat + 2], dx);
		} else if (app.img_type_tbl[idx] == 2) {
			int nx = x - dy;
			int ny = y - dh;
			dst[0] = chr_ptn[pat];
			dst[1] = chr_ptn[pat + 1];
			int ndw = dw;
			int ndh = dx;
			if (nx < 0) {
				ndw += nx;
				nx = 0;
			}
			if (ny < 0) {
				ndh += ny;
				ny = 0;
			}
			if (ndw > 0 && ndh > 0) {
				dst[2] = chr_ptn[pat + 2];
				dst[3] = chr_ptn[pat + 3];
			}
		}
		
		shared_data.sprite_hanten_flg = 0;
	}
	
	private void draw_chr_trans(gameSystem.GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha) {
		int dx,dy,dw,dh;
		int[] dst = new int[4];
		
		dx = tbl[3];
		dy = tbl[4];
		dh = tbl[5];
		// flg values 1, 2, 4, 8, 16, 32 and 64 map to trans_mode 1 to 7, and anything else to 0;
		// flg 8 also sets the shared flip flag.
		if (flg == 8) {
			shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1) {
			IdrawImageNumCut(idx, x - dy, y - dh, tbl[0],tbl[1],tbl[2], dx);
		} else if (app.img_type_tbl[idx] == 2) {
			switch (flg) {
				case 1:
					app.trans_mode = 1;
					break;
				case 2:
					app.trans_mode = 2;
					break;
				case 4:
					app.trans_mode = 3;
					break;
				case 8:
					app.trans_mode = 4;
					break;
				case 16:
					app.trans_mode = 5;
					break;
				case 32:
					app.trans_mode = 6;
					break;
				case 64:
					app.trans_mode = 7;
					break;
				default :
					app.trans_mode = 0;
					break;
			}
			int nx = x - dy;
			int ny = y - dh;
			dst[0] = tbl[0];
			dst[1] = tbl[1];
			int ndw = dw = tbl[2];
			int ndh = dh = tbl[3];
			if (nx < 0) {
				ndw += nx;
				nx = 0;
			}
			if (ny < 0) {
				ndh += ny;
				ny = 0;
			}
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
				dst[2] = ndw;
				ndw = ndh;
				ndh = dst[2];
			}
			if (ndw > 0 && ndh > 0) {
				app.trans_mode = 0;
			}
		}
		shared_data.sprite_hanten_flg = 0;
	}
	
	private void draw_chr_tbl(gameSystem.GameLib app, int idx, int x, int y, short[] tbl) {
		int dx,dy,dw,dh;
		int[] dst = new int[4];
		
		dx = tbl[3];
		dy = tbl[4];
		dh = tbl[5];
		if (app.img_type_tbl[idx] == 1) {
			IdrawImageNumCut(idx, x - dy, y - dh,tbl[0],tbl[1],tbl[2], dx);
		} else if (app.img_type_tbl[idx] == 2) {
			int nx = x - dy;
			int ny = y - dh;
			dst[0] = tbl[0];
			dst[1] = tbl[1];
			int ndw = dw = tbl[2];
			int ndh = dh = tbl[3];
			if (nx < 0) {
				ndw += nx;
				nx = 0;
			}
			if (ny < 0) {
				ndh += ny;
				ny = 0;
			}
			if (ndw > 0 && ndh > 0) {
			}
		}
	}
	
	private int chr_pat_get(gameSystem.GameLib app, int chr, int muki, int cnt) {
		int res = app.image_ptn[chr];
		res = chr_pat_get_sub(app, res, muki, cnt);
		return res;
	}
	
	private int chr_pat_get_sub(gameSystem.GameLib app, int pat, int muki, int cnt) {
		if ((pat & 32768) == 0) {
			// Bit 15 marks a fixed pattern held in the low 15 bits; otherwise frames advance every
			// 6 counts, so muki 3 with cnt 14 reads column 12+2 = 14, and cnt 0 to 23 covers one
			// facing's four frames.
			pat = chr_ptn_tbl[pat][(muki*4) + ((cnt/2)/3)];
		} else {
			pat = pat & 32767;
		}
		return pat;
	}
	
	private void gchr_draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy) {
		// The plain path is taken only at full alpha and rgb_alpha with alpha_mode other than 1.
		if (alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1) {
			draw_chr(app, idx, x, y, pat, kage, kage_ofy);
		} else {
			draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
		}
	}

}
