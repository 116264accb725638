/*
 * Collision, landing and save-change checks for characters, all working on the per-character
 * arrays held by GameLib (position, size, four corner heights, flags) and on the tile grid
 * map_data, whose attribute bits are compared against bounds in atrWlk. chr_throw_chk_sub moves a
 * thrown character forward step by step from its thrower. At each step it tests two leading
 * corners against tiles, against other characters through chr_hit_chk_throw and chr_hit_chk_sub,
 * and against the corner heights that chr_height_set stores, then writes the landing spot to
 * throw_chk_pos. The overlap tests return a character index or -1, and switch_on_chr_chk uses the
 * distance test to fire a script event when the set of players near a character goes from empty to
 * non-empty or back. A slot table in scr_hensu stores the position, image and direction of
 * registered characters, and sp_chr_save_chk reports whether these, or the move_type 5 characters,
 * differ from their stored values.
 */
using UnityEngine;

public partial class gameSystem{
// Moving floors kept in the save, per map and place; the maps have none. Rows go up to map 19:
// the clear-data save puts the party on map 17, or 19 (clear_save_make, gameSystem_save_slot_game_end.cs), and
// saving reads the row of the party's map (sp_chr_save).
sbyte[][] map_flo_max_tbl = { new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 }, new sbyte[] { 0 } };
/// <summary>
/// Indexed by a move_type 5 character's gchr_think_val. Column 1 is added to flo_start_idx to reach
/// that character's three stored values in scr_hensu, which sp_chr_save_chk compares.
/// </summary>
short[][] flo_thk_tbl;

    /// <summary>
    /// Finds where character num lands when oya throws it masu cells of 60 units along oya's
    /// facing. The start is oya's object position snapped to a multiple of div_x, with ofsy added
    /// to y. Returns 1 with the spot in throw_chk_pos. Returns -1 when a probe leaves the map
    /// before any climb, -4 after a one-step rise, and -5 when the throw covers under one cell or
    /// ends on oya's own position.
    /// </summary>
    int chr_throw_chk_sub(GameLib app, int num, int masu, int ofsy, int oya){
        int    pos_x, pos_y, now_x, now_y,
                num_x, num_y;
        int    ret, i, ht, roop, end, muki;
        int[]   ret2 ={0, 0};
        int[]   ground_ret = {0, 0};
        int[]   new_hit = {0, 0};
        int[]   map_hit = {0, 0};
        int    tmp_ry, hegde_ret, ref_cnt, fall_cnt;
        int    wait_gnd_x, wait_gnd_y, work_x, work_y, map_x, map_y;
        pos_x  = pos_y = 0;
        ret    = 0;
        ref_cnt = fall_cnt = tmp_ry = ht = 0;
        // num_x and num_y are the thrown character's width and height minus one, the offsets from
        // its top-left to its far edges.
        muki   = app.gchr_muki[oya];
        num_x  = app.gchr_atr_size_x[num] - 1;
        num_y  = app.gchr_atr_size_y[num] - 1;
        int bri_x, bri_y;
        int bi_x2 = app.gchr_object_x[oya];
        int bi_y2 = app.gchr_object_y[oya];
        int div_x = KEY_DIR_16;
        if(num == app.ply_sub_num){
            div_x = KEY_DIR_16;
        }
        // bri_y is the distance back to the multiple below and bri_x the distance up to the
        // multiple above. With div_x = d and x = 2d + 1, bri_y is 1 and bri_x is d - 1, so x snaps
        // down to 2d whenever d > 2.
        bri_y = bi_x2 - (bi_x2 / div_x * div_x);
        if(bri_y < 0){
            bri_y *= -1;
        }
        bri_x = ((bi_x2 / div_x) + 1) * div_x - bi_x2;
        if(bri_x < 0){
            bri_x *= -1;
        }
        // Snaps to the nearer multiple. A tie rounds up, and an exact multiple (bri_y 0) stays
        // where it is. The inner "< div_x" tests hold for any remainder of a positive div_x.
        if(bri_y < bri_x){if(bri_y < div_x){bi_x2 = (bi_x2 / div_x) * div_x;}}else{
        if(bri_x < div_x){bi_x2 = (bi_x2 + div_x - 1) / div_x * div_x;}}
        now_x  = bi_x2;
        // ofsy shifts the start vertically before the same snapping is applied to y.
        bi_y2 += ofsy;
        bri_y = bi_y2 - (bi_y2 / div_x * div_x);
        if(bri_y < 0){
            bri_y *= -1;
        }
        bri_x = ((bi_y2 / div_x) + 1) * div_x - bi_y2;
        if(bri_x < 0){
            bri_x *= -1;
        }
        if(bri_y < bri_x){if(bri_y < div_x){bi_y2 = (bi_y2 / div_x) * div_x;}}else{
        if(bri_x < div_x){bi_y2 = (bi_y2 + div_x - 1) / div_x * div_x;}}
        now_y  = bi_y2;
        int chr_wk, taikyo;
        chr_wk = 0;
        taikyo = 0;
        // With a zero distance, a player (index below 2) or the current bomb character lands on
        // oya's gchr position. Every other character still runs the loop below, with end = 2.
        if(masu == 0){
            if(num < 2 || (app.bomb_chr_idx != -1 && num == app.bomb_chr_idx)){
                app.throw_chk_pos[0] = app.gchr_x[oya];
                app.throw_chk_pos[1] = app.gchr_y[oya];
                return 1;
            }
        }
        // Six passes per cell plus two. When a check stops the throw it sets end to roop, so the
        // loop ends at its next test.
        end = (masu * 6) + 2;
        for(roop = 0;roop < end;roop ++)
        {
            // Each pass moves 60 / cel_move_cnt further, capped at the full throw. With
            // cel_move_cnt 6 and masu 2, roop 4 gives ht 40, and roop 13 gives 130, which is
            // clipped to 120. ref_cnt adds the extra steps used up by climbs.
            ht = ((60 / cel_move_cnt) * (roop + ref_cnt));
            if(ht >= masu * 60){
                ht = masu * 60;
            }
            pos_x = muki_pos_get(app, 0, (short)bi_x2, (sbyte)muki, ht);
            pos_y = muki_pos_get(app, 1, (short)bi_y2, (sbyte)muki, ht);
            // Results are cleared every pass. The height state (tmp_ry, fall_cnt, ret2) carries
            // over between passes.
            map_hit[0] = map_hit[1] = ret = 0;
            for(i = 0;i < 2;i ++)
            {
                // wait_gnd is the probe corner at the candidate position, and work is the same
                // corner at the last accepted position now_x/now_y. Code 1 adds the width, 2 the
                // height, 3 both, and anything else keeps the top-left. These are the same corner
                // numbers chr_height_set uses for gchr_height.
                wait_gnd_x = pos_x;
                wait_gnd_y = pos_y;
                work_x = now_x;
                work_y = now_y;
                switch(move_point_tbl[muki][i])
                {
                    case  1:
                        wait_gnd_x += num_x;
                        work_x += num_x;
                        break;
                    case  2:
                        wait_gnd_y += num_y;
                        work_y += num_y;
                        break;
                    case  3:
                        wait_gnd_x += num_x;
                        wait_gnd_y += num_y;
                        work_x += num_x;
                        work_y += num_y;
                        break;
                }
                map_x  = wait_gnd_x / 60;
                map_y = wait_gnd_y / 60;
                // Off the map before any climb sets chr_wk and breaks out of the corner loop,
                // which makes the function return -1 below. After a climb it only stops the throw
                // at this pass.
                if(wait_gnd_x < 0 || wait_gnd_y < 0 || map_over_chk(app, num, map_x, map_y)){
                    if(ref_cnt == 0){
                        map_hit[i] = chr_wk = -1;
                        break;
                    }
                    end = roop;
                    ret = -1;
                } else {
                    // The low 12 bits of the cell are its walk attribute. Anything above
                    // atrWlk[KEY_DIR_6] starts out as blocking (-2).
                    new_hit[i] = app.map_data[map_x][map_y] & 4095;
                    if(new_hit[i] > app.atrWlk[KEY_DIR_6]){
                            map_hit[i] = -2;
                        // Attributes above atrWlk[KEY_DIR_8] are shaped tiles. The bounds
                        // atrWlk[11], KEY_DIR_1 and KEY_DIR_5 are tried in that order, and the
                        // first that holds picks hedge_hit_chk, L_hit_chk or blk_hit_chk. A
                        // negative result from the chosen test clears the block, so the corner
                        // passes.
                        if(new_hit[i] > app.atrWlk[KEY_DIR_8]){
                            if(new_hit[i] <= app.atrWlk[11]){
                                hegde_ret = hedge_hit_chk(
                                    app, new_hit[i], move_point_tbl[muki][i],
                                        work_x, work_y, wait_gnd_x,
                                        wait_gnd_y, map_x, map_y
                                    );
                                if(hegde_ret < 0){
                                    map_hit[i] = 0;
                                }
                            } else if(new_hit[i] <= app.atrWlk[KEY_DIR_1]){
                                hegde_ret = L_hit_chk(
                                    app, new_hit[i], move_point_tbl[muki][i],
                                        work_x, work_y, wait_gnd_x,
                                        wait_gnd_y, map_x, map_y
                                    );
                                if(hegde_ret < 0){
                                    map_hit[i] = 0;
                                }
                            } else if(new_hit[i] <= app.atrWlk[KEY_DIR_5]){
                                    hegde_ret = blk_hit_chk(
                                        app, new_hit[i], move_point_tbl[muki][i],
                                        pos_x, pos_y, num_x, num_y, map_x, map_y
                                    );
                                    if(hegde_ret < 0){
                                        map_hit[i] = 0;
                                    }
                            }
                        }
                        // A block that survives the shaped-tile tests stops the throw at this
                        // pass.
                        if(map_hit[i] < 0){
                            end = roop;
                            ret = -1;
                        }
                    }
                    // Character hits are skipped on pass 0, where the probe is still at the start.
                    // A non-player thrown character ignores oya, ply_sub_num and char_type 1
                    // characters. A thrown player is stopped by any hit.
                    if(num >= 2){
                        if(roop>0){
                            hegde_ret = chr_hit_chk_throw(
                                app, num, (short)wait_gnd_x, (short)wait_gnd_y, 1
                            );
                            if(hegde_ret >= 0){
                                if(hegde_ret != oya && hegde_ret != app.ply_sub_num && app.gchr_char_type[hegde_ret] != 1){
                                    end = roop;
                                    ret = -2;
                                }
                            }
                        }
                    } else {
                        if(roop>0){
                            if(chr_hit_chk_throw(
                                    app, num, (short)wait_gnd_x, (short)wait_gnd_y, 1
                                ) >= 0){
                                end = roop;
                                ret = -2;
                            }
                        }
                    }
                    // The low 4 bits of map_dat_height give ground height. This is compared with
                    // oya's stored height at the same corner. Once tmp_ry has latched 888 (a
                    // one-step rise), height is no longer checked.
                    ground_ret[i] = app.map_dat_height[map_x][map_y] & 15;
                    if(ground_ret[i] != app.gchr_height[oya][move_point_tbl[muki][i]] && tmp_ry != 888){
                        if(map_hit[i] >= 0 && ret >= 0){
                            tmp_ry = ground_ret[i] - 
                                    app.gchr_height[oya][move_point_tbl[muki][i]];
                            // Higher ground is climbable (99) only on attributes
                            // atrWlk[1]..atrWlk[KEY_DIR_6], with at least six passes left and an
                            // odd facing. Otherwise the throw stops with -3.
                            if(tmp_ry > 0){
                                if(new_hit[i] >= app.atrWlk[1] &&
                                    new_hit[i] <= app.atrWlk[KEY_DIR_6]){
                                    if(end - roop >= 6 && (muki & 1) == 1){
                                        map_hit[i] = 99;
                                    } else {
                                        end = roop;
                                        ret = -3;
                                    }
                                } else {
                                    // On other attributes, a rise stops the throw with -4, except
                                    // a rise of exactly 1 on pass 0 or 1.
                                    if(roop > 1 || tmp_ry != 1){
                                        end = roop;
                                        ret = -4;
                                    }
                                }
                                // A rise of exactly 1 marks 888, which overrides a 99 set just
                                // above. It latches tmp_ry below and makes the function return -4.
                                if(tmp_ry == 1){
                                    map_hit[i] = 888;
                                }
                            } else {
                                // Lower ground. Each time a probe corner enters a new cell, a
                                // change of ground from the last recorded one stops the throw (-5)
                                // if fewer than six passes remain. The new cell and ground are
                                // then recorded in the shared oldMapX/oldMapY and in ret2, and
                                // fall_cnt restarts.
                                if(app.oldMapX[i] != map_x || app.oldMapY[i] != map_y){
                                    if(ret2[i] != ground_ret[i]){
                                        if(end - roop < 6){
                                            end = roop;
                                            ret = -5;
                                        }
                                    }
                                    app.oldMapX[i] = map_x;
                                    app.oldMapY[i] = map_y;
                                    ret2[i] = ground_ret[i];
                                    fall_cnt = 0;
                                }
                                // 999 marks a descent pass. fall_cnt counts these passes after the
                                // loop.
                                map_hit[i] = 999;
                            }
                        }
                    }
                }
            }
            // i is below 2 only after the off-map break above, so this always returns -1. The pos
            // assignments affect only locals.
            if(i < 2)
            {
                pos_x = now_x;
                pos_y = now_y;
                return map_hit[i];
            }
            // taikyo is lowered by one only when no stop is pending and at least one probe tile is
            // below atrWlk[KEY_DIR_9]. The test below uses it to let the throw carry on across an
            // uneven edge.
            taikyo = app.atrWlk[KEY_DIR_9];
            if(ret >= 0){
                if(new_hit[0] < app.atrWlk[KEY_DIR_9] ||
                new_hit[1] < app.atrWlk[KEY_DIR_9]){
                    taikyo = app.atrWlk[KEY_DIR_9] - 1;
                }
            }
            if(ret >= 0){
                if(map_hit[0] == 888 || map_hit[1] == 888){
                    tmp_ry = 888;
                }
            }
            if(map_hit[0] == 999 || map_hit[1] == 999){
                fall_cnt ++;
            }
            // The two corners stand on different ground, and either the throw is within its last
            // six passes or both tiles are below atrWlk[KEY_DIR_9]. In that case the throw ends at
            // the last accepted spot in three situations: a stop is already pending, neither tile
            // is below that bound, or a one-step rise has latched (giving -4).
            if(ground_ret[0] != ground_ret[1] &&
                (end - roop < 6 ||
                 (new_hit[0] < app.atrWlk[KEY_DIR_9] &&
                new_hit[1] < app.atrWlk[KEY_DIR_9]))){
                if(taikyo == app.atrWlk[KEY_DIR_9] || tmp_ry == 888){
                    pos_x = now_x;
                    pos_y = now_y;
                    if(tmp_ry == 888){
                        chr_wk = -4;
                    }
                    break;
                }
            } else if(ret < 0){
                pos_x = now_x;
                pos_y = now_y;
                if(tmp_ry == 888){
                    tmp_ry = 0;
                    chr_wk = -4;
                    break;
                }
            }else if(ground_ret[0] == ground_ret[1] && map_hit[0] != 99 &&
                map_hit[1] != 99){
                if(fall_cnt == 0 || fall_cnt >= 6){
                    now_x = pos_x;
                    now_y = pos_y;
                }
            }
            // For a climb facing 1 or 3, roop is repeated while ref_cnt grows and end drops by
            // one. The number of passes left stays the same, but every later probe is one step
            // further along.
            if(map_hit[0] == 99 || map_hit[1] == 99){
                if(muki == 1 || muki == 3){
                    ref_cnt ++;
                    end --;
                    roop --;
                }
            }else if(tmp_ry == 888){
                end = 7;
            }
        }
        if(chr_wk < 0){
            return chr_wk;
        }
        // Too short a throw fails. With a step of 10 (cel_move_cnt 6), end 5 gives 50 < 60 and
        // returns -5.
        if(end * (60 / cel_move_cnt) < 60){
            return -5;
        }
        if(pos_x == app.gchr_object_x[oya] && pos_y == app.gchr_object_y[oya]){
            return -5;
        }
        app.throw_chk_pos[0] = (short)pos_x;
        app.throw_chk_pos[1] = (short)pos_y;
        return 1;
    }

    /// <summary>
    /// Resets the probe-cell memory that chr_throw_chk_sub keeps in oldMapX/oldMapY, and clears six
    /// ply_act_mov_sub entries.
    /// </summary>
    void ply_status_init(GameLib app)
    {
        int		i;

        for(i=0;i<2;i++)
            app.oldMapX[i] = app.oldMapY[i] = 0;
        for(i=0;i<6;i++)
            app.ply_act_mov_sub[i] = 0;
    }

    bool psh_chk(GameLib app, int num)
    {
        return true;
    }

    /// <summary>
    /// Forward scan from index 0, with no index excluded.
    /// </summary>
    public int chr_hit_chk(GameLib app, int num, short x, short y, int mod)
    {
        return chr_hit_chk_sub(app, num, x, y, mod, 0, -1);
    }

    /// <summary>
    /// Backward scan from the last character. Mode 1 also skips targets of move_type 9.
    /// </summary>
    int chr_hit_chk_throw(GameLib app, int num, short x, short y, int mod)
    {
        return chr_hit_chk_sub(app, num, x, y, mod, 1, -1);
    }

    /// <summary>
    /// Returns the index of the first character whose box contains point (x, y) as seen by mover
    /// num, or -1. mod chooses whether ply_sub_num and the types 2, 9, 11 and KEY_DIR_SC_UP can be
    /// hit, and not_chk excludes one index.
    /// </summary>
    int chr_hit_chk_sub(gameSystem.GameLib app, int num, short x, short y, int mod, int chk_mode, int not_chk){
        int i;
        int end;
        int step;
        int gchr_num;
        int ret;
        int chk_time = 1;
        if(chk_mode == 1){
            chk_time = 0;
        }
        // gchr_num is eveChrCnt - 1 in both normal scans. It is 1 only when eveChrCnt is 2, or in
        // the move_type 11 scan below, and then the area and life tests further down are bypassed.
        if(chk_time == 0){
            i = app.eveChrCnt-1;
            end = 0;
            step = -1;
            gchr_num = i;
        } else {
            i = 0;
            end = (app.eveChrCnt-1);
            step = 1;
            gchr_num = end;
        }
        // A move_type 11 mover tests only indices 1 and 0, in that order.
        if(app.gchr_move_type[num] == 11){
            i = 1;
            end = 0;
            step = -1;
            gchr_num = i;
        }
        for(    ret = i;
                (step > 0 && ret <= end) || (step < 0 && ret >= end);
                ret += step)
        {
            if(ret != not_chk)
            {
                if(app.gchr_move_type[ret] == 9 && chk_mode != 0){
                    continue;
                }
                // Never hits itself, ply_act_num, any type 14 character, plyIdx when num is
                // ply_sub_num, or the character ply_npc_get names when num is the player and
                // ply_npc_chk is nonzero.
                if(ret != num && ret != app.ply_act_num &&
                    (!(num == app.ply_sub_num && ret == app.plyIdx)) &&
                    ((ply_npc_chk(app) == 0) ||
                    (!(ply_npc_get(app) == ret && num == app.plyIdx))) &&
                    app.gchr_char_type[ret] != 14){
                } else {
                    continue;
                }
                // ply_sub_num is a target only for movers that are not move_type 5 or char_type 4
                // when mod is other than 0 and 2, and only while bit 2 of scr_hensu[4000] is set.
                // The break exits the switch only, so the remaining tests still apply.
                if(ret == app.ply_sub_num && app.gchr_move_type[num] != 5 &&
                    app.gchr_char_type[num] != 4){
                switch(mod){
                    case 0:
                        continue;
                    case 2:
                        continue;
                    default:
                        if((app.scr_hensu[4000] & 2) != 0){
                            break;
                        }
                        continue;
                    }
                }
                // Ignores the character stored in gchr_bur_chr while num has flag 131072. flg2 bit
                // 128 on num makes every target skip, so the call returns -1.
                if((app.gchr_flg[num] & 131072) != 0 &&
                        app.gchr_bur_chr[num] == ret){
                    continue;
                }
                if((app.gchr_flg2[num] & 128) != 0){
                    continue;
                }
                // The target must be inside chk_scr_area, alive per gchr_chk_life, and carry
                // neither gchr_flg KEY_DIR_18 nor flg2 bit 128.
                if(gchr_num == 1 || (chk_scr_area(app, ret, app.gchr_x[ret],
                    app.gchr_y[ret], KEY_ALL_WORK_IDX, 0) &&
                    gchr_chk_life(app, ret) && (app.gchr_flg[ret] &
                    KEY_DIR_18) == 0 && (app.gchr_flg2[ret]
                    & 128) == 0)){
                } else {
                    continue;
                }
                int plus_x;
                int plus_y;
                plus_x = plus_y = 0;
                // A move_type 9 mover also tests a point bos_correc_pos moved 60 back along one
                // axis, with the other coordinate unchanged. A target containing it is hit at
                // once.
                if(app.gchr_move_type[num] == 9){
                    plus_x  = bos_correc_pos(app, num, 0, x);
                    plus_y  = bos_correc_pos(app, num, 1, y);
                    if(plus_x != 0){
                        if(plus_x >= app.gchr_x[ret]
                            && plus_x < app.gchr_x[ret] + app.gchr_atr_size_x[ret]
                            && y >= app.gchr_y[ret]
                            && y < app.gchr_y[ret] + app.gchr_atr_size_y[ret]){
                            break;
                        }
                    } else if(plus_y != 0){
                        if(x >= app.gchr_x[ret]
                            && x < app.gchr_x[ret] + app.gchr_atr_size_x[ret]
                            && plus_y >= app.gchr_y[ret]
                            && plus_y < app.gchr_y[ret] + app.gchr_atr_size_y[ret]){
                            break;
                        }
                    }
                }
                // Box tests are half-open: a target at x 100 with width 60 covers 100 up to 159.
                if(app.gchr_char_type[ret] != 2 && app.gchr_char_type[ret] != 9
                    && app.gchr_char_type[ret] != 11 && app.gchr_char_type[ret] != KEY_DIR_SC_UP){
                    if(x >= app.gchr_x[ret] && x < app.gchr_x[ret] + app.gchr_atr_size_x[ret]
                    && y >= app.gchr_y[ret] && y < app.gchr_y[ret] + app.gchr_atr_size_y[ret]){
                        bool push_flg;
                        push_flg = false;
                        // When either character has flg2 SYS_KEY_BUTTON_OFF, a hit needs any of
                        // num's four corner heights to equal any of the target's. For example,
                        // {1,1,2,2} and {3,2,3,3} share 2.
                        if((app.gchr_flg2[num] & SYS_KEY_BUTTON_OFF) != 0 ||
                            (app.gchr_flg2[ret] & SYS_KEY_BUTTON_OFF) != 0){
                            int w, w2;
                            for(w = 0;w < 4;w ++){
                                for(w2 = 0;w2 < 4;w2 ++){
                                    if(app.gchr_height[num][w] ==
                                        app.gchr_height[ret][w2]){
                                        push_flg = true;
                                    }
                                }
                            }
                        } else {
                            push_flg = true;
                        }
                        // The overlap counts when the target has a nonzero image, is type 3 or 10,
                        // or nul_floor_chk is true at its top-left.
                        if(push_flg && (
                            app.gchr_image_num[ret] != (sbyte)0 ||
                            app.gchr_char_type[ret] == 3 ||
                            app.gchr_char_type[ret] == 10 ||
                            nul_floor_chk(app, app.gchr_x[ret], app.gchr_y[ret])
                            )){
                        break;
                        }
                    }
                } else if(app.gchr_char_type[num] == 1 && mod == 2 &&
                    (app.gchr_char_type[ret] == 2 ||
                    app.gchr_char_type[ret] == 9 ||
                    app.gchr_char_type[ret] == 11 ||
                    app.gchr_char_type[ret] == KEY_DIR_SC_UP) &&
                    (x >= app.gchr_x[ret] &&
                    x < app.gchr_x[ret] + app.gchr_atr_size_x[ret] &&
                    y >= app.gchr_y[ret] &&
                    y < app.gchr_y[ret] + app.gchr_atr_size_y[ret])){
                        break;
                    }
            }
        }/*for*/
        // A finished forward scan leaves ret at end + 1, which becomes -1. Every backward scan
        // here ends at index 0, so running out already leaves -1.
        if(step > 0 && ret > end){
            ret = -1;
        }
        // While the airship offset is positive and scr_flg[KEY_DIR_23] is 2, the player can hit
        // only char_type 10 characters, and every other result becomes -1.
        if(app.air_ship_ofy > 0 && num == app.plyIdx)
            if(app.scr_flg[KEY_DIR_23] == 2)
            {
                if(ret >= 0)
                {
                    if(app.gchr_char_type[ret] == 10)
                        return ret;
                }
                return -1;
            }
        return ret;
    }

    /// <summary>
    /// Box overlap of num's full size placed at (x, y) against each live character, scanning from
    /// the highest index. Returns the first overlapping index, or -1 when the loop runs out.
    /// </summary>
    int chr_hit_chk2(GameLib app, int num, int x, int y){
        int    ret;
        int    check_x, check_y;
        check_x = x + app.gchr_atr_size_x[num];
        check_y = y + app.gchr_atr_size_y[num];
        for(ret = app.eveChrCnt-1;ret >= 0;ret --)
        {
            if(ret == num || ret == app.ply_act_num ||
                ret == app.ply_sub_num || app.gchr_char_type[ret] == 14){
                continue;
            }
            int check_x2, check_y2;
            check_x2 = check_x;
            check_y2 = check_y;
            if(gchr_chk_life(app, ret) && (app.gchr_flg[ret]
            & KEY_DIR_18) == 0
            && app.gchr_char_type[ret] != 2
            && app.gchr_char_type[ret] != 9
            && app.gchr_char_type[ret] != 11
            && app.gchr_char_type[ret] != KEY_DIR_SC_UP){
                int wk_x, wk_y;
                wk_x = app.gchr_x[ret] + app.gchr_atr_size_x[ret];
                wk_y = app.gchr_y[ret] + app.gchr_atr_size_y[ret];
                // The comparisons are strict, so edges that only touch don't overlap. A box at x 0
                // of width 60 against a target at x 60 gives 60 > 60, which is false.
                if(x < wk_x && check_x2 > app.gchr_x[ret]){
                    if(y < wk_y && check_y2 > app.gchr_y[ret]){
                        break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Like chr_hit_chk2, but with fixed 60-by-60 boxes on both sides. Only live characters with
    /// image 65 to 70 qualify, and the KEY_DIR_18 flag and type filters are not applied.
    /// </summary>
    public int chr_box_hit_chk(GameLib app, int num, int x, int y){
        int flag = 0;
        int i;
        int wk_x;
        int wk_y;
        int check_x;
        int check_y;
        check_x = x + 60;
        check_y = y + 60;
        for(i = app.eveChrCnt-1;i >= 0;i --)
        {
            if(i == num || i == app.ply_act_num ||
                i == app.ply_sub_num || app.gchr_char_type[i] == 14){
                continue;
            }
            flag = 0;
            int check_x2, check_y2;
            check_x2 = check_x;
            check_y2 = check_y;
            if(gchr_chk_life(app, i)){
                switch(app.gchr_image_num[i]){
                    case 65:
                    flag = 1;
                    break;
                    case 66:
                    flag = 1;
                    break;
                    case 67:
                    flag = 1;
                    break;
                    case 68:
                    flag = 1;
                    break;
                    case 69:
                    flag = 1;
                    break;
                    case 70:
                    flag = 1;
                    break;
                }
                if(flag != 0){
                    wk_x = app.gchr_x[i] + 60;
                    wk_y = app.gchr_y[i] + 60;
                    if(x < wk_x && check_x2 > app.gchr_x[i]){
                        if(y < wk_y && check_y2 > app.gchr_y[i]){
                            return i;
                        }
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Same as chr_hit_chk2 except both boxes are the fixed 60 by 60, whatever the sizes.
    /// </summary>
    public int chr_hit_chk3(GameLib app, int num, int x, int y){
        int    ret;
        int    check_x, check_y;
        check_x = x + 60;
        check_y = y + 60;
        for(ret = app.eveChrCnt-1;ret >= 0;ret --)
        {
            if(ret == num || ret == app.ply_act_num ||
            ret == app.ply_sub_num || app.gchr_char_type[ret] == 14){
                continue;
            }
            int check_x2, check_y2;
            check_x2 = check_x;
            check_y2 = check_y;
            if(gchr_chk_life(app, ret) && (app.gchr_flg[ret]
            & KEY_DIR_18) == 0
            && app.gchr_char_type[ret] != 2
            && app.gchr_char_type[ret] != 9
            && app.gchr_char_type[ret] != 11
            && app.gchr_char_type[ret] != KEY_DIR_SC_UP){
                int wk_x, wk_y;
                wk_x = app.gchr_x[ret] + 60;
                wk_y = app.gchr_y[ret] + 60;
                if(x < wk_x && check_x2 > app.gchr_x[ret]){
                    if(y < wk_y && check_y2 > app.gchr_y[ret]){
                        break;
                    }
                }
            }
        }
        return ret;
    }

/// <summary>
/// Returns chk when the centre of num's box placed at (x, y) lies within reach of chk's centre, and
/// -1 otherwise. Reach is the average of the two widths scaled by par percent, measured with
/// sub_dis_get.
/// </summary>
int chr_area_hit_chk(GameLib app, int num, int x, int y, int chk, int par){
    int    ret = -1;
    int wk, wk_centor_x, wk_centor_y, area, chr_centor_x, chr_centor_y;
    if(gchr_chk_life(app, chk) && (app.gchr_flg[chk]
            & KEY_DIR_18) == 0
            && app.gchr_char_type[chk] != 2
            && app.gchr_char_type[chk] != 9
            && app.gchr_char_type[chk] != 11
            && app.gchr_char_type[chk] != KEY_DIR_SC_UP){
        // Only widths set the reach. Widths 60 and 60 with par 80 give (120 / 2) * 80 / 100 = 48.
        wk = (app.gchr_atr_size_x[num] + app.gchr_atr_size_x[chk]) / 2;
        wk = (wk * par) / 100;
        wk_centor_x = x + app.gchr_atr_size_x[num] / 2;
        wk_centor_y = y + app.gchr_atr_size_y[num] / 2;
        chr_centor_x = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
        chr_centor_y = app.gchr_y[chk] + app.gchr_atr_size_y[chk]/ 2;
        area = sub_dis_get(
                app, wk_centor_x, wk_centor_y,
                chr_centor_x, chr_centor_y
            );
        if(area <= wk){
            ret = chk;
        }
    }
    return ret;
}

    /// <summary>
    /// Tracks which players stand on character num in the bits of scr_flg[6], and starts num's
    /// script when that set goes from empty to non-empty or back.
    /// </summary>
    void switch_on_chr_chk(GameLib app, int num){
        int    i;
        int add_bit, p1_get, now_num, set_num, p_num, idx, count;
        add_bit = p1_get = now_num = set_num = 0;
        p_num = 2;
        idx = 6;
        count = 0;
        int net_f = app.scr_hensu[269 + app.ply_sub_num];
        // Runs only while the player's fine position ply_fmov equals its gchr position times
        // 65536. Otherwise count stays 0 and the stored bits are left as they are.
        int set_x = app.gchr_x[app.plyIdx] * 65536;
        int set_y = app.gchr_y[app.plyIdx] * 65536;
        if(app.ply_fmov_x[app.plyIdx] == set_x && app.ply_fmov_y[app.plyIdx] == set_y){
            for(i = 0;i < p_num;i ++){
                // Player 0 or 1 is tested when it is plyIdx, or when both players are active per
                // scr_hensu[4000] bit 2 and net_f is 0 or 1.
                if(!(i == app.plyIdx || (net_f >= 0 && net_f < 2 && (app.scr_hensu[4000] & 2) != 0))){
                    continue;
                }
                // A player already recorded on the character (bit 1 + i) is tested with reach 80
                // instead of KEY_DIR_ANA_ALL.
                int area = KEY_DIR_ANA_ALL;
                if((app.scr_flg[idx] & 1 << (1 + i)) != 0){
                    area = 80;
                }
                if(chr_area_hit_chk(
                        app, num, app.gchr_x[num],
                        app.gchr_y[num], i, area
                    ) != -1){
                    // Player i owns bit 1 + i, so players 0 and 1 use values 2 and 4.
                    add_bit |= 1 << (1 + i);
                }
                count = 1;
            }
        }
        // The event fires on a change between zero and nonzero only. Going from player 0 alone to
        // both players stores the new mask without firing.
        if(count != 0){
            now_num = -1;
            if(app.scr_flg[idx] == (sbyte)0){
                if(add_bit != 0){
                    now_num = num;
                }
            } else {
                if(add_bit == 0){
                    now_num = num;
                }
            }
            app.scr_flg[idx] = (sbyte)add_bit;
            if(now_num != -1){
                app.scr_hensu[KEY_DIR_SC_DN] = 1;
                Scr_event_go_chk(app, (short)num);
            }
        }
    }

    /// <summary>
    /// While flag KEY_DIR_2 is clear, counts gchr_think_cnt down once per call and clears flag bit
    /// 32. At zero it sets KEY_DIR_2, which stops further calls from changing anything.
    /// </summary>
    void tbox_tmp_think(GameLib app, int num){
        if((app.gchr_flg[num] & KEY_DIR_2) == 0 &&
                app.gchr_think_cnt[num] > 0){
            app.gchr_think_cnt[num] --;
            app.gchr_flg[num] &= ~32;
            // From 5 down, the even counts 4, 2 and 0 set KEY_DIR_18, which this method never
            // clears. That flag removes the character from the overlap tests in this class.
            if(app.gchr_think_cnt[num] < 6 && (app.gchr_think_cnt[num] & 1) == 0){
                app.gchr_flg[num] |= KEY_DIR_18;
            }
            if(app.gchr_think_cnt[num] == 0){
                app.gchr_flg[num] |= KEY_DIR_2;
            }
        }
    }

    /// <summary>
    /// False when the tile's attribute lies between atrWlk[KEY_DIR_7] and atrWlk[3] inclusive, true
    /// otherwise. map_fal_chk uses the same band.
    /// </summary>
    bool nul_floor_chk(GameLib app, int x, int y){
        int hit;
        int map_x = x / 60;
        int map_y = y / 60;
        hit = app.map_data[map_x][map_y] & 4095;
        if(hit >= app.atrWlk[KEY_DIR_7] && hit <= app.atrWlk[3]){
            return false;
        }
        return true;
    }

/// <summary>
/// Returns the highest-index live move_type 5 character under num's probe point, or -1. The probe
/// is num's horizontal centre plus ofsx. Vertically it is the top plus ofsy when ofsy is negative,
/// otherwise the bottom minus one step plus ofsy.
/// </summary>
int mov_flo_dis_chk(GameLib app, int num, int ofsx, int ofsy){
    int    i;
    int wk_x, wk_y, down_xx, wk3, wk4;
    wk_x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2 + ofsx;
    // down_xx is num's bottom edge. A negative ofsy sets it to -1, so the player's depth tests
    // below always pass.
    if(ofsy < 0){
        wk_y = app.gchr_y[num] + ofsy;
        down_xx = -1;
    }else{
        wk_y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - (60 / cel_move_cnt)) + ofsy;
        down_xx = app.gchr_y[num] + app.gchr_atr_size_y[num];
    }
    for(i = app.eveChrCnt-1;i >= 0;i --){
        if(app.gchr_move_type[i] == 5 && gchr_chk_life(app, i)){
            // For the player: the probe must be inside the character's box, edges included. num's
            // bottom must also be no more than three steps below the box when now_mov_flg is 0, or
            // one step otherwise.
            if(app.plyIdx == num){
            wk3 = app.gchr_atr_size_x[i];
            wk4 = app.gchr_atr_size_y[i];
            if(wk_x >= app.gchr_x[i] && wk_x <= app.gchr_x[i] + wk3 &&
                    wk_y >= app.gchr_y[i] && wk_y <= app.gchr_y[i] + wk4){
                if(app.now_mov_flg == 0){
                    if(down_xx <= app.gchr_y[i] + wk4 + (60 / cel_move_cnt) * 3){
                        break;
                    }
                } else if(down_xx <= app.gchr_y[i] + wk4 + (60 / cel_move_cnt)){
                    break;
                }
            }
            } else if(app.lif_thw_flg == 0){
            wk3 = app.gchr_atr_size_x[i];
            wk4 = app.gchr_atr_size_y[i];
            if(wk_x >= app.gchr_x[i] && wk_x <= app.gchr_x[i] + wk3){
                if(num == app.plyIdx ||
                        num == app.ply_sub_num){
                    if(ofsy == 0 && ofsx == 0){
                    if(wk_y <= app.gchr_y[i] + wk4 / 2){
                        if(wk_y + (60 / cel_move_cnt) >= app.gchr_y[i] && wk_y + (60 / cel_move_cnt) <= app.gchr_y[i] + wk4){
                            break;
                        }
                    }else{
                        if(wk_y - (60 / cel_move_cnt) >= app.gchr_y[i] && wk_y - (60 / cel_move_cnt) <= app.gchr_y[i] + wk4 / 2 + ((60 / cel_move_cnt) * 2)){
                            break;
                        }
                    }
                    } else {
                        if(wk_y + (60 / cel_move_cnt) >= app.gchr_y[i] && wk_y + (60 / cel_move_cnt) <= app.gchr_y[i] + wk4){
                            break;
                        }
                    }
                } else {
                    if(wk_y + (60 / cel_move_cnt) >= app.gchr_y[i] && wk_y + (60 / cel_move_cnt) <= app.gchr_y[i] + wk4){
                        break;
                    }
                }
            }
            } else if(app.gchr_char_type[num] == 0){
            wk3 = app.gchr_atr_size_x[i];
            wk4 = app.gchr_atr_size_y[i];
            if(wk_x > app.gchr_x[i] && wk_x < app.gchr_x[i] + wk3 &&
                    wk_y > app.gchr_y[i] && wk_y < app.gchr_y[i] + wk4){
                break;
            }
            }else{
                return -1;
            }
        }
    }
    return i;
}

    /// <summary>
    /// Returns 1 when num should fall and 0 otherwise. Nothing falls while scr_hensu[3] equals
    /// KEY_DIR_MENU or ply_ent_flg is set.
    /// </summary>
    int map_fal_chk(GameLib app, int num){
        if(app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0){
            return 0;
        }
        int wk_y;
        int wk_x2;
        int wk_y2;
        int work;
        int wk2;
        // The cell under num's centre is tested first, then the cell three quarters of the way
        // down its box. Both must have attributes in atrWlk[KEY_DIR_7]..atrWlk[3].
        wk_x2 = (app.gchr_x[num] + app.gchr_atr_size_x[num] / 2) / 60;
        wk_y2 = (app.gchr_y[num] + app.gchr_atr_size_y[num] / 2) / 60;
        wk2 = map_hit_get(app, num, wk_x2, wk_y2, 0);
        if(wk2 >= app.atrWlk[KEY_DIR_7] && wk2 <= app.atrWlk[3]){
            wk_y = (app.gchr_y[num] + (app.gchr_atr_size_y[num] * 3) / 4) / 60;
            work = map_hit_get(app, num, wk_x2, wk_y, 0);
            if(work < app.atrWlk[KEY_DIR_7] || work > app.atrWlk[3]){
                return 0;
            } else {
            // A cobweb found by cobweb_pos_chk at the centre cell's corner stops the fall.
            if(cobweb_pos_chk(app, wk_x2 * 60,
                wk_y2 * 60) != -1){
                return 0;
            }
            return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Adjusts speed spd by the tile num is about to enter. mod 0 uses gchr_move_muki, probes the
    /// centre after the move, and may halve spd. Nonzero mod uses gchr_muki, probes the leading
    /// edge, and may cut spd to the distance left to a cell edge.
    /// </summary>
    int    mov_srp_chk(GameLib app, int num, int spd, int mod){
        int map_x, map_y, wk, work, muki;
        muki = mod != 0 ? app.gchr_muki[num] : app.gchr_move_muki[num];
        map_x = muki_pos_get2(
                app, 0,
                app.gchr_x[num], (sbyte)muki, spd
            );
        map_y = muki_pos_get2(
                app, 1,
                app.gchr_y[num], (sbyte)muki, spd
            );
        // Pulls the probe back one unit for some facings before centring it: y for 1, 4 and 5, x
        // for 2, 5 and 6, and +1 x for 4.
        if(mod == 0){
            switch(muki){
                case  1:
                case  4:
                case  5:
                    map_y --;break;
            }
            switch(muki){
                case  2:
                case  5:
                case  6:
                    map_x --;break;
            }
            if(muki == 4){
                map_x ++;
            }
            wk = map_x + app.gchr_atr_size_x[num] / 2;
            work = map_y + app.gchr_atr_size_y[num] / 2;
        } else {
            // Even facings probe at mid-height and odd facings at mid-width. Facings 0 and 3 also
            // move to the far edge, width - 1 or height - 1.
            if((muki & 1) == 0){
                map_y += app.gchr_atr_size_y[num] / 2;
            } else {
                map_x += app.gchr_atr_size_x[num] / 2;
            }
            if(muki == 0){
                map_x += app.gchr_atr_size_x[num] - 1;
            }
            if(muki == 3){
                map_y += app.gchr_atr_size_y[num] - 1;
            }
            wk = map_x;
            work = map_y;
        }
        wk /= 60;
        work /= 60;
        int hit;
        hit = app.map_data[wk][work] & 8447;
        if(mod == 0){
            // The full speed is kept only on attributes above atrWlk[3] and up to atrWlk[5].
            // Anything else returns spd / 2, so speed 7 gives 3.
            if(hit > app.atrWlk[3] && hit <= app.atrWlk[5]){
                return spd;
            }
        } else {
            // Past atrWlk[3], the speed becomes the offset into the current cell: x 130 in the
            // cell starting at 120 gives 10. Facings 0 and 3 use the rest of the cell instead, 60
            // - 10 = 50, and an offset of 0 stays 0.
            if(hit > app.atrWlk[3]){
                if((muki & 1) == 0){
                    spd = (app.gchr_x[num] / 60) * 60 - app.gchr_x[num];
                } else {
                    spd = (app.gchr_y[num] / 60) * 60 - app.gchr_y[num];
                }
                if(spd < 0){spd *= -1;}
                if(muki == 0 || muki == 3){
                    if(spd > 0){
                        spd = 60 - spd;
                    }
                }
            }
            return spd;
        }
        return spd / 2;
    }

    /// <summary>
    /// Returns pos - 60 when pos lies ahead of num's own coordinate on that axis, and 0 otherwise.
    /// With gchr_x 100 and pos 180 it gives 120. Axis 0 applies only to odd move_muki and axis 1
    /// only to even, and chr_hit_chk_sub reads 0 as no extra point.
    /// </summary>
    int bos_correc_pos(GameLib app, int num, int cod, int pos){
        int work = 0;
        if(cod == 0 && (app.gchr_move_muki[num] & 1) == 1){
            if(pos - app.gchr_x[num] > 0){
                work = pos - 60;
            }
        }else if(cod == 1 && (app.gchr_move_muki[num] & 1) == 0){
            if(pos - app.gchr_y[num] > 0){
                work = pos - 60;
            }
        }
        return work;
    }

    /// <summary>
    /// Stores the ground height (low 4 bits) under each corner of num's object box: 0 top-left, 1
    /// top-right, 2 bottom-left, 3 bottom-right. Skipped while flg2 SYS_KEY_BUTTON_MOVE_END is set.
    /// </summary>
    void chr_height_set(GameLib app, int num){
        if((app.gchr_flg2[num] & SYS_KEY_BUTTON_MOVE_END) != 0){
            return;
        }
        int    i;
        int wk, wk2, wk3, wk4, map_x, map_y;
        wk3 = app.gchr_atr_size_x[num] - 1;
        wk4 = app.gchr_atr_size_y[num] - 1;
        for(i = 0;i < 4;i ++){
            wk = app.gchr_object_x[num];
            wk2 = app.gchr_object_y[num];
            switch(i){
                case 1:
                    wk += wk3;
                    break;
                case 2:
                    wk2 += wk4;
                    break;
                case 3:
                    wk += wk3;
                    wk2 += wk4;
                    break;
            }
            map_x = wk / 60;
            map_y = wk2 / 60;
            // A corner outside the map keeps its previous height.
            if(map_x >= 0 && map_x < app.map_size_x &&
                map_y >= 0 && map_y < app.map_size_y){
                app.gchr_height[num][i] = (sbyte)(app.map_dat_height[map_x][map_y] & 15);
            }
        }
    }

    /// <summary>
    /// Adds up the map row's entries before place pla, giving that place's starting offset, and 0
    /// for pla 0. Any mod other than 0 returns 0.
    /// </summary>
    int get_map_item_num2(GameLib app, int map, int pla, int mod){
        int ret;
        int i;
        ret = 0;
        for(i = 0;i < pla;i ++)
        {
            if(mod == 0)
            {
                ret += map_flo_max_tbl[map][i];
            }
        }
        return ret;
    }

    /// <summary>
    /// Empties the slot table in scr_hensu, which holds up to KEY_DIR_6 slots. The count is at
    /// 3736, and slot idx keeps x at 3740+idx, y at 3760+idx, the character index at 3780+idx, the
    /// image at 3800+idx and the direction at 3820+idx. Only the ids and the count are cleared.
    /// </summary>
    void sp_chr_init(GameLib app)
    {
        for(int i = 0; i < KEY_DIR_6; i ++)
            app.scr_hensu[3780+i] = 0;
        app.scr_hensu[3736]   = 0;
    }

    /// <summary>
    /// If num already has a slot, its stored position, image and direction are put back on it. Both
    /// gchr and object coordinates are set, and the direction goes to both facings.
    /// </summary>
    void sp_chr_req(GameLib app, int num)
    {
        int i, max;
        int idx = 0;
        max = app.scr_hensu[3736];
        for(i = 0;i < max;i ++)
        {
            idx = i;
            if(app.scr_hensu[3780+idx] == num){
                app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[3740+idx];
                app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[3760+idx];
                app.gchr_image_num[num] = (sbyte)(app.scr_hensu[3800+idx] & 0xff);
                app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)(app.scr_hensu[3820+idx] & 0xff);
                break;
            }
        }
        // Reached only when no slot matched. num is appended with its object position and current
        // image and facing, each masked to one byte. A full table leaves num unregistered.
        if(i == max && i < KEY_DIR_6){
            idx = i;
            app.scr_hensu[3780+idx] = (short)num;
            app.scr_hensu[3740+idx] = app.gchr_object_x[num];
            app.scr_hensu[3760+idx] = app.gchr_object_y[num];
            app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[num] & 0xff);
            app.scr_hensu[3820+idx] = (short)(app.gchr_muki[num] & 0xff);
            app.scr_hensu[3736] ++;
        }
    }

    /// <summary>
    /// Returns num's slot among the first count slots, or -1. Slots holding 0 are skipped, so
    /// character index 0 is never found here.
    /// </summary>
    int sp_chr_idx_get(GameLib app, int num)
    {
        int i;
        int ply_idx = -1;
        int max;
        max = app.scr_hensu[3736];
        for(i = 0;i < max;i ++)
        {
            int dt;

            dt = app.scr_hensu[3780+i];
            if(dt != 0)
            {
                if(dt == num)
                {
                    ply_idx = i;
                    break;
                }
            }
        }
        return ply_idx;
    }

    /// <summary>
    /// Records num's current gchr position, image and facing in its slot. Does nothing when num has
    /// no slot.
    /// </summary>
    void sp_chr_hensu_set(GameLib app, int num)
    {
        int idx = sp_chr_idx_get(app, num);
        if(idx >= 0)
        {
            app.scr_hensu[3740+idx] = app.gchr_x[num];
                app.scr_hensu[3760+idx] = app.gchr_y[num];
                app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[num] & 0xff);
                app.scr_hensu[3820+idx] = (short)(app.gchr_muki[num] & 0xff);
        }
    }

    /// <summary>
    /// Returns 1 as soon as a move_type 5 character or a registered character differs from its
    /// stored state, and 0 if none does.
    /// </summary>
    int sp_chr_save_chk(GameLib app)
    {
        int i, max, chr_idx, force_num, force_chr_id, hensu_idx;
        int ret = 0;
        force_num = app.scr_hensu[299];
        force_chr_id = app.scr_hensu[300];
        // Characters of move_type 5 are compared only when the entry for this map and place is
        // positive.
        max = map_flo_max_tbl[force_num][force_chr_id];
        if(max > 0){
            for(i = 2;i < app.eveChrCnt;i ++)
            {
                if(app.gchr_move_type[i] == 5 && gchr_chk_life(app, i))
                {
                    // ret only counts compared characters here. After flo_idx_max of them, the
                    // rest are skipped.
                    if(ret == app.flo_idx_max)continue;
                    hensu_idx = app.flo_start_idx + flo_thk_tbl[(int)app.gchr_think_val[i]][1];

                    // Each character has three stored values: x, y, and speed shifted left 8 ORed
                    // with move_muki. Speed 2 and facing 3 pack to 515.
                    if(app.scr_hensu[3737+hensu_idx] != app.gchr_x[i] ||
                    app.scr_hensu[3738+hensu_idx] != app.gchr_y[i] ||
                    app.scr_hensu[3739+hensu_idx] != ((short)((app.gchr_spd[i] << 8) | app.gchr_move_muki[i])))
                    {
                        return 1;
                    }
                    ret ++;
                }
            }
        }
        // Registered slots are compared with gchr_x/gchr_y, which sp_chr_hensu_set writes. Slots
        // holding index 0 are skipped.
        max = app.scr_hensu[3736];
        for(i = 0;i < max;i ++)
        {
            int idx = i;
            chr_idx = app.scr_hensu[3780 + idx];
            if(chr_idx > 0)
            {
                if(app.scr_hensu[3740 + idx] != app.gchr_x[chr_idx] ||
                    app.scr_hensu[3760 + idx] != app.gchr_y[chr_idx] ||
                    app.scr_hensu[3800 + idx] != (short)(
                    app.gchr_image_num[chr_idx] & 0xff) ||
                    app.scr_hensu[3820 + idx] != (short)(
                        app.gchr_muki[chr_idx] & 0xff))
                {
                    return 1;
                }
            }
        }
        return 0;
    }
}
