/*
 * Drives per-frame grid movement for characters: gchr_think is the per-frame update for one
 * character, gchr_move starts a step in a direction with hit and push checks, and gchr_move_add
 * walks the position toward the stored target. gchr_think first finishes anything still in
 * progress, such as walking to gchr_object_x/y, hops, spins, blinking, z offsets and the fades run
 * by move_char_exec. Only when nothing is pending does it read the next entry of the character's
 * move script (the move_* arrays at move_pos_idx) and load its target, facing, flags, effects,
 * sounds and timers. All state is shared on GameLib and indexed by character number, so gchr_move
 * sets a target that gchr_think and gchr_move_add consume on later frames. Pushing links the three
 * through app.pshChr: gchr_move sets it, gchr_move_add holds the pushed character back one frame,
 * and gchr_think clears it and may start an event on arrival.
 */
using System;

public partial class gameSystem
{

    /// <summary>
    /// Returns the gchr_move_add result when pending motion was stepped (2 on arrival, 255 while
    /// still moving or while a push is held back). Returns 0 when nothing was pending, and 2 when
    /// the end of a push starts an event. cmpFlg starts at 1 so an idle character falls straight
    /// through to the script step below; any pending work clears it so the script waits.
    /// </summary>
    private int gchr_think(GameLib app, int num, int flg)
    {
        int isMoved = 0;
        int atrSizeMultiplier = 0;
        int movedCount = 0;
        short nextPosX;
        int tmp;
        int num_n;
        int atrSizeMultiplier_n;
        short nextPosX_n;
        int atr;
        int tmpChrIdx;
        int cmpFlg = 1;
        int moveChrIdx;

        // -1 means the character has no move script; every script access below is guarded on that.
        moveChrIdx = move_chr_chk(app, num);

        // The previous position is recorded before any step this frame, so it can be compared with
        // the new one.
        app.gchr_bef_x[num] = app.gchr_x[num];
        app.gchr_bef_y[num] = app.gchr_y[num];

        isMoved = 0;
        atrSizeMultiplier = 1;//?
        if (app.gchr_move_type[num] == 9) {
            atrSizeMultiplier = 2;//?
        }

        tmp = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
        // Any unfinished work keeps the character in this block: not yet at its target, a hop
        // encoded in gchr_old_z, blinking, rotation, spin, a running fade, or a pending z offset.
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || move_char_exec_chk(app, moveChrIdx, num) != 0 || app.gchr_add_z[num] != 0) {

            cmpFlg = 0;

            // Steps x and y toward the target; isMoved becomes 2 on arrival or 255 otherwise.
            isMoved = gchr_move_add(app, num);

            app.gchr_stp_cnt[num] = 0;
            // When the player actually moved and all the listed settings and the select-direction
            // trigger hold, jidou_muki is reset to -1.
            if (num == app.plyIdx && isMoved != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.sys_save[KEY_DIR_14] > 1 && (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                app.jidou_muki = -1;
            }

            // The pushed character reached its destination this frame; cmpFlg is set so the push
            // is finished in the block below during this same call.
            if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]) {
                if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6) {
                    sai_change_set(app, num);
                }
                sp_chr_hensu_set(app, num);
                cmpFlg = 1;
            }
            // Blinking: gchr_add_pru alternates between 3 and 0 each frame, and the counter drops
            // only on frames where it was 0. A count of 2 starting at 3 runs 3, 0, 3, 0 over four
            // frames and ends at 0. Flag bit 4096 freezes it.
            if (app.gchr_add_pru_cnt[num] != 0) {
                if ((app.gchr_flg[num] & 4096) == 0) {
                    if (app.gchr_add_pru[num] == 0) {
                        app.gchr_add_pru_cnt[num]--;
                        if (app.gchr_add_pru_cnt[num] == 0) {
                            app.gchr_add_pru[num] = 0;
                        }
                        else {
                            app.gchr_add_pru[num] = 3;
                        }
                    }
                    else {
                        app.gchr_add_pru[num] = 0;
                    }
                }
            }
            if (app.gchr_rot_add[num] != 0) {
                // Rotation codes 1 and 3 turn by -1 and any other nonzero code by +1; the facing
                // wraps to 0..3.
                atrSizeMultiplier_n = 1;
                if (app.gchr_rot_add[num] == 1 || app.gchr_rot_add[num] == 3) {
                    atrSizeMultiplier_n = -1;
                }
                num_n = 0;
                // With a frame delay, the counter counts up and a turn happens only when it
                // reaches the delay, so delay 3 turns once every third frame. The script presets
                // the counter to the delay so that the first turn is immediate.
                if (app.gchr_rot_add_frame[num] != 0) {
                    num_n = 1;
                    app.gchr_rot_add_frame_add[num]++;
                    if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num]) {
                        num_n = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                }
                if (num_n == 0) {
                    app.gchr_muki[num] = (sbyte) (app.gchr_muki[num] + atrSizeMultiplier_n);
                }
                app.gchr_muki[num] = (sbyte)(app.gchr_muki[num] & 3);
                // gchr_talk_flg mirrors the facing except while it is -1.
                if (app.gchr_talk_flg[num] != -1) {
                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                }
                // Codes 1 and 2 stop once the facing is back at gchr_rot_muki, one full turn from
                // where the script started them. Codes 3 and above keep turning until a script
                // entry clears them.
                if (app.gchr_muki[num] == app.gchr_rot_muki[num] && app.gchr_rot_add[num] < 3) {
                    app.gchr_rot_add[num] = 0;
                    app.gchr_rot_add_frame[num] = 0;
                }
            }
            // Spin: gchr_ang_idx 1 steps gchr_ang up and 2 steps it down, wrapping 0..3. Each wrap
            // back to 0 uses one count of gchr_ang_cnt, so a count of 2 gives two full cycles.
            if (app.gchr_ang_idx[num] != 0) {
                atrSizeMultiplier_n = 1;
                if (app.gchr_ang_idx[num] != 1) {
                    atrSizeMultiplier_n = -1;
                }
                app.gchr_ang[num] = (sbyte) (app.gchr_ang[num] + atrSizeMultiplier_n);
                app.gchr_ang[num] = (sbyte)(app.gchr_ang[num] & 3);
                if (app.gchr_ang[num] == 0) {
                    app.gchr_ang_cnt[num]--;
                    if (app.gchr_ang_cnt[num] <= 0) {
                        app.gchr_ang_idx[num] = 0;
                    }
                }
            }
            // Advances a running alpha or blend fade by one frame.
            move_char_exec(app, moveChrIdx, num);
            // Hops: gchr_old_z packs the table row and the remaining hop count as row*10+count, so
            // 23 is row 2 with 3 hops. The sign bit of gchr_flg suspends them.
            if (app.gchr_old_z[num] != 0 && (app.gchr_flg[num] & int.MinValue) == 0) {
                int jumpIdx = app.gchr_old_z[num] / 10;
                int jumpCnt = app.gchr_old_z[num] % 10;
                num_n = 0;
                // Here gchr_rot_add_frame_add cycles through 0..gchr_rot_add_frame-1, and physics
                // runs only on the frame where it was 0, so a delay of 1 updates every frame.
                if (app.gchr_rot_add_frame_add[num] == 0) {
                    num_n = 1;
                }
                app.gchr_rot_add_frame_add[num]++;
                if (app.gchr_rot_add_frame_add[num] >= app.gchr_rot_add_frame[num]) {
                    app.gchr_rot_add_frame_add[num] = 0;
                }
                if (num_n != 0) {
                    // gchr_bef_z holds the turn made during the hop: 1 turns by -1, other nonzero
                    // values by +1, and 0 makes no turn.
                    if (app.gchr_bef_z[num] != 0) {
                        atrSizeMultiplier_n = 1;
                        if (app.gchr_bef_z[num] == 1) {
                            atrSizeMultiplier_n = -1;
                        }
                        app.gchr_muki[num] = (sbyte) (app.gchr_muki[num] + atrSizeMultiplier_n);
                        app.gchr_muki[num] = (sbyte) (app.gchr_muki[num] & 3);
                    }
                    // gchr_object_z serves as vertical speed: column 1 of the table row is
                    // subtracted each step, and the speed is then added to the height.
                    app.gchr_object_z[num] -= pyon_spd_tbl[jumpIdx][1];
                    app.gchr_z[num] += app.gchr_object_z[num];
                    // On landing the height is clamped to 0 and one hop is used up. Remaining hops
                    // restart at the initial speed kept in gchr_make_z; after the last one the
                    // whole encoding becomes 0, which ends the hop block.
                    if (app.gchr_z[num] <= 0) {
                        app.gchr_z[num] = 0;
                        jumpCnt--;
                        if (jumpCnt > 0) {
                            app.gchr_object_z[num] = app.gchr_make_z[num];
                        }
                        else {
                            jumpCnt = 0;
                            jumpIdx = 0;
                            app.gchr_rot_add_frame_add[num] = 0;
                        }
                        app.gchr_old_z[num] = (int)(jumpIdx * 10 + jumpCnt);
                    }
                }
            }
            else if (app.gchr_add_z[num] != 0) {
                // A pending z offset is applied in steps of gchr_add_zspd, and the last step is
                // cut to what remains so the total is exact: 10 at speed 4 adds 4, 4, then 2.
                nextPosX_n = (short) (app.gchr_add_z[num] - app.gchr_add_zspd[num]);
                tmp = app.gchr_add_zspd[num];
                if (tmp > 0 && nextPosX_n < 0) {
                    tmp = app.gchr_add_z[num];
                    nextPosX_n = 0;
                }
                else if (tmp < 0 && nextPosX_n > 0) {
                    tmp = app.gchr_add_z[num];
                    nextPosX_n = 0;
                }
                app.gchr_z[num] += (short)tmp;
                app.gchr_add_z[num] = (short)nextPosX_n;
            }
            else if (moveChrIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0) {
                // A scripted character standing on its target with no blinking, no finite rotation
                // and no spin is released to the next script step once no fade is running.
                if (app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3) {
                    if (app.gchr_ang_idx[num] == 0) {
                        tmp = mov_yuka_ctrl_idx_get(app, num);
                        if (tmp != -1) {
                            // On a moving floor that shifts in x or y, the current script entry's
                            // position is overwritten with the character's present target.
                            if (app.mov_yuka_x[tmp] != 0 || app.mov_yuka_y[tmp] != 0) {
                                app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]] = app.gchr_object_x[num];
                                app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]] = app.gchr_object_y[num];
                            }
                        }
                        if (move_char_exec_chk(app, moveChrIdx, num) == 0) {
                            cmpFlg = 1;
                        }
                    }
                }
            }
            // Encounters are checked only when the player stands exactly on its target and not on
            // a moving floor; gchr_move makes the same check for steps that arrive at once.
            if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0) {
                encounter_chk(app);
            }
        }
        // Runs when nothing was pending, or pending work finished this frame, and flag bit 2 is
        // clear.
        if (cmpFlg != 0 && (app.gchr_flg[num] & 2) == 0) {
            // Move types 10 through KEY_DIR_SC_DN walk again through gctrl_gchr_move, one 60-unit
            // step in gchr_move_muki at gchr_spd.
            if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN) {
                gctrl_gchr_move(app, num, app.gchr_move_muki[num], (short)60, 1, (short)app.gchr_spd[num], (short)60);
            }

            // If character pushing exists.
            if (app.pshChr == num) {
                // Facing 1 is turned to 0, and the push ends here whether or not an event follows.
                if (app.gchr_muki[num] == 1) {
                    app.gchr_muki[num] = 0;
                }
                app.pshChr = -1;
                // An event character at the pushed character's destination gets scr_hensu[11] set
                // to the pushed character and scr_hensu[KEY_DIR_SC_DN] set to a code. The code
                // depends on gchr_spc and, for specials 5 and 6, on the image number.
                int eventChrIdx = chr_idx_search(app, (int) num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
                if (eventChrIdx != -1) {
                    app.scr_flg[10] = 2;
                    if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6) {
                        int imageOfs = app.gchr_image_num[num] - 88;
                        app.scr_hensu[KEY_DIR_SC_DN] = (short) (5 + imageOfs);
                    }
                    else {
                        app.scr_hensu[KEY_DIR_SC_DN] = (short)3;
                    }
                    app.scr_hensu[11] = (short)num;
                    // Returning 2 here skips the script step below for this frame.
                    if (Scr_event_go_chk(app, (short) eventChrIdx)) {
                        return 2;
                    }
                }
            }
            // -513 is ~512, so only bit 512 of the flags is cleared.
            app.gchr_flg[num] &= -513;
            // Script steps run only for scripted characters that are not standing on a moving
            // floor.
            if (moveChrIdx != -1 && mov_yuka_chk(app, num) == 0) {

                // If the wait time has remained, change.
                if (app.move_wait_time[moveChrIdx] > 0) {
                    app.move_wait_time[moveChrIdx]--;
                } else if (app.move_pos_idx[moveChrIdx] < app.move_pos_cnt[moveChrIdx]) {
                    movedCount = 0;

                    app.gchr_object_x[num] = (short) app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                    app.gchr_object_y[num] = (short) app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                    // The player's stored old position follows each scripted target.
                    if (num == app.plyIdx) {
                        app.ply_old_x = app.gchr_object_x[num];
                        app.ply_old_y = app.gchr_object_y[num];
                    }
                    // A jump entry teleports at once, so the next frame finds the character
                    // already on its target.
                    if (app.move_jmp[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_x[num] = (short) app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.gchr_y[num] = (short) app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        gctrl_play_pos_set(app, num);
                        // q_save_flg is set for a player teleport while scr_hensu[261] is 0.
                        if (num == app.plyIdx && app.scr_hensu[261] == 0) {
                            app.q_save_flg = true;
                        }
                        // If a view is tied to the character and the new position lies outside its
                        // bounds, scr_flg[KEY_DIR_SC_DN] is reset before char_view_change.
                        tmpChrIdx = v2_chr_view_chk(app, num);
                        if (tmpChrIdx != -1) {
                            if (app.v2_scr_min_x[tmpChrIdx] > app.gchr_x[num] || app.v2_scr_max_x[tmpChrIdx] < app.gchr_x[num] || app.v2_scr_min_y[tmpChrIdx] > app.gchr_y[num] || app.v2_scr_max_y[tmpChrIdx] < app.gchr_y[num]) {
                                app.scr_flg[KEY_DIR_SC_DN] = (sbyte)0;
                            }
                            char_view_change(app, num);
                            movedCount = 1;
                        }
                    }
                    // gchr_ang is overwritten again below if the entry starts a spin.
                    app.gchr_spd[num] = app.move_spd[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                    app.gchr_ang[num] = app.move_ang[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                    // Facing is left alone while flag bit 128 is set, unless gchr_flg2 bit 8 is
                    // set.
                    if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0) {
                        // Facing 127 means face the target. The angle from sub_deg_get is offset
                        // by KEY_DIR_31, split into 90-degree sectors and masked to 0..3. Nothing
                        // changes if the character already stands on the entry's position.
                        if (app.move_muki[moveChrIdx][app.move_pos_idx[moveChrIdx]] == 127) {
                            if (app.gchr_x[num] != app.move_pos_x[moveChrIdx][app.move_pos_idx[moveChrIdx]] || app.gchr_y[num] != app.move_pos_y[moveChrIdx][app.move_pos_idx[moveChrIdx]]) {
                                nextPosX = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                app.gchr_muki[num] = (sbyte)((nextPosX + KEY_DIR_31) / 90 & 3);
                                if (app.gchr_talk_flg[num] != -1) {
                                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                                }
                                gctrl_play_muki_set(app, num);
                                movedCount = 1;
                            }
                        }
                        else {
                            app.gchr_muki[num] = (sbyte)app.move_muki[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                            if (app.gchr_talk_flg[num] != -1) {
                                app.gchr_talk_flg[num] = app.gchr_muki[num];
                            }
                            gctrl_play_muki_set(app, num);
                            movedCount = 1;
                        }
                    }
                    // The entry's wait is loaded now and counted down above before the next entry
                    // is read.
                    app.move_wait_time[moveChrIdx] = app.move_wait[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                    // Entry flags are ORed in; when they include the KEY_DIR_18 bit, set_hit_atr
                    // is called with false at gchr_old_x/y.
                    if (app.move_flg_set[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_flg[num] |= app.move_flg_set[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        if ((app.move_flg_set[moveChrIdx][app.move_pos_idx[moveChrIdx]] & KEY_DIR_18) != 0) {
                            set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
                            movedCount = 1;
                        }
                    }
                    if (app.move_flg_clr[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_flg[num] &= ~app.move_flg_clr[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        movedCount = 1;
                    }

                    // A hop count starts hops. Row tmp of pyon_spd_tbl gives the initial vertical
                    // speed, which is also kept in gchr_make_z for later hops. move_pyon_rot gives
                    // the turn in gchr_bef_z, and the frame delay defaults to 1.
                    if (app.move_pyon_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_old_z[num] = app.move_pyon_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        tmp = app.gchr_old_z[num] / 10;
                        app.gchr_object_z[num] = (short) (app.gchr_make_z[num] = (short)pyon_spd_tbl[tmp][0]);
                        app.gchr_bef_z[num] = (sbyte) app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.gchr_rot_add_frame[num] = (sbyte) 1;
                        app.gchr_rot_add_frame_add[num] = (sbyte) 0;
                        if (app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                            app.gchr_rot_add_frame[num] = (sbyte)app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        }
                        movedCount = 1;
                    }
                    else if (app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        if (app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 5) {
                            app.gchr_rot_add[num] = (sbyte)app.move_pyon_rot[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        }
                        else {
                            app.gchr_rot_add[num] = (sbyte) 0;
                        }
                        // The rotation's end facing is the current one, taken from gchr_talk_flg
                        // when that is not -1, so codes 1 and 2 make one full turn and stop where
                        // they began.
                        if (app.gchr_talk_flg[num] != -1) {
                            app.gchr_rot_muki[num] = app.gchr_talk_flg[num];
                            app.gchr_muki[num] = app.gchr_talk_flg[num];
                        }
                        else {
                            app.gchr_rot_muki[num] = app.gchr_muki[num];
                        }
                        app.gchr_rot_add_frame[num] = (sbyte) 0;
                        // Presetting the counter to the delay makes the first turn happen on the
                        // next frame.
                        if (app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                            app.gchr_rot_add_frame[num] = (sbyte)app.move_pyon_rot_frame[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                            app.gchr_rot_add_frame_add[num] = app.gchr_rot_add_frame[num];
                        }
                        movedCount = 1;
                    }
                    // Draw offsets accumulate across entries rather than being replaced.
                    if (app.move_draw_ofx[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_ofs_x[num] += (short)app.move_draw_ofx[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        movedCount = 1;
                    }
                    if (app.move_draw_ofy[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_ofs_y[num] += (short)app.move_draw_ofy[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        movedCount = 1;
                    }
                    // The spin turns down (2) when the entry's angle is 3 and up (1) otherwise;
                    // gchr_ang restarts at 0.
                    if (app.move_ang_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_ang_cnt[num] = app.move_ang_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.gchr_ang_idx[num] = 1;
                        if (app.move_ang[moveChrIdx][app.move_pos_idx[moveChrIdx]] == 3) {
                            app.gchr_ang_idx[num] = 2;
                        }
                        app.gchr_ang[num] = (sbyte) 0;
                        movedCount = 1;
                    }
                    // Blinking starts with gchr_add_pru at 3 and runs for the entry's count.
                    if (app.move_pru_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_add_pru_cnt[num] = (sbyte) app.move_pru_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.gchr_add_pru[num] = (sbyte) 3;
                        movedCount = 1;
                    }
                    // Alpha -1 means no change, and a time of 0 or less sets it at once. Otherwise
                    // target and current alpha are kept shifted left by KEY_DIR_SC_UP, and the
                    // per-frame speed is their difference divided by the time; move_char_exec
                    // applies it until the target is reached. Equal values start no fade.
                    if (app.move_alpha[moveChrIdx][app.move_pos_idx[moveChrIdx]] != -1) {
                        atrSizeMultiplier_n = app.move_alpha[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        atr = app.move_alpha_time[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.move_alpha_spd[moveChrIdx] = 0;
                        if (atr <= 0) {
                            app.gchr_alpha[num] = (sbyte)atrSizeMultiplier_n;
                        } else if ((int)app.gchr_alpha[num] != atrSizeMultiplier_n) {
                            app.move_alpha_obj[moveChrIdx] = atrSizeMultiplier_n << KEY_DIR_SC_UP;
                            app.move_alpha_now[moveChrIdx] = (int)app.gchr_alpha[num] << KEY_DIR_SC_UP;
                            app.move_alpha_spd[moveChrIdx] = (app.move_alpha_obj[moveChrIdx] - app.move_alpha_now[moveChrIdx]) / atr;
                            movedCount = 1;
                        }
                    }
                    // Blend -1 means no change. Otherwise it works like alpha: the count fades
                    // from its current value to the entry's count, and move_char_exec applies the
                    // base number.
                    if (app.move_blend_add[moveChrIdx][app.move_pos_idx[moveChrIdx]] != -1) {
                        app.move_blend_add_base[moveChrIdx] = app.move_blend_add[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        atr = app.move_blend_add_time[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.move_blend_add_cnt_max[moveChrIdx] = app.move_blend_add_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]] << KEY_DIR_SC_UP;
                        app.move_blend_add_cnt_now[moveChrIdx] = 0;
                        app.move_blend_add_spd[moveChrIdx] = 0;
                        if (atr <= 0) {
                            app.gchr_blend_add_cnt[num] = (sbyte) app.move_blend_add_cnt[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                            app.gchr_blend_add_num[num] = (sbyte) app.move_blend_add[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        }
                        else {
                            app.move_blend_add_cnt_now[moveChrIdx] = app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP;
                            app.move_blend_add_spd[moveChrIdx] = (app.move_blend_add_cnt_max[moveChrIdx] - (app.gchr_blend_add_cnt[num] << KEY_DIR_SC_UP)) / atr;
                            movedCount = 1;
                        }
                    }
                    // A z entry hands its offset and speed to the z-offset stepping above.
                    if (app.move_pos_z[moveChrIdx][app.move_pos_idx[moveChrIdx]] != 0) {
                        app.gchr_add_z[num] = (short)app.move_pos_z[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        app.gchr_add_zspd[num] = (short)app.move_zspd[moveChrIdx][app.move_pos_idx[moveChrIdx]];
                        movedCount = 1;
                    }

                    // Effects are skipped while scr_flg[136] is 2. Byte 0 is the effect type, and
                    // the two values passed to efe_set are built from masked bytes of the entry
                    // depending on that type. Type KEY_DIR_SC_UP or 11, for example, joins bytes 3
                    // and 6 into one value and bytes 2 and 5 into the other. cmpFlg is reused as
                    // scratch here and not read again.
                    if (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] != 0 && app.scr_flg[136] != 2) {
                        if ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 255) == KEY_DIR_3) {
                            atr = (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][6] & 255) << KEY_DIR_2 | (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][5] & 255) << 8 | app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][3] & 255;
                            cmpFlg = app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][2] & 255;
                        }
                        else if ((app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 255) == KEY_DIR_SC_UP || (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 255) == 11) {
                            atr = app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][3] & 255 | (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][6] & 255) << 8;
                            cmpFlg = app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][2] & 255 | (app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][5] & 255) << 8;
                        }
                        else {
                            atr = app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][3] & 255;
                            cmpFlg = app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][2] & 255;
                        }
                        efe_set(app, app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 255, app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][1] & 255, cmpFlg, atr, app.move_efe_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][4] & 255);
                    }

                    // 99 in the first sound byte means no sound.
                    if (app.move_snd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] != 99) {
                        scr_snd_req(app, app.move_snd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][0] & 255, app.move_snd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][1] & 255);
                    }
                    atr = 0;
                    // Both loops run once and use only slot 0; -1 in a slot means nothing to set.
                    for (; atr < 1; atr++) {
                        if (app.move_fset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][0] != -1) {
                            scr_flg_set(app, app.move_fset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][0], app.move_fset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][1]);
                        }
                        if (app.move_hset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][0] != -1) {
                            scr_hensu_set(app, app.move_hset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][0], app.move_hset_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][1]);
                        }
                    }

                    atr = 0;
                    for (; atr < 1; atr++) {
                        // Command 86 is the only one acted on; its parameter goes to vib_time_set.
                        short cmdCode = app.move_cmd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][0];
                        if (cmdCode != 86) {
                            continue;
                        }
                        vib_time_set(app, (int) app.move_cmd_para[moveChrIdx][app.move_pos_idx[moveChrIdx]][atr][1]);
                    }
                    // The index moves past the applied entry before the end-of-script check.
                    app.move_pos_idx[moveChrIdx]++;
                    // A non-looping script is dropped right after its last entry only when that
                    // entry started nothing, set no wait and left the character on its target.
                    // Otherwise the drop happens on a later frame through the final else branch.
                    if (movedCount == 0 && app.move_lop_flg[moveChrIdx] == 0 && app.move_wait_time[moveChrIdx] == 0 && app.move_pos_idx[moveChrIdx] >= app.move_pos_cnt[moveChrIdx] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num]) {
                        move_chr_kill(app, num);
                    }
                }
                else if (app.move_lop_flg[moveChrIdx] != 0) {
                    app.move_pos_idx[moveChrIdx] = (short) 0;
                }
                else {
                    move_chr_kill(app, num);
                }
            }
        }
        // isMoved stays 0 when no step was taken this frame.
        return isMoved;
    }


    /// <summary>
    /// Returns 1 while an alpha or blend fade is running for the script, and 0 otherwise or when
    /// there is no script. gchr_think uses it both to keep the character busy and to hold back the
    /// next script step.
    /// </summary>
    private int move_char_exec_chk(GameLib app, int moveChrIdx, int num)
    {
        int ret = 0;
        if (moveChrIdx != -1) {
            if (app.move_alpha_spd[moveChrIdx] != 0) {
                ret = 1;
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0) {
                ret = 1;
            }
        }
        return ret;
    }

    /// <summary>
    /// Advances one fade per frame, alpha before blend, so a running alpha fade keeps blend waiting
    /// until it finishes. Each fade adds its speed to a value kept scaled up, clamps at the target
    /// once it reaches or passes it in the direction of travel, and stops by zeroing the speed.
    /// </summary>
    private void move_char_exec(GameLib app, int moveChrIdx, int num)
    {
        if (moveChrIdx != -1) {
            if (app.move_alpha_spd[moveChrIdx] != 0) {
                app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
                if (app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx] || app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]) {
                    app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
                    app.move_alpha_spd[moveChrIdx] = 0;
                }
                // Dividing by 4096 and casting truncates toward zero to give the shown alpha.
                app.gchr_alpha[num] = (sbyte) ((float) app.move_alpha_now[moveChrIdx] / 4096f);
            } else if (app.move_blend_add_spd[moveChrIdx] != 0) {
                app.move_blend_add_cnt_now[moveChrIdx] += (int) app.move_blend_add_spd[moveChrIdx];
                if (app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx] || app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]) {
                    app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                    app.move_blend_add_spd[moveChrIdx] = 0;
                }
                app.gchr_blend_add_cnt[num] = (sbyte) ((float) app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
                app.gchr_blend_add_num[num] = (sbyte) app.move_blend_add_base[moveChrIdx];
            }
        }
    }

    /// <summary>
    /// Starts one step of movesize units for character num in direction code at the given speed. A
    /// negative code reuses the last direction, and -2 also zeroes size and speed so only the
    /// facing is refreshed; codes with the KEY_DIR_2 bit set likewise skip the step. Codes 0..3 go
    /// +x, -y, -x and +y, while 4..7 are diagonals whose facing collapses to 0 or 2. The step is
    /// committed only if the hit checks allow it; otherwise the stop counter grows, and for the
    /// player a push may start instead.
    /// </summary>
    private void gchr_move(GameLib app, int num, SByte code, short movesize, int flg, int speed, int chrSiz)
    {
		int atr = 0;
		int muki_atr = 0;
		short nextX;
		short nextY;
		short chrMoveX;
        short chrMoveY;
		short atrSizeMultiplierY;
		SByte nextMuki;
		int moveCode = 0;
        int moveDiffX = 0;
        int moveDiffY = 0;

        if (code < 0) {
			if (code == -2) {
				movesize = 0;
				speed = 0;
			}
			code = (SByte) app.gchr_old_move[num];
		}
		// Speed is stored before any check, so it stays even when the step is refused.
		app.gchr_spd[num] = (short)speed;
		nextX = app.gchr_x[num];
		nextY = app.gchr_y[num];
		if ((code & KEY_DIR_2) == 0) {
            moveCode = code & KEY_DIR_1;
			switch(code & 15) {
			case 0:
				nextX = (short)(nextX + movesize);
				chrMoveX = (short)(nextX + movesize);
				moveDiffX = movesize;
				break;
			case 1:
				nextY = (short)(nextY - movesize);
				chrMoveY = nextY;
				moveDiffY = -movesize;
                break;
			case 2:
				nextX = (short)(nextX - movesize);
				chrMoveX = nextX;
				moveDiffX = -movesize;
                break;
			case 3:
				nextY = (short)(nextY + movesize);
				chrMoveY = (short)(nextY + movesize);
				moveDiffY = movesize;
				break;
			case 4:
				nextX = (short)(nextX + movesize);
				nextY = (short)(nextY - movesize);
				code = 0;
				atrSizeMultiplierY = -1;
                break;
			case 5:
				nextX = (short)(nextX - movesize);
				nextY = (short)(nextY - movesize);
				code = 2;
				atrSizeMultiplierY = -1;
                break;
			case 6:
				nextX = (short)(nextX - movesize);
				nextY = (short)(nextY + movesize);
				code = 2;
				atrSizeMultiplierY = 1;
                break;
			case 7:
				nextX = (short)(nextX + movesize);
				nextY = (short)(nextY + movesize);
				code = 0;
				atrSizeMultiplierY = 1;
                break;
			}
		}

		// The move direction is always recorded; the facing follows it unless flag bit 128 is set.
		app.gchr_move_muki[num] = (SByte) (code & 15);
		if ((app.gchr_flg[num] & 128) == 0) {
			app.gchr_muki[num] = (SByte) (code & 15);
		}
        nextMuki = app.gchr_muki[num];
        if ((app.gchr_flg[num] & 3072) != 0) {
			nextMuki = app.gchr_move_muki[num];
		}
		if ((code & KEY_DIR_2) == 0 && speed != 0) {
			code &= KEY_DIR_1;

			// Characters given chrSiz above 1 skip the hit checks, leaving atr and muki_atr at 0
			// so neither blocks the step.
			if (chrSiz > 1) {
			} else {
				chrMoveY = nextY;
				chrMoveX = nextX;
				if (app.gchr_move_muki[num] == 0) {
					chrMoveX = (short)(nextX + movesize);
				} else if (app.gchr_move_muki[num] == 3) {
					chrMoveY = (short)(nextY + movesize);
				}
				// atr is the destination cell's attribute, and muki_atr is what get_muki_atr
				// derives from it for this direction.
				atr = hit_chk(app, nextX, nextY, 0, 0);
				muki_atr = get_muki_atr(app, atr, (int) app.gchr_move_muki[num]);

				// While scr_flg[KEY_DIR_23] or scr_flg[82] is set, the player's passage is decided
				// by hit_chk2 instead. In mode 1 or with 82 set, the cell must hold no character
				// other than types 2, 11 and KEY_DIR_SC_UP, and its hit_chk2 value must lie in
				// KEY_DIR_ASTER..136. In the other mode only a value of 60 blocks. 85 is used as
				// the blocked value.
				if (num == app.plyIdx) {
					if (app.scr_flg[KEY_DIR_23] != 0 || app.scr_flg[82] != 0) {
						if (app.scr_flg[KEY_DIR_23] == 1 || app.scr_flg[82] != 0) {
							int tgtIdx = chr_idx_search(app, app.plyIdx, (short) nextX, (short) nextY, 0);
							if (tgtIdx == -1 || app.gchr_char_type[tgtIdx] == 2 || app.gchr_char_type[tgtIdx] == 11 || app.gchr_char_type[tgtIdx] == KEY_DIR_SC_UP) {
								int hitAtr = hit_chk2(app, nextX, nextY, 0, 0);
								if (hitAtr >= KEY_DIR_ASTER && hitAtr <= 136) {
									atr = 0;
									muki_atr = 0;
								} else {
									atr = 85;
								}
							} else {
								atr = 85;
							}
						} else {
							atr = hit_chk2(app, nextX, nextY, 0, 0);
							if (atr >= 60 && atr <= 60) {
								atr = 85;
							} else {
								atr = muki_atr = 0;
							}
						}
					}
				}

				// A type-1 character treats the destination as blocked, by ORing in 170, when the
				// search returns SYS_KEY_BUTTON_ON or finds a type 2 or KEY_DIR_SC_UP character
				// there.
				if (app.gchr_char_type[num] == 1 && (atr & 170) == 0) {
					int hitIdx = chr_idx_search(app, num, (short) nextX, (short) nextY, 0);
					if (hitIdx == SYS_KEY_BUTTON_ON || hitIdx != -1 && (app.gchr_char_type[hitIdx] == 2 || app.gchr_char_type[hitIdx] == KEY_DIR_SC_UP)) {
						atr |= 170;
					}
				}
			}
			// Directional blocking is ignored when flg is 2 and for types 2, 9, 11 and
			// KEY_DIR_SC_UP. The 85 bits of atr then still block unless flag bit 262144 is set.
			if ((muki_atr & 10) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_SC_UP) {
				if ((atr & 85) == 0 || (app.gchr_flg[num] & 262144) != 0) {
					// An attribute equal to SYS_KEY_BUTTON_ON refuses the step without touching
					// the stop counter.
					if (atr == SYS_KEY_BUTTON_ON) {
						return;
					}
					if (num == app.plyIdx) {
						app.player_walk_end_flg |= 2;
					}
					// On commit, the direction is remembered for later negative codes, the target
					// is set, the destination cell is marked for types other than 2, 11 and
					// KEY_DIR_SC_UP, and the first step is taken at once.
					app.gchr_old_move[num] = code;
					app.gchr_object_x[num] = (short) nextX;
					app.gchr_object_y[num] = (short) nextY;
					if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_SC_UP) {
						set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
					}
					gchr_move_add(app, num);
					if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, app.plyIdx) == 0) {
						encounter_chk(app);
					}
				} else {
					// When blocked, gchr_stp_cnt counts refused steps up to 80. For the player the
					// key is cleared, and an active warp walk is set to 1 and flagged as ended.
					if (app.gchr_stp_cnt[num] < 80) {
						app.gchr_stp_cnt[num]++;
					}
					if (num == app.plyIdx) {
						app.movKey = 0;
						if (app.worpWalk != 0) {
							app.worpWalk = 1;
							app.player_walk_end_flg |= 4;
						}
					}
				}
			} else if (app.gchr_hp[num] > 0) {
				if (app.gchr_stp_cnt[num] < 80) {
					app.gchr_stp_cnt[num]++;
				}
				if (num == app.plyIdx) {
					app.movKey = 0;
					int talkIdx = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
					// Nothing happens while player flags 192 are set, and a living type-1
					// character stops the player outright.
					if (talkIdx != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0) {
						if (app.gchr_char_type[talkIdx] == 1 && app.gchr_hp[talkIdx] > 0) {
							return;
						}
						// A type-4 character with nonzero facing within 60 units (x plus y
						// distance) is pushed one 60-unit cell in the move direction if hit_chk
						// finds its destination clear. Player and pushed character both get new
						// targets and their cells are marked. The pushed character moves at
						// 60/cel_move_cnt per frame, and its gchr_think_cnt of 1 makes
						// gchr_move_add hold it back one frame.
						if (app.gchr_char_type[talkIdx] == 4 && app.gchr_muki[talkIdx] != 0) {
							int distX = app.gchr_x[talkIdx] - app.gchr_x[app.plyIdx];
							if (distX < 0) {
								distX *= -1;
							}
							int distY = app.gchr_y[talkIdx] - app.gchr_y[app.plyIdx];
							if (distY < 0) {
								distY *= -1;
							}
							distX += distY;
							if (distX <= 60) {
								short plyPosX = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], code, 60);
								short plyPosY = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], code, 60);
								nextX = muki_pos_get(app, 0, app.gchr_x[talkIdx], code, 60);
								nextY = muki_pos_get(app, 1, app.gchr_y[talkIdx], code, 60);
								atr = hit_chk(app, nextX, nextY, 0, 0);
								if (atr == 0) {
									app.player_walk_end_flg |= 2;
									app.gchr_old_move[num] = code;
									app.gchr_object_x[num] = plyPosX;
									app.gchr_object_y[num] = plyPosY;
									set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
									app.gchr_think_cnt[num] = 1;
									app.pshChr = talkIdx;
									app.gchr_think_cnt[app.pshChr] = 1;
									app.gchr_spd[app.pshChr] = (short) (60 / cel_move_cnt);
									app.gchr_ang[app.pshChr] = 0;
									app.gchr_old_move[app.pshChr] = code;
									app.gchr_object_x[app.pshChr] = (short) nextX;
									app.gchr_object_y[app.pshChr] = (short) nextY;
									set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
								}
							}
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Steps character num toward gchr_object_x/y by at most gchr_spd on each axis and returns 2 on
    /// arrival or 255 otherwise. The axes are clamped separately, so a diagonal moves gchr_spd on
    /// both. From x 0 to a target of 50 at speed 8, the steps reach 8, 16 and so on up to 48, then
    /// 50 on the seventh call.
    /// </summary>
    private int gchr_move_add(GameLib app, int num)
    {
        int result = 2;
        // A pushed character with gchr_think_cnt left waits one call per count and reports 255 as
        // still moving.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0) {
        	app.gchr_think_cnt[num]--;
        	return 255;
        } else {
			short nextPosX;
			short nextPosY;
			// Each axis distance is taken as a magnitude, clamped to the speed, and then given its
			// sign back.
			short nextPosX_n = nextPosX = (short) (app.gchr_object_x[num] - app.gchr_x[num]);
			short nextPosY_n = nextPosY = (short) (app.gchr_object_y[num] - app.gchr_y[num]);
			if (nextPosX_n < 0) {
				nextPosX_n *= -1;
        	}
			if (nextPosY_n < 0) {
				nextPosY_n *= -1;
        	}
			if (nextPosX_n > app.gchr_spd[num]) {
				nextPosX_n = app.gchr_spd[num];
        	}
			if (nextPosY_n > app.gchr_spd[num]) {
				nextPosY_n = app.gchr_spd[num];
        	}
			if (nextPosX < 0) {
				nextPosX_n *= -1;
        	}
			if (nextPosY < 0) {
				nextPosY_n *= -1;
        	}
        	app.gchr_x[num] += nextPosX_n;
			app.gchr_y[num] += nextPosY_n;

			// The drawn position is updated after every step.
			gctrl_play_pos_set(app, num);
			if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) {
				result = 255;
			}
			// When the player arrives, bit 4 of player_walk_end_flg is set.
			if (result == 2) {
			    if (num == app.plyIdx) {
			        app.player_walk_end_flg |= 4;
			    }
			}
			return result;
		}
	}
}
