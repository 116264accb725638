public partial class gameSystem
{
    // Ice floor per map image group: {tile (-1 none), layer}.
    private sbyte[][] KyukaTbl = { new sbyte[] { -1, 0 } };
    // Weapon type of each character (get_wep_type; party 0-5, companions 6-7): type 0 for all.
    private sbyte[] chr_soubi_wep_tbl = { 0, 0, 0, 0, 0, 0, 0, 0 };


    /// <summary>
    /// Reports whether a sliding-floor check applies right now. It returns 1 as soon as either of
    /// the two slots in mov_yuka_chk_chr has a character on the floor tile from this map's KyukaTbl
    /// row, and 0 otherwise. It also returns 0 early when scr_hensu[299] is not positive or the
    /// KEY_DIR_18 bit of mnuFlg is set.
    /// </summary>
    private int ice_yuka_chk(GameLib app)
    {
        int atr_idx;
        int ret = 0;

        if (app.scr_hensu[299] <= 0)
            return 0;
        if ((app.mnuFlg & KEY_DIR_18) != 0)
            return 0;

        int cchr;

        for (int i = 0; i < 2; i++)
        {
            // A slot holding 200 has no character, so it is skipped; the assignment keeps the
            // character index in cchr for the reads below.
            if ((cchr = app.mov_yuka_chk_chr[i]) == 200)
                continue;
            // The slot that equals plyIdx is exempt when scr_hensu[304] is non-zero or equipment
            // effect 204 is active, so the player never counts as standing on the tile.
            if (i == app.plyIdx && (app.scr_hensu[304] != 0 || soubi_kouka_chk(app, -1, 204) != 0))
                continue;

            int kyuka_work = gctrl_map_png_idx_get(app);
            // The sample point is the character position plus 30 in each axis, the centre of a
            // 60-unit cell, read on the layer held in column 1 of the row.
            atr_idx = map_ptn_no_get(app, app.gchr_x[cchr] + 30, app.gchr_y[cchr] + 30, KyukaTbl[kyuka_work][1]);

            // A row with tile -1 has no sliding floor; the slot is skipped unless it still carries
            // a slide offset, in which case the tile is compared against -1 below.
            if (KyukaTbl[kyuka_work][0] == -1 && app.mov_yuka_x[i] == 0 && app.mov_yuka_y[i] == 0)
                continue;

            // The first matching slot settles the result; the second slot is not examined.
            if (atr_idx == KyukaTbl[kyuka_work][0])
            {
                ret = 1;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Runs the slide step for each of the two slots. It uses the same exemptions as ice_yuka_chk
    /// and calls ice_yuka_mov_chk_sub only once a character has reached its target, that is, when
    /// gchr_object_x/y equal gchr_x/y. A new cell of sliding is therefore decided only between
    /// moves.
    /// </summary>
    private void ice_yuka_mov_chk(GameLib app)
    {
        int cchr, midx;

        if (app.scr_hensu[299] <= 0)
            return;

        for (midx = 0; midx < 2; midx++)
        {
            if ((cchr = app.mov_yuka_chk_chr[midx]) == 200)
                continue;
            if (midx == app.plyIdx && (app.scr_hensu[304] != 0 || soubi_kouka_chk(app, -1, 204) != 0))
                continue;
            // Still moving toward the target, so the next slide cell must not be chosen yet.
            if (app.gchr_object_x[cchr] == app.gchr_x[cchr] &&
                app.gchr_object_y[cchr] == app.gchr_y[cchr])
            {
                ice_yuka_mov_chk_sub(app, cchr, midx);
            }
        }
    }

    /// <summary>
    /// Decides and starts one cell of sliding for character cidx in slot midx. On the floor tile it
    /// turns the facing direction into a 60-unit offset and shrinks that offset step by step until
    /// mov_hit_chk finds a passable spot. A blocked diagonal is retried along each axis. The result
    /// goes into mov_yuka_x/y[midx], and a non-zero offset moves gchr_object_x/y by one
    /// grid-snapped cell and sets flag bits 0x840.
    /// </summary>
    private void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
    {
        if ((app.mnuFlg & KEY_DIR_18) != 0) return;

        int i;
        int fld_size = 60;

        if (app.scr_hensu[299] <= 0) return;
        int kyuka_work = gctrl_map_png_idx_get(app);
        // A map image group of -1 has no KyukaTbl row, so nothing is done.
        if (kyuka_work == -1) return;
        int atr1 = map_ptn_no_get(app, app.gchr_x[cidx] + fld_size / 2, app.gchr_y[cidx] + fld_size / 2, KyukaTbl[kyuka_work][1]);
        int atr2 = 0;
        int atr3 = 0;
        int atr4 = 0;
        // Returns when there is no floor tile for this map and no slide in progress for this slot.
        if (KyukaTbl[kyuka_work][0] == -1 && app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0) return;

        // atr2 to atr4 are fixed at 0, so a table tile of 0 also satisfies this test whatever atr1
        // is.
        if (atr1 == KyukaTbl[kyuka_work][0] ||
            atr2 == KyukaTbl[kyuka_work][0] ||
            atr3 == KyukaTbl[kyuka_work][0] ||
            atr4 == KyukaTbl[kyuka_work][0])
        {
            int yuka_dst_x, yuka_dst_y;
            int yuka_move_flg;
            int yuka_w1_x, yuka_w1_y;
            int yuka_w1_muki = 0, yuka_w2_muki = 0;
            yuka_dst_x = yuka_dst_y = 0;
            // Route control and the next-position state are reset each time the character is on
            // the tile, before any collision test.
            GSYS.route_ctrl_init(1);
            ply_next_pos_init(app);
            // Direction to offset mapping: 0 is +x, 1 is -y, 2 is -x, 3 is +y, 4 is +x-y, 7 is
            // +x+y, 5 is -x-y and 6 is -x+y. Any other value leaves the offset at 0,0.
            if (app.gchr_move_muki[cidx] == 0) { yuka_dst_x = 60; yuka_dst_y = 0; }
            else if (app.gchr_move_muki[cidx] == 1) { yuka_dst_x = 0; yuka_dst_y = -60; }
            else if (app.gchr_move_muki[cidx] == 2) { yuka_dst_x = -60; yuka_dst_y = 0; }
            else if (app.gchr_move_muki[cidx] == 3) { yuka_dst_x = 0; yuka_dst_y = 60; }
            else if (app.gchr_move_muki[cidx] == 4) { yuka_dst_x = 60; yuka_dst_y = -60; }
            else if (app.gchr_move_muki[cidx] == 7) { yuka_dst_x = 60; yuka_dst_y = 60; }
            else if (app.gchr_move_muki[cidx] == 5) { yuka_dst_x = -60; yuka_dst_y = -60; }
            else if (app.gchr_move_muki[cidx] == 6) { yuka_dst_x = -60; yuka_dst_y = 60; }
            yuka_move_flg = 0;
            // Tries the full cell and then shorter offsets, shrinking each non-zero axis by 60 /
            // cel_move_cnt per pass. With cel_move_cnt 4 the tested x offsets are 60, 45, 30 and
            // 15. The first passable one is kept; if none is passable, the flag ends at 1.
            for (i = 0; i < cel_move_cnt; i++)
            {
                yuka_move_flg = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + yuka_dst_x), (short)(app.gchr_y[cidx] + yuka_dst_y), app.gchr_move_muki[cidx], 0);
                // A result of atrWlk[1] or more, or one with bit 8192 set, counts as blocked.
                if ((yuka_move_flg >= app.atrWlk[1]) || ((yuka_move_flg & 8192) != 0))
                {
                    yuka_move_flg = 1;
                }
                else
                {
                    yuka_move_flg = 0;
                    break;
                }
                if (yuka_move_flg != 0)
                {
                    if (yuka_dst_x != 0)
                    {
                        if (yuka_dst_x > 0) yuka_dst_x -= (60 / cel_move_cnt);
                        else yuka_dst_x += (60 / cel_move_cnt);
                    }
                    if (yuka_dst_y != 0)
                    {
                        if (yuka_dst_y > 0) yuka_dst_y -= (60 / cel_move_cnt);
                        else yuka_dst_y += (60 / cel_move_cnt);
                    }
                }
            }
            // A diagonal blocked at every length is retried as a straight move. The horizontal
            // step is tested first, and the vertical step only when the horizontal one is blocked.
            if ((yuka_move_flg != 0) && (app.gchr_move_muki[cidx] >= 4 && app.gchr_move_muki[cidx] <= 7))
            {
                // ▰方向移動不可能対応
                yuka_move_flg = 0;
                if (app.gchr_move_muki[cidx] == 4)
                {
                    yuka_dst_x = 60; yuka_dst_y = -60;
                    yuka_w1_x = (60 / cel_move_cnt); yuka_w1_y = -(60 / cel_move_cnt);
                    // yuka_w1_muki is the vertical direction (1 is -y, 3 is +y) and yuka_w2_muki
                    // the horizontal one (0 is +x, 2 is -x), matching the mapping above.
                    yuka_w1_muki = 1; yuka_w2_muki = 0;
                }
                else if (app.gchr_move_muki[cidx] == 7)
                {
                    yuka_dst_x = 60; yuka_dst_y = 60;
                    yuka_w1_x = +(60 / cel_move_cnt); yuka_w1_y = (60 / cel_move_cnt);
                    yuka_w1_muki = 3; yuka_w2_muki = 0;
                }
                else if (app.gchr_move_muki[cidx] == 5)
                {
                    yuka_dst_x = -60; yuka_dst_y = -60;
                    yuka_w1_x = -(60 / cel_move_cnt); yuka_w1_y = -(60 / cel_move_cnt);
                    yuka_w1_muki = 1; yuka_w2_muki = 2;
                }
                else
                {
                    yuka_dst_x = -60; yuka_dst_y = 60;
                    yuka_w1_x = -(60 / cel_move_cnt); yuka_w1_y = (60 / cel_move_cnt);
                    yuka_w1_muki = 3; yuka_w2_muki = 2;
                }
                // One step of 60 / cel_move_cnt along x only, at the current y.
                yuka_move_flg = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + yuka_w1_x), (short)(app.gchr_y[cidx]), app.gchr_move_muki[cidx], 0);
                if ((yuka_move_flg >= app.atrWlk[1]) || ((yuka_move_flg & 8192) != 0))
                {
                    yuka_move_flg = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx]), (short)(app.gchr_y[cidx] + yuka_w1_y), app.gchr_move_muki[cidx], 0);
                    if ((yuka_move_flg >= app.atrWlk[1]) || ((yuka_move_flg & 8192) != 0))
                    {
                        yuka_move_flg = 1;
                    }
                    else
                    {
                        yuka_move_flg = 0;
                        // Only the vertical step is free, so the character turns vertical and the
                        // x part of the offset is dropped.
                        app.gchr_move_muki[cidx] = (sbyte)yuka_w1_muki;
                        yuka_dst_x = 0;
                    }
                }
                else
                {
                    yuka_move_flg = 0;
                    // The horizontal step is free, so the character turns horizontal and the y
                    // part of the offset is dropped.
                    app.gchr_move_muki[cidx] = (sbyte)yuka_w2_muki;
                    yuka_dst_y = 0;
                }
                if (yuka_move_flg == 0)
                {
                    // Repeats the shrinking search along the chosen axis, starting again from a
                    // full 60 units.
                    for (i = 0; i < cel_move_cnt; i++)
                    {
                        yuka_move_flg = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + yuka_dst_x), (short)(app.gchr_y[cidx] + yuka_dst_y), app.gchr_move_muki[cidx], 0);
                        if ((yuka_move_flg >= app.atrWlk[1]) || ((yuka_move_flg & 8192) != 0))
                        {
                            yuka_move_flg = 1;
                        }
                        else
                        {
                            yuka_move_flg = 0;
                            break;
                        }
                        if (yuka_move_flg != 0)
                        {
                            if (yuka_dst_x != 0)
                            {
                                if (yuka_dst_x > 0) yuka_dst_x -= (60 / cel_move_cnt);
                                else yuka_dst_x += (60 / cel_move_cnt);
                            }
                            if (yuka_dst_y != 0)
                            {
                                if (yuka_dst_y > 0) yuka_dst_y -= (60 / cel_move_cnt);
                                else yuka_dst_y += (60 / cel_move_cnt);
                            }
                        }
                    }
                }
            }
            // Any direction that is still diagonal here keeps only its horizontal part. The y
            // offset is dropped, and the direction becomes 0 for 4 and 7, or 2 for 5 and 6.
            if (app.gchr_move_muki[cidx] == 4)
            {
                yuka_dst_y = 0;
                app.gchr_move_muki[cidx] = 0;
            }
            else if (app.gchr_move_muki[cidx] == 7)
            {
                yuka_dst_y = 0;
                app.gchr_move_muki[cidx] = 0;
            }
            else if (app.gchr_move_muki[cidx] == 5)
            {
                yuka_dst_y = 0;
                app.gchr_move_muki[cidx] = 2;
            }
            else if (app.gchr_move_muki[cidx] == 6)
            {
                yuka_dst_y = 0;
                app.gchr_move_muki[cidx] = 2;
            }

            // A passable offset becomes the slot's slide. When everything is blocked, the slide
            // ends: the offsets are zeroed, route_key_wait is cleared and flag bits 0x840 are
            // removed.
            if (yuka_move_flg == 0)
            {
                app.mov_yuka_x[midx] = (short)(yuka_dst_x);
                app.mov_yuka_y[midx] = (short)(yuka_dst_y);
            }
            else
            {
                GSYS.route_key_wait = 0;
                app.mov_yuka_x[midx] = 0;
                app.mov_yuka_y[midx] = 0;
                app.gchr_flg[cidx] &= ~0x840;
            }
        }
        else
        {
            // Off the tile, a set bit 2048 means a slide was running. It is stopped here, and
            // ply_old_x/y take the character's target position.
            if((app.gchr_flg[cidx] & 2048) != 0)
			{ 
                app.mov_yuka_x[midx] = 0;
				app.mov_yuka_y[midx] = 0;
                app.gchr_flg[cidx] &= ~0x840;
                app.ply_old_x = app.gchr_object_x[cidx];
                app.ply_old_y = app.gchr_object_y[cidx];
            }
        }

        // The offset is applied only while the SYS_KEY_BUTTON_MOVE_END flag bit is clear.
        if ((app.gchr_flg[cidx] & SYS_KEY_BUTTON_MOVE_END) == 0)
        {
            if ((app.mov_yuka_x[midx] != 0) || (app.mov_yuka_y[midx] != 0))
            {
                app.gchr_object_x[cidx] += (short)app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += (short)app.mov_yuka_y[midx];

                //グリッド位置に補正させる
                if (app.gchr_move_muki[cidx] == 0 ||
                    app.gchr_move_muki[cidx] == 2)
                {
                    // Rounds to the nearest multiple of 60 on the axis of travel; for example 170
                    // gives (170 + 30) / 60 * 60 = 180, and 145 gives 120.
                    app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + fld_size / 2) / fld_size * fld_size);
                }
                else if (app.gchr_move_muki[cidx] == 1 ||
                         app.gchr_move_muki[cidx] == 3)
                {
                    app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + fld_size / 2) / fld_size * fld_size);
                }

                // 2112 is 0x840, the same two bits that are cleared when a slide ends, so the next
                // call can tell a slide is under way.
                app.gchr_flg[cidx] |= 2112;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
            }
        }
    }

    /// <summary>
    /// With sp equal to -1, returns the character's current points. Otherwise it returns a skill
    /// cost adjusted by equipment effects, chosen by the skl_idx range: 69-112, or command type 9
    /// above 154, are cut by effect 1. Below 69, or command type 2 above 154, go through effects
    /// 99, 135 and 63. 113-154 are returned unchanged. Adjusted costs are capped at 999.
    /// </summary>
    private int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx)
    {
        if (sp == -1)
        {
            if (app.battle_flg)
            {
                // In battle, skills 69-112 read btl_chr_bp_write and all others read
                // btl_chr_sp_write. Outside battle the value comes from scr_hensu[410 +
                // scr_hensu[1050 + idx]], the same block that chr_para_get mode 7 reads.
                sp = app.btl_chr_sp_write[idx];
                if ((skl_idx >= 69) && (skl_idx < 113))
                {
                    sp = app.btl_chr_bp_write[idx];
                }
            }
            else
            {
                sp = app.scr_hensu[410 + app.scr_hensu[1050 + idx]];
            }
            // This early return skips the 999 cap.
            return sp;
        }

        // Skills 113-154, and any cost while otomon_zukan_flg is set, keep sp as given and also
        // skip the 999 cap.
        if (((skl_idx >= 113) && (skl_idx < 155)) || app.otomon_zukan_flg)
        {
            return sp;
        }

        if (((skl_idx >= 69) && (skl_idx < 113)) ||
            ((skl_idx >= 155) && (btl_com_dat_get(app, skl_idx) == 9)))
        {
            // Integer percent reduction; sp 15 with effect 1 at 10 gives 15 - 150 / 100 = 14.
            sp -= sp * soubi_kouka_chk(app, idx, 1) / 100;
            // Below-zero clamping and the zero cost under btl_flg_chk(idx, 16777216, 3) apply only
            // in battle.
            if (app.battle_flg)
            {
                if (sp < 0)
                {
                    sp = 0;
                }
                else if (btl_flg_chk(app, idx, 16777216, 3) != 0)
                {
                    sp = 0;
                }
            }
        }
        else if ((skl_idx < 69) ||
                  ((skl_idx >= 155) && (btl_com_dat_get(app, skl_idx) == 2)))
        {
            // Each percentage applies to the already adjusted value. For sp 20 with effect 99 at
            // 50 and effect 135 at 10: 20 + 10 = 30, then 30 - 3 = 27.
            sp += sp * soubi_kouka_chk(app, idx, 99) / 100;
            sp -= sp * soubi_kouka_chk(app, idx, 135) / 100;
            sp -= sp * soubi_kouka_chk(app, idx, 63) / 100;

            // Column 2 of skill_data_tbl selects which of effects 154 and 155 makes the cost free.
            if (skill_data_tbl[skl_idx][2] == 1 && soubi_kouka_chk(app, idx, 154) != 0)
            {
                sp = 0;
            }
            else if (skill_data_tbl[skl_idx][2] == 2 && soubi_kouka_chk(app, idx, 155) != 0)
            {
                sp = 0;
            }

            if (sp < 0)
            {
                sp = 0;
            }
        }

        if (sp > 999)
        {
            sp = 999;
        }

        return sp;
    }
    
    /// <summary>
    /// chr indexes the eight-entry chr_soubi_wep_tbl, so it must be 0-7.
    /// </summary>
    private int get_wep_type(GameLib app, int chr, int mode)
    {
        return chr_soubi_wep_tbl[chr];
    }

    /// <summary>
    /// Draws a time as hours, minutes and seconds. Mode 0 first draws a window and moves x 170 to
    /// the right, so the fields sit inside it. The fields are placed at x-114, x-57 and x, with
    /// separators at x-95 and x-KEY_DIR_24.
    /// </summary>
    private void time_draw(GameLib app, int x, int y, int mode, int hour, int minute, int second)
    {
        if (mode == 0)
        {
            window_draw(app, x, y, 212, KEY_SENSOR_INIT, SYS_KEY_BUTTON_MOVE_END, 0, 100);
            x += 170;
        }

        __setColor(app, 0xffffff);

        int j;
        // An hour of -1 draws dashes instead of numbers: three for hours and two each for minutes
        // and seconds. The minute and second arguments are then ignored.
        if (hour == -1)
        {
            // Each dash steps KEY_DIR_5 to the left of the field's own position; japan selects
            // full-width characters.
            for (j = 0; j < 3; j++)
            {
                if (japan == false)
                    drawString_sub(app, "-", x - 114 - j * KEY_DIR_5, y + 14, 8);
                else
                    drawString_sub(app, "－", x - 114 - j * KEY_DIR_5, y + 14, 8);
            }
        }
        else
        {
            draw_kazu_str_sub(app, hour, 1, x - 114, y + 14, 1, 8, KEY_DIR_5, 0);
        }
        if (japan == false)
            drawString_sub(app, ": ", x - 95, y + 14, 8);
        else
            drawString_sub(app, "：", x - 95, y + 14, 8);

        if (hour == -1)
        {
            for (j = 0; j < 2; j++)
            {
                if (japan == false)
                    drawString_sub(app, "-", x - 57 - j * KEY_DIR_5, y + 14, 8);
                else
                    drawString_sub(app, "－", x - 57 - j * KEY_DIR_5, y + 14, 8);
            }
        }
        else
        {
            draw_kazu_str_sub(app, minute, 2, x - 57, y + 14, 1, 8, KEY_DIR_5, 0);
        }
        if (japan == false)
            drawString_sub(app, ": ", x - KEY_DIR_24, y + 14, 8);
        else
            drawString_sub(app, "：", x - KEY_DIR_24, y + 14, 8);

        if (hour == -1)
        {
            for (j = 0; j < 2; j++)
            {
                if (japan == false)
                    drawString_sub(app, "-", x - j * KEY_DIR_5, y + 14, 8);
                else
                    drawString_sub(app, "－", x - j * KEY_DIR_5, y + 14, 8);
            }
        }
        else
        {
            draw_kazu_str_sub(app, second, 2, x, y + 14, 1, 8, KEY_DIR_5, 0);
        }
    }

    /// <summary>
    /// Draws the status panel: the kakin value (plus btl_shouhi_agp_num during battle), three
    /// icons, the sint values at scr_hensu 308 and 255, and the play time. The time box ignores x
    /// and y and is placed from base position 10, 458 with the menu slide offset.
    /// </summary>
    private void time_gold_draw(GameLib app, int x, int y)
    {
        int miru_x = 0, miru_y = 0;

        window_draw(app, x - 104, y - KEY_DIR_SC_UP, 227, 102, KEY_DIR_2, 0, 100);
        __setColor(app, 0xffffff);
        setShadowColor(app, 0x000000);
        if (app.battle_flg == false)
        {
            draw_kazu_str_sub(app, kakin_dat_get(app), 1, x - 14 + 95, y + KEY_DIR_14 + KEY_DIR_14, 1, 8, KEY_DIR_5, 0);
        }
        else
        {
            draw_kazu_str_sub(app, kakin_dat_get(app) + app.btl_shouhi_agp_num, 1, x - 14 + 95, y + KEY_DIR_14 + KEY_DIR_14, 1, 8, KEY_DIR_5, 0);
        }
        draw_ptn(app, 292, x - 14 + 95 - 180 + KEY_DIR_3, y - 4);
        draw_ptn(app, 332, x - 14 + 95 - 180 + KEY_DIR_3, y - 4 + KEY_DIR_14);
        draw_ptn(app, 293, x - 14 + 95 - 180 + KEY_DIR_3, y + KEY_DIR_12 + KEY_DIR_14);

        __setColor(app, 0xffffff);
        draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, x - 14 + 95, y, 1, 8, KEY_DIR_5, 0);
        draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 255), 1, x - 14 + 95, y + KEY_DIR_14, 1, 8, KEY_DIR_5, 0);
        // Worked example: 3,725,000 ms becomes 3725 s, giving 1 hour, 125 s left, then 2 minutes
        // and 5 seconds. Hours are not wrapped.
        long game_time = now_get_game_time(app);
        game_time /= 1000; // ミリ秒を秒に変換
        int gtime = (int)(game_time / 3600); // 秒を時間に変換
        game_time %= 3600; // 時間狩った残りの秒数を求める
        int gtime2 = (int)(game_time / 60); // 分を求める
        game_time %= 60; // 分を狩った残りの秒数を求める
        // Slide-in offset: a positive menu_act_time t gives max(10 - t, 0), a negative one is used
        // as is, and 0 gives 0. The offset is then squared and multiplied by 4, so t = 7 gives 3,
        // 9, 36, and the box is drawn 36 units left of 10. Negative values lose their sign when
        // squared.
        int act_time = (app.menu_act_time > 0) ? ((10 - app.menu_act_time > 0) ? 10 - app.menu_act_time : 0) : (app.menu_act_time < 0) ? app.menu_act_time : 0;
        act_time *= act_time;
        act_time *= 4;
        time_draw(app, 10 - act_time + miru_x, 458 + miru_y + 8 - KEY_DIR_SC_UP, 0, gtime, gtime2, (int)game_time);
    }
    
    /// <summary>
    /// For each of the six characters, checks the five equipment slots in scr_hensu against their
    /// id ranges. Weapons at 514 must be 100-179 and armour at 522 must be 180-229. Slots 530, 466
    /// and 594 must be 57-99 or 230-319. Negative (empty) slots are left alone. An out-of-range id
    /// is replaced by the copy saved by chr_soubi_keep when that copy is in range, and by -1
    /// otherwise.
    /// </summary>
    private void ijyou_soubi_chk(GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            if (app.scr_hensu[514 + i] >= 0)
            {
                if ((app.scr_hensu[514 + i] < 100) ||
                    (app.scr_hensu[514 + i] >= 180))
                {
                    if ((app.keep_wep_tbl[i] < 100) || (app.keep_wep_tbl[i] >= 180))
                    {
                        app.scr_hensu[514 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[514 + i] = app.keep_wep_tbl[i];
                    }
                }
            }

            if (app.scr_hensu[522 + i] >= 0)
            {
                if ((app.scr_hensu[522 + i] < 180) || (app.scr_hensu[522 + i] >= 230))
                {
                    if ((app.keep_amr_tbl[i] < 180) || (app.keep_amr_tbl[i] >= 230))
                    {
                        app.scr_hensu[522 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
                    }
                }
            }

            if (app.scr_hensu[530 + i] >= 0)
            {
                if ((app.scr_hensu[530 + i] < 57) ||
                    ((app.scr_hensu[530 + i] >= 100) && (app.scr_hensu[530 + i] < 230)) ||
                          (app.scr_hensu[530 + i] >= 320))
                {
                    // Unlike slots 466 and 594, the saved copy for slot 530 is accepted only in
                    // 230-319, so a saved id of 57-99 also ends as -1.
                    if (app.keep_ace_tbl[i] < 230 || app.keep_ace_tbl[i] >= 320)
                    {
                        app.scr_hensu[530 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
                    }
                }
            }

            if (app.scr_hensu[466 + i] >= 0)
            {
                if ((app.scr_hensu[466 + i] < 57) ||
                    ((app.scr_hensu[466 + i] >= 100) && (app.scr_hensu[466 + i] < 230)) ||
                          (app.scr_hensu[466 + i] >= 320))
                {
                    if ((app.keep_ace2_tbl[i] < 57) ||
                        ((app.keep_ace2_tbl[i] >= 100) && (app.keep_ace2_tbl[i] < 230)) ||
                              (app.keep_ace2_tbl[i] >= 320))
                    {
                        app.scr_hensu[466 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[466 + i] = app.keep_ace2_tbl[i];
                    }
                }
            }

            if (app.scr_hensu[594 + i] >= 0)
            {
                if ((app.scr_hensu[594 + i] < 57) ||
                    ((app.scr_hensu[594 + i] >= 100) && (app.scr_hensu[594 + i] < 230)) ||
                          (app.scr_hensu[594 + i] >= 320))
                {
                    if ((app.keep_ace3_tbl[i] < 57) ||
                        ((app.keep_ace3_tbl[i] >= 100) && (app.keep_ace3_tbl[i] < 230)) ||
                              (app.keep_ace3_tbl[i] >= 320))
                    {
                        app.scr_hensu[594 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[594 + i] = app.keep_ace3_tbl[i];
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Snapshots the five equipment slots of all six characters into the keep tables. It must run
    /// before the slots change for ijyou_soubi_chk to have a fallback.
    /// </summary>
    private void chr_soubi_keep(GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            app.keep_wep_tbl[i] = app.scr_hensu[514 + i];
            app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
            app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
            app.keep_ace2_tbl[i] = app.scr_hensu[466 + i];
            app.keep_ace3_tbl[i] = app.scr_hensu[594 + i];
        }
    }
    
    /// <summary>
    /// Sums a character parameter from several scr_hensu blocks according to mode. Modes 0 and 1
    /// add equipment on top of what 2 and 3 return: the weapon value from get_equ_wep_atk, or
    /// amr_def_tbl indexed by armour id minus 180, so id 180 reads entry 0. Modes 6 and 8 are
    /// capped at 99999, every other mode at 9999, and an unknown mode returns 0.
    /// </summary>
    private int chr_para_get(GameLib app, int chr, int mode)
    {
        int ret = 0;

        if (mode == 6)
        {
            // Modes 6 and 8 read through sint_get2 with paired indices, while modes 7 and 9 read
            // plain scr_hensu entries.
            ret = sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
        }
        else if (mode == 8)
        {
            ret = sint_get2(app, app.scr_hensu, 402 + chr, 1123 + chr) +
                  sint_get2(app, app.scr_hensu, 546 + chr, 1131 + chr) +
                  sint_get2(app, app.scr_hensu, 722 + chr, 1139 + chr);
        }
        else if (mode == 7)
        {
            ret = app.scr_hensu[410 + chr];
        }
        else if (mode == 9)
        {
            ret = app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr];
        }
        else if (mode == 0 || mode == 2)
        {
            ret = app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr];
            // The weapon term is added only when the weapon id is 100 or more, so an empty slot
            // (-1) adds nothing.
            if (mode == 0 && app.scr_hensu[514 + chr] >= 100)
            {
                ret += get_equ_wep_atk(app, chr, 3);
            }
        }
        else if (mode == 1 || mode == 3)
        {
            ret = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr];
            if (mode == 1 && app.scr_hensu[522 + chr] >= 180)
            {
                ret += amr_def_tbl[app.scr_hensu[522 + chr] - 180];
            }
        }
        else if (mode == 4)
        {
            ret = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
        }
        else if (mode == 5)
        {
            ret = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
        }

        if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
        {
            if (ret > 9999)
            {
                ret = 9999;
            }
        }
        else if (mode == 6 || mode == 8)
        {
            if (ret > 99999)
            {
                ret = 99999;
            }
        }
        else if (ret > 9999)
        {
            ret = 9999;
        }
        return ret;
    }

    // アイテム回収カウント
    private void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
    {
        // A place of -1 means the current place in scr_hensu[260].
        if (tbox_pla_no == -1)
        {
            tbox_pla_no = app.scr_hensu[260];
        }
        // Four slots of {place, count}. The first slot that is free (place 0) or already holds
        // this place is used; if none is, the box is not counted. Place 0 cannot be told apart
        // from a free slot. Places are stored as sbyte, so they must fit in -128 to 127.
        for (int i = 0; i < 4; i++)
        {
            if ((app.map_item_max_keep_tbl[i][0] == 0) ||
              (app.map_item_max_keep_tbl[i][0] == tbox_pla_no) ||
              (tbox_pla_no == -1))
            {
                if (tbox_pla_no == -1)
                {
                    tbox_pla_no = app.scr_hensu[260];
                }
                // Records which place the box belongs to, then raises that place's count by one.
                app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[i][1]++;
                break;
            }

        }
    }

    /// <summary>
    /// Returns the count stored for sav_pla_no in the four-slot table, or 0 when the place has no
    /// slot.
    /// </summary>
    private int map_item_max_get(GameLib app, int sav_pla_no)
    {
        int i;
        int ret = 0;

        for (i = 0; i < 4; i++)
        {
            if (app.map_item_max_keep_tbl[i][0] == sav_pla_no)
            {
                ret = app.map_item_max_keep_tbl[i][1];
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Adds gold, signed, to the sint at scr_hensu 308, capped at 99999999. A negative amount
    /// cannot take the total below 0 and adds the amount actually removed to the running total at
    /// 1005. For example, holding 300 and adding -500 leaves 0 and adds 300 to 1005. Positive
    /// amounts leave 1005 untouched.
    /// </summary>
    private void hen_gold_add(GameLib app, int gold)
    {
        int gold_ans = sint_get(app, app.scr_hensu, 308);
        gold_ans += gold;
        if (gold_ans >= 99999999)
        {
            gold_ans = 99999999;
        }
        if (gold < 0)
        {
            if (gold_ans <= 0)
            {
                gold_ans = 0;
                // Limits the spend to what was held, so the total at 1005 grows only by real
                // spending.
                gold = sint_get(app, app.scr_hensu, 308) * (-1);
            }
            sint_add(app, app.scr_hensu, 1005, gold * (-1));
            if (sint_get(app, app.scr_hensu, 1005) > 99999999)
            {
                sint_set(app, app.scr_hensu, 1005, 99999999);
            }

            // Re-evaluated after every spend, since 1005 has changed.
            trophy_data_chk(app, 1005);
        }
        sint_set(app, app.scr_hensu, 308, gold_ans);
    }

    private void mon_zukan_set(GameLib app, int mon_num, int flg)
    {
        // Monster mon_num maps to bit mon_num * 2 of the scr_flg bit area that byte_bit_set is
        // given with 1331 and 100, and that bit is set to 1.
        byte_bit_set(app, app.scr_flg, 1331, 100, mon_num * 2, 1);
    }

    /// <summary>
    /// Copies the first 2000 scr_flg and 6000 scr_hensu values into the mem_*_q buffers. x, y and
    /// muki are then written into entries 294, 295 and 1110 of the copy only, so the live scr_hensu
    /// is unchanged.
    /// </summary>
    private void q_save(GameLib app, int x, int y, int muki)
    {
        int i;

        for (i = 0; i < 2000; i++)
        {
            app.mem_flg_q[i] = app.scr_flg[i];
        }

        for (i = 0; i < 6000; i++)
        {
            app.mem_hensu_q[i] = app.scr_hensu[i];
        }

        app.mem_hensu_q[294] = (short)(x);
        app.mem_hensu_q[295] = (short)(y);
        app.mem_hensu_q[1110] = (short)(muki);
    }

    private void narabi_chk(GameLib app)
    {
        int main_num = 0;

        // Counts party members in scr_hensu[269] to [274], up to the first negative entry, giving
        // 0 to 6.
        for (main_num = 0; main_num < 6; main_num++)
        {
            if (app.scr_hensu[269 + main_num] < 0)
            {
                break;
            }
        }

        for (int i = 0; i < main_num; i++)
        {
            // Each member id indexes the block at 538; values above 2 are lowered to 2. With
            // members 3 and 1, entries 541 and 539 are checked.
            if (app.scr_hensu[538 + app.scr_hensu[269 + i]] >= 2)
            {
                app.scr_hensu[538 + app.scr_hensu[269 + i]] = 2;
            }
        }
    }

    /// <summary>
    /// Resets the script and message state before a script runs, then scans scr_data for label
    /// markers. A marker is the three bytes 255, 252, n. It stores scr_label[n] as the offset just
    /// after the marker, and the first marker found becomes the start position in scr_idx and
    /// scr_idxw. It ends by clearing event field entries and other script flags.
    /// </summary>
    private void scr_init(GameLib app, int datIdx, int scr_size)
    {
        int j, k;

        scr_msg_clr(app);

        app.uin_cnt_copy = 0;
        app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
        // scr_idx stays -1 until the label scan finds the first marker, so a script without labels
        // leaves it -1.
        app.scr_idx = -1;
        app.scr_msg_idx_mem = -1;
        app.scr_msg_idx = -1;
        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = app.old_scr_msg_wait = 0;
        app.scr_msg_spd = 0;
        app.mes_fuki_bit = 0;
        app.mes_fuki_cnt = 0;
        app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
        app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = (short)0;
        app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
        app.mini_map_wait = 0;

        app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = (sbyte)0;
        app.scr_snd_req_flg = app.scr_bgm_req_flg = app.scr_voice_req_flg = app.scr_voice_req_flg_bk = (short)0;
        app.mes_clear_save_flg = 0;
        app.mes_kakin_point_flg = 0;
        for (j = 0; j < 200; j++)
        {
            app.tefe_lock_tbl[j] = -1;
        }
        app.tefe_lock_cnt = 0;

        for (j = 0; j < 30; j++)
        {
            // 9999 marks an unused entry of top_msg_tbl.
            app.top_msg_tbl[j][0] = 9999;
            app.top_msg[j] = string.Empty;
        }
        app.top_msg_tbl_cnt = 0;
        app.top_msg_flg = 0;
        app.top_msg_id = 0;
        app.mes_worp_flg = 0;
        app.msg_null_flg = 1;
        txt_spd_chg(app);

        j = scr_size;
        for (k = 0; k < 200; k++)
        {
            // An entry of 0 means the label has no position.
            app.scr_label[k] = 0;
        }

        for (k = 0; k < 4; k++)
        {
            app.now_scr_msg[k] = string.Empty;
            app.save_now_scr_msg[k] = string.Empty;
            app.scr_keep_msg_line[k] = 0;
        }
        app.scr_keep_msg_idx2 = 0;

        int ms_cnt = 0;

        // Stopping at scr_size - 3 keeps the reads of k + 1 and k + 2 inside the data.
        for (k = 0; k < j - 3; k++)
        {
            // scr_data holds sbyte, so & 255 turns each value into 0-255 before comparing with 255
            // and 252.
            if ((app.scr_data[k] & 255) == 255)
            {
                if ((app.scr_data[k + 1] & 255) == 252)
                {
                    // The second byte must be 252, and 252 & 3 is 0, so the label number is just
                    // the third byte, 0-255. For bytes 255, 252, 5 at offset 10, scr_label[5]
                    // becomes 13.
                    ms_cnt = (((app.scr_data[k + 1] & 3) << 8) + (app.scr_data[k + 2] & 255));
                    app.scr_label[ms_cnt] = k + 3;
                    if (app.scr_idx == -1)
                    {
                        app.scr_idxw = app.scr_idx = k + 3;
                    }
                    // Skips the rest of the marker so its bytes are not scanned again.
                    k += 2;
                }
            }
        }

        app.chrMakChk = false;
        app.mov_next_chk = false;
        app.mov_next_flg = false;
        app.bup_not_clr = false;
        app.ret_cnt = 0;

        app.scr_flg[36] = app.scr_flg[0] = app.scr_flg[13] = app.scr_flg[16] = app.scr_flg[17] = 0;

        for (int i = 6; i <= 9; i++)
        {
            app.scr_flg[i] = 0;
        }

        app.scr_hensu[0] = 0;
        app.scr_hensu[6] = 0;
        app.scr_hensu[7] = 0;
        app.scr_hensu[278] = 9999;

        app.makParCnt = 0;
        app.set_par_flg = 0;
        app.name_win_cod = 999;
        app.yad_plate_flg = 0;
        app.scr_msg_disp_up_flg = 0;
        app.scr_msg_win_put_flg = 0;
        app.msg_jmp_flg = 0;
        app.msg_if_jyoken = -1;
        app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
        app.ply_atr_now_eve_set_flg = true;
        app.scr_msg_fuki_cancel_flg = 0;
        app.scr_msg_fuki_pos_x = 0;
        app.scr_hensu[250] = 0;
        app.scr_unprotect_flg = 0;
        app.scr_work32 = 0;
        app.scr_hensu[318] = 0;
        app.data_FlgHalfDrawAlphaWait = 0;
        app.rireki_disp_flg = 0;
        initScrSub(app);
        delete_eve_field_map_tbl(app);
        app.scr_hensu[3995] = 0;
        app.scr_hensu[3995] = 1;

        initCheckBackKeyReturn();
    }

    /// <summary>
    /// Stores num little-endian in two scr_data bytes, keeping only its low 16 bits. 0x1234 is
    /// stored as 0x34 then 0x12, and bytes of 128 or more become negative sbyte values.
    /// </summary>
    private void set_scr_work(GameLib app, int idx, int num)
    {
        app.scr_data[idx] = (sbyte)(num & 255);
        app.scr_data[idx + 1] = (sbyte)((num >> 8) & 255);
    }

    /// <summary>
    /// Reads a script operand at idx and leaves the raw bytes in app.get_w and get_w2, plus any
    /// label number in get_lidx, for callers to read. A first byte of 252-254 refers to a label
    /// whose number is (low two bits &lt;&lt; 8) + second byte. Mode 0 returns one byte, and the
    /// other modes return a little-endian 16-bit value. Mode 2 returns the label's position, or -1
    /// when the operand is not a label.
    /// </summary>
    private int get_scr_code(GameLib app, int idx, int mode)
    {
        app.get_w = app.scr_data[idx] & 255;
        app.get_w2 = app.scr_data[idx + 1] & 255;
        if (mode == 0)
        {
            // The label marker pair 255, 252 returns 255 without further work.
            if (app.get_w == 255 && app.get_w2 == 252)
            {
                return 255;
            }
            if (app.get_w != 255)
            {
                if (app.get_w >= 252)
                {
                    // With bytes 252 and 7, get_lidx is 7 and the result is the byte at
                    // scr_label[7].
                    app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                    app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
                }
            }
        }
        else if (app.get_w != 255 && app.get_w >= 252)
        {
            app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
            if (mode == 2)
            {
                return app.scr_label[app.get_lidx];
            }
            app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
            app.get_w = app.get_w + ((app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8);
            app.get_w = app.get_w & 65535;
        }
        else
        {
            if (mode == 2)
            {
                return -1;
            }
            // Literal operand: bytes 0x34 and 0x12 give 0x1234, which is 4660.
            app.get_w = app.get_w + (app.get_w2 << 8);
            app.get_w = app.get_w & 65535;
        }
        return app.get_w;
    }

    /// <summary>
    /// Returns the byte at idx as 0-255, undoing the sbyte sign.
    /// </summary>
    private int get_byte_code(GameLib app, int idx)
    {
        int ret = -1;
        ret = app.scr_data[idx] & 255;
        return ret;
    }
}
