/*
 * Sets up and runs the enemy side of a battle, with all state held in the GameLib passed in.
 * now_monster_set fills the four slots of now_monster_group_tbl, either by rolling a group's
 * candidates plus chest and rock extras or by copying a fixed row. monster_set then reads only
 * those slots, so it must run after now_monster_set. It builds one stat row per filled slot from
 * the six built-in columns of monster_dat_tbl2 and the per-monster columns of file set1_022;
 * shoukan_mon_set does the same for a single monster. The other methods are battle helpers for
 * enemy drawing with a floating bob, enemy names, confused targeting, battle log lines and steal
 * messages, each choosing Japanese or English text by japan.
 */
using UnityEngine;

public partial class gameSystem
{
    // Battle groups (scr_hensu[317]): rows below 150 are four candidate monsters, the least and
    // most count, a monster with a cap and the cap (-1 none); other rows are the monsters
    // themselves. Group 0: one or two of the snowman (24) and the archer (19); group 1: the
    // undead knight (20) alone. The monster lure's bonus jars (220 + tier) and blocks (226 +
    // tier, mayose_ctrl), none shipped: a snowman each.
    private short[][] monster_group_tbl = monster_group_tbl_make(new short[] { 24 },
        new short[] { 24, 19, -1, -1, 1, 2, -1, -1 },
        new short[] { 20, -1, -1, -1, 1, 1, -1, -1 });
    // Monsters, columns 0-5 (the rest comes from set1_022): image (model number, colour in the
    // high byte), size class (1 one area), size percent, level (0-based, monster_set), a value no
    // field code reads, habitat point (seisoku_point_tbl, -1 none; all live in the field). Only
    // the monsters of monster_group_tbl have data; the others, none shipped, are zero rows (the
    // buddy book looks a buddy's number up here too, menu_zukan_ctrl).
    private short[][] monster_dat_tbl2 = {
        new short[6], new short[6], new short[6], new short[6], new short[6], new short[6], new short[6],
        new short[6], new short[6], new short[6], new short[6], new short[6], new short[6], new short[6],
        new short[6], new short[6], new short[6], new short[6], new short[6],
        new short[] { 1, 1, 100, 0, 0, 0 },      // 19 archer
        new short[] { 2, 1, 120, 9, 0, 0 },      // 20 undead knight
        new short[6], new short[6], new short[6],
        new short[] { 0, 1, 100, 0, 0, 0 } };    // 24 snowman
    // Height of a floating monster over the frames of its bobbing (btl_char_disp, sysTim % 40).
    private float[] fuyuu_pos_ofs = fuyuu_pos_ofs_make();
    /// <summary>
    /// Names used instead of btl_mon_name for enemy numbers 197 to 202 while the enemy's
    /// btl_chr_agl is 0, indexed by number minus 197 (emy_name_get_sub); e_hako_name_tbl is the
    /// English set read when japan is false.
    /// </summary>
    private string[] hako_name_tbl;
    private string[] e_hako_name_tbl;
    /// <summary>
    /// Battle log lines indexed by btl_msg_set's sp_idx, passed through get_pname_chg before
    /// logging; e_btl_msg_tbl is the English set.
    /// </summary>
    private string[] btl_msg_tbl;
    private string[] e_btl_msg_tbl;

    /// <summary>
    /// Fills the four slots of now_monster_group_tbl for group tbl_idx, resets mon_set_area_tbl to
    /// -1 and records each distinct monster number in mst_no_keep_tbl. Unused slots stay -1, which
    /// monster_set skips.
    /// </summary>
    private void now_monster_set(GameLib app, int tbl_idx)
    {
        int i = 0;
        int num = 0;
        int num2 = 0;
        sbyte b = 0;
        // num3 is the percent chance per chest roll and num4 the percent chance per rock roll;
        // both can be raised below.
        short num3 = 10;
        short num4 = 12;
        int num5 = 0;
        // num5 counts extras (bonus chest, chests, rocks) and num6 caps them, but only the rock
        // loop checks the cap, so chests placed first use up rock room.
        int num6 = 4;
        int mon_num = 0;
        // Adds the equipment effect 90 and the otachidai effect 19 to the base; effects of 5 and 0
        // give a 15 percent chest chance.
        num3 = (short)(num3 + (soubi_kouka_chk(app, -1, 90) + otachidai_kouka_chk(app, 19)));
        num4 = (short)(num4 + (soubi_kouka_chk(app, -1, 91) + otachidai_kouka_chk(app, 20)));
        // Groups 14 and 99 force a 100 percent chest chance, which also lifts the
        // at-least-two-monsters rule on the extras below.
        if (app.scr_hensu[317] == 14 || app.scr_hensu[317] == 99)
        {
            num3 = 100;
        }
        else
        {
            if (app.scr_hensu[317] == 99 || app.scr_hensu[317] == 99)
            {
                num4 = 100;
            }
        }
        // mst_no_keep_tbl holds distinct monster numbers, with 0 as empty, and b is its fill
        // count.
        for (i = 0; i < 4; i++)
        {
            app.mst_no_keep_tbl[i] = 0;
        }
        for (i = 0; i < 4; i++)
        {
            app.now_monster_group_tbl[i] = -1;
            app.mon_set_area_tbl[i] = -1;
        }
        // num2 is a base slot offset that stays 0 here, so slot i is written as i + num2.
        num2 = 0;
        // Rows below 150 are rolled from candidates; any other row is copied slot for slot further
        // down.
        if (tbl_idx < 150)
        {
            // Columns 4 and 5 are the least and most count. Group 0 has 1 and 2, so mon_num = srnd
            // % 2 + 1 gives 1 or 2; group 1 has 1 and 1 and always gives 1.
            if (monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4])
            {
                mon_num = monster_group_tbl[tbl_idx][5];
            }
            else
            {
                mon_num = srnd(app) % (monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4] + 1) + monster_group_tbl[tbl_idx][4];
            }
            // num7 is the capped monster (column 6), num9 how many of it are placed, and num8
            // counts every roll, accepted or not.
            short num7 = monster_group_tbl[tbl_idx][6];
            short num8 = 0;
            int num9 = 0;
            i = 0;
            while (i < mon_num)
            {
                // A roll under 40 takes candidate 0, 40 to 65 candidate 1, 66 to 89 candidate 2
                // and 90 to 99 candidate 3, weights of 40, 26, 24 and 10 percent.
                int p_num = srnd(app) % 100;
                if (p_num < 40)
                {
                    app.now_monster_group_tbl[i + num2] = monster_group_tbl[tbl_idx][0];
                }
                else
                {
                    if (p_num < 66)
                    {
                        app.now_monster_group_tbl[i + num2] = monster_group_tbl[tbl_idx][1];
                    }
                    else
                    {
                        if (p_num < 90)
                        {
                            app.now_monster_group_tbl[i + num2] = monster_group_tbl[tbl_idx][2];
                        }
                        else
                        {
                            app.now_monster_group_tbl[i + num2] = monster_group_tbl[tbl_idx][3];
                        }
                    }
                }
                // A pick of -1 leaves i unchanged, so the same slot is rolled again; group 1 has
                // three -1 candidates, so 60 percent of its rolls are redone.
                if (app.now_monster_group_tbl[i + num2] != -1)
                {
                    // The capped monster is accepted only while fewer than column 7 of it are
                    // placed; at the cap i is not advanced and the slot is rerolled.
                    if (num7 != -1 && monster_group_tbl[tbl_idx][7] != -1 && num7 == app.now_monster_group_tbl[i + num2])
                    {
                        if (num9 < monster_group_tbl[tbl_idx][7])
                        {
                            // Scans the keep table; num reaching 4 means the number is new, so it
                            // goes into the next free entry and b grows.
                            num = 0;
                            while (num < 4)
                            {
                                if (app.mst_no_keep_tbl[num] == app.now_monster_group_tbl[i + num2])
                                {
                                    break;
                                }
                                num++;
                            }
                            if (num == 4)
                            {
                                app.mst_no_keep_tbl[(int)(b++)] = app.now_monster_group_tbl[i + num2];
                            }
                            num9++;
                            i++;
                        }
                    }
                    else
                    {
                        num = 0;
                        while (num < 4)
                        {
                            if (app.mst_no_keep_tbl[num] == app.now_monster_group_tbl[i + num2])
                            {
                                break;
                            }
                            num++;
                        }
                        if (num == 4)
                        {
                            app.mst_no_keep_tbl[(int)(b++)] = app.now_monster_group_tbl[i + num2];
                        }
                        i++;
                    }
                }
                // After more than 200 rolls the slot being filled takes 30 and rolling stops, so
                // refused picks cannot loop forever.
                num8 += 1;
                if (num8 > 200)
                {
                    app.now_monster_group_tbl[i + num2] = 30;
                    i++;
                    break;
                }
            }
            // Bonus chest 29 needs a free slot, fewer than four distinct numbers, two or more
            // monsters (or a forced chest chance), btl_esc_flg, scr_hensu[20] of at least 95 and a
            // nonzero bonus_kibako_chk.
            if (i < 4 && (int)b < 4 && (i > 1 || num3 >= 100) && app.btl_esc_flg && app.scr_hensu[20] >= 95 && bonus_kibako_chk(app) != 0)
            {
                app.now_monster_group_tbl[i + num2] = 29;
                i++;
                b += 1;
                num5 += 1;
            }
            // Makes emy_takara_num chest rolls, each succeeding with num3 percent chance while a
            // slot is free.
            if (i < 4 && (int)b < 4 && (i > 1 || num3 >= 100))
            {
                // num10 is the highest chest tier; when it is negative the rolls still use srnd
                // but place nothing.
                int num10 = haichi_kibako_idx(app);
                num = 0;
                while (num < app.emy_takara_num)
                {
                    if (srnd(app) % 100 < (int)num3)
                    {
                        int num11 = num10;
                        if (num10 >= 0 && i < 4)
                        {
                            // Steps down from the top tier: each step stops with 75 percent chance
                            // and never goes below 0. From tier 2 the result is 2 with 75 percent,
                            // 1 with about 19 percent and 0 with about 6 percent.
                            for (int j = 0; j < num10; j++)
                            {
                                if (srnd(app) % 100 < 75 || num11 == 0)
                                {
                                    break;
                                }
                                num11--;
                            }
                            // Chest number is 191 plus tier, moved up 6 with 25 percent chance;
                            // tier 1 gives 192 or 198, and 197 to 202 are named from
                            // hako_name_tbl.
                            num11 += 191;
                            if (srnd(app) % 100 < 25)
                            {
                                num11 += 6;
                            }
                            app.now_monster_group_tbl[i + num2] = (short)num11;
                            i++;
                            b += 1;
                            num5 += 1;
                        }
                    }
                    num++;
                }
            }
            // Rocks follow chests with num4 percent chance per roll, the same tier walk from
            // haichi_iwa_idx, and a stop once num5 reaches num6.
            if (i < 4 && (int)b < 4 && (i > 1 || num4 >= 100))
            {
                int num12 = haichi_iwa_idx(app);
                num = 0;
                while (num < app.emy_iwa_num)
                {
                    if (srnd(app) % 100 < (int)num4 && num5 < num6)
                    {
                        int num13 = num12;
                        if (num12 >= 0 && i < 4)
                        {
                            for (int j = 0; j < num12; j++)
                            {
                                if (srnd(app) % 100 < 75 || num13 == 0)
                                {
                                    break;
                                }
                                num13--;
                            }
                            // Rock number is 203 plus tier.
                            num13 += 203;
                            app.now_monster_group_tbl[i + num2] = (short)num13;
                            i++;
                            b += 1;
                            num5 += 1;
                        }
                    }
                    num++;
                }
            }
            return;
        }
        // The row is copied as it stands, so a row of this kind must hold no more than four
        // entries to fit the four slots.
        int num14 = monster_group_tbl[tbl_idx].Length;
        for (i = 0; i < num14; i++)
        {
            app.now_monster_group_tbl[i + num2] = monster_group_tbl[tbl_idx][i];
        }
    }

    /// <summary>
    /// Loads the stat row of one monster into monster_dat_tbl_uni: columns 0 to 5 from
    /// monster_dat_tbl2, the rest from set1_022 as in monster_set.
    /// </summary>
    private void shoukan_mon_set(GameLib app, int mon_no)
    {
        string s = string.Format("set1_{0:D3}", 22);
        int num = file_read(s, app.any_buff, 0, 524288);
        int num2 = (((int)app.any_buff[1] & 255) << 8 | ((int)app.any_buff[0] & 255));
        // Bytes 2 and 3 of the file hold, low byte first, how many 32-bit columns each monster has
        // in the file.
        int num3 = (((int)app.any_buff[3] & 255) << 8 | ((int)app.any_buff[2] & 255));
        int num4 = mon_no;
        for (int i = 0; i <= 5; i++)
        {
            app.monster_dat_tbl_uni[i] = (short)this.monster_dat_tbl2[num4][i];
        }
        for (int i = 0; i < num3; i++)
        {
            // Records sit after the 4-byte header in monster order; with 20 columns, monster 19,
            // column 0 starts at 4 + (19 * 20 + 0) * 4 = 1524.
            num = 4 + (num4 * num3 + i) * 4;
            // Joins four bytes low byte first into one signed 32-bit value, stored from column 6
            // on.
            app.monster_dat_tbl_uni[6 + i] = (((int)app.any_buff[num + 3] & 255) << 24 | ((int)app.any_buff[num + 2] & 255) << 16 | ((int)app.any_buff[num + 1] & 255) << 8 | ((int)app.any_buff[num] & 255));
        }
    }

    /// <summary>
    /// Turns each filled slot of now_monster_group_tbl into a row of monster_dat_tbl and sets
    /// btl_emy_lv; the tbl_idx argument is not read.
    /// </summary>
    private void monster_set(GameLib app, int tbl_idx)
    {
        int num = 0;
        int num2 = 0;
        string s = string.Format("set1_{0:D3}", 22);
        int num3 = file_read(s, app.any_buff, 0, 524288);
        int num4 = (((int)app.any_buff[1] & 255) << 8 | ((int)app.any_buff[0] & 255));
        int num5 = (((int)app.any_buff[3] & 255) << 8 | ((int)app.any_buff[2] & 255));
        int num6 = 0;
        for (num = 0; num < 4; num++)
        {
            num2 = (int)app.now_monster_group_tbl[num];
            // Slots of -1 are skipped and num6 advances only on filled slots, so the rows follow
            // slot order without gaps.
            if (num2 >= 0)
            {
                for (int i = 0; i <= 5; i++)
                {
                    app.monster_dat_tbl[num6][i] = (short)this.monster_dat_tbl2[num2][i];
                }
                // Level comes from column 3 of the built-in table; the undead knight's 9 is kept
                // as 9.
                app.btl_emy_lv[num6] = (int)this.monster_dat_tbl2[num2][3];
                for (int i = 0; i < num5; i++)
                {
                    num3 = 4 + (num2 * num5 + i) * 4;
                    app.monster_dat_tbl[num6][6 + i] = (((int)app.any_buff[num3 + 3] & 255) << 24 | ((int)app.any_buff[num3 + 2] & 255) << 16 | ((int)app.any_buff[num3 + 1] & 255) << 8 | ((int)app.any_buff[num3] & 255));
                }
                num6++;
            }
        }
    }

    /// <summary>
    /// Logs line sp_idx of the battle message table in the current language for time, after
    /// get_pname_chg has processed it.
    /// </summary>
    private void btl_msg_set(GameLib app, int sp_idx, int time)
    {
        if (japan)
        {
            btl_msg_log_set(app, string.Empty, get_pname_chg(app, this.btl_msg_tbl[sp_idx]), time);
            return;
        }
        btl_msg_log_set(app, string.Empty, get_pname_chg(app, this.e_btl_msg_tbl[sp_idx]), time);
    }

    /// <summary>
    /// Gives 0 whichever way the test on the command and the skill turns out.
    /// </summary>
    private int reflect_chk(GameLib app, int idx)
    {
        int num = 0;
        if ((app.btl_com_dat != 2 || (skill_data_tbl[app.skillIdxSta][9] != 41 && skill_data_tbl[app.skillIdxSta][9] != 135)) && ((app.skillIdxSta < 69 || app.skillIdxSta >= 101)))
        {
            return num;
        }
        return num;
    }

    /// <summary>
    /// Per-frame work for battle character idx, whose enemy index is idx - btl_ply_max; its model
    /// is object 8 + enemy index and a second object sits at 126 + enemy index.
    /// </summary>
    private void emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
    {
        int num = 1;
        num += app.emy_draw_add_cnt;
        int num2 = flg;
        // Picks the bob height for this frame from a 40-frame cycle; sysTim 83 reads entry 3.
        float y2 = fuyuu_pos_ofs[app.sysTim % 40];
        int num3 = emy_draw_rate_get(app, idx);
        int num4 = 0;
        int num5 = num4 = num4;
        int num6;
        int num7 = num4;
        num6 = num4;
        flg = num2;
        if (flg == 0 && (app.btl_chr_flg2[idx] & 1024) != 0)
        {
            flg = 1;
        }
        // Bit 4 of btl_chr_flg2 marks a floating enemy; groups 999 and 166 skip the bob, as does a
        // missing model object.
        if ((app.btl_chr_flg2[idx] & 4) != 0 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 166 && GSYS.cobj_data_obj[8 + idx - app.btl_ply_max] != null)
        {
            Vector3 position = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position;
            // Takes off last frame's offset before adding this frame's, so the model bobs around
            // its base height instead of drifting.
            position.y -= app.kp_add_fuyuu_ofs_y[idx];
            position.y += y2;
            GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position = position;
            // Sets the object at 126 + enemy index to a local height of -0.1 minus the bob, the
            // opposite of the model's movement.
            GSYS.cobj_data_obj[126 + idx - app.btl_ply_max].transform.localPosition = new Vector3(0f, -0.1f - y2, 0f);
            // Keeps this frame's offset so the next call can take it off again.
            app.kp_add_fuyuu_ofs_y[idx] = y2;
        }
        if (GSYS.cobj_data_obj[8 + idx - app.btl_ply_max] != null)
        {
            g3d_req(GSYS.cobj_data_obj[8 + idx - app.btl_ply_max]);
            // Animation is skipped only when column 21 has bit 256, the enemy number is 197 or
            // more and btl_chr_agl is 0; any other enemy animates.
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 256) == 0 || app.btl_emy_no[idx - app.btl_ply_max] < 197 || app.btl_chr_agl[idx] != 0)
            {
                btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
            }
        }
        flg = num2;
        // trans_mode is left at 0 for the next drawing.
        app.trans_mode = 0;
    }

    /// <summary>
    /// Fixed at 100 for every enemy.
    /// </summary>
    private int emy_draw_rate_get(GameLib app, int idx)
    {
        int num = 100;
        return num;
    }

    /// <summary>
    /// Full enemy name with the level suffix allowed (mode 1).
    /// </summary>
    private string emy_name_get(GameLib app, int idx)
    {
        return this.emy_name_get_sub(app, idx, 1);
    }

    /// <summary>
    /// Builds an enemy's name from prefixes set by btl_chr_flg2 plus its base name; mode 0 leaves
    /// out the level suffix. Player indices (below btl_ply_max) get an empty string.
    /// </summary>
    private string emy_name_get_sub(GameLib app, int idx, int mode)
    {
        string a = string.Empty;
        if (idx >= app.btl_ply_max)
        {
            // Only with btl_esc_flg can a size prefix appear, giant winning over small when both
            // bits are set; the metal and bomb prefixes are added in both branches.
            if (app.btl_esc_flg)
            {
                if (japan)
                {
                    if ((app.btl_chr_flg2[idx] & 4194304) != 0)
                    {
                        a = "ギガ";
                    }
                    else
                    {
                        if ((app.btl_chr_flg2[idx] & 16777216) != 0)
                        {
                            a = "プチ";
                        }
                    }
                    if ((app.btl_chr_flg2[idx] & 134217728) != 0)
                    {
                        a += "かちん";
                    }
                    // -2147483648 is the sign bit of the 32-bit flag word.
                    if ((app.btl_chr_flg2[idx] & -2147483648) != 0)
                    {
                        a += "ボム";
                    }
                }
                else
                {
                    // Flags giant and metal give "TitanMetal" followed by the base name.
                    if ((app.btl_chr_flg2[idx] & 4194304) != 0)
                    {
                        a = "Titan";
                    }
                    else
                    {
                        if ((app.btl_chr_flg2[idx] & 16777216) != 0)
                        {
                            a = "Dwarf";
                        }
                    }
                    if ((app.btl_chr_flg2[idx] & 134217728) != 0)
                    {
                        a += "Metal";
                    }
                    if ((app.btl_chr_flg2[idx] & -2147483648) != 0)
                    {
                        a += "Bomb";
                    }
                }
            }
            else
            {
                if (japan)
                {
                    if ((app.btl_chr_flg2[idx] & 134217728) != 0)
                    {
                        a += "かちん";
                    }
                    if ((app.btl_chr_flg2[idx] & -2147483648) != 0)
                    {
                        a += "ボム";
                    }
                }
                else
                {
                    if ((app.btl_chr_flg2[idx] & 134217728) != 0)
                    {
                        a += "Metal";
                    }
                    if ((app.btl_chr_flg2[idx] & -2147483648) != 0)
                    {
                        a += "Bomb";
                    }
                }
            }
            // Numbers 197 to 202 with btl_chr_agl 0 take a name from the box table; every other
            // enemy uses its btl_mon_name entry.
            if (app.btl_emy_no[idx - app.btl_ply_max] >= 197 && app.btl_emy_no[idx - app.btl_ply_max] < 203 && app.btl_chr_agl[idx] == 0)
            {
                if (japan)
                {
                    a += this.hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 197];
                }
                else
                {
                    a += this.e_hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 197];
                }
            }
            else
            {
                a += app.btl_mon_name[idx - app.btl_ply_max];
            }
            // In group 999, when mode is nonzero and the enemy number is not 999, appends a level
            // of btl_toppa_klv + 1, full-width in Japanese.
            if (mode != 0 && (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999) && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999)
            {
                if (japan)
                {
                    a = a + "ＬＶ" + get_str_large_num(app, app.btl_toppa_klv + 1, 1);
                }
                else
                {
                    a = a + "Lv" + get_str_large_num(app, app.btl_toppa_klv + 1, 1);
                }
            }
        }
        return a;
    }

    /// <summary>
    /// Returns the equipment effect 72 for character idx, read through soubi_kouka_chk_sub with 1
    /// as its last argument.
    /// </summary>
    private int datk_rand_get(GameLib app, int idx)
    {
        int num = 0;
        num = soubi_kouka_chk_sub(app, idx, 72, 1);
        return num;
    }

    /// <summary>
    /// Returns 1 when target tag has none of the bits in 17432576 set in btl_chr_flg, else 0.
    /// </summary>
    private int btl_atk_chk(GameLib app, int tag)
    {
        int num = 0;
        int p_03 = atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], -1);
        if (app.btl_com_dat != 1)
        {
            p_03 = 0;
        }
        if ((app.btl_chr_flg[tag] & 17432576) == 0)
        {
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// Returns get_item_cnt unchanged.
    /// </summary>
    private int get_item_draw_height(GameLib app)
    {
        return app.get_item_cnt;
    }

    /// <summary>
    /// Picks who a confused character idx acts on, starting from its target tag.
    /// </summary>
    private int konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx)
    {
        int num = 0;
        // Command 2 or 9 with a skill whose column 12 is -2 always hits the user itself, before
        // any random roll.
        if ((app.btl_com_dat == 2 || app.btl_com_dat == 9) && skill_data_tbl[skl_idx][12] == -2)
        {
            return idx;
        }
        // Keeps the chosen target with 20 percent chance; otherwise a second roll picks players
        // (num 0) or enemies (num 1) at even odds.
        if (srnd(app) % 100 < 20)
        {
            return tag;
        }
        if (srnd(app) % 100 < 50)
        {
            num = 1;
        }
        // When tag_emy_chr_chg_chk gives 0 the target stays, though both rolls have already been
        // drawn from srnd.
        if (tag_emy_chr_chg_chk(app) == 0)
        {
            return tag;
        }
        if (num == 0)
        {
            if (tag >= app.btl_ply_max)
            {
                // A target on the wrong side is replaced by a random one on the other side through
                // target_reset; a target already on the picked side is kept. An enemy target with
                // num 0 becomes srnd % btl_ply_max.
                int idx2 = srnd(app) % app.btl_ply_max;
                tag = target_reset(app, idx2, 1);
            }
        }
        else
        {
            if (tag < app.btl_ply_max)
            {
                int idx2 = srnd(app) % app.btl_emy_max + app.btl_ply_max;
                tag = target_reset(app, idx2, 1);
            }
        }
        return tag;
    }

    /// <summary>
    /// Gives item_no from enemy idx and writes the matching message into steal_msg[steal_msg_idx];
    /// steal_msg_idx is read but not moved here. skl_msg picks "received" wording over "stole".
    /// </summary>
    private void steal_item_set(GameLib app, int item_no, int idx, int rare, bool skl_msg)
    {
        // Items 100 to 179 are weapons and go to the weapon list instead of the item counts.
        if (item_no >= 100 && item_no < 180)
        {
            if (get_have_wep_num(app) < get_now_wep_have_max(app))
            {
                // Makes the weapon at the enemy's level with rare, then stores its weapon slot so
                // the message can name it.
                app.steal_wep_set_idx[(int)app.steal_msg_idx] = (short)btl_wep_get(app, item_no, app.btl_emy_lv[idx - app.btl_ply_max], rare);
                if (japan)
                {
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰った", get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
                    return;
                }
                else
                {
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}!", get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received!", get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
                    return;
                }
            }
            else
            {
                // When the weapon list is full nothing is added, and the name comes from the plain
                // item tables.
                if (japan)
                {
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[item_no]);
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰ったが持ちきれない", gameSystem.item_nam_tbl[item_no]);
                    return;
                }
                else
                {
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", gameSystem.e_item_nam_tbl[item_no]);
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received, but cannot carry anymore...", gameSystem.e_item_nam_tbl[item_no]);
                    return;
                }
            }
        }
        else
        {
            // An ordinary item is added only while fewer than 99 are held; at 99 only the
            // cannot-carry message is written.
            if (get_have_item_num(app, item_no, 0) < 99)
            {
                item_chk(app, item_no, 1);
                if (japan)
                {
                    // Skill type 204 in the current skill's column 9 uses "dropped" wording,
                    // overriding skl_msg for ordinary items only.
                    if (skill_data_tbl[app.skillIdxSta][9] == 204)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を落とした", gameSystem.item_nam_tbl[item_no]);
                        return;
                    }
                    else
                    {
                        if (!skl_msg)
                        {
                            app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", gameSystem.item_nam_tbl[item_no]);
                            return;
                        }
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰った", gameSystem.item_nam_tbl[item_no]);
                        return;
                    }
                }
                else
                {
                    if (skill_data_tbl[app.skillIdxSta][9] == 204)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} dropped!", gameSystem.e_item_nam_tbl[item_no]);
                        return;
                    }
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}!", gameSystem.e_item_nam_tbl[item_no]);
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received!", gameSystem.e_item_nam_tbl[item_no]);
                    return;
                }
            }
            else
            {
                if (japan)
                {
                    if (skill_data_tbl[app.skillIdxSta][9] == 204)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を落としたが持ちきれない", gameSystem.item_nam_tbl[item_no]);
                        return;
                    }
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[item_no]);
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰ったが持ちきれない", gameSystem.item_nam_tbl[item_no]);
                    return;
                }
                else
                {
                    if (skill_data_tbl[app.skillIdxSta][9] == 204)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} dropped, but cannot carry anymore...", gameSystem.e_item_nam_tbl[item_no]);
                        return;
                    }
                    if (!skl_msg)
                    {
                        app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", gameSystem.e_item_nam_tbl[item_no]);
                        return;
                    }
                    app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received, but cannot carry anymore...", gameSystem.e_item_nam_tbl[item_no]);
                }
            }
        }
    }
}
