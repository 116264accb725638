public partial class gameSystem
{

	// Per monster image (0-2): the touch area's x and y offset, width and height added, and the y
	// offset of a giant one.
	private short[][]				btl_mon_tap_aera_ofs_tbl = { new short[5], new short[5], new short[5] };
	/// <summary>
	/// Applies random status ailments to character idx from a pool of five (cases 0-4). Mode 1
	/// draws from the first three, mode 2 from the first four, and mode 3 from all five with two
	/// picks. Any other mode draws once from all five. The flg array stops a case from being picked
	/// twice, so the re-roll loop always ends, since at most two picks come from a pool of three or
	/// more. All effects appear at the position that efe_pos_set stores once before the loop.
	/// </summary>
	private void rand_ijyou_set( GameLib app, int idx, int mode, int wait )
	{
		int		i;
		int		num, max, cnt, mode_max;
		bool[]	flg = new bool[ 5 ];
	
		for( i = 0; i < flg.Length; i++ )	flg[i] = false;
		
		max = 5;
		mode_max = 1;
		
		if( mode == 1 )		max = 3;
		if( mode == 2 )		max = 4;
		if( mode == 3 )
		{
			max = 5;
			mode_max = 2;
		}
		
		num = 0;
		i = idx;
		// Fills app.efe_pos, which every effect_request2 call below reads.
		efe_pos_set( app, idx, 0 );

		cnt = 0;
		do
		{
			do
			{
				// Re-rolls until an unpicked case comes up. In mode 1, for example, num stays in
				// 0-2.
				num = (int) ( srnd( app ) %max );
			}while( flg[ num ] == true );

			// Cleared before each pick so that a hit from the previous pick cannot make this pick
			// look successful; btl_status_set is what sets it again.
			app.attack_hit_flg = false;

			switch( num )
			{
				case	0:
					btl_status_set( app, i, 10, 100 );
					// The counter, effect and follow-up effect only run when the ailment actually
					// took hold.
					if( app.attack_hit_flg == true )
					{
						stat_counter_set( app, i, 2, 3, 3 );
						effect_request2( 11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, (btl_efe_size_get(app, i)), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f) );
						sub_chr_effect_req_chk2( app, 11, app.btl_act_que_tbl[0], i, wait, 1, 1 );
					}
					
					break;
				case	1:
					btl_status_set( app, i, 11, 100 );
					if( app.attack_hit_flg == true )
					{
						stat_counter_set( app, i, 4, 3, 3 );
						effect_request2( 14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, (btl_efe_size_get(app, i)), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f) );
						sub_chr_effect_req_chk2( app, 14, app.btl_act_que_tbl[0], i, wait, 1, 1 );
					}
					
					break;
				case	2:
					btl_status_set( app, i, 9, 100 );
					if( app.attack_hit_flg == true )
					{
						stat_counter_set( app, i, 1, 3, 3 );
						effect_request2( 10, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, (btl_efe_size_get(app, i)), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f) );
						sub_chr_effect_req_chk2( app, 10, app.btl_act_que_tbl[0], i, wait, 1, 1 );
					}
					
					break;
				case	3:
					btl_status_set( app, i, KEY_DIR_SC_UP, 100 );
					if( app.attack_hit_flg == true )
					{
						stat_counter_set( app, i, 6, 3, 3 );
						effect_request2( KEY_DIR_2, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, (btl_efe_size_get(app, i)), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f) );
						sub_chr_effect_req_chk2( app, KEY_DIR_2, app.btl_act_que_tbl[0], i, wait, 1, 1 );
					}
					
					break;
				case	4:
					// Records whether bit 8192 was set before btl_status_set runs, because the
					// call may change it.
					bool	fuuin = false;
					if( btl_stat_chk(app, i, 8192) != 0 )
					{
						fuuin = true;
					}
					btl_status_set( app, i, KEY_DIR_SC_DN, 100 );
					if( app.attack_hit_flg == true )
					{
						// Bit 0x08000000 is only added when bit 8192 was not already present
						// before this hit.
						if( fuuin == false )			app.btl_chr_flg[i] |= 0x08000000;
						stat_counter_set( app, i, KEY_DIR_18, 3, 3 );
						effect_request2( KEY_DIR_SC_DN, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], i + 1, wait, (btl_efe_size_get(app, i)), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f) );
						sub_chr_effect_req_chk2( app, KEY_DIR_SC_DN, app.btl_act_que_tbl[0], i, wait, 1, 1 );
					}
					
					break;
			}
	
			// Marked even when the ailment missed, so a missed case is not tried again in mode 3.
			flg[ num ] = true;
	
			cnt++;
		}while( cnt < mode_max );

		return;
	}
	/// <summary>
	/// Shows msg followed by msg2 on the main log line. A positive time gets 10 extra counts, so
	/// time 30 gives btl_msg_log_time 40, and moji_time is always set to time + 10. A time of 0
	/// leaves the line hidden.
	/// </summary>
	private void btl_msg_log_set( GameLib app, string msg, string msg2, int time )
	{
		app.btl_msg_log_tbl = string.Format("{0}{1}", msg, msg2);
		// Truncated to short, so only values that fit in a short are shown as given.
		app.btl_msg_log_time = (short)time;

		if( time > 0 )		app.btl_msg_log_time += 10;
		// A plain message replaces any skill message, so the main line falls back to text style 0
		// in btl_msg_log_draw.
		app.btl_skl_msg_flg = false;
		app.moji_time = time + 10;

		return;
	}
	/// <summary>
	/// In auto battle, wipes both lines and shows msg on the main line. Otherwise it writes only
	/// the second line and leaves the main line untouched.
	/// </summary>
	private void btl_msg_log_set2( GameLib app, string msg, int time )
	{
		if( app.btl_auto_flg )
		{
			btl_msg_log_clear( app );
			btl_msg_log_set( app, msg, string.Empty, time );
		}
		else
		{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			
			if( time > 0 )		app.btl_msg_log_time2 += 10;
			// Stores time + 10 in moji_time; the write back to the parameter has no further
			// effect. With time 0 the second line stays hidden, but moji_time still becomes 10.
			app.moji_time = time += 10;
		}

		return;
	}
	/// <summary>
	/// Counts down both log timers once per call and blanks each line's text when its timer reaches
	/// zero. Timers already at zero stay there.
	/// </summary>
	private void btl_msg_log_ctrl( GameLib app )
	{
		if( app.btl_msg_log_time > 0 )
		{
			app.btl_msg_log_time--;
			if( app.btl_msg_log_time == 0 )
			{
				app.btl_msg_log_tbl = string.Empty;
				// Clearing the skill flag with the text keeps the next message from inheriting
				// text style 6.
				app.btl_skl_msg_flg = false;
			}
		}
		if( app.btl_msg_log_time2 > 0 )
		{
			app.btl_msg_log_time2--;
			if( app.btl_msg_log_time2 == 0 )
			{
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}

		return;
	}

	/// <summary>
	/// Draws a half-transparent band that is KEY_DIR_14 tall for each visible log line, spanning
	/// from -screen_ofx to 960 + screen_ofx so that it covers both screen margins. The visible
	/// lines are drawn centred at x 480.
	/// </summary>
	private void btl_msg_log_draw( GameLib app )
	{
		int		i;
		int		draw_size = 0;
		int		x;
		int		ty;
		x = -screen_ofx;
		if( app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0 )
		{
			if( app.btl_msg_log_time != 0 )	draw_size += KEY_DIR_14;
			if( app.btl_msg_log_time2 != 0 )	draw_size += KEY_DIR_14;
			
			// setColor changes req_col2, so it is saved here and restored after the band, keeping
			// the caller's colour.
			UnityEngine.Color c= req_col2;

			setColor( 0 );
			fillRect_half( x, 66 - screen_ofy, 960 + ( screen_ofx *2 ), draw_size, 70 );

			req_col2 = c;
		}
		if( app.btl_msg_log_time != 0 )
		{
			ty = 0;
			// Only the main line switches to text style 6, when the message came from a skill.
			if( app.btl_skl_msg_flg == true )		ty = 6;
			
			i = 0;
			
			_code_drawString2( app, app.btl_msg_log_tbl, 480, 66 - screen_ofy + 2 + i, ty, 1, 0 );
		}
		if( app.btl_msg_log_time2 != 0 )
		{
			i = 0;
			// The second line moves down one band height only when the main line is also showing;
			// otherwise it takes the top slot.
			if( app.btl_msg_log_time != 0 )	i = KEY_DIR_14;

			ty = 0;
			_code_drawString2( app, app.btl_msg_log_tbl2, 480, 66 - screen_ofy + 2 + i, 0, 1, 0 );
		}
		return;
	}
	/// <summary>
	/// Empties both log lines, stops their timers and clears the message-related flags, so
	/// btl_msg_log_draw shows nothing until the next set call.
	/// </summary>
	private void btl_msg_log_clear( GameLib app )
	{
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}
	/// <summary>
	/// Finds the first enemy to target by scanning enemy areas 6 to 17 in order. It skips empty
	/// areas and characters with flag 0x00020000. hp_chk_mode 0 wants a living enemy and 1 wants a
	/// dead one, and a non-zero forward_chk_flg also requires btl_chr_pos 0. The result is an index
	/// across all characters. Mode 0 returns -1, and a scan with no match returns btl_ply_max,
	/// which the caller turns into enemy 0 by subtracting btl_ply_max.
	/// </summary>
	private int fast_area_tag_get( GameLib app, int mode, int hp_chk_mode, int forward_chk_flg )
	{
		int		i;
		int		emy;
		int		idx;
	
		idx = -1;
		if( mode == 0 )
		{
		}
		else
		{
			idx = app.btl_ply_max;
			
			for( i = 6; i < 18; i++ )
			{
				emy = area_emy_idx_get( app, i );
				if( emy != -1 && ( app.btl_chr_flg[ emy] & 0x00020000 ) == 0 )
				{
					if( hp_chk_mode == 0  && app.btl_chr_hp[ emy] > 0 ||
						hp_chk_mode == 1  && app.btl_chr_hp[ emy] <= 0 )
					{
						if( forward_chk_flg == 0 || app.btl_chr_pos[ emy ] == 0 )
						{
							idx = emy;
							break;
						}
					}
				}
				
			}
		}
		return( idx );
	}
	/// <summary>
	/// Picks a default target for the selected skill, using column 4 of its skill_data_tbl row as
	/// the target type.
	/// </summary>
	private void fast_tag_set( GameLib app, int mode )
	{
		fast_tag_set_sub( app, mode, 0, skill_data_tbl[ app.skillIdxSta ][4] );
	}
	/// <summary>
	/// Chooses the initial target (selUse) and its area (area_check), then builds the target set.
	/// Mode 0 uses the player side, where selUse is a player index. Any other mode uses the enemy
	/// side, where selUse is relative to the first enemy, and btl_chr_* arrays are read at selUse +
	/// btl_ply_max. When sel_mode is not 0, the current selUse is kept and only the area and
	/// targets are rebuilt.
	/// </summary>
	private void fast_tag_set_sub( GameLib app, int mode, int sel_mode, int target )
	{
		int		i = 0;

		btl_target_reset( app );
		app.area_check = 0;
		if( mode == 0 )
		{
			if( sel_mode == 0 )
			{
				do
				{
					// Target type 2, or a -2 in the KEY_DIR_SC_UP column, aims at the acting
					// character at the head of the action queue.
					if( target == 2 || skill_data_tbl[ app.skillIdxSta ][KEY_DIR_SC_UP] == -2 )
					{
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						// A player standing in area 3 or above is replaced by whoever stands in
						// the area three lower.
						if( app.selUse < app.btl_ply_max && app.btl_chr_area[ app.btl_act_que_tbl[0] ] >= 3 )
						{
							app.selUse = btl_area_chr_get( app, app.btl_chr_area[ app.btl_act_que_tbl[0] ] - 3 );
						}
						break;
					}
					// Characters with any bit of 0x01080000 are skipped for every choice in this
					// loop.
					if( i >= 0 && ( app.btl_chr_flg[i] & 0x01080000 ) == 0 )
					{
						if( app.btl_com_dat == 3 && item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_25 )
						{
							app.selUse = i;
							break;
						}
		
						// Items of effect KEY_DIR_13 or KEY_DIR_14, and skill or command 10 skills
						// whose column 9 is KEY_DIR_8, look for a fallen ally (HP at or below 0)
						// without flag 0x00080000. All other choices need a living one.
						if( app.btl_com_dat == 3 && ( item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_13 || item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_14 ) ||
							( app.btl_com_dat == 2 || app.btl_com_dat == 10 ) && skill_data_tbl[ app.skillIdxSta ][ 9 ] == KEY_DIR_8 )
						{
							if( app.btl_chr_hp[ i ] <= 0 && ( app.btl_chr_flg[ i ] & 0x00080000 ) == 0 )
							{
								app.selUse = i;
								break;
							}
						}
						else
						{
							if( app.btl_chr_hp[ i ] > 0 )
							{
								// Target types 4, 5 and 6 also need btl_chr_pos 0.
								if( target == 4 || target == 6 || target == 5 )
								{
									if( app.btl_chr_pos[i] == 0 )
									{
										app.selUse = i;
										break;
									}
								}
								else
								{
										app.selUse = i;
										break;
								}
							}
						}
					}

					i++;
					// If no player matched, it falls back to the first living, unflagged player.
					// If there is none, selUse keeps its previous value.
					if( i >= app.btl_ply_max )
					{
						i = 0;
						for( i = 0; i < app.btl_ply_max; i++ )
						{
							if( app.btl_chr_hp[ i ] > 0 && ( app.btl_chr_flg[ i ] & 0x01080000 ) == 0 )
							{
								app.selUse = i;
								break;
							}	
						}
						break;
					}

				}while( true );
			}
				
			// Uses the same item and skill tests as the loop. These kinds mark only the chosen
			// character through btl_target_set, while all others spread through skl_target_set by
			// target type.
			if( app.btl_com_dat == 3 && item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_25 )
			{
				btl_target_set( app, app.selUse );
			}
			else if( app.btl_com_dat == 3 && ( item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_13 || item_dat_tbl[ app.have_item_list[app.itemIdx] ][2] == KEY_DIR_14 ) ||
					 ( app.btl_com_dat == 2 || app.btl_com_dat == 10 ) && skill_data_tbl[ app.skillIdxSta ][ 9 ] == KEY_DIR_8 )
			{
				btl_target_set( app, app.selUse );
			}
			else
			{
				skl_target_set( app, app.selUse, target );
			}
			
			app.area_check = (sbyte)app.btl_chr_area[app.selUse];
		}
		else
		{
			// A target stored in com_set_selUse takes precedence over searching.
			if( app.com_set_selUse != -1 )
			{
				app.selUse = app.com_set_selUse;
				app.area_check = app.com_set_area_check;
			}
			else
			{
				if( sel_mode == 0 )
				{
					// Types 4 and 6 want a living front-row enemy (btl_chr_pos 0); any other type
					// takes the first living enemy.
					if( target == 4 || target == 6 )
					{
						app.selUse = fast_area_tag_get( app, 1, 0, 1 ) - app.btl_ply_max;
					}
					else
					{
						app.selUse = fast_area_tag_get( app, 1, 0, 0 ) - app.btl_ply_max;
					}
				}
				if( app.selUse >= 0 )
				{
					// Enemy areas are numbered from 6, so subtracting 6 gives an area_check of 0
					// to 11.
					app.area_check = (sbyte)( app.btl_chr_area[app.selUse+app.btl_ply_max] - 6 );
				}
				else
				{
					app.selUse = 0;
					app.area_check = 0;
				}
			}
			// Items with bit 0x00800000 in column 2 only work on certain enemy numbers. If column
			// 3 is 1, the target must be 203-208; otherwise it must be 29 or 191-202. If the
			// current target does not qualify or is dead or flagged, the first living unflagged
			// enemy that qualifies is chosen instead, and not_flip_cnt is set to 1. If none
			// qualifies, the target stays as it is.
			if( app.btl_com_dat == 3 && ( item_effect_no_tbl[ app.have_item_list[app.itemIdx] ][2] & 0x00800000 ) != 0 )
			{
				int		sam_idx;
				if( item_effect_no_tbl[ app.have_item_list[app.itemIdx] ][3] == 1 )
				{
					if( app.btl_emy_no[app.selUse] < 203 || app.btl_emy_no[app.selUse] >= 209 ||
						app.btl_chr_hp[app.selUse+app.btl_ply_max] <= 0 || ( app.btl_chr_flg[app.selUse+app.btl_ply_max] & (0x01000000 | 0x00080000 ) ) != 0 )
					{
						for( sam_idx = app.btl_ply_max; sam_idx < app.btl_chr_max; sam_idx++ )
						{
							if( app.btl_emy_no[sam_idx-app.btl_ply_max] >= 203 && app.btl_emy_no[sam_idx-app.btl_ply_max] < 209 &&
								app.btl_chr_hp[sam_idx] > 0 && ( app.btl_chr_flg[sam_idx] & (0x01000000 | 0x00080000 ) ) == 0 )
							{
								app.selUse = sam_idx-app.btl_ply_max;
								app.area_check = (sbyte)( app.btl_chr_area[app.selUse+app.btl_ply_max] - 6 );
								app.not_flip_cnt = 1;
								break;
							}
						}
					}
				}
				else
				{
					if( ( app.btl_emy_no[app.selUse] != 29 && app.btl_emy_no[app.selUse] < 191 ) ||
						app.btl_emy_no[app.selUse] >= 203 ||
						app.btl_chr_hp[app.selUse+app.btl_ply_max] <= 0 || ( app.btl_chr_flg[app.selUse+app.btl_ply_max] & (0x01000000 | 0x00080000 ) ) != 0 )
					{
						for( sam_idx = app.btl_ply_max; sam_idx < app.btl_chr_max; sam_idx++ )
						{
							if( app.btl_emy_no[sam_idx-app.btl_ply_max] >= 191 && app.btl_emy_no[sam_idx-app.btl_ply_max] < 203 || app.btl_emy_no[sam_idx-app.btl_ply_max] == 29 )
							{
								if( app.btl_chr_hp[sam_idx] > 0 && ( app.btl_chr_flg[sam_idx] & (0x01000000 | 0x00080000 ) ) == 0 )
								{
									app.selUse = sam_idx-app.btl_ply_max;
									app.area_check = (sbyte)( app.btl_chr_area[app.selUse+app.btl_ply_max] - 6 );
									app.not_flip_cnt = 1;
									break;
								}
							}
						}
					}
				}
			}
			skl_target_set( app, app.selUse + app.btl_ply_max, target );
		}
	}
	/// <summary>
	/// Redraws the target marker for the current battle phase: phase 6 rebuilds targets on the
	/// player side and phase 7 on the enemy side. Phases 4 and 23 redraw the existing target set,
	/// and phase 2 marks only the stored com_set_selUse enemy. tag_set_flg is set whatever the
	/// phase.
	/// </summary>
	private void tag_sel_draw( GameLib app )
	{
		switch( app.btl_pha )
		{
			case	6:
				btl_pha_com_sel_chr_set( app );
				break;
			case	7:
				btl_pha_com_sel_emy_set( app );
				break;

			case	4:
			case	23:
				tag_area_draw_sub( app, 0 );
				break;
			case	2:
				if( app.com_set_selUse != -1 && ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x00000004 ) == 0 )
				{
					btl_chr_icade_reset( app );
					
					tag_area_draw( app, app.com_set_selUse + app.btl_ply_max, 0 );
				}
				break;
				
		}
		
		app.tag_set_flg = true;
	}
	/// <summary>
	/// Restores every character's colour, rebuilds the target set from selUse on the player side
	/// and draws the markers. Items take their target type from column 1 of item_effect_no_tbl, and
	/// skills from column 4 of skill_data_tbl.
	/// </summary>
	private void btl_pha_com_sel_chr_set( GameLib app )
	{
		btl_target_reset( app );
		btl_chr_icade_reset( app );
		if( app.btl_com_dat == 3 )
		{
			skl_target_set( app, app.selUse, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
			tag_area_draw_sub( app, 0 );
		}
		else
		{
			skl_target_set( app, app.selUse, skill_data_tbl[ app.skillIdxSta ][4] );
			tag_area_draw_sub( app, 0 );
		}
	}

	/// <summary>
	/// Like btl_pha_com_sel_chr_set but for enemies, and first dims the enemies that cannot be
	/// chosen to half their RGB. For items of target type 4-6, and non-attack skills of type 4 or
	/// 6, that means enemies out of the front row (btl_chr_pos not 0), unless btl_chr_size is 2.
	/// For command 1 or skill type 5, it means enemies for which btl_atk_chk returns 0. Targets are
	/// then recoloured at full strength by tag_area_draw.
	/// </summary>
	private void btl_pha_com_sel_emy_set( GameLib app )
	{
		int		i;
		
		btl_target_reset( app );
		btl_chr_icade_reset( app );
		if( app.btl_com_dat == 3 )
		{
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ )
			{
				if( app.btl_chr_size[i] != 2 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[i] != 0 )
				{
					g3d_col_set_chr( app, app.btl_chr_area[i], app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f, app.btl_chr_alpha_now[i], 0 );
				}
			}
			skl_target_set( app, app.selUse + app.btl_ply_max, item_effect_no_tbl[ app.have_item_list[app.itemIdx] ][1] );
		}
		else
		{
			for( i = app.btl_ply_max; i < app.btl_chr_max; i++ )
			{
				if( ( app.btl_com_dat == 1 || skill_data_tbl[ app.skillIdxSta ][4] == 5 ) && btl_atk_chk( app, i ) == 0 ||
					app.btl_com_dat != 1 && app.btl_chr_size[i] != 2 && ( skill_data_tbl[ app.skillIdxSta ][4] == 4 || skill_data_tbl[ app.skillIdxSta ][4] == 6 ) && app.btl_chr_pos[i] != 0
					)
				{
					g3d_col_set_chr( app, app.btl_chr_area[i], app.btl_chr_col[i,0]*0.5f, app.btl_chr_col[i,1]*0.5f, app.btl_chr_col[i,2]*0.5f, app.btl_chr_alpha_now[i], 0 );
				}
			}

			skl_target_set( app, app.selUse + app.btl_ply_max, skill_data_tbl[ app.skillIdxSta ][4] );
		}
		
		tag_area_draw_sub( app, 0 );
	}
	/// <summary>
	/// Draws a marker for each filled slot of btl_tag_set_tbl. A target in area 0-2 whose scr_hensu
	/// entry for the area three above is not -1 gets a second, mode 1 drawing when btl_target_mode
	/// returns 0.
	/// </summary>
	private void tag_area_draw_sub( GameLib app, int mode )
	{
		int		i;
		
		for( i = 0; i < app.tag_set_idx_max; i++ )
		{
			if( app.btl_tag_set_tbl[i] != -1 )
			{
				tag_area_draw( app, app.btl_tag_set_tbl[i], mode );
				if( btl_target_mode( app, app.btl_tag_set_tbl[i], app.skillIdxSta ) == 0 && app.btl_chr_area[app.btl_tag_set_tbl[i]] < 3 && app.scr_hensu[ 1050 + app.btl_chr_area[app.btl_tag_set_tbl[i]] + 3 ] != -1 )
				{
					tag_area_draw( app, app.btl_tag_set_tbl[i], 1 );
				}
			}
		}
		
	}
	/// <summary>
	/// Resets characters to their stored colour and alpha, undoing the dimming. Once
	/// btl_short_cut_num reaches KEY_DIR_2, only players are reset and enemies keep their current
	/// colour.
	/// </summary>
	private void btl_chr_icade_reset( GameLib app )
	{
		int		i;
		for( i = 0; i < app.btl_chr_max; i++ )
		{
			if( app.btl_short_cut_num < KEY_DIR_2 || i < app.btl_ply_max )
			{
				g3d_col_set_chr( app, app.btl_chr_area[i], app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 0 );
			}
		}
	}
	/// <summary>
	/// Marks character idx as a target. Mode 0 also records it in Attack_Target. In phases 7, 23, 6
	/// and 2 it draws the pointer, and it always restores full colour when the phase condition
	/// holds. For players, the draw offset is zeroed during the call and reset to screen_ofx and
	/// screen_ofy at the end.
	/// </summary>
	private void tag_area_draw( GameLib app, int idx, int mode )
	{
		if( idx < app.btl_ply_max )	set_draw_ofs( 0.0f, 0.0f );

		if( app.btl_pha == 7 || app.btl_pha == 23 || app.btl_pha == 2 || (app.btl_pha == 6 && skill_data_tbl[ app.skillIdxSta ][ KEY_DIR_SC_UP ] != -2 && skill_data_tbl[ app.skillIdxSta ][4] != 2) ||
			( app.btl_pha == 4 && ( app.btl_moji_flg & 0x800 ) != 0 ) )
		{
			int		x = pos_x_get( app, idx, app.btl_chr_down_x[idx] );
			int		y = pos_y_get( app, idx, app.btl_chr_down_y[idx] );
			int		ofs;
			if( mode == 0 )
			{
				app.Attack_Target = (sbyte)idx;
			}

			if( app.btl_pha == 7 || app.btl_pha == 23 || app.btl_pha == 6 || app.btl_pha == 2 )
			{
				// Sets the SYS_KEY_BUTTON_OFF bit and moji_time 1 on a mode 0 call, except in
				// phase 23 or when bits 0x2000 or 0x01000000 are already set.
				if( ( app.btl_moji_flg & ( 0x00002000 | 0x01000000 ) ) == 0 && app.btl_pha != 23 && mode == 0 )
				{
					app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
					app.moji_time = 1;
				}
				
				if( idx < app.btl_ply_max )
				{
					// Player pointers sit 70 above the top of the character.
					y = y - app.btl_chr_height[idx] - 70;
				}
				else
				{
					// The enemy pointer is centred on the monster's touch area. For example,
					// down_x 500, width 200, draw rate 100 and x offset 0 give a left edge of 400.
					// With no scale growth and width offset 0, x becomes 400 + 200 / 2 = 500.
					// Scale beyond def_x widens the area and moves it left by half the growth.
					x = (int)( app.btl_chr_down_x[idx] - (app.btl_chr_width[idx]>>1) * emy_draw_rate_get( app, idx ) / 100 + btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][0] );
					y = app.btl_chr_down_y[idx] - app.btl_chr_height[idx] * emy_draw_rate_get( app, idx ) / 100 + btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][1] + KEY_DIR_6;

					ofs = btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][2];

					float	def_x = btl_mon_def_size_get( app, idx - app.btl_ply_max, 0 ) * -1;
					float	def_y = btl_mon_def_size_get( app, idx - app.btl_ply_max, 1 );

					int		width;
					if( app.btl_chr_scale[idx,0] >= def_x )
					{
						y = y - (int)(app.btl_chr_pos_ofsz[idx]*90);
						width = app.btl_chr_width[idx] + ofs;
					}
					else
					{
						if( ( app.btl_chr_flg2[idx] & 0x00400000 ) != 0 )
						{
							y = y + btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][4];
						}

						if( app.big_emy_flg == true && ( app.monster_dat_tbl[ idx - app.btl_ply_max ][KEY_DIR_7] & 0x1000 ) != 0 )
						{
							y = y - KEY_DIR_26;
						}

						x = x - (int)( ( app.btl_chr_scale[idx,0] - def_x ) * app.btl_chr_width[idx] ) / 2;
						y = y - ( (int)( ( app.btl_chr_scale[idx,1] - def_y ) * app.btl_chr_height[idx] ) / 2 - (int)(app.btl_chr_pos_ofsz[idx]*90) );
						width = app.btl_chr_width[idx] + ofs + (int)( ( app.btl_chr_scale[idx,0] - def_x ) * ( app.btl_chr_width[idx] + ofs ) );
					}

					x = x + width / 2;

					y = y - 90;
				}
				
				// Clamped so that the pointer never rises above y 71.
				if( y < 71 )
				{
					y = 71;
				}
				
				// Adding curTim2 to y makes the pointer move over time.
				draw_ptn_sub( app, 4 * 66 + 0, x - KEY_DIR_3 + 9, y + KEY_DIR_6 + app.curTim2, 100, KEY_DIR_ANA_ALL, 0 );
			}

			float				a = 1;
			g3d_col_set_chr( app, app.btl_chr_area[idx], app.btl_chr_col[idx,0]*a, app.btl_chr_col[idx,1]*a, app.btl_chr_col[idx,2]*a, app.btl_chr_alpha_now[idx], 0 );
		}
		if( idx < app.btl_ply_max )	set_draw_ofs( (float)screen_ofx, (float)screen_ofy );

		return;
	}
	/// <summary>
	/// Draws an enemy HP gauge at x (negative x is clamped to 0). A non-zero zoku first draws icon
	/// pattern 75 + zoku - 1 at 27 by 27, and the gauge then starts 18 to the right of x; with zoku
	/// 0 the gauge starts at x + 8.
	/// </summary>
	private void stat_emy_hp_draw( GameLib app, int num, int num_max, int zoku, int x, int y, int idx )
	{
		int		max = 100;
		int		col = 100;
	
		int		bar_ofs = 18;
		
		if( x < 0 )	x = 0;
		
		if( zoku != 0 )
		{
			draw_ptn_sub( app, 75 + ( zoku - 1 ), x, y - 4, 27, 27, 0 );
			
			stat_gage_draw_sub( app, num, num_max, x + bar_ofs, y, 0, max ,col );
		}
		else
		{
			stat_gage_draw_sub( app, num, num_max, x + bar_ofs - 10, y, 0, max ,col );
		}
		
		return;
	}
	/// <summary>
	/// Places an enemy's HP bar with the same touch-area geometry as tag_area_draw, plus the battle
	/// scroll offset. The bar is then centred by subtracting 51 and kept at y 125 or below, and the
	/// status icons are drawn at x + 65, y + 13.
	/// </summary>
	private void emy_hp_bar_draw( GameLib app, int idx )
	{
		int		set = 0;
		int		y_ofs = 10;
		int		x = (int)( app.btl_chr_down_x[idx] - (app.btl_chr_width[idx]>>1) * emy_draw_rate_get( app, idx ) / 100 + shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][0] );
		int		y = app.btl_chr_down_y[idx] - app.btl_chr_height[idx] * emy_draw_rate_get( app, idx ) / 100 + btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][1] + KEY_DIR_6;
		int		ofs = btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][2];
		int		width;

		float	def_x = btl_mon_def_size_get( app, idx - app.btl_ply_max, 0 ) * -1;
		float	def_y = btl_mon_def_size_get( app, idx - app.btl_ply_max, 1 );

		if( app.btl_chr_scale[idx,0] >= def_x )
		{
			y = y - (int)(app.btl_chr_pos_ofsz[idx]*90);
			width = app.btl_chr_width[idx] + ofs;
		}
		else
		{
			if( ( app.btl_chr_flg2[idx] & 0x00400000 ) != 0 )
			{
				y = y + btl_mon_tap_aera_ofs_tbl[ app.btl_chr_img_no[idx] ][4];
			}
			
			if( app.big_emy_flg == true && ( app.monster_dat_tbl[ idx - app.btl_ply_max ][KEY_DIR_7] & 0x1000 ) != 0 )
			{
				y = y - KEY_DIR_26;
			}
			
			x = x - (int)( ( app.btl_chr_scale[idx,0] - def_x ) * app.btl_chr_width[idx] ) / 2;
			y = y - ( (int)( ( app.btl_chr_scale[idx,1] - def_y ) * app.btl_chr_height[idx] ) / 2 - (int)(app.btl_chr_pos_ofsz[idx]*90) );
			width = app.btl_chr_width[idx] + ofs + (int)( ( app.btl_chr_scale[idx,0] - def_x ) * ( app.btl_chr_width[idx] + ofs ) );
		}

		x = x + width / 2 - 51;
		
		if( y < ( 100 + 25 ) )
		{
			y = ( 100 + 25 );	
		}

		// With flag2 bit 0x00200000 or flag bit 0x00020000, the gauge shows 0 whatever the
		// displayed HP value is.
		if( ( app.btl_chr_flg2[idx] & 0x00200000 ) != 0 || ( app.btl_chr_flg[idx] & 0x00020000 ) != 0 )
		{
			set = 0;
		}
		else
		{
			set = app.btl_chr_hp_write[idx];
		}

		stat_emy_hp_draw( app, set, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx );

		btl_stat_ptn_draw( app, idx, x + 65, y + 13, app.btl_chr_stat[idx] );
		return;
	}
	private void btl_skl_motion_reset( GameLib app )
	{
		
		return;
	}

	private void cha_btl_trans_obj_reset( GameLib app, int chr )
	{
		return;
	}
	/// <summary>
	/// Returns 1 when flag2 bits 0x100 or 0x800 are set, or equipment effect KEY_DIR_8 applies. It
	/// also returns 1 when status 0x1000 is on and equipment check 215 does not hold. Otherwise it
	/// returns 0.
	/// </summary>
	private int berserker_chk( GameLib app, int idx )
	{
		int			rtn = 0;

		if( ( app.btl_chr_flg2[ idx ] & ( 0x00000100 | 0x00000800 ) ) != 0 || ( soubi_kouka_chk( app, idx, KEY_DIR_8 ) != 0 ) || ( btl_stat_chk( app, idx, 0x1000 ) != 0 && soubi_kouka_chk_sub( app, idx, 215, 1 ) == 0 ) )
		{
			rtn = 1;
		}

		return( rtn );
	}
	/// <summary>
	/// Returns 1 only for a character in area 3 or above whose partner in the area three lower has
	/// equipment effect 209.
	/// </summary>
	private int supporter_chk( GameLib app, int idx )
	{
		int			rtn = 0;
		
		if( app.btl_chr_area[idx] >= 3 )
		{
			if( soubi_kouka_chk( app, btl_area_chr_get( app, app.btl_chr_area[idx] - 3 ), 209 ) != 0 )		rtn = 1;
		}

		return( rtn );
	}

	/// <summary>
	/// Starts a countdown for btl_critical-style flashing. The wait is truncated to a byte, so 300
	/// becomes 44, and 0 means no flash.
	/// </summary>
	private void ran_critical_flash_req( GameLib app, int wait )
	{
		app.ran_critical_flash_wait = (byte)wait;
		return;	
	}
	/// <summary>
	/// When the countdown reaches zero, it sets the SYS_KEY_BUTTON_OFF bit in other_flg and
	/// requests a vibration of 3. This happens once per request.
	/// </summary>
	private void ran_critical_flash_chk( GameLib app )
	{
		if( app.ran_critical_flash_wait != 0 )
		{
			app.ran_critical_flash_wait--;
			if( app.ran_critical_flash_wait == 0 )
			{
				app.other_flg |= SYS_KEY_BUTTON_OFF;
				vib_time_set( app, 3 );
			}
		}
		return;	
	}

	/// <summary>
	/// Reads gameLibWork rather than taking app, and reports a tutorial battle when script variable
	/// 317 equals 150.
	/// </summary>
	private bool isTutorialBattle()
	{
		GameLib app = gameLibWork;

		bool rtn = false;
		if ( app.scr_hensu[ 317 ] == 150 ) {
			rtn = true;
		}
		
		return( rtn );
	}
	
}
