/*
 * Runs the strategy menu's formation page. menu_senryaku_init registers menu_senryaku_ctrl,
 * menu_senryaku_draw and menu_senryaku_ret with add_menu. menu_senryaku_ctrl moves focus along a
 * row of three page tabs, or, once focus is inside a page, passes input to menu_narabi_ctrl or
 * menu_tactics_ctrl. Formation data lives in app.scr_hensu: entries 1050 to 1055 hold the
 * character id in each slot, or -1 when empty. Slots 0–2 are main, and slot n+3 is the sub behind
 * main slot n. Entry 538 plus an id holds that character's side, 0 or 1. menu_narabi_draw
 * registers the touch keys that menu_narabi_ctrl reads, and both apply the same placement rule, so
 * they must change together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Handles formation input. selCurPos is the slot of the character picked up, or -1 when none
	/// is held. selPos and selSubPos are the cursor's slot and side. selOdr is 1 while the cursor
	/// is on the tag energy Details column.
	/// </summary>
	private void menu_narabi_ctrl(GameLib app)
	{
		// Set when a touch acts as a confirm, so the confirm block below runs without key 1024.
		int num3 = 0;
		// Touch input is read only while none of the joyCnt bits in 1225 are held.
		if ((app.joyCnt & 1225) == 0)
		{
			// Slot buttons are registered by menu_narabi_draw as key 14 + slot*2 + side. The index
			// used here equals slot*2 + side, so the back side of slot 4 gives 9.
			if ((app.joyTrg & 67092480) != 0)
			{
				if (app.selCurPos < 0)
				{
					// With nothing held only the slot matters: index 9 / 2 gives slot 4. Both
					// branches set num3, so a tap always confirms as well.
					int num = (int)((short)get_sc_key_idx(app.joyTrg & 67092480));
					num /= 2;
					if (num == (int)app.selPos)
					{
						num3 = 1;
					}
					else
					{
						app.selPos = (short)num;
						// The side follows the slot's occupant, so the cursor lands on the
						// character rather than on an empty side.
						app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
						num3 = 1;
					}
				}
				else
				{
					// While a character is held, the touched slot and side together form the drop
					// target.
					int key_idx = get_sc_key_idx(app.joyTrg & 67092480);
					int num2 = (int)(app.selPos * 2 + app.selSubPos);
					if (key_idx == num2)
					{
						num3 = 1;
					}
					else
					{
						app.selPos = (short)(key_idx / 2);
						app.selSubPos = (short)(key_idx & 1);
						// Grid coordinates are recomputed so that the horizontal keys continue
						// from the touched cell.
						app.selPosIdxX = (short)((int)app.selCurSubPos * 2 + (int)app.selPos / 3);
						app.selPosIdxY = (short)((int)app.selPos % 3);
						num3 = 1;
					}
				}
				app.selOdr = 0;
			}
			else if ((app.joyTrg & 469762048L) != 0L)
			{
				// Details buttons are registered as key 26 + column. Subtracting 12 from the index
				// gives column 0–2.
				int key_idx2 = get_sc_key_idx(app.joyTrg & 469762048L) - 12;
				app.selOdr = 1;
				app.selAsk = (short)key_idx2;
				// Keeps the main or sub row and changes only the column. For example, selPos 4 and
				// column 2 give 3 + 2 = 5.
				app.selPos = (short)((int)((short)((int)app.selPos / 3 * 3)) + key_idx2);
				if (app.selCurPos >= 0)
				{
					app.selPosIdxX = (short)((int)app.selCurSubPos * 2 + (int)app.selPos / 3);
					app.selPosIdxY = (short)((int)app.selPos % 3);
				}
				num3 = 1;
			}
		}
		// Key 1024 or a touch confirms.
		if ((app.joyTrg & 1024) != 0 || num3 != 0)
		{
			this.snd_req_sub(app, 24, 1);
			// On the Details column, this shows two description lines for the tag energy of column
			// selPos % 3, and a dialog titled with its name.
			if (app.selOdr != 0)
			{
				int num = this.tag_energy_get(app, (int)app.selPos % 3);
				if (gameSystem.japan)
				{
					app.diaSubStr = this.skl_setumei_chk(app, app.scr_hensu[1050 + (int)app.selPos % 3], this.tagenergy_setumei[num * 2], num);
					app.dia_sub_str[0] = this.skl_setumei_chk(app, app.scr_hensu[1050 + (int)app.selPos % 3], this.tagenergy_setumei[num * 2 + 1], num + 1);
				}
				else
				{
					app.diaSubStr = this.skl_setumei_chk(app, app.scr_hensu[1050 + (int)app.selPos % 3], this.e_tagenergy_setumei[num * 2], num);
					app.dia_sub_str[0] = this.skl_setumei_chk(app, app.scr_hensu[1050 + (int)app.selPos % 3], this.e_tagenergy_setumei[num * 2 + 1], num + 1);
				}
				app.dialogFlg = 2;
				app.dia_str_col_num = 1;
				if (gameSystem.japan)
				{
					this.dialog(app, "『" + this.tagenergy_name[num] + "』");
				}
				else
				{
					this.dialog(app, "【" + this.e_tagenergy_name[num] + "】");
				}
			}
			else if (app.selCurPos < 0)
			{
				// Picks up the slot under the cursor and records its occupant's side in
				// selCurSubPos for the grid.
				app.selCurPos = (short)((int)app.selPos);
				app.selCurSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]];
				app.selPosIdxX = (short)((int)app.selCurSubPos * 2 + (int)app.selPos / 3);
				app.selPosIdxY = (short)((int)app.selPos % 3);
			}
			else
			{
				// flag is the placement rule. menu_narabi_draw repeats it to choose which buttons
				// it registers and which it dims.
				bool flag = false;
				// A character with id 6 or more may only be dropped on a sub slot.
				if (app.scr_hensu[1050 + (int)app.selCurPos] < 6 || (int)app.selPos >= 3)
				{
					// From a sub slot, a main target must hold a character on the target side. A
					// sub target needs its main occupied on that side. From a main slot, any main
					// target is valid. A sub target also needs its own occupant to be a character
					// with id below 6.
					if ((int)app.selCurPos >= 3)
					{
						if (((int)app.selPos < 3 && app.scr_hensu[1050 + (int)app.selPos] != -1 && app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]] == (int)app.selSubPos) || ((int)app.selPos >= 3 && app.scr_hensu[1050 + (int)app.selPos - 3] != -1 && app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos - 3]] == (int)app.selSubPos))
						{
							flag = true;
						}
					}
					else if ((int)app.selPos < 3 || ((int)app.selPos >= 3 && app.scr_hensu[1050 + (int)app.selPos - 3] != -1 && app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos - 3]] == (int)app.selSubPos && app.scr_hensu[1050 + (int)app.selPos] < 6 && app.scr_hensu[1050 + (int)app.selPos] != -1))
					{
						flag = true;
					}
				}
				if (flag)
				{
					// Moves when the target is empty or its occupant stands on the other side.
					// Otherwise the two characters trade places.
					if (app.scr_hensu[1050 + (int)app.selPos] == -1 || (int)app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]] != (int)app.selSubPos)
					{
						// Into a main slot the two slot entries swap, and the moved character
						// takes the target side first. When the source is also main, the subs
						// behind both columns swap too, and the source's sub takes the new side,
						// so whole columns move together.
						if ((int)app.selPos < 3)
						{
							app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]] = app.selSubPos;
							if ((int)app.selCurPos < 3 && app.scr_hensu[1050 + (int)app.selCurPos + 3] != -1)
							{
								app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos + 3]] = app.selSubPos;
							}
							int num = (int)app.scr_hensu[1050 + (int)app.selCurPos];
							int num2 = (int)app.scr_hensu[1050 + (int)app.selCurPos + 3];
							app.scr_hensu[1050 + (int)app.selCurPos] = app.scr_hensu[1050 + (int)app.selPos];
							if ((int)app.selCurPos < 3)
							{
								app.scr_hensu[1050 + (int)app.selCurPos + 3] = app.scr_hensu[1050 + (int)app.selPos + 3];
							}
							app.scr_hensu[1050 + (int)app.selPos] = (short)num;
							if ((int)app.selCurPos < 3)
							{
								app.scr_hensu[1050 + (int)app.selPos + 3] = (short)num2;
							}
						}
						else if ((int)app.selCurPos < 3)
						{
							// From main to sub: the target sub receives the main character and the
							// source main is cleared. Then the sub that stood behind the source,
							// if any, is promoted into it.
							app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]] = app.selSubPos;
							app.scr_hensu[1050 + (int)app.selPos] = app.scr_hensu[1050 + (int)app.selCurPos];
							app.scr_hensu[1050 + (int)app.selCurPos] = -1;
							int num = (int)app.scr_hensu[1050 + (int)app.selCurPos + 3];
							if (num != -1)
							{
								app.scr_hensu[1050 + (int)app.selCurPos + 3] = -1;
								app.scr_hensu[1050 + (int)app.selCurPos] = (short)num;
							}
						}
						else
						{
							// From sub to sub: the character moves and its source slot empties.
							app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]] = app.selSubPos;
							app.scr_hensu[1050 + (int)app.selPos] = app.scr_hensu[1050 + (int)app.selCurPos];
							app.scr_hensu[1050 + (int)app.selCurPos] = -1;
						}
					}
					else
					{
						// The occupant is on the chosen side, so the sides and the slot entries
						// are swapped between the two characters.
						if ((int)app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]] == (int)app.selSubPos)
						{
							int num2 = (int)app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]];
							app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]] = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
							app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]] = (short)num2;
						}
						else
						{
							app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selCurPos]] = app.selSubPos;
						}
						int num = (int)app.scr_hensu[1050 + (int)app.selCurPos];
						app.scr_hensu[1050 + (int)app.selCurPos] = app.scr_hensu[1050 + (int)app.selPos];
						app.scr_hensu[1050 + (int)app.selPos] = (short)num;
					}
					// Drops the held character, then rebuilds the player data, tag energy and
					// HP/MP from the new formation.
					app.selCurPos = -1;
					this.hen_player_reset(app);
					this.tag_energy_reset(app);
					this.otomon_hp_mp_reset(app, -1);
				}
				else if (gameSystem.japan)
				{
					this.dialog(app, "そのエリアには配置できません。");
				}
				else
				{
					this.dialog(app, "Cannot set in that area.");
				}
			}
		}
		else if ((app.joyTrg & 1) != 0)
		{
			// Bit 1 moves within a group of leader_num_get slots. At the top of the group, with
			// nothing held, focus returns to the tab row, where selOptSta is 0.
			int num4 = this.leader_num_get(app);
			int num = (int)app.selPos % num4 - 1;
			if (app.selCurPos < 0 && num < 0)
			{
				this.snd_req_sub(app, 23, 1);
				app.selOptSta = 0;
				app.selOpt = 0;
			}
			else
			{
				// Wraps upward. With 3 per group and selPos 3: 3 % 3 = 0, minus 1 gives -1, which
				// becomes 2, so the new slot is 1*3 + 2 = 5.
				num = (int)app.selPos % num4;
				int num2 = (int)app.selPos / num4;
				num--;
				if (num < 0)
				{
					num += (int)((short)num4);
				}
				app.selPos = (short)(num2 * num4 + num);
				// Clamps to the last existing character when the wrap passes character_max.
				if ((int)app.selPos >= app.character_max)
				{
					app.selPos = (short)(app.character_max - 1);
				}
				app.selPosIdxY = (short)((int)app.selPos % num4);
				// The side follows the occupant only while nothing is held. A held character keeps
				// its chosen side.
				if (app.selCurPos < 0)
				{
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
				}
				// The move sound plays only when there is more than one character to move between.
				if (app.character_max > 1)
				{
					this.snd_req_sub(app, 23, 1);
				}
			}
		}
		else if ((app.joyTrg & 8) != 0)
		{
			// Bit 8: while a character is held the cursor wraps down within its group. Otherwise,
			// stepping past the group or past character_max returns focus to the tab row.
			int num5 = this.leader_num_get(app);
			int num = (int)app.selPos % num5 + 1;
			if (app.selCurPos >= 0)
			{
				num = (int)app.selPos % num5;
				int num6 = (int)app.selPos / num5;
				num++;
				if (num >= num5)
				{
					num = 0;
				}
				app.selPos = (short)(num6 * num5 + num);
				app.selPosIdxY = (short)((int)app.selPos % num5);
				if (app.selCurPos < 0)
				{
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
				}
				if (app.character_max > 1)
				{
					this.snd_req_sub(app, 23, 1);
				}
			}
			else if (num >= num5 || (int)(app.selPos + 1) >= app.character_max)
			{
				this.snd_req_sub(app, 23, 1);
				app.selOptSta = 0;
				app.selOpt = 0;
			}
			else
			{
				num = (int)app.selPos % num5;
				int num6 = (int)app.selPos / num5;
				num++;
				if (num >= num5)
				{
					num = 0;
				}
				app.selPos = (short)(num6 * num5 + num);
				// Wraps to the first slot of the group when the next one has no character.
				if ((int)app.selPos >= app.character_max)
				{
					app.selPos = (short)(num6 * num5);
				}
				app.selPosIdxY = (short)((int)app.selPos % num5);
				if (app.selCurPos < 0)
				{
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
				}
				if (app.character_max > 1)
				{
					this.snd_req_sub(app, 23, 1);
				}
			}
		}
		else if ((app.joyTrg & 192L) != 0L)
		{
			// Bits 64 and 128 move horizontally. While a character is held they step through the
			// grid below. Otherwise they switch between a column's main and sub, or the Details
			// column.
			if (app.selCurPos >= 0)
			{
				// Rows are selPosIdxY = slot % 3. Columns are side*2 + slot/3. Each entry is
				// slot*2 + side, so row 1, column 1 holds 8, which is slot 4, side 0.
				int[,] array = new int[,]
				{
					{
						0,
						6,
						1,
						7
					},
					{
						2,
						8,
						3,
						9
					},
					{
						4,
						10,
						5,
						11
					}
				};
				if ((app.joyTrg & 128L) != 0L)
				{
					// With three or fewer characters the step is 2, so only columns 0 and 2, the
					// main slots, are visited.
					if (app.character_max > 3)
					{
						app.selPosIdxX += 1;
						if ((int)app.selPosIdxX >= 4)
						{
							app.selPosIdxX = 0;
						}
					}
					else
					{
						app.selPosIdxX = (short)((int)app.selPosIdxX + 2);
						if ((int)app.selPosIdxX > 2)
						{
							app.selPosIdxX = 0;
						}
					}
					app.selPos = (short)(array[(int)app.selPosIdxY, (int)app.selPosIdxX] / 2);
					app.selSubPos = (short)(array[(int)app.selPosIdxY, (int)app.selPosIdxX] & 1);
				}
				else if ((app.joyTrg & 64L) != 0L)
				{
					if (app.character_max > 3)
					{
						app.selPosIdxX -= 1;
						if (app.selPosIdxX < 0)
						{
							app.selPosIdxX = 3;
						}
					}
					else
					{
						app.selPosIdxX = (short)((int)app.selPosIdxX - 2);
						if (app.selPosIdxX < 0)
						{
							app.selPosIdxX = 2;
						}
					}
					app.selPos = (short)(array[(int)app.selPosIdxY, (int)app.selPosIdxX] / 2);
					app.selSubPos = (short)(array[(int)app.selPosIdxY, (int)app.selPosIdxX] & 1);
				}
				this.snd_req_sub(app, 23, 1);
			}
			else
			{
				// Moves between a main slot and the sub behind it, an offset of leader_num_get.
				// When scr_hensu[20] is at least 95, it also moves onto the Details column.
				int num7 = this.leader_num_get(app);
				if ((int)app.selPos < 3)
				{
					// From a main slot, bit 64 enters the Details column, but only when a sub
					// stands behind it.
					if ((int)app.scr_hensu[20] >= 95 && app.selOdr == 0 && ((app.joyTrg & 64L) != 0L && app.scr_hensu[1050 + (int)app.selPos + 3] != -1))
					{
						this.snd_req_sub(app, 23, 1);
						app.selOdr = 1;
					}
					else
					{
						if (app.scr_hensu[1050 + (int)app.selPos + 3] != -1)
						{
							// From Details, bit 64 continues on to the sub. Other keys just clear
							// selOdr and leave the cursor on the main slot.
							if (app.selOdr == 0 || (app.selOdr == 1 && (app.joyTrg & 64L) != 0L))
							{
								app.selPos += (short)num7;
							}
							this.snd_req_sub(app, 23, 1);
						}
						app.selOdr = 0;
					}
				}
				else if ((int)app.scr_hensu[20] >= 95 && app.selOdr == 0 && (app.joyTrg & 128L) != 0L)
				{
					// From a sub slot, bit 128 enters the Details column.
					this.snd_req_sub(app, 23, 1);
					app.selOdr = 1;
				}
				else
				{
					// From a sub slot, or from Details with bit 128, the cursor goes up to the
					// main slot. From Details with bit 64, selOdr is only cleared.
					if (app.selOdr == 0 || (app.selOdr == 1 && (app.joyTrg & 128L) != 0L))
					{
						app.selPos -= (short)num7;
					}
					app.selOdr = 0;
					this.snd_req_sub(app, 23, 1);
				}
			}
		}
	}
	/// <summary>
	/// Draws the formation page. It registers one touch key per valid target and one per Details
	/// button, which menu_narabi_ctrl reads on the next input.
	/// </summary>
	private void menu_narabi_draw(GameLib app)
	{
		// Entries 0–2 describe the front and entries 3–5 the back. Index 0 and index 3 also serve
		// as the column headers.
		string[] array = new string[]
		{
			"ＦＲＯＮＴ",
			"物理的な与えるダメージと",
			"受けるダメージ１００％",
			"ＢＡＣＫ",
			"物理的な与えるダメージと",
			"受けるダメージ６６％"
		};
		string[] array2 = new string[]
		{
			"Vanguard",
			"Vanguard: Damage dealt",
			"and received 100％",
			"Rearguard",
			"Rearguard: Damage dealt",
			"and received 66％"
		};
		int num = this.leader_num_get(app);
		this.window_draw(app, 0, 6, 960, 54, 1024, 0, 100);
		this.window_draw(app, 307, 70, 160, 52, 1024, 0, 100);
		this.window_draw(app, 481, 70, 160, 52, 1024, 0, 100);
		// The tag energy header window appears only when scr_hensu[20] is at least 95.
		if (app.scr_hensu[20] >= 95)
		{
			this.window_draw(app, 660, 70, 228, 54, 1024, 0, 100);
		}
		int num2 = 16;
		int num3 = 280;
		// With more than three players a legend panel is shown. When tag energy is off it moves to
		// 660,70, the space the tag energy boxes would use.
		if (app.player_max > 3)
		{
			this.window_draw(app, 16, 68, 274, 198, 16, 1, 100);
			if (app.scr_hensu[20] < 95)
			{
				num2 = 660;
				num3 = 70;
			}
			this.window_draw(app, num2, num3, 274, 158, 16, 1, 100);
		}
		else
		{
			this.window_draw(app, 24, 203, 285, 120, 16, 1, 100);
			this.window_draw(app, 640, 203, 285, 120, 16, 1, 100);
		}
		this.setFont(0, 24);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			// The prompt depends on whether a character is held and, if so, whether its id is 6 or
			// more.
			if (app.selCurPos < 0)
			{
				this.drawString_sub(app, "移動させたいキャラを選んでください。", 480, 20, 9);
			}
			else if (app.scr_hensu[1050 + (int)app.selCurPos] < 6)
			{
				this.drawString_sub(app, "移動させたい場所を選んでください。", 480, 20, 9);
			}
			else
			{
				this.drawString_sub(app, "移動させたい場所を選んでください。（エイユウはサブ限定です）", 480, 20, 9);
			}
		}
		else if (app.selCurPos < 0)
		{
			this.drawString_sub(app, "Select a character to move.", 480, 20, 9);
		}
		else if (app.scr_hensu[1050 + (int)app.selCurPos] < 6)
		{
			this.drawString_sub(app, "Select a space to move to.", 480, 20, 9);
		}
		else
		{
			this.drawString_sub(app, "Select a space to move to. (Buddies are limited to sub.)", 480, 20, 9);
		}
		if (gameSystem.japan)
		{
			this.drawString_sub(app, array[3], 387, 85, 1);
			this.drawString_sub(app, array[0], 561, 85, 1);
		}
		else
		{
			this.drawString_sub(app, array2[3], 387, 85, 1);
			this.drawString_sub(app, array2[0], 561, 85, 1);
		}
		if (app.player_max > 3)
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "：メイン", num2 + 94, num3 + 35, 0);
				this.drawString_sub(app, "：サ　ブ", num2 + 94, num3 + 35 + 66, 0);
				if (app.scr_hensu[20] >= 95)
				{
					this.drawString_sub(app, "タッグエナジー", 773, 85, 1);
				}
			}
			else
			{
				this.drawString_sub(app, " : Main", num2 + 94, num3 + 35, 0);
				this.drawString_sub(app, " : Sub", num2 + 94, num3 + 35 + 66, 0);
				if (app.scr_hensu[20] >= 95)
				{
					this.drawString_sub(app, "Tag Energy", 773, 85, 1);
				}
			}
			this.setFont(0, 20);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, array[0], 152, 82, 9);
				this.drawString_sub(app, array[1], 152, 108, 9);
				this.drawString_sub(app, array[2], 152, 134, 9);
				this.drawString_sub(app, array[3], 152, 180, 9);
				this.drawString_sub(app, array[4], 152, 206, 9);
				this.drawString_sub(app, array[5], 152, 232, 9);
			}
			else
			{
				this.drawString_sub(app, array2[0], 152, 82, 9);
				this.drawString_sub(app, array2[1], 152, 108, 9);
				this.drawString_sub(app, array2[2], 152, 134, 9);
				this.drawString_sub(app, array2[3], 152, 180, 9);
				this.drawString_sub(app, array2[4], 152, 206, 9);
				this.drawString_sub(app, array2[5], 152, 232, 9);
			}
			this.draw_ptn(app, 396, num2 + 35, 26 + num3);
			this.draw_ptn(app, 397, num2 + 35, 26 + num3 + 66);
		}
		else
		{
			this.setFont(0, 20);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, array[3], 166, 215, 9);
				this.drawString_sub(app, array[4], 166, 251, 9);
				this.drawString_sub(app, array[5], 166, 287, 9);
				this.drawString_sub(app, array[0], 782, 215, 9);
				this.drawString_sub(app, array[1], 782, 251, 9);
				this.drawString_sub(app, array[2], 782, 287, 9);
			}
			else
			{
				this.drawString_sub(app, array2[3], 166, 215, 9);
				this.drawString_sub(app, array2[4], 166, 251, 9);
				this.drawString_sub(app, array2[5], 166, 287, 9);
				this.drawString_sub(app, array2[0], 782, 215, 9);
				this.drawString_sub(app, array2[1], 782, 251, 9);
				this.drawString_sub(app, array2[2], 782, 287, 9);
			}
		}
		// x = 330 + side*176 + array3[side] gives 506 for side 0 and 330 for side 1. Main slots
		// add num4 = 64, placing side 0 under the front header at 561 and side 1 under the back
		// header at 387.
		int[] array3 = new int[]
		{
			176,
			-176
		};
		int num4 = 64;
		int num5 = 0;
		// Six slots are drawn normally. With three or fewer players the count comes from
		// tairetu_num_get, and the layout shifts 30 left.
		int num6 = 6;
		if (app.player_max <= 3)
		{
			num5 = -30;
			num6 = this.tairetu_num_get(app);
		}
		for (int i = 0; i < num6; i++)
		{
			int num7 = (int)app.scr_hensu[1050 + i];
			for (int j = 0; j < 2; j++)
			{
				// num8 is the draw parameter for the slot marker. It uses the highlight value from
				// icade_col_par_get for the cursor or the held cell.
				int num8 = 100;
				if (i == (int)app.selPos && j == (int)app.selSubPos && app.sys_save[31] != 0 && app.selOptSta != 0 && app.selOdr == 0)
				{
					num8 = this.icade_col_par_get(0);
				}
				else if (i == (int)app.selCurPos && j == (int)app.selCurSubPos)
				{
					num8 = this.icade_col_par_get(0);
				}
				int num9 = 0;
				// num9 is the touch key id, or 0 when none is registered. With nothing held, only
				// the occupied side of each slot gets a key. While holding, the same rule as
				// menu_narabi_ctrl applies, limited to columns below leader_num_get.
				if (app.selCurPos < 0 && num7 != -1 && (int)app.scr_hensu[538 + num7] == j)
				{
					num9 = 14 + i * 2 + j;
				}
				else if (app.selCurPos >= 0 && (app.scr_hensu[1050 + (int)app.selCurPos] < 6 || i >= 3) && i % 3 < num)
				{
					if ((int)app.selCurPos < 3)
					{
						if (i < 3 || (i >= 3 && app.scr_hensu[1050 + i - 3] != -1 && (int)app.scr_hensu[538 + app.scr_hensu[1050 + i - 3]] == j && app.scr_hensu[1050 + i] < 6 && app.scr_hensu[1050 + i] != -1))
						{
							num9 = 14 + i * 2 + j;
						}
					}
					else if ((i < 3 && app.scr_hensu[1050 + i] != -1 && (int)app.scr_hensu[538 + app.scr_hensu[1050 + i]] == j) || (i >= 3 && app.scr_hensu[1050 + i - 3] != -1 && (int)app.scr_hensu[538 + app.scr_hensu[1050 + i - 3]] == j))
					{
						num9 = 14 + i * 2 + j;
					}
				}
				// Cells that are not valid drop targets are dimmed: 100 - 100/3 = 67.
				if (app.selCurPos >= 0 && num9 == 0)
				{
					num8 -= num8 / 3;
				}
				// Sub slots are drawn only when there are more than three players.
				if (i >= 3)
				{
					if (app.player_max > 3)
					{
						this.draw_ptn_sub2(app, 397, 330 + j * 176 + num5 + array3[j], 178 + i % 3 * 102, 100, 100, 0, 100, num8, 0, 0, 0, 0, 0, 0);
						if (num9 != 0)
						{
							this.sys_key_req(num9, 330 + j * 176 + num5 + array3[j], 178 + i % 3 * 102 - 45, 58, 85, 1, 2);
						}
					}
				}
				else
				{
					this.draw_ptn_sub2(app, 396, 330 + j * 176 + num5 + array3[j] + num4, 178 + i * 102, 100, 100, 0, 100, num8, 0, 0, 0, 0, 0, 0);
					if (num9 != 0)
					{
						this.sys_key_req(num9, 330 + j * 176 + num5 + array3[j] + num4, 178 + i * 102 - 45, 58, 85, 1, 2);
					}
				}
			}
			if (num7 != -1)
			{
				// These shared flags change how gchr_draw_chr draws. They are reset right after,
				// so later drawing is not scaled or flipped.
				this.chr_draw_scale_half_flg = 1;
				this.shared_data.sprite_hanten_flg = 1;
				int num8 = 0;
				if (app.selCurPos >= 0 && (int)app.selCurPos == i)
				{
					// Pattern state 3 marks the held character.
					num8 = 3;
				}
				// The animation frame cycles 0–23 with sysTim and stays at 6 while focus is on the
				// tab row.
				int num10 = app.sysTim % 24;
				if (app.selOptSta == 0)
				{
					num10 = 6;
				}
				int num9;
				// Ids 6 and above use pattern 37. In sub slots they are drawn with 12 instead of 0
				// as the first argument.
				if ((int)app.scr_hensu[1050 + i] < 6)
				{
					num9 = this.chr_pat_get(app, 2 + (int)app.scr_hensu[1050 + i], num8, num10);
				}
				else
				{
					num9 = this.chr_pat_get(app, 37, num8, num10);
				}
				if (i >= 3)
				{
					if ((int)app.scr_hensu[1050 + i] < 6)
					{
						this.gchr_draw_chr(app, 0, 330 + (int)app.scr_hensu[538 + num7] * 176 + num5 + array3[(int)app.scr_hensu[538 + num7]], 188 + i % 3 * 102 - 30, (short)num9, 100, 100, 0, 0);
					}
					else
					{
						this.gchr_draw_chr(app, 12, 330 + (int)app.scr_hensu[538 + num7] * 176 + num5 + array3[(int)app.scr_hensu[538 + num7]], 188 + i % 3 * 102 - 30, (short)num9, 100, 100, 0, 0);
					}
				}
				else
				{
					this.gchr_draw_chr(app, 0, 330 + (int)app.scr_hensu[538 + num7] * 176 + num5 + array3[(int)app.scr_hensu[538 + num7]] + num4, 188 + i * 102 - 30, (short)num9, 100, 100, 0, 0);
				}
				this.chr_draw_scale_half_flg = 0;
				this.shared_data.sprite_hanten_flg = 0;
			}
			// One tag energy box per main column, only for columns that have a player.
			if (i < 3 && i < app.player_max)
			{
				if (app.player_max > 3 && app.scr_hensu[20] >= 95)
				{
					this.draw_ptn(app, 209, 320, 222 + i * 102);
				}
				else
				{
					this.draw_ptn_sub2(app, 209, 324, 222 + i * 102, 50, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				}
				if (app.scr_hensu[20] >= 95)
				{
					// -1 means the column has no tag energy, so no box is drawn.
					int num12 = this.tag_energy_get(app, i);
					if (num12 != -1)
					{
						int num11 = 1;
						this.__setColor(app, 16777215);
						bool flag = false;
						// The box and the Details label are highlighted when the cursor is on this
						// column's Details.
						if (app.selOptSta != 0 && app.selOdr != 0 && i == (int)(app.selPos % 3))
						{
							flag = true;
						}
						if (flag)
						{
							num11 |= 16384;
						}
						this.window_draw(app, 703, 177 + i * 102, 140, 40, num11, 1, 100);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, this.tagenergy_name[num12], 773, 154 + i * 102, 9);
						}
						else
						{
							this.drawString_sub(app, this.e_tagenergy_name[num12], 773, 154 + i * 102, 9);
						}
						if (flag)
						{
							this.__setColor(app, 16776960);
						}
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "詳細確認", 773, 186 + i * 102, 9);
						}
						else
						{
							this.drawString_sub(app, "Details", 773, 186 + i * 102, 9);
						}
						// Details buttons accept touch only while no character is held.
						if (app.selCurPos < 0)
						{
							this.sys_key_req(26 + i, 703, 177 + i * 102, 140, 40, 1, 2);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Back key. First it drops a held character, then it returns focus to the tabs, and after that
	/// it closes the menu.
	/// </summary>
	private void menu_narabi_ret(GameLib app)
	{
		if (app.selCurPos >= 0)
		{
			// Puts the cursor back on the held slot and its occupant's side.
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
			app.selCurPos = -1;
		}
		else
		{
			// Back from inside the page returns to the tab row, unless isTapReturn reports a
			// tap-return.
			if (app.selOptSta != 0 && !this.isTapReturn())
			{
				app.selOptSta = 0;
				app.selOpt = 0;
				return;
			}
			// Closing sets image_ptn[1] from the character id in scr_hensu[1058], selects menu 6
			// with three entries, and removes this menu.
			app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[1058]);
			app.selSys = 0;
			app.genCnt = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 6;
			this.sel_ctrl_sub_init(app, 1, (int)app.selSys, 3, 1, 1);
			this.kill_menu();
		}
	}
	private void jinkei_set(GameLib app, int jinkei_no)
	{
	}
	/// <summary>
	/// Opens the page for selOpt when it differs from the open page selEqu. Page 2 is never opened
	/// from here, only by a confirm in menu_senryaku_ctrl.
	/// </summary>
	private void menu_senryaku_page_change(GameLib app, int otmon_idx)
	{
		if (app.selEqu != app.selOpt && app.selOpt != 2)
		{
			app.sub_cock_draw_cancel_flg = 0;
			int num = (int)app.selOpt;
			// selMnu is 18 plus the page, and the delegate at the same index initialises it: 0
			// formation, 1 tactics, 2 zukan.
			app.selMnu = (short)(18 + (int)app.selOpt);
			app.selEqu = (short)num;
			gameSystem.Delegate[] array = new gameSystem.Delegate[]
			{
				new gameSystem.Delegate(this.menu_narabi_init),
				new gameSystem.Delegate(this.menu_tactics_init),
				new gameSystem.Delegate(this.menu_zukan_init)
			};
			array[num](app);
		}
	}
	/// <summary>
	/// Opens the menu on the formation page with tab 0 focused.
	/// </summary>
	private void menu_senryaku_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		app.selMnu = 18;
		this.menu_narabi_init(app);
		// Focus starts inside the page unless joyTrg bit 1024 is set in the frame the menu opens.
		if ((app.joyTrg & 1024) == 0)
		{
			app.selOptSta = 1;
		}
		this.add_menu(new gameSystem.Delegate(this.menu_senryaku_ctrl), new gameSystem.Delegate(this.menu_senryaku_draw), new gameSystem.Delegate(this.menu_senryaku_ret));
	}
	private void menu_senryaku_ctrl(GameLib app)
	{
		// -1 here means page 2 is locked and its tab shows a dialog instead.
		int num = this.tairetu_idx_get(app, 6);
		int num2 = 0;
		// Tab buttons use indexes 20–22 for pages 0–2. Touching a tab other than the focused one
		// also forces the confirm handling below through num2.
		if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 120259084288L) != 0L)
		{
			int key_idx = this.get_sc_key_idx(app.joyTrg & 120259084288L);
			key_idx -= 20;
			if (key_idx != (int)app.selOpt)
			{
				app.selOpt = (short)key_idx;
				num2 = 1;
				app.selOptSta = 1;
			}
		}
		if (app.selOptSta == 0 || num2 != 0)
		{
			if ((app.joyTrg & 1024) != 0 || num2 != 0)
			{
				// selEqu is the open page and selOpt the focused tab. Confirming a different tab
				// opens it.
				if (app.selEqu != app.selOpt)
				{
					this.snd_req_sub(app, 24, 1);
					if (app.selOpt != 2 || num != -1)
					{
						app.sub_cock_draw_cancel_flg = 0;
						int num3 = (int)app.selOpt;
						app.selMnu = (short)(18 + (int)app.selOpt);
						app.selEqu = (short)num3;
						if (app.selOpt == 2)
						{
							app.otomon_zukan_flg = true;
						}
						gameSystem.Delegate[] array = new gameSystem.Delegate[]
						{
							new gameSystem.Delegate(this.menu_narabi_init),
							new gameSystem.Delegate(this.menu_tactics_init),
							new gameSystem.Delegate(this.menu_zukan_init)
						};
						array[num3](app);
					}
					else if (gameSystem.japan)
					{
						this.dialog(app, "現在この機能は解放されていません。");
					}
					else
					{
						this.dialog(app, "This function has not been unlocked.");
					}
				}
				else if (app.selEqu == 0 || app.selEqu == 1)
				{
					this.snd_req_sub(app, 24, 1);
					app.selOptSta = 1;
					app.selOpt = 0;
					if (app.selEqu == 0)
					{
						app.selPos = 0;
						this.sel_ctrl_sub_init(app, 2, (int)app.selPos, (int)app.player_max, 1, 0);
						app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
						app.selPosIdxX = 0;
						app.selPosIdxY = 0;
					}
					else if (app.selEqu == 1)
					{
						app.selSys = 0;
						this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
						this.tactics_cur_init(app);
					}
				}
			}
			else if ((app.joyCnt & 128L) != 0L)
			{
				// Held bit 128 or 64 cycles the tabs with wraparound, for example 0 - 1 = -1 + 3 =
				// 2, and opens the page at once.
				this.snd_req_sub(app, 23, 1);
				app.selOpt -= 1;
				if (app.selOpt < 0)
				{
					app.selOpt += 3;
				}
				this.menu_senryaku_page_change(app, num);
			}
			else if ((app.joyCnt & 64L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.selOpt += 1;
				if (app.selOpt >= 3)
				{
					app.selOpt = 0;
				}
				this.menu_senryaku_page_change(app, num);
			}
			else if ((app.joyCnt & 1L) != 0L)
			{
				// Bit 1 enters the page at its bottom: slot leader_num_get - 1 on formation, or
				// entry player_max, the last of player_max + 1, on tactics.
				app.selOptSta = 1;
				app.selOpt = 0;
				this.snd_req_sub(app, 23, 1);
				if (app.selEqu == 0)
				{
					app.selPos = (short)(this.leader_num_get(app) - 1);
					this.sel_ctrl_sub_init(app, 2, (int)app.selPos, (int)app.player_max, 1, 0);
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
					app.selPosIdxX = 0;
					app.selPosIdxY = app.selPos;
				}
				else
				{
					app.selSys = app.player_max;
					this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
					this.tactics_cur_init(app);
				}
			}
			else if ((app.joyCnt & 8L) != 0L)
			{
				// Bit 8 enters the page at its top entry.
				app.selOptSta = 1;
				app.selOpt = 0;
				this.snd_req_sub(app, 23, 1);
				if (app.selEqu == 0)
				{
					app.selPos = 0;
					this.sel_ctrl_sub_init(app, 2, (int)app.selPos, (int)app.player_max, 1, 0);
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[1050 + (int)app.selPos]];
					app.selPosIdxX = 0;
					app.selPosIdxY = 0;
				}
				else
				{
					app.selSys = 0;
					this.sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
					this.tactics_cur_init(app);
				}
			}
		}
		else if (app.selEqu == 0)
		{
			// Focus is inside a page, so input goes to that page's control method.
			this.menu_narabi_ctrl(app);
		}
		else
		{
			this.menu_tactics_ctrl(app);
		}
	}
	/// <summary>
	/// Two description lines per tag energy, at num*2 and num*2 + 1. The e_ arrays are used when
	/// gameSystem.japan is false.
	/// </summary>
	private string[] tagenergy_setumei;
	private string[] e_tagenergy_setumei;
	/// <summary>
	/// Tag energy names, indexed by the value tag_energy_get returns.
	/// </summary>
	private string[] tagenergy_name;
	private string[] e_tagenergy_name;
}
