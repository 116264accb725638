#region Using Directives

using System;
#if !UNITY_ENGINE
#else
#endif


#endregion
public partial class gameSystem
{
	// The name entry's keypad: by mode, the characters (name_str_tbl codes) each of its 15 keys
	// (5 rows of 3) gives, pressed once, twice… Modes 0-2 are the left column's letters, small
	// letters and digits, 3-5 the right column's hiragana, katakana and signs (get_input_info
	// groups the codes the same way: below 26, 52, 67, 148 and 277). No sign is shipped.
	private short[][][] name_input_btn_tbl = {
		// 0: ABC DEF GHI JKL MNO PQRS TUV WXYZ
		new short[][] { new short[] { 0, 1, 2 }, new short[] { 3, 4, 5 }, new short[] { 6, 7, 8 }, new short[] { 9, 10, 11 }, new short[] { 12, 13, 14 }, new short[] { 15, 16, 17, 18 }, new short[] { 19, 20, 21 }, new short[] { 22, 23, 24, 25 } },
		// 1: abc def ghi jkl mno pqrs tuv wxyz
		new short[][] { new short[] { 26, 27, 28 }, new short[] { 29, 30, 31 }, new short[] { 32, 33, 34 }, new short[] { 35, 36, 37 }, new short[] { 38, 39, 40 }, new short[] { 41, 42, 43, 44 }, new short[] { 45, 46, 47 }, new short[] { 48, 49, 50, 51 } },
		// 2: 1 2 3 4 5 6 7 8 9 0 (space) ! ? . -
		new short[][] { new short[] { 53 }, new short[] { 54 }, new short[] { 55 }, new short[] { 56 }, new short[] { 57 }, new short[] { 58 }, new short[] { 59 }, new short[] { 60 }, new short[] { 61 }, new short[] { 52 }, new short[] { 62 }, new short[] { 63 }, new short[] { 64 }, new short[] { 65 }, new short[] { 66 } },
		// 3: あいうえおぁぃぅぇぉ かきくけこがぎぐげご さしすせそざじずぜぞ たちつてとっだぢづでど なにぬねの はひふへほばびぶべぼぱぴぷぺぽ まみむめも やゆよゃゅょ らりるれろ わをんー
		new short[][] { new short[] { 67, 68, 69, 70, 71, 138, 139, 140, 141, 142 }, new short[] { 72, 73, 74, 75, 76, 113, 114, 115, 116, 117 }, new short[] { 77, 78, 79, 80, 81, 118, 119, 120, 121, 122 }, new short[] { 82, 83, 84, 85, 86, 143, 123, 124, 125, 126, 127 }, new short[] { 87, 88, 89, 90, 91 }, new short[] { 92, 93, 94, 95, 96, 128, 129, 130, 131, 132, 133, 134, 135, 136, 137 }, new short[] { 97, 98, 99, 100, 101 }, new short[] { 102, 103, 104, 144, 145, 146 }, new short[] { 105, 106, 107, 108, 109 }, new short[] { 110, 111, 112, 147 } },
		// 4: アイウエオァィゥェォヴ カキクケコガギグゲゴ サシスセソザジズゼゾ タチツテトッダヂヅデド ナニヌネノ ハヒフヘホバビブベボパピプペポ マミムメモ ヤユヨャュョ ラリルレロ ワヲンー
		new short[][] { new short[] { 148, 149, 150, 151, 152, 219, 220, 221, 222, 223, 228 }, new short[] { 153, 154, 155, 156, 157, 194, 195, 196, 197, 198 }, new short[] { 158, 159, 160, 161, 162, 199, 200, 201, 202, 203 }, new short[] { 163, 164, 165, 166, 167, 224, 204, 205, 206, 207, 208 }, new short[] { 168, 169, 170, 171, 172 }, new short[] { 173, 174, 175, 176, 177, 209, 210, 211, 212, 213, 214, 215, 216, 217, 218 }, new short[] { 178, 179, 180, 181, 182 }, new short[] { 183, 184, 185, 225, 226, 227 }, new short[] { 186, 187, 188, 189, 190 }, new short[] { 191, 192, 193, 147 } },
		// 5: none
		new short[0][],
	};
	// The left column, rows 0-3: modes 0-2 and "ret", the delete key.
	private string[] name_input_str_tbl = { "ABC", "abc", "123", "ret" };
	// The right column, rows 0-3: modes 3-5 and the key that takes the name.
	private string[] name_input_str2_tbl = { "かな", "カナ", "記号", "OK" };
	// The sign pages (mode 5): previous page, next page, back, delete.
	private string[] name_input_str3_tbl = { "前へ", "次へ", "戻る", "削除" };
	// The keys' labels, by mode.
	private string[][] name_input_btn_str_tbl = {
		new string[] { "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ" },
		new string[] { "abc", "def", "ghi", "jkl", "mno", "pqrs", "tuv", "wxyz" },
		new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "SPACE", "!", "?", ".", "-" },
		new string[] { "あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わ" },
		new string[] { "ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワ" },
		new string[0],
	};

    private void name_input_ctrl(GameLib app, int input_mode)
	{
		int a, idx, m, d, i, j, n, y, x;
		int fullFlg = 0;
		int fig_chg = 0;
		int name_input_max = 10;
        if (input_mode == 0)
        {
            app.cptDrw |= 65536;
        }
        else
        {
            name_input_max = KEY_DIR_4;
        }
		if (app.selGrp == 0)
		{
            // キャラ変更設定
            if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0 && (app.joyTrg & 507904L) != 0)
			{
				idx = get_sc_key_idx(app.joyTrg & 507904L);
				if (idx != app.show_chr)
				{
					app.show_chr = (sbyte) idx;

					if (touch_mode == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						fig_chg = 1;
					}
				}
				else
				{
					fig_chg = 1;
				}
			}
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
                snd_req_sub(app, KEY_DIR_10, 1);
                app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
				shared_data.key_spr_not_draw = 0;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || fig_chg == 1)
			{
                snd_req_sub(app, KEY_DIR_10, 1);
                app.selGrp = 1;
				app.selEqu = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.name_input_idx = 0;
				a = 0;
				while (a < 10)
				{
					m = 1112 + app.scr_hensu[269 + app.show_chr] * 10 * 2;
                    app.input_name[a] = (short)(((app.scr_flg[m + a * 2] & 255) | ((app.scr_flg[(m + a * 2) + 1] & 255) << 8)));
					if ((a > 0 && app.input_name[a - 1] >= 67) || app.input_name[a] != -1)
					{
						app.name_input_idx++;
					}
					a++;
				}
				if (japan)
				{
					app.name_input_mode = 3;
				}
				else
				{
					app.name_input_mode = 0;
				}
				app.name_input_end_chk = 1;
			}
			else if (app.player_max > 1)
			{
				app.show_chr = (sbyte) sel_ctrl(app, true);
			}
		}
		else if (app.selGrp == 1)
		{
			if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0 && app.selOptSta == 0 && (app.joyTrg & 549755797504L) != 0)
			{
				idx = get_sc_key_idx(app.joyTrg & 549755797504L);
				if (idx != app.itemIdx)
				{
					app.itemIdx = (sbyte) idx;
					
					if (touch_mode == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						fig_chg = 1;
					}
				}
				else
				{
					fig_chg = 1;
				}
			}
			fullFlg = 0;
			if (app.genCnt > 0)
			{
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.name_input_cnt = 0;
					m = app.input_name[app.name_input_idx];
					if (app.name_input_idx < name_input_max)
					{
						app.name_input_idx++;
						if (m >= 67)
						{
							app.name_input_idx++;
						}
					}
					if (app.selOptSta == 0 && app.name_input_idx > 0)
					{
						app.name_input_end_chk = 1;
					}
					fullFlg = 1;
				}
			}
			if (fullFlg == 0)
			{
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
                    if (input_mode == 0)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    if (app.selOptSta == 0)
					{
                        if (input_mode == 0)
                        {
                            app.selGrp = 3;
                            app.selAsk = 1;
                            app.name_input_end_chk = 0;
                        }
                        else
                        {
                            app.not_flip_cnt = 1;
                            app.bcombo_name_end = 1;
                        }
					}
					else
					{
						app.genFlg = 0;
						app.selOptSta = 0;
						app.itemIdx = app.menu_csr;
						app.itemIdxSta = 0;
						app.name_input_mode = (short) app.menu_idx_start;
						if (app.name_input_idx > 0)
						{
							app.name_input_end_chk = 1;
						}
					}
				}
				else if (app.genFlg != 0 && (app.joyCnt & (((1 | 8) | 64) | 128)) != 0)
				{
					if (app.genFlg == 1)
					{
						if ((app.joyCnt & 128) != 0)
						{
							app.selUse = 2;
							app.genFlg = 2;
                            snd_req_sub(app, KEY_DIR_9, 1);
						}
						else if ((app.joyCnt & 64) != 0)
						{
							app.itemIdx = 9;
							app.genFlg = 0;
                            snd_req_sub(app, KEY_DIR_9, 1);
						}
					}
					else
					{
						if ((app.joyCnt & 1) != 0)
						{
							app.selUse--;
							if (app.selUse < 0)
							{
								app.selUse = 2;
							}
						}
						else if ((app.joyCnt & 8) != 0)
						{
							app.selUse++;
							if (app.selUse >= 3)
							{
								app.selUse = 0;
							}
						}
						else if ((app.joyCnt & 128) != 0)
						{
							app.itemIdx = 3 * (app.selUse + 2) - 1;
							app.genFlg = 0;
						}
						else
						{
							if (app.selUse == 2)
							{
								app.selUse = 3;
								app.genFlg = 1;
							}
							else
							{
								app.itemIdx = 3 * (app.selUse + 1);
								app.genFlg = 0;
							}
						}
                        snd_req_sub(app, KEY_DIR_9, 1);
                    }
				}
				else if (app.selOptSta == 0)
				{
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || fig_chg != 0)
					{
						a = app.itemIdx % 5;
						if (a == 0)
						{
							idx = app.itemIdx / 5;
							if (idx < 3)
							{
								app.name_input_mode = (short) idx;
								snd_req_sub(app, KEY_DIR_10, 1);
								app.name_input_on_flg = 1;
							}
							else if (idx == 3 && app.name_input_idx > 0)
							{
								if (app.genCnt == 0)
								{
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;
									if (app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67)
									{
										app.name_input_idx--;
										app.input_name[app.name_input_idx] = -1;
									}
								}
								else
								{
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}
								if (app.name_input_idx == 0)
								{
									app.name_input_end_chk = 0;
								}
								snd_req_sub(app, KEY_DIR_10, 1);
								app.name_input_on_flg = 1;
							}
						}
						else if (a == 4)
						{
							idx = app.itemIdx / 5;
							if (idx < 3)
							{
								m = app.name_input_mode;
								app.name_input_mode = (short) (idx + 3);
								snd_req_sub(app, KEY_DIR_10, 1);
								app.name_input_on_flg = 1;
								if (idx == 2)
								{
									app.selOptSta = 1;
									app.menu_csr = app.itemIdx;
									app.itemIdx = 0;
									app.selOpt = 0;
									app.menu_idx_start = m;
									app.name_input_on_flg = 0;
									app.name_input_end_chk = 0;
								}
							}
							else if (app.name_input_end_chk != 0)
							{
                                snd_req_sub(app, KEY_DIR_10, 1);
                                app.selGrp = 2;
								app.selAsk = 1;
							}
						}
						else
						{
							idx = app.itemIdx / 5;
							n = app.itemIdx % 5 - 1;
							idx = idx * 3 + n;
							m = name_input_btn_tbl[app.name_input_mode].Length;
							fullFlg = 0;
							if ((app.name_input_mode == 0 && idx >= m) 
							|| (app.name_input_mode == 1 && idx >= m) 
							|| (app.name_input_mode == 2 && (idx >= m || name_input_btn_tbl[app.name_input_mode][idx][0] == -1)) 
							|| (app.name_input_mode >= 3 && app.name_input_mode < 5 && idx >= m) 
							|| (app.name_input_mode == 5 && idx >= 15))
							{
								fullFlg = 1;
							}
							if (fullFlg == 0)
							{
								if ((app.name_input_mode < 3 && app.name_input_idx < name_input_max) || (app.name_input_mode >= 3 && app.name_input_idx + 1 < name_input_max))
								{
									m = name_input_btn_tbl[app.name_input_mode][idx].Length;
									j = i = -1;
									d = app.input_name[app.name_input_idx];
									if (d != -1)
									{
										i = get_input_info(app, d, out j);
									}
									if (d == -1)
									{
										app.name_input_cnt = 0;
										if (app.name_input_mode < 3 && name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67 
										&& app.name_input_idx + 1 >= name_input_max)
										{
											fullFlg = 1;
										}
									}
									else
									{
										if (app.name_input_cnt >= m)
										{
											app.name_input_cnt = 0;
										}
										x = get_input_info(app, name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt], out y);
										if (x != 2 && x != 5 && i == x && y == j)
										{
											app.name_input_cnt++;
											if (app.name_input_cnt >= m)
											{
												app.name_input_cnt = 0;
											}
										}
										else
										{
											app.name_input_cnt = 0;
											m = app.name_input_idx;
											if (app.name_input_idx < name_input_max)
											{
												app.name_input_idx++;
												if (d >= 67)
												{
													app.name_input_idx++;
												}
											}
											if (app.name_input_idx >= name_input_max || ( name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67 && app.name_input_idx + 1 >= name_input_max))
											{
												app.name_input_idx = (short) m;
												fullFlg = 1;
											}
										}
									}
									if (fullFlg == 0)
									{
										app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt];
										if (app.input_name[app.name_input_idx] >= 67)
										{
											app.input_name[app.name_input_idx + 1] = -1;
										}
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.genCnt = KEY_DIR_21;
                                        app.name_input_on_flg = 1;
									}
									else
									{
										snd_req_sub(app, KEY_DIR_10, 1);
                                        app.selGrp = 4;
                                        app.name_input_end_chk = 0;
									}
								}
								else
								{
									snd_req_sub(app, KEY_DIR_10, 1);
                                    app.selGrp = 4;
                                    app.name_input_end_chk = 0;
                                }
							}
						}
					}
					else
					{
						a = app.itemIdx;
						if (japan || a % 5 != 4 || (app.joyCnt & (1 | 8)) == 0)
						{
							item_csr_ctrl(app, 5, KEY_DIR_11, 5, false);
							idx = a / 5;
							n = a % 5;
							if (japan)
							{
								if (n == 0)
								{
									if ((app.joyCnt & 1) != 0 && app.itemIdx / 5 == 4)
									{
										app.itemIdx -= (sbyte) 5;
									}
									else if ((app.joyCnt & 8) != 0 && app.itemIdx / 5 == 4)
									{
										app.itemIdx = 0;
									}
								}
								else if (n == 4)
								{
									if ((app.joyCnt & 1) != 0 && app.itemIdx / 5 == 4)
									{
										app.itemIdx -= (sbyte) 5;
									}
									else if ((app.joyCnt & 8) != 0 && app.itemIdx / 5 == 4)
									{
										app.itemIdx = 4;
									}
								}
								else
								{
									if (idx == 4)
									{
										if ((app.joyCnt & 128) != 0 && app.itemIdx % 5 == 0)
										{
											app.itemIdx = (sbyte) (app.itemIdx / 5 * 5 + 3);
										}
										else if ((app.joyCnt & 64) != 0 && app.itemIdx % 5 == 4)
										{
											app.itemIdx = (sbyte) (app.itemIdx / 5 * 5 + 1);
										}
									}
								}
							}
							else if (n == 0)
							{
								if ((app.joyCnt & 1) != 0 && app.itemIdx / 5 == 4)
								{
									app.itemIdx -= (sbyte) 5;
								}
								else if ((app.joyCnt & 8) != 0 && app.itemIdx / 5 == 4)
								{
									app.itemIdx = 0;
								}
							}
							else
							{
								if (idx == 4)
								{
									if ((app.joyCnt & 128) != 0 && app.itemIdx % 5 == 0)
									{
										app.itemIdx = (sbyte) (app.itemIdx / 5 * 5 + 3);
									}
									else if ((app.joyCnt & 64) != 0 && app.itemIdx % 5 == 4)
									{
										app.itemIdx = (sbyte) (app.itemIdx / 5 * 5 + 1);
									}
								}
								else
								{
									if ((app.joyCnt & 128) != 0 && app.itemIdx % 5 == 4)
									{
										app.itemIdx = KEY_DIR_5;
									}
									else if ((app.joyCnt & 64) != 0 && app.itemIdx % 5 == 4)
									{
										if (app.itemIdx / 5 == 4)
										{
											app.itemIdx = (sbyte) (app.itemIdx / 5 * 5 + 1);
										}
										else
										{
											app.itemIdx = KEY_DIR_5;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0)
					{
						if ((app.joyTrg & 245760L) != 0)
						{
							app.selUse = get_sc_key_idx(app.joyTrg & 245760L);
							fig_chg = 1;
							if ((app.joyCnt & _KEY_DIR_3) != 0)
							{
								app.genFlg = 1;
							}
							else
							{
								app.genFlg = 2;
							}
						}
						else if ((app.joyTrg & 8589672448L) != 0)
						{
							app.itemIdx = (sbyte) (get_sc_key_idx(app.joyTrg & 8589672448L) - 4);
							app.genFlg = 0;
							fig_chg = 1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || fig_chg != 0)
					{
						if (app.genFlg == 0)
						{
							if (app.name_input_idx + 1 < name_input_max)
							{
								a = app.selSys + app.itemIdx;
								app.name_input_cnt = 0;
								if (a < name_input_btn_tbl[app.name_input_mode + app.selOpt].Length)
								{
									app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode + app.selOpt][a][app.name_input_cnt];
									app.input_name[app.name_input_idx + 1] = -1;
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    app.genCnt = KEY_DIR_21;
                                    app.name_input_on_flg = 1;
								}
							}
							else
							{
								snd_req_sub(app, KEY_DIR_10, 1);
                                app.selGrp = 4;
							}
							app.genFlg = 0;
						}
						else
						{
                            snd_req_sub(app, KEY_DIR_10, 1);
                            if (app.selUse == 0)
							{
								app.selSys -= KEY_DIR_1;
								if (app.selSys < 0)
								{
									app.selSys = KEY_DIR_16;
								}
								app.name_input_on_flg = 1;
							}
							else if (app.selUse == 1)
							{
								app.selSys += KEY_DIR_1;
								if (app.selSys >= KEY_DIR_31)
								{
									app.selSys = 0;
								}
								app.name_input_on_flg = 1;
							}
							else if (app.selUse == 2)
							{
								app.genFlg = 0;
								app.selOptSta = 0;
								app.itemIdx = app.menu_csr;
								app.selSys = 0;
								app.name_input_mode = (short) app.menu_idx_start;
								if (app.name_input_idx > 0)
								{
									app.name_input_end_chk = 1;
								}
							}
							else if (app.name_input_idx > 0)
							{
								if (app.genCnt == 0)
								{
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;
									if (app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67)
									{
										app.name_input_idx--;
										app.input_name[app.name_input_idx] = -1;
									}
								}
								else
								{
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}
								app.name_input_on_flg = 1;
							}
						}
					}
					else
					{
						a = app.itemIdx;
						item_csr_ctrl(app, 5, KEY_DIR_1, 3, false);
						if (((app.joyCnt & 128) != 0 && a % 3 == 0) || ((app.joyCnt & 64) != 0 && a % 3 == 2))
						{
							if (a % 3 == 0)
							{
								app.genFlg = 1;
								app.selUse = 3;
							}
							else
							{
								app.genFlg = 2;
								if (a / 3 < 2)
								{
									app.selUse = 0;
								}
								else if (a / 3 >= 3)
								{
									app.selUse = 2;
								}
								else
								{
									app.selUse = 1;
								}
							}
						}
					}
				}
			}
		}
		else if (app.selGrp == 4)
		{
            // 入力出来ない
			if ((app.joyTrg & 17664) != 0)
			{
                snd_req_sub(app, KEY_DIR_10, 1);
                app.selGrp = 1;
				if (app.name_input_idx > 0)
				{
					app.name_input_end_chk = 1;
				}
			}
		}
		else
		{
            // 名前確認
			if ((app.joyCnt & (_KEY_DIR_SELECT | DEF_KEY_MOVE)) == 0 && (app.joyTrg & 49152) != 0)
			{
				idx = get_sc_key_idx(app.joyTrg & 49152);
				if (idx != app.selAsk)
				{
					app.selAsk = (sbyte) idx;
					if (touch_mode == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						fig_chg = 1;
					}
				}
				else
				{
					fig_chg = 1;
				}
			}
			if ((app.joyTrg & 1280) != 0 || fig_chg != 0)
			{
                snd_req_sub(app, KEY_DIR_10, 1);
                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.selAsk == 1)
				{
					if (app.selGrp == 3)
					{
						if (app.input_chr_no == -1)
						{
							app.selGrp = 0;
                            app.name_input_end_chk = 0;
                        }
						else
						{
                            app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
					else if (input_mode == 0)
					{
                        var buff = new System.Text.StringBuilder();
						a = 0;
						while (a < name_input_max)
						{
							if (app.input_name[a] != -1)
							{
                                buff.Append(name_str_tbl[app.input_name[a]].ToString());
								if (app.input_name[a] >= 67)
								{
									a++;
								}
							}
							a++;
						}

						if (app.show_chr < 4)
						{
							name_data_set(app, buff.ToString(), app.scr_hensu[269 + app.show_chr]);
							name_str_set(app, app.scr_hensu[269 + app.show_chr]);
						}
						else
						{
							name_data_set(app, buff.ToString(), app.show_chr);
							name_str_set(app, app.show_chr);
						}

						if (app.input_chr_no == -1)
						{
							name_input_init(app, -1);
						}
						else
						{
                            app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
					else
					{
                        app.not_flip_cnt = 1;
                    }
				}
				else
				{
					app.selGrp = 1;
					if (app.name_input_idx > 0)
					{
						app.name_input_end_chk = 1;
					}
				}
			}
			else if ((app.joyCnt & ((1 << 6) | (1 << 7))) != 0)
			{
                snd_req_sub(app, KEY_DIR_9, 1);
                app.selAsk = (sbyte) (((app.selAsk + 1)) & 1);
			}
		}
	}

	private void name_input_draw(GameLib app, int input_mode)
	{
		int a, b, c, d, f, g, h, i, j, l, n;
		int name_input_max = 10;
		if (input_mode != 0)
		{
			name_input_max = KEY_DIR_4;
		}
		draw_menu_back(app);
		if (app.selGrp == 0)
		{
			party_stat_draw(app, -1, -1, 0, 0, 0, 1);
			if (japan)
			{
				sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_16], menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0);
			}
			else
			{
				sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_16], e_menu_sel_ans_str_tbl[KEY_DIR_16], app.player_max, app.show_chr, 14, 0);
			}
		}
		else
		{
			h = app.scr_hensu[269 + (app.show_chr)];
			app.sys_key_req_hosei_flg = 1;
			setFont(0, KEY_DIR_SHARP);
			i = KEY_DIR_10;
			j = 240;
			if (app.selOptSta == 0)
			{
				window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 0, 100);
				d = app.itemIdxSta;
				g = 0;
				while (g < 5)
				{
					f = 0;
					while (f < 5)
					{
						b = 1;
						n = 1;
						l = 0;
						if (app.itemIdx == g * 5 + f && app.selGrp < 2 && app.sys_save[KEY_DIR_17] != 0)
						{
							b |= (1 << 14);
							n = 3;
						}
						if (f == 0 || f == 4)
						{
							if (f == 0)
							{
								if (g < name_input_str_tbl.Length)
								{
									if (l == 0)
									{
										window_draw(app, i, 94 + g * 110, 167, 86, b, n, 100);
									}
									else
									{
										window_draw(app, i, 94 + g * 110, 167, 86, 1, 3, 100);
									}
									if (app.selGrp == 1)
									{
										sys_key_req(14 + g * 5 + f, i, 94 + g * 110, 167, 86, 1, 2);
									}
									__setColor(app, 16777215);
									if ((b & (1 << 14)) != 0)
									{
										__setColor(app, 16776960);
									}
									if (name_input_str_tbl[g] == "ret")
									{
										if (japan)
										{
											drawString_sub(app, "削除", i + 83, 114 + g * 110, 9);
										}
										else
										{
											drawString_sub(app, "Delete", i + 83, 114 + g * 110, 9);
										}
									}
									else
									{
										drawString_sub(app, name_input_str_tbl[g], i + 83, 114 + g * 110, 9);
									}
								}
							}
							else
							{
								if (g < name_input_str2_tbl.Length)
								{
									if (japan || g == 3)
									{
										if (l == 0)
										{
											window_draw(app, i + 745, 94 + g * 110, 167, 86, b, n, 100);
										}
										else
										{
											window_draw(app, i + 745, 94 + g * 110, 167, 86, 1, 3, 100);
										}
										if (app.selGrp == 1)
										{
											sys_key_req(14 + g * 5 + f, i + 745, 94 + g * 110, 167, 86, 1, 2);
										}
										__setColor(app, 16777215);
										if ((b & (1 << 14)) != 0)
										{
											__setColor(app, 16776960);
										}
										if (g == 3 && app.name_input_end_chk == 0)
										{
											__setColor(app, 9737364);
										}
										drawString_sub(app, name_input_str2_tbl[g], i + 745 + 83, 114 + g * 110, 9);
									}
								}
							}
						}
						else
						{
							if (l == 0)
							{
								window_draw(app, j + (f - 1) * 162, 94 + g * 110, 155, 86, b, n, 100);
							}
							else
							{
								window_draw(app, j + (f - 1) * 162, 94 + g * 110, 155, 86, 1, 3, 100);
							}
							if (app.selGrp == 1)
							{
								sys_key_req(14 + g * 5 + f, j + (f - 1) * 162, 94 + g * 110, 155, 86, 1, 2);
							}
							c = app.name_input_mode;
							if (app.name_input_mode == 5 && app.selOptSta == 0)
							{
								c = 3;
							}
							if (d < name_input_btn_str_tbl[c].Length)
							{
								__setColor(app, 16777215);
								if ((b & (1 << 14)) != 0)
								{
									__setColor(app, 16776960);
								}
								drawString_sub(app, name_input_btn_str_tbl[c][d], j + 77 + (f - 1) * 162, 114 + g * 110, 9);
							}
							d++;
						}
						f++;
					}
					g++;
				}
			}
			else
			{
				g = 0;
				while (g < 5)
				{
					f = 0;
					while (f < 2)
					{
						if (f == 0 && g < 3)
						{
							window_draw(app, i, 94 + g * 110, 167, 86, 1, 1, 100);
							if (g < name_input_str_tbl.Length)
							{
								__setColor(app, 16777215);
								if (name_input_str_tbl[g] == "ret")
								{
									if (japan)
									{
										drawString_sub(app, "削除", i + KEY_DIR_16, 104 + g * 110, 8);
									}
									else
									{
										drawString_sub(app, "Delete", i + KEY_DIR_16, 104 + g * 110, 8);
									}
								}
								else
								{
									drawString_sub(app, name_input_str_tbl[g], i + 83, 114 + g * 110, 1);
								}
							}
						}
						else
						{
							if (g == 0)
							{
								window_draw(app, i + 745, 94 + g * 110, 167, 86, 1, 1, 100);
								if (g < name_input_str2_tbl.Length)
								{
									__setColor(app, 16777215);
									drawString_sub(app, name_input_str2_tbl[g], i + 745 + 83, 114 + g * 110, 1);
								}
							}
						}
						f++;
					}
					g++;
				}
				fillRectRGB(-screen_ofx, 0, screen_width, screen_height, -1728053248, 0, 1);
				window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 0, 100);
				a = 0;
				while (a < 4)
				{
					b = 1;
					n = 1;
					l = 0;
					if (app.selUse == a && app.genFlg != 0 && app.sys_save[KEY_DIR_17] != 0)
					{
						n = 3;
						b |= (1 << 14);
					}
					if (a < 3)
					{
						g = a + 1;
						f = i + 745;
					}
					else
					{
						g = 3;
						f = i;
					}
					if (l == 0)
					{
						window_draw(app, f, 94 + g * 110, 167, 86, b, n, 100);
					}
					else
					{
						window_draw(app, f, 94 + g * 110, 167, 86, 1, 3, 100);
					}
					__setColor(app, 16777215);
					if ((b & (1 << 14)) != 0)
					{
						__setColor(app, 16776960);
					}
					drawString_sub(app, name_input_str3_tbl[a], f + 83, 114 + g * 110, 9);
					if (app.selGrp == 1)
					{
						sys_key_req(14 + a, f, 94 + g * 110, 167, 86, 1, 2);
					}
					a++;
				}
				if (japan)
				{
					drawString_sub(app, get_str_large_num(app, app.selSys / KEY_DIR_1 + 1, 1) + "／３", i + 83, 554, 9);
				}
				else
				{
					drawString_sub(app, get_str_large_num(app, app.selSys / KEY_DIR_1 + 1, 1) + "/3", i + 83, 554, 9);
				}
				d = app.selSys;
				g = 0;
				while (g < 5)
				{
					f = 0;
					while (f < 3)
					{
						b = 1;
						n = 1;
						l = 0;
						if (app.itemIdx == g * 3 + f && app.selGrp < 2 && app.genFlg == 0 && app.sys_save[KEY_DIR_17] != 0)
						{
							b |= (1 << 14);
							n = 3;
						}
						if (l == 0)
						{
							window_draw(app, j + f * 162, 94 + g * 110, 155, 86, b, n, 100);
						}
						else
						{
							window_draw(app, j + f * 162, 94 + g * 110, 155, 86, 1, 3, 100);
						}
						if (app.selGrp == 1)
						{
							sys_key_req(KEY_DIR_4 + g * 3 + f, j + f * 162, 94 + g * 110, 155, 86, 1, 2);
						}
						if (d < name_input_btn_str_tbl[app.name_input_mode + app.selOpt].Length)
						{
							__setColor(app, 16777215);
							if ((b & (1 << 14)) != 0)
							{
								__setColor(app, 16776960);
							}
							drawString_sub(app, name_input_btn_str_tbl[app.name_input_mode + app.selOpt][d], j + 77 + f * 162, 114 + g * 110, 9);
						}
						d++;
						f++;
					}
					g++;
				}
			}

            // Name
			setFont(0, KEY_DIR_10);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (japan)
			{
				drawString_sub(app, "名前を決めてください", 480, KEY_DIR_2, 9);
			}
			else
			{
				drawString_sub(app, "Please enter a name.", 480, KEY_DIR_2, 9);
			}
			f = 480 - KEY_DIR_10 * name_input_max / 4;
			a = 0;
			while (a < name_input_max)
			{
				__setColor(app, 16777215);
				if (app.name_input_idx == a && app.sysTim / 10 % 2 == 0)
				{
					drawString_sub(app, "■", f, KEY_DIR_MENU, 8);
					__setColor(app, 0);
				}
				if (app.input_name[a] != -1)
				{
                    string mozi = name_str_tbl[app.input_name[a]].ToString();
					drawString_sub(app, mozi, f, KEY_DIR_MENU, 8);
					if (app.input_name[a] >= 67)
					{
						a++;
					}
					f += get_str_width(mozi);
				}
				a++;
			}
			app.sys_key_req_hosei_flg = 0;
			app.name_input_on_flg = 0;
			if (app.selGrp == 4)
			{
				fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				window_draw(app, 8, 205, 944, 230, 8, 2, 100);
				__setColor(app, 16777215);
				if (japan)
				{
					drawString_sub(app, "これ以上入力できません！", 480, 307, 9);
				}
				else
				{
					drawString_sub(app, "No more letters can be used!", 480, 307, 9);
				}
				draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
			else if (app.selGrp >= 2)
			{
				fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				if (japan)
				{
					if (app.selGrp == 2)
					{
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_17], menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0);
					}
					else
					{
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_18], menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0);
					}
				}
				else
				{
					if (app.selGrp == 2)
					{
						sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_17], e_menu_sel_ans_str_tbl[KEY_DIR_17], 2, app.selAsk, 14, 0);
					}
					else
					{
						sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_18], e_menu_sel_ans_str_tbl[KEY_DIR_18], 2, app.selAsk, 14, 0);
					}
				}
			}
		}
	}

    // カーソルの中にある文字から情報を取る
    private int get_input_info(GameLib app, int moji_idx, out int btn_pos)
	{
		int a, d;
		int ret = 0;
		int m, n;
		int[] border = new int[]{KEY_DIR_12, KEY_DIR_ANA_ALL3, 67, 148, 277, 9999};
		m = border.Length;
		a = 0;
		while (a < m)
		{
			if ((a == 0 && moji_idx >= 229 && moji_idx < 253) || (a == 1 && moji_idx >= 253 && moji_idx < 277) || moji_idx < border[a])
			{
				break;
			}
			a++;
		}
		ret = a;
		btn_pos = -1;
		switch (ret)
		{
            case 2:
                break;
            case 5:
                break;
            default:
                m = name_input_btn_tbl[ret].Length;
                a = 0;
                while (a < m)
                {
                    n = name_input_btn_tbl[ret][a].Length;
                    d = 0;
                    while (d < n)
                    {
                        if (name_input_btn_tbl[ret][a][d] == moji_idx)
                        {
                            btn_pos = a;
                            a = m;
                            break;
                        }
                        d++;
                    }
                    a++;
                }
                break;
        }
		return ret;
	}

    private int get_char_to_idx(char moji)
    {
        return name_str_tbl.IndexOf(moji);
    }
}
