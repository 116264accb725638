/*
 * Runs one call of menu input and state handling. On each call menu_ctrl reads the key triggers in
 * app.joyTrg and app.joyCnt and advances the wait and animation counters. It then acts on the
 * first matching state: the close countdown, item use (mnuFlg bits 128 and 268435456), skill use
 * (bit 8192), an open submenu (bit KEY_DIR_2), or the top list. Almost all shared state lives on
 * app and in the app.scr_hensu array, so each branch reads values that other branches or earlier
 * calls wrote: selection indices, wait counters, dialog flags and use modes. Item and skill
 * effects write scr_hensu entries directly, queue sounds with snd_req_sub and messages with
 * dialog, and spend units through item_chk and item_reset. Every call ends by merging draw-request
 * bits into app.cptDrw.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Every result of this method is a write to app, app.scr_hensu, shared_data or this object's
    /// menu fields. The only early return is the skill whose hit value is 250; every other path
    /// runs to the draw-request merge at the end.
    /// </summary>
    private void menu_ctrl(GameLib app) {
        int idx;
        int tgt;
        int grp;
        int loop;
        int chr;
        int item_max;
        int tbox_bit;
        // key_sel records how a shortcut key was read this call. In the item and skill branches, 1
        // acts as a confirm, and in item use 2 and 3 pick max_use_mode. On the top list, 0 and 3
        // let a menu open or cycle the position list, while 1 only moves a cursor.
        int key_sel = 0;
        // When soft key 105 is reported down, _KEY_DIR_21 is ORed into joyTrg, and the rest of
        // this call treats it as a triggered key. The first argument is whether mnuFlg equals
        // KEY_DIR_18 exactly. The top-list shortcut handling tests this bit to set key_sel 3.
        if (IsButtonDownSoftKey(app.mnuFlg == KEY_DIR_18, 105)) {
            app.joyTrg |= _KEY_DIR_21;
        }
        // sftKeyChg is rewritten on each call unless bit 1048576 of mnuFlg is set or
        // kakin_shop_flg holds something other than 0 or 2. The default is 3. It becomes 0 while
        // menu_pos_spd_x is nonzero, or while entry 7 is selected with efe_draw_flg set. Later
        // branches may overwrite it again in the same call.
        if ((app.mnuFlg & 1048576) == 0 && (app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2)) {
            app.sftKeyChg = 3;
            if ((app.selMnu == 7 && app.efe_draw_flg != 0) || app.menu_pos_spd_x != 0) {
                app.sftKeyChg = 0;
            }
        }
        // menu_stat_img_set_flg packs a delay counter above bit 4 and an image number in the low
        // bits, each masked with KEY_DIR_1. The counter drops by one per call. On the call where
        // it reaches zero, the pattern set for that image number is loaded and the flag is
        // cleared. On any other call, the decremented counter is packed back with the same image
        // number.
        if (menu_stat_img_set_flg != 0) {
            int img_wait = (menu_stat_img_set_flg >> 4) & KEY_DIR_1;
            int img_no = menu_stat_img_set_flg & KEY_DIR_1;
            if (--img_wait == 0) {
                // Image numbers 0 to 4 each load a different pattern array and set index from the
                // "set1" group. Any other image number loads nothing, but the flag is still
                // cleared once the counter runs out.
                if (img_no == 0) {
                    image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 805, 0, KEY_ALL_WORK_IDX);
                } else if (img_no == 1) {
                    image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 858, 1, KEY_ALL_WORK_IDX);
                } else if (img_no == 2) {
                    image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 911, 2, KEY_ALL_WORK_IDX);
                } else if (img_no == 3) {
                    image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 966, 3, KEY_ALL_WORK_IDX);
                } else if (img_no == 4) {
                    image_ptn_set_name_png(app, "set1", 4, bup04_ptn, 1019, 4, KEY_ALL_WORK_IDX);
                }
                menu_stat_img_set_flg = 0;
            } else {
                menu_stat_img_set_flg = (sbyte) (((img_wait & KEY_DIR_1) << 4) | (img_no & KEY_DIR_1));
            }
        }
        // While menu_act_time is nonzero, soft keys are off and no other menu branch runs on this
        // call. A negative value only counts up toward zero. A positive value counts down and, on
        // the call it reaches zero, closes the menu. The cancel key on the top list sets it to 10,
        // so the close happens ten calls later.
        if (app.menu_act_time != 0) {
            app.sftKeyChg = 0;
            if (app.menu_act_time < 0) {
                app.menu_act_time++;
            } else if (app.menu_act_time > 0) {
                app.menu_act_time--;
                if (app.menu_act_time == 0) {
                    // Closing clears all of mnuFlg, bit 32 of cptDrw, scr_hensu[7] and bit 256 of
                    // joyTrg for the rest of this call. It also asks for a map redraw and restores
                    // sftKeyChg 2 unless a follow-up below changes it.
                    app.map_rewrite_flg = 1;
                    app.mnuFlg = 0;
                    shared_data.key_spr_not_draw = 0;
                    app.cptDrw &= -33;
                    app.scr_hensu[7] = 0;
                    app.joyTrg &= -257L;
                    app.sftKeyChg = 2;
                    // In phase KEY_DIR_SC_DN every menu return is killed and ply_next_pos_wait is
                    // set to 5. sftKeyChg2 becomes 5 only when scr_hensu[KEY_DIR_6] is at least 90
                    // and scr_hensu[184] is at least 10; otherwise it stays 0.
                    if (app.gamPha == KEY_DIR_SC_DN) {
                        kill_menu_ret_all(app);
                        app.sftKeyChg2 = 0;
                        if (app.scr_hensu[KEY_DIR_6] >= 90 && app.scr_hensu[184] >= 10) {
                            app.sftKeyChg2 = 5;
                        }
                        app.ply_next_pos_wait = 5;
                    } else if (app.btl_jump != 0) {
                        kill_menu_ret_all(app);
                        app.btl_jump = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                        // The selBtlBk cursor is rebuilt with four entries, or three once
                        // scr_hensu[KEY_DIR_6] reaches 95. The submenu back path in phase
                        // KEY_DIR_20 uses the same rule.
                        if (app.scr_hensu[KEY_DIR_6] < 95) {
                            sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
                        } else {
                            sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
                        }
                        app.ply_stat_draw_flg = 1;
                        app.sync_time = 80;
                        app.ply_stat_draw_flg = 2;
                        shared_data.key_spr_not_draw = 1;
                        // After the return, sync_time is 80, ply_stat_draw_flg ends at 2, key
                        // sprites are hidden, and sys_window_flg gains KEY_DIR_18.
                        shared_data.sys_window_flg |= KEY_DIR_18;
                    }
                }
            }
        } else if ((app.mnuFlg & 268435584) != 0) {
            // use_item_wait_cnt is the pause started when the last unit of an item has just been
            // spent. It counts down to KEY_DIR_1 and then waits for any trigger in mask 34048.
            // That trigger drops the use state and bit 128, and returns the cursor to the list.
            if (app.use_item_wait_cnt != 0) {
                if (app.use_item_wait_cnt > KEY_DIR_1) {
                    app.use_item_wait_cnt--;
                }
                if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048L) != 0) {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    } else {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    app.use_item_wait_cnt = 0;
                    app.use_item_num = -1;
                    app.use_item_chr = -1;
                    app.item_use_mode = 0;
                    app.mnuFlg &= -129;
                    efe_all_reset(0, 0);
                    // With no items left in the list, selSys goes back to 0 before the list cursor
                    // is rebuilt.
                    if (app.have_item_list_max <= 0) {
                        app.selSys = 0;
                    }
                    // sel_ctrl_init rebuilds the list cursor at selGrp with five entries. The
                    // cancel path at the end of item use makes the same call.
                    sel_ctrl_init(app, 1, app.selGrp, 5);
                    app.sub_cock_draw_cancel_flg = 0;
                    app.sftKeyChg2 = 0;
                }
            } else if ((app.mnuFlg & 268435456) != 0 && app.genFlg != 0) {
                if (app.selEqu != 9999 && app.selEqu > 0) {
                    app.selEqu--;
                }
                // Example: for selOpt -3, ten calls pass as delay, then genCnt goes 0, -1, -2, -3
                // over three calls, after which selEqu is 9999. If selOpt is 0, genCnt already
                // matches and the count finishes at once.
                if (app.selEqu == 0) {
                    if (app.genCnt != app.selOpt) {
                        if (app.selOpt < 0) {
                            app.genCnt--;
                        } else if (app.selOpt > 0) {
                            app.genCnt++;
                        }
                    } else {
                        app.selEqu = 9999;
                    }
                } else if (app.selEqu == 9999 && app.genCnt == app.selOpt && (app.joyTrg & 34048L) != 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] += (short) app.genCnt;
                    if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] < 0) {
                        app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 0;
                    } else if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] > 100) {
                        app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 100;
                    }
                    app.genFlg = 0;
                    // When no unit of use_item_num remains, the use state and bit 268435456 are
                    // dropped and the list is shown again. If units remain, the item-use state
                    // stays open for another use.
                    if (get_have_item_num(app, app.use_item_num, 0) == 0) {
                        app.use_item_num = -1;
                        app.use_item_chr = -1;
                        app.item_use_mode = 0;
                        app.mnuFlg &= -268435457;
                        efe_all_reset(0, 0);
                        app.sub_cock_draw_cancel_flg = 0;
                        if (app.have_item_list_max <= 0) {
                            app.selSys = 0;
                        }
                    }
                }
            } else {
                // Shortcut keys are read only when neither bit of mask 1280 is triggered. A key in
                // 3145728 sets key_sel from its index (index 6 gives 2, index 7 gives 3), and
                // these values later set max_use_mode. A key in 1032192 picks a target index. A
                // new index moves selUse, and in every case key_sel becomes 1, which confirms
                // below.
                key_sel = 0;
                if ((app.joyTrg & 1280L) == 0 && (app.joyTrg & 4177920L) != 0) {
                    if ((app.joyTrg & 3145728L) != 0) {
                        key_sel = 2 + get_sc_key_idx(app.joyTrg & 3145728L) - 6;
                    } else {
                        idx = get_sc_key_idx(app.joyTrg & 1032192L);
                        if (app.selUse != idx) {
                            app.selUse = idx;
                            if (app.item_use_mode == 2) {
                                key_sel = 1;
                            } else {
                                // Outside item_use_mode 2, the target cursor is rebuilt with
                                // player_max entries so that it matches the new selUse.
                                sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                key_sel = 1;
                            }
                        } else {
                            key_sel = 1;
                        }
                    }
                }
                // A press in mask 1280 or a shortcut leads to one of three outcomes. A confirm
                // (select while max_use_flg is not 2, or key_sel 1) applies the item when
                // item_use_mode is 1, or 2 with a nonzero selUse. key_sel 2 or 3, or max_use_flg 2
                // without the soft key, only changes max_use_mode. Anything else cancels item use.
                if ((app.joyTrg & 1280L) != 0 || key_sel != 0) {
                    string dia_str;
                    int use_num = 1;
                    bool dia_cnt = false;
                    if ((((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.max_use_flg != 2) || key_sel == 1) && (app.item_use_mode == 1 || (app.selUse != 0 && app.item_use_mode == 2))) {
                        // On confirm, a nonzero max_use_flg is reset to 1. With max_use_mode set,
                        // use_num comes from scr_flg[660 + item id], so the effect loops below
                        // repeat up to that many times for one confirm. Otherwise a single use is
                        // applied.
                        if (app.max_use_flg != 0) {
                            app.max_use_flg = 1;
                        }
                        if (app.max_use_mode != 0) {
                            use_num = app.scr_flg[660 + app.have_item_list[app.itemIdx]];
                        }
                        // use_flg starts at 1, and any branch that finds the item useless sets it
                        // to 0. hit_cnt counts targets changed in the latest repeat, and
                        // effect_cnt counts repeats that changed anything. Spending at the end
                        // checks all three, so a partial success still spends the item even after
                        // a full target has zeroed use_flg.
                        int use_flg = 1;
                        int hit_cnt = 0;
                        bool gen_start = false;
                        bool snd_flg = false;
                        int effect_cnt = 0;
                        app.joy_wait = 3L;
                        // Column 0 of item_dat_tbl is the item type. Type KEY_DIR_6 has its own
                        // branch. Any type with bit KEY_DIR_2 goes through the effect chain keyed
                        // by column 2. Every other type gets the cannot-use dialog. item_use_mode
                        // 4 skips all effects.
                        sbyte itype = (sbyte) item_dat_tbl[(int) app.have_item_list[app.itemIdx]][0];
                        if (app.item_use_mode != 4) {
                            // Type KEY_DIR_6 items index two scr_hensu ranges, 3591 and 3629, by
                            // item id minus 57. The first use sets the 3591 entry to 1 and counts
                            // the event with Update_Counter. Later uses add 5 to the 3629 entry
                            // and clamp it to 98. The item is refused once the entry plus one
                            // reaches 99.
                            if (itype == KEY_DIR_6) {
                                app.dialogFlg = 2;
                                if (app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3591] == 0) {
                                    app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3591] = (short) 1;
                                    if (japan) {
                                        dialog(app, get_pname_chg(app, otomon_name[app.have_item_list[app.itemIdx] - 57]) + "をエイユウとして解放しました！");
                                    } else {
                                        dialog(app, get_pname_chg(app, e_otomon_name[app.have_item_list[app.itemIdx] - 57]) + " released as a buddy!");
                                    }
                                    Update_Counter(app, 1039, 1);
                                } else if (app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] + 1 >= 99) {
                                    use_flg = 0;
                                    if (japan) {
                                        dialog(app, "このエイユウは既にＬＶＭＡＸです。");
                                    } else {
                                        dialog(app, "Already at max level!");
                                    }
                                } else {
                                    // The dialog prints the entry plus one. Example: 90 becomes 95
                                    // and shows 96; 95 becomes 100, is clamped to 98 and shows 99,
                                    // after which further uses are refused.
                                    app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] = (short) (app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] + 5);
                                    if (app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] >= 99) {
                                        app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] = (short) 98;
                                    }
                                    if (japan) {
                                        dialog(app, get_pname_chg(app, otomon_name[app.have_item_list[app.itemIdx] - 57]) + "のＬＶが" + get_str_large_num(app, app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] + 1, 1) + "になりました！");
                                    } else {
                                        dialog(app, get_pname_chg(app, e_otomon_name[app.have_item_list[app.itemIdx] - 57]) + " leveled up to " + get_str_large_num(app, app.scr_hensu[(app.have_item_list[app.itemIdx] - 57) + 3629] + 1, 1) + "!");
                                    }
                                    // If that index equals scr_hensu[248] or scr_hensu[249],
                                    // otomon_hp_mp_reset is called with 0 or 1 respectively.
                                    if (app.have_item_list[app.itemIdx] - 57 == app.scr_hensu[248]) {
                                        otomon_hp_mp_reset(app, 0);
                                    } else if (app.have_item_list[app.itemIdx] - 57 == app.scr_hensu[249]) {
                                        otomon_hp_mp_reset(app, 1);
                                    }
                                }
                            } else if ((itype & KEY_DIR_2) != 0) {
                                // eff_no is column 2 of the item entry. The chain below tests
                                // ranges and exact values in order, so a value caught by an
                                // earlier range never reaches a later equality test. tgt starts as
                                // scr_hensu[269 + selUse]. The single-target branches use it as
                                // is, and the slot loops overwrite it.
                                int eff_no = item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2];
                                int max_val;
                                short add_val;
                                int[] heal = new int[2];
                                int cur_val = 0;
                                int max_cnt;
                                short tai_cnt = 1;
                                short side;
                                tgt = app.scr_hensu[269 + app.selUse];
                                // Effects up to 8 add item_heal_hp_add_tbl[eff_no - 1] to the
                                // value sint_get2 returns for entries 394+tgt and 1115+tgt. That
                                // value is capped by chr_para_get(tgt, 8). Effects 6 to 8 cover
                                // leader_num_get groups, and the others cover only group selUse.
                                // Each group is the slot pair scr_hensu[1050 + grp] and
                                // scr_hensu[1050 + grp + 3].
                                if (eff_no <= 8) {
                                    if (eff_no >= 6) {
                                        tai_cnt = (short) leader_num_get(app);
                                    }
                                    for (loop = 0; loop < use_num; loop++) {
                                        hit_cnt = 0;
                                        for (idx = 0; idx < tai_cnt; idx++) {
                                            if (tai_cnt > 1) {
                                                grp = idx;
                                            } else {
                                                grp = app.selUse;
                                            }
                                            // The amount is split in half between the two slots. A
                                            // half larger than a slot's room (cap minus current)
                                            // passes its excess to the other slot. Example: amount
                                            // 100, with room 20 in slot 0 and room 200 in slot 1,
                                            // starts as 50/50 and ends as 20/80. Halving drops one
                                            // unit from odd amounts: 101 gives 50/50.
                                            heal[0] = heal[1] = item_heal_hp_add_tbl[eff_no - 1] / 2;
                                            for (side = 0; side < 2; side++) {
                                                tgt = app.scr_hensu[1050 + grp + side * 3];
                                                if (tgt != -1) {
                                                    if (heal[side] > chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt)) {
                                                        if (side == 0) {
                                                            heal[1] += heal[0] - (chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt));
                                                            heal[0] = chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt);
                                                        } else {
                                                            heal[0] += heal[1] - (chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt));
                                                            heal[1] = chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt);
                                                        }
                                                    }
                                                } else {
                                                    // An empty slot (-1) resets both halves to the full
                                                    // amount, so a group with one filled slot gives that
                                                    // slot everything. Excess moved back from slot 1 to
                                                    // slot 0 is not rechecked here; the apply loop
                                                    // clamps it to the cap.
                                                    heal[0] = heal[1] = item_heal_hp_add_tbl[eff_no - 1];
                                                }
                                            }
                                            // A slot is raised only when its current value is
                                            // above 0 and below the cap, and the result is clamped
                                            // to the cap. A slot at 0 or already full zeroes
                                            // use_flg but does not stop the other slots. Sound
                                            // KEY_DIR_4 plays for the first slot changed in this
                                            // confirm; later slots only set snd_flg.
                                            for (side = 0; side < 2; side++) {
                                                tgt = app.scr_hensu[1050 + grp + side * 3];
                                                if (tgt < 0) {
                                                    continue;
                                                }
                                                max_val = chr_para_get(app, tgt, 8);
                                                if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) < max_val) {
                                                    if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > 0) {
                                                        sint_add2(app, app.scr_hensu, 394 + tgt, 1115 + tgt, heal[side]);
                                                        if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > max_val) {
                                                            sint_set2(app, app.scr_hensu, 394 + tgt, 1115 + tgt, max_val);
                                                        }
                                                        app.cptDrw |= 2;
                                                        if (!dia_cnt) {
                                                            snd_req_sub(app, KEY_DIR_4, 1);
                                                            dia_cnt = true;
                                                        }
                                                        snd_flg = true;
                                                        hit_cnt++;
                                                    } else {
                                                        use_flg = 0;
                                                    }
                                                } else {
                                                    use_flg = 0;
                                                }
                                            }
                                        }
                                        // A repeat that changed nothing ends the loop when several
                                        // uses were requested, so later repeats never run.
                                        // Example: with use_num 5, if the fourth repeat finds
                                        // every slot full, effect_cnt ends at 3.
                                        if (hit_cnt != 0) {
                                            effect_cnt++;
                                        } else if (use_num > 1) {
                                            break;
                                        }
                                    }
                                    // If no repeat changed anything, dialogFlg 2 and the at-max
                                    // message are set. use_flg has already been zeroed by the slot
                                    // checks.
                                    if (effect_cnt == 0) {
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "すでに最大値なので使用できません！");
                                        } else {
                                            dialog(app, "Already at max!");
                                        }
                                    }
                                } else if (eff_no <= KEY_DIR_SC_DN) {
                                    if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > 0) {
                                        for (loop = 0; loop < use_num; loop++) {
                                            hit_cnt = 0;
                                            for (side = 0; side < 2; side++) {
                                                tgt = app.scr_hensu[1050 + app.selUse + side * 3];
                                                if (tgt < 0) {
                                                    continue;
                                                }
                                                // The cap is the sum of entries 418, 554 and 730 for
                                                // that id. Example: 40 + 10 + 5 = 55, so a current
                                                // 50 plus an add of 20 is clamped to 55. A slot
                                                // already at the cap zeroes use_flg.
                                                max_val = (short) (app.scr_hensu[418 + tgt] + app.scr_hensu[554 + tgt] + app.scr_hensu[730 + tgt]);
                                                if (app.scr_hensu[410 + tgt] < max_val) {
                                                    add_val = item_heal_mp_add_tbl[eff_no - 9];
                                                    app.scr_hensu[410 + tgt] += add_val;
                                                    if (app.scr_hensu[410 + tgt] > max_val) {
                                                        app.scr_hensu[410 + tgt] = (short) max_val;
                                                    }
                                                    app.cptDrw |= 2;
                                                    if (!dia_cnt) {
                                                        snd_req_sub(app, KEY_DIR_4, 1);
                                                        dia_cnt = true;
                                                    }
                                                    snd_flg = true;
                                                    hit_cnt++;
                                                } else {
                                                    use_flg = 0;
                                                }
                                            }
                                            if (hit_cnt != 0) {
                                                effect_cnt++;
                                            } else if (use_num > 1) {
                                                break;
                                            }
                                        }
                                        if (effect_cnt == 0) {
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                dialog(app, "すでに最大値なので使用できません！");
                                            } else {
                                                dialog(app, "Already at max!");
                                            }
                                        }
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no <= KEY_DIR_5) {
                                    if (eff_no >= KEY_DIR_4) {
                                        tai_cnt = (short) leader_num_get(app);
                                    }
                                    for (loop = 0; loop < use_num; loop++) {
                                        hit_cnt = 0;
                                        for (idx = 0; idx < tai_cnt; idx++) {
                                            if (tai_cnt > 1) {
                                                grp = idx;
                                            } else {
                                                grp = app.selUse;
                                            }
                                            heal[0] = heal[1] = item_heal_hmp_add_tbl[0][eff_no - 14] / 2;
                                            for (side = 0; side < 2; side++) {
                                                tgt = app.scr_hensu[1050 + grp + side * 3];
                                                if (tgt != -1) {
                                                    if (heal[side] > chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt)) {
                                                        if (side == 0) {
                                                            heal[1] += heal[0] - (chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt));
                                                            heal[0] = chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt);
                                                        } else {
                                                            heal[0] += heal[1] - (chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt));
                                                            heal[1] = chr_para_get(app, tgt, 8) - sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt);
                                                        }
                                                    }
                                                } else {
                                                    heal[0] = heal[1] = item_heal_hmp_add_tbl[0][eff_no - 14];
                                                }
                                            }
                                            for (side = 0; side < 2; side++) {
                                                tgt = app.scr_hensu[1050 + grp + side * 3];
                                                if (tgt < 0) {
                                                    continue;
                                                }
                                                // For each live slot, use_flg is set to 2 and loses
                                                // one for each of the two values already at its cap.
                                                // It ends at 0 only when both were full. Any nonzero
                                                // result counts a hit and is reset to 1. A slot
                                                // whose split value is 0 or below is skipped without
                                                // touching use_flg.
                                                if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > 0) {
                                                    use_flg = 2;
                                                    max_val = chr_para_get(app, tgt, 8);
                                                    if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) < max_val) {
                                                        sint_add2(app, app.scr_hensu, 394 + tgt, 1115 + tgt, heal[side]);
                                                        if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > max_val) {
                                                            sint_set2(app, app.scr_hensu, 394 + tgt, 1115 + tgt, max_val);
                                                        }
                                                    } else {
                                                        use_flg--;
                                                    }
                                                    max_val = (short) (app.scr_hensu[418 + tgt] + app.scr_hensu[554 + tgt] + app.scr_hensu[730 + tgt]);
                                                    if (app.scr_hensu[410 + tgt] < max_val) {
                                                        add_val = (short) item_heal_hmp_add_tbl[1][eff_no - 14];
                                                        app.scr_hensu[410 + tgt] += add_val;
                                                        if (app.scr_hensu[410 + tgt] > max_val) {
                                                            app.scr_hensu[410 + tgt] = (short) max_val;
                                                        }
                                                    } else {
                                                        use_flg--;
                                                    }
                                                    if (use_flg != 0) {
                                                        use_flg = 1;
                                                        app.cptDrw |= 2;
                                                        if (!dia_cnt) {
                                                            snd_req_sub(app, KEY_DIR_4, 1);
                                                            dia_cnt = true;
                                                        }
                                                        snd_flg = true;
                                                        hit_cnt++;
                                                    }
                                                }
                                            }
                                        }
                                        if (hit_cnt != 0) {
                                            effect_cnt++;
                                        } else if (use_num > 1) {
                                            break;
                                        }
                                    }
                                    if (effect_cnt == 0) {
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "すでに最大値なので使用できません！");
                                        } else {
                                            dialog(app, "Already at max!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_7) {
                                    if ((app.scr_hensu[1040 + tgt] & SYS_KEY_BUTTON_OFF) != 0) {
                                        app.scr_hensu[1040 + tgt] &= -513;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                        snd_flg = true;
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_8) {
                                    if ((app.scr_hensu[1040 + tgt] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                                        app.scr_hensu[1040 + tgt] &= -1025;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                        snd_flg = true;
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_6) {
                                    if ((app.scr_hensu[1040 + tgt] & 7680) != 0) {
                                        app.scr_hensu[1040 + tgt] &= 16384;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                        snd_flg = true;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int) app.use_item_num]);
                                            }
                                            dialog(app, "状態異常が回復しました。");
                                        } else {
                                            if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int) app.use_item_num]);
                                            }
                                            dialog(app, "Abnormal status cured!");
                                        }
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_MAX) {
                                    if ((app.scr_hensu[1040 + tgt] & 7680) != 0) {
                                        app.scr_hensu[1040 + tgt] &= 24576;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                        snd_flg = true;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int) app.use_item_num]);
                                            }
                                            dialog(app, "状態異常が回復しました。");
                                        } else {
                                            if (get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int) app.use_item_num]);
                                            }
                                            dialog(app, "Abnormal status cured!");
                                        }
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == 72) {
                                    if ((app.scr_hensu[1040 + tgt] & 8192) != 0) {
                                        app.scr_hensu[1040 + tgt] &= -8193;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                        snd_flg = true;
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == 61) {
                                    if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) <= 0) {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません!");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    } else if ((app.scr_hensu[1040 + tgt] & 16384) == 0) {
                                        app.scr_hensu[1040 + tgt] |= 16384;
                                        app.scr_hensu[1029 + tgt] = 0;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                    } else if (fly_down_chk(app, btl_narabi_idx_get(app, tgt)) != 0) {
                                        app.scr_hensu[1040 + tgt] &= -16385;
                                        app.scr_hensu[1029 + tgt] = 0;
                                        app.cptDrw |= 2;
                                        snd_req_sub(app, KEY_DIR_18, 1);
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "効果がありませんでした!");
                                        } else {
                                            dialog(app, "No effect!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_24) {
                                    app.scr_hensu[1095] = 0;
                                    app.scr_hensu[1094] = (short) (cel_move_cnt * 200);
                                    snd_req_sub(app, KEY_DIR_18, 1);
                                    snd_flg = true;
                                    app.scr_hensu[3] = KEY_DIR_23;
                                    app.scr_hensu[0] = 1;
                                    app.map_rewrite_flg = 1;
                                    app.mnuFlg = 0;
                                    app.scr_hensu[7] = 0;
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    app.not_flip_cnt = 2;
                                    app.encount_off_mode = 0;
                                    kill_menu_ret_all(app);
                                    shared_data.key_spr_not_draw = 0;
                                } else if ((eff_no >= KEY_DIR_17 && eff_no < KEY_DIR_24) || eff_no == 71 || eff_no == 74 || eff_no == 75) {
                                    if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > 0) {
                                        max_val = 9999;
                                        if (eff_no == KEY_DIR_17) {
                                            max_val = 99999;
                                        } else if (eff_no == KEY_DIR_18) {
                                            max_val = 9999;
                                        }
                                        max_cnt = 0;
                                        // Effects 74 and 75 record the amount added per stat index
                                        // in get_cnt so the dialog can list each one. For 74 the
                                        // step is KEY_DIR_6 when column 1 of the item entry is 0,
                                        // or KEY_DIR_26 otherwise. Effect 75 replaces it with 100
                                        // or 200.
                                        if (eff_no == 74 || eff_no == 75) {
                                            int[] get_cnt = new int[6];
                                            bool[] set_flg = new bool[4];
                                            int can_add = 0;
                                            if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][1] == 0) {
                                                add_val = KEY_DIR_6;
                                            } else {
                                                add_val = KEY_DIR_26;
                                            }
                                            for (loop = 0; loop < use_num; loop++) {
                                                hit_cnt = 0;
                                                // Effect 74 raises at most two of stats 2 to 5 per
                                                // repeat, picked at random among those below
                                                // max_val. set_cnt counts the eligible stats and is
                                                // capped at 2. The pick loop redraws (idx--)
                                                // whenever srnd lands on a stat that is full or
                                                // already chosen. Example: with only stats 3 and 5
                                                // eligible, set_cnt is 2 and both are raised.
                                                if (eff_no == 74) {
                                                    can_add = 0;
                                                    int set_cnt = 0;
                                                    for (idx = 0; idx < 4; idx++) {
                                                        if (get_stat(app, tgt, 2 + idx, 2) < max_val) {
                                                            can_add = 1;
                                                            set_cnt++;
                                                        } else if (get_stat(app, tgt, 2 + idx, 2) >= max_val) {
                                                            // max_cnt counts stats found at max_val. It is read
                                                            // only for the failure message, where 4 means every
                                                            // stat of 74 was full.
                                                            max_cnt++;
                                                        }
                                                        set_flg[idx] = false;
                                                    }
                                                    if (can_add != 0) {
                                                        if (set_cnt > 2) {
                                                            set_cnt = 2;
                                                        }
                                                        for (idx = 0; idx < set_cnt; idx++) {
                                                            int rnd_idx = srnd(app) % 4;
                                                            if (get_stat(app, tgt, 2 + rnd_idx, 2) < max_val && !set_flg[rnd_idx]) {
                                                                set_flg[rnd_idx] = true;
                                                            } else {
                                                                idx--;
                                                            }
                                                        }
                                                        for (idx = 0; idx < 4; idx++) {
                                                            if (set_flg[idx]) {
                                                                cur_val = get_stat(app, tgt, 2 + idx, 2);
                                                                if (cur_val < max_val) {
                                                                    stat_add_set(app, tgt, 2 + idx, add_val, 1);
                                                                    hit_cnt++;
                                                                    get_cnt[2 + idx] += add_val;
                                                                }
                                                            }
                                                        }
                                                    }
                                                } else {
                                                    // Effect 75 adds 100 or 200 to stat 0 while it is
                                                    // below 99999 and refills the split value to the new
                                                    // cap. When btl_tairetu_idx_get puts the target
                                                    // below 3 and the pair slot there holds an id of 6
                                                    // or more, that id minus 6 is passed to
                                                    // otomon_hp_mp_max_reset and otomon_hp_mp_reset.
                                                    if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][1] == 0) {
                                                        add_val = (short) 100;
                                                    } else {
                                                        add_val = (short) 200;
                                                    }
                                                    can_add = 0;
                                                    set_flg[0] = set_flg[1] = false;
                                                    if (get_stat(app, tgt, 0, 2) < 99999) {
                                                        can_add = 1;
                                                        set_flg[0] = true;
                                                    } else if (get_stat(app, tgt, 0, 2) >= 99999) {
                                                        max_cnt++;
                                                    }
                                                    if (!set_flg[0]) {
                                                        max_cnt++;
                                                    }
                                                    if (can_add != 0) {
                                                        if (get_stat(app, tgt, 0, 2) < 99999 && set_flg[0]) {
                                                            stat_add_set(app, tgt, 0, add_val, 1);
                                                            hit_cnt++;
                                                            get_cnt[0] += add_val;
                                                            sint_set2(app, app.scr_hensu, 394 + tgt, 1115 + tgt, chr_para_get(app, tgt, 8));
                                                        }
                                                        int tai_idx = btl_tairetu_idx_get(app, tgt);
                                                        if (tai_idx < 3 && app.scr_hensu[1050 + tai_idx + 3] >= 6) {
                                                            otomon_hp_mp_max_reset(app, app.scr_hensu[1050 + tai_idx + 3] - 6);
                                                            otomon_hp_mp_reset(app, app.scr_hensu[1050 + tai_idx + 3] - 6);
                                                        }
                                                    }
                                                }
                                                if (hit_cnt != 0) {
                                                    effect_cnt++;
                                                } else if (use_num > 1) {
                                                    break;
                                                }
                                            }
                                            // When nothing was raised, max_cnt chooses the
                                            // message: the plain at-max text, or a two-part text
                                            // naming the full base values with the cannot-use line
                                            // in diaSubStr. A repeat with no hit breaks the loop
                                            // when several uses were asked, so at this point
                                            // max_cnt holds the counts of one repeat only.
                                            app.dialogFlg = 2;
                                            if (effect_cnt == 0) {
                                                use_flg = 0;
                                                if (japan) {
                                                    if ((eff_no == 74 && max_cnt < 4) || (eff_no == 75 && max_cnt < 2)) {
                                                        dialog(app, "すでに最大値なので使用できません！");
                                                    } else {
                                                        app.diaSubStr = "使用できません！";
                                                        if (eff_no == 74) {
                                                            dialog(app, "全パラメータの基本値が最大値なので");
                                                        } else {
                                                            dialog(app, "ＨＰの基本値が最大値なので");
                                                        }
                                                    }
                                                } else if ((eff_no == 74 && max_cnt < 4) || (eff_no == 75 && max_cnt < 2)) {
                                                    dialog(app, "Already at max!");
                                                } else {
                                                    app.diaSubStr = "Cannot use!";
                                                    if (eff_no == 74) {
                                                        dialog(app, "All base parameters are at max.");
                                                    } else {
                                                        dialog(app, "HP parameter is at max.");
                                                    }
                                                }
                                            } else {
                                                // The success text lists each raised stat with its
                                                // total. For 74, the first two stats go into
                                                // dia_str, and any further ones go into str_set,
                                                // which becomes diaSubStr. The closing word joins
                                                // str_set once three or more stats were listed.
                                                // Example: totals for STR, VIT and INT give dia_str
                                                // with STR and VIT, and str_set with INT and the
                                                // closing word.
                                                string str_set = "";
                                                snd_req_sub(app, KEY_DIR_18, 1);
                                                snd_flg = true;
                                                app.cptDrw |= 2;
                                                dia_str = "";
                                                if (eff_no == 74) {
                                                    string[] str_stat = {"ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
                                                    string[] str_stat_en = {"STR", "VIT", "INT", "SPD"};
                                                    grp = 0;
                                                    for (idx = 0; idx < 4; idx++) {
                                                        if (get_cnt[idx + 2] != 0) {
                                                            if (grp < 2) {
                                                                if (japan) {
                                                                    if (dia_str != "") {
                                                                        dia_str += "、";
                                                                    }
                                                                    dia_str += str_stat[idx] + "が" + get_str_large_num(app, get_cnt[idx + 2], 1);
                                                                } else {
                                                                    if (dia_str != "") {
                                                                        dia_str += ", ";
                                                                    }
                                                                    dia_str += str_stat_en[idx] + " " + get_cnt[idx + 2];
                                                                }
                                                            } else if (japan) {
                                                                if (str_set != "") {
                                                                    str_set += "、";
                                                                }
                                                                str_set += str_stat[idx] + "が" + get_str_large_num(app, get_cnt[idx + 2], 1);
                                                            } else {
                                                                if (str_set != "") {
                                                                    str_set += ", ";
                                                                }
                                                                str_set += str_stat_en[idx] + " " + get_cnt[idx + 2];
                                                            }
                                                            grp++;
                                                        }
                                                    }
                                                    if (japan) {
                                                        if (grp >= 3) {
                                                            str_set += "増加しました。";
                                                        } else {
                                                            dia_str += "増加しました。";
                                                        }
                                                    } else if (grp >= 3) {
                                                        str_set += "increased!";
                                                    } else {
                                                        dia_str += "increased!";
                                                    }
                                                } else {
                                                    string[] str_stat2 = {"最大ＨＰ"};
                                                    string[] str_stat_en2 = {"Max HP"};
                                                    for (idx = 0; idx < 1; idx++) {
                                                        if (get_cnt[idx] != 0) {
                                                            if (japan) {
                                                                if (dia_str != "") {
                                                                    dia_str += "、";
                                                                }
                                                                dia_str += str_stat2[idx] + "が" + get_str_large_num(app, get_cnt[idx], 1);
                                                            } else {
                                                                if (dia_str != "") {
                                                                    dia_str += ", ";
                                                                }
                                                                dia_str += str_stat_en2[idx] + " " + get_cnt[idx];
                                                            }
                                                        }
                                                    }
                                                    if (japan) {
                                                        dia_str += "増加しました。";
                                                    } else {
                                                        dia_str += "increased!";
                                                    }
                                                }
                                                // If the held count minus effect_cnt is 0 or below,
                                                // a used-up line is added. It goes into
                                                // dia_sub_str[0] when str_set already fills
                                                // diaSubStr, and into diaSubStr otherwise.
                                                app.diaSubStr = str_set;
                                                if (get_have_item_num(app, app.use_item_num, 0) - effect_cnt <= 0) {
                                                    if (japan) {
                                                        if (str_set != "") {
                                                            app.dia_sub_str[0] = string.Format("{0}を使い切りました。", item_nam_tbl[(int) app.use_item_num]);
                                                        } else {
                                                            app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int) app.use_item_num]);
                                                        }
                                                    } else if (str_set != "") {
                                                        app.dia_sub_str[0] = string.Format("{0} used up.", e_item_nam_tbl[(int) app.use_item_num]);
                                                    } else {
                                                        app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int) app.use_item_num]);
                                                    }
                                                }
                                                dialog(app, dia_str);
                                            }
                                        } else if (eff_no == KEY_DIR_23 || eff_no == 71) {
                                            int get_total = 0;
                                            int can_add = 0;
                                            if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][1] == 0) {
                                                add_val = (short) 5;
                                            } else {
                                                add_val = (short) 10;
                                            }
                                            for (loop = 0; loop < use_num; loop++) {
                                                hit_cnt = 0;
                                                if (eff_no == KEY_DIR_23) {
                                                    can_add = 0;
                                                    for (idx = 0; idx < 4; idx++) {
                                                        if (get_stat(app, tgt, 2 + idx, 2) < max_val) {
                                                            can_add = 1;
                                                        } else if (get_stat(app, tgt, 2 + idx, 2) >= max_val) {
                                                            max_cnt++;
                                                        }
                                                    }
                                                    if (can_add != 0) {
                                                        for (idx = 0; idx < 4; idx++) {
                                                            cur_val = get_stat(app, tgt, 2 + idx, 2);
                                                            if (cur_val < max_val) {
                                                                stat_add_set(app, tgt, 2 + idx, add_val, 1);
                                                                hit_cnt++;
                                                            }
                                                        }
                                                    }
                                                } else {
                                                    if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][1] == 0) {
                                                        add_val = (short) 10;
                                                    } else {
                                                        add_val = KEY_DIR_6;
                                                    }
                                                    can_add = 0;
                                                    if (get_stat(app, tgt, 0, 2) < 99999) {
                                                        can_add = 1;
                                                    } else if (get_stat(app, tgt, 0, 2) >= 99999) {
                                                        max_cnt++;
                                                    }
                                                    // For 71, each of the two stats at its cap adds one
                                                    // to max_cnt, so a value of 2 means both are full,
                                                    // which matches the message threshold below.
                                                    if (get_stat(app, tgt, 1, 2) < 9999) {
                                                        can_add = 1;
                                                    } else if (get_stat(app, tgt, 1, 2) >= 9999) {
                                                        max_cnt++;
                                                    }
                                                    if (can_add != 0) {
                                                        if (get_stat(app, tgt, 0, 2) < 99999) {
                                                            stat_add_set(app, tgt, 0, add_val, 1);
                                                            hit_cnt++;
                                                        }
                                                        if (get_stat(app, tgt, 1, 2) < 9999) {
                                                            stat_add_set(app, tgt, 1, add_val, 1);
                                                            hit_cnt++;
                                                        }
                                                        int tai_idx = btl_tairetu_idx_get(app, tgt);
                                                        if (tai_idx < 3 && app.scr_hensu[1050 + tai_idx + 3] >= 6) {
                                                            otomon_hp_mp_max_reset(app, app.scr_hensu[1050 + tai_idx + 3] - 6);
                                                        }
                                                    }
                                                }
                                                // get_total grows by one step per successful repeat,
                                                // not per stat raised. Example: three repeats of
                                                // step 5 report 15, even though KEY_DIR_23 added 5
                                                // to up to four stats each time.
                                                if (hit_cnt != 0) {
                                                    effect_cnt++;
                                                    get_total += add_val;
                                                } else if (use_num > 1) {
                                                    break;
                                                }
                                            }
                                            app.dialogFlg = 2;
                                            if (effect_cnt == 0) {
                                                use_flg = 0;
                                                if (japan) {
                                                    if ((eff_no == KEY_DIR_23 && max_cnt < 4) || (eff_no == 71 && max_cnt < 2)) {
                                                        dialog(app, "すでに最大値なので使用できません！");
                                                    } else {
                                                        app.diaSubStr = "使用できません！";
                                                        if (eff_no == KEY_DIR_23) {
                                                            dialog(app, "全ステータスの基本値が最大値なので");
                                                        } else {
                                                            dialog(app, "ＨＰの基本値が最大値なので");
                                                        }
                                                    }
                                                } else if ((eff_no == KEY_DIR_23 && max_cnt < 4) || (eff_no == 71 && max_cnt < 2)) {
                                                    dialog(app, "Already at max!");
                                                } else {
                                                    app.diaSubStr = "Cannot use!";
                                                    if (eff_no == KEY_DIR_23) {
                                                        dialog(app, "All base parameters are at max.");
                                                    } else {
                                                        dialog(app, "HP parameter is at max.");
                                                    }
                                                }
                                            } else {
                                                snd_req_sub(app, KEY_DIR_18, 1);
                                                snd_flg = true;
                                                app.cptDrw |= 2;
                                                if (japan) {
                                                    if (eff_no == KEY_DIR_23) {
                                                        dia_str = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", get_str_large_num(app, get_total, 1));
                                                    } else {
                                                        dia_str = string.Format("最大ＨＰが{0}増加しました。", get_str_large_num(app, get_total, 1));
                                                    }
                                                    if (get_have_item_num(app, app.use_item_num, 0) - effect_cnt <= 0) {
                                                        app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int) app.use_item_num]);
                                                    }
                                                } else {
                                                    if (eff_no == KEY_DIR_23) {
                                                        dia_str = string.Format("STR , VIT, INT & SPD increased by {0}!", get_str_large_num(app, get_total, 1));
                                                    } else {
                                                        dia_str = string.Format("Max HP increased by {0}!", get_str_large_num(app, get_total, 1));
                                                    }
                                                    if (get_have_item_num(app, app.use_item_num, 0) - effect_cnt <= 0) {
                                                        app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int) app.use_item_num]);
                                                    }
                                                }
                                                dialog(app, dia_str);
                                            }
                                        } else {
                                            string[] stat_name = {"最大ＨＰ", "", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ"};
                                            string[] stat_name_en = {"Max HP", "", "STR", "VIT", "INT", "SPD"};
                                            int get_total = 0;
                                            for (loop = 0; loop < use_num; loop++) {
                                                hit_cnt = 0;
                                                cur_val = get_stat(app, tgt, eff_no - KEY_DIR_17, 2);
                                                if (cur_val < max_val) {
                                                    if (item_dat_tbl[(int) app.have_item_list[app.itemIdx]][1] == 0) {
                                                        add_val = (short) 1;
                                                        if (eff_no == KEY_DIR_17) {
                                                            add_val = (short) 10;
                                                        } else if (eff_no == KEY_DIR_18) {
                                                            add_val = (short) 5;
                                                        }
                                                    } else {
                                                        // For KEY_DIR_17 and KEY_DIR_18, the 2-to-6 draw is
                                                        // still taken before being replaced, so these two
                                                        // consume two srnd values per repeat.
                                                        add_val = (short) ((srnd(app) % 5) + 2);
                                                        if (eff_no == KEY_DIR_17) {
                                                            add_val = (short) ((srnd(app) % 4) + KEY_DIR_SC_UP);
                                                        } else if (eff_no == KEY_DIR_18) {
                                                            add_val = (short) ((srnd(app) % 4) + 7);
                                                        }
                                                    }
                                                    stat_add_set(app, tgt, eff_no - KEY_DIR_17, add_val, 1);
                                                    // For KEY_DIR_17 and KEY_DIR_18, the split value is
                                                    // refilled to its new cap. The linked id in the pair
                                                    // slot is reset the same way as for effect 75.
                                                    if (eff_no == KEY_DIR_17 || eff_no == KEY_DIR_18) {
                                                        sint_set2(app, app.scr_hensu, 394 + tgt, 1115 + tgt, chr_para_get(app, tgt, 8));
                                                        int tai_idx = btl_tairetu_idx_get(app, tgt);
                                                        if (tai_idx < 3 && app.scr_hensu[1050 + tai_idx + 3] >= 6) {
                                                            otomon_hp_mp_max_reset(app, app.scr_hensu[1050 + tai_idx + 3] - 6);
                                                            otomon_hp_mp_reset(app, app.scr_hensu[1050 + tai_idx + 3] - 6);
                                                        }
                                                    }
                                                    app.cptDrw |= 2;
                                                    if (!dia_cnt) {
                                                        snd_req_sub(app, KEY_DIR_18, 1);
                                                        dia_cnt = true;
                                                    }
                                                    snd_flg = true;
                                                    hit_cnt++;
                                                    get_total += add_val;
                                                } else {
                                                    use_flg = 0;
                                                    if (cur_val >= max_val) {
                                                        max_cnt = 1;
                                                    }
                                                }
                                                if (hit_cnt != 0) {
                                                    effect_cnt++;
                                                } else if (use_num > 1) {
                                                    break;
                                                }
                                            }
                                            app.dialogFlg = 2;
                                            if (effect_cnt == 0) {
                                                if (japan) {
                                                    if (max_cnt == 0) {
                                                        dialog(app, "すでに最大値なので使用できません！");
                                                    } else {
                                                        app.diaSubStr = "使用できません！";
                                                        dialog(app, string.Format("{0}の基本値が最大値なので", stat_name[eff_no - KEY_DIR_17]));
                                                    }
                                                } else if (max_cnt == 0) {
                                                    dialog(app, "Already at max!");
                                                } else {
                                                    app.diaSubStr = "Cannot use!";
                                                    dialog(app, string.Format("{0} parameter is at max.", stat_name_en[eff_no - KEY_DIR_17]));
                                                }
                                            } else {
                                                if (japan) {
                                                    dia_str = string.Format("{0}が{1}増加しました。", stat_name[eff_no - KEY_DIR_17], get_str_large_num(app, get_total, 1));
                                                    if (get_have_item_num(app, app.use_item_num, 0) - effect_cnt <= 0) {
                                                        app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[(int) app.use_item_num]);
                                                    }
                                                } else {
                                                    dia_str = string.Format("{0} increased by {1}!", stat_name_en[eff_no - KEY_DIR_17], get_str_large_num(app, get_total, 1));
                                                    if (get_have_item_num(app, app.use_item_num, 0) - effect_cnt <= 0) {
                                                        app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[(int) app.use_item_num]);
                                                    }
                                                }
                                                dialog(app, dia_str);
                                            }
                                        }
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_26) {
                                    app.scr_hensu[3] = KEY_DIR_19;
                                    app.scr_hensu[0] = 1;
                                    app.map_rewrite_flg = 1;
                                    app.mnuFlg = 0;
                                    app.scr_hensu[7] = 0;
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    app.not_flip_cnt = 2;
                                    if (map_escape_tbl[app.scr_hensu[260]][0] < 0) {
                                        if (app.scr_hensu[264] == 0) {
                                            app.scr_hensu[264] = 2;
                                        }
                                        use_flg = 0;
                                    }
                                    app.item_use_mode = 0;
                                    if (app.scr_hensu[264] == 0) {
                                        app.ply_atr_now_eve = -1;
                                        app.bk_talk_id = -1;
                                    } else {
                                        use_flg = 0;
                                    }
                                    kill_menu_ret_all(app);
                                    shared_data.key_spr_not_draw = 0;
                                } else if (eff_no >= 66 && eff_no <= 69) {
                                    if (sint_get2(app, app.scr_hensu, 394 + tgt, 1115 + tgt) > 0) {
                                        for (loop = 0; loop < use_num; loop++) {
                                            hit_cnt = 0;
                                            for (side = 0; side < 2; side++) {
                                                tgt = app.scr_hensu[1050 + app.selUse + side * 3];
                                                if (tgt < 0 || tgt >= 6) {
                                                    continue;
                                                }
                                                max_val = 100;
                                                if (app.scr_hensu[800 + tgt] < max_val) {
                                                    add_val = item_skill_gage_add_tbl[eff_no - 66];
                                                    app.scr_hensu[800 + tgt] += add_val;
                                                    if (app.scr_hensu[800 + tgt] > max_val) {
                                                        app.scr_hensu[800 + tgt] = (short) max_val;
                                                    }
                                                    app.cptDrw |= 2;
                                                    if (!dia_cnt) {
                                                        snd_req_sub(app, KEY_DIR_4, 1);
                                                        dia_cnt = true;
                                                    }
                                                    snd_flg = true;
                                                    hit_cnt++;
                                                } else {
                                                    use_flg = 0;
                                                }
                                            }
                                            // One item is spent per repeat that affected anyone.
                                            if (hit_cnt != 0) {
                                                effect_cnt++;
                                            } else if (use_num > 1) {
                                                break;
                                            }
                                        }
                                        if (effect_cnt == 0) {
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                dialog(app, "すでに最大値なので使用できません！");
                                            } else {
                                                dialog(app, "Already at max!");
                                            }
                                        }
                                    } else {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "使用できません！");
                                        } else {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                } else if (eff_no == KEY_DIR_27) {
                                    grp = 0;
                                    item_max = map_item_max_get(app, app.scr_hensu[260]);
                                    if (item_max == 0) {
                                        // The result code goes into scr_hensu[1093]: 10 when
                                        // map_item_max_get returns 0, KEY_DIR_16 when some remain,
                                        // and KEY_DIR_6 when none remain.
                                        app.scr_hensu[1093] = 10;
                                    } else {
                                        tbox_bit = tbx_bit_data_get(app, app.scr_hensu[299]);
                                        for (idx = 0; idx < KEY_DIR_18; idx++) {
                                            if (app.tbox_map_idx_tbl[idx] == app.scr_hensu[260] && (tbox_bit & (1 << idx)) != 0) {
                                                grp++;
                                            }
                                        }
                                        if (item_max - grp > 0) {
                                            app.code_put_work[0] = item_max - grp;
                                            app.scr_hensu[1093] = KEY_DIR_16;
                                        } else {
                                            app.scr_hensu[1093] = KEY_DIR_6;
                                        }
                                    }
                                    // The code in scr_hensu[1093] selects the message. Only
                                    // KEY_DIR_26 refuses the item. Codes other than KEY_DIR_6 and
                                    // KEY_DIR_16 show the none-here text. In every case except the
                                    // refusal, the unit is spent.
                                    app.dialogFlg = 2;
                                    int msg_type = 0;
                                    if (app.scr_hensu[1093] == KEY_DIR_26) {
                                        use_flg = 0;
                                        if (japan) {
                                            dialog(app, "ここでは使用できません！");
                                        } else {
                                            dialog(app, "Cannot use here!");
                                        }
                                    } else {
                                        if (app.scr_hensu[1093] == KEY_DIR_6) {
                                            msg_type = 3;
                                        } else if (app.scr_hensu[1093] == KEY_DIR_16) {
                                            msg_type = 4;
                                        }
                                        if (japan) {
                                            if (msg_type == 0) {
                                                dialog(app, "ここには､宝箱はありません･･");
                                            } else if (msg_type == 3) {
                                                dialog(app, "ここの宝箱は全て収集済みです！");
                                            } else if (msg_type == 4) {
                                                dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
                                            }
                                        } else if (msg_type == 0) {
                                            dialog(app, "There are no treasure chests in the area...");
                                        } else if (msg_type == 3) {
                                            dialog(app, "All treasure chests in the area have been opened!");
                                        } else if (msg_type == 4) {
                                            dialog(app, string.Format("There are {0} unopened treasure chests in the area!", app.code_put_work[0]));
                                        }
                                    }
                                } else if (eff_no == 70) {
                                    gen_start = true;
                                    // The item is refused when scr_hensu[KEY_DIR_25 + tgt] is
                                    // already 100 and the item id is KEY_DIR_MENU. Other items
                                    // start the count even at 100, and the final clamp keeps the
                                    // value in range.
                                    if (app.scr_hensu[KEY_DIR_25 + tgt] == 100 && app.have_item_list[app.itemIdx] == KEY_DIR_MENU) {
                                        use_flg = 0;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            dialog(app, "すでに最大値なので使用できません！");
                                        } else {
                                            dialog(app, "Already at max!");
                                        }
                                    } else {
                                        app.selEqu = 10;
                                        app.selOpt = 0;
                                        app.selOptSta = 0;
                                        app.genFlg = (sbyte) (tgt + 1);
                                        app.genCnt = 0;
                                        for (idx = 0; idx < pre_item_para_chg_tbl.GetLength(0); idx++) {
                                            if (pre_item_para_chg_tbl[idx, 0] == app.have_item_list[app.itemIdx]) {
                                                app.selOpt = pre_item_para_chg_tbl[idx, tgt + 1];
                                                app.selOptSta = idx;
                                                break;
                                            }
                                        }
                                    }
                                } else if (eff_no == 62) {
                                    app.scr_hensu[1095] = 0;
                                    app.scr_hensu[1096] = (short) (cel_move_cnt * 200);
                                    snd_req_sub(app, KEY_DIR_18, 1);
                                    snd_flg = true;
                                    app.scr_hensu[3] = KEY_DIR_28;
                                    app.scr_hensu[0] = 1;
                                    app.map_rewrite_flg = 1;
                                    app.mnuFlg = 0;
                                    app.scr_hensu[7] = 0;
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    app.not_flip_cnt = 2;
                                    kill_menu_ret_all(app);
                                    shared_data.key_spr_not_draw = 0;
                                }
                            } else {
                                // This is the refusal for items whose type is not KEY_DIR_6 and
                                // lacks bit KEY_DIR_2.
                                use_flg = 0;
                                app.dialogFlg = 2;
                                if (japan) {
                                    dialog(app, "使用できません！");
                                } else {
                                    dialog(app, "Cannot use!");
                                }
                            }
                        } else if (app.selUse != 0) {
                            // In item_use_mode 4 no effect runs, and the unit is spent only when
                            // selUse is 0.
                            use_flg = 0;
                        }
                        // If no effect played its own sound, the generic sound KEY_DIR_10 is
                        // played. This includes every refusal.
                        if (!snd_flg) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                        }
                        if (use_flg != 0 || hit_cnt > 0 || effect_cnt > 0) {
                            // Spending is allowed unless the type has bit KEY_DIR_18 without
                            // USER_KEY_BUTTON_MAX, in which case the cannot-discard dialog is
                            // shown instead. item_chk_cnt is set only when effect_cnt is above 0.
                            // Paths that never count repeats leave item_chk_cnt as it was.
                            if ((itype & KEY_DIR_18) == 0 || (itype & USER_KEY_BUTTON_MAX) != 0) {
                                if (effect_cnt > 0) {
                                    app.item_chk_cnt = effect_cnt;
                                }
                                item_chk(app, app.have_item_list[app.itemIdx], 0);
                                item_reset(app, 4, 2, 1);
                                // When the held count reaches 0, the wait at the top of this
                                // branch starts at KEY_DIR_6. The count uses get_have_item_num
                                // mode 1 for type KEY_DIR_6 and mode 0 otherwise. The wait does
                                // not start if effect 70 just began, if the effect closed the
                                // menu, or if a dialog is showing.
                                if ((item_dat_tbl[(int) app.use_item_num][0] != KEY_DIR_6 && get_have_item_num(app, app.use_item_num, 0) == 0) || (item_dat_tbl[(int) app.use_item_num][0] == KEY_DIR_6 && get_have_item_num(app, app.use_item_num, 1) == 0)) {
                                    if (!gen_start && app.mnuFlg != 0 && app.dialogFlg == 0) {
                                        app.use_item_wait_cnt = KEY_DIR_6;
                                    }
                                    app.sftKeyChg2 = 0;
                                }
                            } else {
                                app.dialogFlg = 2;
                                if (japan) {
                                    dialog(app, "捨てられません！");
                                } else {
                                    dialog(app, "Cannot discard!");
                                }
                            }
                        }
                        // Any dialog raised during the use sets not_flip_cnt to 1.
                        if (app.dialogFlg != 0) {
                            app.not_flip_cnt = 1;
                        }
                    } else if (key_sel >= 2 || (app.max_use_flg == 2 && (app.joyTrg & _KEY_DIR_SOFT1) == 0)) {
                        if (key_sel == 2) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.max_use_mode = 0;
                        } else if (key_sel == 3) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.max_use_mode = 1;
                        }
                    } else {
                        // This is the cancel path: the use state is dropped and whichever item-use
                        // bit is active is cleared. Only the bit 128 state also resets sftKeyChg2.
                        // The list cursor is rebuilt with five entries at selGrp.
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.use_item_num = -1;
                        app.use_item_chr = -1;
                        app.item_use_mode = 0;
                        if ((app.mnuFlg & 268435456) == 0) {
                            app.mnuFlg &= -129;
                            app.sftKeyChg2 = 0;
                        } else {
                            app.mnuFlg &= -268435457;
                        }
                        efe_all_reset(0, 0);
                        sel_ctrl_init(app, 1, app.selGrp, 5);
                        app.sub_cock_draw_cancel_flg = 0;
                    }
                    app.cptDrw |= 2;
                } else if (app.max_use_flg == 2 && (app.joyTrg & 192L) != 0) {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.max_use_mode = (sbyte) ((app.max_use_mode + 1) & 1);
                } else {
                    // Otherwise sel_ctrl moves the target cursor, except when max_use_flg is 2,
                    // which freezes it. If the cursor did not move and a key in mask 9 was
                    // triggered, max_use_flg flips between 1 and 2: ~1 & 3 is 2, and ~2 & 3 is 1.
                    idx = app.selUse;
                    if (app.max_use_flg != 2) {
                        app.selUse = sel_ctrl(app, true);
                    }
                    if (idx == app.selUse && app.max_use_flg >= 1 && (app.joyTrg & 9L) != 0) {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.max_use_flg = (sbyte) (~app.max_use_flg & 3);
                    }
                }
            }
        } else if ((app.mnuFlg & 8192) != 0) {
            if (app.use_item_wait_cnt != 0) {
                if (app.use_item_wait_cnt > KEY_DIR_1) {
                    app.use_item_wait_cnt--;
                }
                if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048L) != 0) {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    } else {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    app.use_item_wait_cnt = 0;
                    app.use_item_chr = -1;
                    app.use_item_num = -1;
                    app.item_use_mode = 0;
                    app.mnuFlg &= -8193;
                    efe_all_reset(0, 0);
                    sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
                    if (app.selMnu != 5) {
                        app.show_chr_sel = 1;
                        app.sub_cock_draw_cancel_flg = 0;
                    }
                }
            } else {
                // A key in mask 1032192 chooses a target index directly. Every such press sets
                // key_sel 1, which confirms below. Only item_use_mode 5 rebuilds the cursor when
                // the index changes.
                key_sel = 0;
                if ((app.joyTrg & 1280L) == 0 && (app.joyTrg & 1032192L) != 0) {
                    idx = get_sc_key_idx(app.joyTrg & 1032192L);
                    if (app.selUse != idx) {
                        app.selUse = idx;
                        if (app.item_use_mode == 5) {
                            sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
                            key_sel = 1;
                        } else {
                            key_sel = 1;
                        }
                    } else {
                        key_sel = 1;
                    }
                }
                if ((app.joyTrg & 1280L) != 0 || key_sel != 0) {
                    // A skill is applied on select or on a shortcut, when item_use_mode is 5, or 6
                    // with a nonzero selUse. The cost use_sp comes from ace_shouhi_sp_get and is
                    // taken later from scr_hensu[410 + tgt_chr], where tgt_chr is the id in slot
                    // 1050 + show_chr.
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_sel != 0) && (app.item_use_mode == 5 || (app.selUse != 0 && app.item_use_mode == 6))) {
                        int use_sp;
                        int skill_no;
                        int skill_type;
                        int hitItem1;
                        int hitItem2;
                        int heal_val;
                        int end_idx;
                        int max_hp;
                        int tgt_player;
                        int tgt_chr = app.scr_hensu[1050 + app.show_chr];
                        app.joy_wait = 3L;
                        skill_no = app.have_item_list[app.itemIdx];
                        skill_type = skill_data_tbl[skill_no][3];
                        hitItem1 = skill_data_tbl[skill_no][9];
                        hitItem2 = skill_data_tbl[skill_no][10];
                        use_sp = ace_shouhi_sp_get(app, btl_tairetu_idx_get(app, app.use_item_chr), skill_data_tbl[skill_no][0], skill_no);
                        // heal_val depends on the caster use_item_chr. Ids below 6 sum entries
                        // 498, 586 and 960 for that id. Higher ids use otomon_para_get on the
                        // scr_hensu[248 + id - 6] entry.
                        if (app.use_item_chr < 6) {
                            heal_val = heel_hp_damage_get(app, app.scr_hensu[498 + app.use_item_chr] + app.scr_hensu[586 + app.use_item_chr] + app.scr_hensu[960 + app.use_item_chr], skill_no, btl_tairetu_idx_get(app, app.use_item_chr));
                        } else {
                            heal_val = heel_hp_damage_get(app, otomon_para_get(app, app.scr_hensu[248 + (app.use_item_chr - 6)], 5, app.scr_hensu[1050 + btl_tairetu_idx_get2(app, app.use_item_chr) - 3]), skill_no, app.scr_hensu[1050 + btl_tairetu_idx_get(app, app.use_item_chr) - 3]);
                        }
                        // Skills of type 10, or with hit value 133, target one position (selUse)
                        // when column 4 of the skill entry is 0, and all player_max positions
                        // otherwise. Every other skill runs a single pass at position 0.
                        if (skill_type == 10 || hitItem1 == 133 || hitItem2 == 133) {
                            if (skill_data_tbl[skill_no][4] == 0) {
                                tgt = app.selUse;
                                end_idx = tgt + 1;
                            } else {
                                tgt = 0;
                                end_idx = app.player_max;
                            }
                        } else {
                            tgt = 0;
                            end_idx = 1;
                        }
                        tgt_player = 0;
                        chr = 0;
                        for (idx = tgt; idx < end_idx; idx++) {
                            chr = app.scr_hensu[1050 + idx];
                            // Hit value KEY_DIR_5 cures: if any bit in mask 15872 is set, only bit
                            // 16384 is kept. This is like item effect KEY_DIR_6, but the mask also
                            // covers bit 8192.
                            if (hitItem1 == KEY_DIR_5 || hitItem2 == KEY_DIR_5) {
                                if ((app.scr_hensu[1040 + chr] & 15872) != 0) {
                                    app.scr_hensu[1040 + chr] &= 16384;
                                    tgt_player++;
                                }
                            } else if (hitItem1 == 133) {
                                if ((app.scr_hensu[1040 + chr] & 16384) == 0) {
                                    app.scr_hensu[1040 + chr] |= 16384;
                                    app.scr_hensu[1029 + chr] = 0;
                                    tgt_player++;
                                    app.dialogFlg = 2;
                                    if (japan) {
                                        dialog(app, "浮遊状態が切り替わりました！");
                                    } else {
                                        dialog(app, "Float status changed!");
                                    }
                                } else if (fly_down_chk(app, btl_narabi_idx_get(app, chr)) != 0) {
                                    app.scr_hensu[1040 + chr] &= -16385;
                                    app.scr_hensu[1029 + chr] = 0;
                                    tgt_player++;
                                    app.dialogFlg = 2;
                                    if (japan) {
                                        dialog(app, "浮遊状態が切り替わりました！");
                                    } else {
                                        dialog(app, "Float status changed!");
                                    }
                                }
                            } else if (hitItem1 == 250 || hitItem2 == 250) {
                                app.scr_hensu[1095] = 0;
                                app.scr_hensu[1094] = (short) (cel_move_cnt * 200);
                                snd_req_sub(app, KEY_DIR_18, 1);
                                app.scr_hensu[3] = KEY_DIR_23;
                                app.scr_hensu[0] = 1;
                                app.map_rewrite_flg = 1;
                                app.mnuFlg = 0;
                                app.scr_hensu[7] = 0;
                                app.sftKeyChg = 0;
                                app.sftKeyChg2 = 0;
                                app.not_flip_cnt = 2;
                                app.encount_off_mode = 1;
                                app.scr_hensu[410 + tgt_chr] -= (short) use_sp;
                                bskill_exp_add(app, btl_tairetu_idx_get(app, app.use_item_chr), skill_no);
                                Update_Counter(app, 1101, 1);
                                kill_menu_ret_all(app);
                                shared_data.key_spr_not_draw = 0;
                                return;
                            }
                            // The skill heal uses the same half-and-half split as items, on the
                            // slot pair of the target position; a whole-party heal takes each front
                            // position's pair once. The per-side cap is limited to 99999.
                            if (skill_type == 10 && heal_val > 0 && (skill_data_tbl[skill_no][4] == 0 || idx < 3) && hitItem1 != KEY_DIR_5 && hitItem2 != KEY_DIR_5) {
                                int hp_chr;
                                int[] tgt_hp = new int[2];
                                tgt_hp[0] = tgt_hp[1] = heal_val / 2;
                                for (int side = 0; side < 2; side++) {
                                    hp_chr = app.scr_hensu[1050 + idx + side * 3];
                                    if (hp_chr != -1) {
                                        if (tgt_hp[side] > chr_para_get(app, hp_chr, 8) - sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr)) {
                                            if (side == 0) {
                                                tgt_hp[1] += tgt_hp[0] - (chr_para_get(app, hp_chr, 8) - sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr));
                                                tgt_hp[0] = chr_para_get(app, hp_chr, 8) - sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr);
                                            } else {
                                                tgt_hp[0] += tgt_hp[1] - (chr_para_get(app, hp_chr, 8) - sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr));
                                                tgt_hp[1] = chr_para_get(app, hp_chr, 8) - sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr);
                                            }
                                        }
                                    } else {
                                        tgt_hp[0] = tgt_hp[1] = heal_val;
                                    }
                                }
                                for (int side = 0; side < 2; side++) {
                                    hp_chr = app.scr_hensu[1050 + idx + side * 3];
                                    // Only slots whose split value is above 0 are raised, and each
                                    // raised slot adds one to tgt_player.
                                    if (hp_chr != -1 && sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr) > 0) {
                                        max_hp = chr_para_get(app, hp_chr, 8);
                                        if (max_hp > 99999) {
                                            max_hp = 99999;
                                        }
                                        if (sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr) < max_hp) {
                                            sint_add2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr, tgt_hp[side]);
                                            if (sint_get2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr) > max_hp) {
                                                sint_set2(app, app.scr_hensu, 394 + hp_chr, 1115 + hp_chr, max_hp);
                                            }
                                            tgt_player++;
                                        }
                                    }
                                }
                            }
                        }
                        app.cptDrw |= 2;
                        // tgt_player counts slots that were cured, toggled or raised. When it is
                        // 0, nothing is paid: hits 133 or KEY_DIR_5 with heal_val 0 show the
                        // cannot-use text, and all other cases show the at-max text. When it is
                        // above 0, the cost is paid, experience is added and the use is counted.
                        if (tgt_player == 0) {
                            if ((hitItem1 == 133 || hitItem1 == KEY_DIR_5) && heal_val == 0) {
                                app.dialogFlg = 2;
                                if (japan) {
                                    dialog(app, "使用できません！");
                                } else {
                                    dialog(app, "Cannot use!");
                                }
                            } else {
                                app.dialogFlg = 2;
                                if (japan) {
                                    dialog(app, "すでに最大値なので使用できません！");
                                } else {
                                    dialog(app, "Already at max!");
                                }
                            }
                            snd_req_sub(app, KEY_DIR_10, 1);
                        } else {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            Update_Counter(app, 1101, 1);
                            app.use_item_wait_cnt = 0;
                            app.scr_hensu[410 + tgt_chr] -= (short) use_sp;
                            bskill_exp_add(app, btl_tairetu_idx_get(app, app.use_item_chr), skill_no);
                            // If the value at 410 + tgt_chr is still below use_sp after paying,
                            // the wait that ends skill use starts at KEY_DIR_6. It does not start
                            // if the menu has closed or a dialog is showing.
                            if (app.scr_hensu[410 + tgt_chr] < use_sp && app.mnuFlg != 0 && app.dialogFlg == 0) {
                                app.use_item_wait_cnt = KEY_DIR_6;
                            }
                        }
                        if (app.dialogFlg != 0) {
                            app.not_flip_cnt = 1;
                        }
                    }
                    // The soft key, or mode 6 with selUse 0, leaves skill use the same way the
                    // expired wait does. This is checked after any confirm on the same call.
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 || (app.selUse == 0 && app.item_use_mode == 6)) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.mnuFlg &= -8193;
                        app.item_use_mode = 0;
                        efe_all_reset(0, 0);
                        sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
                        if (app.selMnu != 5) {
                            app.show_chr_sel = 1;
                            app.sub_cock_draw_cancel_flg = 0;
                        }
                    }
                    app.cptDrw |= 2;
                } else {
                    app.selUse = sel_ctrl(app, true);
                }
            }
        } else if ((app.mnuFlg & KEY_DIR_2) != 0) {
            app.cptDrw |= 2;
            if (((app.joyTrg & _KEY_DIR_SOFT1) != 0 || menu_ret_req_flg != 0) && menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0) {
                menu_ret_req_flg = 0;
                if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.mnuFlg &= -65;
                    if (app.gamPha == KEY_DIR_20) {
                        app.battle_flg = true;
                    }
                } else {
                    // In phase 10, bit 8 of cptDrw is set before menu_exec runs.
                    if (app.gamPha == 10) {
                        app.cptDrw |= 8;
                    }
                    menu_exec(app, 2);
                    // menu_ret_snd_cancel_flg suppresses the back sound once and is cleared when
                    // it is used.
                    if (menu_ret_snd_cancel_flg == 0) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                    } else {
                        menu_ret_snd_cancel_flg = 0;
                    }
                    if (delegate_idx == 0) {
                        // In phase KEY_DIR_20, the whole menu closes straight back to the selBtlBk
                        // cursor, using the same four-or-three entry rule as the btl_jump close.
                        if (app.gamPha == KEY_DIR_20) {
                            app.mnuFlg = 0;
                            app.map_rewrite_flg = 1;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= -257L;
                            app.not_flip_cnt = 2;
                            app.btl_jump = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                            if (app.scr_hensu[KEY_DIR_6] < 95) {
                                sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
                            } else {
                                sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
                            }
                            app.ply_stat_draw_flg = 1;
                            app.sync_time = 80;
                            app.ply_stat_draw_flg = 2;
                        } else if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            app.review_flg = 0;
                            app.kakin_jump_flg = 0;
                            app.map_rewrite_flg = 1;
                            app.mnuFlg = 0;
                            app.cptDrw &= -33;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= -257L;
                            app.selSys = app.selEqu;
                            app.selGrp = app.selUse;
                            app.selAsk = app.selSubMnu;
                            app.selSys = 1;
                            app.selGrp = 0;
                            app.selItm = 1;
                            app.selAsk = 0;
                            app.sftKeyChg = 0;
                        } else if (app.scut_save_flg != 0) {
                            app.scut_save_flg = 0;
                            app.menu_act_time = 1;
                            app.not_flip_cnt = 1;
                        } else {
                            // In every other case, bit 16 of mnuFlg is cleared (mask -17) and a
                            // map redraw is requested.
                            app.mnuFlg &= -17;
                            app.map_rewrite_flg = 1;
                            app.sftKeyChg2 = 0;
                        }
                    }
                }
            } else {
                menu_exec(app, 0);
            }
        } else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
            snd_req_sub(app, KEY_DIR_10, 1);
            if (app.show_chr_sel != 0) {
                app.show_chr_sel = 0;
                sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                app.sftKeyChg2 = 0;
            } else {
                app.menu_act_time = 10;
                for (idx = 0; idx <= 4; idx++) {
                    app.menu_move_time[idx] = 5 - (4 - idx);
                }
                for (idx = 9; idx > 4; idx--) {
                    app.menu_move_time[idx] = 5 - ((idx - 4) - 1);
                }
            }
        } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || ((app.joyTrg & 35433463808L) != 0 && app.menu_act_time == 0)) {
            bool mask_flg = false;
            if (app.show_chr_sel == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0) {
                if ((app.joyTrg & _KEY_DIR_21) != 0) {
                    key_sel = 3;
                } else {
                    idx = get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
                    app.top_change_menu_flg = 0;
                    if (app.selMnu != idx) {
                        app.selMnu = idx;
                        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    }
                }
            } else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0) {
                if ((app.joyTrg & 1032192L) != 0) {
                    idx = get_sc_key_idx(app.joyTrg & 1032192L);
                    if (app.show_chr != idx) {
                        app.show_chr = (sbyte) idx;
                        // With touch_mode 0, a move only sets key_sel 1, so the press moves the
                        // cursor and nothing opens. With another touch_mode, key_sel stays 0 and
                        // the new entry opens on the same press.
                        if (touch_mode == 0) {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            key_sel = 1;
                        }
                    }
                } else if ((app.joyTrg & 1072693248L) != 0) {
                    idx = get_sc_key_idx(app.joyTrg & 1072693248L) - 6;
                    if (app.selMnu != idx) {
                        app.selMnu = idx;
                        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                        app.show_chr_sel = 0;
                        if (touch_mode == 0) {
                            key_sel = 1;
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                    } else {
                        key_sel = 1;
                    }
                }
            }
            if (key_sel == 0 || key_sel == 3) {
                // dg maps selMnu 0 to 9 to the init function of each entry. The call is made after
                // bit KEY_DIR_2 is set, so the next call runs the submenu branch.
                Delegate[] dg = {new Delegate(this.menu_item_init), new Delegate(this.menu_soubi_init), new Delegate(this.menu_memo_init), new Delegate(this.menu_rireki_init), new Delegate(this.menu_custom_init), new Delegate(this.menu_stat_init), new Delegate(this.menu_senryaku_init), new Delegate(this.menu_sys_init), new Delegate(this.menu_farm_init), new Delegate(this.menu_kakin_save_init)};
                if (app.show_chr_sel == 0 && app.menu_act_time == 0) {
                    // key_sel 3, or a select while top_change_menu_flg is set, cycles
                    // scr_hensu[1058] instead of opening anything. Example: with player_max 3 and
                    // the current entry at position 2, the index wraps to 0, scr_hensu[269]
                    // becomes the new value, and image_ptn[1] is updated. With player_max 1,
                    // nothing changes.
                    if ((app.top_change_menu_flg != 0 && key_sel == 0) || key_sel == 3) {
                        if (app.player_max > 1) {
                            idx = btl_narabi_idx_get(app, app.scr_hensu[1058]);
                            idx++;
                            if (idx >= app.player_max) {
                                idx = 0;
                            }
                            app.scr_hensu[1058] = app.scr_hensu[269 + idx];
                            app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1058]);
                            snd_req_sub(app, KEY_DIR_10, 1);
                        }
                    } else {
                        // Entry 9 is masked while shared_data.crack_flg is set, and any entry is
                        // masked when main_menu_lock_chk returns 0. A masked entry plays no sound
                        // and does not open.
                        if ((app.selMnu == 9 && shared_data.crack_flg != 0) || main_menu_lock_chk(app, app.selMnu) == 0) {
                            mask_flg = true;
                        }
                        // Opening resets every list index, cursor position and use state to its
                        // start value, then calls the entry's init function through dg.
                        if (!mask_flg) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.cptDrw &= -9;
                            app.mnuFlg |= KEY_DIR_2;
                            app.itemIdxSta = 0;
                            app.itemIdx = 0;
                            app.show_stat_sel = 0;
                            app.show_chr = 0;
                            app.selGrp = 0;
                            app.selSys = 0;
                            app.selCurPos = -1;
                            app.selCurSubPos = -1;
                            app.item_use_mode = 0;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.selEqu = 0;
                            app.selUse = 0;
                            app.selSubMnu = 0;
                            app.sftKeyChg2 = 0;
                            if (app.gamPha == 10) {
                                app.cptDrw |= 2;
                            }
                            // For entry 8, tap_key_select records whether it was opened with the
                            // select trigger rather than with a shortcut.
                            if (app.selMnu == 8) {
                                app.tap_key_select = false;
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
                                    app.tap_key_select = true;
                                }
                            }
                            dg[app.selMnu](app);
                        }
                    }
                } else if (app.show_chr_sel != 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.mnuFlg |= KEY_DIR_2;
                    dg[app.selMnu](app);
                }
            }
        } else if (app.show_chr_sel == 0 && app.menu_act_time == 0) {
            if (app.top_change_menu_flg != 0) {
                if ((app.joyCnt & 1L) != 0) {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.selMnu = 5;
                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    app.top_change_menu_flg = 0;
                } else if ((app.joyCnt & 8L) != 0) {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.selMnu = 0;
                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    app.top_change_menu_flg = 0;
                }
            } else {
                idx = app.selMnu;
                app.selMnu = sel_ctrl(app, true);
                if ((idx / 5 == 0 && (app.joyCnt & 1L) != 0) || (idx / 5 == 1 && (app.joyCnt & 8L) != 0)) {
                    app.top_change_menu_flg = 1;
                }
            }
        } else if (app.show_chr_sel != 0 && (app.joyCnt & 192L) != 0) {
            app.show_chr = (sbyte) sel_ctrl(app, true);
        }
        // In phase 10, when mnuFlg equals KEY_DIR_18 exactly, draw bit 1 is also requested.
        if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_18) {
            app.cptDrw |= 1;
        }
        // The merge happens after all branches, so bits cleared earlier in this call are not
        // added, and every bit still set in mnuFlg is added to cptDrw.
        app.cptDrw |= app.mnuFlg;
    }
}
