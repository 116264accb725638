public partial class gameSystem
{
	/// <summary>
	/// Runs one frame. Several early stages each take the whole frame and return before the phase
	/// switch: first start-screen draw, a blanking countdown, an open dialog, and a loading step.
	/// Otherwise the frame counters advance and the switch on app.gamPha runs the current phase;
	/// soft-key labels and per-frame checks follow. Many phases come in pairs: the first value does
	/// one-time setup and rewrites gamPha to the second, so the setup runs on exactly one frame.
	/// </summary>
	private void paint_sub(GameLib app)
	{
		// msg_show_flg counts down one per frame. Only once it is 0 is msg_skip_wait refilled to
		// 5, and that happens again on every later frame.
		if (this.msg_show_flg > 0)
		{
			this.msg_show_flg--;
		}
		else
		{
			this.msg_skip_wait = 5;
		}
		// The first frame with init_flg 0 draws the start screen and returns; init_flg 1 keeps
		// this from repeating. If a dialog is open, this waits until it is closed.
		if (app.init_flg == 0 && app.dialogFlg == 0)
		{
			if (this.check_first == 0)
			{
				this.check_first = 1;
			}
			this.init_start_draw(1);
			app.init_flg = 1;
			return;
		}
		// While back_draw_cnt is positive, the frame only fills the 960 by 640 screen with color
		// 0, counts down and returns. Input, phases and the counters stand still, so a count of 3
		// blanks three frames.
		if (this.back_draw_cnt > 0)
		{
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			this.back_draw_cnt--;
			return;
		}
		this.setFont(0, KEY_DIR_10);
		// key_proc runs before every stage below, so joy and joyTrg already hold this frame's
		// input for the dialog test and the phase code.
		this.key_proc(app);
		// chr_soubi_keep here and ijyou_soubi_chk at the end of the frame both depend on
		// keep_data_chk_start. The title phases set it back to 0.
		if (app.keep_data_chk_start != 0)
		{
			this.chr_soubi_keep(app);
		}
		this.zoom_normal_flg = 0;
		// An open dialog takes the whole frame and the phase switch does not run until dialogFlg
		// is 0. The dialog is redrawn each frame and closed on a press matching the mask tested
		// below.
		if (app.dialogFlg != 0)
		{
			this.dialog(app, "rewrite");
			if ((app.joyTrg & 33792L) != 0L)
			{
				// Closing a dialog while in phase KEY_DIR_SC_DN or phase 10 also sets not_flip_cnt
				// to 2.
				if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == 10)
				{
					app.not_flip_cnt = 2;
				}
				app.diaSubStr = string.Empty;
				for (int i = 0; i < 2; i++)
				{
					app.dia_sub_str[i] = string.Empty;
				}
				app.dia_sub_str_col_num = 0;
				app.dia_str_col_num = 0;
				// After closing: the map is redrawn, joy_wait ignores input for 5 frames, and
				// sysTim is set back to diaTim so counters derived from it resume from that value.
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5L;
				app.sysTim = app.diaTim;
				if ((app.mnuFlg & 524288) != 0)
				{
					// sftKeyNum goes to 0 while sftKeyChg takes the old number. The end-of-frame
					// label update then sees a difference and reapplies the previous label, unless
					// that label number was 0. With this mnuFlg bit set, both labels become
					// KEY_DIR_7 and a target selection over player_max entries reopens.
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = KEY_DIR_7;
					app.sftKeyNum2 = KEY_DIR_7;
					this.sel_ctrl_init(app, 2, app.selUse, app.player_max);
					this.drag_ctrl_wait_set(0, 5);
				}
				else
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					// The second soft key gets the same treatment: its old number goes into
					// sftKeyChg2 and sftKeyNum2 is zeroed, forcing a redraw.
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					this.drag_ctrl_wait_set(0, 5);
					this.snd_req_sub(app, KEY_DIR_10, 1);
					// After a dialog raised during item or skill use, the use state is kept only
					// if the chosen item or skill can still be used. usable decides between
					// keeping it (often reopening the target selection) and clearing it below.
					if (app.item_use_mode != 0)
					{
						int usable = 0;
						if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
						{
							// An item whose first table field is KEY_DIR_6 is counted with
							// get_have_item_num's last argument 1, any other item with 0. A
							// nonzero count keeps it usable.
							if ((this.item_dat_tbl[(int)app.use_item_num][0] != KEY_DIR_6 && this.get_have_item_num(app, (int)app.use_item_num, 0) != 0) || (this.item_dat_tbl[(int)app.use_item_num][0] == KEY_DIR_6 && this.get_have_item_num(app, (int)app.use_item_num, 1) != 0))
							{
								usable = 1;
								// Mode 2 reopens the selection with 2 entries. Item types (field
								// 2) from KEY_DIR_17 up to but not including KEY_DIR_24, or equal
								// to 70, 71, 74, 75 or KEY_DIR_23, get player_max entries. Any
								// other type gets leader_num_get entries. The type is read through
								// have_item_list[itemIdx], not use_item_num.
								if (app.item_use_mode == 2)
								{
									this.sel_ctrl_init(app, 1, app.selUse, 2);
								}
								else if ((this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= KEY_DIR_17 && this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] < KEY_DIR_24) || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 74 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 75 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == KEY_DIR_23 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 71 || this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 70)
								{
									this.sel_ctrl_init(app, 1, app.selUse, (int)app.player_max);
								}
								else
								{
									this.sel_ctrl_init(app, 1, app.selUse, (int)this.leader_num_get(app));
								}
							}
						}
						else if (app.item_use_mode == 5 || app.item_use_mode == 6)
						{
							// For modes 5 and 6, the state is kept without a new selection in two
							// cases: parameter 6 of the character in scr_hensu[269 + show_chr] is
							// 0 or less, or that character's word at 1040 plus its number has
							// SYS_KEY_BUTTON_MOVE_END set.
							if (this.chr_para_get(app, (int)app.scr_hensu[269 + (int)app.show_chr], 6) <= 0 || (app.scr_hensu[1040 + (int)app.scr_hensu[269 + (int)app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) != 0)
							{
								usable = 1;
							}
							else if (app.scr_hensu[410 + (int)app.use_item_chr] >= this.ace_shouhi_sp_get(app, this.btl_tairetu_idx_get(app, (int)app.use_item_chr), (int)this.skill_data_tbl[(int)app.use_item_num][0], (int)app.use_item_num))
							{
								usable = 1;
								if (app.item_use_mode == 6)
								{
									this.sel_ctrl_init(app, 1, app.selUse, 2);
								}
								else
								{
									this.sel_ctrl_init(app, 1, app.selUse, (int)this.leader_num_get(app));
								}
							}
						}
						// Clearing drops the item-use fields to -1 or 0 and clears the mnuFlg bits
						// the mask removes. selSys returns to 0 when have_item_list_max is 0 or
						// less, so the cursor does not point into an empty list.
						if (usable == 0)
						{
							app.mnuFlg &= -8321;
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							app.use_item_wait_cnt = 0;
							if (app.have_item_list_max <= 0)
							{
								app.selSys = 0;
							}
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
				}
			}
			return;
		}
		// A nonzero get_res_mode runs one loading step per frame instead of the phase switch.
		// Phase 0 starts mode 1 and phase 11 starts mode 2. Table row get_res_mode - 1 lists the
		// steps, and entry 4 marks the end. sysTim is not advanced here; curTim counts the loading
		// frames instead.
		if (app.get_res_mode != 0)
		{
			this.shared_data.sys_window_flg = KEY_DIR_18;
			int resStep = this.get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx];
			// Steps 1, 2, 3, 7 and 9 fall through. Entering at 1 runs every later block in the
			// same frame: get_res_mode_idx advances four times and draw_gage_len passes 0, 90, 180
			// and 270. Entering at 7 advances once, and at 9 not at all. Every path ends with the
			// gauge at 360.
			if (resStep == 1 || resStep == 2 || resStep == 3 || resStep == 7 || resStep == 9)
			{
				if (resStep == 1)
				{
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					app.get_res_mode_idx++;
				}
				if (resStep <= 2)
				{
					app.draw_gage_len = 90;
					app.get_res_mode_idx++;
				}
				if (resStep <= 3)
				{
					this.char_font_set(app, 1);
					this.char_font_set(app, 2);
					this.image_ptn_set_name_png(app, "set", KEY_DIR_19, this.sys08_ptn, 515, KEY_DIR_11, KEY_ALL_WORK_IDX);
					app.datIni = 1;
					app.draw_gage_len = 180;
					app.get_res_mode_idx++;
				}
				if (resStep <= 7)
				{
					app.draw_gage_len = 270;
					app.get_res_mode_idx++;
				}
				app.draw_gage_len = 360;
			}
			else if (resStep == 11 || resStep == 8)
			{
				if (resStep == 11)
				{
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					app.get_res_mode_idx++;
				}
				if (this.coroutine_pha == 1)
				{
					app.get_res_mode_idx--;
				}
			}
			// Any entry other than 4 moves the index on. An end entry keeps the index in place, so
			// the finish test below can be retried on later frames.
			if (this.get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] != 4)
			{
				app.get_res_mode_idx++;
			}
			// Mode 1 redraws the start screen. Mode 2 fills the screen with color 16777215 when
			// scr_flg[101] is 2 and with color 0 otherwise. The now-loading animation is drawn
			// only when scr_flg[101] is 0.
			if (app.get_res_mode == 1)
			{
				this.init_start_draw(1);
			}
			else
			{
				if (app.scr_flg[101] == 2)
				{
					this.__setColor(app, 16777215);
				}
				else
				{
					this.__setColor(app, 0);
				}
				this._fillRect(0, 0, 960, 640);
				if (app.scr_flg[101] == 0)
				{
					this.draw_now_loading(app, app.curTim, this.icade_col_par_get_sub(1, app.curTim, 0));
				}
			}
			// Loading ends only on a frame where sysTim and curTim agree modulo 8. Only curTim
			// moves here, so this happens within 8 frames: with sysTim 100 (remainder 4) and
			// curTim 105, it finishes when curTim is 108. sysTim then takes curTim, so the frame
			// counter carries on past the loading frames.
			if (this.get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8)
			{
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				this.shared_data.sys_window_flg &= -33;
				app.sysTim = app.curTim;
			}
			app.curTim++;
			return;
		}
		// sysTim counts frames. curTim cycles 0, 1, 2, changing every 2 frames, and curTim2 does
		// the same every 8 frames. At sysTim 10, curTim is 5 % 3 = 2 and curTim2 is 1 % 3 = 1.
		app.sysTim++;
		app.curTim = app.sysTim / 2 % 3;
		app.curTim2 = app.sysTim / 8 % 3;
		app.key_pad_chg_draw = 0;
		// While pad_chg_wait counts down, touch positions and the player's next move target are
		// cleared every frame.
		if (app.pad_chg_wait != 0)
		{
			this.touch_pos_clr();
			this.ply_next_pos_init(app);
			app.pad_chg_wait--;
		}
		// phase keeps the value the frame entered with. The paired cases below can then tell their
		// setup value apart even after rewriting gamPha.
		int phase = app.gamPha;
		switch (phase)
		{
		// Phase 0 boots storage in steps kept in gamMod. The steps are tested in order, so several
		// can run in one frame: 0 stamps time_f, KEY_DIR_6 opens the record store, 3 loads the
		// system save, 1 marks it written, 2 starts loading mode 1, 103 waits and 104 leaves for
		// phase 9.
		case 0:
			this._setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			this._setSoftLabel(app, 1, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			this.init_start_draw(1);
			this.__setColor(app, 16777215);
			if (app.gamMod == 0)
			{
				app.time_f = UnityEngine.Time.time;
				shared_data.sys_window_flg = 2;
				app.gamMod = KEY_DIR_6;
			}
			if (app.gamMod == KEY_DIR_6)
			{
				// If _initRecordStore reports an error, gamMod stays at KEY_DIR_6 and the frame
				// returns before its end-of-frame work. The call is retried every frame while
				// err_code is nonzero.
				_initRecordStore(app);
				if (shared_data.err_code != 0)
				{
					return;
				}
				app.gamMod = 3;
			}
			if (app.gamMod == 3)
			{
				// any_buff receives as many bytes as the system save holds. A zero first byte, or
				// gamIniFlg, counts as a first start: it clears 2000 flags, 6000 variables and 5
				// slots of 124 temporaries (620 entries), then rebuilds the kakin and ticket data.
				data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
				app.gage_disp_flg = 1;
				if (app.gamIniFlg || app.any_buff[0] == 0)
				{
					app.gamIniFlg = false;
					for (int flagIdx = 0; flagIdx < 2000; flagIdx++)
					{
						app.scr_flg[flagIdx] = 0;
					}
					for (int varIdx = 0; varIdx < 6000; varIdx++)
					{
						app.scr_hensu[varIdx] = 0;
					}
					for (int slot = 0; slot < 5; slot++)
					{
						for (int tmpIdx = 0; tmpIdx < 124; tmpIdx++)
						{
							app.tmp_hensu[slot * 124 + tmpIdx] = 0;
						}
					}
					kakin_dat_init(app);
					InitTicket(app);
					kakin_dat_read(app);
					// kakin_hensu[2] marks that the one-time kakin_dat_set call has run, so later
					// first starts skip it. kakin_point_set with 1000 still runs each time.
					if (app.kakin_hensu[2] == 0)
					{
						app.kakin_hensu[2] = 1;
						kakin_dat_set(app, 0, 1);
					}
					kakin_point_set(app, 1000);
					snd_vol_chg(app);
					app.gamMod = 1;
				}
				else
				{
					data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
					setPlatform_sys_save(app);
					snd_vol_chg(app);
					// Each key position is a 16-bit little-endian value. Bytes 200 and 201 give
					// the first, bytes 202 and 203 the second; for example, byte 200 = 0x2C and
					// byte 201 = 0x01 give 0x012C = 300.
					key_pos_chg((app.sys_save[201] & 255) << 8 | app.sys_save[200] & 255, (app.sys_save[203] & 255) << 8 | app.sys_save[202] & 255);
					// Four 32-bit seed words are stored at offsets 110, 114, 118 and 122. The mask
					// keeps them unsigned, so each lies in 0 to 4294967295.
					long seedX = bdat_get(app, app.sys_save, 110, 4) & 4294967295L;
					long seedY = bdat_get(app, app.sys_save, 114, 4) & 4294967295L;
					long seedZ = bdat_get(app, app.sys_save, 118, 4) & 4294967295L;
					long seedW = bdat_get(app, app.sys_save, 122, 4) & 4294967295L;
					// All four words zero means no seed is stored yet. The generator is seeded
					// from the current millisecond plus 1 (1 to 1000, never 0). Its state is
					// written back and the first 320 bytes saved, so later starts reuse it.
					if (seedX == 0L && seedY == 0L && seedZ == 0L && seedW == 0L)
					{
						set_seed(app, 1, System.DateTime.Now.Millisecond + 1);
						bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 4294967295L), 4);
						bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 4294967295L), 4);
						bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 4294967295L), 4);
						bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 4294967295L), 4);
						data_idx_save(app, app.sys_save, 0, 0, 320);
					}
					else
					{
						set_seed(app, 1, seedX, seedY, seedZ, seedW);
					}
					// A zero first byte routes through gamMod 1, which writes 1 there and saves
					// the 320 bytes once. Otherwise the step goes straight to 2.
					if (app.sys_save[0] == 0)
					{
						app.gamMod = 1;
					}
					else
					{
						app.gamMod = 2;
					}
				}
			}
			if (app.gamMod == 1)
			{
				if (app.sys_save[0] != 1)
				{
					app.sys_save[0] = 1;
					data_idx_save(app, app.sys_save, 0, 0, 320);
				}
				app.gamMod = 2;
			}
			// From the next frame the loading branch at the top of the method runs until its table
			// reaches entry 4. Phase 0 resumes at gamMod 103 only after that.
			if (app.gamMod == 2)
			{
				app.get_res_mode = 1;
				app.get_res_mode_idx = 0;
				app.draw_gage_len = 0;
				app.gamMod = 103;
			}
			// Step 103 holds until at least 2 seconds have passed since time_f was stamped at
			// gamMod 0. The boot screen therefore lasts 2 seconds even if loading finishes sooner.
			if (app.gamMod == 103 && UnityEngine.Time.time - app.time_f >= 2f)
			{
				app.gamMod = 104;
			}
			// fade_cnt -1 and fade_read_flg false are the starting state phase 9 expects.
			// icade_active follows sys_save[101].
			if (app.gamMod == 104)
			{
				app.gamPha = 9;
				app.gage_disp_flg = 0;
				app.fade_cnt = -1;
				app.fade_read_flg = false;
				shared_data.key_spr_not_draw = 1;
				if (icade_btn_data_init_chk())
				{
					icade_btn_data_init();
				}
				icade_joy_data_work_set();
				if (app.sys_save[101] != 0)
				{
					icade_active = true;
				}
				else
				{
					icade_active = false;
				}
				icade_key_csr_init();
			}
			break;
		// Phase 78 does the one-time setup and 79 draws the intro text every frame. After 3
		// seconds it waits for a press in the mask and then fades to phase 9 over 5 frames.
		case 78:
		case 79:
		{
			if (phase == 78)
			{
				this._setSoftLabel(app, 0, string.Empty);
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.time_f = UnityEngine.Time.time;
				app.gamPha = 79;
				app.genCnt = 0;
				app.gamIniFlg2 = false;
			}
			int winX = KEY_DIR_ANA_ALL;
			int winY = 160;
			this.clip_enable_flg = false;
			// The background is stretched to 1136 by 768 from -88, -64, whatever the image's own
			// size. Clipping is off while it is drawn so it can cover the area beyond 960 by 640.
			this.SprReqSubF(this.shared_data.sys_tex_font[11], -88f, -64f, -1, -1, -1, -1, 0, 0, 1136f / this.Iget_image_width(this.shared_data.sys_tex_font[11]), 768f / this.Iget_image_height(this.shared_data.sys_tex_font[11]), 0, -1, 0, 100, 100);
			this.clip_enable_flg = true;
			this.fillRectGradationRGB(winX + 6, winY + 5, 848, 155, 2228224, 0, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			this.fillRectGradationRGB(winX + 6, winY + 160, 848, 155, 0, 2228224, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			this.window_draw(app, winX, winY, 860, 320, 1, 11, 100);
			this.__setColor(app, 16776960);
			this.setShadowColor(app, 0);
			int lineCount;
			if (japan)
			{
				this.drawString_sub(app, this.shokai_msg_str[0], 480, 186, 9);
				lineCount = this.shokai_msg_str.Length;
			}
			else
			{
				this.drawString_sub(app, this.e_shokai_msg_str[0], 480, 186, 9);
				lineCount = this.e_shokai_msg_str.Length;
			}
			for (int line = 1; line < lineCount; line++)
			{
				this.__setColor(app, 16777215);
				if (line >= 10)
				{
					this.__setColor(app, 16776960);
				}
				if (japan)
				{
					this.drawString_sub(app, this.shokai_msg_str[line], 480, 154 + line * KEY_DIR_22, 9);
				}
				else
				{
					this.drawString_sub(app, this.e_shokai_msg_str[line], 480, 154 + line * KEY_DIR_22, 9);
				}
			}
			// With genCnt 0 the prompt is shown and a press sets genCnt to 5. The overlay alpha
			// before the shift is 255 * (5 - genCnt) / 5: 0 at 5, 51 at 4, 204 at 1. The frame
			// that reaches 0 switches to phase 9.
			if (UnityEngine.Time.time - app.time_f >= 3f)
			{
				if (app.genCnt == 0)
				{
					this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					this.draw_ptn(app, 225, 850, 400 + app.sysTim / 4 % 5);
					if ((app.joyTrg & 17408L) != 0L)
					{
						app.genCnt = 5;
					}
				}
				else
				{
					this.fillRectRGB(0, 0, 960, 640, 0 | (255 * (5 - app.genCnt) / 5 & 255) << KEY_DIR_10, 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.gamPha = 9;
					}
				}
			}
			break;
		}
		// Phase 9 requests the version text on its first frame; both branches on sys_save[143]
		// make the same clear call. Later frames poll the download. fadeDraw goes to 0 on the
		// frame that leaves for phase 2, so no overlay is drawn then.
		case 9:
		{
			int fadeDraw = 1;
			if (!app.fade_read_flg)
			{
				this.char_font_set(app, 128);
				app.fade_read_flg = true;
				app.logoTime = UnityEngine.Time.realtimeSinceStartup;
				this.file_down_init(app);
				this.file_down_set(app, "ver.txt");	// the version text's name on the server: the code names none
				if (app.sys_save[143] == 0)
				{
					this.version_data_clear();
				}
				else
				{
					this.version_data_clear();
				}
			}
			else
			{
				// State 1 is treated as still running. logoTime is reset and the break skips the
				// fade, so the fade cannot start while the download stays in state 1. Any other
				// nonzero state ends the request, but only state 2 passes a non-null download_text
				// to ver_text_chk.
				int downState = this.file_down_get_state(app);
				if (downState == 1)
				{
					app.logoTime = UnityEngine.Time.realtimeSinceStartup;
					this.init_start_draw(0);
					break;
				}
				if (downState != 0)
				{
					if (downState == 2)
					{
						if (app.download_text != null)
						{
							this.ver_text_chk(app.download_text);
						}
					}
					this.file_down_init(app);
				}
			}
			// One second after logoTime, fade_cnt grows by 1 per frame. From the -1 left by phase
			// 0, it reaches 5 after six frames and the phase becomes 2. The overlay is drawn only
			// while the count is positive; at 3 its alpha is 153.
			if (UnityEngine.Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.fade_cnt++;
			}
			if (app.fade_cnt >= 5 && UnityEngine.Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.gamPha = 2;
				fadeDraw = 0;
				app.gamIniFlg3 = false;
			}
			if (fadeDraw != 0)
			{
				if (!app.fade_read_flg)
				{
					this.init_start_draw(1);
				}
				else
				{
					this.init_start_draw(0);
				}
				if (app.fade_cnt > 0)
				{
					this.fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_10, 0, 1);
				}
			}
			break;
		}
		// Phase 4 draws image 1 stretched to 1136 by 640 under an overlay whose alpha follows
		// fade_cnt. logo_cnt counts the frames of each logo. When it is 0, the next phase comes
		// from logo_pha_chg[logo_idx], and a move to phase 5 first clears the screen with color 0.
		case 4:
			this.__setColor(app, 16777215);
			this._fillRect(0, 0, 960, 640);
			this.clip_enable_flg = false;
			this.SprReqSubF(this.shared_data.all_img[1], -88f, 0f, -1, -1, -1, -1, 0, 0, 1136f / this.Iget_image_width(1), 640f / this.Iget_image_height(1), 0, -1, 0, 100, 100);
			this.clip_enable_flg = true;
			this.fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_10, 0, 1);
			if (app.logo_cnt == 0)
			{
				app.gamPha = this.logo_pha_chg[app.logo_idx];
				app.logo_idx++;
				if (app.gamPha == 5)
				{
					this.__setColor(app, 0);
					this._fillRect(0, 0, 960, 640);
					app.gamPha = 5;
					app.genCnt = 0;
				}
			}
			else
			{
				// When logo_cnt equals logo_cnt_tim for the current index, battle materials load
				// and one model per character up to sys_save[KEY_DIR_29] is read. Paths come from
				// plain concatenation: index 3 gives "cha/cha03" and index 12 gives "cha/cha012".
				if (app.logo_cnt == this.logo_cnt_tim[app.logo_idx])
				{
					this.btl_chr_material_load();
					app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
					for (int chrIdx = 0; chrIdx < app.sys_save[KEY_DIR_29]; chrIdx++)
					{
						GSYS.fbx_data_read(chrIdx, "cha/cha0" + chrIdx, "fbx");
						// With shadow_use_flg false, each loaded model gets a shadow model at slot
						// 118 plus its index, parented under "shadow".
						if (!app.shadow_use_flg && GSYS.cobj_data_obj[chrIdx] != null)
						{
							GSYS.fbx_data_read(118 + chrIdx, "cha/S", "fbx");
							GSYS.obj_parent_set(chrIdx, 118 + chrIdx, "shadow");
						}
					}
				}
				this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				// A press while fully faded in sets logo_cnt to 5, cutting the logo short. Below 5
				// each frame raises fade_cnt, so the last 5 frames fade out (5 × 51 = 255). Before
				// that, fade_cnt falls back to 0, which fades the logo in.
				if (app.fade_cnt == 0 && (app.joyTrg & 17408L) != 0L)
				{
					app.logo_cnt = 5;
				}
				app.logo_cnt--;
				if (app.logo_cnt < 5)
				{
					app.fade_cnt++;
				}
				else if (app.fade_cnt != 0)
				{
					app.fade_cnt--;
				}
			}
			break;
		// Phase 122 sets genCnt to KEY_DIR_2. Phase 123 fills the screen with color 0 and counts
		// down once per frame; the frame that finds 0 moves on to phase 5.
		case 122:
		case 123:
			if (phase == 122)
			{
				app.genCnt = KEY_DIR_2;
				app.gamPha = 123;
			}
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			if (app.genCnt == 0)
			{
				app.gamPha = 5;
			}
			else
			{
				app.genCnt--;
			}
			break;
		// The title phases share one case and cascade. 2 does one-time resets, 2 and 3 become
		// phase 5, and 2, 3 and 5 reset game state and load title images. 2, 3, 5 and 6 build the
		// title menu and set phase 7. Every value, including 240 and 7, then runs the title each
		// frame.
		case 2:
		case 3:
		case 5:
		case 6:
		case 240:
		case 7:
		{
			if (phase == 2)
			{
				this.game_q_save_data = -1L;
				this._setSoftLabel(app, 0, string.Empty);
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.logo_idx = 0;
				app.fade_cnt = 0;
				this.ver_str = "Ver:1.0.0";
				this.init_start_end();
			}
			if (phase == 2 || phase == 3)
			{
				app.gamPha = 5;
				app.genCnt = 0;
			}
			if (phase == 2 || phase == 3 || phase == 5)
			{
				GSYS.set_fps(Glb.Def.FPS);
				// When map_op_del_flg is set, a pending btl_shouhi_agp_num is added to the kakin
				// data before being cleared so it is not lost, and the title image sets are
				// reloaded.
				if (app.map_op_del_flg)
				{
					if (app.btl_shouhi_agp_num != 0)
					{
						kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
						app.btl_shouhi_agp_num = 0;
					}
					image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 460, KEY_DIR_4, KEY_ALL_WORK_IDX);
					app_image_load();
					app.map_op_del_flg = false;
				}
				this.game_q_save_data = -1L;
				app.world_jump_flg = 0;
				this.kakin_dat_read(app);
				this.SetTicket(app);
				// The ticket gift of the version text read in phase 9 adds to the count SetTicket
				// has just loaded.
				this.CheckGatyaTicket(app);
				this.gobj2d_tbl[1].transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				this.gobj2d_tbl[3].transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				shared_data.sys_window_flg = 4;
				app.joy_wait = 6L;
				app.joyTrg = 0L;
				app.selOpt = 0;
				app.selOptSta = 0;
				this.snd_stop(app, 0);
				this.snd_stop(app, 1);
				this.delete_eve_field_map_tbl(app);
				this.ctl_img_free(app);
				this.btl_chr_img_init(app);
				this.map_chr_img_free(app);
				this.btl_voi_all_release();
				this.ResetVortex();
				ImageEffect.ResetImageEfeList();
				GSYS.game_btl_flg = false;
				app.fldNum = -1;
				app.plaNum = -1;
				app.startGameTime = app.suspendTime = 0L;
				app.battle_end_flg = false;
				app.cur_col = 0;
				app.clr_save_flg = 0;
				if (this.icade_btn_data_init_chk())
				{
					this.icade_btn_data_init();
				}
				this.icade_joy_data_work_set();
				app.keep_data_chk_start = 0;
				this.image_ptn_set_name_png(app, "set", 1, this.title_new_ptn, 554, 0, KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app, "set", 9, this.kumo03_ptn, 559, 7, KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
				app.title_bg_cnt = 0;
				app.title_bg_cnt2 = 0;
				app.title_bg_add = 32767;
				app.title_bg_add_hugo = 1;
				this.draw_title_init(app);
				app.logo_cnt = 0;
				app.fade_cnt = 5;
				for (int j = 1; j < 7; j++)
				{
					this.layer_zoom[j] = 1f;
				}
				app.bk_layer_zoom = 0f;
				app.game_load_flg = 0;
				app.kakin_shop_flg = 0;
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				this.menu_ret_cancel_flg = 0;
				this.chr_draw_scale_half_flg = 0;
				app.mayose_btl_num = 0;
				this.back_enable_flg = 1;
				this.cock_half_wait_init(app);
				// GC.Collect followed by WaitForPendingFinalizers runs after all the frees above,
				// so released memory is reclaimed before the title images are used.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				app.now_loading_type = 0;
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				app.soft_key_ret_hide = 0;
				app.zukan_jump_flg = 0;
				app.kakin_gatya_flg = 0;
				app.otomon_zukan_flg = false;
				app.otomon_haken_flg = false;
				app.otomon_otachidai_flg = false;
				app.otomon_otachidai_set_flg = false;
				this.menu_work_init();
				app.map_warp_fade_in_req = 0;
				app.mini_map_draw_wait = 0;
			}
			// hasSave becomes 1 if any of the 5 save slots has a nonzero first value. That enables
			// LOAD GAME (ttlDsp 1), starts the cursor at 1 and sets rollOffset 2. A quick save
			// puts selNum on 7 and rollOffset to 1.
			if (phase != 240 && phase != 7)
			{
				this.game_q_save_flg = 1L;
				this.game_q_save_data = -1L;
				int rollOffset = 0;
				int cursorStart = 0;
				app.ttlDsp = 0;
				app.worpWalk = 0;
				app.mini_map_wait = 0;
				app.mini_map_pos = 255;
				int hasSave = 0;
				this.save_item_make(app);
				for (int j = 0; j < 5; j++)
				{
					if (app.sav_tmp_dat[j][0] != 0)
					{
						hasSave = 1;
						break;
					}
				}
				if (hasSave != 0)
				{
					app.ttlDsp = 1;
					cursorStart = 1;
					rollOffset = 2;
				}
				this.sel_ctrl_init(app, 0, cursorStart, 4);
				if (this.quick_save_chk(app) != 0)
				{
					app.selNum = 7;
					rollOffset = 1;
				}
				if (app.sys_save[101] != 0)
				{
					this.icade_active = true;
				}
				else
				{
					this.icade_active = false;
				}
				this.icade_key_csr_init();
				app.endFlg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.taiken_save_flg = 0;
				app.efe_wait_pha = 0;
				app.efe_wait_worp_x = -1;
				app.debComIdx = 0;
				app.bk_bgm = 0;
				app.bk_gamPha = 6;
				app.gamPha = 7;
				app.keep_data_chk_start = 0;
				shared_data.sys_window_flg = KEY_DIR_2;
				shared_data.key_spr_not_draw = 1;
				app.menu_act_time = 0;
				this.gctrl_game_init(app);
				app.review_flg = 0;
				this.movie_loop_cnt = UnityEngine.Time.realtimeSinceStartup;
				app.mnuFlg = 0;
				app.OldmnuFlg = 0;
				app.efe_end_next_pha = 0;
				// have_item_list is refilled as the title roll list. With a quick save it holds 0
				// to 5 and its max ends at 5. Without one it holds 0, 1, 2, 3, 10 with max 4, and
				// a rollOffset of 2 drops to 1.
				if (this.quick_save_chk(app) != 0)
				{
					for (int j = 0; j < 6; j++)
					{
						app.have_item_list[j] = (short)j;
					}
					app.have_item_list_max = 6;
					app.have_item_list_max--;
				}
				else
				{
					app.have_item_list[0] = 0;
					app.have_item_list[1] = 1;
					app.have_item_list[2] = 2;
					app.have_item_list[3] = 3;
					app.have_item_list[4] = 10;
					app.have_item_list_max = 5;
					if (rollOffset != 0)
					{
						rollOffset = 1;
					}
					app.have_item_list_max--;
				}
				app.itemIdxSta = 0;
				app.itemIdx = 0;
				// dram_roll_init gets rollOffset - 2: -2 when no save and no quick save exist, -1
				// otherwise.
				this.dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, rollOffset - 2, 2);
				this.daily_bonus_flg = 0;
				// Tickets given by CheckGatyaTicket are shown first (phase 8, GatyaTicketPhase), which
				// comes back here through phase 6.
				if (app.ticket_num > 0)
				{
					app.gamPha = 8;
				}
			}
			// A nonzero CheckCrack result is reset, and a login message is logged and shown as a
			// dialog in the active language, with bk_gamPha set to 240. The dialog branch at the
			// top then takes the following frames.
			if (gameSystem.CSteamBridge.CheckCrack() != 0)
			{
				gameSystem.CSteamBridge.ResetCrack();
				if (japan)
				{
					UnityEngine.Debug.LogError("スチームにログインして下さい。");
					this.dialog(app, "スチームにログインして下さい。");
				}
				else
				{
					UnityEngine.Debug.LogError("Please login to Steam.");
					this.dialog(app, "Please login to Steam.");
				}
				app.bk_gamPha = 240;
			}
			// game_q_save_data -1 means not yet checked; it becomes 1 only when quick_save_chk is
			// nonzero. A value of 0 draws CONTINUE with draw_ptn_key2's flag 1 and makes selecting
			// it a no-op.
			if (this.game_q_save_data == -1L)
			{
				this.game_q_save_data = 0L;
				if (this.quick_save_chk(app) != 0)
				{
					this.game_q_save_data = 1L;
				}
			}
			shared_data.enable_vol = 1;
			app.btl_jump = app.title_jump = 0;
			app.kakin_jump_flg = 0;
			app.sync_time = 90;
			this.bgm_req(app, 0);
			app.selNum = this.icade_key_csr_get(app.selNum);
			this.__setColor(app, 786487);
			this.draw_title(app);
			this.__setColor(app, 16776960);
			this.setHutiColor(app, 0);
			// logo_cnt -1 means the menu is shown. Any other value shows the press prompt: keyWait
			// 1 blocks menu input, and a select press sets logo_cnt to -1 for the next frame.
			// Phases 2, 3 and 5 set logo_cnt to 0, so each return to the title starts at the
			// prompt.
			int keyWait = 0;
			if (app.logo_cnt == -1)
			{
				if (japan)
				{
					this.draw_ptn_key(app, "ＨＥＬＰ", KEY_DIR_25, 495, KEY_DIR_1, 3, app.selNum, KEY_DIR_16, KEY_DIR_10);
					this.draw_ptn_key(app, "ＯＰＴＩＯＮ", 359, 495, KEY_DIR_3, 2, app.selNum, KEY_DIR_16, KEY_DIR_10);
					this.draw_ptn_key(app, "ＥＮＤ", 679, 495, KEY_DIR_9, 5, app.selNum, KEY_DIR_16, KEY_DIR_10);
					this.draw_ptn_key2(app, "ＣＯＮＴＩＮＵＥ", KEY_DIR_25, 403, KEY_DIR_12, 7, app.selNum, (this.game_q_save_data != 0L) ? 0 : 1, KEY_DIR_16, KEY_DIR_10);
					this.draw_ptn_key(app, "ＮＥＷ　ＧＡＭＥ", 359, 403, 14, 0, app.selNum, KEY_DIR_16, KEY_DIR_10);
					this.draw_ptn_key2(app, "ＬＯＡＤ　ＧＡＭＥ", 679, 403, KEY_DIR_2, 1, app.selNum, (app.ttlDsp != 0) ? 0 : 1, KEY_DIR_16, KEY_DIR_10);
				}
				else
				{
					this.draw_ptn_key(app, "Help", KEY_DIR_25, 495, KEY_DIR_1, 3, app.selNum, KEY_DIR_18, KEY_DIR_12);
					this.draw_ptn_key(app, "Option", 359, 495, KEY_DIR_3, 2, app.selNum, KEY_DIR_18, KEY_DIR_12);
					this.draw_ptn_key(app, "End", 679, 495, KEY_DIR_9, 5, app.selNum, KEY_DIR_18, KEY_DIR_12);
					this.draw_ptn_key2(app, "Continue", KEY_DIR_25, 403, KEY_DIR_12, 7, app.selNum, (this.game_q_save_data != 0L) ? 0 : 1, KEY_DIR_18, KEY_DIR_12);
					this.draw_ptn_key(app, "New Game", 359, 403, 14, 0, app.selNum, KEY_DIR_18, KEY_DIR_12);
					this.draw_ptn_key2(app, "Load Game", 679, 403, KEY_DIR_2, 1, app.selNum, (app.ttlDsp != 0) ? 0 : 1, KEY_DIR_18, KEY_DIR_12);
				}
				// Holding _KEY_DIR_9, or pressing select while on END (selNum 5), sets
				// game_end_flg. Input is cleared and the phase becomes 6.
				if ((app.joy & _KEY_DIR_9) != 0L || (app.selNum == 5 && (app.joyTrg & _KEY_DIR_SELECT) != 0L))
				{
					app.joyTrg = 0L;
					app.joy = 0L;
					gameLibWork.game_end_flg = 1;
					app.joy_wait = 3L;
					app.selNum = 5;
					app.gamPha = 6;
				}
			}
			else
			{
				keyWait = 1;
				this.sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					app.logo_cnt = -1;
				}
			}
			// Menu input is taken only when no title menu animation runs and no daily bonus is
			// showing. It also needs endFlg set, or a press in the mask once the fade has finished
			// and the menu is shown.
			if (app.menu_act_time == 0 && (app.endFlg != 0 || ((app.joyTrg & 68141056L) != 0L && app.fade_cnt == 0 && keyWait == 0)) && this.daily_bonus_flg == 0)
			{
				// select 0 confirms, 1 means the cursor moved (with a sound), and 2 ignores the
				// press. A direct key for an item that isn't selected only moves the cursor; the
				// same key again confirms. LOAD without a save and CONTINUE without a quick save
				// always give 2. A press matching none of these keys confirms the current selNum.
				int select = 0;
				if ((app.joyTrg & _KEY_DIR_0) != 0L)
				{
					if (app.selNum != 0)
					{
						app.selNum = 0;
						this.shared_data._selNum = 0;
						select = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_1) != 0L)
				{
					if (app.selNum != 3)
					{
						app.selNum = 3;
						this.shared_data._selNum = 3;
						select = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_2) != 0L)
				{
					if (app.selNum != 1)
					{
						app.selNum = 1;
						this.shared_data._selNum = 1;
						select = 1;
					}
					if (app.ttlDsp == 0)
					{
						select = 2;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_3) != 0L)
				{
					if (app.selNum != 2)
					{
						app.selNum = 2;
						this.shared_data._selNum = 2;
						select = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_5) != 0L)
				{
					if (app.selNum != 10)
					{
						app.selNum = 10;
						this.shared_data._selNum = 10;
						select = 1;
					}
				}
				else if ((app.joyTrg & 67108864L) != 0L)
				{
					if (app.selNum != 7)
					{
						app.selNum = 7;
						this.shared_data._selNum = 7;
						select = 1;
					}
					if (this.game_q_save_data == 0L)
					{
						select = 2;
					}
				}
				// In touch mode a cursor move turns into a confirm, so a single touch selects the
				// item.
				if (this.touch_mode != 0 && select == 1)
				{
					select = 0;
				}
				if (select == 0)
				{
					this._setSoftLabel(app, 1, string.Empty);
					app.sftKeyChg2 = -1;
					app.sftKeyNum2 = 0;
					this._setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.joy_wait = 2L;
					app.continue_flg = 0;
					app.con_mst_flg = 0;
					app.worpFlg = (app.efe_draw_flg = 0);
					this.snd_req_sub(app, KEY_DIR_10, 1);
					// changeNextPhasePhaTit chooses the next phase from selNum once both soft
					// labels and input state are cleared.
					this.changeNextPhasePhaTit(app, app.selNum, true);
				}
				else if (select == 1)
				{
					this.snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else if (app.fade_cnt != 0)
			{
				if (app.fade_cnt > 0)
				{
					this.str_canvas_flush();
					this.fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_10, 0, 1);
					app.fade_cnt--;
				}
				else
				{
					this.str_canvas_flush();
					this.fillRectRGB(0, 0, 960, 640, 0 | (255 * (5 + app.fade_cnt) / 5 & 255) << KEY_DIR_10, 0, 1);
					app.fade_cnt++;
					if (app.fade_cnt == 0)
					{
						app.fade_cnt = 9999;
					}
				}
			}
			if (app.menu_act_time != 0)
			{
				this.title_menu_back(app);
				this.title_menu_back_end(app);
			}
			break;
		}
		case 8:
			this.GatyaTicketPhase(app);
			break;
		// Phase 57 offers four difficulties and uses the same select scheme as the title. A direct
		// key first moves the cursor and a second press confirms; in touch mode the first touch
		// confirms.
		case 57:
			this.bgm_req(app, 0);
			app.selNum = this.icade_key_csr_get(app.selNum);
			this.__setColor(app, 786487);
			this.draw_title(app);
			if (japan)
			{
				this.draw_ptn_key_sub(app, "ＥＡＳＹ", KEY_DIR_16, 385, 202, 72, 14, 0, app.selNum, 0, KEY_DIR_16, KEY_DIR_10);
				this.draw_ptn_key_sub(app, "ＮＯＲＭＡＬ", 255, 385, 202, 72, KEY_DIR_1, 1, app.selNum, 0, KEY_DIR_16, KEY_DIR_10);
				this.draw_ptn_key_sub(app, "ＨＡＲＤ", 480, 385, 202, 72, KEY_DIR_2, 2, app.selNum, 0, KEY_DIR_16, KEY_DIR_10);
				this.draw_ptn_key_sub(app, "ＫＩＬＬ", 705, 385, 202, 72, KEY_DIR_3, 3, app.selNum, 0, KEY_DIR_16, KEY_DIR_10);
			}
			else
			{
				this.draw_ptn_key_sub(app, "Easy", KEY_DIR_16, 385, 202, 72, 14, 0, app.selNum, 0, KEY_DIR_18, KEY_DIR_12);
				this.draw_ptn_key_sub(app, "Normal", 255, 385, 202, 72, KEY_DIR_1, 1, app.selNum, 0, KEY_DIR_18, KEY_DIR_12);
				this.draw_ptn_key_sub(app, "Hard", 480, 385, 202, 72, KEY_DIR_2, 2, app.selNum, 0, KEY_DIR_18, KEY_DIR_12);
				this.draw_ptn_key_sub(app, "Expert", 705, 385, 202, 72, KEY_DIR_3, 3, app.selNum, 0, KEY_DIR_18, KEY_DIR_12);
			}
			this.fillRectRGB(-screen_ofx, 480 + screen_ofy, screen_width, 160, -872415232, -1, 1);
			if (japan)
			{
				this.__setColor(app, 16774950);
				this.drawStringCenter("難易度を選択してください。", 480, 490 + screen_ofy);
				this.__setColor(app, 16777215);
				this.drawStringCenter("ＥＡＳＹ: 初心者向けで、敵が弱めです。", 480, 520 + screen_ofy);
				this.drawStringCenter("ＮＯＲＭＡＬ: 敵の強さがバランス良く設定されています。", 480, 550 + screen_ofy);
				this.__setColor(app, 16746649);
				this.drawStringCenter("ＨＡＲＤ: 敵が強く、獲得経験値などが少し高めです。", 480, 580 + screen_ofy);
				this.__setColor(app, 16724804);
				this.drawStringCenter("ＫＩＬＬ: 命の保障はありませんが、獲得経験値などは高いです。", 480, 610 + screen_ofy);
			}
			else
			{
				this.__setColor(app, 16774950);
				this.drawStringCenter("Select a difficulty.", 480, 490 + screen_ofy);
				this.__setColor(app, 16777215);
				this.drawStringCenter("Easy: This mode is for players new to the RPG genre.", 480, 520 + screen_ofy);
				this.drawStringCenter("Normal: This mode provides a good balance and challenge.", 480, 550 + screen_ofy);
				this.__setColor(app, 16746649);
				this.drawStringCenter("Hard: This mode increases enemy strength, but also the rewards.", 480, 580 + screen_ofy);
				this.__setColor(app, 16724804);
				this.drawStringCenter("Expert: This mode is not for the faint of heart and the rewards are great.", 480, 610 + screen_ofy);
			}
			if ((app.joyTrg & 245760L) != 0L)
			{
				int choice = 0;
				if ((app.joyTrg & _KEY_DIR_0) != 0L)
				{
					if (app.selNum != 0)
					{
						app.selNum = 0;
						this.shared_data._selNum = 0;
						choice = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_1) != 0L)
				{
					if (app.selNum != 1)
					{
						app.selNum = 1;
						this.shared_data._selNum = 1;
						choice = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_2) != 0L)
				{
					if (app.selNum != 2)
					{
						app.selNum = 2;
						this.shared_data._selNum = 2;
						choice = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_3) != 0L && app.selNum != 3)
				{
					app.selNum = 3;
					this.shared_data._selNum = 3;
					choice = 1;
				}
				if (this.touch_mode != 0 && choice == 1)
				{
					choice = 0;
				}
				if (choice == 0)
				{
					this.snd_req_sub(app, KEY_DIR_10, 1);
					this.snd_stop(app, 0);
					this.image_delete(app, 1);
					app.sync_time = KEY_DIR_ALL;
					this.image_delete(app, 2);
					this.image_delete(app, 9);
					this.image_delete(app, 3);
					this.image_delete(app, 10);
					this.__setColor(app, 0);
					this._fillRect(0, 0, 960, 640);
					// game_data_init runs before scr_hensu[260] and scr_hensu[1058] are read, so
					// the map name and the player pattern come from the freshly initialised data.
					// The chosen index 0 to 3 is kept in scr_flg[140] and copied into
					// sys_save[KEY_DIR_11].
					this.game_data_init(app);
					app.scr_flg[140] = (sbyte)app.selNum;
					app.sys_save[KEY_DIR_11] = app.scr_flg[140];
					app.map_name_idx = app.scr_hensu[260];
					app.map_name_cancel = 0;
					app.battle_flg = false;
					app.jskl_set_flg = false;
					app.sftKeyChg = 0;
					app.gamPha = 11;
					app.genCnt = 0;
					app.genFlg = 0;
					app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1058]);
					app.startGameTime = this.currentTimeMillis();
					app.suspendTime = 0L;
					this.msg_rireki_init(app);
				}
				else if (choice == 1)
				{
					this.snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				this.snd_req_sub(app, KEY_DIR_10, 1);
				app.gamPha = 6;
				app.sftKeyChg = 0;
			}
			this.cock_waku_draw(app, 0);
			break;
		case 42:
		case 43:
		{
			if (phase == 42)
			{
				app.gamPha = KEY_DIR_29;
				app.proPha = 1;
			}
			// Phase 42 sets phase KEY_DIR_29 and proPha 1. draw_pos_bai_flg is zero for this
			// phase's drawing and restored before the break.
			int savedBai = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			__setColor(app, 788026);
			_fillRect(0, 0, 960, 640);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			// genCnt advances 8 per frame while select is held and 1 otherwise, so the scroll runs
			// eight times faster.
			if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
			{
				app.genCnt += 8;
			}
			else
			{
				app.genCnt++;
			}
			int proPhase = app.proPha;
			switch (proPhase)
			{
			case 0:
			case 5:
				// proPha 0 starts the music and the opening effect. Step 5 draws the effect until
				// bit 128 of efe_draw_flg reports it finished, then starts the scroll with genCnt
				// 0 and pro_str_idx -9.
				if (proPhase == 0)
				{
					bgm_req(app, 7);
					app.proPha = 5;
					app.pro_fill_ht = KEY_DIR_26;
					efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				}
				SprReqSubF(shared_data.all_img[1], -88f, -64f, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 128) != 0)
				{
					app.genCnt = 0;
					app.pro_str_idx = -9;
					app.proPha = 6;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 6:
				SprReqSubF(shared_data.all_img[1], -88f, -64f, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				setClipPush();
				setClip(0, 115, 960, 429);
				// pro_str_idx steps when genCnt reaches (pro_str_idx + 10) * KEY_DIR_12. From -9
				// the first step is at KEY_DIR_12 and index 0 is reached at 10 * KEY_DIR_12, so at
				// normal speed one line enters per KEY_DIR_12 frames.
				if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
				{
					app.pro_str_idx++;
				}
				// Nine rows are shown. Indexes below 0 or past the end are skipped, which leaves
				// blank rows at the start and the end. Each row's y, (USER_KEY_BUTTON_MAX + line *
				// KEY_DIR_12 - genCnt % KEY_DIR_12) * 2, slides it up one row spacing per step.
				// Field 0 of each entry is parsed as a col_tbl index, and int.Parse throws on
				// non-numeric text.
				for (int line = 0; line < 9; line++)
				{
					if (line + app.pro_str_idx < 0 || line + app.pro_str_idx >= prologue2_str.Length)
					{
						continue;
					}
					int colorIdx = int.Parse(prologue2_str[line + app.pro_str_idx][0]);
					__setColor(app, col_tbl[colorIdx]);
					drawString_sub(app, prologue2_str[line + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + line * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
				}
				setClipPop();
				// The scroll ends once genCnt passes (Length + 8) * KEY_DIR_12 + KEY_DIR_16; with
				// 30 lines that is 38 * KEY_DIR_12 + KEY_DIR_16. The closing effect then starts.
				if (app.genCnt > (prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
				{
					app.proPha = 7;
					efe_set(app, 14, 10, 0, 0, 0);
				}
				break;
			case 7:
				SprReqSubF(shared_data.all_img[1], -88f, -64f, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 128) != 0)
				{
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					image_delete(app, 1);
					// With scr_hensu[99] at 0, credits follow from page 0. Otherwise clear data is
					// written right away, as at the end of phase 44, and sys_save[KEY_DIR_5] = 1
					// is saved with the first 320 bytes.
					if (app.scr_hensu[99] == 0)
					{
						app.gamPha = KEY_DIR_30;
						app.credit_idx = 0;
						app.sftKeyChg = KEY_DIR_4;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.gamPha = KEY_DIR_10;
						app.clr_save_flg = 1;
						app.title_jump = 1;
						clear_save_make(app);
						app.sys_save[KEY_DIR_5] = 1;
						data_idx_save(app, app.sys_save, 0, 0, 320);
						app.sftKeyChg = 9;
					}
					app.efe_draw_flg = 0;
					snd_stop(app, 0);
					app.sftKeyChg = 0;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 8:
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				image_delete(app, 1);
				app.gamPha = 11;
				app.efe_draw_flg = 0;
				snd_stop(app, 0);
				app.sftKeyChg = 0;
				break;
			}
			draw_pos_bai_flg = savedBai;
			break;
		}
		// Phase 44 shows two pages chosen by credit_idx. genCnt, while positive, delays input.
		// Each select turns a page, and the second starts the clear-data save screen.
		case 44:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			msg_window_draw2(app, -screen_ofx, -screen_ofy, 0, screen_height);
			setFont(0, KEY_DIR_10);
			__setColor(app, 16777215);
			if (app.credit_idx == 0)
			{
				if (japan)
				{
					drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 160);
					drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 480, 190);
					drawStringCenter("ラストボスイベント直前の状態から始まります。", 480, 220);
					drawStringCenter("魔法陣の先へ進み、白い花をそなえた状態でラスボスイベントを", 480, 250);
					drawStringCenter("進めていくと新しいストーリーが始まります。", 480, 280);
					__setColor(app, 65535);
					drawStringCenter("■■■新しいストーリーでの追加要素■■■", 480, 340);
					__setColor(app, 16777215);
					drawStringCenter("闘技場の交換所に新たな交換アイテムの追加", 480, 400);
					drawStringCenter("電球マークの人に話しかけると新たにダンジョン解放！", 480, 430);
					drawStringCenter("新たなサブクエストの発生", 480, 460);
					drawStringCenter("\u3000", 480, 430);
					drawStringCenter(" ", 480, 460);
					drawStringCenter(" ", 480, 490);
					drawStringCenter(" ", 480, 520);
				}
				else
				{
					drawStringCenter("Saving the Clear Data will cause a ◆ mark to appear", 480, 160);
					drawStringCenter("next to the Save Data. Loading this Save Data will", 480, 190);
					drawStringCenter("place the party right before the final battle.", 480, 220);
					drawStringCenter("By using the nearby portal and offering a White Lily before", 480, 250);
					drawStringCenter("the final battle, a new chapter will be opened in the story!", 480, 280);
					__setColor(app, 65535);
					drawStringCenter("■■■ Extra Game Content ■■■", 480, 340);
					__setColor(app, 16777215);
					drawStringCenter("1) New items have been added to the battle arena exchange!", 480, 400);
					drawStringCenter("2) Speaking with an NPC with a lightbulb above their head", 480, 430);
					drawStringCenter("will unlock a new dungeon! 3) New subquests have been added!", 480, 460);
					drawStringCenter(" ", 480, 430);
					drawStringCenter(" ", 480, 460);
					drawStringCenter(" ", 480, 490);
					drawStringCenter(" ", 480, 520);
				}
			}
			else if (japan)
			{
				__setColor(app, 16776960);
				drawStringCenter("■■クリアデータをセーブする際の注意事項■■", 480, 100);
				__setColor(app, 16777215);
				drawStringCenter("新しいストーリーを進めていくと", 480, 160);
				drawStringCenter("ノーマルエンディングを見る機会がなくなってしまいます。", 480, 190);
				drawStringCenter("再度ノーマルエンディングを見たい場合は", 480, 220);
				drawStringCenter("クリア前のセーブデータを別スロットに残しつつ ", 480, 250);
				drawStringCenter("クリアデータをセーブすることをお勧めします。", 480, 280);
				drawStringCenter(" ", 480, 310);
				drawStringCenter("それではクリアデータをセーブする画面へ移行します。", 480, 400);
				drawStringCenter(" ", 480, 580);
			}
			else
			{
				__setColor(app, 16776960);
				drawStringCenter("■■ A Caution when Saving Clear Data ■■", 480, 100);
				__setColor(app, 16777215);
				drawStringCenter("Upon proceeding to the new chapter, the normal ending will", 480, 160);
				drawStringCenter("no longer be able to be viewed if saved to the current file.", 480, 190);
				drawStringCenter("Therefore, it is recommended when saving the Clear Data", 480, 220);
				drawStringCenter("to select a different file to save to.", 480, 250);
				drawStringCenter(string.Empty, 480, 280);
				drawStringCenter(string.Empty, 480, 310);
				drawStringCenter("Clear Data will be saved on the next page.", 480, 400);
				drawStringCenter(" ", 480, 580);
			}
			draw_ptn(app, 225, 894 + screen_ofx, 480 + screen_ofy + 104 - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if (app.genCnt > 0)
			{
				app.genCnt--;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.credit_idx++;
				if (app.credit_idx == 2)
				{
					app.gamPha = KEY_DIR_10;
					app.clr_save_flg = 1;
					app.title_jump = 1;
					clear_save_make(app);
					app.sys_save[KEY_DIR_5] = 1;
					data_idx_save(app, app.sys_save, 0, 0, 320);
					app.sftKeyChg = 9;
				}
			}
			break;
		// menu_load_ctrl may change gamPha. The background and the list are drawn only while
		// gamPha is still KEY_DIR_7, and the list stops once menu_act_time is 0 and
		// title_menu_end_flg is set.
		case 20:
		case 21:
			if (phase == 20)
			{
				menu_load_init(app);
			}
			draw_title(app);
			menu_load_ctrl(app);
			if (app.gamPha == KEY_DIR_7)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_load_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		// The save menu follows the load menu's pattern, but clears the screen instead of drawing
		// the title. Its frame is also drawn for clear saves or when taiken_save_flg is set.
		case 24:
		case 25:
			if (phase == 24)
			{
				menu_save_init(app);
			}
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			menu_save_ctrl(app);
			if (app.gamPha == KEY_DIR_11)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_save_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		// Phase 11 frees the map, battle and control resources and starts loading mode 2. The
		// following frames run the loading branch at the top before phase KEY_DIR_SC_UP is
		// reached.
		case 11:
			ctl_img_free(app);
			btl_chr_img_init(app);
			btl_voi_all_release();
			map_chr_img_free(app);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, 57);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			// A continue with scr_flg[60] at 0 sets efe_wait_pha to 2 and stops warp walking.
			if (app.continue_flg != 0 && app.scr_flg[60] == 0)
			{
				app.worpWalk = 0;
				app.efe_wait_pha = 2;
			}
			app.get_res_mode = 2;
			app.get_res_mode_idx = 0;
			app.draw_gage_len = 0;
			app.gamPha = KEY_DIR_SC_UP;
			app.sftKeyChg = 0;
			app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
			app.niku_reset_cancel_flg = 0;
			shared_data.key_spr_not_draw = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.game_load_flg = 0;
			layer_zoom[1] = 1f;
			GSYS.res_unload_req_flg = 1;
			// Collecting, waiting for finalizers and collecting again also reclaims objects that
			// were released by finalizers.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			key_buf_clear();
			// Every input field is zeroed so presses from before loading do not act on the new
			// map.
			app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0L;
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			// coroutine_make_flg 1 hands off to phase 12, which waits until both it and
			// coroutine_pha are 0.
			coroutine_make_flg = 1;
			break;
		case 12:
			layer_zoom[1] = 1f;
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			if (app.scr_flg[101] == 0)
			{
				draw_now_loading(app, app.sysTim, icade_col_par_get(0));
			}
			// The map starts once the coroutine is done: routes and zoom targets reset, map music
			// is requested, and the world data is rebuilt when scr_hensu[299] is 0 or less.
			if (coroutine_pha == 0 && coroutine_make_flg == 0)
			{
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				app.gamPha = KEY_DIR_SC_DN;
				app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
				app.scr_flg[63] = 0;
				app.now_loading_type = 0;
				cel_move_cnt = 4;
				nuru_chk_tbl = nuru_chk_tbl_base;
				map_bgm_req_set(app);
				wep_work_err_chk(app);
				if (app.scr_hensu[299] <= 0)
				{
					world_data_init(app);
				}
				// A pending map_warp_fade_in_req is consumed here by one fade effect.
				if (app.map_warp_fade_in_req != 0)
				{
					app.map_warp_fade_in_req = 0;
					efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				}
				key_buf_clear();
				app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0L;
			}
			shared_data.sys_window_flg = KEY_DIR_2;
			break;
		case 32:
			app.btl_mayose_next_btl_flg = 0;
			app.mayose_btl_flg = false;
			app.mayose_btl_chk_keep = 0;
			app.mayose_btl_retry_flg = false;
			pha_btl_ini(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
			break;
		case 49:
			pha_btl_retry_ini(app);
			break;
		case 33:
			pha_btl_ini_map(app);
			break;
		case 52:
			pha_btl_ini_map2(app);
			break;
		case 75:
			GSYS.game_btl_flg = true;
			this.char_font_set(app, KEY_DIR_2);
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			this.draw_now_loading(app, app.sysTim, this.icade_col_par_get(0));
			// One character slot is stepped per frame, and slots whose scr_hensu[1050 + index] is
			// -1 are skipped. From index 0 with slot 1051 at -1 and slot 1052 set, the loop stops
			// at 2. Reaching 6 resets the index and moves on to phase 76.
			do
			{
				app.ply_fbx_load_idx++;
			}
			while (app.scr_hensu[1050 + (int)app.ply_fbx_load_idx] == -1 && app.ply_fbx_load_idx < 6);
			if (app.ply_fbx_load_idx >= 6)
			{
				app.gamPha = 76;
				app.ply_fbx_load_idx = 0;
				if (app.mayose_btl_num != 0)
				{
					this.btl_auto_motion_chg(app);
				}
			}
			break;
		case 76:
			this.pha_btl_ini2(app);
			break;
		case 77:
			this.pha_btl_ini3(app);
			break;
		case 34:
			GSYS.set_fps(Glb.Def.BFPS);
			pha_btl(app);
			break;
		case 13:
			player_move_flg = 0;
			shared_data.sys_window_flg |= KEY_DIR_2;
			app.sync_time = KEY_DIR_ALL;
			// While rireki_disp_flg is set, scripts and movement are paused and only cptDrw bits
			// are adjusted before paint_scr. The cptDrw source is msgDrw[1] when menu_memo_jump is
			// set and msgFlg otherwise.
			if (app.rireki_disp_flg != 0)
			{
				if (app.menu_memo_jump)
				{
					app.cptDrw |= msgDrw[1];
				}
				else
				{
					app.cptDrw |= app.msgFlg;
				}
				if (app.scr_hensu[299] <= 0)
				{
					app.cptDrw &= -33;
				}
				// These cptDrw bits are cleared while an effect of type 1 to 3 runs, or while more
				// effects are requested than tefe_lock_cnt outside phase KEY_DIR_MAX, unless
				// mov_next_flg is set.
				if (((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX)) && !app.mov_next_flg)
				{
					app.cptDrw &= -521;
				}
				// When scr_msg_wait is 2, a positive uin_cnt is saved in uin_cnt_copy before being
				// zeroed.
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
				{
					cptDraw_clr(app, app.bup_not_clr);
				}
			}
			else
			{
				// Route movement runs only with no script lock, no message wait, no menu, and no
				// effect or a finished one. In every other case the route and the next move target
				// are reset.
				if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && app.mnuFlg == 0)
				{
					GSYS.route_ctrl_exec();
					if (app.sys_save[KEY_DIR_17] == 0)
					{
						app.key_pad_chg_draw = 1;
					}
					if (app.heal_auto_pha != 0 || app.riremito_pha != 0)
					{
						GSYS.route_ctrl_init(1);
						ply_next_pos_init(app);
						zoom_tx = zoom_ty = -1;
					}
				}
				else
				{
					GSYS.route_ctrl_init(1);
					ply_next_pos_init(app);
				}
				run_scr(app);
				// A load requested by the script ends the frame early, skipping paint_scr,
				// game_end_chk and the idle counter.
				if (app.game_load_flg != 0)
				{
					app.game_load_flg = 0;
					break;
				}
				// sync_time is 90 with a menu or these cptDrw bits, and 60 while a script lock or
				// message wait holds.
				if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0)
				{
					app.sync_time = 90;
				}
				else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
				{
					app.sync_time = 60;
				}
			}
			paint_scr(app);
			game_end_chk(app);
			// cock_half_wait counts idle frames up to KEY_DIR_26. It returns to 0 on any movement
			// key or while a next move target is set.
			if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on())
			{
				if (app.cock_half_wait < KEY_DIR_26)
				{
					app.cock_half_wait++;
				}
			}
			else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
			{
				app.cock_half_wait = 0;
			}
			break;
		case 47:
			GSYS.set_fps(Glb.Def.FPS);
			pha_btl_end_ini(app);
			break;
		case 37:
			pha_btl_end(app);
			break;
		case 71:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			// Phase 71 shows the loading animation for genCnt frames, then restores the map state
			// in one frame.
			if (app.genCnt > 0)
			{
				app.genCnt--;
				draw_now_loading(app, app.sysTim, icade_col_par_get(0));
				break;
			}
			map_chr_img_set(app, app.scr_hensu[299]);
			if (app.map_op_del_flg)
			{
				if (app.scr_hensu[299] <= 0)
				{
					char_font_set(app, KEY_DIR_18);
				}
				else
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				app.map_op_del_flg = false;
			}
			if (app.scr_hensu[261] == 2)
			{
				app.scr_hensu[261] = 0;
				efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
			}
			app.mnuFlg = 0;
			app.OldmnuFlg = 0;
			app.selMnu = 0;
			app.map_rewrite_flg = 1;
			app.gamPha = KEY_DIR_SC_DN;
			app.bk_gamPha = KEY_DIR_SC_DN;
			shared_data.sys_window_flg &= -33;
			shared_data.key_spr_not_draw = 0;
			if (app.bk_layer_zoom != 0f)
			{
				layer_zoom[1] = app.bk_layer_zoom;
				app.bk_layer_zoom = 0f;
			}
			key_buf_clear();
			// A pending btl_shouhi_agp_num is added to the kakin data before being cleared. A
			// nonzero scr_flg[198] subtracts 10 and sets not_flip_cnt to 5.
			if (app.btl_shouhi_agp_num != 0)
			{
				kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
				app.btl_shouhi_agp_num = 0;
			}
			if (app.scr_flg[198] != 0)
			{
				kakin_dat_add(app, -10, 1);
				app.not_flip_cnt = 5;
			}
			break;
		case 38:
		case 39:
			if (phase == 38)
			{
				app.gamPha = KEY_DIR_25;
				app.genCnt = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.q_active = 0;
				app.q_active2 = 0;
				GSYS.set_fps(Glb.Def.FPS);
			}
			pha_btl_game_over(app);
			break;
		case 82:
			this.mayose_init(app);
			app.gamPha = 83;
			shared_data.key_spr_not_draw = 1;
			break;
		case 83:
			this.paint_scr(app);
			this.mayose_draw(app);
			this.cock_waku_draw(app, 0);
			// mayose_ctrl takes input only when no effect runs. When an effect finishes with
			// map_effect_mode 1, the phase becomes KEY_DIR_18. efe_draw_flg is cleared only for
			// effect type KEY_DIR_SC_DN.
			if (app.efe_draw_flg == 0)
			{
				this.mayose_ctrl(app);
			}
			else
			{
				this.disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 128) != 0)
				{
					if (app.map_effect_mode == 1)
					{
						app.gamPha = KEY_DIR_18;
					}
					app.map_effect_mode = 0;
					if ((app.efe_draw_flg & 127) == KEY_DIR_SC_DN)
					{
						app.efe_draw_flg = 0;
					}
				}
				else
				{
					this.efe_draw(app);
				}
			}
			break;
		case 40:
			app.gamPha = KEY_DIR_27;
			app.sftKeyChg2 = 0;
			app.sftKeyChg = 3;
			app.map_name_pha = 0;
			// When all_warp_use_chk returns 0, the second soft label stays 0.
			if (all_warp_use_chk(app) == 0)
			{
				app.sftKeyChg2 = 0;
			}
			app.player_max = (sbyte)player_num_get(app);
			app.selCurPos = app.show_chr = 0;
			world_map_show_init(app);
			shared_data.key_spr_not_draw = 1;
			app.selEqu = 0;
			app.genCnt = 0;
			app.selOpt = 0;
			app.selMnu = 0;
			break;
		case 41:
			app.sync_time = 90;
			// Event characters animate unless their flag word has the KEY_DIR_SHARP bit.
			for (int chrIdx = 0; chrIdx < app.eveChrCnt; chrIdx++)
			{
				if (app.gchr_flg[chrIdx] != 0 && (app.gchr_flg[chrIdx] & KEY_DIR_SHARP) == 0)
				{
					gchr_cnt_ctrl(app, chrIdx);
				}
			}
			paint_scr(app);
			world_map_show(app);
			cock_waku_draw(app, 0);
			if (app.efe_draw_flg == 0)
			{
				// Soft key 1 starts the closing effect and stores bk_gamPha in efe_end_next_pha as
				// the phase to return to.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					efe_set(app, 14, 5, 0, 0, 0);
					app.efe_end_next_pha = (short)app.bk_gamPha;
					app.sync_time = KEY_DIR_ALL;
				}
			}
			else
			{
				disp_efe_ctrl(app);
				// A negative efe_end_next_pha restores the soft labels and menu cursors. The
				// end-of-frame step turns -1 into 0, so this cleanup sees it for one frame.
				if (app.efe_end_next_pha < 0)
				{
					image_delete(app, 1);
					shared_data.key_spr_not_draw = 0;
					app.sftKeyChg = 2;
					app.sftKeyChg2 = 5;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					app.selSys = 0;
					app.selGrp = 0;
				}
				if ((app.efe_draw_flg & 128) != 0)
				{
					if ((app.efe_draw_flg & 127) == KEY_DIR_SC_DN)
					{
						app.efe_draw_flg = 0;
					}
				}
				else
				{
					efe_draw(app);
				}
			}
			break;
		case 58:
		case 59:
		{
			if (phase == 58)
			{
				icade_config_init(app);
				app.gamPha = 59;
			}
			// draw_pos_bai_flg is zero during the config screen's control and drawing, and
			// restored afterwards.
			int savedBai = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			icade_config_ctrl(app);
			draw_pos_bai_flg = savedBai;
			break;
		}
		case 14:
		case 18:
			if (phase == 14)
			{
				menu_help_init(app);
			}
			draw_title(app);
			menu_help_ctrl(app);
			if (app.gamPha == KEY_DIR_4)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_help_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 17:
		case 19:
			if (phase == 17)
			{
				menu_option_init(app);
			}
			draw_title(app);
			// sub_menu_flg picks between the option and setting screens for both control and
			// drawing. Drawing happens only while gamPha is still KEY_DIR_5.
			if (app.sub_menu_flg == 0)
			{
				menu_option_ctrl(app);
			}
			else if (app.sub_menu_flg == 1)
			{
				menu_setting_ctrl(app);
			}
			if (app.gamPha == KEY_DIR_5)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					if (app.sub_menu_flg == 0)
					{
						menu_option_draw(app);
					}
					else if (app.sub_menu_flg == 1)
					{
						menu_setting_draw(app);
					}
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 80:
		case 81:
			if (phase == 80)
			{
				app.selGrp = 5;
				app.selSys = 1;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				app.gamPha = 81;
			}
			draw_title(app);
			kakin_chk_ctrl(app);
			if (app.gamPha == 81)
			{
				kakin_menu_draw(app, 0);
				cock_waku_draw(app, 0);
			}
			break;
		case 50:
			app.gamPha = KEY_DIR_30;
			app.sftKeyChg = KEY_DIR_4;
			app.sftKeyChg2 = 0;
			// Credits start with credit_timer -6, the image and page indexes at 0, music stopped
			// and genCnt KEY_DIR_16.
			app.credit_timer = -6;
			app.credit_img_idx = 0;
			app.credit_img_idx2 = 0;
			app.credit_idx = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			bgm_stop(app);
			app.genCnt = KEY_DIR_16;
			break;
		}
		// These run after every phase that leaves the switch by break. Frames that returned
		// earlier skip them.
		this.ctrlNotifySaveNow(app);
		this.ctrlThanksDialog(app);
		this.pad_chg_chk(app);
		// A back_draw_cnt set during this frame blanks the screen at once. The countdown itself
		// happens at the top of the next frame.
		if (this.back_draw_cnt > 0)
		{
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
		}
		if (app.efe_end_next_pha == -1)
		{
			app.efe_end_next_pha = 0;
		}
		// When soft_all_chg_chk is nonzero, both labels take sftKeyTbl[0] without changing
		// sftKeyNum or sftKeyNum2.
		if (this.soft_all_chg_chk(app) != 0)
		{
			this._setSoftLabel(app, 1, this.sftKeyTbl[0]);
			this._setSoftLabel(app, 0, this.sftKeyTbl[0]);
		}
		// sftKeyChg -1 means no request. A label is rewritten only when the requested number
		// differs, and the request is always reset: with sftKeyNum 2 and sftKeyChg 2, nothing is
		// drawn and sftKeyChg returns to -1.
		if (app.sftKeyChg != -1)
		{
			if (app.sftKeyNum != app.sftKeyChg)
			{
				this._setSoftLabel(app, 0, this.sftKeyTbl[app.sftKeyChg]);
				app.sftKeyNum = app.sftKeyChg;
			}
			app.sftKeyChg = -1;
		}
		if (app.sftKeyChg2 != -1)
		{
			// During a battle tutorial, a request for label 6 on the second key becomes 0.
			if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
			{
				app.sftKeyChg2 = 0;
			}
			if (app.sftKeyNum2 != app.sftKeyChg2)
			{
				this._setSoftLabel(app, 1, this.sftKeyTbl[app.sftKeyChg2]);
				app.sftKeyNum2 = app.sftKeyChg2;
			}
			app.sftKeyChg2 = -1;
		}
		if (app.keep_data_chk_start != 0)
		{
			this.ijyou_soubi_chk(app);
		}
		// execImgCtrl runs last, after all of this frame's drawing requests.
		execImgCtrl();
	}
}
