/*
 * Runs the equipment-choice sub-menu and the memo menu, whose two tabs show quest lists, as
 * control, draw and return callbacks; the memo set is registered with add_menu. The soubi
 * callbacks page the held-item list eight entries at a time, equip the confirmed item on the shown
 * character and close the menu. menu_memo_ctrl moves focus between the tab row (selOptSta 0) and
 * the list (selOptSta 1) and passes list input to menu_quest_ctrl. Both lists share itemIdx,
 * itemIdxSta and have_item_list_max on the GameLib state. Page changes are queued with
 * menu_flick_set and applied on a later call through menu_flick_ctrl.
 */
using System;

public partial class gameSystem
{


    // Menu soubi control
    private void menu_soubi_sub_ctrl(GameLib app)
    {
        int a, b;
        int cock_touch_flg = 0;
        // Start index of the last page: 20 items give 16. When the count is an exact multiple of
        // 8, the division gives the index one past the end, so 16 items give 16 and the step below
        // turns it into 8.
        int newItemIdxSta = app.have_item_list_max / 8 * 8;
        if (newItemIdxSta == app.have_item_list_max)
        {
            newItemIdxSta -= 8;
        }

        // A result of 2 flicks to the first page and 3 to the last page. 0 lets the page-window
        // buttons be tested.
        b = menu_flick_chk(app, app.itemIdxSta, newItemIdxSta);
        if (b == 0)
        {
            // Page count is the ceiling of count/8, so 17 items give 3 pages. A positive result is
            // the tapped page plus one.
            b = page_window_touch_ctrl(app, 160 * 3, 561, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
            if (b > 0)
            {
                if (b - 1 != app.itemIdxSta / 8)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    menu_flick_set(app, b - 1, app.itemIdxSta, 8, 0);
                }
                else
                {
                    page_window_touch_init(app);
                }
            }
        }
        else if (b == 2)
        {
            menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
        }
        else if (b == 3)
        {
            menu_flick_set(app, newItemIdxSta / 8, app.itemIdxSta, 8, 1);
        }

        // b now holds the page-window result as well, so a page tap also skips the item input
        // below.
        if (b == 0)
        {
            // The slot shortcut is taken only when no movement key is held. Tapping the slot that
            // is already selected counts as a confirm through cock_touch_flg.
            if ((app.joyCnt & (DEF_KEY_MOVE | 0x400)) == 0
                && (app.joyTrg & 0x3FC000L) != 0)
            {
                a = get_sc_key_idx(app.joyTrg & 0x3FC000L) + app.itemIdxSta;
                if (app.itemIdx != a)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.itemIdx = a;
                }
                else
                {
                    cock_touch_flg = 1;
                }
            }

            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || cock_touch_flg != 0)
            {
                if (app.have_item_list_max > 0)
                {
                    // The equip step runs only when the list is non-empty and at least one of
                    // these holds: the entry is 9999, selEqu is below 2, the item's table flag is
                    // set, chr_soubi_chk returns 0, or the slot already holds this item.
                    if ((app.have_item_list[app.itemIdx] == 9999
                        || app.selEqu < 2
                        || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0
                        || chr_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0
                        || app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]]
                           == app.have_item_list[app.itemIdx]))
                    {
                        a = 0;
                        if (a == 0)
                        {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            a = app.have_item_list[app.itemIdx];
                            // For slot 0 the stored value is repacked: the low byte plus 100 fills
                            // the low bits and byte 1 moves to bits 16–23. For example, 0x0305
                            // becomes (3 << 16) | 105.
                            if (app.selEqu == 0 && a != 9999)
                            {
                                a = app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xFF;
                                a = (((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 0xFF) << 16) | ((a & 0xFF) + 100);
                            }
                            // Before equipping, bit 14 of the character's 1040 flags is cleared
                            // and the 1029 value is zeroed if the item now in the slot has 69 in
                            // either of its first two soubi_kouka_tbl entries. After equipping,
                            // fly_down_chk decides whether to set them again, so the flag follows
                            // the new equipment.
                            if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] > 100)
                            {
                                if (soubi_kouka_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] - 100][0] == 69
                                    || soubi_kouka_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] - 100][1] == 69)
                                {
                                    app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] &= ~(1 << 14);
                                    app.scr_hensu[1029 + app.scr_hensu[269 + app.show_chr]] = 0;
                                }
                            }
                            item_soubi(app, app.selEqu, a, app.scr_hensu[269 + app.show_chr], -1, 0);
                            soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                            if (fly_down_chk(app, app.show_chr) == 0)
                            {
                                app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] |= 1 << 14;
                                app.scr_hensu[1029 + app.scr_hensu[269 + app.show_chr]] = 0;
                            }
                            // Resets the list position for the next time the menu opens. joy_wait
                            // holds off input for five frames before the menu is removed.
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            app.show_equ_sel = 0;
                            app.joy_wait = 5;
                            kill_menu();
                        }
                    }
                }
            }
            else
            {
                // a keeps the old cursor so that a wrap is tried only when item_csr_ctrl3 did not
                // move it.
                a = app.itemIdx;
                item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                if (a == app.itemIdx)
                {
                    if ((app.joyCnt & 1L) != 0)
                    {
                        // Bit 1 jumps three rows down in the same column, then steps back one row
                        // at a time until the index is inside the list. With cursor 3, page start
                        // 0 and 8 items: 9, then 7.
                        app.itemIdx = app.itemIdx + 8 - 2;
                        while (app.itemIdx >= app.have_item_list_max)
                        {
                            app.itemIdx -= 2;
                        }
                    }
                    else if ((app.joyCnt & 8L) != 0)
                    {
                        // Bit 8 returns to the first row of the current page and keeps the column
                        // (itemIdx % 2).
                        app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
                    }

                    if (a != app.itemIdx)
                    {
                        snd_req_sub(app, KEY_DIR_9, 1);
                    }
                }
            }
        }

        a = app.itemIdxSta;
        // menu_flick_ctrl moves itemIdxSta in steps of 8 while a flick runs. A non-zero return
        // means the page changed this frame.
        b = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
        if (b != 0)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                // A pending jump sets the page start, and the cursor too when a cursor target was
                // given. Both jump fields go back to -1 so the jump is applied only once.
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                if (app.menu_flick_jump_csr >= 0)
                {
                    app.itemIdx = app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            }
            else
            {
                // With no jump, the cursor moves by the same amount as the page, so it keeps its
                // slot. The clamp below keeps it on a real item when the last page is short.
                app.itemIdx += app.itemIdxSta - a;
            }

            if (app.itemIdx >= app.have_item_list_max)
            {
                app.itemIdx = app.have_item_list_max - 1;
            }
        }
    }

    /// <summary>
    /// Draws the page indicator, the two header windows, the item list, scroll arrows, the selected
    /// item's description and the shown character's stats.
    /// </summary>
    private void menu_soubi_sub_draw(GameLib app)
    {
        int a, b, c;

        c = app.scr_hensu[269 + app.show_chr];
        // During a queued jump the indicator shows the target page with no offset. Otherwise it
        // uses the live page and slide offset, with the offset forced to 2 when focus is 0 and no
        // slide is under way.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 160 * 3, 561, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 480 * 2);
        }
        else
        {
            int add_x = app.menu_pos_add_x;
            if (app.selOptSta == 0 && add_x == 0)
            {
                add_x = 2;
            }
            page_window_draw(app, 160 * 3, 561, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, add_x, 480 * 2);
        }

        window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 1, 100);
        window_draw(app, 6, 88, 948, 110, KEY_DIR_2, 0, 100);

        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

        if (japan)
            item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
        else
            item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);

        // Scroll arrows appear only when there is more than one page. sysTim / 4 % 4 moves them
        // through 0–3 pixels, changing every four ticks.
        if (app.have_item_list_max > 8)
        {
            draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
            draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
        }

        // The description is left out while the list slides (menu_pos_spd_x not 0).
        if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
        {
            a = app.have_item_list[app.itemIdx];
            // Uses the same low-byte-plus-100 index that menu_soubi_sub_ctrl builds for slot 0.
            if (app.selEqu == 0 && a != 9999)
            {
                a = (app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0xFF) + 100;
            }
            __setColor(app, 0xFFFFFF);
            setShadowColor(app, 0);
            if (a != 9999)
            {
                // Each item has two description lines, stored at 2a and 2a+1. Indexes outside
                // 0–374 draw no text.
                if (a >= 0 && a < 375)
                {
                    for (b = 0; b < 2; b++)
                    {
                        if (japan)
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(a << 1) + b]), 160 * 3, 16 + b * 30, 9);
                        }
                        else
                        {
                            drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(a << 1) + b]), 160 * 3, 16 + b * 30, 9);
                        }
                    }
                }
            }
            else
            {
                if (japan)
                    drawString_sub(app, "装備を外します", 160 * 3, 16, 9);
                else
                    drawString_sub(app, "Removes current equipment.", 160 * 3, 16, 9);
            }
        }

        soubi_param_draw(app, 6, 88, c);
    }

    /// <summary>
    /// Back from the item list just clears the slot choice and closes this sub-menu.
    /// </summary>
    private void menu_soubi_sub_ret(GameLib app)
    {
        app.show_equ_sel = 0;
        kill_menu();
    }

    // Menu memo
    private void menu_memo_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selOpt = 0;
        app.selOptSta = 1;
        app.menu_memo_jump = false;
        sel_ctrl_init(app, 1, app.selOpt, 2);
        menu_quest_init(app);
        app.sub_cock_draw_cancel_flg = 1;
        add_menu(menu_memo_ctrl, menu_memo_draw, menu_memo_ret);
        if (!isTapMenu())
        {
            app.selOptSta = 0;
        }
    }

    /// <summary>
    /// Runs the memo menu. Holding _KEY_DIR_4 or soft key 27 hands the frame to the history view.
    /// Otherwise input goes either to the tab row or, when focus is on the list, to
    /// menu_quest_ctrl.
    /// </summary>
    private void menu_memo_ctrl(GameLib app)
    {
        int a;
        int b;
        int c;

        if ((app.joyCnt & _KEY_DIR_4) != 0 || IsButtonDownSoftKey(true, KEY_DIR_27))
        {
            snd_req_sub(app, KEY_DIR_10, 1);
            // The cursor, tab and counters are saved before rireki_init. itemIdxKeepFlag marks
            // that they must be put back on the first frame the key is released.
            app.itemIdxKeep3 = app.itemIdx;
            app.selOptKeep = app.selOpt;
            app.itemIdxStaKeep3 = app.itemIdxSta;
            app.genFlgKeep = app.genFlg;
            app.genCntKeep = app.genCnt;
            app.itemIdxKeepFlag = true;
            app.menu_memo_jump = true;
            rireki_init(app);
            app.not_flip_cnt = 2;
            return;
        }
        else
        {
            if (app.itemIdxKeepFlag)
            {
                app.itemIdx = app.itemIdxKeep3;
                app.selOpt = app.selOptKeep;
                app.itemIdxSta = app.itemIdxStaKeep3;
                app.genFlg = app.genFlgKeep;
                app.genCnt = app.genCntKeep;
                app.itemIdxKeepFlag = false;
                app.menu_memo_jump = false;
                app.not_key_zero_cnt_time = 0;
                // Clears bit value 32 of sys_window_flg when the saved state is restored.
                shared_data.sys_window_flg &= ~32;
            }
        }

        if (app.menu_memo_jump)
        {
            return;
        }

        a = 0;
        b = app.selOpt;

        // Tab shortcut keys give an index that is one higher than the tab number. Picking a
        // different tab switches to it and moves focus straight to its list; a marks this.
        if ((app.joyCnt & (DEF_KEY_MOVE | 0x400)) == 0)
        {
            if ((app.joyTrg & 0x78000L) != 0)
            {
                c = get_sc_key_idx(app.joyTrg & 0x78000L) - 1;
                if (c != app.selOpt)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.selOpt = c;
                    sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
                    a = 1;
                    app.selOptSta = 1;
                }
            }
        }

        if (app.selOptSta == 0 || a != 0)
        {
            // From the tab row, confirm or a bit 1/8 key moves focus into the list, but only when
            // the list has entries. Otherwise sel_ctrl moves between the tabs.
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.have_item_list_max > 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                a = 1;
                app.selOptSta = 1;
            }
            else if ((app.joyCnt & (1L | 8L)) != 0 && app.have_item_list_max > 0)
            {
                app.selOptSta = 1;
            }
            else if (a == 0)
            {
                app.selOpt = sel_ctrl(app, true);
            }

            // A tab change rebuilds the list. menu_quest_init reads selSys to choose which list to
            // load.
            if (b != app.selOpt)
            {
                app.selSys = app.selOpt;
                Delegate[] menu_memo_sys_init_tbl = { menu_quest_init, menu_quest_init, menu_quest_init };
                app.sub_cock_draw_cancel_flg = 1;
                menu_memo_sys_init_tbl[app.selSys](app);
            }

            if (app.selOptSta != 0)
            {
                // Focus cannot stay on an empty list, so it falls back to the tab row.
                if (app.have_item_list_max == 0)
                {
                    app.selOptSta = 0;
                }
                else if (a == 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                }
            }
        }
        else
        {
            menu_quest_ctrl(app);
        }
    }

    /// <summary>
    /// Draws the back button, the two tabs and the quest list. During a history jump, the saved
    /// cursor is swapped in so the list is drawn where the user left it, and the live values are
    /// put back afterwards.
    /// </summary>
    private void menu_memo_draw(GameLib app)
    {
        int tmp_itemIdx = app.itemIdx;
        int tmp_genCnt = app.genCnt;
        int tmp_itemIdxSta = app.itemIdxSta;

        if (app.menu_memo_jump)
        {
            app.itemIdxSta = app.itemIdxStaKeep3;
            app.itemIdx = app.itemIdxKeep3;
            app.genCnt = app.genCntKeep;
        }

        int i;
        draw_ptn_sub2(app, 71, KEY_DIR_2, KEY_DIR_2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        sys_key_req(KEY_DIR_4, KEY_DIR_2, KEY_DIR_2, 100, 100, 1, 2);

        for (i = 0; i < 2; i++)
        {
            // Tab centres are 272 and 516, 244 apart.
            int x = 150 + i * 244 + 122;
            int y = 547;
            int col_par = 100;

            // With focus on the tabs, the selected tab gets the icade highlight. With focus on the
            // list, the other tab is dimmed to 50.
            if (app.selOptSta == 0)
            {
                if (i == app.selOpt)
                {
                    col_par = icade_col_par_get(0);
                }
            }
            else
            {
                if (i != app.selOpt)
                {
                    col_par = 50;
                }
            }
            draw_ptn_sub2(app, 406 + i, x, y, 100, 100, 0, 100, col_par, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_1 + i, x, y, 171, 82, 1, 2);
        }

        menu_quest_draw(app);

        if (app.menu_memo_jump)
        {
            app.itemIdx = tmp_itemIdx;
            app.genCnt = tmp_genCnt;
            app.itemIdxSta = tmp_itemIdxSta;
        }
    }

    /// <summary>
    /// Back from the list only returns focus to the tabs, unless it came from isTapReturn.
    /// Otherwise the main-menu selector is reset, unless a world jump is flagged, and the menu is
    /// closed.
    /// </summary>
    private void menu_memo_ret(GameLib app)
    {
        if (app.selOptSta != 0 && !isTapReturn())
        {
            app.selOptSta = 0;
            return;
        }

        if (app.world_jump_flg == 0)
        {
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
        }

        app.sub_cock_draw_cancel_flg = 0;
        app.genCnt = 0;
        app.world_jump_flg = 0;
        app.not_flip_cnt = 2;
        kill_menu();
    }

    // Menu quest
    private void menu_quest_init(GameLib app)
    {
        // show_quest is taken from selSys, so it must be set before the call.
        app.show_quest = (sbyte)app.selSys;

        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selCurPos = -1;

        // Outside view 1 the cursor and count are reset before set_quest_list. View 1 keeps them
        // and resets only the start index.
        if (app.show_quest != 1)
        {
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.have_item_list_max = 0;
            set_quest_list(app, app.selSys);
            // The cursor starts at get_top_quest_no, or at 0 if that is negative. The start index
            // follows it, clamped to the last entry: with 5 entries, top 4 gives start 4.
            app.itemIdx = get_top_quest_no(app);
            if (app.itemIdx < 0)
            {
                app.itemIdx = 0;
            }
            else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
            {
                app.itemIdxSta = app.have_item_list_max - 1;
            }
            else if (app.itemIdx >= 1)
            {
                app.itemIdxSta = app.itemIdx;
            }
        }
        else
        {
            set_quest_list(app, app.selSys);
            app.itemIdxSta = 0;
            app.itemIdx = get_top_quest_no(app);
            if (app.itemIdx < 0)
            {
                app.itemIdx = 0;
            }
            else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
            {
                app.itemIdxSta = app.have_item_list_max - 1;
            }
            else if (app.itemIdx >= 1)
            {
                app.itemIdxSta = app.itemIdx;
            }
        }

        // quest_clear_num counts entries whose scr_flg value is 2. genCnt counts those with value
        // 1, but only in view 1.
        app.quest_clear_num = 0;
        int i;
        for (i = 0; i < app.have_item_list_max; i++)
        {
            if (app.scr_flg[400 + app.have_item_list[i]] == 2)
            {
                app.quest_clear_num++;
            }
        }

        app.genCnt = 0;

        if (app.show_quest == 1)
        {
            for (i = 0; i < app.have_item_list_max; i++)
            {
                if (app.scr_flg[400 + app.have_item_list[i]] == 1)
                {
                    app.genCnt++;
                }
            }
        }

        menu_flick_init(app);
        page_window_touch_init(app);
        app.sub_cock_draw_cancel_flg = 1;
    }

    /// <summary>
    /// Handles input for the quest list. In view 1 one entry is shown per page; other views count
    /// pages of ten. Cursor moves start a slide through menu_pos_spd_x, and wraps and jumps go
    /// through menu_flick_set.
    /// </summary>
    private void menu_quest_ctrl(GameLib app)
    {
        int a, b, c, d, e;
        int show_quest = app.show_quest;

        // Soft keys 106 and 107 are mapped to joyCnt bits 128 and 64. These are read below as up
        // and down, but only when no movement key is held.
        if ((app.joy & DEF_KEY_MOVE) == 0)
        {
            if (IsButtonDownSoftKey(true, 106))
            {
                app.joyCnt |= 128L;
            }
            else if (IsButtonDownSoftKey(true, 107))
            {
                app.joyCnt |= 64L;
            }
        }

        c = menu_flick_chk(app, app.itemIdxSta, app.have_item_list_max - 1);
        if (c == 0)
        {
            if (app.show_quest != 1)
            {
                // Page taps outside view 1 aim at the first entry of a ten-entry page: page 3
                // gives start 20.
                c = page_window_touch_ctrl(app, 480, 94, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.itemIdxSta / 10);
            }
            else
            {
                c = page_window_touch_ctrl(app, 480, 94, KEY_DIR_14, KEY_DIR_22, app.have_item_list_max, app.itemIdxSta);
            }
            if (c > 0)
            {
                if (app.show_quest != 1)
                {
                    if ((c - 1) * 10 != app.itemIdxSta)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        menu_flick_set(app, (c - 1) * 10, app.itemIdxSta, 1, 0);
                    }
                    else
                    {
                        page_window_touch_init(app);
                    }
                }
                else
                {
                    if (c - 1 != app.itemIdxSta)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        menu_flick_set(app, c - 1, app.itemIdxSta, 1, 0);
                    }
                    else
                    {
                        page_window_touch_init(app);
                    }
                }
            }
        }
        else if (c == 2)
        {
            menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
        }
        else if (c == 3)
        {
            menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
        }

        if (c == 0)
        {
            a = 0;
            if ((app.joyCnt & (DEF_KEY_MOVE | 0x400)) == 0
                && (app.joyTrg & _KEY_DIR_0) != 0)
            {
                a = 1;
            }

            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || a != 0)
            {
                // Jump-to-next works in view 0 except on the last entry. In view 1 it needs at
                // least two value-1 entries, or one that is not the current entry.
                if ((show_quest == 0 && app.itemIdx != app.have_item_list_max - 1)
                    || (show_quest == 1 && (app.genCnt >= 2 || (app.genCnt == 1 && app.scr_flg[400 + app.have_item_list[app.itemIdx]] != 1))))
                {
                    // The target start index is worked out as for a normal move, stored in
                    // menu_flick_jump_idx and started as a leftward slide. The live cursor is then
                    // put back, so the jump takes effect only when menu_flick_ctrl finishes.
                    b = get_quest_no_end_num(app, 0, app.itemIdx, 1);
                    if (b >= 0)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        d = app.itemIdx;
                        e = app.itemIdxSta;
                        app.itemIdx = b;
                        if (app.have_item_list_max > 1)
                        {
                            if (app.itemIdx > app.itemIdxSta)
                            {
                                app.itemIdxSta = app.itemIdx;
                            }
                            else if (app.itemIdx < app.itemIdxSta)
                            {
                                if (app.itemIdx < 1)
                                {
                                    app.itemIdxSta = 0;
                                }
                                else
                                {
                                    app.itemIdxSta = app.itemIdx;
                                }
                            }
                        }
                        app.menu_flick_jump_idx = app.itemIdxSta;
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                        app.itemIdx = d;
                        app.itemIdxSta = e;
                    }
                }
            }
            else if ((app.joyCnt & (1L | 8L)) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                app.selOptSta = 0;
                app.selOpt = app.selSys;
                sel_ctrl_sub_init(app, 1, app.selOpt, 2, 1, 1);
            }
            else if (app.have_item_list_max > 1)
            {
                if ((app.joyCnt & 128L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    // Up at the first entry and down at the last wrap round with a flick to the
                    // other end. Otherwise a one-entry slide starts: +1 for up, -1 for down.
                    if (app.itemIdx > 0)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 1;
                    }
                    else
                    {
                        menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
                    }
                }
                else if ((app.joyCnt & 64L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.itemIdx < app.have_item_list_max - 1)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                    }
                    else
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                    }
                }
            }
        }

        // Once a slide or flick ends, the cursor is set to the new start index, or to the pending
        // jump target, which is then cleared.
        c = menu_flick_ctrl(app, ref app.itemIdxSta, 1);

        if (c != 0)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                app.menu_flick_jump_idx = -1;
            }
            else
            {
                app.itemIdx = app.itemIdxSta;
            }
        }
    }
}
