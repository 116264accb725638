/*
 * Draws the world-map selection screen and the one- or two-viewport field view, and wraps
 * image-slot loading, moving, freeing and single-pattern drawing. world_point_draw picks a world
 * index from app state, then either draws the still map in three passes (markers, character and
 * marks, labels) plus a confirmation dialog, or slides two background images while
 * draw_world_anim_x is nonzero. v2_ctrl_draw walks the viewports from index scr_hensu[290] down to
 * 0, swapping each viewport's saved scroll state into the shared scr_* fields before drawing and
 * back out afterwards. scr_hensu[290] holds the highest viewport index and scr_hensu[0x123 + i]
 * the character viewport i follows. The image helpers keep app.img_type_tbl in step with
 * shared_data.all_img, and draw_ptn_sub only draws from slots marked 1 there.
 */
using UnityEngine;
public partial class gameSystem
{
    /// <summary>
    /// Runs once per frame; besides drawing, it registers touch regions through sys_key_req: key 14
    /// + x for map point x, keys 12 and 13 for the page arrows, and key 0x27 for the corner button.
    /// </summary>
    private void world_point_draw(GameLib app)
    {
        int x;
        int y;
        int mult;
        int go;
        int sp_now_world;
        // Acts as a busy flag: 1 while a script lock or message wait is active, which turns off
        // the selection highlight, the price marks and the whole lower UI block.
        int draw_index = 0;
        int now_world;
        // Reset every frame; set true again only when the page arrows are drawn.
        isDrawButtonMapPage = false;
        if (this.Scr_lock_chk(app) || (app.scr_msg_wait != 0))
        {
            draw_index = 1;
        }
        this.draw_menu_back(app);
        // zukan_jump_flg holds a world index plus one so that 0 means unset: zukan_jump_flg 3
        // shows world 2. This branch also comes first because genFlg is reused as a circle radius
        // further down while zukan_jump_flg is set.
        if (app.zukan_jump_flg != 0)
        {
            now_world = app.zukan_jump_flg - 1;
        }
        else if (app.itemIdxKeepFlag)
        {
            now_world = app.genFlgKeep;
        }
        else
        {
            now_world = app.genFlg;
        }
        // Zero means the map is still; a positive or negative value means a page slide is running,
        // and then only the two background images are drawn.
        if (app.draw_world_anim_x == 0)
        {
            this.SprReqSub(this.shared_data.all_img[1], -88, -38, -1, -1, -1, -1, 0, 0, 0x6f, 0x6f, 0, -1, 0, 100, 100);
            if ((now_world == 1) && (app.scr_hensu[0x16] <= 15))
            {
                this.draw_ptn(app, 0x229, 0x224, 0x153);
            }
            // World objects go after the background and before the point markers, so markers stay
            // on top of them.
            this.world_obj_draw(app, now_world);
            if ((now_world == 2) && (app.scr_hensu[0x15] < 0x74))
            {
                this.SprReqSub(this.shared_data.all_img[0x1c], -70, 0, -1, -1, -1, -1, 0, 0, 120, 120, 0, -1, 0, 100, 100);
            }
            else if ((now_world == 1) && (app.scr_flg[0x70] == 0))
            {
                this.SprReqSub(this.shared_data.all_img[0x2b], 370, 0, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            }
            go = 0;
            int max2 = this.world_point_tbl2[now_world].Length;
            // First pass: the first have_item_list_max2 entries of shop_item_list are the point
            // ids shown on this world, and x is both the list position and the offset of the
            // point's key id from 14.
            for (x = 0; x < app.have_item_list_max2; x++)
            {
                // Despite the names, y gets the horizontal coordinate (flag 0) and sp_now_world
                // the vertical one (flag 1), as their pairing with pattern width and height below
                // shows.
                y = this.world_point_get(app, now_world, app.shop_item_list[x], 0);
                sp_now_world = this.world_point_get(app, now_world, app.shop_item_list[x], 1);
                mult = 100;
                // Only the selected point is tinted: mult stays 100 unless all six conditions
                // hold, in which case icade_col_par_get(0) supplies the colour percentage.
                if (((app.selUse == x) && (app.sys_save[0x1f] != 0)) && (((draw_index == 0) && (app.zukan_jump_flg == 0)) && ((app.scr_flg[0x85] == 0x63) && (app.scr_flg[0xbe] == 0))))
                {
                    mult = this.icade_col_par_get(0);
                }
                if (this.world_point_tbl2[now_world][app.shop_item_list[x]][2] >= 0)
                {
                    int img;
                    int sp_draw_index = 0;
                    int r2 = 0;
                    img = this.world_point_tbl2[now_world][app.shop_item_list[x]][2];
                    if (img >= 0)
                    {
                        // Subtracting half the pattern's width and height centres the marker on
                        // the point's coordinates.
                        this.draw_ptn_sub2(app, 0x12d, y - (this.get_ptn_width(app, 0x12d) / 2), sp_now_world - (this.get_ptn_height(app, 0x12d) / 2), 100, 100, 0, 100, mult, 0, 0, 0, 0, 0, 0);
                        // Touch regions are skipped while the dialog is open, while menu bit 0x10
                        // is set, or while busy, so a point cannot be picked under an overlay.
                        if (((app.map_ask_flg == 0) && ((app.mnuFlg & 0x10) == 0)) && (!this.Scr_lock_chk(app) && (app.scr_msg_wait == 0)))
                        {
                            this.sys_key_req(14 + x, y - (this.get_ptn_width(app, 0x12d) / 2), sp_now_world - (this.get_ptn_height(app, 0x12d) / 2), this.get_ptn_width(app, 0x12d), this.get_ptn_height(app, 0x12d), 1, 1);
                        }
                    }
                }
            }
            // Second pass, drawn after every marker so the character and marks never sit under a
            // neighbouring marker; the whole pass is skipped while scr_flg[190] (the same flag as
            // 0xbe) is set.
            for (x = 0; x < app.have_item_list_max2; x++)
            {
                y = this.world_point_get(app, now_world, app.shop_item_list[x], 0);
                sp_now_world = this.world_point_get(app, now_world, app.shop_item_list[x], 1);
                mult = 100;
                if (((app.selUse == x) && (app.sys_save[0x1f] != 0)) && (((draw_index == 0) && (app.zukan_jump_flg == 0)) && ((app.scr_flg[0x85] == 0x63) && (app.scr_flg[0xbe] == 0))))
                {
                    mult = this.icade_col_par_get(0);
                }
                if ((this.world_point_tbl2[now_world][app.shop_item_list[x]][2] >= 0) && (app.scr_flg[190] == 0))
                {
                    int img;
                    int sp_draw_index = 0;
                    int r2 = 0;
                    img = this.world_point_tbl2[now_world][app.shop_item_list[x]][2];
                    if (img >= 0)
                    {
                        // The character is drawn only at the point whose world_map_data_tbl row,
                        // taken from column 8, matches scr_hensu[0x43f].
                        if (app.scr_hensu[0x43f] == this.world_map_data_tbl[this.world_point_tbl2[now_world][app.shop_item_list[x]][8], 0])
                        {
                            // These two settings apply only to this one character draw and are
                            // reset just after it, otherwise later draw_ptn calls would be scaled
                            // or mirrored too; trans_mode 4 makes draw_ptn_sub set
                            // sprite_hanten_flg.
                            this.chr_draw_scale_half_flg = 2;
                            app.trans_mode = 0;
                            if (app.world_mov_muki == 0)
                            {
                                app.trans_mode = 4;
                            }
                            if (app.world_mov_time != 0)
                            {
                                // Linear movement offset: with world_mov_x2 - world_mov_x = 240
                                // and world_mov_time = 90, the offset is 240 * 30 / 120 = 60; at
                                // time 0 both offsets stay 0.
                                sp_draw_index = ((app.world_mov_x2 - app.world_mov_x) * (120 - app.world_mov_time)) / 120;
                                r2 = ((app.world_mov_y2 - app.world_mov_y) * (120 - app.world_mov_time)) / 120;
                            }
                            // The pattern set starts at 2 + scr_hensu[0x422], and the first
                            // matching override wins: set 2 with scr_flg[0x4a] clear becomes 12
                            // even when the equipment check would have given 11, and set 10 is
                            // never replaced by 11 or 6.
                            go = 2 + app.scr_hensu[0x422];
                            if ((go == 2) && (app.scr_flg[0x4a] == 0))
                            {
                                go = 12;
                            }
                            else if ((go == 3) && (app.scr_flg[0x54] == 0))
                            {
                                go = 13;
                            }
                            else if (this.all_chr_soubi_chk(app, 0xe0, 0) != 0)
                            {
                                if (go != 10)
                                {
                                    go = 11;
                                }
                            }
                            else if ((this.all_chr_soubi_chk(app, 0xe1, 0) != 0) && (go != 10))
                            {
                                go = 6;
                            }
                            // The character's top-left sits 0x10 right and 0x19 below the marker's
                            // top-left plus the movement offset, and the animation frame cycles
                            // through sysTim % 0x18, which is 24 steps.
                            this.gchr_draw_chr(app, 0, (((y - (this.get_ptn_width(app, 0x12d) / 2)) + 0x10) + sp_draw_index), (((sp_now_world - (this.get_ptn_height(app, 0x12d) / 2)) + 0x19) + r2), (short)this.chr_pat_get(app, go, app.world_mov_muki, app.sysTim % 0x18), 100, mult, 0, 0);
                            this.chr_draw_scale_half_flg = 0;
                            app.trans_mode = 0;
                        }
                        // A nonzero price entry for point x adds mark 0x11a beside it, but not
                        // while busy or during a zukan jump.
                        if ((app.shop_price_list[x] != 0) && ((draw_index == 0) && (app.zukan_jump_flg == 0)))
                        {
                            this.draw_ptn(app, 0x11a, y - 0x15, sp_now_world + 12);
                        }
                    }
                }
            }
            // scr_hensu[0x103] is -1 when unset; otherwise its row in world_map_data_tbl gives
            // both the world (column 0, converted through get_now_world_sub) and the point (column
            // 4) where pattern 0x11c is drawn, if world_point_draw_chk allows it.
            if (((app.scr_hensu[0x103] != -1) && (now_world == this.get_now_world_sub(app, this.world_map_data_tbl[app.scr_hensu[0x103], 0]))) && ((draw_index == 0) && (app.scr_flg[190] == 0)))
            {
                y = this.world_point_get(app, now_world, this.world_map_data_tbl[app.scr_hensu[0x103], 4], 0);
                sp_now_world = this.world_point_get(app, now_world, this.world_map_data_tbl[app.scr_hensu[0x103], 4], 1);
                if (this.world_point_draw_chk(app, now_world, this.world_map_data_tbl[app.scr_hensu[0x103], 4], -1) != 0)
                {
                    this.draw_ptn(app, 0x11c, y - 0x48, sp_now_world + 0x34);
                }
            }
            this.setFont(0, 20);
            this.setHutiColor(app, 0);
            // Third pass: labels go last so text is above markers and the character; the selected
            // point's label turns yellow under nearly the same conditions as the highlight.
            for (x = 0; x < app.have_item_list_max2; x++)
            {
                y = this.world_point_get(app, now_world, app.shop_item_list[x], 0);
                sp_now_world = this.world_point_get(app, now_world, app.shop_item_list[x], 1);
                this.__setColor(app, 0xffffff);
                if ((((app.selUse == x) && (draw_index == 0)) && ((app.zukan_jump_flg == 0) && (app.scr_flg[0x85] == 0x63))) && (app.scr_flg[190] == 0))
                {
                    this.__setColor(app, 0xffff00);
                }
                // japan chooses between two parallel string tables, both indexed by column 8 of
                // the point's row.
                if (japan)
                {
                    this.drawString_sub(app, mini_map_str[this.world_point_tbl2[now_world][app.shop_item_list[x]][8]], y, sp_now_world + 30, 7);
                }
                else
                {
                    this.drawString_sub(app, e_mini_map_str[this.world_point_tbl2[now_world][app.shop_item_list[x]][8]], y, sp_now_world + 30, 7);
                }
            }
        }
        else if (app.draw_world_anim_x > 0)
        {
            // The images move 0x71 px per step: with draw_world_anim_x = 5, image 1 is at -80 +
            // 1136 - 565 = 491 and image 2 at -80 - 565 = -645; at 10, image 2 sits at -80 and
            // image 1 is off the right edge at 1056.
            this.SprReqSub(this.shared_data.all_img[1], -80 + (0x470 - (0x71 * (10 - app.draw_world_anim_x))), -38, -1, -1, -1, -1, 0, 0, 0x6f, 0x6f, 0, -1, 0, 100, 100);
            this.SprReqSub(this.shared_data.all_img[2], -80 - (0x71 * (10 - app.draw_world_anim_x)), -38, -1, -1, -1, -1, 0, 0, 0x6f, 0x6f, 0, -1, 0, 100, 100);
        }
        else if (app.draw_world_anim_x < 0)
        {
            // Mirror of the branch above, sliding the other way: at -10 image 1 is at -1216 and
            // image 2 at -80; at -5 they are at -651 and 485.
            this.SprReqSub(this.shared_data.all_img[1], -80 - (0x470 - (0x71 * (app.draw_world_anim_x + 10))), -38, -1, -1, -1, -1, 0, 0, 0x6f, 0x6f, 0, -1, 0, 100, 100);
            this.SprReqSub(this.shared_data.all_img[2], -80 + (0x71 * (app.draw_world_anim_x + 10)), -38, -1, -1, -1, -1, 0, 0, 0x6f, 0x6f, 0, -1, 0, 100, 100);
        }
        this.setFont(0, 0x18);
        // All remaining UI (buttons, title, dialog, circle) is drawn only when not busy.
        if (draw_index == 0)
        {
            y = app.mini_scr_x;
            sp_now_world = 0;
            // The corner button and page arrows show only with no dialog, no world jump, no zukan
            // jump and no movement running.
            if ((((app.map_ask_flg == 0) && (app.world_jump_flg == 0)) && (app.zukan_jump_flg == 0)) && (app.world_mov_time == 0))
            {
                // Drawn at 75 percent, so the hit region below scales the pattern's width and
                // height by 75 / 100 to match.
                this.draw_ptn_sub(app, 0x1ac, 0x359 + this.screen_ofx, -this.screen_ofy, 0x4b, 0x4b, 0);
                if ((app.draw_world_anim_x == 0) && ((app.mnuFlg & 0x10) == 0))
                {
                    this.sys_key_req(0x27, 0x359 + this.screen_ofx, -this.screen_ofy, (this.get_ptn_width(app, 0x1ac) * 0x4b) / 100, (this.get_ptn_height(app, 0x1ac) * 0x4b) / 100, 1, 1);
                }
                if ((app.draw_world_max > 1) && ((app.mnuFlg & 0x10) == 0))
                {
                    // (sysTim / 4) % 4 gives an offset from 0 to 3 that changes every 4 ticks,
                    // moving the left arrow left and the right arrow right, while their 50 x 60
                    // hit regions stay fixed.
                    this.draw_ptn_sub2(app, 0x109, (10 - ((app.sysTim / 4) % 4)) - this.screen_ofx, 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    this.sys_key_req(12, 10 - this.screen_ofx, 290, 50, 60, 1, 2);
                    this.draw_ptn_sub2(app, 0x10a, (900 + ((app.sysTim / 4) % 4)) + this.screen_ofx, 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    this.sys_key_req(13, 0x37f + this.screen_ofx, 290, 50, 60, 1, 2);
                    isDrawButtonMapPage = true;
                }
            }
            this.window_draw(app, 280, 5, 400, 51, 1024, 0, 100);
            this.__setColor(app, 0xffffff);
            if (japan)
            {
                this.drawString_sub(app, world_map_name[now_world], 480, 18, 9);
            }
            else
            {
                this.drawString_sub(app, e_world_map_name[now_world], 480, 18, 9);
            }
            this.setFont(0, 0x18);
            // Confirmation dialog: the screen is dimmed with a half-transparent black fill, msg[0]
            // is the point name, and the point's row decides the form: column 0 not -1 gives the
            // fixed question from table 0x29, column 2 equal to 2 gives two sub-destinations, and
            // anything else gives three.
            if (app.map_ask_flg == 1)
            {
                string[] msg = new string[2];
                this.fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                if (japan)
                {
                    msg[0] = mini_map_str[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][8]];
                }
                else
                {
                    msg[0] = e_mini_map_str[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][8]];
                }
                if (this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][0] != -1)
                {
                    if (japan)
                    {
                        msg[1] = this.menu_sel_str_tbl[0x29][1];
                        // The last argument is -1 while dialogFlg is set and 14 otherwise.
                        this.sel_window_draw(app, 8, 0xcd, msg, this.menu_sel_ans_str_tbl[0x29], 1, app.selAsk, (app.dialogFlg != 0) ? -1 : 14, 0);
                    }
                    else
                    {
                        msg[1] = this.e_menu_sel_str_tbl[0x29][1];
                        this.sel_window_draw(app, 8, 0xcd, msg, this.e_menu_sel_ans_str_tbl[0x29], 1, app.selAsk, (app.dialogFlg != 0) ? -1 : 14, 0);
                    }
                }
                else if (this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][2] == 2)
                {
                    // Choices stay as placeholders unless world_point_draw_chk allows choice x;
                    // sub-destination x is entry column 1 + x of mini_map_str2 and
                    // world_point_tbl_sub, and only the array of the current language is filled.
                    string[] ask_str = new string[] { "？？？？", "？？？？" };
                    string[] e_ask_str = new string[] { "???", "???" };
                    int[] col = new int[2];
                    if (japan)
                    {
                        msg[1] = this.menu_sel_str_tbl[0x2a][1];
                    }
                    else
                    {
                        msg[1] = this.e_menu_sel_str_tbl[0x2a][1];
                    }
                    for (x = 0; x < 2; x++)
                    {
                        if (this.world_point_draw_chk(app, now_world, app.shop_item_list[app.selUse], x) != 0)
                        {
                            if (japan)
                            {
                                ask_str[x] = mini_map_str2[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][1] + x];
                            }
                            else
                            {
                                e_ask_str[x] = e_mini_map_str2[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][1] + x];
                            }
                            // A choice gets a mark when the point has a price and the scr_hensu
                            // entry at 0xfa5 plus the sub-destination's column 8 is still 0.
                            if (((app.shop_price_list[app.selUse] != 0) && (draw_index == 0)) && (app.scr_hensu[0xfa5 + this.world_point_tbl_sub[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][1] + x][8]] == 0))
                            {
                                col[x] = 1;
                            }
                        }
                    }
                    if (japan)
                    {
                        this.sel_window_draw(app, 8, 0xcd, msg, ask_str, 2, app.selAsk, (app.dialogFlg != 0) ? -1 : 14, 0);
                    }
                    else
                    {
                        this.sel_window_draw(app, 8, 0xcd, msg, e_ask_str, 2, app.selAsk, (app.dialogFlg != 0) ? -1 : 14, 0);
                    }
                    for (x = 0; x < 2; x++)
                    {
                        if (col[x] != 0)
                        {
                            // Mark x-positions for two choices: 0x87 + 0x9b - 0x15 = 269 for the
                            // first and 649 for the second, both at y 0x191 (401).
                            this.draw_ptn(app, 0x11a, ((0x87 + (x * 380)) + 0x9b) - 0x15, 0x191);
                        }
                    }
                }
                else
                {
                    string[] ask_str2 = new string[] { "？？？？", "？？？？", "？？？？" };
                    string[] e_ask_str2 = new string[] { "???", "???", "???" };
                    int[] col2 = new int[3];
                    if (japan)
                    {
                        msg[1] = this.menu_sel_str_tbl[0x2b][1];
                    }
                    else
                    {
                        msg[1] = this.e_menu_sel_str_tbl[0x2b][1];
                    }
                    for (x = 0; x < 3; x++)
                    {
                        if (this.world_point_draw_chk(app, now_world, app.shop_item_list[app.selUse], x) != 0)
                        {
                            if (japan)
                            {
                                ask_str2[x] = mini_map_str2[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][1] + x];
                            }
                            else
                            {
                                e_ask_str2[x] = e_mini_map_str2[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][1] + x];
                            }
                            if (((app.shop_price_list[app.selUse] != 0) && (draw_index == 0)) && (app.scr_hensu[0xfa5 + this.world_point_tbl_sub[this.world_point_tbl2[now_world][app.shop_item_list[app.selUse]][1] + x][8]] == 0))
                            {
                                col2[x] = 1;
                            }
                        }
                    }
                    if (japan)
                    {
                        this.sel_window_draw(app, 8, 0xcd, msg, ask_str2, 3, app.selAsk, (app.dialogFlg != 0) ? -1 : 14, 0);
                    }
                    else
                    {
                        this.sel_window_draw(app, 8, 0xcd, msg, e_ask_str2, 3, app.selAsk, (app.dialogFlg != 0) ? -1 : 14, 0);
                    }
                    for (x = 0; x < 3; x++)
                    {
                        if (col2[x] != 0)
                        {
                            // For three choices the marks land at 0x62 + 110 - 0x15 = 187, then
                            // 467 and 747.
                            this.draw_ptn(app, 0x11a, ((0x62 + (x * 280)) + 110) - 0x15, 0x191);
                        }
                    }
                }
            }
            // During a zukan jump a growing circle is drawn at the seisoku_point_tbl row given by
            // monster_dat_tbl[0][5], with genFlg as the radius: it rises by 2 per frame, and 30
            // becomes 32 and wraps to 0, so radii run 0 to 30 over 16 frames.
            if ((app.zukan_jump_flg != 0) && (app.monster_dat_tbl[0][5] != -1))
            {
                y = this.seisoku_point_tbl[app.monster_dat_tbl[0][5], 0];
                sp_now_world = this.seisoku_point_tbl[app.monster_dat_tbl[0][5], 1];
                this.shared_data.alpha_mode = 0;
                this.drawCircleHalf(app, app.genFlg, app.genFlg, y, sp_now_world, 0, 0xffffff, 0, 360);
                app.genFlg += 2;
                if (app.genFlg > 30)
                {
                    app.genFlg = 0;
                }
            }
        }
    }
    /// <summary>
    /// For each viewport it draws map layer 0, characters, layer 1 and speech balloons in that
    /// order, so layer 1 covers characters; then the minimap and, in two-view mode, a divider.
    /// </summary>
    private void v2_ctrl_draw(GameLib app)
    {
        // Highest index first, so viewport 0 is drawn last and is on top wherever the two overlap.
        int i = app.scr_hensu[290];
        while (i >= 0)
        {
            app.v2_scr_idx = i;
            app.v2_scr_chr = app.scr_hensu[0x123 + i];
            this.gctrl_v2_scr_push(app, i);
            int gpp;
            // The real width is kept so the narrowed width set for a stopped map can be restored
            // before the pop; without the restore it would carry over to the next viewport and
            // frame.
            int orgsizex = app.map_put_size_x;
            if (app.map_stop_err_flg != 0)
            {
                app.map_put_size_x = app.map_stop_err_sizex;
                app.scr_put_size_x = app.map_stop_err_sizex;
                app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
            }
            gpp = app.scr_x;
            // With a redraw requested, scr_tobi_flg 0 scrolls to the followed character, 2 is
            // cleared without scrolling this frame, and any other value does neither.
            if (app.map_rewrite_flg != 0)
            {
                if (app.scr_tobi_flg == 0)
                {
                    this.gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, this.screen_width, this.screen_height, 0);
                }
                else if (app.scr_tobi_flg == 2)
                {
                    app.scr_tobi_flg = 0;
                }
            }
            this.gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);
            this.char_disp(app);
            this.gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);
            this.fukidasi_draw(app);
            // Black bars hide the area beyond the scroll limits: the right bar starts where the
            // drawn area ends, found by subtracting the sub-cell remainder scr_x % map_cel_size
            // from the screen offset and adding write offsets and the drawn width.
            if ((app.scr_hensu[0x12b] > 0) && (app.scr_stop_cnt > 0))
            {
                this.__setColor(app, 0);
                if ((app.scr_x + app.scr_put_dot_size_x) >= app.scr_max_x)
                {
                    int fx = (((app.scr_ofs_x - (app.scr_x % app.map_cel_size)) + app.map_write_ofx) + app.map_stop_err_ofx) + app.scr_put_dot_size_x;
                    int fy = (app.scr_ofs_y - (app.scr_y % app.map_cel_size)) + app.map_write_ofy;
                    this._fillRect(fx, fy, 960 - fx, 640);
                }
                if (app.scr_x <= app.scr_min_x)
                {
                    int fx = ((app.scr_ofs_x - (app.scr_x % app.map_cel_size)) + app.map_write_ofx) + app.map_stop_err_ofx;
                    int fy = (app.scr_ofs_y - (app.scr_y % app.map_cel_size)) + app.map_write_ofy;
                    // A left bar is filled only when the map's left edge lies right of the
                    // screen's edge, since a width of 0 or less leaves nothing to cover.
                    if (fx > 0)
                    {
                        this._fillRect(0, fy, fx, 640);
                    }
                }
            }
            if (app.map_stop_err_flg == 1)
            {
                this.__setColor(app, 0);
            }
            else if (app.map_stop_err_flg == 2)
            {
                this.__setColor(app, 0);
            }
            if (app.map_stop_err_flg != 0)
            {
                app.map_put_size_x = (short)orgsizex;
                app.scr_put_size_x = orgsizex;
                app.scr_put_dot_size_x = orgsizex * app.map_cel_size;
            }
            this.gctrl_v2_scr_pop(app, i);
            i--;
        }
        // The minimap is hidden only while scr_flg[0x38] is set during phase 13, and while busy it
        // still shows if scr_hensu[3] is 0x27, 40, 0x1a or 0x1b.
        if ((app.scr_flg[0x38] == 0) || (app.gamPha != 13))
        {
            if ((!this.Scr_lock_chk(app) && (app.scr_msg_wait == 0)) || ((((app.scr_hensu[3] == 0x27) || (app.scr_hensu[3] == 40)) || (app.scr_hensu[3] == 0x1a)) || (app.scr_hensu[3] == 0x1b)))
            {
                if (app.scr_hensu[290] > 0)
                {
                    // In two-view mode the minimap is drawn only for the viewport that follows
                    // plyIdx; v2_scr_push loads that viewport's minimap fields first and
                    // v2_scr_pop saves back any changes.
                    for (i = app.scr_hensu[290]; i >= 0; i--)
                    {
                        app.v2_scr_idx = i;
                        app.v2_scr_chr = app.scr_hensu[0x123 + i];
                        this.v2_scr_push(app, i);
                        if (app.v2_scr_chr == app.plyIdx)
                        {
                            this.mini_map_draw(app);
                        }
                        this.v2_scr_pop(app, i);
                    }
                }
                else
                {
                    this.mini_map_draw(app);
                }
            }
        }
        // In two-view mode a 2 px white line is drawn one pixel left of viewport 1's left edge,
        // for viewport 1's full height.
        if (app.scr_hensu[290] != 0)
        {
            this.__setColor(app, 0xffffff);
            this._fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
        }
    }

    private void v2_scr_cnt_set(GameLib app, int cnt)
    {
        // Only the low bit is kept, so at most two viewports exist: cnt 2 stores 0 (one view) and
        // cnt 3 stores 1 (two views).
        app.scr_hensu[290] = (short)(cnt & 1);
    }

    /// <summary>
    /// Loads slot idx into the shared scroll and minimap fields; each call must be matched by
    /// v2_scr_pop with the same idx, or changes made during drawing are lost.
    /// </summary>
    private void v2_scr_push(GameLib app, int idx)
    {
        app.scr_x = app.v2_scr_x[idx];
        app.scr_y = app.v2_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
        app.mini_scr_x = app.v2_mini_scr_x[idx];
        app.mini_scr_y = app.v2_mini_scr_y[idx];
        app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
        app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
        app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
        app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
    }

    /// <summary>
    /// Saves the shared fields back into slot idx, the reverse of v2_scr_push, field for field.
    /// </summary>
    private void v2_scr_pop(GameLib app, int idx)
    {
        app.v2_scr_x[idx] = app.scr_x;
        app.v2_scr_y[idx] = app.scr_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
        app.v2_mini_scr_x[idx] = app.mini_scr_x;
        app.v2_mini_scr_y[idx] = app.mini_scr_y;
        app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
    }

    /// <summary>
    /// The stop flags are shared, not per viewport, so the last call decides them; the bounds
    /// themselves are always stored for idx, zero or not.
    /// </summary>
    private void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
    {
        app.map_stop_err_flg = 0;
        app.map_stop_err_ofx = 0;
        // Triggers when any bound is set and the allowed width is narrower than the map's drawn
        // width in pixels.
        if ((((min_x != 0) || (max_x != 0)) || ((min_y != 0) || (max_y != 0))) && (((max_x - min_x) < (app.map_put_size_x * app.map_cel_size))))
        {
            app.map_stop_err_flg = 2;
            // This is the ceiling of screen_width / 60: 960 gives 16 and 1000 gives 17.
            app.map_stop_err_sizex = (short)((this.screen_width + 0x3b) / 60);
            // Half the leftover width centres the narrower area: with a drawn width of 960 and
            // bounds 0 to 600 the offset is (960 - 600) / 2 = 180.
            app.map_stop_err_ofx = (short)(((app.map_put_size_x * app.map_cel_size) - (max_x - min_x)) / 2);
            if (min_x != 0)
            {
                app.map_stop_err_flg = 1;
            }
        }
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }

    /// <summary>
    /// Records the followed character and starts both scroll and minimap at that character's
    /// position, with pixel sizes equal to cell counts times map_cel_size; scroll bounds are not
    /// set here but by v2_scr_stop_set.
    /// </summary>
    private void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
    {
        app.scr_hensu[0x123 + idx] = (short)chr;
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
        app.v2_scr_put_size_x[idx] = put_x;
        app.v2_scr_put_size_y[idx] = put_y;
        app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
        app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
        app.v2_scr_ofs_x[idx] = ofs_x;
        app.v2_scr_ofs_y[idx] = ofs_y;
        app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
        app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
        app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
    }

    /// <summary>
    /// Returns the first viewport whose area, widened by one cell to the left and upward, overlaps
    /// the character's box, or -1 if none; viewport 0 is checked first, so overlapping both returns
    /// 0.
    /// </summary>
    private int v2_chr_view_idx_area_get(GameLib app, int chr)
    {
        int i;
        int x = app.gchr_x[chr];
        int y = app.gchr_y[chr];
        int sizex = app.gchr_atr_size_x[chr];
        int sizey = app.gchr_atr_size_y[chr];
        for (i = 0; i <= app.scr_hensu[290]; i++)
        {
            if ((((x + sizex) > (app.v2_scr_x[i] - app.map_cel_size)) && (x < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i]))) && (((y + sizey) > (app.v2_scr_y[i] - app.map_cel_size)) && (y < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i]))))
            {
                return i;
            }
        }
        return -1;
    }

    private void char_view_change(GameLib app, int num)
    {
        this.gctrl_char_view_change(app, num);
    }

    /// <summary>
    /// Viewport 0 wins when both follow the same character, and index 1 is only reported while two
    /// views are active.
    /// </summary>
    private int v2_chr_view_chk(GameLib app, int chr)
    {
        if (app.scr_hensu[0x123] == chr)
        {
            return 0;
        }
        if ((app.scr_hensu[290] == 1) && (app.scr_hensu[0x124] == chr))
        {
            return 1;
        }
        return -1;
    }

    private void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        this.java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
    }

    /// <summary>
    /// Builds the file name from the base name and num zero-padded to three digits, so "abc" with 7
    /// gives "abc_007"; the slot is marked loaded without checking the load result.
    /// </summary>
    private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string buf = string.Format("{0}_{1:D3}", name, num);
        if (app.cut_cen_data_flg)
        {
            this.java_image_ptn_set_file(app, buf, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }
        else
        {
            this.java_image_ptn_set_file(app, buf, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
    {
        string buf = string.Format("{0}_{1:D3}", name, num);
        if (app.cut_cen_data_flg)
        {
            this.java_image_ptn_set_file_png(app, buf, imgIdx, ptnTbl, ptnIdx, pal, 1);
        }
        else
        {
            this.java_image_ptn_set_file_png(app, buf, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    /// <summary>
    /// Unlike image_ptn_set_name, the slot is marked loaded only when the load did not return -1,
    /// and that result is handed back.
    /// </summary>
    private int image_set(GameLib app, sbyte[] buf, int imgIdx, int size)
    {
        int ret = this.java_image_set(buf, imgIdx, size);
        if (ret != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return ret;
    }

    /// <summary>
    /// Success is read from the slot's handle in all_img, so the return value is -1 when the load
    /// failed.
    /// </summary>
    private int image_set_png(GameLib app, string name, int imgIdx)
    {
        this.java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
        if (this.shared_data.all_img[imgIdx] != -1)
        {
            app.img_type_tbl[imgIdx] = 1;
        }
        return this.shared_data.all_img[imgIdx];
    }

    /// <summary>
    /// Clearing the type makes draw_ptn_sub skip every pattern on this slot from now on.
    /// </summary>
    private void image_delete(GameLib app, int imgIdx)
    {
        this.Iimage_free(imgIdx);
        app.img_type_tbl[imgIdx] = 0;
    }

    /// <summary>
    /// Moves rather than shares: the texture goes to imgIdx, whose handle becomes its own index,
    /// and the source slot is emptied (handle -1, texture null, load type 0); nothing happens if
    /// the source is empty, and the source's img_type_tbl entry is left as is.
    /// </summary>
    private void image_copy(GameLib app, int imgIdx, int imgIdx2)
    {
        if (this.shared_data.all_img[imgIdx2] != -1)
        {
            app.img_type_tbl[imgIdx] = app.img_type_tbl[imgIdx2];
            this.img_load_type[imgIdx] = this.img_load_type[imgIdx2];
            this.tex_tbl[imgIdx] = this.tex_tbl[this.shared_data.all_img[imgIdx2]];
            this.shared_data.all_img[imgIdx] = imgIdx;
            this.tex_tbl[this.shared_data.all_img[imgIdx2]] = null;
            this.shared_data.all_img[imgIdx2] = -1;
            this.img_load_type[imgIdx2] = 0;
        }
    }

    /// <summary>
    /// Flag 0 returns the width of the slot's image; any other value returns the height.
    /// </summary>
    private int get_image_size(GameLib app, int imgIdx, int get_size_flg)
    {
        int ret = 0;
        if (get_size_flg == 0)
        {
            ret = this.Iget_image_width(this.shared_data.all_img[imgIdx]);
            return ret;
        }
        ret = this.Iget_image_height(this.shared_data.all_img[imgIdx]);
        return ret;
    }

    private void draw_ptn(GameLib app, int ptn, int x, int y)
    {
        this.draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
    }

    /// <summary>
    /// Draws pattern ptn, whose source rectangle is the four all_ptn entries from ptn * 4 (ptn
    /// 0x11a uses 1128 to 1131), and only when its image slot is marked type 1.
    /// </summary>
    private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
    {
        int cd;
        int trans;
        int inv_alpha = 0;
        int alpha = 100;
        if (app.img_type_tbl[app.all_idx[ptn]] == 1)
        {
            cd = ptn * 4;
            trans = 0;
            // Modes 1 to 3 rotate by 90, 180 or 270; modes 4 to 7 do the same with
            // sprite_hanten_flg set as well; 0 and unlisted modes draw unchanged.
            switch (app.trans_mode)
            {
                case 1:
                    trans = 90;
                    break;

                case 2:
                    trans = 180;
                    break;

                case 3:
                    trans = 270;
                    break;

                case 4:
                    this.shared_data.sprite_hanten_flg = 1;
                    break;

                case 5:
                    this.shared_data.sprite_hanten_flg = 1;
                    trans = 90;
                    break;

                case 6:
                    this.shared_data.sprite_hanten_flg = 1;
                    trans = 180;
                    break;

                case 7:
                    this.shared_data.sprite_hanten_flg = 1;
                    trans = 270;
                    break;
            }
            // alpha_flg 1 halves alpha, 5 uses draw_req_alpha, 2 and 4 set inv_alpha to 0x1000 or
            // 0x2000, and any other value keeps alpha 100.
            if (alpha_flg == 2)
            {
                inv_alpha = 0x1000;
            }
            else if (alpha_flg == 1)
            {
                alpha = 50;
            }
            else if (alpha_flg == 4)
            {
                inv_alpha = 0x2000;
            }
            else if (alpha_flg == 5)
            {
                alpha = app.draw_req_alpha;
            }
            this.SprReqSub(this.shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[cd], app.all_ptn[cd + 1], app.all_ptn[cd + 2], app.all_ptn[cd + 3], 0, 0, scalex, scaley, trans, -1, inv_alpha, alpha, 100);
            // Reset right after the request so the flip applies only to this sprite.
            this.shared_data.sprite_hanten_flg = 0;
        }
    }
    /// <summary>
    /// Per-slot load type, moved along with the texture by image_copy and zeroed for the emptied
    /// slot.
    /// </summary>
    private sbyte[] img_load_type;
    /// <summary>
    /// Sub-destination names, indexed by a point's column 1 plus the choice number.
    /// </summary>
    private static readonly string[] mini_map_str2;
    private static readonly string[] e_mini_map_str2;
    /// <summary>
    /// Title strings indexed by the displayed world index.
    /// </summary>
    private static readonly string[] world_map_name = { "ワールドマップ" };
    private static readonly string[] e_world_map_name = { "World Map" };
}
