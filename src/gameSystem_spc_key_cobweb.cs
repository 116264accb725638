public partial class gameSystem
{
    /// <summary>
    /// Pattern-animation controllers, indexed by the idx taken by gchr_ptn_ctrl_tbl_set and
    /// gchr_ptn_ctrl_draw; gchr_ptn_ctrl_idx_get searches it by num.
    /// </summary>
    private GCHR_PTN_CTRL[] gchr_ptn_ctrl_work;
    /// <summary>
    /// Ring of 8 queued special-key rows. Each row is used as: [0] key, [1] frames left, [2] how
    /// many times in a row the same changed key was seen, [3] last key seen, [4] and [5] the
    /// accumulated movement vector. spc_key_st is the head and spc_key_ed the tail; they are equal
    /// when the ring is empty.
    /// </summary>
    private long[][] spc_key_buff;
    /// <summary>
    /// Only the first cobweb_ctrl_cnt entries are searched or drawn.
    /// </summary>
    private COBWEB_CTRL[] cobweb_ctrl_work;
    /// <summary>
    /// Indexed by the 0 to 7 result of key_vect_get; each row holds two per-frame factors that
    /// spc_key_vect_get multiplies by the frame count.
    /// </summary>
    private int[][] vect_spd_tbl;
    private short[][] bos_war_item_stat_tbl;
    /// <summary>
    /// Read with sysTim &amp; 1, so only entries 0 and 1 are used, on alternate frames.
    /// </summary>
    private short[] cobweb_yure_tbl;
    private short[] mini_map_png_size_tbl;
    /// <summary>
    /// Rows of {map number, index into mini_map_png_size_tbl, x, y}; a row whose first value is -1
    /// ends the scan, so the table must end with one.
    /// </summary>
    private short[][] mini_map_png_data_tbl;

    /// <summary>
    /// Claims the first free slot of the 8 item display slots (itemDspCnt of 0 means free) and
    /// starts an item display there. Returns 1 on success and 0 when all 8 are busy, in which case
    /// nothing is written.
    /// </summary>
    private int bos_war_item_parts_make(GameLib app, int x, int y, int item)
    {
        int ret = 0;
        int idx;
        for (idx = 0; idx < 8; idx++)
        {
            if (app.itemDspCnt[idx] == 0) break;
        }
        if (idx < 8)
        {
            // Display index is 0x4000 plus the item number, e.g. item 3 gives 0x4003; the count of
            // 127 also marks the slot busy for later calls.
            app.itemDspIdx[idx] = (short)(0x4000 + item);
            app.itemDspCnt[idx] = 127;
            app.itemDspEfe[idx] = bos_war_item_stat_tbl[item][11];
            // Position and base are set to the same scaled values, so the display starts with no
            // offset from its base.
            app.itemDspPosX[idx] = app.itemDspBseX[idx] = x * KEY_DIR_2;
            app.itemDspPosY[idx] = app.itemDspBseY[idx] = y * KEY_DIR_2;
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Checks every entry of the hako_nose tables. Returns -1 when there are none, 0 when any entry
    /// fails, 1 when every entry matches a partner with the same image and all partners differ, and
    /// 2 when every entry is matched but an image differs or a partner repeats. hak_nch has 9
    /// slots, so hako_nose_cnt must not exceed 9.
    /// </summary>
    private short hako_nose_chk(GameLib app)
    {
        int box;
        int pp;
        int ii;
        int kk;
        int temp_ii;
        int[] hak_nch = new int[9];
        short hako_nize;
        if (app.hako_nose_cnt > 0)
        {
            for (temp_ii = 0; temp_ii < 9; temp_ii++)
            {
                hak_nch[temp_ii] = 0;
            }
            hako_nize = 0;
            temp_ii = 0;
            for (box = 0; box < app.hako_nose_cnt; box++)
            {
                // Row 1 holds character numbers; the & 0xff reads the stored value as unsigned 0
                // to 255.
                ii = app.hako_nose_chr[1][box] & 0xff;
                pp = -1;
                // Only a character with flag bit 0 set that is not the acting player is probed;
                // otherwise pp stays -1 and the loop stops.
                if ((app.gchr_flg[ii] & 1) != 0 && (app.ply_act_num != ii))
                {
                    pp = talk_chk(app, ii, app.gchr_x[ii], app.gchr_y[ii], app.gchr_move_muki[ii], 0);
                }
                // Any break leaves box below hako_nose_cnt, so the result stays 0.
                if (pp < 0) break;
                // Looks up pp among the row-0 ids; this reuses ii, whose character number is no
                // longer needed.
                for (ii = 0; ii < app.hako_nose_cnt; ii++)
                {
                    // The cast to sbyte makes values above 127 wrap, e.g. pp 200 compares as -56,
                    // matching how row 0 is stored.
                    if (app.hako_nose_chr[0][ii] == (sbyte)pp) break;
                }
                // No entry has id pp, so the check stops with the result 0.
                if (ii >= app.hako_nose_cnt) break;
                // Compares the image of the character in the matched entry with the image of the
                // character being checked; a mismatch does not stop the loop, it only marks the
                // result as 2.
                if (app.gchr_image_num[app.hako_nose_chr[1][ii] & 0xff] != app.gchr_image_num[app.hako_nose_chr[1][box] & 0xff])
                {
                    temp_ii = 1;
                }
                else
                {
                    // Records pp so later boxes can detect that two boxes point at the same
                    // partner.
                    hak_nch[box] = pp;
                    for (kk = 0; kk < box; kk++)
                    {
                        if (hak_nch[kk] == pp)
                        {
                            temp_ii = 1;
                            break;
                        }
                    }
                }
            }
            // Only a loop that ran past the last box without a break gives 1 or 2.
            if (box == app.hako_nose_cnt)
            {
                if (temp_ii != 0)
                {
                    hako_nize = 2;
                }
                else
                {
                    hako_nize = 1;
                }
            }
        }
        else
        {
            hako_nize = -1;
        }
        return hako_nize;
    }

    /// <summary>
    /// Clears the pending request; -1 in either field means no request, which the clr and chk
    /// methods test for.
    /// </summary>
    private void scr_eve_move_suikomi_init(GameLib app)
    {
        app.scr_eve_move_suikomi_eve = -1;
        app.scr_eve_move_suikomi_chr = -1;
    }

    /// <summary>
    /// Stores the event character and the moving character index; a later request replaces an
    /// earlier one, since only one is held.
    /// </summary>
    private void scr_eve_move_suikomi_req(GameLib app, int eve, int idx)
    {
        app.scr_eve_move_suikomi_eve = (short)eve;
        app.scr_eve_move_suikomi_chr = (short)idx;
    }

    /// <summary>
    /// Drops the request only when it belongs to character idx, so clearing for another character
    /// leaves it in place.
    /// </summary>
    private void scr_eve_move_suikomi_clr(GameLib app, int idx)
    {
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx)
        {
            scr_eve_move_suikomi_init(app);
        }
    }

    /// <summary>
    /// For the character named in the request, snaps its move target wk_move_pos at step pcnt to
    /// the event character's position on each axis where that event's attribute size is 60, and
    /// clears the request once a value changes. ret is never changed, so callers always get 0.
    /// </summary>
    private int scr_eve_move_suikomi_chk(GameLib app, int idx, int pcnt, int vec)
    {
        int ret = 0;
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx)
        {
            // eve is copied before the x branch may clear the request, so the y branch below still
            // runs for the same event in the same call.
            int eve = (int)app.scr_eve_move_suikomi_eve;
            if (app.gchr_atr_size_x[eve] == 60)
            {
                if (app.wk_move_pos_x[pcnt] != app.gchr_x[eve])
                {
                    app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
                    scr_eve_move_suikomi_init(app);
                }
            }
            if (app.gchr_atr_size_y[eve] == 60)
            {
                if (app.wk_move_pos_y[pcnt] != app.gchr_y[eve])
                {
                    app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
                    scr_eve_move_suikomi_init(app);
                }
            }
        }
        return ret;
    }

    private short monster_status_get(GameLib app, int statIdx, int typ)
    {
        short ret = 0;
        return ret;
    }

    private int soubi_status_chk(GameLib app, int pidx, int status)
    {
        int ret = 0;
        return ret;
    }

    /// <summary>
    /// Returns the remaining timer for player pidx and slot zokusei, or 0. The timer lives at
    /// scr_hensu[3874 + pidx + zokusei * 2]: e.g. pidx 1, zokusei 3 gives index 3881. It is read
    /// only when scr_hensu[269 + pidx] is 0 or 1.
    /// </summary>
    private int chk_ply_spc(GameLib app, int pidx, int zokusei)
    {
        int spctim_idx;
        int bakenum = app.scr_hensu[269 + pidx];
        if (bakenum >= 0 && bakenum < 2)
        {
            spctim_idx = 3874 + (pidx + zokusei * 2);
            if (app.scr_hensu[spctim_idx] > 0)
            {
                return app.scr_hensu[spctim_idx];
            }
        }
        return 0;
    }

    /// <summary>
    /// Runs once per frame: every 10th sysTim while idle it may add regeneration, then it counts
    /// down the player timers that chk_ply_spc reads.
    /// </summary>
    private void chk_ply_spc_ctrl(GameLib app)
    {
        int s1;
        int s2;
        int s3;
        int ii = app.scr_hensu[269 + app.plyIdx];
        int baken;
        // Regeneration runs only when sysTim is a multiple of 10, none of the listed joy bits is
        // held, and neither movKey nor worpWalk is active.
        if ((app.sysTim % 10) == 0 && (app.joy & (0x400L | 0x80 | 0x40 | 0x08 | 0x01)) == 0 && app.movKey == 0 && app.worpWalk == 0)
        {
            int soubi = soubi_status_chk(app, app.plyIdx, 0x8000);
            if (soubi > 0)
            {
                int iya4 = app.scr_hensu[3720 + ii];
                // Adds soubi percent of the maximum, rounded up: maximum 250 and soubi 3 give (750
                // + 99) / 100 = 8. The result is then capped at the maximum.
                int iya5 = (iya4 * soubi + 99) / 100;
                app.gchr_hp[app.plyIdx] += (short)iya5;
                if (app.gchr_hp[app.plyIdx] > iya4) app.gchr_hp[app.plyIdx] = (short)iya4;
                // Mirrors the new value into scr_hensu[3718 + ii]; the timer loop below reads that
                // slot to decide whether the timers still count.
                app.scr_hensu[3718 + ii] = app.gchr_hp[app.plyIdx];
            }
            soubi = soubi_status_chk(app, app.plyIdx, 0xa000);
            if (soubi > 0)
            {
                int iya4 = app.scr_hensu[3724 + ii];
                // Same rounding as above, applied to the pair at 3722 and 3724.
                int iya5 = (iya4 * soubi + 99) / 100;
                app.scr_hensu[3722 + ii] += (short)iya5;
                if (app.scr_hensu[3722 + ii] > iya4) app.scr_hensu[3722 + ii] = (short)iya4;
            }
        }
        // Walks 9 slots for each of 2 players, using the same index layout as chk_ply_spc (3874 +
        // s1 * 2 + player).
        for (s1 = 0; s1 < 9; s1++)
        {
            s2 = 3874 + s1 * 2;
            for (s3 = 0; s3 < 2; s3++)
            {
                baken = app.scr_hensu[269 + s3];
                if (baken >= 0)
                {
                    // While the value at 3718 + baken is positive the timer counts down to 0;
                    // otherwise it is zeroed at once.
                    if (app.scr_hensu[3718 + baken] > 0)
                    {
                        if (app.scr_hensu[s2 + s3] > 0)
                        {
                            app.scr_hensu[s2 + s3]--;
                        }
                    }
                    else
                    {
                        app.scr_hensu[s2 + s3] = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties the key ring and clears the per-player speed, pattern lock and slide key, for both
    /// player indexes 0 and 1.
    /// </summary>
    private void spc_key_init(GameLib app)
    {
        spc_key_st = spc_key_ed = 0;
        app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
        app.suberi_key[0] = app.suberi_key[1] = 0;
    }

    /// <summary>
    /// Returns the head key and takes one frame from its count, or -1 when nothing is queued. When
    /// the count reaches 0 the head moves on, wrapping from 8 to 0, and if that empties the ring
    /// the call returns -2 instead of the key, so the caller sees the last frame as -2.
    /// </summary>
    private long spc_key_chk(GameLib app)
    {
        int f1, f2;
        long key = -1;
        f1 = spc_key_st;
        f2 = spc_key_ed;
        if (f1 != f2 && spc_key_buff[f1][1] > 0)
        {
            key = spc_key_buff[f1][0];
            spc_key_buff[f1][1]--;
            if (spc_key_buff[f1][1] <= 0L)
            {
                spc_key_buff[f1][1] = 0;
                f1++;
                if (f1 >= 8) f1 = 0;
                if (f1 == f2) key = -2;
            }
        }
        spc_key_st = f1;
        return key;
    }

    /// <summary>
    /// Returns 1 when the head row has frames left and 0 otherwise, with no change to the ring.
    /// </summary>
    private int spc_key_info(GameLib app)
    {
        int f1, f2;
        f1 = spc_key_st;
        f2 = spc_key_ed;
        if (f1 != f2 && spc_key_buff[f1][1] > 0)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Queues or updates a special key. Mode 2, or the player being moved by chr_mov, empties
    /// everything. Mode 0 or an empty ring writes key as a new entry. Otherwise the head is
    /// updated: a held same key adds frames, while a changed key locks the pattern and halves
    /// speed. cel_move_cnt must be from 1 to 60, or the 360 / (60 / cel_move_cnt) terms divide by
    /// zero.
    /// </summary>
    private void spc_key_set(GameLib app, long key, int cnt, int mode)
    {
        int f1, f2;
        int chg = 0;
        f1 = spc_key_st;
        f2 = spc_key_ed;
        if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx))
        {
            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            app.suberi_key[0] = app.suberi_key[1] = 0;
            spc_key_st = spc_key_ed = 0;
            return;
        }
        // Mode 4 only updates an entry that is already queued; with an empty ring it does nothing.
        if (mode == 4 && f1 == f2) return;
        if (mode == 0)
        {
            chg = 1;
        }
        else
        {
            if (f1 == f2)
            {
                chg = 1;
            }
            else
            {
                if (mode == 4)
                {
                    // Mode 4 caps the head at 2 frames and takes one off, but never below 1, so a
                    // mode-4 call leaves 1 frame.
                    if (spc_key_buff[f1][1] > 2L)
                    {
                        spc_key_buff[f1][1] = 2L;
                    }
                    spc_key_buff[f1][1]--;
                    if (spc_key_buff[f1][1] <= 0L)
                    {
                        spc_key_buff[f1][1] = 1L;
                    }
                }
                // With cel_move_cnt 6: spd is 10, doubled to 20 when scr_hensu[3871] is positive,
                // and halved when the head has fewer than 360 / 10 - 2 = 34 frames left.
                int spd = 60 / cel_move_cnt;
                if (app.scr_hensu[3871] > 0)
                {
                    spd *= 2;
                }
                if (spc_key_buff[f1][1] < ((360 / (60 / cel_move_cnt)) - 2))
                {
                    spd /= 2;
                }
                app.ply_spd_chg[app.plyIdx] = (short)spd;
                if (((app.scr_hensu[4000]) & 2) != 0 && ((app.scr_hensu[4000]) & 128) != 0)
                {
                    // The second character copies the speed only when bits 2 and 128 of
                    // scr_hensu[4000] are both set; the same test recurs below.
                    app.ply_spd_chg[app.ply_sub_num] = (short)spd;
                }
                if ((key & DEF_KEY_MOVE) != 0)
                {
                    long kk1 = spc_key_buff[f1][0] & DEF_KEY_MOVE;
                    key &= DEF_KEY_MOVE;
                    // Only the DEF_KEY_MOVE bits are compared, so other bits in key or in the
                    // stored key do not count as a change.
                    if (key != kk1)
                    {
                        app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
                        app.ply_spd_chg[app.plyIdx] = (short)((60 / cel_move_cnt) / 2);
                        app.chr_ptn_lock[app.plyIdx] = key;
                        if (((app.scr_hensu[4000]) & 4) != 0)
                        {
                            app.suberi_key[app.ply_sub_num] = key;
                        }
                        if (((app.scr_hensu[4000]) & 2) != 0 && ((app.scr_hensu[4000]) & 128) != 0)
                        {
                            app.ply_spd_chg[app.ply_sub_num] = (short)((60 / cel_move_cnt) / 2);
                            app.gchr_spd[app.ply_sub_num] = (short)((60 / cel_move_cnt) / 2);
                            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = key;
                            // 60 / (60 / cel_move_cnt) equals cel_move_cnt when it divides 60,
                            // e.g. 6; half of that (3) is taken from the frames, and the count is
                            // kept at 1 or more.
                            spc_key_buff[f1][1] -= ((60 / (60 / cel_move_cnt)) / 2);
                            if (spc_key_buff[f1][1] <= 0L)
                            {
                                spc_key_buff[f1][1] = 1L;
                            }
                        }
                        // Column 3 holds the last changed key and column 2 counts repeats of it; a
                        // different key resets the count.
                        if (key == spc_key_buff[f1][3])
                        {
                            spc_key_buff[f1][2]++;
                        }
                        else
                        {
                            spc_key_buff[f1][2] = 0L;
                            spc_key_buff[f1][3] = key;
                        }
                        // The 11th change in a row to the same key (count 10) replaces the entry
                        // with a new one of half the given cnt.
                        if (spc_key_buff[f1][2] > 9L)
                        {
                            chg = 1;
                            cnt /= 2;
                        }
                    }
                    else
                    {
                        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
                        // A held same key adds cel_move_cnt frames (when it divides 60), capped at
                        // 360 / (60 / cel_move_cnt), e.g. 36 for 6. Reaching the cap plays the
                        // sound only while first_suberi_flg is 0, then sets the flag to 4.
                        spc_key_buff[f1][1] += ((60 / (60 / cel_move_cnt)));
                        if (spc_key_buff[f1][1] > (360 / (60 / cel_move_cnt)))
                        {
                            if (app.first_suberi_flg == 0)
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            app.first_suberi_flg = 4;
                            spc_key_buff[f1][1] = (360 / (60 / cel_move_cnt));
                        }
                        spc_key_buff[f1][2] = 0L;
                        spc_key_buff[f1][3] = key;
                        app.suberi_key[app.plyIdx] = key;
                        if (((app.scr_hensu[4000]) & 2) == 0)
                        {
                            app.suberi_key[app.ply_sub_num] = key;
                        }
                    }
                    // A head left with no frames is replaced by a fresh entry below.
                    if (spc_key_buff[f1][1] <= 0)
                    {
                        chg = 1;
                    }
                }
            }
        }
        // A new entry always goes into row 0 with the head at 0 and the tail at 1, so at most one
        // entry is queued after any write.
        if (chg != 0)
        {
            app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            spc_key_st = spc_key_ed = 0;
            f1 = 0;
            spc_key_buff[f1][3] = spc_key_buff[f1][0] = key;
            spc_key_buff[f1][1] = cnt;
            spc_key_buff[f1][2] = 0L;
            // Starts from the vector already in row 0, so spc_key_vect_get adds to it rather than
            // replacing it.
            long[] _p_vect = new long[2];
            _p_vect[0] = spc_key_buff[f1][4];
            _p_vect[1] = spc_key_buff[f1][5];
            spc_key_vect_get(app, key, cnt, _p_vect);
            spc_key_buff[f1][4] = _p_vect[0];
            spc_key_buff[f1][5] = _p_vect[1];
            f1++;
            if (f1 >= 8) f1 = 0;
            spc_key_ed = f1;
        }
    }

    /// <summary>
    /// Maps key bits to a direction index 0 to 7. Pairs are tested first: 0x80 with 0x01 gives 5,
    /// 0x80 with 0x08 gives 6, 0x40 with 0x01 gives 4, 0x40 with 0x08 gives 7; single bits give 2,
    /// 0, 1 and 3. With no match it falls back to gameLibWork.jidou_muki, and returns -1 only when
    /// that is also -1.
    /// </summary>
    private int key_vect_get(long key)
    {
        int vekt = -1;
        if ((key & 0x80L) != 0 && (key & 0x01L) != 0)
        {
            vekt = 5;
        }
        else if ((key & 0x80L) != 0 && (key & 0x08L) != 0)
        {
            vekt = 6;
        }
        else if ((key & 0x40L) != 0 && (key & 0x01L) != 0)
        {
            vekt = 4;
        }
        else if ((key & 0x40L) != 0 && (key & 0x08L) != 0)
        {
            vekt = 7;
        }
        else if ((key & 0x80L) != 0)
        {
            vekt = 2;
        }
        else if ((key & 0x40L) != 0)
        {
            vekt = 0;
        }
        else if ((key & 0x01L) != 0)
        {
            vekt = 1;
        }
        else if ((key & 0x08L) != 0)
        {
            vekt = 3;
        }
        if (vekt == -1 && gameLibWork.jidou_muki != -1)
        {
            vekt = gameLibWork.jidou_muki;
        }
        return vekt;
    }

    /// <summary>
    /// Adds cnt times the two vect_spd_tbl factors for the key's direction to _p_vect in place, as
    /// 64-bit values. E.g. cnt 36 and a factor of 2 add 72. A key with no direction leaves the
    /// vector unchanged.
    /// </summary>
    private void spc_key_vect_get(GameLib app, long key, int cnt, long[] _p_vect)
    {
        int ii;
        int vect = key_vect_get(key);
        if (vect != -1)
        {
            for (ii = 0; ii < 2; ii++)
            {
                long temp = cnt;
                temp *= vect_spd_tbl[vect][ii];
                temp += _p_vect[ii];
                _p_vect[ii] = temp;
            }
        }
    }

    /// <summary>
    /// Returns the first controller whose rectangle holds the pixel (x, y), or null. Each rectangle
    /// includes its left and top edges but not its right and bottom edges, so an overlap goes to
    /// the lower index.
    /// </summary>
    private COBWEB_CTRL pos_cobweb_ctrl_get(GameLib app, int x, int y)
    {
        if (cobweb_ctrl_cnt > 0)
        {
            int idx;
            COBWEB_CTRL[] _p_wctrl = cobweb_ctrl_work;
            for (idx = 0; idx < cobweb_ctrl_cnt; idx++)
            {
                if (x >= _p_wctrl[idx].posX && x < _p_wctrl[idx].posX + _p_wctrl[idx].sizX &&
                    y >= _p_wctrl[idx].posY && y < _p_wctrl[idx].posY + _p_wctrl[idx].sizY)
                {
                    return _p_wctrl[idx];
                }
            }
        }
        return null;
    }

    private COBWEB_TCB pos_cobweb_tcb_get(GameLib app, int x, int y)
    {
        int idx;
        COBWEB_CTRL[] _p_wctrl;
        COBWEB_TCB _p_tcb = null;
        if (cobweb_ctrl_cnt > 0)
        {
            _p_wctrl = cobweb_ctrl_work;
            for (idx = 0; idx < cobweb_ctrl_cnt; idx++)
            {
                if (x >= _p_wctrl[idx].posX && x < _p_wctrl[idx].posX + _p_wctrl[idx].sizX &&
                    y >= _p_wctrl[idx].posY && y < _p_wctrl[idx].posY + _p_wctrl[idx].sizY)
                {
                    // Pixels become map cells of 60, e.g. x 130 gives cell 2; cobweb_tcb_get then
                    // takes away the controller's map origin.
                    short mx = (short)(x / 60);
                    short my = (short)(y / 60);
                    _p_tcb = cobweb_tcb_get(app, _p_wctrl[idx], mx, my);
                    break;
                }
            }
        }
        return _p_tcb;
    }

    /// <summary>
    /// Probes the cell at an offset of KEY_DIR_16 across and 59 down from (x, y); with 60-pixel
    /// cells, y + 59 is the last pixel row of a cell whose top is at y.
    /// </summary>
    private COBWEB_TCB chr_cobweb_tcb_get(GameLib app, int x, int y)
    {
        x += KEY_DIR_16;
        y += 59;
        COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
        return _p_tcb;
    }

    /// <summary>
    /// Returns 0 when the probed cell holds an active (act 1) web with a pattern, else -1; unlike
    /// cobweb_chr_chk it leaves cobweb_mag_lock alone.
    /// </summary>
    private int cobweb_pos_chk(GameLib app, int x, int y)
    {
        int ret = -1;
        x += KEY_DIR_16;
        y += 59;
        COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
        if (_p_tcb != null && _p_tcb.act == 1 && _p_tcb.ptn != -1)
        {
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Like cobweb_pos_chk, but also stores the found web in cobweb_mag_lock, or null when there is
    /// none, which cobweb_mag_chk reads later.
    /// </summary>
    private int cobweb_chr_chk(GameLib app, int x, int y)
    {
        x += KEY_DIR_16;
        y += 59;
        int ret = -1;
        cobweb_mag_lock = null;
        COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
        if (_p_tcb != null && _p_tcb.act == 1 && _p_tcb.ptn != -1)
        {
            cobweb_mag_lock = _p_tcb;
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Same as cobweb_chr_chk, but only controllers with ptntyp 1 count; any other case leaves
    /// cobweb_mag_lock null.
    /// </summary>
    private int cobweb_speed_down_chk(GameLib app, int x, int y)
    {
        x += KEY_DIR_16;
        y += 59;
        int ret = -1;
        cobweb_mag_lock = null;
        COBWEB_CTRL _p_wctrl = pos_cobweb_ctrl_get(app, x, y);
        if (_p_wctrl != null && _p_wctrl.ptntyp == 1)
        {
            COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
            if (_p_tcb != null && _p_tcb.act == 1 && _p_tcb.ptn != -1)
            {
                cobweb_mag_lock = _p_tcb;
                ret = 0;
            }
        }
        return ret;
    }

    /// <summary>
    /// Removes (ptn -1) the web at the exact pixel (x, y), with no offset, in controllers whose typ
    /// is not 2. The web held in cobweb_mag_lock is spared, so a lock set before this call keeps
    /// it. Returns 0 whenever a web with a pattern was found, even if it was spared.
    /// </summary>
    private int cobweb_mag_chk(GameLib app, int x, int y)
    {
        int ret = -1;
        COBWEB_CTRL _p_wctrl = pos_cobweb_ctrl_get(app, x, y);
        if (_p_wctrl != null && _p_wctrl.typ != 2)
        {
            COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
            if (_p_tcb != null && _p_tcb.ptn != -1)
            {
                if (cobweb_mag_lock == null || cobweb_mag_lock != _p_tcb)
                {
                    _p_tcb.ptn = -1;
                }
                ret = 0;
            }
        }
        return ret;
    }

    /// <summary>
    /// For typ-2 controllers only, sets the timer of the web at (x, y) to 1; cobweb_draw shakes
    /// webs once the timer reaches 4.
    /// </summary>
    private int cobweb_timer_chk(GameLib app, int x, int y)
    {
        int ret = -1;
        COBWEB_CTRL _p_wctrl = pos_cobweb_ctrl_get(app, x, y);
        if (_p_wctrl != null && _p_wctrl.typ == 2)
        {
            COBWEB_TCB _p_tcb = pos_cobweb_tcb_get(app, x, y);
            if (_p_tcb != null && _p_tcb.ptn != -1)
            {
                _p_tcb.timer = 1;
                ret = 0;
            }
        }
        return ret;
    }

    /// <summary>
    /// Draws every controller that overlaps the scroll bounds, cell by cell in 60-pixel steps,
    /// skipping cells more than 60 pixels outside a 960 by 640 view.
    /// </summary>
    private void cobweb_draw(GameLib app)
    {
        if (cobweb_ctrl_cnt > 0)
        {
            COBWEB_CTRL[] _p_wctrl = cobweb_ctrl_work;
            int idx;
            COBWEB_TCB _p_tcb;
            short xx, yy, xx2, yy2;
            for (idx = 0; idx < cobweb_ctrl_cnt; idx++)
            {
                xx2 = (short)(_p_wctrl[idx].posX + _p_wctrl[idx].sizX);
                yy2 = (short)(_p_wctrl[idx].posY + _p_wctrl[idx].sizY);
                if (_p_wctrl[idx].posX < app.scr_max_x && app.scr_min_x < xx2 && _p_wctrl[idx].posY < app.scr_max_y && app.scr_min_y < yy2)
                {
                    short mx, my, mlsx, msy;
                    short sx = (short)(_p_wctrl[idx].posX - app.scr_x);
                    short sy = (short)(_p_wctrl[idx].posY - app.scr_y);
                    short ww;
                    short sw1 = 60;
                    short sh1 = 60;
                    short dx;
                    short y2 = sy;
                    // After y2 keeps the pixel value, sy becomes the controller's screen top
                    // divided by 60, which both draw calls take.
                    sy /= 60;
                    for (yy = 0, my = _p_wctrl[idx].mapY; yy < _p_wctrl[idx].cntY; yy++)
                    {
                        if (y2 > -60 && y2 < 640)
                        {
                            dx = sx;
                            for (xx = 0, mx = _p_wctrl[idx].mapX; xx < _p_wctrl[idx].cntX; xx++)
                            {
                                if (dx > -60 && dx < 960)
                                {
                                    _p_tcb = cobweb_tcb_get(app, _p_wctrl[idx], mx, my);
                                    if (_p_tcb != null && _p_tcb.ptn != -1)
                                    {
                                        int iya2 = 0;
                                        short dx2, dy2;
                                        dx2 = (short)iya2;
                                        dy2 = (short)iya2;
                                        short alpha = 100;
                                        if (_p_tcb.act == 2)
                                        {
                                            // A fading web (act 2) draws with alpha par and sinks:
                                            // par 40 gives dy2 = 60 * 60 / 100 = 36 and dx2 = 18.
                                            alpha = _p_tcb.par;
                                            dy2 = (short)((60 * (100 - alpha)) / 100);
                                            dx2 = (short)(dy2 / 2);
                                        }
                                        else if (_p_tcb.timer >= 4)
                                        {
                                            // Webs whose timer has reached 4 shift by alternating
                                            // entries of cobweb_yure_tbl on even and odd frames.
                                            dx2 = cobweb_yure_tbl[app.sysTim & 1];
                                        }
                                        if (_p_wctrl[idx].ptntyp == 0)
                                        {
                                            // Patterns from 3 upward pick a 60 by 60 cell in a
                                            // 3-column sheet: ptn 7 gives msk 4, so the source is
                                            // (60, 60).
                                            short msk = (short)(_p_tcb.ptn - 3);
                                            mlsx = (short)((msk % 3) * 60);
                                            msy = (short)((msk / 3) * 60);
                                            SprReq(shared_data.all_img[KEY_DIR_18], dx + dx2, y2 + dy2, mlsx, msy, sw1, sh1, 0, 0, alpha, alpha, 0, sy, 0);
                                        }
                                        else if (_p_wctrl[idx].ptntyp == 1)
                                        {
                                            int iyayaa = 0;
                                            dy2 = (short)iyayaa;
                                            dx2 = (short)iyayaa;
                                            draw_chr_sub(app, 7, dx + dx2, y2 + dy2, 433, sy, 100, alpha);
                                        }
                                        else
                                        {
                                            // Other ptntyp values index image_ptn and
                                            // chr_ptn_idx_tbl directly, and the offsets are
                                            // halved.
                                            int iya = _p_wctrl[idx].ptntyp;
                                            ww = (short)(app.image_ptn[iya] & 0x7fff);
                                            int ptn_idx = (int)chr_ptn_idx_tbl[iya][1];
                                            dx2 /= 2;
                                            dy2 /= 2;
                                            draw_chr_sub(app, ptn_idx, dx + dx2, y2 + dy2, ww, sy, 100, alpha);
                                        }
                                    }
                                }
                                dx += 60;
                                mx++;
                            }
                        }
                        y2 += 60;
                        my++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the pattern for cell (mx, my) of a controller, or -1 when the cell is not a web
    /// cell. With step 0 only 7 or -1 is decided. Otherwise it reads neighbour ptn_mem values, so
    /// its result depends on those being set earlier. In both branches, _p_b is x-1, _p_r is x+1,
    /// _p_l is y-1 and _p_d is y+1. Empty sides give 6, 8 and 4; corners with y-1 give 3 and 5; y+1
    /// gives 9, 11 or 10 only when atr equals KEY_DIR_28.
    /// </summary>
    private short cobweb_ptn_make(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my, int step)
    {
        COBWEB_TCB _p_b, _p_d, _p_l, _p_r;
        short ret = -1;
        short mmx = (short)(mx - _p_wctrl.mapX);
        short mmy = (short)(my - _p_wctrl.mapY);
        if (mmx >= 0 && mmx < _p_wctrl.cntX && mmy >= 0 && mmy < _p_wctrl.cntY)
        {
            short atr;
            if (_p_wctrl.typ == 0)
            {
                atr = (short)(app.map_data[mx][my] & 0xfff);
                short hei = (short)(app.map_dat_height[mx][my] & KEY_DIR_1);
                // typ 0 needs an attribute below atrWlk[1] and a height bit result of 1; typ 1 and
                // 2 below use the range atrWlk[KEY_DIR_7] to atrWlk[3] instead.
                if (atr < app.atrWlk[1] && hei == 1)
                {
                    ret = 7;
                    if (step != 0)
                    {
                        _p_b = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
                        _p_r = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
                        _p_l = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                        _p_d = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
                        if (_p_b == null || _p_b.ptn_mem == -1)
                        {
                            ret = 6;
                            if (_p_l == null || _p_l.ptn_mem == -1)
                            {
                                ret = 3;
                            }
                            else if (_p_d == null || _p_d.ptn_mem == -1)
                            {
                                if (atr == KEY_DIR_28)
                                {
                                    ret = 9;
                                }
                            }
                        }
                        else if (_p_r == null || _p_r.ptn_mem == -1)
                        {
                            ret = 8;
                            if (_p_l == null || _p_l.ptn_mem == -1)
                            {
                                ret = 5;
                            }
                            else if (_p_d == null || _p_d.ptn_mem == -1)
                            {
                                if (atr == KEY_DIR_28)
                                {
                                    ret = 11;
                                }
                            }
                        }
                        else if (_p_l == null || _p_l.ptn_mem == -1)
                        {
                            ret = 4;
                        }
                        else if (_p_d == null || _p_d.ptn_mem == -1)
                        {
                            if (atr == KEY_DIR_28)
                            {
                                ret = 10;
                            }
                        }
                        // For attributes from KEY_DIR_29 to KEY_DIR_31, patterns 3 to 5 become 0
                        // to 2.
                        if (ret >= 3 && ret <= 5 && atr >= KEY_DIR_29 && atr <= KEY_DIR_31)
                        {
                            ret -= 3;
                        }
                    }
                }
                else if (atr >= app.atrWlk[8] && atr < app.atrWlk[9])
                {
                    _p_l = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                    if (_p_l != null && _p_l.ptn_mem != -1)
                    {
                        ret = 10;
                    }
                }
                else
                {
                    ret = -1;
                }
            }
            else if (_p_wctrl.typ == 1 || _p_wctrl.typ == 2)
            {
                atr = (short)(app.map_data[mx][my] & 0xfff);
                if (atr >= app.atrWlk[KEY_DIR_7] && atr <= app.atrWlk[3])
                {
                    ret = 7;
                    if (step != 0)
                    {
                        _p_b = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
                        _p_r = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
                        _p_l = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                        _p_d = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
                        if (_p_b == null || _p_b.ptn_mem == -1)
                        {
                            ret = 6;
                            if (_p_l == null || _p_l.ptn_mem == -1)
                            {
                                ret = 3;
                            }
                            else if (_p_d == null || _p_d.ptn_mem == -1)
                            {
                                if (atr == KEY_DIR_28)
                                {
                                    ret = 9;
                                }
                            }
                        }
                        else if (_p_r == null || _p_r.ptn_mem == -1)
                        {
                            ret = 8;
                            if (_p_l == null || _p_l.ptn_mem == -1)
                            {
                                ret = 5;
                            }
                            else if (_p_d == null || _p_d.ptn_mem == -1)
                            {
                                if (atr == KEY_DIR_28)
                                {
                                    ret = 11;
                                }
                            }
                        }
                        else if (_p_l == null || _p_l.ptn_mem == -1)
                        {
                            ret = 4;
                        }
                        else if (_p_d == null || _p_d.ptn_mem == -1)
                        {
                            if (atr == KEY_DIR_28)
                            {
                                ret = 10;
                            }
                        }
                        if (ret >= 3 && ret <= 5 && atr >= KEY_DIR_29 && atr <= KEY_DIR_31)
                        {
                            ret -= 3;
                        }
                    }
                }
                else if (atr >= app.atrWlk[8] && atr < app.atrWlk[9])
                {
                    _p_l = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
                    if (_p_l != null && _p_l.ptn_mem != -1)
                    {
                        ret = 10;
                    }
                }
                else
                {
                    ret = -1;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the cell record for map cell (mx, my), or null when the controller has no cells or
    /// the cell is outside it. Records are stored row by row: with cntX 4, relative cell (2, 1) is
    /// index 1 * 4 + 2 = 6.
    /// </summary>
    private COBWEB_TCB cobweb_tcb_get(GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my)
    {
        COBWEB_TCB _p_tcb = null;
        if (_p_wctrl.tcb != null)
        {
            short mmx = (short)(mx - _p_wctrl.mapX);
            short mmy = (short)(my - _p_wctrl.mapY);
            if (mmx >= 0 && mmx < _p_wctrl.cntX && mmy >= 0 && mmy < _p_wctrl.cntY)
            {
                _p_tcb = _p_wctrl.tcb[mmy * _p_wctrl.cntX + mmx];
            }
        }
        return _p_tcb;
    }


    /// <summary>
    /// Only entry 0 is compared, so the result is 0 when its num matches and -1 otherwise.
    /// </summary>
    private int gchr_ptn_ctrl_idx_get(GameLib app, int num)
    {
        int max;
        GCHR_PTN_CTRL[] _p_ctrl_tbl;
        int _p_ctrl_tbl2 = 0;
        max = 0;
        _p_ctrl_tbl = gchr_ptn_ctrl_work;
        while (max < 1)
        {
            if (_p_ctrl_tbl[_p_ctrl_tbl2].num == num)
            {
                return max;
            }
            max++;
            _p_ctrl_tbl2++;
        }
        return -1;
    }

    /// <summary>
    /// Moves controller idx to table step ptn_idx. A step with a negative cnt ends the animation:
    /// num becomes -1 and -1 is returned, leaving ptn_idx as it was.
    /// </summary>
    private int gchr_ptn_ctrl_tbl_set(GameLib app, int idx, int ptn_idx)
    {
        GCHR_PTN_CTRL _p_ctrl = gchr_ptn_ctrl_work[idx];
        PTN_DRAW _p_dat = _p_ctrl.tbl[ptn_idx];
        int ret;
        if (_p_dat.cnt >= 0)
        {
            _p_ctrl.ptn_idx = (short)ptn_idx;
            _p_ctrl.ptn_cnt = _p_dat.cnt;
            ret = 0;
        }
        else
        {
            _p_ctrl.num = -1;
            ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// Each pattern takes 6 consecutive shorts of _p_cut, so ptn 2 reads entries 12 to 17, which
    /// are passed in order to draw_chr_cut.
    /// </summary>
    private void gchr_ptn_draw(GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom)
    {
        short[] c = new short[6];
        c[0] = _p_cut[ptn * 6];
        c[1] = _p_cut[ptn * 6 + 1];
        c[2] = _p_cut[ptn * 6 + 2];
        c[3] = _p_cut[ptn * 6 + 3];
        c[4] = _p_cut[ptn * 6 + 4];
        c[5] = _p_cut[ptn * 6 + 5];
        draw_chr_cut(app, img, x, y, c[0], c[1], c[2], c[3], c[4], c[5], pri, alpha, zoom);
    }

    /// <summary>
    /// Draws up to two layers of the current step, skipping -1, then counts the step down; a step
    /// with cnt 3 is shown for 3 calls before the next step is loaded.
    /// </summary>
    private void gchr_ptn_ctrl_draw(GameLib app, int idx, int x, int y, int pri, int alpha, int zoom)
    {
        GCHR_PTN_CTRL _p_ctrl = gchr_ptn_ctrl_work[idx];
        PTN_DRAW _p_dat = _p_ctrl.tbl[_p_ctrl.ptn_idx];
        int ri;
        int ptn;
        for (ri = 0; ri < 2; ri++)
        {
            ptn = _p_dat.ptn[ri];
            if (ptn != -1)
            {
                gchr_ptn_draw(app, _p_ctrl.img, _p_ctrl.cut, ptn, x, y, pri, alpha, zoom);
            }
        }
        _p_ctrl.ptn_cnt--;
        if (_p_ctrl.ptn_cnt <= 0)
        {
            gchr_ptn_ctrl_tbl_set(app, idx, _p_ctrl.ptn_idx + 1);
        }
    }

    /// <summary>
    /// Enables the picture mini map only when scr_flg[KEY_DIR_23] is set and the data table has a
    /// row for mapNum; the size comes from image 1. Otherwise mini_map_png_act stays 0 and the grid
    /// map is used.
    /// </summary>
    private void mini_map_png_set(GameLib app, int mapNum)
    {
        app.mini_map_png_act = 0;
        if (app.scr_flg[KEY_DIR_23] != 0)
        {
            for (int ii = 0; mini_map_png_data_tbl[ii][0] != -1; ii++)
            {
                if (mini_map_png_data_tbl[ii][0] == mapNum)
                {
                    int idx = mini_map_png_data_tbl[ii][1];
                    app.mini_map_png_px = mini_map_png_data_tbl[ii][2];
                    app.mini_map_png_py = mini_map_png_data_tbl[ii][3];
                    app.mini_map_png_w = (short)Iget_image_width(shared_data.all_img[1]);
                    app.mini_map_png_h = (short)Iget_image_height(shared_data.all_img[1]);
                    app.mini_map_png_siz = mini_map_png_size_tbl[idx];
                    app.mini_map_png_act = 1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Turns the picture mode off and releases image 1, which mini_map_png_set measures and
    /// mini_map_png_draw shows.
    /// </summary>
    private void mini_map_png_clr(GameLib app)
    {
        app.mini_map_png_act = 0;
        Iimage_free(1);
    }

    private void mini_map_png_draw(GameLib app)
    {
        // Centres the picture: a 960 wide screen and a 600 wide image give mx = 180.
        int mx = (screen_width - app.mini_map_png_w) / 2;
        int my = (screen_height - app.mini_map_png_h) / 2;
        SprReq(shared_data.all_img[1], mx, my, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
        mini_map_pos_draw(app, mx, my);
        mini_map_waku_draw(app, mx, my, app.mini_map_png_w, app.mini_map_png_h);
    }

    /// <summary>
    /// mini_map_obj_pos_set is called even when the picture is not used; it turns its own marker
    /// off in that case. The zoom and cell count are set only for the grid map.
    /// </summary>
    private void game_map_show_init(GameLib app)
    {
        mini_map_png_set(app, app.mapNum);
        mini_map_obj_pos_set(app, app.scr_hensu[3708], app.scr_hensu[3709], app.scr_hensu[3710]);
        if (app.mini_map_png_act != 0)
        {
            return;
        }
        // Viewable cells: a 1200-pixel span gives w = 20. When either side exceeds KEY_DIR_6
        // cells, zoom and cell count both double, to 6 and twice KEY_DIR_6.
        int w = (app.scr_max_x - app.scr_min_x) / 60;
        int h = (app.scr_max_y - app.scr_min_y) / 60;
        int zoom = 3;
        int ps = KEY_DIR_6;
        if (w > ps || h > ps)
        {
            zoom *= 2;
            ps *= 2;
        }
        app.mini_map_zoom = (short)zoom;
        app.mini_map_put_w = app.mini_map_put_h = (short)ps;
    }

    /// <summary>
    /// Clears the shared 2D offset before drawing, then shows the picture map when it is active,
    /// otherwise the grid map centred on 960 by 640.
    /// </summary>
    private void game_map_show(GameLib app)
    {
        shared_data.sys_2d_ofs_x = 0;
        shared_data.sys_2d_ofs_y = 0;
        if (app.mini_map_png_act != 0)
        {
            mini_map_png_draw(app);
            return;
        }
        int px, py, real_w, real_h;
        int w = app.mini_map_put_w;
        int h = app.mini_map_put_h;
        // Shown size: 12 cells at zoom 6 give 12 * 60 / 6 = 120 pixels, so px = (960 - 120) / 2 =
        // 420.
        real_w = (w * 60) / app.mini_map_zoom;
        real_h = (h * 60) / app.mini_map_zoom;
        px = (960 - real_w) / 2;
        py = (640 - real_h) / 2;
        mini_map_write(app, px, py, w, h);
        mini_map_waku_draw(app, px, py, real_w, real_h);
    }

    /// <summary>
    /// Places the object marker on the picture for mapNum, scaling the cell (mx, my) to the image
    /// size siz across the whole map. The cell (0, 0) means no marker.
    /// </summary>
    private void mini_map_obj_pos_set(GameLib app, int mapNum, int mx, int my)
    {
        app.mini_map_obj_act = 0; // 非アクティブ
        if (mx == 0 && my == 0)
        {
            return;
        }
        if (app.scr_flg[KEY_DIR_23] == 0)
        {
            return;
        }
        for (int ii = 0; mini_map_png_data_tbl[ii][0] != -1; ii++)
        {
            if (mini_map_png_data_tbl[ii][0] != mapNum)
            {
                continue;
            }
            int idx = mini_map_png_data_tbl[ii][1];
            int siz = mini_map_png_size_tbl[idx];
            int map_w, map_h, pd_w, pd_h, ed_w, ed_h;
            ed_w = mini_map_png_data_tbl[ii][2];
            ed_h = mini_map_png_data_tbl[ii][3];
            map_w = app.map_size_x * 60;
            map_h = app.map_size_y * 60;
            // E.g. map_size_x 40 gives map_w 2400; mx 10 and siz 200 give 10 * 60 * 200 / 2400 =
            // 50, added to the row's x value.
            pd_w = (mx * 60 * siz) / map_w;
            pd_h = (my * 60 * siz) / map_h;
            app.mini_map_obj_px = (short)(ed_w + pd_w);
            app.mini_map_obj_py = (short)(ed_h + pd_h);
            app.mini_map_obj_act = 1;
            break;

        }
    }
}
