/*
 * Runs a scrolling list of buttons, a swipe check on a screen rectangle, a double-press detector,
 * and resets for the key buffers and the dialog cursor. All of these share state in gameSystem's
 * per-slot arrays. dram_button_ctrl runs per frame for one list slot. It reads drag_ctrl, moves
 * the list first through inertia and then through a snap ("hosei") offset, and stores the first
 * index and a pixel offset in drag_btn_idx, drag_btn_add_idx and drag_btn_add_posx/y.
 * dram_button_draw_ctrl reads those stored values to shift drawing. double_touch_ctrl clears last
 * frame's detections, so double_touch_chk only sees a result when called after it in the same
 * frame.
 */
using UnityEngine;

//ゲーム本体との共有データ定義
public partial class gameSystem {
	/*共有データ（テンプレート）*/

	int[][] check_key_dim_tbl;

	/// <summary>
	/// Two values per key work slot; key_buf_clear zeroes both for every slot below
	/// KEY_ALL_WORK_IDX.
	/// </summary>
	public	static	int [,]sys_key_ana;
	public	static	long sys_key_old_cnt_w = 0;
	//キー入力順番用
	public	static	int[] sys_key_draw_proc;

	/*内部用変数*/
	public volatile int[] old_mv_x = new int[3] {-1,-1,-1};
	public volatile int[] old_mv_y = new int[3] {-1,-1,-1};
	public volatile int[] old_mv_x2 = new int[3] {-1,-1,-1};
	public volatile int[] old_mv_y2 = new int[3] {-1,-1,-1};
	/// <summary>
	/// Screen position where a touch began inside the flick rectangle, per flick id; -1 means no
	/// swipe has started.
	/// </summary>
	int[] flick_start_x;
	int[] flick_start_y;
	/// <summary>
	/// Per touch slot (0 to 2), the Time.realtimeSinceStartup of a first press that is waiting for
	/// a second one.
	/// </summary>
	float[] double_touch_chk_time;
	/// <summary>
	/// Per touch slot: 0 idle, 1 first press seen, 2 double press detected this frame.
	/// </summary>
	byte[] double_touch_stat;
	/// <summary>
	/// Pixels per frame that a horizontal snap offset moves back toward zero; also the one-step
	/// offset fed in by a key press or a neighbour tap.
	/// </summary>
	public static readonly int DRAG_HOSEI_SPD = 2;	//補正が行われるスピードの値

	/// <summary>
	/// Returns the list index tapped this frame (drag_ctrl's rtn), or -1. On the early returns the
	/// ref arguments stay untouched. Otherwise list_start gets the first shown index, and list_idx
	/// gets that index plus the selected offset, but only while the list is at rest. Horizontal
	/// lists (drag_btn_mode 0) clamp between 0 and all_num - gyo; vertical ones wrap modulo
	/// drag_btn_list_all_num.
	/// </summary>
	private int dram_button_ctrl( int drag_id, ref int list_start, ref int list_idx, bool flick_on, long key ) {
		int flick_value = 0;
		int iii;
		int result = 0;
		int rtn;
		int posx;
		int posy;
		int dirflg;
		int retu;
		int gyo;
		int all_num;
		int last_idx = -1;
		int flick_long = 0;
		int addmove_posx = 0;
		int k_roll_spdut = 0;
		int old_idx = 0;
		if( drag_set_flg[drag_id] == 0 ) {
			return -1;
		}
		GameLib gl = gameLibWork;
		old_idx = drag_btn_idx[drag_id];
		int width = drag_btn_width[drag_id];
		int height = drag_btn_height[drag_id];
		all_num = drag_btn_list_all_num[drag_id];
		retu = drag_btn_retu[drag_id];
		gyo = drag_btn_gyo[drag_id];
		drag_btn_stat[drag_id] = 0;
		dirflg = drag_ctrl( drag_id, out posx, out posy, out rtn, out flick_long,out addmove_posx,
			flick_on,
			7,
			6 );
		// A list that fits on screen (all_num <= gyo * retu), or one still in a roll move, ignores
		// everything except a KEY_DIR_4 tap.
		if( ( all_num <= gyo * retu && dirflg != KEY_DIR_4 ) || ( dram_roll_move_flg[ drag_id ] != 0 && dirflg != KEY_DIR_4 ) ) {
			return -1;
		}
		// During a roll move a tap counts only on the selected button; otherwise it also counts on
		// its direct neighbours. Any other tap is dropped to 0.
		if( dirflg == KEY_DIR_4 && drag_btn_select_idx[ drag_id ] != -1 ) {
			if( dram_roll_move_flg[ drag_id ] != 0 && drag_btn_select_idx[ drag_id ] != rtn ) {
				dirflg = 0;
			} else if( dram_roll_move_flg[ drag_id ] == 0 &&
				( drag_btn_select_idx[ drag_id ] - 1 > rtn || drag_btn_select_idx[ drag_id ] + 1 < rtn ) ) {
				dirflg = 0;
			}
		}
		if( dirflg == KEY_DIR_5 ) {
			dirflg = 0;
		}
		drag_btn_stat[ drag_id ] = dirflg;
		int retu_add_idx = 0;
		int flick_hold = 0;
		// Inertia phase: speed left from a flick keeps moving the list until it dies down.
		if( drag_btn_spdx[ drag_id ] != 0 || drag_btn_spdy[ drag_id ] != 0 ) {
			//もし途中停止してしまっている場合には、続きから再度処理を起動させる。
			if( drag_start_x[ drag_id ] != -1 || drag_start_y[ drag_id ] != -1 ) {
				flick_hold = 1;
				result = 1;
				flick_value = drag_btn_addx[ drag_id ];
				flick_long = drag_btn_addy[ drag_id ];
				drag_btn_spdx[ drag_id ] = 0;
				drag_btn_spdy[ drag_id ] = 0;
				drag_btn_addx[ drag_id ] = 0;
				drag_btn_addy[ drag_id ] = 0;
				drag_btn_select_roll_cnt[ drag_id ] = 0;
			} else if( drag_btn_spdx[ drag_id ] != 0 ) {
				//横方向への移動
				drag_btn_addx[ drag_id ] += drag_btn_spdx[ drag_id ];
				if( drag_btn_spdx[ drag_id ] > 0 ) {
					// Horizontal speed falls by 5 per frame. Once it is below 5 either way, the
					// move ends and the offset is split into whole steps plus a snap offset.
					drag_btn_spdx[ drag_id ] -= 5;
				} else if( drag_btn_spdx[ drag_id ] < 0 ) {
					drag_btn_spdx[ drag_id ] += 5;
				}
				posx = drag_btn_addx[ drag_id ];
				if( drag_btn_spdx[ drag_id ] < 5 && drag_btn_spdx[ drag_id ] > -5 ) {
					drag_btn_addx[ drag_id ] = 0;
					drag_btn_spdx[ drag_id ] = 0;
					int tempx = posx;
					posx = 0;
					// Example with width 100: tempx -260 adds 2 steps. The 60 px remainder is over
					// half, so one more step is added, leaving hoseix 40, which shrinks by 2 a
					// frame.
					if( tempx < 0 && drag_btn_idx[ drag_id ] < all_num - gyo ) {
						drag_btn_idx[ drag_id ] += tempx * -1 / width;
						if( drag_btn_idx[ drag_id ] > all_num - gyo ) {
							drag_btn_idx[ drag_id ] = all_num - gyo;
						} else {
							if( tempx * -1 % width > width / 2 ) {
								drag_btn_idx[ drag_id ] += 1;
								tempx = width + tempx % width;
								drag_btn_hosei_addx[ drag_id ] = -DRAG_HOSEI_SPD;
							} else {
								drag_btn_hosei_addx[ drag_id ] = DRAG_HOSEI_SPD;
							}
							drag_btn_hoseix[ drag_id ] = tempx % width;
							posx = drag_btn_hoseix[ drag_id ];
							result = 1;
						}
					} else if( tempx > 0 && drag_btn_idx[ drag_id ] > 0 ) {
						// Moving back: tempx 130 with width 100 subtracts 2 steps and leaves -70.
						// As 70 is over half, one step is added back and hoseix becomes 30.
						drag_btn_idx[ drag_id ] += tempx * -1 / width - 1;
						tempx = tempx % width - width;
						if( drag_btn_idx[ drag_id ] < 0 ) {
							drag_btn_idx[ drag_id ] = 0;
						} else {
							if( tempx * -1 % width > width / 2 ) {
								drag_btn_idx[ drag_id ] += 1;
								tempx = width + tempx % width;
								drag_btn_hosei_addx[ drag_id ] = -DRAG_HOSEI_SPD;
							} else {
								drag_btn_hosei_addx[ drag_id ] = DRAG_HOSEI_SPD;
							}
							drag_btn_hoseix[ drag_id ] = tempx % width;
							posx = drag_btn_hoseix[ drag_id ];
							result = 1;
						}
					}
				} else {
					result = 1;
				}
			} else {
				//縦方向への移動
				drag_btn_addy[ drag_id ] += drag_btn_spdy[ drag_id ] / 65535;
				drag_btn_spdy[ drag_id ] = drag_btn_spdy[ drag_id ] * 85 / 100;
				posy = drag_btn_addy[ drag_id ];
				if( drag_btn_spdy[ drag_id ] / 65535 < 5 && drag_btn_spdy[ drag_id ] / 65535 > -5 ) {
					// The final pixel speed (at least 1) becomes the vertical snap step, so the
					// snap goes on at about the speed the roll ended with.
					int temp_s = drag_btn_spdy[ drag_id ] / 65535;
					if( temp_s < 0 ) {
						temp_s *= -1;
					} else if( temp_s == 0 ) {
						temp_s = 1;
					}
					
					drag_btn_addy[ drag_id ] = 0;
					drag_btn_spdy[ drag_id ] = 0;
					int tempy = posy;
					posy = 0;
					if( tempy < 0 ) {
						// Example: height 80, retu 2, tempy -100 adds one row (2), then another 2
						// for the 20 px remainder. hoseiy 60 then counts down to 0, and the index
						// wraps past the end of the list.
						drag_btn_idx[ drag_id ] += tempy * -1 / height * retu;
						if( tempy % height != 0 ) {
							drag_btn_idx[ drag_id ] += retu;
						}
						tempy = height + tempy % height;
						drag_btn_hosei_addy[ drag_id ] = -temp_s;
						if( drag_btn_idx[ drag_id ] >= drag_btn_list_all_num[ drag_id ] ) {
							drag_btn_idx[ drag_id ] -= drag_btn_list_all_num[ drag_id ];
						}
						drag_btn_hoseiy[ drag_id ] = tempy % height;
						posy = drag_btn_hoseiy[ drag_id ];
						result = 1;
					} else if( tempy > 0 ) {
						// A backward snap happens only if the index is above 0 or the last stored
						// step count was negative.
						if( drag_btn_idx[ drag_id ] > 0 || drag_btn_add_idx[ drag_id ] < 0 ) {
							if( tempy % height == 0 ) {
								drag_btn_idx[ drag_id ] += tempy * -1 / height * retu;
							} else {
								drag_btn_idx[ drag_id ] += tempy * -1 / height * retu - retu;
							}
							tempy = tempy % height - height;
							if( drag_btn_idx[ drag_id ] < 0 ) {
								drag_btn_idx[ drag_id ] += drag_btn_list_all_num[ drag_id ];
							}
							drag_btn_hosei_addy[ drag_id ] = temp_s;
							drag_btn_hoseiy[ drag_id ] = tempy % height;
							posy = drag_btn_hoseiy[ drag_id ];
							result = 1;
						}
					}
				} else {
					result = 1;
				}
			}
		} else if( drag_btn_hoseix[ drag_id ] != 0 || drag_btn_hoseiy[ drag_id ] != 0 ) {
			//もし途中停止してしまっている場合には、続きから再度処理を起動させる。
			if( drag_start_x[ drag_id ] != -1 || drag_start_y[ drag_id ] != -1 ) {
				flick_hold = 2;
				result = 1;
				flick_value = drag_btn_hoseix[ drag_id ];
				flick_long = drag_btn_hoseiy[ drag_id ];
				drag_btn_hoseix[ drag_id ] = 0;
				drag_btn_hoseiy[ drag_id ] = 0;
				drag_btn_hosei_addx[ drag_id ] = 0;
				drag_btn_hosei_addy[ drag_id ] = 0;
				drag_btn_select_roll_cnt[ drag_id ] = 0;
			} else {
				if( drag_btn_hoseix[ drag_id ] != 0 ) {
					drag_btn_hoseix[ drag_id ] += drag_btn_hosei_addx[ drag_id ];
					iii = drag_btn_hoseix[ drag_id ];
					if( iii < 0 ) {
						iii *= -1;
					}
					// Stops once the offset falls below one step or reaches a whole width, so it
					// never passes zero.
					if( iii < DRAG_HOSEI_SPD || iii >= width ) {
						drag_btn_hoseix[ drag_id ] = 0;
						drag_btn_hosei_addx[ drag_id ] = 0;
					}
					posx = drag_btn_hoseix[ drag_id ];
					result = 1;
				}
				if( drag_btn_hoseiy[ drag_id ] != 0 ) {
					drag_btn_hoseiy[ drag_id ] += drag_btn_hosei_addy[ drag_id ];
					iii = drag_btn_hoseiy[ drag_id ];
					if( iii < 0 ) {
						iii *= -1;
					}
					int kosa = drag_btn_hosei_addy[ drag_id ];
					if( kosa < 0 ) {
						kosa *= -1;
					}
					// Vertical snap steps vary (see temp_s), so the stop test uses the step's own
					// size instead of DRAG_HOSEI_SPD.
					if( iii < kosa || iii >= height ) {
						drag_btn_hoseiy[ drag_id ] = 0;
						drag_btn_hosei_addy[ drag_id ] = 0;
					}
					posy = drag_btn_hoseiy[ drag_id ];
					result = 1;
				}
			}
		} else {
			// When a roll started by a neighbour tap has settled, it is replayed as a tap on the
			// selected index, so last_idx reports it only after the list stops.
			if( drag_btn_select_roll_cnt[ drag_id ] > 0 ) {
				drag_btn_select_roll_cnt[ drag_id ] = 0;
				rtn = drag_btn_select_idx[ drag_id ];
				drag_btn_stat[ drag_id ] = KEY_DIR_4;
				dirflg = KEY_DIR_4;
			}
			// Entered when idle, or for a tap on a button other than the selected one; after the
			// filter above that means a neighbour.
			if( dirflg == 0 ||
				( dirflg == KEY_DIR_4 && drag_btn_select_idx[ drag_id ] != -1 &&
					( drag_btn_select_idx[ drag_id ] - 1 >= rtn ||
						drag_btn_select_idx[ drag_id ] + 1 <= rtn ) ) ) {
				// Key bit values 1 and 8 step the list by one row, 1 one way and 8 the other.
				// k_roll_spdut makes the rounding below take a full row.
				if( ( key & 9L ) != 0 && posx == 0 && posy == 0 ) {
					if( ( key & 1L ) != 0 ) {
						posy = DRAG_HOSEI_SPD;
					} else {
						posy = -DRAG_HOSEI_SPD;
					}
					k_roll_spdut = 1;
				} else if( dirflg == KEY_DIR_4 && drag_btn_select_idx[ drag_id ] != -1 ) {
					if( drag_btn_select_idx[ drag_id ] - 1 >= rtn ) {
						posy = DRAG_HOSEI_SPD;
					} else if( drag_btn_select_idx[ drag_id ] + 1 <= rtn ) {
						posy = -DRAG_HOSEI_SPD;
					}
					k_roll_spdut = 1;
					dirflg = 0;
					drag_btn_stat[ drag_id ] = dirflg;
					drag_btn_select_roll_cnt[ drag_id ] = 1;
				}
				if( posx != 0 || posy != 0 ) {
					int tempx = posx;
					int tempy = posy;
					posx = 0;
					posy = 0;
					if( drag_btn_mode[ drag_id ] == 0 ) {
						if( tempx < 0 && drag_btn_idx[ drag_id ] < all_num - gyo ) {
							drag_btn_idx[ drag_id ] += tempx * -1 / width;
							if( drag_btn_idx[ drag_id ] > all_num - gyo ) {
								drag_btn_idx[ drag_id ] = all_num - gyo;
							} else {
								if( tempx * -1 % width > width / 2 ) {
									drag_btn_idx[ drag_id ] += 1;
									tempx = width + tempx % width;
									drag_btn_hosei_addx[ drag_id ] = -DRAG_HOSEI_SPD;
								} else {
									drag_btn_hosei_addx[ drag_id ] = DRAG_HOSEI_SPD;
								}
								drag_btn_hoseix[ drag_id ] = tempx % width;
								posx = drag_btn_hoseix[ drag_id ];
								result = 1;
							}
						} else if( tempx > 0 && drag_btn_idx[ drag_id ] > 0 ) {
							drag_btn_idx[ drag_id ] += tempx * -1 / width - 1;
							tempx = tempx % width - width;
							if( drag_btn_idx[ drag_id ] < 0 ) {
								drag_btn_idx[ drag_id ] = 0;
							} else {
								if( tempx * -1 % width > width / 2 ) {
									drag_btn_idx[ drag_id ] += 1;
									tempx = width + tempx % width;
									drag_btn_hosei_addx[ drag_id ] = -DRAG_HOSEI_SPD;
								} else {
									drag_btn_hosei_addx[ drag_id ] = DRAG_HOSEI_SPD;
								}
								drag_btn_hoseix[ drag_id ] = tempx % width;
								posx = drag_btn_hoseix[ drag_id ];
								result = 1;
							}
						}
					} else {
						// With k_roll_spdut set, a 2 px offset still becomes a whole row: tempy -2
						// with height 80 adds retu and leaves hoseiy 78 to count down.
						if( tempy < 0 ) {
							drag_btn_idx[ drag_id ] += tempy * -1 / height * retu;
							if( tempy * -1 % height > height / 2 || k_roll_spdut != 0 ) {
								if( tempy % height != 0 ) {
									drag_btn_idx[ drag_id ] += retu;
								}
								if( drag_btn_idx[ drag_id ] >= drag_btn_list_all_num[ drag_id ] ) {
									drag_btn_idx[ drag_id ] -= drag_btn_list_all_num[ drag_id ];
								}
								tempy = height + tempy % height;
								drag_btn_hosei_addy[ drag_id ] = -DRAG_HOSEI_SPD;
							} else {
								drag_btn_hosei_addy[ drag_id ] = DRAG_HOSEI_SPD;
							}
							drag_btn_hoseiy[ drag_id ] = tempy % height;
							posy = drag_btn_hoseiy[ drag_id ];
							result = 1;
						} else if( tempy > 0 ) {
							if( tempy % height == 0 ) {
								drag_btn_idx[ drag_id ] += tempy * -1 / height * retu;
							} else {
								drag_btn_idx[ drag_id ] += tempy * -1 / height * retu - retu;
							}
							tempy = tempy % height - height;
							if( drag_btn_idx[ drag_id ] < 0 ) {
								drag_btn_idx[ drag_id ] += drag_btn_list_all_num[ drag_id ];
							}
							// The half-height rounding here applies only when k_roll_spdut is 0. A
							// key or tap step keeps the full row, so posy +2 gives hoseiy -78.
							if( tempy * -1 % height > height / 2 && k_roll_spdut == 0 ) {
								drag_btn_idx[ drag_id ] += retu;
								tempy = height + tempy % height;
								drag_btn_hosei_addy[ drag_id ] = -DRAG_HOSEI_SPD;
							} else {
								drag_btn_hosei_addy[ drag_id ] = DRAG_HOSEI_SPD;
							}
							drag_btn_hoseiy[ drag_id ] = tempy % height;
							posy = drag_btn_hoseiy[ drag_id ];
							result = 1;
						}
					}
				}
			} else if( dirflg >= 2 && dirflg <= 17 ) {
				result = 3;
			} else if( dirflg == 1 ) {
				result = 2;
			} else if( dirflg == KEY_DIR_4 ) {
				last_idx = rtn;
			}
		}
		// Resume after a touch stopped inertia or snap. The saved offset's whole steps go into the
		// index, and the remainder becomes the new drag start through drag_ctrl_start_pos_set.
		if( flick_hold != 0 ) {
			int tempx = flick_value;
			int tempy = flick_long;
			result = 1;
			if( drag_btn_mode[ drag_id ] == 0 ) {
				drag_btn_idx[ drag_id ] += tempx * -1 / width;
				posx = tempx % width;
				drag_ctrl_start_pos_set( drag_id, -posx, 0 );	//フリックを持続させる場合
			} else {
				drag_btn_idx[ drag_id ] += tempy * -1 / height * retu;
				posy = tempy % height;
				drag_ctrl_start_pos_set( drag_id, 0, -posy );	//フリックを持続させる場合
			}
			if( drag_btn_idx[ drag_id ] >= drag_btn_list_all_num[ drag_id ] ) {
				drag_btn_idx[ drag_id ] -= drag_btn_list_all_num[ drag_id ];
			} else if( drag_btn_idx[ drag_id ] < 0 ) {
				drag_btn_idx[ drag_id ] += drag_btn_list_all_num[ drag_id ];
			}
			drag_btn_stat[ drag_id ] = drag_mode[ drag_id ];
		}
		// Splits the pixel offset into a step count (retu_add_idx) and a sub-step offset, clamps
		// at the list ends, and for flick codes sets a new inertia speed.
		if( result != 0 ) {
			int tempx = posx;
			int tempy = posy;
			if( drag_btn_mode[ drag_id ] == 0 ) {
				if( posx < 0 ) {
					retu_add_idx = posx * -1 / width;
					posx %= width;
					if( drag_btn_idx[ drag_id ] + retu_add_idx >= all_num - gyo ) {
						posx = 0;
						drag_btn_idx[ drag_id ] = all_num - gyo;
						retu_add_idx = 0;
						// When result is 2 and the end was hit, the discarded offset is also added
						// into the stored drag start.
						if( result == 2 ) {
							drag_start_x[ drag_id ] = tempx + drag_start_x[ drag_id ];
							drag_start_y[ drag_id ] = tempy + drag_start_y[ drag_id ];
						}
					}
				} else if( posx > 0 ) {
					retu_add_idx = posx * -1 / width - 1;
					posx = posx % width - width;
					if( drag_btn_idx[ drag_id ] + retu_add_idx < 0 ) {
						posx = 0;
						drag_btn_idx[ drag_id ] = 0;
						retu_add_idx = 0;
						if( result == 2 ) {
							drag_start_x[ drag_id ] = tempx + drag_start_x[ drag_id ];
							drag_start_y[ drag_id ] = tempy + drag_start_y[ drag_id ];
						}
					}
				}
				// Codes 10 to 13 start speed -30 and codes 2 to 5 start +30; codes 11 and 3 double
				// it to ±60.
				if( dirflg >= 10 && dirflg <= 13 ) {
					drag_btn_spdx[ drag_id ] = -30;
					if( dirflg == 11 ) {
						drag_btn_spdx[ drag_id ] *= 2;
					}
					drag_btn_addx[ drag_id ] = tempx;
				} else if( dirflg >= 2 && dirflg <= 5 ) {
					drag_btn_spdx[ drag_id ] = 30;
					if( dirflg == 3 ) {
						drag_btn_spdx[ drag_id ] *= 2;
					}
					drag_btn_addx[ drag_id ] = tempx;
				}
			} else {
				if( posy < 0 ) {
					retu_add_idx = posy * -1 / height * retu;
					posy %= height;
					int temp_all;
					// Item count rounded up to full rows, e.g. all_num 7 with retu 3 gives 9.
					temp_all = (all_num + (retu - 1)) / retu * retu;
					// This end stop applies only while inertia moves. With gyo 3 and the values
					// above, a roll crossing index 9 - 2*3 = 3 stops there.
					if( drag_btn_spdx[ drag_id ] != 0 || drag_btn_spdy[ drag_id ] != 0 ) {
						if( drag_btn_idx[ drag_id ] + retu_add_idx >=
							temp_all - ( gyo - gyo / 2 ) * retu &&
							drag_btn_idx[ drag_id ] < temp_all - ( gyo - gyo / 2 ) * retu -
							retu ) {
							posy = 0;
							drag_btn_idx[ drag_id ] = temp_all - ( gyo - gyo / 2 ) * retu;
							retu_add_idx = 0;
							drag_btn_addy[ drag_id ] = 0;
							drag_btn_spdy[ drag_id ] = 0;
							if( result == 2 ) {
								drag_start_x[ drag_id ] = tempx + drag_start_x[ drag_id ];
								drag_start_y[ drag_id ] = tempy + drag_start_y[ drag_id ];
							}
						}
					}
				} else if( posy > 0 ) {
					retu_add_idx = posy * -1 / height * retu - retu;
					posy = posy % height - height;
					if( drag_btn_spdx[ drag_id ] != 0 || drag_btn_spdy[ drag_id ] != 0 ) {
						// At the start the limit is -(gyo/2)*retu. With gyo 3, retu 3 and all_num
						// 7, the roll stops at the wrapped index -3 + 7 = 4.
						if( drag_btn_idx[ drag_id ] + retu_add_idx <
							( ( gyo / 2 ) * retu * ( -1 ) ) ) {
							posy = 0;
							drag_btn_idx[ drag_id ] = ( ( gyo / 2 ) * retu * ( -1 ) ) + all_num;
							retu_add_idx = 0;
							drag_btn_addy[ drag_id ] = 0;
							drag_btn_spdy[ drag_id ] = 0;
							if( result == 2 ) {
								drag_start_x[ drag_id ] = tempx + drag_start_x[ drag_id ];
								drag_start_y[ drag_id ] = tempy + drag_start_y[ drag_id ];
							}
						}
					}
				}
				if( dirflg >= 6 && dirflg <= 9 ) {
					// Vertical flick speed grows by 10 per code: dirflg 6 gives -20 px per frame
					// and 8 gives -40, scaled by 65535.
					drag_btn_spdy[ drag_id ] = -( 20 + ( dirflg - 6 ) * 10 ) * 65535;
					drag_btn_addy[ drag_id ] = tempy;
				} else if( dirflg >= 14 && dirflg <= 17 ) {
					drag_btn_spdy[ drag_id ] = ( 20 + ( dirflg - 14 ) * 10 ) * 65535;
					drag_btn_addy[ drag_id ] = tempy;
				}
			}
		}
		list_start = drag_btn_idx[ drag_id ];
		// The selected list index updates only at rest, and it wraps once past all_num.
		if( posx == 0 && posy == 0 ) {
			list_idx = list_start + drag_btn_select_idx[ drag_id ];
			if( list_idx >= all_num ) {
				list_idx = list_idx - all_num;
			}
		}
		// These are what dram_button_draw_ctrl reads.
		drag_btn_add_idx[ drag_id ] = retu_add_idx;
		drag_btn_add_posx[ drag_id ] = posx;
		drag_btn_add_posy[ drag_id ] = posy;
		// Any change of the first index plays a sound request.
		if( old_idx != drag_btn_idx[ drag_id ] ) {
			snd_req_sub( gl, KEY_DIR_9, 1);
		}
		return ( last_idx );
	}

	/// <summary>
	/// Shifts the draw position while drag_btn_stat is 1 or a roll or snap is running. It adds the
	/// stored offset along the list's axis to x or y, sets list_start to the index plus the step
	/// count, and returns 1. Otherwise list_start is the bare index and it returns 0; unset slots
	/// return 0 with nothing changed.
	/// </summary>
	private int dram_button_draw_ctrl( int drag_id, ref int x, ref int y, ref int list_start ) {
		int idx;
		int cflg = 0;
		if( drag_set_flg[ drag_id ] == 0 ) {
			return 0;
		}
		int all_num = drag_btn_list_all_num[ drag_id ];
		int retu = drag_btn_retu[ drag_id ];
		int gyo = drag_btn_gyo[ drag_id ];
		//まず、先頭ボタンになる位置と合成数を求める
		idx = drag_btn_idx[ drag_id ];
		idx += drag_btn_add_idx[ drag_id ];
		int cnt;
		if( drag_btn_mode[ drag_id ] == 0 ) {
			cnt = gyo;
			if( drag_btn_add_posx[ drag_id ] != 0 ||
				drag_btn_add_posy[ drag_id ] != 0 ||
				drag_btn_hoseix[ drag_id ] != 0 ||
				drag_btn_hoseiy[ drag_id ] != 0 ||
				drag_btn_spdx[ drag_id ] != 0 ||
				drag_btn_spdy[ drag_id ] != 0 ) {
				cnt++;
			}
		} else {
			cnt = gyo * retu;
			if( drag_btn_add_posx[ drag_id ] != 0 ||
				drag_btn_add_posy[ drag_id ] != 0 ||
				drag_btn_hoseix[ drag_id ] != 0 ||
				drag_btn_hoseiy[ drag_id ] != 0 ||
				drag_btn_spdx[ drag_id ] != 0 ||
				drag_btn_spdy[ drag_id ] != 0 ) {
				cnt += retu;
			}
		}
		int posx;
		int posy;
		posx = posy = 0;
		if( drag_btn_stat[ drag_id ] == 1 ||
			drag_btn_spdx[ drag_id ] != 0 || drag_btn_spdy[ drag_id ] != 0 ||
			drag_btn_hoseix[ drag_id ] != 0 || drag_btn_hoseiy[ drag_id ] != 0 ) {
			if( drag_btn_mode[ drag_id ] == 0 ) {
				posx = drag_btn_add_posx[ drag_id ];
			} else {
				posy = drag_btn_add_posy[ drag_id ];
			}
			cflg = 1;
		}
		if( cflg != 0 || drag_btn_stat[ drag_id ] == 1 ) {
			//描画場所を調整する
			//原点補正を掛ける
			x = x + posx;
			y = y + posy;
			list_start = drag_btn_idx[ drag_id ] + drag_btn_add_idx[ drag_id ];
			return 1;
		} else {
			list_start = drag_btn_idx[ drag_id ];
		}
		return 0;
	}
	/*end*/
	
	public int flick_chk(int key_idx, int x, int y, int wh, int ht, int st_x, int st_y, int st_wh, int st_ht) {
		int flick_id = key_idx - KEY_DIR_ANA_ALL;
		flick_end_flg = 0;
		int return_value = -1;
		// Any DEF_KEY_MOVE bit in joy cancels the swipe.
		if((gameLibWork.joy & DEF_KEY_MOVE) != 0) {
			flick_start_x[flick_id] = -1;
			flick_start_y[flick_id] = -1;
			flick_time[flick_id] = 0;
			return -1;
		}
		if (touch_pos_x[0] != -1) {
			//判定処理
			int posx = touch_pos_x[0];
			int posy = touch_pos_y[0];
			if ((posx - screen_ofx > st_x) && (posx - screen_ofx < st_x + st_wh) &&
				(posy - screen_ofy > st_y) && (posy - screen_ofy < st_y + st_ht) ) {
				// The start point is taken only while flick_time is 0. A touch that lands outside
				// and slides in has already raised flick_time, so it never starts a swipe.
				if (flick_time[flick_id] == 0) {
					flick_start_x[flick_id] = posx;
					flick_start_y[flick_id] = posy;
				}
				flick_time[flick_id] = 1;
			} else {
				// Outside the rectangle flick_time counts up to 10; a release once it reaches 10
				// yields no swipe.
				if (flick_time[flick_id] < 10) {
					flick_time[flick_id]++;
				}
			}
		} else {
			if (flick_start_x[flick_id] >= 0 && flick_time[flick_id] < 10 && last_touch_pos_x[0] != -1) {
				int abs_x;
				int abs_y;
				abs_x = flick_start_x[flick_id] - last_touch_pos_x[0];
				if (abs_x < 0) {
					abs_x *= -1;
				} 
				abs_y = flick_start_y[flick_id] - last_touch_pos_y[0];
				if (abs_y < 0) {
					abs_y *= -1;
				}
				// A swipe needs more than 20 px on either axis. The larger axis wins, and ties go
				// horizontal. Example: start (100,100), end (150,110) gives abs_x 50 over abs_y 10
				// with a larger end x, so 0.
				if (abs_x > 20 || abs_y > 20) {
					if (abs_x >= abs_y) {
						return_value = 2;
						if (flick_start_x[flick_id] - last_touch_pos_x[0] < 0) {
							return_value = 0;
						}
					} else {
						return_value = 1;
						if (flick_start_y[flick_id] - last_touch_pos_y[0] < 0) {
							return_value = 3;
						}
					}
				}
				// Set even when neither axis passed 20 px.
				flick_end_flg = 1;
			}
			flick_start_x[flick_id] = -1;
			flick_start_y[flick_id] = -1;
			flick_time[flick_id] = 0;
		}
		return return_value;
	}

	/// <summary>
	/// Resets all key and touch input buffers. Every button key entry becomes ~0 (-1), analog
	/// values become 0, and move pairs, set indices and old_mv positions become -1.
	/// </summary>
	private void key_buf_clear() {
		shared_data.analog_key_dir_flg=0L;
		shared_data.analog_key_dir_flg_old=0L;
		shared_data.analog_key_dir_idx_old = 0;
		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;
		touch_ctrl_init();
		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;
		sys_key_buff_idx = 0;
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
			for (int j = 0; j < 8; j++) {
				sys_button_key[i, j] = ~0;
			}
			sys_key_ana[i, 0] = 0;
			sys_key_ana[i, 1] = 0;
			for (int j = 0; j < 3; j++) {
				for (int k = 0; k < 2; k++) {
					sys_button_set_move[i, j, k] = -1;
				}
			}
			sys_key_proc[i] = 0;
			sys_key_draw_proc[i] = 0;
			sys_button_set_idx[i] = -1;
			sys_button_key[i, KEY_DIR_SC_UP] = ~0;
		}
		for (int i = 0; i < 3; i++) {
			old_mv_x[i] = -1;
			old_mv_y[i] = -1;
			old_mv_x2[i] = -1;
			old_mv_y2[i] = -1;
		}
	}

	/// <summary>
	/// Turns double-press detection on or off and clears all three slots.
	/// </summary>
	private void double_touch_init(bool mode) {
		double_touch_chk_flg = mode;
		for (int i = 0; i < 3; i++) {
			double_touch_chk_time[i] = 0.0f;
			double_touch_stat[i] = 0;
		}
	}

	/// <summary>
	/// A tid of 0 to 2 checks that slot and any other tid checks all three. Always false while
	/// detection is off.
	/// </summary>
	private bool double_touch_chk(int tid) {
		bool ret = false;
		if (double_touch_chk_flg) {
			if (tid >= 0 && tid < 3) {
				if (double_touch_stat[tid] == 2) {
					ret = true;
				}
			} else {
				for (int i = 0; i < 3; i++) {
					if (double_touch_stat[i] == 2) {
						ret = true;
						break;
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Per-frame double-press state machine. A detection (state 2) lasts one frame and is cleared
	/// at the top of the next call.
	/// </summary>
	private void double_touch_ctrl() {
		if (double_touch_chk_flg) {
			//内部ステータスのクリア
			for (int i = 0; i < 3; i++) {
				if (double_touch_stat[i] == 2) {
					double_touch_stat[i] = 0;
				}
			}
			//マルチ
			int tid;
			int click_cnt = 0;
			int check_mode = 0;
			// Mouse button 0, Return, Space or CSteamBridge's A button count as one press.
			// check_mode is 0, so it goes to slot 0.
			if (Input.GetMouseButtonDown(0) ||
				Input.GetKeyDown(KeyCode.Return) ||
				Input.GetKeyDown(KeyCode.Space) ||
				CSteamBridge.IsButtonDown(CSteamBridge.EButton.A)
				) {
				click_cnt = 1;
			} else {
				click_cnt = 0;
			}

			for (int i = 0; i < click_cnt; i++) {
				bool f;
				if (check_mode == 0) {
					tid = 0;
					f = true;
				} else {
					UnityEngine.Touch touch = Input.GetTouch(i);
					tid = touch.fingerId;
					f = (touch.phase == TouchPhase.Began);
				}

				if (tid >= 0 && tid < 3) {
					//存在する
					if (double_touch_stat[tid] == 1) {//すでにタッチ開始になっている場合は2回の認識を狙う
						// A second press within 0.3 s of the first is a double; a later press
						// restarts the timer as a new first press.
						if ((Time.realtimeSinceStartup - double_touch_chk_time[tid]) < 0.3f) {
							if (f) { //認識！
								double_touch_stat[tid] = 2;
								double_touch_chk_time[tid] = 0.0f;	//同じ、ダブルではダブルの認識をさせない
							}
						} else {
							//再度更新
							double_touch_stat[tid] = 1;
							double_touch_chk_time[tid] = Time.realtimeSinceStartup;
						}
					} else {
						if (f) {
							//初期時間記録
							double_touch_stat[tid] = 1;
							double_touch_chk_time[tid] = Time.realtimeSinceStartup;
						}
					}
				}
			}
		}
	}
	/*end*/

	/*承認画面ダイアログ処理*/
	private void dim_key_work_init() {
		// check_key_dim_tbl must already have at least 10 entries. Each becomes 10 ints, indexed
		// [cursor x][cursor y] by check_dim_csr_idx.
		for (int i = 0; i < 10; i++) {
			check_key_dim_tbl[i] = new int[10];
		}
	}

	/// <summary>
	/// check_dim_csr_idx needs dim_key_work_init to run again after this before it can read the
	/// table.
	/// </summary>
	private void dim_key_work_free() {
		for (int i = 0; i < 10; i++) {
			check_key_dim_tbl[i] = null;
		}
	}

	private void dim_key_reset() {
		//どこに行くか
		sys_key_flg = 0;
		//どこで固まるか??
		sys_key_wait = 0;
		sys_menu_csr_add_x = 0;
		sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = 0;
		sys_menu_csr_add_y_old = 0;
	}

	/// <summary>
	/// Resets the dialog cursor search: minimums to 9999, index to -1, the cursor and its offsets,
	/// plus the icade button state and menu_ok_wait.
	/// </summary>
	private void check_dim_key_init() {
		check_key_dim_sx = 0;
		check_key_dim_sy = 0;
		check_key_dim_min_x = 9999;
		check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = 0;
		sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = 0;
		sys_menu_csr_add_y_old = 0;
		//カーソル初期設定
		check_dim_key_csr_init();
		dim_key_flg = 0;
		icade_btn_num = -1;
		icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		menu_ok_wait = 0;
	}
	
	private void check_dim_key_csr_init() {
		check_dim_key_csr_x = 0;
		check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}
	/// <summary>
	/// Stores a target cursor number and a wait count; check_dim_key_csr_init resets them to -1 and
	/// 0.
	/// </summary>
	private void check_dem_key_csr_pos_set(int num, int wait) {
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}
	//選択位置の実際のキー入力位置を返す
	private int check_dim_csr_idx() {
		// Maps the cursor cell to a key work slot and returns that slot's KEY_DIR_SC_UP entry in
		// sys_button_key. After key_buf_clear that entry is ~0, read as -1.
		int j = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		j = (int)sys_button_key[j, KEY_DIR_SC_UP];
		return j;
	}
	/*end*/
}
