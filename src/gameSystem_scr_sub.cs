using System;
using System.Text;

public partial class gameSystem
{
	/*-------------------------------------------------------------------------
	// スクリプト・メッセージ制御（scr_go_sub の周り）
	-------------------------------------------------------------------------*/

	// 記憶したサウンド番号（%M..97 / 命令43の9997で記憶、96 / 9996で再生）
	private int scr_snd_memo;

	// メッセージ表示の残りフレーム。scr_msg_draw が 4 を入れ、paint_sub が毎フレーム減らす。
	private int msg_show_flg;
	// msg_show_flg が 0 の間は 5 に戻される待ち数
	private int msg_skip_wait;

	// 戻るキーで選択肢を閉じた後、キーを離すまで戻るボタンを無効にする
	private bool isBackKeyReturn;

	/// <summary>
	/// Runs the event script for one frame. A request in scr_hensu[0] (1 command script, 2 talk,
	/// 3 map start, 4 NPC event) is what makes the interpreter run; the script itself clears
	/// scr_hensu[0], scr_hensu[3] and flag 36 when the event is over. While nothing is requested
	/// and no message is up, the interpreter is parked on the entry label scr_idxw, so the next
	/// request starts from there.
	/// </summary>
	private void scr_go(GameLib app, int mode)
	{
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.scr_hensu[0] == 0)
		{
			app.scr_idx = app.scr_idxw;
			return;
		}
		// A message opened by the opcodes starts typing on the next call, after joy_wait has held
		// back the key that started it.
		scr_go_sub(app, mode);
	}

	/// <summary>
	/// Ends the current page and sets up the next one. The finished page goes to the message
	/// history, a jump left by %J/%R/%Z/%j is taken (msg_jmp_chk), and the window is cleared. When
	/// scr_msg_idx still points into the text, typing goes on with the next page; when it is -1
	/// the message is over and the interpreter resumes on the next call. Mode 1 (key advance and
	/// skip) also clears the window layers and portraits here; the mode 0 callers do that
	/// themselves (cptDraw_clr, bup_init).
	/// </summary>
	private void next_msg_set(GameLib app, int mode)
	{
		int i;

		for (i = 0; i < 4; i++)
		{
			app.save_now_scr_msg[i] = app.now_scr_msg[i];
		}
		msg_rireki_set(app);

		if (mode != 0)
		{
			cptDraw_clr(app, app.bup_not_clr);
		}

		msg_jmp_chk(app);
		scr_msg_clr(app);

		// '\B' keeps the portraits for one page only; the wait 3 caller reads the old value first.
		app.bup_not_clr = false;
	}

	/// <summary>
	/// Index just past the arguments of the % code that starts at s[idx], read the way
	/// _code_drawString reads them: no argument for %@, one character for the digit codes and for
	/// any code without '(', fixed digit counts for %V, %~, %h, %M, %N, %l and the digit form of
	/// %E, a digit before the list for %X, and the step lists of %m.
	/// </summary>
	private int msg_code_end(string s, int idx)
	{
		int a = idx + 1;
		int len = s.Length;

		if (a >= len)
		{
			return len;
		}
		char cc = s[a];
		a++;
		switch (cc)
		{
			case '@':
				break;
			case 'V':
			case '~':
				a += 2;
				break;
			case 'h':
			case 'M':
			case 'N':
				a += 3;
				break;
			case 'l':
				a += 7;
				break;
			case 'E':
				if (a < len && s[a] == '(')
				{
					a = msg_code_paren_end(s, a);
				}
				else
				{
					a += 9;
				}
				break;
			case 'X':
				a++;
				if (a < len && s[a] == '(')
				{
					a = msg_code_paren_end(s, a);
				}
				break;
			case 'm':
				while (a < len && s[a] != '(')
				{
					a++;
				}
				a = msg_code_paren_end(s, a);
				// '+(' opens another step, '+E', '+A' and '+L' add options.
				while (a < len && s[a] == '+')
				{
					a++;
					if (a < len && s[a] != '(')
					{
						a++;
					}
					if (a < len && s[a] == '(')
					{
						a = msg_code_paren_end(s, a);
					}
				}
				break;
			default:
				if (a < len && s[a] == '(')
				{
					a = msg_code_paren_end(s, a);
				}
				else
				{
					a++;
				}
				break;
		}
		if (a > len)
		{
			a = len;
		}
		return a;
	}

	/// <summary>
	/// Index just past the ')' that closes the '(' at s[idx].
	/// </summary>
	private int msg_code_paren_end(string s, int idx)
	{
		int depth = 0;

		for (; idx < s.Length; idx++)
		{
			if (s[idx] == '(')
			{
				depth++;
			}
			else if (s[idx] == ')')
			{
				depth--;
				if (depth <= 0)
				{
					return idx + 1;
				}
			}
		}
		return s.Length;
	}

	/// <summary>
	/// Splits base_str into the visible text (plain_str, used to measure the width) and the string
	/// _code_drawString can draw (draw_str). Codes may be written as "%C3%" with a closing '%', as
	/// get_wep_name_code mode 0 and the script text do; the closing '%' is dropped from draw_str.
	/// Codes without it are copied as they are.
	/// </summary>
	private void del_com_str(GameLib app, StringBuilder plain_str, StringBuilder draw_str, string base_str)
	{
		int i = 0;
		int end;

		while (i < base_str.Length)
		{
			if (base_str[i] == '%')
			{
				end = msg_code_end(base_str, i);
				draw_str.Append(base_str, i, end - i);
				if (end < base_str.Length && base_str[end] == '%')
				{
					end++;
				}
				i = end;
			}
			else
			{
				plain_str.Append(base_str[i]);
				draw_str.Append(base_str[i]);
				i++;
			}
		}
	}

	/// <summary>
	/// Takes the text of a top message line (the % codes removed) into a top_msg slot, recorded in
	/// top_msg_id so that %T (get_top_msg_idx) fills that slot's table row. If %T of this page
	/// already took an empty slot, the text goes there.
	/// </summary>
	private void del_msg_com(GameLib app, string msg)
	{
		StringBuilder text = new StringBuilder();
		int i = 0;
		int idx;
		int j;

		while (i < msg.Length)
		{
			if (msg[i] == '%')
			{
				// The work string and number codes (%w, %W; '%b' becomes "%w2") keep their text,
				// as _code_drawString shows it.
				if (i + 2 < msg.Length && (msg[i + 1] == 'w' || msg[i + 1] == 'W') && msg[i + 2] >= '0' && msg[i + 2] <= '9')
				{
					j = msg[i + 2] - '0';
					if (msg[i + 1] == 'w')
					{
						if (j >= 2)
						{
							j -= 2;
						}
						text.Append(StrKeta(app, app.code_put_work_str[j], 0));
					}
					else
					{
						text.Append(NumKeta(app, app.code_put_work[j], 0));
					}
				}
				i = msg_code_end(msg, i);
			}
			else
			{
				text.Append(msg[i]);
				i++;
			}
		}

		idx = app.top_msg_id;
		if (idx < 0 || idx >= 30 || app.top_msg_tbl[idx][0] == 9999 || !string.IsNullOrEmpty(app.top_msg[idx]))
		{
			for (idx = 0; idx < 30; idx++)
			{
				if (app.top_msg_tbl[idx][0] == 9999 && string.IsNullOrEmpty(app.top_msg[idx]))
				{
					break;
				}
			}
			if (idx >= 30)
			{
				return;
			}
		}
		app.top_msg[idx] = text.ToString();
		app.top_msg_id = idx;
	}

	/// <summary>
	/// Leaves only the % codes of a top message line in buf. The text has gone to top_msg through
	/// del_msg_com, and the codes stay in the window line so scr_msg_code_set still runs them (%T
	/// among them).
	/// </summary>
	private void del_msg_str(GameLib app, StringBuilder buf, string msg)
	{
		int i = 0;
		int end;

		while (i < msg.Length)
		{
			if (msg[i] == '%')
			{
				end = msg_code_end(msg, i);
				buf.Append(msg, i, end - i);
				i = end;
			}
			else
			{
				i++;
			}
		}
	}

	/// <summary>
	/// Slot for a new top message (%T), or -1 when all 30 are in use. The slot del_msg_com filled
	/// with this page's text comes first; otherwise the first free slot without text.
	/// </summary>
	private int get_top_msg_idx(GameLib app)
	{
		int i = app.top_msg_id;

		if (i >= 0 && i < 30 && app.top_msg_tbl[i][0] == 9999 && !string.IsNullOrEmpty(app.top_msg[i]))
		{
			return i;
		}
		for (i = 0; i < 30; i++)
		{
			if (app.top_msg_tbl[i][0] == 9999 && string.IsNullOrEmpty(app.top_msg[i]))
			{
				app.top_msg_id = i;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Sets the typing step from the text speed option sys_save[6]. One character counts KEY_DIR_6
	/// in scr_msg_cnt_max, so 0 (slow) reveals half a character per frame and 1 (normal) one.
	/// Setting 2 shows each page at once (scr_go_sub tests sys_save[6] == 2 itself).
	/// </summary>
	private void txt_spd_chg(GameLib app)
	{
		switch (app.sys_save[6])
		{
			case 0:
				app.scr_msg_cnt_add = KEY_DIR_6 / 2;
				break;
			case 2:
				app.scr_msg_cnt_add = KEY_DIR_6 * 2;
				break;
			default:
				app.scr_msg_cnt_add = KEY_DIR_6;
				break;
		}
	}

	/// <summary>
	/// Rebuilds the map characters while a message is up once a flag or variable changed by a
	/// message code (chrMakChk), the same rebuild the end opcode does, so characters appear or
	/// leave during the conversation.
	/// </summary>
	private void mes_chr_make_chk(GameLib app)
	{
		if (app.chrMakChk && app.scr_hensu[1] != 0)
		{
			if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
			{
				char_make_ctrl(app);
			}
			app.chrMakChk = false;
		}
	}

	/// <summary>
	/// Looks for the map event that is due now (chk_event on the current map). The event number
	/// goes to scr_hensu[275] and its message is prepared by eve_msg_go_chk_sub. True when an event
	/// was found.
	/// </summary>
	private bool eve_msg_go_chk(GameLib app)
	{
		short ev = 9999;

		if (app.scr_hensu[299] > 0)
		{
			ev = chk_event(app, 0, app.scr_hensu[299]);
		}
		app.scr_hensu[275] = ev;
		eve_msg_go_chk_sub(app, ev);
		return ev != 9999;
	}

	/// <summary>
	/// Prepares the message of map event ev: it becomes the current map event and its label
	/// 10000 + ev goes to the jump label scr_hensu[293], as msg_jmp_chk does for labels 10000 to
	/// 10169. 9999 (no event) only clears the label, so map_msg_eve keeps the event just shown.
	/// </summary>
	private void eve_msg_go_chk_sub(GameLib app, short ev)
	{
		if (ev == 9999)
		{
			app.scr_hensu[293] = 9999;
			return;
		}
		app.map_msg_eve = ev;
		app.scr_hensu[293] = (short)(10000 + ev);
	}

	/// <summary>
	/// Marks map event ev as done (scr_flg[230 + ev]), so chk_event skips it from now on.
	/// </summary>
	private void flg_eve_sys_set(GameLib app, int ev)
	{
		if (ev >= 0 && 230 + ev < 2000 && flg_eve_sys_set_chk(app, ev))
		{
			app.scr_flg[230 + ev] = 1;
		}
	}

	/// <summary>
	/// False while marking the current map event done is held back. A fall back to the map's
	/// start point sets mapEV_clr_cansel to 2, which holds back the next two marks of that event
	/// (map_msg_eve), so it runs again. Other event flags are always allowed.
	/// </summary>
	private bool flg_eve_sys_set_chk(GameLib app, int ev)
	{
		if (app.mapEV_clr_cansel > 0 && ev == app.map_msg_eve)
		{
			app.mapEV_clr_cansel--;
			return false;
		}
		return true;
	}
}
