/*
 * Runs the load screen and the options menu. menu_load_draw draws the save pages, slides two pages
 * side by side during a swipe, and shows a load confirmation in phase 22; menu_load_ret backs out
 * of it. The options menu builds optNarabiTbl from opt_narabi_tbl in makeOptNarabiTbl, and the
 * lookup helpers map between row positions and option numbers through that table. menu_option_ctrl
 * reads keys, touch, flicks and slider drags, then writes option values into app.sys_save through
 * opt_dat_idx, sys_sav_tbl and opt_idx_cnt. menu_option_init must run first, because it fills the
 * table and cntOptNarabiTbl.
 */
using System.IO;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// One flag per opt_narabi_tbl entry that says whether makeOptNarabiTbl copies it; that method
	/// sets every flag to true.
	/// </summary>
	private bool[] statOptNarabi;
	/// <summary>
	/// The compacted display order that makeOptNarabiTbl fills, with cntOptNarabiTbl live entries;
	/// all row lookups (getPosOptVol, getIdxPosOptVol) read this table, not opt_narabi_tbl.
	/// </summary>
	private int[] optNarabiTbl;
	// Per option entry (opt_dat_idx[option]): the sys_save slot it writes (-1: none, value 0 shown)
	// and how many values it cycles through. Volumes 1/2 are the sliders (0..100).
	private short[] sys_sav_tbl = { -1, 2, 26, 20, 6, 31, 46, 63, 28, 65, 55, 25, 22, -1, -1, 3 };
	/// <summary>
	/// Values are one past the highest stored value, so 101 gives the sliders the range 0..100 and
	/// still fits in an sbyte.
	/// </summary>
	private sbyte[] opt_idx_cnt = { 1, 101, 101, 2, 3, 2, 2, 2, 4, 3, 2, 4, 2, 1, 1, 2 };
	// Option number -> entry; -1 for numbers no row uses.
	private sbyte[] opt_dat_idx = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, -1, -1, -1, -1, -1, -1, -1, 13, 14, -1, 15 };
	// Five rows a page; the sound page (options 0..3, set half a row lower) shows four.
	public static readonly int OptDispMax = 5;
	/// <summary>
	/// The pixel pitch between option rows, used by getOptGyoSta3.
	/// </summary>
	public static readonly int OptGyo = 84;
	/// <summary>
	/// The Y of the first row on the page that holds the volume sliders.
	/// </summary>
	public static readonly int OptGyoSta3 = 184;
	// Option numbers in display order. Index 4 is never shown (the first page shows one row
	// fewer), so it holds no option.
	private static int[] opt_narabi_tbl = { 1, 2, 3, 0, -1, 4, 5, 8, 20, 6, 9, 10, 7, 12, 23, 11, 21 };
	
	/// <summary>
	/// Draws the save-slot pages. While a page slides (menu_pos_add_x != 0) it draws the current
	/// page and one neighbour 960 pixels away, then draws the pulsing page arrows and, in phase 22,
	/// the load confirmation.
	/// </summary>
	private void menu_load_draw(gameSystem.GameLib app)
	{
		string[] msg = new string[2];
		int drawCnt = 1;
		int baseX = 0;
		int baseY = 0;
		int dir = 1;
		int selEqu = app.menu_csr;
		// The page indicator shows the flick target page while a jump is pending, otherwise the
		// cursor page and its slide offset.
		window_draw(app, 6, 66, 948, 456, 16, 0, 100);
		if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 83, 28, 36, app.selEqu, app.menu_flick_jump_idx, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 83, 28, 36, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960);
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		// While sliding, the 2D request queue is flushed and re-initialised with the screen
		// offset, and clipping is disabled so the off-screen page can draw; the block after the
		// loop undoes this.
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], (float)(baseX + screen_ofx), (float)(baseY - screen_ofy), 960.0f, 640.0f, 480.0f, 320.0f);
			clip_enable_flg = false;
			baseX -= screen_ofx;
			baseY -= screen_ofy;
			drawCnt = 2;
		}
		for (int i = 0; i < drawCnt; i++)
		{
			int posX = baseX + 480 + app.menu_pos_add_x;
			// With a positive offset the page is moving right, so the second page drawn is the
			// previous one (dir -1) at posX - 960.
			if (i != 0 && app.menu_pos_add_x > 0)
			{
				dir = -1;
			}
			// A pending flick jump replaces the neighbour page with the jump target.
			if (app.menu_flick_jump_idx >= 0 && i > 0)
			{
				selEqu = app.menu_flick_jump_idx;
			}
			else
			{
				selEqu += i * dir;
			}
			posX += 960 * (i * dir);
			int posY = baseY + 106 - 40;
			save_item_draw(app, selEqu, posX, posY, selEqu);
		}
		if (app.menu_pos_add_x != 0)
		{
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}
		// sysTim / 4 % 4 gives an offset of 0..3 pixels, so the left arrow steps left and the
		// right arrow steps right every four ticks.
		draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(12, 10, 290, 50, 60, 1, 2);
		draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(13, 895, 290, 50, 60, 1, 2);
		if (app.sys_menu_pha == 22)
		{
			if (japan)
			{
				msg[0] = string.Format("データ．{0}をロードしますか？", get_str_large_num(app, app.menu_sel + 1, 1));
			}
			else
			{
				msg[0] = string.Format("Load File {0}?", get_str_large_num(app, app.menu_sel + 1, 1));
			}
			// The loss warning is shown only when the load is not reached through title_jump.
			if (app.title_jump == 0)
			{
				if (japan)
				{
					msg[1] = "注意：現在のプレイ状況は失われます！";
				}
				else
				{
					msg[1] = "Warning: The current game data will be lost!";
				}
			}
			else
			{
				msg[1] = string.Empty;
			}
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (japan)
			{
				// By C# precedence this is (selAsk + 1) & 1, so a selAsk of 0 or 1 is passed as 1
				// or 0.
				sel_window_draw(app, 8, 205, msg, menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 19, 1);
			}
			else
			{
				sel_window_draw(app, 8, 205, msg, e_menu_sel_ans_str_tbl[7], 2, app.selAsk + 1 & 1, 19, 1);
			}
		}
	}
	
	/// <summary>
	/// In phase 21 it restores the selection state backed up in the bk_ fields and closes the menu;
	/// in phase 22 it only drops back to phase 21, which dismisses the confirmation.
	/// </summary>
	private void menu_load_ret(gameSystem.GameLib app)
	{
		if (app.sys_menu_pha == 21)
		{
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 7;
			kill_menu();
		}
		else if (app.sys_menu_pha == 22)
		{
			app.sys_menu_pha = 21;
		}
	}
	
	/// <summary>
	/// Copies each flagged entry of opt_narabi_tbl in order into optNarabiTbl. With every flag set,
	/// all 17 entries, including the -1 placeholder, are kept, so cntOptNarabiTbl becomes 17.
	/// </summary>
	private void makeOptNarabiTbl()
	{
		for (int i = 0; i < opt_narabi_tbl.Length; i++)
		{
			statOptNarabi[i] = true;
		}
		cntOptNarabiTbl = 0;
		for (int i = 0; i < opt_narabi_tbl.Length; i++)
		{
			if (statOptNarabi[i])
			{
				optNarabiTbl[cntOptNarabiTbl] = opt_narabi_tbl[i];
				cntOptNarabiTbl++;
			}
		}
	}
	
	/// <summary>
	/// Returns the option number at row position num, or -1 when num is outside 0..count-1.
	/// </summary>
	private int getPosOptVol(int num)
	{
		int result = -1;
		int optCnt = get19();
		if (num >= 0 && num < optCnt)
		{
			result = optNarabiTbl[num];
		}
		return result;
	}
	
	/// <summary>
	/// A linear search for the first row holding option opt; it returns -1 if none does.
	/// </summary>
	private int getIdxPosOptVol(int opt)
	{
		int result = -1;
		int optCnt = get19();
		for (int i = 0; i < optCnt; i++)
		{
			if (optNarabiTbl[i] == opt)
			{
				result = i;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Rounds the option's row down to a page start, for example row 7 with dmax 5 gives 5. A
	/// missing option (-1) yields 0, because integer division truncates toward zero.
	/// </summary>
	private int getPageTopNumOpt(int num, int dmax)
	{
		int idxPosOptVol = getIdxPosOptVol(num);
		return idxPosOptVol / dmax * dmax;
	}
	
	/// <summary>
	/// True when num lies on the page that holds option 1, the first volume slider. With the shown
	/// table that page starts at 0, so rows 0..4 qualify.
	/// </summary>
	private bool isPageOptVol(int num)
	{
		bool result = false;
		int pageTopNumOpt = getPageTopNumOpt(1, gameSystem.OptDispMax);
		if (pageTopNumOpt <= num && pageTopNumOpt + gameSystem.OptDispMax > num)
		{
			result = true;
		}
		return result;
	}
	
	private int getSelOpt(int num)
	{
		return getPosOptVol(num);
	}
	
	private int getIdxSelOpt(int num)
	{
		return getIdxPosOptVol(num);
	}
	
	private int get19()
	{
		return cntOptNarabiTbl;
	}
	
	/// <summary>
	/// The Y of the option 1 slider row: OptGyoSta3 plus its offset within its page times OptGyo.
	/// Option 1 is row 0 on page 0, which gives 184.
	/// </summary>
	private int getOptGyoSta3()
	{
		int opt = 1;
		int pageTopNumOpt = getPageTopNumOpt(opt, gameSystem.OptDispMax);
		int idxPosOptVol = getIdxPosOptVol(opt);
		return gameSystem.OptGyoSta3 + (idxPosOptVol - pageTopNumOpt) * gameSystem.OptGyo;
	}
	
	/// <summary>
	/// Builds the row table before sel_ctrl_init, which needs the row count. Opened from the title
	/// screen (title_jump != 0), it switches gamPha to 19 instead of pushing the menu callbacks.
	/// </summary>
	private void menu_option_init(gameSystem.GameLib app)
	{
		makeOptNarabiTbl();
		sel_ctrl_init(app, 0, 0, get19());
		app.selOptSta = 0;
		app.selOpt = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 4;
		app.selSubMnu = 0;
		app.genCnt = 0;
		app.selEqu = 0;
		// Keeps the current BGM so it can be restored when the menu is left from the title screen.
		app.bk_bgm = shared_data.bgm_no;
		for (int i = 0; i < 2; i++)
		{
			app.opt_sound_chg_flg[i] = 0;
		}
		if (app.title_jump == 0)
		{
			add_menu(new gameSystem.Delegate(menu_option_ctrl), new gameSystem.Delegate(menu_option_draw), new gameSystem.Delegate(menu_option_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.gamPha = 19;
		}
		menu_flick_init(app);
		page_window_touch_init(app);
	}
	
	/// <summary>
	/// Handles one frame of option-menu input. A slider drag takes priority over flicks, then touch
	/// taps, the cursor, slider keys, paging and activation. It ends with the flick animation and
	/// the exit from the title screen.
	/// </summary>
	private void menu_option_ctrl(gameSystem.GameLib app)
	{
		int analogHeld = 0;
		int touchAct = 0;
		long[] anaKeys = new long[]
		{
			2251799813685248L,
			4503599627370496L,
			9007199254740992L
		};
		int dispCnt = gameSystem.OptDispMax;
		int optCnt = get19();
		// The first row of the last page. With 17 rows that is 15, and that page shows 17 % 5 = 2
		// rows; with exactly 15 rows it would be 10.
		int lastPageTop = optCnt / gameSystem.OptDispMax * gameSystem.OptDispMax;
		if (lastPageTop == optCnt)
		{
			lastPageTop -= gameSystem.OptDispMax;
		}
		else if (app.selOptSta >= lastPageTop)
		{
			dispCnt = optCnt % gameSystem.OptDispMax;
		}
		// The slider page shows one row fewer.
		if (isPageOptVol(app.selOptSta))
		{
			dispCnt = gameSystem.OptDispMax - 1;
		}
		// Input is processed only when no menu action, title exit or vibration is pending.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0) && app.vib_time_cnt == 0)
		{
			int i;
			// If the selected row's slider is held, i stays below 2 and the flick and page-tap
			// handling is skipped, so a drag is not read as a swipe.
			for (i = 0; i < 2; i++)
			{
				if (getSelOpt(app.selOpt) == 1 + i && (app.joy & anaKeys[i]) != 0L)
				{
					break;
				}
			}
			int flickRet = 0;
			if (i >= 2)
			{
				// Soft keys 106 and 107 feed joyCnt bits 128 and 64, the same bits the page-turn
				// branches below test, but only when none of the 201 bits are set in joy.
				if ((app.joy & 201L) == 0L)
				{
					if (IsButtonDownSoftKey(true, 106))
					{
						app.joyCnt |= 128L;
					}
					else if (IsButtonDownSoftKey(true, 107))
					{
						app.joyCnt |= 64L;
					}
				}
				flickRet = menu_flick_chk(app, app.selOptSta, lastPageTop);
				if (flickRet == 0)
				{
					// The page count rounds up, so 17 rows give 4 pages. The return value is the
					// tapped page plus 1; tapping the current page only resets the touch state.
					flickRet = page_window_touch_ctrl(app, 480, 127, 28, 36, (optCnt + gameSystem.OptDispMax - 1) / gameSystem.OptDispMax, app.selOptSta / gameSystem.OptDispMax);
					if (flickRet > 0)
					{
						if (flickRet - 1 != app.selOptSta / gameSystem.OptDispMax)
						{
							snd_req_sub(app, 24, 1);
							menu_flick_set(app, flickRet - 1, app.selOptSta, gameSystem.OptDispMax, 0);
						}
						else
						{
							page_window_touch_init(app);
						}
					}
				}
				else if (flickRet == 2)
				{
					menu_flick_set(app, 0, app.selOptSta, gameSystem.OptDispMax, 1);
				}
				else if (flickRet == 3)
				{
					menu_flick_set(app, lastPageTop / gameSystem.OptDispMax, app.selOptSta, gameSystem.OptDispMax, 1);
				}
			}
			if (flickRet == 0)
			{
				if ((app.joyCnt & 1225L) == 0L)
				{
					if (app.selSubMnu == 0)
					{
						int sel = app.selOpt;
						i = 0;
						for (; i < 2; i++)
						{
							if ((app.joyTrg & anaKeys[i]) != 0L)
							{
								if (getSelOpt(app.selOpt) != 1 + i)
								{
									analogHeld = 1;
									app.selOpt = getIdxSelOpt(1 + i);
									snd_req_sub(app, 23, 1);
								}
								break;
							}
						}
						if (i >= 2 && (app.joyTrg & 8323072L) != 0L)
						{
							// Maps a touched row key to a row on the current page. Touching the
							// row that is already selected sets touchAct, which activates it
							// below.
							sel = app.selOptSta + get_sc_key_idx(app.joyTrg & 8323072L) - 2;
							if (app.selOpt == sel)
							{
								touchAct = 1;
							}
							else
							{
								app.selOpt = sel;
								snd_req_sub(app, 23, 1);
							}
						}
					}
					else if (app.selSubMnu == 1)
					{
						if ((app.joyTrg & 49152L) != 0L)
						{
							app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
							touchAct = 1;
						}
					}
					else if ((app.joyTrg & 1048576L) != 0L)
					{
						touchAct = 1;
					}
				}
				if (app.selSubMnu == 0)
				{
					if ((app.joyTrg & 33554432L) != 0L)
					{
						snd_req_sub(app, 24, 1);
						app.selEqu = (app.selEqu + 1 & 1);
					}
					else if ((app.joyCnt & 9L) != 0L)
					{
						opt_csr_ctrl(app, gameSystem.OptDispMax, dispCnt);
						app.genCnt = 0;
					}
					else if (getSelOpt(app.selOpt) >= 1 && getSelOpt(app.selOpt) <= 2 && (app.joyCnt & 192L) != 0L)
					{
						i = (int)opt_dat_idx[getSelOpt(app.selOpt)];
						app.genCnt++;
						if (app.genCnt >= 20)
						{
							app.genCnt = 20;
						}
						if ((app.joyCnt & 128L) != 0L)
						{
							if (app.sys_save[(int)sys_sav_tbl[i]] == 0)
							{
								app.sys_save[(int)sys_sav_tbl[i]] = 100;
							}
							else
							{
								sbyte[] saveData = app.sys_save;
								int saveIdx = (int)sys_sav_tbl[i];
								// This cannot overflow the sbyte, because it reaches at most 100 +
								// 20 = 120; for example 95 + 20 = 115 is clamped back to 100.
								saveData[saveIdx] -= (sbyte)app.genCnt;
								if (app.sys_save[(int)sys_sav_tbl[i]] < 0)
								{
									app.sys_save[(int)sys_sav_tbl[i]] = 0;
								}
							}
						}
						else if (app.sys_save[(int)sys_sav_tbl[i]] == 100)
						{
							app.sys_save[(int)sys_sav_tbl[i]] = 0;
						}
						else
						{
							sbyte[] saveData = app.sys_save;
							int saveIdx = (int)sys_sav_tbl[i];
							saveData[saveIdx] += (sbyte)app.genCnt;
							if (app.sys_save[(int)sys_sav_tbl[i]] > 100)
							{
								app.sys_save[(int)sys_sav_tbl[i]] = 100;
							}
						}
						// Entry index 1 or 2 maps to sound channel 0 or 1.
						snd_vol_chg_idx(i - 1, (int)app.sys_save[(int)sys_sav_tbl[i]]);
					}
					else if ((app.joyCnt & 128L) != 0L || touchAct == 2 || (app.joyTrg & 4096L) != 0L)
					{
						// Paging past the first page jumps to the last one through a flick;
						// otherwise it starts a one-page slide.
						if (app.selOptSta > 0)
						{
							snd_req_sub(app, 23, 1);
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 1;
						}
						else
						{
							snd_req_sub(app, 23, 1);
							menu_flick_set(app, lastPageTop / gameSystem.OptDispMax, app.selOptSta, gameSystem.OptDispMax, 1);
						}
					}
					else if ((app.joyCnt & 64L) != 0L || touchAct == 3 || (app.joyTrg & 8192L) != 0L)
					{
						if (app.selOptSta < lastPageTop)
						{
							snd_req_sub(app, 23, 1);
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = -1;
						}
						else
						{
							snd_req_sub(app, 23, 1);
							menu_flick_set(app, 0, app.selOptSta, gameSystem.OptDispMax, 1);
						}
					}
					else
					{
						if (getSelOpt(app.selOpt) >= 1 && getSelOpt(app.selOpt) <= 2 && (app.joy & 192L) == 0L)
						{
							app.genCnt = 0;
						}
						i = 0;
						for (; i < 2; i++)
						{
							int vol;
							// analogHeld blocks dragging on the same frame the slider was just
							// selected.
							if (analogHeld == 0 && getSelOpt(app.selOpt) == 1 + i)
							{
								if ((app.joy & anaKeys[i]) != 0L)
								{
									int work = get_analog_item_bar_cur_pos(app, 359, 504, 1, i + 1);
									// Scales the bar position 0..504 to a volume of 0..100. For
									// example, 252 gives 32767 * 100 / 65535 = 49, and 504 gives
									// 100.
									vol = work * 65535 / 504 * 100 / 65535;
									work = (int)app.sys_save[(int)sys_sav_tbl[(int)opt_dat_idx[1 + i]]];
									app.sys_save[(int)sys_sav_tbl[(int)opt_dat_idx[1 + i]]] = (sbyte)vol;
									if (work != app.sys_save[(int)sys_sav_tbl[(int)opt_dat_idx[1 + i]]])
									{
										snd_vol_chg_idx(i, vol);
										app.opt_sound_chg_flg[i] = 1;
									}
									analogHeld = 1;
								}
								else if (app.opt_sound_chg_flg[i] != 0)
								{
									if (i == 1)
									{
										snd_req_sub(app, 23, 1);
									}
									else if (i == 2)
									{
										voice_req_trans("voi", 1);
									}
									app.opt_sound_chg_flg[i] = 0;
								}
							}
						}
						if (getSelOpt(app.selOpt) < 1 || getSelOpt(app.selOpt) > 2)
						{
							if ((app.joyTrg & 1024L) != 0L || touchAct != 0)
							{
								// Option 11 makes no sound and changes nothing when btl_jump or
								// title_jump is set.
								if (getSelOpt(app.selOpt) != 11 || (app.btl_jump == 0 && app.title_jump == 0))
								{
									snd_req_sub(app, 24, 1);
								}
								if (getSelOpt(app.selOpt) == 20)
								{
									menu_setting_init(app);
								}
								else if (getSelOpt(app.selOpt) == 0 || getSelOpt(app.selOpt) == 21)
								{
									app.selSubMnu = 1;
									app.selAsk = 0;
								}
								else if (getSelOpt(app.selOpt) != 11 || (app.btl_jump == 0 && app.title_jump == 0))
								{
									i = (int)opt_dat_idx[getSelOpt(app.selOpt)];
									int j;
									if (getSelOpt(app.selOpt) == 22 && app.sys_save[20] != 0)
									{
										app.sys_save[20] = 0;
										app.sys_save[(int)sys_sav_tbl[i]] = 0;
										app.sys_save[1] = 1;
										this.shared_data._soundFlg = 1;
									}
									j = (int)app.sys_save[(int)sys_sav_tbl[i]];
									// Cycles the value through 0..opt_idx_cnt-1 and wraps to 0.
									// Option 23 writes the value at once and vibrates briefly (3)
									// when turned on, or with 99 when it wraps.
									if (j < (int)(opt_idx_cnt[i] - 1))
									{
										j++;
										if (getSelOpt(app.selOpt) == 23)
										{
											app.sys_save[(int)sys_sav_tbl[i]] = (sbyte)j;
											vib_time_set(app, 3);
										}
									}
									else
									{
										j = 0;
										if (getSelOpt(app.selOpt) == 23)
										{
											app.sys_save[(int)sys_sav_tbl[i]] = (sbyte)j;
											vib_time_set(app, 99);
										}
									}
									if (getSelOpt(app.selOpt) == 8)
									{
										ply_next_pos_init(app);
										// The fourth setting enlarges the key display to 120
										// percent, so the code checks its right edge against 470
										// and its bottom edge against 610, pulls it back inside,
										// and passes 9999 for the other axis.
										if (j == 3)
										{
											int keyW = get_sys_image_size(2, 0) * 120 / 100;
											int keyH = get_sys_image_size(2, 1) * 120 / 100;
											if (44 + this.shared_data.key_disp_ofs[0].ofsX + keyW > 470)
											{
												key_pos_chg(426 - keyW, 9999);
											}
											if (340 + this.shared_data.key_disp_ofs[0].ofsY + keyH > 610)
											{
												key_pos_chg(9999, 270 - keyH);
											}
											key_pos_save(app, this.shared_data.key_disp_ofs[0].ofsX, this.shared_data.key_disp_ofs[0].ofsY);
										}
										// Values 2 and 3 are stored as 0 and 1 in slot 42; values
										// 0 and 1 go to slot 62.
										if (j > 1)
										{
											app.sys_save[42] = (sbyte)(j - 2);
										}
										else
										{
											app.sys_save[62] = (sbyte)j;
										}
									}
									else if (getSelOpt(app.selOpt) == 24 || getSelOpt(app.selOpt) == 0)
									{
										app.selSubMnu = 2;
									}
									else if (getSelOpt(app.selOpt) == 14 && j >= (int)(opt_idx_cnt[i] - 1))
									{
										j = 1;
									}
									app.sys_save[(int)sys_sav_tbl[i]] = (sbyte)j;
									// Every changed option is written to the system save at once.
									data_idx_save(app, app.sys_save, 0, 0, 320);
								}
							}
						}
					}
				}
				else if (app.selSubMnu == 1)
				{
					if ((app.joyTrg & 1024L) != 0L || touchAct != 0)
					{
						snd_req_sub(app, 24, 1);
						app.selSubMnu = 0;
						// selAsk 0 confirms: both volumes reset to 50 and are applied. Option 21
						// also resets a fixed set of slots, clears slots 200..243 and resets the
						// key position.
						if (app.selAsk == 0)
						{
							app.sys_save[2] = 50;
							app.sys_save[26] = 50;
							app.sys_save[27] = 0;
							i = 0;
							for (; i < 2; i++)
							{
								snd_vol_chg_idx(i, (int)app.sys_save[(int)sys_sav_tbl[(int)opt_dat_idx[1 + i]]]);
							}
							if (getSelOpt(app.selOpt) == 21)
							{
								app.sys_save[3] = 1;
								app.sys_save[18] = 0;
								app.sys_save[28] = 0;
								app.sys_save[30] = 0;
								app.sys_save[45] = 0;
								app.sys_save[22] = 1;
								app.sys_save[44] = 100;
								app.sys_save[141] = 100;
								app.sys_save[46] = 1;
								app.sys_save[42] = 0;
								app.sys_save[29] = 0;
								app.sys_save[51] = 0;
								app.sys_save[53] = 0;
								app.sys_save[54] = 2;
								app.sys_save[55] = 1;
								app.sys_save[56] = 1;
								app.sys_save[62] = 0;
								app.sys_save[63] = 0;
								app.sys_save[64] = 1;
								app.sys_save[65] = 1;
								app.sys_save[67] = 0;
								app.sys_save[6] = 1;
								i = 200;
								while (i < 244)
								{
									app.sys_save[i] = 0;
									i++;
								}
								key_pos_chg(0, 0);
							}
							data_idx_save(app, app.sys_save, 0, 0, 320);
						}
					}
					else if ((app.joyCnt & 192L) != 0L)
					{
						snd_req_sub(app, 23, 1);
						app.selAsk = (app.selAsk + 1 & 1);
					}
				}
				else if ((app.joyTrg & 1024L) != 0L || touchAct != 0)
				{
					snd_req_sub(app, 24, 1);
					app.selSubMnu = 0;
				}
			}
			// When a flick or slide moves to a new page, the cursor goes to its first row, or to
			// the pending jump target, which is then cleared.
			flickRet = menu_flick_ctrl(app, ref app.selOptSta, gameSystem.OptDispMax);
			if (flickRet != 0)
			{
				if (app.menu_flick_jump_idx >= 0)
				{
					app.selOpt = (app.selOptSta = app.menu_flick_jump_idx);
					app.menu_flick_jump_idx = -1;
				}
				else
				{
					app.selOpt = app.selOptSta;
				}
				app.genCnt = 0;
			}
		}
		else if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0))
		{
			app.sysTim--;
			app.curTim = app.sysTim % 3;
		}
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			// Leaving from the title restores the saved phase and BGM, applies the text speed,
			// copies slot 25 into scr_flg[140], and saves and notifies. The 256 button first sets
			// title_menu_end_flg, or closes an open sub-menu.
			if (app.title_menu_end_flg != 0)
			{
				app.gamPha = app.bk_gamPha;
				bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				sel_ctrl_sub_init(app, 1, app.selSys, 7, 1, 1);
				vib_time_set(app, 99);
				txt_spd_chg(app);
				app.scr_flg[140] = app.sys_save[25];
				app.title_jump = 0;
				data_idx_save(app, app.sys_save, 0, 0, 320);
				requestNotifySaveNow(app, false, true, true);
				app.title_menu_end_flg = 0;
			}
			else if (app.selSubMnu == 0 && (app.joyTrg & 256L) != 0L)
			{
				snd_req_sub(app, 24, 1);
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
			else if (app.selSubMnu != 0 && (app.joyTrg & 256L) != 0L)
			{
				snd_req_sub(app, 24, 1);
				app.selSubMnu = 0;
			}
		}
	}
	
	/// <summary>
	/// Counts the non-null, non-empty strings in the range. A cnt of 0 means strs.Length.
	/// </summary>
	private int getLineStrings(string[] strs, int start = 0, int cnt = 0)
	{
		int lineCnt = 0;
		if (cnt == 0)
		{
			cnt = strs.Length;
		}
		for (int i = start; i < start + cnt; i++)
		{
			if (strs[i] != null)
			{
				if (!strs[i].Equals(string.Empty))
				{
					lineCnt++;
				}
			}
		}
		return lineCnt;
	}
	
	/// <summary>
	/// Returns the top offset that centres line rows of height fsize spaced addY apart within high.
	/// For example, fsize 24, addY 30, 3 lines and high 120 give (120 - (72 + 12)) / 2 = 18.
	/// </summary>
	private int getPosYLineStrings(int fsize, int addY, int line, int high)
	{
		return (high - (fsize * line + (line - 1) * (addY - fsize))) / 2;
	}
}
