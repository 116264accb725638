/*
 * Turns stick, d-pad, mouse wheel and mapped button input into the shared GameLib joy bitmasks
 * each frame, and steers a cursor over on-screen keys laid out in a grid. icade_key_ctrl first
 * rebuilds that grid with check_dim_key_get and chk_dim_near_idx, then runs dim_key_move_ctrl,
 * which reads input, ORs trigger and hold bits into gameLibWork, and moves the cursor through
 * dim_key_csr_move. A press on a grid key goes through sys_key_chk, which widens the key
 * rectangles with sys_key_resize and hit-tests them. Every sys_button_key row is one key slot, and
 * a -1 in column KEY_DIR_SC_UP marks a free slot throughout. tag_typ_flg and dim_key_flg are
 * requests set through sys_key_req_num_tag that dim_key_move_ctrl clears at its end, so callers
 * must set them again each frame before it runs.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Runs once per frame. Direction bits are Up 1, Down 8, Right 64 and Left 128, so the mask
	/// -202 (~201) clears all four of them at once.
	/// </summary>
	private void dim_key_move_ctrl()
	{
		int dimKeyFlg = this.dim_key_flg;
		long gpadTrg = 0L;
		long gpadKey = 0L;
		int analogOff = 0;
		int analogOn = 0;
		bool menuOn = false;
		bool selectPad = false;
		// After an escape or menu action this is set to 2, so the next frame's escape or menu is
		// dropped and the frame after that is allowed again.
		if (this.menu_ok_wait > 0)
		{
			this.menu_ok_wait--;
		}
		if (this.sys_key_clr_time > 0)
		{
			this.sys_key_clr_time--;
		}
		// icade_joy_data_get sets these flags again when a mapped button carries the escape or
		// menu code, so they must start false each frame.
		gameSystem.code_escape_on = false;
		gameSystem.l_code_escape_on = false;
		gameSystem.code_menu_on = false;
		int zoomFlg = 0;
		gameSystem.GameLib gameLib = gameSystem.gameLibWork;
		this.real_ana_key_old = this.real_ana_key;
		this.real_ana_key = 0L;
		this.trb_button_ret = 0L;
		this.map_trb_button_ret = 0L;
		this.icade_opt_chg_btn = -1;
		this.icade_page_over = 0;
		this.icade_joy_mem = 0L;
		this.map_trb_button_ret = 0L;
		this.button_cancel_b = 0;
		// button_cancel_b is 1 for this frame only if A or Start is down, and only while
		// kakin_save_flg is 0.
		if (gameLib.kakin_save_flg == 0)
		{
			if (gameSystem.CSteamBridge.IsButtonDown(gameSystem.CSteamBridge.EButton.A))
			{
				this.button_cancel_b = 1;
			}
			if (gameSystem.CSteamBridge.IsButtonDown(gameSystem.CSteamBridge.EButton.Start))
			{
				this.button_cancel_b = 1;
			}
		}
		// A nonzero kakin_save_flg turns off the analog stick, so only the d-pad below sets
		// directions.
		if (gameLib.kakin_save_flg != 0)
		{
			analogOff = 1;
		}
		int analogInit = 0;
		float analogX = 0f;
		float analogY = 0f;
		int stickY;
		int absY;
		int absX;
		int stickX = stickY = (absY = (absX = analogInit));
		// The stick value is scaled by 1000, and when both axes are below 100 in magnitude it is
		// treated as centred. For example, readings of 0.05 and -0.08 give 50 and -80, so no stick
		// direction is set.
		if (analogOff == 0 && analogX == 0f && analogY == 0f)
		{
			analogX = gameSystem.CSteamBridge.GetAnalogX() * 1000f;
			analogY = gameSystem.CSteamBridge.GetAnalogY() * 1000f;
			stickX = (absX = (int)analogX);
			stickY = (absY = (int)analogY);
			if (absX < 0)
			{
				absX *= -1;
			}
			if (absY < 0)
			{
				absY *= -1;
			}
			if (absX < 100 && absY < 100)
			{
				analogY = (analogX = 0f);
			}
		}
		if (analogX != 0f || analogY != 0f)
		{
			if (absX >= 100 || absY >= 100)
			{
				analogOn = 1;
				// The offsets put a centred stick at (100,100), the first point passed to
				// search_deg4096. The result is turned around by 4096 - deg, shifted by
				// SYS_KEY_BUTTON_OFF, then wrapped into 0..4095.
				int deg = search_deg4096(100, 100, (stickX + 1000) / 10, (stickY + 1000) / 10);
				deg = 4096 - deg;
				deg += SYS_KEY_BUTTON_OFF;
				// Four axis sectors of 607 and four diagonal sectors of 417 add up to exactly
				// 4096, so every angle falls in one sector.
				int diagRange = 417;
				int axisRange = 607;
				while (deg < 0)
				{
					deg += 4096;
				}
				while (deg >= 4096)
				{
					deg -= 4096;
				}
				// The sectors run Right, Right+Down (72), Down, Down+Left (136), Left, Left+Up
				// (129), Up, Up+Right (65). The last else also catches the sector that wraps
				// around to the start.
				if (deg < axisRange)
				{
					this.real_ana_key |= 64L;
				}
				else if (deg < axisRange + diagRange)
				{
					this.real_ana_key |= 72L;
				}
				else if (deg < axisRange + diagRange + axisRange)
				{
					this.real_ana_key |= 8L;
				}
				else if (deg < axisRange + diagRange + axisRange + diagRange)
				{
					this.real_ana_key |= 136L;
				}
				else if (deg < axisRange + diagRange + axisRange + diagRange + axisRange)
				{
					this.real_ana_key |= 128L;
				}
				else if (deg < axisRange + diagRange + axisRange + diagRange + axisRange + diagRange)
				{
					this.real_ana_key |= 129L;
				}
				else if (deg < axisRange + diagRange + axisRange + diagRange + axisRange + diagRange + axisRange)
				{
					this.real_ana_key |= 1L;
				}
				else
				{
					this.real_ana_key |= 65L;
				}
			}
		}
		// The d-pad is read only when the stick gave no direction, so the stick wins when both are
		// used.
		if (analogOn == 0)
		{
			if (gameSystem.CSteamBridge.IsButton(gameSystem.CSteamBridge.EButton.Up) || gameSystem.CSteamBridge.IsButtonDown(gameSystem.CSteamBridge.EButton.Up))
			{
				this.real_ana_key |= 1L;
			}
			if (gameSystem.CSteamBridge.IsButton(gameSystem.CSteamBridge.EButton.Down) || gameSystem.CSteamBridge.IsButtonDown(gameSystem.CSteamBridge.EButton.Down))
			{
				this.real_ana_key |= 8L;
			}
			if (gameSystem.CSteamBridge.IsButton(gameSystem.CSteamBridge.EButton.Right) || gameSystem.CSteamBridge.IsButtonDown(gameSystem.CSteamBridge.EButton.Right))
			{
				this.real_ana_key |= 64L;
			}
			if (gameSystem.CSteamBridge.IsButton(gameSystem.CSteamBridge.EButton.Left) || gameSystem.CSteamBridge.IsButtonDown(gameSystem.CSteamBridge.EButton.Left))
			{
				this.real_ana_key |= 128L;
			}
		}
		// These are the bits that are set now but were not set last frame. For example, old 1 (Up)
		// and new 65 (Up+Right) give a trigger of 64.
		this.real_ana_key_trg = (this.real_ana_key & ~this.real_ana_key_old);
		this.chk_real_ana_key_trg = this.real_ana_key_trg;
		this.chk_real_ana_key = this.real_ana_key;
		this.chk_real_ana_key_old = this.real_ana_key_old;
		// A wheel reading is scaled by 100 and divided by 5, and the result is the number of page
		// steps.
		this.page_up_down = (int)(Input.GetAxis("Mouse ScrollWheel") * 100f) / 5;
		// page_up_down_work replays a wheel value over the next frames while counting it toward 0.
		// A reading of 3 gives a step on this frame and on the next two, each clamped to 1 below;
		// the fourth frame is held at 0 by page_up_down_wait.
		if (this.page_up_down_work != 0)
		{
			this.page_up_down = this.page_up_down_work;
			if (this.page_up_down_work > 0)
			{
				this.page_up_down_work--;
			}
			else if (this.page_up_down_work < 0)
			{
				this.page_up_down_work++;
			}
		}
		else
		{
			this.page_up_down_work = this.page_up_down;
		}
		// PageUp and PageDown give ±2 on this frame without clamping. Wheel steps are clamped to
		// ±1 and restart page_up_down_wait.
		if (this.page_up_down == 0)
		{
			if (Input.GetKey(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.PageUp))
			{
				this.page_up_down = 2;
			}
			else if (Input.GetKey(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.PageDown))
			{
				this.page_up_down = -2;
			}
		}
		else if (this.page_up_down_wait == 0 || this.page_up_down_work != 0)
		{
			this.page_up_down_wait = KEY_DIR_6;
			if (this.page_up_down < 0)
			{
				this.page_up_down = -1;
			}
			else if (this.page_up_down > 0)
			{
				this.page_up_down = 1;
			}
		}
		else if (this.page_up_down_wait > 0)
		{
			this.page_up_down_wait--;
			this.page_up_down = 0;
		}
		if (this.battle_auto_wait > 0L)
		{
			this.battle_auto_wait -= 1L;
		}
		if (this.battle_auto_trg > 0L)
		{
			this.battle_auto_trg -= 1L;
		}
		if (this.battle_semi_auto_trg > 0L)
		{
			this.battle_semi_auto_trg -= 1L;
		}
		if (this.battle_waza_trg > 0L)
		{
			this.battle_waza_trg -= 1L;
		}
		if (this.battle_auto_cancel > 0L)
		{
			this.battle_auto_cancel -= 1L;
		}
		// When tag bit 4096 is requested and the pressed button index is 4 or more, a key under
		// the cursor whose type column equals KEY_DIR_SC_UP records its number as the option to
		// change for that button. The press is then consumed by setting sys_key_flg to 0.
		if ((this.tag_typ_flg & 4096) != 0 && this.sys_key_flg == 1 && this.icade_btn_num >= 4)
		{
			int keyIdx = (int)this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
			if (keyIdx != -1)
			{
				int keyType = (int)this.sys_button_key[keyIdx, KEY_DIR_SC_DN];
				if (keyType == KEY_DIR_SC_UP)
				{
					int optNum = (int)this.sys_button_key[keyIdx, KEY_DIR_SC_UP];
					this.icade_opt_chg_num = optNum;
					this.icade_opt_chg_btn = this.icade_btn_num;
					this.sys_key_flg = 0;
				}
			}
		}
		// sys_menu_csr_select works as a small state machine: 1 is a new select that is handled
		// here and moved to 2, and a negative value is a release that is handled here and reset to
		// 0.
		if (this.sys_menu_csr_select == 1)
		{
			this.sys_key_clr_time = 2;
			this.sys_key_flg = 0;
			this.sys_menu_csr_select = 2;
			if (dimKeyFlg != 0)
			{
				// The press is hit-tested at the selected key's own top-left corner. The index is
				// kept so that the later release (action 2) hits the same key.
				int selIdx = this.sys_menu_csr_select_idx = (int)this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
				this.sys_key_chk((int)this.sys_button_key[selIdx, 0], (int)this.sys_button_key[selIdx, 1], 1);
			}
			else
			{
				long joyData = this.icade_joy_data_get(this.icade_btn_num);
				if (this.icade_btn_on_cnt > 0)
				{
					gameSystem.gameLibWork.joyTrg |= joyData;
					gameSystem.gameLibWork.joyNowTrg |= joyData;
				}
				this.icade_joy_mem |= joyData;
			}
			this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
		}
		else if (this.sys_menu_csr_select < 0)
		{
			// The release goes back to 0 so that a new select can be started.
			this.sys_key_flg = 0;
			this.sys_menu_csr_select = 0;
			if (dimKeyFlg != 0)
			{
				this.sys_key_chk((int)this.sys_button_key[this.sys_menu_csr_select_idx, 0], (int)this.sys_button_key[this.sys_menu_csr_select_idx, 1], 2);
			}
			this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
		}
		this.reset_gpad_key = 0L;
		this.old_gpad_key = this.new_gpad_key;
		this.ios_save_scut_flg = 0;
		this.ios_btag_scut_flg = 0;
		long padRaw = 0L;
		this.global_joy = (gpadKey = padRaw);
		// Held pad state keeps no direction bits. Directions come only from the trigger path and
		// the cursor logic.
		gpadKey &= -202L;
		// Because & binds tighter than ^, this is (old & raw) ^ raw, that is, raw & ~old: the pad
		// bits newly pressed this frame.
		this.global_trg = (gpadTrg = (this.old_gpad_key & padRaw ^ -1L & padRaw));
		// This is ~(old & ~gpadKey). It is zero only for bits held last frame and released now,
		// and ANDing joy with it drops those released bits.
		this.reset_gpad_key = (this.old_gpad_key & (gpadKey ^ -1L) ^ -1L);
		this.new_gpad_key = gpadKey;
		long KEY_DIR_SELECT = gameSystem._KEY_DIR_SELECT;
		if ((padRaw & KEY_DIR_SELECT) == 0L)
		{
			// A select press is not handled here. Any pad trigger, escape/menu code or pending key
			// press resets the repeat timer and delivers trigger bits.
			if (menuOn || gameSystem.l_code_escape_on || gpadTrg != 0L || this.sys_key_flg == 1)
			{
				this.sys_move_key_timer = 0;
				if (this.sys_key_flg == 1)
				{
					this.sys_key_flg = 2;
				}
				long trgData = this.icade_joy_data_get(this.icade_btn_num) | gpadTrg;
				// Tag bits 8192, 16384, 32768 and 65536 mute Right, Left, Down and Up.
				// dim_key_csr_move turns those directions into page-over bits only when the cursor
				// wraps.
				if ((this.tag_typ_flg & 8192) != 0)
				{
					trgData &= -65L;
				}
				if ((this.tag_typ_flg & 16384) != 0)
				{
					trgData &= -129L;
				}
				if ((this.tag_typ_flg & 32768) != 0)
				{
					trgData &= -9L;
				}
				if ((this.tag_typ_flg & 65536) != 0)
				{
					trgData &= -2L;
				}
				gameSystem.gameLibWork.joyTrg |= trgData;
				gameSystem.gameLibWork.joyAddTrg |= trgData;
				gameSystem.gameLibWork.joyNowTrg |= trgData;
				this.icade_joy_mem |= trgData;
				this.btntrg_tag_typ_set();
				// This check must come before the two dispatches below so that an action inside
				// the two-frame window is cancelled.
				if (this.menu_ok_wait > 0)
				{
					gameSystem.l_code_escape_on = (gameSystem.code_escape_on = false);
					menuOn = (gameSystem.code_menu_on = false);
				}
				if (gameSystem.l_code_escape_on || gameSystem.code_escape_on)
				{
					this.menu_ok_wait = 2;
					this.onKeyEventBack(1);
				}
				if (menuOn || gameSystem.code_menu_on)
				{
					this.menu_ok_wait = 2;
					this.onKeyEventMenu();
				}
			}
		}
		// This call clears code_escape_on and code_menu_on again, so it has to come after the
		// escape/menu dispatch above. A button index of KEY_DIR_SC_UP or more collects every
		// selected button.
		long holdData = this.icade_joy_data_get(KEY_DIR_SC_UP);
		holdData |= this.dim_key_tag_dir_btn_get(1920);
		holdData |= gpadKey;
		holdData &= this.reset_gpad_key;
		// While a zoom or trb_button_ret action is active, and for the frames zoom_up_down_flg_old
		// counts, held directions are removed. DEF_KEY_MOVE bits are also kept out of the release
		// mask.
		if (this.trb_button_ret != 0L || zoomFlg != 0 || this.zoom_up_down_flg_old != 0L)
		{
			holdData &= -65L;
			holdData &= -129L;
			holdData &= -9L;
			holdData &= -2L;
			this.reset_gpad_key |= gameSystem.DEF_KEY_MOVE;
		}
		if (this.zoom_up_down_flg_old > 0L)
		{
			this.zoom_up_down_flg_old -= 1L;
		}
		// After a zoom this suppression lasts two frames; after a trb_button_ret it lasts one
		// frame.
		if (zoomFlg != 0)
		{
			this.zoom_up_down_flg_old = 2L;
		}
		else if (this.trb_button_ret != 0L && this.zoom_up_down_flg_old == 0L)
		{
			this.zoom_up_down_flg_old = 1L;
		}
		if ((this.tag_typ_flg & 8192) != 0)
		{
			holdData &= -65L;
		}
		if ((this.tag_typ_flg & 16384) != 0)
		{
			holdData &= -129L;
		}
		if ((this.tag_typ_flg & 32768) != 0)
		{
			holdData &= -9L;
		}
		if ((this.tag_typ_flg & 65536) != 0)
		{
			holdData &= -2L;
		}
		// The released bits are cleared first and the current holds ORed in after, so a bit that
		// is still held survives the mask.
		gameSystem.gameLibWork.joy &= this.reset_gpad_key;
		gameSystem.gameLibWork.joyAdd &= this.reset_gpad_key;
		gameSystem.gameLibWork.joy |= holdData;
		gameSystem.gameLibWork.joyAdd |= holdData;
		this.icade_joy_mem |= holdData;
		// Cursor auto-repeat: the first move happens on the trigger frame, when the timer is 0. At
		// 8 the timer is set back to 4 and the saved delta is used again, so repeats come every 4
		// frames.
		if (this.sys_key_flg != 0 && (this.sys_move_key_timer == 0 || this.sys_move_key_timer >= 8))
		{
			if (this.sys_move_key_timer >= 8)
			{
				this.sys_move_key_timer = 4;
				this.sys_menu_csr_add_x = this.sys_menu_csr_add_x_old;
				this.sys_menu_csr_add_y = this.sys_menu_csr_add_y_old;
				this.btntrg_tag_typ_set();
			}
			else
			{
				this.sys_menu_csr_add_x_old = this.sys_menu_csr_add_x;
				this.sys_menu_csr_add_y_old = this.sys_menu_csr_add_y;
			}
			this.dim_key_csr_move(this.sys_menu_csr_add_x, this.sys_menu_csr_add_y);
			this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
		}
		if (this.sys_key_flg == 3)
		{
			this.sys_key_flg = 0;
		}
		if (this.sys_key_flg == 0 && this.sys_key_wait > 0)
		{
			this.sys_key_wait--;
		}
		this.sys_move_key_timer++;
		// All per-frame requests are reset here, so sys_key_req_num_tag and the cursor options
		// must be set again before the next call.
		this.dim_key_flg = 0;
		this.tag_typ_flg = 0;
		this.icade_cur_snd_ok = 1;
		this.icade_cur_loop_typ = 0;
		this.icase_joy_act_clr();
		// Any input this frame sets the count to 99999. Other positive values count down by one
		// per frame.
		if (this.icade_joy_mem != 0L)
		{
			this.icade_btn_on_cnt = 99999;
		}
		else if (this.icade_btn_on_cnt > 0 && this.icade_btn_on_cnt != 99999)
		{
			this.icade_btn_on_cnt--;
		}
		// During zoom every output mask loses its four direction bits.
		if (this.zoom_down_flg != 0 || this.zoom_up_flg != 0)
		{
			this.global_trg &= -202L;
			this.global_joy &= -202L;
			this.global_trg &= -202L;
			gameSystem.gameLibWork.joy &= -202L;
			gameSystem.gameLibWork.joyAdd &= -202L;
			gameSystem.gameLibWork.joyTrg &= -202L;
			gameSystem.gameLibWork.joyAddTrg &= -202L;
			this.icade_joy_mem &= -202L;
		}
		gameSystem.gameLibWork.joyCntPad = 0L;
		gameSystem.gameLibWork.joyPad = 0L;
		if (gameSystem.gameLibWork.joyCntPadCnt > 0L)
		{
			gameSystem.gameLibWork.joyCntPadCnt -= 1L;
		}
		// Select repeat: a press pulses joyCntPad and loads 10. When the count drops below 5, 5 is
		// added and it pulses again. From 10 it reaches 4 after 6 frames, so the first repeat
		// comes 6 frames after the press and later ones every 5 frames, while joyPad stays set
		// every held frame.
		if (selectPad)
		{
			if (gameSystem.gameLibWork.joyCntPadCnt == 0L)
			{
				gameSystem.gameLibWork.joyCntPad = gameSystem._KEY_DIR_SELECT;
				gameSystem.gameLibWork.joyCntPadCnt = 10L;
			}
			else if (gameSystem.gameLibWork.joyCntPadCnt < 5L)
			{
				gameSystem.gameLibWork.joyCntPadCnt += 5L;
				gameSystem.gameLibWork.joyCntPad = gameSystem._KEY_DIR_SELECT;
			}
			gameSystem.gameLibWork.joyPad = gameSystem._KEY_DIR_SELECT;
		}
		this.st_select_key = 0L;
	}

	/// <summary>
	/// Turns the pending cursor delta into a direction (Up 0, Right 1, Down 2, Left 3, with x
	/// checked before y). For each tag bit requested for that direction, it injects that tag's
	/// button data as a trigger.
	/// </summary>
	private void btntrg_tag_typ_set()
	{
		long btnData = 0L;
		GameLib gameLib = gameSystem.gameLibWork;
		int dir = -1;
		if (this.sys_menu_csr_add_x < 0)
		{
			dir = 3;
		}
		else if (this.sys_menu_csr_add_x > 0)
		{
			dir = 1;
		}
		else if (this.sys_menu_csr_add_y < 0)
		{
			dir = 0;
		}
		else if (this.sys_menu_csr_add_y > 0)
		{
			dir = 2;
		}
		// With tag 2048 requested, any cursor direction is recorded as a button trigger number
		// instead.
		if ((this.tag_typ_flg & 2048) != 0 && (dir == 3 || dir == 1 || dir == 0 || dir == 2))
		{
			this.icade_btn_num_trg = dir;
		}
		if ((this.tag_typ_flg & 128) != 0 && dir == 0)
		{
			btnData = this.dim_key_tag_dir_btn_get(128);
			gameSystem.gameLibWork.joyTrg |= btnData;
			gameSystem.gameLibWork.joyAddTrg |= btnData;
			gameSystem.gameLibWork.joyNowTrg |= btnData;
			this.icade_joy_mem |= btnData;
		}
		else if ((this.tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && dir == 2)
		{
			btnData = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
			gameSystem.gameLibWork.joyTrg |= btnData;
			gameSystem.gameLibWork.joyAddTrg |= btnData;
			gameSystem.gameLibWork.joyNowTrg |= btnData;
			this.icade_joy_mem |= btnData;
		}
		// A left mapping returns at once. Since dir holds only one value, the right check below
		// could not match anyway.
		if ((this.tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && dir == 3)
		{
			btnData = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
			gameSystem.gameLibWork.joyTrg |= btnData;
			gameSystem.gameLibWork.joyAddTrg |= btnData;
			gameSystem.gameLibWork.joyNowTrg |= btnData;
			this.icade_joy_mem |= btnData;
			return;
		}
		if ((this.tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && dir == 1)
		{
			btnData = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
			gameSystem.gameLibWork.joyTrg |= btnData;
			gameSystem.gameLibWork.joyAddTrg |= btnData;
			gameSystem.gameLibWork.joyNowTrg |= btnData;
			this.icade_joy_mem |= btnData;
		}
	}

	/// <summary>
	/// Moves the grid cursor by (addx, addy). It wraps at the edges and skips empty cells, which
	/// hold -1, and it reports a wrap as a page-over trigger when the matching tag bit is
	/// requested.
	/// </summary>
	private void dim_key_csr_move(int addx, int addy)
	{
		if (this.check_key_dim_y > 0 && (addx != 0 || addy != 0))
		{
			int overX;
			int overY;
			int oldX = this.check_dim_key_csr_x;
			int oldY = this.check_dim_key_csr_y;
			this.check_dim_key_csr_x += addx;
			this.check_dim_key_csr_y += addy;
			// A row past the last one wraps to row 0, and a row above the top wraps to the bottom.
			while (this.check_dim_key_csr_y < 0)
			{
				this.check_dim_key_csr_y += this.check_key_dim_y;
			}
			while (this.check_dim_key_csr_y >= this.check_key_dim_y)
			{
				this.check_dim_key_csr_y = 0;
			}
			// Rows are 10 columns wide, so a negative column wraps to the far end and is then
			// walked back to a filled cell.
			while (this.check_dim_key_csr_x < 0)
			{
				this.check_dim_key_csr_x += 10;
			}
			overX = (overY = 0);
			// Example: a row with keys at x 0..2 and the cursor moved left from 0. The cursor goes
			// to 9, then steps down past the empty cells to 2, and overX is -1. Moving right from
			// 2 hits an empty cell and jumps to 0 with overX 1. A vertical move onto a shorter row
			// with loop type 0 also slides left and sets overX to -1.
			while (this.check_dim_key_csr_x >= 0 && this.check_dim_key_csr_y >= 0 && (int)this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y] == -1)
			{
				if (addx > 0)
				{
					this.check_dim_key_csr_x = 0;
					overX = 1;
				}
				else if (addx < 0 || this.icade_cur_loop_typ == 0)
				{
					this.check_dim_key_csr_x--;
					overX = -1;
				}
				if (this.icade_cur_loop_typ == 1)
				{
					if (addy > 0)
					{
						this.check_dim_key_csr_y = 0;
						overY = 1;
					}
					else if (addy < 0)
					{
						this.check_dim_key_csr_y--;
						overY = -1;
					}
				}
			}
			if (this.check_dim_key_csr_x < 0)
			{
				this.check_dim_key_csr_x = 0;
			}
			if (this.check_dim_key_csr_y < 0)
			{
				this.check_dim_key_csr_y = 0;
			}
			int sndOk = this.icade_cur_snd_ok;
			// A wrap produces page bits only for tags that requested it. It then stores the
			// landing cell and turns off the cursor sound for this move.
			if (overX != 0 || overY != 0)
			{
				GameLib gameLib = gameSystem.gameLibWork;
				long pageData = 0L;
				if (overX > 0 && (this.tag_typ_flg & 8192) != 0)
				{
					pageData |= 64L;
				}
				else if (overX < 0 && (this.tag_typ_flg & 16384) != 0)
				{
					pageData |= 128L;
				}
				if (overY > 0 && (this.tag_typ_flg & 32768) != 0)
				{
					pageData |= 8L;
				}
				else if (overY < 0 && (this.tag_typ_flg & 65536) != 0)
				{
					pageData |= 1L;
				}
				if (pageData != 0L)
				{
					gameSystem.gameLibWork.joyTrg |= pageData;
					gameSystem.gameLibWork.joyAddTrg |= pageData;
					gameSystem.gameLibWork.joyNowTrg |= pageData;
					this.icade_joy_mem |= pageData;
					this.icade_page_over = 1;
					this.icade_page_over_x = this.check_dim_key_csr_x;
					this.icade_page_over_y = this.check_dim_key_csr_y;
					sndOk = 0;
				}
			}
			// The cursor-move handler is called only in dim key mode and only when the cell really
			// changed.
			if (oldX != this.check_dim_key_csr_x || oldY != this.check_dim_key_csr_y)
			{
				if (this.dim_key_flg != 0)
				{
					this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, sndOk);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds check_key_dim_tbl from the active keys. Keys are taken one by one in position
	/// order, and a new row starts when a key's y/4 exceeds the previous key's. Unused cells in
	/// each row are filled with -1. Afterwards a pending cursor request by key number is applied.
	/// </summary>
	private void check_dim_key_get()
	{
		int endFlg = 0;
		this.check_key_dim_min_idx = -1;
		this.check_key_dim_x = (this.check_key_dim_y = 0);
		this.check_key_dim_x_max = (this.check_key_dim_y_max = 0);
		while (endFlg == 0)
		{
			int nearIdx = this.chk_dim_near_idx(this.check_key_dim_min_idx);
			if (this.check_key_dim_min_idx == -1 && nearIdx != -1)
			{
				this.check_key_dim_sx = 0;
				this.check_key_dim_sy = 0;
				this.check_key_dim_min_idx = nearIdx;
			}
			else if (nearIdx == -1)
			{
				endFlg = 1;
			}
			else
			{
				int posX = (int)this.sys_button_key[nearIdx, 0] / 4;
				int posY = (int)this.sys_button_key[nearIdx, 1] / 4;
				// The row being closed is padded to 10 columns, and the widest row so far is kept
				// in check_key_dim_x_max.
				if (posY > this.check_key_dim_min_y)
				{
					for (int i = this.check_key_dim_x; i < 10; i++)
					{
						this.check_key_dim_tbl[i][this.check_key_dim_y] = -1;
					}
					this.check_key_dim_y++;
					this.check_key_dim_y_max = this.check_key_dim_y;
					if (this.check_key_dim_x_max < this.check_key_dim_x)
					{
						this.check_key_dim_x_max = this.check_key_dim_x;
					}
					this.check_key_dim_x = 0;
				}
				this.check_key_dim_min_idx = nearIdx;
			}
			if (endFlg == 0 && this.check_key_dim_min_idx != -1)
			{
				this.check_key_dim_tbl[this.check_key_dim_x][this.check_key_dim_y] = this.check_key_dim_min_idx;
				this.check_key_dim_min_x = (int)this.sys_button_key[this.check_key_dim_min_idx, 0] / 4;
				this.check_key_dim_min_y = (int)this.sys_button_key[this.check_key_dim_min_idx, 1] / 4;
				this.check_key_dim_x++;
			}
		}
		// The last row is closed after the loop, as long as it holds at least one key.
		if (this.check_key_dim_x > 0)
		{
			for (int j = this.check_key_dim_x; j < 10; j++)
			{
				this.check_key_dim_tbl[j][this.check_key_dim_y] = -1;
			}
			this.check_key_dim_y++;
			this.check_key_dim_y_max = this.check_key_dim_y;
			if (this.check_key_dim_x_max < this.check_key_dim_x)
			{
				this.check_key_dim_x_max = this.check_key_dim_x;
			}
		}
		// A negative wait holds the request until the grid has a key, and a positive wait counts
		// down frames. At 0 the cursor goes to the key with that number, or to (0,0) if none
		// matches, and the request is cleared.
		if (this.check_dim_key_csr_num != -1)
		{
			if (this.check_dim_key_csr_num_chg_wait < 0 && this.check_key_dim_x_max > 0 && this.check_key_dim_y_max > 0)
			{
				this.check_dim_key_csr_num_chg_wait = 0;
			}
			if (this.check_dim_key_csr_num_chg_wait == 0)
			{
				if (this.check_key_dim_x_max > 0 && this.check_key_dim_y_max > 0)
				{
					int foundX;
					int foundY;
					int found = foundX = (foundY = 0);
					for (int k = 0; k < this.check_key_dim_y_max; k++)
					{
						for (int l = 0; l < this.check_key_dim_x_max; l++)
						{
							this.check_key_dim_min_idx = (int)this.check_key_dim_tbl[l][k];
							if (this.check_key_dim_min_idx != -1)
							{
								int keyNum = (int)this.sys_button_key[this.check_key_dim_min_idx, KEY_DIR_SC_UP];
								if (keyNum == this.check_dim_key_csr_num)
								{
									foundX = l;
									foundY = k;
									found = 1;
									break;
								}
							}
						}
						if (found != 0)
						{
							break;
						}
					}
					this.check_dim_key_csr_x = foundX;
					this.check_dim_key_csr_y = foundY;
				}
				else
				{
					this.check_dim_key_csr_x = (this.check_dim_key_csr_y = 0);
				}
				this.check_dim_key_csr_num = -1;
				return;
			}
			if (this.check_dim_key_csr_num_chg_wait > 0)
			{
				this.check_dim_key_csr_num_chg_wait--;
			}
		}
	}

	/// <summary>
	/// Returns the active key slot with the smallest position strictly after idx's position, or the
	/// first position when idx is -1. It returns -1 when none is left, which ends the grid scan.
	/// </summary>
	private int chk_dim_near_idx(int idx)
	{
		int minPos = 9999999;
		int result = -1;
		int posX;
		int posY;
		posX = (posY = 0);
		if (idx != -1)
		{
			posX = (int)this.sys_button_key[idx, 0] / 4;
			posY = (int)this.sys_button_key[idx, 1] / 4;
			// Positions are row band times SYS_KEY_BUTTON_MOVE_END plus column band, in 4-unit
			// bands. This orders keys row by row as long as that stride exceeds every x/4.
			idx = posY * SYS_KEY_BUTTON_MOVE_END + posX;
		}
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (this.sys_button_key[i, KEY_DIR_SC_UP] != -1L)
			{
				int keyCode = (int)this.sys_button_key[i, 11];
				// Only keys whose column 11 code is 10 or in 14..44 take part in the grid.
				if ((keyCode >= 14 && keyCode <= 44) || keyCode == 10)
				{
					posX = (int)this.sys_button_key[i, 0] / 4;
					posY = (int)this.sys_button_key[i, 1] / 4;
					int pos = posY * SYS_KEY_BUTTON_MOVE_END + posX;
					// Two keys in the same 4×4 band get equal positions. The lower slot wins, and
					// the other is skipped on the next call because of the strict >.
					if (pos < minPos && pos > idx)
					{
						minPos = pos;
						result = i;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Columns 0..3 hold x, y, width and height. Each call first restores them from the saved copy
	/// in columns 4..7. Then, over KEY_DIR_1 passes, it grows each key by one unit on each side
	/// where it would not overlap another key.
	/// </summary>
	private void sys_key_resize()
	{
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (this.sys_button_key[i, KEY_DIR_SC_UP] != -1L)
			{
				this.sys_button_key[i, 0] = this.sys_button_key[i, 4];
				this.sys_button_key[i, 1] = this.sys_button_key[i, 5];
				this.sys_button_key[i, 2] = this.sys_button_key[i, 6];
				this.sys_button_key[i, 3] = this.sys_button_key[i, 7];
			}
		}
		for (int j = 0; j < KEY_DIR_1; j++)
		{
			for (int k = 0; k < KEY_ALL_WORK_IDX; k++)
			{
				if (this.sys_button_key[k, KEY_DIR_SC_UP] != -1L)
				{
					for (int l = 0; l < 4; l++)
					{
						int left = (int)this.sys_button_key[k, 0];
						int top = (int)this.sys_button_key[k, 1];
						int right = (int)(this.sys_button_key[k, 0] + this.sys_button_key[k, 2]);
						int bottom = (int)(this.sys_button_key[k, 1] + this.sys_button_key[k, 3]);
						bool hit = false;
						switch (l)
						{
						case 0:
							left--;
							break;
						case 1:
							top--;
							break;
						case 2:
							right++;
							break;
						case 3:
							bottom++;
							break;
						}
						for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
						{
							// The overlap test is strict, so shared edges are allowed. Keys whose
							// type column is 5 are ignored as obstacles.
							if (this.sys_button_key[i, KEY_DIR_SC_UP] != -1L && k != i && this.sys_button_key[i, KEY_DIR_SC_DN] != 5L)
							{
								int otherLeft = (int)this.sys_button_key[i, 0];
								int otherTop = (int)this.sys_button_key[i, 1];
								int otherRight = (int)(this.sys_button_key[i, 0] + this.sys_button_key[i, 2]);
								int otherBottom = (int)(this.sys_button_key[i, 1] + this.sys_button_key[i, 3]);
								if (left < otherRight && right > otherLeft && top < otherBottom && bottom > otherTop)
								{
									hit = true;
									break;
								}
							}
						}
						// Each side is tried from the stored rectangle, which already includes any
						// growth accepted earlier, so a key can grow up to KEY_DIR_1 units per
						// side.
						if (!hit)
						{
							this.sys_button_key[k, 0] = left;
							this.sys_button_key[k, 1] = top;
							this.sys_button_key[k, 2] = right - left;
							this.sys_button_key[k, 3] = bottom - top;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Hit-tests the point (x, y) against the resized keys. Action 1 is a press that also sets
	/// trigger bits, action 3 sets hold bits only, and any other value than 1, 2 or 3 returns at
	/// once.
	/// </summary>
	private void sys_key_chk(int x, int y, int action)
	{
		int hitCount = 0;
		GameLib gameLib = gameSystem.gameLibWork;
		if (action != 1 && action != 3 && action != 2)
		{
			return;
		}
		this.sys_key_resize();
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			int keyNum = (int)this.sys_button_key[i, KEY_DIR_SC_UP];
			// The rectangles are half-open: a point on the right or bottom edge belongs to the
			// neighbour.
			if (keyNum != -1 && x >= this.sys_button_key[i, 0] && x < this.sys_button_key[i, 0] + this.sys_button_key[i, 2] && y >= this.sys_button_key[i, 1] && y < this.sys_button_key[i, 1] + this.sys_button_key[i, 3])
			{
				if (action == 1 || action == 3)
				{
					bool hit = false;
					int keyType = (int)this.sys_button_key[i, KEY_DIR_SC_DN];
					if (keyType == 1)
					{
						gameSystem.gameLibWork.selNum = (this.shared_data._selNum = keyNum);
						hit = true;
					}
					else
					{
						hit = true;
					}
					// Once one key has been counted, reaching a type 5 key ends the scan.
					if (hitCount > 0 && this.sys_button_key[i, KEY_DIR_SC_DN] == 5L)
					{
						return;
					}
					if (hit && this.icade_not_flip_flg == 0)
					{
						// The key's column 11 code is a bit position that can go past 31, so a
						// long shift is needed.
						long bit = 1L << (int)this.sys_button_key[i, 11];
						if (this.icade_btn_on_cnt > 0)
						{
							gameSystem.gameLibWork.joy |= bit;
							gameSystem.gameLibWork.joyAdd |= bit;
							if (action == 1)
							{
								gameSystem.gameLibWork.joyTrg |= bit;
								gameSystem.gameLibWork.joyAddTrg |= bit;
								gameSystem.gameLibWork.joyNowTrg |= bit;
								this.shared_data.menu_select_flg = 1;
							}
							hitCount++;
						}
						this.icade_joy_mem |= bit;
					}
				}
			}
		}
	}

	/// <summary>
	/// Column 14 is a frame lifetime. Each call takes one off, and a key that reaches 0 frees its
	/// slot, so keys must be registered again to stay.
	/// </summary>
	private void sys_key_time_chk()
	{
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			int keyNum = (int)this.sys_button_key[i, KEY_DIR_SC_UP];
			if (keyNum != -1)
			{
				this.sys_button_key[i, 14] -= 1L;
				if (this.sys_button_key[i, 14] <= 0L)
				{
					this.sys_button_key[i, KEY_DIR_SC_UP] = -1L;
				}
			}
		}
	}

	/// <summary>
	/// Tag 1 also turns on dim key mode. Any nonzero tag sets bit 1 &lt;&lt; tag, which is how tag
	/// bits 128 through 65536 in tag_typ_flg are requested.
	/// </summary>
	private void sys_key_req_num_tag(int num, int tag)
	{
		if (tag == 1)
		{
			this.dim_key_flg = 1;
		}
		if (tag != 0)
		{
			this.tag_typ_flg |= 1 << tag;
		}
		this.sys_key_req_num = num;
		this.sys_key_req_tag = tag;
	}

	/// <summary>
	/// Writes the seven default button numbers into sys_save[102..108]. The -1 only ends the loop
	/// and is not stored.
	/// </summary>
	private void icade_btn_data_init()
	{
		GameLib gameLib = gameSystem.gameLibWork;
		short[] defaults = new short[]
		{
			9,
			11,
			4,
			8,
			10,
			7,
			5,
			-1
		};
		for (int i = 0; (int)defaults[i] != -1; i++)
		{
			gameSystem.gameLibWork.sys_save[102 + i] = (sbyte)defaults[i];
		}
	}

	/// <summary>
	/// Returns true when any of the seven mapping slots 102..108 is 0, which means the defaults
	/// should be written.
	/// </summary>
	private bool icade_btn_data_init_chk()
	{
		bool result = false;
		if ((int)gameSystem.gameLibWork.sys_save[102] == 0)
		{
			result = true;
		}
		else
		{
			for (int i = 102; i <= 108; i++)
			{
				if ((int)gameSystem.gameLibWork.sys_save[i] == 0)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The grid must be rebuilt before input is processed so that cursor lookups and the restore
	/// request see the current keys.
	/// </summary>
	private void icade_key_ctrl()
	{
		this.check_dim_key_get();
		this.dim_key_move_ctrl();
	}

	/// <summary>
	/// Action requests are cleared every frame, so each one affects a single frame.
	/// </summary>
	private void icase_joy_act_clr()
	{
		for (int i = 0; i < KEY_DIR_SC_UP; i++)
		{
			this.icade_joy_act[i] = 0;
		}
	}

	/// <summary>
	/// Looks up the button mapped to a key code, then raises an action request on it when both
	/// lookups succeed.
	/// </summary>
	private void xplay_btn_act_req(int keyCode, int type)
	{
		int tblIdx = this.icade_key_code_tbl_idx_get(keyCode);
		if (tblIdx != -1)
		{
			int btnIdx = this.icade_key_code_idx_get(tblIdx);
			this.icase_joy_act_req_set(btnIdx, type);
		}
	}

	/// <summary>
	/// idx is a save slot in 102..108, and the button number stored in that slot is the one
	/// requested.
	/// </summary>
	private void icase_joy_act_req(int idx, int type)
	{
		if (idx >= 102 && idx <= 108)
		{
			int btnIdx = (int)gameSystem.gameLibWork.sys_save[idx];
			this.icase_joy_act_req_set(btnIdx, type);
		}
	}

	/// <summary>
	/// type + 1 is stored so that 0 still means no request. Buttons below 4, and buttons not marked
	/// as needing a request, ignore the call.
	/// </summary>
	private void icase_joy_act_req_set(int idx, int type)
	{
		if (idx >= 4 && idx < KEY_DIR_SC_UP && this.icade_joy_act_chk[idx] != 0)
		{
			this.icade_joy_act[idx] = (sbyte)(type + 1);
		}
	}

	/// <summary>
	/// Buttons that need a request return table entry act-1 only while one is pending, and 0
	/// otherwise. All other buttons always return entry 0.
	/// </summary>
	private long icase_joy_act_chk(int idx)
	{
		long result = 0L;
		int dataIdx = (int)this.icade_joy_data_idx[idx];
		if (this.icade_joy_act_chk[idx] != 0)
		{
			int act = (int)this.icade_joy_act[idx];
			if (act > 0)
			{
				result = this.icade_joy_tbl[dataIdx][act - 1];
			}
		}
		else
		{
			result = this.icade_joy_tbl[dataIdx][0];
		}
		return result;
	}

	/// <summary>
	/// Buttons 0..3 use data rows 0..3 directly. Every other button uses row 4 plus the index of
	/// the save slot holding its number. With the defaults, button 9 sits in slot 0 and uses row 4
	/// with no request needed, while button 8 sits in slot 3 and uses row 7 with requests needed.
	/// </summary>
	private void icade_joy_data_work_set()
	{
		GameLib gameLib = gameSystem.gameLibWork;
		sbyte[] actChk = new sbyte[]
		{
			0,
			0,
			0,
			1,
			1,
			1,
			1
		};
		this.icade_joy_data_idx[0] = 0;
		this.icade_joy_data_idx[1] = 1;
		this.icade_joy_data_idx[2] = 2;
		this.icade_joy_data_idx[3] = 3;
		this.icade_joy_act_chk[0] = 0;
		this.icade_joy_act_chk[1] = 0;
		this.icade_joy_act_chk[2] = 0;
		this.icade_joy_act_chk[3] = 0;
		for (int i = 4; i < KEY_DIR_SC_UP; i++)
		{
			int saveIdx = -1;
			for (int j = 102; j <= 108; j++)
			{
				if ((int)gameSystem.gameLibWork.sys_save[j] == i)
				{
					saveIdx = j;
					break;
				}
			}
			if (saveIdx != -1)
			{
				int slot = saveIdx - 102;
				this.icade_joy_data_idx[i] = (sbyte)(4 + slot);
				this.icade_joy_act_chk[i] = actChk[slot];
			}
		}
		this.icase_joy_act_clr();
	}

	/// <summary>
	/// ORs the data of the selected buttons chosen by btnNum. The escape and menu flags are cleared
	/// on entry, including on the early return, and set again when a button yields the sentinel
	/// codes.
	/// </summary>
	private long icade_joy_data_get(int btnNum)
	{
		long result = 0L;
		gameSystem.code_escape_on = (gameSystem.code_menu_on = false);
		if (btnNum < 0 || this.icade_not_flip_flg != 0)
		{
			return 0L;
		}
		int mask;
		// Any index of KEY_DIR_SC_UP or more selects every button through mask 4095 (bits 0..11).
		// Otherwise only the one button bit is set.
		if (btnNum >= KEY_DIR_SC_UP)
		{
			mask = 4095;
		}
		else
		{
			mask = 1 << btnNum;
		}
		for (int i = 0; i < KEY_DIR_SC_UP; i++)
		{
			if ((mask & 1 << i) != 0 && this.icade_button_selected[i])
			{
				long data = this.icase_joy_act_chk(i);
				// The values -2 and -3 are not ORed in. They only raise the escape or menu flag
				// for dim_key_move_ctrl.
				if (data == -2L)
				{
					gameSystem.code_escape_on = true;
				}
				else if (data == -3L)
				{
					gameSystem.code_menu_on = true;
				}
				else if (data != 0L)
				{
					result |= data;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first active slot whose column typ equals dat, or -1 when none does.
	/// </summary>
	private int sys_button_key_idx_get(int typ, int dat)
	{
		int result = -1;
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
		{
			if (this.sys_button_key[i, KEY_DIR_SC_UP] != -1L && this.sys_button_key[i, typ] == (long)dat)
			{
				result = i;
				break;
			}
		}
		return result;
	}
}
