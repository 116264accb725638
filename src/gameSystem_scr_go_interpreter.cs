/*
 * Advances the event script engine by one step and returns 1 while a message is active or waiting,
 * else 0. When a message is showing or a wait is set, it parses the message bytes in scr_data into
 * display lines, acting on backslash commands and inline marker codes, and then handles one frame
 * of input for the current wait state. Those states are text, choice, effect, code page and skip.
 * Otherwise it runs bytecode from scr_idx until an op starts a message or sets ret. The app state
 * carries results between calls.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Scripting;
#pragma warning disable 414, 219
public partial class gameSystem
{

/// <summary>
/// Mode 1 keeps parsing message bytes until the message index becomes -1, and it skips input
/// handling. Mode 0 parses only while text speed is 0 and no wait or wait count is set, then
/// handles input. Mode is later reused as a local flag.
/// </summary>
private int scr_go_sub(GameLib app, int mode) {
int i;
int j;
int k;
int l;
int m;
int ret;
// Set by a backslash followed by a digit. The next line-break byte then empties the current line
// instead of moving down, and every line break clears it again.
int e_flag = 0;
int s_no;
int bak_data_size;
int bak_msg_idx;
// oldrsta becomes 1 once a marker code is read in this pass. oldrend stays 1 only while every such
// code is a 'j' code. With no_msg_flg they decide wait 4 or 6 for a page that holds codes but no
// visible text.
int oldrsta;
int oldrend;
int itemp;
StringBuilder sbuffer = new StringBuilder();
String buffer;
String buffer2;
String len_str;
// Stays 1 until a visible character is appended in this pass.
int no_msg_flg;
int tmp;
// Becomes 1 when this call parses any message byte. The text-wait branch accepts the advance key
// only while it is still 0.
int scr_str_flg;
// Used by the marker-code parser as a stop flag and code-kind flags. In the bytecode branch stc
// and btc hold a table address and an operand address.
int stc;
int btc;
int btc2;
int btc3;
int retry;
int code;
// Returned unchanged as 0 from the bytecode branch and set to 1 at the end of the message branch.
int result = 0;
bool bak_not_clr;

	// A message is being parsed (index not -1) or a wait state from an earlier call is still
	// pending.
	if ((app.scr_msg_idx != -1)|| (app.scr_msg_wait != 0)) {
		// While map_name_pha is nonzero and flag 71 is clear, message work is suspended. A running
		// effect is stepped, or an effect with bit 128 is dropped, and 1 is returned.
		if ((app.map_name_pha!=0)&&(app.scr_flg[71]==0)) {
			if (app.efe_draw_flg != 0) {
				if ((app.efe_draw_flg&128)==0) {
					disp_efe_ctrl(app);
				}
				else {
					app.efe_draw_flg = 0;
				}
			}
			return (1);
		}
		// The outer loop runs the parse again only when a page ended in wait 6, after next_msg_set
		// has loaded the following message.
		do {
			/* メッセージスクリプトの処理 */
			no_msg_flg = 1;
			oldrsta = 0;
			oldrend = 1;
			scr_str_flg = 0;
			ret = 0;
			do {
				if (app.scr_msg_idx != -1) {
					// A 0xff byte followed by a byte of 0xfc or more ends the message. The
					// position is kept in scr_msg_idx_mem and the index becomes -1, which also
					// ends the inner loop. Wait 1 is set unless old_scr_msg_wait marks the page as
					// already waited on by the wait-4 path.
					if ((int)(app.scr_data[app.scr_msg_idx]&0xff) == 0xff) {
						if ((int)(app.scr_data[app.scr_msg_idx+1]&0xff) >= 0xfc) {
							if (app.old_scr_msg_wait == 0) {
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
					}

					// Bytes are consumed only while no wait is set. scr_msg_wait_cnt drops by one
					// per parsed byte, and while it is nonzero a mode-0 loop stops after one byte.
					if ((app.scr_msg_idx != -1) && (app.scr_msg_wait == 0)) {
						scr_str_flg = 1;
						if (app.scr_msg_wait_cnt != 0) {
							app.scr_msg_wait_cnt--;
						}
						k = (int)((int)app.scr_data[app.scr_msg_idx]&0xff);
						// A zero byte is a line break. scr_msg_line goes up by one while it is
						// below 3; a break read when it is already 3 sets wait 1 instead, so a
						// full page pauses.
						if (k == 0) {
							if (app.old_scr_msg_wait == 0) {
								if (app.scr_msg_line < 3) {
									if (e_flag == 0) {
										app.scr_msg_line++;
									}
									else {
										app.scr_msg[app.scr_msg_line] = "";
										app.a_msg[app.scr_msg_line].Length = 0;
										if (app.scr_msg_line == 0) {
											no_msg_flg = 1;
											oldrsta = 0;
											scr_str_flg = 0;
											oldrend = 1;
										}
									}
								}
								else {
									app.scr_msg_wait = 1;
								}
							}
							app.scr_msg_idx++;
							e_flag = 0;
						}
						else {
							// bak_data_size counts the visible characters added by this byte
							// group. bak_msg_idx lets a pending top message rewind to the group's
							// first byte.
							buffer = "";
							bak_data_size = 0;
							bak_msg_idx = app.scr_msg_idx;
							app.scr_msg_idx++;
							l = (int)((int)app.scr_data[app.scr_msg_idx]&0xff);
							// A second byte of 0x81 or more, with a first byte from
							// USER_KEY_BUTTON_MAX to 0xfb, is converted as one two-byte Shift-JIS
							// character and counts as one visible character.
							if ((0x81 <= l) && (USER_KEY_BUTTON_MAX <= k) && (k <= 0xfb)) {
								buffer = sjis_to_unicode(app.scr_data, (app.scr_msg_idx - 1), 2);
								app.scr_msg_idx++;
								no_msg_flg = 0;
								app.msg_null_flg = 0;
								bak_data_size = 1;
								app.a_msg[app.scr_msg_line].Append(buffer);
							}
							else if (k == 0x5c) {	/* '\\' */
								if (l == 0x47) {	/* 'G' */
									// 'G' calls msg_game_set and enters wait 5, which the input
									// section resolves through scr_hensu[276].
									msg_game_set(app);
									app.scr_msg_wait = 5;
								}
								else if (l == 0x50) {	/* 'P' */
									// 'P' marks a choice. "%@" goes into the line text, sel_cnt
									// counts the choice, and rnd_line_sta and rnd_line_end widen
									// to cover every line holding a choice, for a later 'R'.
									buffer = "%@";
									app.scr_msg_idx++;
									app.sel_cnt++;
									if (app.rnd_line_sta > app.scr_msg_line) app.rnd_line_sta = app.scr_msg_line;
									if (app.rnd_line_end < app.scr_msg_line) app.rnd_line_end = app.scr_msg_line;
								}
								else if (l == 0x55) {	/* 'U' */
									// 'U' starts choice input. A following byte from KEY_DIR_SHARP
									// to 0x39 is consumed, and uin_sindo becomes that byte minus
									// KEY_DIR_SHARP, plus one. Without it uin_sindo is 1. For
									// example KEY_DIR_SHARP+2 gives 3, so choice targets start at
									// id 4020.
									s_no = (int)((int)app.scr_data[app.scr_msg_idx + 1]&0xff);
									
									app.uin_sindo = 0;
									if ((KEY_DIR_SHARP<=s_no) && (s_no<=0x39)) {
										app.uin_sindo = (short)(s_no-KEY_DIR_SHARP);
										app.scr_msg_idx++;
									}
									app.uin_sindo++;
									app.scr_msg_wait = 2;
									app.scr_msg_idx++;
									app.not_flip_cnt = 1;
									if (app.shop_sel_wait != 0) {
										app.not_flip_cnt = app.shop_sel_wait;
									}
								}
								else if (l == 0x43) {	/* 'C' */
									// 'C' parses one character into can_idx, the choice taken on
									// cancel. A non-digit makes Int32.Parse throw here.
									app.can_idx = Int32.Parse(sjis_to_unicode(app.scr_data, (app.scr_msg_idx+1), 1));
									app.scr_msg_idx += 2;
								}
								else if (l == 0x52) {	/* 'R' */
									/* 選択肢の文字列順番ランダム化 */
									s_no = app.rnd_line_end - app.rnd_line_sta + 1;
									for(tmp = 0; tmp < s_no; tmp++) {
										app.rnd_msg_tmp[tmp] = app.scr_msg[app.rnd_line_sta + tmp];
									}

									// Two choice lines use rnd_idx 0 or 1; any other count uses 0
									// to 7. The same rnd_sel_tbl row maps the picked index back
									// when the choice is committed.
									if (s_no == 2) {
										app.rnd_idx = srnd(app) & 1;
									}
									else {
										app.rnd_idx = srnd(app) & 7;
									}

									for(tmp = 0; tmp < s_no; tmp++) {
										app.scr_msg[app.rnd_line_sta + tmp] =
											app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][tmp]];
									}

									app.scr_msg_idx++;
								}
								else if (l == 0x54) {	/* 'T' */
									app.kaiwa_sel_flg = 1;
									app.kaiwa_time = 0;
									// 'T' makes a timed choice. Three characters are parsed and
									// divided by 10, so "120" gives 12, capped at KEY_DIR_16.
									// kaiwa_time restarts at 0, and the choice code treats 270 as
									// expired. The index skips the letter and three digits.
									app.kaiwa_time_add = (sbyte)(Int32.Parse(sjis_to_unicode(app.scr_data, (app.scr_msg_idx+1), 3)));
									app.kaiwa_time_add = (sbyte)(app.kaiwa_time_add / 10);
									if (app.kaiwa_time_add > KEY_DIR_16) {
										app.kaiwa_time_add = KEY_DIR_16;
									}
									app.scr_msg_idx += 4;
								}
								else if (l == 0x53) {	/* 'S' */
									// 'S' sets the current selection from one character. In screen
									// mode 4 with scr_hensu[3994] at 0, the first 'S' stores
									// sel_idx+1 in scr_flg[KEY_DIR_ALL], so 0 there means no
									// default; cancel later subtracts the 1.
									app.sel_idx = (sbyte)(Int32.Parse(sjis_to_unicode(app.scr_data, (app.scr_msg_idx+1), 1)));
									app.scr_msg_idx += 2;
									app.uin_posi[app.sel_idx][2] = 0;
									if (app.scr_hensu[3994] == 0) {
										if (app.scr_hensu[3] == 4) {
											if (app.scr_flg[KEY_DIR_ALL] == 0) {
												app.scr_flg[KEY_DIR_ALL] = (sbyte)(app.sel_idx + 1);
											}
										}
									}
								}
								else if ((l == 0x4b) || (l == 0x4e) || (l == 0x42)) { /* 'K', 'N', 'B' */
									// 'K', 'N' and 'B' wait for a key. 'N' also asks for
									// auto-advance once moving characters stop, and 'B' keeps the
									// picture on the next clear.
									if (l == 0x4e) {
										app.mov_next_chk = true;
									}
									else if (l == 0x42) {
										app.bup_not_clr = true;
									}
									app.scr_msg_idx++;
									// Outside top-message mode this is wait 1. A page with codes
									// but no visible text becomes wait 4, or wait 6 when every
									// code was 'j', so it is applied and skipped in this same
									// call.
									if (app.top_msg_flg == 0) {
										app.scr_msg_wait = 1;
										if ((no_msg_flg != 0)&&(oldrsta != 0)) {
											app.scr_msg_wait = 4;
											if (oldrend == 1) {
												app.scr_msg_wait = 6;
											}
										}
									}
									else {
										// In top-message mode, commands and strings are stripped
										// from the current line and it is joined onto the previous
										// line, and the line index returns to 0. top_msg_flg 2
										// stops this pass from appending to scr_msg, and ret 0
										// arms the rewind for the next visible character.
										StringBuilder del_buffer = new StringBuilder();
										del_msg_com(app, app.scr_msg[app.scr_msg_line]);
										del_msg_str(app, del_buffer, app.scr_msg[app.scr_msg_line]);
										app.scr_msg[app.scr_msg_line] = del_buffer.ToString();
										if (app.scr_msg_line > 0) {
											app.scr_msg[app.scr_msg_line-1] = app.scr_msg[app.scr_msg_line-1] + app.scr_msg[app.scr_msg_line];
											app.scr_msg[app.scr_msg_line] = "";
											app.scr_msg_line = 0;
										}
										app.top_msg_flg = 2;
										ret = 0;
									}
								}
								else if (l == 0x57) {	/* 'W' */
									/* メッセージウエイト */
									app.scr_msg_wait_cnt = KEY_DIR_16;
									app.scr_msg_wait = 1;
									app.scr_msg_idx++;
								}
								else if (l == 0x4d) {	/* 'M' */
									app.uin_cnt_max = (sbyte)(Int32.Parse(sjis_to_unicode(app.scr_data, (app.scr_msg_idx+1), 1)));
									app.scr_msg_idx += 2;
								}
								else if ((l == 0x45) || (l == 0x46)) { /* 'E', 'F' */
									// 'E' and 'F' end the message like the 0xff marker, and 'F'
									// also holds text progress for 3 frames. The scroll offsets
									// are reset and the position is kept in scr_msg_idx_mem.
									if (l == 0x46) {
										app.not_flip_cnt = 3;
									}
									app.wk_scr_ofs_x = 0;
									app.wk_scr_ofs_y = 0;
									app.wk_scr_ofs_chr = 0;
									app.scr_msg_idx_mem = app.scr_msg_idx;
									app.scr_msg_idx = -1;
									if (app.old_scr_msg_wait == 0) {
										app.scr_msg_wait = 1;
									}
									if ((no_msg_flg != 0)&&(oldrsta != 0)) {
										app.scr_msg_wait = 4;
									}
								}
								else if ((KEY_DIR_SHARP <= l) && (l <= 0x39)) {
									// A digit after a backslash only sets e_flag. The index still
									// points at the digit, so it is parsed next as an ordinary
									// byte.
									e_flag = 1;
								}
							}
							else {
								// A single-byte character is converted on its own. The KEY_DIR_23
								// byte instead opens an inline code whose next byte is a letter
								// choosing the code.
								buffer = sjis_to_unicode(app.scr_data, (app.scr_msg_idx-1), 1);
								if (k == KEY_DIR_23) {
									stc = 0;
									btc = 0;
									btc2 = 0;
									btc3 = 0;
									k = (int)((int)app.scr_data[app.scr_msg_idx]&0xff);
									oldrsta = 1;
									// Every code sets oldrsta. Any code other than 'j' clears
									// oldrend, so wait 6 is used only for pages made solely of 'j'
									// codes.
									if (k != 0x6a) {	/* 'j' */
										oldrend = 0;
									}
									if (k == 0x6e) {	/* 'n' */
										/* 名前を表示する */
										btc = 1;
									}
									else if (k == 0x54) {	/* 'T' */
										app.top_msg_flg = 1;
										ret = 1;
									}
									else if (k == 0x62) {	/* 'b' */
										btc2 = (short)(1);
									}
									else if (k == 0x51) {	/* 'Q' */
										btc3 = 1;
									}
									else if (k == 0x71) {	/* 'q' */
										btc3 = 2;
									}
									// Gathers bytes up to the closing KEY_DIR_23 into buffer, so
									// buffer[0] is the opening byte, buffer[1] the letter and the
									// rest arguments. A 0 or 0xff stops the loop without being
									// consumed; the continue jumps to the test with stc set. The
									// closing byte is consumed but never appended.
									do {
										k = (int)((int)app.scr_data[app.scr_msg_idx]&0xff);
										if ((k == 0) || (k == 0xff)) {
											stc = 1;
											continue;
										}
										if (k != KEY_DIR_23) {
											sbuffer.Append(buffer);
											sbuffer.Append(sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
											buffer = sbuffer.ToString();
											sbuffer.Length = 0;
										}
										else {
											stc = 1;
										}
										app.scr_msg_idx++;
									} while (stc == 0);

									// 'n' inserts a name. Position 2 is a digit choosing the
									// source, and position 3 is a length digit, or "A" for 10. For
									// example the arguments '2','5' give the first 5 characters of
									// player name 2.
									if (btc == 1) {
										/* 名前を表示する */
										k = Int32.Parse(buffer.Substring(2, 1));
										len_str = buffer.Substring(3, 1);
										if (len_str.Equals("A")) {
											l = 10;
										}
										else{
											l = Int32.Parse(len_str);
										}
										
										// Sources 0 to 7 are player names, with the length clipped
										// to the name; asking for 10 from a 4-character name gives
										// the whole name.
										if (k < 8) {
											if (l > app.ply_name_tbl[k].Length) {
												l = app.ply_name_tbl[k].Length;
											}
											buffer = app.ply_name_tbl[k].Substring(0, l);
										}
										else if (k == 8) {
											if (app.scr_flg[201] != 0) {
												buffer = "" + slong_get(app, app.scr_hensu, 1079);
											}
											else if (app.scr_flg[202] != 0) {
												buffer = "" + app.btl_total_dam;
											}
											else if (app.scr_flg[221] != 0) {
												buffer = "" + (app.scr_hensu[764] + 1);
											}
											else if (app.scr_flg[222] != 0) {
												buffer = "" + (app.btl_toppa_klv + 1);
											}
										}
										else {
											// Other sources index a group-name table by
											// scr_hensu[KEY_DIR_4]*9 + scr_hensu[KEY_DIR_5]*3 +
											// scr_hensu[KEY_DIR_SHARP]; values 1, 2 and 0 give
											// entry 15. japan selects the table.
											if (japan == true) {
												buffer = tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4]*3*3+app.scr_hensu[KEY_DIR_5]*3+app.scr_hensu[KEY_DIR_SHARP]];
											}
											else {
												buffer = e_tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4]*3*3+app.scr_hensu[KEY_DIR_5]*3+app.scr_hensu[KEY_DIR_SHARP]];
											}
										}
										bak_data_size = buffer.Length;
										app.a_msg[app.scr_msg_line].Append(buffer);
									}
									else if (btc2 != 0) {
										// 'b' inserts code_put_work_str at the digit in position
										// 2.
										k = l = (Int32.Parse(buffer.Substring(2, 1)));
										buffer = buffer2 = app.code_put_work_str[l];
										bak_data_size = buffer.Length;
										// If the stored string holds "%C", the part from position
										// 3 up to the next "%C" is kept and written back. For
										// example "012XYZ%Cq" becomes "XYZ".
										if (buffer.IndexOf("%C") >= 0) {
											l = buffer.IndexOf("%C", 3);
											buffer2 = buffer.Substring(3, l - 3);
											bak_data_size = buffer2.Length;
											app.code_put_work_str[k] = buffer2;
										}
										// The line text in scr_msg receives "%w2", while a_msg
										// receives the plain text. bak_data_size is the plain text
										// length.
										buffer = "%w2";
										app.a_msg[app.scr_msg_line].Append(buffer2);
									}
									else if (btc3 != 0) {
										// 'Q' and 'q' show a flag or variable. Position 3 is 0 for
										// a flag, otherwise a variable; position 4 is a one-digit
										// addend, and the index runs from position 6 to just
										// before the last character. For a 9-character buffer with
										// '1', '2' and "15" there, the result is scr_hensu[15]+2,
										// formatted by get_str_large_num for 'Q' or as plain
										// decimal for 'q'.
										try {
											k = Int32.Parse(buffer.Substring(3, 1));
											l = Int32.Parse(buffer.Substring(4, 1));
											m = Int32.Parse(buffer.Substring(6, buffer.Length - 6 - 1));

											if (k == 0) {
												if (btc3 == 1) {
													buffer = get_str_large_num(app, app.scr_flg[m] + l, 1);
												}
												else {
													buffer = "" + (app.scr_flg[m] + l);
												}
											}
											else {
												if (btc3 == 1) {
													buffer = get_str_large_num(app, app.scr_hensu[m] + l, 1);
												}
												else {
													buffer = "" + (app.scr_hensu[m] + l);
												}
											}
											bak_data_size = buffer.Length;
											app.a_msg[app.scr_msg_line].Append(buffer);
										}
										catch (Exception) {
											buffer = "##エラー##";
											bak_data_size = buffer.Length;
											app.a_msg[app.scr_msg_line].Append(buffer);
										}
									}
								}
								else {
									// Any other byte is a visible character of width 1.
									no_msg_flg = 0;
									app.msg_null_flg = 0;
									bak_data_size = 1;
									app.a_msg[app.scr_msg_line].Append(buffer);
								}

								// After a top message has been merged (top_msg_flg set, ret reset
								// to 0), the next character group is not appended. The index
								// rewinds to its first byte and wait 4 is set, so it is shown on
								// the next page.
								if ((app.top_msg_flg != 0)&&(ret == 0)) {
									app.top_msg_flg = 0;
									app.scr_msg_wait = 4;
									ret = 2;
									app.scr_msg_idx = bak_msg_idx;
								}
							}
							// Appends buffer to the current display line unless a top-message
							// merge or rewind happened or the line index is 3. scr_msg_cnt_max
							// grows by bak_data_size*KEY_DIR_6, the target scr_msg_put_cnt counts
							// up to; 4 visible characters add 4*KEY_DIR_6.
							app.old_scr_msg_wait = 0;
							if ((app.top_msg_flg != 2)&&(ret != 2)&&(app.scr_msg_line < 3)) {
								sbuffer.Append(app.scr_msg[app.scr_msg_line]);
								sbuffer.Append(buffer);
								app.scr_msg[app.scr_msg_line] = sbuffer.ToString();
								sbuffer.Length = 0;
								app.scr_msg_cnt[app.scr_msg_line] = app.scr_msg_cnt[app.scr_msg_line]+bak_data_size;
								app.scr_msg_cnt_max += bak_data_size*KEY_DIR_6;
							}
						}
					}
				}
			} while ((app.scr_msg_idx != -1)&&((mode == 1) || ((app.scr_msg_spd == 0)&&(app.scr_msg_wait == 0)&&(app.scr_msg_wait_cnt == 0))));
			// Wait 6 means the page held only 'j' codes. They are applied, the next message is
			// loaded, and parsing repeats within this call.
			retry = 0;
			if (app.scr_msg_wait == 6) {
				scr_msg_code_set(app);
				next_msg_set(app, 0);
				retry = 1;
			}
		} while (retry != 0);
		// Soft-key assignments are cleared on every call except in wait 5, and the blocks below
		// set them again when they apply.
		if (app.scr_msg_wait != 5) {
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
		}
		// While effect state 1 to 3 runs, or effect requests exceed tefe_lock_cnt outside phase
		// KEY_DIR_MAX, the bits of mask 520 are removed from cptDrw unless mov_next_flg is set.
		app.cptDrw |= app.msgFlg;
		if (((app.efe_draw_flg&127) == 2)
				||((app.efe_draw_flg&127) == 3)
				||((app.efe_draw_flg&127) == 1)
				||((shared_data.effect_req_cnt > app.tefe_lock_cnt)&&(app.gamPha != KEY_DIR_MAX))) {
			if (app.mov_next_flg == false) {
				app.cptDrw = app.cptDrw & (~520);
			}
		}
		// Input is handled only in mode 0, where a skip or history press returns 1 before any wait
		// state is processed.
		if (mode == 0) {
			app.map_rewrite_flg = 1;
			// The skip command is offered only in screen modes 4 and KEY_DIR_8, with history,
			// warp, scr_hensu[276] and skip flag 136 all clear.
			if (app.scr_flg[137] == 0) {
				if ((app.scr_hensu[3]==4)||(app.scr_hensu[3]==KEY_DIR_8)) {
					if ((app.rireki_disp_flg == 0) && (app.mes_worp_flg == 0)
							&& (app.scr_hensu[276] == 0) && (app.scr_flg[136] == 0)) {
						app.sftKeyChg = KEY_DIR_3;
						// Skipping marks flag 136 with 2 and ends the current message without a
						// wait. The message after it is loaded with next_msg_set(app, 1), and
						// moving characters are stopped.
						if( double_touch_chk(-1) || this.IsButtonDownSoftKey(true ,KEY_DIR_3)) {
							snd_req_sub(app, KEY_DIR_10, 1);
							app.scr_flg[136] = 2;
							app.old_scr_msg_wait = 0;
							app.scr_msg_wait = 1;
							app.scr_msg_idx = -1;
							app.move_act_flg = app.move_chr_cnt = 0;
							next_msg_set(app, 1);
							// Every top message has its state in column 6 capped at 2. Any with
							// column 5 above 0 is hidden by setting column 0 to 9999 and emptying
							// its text.
							for(i = 0; i < KEY_DIR_16; i++) {
								if (app.top_msg_tbl[(int)i][6] > 2) {
									app.top_msg_tbl[(int)i][6] = 2;
								}
								if (app.top_msg_tbl[(int)i][5] > 0) {
									app.top_msg_tbl[(int)i][0] = 9999;
									app.top_msg[(int)i] = "";
								}
							}
							move_chr_kill(app, 0);
							double_touch_init(false);
							return (1);
						}
					}
				}
			}

			// The history button is offered unless skip flag 136 is 2 or one of the listed screen
			// or shop states in scr_hensu[277], 276 and 301 is active.
			if ((app.scr_flg[177] == 0) && (app.scr_flg[136] != 2)) {
				if ((app.rireki_disp_flg == 0) && (app.yad_plate_flg == 0)
						&& (app.scr_hensu[277] != 5) && (app.scr_hensu[301] == 0)
						&& (app.scr_msg_shop_msg_flg == 0) && (app.scr_hensu[277] != 8)
						&& (app.scr_hensu[277] != 9)
						&& (app.scr_hensu[277] != 4)
						&& (app.scr_hensu[277] != 10)
						&& (app.scr_hensu[277] != 11)
						&& (app.scr_hensu[277] != KEY_DIR_SC_UP)
						) {
					if ((app.scr_hensu[276] == 0)
							|| ((app.scr_hensu[277] != 0) && (app.scr_hensu[277] != 2))) {
						app.sftKeyChg2 = KEY_DIR_27;
						// Opening history keeps genFlg and rebuilds the log. A pending choice
						// moves uin_cnt into uin_cnt_copy and zeroes it, so no selection is taken
						// while history is open.
						if( (app.joyTrg&512L) != 0 || hp_history_btn_chk(1) ) {
							snd_req_sub(app, KEY_DIR_10, 1);
							app.genFlgKeep = app.genFlg;
							app.itemIdxKeepFlag=true;
							rireki_init(app);
							if (app.scr_msg_wait == 2) {
								if (app.uin_cnt > 0) {
									app.uin_cnt_copy = app.uin_cnt;
								}
								app.uin_cnt = 0;
							}
							else if ((app.scr_msg_wait == 3) || (app.scr_msg_wait == 4)) {
								cptDraw_clr(app, app.bup_not_clr);
							}
							return (1);
						}
					}
				}
			}

			// Choice wait: uin_cnt/2 is the number of choices, and this block acts only while
			// uin_cnt is nonzero.
			if (app.scr_msg_wait == 2) {
				if (app.uin_cnt > 0) {
					// Here mode means a cancel was chosen this frame. i is 1 to confirm now and 2
					// when the confirm delay has run out.
					mode = 0;
					i = 0;
					if (app.scr_msg_sel_wait == 0) {
						if ((app.mnuFlg & KEY_DIR_2) != 0) {
							l = SYS_KEY_BUTTON_ON;
							app.sftKeyChg = 3;
							j = (int)( app.joyTrg & l );
							if (j != 0) {
								// A cancel with no 'C' index picks sel_cnt/2-1 when sel_cnt is 4
								// or more, so 6 gives 2; otherwise it picks 0.
								if (app.can_idx == -1L) {
									if (app.sel_cnt >= 4) {
										app.sel_idx = (short)(((int)(app.sel_cnt / 2)) - 1);
									}
									else {
										app.sel_idx = 0;
									}
								}
								else {
									app.sel_idx = (short)app.can_idx;
								}
								mode = 1;
							}
						}
						else if (  ( app.scr_hensu[3] == KEY_DIR_9 )
							|| ( app.scr_hensu[3] == KEY_DIR_10 )
							|| ( app.scr_hensu[3] == KEY_DIR_11 )
							|| ( app.scr_hensu[3] == KEY_DIR_17 )
							|| ( app.scr_hensu[3] == KEY_DIR_18 )
							|| ( app.scr_hensu[3] == KEY_DIR_16 )
							|| ( app.scr_hensu[3] == KEY_DIR_22 )
							) {
							l = SYS_KEY_BUTTON_ON;
							j = (int)( app.joyTrg & l );
							if ((j != 0)||(this.IsButtonDownSoftKey(this.isEnableBackButton() ,3))) {
								if (app.scr_hensu[3] == KEY_DIR_16) {
									app.sel_idx = (short)9;
								}
								else {
									app.sel_idx = (short)2;
								}
								mode = 1;
								checkBackKeyReturn();
							}
						}
						else if (  ( app.scr_hensu[3] == 4 )
							&& ( app.scr_flg[KEY_DIR_ALL] != 0 )
							) {
							if( app.scr_flg[KEY_DIR_ALL] > 0 && 
								app.scr_flg[KEY_DIR_ALL] <= (app.uin_cnt/2) ) {
							}else{
								app.sftKeyChg = 3;
							}
							l = (int)_KEY_DIR_SOFT1;
							j = (int)( app.joyTrg & l );

							if ((j != 0)||(this.IsButtonDownSoftKey(this.isEnableBackButton() ,3))){
								if (app.scr_flg[KEY_DIR_ALL] > 0 && 
									app.scr_flg[KEY_DIR_ALL] <= (app.uin_cnt/2) ) {
									app.sel_idx = (short)(app.scr_flg[KEY_DIR_ALL]-1);
								}else{
									app.sel_idx = (short)9;
								}
								
								mode = 1;
								checkBackKeyReturn();
							}
						}

						// Direct choice keys in mask 114688 count only when no key in mask 1225 is
						// held and no cancel happened this frame.
						if (((app.joyCnt&1225L) == 0)
							&& (mode == 0) && ((app.joyTrg&114688L) != 0)) {
							k = get_sc_key_idx(app.joyTrg&114688L);
							if (app.sel_idx == k) {
								i = 1;
							}
							else {
								// Pressing the key of the choice already selected confirms it.
								// Another key in non-touch mode or a listed screen mode only moves
								// the cursor, with a sound; elsewhere in touch mode it confirms at
								// once.
								if ((touch_mode == 0) || (app.scr_hensu[3] == 4)
										|| (app.scr_hensu[3] == KEY_DIR_8)
										|| (app.scr_hensu[3] == KEY_DIR_9)
										|| (app.scr_hensu[3] == KEY_DIR_10)
										|| (app.scr_hensu[3] == KEY_DIR_16)
										|| (app.scr_hensu[3] == KEY_DIR_11)
										|| (app.scr_hensu[3] == KEY_DIR_22)
										|| (app.scr_hensu[3] == KEY_DIR_18)
										|| (app.yad_plate_flg == 2)
										) {
									snd_req_sub(app, KEY_DIR_9, 1);
								}
								else {
									i = 1;
								}
							}
							app.sel_idx = (short)k;
						}
					}
					else {
						// The delay set by a first confirm counts down here; at 0 the choice is
						// committed with i set to 2.
						app.scr_msg_sel_wait--;
						if (app.scr_msg_sel_wait == 0) {
							i = 2;
						}
					}

					// Decisions wait until no confirm delay is running and the message has
					// finished drawing. Then a cancel, a confirm, the select key or an expired
					// timer is handled.
					if ((app.scr_msg_sel_wait == 0) && (app.scr_msg_draw_chk == 0)) {
						if ((mode != 0) || (i != 0) || ((app.joyTrg & _KEY_DIR_SELECT) != 0)
								|| ((app.kaiwa_sel_flg != 0) && (app.kaiwa_time >= 270))) {
							// A first confirm by key does not commit; it starts scr_msg_sel_wait,
							// 1 frame in the listed shop states or KEY_DIR_1 otherwise, and a
							// later call commits with i set to 2.
							if ((i != 2)&&(mode == 0)
									&& ((app.yad_plate_flg == 0) || (app.yad_plate_flg == 1) || (app.yad_plate_flg == 2))) {
								if (mode == 0) {
									snd_req_sub(app, KEY_DIR_10,1);
								}
								else {
									snd_req_sub(app, KEY_DIR_10,1);
								}
								app.tap_key_select = false;
								if ((i != 0) || ((app.joyTrg & _KEY_DIR_SELECT) != 0)) {
									if ((app.scr_msg_shop_msg_flg == 1)
											&& ((app.scr_hensu[303] == 0)
												|| (app.scr_hensu[303] == 1)
												|| (app.scr_hensu[303] == 3))) {
										app.scr_msg_sel_wait = 1;
										if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
											app.tap_key_select = true;
										}
									}
									else {
										app.scr_msg_sel_wait = KEY_DIR_1;
									}
								}
							}
							else {
								// Commit: the wait is cleared and, except for cancel, a randomized
								// on-screen index is mapped back to its original position through
								// rnd_sel_tbl.
								if ((mode != 0) || (i == 1) || ((i == 0) && ((app.joyTrg & _KEY_DIR_SELECT) != 0))) {
									if (mode == 0) {
										snd_req_sub(app, KEY_DIR_10,1);
									}
									else {
										snd_req_sub(app, KEY_DIR_10,1);
									}
								}
								app.scr_msg_wait = 0;
								if (mode == 0) {
									if (app.rnd_idx != -1) {
										app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][(int)app.sel_idx];
									}
								}
								// scr_hensu[4] gets the choice, and the message jumps to id 4000 +
								// sel_idx + (uin_sindo-1)*10 through chk_scr_msg. uin_sindo 1 with
								// choice 2 gives 4002; uin_sindo 2 with choice 0 gives 4010.
								app.scr_hensu[4] = (short)app.sel_idx;
								app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + ((int)(app.uin_sindo - 1) * 10));
								// All per-message sound, flag, item and effect request state is
								// reset so the new message starts clean.
								scr_msg_clr(app);
								app.scr_snd_req_flg = (app.scr_bgm_req_flg = (app.mes_gold_flg = (app.mes_vib_flg = (app.mes_medal_flg = 0))));
								app.mes_fuki_bit = 0;
								app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg
									= app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
								app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
								app.mes_kakin_point_flg = 0;
								app.cptDrw = app.cptDrw & (~8);
								if (app.scr_hensu[7] == 0) {
									app.map_rewrite_flg = 1;
								}
								// Text progress is then held for 3 frames, 0 in mode KEY_DIR_19
								// and 4 in modes KEY_DIR_9 and KEY_DIR_10.
								bup_set(app, 0, 3);
								app.not_flip_cnt = 3;
								if (app.scr_hensu[3] == KEY_DIR_19) {
									app.not_flip_cnt = 0;
								}
								else if ((app.scr_hensu[3] == KEY_DIR_9) || (app.scr_hensu[3] == KEY_DIR_10)) {
									app.not_flip_cnt = 4;
								}
								// When mnuFlg has the USER_KEY_BUTTON_MAX bit, bit 64 is cleared
								// from mnuFlg and cptDrw, the cursor colour is restored and the
								// map redrawn.
								if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0) {
									app.mnuFlg = app.mnuFlg & (~64);
									app.cptDrw = app.cptDrw & (~64);
									app.cur_col = app.last_cur_col;
									app.map_rewrite_flg = 1;
								}
								// The default choice and scr_hensu[3994] are cleared so the next
								// 'S' can record a default again.
								app.scr_flg[KEY_DIR_ALL] = 0;
								app.scr_hensu[3994] = 0;
							}
						}
						else {
							// Cursor moves wrap modulo the choice count. With 3 choices, 2 plus
							// one gives 0 and 0 minus one gives -1+3, that is 2. Shop menus use
							// joyCnt bits 64 and 128; others use bits 8 and 1.
							if ((app.scr_msg_shop_msg_flg == 1)
									&& ((app.scr_hensu[303] == 0) || (app.scr_hensu[303] == 1)
										|| (app.scr_hensu[303] == 3))) {
								if ((app.joyCnt & 64) != 0) {
									app.sel_idx++;
									app.sel_idx = (short)(app.sel_idx % (app.uin_cnt / 2));
									snd_req_sub(app, KEY_DIR_9, 1);
								}
								else if ((app.joyCnt & 128) != 0) {
									app.sel_idx--;
									if (app.sel_idx < 0) {
										app.sel_idx = (short)(app.sel_idx + (app.uin_cnt / 2));
									}
									snd_req_sub(app, KEY_DIR_9, 1);
								}
							}
							else if ((app.joyCnt & 8) != 0) {
								app.sel_idx++;
								app.sel_idx = (short)(app.sel_idx % (app.uin_cnt / 2));
								snd_req_sub(app, KEY_DIR_9, 1);
							}
							else if ((app.joyCnt & 1) != 0) {
								app.sel_idx--;
								if (app.sel_idx < 0) {
									app.sel_idx = (short)(app.sel_idx + (app.uin_cnt / 2));
								}
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
					}

					// uin_cnt is zeroed after each pass and its value kept in uin_cnt_copy. Choice
					// input is handled again only when uin_cnt is nonzero once more.
					app.uin_cnt_copy = app.uin_cnt;
				}
				app.uin_cnt = 0;
			}
			else if (app.scr_msg_wait == 5) {
				// Wait 5 from 'G' ends when scr_hensu[276] is 1: the value is reset, the next
				// message is loaded and all choice counters return to 0.
				if (app.scr_hensu[276] == 1) {
					app.scr_hensu[276] = (short)0;
					next_msg_set(app, 0);
					bup_init(app);
					app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = (short)0;
					app.map_rewrite_flg = 1;
					app.cptDrw = app.cptDrw & (~8);
				}
			}
			else if (app.scr_msg_wait == 3) {
				// Wait 3 follows a page of codes. bup_not_clr is read before next_msg_set runs, so
				// the clear at the end uses the flag as it stood for the finished page.
				bak_not_clr = app.bup_not_clr;
				if (app.efe_draw_flg != 0) {
					if ((app.efe_draw_flg&128) == 0) {
						disp_efe_ctrl(app);
					}
					else {
						app.efe_draw_flg = 0;
					}
				}
				else if (shared_data.effect_req_cnt <= app.tefe_lock_cnt) {
					// The next message loads once no character moves, or only one moves with an
					// after-event set, or 'N' asked for it. The 'N' request becomes mov_next_flg
					// for the text wait.
					if (app.move_chr_cnt == 0
						|| ((app.move_aft_eve != -1) && (app.move_chr_cnt == 1))
						|| (app.mov_next_chk == true)) {
						if (app.mov_next_chk) {
							app.mov_next_flg = true;
							app.mov_next_chk = false;
						}
						next_msg_set(app, 0);
					}
				}
				cptDraw_clr(app, bak_not_clr);
				shared_data.sys_window_flg |= 1;
			}
			else if (app.scr_msg_wait == 4) {
				// Wait 4 applies the page's codes and clears it. old_scr_msg_wait 1 stops the
				// reparse from setting wait 1 again at a line break or end marker, and wait 3
				// follows.
				scr_msg_code_set(app);
				cptDraw_clr(app, app.bup_not_clr);
				app.old_scr_msg_wait = 1;
				scr_msg_clr(app);
				app.scr_msg_wait = 3;
				mes_chr_make_chk(app);
				shared_data.sys_window_flg |= 1;
			}
			else {
				// Text wait: the advance key is taken only if nothing was parsed this call and no
				// effect or effect request is active, or the phase is KEY_DIR_MAX.
				if ((scr_str_flg == 0)
						&& ((app.efe_draw_flg == 0)||((app.efe_draw_flg&128) != 0))
						&& ((shared_data.effect_req_cnt <= app.tefe_lock_cnt) || (app.gamPha == KEY_DIR_MAX))) {
					// Advance happens on the select key for a message with text and no
					// auto-advance, or on auto-advance once movement has stopped. It also happens
					// for an empty message whose effect has finished without a key wait.
					if(((app.msg_null_flg==0) && (app.mov_next_flg==false)
							&& (((app.joyCntPad&_KEY_DIR_SELECT) != 0) || ((app.joyCnt&_KEY_DIR_SELECT) != 0)))
							|| ((app.mov_next_flg==true) && ((app.move_chr_cnt == 0) || ((app.move_aft_eve != -1) && (app.move_chr_cnt == 1))))
							|| ((app.msg_null_flg==1) && (((app.efe_draw_flg&128) != 0) && (app.efe_draw_key_wait == 0)))) {
						// With no pad input this call, joyCntPadCnt is set to 10.
						if (app.joyCntPad == 0) {
							app.joyCntPadCnt = 10;
						}
						if (((app.efe_draw_flg&128) != 0) && (app.efe_draw_key_wait == 0)) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						app.mov_next_flg = false;
						// Only when scr_msg_draw_chk is 0 or below: the first press shows all text
						// at once and sets joy_wait 3, and a press with all text shown stops sound
						// and loads the next message.
						if (app.scr_msg_draw_chk <= 0) {
							if (app.scr_msg_put_cnt < app.scr_msg_cnt_max) {
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
								app.joy_wait = 3;
							}
							else {
								snd_stop(app, 1);
								next_msg_set(app, 1);
							}
						}
					}
					else {
						// Typewriter progress adds scr_msg_cnt_add per call unless not_flip_cnt
						// holds it, and jumps to full when sys_save[6] is 2.
						if (app.not_flip_cnt == 0) {
							app.scr_msg_put_cnt = app.scr_msg_put_cnt + app.scr_msg_cnt_add;
						}
						if ((app.scr_msg_put_cnt >= app.scr_msg_cnt_max) || (app.sys_save[6] == 2)) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
					}
				}
				else {
					// The same progress runs while effects block input, and an auto-advancing
					// message also steps its effect here.
					if (app.not_flip_cnt == 0) {
						app.scr_msg_put_cnt = app.scr_msg_put_cnt + app.scr_msg_cnt_add;
					}
					if ((app.scr_msg_put_cnt >= app.scr_msg_cnt_max) || (app.sys_save[6] == 2)) {
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					if ((app.mov_next_flg == true) && (app.efe_draw_flg != 0)) {
						if ((app.efe_draw_flg&128) == 0) {
							disp_efe_ctrl(app);
						}
						else {
							app.efe_draw_flg = 0;
						}
					}
				}
			}
		}
		result = 1;
	}
	else {
		// Bytecode branch: ops run one after another until one starts a message or sets ret.
		ret = 0;
		app.uin_sindo = 0;
		if ((app.scr_msg_idx == -1)&&(app.scr_msg_shop_msg_flg != 0)) {
			app.scr_msg_shop_msg_flg = 0;
		}
		/* イベントメッセージでの演算等を行う処理 */
		do {
			// The opcode is read in mode 0 and scr_idx moves one unit past it. Each operand takes
			// two units, and each case skips its own operands. An opcode without a case is passed
			// over.
			code = get_scr_code(app, app.scr_idx++, 0);
			switch (code) {
				case 23:
				{
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					// Writes flag j with value k when k is 0, j is outside 230 to 399, or
					// flg_eve_sys_set_chk allows index j-230. Flags KEY_SENSOR_INIT and 65 also go
					// through scr_flg_set.
					if ((k == 0) || (j < 230) || (j >= 400) || flg_eve_sys_set_chk(app, j - 230)) {
						app.scr_flg[j] = (sbyte)k;
						if ((j == KEY_SENSOR_INIT) || (j == 65)) {
							scr_flg_set(app, (int)j, (int)k);
						}
					}
					// Flag 1 turns the event character's facing back by one step, wrapping 0 to 3.
					if (j == 1) {
						app.gchr_muki[app.eve_chr_num]--;
						if (app.gchr_muki[app.eve_chr_num] < 0) {
							app.gchr_muki[app.eve_chr_num] = 3;
						}
					}
					else if ((j == KEY_SENSOR_INIT) && (k == 1) && (app.scr_flg[KEY_DIR_23] == 1)) {
						app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
						world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
					}
					else if ((j == 58) && (k == 1) && (app.scr_flg[KEY_DIR_23] == 2)) {
						app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
						world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
					}
					else if ((j == 65) && (k == 1) && (app.scr_flg[KEY_DIR_23] == 5)) {
						app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.plyIdx];
						world_ride_pos_set(app, 2, 2, app.gchr_muki[app.plyIdx]);
					}
					else if ((j == KEY_DIR_23) && (k == 2) && (kakoi_hit_chk(app, 2) > 0)) {
						app.air_ship_ofy = 0;
						app.air_ship_addy = 4;
					}
					// Every flag except KEY_DIR_22 requests a character rebuild when the script
					// stops at op 0.
					app.scr_idx = app.scr_idx+4;
					if (j != KEY_DIR_22) {
						app.chrMakChk = true;
					}
					break;
				}
				case 24:
				{
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					// Variable KEY_DIR_SC_UP accepts only special values. 3 becomes a random
					// number from 0 to scr_hensu[298], 14 becomes 30000+makParDat[0], 2 stays 2,
					// and anything else becomes 0.
					if (j == KEY_DIR_SC_UP) {
						if (k == 3) {
							k = srnd(app)%(app.scr_hensu[298]+1);
						}
						else if (k == 14) {
							k = 30000+app.makParDat[0];
						}
						else if (k != 2) {
							k = 0;
						}
					}
					app.scr_hensu[j] = (short)k;
					// Variable 278 triggers event checks. 0 searches with 9999 and then sets flag
					// 230+map_msg_eve when below 2000 and allowed. 1 and 2 run the general or
					// stored-id checks.
					if (j == 278) {
						if (k == 0) {
							i = 9999;
							app.scr_hensu[275] = (short)i;
							eve_msg_go_chk_sub(app, (short)i);
							if (i == 9999) {
								itemp = (230+app.map_msg_eve);
								if((itemp < 2000) && flg_eve_sys_set_chk(app, itemp-230)) {
									app.scr_flg[itemp] = (sbyte)1;
								}
							}
						}
						else if (k == 1) {
							eve_msg_go_chk(app);
						}
						else if (k == 2) {
							eve_msg_go_chk_sub(app, app.scr_hensu[275]);
						}
					}
					else if ((j == 275) && (k == 9998)) {
						app.scr_hensu[275] = chk_event(app, 0, app.scr_hensu[1090]);
					}
					else if (j == 301) {
						shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
					}
					app.scr_idx = app.scr_idx+4;
					app.chrMakChk = true;
					break;
				}
				case 25:
				{
					// Jumps to l when flag j equals k; otherwise skips 6 units.
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					l = get_scr_code(app, (app.scr_idx+4), 2);
					if (app.scr_flg[j] == k) {
						app.scr_idx = l;
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				case 26:
				{
					// Jumps to m when chk_hensu with k, l and j returns nonzero; otherwise skips 8
					// units.
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					l = get_scr_code(app, (app.scr_idx+4), 1);
					m = get_scr_code(app, (app.scr_idx+6), 2);
					if (chk_hensu(app, k, l, j) != 0) {
						app.scr_idx = m;
					}
					else {
						app.scr_idx = app.scr_idx+8;
					}
					break;
				}
				case 27:
				case 28:
				{
					j = get_scr_code(app, (app.scr_idx), 2);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					// Copies a value to work destination j. It reads the flag array when code
					// equals KEY_DIR_13 and the variable array otherwise.
					if (code == KEY_DIR_13) {
						k = app.scr_flg[k];
					}
					else {
						k = app.scr_hensu[k];
					}
					set_scr_work(app, j, k);
					app.scr_idx = app.scr_idx+4;
					break;
				}
				case 22:
				case 37:
				{
					// Starts message j with sub id k. A large value left by op 38 in scr_work32
					// replaces the operand once and is cleared. A found message ends the loop
					// because scr_msg_idx is no longer -1.
					app.joy_wait = 3;
					j = get_scr_code(app, app.scr_idx, ((code != KEY_DIR_8)?1:2));
					if (app.scr_work32 != 0) {
						k = app.scr_work32;
						app.scr_work32 = 0;
					}
					else {
						k = get_scr_code(app, app.scr_idx+2, 1);
					}
					app.scr_msg_idx = chk_scr_msg(app, j, k);
					if (app.scr_msg_idx != -1) {
						scr_msg_clr(app);
					}
					app.scr_idx = app.scr_idx+4;
					break;
				}
				case 21:
				case 32:
				{
					// Stores k into work destination j; the read mode of k depends on whether code
					// equals KEY_DIR_7.
					k = get_scr_code(app, (app.scr_idx+2), ((code != KEY_DIR_7)?2:1));
					j = get_scr_code(app, (app.scr_idx), 2);
					set_scr_work(app, j, k);
					app.scr_idx = app.scr_idx+4;
					break;
				}
				// Ops 9 to 14 share one layout: two values, then a jump target. They jump when the
				// comparison holds and otherwise skip 6 units.
				case 9:
				{
					/* 変数等しい場合分岐命令 */
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					if (j == k) {
						app.scr_idx = get_scr_code(app, (app.scr_idx+4), 2);
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				case 10:
				{
					/* 変数等しくない場合分岐命令 */
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					if (j != k) {
						app.scr_idx = get_scr_code(app, (app.scr_idx+4), 2);
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				case 11:
				{
					/* 変数が～より小さい場合分岐命令 */
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					if (j < k) {
						app.scr_idx = get_scr_code(app, (app.scr_idx+4), 2);
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				case 12:
				{
					/* 変数が～より大きい場合分岐命令 */
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					if (j > k) {
						app.scr_idx = get_scr_code(app, (app.scr_idx+4), 2);
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				case 13:
				{
					/* 変数が～以下の場合分岐命令 */
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					if (j <= k) {
						app.scr_idx = get_scr_code(app, (app.scr_idx+4), 2);
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				case 14:
				{
					/* 変数が～以上の場合分岐命令 */
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					if (j >= k) {
						app.scr_idx = get_scr_code(app, (app.scr_idx+4), 2);
					}
					else {
						app.scr_idx = app.scr_idx+6;
					}
					break;
				}
				// The first operand is read as a value in mode 1 and as a destination in mode 2,
				// so the result overwrites its own source.
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				{
					/* 算術演算(代入) */
					j = get_scr_code(app, app.scr_idx, 1);
					itemp = get_scr_code(app, app.scr_idx, 2);
					k = get_scr_code(app, (app.scr_idx+2), 1);
					switch (code) {
						case 15:
						{
							j = j+k;
							break;
						}
						case 16:
						{
							j = j-k;
							break;
						}
						case 17:
						{
							j = j*k;
							break;
						}
						case 18:
						{
							// Division and remainder by 0 give 0. For example op 18 on 7 and 2
							// gives 3, and op 19 on 7 and 0 gives 0.
							if (k == 0) {
								j = 0;
							}
							else {
								j = j/k;
							}
							break;
						}
						case 19:
						{
							if (k == 0) {
								j = 0;
							}
							else {
								j = j%k;
							}
							break;
						}
					}
					set_scr_work(app, itemp, j);
					app.scr_idx = app.scr_idx+4;
					break;
				}
				case 255:
				{
					app.scr_idx = app.scr_idx+2;
					break;
				}
				case 0:
				{
					// Op 0 stops the script. A pending character rebuild runs first, but only when
					// scr_hensu[1] matches a make action.
					if ((app.chrMakChk) && (app.scr_hensu[1] != 0)) {
						if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
							char_make_ctrl(app);
						}
						app.chrMakChk = false;
					}
					ret = 1;
					break;
				}
				case 4:
				{
					// Computed jump: the index value at btc selects a two-unit entry of the table
					// at stc. Index 3 with a table at 100 reads the target at 106.
					stc = get_scr_code(app, app.scr_idx, 2);
					btc = get_scr_code(app, (app.scr_idx+2), 2);
					l = get_scr_code(app, btc, 1);
					stc = stc+l*2;
					app.scr_idx = get_scr_code(app, stc, 2);
					break;
				}
				case 1:
				{
					/* 無条件分岐命令 */
					app.scr_idx = get_scr_code(app, app.scr_idx, 2);
					break;
				}
				case 35:
				{
					// Computed call: pushes scr_idx+4 and jumps like op 4, only while fewer than 7
					// return addresses are stacked.
					if (app.ret_cnt < 7) {
						stc = get_scr_code(app, app.scr_idx, 2);
						btc = get_scr_code(app, (app.scr_idx+2), 2);
						l = get_scr_code(app, btc, 1);
						stc = stc+l*2;
						app.ret_idx[app.ret_cnt++] = (app.scr_idx+4);
						app.scr_idx = get_scr_code(app, stc, 2);
					}
					break;
				}
				case 29:
				case 30:
				{
					// Call: pushes the address after the operand. The target is read in mode 1 or
					// 2 depending on whether code equals KEY_DIR_15.
					if (app.ret_cnt < 7) {
						app.ret_idx[app.ret_cnt++] = (app.scr_idx+2);
						app.scr_idx = get_scr_code(app, app.scr_idx, ((code != KEY_DIR_15)?1:2));
					}
					break;
				}
				case 31:
				{
					// Return: pops the last address; with an empty stack execution just continues.
					if (app.ret_cnt > 0) {
						app.scr_idx = app.ret_idx[--app.ret_cnt];
					}
					break;
				}
				case 2:
				{
					// Starts the message at the given index directly, without id lookup.
					app.joy_wait = 3;
					app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
					app.scr_idx = app.scr_idx+2;
					scr_msg_clr(app);
					break;
				}
				case 3:
				{
					// Stores k into work destination l, with 0 promoted to 1, when l is not
					// negative.
					k = get_scr_code(app, app.scr_idx, 1);
					if (k == 0) {
						k = 1;
					}
					l = get_scr_code(app, app.scr_idx+2, 2);
					if (l >= 0) {
						set_scr_work(app, l, k);
					}
					app.scr_idx = app.scr_idx+4;
					break;
				}
				case 6:
				case 7:
				case 8:
				{
					// Ops 6 to 8 look up action j in the make tables chosen by code-6. On a match
					// k moves one past the result, where op 7 reads a screen mode byte and op 8 a
					// message index.
					j = get_scr_code(app, app.scr_idx, 2);
					app.scr_idx = app.scr_idx+2;
					l = tbl_make_base[code-6];
					k = scr_action_chk(app, j, l, tbl_make_makFlg[code-6]);
					if (k >= 0) {
						k++;
						if (code == 6) {
							char_make_ctrl(app);
						}
						else if (code == 7) {
							app.scr_hensu[3] = (short)get_byte_code(app, k);
							if (app.gchr_flg[app.plyIdx] == 0) {
								// In screen mode 4 or KEY_DIR_8, op 7 rebuilds characters and
								// stops, but only when the player flag is 0.
								if ((app.scr_hensu[3] == 4) || (app.scr_hensu[3] == KEY_DIR_8)) {
									char_make_ctrl(app);
									ret = 1;
								}
							}
						}
						else {
							app.scr_msg_idx = get_scr_code(app, k, 2);
						}
					}
					break;
				}
				case 33:
				{
					worp_chr_clr(app);
					GSYS.route_ctrl_init(1);
					zoom_tx = zoom_ty = -1;
					// With the player's hp at 0 the warp does nothing beyond the clears above.
					if (app.gchr_hp[app.plyIdx] == 0) {
						break;
					}
					efe_wait_set(app, 1);
					j = get_scr_code(app, app.scr_idx, 1);
					app.worpPosX = -1;
					if (j == 0x63) {
						app.worpFlg = (sbyte)1;
					}
					else {
						app.worpFlg = (sbyte)2;
					}
					// The warp target comes from the parameter count. 1 gives a map, with ids 192
					// to 196 using mode 3; more than 3 gives x, y, facing and map; 3 moves within
					// the map; 0 builds a map from scr_hensu[299]<<2 plus scr_hensu[300], so 2 and
					// 1 give 9.
					if (app.makParCnt == 1) {
						switch (app.makParDat[0]) {
							case 192:
							case 193:
							case 194:
							case 195:
							case 196:
								app.scr_hensu[6] = (short)3;
								break;
							default:
								app.worpMap = app.makParDat[0];
								app.scr_hensu[6] = (short)6;
								break;
						}
					}
					else if (app.makParCnt > 3) {
						app.worpPosX = app.makParDat[0];
						app.worpPosY = app.makParDat[1];
						app.worpMuki = (sbyte)app.makParDat[2];
						app.worpMap = app.makParDat[3];
						app.scr_hensu[6] = (short)6;
					}
					else if (app.makParCnt == 3) {
						chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
						if (app.scr_tobi_flg != 0) {
							app.scr_tobi_flg = (sbyte)2;
						}
					}
					else if (app.makParCnt == 0) {
						app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
						app.scr_hensu[6] = (short)6;
					}
					app.scr_idx = app.scr_idx+2;
					break;
				}
				case 34:
				{
					j = get_scr_code(app, app.scr_idx, 2);
					// While chr_mov_ctrl reports unfinished movement, scr_idx steps back onto the
					// opcode and the script stops, so the op runs again next call.
					if (chr_mov_ctrl(app, j)) {
						app.scr_idx = app.scr_idx+2;
					}
					else {
						app.scr_idx--;
						ret = 1;
					}
					break;
				}
				case 36:
				{
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, app.scr_idx+2, 1);
					app.item_chk_cnt = get_scr_code(app, app.scr_idx+4, 1);
					// Stores item_chk for item j and mode k into flag 1 unless j is 0xffff.
					// item_chk_cnt is always set from the third operand.
					if (j != 0xffff) {
						app.scr_flg[1] = (sbyte)item_chk(app, j, k);
					}
					app.scr_idx = app.scr_idx+6;
					break;
				}
				case 38:
				{
					j = get_scr_code(app, app.scr_idx, 1);
					// Special id 6666 stores 20000 + high byte*1000 + low byte of scr_hensu[288],
					// so 0x0305 gives 23005.
					if (j == 6666) {
						j = get_scr_code(app, app.scr_idx, 2);
						k = 20000 + ((app.scr_hensu[288] >> 8) & 0xff)*1000
							+ ((app.scr_hensu[288]) & 0xff);
						set_scr_work(app, j, k);
						app.scr_idx = app.scr_idx+2;
						break;
					}
					else {
						j = get_scr_code(app, app.scr_idx, 2);
						// The default id comes from scr_hensu[10], with 200 treated as 0. With 4
						// or more parameters, a flag at makParDat[2] checked against makParDat[3]
						// can turn the parameters off and give 8888.
						k = app.scr_hensu[10];
						if (k == 200) {
							k = 0;
						}
						char use_par = (char)1;
						if (app.makParCnt >= 4
								) {
							if (app.makParDat[3] == 0) {
								if (app.scr_flg[app.makParDat[2]] != 0) {
									use_par = (char)0;
								}
							}
							else {
								if ((app.scr_flg[app.makParDat[2]] != 1)
									&& (app.scr_flg[app.makParDat[2]] != 2)
									&& (app.scr_flg[app.makParDat[2]] != 4)) {
									use_par = (char)0;
								}
							}
						}
						if (use_par != 0) {
							// Three parameters 1, 2 and 345 give 30000+10000+200+45 = 40245. Fewer
							// parameters give p1%1000 + p0*1000, so 2 and 7 give 2007.
							if (app.makParCnt >= 3) {
								k = app.makParDat[2]%100;
								k = 30000 + app.makParDat[0]*10000 + app.makParDat[1]*100
									+ app.makParDat[2]%100;
							}
							else {
								if (app.makParCnt >= 2) {
									k = app.makParDat[1];
								}
								k = k%1000;
								if (app.makParCnt >= 1) {
									k = k+app.makParDat[0]*1000;
								}
							}
						}
						else {
							k = 8888;
						}
						// An id above 0xffff cannot go through set_scr_work, so it waits in
						// scr_work32 for the next message op.
						app.scr_work32 = 0;
						if (k > 0xffff) {
							app.scr_work32 = k;
						}
						else {
							set_scr_work(app, j, k);
						}
						app.scr_idx = app.scr_idx+2;
						break;
					}
				}
				case 39:
				{
					j = get_scr_code(app, app.scr_idx, 2);

					// Treasure contents: the hit character's three parameters at chkChrHit*3 give
					// kind, index and count. With no hit only the operand is skipped.
					if(app.chkChrHit >= 0)
					{
						int decode = (app.makParDat[app.chkChrHit*3])&(0xff);
						int tboxIndex = (app.makParDat[app.chkChrHit*3+1])&(0xff);
						int tboxCount = (app.makParDat[app.chkChrHit*3+2])&(0xff);
						itemp = -1;
						int tboxThe = 0;
						// When flag 3 is 99, nothing is recorded as opened, no sound plays and the
						// work value is not written.
						if(app.scr_flg[3] == 99)
						{
							tboxThe = 1;
						}
						// Kind 5 is money: count*index is added to the 32-bit value at variable
						// 308, so index 10 with count 5 adds 50. Flag 2 becomes 1 on success or 2
						// if the total would exceed 99999999.
						if ( decode == 5 )	/* お金 */
						{
							tboxCount *= tboxIndex;
							l = sint_get(app ,app.scr_hensu, 308);
							l += tboxCount;
							if (l <= 99999999)
							{
								sint_set(app ,app.scr_hensu, 308 ,l);
								app.scr_flg[2] = 1;
							}
							else {
								app.scr_flg[2] = 2;
							}
							app.item_col_idx2 = -1;
							app.item_col_idx = 10;
							if (japan == true) {
								app.code_put_work_str[0] = string.Format("{0} GOLD", tboxCount);
							}
							else {
								app.code_put_work_str[0] = string.Format("{0} gold", tboxCount);
							}
							app.code_put_work[0] = 1;
						}
						else if ( decode == 1 )
						{
							// Kind 1 is a weapon. Parameters from index 3 on are copied after a
							// leading 1, and their count sets wep_num, so 8 parameters give
							// (8-4)/2 = 2. wep_num also picks the fallback colour.
							for(i=0; i < app.tbox_wep_param.Length; app.tbox_wep_param[i++] = (short)0);

							int wep_num = 0;
							if ( app.makParCnt > 3 )
							{
								for(i = 3; i < app.makParCnt; i++)
								{
									app.tbox_wep_param[1+(i-3)] = (short)((app.makParDat[app.chkChrHit*3+i])&(0xff));
								}
								app.tbox_wep_param[0] = (short)(1);

								if ( app.makParCnt > 4 )
								{
									wep_num = (int)((app.makParCnt-4) / 2);
								}
							}
							itemp = ((int)(item_base_tbl[decode] + tboxIndex));
							app.item_col_idx2 = item_icon_ptn_get(app, itemp);
							app.item_col_idx = getColIdxItemTbxPicChangeTbl(itemp);
							if (app.item_col_idx == -1) {
								app.item_col_idx = col_idx_tbl[wep_num];
							}
							item_chk(app, itemp ,2);
							app.code_put_work_str[0] = get_wep_name_code(app, itemp, app.tbox_wep_param[1], wep_num ,1);
							app.code_put_work[0] = (int)(tboxCount);
						}
						else
						{
							// Other kinds add count items of item_base_tbl[kind]+index and use the
							// item name. The icon colour falls back to 10+kind.
							itemp = ((int)(item_base_tbl[decode] + tboxIndex));
							app.item_col_idx2 = item_icon_ptn_get(app, itemp);
							app.item_col_idx = getColIdxItemTbxPicChangeTbl(itemp);
							if (app.item_col_idx == -1) {
								app.item_col_idx = 10+decode;
							}
							app.item_chk_cnt = (int)(tboxCount);
							item_chk(app, itemp, 3);
							if (japan == true) {
								app.code_put_work_str[0] = item_nam_tbl[itemp];
							}
							else {
								app.code_put_work_str[0] = e_item_nam_tbl[itemp];
							}
							app.code_put_work[0] = (int)(tboxCount);
						}
						// Variable 318 and flag 3 expose the count and kind to the message script.
						app.scr_hensu[318] = (short)(app.code_put_work[0]);
						app.scr_flg[3] = (sbyte)decode;
						if (tboxThe == 0) {
							snd_req_sub(app, KEY_DIR_SC_UP,3);
							i = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
							int tbox_no = app.eve_chr_num - app.tboxIdx + i;
							k = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
							// The opened bit is recorded only when the box's map slot is below
							// KEY_DIR_18 and within the map's box count. The counter, the open
							// state and the mini-map mark are updated with it.
							if((tbox_no < KEY_DIR_18) && (k > 0) && ((app.eve_chr_num-app.tboxIdx) < k)) {
								sint_bit_set(app, app.scr_hensu ,tbx_open_hen_idx_get(app, app.scr_hensu[299])
											,2, (tbox_no+1), 1);
								Update_Counter(app, 1106, 1);
								tbx_open_set(app, app.eve_chr_num);
								mini_map_point_set(app, app.gchr_x[app.eve_chr_num] ,app.gchr_y[app.eve_chr_num]
									,app.gchr_atr_size_x[app.eve_chr_num] ,app.gchr_atr_size_y[app.eve_chr_num]
									, -1);
							}
						}
						app.scr_tbox_msg_flg = 1;
						// The work destination receives the item id, which is -1 for money.
						if (tboxThe == 0)
						{
							k = itemp;
							set_scr_work(app, j, k);
						}
					}
					app.scr_idx = app.scr_idx+2;
					break;
				}
				case 40:
				{
					// Table read: the index value at btc selects a two-unit entry of the table at
					// stc, and that entry is stored into work j.
					j = get_scr_code(app, app.scr_idx, 2);
					stc = get_scr_code(app, (app.scr_idx+2), 2);
					btc = get_scr_code(app, (app.scr_idx+4), 2);
					l = get_scr_code(app, btc, 1);
					stc = stc+l*2;
					k = get_scr_code(app, stc, 2);
					set_scr_work(app, j, k);
					app.scr_idx = app.scr_idx+6;
					break;
				}
				case 41:
				{
					// Copies parameter k to work j only when that many parameters exist.
					k = get_scr_code(app, app.scr_idx, 1);
					if (app.makParCnt > k) {
						j = get_scr_code(app, (app.scr_idx+2), 2);
						set_scr_work(app, j, app.makParDat[k]);
					}
					app.scr_idx = app.scr_idx+4;
					break;
				}
				case 42:
				{
					j = get_scr_code(app, app.scr_idx, 1);
					// Starts effect j with four more operands and steps back onto the opcode.
					// Later calls step it until disp_efe_ctrl reports done, then skip 10 units and
					// clear efe_draw_flg.
					if (app.efe_draw_flg == 0) {
						k = get_scr_code(app, (app.scr_idx+2), 1);
						l = get_scr_code(app, (app.scr_idx+4), 1);
						m = get_scr_code(app, (app.scr_idx+6), 1);
						itemp = get_scr_code(app, (app.scr_idx+8), 1);
						efe_set(app, j, k, l, m, itemp);
						app.scr_idx--;
						ret = 1;
					}
					else {
						if (disp_efe_ctrl(app)) {
							app.scr_idx = app.scr_idx+10;
							app.efe_draw_flg = 0;
						}
						else {
							app.scr_idx--;
							ret = 1;
						}
					}
					break;
				}
				case 45:
				{
					// Plays sound j, or the low byte of makParDat[0] for 5555, only when below
					// KEY_DIR_28.
					j = get_scr_code(app, (app.scr_idx), 1);
					if (j == 5555) {
						j = (app.makParDat[0]&0xff);
					}
					if (j < KEY_DIR_28) {
						snd_req_sub(app, j,1);
					}
					app.scr_idx = app.scr_idx+2;
					break;
				}
				case 43:
				{
					j = get_scr_code(app, (app.scr_idx), 1);
					// Music ids 9996 to 9999 replay the remembered track, remember the last one,
					// use the map track or stop. Any other id plays directly.
					if (j == 9996) {
						bgm_req(app, scr_snd_memo);
					}
					else if (j == 9997) {
						scr_snd_memo = Slb.SndDrv.last_snd_no;
					}
					else if (j == 9999) {
						snd_stop(app, 0);
					}
					else if (j == 9998) {
						map_bgm_req_set(app);
					}
					else {
						bgm_req(app, j);
					}
					app.scr_idx = app.scr_idx+2;
					break;
				}
				case 44:
				{
					// Op 44 only skips its operand.
					app.scr_idx = app.scr_idx+2;
					break;
				}
				case 46:
				{
					j = get_scr_code(app, app.scr_idx, 1);
					k = get_scr_code(app, app.scr_idx+2, 2);
					// Builds the field event table (j 0) or the item count table (j 1) when k is
					// not negative; other j values do nothing.
					if (k >= 0) {
						switch (j) {
							case 0:
								make_eve_field_map_tbl(app, k);
							break;
							case 1:
								makeItemNumTbxTbl(app);
							break;
							default:
							break;
						}
					}
					app.scr_idx = app.scr_idx+4;
					break;
				}
			}
		} while((app.scr_msg_idx == -1) && (ret == 0));
		// Flag KEY_DIR_21 is cleared whenever the bytecode loop ends.
		app.scr_flg[KEY_DIR_21] = 0;
	}
	return (result);
}

}
