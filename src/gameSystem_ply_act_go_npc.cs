public partial class gameSystem
{
    //-------- f --------
    private int[][] ply_act_ach_tbl;
                    
    //! キャラ行動.
	/// <summary>
	/// Runs one frame of the scripted action chosen by ply_act_flg for character num. It returns 1
	/// when the step is skipped and 2 when the landing starts a script event. It returns 0
	/// otherwise. Inside, 99 marks an action that finished this frame and is the only value that
	/// runs the landing checks at the end. A throw or arc that sets 0 or 1 instead skips them.
	/// </summary>
	private int ply_act_go( gameSystem.GameLib app, int num )
	{
		int	i, j, k, n, m, r, y, x;
		int ret = 0;
		int mod;
		int sub;
		int tbl;
		int chr_num;

		if( num < 2 )
		{
			// mod picks which pair of ply_act_mov_pos and ply_act_mov_sub entries holds the
			// target: slot 0 gives 2, slot 1 gives 4, and every other character shares pair 0. For
			// example, num 1 reads its target x from index 4 and its target y from index 5.
			mod = (num + 1) * 2;
			// The controlled character with zero hp is skipped before the frame counter below
			// advances. The other player slot keeps moving even at zero hp.
			if( num == app.plyIdx && app.gchr_hp[ num ] == 0 )
			{
				return 1;
			}
		}
		else
		{
			mod = 0;
		}

		chr_num = 0;


        // The branches below compare this frame counter against KEY_DIR_26 to force their move to
        // finish. Branches 6, 7, 9 and 11 and up reset it to 0 when they finish; branches 2, 3 and
        // 4 never reset it.
        app.ply_act_time_out++; // プレイヤーが何かしているとき.

		// Both early exits run after the counter increment, so a skipped frame still counts toward
		// the time-out.
		if( num > 2 && ( app.scr_hensu[ 4000 ] & KEY_DIR_2 ) != 0 )
		{
			return 1;
		}
		if( ( app.scr_hensu[ 4000 ] & 4096 ) != 0 && num != app.plyIdx )
		{
			return 1;
		}
		

		//  水平移動.
		if( app.ply_act_flg == 4 )
		{
			// The check comes before the step, so the switch happens one frame after the target is
			// passed. For example, from y 100 with a target of 125, y becomes 110, 120 and 130,
			// and on the fourth call it switches to flag 2 or 3. ply_act_init then restarts the
			// action under that flag.
			if( app.gchr_y[ num ] >= app.ply_act_mov_pos[ mod + 1 ] )
			{
				if( num == 1 )
				{
					app.ply_act_flg = 2;
				}
				else
				{
					app.ply_act_flg = 3;
				}
				ply_act_init( app, num, app.ply_act_flg );
			}
			else
			{
				sub = 10;
				// gchr_y and gchr_object_y are written together in every branch so both copies of
				// the position stay equal.
				app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + (short)sub );
			}
		}
		//  直進型移動
		else if( app.ply_act_flg == 2 || app.ply_act_flg == 3 )
		{
			// The point tested is the horizontal centre and the bottom row of the character's box.
			// It counts as arrived when within 8 of the target on both axes.
			x = app.gchr_x[ num ] + app.gchr_atr_size_x[ num ] / 2;
			y = app.gchr_y[ num ] + ( app.gchr_atr_size_y[ num ] - 1 );
			if(
				x >= app.ply_act_mov_pos[ mod ] - 8 && x <= app.ply_act_mov_pos[ mod ] + 8 &&
				y >= app.ply_act_mov_pos[ mod + 1 ] - 8 && y <= app.ply_act_mov_pos[ mod + 1 ] + 8
			  )
			{
				// The position is snapped so that centre and bottom sit exactly on the target.
				// ply_fmov holds the player slots' position times 65536, so it is rewritten
				// whenever a player slot is snapped. The flag goes to -1 without calling
				// ply_act_end, and ret stays 0.
				app.gchr_x[ num ] = app.gchr_object_x[ num ] = (short)( app.ply_act_mov_pos[ mod ] - ( app.gchr_atr_size_x[ num ] / 2 ) );
				app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.ply_act_mov_pos[ mod + 1 ] - ( app.gchr_atr_size_y[ num ] - 1 ) );

				if( num < 2 )
				{
					app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
					app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
				}
				app.gchr_spd_x[ num ] = app.gchr_spd_y[ num ] = 0;
				app.ply_act_flg = -1;
			}
			else
			{
				// Each axis moves only while it is outside its own window, using the speed divided
				// by KEY_DIR_18. If that integer quotient is 0, gchr_x is snapped to the target so
				// the axis cannot stall.
				if( x < app.ply_act_mov_pos[ mod ] - 8 || x > app.ply_act_mov_pos[ mod ] + 8 )
				{
					app.gchr_x[ num ] = app.gchr_object_x[ num ] = (short)( app.gchr_object_x[ num ] + (short)( app.gchr_spd_x[ num ] / KEY_DIR_18 ) );
					if( app.gchr_spd_x[ num ] / KEY_DIR_18 == 0 )
					{
						app.gchr_x[ num ] = (short)( app.ply_act_mov_pos[ mod ] - ( app.gchr_atr_size_x[ num ] / 2 ) );
					}
					if( num < 2 )
					{
						app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
					}
				}
				if( y < app.ply_act_mov_pos[ mod + 1 ] - 8 || y > app.ply_act_mov_pos[ mod + 1 ] + 8 )
				{
					app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + (short)( app.gchr_spd_y[ num ] / KEY_DIR_18 ) );
					if( app.gchr_spd_y[ num ] / KEY_DIR_18 == 0 )
					{
						app.gchr_y[ num ] = (short)( app.ply_act_mov_pos[ mod + 1 ] - ( app.gchr_atr_size_y[ num ] - 1 ) );
					}
					if( num < 2 )
					{
						app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
					}
				}
			}
		}
		//  打投移動.
		else if( app.ply_act_flg == 6 )
		{
			// For the partner character, bit 4 of scr_hensu[4000] pauses the throw.
			if( num == app.ply_sub_num && ( app.scr_hensu[ 4000 ] & 4 ) != 0 )
			{
				return 1;
			}

			// throw_ofs shrinks by the size of the vertical speed each frame and is clamped at 0.
			// For example, 5 with a speed of -3 gives 2, and the next frame gives -1, which is
			// clamped to 0.
			if( app.throw_ofs > 0 )
			{
				if( app.gchr_spd_y[ num ] > 0 )
				{
					app.throw_ofs -= app.gchr_spd_y[ num ];
				}
				else
				{
					app.throw_ofs += app.gchr_spd_y[ num ];
				}
			}
			if( app.throw_ofs < 0 )
			{
				app.throw_ofs = 0;
			}

			// Throws move by the full spd_y, not the speed divided by KEY_DIR_18 used by other
			// flags.
			app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + (short)( app.gchr_spd_y[ num ] ) );

			// A nonzero y in ply_act_mov_sub gives a first bounce height. Once y reaches it, the
			// value is cleared, so later frames take the else branch toward the real target.
			if( app.ply_act_mov_sub[ mod + 1 ] != 0 )
			{
				{
					// x closes in on the target by at most KEY_DIR_2 per frame in either
					// direction. A difference of 0 leaves it still.
					sub = app.ply_act_mov_pos[ mod ] - app.gchr_x[ num ];
					if( sub < 0 )
					{
						sub *= -1;
						if( sub > KEY_DIR_2 )
						{
							sub = KEY_DIR_2;
						}
						app.gchr_x[ num ] -= (short)sub;
						app.gchr_object_x[ num ] = app.gchr_x[ num ];
						if( num < 2 )
						{
							app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
						}
					}
					else if( sub > 0 )
					{
						if( sub > KEY_DIR_2 )
						{
							sub = KEY_DIR_2;
						}
						app.gchr_x[ num ] += (short)sub;
						app.gchr_object_x[ num ] = app.gchr_x[ num ];
						if( num < 2 )
						{
							app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
						}
					}
				}

				if( app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[ num ] <= app.ply_act_mov_sub[ mod + 1 ] )
				{
					app.ply_act_time_out = 0;
					app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.ply_act_mov_sub[ mod + 1 ];
					app.ply_act_mov_sub[ mod + 1 ] = 0;
					if( app.gchr_muki[ app.plyIdx ] == 1 )
					{
						// The speed is reversed and halved when the controlled character faces 1,
						// and doubled otherwise. For example, -8 becomes 4 or 16.
						app.gchr_spd_y[ num ] = (short)( app.gchr_spd_y[ num ] * -1 / 2 );
					}
					else
					{
						app.gchr_spd_y[ num ] = (short)( app.gchr_spd_y[ num ] * -1 * 2 );
					}
				}
			}
			else
			{
				{
					sub = app.ply_act_mov_pos[ mod ] - app.gchr_x[ num ];
					if( sub < 0 )
					{
						sub *= -1;
						if( sub > KEY_DIR_2 )
						{
							sub = KEY_DIR_2;
						}
						app.gchr_x[ num ] -= (short)sub;
						app.gchr_object_x[ num ] = app.gchr_x[ num ];
						if( num < 2 )
						{
							app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
						}
					}
					else if( sub > 0 )
					{
						if( sub > KEY_DIR_2 )
						{
							sub = KEY_DIR_2;
						}
						app.gchr_x[ num ] += (short)sub;
						app.gchr_object_x[ num ] = app.gchr_x[ num ];
						if( num < 2 )
						{
							app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
						}
					}
				}
				
				if( app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[ num ] >= app.ply_act_mov_pos[ mod + 1 ] )
				{
					app.ply_act_time_out = 0;
					// The flags are copied before ply_act_end, which clears several bits of
					// scr_hensu[4000].
					sub = app.scr_hensu[ 4000 ];
					app.gchr_x[ num ] = app.gchr_object_x[ num ] = app.ply_act_mov_pos[ mod ];
					app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.ply_act_mov_pos[ mod + 1 ];
					if( num < 2 )
					{
						app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
						app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
					}
					ret = 99;



					ply_act_end( app, num );
					// For type 0, when bit KEY_DIR_2 was clear, bit 2 is set and ply_main_chg runs
					// with ret still 99, so the landing checks also run. Otherwise ret becomes 0
					// or 1 and those checks are skipped.
					if( app.gchr_char_type[ num ] == 0 )
					{
						if( ( sub & KEY_DIR_2 ) == 0 )
						{
							app.scr_hensu[ 4000 ] |= 2;
							ply_main_chg( app );
						}
						else
						{
							ret = 0;
							if( ( sub & 2 ) != 0 )
							{
								ret = 1;
							}
						}
					}
					else if( app.gchr_char_type[ num ] == 1 )
					{
						if( app.gchr_dmg[ num ] == -1 )
						{
							app.gchr_dmg[ num ] = 0;
						}
					}
				}
			}
		}
		//  山なり移動
		else if( app.ply_act_flg == 7 )
		{
			if( num == app.ply_sub_num && ( app.scr_hensu[ 4000 ] & 4 ) != 0 )
			{
				return 1;
			}

			if( app.throw_ofs > 0 )
			{
				if( app.gchr_spd_y[ num ] > 0 )
				{
					app.throw_ofs -= app.gchr_spd_y[ num ];
				}
				else
				{
					app.throw_ofs += app.gchr_spd_y[ num ];
				}
			}
			if( app.throw_ofs < 0 )
			{
				app.throw_ofs = 0;
			}

			// ply_act_ach_max picks the arc row: 5 picks row 1, 6 picks row 2, 7 picks row 3, and
			// any other value picks row 0.
			tbl = 0;
			switch( app.ply_act_ach_max )
			{
				case  5:	tbl = 1;	break;
				case  6:	tbl = 2;	break;
				case  7:	tbl = 3;	break;
			}

			app.gchr_x[ num ] = app.gchr_object_x[ num ] = (short)( app.gchr_object_x[ num ] + (short)( app.gchr_spd_x[ num ] ) );
			// The row must hold at least ply_act_ach_max + 1 entries. Indices 0 through the max
			// are read before the count passes it. For example, a max of 6 reads entries 0 to 6
			// and finishes on the seventh frame.
			app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + (short)( ply_act_ach_tbl[ tbl ][ app.ply_act_ach_cnt ] ) );
			if( num < 2 )
			{
				app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
				app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
			}
			app.ply_act_ach_cnt++;

			if( app.ply_act_time_out > KEY_DIR_26 || app.ply_act_ach_cnt > app.ply_act_ach_max )
			{
				app.ply_act_time_out = 0;
				sub = app.scr_hensu[ 4000 ];
				app.gchr_x[ num ] = app.gchr_object_x[ num ] = app.ply_act_mov_pos[ mod ];
				app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.ply_act_mov_pos[ mod + 1 ];
				if( num < 2 )
				{
					app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
					app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
				}
				ret = 99;


				ply_act_end( app, num );
				if( app.gchr_char_type[ num ] == 0 )
				{
					if( ( sub & KEY_DIR_2 ) == 0 )
					{
						app.scr_hensu[ 4000 ] |= 2;
						ply_main_chg( app );
					}
					else
					{
						ret = 0;
						if( ( sub & 2 ) != 0 )
						{
							ret = 1;
						}
					}
				}
				else if( app.gchr_char_type[ num ] == 1 )
				{
					if( app.gchr_dmg[ num ] == -1 )
					{
						app.gchr_dmg[ num ] = 0;
					}
				}
			}
		}
		//  スライド移動
		else if( app.ply_act_flg == 9 )
		{
			// The fall step is gchr_spd, or 5 when that is 0. The move ends once y reaches the
			// controlled character's object y.
			i = app.gchr_spd[ num ];
			if( i == 0 )
			{
				i = 5;
			}
			app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + (short)i );

			if( app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[ num ] >= app.gchr_object_y[ app.plyIdx ] )
			{
				app.ply_act_time_out = 0;
				app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.gchr_object_y[ app.plyIdx ];
				ret = 99;

				// chr_num 9 marks a slide, which keeps the final chr_lift_save from running.
				chr_num = 9;

				// Types 0 and 1 end with ret 0. So the mode-0 lift save and the landing checks run
				// only for other character types.
				if( app.gchr_char_type[ num ] == 0 )
				{
					ret = 0;
				}
				else if( app.gchr_char_type[ num ] == 1 )
				{
					if( app.gchr_dmg[ num ] == -1 )
					{
						app.gchr_dmg[ num ] = 0;
					}
					ret = 0;
				}

				if( ret != 0 && ( app.scr_hensu[ 4000 ] & 8 ) != 0 )
				{
					chr_lift_save( app, app.scr_hensu[ 299 ], app.scr_hensu[ 300 ], num, 0 );
				}

				ply_act_end( app, num );
			}
		}
		//  重力・浮遊移動
		else if( app.ply_act_flg >= 11 && app.ply_act_flg <= KEY_DIR_SC_DN )
		{
			// k is this frame's distance to the target. It is stored in inhala_dis at the end, so
			// the next frame can tell when the distance stops shrinking.
			k = sub_dis_get( app, app.gchr_x[ num ], app.gchr_y[ num ], app.ply_act_mov_pos[ mod ], app.ply_act_mov_pos[ mod + 1 ] );

			//  通過ラインチェック.
			if( num < 2 )
			{
				// Each player slot keeps its own fall line, and it is loaded into the shared
				// draw_fall_line before the test.
				app.draw_fall_line = app.draw_fall_line_fall[ num ];
			}

			// The move finishes on time-out, when within KEY_DIR_2 of the target, when the
			// distance did not drop since last frame (for example, 40 then 42), or when a fall
			// line is set.
			if( app.ply_act_time_out > KEY_DIR_26 ||
				(
					k <= KEY_DIR_2 || k >= app.inhala_dis || app.draw_fall_line != 0
				)
			)
			{
				//  プレイヤーコントロール権を失った状態での継続移動.
				if( app.ply_act_num == num || ( num < 2 && ( app.scr_hensu[ 4000 ] & 4096 ) != 0 ) )
				{
					// n is a second character carried along with slot 0, and -1 means none. A
					// stored type-1 character is dropped instead and its damage mark of -1 is
					// cleared. When none is stored, only the bit-4 path reaches here, and it
					// carries slot 1.
					n = -1;
					if( num == 0 )
					{
						//  キャラクター１のリフト画像確認.
						if(
							( app.scr_hensu[ 4000 ] & 4 ) != 0 || ( ( app.scr_hensu[ 4000 ] & 8 ) != 0 && app.old_ply_act_num != -1 )
						)
						{
							if( app.old_ply_act_num != -1 )
							{
								n = app.old_ply_act_num;

								if( app.gchr_char_type[ n ] == 1 )
								{
									if( app.gchr_dmg[ n ] == -1 )
									{
										app.gchr_dmg[ n ] = 0;
									}
									n = app.old_ply_act_num = -1;
								}
							}
							else
							{
								n = 1;
							}
							if( n != -1 )
							{
								// The carried character keeps its vertical offset from num. For
								// example, n at y 80, num at y 100 and a target y of 60 put n at y
								// 40.
								x = app.ply_act_mov_pos[ mod ];
								y = app.gchr_y[ n ] - app.gchr_y[ num ];
								y += app.ply_act_mov_pos[ mod + 1 ];

								app.gchr_x[ n ] = app.gchr_object_x[ n ] = (short)x;
								app.gchr_y[ n ] = app.gchr_object_y[ n ] = (short)y;
							}
						}
					}

					app.ply_act_time_out = 0;
					app.gchr_x[ num ] = app.gchr_object_x[ num ] = app.ply_act_mov_pos[ mod ];
					app.gchr_y[ num ] = app.gchr_object_y[ num ] = app.ply_act_mov_pos[ mod + 1 ];

					if( num < 2 )
					{
						app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
						app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
					}



					// Except under flag KEY_DIR_SC_DN, this sets a fall line just below the feet
					// and drops by a step that grows by 1 each frame. The carried character drops
					// with it. Because the line is now nonzero, each later frame comes back here
					// until the step reaches 10.
					if( app.ply_act_flg != KEY_DIR_SC_DN )
					{
						app.chr_eve_num = num;

						//  事前計算.

						app.draw_fall_line = app.gchr_y[ num ] + app.gchr_atr_size_y[ num ] + 2;
						app.chr_eve_fal_siz++;
						app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + app.chr_eve_fal_siz );
						if( n != -1 )
						{
							app.chr_eve_num_sub = n;
							app.gchr_y[ n ] = app.gchr_object_y[ n ] = (short)( app.gchr_object_y[ n ] + app.chr_eve_fal_siz );
						}

						if( num < 2 )
						{
							app.draw_fall_line_fall[ num ] = app.draw_fall_line;
						}
					}



					// If the step starts at 0, the tenth frame ends the fall after a total drop of
					// 1 + 2 + ... + 10 = 55.
					if( app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10 )
					{


						ply_act_end( app, num );
						if( num == app.plyIdx )
						{
							app.separate_flg = 1;
						}
						// With bits 2 and 128 set, both players' spawn positions are reset from
						// their stored copies, and a map jump is requested through scr_hensu[6] =
						// 6. worpPos is read again after worp_pos_para_set.
						if( num < 2 && ( app.scr_hensu[ 4000 ] & 2 ) != 0 && ( app.scr_hensu[ 4000 ] & 128 ) != 0 )
						{
							app.worpPosX = app.scr_hensu[ 3732 + app.plyIdx ];
							app.worpPosY = app.scr_hensu[ 3734 + app.plyIdx ];
							app.scr_hensu[ 3714 + app.plyIdx ] = app.gchr_make_x[ app.plyIdx ] = (short)app.worpPosX;
							app.scr_hensu[ 3716 + app.plyIdx ] = app.gchr_make_y[ app.plyIdx ] = (short)app.worpPosY;
							app.scr_hensu[ 3714 + app.ply_sub_num ] = app.gchr_make_x[ app.ply_sub_num ] = app.scr_hensu[ 3732 + app.ply_sub_num ];
							app.scr_hensu[ 3716 + app.ply_sub_num ] = app.gchr_make_y[ app.ply_sub_num ] = app.scr_hensu[ 3734 + app.ply_sub_num ];

							worp_pos_para_set( app, app.plyIdx );

							app.worpPosX = app.scr_hensu[ 3732 + app.plyIdx ];
							app.worpPosY = app.scr_hensu[ 3734 + app.plyIdx ];
							app.worpMuki = app.gchr_muki[ app.plyIdx ];
							app.worpMap = app.scr_hensu[ 3730 + app.plyIdx ];
							app.scr_hensu[ 6 ] = 6;
							app.local_map_jmp = -1;


						}
						else
						{
							if( num == app.plyIdx )
							{
								app.mapEV_clr_cansel = 2;
							}
							worp_pos_para_set( app, num );
						}
					}
				}
			}
			else
			{
				app.gchr_x[ num ] = app.gchr_object_x[ num ] = (short)( app.gchr_object_x[ num ] + (short)( app.gchr_spd_x[ num ] / KEY_DIR_18 ) );
				app.gchr_y[ num ] = app.gchr_object_y[ num ] = (short)( app.gchr_object_y[ num ] + (short)( app.gchr_spd_y[ num ] / KEY_DIR_18 ) );

				if( num < 2 )
				{
					app.ply_fmov_x[ num ] = app.gchr_x[ num ] * 65536;
					app.ply_fmov_y[ num ] = app.gchr_y[ num ] * 65536;
				}
			}


			app.inhala_dis = k;
		}
		
		
		//  プレイヤー１に重なる.
		if( num != app.ply_act_num && ( app.scr_hensu[ 4000 ] & KEY_DIR_SC_UP ) != 0 )
		{
			app.gchr_x[ app.ply_act_num ] = app.gchr_object_x[ app.ply_act_num ] = app.gchr_x[ num ];
			app.gchr_y[ app.ply_act_num ] = app.gchr_object_y[ app.ply_act_num ] = (short)( app.gchr_y[ num ] - app.gchr_atr_size_y[ num ] + 8 );
			if( app.ply_act_num < 2 )
			{
				app.ply_fmov_x[ app.ply_act_num ] = app.gchr_x[ app.ply_act_num ] * 65536;
				app.ply_fmov_y[ app.ply_act_num ] = app.gchr_y[ app.ply_act_num ] * 65536;
			}
		}

		if( ret == 99 )
		{
			// ret is reused as the landing result. m records whether the talk check below found a
			// target.
			ret = n = m = 0;

			// Players, the warp character and move type 5 are ignored as landing targets.
			i = squ_hit_chk( app, num, app.gchr_object_x[ num ], app.gchr_object_y[ num ], 2 );

			//静止しないけど動作が終わる動き.
			if( i == app.worp_chr_idx )
			{
				i = -1;
			}
			if( i < 2 || ( i != -1 && app.gchr_move_type[ i ] == 5 ) )
			{
				i = -1;
			}

			int hit = 0;
			if( i != -1 )
			{
				// A candidate counts when several were hit, when it doesn't face 127, or when
				// chr_succes_chk accepts it. A floor under num cancels the event but still counts
				// as a hit, so the talk check is skipped.
				if( app.squ_hit_cnt > 1 || app.gchr_muki[ i ] != 127 || chr_succes_chk( app, num, i, 0 ) != 0 )
				{
					hit = 1;

					//  床チェック.
					if( map_floor_chk( app, num, app.gchr_object_x[ num ], app.gchr_object_y[ num ], app.gchr_muki[ num ], 2 ) != 0 )
					{
						i = -1;
					}
					else
					{
						if( app.gchr_char_type[ num ] == 1 )
						{
							app.scr_hensu[ 13 ] = 4;
						}
						app.scr_hensu[ 11 ] = (short)num;

						// scr_hensu[11] passes num to the event, and it is cleared again if no
						// event starts.
						if( Scr_event_go_chk( app, (short)i ) == true )
						{
							ret = 2;
						}
						else
						{
							app.scr_hensu[ 11 ] = 0;
						}
					}
				}
			}

			if( hit == 0 )
			{
				// i is -1 or at least 2 here. A rejected candidate uses the controlled character's
				// facing, and no candidate uses the partner's facing.
				sub = i > 1 ? app.plyIdx : app.ply_sub_num;

				app.gchr_move_muki[ num ] = app.gchr_muki[ sub ];
				// lif_thw_flg is set only for the duration of the talk_chk call.
				app.lif_thw_flg = 1;
				i = talk_chk( app, num, app.gchr_x[ num ], app.gchr_y[ num ], app.gchr_muki[ sub ], 3 );
				app.lif_thw_flg = 0;
				if( i >= 0 && i <= app.atrWlk[ 3 ] && app.gchr_char_type[ num ] != 1 )
				{
					if( num == 1 )
					{
						ply_efe_draw_clr( app );
						app.map_name_pha = 0;
					}
					m = 1;
				}
			}


			// A lift save in mode 1 is skipped for slides, for type 0 and when the talk check
			// matched.
			if( chr_num != 9 && app.gchr_char_type[ num ] != 0 && m == 0 )
			{
				chr_lift_save( app, app.scr_hensu[ 299 ], app.scr_hensu[ 300 ], num, 1 );
			}
		}
		return ret;
	}
	//  移動終わったキャラをほっとく処理.
	private void ply_act_end( gameSystem.GameLib app, int num )
	{
		// ply_act_end is the common finish used by the throw, arc, slide and fall branches. It
		// leaves the character idle with zero speed and sets the action flag to -1.
		shared_data.syswindow_key_on_wait += 2;

		if( num == app.plyIdx )
		{
			if( ( app.scr_hensu[ 4000 ] & KEY_DIR_2 ) != 0 )
			{
				app.joy_wait = 3;
			}
			app.scr_hensu[ 4000 ] &= ~( 16 + 32 );
		}
		else
		{
			// For a character other than the controlled one, the carry bits are cleared and
			// ply_act_num is released.
			app.scr_hensu[ 4000 ] &= ~( 4 + 8 + 1024 );
			if( num > 2 )
			{
				app.scr_hensu[ 4000 ] &= ~32;
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[ num ] = app.gchr_spd_y[ num ] = 0;
		chr_height_set( app, num );

		app.gchr_flg[ num ] &= ~64;
		app.ply_act_flg = -1;
		app.worpWalkOld = app.worpWalk = 0;
	}
	//  キャラクター切り替え.
	private void ply_main_chg( gameSystem.GameLib app )
	{
		int i, j, k, n;

		// n is read before the switch, so the hp is saved for the outgoing player.
		n = app.scr_hensu[ 269 + app.plyIdx ];
		// Nothing happens unless scr_hensu[305] is 0. When the two players' maps differ and
		// continue_flg is 0, it sets game phase 12 and returns before saving anything.
		if( app.scr_hensu[ 305 ] == 0 )
		{
			if( app.continue_flg == 0 && app.scr_hensu[ 3730 ] != app.scr_hensu[ 3731 ] )
			{
				app.gamPha = 12;
				app.continue_flg = 2;

				return;
			}
			// The map is packed as the low 6 bits of scr_hensu[299] shifted left by 2, ORed with
			// scr_hensu[300]. For example, 5 and 2 give 22. Values of scr_hensu[300] above 3 would
			// overlap the shifted bits.
			app.scr_hensu[ 3730 + app.plyIdx ] = (short)( ( ( app.scr_hensu[ 299 ] & 0b11_1111 ) << 2 ) | app.scr_hensu[ 300 ] );
			if( n >= 0 && n < 2 )
			{
				app.scr_hensu[ 3718 + n ] = app.gchr_hp[ app.plyIdx ];
			}
			app.scr_hensu[ 3714 + app.plyIdx ] = app.gchr_object_x[ app.plyIdx ];
			app.scr_hensu[ 3716 + app.plyIdx ] = app.gchr_object_y[ app.plyIdx ];

			if( app.scr_hensu[ 3730 ] != app.scr_hensu[ 3731 ] )
			{
				app.scr_hensu[ 6 ] = 6;
				app.worpMap = app.scr_hensu[ 3730 + app.ply_sub_num ];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			// Without bit 2, the two slots swap positions (current, object and old) and the
			// players swap facings. With bit 2, only the controlled character faces 3.
			if( ( app.scr_hensu[ 4000 ] & 2 ) == 0 )
			{
				j = app.gchr_object_x[ 0 ];
				k = app.gchr_object_y[ 0 ];

				//  プレイヤー座標の入れ替え.
				app.gchr_x[ 0 ] = app.gchr_object_x[ 0 ] = app.gchr_old_x[ 0 ] = app.gchr_object_x[ 1 ];
				app.gchr_y[ 0 ] = app.gchr_object_y[ 0 ] = app.gchr_old_y[ 0 ] = app.gchr_object_y[ 1 ];
				app.gchr_x[ 1 ] = app.gchr_object_x[ 1 ] = app.gchr_old_x[ 1 ] = (short)j;
				app.gchr_y[ 1 ] = app.gchr_object_y[ 1 ] = app.gchr_old_y[ 1 ] = (short)k;

				i = app.gchr_muki[ app.plyIdx ];
				app.gchr_muki[ app.plyIdx ] = app.gchr_move_muki[ app.plyIdx ] = app.gchr_muki[ app.ply_sub_num ];
				app.gchr_muki[ app.ply_sub_num ] = app.gchr_move_muki[ app.ply_sub_num ] = (sbyte)i;

				chr_height_set( app, app.ply_sub_num );
				app.ply_fmov_x[ 0 ] = app.gchr_x[ 0 ] * 65536;
				app.ply_fmov_y[ 0 ] = app.gchr_y[ 0 ] * 65536;
				app.ply_fmov_muki[ 0 ] = app.gchr_muki[ 0 ];
			}
			else
			{
				app.gchr_muki[ app.plyIdx ] = 3;
			}

			// Integer division: a cel_move_cnt above 60 gives a speed of 0.
			app.gchr_spd[ app.ply_sub_num ] = (short)( 60 / cel_move_cnt );
			// scr_hensu[4001] holds the active index, so its old value becomes the partner and the
			// toggled value becomes plyIdx. For example, 0 gives partner 0 and active 1.
			app.ply_sub_num = (sbyte)app.scr_hensu[ 4001 ];

			app.scr_hensu[ 4001 ] = (short)( ( app.scr_hensu[ 4001 ] + 1 ) & 1 );
			if( app.scr_hensu[ 290 ] == 0 )
			{
				app.scr_hensu[ 291 ] = app.scr_hensu[ 4001 ];
			}
			else
			{
				// The two entries at 291 and 292 are scanned. If neither already holds the new
				// active index, it goes into the slot holding the new partner, or into slot 0 if
				// neither holds the partner.
				int envNum = -1;
				for( j = 0; j < 2; j++ )
				{
					if( app.scr_hensu[ 291 + j ] == app.ply_sub_num )
					{
						envNum = j;
					}
					else if( app.scr_hensu[ 291 + j ] == app.scr_hensu[ 4001 ] )
					{
						break;
					}
				}
				if( j == 2 )
				{
					if( envNum == -1 )
					{
						envNum = 0;
					}
					app.scr_hensu[ 291 + envNum ] = app.scr_hensu[ 4001 ];
				}
			}

			gctrl_char_view_change( app, app.scr_hensu[ 4001 ] );


			app.cptDrw |= 2;


			app.plyIdx = (sbyte)app.scr_hensu[ 4001 ];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;

			// A stored position of either player outside the scroll area sets next_sroll_init to
			// 3.
			if( scroll_area_chk( app, app.scr_hensu[ 3714 ], app.scr_hensu[ 3716 ] ) == 0 || scroll_area_chk( app, app.scr_hensu[ 3715 ], app.scr_hensu[ 3717 ] ) == 0 )
			{
				app.next_sroll_init = 3;
			}
		}
	}
	//  スクロール範囲チェック.
	private int scroll_area_chk( gameSystem.GameLib app, int x, int y )
	{
		// The minimum is inclusive and the maximum is exclusive. The function returns 1 inside and
		// 0 outside.
		if( x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y )
		{
			return 1;
		}
		return 0;
	}
	//  一緒に移動キャラクター初期化.
	private void ply_npc_init( gameSystem.GameLib app )
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}
	//  一緒に移動キャラクター処理対象取得.
	private int ply_npc_get( gameSystem.GameLib app )
	{
		int i = 0;
		// The partner NPC counts only when scr_hensu[3705] is positive and equals ply_npc_img and
		// ply_npc_num is set. The function returns that number, or 0 otherwise.
		if( app.scr_hensu[ 3705 ] > 0 && app.ply_npc_num > 0 && app.scr_hensu[ 3705 ] == app.ply_npc_img )
		{
			i = app.ply_npc_num;
		}
		return i;
	}
	//  一緒に移動キャラクター処理確認.
	private int ply_npc_chk( gameSystem.GameLib app )
	{
		int i = 0;
		// This uses the same condition as ply_npc_get but returns 1 or 0.
		if( app.scr_hensu[ 3705 ] > 0 && app.ply_npc_num > 0 && app.scr_hensu[ 3705 ] == app.ply_npc_img )
		{
			i = 1;
		}
		return i;
	}
	//  一緒に移動キャラクター動作確認.
	private int ply_npc_act_chk( gameSystem.GameLib app )
	{
		int i = 0;
		int j = ply_npc_get( app );
		if( j > 0 )
		{
			// It counts only when bit 2 of scr_hensu[4000] is clear or slot 0 is the controlled
			// character.
			if( ( app.scr_hensu[ 4000 ] & 2 ) == 0 || app.plyIdx == 0 )
			{
				i = 1;
			}
		}
		return i;
	}
	//  キャラ間距離取得.
	private int chr_dis_get( gameSystem.GameLib app, int num1, int num2, int mod )
	{
		// Distances are measured between box centres at the object positions. mod 0 uses
		// sub_dis_get and any other mod uses sub_dis_get_light.
		int i = app.gchr_object_x[ num1 ] + app.gchr_atr_size_x[ num1 ] / 2;
		int j = app.gchr_object_y[ num1 ] + app.gchr_atr_size_y[ num1 ] / 2;

		int k;
		if( mod == 0 )
		{
			k = sub_dis_get( app, i, j, app.gchr_object_x[ num2 ] + app.gchr_atr_size_x[ num2 ] / 2, app.gchr_object_y[ num2 ] + app.gchr_atr_size_y[ num2 ] / 2 );
		}
		else
		{
			k = sub_dis_get_light( app, i, j, app.gchr_object_x[ num2 ] + app.gchr_atr_size_x[ num2 ] / 2, app.gchr_object_y[ num2 ] + app.gchr_atr_size_y[ num2 ] / 2 );
		}
		return k;
	}
	//  キャラと対象のワイド範囲確認.
	private int chr_wid_range_chk( gameSystem.GameLib app, int num, int trg, int vec, int siz )
	{
		int i = app.gchr_x[ num ];
		int j = app.gchr_y[ num ];
		int k, m;

		int n = app.gchr_x[ num ] + ( app.gchr_atr_size_x[ num ] - 1 );
		int r = app.gchr_y[ num ] + ( app.gchr_atr_size_y[ num ] - 1 );

		// num's box is widened by siz on chosen sides. vec 0 widens right, 1 top, 2 left and 3
		// bottom. vec 4 widens right and top, 5 left and top, 6 left and bottom, and 7 right and
		// bottom. Any other value widens all four sides.
		if( vec == 0 )
		{
			n += siz;
		}
		else if( vec == 1 )
		{
			j -= siz;
		}
		else if( vec == 2 )
		{
			i -= siz;
		}
		else if( vec == 3 )
		{
			r += siz;
		}
		else if( vec == 4 )
		{
			n += siz;
			j -= siz;
		}
		else if( vec == 5 )
		{
			i -= siz;
			j -= siz;
		}
		else if( vec == 6 )
		{
			i -= siz;
			r += siz;
		}
		else if( vec == 7 )
		{
			n += siz;
			r += siz;
		}
		else
		{
			i -= siz;
			j -= siz;
			n += siz;
			r += siz;
		}

		k = app.gchr_x[ trg ];
		m = app.gchr_y[ trg ];

		int q = app.gchr_x[ trg ] + ( app.gchr_atr_size_x[ trg ] - 1 );
		int y = app.gchr_y[ trg ] + ( app.gchr_atr_size_y[ trg ] - 1 );
		// The comparisons are strict, so boxes that only share an edge don't count. For example, x
		// 0 and width 16 give a right edge of 15, and vec 0 with siz 8 moves it to 23, which
		// overlaps a target starting at x 20.
		if( i < q && n > k && j < y && r > m )
		{
			return 1;
		}
		return 0;
	}
}
