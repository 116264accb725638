/*
 * Runs two menus in this part of gameSystem: an encounter-rate menu (the mayose_ methods) and an
 * arena entry menu (tougijyou_ctrl with chk_tougijyou_souki). mayose_init seeds the selection
 * fields, then mayose_ctrl and mayose_draw run each frame against the same GameLib fields. Both
 * find the current area slot by passing the player's tile to monster_group_get and reading
 * map_mayose_dat_tbl, falling back to slot 0. The per-area level in scr_hensu[1235 + slot] is kept
 * within a range that mayose_lv_min_get and mayose_lv_max_get derive from scr_hensu[1275 + slot].
 */
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public partial class gameSystem
{










	/// <summary>
	/// Resets the menu state before the first frame. The sel_ctrl_init call builds a three-entry
	/// list with selEqu 1, so the cursor starts on the middle option.
	/// </summary>
	private void mayose_init(gameSystem.GameLib app)
	{
		app.selGrp = 0;
		app.selMnu = 1;
		app.selEqu = 1;
		app.selAsk = 0;
		int num = 0;
		// The area slot is looked up only when scr_hensu[299] is positive; otherwise slot 0 is
		// used.
		if (app.scr_hensu[299] > 0)
		{
			int num2 = this.monster_group_get(app, (int)app.gchr_x[(int)app.plyIdx] / app.map_cel_size, (int)app.gchr_y[(int)app.plyIdx] / app.map_cel_size, 1);
			// The table is read at even indices only, and -1 there means the group has no slot of
			// its own.
			if (num2 >= 0 && this.map_mayose_dat_tbl[num2 * 2] != -1)
			{
				num = (int)this.map_mayose_dat_tbl[num2 * 2];
			}
		}
		// Writing 100 widens the level range: mayose_lv_min_get returns 0 and mayose_lv_max_get
		// returns 5, so levels 0 to 4 become valid.
		if (app.scr_hensu[277] == 12)
		{
			app.scr_hensu[1275 + num] = 100;
		}
		app.selGrp = (int)app.scr_hensu[1235 + num];
		this.sel_ctrl_init(app, 1, app.selEqu, 3);
		app.sftKeyChg = 3;
		this.shared_data.key_spr_not_draw = 1;
		app.scr_flg[177] = 3;
	}

	/// <summary>
	/// Has three modes in selMnu: 0 adjusts the area's level, 1 picks one of three options, and 2
	/// confirms the picked option. flag records a tap that should act as a confirm key in the same
	/// frame.
	/// </summary>
	private void mayose_ctrl(gameSystem.GameLib app)
	{
		bool flag = false;
		// The slot is looked up again every frame rather than cached, so it follows the player's
		// current tile.
		int num = this.monster_group_get(app, (int)app.gchr_x[(int)app.plyIdx] / app.map_cel_size, (int)app.gchr_y[(int)app.plyIdx] / app.map_cel_size, 1);
		int idx = 0;
		if (num >= 0 && this.map_mayose_dat_tbl[num * 2] != -1)
		{
			idx = (int)this.map_mayose_dat_tbl[num * 2];
		}
		if (app.map_portal_pha == 0)
		{
			app.cptDrw |= 4194304;
		}
		// Direct key selection is skipped in confirm mode and while any joyCnt bit in mask 1225 is
		// set.
		if (app.selMnu != 2 && (app.joyCnt & 1225L) == 0L)
		{
			if ((app.joyTrg & 507904L) != 0L)
			{
				app.selMnu = 0;
				// The picked key index is stored directly as the level, without the min/max clamp
				// used by the stepping branches below.
				int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 507904L);
				if ((int)app.scr_hensu[1235 + idx] != sc_key_idx)
				{
					app.scr_hensu[1235 + idx] = (short)sc_key_idx;
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
				}
			}
			else if ((app.joyTrg & 3670016L) != 0L)
			{
				app.selMnu = 1;
				// Subtracting 5 turns the key index into an option index. Tapping the already
				// selected option, or changing option in touch mode, sets flag so the confirm
				// branch runs in the same frame.
				int num2 = this.get_sc_key_idx(app.joyTrg & 3670016L) - 5;
				if (app.selEqu != num2)
				{
					app.selEqu = num2;
					this.sel_ctrl_init(app, 1, app.selEqu, app.selMax);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
		}
		if (app.selMnu == 0)
		{
			// Closing takes one of two paths. When map_portal_pha is 0, only scr_hensu[276] and
			// [277] are set. Otherwise the selection fields are cleared and gamPha is restored
			// from bk_gamPha. Mode 1 repeats the same block.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				this.shared_data.key_spr_not_draw = 0;
				if (app.map_portal_pha == 0)
				{
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				else
				{
					this.shared_data.key_spr_not_draw = 0;
					app.map_portal_pha = 0;
					app.sftKeyChg = 2;
					app.sftKeyChg2 = 5;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					app.selSys = 0;
					app.selGrp = 0;
					app.gamPha = (short)app.bk_gamPha;
				}
				app.not_flip_cnt = 1;
			}
			// Stepping down wraps to the top of the range. With a range of only level 2 (max 3,
			// min 2), 2 becomes 1, which is below 2 and is reset to 2. The value is unchanged, so
			// no sound plays.
			if ((app.joyCnt & 128L) != 0L)
			{
				short num3 = app.scr_hensu[1235 + idx];
				app.scr_hensu[1235 + idx] -= 1;
				if ((int)app.scr_hensu[1235 + idx] < this.mayose_lv_min_get(app, idx))
				{
					app.scr_hensu[1235 + idx] = (short)(this.mayose_lv_max_get(app, idx) - 1);
				}
				if (num3 != app.scr_hensu[1235 + idx])
				{
					this.snd_req_sub(app, 23, 1);
				}
			}
			else if ((app.joyCnt & 64L) != 0L)
			{
				short num4 = app.scr_hensu[1235 + idx];
				// Stepping up wraps to the bottom of the range. When scr_hensu[1275 + idx] is 100,
				// level 4 becomes 5, which reaches the max of 5, so the level wraps to 0.
				app.scr_hensu[1235 + idx] += 1;
				if ((int)app.scr_hensu[1235 + idx] >= this.mayose_lv_max_get(app, idx))
				{
					app.scr_hensu[1235 + idx] = (short)this.mayose_lv_min_get(app, idx);
				}
				if (num4 != app.scr_hensu[1235 + idx])
				{
					this.snd_req_sub(app, 23, 1);
				}
			}
			else if ((app.joyTrg & 9L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.selMnu = 1;
			}
		}
		else if (app.selMnu == 1)
		{
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				this.shared_data.key_spr_not_draw = 0;
				if (app.map_portal_pha == 0)
				{
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				else
				{
					this.shared_data.key_spr_not_draw = 0;
					app.map_portal_pha = 0;
					app.sftKeyChg = 2;
					app.sftKeyChg2 = 5;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					app.selSys = 0;
					app.selGrp = 0;
					app.gamPha = (short)app.bk_gamPha;
				}
				app.not_flip_cnt = 1;
			}
			// Option 1 can always be confirmed. Options 0 and 2 need kakin_dat_get to be at least
			// 10, the same test mayose_draw uses to grey them out.
			if ((app.joyTrg & 1024L) != 0L || flag)
			{
				if (app.selEqu == 1 || this.kakin_dat_get(app) >= 10)
				{
					this.snd_req_sub(app, 24, 1);
					app.selMnu = 2;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
				}
			}
			else if ((app.joyTrg & 9L) != 0L)
			{
				this.snd_req_sub(app, 23, 1);
				app.selMnu = 0;
			}
			else
			{
				// When no key acts, sel_ctrl moves the cursor and returns the new option index.
				app.selEqu = this.sel_ctrl(app, true);
			}
		}
		else if (app.selMnu == 2)
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
			{
				int sc_key_idx2 = this.get_sc_key_idx(app.joyTrg & 49152L);
				if (app.selAsk != sc_key_idx2)
				{
					app.selAsk = sc_key_idx2;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			// The cancel bit (256) and a selAsk of 0 both return to the option list with the
			// cursor kept on selEqu. Any other answer commits the choice.
			if ((app.joyTrg & 256L) != 0L || (app.joyTrg & 1024L) != 0L || flag)
			{
				if ((app.joyTrg & 256L) != 0L || app.selAsk == 0)
				{
					this.snd_req_sub(app, 24, 1);
					app.selMnu = 1;
					this.sel_ctrl_init(app, 1, app.selEqu, 3);
				}
				else
				{
					this.snd_req_sub(app, 24, 1);
					this.shared_data.key_spr_not_draw = 0;
					if (app.map_portal_pha == 0)
					{
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
					}
					else
					{
						// In the portal case, a map effect and a sound start here. map_portal_pha
						// is not cleared on this path.
						app.map_rewrite_flg = 1;
						this.efe_set(app, 22, 12, 0, 0, 0);
						app.map_effect_mode = 1;
						this.snd_req_sub(app, 30, 1);
					}
					app.scr_flg[198] = 1;
					// scr_hensu[1077] receives a group id. Options 0 and 2 use 220 or 226 plus
					// haichi_iwa_idx, treating -1 as 0. Option 1 draws a random entry from the row
					// of map_monster_group_tbl indexed by the raw group num, not by idx.
					if (app.selEqu == 0)
					{
						int num5 = this.haichi_iwa_idx(app);
						if (num5 == -1)
						{
							num5 = 0;
						}
						app.scr_hensu[1077] = (short)(220 + num5);
					}
					else if (app.selEqu == 1)
					{
						int num6 = this.srnd(app) % this.map_monster_group_tbl[num].Length;
						app.scr_hensu[1077] = this.map_monster_group_tbl[num][num6];
					}
					else
					{
						int num7 = this.haichi_iwa_idx(app);
						if (num7 == -1)
						{
							num7 = 0;
						}
						app.scr_hensu[1077] = (short)(226 + num7);
					}
					if (app.map_portal_pha != 0)
					{
						app.scr_hensu[317] = 220;
					}
					app.not_flip_cnt = 1;
				}
			}
			else
			{
				app.selAsk = this.sel_ctrl(app, true);
			}
		}
	}

	/// <summary>
	/// The parallel arrays are indexed by option 0 to 2: Japanese and English labels, font size,
	/// text x and y, second-line offset, and window x, y and height. The middle option gets a
	/// larger font and a taller window.
	/// </summary>
	private void mayose_draw(gameSystem.GameLib app)
	{
		string[] array = new string[]
		{
			"壺ボーナス敵を呼び寄せ",
			"すぐに戦闘開始！",
			"岩ボーナス敵を呼び寄せ"
		};
		string[] array2 = new string[]
		{
			"１戦闘　　１０",
			"（３連続戦闘）",
			"１戦闘　　１０"
		};
		string[] array3 = new string[]
		{
			"Summon bonus jars",
			"Fight!",
			"Summon bonus blocks"
		};
		string[] array4 = new string[]
		{
			"10 each battle",
			"(3 consecutive battles)",
			"10 each battle"
		};
		int[] array5 = new int[]
		{
			18,
			24,
			18
		};
		int[] array6 = new int[]
		{
			225,
			479,
			735
		};
		int[] array7 = new int[]
		{
			441,
			436,
			441
		};
		int[] array8 = new int[]
		{
			24,
			30,
			24
		};
		int[] array9 = new int[]
		{
			102,
			357,
			612
		};
		int[] array10 = new int[]
		{
			413,
			398,
			413
		};
		int[] array11 = new int[]
		{
			100,
			130,
			100
		};
		// -1 tells mayose_gauge_draw to mark no level. The stored level is passed only in mode 0
		// when sys_save[31] is nonzero.
		int value = -1;
		int num = this.monster_group_get(app, (int)app.gchr_x[(int)app.plyIdx] / app.map_cel_size, (int)app.gchr_y[(int)app.plyIdx] / app.map_cel_size, 1);
		int idx = 0;
		if (num >= 0 && this.map_mayose_dat_tbl[num * 2] != -1)
		{
			idx = (int)this.map_mayose_dat_tbl[num * 2];
		}
		this.draw_menu_back(app);
		this.window_draw(app, 6, 8, 948, 74, 16, 0, 100);
		this.window_draw(app, 91, 140, 778, 174, 16, 1, 100);
		this.window_draw(app, 357, 306, 246, 64, 1, 1, 100);
		// Flag 16384 marks the highlighted window in modes 1 and 2. A touch region 19 + i is
		// registered only for options that can be confirmed.
		for (int i = 0; i < 3; i++)
		{
			int num2 = 1;
			if (app.selMnu >= 1 && app.selEqu == i)
			{
				num2 |= 16384;
			}
			this.window_draw(app, array9[i], array10[i], 246, array11[i], num2, 2, 100);
			if (i == 1 || this.kakin_dat_get(app) >= 10)
			{
				this.sys_key_req(19 + i, array9[i], array10[i], 246, array11[i], 1, 2);
			}
		}
		int num3 = 100;
		if (japan)
		{
			this.draw_ptn_sub2(app, 293, 225, 463, 75, 75, 0, 100, num3, 0, 0, 0, 0, 0, 0);
			this.draw_ptn_sub2(app, 293, 735, 463, 75, 75, 0, 100, num3, 0, 0, 0, 0, 0, 0);
		}
		else
		{
			this.draw_ptn_sub2(app, 293, 156, 463, 75, 75, 0, 100, num3, 0, 0, 0, 0, 0, 0);
			this.draw_ptn_sub2(app, 293, 666, 463, 75, 75, 0, 100, num3, 0, 0, 0, 0, 0, 0);
		}
		int x = 91;
		int y = 140;
		this.draw_ptn(app, 180, x + 263, y + 12);
		if (app.sys_save[31] != 0 && app.selMnu == 0)
		{
			value = (int)app.scr_hensu[1235 + idx];
		}
		// Gauge style 0 is used when the range value is 100; any other value uses style 1.
		if (app.scr_hensu[1275 + idx] == 100)
		{
			this.mayose_gauge_draw(app, x + 90, y + 77, 0, idx, value);
		}
		else
		{
			this.mayose_gauge_draw(app, x + 90, y + 77, 1, idx, value);
		}
		this.__setColor(app, 16777215);
		this.setHutiColor(app, 0);
		if (japan)
		{
			this.drawString_sub(app, "敵遭遇率設定", x + 263 + 126, y + 12 + 4, 9);
			this.drawString_sub(app, "現在のエリアの敵遭遇率を調整したり、敵を呼び寄せ連続戦闘を", 480, 16, 9);
			this.drawString_sub(app, "行ったり出来ます。岩・壺グループを呼び寄せる事も可能です。", 480, 46, 9);
		}
		else
		{
			// The value returned by setFont(0, 999) is kept as the size to restore once the
			// English header lines are drawn 2 points smaller.
			int font = this.setFont(0, 999);
			this.setFont(0, font - 2);
			this.drawString_sub(app, "Encounter rate settings", x + 263 + 126, y + 12 + 4, 9);
			this.drawString_sub(app, "The encounter rate and consecutive battles with groups", 480, 16, 9);
			this.drawString_sub(app, "of jars and stone blocks can be set in the current area.", 480, 46, 9);
			this.setFont(0, font);
		}
		for (int j = 0; j < 3; j++)
		{
			if (japan)
			{
				this.setFont(0, array5[j]);
			}
			else
			{
				this.setFont(0, array5[j] - 2);
			}
			this.__setColor(app, 16777215);
			if (app.selMnu >= 1 && app.selEqu == j)
			{
				this.__setColor(app, 16776960);
			}
			// This check runs after the selection colour, so a locked option stays grey even while
			// it is highlighted.
			if (j != 1 && this.kakin_dat_get(app) < 10)
			{
				this.__setColor(app, 9737364);
			}
			if (japan)
			{
				this.drawString_sub(app, array[j], array6[j], array7[j], 9);
				this.drawString_sub(app, array2[j], array6[j], array7[j] + array8[j], 9);
			}
			else
			{
				this.drawString_sub(app, array3[j], array6[j], array7[j], 9);
				// In English, the second line of each side option is shifted right by 12 pixels;
				// the middle option is not shifted.
				if (j != 1)
				{
					this.drawString_sub(app, array4[j], array6[j] + 12, array7[j] + array8[j], 9);
				}
				else
				{
					this.drawString_sub(app, array4[j], array6[j], array7[j] + array8[j], 9);
				}
			}
		}
		this.window_draw(app, 675, 83, 194, 55, 16, 0, 100);
		this.draw_ptn(app, 293, 713, 95);
		this.__setColor(app, 16777215);
		this.draw_kazu_str_sub(app, this.kakin_dat_get(app), 1, 818, 99, 1, 8, 19, 0);
		this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
		// In confirm mode the screen is dimmed, and dialog entry 25 + selEqu is shown from the
		// Japanese or English tables.
		if (app.selMnu == 2)
		{
			this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (japan)
			{
				if (app.selEqu == 0)
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[25], this.menu_sel_ans_str_tbl[25], 2, app.selAsk, 14, 0);
				}
				else if (app.selEqu == 1)
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[26], this.menu_sel_ans_str_tbl[26], 2, app.selAsk, 14, 0);
				}
				else if (app.selEqu == 2)
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[27], this.menu_sel_ans_str_tbl[27], 2, app.selAsk, 14, 0);
				}
			}
			else if (app.selEqu == 0)
			{
				this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[25], this.e_menu_sel_ans_str_tbl[25], 2, app.selAsk, 14, 0);
			}
			else if (app.selEqu == 1)
			{
				this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[26], this.e_menu_sel_ans_str_tbl[26], 2, app.selAsk, 14, 0);
			}
			else if (app.selEqu == 2)
			{
				this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[27], this.e_menu_sel_ans_str_tbl[27], 2, app.selAsk, 14, 0);
			}
		}
	}

	/// <summary>
	/// Returns an exclusive upper bound: 5 when the range value is 100, 4 when it is 50, and 3
	/// otherwise. Paired with the minimum, the valid levels are 0 to 4, 1 to 3, or only 2.
	/// </summary>
	private int mayose_lv_max_get(gameSystem.GameLib app, int mayose_idx)
	{
		int result = 0;
		if (app.scr_hensu[1275 + mayose_idx] == 100)
		{
			result = 5;
		}
		else if (app.scr_hensu[1275 + mayose_idx] == 50)
		{
			result = 4;
		}
		else
		{
			result = 3;
		}
		return result;
	}

	/// <summary>
	/// Returns the inclusive lower bound: 0, 1 or 2 for range values of 100, 50 and anything else.
	/// </summary>
	private int mayose_lv_min_get(gameSystem.GameLib app, int mayose_idx)
	{
		int result = 0;
		if (app.scr_hensu[1275 + mayose_idx] == 100)
		{
			result = 0;
		}
		else if (app.scr_hensu[1275 + mayose_idx] == 50)
		{
			result = 1;
		}
		else
		{
			result = 2;
		}
		return result;
	}

	/// <summary>
	/// Advances through stages in selGrp: 0 picks selEqu, 1 picks selMnu, 2 (the final else) asks
	/// for confirmation and pays, and 3 shows a message when the payment cannot be made. A bit in
	/// cptDrw is set on every frame.
	/// </summary>
	private void tougijyou_ctrl(gameSystem.GameLib app)
	{
		bool flag = false;
		app.cptDrw |= 262144;
		if (app.selGrp == 0)
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 507904L) != 0L)
			{
				int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 507904L);
				if (app.selEqu != sc_key_idx)
				{
					app.selEqu = sc_key_idx;
					this.sel_ctrl_init(app, 1, app.selEqu, app.selMax);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			// Cancelling at stage 0 stores 99 in scr_hensu[18] before closing, instead of a
			// selEqu.
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				app.scr_hensu[18] = 99;
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
			}
			else if ((app.joyTrg & 1024L) != 0L || flag)
			{
				// Entry 0 is always open. Any other entry needs scr_flg[122 + (selEqu - 1) * 3];
				// for example, selEqu 2 checks flag 125.
				if (app.selEqu == 0 || (int)app.scr_flg[122 + (app.selEqu - 1) * 3] != 0)
				{
					this.snd_req_sub(app, 24, 1);
					app.selGrp++;
					app.selMnu = 0;
					this.sel_ctrl_init(app, 1, app.selMnu, 3);
				}
			}
			else
			{
				app.selEqu = this.sel_ctrl(app, true);
			}
		}
		else if (app.selGrp == 1)
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L)
			{
				int sc_key_idx2 = this.get_sc_key_idx(app.joyTrg & 114688L);
				if (app.selMnu != sc_key_idx2)
				{
					app.selMnu = sc_key_idx2;
					this.sel_ctrl_init(app, 1, app.selMnu, app.selMax);
					this.snd_req_sub(app, 23, 1);
				}
				else
				{
					flag = true;
				}
			}
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				app.selGrp--;
				int max = 4;
				// Going back rebuilds the first list with 4 entries when scr_flg[128] is set, and
				// with 3 otherwise.
				if ((int)app.scr_flg[128] == 0)
				{
					max = 3;
				}
				this.sel_ctrl_init(app, 1, app.selEqu, max);
			}
			else if ((app.joyTrg & 1024L) != 0L || flag)
			{
				// The sub-entry flag index is 120 + selEqu * 3 + selMnu - 1. For selEqu 1 and
				// selMnu 2, that is flag 124.
				if (app.selMnu == 0 || (int)app.scr_flg[120 + app.selEqu * 3 + app.selMnu - 1] != 0)
				{
					this.snd_req_sub(app, 24, 1);
					app.selGrp++;
					app.selAsk = 0;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
				}
			}
			else
			{
				app.selMnu = this.sel_ctrl(app, true);
			}
		}
		else if (app.selGrp == 3)
		{
			// Any key in mask 17408 dismisses the message, restores sftKeyChg to 3 and returns to
			// stage 1, not to the confirmation.
			if ((app.joyTrg & 17408L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				app.sftKeyChg = 3;
				app.selGrp = 1;
				this.sel_ctrl_init(app, 1, app.selMnu, 3);
			}
		}
		else
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
			{
				int sc_key_idx3 = this.get_sc_key_idx(app.joyTrg & 49152L);
				if (app.selAsk != sc_key_idx3)
				{
					app.selAsk = sc_key_idx3;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			if ((app.joyTrg & 256L) != 0L || (app.joyTrg & 1024L) != 0L || flag)
			{
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 24, 1);
				}
				else
				{
					this.snd_req_sub(app, 24, 1);
				}
				if ((app.joyTrg & 256L) != 0L || app.selAsk == 0)
				{
					app.selGrp--;
					this.sel_ctrl_init(app, 1, app.selMnu, 3);
				}
				else if (this.sint_get(app, app.scr_hensu, 308) >= this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1])
				{
					app.scr_hensu[18] = (short)app.selEqu;
					app.scr_hensu[19] = (short)app.selMnu;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.scr_flg[142] = 1;
					app.scr_hensu[28] = 0;
					// scr_flg[200] records the result of chk_tougijyou_souki, called with column 0
					// of the same row.
					app.scr_flg[200] = ((!this.chk_tougijyou_souki(app, (int)this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 0])) ? (sbyte)0 : (sbyte)1);
					this.hen_gold_add(app, this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] * -1);
					app.not_flip_cnt = 1;
				}
				else
				{
					app.sftKeyChg = 0;
					app.selGrp = 3;
				}
			}
			else
			{
				app.selAsk = this.sel_ctrl(app, true);
			}
		}
	}

	/// <summary>
	/// Averages scr_hensu[738 + i] + 1 over the six slots whose scr_hensu[269 + i] is not negative,
	/// using integer division, and returns true when the average is at most level + 5. For example,
	/// two counted slots holding 9 and 12 give (10 + 13) / 2 = 11, so level 6 returns true.
	/// </summary>
	private bool chk_tougijyou_souki(gameSystem.GameLib app, int level)
	{
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < 6; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				num += (int)(app.scr_hensu[738 + i] + 1);
				num2++;
			}
		}
		num /= num2;
		if (num <= level + 5)
		{
			return true;
		}
		return false;
	}
}
