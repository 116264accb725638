/*
 * Moves one game character per call. gctrl_gchr_move turns a direction code, a move size and a
 * speed into a target position on the movement grid. It runs wall, slide, occupant and push
 * checks, then either stores the target in gchr_object_x/y or handles the block according to the
 * move type. gctrl_gchr_move_add then steps gchr_x/y toward that stored target: the player in
 * 16.16 fixed point through ply_fmov_x/y, other characters in whole units capped at their speed.
 * The grid step used throughout is 60 / cel_move_cnt, and a map cell is 60 units, so a target must
 * be set by the first method before the second moves toward it.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Direction codes offset the target as follows: 0 is +x, 1 is -y, 2 is -x, 3 is +y, 4 is +x-y,
    /// 5 is -x-y, 6 is -x+y and 7 is +x+y. Bit 16 set skips both the offset and the wall checks. A
    /// negative code reuses gchr_old_move[num], and -2 also zeroes size and speed. flg 4 skips the
    /// grid rounding of size and speed, flg 2 lets hard-blocked moves reach the commit test, and
    /// flg 3 commits past walls. The returned type is 0 on every path.
    /// </summary>
    private int gctrl_gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz) {
        int type = 0;
        int wallType = 0;
        int hit = 0;
        int nuruHit = 0;
        int idx = 0;
        short ox;
        short oy;
        short nx;
        short ny;
        // tmpCode keeps the full direction, diagonals included, because code is collapsed to 0 or
        // 2 for diagonals in the switch; the wall and slide checks below read tmpCode.
        sbyte tmpCode = code;
        if (num == 0) {
            this.move_time_cnter_w = this.move_time_cnter;
        }
        int matTok = 0;
        // Characters with flag 0x400 or 0x8 get their target snapped onto the step grid inside the
        // switch.
        if ((app.gchr_flg[num] & (0x400 | 0x8)) != 0) {
            matTok = 1;
        }
        if (num < 2) {
            this.player_move_flg = 1;
        }
        int chitMove = 0;
        int chkmoveInspect = 0;
        // A lock wait of -1 on either of the first two characters is restarted at 6.
        if (num < 2 && app.chr_ptn_lock_wait[num] == -1) {
            app.chr_ptn_lock_wait[num] = 6;
        }
        type = 0;
        // Reassigning code here means tmpCode must be refreshed too, or later checks would use the
        // negative value.
        if (code < 0) {
            if (code == -2) {
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
            tmpCode = code;
        }
        app.gchr_spd[num] = (short)speed;
        app.gchr_move_muki[num] = (sbyte)(code & 15);
        ox = app.gchr_x[num];
        oy = app.gchr_y[num];
        // On a touch-move cell the start is snapped down to a multiple of 30 and the move is fixed
        // at 30 units, e.g. x 47 becomes 30.
        if (touch_mov_cel_chk(app, num, 0) != 0) {
            movesize = 30;
            ox = (short)(((int)ox / 30) * 30);
            oy = (short)(((int)oy / 30) * 30);
        }
        // The cell under the character's centre: adding 30 before dividing by 60 rounds to the
        // nearest cell, so x 85 gives cell 1 and x 95 gives cell 2. hit is reused below for
        // fast-move and slide decisions.
        hit = map_hit_get(app, num, (ox + 30) / 60, (oy + 30) / 60, 0);
        app.now_worp_hit = 0;
        if (num == app.plyIdx && gctrl_ex_worp_hit_chk(app, num, ox, oy) == 0) {
            app.now_worp_hit = 1;
        }
        ny = nx = 0;
        // The slide check further down writes nuru_xw/yw; -1 marks that no slide target exists
        // yet.
        app.nuru_xw = -1;
        app.nuru_yw = -1;
        int vec = 0;
        // With no speed or no size both become 0, which also skips the wall test later because it
        // needs a nonzero speed.
        if (speed == 0 || movesize == 0) {
            movesize = 0;
            speed = 0;
        } else if (chitMove == 0 && flg != 4 && movesize == speed) {
            // Equal size and speed are rounded up to a whole number of steps, e.g. with a step of
            // 15, 20 becomes (20+14)/15*15 = 30.
            speed = movesize = (short)(((int)movesize + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
        }
        // When speed is not a multiple of the step, the move is widened to whole steps and the
        // speed is spread over a whole number of frames. With a step of 15 and speed 20: movesize
        // 30, frames (30+19)/20 = 2, speed 30/2 = 15.
        if (app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk(app, num, 0) == 0) {
            if ((int)speed % (60 / cel_move_cnt) != 0) {
                movesize = (short)(((int)speed + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                speed = (movesize + speed - 1) / speed;
                speed = movesize / speed;
            } else {
                movesize = (short)speed;
            }
        }
        if ((code & 16) == 0) {
            if (num < 2) {
                app.ply_fmov_muki[num] = code;
                // The sub player's speed override applies only when scr_hensu[4000] has both bit 2
                // and bit 128 set.
                if (num == app.ply_sub_num && (int)app.ply_spd_chg[num] != 0 && (app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0) {
                    movesize = app.ply_spd_chg[num];
                    speed = app.ply_spd_chg[num];
                }
            }
            // Each case moves the target by movesize and records the same delta in nx/ny. When
            // snapping applies, the axis moving in the positive direction rounds up and every
            // other axis rounds down, so the target lands on the grid point ahead. E.g. with a
            // step of 15, x 52 moving right becomes 60.
            switch (code) {
            case 0:
                ox = (short)(ox + movesize);
                nx = (short)(nx + movesize);
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                }
                break;
            case 1:
                oy = (short)(oy - movesize);
                ny = (short)(ny - movesize);
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                }
                break;
            case 2:
                ox = (short)(ox - movesize);
                nx = (short)(nx - movesize);
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                }
                break;
            case 3:
                oy = (short)(oy + movesize);
                ny = (short)(ny + movesize);
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                }
                break;
            case 4:
                ox = (short)(ox + movesize);
                oy = (short)(oy - movesize);
                nx = (short)(nx + movesize);
                ny = (short)(ny - movesize);
                // The facing and stored move become horizontal (0 or 2) for diagonals, while
                // tmpCode still holds 4 to 7.
                code = 0;
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                }
                break;
            case 5:
                ox = (short)(ox - movesize);
                oy = (short)(oy - movesize);
                nx = (short)(nx - movesize);
                ny = (short)(ny - movesize);
                code = 2;
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                }
                break;
            case 6:
                ox = (short)(ox - movesize);
                oy = (short)(oy + movesize);
                nx = (short)(nx - movesize);
                ny = (short)(ny + movesize);
                code = 2;
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                }
                break;
            case 7:
                ox = (short)(ox + movesize);
                oy = (short)(oy + movesize);
                nx = (short)(nx + movesize);
                ny = (short)(ny + movesize);
                if (matTok != 0 || (app.move_masu_flg == 2 && num < 2) || (chitMove != 0 && num == app.plyIdx)) {
                    ox = (short)(((int)ox + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                    oy = (short)(((int)oy + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                }
                code = 0;
                break;
            }
        }
        // A player with a speed change whose speed is off the step grid has both axes of the
        // target rounded up to the grid.
        if (num < 2 && (int)app.ply_spd_chg[num] != 0 && (int)speed % (60 / cel_move_cnt) != 0) {
            ox = (short)(((int)ox + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
            oy = (short)(((int)oy + 60 / cel_move_cnt - 1) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
        }
        if ((int)movesize != speed && (int)movesize % (60 / cel_move_cnt) != 0) {
            movesize = (short)((int)movesize / (60 / cel_move_cnt) * (60 / cel_move_cnt));
        }
        // celMov is 1 only when both target coordinates lie on the step grid.
        int celMov = 1;
        if ((int)ox % (60 / cel_move_cnt) != 0 || (int)oy % (60 / cel_move_cnt) != 0) {
            celMov = 0;
        }
        // Flag 0x80 freezes the facing direction.
        if ((app.gchr_flg[num] & 0x80) == 0) {
            app.gchr_muki[num] = (sbyte)(code & 15);
        }
        if ((code & 16) == 0 && speed != 0) {
            // Off-grid targets are not wall-tested; wallType 0 lets them through the blocked test
            // below.
            if (celMov == 0) {
                wallType = 0;
            } else {
                wallType = mov_hit_chk(app, num, ox, oy, tmpCode, 0);
                // A move faster than one step from a cell whose hit exceeds atrWlk[22] also tests
                // the intermediate point given by nuru_chk_tbl[tmpCode][0], relative to the
                // current position and snapped down. A wall there becomes 8192, so the move cannot
                // pass over it.
                if (speed > 60 / cel_move_cnt) {
                    if (hit > app.atrWlk[22]) {
                        if (wallType < app.atrWlk[1]) {
                            int xx = (((int)app.gchr_x[num] + (int)this.nuru_chk_tbl[tmpCode][0][0]) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                            int yy = (((int)app.gchr_y[num] + (int)this.nuru_chk_tbl[tmpCode][0][1]) / (60 / cel_move_cnt) * (60 / cel_move_cnt));
                            wallType = mov_hit_chk(app, num, (short)xx, (short)yy, tmpCode, 0);
                            if (wallType >= app.atrWlk[1]) {
                                wallType = 8192;
                            }
                        }
                    }
                }
            }
            // A value at or above atrWlk[1], or bit 8192, means the target is blocked; the code
            // then tries a slide before giving up.
            if (wallType >= app.atrWlk[1] || (wallType & 8192) != 0) {
                // A pending ply_hit_mst on the player is consumed here, and no slide is tried for
                // this call.
                if (num == app.plyIdx && (int)app.ply_hit_mst != 0) {
                    app.ply_hit_mst = 0;
                } else if (chitMove != 2 || num >= 2) {
                    if (chitMove == 0 || num != app.plyIdx) {
                        // chr_nuru_move_chk can supply a sidestep target in nuru_xw/yw and a
                        // direction in nuru_vec. It is used only when the current cell's hit lies
                        // outside (atrWlk[3], atrWlk[5]]; inside that range the move is
                        // hard-blocked with 8192.
                        if ((nuruHit = chr_nuru_move_chk(app, num, tmpCode, speed)) != 0) {
                            if (hit <= app.atrWlk[3] || hit > app.atrWlk[5]) {
                                // When scr_hensu[4000] has bit 4 or 8, nx/ny are recomputed from
                                // the slide distance via ply_mov_add_get.
                                if ((app.scr_hensu[4000] & 12) != 0) {
                                    nx = (short)ply_mov_add_get(app, app.nuru_xw - app.gchr_x[num], speed);
                                    ny = (short)ply_mov_add_get(app, app.nuru_yw - app.gchr_y[num], speed);
                                }
                                ox = app.nuru_xw;
                                oy = app.nuru_yw;
                                // idx 2 is passed as the mode to gctrl_gchr_move_add, which then
                                // resyncs ply_fmov_x/y to whole units on arrival.
                                if (speed > 60 / cel_move_cnt && num < 2 && wallType >= app.atrWlk[1]) {
                                    idx = 2;
                                }
                                app.move_add_muki = (sbyte)app.nuru_vec;
                                if ((app.gchr_flg[num] & (0x8 | 0x80 | 0x400)) == 0) {
                                    app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
                                }
                                // wallType becomes 3, or 8192 when the slide check returned 2;
                                // 8192 sends the move to the blocked branch.
                                wallType = 3;
                                if (nuruHit == 2) {
                                    wallType = 8192;
                                }
                            } else {
                                wallType = 8192;
                            }
                        }
                    }
                }
            }
            // For type-1 characters other than move type 14, an occupant search at the target
            // returning 256, or an occupant of type 2, 9, 11 or 12, blocks the move with
            // atrWlk[1].
            if ((int)app.gchr_char_type[num] == 1 && (int)app.gchr_move_type[num] != 14 && (wallType & 8192) == 0) {
                chkmoveInspect = gctrl_chr_idx_search(app, num, ox, oy, 0);
                if (chkmoveInspect == 256 || (chkmoveInspect != -1 && ((int)app.gchr_char_type[chkmoveInspect] == 2 || (int)app.gchr_char_type[chkmoveInspect] == 9 || (int)app.gchr_char_type[chkmoveInspect] == 11 || (int)app.gchr_char_type[chkmoveInspect] == 12))) {
                    wallType = app.atrWlk[1];
                }
            }
            // Hard-blocked (8192) moves still reach this branch for flg 2 and for character types
            // 2, 9, 11 and 12.
            if ((wallType & 8192) == 0 || flg == 2 || (int)app.gchr_char_type[num] == 2 || (int)app.gchr_char_type[num] == 9 || (int)app.gchr_char_type[num] == 11 || (int)app.gchr_char_type[num] == 12) {
                // The move is committed when the target is passable, when flag 262144 is set, or
                // when flg is 3.
                if (wallType < app.atrWlk[1] || (app.gchr_flg[num] & 262144) != 0 || flg == 3) {
                    if ((int)app.gchr_move_type[num] == 0 && app.plyIdx == num) {
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = ox;
                        app.ply_now_y = oy;
                    }
                    // Move type 5 gets a floor check at its old position before the target
                    // changes, and mov_flor_think at the new one afterwards.
                    if ((int)app.gchr_move_type[num] == 5) {
                        mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = ox;
                    app.gchr_object_y[num] = oy;
                    chr_height_set(app, num);
                    // Steps the character toward the new target at once; eve -1 selects the normal
                    // walking path there.
                    gctrl_gchr_move_add(app, num, idx, -1);
                    if ((int)app.gchr_move_type[num] == 5) {
                        mov_flor_think(app, num, ox, oy);
                    }
                } else if ((int)app.gchr_move_type[num] == 10) {
                    // Move type 10 steps backwards from its current target 60 units at a time
                    // until hit_chk reaches atrWlk[2], then places both position and target on the
                    // last free point.
                    sbyte backMuki = (sbyte)((int)app.gchr_move_muki[num] + 2 & 3);
                    short backX = app.gchr_object_x[num];
                    short backY = app.gchr_object_y[num];
                    for (;;) {
                        if (hit_chk(app, backX, backY, backMuki, 60) >= app.atrWlk[2]) {
                            break;
                        }
                        backX = app.hitX;
                        backY = app.hitY;
                    }
                    app.gchr_x[num] = (app.gchr_object_x[num] = backX);
                    app.gchr_y[num] = (app.gchr_object_y[num] = backY);
                    app.genCnt = gctrl_chr_idx_search(app, num, backX, backY, 1);
                } else if ((int)app.gchr_move_type[num] == 11) {
                    // Move type 11 reverses direction: (muki + 2) & 3 turns 1 into 3 and 3 into 1.
                    app.gchr_move_muki[num] = (sbyte)((int)app.gchr_move_muki[num] + 2 & 3);
                } else if ((int)app.gchr_move_type[num] == 12) {
                    app.gchr_flg[num] |= 16;
                    app.map_rewrite_flg = 1;
                } else if ((int)app.gchr_move_type[num] == 13) {
                    // Move type 13 turns into a type-1 character with no hit points and clears
                    // flags 0x2000000 and 0x80; the same change appears in other branches below.
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~(0x2000000 | 0x80);
                } else {
                    // The step counter is capped at 80; the push and talk code below tests it for
                    // zero.
                    if ((int)app.gchr_stp_cnt[num] < 80) {
                        app.gchr_stp_cnt[num] = (short)(int)(app.gchr_stp_cnt[num] + 1);
                    }
                    if (num == app.plyIdx) {
                        app.movKey = 0;
                        if ((int)app.worpWalk != 0) {
                            app.worpWalkOld = (sbyte)(app.worpWalk = 1);
                            app.player_walk_end_flg |= 4;
                        } else if ((app.scr_hensu[4000] & 16) == 0) {
                            // ply_jmp_cnt counts blocked calls: it goes 0, 1, 2 and on the next
                            // call, above 1, a jump is tried and the count reset. A successful
                            // ply_jump_chk sets bit 16 of scr_hensu[4000], which stops further
                            // jump attempts through the test above, and with bit 4 the partner
                            // character takes the same facing.
                            if ((int)app.ply_jmp_cnt > 1) {
                                int newMuki = app.gchr_muki[num] & 3;
                                app.ply_jmp_cnt = 0;
                                if (ply_jump_chk(app, ox, oy, (sbyte)newMuki) > 0) {
                                    app.gchr_muki[num] = (sbyte)newMuki;
                                    app.scr_hensu[4000] |= 16;
                                    app.gchr_flg[num] |= 64;
                                    if ((app.scr_hensu[4000] & 4) != 0) {
                                        app.gchr_muki[app.ply_act_num] = (app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num]);
                                    }
                                    app.ply_sub_jmp_vec = (int)app.gchr_muki[num];
                                    ply_status_init(app);
                                    ply_act_init(app, app.plyIdx, 10);
                                }
                            } else {
                                app.ply_jmp_cnt++;
                            }
                        }
                    } else if ((app.gchr_flg[num] & 16777216) != 0) {
                        if ((int)app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0) {
                            app.gchr_out_cnt[num] = 16;
                        }
                        app.gchr_flg[num] &= ~(0x4000000 | 0x1000000 | 0x80000 | 0x40);
                        app.gchr_dam_acm[num] = 0;
                        app.mst_mov_typ[num] = 0;
                    }
                }
            } else if ((int)app.gchr_hp[num] > 0) {
                if ((int)app.gchr_stp_cnt[num] < 80) {
                    app.gchr_stp_cnt[num] = (short)(int)(app.gchr_stp_cnt[num] + 1);
                }
                if (num == app.plyIdx) {
                    app.movKey = 0;
                    if ((wallType & 8192) != 0 && (int)app.worpWalk > 0) {
                        app.worpWalkOld = (sbyte)(app.worpWalk = 0);
                    }
                    // When the slide check returned 2, the slide direction is used to look for
                    // what is in front.
                    vec = (nuruHit == 2) ? (int)app.nuru_vec : app.gchr_move_muki[num];
                    int a1 = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)vec, 1);
                    if (a1 != -1 && (app.gchr_flg[app.plyIdx] & (0x40 | 0x80)) == 0) {
                        if ((int)app.gchr_char_type[a1] == 1 && (int)app.gchr_hp[a1] > 0) {
                            // Only character 0 nudges a living type-1 character. The character
                            // turns to one side of the player's facing chosen at random, e.g.
                            // player facing 1 gives 0 or 2, and it gets flag 1024 and a zeroed
                            // step counter.
                            if (num == 0 && ((app.scr_hensu[4000] & 12) != 0 || !char_atr_chk(app, num, vec, a1)) && (int)app.gchr_stp_cnt[a1] != 0 && (int)app.gchr_out_cnt[a1] == 0 && (int)app.gchr_move_type[a1] != 9) {
                                app.gchr_muki[a1] = (sbyte)((int)app.gchr_muki[app.plyIdx] + (((int)srnd(app) & 1) == 0 ? -1 : 1) & 3);
                                app.gchr_flg[a1] |= 1024;
                                app.gchr_stp_cnt[a1] = 0;
                            }
                        } else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[4000] & 12) == 0 && app.gchr_move_muki[num] < 4 && (int)app.gchr_char_type[a1] == 4 && (int)app.gchr_muki[a1] != 0) {
                            // Only one object is pushed at a time: pshChr is -1 when idle or holds
                            // the pushed index.
                            if (app.pshChr == -1 || app.pshChr == a1) {
                                if (speed > 60 / cel_move_cnt) {
                                    speed = 60 / cel_move_cnt;
                                }
                                // The object's next position is one speed's worth ahead in the
                                // push direction, and that point is wall-tested for the object.
                                ox = muki_pos_get(app, 0, app.gchr_x[a1], code, speed);
                                oy = muki_pos_get(app, 1, app.gchr_y[a1], code, speed);
                                wallType = mov_hit_chk(app, a1, ox, oy, code, 0);
                                if (wallType >= app.atrWlk[1] || (wallType & 8192) != 0 || !psh_chk(app, a1)) {
                                    if (app.pshChr >= 0) {
                                        app.pshChr = (app.pshCnt = -1);
                                    }
                                } else {
                                    // obx/oby is the object's target one cell ahead and pox/poy
                                    // the player's; nx/ny is the player's next position after one
                                    // speed's worth.
                                    short obx = muki_pos_get(app, 0, app.gchr_x[a1], code, 60);
                                    short oby = muki_pos_get(app, 1, app.gchr_y[a1], code, 60);
                                    short pox = muki_pos_get(app, 0, app.gchr_x[num], code, 60);
                                    short poy = muki_pos_get(app, 1, app.gchr_y[num], code, 60);
                                    nx = muki_pos_get(app, 0, app.gchr_x[num], code, speed);
                                    ny = muki_pos_get(app, 1, app.gchr_y[num], code, speed);
                                    // An even code is horizontal, so the player's y and both
                                    // targets' y are lined up with the object's y; odd codes line
                                    // up x instead.
                                    if ((code & 1) == 0) {
                                        ny = oby = poy = oy;
                                    } else {
                                        nx = obx = pox = ox;
                                    }
                                    // The push sound plays only when a push starts.
                                    if (app.pshChr == -1) {
                                        snd_req_sub(app, 21, 1);
                                    }
                                    app.player_walk_end_flg |= 2;
                                    app.gchr_old_move[num] = code;
                                    app.gchr_object_x[num] = pox;
                                    app.gchr_object_y[num] = poy;
                                    app.gchr_x[num] = nx;
                                    app.gchr_y[num] = ny;
                                    // The fixed-point player position is set to the new whole
                                    // position, dropping any fraction.
                                    app.ply_fmov_x[num] = nx * 65536;
                                    app.ply_fmov_y[num] = ny * 65536;
                                    // A think count of 1 makes gctrl_gchr_move_add skip one call
                                    // for the pushed object before it moves.
                                    app.gchr_think_cnt[num] = 1;
                                    app.gchr_spd[num] = (short)speed;
                                    app.pshChr = a1;
                                    app.gchr_old_move[app.pshChr] = code;
                                    app.gchr_x[app.pshChr] = ox;
                                    app.gchr_y[app.pshChr] = oy;
                                    app.gchr_object_x[app.pshChr] = obx;
                                    app.gchr_object_y[app.pshChr] = oby;
                                    app.gchr_think_cnt[app.pshChr] = 1;
                                    app.gchr_spd[app.pshChr] = (short)speed;
                                    chr_height_set(app, num);
                                    chr_height_set(app, app.pshChr);
                                    // pshCnt is set once per push to 60 / speed with a floor of 1,
                                    // e.g. speed 15 gives 4.
                                    if (app.pshCnt < 0) {
                                        if (speed > 0) {
                                            app.pshCnt = 60 / speed;
                                        }
                                        if ((int)app.pshCnt < 1) {
                                            app.pshCnt = 1;
                                        }
                                    }
                                }
                            } else if (app.pshChr >= 0) {
                                app.pshChr = (app.pshCnt = -1);
                            }
                        }
                    }
                } else if ((app.gchr_flg[num] & 16777216) != 0) {
                    if ((int)app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0) {
                        app.gchr_out_cnt[num] = 16;
                    }
                    app.gchr_flg[num] &= ~(0x4000000 | 0x1000000 | 0x80000 | 0x40);
                    app.mst_mov_typ[num] = 0;
                } else if ((int)app.gchr_move_type[num] >= 10 && (int)app.gchr_move_type[num] <= 13) {
                    app.worp_on_flg = 1;
                    app.genCnt = gctrl_chr_idx_search(app, num, ox, oy, 1);
                    if (app.genCnt != -1) {
                        if ((int)app.gchr_char_type[app.genCnt] == 4) {
                            app.gchr_move_type[num] = 1;
                            app.gchr_hp[num] = 0;
                            app.gchr_flg[num] &= ~(0x2000000 | 0x80);
                        }
                        if ((int)app.gchr_hp[app.genCnt] > 0) {
                            app.scr_hensu[11] = (short)app.genCnt;
                            Scr_event_go_chk(app, (short)num);
                        }
                    }
                    if ((int)app.gchr_move_type[num] == 13) {
                        app.gchr_move_type[num] = 1;
                        app.gchr_hp[num] = 0;
                        app.gchr_flg[num] &= ~(0x2000000 | 0x80);
                    }
                }
            }
        }
        return type;
    }
    /// <summary>
    /// Steps character num toward gchr_object_x/y. mode 2 resyncs ply_fmov_x/y on arrival, and mode
    /// 1 runs the slip and boots checks when the player stops. eve -1 is normal movement; any other
    /// eve returns right after stepping. Returns 255 while still moving or waiting, 2 on arrival,
    /// and 0 when a held key would carry the player on but an event, fall or attribute stops it.
    /// </summary>
    private int gctrl_gchr_move_add(GameLib app, int num, int mode, int eve) {
        int ret;
        int res;
        int spd;
        int step;
        short movXw;
        short movYw;
        short movXa;
        short movYa;
        int evp;
        int evr;
        int oox = 0;
        int ooy = 0;
        int rslt = 0;
        int rslf = 0;
        int cshk = 0;
        int cshm = 0;
        if (eve == -1 && num == app.plyIdx) {
            this.player_old_mov = 2;
        }
        cshk = cshm = 0;
        // spd is only changed below for normal movement; event moves use gchr_spd as stored.
        spd = (int)app.gchr_spd[num];
        if (eve == -1) {
            if (app.plyIdx == num) {
                app.old_speed = spd;
            }
            // The sub character walks at old_speed when it is set, or at half a step otherwise,
            // e.g. 7 for a step of 15, so it can keep pace.
            if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[4000] & 3) == 0) {
                if (app.old_speed != -1) {
                    spd = app.old_speed;
                } else {
                    spd = 60 / cel_move_cnt / 2;
                }
            }
            if (num < 2 && (int)app.ply_spd_chg[num] != 0) {
                spd = app.ply_spd_chg[num];
            }
        }
        ret = 2;
        // A pushed object with a think count waits one call, still reporting 255.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0) {
            app.gchr_think_cnt[num]--;
            return 255;
        }
        // movXw/movYw keep the signed distance to the target and movXa/movYa its size.
        movXa = movXw = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        movYa = movYw = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if (movXa < 0) {
            movXa *= -1;
        }
        if (movYa < 0) {
            movYa *= -1;
        }
        if (num == app.plyIdx && eve == -1) {
            // Player positions here are 16.16 fixed point, so 65536 is one unit; rslt/rslf are the
            // signed remaining distances.
            evr = (int)app.gchr_object_x[num] * 65536;
            evp = (int)app.gchr_object_y[num] * 65536;
            oox = app.ply_fmov_x[num];
            ooy = app.ply_fmov_y[num];
            int wlx = rslt = evr - app.ply_fmov_x[num];
            int wly = rslf = evp - app.ply_fmov_y[num];
            if ((int)app.ply_fmov_spd[num] != 0) {
                step = (int)app.ply_fmov_spd[num];
            } else {
                step = spd * 65536;
            }
            // The diagonal slowdown is skipped while chg_key_flg is set or effect 3 to 5 is
            // running. Otherwise a diagonal step is scaled by 49152/65536 = 0.75 with a floor of
            // 49152, e.g. speed 4 gives 262144 * 0.75 = 196608, or 3 units per frame.
            if (app.chg_key_flg != 0L || ((int)app.ply_efe_num >= 3 && (int)app.ply_efe_num <= 5) && (int)app.ply_efe_cnt >= 0) {
            } else if (rslt != 0 && rslf != 0) {
                long rw;
                int rp = (int)49152;
                rw = (long)step;
                rw *= rp;
                rw /= 65536L;
                step = (int)rw;
                if (step < rp) {
                    step = rp;
                }
                app.ply_buf_chk = 0;
            }
            // ply_fmov_x/y gets the full unclamped step and may pass the target, while oox/ooy get
            // the step clamped to the remaining distance and set gchr_x/y. E.g. 4 units left with
            // a step of 6 puts the character on the target and ply_fmov 2 units past it.
            if (rslt > 0) {
                cshk = step;
            } else if (rslt < 0) {
                cshk = step * -1;
            }
            if (rslf > 0) {
                cshm = step;
            } else if (rslf < 0) {
                cshm = step * -1;
            }
            app.ply_fmov_x[num] += cshk;
            app.ply_fmov_y[num] += cshm;
            if (wlx < 0) {
                wlx *= -1;
            }
            if (wly < 0) {
                wly *= -1;
            }
            if (wlx > step) {
                wlx = step;
            }
            if (wly > step) {
                wly = step;
            }
            if (rslt < 0) {
                wlx *= -1;
            }
            if (rslf < 0) {
                wly *= -1;
            }
            oox += wlx;
            ooy += wly;
            app.gchr_x[num] = (short)(oox / 65536);
            app.gchr_y[num] = (short)(ooy / 65536);
            // Not yet on the target: 255 is returned, and a slip key is set when the attribute
            // ahead lies in (atrWlk[3], atrWlk[5]] and spike_chk is false.
            if (oox != evr || ooy != evp) {
                this.shared_data.sys_window_flg |= 16;
                ret = 255;
                if ((int)app.atrWlk[5] > 0) {
                    res = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                    if (res > app.atrWlk[3] && res <= app.atrWlk[5] && !spike_chk(app)) {
                        srip_spc_key_set(app);
                    }
                }
            } else {
                if (mode == 2) {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                }
                if (app.chg_key_flg != 0L) {
                    app.chg_key_flgw = -1L;
                }
            }
        } else {
            // Other characters move at most spd per axis, keeping the sign, e.g. a delta of -25
            // with spd 10 moves -10.
            if (movXa > spd) {
                movXa = (short)spd;
            }
            if (movYa > spd) {
                movYa = (short)spd;
            }
            if (movXw < 0) {
                movXa *= -1;
            }
            if (movYw < 0) {
                movYa *= -1;
            }
            app.gchr_x[num] = (short)(app.gchr_x[num] + movXa);
            app.gchr_y[num] = (short)(app.gchr_y[num] + movYa);
            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num]) {
                // The sub character clears old_speed while still moving, so the next call falls
                // back to half a step unless the player sets it again.
                if (num == app.ply_sub_num && eve == -1) {
                    app.old_speed = -1;
                }
                ret = 255;
            }
            // The first two characters keep their fixed-point position in step with the whole-unit
            // one.
            if (num < 2) {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }
        if (eve != -1) {
            return ret;
        }
        // Arrival handling: only the player and flagged type-4 objects do more here.
        if (ret == 2) {
            if (num == app.plyIdx) {
                app.player_walk_end_flg |= 4;
                // dmg_yuka_chk is raised only with scr_hensu[304] zero, scripts unlocked and no
                // message wait.
                if ((int)app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && (int)app.scr_msg_wait == 0) {
                    app.dmg_yuka_chk = 1;
                }
                // ply_fmov differing from oox/ooy means the last step carried the player past the
                // target, and the walk may continue without a stop if the same direction is still
                // held.
                if (oox != app.ply_fmov_x[num] || ooy != app.ply_fmov_y[num]) {
                    int vec = -1;
                    if ((app.gchr_flg[num] & 1024) == 0) {
                        // With sys_save[28] above 1 or any of joy bits 201 pressed, the direction
                        // comes from the joystick and any pending next-position target is cleared;
                        // otherwise it comes from the next-position key.
                        if ((int)app.sys_save[28] > 1 || (app.joy & 201L) != 0L) {
                            vec = key_vect_get(app.joy);
                            if ((int)app.ply_next_pos_x != -1 || (int)app.ply_next_pos_y != -1) {
                                ply_next_pos_init(app);
                            }
                        } else {
                            vec = key_vect_get(ply_next_pos_key_get(app));
                        }
                    }
                    if (vec == app.ply_fmov_muki[num]) {
                        int xx;
                        int yy;
                        bool wk = true;
                        int zk;
                        int zm;
                        // xx/yy is one more step ahead of ply_fmov and aa/bb is ply_fmov itself,
                        // each rounded to the grid in the direction of travel: up when positive,
                        // down when negative. With a step of 15, 62 moving right becomes 75. aa/bb
                        // becomes the next target if the walk continues.
                        int aa = zm = app.ply_fmov_x[num];
                        if (cshk != 0) {
                            zm += cshk;
                            xx = zm / 65536;
                        } else {
                            xx = aa / 65536;
                        }
                        aa /= 65536;
                        if (rslt > 0) {
                            xx = (xx + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            aa = (aa + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        } else if (rslt < 0) {
                            xx = xx / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            aa = aa / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        }
                        int bb = zk = app.ply_fmov_y[num];
                        if (cshm != 0) {
                            zk += cshm;
                            yy = zk / 65536;
                        } else {
                            yy = bb / 65536;
                        }
                        bb /= 65536;
                        if (rslf > 0) {
                            yy = (yy + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            bb = (bb + (60 / cel_move_cnt - 1)) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        } else if (rslf < 0) {
                            yy = yy / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                            bb = bb / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                        }
                        // wk true stops the walk. A character ahead with move type 16 stops it;
                        // any other character ahead decides through the event check. With none
                        // ahead, bk_talk_id becomes -1 and makParCnt is reset.
                        wk = false;
                        int cc = talk_chk(app, num, (short)xx, (short)yy, (sbyte)vec, 0);
                        if (cc != -1) {
                            if ((int)app.gchr_move_type[cc] == 16) {
                                wk = true;
                            } else {
                                wk = Scr_event_go_chk_sub(app, (short)cc, 1);
                            }
                        } else {
                            app.bk_talk_id = cc;
                            app.makParCnt = 0;
                        }
                        if (!wk) {
                            // A fall check hit, or an attribute ahead in [0, atrWlk[3]] when
                            // atrWlk[3] is above 0, also stops the walk.
                            if (map_fal_chk(app, num) != 0) {
                                wk = true;
                            } else {
                                cc = talk_chk(app, num, (short)xx, (short)yy, (sbyte)vec, 99);
                                if (cc >= 0 && app.atrWlk[3] > 0 && cc <= app.atrWlk[3]) {
                                    wk = true;
                                }
                            }
                        }
                        if (!wk) {
                            cc = mov_hit_chk(app, num, (short)xx, (short)yy, app.ply_fmov_muki[num], 0);
                            // As in gctrl_gchr_move, a diagonal also tests the intermediate grid
                            // point from nuru_chk_tbl, and a wall there counts as 8192.
                            if ((app.ply_fmov_muki[num] & 4) != 0 && cc < app.atrWlk[1] && (cc & 8192) == 0) {
                                int zw;
                                int zp;
                                sbyte zy = app.ply_fmov_muki[num];
                                zw = ((int)app.gchr_x[num] + (int)this.nuru_chk_tbl[zy][0][0]) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                                zp = ((int)app.gchr_y[num] + (int)this.nuru_chk_tbl[zy][0][1]) / (60 / cel_move_cnt) * (60 / cel_move_cnt);
                                cc = mov_hit_chk(app, num, (short)zw, (short)zp, zy, 0);
                                if (cc >= app.atrWlk[1]) {
                                    cc = 8192;
                                }
                            }
                            // The walk continues: the position takes ply_fmov including the
                            // overshoot, the target moves to aa/bb, walk-end bit 4 is cleared and
                            // 255 is returned.
                            if (cc < app.atrWlk[1] && (cc & 8192) == 0) {
                                app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
                                app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
                                app.gchr_object_x[num] = (short)aa;
                                app.gchr_object_y[num] = (short)bb;
                                app.player_walk_end_flg &= ~4;
                                this.shared_data.sys_window_flg |= 16;
                                ret = 255;
                                if (app.atrWlk[5] > 0) {
                                    cc = talk_chk(app, num, (short)xx, (short)yy, app.ply_fmov_muki[num], 3);
                                    if (cc > app.atrWlk[3] && cc <= app.atrWlk[5] && !spike_chk(app)) {
                                        srip_spc_key_set(app);
                                    }
                                }
                                boots_ctrl(app);
                            }
                        } else {
                            ret = 0;
                        }
                    }
                }
                // Stopping drops any overshoot by snapping ply_fmov to the whole position; mode 1
                // then runs the slip and boots checks.
                if (ret != 255) {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
                    if (mode == 1) {
                        if (app.atrWlk[5] > 0) {
                            res = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);
                            if (res > app.atrWlk[3] && res <= app.atrWlk[5] && !spike_chk(app)) {
                                srip_spc_key_set(app);
                            }
                        }
                        boots_ctrl(app);
                    }
                }
            } else if ((int)app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 33554432) != 0) {
                res = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if (res >= app.atrWlk[5]) {
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= ~(0x2000000 | 0x80);
                }
            }
        }
        // With scr_hensu[4000] holding both bits 2 and 128, a still-moving player's speed and
        // direction are copied to chr_ind_spd and chr_ind_muki.
        if (ret == 255 && num == app.plyIdx && (app.scr_hensu[4000] & 130) == 130) {
            app.chr_ind_spd = spd;
            app.chr_ind_muki = app.ply_fmov_muki[num];
        }
        if ((int)app.gchr_move_type[num] == 0 && num == app.plyIdx) {
            app.ply_buf_chk = 0;
        }
        return ret;
    }
}
