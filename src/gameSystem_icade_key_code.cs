/*
 * Turns keyboard keys, Steam controller buttons and analog-stick bit flags into a twelve-slot
 * virtual button state, and drives option-screen cursor moves and button remapping on top of it.
 * icade_key_event_chk is the entry point: icade_key_idx_get finds the first icade_key_code_tbl row
 * whose down or up check fires, icade_key_code_idx_get resolves that row's slot (optionally
 * through sys_save), and icade_setState updates icade_button_selected, icade_button_type and the
 * shared sys_key_flg and sys_menu_csr fields. When no row fires, icade_key_err_release_chk
 * releases slots whose keys are no longer held. icade_setState drops events until icade_active is
 * set, which icade_key_event_chk does only after its first call. The amplitude helpers turn
 * timeAmplitude or Time.time into pulsing sizes and colour strengths.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using RenroRo.NRDium3.Scene;
using UnityEngine.UI.Extensions;
using Steamworks;
using UnityEngine.Networking;

public partial class gameSystem {
	//==========================================================================================================================
	//キーコード系
	private long dim_key_tag_joy_get(int tag) {
		// Returns a one-bit mask 1 << column 11 of the sys_button_key row found for tag; it stays
		// 0 when tag is 0, no row is found (-1), or column 11 holds 0.
		long joy = 0;

		if (tag != 0) {
			int idx = sys_button_key_idx_get(KEY_DIR_SC_DN, tag);
			if (idx != -1) {
				int dim_data = (int)sys_button_key[idx, 11];
				if (dim_data != 0) joy = (1 << dim_data);
			}
		}
		return joy;
	}

	/// <summary>
	/// ORs up to two masks, one per axis; within each pair the first matching condition wins. Slot
	/// 0 (up in icade_setState) with flag 128 gives tag 7, else slot 2 (down) with
	/// SYS_KEY_BUTTON_OFF gives tag 9. For example, tagFlg with 128 and slot 0 held looks up tag 7
	/// only.
	/// </summary>
	private long dim_key_tag_dir_btn_get(int tagFlg) {
		long dat = 0;
		int tag = 0;

		//上下左右
		if ((tagFlg & 128) != 0 && icade_button_selected[0]) {
			tag = 7;
		} else if ((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2]) {
			tag = 9;
		}
		dat |= dim_key_tag_joy_get(tag);

		// Resetting tag means that if neither horizontal condition holds, the lookup gets 0 and
		// adds no bits.
		tag = 0;
		// Slot 3 (left) with SYS_KEY_BUTTON_MOVE_END gives tag 10, else slot 1 (right) with
		// SYS_KEY_BUTTON_ON gives tag 8.
		if ((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3]) {
			tag = 10;
		} else if ((tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1]) {
			tag = 8;
		}
		dat |= dim_key_tag_joy_get(tag);

		return dat;
	}

	//==========================================================================================================================
	//選択肢のキーごとの場所を返す
	private int icade_pos_num_get(int x, int y) {
		GameLib gameLib = gameLibWork;

		// An entry of -1 marks a grid cell with no choice, and the method then returns -1.
		// Otherwise the entry is a sys_button_key row, and column KEY_DIR_SC_UP of that row is the
		// selection number.
		int flg = check_key_dim_tbl[x][y];
		int num = -1;
		if (flg != -1) {
			num = (int)sys_button_key[flg, KEY_DIR_SC_UP];
		}

		return num;
	}

	//==========================================================================================================================
	//コードキー選択肢でキー押下時の場所移動
	private void icade_csr_move_num_set(int x, int y, int snd) {
		GameLib gameLib = gameLibWork;

		// A negative result leaves both selection copies unchanged. When the result is valid,
		// shared_data._selNum and gameLib.selNum are written together so they stay equal, and a
		// nonzero snd also plays KEY_DIR_9.
		int num = icade_pos_num_get(x, y);
		if (num >= 0) {
			shared_data._selNum = gameLib.selNum = num;
			if (snd != 0) {
				snd_req_sub(gameLib, KEY_DIR_9, 1);
			}
		}
	}

	//==========================================================================================================================
	//アイケードオプションチェック
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl) {
		GameLib gameLib = gameLibWork;

		//移動ボタン
		if (icade_btn_num_trg != -1) {
			// Trigger 1 wraps column 0 to the last column of the row, idx_cnt_tbl[y] - 1. For
			// example, a row of 4 entries goes from x 0 to x 3. Any other column keeps x and only
			// refreshes the selection for it.
			if (icade_btn_num_trg == 1) {
				if (check_dim_key_csr_x == 0) {
					check_dim_key_csr_x = (int)idx_cnt_tbl[check_dim_key_csr_y] - 1;
				} else {
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			} else if (icade_btn_num_trg == 3) {
				// Trigger 3 is the mirror case: the last column wraps back to 0.
				if (check_dim_key_csr_x == (int)idx_cnt_tbl[check_dim_key_csr_y] - 1) {
					check_dim_key_csr_x = 0;
				} else {
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}

			//ジャンプ
			if (icade_btn_num_trg == 0 || icade_btn_num_trg == 2) {
				int idx;
				int type = 0;
				if (typ_tbl != null) type = typ_tbl[check_dim_key_csr_y];
				idx = (int)syssave_idx_tbl[check_dim_key_csr_y];
				if (type == 1) {
					check_dim_key_csr_x = 0;
				} else {
					check_dim_key_csr_x = gameLib.sys_save[idx];
				}

				icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
			}

			// Clearing the trigger makes each press act only once.
			icade_btn_num_trg = -1;
		}

		//チェンジボタン
		if (icade_opt_chg_btn != -1 && typ_tbl != null) {
			GameLib gl = gameLibWork;

			int i, j;
			int s = 0;
			int n, m;
			int idx;
			int btn;

			n = m = 0;
			// Finds the row s that holds the flat index icade_opt_chg_num by summing row counts.
			// For example, counts {3,4} and index 5 give n=0, m=3, no break; then n=3, s=1, m=4,
			// and 5 < 7 breaks with s=1. The index must be below the total count or the walk runs
			// past the table.
			while (true) {
				m = (int)idx_cnt_tbl[s];
				if (icade_opt_chg_num < n + m) break;
				n += m;
				s++;
			}

			j = s;
			idx = (int)syssave_idx_tbl[j];
			btn = gameLibWork.sys_save[idx];

			// Nothing happens when the requested button is already this row's assignment.
			if (btn != icade_opt_chg_btn) {
				//重複判定
				s = 0;
				// syssave_idx_tbl is read up to its first 0 entry. Each other type-1 row that
				// already holds the requested button swaps with this row: it gets this row's old
				// button and this row gets the new one. If no other row holds the button, nothing
				// is written.
				for (i = 0; syssave_idx_tbl[s] != 0; s++) {
					if (j != s && typ_tbl[s] == 1) {
						m = syssave_idx_tbl[s];
						n = gameLibWork.sys_save[m];
						if (n == icade_opt_chg_btn) {
							gameLibWork.sys_save[m] = (sbyte)btn;
							gameLibWork.sys_save[idx] = (sbyte)icade_opt_chg_btn;

							snd_req_sub(gl, KEY_DIR_10, 1);

							// Each swap plays KEY_DIR_10, then persists sys_save through
							// data_idx_save and rebuilds the joystick work data with
							// icade_joy_data_work_set.
							data_idx_save(gl, gameLibWork.sys_save, 0, 0, 320);
							icade_joy_data_work_set();
						}
					}
				}
			}
		}
	}

	private void initAmplitude() {
		resetAmplitude();
	}

	private void deltaAmplitude() {
		// Adds the frame time, so timeAmplitude counts seconds since the last resetAmplitude;
		// getAmplitude reads it in mode 0.
		timeAmplitude += Time.deltaTime;
	}

	private void resetAmplitude() {
		timeAmplitude = 0;
	}

	private float getAmplitude(float sizeMin,
							   float sizeMax,
							   float ampTime, 
							   int mode = 0) {
		float ret;

		// Swapping lets callers pass the bounds in either order.
		if (sizeMin > sizeMax) {
			float temp = sizeMax;
			sizeMax = sizeMin;
			sizeMin = temp;
		}

		float size = (sizeMax - sizeMin) / 2;
		// A zero range or non-positive period returns the upper bound unchanged, which also avoids
		// dividing by ampTime.
		if (size == 0 || ampTime <= 0) {
			ret = sizeMax;
		} else {
			// Mode 0 follows timeAmplitude, which can be restarted; any other mode uses Time.time,
			// which keeps running.
			float time = mode == 0 ? timeAmplitude : Time.time;
			float center = sizeMin + size;
			float val = Mathf.Repeat(time, ampTime);
			float ratio = val / ampTime;

			// Sine values within 0.01 of a peak snap to plus or minus 1, so the output rests
			// briefly on each bound.
			float thr = 0.99f;
			float sin = Mathf.Sin(Mathf.PI * 2 * ratio);
			if (sin >= thr) {
				sin = 1.0f;
			} else if (sin < -thr) {
				sin = -1.0f;
			}

			// Worked case: bounds 100 and 105 with period 2 give size 2.5 and centre 102.5. At
			// time 0.5 the ratio is 0.25, sin is 1 and the result is 105; at 1.5 it is 100.
			ret = center + size * sin;
		}

		return ret;
	}

	//カーソルの拡大幅
	private int icade_csr_zoom_get(int mode = 0) {
		// Casting to int truncates, so the zoom moves over the whole numbers 100 to 105 once every
		// 2 seconds.
		return (int)getAmplitude(100, 105, 2, mode);
	}

	//キーの色の濃さ計算
	private int icade_col_par_get(int mode = 0) {
		return icade_col_par_get_sub(1, gameLibWork.sysTim, mode);
	}

	//キーの色の濃さ計算
	private int icade_col_par_get_sub(int wait, int time, int mode = 0) {
		// The wait and time arguments are not read; the result pulses from 50 to 100 over a 1
		// second period.
		return (int)getAmplitude(50, 100, 1, mode);
	}

	private int icade_fnt_col_get(int mode = 0) {
		// Produces a grey from 128 to 255 and packs it into all three colour bytes with 0xff in
		// the top byte. For example, 200 gives 0xFFC8C8C8; since every channel is equal, channel
		// order does not matter.
		int val = (int)getAmplitude(128, 255, 1, mode);
		return (val & 0xff) | (val & 0xff) << 8 | (val & 0xff) << 16 | unchecked((int)0xff000000);
	}

	//===============================================
	//戦闘待ち受系アイケード色濃さ
	private int b_icade_col_par_get() {
		return b_icade_col_par_get_sub( 2, gameLibWork.sysTim );
	}

	//アイケードキーの色の濃さ計算
	private int b_icade_col_par_get_sub(int wait, int time) {
		int i;
		// The table is terminated by -1. The count loop below finds its 22 entries, and the -1
		// itself is never returned.
		int[] b_col_tbl = {
			100, 95, 90, 85, 80, 75, 70, 65, 60, 50, 40, 40, 50, 60, 65, 70, 75, 80, 85, 90, 95, 100, -1
		};
		GameLib gameLib = gameLibWork;
		for ( i = 0; b_col_tbl[i] != -1; i++ ) { }
		// Each entry is held for wait ticks of time and the table loops. For example, time 5 with
		// wait 2 gives index 2, which is 90. wait must not be 0.
		return ( b_col_tbl[ ( time / wait ) % i ] );
	}

	private bool icade_move_key_on() {
		bool ret = false;
		int i;

		// Slots 0 to 3 are the four direction slots that icade_setState maps to cursor deltas.
		for (i = 0; i <= 3; i++) {
			if (icade_button_selected[i]) {
				ret = true;
				break;
			}
		}

		return ret;
	}

	private void icade_key_csr_init() {
		// -1 marks the key cursor as unset, so the next icade_key_csr_get adopts its argument.
		shared_data._selNum = -1;
	}

	private int icade_key_csr_get(int csr) {
		// Only the first call after init stores csr. Later calls return the stored value and
		// ignore their argument.
		if (shared_data._selNum == -1) {
			icade_key_csr_set(csr);
		}
		return shared_data._selNum;
	}

	private void icade_key_csr_set(int csr) {
		shared_data._selNum = csr;
		// Stores the selection and positions the grid cursor for it through
		// check_dem_key_csr_pos_set.
		check_dem_key_csr_pos_set(csr, -1);
	}

	private void icade_init() {
		int i;
		// Clears every slot below KEY_DIR_SC_UP. icade_button_type_now = -1 below stops
		// icade_setState from recording type bits until a key event sets a type.
		for (i = 0; i < KEY_DIR_SC_UP; i++) {
			icade_button_selected[i] = false;
			icade_button_type[i] = 0;
		}
		dim_key_reset();

		code_escape_on = code_menu_on = false;
		icade_button_type_now = -1;
		icade_btn_on_cnt = 0;
		icade_joy_mem = 0;
	}

	private void icade_setState(bool state, int button) {
		// Only single-bit values from 1 to 2048 map to slots 0 to 11. Zero, combined bits or
		// larger values leave no at -1 and are ignored.
		int no = -1;
		switch(button) {
			case 1:		no = 0; break;
			case 2:		no = 1; break;
			case 4:		no = 2; break;
			case 8:		no = 3; break;
			case 16:	no = 4; break;
			case 32:	no = 5; break;
			case 64:	no = 6; break;
			case 128:	no = 7; break;
			case 256:	no = 8; break;
			case 512:	no = 9; break;
			case 1024:	no = 10; break;
			case 2048:	no = 11; break;
		}

		if (no < 0 || icade_active == false) {
			return;
		}

		if (icade_button_type_now != -1) {
			// Type bits are recorded before the same-state check, so a second input source
			// pressing an already held slot still adds its bit. Any release clears every type bit
			// for the slot.
			if (state) icade_button_type[no] |= (short)(1 << icade_button_type_now); else icade_button_type[no] = 0;
		}

		if (icade_button_selected[no] == state) return;

		icade_button_selected[no] = state;
		// A press latches only when no key is latched: sys_key_flg becomes 1 with an 8-tick wait
		// and the slot is recorded in icade_btn_num. A press made while another key is latched
		// falls into the else branch.
		if (state && sys_key_flg == 0) {
			sys_key_flg = 1;
			sys_key_wait = 8;
			icade_btn_num = no;
			if (no >= 4) {
 				GameLib gameLib = gameLibWork;
				// A button slot matching the value stored at sys_save[102] marks the menu cursor
				// as selecting.
				if (no == gameLib.sys_save[102]) sys_menu_csr_select = 1;
			} else {
				// Direction slots set the cursor step: 0 is up (0,-1), 1 right (1,0), 2 down (0,1)
				// and 3 left (-1,0).
				switch(no) {
					case 0:
						sys_menu_csr_add_x = 0;
						sys_menu_csr_add_y = -1;
						break;
					case 1:
						sys_menu_csr_add_x = 1;
						sys_menu_csr_add_y = 0;
						break;
					case 2:
						sys_menu_csr_add_x = 0;
						sys_menu_csr_add_y = 1;
						break;
					case 3:
						sys_menu_csr_add_x = -1;
						sys_menu_csr_add_y = 0;
						break;
				}
			}
		} else {
			if (sys_key_flg != 0) {
				// A latched key moves to state 3. For button slots, a selection state of 2 becomes
				// -1 and any other state becomes 0.
				sys_key_flg = 3;
			}
			if (no >= 4) {
				if (sys_menu_csr_select == 2) sys_menu_csr_select = -1; else sys_menu_csr_select = 0;
			}
		}
	}

	private void icade_buttonDown(int button) {
		icade_setState(true, button);
	}

	private void icade_buttonUp(int button) {
		icade_setState(false, button);
	}

	private int icade_key_code_tbl_idx_get(int keyCode) {
		int i;
		int ret = -1;

		// Linear search over column 0, which ends at the row whose column 0 is -1. It returns the
		// first matching row, or -1 when there is none.
		for (i = 0; icade_key_code_tbl[i][0] != -1; i++) {
			if (icade_key_code_tbl[i][0] == keyCode) {
				ret = i;
				break;
			}
		}

		return ret;
	}

 	//-------------------------------------------------------------------------

	private bool Input_GetKeyDown(KeyCode key) {
		// Always returns false without reading key; the same holds for Input_GetKeyUp and
		// Input_GetKey below.
		bool ret = false;
		return ret;
	}

 	//-------------------------------------------------------------------------

	private bool key_code_event_down_chk(int code) {
		bool is_ok = false;
		GameLib gameLib = gameLibWork;

		// Codes 24 to 27 are up, right, down and left. Each accepts the analog trigger bit (1, 64,
		// 8, 128), then a Steam button only while kakin_save_flg is 0, then the arrow key or
		// W/A/S/D. Codes 29, 30 and any code not listed return false.
		switch (code) {
		case 24:
			if ((chk_real_ana_key_trg & 1L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Up)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.UpArrow);
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.W);
			break;
		case 25:
			if ((chk_real_ana_key_trg & 64L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Right)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.RightArrow);
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.D);
			break;
		case 26:
			if ((chk_real_ana_key_trg & 8L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Down)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.DownArrow);
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.S);
			break;
		case 27:
			if ((chk_real_ana_key_trg & 128L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Left)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.LeftArrow);
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.A);
			break;
		case 28:
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.A)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetButtonDown("A");
			break;
		case 29:
			break;
		case 30:
			break;
		case 31:
			// Steam B and Back count only while kakin_save_flg and button_cancel_b are both 0. The
			// Unity "B" button is still checked in every case.
			if (gameLib.kakin_save_flg == 0) {
				if ( button_cancel_b == 0 ) {
					if (gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.B)) {
						is_ok = true;
					}
					if (!is_ok) is_ok = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Back);
				}
			}
			if (!is_ok) is_ok = Input.GetButtonDown("B");
			break;
		case 32:
			is_ok = Input.GetKeyDown(KeyCode.LeftShift);
			break;
		case 33:
			is_ok = Input.GetKeyDown(KeyCode.RightShift);
			break;
		case 34:
			is_ok = Input.GetKeyDown(KeyCode.Return);
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.KeypadEnter);
			break;
		case 35:
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.F1);
			break;
		case 36:
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.F2);
			break;
		case 37:
			if (!is_ok) is_ok = Input.GetKeyDown(KeyCode.F3);
			break;
		case 38:
			is_ok = Input.GetKeyDown(KeyCode.F4);
			break;
		case 39:
			is_ok = Input.GetKeyDown(KeyCode.F5);
			break;
		case 40:
			is_ok = Input.GetKeyDown(KeyCode.F6);
			break;
		}

		return is_ok;
	}

 	//-------------------------------------------------------------------------

	private bool Input_GetKeyUp(KeyCode key) {
		bool ret = false;
		return ret;
	}

 	//-------------------------------------------------------------------------

	private bool key_code_event_up_chk(int code) {
		bool is_ok = false;
		switch (code) {
		case 24:
			// A release is detected from the analog bits as set in chk_real_ana_key_old and clear
			// in chk_real_ana_key. Unlike the down and held checks, Steam buttons here are read
			// whatever kakin_save_flg or button_cancel_b hold.
			if ( (chk_real_ana_key_old & 1L) != 0 &&
				 (chk_real_ana_key & 1L) == 0 ) {
				is_ok = true;
			}
			if (gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.Up)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.UpArrow);
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.W);
			break;
		case 25:
			if ((chk_real_ana_key_old & 64L) != 0 &&
				(chk_real_ana_key & 64L) == 0) {
				is_ok = true;
			}
			if (gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.Right)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.RightArrow);
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.D);
			break;
		case 26:
			if ((chk_real_ana_key_old & 8L) != 0 &&
				(chk_real_ana_key & 8L) == 0) {
				is_ok = true;
			}
			if (gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.Down)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.DownArrow);
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.S);
			break;
		case 27:
			if ((chk_real_ana_key_old & 128L) != 0 &&
				(chk_real_ana_key & 128L) == 0) {
				is_ok = true;
			}
			if (gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.Left)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.LeftArrow);
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.A);
			break;
		case 28:
			is_ok = gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.A);
			if (!is_ok) is_ok = Input.GetButtonUp("A");
			break;
		case 29:
			break;
		case 30:
			break;
		case 31:
			is_ok = gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.B);
			if (!is_ok) is_ok = gameSystem.CSteamBridge.IsButtonUp(CSteamBridge.EButton.Back);
			if (!is_ok) is_ok = Input.GetButtonUp("B");
			break;
		case 32:
			is_ok = Input.GetKeyUp(KeyCode.LeftShift);
			break;
		case 33:
			is_ok = Input.GetKeyUp(KeyCode.RightShift);
			break;
		case 34:
			is_ok = Input.GetKeyUp(KeyCode.Return);
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.KeypadEnter);
			break;
		case 35:
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.F1);
			break;
		case 36:
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.F2);
			break;
		case 37:
			if (!is_ok) is_ok = Input.GetKeyUp(KeyCode.F3);
			break;
		case 38:
			is_ok = Input.GetKeyUp(KeyCode.F4);
			break;
		case 39:
			is_ok = Input.GetKeyUp(KeyCode.F5);
			break;
		case 40:
			is_ok = Input.GetKeyUp(KeyCode.F6);
			break;
		}

		return is_ok;
	}

 	//-------------------------------------------------------------------------

	private bool Input_GetKey(KeyCode key) {
		bool ret = false;
		return ret;
	}

 	//-------------------------------------------------------------------------

	private bool key_code_event_now_chk(int code) {
		bool is_ok = false;
		GameLib gameLib = gameLibWork;

		// Uses the same mapping as key_code_event_down_chk but tests held state, reading current
		// analog bits and IsButton/GetKey.
		switch (code) {
		case 24:
			if ((chk_real_ana_key & 1L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.Up)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKey(KeyCode.UpArrow);
			if (!is_ok) is_ok = Input.GetKey(KeyCode.W);
			break;
		case 25:
			if ((chk_real_ana_key & 64L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.Right)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKey(KeyCode.RightArrow);
			if (!is_ok) is_ok = Input.GetKey(KeyCode.D);
			break;
		case 26:
			if ((chk_real_ana_key & 8L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.Down)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKey(KeyCode.DownArrow);
			if (!is_ok) is_ok = Input.GetKey(KeyCode.S);
			break;
		case 27:
			if ((chk_real_ana_key & 128L) != 0) {
				is_ok = true;
			}
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.Left)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetKey(KeyCode.LeftArrow);
			if (!is_ok) is_ok = Input.GetKey(KeyCode.A);
			break;
		case 28:
			if (gameLib.kakin_save_flg == 0 && gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.A)) {
				is_ok = true;
			}
			if (!is_ok) is_ok = Input.GetButton("A");
			break;
		case 29:
			break;
		case 30:
			break;
		case 31:
			if (gameLib.kakin_save_flg == 0) {
				if ( button_cancel_b == 0 ) {
					if (gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.B)) {
						is_ok = true;
					}
					if (!is_ok) is_ok = gameSystem.CSteamBridge.IsButton(CSteamBridge.EButton.Back);
				}
			}
			if (!is_ok) is_ok = Input.GetButton("B");
			break;
		case 32:
			is_ok = Input.GetKey(KeyCode.LeftShift);
			break;
		case 33:
			is_ok = Input.GetKey(KeyCode.RightShift);
			break;
		case 34:
			is_ok = Input.GetKey(KeyCode.Return);
			if (!is_ok) is_ok = Input.GetKey(KeyCode.KeypadEnter);
			break;
		case 35:
			if (!is_ok) is_ok = Input.GetKey(KeyCode.F1);
			break;
		case 36:
			if (!is_ok) is_ok = Input.GetKey(KeyCode.F2);
			break;
		case 37:
			if (!is_ok) is_ok = Input.GetKey(KeyCode.F3);
			break;
		case 38:
			is_ok = Input.GetKey(KeyCode.F4);
			break;
		case 39:
			is_ok = Input.GetKey(KeyCode.F5);
			break;
		case 40:
			is_ok = Input.GetKey(KeyCode.F6);
			break;
		}

		return is_ok;
	}

	//-------------------------------------------------------------------------
	private int icade_key_idx_get() {
		int i;
		int skip = -1;
		// Column 3 chooses which edge a row reacts to: 0 means press, anything else release. Only
		// the first row that fires is returned, so table order sets priority and at most one event
		// is handled per call.
		for (i = 0; icade_key_code_tbl[i][0] != -1; i++) {
			if (icade_key_code_tbl[i][3] == 0) {
				if (key_code_event_down_chk(icade_key_code_tbl[i][0])) {
					skip = i;
					break;
				}
			} else {
				if (key_code_event_up_chk(icade_key_code_tbl[i][0])) {
					skip = i;
					break;
				}
			}
		}

		return skip;
	}

	private int icade_key_code_idx_get(int id) {
		// Column 2 is the slot. With bit 0x1000 set, the low 12 bits index sys_save instead, for
		// example 0x1005 reads sys_save[5], so remapped buttons come from the save data.
		int idx = icade_key_code_tbl[id][2];
		if ( (idx & 0x1000) != 0 ) {
			idx &= 0xfff;
			// セーブから取り込んだキーコードに変更
			idx = gameLibWork.sys_save[idx];
		}
		return idx;
	}

	private void icade_key_err_release_chk(){
		int i, j1, j2;
		int j, j3;

		j2 = j3 = 0;
		// Only rows with column 1 = 1 and column 3 = 1 are considered. j3 collects slots to
		// release and j2 collects slots kept because some row's key is still held.
		for (i = 0; icade_key_code_tbl[i][0] != -1; i++) {
			if (icade_key_code_tbl[i][1] == 1 &&
				icade_key_code_tbl[i][3] == 1) {
				j = icade_key_code_idx_get(i);
				short type = icade_key_code_tbl[i][4];
				if (icade_button_selected[j] && (icade_button_type[j] & (1 << type)) != 0) {
					j1 = (1 << j);
					// Once a slot is kept by a still-held key, later rows for the same slot cannot
					// mark it for release. A held slot is released only when none of its
					// type-matching rows is physically down.
					if ((j2 & j1) == 0 && key_code_event_now_chk(icade_key_code_tbl[i][0]) == false) {
						icade_button_type_now = type;
						j3 |= j1;
					} else {
						j2 |= j1;
						j3 &= ~j1;
					}
				}
			}
		}

		if (j3 != 0) {
			for (i = 0; i < KEY_DIR_SC_UP; i++) {
				// Each marked slot goes through icade_buttonUp as its one-bit value, with
				// icade_button_type_now left at the type of the last row that marked a release.
				if ((j3 & (1 << i)) != 0) icade_buttonUp(1 << i);
			}
		}
	}

 	//-------------------------------------------------------------------------

	public void icade_key_event_chk() {
		int idx;
		idx = icade_key_idx_get();

		if (idx >= 0) {
			int code = icade_key_code_idx_get(idx);

			// The row's source type is set before the call so icade_setState records the right
			// type bit. Column 1 = 0 means the row presses its slot; any other value releases it.
			icade_button_type_now = icade_key_code_tbl[idx][4];
			if (icade_key_code_tbl[idx][1] == 0) {
				// Shifting turns the slot number into the single-bit value that icade_setState
				// decodes back into a slot.
				icade_buttonDown(1 << code);
			} else {
				icade_buttonUp(1 << code);
			}
		} else {
			icade_key_err_release_chk();
		}

		// icade_setState checks icade_active before this line runs, so the event found on the very
		// first call is dropped.
		if (!icade_active) icade_active = true;
	}

	// ch_sys_key_chk流用 シングルキーチェック
	public bool IsButtonDownSoftKey(bool isCheck, int sftKeyCheck) {
		bool ret = false;
		// Reports nothing while isDrawNotifySaveNow is true or isCheck is false.
		if (isDrawNotifySaveNow()) {
			return false;
		}
		if (isCheck) {
			// Each soft-key code ORs its Steam button with its keyboard keys; several codes share
			// a binding, and unlisted codes return false. Steam buttons here do not depend on
			// kakin_save_flg.
			switch (sftKeyCheck) {
			case 2:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Y) || Input.GetKeyDown(KeyCode.F);
				break;
			case 3:
			case 16:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.B) || gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Back) || gameSystem.CSteamBridge.IsBackKey();
				break;
			case 5:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X) || Input.GetKeyDown(KeyCode.R);
				break;
			case 6:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Y) || Input.GetKeyDown(KeyCode.Space);
				break;
			case 17:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Start);
				break;
			case 20:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Start) || Input.GetKeyDown(KeyCode.E);
				break;
			case 21:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X);
				break;
			case 22:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Y) || Input.GetKeyDown(KeyCode.Space);
				break;
			case 41:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X) || Input.GetKeyDown(KeyCode.Q);
				break;

			case 100:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.R) || Input.GetKeyDown(KeyCode.G) || Input.GetKeyDown(KeyCode.F4);
				break;
			case 101:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.R) || Input.GetKeyDown(KeyCode.G);
				break;
			case 102:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X) || Input.GetKeyDown(KeyCode.Q) || gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.B) || gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Back) || gameSystem.CSteamBridge.IsBackKey();
				break;
			case 103:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X) || Input.GetKeyDown(KeyCode.C);
				break;
			case 105:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.L) || Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.F5);
				break;
			case 106:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.L) || Input.GetKeyDown(KeyCode.F4);
				break;
			case 107:
			case 108:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.R) || Input.GetKeyDown(KeyCode.F5);
				break;
			case 109:
			case 111:
			case 113:
			case 115:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Y);
				break;
			case 110:
			case 112:
			case 114:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X);
				break;
			case 116:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X) || Input.GetKeyDown(KeyCode.F3) || Input.GetKeyDown(KeyCode.R);
				break;
			case 117:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Y) || Input.GetKeyDown(KeyCode.E);
				break;
			case 118:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.L) || Input.GetKeyDown(KeyCode.Z);
				break;
			case 119:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.R) || Input.GetKeyDown(KeyCode.C);
				break;
			case 120:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.X) || Input.GetKeyDown(KeyCode.Space);
				break;
			case 121:
				ret = gameSystem.CSteamBridge.IsButtonDown(CSteamBridge.EButton.Y) || Input.GetKeyDown(KeyCode.C);
				break;
			}
		}
		return ret;
	}
}
