public partial class gameSystem {
    // Window background colours (0xRRGGBB in column 0) by the col argument of the window calls
    // (0 plain windows, 1 title buttons, 4 scroll lists...); one navy for all.
    private int[][] win_col_tbl = {
        new int[] { 0x000040 }, new int[] { 0x000040 }, new int[] { 0x000040 }, new int[] { 0x000040 },
        new int[] { 0x000040 }, new int[] { 0x000040 }, new int[] { 0x000040 }, new int[] { 0x000040 },
        new int[] { 0x000040 }, new int[] { 0x000040 }, new int[] { 0x000040 }, new int[] { 0x000040 },
    };
    // The tap key bits of list rows by key index (item_list_ctrl_sub): index n is the tap key 14 + n,
    // which get_sc_key_idx turns back into n.
    private long[] key_def_tbl = sc_key_tbl;
    // The monster book's headings: the kana rows (Japanese, markers -2 - n) and the initials
    // (English, found by chk_name_idx).
    private string[] zukan_kasira_str = { "ア行", "カ行", "サ行", "タ行", "ナ行", "ハ行", "マ行", "ヤ行", "ラ行", "ワ行" };
    /// <summary>
    /// The list drawers index the English initials the same way as the kana rows: marker -2 gives
    /// "A" and -27 gives "Z".
    /// </summary>
    private string[] e_zukan_kasira_str = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M",
        "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
    /// <summary>
    /// Heading text for the buddy book list. It is not filled here, and item_list_draw reads it for
    /// draw_type 10 with the same -2 - n marker indexing.
    /// </summary>
    private string[] otomon_zukan_kasira_str;
    private string[] e_otomon_zukan_kasira_str;
    /// <summary>
    /// Title names for the drum roll with draw_type 1, indexed by the value stored in the roll list
    /// rather than by the row position.
    /// </summary>
    private string[] title_str_tbl;
    private string[] e_title_str_tbl;
    /// <summary>
    /// Back handler of the book menus, and it works in three tiers. A pending jump only clears its
    /// flags and frees the jump images, without closing the menu. While efe_draw_flg is set, the
    /// back press only raises menu_ret_snd_cancel_flg. Otherwise a first press leaves the selUse
    /// sub-state, and the next press leaves the book.
    /// </summary>
    private void menu_zukan_ret(gameSystem.GameLib app) {
        if (app.zukan_jump_flg != 0) {
            app.zukan_jump_flg = 0;
            app.genFlg = 0;
            app.selUse = 0;
            // These four image slots are the ones loaded for the jump view, and they are freed
            // here so the next screen starts without them.
            image_delete(app, 1);
            image_delete(app, KEY_DIR_14);
            image_delete(app, KEY_DIR_29);
            image_delete(app, KEY_DIR_13);
        } else if (app.efe_draw_flg == 0) {
            if (app.selUse != 0) {
                // Clearing selUse without calling kill_menu keeps the book open, so one back press
                // closes only the inner selection.
                app.selUse = 0;
            } else {
                // The branches below are tested in order, so the dispatch and stand flags take
                // priority over the plain buddy book flag, and each clears otomon_zukan_flg as
                // well.
                app.genCnt = 0;
                app.sftKeyChg2 = 0;
                if (app.otomon_haken_flg) {
                    app.otomon_haken_flg = false;
                    app.otomon_zukan_flg = false;
                    app.selAsk = 0;
                    app.selOdr = 0;
                    app.selOpt = 0;
                    app.selMnu = 8;
                    otomon_img_del(app, 0);
                    // The dispatch and stand variants both return to selMnu 8 and re-seat the
                    // cursor at selCurPos. The plain monster book further down returns to 7 at
                    // selSys instead.
                    sel_ctrl_sub_init(app, 2, app.selCurPos, 6, 3, 1);
                } else if (app.otomon_otachidai_flg) {
                    app.otomon_otachidai_set_flg = false;
                    app.otomon_otachidai_flg = false;
                    app.otomon_zukan_flg = false;
                    app.selAsk = 0;
                    app.selOdr = 0;
                    app.selOpt = 0;
                    app.selMnu = 8;
                    otomon_img_del(app, 0);
                    sel_ctrl_sub_init(app, 2, app.selCurPos, 6, 3, 1);
                } else if (app.otomon_zukan_flg) {
                    app.sub_cock_draw_cancel_flg = 0;
                    app.selEqu = 0;
                    app.selOpt = 0;
                    app.selOdr = 0;
                    // selOptSta records whether the menu was left by tapping the return button (1)
                    // or by key (0), so the next screen can tell how it was reached.
                    if (!isTapReturn()) {
                        app.selOptSta = 0;
                    } else {
                        app.selOptSta = 1;
                    }
                    app.otomon_zukan_flg = false;
                    app.selMnu = KEY_DIR_4;
                    otomon_img_del(app, 0);
                    // Resetting itemIdx and itemIdxSta makes the next list start at the top,
                    // because item_list_ctrl_sub reads both as the cursor and the scroll start.
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                } else {
                    app.sub_cock_draw_cancel_flg = 0;
                    // The loaded monster model sits in object slot 8 and texture slot 108, and
                    // zukan_mon_img_del frees both before the menu is popped.
                    zukan_mon_img_del(app, 0);
                    app.selMnu = 7;
                    sel_ctrl_sub_init(app, 2, app.selSys, 7, 4, 1);
                }
                // kill_menu is reached by every branch of the leave-the-book path and by none of
                // the others.
                kill_menu();
            }
        } else {
            menu_ret_snd_cancel_flg = 1;
        }
    }
    /// <summary>
    /// Turns a position in the book list, where heading rows are mixed in, into a 1-based entry
    /// number. It counts the heading start positions that are not greater than idx and subtracts
    /// that count minus one. If the table held 0, 5, 11, then idx 7 stops at group 2 and gives 7 -
    /// 1 = 6.
    /// </summary>
    private int zukan_no_get(gameSystem.GameLib app, int idx) {
        int group;
        if (japan) {
            group = 0;
            // The Japanese table is scanned over its full array length, while the English one
            // stops at mon_zukan_atama_tbl_w_len.
            for (; group < mon_zukan_atama_tbl.Length; group++) {
                if (mon_zukan_atama_tbl[group] > idx) {
                    break;
                }
            }
        } else {
            group = 0;
            for (; group < mon_zukan_atama_tbl_w_len; group++) {
                if (mon_zukan_atama_tbl_w[group] > idx) {
                    break;
                }
            }
        }
        // If idx is below the first table value, group stays 0 and the result is idx + 1.
        return idx - (group - 1);
    }
    /// <summary>
    /// img_no packs two values: its low byte is the model number and the next byte is the second
    /// btl_mon_fbx_road argument, so 0x0203 passes 3 and 2. Any negative img_no passes -1 as the
    /// model.
    /// </summary>
    private void zukan_mon_img_get(gameSystem.GameLib app, int img_no, int idx, float scalex, float scaley, float scalez) {
        btl_mon_fbx_road(app, img_no < 0 ? -1 : img_no & 255, img_no >> 8 & 255, idx, -2);
        // The model is placed in object slot 8 + idx, and the negative x scale mirrors it. This
        // happens only if the load actually produced an object.
        if ((UnityEngine.Object)GSYS.cobj_data_obj[8 + idx] != (UnityEngine.Object)null) {
            M_postScale(8 + idx, scalex * -1f, scaley, scalez);
        }
    }
    /// <summary>
    /// Buddy models share the model loader with a fixed offset of 100 on the number. Unlike book
    /// monsters, they are mirrored only when hanten_otomo_chk reports a nonzero value for that
    /// buddy.
    /// </summary>
    private void otomon_img_get(gameSystem.GameLib app, int img_no, int pal, float scalex, float scaley, float scalez, int obj_idx) {
        btl_mon_fbx_road(app, 100 + img_no, pal, obj_idx, -2);
        if ((UnityEngine.Object)GSYS.cobj_data_obj[8 + obj_idx] != (UnityEngine.Object)null) {
            if (hanten_otomo_chk(img_no) != 0) {
                M_postScale(8 + obj_idx, scalex * -1f, scaley, scalez);
            } else {
                M_postScale(8 + obj_idx, scalex, scaley, scalez);
            }
        }
    }
    /// <summary>
    /// Frees the object in slot 8 + idx and the texture in slot 108 + idx, which are the slots the
    /// two image loaders fill. It then asks for a resource unload through res_unload_req_flg.
    /// </summary>
    private void zukan_mon_img_del(gameSystem.GameLib app, int idx) {
        deleteGameObjectRec(8 + idx);
        deleteTexRec(108 + idx);
        keep_read_tex_name_reset();
        GSYS.res_unload_req_flg = 1;
    }
    /// <summary>
    /// Has the same body as zukan_mon_img_del and frees the same slots, so the two can be used for
    /// either kind of model.
    /// </summary>
    private void otomon_img_del(gameSystem.GameLib app, int idx) {
        deleteGameObjectRec(8 + idx);
        deleteTexRec(108 + idx);
        keep_read_tex_name_reset();
        GSYS.res_unload_req_flg = 1;
    }
    /// <summary>
    /// Opens the world map from the book as a new menu layer with its own control, draw and return
    /// handlers. genCnt starts at 3 and menu_zukan_map_ctrl counts it down by one each call.
    /// </summary>
    private void menu_zukan_map_init(gameSystem.GameLib app) {
        world_map_show_init(app);
        app.genCnt = 3;
        app.genFlg = 0;
        app.selOpt = 0;
        app.not_flip_cnt = 1;
        add_menu(new gameSystem.Delegate(menu_zukan_map_ctrl), new gameSystem.Delegate(menu_zukan_draw), new gameSystem.Delegate(menu_zukan_map_ret));
    }
    private void menu_zukan_map_ctrl(gameSystem.GameLib app) {
        if (app.genCnt != 0) {
            // genCnt stops at zero, so any code that waits for it sees zero only after three
            // control calls.
            app.genCnt--;
        }
    }
    private void menu_zukan_map_ret(gameSystem.GameLib app) {
        // Frees image 1 and clears zukan_jump_flg before popping. Because the flag is already
        // cleared, menu_zukan_ret does not run its jump cleanup a second time for this exit.
        image_delete(app, 1);
        app.zukan_jump_flg = 0;
        kill_menu();
    }
    /// <summary>
    /// Scans the six dispatch slots. scr_hensu[3530 + slot] holds the slot state and scr_hensu[3536
    /// + slot] holds the buddy number plus one. It returns 1 at the first slot in state 3 holding
    /// otomon_no, and 0 if there is none.
    /// </summary>
    private int otomon_haken_chk(gameSystem.GameLib app, int otomon_no) {
        int slot;
        int found = 0;
        for (slot = 0; slot < 6; slot++) {
            if (app.scr_hensu[3530 + slot] == 3 && app.scr_hensu[3536 + slot] == otomon_no + 1) {
                found = 1;
                break;
            }
        }
        return found;
    }
    /// <summary>
    /// Makes the same scan as otomon_haken_chk, but matches slot state 2, which is the stand
    /// placement that otomon_use_chk reports.
    /// </summary>
    private int otomon_haichi_chk(gameSystem.GameLib app, int otomon_no) {
        int slot;
        int found = 0;
        for (slot = 0; slot < 6; slot++) {
            if (app.scr_hensu[3530 + slot] == 2 && app.scr_hensu[3536 + slot] == otomon_no + 1) {
                found = 1;
                break;
            }
        }
        return found;
    }
    /// <summary>
    /// Returns 1 if the buddy is busy, checking the party members in scr_hensu 248 and 249 first,
    /// then dispatch, then stands. Only the first match is reported. With msg_draw_flg 0 it checks
    /// silently, which is how item_list_draw uses it to dim rows.
    /// </summary>
    private int otomon_use_chk(gameSystem.GameLib app, int otomon_no, int msg_draw_flg) {
        int in_use = 0;
        if (app.scr_hensu[248] == otomon_no || app.scr_hensu[249] == otomon_no) {
            if (msg_draw_flg != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (japan) {
                    dialog(app, "このエイユウはパーティメンバーに入っています。");
                } else {
                    dialog(app, "This buddy is currently a member of the party.");
                }
            }
            in_use = 1;
        } else {
            in_use = otomon_haken_chk(app, otomon_no);
            if (in_use != 0 && msg_draw_flg != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (japan) {
                    dialog(app, "このエイユウは現在派遣中です。");
                } else {
                    dialog(app, "This buddy is currently being dispatched.");
                }
            }
            // The stand check runs only when dispatch found nothing, so a buddy can produce at
            // most one dialog.
            if (in_use == 0) {
                in_use = otomon_haichi_chk(app, otomon_no);
                if (in_use != 0 && msg_draw_flg != 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    if (japan) {
                        dialog(app, "このエイユウは現在配置中です。");
                    } else {
                        dialog(app, "This buddy is currently set on a stand.");
                    }
                }
            }
        }
        return in_use;
    }
    /// <summary>
    /// Draws a grid of list cells starting at list row draw_idx_sta, with x_line cells per row at a
    /// pitch of xwh by wht. It clips them to a camera window unless list_camera_cancel is set.
    /// Cells at or past list_max are drawn as empty frames. draw_type 0 draws three-string item
    /// rows, and draw_types 9 and 10 draw book rows that can hold headings and unknown entries.
    /// </summary>
    private void item_list_draw(gameSystem.GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st) {
        int cell_x, cell_y, num;
        int list_idx;
        int dragging;
        int sel_enable = 1;
        int disp_max = 0;
        int ptn_no;
        string head_str;
        int alpha = 0;
        int ofs_w = 0;
        cell_x = x;
        cell_y = y;
        disp_max = draw_dip_max;
        // A drag can move x, y and draw_idx_sta. While one is active, an extra row of x_line cells
        // is drawn so that the partly scrolled row appears, unless the list is already near its
        // end. The highlight is also suppressed.
        dragging = drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta);
        if (dragging != 0) {
            if (draw_idx_sta < list_max - draw_dip_max) {
                draw_dip_max += x_line;
            }
            sel_enable = 0;
        }
        ptn_no = KEY_DIR_25;
        int scale_x = 100;
        int scale_y = 100;
        // The book row types use a wider clip by ofs_w and shrink the row pattern to 80% by 89%.
        if (draw_type == 9 || draw_type == 10) {
            ofs_w = KEY_DIR_2;
            scale_x = 80;
            scale_y = 89;
        }
        if (app.list_camera_cancel == 0) {
            num = xwh;
            // When xwh is 0 the window width wh is used for the clip width. The cell step still
            // uses xwh, so all cells would stack in one column.
            if (xwh == 0) {
                num = wh;
            }
            req_flush(1);
            // The clip height is the row count times the pitch, minus the gap after the last row.
            // With wht 60, ht 50, disp_max 8 and x_line 2, it is 4 * 60 - 10 = 230.
            g2d_req_init(layer_zoom[cam_layer], (float)(cell_x - ofs_w + screen_ofx), (float)(cell_y - screen_ofy), (float)(num * x_line + ofs_w), (float)(wht * disp_max / x_line - (wht - ht)), (float)((num * x_line + ofs_w) / 2), (float)((wht * disp_max / x_line - (wht - ht)) / 2));
            clip_enable_flg = false;
            // After the camera is set to the clip rectangle, x and y are shifted so the cells are
            // drawn in the clip window's own coordinates.
            x -= cell_x - ofs_w + screen_ofx;
            y -= cell_y + screen_ofy;
        }
        list_idx = draw_idx_sta;
        num = 0;
        while (num < draw_dip_max) {
            // Cells fill left to right and then top to bottom. With x_line 2, num 5 lands in
            // column 1 of row 2.
            cell_x = x + num % x_line * xwh;
            cell_y = y + num / x_line * wht;
            alpha = 100;
            int win_attr, win_type;
            win_attr = 1;
            win_type = 1;
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // The selected cell is drawn yellow with a pulsing alpha. A stop_sel of -2 turns the
            // highlight off entirely.
            if (list_idx == now_sel && sel_enable != 0 && stop_sel != -2) {
                win_attr |= 16384;
                __setColor(app, 16776960);
                alpha = icade_col_par_get(0);
            }
            // In the buddy list, a buddy that is in the party, dispatched or on a stand is drawn
            // at half alpha in grey. Value 9999 and values below zero skip this check.
            if (draw_type == 10 && list[list_idx] > -1 && list[list_idx] != 9999 && otomon_use_chk(app, list[list_idx], 0) != 0) {
                alpha /= 2;
                __setColor(app, 11842740);
            }
            if (list_idx >= list_max) {
                if (draw_type == 0) {
                    window_draw(app, cell_x, cell_y, wh, ht, 1, 3, 100);
                } else {
                    draw_ptn_sub2(app, ptn_no, cell_x, cell_y, scale_x, scale_y, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                }
            } else {
                if (draw_type == 0) {
                    window_draw(app, cell_x, cell_y, wh, ht, win_attr, win_type, 100);
                } else {
                    draw_ptn_sub2(app, ptn_no, cell_x, cell_y, scale_x, scale_y, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                }
                // Each visible filled cell registers a tap area whose key index is sys_key_st plus
                // its position on screen. item_list_ctrl_sub turns these back into row offsets. A
                // negative sys_key_st registers none.
                if (sys_key_st >= 0) {
                    sys_key_req(sys_key_st + num, cell_x, cell_y, wh, ht, 1, 2);
                }
                if (draw_type == 0) {
                    // draw_str_tbl holds three strings per item id: 3n is the name, 3n + 2 is the
                    // line below it, and 3n + 1 is drawn in white 400 pixels to the right.
                    drawString_sub(app, draw_str_tbl[list[list_idx] * 3], cell_x + KEY_DIR_10, cell_y + 14, 8);
                    drawString_sub(app, draw_str_tbl[list[list_idx] * 3 + 2], cell_x + KEY_DIR_10, cell_y + KEY_DIR_ANA_ALL, 8);
                    __setColor(app, 16777215);
                    drawString_sub(app, draw_str_tbl[list[list_idx] * 3 + 1], cell_x + KEY_DIR_10 + 400, cell_y + 14, 9);
                } else if (draw_type == 9 || draw_type == 10) {
                    // 9999 is the entry that removes a placement and is drawn as fixed text.
                    if (list[list_idx] == 9999) {
                        if (japan) {
                            drawString_sub(app, "配置を解除", x + KEY_DIR_17, cell_y + KEY_DIR_5 + 4, 8);
                        } else {
                            drawString_sub(app, "Remove", x + KEY_DIR_17, cell_y + KEY_DIR_5 + 4, 8);
                        }
                    } else if (list[list_idx] > -1) {
                        // Here the name is taken by list position and not by the id, so
                        // draw_str_tbl must be built in list order for these types.
                        drawString_sub(app, draw_str_tbl[list_idx], cell_x + KEY_DIR_17, cell_y + KEY_DIR_5, 8);
                        if (draw_type == 10) {
                            if (app.scr_hensu[248] == list[list_idx] || app.scr_hensu[249] == list[list_idx]) {
                                draw_ptn(app, 336, cell_x + 14, cell_y + KEY_DIR_12);
                            }
                        }
                        // Pattern 282 is drawn on rows whose shop_buy_num_list entry at the same
                        // position is nonzero, except in the buddy book.
                        if (app.shop_buy_num_list[list_idx] != 0 && !app.otomon_zukan_flg) {
                            draw_ptn(app, 282, cell_x, cell_y);
                        }
                    } else if (list[list_idx] == -1) {
                        if (japan) {
                            drawString_sub(app, "？？？？？？？？？", x + KEY_DIR_17, cell_y + KEY_DIR_5 + 4, 8);
                        } else {
                            drawString_sub(app, "???", x + KEY_DIR_17, cell_y + KEY_DIR_5 + 4, 8);
                        }
                    } else {
                        // Values below -1 are heading markers: -2 is the first heading, so marker
                        // -4 shows the third kana row or "C". draw_type 9 uses the monster
                        // headings and draw_type 10 the buddy headings.
                        if (japan) {
                            if (draw_type == 9) {
                                head_str = string.Format("【{0}】", (object)zukan_kasira_str[list[list_idx] * -1 - 2]);
                            } else {
                                head_str = string.Format("【{0}】", (object)otomon_zukan_kasira_str[list[list_idx] * -1 - 2]);
                            }
                        } else if (draw_type == 9) {
                            head_str = string.Format("【{0}】", (object)e_zukan_kasira_str[list[list_idx] * -1 - 2]);
                        } else {
                            head_str = string.Format("【{0}】", (object)e_otomon_zukan_kasira_str[list[list_idx] * -1 - 2]);
                        }
                        drawString_sub(app, head_str, x + KEY_DIR_17, cell_y + KEY_DIR_5 + 4, 8);
                    }
                }
            }
            num++;
            list_idx++;
        }
        // This restores the full-screen camera and clipping, so drawing after the list is not
        // clipped to the list window.
        if (app.list_camera_cancel == 0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }
    }
    /// <summary>
    /// Handles a list that uses drag slot 0.
    /// </summary>
    private int item_list_ctrl(gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode) {
        return item_list_ctrl_sub(app, now_sel, sel_sta, chk_key_str, chk_key_max, sel_mode, 0);
    }
    /// <summary>
    /// Returns the new cursor index, checking a tap or drag on drag slot slot first and then the
    /// tap keys. A tap on a new row moves the cursor with a sound, and a tap on the current row
    /// confirms it by setting the SELECT bit in joyTrg. With a nonzero sel_mode, any tap moves and
    /// confirms at once.
    /// </summary>
    private int item_list_ctrl_sub(gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode, int slot) {
        int sel, key_no;
        // drag_button_ctrl may update itemIdxSta and itemIdx, and it returns the tapped row offset
        // or -1.
        int drag_sel = drag_button_ctrl(slot, ref app.itemIdxSta, ref app.itemIdx, true, 10);
        if (drag_sel != -1) {
            sel = sel_sta + drag_sel;
            if (sel_mode == 0) {
                if (now_sel != sel) {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    now_sel = sel;
                } else {
                    app.joyTrg |= _KEY_DIR_SELECT;
                }
            } else {
                now_sel = sel;
                app.joyTrg |= _KEY_DIR_SELECT;
            }
            return now_sel;
        }
        // When no row was tapped, the cursor follows itemIdx, which a drag may have moved.
        if (now_sel != app.itemIdx) {
            now_sel = app.itemIdx;
        }
        for (key_no = 0; key_no < chk_key_max; key_no++) {
            // Tap keys are honoured only when none of the joyCnt bits in mask 1225 are held. The
            // first key that matches wins, and the loop breaks.
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & key_def_tbl[chk_key_str + key_no]) != 0L) {
                // key_def_tbl is indexed from chk_key_str, so subtracting chk_key_str gives the
                // row offset from sel_sta. This matches the sys_key_st + num keys that
                // item_list_draw registers.
                sel = get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str + key_no]) - chk_key_str;
                if (now_sel != sel_sta + sel) {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    now_sel = sel_sta + sel;
                } else {
                    app.joyTrg |= _KEY_DIR_SELECT;
                }
                break;
            }
        }
        return now_sel;
    }
    /// <summary>
    /// Draws drum roll drag_id as a wrapping list. Its rows, strings, icons and sizes come from
    /// per-id tables. When dram_roll_move_flg is set, only the centre row and its frame are drawn.
    /// Otherwise the whole window is drawn with fades and a frame. The method switches to font size
    /// KEY_DIR_14 and switches back to KEY_DIR_10 at the end.
    /// </summary>
    private void dram_roll_item_draw(gameSystem.GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type) {
        setFont(0, KEY_DIR_14);
        int left, top, cnt, pos;
        int list_idx;
        int dragging;
        int sel_enable = 1;
        string draw_str;
        int icon_alpha = 0;
        int icon_no;
        int bg_alpha = 75;
        int row_num = drag_btn_gyo[drag_id];
        int list_num = drag_btn_list_all_num[drag_id];
        int bar_w, bar_scale, base_x, base_y;
        short[] roll_list = dram_roll_list[drag_id];
        string[] roll_str = dram_roll_str_list[drag_id];
        short[] roll_icon = dram_roll_icon_list[drag_id];
        // The background is 75% opaque unless sys_save[63] is set, in which case it is fully
        // opaque. The alpha byte is 255 * 75 / 100 = 191, and it is shifted into the colour above
        // the RGB from win_col_tbl[4].
        if (app.sys_save[63] != 0) {
            bg_alpha = 100;
        }
        if (dram_roll_move_flg[drag_id] == 0) {
            fillRectRGB(x + 1, y + 1, dram_roll_width[drag_id] - 2, dram_roll_height[drag_id] - 2, win_col_tbl[4][0] | (255 * bg_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
        } else {
            fillRectRGB(x + 1, y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id] + 1, dram_roll_width[drag_id] - 2, drag_btn_height[drag_id] - 2, win_col_tbl[4][0] | (255 * bg_alpha / 100 & 255) << KEY_DIR_10, 0, 1);
        }
        base_x = left = x;
        base_y = top = y;
        y += drag_key_area_ofy[drag_id];
        // Rows are laid out below drag_key_area_ofy. While dragging, one extra row is drawn to
        // cover the partial scroll, and the highlight is suppressed.
        dragging = dram_button_draw_ctrl(drag_id, ref x, ref y, ref draw_idx_sta);
        if (dragging != 0) {
            row_num++;
            sel_enable = 0;
        }
        if (app.list_camera_cancel == 0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer], (float)(left + screen_ofx), (float)(top + 1 - screen_ofy), (float)dram_roll_width[drag_id], (float)(dram_roll_height[drag_id] - 2), (float)(dram_roll_width[drag_id] / 2), (float)((dram_roll_height[drag_id] - 2) / 2));
            clip_enable_flg = false;
            x -= left + screen_ofx;
            y -= top + 1 + screen_ofy;
        }
        list_idx = draw_idx_sta;
        cnt = 0;
        for (; cnt < row_num; cnt++, list_idx++) {
            // In move mode only the row at row_num / 2 is drawn. list_idx still advances for every
            // row, so the centre row shows the right entry.
            if (dram_roll_move_flg[drag_id] != 0 && cnt != row_num / 2) {
                continue;
            }
            top = y + cnt * drag_btn_height[drag_id];
            // Indices wrap in both directions. With list_num 10, 12 becomes 2 and -3 becomes 7.
            if (list_idx >= list_num) {
                for (; list_idx >= list_num; list_idx -= list_num) {
                }
            } else if (list_idx < 0) {
                while (list_idx < 0) {
                    list_idx += list_num;
                }
            }
            icon_alpha = 100;
            pos = 9;
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // A select index of -1 highlights every row. Otherwise only row cnt equal to the
            // select index is highlighted.
            if (drag_btn_select_idx[drag_id] == -1 || cnt == drag_btn_select_idx[drag_id]) {
                if (sel_enable != 0 && stop_sel != -2) {
                    __setColor(app, 16776960);
                }
            }
            if (draw_type == 1) {
                // In the title roll, an entry whose stored value is 1 is greyed while ttlDsp is 0.
                if (roll_list[list_idx] == 1 && app.ttlDsp == 0) {
                    __setColor(app, 9737364);
                    icon_alpha = KEY_DIR_ANA_ALL;
                }
                if (japan) {
                    drawString_sub(app, string.Empty + title_str_tbl[(int)roll_list[list_idx]], x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                } else {
                    drawString_sub(app, string.Empty + e_title_str_tbl[(int)roll_list[list_idx]], x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                }
            } else if (draw_type == 2) {
                // The shop roll greys an entry by its position in shop_item_list, but it picks the
                // text and icon by the value stored in the roll.
                if (app.shop_item_list[list_idx] == 1) {
                    __setColor(app, 9737364);
                    icon_alpha = KEY_DIR_ANA_ALL;
                }
                draw_str = roll_str[(int)roll_list[list_idx]];
                icon_no = roll_icon[(int)roll_list[list_idx]];
                drawString_sub(app, string.Empty + draw_str, x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                draw_ptn_sub2(app, icon_no, x + KEY_DIR_16 - 5, top + 5, 100, 100, 0, 100, icon_alpha, 0, 0, 0, 0, 0, 0);
            } else if (draw_type == 3) {
                drawString_sub(app, string.Empty + roll_str[list_idx], x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
            } else if (draw_type == 4) {
                draw_kazu_str_sub(app, roll_list[list_idx], 1, x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, 1, pos, KEY_DIR_5, 0);
            } else if (draw_type == 5) {
                // The book roll uses the same codes as item_list_draw: 0 and above is a name, -1
                // is unknown, and -2 - n is the heading for monster row n.
                if (roll_list[list_idx] > -1) {
                    drawString_sub(app, roll_str[list_idx], x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                } else if (roll_list[list_idx] == -1) {
                    if (japan) {
                        drawString_sub(app, "？？？？？？？？？", x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                    } else {
                        drawString_sub(app, "???", x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                    }
                } else {
                    if (japan) {
                        draw_str = string.Format("【{0}】", (object)zukan_kasira_str[roll_list[list_idx] * -1 - 2]);
                    } else {
                        draw_str = string.Format("【{0}】", (object)e_zukan_kasira_str[roll_list[list_idx] * -1 - 2]);
                    }
                    drawString_sub(app, draw_str, x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
                }
            } else {
                drawString_sub(app, string.Empty + roll_str[list_idx], x + dram_roll_width[drag_id] / 2, top + drag_btn_height[drag_id] / 2 - KEY_DIR_SC_DN, pos);
            }
        }
        if (app.list_camera_cancel == 0) {
            req_flush(1);
            g2d_req_init(layer_zoom[cam_layer]);
            clip_enable_flg = true;
        }
        if (dram_roll_move_flg[drag_id] == 0) {
            // cnt is reused as the fade height, KEY_DIR_16 percent of the roll height. One
            // gradient is drawn at the top and a mirrored one at the bottom.
            cnt = dram_roll_height[drag_id] * KEY_DIR_16 / 100;
            fillRectGradationRGB(base_x + 2, base_y + 2, dram_roll_width[drag_id] - 4, cnt, 2627341, 2627341, 100, 0, 0);
            fillRectGradationRGB(base_x + 2, base_y + dram_roll_height[drag_id] - 2 - cnt, dram_roll_width[drag_id] - 4, cnt, 2627341, 2627341, 0, 100, 0);
            window_draw(app, base_x - 9, base_y - 4, dram_roll_width[drag_id] + KEY_DIR_4, dram_roll_height[drag_id] + 8, KEY_DIR_2, 11, 100);
        } else {
            window_draw(app, base_x - 9, base_y - 4 + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id], dram_roll_width[drag_id] + KEY_DIR_4, drag_btn_height[drag_id] + 8, KEY_DIR_2, 11, 100);
        }
        // top now points at the selected row. The bar width in percent is (width + 2) / 8 * 100,
        // computed in 16.16 fixed point with rounding added: a width of 198 gives 2500.
        top = base_y + drag_key_area_ofy[drag_id] + drag_btn_select_idx[drag_id] * drag_btn_height[drag_id];
        bar_w = (dram_roll_width[drag_id] + 2) * 65535 / 8;
        bar_scale = (bar_w * 100 + 58982) / 65535;
        // The bar's alpha is taken from icade_col_par_get_sub with sysTim, so it changes as the
        // system timer runs.
        draw_ptn_sub2(app, 205, base_x - 1, top + 3, bar_scale, 100, 0, 100, icade_col_par_get_sub(2, app.sysTim, 0), 0, 0, 0, 0, 0, 0);
        setFont(0, KEY_DIR_10);
    }
    /// <summary>
    /// Handles input for drum roll drag_id. A tap returns the tapped entry, wrapped once by the
    /// list length (with 10 entries, sta 8 plus row 3 gives 1), and sets SELECT. Otherwise it
    /// returns the idx left by dram_button_ctrl.
    /// </summary>
    private int dram_item_list_ctrl(gameSystem.GameLib app, int drag_id, long key) {
        int sel, drag_sel;
        int ret;
        // sta and idx start at zero on every call, so only dram_button_ctrl's writes to them
        // matter.
        int sta = 0;
        int idx = 0;
        drag_sel = dram_button_ctrl(drag_id, ref sta, ref idx, true, key);
        if (drag_sel != -1) {
            sel = sta + drag_sel;
            if (sel >= drag_btn_list_all_num[drag_id]) {
                sel -= drag_btn_list_all_num[drag_id];
            }
            ret = sel;
            app.joyTrg |= _KEY_DIR_SELECT;
            return ret;
        }
        ret = idx;
        return ret;
    }
}
