/*
 * Draws and drives the farm ("Secret House") menu, and holds a few lookup helpers that other game
 * screens use. menu_farm_draw runs each frame. It picks the six-room grid view or the item-list
 * view from genCnt and the selected room's type, then layers a dimmed confirmation or result
 * dialog on top according to the bits in mnuFlg. menu_farm_ret is the back handler for the same
 * screen; it undoes one layer of that state per call, in the opposite order, and on the last step
 * unloads the menu's images. Both methods share the per-room arrays: scr_hensu[3530+i] holds the
 * room type, scr_hensu[3536+i] holds the occupant or seed, and sys_save[129+i] picks between the
 * two room drawing branches. The draw stretches gobj2d_tbl[3] vertically and menu_farm_ret sets it
 * back to 1, so the two must stay paired.
 */
using UnityEngine;

public partial class gameSystem
{
    private void menu_farm_draw(GameLib app)
    {
        int i, cnt = 0, curPosx, curPosy, new_time, tmp;
        int hh, mm, ss;
        string[] SysSecText_j = { "管　理", "設備編集" };
        string[] SysSecText = { "Manage", "Convert room" };
        int tmpPtn;
        string timeStr;

        // Stretches the 2D layer vertically to cover the extra screen height. For example,
        // screen_ofy = 40 gives 1 + 80/640 = 1.125. menu_farm_ret resets this scale to 1 on every
        // call.
        gobj2d_tbl[3].transform.localScale = new Vector3(1.0f, (1.0f + screen_ofy * 2.0f / 640.0f), 1.0f);

        btl_map_draw(app, 0, 100, 0);
        req_flush(1);
        g2d_req_init(1.0f);

        // The grid view is used when no generation step is active. It is also used at step 1 when
        // the selected room is type 2; in that case the three-answer dialog below is drawn over
        // the grid. Any other genCnt value shows the item list in the else branch.
        if ((app.genCnt == 0) || ((app.genCnt == 1) && (app.scr_hensu[3530 + app.selCurPos] == 2)))
        {
            int wy;

            // Vertical offset for the accelerator counter box, so its label and number sit 18
            // pixels higher than the box's base y.
            wy = 0 - 18;
            window_draw(app, 0, 4, 960, 102, 4, 5, 75);

            curPosx = 7;
            curPosy = 557;
            window_draw(app, curPosx, curPosy, 244, 74, KEY_DIR_2, 0, 100);

            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            if (japan)
            {
                drawString_sub(app, "加速器Σ", curPosx + KEY_DIR_28, curPosy + wy + 11 + KEY_DIR_16, 8);
                // Shows how many of item 359 the player holds next to the accelerator label. The
                // "Harvest now" and "Return now" actions spend this item.
                draw_kazu_str_sub(app, get_have_item_num(app, 359, 1), 1,
                                  curPosx + 180, curPosy + wy + 10 + KEY_DIR_16, 1, 8, KEY_DIR_5, 0);

                drawString_sub(app, "■　シークレットハウス　■", 480, KEY_DIR_1, 9);
                drawString_sub(app, "画面下部の『設備編集』から「プランター」などを設置し、『管理』から利用出来ます。", 480, KEY_DIR_ASTER, 9);
                drawString_sub(app, "「すぐに収穫！！」「すぐに帰還！」を選択すると加速器Σを使って即回収も可能です。", 480, 79, 9);
            }
            else
            {
                drawString_sub(app, "Accelerator", curPosx + KEY_DIR_28, curPosy + wy + 11 + KEY_DIR_16, 8);
                draw_kazu_str_sub(app, get_have_item_num(app, 359, 1), 1,
                                  curPosx + 180, curPosy + wy + 10 + KEY_DIR_16, 1, 8, KEY_DIR_5, 0);
                drawString_sub(app, "■　Secret House　■", 480, KEY_DIR_1, 9);
                drawString_sub(app, "”Convert room” allows planters, etc. to be set. ”Manage” uses rooms.", 480, KEY_DIR_ASTER, 9);
                drawString_sub(app, "”Harvest now!” Or ”Return now!” uses Accelerators to move time forward.", 480, 79, 9);
            }
            // Lays out the six rooms as 3 columns by 2 rows: x = 104 + (i%3)*252 and y = 123 +
            // (i/3)*204. For example, room 4 sits at (356, 327).
            for (i = 0; i < 6; i++)
            {
                curPosx = 104 + ((i % 3) * 252);
                curPosy = 123 + ((i / 3) * 204);
                // A zero sys_save[129+i] takes the normal path below, which draws the room by its
                // type. Any other value skips the type branches and draws the fixed panel in the
                // else branch at the end of the loop.
                if (app.sys_save[129 + i] == 0)
                {
                    draw_ptn(app, 476, curPosx + 8, curPosy);
                }
                else
                {
                    draw_ptn_sub2(app, 476, curPosx + 8, curPosy, 100, 100, 0, KEY_DIR_ANA_ALL, 100, 0, 0, 0, 0, 0, 0);
                }
                // The caption plate is highlighted only for the cursor room, and only while focus
                // is on the grid (selSys 0) rather than on the bottom buttons.
                if ((i == app.selCurPos) && (app.selSys == 0))
                {
                    draw_ptn_sub2(app, 475, curPosx + 2, curPosy + 154, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                }
                else
                {
                    draw_ptn(app, 475, curPosx + 2, curPosy + 154);
                }

                if (app.sys_save[129 + i] == 0)
                {
                    // Type 0 has no facility. The caption depends on the active tab: selPos 0
                    // (Manage) or the akichi_tap_flg tap state shows the empty label, and
                    // otherwise it prompts to place a facility.
                    if (app.scr_hensu[3530 + i] == 0)
                    {
                        __setColor(app, 0xffffff);
                        if (japan)
                        {
                            if ((app.selPos == 0) || (app.akichi_tap_flg))
                            {
                                drawString_sub(app, "空き部屋", curPosx + 124, curPosy + 154 + 11, 9);
                            }
                            else
                            {
                                drawString_sub(app, "設備をセット", curPosx + 124, curPosy + 154 + 11, 9);
                            }
                        }
                        else
                        {
                            if ((app.selPos == 0) || (app.akichi_tap_flg))
                            {
                                drawString_sub(app, "Empty room", curPosx + 124, curPosy + 154 + 11, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Set", curPosx + 124, curPosy + 154 + 11, 9);
                            }
                        }

                    }
                    else
                    {
                        // Type 2 is a buddy room. scr_hensu[3536+i] is a 1-based buddy number, so
                        // 0 means vacant and value n reads name slot n-1.
                        if (app.scr_hensu[3530 + i] == 2)
                        {
                            draw_ptn(app, 485, curPosx + KEY_DIR_MAX - 10, curPosy + KEY_DIR_20 + 73 - KEY_DIR_9);
                            draw_ptn(app, 482, curPosx + KEY_DIR_9, curPosy + 128);
                            __setColor(app, 0xffffff);

                            // With a buddy present, its name is drawn in black on the name plate
                            // (pattern 482). The caption offers managing it, or converting the
                            // room when the second tab is active.
                            if (app.scr_hensu[3536 + i] > 0)
                            {
                                __setColor(app, 0);
                                if (japan)
                                {
                                    drawString_sub(app, get_pname_chg(app, otomon_name[app.scr_hensu[3536 + i] - 1]), curPosx + KEY_DIR_9 + 102, curPosy + 128, 1);
                                }
                                else
                                {
                                    drawString_sub(app, get_pname_chg(app, e_otomon_name[app.scr_hensu[3536 + i] - 1]), curPosx + KEY_DIR_9 + 102, curPosy + 128, 1);
                                }
                                __setColor(app, 0xffffff);
                                if (japan)
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "エイユウを管理", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "Manage buddies", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                            }
                            else
                            {
                                __setColor(app, 0xffffff);
                                if (japan)
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "エイユウを配置", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "Set buddy", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                            }
                        }
                        else if (app.scr_hensu[3530 + i] == 1)
                        {
                            int ptn = 484;
                            int[] ueki_tbl = { 465, 466, 467, 468, 469, 471, 473, 474 };

                            draw_ptn(app, ptn, curPosx + KEY_DIR_1, curPosy + 72 - KEY_DIR_2);

                            if (app.scr_hensu[3536 + i] >= KEY_DIR_10)
                            {
                                // ueki_time_get returns the remaining hours, minutes and seconds
                                // for room i (parts 0, 1 and 2). All three at zero means the crop
                                // is ready.
                                hh = ueki_time_get(app, i, 0);
                                mm = ueki_time_get(app, i, 1);
                                ss = ueki_time_get(app, i, 2);

                                // The seed value minus KEY_DIR_10 indexes the 8-entry ueki_tbl, so
                                // the value must stay below KEY_DIR_10 + 8. For example,
                                // KEY_DIR_10 + 2 draws pattern 467.
                                draw_ptn(app, ueki_tbl[app.scr_hensu[3536 + i] - KEY_DIR_10], curPosx + KEY_DIR_MAX, curPosy + 110 - KEY_DIR_SC_UP);

                                if ((ss == 0) && (hh == 0) && (mm == 0))
                                {
                                    // While the harvest effect is running for the selected room
                                    // (both farm_efe_set and req_efe_idx nonzero), a yellow
                                    // "Harvesting..." text replaces the harvest button. This keeps
                                    // the room from offering the action a second time during the
                                    // effect.
                                    if ((app.farm_efe_set != 0) && (req_efe_idx != 0) && (i == app.selCurPos))
                                    {
                                        __setColor(app, 0xffff00);
                                        setShadowColor(app, 0);
                                        if (japan)
                                        {
                                            drawString_sub(app, "収穫中・・・", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Harvesting...", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                    }
                                    else
                                    {
                                        // On the Manage tab a ready planter shows button pattern
                                        // 489. On the convert tab it shows the convert caption in
                                        // grey (0x949694) instead.
                                        if (app.selPos == 0)
                                        {
                                            draw_ptn_center2(app, 489, curPosx + 124, curPosy + 154 + 11);
                                        }
                                        else
                                        {
                                            __setColor(app, 0x949694);
                                            if (japan)
                                            {
                                                drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                            }
                                            else
                                            {
                                                drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                            }
                                        }
                                    }
                                    // Marker drawn over a ready planter. It is drawn whether or
                                    // not the harvest effect is running.
                                    draw_ptn(app, 478, curPosx + 72 - 10, curPosy + KEY_DIR_5 - KEY_DIR_21);
                                }
                                else
                                {
                                    // Still growing: pattern 494 replaces the ready button, and a
                                    // countdown plate with the remaining time is added.
                                    if (app.selPos == 0)
                                    {
                                        draw_ptn_center2(app, 494, curPosx + 124, curPosy + 154 + 9);
                                    }
                                    else
                                    {
                                        __setColor(app, 0x949694);
                                        if (japan)
                                        {
                                            drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                    }
                                    draw_ptn(app, 477, curPosx + 110, curPosy + 78 - 14);
                                    draw_ptn(app, 487, curPosx + 110, curPosy + 0);
                                    __setColor(app, 0xffffff);
                                    // D2 pads each part to two digits, and the separators are
                                    // full-width colons. For example, 1h 5m 9s shows as 01：05：09.
                                    timeStr = string.Format("{0:D2}：{1:D2}：{2:D2}", hh, mm, ss);
                                    drawString_sub(app, timeStr, curPosx + 110 + 14 + 57, curPosy + 10, 9);
                                }
                            }
                            else
                            {
                                __setColor(app, 0xffffff);
                                setShadowColor(app, 0);
                                if (japan)
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "お種を植える", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "Plant seed", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                            }
                        }
                        else if (app.scr_hensu[3530 + i] == 3)
                        {
                            draw_ptn_sub2(app, 486, curPosx + KEY_DIR_10 + 8 + USER_KEY_BUTTON_MAX, curPosy + KEY_DIR_8, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            draw_ptn(app, 482, curPosx + KEY_DIR_9, curPosy + 128);

                            if (app.scr_hensu[3536 + i] > 0)
                            {
                                hh = ueki_time_get(app, i, 0);
                                mm = ueki_time_get(app, i, 1);
                                ss = ueki_time_get(app, i, 2);
                                if ((ss == 0) && (mm == 0) && (hh == 0))
                                {
                                    // Same effect guard as for planters: the selected room shows a
                                    // yellow "Confirming results" text while the reward effect
                                    // plays.
                                    if ((app.farm_efe_set != 0) && (req_efe_idx != 0) && (i == app.selCurPos))
                                    {
                                        __setColor(app, 0xffff00);
                                        setShadowColor(app, 0);
                                        if (japan)
                                        {
                                            drawString_sub(app, "報酬確認中････", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Confirming results", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                    }
                                    else
                                    {
                                        if (app.selPos == 0)
                                        {
                                            draw_ptn_center2(app, 492, curPosx + 124, curPosy + 154 + 11);
                                        }
                                        else
                                        {
                                            __setColor(app, 0x949694);
                                            if (japan)
                                            {
                                                drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                            }
                                            else
                                            {
                                                drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                            }
                                        }
                                    }
                                    // The animation frame cycles with sysTim, stepping through
                                    // patterns starting at 479 to animate a returned buddy.
                                    draw_ptn(app, 479 + ((app.sysTim % KEY_DIR_10) / KEY_DIR_SC_UP), curPosx + USER_KEY_BUTTON_MAX, curPosy + KEY_DIR_4);
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        draw_ptn_center2(app, 491, curPosx + 124, curPosy + 154 + 9);
                                    }
                                    else
                                    {
                                        __setColor(app, 0x949694);
                                        if (japan)
                                        {
                                            drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                        }
                                    }
                                    draw_ptn(app, 424, curPosx + 10 + USER_KEY_BUTTON_MAX + KEY_DIR_4 - 5, curPosy + KEY_DIR_12 + KEY_DIR_17);
                                    draw_ptn(app, 487, curPosx + 110, curPosy + 0);
                                    __setColor(app, 0xffffff);
                                    timeStr = string.Format("{0:D2}：{1:D2}：{2:D2}", hh, mm, ss);
                                    drawString_sub(app, timeStr, curPosx + 110 + 14 + 57, curPosy + 10, 9);
                                }
                                // The dispatched buddy's name is drawn in both the finished and
                                // the running case, after the status caption.
                                __setColor(app, 0);
                                if (japan)
                                {
                                    drawString_sub(app, get_pname_chg(app, otomon_name[app.scr_hensu[3536 + i] - 1]), curPosx + KEY_DIR_9 + 102, curPosy + 128, 1);
                                }
                                else
                                {
                                    drawString_sub(app, get_pname_chg(app, e_otomon_name[app.scr_hensu[3536 + i] - 1]), curPosx + KEY_DIR_9 + 102, curPosy + 128, 1);
                                }
                            }
                            else
                            {
                                // No buddy dispatched yet, so the caption offers sending one, or
                                // converting the room on the second tab.
                                __setColor(app, 0xffffff);
                                if (japan)
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "エイユウを派遣", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "設備を入れ替え", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "Dispatch buddy", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Convert room", curPosx + 124, curPosy + 154 + 11, 9);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Panel for a room with nonzero sys_save[129+i], showing the fixed number 100
                    // beside pattern 293. The English text uses a different x offset and digit
                    // parameter than the Japanese.
                    draw_ptn(app, 481, curPosx + 7, curPosy + 9);
                    draw_ptn_center2(app, 493, curPosx + 124, curPosy + 154 + 11);
                    draw_ptn(app, 483, curPosx + 78, curPosy + 122);
                    draw_ptn(app, 293, curPosx + 78 + 6, curPosy + 122 - 1);
                    __setColor(app, 0xffffff);
                    setShadowColor(app, 0);
                    if (japan)
                    {
                        draw_kazu_str_sub(app, 100, 1,
                                          curPosx + 78 + 66, curPosy + 122 + 3, 1, 8, KEY_DIR_5, 0);
                    }
                    else
                    {
                        draw_kazu_str_sub(app, 100, 1,
                                          curPosx + 78 + 66 + 8, curPosy + 122 + 3, 1, 8, KEY_DIR_2, 0);
                    }
                }

                // Tap areas for the rooms are registered only when no dialog bit, dialog,
                // sub-option or generation step is active. This keeps taps from reaching the grid
                // under an open overlay. Room i uses key id 14+i.
                if ((app.mnuFlg & 0x20000000) == 0
                    && app.dialogFlg == 0 && app.selOpt == 0 && app.genCnt == 0)
                {
                    sys_key_req(14 + i, curPosx + 2, curPosy + 4, 248, 200, 1, 2);
                }
            }

            // The two bottom tabs, Manage and Convert room, sit 238 pixels apart. A tab is drawn
            // yellow with the 0x4000 window flag only when focus is on the tabs (selSys nonzero)
            // and it is the current selPos.
            for (i = 0; i < 2; i++)
            {
                tmp = 1;
                __setColor(app, 0xffffff);
                if ((app.selSys != 0) && (app.selPos == i))
                {
                    tmp |= 0x4000;
                    __setColor(app, 0xffff00);
                }
                window_draw(app, SYS_KEY_BUTTON_ON + (i * 238), 556,
                            218, 70, tmp, 1, 100);

                if (japan)
                {
                    drawString_sub(app, SysSecText_j[i], SYS_KEY_BUTTON_ON + (i * 238) + 109, 556 + 21, 9);
                }
                else
                {
                    drawString_sub(app, SysSecText[i], SYS_KEY_BUTTON_ON + (i * 238) + 109, 556 + 21, 9);
                }
                // The current tab always gets an extra frame, even when focus is on the grid, so
                // the active mode stays visible.
                if (app.selPos == i)
                {
                    window_draw(app, SYS_KEY_BUTTON_ON + (i * 238), 556,
                                218, 70, SYS_KEY_BUTTON_ON, 1, 100);
                }
                if ((app.mnuFlg & 0x20000000) == 0
                    && app.dialogFlg == 0 && app.selOpt == 0 && app.genCnt == 0)
                {
                    // Tab keys use ids KEY_DIR_6 + i, under the same no-overlay condition as the
                    // room keys.
                    sys_key_req(KEY_DIR_6 + i, SYS_KEY_BUTTON_ON + (i * 238), 556, 218, 70, 1, 2);
                }
            }

            // Camera for the buddy models. Its x and y come from zukan_mon_cam_tbl row 0, and its
            // z, Euler rotation and field of view come from zukan_cam_tbl row 0.
            _cam = new Vector3(
                zukan_mon_cam_tbl[0, 0],
                zukan_mon_cam_tbl[0, 1],
                zukan_cam_tbl[0, 2]);
            _rot = Quaternion.Euler(
                zukan_cam_tbl[0, 3],
                zukan_cam_tbl[0, 4],
                zukan_cam_tbl[0, 5]);
            field_of_view = zukan_cam_tbl[0, 6];

            draw3d_start(0, 0, 960, 640);
            draw3d_camera2(_cam, _rot, app._up, field_of_view);
            // The orthographic size grows with the vertical screen offset so the models keep their
            // place on taller screens. For example, screen_ofy = 50 gives 3.5.
            gcam.GetComponent<Camera>().orthographicSize =
                3.0f + (screen_ofy / 100.0f);
            for (i = 0; i < 6; i++)
            {
                // Only buddy rooms (type 2) with a buddy and a loaded object get a model. The
                // world position mirrors the 2D grid: column steps are -2.4 and row steps are
                // -1.9, so room 4 goes to (-2.15, -0.35, 0). cnt counts the models queued.
                if ((app.scr_hensu[3530 + i] == 2) && (app.scr_hensu[3536 + i] > 0) && (GSYS.cobj_data_obj[9 + i] != null))
                {
                    GSYS.cobj_data_obj[9 + i].transform.position = new Vector3((0.25f + ((i % 3) * -2.4f)), (1.55f + ((i / 3) * -1.9f)), 0.0f);
                    g3d_req(GSYS.cobj_data_obj[9 + i]);
                    cnt++;
                }
            }
            draw3d_end();

            // Overlays are checked in priority order: the generation-step dialog, then the dialog
            // bit 0x20000000, then the SYS_KEY_BUTTON_ON picker mode. At most one is drawn.
            if (app.genCnt != 0)
            {
                if (japan)
                {
                    sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_30],
                                    menu_sel_ans_str_tbl[KEY_DIR_30], 3, app.selAsk, KEY_DIR_7, 0);
                }
                else
                {
                    sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_30],
                                    e_menu_sel_ans_str_tbl[KEY_DIR_30], 3, app.selAsk, KEY_DIR_7, 0);
                }
            }
            else if ((app.mnuFlg & 0x20000000) != 0)
            {
                // Dims the whole screen with a fill whose top byte is 0x7f and whose other bytes
                // are zero. This happens before the dialog for the current selAsk stage is drawn.
                fillRectRGB(0, 0, 960, 640, 0x7f << 24, 0, 1);
                // selAsk 1 is the question stage and selAsk 2 is the result stage. selOpt picks
                // the action: 1 uses an accelerator, 2 is the second action, whose result text
                // reports an unlocked room.
                if (app.selAsk == 1)
                {
                    string[] strtmp = new string[2];

                    if (app.selOpt == 1)
                    {
                        hh = ueki_time_get(app, app.selCurPos, 0);
                        mm = ueki_time_get(app, app.selCurPos, 1);
                        ss = ueki_time_get(app, app.selCurPos, 2);
                        // new_time is formatted into the first line of the question as the number
                        // of accelerators to spend. The planter question (type 1) uses a different
                        // text row than the other room types.
                        new_time = 1;
                        if (app.scr_hensu[3530 + app.selCurPos] == 1)
                        {
                            if (japan)
                            {
                                strtmp[0] = string.Format(menu_sel_str_tbl[KEY_DIR_ANA_ALL3][0], new_time);
                                strtmp[1] = menu_sel_str_tbl[KEY_DIR_ANA_ALL3][1];
                                sel_window_draw(app, 8, 205, strtmp,
                                                menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                            else
                            {
                                strtmp[0] = string.Format(e_menu_sel_str_tbl[KEY_DIR_ANA_ALL3][0], new_time);
                                strtmp[1] = e_menu_sel_str_tbl[KEY_DIR_ANA_ALL3][1];
                                sel_window_draw(app, 8, 205, strtmp,
                                                e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                strtmp[0] = string.Format(menu_sel_str_tbl[59][0], new_time);
                                strtmp[1] = menu_sel_str_tbl[59][1];
                                sel_window_draw(app, 8, 205, strtmp,
                                                menu_sel_ans_str_tbl[59], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                            else
                            {
                                strtmp[0] = string.Format(e_menu_sel_str_tbl[59][0], new_time);
                                strtmp[1] = e_menu_sel_str_tbl[59][1];
                                sel_window_draw(app, 8, 205, strtmp,
                                                e_menu_sel_ans_str_tbl[59], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                        }
                    }
                    else if (app.selOpt == 2)
                    {
                        if (japan)
                        {
                            sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ANA_ALL4],
                                            menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, app.selOdr, KEY_DIR_7, 0);
                        }
                        else
                        {
                            sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_ANA_ALL4],
                                            e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, app.selOdr, KEY_DIR_7, 0);
                        }
                    }
                }
                else if (app.selAsk == 2)
                {
                    // Result message box. Its text depends on selOpt and, for accelerator use, on
                    // whether the room was a dispatch room (type 3) or a planter.
                    window_draw(app, 8, 205, 944, 230, 1, 2, 100);
                    __setColor(app, 0xffffff);
                    setShadowColor(app, 0);
                    if (app.selOpt == 1)
                    {
                        if (japan)
                        {
                            if (app.scr_hensu[3530 + app.selCurPos] == 3)
                            {
                                drawString_sub(app, "加速器Σで作業を一気に終わらせ帰還した！", 480, 307, 9);
                            }
                            else
                            {
                                drawString_sub(app, "加速器Σで急速に成長した！", 480, 307, 9);
                            }
                        }
                        else
                        {
                            if (app.scr_hensu[3530 + app.selCurPos] == 3)
                            {
                                drawString_sub(app, "Work finished quicker using Accelerator!", 480, 307, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Growth sped up using Accelerator!", 480, 307, 9);
                            }
                        }
                    }
                    else if (app.selOpt == 2)
                    {
                        if (japan)
                        {
                            drawString_sub(app, "部屋を解放しました！", 480, 307, 9);
                        }
                        else
                        {
                            drawString_sub(app, "Unlocked room!", 480, 307, 9);
                        }
                    }
                    // tmpPtn cycles through 355 to 359, advancing every 4 ticks of sysTim. It is
                    // passed as the y position of pattern 225, so the prompt marker bobs up and
                    // down.
                    tmpPtn = 355 + ((app.sysTim / 4) % 5);
                    draw_ptn(app, 225, 950 - 48, tmpPtn);
                    if (app.dialogFlg == 0 && app.genCnt == 0)
                    {
                        // A single tap key covering the whole visible screen, shifted by the
                        // screen offsets, lets any tap close the result message.
                        sys_key_req(KEY_DIR_9, (int)-screen_ofx, (int)-screen_ofy, (int)screen_width, (int)screen_height, 1, 2);
                    }
                }
                // Mirrors the dialog bit into clrDrw each frame the dialog is drawn.
                app.clrDrw |= 0x20000000;
            }
            else if ((app.mnuFlg & SYS_KEY_BUTTON_ON) != 0)
            {
                // Picker mode dims only below the 106-pixel title band, so the Secret House banner
                // stays readable.
                fillRectRGB(0, 0 + 106, 960, 640 - 106, 0x7f << 24, 0, 1);
                if (app.selOpt == 1)
                {
                    string[] strtmp = new string[2];

                    // Confirmation for the chosen facility type (selOdr), named in the question.
                    // An empty room (type 0) uses the "set" text row, and an occupied one uses
                    // text row 57.
                    if (app.scr_hensu[3530 + app.selCurPos] == 0)
                    {
                        if (japan)
                        {
                            strtmp[0] = string.Format(menu_sel_str_tbl[KEY_DIR_MAX][0],
                                                      set_garden_type_name[app.selOdr]);
                            strtmp[1] = menu_sel_str_tbl[KEY_DIR_MAX][1];
                            sel_window_draw(app, 8, 205, strtmp,
                                            menu_sel_ans_str_tbl[KEY_DIR_MAX], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                        else
                        {
                            strtmp[0] = string.Format(e_menu_sel_str_tbl[KEY_DIR_MAX][0],
                                                      e_set_garden_type_name[app.selOdr]);
                            strtmp[1] = e_menu_sel_str_tbl[KEY_DIR_MAX][1];
                            sel_window_draw(app, 8, 205, strtmp,
                                            e_menu_sel_ans_str_tbl[KEY_DIR_MAX], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            strtmp[0] = string.Format(menu_sel_str_tbl[57][0],
                                                      set_garden_type_name[app.selOdr]);
                            strtmp[1] = menu_sel_str_tbl[57][1];
                            sel_window_draw(app, 8, 205, strtmp,
                                            menu_sel_ans_str_tbl[57], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                        else
                        {
                            strtmp[0] = string.Format(e_menu_sel_str_tbl[57][0],
                                                      e_set_garden_type_name[app.selOdr]);
                            strtmp[1] = e_menu_sel_str_tbl[57][1];
                            sel_window_draw(app, 8, 205, strtmp,
                                            e_menu_sel_ans_str_tbl[57], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                    }
                }
                else
                {
                    // Three facility choices, each needing scr_hensu[KEY_DIR_6] to reach its
                    // threshold in dramCnt: 90, 200 and 128 in order.
                    int[] dramCnt = { 90, 200, 128 };
                    int col;

                    window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 0, 100);
                    for (i = 0; i < 3; i++)
                    {
                        __setColor(app, 0xffffff);
                        col = 100;
                        // The selected choice is yellow and uses the pulsing alpha from
                        // icade_col_par_get.
                        if (i == app.selOdr)
                        {
                            __setColor(app, 0xffff00);
                            col = icade_col_par_get(0);
                        }
                        // A choice below its threshold is drawn grey and its pattern alpha is
                        // halved. For example, an unselected locked choice goes from 100 to 50.
                        if (app.scr_hensu[KEY_DIR_6] < dramCnt[i])
                        {
                            __setColor(app, 0x949694);
                            col /= 2;
                        }
                        if (japan)
                        {
                            drawString_sub(app, set_garden_type_name[i],
                                           (48 + 145) + (i * 288), 394, 9);
                        }
                        else
                        {
                            drawString_sub(app, e_set_garden_type_name[i],
                                           (48 + 145) + (i * 288), 394, 9);
                        }
                        // Choice i uses pattern 484 + i, centred at x = 188 + i*288, so the three
                        // icons sit at 188, 476 and 764.
                        draw_ptn_center3(app, 484 + i, (188) + ((i) * (288)), 320, col);
                        if (i == app.selOdr)
                        {
                            window_draw(app, (188) + ((i) * (288)) - 115, 255, 230, 130, SYS_KEY_BUTTON_ON, 11, 100);
                        }
                        if ((app.mnuFlg & 0x20000000) == 0
                            && app.dialogFlg == 0 && app.selOpt == 0 && app.genCnt == 0)
                        {
                            // Choices reuse key ids 14 to 16, the same ids as the first three
                            // rooms. This works because the grid's room keys are registered under
                            // the same condition while this picker covers the grid.
                            sys_key_req(14 + i, (188) + ((i) * (288)) - 115, 255, 230, 130, 1, 2);
                        }
                    }
                    __setColor(app, 0xffffff);
                    if (japan)
                    {
                        drawString_sub(app, "何をセットしますか？", 480, 221, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Set what?", 480, 221, 9);
                    }
                }
            }
            // The mode passed to draw_2d_req_draw_sub depends on whether any buddy model was
            // queued this frame: 6 when models exist, 4 otherwise.
            if (cnt != 0)
            {
                draw_2d_req_draw_sub(app, 6);
            }
            else
            {
                draw_2d_req_draw_sub(app, 4);
            }
        }
        else
        {
            window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 1, 100);
            // The two description lines are read only when the held-item list is not empty, so
            // have_item_list is never indexed when it has no entries.
            if (app.have_item_list_max != 0)
            {
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                for (i = 0; i < 2; i++)
                {
                    if (japan)
                    {
                        // Each item has two description rows, at 2*item and 2*item+1. For example,
                        // item 7 reads rows 14 and 15.
                        drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(app.have_item_list[app.itemIdx] * 2) + i]), 480, KEY_DIR_2 + (i * KEY_DIR_16), 9);
                    }
                    else
                    {
                        drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(app.have_item_list[app.itemIdx] * 2) + i]), 480, KEY_DIR_2 + (i * KEY_DIR_16), 9);
                    }
                }
            }
            // With the dialog bit set, the list is drawn with different mode and key arguments (2
            // and -1). The screen is then dimmed and a two-answer confirmation is drawn over the
            // list.
            if ((app.mnuFlg & 0x20000000) != 0)
            {
                if (japan)
                {
                    item_list_draw2(app, 48 + 21, 156, 400, 76, 421, 82,
                                    app.have_item_list, item_nam_tbl,
                                    app.itemIdxSta,
                                    10, app.have_item_list_max, 2,
                                    app.itemIdx, 2, 0, 0, -1);
                }
                else
                {
                    item_list_draw2(app, 48 + 21, 156, 400, 76, 421, 82,
                                    app.have_item_list, e_item_nam_tbl,
                                    app.itemIdxSta,
                                    10, app.have_item_list_max, 2,
                                    app.itemIdx, 2, 0, 0, -1);
                }

                if (japan)
                {
                    fillRectRGB(0, 0, 960, 640, 0x7f << 24, 0, 1);
                    sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ANA_ALL2],
                                    menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selOdr, KEY_DIR_7, 0);
                }
                else
                {
                    fillRectRGB(0, 0, 960, 640, 0x7f << 24, 0, 1);
                    sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_ANA_ALL2],
                                    e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selOdr, KEY_DIR_7, 0);
                }
                // Same clrDrw mirroring as in the grid view's dialog branch.
                app.clrDrw |= 0x20000000;
            }
            else
            {
                if (japan)
                {
                    // With no dialog, the list is drawn in its interactive form, with a last
                    // argument of 14.
                    item_list_draw2(app, 48 + 21, 156, 400, 76, 421, 82,
                                    app.have_item_list, item_nam_tbl,
                                    app.itemIdxSta,
                                    10, app.have_item_list_max, 2,
                                    app.itemIdx, 0, 0, 0, 14);
                }
                else
                {
                    item_list_draw2(app, 48 + 21, 156, 400, 76, 421, 82,
                                    app.have_item_list, e_item_nam_tbl,
                                    app.itemIdxSta,
                                    10, app.have_item_list_max, 2,
                                    app.itemIdx, 0, 0, 0, 14);
                }
            }
        }
    }

    /// <summary>
    /// Back handler for the farm menu. Each call removes only the topmost layer of state, in this
    /// order: the dialog bit, then picker mode, then a generation step, then tab focus. Only when
    /// none of these is active does it leave the menu.
    /// </summary>
    private void menu_farm_ret(GameLib app)
    {
        if ((app.mnuFlg & 0x20000000) != 0)
        {
            // Closing the dialog also resets the question stage, answer cursor and sub-option to
            // 0. The next dialog then starts at its first stage.
            app.mnuFlg &= ~0x20000000;
            app.selAsk = app.selOdr = app.selOpt = 0;
        }
        else if ((app.mnuFlg & SYS_KEY_BUTTON_ON) != 0)
        {
            // In picker mode, back from the facility list (selOpt 0) clears bit 0x100 of mnuFlg.
            // Back from the confirmation (selOpt nonzero) returns only to the list.
            if (app.selOpt == 0)
            {
                app.mnuFlg &= ~0x100;
            }
            else
            {
                app.selOpt = 0;
            }
            // If the picker was opened by tapping an empty room, selPos is reset to 0 (the Manage
            // tab) along with the flag.
            if (app.akichi_tap_flg != false)
            {
                app.akichi_tap_flg = false;
                app.selPos = 0;
            }
        }
        else if (app.genCnt != 0)
        {
            // Steps back one generation level. On reaching 0 it also clears selOpt so no
            // sub-option is left over for the grid.
            app.genCnt--;
            if (app.genCnt == 0)
            {
                app.selOpt = 0;
            }
        }
        else if (app.selSys == 0 && !isTapReturn())				// 項目選択
        {
            // Back while focus is on the grid moves it to the bottom tabs instead of leaving. A
            // tap-driven return skips this step and exits at once.
            app.selSys = 1;
        }
        else
        {
            // モード復帰
            app.sftKeyChg = 3;
            // Exit path: resets the soft-key and generation state, then re-initialises the parent
            // menu cursor from selMnu before the menu is killed and its images are freed.
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            kill_menu();
            image_delete(app, KEY_DIR_SHARP);
            image_delete(app, KEY_DIR_18);

            // Frees one image per room slot (argument i+1) for each room whose occupant or seed
            // value is positive, whatever the room type.
            for (int i = 0; i < 6; i++)
            {
                if (app.scr_hensu[3536 + i] > 0)
                {
                    otomon_img_del(app, i + 1);
                }
            }
            GSYS.res_unload_req_flg = 1;
            // Collects, waits for finalizers, then collects again. The second pass reclaims
            // objects whose finalizers ran during the wait.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
        // Runs on every back step, not only on exit, followed by the reset of the layer stretch
        // applied in menu_farm_draw.
        syuukaku_time_err_chk(app);
        gobj2d_tbl[3].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>農場にすぐ収穫できる場所があるか確認</summary>
    private int farm_syuukaku_chk(GameLib app)
    {
        int i, hh, mm, ss;
        int ret = 0;

        for (i = 0; i < 6; i++)
        {
            if (app.sys_save[129 + i] == 0)
            {
                if (app.scr_hensu[3530 + i] == 1)
                {
                    if (app.scr_hensu[3536 + i] >= KEY_DIR_10)
                    {
                        hh = ueki_time_get(app, i, 0);
                        mm = ueki_time_get(app, i, 1);
                        ss = ueki_time_get(app, i, 2);
                        if ((ss == 0) && (mm == 0) && (hh == 0))
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
                else if (app.scr_hensu[3530 + i] == 3)
                {
                    if (app.scr_hensu[3536 + i] > 0)
                    {
                        hh = ueki_time_get(app, i, 0);
                        mm = ueki_time_get(app, i, 1);
                        ss = ueki_time_get(app, i, 2);
                        if ((ss == 0) && (mm == 0) && (hh == 0))
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>キャラがジュエルを装備しているか判定</summary>
    private int otomon_jewel_soubi_chk(GameLib app, int chr)
    {
        int i;
        int ret = 0;

        if (chr < 6)
        {
            for (i = 57; i < 100; i++)
            {
                if (ace_soubi_chk(app, btl_tairetu_idx_get(app, chr), i) != 0)
                {
                    ret = 1;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Linear search of tougijyou_senyou_monster for emy_no. It returns 1 on the first match, and 0
    /// when there is no match or the table is empty.
    /// </summary>
    private int tougijyou_monster_chk(int emy_no)
    {
        int size = tougijyou_senyou_monster.Length;
        int i;
        int ret = 0;

        for (i = 0; i < size; i += 1)
        {
            if (tougijyou_senyou_monster[i] == emy_no)
            {
                ret = 1;
                break;
            }
        }

        return ret;
    }

    /// <summary>ゲームのカメラを設定</summary>
    private void set_3d_camera(GameLib app, int type, int mode, int time, int wait)
    {
        set_3d_camera_sub(app, type, mode, time, wait, Vector3.zero);
    }

    /// <summary>
    /// Loads the camera position, Euler rotation and field of view from row type of btl_cam_dat. It
    /// does this only when type differs from the cached btl_gcam_type, so repeated calls with the
    /// same type leave _cam, _rot and field_of_view unchanged.
    /// </summary>
    private void set_3d_camera_sub(GameLib app, int type, int mode, int time, int wait, Vector3 ofs_tvec)
    {
        if (app.btl_gcam_type != type)
        {
            float ofsx, ofsy, ofsz;

            ofsx = ofsy = ofsz = 0.0f;

            _cam = new Vector3(btl_cam_dat[type, 0] + ofsx,
                               btl_cam_dat[type, 1] + ofsy, btl_cam_dat[type, 2] + ofsz);
            _rot = Quaternion.Euler(btl_cam_dat[type, 3],
                                    btl_cam_dat[type, 4], btl_cam_dat[type, 5]);
            field_of_view = btl_cam_dat[type, 6];
            app.btl_gcam_type = type;
        }
    }

    /// <summary>
    /// Writes enemy index idx into area_emy_idx_tbl, a 9-entry table addressed by area minus 6.
    /// size 4 fills the entry and the one 3 after it, size 3 fills the entry and the one before it,
    /// size 2 fills all nine, and any other size fills the entry alone.
    /// </summary>
    private void area_emy_idx_set(GameLib app, int area, int idx, int size)
    {
        // area must be at least 6, and with the size 3 case at least 7, so every write stays
        // inside the table. For example, area 10 gives index 4; size 4 then writes 4 and 7, and
        // size 3 writes 4 and 3.
        area -= 6;

        if (size == 4)
        {
            // idx is narrowed to sbyte, so it should stay within -128 to 127.
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
        }
        else if (size == 3)
        {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area - 1] = (sbyte)idx;
        }
        else if (size == 2)
        {
            for (int i = 0; i < 9; i += 1)
            {
                app.area_emy_idx_tbl[i] = (sbyte)idx;
            }
        }
        else
        {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
        }
    }
}
