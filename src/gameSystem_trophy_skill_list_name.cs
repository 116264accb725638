/*
 * Turns saved counters into trophy tier flags, builds the skill list that menus and battle read
 * for a party member or buddy, and converts names between text and their stored form. It also
 * draws the mini map and its warp and shop markers. Game state lives in app.scr_hensu (counters
 * and settings) and app.scr_flg (byte flags, including the stored names), and results go back into
 * those arrays or into app.have_item_list with its count app.have_item_list_max. Names must be
 * decoded into app.ply_name_tbl by name_str_set before the placeholder expanders, which read that
 * table, can show them.
 */
using UnityEngine;
using System;  // Enumのため
using System.Linq;
using System.Text;

public partial class gameSystem
{
    // Level of attribute n for character chr at scr_hensu[zoku_lv_idx[n] + chr], 8 characters each
    // (896.., gameSystem_skill_tables_btl_exp.cs:2043 reads 896 + chr + attr * 8).
    private int[] zoku_lv_idx = { 896, 904, 912, 920, 928 };
    // Group g's skills run from skill_start_tbl[g] to before [g + 1]: the skill lists of modes 9-13
    // (groups 0-4) and 18 (the status skill view's group tab, the hero's number as g). None is
    // known: every group is empty.
    private int[] skill_start_tbl = { 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Unlock thresholds for the six buddy skill slots, indexed by slot minus 8. A slot opens when
    /// the buddy's value read in use_skill_list_set, plus one, reaches the entry.
    /// </summary>
    private sbyte[] otomon_skill_kaihou_lv_tbl;
    // Characters a name is stored with (two scr_flg bytes per character, the index here): codes
    // 0-66 are narrow and take one of the ten cells, 67 and up are full-width and take two
    // (name_data_set, gameSystem_name_input_ctrl_draw.cs). Letters, digits and a few signs, then 81 hiragana (67-147, with the
    // long-vowel mark) and 81 katakana (148-228), as the name entry groups them (get_input_info).
    private string name_str_tbl =
        "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 !?.-" +
        "あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよらりるれろわをん" +
        "がぎぐげござじずぜぞだぢづでどばびぶべぼぱぴぷぺぽぁぃぅぇぉっゃゅょー" +
        "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲン" +
        "ガギグゲゴザジズゼゾダヂヅデドバビブベボパピプペポァィゥェォッャュョヴ";
    // Buddy names by buddy number: 0 and 1, the two a new game puts at scr_hensu[248]/[249].
    private string[] otomon_name = { "オトモン１", "オトモン２" };
    /// <summary>
    /// English names for the same buddy numbers, used when japan is false; each must line up with
    /// otomon_name entry for entry.
    /// </summary>
    private string[] e_otomon_name = { "Buddy 1", "Buddy 2" };

    /// <summary>
    /// Recomputes achievement tiers from counters. With idx -1 it walks every counter in
    /// trr_def_idx and passes 1 to the exec step; otherwise it checks only the counter numbered
    /// idx, which should match a case label. Tiered counters write 1 to 3 into a scr_flg byte, and
    /// below the lowest threshold the byte is not written.
    /// </summary>
    private void trophy_data_chk(GameLib app, int idx)
    {
        int i, j, k, l, g;
        int loopCnt = 1;
        long hensu;
        // Counter numbers checked on a full pass, in this order; every entry has its own case
        // below.
        int[] trr_def_idx = new int[]{
1097,
1099,
1101,
1003,
1012,
1009,
1085,
1103,
1010,
1106,
1079,
1005,
1078,
1049,
1048
};


        int trr_do = 0;

        // -1 selects the full pass, and trr_do tells the exec step which kind of pass this is.
        if (idx == -1)
        {
            loopCnt = trr_def_idx.Length;
            trr_do = 1;
        }

        for (i = 0; i < loopCnt; i++)
        {
            if (idx == -1)
            {
                g = trr_def_idx[i];
            }
            else
            {
                g = idx;
            }

            // Resets the recorded counter and old flag to -1, so a case that makes no req call
            // reaches exec with nothing recorded.
            tropy_data_analytics_achivement_init(app);

            switch (g)
            {
                case 1097:
                    // Example: a count of 60000 fails the 100000 test and passes 50000, so flag
                    // 160 becomes 2.
                    hensu = sint_get(app, app.scr_hensu, 1097);
                    // The req call comes before the tier write so it captures the flag as it was
                    // before this check.
                    tropy_data_analytics_achivement_req(app, g, 160);
                    if (hensu >= 100000)
                    {
                        app.scr_flg[160] = (sbyte)3;
                    }
                    else if (hensu >= 50000)
                    {
                        app.scr_flg[160] = (sbyte)2;
                    }
                    else if (hensu >= 5000)
                    {
                        app.scr_flg[160] = (sbyte)1;
                    }

                    break;
                // These counters (and 1009, 1010, 1079, 1005) are only read: no flag is written
                // and exec sees no request.
                case 1099:
                    hensu = sint_get(app, app.scr_hensu, 1099);
                    break;
                case 1101:
                    hensu = sint_get(app, app.scr_hensu, 1101);
                    break;
                case 1003:
                    hensu = sint_get(app, app.scr_hensu, 1003);
                    break;
                case 1085:
                    hensu = sint_get(app, app.scr_hensu, 1085);
                    break;
                case 1012:
                    // Read straight from the array rather than through sint_get; 49 gives tier 1
                    // and 50 gives tier 2.
                    hensu = app.scr_hensu[1012];
                    tropy_data_analytics_achivement_req(app, g, 162);
                    if (hensu >= 200)
                    {
                        app.scr_flg[162] = (sbyte)3;
                    }
                    else if (hensu >= 50)
                    {
                        app.scr_flg[162] = (sbyte)2;
                    }
                    else if (hensu >= 10)
                    {
                        app.scr_flg[162] = (sbyte)1;
                    }

                    break;
                case 1009:
                    hensu = app.scr_hensu[1009];
                    break;
                case 1103:
                    // Read with slong_get into the long hensu, since its thresholds reach 1000000.
                    hensu = slong_get(app, app.scr_hensu, 1103);
                    tropy_data_analytics_achivement_req(app, g, 163);
                    if (hensu >= 1000000)
                    {
                        app.scr_flg[163] = (sbyte)3;
                    }
                    else if (hensu >= 100000)
                    {
                        app.scr_flg[163] = (sbyte)2;
                    }
                    else if (hensu >= 10000)
                    {
                        app.scr_flg[163] = (sbyte)1;
                    }

                    break;
                case 1010:
                    hensu = sint_get(app, app.scr_hensu, 1010);
                    break;
                case 1106:
                    hensu = app.scr_hensu[1106];
                    k = 0;
                    for (j = 0; j < map_item_max_tbl.Length; j++)
                    {
                        for (l = 0; l < map_item_max_tbl[j].Length; l++)
                        {
                            if (map_item_max_tbl[j][l] > 0) k += map_item_max_tbl[j][l];
                        }
                    }
                    tropy_data_analytics_achivement_req(app, g, 161);
                    // Thresholds 50, 100 and 300 give tiers 1 to 3 for flag 161.
                    if (hensu >= 300)
                    {
                        app.scr_flg[161] = (sbyte)3;
                    }
                    else if (hensu >= 100)
                    {
                        app.scr_flg[161] = (sbyte)2;
                    }
                    else if (hensu >= 50)
                    {
                        app.scr_flg[161] = (sbyte)1;
                    }
                    break;

                case 1079:
                    // This count comes from three array positions combined by sint_get2.
                    hensu = sint_get2(app, app.scr_hensu, 1079, 1080, 1081);
                    break;
                case 1005:
                    hensu = sint_get(app, app.scr_hensu, 1005);
                    break;
                case 1078:
                    hensu = app.scr_hensu[1078];
                    tropy_data_analytics_achivement_req(app, g, 164);
                    if (hensu >= 999)
                    {
                        app.scr_flg[164] = (sbyte)3;
                    }
                    else if (hensu >= 100)
                    {
                        app.scr_flg[164] = (sbyte)2;
                    }
                    else if (hensu >= 10)
                    {
                        app.scr_flg[164] = (sbyte)1;
                    }
                    break;
                case 1049:
                    hensu = app.scr_hensu[1049];
                    tropy_data_analytics_achivement_req(app, g, 165);
                    // Only two tiers here and for 1048: 10 gives 1, 100 gives 2.
                    if (hensu >= 100)
                    {
                        app.scr_flg[165] = (sbyte)2;
                    }
                    else if (hensu >= 10)
                    {
                        app.scr_flg[165] = (sbyte)1;
                    }
                    break;
                case 1048:
                    hensu = app.scr_hensu[1048];
                    tropy_data_analytics_achivement_req(app, g, 166);
                    if (hensu >= 100)
                    {
                        app.scr_flg[166] = (sbyte)2;
                    }
                    else if (hensu >= 10)
                    {
                        app.scr_flg[166] = (sbyte)1;
                    }
                    break;

            }

            // Runs once per checked counter, after that counter's flag has been written.
            tropy_data_analytics_achivement_exec(app, trr_do);
        }
        return;
    }

    /// <summary>
    /// Leaves trppy_data_ana_ach_fidx unchanged; only the counter number and old flag value are
    /// cleared.
    /// </summary>
    void tropy_data_analytics_achivement_init(GameLib app)
    {
        trppy_data_ana_ach_hidx = -1; trppy_data_ana_ach_fmem = -1;
    }
    void tropy_data_analytics_achivement_req(GameLib app, int hidx, int fidx)
    {
        trppy_data_ana_ach_hidx = hidx;
        trppy_data_ana_ach_fidx = fidx;
        // Masking with 0xff turns the signed byte into 0 to 255, so a stored -1 is recorded as
        // 255.
        trppy_data_ana_ach_fmem = ((app.scr_flg[fidx]) & 0xff);
    }

    void tropy_data_analytics_achivement_exec(GameLib app, int rechk = 0)
    {

        // Returns at once, so the recorded values are not used here.
        return;
    }
    // 使用できるスキルをセット
    private void use_skill_list_set(GameLib app, int zoku, int chr, int mode)
    {
        // Rebuilds app.have_item_list from empty with skill numbers for character chr and returns
        // the count in have_item_list_max. chr 0 to 5 are party members and chr 6 and up are
        // buddies; a negative chr leaves the list empty. For members, mode picks the range and
        // filter, and zoku is either an attribute bit mask or, for mode 18, a group number.
        int i, j, top, max;
        // Usable level per attribute; -1 means no slot gives that attribute, and it then fails any
        // non-negative level requirement.
        int[] zoku_lv = new int[5] { -1, -1, -1, -1, -1 };

        // Resetting first means that every mode, including 16 which adds nothing, starts from an
        // empty list.
        app.have_item_list_max = 0;

        // 所持キャラ
        if (chr >= 0 && chr < 6)
        {
            // 戦闘用スキル
            if (mode <= 2)
            {
                // Each member has three slots at 864, 865 and 866 + chr*4, each holding an
                // attribute number or -1. The slot's level comes from zoku_lv_idx plus one and is
                // capped by the slot's limit at 840, 848 or 856 + chr. Example: stored level 7
                // gives 8, and a limit of 5 brings it down to 5.
                if (app.scr_hensu[864 + chr * 4] != -1)
                {
                    zoku_lv[app.scr_hensu[864 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[864 + chr * 4]] + chr];
                    zoku_lv[app.scr_hensu[864 + chr * 4]]++;
                    if (zoku_lv[app.scr_hensu[864 + chr * 4]] > app.scr_hensu[840 + chr])
                    {
                        zoku_lv[app.scr_hensu[864 + chr * 4]] = app.scr_hensu[840 + chr];
                    }
                }
                if (app.scr_hensu[865 + chr * 4] != -1)
                {
                    zoku_lv[app.scr_hensu[865 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[865 + chr * 4]] + chr];
                    zoku_lv[app.scr_hensu[865 + chr * 4]]++;
                    // The second slot's limit applies when its attribute differs from the first
                    // slot's, or when its limit is above the first slot's. With a shared attribute
                    // and a limit not above the first, no cap is applied here, so the value stays
                    // at stored level plus one.
                    if (app.scr_hensu[865 + chr * 4] != app.scr_hensu[864 + chr * 4] || app.scr_hensu[848 + chr] > app.scr_hensu[840 + chr])
                    {
                        if (zoku_lv[app.scr_hensu[865 + chr * 4]] > app.scr_hensu[848 + chr])
                        {
                            zoku_lv[app.scr_hensu[865 + chr * 4]] = app.scr_hensu[848 + chr];
                        }
                    }
                }
                if (app.scr_hensu[866 + chr * 4] != -1)
                {
                    zoku_lv[app.scr_hensu[866 + chr * 4]] = app.scr_hensu[zoku_lv_idx[app.scr_hensu[866 + chr * 4]] + chr];
                    zoku_lv[app.scr_hensu[866 + chr * 4]]++;
                    // Same rule for the third slot, compared against whichever earlier slot shares
                    // its attribute.
                    if ((app.scr_hensu[866 + chr * 4] != app.scr_hensu[865 + chr * 4]
                    && app.scr_hensu[866 + chr * 4] != app.scr_hensu[864 + chr * 4])
                    || (app.scr_hensu[866 + chr * 4] == app.scr_hensu[864 + chr * 4]
                    && app.scr_hensu[856 + chr] > app.scr_hensu[840 + chr])
                    || (app.scr_hensu[866 + chr * 4] == app.scr_hensu[865 + chr * 4]
                    && app.scr_hensu[856 + chr] > app.scr_hensu[848 + chr]))
                    {
                        if (zoku_lv[app.scr_hensu[866 + chr * 4]] > app.scr_hensu[856 + chr])
                        {
                            zoku_lv[app.scr_hensu[866 + chr * 4]] = app.scr_hensu[856 + chr];
                        }
                    }
                }

                // Item 237 raises attributes 0 to 2 to at least 50. The 99 override below comes
                // after it, so the override wins when both apply.
                if (chr_soubi_chk(app, btl_tairetu_idx_get(app, chr), 237 /*天の鎖*/) != 0)
                {
                    if (zoku_lv[0] < 50) zoku_lv[0] = 50;
                    if (zoku_lv[1] < 50) zoku_lv[1] = 50;
                    if (zoku_lv[2] < 50) zoku_lv[2] = 50;
                }
                if (chr_soubi_chk(app, btl_tairetu_idx_get(app, chr), 236 /*天の鎖改*/) != 0
                || chr_soubi_chk(app, btl_tairetu_idx_get(app, chr), 238 /*地の鎖改*/) != 0
                || otachidai_kouka_chk(app, KEY_DIR_13) != 0/*八点直系：戦闘中は全属性適正１*/)
                {
                    zoku_lv[0] = 99;
                    zoku_lv[1] = 99;
                    zoku_lv[2] = 99;
                }

                // Bit i of zoku selects attribute i, 0 to 3. Example: zoku 5 lists the ranges of
                // attributes 0 and 2, each from skl_start_tbl[i] for skl_max_tbl[i] skills.
                for (i = 0; i < 4; i++)
                {
                    if ((zoku & (1 << i)) != 0)
                    {
                        top = skl_start_tbl[i];
                        max = top + skl_max_tbl[i];
                        for (j = top; j < max; j++)
                        {
                            // Learned skills are bits in 15 array entries per character starting
                            // at 602 + chr*15; skill j sits at bit j+1.
                            if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, j + 1) != 0)
                            {
                                // Mode 2 ignores the level requirement in column 7; the other
                                // modes need the attribute level to reach it.
                                if (zoku_lv[i] >= skill_data_tbl[j][7] || mode == 2) //	skill_data[ ][7] enable_level								
                                {
                                    // Mode 0 and mode 2 take every learned skill that passed, and
                                    // mode 1 only those whose column 3 is below 12. Any other mode
                                    // at or below 2 adds nothing.
                                    if (mode == 2 || (mode == 1 && skill_data_tbl[j][3] < 12 || mode == 0))
                                    {
                                        app.have_item_list[app.have_item_list_max++] = (short)j;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // ﾌｨｰﾙﾄﾞ使用可
            else if (mode == 4)
            {
                // Field list: learned skills 0 to 112 whose column 3 is below 12, with no
                // attribute or level filter.
                for (i = 0; i < 113; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
                    {
                        if (skill_data_tbl[i][3] < 12)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                }
            }
            else if (mode == 5)
            {
                // Same column 3 filter, over skills 69 to 100 only.
                for (i = 69; i < 101; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
                    {
                        if (skill_data_tbl[i][3] < 12)
                        {
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                        }
                    }
                }
            }
            // グループ技
            else if (mode >= 9 && mode <= 13)
            {
                // Group g's range is skill_start_tbl[g] up to the next entry, so that table needs
                // one entry more than the last group used.
                for (i = skill_start_tbl[mode - 9]; i < skill_start_tbl[mode - 9 + 1]; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
            else if (mode == 14)
            {
                // Checks equipped items 57 to 99 and lists the skill each grants through
                // jewel_use_skill, which needs 43 entries.
                for (i = 57; i < 100; i++)
                {
                    if (ace_soubi_chk(app, btl_tairetu_idx_get(app, chr), i) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = jewel_use_skill[i - 57];
                    }
                }
            }
            else if (mode == 15)
            {
                // Learned skills 194 to 231, with no column 3 filter.
                for (i = 194; i < 232; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
            else if (mode == 19)
            {
                for (i = 101; i < 113; i++)
                {
                    // Reads the bits at base 602 whatever chr is, that is, the bits of character
                    // 0.
                    if (sint_bit_get(app, app.scr_hensu, 602, 15, i + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
            else if (mode == 16)
            {
                // Builds no list. It refreshes the combo data, sets the names of the six entries,
                // and stores the combo count in bcombo_save_max, leaving have_item_list_max at 0.
                bskill_data_chk(app);

                for (j = 0; j < 6; j++)
                {
                    bcom_name_set(app, chr, j);
                }

                app.bcombo_save_max = (sbyte)bcom_set_max_get(app, chr);
            }
            // 属性別一覧
            else if (mode == 17)
            {
                // Lists every skill of the selected attributes. Unlearned ones are stored as
                // number + 999, so skill 12 not yet learned appears as 1011 and callers can tell
                // the two apart.
                for (i = 0; i < 4; i++)
                {
                    if ((zoku & (1 << i)) != 0)
                    {
                        top = skl_start_tbl[i];
                        max = top + skl_max_tbl[i];
                        for (j = top; j < max; j++)
                        {
                            if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, j + 1) != 0)
                            {
                                app.have_item_list[app.have_item_list_max++] = (short)j;
                            }
                            else
                            {
                                app.have_item_list[app.have_item_list_max++] = (short)(j + 999);
                            }
                        }
                    }
                }
            }
            // グループ別一覧
            else if (mode == 18)
            {
                // zoku is a group number here, so zoku + 1 must stay inside skill_start_tbl.
                for (i = skill_start_tbl[zoku]; i < skill_start_tbl[zoku + 1]; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                    else
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)(i + 999);
                    }
                }
            }
            else
            {
                // Any other mode (3, 6 to 8, or above 19) lists learned skills 69 to 112.
                for (i = 69; i < 113; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * 15, 15, i + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
        }
        // 所持オトモン
        else if (chr >= 6)
        {
            if (mode == 19)
            {
                // Same as the member case: bits at base 602, skills 101 to 112.
                for (i = 101; i < 113; i++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602, 15, i + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
            else
            {
                // Buddy slots are parameters 8 to 13 of the buddy numbered scr_hensu[248 + chr -
                // 6]. A slot's skill is listed when that parameter is not -1 and the value found
                // through scr_hensu[1050 + position - 3] and scr_hensu[738 + ...], plus one,
                // reaches the slot's threshold.
                for (i = 8; i < 14; i++)
                {
                    if (otomon_para_get(app, app.scr_hensu[248 + (chr - 6)], i, 0) != -1
                    && app.scr_hensu[738 +
                    app.scr_hensu[1050 + btl_tairetu_idx_get2(app, chr) - 3]]
                    + 1 >= otomon_skill_kaihou_lv_tbl[i - 8])
                    {
                        app.have_item_list[app.have_item_list_max++] =
                        (short)otomon_para_get(app, app.scr_hensu[248 + (chr - 6)], i, 0);
                    }
                    else if (mode == 17)
                    {
                        // Mode 17 adds a placeholder holding the slot number plus 999, not a skill
                        // number, so the list keeps one row per slot.
                        app.have_item_list[app.have_item_list_max++] = (short)(i - 8 + 999);
                    }
                    else
                    {
                        // In any other mode the first closed slot ends the scan, so later slots
                        // are never listed even if open.
                        break;
                    }

                }

                // ファミリースキル追加
                if (app.battle_flg)
                {
                    // In battle, a buddy with equipment effect 159 also gets the skill in
                    // main_koudou_data[0, 3] when that action's type is 2 and its number is below
                    // KEY_DIR_31.
                    if (soubi_kouka_chk(app, btl_area_chr_get(app, app.btl_chr_area[btl_tidx_get(app, chr)] - 3), 159) != 0 && app.main_koudou_data[0, 1] == 2 && app.main_koudou_data[0, 3] < KEY_DIR_31/*戦闘関連グループ技*/)
                    {
                        for (i = 0; i < app.have_item_list_max; i++)
                        {
                            if (app.have_item_list[i] == app.main_koudou_data[0, 3])
                            {
                                break;
                            }
                        }
                        // The scan above ends with i equal to the count only when the skill was
                        // not found, so no duplicate is added.
                        if (i == app.have_item_list_max)
                        {
                            app.have_item_list[app.have_item_list_max++] = app.main_koudou_data[0, 3];
                        }
                    }

                    // ドラゴン追加
                    if (btl_tag_energy_chk(app, btl_tairetu_idx_get2(app, chr), 0) == KEY_DIR_10)
                    {
                        // Adds both rand_mag_dat entries, each only if absent, so at most two
                        // entries are added.
                        for (j = 0; j < 2; j++)
                        {
                            for (i = 0; i < app.have_item_list_max; i++)
                            {
                                if (app.have_item_list[i] == app.rand_mag_dat[j])
                                {
                                    break;
                                }
                            }
                            if (i == app.have_item_list_max)
                            {
                                app.have_item_list[app.have_item_list_max++] = app.rand_mag_dat[j];
                            }
                        }
                    }
                }
            }
        }
    }
    // プレイヤー名をセットする
    private string get_pname_chg(GameLib app, string name)
    {
        StringBuilder buf = new StringBuilder();
        string tmp = string.Empty;
        string chr;
        int chr_no = -1;

        if (name != string.Empty)
        {
            int loop_chara;
            int n = name.Length;
            for (loop_chara = 0; loop_chara < n; loop_chara++)
            {
                chr = name[loop_chara].ToString();

                if (chr == "%")
                {
                    loop_chara++;
                    switch (name[loop_chara])
                    {
                        case 'P':
                            loop_chara++;
                            chr_no = int.Parse(name.Substring(loop_chara, 1));
                            // With d of 8 or more both the marker and the digit are consumed, but
                            // only the '%' is kept.
                            if (chr_no < 8)
                            {
                                chr = app.ply_name_tbl[chr_no];
                            }
                            break;

                        case 'I':
                            loop_chara++;
                            chr_no = int.Parse(name.Substring(loop_chara, 1));
                            if (chr_no < app.player_max)
                            {
                                chr_no = app.scr_hensu[269 + chr_no];
                                chr = app.ply_name_tbl[chr_no];
                            }
                            break;
                        default:
                            // Steps back so the character after an unknown marker is copied as
                            // plain text after the '%'.
                            loop_chara--;
                            break;
                    }
                }
                buf.Append(chr);
            }
            tmp = buf.ToString();
        }
        return tmp;
    }

    // セーブするとき使う、CHG用の名前セット
    private string get_sav_pname_chg(GameLib app, string name, int slot)
    {
        // Same expansion as get_pname_chg, but only %P, and names come from save slot slot's copy
        // in sav_tmp_dat_name, so a save screen can show a slot's names without loading it.
        StringBuilder buf = new StringBuilder();
        string tmp = string.Empty;
        string chr;
        int chr_no = -1;

        if (name != string.Empty)
        {
            int loop_chara;
            int n = name.Length;
            for (loop_chara = 0; loop_chara < n; loop_chara++)
            {
                chr = name.Substring(loop_chara, 1);

                if (chr == "%")
                {
                    loop_chara++;
                    switch (name[loop_chara])
                    {
                        case 'P':
                            loop_chara++;
                            chr_no = int.Parse(name.Substring(loop_chara, 1));
                            if (chr_no < 8)
                            {
                                chr = app.sav_tmp_dat_name[slot][chr_no];
                            }
                            break;
                        default:
                            loop_chara--;
                            break;
                    }
                }
                buf.Append(chr);
            }
            tmp = buf.ToString();
        }
        return tmp;
    }

    // キャラで表示名をセットする
    private string get_chr_name(GameLib app, int chr_no)
    {
        //PC名
        string tmp = string.Empty;

        // Characters 0 to 3 use the player name table directly in Japanese, while English expands
        // the English table entry. Characters 4 and 5 use chr_name_tbl and its English twin, and 6
        // and up use the buddy name of the buddy number stored at scr_hensu[248 + chr_no - 6].
        if (chr_no < 4)
        {
            if (japan)
            {
                tmp = (app.ply_name_tbl[chr_no]);
            }
            else
            {

                tmp = (get_pname_chg(app, e_chr_name_tbl[chr_no]));
            }

        }
        else if (chr_no >= 6)
        {
            //オトモン名
            if (japan)
            {
                tmp = (get_pname_chg(app, otomon_name[app.scr_hensu[248 + (chr_no - 6)]]));
            }
            else
            {
                tmp = (get_pname_chg(app, e_otomon_name[app.scr_hensu[248 + (chr_no - 6)]]));
            }
        }
        else
        {
            //その他キャラ
            if (japan)
            {
                tmp = (get_pname_chg(app, chr_name_tbl[chr_no]));
            }
            else
            {
                tmp = (get_pname_chg(app, e_chr_name_tbl[chr_no]));
            }
        }

        return (tmp);
    }
    /// <summary>
    /// Decodes character chr_no's stored name into ply_name_tbl. Ten cells of two bytes start at
    /// 1112 + chr_no*20, so character 2's name starts at 1152.
    /// </summary>
    private void name_str_set(GameLib app, int chr_no)
    {
        int i, j;
        int idx = 1112 + chr_no * 10 * 2;

        app.ply_name_tbl[chr_no] = string.Empty;
        for (i = 0; i < 10; i++)
        {
            // Each byte is masked before the bytes are joined low byte first, and the cast to
            // short turns an empty cell (both bytes -1) into -1. Example: bytes 70 and 0 give code
            // 70.
            j = (short)((app.scr_flg[idx + (i * 2)] & 0xff) |
                               ((app.scr_flg[idx + (i * 2 + 1)] & 0xff) << 8));

            if (j != -1)
            {
                app.ply_name_tbl[chr_no] = app.ply_name_tbl[chr_no] + name_str_tbl[j];
                // A code of 67 or more is a wide character filling two cells, so its second cell
                // is skipped.
                if (j >= 67)
                {
                    i++;
                }
            }
        }
    }

    private void name_data_set(GameLib app, string name, int chr_no)
    {
        // Encodes name into character chr_no's ten cells, the reverse of name_str_set. Every cell
        // is first set to -1 (empty). Characters missing from name_str_tbl are dropped, and
        // writing stops once ten cells are used. Example: "Aあ" stores 0 in cell 0 and 67 in cell
        // 1, leaves cell 2 empty, and ends with k at 3.
        int i, j, k, idx;
        int len;

        idx = 1112 + chr_no * 10 * 2;

        for (i = 0; i < 10; i++)
        {
            app.scr_flg[idx + i * 2] = -1;
            app.scr_flg[idx + i * 2 + 1] = -1;
        }

        len = name.Length;
        for (i = 0, k = 0; i < len && k < 10; i++)
        {
            j = name_str_tbl.IndexOf(name[i].ToString());
            if (j >= 0)
            {
                app.scr_flg[idx + k * 2] = (sbyte)(j & 0xff);
                // The high byte is kept so that name_str_set can rebuild the full code.
                app.scr_flg[idx + k * 2 + 1] = (sbyte)((j >> 8) & 0xff);
                k++;

                if (j >= 67)
                {
                    // Advancing past the second cell leaves it at -1, which the decoder skips.
                    k++;
                }
            }
        }
    }
    private string get_quest_setumei_chg(GameLib app, string name)
    {
        // Same %P expansion as get_pname_chg, without %I.
        StringBuilder buf = new StringBuilder();
        string tmp = string.Empty;
        string chr;
        int chr_no = 0;

        if (name != string.Empty)
        {
            int loop_chara;
            int n = name.Length;
            for (loop_chara = 0; loop_chara < n; loop_chara++)
            {
                chr = name.Substring(loop_chara, 1);

                if (chr == "%")
                {
                    loop_chara++;
                    switch (name[loop_chara])
                    {
                        case 'P':
                            loop_chara++;
                            chr_no = int.Parse(name.Substring(loop_chara, 1));
                            if (chr_no < 8)
                            {

                                chr = app.ply_name_tbl[chr_no];
                            }
                            break;
                        default:
                            loop_chara--;
                            break;
                    }
                }
                buf.Append(chr);
            }
            tmp = buf.ToString();
        }
        return tmp;
    }

    private string get_tut_pname_chg(GameLib app, string name)
    {
        // Replaces every '&' and the character after it with a name or a question-mark
        // placeholder. After "&P" a digit is read into chr_no; after any other letter chr_no keeps
        // its last value, starting at 0. A real name shows only when title_jump is 0, chr_no is at
        // most scr_hensu[KEY_DIR_17] and chr_no is below 6. Example: with that value at 2, "&P3"
        // becomes "???".
        StringBuilder buf = new StringBuilder();
        string tmp = string.Empty;
        string chr;
        int chr_no = 0;

        if (name != string.Empty)
        {
            int loop_chara;
            int n = name.Length;
            for (loop_chara = 0; loop_chara < n; loop_chara++)
            {
                chr = name.Substring(loop_chara, 1);

                if (chr == "&")
                {
                    loop_chara++;
                    if (name[loop_chara] == 'P')
                    {
                        loop_chara++;
                        chr_no = int.Parse(name.Substring(loop_chara, 1));
                    }

                    if (app.title_jump == 0 && chr_no <= app.scr_hensu[KEY_DIR_17]/*未知プレイヤー*/)
                    {
                        if (chr_no < 6)
                        {

                            chr = (app.ply_name_tbl[chr_no]);
                        }
                        else if (japan)
                        {
                            chr = ("？？？");
                        }
                        else
                        {
                            chr = ("???");
                        }
                    }
                    else if (japan)
                    {
                        chr = ("？？？");
                    }
                    else
                    {
                        chr = ("???");
                    }
                }
                buf.Append(chr);
            }
            tmp = buf.ToString();
        }
        return tmp;
    }
    // 地図描画
    private void mini_map_draw(GameLib app)
    {
        // No mini map is drawn while a screenshot timer runs or a portal is being drawn.
        if (screen_shot_timer > 0
        || screen_shot_timer2 > 0
        || app.map_portal_pha != 0/*ポータル描画中*/)
        {
            return;
        }

        int i, j;

        int[][] oarea_size = new int[][]{
            new int[]{KEY_DIR_SC_UP,148},
            new int[]{KEY_DIR_SC_UP,148},
            new int[]{KEY_DIR_SC_UP,148},
            new int[]{KEY_DIR_SC_UP,148}};
        int[][] oarea_data = new int[][]{
            new int[]{ -1,0,3, -1},
            new int[]{ 3,2, -1, -1},
            new int[]{ 1, -1, -1,2},
            new int[]{ -1, -1, 1,0}
        };

        int map_left;
        int map_top;
        int map_width;
        int map_height;

        int map_left_max;
        int map_top_max;

        int map_disp_left_max;
        int map_disp_top_max;

        map_left = app.scr_x - (((short)((screen_width + 60 - 1) / 60)) / 2) * 60;
        map_top = app.scr_y - (((short)((screen_height + 60 - 1) / 60)) / 2) * 60;
        map_width = (((short)((screen_width + 60 - 1) / 60)) / 2) * 4 * 60;
        map_height = (((short)((screen_height + 60 - 1) / 60)) / 2) * 4 * 60;

        map_left_max = (((short)((screen_width + 60 - 1) / 60)) / 2) * 4;
        map_top_max = (((short)((screen_height + 60 - 1) / 60)) / 2) * 4;

        if (screen_shot_timer > 0
        || screen_shot_timer2 > 0)
        {
            return;
        }

        // The map window spans the whole scroll range; map_left_max counts 60-pixel columns, so a
        // 1200-pixel range gives 20.
        map_left = app.scr_min_x;
        map_top = app.scr_min_y;
        map_width = app.scr_max_x - map_left;
        map_height = app.scr_max_y - map_top;

        map_left_max = map_width / 60;
        map_top_max = map_height / 60;

        if (map_left < app.scr_min_x) map_left = app.scr_min_x;
        else if (map_left > app.scr_max_x - map_width)
        {
            //（以下の通った場合）移動範囲より小さいマップで落ちるバグ対策（４〜５(？）が必殺技演出で表示不正（三ｹ月の見張り））
            // → マップがはまるように移動に制限をかける判定が不十分で発生する、
            //    取りえず演出上のバグのないように本来のマップスクロール範囲？が(scr_max_x - scr_min_x) < map_widthの場合大暴れする。
            //    移動パターンによって画面がちらちらする

            if (app.scr_max_x - map_width < 0)
            {
                //　とりあえず左上に張り付いておく
                map_left = app.scr_min_x;
            }
            else if (app.scr_max_x - map_width < app.scr_min_x)
            {
                //　とりあえず左上に張り付いておく
                map_left = app.scr_min_x;
            }
            else
            {
                // Puts the window's far edge on scr_max_x whenever the range is at least as wide
                // as the window.
                map_left = app.scr_max_x - map_width;
            }
        }

        if (map_top < app.scr_min_y) map_top = app.scr_min_y;
        else if (map_top > app.scr_max_y - map_height)
        {
            //（以下の通った場合）移動範囲より小さいマップで落ちるバグ対策（４〜５(？）が必殺技演出で表示不正（三ｹ月の見張り））
            // → マップがはまるように移動に制限をかける判定が不十分で発生する、
            //    取りえず演出上のバグのないように本来のマップスクロール範囲？が(scr_max_x - scr_min_x) < map_widthの場合大暴れする。
            //    移動パターンによって画面がちらちらする

            if (app.scr_max_y - map_height < 0)
            {
                //　とりあえず左上に張り付いておく
                map_top = app.scr_min_y;
            }
            else if (app.scr_max_y - map_height < app.scr_min_y)
            {
                //　とりあえず左上に張り付いておく
                map_top = app.scr_min_y;
            }
            else
            {
                map_top = app.scr_max_y - map_height;
            }
        }

        i = 0;
        j = 0;
        map_disp_left_max = map_left_max;
        map_disp_top_max = map_top_max;

        // The shown cell count is also limited by the range divided by map_cel_size, which must
        // not be 0. Example: a 600 range with 30-pixel cells allows 20, so a limit of 10 stays 10.
        if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < map_disp_left_max)
        {
            map_disp_left_max = (app.scr_max_x - app.scr_min_x) / app.map_cel_size;
        }

        if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < map_disp_top_max)
        {
            map_disp_top_max = (app.scr_max_y - app.scr_min_y) / app.map_cel_size;
        }

        // マップウェイト
        if (app.mini_map_wait > 0)
        {
            // Both wait counters run down once per call, even on calls that end up drawing
            // nothing.
            app.mini_map_wait--;
        }

        // 書込み時間
        if (app.mini_map_draw_wait > 0)
        {
            app.mini_map_draw_wait--;
        }

        // 地図無しは描画を行わない
        if (app.sys_save[65] == 0
        || app.efe_draw_flg != 0
        || app.mini_map_draw_wait > 0)
        {
            return;
        }

        // The screen offsets are negated to give the drawing origin for both the map and the key
        // region below.
        int Wipe_x = -screen_ofx;
        int Wipe_y = -screen_ofy;

        mini_map_write(app, app.map_rewrite_flg, map_left, map_top, map_disp_left_max, map_disp_top_max
                                         , Wipe_x, Wipe_y, i, j);

        // The 80 by 80 key request is made only when the map has a width and image 57 is not -1.
        if (app.map_size_x != 0 && shared_data.all_img[57] != -1)
        {
            sys_key_req(KEY_DIR_20, Wipe_x, Wipe_y, 80, 80, 1, 2);
        }
    }
    // 地図部品描画
    private void mini_map_parts_set(GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy)
    {
        // Draws warp and shop markers as filled rectangles on the mini map. Each map cell becomes
        // 3 pixels, and markers are clipped to the window that starts at sx, sy and spans size_x
        // by size_y before being shifted by ofx, ofy.
        int i, j, k, l, m, n;
        int x_size, y_size;

        x_size = 3;
        y_size = 3;

        for (i = 0; i < app.worp_chr_cnt; i++)
        {
            if (app.worp_flg[i] == 0)
            {
                continue;
            }

            // Example: worp_x 95 with 30-pixel cells gives 3*3 = 9, and the remainder of 5 rounds
            // it up to 10 below.
            j = app.worp_x[i] / app.map_cel_size * x_size;
            k = app.worp_y[i] / app.map_cel_size * y_size;

            if (app.worp_x[i] % app.map_cel_size != 0)
                j++;

            if (app.worp_y[i] % app.map_cel_size != 0)
                k++;

            l = app.worp_atr_size_x[i] / app.map_cel_size * x_size;
            m = app.worp_atr_size_y[i] / app.map_cel_size * y_size;

            // A marker wholly outside the window is skipped; one that touches the left or top edge
            // still counts as inside.
            if (j + l < sx || j >= sx + size_x || k + m < sy || k >= sy + size_y)
            {
                continue;
            }
            // Example: sx 10, j 7, l 9 gives n 3, so the marker starts at 10 with width 6.
            if (j < sx)
            {
                n = sx - j;
                j = sx;
                l -= n;
            }
            else if (j + l > sx + size_x)
            {
                n = (int)(j + l - (sx + size_x));
                l -= n;
            }

            if (k < sy)
            {
                n = sy - k;
                k = sy;
                m -= n;
            }
            else if (k + m > sy + size_y)
            {
                n = (int)(k + m - (sy + size_y));
                m -= n;
            }

            j = (int)(j - sx + ofx);
            k = (int)(k - sy + ofy);

            // ワープの表示
            int color = 0x00ff00;
            __setColor(app, color);
            _fillRect(j, k, l, m);
        }

        // 店表示
        for (i = 0; i < app.eveChrCnt; i++)
        {
            // Only active event characters of type KEY_DIR_SC_UP are drawn, and their position is
            // not rounded up as warp positions are.
            if (app.gchr_flg[i] == 0 || app.gchr_char_type[i] != KEY_DIR_SC_UP)
                continue;

            j = app.gchr_x[i] / app.map_cel_size * x_size;
            k = app.gchr_y[i] / app.map_cel_size * y_size;
            l = app.gchr_atr_size_x[i] / app.map_cel_size * x_size;
            m = app.gchr_atr_size_y[i] / app.map_cel_size * y_size;

            if (j + l < sx || j >= sx + size_x || k + m < sy || k >= sy + size_y)
            {
                continue;
            }
            if (j < sx)
            {
                n = sx - j;
                j = sx;
                l -= n;
            }
            else if (j + l > sx + size_x)
            {
                n = (int)(j + l - (sx + size_x));
                l -= n;
            }

            if (k < sy)
            {
                n = sy - k;
                k = sy;
                m -= n;
            }
            else if (k + m > sy + size_y)
            {
                n = (int)(k + m - (sy + size_y));
                m -= n;
            }

            j = (int)(j - sx + ofx);
            k = (int)(k - sy + ofy);

            // 店の表示（ワープと同色）
            int color = 0x00ff00;
            __setColor(app, color);
            _fillRect(j, k, l, m);
        }
    }
}
