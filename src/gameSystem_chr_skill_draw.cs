/*
 * Draws a character's skill screen for whichever menu mode m_mode selects, and provides helpers
 * that map a skill number to an icon pattern and count filled slots in app.scr_hensu.
 * chr_skill_draw first settles per-mode layout values (pos_st, pos_help_h, pl_flg, list_flg). It
 * then draws the row of category icons, registering a touch area with sys_key_req for each,
 * followed by the page indicator, the description box, the list itself through item_list_draw2,
 * the scroll arrows and, when flagged, the world map. All state is read from and written to the
 * shared app object; in mode 1 the description step also writes row 1 of main_koudou_data while
 * drawing.
 */
using System;

public partial class gameSystem {
    /// <summary>
    /// m_mode values handled explicitly are 0, 1, 4, 14, 15, 16 and 17; any other value keeps the
    /// defaults set below and falls into the final category-row branch.
    /// </summary>
    private void chr_skill_draw(gameSystem.GameLib app, int m_mode)
        {
            int i, j, k, p;
            int pos1, pos2, add_w;
            int max;
            // Indexed by app.use_zoku_tbl[i], so those entries must stay in 0..2; the three
            // patterns are the same ones get_skill_icon gives for skills 0..44.
            int[] row_ptn_tbl = new int[] { 75, 76, 77 };
            // Indexed by go_no, so go_no must be 0..7; entries 0..3 equal the get_skill_icon
            // patterns for skills 69..100, and the last two are 354.
            int[] row_no_tbl = new int[] { 54, 55, 56, 57, 57, 57, 354, 354 };
            int buf_w;
            string buf_h;
            // pos_st is passed to item_list_draw2, and the values 10 and 11 select the
            // single-column list layout further down; pos_help_h is the number of entries per
            // page, used in the page count and the scroll-arrow test.
            int pos_st, pos_help_h, alp, pl_flg, go_no, list_flg;

            // In mode 1, show_chr is first mapped through btl_chr_area before reading the slot at
            // 1050+, the same block that tairetu_num_get counts; other modes read the slot
            // directly.
            if (m_mode == 1)
                go_no = app.scr_hensu[1050 + app.btl_chr_area[app.show_chr]];
            else
                go_no = app.scr_hensu[1050 + app.show_chr];

            // Defaults for modes not matched below: 8 entries per page, layout 1, and both pl_flg
            // and list_flg off.
            pos_st = 1;
            pos_help_h = 8;
            pl_flg = 0;
            list_flg = 0;
            if (m_mode == 0 || m_mode == 1 || m_mode == 17)
            {
                /* 技屋・キャラ画面 */
                pl_flg = 1;
                if (m_mode == 0)
                {
                    /* 回復　 */
                    pos_st = 2;
                    // When bit 8192 of mnuFlg is set, pl_flg drops back to 0, which later forces
                    // add_w to 2.
                    if ((app.mnuFlg & 8192) != 0)
                        pl_flg = 0;
                }
                else if (m_mode == 1)
                {
                    /* 技屋 */
                    list_flg = 1;
                    if (app.item_show_mode == 6)
                    {
                        /* 鑑定 */
                        pos_st = 11;
                        // A page size equal to the full list length makes the whole list one page,
                        // so the page indicator shows a single page.
                        pos_help_h = app.have_item_list_max;
                    }
                    else if (app.selGrp < app.use_zoku_max)
                    {
                        /* 攻撃 */
                        pos_st = 2;
                    }
                }
                else if (m_mode == 17)
                {
                    /* トントン館 */
                    pos_st = 21;
                }
            }
            else if (m_mode == 16)
            {
                /* 主人公用合成トントン館 */
                pos_help_h = 8;
                // Mode 16 pages through have_item_list2 and have_item_list_max2 instead of the
                // main list; every other step that depends on m_mode == 16 uses those fields.
                pos_st = 3;
                if (app.item_show_mode == 6 || app.selSys == 2)
                {
                    /* 鑑定 */
                    pos_st = 11;
                    // Layout 11 shows six entries per page here, against eight for the two-column
                    // layout.
                    pos_help_h = 6;
                }
                pl_flg = 1;
                if ((app.mnuFlg & 8192) != 0)
                    pl_flg = 0;
            }
            else if (m_mode == 4)
            {
                /* 　通常メニュー */
                pos_help_h = 8;
                // Mode 4 matches mode 16 except that only selSys == 2 selects layout 11.
                pos_st = 3;
                if (app.selSys == 2)
                {
                    /* 鑑定 */
                    pos_st = 11;
                    pos_help_h = 6;
                }
                pl_flg = 1;
                if ((app.mnuFlg & 8192) != 0)
                    pl_flg = 0;
            }
            else if (m_mode == 14)
            {
                /* オートバトル */
                pos_st = 10;
                // Mode 14 uses layout 10 but later skips both the category row and the page
                // indicator.
                pos_help_h = 6;
                pl_flg = 1;
            }
            else if (m_mode == 15)
            {
                /* 妖精様 */
                pos_st = 19;
                // Mode 15 sets only layout values and takes the general category-row branch below.
                pos_help_h = 8;
                pl_flg = 1;
            }
            if (m_mode == 1)
            {
                // Slot count is the attribute icons plus one trade slot, plus one each when
                // scr_flg[89] is set, when scr_hensu[20] reaches 125, and when the jewel check
                // passes. For example, use_zoku_max 2 with the flag on, scr_hensu[20] = 130 and no
                // jewel gives 5.
                max = app.use_zoku_max + 1;
                if (app.scr_flg[89] != 0)
                    max += 1;
                if (app.scr_hensu[20] >= 125)
                    max += 1;
                /* ジュエル装備可能 */
                if (go_no < 6 && otomon_jewel_soubi_chk(app, go_no) != 0)
                    max += 1;

                for (i = 0; i < max; i++)
                {
                    alp = 100;
                    buf_w = 100;
                    // Icons are 95 pixels apart and the start moves 47 pixels left per extra icon.
                    // With max 3, pos1 is 354 and the icons sit at 354, 449 and 544.
                    pos1 = (448 - (max - 1) * 47);
                    pos2 = 559;

                    // The selected slot gets an 80x80 frame drawn 6 pixels up and left of its
                    // icon, and its alpha comes from icade_col_par_get(0) only while sys_save[31]
                    // is set and selSys is 0.
                    if (i == app.selGrp)
                    {
                        if (app.sys_save[31] != 0 && app.selSys == 0)
                            alp = icade_col_par_get(0);
                        window_draw(app, pos1 + i * 95 - 6, pos2 - 6, 80, 80, 256, 11, 100);
                    }
                    // Slot order is attribute icons first (i < use_zoku_max), then the trade slot
                    // (i == use_zoku_max), then entries whose kind comes from use_skl_type_tbl[i -
                    // use_zoku_max - 1].
                    if (i < app.use_zoku_max)
                    {
                        /* 攻撃:チェンジ */
                        if (app.scr_hensu[317] == 150)
                        {
                            /* チライムで合体できない */
                            if (app.btl_all_trun == 5)
                            {
                                /* チェンジできない */
                                draw_ptn_sub2(app, row_ptn_tbl[app.use_zoku_tbl[i]], pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                                // With scr_hensu[317] at 150 and btl_all_trun at 5, an unselected
                                // slot also gets pattern 144, which moves 2 pixels per curTim2
                                // step; for other btl_all_trun values the icon is drawn at half
                                // alpha.
                                if (i != app.selGrp)
                                    draw_ptn_sub2(app, 144, pos1 - 64 + i * 95 + app.curTim2 * 2, pos2 + 17, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                /* チェンジできる */
                                draw_ptn_sub2(app, row_ptn_tbl[app.use_zoku_tbl[i]], pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp / 2, 0, 0, 0, 0, 0, 0);
                            }
                        }
                        else
                        {
                            /* チライムで合体できる*/
                            draw_ptn_sub2(app, row_ptn_tbl[app.use_zoku_tbl[i]], pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                        }
                        // Touch ids run from 14 upward by slot index, and the hit box is the
                        // pattern size scaled by buf_w percent, which is full size at 100.
                        sys_key_req(14 + i, pos1 + i * 95, pos2, get_ptn_width(app, row_ptn_tbl[app.use_zoku_tbl[i]]) * buf_w / 100, get_ptn_height(app, row_ptn_tbl[app.use_zoku_tbl[i]]) * buf_w / 100, 1, 2);
                    }
                    else if (app.use_zoku_max == i)
                    {
                        /* トレード */
                        if (app.scr_hensu[317] == 150)
                        {
                            /* チライムで合体できない */
                            if (app.btl_all_trun == 2)
                            {
                                /* チェンジできない */
                                draw_ptn_sub2(app, row_no_tbl[go_no], pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                                // Here the extra pattern 143 is placed 78 pixels right of the
                                // icon, and the condition is btl_all_trun equal to 2 instead of 5.
                                if (i != app.selGrp)
                                    draw_ptn_sub2(app, 143, pos1 + i * 95 + 68 + 10 + app.curTim2 * 2, pos2 + 17, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                /* チェンジできる */
                                draw_ptn_sub2(app, row_no_tbl[go_no], pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp / 2, 0, 0, 0, 0, 0, 0);
                            }
                        }
                        else
                        {
                            /* チライムで合体できる*/
                            draw_ptn_sub2(app, row_no_tbl[go_no], pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                        }
                        sys_key_req(14 + i, pos1 + i * 95, pos2, get_ptn_width(app, row_no_tbl[go_no]) * buf_w / 100, get_ptn_height(app, row_no_tbl[go_no]) * buf_w / 100, 1, 2);
                    }
                    else if (app.use_skl_type_tbl[i - (app.use_zoku_max + 1)] == 0)
                    {
                        /* 技 */
                        if (app.scr_flg[89] != 0)
                        {
                            /* 合体テーブルあり */
                            draw_ptn_sub2(app, 68, pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);

                            if (app.scr_hensu[317] == 150 && i != app.selGrp)
                                draw_ptn_sub2(app, 143, pos1 + i * 95 + 68 + 10 + app.curTim2 * 2, pos2 + 17, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                        }
                        else
                        {
                            /* かけら技と同じ */
                            draw_ptn_sub2(app, 354, pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                        }
                        // The hit box is always sized from pattern 68, even when pattern 354 was
                        // drawn because scr_flg[89] is clear.
                        sys_key_req(14 + i, pos1 + i * 95, pos2, get_ptn_width(app, 68) * buf_w / 100, get_ptn_height(app, 68) * buf_w / 100, 1, 2);

                    }
                    else if (app.use_skl_type_tbl[i - (app.use_zoku_max + 1)] == 1)
                    {
                        /* 技の結晶 */
                        draw_ptn_sub2(app, 79, pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                        sys_key_req(14 + i, pos1 + i * 95, pos2, get_ptn_width(app, 79) * buf_w / 100, get_ptn_height(app, 79) * buf_w / 100, 1, 2);
                    }
                    else if (app.use_skl_type_tbl[i - (app.use_zoku_max + 1)] == 2)
                    {
                        /* かけら技 */
                        draw_ptn_sub2(app, 354, pos1 + i * 95, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                        sys_key_req(14 + i, pos1 + i * 95, pos2, get_ptn_width(app, 354) * buf_w / 100, get_ptn_height(app, 354) * buf_w / 100, 1, 2);
                    }

                }
                // A nonzero koudou_nyuuryoku_idx makes a banner at the top right show the action
                // stored in row 0 of main_koudou_data.
                if (app.koudou_nyuuryoku_idx != 0)
                {
                    if (app.main_koudou_data[0, 1] == 2)
                    {
                        // When row 0's kind is 2, the shown skill is the result of
                        // gattai_magic_chk on row 0's skill and the highlighted list entry;
                        // otherwise it is row 0's skill unchanged.
                        p = gattai_magic_chk(app, app.main_koudou_data[0, 3], app.have_item_list[app.itemIdx]);
                    }
                    else
                    {
                        p = app.main_koudou_data[0, 3];
                    }
                    // p differs from row 0's skill only when gattai_magic_chk returned another
                    // skill. In that case the banner shows that skill's name; otherwise it shows
                    // kp_semi_auto_msg.
                    if (p != app.main_koudou_data[0, 3])
                    {
                        // Skills 45..68 stay masked until their flag in scr_hensu[4119..4142] is
                        // nonzero. For example, p = 50 reads scr_hensu[4124].
                        if (p >= 45 && p < 69 && app.scr_hensu[4119 + (p - 45)] == 0)
                        {
                            if (japan == true)
                                buf_h = "？？？？？？？？？";
                            else
                                buf_h = "???";
                        }
                        else
                        {
                            if (japan == true)
                                buf_h = gameSystem.skill_name_tbl[p];
                            else
                                buf_h = gameSystem.e_skill_name_tbl[p];
                        }
                        // The width is measured from the real name even when the masked text is
                        // shown. The box scale in percent is (text width + 184) * 100 / 184, so a
                        // 92-pixel name gives 150.
                        if (japan == true)
                            k = (str_getWidth(gameSystem.skill_name_tbl[p]) + 184) * 100 / 184;
                        else
                            k = (str_getWidth(gameSystem.e_skill_name_tbl[p]) + 184) * 100 / 184;

                    }
                    else
                    {
                        buf_h = app.kp_semi_auto_msg;
                        k = (str_getWidth(app.kp_semi_auto_msg) + 184) * 100 / 184;
                    }
                    // The scale is capped at 180 percent whatever the text width.
                    if (k >= 180)
                        k = 180;

                    // The box is right-anchored: its x is 960 - 184 * k / 100 - 11, so k = 150
                    // gives 673, and a wider box moves further left.
                    draw_ptn_sub(app, 10, 960 - 184 * k / 100 - 11, 176, k, 165, 0);
                    // The portrait comes from btl_cmd_bup_tbl, looked up by the slot of the
                    // character in row 0's column 0, mapped through btl_chr_area.
                    draw_ptn(app, btl_cmd_bup_tbl[app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[0, 0]]]], 863, 176);
                    // The text colour depends on whether a combined skill is shown, using the same
                    // test as the text choice above.
                    if (p != app.main_koudou_data[0, 3])
                        __setColor(app, 16776960);
                    else
                        __setColor(app, 16777215);
                    setFont(0, 20);
                    // The text is right-aligned to end 11 pixels left of x 870, drawn at size 20,
                    // and the font is put back to 24 afterwards.
                    _drawString(buf_h, 870 - str_getWidth(buf_h) - 11, 188);
                    setFont(0, 24);
                    draw_ptn(app, 398, 879, 210);
                    draw_ptn_center2(app, 173, 914, 215);
                }

                if (app.have_item_list_max != 0)
                {

                    // Here the combination is checked against the row being entered
                    // (koudou_nyuuryoku_idx) rather than row 0.
                    if (app.koudou_nyuuryoku_idx != 0 && app.main_koudou_data[app.koudou_nyuuryoku_idx, 1] == 2)
                    {
                        p = gattai_magic_chk(app, app.main_koudou_data[app.koudou_nyuuryoku_idx, 3], app.have_item_list[app.itemIdx]);
                    }
                    else
                    {
                        p = app.have_item_list[app.itemIdx];
                    }
                    // The target grid is only drawn when selSys is nonzero and the skill's type
                    // field (index 3) is neither 10 nor 11.
                    if (skill_data_tbl[p][3 /*type*/] != 10 && skill_data_tbl[p][3] != 11 && app.selSys != 0)
                    {
                        // Maps grid positions 0..3 to enemy areas 0, 1, 3 and 4; scie marks
                        // positions holding a living enemy, and scie2 marks the positions the
                        // skill reaches.
                        int[] eria_idx = new int[] { 0, 1, 3, 4 };
                        int[] scie = new int[4];
                        int[] scie2 = new int[4];
                        short skill_num2 = skill_data_tbl[p][4 /*skill_no*/];
                        sbyte skill_num3 = app.com_set_area_check;
                        // Lowering values of 3 or more by one turns areas 3 and 4 into grid
                        // positions 2 and 3, matching eria_idx.
                        if (skill_num3 >= 3)
                            skill_num3 -= 1;
                        // Reach is chosen from the skill_no field (index 4): 3 or less reaches one
                        // position, 7..9 and 10..11 reach two, and 12 or more reaches all four,
                        // while 4..6 mark none.
                        if (skill_num2 <= 3)
                        {
                            scie2[skill_num3] = 1;
                        }
                        else if (skill_num2 >= 7 && skill_num2 <= 9)
                        {
                            scie2[skill_num3] = 1;
                            // The second position is the one two steps away; for example, position
                            // 1 adds position 3.
                            scie2[(skill_num3 + 2) % 4] = 1;
                        }
                        else if (skill_num2 >= 10 && skill_num2 <= 11)
                        {
                            scie2[skill_num3] = 1;
                            // (5 - n) % 4 pairs positions 0 with 1 and 2 with 3, so position 2
                            // adds 3 and position 3 adds 2.
                            scie2[(5 - skill_num3) % 4] = 1;
                        }
                        else if (skill_num2 >= 12)
                        {
                            for (i = 0; i < 4; i++)
                            {
                                scie2[i] = 1;
                            }
                        }
                        for (j = 0; j < 4; j++)
                        {
                            for (k = app.btl_ply_max; k < app.btl_chr_max; k++)
                            {
                                // A position counts as occupied when its area holds an enemy index
                                // other than -1 and that enemy's HP is above 0.
                                if (app.area_emy_idx_tbl[eria_idx[j]] != -1
                                && app.btl_chr_hp[app.area_emy_idx_tbl[eria_idx[j]]] > 0)
                                {
                                    scie[j] = 1;
                                    break;
                                }
                            }
                        }
                        // The four cells form a 2x2 grid, with j / 2 picking the column and j % 2
                        // the row: j = 0 sits at (34,190), 1 at (34,208), 2 at (52,190) and 3 at
                        // (52,208).
                        window_draw(app, 18, 186, 65, 43, 1, 0, 100);
                        int k2 = 308;
                        for (j = 0; j < 4; j++)
                        {
                            k2 = 308;
                            if (scie[j] == 1)
                                k2 = 309;
                            draw_ptn(app, k2, 34 + 18 * (j / 2), 190 + 18 * (j % 2));
                        }
                        for (j = 0; j < 4; j++)
                        {
                            if (scie[j] == 1 && scie2[j] == 1)
                            {
                                // Pattern 310 is drawn 8 pixels above a cell only where a living
                                // enemy and the skill's reach coincide.
                                draw_ptn(app, 310, 34 + 18 * (j / 2), 182 + 18 * (j % 2));
                            }
                        }
                    }
                }
                draw_ptn(app, 44, 10, 550);

            }
            else if (m_mode == 16)
            {
                // Mode 16 shows exactly two fixed icons, 96 pixels apart, with touch ids 14 and 15
                // and 80x80 hit boxes.
                alp = 100;
                buf_w = 100;
                pos1 = 398;
                pos2 = 20;
                // The first icon's alpha also needs selPos == 0, while the second only needs
                // selGrp == 1.
                if (app.selPos == 0 && app.selGrp == 0)
                    alp = icade_col_par_get(0);
                draw_ptn_sub2(app, 354, pos1, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                sys_key_req(14, pos1 - 6, pos2 - 6, 80, 80, 1, 2);
                alp = 100;
                if (app.selGrp == 1)
                    alp = icade_col_par_get(0);
                draw_ptn_sub2(app, 68, pos1 + 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                sys_key_req(15, pos1 - 6 + 96, pos2 - 6, 80, 80, 1, 2);
                // The selection frame is drawn after both icons and slides 96 pixels per selGrp.
                window_draw(app, pos1 - 6 + app.selGrp * 96, pos2 - 6, 80, 80, 256, 11, 100);
                draw_ptn(app, 44, 10, 550);
            }
            else if (m_mode == 4 && app.selSys >= 2)
            {
            }
            else if (m_mode == 14 || m_mode == 17)
            {
            }
            else
            {
                /* ふだんのメニュー画面 */
                max = app.use_zoku_max;
                // Mode 4 adds the trade slot and, from scr_hensu[20] >= 125, the crystal slot;
                // mode 0 has no trade slot but can add the scr_hensu[20] slot and the jewel slot.
                if (m_mode == 4)
                {
                    max += 1;
                    if (app.scr_hensu[20] >= 125)
                        max += 1;
                }
                else if (m_mode == 0)
                {
                    max = app.use_zoku_max;
                    if (app.scr_hensu[20] >= 125)
                        max += 1;
                    /* ジュエル装備可能 */
                    if (otomon_jewel_soubi_chk(app, go_no) != 0)
                        max += 1;
                }

                // Only slots 0..5 get a category row; any other go_no gets a single icon at the
                // row's centre.
                if (go_no < 6)
                {
                    for (i = 0; i < max; i++)
                    {
                        alp = 100;
                        buf_w = 100;
                        // Spacing here is 96 with a start of 446 - (max - 1) * 48. With max 3, the
                        // icons sit at 350, 446 and 542, which is symmetric about 446.
                        pos1 = 446 - (max - 1) * 48;
                        pos2 = 20;

                        if (i == app.selGrp)
                        {
                            if (app.sys_save[31] != 0)
                            {
                                // Outside mode 4 the highlight pulses while selSys is 0, and in
                                // mode 4 while selPos is 2; an open dialog switches to the
                                // diaTim-based alpha.
                                if ((m_mode != 4 && app.selSys == 0) || (m_mode == 4 && app.selPos == 2))
                                {
                                    if (app.dialogFlg == 0)
                                        alp = icade_col_par_get(0);
                                    else
                                        alp = icade_col_par_get_sub(1, app.diaTim, 0);
                                }
                            }
                            window_draw(app, pos1 + i * 96 - 6, pos2 - 6, 80, 80, 256, 11, 100);
                        }
                        if (i < app.use_zoku_max)
                        {
                            draw_ptn_sub2(app, row_ptn_tbl[app.use_zoku_tbl[i]], pos1 + i * 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                            // Touch areas are only registered while the mnuFlg bits in 135274624
                            // are clear, no dialog is open and the menu is not sliding
                            // (menu_pos_spd_x == 0).
                            if ((app.mnuFlg & 135274624) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0)
                                sys_key_req(14 + i, pos1 + i * 96, pos2, get_ptn_width(app, row_ptn_tbl[app.use_zoku_tbl[i]]) * buf_w / 100, get_ptn_height(app, row_ptn_tbl[app.use_zoku_tbl[i]]) * buf_w / 100, 1, 2);
                        }
                        else
                        {
                            if (m_mode == 0)
                            {
                                /* 回復 かけら技と同じ */
                                draw_ptn_sub2(app, 354, pos1 + i * 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                            }
                            else if (m_mode == 4)
                            {
                                /* 通常メニュー */
                                if (i < app.use_zoku_max + 1)
                                {
                                    /* トレードパック */
                                    draw_ptn_sub2(app, row_no_tbl[go_no], pos1 + i * 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                                }
                                else if (i < app.use_zoku_max + 2)
                                {
                                    /* 技結晶 */
                                    draw_ptn_sub2(app, 79, pos1 + i * 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                                }
                            }
                            else if (app.use_skl_type_tbl[i - app.use_zoku_max] == 1)
                            {
                                /* 技結晶 */
                                draw_ptn_sub2(app, 79, pos1 + i * 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                            }
                            else if (app.use_skl_type_tbl[i - app.use_zoku_max] == 2)
                            {
                                /* かけら技 */
                                draw_ptn_sub2(app, row_no_tbl[go_no], pos1 + i * 96, pos2, buf_w, buf_w, 0, 100, alp, 0, 0, 0, 0, 0, 0);
                            }
                            // Every slot after the attributes uses the size of row_no_tbl[go_no]
                            // for its hit box, whichever pattern was drawn.
                            if ((app.mnuFlg & 135274624) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0)
                                sys_key_req(14 + i, pos1 + i * 96, pos2, get_ptn_width(app, row_no_tbl[go_no]) * buf_w / 100, get_ptn_height(app, row_no_tbl[go_no]) * buf_w / 100, 1, 2);
                        }
                    }
                }
                else
                {
                    /* かけら技 */
                    draw_ptn_sub2(app, 354, 446, 20, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                }
                draw_ptn(app, 44, 10, 550);
            }

            // The page count is a ceiling division, (count + per page - 1) / per page. For
            // example, 17 entries at 8 per page gives 3 pages, and the current page is the first
            // shown index divided by the page size.
            if (m_mode == 16)
            {
                // During a flick jump, the page is taken from menu_flick_jump_idx and the offset
                // is 0.
                if (app.menu_flick_jump_idx >= 0)
                    page_window_draw(app, 480, 184, 28, 36, (app.have_item_list_max2 + pos_help_h - 1) / pos_help_h, app.menu_flick_jump_idx / pos_help_h, 0, 960);
                else
                {
                    int pos_add_x = app.menu_pos_add_x;
                    // When no offset is pending and selPos is not 1, an offset of 2 is passed to
                    // page_window_draw.
                    if (app.selPos != 1 && pos_add_x == 0)
                        pos_add_x = 2;
                    page_window_draw(app, 480, 184, 28, 36, (app.have_item_list_max2 + pos_help_h - 1) / pos_help_h, app.itemIdxSta / pos_help_h, pos_add_x, 960);
                }
            }
            else if (m_mode != 4 || app.selSys < 2)
            {
                // Mode 14, mode 4 with selSys of 2 or more, and mode 1 with selBtl 99 draw no page
                // indicator.
                if (m_mode != 14)
                {
                    if (m_mode != 1 || app.selBtl != 99)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                            page_window_draw(app, 480, 184, 28, 36, (app.have_item_list_max + pos_help_h - 1) / pos_help_h, app.menu_flick_jump_idx / pos_help_h, 0, 960);
                        else
                        {
                            int pos_add_x = app.menu_pos_add_x;
                            // Mode 17 never takes the default offset of 2.
                            if (m_mode != 17 && app.selPos != 1 && pos_add_x == 0)
                                pos_add_x = 2;
                            page_window_draw(app, 480, 184, 28, 36, (app.have_item_list_max + pos_help_h - 1) / pos_help_h, app.itemIdxSta / pos_help_h, pos_add_x, 960);
                        }
                    }
                }
            }

            // This box holds the description lines, which are written from x 480 at y 111 and 143.
            window_draw(app, 6, 102, 948, 74, 16, 0, 100);

            // スライドさせないエリア
            drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

            if (m_mode == 16)
            {
                /* 合体説明函 */
                __setColor(app, 16777215);
                setShadowColor(app, 0);

                // With selGrp at 1 the description is taken from entry 0; otherwise from the
                // highlighted entry.
                int p2 = (app.selGrp != 1) ? app.itemIdx : 0;

                // A negative entry in have_item_list2 means no description is drawn.
                if (app.have_item_list2[app.itemIdx] >= 0)
                {
                    for (i = 0; i < 2; i++)
                    {
                        // Each skill has two description lines, at index skill * 2 and skill * 2 +
                        // 1, passed through skl_setumei_chk with the slot and the skill number.
                        if (japan == true)
                            drawString_sub(app, skl_setumei_chk(app, go_no, skill_setumei_tbl[app.have_item_list2[p2] * 2 + i], app.have_item_list2[p2]), 480, 111 + i * 32, 9);
                        else
                        {
                            try
                            {
                                /* 念のため */
                                drawString_sub(app, skl_setumei_chk(app, go_no, e_skill_setumei_tbl[app.have_item_list2[p2] * 2 + i], app.have_item_list2[p2]), 480, 111 + i * 32, 9);
                            }
                            catch (Exception)
                            {
                                drawString_sub(app, skl_setumei_chk(app, go_no, e_skill_setumei_tbl[app.have_item_list2[p2] * 2 + i], app.have_item_list2[p2]), 480, 111 + i * 32, 9);
                                drawString_sub(app, "#" + e_skill_setumei_tbl[app.have_item_list2[p2] * 2 + i], 480, 111 + i * 32, 9);
                            }
                        }
                    }
                }
            }
            else if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
            {
                // Outside mode 4 this needs selSys == 1; in mode 4 it needs selPos == 1, plus a
                // nonzero entry when layout 10 or 11 is active.
                if ((m_mode != 4 && app.selSys == 1) || (m_mode == 4 && app.selPos == 1 && // スキルの説明を表示する条件
                         ((pos_st != 11 && pos_st != 10) || app.have_item_list[app.itemIdx] != 0)))
                {
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    // Entries below 999 are plain skill numbers; larger values are only handled in
                    // mode 17, as a pair of skills.
                    if (app.have_item_list[app.itemIdx] < 999)
                    {
                        p = app.have_item_list[app.itemIdx];
                        if (app.koudou_nyuuryoku_idx != 0)
                        {
                            if (app.main_koudou_data[0, 1] == 2)
                            {
                                // The same combination check as the banner, here with the list
                                // entry as the first argument.
                                p = gattai_magic_chk(app, app.have_item_list[app.itemIdx], app.main_koudou_data[0, 3]);
                            }
                            else
                            {
                                p = app.have_item_list[app.itemIdx];
                            }
                            // For a skill in 45..68, drawing writes the shown slot and the
                            // highlighted entry into row 1 of main_koudou_data, so this step
                            // changes action state as well as drawing.
                            if (p >= 45 && p < 69)
                            {
                                app.main_koudou_data[1, 0] = app.show_chr;
                                app.main_koudou_data[1, 3] = app.have_item_list[app.itemIdx];
                            }
                        }
                        // The unlock mask uses the same scr_hensu[4119 + (p - 45)] flags as the
                        // banner, but shows a single line at y 111.
                        if (p >= 45 && p < 69 && app.scr_hensu[4119 + (p - 45)] == 0)
                        {
                            if (japan == true)
                                drawString_sub(app, "？？？？？？？？？？？？", 480, 111, 9);
                            else
                                drawString_sub(app, "???", 480, 111, 9);
                        }
                        else
                        {
                            for (i = 0; i < 2; i++)
                            {
                                if (japan == true)
                                    drawString_sub(app, skl_setumei_chk(app, go_no, skill_setumei_tbl[p * 2 + i], p), 480, 111 + i * 32, 9);
                                else
                                    drawString_sub(app, skl_setumei_chk(app, go_no, e_skill_setumei_tbl[p * 2 + i], p), 480, 111 + i * 32, 9);
                            }
                        }
                    }
                    else if (m_mode == 17)
                    {
                        // The entry minus 999 minus 45, times 2, indexes a pair in
                        // gattai_magic_ptn_tbl. For example, 1049 gives 5, so the names of the
                        // skills at positions 10 and 11 are joined.
                        if (japan == true)
                            drawString_sub(app, gameSystem.skill_name_tbl[gattai_magic_ptn_tbl[(app.have_item_list[app.itemIdx] - 999 - 45) * 2]] + "ｘ" + gameSystem.skill_name_tbl[gattai_magic_ptn_tbl[(app.have_item_list[app.itemIdx] - 999 - 45) * 2 + 1]], 480, 127, 9);
                        else
                            drawString_sub(app, gameSystem.e_skill_name_tbl[gattai_magic_ptn_tbl[(app.have_item_list[app.itemIdx] - 999 - 45) * 2]] + " x " + gameSystem.e_skill_name_tbl[gattai_magic_ptn_tbl[(app.have_item_list[app.itemIdx] - 999 - 45) * 2 + 1]], 480, 127, 9);
                    }
                }
            }

            // add_w is 2 when pl_flg is off, 1 when the list is not the focused part of the
            // screen, and 0 otherwise; it is passed on to item_list_draw2.
            add_w = 0;
            if (pl_flg == 0)
                add_w = 2;
            else if (!((m_mode == 4 || m_mode == 14 || app.selSys == 1) && (m_mode != 4 || app.selPos == 1) && (m_mode != 14 || app.selOptSta == 0)))
                add_w = 1;

            if (m_mode == 16)
            {
                // The mode 16 layout-11 list is drawn with fixed page and count arguments of 1 and
                // no highlighted entry (-1).
                if (pos_st == 11)
                {
                    /* 鑑定 */
                    if (japan == true)
                        item_list_draw2(app, 180, 349, 600, 80, 0, 144, app.have_item_list2, gameSystem.skill_name_tbl, app.itemIdxSta, 1, 1, 1, -1, 0, pos_st, list_flg, 21);
                    else
                        item_list_draw2(app, 180, 349, 600, 80, 0, 144, app.have_item_list2, gameSystem.e_skill_name_tbl, app.itemIdxSta, 1, 1, 1, -1, 0, pos_st, list_flg, 21);
                }
                else
                {
                    // The highlight index is passed only when selPos is nonzero; otherwise -1.
                    int support = (app.selPos != 0) ? app.itemIdx : -1;
                    if (japan == true)
                        item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list2, gameSystem.skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max2, 2, support, 0, pos_st, list_flg, 21);
                    else
                        item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list2, gameSystem.e_skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max2, 2, support, 0, pos_st, list_flg, 21);
                }
            }
            else if (m_mode != 1 || app.selBtl != 99)
            {
                if (japan == true)
                {
                    if (pos_st == 11 || pos_st == 10)
                    {
                        // The single-column list starts 72 pixels higher for each entry beyond the
                        // first. For example, 3 entries give a start y of 205.
                        item_list_draw2(app, 180, 349 - (app.have_item_list_max - 1) * 72, 600, 80, 0, 144, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 1, app.itemIdx, add_w, pos_st, list_flg, 21);
                    }
                    else
                        item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 2, app.itemIdx, add_w, pos_st, list_flg, 21);
                }
                else
                {
                    if (pos_st == 11 || pos_st == 10)
                    {
                        item_list_draw2(app, 180, 349 - (app.have_item_list_max - 1) * 72, 600, 80, 0, 144, app.have_item_list, gameSystem.e_skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 1, app.itemIdx, add_w, pos_st, list_flg, 21);
                    }
                    else
                        item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, gameSystem.e_skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 2, app.itemIdx, add_w, pos_st, list_flg, 21);
                }
            }
            else
            {
                // Mode 1 with selBtl 99 only uses the single-column layout for pos_st 11, so
                // layout 10 falls back to two columns here.
                if (japan == true)
                {
                    if (pos_st != 11)
                        item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 2, app.itemIdx, add_w, pos_st, list_flg, 21);
                    else
                        item_list_draw2(app, 180, 349 - (app.have_item_list_max - 1) * 72, 600, 80, 0, 144, app.have_item_list, gameSystem.skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 1, app.itemIdx, add_w, pos_st, list_flg, 21);
                }
                else
                {
                    if (pos_st != 11)
                        item_list_draw2(app, 86, 221, 383, 74, 404, 80, app.have_item_list, gameSystem.e_skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 2, app.itemIdx, add_w, pos_st, list_flg, 21);
                    else
                        item_list_draw2(app, 180, 349 - (app.have_item_list_max - 1) * 72, 600, 80, 0, 144, app.have_item_list, gameSystem.e_skill_name_tbl, app.itemIdxSta, pos_help_h, app.have_item_list_max, 1, app.itemIdx, add_w, pos_st, list_flg, 21);
                }
            }

            /* 上下指示矢印 */
            if ((m_mode != 16 && app.have_item_list_max > pos_help_h) || (m_mode == 16 && app.have_item_list_max2 > pos_help_h))
            {
                // Arrows need a list longer than one page plus one of these focus states. Each
                // arrow moves outward by sysTim / 4 % 4, which cycles 0..3, and registers touch
                // ids 12 and 13.
                if ((m_mode == 14 && (app.selAsk != 0 || app.selEqu != 0)) || (m_mode == 0 && app.selSys == 1) || ((m_mode == 4 && app.selPos == 1) || (m_mode == 1 && app.selSys == 1) || m_mode == 15 || m_mode == 16 || m_mode == 17))
                {
                    draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(12, 10, 290, 50, 60, 1, 2);
                    draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    sys_key_req(13, 895, 290, 50, 60, 1, 2);
                }
            }

            /* ワールドマップ表示 */
            if ((app.mnuFlg & 1048576) != 0)
            {
                // World map drawing follows the skill screen when mnuFlg bit 1048576 is set, with
                // effects drawn after it only while efe_draw_flg is nonzero.
                world_map_show(app);

                if (app.efe_draw_flg != 0)
                {
                    efe_draw(app);
                }
            }

        }
    /// <summary>
    /// Returns the icon pattern for a skill number, or -1 when the number is below 0 or 401 or
    /// above.
    /// </summary>
    private int get_skill_icon(int skill_no)
        {
            int i;
            int res = -1;

            // [開始IDから, 終了IDまで)に対応するアイコン
            int[,] idx_tbl = new int[,]{
                {75     , 0, 15},
				{76     ,15, 30},
				{77     ,30, 45},
				{78     ,45, 69},
				{54     ,69, 77},
				{55     ,77, 85},
				{56     ,85, 93},
				{57     ,93,101},
				{79     ,101,113},
				{68     ,113,155},
				{354    ,155,401},
            };

            // Ranges are half-open and checked in table order, so skill 15 falls in the second row
            // and gets 76.
            for (i = 0; i < idx_tbl.GetLength(0); i++)
            {
                if (skill_no >= idx_tbl[i, 1] && skill_no < idx_tbl[i, 2])
                {
                    res = idx_tbl[i, 0];
                    break;
                }
            }
            // Pattern 354 is never returned: skills 155..400 are remapped to 51 or 52 from fields
            // 2, 3, 10 and 13 of skill_data_tbl.
            if (res == 354)
            {
                res = 52;
                // Types 2 and 4 give 51 unless field 10 is 118 or field 13 is -9.
                if (skill_data_tbl[skill_no][3] == 2 || skill_data_tbl[skill_no][3] == 4)
                {
                    res = 51;
                    if (skill_data_tbl[skill_no][10] == 118 || skill_data_tbl[skill_no][13] == -9 || skill_data_tbl[skill_no][3] == 1)
                    {
                        res = 52;
                    }
                }
                else if (skill_data_tbl[skill_no][3] == 9 || skill_data_tbl[skill_no][3] == 11)
                {
                    // Types 9 and 11 give 51 when field 2 is 0 or field 10 is 119.
                    if (skill_data_tbl[skill_no][2] == 0)
                        res = 51;
                    else if (skill_data_tbl[skill_no][10] == 119)
                        res = 51;
                }
                else if (skill_data_tbl[skill_no][10] == 119)
                {
                    res = 51;
                }
            }

            return res;
        }
    /// <summary>
    /// Counts how many of scr_hensu[269..274] are zero or more, giving 0..6.
    /// </summary>
    private int player_num_get(gameSystem.GameLib app)
        {
            int i, res = 0;
            for (i = 0; i < 6; i++)
            {
                if (app.scr_hensu[269 + i] >= 0)
                    res += 1;
            }
            return res;
        }
    /// <summary>
    /// Counts how many of the six slots scr_hensu[1050..1055] are zero or more; chr_skill_draw
    /// reads these same slots for go_no.
    /// </summary>
    private int tairetu_num_get(gameSystem.GameLib app)
        {
            int i, res = 0;
            for (i = 0; i < 6; i++)
            {
                if (app.scr_hensu[1050 + i] >= 0)
                    res += 1;
            }
            return res;
        }
    /// <summary>
    /// Counts only the first three slots, and accepts any value other than -1, so a value below -1
    /// counts here but not in tairetu_num_get.
    /// </summary>
    private int leader_num_get(gameSystem.GameLib app)
        {
            int i, res = 0;
            for (i = 0; i < 3; i++)
            {
                if (app.scr_hensu[1050 + i] != -1)
                    res += 1;
            }
            return res;
        }
    // Two description lines per skill (skill number * 2); only the shipped skill 36 has any.
    private static readonly string[] skill_setumei_tbl = skill_setumei_make(36, "敵全体に攻撃する。", "");
    /// <summary>
    /// The English table read at the same indexes when japan is false.
    /// </summary>
    private static readonly string[] e_skill_setumei_tbl = skill_setumei_make(36, "Attacks every enemy.", "");
}
