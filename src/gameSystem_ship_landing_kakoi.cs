public partial class gameSystem
{
    /// <summary>
    /// Works out the collision value of a map cell for walking, riding and landing, and also keeps
    /// a list of enclosure characters and remaps dice images. map_data_get reads the base cell
    /// value, masked to 12 bits, and may swap in the overlay value. As side effects it writes
    /// app.map_hit_base and app.map_hit_umi. map_hit_get adjusts the player's result from that
    /// call, using the ride state in scr_flg[37], the enclosures and map_toti_hanten. The landing
    /// checks set ship_chk_cancel or clear scr_flg[37] around land_hit_chk and restore them
    /// afterwards, which changes the ride branch of map_hit_get for any lookup made meanwhile.
    /// kakoi_init must empty the enclosure list before kakoi_req fills it. saikoro_ptn_chg_tbl
    /// holds the per-type image remaps read by sai_change_set.
    /// </summary>
    private sbyte[][] saikoro_ptn_chg_tbl;

    public int map_data_get(GameLib app, int mx, int my)
    {
        int hit;
        // Out-of-range coordinates return atrWlk[1] without touching map_hit_base or map_hit_umi,
        // so both keep the values from the previous lookup.
        if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y)
        {
            return app.atrWlk[1];
        }
        hit = app.map_data[mx][my] & 0xFFF;
        app.map_hit_base = hit;
        app.map_hit_umi = 0;
        // map_hit_umi is set when the base value lies in (atrWlk[1], atrWlk[3]] and atrWlkCnt[3]
        // is positive. Failing that, a cell with an overlay (map_ex_data not -1) gets its overlay
        // value tested by the same rule.
        if (app.atrWlkCnt[3] > 0 && hit > app.atrWlk[1] && hit <= app.atrWlk[3])
        {
            app.map_hit_umi = 1;
        }
        else if (app.map_ex_data[mx][my] != -1)
        {
            int exHit = app.map_ex_data_hit[mx][my] & 0xFFF;
            if (app.atrWlkCnt[3] > 0 && exHit > app.atrWlk[1] && exHit <= app.atrWlk[3])
            {
                app.map_hit_umi = 1;
            }
        }
        // The overlay value replaces the result only when the base value is below atrWlk[1] or
        // map_hit_umi was set. A base value above atrWlk[3] with no flag is kept as it is.
        if ((hit < app.atrWlk[1] || app.map_hit_umi != 0) && app.map_ex_data[mx][my] != -1)
        {
            hit = app.map_ex_data_hit[mx][my] & 0xFFF;
        }
        return hit;
    }

    public int map_hit_get(GameLib app, int num, int mx, int my, int mode = 0)
    {
        int hit = map_data_get(app, mx, my);
        // Only the player index gets adjusted values; every other character gets the plain map
        // value.
        if (num != app.plyIdx)
        {
            return hit;
        }
        if (kotei_flo_chk(app, mx, my) != 0)
        {
            hit = move_ok_hit_get(app);
        }
        // A nonzero mode forces the enclosure rule even while riding. kakoi_wlk_chk returns 1 to
        // pass the cell, 0 to turn it into atrWlk[1], and -1 to leave the value unchanged.
        if (mode != 0 || (app.scr_flg[37] == 0 && app.scr_flg[82] == 0))
        {
            int kakoi = kakoi_wlk_chk(app, mx, my);
            if (kakoi != -1)
            {
                hit = kakoi != 0 ? move_ok_hit_get(app) : app.atrWlk[1];
            }
        }
        else if (app.ship_chk_cancel == 0)
        {
            // Ride 2 passes every cell. Ride 5 passes the two ranges or put tile 128. Any other
            // ride value passes [atrWlk[21], atrWlk[3]], maps flagged values in (atrWlk[3],
            // atrWlk[19]] through map_toti_hanten, and turns other values into atrWlk[1]. A value
            // equal to atrWlk[1] stays unchanged.
            int rideType = app.scr_flg[37];
            if (rideType == 2)
            {
                hit = move_ok_hit_get(app);
            }
            else if (rideType == 5)
            {
                int putTile = app.map_data_put[mx][my] & 0xFFFF;
                bool water = hit >= app.atrWlk[21] && hit <= app.atrWlk[3];
                bool shore = hit >= app.atrWlk[8] && hit <= app.atrWlk[19];
                if (water || shore || putTile == 128)
                {
                    hit = move_ok_hit_get(app);
                }
            }
            else if (hit >= app.atrWlk[21] && hit <= app.atrWlk[3])
            {
                hit = move_ok_hit_get(app);
            }
            else if (app.map_hit_umi != 0 && hit > app.atrWlk[3] && hit <= app.atrWlk[19])
            {
                hit = map_toti_hanten(app, hit);
            }
            else if (hit < app.atrWlk[1] || (hit > app.atrWlk[1] && app.map_hit_umi == 0))
            {
                hit = app.atrWlk[1];
            }
        }
        return hit;
    }

    private int map_toti_hanten(GameLib app, int hit)
    {
        // Thresholds are tried in order, and only those with a positive count are used. The first
        // atrWlk[idx] that hit does not exceed picks the paired value. For example, a hit above
        // atrWlk[8..11] but not above atrWlk[12] returns atrWlk[19]. A hit with no match is
        // returned unchanged.
        if (hit <= app.atrWlk[22] && app.atrWlkCnt[22] > 0)
        {
            return app.atrWlk[1];
        }
        int[,] swapTbl = new int[,]
        {
            { 8, 9 }, { 9, 8 }, { 10, 11 }, { 11, 10 },
            { 12, 19 }, { 13, 18 }, { 14, 17 }, { 15, 16 },
            { 16, 15 }, { 17, 14 }, { 18, 13 }, { 19, 12 }
        };
        for (int i = 0; i < swapTbl.GetLength(0); i++)
        {
            int idx = swapTbl[i, 0];
            if (hit <= app.atrWlk[idx] && app.atrWlkCnt[idx] > 0)
            {
                return app.atrWlk[swapTbl[i, 1]];
            }
        }
        return hit;
    }

    private int ship_oriru_chk(GameLib app)
    {
        // ship_chk_cancel stays 1 while land_hit_chk runs and is cleared before returning on every
        // path.
        app.ship_chk_cancel = 1;
        int result = 0;
        int ply = app.plyIdx;
        // Passes the facing and a step of 60 to muki_pos_get to get the target coordinates.
        int nextX = muki_pos_get(app, 0, app.gchr_x[ply], app.gchr_muki[ply], 60);
        int nextY = muki_pos_get(app, 1, app.gchr_y[ply], app.gchr_muki[ply], 60);
        if (land_hit_chk(app, ply, nextX, nextY) != 0)
        {
            int chrIdx = chr_idx_search(app, ply, (short)nextX, (short)nextY, 1);
            // Landing needs an empty target or a character of type 11 there. Even then, put tile
            // 59, the only range in blockTbl, cancels it.
            if (chrIdx < 0 || app.gchr_char_type[chrIdx] == 11)
            {
                int[,] blockTbl = new int[,] { { 0, 59, 59 } };
                result = 1;
                int tile = app.map_data_put[nextX / 60][nextY / 60] & 0xFFFF;
                for (int i = 0; i < blockTbl.GetLength(0); i++)
                {
                    if (blockTbl[i, 0] == 0 && tile >= blockTbl[i, 1] && tile <= blockTbl[i, 2])
                    {
                        result = 0;
                        break;
                    }
                }
            }
        }
        app.ship_chk_cancel = 0;
        return result;
    }

    private int airship_oriru_chk(GameLib app, int mode)
    {
        return landing_chk(app, mode);
    }

    private int rikka_oriru_chk(GameLib app, int mode)
    {
        return landing_chk(app, mode);
    }

    private int landing_chk(GameLib app, int mode)
    {
        int result = 0;
        int[,] landTbl = new int[,]
        {
            { 0, 16, 35 }, { 0, 53, 53 }, { 0, 75, 101 }, { 0, 112, 112 }, { 0, 114, 115 },
            { 0, 117, 117 }, { 0, 120, 120 }, { 0, 122, 123 }, { 0, 125, 125 }, { 1, 35, 36 }
        };
        int ply = app.plyIdx;
        // The ride flag is cleared only around land_hit_chk and restored before the character and
        // talk checks.
        sbyte saveRide = app.scr_flg[37];
        app.scr_flg[37] = 0;
        short posX = app.gchr_x[ply];
        short posY = app.gchr_y[ply];
        if (mode == 2)
        {
            // Mode 2 snaps the centre to the 60-unit grid. For example, x=130 with width 60 gives
            // (130+30)/60*60 = 120.
            posX = (short)((app.gchr_x[ply] + app.gchr_atr_size_x[ply] / 2) / 60 * 60);
            posY = (short)((app.gchr_y[ply] + app.gchr_atr_size_y[ply] / 2) / 60 * 60);
        }
        int landHit = land_hit_chk(app, ply, posX, posY);
        app.scr_flg[37] = saveRide;
        // All three must hold: land_hit_chk nonzero, no character hit and no talk target, both
        // reported as -1.
        if (landHit != 0 && chr_hit_chk2(app, ply, posX, posY) == -1 && talk_chk(app, ply, posX, posY, app.gchr_move_muki[ply], 0) == -1)
        {
            int cellX = posX / 60;
            int cellY = posY / 60;
            int tile = app.map_data_put[cellX][cellY] & 0xFFFF;
            bool found = false;
            // The first scan matches only kind-0 rows against the put tile.
            for (int i = 0; i < landTbl.GetLength(0); i++)
            {
                if (landTbl[i, 0] == 0 && tile >= landTbl[i, 1] && tile <= landTbl[i, 2])
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                int exTile = app.map_ex_data[cellX][cellY];
                for (int i = 0; i < landTbl.GetLength(0); i++)
                {
                    // With no overlay (-1) the first pass accepts at once. Otherwise the overlay
                    // must fall in a kind-1 row, which here is only 35..36.
                    if (exTile == -1 || (landTbl[i, 0] == 1 && exTile >= landTbl[i, 1] && exTile <= landTbl[i, 2]))
                    {
                        result = 1;
                        break;
                    }
                }
            }
        }
        return result;
    }

    private int airship_typ_get(GameLib app)
    {
        // Always returns 2, whatever app holds.
        return 2;
    }

    private void kakoi_init(GameLib app)
    {
        app.kakoi_cnt = 0;
    }

    private void kakoi_req(GameLib app, int num)
    {
        // Entries keep their call order. kakoi_hit_chk and kakoi_wlk_chk scan in that order and
        // return the first match.
        app.kakoi_num[app.kakoi_cnt] = num;
        app.kakoi_cnt++;
    }

    private int kakoi_hit_chk(GameLib app, int num)
    {
        int posX = app.gchr_x[num];
        int posY = app.gchr_y[num];
        for (int i = 0; i < app.kakoi_cnt; i++)
        {
            int kakoi = app.kakoi_num[i];
            // The containment test uses raw coordinates, with the right and bottom edges excluded.
            if (posX >= app.gchr_x[kakoi] && posX < app.gchr_x[kakoi] + app.gchr_atr_size_x[kakoi]
                && posY >= app.gchr_y[kakoi] && posY < app.gchr_y[kakoi] + app.gchr_atr_size_y[kakoi])
            {
                return kakoi;
            }
        }
        return -1;
    }

    private int kakoi_wlk_chk(GameLib app, int mx, int my)
    {
        for (int i = 0; i < app.kakoi_cnt; i++)
        {
            int kakoi = app.kakoi_num[i];
            int left = app.gchr_x[kakoi] / 60;
            int top = app.gchr_y[kakoi] / 60;
            int width = app.gchr_atr_size_x[kakoi] / 60;
            int height = app.gchr_atr_size_y[kakoi] / 60;
            if (mx >= left && mx < left + width && my >= top && my < top + height)
            {
                // Inside an enclosure only the cell (left+1, top+2) passes. For example, an
                // enclosure at x=120, y=60 of size 180x180 covers cells 2..4 by 1..3, and only
                // cell (3,3) returns 1.
                return (mx == left + 1 && my == top + 2) ? 1 : 0;
            }
        }
        return -1;
    }

    private void airship_ori_pos_hosei(GameLib app)
    {
        int ply = app.plyIdx;
        int talk = talk_chk(app, ply, app.gchr_x[ply], app.gchr_y[ply], app.gchr_move_muki[ply], 256);
        // The airship object is snapped to the player's grid-aligned centre only when talk_chk
        // returns a positive value or ride state 5 is active.
        if (talk > 0 || app.scr_flg[37] == 5)
        {
            app.air_ship_obj_x = (short)((app.gchr_x[ply] + app.gchr_atr_size_x[ply] / 2) / 60 * 60);
            app.air_ship_obj_y = (short)((app.gchr_y[ply] + app.gchr_atr_size_y[ply] / 2) / 60 * 60);
        }
    }

    private bool airship_top_chk(GameLib app, int num)
    {
        // True only for the player while scr_flg[37] is 2 and air_ship_ofy has reached 9.
        return num == app.plyIdx && app.scr_flg[37] == 2 && app.air_ship_ofy >= 9;
    }

    private void sai_change_set(GameLib app, int num)
    {
        // gchr_spc minus 5 selects the row, and image numbers from 88 upward index into it. For
        // example, image 90 uses entry 2. An index outside the row falls back to entry 0.
        int tblIdx = app.gchr_spc[num] - 5;
        int ptn = app.gchr_image_num[num] - 88;
        if (ptn < 0 || ptn >= saikoro_ptn_chg_tbl[tblIdx].Length)
        {
            ptn = 0;
        }
        app.gchr_image_num[num] = saikoro_ptn_chg_tbl[tblIdx][ptn];
    }

    private int touch_mov_cel_chk(GameLib app, int num, int movflg)
    {
        // A nonzero sys_save[28] turns this check off for every caller.
        if (app.sys_save[28] != 0)
        {
            return 0;
        }
        // Returns 1 only for indices 0 and 1, with movflg other than 4, no message wait and both
        // next-position coordinates set.
        if (num < 2 && movflg != 4 && app.scr_msg_wait == 0 && app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
        {
            return 1;
        }
        return 0;
    }
}
