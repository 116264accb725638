/*
 * Interprets a message string character by character. Plain characters gather into a pending run
 * that is drawn through code_string_draw. A '%' followed by a code letter either changes layout or
 * runs a game command such as flags, items, jumps, sounds, effects, movement or warps. The put_cnt
 * argument picks the mode: 65534 runs commands without drawing, 65535 draws everything and runs
 * commands, and smaller values draw only put_cnt visible characters. Bit masks and one-shot flags
 * on app keep commands from applying again. Arguments are parsed through str_num_get and
 * msg_cmd_get, which share app.str_num_idx and app.str_end_cod as a cursor into the string.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class gameSystem
{
    /// <summary>
    /// Returns 1 when an %E, %e or %T code was met. Otherwise it returns -1 if the scan reached the
    /// end of menustr, and 0 if it stopped earlier on the len cap or the put_cnt character limit.
    /// start is the first index read and len caps the loop iterations. x and y are the draw origin,
    /// and put_flg packs several draw settings. addH is the line advance, and strW, when positive,
    /// is the wrap width.
    /// </summary>
    int _code_drawString(GameLib app, String menustr, int start, int len, int x, int y, int put_flg, int put_cnt, int addH = 0, int strW = 0)
    {
        // Most of these locals are scratch whose meaning changes from case to case; j, l, n, o, p,
        // r and t mostly hold parsed arguments. The state that spans characters is si, ht,
        // line_break, x, y, v, as_, aw, put_flg, put_cnt and w.
        int a, c, keta, i, j, l, n, o, p, r, t, u, v, w;
        String si, switch_data, ah;
        int as_, aw;
        char cc, dd;
        int bh, bw, by, cg, ch, ci, cw, cx, cy, do_, dx, dy, ed, ev, ex, gd, hp;
        bool ee, cont;
        bool quote_flg;
        int save_idx;
        int[] sz, ww;
        int up, wx, wy, xw, xx;
        // ht counts the plain characters appended so far; the put_cnt limit after the switch
        // compares against it.
        int ht = 0;
        // id starts at 0 and is only ever set to 0 again, so every y + id below draws at y.
        int id = 0;
        // result is a scratch builder. si is rebuilt through it and then it is emptied by setting
        // Length to 0, so it holds no text between uses.
        StringBuilder result = new StringBuilder();
        // line_break is raised by the width check in the default case and consumed at the top of
        // the next iteration, which turns that iteration into a synthetic newline.
        bool line_break = false;

        // An addH of 0 means the line advance is app.fontHeight.
        if (addH == 0)
        {
            addH = app.fontHeight;
        }
        // A len of 0 is replaced by SYS_KEY_BUTTON_OFF as the cap on loop iterations.
        if (len == 0)
        {
            len = SYS_KEY_BUTTON_OFF;
        }
        // w becomes the return value when it is nonzero; only the %E, %e and %T cases set it,
        // always to 1.
        w = 0;
        // i keeps the caller's x so that a newline can return to the left margin. It is saved
        // before the centering shift below, so lines after a newline start at the unshifted x.
        i = x;
        // put_flg is unpacked into three fields before it is masked: bits 12-14 give aw, the low
        // byte gives as_ and bits 8-11 give the color v. For example, put_flg 0xA305 yields aw 2,
        // as_ 5 and v 3, and put_flg then becomes 0x8000.
        aw = (put_flg & 0x7000) >> 12;
        as_ = put_flg & 0x00ff;
        v = (put_flg & 0x0f00) >> 8;

        // From here on put_flg holds only bit 15, so it is 0 or 0x8000 and 'put_flg > 0' tests
        // that bit. When the bit is set and as_ is 0, each character is drawn as soon as it is
        // read. When it is clear, and the character limit does not apply, text builds up in si
        // until something flushes it.
        put_flg &= 0x8000;
        si = string.Empty;
        ah = string.Empty;
        keta = 0;

        // With bit 15 set and a nonzero as_, x moves left by half the pixel width of the whole
        // menustr as passed, so the text is centered on the given x. i was saved first, so this
        // shift does not carry past a newline.
        if ((put_flg > 0)
            && (as_ != 0))
        {
            x -= get_str_width(menustr) >> 1;
        }

        // u is the string length; every end-of-string check below, including the one in the %m
        // parser, compares against it.
        u = menustr.Length;
        // switch_data is the same string as menustr; both names are used to read characters.
        switch_data = menustr;
        a = start;

        // a is the read index and c counts iterations toward len. Escape cases move a themselves,
        // usually onto the last character they consumed, so that the loop's a++ lands on the next
        // one. c rises by one per escape, not per character consumed.
        for (c = 0; (a < u) && (c < len); a++, c++)
        {
            cc = switch_data[a];
            // Wrap handling: a-- pulls the index back so that, after this synthetic newline, the
            // loop's a++ returns to the character just read. The character that crossed strW stays
            // on the old line and the next one starts the new line. The synthetic newline uses up
            // one of the len iterations.
            if (line_break)
            {
                // 幅を超えたので同じ文字を改行してから処理し直す
                line_break = false;
                a--;
                cc = '\n';
            }

            switch (cc)
            {
                // A newline flushes the pending run unless the mode is 65534, moves down by addH
                // and returns x to the saved margin i. The run is emptied even in the 65534 mode.
                case '\n': //	=	改行
                    if ((put_cnt != 65534)
                        && (si.Length > 0))
                    {
                        code_string_draw(app, si, x, y, v, as_, aw);
                    }
                    y += addH;
                    x = i;
                    si = string.Empty;
                    break;
                case '%': //	=	コード文字列
                    // a moves onto the code letter and cc takes it. When the character after the
                    // letter is a digit, j holds its value; otherwise j is 0. For '%C3', cc is 'C'
                    // and j is 3.
                    cc = switch_data[a = a + 1];
                    if ((switch_data.Length > (a + 1))
                        && ((switch_data[a + 1] >= '0')
                        && (switch_data[a + 1] <= '9')))
                    {
                        j = switch_data[a + 1] - '0';
                    }
                    else
                    {
                        j = 0;
                    }
                    // After this step a sits on the character after the code letter. A case that
                    // takes no more input leaves a there, and the loop's a++ then steps over that
                    // one character. Cases that read more input move a further.
                    a++;
                    switch (cc)
                    {
                        // Name-input marker. It records where the next input field sits in
                        // app.uin_posi, as x plus the width of the pending text. This runs
                        // whenever drawing is on, not only in the 65535 mode.
                        case '@': //	%@	= 名前入力
                            if (put_cnt != 65534)
                            {
                                id = 0;
                                // Two fields share one uin_posi row: an even uin_cnt writes slots
                                // 0 and 1, and an odd one writes slots 2 and 3. For uin_cnt 3 the
                                // row is 1 and the slots are 2 and 3.
                                l = (app.uin_cnt & 1) * 2;
                                app.uin_posi[app.uin_cnt / 2][l] = (short)(get_str_width(si) + x);
                                app.uin_posi[app.uin_cnt / 2][l + 1] = (short)y;
                                // For the even entry of the row that matches app.sel_idx, the draw
                                // attribute aw switches to 2 for the rest of this run.
                                if ((app.uin_cnt % 2 == 0)
                                    && (app.sel_idx == (app.uin_cnt / 2)))
                                {
                                    aw = 2;
                                }
                                app.uin_cnt++;
                                // In the character-limited mode the message count jumps to
                                // scr_msg_cnt_max and the local limit rises to 1980 characters.
                                // The rest of this call's text is then drawn up to that count.
                                if (put_cnt < 65535)
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    put_cnt = 1980;
                                }
                            }
                            // a-- cancels the step past the code letter, so no character after
                            // '%@' is skipped.
                            a--;
                            break;
                        // The two digits after '%~' are stepped over, one by this a++ and one by
                        // the loop's, with no other action.
                        case '~': //	%~nn	= 会話選択肢
                            a++;
                            break;
                        case 'D': //	%D(<フラグ番号>)			= フラグOFF
                        case 'F': //	%F(<フラグ番号>,<値>)		= フラグ設定
                        case 'U': //	%U(<フラグ番号>)			= フラグON
                        case 'f': //	%f(<フラグ番号>,<値>)		= フラグ加算
                            // Argument reading starts just past the '(' that follows the code
                            // letter. F and f read a flag number and a value; D and U read only
                            // the flag number, which leaves l at 0.
                            app.str_num_idx = a + 1;
                            l = 0;
                            if ((cc == 'F')
                                || (cc == 'f'))
                            {
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                            }
                            else
                            {
                                j = str_num_get(app, menustr, app.str_num_idx, ")", 0);
                            }
                            // a = str_num_idx - 1 makes the loop's a++ land on the character after
                            // the consumed argument list. Every parenthesized code below uses the
                            // same step.
                            a = app.str_num_idx - 1;
                            // The change is applied only in the two command modes, and only if bit
                            // mes_flg_cnt of mes_flg_bit is clear. Applying it sets that bit and
                            // advances the counter, so while the mask is kept the same code is not
                            // applied twice.
                            if ((put_cnt >= 65534)
                                && ((app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0))
                            {
                                // U stores 1, D stores the 0 left in l, F stores its value and f
                                // adds its value to the current flag. For %f(12,3) with flag 12 at
                                // 2, flag 12 becomes 5.
                                if (cc == 'U')
                                {
                                    l = 1;
                                }
                                else if (cc == 'f')
                                {
                                    l += app.scr_flg[j];
                                }
                                scr_flg_set(app, j, l);
                                // chrMakChk is raised after every flag or variable change made in
                                // this method.
                                app.chrMakChk = true;
                                app.mes_flg_bit |= 1 << app.mes_flg_cnt;
                                app.mes_flg_cnt++;
                            }
                            break;
                        case 'A': //	%A(<変数番号>,<値>)	= 変数加算
                        case 'H': //	%H(<変数番号>,<値>)	= 変数設定
                            // Both codes read a variable number and a value. H stores the value. A
                            // adds the value to the current one and passes the sum through
                            // hensu_min_max_chk before storing.
                            app.str_num_idx = a + 1;
                            j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                            l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                            a = app.str_num_idx - 1;
                            // This uses the same one-time guard as the flag codes, with its own
                            // mes_hen_bit mask and mes_hen_cnt counter.
                            if ((put_cnt >= 65534)
                                && ((app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0))
                            {
                                if (cc == 'A')
                                {
                                    l += app.scr_hensu[j];
                                    l = hensu_min_max_chk(j, l);
                                }
                                scr_hensu_set(app, j, l);
                                app.chrMakChk = true;
                                app.mes_hen_bit |= 1 << app.mes_hen_cnt;
                                app.mes_hen_cnt++;
                            }
                            break;
                        // Appends the number in code_put_work[j], formatted by NumKeta, to the
                        // pending run. Only the single digit after 'W' picks the slot, so slots
                        // 0-9 are reachable.
                        case 'W': //	%W<n>	= 数値ワークを表示
                            result.Append(si);
                            // keta is never changed from 0 in this method, so NumKeta and StrKeta
                            // always get 0 as their width argument.
                            result.Append(NumKeta(app, app.code_put_work[j], keta));
                            si = result.ToString();
                            result.Length = 0;
                            break;
                        // Appends the string in code_put_work_str to the pending run. Digits 0 and
                        // 1 pick slots 0 and 1 and center the run; 2 and 3 pick the same slots
                        // without centering. For %w3, slot 1 is used and bw is 1.
                        case 'w': //	%w<n>	= 文字列ワークを表示(0,1:センタリング)
                            bw = 0;
                            if (j >= 2)
                            {
                                j -= 2;
                                bw = 1;
                            }
                            si += StrKeta(app, app.code_put_work_str[j], keta);
                            if (bw == 0)
                            {
                                // Centering moves x left by half the width of the whole pending
                                // run, including any text gathered before this code.
                                x -= get_str_width(si) >> 1;
                            }

                            // When scr_hensu[318] is nonzero and drawing is on, the color switches
                            // to item_col_idx. If tbox_wep_idx is also positive, the weapon
                            // options are drawn.
                            if ((app.scr_hensu[318] != 0)
                                && (put_cnt != 65534))
                            {
                                v = app.item_col_idx;

                                if (app.tbox_wep_idx > 0)
                                {
                                    // The weapon id is the upper byte of scr_hensu[1700 +
                                    // tbox_wep_idx - 1]. get_wep_slot_num turns it into l, and
                                    // nothing is drawn when l is 0 or less.
                                    l = get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8) & 0x00ff));
                                    if (l > 0)
                                    {
                                        // The option row starts further left as l grows: x = 480 -
                                        // (l - 1) * 60, so l = 3 draws at x 360, y 316.
                                        wep_option_draw(app, (480 - ((l - 1) * 60))
                                            , 316, (short)((app.scr_hensu[1700 + app.tbox_wep_idx - 1] >> 8) & 255), 3);
                                    }
                                }
                            }
                            break;
                        // Color change. Pending text is drawn in the old color first, then v is
                        // set, then put_flg is set so that later characters are drawn one by one.
                        case 'C': //	%C<n>	= 文字色変更(7:アイテムアイコン表示)
                            // The pending run is flushed only when drawing is on, text is being
                            // buffered (put_flg 0) and some text is pending.
                            if ((put_cnt != 65534)
                                && (put_flg == 0)
                                && (si.Length > 0))
                            {
                                // If centering was pending, the buffered run is placed at 480 -
                                // cur_msg_len / 2 and centering ends. Text after the color change
                                // then continues from the right end of this run, and cur_msg_len
                                // is cleared.
                                if (as_ != 0)
                                {
                                    x = (480) - (app.cur_msg_len / 2);
                                    if ((app.scr_msg_disp_up_flg == 0)
                                        && (app.scr_msg_wait == 2))
                                    {
                                        x = (480) - (app.cur_msg_len / 2);
                                    }
                                    app.cur_msg_len = 0;
                                    as_ = 0;
                                }
                                code_string_draw(app, si, x, y + id, v, as_, aw);
                                // x advances by the drawn width so that the next run continues on
                                // the same line.
                                x += get_str_width(si);
                                si = string.Empty;
                            } else {
                                // With nothing to flush, centering is still resolved here, so that
                                // the icon or colored text that follows starts at the right x.
                                if (as_ != 0)
                                {
                                    as_ = 0;
                                    x = (480) - (app.cur_msg_len / 2);
                                    if ((app.scr_msg_disp_up_flg == 0)
                                        && (app.scr_msg_wait == 2))
                                    {
                                        // In button layout (message window not raised and
                                        // scr_msg_wait 2), the center comes from row uin_cnt_max -
                                        // 2 of sel_btn_pos_tbl. With fewer than two input entries
                                        // the 480-based x is kept.
                                        bw = app.uin_cnt_max - 2;
                                        if (bw >= 0)
                                        {
                                            // x = column0 + (uin_cnt / 2) * column2 + column1 / 2
                                            // - cur_msg_len / 2 - cur_msg_len / 2. For a row {100,
                                            // 200, 250}, uin_cnt 2 and cur_msg_len 80: 100 + 250 +
                                            // 100 - 40 - 40 = 370.
                                            x = sel_btn_pos_tbl[bw, 0] + ((app.uin_cnt / 2) * sel_btn_pos_tbl[bw, 2]) + (sel_btn_pos_tbl[bw, 1] / 2) - (app.cur_msg_len / 2) - (app.cur_msg_len / 2);
                                        }
                                    }
                                    app.cur_msg_len = 0;
                                }
                            }
                            // %C7 uses the item color set by the last %i or %I. When an icon is
                            // known (item_col_idx2 is not -1), that item's icon is drawn first.
                            if (j == 7)
                            {
                                if ((put_cnt != 65534)
                                    && (app.item_col_idx2 != -1))
                                {
                                    // The icon is drawn 60x60 at x, raised by 8 pixels, or by 14
                                    // when scr_hensu[318] is nonzero.
                                    if (app.scr_hensu[318] == 0)
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x, (y + id) - 8, 60, 60, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub(app, app.item_col_idx2, x, (y + id) - 6 - 8, 60, 60, 0);
                                    }
                                    // Text after the icon starts 34 pixels further on (60 + 3 - 32
                                    // + 3).
                                    x += (60 + 3 - 32 + 3);
                                }
                                v = app.item_col_idx;
                            }
                            else
                            {
                                // Any other digit is used directly as the color index.
                                v = j;
                            }
                            // Setting bit 15 switches to per-character drawing, which the check
                            // after the switch performs while as_ is 0.
                            put_flg = 0x8000;
                            break;
                        // Mark display runs the same flush and centering steps as %C, then draws a
                        // fixed pattern for digit 0 or 1.
                        case 'Y': //	%Y<n>	= マークの表示
                            if ((put_cnt != 65534)
                                && (put_flg == 0)
                                && (si.Length > 0))
                            {
                                if (as_ != 0)
                                {
                                    x = (480) - (app.cur_msg_len / 2);
                                    if ((app.scr_msg_disp_up_flg == 0)
                                        && (app.scr_msg_wait == 2))
                                    {
                                        x = (480) - (app.cur_msg_len / 2);
                                    }
                                    app.cur_msg_len = 0;
                                    as_ = 0;
                                }
                                code_string_draw(app, si, x, y + id, v, as_, aw);
                                x += get_str_width(si);
                                si = string.Empty;
                            }
                            else
                            {
                                // With nothing to flush, centering is resolved the same way as in
                                // %C, including the button layout.
                                if (as_ != 0)
                                {
                                    as_ = 0;
                                    x = (480) - (app.cur_msg_len / 2);
                                    if ((app.scr_msg_disp_up_flg == 0)
                                        && (app.scr_msg_wait == 2))
                                    {
                                        bw = app.uin_cnt_max - 2;
                                        if (bw >= 0)
                                        {
                                            x = sel_btn_pos_tbl[bw, 0] + ((app.uin_cnt / 2) * sel_btn_pos_tbl[bw, 2]) + (sel_btn_pos_tbl[bw, 1] / 2) - (app.cur_msg_len / 2) - (app.cur_msg_len / 2);
                                        }
                                    }
                                    app.cur_msg_len = 0;
                                }
                            }
                            // Digits 0 and 1 draw patterns 332 and 293 at 100x100 and advance x by
                            // 34. Other digits draw nothing but still set put_flg.
                            if (j == 0)
                            {
                                if (put_cnt != 65534)
                                {
                                    draw_ptn_sub(app, 332, x, y + id, 100, 100, 0);
                                    x += (60 + 3 - 32 + 3);
                                }
                            }
                            else if (j == 1)
                            {
                                if (put_cnt != 65534)
                                {
                                    draw_ptn_sub(app, 293, x, y + id, 100, 100, 0);
                                    x += (60 + 3 - 32 + 3);
                                }
                            }
                            put_flg = 0x8000;
                            break;
                        // Centering sets x to 480. It clears put_flg so that text is buffered, and
                        // as_ 1 makes the next flush place the run around the center.
                        case 'G': //	%G<n>	= センタリング表示
                            x = (480);
                            if ((app.scr_msg_disp_up_flg == 0)
                                && (app.scr_msg_wait == 2))
                            {
                                x = (480);
                            }
                            put_flg = 0;
                            as_ = 1;
                            // cur_center_flg is set to 1 here; no code in this method sets it
                            // back.
                            app.cur_center_flg = 1;
                            // In the character-limited mode, %G0 sets the message count to
                            // scr_msg_cnt_max; %G with any other digit leaves the count alone.
                            if (put_cnt < 65534)
                            {
                                if (j == 0)
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                }
                            }
                            break;
                        // Draw attribute change. Pending text is drawn with the old aw, then aw
                        // takes the digit and per-character drawing resumes.
                        case 'B': //	%B<n>	= 描画属性の切り替え
                            if ((put_cnt != 65534)
                                && (put_flg == 0))
                            {
                                if (si.Length > 0)
                                {
                                    code_string_draw(app, si, x, y + id, v, as_, aw);
                                    x += get_str_width(si);
                                    si = string.Empty;
                                }
                            }
                            aw = j;
                            put_flg = 0x8000;
                            break;
                        // Adds a signed amount to the value at scr_hensu index 255, once while
                        // mes_medal_flg is 0. When no '(' follows 'K', nothing is read and nothing
                        // changes.
                        case 'K': //	%K(<数値>)	= メダル加算
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                a = app.str_num_idx - 1;
                                if ((put_cnt >= 65534)
                                    && (app.mes_medal_flg == 0))
                                {
                                    sint_add(app, app.scr_hensu, 255, j);
                                    // For a positive amount, holding item 367 adds the amount
                                    // times the held count again. For example, 10 with 2 held adds
                                    // 10 + 20 = 30.
                                    if ((j > 0)
                                        && (get_have_item_num(app, 367, 1) > 0))
                                    {
                                        // アイテム367を持っていれば所持数に応じて増加
                                        sint_add(app, app.scr_hensu, 255, j * get_have_item_num(app, 367, 1));
                                    }
                                    // The result is clamped to 0..99999 after both additions.
                                    if (sint_get(app, app.scr_hensu, 255) >= 99999)
                                    {
                                        sint_set(app, app.scr_hensu, 255, 99999);
                                    }
                                    else if (sint_get(app, app.scr_hensu, 255) < 0)
                                    {
                                        sint_set(app, app.scr_hensu, 255, 0);
                                    }

                                    // A negative amount also adds its size to the total at index
                                    // 1007, capped at 99999999. For -50 that total rises by 50.
                                    if (j < 0)//減ったとき
                                    {
                                        sint_add(app, app.scr_hensu, 1007, j * -1);
                                        if (sint_get(app, app.scr_hensu, 1007) > 99999999)
                                        {
                                            sint_set(app, app.scr_hensu, 1007, 99999999);
                                        }
                                    }

                                    app.mes_medal_flg = 1;
                                }
                            }
                            break;
                        // Portrait display %h<n><nn>, with slot digit n and two-digit number nn.
                        // It acts only in the command modes, but the three digits are stepped over
                        // in every mode.
                        case 'h': //	%h<n><nn>	=	立ち絵表示
                            if (put_cnt >= 65534)
                            {
                                // The digits are read with int_Parse starting at a, the first
                                // character after the letter.
                                j = int_Parse(menustr.Substring(a, 1));
                                l = int_Parse(menustr.Substring(a + 1, 2));
                                // n = 3 clears all three slots and sets bup_all_clr_flg. While
                                // that flag is set, later %h3 codes are skipped entirely.
                                if ((j != 3)
                                    || (app.bup_all_clr_flg == 0))
                                {
                                    if (j == 3)
                                    {
                                        bw = 0;

                                        for (; bw < 3; bw++)
                                        {
                                            app.face_type[bw] = 0;
                                            app.mouth_type[bw] = 0;
                                            app.tere_type[bw] = 0;
                                        }
                                        app.bup_all_clr_flg = 1;
                                    }
                                    else
                                    {
                                        by = j;
                                        // Slot digits above 3 map back onto slots 0-2 as (n - 4) %
                                        // 3, so 5 gives slot 1 and 7 gives slot 0.
                                        if (by > 3)
                                        {
                                            by -= 4;
                                            by %= 3;
                                        }
                                        app.face_type[by] = 0;
                                        app.mouth_type[by] = 0;
                                        app.tere_type[by] = 0;
                                    }
                                    // Digits above 3 mark slot n - 4 with tere_type 1, and j
                                    // becomes that slot index for the rest of the case.
                                    if (j > 3)
                                    {
                                        j -= 4;
                                        app.tere_type[j] = 1;
                                    }
                                    // bup_set runs when clearing all slots or when the slot's
                                    // stored number differs from nn. When the same number is
                                    // already set, only cptDrw gains bits 0x201 (513). For stored
                                    // numbers 1-6, the slot also becomes bup_active_pos.
                                    if ((j == 3)
                                        || (app.bupOldNum[j] != l))
                                    {
                                        bup_set(app, l, j);
                                    }
                                    else
                                    {
                                        app.cptDrw |= (char)513;
                                        if ((app.bupOldNum[j] != 0)
                                            && (app.bupOldNum[j] < 7))
                                        {
                                            app.bup_active_pos = (short)j;
                                        }
                                    }
                                }
                            }
                            // Steps past nn; together with the loop's a++, all three digits after
                            // the letter are consumed.
                            a += 2;
                            break;
                        // Portrait with expression %l<n><nn><ff><mm>. It adds two-digit face and
                        // mouth values read at a + 3 and a + 5, and clearing also resets the sub
                        // types.
                        case 'l': //	%l<n><nn><ff><mm>	=	立ち絵表情表示
                            if (put_cnt >= 65534)
                            {
                                j = int_Parse(menustr.Substring(a, 1));
                                l = int_Parse(menustr.Substring(a + 1, 2));
                                if ((j != 3)
                                    || (app.bup_all_clr_flg == 0))
                                {
                                    if (j == 3)
                                    {
                                        bw = 0;

                                        for (; bw < 3; bw++)
                                        {
                                            app.face_type[bw] = 0;
                                            app.mouth_type[bw] = 0;
                                            app.tere_type[bw] = 0;

                                            // 口、目サブタイプをクリアしておく
                                            app.face_sub_type[bw] = 0;
                                            app.mouth_sub_type[bw] = 0;
                                        }
                                        app.bup_all_clr_flg = 1;
                                    }
                                    else
                                    {
                                        by = j;
                                        if (by > 3)
                                        {
                                            by -= 4;
                                            by %= 3;
                                        }
                                        app.face_type[by] = 0;
                                        app.mouth_type[by] = 0;
                                        app.tere_type[by] = 0;

                                        // 口、目サブタイプをクリアしておく
                                        app.face_sub_type[by] = 0;
                                        app.mouth_sub_type[by] = 0;

                                        // Face and mouth types are stored as parsed; for slot
                                        // digits 7 and up they are split further below.
                                        app.face_type[by] = (sbyte)int.Parse(menustr.Substring(a + 3, 2));
                                        app.mouth_type[by] = (sbyte)int.Parse(menustr.Substring(a + 5, 2));
                                    }
                                    if (j > 3)
                                    {
                                        // Digits 7 and up use slot n - 7 with tere_type 2 and
                                        // split each value into tens (the sub type) and units. For
                                        // n 8, ff 23 and mm 41, slot 1 gets face 3, mouth 1, face
                                        // sub 2 and mouth sub 4.
                                        if (j >= 7)
                                        {
                                            j -= 7;
                                            app.tere_type[j] = 2;
                                            app.face_sub_type[j] = (sbyte)(app.face_type[j] / 10);
                                            app.mouth_sub_type[j] = (sbyte)(app.mouth_type[j] / 10);
                                            app.face_type[j] %= 10;
                                            app.mouth_type[j] %= 10;
                                        }
                                        else
                                        {
                                            // Digits 4-6 mark slot n - 4 with tere_type 1 and keep
                                            // the values whole.
                                            j -= 4;
                                            app.tere_type[j] = 1;
                                        }
                                    }
                                    if ((j == 3)
                                        || (app.bupOldNum[j] != l))
                                    {
                                        bup_set(app, l, j);
                                    }
                                    else
                                    {
                                        app.cptDrw |= (char)513;
                                        if ((app.bupOldNum[j] != 0)
                                            && (app.bupOldNum[j] < 7))
                                        {
                                            app.bup_active_pos = (short)j;
                                        }
                                    }
                                }
                            }
                            // Steps past the seven digits of n, nn, ff and mm, together with the
                            // loop's a++.
                            a += 6;
                            break;
                        // Effect. Every %E sets w, so this call returns 1. When no effect is
                        // running, the arguments start one. While one is running, the arguments
                        // are stepped over and disp_efe_ctrl advances the current effect.
                        case 'E': //	%E(...)	= エフェクト
                            w = 1;
                            cc = switch_data[a];
                            if (app.efe_draw_flg == 0)
                            {
                                if (cc == '(')
                                {
                                    // Parenthesized form: five numbers l, j, n, o and p are passed
                                    // to efe_set in that order.
                                    app.str_num_idx = a + 1;
                                    l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    o = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    p = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    a = app.str_num_idx - 1;
                                    if (put_cnt >= 65534)
                                    {
                                        efe_set(app, l, j, n, o, p);
                                    }
                                }
                                else
                                {
                                    // Fixed-width form: one digit followed by four two-digit
                                    // numbers, nine characters in all. a += 8 plus the loop's a++
                                    // steps over all nine in every mode.
                                    if (put_cnt >= 65534)
                                    {
                                        j = int.Parse(menustr.Substring(a, 1));
                                        efe_set(app, j, int.Parse(menustr.Substring(a + 1, 2)), int.Parse(menustr.Substring(a + 3, 2))
                                            , int.Parse(menustr.Substring(a + 5, 2)), int.Parse(menustr.Substring(a + 7, 2)));
                                    }
                                    a += 8;
                                }
                                // After an effect starts, an efe_draw_next_bg of 99 becomes 0 and
                                // one of 9 becomes the value at scr_hensu[1090].
                                if (put_cnt >= 65534)
                                {
                                    if (app.efe_draw_next_bg == 99)
                                    {
                                        app.efe_draw_next_bg = 0;
                                    }
                                    else if (app.efe_draw_next_bg == 9)
                                    {
                                        app.efe_draw_next_bg = app.scr_hensu[1090];
                                    }
                                }
                            }
                            else
                            {
                                // A running effect is advanced only in the command modes, and only
                                // until bit 128 of efe_draw_flg is set. If this call sets that bit
                                // while a key wait is pending, the wait moves to 2.
                                if ((put_cnt >= 65534)
                                    && ((app.efe_draw_flg & 128) == 0))
                                {
                                    disp_efe_ctrl(app);
                                    if ((app.efe_draw_flg & 128) != 0)
                                    {
                                        if (app.efe_draw_key_wait != 0)
                                        {
                                            app.efe_draw_key_wait = 2;
                                        }
                                    }
                                }
                                // The arguments are stepped over: the parenthesized form by one
                                // str_num_get ending at ')', the fixed form by nine characters.
                                if (cc == '(')
                                {
                                    app.str_num_idx = a + 1;
                                    l = str_num_get(app, menustr, app.str_num_idx, ")", 0);
                                    a = app.str_num_idx - 1;
                                }
                                else
                                {
                                    a += 8;
                                }
                            }
                            break;
                        // Sound request %M<n><nn>, with channel digit n and number nn. Number 97
                        // stores Slb.SndDrv.last_snd_no in scr_snd_memo, and 96 plays the stored
                        // number instead.
                        case 'M': //	%M<n><nn>	= サウンド再生
                            if (put_cnt >= 65534)
                            {
                                j = int.Parse(menustr.Substring(a, 1));
                                l = int.Parse(menustr.Substring(a + 1, 2));
                                if (l == 97)// 再生中のサウンドを記憶
                                {
                                    scr_snd_memo = Slb.SndDrv.last_snd_no;
                                }
                                else
                                {
                                    if (l == 96)// 記憶したサウンド
                                    {
                                        l = scr_snd_memo;
                                    }
                                    // Channel 0 is limited by scr_bgm_req_flg and every other
                                    // channel shares scr_snd_req_flg. At most one request of each
                                    // kind goes out while its flag stays set.
                                    if (j == 0)
                                    {
                                        if (app.scr_bgm_req_flg == 0)
                                        {
                                            scr_snd_req(app, j, l);
                                            app.scr_bgm_req_flg = 1;
                                        }
                                    }
                                    else
                                    {
                                        if (app.scr_snd_req_flg == 0)
                                        {
                                            scr_snd_req(app, j, l);
                                            app.scr_snd_req_flg = 1;
                                        }
                                    }
                                }
                            }
                            // Steps past the two digits of nn.
                            a += 2;
                            break;
                        // Name window. The three-digit number is applied only when it differs from
                        // name_win_cod. For 999, name_win_idx is left alone and bup_active_num
                        // becomes -1. Below 11 the number itself becomes bup_active_num; otherwise
                        // bup_active_num is 7.
                        case 'N': //	%N<nnn>	=	名前ウィンドウ切り替え
                            if (put_cnt >= 65534)
                            {
                                j = int.Parse(menustr.Substring(a, 3));
                                if (app.name_win_cod != j)
                                {
                                    app.name_win_cod = (short)j;
                                    if (app.name_win_cod != 999)
                                    {
                                        app.name_win_idx = app.name_win_cod;
                                        if (app.name_win_cod < 11)
                                        {
                                            app.bup_active_num = app.name_win_cod;
                                        }
                                        else
                                        {
                                            app.bup_active_num = 7;
                                        }
                                    }
                                    else
                                    {
                                        app.bup_active_num = -1;
                                    }
                                }
                            }
                            // a += 2 with the loop's a++ steps over all three digits.
                            a += 2;
                            break;
                        // Item gain %i(category, number[, count]). The item id is
                        // item_base_tbl[category] + number.
                        case 'i': //	%i(<カテゴリ>,<アイテム番号>[,<個数>])	= アイテム入手
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                l = 1;
                                // str_end_cod holds the terminator of the last str_num_get, so
                                // anything but ')' here means a count follows; without one the
                                // count stays 1.
                                if (app.str_end_cod != ')')
                                {
                                    l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                }
                                a = app.str_num_idx - 1;
                                // Applied once per code, using bit item_set_cnt of item_set_flg.
                                if ((put_cnt >= 65534)
                                    && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0))
                                {
                                    // The icon pattern and display color come from the id, and a
                                    // color of -1 falls back to 10 + category. With
                                    // item_base_tbl[2] = 100, %i(2,5) handles id 105 and falls
                                    // back to color 12.
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[n] + j);
                                    app.item_col_idx = getColIdxItemTbxPicChangeTbl(item_base_tbl[n] + j);
                                    if (app.item_col_idx == -1)
                                    {
                                        app.item_col_idx = 10 + n;
                                    }
                                    app.item_chk_cnt = l;
                                    // item_chk_cnt is set before item_chk is called with mode 1.
                                    // The result, cast to sbyte, is kept in scr_flg[1].
                                    app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[n] + j, 1);
                                    app.item_set_flg |= 1 << app.item_set_cnt;
                                    app.item_set_cnt++;
                                }
                            }
                            else
                            {
                                // Unparenthesized form: a two-digit raw item id with no icon or
                                // color update. a++ plus the loop's step skip both digits.
                                if ((put_cnt >= 65534)
                                    && ((app.item_set_flg & (1 << app.item_set_cnt)) == 0))
                                {
                                    j = int.Parse(menustr.Substring(a, 2));
                                    app.scr_flg[1] = (sbyte)item_chk(app, j, 1);
                                    app.item_set_flg |= 1 << app.item_set_cnt;
                                    app.item_set_cnt++;
                                }
                                a++;
                            }
                            break;
                        // Item loss %I. It uses the same parsing and display setup as %i, with
                        // item_chk mode 0 and its own item_clr_flg mask and item_clr_cnt counter.
                        case 'I': //	%I(<カテゴリ>,<アイテム番号>[,<個数>])	= アイテム消失
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                l = 1;
                                if (app.str_end_cod != ')')
                                {
                                    l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                }
                                a = app.str_num_idx - 1;
                                if ((put_cnt >= 65534)
                                    && ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0))
                                {
                                    app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[n] + j);
                                    app.item_col_idx = getColIdxItemTbxPicChangeTbl(item_base_tbl[n] + j);
                                    if (app.item_col_idx == -1)
                                    {
                                        app.item_col_idx = 10 + n;
                                    }
                                    app.item_chk_cnt = l;
                                    app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[n] + j, 0);
                                    app.item_clr_flg |= 1 << app.item_clr_cnt;
                                    app.item_clr_cnt++;
                                }
                            }
                            else
                            {
                                // The two-digit form parses the id in the command modes before the
                                // guard, and skips the two digits in every mode.
                                if (put_cnt >= 65534)
                                {
                                    j = int.Parse(menustr.Substring(a, 2));
                                    if ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0)
                                    {
                                        app.scr_flg[1] = (sbyte)item_chk(app, j, 0);
                                        app.item_clr_flg |= 1 << app.item_clr_cnt;
                                        app.item_clr_cnt++;
                                    }
                                }
                                a++;
                            }
                            break;
                        // Conditional jump. Conditions come first, joined by '&', and every one
                        // must hold; ':' ends them. Targets follow, separated by ':'. j becomes 1
                        // if any condition fails and then picks the target, so cond:A:B goes to A
                        // when all conditions hold and to B otherwise. '#' separates alternative
                        // clauses.
                        case 'j': //	%j()	= メッセージのIF文
                            app.str_num_idx = a + 1;
                            app.str_end_cod = '\0';
                            // l is the phase (0 for conditions, 1 for targets). j is the failure
                            // flag and target index, and r and t hold the map and label of the
                            // target being read.
                            l = r = j = t = 0;
                            // Parsed only in the command modes and only while no result is pending
                            // (msg_if_jyoken is -1); otherwise the whole list is stepped over.
                            if ((put_cnt >= 65534)
                                && (app.msg_if_jyoken == -1))
                            {
                                app.msg_if_jmp_cnt = 0;
                                while (app.str_end_cod != ')')
                                {
                                    // msg_cmd_get leaves the condition name in msg_cmd_str, its
                                    // numbers in msg_num with their count in msg_num_cnt, and its
                                    // terminator in str_end_cod.
                                    if (l == 0)
                                    {
                                        msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                        if (app.msg_num_cnt > 0)
                                        {
                                            // FON fails when bit 0 of the flag is clear, and FOF
                                            // fails when it is set.
                                            if (app.msg_cmd_str == "FON")
                                            {
                                                if ((app.scr_flg[app.msg_num[0]] & 1) == 0)
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FOF")
                                            {
                                                if ((app.scr_flg[app.msg_num[0]] & 1) != 0)
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FEQ")
                                            {
                                                // FEQ fails unless the flag equals the value. FDE
                                                // fails when the flag is below it (an at-least
                                                // test), and FSE fails when it is above it (an
                                                // at-most test).
                                                if (app.scr_flg[app.msg_num[0]] != app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FDE")
                                            {
                                                if (app.scr_flg[app.msg_num[0]] < app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "FSE")
                                            {
                                                if (app.scr_flg[app.msg_num[0]] > app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HEQ")
                                            {
                                                // Variable tests first call hen_calc_chk on the
                                                // variable. They then compare hensu_chk_data_get
                                                // against msg_num[1] with the same equal, not-equal,
                                                // at-least and at-most meanings.
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HNE")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HDE")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) < app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HSE")
                                            {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) > app.msg_num[1])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "HBIT")
                                            {
                                                // HBIT calls sint_bit_get with msg_num[0],
                                                // msg_num[1] and msg_num[2] + 1, and fails when it
                                                // returns 0.
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0)
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IEQ2")
                                            {
                                                // The item tests reuse a as scratch for the
                                                // category; the loop index is reset from str_num_idx
                                                // after the list. IEQ2, IDE2 and ISE2 compare the
                                                // held count from get_have_item_num.
                                                a = app.msg_num[0];
                                                r = item_base_tbl[a] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)r, 0) != app.msg_num[2])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IDE2")
                                            {
                                                a = app.msg_num[0];
                                                r = item_base_tbl[a] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)r, 0) < app.msg_num[2])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "ISE2")
                                            {
                                                a = app.msg_num[0];
                                                r = item_base_tbl[a] + app.msg_num[1];
                                                if (get_have_item_num(app, (short)r, 0) > app.msg_num[2])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IEQ")
                                            {
                                                a = app.msg_num[0];
                                                // IEQ, IDE and ISE compare the low byte of a flag
                                                // slot instead. Ids below 320 use flag 660 + id and
                                                // others use 600 + id - 320, so id 10 reads flag 670
                                                // and id 325 reads flag 605.
                                                if ((item_base_tbl[a] + app.msg_num[1]) < 320)
                                                {
                                                    r = 660 + item_base_tbl[a] + app.msg_num[1];
                                                }
                                                else
                                                {
                                                    r = 600 + item_base_tbl[a] + app.msg_num[1] - 320;
                                                }
                                                if ((app.scr_flg[r] & 255) != app.msg_num[2])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "IDE")
                                            {
                                                a = app.msg_num[0];
                                                if ((item_base_tbl[a] + app.msg_num[1]) < 320)
                                                {
                                                    r = 660 + item_base_tbl[a] + app.msg_num[1];
                                                }
                                                else
                                                {
                                                    r = 600 + item_base_tbl[a] + app.msg_num[1] - 320;
                                                }
                                                if ((app.scr_flg[r] & 255) < app.msg_num[2])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "ISE")
                                            {
                                                a = app.msg_num[0];
                                                if ((item_base_tbl[a] + app.msg_num[1]) < 320)
                                                {
                                                    r = 660 + item_base_tbl[a] + app.msg_num[1];
                                                }
                                                else
                                                {
                                                    r = 600 + item_base_tbl[a] + app.msg_num[1] - 320;
                                                }
                                                if ((app.scr_flg[r] & 255) > app.msg_num[2])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "GEQ")
                                            {
                                                // GEQ, GDE and GSE compare the value read through
                                                // sint_get at index 308. WDE requires the value at
                                                // index 1073 to be at least msg_num[0].
                                                if (sint_get(app, app.scr_hensu, 308) != app.msg_num[0])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "GDE")
                                            {
                                                if (sint_get(app, app.scr_hensu, 308) < app.msg_num[0])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "WDE")
                                            {
                                                if (sint_get(app, app.scr_hensu, 1073) < app.msg_num[0])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "GSE")
                                            {
                                                if (sint_get(app, app.scr_hensu, 308) > app.msg_num[0])
                                                {
                                                    j = 1;
                                                }
                                            }
                                            else if (app.msg_cmd_str == "SKLCHK")
                                            {
                                                // SKLCHK fails when bit msg_num[1] + 1 is clear in
                                                // the 69-wide block starting at 602 + msg_num[0] *
                                                // 69, the same layout that SKLSET and JSET write.
                                                if (sint_bit_get(app, app.scr_hensu, 602 + (app.msg_num[0] * 69), 69, app.msg_num[1] + 1) == 0)
                                                {
                                                    j = 1;
                                                }
                                            }
                                            // A ':' ends the condition part. After '&', l stays 0
                                            // and the next condition is read.
                                            if (app.str_end_cod == ':')
                                            {
                                                l = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Target phase: a target that starts with a quote is
                                        // flagged in msg_if_jmp_lavel_adr.
                                        app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                        if (menustr[app.str_num_idx] == '\'')
                                        {
                                            app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                        }
                                        // Without a map argument, the map defaults to
                                        // scr_hensu[299] and x, y and direction to -1. When the
                                        // first number ends at ',', it was the map, and x, y,
                                        // direction and label follow.
                                        r = app.scr_hensu[299];
                                        t = str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
                                        p = o = n = -1;
                                        if (app.str_end_cod == ',')
                                        {
                                            r = t;
                                            p = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            o = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            t = str_num_get(app, menustr, app.str_num_idx, "#:,)", 0);
                                        }
                                        // Each target is stored at index msg_if_jmp_cnt, so
                                        // successive ':'-separated targets fill indexes 0, 1 and
                                        // so on.
                                        app.msg_if_jmp_map[app.msg_if_jmp_cnt] = r;
                                        app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = t;
                                        app.msg_if_jmp_x[app.msg_if_jmp_cnt] = p;
                                        app.msg_if_jmp_y[app.msg_if_jmp_cnt] = o;
                                        app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = n;

                                        app.msg_if_jmp_cnt++;
                                        // At '#', a clause whose conditions all held and whose
                                        // label is nonzero wins: the rest of the list is skipped
                                        // and one target remains. Otherwise all state is reset and
                                        // the next clause is parsed again from index 0.
                                        if (app.str_end_cod == '#')
                                        {
                                            if (j == 0)
                                            {
                                                if (app.msg_if_jmp_lavel[j] != 0)
                                                {
                                                    str_num_get(app, menustr, app.str_num_idx, ")", 0);
                                                    app.msg_if_jmp_cnt = 1;
                                                }
                                                else
                                                {
                                                    l = r = j = t = 0;
                                                    app.msg_if_jmp_cnt = 0;
                                                }
                                            }
                                            else
                                            {
                                                l = r = j = t = 0;
                                                app.msg_if_jmp_cnt = 0;
                                            }
                                        }
                                    }
                                }
                                // j, being 0 or 1, picks the first or second target. A nonzero
                                // label records the choice in msg_if_jyoken and a zero label
                                // cancels. When conditions fail and no second target exists,
                                // nothing is recorded.
                                if (j < app.msg_if_jmp_cnt)
                                {
                                    if (app.msg_if_jmp_lavel[j] != 0)
                                    {
                                        app.msg_if_jyoken = j;
                                    }
                                    else
                                    {
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Outside the command modes, or while a result is pending, one
                                // ')'-terminated read steps over the list.
                                str_num_get(app, menustr, app.str_num_idx, ")", 0);
                            }
                            a = app.str_num_idx - 1;
                            break;
                        // Jump codes. The first number is the label, unless it ends at ',', in
                        // which case it was the map. J and R then read x, y, direction and the
                        // label; Z reads up to two optional numbers.
                        case 'J': //	%J(#<ラベル番号>[,<マップ番号>,<ｘ>,<ｙ>,<向き>])	= ジャンプ
                        case 'R': //	%R(#<ラベル番号>[,<マップ番号>,<ｘ>,<ｙ>,<向き>])	= リピートジャンプ
                        case 'Z': //	%Z(...)	= サブルーチン呼び出し
                            dd = switch_data[a];
                            if (dd == '(')
                            {
                                quote_flg = false;
                                app.str_num_idx = a + 1;
                                l = app.scr_hensu[299];
                                // A leading quote marks the label and makes J or R request jump
                                // kind 3.
                                if (menustr[app.str_num_idx] == '\'')
                                {
                                    quote_flg = true;
                                }
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                p = o = n = -1;
                                if (app.str_end_cod == ',')
                                {
                                    l = j;
                                    if (cc != 'Z')
                                    {
                                        p = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        o = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    }
                                    else
                                    {
                                        // For Z, each optional number is tried in turn. A result
                                        // of -1 rolls the cursor back to before it, so a missing
                                        // value does not consume the closing text.
                                        save_idx = app.str_num_idx;
                                        p = str_num_get(app, menustr, app.str_num_idx, ",)", -1);
                                        if (p == -1)
                                        {
                                            app.str_num_idx = save_idx;
                                        }
                                        else
                                        {
                                            save_idx = app.str_num_idx;
                                            o = str_num_get(app, menustr, app.str_num_idx, ",)", -1);
                                            if (o == -1)
                                            {
                                                app.str_num_idx = save_idx;
                                            }
                                        }
                                    }
                                }
                                a = app.str_num_idx - 1;
                                // Only one jump is requested while msg_jmp_flg is 0.
                                if ((put_cnt >= 65534)
                                    && (app.msg_jmp_flg == 0))
                                {
                                    if (cc == 'Z')
                                    {
                                        // Z requests kind 4 when its first number is 0 and kind 5
                                        // otherwise. It stores the two optional numbers as
                                        // wk_scr_gosub_chr and wk_scr_gosub_ret_key, and %m reads
                                        // wk_scr_gosub_chr when its character number is 255.
                                        if (j == 0)
                                        {
                                            app.msg_jmp_flg = 4;
                                        }
                                        else
                                        {
                                            app.msg_jmp_flg = 5;
                                        }
                                        app.wk_scr_gosub_chr = p;
                                        app.wk_scr_gosub_ret_key = o;
                                    }
                                    else
                                    {
                                        // J and R request kind 3 for quoted labels, otherwise 2
                                        // for R and 1 for J. The label, map, x, y and direction
                                        // are stored with the request.
                                        if (quote_flg)
                                        {
                                            app.msg_jmp_flg = 3;
                                        }
                                        else if (cc == 'R')
                                        {
                                            app.msg_jmp_flg = 2;
                                        }
                                        else
                                        {
                                            app.msg_jmp_flg = 1;
                                        }
                                        app.msg_jmp_lavel = j;
                                        app.msg_jmp_map = l;
                                        app.msg_jmp_x = p;
                                        app.msg_jmp_y = o;
                                        app.msg_jmp_muki = n;
                                    }
                                }
                            }
                            break;

                        // Command list. Each msg_cmd_get call fills msg_cmd_str, msg_num and
                        // msg_num_cnt, and the loop repeats until str_end_cod is ')'. Commands run
                        // only in the command modes and only when at least one number was read.
                        case 'c': //	%c(<命令>,...)		= 命令の実行
                            app.str_num_idx = a + 1;
                            app.str_end_cod = '\0';
                            while ((app.str_end_cod != ')'))
                            {
                                msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                                if ((put_cnt >= 65534) && (app.msg_num_cnt > 0))
                                {
                                    // Restores party members once while scr_yad_flg is 0. With a
                                    // single number, all six party slots are restored; with more,
                                    // the numbers from msg_num[1] onward name the characters to
                                    // restore.
                                    if (app.msg_cmd_str == "YAD")
                                    {
                                        if (app.scr_yad_flg == 0)
                                        {
                                            if (app.msg_num_cnt == 1)
                                            {
                                                // パーティ全員を回復
                                                int i_for;
                                                int util;

                                                for (i_for = 0; i_for < 6; i_for++)
                                                {
                                                    util = app.scr_hensu[269 + i_for];
                                                    if (util >= 0)
                                                    {
                                                        // Restoring sets the pair at 394/1115 + id to
                                                        // chr_para_get(id, 8) and sets 410 + id to the sum
                                                        // of entries 418, 554 and 730 for that id. It also
                                                        // clears bit 0x4000 of 1040 + id.
                                                        sint_set2(app, app.scr_hensu, 394 + util, 1115 + util
                                                            , chr_para_get(app, util, 8));
                                                        app.scr_hensu[410 + util] = (short)(app.scr_hensu[418 + util]
                                                            + app.scr_hensu[554 + util] + app.scr_hensu[730 + util]);
                                                        app.scr_hensu[1040 + util] &= (short)~0x4000;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // This branch reuses a as its inner index; a is
                                                // reset from str_num_idx after the list.
                                                for (bh = 1; bh < app.msg_num_cnt; bh++)
                                                {
                                                    for (a = 0; a < 6; a++)
                                                    {
                                                        j = app.scr_hensu[269 + a];
                                                        if ((j >= 0) && (j == app.msg_num[bh]))
                                                        {
                                                            sint_set2(app, app.scr_hensu, 394 + j, 1115 + j, chr_para_get(app, j, 8));
                                                            app.scr_hensu[410 + j] = (short)(app.scr_hensu[418 + j] + app.scr_hensu[554 + j] + app.scr_hensu[730 + j]);
                                                            app.scr_hensu[1040 + j] &= (short)~0x4000;
                                                        }
                                                    }
                                                }
                                            }
                                            // otomon_hp_mp_reset(app, -1) runs after either
                                            // branch.
                                            otomon_hp_mp_reset(app, -1);
                                            app.scr_yad_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "TWIRL")
                                    { // 捻るエフェクトの追加
                                        // Each image effect creates a wrapper, attaches the
                                        // matching Unity Standard Assets camera effect through
                                        // GetCamera, initializes it from msg_num and appends it to
                                        // ImageEffect._list. Repeating a command adds another
                                        // entry.
                                        Twirl twirl = new Twirl();
                                        twirl.effect = GetCamera<UnityStandardAssets.ImageEffects.Twirl>();
                                        twirl.Init(app.msg_num);
                                        ImageEffect._list.Add(twirl);
                                    }
                                    else if (app.msg_cmd_str == "VORTEX")
                                    { // 渦巻きエフェクトの追加
                                        Vortex vortex = new Vortex();
                                        vortex.effect = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
                                        vortex.Init(app.msg_num);
                                        ImageEffect._list.Add(vortex);
                                    }
                                    else if (app.msg_cmd_str == "VIGNETTE")
                                    { // ヴィネットエフェクトの追加
                                        Vignette vignette = new Vignette();
                                        vignette.effect = GetCamera<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                                        vignette.Init(app.msg_num);
                                        ImageEffect._list.Add(vignette);
                                    }
                                    else if (app.msg_cmd_str == "SEPIA")
                                    { // セピアエフェクトの追加
                                        SepiaTone sepia = new SepiaTone();
                                        sepia.effect = GetCamera<UnityStandardAssets.ImageEffects.SepiaTone>();
                                        sepia.Init(app.msg_num);
                                        ImageEffect._list.Add(sepia);
                                    }
                                    else if (app.msg_cmd_str == "BLOOM")
                                    { // ブルームエフェクトの追加
                                        Bloom bloom = new Bloom();
                                        bloom.effect = GetCamera<UnityStandardAssets.ImageEffects.Bloom>();
                                        bloom.Init(app.msg_num);
                                        ImageEffect._list.Add(bloom);
                                    }
                                    else if (app.msg_cmd_str == "PARTICLE")
                                    {
                                        // The particle request is positioned relative to half of
                                        // Unity's Screen.width and Screen.height. A fourth number
                                        // of 0 becomes 2 for draw_2d_req_draw_sub.
                                        draw_2d_req_init(app);
                                        draw_2d_req(app, app.msg_num[0], app.msg_num[1] + (Screen.width / 2), app.msg_num[2]
                                            + (Screen.height / 2), 0);
                                        l = app.msg_num[3];
                                        if (l == 0)
                                        {
                                            l = 2;
                                        }
                                        draw_2d_req_draw_sub(app, l);
                                    }
                                    else if (app.msg_cmd_str == "CSTC")
                                    {
                                        // Finds the party slot holding character msg_num[0] and
                                        // zeroes scr_hensu[1040 + slot]. Nothing changes when the
                                        // character is not in the party.
                                        for (bh = 0; bh < 6; bh++)
                                        {
                                            if (app.scr_hensu[269 + bh] == app.msg_num[0])
                                            {
                                                app.scr_hensu[1040 + bh] = 0;
                                                break;
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PRSET")
                                    {
                                        tairetu_koritu_chk(app);
                                    }
                                    else if (app.msg_cmd_str == "COF")
                                    {
                                        // Party removal. bh ends as the slot holding the
                                        // character, or 6 when the character is absent.
                                        for (bh = 0; bh < 6; bh++)
                                        {
                                            if (app.scr_hensu[269 + bh] == app.msg_num[0])
                                            {
                                                break;
                                            }
                                        }
                                        // PT抜け
                                        if (bh < 6)
                                        {
                                            // The formation entry is cleared, later slots shift
                                            // left and the last slot becomes -1. Removing 2 from
                                            // [0, 2, 3, -1, -1, -1] gives [0, 3, -1, -1, -1, -1].
                                            app.scr_hensu[1050 + (tairetu_idx_get(app, app.scr_hensu[269 + bh]))] = -1;
                                            for (bw = bh; bw < 5; bw++)
                                            {
                                                app.scr_hensu[269 + bw] = app.scr_hensu[269 + bw + 1];
                                            }

                                            app.scr_hensu[269 + bw] = -1;

                                            // 残ったメンバーが全員HP0なら先頭をHP1にする
                                            by = 0;
                                            // Counts the remaining members whose value at 394/1115
                                            // is 0 or less. When that count equals the number of
                                            // members, the first slot's value is set to 1.
                                            for (bh = 0; bh < 6; bh++)
                                            {
                                                if (app.scr_hensu[269 + bh] < 0)
                                                {
                                                    break;
                                                }
                                                if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[269 + bh], 1115 + app.scr_hensu[269 + bh]) <= 0)
                                                {
                                                    by++;
                                                }
                                            }
                                            if (bh == by)
                                            {
                                                sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269], 1115 + app.scr_hensu[269], 1);
                                            }

                                            // If btl_narabi_idx_get2 finds an index for
                                            // scr_hensu[1058], 1058 is reset to the first party
                                            // slot.
                                            if (btl_narabi_idx_get2(app, app.scr_hensu[1058]) != -1)
                                            {
                                                app.scr_hensu[1058] = app.scr_hensu[269];
                                            }
                                        }
                                        else if (app.msg_num[0] >= 6)
                                        {
                                            // Characters 6 and above are not held in the six party
                                            // slots. Only their formation entry is cleared, then
                                            // tairetu_tandoku_chk, hen_player_reset and
                                            // tag_energy_reset run.
                                            if (tairetu_idx_get(app, app.msg_num[0]) != -1)
                                            {
                                                app.scr_hensu[1050 + (tairetu_idx_get(app, app.msg_num[0]))] = -1;
                                            }
                                            tairetu_tandoku_chk(app);

                                            hen_player_reset(app);
                                            tag_energy_reset(app); // タッグアタック
                                        }
                                    }
                                    else if (app.msg_cmd_str == "CON")
                                    { // 仲間にする
                                        // Party join. The scan stops at the first empty slot, and
                                        // finding the character already present forces bh to 6,
                                        // which skips the add.
                                        for (bh = 0; bh < 6; bh++)
                                        {
                                            if (app.scr_hensu[269 + bh] == app.msg_num[0])
                                            {
                                                bh = 6;
                                                break;
                                            }

                                            if (app.scr_hensu[269 + bh] < 0)
                                            {
                                                break;
                                            }
                                        }
                                        // Characters below 6 go into the free slot. For the first
                                        // four tables in for_i_form, a stored item id that is held
                                        // more than 99 times gets item_chk mode 0.
                                        if ((bh < 6) && (app.msg_num[0] < 6))
                                        {
                                            int[] for_i_form = { 514, 522, 530, 466, 594 };
                                            app.scr_hensu[269 + bh] = (short)app.msg_num[0];
                                            for (a = 0; a < 4; a++)
                                            {
                                                if (app.scr_hensu[for_i_form[a] + app.msg_num[0]] >= 0)
                                                {
                                                    if (get_have_item_num(app, app.scr_hensu[for_i_form[a] + app.msg_num[0]]
                                                        , 0) > 99)
                                                    {
                                                        item_chk(app, app.scr_hensu[for_i_form[a] + app.msg_num[0]], 0);
                                                    }
                                                }
                                            }

                                            // The character also takes the first free formation
                                            // entry among 1050-1055.
                                            for (j = 0; j < 6; j++)
                                            {
                                                if (app.scr_hensu[1050 + j] == -1)
                                                {
                                                    app.scr_hensu[1050 + j] = (short)app.msg_num[0];
                                                    break;
                                                }
                                            }
                                        }
                                        else if ((app.msg_num[0] >= 6)
                                            && (btl_tairetu_idx_get2(app, 6 + (app.msg_num[0] - 6)) == -1))
                                        {
                                            // Characters 6 and above that are not yet in the
                                            // battle formation take the first free entry among
                                            // 1053-1055. While scr_hensu[SYS_DATA_287] is below
                                            // 95, menu_mbup_img_set is also called for them.
                                            for (j = 3; j < 6; j++)
                                            {
                                                if (app.scr_hensu[SYS_DATA_287] >= 95)
                                                {
                                                    if (app.scr_hensu[1050 + j] == -1)
                                                    {
                                                        app.scr_hensu[1050 + j] = (short)app.msg_num[0];
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    if (app.scr_hensu[1050 + j] == -1)
                                                    {
                                                        menu_mbup_img_set(app, app.scr_hensu[248 + (app.msg_num[0] - 6)]
                                                            , app.msg_num[0] - 6);
                                                        app.scr_hensu[1050 + j] = (short)app.msg_num[0];
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // These resets run after every CON, whether or not anyone
                                        // was added.
                                        hen_player_reset(app);
                                        tag_energy_reset(app); // タッグアタック

                                        otomon_hp_mp_reset(app, -1);
                                    }
                                    else if (app.msg_cmd_str == "JSET")
                                    { // 初期状況設定(初期化)
                                        // Initial setup. It unequips slots 0 and 1 for characters
                                        // 0-3, removes held weapons, clears flag 660 + 3 and
                                        // zeroes all eight 69-wide skill blocks. It then reloads
                                        // characters 0-3 from rows 8-11 of ini_ply_data and
                                        // ini_zoku_data, and sets index 308 to 300.
                                        int[] key_tbl = { 3 };
                                        for (a = 0; a < 4; a++)
                                        {
                                            item_soubi(app, 0, 9999, a, -1, 0);
                                            item_soubi(app, 1, 9999, a, -1, 0);
                                        }
                                        // Weapon entries from 1700 onward that are not -1 are
                                        // removed through del_have_wep_item_list, up to
                                        // get_now_wep_have_max.
                                        for (a = 0; a < get_now_wep_have_max(app); a++)
                                        {
                                            if (app.scr_hensu[1700 + a] != -1)
                                            {
                                                del_have_wep_item_list(app, a, 0);
                                            }
                                        }

                                        n = key_tbl.Length;
                                        for (a = 0; a < n; a++)
                                        {
                                            app.scr_flg[660 + key_tbl[a]] = 0;
                                        }
                                        for (a = 0; a < 8; a++)
                                        {
                                            for (j = 0; j < 69; j++)
                                            {
                                                app.scr_hensu[602 + (a * 69) + j] = 0;
                                            }
                                        }
                                        for (a = 0; a < 4; a++)
                                        {
                                            app.scr_hensu[738 + a] = ini_ply_data[8 + a][0];
                                            app.scr_hensu[864 + (a * 4)] = ini_ply_data[8 + a][1];
                                            app.scr_hensu[865 + (a * 4)] = ini_ply_data[8 + a][2];
                                            app.scr_hensu[866 + (a * 4)] = ini_ply_data[8 + a][3];
                                            lvup_dat_set(app, (byte)a, (byte)2);

                                            // Columns 8 to SKL_HAS_BIT of each data row list skill
                                            // numbers. Each non-negative entry sets bit entry + 1
                                            // in that character's block.
                                            for (j = 8; j <= (SKL_HAS_BIT); j++)
                                            {
                                                if (ini_ply_data[8 + a][j] >= 0)
                                                {
                                                    sint_bit_set(app, app.scr_hensu, 602 + (a * 69), 69
                                                        , ini_ply_data[8 + a][j] + 1, 1);
                                                }
                                            }
                                            // The value at 394/1115 is restored from chr_para_get
                                            // and 410 + a is recomputed, as YAD does.
                                            sint_set2(app, app.scr_hensu, 394 + a, 1115 + a, chr_para_get(app, a, 8));
                                            app.scr_hensu[410 + a] = (short)(app.scr_hensu[418 + a] + app.scr_hensu[554 + a] + app.scr_hensu[730 + a]);
                                            for (j = 0; j < 3; j++)
                                            {
                                                // For each of the three entries, zoku_lv_idx[j] + a
                                                // gets its starting value and 426 + a + 8j is
                                                // zeroed.
                                                app.scr_hensu[zoku_lv_idx[j] + a] = ini_zoku_data[8 + a][j];
                                                app.scr_hensu[426 + a + (j * 8)] = 0;
                                            }
                                        }

                                        sint_set(app, app.scr_hensu, 308, 300);
                                    }
                                    else if (app.msg_cmd_str == "S_SOUBI")
                                    { // 専用装備セット
                                        // Equips columns 4 and 5 of each of the first four data
                                        // rows into slots 0 and 1 when they are non-negative.
                                        for (a = 0; a < 4; a++)
                                        {
                                            if (ini_ply_data[8 + a][4] >= 0)
                                            {
                                                item_soubi(app, 0, -1, a, ini_ply_data[8 + a][4], 0);
                                            }
                                            if (ini_ply_data[8 + a][5] >= 0)
                                            {
                                                item_soubi(app, 1, -1, a, ini_ply_data[8 + a][5], 0);
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PSAV")
                                    { // パーティセーブ/パーティロード
                                        // Party save (0) copies the leader index 1058 to 1059 and
                                        // the party and formation slots into flags 347-358. It
                                        // also stores a per-member value from 538 + id into
                                        // 459-464, indexes 544 and 545 into flags 11 and 20, and
                                        // 1000 into 1072. Party load (1) copies them back and
                                        // resets tag energy.
                                        if (app.msg_num[0] == 0)
                                        {
                                            app.scr_hensu[1059] = app.scr_hensu[1058];
                                            for (a = 0; a < 6; a++)
                                            {
                                                // Flags are sbyte, so only values from -128 to 127
                                                // survive the round trip.
                                                app.scr_flg[347 + a] = (sbyte)app.scr_hensu[269 + a];
                                                app.scr_flg[353 + a] = (sbyte)app.scr_hensu[1050 + a];
                                                if (app.scr_hensu[269 + a] >= 0)
                                                {
                                                    app.scr_flg[459 + a] = (sbyte)app.scr_hensu[538 + app.scr_hensu[269 + a]];
                                                }
                                            }
                                            app.scr_flg[11] = (sbyte)app.scr_hensu[544];
                                            app.scr_flg[20] = (sbyte)app.scr_hensu[545];
                                            app.scr_hensu[1072] = app.scr_hensu[1000]; // 隊列
                                        }
                                        else if (app.msg_num[0] == 1)
                                        {
                                            app.scr_hensu[1058] = app.scr_hensu[1059];
                                            for (a = 0; a < 6; a++)
                                            {
                                                app.scr_hensu[269 + a] = app.scr_flg[347 + a];
                                                app.scr_hensu[1050 + a] = app.scr_flg[353 + a];
                                                if (app.scr_hensu[269 + a] >= 0)
                                                {
                                                    app.scr_hensu[538 + app.scr_hensu[269 + a]] = app.scr_flg[459 + a];
                                                }
                                            }
                                            app.scr_hensu[544] = app.scr_flg[11];
                                            app.scr_hensu[545] = app.scr_flg[20];
                                            app.scr_hensu[1000] = app.scr_hensu[1072]; // 隊列

                                            tag_energy_reset(app);      // タッグアタック変数クリア
                                        }
                                    }
                                    else if (app.msg_cmd_str == "CSET")
                                    { // キャラ画像を指定キャラにする
                                        // image_ptn[1] takes the pattern of character msg_num[0]
                                        // when it is below 8, otherwise the pattern of the
                                        // character at scr_hensu[1058].
                                        if (app.msg_num[0] < 8)
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
                                        }
                                        else
                                        {
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1058]);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "VLOCK")
                                    { // スクロールフラグ制御
                                        // scr_flg[10] changes only when it differs from the
                                        // request, and any nonzero request stores 1. Turning it on
                                        // also sets view_x, view_object_x, view_y and
                                        // view_object_y from scr_x and scr_y.
                                        if (app.scr_flg[10] != (sbyte)app.msg_num[0])
                                        {
                                            if (app.scr_flg[10] == 0)
                                            {
                                                app.scr_flg[10] = 1;
                                                app.view_x = app.view_object_x = app.scr_x;
                                                app.view_y = app.view_object_y = app.scr_y;
                                            }
                                            else
                                            {
                                                app.scr_flg[10] = 0;
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "VCHAR")
                                    {
                                        // Follows character msg_num[0] in view wId, given by the
                                        // second number and defaulting to 0. Nothing happens if
                                        // scr_hensu[291 + wId] already holds that character.
                                        // Otherwise the scroll base is computed from its position
                                        // and copied into that view's v2 arrays.
                                        int wId = 0;
                                        if (app.msg_num_cnt >= 2)
                                        {
                                            wId = app.msg_num[1];
                                        }
                                        if (app.scr_hensu[291 + wId] != (short)app.msg_num[0])
                                        {
                                            l = app.msg_num[0];
                                            scroll_base_pos_get(app, app.gchr_x[l], app.gchr_y[l]);
                                            app.v2_scr_x[wId] = app.scr_x;
                                            app.v2_scr_y[wId] = app.scr_y;
                                            app.v2_mini_scr_x[wId] = app.mini_scr_x;
                                            app.v2_mini_scr_y[wId] = app.mini_scr_y;
                                            app.scr_hensu[291 + wId] = (short)l;
                                            v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "LSET")
                                    {
                                        // Level set for character msg_num[0] below 8, with mode
                                        // msg_num[1] and value msg_num[2]. A computed a of -1
                                        // means no change, and no mode ever lowers a level.
                                        if (app.msg_num[0] < 8)
                                        {
                                            a = app.msg_num[2];
                                            if (app.msg_num[1] == 0)
                                            {
                                                // Mode 0 raises the character relative to the
                                                // highest level in the party, capped at 998. With
                                                // own level 10 and highest 15, value 2 gives 17.
                                                // Value -6 gives 9, which is not above 10, so
                                                // nothing changes; nothing changes either if nobody
                                                // is higher.
                                                bh = app.scr_hensu[738 + app.msg_num[0]];
                                                for (bw = 0; bw < 6; bw++)
                                                {
                                                    if ((app.scr_hensu[269 + bw] >= 0) && (bh < app.scr_hensu[738
                                                        + app.scr_hensu[269 + bw]]))
                                                    {
                                                        bh = app.scr_hensu[738 + app.scr_hensu[269 + bw]];
                                                    }
                                                }
                                                if (bh > app.scr_hensu[738 + app.msg_num[0]])
                                                {
                                                    bh += a;
                                                    if (bh <= app.scr_hensu[738 + app.msg_num[0]])
                                                    {
                                                        bh = -1;
                                                    }
                                                    else if (bh >= 998)
                                                    {
                                                        bh = 998;
                                                    }
                                                    a = bh;
                                                }
                                                else
                                                {
                                                    a = -1;
                                                }
                                            }
                                            else if (app.msg_num[1] == 1)
                                            { // 指定キャラと同じレベルに
                                                // Mode 1 copies the level of character msg_num[2]
                                                // when it is not lower than the current one.
                                                a = app.scr_hensu[738 + a];
                                                {
                                                    if (a < app.scr_hensu[738 + app.msg_num[0]])
                                                    {
                                                        a = -1;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Other modes take msg_num[2] - 1 as the level, so
                                                // 21 gives 20, applied only when not lower.
                                                a--;
                                                if (a < app.scr_hensu[738 + app.msg_num[0]])
                                                {
                                                    a = -1;
                                                }
                                            }
                                            // The new level is stored, then
                                            // lvup_dat_set(character, 2) runs.
                                            if (a >= 0)
                                            {
                                                app.scr_hensu[738 + app.msg_num[0]] = (short)a;
                                                lvup_dat_set(app, (byte)app.msg_num[0], (byte)2);
                                                for (a = 0; a < 6; a++)
                                                {
                                                    if (app.scr_hensu[269 + a] == app.msg_num[0])
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "YDPLT")
                                    {
                                        // yad_plate_flg takes the number cast to sbyte.
                                        app.yad_plate_flg = (sbyte)app.msg_num[0];
                                    }
                                    else if (app.msg_cmd_str == "MWIN")
                                    { // message窓の表示切り替え
                                        // scr_msg_disp_up_flg is the value that the %C, %Y and %G
                                        // centering code tests for button layout.
                                        if (app.scr_msg_disp_up_flg != app.msg_num[0])
                                        {
                                            app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MBIT")
                                    {
                                        // MBIT sets bit msg_num[0] through sint_bit_set at index
                                        // 312 with width 3; MBITCLR clears it the same way.
                                        sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
                                    }
                                    else if (app.msg_cmd_str == "CLRSAV")
                                    { // 強制データ保存(クリア後)
                                        // One-time snapshot of the first 2000 flags and 6000
                                        // variables into mem_flg and mem_hensu, guarded by
                                        // mes_clear_save_flg, which TKSAV shares. Per-character
                                        // values are then rebuilt in the copy and several fixed
                                        // values are written; the scr arrays themselves are not
                                        // changed.
                                        if (app.mes_clear_save_flg == 0)
                                        {
                                            for (a = 0; a < 2000; a++)
                                            {
                                                app.mem_flg[a] = app.scr_flg[a];
                                            }

                                            for (a = 0; a < 6000; a++)
                                            {
                                                app.mem_hensu[a] = app.scr_hensu[a];
                                            }

                                            // For each of eight characters, the 394/1115 pair
                                            // becomes the sum of the 402/1123, 546/1131 and
                                            // 722/1139 pairs. 410 is recomputed, 800 is set to 100
                                            // and bit 0x4000 of 1040 is cleared.
                                            for (a = 0; a < 8; a++)
                                            {
                                                sint_set2(app, app.mem_hensu, 394 + a, 1115 + a
                                                    , sint_get2(app, app.mem_hensu, 402 + a, 1123 + a)
                                                    + sint_get2(app, app.mem_hensu, 546 + a, 1131 + a)
                                                    + sint_get2(app, app.mem_hensu, 722 + a, 1139 + a));
                                                app.mem_hensu[410 + a] = (short)(app.mem_hensu[418 + a] + app.mem_hensu[554 + a] + app.mem_hensu[730 + a]);
                                                app.mem_hensu[800 + a] = 100;
                                                app.mem_hensu[1040 + a] &= (short)~0x4000;
                                            }
                                            app.mem_hensu[3] = 0;
                                            app.mem_hensu[0] = 0;
                                            app.mem_hensu[2] = 0;
                                            app.mem_flg[SYS_SCR_22] = 0;
                                            app.mem_hensu[10] = 200;
                                            app.mem_hensu[11] = 200;
                                            app.mem_hensu[7] = 1;
                                            app.mem_hensu[294] = 780;
                                            app.mem_hensu[295] = 4920;
                                            app.mem_hensu[1110] = 1;
                                            app.mem_hensu[99] = 1;
                                            app.mem_hensu[105] = 1;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "TKSAV")
                                    { // 強制データ保存(体験版終了後)
                                        // The same snapshot as CLRSAV, without the per-character
                                        // rebuild and with different fixed values.
                                        if (app.mes_clear_save_flg == 0)
                                        {
                                            for (a = 0; a < 2000; a++)
                                            {
                                                app.mem_flg[a] = app.scr_flg[a];
                                            }

                                            for (a = 0; a < 6000; a++)
                                            {
                                                app.mem_hensu[a] = app.scr_hensu[a];
                                            }
                                            app.mem_hensu[3] = 0;
                                            app.mem_hensu[0] = 0;
                                            app.mem_hensu[2] = 0;
                                            app.mem_flg[SYS_SCR_22] = 0;
                                            app.mem_hensu[10] = 200;
                                            app.mem_hensu[11] = 200;
                                            app.mem_hensu[7] = 1;
                                            app.mem_hensu[294] = 1620;
                                            app.mem_hensu[295] = 1380;
                                            app.mem_hensu[1110] = 0;
                                            app.mes_clear_save_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "SKLSET")
                                    { // スキル設定
                                        // Sets bit msg_num[1] + 1 in block msg_num[0] when it is
                                        // clear. For 101-112, the first setting also adds 1 to
                                        // counter 767, so repeating SKLSET does not count twice.
                                        if (sint_bit_get(app, app.scr_hensu, 602 + (app.msg_num[0] * 69), 69
                                            , app.msg_num[1] + 1) == 0)
                                        {
                                            sint_bit_set(app, app.scr_hensu, 602 + (app.msg_num[0] * 69), 69
                                                , app.msg_num[1] + 1, 1);
                                            if ((app.msg_num[1] >= 101) && (app.msg_num[1] < 113))
                                            {
                                                Update_Counter(app, 767, 1);
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "EQU_SET")
                                    { // 装備強制設定
                                        // Forces equipment for character msg_num[0] below 8. Kind
                                        // msg_num[1] maps to an item_soubi slot: 1 to 0, 2 to 1, 3
                                        // to 2, 8 to 3 and 9 to 4. Kinds 8 and 9 take items from
                                        // category 3, and any other kind does nothing.
                                        bw = app.msg_num[0];
                                        if (bw < 8)
                                        {
                                            int[] tp_tbl = { 0, 100, 180, 230 };
                                            int sl, ii, work;
                                            sl = app.msg_num[2];
                                            ii = app.msg_num[1];
                                            work = -1;

                                            if (ii == 1)
                                            {
                                                work = 0;
                                            }
                                            else if (ii == 2)
                                            {
                                                work = 1;
                                            }
                                            else if (ii == 3)
                                            {
                                                work = 2;
                                            }
                                            else if (ii == 8)
                                            {
                                                work = 3;
                                                ii = 3;
                                            }
                                            else if (ii == 9)
                                            {
                                                work = 4;
                                                ii = 3;
                                            }
                                            if (work != -1)
                                            {
                                                // Item number 9999 unequips the slot; otherwise the
                                                // id is item_base_tbl[category] + msg_num[2]. For
                                                // kind 8 and number 4, the id is item_base_tbl[3] +
                                                // 4 in slot 3.
                                                if (sl != 9999)
                                                {
                                                    sl = item_base_tbl[ii] + app.msg_num[2];
                                                    item_soubi(app, work, -1, bw, sl, 0);
                                                }
                                                else
                                                { //9999で強制解除
                                                    item_soubi(app, work, sl, bw, -1, 0);
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MSG_UP")
                                    {
                                        app.scr_msg_up_flg = 1;
                                    }
                                    else if (app.msg_cmd_str == "MON_SET")
                                    { // モンスター図鑑登録
                                        // Marks entry 3591 + msg_num[0] once, adding 1 to counter
                                        // 1039 only the first time.
                                        if (app.scr_hensu[3591 + app.msg_num[0]] == 0)
                                        {
                                            app.scr_hensu[3591 + app.msg_num[0]] = 1;
                                            Update_Counter(app, 1039, 1);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "JIN_SET")
                                    { // 陣形登録
                                        jinkei_set(app, app.msg_num[0]);
                                    }
                                    else if (app.msg_cmd_str == "HALF")
                                    { // ハーフ画像設定
                                        // HALF runs when the requested mode differs from
                                        // scr_flg[19]. It also runs when a nonzero mode asks for a
                                        // different image number at 262, or, with at least two
                                        // numbers, a different alpha in
                                        // scr_flg[USER_KEY_BUTTON_MAX].
                                        if ((app.scr_flg[19] != app.msg_num[0]) || ((app.msg_num_cnt >= 2) && (app.msg_num[0] >= 1)
                                                && ((sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0)
                                                || (app.scr_flg[USER_KEY_BUTTON_MAX] != app.msg_num[2])))
                                            || ((app.msg_num[0] >= 1) && (sint_cmp(app, app.scr_hensu, 262
                                            , app.msg_num[1]) != 0)))
                                        {
                                            // Any fade in progress is stopped first by zeroing
                                            // data_FlgHalfDrawAlphaWait.
                                            app.data_FlgHalfDrawAlphaWait = 0;
                                            app.scr_flg[19] = (sbyte)app.msg_num[0];
                                            if (app.scr_flg[19] != 0)
                                            {
                                                // A nonzero mode stores the image number. A third
                                                // number sets the alpha, clamped to 0..100; without
                                                // it, mode 1 uses 70 and other modes use 100.
                                                sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                                                if (app.msg_num_cnt > 2)
                                                {
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = (sbyte)app.msg_num[2];
                                                    if (app.scr_flg[USER_KEY_BUTTON_MAX] < 0)
                                                    {
                                                        app.scr_flg[USER_KEY_BUTTON_MAX] = 0;
                                                    }
                                                    else if (app.scr_flg[USER_KEY_BUTTON_MAX] > 100)
                                                    {
                                                        app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                                    }
                                                    app.data_FlgHalfDrawAlphaObj = app.scr_flg[USER_KEY_BUTTON_MAX];
                                                    if (app.msg_num_cnt > 4)
                                                    {
                                                        // With five numbers, the alpha fades from the third
                                                        // number to the fourth over msg_num[4] steps, scaled
                                                        // by 256. Going from 20 to 80 over 30 gives a start
                                                        // of 5120 and a step of (20480 - 5120) / 30 = 512. A
                                                        // wait of 0 or less means no fade.
                                                        app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << 8;
                                                        app.data_FlgHalfDrawAlphaObj = app.msg_num[3];
                                                        if (app.data_FlgHalfDrawAlphaObj < 0)
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 0;
                                                        }
                                                        else if (app.data_FlgHalfDrawAlphaObj > 100)
                                                        {
                                                            app.data_FlgHalfDrawAlphaObj = 100;
                                                        }
                                                        app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << 8) - app.data_FlgHalfDrawAlphaWork;
                                                        app.data_FlgHalfDrawAlphaWait = app.msg_num[4];
                                                        if (app.data_FlgHalfDrawAlphaWait > 0)
                                                        {
                                                            app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
                                                        }
                                                        else
                                                        {
                                                            app.data_FlgHalfDrawAlphaWait = 0;
                                                        }
                                                    }
                                                }
                                                else if (app.scr_flg[19] == 1)
                                                {
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = 70;
                                                }
                                                else
                                                {
                                                    app.scr_flg[USER_KEY_BUTTON_MAX] = 100;
                                                }
                                            }
                                            else
                                            {
                                                // Mode 0 with a wait fades from the current alpha to
                                                // 0: 70 over 35 gives a start of 17920 and a step of
                                                // -512. scr_flg[19] is set back to 1 so the image
                                                // stays during the fade. Without a wait, mode 0
                                                // leaves the flag at 0.
                                                if (app.msg_num_cnt > 1)
                                                {
                                                    app.data_FlgHalfDrawAlphaWait = app.msg_num[1];
                                                    if (app.data_FlgHalfDrawAlphaWait > 0)
                                                    {
                                                        app.data_FlgHalfDrawAlphaWork = ((int)app.scr_flg[USER_KEY_BUTTON_MAX] & 255) << 8;
                                                        app.data_FlgHalfDrawAlphaObj = 0;
                                                        app.data_FlgHalfDrawAlphaAdd = -app.data_FlgHalfDrawAlphaWork / app.data_FlgHalfDrawAlphaWait;
                                                        app.scr_flg[19] = 1;
                                                    }
                                                    else
                                                    {
                                                        app.data_FlgHalfDrawAlphaWait = 0;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "WIN_PUT")
                                    { // ウィンドウ表示・非表示処理
                                        // The window state is stored as sbyte, and only when it
                                        // differs.
                                        if (app.scr_msg_win_put_flg != app.msg_num[0])
                                        {
                                            app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "SH_MSG")
                                    { // ショップメッセージ状態制御
                                        // Turning the shop message state on sets not_flip_cnt to
                                        // 2. While it is on, every SH_MSG also sets the message
                                        // count to scr_msg_cnt_max.
                                        if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
                                        {
                                            app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                            if (app.scr_msg_shop_msg_flg != 0)
                                            {
                                                app.not_flip_cnt = 2;
                                            }
                                        }
                                        if (app.scr_msg_shop_msg_flg != 0)
                                        {
                                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "ENC_LOK")
                                    { // エンカウント停止設定
                                        // ENC_LOK, TRE_LOK and ESCNUM each store their number in
                                        // one variable (1088, 1089 and 268). ESCNUM's 268 is the
                                        // value %t matches against the escape tables.
                                        if (app.scr_hensu[1088] != app.msg_num[0])
                                        {
                                            app.scr_hensu[1088] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "TRE_LOK")
                                    { // 宝箱停止設定
                                        if (app.scr_hensu[1089] != app.msg_num[0])
                                        {
                                            app.scr_hensu[1089] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "ESCNUM")
                                    { // 脱出先の制御
                                        if (app.scr_hensu[268] != app.msg_num[0])
                                        {
                                            app.scr_hensu[268] = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "B_OFF")
                                    { // 乗り物から降りる
                                        // Leaving a vehicle, when scr_flg[23] is nonzero. Kinds 1
                                        // and 2 copy the player's position and facing into their
                                        // own character slot and saved coordinates; any other kind
                                        // writes 245/246 with facing 2. All of them record the
                                        // spot through world_ride_pos_set, then the flag is
                                        // cleared and the player image reloaded.
                                        if (app.scr_flg[23] != 0)
                                        {
                                            switch (app.scr_flg[23])
                                            {
                                                case 1:
                                                    app.scr_flg[58] = 1;
                                                    app.scr_flg[61] = app.gchr_muki[app.plyIdx];
                                                    app.gchr_x[1] = app.scr_hensu[253] = app.gchr_x[app.plyIdx];
                                                    app.gchr_y[1] = app.scr_hensu[254] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 1, 1);
                                                    world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                                                    world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                                                    world_ride_pos_set(app, 0, 2, app.scr_flg[61]);
                                                    break;

                                                case 2:
                                                    // Kind 2 also resets air_ship_ofy to 0.
                                                    app.air_ship_ofy = 0;
                                                    app.scr_flg[58] = 1;
                                                    app.scr_flg[62] = app.gchr_muki[app.plyIdx];
                                                    app.gchr_x[2] = app.scr_hensu[243] = app.gchr_x[app.plyIdx];
                                                    app.gchr_y[2] = app.scr_hensu[244] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 2, 1);
                                                    world_ride_pos_set(app, 1, 0, app.scr_hensu[243]);
                                                    world_ride_pos_set(app, 1, 1, app.scr_hensu[244]);
                                                    world_ride_pos_set(app, 1, 2, app.scr_flg[62]);
                                                    break;

                                                default:
                                                    app.scr_flg[65] = 1;
                                                    app.scr_flg[17] = 2;
                                                    app.scr_hensu[245] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[246] = app.gchr_y[app.plyIdx];
                                                    world_flg_ride_map_set(app, 3, 1);
                                                    world_ride_pos_set(app, 2, 0, app.scr_hensu[245]);
                                                    world_ride_pos_set(app, 2, 1, app.scr_hensu[246]);
                                                    world_ride_pos_set(app, 2, 2, app.scr_flg[17]);
                                                    break;
                                            }
                                            app.scr_flg[23] = 0;
                                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1058]);
                                            app.chrMakChk = true;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "FUKI")
                                    {
                                        // Sets a speech balloon for character msg_num[0] when it
                                        // is below 190, once per code through mes_fuki_bit and
                                        // mes_fuki_cnt; gchr_fuk_move_cnt starts at 128.
                                        if ((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0)
                                        {
                                            l = app.msg_num[0];
                                            if (l < 190)
                                            {
                                                app.gchr_fuk[l] = (sbyte)app.msg_num[1];
                                                app.gchr_fuk_mode[l] = (sbyte)app.msg_num[2];
                                                app.gchr_fuk_move_cnt[l] = 128;
                                            }
                                            app.mes_fuki_bit |= (1 << app.mes_fuki_cnt);
                                            app.mes_fuki_cnt++;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MCKL")
                                    {
                                        // Stops a running move of character msg_num[0]. It clears
                                        // move_aft_eve if that pointed at the character, kills the
                                        // move and snaps the target position to the current one. z
                                        // is reset when gchr_old_z was nonzero.
                                        if (app.move_chr_cnt > 0)
                                        {
                                            if (move_chr_chk(app, app.msg_num[0]) != -1)
                                            {
                                                if (app.move_aft_eve == app.msg_num[0])
                                                {
                                                    app.move_aft_eve = -1;
                                                }
                                                move_chr_kill(app, app.msg_num[0]);
                                                if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
                                                {
                                                    app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                                                }
                                                if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
                                                {
                                                    app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                                                }
                                                if (app.gchr_old_z[app.msg_num[0]] != 0)
                                                {
                                                    app.gchr_old_z[app.msg_num[0]] = 0;
                                                    app.gchr_z[app.msg_num[0]] = 0;
                                                    app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                                                }
                                            }
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MYCS")
                                    {
                                        // MYCS registers the character through
                                        // mov_yuka_ctrl_chr_set only when mov_yuka_ctrl_idx_get
                                        // returns -1; MYCC clears it only when the index is not
                                        // -1.
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
                                        {
                                            mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MYCC")
                                    {
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
                                        {
                                            mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MSG_F_POS")
                                    {
                                        // Values above 240 set scr_msg_fuki_cancel_flg. Values of
                                        // 240 and below clear that flag and become
                                        // scr_msg_fuki_pos_x.
                                        if (app.msg_num[0] > 240)
                                        {
                                            app.scr_msg_fuki_cancel_flg = 1;
                                        }
                                        else
                                        {
                                            app.scr_msg_fuki_cancel_flg = 0;
                                            app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
                                        }
                                    }
                                    else if (app.msg_cmd_str == "PTRST")
                                    { // パターンカウンタの同期
                                        // Copies the pattern counter of character msg_num[1] into
                                        // that of character msg_num[0].
                                        app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
                                    }
                                    else if (app.msg_cmd_str == "ICH")
                                    {
                                        int chNo = app.msg_num[0];
                                        int icNo = app.msg_num[1];
                                        if (app.gchr_image_num[chNo] != icNo)
                                        {
                                            app.gchr_image_num[chNo] = (sbyte)icNo;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "KP_ADD")
                                    {
                                        // kakin_dat_add(msg_num[0], 1) runs once while
                                        // mes_kakin_point_flg is 0.
                                        if (app.mes_kakin_point_flg == 0)
                                        {
                                            kakin_dat_add(app, app.msg_num[0], 1);
                                            app.mes_kakin_point_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND")
                                    { // フラグランダム代入・変数ランダム代入
                                        // FRND passes 0 and HRND passes -1 as the first argument
                                        // of flg_hen_rnd_set, and a nonzero fourth number raises
                                        // chrMakChk. Each code is guarded by mes_flg_hen_rnd_bit.
                                        if ((app.mes_flg_hen_rnd_bit & (1 << app.mes_flg_hen_rnd_cnt)) == 0)
                                        {
                                            flg_hen_rnd_set(app, app.msg_cmd_str == "FRND" ? 0 : -1, app.msg_num[0]
                                                , app.msg_num[1], app.msg_num[2]);
                                            if (app.msg_num[3] != 0)
                                            {
                                                app.chrMakChk = true;
                                            }
                                            app.mes_flg_hen_rnd_bit |= (1 << app.mes_flg_hen_rnd_cnt);
                                            app.mes_flg_hen_rnd_cnt++;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "ENC_RESET")
                                    {
                                        // Sets encounter_init_flg to 1 when it is 0.
                                        if (app.encounter_init_flg == 0)
                                        {
                                            app.encounter_init_flg = 1;
                                        }
                                    }
                                    else if (app.msg_cmd_str == "MBITCLR")
                                    {
                                        sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 0);
                                    }
                                    else if (app.msg_cmd_str == "SAVPOS")
                                    {
                                        // Saves the player's x, y and facing into 265-267. %e uses
                                        // these for coordinates given as -1, and %t reads them
                                        // back in two of its branches.
                                        app.scr_hensu[265] = app.gchr_x[app.plyIdx];
                                        app.scr_hensu[266] = app.gchr_y[app.plyIdx];
                                        app.scr_hensu[267] = app.gchr_muki[app.plyIdx];
                                    }
                                    else if (app.msg_cmd_str == "MAPOBJCLR")
                                    {
                                        map_top_obj_init(app);
                                    }
                                    // ace_soubi_hensu_chk runs after every command that was
                                    // executed, whatever its name.
                                    ace_soubi_hensu_chk(app);
                                }
                            }
                            // Resynchronizes a after the list, since several commands above used a
                            // as a loop index.
                            a = app.str_num_idx - 1;
                            break;
                        // Vibration: vib_time_set runs once while mes_vib_flg is 0. In every mode,
                        // a++ plus the loop's step skip both digits.
                        case 'V': //	%V<nn>	= バイブレーション
                            if (put_cnt >= 65534)
                            {
                                j = int.Parse(menustr.Substring(a, 2));
                                if (app.mes_vib_flg == 0)
                                {
                                    vib_time_set(app, j);
                                    app.mes_vib_flg = 1;
                                }
                            }
                            a++;
                            break;
                        // View layout. Digit 0 sets up two views with maps from the optional list,
                        // defaulting to 0 and 1. Any other digit sets up one view, defaulting to
                        // map 0. This runs in every put_cnt mode.
                        case 'X': //	%X<n>(<マップ番号>[,<マップ番号>])	= 表示マップ指定(0:２画面)
                            j = int.Parse(menustr.Substring(a, 1));
                            cc = switch_data[a + 1];
                            // The layout is rebuilt only when scr_hensu[290] and the stored maps
                            // at 291/292 differ from the request.
                            if (j == 0)
                            {
                                sz = new int[2];
                                sz[0] = 0;
                                sz[1] = 1;
                                if (cc == '(')
                                {
                                    app.str_num_idx = a + 2;
                                    sz[0] = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    sz[1] = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    a = app.str_num_idx - 1;
                                }
                                if ((app.scr_hensu[290] == 0)
                                    || (app.scr_hensu[291] != sz[0])
                                    || (app.scr_hensu[292] != sz[1]))
                                {
                                    v2_scr_cnt_set(app, 1);
                                    {
                                        // Each half is ((screen_width + 59) / 60 + 1) / 2 cells
                                        // wide and (screen_height + 59) / 60 cells high, so
                                        // 960x540 gives 8 by 9. The second view is placed at 140.
                                        v2_scr_data_set(app, 0, sz[0], 0, 0, (short)((screen_width + 59) / 60 + 1) / 2, (short)((screen_height + 59)) / 60);
                                        v2_scr_data_set(app, 1, sz[1], 140, 0, (short)((screen_width + 59) / 60 + 1) / 2, (short)((screen_height + 59)) / 60);
                                    }
                                    char_view_change(app, sz[0]);
                                    char_view_change(app, sz[1]);
                                    // After a rebuild, scr_flg[10] is cleared and map_rewrite_flg
                                    // is raised.
                                    app.scr_flg[10] = 0;
                                    app.map_rewrite_flg = 1;
                                }
                            }
                            else
                            {
                                up = 0;
                                if (cc == '(')
                                {
                                    app.str_num_idx = a + 2;
                                    up = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                    a = app.str_num_idx - 1;
                                }
                                if ((app.scr_hensu[290] != 0)
                                    || (app.scr_hensu[291] != up))
                                {
                                    // A single view is (screen_width + 59) / 60 cells wide, which
                                    // is 16 for a width of 960.
                                    v2_scr_cnt_set(app, 0);
                                    {
                                        v2_scr_data_set(app, 0, up, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59)) / 60);
                                    }
                                    char_view_change(app, up);
                                    app.map_rewrite_flg = 1;
                                }
                            }
                            break;
                        // Fixed effect. It sets w like %E. An x or y of -1 takes the position
                        // saved by SAVPOS.
                        case 'e': //	%e(<番号>,<x>,<y>,<種類>,<ロック番号>)	= エフェクト固定
                            w = 1;
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                o = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                p = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                a = app.str_num_idx - 1;
                                if (j == -1)
                                {
                                    j = app.scr_hensu[265];
                                }
                                if (n == -1)
                                {
                                    n = app.scr_hensu[266];
                                }
                                if ((put_cnt >= 65534)
                                    && ((app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0))
                                {
                                    // Number 9999 releases lock slot p - 1: its effect is killed,
                                    // shared_data.back_shake is zeroed, the slot is set to -1 and
                                    // tefe_lock_cnt is decremented. Nothing happens when the slot
                                    // is already negative.
                                    if (l == 9999)
                                    {
                                        if (app.tefe_lock_tbl[p - 1] >= 0)
                                        {
                                            efe_kill(app.tefe_lock_tbl[p - 1]);
                                            shared_data.back_shake = 0;
                                            app.tefe_lock_tbl[p - 1] = -1;
                                            app.tefe_lock_cnt--;
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise, a positive lock number records
                                        // app.battle_efe_idx in slot p - 1 and counts it. This
                                        // case does not call efe_set.
                                        if (p > 0)
                                        {
                                            app.tefe_lock_tbl[p - 1] = app.battle_efe_idx;
                                            app.tefe_lock_cnt++;
                                        }
                                    }
                                    // Applied once per code through tefe_set_flg and tefe_set_cnt.
                                    app.tefe_set_flg |= (1 << app.tefe_set_cnt);
                                    app.tefe_set_cnt++;
                                }
                            }
                            break;
                        // Warp. Items are letters read one by one until ')': X and Y set a tile
                        // and offset, R, U, L and D set facing, and 0x sets the map. Without X or
                        // Y the player's current tile is kept, and without a map item the map is
                        // 207.
                        case 't': //	%t(0x<マップ番号>,X<x>,Y<y>,<向き>)	= ワープ
                            app.str_num_idx = a + 1;
                            int count = 207;
                            by = app.gchr_x[app.plyIdx] / 60;
                            ch = app.gchr_y[app.plyIdx] / 60;
                            ev = ex = 0;
                            cx = app.gchr_muki[app.plyIdx];
                            bh = 0;
                            dx = dy = -1;
                            cy = 3;
                            app.str_end_cod = '\0';
                            while (app.str_end_cod != ')')
                            {
                                app.str_end_cod = switch_data[app.str_num_idx];
                                app.str_num_idx++;
                                switch (app.str_end_cod)
                                {
                                    // The tile is the integer read, and the offset is str_num_dec
                                    // * 60 / str_num_car as left by that read.
                                    case 'X': //	x座標
                                        by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        ev = (app.str_num_dec * 60) / app.str_num_car;
                                        bh = 1;
                                        break;
                                    case 'Y': //	y座標
                                        ch = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                        ex = (app.str_num_dec * 60) / app.str_num_car;
                                        bh = 1;
                                        break;
                                    // A facing letter takes no number. The next character is read
                                    // as the terminator, so a ')' right after it ends the loop.
                                    case 'R': //	右向き
                                        cx = 0;
                                        app.str_end_cod = switch_data[app.str_num_idx];
                                        app.str_num_idx++;
                                        bh = 1;
                                        break;
                                    case 'U': //	上向き
                                        cx = 1;
                                        app.str_end_cod = switch_data[app.str_num_idx];
                                        app.str_num_idx++;
                                        bh = 1;
                                        break;
                                    case 'L': //	左向き
                                        cx = 2;
                                        app.str_end_cod = switch_data[app.str_num_idx];
                                        app.str_num_idx++;
                                        bh = 1;
                                        break;
                                    case 'D': //	下向き
                                        cx = 3;
                                        app.str_end_cod = switch_data[app.str_num_idx];
                                        app.str_num_idx++;
                                        bh = 1;
                                        break;
                                    // A '0' followed by 'x' reads the map number starting at the
                                    // '0'. A '0' followed by anything else is read and then
                                    // discarded.
                                    case '0': //	0x<マップ番号>
                                        cc = switch_data[app.str_num_idx];
                                        do_ = str_num_get(app, menustr, app.str_num_idx - 1, ",)", 0);
                                        if (cc == 'x')
                                        {
                                            count = do_;
                                        }
                                        break;
                                }
                            }
                            a = app.str_num_idx - 1;
                            if ((put_cnt >= 65534)
                                && (app.mes_worp_flg == 0))
                            {
                                // The target in pixels is tile * 60 + offset, so tile 3 with
                                // str_num_dec 1 and str_num_car 2 gives 180 + 30 = 210. worpFlg 2
                                // requests the warp, once while mes_worp_flg is 0.
                                app.worpPosX = by * 60 + ev;
                                app.worpPosY = ch * 60 + ex;
                                app.worpMuki = (sbyte)cx;
                                app.worpMap = count;
                                app.worpFlg = 2;
                                app.mes_worp_flg = 1;
                                // When scr_flg[SYS_SCR_ANA_ALL4] is 1, the target is replaced from
                                // row scr_hensu[260] of map_escape_tbl, and the flag becomes 2.
                                if (app.scr_flg[SYS_SCR_ANA_ALL4] == 1)
                                {
                                    // A first column of 9999 means the row lists alternatives:
                                    // column 1 is the start and column 2 the count in
                                    // map_escape_ex_tbl. The alternative whose
                                    // map_escape_ex_idx_tbl entry plus 1 equals scr_hensu[268] is
                                    // used.
                                    if (map_escape_tbl[app.scr_hensu[260]][0] == 9999)
                                    {
                                        bw = map_escape_tbl[app.scr_hensu[260]][1];
                                        bh = 0;
                                        for (; bh < map_escape_tbl[app.scr_hensu[260]][2]; bh++)
                                        {
                                            if (((int)map_escape_ex_idx_tbl[bw + bh] + 1) == app.scr_hensu[268])
                                            {
                                                break;
                                            }
                                        }

                                        if (bh < map_escape_tbl[app.scr_hensu[260]][2])
                                        {
                                            // Escape destinations store the map shifted left by 2
                                            // and the tile coordinates times 60. A non-negative
                                            // fourth column replaces scr_hensu[260], and values
                                            // 1-14 are also copied to 1114.
                                            app.worpMap = (int)map_escape_ex_tbl[bw + bh][0] << 2;
                                            app.worpPosX = (int)map_escape_ex_tbl[bw + bh][1] * 60;
                                            app.worpPosY = (int)map_escape_ex_tbl[bw + bh][2] * 60;
                                            if (map_escape_ex_tbl[bw + bh][3] >= 0)
                                            {
                                                app.scr_hensu[260] = map_escape_ex_tbl[bw + bh][3];
                                                if ((app.scr_hensu[260] <= 14) && (app.scr_hensu[260] > 0))
                                                {
                                                    app.scr_hensu[1114] = app.scr_hensu[260];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When no alternative matches, the warp keeps the
                                            // player's position and facing, on map scr_hensu[299]
                                            // << 2.
                                            app.worpPosX = app.gchr_x[app.plyIdx];
                                            app.worpPosY = app.gchr_y[app.plyIdx];
                                            app.worpMuki = app.gchr_muki[app.plyIdx];
                                            app.worpMap = app.scr_hensu[299] << 2;
                                        }
                                    }
                                    else
                                    {
                                        app.worpMap = (int)map_escape_tbl[app.scr_hensu[260]][0] << 2;
                                        app.worpPosX = (int)map_escape_tbl[app.scr_hensu[260]][1] * 60;
                                        app.worpPosY = (int)map_escape_tbl[app.scr_hensu[260]][2] * 60;
                                        if (map_escape_tbl[app.scr_hensu[260]][3] >= 0)
                                        {
                                            app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];
                                            if ((app.scr_hensu[260] <= 14) && (app.scr_hensu[260] > 0))
                                            {
                                                app.scr_hensu[1114] = app.scr_hensu[260];
                                            }
                                        }
                                    }
                                    app.scr_flg[SYS_SCR_ANA_ALL4] = 2;
                                }
                                else if (app.scr_flg[62] != 0)
                                {
                                    // Otherwise, if scr_flg[62] is nonzero, position and facing
                                    // come from 265-267 and SYS_SCR_ANA_ALL4 becomes 3. If
                                    // SYS_SCR_13 is set instead, the same saved position is used
                                    // and that flag is cleared. In both cases the map stays as
                                    // parsed.
                                    app.worpPosX = app.scr_hensu[265];
                                    app.worpPosY = app.scr_hensu[266];
                                    app.worpMuki = (sbyte)app.scr_hensu[267];
                                    app.scr_flg[SYS_SCR_ANA_ALL4] = 3;
                                }
                                else if (app.scr_flg[SYS_SCR_13] != 0)
                                {
                                    app.worpPosX = app.scr_hensu[265];
                                    app.worpPosY = app.scr_hensu[266];
                                    app.worpMuki = (sbyte)app.scr_hensu[267];
                                    app.scr_flg[SYS_SCR_13] = 0;
                                }
                                // Unless scr_hensu[275] is 9999, flg_eve_sys_set runs with it
                                // after any warp request.
                                if (app.scr_hensu[275] != 9999)
                                {
                                    flg_eve_sys_set(app, app.scr_hensu[275]);
                                }
                            }
                            break;
                        // Character move. Each parenthesized group builds one step in the wk_move
                        // arrays, starting from the previous step, and '+E', '+A' and '+L' between
                        // groups set options. In the command modes the steps are copied into a
                        // move slot for the character. Parsing, and the writes it makes to app,
                        // happen in every mode.
                        case 'm': //	%m<キャラ番号>(<移動指定>,...)[+(...)]	= キャラクター移動
                            gd = 0;
                            ww = new int[2];
                            wx = wy = xw = xx = 0;
                            app.str_num_idx = a;
                            cw = cx = cy = 0;
                            ed = 1;
                            // The character number is read up to '('; 255 means the value that %Z
                            // left in wk_scr_gosub_chr.
                            bw = str_num_get(app, menustr, app.str_num_idx, "(", 0);
                            if (bw == 255)
                            {
                                bw = app.wk_scr_gosub_chr;
                            }

                            ee = true;
                            // The outer loop makes one pass per step. ee ends it at the end of the
                            // string or when no '+' follows a group.
                            while (ee)
                            {
                                if (cw == 0)
                                {
                                    // For the first step, numbers 210-219 use the battle order
                                    // index from btl_narabi_idx_get(n - 210), and 220-223 use n -
                                    // 220 directly. Both start at that battle center with speed 8.
                                    if ((bw >= 210)
                                        && (bw <= 223))
                                    {
                                        if (bw < 220)
                                        {
                                            gd = btl_narabi_idx_get(app, bw - 210);
                                        }
                                        else
                                        {
                                            gd = bw - 220;
                                        }
                                        app.wk_move_pos_x[cw] = (short)app.btl_chr_cen_x[gd];
                                        app.wk_move_pos_y[cw] = (short)app.btl_chr_cen_y[gd];
                                        app.wk_move_spd[cw] = 8;
                                    }
                                    else if (bw == 200
                                        || bw == 201)
                                    { // カメラ
                                        // Numbers 200 and 201 are the camera. They start at view
                                        // 0's scroll position, which is also copied into view_x
                                        // and view_y, with speed 60 / cel_move_cnt.
                                        app.wk_move_pos_x[cw] = (short)app.v2_scr_x[0];
                                        app.view_x = app.view_object_x = app.wk_move_pos_x[cw];
                                        app.wk_move_pos_y[cw] = (short)app.v2_scr_y[0];
                                        app.view_y = app.view_object_y = app.wk_move_pos_y[cw];
                                        app.wk_move_spd[cw] = (short)(60 / cel_move_cnt);
                                    }
                                    else
                                    {
                                        // Any other number starts at that character's position and
                                        // base speed.
                                        app.wk_move_pos_x[cw] = app.gchr_x[bw];
                                        app.wk_move_pos_y[cw] = app.gchr_y[bw];
                                        app.wk_move_spd[cw] = app.gchr_bas_spd[bw];
                                    }
                                }
                                else
                                {
                                    // Later steps start where the previous step ended and keep its
                                    // speed.
                                    app.wk_move_pos_x[cw] = app.wk_move_pos_x[cw - 1];
                                    app.wk_move_pos_y[cw] = app.wk_move_pos_y[cw - 1];
                                    app.wk_move_spd[cw] = app.wk_move_spd[cw - 1];
                                }
                                // Per-step settings are reset to defaults: facing 127, no angle,
                                // wait, jump, flags, rotation or offsets, sound 99, alpha and
                                // additive blend -1, z 0 and z speed 1.
                                app.wk_move_muki[cw] = 127;
                                app.wk_move_ang[cw] = 0;
                                app.wk_move_wait[cw] = 0;
                                app.wk_move_jmp[cw] = 0;
                                app.wk_move_flg_set[cw] = app.wk_move_flg_clr[cw] = 0;
                                app.wk_move_pyon_cnt[cw] = 0;
                                app.wk_move_pyon_rot[cw] = 0;
                                app.wk_move_pyon_rot_frame[cw] = 0;
                                app.wk_move_draw_ofx[cw] = 0;
                                app.wk_move_draw_ofy[cw] = 0;
                                app.wk_move_ang_cnt[cw] = 0;
                                app.wk_move_pru_cnt[cw] = 0;
                                app.wk_move_efe_para[cw][0] = 0;
                                app.wk_move_snd_para[cw][0] = 99;
                                app.wk_move_alpha[cw] = -1;
                                app.wk_move_alpha_time[cw] = 0;
                                app.wk_move_blend_add[cw] = -1;
                                app.wk_move_blend_add_cnt[cw] = 0;
                                app.wk_move_blend_add_time[cw] = 0;
                                app.wk_move_pos_z[cw] = 0;
                                app.wk_move_zspd[cw] = 1;
                                // フラグ設定配列クリア
                                for (xw = 0; xw < 1; xw++)
                                {
                                    app.wk_move_fset_para[cw][xw][0] = app.wk_move_hset_para[cw][xw][0] = -1;
                                }
                                for (xw = 0; xw < 2; xw++)
                                {
                                    ww[xw] = 0;
                                }
                                // コマンド保管配列
                                for (xw = 0; xw < 1; xw++)
                                {
                                    app.wk_move_cmd_para[cw][xw][0] = 0;
                                }
                                xw = 0;
                                app.wk_move_ptn_num[cw] = -1;

                                // If the previous pass read a 'PC' item, wy is set. This step then
                                // starts at offset 0,0 as a jump and keeps str_end_cod as PC left
                                // it, so reading continues in the same group when PC ended at ','.
                                // Otherwise str_end_cod is cleared so that the group is read.
                                if (wy != 0)
                                {
                                    wy = 0;
                                    app.wk_move_pos_x[cw] = app.wk_move_pos_y[cw] = 0;
                                    app.wk_move_jmp[cw] = 1;
                                }
                                else
                                {
                                    app.str_end_cod = '\0';
                                }

                                // The inner loop reads one item per pass until a read ends at ')'.
                                // Characters that match no case are passed over.
                                while (app.str_end_cod != ')')
                                {
                                    cc = switch_data[app.str_num_idx];
                                    app.str_num_idx++;
                                    switch (cc)
                                    {
                                        // AL sets alpha 0-100 and AS its time. AAN sets the
                                        // additive blend 0-100, and AAC and AAS its count and
                                        // time. Counts and times below 0 become 0.
                                        case 'A': // 半透明・加算指定
                                            dd = switch_data[app.str_num_idx];
                                            if (dd == 'L')
                                            {
                                                app.str_num_idx++;
                                                by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (by > 100)
                                                {
                                                    by = 100;
                                                }
                                                else if (by < 0)
                                                {
                                                    by = 0;
                                                }
                                                app.wk_move_alpha[cw] = (sbyte)by;
                                            }
                                            else if (dd == 'S')
                                            {
                                                app.str_num_idx++;
                                                by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (by < 0)
                                                {
                                                    by = 0;
                                                }
                                                app.wk_move_alpha_time[cw] = (sbyte)by;
                                            }
                                            else if (dd == 'A')
                                            {
                                                app.str_num_idx++;
                                                dd = switch_data[app.str_num_idx];
                                                if (dd == 'N')
                                                {
                                                    app.str_num_idx++;
                                                    by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    if (by > 100)
                                                    {
                                                        by = 100;
                                                    }
                                                    else if (by < 0)
                                                    {
                                                        by = 0;
                                                    }
                                                    app.wk_move_blend_add[cw] = (sbyte)by;
                                                }
                                                else if (dd == 'C')
                                                {
                                                    app.str_num_idx++;
                                                    by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    if (by < 0)
                                                    {
                                                        by = 0;
                                                    }
                                                    app.wk_move_blend_add_cnt[cw] = (sbyte)by;
                                                }
                                                else if (dd == 'S')
                                                {
                                                    app.str_num_idx++;
                                                    by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    if (by < 0)
                                                    {
                                                        by = 0;
                                                    }
                                                    app.wk_move_blend_add_time[cw] = (sbyte)by;
                                                }
                                            }
                                            break;

                                        // B, b and c set the shared base offsets (B and b in
                                        // tiles, times 60) and set xx. xx is never cleared in this
                                        // method, so a %m containing any of them counts no step
                                        // and registers no movement. It only updates wk_scr_ofs_x,
                                        // wk_scr_ofs_y or wk_scr_ofs_chr for later codes.
                                        case 'B': // 基準X座標の指定
                                            app.wk_scr_ofs_x = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0) * 60;
                                            xx = 1;
                                            break;

                                        case 'b': // 基準Y座標の指定
                                            app.wk_scr_ofs_y = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0) * 60;
                                            xx = 1;
                                            break;

                                        case 'c': // 基準キャラ番号の指定
                                            app.wk_scr_ofs_chr = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            xx = 1;
                                            break;

                                        // C, H, Q and T OR their mask (KEY_DIR_18, bit 30,
                                        // USER_KEY_BUTTON_MAX, SYS_KEY_BUTTON_ON) into the step's
                                        // set mask when the value is 1, or into its clear mask
                                        // otherwise.
                                        case 'C':
                                            by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if (by == 1)
                                            {
                                                app.wk_move_flg_set[cw] |= KEY_DIR_18;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[cw] |= KEY_DIR_18;
                                            }
                                            break;

                                        // Angle codes are R 1, U 0, L 3 and D 2; GM plus a letter
                                        // gives the diagonals R 5, U 4, L 7 and D 6. A number
                                        // right after gives the angle count; otherwise the next
                                        // character is taken as the terminator.
                                        case 'G': // 移動方向の指定
                                            dd = switch_data[app.str_num_idx];
                                            app.str_num_idx++;
                                            switch (dd)
                                            {
                                                case 'R':
                                                    app.wk_move_ang[cw] = 1;
                                                    break;
                                                case 'U':
                                                    app.wk_move_ang[cw] = 0;
                                                    break;
                                                case 'L':
                                                    app.wk_move_ang[cw] = 3;
                                                    break;
                                                case 'D':
                                                    app.wk_move_ang[cw] = 2;
                                                    break;
                                                case 'M': // 斜め方向
                                                    dd = switch_data[app.str_num_idx];
                                                    app.str_num_idx++;
                                                    switch (dd)
                                                    {
                                                        case 'R':
                                                            app.wk_move_ang[cw] = 5;
                                                            break;
                                                        case 'U':
                                                            app.wk_move_ang[cw] = 4;
                                                            break;
                                                        case 'L':
                                                            app.wk_move_ang[cw] = 7;
                                                            break;
                                                        case 'D':
                                                            app.wk_move_ang[cw] = 6;
                                                            break;
                                                    }
                                                    break;
                                            }
                                            if ((switch_data[app.str_num_idx] != ',')
                                                && (switch_data[app.str_num_idx] != ')'))
                                            {
                                                app.wk_move_ang_cnt[cw]
                                                    = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            }
                                            else
                                            {
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        // F and J mark the step as a jump and take no number. F
                                        // first moves the step to the saved spot at 1111/1112,
                                        // relative to the base offsets, with facing from 316. Both
                                        // set quick_save_flg to 2, and for the camera they also
                                        // set map_jamp_flg.
                                        case 'F': // 保存位置をスタートポジションにしてジャンプ
                                        case 'J': // ジャンプ移動
                                            if (cc == 'F')
                                            {
                                                app.wk_move_pos_x[cw] = (short)(app.scr_hensu[1111] - app.wk_scr_ofs_x);
                                                app.wk_move_pos_y[cw] = (short)(app.scr_hensu[1112] - app.wk_scr_ofs_y);
                                                app.wk_move_muki[cw] = (sbyte)app.scr_hensu[316];
                                            }
                                            app.wk_move_jmp[cw] = 1;
                                            app.str_end_cod = switch_data[app.str_num_idx];
                                            app.str_num_idx++;
                                            app.quick_save_flg = 2;
                                            if (bw == 200
                                                || bw == 201)
                                            {
                                                app.map_jamp_flg = true;
                                            }
                                            break;

                                        case 'H':
                                            by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if (by == 1)
                                            {
                                                app.wk_move_flg_set[cw] |= (1 << 30);
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[cw] |= (1 << 30);
                                            }
                                            break;

                                        // K, k, O and o store the rotation angle, rotation frames
                                        // and draw offsets, each cast to sbyte.
                                        case 'K': // 回転角度
                                            app.wk_move_pyon_rot[cw] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            break;

                                        case 'k': // 回転フレーム数
                                            app.wk_move_pyon_rot_frame[cw] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            break;

                                        case 'O': // 描画オフセットX
                                            app.wk_move_draw_ofx[cw] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            break;

                                        case 'o': // 描画オフセットY
                                            app.wk_move_draw_ofy[cw] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            break;

                                        // PT sets the pattern number, PC and PO use the player
                                        // position, PR stores a count in wk_move_pru_cnt, and P
                                        // followed directly by a number stores it in
                                        // wk_move_pyon_cnt.
                                        case 'P':
                                            dd = switch_data[app.str_num_idx];
                                            if (dd == 'T')
                                            { // パターン番号の指定
                                                app.str_num_idx++;
                                                app.wk_move_ptn_num[cw] = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            }
                                            else if (dd == 'C')
                                            {
                                                // PC sets wy so that a new step begins after this
                                                // one. PCN keeps the current position; plain PC
                                                // moves this step to the player's position relative
                                                // to the base offsets.
                                                wy = 1;
                                                if (switch_data[app.str_num_idx + 1] == 'N')
                                                {
                                                    app.str_num_idx++;
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[cw] = (short)(app.gchr_x[app.plyIdx] - app.wk_scr_ofs_x);
                                                    app.wk_move_pos_y[cw] = (short)(app.gchr_y[app.plyIdx] - app.wk_scr_ofs_y);
                                                }
                                                app.str_num_idx++;
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            else if (dd == 'O')
                                            {
                                                // PO moves the step to the player's position
                                                // relative to the base offsets, marks it as a jump
                                                // and reads the next character as the terminator.
                                                app.wk_move_pos_x[cw] = (short)(app.gchr_x[app.plyIdx] - app.wk_scr_ofs_x);
                                                app.wk_move_pos_y[cw] = (short)(app.gchr_y[app.plyIdx] - app.wk_scr_ofs_y);
                                                app.wk_move_jmp[cw] = 1;
                                                app.str_num_idx++;
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            else if (dd == 'R')
                                            {
                                                app.str_num_idx++;
                                                app.wk_move_pru_cnt[cw] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            }
                                            else
                                            {
                                                app.wk_move_pyon_cnt[cw] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            }
                                            break;

                                        case 'Q':
                                            by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if (by == 1)
                                            {
                                                app.wk_move_flg_set[cw] |= USER_KEY_BUTTON_MAX;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[cw] |= USER_KEY_BUTTON_MAX;
                                            }
                                            break;

                                        // R, U, L and D with a number move the step by that many
                                        // tiles plus the offset, so x 120 with R2 becomes 240.
                                        // Without a number they set facing 0, 1, 2 or 3 and take
                                        // the next character as the terminator.
                                        case 'R': //	右へ移動
                                            if (switch_data[app.str_num_idx] != ',' && switch_data[app.str_num_idx] != ')')
                                            {
                                                by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                app.wk_move_pos_x[cw] += (short)(by * 60);
                                                app.wk_move_pos_x[cw] += (short)((app.str_num_dec * 60) / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[cw] = 0;
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'U': //	上へ移動
                                            if (switch_data[app.str_num_idx] != ',' && switch_data[app.str_num_idx] != ')')
                                            {
                                                ch = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                app.wk_move_pos_y[cw] -= (short)(ch * 60);
                                                app.wk_move_pos_y[cw] -= (short)((app.str_num_dec * 60) / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[cw] = 1;
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'L': //	左へ移動
                                            if (switch_data[app.str_num_idx] != ',' && switch_data[app.str_num_idx] != ')')
                                            {
                                                by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                app.wk_move_pos_x[cw] -= (short)(by * 60);
                                                app.wk_move_pos_x[cw] -= (short)((app.str_num_dec * 60) / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[cw] = 2;
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'D': //	下へ移動
                                            if (switch_data[app.str_num_idx] != ',' && switch_data[app.str_num_idx] != ')')
                                            {
                                                ch = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                app.wk_move_pos_y[cw] += (short)(ch * 60);
                                                app.wk_move_pos_y[cw] += (short)((app.str_num_dec * 60) / app.str_num_car);
                                            }
                                            else
                                            {
                                                app.wk_move_muki[cw] = 3;
                                                app.str_end_cod = switch_data[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        // S sets the step speed; W sets its wait in frames.
                                        case 'S': //	移動速度
                                            app.wk_move_spd[cw] = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            break;

                                        case 'T':
                                            by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if (by == 1)
                                            {
                                                app.wk_move_flg_set[cw] |= SYS_KEY_BUTTON_ON;
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[cw] |= SYS_KEY_BUTTON_ON;
                                            }
                                            break;

                                        // V places the step relative to the screen edge. VR starts
                                        // at scr_x + scr_put_dot_size_x and adds; VL starts at
                                        // scr_x - 60 and subtracts; VU and VD do the same on y.
                                        // With scr_x 600, width 960 and VR1: 600 + 960 + 60 =
                                        // 1620.
                                        case 'V': //	画面端からの位置指定
                                            dd = switch_data[app.str_num_idx];
                                            app.str_num_idx++;
                                            l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            switch (dd)
                                            {
                                                case 'R':
                                                    app.wk_move_pos_x[cw] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                                    app.wk_move_pos_x[cw] += (short)(l * 60);
                                                    app.wk_move_pos_x[cw] += (short)((app.str_num_dec * 60) / app.str_num_car);
                                                    break;
                                                case 'U':
                                                    app.wk_move_pos_y[cw] = (short)(app.scr_y - 60);
                                                    app.wk_move_pos_y[cw] -= (short)(l * 60);
                                                    app.wk_move_pos_y[cw] -= (short)((app.str_num_dec * 60) / app.str_num_car);
                                                    break;
                                                case 'L':
                                                    app.wk_move_pos_x[cw] = (short)(app.scr_x - 60);
                                                    app.wk_move_pos_x[cw] -= (short)(l * 60);
                                                    app.wk_move_pos_x[cw] -= (short)((app.str_num_dec * 60) / app.str_num_car);
                                                    break;
                                                case 'D':
                                                    app.wk_move_pos_y[cw] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                                    app.wk_move_pos_y[cw] += (short)(l * 60);
                                                    app.wk_move_pos_y[cw] += (short)((app.str_num_dec * 60) / app.str_num_car);
                                                    break;
                                            }
                                            break;

                                        case 'W': //	待ち(フレーム数を指定)
                                            app.wk_move_wait[cw] = (short)str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            break;

                                        // X and Y set an absolute coordinate: in pixels for battle
                                        // characters 210-223, otherwise in tiles plus offset. 255
                                        // means the battle center or the player's position,
                                        // relative to the base offsets.
                                        case 'X': //	Ｘ座標指定(255:主人公の位置)
                                            cg = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if ((bw >= 210) && (bw <= 223)) // 戦闘隊列に合わせる
                                            {
                                                if (cg != 255)
                                                {
                                                    app.wk_move_pos_x[cw] = (short)cg;
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[cw] = (short)(app.btl_chr_cen_x[gd] - app.wk_scr_ofs_x);
                                                }
                                            }
                                            else
                                            {
                                                if (cg != 255)
                                                {
                                                    app.wk_move_pos_x[cw] = (short)((cg * 60));
                                                    app.wk_move_pos_x[cw] += (short)((app.str_num_dec * 60) / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_x[cw] = (short)(app.gchr_x[app.plyIdx] - app.wk_scr_ofs_x);
                                                }
                                            }
                                            ed = 0;
                                            break;

                                        case 'Y': //	Ｙ座標指定(255:主人公の位置)
                                            ci = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if ((bw >= 210) && (bw <= 223)) // 戦闘隊列に合わせる
                                            {
                                                if (ci != 255)
                                                {
                                                    app.wk_move_pos_y[cw] = (short)ci;
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_y[cw] = (short)(app.btl_chr_cen_y[gd] - app.wk_scr_ofs_y);
                                                }
                                            }
                                            else
                                            {
                                                if (ci != 255)
                                                {
                                                    app.wk_move_pos_y[cw] = (short)((ci * 60));
                                                    app.wk_move_pos_y[cw] += (short)((app.str_num_dec * 60) / app.str_num_car);
                                                }
                                                else
                                                {
                                                    app.wk_move_pos_y[cw] = (short)(app.gchr_y[app.plyIdx] - app.wk_scr_ofs_y);
                                                }
                                            }
                                            ed = 0;
                                            break;

                                        // pr with 1 sets bit 12 and stores 1 as the count. p
                                        // followed by one skipped character and a nonzero number
                                        // sets bit 31 and stores the number in wk_move_pyon_cnt; 0
                                        // clears bit 31.
                                        case 'p':
                                            dd = switch_data[app.str_num_idx];
                                            if (dd == 'r')
                                            {
                                                app.str_num_idx++;
                                                by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (by == 1)
                                                {
                                                    app.wk_move_flg_set[cw] |= (1 << 12);
                                                    app.wk_move_pru_cnt[cw] = (sbyte)by;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[cw] |= (1 << 12);
                                                }
                                            }
                                            else
                                            {
                                                app.str_num_idx++;
                                                by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                if (by != 0)
                                                {
                                                    app.wk_move_flg_set[cw] |= (1 << 31);
                                                    app.wk_move_pyon_cnt[cw] = (sbyte)by;
                                                }
                                                else
                                                {
                                                    app.wk_move_flg_clr[cw] |= (1 << 31);
                                                }
                                            }
                                            break;

                                        // r with 2 sets bit 28, r with 1 sets bit 23, and anything
                                        // else clears both.
                                        case 'r':
                                            by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                            if (by == 2)
                                            {
                                                app.wk_move_flg_set[cw] |= (1 << 28);
                                            }
                                            else if (by == 1)
                                            {
                                                app.wk_move_flg_set[cw] |= (1 << 23);
                                            }
                                            else
                                            {
                                                app.wk_move_flg_clr[cw] |= (1 << 23);
                                                app.wk_move_flg_clr[cw] |= (1 << 28);
                                            }
                                            break;

                                        // The extras are *E for effect parameters and *M for
                                        // sound. *D, *U and *F write flag parameters sharing
                                        // counter ww[0], *H uses ww[1], and *V stores a command
                                        // pair at index xw.
                                        case '*': // 移動中の付加処理
                                            dd = switch_data[app.str_num_idx];
                                            app.str_num_idx++;
                                            switch (dd)
                                            {
                                                case 'E': // エフェクト
                                                    scr_eve_move_para_set(app, menustr, switch_data, dd, cw, 0, 5);
                                                    break;
                                                case 'M': // サウンド
                                                    by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    // *M splits its number into hundreds and remainder,
                                                    // so 1203 gives 12 and 3.
                                                    app.wk_move_snd_para[cw][0] = (sbyte)((by / 100) & 255);
                                                    app.wk_move_snd_para[cw][1] = (sbyte)((by % 100) & 255);
                                                    break;
                                                case 'D':
                                                case 'U':
                                                    scr_eve_move_para_set(app, menustr, switch_data, dd, cw, ww[0], 1);
                                                    ww[0] += 1;
                                                    break;
                                                case 'F':
                                                    scr_eve_move_para_set(app, menustr, switch_data, dd, cw, ww[0], 2);
                                                    ww[0] += 1;
                                                    break;
                                                case 'H':
                                                    scr_eve_move_para_set(app, menustr, switch_data, dd, cw, ww[1], 2);
                                                    ww[1]++;
                                                    break;
                                                case 'V':
                                                    by = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                                    app.wk_move_cmd_para[cw][xw][0] = (short)dd;
                                                    app.wk_move_cmd_para[cw][xw][1] = (short)by;
                                                    xw++;
                                                    break;
                                            }
                                            break;

                                        // za sets an absolute z and zs a z speed, both scaled by
                                        // 256 with the offset: za2 with str_num_dec 1 and
                                        // str_num_car 2 gives 512 + 128 = 640.
                                        case 'z': //	Ｚ軸の指定
                                            dd = switch_data[app.str_num_idx]; // dd	=	's'…速度指定、'a'…位置指定
                                            app.str_num_idx++;
                                            if (dd == 'a')
                                            { // 絶対位置をセット
                                                app.wk_move_pos_z[cw] = str_num_get(app, menustr, app.str_num_idx, ",)", 0) << 8;
                                                app.wk_move_pos_z[cw] += (app.str_num_dec << 8) / app.str_num_car;
                                            }
                                            else if (dd == 's')
                                            { // 速度をセット
                                                app.wk_move_zspd[cw] = str_num_get(app, menustr, app.str_num_idx, ",)", 0) << 8;
                                                app.wk_move_zspd[cw] += (app.str_num_dec << 8) / app.str_num_car;
                                            }
                                            break;
                                    }
                                }
                                // For characters below 190, a step whose target differs from the
                                // current position and whose speed is 0 gets speed 128.
                                if (bw < 190)
                                {
                                    if ((app.wk_move_pos_x[cw] != app.gchr_x[bw]) || (app.wk_move_pos_y[cw] != app.gchr_y[bw]))
                                    {
                                        if (app.wk_move_spd[cw] == 0)
                                        {
                                            app.wk_move_spd[cw] = 128;
                                        }
                                    }
                                }
                                // The step counts only when no base-offset item has been seen.
                                if (xx == 0)
                                {
                                    cw++;
                                }

                                // After a group, '+E' sets the after-move event (wx) and the
                                // action flag (cx), '+A' sets only the action flag, and '+L' sets
                                // looping (cy). Each skips four characters from the '+'. '+('
                                // opens the next group, and anything else, or the end of the
                                // string, ends the code.
                                cont = true;
                                while (cont)
                                {
                                    if (wy != 0)
                                    {
                                        cont = false;
                                    }
                                    else if (app.str_num_idx >= u)
                                    {
                                        ee = cont = false;
                                    }
                                    else
                                    {
                                        cc = switch_data[app.str_num_idx];
                                        if (cc == '+')
                                        {
                                            cc = switch_data[app.str_num_idx + 1];
                                            switch (cc)
                                            {
                                                case 'E':
                                                    wx = 1;
                                                    app.str_num_idx += 4;
                                                    cx = 1;
                                                    break;
                                                case 'A':
                                                    app.str_num_idx += 4;
                                                    cx = 1;
                                                    break;
                                                case 'L':
                                                    app.str_num_idx += 4;
                                                    cy = 1;
                                                    break;
                                                case '(':
                                                    app.str_num_idx += 2;
                                                    cont = false;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            ee = cont = false;
                                        }
                                    }
                                }
                            }
                            // This works out to a = str_num_idx - 1.
                            a += app.str_num_idx - a - 1;
                            // Registration happens only in the command modes and only when xx is
                            // 0. move_chr_make_idx_get picks a slot for the character number plus
                            // wk_scr_ofs_chr, and a negative result registers nothing.
                            if (put_cnt >= 65534)
                            {
                                if (xx == 0)
                                {
                                    do_ = move_chr_make_idx_get(app, bw + app.wk_scr_ofs_chr);
                                    if (do_ >= 0)
                                    {
                                        if (wx != 0)
                                        {
                                            app.move_aft_eve = bw;
                                        }
                                        // cx is ORed into move_act_flg, so once '+A' or '+E' sets
                                        // it there, this code does not clear it.
                                        app.move_act_flg |= cx;
                                        app.move_lop_flg[do_] = cy;
                                        if (cy != 0)
                                        {
                                            app.move_lop_chr = bw;
                                        }
                                        app.move_wait_time[do_] = 0;
                                        app.move_pos_idx[do_] = 0;
                                        app.move_pos_cnt[do_] = cw;
                                        // The camera sets scr_flg[10] to 1. When the character
                                        // number plus wk_scr_ofs_chr is below 190, the current
                                        // gchr_spd is kept in move_chr_spd_mem.
                                        if (bw == 200 || bw == 201)
                                        {
                                            app.scr_flg[10] = 1;
                                        }
                                        else if (bw + app.wk_scr_ofs_chr < 190)
                                        {
                                            app.move_chr_spd_mem[do_] = app.gchr_spd[bw];
                                        }
                                        // Each of the cw steps is copied with the base offsets
                                        // added, so a step x of 120 with wk_scr_ofs_x 600 becomes
                                        // 720.
                                        for (gd = 0; gd < cw; gd++)
                                        {
                                            app.move_pos_x[do_][gd] = (short)(app.wk_move_pos_x[gd] + app.wk_scr_ofs_x);
                                            app.move_pos_y[do_][gd] = (short)(app.wk_move_pos_y[gd] + app.wk_scr_ofs_y);
                                            app.move_spd[do_][gd] = app.wk_move_spd[gd];
                                            app.move_ang[do_][gd] = app.wk_move_ang[gd];
                                            app.move_ang_cnt[do_][gd] = app.wk_move_ang_cnt[gd];
                                            app.move_muki[do_][gd] = app.wk_move_muki[gd];
                                            app.move_wait[do_][gd] = app.wk_move_wait[gd];
                                            app.move_jmp[do_][gd] = app.wk_move_jmp[gd];
                                            app.move_flg_set[do_][gd] = app.wk_move_flg_set[gd];
                                            app.move_flg_clr[do_][gd] = app.wk_move_flg_clr[gd];
                                            app.move_pyon_cnt[do_][gd] = app.wk_move_pyon_cnt[gd];
                                            app.move_pyon_rot[do_][gd] = app.wk_move_pyon_rot[gd];
                                            app.move_pyon_rot_frame[do_][gd] = app.wk_move_pyon_rot_frame[gd];
                                            app.move_draw_ofx[do_][gd] = app.wk_move_draw_ofx[gd];
                                            app.move_draw_ofy[do_][gd] = app.wk_move_draw_ofy[gd];
                                            app.move_pru_cnt[do_][gd] = app.wk_move_pru_cnt[gd];
                                            app.move_ptn_num[do_][gd] = app.wk_move_ptn_num[gd];
                                            app.move_alpha[do_][gd] = app.wk_move_alpha[gd];
                                            app.move_alpha_time[do_][gd] = app.wk_move_alpha_time[gd];
                                            app.move_blend_add[do_][gd] = app.wk_move_blend_add[gd];
                                            app.move_blend_add_cnt[do_][gd] = app.wk_move_blend_add_cnt[gd];
                                            app.move_blend_add_time[do_][gd] = app.wk_move_blend_add_time[gd];
                                            app.move_pos_z[do_][gd] = app.wk_move_pos_z[gd];
                                            app.move_zspd[do_][gd] = app.wk_move_zspd[gd];
                                            for (xw = 0; xw < 7; xw++)
                                            {
                                                app.move_efe_para[do_][gd][xw] = app.wk_move_efe_para[gd][xw];
                                            }

                                            for (xw = 0; xw < 2; xw++)
                                            {
                                                app.move_snd_para[do_][gd][xw] = app.wk_move_snd_para[gd][xw];
                                            }
                                            for (hp = 0; hp < 1; hp++)
                                            {
                                                for (xw = 0; xw < 2; xw++)
                                                {
                                                    app.move_fset_para[do_][gd][hp][xw] = app.wk_move_fset_para[gd][hp][xw];
                                                }
                                                for (xw = 0; xw < 2; xw++)
                                                {
                                                    app.move_hset_para[do_][gd][hp][xw] = app.wk_move_hset_para[gd][hp][xw];
                                                }
                                            }
                                            for (hp = 0; hp < 1; hp++)
                                            {
                                                for (xw = 0; xw < 2; xw++)
                                                {
                                                    app.move_cmd_para[do_][gd][hp][xw] = app.wk_move_cmd_para[gd][hp][xw];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        // Gold: hen_gold_add runs once while mes_gold_flg is 0.
                        case 'y': //	%y(<金額>)	= ゴールド加算
                            cc = switch_data[a];
                            if ('(' == cc)
                            {
                                app.str_num_idx = a + 1;
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                a = app.str_num_idx - 1;
                                if ((put_cnt >= 65534) && (app.mes_gold_flg == 0))
                                {
                                    hen_gold_add(app, j);
                                    app.mes_gold_flg = 1;
                                }
                            }
                            break;

                        // Top message: seven numbers plus an optional eighth. It sets w, and
                        // entries go into the slot returned by get_top_msg_idx.
                        case 'T': //	%T(...)	= トップメッセージ表示
                            w = 1;
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                n = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                o = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                p = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                r = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                t = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                a = app.str_num_idx - 1;
                                // The eighth number is tried after a is fixed. If it is 0 or less,
                                // the cursor is set back so the text after the list is not
                                // consumed; otherwise a moves past it.
                                bh = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                if (bh > 0)
                                {
                                    a = app.str_num_idx - 1;
                                }
                                else
                                {
                                    app.str_num_idx = a + 1;
                                }
                                if ((put_cnt >= 65534)
                                    && ((app.top_msg_set_flg & (1 << app.top_msg_set_cnt)) == 0))
                                {
                                    do_ = get_top_msg_idx(app);
                                    if (do_ >= 0)
                                    {
                                        app.top_msg_tbl[do_][0] = (short)l;
                                        app.top_msg_tbl[do_][1] = (short)j;
                                        // Column 2 stores the slot index and the third number is
                                        // not stored. The seventh number fills both columns 6 and
                                        // 7.
                                        app.top_msg_tbl[do_][2] = (short)do_;
                                        app.top_msg_tbl[do_][3] = (short)o;
                                        app.top_msg_tbl[do_][4] = (short)p;
                                        app.top_msg_tbl[do_][5] = (short)r;
                                        app.top_msg_tbl[do_][6] = (short)t;
                                        app.top_msg_tbl[do_][7] = (short)t;
                                        app.top_msg_tbl[do_][8] = (short)bh;
                                        app.top_msg_tbl_cnt++;
                                        app.top_msg_set_flg |= (1 << app.top_msg_set_cnt);
                                        app.top_msg_set_cnt++;

                                        // Whenever an entry is added, key_zero_cnt_time is reset
                                        // and not_key_zero_cnt_time is set to 200.
                                        app.key_zero_cnt_time = 0;
                                        app.not_key_zero_cnt_time = 200;
                                    }
                                }
                            }
                            break;
                        // Sets gamPha to 5 in every mode.
                        case 'd': //	%d	= フェーズ変更
                            app.gamPha = 5;
                            break;
                        // Font: setFont(0, n) runs only when drawing.
                        case 'O': //	%O(<n>)	= フォント変更
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                if (put_cnt != 65534)
                                {
                                    setFont(0, j);
                                }
                                a = app.str_num_idx - 1;
                            }
                            break;
                        // Position: in the command modes the values go into scr_msg_user_x and
                        // scr_msg_user_y, and drawing moves to x and 480 + screen_ofy + y. With
                        // screen_ofy 0 and y -100, y becomes 380. The left margin i is not
                        // changed.
                        case 'p': //	%p(<x>,<y>)	= メッセージ表示位置指定
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                l = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                if (put_cnt >= 65534)
                                {
                                    app.scr_msg_user_x = j;
                                    app.scr_msg_user_y = l;
                                    x = j;
                                    y = 480 + screen_ofy + l;
                                }
                                a = app.str_num_idx - 1;
                            }
                            break;
                        // Voice: voice_req_trans runs with the fixed tag and n, once while
                        // scr_voice_req_flg is 0.
                        case 'o': //	%o(<n>)	= ボイス再生
                            cc = switch_data[a];
                            if (cc == '(')
                            {
                                app.str_num_idx = a + 1;
                                j = str_num_get(app, menustr, app.str_num_idx, ",)", 0);
                                if ((put_cnt >= 65534) && (app.scr_voice_req_flg == 0))
                                {
                                    voice_req_trans("evoi", j);
                                    app.scr_voice_req_flg = 1;
                                }
                                a = app.str_num_idx - 1;
                            }
                            break;
                    }
                    break;
                // A plain character is appended to the pending run and counted in ht.
                default:
                    result.Append(si);
                    result.Append(cc);
                    si = result.ToString();
                    result.Length = 0;
                    ht++;
                    // Wrap check: when the run width plus font_size reaches strW, the next
                    // iteration becomes a newline. With strW 400, width 380 and font_size 24, the
                    // total of 404 is at least 400, so it wraps.
                    if (strW > 0)
                    {
                        int t_width;
                        t_width = get_str_width(si) + font_size;
                        if (t_width >= strW)
                        {
                            line_break = true;
                        }
                    }
                    break;
            }
            // Per-character drawing applies when not centering and either bit 15 is set or the
            // character limit applies. In the 65534 mode the text stays in si and is never drawn.
            if (((put_flg > 0) && (as_ == 0))
                || ((put_cnt < 65534) && (as_ == 0)))
            {
                if ((put_cnt != 65534) && (si.Length > 0))
                {
                    // With 65535 every run is drawn. Otherwise runs are drawn while ht is within
                    // put_cnt; reaching the limit exactly stops the loop, and a run already past
                    // it is discarded. With put_cnt 5, the fifth plain character is drawn and
                    // scanning stops.
                    if ((put_cnt == 65535) || (ht <= put_cnt))
                    {
                        ah += si;
                        code_string_draw(app, si, x, y + id, v, as_, aw);
                        x += get_str_width(si);
                        si = string.Empty;
                        if ((put_cnt != 65535) && (ht == put_cnt))
                        {
                            break;
                        }
                    }
                    else if (ht > put_cnt)
                    {
                        si = string.Empty;
                        break;
                    }
                }
            }
        }
        // Any run still pending, such as centered text or text buffered while put_flg was 0, is
        // drawn at the end.
        if ((put_cnt != 65534) && (si.Length > 0))
        {
            code_string_draw(app, si, x, y + id, v, as_, aw);
        }
        // w takes priority over the end-of-string result; -1 tells the caller the whole string was
        // consumed.
        if (w != 0)
        {
            return w;
        }
        if (a >= u)
        {
            return -1;
        }
        return 0;
    }
}
