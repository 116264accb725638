public partial class gameSystem {
    /// <summary>
    /// Static, so one value is shared by every gameSystem instance; gchr_init puts it back to -1.
    /// </summary>
    private static int gchr_rinsetu_idx = -1;
    // BGM of maps 1-17 (map - 1); map 17, where the clear data starts, plays the field's.
    private short[] map_bgm_tbl = new short[] { 0, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 };
    /// <summary>
    /// Rows are picked by img_no in draw_kazu_img_sub. Column 0 is the scale percentage used for
    /// both axes, and column 1 is how far psX moves left after each digit. For example, row 4 draws
    /// each digit at 25% and steps 25 pixels left.
    /// </summary>
    private int[,] num_size_tbl = new int[,] { { 13, 13, 0 }, { 14, 14, 0 }, { 13, 14, 0 }, { 13, 13, 0 }, { 25, 25, 0 }, { 48, 48, 0 }, { 48, 48, 0 }, { 48, 48, 0 }, { 13, 13, 0 } };
    /// <summary>
    /// Packed 32-bit colour values, written as unsigned literals and cast through unchecked so they
    /// fit in int. draw_kazu_img_sub indexes this by its col argument and passes the entry to
    /// draw_ptn_sub_rgb as the rgb argument.
    /// </summary>
    private int[] ptn_col_tbl = unchecked(new int[] { (int)4294967295, (int)4294901888, (int)4278255360, (int)4278190335, (int)4286543103, (int)4294902015, (int)4278255615, (int)4294967040 });
    /// <summary>
    /// Used instead of num_size_tbl, for column 0 only, when a digit is drawn with a colour (col
    /// not 0). The step width still comes from num_size_tbl.
    /// </summary>
    private int[,] num_size_tbl2 = new int[,] { { 13, 13, 0 }, { 14, 14, 0 }, { 13, 14, 0 }, { 13, 13, 0 }, { 25, 25, 0 }, { 48, 48, 0 }, { 48, 48, 0 }, { 48, 48, 0 }, { 13, 13, 0 } };
    /// <summary>
    /// Full-width digit glyphs, indexed by digit value, used by the mode-1 text paths when
    /// gameSystem.japan is true.
    /// </summary>
    private string[] num_str_large = new string[] { "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };
    /// <summary>
    /// Counterpart of num_str_large, used by the same paths when gameSystem.japan is false.
    /// </summary>
    private string[] e_num_str_large = new string[] { "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };
    /*********************************************/
    /*  graphic sub functions                    */
    /*********************************************/
    private void draw_ptn_sub_rgb(gameSystem.GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb) {
        // Only image type 1 is drawn. The type is looked up through all_idx, which maps the
        // pattern to its image.
        if (app.img_type_tbl[(int)app.all_idx[ptn]] == 1) {
            // all_ptn holds four entries per pattern, so pattern ptn starts at ptn * 4. All four
            // are passed to the sprite request unchanged.
            int base_idx = ptn * 4;
            int rotate = 0;
            int col = 0;
            int alp = 100;
            // trans_mode 1 to 3 pick a rotation. Modes 4 to 7 also set the shared mirror flag,
            // with rotations 0, 90, 180 and 270. Any other value draws unrotated.
            switch (app.trans_mode) {
            case 1:
                rotate = 90;
                break;
            case 2:
                rotate = 180;
                break;
            case 3:
                rotate = 270;
                break;
            case 4:
                this.shared_data.sprite_hanten_flg = 1;
                break;
            case 5:
                this.shared_data.sprite_hanten_flg = 1;
                rotate = 90;
                break;
            case 6:
                this.shared_data.sprite_hanten_flg = 1;
                rotate = 180;
                break;
            case 7:
                this.shared_data.sprite_hanten_flg = 1;
                rotate = 270;
                break;
            default:
                break;
            }
            // alpha_flg 2 and 4 choose a col value, while 1 and 5 replace the default alpha of
            // 100. Mode 5 uses the current app.draw_req_alpha. Other values keep col 0 and alpha
            // 100.
            if (alpha_flg == 2) {
                col = 4096;
            } else if (alpha_flg == 1) {
                alp = gameSystem.KEY_DIR_ANA_ALL;
            } else if (alpha_flg == 4) {
                col = 8192;
            } else if (alpha_flg == 5) {
                alp = app.draw_req_alpha;
            }
            // Scales arrive as percentages and are turned into factors, so scalex 150 becomes
            // 1.5f.
            SprReqSubRGB(this.shared_data.all_img[(int)app.all_idx[ptn]], x, y,
                         app.all_ptn[base_idx], app.all_ptn[base_idx + 1], app.all_ptn[base_idx + 2], app.all_ptn[base_idx + 3],
                         0, 0, scalex / 100.0f, scaley / 100.0f, rotate, -1, col, alp, rgb);
            // The mirror flag lives in shared_data, so it is cleared right after the request.
            // Otherwise it would also mirror the next sprite drawn.
            this.shared_data.sprite_hanten_flg = 0;
        } else if (app.img_type_tbl[(int)app.all_idx[ptn]] == 2) {
        }
    }

    private void draw_ptn_center(gameSystem.GameLib app, int ptn, int x, int y, int scalex, int scaley,
                                 int alpha, int rgb_alpha) {
        int base_idx = ptn * 4;
        // The width is the low 16 bits of the pattern's third entry, scaled and halved, so the
        // given x becomes the sprite's horizontal centre. For example, width 40 at scalex 150
        // gives 40*150/100/2 = 30, and x moves 30 left.
        x -= (app.all_ptn[base_idx + 2] & 65535) * scalex / 100 / 2;
        draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
    }

    /*********************************************/
    /*  graphic functions                        */
    /*********************************************/
    private void draw_kazu(gameSystem.GameLib app, long data, int zketa, int psX, int psY) {
        // Plain white digits at img_no 0 size. It follows the same right-to-left and zero-padding
        // rules as draw_kazu_img_sub.
        draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
    }

    /// <summary>
    /// Draws the digits of data from right to left. psX is where the last digit goes, and each
    /// following digit is placed further left. The digit value itself is the pattern index, so
    /// patterns 0 to 9 must be the digit images.
    /// </summary>
    private void draw_kazu_img_sub(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size) {
        int calc;
        int alpha = 0;
        int ptn = 0;
        // The alpha value 5 is passed only on the uncoloured, table-sized path. The other paths
        // pass 0.
        if (app.draw_req_alpha != 100) {
            alpha = 5;
        }
        // The sign is dropped and no minus sign is drawn.
        if (data < 0) {
            data *= -1;
        }
        // This is a do-while, so 0 still draws one "0". zketa is a minimum digit count: for
        // example, data 7 with zketa 3 draws 7, then 0, then 0, giving "007". zketa 0 and 1 behave
        // the same.
        do {
            calc = (int)(data % 10);
            data /= 10;

            // With w_size 0 the scale and step come from the tables by img_no. Otherwise the
            // caller's scalex, scaley and step w_size are used.
            if (w_size == 0) {
                if (col == 0) {
                    draw_ptn_sub(app, ptn + calc, psX, psY, this.num_size_tbl[img_no, 0], this.num_size_tbl[img_no, 0], alpha);
                } else {
                    draw_ptn_sub_rgb(app, ptn + calc, psX, psY, this.num_size_tbl2[img_no, 0], this.num_size_tbl2[img_no, 0], 0, ptn_col_tbl[col]);
                }
                psX -= this.num_size_tbl[img_no, 1];
            } else {
                if (col == 0) {
                    draw_ptn_sub(app, ptn + calc, psX, psY, scalex, scaley, 0);
                } else {
                    draw_ptn_sub_rgb(app, ptn + calc, psX, psY, scalex, scaley, 0, ptn_col_tbl[col]);
                }
                psX -= w_size;
            }
            if (zketa != 0) {
                zketa -= 1;
            }
        } while (data != 0 || zketa != 0);
    }

    private void draw_kazu_img(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int col, int img_no) {
        // w_size 0 sends drawing through the table path, so the 100, 100 scale given here is not
        // used.
        draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
    }

    /// <summary>
    /// Text version of draw_kazu. Each digit is drawn as a string, advancing left by the width of
    /// "1". A leading minus is drawn after the last digit, one step further left. For example, -42
    /// draws "2" at psX, "4" at psX-w and "-" at psX-2w.
    /// </summary>
    private void draw_kazu_str(gameSystem.GameLib app, int data, int zketa, int psX, int psY) {
        int calc;
        int mgn = 0;

        if (data < 0) {
            mgn = 1;
            data *= -1;
        }
        var w = get_str_width("1");
        do {
            calc = data % 10;
            data /= 10;

            _drawString("" + calc, psX, psY);
            psX -= w;

            if (zketa != 0) {
                zketa -= 1;
            }
        } while (data != 0 || zketa != 0);
        if (mgn != 0) {
            _drawString("-", psX, psY);
        }
    }

    /// <summary>
    /// Returns the total advance that draw_kazu_str_sub will use for the digits of data, including
    /// zketa padding. The sign is not included. ofs of 0 or more gives a fixed step per digit. Mode
    /// 0 uses the width of "1", and any other mode adds each full-width glyph's own width.
    /// </summary>
    private int kazu_str_width_get(long data, int zketa, int mode, int ofs) {
        int calc;
        int width = 0;
        var w = get_str_width("1");
        do {
            // calc indexes the glyph tables, so data must not be negative here. draw_kazu_str_sub
            // makes it positive before calling.
            calc = (int)(data % 10);
            data /= 10;

            if (ofs >= 0) {
                width += ofs;
            } else if (mode == 0) {
                width += w;
            } else {
                if (gameSystem.japan) {
                    width += get_str_width(this.num_str_large[calc]);
                } else {
                    width += get_str_width(this.e_num_str_large[calc]);
                }
            }
            if (zketa != 0) {
                zketa -= 1;
            }
        } while (data != 0 || zketa != 0);
        return width;
    }

    /// <summary>
    /// mode 0 draws ASCII digits and 1 draws full-width glyphs. mode also indexes mgn, so it must
    /// be 0 or 1 when the value is negative. Bit 0 of type asks for centring on psX. spc_sml
    /// narrows only the mode-0 step based on "1".
    /// </summary>
    private void draw_kazu_str_sub(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs, int spc_sml = 0) {
        string[] mgn = new string[] { "-", "－" };
        int calc;
        int mgn_flg = 0;
        var w = get_str_width("1");
        if (spc_sml != 0) w -= spc_sml;

        // Outside Japanese mode, a fixed step at or above KEY_DIR_1 is tightened by 3 and the run
        // is shifted 4 pixels right.
        if (!gameSystem.japan && ofs >= gameSystem.KEY_DIR_1) {
            ofs -= 3;
            psX += 4;
        }

        if (data < 0) {
            mgn_flg = 1;
            data *= -1;
        }

        // Centring: psX is moved right by half the total width, then back by one step. The
        // rightmost digit starts there, and after n steps the leftmost digit lands at the original
        // psX minus half the width. In mode 1 the step taken off is the width of "０", not the
        // width of the actual last digit.
        if ((type & 1) != 0) {
            psX += kazu_str_width_get(data, zketa, mode, ofs) / 2;

            if (ofs >= 0) {
                psX -= ofs;
            } else if (mode == 0) {
                psX -= w;
            } else {
                if (gameSystem.japan) {
                    psX -= get_str_width(this.num_str_large[0]);
                } else {
                    psX -= get_str_width(this.e_num_str_large[0]);
                }
            }
            // Bit 0 is cleared so drawString_sub gets only the remaining type bits.
            type = type & ~1;
        }

        do {
            calc = (int)(data % 10);
            data /= 10;

            if (mode == 0) {
                drawString_sub(app, "" + calc, psX, psY, type);
            } else {
                if (gameSystem.japan) {
                    drawString_sub(app, "" + this.num_str_large[calc], psX, psY, type);
                } else {
                    drawString_sub(app, "" + this.e_num_str_large[calc], psX, psY, type);
                }
            }
            if (ofs >= 0) {
                psX -= ofs;
            } else if (mode == 0) {
                psX -= w;
            } else {
                if (gameSystem.japan) {
                    psX -= get_str_width(this.num_str_large[calc]);
                } else {
                    psX -= get_str_width(this.e_num_str_large[calc]);
                }
            }
            if (zketa != 0) {
                zketa -= 1;
            }
        } while (data != 0 || zketa != 0);

        if (mgn_flg != 0) {
            // The minus sign is chosen by mode, half-width for 0 and full-width for 1. It sits one
            // step left of the highest digit, outside the centred width.
            drawString_sub(app, mgn[mode], psX, psY, type);
        }
    }

    /*********************************************/
    /*  variable subroutine                      */
    /*********************************************/
    private long get_game_time(gameSystem.GameLib app) {
        int calc;
        short[] time_tbl = new short[4];

        for (calc = 0; calc < 4; calc++) {
            // The stored time is kept as four 16-bit words at scr_hensu[280] to [283], with word 0
            // lowest.
            time_tbl[calc] = app.scr_hensu[280 + calc];
        }
        long time;
        // Each word is masked to 16 bits so that a negative short adds no sign bits before it is
        // shifted into place.
        long uw = time_tbl[0] & 65535;
        time = uw & 65535;
        uw = time_tbl[1];
        time |= (uw & 65535) << gameSystem.KEY_DIR_2;
        uw = time_tbl[2];
        time |= (uw & 65535) << gameSystem.KEY_DIR_18;
        uw = time_tbl[3];
        time |= (uw & 65535) << gameSystem.KEY_DIR_SHARP;
        return time;
    }

    private long now_get_game_time(gameSystem.GameLib app) {
        long time = get_game_time(app);
        // Adds the time passed since app.startGameTime to the saved total, giving the running play
        // time.
        time += currentTimeMillis() - app.startGameTime;

        // The cap works out to 3,599,999,000. That is below 4294967295, so the mask leaves it
        // unchanged, and any larger total is clamped to it.
        long limit = 3599999;
        limit *= 1000;
        limit &= 4294967295L;
        if (time >= limit) time = limit;
        return time;
    }

    /// <summary>
    /// Bits are numbered from 0: bit 13 is bit 5 of byte 1 in the region starting at sdat[idx]. len
    /// is the region's size in bytes, and a bit past its end is ignored.
    /// </summary>
    private void byte_bit_set(gameSystem.GameLib app, sbyte[] sdat, int idx, int len, int bit, int set) {
        int array_idx = 0;
        len -= 1;
        array_idx = bit / 8;
        bit = bit % 8;
        if (len < array_idx) return;
        if (set == 0) {
            sdat[idx + array_idx] &= (sbyte)~(1 << bit);
        } else {
            sdat[idx + array_idx] |= (sbyte)(1 << bit);
        }
    }

    /// <summary>
    /// Uses the same numbering and range rule as byte_bit_set. A bit past the end reads as 0.
    /// </summary>
    private int byte_bit_get(gameSystem.GameLib app, sbyte[] sdat, int idx, int len, int bit) {
        int array_idx = 0;
        len -= 1;
        array_idx = bit / 8;
        bit = bit % 8;
        if (len < array_idx) return 0;
        if ((sdat[idx + array_idx] & (1 << bit)) != 0) {
            return (1);
        }
        return 0;
    }

    private void sint_bit_set(gameSystem.GameLib app, short[] sdat, int idx, int len, int bit, int set) {
        int array_idx = 0;

        // Bit numbers here start at 1, unlike byte_bit_set. One is taken off before splitting into
        // a word index and a bit within the word, using KEY_DIR_2.
        bit -= 1;
        len -= 1;
        array_idx = bit / gameSystem.KEY_DIR_2;
        bit = bit % gameSystem.KEY_DIR_2;
        if (len < array_idx) return;
        if (set == 0) {
            sdat[idx + array_idx] &= (short)~(1 << bit);
        } else {
            sdat[idx + array_idx] |= (short)(1 << bit);
        }
    }

    private int sint_bit_get(gameSystem.GameLib app, short[] sdat, int idx, int len, int bit) {
        int array_idx = 0;

        // Also numbers bits from 1 and uses the same word split as sint_bit_set. A bit past len
        // words reads as 0.
        bit -= 1;
        len -= 1;
        array_idx = bit / gameSystem.KEY_DIR_2;
        bit = bit % gameSystem.KEY_DIR_2;
        if (len < array_idx) return 0;
        if ((sdat[idx + array_idx] & (1 << bit)) != 0) {
            return (1);
        }
        return 0;
    }

    private int sint_get(gameSystem.GameLib app, short[] sdat, int idx) {
        int data;
        // The low word is masked, but the high word keeps its sign, so the result is a signed
        // 32-bit value. For example, words -1 and -1 give 65535 - 65536 = -1.
        data = (sdat[idx] & 65535) + sdat[idx + 1] * 65536;
        return data;
    }

    private void sint_set(gameSystem.GameLib app, short[] sdat, int idx, int dat) {
        // Splits dat into two words at sdat[idx] and sdat[idx + 1], low word first, using a shift
        // by KEY_DIR_2 for the high one.
        sdat[idx] = (short)(dat & 65535);
        sdat[idx + 1] = (short)((dat >> gameSystem.KEY_DIR_2) & 65535);
    }

    private void sint_add(gameSystem.GameLib app, short[] sdat, int idx, int add) {
        int data;
        // Read, add and write back happen in int, so the sum wraps at 32 bits before it is split
        // again.
        data = (sdat[idx] & 65535) + (sdat[idx + 1] * 65536);
        data += add;
        sdat[idx] = (short)(data & 65535);
        sdat[idx + 1] = (short)((data >> gameSystem.KEY_DIR_2) & 65535);
    }

    private int sint_cmp(gameSystem.GameLib app, short[] sdat, int idx, int chk) {
        int data;
        data = (sdat[idx] & 65535) + (sdat[idx + 1] * 65536);
        // Returns stored minus chk, and callers test the sign. For example, stored 10 and chk 3
        // gives 7, meaning the stored value is larger.
        data -= chk;
        return data;
    }

    /// <summary>
    /// Unlike sint_get, the words can be at any four indices, given lowest first. Every word is
    /// masked, so only the top word can make the 64-bit result negative.
    /// </summary>
    private long sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4) {
        long data;
        long[] uw = new long[4];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx2];
        uw[2] = sdat[idx3];
        uw[3] = sdat[idx4];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << 16) + ((uw[2] & 65535) << 32) + ((uw[3] & 65535) << 48);
        return data;
    }

    /// <summary>
    /// Three-word form: the result is the 48-bit unsigned value of the words, so it is never
    /// negative.
    /// </summary>
    private long sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3) {
        long data;
        long[] uw = new long[3];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx2];
        uw[2] = sdat[idx3];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << 16) + ((uw[2] & 65535) << 32);
        return data;
    }

    private int sint_get2(gameSystem.GameLib app, short[] sdat, int idx, int idx2) {
        int data;
        // Two-word form. It masks both words but builds the result in int, so a high word of 32768
        // or more gives a negative result.
        data = (sdat[idx] & 65535) + ((sdat[idx2] & 65535) << gameSystem.KEY_DIR_2);
        return data;
    }

    /// <summary>
    /// Inverse of the four-word sint_get2. The shifts use KEY_DIR_2, KEY_DIR_18 and KEY_DIR_SHARP,
    /// where the reader uses the literals 16, 32 and 48.
    /// </summary>
    private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat) {
        sdat[idx] = (short)((dat) & 65535);
        sdat[idx2] = (short)((dat >> gameSystem.KEY_DIR_2) & 65535);
        sdat[idx3] = (short)((dat >> gameSystem.KEY_DIR_18) & 65535);
        sdat[idx4] = (short)((dat >> gameSystem.KEY_DIR_SHARP) & 65535);
    }

    private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat) {
        sdat[idx] = (short)((dat) & 65535);
        sdat[idx2] = (short)((dat >> gameSystem.KEY_DIR_2) & 65535);
        sdat[idx3] = (short)((dat >> gameSystem.KEY_DIR_18) & 65535);
    }

    private void sint_set2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int dat) {
        sdat[idx] = (short)((dat) & 65535);
        sdat[idx2] = (short)((dat >> gameSystem.KEY_DIR_2) & 65535);
    }

    /// <summary>
    /// The sum is done in 64 bits and written back in the same word order. Any carry beyond the top
    /// word is lost.
    /// </summary>
    private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add) {
        long data;
        long[] uw = new long[4];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx2];
        uw[2] = sdat[idx3];
        uw[3] = sdat[idx4];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << 16) + ((uw[2] & 65535) << 32) + ((uw[3] & 65535) << 48);
        data += add;
        sdat[idx] = (short)((data) & 65535);
        sdat[idx2] = (short)((data >> 16) & 65535);
        sdat[idx3] = (short)((data >> 32) & 65535);
        sdat[idx4] = (short)((data >> 48) & 65535);
    }

    private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int add) {
        long data;
        long[] uw = new long[3];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx2];
        uw[2] = sdat[idx3];
        // Anything beyond 48 bits is dropped on write-back. For example, words 65535, 0, 0 plus 1
        // become 0, 1, 0.
        data = (uw[0] & 65535) + ((uw[1] & 65535) << 16) + ((uw[2] & 65535) << 32);
        data += add;
        sdat[idx] = (short)((data) & 65535);
        sdat[idx2] = (short)((data >> 16) & 65535);
        sdat[idx3] = (short)((data >> 32) & 65535);
    }

    private void sint_add2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int add) {
        long data;
        // The sum is in long but only 32 bits are written back. For example, 0 plus -1 stores -1
        // in both words.
        data = (sdat[idx] & 65535) + ((sdat[idx2] & 65535) << 16);
        data += add;
        sdat[idx] = (short)((data) & 65535);
        sdat[idx2] = (short)((data >> 16) & 65535);
    }

    /// <summary>
    /// Returns the stored 64-bit value minus chk, so the sign of the result gives the comparison.
    /// </summary>
    private long sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk) {
        long data;
        long[] uw = new long[4];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx2];
        uw[2] = sdat[idx3];
        uw[3] = sdat[idx4];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << 16) + ((uw[2] & 65535) << 32) + ((uw[3] & 65535) << 48);
        data -= chk;
        return data;
    }

    /// <summary>
    /// Unsigned 48-bit value minus chk, in long, so it cannot overflow.
    /// </summary>
    private long sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk) {
        long data;
        long[] uw = new long[3];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx2];
        uw[2] = sdat[idx3];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << 16) + ((uw[2] & 65535) << 32);
        data -= chk;
        return data;
    }

    /// <summary>
    /// The stored value is built in int like the two-word sint_get2, so a high word of 32768 or
    /// more reads as negative before chk is subtracted.
    /// </summary>
    private int sint_cmp2(gameSystem.GameLib app, short[] sdat, int idx, int idx2, int chk) {
        int data;
        data = (sdat[idx] & 65535) + ((sdat[idx2] & 65535) << 16);
        data -= chk;
        return data;
    }

    /// <summary>
    /// Reads siz bytes little-endian, starting with the highest byte. For example, bytes 52 and 18
    /// give 18*256 + 52 = 4660. siz 0 returns 0, and only up to 4 bytes fit in the int.
    /// </summary>
    private int bdat_get(gameSystem.GameLib app, sbyte[] bdat, int idx, int siz) {
        int data = 0;
        for (int uw = siz - 1; uw >= 0; uw--) {
            data <<= 8;
            data |= (bdat[idx + uw] & 255);
        }
        return data;
    }

    /// <summary>
    /// Inverse of bdat_get: writes the low byte first and shifts dat right after each byte, so siz
    /// bytes are written from idx on.
    /// </summary>
    private void bdat_set(gameSystem.GameLib app, sbyte[] bdat, int idx, int dat, int siz) {
        for (int i = 0; i < siz; i++) {
            bdat[idx] = (sbyte)(dat & 255);
            idx += 1;
            dat >>= 8;
        }
    }

    /// <summary>
    /// Flag bits in app.scr_flg, numbered from 0 from the byte at idx. For example, num 10 is bit 2
    /// of scr_flg[idx + 1]. Nothing checks the range.
    /// </summary>
    private void bflg_set(gameSystem.GameLib app, int idx, int num, int bit) {
        int array_idx = 0;

        array_idx = (num / 8);
        num = (num % 8);
        if (bit != 0) {
            app.scr_flg[idx + array_idx] |= (sbyte)(1 << num);
        } else {
            app.scr_flg[idx + array_idx] &= (sbyte)~(1 << num);
        }
    }

    /// <summary>
    /// Returns 1 or 0 using the same bit layout as bflg_set.
    /// </summary>
    private int bflg_chk(gameSystem.GameLib app, int idx, int num) {
        int array_idx = 0;

        array_idx = (num / 8);
        num = (num % 8);
        if ((app.scr_flg[idx + array_idx] & (1 << num)) != 0) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Three consecutive words from sdat[idx], low first, each masked. They are shifted by
    /// KEY_DIR_2 and KEY_DIR_18 to form one value.
    /// </summary>
    private long slong_get(gameSystem.GameLib app, short[] sdat, int idx) {
        long data;
        long[] uw = new long[3];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx + 1];
        uw[2] = sdat[idx + 2];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << gameSystem.KEY_DIR_2) + ((uw[2] & 65535) << gameSystem.KEY_DIR_18);
        return data;
    }

    /// <summary>
    /// Inverse of slong_get, using the same shifts and the same word order.
    /// </summary>
    private void slong_set(gameSystem.GameLib app, short[] sdat, int idx, long dat) {
        sdat[idx] = (short)((dat) & 65535);
        sdat[idx + 1] = (short)((dat >> gameSystem.KEY_DIR_2) & 65535);
        sdat[idx + 2] = (short)((dat >> gameSystem.KEY_DIR_18) & 65535);
    }

    /// <summary>
    /// Reads the three words as slong_get does, adds in long, then writes the result back as
    /// slong_set does. Bits above the third word are lost.
    /// </summary>
    private void slong_add(gameSystem.GameLib app, short[] sdat, int idx, int add) {
        long data;
        long[] uw = new long[3];

        uw[0] = sdat[idx];
        uw[1] = sdat[idx + 1];
        uw[2] = sdat[idx + 2];
        data = (uw[0] & 65535) + ((uw[1] & 65535) << gameSystem.KEY_DIR_2) + ((uw[2] & 65535) << gameSystem.KEY_DIR_18);
        data += add;
        sdat[idx] = (short)((data) & 65535);
        sdat[idx + 1] = (short)((data >> gameSystem.KEY_DIR_2) & 65535);
        sdat[idx + 2] = (short)((data >> gameSystem.KEY_DIR_18) & 65535);
    }

    private void vib_time_set(gameSystem.GameLib app, int time) {
        // Vibration happens only when sys_save[3] is not 0. time serves only to skip the value 99
        // and is not passed to vib_set.
        if (app.sys_save[3] != 0 && time != 99) {
            vib_set();
        }
    }

    private int warp_use_chk(gameSystem.GameLib app, int chr) {
        int wrk;
        wrk = 0;
        return wrk;
    }

    private int all_warp_use_chk(gameSystem.GameLib app) {
        int wrk;
        wrk = 0;
        return wrk;
    }

    private void map_bgm_req_set(gameSystem.GameLib app) {
        // A negative scr_hensu[60] means no one-shot request. scr_flg[75] then forces BGM 1.
        // Otherwise scr_hensu[299] picks from map_bgm_tbl, counting from 1, so it must be 0 to 17.
        if (app.scr_hensu[60] < 0) {
            if (app.scr_flg[75] != 0) {
                bgm_req(app, 1);
            } else if (app.scr_hensu[299] == 0) {
                bgm_req(app, 0);
            } else {
                bgm_req(app, this.map_bgm_tbl[app.scr_hensu[299] - 1]);
            }
        } else {
            // 99 in the one-shot slot means stop the music, and any other value is played as a BGM
            // number directly.
            if (app.scr_hensu[60] == 99) {
                bgm_stop(app);
            } else {
                bgm_req(app, app.scr_hensu[60]);
            }
            // The request is cleared after use, so the next call falls back to the map or flag
            // choice.
            app.scr_hensu[60] = -1;
        }
    }

    private void gchr_init(gameSystem.GameLib app) {
        // Resets the per-map character, menu, treasure-box and warp state, then calls the
        // sub-inits in order.
        gchr_rinsetu_idx = -1;
        app.mag_atk_cnt = 0;
        app.ply_atr_now_eve = -1;
        app.quick_save_flg = 0;
        app.movKey = app.magTrg = 0;

        app.scr_flg[gameSystem.KEY_DIR_1] = 0;
        app.iniMesFlg = 0;

        app.selSys = app.selMnu = app.selItm = 0;
        app.cptDrw = 0;
        app.mnuFlg = 0;

        // 190 is the number of gchr_flg and gchr_flg2 entries cleared here. mst_chr_idx and
        // obj_chr_idx are set to that same count below.
        for (int i = 0; i < 190; i++) {
            app.gchr_flg[i] = 0;
            app.gchr_flg2[i] = 0;
        }
        for (int i = 0; i < 4; i++) {
            app.map_item_max_keep_tbl[i][0] = 0;
            app.map_item_max_keep_tbl[i][1] = 0;
        }
        for (int i = 0; i < gameSystem.KEY_DIR_18; i++) {
            app.tbox_map_idx_tbl[i] = 0;
        }
        app.pshChr = -1;

        app.player_walk_end_flg = 0;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;
        app.map_tbox_idx = -1;
        app.mov_vec = app.mov_joy_old = 0;
        // Runs after the flags and indices above are reset, so it starts from the cleared state.
        move_chr_init(app);

        for (int i = 0; i < gameSystem.KEY_ALL_WORK_IDX; i++) {
            app.worp_flg[i] = 0;
        }

        app.worp_chr_idx = -1;
        app.worp_snd_flg = 0;
        app.mst_chr_idx = app.obj_chr_idx = 190;

        // -1 is passed to fukidasi_ctrl as part of the reset.
        fukidasi_ctrl(app, -1);

        kakoi_init(app);
        kotei_flo_init(app);
        ship_btn_ctrl_init(app);

        app.jidou_muki = -1;
        app.heal_auto_pha = 0;
        app.riremito_pha = 0;
        eat_data_init(app);
        app.tbox_wep_param[0] = 0;
        app.ply_next_move_not_cnt = 0;
        app.map_full_flg = 0;
        app.efe_end_next_pha = 0;
        app.tbox_wep_idx = 0;
    }
}
