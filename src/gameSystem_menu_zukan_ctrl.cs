/*
 * Runs the monster book and the buddy book menu: menu_zukan_init builds the row list (headings,
 * entries and -1 blanks) into have_item_list, with names in menu_one_page_data and new marks in
 * shop_buy_num_list, then registers menu_zukan_ctrl to run each frame. menu_zukan_ctrl moves a
 * six-row cursor, swaps the preview model after a short delay, and runs the search, heading and
 * jump buttons. Once a buddy entry is confirmed (selUse 1), it assigns that buddy to a party slot,
 * places it at a spot, or dispatches it for coins. Each monster has two bits in the scr_flg range
 * that byte_bit_get reads at 1331: bit 2n lists it, and bit 2n+1 marks it as viewed in the book.
 */
using UnityEngine;
public partial class gameSystem {
		/// <summary>
		/// Image pattern for buddy 36's extra picture, passed to image_ptn_set_name_png when its
		/// preview loads.
		/// </summary>
		private short[] bup12_ptn;
		/// <summary>
		/// Image pattern for buddy 37's extra picture, used the same way.
		/// </summary>
		private short[] bup13_ptn;
		// The monster book's order (Japanese): a heading marker -2 - n (zukan_kasira_str[n]) for
		// each kana row, each followed by that row's monsters in kana order; the shipped ones are
		// the archer (19), the undead knight (20) and the snowman (24). Every row is listed, as the
		// book's searches pull the page start to 6 rows before the end (menu_zukan_ctrl). The
		// English book sorts the monsters by initial and inserts its own headings (menu_zukan_init).
		private short[] mon_zukan_narabi_tbl = { -2, 19, 20, -3, -4, 24, -5, -6, -7, -8, -9, -10, -11 };
		// Positions of the Japanese headings in mon_zukan_narabi_tbl.
		private short[] mon_zukan_atama_tbl = { 0, 3, 4, 6, 7, 8, 9, 10, 11, 12 };
		// The buddy book's order: buddy numbers (otomon_name), the two a new game names.
		private short[] otomon_zukan_narabi_tbl = { 0, 1 };
		// The book's camera: x, y, z, rotation x, y, z, field of view (row 0; gameSystem_menu_farm_draw.cs takes z, the
		// rotation and the field of view from it for the model view).
		private float[,] zukan_cam_tbl = { { 0f, 1f, -6f, 5f, 0f, 0f, 30f } };
		// The camera's x, y by monster model number (monster_dat_tbl column 0, low byte): the
		// shipped models 0-2.
		private float[,] zukan_mon_cam_tbl = { { 0f, 1f }, { 0f, 1f }, { 0f, 1f } };
		// A monster model's x, y scale in the book, by model number.
		private float[,] mon_zukan_scale_tbl = { { 1.5f, 1.5f }, { 1.5f, 1.5f }, { 1.5f, 1.5f } };
		// A buddy's element (-1 none), HP, MP and four stats as percentages of its partner's
		// (otomon_para_get), its rank in half stars, and six skills (-1 none): buddies 0 and 1; the
		// others of the 38 the records keep (game_data_init), none shipped, are zero rows.
		private short[][] otomon_para_tbl = {
			new short[] { -1, 50, 50, 50, 50, 50, 50, 2, -1, -1, -1, -1, -1, -1 },
			new short[] { -1, 50, 50, 50, 50, 50, 50, 2, -1, -1, -1, -1, -1, -1 },
			new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
			new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
			new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14],
			new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14], new short[14] };
		/// <summary>
		/// Base coin payout of a dispatch, indexed by (rank in half stars - 1) / 2, so half stars
		/// 1-2 use entry 0 and 3-4 use entry 1.
		/// </summary>
		private short[] otomon_get_gcoin_tbl;
		// English monster names beside monster_name_tbl; only the monsters the battles meet
		// (monster_group_tbl) have one.
		private static readonly string[] e_monster_name_tbl = {
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
			"Archer", "Undead Knight", "", "", "", "Snowman" };
		/// <summary>
		/// Resets the cursor and selection state, builds the working order tables for the current
		/// language, fills the row list and registers the menu; menu_zukan_ctrl indexes the lists
		/// filled here, so this must run first.
		/// </summary>
		private void menu_zukan_init(GameLib app) {
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.have_item_list_max = 0;
			app.genCnt = 0;
			app.selAsk = 0;
			app.selGrp = 0;
			app.selUse = 0;
			app.selOdr = 0;
			app.zukan_draw_chg_time = 0;
			this.mon_zukan_narabi_tbl_w = null;
			this.mon_zukan_narabi_tbl_w_len = 0;
			// Sized for every entry. The Japanese pass copies all of them, headings included,
			// while the English pass keeps only monster numbers (>= 0) and drops the Japanese
			// headings.
			this.mon_zukan_narabi_tbl_w = new short[mon_zukan_narabi_tbl.Length];
			int count = 0;
			for (int i = 0; i < mon_zukan_narabi_tbl.Length; i++) {
				if (gameSystem.japan) {
					this.mon_zukan_narabi_tbl_w[count] = mon_zukan_narabi_tbl[i];
					count++;
				} else if (mon_zukan_narabi_tbl[i] >= 0) {
					this.mon_zukan_narabi_tbl_w[count] = mon_zukan_narabi_tbl[i];
					count++;
				}
			}
			this.mon_zukan_narabi_tbl_w_len = count;
			// The English list is trimmed to its monsters, so the sort below sees none of the
			// leftover zero slots.
			if (!gameSystem.japan) {
				short[] destinationArray = new short[this.mon_zukan_narabi_tbl_w_len];
				System.Array.Copy(this.mon_zukan_narabi_tbl_w, 0, destinationArray, 0, this.mon_zukan_narabi_tbl_w_len);
				this.mon_zukan_narabi_tbl_w = null;
				this.mon_zukan_narabi_tbl_w = destinationArray;
			}
			count = this.mon_zukan_narabi_tbl_w_len;
			this.mon_zukan_atama_tbl_w = null;
			this.mon_zukan_atama_tbl_w_len = 0;
			if (gameSystem.japan) {
				this.mon_zukan_atama_tbl_w = new short[mon_zukan_atama_tbl.Length];
				count = 0;
				for (int i = 0; i < mon_zukan_atama_tbl.Length; i++) {
					this.mon_zukan_atama_tbl_w[count] = mon_zukan_atama_tbl[i];
					count++;
				}
				this.mon_zukan_atama_tbl_w_len = count;
			} else {
				System.Collections.Generic.List<short> list = new System.Collections.Generic.List<short>();
				// Sorts the monsters by the first letter of their English name only. Array.Sort is
				// not stable, so names that share an initial may come out in any order. A monster
				// with an empty English name sorts as the empty string, ahead of every lettered
				// one.
				System.Array.Sort<short>(this.mon_zukan_narabi_tbl_w, delegate(short left, short right) {
					if (left >= count && right >= count) {
						return 0;
					} else {
						int result;
						if (gameSystem.japan) {
							result = gameSystem.monster_name_tbl[(int)left].CompareTo(gameSystem.monster_name_tbl[(int)right]);
						} else {
							string leftInitial = string.Empty;
							string rightInitial = string.Empty;
							if (gameSystem.e_monster_name_tbl[(int)left] != string.Empty) {
								leftInitial = gameSystem.e_monster_name_tbl[(int)left].Substring(0, 1);
							}
							if (gameSystem.e_monster_name_tbl[(int)right] != string.Empty) {
								rightInitial = gameSystem.e_monster_name_tbl[(int)right].Substring(0, 1);
							}
							result = leftInitial.CompareTo(rightInitial);
						}
						return result;
					}
				});
				// Walks the sorted list and, at each change of initial that chk_name_idx
				// recognises (-1 is skipped), records the row as a heading position. It then calls
				// name_insert with that row, the initial's index and the current length. The
				// length grows by one each time, so the loop bound follows the lengthening list.
				int prevNameIdx = -1;
				int listLen = count;
				for (int i = 0; i < listLen; i++) {
					int nameIdx = this.chk_name_idx(gameSystem.e_monster_name_tbl[(int)this.mon_zukan_narabi_tbl_w[i]].Substring(0, 1));
					if (nameIdx != -1 && nameIdx != prevNameIdx) {
						list.Add((short)i);
						prevNameIdx = nameIdx;
						this.name_insert(i, nameIdx, listLen);
						listLen++;
					}
				}
				count = listLen;
				this.mon_zukan_atama_tbl_w = list.ToArray();
				this.mon_zukan_atama_tbl_w_len = this.mon_zukan_atama_tbl_w.Length;
				list = null;
			}
			// The English length now counts the inserted headings.
			if (!gameSystem.japan) {
				this.mon_zukan_narabi_tbl_w_len = count;
			}
			this.otomon_zukan_narabi_tbl_w = null;
			this.otomon_zukan_narabi_tbl_w_len = 0;
			this.otomon_zukan_narabi_tbl_w = new short[otomon_zukan_narabi_tbl.Length];
			count = 0;
			for (int i = 0; i < otomon_zukan_narabi_tbl.Length; i++) {
				if (gameSystem.japan) {
					this.otomon_zukan_narabi_tbl_w[count] = otomon_zukan_narabi_tbl[i];
					count++;
				} else {
					this.otomon_zukan_narabi_tbl_w[count] = otomon_zukan_narabi_tbl[i];
					count++;
				}
			}
			this.otomon_zukan_narabi_tbl_w_len = count;
			// A starting value of 0-9 taken from the clock's seconds, one behind its last digit:
			// second 30 gives -1, which wraps to 9, and second 47 gives 6.
			app.genCnt2 = System.DateTime.Now.Second % 10 - 1;
			if (app.genCnt2 < 0) {
				app.genCnt2 += 10;
			}
			app.genFlg2 = 0;
			// Clears the four group slots; only slot 0 is filled later, with the entry under the
			// cursor.
			for (int i = 0; i < 4; i++) {
				app.now_monster_group_tbl[i] = -1;
			}
			if (app.otomon_zukan_flg) {
				count = this.otomon_zukan_narabi_tbl_w_len;
				// When a buddy is already placed at the chosen spot (menu 8, not dispatching), a
				// 9999 row is added first. Confirming that row takes the buddy off, in the 9999
				// branch at the top of menu_zukan_ctrl.
				if (app.selMnu == 8 && app.scr_hensu[3536 + app.selCurPos] > 0 && !app.otomon_haken_flg) {
					short[] itemList = app.have_item_list;
					short oldMax;
					app.have_item_list_max = (short)((oldMax = app.have_item_list_max) + 1);
					itemList[(int)oldMax] = 9999;
				}
			} else {
				count = this.mon_zukan_narabi_tbl_w.Length;
			}
			app.zukan_page_ofs = 0;
			// Every pass adds one row, so the list keeps the book's order. A buddy not yet
			// obtained (its scr_hensu value from 3591 is zero), or a monster whose listing bit is
			// clear, stays a -1 blank row with no name.
			for (int j = 0; j < count; j++) {
				app.have_item_list[(int)app.have_item_list_max] = -1;
				app.shop_buy_num_list[(int)app.have_item_list_max] = 0;
				if (app.otomon_zukan_flg) {
					if (this.otomon_zukan_narabi_tbl_w[j] >= 0) {
						if (app.scr_hensu[3591 + (int)this.otomon_zukan_narabi_tbl_w[j]] != 0) {
							app.have_item_list[(int)app.have_item_list_max] = this.otomon_zukan_narabi_tbl_w[j];
							if (gameSystem.japan) {
								app.menu_one_page_data[(int)app.have_item_list_max] = this.get_pname_chg(app, this.otomon_name[(int)this.otomon_zukan_narabi_tbl_w[j]]);
							} else {
								app.menu_one_page_data[(int)app.have_item_list_max] = this.get_pname_chg(app, this.e_otomon_name[(int)this.otomon_zukan_narabi_tbl_w[j]]);
							}
						}
					} else {
						app.have_item_list[(int)app.have_item_list_max] = this.otomon_zukan_narabi_tbl_w[j];
					}
				} else {
					// With item 349 not held, the list stops at the -13 marker, and zukan_page_ofs
					// 1 tells the heading jump to leave out the last heading.
					if (this.mon_zukan_narabi_tbl_w[j] == -13 && this.get_have_item_num(app, 349, 0) == 0) {
						app.zukan_page_ofs = 1;
						break;
					}
					// Headings (below -1) are always listed; monsters are listed only when their
					// listing bit (2n) is set.
					if (this.mon_zukan_narabi_tbl_w[j] < -1 || this.byte_bit_get(app, app.scr_flg, 1331, 100, (int)this.mon_zukan_narabi_tbl_w[j] << 1) != 0) {
						app.have_item_list[(int)app.have_item_list_max] = this.mon_zukan_narabi_tbl_w[j];
						if (this.mon_zukan_narabi_tbl_w[j] > -1) {
							if (gameSystem.japan) {
								app.menu_one_page_data[(int)app.have_item_list_max] = this.get_pname_chg(app, gameSystem.monster_name_tbl[(int)this.mon_zukan_narabi_tbl_w[j]]);
							} else {
								app.menu_one_page_data[(int)app.have_item_list_max] = this.get_pname_chg(app, gameSystem.e_monster_name_tbl[(int)this.mon_zukan_narabi_tbl_w[j]]);
							}
							// A clear viewed bit (2n+1) marks the row as new in shop_buy_num_list;
							// the search button looks for these marks.
							if (this.byte_bit_get(app, app.scr_flg, 1331, 100, ((int)this.mon_zukan_narabi_tbl_w[j] << 1) + 1) == 0) {
								app.shop_buy_num_list[(int)app.have_item_list_max] = 1;
							}
						}
					}
				}
				app.have_item_list_max += 1;
			}
			// A drag list over all rows with six visible, starting at the saved page start.
			this.drag_button_init(0, 1, 373, 61, (int)app.have_item_list_max, 6, 1, (int)app.itemIdxSta);
			app.sub_cock_draw_cancel_flg = 1;
			int camIdx = 0;
			// The book's camera starts from row 0; the monster book later replaces its x and y for
			// each model.
			this._cam = new Vector3(this.zukan_cam_tbl[camIdx, 0], this.zukan_cam_tbl[camIdx, 1], this.zukan_cam_tbl[camIdx, 2]);
			this._rot = Quaternion.Euler(this.zukan_cam_tbl[camIdx, 3], this.zukan_cam_tbl[camIdx, 4], this.zukan_cam_tbl[camIdx, 5]);
			this.field_of_view = this.zukan_cam_tbl[camIdx, 6];
			// Only the buddy book loads a first preview here. The monster book shows no model
			// until the cursor moves and the genCnt delay runs out.
			if (app.otomon_zukan_flg && app.have_item_list[(int)app.itemIdx] >= 0 && app.have_item_list[(int)app.itemIdx] != 9999) {
				float scaleX = -1.5f;
				float scaleY = 1.5f;
				// A value of 2 in column 1 of monster_dat_tbl row 0 gives a smaller preview that
				// is still mirrored.
				if (app.monster_dat_tbl[0][1] == 2) {
					scaleX = -1.3f;
					scaleY = 1.2f;
				}
				this.otomon_img_get(app, (int)app.have_item_list[(int)app.itemIdx], 0, scaleX, scaleY, 1f, 0);
			}
			// From here menu_zukan_ctrl runs each frame, menu_zukan_draw draws, and menu_zukan_ret
			// closes the menu.
			this.add_menu(new gameSystem.Delegate(this.menu_zukan_ctrl), new gameSystem.Delegate(this.menu_zukan_draw), new gameSystem.Delegate(this.menu_zukan_ret));
			this.waitZukanSearch = 0;
		}
		/// <summary>
		/// Per-frame input handler. With selUse 0 it browses the list: selGrp 0 is the list and 1
		/// is the row of action buttons, chosen by selAsk 0-2. With selUse 1 it asks a buddy
		/// question answered by selOdr 0 or 1. A placement chosen in the question is finished on
		/// the next call, through otomon_otachidai_set_flg.
		/// </summary>
		private void menu_zukan_ctrl(GameLib app) {
			bool keyPressed = false;
			int cursorOfs = 0;
			int selectPressed = 0;
			// Second half of placing a buddy at a spot, after the question step deleted the old
			// image and set this flag. A normal row stores buddy + 1 at 3536 + spot (so 0 means
			// empty) and loads its image into slot spot + 1. The 9999 row names the buddy stored
			// there, then marks the spot -1. Either way the spot's coin value at 3548 is cleared
			// and the menu closes.
			if (app.otomon_otachidai_set_flg) {
				app.otomon_otachidai_set_flg = false;
				if (app.have_item_list[(int)app.itemIdx] != 9999) {
					app.scr_hensu[3536 + (int)app.selCurPos] = (short)((int)app.have_item_list[(int)app.itemIdx] + 1);
					if (gameSystem.japan) {
						this.dialog(app, app.menu_one_page_data[(int)app.itemIdx] + "\u3000を配置した！");
					} else {
						this.dialog(app, app.menu_one_page_data[(int)app.itemIdx] + " set!");
					}
					this.otomon_img_get(app, (int)(app.scr_hensu[3536 + (int)app.selCurPos] - 1), 0, 1f, 1f, 1f, (int)(app.selCurPos + 1));
				} else {
					if (gameSystem.japan) {
						this.dialog(app, this.otomon_name[(int)(app.scr_hensu[3536 + (int)app.selCurPos] - 1)] + "\u3000を配置から外した。");
					} else {
						this.dialog(app, this.e_otomon_name[(int)(app.scr_hensu[3536 + (int)app.selCurPos] - 1)] + " removed!");
					}
					app.scr_hensu[3536 + (int)app.selCurPos] = -1;
				}
				app.scr_hensu[3548 + (int)app.selCurPos] = 0;
				this.menu_zukan_ret(app);
				return;
			}
			// While an effect plays, only the effect advances; once it reports bit 128, the flag
			// is cleared and input resumes on the next frame.
			if (app.efe_draw_flg != 0) {
				this.disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 128) != 0) {
					app.efe_draw_flg = 0;
				}
				return;
			}
			// Once a jump has started in the monster book, input is ignored.
			if (!app.otomon_zukan_flg && app.zukan_jump_flg != 0) {
				return;
			}
			if (app.selUse == 0) {
				// A shortcut button press, taken only when none of the 1225 buttons is held, picks
				// an action button directly (its key index minus 6) and acts as pressing it.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 7340032L) != 0L) {
					app.selAsk = this.get_sc_key_idx(app.joyTrg & 7340032L) - 6;
					keyPressed = true;
				}
				if ((app.joyTrg & 1024L) != 0L) {
					selectPressed = 1;
				}
				// The previous cursor, compared below to see whether the preview must change.
				int itemIdx = (int)app.itemIdx;
				// Analog paging moves the page start and keeps the cursor at the same row within
				// the page: cursor 8 with start 5 is offset 3, so a new start of 9 puts the cursor
				// at 12.
				if ((app.joy & 4503599627370496L) != 0L && this.drag_button_stat_chk(0) == 0) {
					cursorOfs = (int)(app.itemIdx - app.itemIdxSta);
					this.analog_item_start_idx_move(app, 2, 228, 264, 74, 0, (int)app.have_item_list_max, 6, 1, ref app.itemIdxSta);
					app.itemIdx = (short)((int)app.itemIdxSta + cursorOfs);
					this.drag_button_idx_chk(0, (int)app.itemIdxSta);
				} else {
					app.itemIdx = (short)this.item_list_ctrl(app, (int)app.itemIdx, (int)app.itemIdxSta, 0, 6, 0);
				}
				// item_csr_ctrl gets the input only when the list control left the cursor where it
				// was, no drag is running, the list has focus and none of the 192 buttons is held.
				if (itemIdx == (int)app.itemIdx && this.drag_button_stat_chk(0) == 0 && app.selGrp == 0 && (app.joy & 192L) == 0L) {
					this.item_csr_ctrl(app, 6, (int)app.have_item_list_max, 1, true);
					this.drag_button_idx_chk(0, (int)app.itemIdxSta);
				}
				// Nothing below runs during a drag, and a pending preview load is cancelled by the
				// final else.
				if (this.drag_button_stat_chk(0) == 0) {
					if (itemIdx != (int)app.itemIdx) {
						if (app.otomon_zukan_flg) {
							this.otomon_img_del(app, 0);
						} else {
							this.zukan_mon_img_del(app, 0);
						}
						// A real entry (not a heading, blank or 9999) is set as group 0 through
						// monster_set, and its model loads five frames later via genCnt. Its
						// viewed bit is set here, but shop_buy_num_list keeps the new mark until
						// the next init.
						if (app.have_item_list[(int)app.itemIdx] > -1 && app.have_item_list[(int)app.itemIdx] != 9999) {
							app.now_monster_group_tbl[0] = (int)app.have_item_list[(int)app.itemIdx];
							this.monster_set(app, -1);
							app.genCnt = 5;
							if (this.byte_bit_get(app, app.scr_flg, 1331, 100, ((int)app.have_item_list[(int)app.itemIdx] << 1) + 1) == 0) {
								this.byte_bit_set(app, app.scr_flg, 1331, 100, ((int)app.have_item_list[(int)app.itemIdx] << 1) + 1, 1);
							}
						} else {
							app.genCnt = 0;
						}
					} else if (app.selGrp == 0 && (app.joyTrg & 1024L) != 0L) {
						// Confirm on the list. In the buddy book, the 9999 row, or a buddy for
						// which otomon_use_chk returns 0, opens the question (selUse 1). In the
						// monster book, a listed monster whose monster_dat_tbl column 5 is not -1
						// starts a jump.
						if (app.have_item_list[(int)app.itemIdx] >= 0) {
							if (app.otomon_zukan_flg) {
								if (app.have_item_list[(int)app.itemIdx] == 9999 || this.otomon_use_chk(app, (int)app.have_item_list[(int)app.itemIdx], 1) == 0) {
									this.snd_req_sub(app, 24, 1);
									app.selUse = 1;
									app.selOdr = 0;
								}
							} else if (app.have_item_list[(int)app.itemIdx] > -1 && this.byte_bit_get(app, app.scr_flg, 1331, 100, (int)app.have_item_list[(int)app.itemIdx] << 1) != 0 && app.monster_dat_tbl[0][5] != -1) {
								this.snd_req_sub(app, 24, 1);
								// zukan_jump_flg stores column 2 of that seisoku_point_tbl row
								// plus 1, so even a 0 there gives a nonzero flag; world_data_init
								// then starts the jump.
								app.zukan_jump_flg = (byte)(1 + (int)this.seisoku_point_tbl[(int)app.monster_dat_tbl[0][5], 2]);
								app.genFlg = 0;
								this.world_data_init(app);
							}
						}
					} else if (keyPressed || (app.selGrp != 0 && selectPressed != 0 && (app.joyTrg & 1024L) != 0L)) {
						// Button 0: the buddy book opens the stats screen, and the monster book
						// searches for the next new row.
						if (app.selAsk == 0) {
							if (app.otomon_zukan_flg) {
								if (app.have_item_list[(int)app.itemIdx] >= 0 && app.have_item_list[(int)app.itemIdx] != 9999) {
									this.snd_req_sub(app, 24, 1);
									this.menu_stat_skill_init(app);
								}
							} else {
								this.snd_req_sub(app, 24, 1);
								int found = 0;
								// Searches forward from the row after the cursor, then wraps from
								// row 0 up to the cursor; the cursor's own row is not checked.
								int idx = (int)(app.itemIdx + 1);
								while (idx < (int)app.have_item_list_max && app.shop_buy_num_list[idx] == 0) {
									idx++;
								}
								if (idx < (int)app.have_item_list_max) {
									found = 1;
								}
								if (found == 0) {
									idx = 0;
									while (idx < (int)app.itemIdx && app.shop_buy_num_list[idx] == 0) {
										idx++;
									}
									if (idx < (int)app.itemIdx) {
										found = 1;
									}
								}
								if (found != 0) {
									app.itemIdx = (short)idx;
									app.itemIdxSta = app.itemIdx;
									// The page start follows the found row but is pulled back so
									// six rows fill the page: with 20 rows, row 17 gives a start
									// of 14.
									if (app.itemIdxSta + 6 > (int)app.have_item_list_max) {
										app.itemIdxSta = (short)((int)app.have_item_list_max - 6);
									}
									this.drag_button_idx_chk(0, (int)app.itemIdxSta);
									app.not_flip_cnt = 1;
									if (app.otomon_zukan_flg) {
										this.otomon_img_del(app, 0);
									} else {
										this.zukan_mon_img_del(app, 0);
									}
									// The found row's model loads the same way as on a cursor
									// move, five frames later.
									if (app.have_item_list[(int)app.itemIdx] > -1 && app.have_item_list[(int)app.itemIdx] != 9999) {
										app.now_monster_group_tbl[0] = (int)app.have_item_list[(int)app.itemIdx];
										this.monster_set(app, -1);
										app.genCnt = 5;
										if (this.byte_bit_get(app, app.scr_flg, 1331, 100, ((int)app.have_item_list[(int)app.itemIdx] << 1) + 1) == 0) {
											this.byte_bit_set(app, app.scr_flg, 1331, 100, ((int)app.have_item_list[(int)app.itemIdx] << 1) + 1, 1);
										}
									}
								}
							}
						} else if (app.selAsk == 1) {
							this.snd_req_sub(app, 24, 1);
							if (app.otomon_zukan_flg) {
								this.otomon_img_del(app, 0);
							} else {
								this.zukan_mon_img_del(app, 0);
							}
							// Button 1 jumps to the first heading after the cursor, wrapping to
							// heading 0 past the last one; with zukan_page_ofs 1, the last
							// recorded heading is left out. For example, with headings at 0, 3 and
							// 4, cursor 3 goes to 4, and cursor 4 or later goes to 0.
							int headCount = this.mon_zukan_atama_tbl_w_len - (int)app.zukan_page_ofs;
							int headIdx = 0;
							while (headIdx < headCount && (int)app.itemIdx >= (int)this.mon_zukan_atama_tbl_w[headIdx]) {
								headIdx++;
							}
							if (headIdx == headCount) {
								headIdx = 0;
							}
							app.itemIdx = (short)this.mon_zukan_atama_tbl_w[headIdx];
							app.itemIdxSta = app.itemIdx;
							if (app.itemIdxSta + 6 > (int)app.have_item_list_max) {
								app.itemIdxSta = (short)((int)app.have_item_list_max - 6);
							}
							this.drag_button_idx_chk(0, (int)app.itemIdxSta);
							app.not_flip_cnt = 1;
						} else if (app.have_item_list[(int)app.itemIdx] > -1 && this.byte_bit_get(app, app.scr_flg, 1331, 100, (int)app.have_item_list[(int)app.itemIdx] << 1) != 0 && app.monster_dat_tbl[0][5] != -1) {
							this.snd_req_sub(app, 24, 1);
							app.zukan_jump_flg = (byte)(1 + (int)this.seisoku_point_tbl[(int)app.monster_dat_tbl[0][5], 2]);
							app.genFlg = 0;
							this.world_data_init(app);
						}
					} else if (app.selGrp == 0) {
						if (app.otomon_zukan_flg) {
							if (app.have_item_list[(int)app.itemIdx] >= 0 && app.have_item_list[(int)app.itemIdx] != 9999 && (app.joyTrg & 192L) != 0L) {
								app.selGrp = 1;
								app.selAsk = 0;
								this.snd_req_sub(app, 23, 1);
							}
						} else if ((app.joyTrg & 128L) != 0L) {
							app.selGrp = 1;
							app.selAsk = 2;
							this.snd_req_sub(app, 23, 1);
						} else if ((app.joyTrg & 64L) != 0L) {
							app.selGrp = 1;
							app.selAsk = 0;
							this.snd_req_sub(app, 23, 1);
						}
					} else if (app.otomon_zukan_flg) {
						if ((app.joyTrg & 192L) != 0L) {
							app.selGrp = 0;
							app.selAsk = 0;
							this.snd_req_sub(app, 23, 1);
						}
					} else if ((app.joyTrg & 128L) != 0L) {
						if (app.selAsk == 0) {
							app.selGrp = 0;
						} else {
							app.selAsk -= 1;
						}
						this.snd_req_sub(app, 23, 1);
					} else if ((app.joyTrg & 64L) != 0L) {
						if (app.selAsk == 2) {
							app.selGrp = 0;
						} else {
							app.selAsk += 1;
						}
						this.snd_req_sub(app, 23, 1);
					}
				} else {
					app.genCnt = 0;
				}
				// Preview delay: the model loads on the frame genCnt reaches 0. Each cursor move
				// resets genCnt to 5, so fast scrolling loads nothing until the cursor rests.
				if (app.genCnt != 0) {
					app.genCnt -= 1;
					if (app.genCnt == 0) {
						float scaleX = -1.5f;
						float scaleY = 1.5f;
						if (app.monster_dat_tbl[0][1] == 2) {
							scaleX = -1.3f;
							scaleY = 1.2f;
						}
						if (app.otomon_zukan_flg) {
							if (app.have_item_list[(int)app.itemIdx] >= 0 && app.have_item_list[(int)app.itemIdx] != 9999) {
								this.otomon_img_get(app, (int)app.have_item_list[(int)app.itemIdx], 0, scaleX, scaleY, 1f, 0);
								// Buddies 36 and 37 also get an extra picture, each with its own
								// pattern.
								if (app.have_item_list[(int)app.itemIdx] == 36) {
									this.image_ptn_set_name_png(app, "set1", 4, this.bup12_ptn, 1444, 118, 120);
								} else if (app.have_item_list[(int)app.itemIdx] == 37) {
									this.image_ptn_set_name_png(app, "set1", 4, this.bup13_ptn, 1444, 119, 120);
								}
							}
						} else {
							// Scale comes from mon_zukan_scale_tbl, indexed by the low byte of the
							// model number. Group 999 shrinks it by 0.1, groups 0 and 2-5 use 1,
							// group 1 shows model 28, and models flagged by hanten_emy_chk are
							// mirrored in x.
							scaleX = this.mon_zukan_scale_tbl[(int)((app.monster_dat_tbl[0][0] < 0) ? -1 : (app.monster_dat_tbl[0][0] & 255)), 0];
							scaleY = this.mon_zukan_scale_tbl[(int)((app.monster_dat_tbl[0][0] < 0) ? -1 : (app.monster_dat_tbl[0][0] & 255)), 1];
							if (app.now_monster_group_tbl[0] == 999) {
								this.zukan_mon_img_get(app, (int)app.monster_dat_tbl[0][0], 0, scaleX - 0.1f, scaleY - 0.1f, 1f);
							} else if (app.now_monster_group_tbl[0] == 0 || app.now_monster_group_tbl[0] == 2 || app.now_monster_group_tbl[0] == 3 || app.now_monster_group_tbl[0] == 4 || app.now_monster_group_tbl[0] == 5) {
								this.zukan_mon_img_get(app, (int)app.monster_dat_tbl[0][0], 0, 1f, 1f, 1f);
							} else if (app.now_monster_group_tbl[0] == 1) {
								this.zukan_mon_img_get(app, 28, 0, 1f, 1f, 1f);
							} else if (this.hanten_emy_chk((app.monster_dat_tbl[0][0] < 0) ? -1 : (app.monster_dat_tbl[0][0] & 255)) != 0) {
								this.zukan_mon_img_get(app, (int)app.monster_dat_tbl[0][0], 0, scaleX * -1f, scaleY, 1f);
							} else {
								this.zukan_mon_img_get(app, (int)app.monster_dat_tbl[0][0], 0, scaleX, scaleY, 1f);
							}
							// The camera's x and y follow the model, looked up by the same low
							// byte.
							this._cam.x = this.zukan_mon_cam_tbl[(int)((app.monster_dat_tbl[0][0] < 0) ? -1 : (app.monster_dat_tbl[0][0] & 255)), 0];
							this._cam.y = this.zukan_mon_cam_tbl[(int)((app.monster_dat_tbl[0][0] < 0) ? -1 : (app.monster_dat_tbl[0][0] & 255)), 1];
							// Models with flag 16384 in column 21, or in groups 197-202, play
							// animation 2 and then go to animation 0 when it ends.
							if ((app.monster_dat_tbl[0][21] & 16384) != 0 || (app.now_monster_group_tbl[0] >= 197 && app.now_monster_group_tbl[0] < 203)) {
								this.btl_obj_animation_req(8, this.emy_anime_name_tbl[2], 0f, 0);
								this.obj_ani_end_set(app, 8, this.emy_anime_name_tbl[0]);
							}
						}
					}
				}
				return;
			}
			// Question step: the 6291456 shortcut picks an answer directly (its key index minus 7)
			// and confirms it.
			if ((app.joyTrg & 6291456L) != 0L) {
				app.selOdr = this.get_sc_key_idx(app.joyTrg & 6291456L) - 7;
				keyPressed = true;
			}
			if (!app.otomon_zukan_flg && app.zukan_jump_flg != 0) {
				return;
			}
			// Any confirm closes the question; when dispatching or placing, answer 0 cancels.
			if (keyPressed || (app.joyTrg & 1024L) != 0L) {
				this.snd_req_sub(app, 24, 1);
				app.selUse = 0;
				if (app.selOdr == 0 && (app.otomon_haken_flg || app.otomon_otachidai_flg)) {
					return;
				}
				// Placing: the old buddy's image in slot spot + 1 is removed now, and the rest
				// waits for the next call through the flag at the top.
				if (app.otomon_otachidai_flg) {
					if (app.scr_hensu[3536 + (int)app.selCurPos] > 0) {
						this.otomon_img_del(app, app.selCurPos + 1);
					}
					app.otomon_otachidai_set_flg = true;
					app.not_flip_cnt = 1;
					return;
				}
				// Party assignment: the answer picks party slot 0 or 1. The party parameter is
				// read from scr_hensu at 1050 plus the formation index (btl_tairetu_idx_get2 of 6
				// + slot) minus 3. The new buddy's mode 1 value goes through sint_set2 to 408/1129
				// and 400/1121, and its mode 2 value goes to 424 and 416.
				if (!app.otomon_haken_flg) {
					int partyParam = (int)app.scr_hensu[1050 + this.btl_tairetu_idx_get2(app, 6 + (int)app.selOdr) - 3];
					this.otomon_para_get(app, (int)app.scr_hensu[248 + (int)app.selOdr], 2, partyParam);
					this.sint_set2(app, app.scr_hensu, 408 + (int)app.selOdr, 1129 + (int)app.selOdr, this.otomon_para_get(app, (int)app.have_item_list[(int)app.itemIdx], 1, partyParam));
					app.scr_hensu[424 + (int)app.selOdr] = (short)this.otomon_para_get(app, (int)app.have_item_list[(int)app.itemIdx], 2, partyParam);
					this.sint_set2(app, app.scr_hensu, 400 + (int)app.selOdr, 1121 + (int)app.selOdr, this.otomon_para_get(app, (int)app.have_item_list[(int)app.itemIdx], 1, partyParam));
					app.scr_hensu[416 + (int)app.selOdr] = (short)this.otomon_para_get(app, (int)app.have_item_list[(int)app.itemIdx], 2, partyParam);
					// The slot keeps the buddy number at 248 + slot, and its portrait and tag
					// energy are then refreshed.
					app.scr_hensu[248 + (int)app.selOdr] = app.have_item_list[(int)app.itemIdx];
					this.menu_mbup_img_set(app, (int)app.scr_hensu[248 + (int)app.selOdr], (int)app.selOdr);
					this.tag_energy_reset(app);
					return;
				}
				// Dispatch: for a roll of 0-99, the bonus rank counts the thresholds at or below
				// the roll: 0-69 gives 100%, 70-85 gives 110%, 86-95 gives 120% and 96-99 gives
				// 150%.
				int[] rateThresholds = new int[]{70, 86, 96, 100};
				short[] rateBonus = new short[]{100, 110, 120, 150};
				app.scr_hensu[3536 + (int)app.selCurPos] = (short)((int)app.have_item_list[(int)app.itemIdx] + 1);
				int roll = this.srnd(app) % 100;
				int rank = 0;
				while (rank < 4 && roll >= rateThresholds[rank]) {
					rank++;
				}
				// The spot's coin value is the base coins for the rank (2 half stars give (2 - 1)
				// / 2 = 0), times the bonus percent, plus the buddy's value at 3629 + buddy, plus
				// 2. A base of 40 at 120% with a stored 3 gives 48 + 5 = 53.
				app.scr_hensu[3548 + (int)app.selCurPos] = (short)((int)this.otomon_get_gcoin_tbl[(this.otomon_para_tbl[(int)app.have_item_list[(int)app.itemIdx]][7] - 1) / 2] * (int)rateBonus[rank] / 100 + ((int)app.scr_hensu[3629 + (int)app.have_item_list[(int)app.itemIdx]] + 2));
				this.set_ueki_time(app, (int)app.selCurPos);
				this.menu_zukan_ret(app);
				if (gameSystem.japan) {
					this.dialog(app, app.menu_one_page_data[(int)app.itemIdx] + "\u3000を派遣した！");
				} else {
					this.dialog(app, app.menu_one_page_data[(int)app.itemIdx] + " dispatched!");
				}
				// Update_Counter gets 1048 and 1 after each dispatch.
				this.Update_Counter(app, 1048, 1);
				return;
			} else if ((app.joyTrg & 192L) != 0L) {
				this.snd_req_sub(app, 23, 1);
				app.selOdr = (app.selOdr + 1 & 1);
			}
		}
	}
