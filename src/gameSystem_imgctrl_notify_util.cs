/*
 * Helpers for the gameSystem partial class: battle command and status lookups over the shared
 * GameLib state, chest item numbers gathered by scanning script bytes, fixed-point arctangent,
 * angle and square-root math, and a pool of named ImgCtrl tweens that drives on-screen overlays.
 * Most battle helpers read and write the GameLib passed in, while members without that argument
 * use the static gameLibWork. The saving/connecting notice runs through the pool:
 * requestNotifySaveNow queues fade-in tweens, ctrlNotifySaveNow counts down, draws, starts the
 * fade-out and frees the slots, and closeNotifySaveNow may trigger save handling once. Layout
 * drawing walks LayoutItem arrays in order, each base item setting the frame for the items after
 * it.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Of these values only opeType_5 is read here: as the group byte of a chest item it makes
    /// getItemNumScrData return 10000 instead of a table lookup.
    /// </summary>
    enum eOpType
    {
        opeType_0,
        opeType_1,
        opeType_2,
        opeType_3,
        opeType_4,
        opeType_5,
        opeType_6,
        opeType_7,
        opeType_8,
        opeType_9,
        opeType_10,
        opeType_11,
        opeType_12,
        opeType_13,
        opeType_14,
        opeType_15,
        opeType_16,
        opeType_17,
        opeType_18,
        opeType_19,
        opeType_20,
        opeType_21,
        opeType_22,
    }

    // The notice drawn over the screen (drawNotifySaveNow): 0 while the game saves, 1 while it
    // talks to the server.
    string[] saveMessageTable = { "セーブ中です…", "通信中です…" };
    /// <summary>
    /// Used in place of saveMessageTable at the same index whenever japan is false.
    /// </summary>
    string[] saveMessageTableUS = { "Saving...", "Connecting..." };
    /// <summary>
    /// Item numbers of the chests met in the current script, in the order found; makeItemNumTbxTbl
    /// fills at most KEY_DIR_18 of them and keeps the count in itemNumTbxTblMax, and
    /// clearTbxPicChange zeroes both.
    /// </summary>
    int[] itemNumTbxTbl;
    /// <summary>
    /// Pool behind reqImgCtrl and the other ImgCtrl helpers; a slot whose control has act false
    /// counts as free, and offImgCtrl frees a slot by putting a new ImgCtrl in it.
    /// </summary>
    ImgCtrl[] imgCtrl;
    VersionData[] ver_data;
    /// <summary>
    /// search_deg4096 adds twice this to a negative angle from _atan2 and derives its divisor from
    /// it: 12868 * 100 / 128 / 16 = 628 in integer steps.
    /// </summary>
    public int search_fixpi = 12868;
    /// <summary>
    /// Shared game state used by the members that take no GameLib argument, such as
    /// closeNotifySaveNow, btl_chr_work_init and pos_x_get.
    /// </summary>
    public static GameLib gameLibWork = new GameLib();
    // The commands of the battle panel's buttons in order (btl_cock_draw spr_pos rows 0, 2, 3):
    // 0 defend, 1 item, 2 skill, 3 attack, 7 support of the leader. Row 0 the one-input panel,
    // rows 1 and 2 the leader's and the partner's input of the two-input mode.
    short[][] btl_com_tbl = { new short[] { 0, 1, 2, 3 }, new short[] { 0, 2, 3 }, new short[] { 1, 2, 7 } };
    // Party model states (Animator triggers and bools, anime_type_tbl): 0 standing, 1 hit,
    // 2 guard, 3 down, 4 weak, 5 attack, 6 threat, 19 auto battle; 7-18 are named by no code here.
    public string[] anime_name_tbl = { "wait", "damage", "guard", "down", "pinch", "attack", "threat",
        "", "", "", "", "", "", "", "", "", "", "", "", "auto" };
    /// <summary>
    /// Read in pairs: for a platform value v, entry (v - 1) * 2 is the effect number and entry (v -
    /// 1) * 2 + 1 the amount otachidai_kouka_chk adds.
    /// </summary>
    short[] otachidai_kouka_tbl;
    // First item number of each item group: 0 items, 100 weapons, 180 armour, 230 items that
    // cannot be thrown away, 320 key items (scr_flg[600 + n]); the last entry ends group 4
    // (gameSystem_encounter_map_name.cs item_list_make, gameSystem_item_chk_efe_draw.cs:134).
    short[] item_base_tbl = { 0, 100, 180, 230, 320, 320 + KEY_DIR_ALL };
    // Chests whose picture and text colour follow the item inside (itemSt..itemEd); none, so
    // every chest keeps its own picture (gameSystem_gchr_setup_draw_chr.cs tbx_open_set).
    ItemTbxPicChangeTbl[] itemTbxPicChangeTbl = new ItemTbxPicChangeTbl[0];
    /// <summary>
    /// Divisor of fix_mul, so every fix_mul call inside _atan depends on it.
    /// </summary>
    public static long BFIXED;


    /// <summary>
    /// Returns the position of command com in the button row in use; a command not in the row gives
    /// 0. Example: com 3 on the one-input panel gives 3, and com 7 with koudou_nyuuryoku_idx 1
    /// reads row 2 {1, 2, 7} and gives 2.
    /// </summary>
    int btl_com_idx_get(GameLib app, int com)
    {
        int i;
        int idx = 0;

        // A scr_hensu[KEY_DIR_6] below 95 selects the one-input row 0; 95 and above select row 1
        // or 2 by koudou_nyuuryoku_idx.
        if (app.scr_hensu[KEY_DIR_6] < 95)
        {
            int btl_com_ary_cnt = btl_com_tbl[0].Length;
            for (i = 0; i < btl_com_ary_cnt; i++)
            {
                if (com == btl_com_tbl[0][i])
                {
                    idx = i;
                    break;
                }
            }
        }
        else
        {
            int btl_com_ary_cnt = btl_com_tbl[1 + app.koudou_nyuuryoku_idx].Length;
            for (i = 0; i < btl_com_ary_cnt; i++)
            {
                if (com == btl_com_tbl[1 + app.koudou_nyuuryoku_idx][i])
                {
                    idx = i;
                    break;
                }
            }
        }
        return (idx);
    }

    /// <summary>
    /// 使い魔/アイテム判定スクリプトコード
    /// </summary>
    int btl_main_chr_get(GameLib app, int idx)
    {
        // 使い魔かアイテムなら、そいつのメインキャラを探してくる
        if (idx < app.btl_ply_max && app.btl_chr_area[idx] >= 3)
        {
            // Areas 3 and up belong to familiars or items; subtracting 3 gives the area of their
            // character, so area 4 maps to whoever stands in area 1. Enemy indices (idx >=
            // btl_ply_max) come back unchanged.
            idx = btl_area_chr_get(app, (app.btl_chr_area[idx] - 3));
        }
        return (idx);
    }

    /// <summary>
    /// プレイヤーの岩状態の数を求める
    /// </summary>
    int btl_ply_rock_cnt_get(GameLib app)
    {
        int i;
        int cnt = 0;
        // Only the first leader_num_get entries are checked, and a stoned character counts only
        // while its HP is above 0.
        int ply_max = leader_num_get(app);

        for (i = 0; i < ply_max; i++)
        {
            if (app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & (int)mon_status_str.MST_STAT_B_STONE) != 0)
            {
                cnt++;
            }
        }
        return (cnt);
    }

    /// <summary>
    /// 立体ステージのキャラ位置を一歩手前にした値を返す
    /// </summary>
    public UnityEngine.Vector3 btl_chr_ippo_temae_get(GameLib app, UnityEngine.Vector3 vec, int tag_idx)
    {
        // Targets whose monster_dat_tbl column 1 is 2 or 8 are lowered by the effect y offset
        // computed for the first tag target; btl_tag_set_tbl[0] is an overall index, so
        // btl_ply_max is subtracted to reach the monster row.
        if (app.monster_dat_tbl[app.btl_tag_set_tbl[0] - app.btl_ply_max][1] == 2 || app.monster_dat_tbl[app.btl_tag_set_tbl[0] - app.btl_ply_max][1] == 8)
        {
            efe_pos_set(app, app.btl_tag_set_tbl[0], 1);
            efe_pos_hosei_chk(app, app.btl_tag_set_tbl[0], -1);
            vec.y -= app.efe_pos[1] / 100f;
        }

        // Moves x by 1 plus a width share computed in integers before the float divide: width 200
        // gives 200 * 105 / 100 = 210, then 210 / 200 = 1.05, so x grows by 2.05.
        vec.x = vec.x + (1f + app.btl_chr_width[tag_idx] * 105 / 100 / 200f);

        // x is floored at -5.62 and z is always pushed 14 forward, whatever the width.
        if (vec.x < -5.62f) vec.x = -5.62f;

        vec.z += 14.0f;

        return (vec);
    }

    /// <summary>
    /// 応援コマンド設定　戻り値０で行動選択フェーズへ移行
    /// </summary>
    int ouen_com_set(GameLib app)
    {
        int i;
        int cna_sw = 1;

        // 7 is the support command in btl_com_tbl.
        app.selBtl = 7;

        // The first action record picks the path: MAIN_KOUDOU_USE opens support selection and
        // returns 0, MAIN_KOUDOU_SELF_CURE sets up a self-cure action, and anything else queues
        // support on the enemy chosen by selUse; the last two return 1.
        if (app.main_koudou_data[0, 1] == (int)eMainKoudouType.MAIN_KOUDOU_USE)
        {
            app.btl_com_dat = 1;
            app.area_check = 0;
            i = 1;

            // A select-key trigger this frame marks the choice as made by key, which skips setting
            // not_flip_cnt below.
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
            {
                app.tap_key_select = true;
            }
            if (app.sys_save[88] == 0 && !app.tap_key_select)
            {
                app.not_flip_cnt = 4;
            }

            // The current phase is pushed on the ret_btl_pha stack before switching to phase 7, so
            // that phase can be returned to afterwards.
            app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
            app.btl_pha = 7;

            cna_sw = 0;
            btl_main_char_cmd_keep(app, app.btl_act_que_tbl[0], app.selBtl, 0, app.main_koudou_data[0, 2]);
            app.cr_rnd_ofs = KEY_DIR_6;
        }
        else if (app.main_koudou_data[0, 1] == (int)eMainKoudouType.MAIN_KOUDOU_SELF_CURE)
        {
            app.main_koudou_data[1, 1] = 7;
            def_action_set(app);
            app.btl_pha = 5;
            // Equipment effect 166 moves to phase KEY_DIR_18 and requests a heal popup of the
            // actor's full max HP on the main character of its area, found by area - 3 as in
            // btl_main_chr_get.
            int iti_hp_full_kaifuku = soubi_kouka_chk_sub(app, app.btl_act_que_tbl[0], 166, 1);

            // １ターンＨＰ完全回復を装備している場合
            if (iti_hp_full_kaifuku != 0)
            {
                app.btl_pha = KEY_DIR_18;
                dam_draw_req(app, btl_area_chr_get(app, app.btl_chr_area[app.btl_act_que_tbl[0]] - 3), btl_chr_hpmax_get(app, app.btl_act_que_tbl[0]), 0, KEY_DIR_14, 0);
            }
        }
        else
        {
            // The target is stored as an overall index: selUse plus btl_ply_max points into the
            // enemy range, and the combo state is reset to a single hit.
            btl_main_char_cmd_keep(app, app.btl_act_que_tbl[0], app.selBtl, 0, app.selUse + app.btl_ply_max);
            app.btl_pha = 5;
            app.bcombo_ply_flg = true;
            app.bcombo_num_idx = 0;
            app.bcombo_num_max = 1;
        }
        return (cna_sw);
    }

    /// <summary>
    /// お立ち台の効果値を合計して返す
    /// </summary>
    int otachidai_kouka_chk(GameLib app, int kouka_idx)
    {
        int i;
        int iti_kouka = 0;

        // Six platform slots; slot i counts only when scr_hensu[3530 + i] is 2 and its value
        // scr_hensu[3536 + i] is positive. Example: value 3 compares entry 4 with kouka_idx and on
        // a match adds entry 5; all matching slots add up.
        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[3530 + i] == 2 && app.scr_hensu[3536 + i] > 0)
            {
                if (otachidai_kouka_tbl[(app.scr_hensu[3536 + i] - 1) * 2] == kouka_idx)
                {
                    iti_kouka += otachidai_kouka_tbl[(app.scr_hensu[3536 + i] - 1) * 2 + 1];
                }
            }
        }
        return (iti_kouka);
    }

    /// <summary>
    /// タッグのタグエネルギー値、相性値
    /// </summary>
    /// <param name="mode">モード 0:割り振り場所のタグで取得する1:所持タグエネルギー値を取得する</param>
    int btl_tag_energy_chk(GameLib app, int idx, int mode = 0)
    {
        int iti_tag;
        int tag_pos = -1;

        // Mode 0 answers only for party members and returns -1 for enemies; any non-zero mode
        // reads for every idx.
        if (idx < app.btl_ply_max || mode != 0)
        {
            int area_no = app.btl_chr_area[idx];

            // Mode 0 keys on the area, so area 4 gives 4 % 3 = 1 and reads scr_hensu[4052]; other
            // modes key on idx % 3.
            iti_tag = idx % 3;
            if (mode == 0)
            {
                iti_tag = area_no % 3;
            }
            tag_pos = app.scr_hensu[4051 + iti_tag];
        }
        return (tag_pos);
    }

    /// <summary>
    /// ミニ状態を正常に戻す
    /// </summary>
    void stat_mini_reset(GameLib app, int idx)
    {
        // The 0x42000000 bits mark the mini state; nothing is reset while equipment effect 195 is
        // present.
        if ((app.btl_chr_flg2[idx] & 0x42000000) != 0)
        {
            if (soubi_kouka_chk_sub(app, idx, 195, 1) == 0)
            {
                app.btl_chr_flg2[idx] &= ~0x42000000;
                btl_mini_pos_reset(app, idx);
                // The scale returns to the kept scale in percent, so a kept 1.0 requests 100.
                btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), 60, KEY_DIR_6);

                // A main character (area below 3) also restores whoever stands in the area 3 above
                // it, when scr_hensu[1050 + area + 3] is not -1.
                if (app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
                {
                    int idx_2 = btl_area_chr_get(app, app.btl_chr_area[idx] + 3);

                    btl_mini_pos_reset(app, idx_2);
                    btl_chr_scale_req_set(app, idx_2, (int)(app.btl_chr_scale_kp[idx_2, 0] * 100f), 60, KEY_DIR_6);
                }
            }
        }
    }

    /// <summary>
    /// 全員の自動モーションをON/OFF
    /// </summary>
    void btl_auto_motion_chg(GameLib app)
    {
        for (int i = 0; i < app.btl_ply_max; ++i)
        {
            // Each party member's model tag comes from scr_hensu[1050 + area]; auto on requests
            // animation KEY_DIR_5, auto off ends that same animation by its name in
            // anime_name_tbl.
            int tag_num = app.scr_hensu[1050 + app.btl_chr_area[i]];
            if (app.btl_auto_flg)
            {
                btl_animation_req(tag_num, KEY_DIR_5, 0, 0);
            }
            else
            {
                obj_ani_end_set(app, tag_num, anime_name_tbl[KEY_DIR_5]);
            }
        }
    }

    /// <summary>
    /// モンスター毎定義サイズ取得
    /// </summary>
    float btl_mon_def_size_get(GameLib app, int mon_idx, int mode)
    {
        float siz = 1.5f;

        // scr_hensu[317] equal to 171 gives 1.25 for every monster; otherwise column 1 decides,
        // and any type other than 2 or 3 keeps 1.5.
        if (app.scr_hensu[317] == 171)
        {
            siz = 1.25f;
        }
        else if (app.monster_dat_tbl[mon_idx][1] == 2)
        {
            siz = 1.3f;

            if (mode != 0)
            {
                siz = 1.2f;
            }
        }
        else if (app.monster_dat_tbl[mon_idx][1] == 3)
        {
            // A negative column 0 reads as -1 and never matches 15; otherwise only its low byte is
            // compared. Low byte 15 gives 1.0, or 1.3 when mode is non-zero; all other type 3
            // monsters get 1.3.
            if ((app.monster_dat_tbl[mon_idx][0] < 0 ? -1 : app.monster_dat_tbl[mon_idx][0] & 0xFF) == 15)
            {
                siz = 1.0f;
                if (mode != 0)
                {
                    siz = 1.3f;
                }
            }
            else
            {
                siz = 1.3f;
            }
        }
        return (siz);
    }

    /// <summary>
    /// 敵スキルの属性取得
    /// </summary>
    int btl_emy_skill_zoku_get(GameLib app, int emy_idx, int skill_idx)
    {
        int zoku = skill_data_tbl[skill_idx][2];
        // Enemy skills of command type 9 take the enemy's own element when it has one:
        // btl_mst_zoku n becomes bit 1 << (n - 1), so 3 gives 4. Party members and other skills
        // keep column 2 of skill_data_tbl.
        if (emy_idx >= app.btl_ply_max && btl_com_dat_get(app, skill_idx) == 9 && app.btl_mst_zoku[emy_idx - app.btl_ply_max] != 0)
        {
            zoku = 1 << (app.btl_mst_zoku[emy_idx - app.btl_ply_max] - 1);
        }
        return (zoku);
    }

    /// <summary>
    /// トータルコンボ数を増えす
    /// </summary>
    void total_hit_add(GameLib app, int add)
    {
        app.all_hit_count += add;

        // The total is capped at 9999; no lower bound is applied.
        if (app.all_hit_count > 9999)
        {
            app.all_hit_count = 9999;
        }
    }

    /// <summary>
    /// ターン開始時のゲージ加算
    /// </summary>
    void f_turn_bg_heal(GameLib app, int idx)
    {
        int add;
        int rank_flg = 1;
        int wep_type;
        // The amount starts at 2, adds the main character's equipment effect 150 (familiars use
        // their owner's equipment) and the weapon's KEY_DIR_7 value unless that lookup gives -1;
        // the same amount goes to both gauges.
        int tag_no = app.scr_hensu[1050 + app.btl_chr_area[idx]];

        // 基礎値
        add = 2;
        add += soubi_kouka_chk_sub(app, btl_main_chr_get(app, idx), 150, rank_flg);
        wep_type = get_wep_param_chk(app, app.scr_hensu[1694 + tag_no], KEY_DIR_7);
        if (wep_type != -1)
        {
            add += wep_type;
        }
        chr_bskill_gauge_add_sub(app, tag_no, add, rank_flg);
        bpw_gauge_add_sub(app, idx, add, rank_flg);
    }

    int next_btl_efe_delete_wait()
    {
        int i;
        int ret = 0;
        GameObject obj;
        // Effect numbers to remove; each is looked up as a clone named ef plus three digits, so 18
        // becomes ef018(Clone).
        int[] efenum_tbl = { 18, 400, 403, 19, 401, 404, 20, 402, 405, 6 };

        for (i = 0; i < efenum_tbl.Length; i++)
        {
            // GameObject.Find returns one active object, so each number removes at most one
            // instance per call; the result is 1 if anything was destroyed, and a caller can
            // repeat until it gets 0.
            obj = GameObject.Find("ef" + efenum_tbl[i].ToString("D3") + "(Clone)");
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj);
                ret = 1;
            }
        }
        return (ret);
    }

    // 宝箱絵グラ切り替え
    void initTbxPicChange(GameLib app)
    {
        clearTbxPicChange();
    }
    void clearTbxPicChange()
    {
        // Zeroes the KEY_DIR_18 entries makeItemNumTbxTbl can fill, then the count.
        for (int i = 0; i < KEY_DIR_18; ++i)
        {
            itemNumTbxTbl[i] = 0;
        }
        itemNumTbxTblMax = 0;
    }
    void makeItemNumTbxTbl(GameLib app)
    {
        int scrIdx;
        int byte1;
        bool first = false;
        int num = 0;

        // The scan starts at the script offset held in the low 16 bits of scr_hensu[15].
        scrIdx = app.scr_hensu[15] & 0xFFFF;
        for (; ; )
        {
            // Each pass jumps past the next 255 byte; when the byte there is KEY_DIR_SC_DN, the
            // following EVT_SET_MSG_ITEM code gives a chest's item. Reaching the type_254 end byte
            // returns -1 and ends the scan.
            scrIdx = getIdxScrCode(app, scrIdx, 255);
            if (scrIdx == -1)
            {
                break;
            }
            byte1 = get_byte_code(app, scrIdx);
            if (byte1 == KEY_DIR_SC_DN)
            {
                scrIdx = getIdxScrCode(app, scrIdx, (int)eScrCode.EVT_SET_MSG_ITEM);
                if (scrIdx == -1)
                {
                    break;
                }
                // Beyond KEY_DIR_18 entries the items are dropped, but the scan still runs to the
                // end.
                if (num < KEY_DIR_18)
                {
                    int tempnum = getItemNumScrData(app, scrIdx);
                    itemNumTbxTbl[num] = tempnum;
                    num++;
                    itemNumTbxTblMax = num;
                }
                continue;
            }
        }
    }
    int getItemNumScrData(GameLib app, int scrIdx)
    {
        int num;

        // The bytes after the item code are a group and an offset within it: group 1 offset 5
        // gives item_base_tbl[1] + 5 = 105, while group opeType_5 gives 10000.
        int byte1 = get_byte_code(app, scrIdx);
        int byte2 = get_byte_code(app, scrIdx + 1);
        int byte3 = get_byte_code(app, scrIdx + 2);
        if (byte1 == (int)eOpType.opeType_5)
        {
            num = 10000;
        }
        else
        {
            num = item_base_tbl[byte1] + byte2;
        }
        return (num);
    }

    ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(GameLib app, int num)
    {
        // num is a chest index counted from tboxIdx, turned here into a position in itemNumTbxTbl.
        num -= app.tboxIdx;
        int itemNum = itemNumTbxTbl[num];
        return getClassItemTbxPicChangeTbl(itemNum);
    }

    ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(int itemNum)
    {
        int i;
        ItemTbxPicChangeTbl ptr;
        ItemTbxPicChangeTbl rett = null;
        bool ret;

        for (i = 0; i < itemTbxPicChangeTbl.Length; i++)
        {
            ret = false;
            ptr = itemTbxPicChangeTbl[i];
            // An entry with itemEd 0 matches itemSt exactly; otherwise it covers itemSt up to but
            // not including itemEd. The first matching entry wins, and null means none matched.
            if (ptr.itemEd == 0)
            {
                if (itemNum == ptr.itemSt)
                {
                    ret = true;
                }
            }
            else
            {
                if (itemNum >= ptr.itemSt && itemNum < ptr.itemEd)
                {
                    ret = true;
                }
            }
            if (ret == true)
            {
                rett = ptr;
                break;
            }
        }
        return rett;
    }
    int getColIdxItemTbxPicChangeTbl(int itemNum)
    {
        ItemTbxPicChangeTbl ptr = getClassItemTbxPicChangeTbl(itemNum);
        // Stays -1 when no entry matches the item.
        int ret = -1;
        if (ptr != null)
        {
            ret = ptr.colIdx;
        }
        return ret;
    }

    void initScrSub(GameLib app)
    {
        initTbxPicChange(app);
    }

    int int_Parse(string numStr)
    {
        // Any exception from int.Parse, including null, empty or out-of-range input, gives 0, so a
        // parsed 0 and a failure look the same.
        try
        {
            return (int.Parse(numStr));
        }
        catch (FormatException)
        {
        }
        catch (Exception)
        {
        }
        return (0);
    }

    int getIdxScrCode(GameLib app, int scrIdx, int code)
    {
        int ret;
        for (; ; )
        {
            // The index is advanced before the test, so a match returns the position just after
            // the code byte. The code is compared before the end byte, so asking for type_254
            // itself returns the position after it rather than -1.
            int byte1 = get_byte_code(app, scrIdx);
            scrIdx++;
            if (byte1 == code)
            {
                ret = scrIdx;
                break;
            }
            if (byte1 == (int)eType.type_254)
            {
                ret = -1;
                break;
            }
        }
        return (ret);
    }

    void setTimer(ref float tim, float sec)
    {
        // A negative duration is stored as 0, so the timer starts completed.
        if (sec < 0)
        {
            sec = 0.0f;
        }
        tim = sec;
    }

    void countdownTimer(ref float tim)
    {
        // Counts down by Time.deltaTime only while positive and stops at exactly 0, so
        // isCompletedTimer turns true on the frame it runs out.
        if (tim > 0)
        {
            tim -= Time.deltaTime;
            if (tim < 0)
            {
                tim = 0.0f;
            }
        }
    }

    bool isCompletedCountdownTimer(ref float tim)
    {
        countdownTimer(ref tim);
        return isCompletedTimer(ref tim);
    }

    bool isCompletedTimer(ref float tim)
    {
        return tim <= 0.0f;
    }

    void sort_exe_proc(ref SORT_EXE[] sortd, int typ)
    {
        SORT_EXE wk;
        // Exchange sort comparing each slot with every later one: TYP_BIG ends largest first,
        // TYP_ASC smallest first, and any other typ leaves the array as it is. Equal values never
        // swap, though earlier swaps can reorder them; arrays of 0 or 1 elements skip the loop.
        int m = sortd.Length - 1;
        for (int i = 0; i < m; i++)
        {
            for (int j = i + 1; j <= m; j++)
            {
                if (typ == (int)eEXE_SORT.TYP_BIG && sortd[i].val < sortd[j].val)
                {
                    wk = sortd[j];
                    sortd[j] = sortd[i];
                    sortd[i] = wk;
                }
                else if (typ == (int)eEXE_SORT.TYP_ASC && sortd[i].val > sortd[j].val)
                {
                    wk = sortd[j];
                    sortd[j] = sortd[i];
                    sortd[i] = wk;
                }
            }
        }
    }

    void getPosision(ref Pos2Int[] pos, Pos2Int[] ptbl)
    {
        // Copies only as many entries as the shorter array holds; the rest of pos is left as it
        // was.
        for (int i = 0; i < pos.Length && i < ptbl.Length; i++)
        {
            pos[i] = ptbl[i];
        }
    }

    void getRect(ref RectInt[] rect, RectInt[] rtbl)
    {
        // The shorter of the two lengths bounds the copy, as in getPosision.
        for (int i = 0; i < rect.Length && i < rtbl.Length; i++)
        {
            rect[i] = rtbl[i];
        }
    }

    // イメージコントロール用
    void initImgCtrl()
    {
        for (int i = 0; i < imgCtrl.Length; i++)
        {
            // A control left from earlier is told to Exit before its slot gets a new ImgCtrl.
            if (imgCtrl[i] != null)
            {
                imgCtrl[i].Exit();
            }
            imgCtrl[i] = new ImgCtrl();
        }
    }

    int getIdxImgCtrl(string name, int mode)
    {
        ImgCtrl ic;
        int i;
        int idx = -1;
        for (i = 0; i < imgCtrl.Length; i++)
        {
            ic = imgCtrl[i];
            // Mode 0, used by reqImgCtrl, remembers the first free slot but keeps looking, and an
            // active slot with the same name replaces it; mode 1 finds only active slots by name.
            // -1 means no match, or in mode 0 a full pool with no match.
            if (mode == 0 && idx == -1 && !ic.act)
            {
                idx = i;
            }
            else if (ic.act && ic.name.Equals(name))
            {
                idx = i;
                break;
            }
        }
        return idx;
    }

    ImgCtrl getClassImgCtrl(string name)
    {
        ImgCtrl ic = null;
        int idx = getIdxImgCtrl(name, 1);
        if (idx != -1)
        {
            ic = imgCtrl[idx];
        }
        return ic;
    }

    void reqImgCtrl(string name, Pos2Int pos, Pos2Int sca = null, int alp = 100, int rgb = 0xFFFFFF, float time = 0f, string easeType = "easeOutExpo")
    {
        int idx = getIdxImgCtrl(name, 0);
        if (idx != -1)
        {
            // When the pool is full and no active slot has this name, the request is dropped.
            imgCtrl[idx].Req(name, pos, sca, alp, rgb, time, easeType);
        }
    }

    void offImgCtrl(string name)
    {
        int idx = getIdxImgCtrl(name, 1);
        if (idx != -1)
        {
            // Exit runs first, then the slot becomes free for getIdxImgCtrl.
            imgCtrl[idx].Exit();
            imgCtrl[idx] = new ImgCtrl();
        }
    }

    void execImgCtrl()
    {
        for (int i = 0; i < imgCtrl.Length; i++)
        {
            ImgCtrl ic = imgCtrl[i];
            // Only active controls are stepped by MoveCalc.
            if (ic.act)
            {
                calcImgCtrl(i);
            }
        }
    }

    void calcImgCtrl(string name)
    {
        int idx = getIdxImgCtrl(name, 1);
        if (idx != -1)
        {
            calcImgCtrl(idx);
        }
    }

    void calcImgCtrl(int idx)
    {
        ImgCtrl ic = imgCtrl[idx];
        if (ic.act)
        {
            ic.MoveCalc();
        }
    }

    int getRGBColorCalc(int col, int rgb)
    {
        // Each 8-bit channel is scaled by rgb percent and the alpha byte is forced to 0xFF: col
        // 0xFF8040 at 50 gives r 127, g 64, b 32, that is 0xFF7F4020. Channel results above 255
        // keep only their low 8 bits.
        int r = ((col >> 16) & 0xFF) * rgb / 100;
        int g = ((col >> 8) & 0xFF) * rgb / 100;
        int b = (col & 0xFF) * rgb / 100;
        return (b & 0xFF) | ((g & 0xFF) << 8) | ((r & 0xFF) << 16) | unchecked((int)0xFF000000);
    }

    // レイアウト描画用
    void drawLayoutItem(GameLib app, LayoutItem[] layout, bool act = true, int sca = 100, int alp = 100, int rgb = 100, int col = 0xffffff, int cols = 0, int dtype = 0)
    {
        LayoutItem li;
        // lir starts as a new LayoutItem and is replaced by each LY_BASE item, which gives the
        // origin, scale, alpha and colour for the items after it; rect carries the area of the
        // last keyed pattern to later items.
        LayoutItem lir = new LayoutItem();
        RectInt rect = new RectInt(0, 0, 0, 0);
        for (int i = 0; i < layout.Length; i++)
        {
            li = layout[i];
            switch (li.type)
            {
                case (int)eLayout.LY_BASE:
                    lir = li;
                    break;
                case (int)eLayout.LY_PTN:
                    drawLayoutPtn(app, li, lir, ref rect, act, sca, alp, rgb);
                    break;
                case (int)eLayout.LY_STR:
                    // A col other than 0xffffff replaces the item's colour and a non-zero cols
                    // replaces its shadow colour; both are dimmed by rgb, and a shadow colour of 0
                    // stays 0.
                    int c = getRGBColorCalc((col != 0xffffff) ? col : li.col, rgb);
                    int cs = (cols != 0) ? cols : li.cols;
                    if (cs != 0) cs = getRGBColorCalc(cs, rgb);
                    drawLayoutStr(app, li, lir, ref rect, sca, c, cs, dtype);
                    break;
            }
        }
    }

    void drawLayoutPtn(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, bool act = true, int sca = 100, int alp = 100, int rgb = 100)
    {
        int scax, scay;
        int w, h;
        int x, y;
        int al, cl;

        // Base, item and caller scales are percentages multiplied together, as in 100 * 50 * 200 /
        // 10000 = 100, and the pattern's width and height are scaled by the result.
        scax = (lir.scax * li.scax * sca) / 10000;
        scay = (lir.scay * li.scay * sca) / 10000;
        w = (get_ptn_width(app, li.ptn) * scax) / 100;
        h = (get_ptn_height(app, li.ptn) * scay) / 100;

        // An x of -99999 centres the pattern: inside the rect of a keyed pattern drawn earlier
        // when that has width, else on the base x.
        if (li.x == -99999)
        {
            if (rect.width > 0)
            {
                x = rect.x + (rect.width - w) / 2;
            }
            else
            {
                x = lir.x - w / 2;
            }
        }
        else
        {
            x = lir.x + (li.x * scax) / 100;
        }
        if (li.y == -99999)
        {
            if (rect.height > 0)
            {
                y = rect.y + (rect.height - h) / 2;
            }
            else
            {
                y = lir.y - h / 2;
            }
        }
        else
        {
            y = lir.y + (li.y * scay) / 100;
        }

        // Alpha and colour percentages combine the same way as the scale.
        al = (lir.alp * li.alp * alp) / 10000;
        cl = (lir.rgb * li.rgb * rgb) / 10000;

        draw_ptn_sub2(app, li.ptn, x, y, scax, scay, 0, al, cl, 0, 0, 0, 0, 0, 0);

        if (li.key != 0)
        {
            // Only patterns with a key update rect, whether or not act is set; the touch area is
            // registered only when act is true.
            rect = new RectInt(x, y, w, h);
            if (act)
            {
                sys_key_req(li.key, x, y, w, h, 1, 2);
            }
        }
    }

    void drawLayoutStr(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, int sca = 100, int col = 0xffffff, int cols = 0, int dtype = 0)
    {
        int x, y;
        int fontSize;
        int backupFontSize;
        int scax, scay;
        int btyp;

        // The current font size is saved and set back at the end, so a layout string leaves the
        // size unchanged for later drawing.
        backupFontSize = font_size;

        scax = (lir.scax * sca) / 100;
        scay = (lir.scay * sca) / 100;
        // Font size and offsets scale by the base item and the caller only; the string item's own
        // scax and scay are not used.
        fontSize = (li.fsize * scax) / 100;
        setFont(0, fontSize);

        if (li.x == -99999)
        {
            x = rect.x + rect.width / 2;
        }
        else
        {
            x = lir.x + (li.x * scax) / 100;
        }
        if (li.y == -99999)
        {
            // -99999 centres in rect: x takes rect's horizontal centre and y uses font_size after
            // setFont to centre the text line vertically.
            y = rect.y + (rect.height - font_size) / 2;
        }
        else
        {
            y = lir.y + (li.y * scay) / 100;
        }

        // col and cols come from drawLayoutItem with the item's own values already put in for
        // the defaults; a dtype of 0 means the item's own value is used.
        __setColor(app, col);
        setShadowColor(app, cols);
        btyp = (dtype != 0) ? dtype : li.dtype;
        drawString_sub(app, li.str, x, y, btyp);

        setFont(0, backupFontSize);
    }

    int getKeyLayoutItem(LayoutItem[] layout)
    {
        int key = 0;
        // Returns the key of the first pattern item that has a non-zero one, or 0 when none does.
        for (int i = 0; i < layout.Length; i++)
        {
            LayoutItem li = layout[i];
            switch (li.type)
            {
                case (int)eLayout.LY_PTN:
                    key = li.key;
                    break;
            }
            if (key != 0)
            {
                break;
            }
        }
        return key;
    }

    bool isKeyOnLayoutItem(long keyOn, LayoutItem[] layout)
    {
        bool ret = false;
        int key = getKeyLayoutItem(layout);
        // Key n tests bit n of keyOn, so key 5 tests 32; key 0 never counts as pressed.
        if (key > 0 && (keyOn & (1L << key)) != 0)
        {
            ret = true;
        }
        return ret;
    }

    // 入力ロック&アンロック
    void initLockJoy()
    {
        isJoyLock = false;
        memJoy = 0;
        memJoyTrg = 0;
        memJoyCnt = 0;
    }
    void checkLockJoy(GameLib app, bool isLock)
    {
        // Locking saves the current input and zeroes it; calling with false only clears the flag,
        // after which returnLockJoy restores nothing.
        isJoyLock = isLock;
        if (isLock)
        {
            memJoy = app.joy;
            memJoyTrg = app.joyTrg;
            memJoyCnt = app.joyCnt;
            app.joy = 0;
            app.joyTrg = 0;
            app.joyCnt = 0;
        }
    }
    void returnLockJoy(GameLib app)
    {
        // Restores the saved input only while a lock is in effect.
        if (isJoyLock)
        {
            isJoyLock = false;
            app.joy = memJoy;
            app.joyTrg = memJoyTrg;
            app.joyCnt = memJoyCnt;
        }
    }


    // バージョン対応
    void version_data_init()
    {
        for (int i = 0; i < ver_data.Length; i++)
        {
            ver_data[i] = new VersionData();
        }
    }
    void version_data_clear()
    {
        for (int i = 0; i < ver_data.Length; i++)
        {
            ver_data[i].clear();
        }
    }
    public VersionData get_VersionData(string label)
    {
        int i;
        for (i = 0; i < ver_data.Length; i++)
        {
            // The first entry whose label equals label is returned, and null when none does.
            if (label != ver_data[i].label)
            {
                continue;
            }
            return ver_data[i];
        }
        return null;
    }

    // 保存中通知 ---------------------------------------
    void initNotifySaveNow(GameLib app)
    {
        // An empty codeNotifySaveNow means no notice is up, which is exactly what
        // isDrawNotifySaveNow tests.
        codeNotifySaveNow = string.Empty;
        timerNotifySaveNow = 0.0f;
        isCloseNotifySaveNow = false;
        isGameSaveNow = false;
        isDrawBackNotifySaveNow = false;
        isCheckErrorNotifySaveNow = false;
    }

    void requestNotifySaveNow(GameLib app, bool gsave, bool bdraw = true, bool checkError = true)
    {
        // A request while a notice is already shown is ignored, flags included.
        if (!isDrawNotifySaveNow())
        {
            Pos2Int pos;
            Pos2Int scl;
            int alp1, alp2;
            int rgb;

            pos = new Pos2Int(0, 574);
            scl = new Pos2Int(100, 100);
            alp1 = 0;
            alp2 = 100;
            rgb = 0xFFFFFF;
            codeNotifySaveNow = "NotifySaveNow";

            // Two requests on one name: alpha 0 at once, then alpha 100 over 0.25 s; getIdxImgCtrl
            // mode 0 sends the second to the same slot once the first has made it active.
            reqImgCtrl(codeNotifySaveNow, pos, scl, alp1, rgb, 0, "easeOutExpo");
            reqImgCtrl(codeNotifySaveNow, pos, scl, alp2, rgb, 0.25f, "easeOutExpo");

            // The notice lasts 1 second in all: isCloseNotifySaveNow is set true below right away,
            // so ctrlNotifySaveNow starts the fade-out when 0.25 s remain and removes the notice
            // at 0.
            setTimer(ref timerNotifySaveNow, 1.0f);
            if (bdraw)
            {
                string name2 = "FillRect";
                // The backdrop covers the whole screen, offset by the screen origin, and fades to
                // 50 percent black; its size is kept in sca for drawFillRect.
                pos = new Pos2Int(-screen_ofx, -screen_ofy);
                scl = new Pos2Int(screen_width, screen_height);
                alp1 = 0;
                alp2 = 50;
                rgb = 0;

                reqImgCtrl(name2, pos, scl, alp1, rgb, 0, "easeOutExpo");
                reqImgCtrl(name2, pos, scl, alp2, rgb, 0.25f, "easeOutExpo");
            }
            isGameSaveNow = gsave;
            isDrawBackNotifySaveNow = bdraw;
            isCheckErrorNotifySaveNow = checkError;
            isCloseNotifySaveNow = true;
        }
    }

    public void closeNotifySaveNow()
    {
        // ゲーム側からは、保存中通知を解除した場合は、isCloseNotifySaveNow を true に変更する
        if (isDrawNotifySaveNow())
        {
            isCloseNotifySaveNow = true;
            // The save handling runs only for a notice requested with checkError and gsave, and
            // clearing isCheckErrorNotifySaveNow afterwards limits it to once per notice.
            if (isCheckErrorNotifySaveNow)
            {
                // 保存失敗かもしれない判定
                if (isGameSaveNow) // ゲーム保存中の場合
                {
                    // No GameLib argument reaches here, so the shared gameLibWork is used.
                    GameLib app = gameLibWork;
                    app.sys_menu_pha = KEY_DIR_13;
                    save_item_make(app);
                }
                isCheckErrorNotifySaveNow = false; // 多重保存阻止
            }
        }
    }

    public bool isDrawNotifySaveNow()
    {
        return !(codeNotifySaveNow.Equals(string.Empty));
    }

    void ctrlNotifySaveNow(GameLib app)
    {
        if (isDrawNotifySaveNow())
        {
            string fillRectNotifySaveNow = "FillRect";

            // The timer ticks on each call, and the backdrop is drawn before the notice.
            countdownTimer(ref timerNotifySaveNow);

            ImgCtrl ictrlNotifySaveNow = getClassImgCtrl(codeNotifySaveNow);
            ImgCtrl ictrlFillRect = getClassImgCtrl(fillRectNotifySaveNow);
            if (ictrlNotifySaveNow != null)
            {
                RectInt rect = null;
                if (ictrlFillRect != null)
                {
                    // 画面一杯の画像を出す(レイヤーで奥にしなくていいように前面に描画する)
                    drawFillRect(ictrlFillRect);
                }
                // 絵の描画
                if (isKakinShop(app))
                {
                    drawNotifySaveNowKakinShop(app, ictrlNotifySaveNow);
                }
                else
                {
                    drawNotifySaveNow(app, ictrlNotifySaveNow);
                }
                // 描画終了待ち
                if (ictrlNotifySaveNow.alpDst == 100 && timerNotifySaveNow <= 0.25f && isCloseNotifySaveNow)
                {
                    // 徐々に消えていくように変更する
                    int alp1 = 0;
                    // 通知消し
                    reqImgCtrl(codeNotifySaveNow, ictrlNotifySaveNow.pos, ictrlNotifySaveNow.sca, alp1, ictrlNotifySaveNow.rgb, timerNotifySaveNow);
                    if (ictrlFillRect != null)
                    {
                        reqImgCtrl(fillRectNotifySaveNow, ictrlFillRect.pos, ictrlFillRect.sca, alp1, ictrlFillRect.rgb, timerNotifySaveNow);
                    }
                }
            }

            // The notice is torn down when its control is missing, for example when the pool had
            // no slot, or when the timer has run out with the close flag set; offImgCtrl on a name
            // with no active slot does nothing.
            if (ictrlNotifySaveNow == null || (isCompletedTimer(ref timerNotifySaveNow) && isCloseNotifySaveNow))
            {
                offImgCtrl(codeNotifySaveNow);
                offImgCtrl(fillRectNotifySaveNow);
                initNotifySaveNow(app);
            }
        }
    }

    void drawNotifySaveNow(GameLib app, ImgCtrl ictrl)
    {
        if (ictrl != null)
        {
            string msg;
            int wx, wy, ww, wh;
            // Only the null check uses the control; the window spans the screen width, is 108 high
            // and sits at y (640 - 108) / 2 = 266, without the control's alpha or position.
            ww = screen_width;
            wh = 108;
            wx = -screen_ofx;
            wy = (640 - wh) / 2;
            window_draw3(app, wx, wy, ww, wh, 32);
            setFont(0, 24);
            __setColor(app, 0xffffff);
            setHutiColor(app, 0);
            if (isGameSaveNow) // ゲーム保存中の表示
            {
                msg = !japan ? saveMessageTableUS[0] : saveMessageTable[0];
            }
            else // 通信中の表示
            {
                msg = !japan ? saveMessageTableUS[1] : saveMessageTable[1];
            }
            // The text is drawn at the window's horizontal centre and centred vertically in its
            // 108 height.
            drawString_sub(app, msg, wx + ww / 2, wy + (wh - font_size) / 2, 5);
        }
    }

    void drawNotifySaveNowKakinShop(GameLib app, ImgCtrl ictrl)
    {
        if (ictrl != null)
        {
            const int itWin = 0;
            const int itIcon = 1;
            const int itBase = 2;

            int ix, iy;
            Pos2Int pos, bscl;
            int alp, rgb;

            Pos2Int[] posTbl = { new Pos2Int(60, 20), new Pos2Int(0, 0), new Pos2Int(208, -8) };

            // This variant draws at the control's position, scale and alpha, so it follows the
            // fade; the three parts are offset by posTbl.
            ix = ictrl.pos.x;
            iy = ictrl.pos.y;
            bscl = ictrl.sca;
            alp = ictrl.alp;
            rgb = 100;

            pos = posTbl[itWin];
            if (japan)
            {
                draw_ptn_sub2(app, 452, ix + pos.x, iy + pos.y, bscl.x, bscl.y, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
                pos = posTbl[itIcon];
                // The icon strip steps through 18 frames 20 units apart by sysTim: 0, 20, up to
                // 340, then back to 0.
                int ofs_uv = (app.sysTim % 18) * 20;
                draw_ptn_sub2(app, 447, ix + pos.x, iy + pos.y, bscl.x, bscl.y, 0, alp, rgb, 0, 0, 0, 0, ofs_uv, 0);
                pos = posTbl[itBase];
                draw_ptn_sub2(app, 448, ix + pos.x, iy + pos.y, bscl.x, bscl.y, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
            }
            else
            {
                // When japan is false, the window shifts 30 left and the icon 10 right.
                draw_ptn_sub2(app, 452, ix + pos.x -30, iy + pos.y, bscl.x, bscl.y, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
                pos = posTbl[itIcon];
                int ofs_uv = (app.sysTim % 18) * 20;
                draw_ptn_sub2(app, 447, ix + pos.x + 10, iy + pos.y, bscl.x, bscl.y, 0, alp, rgb, 0, 0, 0, 0, ofs_uv, 0);
                pos = posTbl[itBase];
                draw_ptn_sub2(app, 448, ix + pos.x, iy + pos.y, bscl.x, bscl.y, 0, alp, rgb, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    void drawFillRect(ImgCtrl bctrl)
    {
        // pos gives the rectangle's corner and sca its width and height, as stored by
        // requestNotifySaveNow.
        fillRectRGB(bctrl.pos.x, bctrl.pos.y, bctrl.sca.x, bctrl.sca.y, bctrl.GetRGBA(), 0, 1);
    }


    // 固定小数点演算
    public int fix_div(int x, int y) { return ((int)((((long)x) << 12) / y)); }
    /// <summary>
    /// fix_div shifts the dividend left 12 bits in 64-bit arithmetic, so 4096 stands for 1.0 and
    /// fix_div(1, 2) gives 2048; fix_mul multiplies in 64 bits and divides by BFIXED.
    /// </summary>
    public int fix_mul(int x, int y) { return ((int)((((long)x) * ((long)y)) / BFIXED)); }

    public int _atan(int x)
    {
        int i;
        int xx;
        int a, b, s;
        int answer;

        // Arguments above 4096 or below -4096 are replaced by their reciprocal, with s recording
        // the side, so the fraction below only sees values from -4096 to 4096.
        if (x > 4096)
        {
            s = 1;
            x = fix_div(4096, x);
        }
        else
        {
            if (x < -4096)
            {
                s = -1;
                x = fix_div(4096, x);
            }
            else
            {
                s = 0;
            }
        }
        answer = 0;
        // A three-level continued fraction is folded from the innermost level (i = 3) outward:
        // each pass divides i squared times x squared by 2i plus 1 plus the previous level, and
        // the result is x over 4096 plus the last level.
        for (i = 3; i >= 1; i--)
        {
            xx = fix_mul(i << 12, i << 12);
            a = fix_mul(xx, x);
            a = fix_mul(a, x);
            b = fix_mul(2 * 4096, i << 12) + 4096 + answer;
            answer = fix_div(a, b);
        }

        if (s > 0)
        {
            // For reciprocal inputs the result is fix_div(12867, 8192) = 6433, the value _atan2
            // returns straight up, minus the arctangent of the reciprocal.
            return (fix_div(12867, 2 * 4096) - fix_div(x, 4096 + answer));
        }
        if (s < 0)
        {
            return (-fix_div(12867, 2 * 4096) - fix_div(x, 4096 + answer));
        }
        else
        {
            return (fix_div(x, 4096 + answer));
        }
    }

    public int _atan2(int y, int x)
    {
        int answer = 0;

        // Axis cases are handled directly: both zero give 0, x 0 gives 6433 above or -6433 below,
        // negative x on the axis gives 12867, and positive x on the axis reaches the last branch
        // and gives 0.
        if ((x == 0) && (y == 0))
        {
            answer = 0;
        }
        else if (x == 0)
        {
            if (y > 0)
            {
                answer = 12867 / 2;
            }
            else
            {
                answer = -12867 / 2;
            }
        }
        else if ((y == 0) && (x < 0))
        {
            answer = 12867;
        }
        else
        {
            int tan = fix_div(y, x);
            // Quadrant fixes: the upper left adds 12867 to the arctangent and the lower left gives
            // -(atan + 12867), so results run from -12867 to 12867.
            if ((y > 0) && (x > 0))
            {
                answer = _atan(tan);
            }
            else if ((y > 0) && (x < 0))
            {
                answer = _atan(tan) + 12867;
            }
            else if ((y < 0) && (x < 0))
            {
                answer = -(_atan(-tan) + 12867);
            }
            else
            {
                answer = -_atan(-tan);
            }
        }
        return answer;
    }

    /// <summary>
    /// 指定出力範囲内に収める（0～4095）
    /// </summary>
    public int search_deg4096(int x1, int y1, int x2, int y2)
    {
        const int max = 4096 - 1; // 指定出力値
        int p;
        int deg;
        int answer = 100;

        // p = 12868 * 100 / 128 / 16 = 628; negative angles get 25736 added, so deg runs 0 to
        // 25736, and (deg * 100 + 314) / 628 rounds it to about 0 to 4098. Example: deg 12867
        // gives 2049; deg -1 becomes 25735, gives 4098 and is clamped to 4095.
        p = search_fixpi * answer / 128 / 16;
        // Both differences are multiplied by 10, which leaves their ratio unchanged.
        deg = _atan2((y2 - y1) * 10, (x2 - x1) * 10);
        if (deg < 0)
        {
            deg = search_fixpi * 2 + deg;
        }
        answer = (deg * answer + p / 2) / p;

        if (answer >= max + 1) // 4095をオーバーしないように
        {
            answer = max;
        }
        return (answer);
    }

    public int get_distance(int x1, int y1, int x2, int y2)
    {
        // The squared differences are summed in int and then widened to long for get_sqrt.
        int distance = get_sqrt((long)((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)));
        return distance;
    }
    public int get_sqrt(long r)
    {
        long n0, n1, n2;
        // Integer Newton steps on r - 1, starting from r; the loop stops once a step no longer
        // falls and returns that step. 10 goes 10, 5, 3, 3 and returns 3; 16 goes 16, 8, 4, 3, 4
        // and returns 4. Values of 1 and below come back unchanged.
        n0 = r - 1;
        if (n0 > 0)
        {
            for (; ; )
            {
                n2 = r;
                n1 = n2;
                n2 = (n0 / n1 + n1) >> 1;
                r = n2;
                if (n1 <= n2)
                    break;
            }
        }
        return (int)r;
    }

    void btl_chr_work_init()
    {
        int i;
        // Resets the first KEY_DIR_SC_UP entries of six position arrays in the shared gameLibWork.
        for (i = 0; i < KEY_DIR_SC_UP; i++)
        {
            gameLibWork.btl_chr_pos[i] = 0;
            gameLibWork.btl_chr_down_x[i] = 0;
            gameLibWork.btl_chr_down_y[i] = 0;
            gameLibWork.btl_chr_top_y[i] = 0;
            gameLibWork.btl_chr_cen_x[i] = 0;
            gameLibWork.btl_chr_cen_y[i] = 0;
        }
    }

    /// <summary>
    /// Ｘ軸戦闘座標　カメラに対して事後的に使うもの
    /// </summary>
    int pos_x_get(int idx, int x)
    {
        // Only party members at position 2 are shifted, by KEY_DIR_29; enemies and other positions
        // pass through unchanged.
        if (idx < gameLibWork.btl_ply_max && gameLibWork.btl_chr_pos[idx] == 2)
        {
            x += KEY_DIR_29;
        }
        return (x);
    }

    /// <summary>
    /// Ｙ軸戦闘座標　カメラに対して事後的に使うもの
    /// </summary>
    int pos_y_get(int idx, int y)
    {
        return (y);
    }

    void camera_ofs_set(int ofs_x, int spd)
    {
        shared_data.btl_scr_ofs_x_sub = ofs_x;
        shared_data.btl_scr_ofs_spd = spd;
        // A speed of 0 is stored as 1, so btl_scr_ofs_spd is never zero after this call.
        if (shared_data.btl_scr_ofs_spd == 0)
        {
            shared_data.btl_scr_ofs_spd = 1;
        }
    }
}
