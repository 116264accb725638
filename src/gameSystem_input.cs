using UnityEngine;

// Input layer pieces that the rest of the code calls but nobody declares: the per-frame key_make,
// the touch button registration (sys_key_req), the touch slot tracking, the touch key buffers and
// the work fields and tables of the keyboard/pad ("icade") cursor code.
public partial class gameSystem
{
	//==========================================================================================
	// Tables
	//==========================================================================================

	/// <summary>
	/// One flag bit per button slot: slot i raises bit i in joy (sys_key_req(14, ...) is read back as
	/// joyTrg & 16384, gameSystem_menu_sys_kakin_shop.cs:740 tests joyTrg & (1L &lt;&lt; idx)). A long holds 64 bits,
	/// so slots from 64 on raise nothing.
	/// </summary>
	private static long[] key_idx_flg_tbl_make()
	{
		long[] tbl = new long[KEY_ALL_WORK_IDX];
		for (int i = 0; i < KEY_ALL_WORK_IDX && i < 64; i++) {
			tbl[i] = 1L << i;
		}
		return tbl;
	}

	/// <summary>
	/// Flag bits of button slots 14 upward: entry 0 is slot 14 (get_tap_key_idx, gameSystem_menu_ckpt_item_mbup.cs:336).
	/// 32 entries, bits 14..45, the same span as the mask in isTapMenu (gameSystem_key_ctrl_drag_area.cs:198).
	/// </summary>
	private static long[] sc_key_tbl = new long[] {
		1L << 14, 1L << 15, 1L << 16, 1L << 17, 1L << 18, 1L << 19, 1L << 20, 1L << 21,
		1L << 22, 1L << 23, 1L << 24, 1L << 25, 1L << 26, 1L << 27, 1L << 28, 1L << 29,
		1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34, 1L << 35, 1L << 36, 1L << 37,
		1L << 38, 1L << 39, 1L << 40, 1L << 41, 1L << 42, 1L << 43, 1L << 44, 1L << 45,
	};

	/// <summary>
	/// Keyboard and pad events for icade_key_event_chk, one row per event, ended by a row with
	/// code -1. Columns: key code (the cases of key_code_event_*_chk, gameSystem_icade_key_code.cs), 0 press /
	/// 1 release event, virtual button (0 up, 1 right, 2 down, 3 left as icade_setState steps the
	/// cursor; 0x1000 | n takes the button assigned in sys_save[n]), 0 press test / 1 release test,
	/// source type.
	/// Code 24-27 (arrows, WASD, pad directions) drive buttons 0-3; code 28 (pad A) and 34
	/// (Return, KeypadEnter) press the button of sys_save[102], which icade_setState treats as
	/// confirm (0x1066 is the example of gameSystem_icade_key_code.cs:762); code 31 (pad B, Back) presses the
	/// button of sys_save[103]. Codes 29/30 never report; for the shift and F keys (32, 33, 35-40)
	/// the code shows no button, they are left out. One source type (0) for all rows.
	/// </summary>
	private short[][] icade_key_code_tbl = new short[][] {
		new short[] { 24, 0, 0, 0, 0 },
		new short[] { 25, 0, 1, 0, 0 },
		new short[] { 26, 0, 2, 0, 0 },
		new short[] { 27, 0, 3, 0, 0 },
		new short[] { 28, 0, 0x1066, 0, 0 },
		new short[] { 34, 0, 0x1066, 0, 0 },
		new short[] { 31, 0, 0x1067, 0, 0 },
		new short[] { 24, 1, 0, 1, 0 },
		new short[] { 25, 1, 1, 1, 0 },
		new short[] { 26, 1, 2, 1, 0 },
		new short[] { 27, 1, 3, 1, 0 },
		new short[] { 28, 1, 0x1066, 1, 0 },
		new short[] { 34, 1, 0x1066, 1, 0 },
		new short[] { 31, 1, 0x1067, 1, 0 },
		new short[] { -1, 0, 0, 0, 0 },
	};

	/// <summary>
	/// Joy data per row of icade_joy_data_idx: rows 0-3 are buttons 0-3 (up 1, right 64, down 8,
	/// left 128, the bits of real_ana_key and key_code_event_down_chk), rows 4-10 the buttons
	/// assigned in sys_save[102..108]. Column act-1 is taken for an action request, column 0
	/// otherwise. -2 and -3 are the back and menu requests (gameSystem_dim_key_pad_move.cs:1192).
	/// Row 4, sys_save[102], is confirm: _KEY_DIR_SELECT. Row 5, sys_save[103], cancel: back.
	/// Row 6, sys_save[104]: menu. Row 8, sys_save[106], is requested right after the field menu
	/// button (touch slot 16) is drawn (gameSystem_mem_init_cock_waku.cs:552), so it raises that slot's bit. Rows 7,
	/// 9 and 10 are never requested and raise nothing.
	/// </summary>
	private long[][] icade_joy_tbl = new long[][] {
		new long[] { 1L },
		new long[] { 64L },
		new long[] { 8L },
		new long[] { 128L },
		new long[] { _KEY_DIR_SELECT },
		new long[] { -2L },
		new long[] { -3L },
		new long[] { 0L },
		new long[] { 1L << 16 },
		new long[] { 0L },
		new long[] { 0L },
	};

	/// <summary>
	/// Rows of the pad settings screen (gameSystem_ver_kakin_dat_ueki.cs:605ff). Row 0 is sys_save[101], the On/Off
	/// option that decides icade_active (gameSystem_ver_kakin_dat_ueki.cs:691); type 0 rows have the two choices Off and On.
	/// Rows 1 and 2 are the confirm and cancel buttons, sys_save[102] and [103]; type 1 rows show
	/// one button name. syssave_idx ends with 0 (icade_opt_chk).
	/// </summary>
	private sbyte[] icade_opt_idx_cnt = new sbyte[] { 2, 1, 1 };
	private sbyte[] icade_opt_syssave_idx = new sbyte[] { 101, 102, 103, 0 };
	private sbyte[] icade_opt_typ_tbl = new sbyte[] { 0, 1, 1 };

	//==========================================================================================
	// Work fields
	//==========================================================================================

	// Touch mapping, set by the host (gameSystem_g3d_req_touch_event.cs:660-679).
	private int canvas_rotate;
	private float canvas_scale = 1f;
	private int sys_width;
	private int sys_height;
	private int touch_offwidth;
	private int touch_offheight;
	private int touch_screen_width;
	private int touch_screen_height;
	private float pinch_dist;
	private float pinch_old_dist = 9999f;
	private int flick_end_flg;
	private bool double_touch_chk_flg;
	private int sensor_data_in;

	/// <summary>
	/// Which of the two touch key buffers sys_touch_ctrl writes this frame.
	/// </summary>
	public static long sys_key_buff_idx;

	// Number and tag for the next sys_key_req (sys_key_req_num_tag); -1 means none given.
	private int sys_key_req_num = -1;
	private int sys_key_req_tag;

	// Keyboard/pad cursor state (gameSystem_dim_key_pad_move.cs, gameSystem_dram_button_dim_key.cs, gameSystem_icade_key_code.cs).
	private int dim_key_flg;
	private int tag_typ_flg;
	private int check_dim_key_csr_x;
	private int check_dim_key_csr_y;
	private int check_dim_key_csr_num;
	private int check_dim_key_csr_num_chg_wait;
	private int check_key_dim_sx;
	private int check_key_dim_sy;
	private int check_key_dim_x;
	private int check_key_dim_y;
	private int check_key_dim_x_max;
	private int check_key_dim_y_max;
	private int check_key_dim_min_x;
	private int check_key_dim_min_y;
	private int check_key_dim_min_idx;
	private int sys_key_flg;
	private int sys_key_wait;
	private int sys_key_clr_time;
	private int sys_move_key_timer;
	private int sys_menu_csr_select;
	private int sys_menu_csr_select_idx;
	private int sys_menu_csr_add_x;
	private int sys_menu_csr_add_y;
	private int sys_menu_csr_add_x_old;
	private int sys_menu_csr_add_y_old;
	private int menu_ok_wait;
	private int button_cancel_b;

	private bool icade_active;
	private bool[] icade_button_selected = new bool[KEY_DIR_SC_UP];
	private short[] icade_button_type = new short[KEY_DIR_SC_UP];
	private int icade_button_type_now;
	private int icade_btn_num;
	private int icade_btn_num_trg;
	private int icade_btn_on_cnt;
	private int icade_cur_loop_typ;
	private int icade_cur_snd_ok;
	private sbyte[] icade_joy_act = new sbyte[KEY_DIR_SC_UP];
	private sbyte[] icade_joy_act_chk = new sbyte[KEY_DIR_SC_UP];
	private sbyte[] icade_joy_data_idx = new sbyte[KEY_DIR_SC_UP];
	private long icade_joy_mem;
	private int icade_not_flip_flg;
	private int icade_opt_chg_btn;
	private int icade_opt_chg_num;
	private int icade_page_over;
	private int icade_page_over_x;
	private int icade_page_over_y;
	private float timeAmplitude;

	private static bool code_escape_on;
	private static bool code_menu_on;
	private static bool l_code_escape_on;

	private long real_ana_key;
	private long real_ana_key_old;
	private long real_ana_key_trg;
	private long chk_real_ana_key;
	private long chk_real_ana_key_old;
	private long chk_real_ana_key_trg;
	private long global_joy;
	private long global_trg;
	private long new_gpad_key;
	private long old_gpad_key;
	private long reset_gpad_key;
	private long st_select_key;
	private long trb_button_ret;
	private long map_trb_button_ret;
	private long zoom_up_down_flg_old;
	private int zoom_up_flg;
	private int zoom_down_flg;
	private int page_up_down_wait;
	private int page_up_down_work;
	private int ios_save_scut_flg;
	private int ios_btag_scut_flg;

	private long battle_auto_wait;
	private long battle_auto_trg;
	private long battle_semi_auto_trg;
	private long battle_waza_trg;
	private long battle_auto_cancel;

	// Saved input of checkLockJoy/returnLockJoy (gameSystem_imgctrl_notify_util.cs:964ff).
	private bool isJoyLock;
	private long memJoy;
	private long memJoyTrg;
	private long memJoyCnt;

	//==========================================================================================
	// Per-frame input
	//==========================================================================================

	/// <summary>
	/// Runs once per frame from key_proc, after the host has queued this frame's mouse and key
	/// events (onTouchEvent), and leaves joy / joyTrg / joyNowTrg / joyAdd / joyOffTrg for the
	/// frame:
	/// 1. Button registrations age; those the last frame's drawing did not renew are dropped.
	/// 2. sys_touch_ctrl hit-tests the queued touch events against the registered rectangles
	///    into the touch key buffers.
	/// 3. key_ctrl turns the buffers into joy (held), joyNowTrg (press edge) and joyTrg (release
	///    in the rectangle, plus back/menu triggers).
	/// 4. icade_key_ctrl builds the cursor grid and ORs the keyboard/pad buttons in; it gives
	///    nothing while key_ctrl blanked the frame.
	/// 5. double_touch_ctrl, then the input lock counter not_flip_cnt counts down.
	/// </summary>
	private void key_make(GameLib app)
	{
		sys_key_time_chk();
		// sys_key_time_chk frees a slot through its KEY_DIR_SC_UP column only; the touch hit tests
		// look at column 0 (and column 4 for the move area), so the freed slot is cleared there too.
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
			if (sys_button_key[i, KEY_DIR_SC_UP] == -1) {
				sys_button_key[i, 0] = -1;
				sys_button_key[i, 4] = -1;
			}
		}

		sys_touch_ctrl();
		key_ctrl();

		// _key_make leaves joy_wait above 0 exactly on the frames it blanks.
		icade_not_flip_flg = (app.joy_wait > 0) ? 1 : 0;
		icade_key_ctrl();

		double_touch_ctrl();

		// Nothing else counts the lock down; _key_make blanks input while it is non-zero.
		if (app.not_flip_cnt > 0) {
			app.not_flip_cnt--;
		}
	}

	/// <summary>
	/// Registers button slot idx for the next frames' input: the rectangle x, y, w, h in drawing
	/// coordinates (the current draw offset is added, as set_vert does, so the rectangle lies where
	/// the button is drawn and where onTouchEvent reports touches), the slot's flag bit number
	/// (column 11), its number and tag from sys_key_req_num_tag (default: the slot number and tag 0),
	/// and a lifetime of two key_make calls, so a registration made while drawing frame N is
	/// used in frame N+1 and dropped at the start of frame N+2 unless it is drawn again.
	/// draw_proc goes to sys_key_draw_proc, proc (the handler kind of sys_key_proc, 2 for nearly
	/// every call) to sys_key_proc.
	/// </summary>
	private void sys_key_req(int idx, int x, int y, int w, int h, int draw_proc, int proc)
	{
		x += (int)draw_ofx;
		y += (int)draw_ofy;
		sys_button_key[idx, 0] = x;
		sys_button_key[idx, 1] = y;
		sys_button_key[idx, 2] = w;
		sys_button_key[idx, 3] = h;
		// Base rectangle, restored by sys_key_resize and read as the move area / pad centre.
		sys_button_key[idx, 4] = x;
		sys_button_key[idx, 5] = y;
		sys_button_key[idx, 6] = w;
		sys_button_key[idx, 7] = h;
		sys_button_key[idx, 8] = 0;
		sys_button_key[idx, 9] = 0;
		sys_button_key[idx, 11] = idx;
		sys_button_key[idx, KEY_DIR_SC_UP] = (sys_key_req_num != -1) ? sys_key_req_num : idx;
		sys_button_key[idx, KEY_DIR_SC_DN] = sys_key_req_tag;
		sys_button_key[idx, 14] = 2;
		sys_key_draw_proc[idx] = draw_proc;
		sys_key_proc[idx] = proc;
		// The number and tag apply to this registration only.
		sys_key_req_num = -1;
		sys_key_req_tag = 0;
	}

	/// <summary>
	/// Resets the key work (sys_key_work_init) and sets the cursor target num with wait as
	/// check_dem_key_csr_pos_set does; (-1, -1) sets none. Call once at start-up as well.
	/// </summary>
	private void sys_key_init(int num, int wait)
	{
		sys_key_work_init();
		check_dem_key_csr_pos_set(num, wait);
	}

	/// <summary>
	/// Drops every button registration, held touch key and touch slot (key_buf_clear) and resets
	/// the keyboard cursor (check_dim_key_init).
	/// </summary>
	private void sys_key_work_init()
	{
		key_buf_clear();
		check_dim_key_init();
	}

	/// <summary>
	/// Switches the touch key buffer: returns the buffer sys_touch_ctrl filled this frame and
	/// makes the other one current, starting it with the keys still held (pressed and not
	/// released in the returned buffer) and no releases.
	/// </summary>
	private int sys_key_buff_idx_chg()
	{
		int now = (int)sys_key_buff_idx;
		int next = (now + 1) & 0x01;
		sys_on_key_buff[next] = sys_on_key_buff[now] & ~sys_off_key_buff[now];
		sys_off_key_buff[next] = 0;
		sys_key_buff_idx = next;
		return now;
	}

	/// <summary>
	/// Returns the touch keys held in buffer key_chk (a key released this frame is still in it, so
	/// _key_make can pair it with its release) and in up_key the keys released inside their
	/// rectangle this frame. Returns -1 (all key state wiped) while the input lock
	/// shared_data.sys_key_req_wait counts down.
	/// </summary>
	private long sys_key_ctrl(int key_chk, out long up_key)
	{
		up_key = up_sys_key_buff[0] | up_sys_key_buff[1] | up_sys_key_buff[2];
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;
		up_sys_key_buff[2] = 0;
		if (shared_data.sys_key_req_wait > 0) {
			shared_data.sys_key_req_wait--;
			return -1L;
		}
		return sys_on_key_buff[key_chk];
	}

	/// <summary>
	/// Returns 1 while an analog pad button (handler kind 3, key_on_proc_ana) is registered, else 0.
	/// </summary>
	private int chk_key_req_ana()
	{
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
			if (sys_key_proc[i] == 3 && sys_button_key[i, 0] != -1) {
				return 1;
			}
		}
		return 0;
	}

	//==========================================================================================
	// Touch slots
	//==========================================================================================

	/// <summary>
	/// Frees the three touch slots. touch_posi_work per slot: [0] in use, [1] x and [2] y of the
	/// last event, [4] the button the touch held before the current event (-1 none).
	/// </summary>
	private void touch_ctrl_init()
	{
		touch_posi_work = new long[3, 5];
		for (int i = 0; i < 3; i++) {
			touch_posi_work[i, 4] = -1;
			sys_buton_old_posi[i, 0] = -1;
			sys_buton_old_posi[i, 1] = -1;
			sys_buton_old_posi[i, 2] = -1;
			last_sys_key_buff[i] = 0;
			up_sys_key_buff[i] = 0;
		}
	}

	/// <summary>
	/// Maps a touch event to its touch slot. The events carry no finger id, so the slot in use
	/// nearest to the point is taken, or the first free slot when none is in use. The slot's
	/// position is updated, and column 4 takes the button the touch holds so far
	/// (sys_buton_old_posi[slot, 2]), which sys_key_button_move compares before it resets that.
	/// mode does not change the mapping.
	/// </summary>
	private int touch_posi_idx_chk(int x, int y, int mode)
	{
		int idx = -1;
		long best = long.MaxValue;
		for (int i = 0; i < 3; i++) {
			if (touch_posi_work[i, 0] != 0) {
				long dx = touch_posi_work[i, 1] - x;
				long dy = touch_posi_work[i, 2] - y;
				if (dx < 0) dx = -dx;
				if (dy < 0) dy = -dy;
				if (dx + dy < best) {
					best = dx + dy;
					idx = i;
				}
			}
		}
		if (idx == -1) {
			for (int i = 0; i < 3; i++) {
				if (touch_posi_work[i, 0] == 0) {
					idx = i;
					break;
				}
			}
			touch_posi_work[idx, 0] = 1;
		}
		touch_posi_work[idx, 1] = x;
		touch_posi_work[idx, 2] = y;
		touch_posi_work[idx, 4] = sys_buton_old_posi[idx, 2];
		return idx;
	}

	private void touch_posi_idx_free(int pos_idx)
	{
		touch_posi_work[pos_idx, 0] = 0;
		touch_posi_work[pos_idx, 4] = -1;
	}

	//==========================================================================================
	// Others
	//==========================================================================================

	/// <summary>
	/// Starts a slide from the held direction keys when the player steps on a slippery tile, the
	/// same start as the walk code's (gameSystem_gctrl_player_main.cs:1822-1825).
	/// </summary>
	private void srip_spc_key_set(GameLib app)
	{
		if (app.spc_key_on == 0) {
			spc_key_set(app, app.joy & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
		}
	}

	private void vib_set()
	{
		Handheld.Vibrate();
	}
}
