/*
 * Draws the party's status panels for the field menus, the save-slot preview and the battle
 * screen, and builds the equipment candidate lists. party_stat_draw and ply_stat_one_draw_sub
 * choose a position and highlight flag for each party slot, then call ply_stat_one_draw, which
 * reads HP, SP, gauge and status values from field variables, a save slot or the battle arrays
 * depending on its mode. In battle, ply_stat_one_draw_sub makes two passes so the HP text of the
 * second pass is drawn over every panel of the first. soubi_list_set and soubi_list_set_sub reset
 * app.have_item_list_max and then fill app.have_item_list with the equipment a character can
 * choose for one slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

public partial class gameSystem
{
    // Status bits drawn as icons on a member's panel (stat_darw_list) and the icon of each
    // (stat_darw_icon_tbl, same index). No shipped status has an icon yet: none is drawn.
    private int[] stat_darw_list = { };
    /// <summary>
    /// Both menu and mode 7 loops in ply_stat_one_draw index these arrays together by the same
    /// position, so an entry added to one needs an entry at the same index in the other.
    /// </summary>
    private short[] stat_darw_icon_tbl = { };
    /// <summary>
    /// Lays out the six party slots scr_hensu[1050..1055] in a row of three columns, draws each
    /// occupied slot through ply_stat_one_draw and, when key_req asks for it, registers a touch
    /// area per slot. _lock is the slot drawn with a frame; cur is the cursor slot, and 99
    /// highlights every slot that is not locked.
    /// </summary>
    private void party_stat_draw(GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y, int ofs_mode)
    {
        int w;
        int x;
        int yy;
        int max;
        int ch = 0;
        int tmp = 0;
        int screen_ofs_x_sub;
        int screen_ofs_y_sub = 0;
        int hokan_ofs_x = 0;
        // The leader count sets the width of the row, so the row stays centred when fewer than
        // three leaders are present.
        int party_leader_num = leader_num_get(app);
        // Integer division gives 2560 (167828582 / 65535), the same value the battle panel passes
        // as 0xA00.
        int ch_stat_bg_alpha = (1677696 * 100 + 58982) / 65535; // 半透明のアルファ成分
        // With no character selection shown, the selected menu 1 under any of the flag bits
        // 0x82010 hides the panels altogether.
        if (app.show_chr_sel == 0 && (app.mnuFlg & 0x82010) != 0 && app.selMnu == 1) return;
        // In battle with no menu open the panels follow the vertical screen offset; under menu
        // flag 0x10 with selMnu KEY_DIR_4 they are raised by 100.
        if (app.battle_flg && app.mnuFlg == 0) ch = screen_ofy;
        else if ((app.mnuFlg & 0x10) != 0 && app.selMnu == KEY_DIR_4) ch = -1 * 0x64;
        // Worked case: with 3 leaders the row starts at 480 - 384 - 2 = 94, giving columns at 94,
        // 352 and 610 with the 0x102 step.
        screen_ofs_x_sub = (int)(480 - party_leader_num * 0x80 - (party_leader_num - 1));
        max = 6;
        for (w = 0; w < max; w++)
        {
            // x is the character stored in slot w; a negative value means the slot is empty and
            // nothing is drawn in modes 0 and 1.
            x = app.scr_hensu[1050 + w];
            // w % 3 puts slots 3 to 5 in the same columns as slots 0 to 2; ply_stat_one_draw
            // shifts back-row members inside that column.
            yy = screen_ofs_x_sub + w % 3 * 0x102 + hokan_ofs_x;
            // The base line is 0x21C (540) plus the menu or battle shift and the caller's ofs_y.
            tmp = 0x21C + ch + ofs_y + screen_ofs_y_sub;
            // mode: 標準
            if (mode == 0)
            {
                if (x >= 0)
                {
                    int tconv = 0;
                    // No slot is highlighted while selMnu is KEY_DIR_SC_UP. A locked slot lights
                    // up only when the cursor is on it; cur == 99 lights every other slot.
                    if (app.selMnu != KEY_DIR_SC_UP)
                    {
                        if (w == _lock)
                        {
                            if (cur >= 0 && w == cur) tconv = 1;
                        }
                        else if (cur >= 0)
                        {
                            if (w == cur || cur == 99) tconv = 1;
                        }
                    }
                    // Only the leader columns get the translucent backing and the formation
                    // overlays 322 and 323 (shown when more than three formation places are used).
                    if (w < party_leader_num)
                    {
                        draw_ptn_sub2(app, 127, yy, tmp, ch_stat_bg_alpha, 127, 0, 0x64, 0x64, 0, 0, 0, 0, 0, 0);
                        if (tairetu_num_get(app) > 3)
                        {
                            draw_ptn_sub(app, 322, yy + 0x60, tmp, 100, 100, 0);
                            draw_ptn_sub(app, 323, yy, tmp + KEY_DIR_MOVE, 100, 100, 0);
                        }
                    }
                    ply_stat_one_draw(app, yy, tmp, w, 5, tconv);
                    // Default touch area height is KEY_DIR_SHARP with no vertical shift; the
                    // checks below adjust both from the member's formation row.
                    int tmpy = 0;
                    int svy = KEY_DIR_SHARP;
                    // The formation row decides the frame and touch box: rows 0 to 2 are front,
                    // and row r pairs with slot r + 3 behind it.
                    int tairetu_num = tairetu_idx_get(app, x);
                    if (w == _lock)
                    {
                        // A front member with no one behind gets the 0x6F by 0x5F frame; a front
                        // member with a partner gets the shorter KEY_DIR_MENU frame; a back
                        // member's frame is moved right and down.
                        if (tairetu_num != -1 && tairetu_num < 3 && app.scr_hensu[1050 + tairetu_num + 3] == -1)
                            window_draw(app, yy, tmp, 0x6F, 0x5F, 0x100, 11, 100);
                        else if (tairetu_num < 3)
                            window_draw(app, yy, tmp, 0x60, KEY_DIR_MENU, 0x100, 11, 100);
                        else window_draw(app, yy + KEY_DIR_SC_DN, tmp + KEY_DIR_MOVE, 0x60, KEY_DIR_MENU, 0x100, 11, 100);
                    }
                    // The lone front member's touch area grows to 0x60 high, while a back member's
                    // area moves down by KEY_DIR_MOVE.
                    if (tairetu_num != -1 && tairetu_num < 3 && app.scr_hensu[1050 + tairetu_num + 3] == -1)
                    {
                        svy = 0x60;
                    }
                    else if (tairetu_num >= 3)
                    {
                        tmpy = KEY_DIR_MOVE;
                    }
                    // key_req 1 registers ids from KEY_DIR_13 and key_req 2 ids from KEY_DIR_15,
                    // one per slot; ofs_mode 0 adds the screen scroll offsets to the area.
                    if (key_req == 1)
                    {
                        if (ofs_mode == 0) sys_key_req(KEY_DIR_13 + w, yy + screen_ofx, tmp + tmpy + screen_ofy, 0x100, svy, 1, 2);
                        else sys_key_req(KEY_DIR_13 + w, yy, tmp + tmpy, 0x100, svy, 1, 2);
                    }
                    else if (key_req == 2)
                    {
                        if (ofs_mode == 0) sys_key_req(KEY_DIR_15 + w, yy + screen_ofx, tmp + tmpy + screen_ofy, 0x100, svy, 1, 2);
                        else sys_key_req(KEY_DIR_15 + w, yy, tmp + tmpy, 0x100, svy, 1, 2);
                    }
                }
            }
            // mode: メニュー
            else if (mode == 1)
            {
                bool tconv;
                if (x >= 0)
                {
                    // Menu mode always draws the backing for occupied slots, uses a fixed 0x5A by
                    // 0x42 lock frame and a fixed 190 by 90 touch area, regardless of formation
                    // row.
                    draw_ptn_sub2(app, 127, yy, tmp, ch_stat_bg_alpha, 127, 0, 0x64, 0x64, 0, 0, 0, 0, 0, 0);
                    if (tairetu_num_get(app) > 3)
                    {
                        draw_ptn_sub(app, 322, yy + 0x60, tmp, 100, 100, 0);
                        draw_ptn_sub(app, 323, yy, tmp + KEY_DIR_MOVE, 100, 100, 0);
                    }
                    tconv = false;
                    if (w == _lock)
                    {
                        if (cur >= 0 && w == cur) tconv = true;
                    }
                    else if (cur >= 0)
                    {
                        if (w == cur || cur == 99) tconv = true;
                    }
                    ply_stat_one_draw(app, yy, tmp, w, 5, tconv ? 1 : 0);
                    if (w == _lock)
                    {
                        window_draw(app, yy, tmp, 0x5A, 0x42, 0x100, 11, 100);
                    }
                    if (key_req == 1)
                    {
                        if (ofs_mode == 0) sys_key_req(KEY_DIR_13 + w, yy + screen_ofx, tmp + screen_ofy, 190, 90, 1, 2);
                        else sys_key_req(KEY_DIR_13 + w, yy, tmp, 190, 90, 1, 2);
                    }
                    else if (key_req == 2)
                    {
                        if (ofs_mode == 0) sys_key_req(KEY_DIR_15 + w, yy + screen_ofx, tmp + screen_ofy, 190, 90, 1, 2);
                        else sys_key_req(KEY_DIR_15 + w, yy, tmp, 190, 90, 1, 2);
                    }
                }
            }
            else
            {
                // Any other mode draws all six slots with no highlight, frame or touch area;
                // ply_stat_one_draw itself skips empty slots.
                bool w_ = false;
                ply_stat_one_draw(app, yy, tmp, w, 5, w_ ? 1 : 0);
            }
        }
    }
    /// <summary>
    /// Draws a list of status panels: mode 1 is the battle row, the other modes draw up to six
    /// entries of the list at scr_hensu[269..]. The highlighted entry is the first actor in the
    /// battle queue or, outside battle, app.selCurPos.
    /// </summary>
    private void ply_stat_one_draw_sub(GameLib app, int xx, int yy, int mode)
    {
        int w;
        int x;
        int i;
        int party_leader_num = leader_num_get(app);

        if (mode == 1)
        {
            x = app.btl_act_que_tbl[0];
            // No actor is highlighted while the battle screen is scrolling (btl_scr_ofs_x differs
            // from its sub value) or when the queue head is not a party member.
            if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max)
            {
                x = -1;
            }
            i = app.btl_ply_max;
        }
        else
        {
            x = app.selCurPos;
            i = 6; // キャラ人数(味方)
        }

        if (mode != 1)
        {
            // 通常
            for (w = 0; w < i; w++)
            {
                int tconv = 0;
                int yy_;
                // Entries of this list that are -1 or lower are not drawn; mode 7 still skips its
                // backing for -1 only.
                int tmp = app.scr_hensu[269 + w];
                int xx_;

                if (mode == 7)
                {
                    // Mode 7 lays entries side by side 0xBA (186) apart, each on a dark
                    // translucent 0xBA by 0x5A rectangle.
                    xx_ = xx + w * 0xBA;
                    yy_ = yy;
                    if (tmp != -1) fillRectRGB(xx_, yy_, 0xBA, 0x5A, unchecked((int)0xBF000000), 0, 1);
                }
                else if (mode == 2)
                {
                    // Mode 2 draws every entry at the origin.
                    xx_ = yy_ = (int)0;
                }
                else
                {
                    // Other modes stack entries downward 0x90 (144) apart.
                    xx_ = xx;
                    yy_ = yy + w * 0x90;
                }

                // Modes 2, 7 and 8 never highlight; otherwise only the entry at the cursor does.
                if (mode != 2 && x != -1 && mode != 7 && mode != 8 && w == x) tconv = 1;
                if (tmp >= 0) ply_stat_one_draw(app, xx_, yy_, w, mode, tconv);
            }
        }
        // 戦闘画面
        else
        {
            // 基本
            for (w = 0; w < i; w++)
            {
                int tconv = 0;
                // Battle columns step 0x102 and wrap after party_leader_num, so a back member
                // shares its leader's column.
                int xx_ = xx + w % party_leader_num * 0x102;
                int yy_ = yy;

                bool is_target = false;
                // In target phase 6 a member is lit when targeted, or when it stands behind (area
                // 3 or more) a targeted front member; otherwise only the acting member is lit, and
                // only while act_chr_flg is set.
                if (app.btl_pha == 6)
                {
                    if (target_set_chk(app, w) != 0 || app.btl_chr_area[w] >= 3 && target_set_chk(app, btl_tidx_get(app, app.scr_hensu[1050 + app.btl_chr_area[w] - 3])) != 0) is_target = true;
                }
                else if (w < app.btl_ply_max && app.act_chr_flg && x != -1 && w == x) is_target = true;

                if (is_target) tconv = 1;
                // First pass draws panels, portraits and gauges (mode 1) for every member whose
                // area holds a character.
                if (app.scr_hensu[1050 + app.btl_chr_area[w]] >= 0) ply_stat_one_draw(app, xx_, yy_, w, 1, tconv);
            }

            // スクロール分
            for (w = 0; w < i; w++)
            {
                int tconv = 0;
                int xx_ = xx + w % party_leader_num * 0x102;
                int yy_ = yy;

                if (app.scr_hensu[1050 + app.btl_chr_area[w]] < 0) continue;

                bool is_target = false;
                if (app.btl_pha == 6)
                {
                    if (target_set_chk(app, w) != 0 || app.btl_chr_area[w] >= 3 && target_set_chk(app, btl_tidx_get(app, app.scr_hensu[1050 + app.btl_chr_area[w] - 3])) != 0) is_target = true;
                }
                else if (w < app.btl_ply_max && app.act_chr_flg && x != -1 && w == x) is_target = true;

                if (is_target) tconv = 1;
                // Second pass draws the HP numbers (mode 0xC), so text ends up above every panel
                // of the first pass.
                if (app.scr_hensu[1050 + app.btl_chr_area[w]] >= 0) ply_stat_one_draw(app, xx_, yy_, w, 0xC, tconv);
            }
        }

        // The draw counter counts down once per call, but only while not_flip_cnt is zero, and
        // stops at zero.
        if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) app.ply_stat_draw_flg--;
    }

    /// <summary>
    /// Draws one member's panel: the mode chooses where the character and its values come from,
    /// then which layout is drawn. Modes 1 and 0xC are the battle panel and its HP text, 0xA is a
    /// save-slot preview, 7 is the compact list entry, mode 6 with menu flag 0x80 is the item
    /// target view, and the rest are menu panels. act_flg nonzero draws the member highlighted.
    /// </summary>
    private void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg)
    {
        int a = 0;
        int v;
        int v2 = 0;
        int num;
        int size;
        int ypos;
        int select_chr_num;
        int yofs = 0;
        int xofs = 0;
        int xofs_flg = 0;
        string party_lv_str;
        int hp_now;
        int max_hp;
        int sp_now;
        int sp_max;
        int status_up;
        int gage_pau;
        int eff_pad;
        int dv;
        int sv;

        // 表示データ取得
        if (mode == 0xA) select_chr_num = party_idx;
        else if (mode == 7) select_chr_num = app.scr_hensu[269 + party_idx];
        else if (mode == 1 || mode == 0xC) select_chr_num = app.scr_hensu[1050 + app.btl_chr_area[party_idx]]; // 戦闘パーティーステータス
        else select_chr_num = app.scr_hensu[1050 + party_idx];

        // cur_party_num keeps the character number for the portrait calls; row_idx is the
        // formation row, -1 when not placed.
        int cur_party_num = select_chr_num;

        int row_idx = tairetu_idx_get(app, select_chr_num);
        int rgb = 0;

        // An empty slot (negative character) draws nothing.
        if (select_chr_num >= 0)
        {
            if (mode == 0xA)
            {
                // Save preview reads the slot under app.menu_csr, with a = app.save_item_chr_idx
                // as the column of each stored field.
                int slip_idx = app.menu_csr;
                a = app.save_item_chr_idx;
                hp_now = sint_get2(app, app.sav_tmp_dat[slip_idx], 24 + a, 89 + a);
                sp_now = app.sav_tmp_dat[slip_idx][32 + a];
                max_hp = sint_get2(app, app.sav_tmp_dat[slip_idx], 48 + a, 97 + a);
                sp_max = app.sav_tmp_dat[slip_idx][56 + a];
                row_idx = sav_tairetu_idx_get(app, select_chr_num, slip_idx);
                // A front member's HP and max HP include the member stored three places behind,
                // when that place is not -1.
                if (row_idx < 3 && app.sav_tmp_dat[slip_idx][113 + row_idx + 3] != -1)
                {
                    hp_now += sint_get2(app, app.sav_tmp_dat[slip_idx], 24 + a + 3, 89 + a + 3);
                    max_hp += sint_get2(app, app.sav_tmp_dat[slip_idx], 48 + a + 3, 97 + a + 3);
                }
                status_up = app.sav_tmp_dat[slip_idx][40 + a];
                gage_pau = app.sav_tmp_dat[slip_idx][16 + a] + 1;
                eff_pad = 806 + select_chr_num * 6;
                dv = app.sav_tmp_dat[slip_idx][105 + a];
                sv = 100;
                v2 = app.sav_tmp_dat[slip_idx][64 + a];
                // xofs_flg marks a front member that has a partner behind; the lone-front layouts
                // below require it to be zero.
                if (app.sav_tmp_dat[slip_idx][113 + row_idx + 3] != -1) xofs_flg = 1;
            }
            else if (mode != 1 && mode != 0xC && !app.battle_flg)
            {
                // Field values: HP and max HP again add the partner behind a front member, so the
                // gauge shows the pair together.
                hp_now = sint_get2(app, app.scr_hensu, (394 + select_chr_num), (1115 + select_chr_num));
                sp_now = app.scr_hensu[410 + select_chr_num];
                max_hp = chr_para_get(app, select_chr_num, 8);
                // SP max is the sum of three per-character entries.
                sp_max = app.scr_hensu[418 + select_chr_num] + app.scr_hensu[554 + select_chr_num] + app.scr_hensu[730 + select_chr_num];
                if (row_idx < 3 && app.scr_hensu[1050 + row_idx + 3] != -1)
                {
                    hp_now += sint_get2(app, app.scr_hensu, (394 + app.scr_hensu[1050 + row_idx + 3]), (1115 + app.scr_hensu[1050 + row_idx + 3]));
                    max_hp += chr_para_get(app, app.scr_hensu[1050 + row_idx + 3], 8);
                }

                status_up = app.scr_hensu[1040 + select_chr_num];
                ypos = 738 + select_chr_num;
                gage_pau = app.scr_hensu[ypos] + 1;
                eff_pad = 806 + select_chr_num * 6;
                dv = app.scr_hensu[800 + select_chr_num];
                sv = 100;
                if (row_idx < 3 && app.scr_hensu[1050 + row_idx + 3] != -1) xofs_flg = 1;
            }
            else
            {
                // Battle values come from the btl_chr arrays by party_idx; a back member shows the
                // status bits of the character returned by btl_area_chr_get for row_idx - 3.
                hp_now = btl_chr_hpw_get(app, party_idx);
                sp_now = app.btl_chr_sp_write[party_idx];
                max_hp = btl_chr_hpmax_get(app, party_idx);
                sp_max = app.btl_chr_sp_max[party_idx];

                status_up = app.btl_chr_stat[party_idx];
                if (row_idx >= 3) status_up = app.btl_chr_stat[btl_area_chr_get(app, row_idx - 3)];

                ypos = 738 + select_chr_num;
                gage_pau = app.scr_hensu[ypos] + 1;
                dv = app.btl_chr_bp_write[party_idx];
                sv = 100;
                if (row_idx < 3 && app.scr_hensu[1050 + row_idx + 3] != -1) xofs_flg = 1;
            }

            if (mode == 0xA)
            {
                party_lv_str = app.sav_tmp_dat_name[app.menu_csr][a];
            }
            else party_lv_str = get_chr_name(app, select_chr_num);

            // アイテム使用時
            if (mode == 6 && (app.mnuFlg & 0x80) != 0)
            {
                // The item view is used only for item effect types in the listed range or values;
                // others fall through to the normal menu panel.
                if (item_dat_tbl[(int)app.use_item_num][2] >= KEY_DIR_17 && item_dat_tbl[(int)app.use_item_num][2] < KEY_DIR_24 || item_dat_tbl[(int)app.use_item_num][2] == 0x4A || item_dat_tbl[(int)app.use_item_num][2] == 0x4B || item_dat_tbl[(int)app.use_item_num][2] == KEY_DIR_23 || item_dat_tbl[(int)app.use_item_num][2] == 0x47)
                {
                    // Lone front members get portrait style 6 dimmed by a 0x66000000 overlay;
                    // others get the half-height layout, moved right and down for the back row.
                    if (row_idx != -1 && row_idx < 3 && !(xofs_flg != 0))
                    {
                        menu_bup_draw_sub(app, x, y, cur_party_num, 6, 0, a, 0, -1, 0, 0);
                        fillRectRGB(x, y, 0x100, 0x60, 0x66000000, 0, 1);
                    }
                    else
                    {
                        if (row_idx < 3)
                        {
                            menu_bup_draw_sub(app, x, y, cur_party_num, 0, 0, a, 0, -1, 0, 0);
                            draw_ptn(app, 347, x, y + KEY_DIR_MENU);
                            draw_ptn_sub(app, 347, x, y + KEY_DIR_MENU, 0xE9, 100, 0);
                        }
                        else
                        {
                            if (cur_party_num >= 6)
                                menu_bup_draw_sub(app, x + KEY_DIR_SC_DN + KEY_DIR_SHARP, y + KEY_DIR_MOVE, cur_party_num, 0, 0, a, 0, -1, 0, 1);
                            else menu_bup_draw_sub(app, x + KEY_DIR_SC_DN, y + KEY_DIR_MOVE, cur_party_num, 0, 0, a, 0, -1, 0, 0);
                            xofs = 6;
                            yofs = KEY_DIR_MOVE;
                        }
                        fillRectRGB(x, y + yofs, 0x100, KEY_DIR_MENU, 0x66000000, 0, 1);
                    }
                    __setColor(app, 0xFFFFFF);
                    setShadowColor(app, 0);
                    setFont(0, KEY_DIR_6);
                    // Most item types show the four stats 2 to 5 of get_stat in a two-by-two grid;
                    // the four types excluded here show an HP gauge instead.
                    if (item_dat_tbl[(int)app.use_item_num][2] != KEY_DIR_17 && item_dat_tbl[(int)app.use_item_num][2] != KEY_DIR_18 && item_dat_tbl[(int)app.use_item_num][2] != 0x4B && item_dat_tbl[(int)app.use_item_num][2] != 0x47)
                    {
                        if (japan)
                        {
                            drawString_sub(app, "ＳＴＲ", x + 0xAC - KEY_DIR_SC_DN - 0x61, y + 2 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 2, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10 - 0x61, y + 2 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                            drawString_sub(app, "ＶＩＴ", x + 0xAC - KEY_DIR_SC_DN, y + 2 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 3, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10, y + 2 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                            drawString_sub(app, "ＩＮＴ", x + 0xAC - KEY_DIR_SC_DN - 0x61, y + KEY_DIR_6 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 4, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10 - 0x61, y + 2 + KEY_DIR_6 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                            drawString_sub(app, "ＳＰＤ", x + 0xAC - KEY_DIR_SC_DN, y + 2 + KEY_DIR_6 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 5, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10, y + 2 + KEY_DIR_6 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                        }
                        else
                        {
                            drawString_sub(app, "STR", x + 0xAC - KEY_DIR_SC_DN - 0x61, y + 2 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 2, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10 - 0x61, y + 2 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                            drawString_sub(app, "VIT", x + 0xAC - KEY_DIR_SC_DN, y + 2 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 3, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10, y + 2 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                            drawString_sub(app, "INT", x + 0xAC - KEY_DIR_SC_DN - 0x61, y + KEY_DIR_6 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 4, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10 - 0x61, y + 2 + KEY_DIR_6 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                            drawString_sub(app, "SPD", x + 0xAC - KEY_DIR_SC_DN, y + 2 + KEY_DIR_6 + yofs, 8, 0x0E);
                            num = get_stat(app, select_chr_num, 5, 2);
                            draw_kazu_str_sub(app, num, 1, x + 0xAC + 0x4E - 10, y + 2 + KEY_DIR_6 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                        }
                    }
                    else
                    {
                        // This recomputes HP and max HP for the character alone, without the
                        // partner added above.
                        hp_now = sint_get2(app, app.scr_hensu, (394 + select_chr_num), (1115 + select_chr_num));
                        max_hp = chr_para_get(app, select_chr_num, 8);
                        draw_ptn(app, 178, x + KEY_ALL_WORK_IDX + xofs, y + KEY_DIR_18 - KEY_DIR_10 + yofs);
                        stat_gage_draw(app, hp_now, max_hp, x + 0x85 + xofs, y + KEY_DIR_ALL - KEY_DIR_10 + yofs, 0);
                        __setColor(app, 0xFFDE00);
                        if (japan)
                        {
                            drawString_sub(app, "Ｈ", x + 0x7F + xofs, y + KEY_DIR_19 - KEY_DIR_10 + yofs, 8);
                            drawString_sub(app, "Ｐ", x + 0x7F + 0x0E + xofs, y + KEY_DIR_19 - KEY_DIR_10 + yofs, 8);
                        }
                        else
                        {
                            drawString_sub(app, "H", x + 0x7F + xofs, y + KEY_DIR_19 - KEY_DIR_10 + yofs, 8);
                            drawString_sub(app, "P", x + 0x7F + 0x0E + xofs, y + KEY_DIR_19 - KEY_DIR_10 + yofs, 8);
                        }
                        // HP text is grey at 0 or below and red when below a fifth of max by
                        // integer division: with max 99 the limit is 19, so 18 is red and 19
                        // white.
                        rgb = 0xFFFFFF;
                        if (hp_now <= 0) rgb = 0x949494;
                        else if (max_hp / 5 > hp_now) rgb = 0xFF0000;
                        // The number printed is get_stat index 0, while its colour comes from the
                        // current HP worked out just before.
                        max_hp = get_stat(app, select_chr_num, 0, 2);
                        __setColor(app, rgb);
                        draw_kazu_str_sub(app, max_hp, 1, x + 0xDA + xofs, y + KEY_DIR_19 - KEY_DIR_10 + yofs, 1, 8, KEY_DIR_SC_DN, 0);
                        if (rgb != 0x949494) rgb = 0xFFFFFF;
                    }
                    setFont(0, KEY_DIR_10);
                    return;
                }
            }
            // Menu panels: every mode except the battle modes 1 and 0xC and the list modes 7 and
            // 8.
            if (mode != 1 && mode != 0xC && mode != 7 && mode != 8)
            {
                int slip = 0;
                a = 0;
                // a becomes the portrait highlight argument: 2 when highlighted, else 0.
                if (act_flg != 0) a = 2;
                // Only the save preview passes its stored value as v2; every other mode passes -1.
                if (mode != 0xA) v2 = -1;
                // Three layouts: a lone front member uses portrait style 6 and lifts the HP row by
                // 15; a paired front member uses style 0 with strip 347; a back member is drawn
                // shifted right and down. row_idx -1 takes the paired-front layout.
                if (row_idx != -1 && row_idx < 3 && !(xofs_flg != 0))
                {
                    menu_bup_draw_sub(app, x, y, cur_party_num, 6, 0, a, 0, v2, 0, 0);
                    // Marker KEY_DIR_20 is drawn on the character stored in scr_hensu[1058],
                    // except in the save preview.
                    if (mode != 0xA && app.scr_hensu[1058] == select_chr_num)
                        draw_ptn_sub(app, KEY_DIR_20, x, y, 75, 75, 0);
                    slip = 15;
                    xofs = 7;
                    yofs = KEY_DIR_ANA_ALL4;
                }
                else if (row_idx < 3)
                {
                    menu_bup_draw_sub(app, x, y, cur_party_num, 0, 0, a, 0, v2, 0, 0);
                    draw_ptn(app, 347, x, y + KEY_DIR_MENU);
                    if (mode != 0xA && app.scr_hensu[1058] == select_chr_num)
                        draw_ptn_sub(app, KEY_DIR_20, x, y, 75, 75, 0);
                }
                else
                {
                    // Characters numbered 6 or higher are drawn a further KEY_DIR_SHARP to the
                    // right and with a last argument of 1.
                    if (cur_party_num >= 6)
                        menu_bup_draw_sub(app, x + KEY_DIR_SC_DN + KEY_DIR_SHARP, y + KEY_DIR_MOVE, cur_party_num, 0, 0, a, 0, v2, 0, 1);
                    else menu_bup_draw_sub(app, x + KEY_DIR_SC_DN, y + KEY_DIR_MOVE, cur_party_num, 0, 0, a, 0, v2, 0, 0);
                    if (mode != 0xA && app.scr_hensu[1058] == select_chr_num)
                        draw_ptn_sub(app, KEY_DIR_20, x + KEY_DIR_SC_DN, y + KEY_DIR_MOVE, 75, 75, 0);
                    xofs = KEY_DIR_SC_DN;
                    yofs = 0x3C;
                }
                setFont(0, KEY_DIR_8);
                setShadowColor(app, 0);
                // HP is shown only for front rows; the second gauge (dv out of 100, style 2) is
                // drawn for every row, moved by xofs and yofs.
                if (row_idx < 3)
                {
                    draw_ptn(app, 178, x + KEY_ALL_WORK_IDX, y + KEY_DIR_18 - slip);
                    stat_gage_draw(app, hp_now, max_hp, x + 0x85, y + KEY_DIR_ALL - slip, 0);
                }
                stat_gage_draw(app, dv, sv, x + 0x75 + xofs, y + 9 + yofs, 2);
                __setColor(app, 0xFFDE00);
                if (row_idx < 3)
                {
                    if (japan)
                    {
                        drawString_sub(app, "Ｈ", x + 0x7F, y + KEY_DIR_19 - slip, 8);
                        drawString_sub(app, "Ｐ", x + 0x7F + 0x0E, y + KEY_DIR_19 - slip, 8);
                    }
                    else
                    {
                        drawString_sub(app, "H", x + 0x7F, y + KEY_DIR_19 - slip, 8);
                        drawString_sub(app, "P", x + 0x7F + 0x0E, y + KEY_DIR_19 - slip, 8);
                    }
                }
                rgb = 0xFFFFFF;
                if (row_idx < 3)
                {
                    if (hp_now <= 0) rgb = 0x949494;
                    else if (max_hp / 5 > hp_now) rgb = 0xFF0000;
                    __setColor(app, rgb);
                    draw_kazu_str_sub(app, hp_now, 1, x + 0xDA, y + KEY_DIR_19 - slip, 1, 8, KEY_DIR_SC_DN, 0);
                    if (rgb != 0x949494) rgb = 0xFFFFFF;
                }

                // 状態異常ステータス表示
                ypos = 0;
                // Icons fill a grid four wide at a 22 pixel step and 66 percent size: the fifth
                // icon found (ypos 4) goes to x - 1, y + 21.
                size = stat_darw_list.Length;
                for (a = 0; a < size; a++)
                {
                    if ((status_up & (int)stat_darw_list[a]) != 0)
                    {
                        draw_ptn_sub(app, (int)stat_darw_icon_tbl[a], x - 1 + ypos % 4 * 22, y - 1 + ypos / 4 * 22, 66, 66, 0);
                        ypos++;
                    }
                }
                setFont(0, KEY_DIR_10);
                return;
            }
            if (mode != 7)
            {
                // Members with battle flag 0x80000 get no battle panel at all; flag2 0x200000
                // shows them at zero HP.
                if ((app.btl_chr_flg[party_idx] & 0x80000) == 0)
                {
                    int hMin = 0;
                    size = 0;
                    if (act_flg != 0) size = 2;
                    int hx = x;
                    int hy = y;
                    if ((app.btl_chr_flg2[party_idx] & 0x200000) != 0) hp_now = 0;
                    int hMax = 0;
                    int vDiff = 0;
                    // v, hMin, xofs and yofs follow the same three layouts as the menu panel; hMax
                    // and vDiff move characters numbered 6 or higher.
                    if (row_idx != -1 && row_idx < 3 && !(xofs_flg != 0))
                    {
                        v = 6;
                        hMin = 15;
                        xofs = 7;
                        yofs = KEY_DIR_ANA_ALL4;
                    }
                    else
                    {
                        v = 0;
                        if (row_idx >= 3)
                        {
                            hx = x + KEY_DIR_SC_DN;
                            hy = y + KEY_DIR_MOVE;
                            if (cur_party_num >= 6)
                            {
                                hMax = 1;
                                vDiff = KEY_DIR_SHARP;
                            }
                            xofs = KEY_DIR_SC_DN;
                            yofs = 0x3C;
                        }
                    }
                    if (mode == 1)
                    {
                        // The battle backing uses alpha 0xA00, the same 2560 computed in
                        // party_stat_draw, and only front rows get it.
                        if (row_idx < 3)
                            draw_ptn_sub2(app, 127, x, y, 0xA00, 127, 0, 0x64, 0x64, 0, 0, 0, 0, 0, 0);
                        if (tairetu_num_get(app) > 3)
                        {
                            draw_ptn_sub(app, 322, x + 0x60, y, 100, 100, 0);
                            draw_ptn_sub(app, 323, x, y + KEY_DIR_MOVE, 100, 100, 0);
                        }
                        if (v == 0 && row_idx < 3) draw_ptn(app, 347, x, y + KEY_DIR_MENU);

                        // 戦闘可能
                        if (hp_now > 0)
                        {
                            int btlpha = 0;
                            // Portrait state: 1 when the member heads the action queue during
                            // phase 4, phase 0x20 or a combo; 3 once the battle has ended; 2 at
                            // low HP or when any status in mask 0xBF00 is set.
                            if ((app.btl_pha == 4 || app.btl_pha == 0x20 || app.bcombo_ply_flg) && app.btl_act_que_tbl[0] == party_idx) btlpha = 1;
                            else if (app.btl_end_flg) btlpha = 0x3;
                            else if (max_hp / 5 > hp_now || btl_stat_chk(app, party_idx, 0xBF00) != 0) btlpha = 2;
                            menu_bup_draw_sub(app, hx + vDiff, hy, cur_party_num, v, btlpha, size, 0, -2, 0, hMax);
                        }
                        // 戦闘不能
                        else
                        {
                            // A member at 0 HP or below is always drawn in state 2 with highlight
                            // argument 1.
                            menu_bup_draw_sub(app, hx + vDiff, hy, cur_party_num, v, 2, 1, 0, -2, 0, hMax);
                        }

                        if (row_idx < 3)
                        {
                            draw_ptn(app, 178, x + KEY_ALL_WORK_IDX, y + KEY_DIR_18 - hMin);
                            stat_gage_draw(app, hp_now, max_hp, x + 0x85, y + KEY_DIR_ALL - hMin, 0);
                        }
                        stat_gage_draw(app, dv, sv, x + 0x75 + xofs, y + 9 + yofs, 2);
                    }

                    // Mode 0xC only prints the HP letters and number, using the same grey and red
                    // limits as the menu panel.
                    if (mode == 0xC)
                    {
                        setFont(0, KEY_DIR_8);
                        __setColor(app, 0xFFDE00);
                        setShadowColor(app, 0);
                        if (row_idx < 3)
                        {
                            if (japan)
                            {
                                drawString_sub(app, "Ｈ", x + 0x7F, y + KEY_DIR_19 - hMin, 8);
                                drawString_sub(app, "Ｐ", x + 0x7F + 0x0E, y + KEY_DIR_19 - hMin, 8);
                            }
                            else
                            {
                                drawString_sub(app, "H", x + 0x7F, y + KEY_DIR_19 - hMin, 8);
                                drawString_sub(app, "P", x + 0x7F + 0x0E, y + KEY_DIR_19 - hMin, 8);
                            }
                        }
                        rgb = 0xFFFFFF;
                        if (row_idx < 3)
                        {
                            if (hp_now <= 0) rgb = 0x949494;
                            else if (max_hp / 5 > hp_now) rgb = 0xFF0000;
                            __setColor(app, rgb);
                            draw_kazu_str_sub(app, hp_now, 1, x + 0xDA, y + KEY_DIR_19 - hMin, 1, 8, KEY_DIR_SC_DN, 0);
                            if (rgb != 0x949494) rgb = 0xFFFFFF;
                        }
                        else if (hp_now <= 0) rgb = 0x949494;
                        setFont(0, KEY_DIR_10);
                    }

                    // 戦闘画面でステータス表示
                    if (mode == 1)
                    {
                        // Battle status icons use party_idx while scr_hensu[KEY_DIR_6] is below
                        // 0x5F; otherwise only members beyond the leader count get icons, taken
                        // from the character standing in their area.
                        if (app.scr_hensu[KEY_DIR_6] < 0x5F || party_idx >= leader_num_get(app))
                        {
                            if (app.scr_hensu[KEY_DIR_6] < 0x5F)
                                btl_stat_ptn_draw(app, party_idx, x, y, status_up);
                            else btl_stat_ptn_draw(app, btl_area_chr_get(app, row_idx - 3), x, y, status_up);
                        }
                    }
                }
            }
            else
            {
                // The compact entry shows portrait style 7 and icons four wide at a 25 pixel step
                // and 38 percent size.
                menu_bup_draw_sub(app, x, y, cur_party_num, 7, 0, 0, 0, -1, 0, 0);
                ypos = 0;
                size = stat_darw_list.Length;
                for (a = 0; a < size; a++)
                {
                    if ((status_up & (int)stat_darw_list[a]) != 0)
                    {
                        draw_ptn_sub(app, (int)stat_darw_icon_tbl[a], x - 1 + ypos % 4 * 25, y - 1 + ypos / 4 * 25, 38, 38, 0);
                        ypos++;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds the candidate list for equipment slot mode of character soubi_chr. A soubi_chr of -1
    /// accepts every character. The weapon slot stores inventory positions and is sorted; other
    /// slots store item numbers.
    /// </summary>
    private void soubi_list_set(GameLib app, int soubi_chr, int mode)
    {
        int i;
        int num;
        int wep_chr_flg = 0;
        // num is the item type mask for the slot, tested against column 0 of item_dat_tbl.
        num = item_type_tbl[soubi_type_tbl[mode]];
        app.have_item_list_max = 0;
        // When the character already wears something in this slot, the list opens with 0x270f
        // (9999), and wep_chr_flg tells the sort about it.
        if (app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1)
        {
            app.have_item_list[app.have_item_list_max++] = 0x270f;
            wep_chr_flg = 1;
        }
        if (mode == 0)
        {
            // Weapons are scanned over the owned entries scr_hensu[1700..] up to
            // get_now_wep_have_max; -1 is an empty place.
            for (i = 0; i < get_now_wep_have_max(app); i++)
            {
                if (app.scr_hensu[1700 + i] != -1)
                {
                    // The item number is the low byte plus 100: a stored 0x135 gives 0x35 + 100 =
                    // 153.
                    int item = (short)(app.scr_hensu[1700 + i] & 0xff) + 100;
                    if ((item_dat_tbl[item][0] & num) != 0)
                    {
                        // Column 3 holds one bit per character: soubi_chr 2 tests 1 << 2 = 4.
                        if (soubi_chr == -1 || (item_dat_tbl[item][3] & (1 << soubi_chr)) != 0)
                            app.have_item_list[app.have_item_list_max++] = (short)i;
                    }
                }
            }
            // The list and its count go to wep_sort_list; the opening 0x270f entry, when present,
            // is included in the count.
            wep_sort_list(app, app.have_item_list, wep_chr_flg, app.have_item_list_max);
            return;
        }
        // Other slots scan all 320 item numbers, owned when scr_flg[660 + i] is above zero; column
        // 0 bit 4 accepts the item for any character.
        for (i = 0; i < 320; i++)
        {
            if (app.scr_flg[660 + i] > 0 && (item_dat_tbl[i][0] & num) != 0 && (soubi_chr == -1 || (item_dat_tbl[i][3] & (1 << soubi_chr)) != 0 || (item_dat_tbl[i][0] & 4) != 0))
                app.have_item_list[app.have_item_list_max++] = (short)i;
        }
    }
    /// <summary>
    /// Like soubi_list_set, but the list always opens with 0x270f, is not sorted, and always
    /// requires the character bit. For slots 0 and 1, when something is equipped, a candidate must
    /// also share column 1 of item_dat_tbl with the row the equipped value selects.
    /// </summary>
    private void soubi_list_set_sub(GameLib app, int soubi_chr, int mode)
    {
        int i;
        int num = item_type_tbl[soubi_type_tbl[mode]];
        app.have_item_list_max = 0;
        // The opening entry is added even when the slot is empty.
        app.have_item_list[app.have_item_list_max++] = 0x270f;
        if (mode == 0)
        {
            for (i = 0; i < get_now_wep_have_max(app); i++)
            {
                if (app.scr_hensu[1700 + i] != -1)
                {
                    int item = (short)(app.scr_hensu[1700 + i] & 0xff) + 100;
                    // In this branch mode is 0, so the column 1 match applies whenever the slot
                    // holds a value of 0 or more.
                    if ((item_dat_tbl[item][0] & num) != 0 && (item_dat_tbl[item][3] & (1 << soubi_chr)) != 0 && (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[item][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]))
                        app.have_item_list[app.have_item_list_max++] = (short)i;
                }
            }
            return;
        }
        for (i = 0; i < 320; i++)
        {
            // For slots above 1 the column 1 condition is skipped and only type, ownership and
            // character bits decide.
            if (app.scr_flg[660 + i] > 0 && (item_dat_tbl[i][0] & num) != 0 && ((item_dat_tbl[i][3] & (1 << soubi_chr)) != 0 || (item_dat_tbl[i][0] & 4) != 0) && (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 || item_dat_tbl[i][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr]][1]))
                app.have_item_list[app.have_item_list_max++] = (short)i;
        }
    }
}
