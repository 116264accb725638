/*
 * Runs a combatant's defeat in battle, with the item drops and action-queue removal it depends on.
 * btl_death_set first records several status bits, then zeroes HP, clears the combatant and
 * removes it from both action queues through btl_que_chr_del, which finds the entry with
 * que_tbl_pos_get and que_tbl_pos_get2. Party members then get motion, stat and SP adjustments.
 * Enemies get death effects, experience, gold, skill points and drops (through item_drop_set), and
 * their effect objects are released. At the end the recorded bits are ORed back in and the
 * over-kill chain is reset, except in mode 3.
 */
using System;
using UnityEngine;

/// <summary>
/// 說明：有關戰鬥的計算，條件判斷
/// </summary>
public partial class gameSystem {

    /// <summary>
    /// Runs a combatant's defeat. mode 3 skips saving and restoring state flags, the stat penalty
    /// and the over-kill counter; mode 2 skips the death effect and all rewards; only mode 0 opens
    /// a box. Indices below btl_ply_max are party members, the rest are enemies at idx -
    /// btl_ply_max.
    /// </summary>
    void btl_death_set(GameLib app, int idx, int mode) {
        // f_ex1 carries experience and f_ex2 carries gold through the reward chain, and f_mn1
        // holds each over-kill bonus. They are long so the chained multiplications are done in 64
        // bits before each result is cast back to int.
        long f_ex1;
        long f_mn1;
        long f_ex2;
        int n;
        int pos;
        int i = 0;
        int f = 0;
        // Both stay 1 in this method, so the multiplier-bonus terms added to the totals further
        // down add 0.
        int exp_m = 1;
        int gold_m = 1;
        // bonus_sp starts at 1 and grows with the size, sparing, flag and bit-31 multipliers. It
        // is only added to btl_mayose_emy_cnt when btl_esc_flg is set.
        short bonus_sp = 1;

        // Set from bit 31 of btl_chr_flg2 just before that bit is cleared, so the rarity step can
        // still see it.
        int emy_gokou_flg = 0;

        bool deathSetItem = false;      //アイテムを落としたか

        //戦闘不能前の状態を保持
        bool deathGenkiReset = false;
        // Each of these records one flag bit as it was before the defeat. The block at the end ORs
        // the same bits back in, so they keep their pre-defeat value whatever the steps in between
        // do.
        bool deathOgawaReset = false;

        bool deathZoukaReset = false;
        bool deathZoukaOgawaReset = false;

        bool deathBK_ZoukaReset = false;

        // Not restored at the end. It only makes a defeated party member's scale be set back from
        // btl_chr_scale_kp.
        bool deathOgawaIdx = false;

        // Mode 3 skips this whole block, including the box path, the colour reset, the link
        // clearing and the attacker's gauges.
        if(mode != 3){
            // Bit 4 of btl_chr_flg2 is handled two ways. An enemy has it recorded for restoring,
            // together with stat bit 0x4000. A party member instead has its floating position
            // reset, and the bit is not restored.
            if((app.btl_chr_flg2[idx] & 4) != 0){
                if(idx >= app.btl_ply_max){
                    deathOgawaReset = true;
                }
                else{
                    btl_fuyuu_pos_reset(app, idx);
                }
            }

            // A party member with this bit has its scale set back further down.
            if((app.btl_chr_flg2[idx] & 0x2000000) != 0){
                deathOgawaIdx = true;
            }

            // This is read before the queue entry is removed. The flag set here also blocks item
            // duplication further down.
            if(idx == app.btl_act_que_tbl[0]){
                app.other_flg |= KEY_DIR_2;
                app.bcombo_ply_flg = false;
            }

            if((app.btl_chr_flg[idx] & 33554432) != 0)
            {
                deathGenkiReset = true;
            }

            if((app.btl_chr_flg3[idx] & 128) != 0)
            {
                deathZoukaReset = true;
            }

            if((app.btl_chr_flg3[idx] & KEY_DIR_2) != 0)
            {
                deathBK_ZoukaReset = true;
            }

            if((app.btl_chr_flg3[idx] & 4) != 0)
            {
                deathZoukaOgawaReset = true;
            }

            //死亡時に箱があったら、開ける
            if(mode == 0 && idx >= app.btl_ply_max)
            {
                // An unopened box enemy is not killed. It gets HP 1, opens, and the method returns
                // before any clearing or rewards. Enemy numbers 197 to 202 take the break path
                // instead.
                if((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x100) != 0)
                {
                    if(app.btl_emy_no[idx - app.btl_ply_max] < 197 || app.btl_emy_no[idx - app.btl_ply_max] >= 203)
                    {
                        // kibako_open_chr_flg makes this run only once per enemy slot. A second
                        // defeat of the same box enemy falls through to the normal death.
                        if(!app.kibako_open_chr_flg[idx - app.btl_ply_max])
                        {
                            get_takara_set(app, idx, 0);
                            // HP 1 keeps the box enemy alive while it opens. takara_num drops by
                            // one for each box opened.
                            app.btl_chr_hp[idx] = 1;
                            app.kibako_open_flg = true;
                            app.kibako_open_chr_flg[idx - app.btl_ply_max] = true;
                            app.kibako_set_flg = false;
                            app.kibako_idx = (sbyte)idx;
                            app.takara_num--;
                            // A command selection that targets this enemy is cancelled with -1 so
                            // it cannot point at the opened box.
                            if(app.com_set_selUse == (idx - app.btl_ply_max)){
                                app.com_set_selUse = -1;
                                app.com_set_area_check = -1;
                            }
                            // Enemy object slots are addressed as 8 plus the enemy index, and
                            // motion 1 of emy_anime_name_tbl is requested.
                            btl_obj_animation_req(8 + (idx - app.btl_ply_max), emy_anime_name_tbl[1], 0f, 0);
                            return;
                        }
                    }
                    else
                    {
                        hako_break_chk(app, idx);
                    }
                }
            }

            //キャラの色を元に戻す
            if((((app.btl_chr_flg2[idx] & 0x100) != 0) || ((app.btl_chr_flg[idx] & 0x800000) != 0)))
            {
                // The colour is set back to (102, 102, 255) when flg2 bit 0x1000000 is set and to
                // white otherwise. The same bit later adds 1 rarity point.
                if((app.btl_chr_flg2[idx] & 0x1000000) != 0)
                {
                    btl_chr_color_req_set(app, idx, 102, 102, 255, 60, 0);
                }
                else
                {
                    btl_chr_color_req_set(app, idx, 255, 255, 255, 60, 0);
                }
            }

            if(idx < app.btl_ply_max)
            {
                if((app.btl_chr_flg3[idx] & 0x4000) != 0)
                {
                    // Links in madmaddo_idx that point at this member are cleared to 0 along with
                    // flag 0x40000 on the linked character.
                    app.btl_chr_flg3[idx] &= ~0x4000;
                    // Scans every combatant, enemies included, for a madmaddo_idx link to this
                    // member.
                    for(i = 0; i < app.btl_chr_max; i++)
                    {
                        if(app.madmaddo_idx[i] == idx)
                        {
                            app.madmaddo_idx[i] = 0;
                            app.btl_chr_flg3[i] &= ~0x40000;
                        }
                    }
                }
            }

            if(idx >= app.btl_ply_max)
            {
                // The HP is stored here because it is set to 0 further down.
                app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx];    //死亡の瞬間のHP保存

                //攻撃した対象がプレイヤか？
                if(app.btl_act_que_tbl[0] < app.btl_ply_max){
                    // The attacker at the queue head gets the gauges for the kill unless its area
                    // redirects them.
                    int chr_no = app.btl_act_que_tbl[0];
                    // An attacker in area 3 or above has its gauges credited to the character
                    // btl_area_chr_get returns for area - 3.
                    if(app.btl_chr_area[app.btl_act_que_tbl[0]] >= 3){
                        chr_no = btl_area_chr_get(app, app.btl_chr_area[app.btl_act_que_tbl[0]] - 3);
                    }
                    // scr_hensu[1050 + area] is used throughout as the number of the character in
                    // that area, and -1 means the area is empty. The skill gauge is credited by
                    // that number, while bpw_gauge_add takes the combatant index.
                    chr_bskill_gauge_add(app, app.scr_hensu[1050 + app.btl_chr_area[chr_no]], 2);
                    bpw_gauge_add(app, chr_no, 2);
                }
            }
        }

        // Both the live HP and its display copy are zeroed before the combatant is cleared.
        app.btl_chr_hp[idx] = 0;
        app.btl_chr_hp_write[idx] = 0;
        btl_chr_clear(app, idx);
        // btl_que_chr_del treats the first btl_chr_max - btl_chr_death entries as live, so it has
        // to run before btl_chr_death is incremented below; swapping the two would leave one live
        // entry unshifted.
        btl_que_chr_del(app, idx);

        // Bit 31 is read before it is cleared so the rarity step can still triple its points. When
        // death_set_flg is set, the bit stays and is read there directly.
        if(!app.death_set_flg)
        {
            if((app.btl_chr_flg2[idx] & 0x80000000) != 0)
            {
                emy_gokou_flg = 1;
            }

            app.btl_chr_flg2[idx] &= 0x7FFFFFFF;
        }

        // The combatant's status-effect object, if any, is destroyed and its slot emptied.
        if(app.btl_efe_obj_id_ijou[idx] != null)
        {
            UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx]);
            app.btl_efe_obj_id_ijou[idx] = null;
            // Every Destroy here sets res_unload_req_flg so the freed resources get unloaded.
            GSYS.res_unload_req_flg = 1;
        }
        // Counts every defeat, party or enemy, and from here on shortens the live part of the
        // queues.
        app.btl_chr_death++;

        if(idx < app.btl_ply_max)
        {
            // The defeated member's Animator plays its motions at 1.5 times speed.
            Animator anm = GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[idx]]].GetComponent<Animator>();
            anm.speed = 1.5f;

            // When scr_hensu[20] is 95 or more, the paired slot's animator, if the slot holds
            // someone, is sped up as well.
            if(app.scr_hensu[20] >= 95 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
            {
                anm = GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]].GetComponent<Animator>();
                anm.speed = 1.5f;
            }

            // Counts party defeats only. btl_chr_death above counts both sides.
            app.btl_ply_death++;

            if(mode != 3){
                // A party member's defeat lowers this stat by 10, floored at 0. Example: 7 becomes
                // 0. The result is mirrored into btl_chr_bp_write.
                app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] -= 10;
                if(app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] < 0)
                {
                    app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] = 0;
                }

                app.btl_chr_bp_write[idx] = app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx]]];

                //6エリア
                if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
                {
                    app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]] -= 10;
                    if(app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]] < 0)
                    {
                        app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]] = 0;
                    }
                    app.btl_chr_bp_write[btl_area_chr_get(app, app.btl_chr_area[idx] + 3)] = app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]];
                }
            }

            // Only enemy slots have target locks, stored at index i - btl_ply_max.
            for(i = app.btl_ply_max; i < app.btl_chr_max; i++)
            {
                // Enemy target locks on this member are released with -1.
                if(app.tag_lock_idx[i - app.btl_ply_max] == idx)
                {
                    app.tag_lock_idx[i - app.btl_ply_max] = -1;
                }
            }

            // All motions are stopped and queued requests cleared before motion 3 and then motion
            // 1 are requested, so the new pair is not mixed with older requests.
            chr_btl_animation_all_stop(app, app.scr_hensu[1050 + app.btl_chr_area[idx]], -1);

            btl_obj_animation_req_clear(app, app.scr_hensu[1050 + app.btl_chr_area[idx]]);
            btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx]], 3, 0f, 0);
            btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx]], 1, 0f, 0);

            //6エリア
            if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
            {
                chr_btl_animation_all_stop(app, app.scr_hensu[1050 + app.btl_chr_area[idx] + 3], -1);

                btl_obj_animation_req_clear(app, app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]);
                btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx] + 3], 3, 0f, 0);
                btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx] + 3], 1, 0f, 0);
            }

            // This effect object is indexed by character number, not by combatant index, unlike
            // btl_efe_obj_id_ijou above.
            if(app.btl_efe_obj_id[app.scr_hensu[1050 + app.btl_chr_area[idx]]] != null)
            {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[1050 + app.btl_chr_area[idx]]]);
                app.btl_efe_obj_id[app.scr_hensu[1050 + app.btl_chr_area[idx]]] = null;
                GSYS.res_unload_req_flg = 1;
            }

            //SP最大値を超えないように補正
            if(app.btl_chr_sp_max[idx] > app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[idx]]])
            {
                app.btl_chr_sp_max[idx] = app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[idx]]];
            }

            if(app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx])
            {
                app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
            }

            app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];

            //スケールを元に戻す
            if(deathOgawaIdx)
            {
                // The kept scale is a factor, and the request takes a percent. Example: 1.2
                // becomes 120.
                btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100), 60, 20);
                // The paired slot's member is scaled with the defeated member's kept scale, not
                // its own.
                if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
                {
                    btl_chr_scale_req_set(app, btl_area_chr_get(app, app.btl_chr_area[idx] + 3), (int)(app.btl_chr_scale_kp[idx, 0] * 100), 60, 20);
                }
            }
        }
        else
        {
            // Enemy branch. A command selection that targets this enemy is cancelled first.
            if(app.com_set_selUse == (idx - app.btl_ply_max)){
                app.com_set_selUse = -1;
                app.com_set_area_check = -1;
            }

            // Only enemies for which non_jaaku_mon_chk returns 0 get the death effect, and mode 2
            // skips it.
            if(non_jaaku_mon_chk(app, idx) == 0 && mode != 2)
            {
                // Only these enemy number ranges get the death effect. Enemies 0 and 2 get six
                // staggered bursts.
                if(app.btl_emy_no[idx - app.btl_ply_max] < 191
                || (app.btl_emy_no[idx - app.btl_ply_max] >= 197 && app.btl_emy_no[idx - app.btl_ply_max] < 203)
                || app.btl_emy_no[idx - app.btl_ply_max] >= 209)
                {
                    // efe_pos_set fills efe_pos with the enemy's effect position, which every
                    // request below reads.
                    efe_pos_set(app, idx, 0);
                    if(app.btl_emy_no[idx - app.btl_ply_max] == 0
                    || app.btl_emy_no[idx - app.btl_ply_max] == 2
                    || app.btl_emy_no[idx - app.btl_ply_max] == 999
                    || app.btl_emy_no[idx - app.btl_ply_max] == 999){
                        // The six bursts use position offsets (0,0), (0,0), (+20,0), (+10,-20),
                        // (0,0) and (-10,+20) on the first two coordinates. Their sixth arguments
                        // are 0, 10, 10, 20, 20 and 30.
                        effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                            idx + 1, 0, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                        effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                            idx + 1, 10, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                        effect_request2(6, app.efe_pos[0] + 20, app.efe_pos[1], app.efe_pos[2],
                            idx + 1, 10, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                        effect_request2(6, app.efe_pos[0] + 10, app.efe_pos[1] - 20, app.efe_pos[2],
                            idx + 1, 20, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                        effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                            idx + 1, 20, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                        effect_request2(6, app.efe_pos[0] - 10, app.efe_pos[1] + 20, app.efe_pos[2],
                            idx + 1, 30, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                    }
                    else{
                        effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
                            idx + 1, 0, btl_efe_size_get(app, idx), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), new UnityEngine.Vector3(0.0f, 0.0f, 0.0f));
                    }
                }
            }

            // The enemy count drops even when no reward is given.
            app.btl_mst_max--;
            // The enemy's area data is removed even in mode 2.
            area_data_del(app, idx);

            // When hoshoku_flg is set or in mode 2, no experience, gold, skill points, drops or
            // counters are given.
            if(app.hoshoku_flg == false && mode != 2)
            {
                pos = 0;
                bonus_sp = 1;

                // pos raises the enemy's level in the comparison below: 7 when scr_flg[140] is 2,
                // 14 when it is 3, otherwise 0.
                if(app.scr_flg[140] == 2)
                {
                    pos = 7;
                }
                else if(app.scr_flg[140] == 3)
                {
                    pos = 14;
                }

                // n is the reward percent and loses 10 for each level the party average is above
                // the enemy's level plus pos, floored at 50. Example: average 17 against an enemy
                // at level 15 with pos 0 gives 80. An average of 30 gives -50, which is floored to
                // 50. An enemy at or above the average leaves n at 100.
                n = 100;

                //レベル差による補正
                if(app.btl_chr_lv_ave > app.btl_emy_lv[idx - app.btl_ply_max] + pos)
                {
                    n -= (10 * (app.btl_chr_lv_ave - (app.btl_emy_lv[idx - app.btl_ply_max] + pos)));
                    if(n < 50)
                    {
                        n = 50;
                    }
                }

                f = 0;
                f_ex1 = f_mn1 = 0;
                f_ex2 = 0;

                // Experience and gold are scaled in this order, with integer truncation at each
                // step: ×10 for table bit 0x800, ×4 when spared, ×1.5 or ×2 by scr_flg[140], ×30
                // for flag 0x8000000, then n%. Experience is floored at 1; gold may end at 0.
                if((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x800) != 0)
                {
                    f_ex1 = (((app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100) / 100) * 10);
                    f_ex2 = (((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100) / 100) * 10);
                }
                else
                {
                    f_ex1 = ((app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100) / 100);
                    f_ex2 = ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100) / 100);
                }

                //逃走倍増
                if((app.btl_esc_flg == true) && (app.btl_chr_flg2[idx] & 0x400000) != 0)
                {
                    f_ex1 = (f_ex1 * 400) / 100;
                    f_ex2 = (f_ex2 * 400) / 100;
                }

                if(app.scr_flg[140] == 2)
                {
                    f_ex1 = (f_ex1 * 150) / 100;
                    f_ex2 = (f_ex2 * 150) / 100;
                }
                else if(app.scr_flg[140] == 3)
                {
                    f_ex1 += f_ex1;
                    f_ex2 += f_ex2;
                }

                if((app.btl_chr_flg2[idx] & 0x8000000) != 0)
                {
                    f_ex1 = (f_ex1 * 3000) / 100;
                    f_ex2 = (f_ex2 * 3000) / 100;
                }

                // Example: table experience 120 with scr_flg[140] at 2 gives 180, and n of 80
                // leaves 144. A result of 0 is raised to 1, but gold gets no such floor.
                f_ex1 = (f_ex1 * n) / 100;
                if(f_ex1 == 0)
                {
                    f_ex1 = 1;
                }

                f_ex2 = (f_ex2 * n) / 100;

                //連続撃破数に応じて5%づつ増加
                if(app.over_kill_num[idx] > 1)
                {
                    // Each chained kill beyond the first adds 5% of the scaled value as a bonus,
                    // at least 1. Example: 144 experience with over_kill_num 3 gives 144 * 10 /
                    // 100 = 14.
                    f_mn1 = (f_ex1 * (5 * (app.over_kill_num[idx] - 1))) / 100;
                    if(f_mn1 <= 0)
                    {
                        f_mn1 = 1;
                    }

                    app.btl_get_exp_bonus += (int)f_mn1;

                    f_mn1 = (f_ex2 * (5 * (app.over_kill_num[idx] - 1))) / 100;
                    if(f_mn1 <= 0)
                    {
                        f_mn1 = 1;
                    }
                    app.btl_get_gold_bonus += (int)f_mn1;
                }

                // The base values go to the main totals. The bonus totals are kept apart.
                app.btl_get_exp += (int)f_ex1;
                app.btl_get_exp_bonus += (int)(f_ex1 * (exp_m - 1));
                app.btl_get_gold += (int)f_ex2;
                app.btl_get_gold_bonus += (int)(f_ex2 * (gold_m - 1));

                // Totals are capped at 9,999,999 so they fit the result display.
                if(app.btl_get_exp > 9999999)
                {
                    app.btl_get_exp = 9999999;
                }
                if(app.btl_get_gold > 9999999)
                {
                    app.btl_get_gold = 9999999;
                }
                if(app.btl_get_exp_bonus > 9999999)
                {
                    app.btl_get_exp_bonus = 9999999;
                }
                if(app.btl_get_gold_bonus > 9999999)
                {
                    app.btl_get_gold_bonus = 9999999;
                }

                //希少度算出
                if((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x02) != 0)
                {
                    f = 10;
                    if(app.btl_chr_agl[idx] >= 225)
                    {
                        f += 40;
                    }
                    else if(app.btl_chr_agl[idx] >= 180)
                    {
                        f += 30;
                    }
                    else if(app.btl_chr_agl[idx] >= 120)
                    {
                        f += 20;
                    }
                    else if(app.btl_chr_agl[idx] >= 65)
                    {
                        f += 10;
                    }
                }
                else if((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 0x04) != 0 || app.btl_emy_no[(idx - app.btl_ply_max)] < 30)
                {
                    f = 30;
                    if(app.btl_chr_agl[idx] >= 225)
                    {
                        f += 40;
                    }
                    else if(app.btl_chr_agl[idx] >= 180)
                    {
                        f += 30;
                    }
                    else if(app.btl_chr_agl[idx] >= 120)
                    {
                        f += 20;
                    }
                    else if(app.btl_chr_agl[idx] >= 65)
                    {
                        f += 10;
                    }
                }
                else
                {
                    if(app.btl_esc_flg == false)
                    {
                        f = 15;
                    }
                    else
                    {
                        // A spared ordinary enemy instead gets 1 to 5 by agility, tripled for
                        // sizes 3, 4 and 6 or multiplied by 5 for size 2. Each of these also
                        // raises bonus_sp.
                        f = 1;
                        if(app.btl_chr_agl[idx] >= 225)
                        {
                            f = 5;
                        }
                        else if(app.btl_chr_agl[idx] >= 180)
                        {
                            f = 4;
                        }
                        else if(app.btl_chr_agl[idx] >= 120)
                        {
                            f = 3;
                        }
                        else if(app.btl_chr_agl[idx] >= 65)
                        {
                            f = 2;
                        }

                        if(app.btl_chr_size[idx] == 4
                        || app.btl_chr_size[idx] == 3
                        || app.btl_chr_size[idx] == 6)
                        {
                            f *= 3;
                            bonus_sp++;
                        }
                        else if(app.btl_chr_size[idx] == 2)
                        {
                            f *= 5;
                            bonus_sp += 2;
                        }
                    }
                }

                //見逃した時
                if(app.btl_esc_flg == true && (app.btl_chr_flg2[idx] & 0x400000) != 0)
                {
                    f *= 8;
                    bonus_sp += 8;

                    Update_Counter(app, 763, 1);
                }
                if((app.btl_chr_flg2[idx] & 0x8000000) != 0)
                {
                    f *= 20;
                    bonus_sp += 20;
                }
                // Bit 31 counts whether it was recorded before clearing or was left set because
                // death_set_flg skipped the clearing.
                if(emy_gokou_flg != 0 || (app.btl_chr_flg2[idx] & 0x80000000) != 0)
                {
                    f *= 3;
                    bonus_sp += 3;

                    Update_Counter(app, 766, 1);
                }

                if(app.scr_flg[140] == 2)
                {
                    f = (f * 150) / 100;
                }
                else if(app.scr_flg[140] == 3)
                {
                    f += f;
                }

                // This point is added after all scaling, so it is never multiplied.
                if((app.btl_chr_flg2[idx] & 0x1000000) != 0)
                {
                    f += 1;
                }

                // With one kill this adds 0; each further chained kill adds one bonus point.
                if(app.over_kill_num[idx] > 0)
                {
                    app.btl_get_skill_point_bonus += (app.over_kill_num[idx] - 1);
                }
                // The final rarity points are credited at 150%, with integer truncation.
                app.btl_get_skill_point += (f * 150) / 100;

                // Skill points are capped at 9999.
                if(app.btl_get_skill_point >= 9999){
                    app.btl_get_skill_point = 9999;
                }
                if(app.btl_get_skill_point_bonus >= 9999){
                    app.btl_get_skill_point_bonus = 9999;
                }

                //アイテム取得
                if(app.get_item_cnt < 24 && app.scr_flg[142] == 0)
                {
                    // An enemy that is not spared always drops when it lists an item. The tier-1
                    // item is preferred, then the tier-0 item.
                    if(app.btl_esc_flg == false)
                    {
                        if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
                        {
                            item_drop_set(app, idx, 1);
                            deathSetItem = true;
                        }
                        else if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
                        {
                            item_drop_set(app, idx, 0);
                            deathSetItem = true;
                        }
                    }
                    else
                    {
                        // A spared enemy drops with chance f%, which is 20 plus one per extra
                        // chained kill. Within that, tier 1 needs two more rolls (50%, then 10%).
                        // Tier 2 comes from a separate 5% roll that is reached only when the first
                        // roll fails.
                        f = 20;

                        if(app.over_kill_num[idx] > 1)
                        {
                            f += (app.over_kill_num[idx] - 1);
                        }

                        if((srnd(app) % 100) < f)
                        {
                            if((srnd(app) % 100) < 50)
                            {
                                if((srnd(app) % 100) < 10 && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
                                {
                                    item_drop_set(app, idx, 1);
                                    deathSetItem = true;
                                }
                            }else if((srnd(app) % 100) < 5)
                            {
                                if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
                                {
                                    item_drop_set(app, idx, 2);
                                    deathSetItem = true;
                                }
                            }else if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
                            {
                                item_drop_set(app, idx, 0);
                                deathSetItem = true;
                            }
                        }
                    }

                    //装備効果によるドロップ
                    if(deathSetItem == false && app.get_item_cnt < 24)
                    {
                        // f now holds an equipment effect read as a percent chance. A hit gives
                        // tier 1 66% of the time, otherwise tier 2. A missing item in the chosen
                        // tier means no drop.
                        f = (short)soubi_kouka_chk(app, -1, 92);
                        // f is reused here. Its rarity value was already credited above, so
                        // overwriting it affects nothing earlier.
                        if((srnd(app) % 100) < f)
                        {
                            if((srnd(app) % 100) < 66)
                            {
                                if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
                                {
                                    item_drop_set(app, idx, 1);
                                    deathSetItem = true;
                                }
                            }
                            else if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
                            {
                                item_drop_set(app, idx, 2);
                                deathSetItem = true;
                            }
                        }
                    }

                    //希少アイテム出現
                    if(deathSetItem == false && app.get_item_cnt < 24)
                    {
                        // The rare bonus accumulates within one enemy and is reset to 0 after it.
                        // Once triggered, a roll under 70 gives tier 0, under 95 tier 1, otherwise
                        // tier 2. A tier marked -1 passes the roll on to the next tier.
                        if(getCountItemBtlResult(366, 1) > 0){
                            app.rare_percentage_up += 50;
                        }

                        app.rare_percentage_up = (short)(app.rare_percentage_up + otachidai_kouka_chk(app, 6));

                        if((srnd(app) % 100) < app.rare_percentage_up)
                        {
                            int rand_rare_number = (srnd(app) % 100);

                            if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1
                            && (rand_rare_number < 70))
                            {
                                item_drop_set(app, idx, 0);
                                deathSetItem = true;
                            }
                            else if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1
                            && (rand_rare_number < 95))
                            {
                                item_drop_set(app, idx, 1);
                                deathSetItem = true;
                            }
                            else if(app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
                            {
                                item_drop_set(app, idx, 2);
                                deathSetItem = true;
                            }
                        }
                    }

                    //直前に取得したアイテムを複製
                    if(deathSetItem && (app.other_flg & KEY_DIR_2) == 0 && app.get_item_cnt < 24){
                        if(soubi_kouka_chk_sub(app, app.btl_act_que_tbl[0], 68, 1) != 0)
                        {
                            app.getItemEmyLv[app.get_item_cnt] = app.getItemEmyLv[app.get_item_cnt - 1];
                            app.getItemRareLv[app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt - 1];
                            app.getItem[app.get_item_cnt] = app.getItem[app.get_item_cnt - 1];

                            efe_pos_set(app, idx, 0);
                            effect_request2(drop_item_efe_no_get(app, app.getItem[app.get_item_cnt], app.getItemRareLv[app.get_item_cnt]),
                                app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));

                            app.get_item_cnt++;
                        }
                    }
                    // The rare bonus is reset after every rewarded enemy, even when the drop
                    // section added nothing to it.
                    app.rare_percentage_up = 0;
                }

                // Counter 1099 rises once for each rewarded enemy defeat.
                Update_Counter(app, 1099, 1);

                if(app.btl_esc_flg == true)
                {
                    // Spared enemies add their bonus_sp to btl_mayose_emy_cnt.
                    app.btl_mayose_emy_cnt += bonus_sp;
                }
            }
            // This bit is set on every defeated enemy, rewarded or not.
            app.btl_chr_flg[idx] |= KEY_DIR_18;
            // Enemies 0 and 2 get a longer death delay of 42 instead of 21.
            app.btldeathTime = 21;

            if (app.btl_emy_no[idx - app.btl_ply_max] == 0
                || app.btl_emy_no[idx - app.btl_ply_max] == 2
                || app.btl_emy_no[idx - app.btl_ply_max] == 999
                || app.btl_emy_no[idx - app.btl_ply_max] == 999)
                app.btldeathTime = 42;

            if(app.btl_emy_no[idx - app.btl_ply_max] == 0
            || app.btl_emy_no[idx - app.btl_ply_max] == 2
            || app.btl_emy_no[idx - app.btl_ply_max] == 8
            || app.btl_emy_no[idx - app.btl_ply_max] == 15)
            {
                // Defeating one of these enemies defeats every enemy still alive, each through a
                // full mode 0 call with its own rewards. The hp > 0 check skips this enemy, whose
                // HP is already 0, so the recursion does not reach it again.
                for(i = app.btl_ply_max; i < app.btl_chr_max; i++)
                {
                    if(app.btl_chr_hp[i] > 0)
                    {
                        btl_death_set(app, i, 0);
                    }
                }
            }
            else if(app.scr_hensu[317] == 999){
                app.btl_act_que_time_cnt[app.btl_ply_max + 1] = 0;
            }

            //サブクエストの討伐数加算
            for(i = 0; i < sub_quest_mon_cnt.GetLength(0); i++){
                if(app.scr_flg[sub_quest_mon_cnt[i, 1]] == 1
                && app.btl_emy_no[idx - app.btl_ply_max] == sub_quest_mon_cnt[i, 4]){
                    if(app.scr_flg[sub_quest_mon_cnt[i, 3]] < sub_quest_mon_cnt[i, 2]){
                        app.scr_flg[sub_quest_mon_cnt[i, 3]]++;
                    }
                    break;
                }
            }

            // The enemy's own effect object, indexed by enemy slot, is destroyed and its slot
            // emptied.
            if(app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
            {
                UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
                app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
                GSYS.res_unload_req_flg = 1;
            }

            // Both lboss objects are released on any enemy's defeat.
            if(app.lboss_gokou_id != null)
            {
                // The first object is handed to g3d_del_req and its field is left set. The second
                // is destroyed directly and nulled.
                g3d_del_req(app.lboss_gokou_id);
            }
            if(app.lboss_gokou_id2 != null)
            {
                UnityEngine.Object.Destroy(app.lboss_gokou_id2);
                app.lboss_gokou_id2 = null;
                GSYS.res_unload_req_flg = 1;
            }
        }

        //戦闘不能前に戻す
        if(mode != 3){
            if(deathGenkiReset == true)
            {
                app.btl_chr_flg[idx] |= 0x02000000;
            }
            // Only enemies set deathOgawaReset, and for them stat bit 0x4000 is restored along
            // with the flag.
            if(deathOgawaReset == true)
            {
                app.btl_chr_flg2[idx] |= 0x04;
                app.btl_chr_stat[idx] |= 0x4000;
            }
            if(deathZoukaReset == true)
            {
                app.btl_chr_flg3[idx] |= 0x80;
            }
            if(deathBK_ZoukaReset == true)
            {
                app.btl_chr_flg3[idx] |= KEY_DIR_2;
            }
            if(deathZoukaOgawaReset == true)
            {
                app.btl_chr_flg3[idx] |= 0x04;
            }

            // Over-kill chains are counted only for enemies, and only as kills beyond the first.
            // The chain is then reset for the next defeat.
            if(app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max)
            {
                Update_Counter(app, 1009, (app.over_kill_num[idx] - 1));
            }

            app.over_kill_num[idx] = 0;
        }
    }

    /// <summary>
    /// rare picks the drop column: 0 uses KEY_DIR_2, 1 uses KEY_DIR_3, 2 uses KEY_DIR_4; any other
    /// value does nothing. The caller must check that get_item_cnt is below 24.
    /// </summary>
    void item_drop_set(GameLib app, int idx, int rare)
    {
        // Each tier appends at get_item_cnt the item number, the enemy's level and the tier as
        // rarity, then advances the count. The drop effect is chosen from the same item and tier.
        if(rare == 0)
        {
            app.getItemEmyLv[app.get_item_cnt] = (short)app.btl_emy_lv[idx - app.btl_ply_max];
            app.getItemRareLv[app.get_item_cnt] = 0;
            app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2];

            efe_pos_set(app, idx, 0);
            effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2], 0),
                app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
        }
        else if(rare == 1)
        {
            app.getItemEmyLv[app.get_item_cnt] = (short)app.btl_emy_lv[idx - app.btl_ply_max];
            app.getItemRareLv[app.get_item_cnt] = 1;
            app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];

            efe_pos_set(app, idx, 0);
            effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3], 1),
                app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
        }
        else if(rare == 2)
        {
            app.getItemEmyLv[app.get_item_cnt] = (short)app.btl_emy_lv[idx - app.btl_ply_max];
            app.getItemRareLv[app.get_item_cnt] = 2;
            app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4];

            efe_pos_set(app, idx, 0);
            effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4], 2),
                app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
        }
    }

    /// <summary>
    /// Removes idx from both action queues by shifting the later entries left one place. The tail
    /// entry is left as it was.
    /// </summary>
    void btl_que_chr_del(GameLib app, int idx) {
        // Example: btl_chr_max 8 with 2 defeated leaves 6 live entries. With idx at position 2,
        // entries 3 to 5 move to 2 to 4, and entry 5 keeps its old value.
        int j = que_tbl_pos_get(app, idx);
        j = j + 1;
        for(; j < app.btl_chr_max - app.btl_chr_death; j++)
        {
            app.btl_act_que_tbl[j - 1] = app.btl_act_que_tbl[j];
        }

        // The back queue is searched separately, so idx may sit at a different position there.
        j = que_tbl_pos_get2(app, idx);
        j = j + 1;
        for(; j < app.btl_chr_max - app.btl_chr_death; j++)
        {
            app.btl_act_que_tbl_back[j - 1] = app.btl_act_que_tbl_back[j];
        }
    }

    /// <summary>
    /// Returns 12 when idx is not among the first 12 entries, so the shift loop then starts at 13.
    /// </summary>
    int que_tbl_pos_get(GameLib app, int idx) {
        int pos = 0;
        // Only the first 12 entries are scanned, whatever btl_chr_max is.
        for(; pos < 12; pos++)
        {
            if(app.btl_act_que_tbl[pos] == idx) break;
        }
        return pos;
    }

    /// <summary>
    /// Same search as que_tbl_pos_get, run on btl_act_que_tbl_back, and it returns 12 when idx is
    /// not found.
    /// </summary>
    int que_tbl_pos_get2(GameLib app, int idx) {
        int pos = 0;
        for(; pos < 12; pos++)
        {
            if(app.btl_act_que_tbl_back[pos] == idx) break;
        }
        return pos;
    }
}
