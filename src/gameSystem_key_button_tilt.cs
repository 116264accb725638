/*
 * Turns touch events on screen button rectangles into key flag bits, and device tilt into the same
 * direction bits. Each touch handler first maps the point to a touch slot with touch_posi_idx_chk.
 * It hit-tests every slot of sys_button_key and runs the per-button handler that sys_key_proc
 * selects. It then updates the double-buffered on/off words and the per-slot tables, so a press,
 * its moves and its release share state through sys_button_set_idx, sys_button_set_move and
 * sys_buton_old_posi. With mode 0 the handlers only OR flags into in_key_work or out_key_work.
 * Tilt keys come from sys_katamui_sensor_ctrl, which compares angles from the latest sample with a
 * baseline taken during an init_wait countdown that sys_katamuki_init or sys_katamuki_deg_init
 * starts.
 */
using UnityEngine;


public partial class gameSystem
{


	/// <summary>
	/// Used in key_on_proc_ana as the widths, in 4096-per-turn units, of the single-axis and the
	/// diagonal direction sectors.
	/// </summary>
	public static readonly int E_DIR_4DIR;
	public static readonly int E_DIR_8DIR;

	/// <summary>
	/// Column 4 of each row is read in sys_key_button_move as the button index this touch was last
	/// counted on, or -1.
	/// </summary>
	public static long[,] touch_posi_work;
	/// <summary>
	/// Last direction flags the analog pad produced; a touch returning to the pad centre publishes
	/// it once and then zeroes it.
	/// </summary>
	public static long old_key;
	public static gameSystem.GameWork	gameWork;
	public static gameSystem.KATAMUKI_KEY	_katamuki_key_work;
	/// <summary>
	/// An x of 9999 marks "no baseline yet"; init_wait counts calls of sys_katamui_sensor_ctrl that
	/// still re-take the baseline.
	/// </summary>
	public static gameSystem.KATAMUKI		_sys_katamuki = new gameSystem.KATAMUKI();
	/// <summary>
	/// Latest tilt sample; angles for both the baseline and the current reading are computed from
	/// it.
	/// </summary>
	public static gameSystem.KATAMUKI		_sys_now_katamuki = new gameSystem.KATAMUKI();

	/// <summary>
	/// Two halves indexed by sys_key_buff_idx; the other half is (sys_key_buff_idx + 1) &amp; 1, so
	/// index 1 pairs with 0.
	/// </summary>
	public static long[] sys_on_key_buff  = new long[2];
	public static long[] sys_off_key_buff = new long[2];
	/// <summary>
	/// Per touch slot, the flag of the button that slot last pressed; a release ORs it into the off
	/// word with the released button's own flag, then clears it.
	/// </summary>
	public static long[] last_sys_key_buff = new long[3];
	/// <summary>
	/// Per touch slot, flags of buttons released while the finger was still inside their rectangle.
	/// </summary>
	public static long[] up_sys_key_buff = new long[3];

	/// <summary>
	/// Per button slot: columns 0-3 are the hit rectangle x, y, width, height, with both edges
	/// inclusive; column 0 = -1 marks an empty slot. Columns 4, 6, 8 and 5, 7, 9 give the analog
	/// pad centre. gameSystem_dim_key_pad_move.cs also uses column 11 (flag bit number), KEY_DIR_SC_UP (key
	/// number, -1 when free), KEY_DIR_SC_DN (tag) and 14 (lifetime).
	/// </summary>
	public long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
	/// <summary>
	/// Per button state: -1 when released, otherwise SYS_KEY_BUTTON_ON or SYS_KEY_BUTTON_MOVE.
	/// </summary>
	public static int[] sys_button_set_idx = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Per button, row 0 is the press point, row 1 the release point (-1, -1 while held), row 2 the
	/// latest point; handlers read rows 0 and 2.
	/// </summary>
	public static int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];
	/// <summary>
	/// Per touch slot: last x, last y and the button index held by that touch, or -1.
	/// </summary>
	public static int[,] sys_buton_old_posi = new int[4, 3];

	/// <summary>
	/// Indexed by button slot: 0 runs no handler, 1 key_on_proc_menu, 2 key_on_proc, 3
	/// key_on_proc_ana; each touch handler switches on this value.
	/// </summary>
	public static int[] sys_key_proc  = new int[130] {
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		1, // w1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		0, // n1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		2, // b1_kihon,
		3, // a1_kihon,
		3, // a2_kihon,
		3, // a3_kihon,
		3, // a4_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
		0, // no_kihon,
	};
	
	/// <summary>
	/// Press handler. With mode nonzero it presses only the first button whose rectangle contains
	/// the point; with mode 0 it keeps scanning and ORs the flag of every containing button into
	/// in_key_work.
	/// </summary>
	public void sys_key_button_on(int x, int y, int mode)
	{
		int i, pos, button;
		int pos_idx;

		pos_idx = touch_posi_idx_chk(x, y, mode);
		if (pos_idx == -1) return;

		// While shared_data.sys_key_req_wait is nonzero, the event is dropped after the slot
		// lookup; the move and release handlers do the same.
		if(shared_data.sys_key_req_wait != 0) return;

		pos=x;
		button=y;

		if (pos_idx != -1){
			if(mode != 0) {
				sys_buton_old_posi[pos_idx, 0] = pos;
				sys_buton_old_posi[pos_idx, 1] = button;
				sys_buton_old_posi[pos_idx, 2] = -1;

				if(icade_btn_on_cnt > 2) icade_btn_on_cnt = 2;
			}

			// Edges are inclusive: a button at x 100, width 50 accepts x from 100 through 150.
			for(i=0; i < KEY_ALL_WORK_IDX; i++) {
				if( sys_button_key[i, 0 ] != -1 && sys_button_key[ i, 0 ] <= pos   && pos    <= sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] &&
				    sys_button_key[ i, 1 ] <= button && button <= sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] )
				{

					if(mode != 0) {
						sys_buton_old_posi[pos_idx, 2] = i;

						sys_button_set_move[i, 0, 0] = x;
						sys_button_set_move[i, 0, 1] = y;
						sys_button_set_move[i, 1, 0] = -1;
						sys_button_set_move[i, 1, 1] = -1;
						// The latest point is seeded only if the button was released, so a second
						// touch landing on an already held button does not move its current point.
						if(sys_button_set_idx[i] == -1) {
							sys_button_set_move[i, 2, 0] = x;
							sys_button_set_move[i, 2, 1] = y;
						}

						// Rows 0-2 are written first because the handler reads them, e.g.
						// key_on_proc copies row 2 into the analog gauge.
						switch(sys_key_proc[i]) {
						case 0:
							// kk_na
							break;
						case 1:
							// kk_w1
							key_on_proc_menu( i, SYS_KEY_BUTTON_ON);
							break;
						case 2:
							// kk_b1
							key_on_proc( i, SYS_KEY_BUTTON_ON);
							break;
						case 3:
							// kk_a1
							key_on_proc_ana( i, SYS_KEY_BUTTON_ON);
							break;
						}

						// Clearing the bit in both off halves ensures neither half still reports
						// this button as released when the press is recorded in the current on
						// word.
						sys_off_key_buff[(int) sys_key_buff_idx] &= ~key_idx_flg_tbl[i];
						sys_off_key_buff[(int) (sys_key_buff_idx+1) & 0x01] &= ~key_idx_flg_tbl[i];
						sys_on_key_buff[(int) sys_key_buff_idx] |= key_idx_flg_tbl[i];
						last_sys_key_buff[pos_idx] = key_idx_flg_tbl[i];

						sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;

						// Returning here means overlapping buttons never get pressed together by
						// one touch.
						return;
					}else{
						in_key_work |= key_idx_flg_tbl[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Move handler. It finds the first button under the point and releases the button this touch
	/// held before if it differs. It then either reports the move on the new button or turns it
	/// into a press.
	/// </summary>
	public void sys_key_button_move(int x, int y, int mode)
	{
		int i, pos, button;
		int move_idx, on_idx, pos_idx;

		pos_idx = touch_posi_idx_chk(x, y, mode);
		if (pos_idx == -1) return;

		if(shared_data.sys_key_req_wait != 0) return;

		pos=x;
		button=y;

		on_idx = -1;

		i=0;
		move_idx = -1;
		// Stops at the first hit, so with overlapping rectangles the lowest slot index wins.
		while(i < KEY_ALL_WORK_IDX && move_idx == -1) {
			if( sys_button_key[i, 0 ] != -1 && sys_button_key[ i, 0 ] <= pos   && pos    <= sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] &&
			    sys_button_key[ i, 1 ] <= button && button <= sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] )
			{
				move_idx = i;
			}
			i++;
		}

		int l_old_idx = -1;
		if(move_idx != -1) {
			// Same button as before: nothing to release. A different one is kept in l_old_idx and
			// released below.
			if((int) touch_posi_work[pos_idx, 4] == move_idx) {
			}else{
				l_old_idx = (int) touch_posi_work[pos_idx, 4];
			}
		}else{
			// No button under the point and no recorded button: every button whose rectangle lies
			// within 320 of the point on both axes gets the release steps. lx and ld stay 0 on an
			// axis the point is inside. Example: rectangle x 100-200, y 100-150, point (250, 120)
			// gives lx 50, ld 0, so that button is released. This path runs for mode 0 too.
			l_old_idx = (int) touch_posi_work[pos_idx, 4];
			if (l_old_idx != KEY_DIR_MOVE && l_old_idx == -1) {
				int lx, ld;
				for(i=0; i < KEY_ALL_WORK_IDX; i++) {
					if( sys_button_key[i, 0 ] != -1 ) {
						lx = 0;
						ld = 0;
						if ( pos < sys_button_key[ i, 0 ] ) lx = (int) (sys_button_key[ i, 0 ] - pos);
						else if ( pos > sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] ) lx = (int) (pos - (sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ]) );
						if ( button < sys_button_key[ i, 1 ] ) ld = (int) (sys_button_key[ i, 1 ] - button);
						else if ( button > sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] ) ld = (int) (button - (sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ]) );

						if ( lx < 320 && ld < 320) {
							sys_button_set_move[i, 1, 0] = x;
							sys_button_set_move[i, 1, 1] = y;
							sys_button_set_move[i, 2, 0] = x;
							sys_button_set_move[i, 2, 1] = y;

							switch(sys_key_proc[i]) {
							case 0:
								// kk_na
								break;
							case 1:
								// kk_w1
								key_on_proc_menu( i, SYS_KEY_BUTTON_OFF);
								break;
							case 2:
								// kk_b1
								key_on_proc( i, SYS_KEY_BUTTON_OFF);
								break;
							case 3:
								// kk_a1
								key_on_proc_ana( i, SYS_KEY_BUTTON_OFF);
								break;
							}

							// The off word gets the released button's flag plus whatever this
							// touch slot last pressed, covering a touch that pressed one button
							// and ends near another.
							sys_off_key_buff[(int) sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[pos_idx];
							last_sys_key_buff[pos_idx] = 0;
							sys_button_set_idx[i] = -1;
							sys_buton_old_posi[pos_idx, 2] = -1;
						}
					}
				}
			}
		}

		// A touch last counted on KEY_DIR_MOVE keeps it: nothing is released and move_idx is
		// forced to KEY_DIR_MOVE, so the bounds re-check below decides whether a move is reported.
		if (l_old_idx == KEY_DIR_MOVE) {
				l_old_idx = -1;
				move_idx = KEY_DIR_MOVE;
		}

		sys_buton_old_posi[pos_idx, 0] = pos;
		sys_buton_old_posi[pos_idx, 1] = button;
		sys_buton_old_posi[pos_idx, 2] = -1;

		// The finger left its previous button; release it with the same steps as
		// sys_key_button_off, but only when mode is nonzero.
		if (l_old_idx != -1) {
		if (mode != 0) {
			i = l_old_idx;
			sys_button_set_move[i, 1, 0] = x;
			sys_button_set_move[i, 1, 1] = y;
			sys_button_set_move[i, 2, 0] = x;
			sys_button_set_move[i, 2, 1] = y;

			switch(sys_key_proc[i]) {
			case 0:
				// kk_na
				break;
			case 1:
				// kk_w1
				key_on_proc_menu( i, SYS_KEY_BUTTON_OFF);
				break;
			case 2:
				// kk_b1
				key_on_proc( i, SYS_KEY_BUTTON_OFF);
				break;
			case 3:
				// kk_a1
				key_on_proc_ana( i, SYS_KEY_BUTTON_OFF);
				break;
			}

			sys_off_key_buff[(int) sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[pos_idx];
			last_sys_key_buff[pos_idx] = 0;
			sys_button_set_idx[i] = -1;
			sys_buton_old_posi[pos_idx, 2] = -1;
		}
		}

		if (move_idx != -1) {
		i = move_idx;
		if( sys_button_key[ i, 0 ] <= pos   && pos    <= sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] ) {
		if( sys_button_key[ i, 1 ] <= button && button <= sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] )
		{

			if (mode != 0) {
				//  初回のボタンから画面外に移動時はON処理してしまう
				if ( ((key_idx_flg_tbl[i] & _KEY_DIR_MOVE) != 0 && (sys_button_set_idx[i] == -1 || (sys_button_set_idx[i] & SYS_KEY_BUTTON_MOVE) == 0) ) ) {
					sys_key_button_on( x, y, mode);

				}else if ((key_idx_flg_tbl[i] & _KEY_DIR_MOVE) != 0 || (sys_button_set_idx[i] != -1 && ( sys_button_set_idx[i] & SYS_KEY_BUTTON_MOVE) != 0) ) {
					sys_on_key_buff[(int) sys_key_buff_idx] |= key_idx_flg_tbl[i];

					last_sys_key_buff[pos_idx] = key_idx_flg_tbl[i];
					sys_button_set_idx[i] = SYS_KEY_BUTTON_MOVE;
					sys_button_set_move[i, 2, 0] = x;
					sys_button_set_move[i, 2, 1] = y;

					switch(sys_key_proc[i]) {
					case 0:
						// kk_na
						break;
					case 1:
						// kk_w1
						key_on_proc_menu( i, SYS_KEY_BUTTON_MOVE);
						break;
					case 2:
						// kk_b1
						key_on_proc( i, SYS_KEY_BUTTON_MOVE);
						break;
					case 3:
						// kk_a1
						key_on_proc_ana( i, SYS_KEY_BUTTON_MOVE);
						break;
					}

					sys_buton_old_posi[pos_idx, 2] = i;
				}
			}else{
				// Mode 0 only accumulates the flag of the button under the point.
				in_key_work |= key_idx_flg_tbl[i];
			}
		}
		return;
		}
		}

		if (mode != 0) {
			sys_buton_old_posi[pos_idx, 0] = pos;
			sys_buton_old_posi[pos_idx, 1] = button;
			sys_buton_old_posi[pos_idx, 2] = -1;
		}
	}

	/// <summary>
	/// Release handler. It releases the button under the point, else the one the touch slot
	/// remembers. If neither exists, it releases buttons near the point. With mode 0 it only ORs
	/// the flag into out_key_work.
	/// </summary>
	public void sys_key_button_off(int x, int y, int mode)
	{
		int i, pos, button, idx, l_old_idx;
		int pos_idx;

		pos_idx = touch_posi_idx_chk(x, y, mode);
		if (pos_idx == -1) return;


		if(shared_data.sys_key_req_wait != 0) return;

		pos=x;
		button=y;

		if (mode != 0) {
			sys_buton_old_posi[pos_idx, 0] = pos;
			sys_buton_old_posi[pos_idx, 1] = button;
		}

		i=0;
		idx = -1;
		l_old_idx = -1;
		while(i < KEY_ALL_WORK_IDX && idx == -1) {
			if( sys_button_key[i, 0 ] != -1 && sys_button_key[ i, 0 ] <= pos   && pos    <= sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] &&
			    sys_button_key[ i, 1 ] <= button && button <= sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] )
			{
				idx = i;
				l_old_idx = i;
			}
			i++;
		}

		// Lifting outside every rectangle still releases the button this touch pressed or slid
		// onto.
		if(idx == -1) {
			idx = sys_buton_old_posi[pos_idx, 2];
		}

		// Nothing to release by index: buttons whose per-axis gaps are both under 160 get the
		// release steps, and the handler returns. The gaps start at 9999, so an axis the point
		// lies inside counts as out of range.
		if(idx == -1) {
			i=0;
			while(i < KEY_ALL_WORK_IDX) {
				if( sys_button_key[i, 0 ] != -1) {
					int lx, ld;
					lx = 9999;
					ld = 9999;
					if ( pos < sys_button_key[ i, 0 ] ) lx = (int) (sys_button_key[ i, 0 ] - pos);
					else if ( pos > sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ] ) lx = (int) (pos - (sys_button_key[ i, 0 ] + sys_button_key[ i, 2 ]) );
					if ( button < sys_button_key[ i, 1 ] ) ld = (int) (sys_button_key[ i, 1 ] - button);
					else if ( button > sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ] ) ld = (int) (button - (sys_button_key[ i, 1 ] + sys_button_key[ i, 3 ]) );

					if ( lx < 160 && ld < 160) {
						sys_button_set_move[i, 1, 0] = x;
						sys_button_set_move[i, 1, 1] = y;
						sys_button_set_move[i, 2, 0] = x;
						sys_button_set_move[i, 2, 1] = y;

						switch(sys_key_proc[i]) {
						case 0:
							// kk_na
							break;
						case 1:
							// kk_w1
							key_on_proc_menu( i, SYS_KEY_BUTTON_OFF);
							break;
						case 2:
							// kk_b1
							key_on_proc( i, SYS_KEY_BUTTON_OFF);
							break;
						case 3:
							// kk_a1
							key_on_proc_ana( i, SYS_KEY_BUTTON_OFF);
							break;
						}

						sys_off_key_buff[(int) sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[pos_idx];
						last_sys_key_buff[pos_idx] = 0;
						sys_button_set_idx[i] = -1;
						sys_buton_old_posi[pos_idx, 2] = -1;
					}
				}
				i++;
			}
			return;
		}

		if(idx != -1) {
			i=idx;

			{
				// The slot is freed before the release steps; pos_idx still indexes the per-slot
				// arrays after that.
				if(pos_idx != -1) touch_posi_idx_free( pos_idx);
			}

			if(mode != 0)
			{
				sys_button_set_move[i, 1, 0] = x;
				sys_button_set_move[i, 1, 1] = y;
				sys_button_set_move[i, 2, 0] = x;
				sys_button_set_move[i, 2, 1] = y;

				switch(sys_key_proc[i]) {
				case 0:
					// kk_na
					break;
				case 1:
					// kk_w1
					key_on_proc_menu( i, SYS_KEY_BUTTON_OFF);
					break;
				case 2:
					// kk_b1
					key_on_proc( i, SYS_KEY_BUTTON_OFF);
					break;
				case 3:
					// kk_a1
					key_on_proc_ana( i, SYS_KEY_BUTTON_OFF);
					break;
				}

				sys_off_key_buff[(int) sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[pos_idx];
				last_sys_key_buff[pos_idx] = 0;
				sys_button_set_idx[i] = -1;
				sys_buton_old_posi[pos_idx, 2] = -1;
				// The up flag is set only when the lift happened inside the button's rectangle,
				// not when the button came from the slot's remembered index.
				if (l_old_idx >= 0) up_sys_key_buff[pos_idx] |= key_idx_flg_tbl[i];
			}else{
				out_key_work |= key_idx_flg_tbl[idx];
			}
		}
	}
	
	/// <summary>
	/// Starts tilt calibration. It marks the baseline as missing and spins briefly for a new
	/// sample. It then zeroes all tilt angles, keys and powers, and stores the dead zones asobix
	/// (horizontal) and asobiy (vertical).
	/// </summary>
	public void sys_katamuki_init(int asobix, int asobiy)
	{
		int i;

		// ここで補正リセット

		_sys_katamuki.x     = 9999f;
		_sys_katamuki.init_wait = 10;

		// Spins without sleeping for at most 5001 checks; nothing inside changes x, so the loop
		// ends early only if another writer replaces the 9999 in _sys_katamuki.x.
		i = 0;
		while(true) {
			if(_sys_katamuki.x != 9999f) break;
			if(i++ >= 5000) break;
		}

		_katamuki_key_work.now_degx = 0;
		_katamuki_key_work.now_degy = 0;
		_katamuki_key_work.now_degz = 0;

		_katamuki_key_work.base_degx = 0;
		_katamuki_key_work.base_degy = 0;
		_katamuki_key_work.base_degz = 0;

		_katamuki_key_work.mv_degx = 0;
		_katamuki_key_work.mv_degy = 0;
		_katamuki_key_work.mv_degz = 0;

		_katamuki_key_work._katamuki_key = (long) 0;  // key off

		_katamuki_key_work._key_asobix = asobix;
		_katamuki_key_work._key_asobiy = asobiy;
		// 9999 in the key position fields marks them as unset, matching the sentinel used for
		// _sys_katamuki.x.
		_katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999f;

		_katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z =  9999f;

		_katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y =  _katamuki_key_work._katamuki_key_move_spd.z =  0.0f;


		_katamuki_key_work._katamuki_power_right_left  = 0;
		_katamuki_key_work._katamuki_power_up_down     = 0;

		// Clears _katamuki_key at once; with no sensor data yet it returns right after that.
		sys_katamui_sensor_ctrl();
	}
	
	/// <summary>
	/// Mathf.Atan2 takes (y, x), so this returns, in radians from -π to π, the angle of (ex minus
	/// sx) against ey. Every caller here passes a zero start point. Example: (0, 0, 1000, 0) gives
	/// π/2 and (0, 0, 0, 1000) gives 0.
	/// </summary>
	public float line_rad_get(int sx, int sy, int ex, int ey)
	{
		sx = ex - sx;
		sy = ey - sy;

		return (Mathf.Atan2( sx, ey ) );
	}

	/// <summary>
	/// Scales each axis by 1000 to ints and turns three axis pairs into whole degrees from 0 to
	/// 359. The first angle uses x against the signed length of (x, z), taking the sign of y. With
	/// y ≥ 0 that stays in 135-225; with y &lt; 0 it falls in 0-45 or 315-359.
	/// </summary>
	public void sys_katamuki_deg_calc(gameSystem.KATAMUKI katamuki, short[] degxyz)
	{
		int xx, yy, zz;
		int u, r, rr;
		xx = (int) (katamuki.x * 1000f);
		yy = (int) (katamuki.y * 1000f);
		zz = (int) (katamuki.z * 1000f);
		if(xx < 0) {
			rr = -1;
		}else{
			rr = 1;
		}

		if(yy < 0) {
			u = -1;
		}else{
			u = 1;
		}
		if(zz < 0) {
			r = -1;
		}else{
			r = 1;
		}


		// 水平に置いたときを (0, 0, 0) として、 angleの値は 0度 ～ 360度の値を返すようにする
		degxyz[0] = (short)(line_rad_get( 0, 0,  xx, (int) (u*Mathf.Sqrt( xx*xx + zz*zz) ) ) * 180/PI);
		// Adding 180 shifts Atan2's -180..180 into 0..360, and % 360 folds 360 back to 0. Example:
		// x 0, y -1000 gives Atan2(0, negative) = 180, then 360, then 0.
		degxyz[0] += 180;
		while(degxyz[0] < 0) degxyz[0] += 360;
		degxyz[0] %= 360;

		// Angle of x against z: x 0, z 1000 gives 0 + 180 = 180; x 1000, z 0 gives 90 + 180 = 270.
		degxyz[1] = (short)(line_rad_get( 0, 0,  xx, zz )*180/PI);
		degxyz[1] += 180;
		while(degxyz[1] < 0) degxyz[1] += 360;
		degxyz[1] %= 360;

		// Angle of z against y, normalised the same way.
		degxyz[2] = (short)(line_rad_get( 0, 0,  zz, yy )*180/PI);
		degxyz[2] += 180;
		while(degxyz[2] < 0) degxyz[2] += 360;
		degxyz[2] %= 360;
	}


	/// <summary>
	/// Like sys_katamuki_deg_calc except that the first angle is plain x against y;
	/// sys_katamui_sensor_ctrl stores its results in the nor_deg fields.
	/// </summary>
	public void sys_katamuki_deg_calc2(gameSystem.KATAMUKI katamuki, short[] degxyz)
	{
		int xx, yy, zz;
		int u, r, rr;
		xx = (int) (katamuki.x * 1000f);
		yy = (int) (katamuki.y * 1000f);
		zz = (int) (katamuki.z * 1000f);
		if(xx < 0) {
			rr = -1;
		}else{
			rr = 1;
		}

		if(yy < 0) {
			u = -1;
		}else{
			u = 1;
		}
		if(zz < 0) {
			r = -1;
		}else{
			r = 1;
		}

		// 水平に置いたときを (0, 0, 0) として、 angleの値は 0度 ～ 360度の値を返すようにする
		degxyz[0] = (short)(line_rad_get( 0, 0,  xx, yy)*180/PI);
		degxyz[0] += 180;
		while(degxyz[0] < 0) degxyz[0] += 360;
		degxyz[0] %= 360;

		degxyz[1] = (short)(line_rad_get( 0, 0,  xx, zz)*180/PI);
		degxyz[1] += 180;
		while(degxyz[1] < 0) degxyz[1] = 360;
		degxyz[1] %= 360;

		degxyz[2] = (short)(line_rad_get( 0, 0,  zz, yy)*180/PI);
		degxyz[2] += 180;
		while(degxyz[2] < 0) degxyz[2] += 360;
		degxyz[2] %= 360;
	}

	/// <summary>
	/// Applies the same three formulas as sys_katamuki_deg_calc2, x against y, x against z and z
	/// against y, each shifted by 180 and reduced mod 360.
	/// </summary>
	public void sys_katamuki_nor_deg_calc(gameSystem.KATAMUKI katamuki, short[] degxyz)
	{
		int xx, yy, zz;
		int u, r, rr;
		xx = (int) (katamuki.x * 1000f);
		yy = (int) (katamuki.y * 1000f);
		zz = (int) (katamuki.z * 1000f);
		if(xx < 0) {
			rr = -1;
		}else{
			rr = 1;
		}

		if(yy < 0) {
			u = -1;
		}else{
			u = 1;
		}
		if(zz < 0) {
			r = -1;
		}else{
			r = 1;
		}

		// 水平に置いたときを (0, 0, 0) として、 angleの値は 0度 ～ 360度の値を返すようにする
		degxyz[0] = (short)(line_rad_get( 0, 0,  xx, yy)*180/PI);
		degxyz[0] += 180;
		while(degxyz[0] < 0) degxyz[0] += 360;
		degxyz[0] %= 360;

		degxyz[1] = (short)(line_rad_get( 0, 0,  xx, zz)*180/PI);
		degxyz[1] += 180;
		while(degxyz[1] < 0) degxyz[1] += 360;
		degxyz[1] %= 360;

		degxyz[2] = (short)(line_rad_get( 0, 0,  zz, yy)*180/PI);
		degxyz[2] += 180;
		while(degxyz[2] < 0) degxyz[2] += 360;
		degxyz[2] %= 360;
	}

	/// <summary>
	/// Returns ddeg minus sdeg wrapped into -179..180, for inputs in 0-359. Examples: (30, 10)
	/// gives -20; (350, 10) gives 20; equal inputs give 0; a half-turn apart gives +180.
	/// </summary>
	public int deg_ofs_calc(int sdeg, int ddeg)
	{
		int ofs, ofs2;

		if(sdeg > ddeg) {
			ofs  = sdeg - ddeg;
			ofs2 = 360 - sdeg + ddeg;
			if(ofs < ofs2) return -ofs;
			return ofs2;
		}
		ofs = sdeg + (360 - ddeg);
		ofs2 = ddeg - sdeg;
		if(ofs < ofs2) return -ofs;
		return ofs2;
	}

	/// <summary>
	/// Same shortest angular distance as deg_ofs_calc but without sign, e.g. (350, 10) and (10,
	/// 350) both give 20.
	/// </summary>
	public int abs_deg_ofs_calc(int sdeg, int ddeg)
	{
		int ofs, ofs2;

		if(sdeg > ddeg) {
			ofs  = sdeg - ddeg;
			ofs2 = 360 - sdeg + ddeg;
			if(ofs < ofs2) {
				if(ofs < 0) return -ofs;
				return ofs;
			}
			if(ofs2 < 0) return -ofs2;
			return ofs2;
		}
		ofs = sdeg + (360 - ddeg);
		ofs2 = ddeg - sdeg;
		if(ofs < ofs2) {
			if(ofs < 0) return -ofs;
			return ofs;
		}
		if(ofs2 < 0) return -ofs2;
		return ofs2;
	}

	/// <summary>
	/// Requests recalibration: clearing sensor_data_in makes sys_katamui_sensor_ctrl return early
	/// until new data arrives, after which the baseline is re-taken while init_wait counts down.
	/// </summary>
	public void sys_katamuki_deg_init()
	{
		sensor_data_in = 0;
		_sys_katamuki.x = 9999f;
		_sys_katamuki.init_wait = 10;
	}

	/// <summary>
	/// Returns 1 while calibration calls remain, 0 afterwards.
	/// </summary>
	public int sys_katamui_sensor_init_chk()
	{
		if(_sys_katamuki.init_wait > 0) return 1;

		return 0;
	}

	/// <summary>
	/// Returns 1 only if all three degree tests pass: x within 90 of 0, y at most KEY_DIR_31 or at
	/// least 295, z from KEY_DIR_16 to 70.
	/// </summary>
	public int chk_sensor_deg(int degx, int degy, int degz) {
		if(degx <= 90 || degx >= 270) {
			if(degy <= KEY_DIR_31 || degy >= 295) {
				if (degz >= KEY_DIR_16 && degz <= 70) return 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Per-call tilt update. It clears the tilt key and, once sensor data exists, either re-takes
	/// the baseline or sets direction bits. The bits are 0x01/0x08 from z and 0x80/0x40 from x, the
	/// same codes the analog pad uses.
	/// </summary>
	public void sys_katamui_sensor_ctrl()
	{
		int  an;
		short[] b = new short[3];

		_katamuki_key_work._katamuki_key = (long) 0;  // key off


		if(sensor_data_in == 0) return;


		// While init_wait is above zero this block runs on every call with data, so the baseline
		// ends up as the sample from the last counted call.
		if(_sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0) {
			// ここで補正リセット
			_sys_katamuki = _sys_now_katamuki;
			// 補正値取得
			sys_katamuki_deg_calc(_sys_katamuki, b);	// BODY 値取得
			// Baseline angles; every later offset is measured from these.
			_katamuki_key_work.base_degx = b[0];
			_katamuki_key_work.base_degy = b[1];
			_katamuki_key_work.base_degz = b[2];

			// 見る値取得
			sys_katamuki_deg_calc( _sys_now_katamuki, b);	// BODY 値取得
			_katamuki_key_work.now_degx = b[0];
			_katamuki_key_work.now_degy = b[1];
			_katamuki_key_work.now_degz = b[2];
			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;
			// Upright-style angles from deg_calc2 go to the nor_deg fields, separate from the
			// now_deg angles used for keys.
			sys_katamuki_deg_calc2( _sys_now_katamuki, b);	// BODY 値取得
			_katamuki_key_work.nor_degx = b[0];
			_katamuki_key_work.nor_degy = b[1];
			_katamuki_key_work.nor_degz = b[2];

			chk_sensor_deg( _katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz);
		}

		// The countdown only advances on calls that got past the sensor_data_in check; no keys are
		// produced during it.
		if(_sys_katamuki.init_wait > 0) {
			_sys_katamuki.init_wait --;
		}else if(_sys_katamuki.x != 9999) {
			sys_katamuki_deg_calc( _sys_now_katamuki, b);	// BODY 値取得
			_katamuki_key_work.now_degx = b[0];
			_katamuki_key_work.now_degy = b[1];
			_katamuki_key_work.now_degz = b[2];

			// 360度表示のオフセット値から　差し引いて -180 ~ 180　の値に修正する
			int ofsx, ofsy, ofsz;
			int ofsxa, ofsya, ofsza;

			// Each offset is base minus now, wrapped to -179..180, so a negative value means the
			// current angle is past the baseline in increasing-degree order.
			ofsxa = ofsx = deg_ofs_calc( _katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
			ofsya = ofsy = deg_ofs_calc( _katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
			ofsza = ofsz = deg_ofs_calc( _katamuki_key_work.now_degz, _katamuki_key_work.base_degz);

			if(ofsxa < 0) ofsxa *= -1;
			if(ofsya < 0) ofsya *= -1;
			if(ofsza < 0) ofsza *= -1;

			_katamuki_key_work._katamuki_key = (long) 0;  // key off

			// The vertical dead zone is _key_asobiy; the power keeps the unsigned offset.
			if(ofsza >= _katamuki_key_work._key_asobiy) {
				if (ofsz < 0) _katamuki_key_work._katamuki_key |= (long) 0x01;
				else          _katamuki_key_work._katamuki_key |= (long) 0x08;
				if (ofsz < 0) _katamuki_key_work._katamuki_key |= (long) 0x01;
				else          _katamuki_key_work._katamuki_key |= (long) 0x08;
				_katamuki_key_work._katamuki_power_up_down = (short)ofsza;
			}

			// While a vertical bit is set, the horizontal dead zone becomes asobix *
			// KEY_ALL_WORK_IDX / 100, multiplied first, in integer math.
			an = _katamuki_key_work._key_asobix;
			if( (_katamuki_key_work._katamuki_key & 0x9) != 0) {
				an = an * gameSystem.KEY_ALL_WORK_IDX / 100;
			}
			if(ofsxa >= an) {
				if (ofsx < 0) _katamuki_key_work._katamuki_key |= (long) 0x80;
				else          _katamuki_key_work._katamuki_key |= (long) 0x40;
				_katamuki_key_work._katamuki_power_right_left = (short)ofsxa;
			}

		}else{
			_katamuki_key_work._katamuki_key = (long) 0;  // key off
		}

	}
	
	/// <summary>
	/// Clears gameWork.msg, and for a press or move of an analog-range button copies the current
	/// point (row 2) into the analog gauge slot key_idx - KEY_DIR_ANA_ALL.
	/// </summary>
	public void key_on_proc(int key_idx, int key_mode)
	{
		int input_mode;
		int analog_pad_idx;

		gameWork.msg = string.Empty;

		input_mode = 0;

		analog_pad_idx = 0;
		switch(key_mode) {
		case SYS_KEY_BUTTON_ON:
			// Only buttons from KEY_DIR_ANA_ALL through KEY_DIR_ANA_ALL4, inclusive, feed a gauge;
			// others do nothing.
			if(key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
				 input_mode = 1;
				 analog_pad_idx = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		case SYS_KEY_BUTTON_OFF:
		case (int) _KEY_DIR_SELECT:
			break;

		case SYS_KEY_BUTTON_MOVE:
			if(key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
				 input_mode = 1;
				 analog_pad_idx = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		}

		if(input_mode != 0) {
			shared_data.analog_gage_x_w[analog_pad_idx] = sys_button_set_move[key_idx, 2, 0];
			shared_data.analog_gage_y_w[analog_pad_idx] = sys_button_set_move[key_idx, 2, 1];
		}
	}

	public void key_on_proc_menu(int key_idx, int key_mode)
	{
	}
	
	/// <summary>
	/// Analog stick handler. It picks a point by mode, measures it from the pad centre, and
	/// publishes direction flags to shared_data. Outside the pad radius it clears them; inside a
	/// small centre zone it publishes the previous direction once.
	/// </summary>
	public void key_on_proc_ana(int key_idx, int key_mode)
	{
		int input_mode;
		int analog_pad_idx;

		int xx, yy;
		
		int num;
		
		int deg;
		

		analog_pad_idx = 0;

		input_mode = 0;
		// Cast to long so the mode can be matched against the long _KEY_DIR constants.
		switch((long) key_mode) {

		// This mode reads row 0, the press point.
		case _KEY_DIR_SOFT1:
			input_mode = 1;
			analog_pad_idx = 0;

			break;
		// Release clears all published stick direction state.
		case SYS_KEY_BUTTON_OFF:
		case _KEY_DIR_SELECT:
			shared_data.analog_key_dir_flg = 0L;
			shared_data.analog_key_dir_flg_old = 0L;
			shared_data.analog_key_dir_idx_old = 0;

			break;
		// A move reads row 2, the latest point.
		case SYS_KEY_BUTTON_MOVE:
			input_mode = 2;
			analog_pad_idx = 2;

			break;
		}

		if(input_mode != 0) {
			int center_xx, center_yy;

			// The centre is column 4 minus column 8 plus half of (column 6 + column 8), with
			// integer division. Example: 100, 60 and 10 give 90 + 35 = 125.
			center_xx = ((int) sys_button_key[key_idx, 4] - (int) sys_button_key[key_idx, 8] +
					 ((int) sys_button_key[key_idx, 6] + (int) sys_button_key[key_idx, 8]) / 2);

			center_yy = ((int) sys_button_key[key_idx, 5] - (int) sys_button_key[key_idx, 9] +
					((int) sys_button_key[key_idx, 7] + (int) sys_button_key[key_idx, 9]) / 2);

			int dist;

			xx = sys_button_set_move[key_idx, analog_pad_idx, 0] - center_xx;
			if(xx < 0) xx *= -1;

			yy = sys_button_set_move[key_idx, analog_pad_idx, 1] - center_yy;
			if(yy < 0) yy *= -1;

			// Truncated Euclidean distance; column 6 also serves as the accepted radius, and a
			// point exactly at the centre passes.
			dist = (int) Mathf.Sqrt(xx*xx + yy*yy);

			if(dist >= 0 && dist <= sys_button_key[key_idx, 6]) {
				int tmp;

				long key_dir_flg;

				num = 8;
				
				// move work
				key_dir_flg = (long) 0x00;


				{
					int center_dist;

					center_dist = get_distance( center_xx, center_yy, sys_button_set_move[key_idx, analog_pad_idx, 0], sys_button_set_move[key_idx, analog_pad_idx, 1]);

					// Inside the centre zone (radius KEY_DIR_6 when japan, else KEY_DIR_8) the
					// first sample republishes old_key and zeroes it, so the direction held last
					// is reported once, then 0 on later centre samples.
					if(japan) {
						if(center_dist < KEY_DIR_6) {
							// center

							shared_data.analog_key_dir_flg = old_key;
							shared_data.analog_key_dir_flg_old = old_key;

							old_key = 0;

							return;
						}
					}else{
						if(center_dist < KEY_DIR_8) {
							// center
							shared_data.analog_key_dir_flg = old_key;
							shared_data.analog_key_dir_flg_old = old_key;

							old_key = 0;

							return;
						}
					}

				}

				// The angle from search_deg4096 is published raw in key_deg before being reduced
				// to flags.
				int wk_key = search_deg4096(center_xx, center_yy, sys_button_set_move[key_idx, analog_pad_idx, 0], sys_button_set_move[key_idx, analog_pad_idx, 1]);

				shared_data.key_deg = wk_key;

				gameWork.key_dis = 1000;

				deg = wk_key;
				if (num == 4) {
					deg += 4096/num/2;
					while(deg < 0) deg += 4096;
					while(deg >= 4096) deg -= 4096;
					tmp = deg % (4096/num);
					deg /= 4096/num;

					if (num == 4) deg *= 2;

					switch(deg) {
					case 0:
						key_dir_flg |= 0x40;
						break;
					case 1:
						key_dir_flg |= 0x40 | 0x08;
						break;
					case 2:
						key_dir_flg |= 0x08;
						break;
					case 3:
						key_dir_flg |= 0x80 | 0x08;
						break;

					case 4:
						key_dir_flg |= 0x80;
						break;
					case 5:
						key_dir_flg |= 0x80 | 0x01;
						break;
					case 6:
						key_dir_flg |= 0x01;
						break;
					case 7:
						key_dir_flg |= 0x40 | 0x01;
						break;
					}
				}else{
					int dir8, dir4;

					dir8 = E_DIR_8DIR;
					dir4 = E_DIR_4DIR;
					// Shifting by half a single-axis sector centres the 0x40 sector on angle 0.
					// The cascade then walks eight sectors in increasing angle, alternating
					// single-axis (E_DIR_4DIR wide) and diagonal (E_DIR_8DIR wide); the last else
					// takes the rest. Example, if both widths were 512: raw 600 becomes 856, the
					// second sector, so 0x40 | 0x08.
					deg += dir4 / 2;
					while(deg < 0) deg += 4096;
					while(deg >= 4096) deg -= 4096;

					if (deg < dir4) {
						key_dir_flg |= 0x40;
					}else if (deg < dir4 + dir8) {
						key_dir_flg |= 0x40 | 0x08;
					}else if (deg < dir4 + dir8 + dir4) {
						key_dir_flg |= 0x08;
					}else if (deg < dir4 + dir8 + dir4 + dir8) {
						key_dir_flg |= 0x80 | 0x08;
					}else if (deg < dir4 + dir8 + dir4 + dir8 + dir4) {
						key_dir_flg |= 0x80;
					}else if (deg < dir4 + dir8 + dir4 + dir8 + dir4 + dir8) {
						key_dir_flg |= 0x80 | 0x01;
					}else if (deg < dir4 + dir8 + dir4 + dir8 + dir4 + dir8 + dir4) {
						key_dir_flg |= 0x01;
					}else{
						key_dir_flg |= 0x40 | 0x01;
					}
				}

				// Remembered so the next centre-zone sample can report this direction once.
				old_key = key_dir_flg;

				shared_data.analog_key_dir_flg = key_dir_flg;
			    shared_data.analog_key_dir_flg_old = key_dir_flg;
			    // Stores the shifted angle, not a sector number; it stays non-negative, while -1
			    // marks the stick as outside its radius.
			    shared_data.analog_key_dir_idx_old = deg;

			}else{
				
				// Outside the radius, old_key, the index and both published flags end up cleared.
				if(shared_data.analog_key_dir_idx_old != -1) {
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				old_key = 0;
				
				shared_data.analog_key_dir_idx_old = -1;
				
				shared_data.analog_key_dir_flg = 0L;
				shared_data.analog_key_dir_flg_old = 0L;
			}
		}
	}

	/// <summary>
	/// Returns 1 if any active pointer slot (old_mv_x not -1) has its old_mv_x2/old_mv_y2 point
	/// inside the box, left and top edges inclusive, right and bottom exclusive; otherwise 0.
	/// </summary>
	int last_move_chk(int sx, int sy, int ex, int ey)
	{
		int i;

		int result = 0;

		for(i = 0;i < 3;i++) {
			if (old_mv_x[i] == -1) continue;
			if(sx <= old_mv_x2[i] && ex > old_mv_x2[i] &&
			   sy <= old_mv_y2[i] && ey > old_mv_y2[i]) {
				return 1;
			}
		}

		return result;
	}

	/// <summary>
	/// Matches a touch point to one of three pointer slots. A point at exactly (0, 0) is treated as
	/// no point and gives -1.
	/// </summary>
	int getPointerId(int x, int y, int ofs, int ofs_add)
	{
		// idの移動処理など

		if(x == 0 && y == 0) return -1;

		int i = 0;
		int xx = 0;
		int yy = 0;

		int dist1 = 9999;
		int dist2 = -1;
		int zz;

		int empty_id = -1;

		int ool;

		// Match tolerance per axis: ofs + ofs_add.
		zz = ofs + ofs_add;

		for (i = 0; i < 3; i++)
		{
			// Empty slots (-1) are skipped for matching; the first one is kept as the slot a new
			// pointer can take.
			if (old_mv_x[i] == -1){
				if(empty_id == -1) empty_id = i;
				continue;
			}

			xx = old_mv_x[i] - x;
			if (xx < 0) xx *= -1;
			yy = old_mv_y[i] - y;
			if (yy < 0) yy *= -1;

			// The first active slot within tolerance on both axes wins at once, in slot order.
			if (xx <= zz && yy <= zz) {
				return i;	// 差が少なければそれを見つけたことにする
			}else{
				// Otherwise the closest slot by |dx| + |dy| is tracked; the strict comparison
				// keeps the earlier slot on ties.
				ool = (xx + yy);
				if (dist1 > ool) {
					dist2 = i;
					dist1 = ool;
				}
			}
		}

		// With ofs 0 an unmatched point goes to the nearest active slot, or -1 if none is active.
		// Example: slot 0 at (100, 100), point (200, 200), ofs 0 gives 0.
		if (ofs == 0) return dist2;
		if (empty_id == -1) return dist2;

		// With ofs nonzero an unmatched point takes the first empty slot, falling back to the
		// nearest one when all three are active. Example: slot 0 at (100, 100), slot 1 empty, ofs
		// 10, point (200, 200) gives 1.
		return empty_id;
	}

}
