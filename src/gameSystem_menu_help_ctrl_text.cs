/*
 * Runs the help screen in two phases kept in app.sys_menu_pha: phase 0 is a list of ten topic
 * buttons, and any other value shows the chosen topic's text as a scrolling page. menu_help_ctrl
 * reads keys, soft keys, drags, flicks and the analog bar, and turns them into app.help_idx_sta, a
 * pixel offset into the topic's lines. menu_help_draw reads that offset back to pick the first
 * line and its sub-line shift, then parses the inline markup of each line. The japan flag chooses
 * between the help and e_help tables (and their heading arrays) everywhere. menu_help_ret steps
 * back from a page to the list or from the list to the system menu, and menu_item_init prepares
 * and registers the item menu.
 */
using UnityEngine;
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Drag start per slot, where -1 means none recorded; only slot 0 is read here, to tell whether
	/// a new drag began while the text was still coasting.
	/// </summary>
	int[] drag_start_y=new int[]{ -1, -1, -1, -1, -1, -1 };
	/// <summary>
	/// Pattern buffer handed to image_ptn_set_name_png, with image slot KEY_DIR_26, when a topic
	/// page opens.
	/// </summary>
	short[] help_ptn;
	/// <summary>
	/// Indexed by the three-digit number after '#' in a help line; an entry whose [0] is below zero
	/// is skipped, otherwise [0] and [1] go to draw_ptn and [2] is added to the line's y.
	/// </summary>
	int[][] help_ptn_tbl;

	/// <summary>
	/// Per-frame input for the help screen; it works only while app.menu_act_time is 0, and the
	/// topic list and page only while the title menu is not ending and selGrp or title_jump is set.
	/// </summary>
	void menu_help_ctrl(GameLib app)
	{
		// In phase 0, set_dir 1 means open the topic; on a page, 1 and 2 page up and down and 3
		// and 4 scroll by a step, as the branches below read them.
		sbyte set_dir = 0;
		int sel_chg = 0;

		switch( app.menu_act_time )
		{
		case 0:
			int i;
			if( app.title_menu_end_flg == 0 ){
				if( app.selGrp != 0 || app.title_jump != 0 ){
					switch( app.sys_menu_pha )
					{
					case 0:
						if( ( app.joyCnt & 1225 ) == 0 && ( app.joyTrg & 16760832 ) != 0 )
						{
							// A shortcut key maps to a topic index: pressing the shortcut of the
							// topic already selected opens it, while any other one only moves the
							// selection with a sound and a reset of the list cursor.
							i = get_sc_key_idx( app.joyTrg & 16760832 );
							if( i == app.help_sub_idx ){
								set_dir = 1;
							}else{
								snd_req_sub( app, KEY_DIR_9, 1 );
								sel_chg = 1;
								app.help_sub_idx = (sbyte)i;
								sel_ctrl_sub_init( app, 2, app.help_sub_idx, 10, 2, 1 );
							}
						}

						// Skipped on a shortcut change, so the same press does not also open the
						// topic or let sel_ctrl overwrite help_sub_idx.
						if( sel_chg == 0 ){
							if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || set_dir != 0 )
							{
								snd_req_sub( app, KEY_DIR_10, 1 );
								app.sys_menu_pha = 1;
								// Opening a page starts at the top with no coasting speed left
								// from an earlier page.
								app.help_idx = 0;
								app.help_idx_sta = 0;
								app.help_idx_ana_spd = 0;
								// One image pattern per topic, indexed by help_sub_idx (0 to 9).
								int[] ptn = { 4,4,14,14,KEY_DIR_1,KEY_DIR_1,KEY_DIR_1,KEY_DIR_1,KEY_DIR_2,KEY_DIR_2 };
								image_ptn_set_name_png( app, "set", KEY_DIR_26, help_ptn, 1479, ptn[app.help_sub_idx], KEY_ALL_WORK_IDX );
							}else{
								app.help_sub_idx = (sbyte)sel_ctrl( app, true );
							}
						}
						break;
					default:
						if( ( app.joyCnt & 1225 ) == 0 ){
							if( ( app.joyTrg & _KEY_DIR_4 ) != 0 )
							{
								set_dir = 1;
							}else if( ( app.joyTrg & _KEY_DIR_5 ) != 0 )
							{
								set_dir = 2;						
							}else if( ( app.joyCnt & _KEY_DIR_SC_UP ) != 0 )
							{
								set_dir = 3;
							}else if( ( app.joyCnt & _KEY_DIR_SC_DN ) != 0 )
							{
								set_dir = 4;
							}else if( IsButtonDownSoftKey(true, 106) )
							{
								set_dir = 1;						
							}else if( IsButtonDownSoftKey(true, 107) )
							{
								set_dir = 2;						
							}
						}

						int flick;
						int drag_idx;
						int cur_x, cur_y, wk, wk3;
		
						// Returns a flick code and, in cur_y, the drag distance of drag slot 0,
						// whose area menu_help_draw sets each frame.
						flick = drag_ctrl( 0, out drag_idx, out cur_y, out cur_x, out wk, out wk3, true, 7, 6 );

						// Drag or coasting first; keys, the analog bar and page keys are read only
						// when neither is active.
						if( ((cur_y != 0) || (app.help_idx_ana_spd != 0)) ) {
							if(app.help_idx_ana_spd != 0) {
								// A new drag during coasting stops the inertia and takes the
								// current offset as the new drag base.
								if(drag_start_y[0]  != -1) {
									app.help_idx_ana_y = 0;
									app.help_idx_sta_bk = app.help_idx_sta;
									app.help_idx_ana_spd = 0;
								}else{
									// The speed is fixed point scaled by 65535 and decays to 85%
									// per frame; e.g. 30*65535 moves the offset up 30 pixels, then
									// becomes 25 and so on, until its whole part is within ±5 and
									// it is zeroed.
									app.help_idx_sta += (short)(app.help_idx_ana_spd * -1 / 65535);
									app.help_idx_ana_spd = app.help_idx_ana_spd * 85 / 100;
									if( app.help_idx_ana_spd / 65535 <= 5 && app.help_idx_ana_spd / 65535 >= -5 ) {
										app.help_idx_ana_spd = 0;
									}
								}
							}else{
								// Negated so that dragging down lowers the offset and shows
								// earlier lines.
								cur_y = cur_y * -1;
								// -1 marks that no drag was under way, so the first drag frame
								// only records the base offset; later frames set offset = base +
								// distance.
								if(app.help_idx_ana_y == -1) {
									app.help_idx_ana_y = 0;
									app.help_idx_sta_bk = app.help_idx_sta;
									app.help_idx_ana_spd = 0;
								}else{
									app.help_idx_sta = (short)( app.help_idx_sta_bk + cur_y );
									// Flick codes 6 to 9 start coasting one way and 14 to
									// KEY_DIR_3 the other, each step of the code adding KEY_DIR_1
									// to the speed's whole part.
									if( flick >= 6 && flick <= 9 ){	
										app.help_idx_ana_spd = -( KEY_DIR_6 + ( flick - 6 ) * KEY_DIR_1 ) * 65535;
									}else if( flick >= 14 && flick <= KEY_DIR_3 ){
										app.help_idx_ana_spd = ( KEY_DIR_6 + ( flick - 14 ) * KEY_DIR_1 ) * 65535;
									}
								}
							}

							// Drag and coasting are clamped between 0 and the offset whose last
							// screen of KEY_DIR_1 lines ends on the topic's last line; hitting
							// either end also stops coasting and resets the drag start.
							if( app.help_idx_sta < 0 ) {
								app.help_idx_sta = 0;
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
							    drag_ctrl_start_pos_set( 0, 0, 0 );
							}else if( app.help_idx_sta > ( ( japan ? help[app.help_sub_idx].Length : e_help[app.help_sub_idx].Length ) - KEY_DIR_1 ) * KEY_DIR_16 ){
								app.help_idx_sta = (short)( ( ( japan ? help[app.help_sub_idx].Length : e_help[app.help_sub_idx].Length ) - KEY_DIR_1 ) * KEY_DIR_16 );
								app.help_idx_sta_bk = app.help_idx_sta;
								app.help_idx_ana_spd = 0;
							    drag_ctrl_start_pos_set( 0, 0, 0 );
							}
						}else{
							// Marks the next drag frame as a fresh start for the branch above.
							app.help_idx_ana_y = -1;
							if( ( app.joy & _KEY_DIR_ANA_ALL3 ) != 0 ){
								// The bar position wk_s (0 to 322) is scaled to 0..65535 and then
								// onto the clamp range; e.g. 161 gives 32767, about half the
								// maximum offset.
								int wk_s = get_analog_item_bar_cur_pos( app, 160, 322, 0, 2 );
								int wk_h = wk_s * 65535 / 322;
								app.help_idx_sta = (short)( (( japan ? help[app.help_sub_idx].Length : e_help[app.help_sub_idx].Length ) - KEY_DIR_1) * KEY_DIR_16 * wk_h / 65535 );
							}else if( page_up_down > 0 || ( (app.joyCnt & 1) != 0 ) || set_dir == 3 ){
								if( page_up_down == 0 ) {
									app.genCnt += 2;
									if( app.genCnt > 28 ) {
										app.genCnt = 28;
									}
								}
								int flipcnt = app.genCnt; if( flipcnt == 0 ) { flipcnt = 4; }
								if( app.help_idx_sta > 0 ){
									app.help_idx_sta -= (short)( 6 * flipcnt );
									if( app.help_idx_sta < 0 ) {
										app.help_idx_sta = 0;
									}
								}
							}else if( page_up_down < 0 || ( (app.joyCnt & 8) != 0 ) || set_dir == 4 ){
								if( page_up_down == 0 ) {
									app.genCnt += 2;
									if( app.genCnt > 28 ) {
										app.genCnt = 28;
									}
								}
								int flipcnt = app.genCnt; if( flipcnt == 0 ) { flipcnt = 4; }
								app.help_idx_sta += (short)( 6 * flipcnt );

								// Scrolling down stops where the 450-pixel clip window ends on the
								// last line.
								if( japan ? app.help_idx_sta + 450 > help[app.help_sub_idx].Length * KEY_DIR_16 : app.help_idx_sta + 450 > e_help[app.help_sub_idx].Length * KEY_DIR_16 ){
									app.help_idx_sta = (short)(( japan ? help[app.help_sub_idx].Length : e_help[app.help_sub_idx].Length ) * KEY_DIR_16 - 450 );
								}
							}else if( (app.joyCnt & 128) != 0 || set_dir == 1 )
							{
								// Pages up by 210 pixels; at the very top it jumps to the end
								// instead.
								if( app.help_idx_sta > 0 ){
									app.help_idx_sta -= 210;
									if( app.help_idx_sta < 0 ) {
										app.help_idx_sta = 0;
									}
								}else{
									app.help_idx_sta = (short)( ( ( japan ? help[app.help_sub_idx].Length : e_help[app.help_sub_idx].Length ) - KEY_DIR_1) * KEY_DIR_16 );
									if( app.help_idx_sta < 0 ) {
										app.help_idx_sta = 0;
									}
								}
							}else if( (app.joyCnt & 64) != 0 || set_dir == 2 ){
								// At exactly the bottom offset a page down wraps to the top;
								// otherwise it moves 210 pixels and is clamped to the bottom.
								if( japan ? app.help_idx_sta + 450 == help[app.help_sub_idx].Length * KEY_DIR_16 : app.help_idx_sta + 450 == e_help[app.help_sub_idx].Length * KEY_DIR_16 ){
									app.help_idx_sta = 0;
								}else{
									app.help_idx_sta += 210;
									if( japan ? app.help_idx_sta + 450 > help[app.help_sub_idx].Length * KEY_DIR_16 : app.help_idx_sta + 450 > e_help[app.help_sub_idx].Length * KEY_DIR_16 ){
										app.help_idx_sta = (short)(( japan ? help[app.help_sub_idx].Length : e_help[app.help_sub_idx].Length ) * KEY_DIR_16 - 450 );
									}
								}
							}
							// The speed-up count resets once neither joy bit 1 nor bit 8 is held.
							if( ( app.joy & 9 ) == 0 ) {
								app.genCnt = 0;
							}
						}
						break;
					}
				}
			}
			// Exit path used when help was entered from the title: restores the saved game phase
			// and BGM, the soft keys and the system menu cursor, and clears the help flags.
			if( app.title_jump != 0 ){
				if( app.title_menu_end_flg != 0 ){
					app.gamPha = app.bk_gamPha;
					bgm_req( app, app.bk_bgm );
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					app.not_flip_cnt = 1;
					if( app.title_jump != 0 ){
						app.sftKeyChg2 = 0;
						app.sftKeyChg2 = 7;
					}
					sel_ctrl_sub_init( app, 2, app.selSys, 7, 4, 1 );
					app.title_jump = 0;
					app.sys_menu_pha = 0;
					app.title_menu_end_flg = 0;
					GSYS.res_unload_req_flg = 1;
				}else if( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 )
				{
					// From the list this only sets the end flag, acted on by the branch above on
					// the next call; from a page it drops the page image and goes back to the
					// list.
					snd_req_sub( app, KEY_DIR_10, 1 );
					if( app.sys_menu_pha == 0 || ( app.joyTrg & _KEY_DIR_SOFT1 ) == 0 )
					{
						app.title_menu_end_flg = 1;
						app.sftKeyChg = 0;
					}else{
						image_delete( app, KEY_DIR_26 );
						app.sys_menu_pha = 0;						
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Draws the topic list in phase 0, or otherwise the current page clipped to a 450-pixel window
	/// starting at y 94, with a scroll bar.
	/// </summary>
	void menu_help_draw(GameLib app)
	{
		int i, j, k, n, o, p;
		int x = 463;
		int y = 94;
		int co, win_num = 0;
		// Text colours chosen by '@d' in a help line, d being 0 to 5.
		int[] colour_tbl = { 16770816, 10288896, 16750548, 4587517, 4975871, 4975871 };
		StringBuilder	ssb = new StringBuilder();

		if( app.sys_menu_pha == 0 )
		{
			for( i = 0 ; i < 10; i++ )
			{
				// Buttons sit in two columns and five rows; e.g. i = 3 gives x 483, y 220.
				x = 89 + ( i % 2 ) * 394;
				y = 115 + ( i / 2 ) * 105;
				k = 1;
				j = 1;
				
				__setColor( app, 16777215 );
				setShadowColor( app, 0 );
				
				// The selected topic gets flag 16384 and yellow text.
				if( i == app.help_sub_idx ){
					k |= 16384;
					__setColor( app, 16776960 );
				}
				
				draw_win_cur_area( app, x, y, 376, 48 + 22, k, j, 100, 14 + i );

				if(japan) {
					drawString_sub( app, get_pname_chg( app, help_head[i] ), x + 200 - KEY_DIR_SC_UP, y + KEY_DIR_9, 9 );
				}else{
					drawString_sub( app, get_pname_chg( app, e_help_head[i] ), x + 200 - KEY_DIR_SC_UP, y + KEY_DIR_9, 9 );
				}
			}
			window_draw( app, 6, 8, 948, 74, KEY_DIR_2, 0, 100 );
			__setColor( app, 16777215 );
			setShadowColor( app, 0 );

			// The header window shows two description lines for the selected topic, taken at
			// help_sub_idx*2 and the next index.
			for( i = 0 ; i < 2 ; i++ )
			{
				if(japan) {
					drawString_sub( app, get_pname_chg( app, help_head_setumei[ app.help_sub_idx * 2 + i ] ), 480, KEY_DIR_2 + i * KEY_DIR_16, 9 );
				}else{
					drawString_sub( app, get_pname_chg( app, e_help_head_setumei[ app.help_sub_idx * 2 + i ] ), 480, KEY_DIR_2 + i * KEY_DIR_16, 9 );
				}
			}
		}
		else
		{
			// n is the first line drawn and o the pixels it is shifted up; e.g. an offset of
			// 2*KEY_DIR_16 + 5 gives n 2, o 5.
			n = app.help_idx_sta / KEY_DIR_16;
			o = app.help_idx_sta % KEY_DIR_16;
			// Re-registered each frame so drag_ctrl in menu_help_ctrl has an area for slot 0.
			drag_area_set( 0, 4, 70, 960 - 97, 537 - 21, 0, 0, 0, 0, 0, 0, 0, 0 );
			setClipPush();
			setClip( 0, y, 960, 450 );

			p = KEY_DIR_1;

			// A partly scrolled first line leaves a gap at the bottom, so one more line is drawn
			// to fill it.
			if( o != 0 ) { p++; }
			int base_x = x;

			for( i = 0 ; i < p ; i++ )
			{
				if( i >= help[app.help_sub_idx].Length ) { break; }
				j = 0;
				x = base_x;
				// Empty lines draw nothing but still take a row, since y advances below.
				if( ( japan ? help[app.help_sub_idx][i + n].Length : e_help[app.help_sub_idx][i + n].Length ) > 0 )
				{
					__setColor( app, 16777215 );
					// Markup is read in a fixed order: any '#NNN' pictures, then '$N$' to shift x
					// by N, then '@d' for a colour, then '*' centred text, '&' text with inline
					// colours, or plain text.
					while( ( japan ? help[app.help_sub_idx][i + n][j] : e_help[app.help_sub_idx][i + n][j] ) == '#' )
					{
                        if(japan) { k = int.Parse( help[app.help_sub_idx][i + n].Substring( j+1, 3 ) ); }else{ k = int.Parse( e_help[app.help_sub_idx][i + n].Substring( j+1, 3 ) ); }
						if( help_ptn_tbl[k][0] >= 0 ) {
							draw_ptn( app, help_ptn_tbl[k][0], help_ptn_tbl[k][1], y + help_ptn_tbl[k][2] - o );
						}
						j += 4;
					}

					// win_num counts to the closing '$'; e.g. "$120$" parses 120 and skips five
					// characters.
					if( ( japan ? help[app.help_sub_idx][i + n][j] : e_help[app.help_sub_idx][i + n][j] ) == '$' )
					{ 
						win_num = 1;
						while( ( japan ? help[app.help_sub_idx][i + n][j + win_num] : e_help[app.help_sub_idx][i + n][j + win_num] ) != '$' )
						{
							win_num++;
							if( japan ? j + win_num >= help[app.help_sub_idx][i + n].Length : j + win_num >= e_help[app.help_sub_idx][i + n].Length ){ break; }
						}
						if(japan)	k = int.Parse( help[app.help_sub_idx][i + n].Substring( j+1, win_num-1 ) );else k = int.Parse( e_help[app.help_sub_idx][i + n].Substring( j+1, win_num-1 ) );
						x += k;
						j += win_num + 1;
					}

					if( ( japan ? help[app.help_sub_idx][i + n][j] : e_help[app.help_sub_idx][i + n][j] ) == '@' ){
						if(japan)	k = int.Parse( help[app.help_sub_idx][i + n].Substring( j+1, 1 ) ); else k = int.Parse( e_help[app.help_sub_idx][i + n].Substring( j+1, 1 ) );
						__setColor( app, colour_tbl[k] );
						j += 2;
					}
					
					// Centred on x 479 regardless of any '$' shift.
					if( ( japan ? help[app.help_sub_idx][i + n][j] : e_help[app.help_sub_idx][i + n][j] ) == '*' )
					{
						if(japan) {
							drawStringCenter( get_pname_chg( app, help[app.help_sub_idx][i + n].Substring(j+1) ), 479, y-o );
						}else{
							drawStringCenter( get_pname_chg( app, e_help[app.help_sub_idx][i + n].Substring(j+1) ), 479, y-o );
						}
					}
					else if( ( japan ? help[app.help_sub_idx][i + n][j] : e_help[app.help_sub_idx][i + n][j] ) == '&' )
					{
						// Text up to each '%Cd' is drawn in the current colour, x moves past its
						// width, then col_tbl[d] becomes the colour; k skips the two marker
						// letters here and the digit at the loop's end.
						k = j + 1;
						ssb.Length = 0;
						while( japan ? k < help[app.help_sub_idx][i + n].Length : k < e_help[app.help_sub_idx][i + n].Length )
						{
							if(japan) {
								if( help[app.help_sub_idx][i + n][k] == '%' && help[app.help_sub_idx][i + n][k + 1] == 'C' )
								{
									_drawString( get_pname_chg( app, ssb.ToString() ), x, y - o );
									x += get_str_width( ssb.ToString() );
									ssb.Length = 0;
									co = int.Parse( help[app.help_sub_idx][i + n].Substring( k + 2, 1 ) );
									__setColor( app, col_tbl[co] );
									k += 2;
								}
								else
								{
									ssb.Append(help[app.help_sub_idx][i + n][k]);
								}
							}else{
								if( e_help[app.help_sub_idx][i + n][k] == '%' && e_help[app.help_sub_idx][i + n][k + 1] == 'C' )
								{
									_drawString( get_pname_chg( app, ssb.ToString() ), x, y - o );
									x += get_str_width( ssb.ToString() );
									ssb.Length = 0;
									co = int.Parse( e_help[app.help_sub_idx][i + n].Substring( k + 2, 1 ) );
									__setColor( app, col_tbl[co] );
									k += 2;
								}
								else
								{
									ssb.Append(e_help[app.help_sub_idx][i + n][k]);
								}
							}

							k++;
						}

						// Draws the text after the last colour change.
						if( ssb.Length > 0 ) {
							_drawString( get_pname_chg( app, ssb.ToString() ), x, y - o );
						}
					}
					else
					{
						if(japan) 
							_drawString( get_pname_chg( app, help[app.help_sub_idx][i + n].Substring(j) ), x, y - o );
						else
							_drawString( get_pname_chg( app, e_help[app.help_sub_idx][i + n].Substring(j) ), x, y - o );
					}
				}
				
				// Each line takes KEY_DIR_16 pixels, the same unit help_idx_sta is measured in.
				y += KEY_DIR_16;
			}
			setClipPop();

			if(japan) {
				// The bar gets the topic's total height, the 450-pixel window and the current
				// offset.
				draw_item_bar_analog( app, 910, 130, 382, help[app.help_sub_idx].Length * KEY_DIR_16, 450, app.help_idx_sta );
			}else{
				draw_item_bar_analog( app, 910, 130, 382, e_help[app.help_sub_idx].Length * KEY_DIR_16, 450, app.help_idx_sta );
			}
		}
	}

	/// <summary>
	/// Back action: from the list it returns to system menu entry 7 and pops this menu; from a page
	/// it drops the page image and shows the list again.
	/// </summary>
	void menu_help_ret( GameLib app )
	{
		if( app.sys_menu_pha == 0 )
		{
			app.selMnu = 7;
			sel_ctrl_sub_init( app, 2, app.selSys, 7, 4, 1 );
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			kill_menu();
		}
		else
		{
			image_delete( app, KEY_DIR_26 );
			app.sys_menu_pha = 0;
		}
	}		

	/// <summary>
	/// Setter and getter for enableDiscardButton, which menu_item_init turns off.
	/// </summary>
	void setEnableDiscardButton( bool stat )
	{
		enableDiscardButton = stat;
	}

	bool isEnableDiscardButton()
	{
		return enableDiscardButton;
	}

	/// <summary>
	/// Resets the item menu's cursor and list state, builds the item list and registers
	/// menu_item_ctrl, menu_item_draw and menu_item_ret as the current menu.
	/// </summary>
	void menu_item_init( GameLib app )
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.have_item_list_max = 0;
		app.show_item_sel = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.player_max = (sbyte)player_num_get( app );
		item_list_make( app, 0 );
		// have_item_list_max was zeroed above, so this reads the count that item_list_make just
		// built; with at least one item the cursor starts on selSys 1.
		if( app.have_item_list_max > 0 ) {
			app.selSys = 1;
		}
		sel_ctrl_init( app, 1, app.selGrp, 5 );
		GSYS.res_unload_req_flg = 1;
		app.genCnt = 0;
		menu_flick_init( app );
		page_window_touch_init( app );
		app.item_dust_flg = 0;
		app.genFlg = 0;
		add_menu( new Delegate( menu_item_ctrl ), new Delegate( menu_item_draw ), new Delegate( menu_item_ret ) );
		// Without tap menus the cursor goes back to selSys 0 whether or not items exist.
		if( !isTapMenu() ) {
			app.selSys = 0;
		}
		setEnableDiscardButton( false );
	}
	

	
	/// <summary>
	/// Button titles of the topic list in Japanese mode, index matching help and help_sub_idx.
	/// </summary>
	static string[] help_head   = { "OLD COCK", "HOW TO ESCAPE", "FLAG AND FLIP", "CHOICE AND DECISION", "STRENGTH", "TATTOO", "FLIP AND GIVEN", "NERVE GAUGE AND HEALTH RECOVERY", "COLOUR", "CONFIGURATION" };
	// Two lines per topic of help_head (menu_help_draw); those of the last three are unknown.
	string[] help_head_setumei = { "ROOSTER FIGHT HISTORY DISPLAY", "MATCH UP SETTINGS","HOW TO GET CHICKEN AND ITEM","DISPLAY INFORMATION", "ANALOG STICK FLAG OPERATION", "TOUCH PANEL FLAG OPERATION", "HOW TO USE FLIP AND ITS EFFECT", "COMMON OPERATION","HANDLE PATTERN","SKILL","PLAY METHOD", "FOR PLAY DATA BUYER","TATTOO LEVEL UP", "CIRCUMSTANCES COMMON TO TATTOO", "WHEN SEVERAL EFFECTS OF SAME KIND OVERLAPS", "？？？", "？？？", "？？？", "？？？", "？？？" };

	/// <summary>
	/// English titles, indexed like help_head and e_help.
	/// </summary>
	static string[] e_help_head = { "OLD COCK", "HOW TO ESCAPE", "FIRMNESS OF FLAG", "SELECTION AND DECISION", "STRENGTH", "TATTOO", "APPLY AND TRANSFER OF FLAG", "NERVE GAUGE AND HEALTH RECOVERY", "COLOUR", "CONFIGURATION" };
	/// <summary>
	/// English description pairs, read at help_sub_idx*2 and help_sub_idx*2 + 1 like
	/// help_head_setumei.
	/// </summary>
	string[] e_help_head_setumei = { "DUELING CHICKEN HISTORY", "COMPARING THE ABILITIES", "METHOD OF GETTING OF CHICKENS AND ITEM", "VIEWING INFORMATION", "ANALOG STICK FLAG OPERATION", "TOUCH PANEL FLAG OPERATION", "HOW TO USE FLAG AND ITS EFFECT", "COMMON OPERATION","PATTERN WHEN FIGHTING","SKILL","METHOD OF PLAY", "NOTES FOR THOSE WHO ARE BUYING PLAY DATA","UPGRADING THE TATTOO", "COMMON OPERATION TO TATTOO", "CONTENOUS EFFECTS", "???", "???", "???", "???", "???" };

	// Ten topics, one per button of the topic list (help_head); each at least one screen
	// (15 lines), as the scrolling assumes, and as long as its other language's.
	static readonly string[][] help = {
		new string[] {
			"@0*基本操作",
			"",
			"*画面のボタンはクリック（タップ）で選びます。",
			"*選んでいるボタンをもう一度クリックすると決定します。",
			"*リストや本文はドラッグでスクロールします。",
			"",
			"@0*キーボード",
			"*矢印キー／ＷＡＳＤ：カーソルや主人公の移動",
			"*Ｅｎｔｅｒ：決定",
			"*ＰａｇｅＵｐ／ＰａｇｅＤｏｗｎ：スクロール",
			"*Ｅｓｃ／Ｂａｃｋｓｐａｃｅ：終了またはタイトルへ戻る確認",
			"",
			"@0*ヘルプの読み方",
			"*上下キー：スクロール",
			"*左右キー：ページ送り（端では反対の端へ移ります）",
			"*右のバーをクリック：その位置へ移動",
		},
		new string[] {
			"@0*タイトル画面",
			"",
			"*ＮＥＷ　ＧＡＭＥ：難易度を選んで最初から始めます。",
			"*ＣＯＮＴＩＮＵＥ：中断データから再開します。",
			"*ＬＯＡＤ　ＧＡＭＥ：セーブデータを選んで再開します。",
			"*ＯＰＴＩＯＮ：設定を変更します。",
			"*ＨＥＬＰ：操作の説明を見ます。",
			"*ＥＮＤ：ゲームを終了します。",
			"",
			"*中断データやセーブデータがないときは",
			"*ＣＯＮＴＩＮＵＥとＬＯＡＤ　ＧＡＭＥは選べません。",
			"", "", "", "",
		},
		new string[] {
			"@0*フィールド",
			"",
			"*移動の方法はオプションの移動操作で選びます。",
			"*タッチ：クリックした場所へ歩きます。",
			"*パッド：画面の操作パッドで歩きます。",
			"*矢印キーでも歩けます。",
			"",
			"*人や物の前で決定すると話したり調べたりします。",
			"*メニューボタンでメニューを開きます。",
			"", "", "", "", "", "",
		},
		new string[] {
			"@0*メニュー",
			"",
			"*アイテムの使用、装備の変更、ステータスの確認、",
			"*セーブやオプションなどを行います。",
			"",
			"*項目をクリックして選びます。",
			"*戻るとフィールドに戻ります。",
			"", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*戦闘",
			"",
			"*コマンドをクリックして行動を選びます。",
			"*攻撃や技は相手を選んで決定します。",
			"*オートボタンで自動で戦います。",
			"*逃げると戦闘から抜け出せることがあります。",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*セーブとロード",
			"",
			"*メニューのシステムからセーブできます。",
			"*フィールドで移動すると中断データが保存され、",
			"*タイトルのＣＯＮＴＩＮＵＥで再開できます。",
			"*ＬＯＡＤ　ＧＡＭＥではセーブデータを選んで再開します。",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*オプション",
			"",
			"*音量、メッセージ速度、移動操作などを変更します。",
			"*項目を選んでもう一度クリックすると値が変わります。",
			"*音量はバーをクリックかドラッグして決めます。",
			"*設定は自動で保存されます。",
			"*初期設定に戻すですべての設定を元に戻します。",
			"", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*操作パッド設定",
			"",
			"*オプションの操作パッド設定で開きます。",
			"*左の四角いエリアをクリックかドラッグして",
			"*操作パッドの位置を決めます。",
			"*決定で保存し、やりなおしで元の位置に戻します。",
			"*透明度は選ぶたびに１０％ずつ変わります。",
			"", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*ゲームの終了",
			"",
			"*タイトル画面のＥＮＤかＥｓｃキーで確認が出ます。",
			"*はいで終了し、いいえで戻ります。",
			"*ゲーム中にＥｓｃキーを押すと",
			"*タイトルに戻るかどうかを確認します。",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*難易度",
			"",
			"*ＮＥＷ　ＧＡＭＥで難易度を選びます。",
			"*ＥＡＳＹ／ＮＯＲＭＡＬ／ＨＡＲＤ／ＫＩＬＬ",
			"*ゲーム中はオプションの難易度で変更できます。",
			"*タイトル画面からは変更できません。",
			"", "", "", "", "", "", "", "", "",
		},
	};

	// Ten topics, one per button of the topic list (help_head); each at least one screen
	static readonly string[][] e_help = {
		new string[] {
			"@0*Basic Controls",
			"",
			"*Click (tap) a button to select it.",
			"*Click the selected button again to confirm it.",
			"*Drag lists and texts to scroll them.",
			"",
			"@0*Keyboard",
			"*Arrow keys / WASD: move the cursor or the hero",
			"*Enter: confirm",
			"*PageUp / PageDown: scroll",
			"*Esc / Backspace: ask to quit or to return to the title",
			"",
			"@0*Reading the Help",
			"*Up/Down keys: scroll",
			"*Left/Right keys: turn the page (at an end, go to the other end)",
			"*Click the bar on the right: go to that place",
		},
		new string[] {
			"@0*Title Screen",
			"",
			"*New Game: choose a difficulty and start from the beginning.",
			"*Continue: resume from the suspend data.",
			"*Load Game: choose a save file and resume.",
			"*Option: change the settings.",
			"*Help: read about the controls.",
			"*End: quit the game.",
			"",
			"*Without suspend data or save files,",
			"*Continue and Load Game cannot be chosen.",
			"", "", "", "",
		},
		new string[] {
			"@0*Field",
			"",
			"*Choose how to move with the Movement option.",
			"*Tap: walk to the place you click.",
			"*Pad: walk with the on-screen pad.",
			"*The arrow keys also walk.",
			"",
			"*Confirm in front of people or things to talk or examine.",
			"*The menu button opens the menu.",
			"", "", "", "", "", "",
		},
		new string[] {
			"@0*Menu",
			"",
			"*Use items, change equipment, check the status,",
			"*save, change the options and more.",
			"",
			"*Click an entry to choose it.",
			"*Going back returns to the field.",
			"", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*Battle",
			"",
			"*Click a command to choose an action.",
			"*For attacks and skills, choose a target and confirm.",
			"*The Auto button fights automatically.",
			"*Escaping can get you out of the battle.",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*Save and Load",
			"",
			"*Save from System in the menu.",
			"*Moving on the field stores suspend data,",
			"*which Continue on the title screen resumes.",
			"*Load Game resumes from a save file you choose.",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*Options",
			"",
			"*Change the volumes, text speed, movement and more.",
			"*Select an entry and click it again to change its value.",
			"*Click or drag a volume bar to set the volume.",
			"*The settings are saved automatically.",
			"*Restore Defaults returns every setting to its default.",
			"", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*Pad Settings",
			"",
			"*Open them with Pad Settings in the options.",
			"*Click or drag inside the square area on the left",
			"*to place the on-screen pad.",
			"*Confirm saves it, Redo puts it back where it was.",
			"*Each choice of a transparency changes it by 10%.",
			"", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*Quitting",
			"",
			"*End on the title screen or the Esc key asks first.",
			"*Yes quits, No goes back.",
			"*The Esc key during the game asks",
			"*whether to return to the title screen.",
			"", "", "", "", "", "", "", "", "",
		},
		new string[] {
			"@0*Difficulty",
			"",
			"*Choose the difficulty in New Game:",
			"*Easy / Normal / Hard / Expert.",
			"*During the game, change it with the Difficulty option.",
			"*It cannot be changed from the title screen.",
			"", "", "", "", "", "", "", "", "",
		},
	};

}
