/*
 * Draws the records menu, in which each tracked count has a progress gauge toward three staged
 * rewards, and sets up the battle-tactics and skill menus. menu_rireki_draw lays out five records
 * per page, and during a horizontal slide it also draws the neighbouring page.
 * quest_clear_dankai_get works out how many reward stages a record has reached, counting both the
 * gauge thresholds passed and the rewards already claimed in scr_hensu[4243 + index]. The draw
 * code and trophy_jyouken_clear_chk both build on that stage value. The two init methods reset
 * selection state before the menu is registered with add_menu.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem
{




    // The records' names, in the order of rireki_hen_tbl.
    string[] rireki_str_tbl = {
        "歩いた歩数", "開けた宝箱", "クリアしたクエスト", "クリアしたサブクエスト", "倒したモンスター",
        "最大コンボ数", "最大オーバーキル", "最大ダメージ", "１回の戦闘の最大ダメージ", "フィールドで使ったスキル",
        "使ったゴールド", "使ったメダル", "最高カスタマイズレベル", "収穫の回数", "収穫したアイテム",
        "派遣の回数", "解放した仲間", "練成の回数", "見逃したモンスター", "覚えた特技",
    };

    /// <summary>
    /// English names, in the same order as the Japanese table; the draw code picks one table by the
    /// japan flag.
    /// </summary>
    string[] e_rireki_str_tbl = {
        "Steps walked", "Chests opened", "Quests cleared", "Subquests cleared", "Monsters defeated",
        "Longest combo", "Longest overkill chain", "Highest damage", "Highest damage in a battle", "Field skills used",
        "Gold spent", "Medals spent", "Highest customise level", "Harvests", "Items harvested",
        "Dispatches", "Buddies released", "Pot draws", "Monsters let go", "Special skills learned",
    };




    void menu_rireki_draw(GameLib app)
    {
        int i;
        int l = rireki_str_tbl.Length;
        var str_tbl = japan ? rireki_str_tbl : e_rireki_str_tbl;

        long item_num;
        string item_num_str;

        int memori_steta, ssx, wwx, wwy, fsi;
        int tpos;
        int ls, n, m;
        int draw_cnt = 1;
        int dir = 1;
        long gauge_val = 0;
        // Number of records on the active language's table; the last page is clipped to this
        // count.
        int b = japan ? l : e_rireki_str_tbl.Length;
        int d;

        // A pending flick jump shows that target page on the page indicator instead of the current
        // group.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, 43, 28, 36, 4, app.menu_flick_jump_idx, 0, 960);
        }
        else
        {
            page_window_draw(app, 480, 43, 28, 36, 4, app.selGrp, app.menu_pos_add_x, 960);
        }
        window_draw(app, 0, 82, 960, 466, KEY_DIR_2, 0, 100);
        __setColor(app, 0xFFFFFF);

        string str;

        if (japan)
        {
            str = "ゲージがアイテムアイコンまで到達すると報酬がもらえます！";
        }
        else
        {
            str = "Rewards can be received when the gauges reach an icon!";
        }
        drawString_sub(app, str, 480, 566, 9);

        tpos = ssx = 0;
        wwy = wwx = 0;

        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

        // While the page is sliding, queued drawing is flushed and re-based with the screen offset
        // and clipping off, so that two pages can be drawn side by side.
        if (app.menu_pos_add_x != 0)
        {
            req_flush(1);

            g2d_req_init(layer_zoom[cam_layer], ssx + screen_ofx, wwy - screen_ofy, 960, 640, 480, 320);

            clip_enable_flg = false;

            ssx -= screen_ofx;
            wwy -= screen_ofy;

            draw_cnt = 2;
        }

        ls = app.selGrp;
        // Pass 0 draws the current page at the slide offset. Pass 1 draws its neighbour 960 pixels
        // away: the previous page when sliding right (dir -1), the next page otherwise, or the
        // flick-jump target if one is set.
        for (int k = 0; k < draw_cnt; k++)
        {
            tpos = ssx + app.menu_pos_add_x;
            if (k != 0 && app.menu_pos_add_x > 0)
            {
                dir = -1;
            }
            if (app.menu_flick_jump_idx >= 0 && k > 0)
            {
                ls = app.menu_flick_jump_idx;
            }
            else
            {
                ls += k * dir;
            }
            tpos += 960 * (k * dir);

            wwx = wwy;

            // Each page holds five records starting at 5 * page. For example, with 18 records,
            // page 3 starts at 15 and n is cut to 3.
            fsi = 5 * ls;
            n = 5;
            if (fsi + n > b)
            {
                n = b - fsi;
            }

            __setColor(app, 0xFFFFFF);
            for (i = 0; i < n; i++)
            {
                item_num = rireki_hen_dat_get(app, (fsi + i));

                item_num_str = item_num.ToString();

                d = quest_clear_dankai_get(app, fsi + i, item_num);

                // Only the selected row, and only when no slide is in progress, shows all three
                // rewards. A reward whose index is below the claimed count in scr_hensu[4243 +
                // record] is marked as done.
                if (app.menu_pos_add_x == 0 && i == app.selOpt)
                {
                    string s = "①②③";
                    string str2 = string.Empty;
                    for (int a = 0; a < 3; a++)
                    {
                        if (japan)
                        {
                            if (app.scr_hensu[4243 + fsi + i] <= a)
                            {
                                str2 += string.Format("{0}：{1}", s[a], item_nam_tbl[trophy_housyuu_tbl[(fsi + i) * 3 + a]]);
                            }
                            else
                            {
                                str2 += string.Format("済：{0}", item_nam_tbl[trophy_housyuu_tbl[(fsi + i) * 3 + a]]);
                            }
                        }
                        else
                        {
                            if (app.scr_hensu[4243 + fsi + i] <= a)
                            {
                                str2 += string.Format("{0}：{1}", s[a], e_item_nam_tbl[trophy_housyuu_tbl[(fsi + i) * 3 + a]]);
                            }
                            else
                            {
                                str2 += string.Format("Complete: {0}", e_item_nam_tbl[trophy_housyuu_tbl[(fsi + i) * 3 + a]]);
                            }
                        }
                        if (a != 2) str2 += "　　";
                    }
                    setFont(0, KEY_DIR_4);
                    drawString_sub(app, str2, 480, 596, 9);
                    setFont(0, KEY_DIR_10);

                    int uu = icade_col_par_get(0);
                    // Packs a pulsing highlight colour: each colour byte is scaled by the
                    // percentage uu, and the alpha is fixed at 0x7F. With uu = 50 the bytes are
                    // 127, 64 and 64.
                    int cc = 255 * uu / 100 & 0xFF | (128 * uu / 100 & 0xFF) << 8 | (128 * uu / 100 & 0xFF) << 16 | 0x7F << 24;
                    fillRectRGB(8, 102 + app.selOpt * 86, 944, 83, cc, 0, 1);
                }

                _drawString(str_tbl[(fsi + i)], tpos + 163 - 72, wwx + 134 + i * 86);

                // The next reward is only named while fewer than three stages are reached.
                // trophy_housyuu_tbl holds three reward ids per record.
                if (d < 4 - 1)
                {
                    setFont(0, KEY_DIR_4);
                    string s = "";
                    if (japan)
                    {
                        s = string.Format("●次回報酬：{0}", item_nam_tbl[trophy_housyuu_tbl[(fsi + i) * 3 + d]]);
                    }
                    else
                    {
                        s = string.Format("●Next Reward: {0}", e_item_nam_tbl[trophy_housyuu_tbl[(fsi + i) * 3 + d]]);
                    }
                    _drawString(s, tpos + 188 - 72, wwx + 162 + i * 86);
                    setFont(0, KEY_DIR_10);
                }

                // A gauge row holds two leading entries, then pairs whose first element is a stage
                // threshold. So (Length - 2) / 2 gives the number of stages.
                memori_steta = (gauge_memori_tbl[3 + fsi + i].Length - 2) / 2;
                // Before the last stage, the count is shown against the next threshold. After it,
                // the count is shown against genCnt for the record whose id is 1106, against
                // column 3 of rireki_hen_tbl when that is nonzero, or on its own.
                if (d < memori_steta)
                {
                    string s = "";
                    if (japan)
                    {
                        s = string.Format("{0}／{1}", item_num_str, gauge_memori_tbl[3 + fsi + i][2 + d * 2]);
                    }
                    else
                    {
                        s = string.Format("{0}/{1}", item_num_str, gauge_memori_tbl[3 + fsi + i][2 + d * 2]);
                    }

                    drawString_sub(app, s, tpos + 627, wwx + 157 + i * 86, 9);
                }
                else
                {
                    if (rireki_hen_tbl[fsi + i][0] == 1106)
                    {
                        string s = "";
                        if (japan)
                        {
                            s = string.Format("{0}／{1}", item_num_str, app.genCnt);
                        }
                        else
                        {
                            s = string.Format("{0}/{1}", item_num_str, app.genCnt);
                        }

                        drawString_sub(app, s, tpos + 627, wwx + 157 + i * 86, 9);
                    }
                    else
                    {
                        if (rireki_hen_tbl[fsi + i][3] != 0)
                        {
                            string s = "";
                            if (japan)
                            {
                                s = string.Format("{0}／{1}", item_num_str, rireki_hen_tbl[fsi + i][3]);
                            }
                            else
                            {
                                s = string.Format("{0}/{1}", item_num_str, rireki_hen_tbl[fsi + i][3]);
                            }

                            drawString_sub(app, s, tpos + 627, wwx + 157 + i * 86, 9);
                        }
                        else
                        {
                            string s = string.Format("{0}", item_num_str);
                            drawString_sub(app, s, tpos + 627, wwx + 157 + i * 86, 9);
                        }
                    }
                }

                gauge_val = item_num;

                m = 0;
                // While fewer than three rewards are claimed, the reward icon is drawn. It is
                // shown at half alpha when the claimed count is at least the reached stage, that
                // is, when nothing new is ready. Once all three are claimed, m = 1 is passed to
                // the gauge instead.
                if (app.scr_hensu[4243 + fsi + i] < 3)
                {
                    int a = 100;
                    if (app.scr_hensu[4243 + fsi + i] >= d) a /= 2;

                    draw_ptn_sub2(app, 315, tpos + 776, wwx + KEY_ALL_WORK_IDX + i * 86, 100, 100, 0, 100, a, 0, 0, 0, 0, 0, 0);
                    sys_key_req((KEY_DIR_2 + i), tpos + 4, (wwx + 140 - KEY_DIR_24 + i * 86), 952, 83, 1, 2);
                }
                else
                {
                    m = 1;
                    sys_key_req((KEY_DIR_2 + i), tpos + 4, (wwx + 140 - KEY_DIR_24 + i * 86), 952, 83, 1, 2);
                }

                memori_gauge_draw(app, tpos + 485, wwx + 140 + i * 86, 284, gauge_val, 3 + fsi + i, m);
            }
        }
        // Restores the normal zoom and clipping that were changed for the two-page slide.
        if(app.menu_pos_add_x != 0)
        {
            req_flush(1);

            g2d_req_init(layer_zoom[cam_layer]);

            clip_enable_flg = true;
        }
        draw_2d_req_draw_sub(app, 3);
        // The page arrows are drawn and made tappable only when no effect is running. Their x bobs
        // outward by 0 to 3 pixels as sysTim advances.
        if (req_efe_idx == 0)
        {
            draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_UP, 10, (290), KEY_DIR_ANA_ALL, 60, 1, 2);

            draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_DN, 895, (290), KEY_DIR_ANA_ALL, 60, 1, 2);
        }
    }

    /// <summary>
    /// Backing out is refused while an effect is running; in that case only the cancel-sound flag
    /// is set. Otherwise genCnt is cleared and menu 7 is selected before the menu is closed.
    /// </summary>
    void menu_rireki_ret(GameLib app)
    {
        if (req_efe_idx == 0)
        {
            app.sub_cock_draw_cancel_flg = 0;

            app.genCnt = 0;
            app.selMnu = 7;

            kill_menu();
        }
        else
        {
            menu_ret_snd_cancel_flg = 1;
        }
    }

    /// <summary>
    /// Returns the first stage whose threshold the count has not reached and that is not yet
    /// claimed. For thresholds 100, 500 and 1000, a count of 600 with one claim returns 2. If every
    /// stage is passed or claimed, the stage count is returned.
    /// </summary>
    int quest_clear_dankai_get(GameLib app, int quest_idx, long quest_dat)
    {
        int memori_steta = (gauge_memori_tbl[3 + quest_idx].Length - 2) / 2;
        int n;
        for (n = 0; n < memori_steta; n++)
        {
            if (quest_dat < gauge_memori_tbl[3 + quest_idx][2 + n * 2] 	 &&
                app.scr_hensu[4243 + quest_idx] <= n)
            {
                break;
            }
        }
        return n;
    }

    /// <summary>
    /// Returns 1 as soon as one of the first 20 records has reached more stages than it has
    /// claimed, that is, when a reward is waiting. Otherwise it returns 0.
    /// </summary>
    int trophy_jyouken_clear_chk(GameLib app)
    {
        int n;
        int ret = 0;
        for (int quest_idx = 0; quest_idx < 20; quest_idx++)
        {
            long quest_dat = rireki_hen_dat_get(app, quest_idx);

            n = quest_clear_dankai_get(app, quest_idx, quest_dat);

            if (app.scr_hensu[4243 + quest_idx] < n)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    void menu_senjyutu_init(GameLib app)
    {

        app.selSys = app.selMnu;

        app.sftKeyChg2 = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;

        app.sftKeyChg2 = 0;

        // Shows the first party member whose state in scr_hensu[269 + i] is 0 or 4. If none
        // matches, show_chr keeps its previous value.
        for (int i = 0; i < player_num_get(app); i++)
        {
            if (app.scr_hensu[269 + i] == 0 || app.scr_hensu[269 + i] == 4)
            {
                app.show_chr = (sbyte)(i);
                break;
            }
        }

        use_skill_list_set(app, 4, app.scr_hensu[269 + app.show_chr], 3);
    }

    void menu_skill_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;

        app.show_chr_sel = 1;

        app.show_chr = 0;

        int zoku_id = app.scr_hensu[1050 + app.show_chr];

        app.selPos = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.selSubMnu = 0;
        app.sftKeyChg2 = 0;

        // Outside the combined list, skills come from the character's first usable attribute bit.
        // The combined list instead fills all 24 entries for ids 45 to 68.
        if (!app.gattai_list_flg)
        {
            use_zoku_set(app, zoku_id, 2);
            use_skill_list_set(app, 1 << app.use_zoku_tbl[0], zoku_id, 0);
        }
        else
        {
            app.item_csr_mode = 3;
            app.have_item_list_max = 0;
            for (int i = 45; i < 45 + 24; i++)
            {
                // Entries whose flag in scr_hensu[4119 + k] is zero are stored with 999 added to
                // their id, so the draw and control code can tell the two kinds apart.
                if (app.scr_hensu[4119 + (i - 45)] == 0)
                {
                    app.have_item_list[app.have_item_list_max++] = (short)((i + 999));
                }
                else
                {
                    app.have_item_list[app.have_item_list_max++] = (short)(i);
                }
            }                
        }

        menu_flick_init(app);

        page_window_touch_init(app);

        app.selSys = 0;

        if (app.have_item_list_max > 0)
        {
            app.selSys = 1;
        }

        // Menu 99 adds up to two extra skill types to the selectable range: type 1 when
        // scr_hensu[20] is at least 125, and type 2 when a jewel is equipped.
        if (app.selMnu == 99)
        {
            int j = 0;
            if (app.scr_hensu[5 * 4] >= 125)
            {
                app.use_skl_type_tbl[j]=1;
                j++;
            }
            if (otomon_jewel_soubi_chk(app, zoku_id) != 0)
            {
                app.use_skl_type_tbl[j]=2;
                j++;
            }

            sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + j);
        }
        else
        {
            sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
        }


        // Registration comes after selection setup, so the control, draw and return handlers start
        // from the reset state.
        add_menu(new Delegate(menu_skill_ctrl), new Delegate(menu_skill_draw), new Delegate(menu_skill_ret));

        // Without touch input, and outside the combined list, the cursor starts in section 2.
        if (!isTapMenu() && !app.gattai_list_flg)
        {
            app.selSys = 2;
        }
    }
}
