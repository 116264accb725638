/*
 * Runs the map-script side of the game through the shared GameLib state. It regroups the party
 * slots held in scr_hensu[1050..1055], stores random flags and variables, routes sound requests,
 * parses numbers out of script text, and draws message text while logging it. char_make_ctrl keeps
 * map characters in step with the event block offsets in makFlgIdx, then runs the warp, monster
 * and object passes in that order. Scr_event_go_chk_sub starts an event by writing scr_hensu[3]
 * and scr_flg[36], which Scr_lock_chk reads to hold input. chr_mov_ctrl sets chr_mov_flg to 1 as
 * each movement step starts; chr_mov_code_get sets it back to 2, so the next chr_mov_ctrl call
 * reads the next command.
 */
using System; 
using System.Security.Cryptography;

public partial class gameSystem {

    //  共有メモリ

    //  セーブメモリ
    // Event block lists of the script (scr_action_chk), by list: 0 the characters of the map
    // (scr_hensu[1]: a 16-byte header read by char_make_ctrl and worp_make_ctrl), 1 the talk
    // and touch events (scr_hensu[15]: marker and event number, gameSystem_scr_make_mov_ctrl.cs:983), 2 the message
    // blocks of opcode 8 (marker and a label reference). base is the header size, makFlg the scan
    // mode: 1 records every block, 2 goes on from scr_hensu[2], 0 takes the first that passes.
    private int[] tbl_make_base = { 16, 2, 3 };
    private int[] tbl_make_makFlg = { 1, 2, 0 };
    /*********************
     * 戦闘フィールド操作
     */

    //  隊列が一人だけのとき
    private void tairetu_tandoku_chk(GameLib app)
    {
        //  １：一人
        if (tairetu_num_get(app) == 1)
        {
            //  残った人を先頭に持ってくる
            for (int i = 0; i < 6; ++i)
            {
                // Scans slots 1050 to 1055 in order and moves the first occupied one (not -1) to
                // the front slot. Example: [-1,-1,-1,-1,4,-1] becomes [4,-1,-1,-1,-1,-1].
                if (app.scr_hensu[1050 + i] != -1)
                {
                    int chk = app.scr_hensu[1050 + i];
                    // The slot is cleared before slot 1050 is written. This keeps the member when
                    // the first occupied slot is 1050 itself; in the other order that member would
                    // end up as -1.
                    app.scr_hensu[1050 + i] = -1;
                    app.scr_hensu[1050] = (short)chk;
                    break;
                }
            }
        }
    }

    //  隊列の整列
    private void tairetu_koritu_chk(GameLib app)
    {
        // Regroups the six party slots so that members share columns and the filled columns sit at
        // the front, then moves values of 6 or more to the back row.
        int i, chk;
        // lcnt is the number of shift passes below. Two passes are enough to bring the last of the
        // three columns forward to the first.
        int lcnt = 2;
        // The six slots form two rows of three: slot i (0 to 2) and slot i+3 share a column. This
        // loop finds the first slot whose member stands alone, that is, the other slot of its
        // column is -1. When no such slot exists, i ends at 6.
        for (i = 0; i < 6; ++i)
        {
            if (i < (6 / 2))
            {
                if (app.scr_hensu[1050 + i] != -1 && app.scr_hensu[1050 + i + (6 / 2)] == -1)
                {
                    break;
                }
            }
            else
            {
                if (app.scr_hensu[1050 + i] != -1 && app.scr_hensu[1050 + i - (6 / 2)] == -1)
                {
                    break;
                }
            }
        }
        if (i < 6)
        {
            // Looks for a second lone member in a different column. When only one lone member
            // exists, chk ends at 6.
            for (chk = 0; chk < 6; ++chk)
            {
                if (chk != i)
                {
                    if (chk < (6 / 2))
                    {
                        if (app.scr_hensu[1050 + chk] != -1 && app.scr_hensu[1050 + chk + (6 / 2)] == -1)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (app.scr_hensu[1050 + chk] != -1 && app.scr_hensu[1050 + chk - (6 / 2)] == -1)
                        {
                            break;
                        }
                    }
                }
            }
            // Moves the second lone member into the empty slot beside the first, so the two share
            // one column. Example: [2,-1,5,-1,-1,-1] gives i=0 and chk=2, and becomes
            // [2,-1,-1,5,-1,-1].
            if (chk < 6)
            {
                if (i < (6 / 2))
                {
                    app.scr_hensu[1050 + i + (6 / 2)] = app.scr_hensu[1050 + chk];
                    app.scr_hensu[1050 + chk] = -1;
                }
                else
                {
                    app.scr_hensu[1050 + i - (6 / 2)] = app.scr_hensu[1050 + chk];
                    app.scr_hensu[1050 + chk] = -1;
                }
            }
        }
        // Shifts columns forward. Whenever the front slot of column 0 or 1 is empty, both slots of
        // the next column move into it and that next column is set to -1. The second pass closes a
        // gap left behind by the first.
        for (i = 0; i < lcnt; ++i)
        {
            for (chk = 0; chk < lcnt; ++chk)
            {
                if (app.scr_hensu[1050 + chk] == -1)
                {
                    app.scr_hensu[1050 + chk] = app.scr_hensu[1050 + chk + 1];
                    app.scr_hensu[1050 + chk + (6 / 2)] = app.scr_hensu[1050 + chk + (6 / 2) + 1];
                    app.scr_hensu[1050 + chk + 1] = app.scr_hensu[1050 + chk + (6 / 2) + 1] = -1;
                }
            }
        }

        // Any front-row value of 6 or more is swapped with the slot behind it, whatever that slot
        // holds, -1 included.
        for (i = 0; i < (6 / 2); ++i)
        {
            if (app.scr_hensu[1050 + i] >= 6)
            {
                chk = app.scr_hensu[1050 + i + (6 / 2)];
                app.scr_hensu[1050 + i + (6 / 2)] = app.scr_hensu[1050 + i];
                app.scr_hensu[1050 + i] = (short)chk;
            }
        }

        // Both resets run on every call, even when no slot was changed.
        hen_player_reset(app);
        tag_energy_reset(app);
    }

    /// <summary>
    /// Stores a random value in scr_flg (typ 0, index 0 to 1999) or scr_hensu (any other typ, index
    /// 0 to 5999). The value is srnd modulo rmax and is kept different from rnot. An index out of
    /// range leaves everything unchanged.
    /// </summary>
    private void flg_hen_rnd_set(GameLib app, int typ, int ridx, int rmax, int rnot)
    {
        int i;
        int fc = 0;

        if (typ == 0)
        {
            if (ridx < 0 || ridx >= 2000)
            {
                fc = 1;
            }
        }
        else
        {
            if (ridx < 0 || ridx >= 6000)
            {
                fc = 1;
            }
        }
        if (fc == 0)
        {
            // A non-positive rmax is taken as 1, which avoids a modulo by zero. With rmax 1 the
            // result is always 0.
            if (rmax <= 0)
            {
                rmax = 1;
            }
            // With rmax 1, an rnot of 0 is replaced by -1, so the only possible result is not
            // treated as excluded.
            if (rmax == 1 && rnot == 0)
            {
                rnot = -1;
            }

            // An rnot of -2 excludes the value already stored, read as its low 8 bits for a flag
            // or its low 16 bits for a variable. Example: with rmax 3 and scr_hensu[ridx] equal to
            // 1, draws that give 1 are repeated.
            if (rnot == -2)
            {
                if (typ == 0)
                {
                    rnot = app.scr_flg[ridx] & 0xff;
                }
                else
                {
                    rnot = app.scr_hensu[ridx] & 0xffff;
                }
            }

            // Redraws while the result equals rnot, but only when rmax is above 1, so a
            // single-value range never loops.
            do
            {
                i = srnd(app) % rmax;
            } while (i == rnot && rmax > 1);

            if (typ == 0)
            {
                app.scr_flg[ridx] = (sbyte)i;
            }
            else
            {
                app.scr_hensu[ridx] = (short)i;
            }
        }
    }

    //  サウンドのリクエストを行う
    private void scr_snd_req(GameLib app, int track, int num)
    {
        //  0:BGM
        if (track == 0)
        {
            if (num == 99)     //  現在の音楽を保存して無音にする
            {
                // The current track number is kept in app.bk_bgm before the music stops, so a
                // later request with num 98 can restart that same track.
                app.bk_bgm = shared_data.bgm_no;
                bgm_stop(app);
            }
            else if (num == 98)   //  保存されている音楽を呼び出す
            {
                bgm_req(app, app.bk_bgm);
            }
            else                                    //  通常再生
            {
                bgm_req(app, num);
            }
        }
        //  1:SE
        else if (track == 1)
        {
            // Track 1 passes 1 to snd_req_sub. Every other track number, negative ones included,
            // passes 3.
            snd_req_sub(app, num, 1);
        }
        else
        {
            snd_req_sub(app, num, 3);
        }
    }

    /// <summary>
    /// Acts only when called for variable 289. If scr_hensu[258] holds a bound, 289 gets srnd
    /// modulo that bound and 258 is cleared, so the roll happens once for each bound written.
    /// Example: 258 = 6 puts the remainder of srnd by 6 into 289.
    /// </summary>
    private void hen_calc_chk(GameLib app, int idx)
    {
        if (idx != 289)
        {
            return;
        }

        if (app.scr_hensu[258] != 0)
        {
            app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[258]);
            app.scr_hensu[258] = 0;
        }
    }

    /************************************
     *  イベント処理
     */

    //  メッセージ中のコードを取り出す
    private void msg_cmd_get(GameLib app, string str, int idx, string end)
    {
        // Splits a script code of the form name=values that starts at idx. The text before the
        // first '=' goes to msg_cmd_str, and each value ended by a character from end goes into
        // msg_num. Example: "SE=3,10;" with end ",;" and idx 0 gives msg_cmd_str "SE", msg_num 3
        // and 10, msg_num_cnt 2, str_end_cod ';' and str_num_idx 8.
        string chk;
        int tmp = idx;
        int kaki = 0;

        // The end code and the value count are reset first. After a call that finds no terminator,
        // str_end_cod is 0 and msg_num_cnt is 0, while msg_cmd_str keeps whatever it last held
        // unless an '=' was found.
        app.str_end_cod = (char)0;
        app.msg_num_cnt = 0;

        int len = str.Length;
        char cd;

        string workstr = str;

        for (; idx < len; ++idx)
        {
            cd = workstr[idx];

            //  ＝が出たらそこまでをコマンドにする
            if (cd == '=')
            {
                // Only the first '=' names the command and moves the value start past it. A second
                // '=' ends parsing and keeps the values already read.
                if (kaki == 0)
                {
                    app.msg_cmd_str = str.Substring(tmp, idx - tmp);
                    tmp = idx + 1;
                    kaki = 1;
                }
                else
                {
                    return;
                }
            }

            int end_len = end.Length;
            for (int sub_idx = 0; sub_idx < end_len; ++sub_idx)
            {
                if (cd == end[sub_idx])
                {
                    // A value whose first two characters are 0x is read as hex.
                    chk = str.Substring(tmp, 2);
                    int num;
                    if ( chk == "0x")
                    {
                        num = 0;    // 最初に０ｘが入っていれば１６進数なので、ＨＥＸ値に変換していく
                        // The digit loop also runs over the '0' and the 'x'. Any character outside
                        // 0-9, A-F and a-f counts as 0, so these only add leading zeros. Example:
                        // 0x1F steps through 0, 0, 1 and then 31.
                        for (int jj = tmp; jj < idx; ++jj)
                        {
                            char ch = workstr[jj];
                            int num2 = 0;
                            if (ch >= '0' && ch <= '9')
                            {
                                num2 = ch - '0';
                            }
                            else if (ch >= 'A' && ch <= 'F')
                            {
                                num2 = ch - 'A' + 10;
                            }
                            else if (ch >= 'a' && ch <= 'f')
                            {
                                num2 = ch - 'a' + 10;
                            }

                            num *= 16;
                            num += num2;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Any other value is parsed as a decimal int. Text that int.Parse
                            // rejects, an empty value included, gives 0.
                            num = int.Parse(str.Substring(tmp, idx - tmp));
                        }
                        catch (Exception)
                        {
                            num = 0;
                        }
                    }
                    // str_num_idx and str_end_cod are overwritten for each value, so after the
                    // call they describe the last terminator found.
                    app.str_num_idx = idx + 1;     //  格納後のテキストのスタート地点
                    app.str_end_cod = cd;                   //  終了の検出したコード
                    app.msg_num[app.msg_num_cnt] = num;     //  変換した数値
                    ++app.msg_num_cnt;
                    //  さらに続きがある場合
                    if (cd == ',')
                    {
                        // A comma starts the next value just after it, and any other terminator
                        // from end stops parsing. More than one value can be read only if end
                        // contains ','.
                        tmp = idx + 1;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Reads one number from str at idx, up to a character from end, and returns it, or returns
    /// def_ret when no terminator follows. A leading '+' is skipped, and a leading apostrophe or 0x
    /// selects hex. A '.' splits off a fraction: str_num_dec then holds the fraction digits as an
    /// integer, and str_num_car holds the radix raised to the number of those digits.
    /// </summary>
    private int str_num_get(GameLib app, string str, int idx, string end, int def_ret = 0)
    {
        string chk;
        int num;
        int wk;
        int num2;
        int len;
        int end_len;
        char ch;

        string wrk = string.Empty;
        len = str.Length;
        end_len = end.Length;
        if ((idx < len) && str[idx] == '+')
        {
            ++idx;
        }

        // sum marks where the digits start. It is set before the apostrophe is skipped, so in hex
        // mode the apostrophe falls inside the digit range and counts as a leading 0.
        int sum = idx;

        app.str_end_cod = (char)0;
        num2 = 0;
        app.str_num_dec = 0;
        app.str_num_car = 10;

        if (idx < len && str[idx] == '\'')
        {
            app.str_num_car = 16;
            ++idx;
        }

        wrk = str;

        for (; idx < len; ++idx)         //  文字列終端まで
        {
            ch = wrk[(int)idx];

            for (int jj = 0; jj < end_len; ++jj)
            {
                // The '.' test sits inside the loop over end, so a decimal point is seen only when
                // end has at least one character. With an empty end nothing matches and def_ret is
                // returned.
                if (ch == end[jj] || ch == '.')
                {
                    chk = str.Substring(sum, 2);
                    // Once hex is selected, str_num_car stays 16, so the fraction after a '.' is
                    // read as hex too.
                    if (chk == "0x" || app.str_num_car == 16)
                    {
                        app.str_num_car = 16;
                        num = 0;
                        for (int kk = sum; kk < idx; ++kk)
                        {
                            char ch2 = wrk[kk];
                            wk = 0;
                            if (ch2 >= '0' && ch2 <= '9')
                            {
                                wk = ch2 - '0';
                            }
                            else if (ch2 >= 'A' && ch2 <= 'F')
                            {
                                wk = (ch2 - 'A') + 10;
                            }
                            else if (ch2 >= 'a' && ch2 <= 'f')
                            {
                                wk = (ch2 - 'a') + 10;
                            }
                            num *= 16;
                            num += wk;
                        }
                    }
                    else
                    {
                        try
                        {
                            num = int.Parse(str.Substring(sum, idx - sum));
                        }
                        catch (Exception)
                        {
                            // A part that does not parse as a decimal, such as an empty one, gets
                            // def_ret as its value.
                            num = def_ret;
                        }
                    }
                    // At the decimal point, the integer part is kept in num2, the digit start
                    // moves past the '.', and str_num_dec = 1 marks a pending fraction. The break
                    // only leaves the loop over end, so scanning goes on.
                    if (ch == '.')
                    {
                        num2 = num;
                        sum = idx + 1;
                        app.str_num_dec = 1;
                        break;
                    }
                    // With a fraction pending, the result is split across the fields. Example:
                    // "12.34;" returns 12 with str_num_dec 34 and str_num_car 100, since the radix
                    // 10 is multiplied once more for the second fraction digit. A fraction of 0
                    // leaves str_num_dec at 0, the same as no fraction.
                    if (app.str_num_dec != 0)
                    {
                        app.str_num_dec = num;
                        num = num2;
                        num2 = app.str_num_car;
                        for (int kk = sum + 1; kk < idx; ++kk)
                        {
                            num2 *= app.str_num_car;
                        }
                        app.str_num_car = num2;
                    }
                    // str_num_idx points just past the terminator, so the caller can go on reading
                    // from there.
                    app.str_num_idx = idx + 1;
                    app.str_end_cod = ch;

                    return num;
                }
            }
        }
        // Reached when the string ends before any terminator. def_ret is returned, str_end_cod
        // stays 0 and str_num_idx keeps its old value.
        return def_ret;
    }

    //  文字列表示
    private void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold)
    {
        // lim is the mode passed to drawString_sub for bold styles 2 to 6. It is 4 by default and
        // 8 for style 2, and centred calls set bit 0 on it.
        int lim = 4;

        // With scr_msg_wait 4, nothing is drawn or recorded.
        if (app.scr_msg_wait == 4)
        {
            return;
        }

        //  メッセージ画面で文字表示リクエストが来たら記録する
        if (app.scr_msg_shop_msg_flg == 0)
        {
            if (app.scr_msg_wait != 2)
            {
                // Recording stops once scr_keep_msg_idx2 runs past the last line of now_scr_msg.
                if (app.scr_keep_msg_idx2 < app.now_scr_msg.Length)
                {
                    // scr_keep_msg_line counts the characters drawn into this line so far, and
                    // now_scr_msg holds the stored text. Text is appended only once the count has
                    // reached the stored length, so text redrawn from the start is not stored
                    // twice. Example: with "ab" stored and a count of 0, drawing "ab" appends
                    // nothing and sets the count to 2; drawing "c" then gives "abc" and a count of
                    // 3.
                    if (app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length)
                    {
                        app.now_scr_msg[app.scr_keep_msg_idx2] += str;
                    }
                    app.scr_keep_msg_line[app.scr_keep_msg_idx2] += (short)str.Length;
                }
            }
        }

        // During a voice request, the default colour 0 becomes entry 15 of col_tbl. This also
        // keeps the white branch below from being taken.
        if (app.scr_voice_req_flg != 0 && col == 0)
        {
            col = 15;
        }
        // With scr_msg_wait 2, colour 0 is drawn pure white instead of col_tbl[0].
        if (app.scr_msg_wait == 2 && col == 0)
        {
            __setColor(app, 0xffffff);
        }
        else
        {
            // A col outside col_tbl throws and falls back to entry 0.
            try
            {
                __setColor(app, (int)col_tbl[col]);
            }
            catch (Exception)
            {
                __setColor(app, (int)col_tbl[0]);
            }
        }

        // bold selects the style: 0 is plain text, 2 to 6 is outlined text with the lim mode, and
        // any other value uses drawString_sub with mode 2, or 3 when centred.
        if( bold == 0 ) {
            if(cen != 0){
                drawStringCenter(str, x, y);
            } else {
                _drawString(str, x, y);
            }
        } else if(bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6) {
            // Style 2 overrides the colour with yellow, sets a shadow colour of 0 and switches to
            // mode 8. Style 5 only forces yellow.
            if(bold == 2){
                //  文字色
                __setColor( app, 0xffff00 );
                setShadowColor( app, 0 );
                lim = 8;
            } else if(bold == 5){
                //  文字色
                __setColor( app, 0xffff00 );
            }

            // Styles 3 to 6 get an outline colour of 0. Only style 2 reaches the last branch and
            // gets 0xff6704.
            if(bold == 3){
                setHutiColor( app, 0 );
            } else if(bold == 4 || bold == 5 || bold == 6) {
				setHutiColor(app, 0);
			} else {
                setHutiColor( app, 0xff6704 );
            }

            // Example: centred style 2 passes 8|1 = 9, and centred style 3 passes 4|1 = 5.
            if(cen != 0){
                drawString_sub(app, str, x, y, (lim|1) );
            } else {
                drawString_sub(app, str, x, y, lim);
            }
        }else{
            if(cen != 0){
                drawString_sub( app, str, x, y, 3 );
            } else {
                drawString_sub( app, str, x, y, 2 );
            }
        }
    }

    //  ゲームで使うキャラクターの制御

    //  現在キャラクター生成データには
    //  システムで使う制御情報が入っている
    //  ->ゲーム中から呼び出される

    //  キャラクター生成(通常
    private void char_make_ctrl(GameLib app)
    {
        // Brings gchr slots 0 to makFlgCnt-1 in line with makFlgIdx, where a non-zero entry is the
        // script offset of that character's 16-byte block and 0 means no block. An active
        // character whose entry is 0 is removed, and an inactive one with an entry is built. The
        // other combinations are left as they are.
        app.eveChrCnt = app.makFlgCnt;
        {
            int make, i;

            for (i = 0; i < app.eveChrCnt; ++i)
            {
                make = app.makFlgIdx[i];

                // Bit 0 of gchr_flg marks a slot in use.
                if( (app.gchr_flg[ i ] & 1) != 0 ) {
                    //  キャラクター生成データの判定が偽のとき
                    if (make == 0)
                    {
                        //  不使用
                        app.gchr_flg[i] &= 0;
                        //  図面から通行禁止領域を外す
                        set_hit_atr( app, app.gchr_old_x[ i ], app.gchr_old_y[ i ], app.gchr_atr_size_x[ i ], app.gchr_atr_size_y[ i ], false );
                        // The slot is freed by zeroing all its flag bits, and its blocking area is
                        // cleared at gchr_old_x/y with the character's area size. The map is then
                        // marked as changed.
                        app.map_rewrite_flg = 1; //  マップの一部が変更になった
                        // Type 12 characters also have their mini-map mark cleared (mode 1), and a
                        // character with move type 5 also calls kotei_flo_free.
                        if(app.gchr_char_type[i] == 12) {
                            mini_map_point_set( app, app.gchr_x[ i ], app.gchr_y[ i ], app.gchr_atr_size_x[ i ], app.gchr_atr_size_y[ i ], 1 );
                        }

                        if( app.gchr_move_type[ i ] == 5 ) {
						    kotei_flo_free( app, (short)i );
                        }
                    }
                } else {
                    //  キャラクター生成データの判定が真のとき
                    if (make != 0)
                    {
                        //  キャラクター作成
                        sbyte dat = (sbyte)get_byte_code(app, make + 3);
                        // The fields come from the block at make in this order: bytes 4 and 5,
                        // then 1 and 2, the two nibbles of byte 3, bytes 6 to 12, then 14 before
                        // 13, and 15. The nibble masks keep each value in 0..15 even when byte 3
                        // is negative as an sbyte: 0xA3 gives 10 and 3.
                        gchr_Chara(app,
                                i,
                                (short)get_byte_code(app, make + 4),
                                (short)get_byte_code(app, make + 5),
                                (sbyte)get_byte_code(app, make + 1),
                                (sbyte)get_byte_code(app, make + 2),
                                (sbyte)(((dat >> 4) & 0x0f)),
                                (sbyte)(((dat >> 0) & 0x0f)),
                                (short)get_byte_code(app, make + 6),
                                (short)get_byte_code(app, make + 7),
                                (short)get_byte_code(app, make + 8),
                                (short)get_byte_code(app, make + 9),
                                (short)get_byte_code(app, make + 10),
                                (sbyte)get_byte_code(app, make + 11),
                                (sbyte)get_byte_code(app, make + 12),
                                (sbyte)get_byte_code(app, make + 14),
                                (short)get_byte_code(app, make + 13),
                                (sbyte)get_byte_code(app, make + 15));
                    }
                }
            }
        }
        // con_mst_flg is cleared on every call, whether or not any character changed.
        app.con_mst_flg = 0;

        //  キャラクター作成(ワープ・モンスター・オブジェクト)
        if (app.eveChrCnt > 0)
        {
            // The warp, monster and object passes run only when makFlgCnt is above 0, and always
            // in this order.
            worp_make_ctrl(app);
            sub_mst_make_ctrl(app);
            sub_obj_make_ctrl(app);
        }

    }

    /// <summary>
    /// Places and removes warp points. Slots below makWorpCnt follow makWorpIdx the same way
    /// characters do, and the map's own warps from map_worp are written once after them.
    /// worp_chr_cnt ends as the sum of both counts.
    /// </summary>
    private void worp_make_ctrl(GameLib app)
    {

        //  キャラクター生成データが変更になっているとき
        app.worp_chr_cnt = app.makWorpCnt;

        int make;
        int wk1, wk2;
        int idx = 0;
        for (; idx < app.worp_chr_cnt; ++idx)
        {
            make = app.makWorpIdx[idx];

            // ワールドマップ移動データが配置されている
            if (app.worp_flg[idx] != 0)
            {
                // A placed warp whose block offset is now 0 is cleared and its mini-map mark is
                // removed. The map is marked as changed only if the warp had an image.
                if (make == 0)
                {
                    app.worp_flg[idx] = 0;
                    mini_map_point_set(app, app.worp_x[idx], app.worp_y[idx], app.worp_atr_size_x[idx], app.worp_atr_size_y[idx], 1);
                    if (app.worp_image_num[idx] != 0)
                    {
                        app.map_rewrite_flg = 1;
                    }
                }
            }
            else
            {
                // ワールドマップ移動データが配置されていない
                if (make != 0)
                {
                    //  ワールドマップ移動データを配置

                    int baseX = get_byte_code(app, make + 4); // x座標
                    int baseY = get_byte_code(app, make + 5); // y座標
                    // Bytes 4 and 5 are the cell position and are scaled by 60. The height comes
                    // from the low 4 bits of map_dat_height at that cell.
                    app.worp_flg[idx] = 1;
                    app.worp_x[idx] = (short)(baseX * 60);
                    app.worp_y[idx] = (short)(baseY * 60);
                    app.worp_image_num[idx] = (sbyte)get_byte_code(app, make + 1);
                    app.worp_muki[idx] = (sbyte)get_byte_code(app, make + 2);
                    app.worp_height[idx] = (sbyte)(app.map_dat_height[baseX][baseY] & 0x0f);

                    // A size above 50 means (size - 50) cells plus a half-cell shift of 30 in the
                    // position. Example: byte 6 = 53 gives a width of 180 and moves x by 30, while
                    // byte 6 = 3 gives the same width with no shift.
                    if (get_byte_code(app, make + 6) > 50)
                    {
                        app.worp_atr_size_x[idx] = (short)((get_byte_code(app, make + 6) - 50) * 60);
                        app.worp_x[idx] += 30;
                    }
                    else
                    {
                        app.worp_atr_size_x[idx] = (short)(get_byte_code(app, make + 6) * 60);
                    }
                    if (get_byte_code(app, make + 7) > 50)
                    {
                        app.worp_atr_size_y[idx] = (short)((get_byte_code(app, make + 7) - 50) * 60);
                        app.worp_y[idx] += 30;
                    }
                    else
                    {
                        app.worp_atr_size_y[idx] = (short)(get_byte_code(app, make + 7) * 60);
                    }

                    // The fine offsets in bytes 12 and 13 are rounded down to a multiple of 15 and
                    // clamped at 0. Example: byte 8 = 4 and byte 12 = 37 give worp_para[idx][0] =
                    // 240 + 30 = 270.
                    wk1 = (get_byte_code(app, make + 12) / 15) * 15;
                    wk2 = (get_byte_code(app, make + 13) / 15) * 15;
                    if (wk1 < 0)
                    {
                        wk1 = 0;
                    }
                    if (wk2 < 0)
                    {
                        wk2 = 0;
                    }
                    app.worp_para[idx][0] = (get_byte_code(app, make + 8) * 60) + wk1;
                    app.worp_para[idx][1] = (get_byte_code(app, make + 9) * 60) + wk2;
                    app.worp_para[idx][2] = (sbyte)get_byte_code(app, make + 10);
                    app.worp_para[idx][3] = (sbyte)get_byte_code(app, make + 11);
                    // worp_para_cnt is 3 when byte 11 equals the value shown, and 4 otherwise.
                    if(app.worp_para[idx][3] == -49){  // 0xcf
                        app.worp_para_cnt[idx] = 3;
                    } else {
                        app.worp_para_cnt[idx] = 4;
                    }
                    app.worp_map_name[idx] = (sbyte)get_byte_code(app, make + 14);
                    app.worp_bit_num[idx] = (sbyte)get_byte_code(app, make + 15);

                    // Only warps with a non-zero bit number get a mini-map mark (mode 2).
                    if (app.worp_bit_num[idx] != 0)
                    {
                        mini_map_point_set(app, app.worp_x[idx], app.worp_y[idx], app.worp_atr_size_x[idx], app.worp_atr_size_y[idx], 2);
                    }

                    // Script warps get a fixed target area of 60 by 60. Map warps take theirs from
                    // map_worp below.
                    app.worp_target_atr_size_x[idx] = 60;
                    app.worp_target_atr_size_y[idx] = 60;
                }
            }
        }

        // map_worp_make_flg makes this a one-time step. Later calls skip it but still add
        // map_worp_cnt to the count, so the map warps remain in the slots from the first write.
        if (app.map_worp_make_flg == 0)
        {
            // マップにワールドマップ移動データを設定
            make = app.worp_chr_cnt;
            for (idx = 0; idx < app.map_worp_cnt; ++idx)
            {
                app.worp_flg[make] = 8;
                // Positions use only the low byte of each entry, scaled by map_cel_size, and sizes
                // scale entries 3 and 4 by 60. These slots get flag 8, whereas script warps get 1.
                app.worp_x[make] = (short)((app.map_worp[idx][0] & 0xff) * app.map_cel_size);
                app.worp_y[make] = (short)((app.map_worp[idx][1] & 0xff) * app.map_cel_size);
                app.worp_image_num[make] = 0;
                app.worp_muki[make] = app.map_worp[idx][2];
                app.worp_height[make] = app.map_worp[idx][5];
                app.worp_atr_size_x[make] = (short)(app.map_worp[idx][3] * 60);
                app.worp_atr_size_y[make] = (short)(app.map_worp[idx][4] * 60);
                // The destination is offset by half of the target area beyond its first cell,
                // clamped at 0. Example: entry 9 = 3 gives (2*60)/2 = 60, and entry 9 = 0 gives
                // -30, which is clamped to 0.
                wk1 = ((app.map_worp[idx][9] - 1) * 60) / 2;
                wk2 = ((app.map_worp[idx][10] - 1) * 60) / 2;
                if (wk1 < 0)
                {
                    wk1 = 0;
                }
                if (wk2 < 0)
                {
                    wk2 = 0;
                }

                app.worp_para[make][0] = (app.map_worp[idx][6] & 0xff) * app.map_cel_size + wk1;
                app.worp_para[make][1] = (app.map_worp[idx][7] & 0xff) * app.map_cel_size + wk2;
                app.worp_para[make][2] = app.map_worp[idx][2];
                app.worp_para_cnt[make] = 3;
                app.worp_map_name[make] = 0;
                app.worp_bit_num[make] = 0;
                app.worp_target_atr_size_x[make] = (short)(app.map_worp[idx][9] * 60);
                app.worp_target_atr_size_y[make] = (short)(app.map_worp[idx][10] * 60);

                mini_map_point_set(app, app.worp_x[make], app.worp_y[make], app.worp_atr_size_x[make], app.worp_atr_size_y[make], 2);

                ++make;
            }
            app.map_worp_make_flg = 1;
        }

        // The map warps are added to the count on every call, so worp_chr_cnt covers both groups.
        app.worp_chr_cnt += app.map_worp_cnt;
    }

    /// <summary>
    /// Works like the character pass, but for monster slots starting at mst_chr_idx. A removed slot
    /// is not zeroed: it is marked with gchr_flg 17, gchr_flg2 2 and type 2, and bit 1 of gchr_flg2
    /// is what allows it to be rebuilt later.
    /// </summary>
    private void sub_mst_make_ctrl(GameLib app)
    {
        //  キャラクター生成データが変更になっているとき
        app.mst_chr_cnt = app.makMstCnt;

        int make;
        int i;
        int cs_num;
        for (i = 0; i < app.mst_chr_cnt; ++i)
        {
            make = app.makMstIdx[i];

            cs_num = i + app.mst_chr_idx;
            // An active slot that is not marked as removed is removed when its offset is 0. Any
            // other slot is rebuilt when it has an offset and bit 1 of gchr_flg2 is set. A slot
            // with neither bit 0 of gchr_flg nor bit 1 of gchr_flg2 set is never touched here.
            if ((app.gchr_flg[cs_num] & 1) != 0 && (app.gchr_flg2[cs_num] & 2) == 0)
            {
                //  キャラクター生成データの判定が偽のとき
                if (make == 0)
                {
                    //  不使用
                    app.gchr_flg[cs_num] = 17;
                    // 17 keeps bit 0 of gchr_flg set, so on the next call the slot fails the first
                    // test through its gchr_flg2 bit and goes to the rebuild branch.
                    app.gchr_flg2[cs_num] = 2;
                    app.gchr_char_type[cs_num] = 2;
                    app.map_rewrite_flg = 1;    //  マップの一部が変更になった
                }
            }
            else
            {
                //  キャラクター生成データの判定が真のとき
                if (make != 0 && (app.gchr_flg2[cs_num] & 2) != 0)
                {
                    //  キャラクター作成
                    app.gchr_flg[cs_num] = 0;
                    // Both flag words are cleared before building. The last three arguments are
                    // fixed at 0, -1 and 0, whereas the character pass reads them from bytes 13 to
                    // 15.
                    app.gchr_flg2[cs_num] = 0;

                    sbyte dat = (sbyte)get_byte_code(app, make + 3);
                    gchr_Chara(app,
                            cs_num,
                            (short)get_byte_code(app, make + 4),
                            (short)get_byte_code(app, make + 5),
                            (sbyte)get_byte_code(app, make + 1),
                            (sbyte)get_byte_code(app, make + 2),
                            (sbyte)(((dat >> 4) & 0x0f)),
                            (sbyte)(((dat >> 0) & 0x0f)),
                            (short)get_byte_code(app, make + 6),
                            (short)get_byte_code(app, make + 7),
                            (short)get_byte_code(app, make + 8),
                            (short)get_byte_code(app, make + 9),
                            (short)get_byte_code(app, make + 10),
                            (sbyte)get_byte_code(app, make + 11),
                            (sbyte)get_byte_code(app, make + 12),
                            0,
                            -1,
                            0);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same steps as the monster pass, but for the object slots starting at obj_chr_idx
    /// and counted by makObjCnt.
    /// </summary>
    private void sub_obj_make_ctrl(GameLib app)
    {
        //  キャラクター生成データが変更になっているとき
        app.obj_chr_cnt = app.makObjCnt;

        int make;
        int i;
        int cs_num;
        for (i = 0; i < app.obj_chr_cnt; ++i)
        {
            make = app.makObjIdx[i];

            cs_num = i + app.obj_chr_idx;
            if ((app.gchr_flg[cs_num] & 1) != 0 && (app.gchr_flg2[cs_num] & 2) == 0)
            {
                //  キャラクター生成データの判定が偽のとき
                if (make == 0)
                {
                    //  不使用
                    app.gchr_flg[cs_num] = 17;
                    app.gchr_flg2[cs_num] = 2;
                    app.gchr_char_type[cs_num] = 2;
                    app.map_rewrite_flg = 1;    //  マップの一部が変更になった
                }
            }
            else
            {
                //  キャラクター生成データの判定が真のとき
                if (make != 0 && (app.gchr_flg2[cs_num] & 2) != 0)
                {
                    //  キャラクター作成
                    app.gchr_flg[cs_num] = 0;
                    app.gchr_flg2[cs_num] = 0;

                    sbyte dat = (sbyte)get_byte_code(app, make + 3);
                    gchr_Chara(app,
                            cs_num,
                            (short)get_byte_code(app, make + 4),
                            (short)get_byte_code(app, make + 5),
                            (sbyte)get_byte_code(app, make + 1),
                            (sbyte)get_byte_code(app, make + 2),
                            (sbyte)(((dat >> 4) & 0x0f)),
                            (sbyte)(((dat >> 0) & 0x0f)),
                            (short)get_byte_code(app, make + 6),
                            (short)get_byte_code(app, make + 7),
                            (short)get_byte_code(app, make + 8),
                            (short)get_byte_code(app, make + 9),
                            (short)get_byte_code(app, make + 10),
                            (sbyte)get_byte_code(app, make + 11),
                            ((sbyte)get_byte_code(app, make + 12)),
                            0,
                            -1,
                            0);
                }
            }
        }
    }

    /***********************************
     * スクリプト関係
     */


    //  主人公とイベント人物が向き合っているとき
    //  ボタン入力時のスクリプト起動チェック
    private bool Scr_event_go_chk(GameLib app, short ev_num)
    {
        // Mode 0 both checks for the event and starts it.
        return (Scr_event_go_chk_sub(app, ev_num, 0));
    }

    //  mode=0 通常チェック
    private bool Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
    {

        // Looks up the talk/touch block for character ev_num and returns true when it names a
        // script that may run now; with mode 0 it also starts that script. Other modes only check,
        // but scr_hensu 2, 10, 294 and 295, and makParCnt for script 4, are still written.
        bool ret = false;

        int action_no;
        int scr_no;
        int scr_cnt;

        // No check is made while the character has bit 0x20000000 set, an event is already running
        // (scr_flg[36]), a script is pending in scr_hensu[3], or the character is of type 1.
        if ((app.gchr_flg[ev_num] & 0x20000000) == 0 && //  キャラクター制御が無い状態
                app.scr_flg[36] == 0 &&        //  イベント起動中ではない
                app.scr_hensu[3] == 0 &&       //  コマンド指定中ではない
                app.gchr_char_type[ev_num] != 1)
        {
            // Before the scan, scr_hensu[2] is set to the list position held in scr_hensu[15],
            // scr_hensu[10] to the low byte of ev_num, and 294/295 to the player's target
            // position.
            app.scr_hensu[2] = app.scr_hensu[15];
            app.scr_hensu[10] = (short)(ev_num & 0xff);
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
            scr_no = -1;

            // base テーブルの1番指定する際に、makflg も 1番指定する
            action_no = scr_action_chk_sub(app, app.scr_hensu[2], tbl_make_base[1], tbl_make_makFlg[1], mode);

            // scr_no is still -1 at this point, so a script runs only when the scan returns a
            // block offset. The script number is then the byte after the start of that block.
            if (action_no >= 0 || scr_no != -1)
            {
                if (scr_no == -1)
                {
                    //  自動指定の場合
                    scr_no = get_byte_code(app, action_no + 1);
                }

                // A script number of 0 means the block starts nothing.
                if (scr_no != 0)
                {
                    scr_cnt = 1;

                    // Script 22 runs only when eve_msg_go_chk returns true.
                    if (scr_no == 22 && !eve_msg_go_chk(app))
                    {
                        scr_cnt = 0;
                    }

                    if (scr_cnt == 1)
                    {
                        // Script 4 clears makParCnt unless a party is being set. This happens
                        // before the mode test, so check-only calls do it too.
                        if (scr_no == 4 && app.set_par_flg == 0)     //  パーティ指定中ではない
                        {
                            app.makParCnt = 0;
                        }
                        // Starting the event clears the movement key, records the character, puts
                        // the script number in scr_hensu[3], sets scr_hensu[0] to 2 and raises
                        // scr_flg[36]. Those last values make the entry test above fail until they
                        // are reset.
                        if (mode == 0)
                        {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)scr_no;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[36] = 1;     //  イベント起動
                        }
                        ret = true;
                    }
                }
            }
        }
        return ret;
    }

    //  主人公の行動を制御し、スクリプトを動かす
    private bool Scr_lock_chk(GameLib app)
    {
        // Returns true while input must be held. A pending NPC event holds input until
        // player_walk_end_flg reaches 7, the value chr_mov_ctrl writes when a player's scripted
        // walk ends.
        if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7)
        {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            return true;
        }

        // Message wait 3 without mov_next_chk frees input even though the wait is non-zero. This
        // test must come before the general one below, which would otherwise hold input.
        if (app.scr_msg_wait == 3 && app.mov_next_chk == false)
        {
            return false;
        }

        //イベント起動中もしくはキャラクター制御中
        if (app.scr_flg[36] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 ||
            app.scr_msg_idx != -1 || app.scr_msg_wait != 0) //  メッセージ表示制御中
        {
            // SYS_KEY_BUTTON_ON is set in sys_window_flg while input is held, but cleared again
            // for message wait 2. The false returns leave the bit as it was.
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            if (app.scr_msg_wait == 2)
            {
                shared_data.sys_window_flg &= ~SYS_KEY_BUTTON_ON;
            }
            return true;
        }
        return false;
    }

    //  キャラクターの移動制御
    private bool chr_mov_ctrl(GameLib app, int idx)
    {
        // Runs the movement script at idx, reading commands until one starts a step. chr_mov_flg
        // is 0 when idle, 2 when ready to read, and 1 while a step runs; during a step this method
        // does nothing until chr_mov_code_get sets 2 again. Returns true only when the end byte is
        // reached with the mover at its goal.
        bool plyend = false;
        sbyte i;
        // On the first call the player is the mover, with a speed of 60 / cel_move_cnt, a distance
        // of one 60-unit cell and an unset goal (-1). Bit 0x40000 marks the mover.
        if (app.chr_mov_flg == 0)
        {
            app.chr_mov_ply = 0;
            app.chr_mov_idx = 0;
            app.chr_mov_flg = 2;
            app.chr_mov_num = (sbyte)app.plyIdx;
            app.chr_mov_spd = (sbyte)(60 / cel_move_cnt);
            app.chr_mov_dis = 60;
            app.gchr_flg[app.chr_mov_num] |= 0x40000;
            app.chr_mov_y = app.chr_mov_x = -1;
        }
        if (app.chr_mov_flg == 2)
        {
            bool flg = true;
            while (flg)
            {
                // Commands are signed bytes at idx + chr_mov_idx. The values -128 to -121 are
                // control codes, and every other value becomes the step code chr_mov_cod.
                i = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
                switch (i)
                {
                    // -128 ends the script once the mover has reached its gchr_object position.
                    // Otherwise it marks the map as changed and leaves chr_mov_idx on this byte,
                    // so the next call tests again.
                    case (sbyte)-128:
                        //  到着したかどうか
                        if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] && app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num])
                        {
                            if (app.chr_mov_ply != 0)
                            {   //  主人公
                                app.player_walk_end_flg = 7;
                            }
                            // -262337 is ~0x400C0, which clears the mover bit 0x40000 together
                            // with bits 0x80 and 0x40.
                            app.gchr_flg[app.chr_mov_num] &= -262337;
                            app.chr_mov_flg = 0;
                            plyend = true;
                        }
                        else
                        {
                            app.map_rewrite_flg = 1;
                        }
                        flg = false;
                        continue;
                    // -127 makes the character index in the next byte the mover. The old mover
                    // loses 0x40000 and the fix bits, the new one gets 0x40000, and the loop reads
                    // the next command in the same call.
                    case (sbyte)-127:
                        //  対象指定
                        app.gchr_flg[app.chr_mov_num] &= -262337;
                        app.chr_mov_idx++;
                        app.chr_mov_num = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
                        app.gchr_flg[app.chr_mov_num] |= 0x40000;
                        app.chr_mov_idx++;
                        continue;
                    // (256 | 128) & 0xc0 is 128, so only bit 0x80 is set.
                    case (sbyte)-126:
                        //  キャラクター固定
                        app.gchr_flg[app.chr_mov_num] |= ((int)(256 | 128)) & 0xc0;
                        app.chr_mov_idx++;
                        continue;
                    // -193 is ~0xC0, which clears bits 0x40 and 0x80.
                    case (sbyte)-125:
                        //  キャラクター固定解除
                        app.gchr_flg[app.chr_mov_num] &= -193;
                        app.chr_mov_idx++;
                        continue;
                    // -123 turns the mover, in a way that depends on the script in scr_hensu[3].
                    // For KEY_DIR_13, gchr_muki[1] and scr_flg[KEY_DIR_25] take the mover's
                    // facing, and world_ride_pos_set gets 0, 2 and that facing.
                    case (sbyte)-123:
                        if (app.scr_hensu[3] == KEY_DIR_13)
                        {
                            app.gchr_muki[1] = app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.chr_mov_num];
                            world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
                        }
                        else if (app.scr_hensu[3] == KEY_DIR_27)
                        {
                            app.gchr_muki[app.chr_mov_num] = 2;
                            // The mover faces 2. When the low 4 bits of sys_save[24] are non-zero
                            // the speed doubles, and the player's position is saved before the
                            // move.
                            if ((app.sys_save[24] & 0x0f) != 0)
                            {
                                app.chr_mov_spd = (sbyte)(60 / cel_move_cnt * 2);
                            }
                            //  主人公の移動前座標を保存する
                            app.ply_old_x = app.gchr_x[app.plyIdx];
                            app.ply_old_y = app.gchr_y[app.plyIdx];
                        }
                        else
                        {
                            // Otherwise, if the mover's facing differs from its move direction, it
                            // takes a new facing from move_muki_get using the player's position
                            // and character 1's. Character 1's gchr_object position becomes the
                            // goal.
                            int play_num = 1;
                            if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num])
                            {
                                app.gchr_muki[app.chr_mov_num] = move_muki_get(app,
                                                                            app.gchr_x[app.plyIdx],
                                                                            app.gchr_y[app.plyIdx],
                                                                            app.gchr_x[play_num],
                                                                            app.gchr_y[play_num]);
                            }
                            app.chr_mov_x = app.gchr_object_x[play_num];
                            app.chr_mov_y = app.gchr_object_y[play_num];
                        }

                        // Each turning command ends this call's reading with a one-cell step in
                        // the new facing, which then waits for chr_mov_code_get. The KEY_DIR_13
                        // and KEY_DIR_27 branches leave the goal as it was, -1 after a fresh
                        // start, and chr_mov_code_get ends a step with a -1 goal at its first
                        // check.
                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                        app.map_rewrite_flg = 1;  //  マップの一部が変更になった
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx++;
                        flg = false;
                        continue;
                    case (sbyte)-122:
                    case (sbyte)-121:
                        // For KEY_DIR_15 and KEY_DIR_26, the facing is copied into a gchr_muki
                        // entry and an scr_flg entry and passed to world_ride_pos_set. KEY_DIR_26
                        // uses slot 3 and argument 2; KEY_DIR_15 uses slot 2 and argument 1.
                        if (app.scr_hensu[3] == KEY_DIR_15 || app.scr_hensu[3] == KEY_DIR_26)
                        {
                            if (app.scr_hensu[3] == KEY_DIR_26)
                            {
                                app.gchr_muki[3] = app.scr_flg[KEY_DIR_17] = app.gchr_muki[app.chr_mov_num];
                                world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
                            }
                            else
                            {
                                app.gchr_muki[2] = app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.chr_mov_num];
                                world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
                            }
                        }
                        else
                        {
                            //  対象物の向きを合わせる必要があるとき
                            int target_map_name = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num], app.gchr_move_muki[app.chr_mov_num], SYS_KEY_BUTTON_ON);
                            // Otherwise talk_chk gives the index of the target in front of the
                            // mover. If the mover's facing differs from its move direction, it
                            // turns using move_muki_get with the player's and the target's
                            // positions.
                            if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num])
                            {
                                app.gchr_muki[app.chr_mov_num] = move_muki_get(app,
                                                                            app.gchr_x[app.plyIdx],
                                                                            app.gchr_y[app.plyIdx],
                                                                            app.gchr_x[target_map_name],
                                                                            app.gchr_y[target_map_name]);
                            }

                            // The goal x centres the mover on the target: the target's x plus half
                            // the difference in width. The goal y is centred the same way for
                            // KEY_DIR_25, and is one cell (60) below the target otherwise.
                            app.chr_mov_x = (short)(app.gchr_object_x[target_map_name] + ((app.gchr_atr_size_x[target_map_name] - app.gchr_atr_size_x[app.chr_mov_num]) / 2));
                            if (app.scr_hensu[3] == KEY_DIR_25)
                            {
                                app.chr_mov_y = (short)(app.gchr_object_y[target_map_name] + ((app.gchr_atr_size_y[target_map_name] - app.gchr_atr_size_y[app.chr_mov_num]) / 2));
                            }
                            else
                            {
                                app.chr_mov_y = (short)(app.gchr_object_y[target_map_name] + 60);
                            }

                            int chk1;
                            int chk2;
                            chk1 = app.chr_mov_x - app.gchr_x[app.chr_mov_num];
                            chk2 = app.chr_mov_y - app.gchr_y[app.chr_mov_num];
                            if (chk1 < 0)
                            {
                                chk1 *= -1;
                            }
                            if (chk2 < 0)
                            {
                                chk2 *= -1;
                            }
                            // The mover faces along the axis with the larger distance to the goal,
                            // and ties go to the horizontal axis. The codes are 0 right, 1 up, 2
                            // left and 3 down. Example: dx -120 and dy 60 give facing 2. When the
                            // goal equals the position, the facing is kept.
                            if (chk1 < chk2)
                            {
                                if (app.chr_mov_y < app.gchr_y[app.chr_mov_num])
                                {
                                    app.gchr_muki[app.chr_mov_num] = 1;
                                }
                                else if (app.chr_mov_y > app.gchr_y[app.chr_mov_num])
                                {
                                    app.gchr_muki[app.chr_mov_num] = 3;
                                }
                            }
                            else
                            {
                                if (app.chr_mov_x < app.gchr_x[app.chr_mov_num])
                                {
                                    app.gchr_muki[app.chr_mov_num] = 2;
                                }
                                else if (app.chr_mov_x > app.gchr_x[app.chr_mov_num])
                                {
                                    app.gchr_muki[app.chr_mov_num] = 0;
                                }
                            }
                        }

                        app.chr_mov_dis = 60;
                        app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                        app.map_rewrite_flg = 1;  //  マップの一部が変更になった
                        app.chr_mov_ply = 1;
                        app.chr_mov_flg = 1;
                        app.chr_mov_idx++;
                        flg = false;
                        continue;
                    // -124 stops scrolling at the current view, doubles the speed and sets a
                    // distance that carries the mover toward the screen edge in its last
                    // direction.
                    case (sbyte)-124:
                        //  画面をこの状態でスクロール停止する
                        app.scr_flg[13] = 1;
                        app.view_x = app.view_object_x = app.scr_x;
                        app.view_y = app.view_object_y = app.scr_y;
                        app.chr_mov_spd = (sbyte)(60 / cel_move_cnt * 2);

                        // Example for right: screen_width 480, scr_x 0 and gchr_x 300 give ((480 +
                        // 59) / 60) * 60 = 480, so the distance is 180. For up and left, the
                        // distance is the gap to the screen edge plus 60.
                        switch (app.chr_mov_cod)
                        {
                            case 0:
                                //  右
                                app.chr_mov_dis = (short)(app.scr_x + ((short)((screen_width + 59) / 60) * 60) - app.gchr_x[app.chr_mov_num]);
                                break;
                            case 1:
                                //  上
                                app.chr_mov_dis = (short)((app.gchr_y[app.chr_mov_num] - app.scr_y) + 60);
                                break;
                            case 2:
                                //  左
                                app.chr_mov_dis = (short)((app.gchr_x[app.chr_mov_num] - app.scr_x) + 60);
                                break;
                            case 3:
                                //  下
                                app.chr_mov_dis = (short)(app.scr_y + ((short)((screen_height + 59) / 60) * 60) - app.gchr_y[app.chr_mov_num]);
                                break;
                        }
                        // The step keeps the previous chr_mov_cod as its direction and falls
                        // through to the common set-up below.
                        i = app.chr_mov_cod;
                        break;
                }
                // Common set-up for -124 and for plain bytes: the byte becomes chr_mov_cod, the
                // step starts and the index moves on. chr_mov_dis is not changed here, so a plain
                // byte uses the distance left by the last command that set it.
                app.map_rewrite_flg = 1;  //  マップの一部が変更になった
                // chr_mov_ply records that the player moved, and the end byte turns that into
                // player_walk_end_flg 7.
                if (app.chr_mov_num == app.plyIdx)
                {
                    app.chr_mov_ply = 1;
                }
                app.chr_mov_cod = i;
                app.chr_mov_flg = 1;
                app.chr_mov_idx++;
                flg = false;
            }
        }

        return plyend;
    }

    //  キャラクター移動制御チェック
    //  指定キャラクター移動終了チェック用関数
    private bool chr_mov_code_get(GameLib app, int num)
    {
        // Returns true when num is the mover of a running step, including on the call that
        // finishes that step.
        bool ret = false;
        if (app.chr_mov_flg == 1 && app.chr_mov_num == num)
        {
            //  移動停止の場合(座標指定)
            if (app.chr_mov_x == -1 || app.chr_mov_y == -1 || (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num]))
            {
                // Setting chr_mov_flg to 2 lets the next chr_mov_ctrl call read the next command.
                // A goal of -1 ends the step at once; otherwise the step ends when gchr_x/y equal
                // the goal.
                app.chr_mov_flg = 2;
            }
            ret = true;
        }
        return ret;
    }
}
