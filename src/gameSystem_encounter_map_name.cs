/*
 * Runs the map's per-step work: the random encounter check with its step countdowns and lure
 * effects, the place-name banner, the loading of the monster images a map shows, the held-item
 * list kept in scr_hensu, and the capped play counters. Most of it reads and writes state on the
 * GameLib object, mostly the scr_hensu and scr_flg arrays, so each index used here is shared with
 * any other code using the same slot. encounter_chk picks a monster group from
 * map_monster_group_tbl when its countdown runs out and reports the steps it counted through
 * Update_Counter. map_name_chk starts the banner; map_name_ctrl then advances it one frame per
 * call and calls map_name_draw while it is showing. have_item_list_init builds the list that
 * have_item_list_chk, have_item_list_add and have_item_list_reset then search, extend and prune.
 */
using UnityEngine;

public partial class gameSystem
{
    // マップキャラデータ
    // map_mon_png_tbl: per map, the monster images shown on the map (image, place, colour
    // triples, -1 ends); none on the three maps.
    // map_monster_group_tbl: per encounter zone (the zone bytes of a map's type 5 file), the
    // monster groups (monster_group_tbl rows) one of which a random encounter picks. Zones 1
    // (the weak monsters) and 2 (the strong one) are the field's.
    short[][] map_mon_png_tbl = { new short[] { -1 }, new short[] { -1 }, new short[] { -1 } },
        map_monster_group_tbl = { new short[] { 0 }, new short[] { 0 }, new short[] { 1 } };
    // Per zone, two entries: the lure state slot (scr_hensu[1235 + n], -1 none) and a second
    // value no code here reads. Zone 1, the field, has slot 0: the lure and the map escape button
    // (gameSystem_mem_init_cock_waku.cs) work there.
    short[] map_mayose_dat_tbl = { -1, -1, 0, 0, -1, -1 };
    // World map tiles that make encounters rarer: {first tile, last tile, steps added}; none.
    short[,] world_ptn_enc_tbl = new short[0, 3];

    /// <summary>
    /// While either timer is above zero, map_name_draw returns at once, so no banner is drawn;
    /// nothing in this file counts them down.
    /// </summary>
    static int screen_shot_timer;
    static int screen_shot_timer2;
    // Place names by place number (scr_hensu[260]): the sign shown on entering a place and the
    // save slots' place. Place 39 is what an empty save slot shows (save_item_make); the places
    // between are not shipped.
    static string[] map_str = { "ワールドマップ", "はじまりの村", "しずかな野原",
        "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "",
        "データなし" };
    /// <summary>
    /// English names with the same indexes as map_str, used when japan is false. An empty entry
    /// draws no letters, only the banner's lines.
    /// </summary>
    static string[] e_map_str = { "World Map", "Starting Village", "Quiet Field",
        "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "",
        "", "", "", "", "", "", "", "", "", "", "", "",
        "No Data" };

	/// <summary>
	/// Runs one encounter check and returns early during an event (scr_hensu[3] nonzero). It works
	/// out a step cost baise, decides whether lures or equipment block encounters, and counts the
	/// steps moved since the last position. It then runs the countdowns down by that many steps.
	/// When scr_hensu[1107] has run out, it picks a monster group into scr_hensu[317] and starts
	/// the battle effect. The steps counted, disp_chk, also drive the step total and two timed
	/// effects at the end.
	/// </summary>
	void encounter_chk(GameLib app)
	{
        int i, j;
		int mayose_rate = 0;
        int mayose_rate2 = 0;
        int dokutan_chk = 0;
        int mayose_cnt;

        int mayose_chk;
        int encounter_chk;

        int move_flg = 0;
        int rate, muki;
        int tmp_cel_cnt, tmp_cel_cnt2;

        // 1 when scr_flg[KEY_DIR_23] is 1, the at-sea state; the empty-area count below is skipped
        // at sea, which keeps its own path to a group pick.
        int sea_chk = app.scr_flg[KEY_DIR_23] == 1 ? 1 : 0;
        int px_mayose = 0;
		int disp_chk = 1;

        // Amount taken off the countdowns scr_hensu[1107] and scr_hensu[1092] for each step
        // counted; tile bonuses, the sensor setting and lure states 3 and 4 change it before use.
        int baise = 8;   //歩数/４

        // イベント処理中は実行しない
        if (app.scr_hensu[3] != 0)
            return;

        // The tile bonus applies only when scr_hensu[299] is zero or below: the low 16 bits of the
        // map word under the player are matched against world_ptn_enc_tbl, and the first matching
        // range adds its steps to baise. With the table empty the loop never runs.
        if (app.scr_hensu[299] <= 0)
        {
            int x, y, w;
            x = app.gchr_x[app.plyIdx] / 60;
            y = app.gchr_y[app.plyIdx] / 60;
            w = app.map_data_put[x][y] & 0xFFFF;
            for (i = 0; i < world_ptn_enc_tbl.GetLength(0); i++)
            {
                if (w >= world_ptn_enc_tbl[i,0] && w <= world_ptn_enc_tbl[i, 1])
                {
                    baise += world_ptn_enc_tbl[i,2];
                    break;
                }
            }
        }

        i = 0;

        // Sensor setting 1 halves the step cost but keeps it at least 1, so each step still counts
        // down; setting 3 doubles it. From the default 8 that gives 4 or 16 per step.
        if (app.sys_save[KEY_SENSOR_INIT] == 1)
        {
            baise /= 2;
            if (baise == 0)
                baise = 1;
        }
        else if (app.sys_save[KEY_SENSOR_INIT] == 3)
            baise *= 2;

        // Encounter zone under the player's cell, or -1 for none; its pair in map_mayose_dat_tbl
        // names the lure slot scr_hensu[1235 + slot].
        mayose_cnt = monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 0);
        // Lure state 2 has no effect. State 0 blocks the whole check below through mayose_rate,
        // state 1 turns on the every-other-pick skip through mayose_rate2, and states 3 and 4
        // double baise. On the field (zone 1, slot 0) the state is scr_hensu[1235].
        if (mayose_cnt != -1 && (map_mayose_dat_tbl[mayose_cnt * 2] != -1 && app.scr_hensu[1235 + map_mayose_dat_tbl[mayose_cnt * 2]] != 2))
        {
            if (app.scr_hensu[1235 + map_mayose_dat_tbl[mayose_cnt * 2]] == 0)
                mayose_rate = 1;
            else if (app.scr_hensu[1235 + map_mayose_dat_tbl[mayose_cnt * 2]] == 1)
                mayose_rate2 = 1;
            else if (app.scr_hensu[1235 + map_mayose_dat_tbl[mayose_cnt * 2]] == 3)   //サンダーブレイド
                baise *= 2;
            else if (app.scr_hensu[1235 + map_mayose_dat_tbl[mayose_cnt * 2]] == 4)   //イージスの盾
                baise *= 2;
        }

        // A nonzero scr_flg[93] or scr_flg[82], or a nonzero all_chr_soubi_chk for 224, also
        // blocks the check; disp_chk then stays 1 for the counters at the end.
        if (app.scr_flg[93] != 0 || all_chr_soubi_chk(app, 224, 0) != 0 || app.scr_flg[82] != 0)
            mayose_rate = 1;

        if (px_mayose == 9999)
            px_mayose = 1;
        else
            px_mayose = 0;

        // The check runs only with no lure block, no message waiting, the player not mid-move,
        // map_emy_flg set and scr_flg[KEY_DIR_23] not 2 or 5. Inside it, move_flg is set only when
        // both x and y differ from the previous position; otherwise the call counts as a single
        // step.
        if (mayose_rate == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0
            && app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && px_mayose == 0)
        {
            // エンカウントチェック
            if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx])
                move_flg = 1;

            // Set whenever the check block is entered, whether or not a battle starts.
            app.enco_chk_flg = 1;

            encounter_chk = 0;
            // 出現モンスターがある場所にいるか
            mayose_chk = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            // A type 4 character found at the player's position makes encounter_chk 1, which skips
            // both the empty-area count and the random countdown below.
            if (mayose_chk >= 0)
                encounter_chk = 1;


            // 出現モンスターがないマップ
            if (encounter_chk == 0)
            {
                i = app.gchr_x[app.plyIdx] / app.map_cel_size;
                j = app.gchr_y[app.plyIdx] / app.map_cel_size;
                // モンスターがない場所にいるか
                if (monster_group_get(app, i, j, 0) < 0 && sea_chk == 0)
                {
                    // Land with no monster group: encounter_chk 2 skips the random countdown, and
                    // the steps walked only feed the spacing counter scr_flg[KEY_DIR_14] and
                    // disp_chk.
                    encounter_chk = 2;
                    rate = 1;
                    if (move_flg != 0)
                    {
                        // Steps on each axis are the pixel change divided by one step's width, 60
                        // / cel_move_cnt, made positive; a zero result counts as 1, so each axis
                        // adds at least one step.
                        tmp_cel_cnt = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt);
                        if (tmp_cel_cnt < 0)
                            tmp_cel_cnt *= -1;
                        else if (tmp_cel_cnt == 0)
                            tmp_cel_cnt = 1;
                        tmp_cel_cnt2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
                        if (tmp_cel_cnt2 < 0)
                            tmp_cel_cnt2 *= -1;
                        else if (tmp_cel_cnt2 == 0)
                            tmp_cel_cnt2 = 1;

                        // If one step were 15 pixels and the move was +30 in x and -15 in y, this
                        // gives 2 + 1 = 3 steps.
                        rate = tmp_cel_cnt + tmp_cel_cnt2;
                    }

                    // 程よい距離間隔
                    if (app.scr_flg[KEY_DIR_14] < KEY_DIR_2)
                    {
                        // Both branches leave disp_chk equal to rate; the loop only adds the steps
                        // to scr_flg[KEY_DIR_14] when that counter started below KEY_DIR_2.
                        disp_chk = 0;
                        for (i = 0; i < rate; i++)
                        {
                            app.scr_flg[KEY_DIR_14]++;
                            disp_chk++;
                        }
                    }
                    else
                        disp_chk = rate;
                }
            }

            if (encounter_chk == 0)
            {
                // In a monster zone or at sea, the spacing counter goes back to 0.
                app.scr_flg[KEY_DIR_14] = 0;
                // When soubi_kouka_chk for 76 is nonzero, the grace count and both countdowns are
                // zeroed, so unless debBtlFlg is set, this same call reaches the group pick on its
                // first step.
                if (soubi_kouka_chk(app, -1, 76) != 0)
                {
                    app.scr_hensu[310] = 0;
                    app.scr_hensu[1107] = 0;
                    app.scr_hensu[1092] = 0;
                }
                // scr_hensu[310] is a grace count: while it is above zero it drops by one per
                // call, or by two if the player moved and one is still left, and no countdown
                // runs.
                if (app.scr_hensu[310] > 0)
                {
                    app.scr_hensu[310]--;
                    if (move_flg != 0 && app.scr_hensu[310] > 0)
                        app.scr_hensu[310]--;
                }
                else
                {
                    // A nonzero debBtlFlg stops random battles; the counters at the end still run
                    // with disp_chk at 1.
                    if (app.debBtlFlg == 0)   // 戦闘ランダム停止
                    {
                        i = 0;
                        j = 0;
                        rate = 1;
                        if (move_flg != 0)
                        {
                            tmp_cel_cnt = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / cel_move_cnt);
                            if (tmp_cel_cnt < 0)
                                tmp_cel_cnt *= -1;
                            else if (tmp_cel_cnt == 0)
                                tmp_cel_cnt = 1;
                            tmp_cel_cnt2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / cel_move_cnt);
                            if (tmp_cel_cnt2 < 0)
                                tmp_cel_cnt2 *= -1;
                            else if (tmp_cel_cnt2 == 0)
                                tmp_cel_cnt2 = 1;

                            rate = tmp_cel_cnt + tmp_cel_cnt2;
                        }
                        disp_chk = 0;

                        // One pass per step counted. j notes whether scr_hensu[1107] was already
                        // zero at the start of a step. Reaching zero during a step only clamps it
                        // there, so the trigger comes on the following step, which also sets it to
                        // -1 so that it fires once.
                        for (i = 0; i < rate; i++)
                        {
                            disp_chk++;
                            if (app.scr_hensu[1107] == 0)
                                j = 1;
                            if (app.scr_hensu[1107] >= 0)
                            {
                                if (app.scr_hensu[1107] == 0)
                                    app.scr_hensu[1107] = -1;
                                else
                                {
                                    // With baise 8 and scr_hensu[1107] at 20, steps take it to 12,
                                    // then 4, then 0 (clamped), and the fourth step triggers the
                                    // pick.
                                    app.scr_hensu[1107] -= (short)baise;
                                    if (app.scr_hensu[1107] < 0)
                                        app.scr_hensu[1107] = 0;
                                }
                            }
                            // 歩数更新
                            app.scr_hensu[1092] -= (short)baise;
                            // scr_hensu[1092] is a second countdown on the same steps. When it
                            // reaches zero or below, encounter_init is called and the loop stops,
                            // so disp_chk holds only the steps counted so far.
                            if (app.scr_hensu[1092] <= 0)
                            {
                                encounter_init(app);
                                break;
                            }
                        }

                        // The group pick happens only after a step that found scr_hensu[1107] at
                        // zero; scr_hensu[317] ends as the chosen monster_group_tbl row, or -1 for
                        // no battle.
                        if (j != 0)
                        {
                            i = app.gchr_x[app.plyIdx] / app.map_cel_size;
                            j = app.gchr_y[app.plyIdx] / app.map_cel_size;
                            app.scr_hensu[317] = -1;

                            if (app.scr_flg[KEY_DIR_23] == 1)   // 海上にいる場合
                            {
                                rate = sea_monster_group_get(app, i, j);
                                // Random group from the zone's row: if srnd gave 7 and the row
                                // held 3 groups, 7 % 3 = 1 would pick the second. Each of the
                                // three rows shipped holds one group, so the pick is fixed.
                                muki = srnd(app) % map_monster_group_tbl[rate].Length;
                                app.scr_hensu[317] = map_monster_group_tbl[rate][muki];
                            }
                            else if (monster_group_get(app, i, j, 0) >= 0)
                            {
                                rate = monster_group_get(app, i, j, 0);
                                if (rate != -1)
                                {
                                    muki = srnd(app) % map_monster_group_tbl[rate].Length;
                                    app.scr_hensu[317] = map_monster_group_tbl[rate][muki];
                                }
                            }

                            // エンカウントオフシステムが発動しているときはエンカウントしない
                            // モンスターのレベルが自分より高いときはエンカウントしない
                            if ((app.scr_hensu[1094] != 0
                                && monster_lv_chk(app, app.map_emy_data[i][j]) == 0)
                                || all_chr_soubi_chk(app, 224, 0) != 0)
                                app.scr_hensu[317] = -1;

                            // With lure state 1, scr_hensu[1108] flips on each pick, and the
                            // battle is dropped whenever it flips from 0 to 1, so only every
                            // second pick can lead to a battle.
                            if (mayose_rate2 != 0)//フラーキの鐘装備
                            {
                                if (app.scr_hensu[1108] == 0)
                                {
                                    app.scr_hensu[1108] = 1;
                                    app.scr_hensu[317] = -1;
                                }
                                else
                                {
                                    app.scr_hensu[1108] = 0;
                                }
                            }

                            // 戦闘開始
                            if (app.scr_hensu[317] >= 0)
                            {
                                // スクリーンイフェクト設定
                                efe_set(app, KEY_DIR_8, KEY_DIR_SC_UP, 0, 0, 0);
                                // When a battle starts, a screen effect and a sound are requested
                                // and map_effect_mode is set; dokutan_chk stops the two timed
                                // effects below from counting down on this call.
                                app.map_effect_mode = 1;
                                snd_req_sub(app, KEY_DIR_16, 1);
                                dokutan_chk = 1;
                                ply_next_pos_init(app);
                            }
                        }
                    }
                }
            }
        }

        // 聖なる守り・ドクトルマグス・スカルゴールド更新
        if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0)
        {
            // 歩数更新
            Update_Counter(app, 1097, disp_chk);
            // 恐怖のТシャツ効果時間 更新
            if (app.scr_hensu[1094] > 0 && dokutan_chk == 0)
            {
                // The timer in scr_hensu[1094] runs down by the steps counted; while it is
                // nonzero, the level check above can drop battles.
                app.scr_hensu[1094] -= (short)disp_chk;
                if (app.scr_hensu[1094] <= 0)
                {
                    // When the timer runs out, the message shown depends on encount_off_mode; then
                    // the timer and the mode are cleared and encounter_init is called.
                    if (app.encount_off_mode == 0)
                        set_eat_data(app, 0, KEY_DIR_9);
                    else
                        set_eat_data(app, 1, 999);
                    app.scr_hensu[1094] = 0;
                    app.encount_off_mode = 0;
                    encounter_init(app);
                }
            }
            if (app.scr_hensu[1096] > 0 && dokutan_chk == 0)
            {
                // scr_hensu[1096] is a second timed effect counted down the same way; when it runs
                // out, it only shows its message and clears.
                app.scr_hensu[1096] -= (short)disp_chk;
                if (app.scr_hensu[1096] <= 0)
                {
                    set_eat_data(app, 0, KEY_DIR_26);
                    app.scr_hensu[1096] = 0;
                }
            }
        }
    }

   // 地名表示
    void map_name_chk(GameLib app, int idx)
    {
        // Starts the banner when the place number differs from the one shown and no cancel is
        // pending; idx 0 hides it. A repeated call with the same idx, or one made while
        // map_name_cancel is set, hides the banner and clears the cancel, so a cancel stops one
        // banner only.
        if (app.map_name_idx != idx && app.map_name_cancel == 0)
        {
            app.map_name_idx = idx;
            if (idx > 0)
            {
                // Phase 1 setup: the line width map_name_x starts at 79 and grows toward
                // map_name_pos_x 480, the text level and alpha start at zero, and map_name_cnt
                // counts frames down from KEY_DIR_SHARP.
                app.map_name_pos_x = 480;
                app.map_name_pos_x2 = 0;
                app.map_disp_col = 0;
                app.map_disp_col_time = 0;
                app.map_name_x = 79;
                app.map_name_y = 226;
                app.map_name_pha = 1;
                app.map_name_cnt = KEY_DIR_SHARP;
                app.map_name_alpha = 0;
            }
            else
                app.map_name_pha = 0;
        }
        else
        {
            app.map_name_pha = 0;
            app.map_name_idx = idx;
            app.map_name_cancel = 0;
        }
    }
    void map_name_ctrl(GameLib app)
    {
        if (app.map_name_pha != 0 && app.eveChrCnt > 0)
        {
            // scr_flg[71] holds the banner still for that many calls before it starts moving.
            if (app.scr_flg[71] > 0)
            {
                app.scr_flg[71]--;
                return;
            }
            int a, b, c;
            if (app.map_name_pha == 1)
            {
                // Phase 1, slide in. Each frame the width grows by KEY_DIR_16 up to
                // map_name_pos_x, alpha rises by 10 up to 100, and the text level rises with
                // map_disp_col_time. Once map_name_cnt drops below KEY_DIR_20, the values jump to
                // full (white text, time 14, alpha 100) and phase 2 begins.
                if (app.map_name_cnt < KEY_DIR_20)
                {
                    app.map_name_x = app.map_name_pos_x;
                    app.map_name_pha = 2;
                    app.map_disp_col = 0xFFFFFF;
                    app.map_disp_col_time = 14;
                    app.map_name_alpha = 100;
                }
                else
                {
                    app.map_name_x += KEY_DIR_16;
                    if (app.map_name_x > app.map_name_pos_x)
                        app.map_name_x = app.map_name_pos_x;
                    app.map_name_cnt--;

                    // One level, KEY_DIR_4 times the frame count, is written into three bit fields
                    // of map_disp_col.
                    c = b = a = KEY_DIR_4 * app.map_disp_col_time;

                    app.map_disp_col = a << KEY_DIR_2 | b << 8 | c;
                    app.map_disp_col_time++;
                    app.map_name_alpha += 10;
                    if (app.map_name_alpha > 100)
                        app.map_name_alpha = 100;
                }
            }
            else if (app.map_name_pha == 2)
            {
                // Phase 2 holds the banner still until map_name_cnt drops below 14.
                if (app.map_name_cnt < 14)
                    app.map_name_pha = 3;
                else
                    app.map_name_cnt--;
            }
            else if (app.map_name_pha == 3)
            {
                // Phase 3, slide out. The width shrinks by KEY_DIR_16 and the text level falls
                // each frame, and alpha falls by 10 per frame once map_name_cnt is under 10. Below
                // 0 the banner ends and the text colour is cleared.
                if (app.map_name_cnt < 0)
                {
                    app.map_name_pha = 0;
                    app.map_disp_col = 0;
                }
                else
                {
                    app.map_name_x -= KEY_DIR_16;
                    app.map_name_cnt--;

                    c = b = a = KEY_DIR_4 * app.map_disp_col_time;
                    app.map_disp_col = a << KEY_DIR_2 | b << 8 | c;
                    app.map_disp_col_time--;
                    if (app.map_name_cnt < 10)
                    {
                        app.map_name_alpha -= 10;
                        if (app.map_name_alpha < 0)
                            app.map_name_alpha = 0;
                    }
                }
            }
            if (app.map_name_pha != 0)
            {
                map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
                app.map_rewrite_flg = 1;
            }
        }
    }
    void map_name_draw(GameLib app, int idx, int x, int x2, int y)
    {
        // Nothing is drawn while either screen-shot timer is running.
        if (screen_shot_timer > 0 || screen_shot_timer2 > 0)
            return;
        int a, b;
        string c;

        // 表示
        __setColor(app, 0xFFFFFF);
        fillRectRGB(480 - (x >> 1), y, (x >> 1), 2, 0xFFFFFF | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y, (x >> 1), 2, 0xFFFFFF | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 4, (x >> 1), 2, 0xFFFFFF | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y + KEY_DIR_18 + 4, (x >> 1), 2, 0xFFFFFF | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);

        __setColor(app, 0);
        fillRectRGB(480 - (x >> 1), y + 2, (x >> 1), 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y + 2, (x >> 1), 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480 - (x >> 1), y + KEY_DIR_18 + 2 + 4, (x >> 1), 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y + KEY_DIR_18 + 2 + 4, (x >> 1), 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        // The text is left out once map_name_cnt reaches 0 near the end of phase 3.
        if (app.map_name_cnt >= 1)
        {
            __setColor(app, app.map_disp_col);
            setHutiColor(app, 0);
            int d = app.map_disp_col_time;
            // d sets how far the letters spread around 480: it rises with map_disp_col_time in
            // phase 1 and falls in phase 3, and from 14 up it is replaced by KEY_DIR_SC_DN.
            if (d >= 14)
                d = KEY_DIR_SC_DN;
            if (japan)
            {
                b = map_str[idx].Length;
                // Letters are drawn in pairs from both ends inward, each offset from 480 in
                // proportion to d / 14. For a 3-letter name, letters 0 and 2 are drawn, then the
                // middle letter 1 on its own at 480. An empty name draws no letters.
                for (a = 0; a < b / 2; a++)
                {
                    c = map_str[idx].Substring(a, 1);
                    drawString_sub(app, c, 480 + (a * KEY_DIR_10 - (b - 1) * KEY_DIR_SC_UP) * d / 14, 230, 5);

                    c = map_str[idx].Substring(b - a - 1, 1);
                    drawString_sub(app, c, 480 + ((b - a - 1) * KEY_DIR_10 - (b - 1) * KEY_DIR_SC_UP) * d / 14, 230, 5);

                }

                if ((b & 1) != 0)
                {
                    c = map_str[idx].Substring(b >> 1, 1);
                    drawString_sub(app, c, 480, 230, 5);

                }
            }
            else
            {
                // The English name uses font size KEY_DIR_16 and sits 2 pixels lower than the
                // Japanese one.
                setFont(0, KEY_DIR_16);
                b = e_map_str[idx].Length;
                for (a = 0; a < b / 2; a++)
                {
                    c = e_map_str[idx].Substring(a, 1);
                    drawString_sub(app, c, 480 + (a * KEY_DIR_10 - (b - 1) * KEY_DIR_SC_UP) * d / 14, 232, 5);

                    c = e_map_str[idx].Substring(b - a - 1, 1);
                    drawString_sub(app, c, 480 + ((b - a - 1) * KEY_DIR_10 - (b - 1) * KEY_DIR_SC_UP) * d / 14, 232, 5);

                }

                if ((b & 1) != 0)
                {
                    c = e_map_str[idx].Substring(b >> 1, 1);
                    drawString_sub(app, c, 480, 232, 5);

                }
            }
        }
        // The font size goes back to KEY_DIR_18 on every path past the screen-shot check.
        setFont(0, KEY_DIR_18);
    }

    void map_chr_img_free(GameLib app)
    {
        // Releases image slots 0 and KEY_DIR_SC_UP, which map_chr_img_set loads, and slot 14, the
        // first slot the monster images fill, along with KEY_DIR_SC_DN, KEY_DIR_1 and KEY_DIR_2.
        image_delete(app, 0);
        image_delete(app, KEY_DIR_SC_UP);
        image_delete(app, KEY_DIR_SC_DN);
        image_delete(app, 14);
        image_delete(app, KEY_DIR_1);
        image_delete(app, KEY_DIR_2);
    }
    /// <summary>
    /// Sets up the monster images the same way as map_chr_img_set, but without loading slots 0 and
    /// KEY_DIR_SC_UP; a map number past the end of map_mon_png_tbl loads nothing.
    /// </summary>
    void map_chr_img_set2(GameLib app, int map_num)
    {
        int j, k;
        int i = 0;
        while (i < 6)
        {
            // 9999 marks an unused entry in both tables.
            app.map_mon_put_dat[i][0] = 9999;
            i++;
        }
        i = 0;
        while (i < 3)
        {
            app.map_mon_use_img[i] = 9999;
            i++;
        }
        i = 0;
        // Each map row is read as triples (image, place, colour), with -1 ending the row; at most
        // 6 triples are placed, sharing up to 3 loaded images.
        while (i / 3 < 6 && (map_num < map_mon_png_tbl.Length && map_mon_png_tbl[map_num][i] != -1))
        {
            int si;
            int img_no = 9999 + map_mon_png_tbl[map_num][i];

            // 敵色
            si = map_mon_png_tbl[map_num][i + 2];
            // k is 0 for no colour (KEY_ALL_WORK_IDX), otherwise colour + 1, so the key image | k
            // << 8 tells the same image in different colours apart: image 3 in colour 1 gives 3 |
            // 2 << 8 = 515.
            if (si == KEY_ALL_WORK_IDX)
                k = 0;
            else
                k = si + 1;
            // Finds the first free slot or one already holding this key; if all three hold other
            // keys, the remaining triples are not placed.
            for (j = 0; j < 3; j++)
            {
                if (app.map_mon_use_img[j] == 9999 ||
                    app.map_mon_use_img[j] == (map_mon_png_tbl[map_num][i] | k << 8))
                    break;
            }

            if (j < 3)
            {
                if (si != KEY_ALL_WORK_IDX)
                {
                    // Palette choice: images below KEY_DIR_14 take image + colour * KEY_DIR_2,
                    // images below KEY_DIR_15 ask bos_pal_num_get and fall back to no palette on
                    // -1, and all others use none.
                    if (map_mon_png_tbl[map_num][i] < KEY_DIR_14)
                    {
                        si = img_no - 9999 + si * KEY_DIR_2;
                    }
                    else if (map_mon_png_tbl[map_num][i] < KEY_DIR_15)
                    {
                        si = bos_pal_num_get(app, map_mon_png_tbl[map_num][i] - KEY_DIR_14, si);
                        if (si == -1)
                            si = KEY_ALL_WORK_IDX;
                    }
                    else
                        si = KEY_ALL_WORK_IDX;
                }

                // An image is loaded into slot 14 + j only the first time its key is seen; later
                // triples with the same key reuse that slot.
                if (app.map_mon_use_img[j] == 9999)
                {
                    image_ptn_set_name(app, "set", 14 + j, null, -1, img_no, si);
                    app.map_mon_use_img[j] = (short)(map_mon_png_tbl[map_num][i] | k << 8);
                }
                // Each triple records its image slot and place; the slot's pattern size comes from
                // get_mon_image_size for the image number.
                app.map_mon_put_dat[i / 3][0] = (short)(14 + j);
                app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];

                app.map_mon_pat_tbl[j][0] = 0;  // 開始X
                app.map_mon_pat_tbl[j][1] = 0;  // 開始Y
                app.map_mon_pat_tbl[j][2] = (short)get_mon_image_size(img_no - 9999, 0);  // X節幅
                app.map_mon_pat_tbl[j][3] = (short)get_mon_image_size(img_no - 9999, 1);  // Y節幅
                app.map_mon_pat_tbl[j][4] = 0;  // 表示位置調整
                app.map_mon_pat_tbl[j][5] = 0;  // 表示位置調整

                i += 3;
            }
            else
                break;
        }
    }
    /// <summary>
    /// Loads image slots 0 and KEY_DIR_SC_UP, then fills the monster slots as map_chr_img_set2
    /// does; map_num must be a valid row of map_mon_png_tbl.
    /// </summary>
    void map_chr_img_set(GameLib app, int map_num)
    {
        int k;
        image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);

        int i = 0;
        while (i < 6)
        {
            app.map_mon_put_dat[i][0] = 9999;
            i++;
        }
        i = 0;
        while (i < 3)
        {
            app.map_mon_use_img[i] = 9999;
            i++;
        }
        i = 0;
        while (i / 3 < 6 && map_mon_png_tbl[map_num][i] != -1)
        {
            int p, si;
            int img_no = 9999 + map_mon_png_tbl[map_num][i];

            // 敵色
            si = map_mon_png_tbl[map_num][i + 2];
            if (si == KEY_ALL_WORK_IDX)
                k = 0;
            else
                k = si + 1;
            for (p = 0; p < 3; p++)
            {
                if (app.map_mon_use_img[p] == 9999 ||
                    app.map_mon_use_img[p] == (map_mon_png_tbl[map_num][i] | k<<8))
                    break;
            }

            if (p < 3)
            {
                if  (si != KEY_ALL_WORK_IDX)
                {
                    if (map_mon_png_tbl[map_num][i] < KEY_DIR_14)
                    {
                        si = img_no - 9999 + si * KEY_DIR_2;
                    }
                    else if (map_mon_png_tbl[map_num][i] < KEY_DIR_15)
                    {
                        si = bos_pal_num_get(app, map_mon_png_tbl[map_num][i] - KEY_DIR_14, si);
                        if (si == -1)
                            si = KEY_ALL_WORK_IDX;
                    }
                    else
                        si = KEY_ALL_WORK_IDX;
                }

                if (app.map_mon_use_img[p] == 9999)
                {
                    image_ptn_set_name(app, "set", 14 + p, null, -1, img_no, si);
                    app.map_mon_use_img[p] = (short)(map_mon_png_tbl[map_num][i] | k << 8);
                }
                app.map_mon_put_dat[i / 3][0] = (short)(14 + p);
                app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];

                app.map_mon_pat_tbl[p][0] = 0;  // 開始X
                app.map_mon_pat_tbl[p][1] = 0;  // 開始Y
                app.map_mon_pat_tbl[p][2] = (short)get_mon_image_size(img_no - 9999, 0);  // X節幅
                app.map_mon_pat_tbl[p][3] = (short)get_mon_image_size(img_no - 9999, 1);  // Y節幅
                app.map_mon_pat_tbl[p][4] = 0;  // 表示位置調整
                app.map_mon_pat_tbl[p][5] = 0;  // 表示位置調整

                i += 3;
            }
            else
                break;
        }
    }

    // 所持アイテムリストを初期化
    void have_item_list_init(GameLib app)
    {
        short i, j;
        // Rebuilds the list with its count in scr_hensu[1337] and its entries from
        // scr_hensu[1338]. First come held items 0 to 319 (scr_flg[660 + n]) whose item_dat_tbl
        // type bits meet 0xB0, then each set flag scr_flg[600 + n] as entry n + 320.
        app.scr_hensu[1337] = 0;
        j = 0;
        for (i = 0; i < 320; i++)
        {
            // 武器、防具
            if (app.scr_flg[660 + i] != 0 && (item_dat_tbl[i][0] & 0xB0) != 0)
            {
                app.scr_hensu[1338 + j] = i;
                app.scr_hensu[1337]++;
                j++;
            }
        }
        for (i = 0; i < KEY_DIR_ALL; i++)
        {
            if (app.scr_flg[600 + i] != 0)
            {
                app.scr_hensu[1338 + j] = (short)(i + 320);
                app.scr_hensu[1337]++;
                j++;
            }
        }
    }

    // 所持アイテムリストに存在するか
    int have_item_list_chk(GameLib app, int item_no)
    {
        int i, ret = 0;
        // Linear search of the first scr_hensu[1337] entries; returns 1 if item_no is listed and 0
        // otherwise, including on an empty list.
        for (i = 0; i < app.scr_hensu[1337]; i++)
        {
            if (app.scr_hensu[1338 + i] == item_no)
            {
                ret = 1;
                break;
            }
        }
        return ret;
    }

    // 所持アイテムリストに追加
    void have_item_list_add(GameLib app, int item_no)
    {
        int i;
        // Appends with no duplicate check; at 450 entries the call does nothing.
        if (app.scr_hensu[1337] >= 450)
            return;

        i = app.scr_hensu[1337];
        app.scr_hensu[1338 + i] = (short)item_no;
        app.scr_hensu[1337]++;
    }

    // 所持アイテムリストを解析
    void have_item_list_reset(GameLib app)
    {
        int i, j, item_num;
        // item_buf is sized to the current list count, so every surviving entry fits.
        short[] item_buf = new short[app.scr_hensu[1337]];
        // 作業用に確保
        j = 0;
        for (i = 0; i < app.scr_hensu[1337]; i++)
        {
            // Held count for an entry: numbers below 100 read scr_flg[660 + n], others read
            // scr_flg[600 + n - 320], so entry 325 reads scr_flg[605].
            if (app.scr_hensu[1338 + i] < 100)
                item_num = app.scr_flg[660 + app.scr_hensu[1338 + i]];
            else
                item_num = app.scr_flg[600 + (app.scr_hensu[1338 + i] - 320)];
            // Entries with a count above zero are kept in their order, the rest drop out, and the
            // list count becomes the number kept.
            if (item_num > 0)
            {
                item_buf[j] = app.scr_hensu[1338 + i];
                j++;
            }
        }

        for (i = 0; i < j; i++)
        {
            app.scr_hensu[1338 + i] = item_buf[i];
        }
        app.scr_hensu[1337] = (short)j;
    }

	void item_list_make(GameLib app, int item_grp)
	{
        // Rebuilds have_item_list and its count have_item_list_max from zero for the requested
        // group.
        app.have_item_list_max = 0;

        if (item_grp == 0)   //全装備中
        {
            // Group 0 lists items 0 to 99 with a count above zero.
            for (int i = 0; i < 100; i++)
            {
                if (app.scr_flg[660 + i] > 0)
                    app.have_item_list[app.have_item_list_max++] = (short)i;
            }
        }
        else if (item_grp == 4)   //絶対装備中
        {
            // Group 4 lists each set flag scr_flg[600 + n] as n + 320, the numbering
            // have_item_list_init uses.
            for (int i = 0; i < KEY_DIR_ALL; i++)
            {
                if (app.scr_flg[600 + i] != 0)
                    app.have_item_list[app.have_item_list_max++] = (short)(i + 320);
            }
        }
        else if (item_grp == 3)   //捨てられないアイテム
        {
            // Group 3 lists items 230 to 319 with a count above zero.
            for (int i = 230; i < 320; i++)
            {
                if (app.scr_flg[660 + i] > 0)
                    app.have_item_list[app.have_item_list_max++] = (short)i;
            }
        }
        else if (item_grp == 1)  // 女神のレベルアップ（武器屋で作る）
        {
            int i;

            // Group 1 gathers each index n whose scr_hensu[1700 + n] is not -1 into shop_item_list
            // and sorts them with wep_sort_list. It then lists the low byte of each stored value
            // plus KEY_DIR_SHARP + 52, each priced 0.
            for (i = 0; i < get_now_wep_have_max(app); i++)
            {
                if (app.scr_hensu[1700 + i] != -1)
                    app.shop_item_list[app.have_item_list_max++] = (short)i;
            }
            wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
            for (i = 0; i < app.have_item_list_max; i++)
            {
                app.have_item_list[i] = (short)(((app.scr_hensu[1700 + app.shop_item_list[i]]) & 255) + KEY_DIR_SHARP + 52);
                app.shop_price_list[i] = 0;
            }
        }
        else
        {
            // Any other group lists held items from item_base_tbl[grp] up to but not including
            // item_base_tbl[grp + 1], so the table needs an entry after the last group used.
            int base_tbl_base = item_base_tbl[item_grp], base_tbl_max = item_base_tbl[item_grp + 1];
            for (int p = base_tbl_base; p < base_tbl_max; p++)
            {
                if (app.scr_flg[660 + p] != 0)
                {
                    app.have_item_list[app.have_item_list_max] = (short)p;
                    app.have_item_list_max++;
                }
            }
        }
    }

    // カウンタ更新
    void Update_Counter(GameLib app, int idx, int data)
    {
        int a;

        // Adds data to the counter named by idx and caps it. Counters kept through sint_add,
        // sint_get and sint_set stop at 99999999; the rest live in one scr_hensu entry and stop at
        // 9999, 999, KEY_DIR_24 or KEY_DIR_10. An idx with no case changes nothing, but
        // trophy_data_chk still runs for it.
        switch (idx)
        {
            case 1097:  // 歩数
                // A stored 99999990 plus 20 is set back to 99999999.
                sint_add(app, app.scr_hensu, (short)1097, data);
                a = sint_get(app, app.scr_hensu, (short)1097);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1097, 99999999);
                break;
            case 1099:  // やったね歩数
                sint_add(app, app.scr_hensu, (short)1099, data);
                a = sint_get(app, app.scr_hensu, (short)1099);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1099, 99999999);
                break;
            case 1101:  // 足で稼げ歩数
                sint_add(app, app.scr_hensu, (short)1101, data);
                a = sint_get(app, app.scr_hensu, (short)1101);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1101, 99999999);
                break;
            case 767:
                sint_add(app, app.scr_hensu, (short)767, data);
                a = sint_get(app, app.scr_hensu, (short)767);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)767, 99999999);
                break;
            case 1073:  // 獲得経験値
                sint_add(app, app.scr_hensu, (short)1073, data);
                a = sint_get(app, app.scr_hensu, (short)1073);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1073, 99999999);
                break;
            case 1075: // 獲得G
                sint_add(app, app.scr_hensu, (short)1075, data);
                a = sint_get(app, app.scr_hensu, (short)1075);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1075, 99999999);
                break;
            case 1007:  // 戦闘勝利
                sint_add(app, app.scr_hensu, (short)1007, data);
                a = sint_get(app, app.scr_hensu, (short)1007);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1007, 99999999);
                break;
            case 1003:  // 戦闘回数
                // The battle count is set to data rather than added to.
                sint_set(app, app.scr_hensu, (short)1003, data);
                a = sint_get(app, app.scr_hensu, (short)1003);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1003, 99999999);
                break;
            case 1085:  // 戦闘挑発数
                sint_add(app, app.scr_hensu, (short)1085, data);
                a = sint_get(app, app.scr_hensu, (short)1085);
                if (a >= 99999999)
                    sint_set(app, app.scr_hensu, (short)1085, 99999999);
                break;
            case 1037:  // 戦闘死亡数
                app.scr_hensu[1037] += (short)data;
                if (app.scr_hensu[1037] >= 9999)
                    app.scr_hensu[1037] = 9999;
                break;
            case 1049:  // 全体戦闘死亡数
                app.scr_hensu[1049] += (short)data;
                if (app.scr_hensu[1049] >= 9999)
                    app.scr_hensu[1049] = 9999;
                break;
            case 1039:  // 戦闘連続死亡数
                app.scr_hensu[1039] += (short)data;
                if (app.scr_hensu[1039] >= KEY_DIR_24)
                    app.scr_hensu[1039] = KEY_DIR_24;
                break;
            case 1038:  // 戦闘復帰数
                app.scr_hensu[1038] += (short)data;
                if (app.scr_hensu[1038] >= KEY_DIR_10)
                    app.scr_hensu[1038] = KEY_DIR_10;
                break;
            case 1012:  // 連続勝利数
                // The win streak keeps only the largest value passed, capped at 9999; 1009 below
                // works the same way.
                if (data > app.scr_hensu[1012])
                {
                    app.scr_hensu[1012] = (short)data;
                    if (app.scr_hensu[1012] >= 9999)
                        app.scr_hensu[1012] = 9999;
                }
                break;
            case 1106:  // ＭＰハーフ数
                app.scr_hensu[1106] += (short)data;
                if (app.scr_hensu[1106] >= 9999)
                    app.scr_hensu[1106] = 9999;
                break;
            case 1103:  // 最大ダメージ
                // The largest damage is capped at 999999999 and stored only when it is above the
                // stored value; 1010 below follows the same rule.
                if (data > 999999999)
                    data = 999999999;
                a = sint_get(app, app.scr_hensu, (short)1103);
                if (data > a)
                    sint_set(app, app.scr_hensu, (short)1103, data);
                break;
            case 1009:  // 単発魔法最大ダメージ
                if (data > app.scr_hensu[1009])
                {
                    app.scr_hensu[1009] = (short)data;
                    if (app.scr_hensu[1009] >= 9999)
                        app.scr_hensu[1009] = 9999;
                }
                break;
            case 1010:  // 全滅したときの経験値
                if (data > 999999999)
                    data = 999999999;
                if (data > sint_get(app, app.scr_hensu, (short)1010))
                    sint_set(app, app.scr_hensu, (short)1010, data);
                break;
            case 766:   // 死亡回数
                app.scr_hensu[766] += (short)data;
                if (app.scr_hensu[766] >= 9999)
                    app.scr_hensu[766] = 9999;
                break;
            case 763:   // カメレオンに食われた回数
                app.scr_hensu[763] += (short)data;
                if (app.scr_hensu[763] >= 9999)
                    app.scr_hensu[763] = 9999;
                break;
            case 1048:  // 回復回数
                app.scr_hensu[1048] += (short)data;
                if (app.scr_hensu[1048] >= 999)
                    app.scr_hensu[1048] = 999;
                break;
            case 3590:  // 食事回数
                app.scr_hensu[3590] += (short)data;
                if (app.scr_hensu[3590] >= 999)
                    app.scr_hensu[3590] = 999;
                break;
        }

        // Runs for every idx after the update.
        trophy_data_chk(app, idx);
    }
}
