/*
 * Runs the skill menu for one frame and shares its state through the fields of `app`. A screen tap
 * or the cursor keys pick an attribute group, a list row or a party slot, and `selSys` records
 * where focus sits: 0 is the group selector, 1 the skill list and 2 the party row. Changing group
 * rebuilds `have_item_list`, either through `use_skill_list_set` or by filling it directly.
 * Confirming an entry outside battle starts a use flow through `item_use_mode` and `mnuFlg`; in
 * battle it stores the skill on the acting character and sets the next `btl_pha`. The draw, return
 * and `menu_narabi_init` handlers set up or leave the screens that this controller drives.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Handles one frame. `chr_no` comes from `scr_hensu[1050 + slot]`, and in battle the slot is
	/// first mapped through `btl_chr_area`.
	/// </summary>
	private void menu_skill_ctrl(gameSystem.GameLib app)
	{
		int sel = 0;
		// 0 means no tap action, 1 means the highlighted row was tapped again and counts as a
		// confirm, and 2 means a different party portrait was tapped.
		int tapAct = 0;
		// Set once a group tab tap has been handled, so the cursor-driven group logic below is
		// skipped for this frame.
		int grpHandled = 0;
		int chr_no;
		if (!app.battle_flg)
		{
			chr_no = (int)app.scr_hensu[1050 + (int)app.show_chr];
		}
		else
		{
			chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.show_chr]];
		}
		int touchRet;
		int show_chr = (int)app.show_chr;
		// While a dialog is open, no input is read.
		if (app.dialogFlg != 0)
		{
			return;
		}
		// Taps are read only when none of the masked `joyCnt` bits are held and `menu_pos_add_x`
		// is zero.
		if ((app.joyCnt & 1225L) == 0L && app.menu_pos_add_x == 0)
		{
			if ((app.joyTrg & 2080768L) != 0L)
			{
				sel = this.get_sc_key_idx(app.joyTrg & 2080768L);
				if (app.selGrp != sel)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.selGrp = (short)sel;
					// The list cursor and the first visible entry go back to 0, so the new list
					// opens at its top.
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					if (!app.battle_flg)
					{
						// Groups below `use_zoku_max` each pass one attribute bit from
						// `use_zoku_tbl`. The next group passes mask -1, with mode 14 here and
						// mode 5 in battle.
						if (app.selGrp < app.use_zoku_max)
						{
							this.use_skill_list_set(app, 1 << (int)app.use_zoku_tbl[app.selGrp], chr_no, 0);
						}
						else if (app.selGrp < app.use_zoku_max + 1)
						{
							this.use_skill_list_set(app, -1, chr_no, 14);
						}
						// With `selMnu` 99, extra tabs follow the attribute groups: type 1 when
						// `scr_hensu[KEY_DIR_6]` is at least 125, and type 2 when
						// `otomon_jewel_soubi_chk` is nonzero. `typeNum` counts them for the
						// selector size.
						if (app.selMnu == 99)
						{
							int typeNum = 0;
							if (app.scr_hensu[gameSystem.KEY_DIR_6] >= 125)
							{
								app.use_skl_type_tbl[typeNum] = 1;
								typeNum++;
							}
							if (this.otomon_jewel_soubi_chk(app, chr_no) != 0)
							{
								app.use_skl_type_tbl[typeNum] = 2;
								typeNum++;
							}
							this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)(app.use_zoku_max + typeNum));
						}
						else
						{
							this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
						}
						// Focus moves to the list only when the list has entries.
						app.selSys = 0;
						if (app.have_item_list_max > 0)
						{
							app.selSys = 1;
						}
					}
					else
					{
						if (app.selGrp < app.use_zoku_max)
						{
							this.use_skill_list_set(app, 1 << (int)app.use_zoku_tbl[app.selGrp], chr_no, 1);
							app.item_show_mode = 2;
						}
						else if (app.selGrp < app.use_zoku_max + 1)
						{
							this.use_skill_list_set(app, -1, chr_no, 5);
							app.item_show_mode = 3;
						}
						else if (app.selGrp >= app.use_zoku_max + 1)
						{
							// Groups after `use_zoku_max + 1` index `use_skl_type_tbl` by their
							// offset. For example, with `use_zoku_max` 4, `selGrp` 6 reads entry
							// 1.
							if (app.use_skl_type_tbl[(int)(app.selGrp - (app.use_zoku_max + 1))] == 0)
							{
								app.have_item_list_max = 0;
								// Type 0 makes a one-entry list. `chr_no` 2 gives skill 115, and
								// `chr_no` 6 or more uses 117 plus `scr_hensu[248 + chr_no - 6]`.
								if (chr_no < 6)
								{
									app.have_item_list[app.have_item_list_max++] = (short)(113 + chr_no);
								}
								else
								{
									app.have_item_list[app.have_item_list_max++] = (short)(117 + (int)app.scr_hensu[248 + (chr_no - 6)]);
								}
								app.item_show_mode = 6;
							}
							else if (app.use_skl_type_tbl[(int)(app.selGrp - (app.use_zoku_max + 1))] == 1)
							{
								app.have_item_list_max = 0;
								// Keeps each `i` from 101 to 112 whose bit `i + 1` is set in the
								// bit field that `sint_bit_get` reads from `scr_hensu` at 602.
								for (int i = 101; i < 113; i++)
								{
									if (this.sint_bit_get(app, app.scr_hensu, 602, 15, i + 1) != 0)
									{
										app.have_item_list[app.have_item_list_max++] = (short)i;
									}
								}
								app.item_show_mode = 2;
							}
							else if (app.use_skl_type_tbl[(int)(app.selGrp - (app.use_zoku_max + 1))] == 2)
							{
								app.have_item_list_max = 0;
								// Scans 57 to 99 and maps each equipped index through
								// `jewel_use_skill[i - 57]`, so that table needs 43 entries.
								for (int i = 57; i < 100; i++)
								{
									if (this.ace_soubi_chk(app, this.btl_tairetu_idx_get(app, chr_no), i) != 0)
									{
										app.have_item_list[app.have_item_list_max++] = this.jewel_use_skill[i - 57];
									}
								}
								app.item_show_mode = 2;
							}
						}
						// Starts at 1 because the slot just after the attribute groups is the mask
						// -1 list. Each enabled type is written at `typeNum - 1`. For example,
						// with `use_zoku_max` 3, flag 89 set and the jewel check nonzero, the
						// table becomes [0, 2] and the selector gets 6 entries.
						int typeNum = 1;
						if (app.scr_flg[89] != 0)
						{
							app.use_skl_type_tbl[typeNum - 1] = 0;
							typeNum++;
						}
						if (app.scr_hensu[gameSystem.KEY_DIR_6] >= 125)
						{
							app.use_skl_type_tbl[typeNum - 1] = 1;
							typeNum++;
						}
						if (this.otomon_jewel_soubi_chk(app, chr_no) != 0)
						{
							app.use_skl_type_tbl[typeNum - 1] = 2;
							typeNum++;
						}
						this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)(app.use_zoku_max + typeNum));
					}
				}
				else if (app.selSys == 0 && app.have_item_list_max > 0)
				{
					app.selSys = 1;
				}
				grpHandled = 1;
			}
			else if ((app.joyTrg & 534773760L) != 0L)
			{
				// The key index minus 7 is the visible row, and adding `itemIdxSta` gives the list
				// index. With a key index of 10 and `itemIdxSta` 8, the result is 11.
				sel = this.get_sc_key_idx(app.joyTrg & 534773760L) - 7 + (int)app.itemIdxSta;
				if (app.itemIdx != sel)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.itemIdx = (short)sel;
				}
				else
				{
					tapAct = 1;
				}
				app.selSys = 1;
			}
			else if (!app.battle_flg && (app.joyTrg & 33822867456L) != 0L)
			{
				// Portrait taps count only outside battle. The key index minus 15 is the party
				// slot, and `tapAct` 2 sends control into the party-row branch below.
				sel = this.get_sc_key_idx(app.joyTrg & 33822867456L) - 15;
				if ((int)app.show_chr != sel)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.show_chr = (sbyte)sel;
					tapAct = 2;
					app.selSys = 1;
				}
			}
		}
		// `gattai_list_flg` switches to the list-only handling at the end of the method.
		if (grpHandled == 0 && !app.gattai_list_flg)
		{
			if (app.selSys == 0 && app.menu_pos_add_x == 0)
			{
				// `sel_ctrl` applies the cursor keys and returns the group that is now selected.
				int grp = (int)this.sel_ctrl(app, true);
				// This branch rebuilds the list the same way as the tap path but does not rebuild
				// `use_skl_type_tbl` or the selector, so it relies on the table built earlier.
				if (grp != (int)app.selGrp)
				{
					app.selGrp = (short)grp;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					if (!app.battle_flg)
					{
						if ((int)app.selGrp < (int)app.use_zoku_max)
						{
							this.use_skill_list_set(app, 1 << (int)app.use_zoku_tbl[(int)app.selGrp], chr_no, 0);
						}
						else if ((int)app.selGrp < (int)(app.use_zoku_max + 1))
						{
							this.use_skill_list_set(app, -1, chr_no, 14);
						}
					}
					else if ((int)app.selGrp < (int)app.use_zoku_max)
					{
						this.use_skill_list_set(app, 1 << (int)app.use_zoku_tbl[(int)app.selGrp], chr_no, 1);
						app.item_show_mode = 2;
					}
					else if ((int)app.selGrp < (int)(app.use_zoku_max + 1))
					{
						this.use_skill_list_set(app, -1, chr_no, 5);
						app.item_show_mode = 3;
					}
					else if (app.selGrp >= app.use_zoku_max + 1)
					{
						if (app.use_skl_type_tbl[(int)(app.selGrp - (app.use_zoku_max + 1))] == 0)
						{
							app.have_item_list_max = 0;
							if (chr_no < 6)
							{
								app.have_item_list[app.have_item_list_max++] = (short)(113 + chr_no);
							}
							else
							{
								app.have_item_list[app.have_item_list_max++] = (short)(117 + (int)app.scr_hensu[248 + (chr_no - 6)]);
							}
							app.item_show_mode = 6;
						}
						else if (app.use_skl_type_tbl[(int)(app.selGrp - (app.use_zoku_max + 1))] == 1)
						{
							app.have_item_list_max = 0;
							for (int i = 101; i < 113; i++)
							{
								if (this.sint_bit_get(app, app.scr_hensu, 602, 15, i + 1) != 0)
								{
									app.have_item_list[app.have_item_list_max++] = (short)i;
								}
							}
							app.item_show_mode = 3;
						}
						else if (app.use_skl_type_tbl[(int)(app.selGrp - (app.use_zoku_max + 1))] == 2)
						{
							app.have_item_list_max = 0;
							for (int i = 57; i < 100; i++)
							{
								if (this.ace_soubi_chk(app, this.btl_tairetu_idx_get(app, chr_no), i) != 0)
								{
									app.have_item_list[app.have_item_list_max++] = this.jewel_use_skill[i - 57];
								}
							}
							app.item_show_mode = 2;
						}
					}
				}
				else if (app.have_item_list_max > 0)
				{
					// Group unchanged and list non-empty: the 1024 or 8 trigger bit enters the
					// list at its first visible entry, and the 1 bit goes to the party row outside
					// battle or to the last visible row in battle.
					if (!app.battle_flg)
					{
						if ((app.joyTrg & 1024L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
						else if ((app.joyTrg & 1L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selSys = 2;
						}
						else if ((app.joyTrg & 8L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
					}
					else if (app.have_item_list_max > 0)
					{
						if ((app.joyTrg & 1024L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
						else if ((app.joyTrg & 1L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selSys = 1;
							if ((int)app.item_show_mode == 6)
							{
								// Mode 6 lists have one column, so the cursor goes to the last
								// entry. Otherwise `itemIdxSta + 6` is the last row of an
								// eight-entry page, stepped back by 2 until it is in range. For
								// example, with `itemIdxSta` 8 and 11 entries, the cursor goes 14,
								// 12, 10.
								app.itemIdx = (short)((int)app.have_item_list_max - 1);
							}
							else
							{
								app.itemIdx = (short)((int)(app.itemIdxSta + 8 - 2));
								while (app.itemIdx >= app.have_item_list_max)
								{
									app.itemIdx -= 2;
								}
							}
						}
						else if ((app.joyTrg & 8L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
					}
				}
				else if (!app.battle_flg && (app.joyTrg & 9L) != 0L)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
					app.selSys = 2;
				}
			}
			else
			{
				// Party-row navigation. It runs only while `menu_pos_add_x` is zero and otherwise
				// falls through to the list handling.
				if (app.selSys == 2 || tapAct == 2)
				{
					if (app.menu_pos_add_x == 0)
					{
						// `leaderNum` is the row width used for wrapping.
						int leaderNum = (int)this.leader_num_get(app);
						if ((app.joyTrg & 1024L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							app.selSys = 0;
						}
						else if ((app.joyTrg & 128L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// Wraps within the row. With `leaderNum` 3, `show_chr` 3 is row 1,
							// column 0, then becomes -1, then 2, and finally slot 5.
							int row = (int)app.show_chr / leaderNum;
							app.show_chr -= (sbyte)(row * leaderNum);
							app.show_chr -= 1;
							if ((int)app.show_chr < 0)
							{
								app.show_chr += (sbyte)leaderNum;
							}
							app.show_chr += (sbyte)(row * leaderNum);
						}
						else if ((app.joyTrg & 64L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							int row = (int)app.show_chr / leaderNum;
							app.show_chr -= (sbyte)(row * leaderNum);
							app.show_chr += 1;
							if ((int)app.show_chr >= leaderNum)
							{
								app.show_chr = 0;
							}
							app.show_chr += (sbyte)(row * leaderNum);
						}
						else if ((app.joyTrg & 1L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// From a slot of 3 or more this moves up by a fixed 3. From the top
							// row it enters the list at its last visible row, or the groups when
							// the list is empty.
							if ((int)app.show_chr >= 3)
							{
								app.show_chr -= 3;
							}
							else if (app.have_item_list_max > 0)
							{
								app.selSys = 1;
								app.itemIdx = (short)((int)(app.itemIdxSta + 8 - 2));
								while (app.itemIdx >= app.have_item_list_max)
								{
									app.itemIdx -= 2;
								}
							}
							else
							{
								app.selSys = 0;
							}
						}
						else if ((app.joyTrg & 8L) != 0L)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
							// Moves down only when the slot below holds a character, that is when
							// its `scr_hensu` entry is not -1; otherwise focus returns to the
							// groups.
							if ((int)app.show_chr < 3 && app.scr_hensu[1050 + (int)app.show_chr + 3] != -1)
							{
								app.show_chr += 3;
							}
							else
							{
								app.selSys = 0;
							}
						}
						// When the character changed, `chr_no` is reloaded and every cursor is
						// reset. The attribute groups, the first group's list, the flick state,
						// the page touch and the selector are then rebuilt in that order, because
						// each step reads the one before it.
						if (show_chr != (int)app.show_chr)
						{
							chr_no = (int)app.scr_hensu[1050 + (int)app.show_chr];
							app.selPos = 0;
							app.selGrp = 0;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.selSubMnu = 0;
							app.sftKeyChg2 = 0;
							this.use_zoku_set(app, chr_no, 2);
							this.use_skill_list_set(app, 1 << (int)app.use_zoku_tbl[0], chr_no, 0);
							this.menu_flick_init(app);
							this.page_window_touch_init(app);
							this.sel_ctrl_init(app, 1, (int)app.selGrp, (int)app.use_zoku_max);
							if (tapAct == 2)
							{
								app.selSys = 0;
								if (app.have_item_list_max > 0)
								{
									app.selSys = 1;
								}
							}
						}
						// Returns so that list input is not also handled in the same frame.
						return;
					}
				}
				// The first index of the last eight-entry page. 20 entries give 16; 16 entries
				// give 16, which equals the count, so 8 is used. An empty list gives -8.
				int work = (int)(app.have_item_list_max / 8 * 8);
				if (work == (int)app.have_item_list_max)
				{
					work -= 8;
				}
				// A result of 0 goes on to the page buttons, while 2 and 3 jump to the first or
				// last page.
				touchRet = this.menu_flick_chk(app, (int)app.itemIdxSta, work);
				if (touchRet == 0)
				{
					// The page count is rounded up, `(count + 7) / 8`. A positive return is a
					// one-based page, and tapping the current page only resets the touch state.
					touchRet = this.page_window_touch_ctrl(app, 480, 184, 28, 36, (app.have_item_list_max + 8 - 1) / 8, (int)(app.itemIdxSta / 8));
					if (touchRet > 0)
					{
						if (touchRet - 1 != (int)app.itemIdxSta / 8)
						{
							this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
							this.menu_flick_set(app, touchRet - 1, (int)app.itemIdxSta, 8, 0);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (touchRet == 2)
				{
					this.menu_flick_set(app, 0, (int)app.itemIdxSta, 8, 1);
				}
				else if (touchRet == 3)
				{
					this.menu_flick_set(app, work / 8, (int)app.itemIdxSta, 8, 1);
				}
				if (touchRet == 0)
				{
					// Confirm comes from the 1024 trigger bit or from a tap action, and only when
					// the list is non-empty.
					if (((app.joyTrg & 1024L) != 0L || tapAct != 0) && app.have_item_list_max > 0)
					{
						app.team_use_mode = 0;
						if (!app.battle_flg)
						{
							// Field use requires `chr_para_get` field 6 above zero and bit 1024 of
							// `scr_hensu[1040 + chr]` clear; otherwise a dialog is shown.
							if (this.chr_para_get(app, (int)app.scr_hensu[1050 + (int)app.show_chr], 6) > 0 && (app.scr_hensu[1040 + (int)app.scr_hensu[1050 + (int)app.show_chr]] & 1024) == 0)
							{
								// The cost check uses `scr_hensu[410 + chr]` as the available
								// points. A nonzero result ends the confirm with no feedback.
								if (this.skill_use_chk(app, (int)app.scr_hensu[1050 + (int)app.show_chr], (int)app.have_item_list[(int)app.itemIdx], app.scr_hensu[410 + (int)app.scr_hensu[1050 + (int)app.show_chr]], 0) == 0)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
									// Skills whose column 9 or 10 is 117 and whose column 8 is 0
									// take the warp flow. It is allowed only when `scr_hensu[257]`
									// is 0 and `scr_hensu[299]` is at most 0.
									if ((this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][9] == 117 || this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][10] == 117) && this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][8] == 0)
									{
										if (app.scr_hensu[257] == 0 && app.scr_hensu[299] <= 0)
										{
											// Sets the `mnuFlg` bit and hands drawing to
											// `menu_skill_draw` through the delegate.
											app.mnuFlg |= 1048576;
											this.menu_item_warp_init(app, new gameSystem.Delegate(this.menu_skill_draw));
											app.item_use_mode = 5;
											app.use_item_num = (int)app.have_item_list[(int)app.itemIdx];
											app.use_item_chr = (int)app.scr_hensu[1050 + (int)app.show_chr];
											app.use_item_wait_cnt = 0;
										}
										else
										{
											app.sftKeyChg = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できませんでした。");
											}
											else
											{
												this.dialog(app, "Cannot use.");
											}
										}
									}
									else
									{
										app.joy_wait = 3L;
										// A team-wide selector sized by `leader_num_get` is used
										// only when column 4 is 0 and either column 3 is 10 or
										// column 9 or 10 is 133. All other skills use a two-entry
										// selector with `item_use_mode` 6.
										if (this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][3] == 10 || this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][9] == 133 || this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][10] == 133)
										{
											if (this.skill_data_tbl[(int)app.have_item_list[(int)app.itemIdx]][4] == 0)
											{
												app.item_use_mode = 5;
												app.selUse = 0;
												this.sel_ctrl_sub_init(app, 1, (int)app.selUse, (int)this.leader_num_get(app), 1, 1);
												app.team_use_mode = 1;
											}
											else
											{
												app.item_use_mode = 6;
												app.selUse = 0;
												this.sel_ctrl_init(app, 1, (int)app.selUse, 2);
											}
										}
										else
										{
											app.item_use_mode = 6;
											app.selUse = 0;
											this.sel_ctrl_init(app, 1, (int)app.selUse, 2);
										}
										// Records the skill and its user for the target step that
										// follows.
										app.use_item_num = (int)app.have_item_list[(int)app.itemIdx];
										app.use_item_chr = (int)app.scr_hensu[1050 + (int)app.show_chr];
										app.mnuFlg |= 8192;
										app.sftKeyChg2 = 0;
										app.show_chr_sel = 0;
										app.not_flip_cnt = 1;
										app.use_item_wait_cnt = 0;
										app.sub_cock_draw_cancel_flg = 1;
									}
								}
							}
							else
							{
								app.dialogFlg = 2;
								if (gameSystem.japan)
								{
									this.dialog(app, "使用できる状態ではありません！");
								}
								else
								{
									this.dialog(app, "Cannot use.");
								}
							}
						}
						else
						{
							int skillNo = (int)app.have_item_list[(int)app.itemIdx];
							// Entries of -1 are ignored.
							if (skillNo != -1)
							{
								// Column 9 value 22 is refused when `living_chr_get` plus
								// `jyogai_chk` equals `btl_ply_max`. Column 9 value 117 needs
								// `btl_esc_flg`.
								if (this.skill_data_tbl[skillNo][9] != 22 || this.living_chr_get(app, 0) + this.jyogai_chk(app, 0) != (int)app.btl_ply_max)
								{
									if (this.skill_data_tbl[skillNo][9] != 117 || app.btl_esc_flg)
									{
										// In battle the user is the head of `btl_act_que_tbl`, not
										// `show_chr`.
										chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]];
										app.skillIdxSta = skillNo;
										// Pushes the current phase onto `ret_btl_pha` before the
										// check. A refusal pops it again, so the stack stays
										// balanced.
										app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
										app.selUse = 0;
										app.btl_com_dat = 2;
										// Cost is checked against SP, except that skills 113 to
										// 154 check BP.
										int usePoint = (int)app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]];
										if (app.skillIdxSta >= 113 && app.skillIdxSta < 155)
										{
											usePoint = (int)app.btl_chr_bp_write[(int)app.btl_act_que_tbl[0]];
										}
										// The skill is accepted when `bcombo_ply_flg` is set or
										// `skill_use_chk` returns 0. While `scr_hensu[317]` is
										// 150, only skill 93 on turn 2, skill 30 on turn 5, or
										// skills 113 to 154 pass.
										if ((app.bcombo_ply_flg || this.skill_use_chk(app, chr_no, app.skillIdxSta, usePoint, 1) == 0) && (app.scr_hensu[317] != 150 || (app.btl_all_trun == 2 && app.skillIdxSta == 93) || (app.btl_all_trun == 5 && app.skillIdxSta == 30) || (app.skillIdxSta >= 113 && app.skillIdxSta < 155)))
										{
											this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
											// Sets bit 4 and the skill number on the acting
											// character before any replacement.
											app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 4;
											app.btl_chr_skill[(int)app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
											// When `koudou_nyuuryoku_idx` is nonzero and
											// `main_koudou_data[0,1]` is 2, `skillIdxSta` is
											// replaced by the result of `gattai_magic_chk`, while
											// `btl_chr_skill` keeps the earlier value.
											if (app.koudou_nyuuryoku_idx != 0 && app.main_koudou_data[0, 1] == 2)
											{
												app.skillIdxSta = this.gattai_magic_chk(app, app.skillIdxSta, app.main_koudou_data[0, 3]);
											}
											app.not_flip_cnt = 1;
											app.sftKeyChg2 = 0;
											app.tag_set_flg = false;
											// Saves the cursor so the list can be restored later.
											app.itemIdxKeep = app.itemIdx;
											app.itemIdxStaKeep = app.itemIdxSta;
											// Column 3 of 10 or 11, with column 4 not 14, leads to
											// phase 6 with `fast_tag_set(0)`. Other skills lead to
											// phase 7 with `fast_tag_set(1)`.
											if ((this.skill_data_tbl[app.skillIdxSta][3] == 10 || this.skill_data_tbl[app.skillIdxSta][3] == 11) && this.skill_data_tbl[app.skillIdxSta][4] != 14)
											{
												app.btl_pha = 6;
												this.fast_tag_set(app, 0);
												this.btl_alpha_pos_reset(app);
											}
											else
											{
												app.btl_pha = 7;
												this.fast_tag_set(app, 1);
											}
											// Remembers that the confirm came from the 1024
											// trigger bit.
											if ((app.joyTrg & 1024L) != 0L)
											{
												app.tap_key_select = true;
											}
										}
										else
										{
											app.ret_btl_pha_idx--;
											app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
										}
									}
								}
							}
						}
					}
					else
					{
						// Keeps the cursor from before the move. If it is unchanged afterwards,
						// the held direction leaves the list.
						work = (int)app.itemIdx;
						if (app.item_show_mode == 6)
						{
							// In single-column mode 6, the cursor call is skipped while holding 8
							// on the last entry or 1 on the first, so the edge-exit below runs.
							if ((app.joyCnt & 8L) == 0L || app.itemIdx != app.have_item_list_max - 1)
							{
								if ((app.joyCnt & 1L) == 0L || app.itemIdx != 0)
								{
									this.item_csr_ctrl3(app, 3, (int)app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta);
								}
							}
						}
						else
						{
							this.item_csr_ctrl3(app, 4, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
						}
						if (work == (int)app.itemIdx)
						{
							// Outside battle, holding 1 goes to the groups and holding 8 goes to
							// the party row. In battle, either bit goes to the groups.
							if (!app.battle_flg)
							{
								if ((app.joyCnt & 1L) != 0L)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									app.selSys = 0;
								}
								else if ((app.joyCnt & 8L) != 0L)
								{
									this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
									if (app.have_item_list_max > 0)
									{
										app.selSys = 2;
									}
									else
									{
										app.selSys = 0;
									}
								}
							}
							else if ((app.joyCnt & 9L) != 0L)
							{
								this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
								app.selSys = 0;
							}
						}
					}
				}
				work = (int)app.itemIdxSta;
				// `menu_flick_ctrl` moves `itemIdxSta` by reference and returns nonzero when it
				// moved.
				touchRet = this.menu_flick_ctrl(app, ref app.itemIdxSta, 8);
				if (touchRet != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.itemIdxSta = (short)app.menu_flick_jump_idx;
						app.itemIdx = app.itemIdxSta;
						if (app.menu_flick_jump_csr >= 0)
						{
							app.itemIdx = (short)app.menu_flick_jump_csr;
						}
						// Set back to -1 so the jump is not applied again.
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}
					else
					{
						// The cursor shifts by the same amount as the top. For example, when the
						// top goes from 0 to 8, a cursor at 3 goes to 11. It is then clamped to
						// the last entry.
						app.itemIdx = (short)(app.itemIdx + app.itemIdxSta - work);
					}
					if (app.itemIdx >= app.have_item_list_max)
					{
						app.itemIdx = (short)(app.have_item_list_max - 1);
					}
				}
			}
		}
		else if (app.gattai_list_flg)
		{
			int work = (int)(app.have_item_list_max / 8 * 8);
			if (work == (int)app.have_item_list_max)
			{
				work -= 8;
			}
			touchRet = this.menu_flick_chk(app, (int)app.itemIdxSta, work);
			if (touchRet == 0)
			{
				touchRet = this.page_window_touch_ctrl(app, 480, 184, 28, 36, (app.have_item_list_max + 8 - 1) / 8, (int)(app.itemIdxSta / 8));
				if (touchRet > 0)
				{
					if (touchRet - 1 != (int)app.itemIdxSta / 8)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
						this.menu_flick_set(app, touchRet - 1, (int)app.itemIdxSta, 8, 0);
					}
					else
					{
						this.page_window_touch_init(app);
					}
				}
			}
			else if (touchRet == 2)
			{
				this.menu_flick_set(app, 0, (int)app.itemIdxSta, 8, 1);
			}
			else if (touchRet == 3)
			{
				this.menu_flick_set(app, work / 8, (int)app.itemIdxSta, 8, 1);
			}
			if (touchRet == 0)
			{
				this.item_csr_ctrl3(app, 4, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
			}
			work = (int)app.itemIdxSta;
			touchRet = this.menu_flick_ctrl(app, ref app.itemIdxSta, 8);
			if (touchRet == 0)
			{
				return;
			}
			if (app.menu_flick_jump_idx >= 0)
			{
				app.itemIdxSta = (short)app.menu_flick_jump_idx;
				app.itemIdx = app.itemIdxSta;
				if (app.menu_flick_jump_csr >= 0)
				{
					app.itemIdx = (short)app.menu_flick_jump_csr;
				}
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}
			else
			{
				app.itemIdx = (short)(app.itemIdx + app.itemIdxSta - work);
			}
			if (app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx = (short)(app.have_item_list_max - 1);
			}
		}
	}

	/// <summary>
	/// Draws with `KEY_DIR_3` for the gattai list and with 0 otherwise.
	/// </summary>
	private void menu_skill_draw(gameSystem.GameLib app)
	{
		if (app.gattai_list_flg)
		{
			this.chr_skill_draw(app, gameSystem.KEY_DIR_3);
			return;
		}
		this.chr_skill_draw(app, 0);
	}

	private void menu_skill_ret(gameSystem.GameLib app)
	{
		// From the groups or the list, back toggles focus: 0 becomes 2 and 1 becomes 0. From the
		// party row, on a tap return or in the gattai list, the menu closes instead.
		if (app.selSys != 2 && !this.isTapReturn() && !app.gattai_list_flg)
		{
			if (app.selSys == 0)
			{
				app.selSys = 2;
				return;
			}
			app.selSys = 0;
			return;
		}
		else
		{
			app.selSys = 0;
			if (app.gattai_list_flg)
			{
				app.selSys = 2;
			}
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 0;
			if (!app.gattai_list_flg)
			{
				// Restores the parent selector at `selMnu` with 10 entries. The gattai list
				// instead returns to menu 7 with `selSys` 2.
				this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
			}
			else
			{
				app.item_csr_mode = 0;
				app.gattai_list_flg = false;
				app.selMnu = 7;
				this.sel_ctrl_sub_init(app, 2, (int)app.selSys, 7, 4, 1);
			}
			this.kill_menu();
			return;
		}
	}

	/// <summary>
	/// Resets the selection state, runs `narabi_chk`, and sizes the selector by `tairetu_num_get`.
	/// `selSubPos` is read from `scr_hensu[538 + chr]` for slot 0.
	/// </summary>
	private void menu_narabi_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.selCurPos = -1;
		app.selPos = (app.selPosIdxX = (app.selPosIdxY = 0));
		app.selOdr = 0;
		app.selAsk = 0;
		this.narabi_chk(app);
		app.character_max = (sbyte)this.tairetu_num_get(app);
		this.sel_ctrl_sub_init(app, 2, 0, (int)app.character_max, 1, 0);
		app.selSubPos = app.scr_hensu[538 + (int)app.scr_hensu[1050 + (int)app.selPos]];
	}


	/// <summary>
	/// Maps jewel indexes 57 to 99, offset by 57, to skill numbers, so it needs 43 entries.
	/// </summary>
	private short[] jewel_use_skill;

}
