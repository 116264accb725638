public partial class gameSystem {


    // ドラッグ表示管理
    private int[]                       drag_btn_select_idx;
    /// <summary>
    /// Per-drag_id selection state: dram_roll_init stores its select_idx argument in
    /// drag_btn_select_idx and resets this counter to 0.
    /// </summary>
    private int[]                       drag_btn_select_roll_cnt;

    // ロール系
    private short[][]                   dram_roll_list;
    /// <summary>
    /// Text for each drum entry, stored by reference per drag_id. It may be null, and
    /// dram_roll_init then skips copying text while padding.
    /// </summary>
    private string[][]                  dram_roll_str_list;
    /// <summary>
    /// Icon ids for each drum entry, stored by reference per drag_id. It may be null, like the text
    /// list.
    /// </summary>
    private short[][]                   dram_roll_icon_list;
    /// <summary>
    /// Full drum area width. dram_area_set passes it as the area width and uses it to centre the
    /// buttons horizontally.
    /// </summary>
    private int[]                       dram_roll_width;
    /// <summary>
    /// Full drum area height. dram_area_set uses it to centre the middle row vertically.
    /// </summary>
    private int[]                       dram_roll_height;
    /// <summary>
    /// dram_roll_init sets this to 1 only when the list it received held exactly one entry before
    /// padding, and to 0 otherwise.
    /// </summary>
    private sbyte[]                     dram_roll_move_flg;
    /* ========================================================================= */
    /* ==                                                                     == */
    /* ==  ドラッグ＆フリック系                                               == */
    /* ==                                                                     == */
    /* ========================================================================= */

    /* ==========================================================================
     * ===
     * === drag_button_ctrl 関数
     * === ドラッグ UI コントロール
     * ===
     * === 戻り値
     * === -1 ・・・ 選択がない場合
     * === 1以上 ・・・ 選択している場合、選択されているボタンのインデックス
     * ==========================================================================   */
    private int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist) {

        int key, dist_x, dist_y, scr_key_idx;
        // Stays -1 on every path except the confirm branch, which returns the index reported by
        // drag_ctrl.
        int ret_val = -1;
        // Records what a new touch interrupted: 1 means inertia scrolling was running, 2 means a
        // snap correction was running. Either value sends the leftover offset through the
        // position-correction block further down.
        int s_flg = 0;
        // Whole items by which the drawn list is shifted beyond drag_btn_idx for the current pixel
        // offset. It is saved to drag_btn_add_idx for drag_button_draw_ctrl.
        int add_idx = 0;
        int add_x = 0;
        int add_y = 0;
        // Controls the offset block below. 0 means nothing moved, 1 means an offset or snap is
        // applied, 2 means the touch was just released (drag_start is then shifted at list edges),
        // and 3 means a flick.
        int btn_jump_flg;
        int fj_flg;
        int allow_max_y;
        int wk;
        int wk2;

        int wk_width;
        int wk_height;
        int wk_all_num;
        int wk_retu;
        int wk_gyo;


        // A drag_id that was never set up is ignored, and the call reports no selection.
        if (drag_set_flg[drag_id] == 0) {
            return -1;
        }

        wk_width    = drag_btn_width[drag_id];
        wk_height   = drag_btn_height[drag_id];
        wk_all_num  = drag_btn_list_all_num[drag_id];
        wk_retu     = drag_btn_retu[drag_id];
        wk_gyo      = drag_btn_gyo[drag_id];

        // Cleared before the early returns so that drag_button_draw_ctrl sees no movement when
        // this call bails out.
        drag_btn_stat[drag_id] = 0;

        // ドラッグ状態取得＆フリックモードのパラメータの移動量を取得
        key = drag_ctrl(drag_id, out dist_x, out dist_y, out scr_key_idx, out wk, out fj_flg,
                        flick_on, 7, dist);
        // Bails out in three cases. The first is an idle KEY_DIR_5 with no snap pending. The
        // second is any non-confirm input when the list already fits the visible grid; for
        // example, 5 items with wk_retu 1 and wk_gyo 5 never scroll. The third is a confirm where
        // drag_btn_idx + scr_key_idx reaches or passes wk_all_num.
        if ((key == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0)
            || (wk_all_num <= wk_retu * wk_gyo && key != KEY_DIR_4)
            || (key == KEY_DIR_4 && drag_btn_idx[drag_id] + scr_key_idx >= wk_all_num)
            ) {
            return -1;
        }

        // KEY_DIR_5 that survives the check above is folded into 0. That way the stored state and
        // the plain-drag branch treat it the same as 0.
        if (key == KEY_DIR_5) {
            key = 0;
        }

        // drag_button_draw_ctrl reads this value, and a value of 1 makes it apply the pixel
        // offset.
        drag_btn_stat[drag_id] = key;

        btn_jump_flg = 0;

        // ドラッグ中
        if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
            // The residual inertia offset is copied into add_x/add_y before being zeroed. The
            // s_flg block can then convert it into index steps and hand the remainder back to
            // drag_ctrl.
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
                // カーソルで抑えたら、カーソル側の状態に移行
                s_flg = 1;
                btn_jump_flg = 1;
                add_x = drag_btn_addx[drag_id];
                add_y = drag_btn_addy[drag_id];
                drag_btn_spdx[drag_id] = 0;
                drag_btn_spdy[drag_id] = 0;
                drag_btn_addx[drag_id] = 0;
                drag_btn_addy[drag_id] = 0;
            // 横スクロール
            }
            else if (drag_btn_spdx[drag_id] != 0) {
                // Speed is kept scaled by 65535, and only its integer part is added to the
                // accumulated offset. Speed then drops by 15% per call. Example: a speed of
                // 20*65535 adds 20 pixels, and speed becomes exactly 17*65535.
                drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
                drag_btn_spdx[drag_id]  = drag_btn_spdx[drag_id]
                                        * (100-15) / 100;
                dist_x                  = drag_btn_addx[drag_id];   // 減速処理ではなく、実際の移動分を計算するために入れる
                // Once the integer speed is between -5 and 5, inertia stops and the accumulated
                // offset is converted into index steps plus a snap offset, as for a released drag.
                if (drag_btn_spdx[drag_id] / 65535 < 5 && drag_btn_spdx[drag_id] / 65535 > -5) {
                    drag_btn_addx[drag_id]  = 0;
                    drag_btn_spdx[drag_id]  = 0;

                    // 移動方向に応じて切りのいいところにドラッグを移動する
                    wk = dist_x;
                    // The offset is cleared here and is set again only if a snap offset is
                    // produced. When the index is clamped to an end, no offset remains.
                    dist_x = 0;
                    // 左移動
                    if (wk < 0 && drag_btn_idx[drag_id] < wk_all_num - wk_gyo) {
                        // 切りのいい状態へ移動した時のインデックスを計算
                        drag_btn_idx[drag_id]  += wk  * -1 / wk_width;
                        // 移動した結果、最後の要素までドラッグが移動してしまっている場合
                        if (drag_btn_idx[drag_id] > wk_all_num - wk_gyo) {
                            // The largest start index for a horizontal list is wk_all_num -
                            // wk_gyo, so a fling past the end stops with no snap offset.
                            drag_btn_idx[drag_id] = wk_all_num - wk_gyo;
                        }
                        else {
                            // 移動した結果、切りのいい状態になるようにドラッグの補正スピードを計算
                            if (wk  * -1 % wk_width > wk_width / 2) {
                                // Remainders over half a width round up one item and snap back
                                // toward 0. Example: width 100, wk -260. The index first gains 2;
                                // the remainder 60 exceeds 50, so the index gains 1 more. wk
                                // becomes 100 + (-60) = 40, and hoseix 40 shrinks with a negative
                                // step.
                                drag_btn_idx[drag_id]     += 1;
                                wk               = wk_width + wk  % wk_width;
                                drag_btn_hosei_addx[drag_id] = -DRAG_HOSEI_SPD;
                            }
                            else {
                                // Remainders up to half a width keep the index. Example: width
                                // 100, wk -230 leaves hoseix at -230 % 100 = -30, and a positive
                                // step brings it to 0.
                                drag_btn_hosei_addx[drag_id] = DRAG_HOSEI_SPD;
                            }
                            drag_btn_hoseix[drag_id]   = wk  % wk_width;
                            dist_x                  = drag_btn_hoseix[drag_id];
                            btn_jump_flg            = 1;
                        }
                    }
                    // 右移動
                    else if (wk > 0 && drag_btn_idx[drag_id] > 0) {
                        // 切りのいい状態へ移動した時のインデックスを計算
                        drag_btn_idx[drag_id] += wk  * -1 / wk_width - 1;
                        // Rightward movement first steps back one extra item and turns the
                        // remainder negative. Example: width 100, wk 230 gives index -3 and wk
                        // 30-100 = -70. The test below then sees 70 > 50, adds 1 back for a net
                        // -2, and leaves hoseix 30.
                        wk              = wk  % wk_width - wk_width;
                        // 移動した結果、最初の要素までドラッグが移動してしまっている場合
                        if (drag_btn_idx[drag_id] < 0) {
                            // The smallest start index is 0, so a fling past the start stops with
                            // no snap offset.
                            drag_btn_idx[drag_id] = 0;
                        }
                        else {
                            // 移動した結果、切りのいい状態になるようにドラッグの補正スピードを計算
                            if (wk  * -1 % wk_width > wk_width / 2) {
                                drag_btn_idx[drag_id]     += 1;
                                wk               = wk_width + wk  % wk_width;
                                drag_btn_hosei_addx[drag_id] = - DRAG_HOSEI_SPD;
                            }
                            else {
                                drag_btn_hosei_addx[drag_id] = DRAG_HOSEI_SPD;
                            }
                            drag_btn_hoseix[drag_id] = wk  % wk_width;
                            dist_x = drag_btn_hoseix[drag_id];
                            btn_jump_flg = 1;
                        }
                    }
                }
                else {
                    // Inertia is still fast enough, so the accumulated offset in dist_x is shown
                    // as is.
                    btn_jump_flg = 1;
                }
            }
            // 縦スクロール
            else {
                // Vertical inertia uses the same 65535 scaling and 15% decay per call as the
                // horizontal case.
                drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
                drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id]
                                       * (100-15) / 100;
                dist_y      = drag_btn_addy[drag_id];   // 減速処理ではなく、実際の移動分を計算するために入れる
                if (drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5) {
                    // The snap speed comes from the speed left when inertia ends, taken as an
                    // absolute value. It is raised to 1 when 0 so the snap always advances.
                    // Example: -3 gives 3, and 0 gives 1.
                    int start_spd_y = drag_btn_spdy[drag_id] / 65535;
                    if (start_spd_y < 0) {
                        start_spd_y *= -1;
                    }
                    else if (start_spd_y == 0) {
                        start_spd_y = 1;
                    }
                    drag_btn_addy[drag_id] = 0;
                    drag_btn_spdy[drag_id] = 0;

                    wk = dist_y;
                    dist_y = 0;
                    // 上に移動
                    if (wk < 0 && drag_btn_idx[drag_id] <
                        wk_all_num - wk_retu * wk_gyo) {
                        // Each full wk_height of upward movement advances the index by one row of
                        // wk_retu items. The clamp below uses the vertical maximum wk_all_num -
                        // wk_retu*wk_gyo.
                        drag_btn_idx[drag_id] += wk  * -1 / wk_height * wk_retu;
                        if (drag_btn_idx[drag_id] > wk_all_num - wk_retu * wk_gyo) {
                            drag_btn_idx[drag_id] = wk_all_num - wk_retu * wk_gyo;
                        }
                        else {
                            // Unlike the horizontal case, this always rounds up one more row.
                            // Example: height 50, wk_retu 2, wk -120. The index gains 4, then 2
                            // more; wk becomes 50 + (-20) = 30, which is snapped to 0 at
                            // -start_spd_y per call.
                            drag_btn_idx[drag_id] += wk_retu;
                            wk             = wk_height + wk  % wk_height;
                            drag_btn_hosei_addy[drag_id] = - start_spd_y;
                            drag_btn_hoseiy[drag_id]     = wk  % wk_height;
                            dist_y                = drag_btn_hoseiy[drag_id];
                        }
                        btn_jump_flg            = 1;
                    }
                    // 下に移動
                    else if (wk > 0 && drag_btn_idx[drag_id] > 0) {
                        // Downward movement steps back one extra row. Example: height 50, wk_retu
                        // 2, wk 120. The index changes by -2*2 - 2 = -6, and the snap offset
                        // becomes 20 - 50 = -30 with a positive step.
                        drag_btn_idx[drag_id] += wk  * -1 / wk_height * wk_retu - wk_retu;
                        wk              = wk  % wk_height - wk_height;
                        // Clamping at the top leaves no snap offset. Only the index and the redraw
                        // flag change.
                        if (drag_btn_idx[drag_id] < 0) {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else {
                            drag_btn_hosei_addy[drag_id] = start_spd_y;
                            drag_btn_hoseiy[drag_id]     = wk  % wk_height;
                            dist_y                = drag_btn_hoseiy[drag_id];
                        }
                        btn_jump_flg            = 1;
                    }
                }
                else {
                    // Vertical inertia is still fast enough, so the accumulated offset in dist_y
                    // is shown as is.
                    btn_jump_flg = 1;
                }
            }
        }
        // 位置補正中
        else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
            // ドラッグ中だったら、ドラッグ中に移行するようにする
            if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
                // A touch during snapping hands the remaining snap offset to the s_flg block. The
                // block folds it into the index so dragging resumes from where the list is drawn.
                btn_jump_flg = 1;
                s_flg = 2;
                add_x = drag_btn_hoseix[drag_id];
                add_y = drag_btn_hoseiy[drag_id];
                drag_btn_hoseix[drag_id] = 0;
                drag_btn_hoseiy[drag_id] = 0;
                drag_btn_hosei_addx[drag_id] = 0;
                drag_btn_hosei_addy[drag_id] = 0;
            }
            else {
                // Each call moves the horizontal snap offset by its step. It ends once the offset
                // is smaller than DRAG_HOSEI_SPD or has grown to a full button width.
                if (drag_btn_hoseix[drag_id] != 0) {
                    drag_btn_hoseix[drag_id]    += drag_btn_hosei_addx[drag_id];
                    wk          = drag_btn_hoseix[drag_id];
                    if (wk < 0) {
                        wk *= -1;
                    }
                    if (wk < DRAG_HOSEI_SPD
                        || wk >= wk_width) {
                        drag_btn_hoseix[drag_id]    = 0;
                        drag_btn_hosei_addx[drag_id] = 0;
                    }
                    dist_x      = drag_btn_hoseix[drag_id];
                    btn_jump_flg = 1;
                }
                // The vertical snap can use the speed-derived step from inertia. So the end test
                // compares against the absolute step itself rather than DRAG_HOSEI_SPD.
                if (drag_btn_hoseiy[drag_id] != 0) {
                    drag_btn_hoseiy[drag_id]    += drag_btn_hosei_addy[drag_id];
                    wk          = drag_btn_hoseiy[drag_id];
                    if (wk < 0) {
                        wk *= -1;
                    }
                    // add_y is reused here as scratch. s_flg is 0 on this path, so the correction
                    // block never reads it.
                    add_y       = drag_btn_hosei_addy[drag_id];
                    if (add_y < 0) {
                        add_y *= -1;
                    }
                    if (wk < add_y || wk >= wk_height) {
                        drag_btn_hoseiy[drag_id]    = 0;
                        drag_btn_hosei_addy[drag_id] = 0;
                    }
                    dist_y      = drag_btn_hoseiy[drag_id];
                    btn_jump_flg = 1;
                }
            }
        }
        // ドラッグしていない状態
        else {
            // 普通のドラッグ
            if (key == 0) {
                // When drag_ctrl reports 0 with a nonzero distance and nothing is in motion, the
                // distance becomes index steps plus a snap offset. The same arithmetic and
                // DRAG_HOSEI_SPD snapping as the inertia-end case are used.
                if (dist_x != 0 || dist_y != 0) {
                    wk = dist_x;
                    wk2 = dist_y;
                    dist_x = 0;
                    dist_y = 0;

                    // Mode 0 scrolls horizontally by wk_width per item. Any other mode scrolls
                    // vertically by wk_height per row of wk_retu items.
                    if (drag_btn_mode[drag_id] == 0) {
                        // 左移動
                        if (wk < 0 && drag_btn_idx[drag_id] < wk_all_num - wk_gyo) {
                            // 切りのいい状態へ移動した時のインデックスを計算
                            drag_btn_idx[drag_id]  += wk  * -1 / wk_width;
                            // 移動した結果、最後の要素までドラッグが移動してしまっている場合
                            if (drag_btn_idx[drag_id] > wk_all_num - wk_gyo) {
                                // Clamped to the last horizontal start index, with no snap offset.
                                drag_btn_idx[drag_id] = wk_all_num - wk_gyo;
                            }
                            else {
                                // 移動した結果、切りのいい状態になるようにドラッグの補正スピードを計算
                                if (wk  * -1 % wk_width > wk_width / 2) {
                                    drag_btn_idx[drag_id]     += 1;
                                    wk               = wk_width + wk  % wk_width;
                                    drag_btn_hosei_addx[drag_id] = -DRAG_HOSEI_SPD;
                                }
                                else {
                                    drag_btn_hosei_addx[drag_id] = DRAG_HOSEI_SPD;
                                }
                                drag_btn_hoseix[drag_id]   = wk  % wk_width;
                                dist_x                  = drag_btn_hoseix[drag_id];
                                btn_jump_flg            = 1;
                            }
                        }
                        // 右移動
                        else if (wk > 0 && drag_btn_idx[drag_id] > 0) {
                            // 切りのいい状態へ移動した時のインデックスを計算
                            drag_btn_idx[drag_id] += wk  * -1 / wk_width - 1;
                            wk              = wk  % wk_width - wk_width;
                            // 移動した結果、最初の要素までドラッグが移動してしまっている場合
                            if (drag_btn_idx[drag_id] < 0) {
                                drag_btn_idx[drag_id] = 0;
                            }
                            else {
                                // 移動した結果、切りのいい状態になるようにドラッグの補正スピードを計算
                                if (wk  * -1 % wk_width > wk_width / 2) {
                                    drag_btn_idx[drag_id]     += 1;
                                    wk               = wk_width + wk  % wk_width;
                                    drag_btn_hosei_addx[drag_id] = - DRAG_HOSEI_SPD;
                                }
                                else {
                                    drag_btn_hosei_addx[drag_id] = DRAG_HOSEI_SPD;
                                }
                                drag_btn_hoseix[drag_id] = wk  % wk_width;
                                dist_x = drag_btn_hoseix[drag_id];
                                btn_jump_flg = 1;
                            }
                        }
                    }

                    else if (wk2 < 0 && drag_btn_idx[drag_id] <
                                        wk_all_num - wk_retu * wk_gyo) {
                        // Upward drag: same row arithmetic as vertical inertia, but it snaps at
                        // the fixed DRAG_HOSEI_SPD.
                        drag_btn_idx[drag_id] += wk2  * -1 / wk_height * wk_retu;
                        if (drag_btn_idx[drag_id] > wk_all_num - wk_retu * wk_gyo) {
                            drag_btn_idx[drag_id] = wk_all_num - wk_retu * wk_gyo;
                        }
                        else {
                            drag_btn_idx[drag_id] += wk_retu;
                            wk2             = wk_height + wk2  % wk_height;
                            drag_btn_hosei_addy[drag_id] = - DRAG_HOSEI_SPD;
                            drag_btn_hoseiy[drag_id]     = wk2  % wk_height;
                            dist_y                = drag_btn_hoseiy[drag_id];
                            btn_jump_flg            = 1;
                        }
                    }
                    else if (wk2 > 0 && drag_btn_idx[drag_id] > 0) {
                        // Downward drag: steps back one extra row and turns the remainder
                        // negative, as in the inertia case.
                        drag_btn_idx[drag_id] += wk2  * -1 / wk_height * wk_retu - wk_retu;
                        wk2 = wk2  % wk_height - wk_height;
                        if (drag_btn_idx[drag_id] < 0) {
                            drag_btn_idx[drag_id] = 0;
                        }
                        else {
                            drag_btn_hosei_addy[drag_id] = DRAG_HOSEI_SPD;
                            drag_btn_hoseiy[drag_id] = wk2 % wk_height;
                            dist_y = drag_btn_hoseiy[drag_id];
                            btn_jump_flg = 1;
                        }
                    }
                }
            }
            // フリック
            else if (key >= 2 && key <= KEY_DIR_3) {
                // フリックモード中
                btn_jump_flg = 3;
            }
            // ドラッグを離した瞬間
            else if (key == 1) {
                // ドラッグを離した瞬間
                btn_jump_flg = 2;
            }
            // 決定
            else if (key == KEY_DIR_4) {
                // Only the confirm key yields a result. The check at the top has already rejected
                // an index that would run past the list.
                ret_val = scr_key_idx;
            }
        }
        // 位置補正
        if (s_flg != 0) {
            // Leftover offset from interrupted inertia or snapping is split into whole steps added
            // to the index. The remainder is passed, negated, to drag_ctrl_start_pos_set. Example:
            // width 100, add_x -230 adds 2 to the index and passes 30.
            wk = add_x;
            wk2 = add_y;
            btn_jump_flg = 1;

            // 左ボタンだったら左ボタン移動に補正する
            if (drag_btn_mode[drag_id] == 0) {
                drag_btn_idx[drag_id] += wk   * -1 / wk_width;
                dist_x         = wk   % wk_width;
                drag_ctrl_start_pos_set(drag_id, -dist_x, 0);
            }

            // 上ボタンだったら上ボタン移動に補正する
            else {
                drag_btn_idx[drag_id] += wk2  * -1 / wk_height * wk_retu;
                dist_y         = wk2  % wk_height;
                drag_ctrl_start_pos_set(drag_id, 0, -dist_y);
            }
            // The stored state is replaced by drag_mode for this drag_id, not by the key read this
            // call.
            drag_btn_stat[drag_id] = drag_mode[drag_id];
        }
        // 移動したものがあればテキストボックスの座標をずらす
        if (btn_jump_flg != 0) {
            // The unwrapped distances are kept so that, on release at a list end, drag_start can
            // be shifted by the movement being discarded.
            wk   = dist_x;
            wk2 = dist_y;

            // 左ボタンだったら左ボタン移動に補正する
            if (drag_btn_mode[drag_id] == 0) {
                // 左移動
                if (dist_x < 0) {
                    // A live leftward offset is drawn as whole items skipped plus a partial shift.
                    // Example: width 100, dist_x -230 gives add_idx 2 and dist_x -30.
                    add_idx = dist_x   * -1 / wk_width;
                    dist_x %= wk_width;

                    // 最終ページだったら終了
                    if (drag_btn_idx[drag_id] + add_idx >=
                                               wk_all_num - wk_gyo) {
                        // Reaching the last start index pins the list there with no offset and
                        // kills any inertia.
                        dist_x = 0;
                        drag_btn_idx[drag_id] = wk_all_num - wk_gyo;
                        add_idx              = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (btn_jump_flg == 2) {
                            drag_start_x[drag_id] = wk   + drag_start_x[drag_id];
                            drag_start_y[drag_id] = wk2 + drag_start_y[drag_id];
                        }
                    }
                }
                // 右移動
                else if (dist_x > 0) {
                    // A rightward offset is expressed as one extra item back plus a negative
                    // shift. Example: width 100, dist_x 230 gives add_idx -3 and dist_x 30 - 100 =
                    // -70, which draws the same as moving right by 230.
                    add_idx = dist_x   * -1 / wk_width - 1;
                    dist_x %= wk_width;
                    dist_x -= wk_width;

                    // 先頭ページだったら終了
                    if (drag_btn_idx[drag_id] + add_idx < 0) {
                        // Going before the first item pins the list at index 0 with no offset and
                        // kills any inertia.
                        dist_x = 0;
                        drag_btn_idx[drag_id] = 0;
                        add_idx = 0;
                        drag_btn_addx[drag_id] = 0;
                        drag_btn_spdx[drag_id] = 0;
                        if (btn_jump_flg == 2) {
                            drag_start_x[drag_id] = wk   + drag_start_x[drag_id];
                            drag_start_y[drag_id] = wk2 + drag_start_y[drag_id];
                        }
                    }
                }

                // 菱形キーだったら入力方向に移動させる
                if (key >= 10
                    && key <= KEY_DIR_SC_DN) {
                    // Keys 10 to KEY_DIR_SC_DN start leftward inertia. The speed is KEY_DIR_6 plus
                    // 10 per key step above 10, scaled by 65535. It is seeded with the current
                    // distance so the scroll continues from the drawn position.
                    drag_btn_spdx[drag_id] = -(KEY_DIR_6 + (key-10) * 10) * 65535;
                    drag_btn_addx[drag_id] = wk  ;
                }
                else if (key >= 2 && key <= 5) {
                    // Keys 2 to 5 start rightward inertia with the same speed rule, counted from
                    // key 2.
                    drag_btn_spdx[drag_id] = (KEY_DIR_6 + (key-2) * 10) * 65535;
                    drag_btn_addx[drag_id] = wk  ;
                }
            }
            // 上ボタンだったら上ボタン移動に補正する
            else {
                // 上移動
                if (dist_y < 0) {
                    // Upward movement skips one row of wk_retu items per full wk_height.
                    add_idx = dist_y   * -1 / wk_height * wk_retu;
                    dist_y %= wk_height;

                    // The item count is rounded up to a whole row before taking the last start
                    // index. Example: 7 items with wk_retu 3 gives 9, so the limit is 9 -
                    // 3*wk_gyo.
                    allow_max_y = (wk_all_num + (wk_retu - 1)) / wk_retu * wk_retu;
                    if (drag_btn_idx[drag_id] + add_idx >=
                                                allow_max_y - wk_retu * wk_gyo) {
                        // Reaching the last row start pins the list there with no offset and kills
                        // vertical inertia.
                        dist_y = 0;
                        drag_btn_idx[drag_id] = allow_max_y - wk_retu * wk_gyo;
                        add_idx = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (btn_jump_flg == 2) {
                            drag_start_x[drag_id] = wk   + drag_start_x[drag_id];
                            drag_start_y[drag_id] = wk2 + drag_start_y[drag_id];
                        }
                    }
                }
                // 下移動
                else if (dist_y > 0) {
                    // Downward movement steps back one extra row and leaves a negative partial
                    // shift, mirroring the horizontal rightward case.
                    add_idx = dist_y   * -1 / wk_height * wk_retu - wk_retu;
                    dist_y %= wk_height;
                    dist_y -= wk_height;

                    // Going before the first row pins the list at index 0 with no offset and kills
                    // vertical inertia.
                    if (drag_btn_idx[drag_id] + add_idx < 0) {
                        dist_y = 0;
                        drag_btn_idx[drag_id] = 0;
                        add_idx = 0;
                        drag_btn_addy[drag_id] = 0;
                        drag_btn_spdy[drag_id] = 0;
                        if (btn_jump_flg == 2) {
                            drag_start_x[drag_id] = wk   + drag_start_x[drag_id];
                            drag_start_y[drag_id] = wk2 + drag_start_y[drag_id];
                        }
                    }
                }

                // 菱形キーだったら入力方向に移動させる
                if (key >= 6 && key <= 9) {
                    // Keys 6 to 9 start upward (negative) inertia, with speed KEY_DIR_6 plus 10
                    // per key step, scaled by 65535.
                    drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (key-6) * 10) * 65535;
                    drag_btn_addy[drag_id] = wk2;
                }
                else if (key >= 14 && key <= KEY_DIR_3) {
                    // Keys 14 to KEY_DIR_3 start downward (positive) inertia under the same speed
                    // rule.
                    drag_btn_spdy[drag_id] = (KEY_DIR_6 + (key-14) * 10) * 65535;
                    drag_btn_addy[drag_id] = wk2;
                }
            }
        }

        // スタート位置移動
        list_start = drag_btn_idx[drag_id];

        // テキストボックスをずらしてたらドラッグの位置に表示が引っ張られる
        if (dist_x == 0 && dist_y == 0) {
            // 手前に移動してたら
            if (list_idx < list_start + add_idx) {
                // Once the list sits on whole items, a cursor before the visible window moves to
                // the window's first row and keeps its column. Example: start 6, wk_retu 2,
                // list_idx 3 becomes 6 + 1 = 7.
                list_idx = list_start + add_idx + list_idx % wk_retu;
            }
            // 下に移動してたら
            else if (list_idx >= list_start + add_idx + wk_gyo * wk_retu) {
                // A cursor past the window end moves back by whole rows until it is inside.
                // Example: start 0, wk_gyo 3, wk_retu 2, so the end is 6; list_idx 9 becomes 9 -
                // ((3/2)+1)*2 = 5.
                list_idx = list_idx - ((list_idx - (list_start + add_idx + wk_gyo * wk_retu))/wk_retu+1) * wk_retu;
            }
        }

        // These three values are what drag_button_draw_ctrl reads to place the list this frame.
        drag_btn_add_idx[drag_id] = add_idx;
        drag_btn_add_posx[drag_id] = dist_x;
        drag_btn_add_posy[drag_id] = dist_y;

        // The result is -1 unless the confirm branch ran.
        return ret_val;
    }

    /* ==========================================================================
     * ===
     * === drag_button_draw_ctrl 関数
     * === ドラッグ UI 描画コントロール
     * ===
     * === 戻り値
     * === 0 ・・・ 移動していない場合
     * === 1 ・・・ 移動している場合
     * ==========================================================================   */
    private int drag_button_draw_ctrl(  int drag_id,
                                        ref int x,
                                        ref int y,
                                        ref int list_start) {

        int wk, add_idx;
        int move_flag = 0;
        int wk_xw;
        int wk_wh;
        int all_num;
        int retu;
        int gyo;
        gameSystem.GameLib gl = gameLibWork;

        // A drag_id that was never set up always reports no movement and leaves x, y and
        // list_start unchanged.
        if (drag_set_flg[drag_id] == 0) {
            return 0;
        }

        all_num = drag_btn_list_all_num[drag_id];
        retu    = drag_btn_retu[drag_id];
        gyo     = drag_btn_gyo[drag_id];

        add_idx = drag_btn_idx[drag_id];
        add_idx += drag_btn_add_idx[drag_id];
        if (drag_btn_mode[drag_id] == 0) {
            wk      = gyo;
            if (drag_btn_add_posx[drag_id] != 0
                || drag_btn_add_posy[drag_id] != 0
                || drag_btn_hoseix[drag_id] != 0
                || drag_btn_hoseiy[drag_id] != 0
                || drag_btn_spdx[drag_id] != 0
                || drag_btn_spdy[drag_id] != 0
                ) {
                wk++;
            }
        }
        else {
            wk      = gyo * retu;
            if (drag_btn_add_posx[drag_id] != 0
                || drag_btn_add_posy[drag_id] != 0
                || drag_btn_hoseix[drag_id] != 0
                || drag_btn_hoseiy[drag_id] != 0
                || drag_btn_spdx[drag_id] != 0
                || drag_btn_spdy[drag_id] != 0
                ) {
                wk += retu;
            }
        }
        wk_xw = wk_wh = 0;
        // A pixel offset is applied when the state is 1 or when inertia or snapping is active.
        // Only the axis matching drag_btn_mode gets the offset.
        if (drag_btn_stat[drag_id] == 1 ||
                 drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ||
                 drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
            if (drag_btn_mode[drag_id] == 0) {
                wk_xw = drag_btn_add_posx[drag_id];
            }
            else {
                wk_wh = drag_btn_add_posy[drag_id];
            }
            move_flag = 1;
        }

        // While moving, the caller's coordinates are shifted by the offset and list_start points
        // at the first item drawn. Example: index 4, add_idx -3 and add_posx -70 draw from item 1,
        // shifted 70 pixels left.
        if (move_flag != 0 || drag_btn_stat[drag_id] == 1) {
            x = x + wk_xw;
            y = y + wk_wh;
            list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
            return 1;
        }

        return 0;
    }

    /* ==========================================================================
     * ===
     * === dram_roll_init 関数
     * === ドラッグ UI の初期化
     * ===
     * === 戻り値
     * === なし
     * ==========================================================================   */
    private void dram_roll_init( int drag_id,
                                 int mode,
                                 int dram_width,
                                 int dram_height,
                                 short[] dram_list,
                                 string[] dram_str_list,
                                 short[] dram_icon_list,
                                 int width,
                                 int height,
                                 int list_all_num,
                                 int dsp_max,
                                 int idx,
                                 int select_idx) {

        int wk, i;
        // The original count is kept because padding below changes list_all_num. The single-entry
        // flag at the end depends on it.
        int org_all_num   = list_all_num;

        // データ数が少ない時は水増し
        if (list_all_num <= dsp_max) {
            // A short list is extended in place by appending copies of its original entries until
            // the count exceeds dsp_max. Example: 2 entries with dsp_max 5 grow to 4, then 6. The
            // caller's arrays need room for the extra entries, and list_all_num must be positive
            // for the loop to end.
            wk = list_all_num;
            while (list_all_num <= dsp_max) {
                for (i = 0; i < wk; i++) {
                    dram_list[i + list_all_num] = dram_list[i];
                    if (dram_str_list != null) {
                        dram_str_list[i + list_all_num] = dram_str_list[i];
                    }
                    if (dram_icon_list != null) {
                        dram_icon_list[i + list_all_num] = dram_icon_list[i];
                    }
                }
                list_all_num += (short)wk;
            }
        }

        // The drum is set up as a single column (wk_retu 1), with dsp_max visible rows and the
        // padded count as its length.
        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;
        drag_btn_height[drag_id] = height;
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = 1;
        drag_btn_gyo[drag_id] = dsp_max;
        // A negative start index counts back from the end of the padded list. Example: -1 with 6
        // entries gives 5.
        if (idx < 0) {
            idx += list_all_num;
        }
        // All scroll, inertia, snap and offset state starts at zero, so the first drag_button_ctrl
        // call sees a list at rest.
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
        drag_btn_select_idx[drag_id] = select_idx;
        drag_btn_select_roll_cnt[drag_id] = 0;
        // The lists are stored by reference, so padding done above and later edits by the caller
        // are what gets drawn.
        dram_roll_list[drag_id] = dram_list;
        dram_roll_str_list[drag_id] = dram_str_list;
        dram_roll_icon_list[drag_id] = dram_icon_list;
        dram_roll_width[drag_id] = dram_width;
        dram_roll_height[drag_id] = dram_height;
        dram_roll_move_flg[drag_id] = 0;
        if (org_all_num == 1) {
            dram_roll_move_flg[drag_id] = 1;
        }
    }

    /// <summary>
    /// Registers the touch area for a drum set up by dram_roll_init, passing the stored drum and
    /// button sizes on to drag_area_set_sub.
    /// </summary>
    public void dram_area_set(int drag_id,
                              int x,
                              int y,
                              int x2,
                              int y2,
                              int wh2,
                              int ht2) {
        // Buttons are centred horizontally, and the top row is placed so the middle of wk_gyo rows
        // lands at the drum centre. Example: drum height 300, button height 50 and 5 rows give 150
        // - 25 - 100 = 25.
        drag_area_set_sub(drag_id,
                          x,
                          y,
                          dram_roll_width[drag_id],
                          dram_roll_height[drag_id],
                          x2,
                          y2,
                          wh2,
                          ht2,
                          (dram_roll_width[drag_id]-drag_btn_width[drag_id]) / 2,
                          dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2
                          - drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2),
                          drag_btn_gyo[drag_id],
                          1,
                          drag_btn_width[drag_id],
                          drag_btn_height[drag_id],
                          0,
                          drag_btn_height[drag_id]);
    }
}
