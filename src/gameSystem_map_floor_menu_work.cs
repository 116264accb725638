/*
 * Provides field-map helpers for the game system: a mini-map player and object marker with its
 * frame, the floor-number banner, tile animation lookup, the vehicle button state, the portrait
 * drawer, and a stack of menus. Each menu on the stack is a row of three delegates (control, draw,
 * return), and only the top row is ever called. The floor banner needs map_floor_num_get and then
 * map_floor_num_sp_get to fill app.map_floor_num_* before map_floor_num_draw reads them.
 * gctrl_mem_init and menu_init allocate inner arrays that later code indexes.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Sizes of cached file reads. file_cash_set writes only slot 0, while file_cash_size_get reads
    /// whatever index it is given.
    /// </summary>
    public int[] file_cash_buff_size;
    /// <summary>
    /// Menu stack. Row i holds the control, draw and return delegates at 0, 1 and 2, and
    /// delegate_idx counts the rows in use. menu_init has to allocate the rows before add_menu or
    /// menu_work_init touch them.
    /// </summary>
    private Delegate[][] menu_func_tbl;
    // Portrait expressions (menu_bup_draw_sub) by chr: the first of the chr's expression
    // patterns (expression k draws start + k - 1 and start + 7 + k - 1), here the start of its
    // bust set (st_bup00_ptn ... st_bup05_ptn, 24 patterns each from 560; chr 5 is the gem shop's
    // clerk, gameSystem_menu_sys_kakin_shop.cs drawShopChar), and where the two overlays sit on the bust (x, y of the
    // first, x, y of the second). The art is blank, so the overlays sit at the bust's corner.
    private int[] stat_hyoujyou_start_tbl = { 560, 584, 608, 632, 656, 680 };
    private short[,] stat_hyoujyou_ofs_tbl = new short[6, 4];
    /// <summary>
    /// Used for chr 6 and up, one row per value of app.scr_hensu[248 + chr - 6] minus KEY_DIR_17.
    /// Each row gives the x and y of that portrait's single overlay.
    /// </summary>
    private short[][] otomon_hyoujyou_ofs_tbl;
    // Groups of map images (map_atr_file_table column 1); the group indexes the per-sheet
    // tables map_ani_ofs_tbl, KyukaTbl, MyukaTbl, kakusi_yuka_tbl and map_dmg_ptn_tbl. One group,
    // the maps' one image.
    private string[][] map_png_name_tbl = { new string[] { "map_img" } };
    /// <summary>
    /// The row comes from bits 2 to 7 of a map number. Columns 0 to 3 hold the floor for the
    /// number's low two bits, and column 9 holds the name index into map_str or e_map_str.
    /// </summary>
    private short[][] map_floor_num_tbl;
    /// <summary>
    /// Rows of {map number, selector type, data index}, ended by a row whose first value is -1.
    /// </summary>
    private short[][] map_floor_num_sp_tbl;
    /// <summary>
    /// Indexed by the data index from map_floor_num_sp_tbl. Each entry is a list of {floor, name}
    /// rows ended by a floor value of 99.
    /// </summary>
    private short[][][] map_floor_num_sp_data;
    /// <summary>
    /// Rows whose column 0 is a map number, ended by a row starting with -1. home_map_idx_get
    /// searches them.
    /// </summary>
    private short[][] home_map_pos_tbl;
    /// <summary>
    /// A pending system dialog. sys_dialog_ctrl shows it whenever the title is non-empty, then
    /// clears the title so it shows once.
    /// </summary>
    private static string sys_dialog_titile;
    private static string sys_dialog_msg;

    /// <summary>
    /// Projects the character at v2_scr_chr from map pixels (60 per tile) into the mini-map. Note
    /// that y holds the horizontal offset and ly the vertical one. Example: map_size_x 20 gives wq
    /// 1200, and with mini_map_png_siz 120 a gchr_x of 600 lands 600*120/1200 = 60 px in.
    /// </summary>
    private void mini_map_pos_draw(GameLib app, int wx, int wy)
    {
        int x;
        int y;
        int lx;
        int ly;
        int fx;
        int fy;
        int wq;
        // Saves the fill texture so the restore below leaves later fills as they were.
        int orgTex = shared_data.fill_tex_no;
        wq = app.map_size_x * 60;
        fx = app.map_size_y * 60;
        y = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz / wq;
        ly = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz / fx;
        lx = wx + y + app.mini_map_png_px;
        fy = wy + ly + app.mini_map_png_py;
        // Bit 2 of sysTim flips every 4 ticks, so the marker blinks between a color and black.
        if ((app.sysTim >> 2 & 1) != 0)
        {
            shared_data.fill_tex_no = -1;
            __setColor(app, 16718311);
        }
        else
        {
            __setColor(app, 0);
            shared_data.fill_tex_no = -1;
        }
        // The marker side is one tile scaled to the mini-map. With siz 120 and wq 1200 that is
        // 60*120/1200 = 6.
        x = 60 * app.mini_map_png_siz / wq;
        // Markers under 8 px are enlarged to 8 and shifted back by half the growth so they stay
        // centred. A side of 6 moves up and left by (8-6)/2 = 1.
        if (x < 8)
        {
            wq = (8 - x) / 2;
            lx -= wq;
            fy -= wq;
            x = 8;
        }
        _fillRect(lx, fy, x, x);
        __setColor(app, 0);
        shared_data.fill_tex_no = orgTex;

        // The object marker sits at its own fixed mini-map offset and reuses the player marker's
        // size x.
        if (app.mini_map_obj_act != 0)
        {
            lx = wx + app.mini_map_obj_px;
            fy = wy + app.mini_map_obj_py;
            mini_map_obj_pos_draw(app, lx, fy, x);
        }
    }

    /// <summary>
    /// Draws three nested squares, each inset by num1 = ww/3/2 on every side. ww 12 gives num1 2
    /// and squares of 12, 8 and 4, while ww 8 gives num1 1 and squares of 8, 6 and 4. The colour
    /// row changes every 4 ticks and cycles through the four rows.
    /// </summary>
    private void mini_map_obj_pos_draw(GameLib app, int wx, int wy, int ww)
    {
        int i;
        int idx;
        int num1;
        int[][] col_tbl_work = new int[][]
        {
            new int[] { 16711680, 16777215, 16744833 },
            new int[] { 16744833, 16744833, 16777215 },
            new int[] { 16777215, 16711680, 16744833 },
            new int[] { 16744833, 16744833, 16711680 }
        };

        idx = (app.sysTim >> 2) % 4;
        num1 = ww / 3 / 2;
        // For ww below 6 the division yields 0, so the inset is forced to 1 px to keep the rings
        // distinct.
        if (num1 <= 0)
        {
            num1 = 1;
        }

        __setColor(app, col_tbl_work[idx][0]);
        _fillRect(wx, wy, ww, ww);

        for (i = 0; i < 2; i++)
        {
            wx += num1;
            wy += num1;
            ww -= num1 * 2;
            // Clamped so a small marker still gets a 1 px centre rather than a zero or negative
            // size.
            if (ww <= 0)
            {
                ww = 1;
            }

            __setColor(app, col_tbl_work[idx][i + 1]);
            _fillRect(wx, wy, ww, ww);
        }
    }

    /// <summary>
    /// Draws rings outside the given rectangle. Each table row is {thickness, color}, and before
    /// each ring the rectangle grows by the thickness on every side, so the grey 2 px ring lies
    /// just outside and the white one outside it. The four fills are the top, left, bottom and
    /// right edges.
    /// </summary>
    private void mini_map_waku_draw(GameLib app, int x, int y, int w, int h)
    {
        int i;
        int num;
        int[][] col_tbl_work = new int[][]
        {
            new int[] { 2, 8421504 },
            new int[] { 2, 16777215 },
            new int[] { -1 }
        };

        // The loop stops at the row starting with -1. That row has one element, so its [1] is
        // never read.
        for (i = 0; col_tbl_work[i][0] != -1; i++)
        {
            num = col_tbl_work[i][0];
            x -= num;
            y -= num;
            w += num * 2;
            h += num * 2;
            __setColor(app, col_tbl_work[i][1]);
            _fillRect(x, y, w, num);
            _fillRect(x, y, num, h);
            _fillRect(x, y + h - num, w, num);
            _fillRect(x + w - num, y, num, h);
        }
    }

    private void scr_go_pause_init(GameLib app)
    {
        scr_go_pause_req(app, 0);
    }

    /// <summary>
    /// Mode 2 leaves scr_go_pause_mode as it is and only raises the kill flag, so the running mode
    /// tears itself down on its next control call. Any other value becomes the mode and clears the
    /// flag.
    /// </summary>
    private void scr_go_pause_req(GameLib app, int mode)
    {
        if (mode == 2)
        {
            app.scr_go_pause_kill = 1;
            return;
        }

        app.scr_go_pause_mode = (short)mode;
        app.scr_go_pause_kill = 0;
    }

    /// <summary>
    /// Called each frame. Mode 0 does nothing and mode 1 drives the shop.
    /// </summary>
    private void scr_go_pause_ctrl(GameLib app)
    {
        switch (app.scr_go_pause_mode)
        {
            case 0:
                break;
            case 1:
                scr_go_pause_shop_exec(app);
                break;
        }
    }

    /// <summary>
    /// On a kill request it clears scr_hensu[303], drops back to mode 0 and clears both key-change
    /// flags. Otherwise it runs select_shop_item with scr_hensu[303], and returns to mode 0 once
    /// that value reads 0 after the call.
    /// </summary>
    private void scr_go_pause_shop_exec(GameLib app)
    {
        if (app.scr_go_pause_kill != 0)
        {
            app.scr_hensu[303] = 0;
            scr_go_pause_init(app);
            app.chg_key_flg = app.chg_key_flgw = 0L;
            return;
        }

        app.sftKeyChg = 3;
        select_shop_item(app, app.scr_hensu[303]);
        if (app.scr_hensu[303] == 0)
        {
            scr_go_pause_init(app);
        }
    }

    /// <summary>
    /// Decodes a map number. For 45 (0x2D), idx = 45 &amp; 3 = 1 and typ2 = (45 &gt;&gt; 2) &amp;
    /// 63 = 11, so the floor is map_floor_num_tbl[11][1] and the name is [11][9]. typ2 keeps only 6
    /// bits, so map numbers 256 apart share a row.
    /// </summary>
    private void map_floor_num_get(GameLib app, int mapNum)
    {
        int idx2;
        int typ2;
        int idx;
        idx = mapNum & 3;
        typ2 = mapNum >> 2 & 63;
        app.map_floor_num_flo = map_floor_num_tbl[typ2][idx];
        app.map_floor_num_nam = map_floor_num_tbl[typ2][9];
        app.map_floor_num_typ = 0;
        app.map_floor_num_idx = 0;
        // Special entries reset to 0 first. The scan then takes the first exact match and stops at
        // the -1 row.
        for (idx2 = 0; map_floor_num_sp_tbl[idx2][0] != -1; idx2++)
        {
            if (map_floor_num_sp_tbl[idx2][0] == mapNum)
            {
                app.map_floor_num_typ = map_floor_num_sp_tbl[idx2][1];
                app.map_floor_num_idx = map_floor_num_sp_tbl[idx2][2];
                break;
            }
        }
    }

    /// <summary>
    /// Counts data rows up to the 99 terminator, then picks one. Type 1 picks by scr_stop_idx, and
    /// type 2 by the player's height in the facing direction (muki &amp; 3). An index outside
    /// 0..max-1 keeps the floor and name from map_floor_num_get. Type 0 leaves max at 0 and an
    /// unknown type leaves idx at -1, so neither changes anything.
    /// </summary>
    private void map_floor_num_sp_get(GameLib app)
    {
        int spcFlgIdx = app.map_floor_num_typ;
        int spcFlgVal = app.map_floor_num_idx;
        int idx = -1;
        int max = 0;
        
        if (spcFlgIdx != 0 && spcFlgVal >= 0)
        {
            for (max = 0; map_floor_num_sp_data[spcFlgVal][max][0] != 99; max++)
            {
            }
        }
        switch (spcFlgIdx)
        {
            case 1:
                idx = app.scr_stop_idx;
                break;
            case 2:
                idx = app.gchr_height[app.plyIdx][app.gchr_muki[app.plyIdx] & 3];
                break;
        }
        if (idx >= 0 && idx < max)
        {
            app.map_floor_num_flo = map_floor_num_sp_data[spcFlgVal][idx][0];
            app.map_floor_num_nam = map_floor_num_sp_data[spcFlgVal][idx][1];
        }
    }

    private void map_floor_num_draw(GameLib app)
    {
        int show = 1;
        // The banner is hidden for floor 0, while scr_msg_wait is 3, while Scr_lock_chk holds, or
        // while scr_flg[KEY_DIR_1] is set.
        if (app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || Scr_lock_chk(app) || app.scr_flg[KEY_DIR_1] != 0)
        {
            show = 0;
        }

        if (show > 0)
        {
            string text;
            int f = app.map_floor_num_flo;
            
            if (japan)
                text = map_str[app.map_floor_num_nam];
            else
                text = e_map_str[app.map_floor_num_nam];
            
            // Positive floors read "name : 3F". Negative ones are negated and prefixed with B, so
            // -2 reads "name : B2F".
            if (f > 0)
            {
                text = string.Concat(new object[] { text, " : ", f, "F" });
            }
            else
            {
                f *= -1;
                text = string.Concat(new object[] { text, " : B", f, "F" });
            }
            shared_data.sys_2d_ofs_x = 0;
            shared_data.sys_2d_ofs_y = 0;

            // The width is the text width plus KEY_DIR_18 of padding, and the banner is centred
            // horizontally. Its top follows cock_draw_alpha, 100 above it.
            int width = get_str_width(text) + KEY_DIR_18;
            int height = KEY_DIR_26;
            int x = (screen_width - width) / 2;
            int y = app.cock_draw_alpha - 100;

            // Records the banner's bottom edge in map_name_pos_y.
            map_name_pos_y = y + height;
            fillRectRGB(x, y, width, height, -2145378272, -1, 1);
            int tx = 0;
            int ty = 0;
            int iw = 160;
            int ih = KEY_DIR_ANA_ALL;
            // The two end caps are 160 wide and centred on the banner's left and right edges. The
            // left cap comes from the texture row at 0 and the right cap from the row at ih.
            SprReqSub(shared_data.sys_tex_font[2], x - iw / 2, y, tx, ty, iw, ih, 0, 0, 100, 100, 0, -1, 0, 100, 100);

            ty = ih;
            SprReqSub(shared_data.sys_tex_font[2], x + width - iw / 2, y, tx, ty, iw, ih, 0, 0, 100, 100, 0, -1, 0, 100, 100);

            __setColor(app, 16777215); // 0xFFFFFF
            // The text is drawn at the banner's horizontal midpoint with mode 1, 4 px below the
            // top.
            drawString_sub(app, text, x + width / 2, y + 4, 1);
        }
    }
    
    /// <summary>
    /// Records mapNum in scr_hensu[3707] only while scr_flg[1660] is 0 and the map appears in
    /// home_map_pos_tbl.
    /// </summary>
    private void home_map_set(GameLib app, int mapNum)
    {
        if (app.scr_flg[1660] == 0 && this.home_map_idx_get(app, mapNum) != -1)
        {
            app.scr_hensu[3707] = (short)mapNum;
        }
    }

    /// <summary>
    /// Returns the first matching row index, or -1 when the -1 terminator comes first.
    /// </summary>
    private int home_map_idx_get(GameLib app, int mapNum)
    {
        int i;
        int ret;
        ret = -1;
        for (i = 0; this.home_map_pos_tbl[i][0] != -1; i++)
        {
            int refnum = this.home_map_pos_tbl[i][0];
            if (refnum == mapNum)
            {
                ret = i;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Allocates the inner arrays of the per-map jagged arrays: 190 height rows of 4 (one per
    /// facing, read with muki &amp; 3), 12 position pairs, four 256x256 map grids, 8 key buffers of
    /// 6 and 2 rows of 9. The outer arrays need at least those lengths already, and map_ptn_no_get
    /// indexes the grids, so this must run first.
    /// </summary>
    private void gctrl_mem_init(GameLib app)
    {
        int i;
        i = 0;
        while (i < 190)
        {
            app.gchr_height[i] = new sbyte[4];
            i++;
        }

        i = 0;
        while (i < 12)
        {
            app.ply_pos_buf[i] = new short[2];
            i++;
        }

        i = 0;
        while (i < 256)
        {
            app.map_data[i] = new int[256];
            app.map_data_put[i] = new int[256];
            app.map_atr_cnt[i] = new sbyte[256];
            app.map_dat_height[i] = new sbyte[256];
            i++;
        }

        i = 0;
        while (i < 8)
        {
            spc_key_buff[i] = new long[6];
            i++;
        }

        i = 0;
        while (i < 2)
        {
            app.hako_nose_chr[i] = new sbyte[9];
            i++;
        }
    }

    /// <summary>
    /// Reads up to 524288 bytes into the shared gameLibWork.any_buff. On success file_cash_buff
    /// refers to that same array, so later reads into any_buff show through it. Returns 0 when
    /// something was read, otherwise -1 with nothing cached.
    /// </summary>
    private int file_cash_set(string fname)
    {
        int ret;
        sbyte[] sbyte_buff = gameLibWork.any_buff;
        ret = file_read(fname, sbyte_buff, 0, 524288);
        int num2 = -1;
        if (ret > 0)
        {
            num2 = 0;
            file_cash_buff = sbyte_buff;
            file_cash_buff_size[num2] = ret;
        }

        return num2;
    }

    /// <summary>
    /// fidx is ignored and the single cached buffer is returned.
    /// </summary>
    private sbyte[] file_cash_buff_get(int fidx)
    {
        sbyte[] bptr = file_cash_buff;
        return bptr;
    }

    private int file_cash_size_get(int fidx)
    {
        return file_cash_buff_size[fidx];
    }

    /// <summary>
    /// Returns the pattern number of the tile under pixel (x, y) on a layer, with animation
    /// applied. Pixels are divided by 60 to get tiles. Layer 0 reads map_data_put, layer 1
    /// map_ex_data and higher layers map_ex2_data.
    /// </summary>
    private int map_ptn_no_get(GameLib app, int x, int y, int layer)
    {
        // The value 9999 marks "no animation table". It changes only when the current image group
        // is in range and its first entry for this layer is not the -1 sentinel.
        int tbl_idx = 9999;
        int min_x = app.scr_min_x / 60;
        int max_x = app.scr_max_x / 60;
        int min_y = app.scr_min_y / 60;
        int max_y = app.scr_max_y / 60;
        int idx = gctrl_map_png_idx_get(app);

        if (idx >= 0 && idx < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[idx][layer][0][0] != -1)
        {
            tbl_idx = idx;
        }

        int chr_x = x / 60;
        int chr_y = y / 60;
        int no;

        // The scroll bounds include the minimum and exclude the maximum, and any tile outside
        // reads 0.
        if (chr_y < min_y || chr_y >= max_y || chr_x < min_x || chr_x >= max_x)
        {
            no = 0;
        }
        else if (layer == 0)
        {
            no = app.map_data_put[chr_x][chr_y] & 65535;
        }
        else if (layer == 1)
        {
            no = app.map_ex_data[chr_x][chr_y];
            // For the extra layers -1 means empty and is returned as is. Other values keep their
            // low 16 bits, as layer 0 does.
            if (no != -1)
                no &= 65535;
        }
        else
        {
            no = app.map_ex2_data[chr_x][chr_y];
            if (no != -1)
                no &= 65535;
        }

        if (tbl_idx != 9999)
        {
            int j;
            int idx2;
            int max;
            int wait;
            
            // Each entry is {base pattern, wait, frame 1, frame 2, ...}, giving max = frames + 1
            // phases. For {100, 8, 101, 102} at sysTim 20, 20/8 % 3 = 2, so element 2+2-1 = 3
            // gives 102. At sysTim 5 the phase is 0 and the base 100 stays.
            for (j = 0; j < map_ani_ofs_tbl[tbl_idx][layer].Length; j++)
            {
                max = map_ani_ofs_tbl[tbl_idx][layer][j].Length - 2 + 1;
                idx2 = map_ani_ofs_tbl[tbl_idx][layer][j][0];
                wait = map_ani_ofs_tbl[tbl_idx][layer][j][1];

                if (idx2 == no)
                {
                    idx = app.sysTim / wait % max;

                    if (idx != 0)
                    {
                        no = map_ani_ofs_tbl[tbl_idx][layer][j][2 + idx - 1];
                        break;
                    }
                }
            }
        }

        return no;
    }

    /// <summary>
    /// Looks up column 1 of map_atr_file_table for the current map (scr_hensu[299]) and returns the
    /// first group whose name list contains it, or -1. Setting i to the length before break leaves
    /// both loops.
    /// </summary>
    private int gctrl_map_png_idx_get(GameLib app)
    {
        int i;
        int j;
        int ret;

        ret = -1;

        for (i = 0; i < map_png_name_tbl.Length; i++)
        {
            for (j = 0; j < map_png_name_tbl[i].Length; j++)
            {
                if (map_atr_file_table[app.scr_hensu[299]][1] == map_png_name_tbl[i][j])
                {
                    ret = i;
                    i = map_png_name_tbl.Length;
                    break;
                }
            }
        }

        return ret;
    }

    private void ship_btn_ctrl_init(GameLib app)
    {
        app.ship_btn_ctrl_typ = 0;
    }

    /// <summary>
    /// Only on maps numbered 0 or less does this pick a button type, from the low byte of
    /// scr_flg[KEY_DIR_23]. Value 0 maps tid 2 to type 2 and tids 1 or 3 to type 3. Values 1, 2 and
    /// 5 give type 1 when their own landing check returns nonzero. Every other map clears the type.
    /// </summary>
    private void ship_btn_ctrl(GameLib app, int tid)
    {
        if (app.scr_hensu[299] <= 0)
        {
            app.ship_btn_ctrl_typ = 0;
            switch (app.scr_flg[KEY_DIR_23] & 0xFF)
            {
                case 0:
                    if (tid == 2)
                    {
                        app.ship_btn_ctrl_typ = 2;
                    }
                    else if (tid == 1)
                    {
                        app.ship_btn_ctrl_typ = 3;
                    }
                    else if (tid == 3)
                    {
                        app.ship_btn_ctrl_typ = 3;
                    }
                    break;
                case 1:
                    if (ship_oriru_chk(app) != 0)
                    {
                        app.ship_btn_ctrl_typ = 1;
                    }
                    break;
                case 2:
                    if (airship_oriru_chk(app, 2) != 0)
                    {
                        app.ship_btn_ctrl_typ = 1;
                    }
                    break;
                case 5:
                    if (rikka_oriru_chk(app, 2) != 0)
                    {
                        app.ship_btn_ctrl_typ = 1;
                    }
                    break;
            }
        }
        else if (app.ship_btn_ctrl_typ != 0)
        {
            app.ship_btn_ctrl_typ = 0;
        }
    }

    /// <summary>
    /// Starts at 1 when sys_save[KEY_DIR_14] exceeds 1 and sys_save[KEY_DIR_17] is 0. Ride 2 with
    /// type 1 gives 5, and rides 1 or 5 with type 1 give 7. Other rides map type 2 to 2 and type 3
    /// to 6. Anything else keeps the starting value.
    /// </summary>
    private int select_btn_typ_get(GameLib app)
    {
        int ret = 0;

        if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0)
        {
            ret = 1;
        }

        switch (app.scr_flg[KEY_DIR_23] & 0xFF)
        {
            case 2:
                if (app.ship_btn_ctrl_typ == 1)
                {
                    ret = 5;
                }
                break;
            case 1:
                if (app.ship_btn_ctrl_typ == 1)
                {
                    ret = 7;
                }
                break;
            case 5:
                if (app.ship_btn_ctrl_typ == 1)
                {
                    ret = 7;
                }
                break;
            default:
                if (app.ship_btn_ctrl_typ == 2)
                {
                    ret = 2;
                }
                else if (app.ship_btn_ctrl_typ == 3)
                {
                    ret = 6;
                }
                break;
        }

        return ret;
    }

    /// <summary>
    /// btnTyp has to lie in 0..7 for the table below. Type 0 draws nothing, and type 1 swaps the
    /// base sprite while the select key is held with not_flip_cnt at 0.
    /// </summary>
    private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha)
    {
        int tex;
        int isPress = 0;

        if (app.not_flip_cnt == 0 && (app.joy & _KEY_DIR_SELECT) != 0L)
        {
            isPress = 1;
        }

        if (btnTyp == 1)
        {
            if (isPress != 0)
            {
                tex = shared_data.sys_tex_font[1];
            }
            else
            {
                tex = shared_data.sys_tex_font[0];
            }
            
            SprReqSub(tex, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
        }
        else if (btnTyp != 0)
        {
            // Overlay patterns: types 2 and 6 use 285, and types 5 and 7 use 287. Types 3 and 4
            // map to -1 and draw nothing.
            int[] ptn = new int[] { -1, -1, 285, -1, -1, 287, 285, 287 };

            tex = ptn[btnTyp];
            if (tex != -1)
            {
                SprReqSub(shared_data.sys_tex_font[0], wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
                draw_ptn_sub2(app, tex, wx + 3 + 5, wy + 7 + KEY_DIR_15, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Only hits above atrWlk[KEY_DIR_8] are grouped. The bounds are then tried in order, and the
    /// first group whose bound is at least hit and whose count is above zero is returned (0 to 11).
    /// A group with a zero count is skipped even when hit is within its bound. Otherwise the result
    /// is -1.
    /// </summary>
    public int map_hit_grp_chk(GameLib app, int hit)
    {
        if (hit > app.atrWlk[KEY_DIR_8])
        {
            if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
            {
                return 0;
            }
            if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
            {
                return 1;
            }
            if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
            {
                return 2;
            }
            if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
            {
                return 3;
            }
            if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0)
            {
                return 4;
            }
            if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
            {
                return 5;
            }
            if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)
            {
                return 6;
            }
            if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
            {
                return 7;
            }
            if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
            {
                return 8;
            }
            if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
            {
                return 9;
            }
            if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
            {
                return 10;
            }
            if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
            {
                return 11;
            }
        }
        return -1;
    }

    public int map_num_get(GameLib app)
    {
        return app.scr_hensu[299];
    }

    /// <summary>
    /// Returns the whole flag, whereas the ride checks above use only its low byte.
    /// </summary>
    public int get_ride_num(GameLib app)
    {
        return app.scr_flg[KEY_DIR_23];
    }

    /// <summary>
    /// Shifts the stored next-position points when the view jumps a full map width or height. Bits
    /// 1 and 4 shift x, and bits 2 and 8 shift y. With flg 1, norisiro 3 and scr_max_x 1200, each x
    /// moves by -6 + 1200 = 1194. Nothing happens when sys_save[KEY_DIR_14] is 1 or no next
    /// position is set.
    /// </summary>
    public void route_search_loop(GameLib app, int flg, int norisiro)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            return;
        }

        int y = 0;
        int x = 0;
        int v = 0;
        int u = 0;
        norisiro *= 2;

        if ((flg & 1) != 0)
        {
            u = -norisiro;
            x = app.scr_max_x;
        }
        else if ((flg & 4) != 0)
        {
            u = norisiro;
            x = -app.scr_max_x;
        }

        if ((flg & 2) != 0)
        {
            v = -norisiro;
            y = app.scr_max_y;
        }
        else if ((flg & 8) != 0)
        {
            v = norisiro;
            y = -app.scr_max_y;
        }

        if (app.ply_next_pos_x != -1)
        {
            app.ply_next_pos_x += (short)(u + x);
            app.ply_next_pos_y += (short)(v + y);
            app.ply_next_pos_start_x += (short)(u + x);
            app.ply_next_pos_start_y += (short)(v + y);
            // The display, old and correction points move only when they are set, since -1 marks
            // them unset.
            if (app.ply_next_pos_disp_x != -1)
            {
                app.ply_next_pos_disp_x += (short)(u + x);
                app.ply_next_pos_disp_y += (short)(v + y);
            }
            if (app.ply_next_pos_old_x != -1)
            {
                app.ply_next_pos_old_x += (short)(u + x);
                app.ply_next_pos_old_y += (short)(v + y);
            }
            if (app.ply_next_hosei_x != -1)
            {
                app.ply_next_hosei_x += (short)(u + x);
                app.ply_next_hosei_y += (short)(v + y);
            }
            
            int num;
            int px;
            Pnt.Point2D outdata_next = new Pnt.Point2D(0, 0);

            outdata_next = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.ply_next_pos_disp_x, app.ply_next_pos_disp_y, app.ply_next_talk_id);
            // A negative x from next_map_posi_get is a signal, and both parts are negated back.
            // The target is then re-issued through ply_next_pos_set with -2, and the stored and
            // display points are cleared. Otherwise next_map_posi_ctrl supplies the new next
            // position.
            if (outdata_next.x < 0)
            {
                outdata_next.x *= -1;
                outdata_next.y *= -1;
                app.ply_next_pos_x = -1;
                app.ply_next_pos_y = -1;
                ply_next_pos_set(app, outdata_next.x, outdata_next.y, -2);
                app.ply_next_pos_disp_x = -1;
                app.ply_next_pos_disp_y = -1;
            }
            else
            {
                outdata_next = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                num = outdata_next.x;
                px = outdata_next.y;
                app.ply_next_pos_x = (short)num;
                app.ply_next_pos_y = (short)px;
            }
        }
    }

    private void sys_dialog_ctrl_init(GameLib app)
    {
        sys_dialog_titile = string.Empty;
        sys_dialog_msg = string.Empty;
    }

    /// <summary>
    /// Shows the pending dialog once, then zeroes every joystick state field and resets sys_key so
    /// no input carries over past the dialog. Only the title is cleared, and the message stays
    /// until the next request.
    /// </summary>
    private void sys_dialog_ctrl(GameLib app)
    {
        if (sys_dialog_titile != string.Empty)
        {
            app.diaStr = sys_dialog_titile;
            app.diaSubStr = sys_dialog_msg;
            dialog(app, string.Empty);
            app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyPad = 0L;
            sys_key_init(-1, -1);
            sys_dialog_titile = string.Empty;
        }
    }

    private void sys_dialog_req(GameLib app, string title, string msg)
    {
    }

    /// <summary>
    /// Allocates the three delegate slots of every row and resets the count and the three menu
    /// return flags. menu_work_init only clears slots, so it depends on this having run.
    /// </summary>
    private void menu_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            this.menu_func_tbl[i] = new Delegate[3];
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        this.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }

    private void menu_work_init()
    {
        for (int i = 0; i < this.menu_func_tbl.Length; i++)
        {
            this.menu_func_tbl[i][0] = null;
            this.menu_func_tbl[i][1] = null;
            this.menu_func_tbl[i][2] = null;
        }
        this.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        this.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }

    /// <summary>
    /// Pushes only when there is room and the next row is empty. A full stack drops the request
    /// without notice.
    /// </summary>
    private void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret)
    {
        if (this.delegate_idx < this.menu_func_tbl.Length && this.menu_func_tbl[this.delegate_idx][0] == null)
        {
            this.menu_func_tbl[this.delegate_idx][0] = func_ctrl;
            this.menu_func_tbl[this.delegate_idx][1] = func_draw;
            this.menu_func_tbl[this.delegate_idx][2] = func_ret;
            this.delegate_idx++;
        }
    }

    /// <summary>
    /// Pops the top row, and does nothing on an empty stack.
    /// </summary>
    private void kill_menu()
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][0] = null;
            this.menu_func_tbl[this.delegate_idx - 1][1] = null;
            this.menu_func_tbl[this.delegate_idx - 1][2] = null;
            this.delegate_idx--;
        }
    }

    /// <summary>
    /// Calls slot idx of the top row (0 control, 1 draw, 2 return) after recording idx in
    /// menu_func_exec_idx. A callback that pushes or pops changes which row later calls reach.
    /// </summary>
    private void menu_exec(GameLib app, int idx)
    {
        if (this.delegate_idx > 0)
        {
            this.menu_func_exec_idx = idx;
            this.menu_func_tbl[this.delegate_idx - 1][idx](app);
        }
    }

    /// <summary>
    /// Pops every row without calling any return delegate.
    /// </summary>
    private void kill_menu_all()
    {
        while (this.delegate_idx > 0)
        {
            this.kill_menu();
        }
    }

    /// <summary>
    /// Calls each top row's return delegate until the stack is empty. That only ends if each return
    /// delegate pops its own row. It then clears bit 0x10 of mnuFlg (-17 is ~16), requests a map
    /// redraw and clears both soft-key modes.
    /// </summary>
    private void kill_menu_ret_all(GameLib app)
    {
        while (this.delegate_idx > 0)
        {
            this.menu_func_tbl[this.delegate_idx - 1][2](app);
        }
        app.mnuFlg &= -17;
        app.map_rewrite_flg = 1;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    /// <summary>
    /// Draws the size of the difference and picks type 1 when num is smaller or type 2 when it is
    /// larger. For 30 against 45 it draws 15 with type 1. When the two are equal num is left
    /// unchanged, so num itself is drawn with type 0.
    /// </summary>
    private void para_num_draw(GameLib app, int num, int num2, int x, int y, int size)
    {
        int type = 0;
        if (num - num2 < 0)
        {
            type = 1;
            num = num2 - num;
        }
        else if (num - num2 > 0)
        {
            type = 2;
            num -= num2;
        }
        draw_kazu_img(app, num, 1, x, y, type, size);
    }

    /// <summary>
    /// Draws the size of the difference, as para_num_draw does. When the two are equal, num itself
    /// is drawn.
    /// </summary>
    private void para_num_str_draw(GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx)
    {
        int col = 16777215; // 0xFFFFFF
        if (num - num2 < 0)
        {
            col = 16711680; // 0xFF0000
            num = num2 - num;
        }
        else if (num - num2 > 0)
        {
            col = 255; // 0xFF
            num -= num2;
        }
        draw_kazu_str_sub(app, num, 1, x, y, size, mode, ofx, 0);
    }

    /// <summary>
    /// Draws a bust with optional expression overlays, returning early when the chr's image is not
    /// loaded. all_ptn holds four values per pattern: an anchor x and y, then width and height.
    /// Overlays are clipped to the bust's rectangle: num9 and num10 trim the left and top and shift
    /// the source, while num7 and num8 go negative to trim the right and bottom. An overlay
    /// starting 5 px left of x is drawn 5 px further right, from source offset 5, and 5 px
    /// narrower.
    /// </summary>
    private void menu_bup_draw_sub(GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin, int key = 0, int cen_flg = 0)
    {
        int hyoujyou_ofs_idx1 = -1;
        int hyoujyou_ofs_idx2 = -1;
        int n_c;
        int n_d;
        int n_f;
        int col_par = 100;
        int n_h;
        int ofx = 0;
        int num7;
        int num8;
        int num9;
        int num10;
        int img_wd = app.all_idx[(int)menu_bup_start_tbl[chr]];

        if (shared_data.all_img[img_wd] == -1)
        {
            return;
        }

        // gray_flg 1 uses the fixed percentage KEY_DIR_ANA_ALL. Values 2 and up take the pulsing
        // percentage for battle or the field, and 3 further scales it by KEY_DIR_ANA_ALL/100.
        if (gray_flg == 1)
        {
            col_par = KEY_DIR_ANA_ALL;
        }
        else if (gray_flg >= 2)
        {
            if (app.battle_flg && app.btl_pha != 8 && app.btl_pha != 9)
            {
                col_par = b_icade_col_par_get();
            }
            else
            {
                col_par = icade_col_par_get(1);
            }
            if (gray_flg == 3)
            {
                col_par = col_par * KEY_DIR_ANA_ALL / 100;
            }
        }

        n_h = menu_bup_start_tbl[chr];
        // For chr below 6, mode picks an offset from the chr's base pattern. For other chr, mode 7
        // uses 705 + 9 per chr past 6, and mode 2 uses 709 + 9 per chr once the chr's scr_hensu
        // value reaches KEY_DIR_17, lowering the bust while it is under KEY_DIR_20.
        if (chr < 6)
        {
            if (mode == 4)
            {
                n_h += 14;
            }
            else if (mode == 5)
            {
                n_h += KEY_DIR_SC_DN;
            }
            else
            {
                switch (mode)
                {
                    case 0:
                        n_h += KEY_DIR_5;
                        break;
                    case 6:
                        n_h += KEY_DIR_6;
                        break;
                    case 2:
                        n_h += KEY_DIR_7;
                        break;
                }
            }
        }
        else if (mode == 7)
        {
            n_h = 705 + (chr - 6) * 9;
        }
        else if (mode == 2)
        {
            if (app.scr_hensu[248 + (chr - 6)] >= KEY_DIR_17)
            {
                n_h = 709 + (chr - 6) * 9;
            }
            if (app.scr_hensu[248 + (chr - 6)] < KEY_DIR_20)
            {
                y += KEY_DIR_1;
            }
        }

        n_f = n_h * 4;
        if (cen_flg != 0)
        {
            x -= app.all_ptn[n_f + 2] / 2;
        }
        // n_c and n_d are the bust's top-left corner, taking the anchor and half the ofs_w strip
        // into account.
        n_c = x - (app.all_ptn[n_f] - ofs_w / 2);
        n_d = y - app.all_ptn[n_f + 1];
        draw_ptn_sub2(app, n_h, x, y, 100, 100, 0, 100, col_par, ofs_w / -2, 0, ofs_w, 0, 0, 0);

        if (key != 0)
        {
            int keyw = get_ptn_width(app, n_h);
            int keyh = get_ptn_height(app, n_h);
            // A touch key covering the bust's full pattern size is registered at (x, y).
            sys_key_req(key, x, y, keyw, keyh, 1, 2);
        }

        if (chr < 6)
        {
            if (hyoujyou != 0)
            {
                hyoujyou_ofs_idx1 = hyoujyou - 1;
                hyoujyou_ofs_idx2 = 7 + (hyoujyou - 1);
            }

            int numA = 0;
            num8 = numA;
            num7 = numA;
            num10 = numA;
            num9 = numA;

            if (hyoujyou_ofs_idx1 >= 0)
            {
                if (n_c + this.stat_hyoujyou_ofs_tbl[chr, 0] < x)
                {
                    num9 = x - (n_c + this.stat_hyoujyou_ofs_tbl[chr, 0]);
                    num7 -= num9;
                }
                if (n_d + this.stat_hyoujyou_ofs_tbl[chr, 1] < y)
                {
                    num10 = y - (n_d + this.stat_hyoujyou_ofs_tbl[chr, 1]);
                    num8 -= num10;
                }
                if (n_c + this.stat_hyoujyou_ofs_tbl[chr, 0] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 2] > x + app.all_ptn[n_f + 2])
                {
                    num7 -= n_c + this.stat_hyoujyou_ofs_tbl[chr, 0] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 2] - (x + app.all_ptn[n_f + 2]);
                }
                if (n_d + this.stat_hyoujyou_ofs_tbl[chr, 1] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 3] > y + app.all_ptn[n_f + 3])
                {
                    num8 -= n_d + this.stat_hyoujyou_ofs_tbl[chr, 1] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 3] - (y + app.all_ptn[n_f + 3]);
                }

                draw_ptn_sub2(app, this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1, n_c + this.stat_hyoujyou_ofs_tbl[chr, 0] + num9, n_d + this.stat_hyoujyou_ofs_tbl[chr, 1] + num10, 100, 100, 0, 100, col_par, num9, num10, num7, num8, 0, 0);
            }

            // The second overlay is clipped only on the right and bottom, so its left and top
            // edges are drawn unclipped.
            num7 = num8 = 0;
            if (hyoujyou_ofs_idx2 >= 0)
            {
                if (n_c + this.stat_hyoujyou_ofs_tbl[chr, 2] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx2) * 4 + 2] > x + app.all_ptn[n_f + 2])
                {
                    num7 -= n_c + this.stat_hyoujyou_ofs_tbl[chr, 2] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx2) * 4 + 2] - (x + app.all_ptn[n_f + 2]);
                }
                if (n_d + this.stat_hyoujyou_ofs_tbl[chr, 3] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx2) * 4 + 3] > y + app.all_ptn[n_f + 3])
                {
                    num8 -= n_d + this.stat_hyoujyou_ofs_tbl[chr, 3] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx2) * 4 + 3] - (y + app.all_ptn[n_f + 3]);
                }

                draw_ptn_sub2(app, this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx2, n_c + this.stat_hyoujyou_ofs_tbl[chr, 2], n_d + this.stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, col_par, 0, 0, num7, num8, 0, 0);
            }
        }
        else if (app.scr_hensu[248 + (chr - 6)] >= KEY_DIR_17 && hyoujyou != 0)
        {
            // The condition groups as (mode 2 and expression 2) or value at least KEY_DIR_22. Only
            // the first overlay is drawn, placed from the otomon table row for the chr's value
            // minus KEY_DIR_17.
            if (mode == 2 && hyoujyou == 2 || app.scr_hensu[248 + (chr - 6)] >= KEY_DIR_22)
            {
                hyoujyou_ofs_idx1 = hyoujyou - 1;

                int numA = 0;
                num8 = numA;
                num7 = numA;
                num10 = numA;
                num9 = numA;
                if (hyoujyou_ofs_idx1 >= 0)
                {
                    if (n_c + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][0] < x)
                    {
                        num9 = x - (n_c + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][0]);
                        num7 -= num9;
                    }
                    if (n_d + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][1] < y)
                    {
                        num10 = y - (n_d + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][1]);
                        num8 -= num10;
                    }
                    if (n_c + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][0] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 2] > x + app.all_ptn[n_f + 2])
                    {
                        num7 -= n_c + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][0] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 2] - (x + app.all_ptn[n_f + 2]);
                    }
                    if (n_d + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][1] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 3] > y + app.all_ptn[n_f + 3])
                    {
                        num8 -= n_d + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][1] + app.all_ptn[(this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1) * 4 + 3] - (y + app.all_ptn[n_f + 3]);
                    }

                    draw_ptn_sub2(app, this.stat_hyoujyou_start_tbl[chr] + hyoujyou_ofs_idx1, n_c + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][0] + num9, n_d + this.otomon_hyoujyou_ofs_tbl[app.scr_hensu[248 + (chr - 6)] - KEY_DIR_17][1] + num10, 100, 100, 0, 100, col_par, num9, num10, num7, num8, 0, 0);
                }
            }
        }
    }
}
