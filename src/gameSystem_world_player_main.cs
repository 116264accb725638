/*
 * Drives the world map screen: it builds the list of map points the story state allows, moves a
 * cursor between them with the direction keys, pages between map sheets with a slide, and on
 * confirmation sets up a warp to the chosen point. world_point_list_set filters world_point_tbl2
 * through world_point_draw_chk and registers each visible point's screen position with
 * reqIdxSelCtrl, so app.shop_item_list, app.shop_price_list and the IdxSelCtrl arrays share one
 * index, app.selUse. player_world_main runs once per frame on app.joyTrg and app.joyCnt, calls
 * getIdxSelCtrl to move the cursor, and rebuilds the point list and the moving objects whenever
 * the page changes. world_obj_init must run for a page before world_obj_draw animates it, because
 * drawing only advances the counters that init seeds.
 */
using UnityEngine;
using UnityEngine.UI;
// デバッグ用
using Debug = UnityEngine.Debug;
using System.Xml.Schema;

public partial class gameSystem{

	/// <summary>
	/// These four arrays are parallel and indexed by entry slot. Only slots below lenIdxSelCtrl are
	/// live, and their capacity is posIdxSelCtrl.Length.
	/// </summary>
	private Pos2Int[] posIdxSelCtrl;		//! インデックス見出し位置
	private Pos2Int[] disIdxSelCtrl;		//! 見出し相対位置
	private int[] numIdxSelCtrl;			//! 見出し番号
	private int[] typIdxSelCtrl;			//! 見出し区分

    // スクリプト側から見出し移動に
    // 関する情報をもらうためのCSV
    // Rows {from num, from typ, direction, to num, to typ} (getDefSetIdxSelCtrl): none, the world
    // map cursor goes by position alone.
    private int[][] defSetIdxSelCtrl = new int[0][];
    // Moving objects drawn over each world map page (ten shorts each): none.
    private short[][] world_obj_data_tbl = { new short[0], new short[0], new short[0] };
    /// <summary>
    /// Records of ten shorts, addressed as j * 10. Only type-2 objects in world_obj_init and
    /// world_obj_draw read them.
    /// </summary>
    private short[] world_obj_parts_tbl;

    // 冒険マップ表示用
    private int world_point_draw_chk(GameLib app,int world, int idx, int single_chk_idx) {
        // Returns 1 when point idx of the given world may be shown and 0 otherwise. With
        // single_chk_idx of -1, a grouped point counts as shown when any of its sub-entries
        // passes. With any other value, only that one sub-entry is tested.
        int ret = 0;

        // A row whose column 0 is not -1 is a single point and carries its own condition. A row
        // with -1 there is a group: column 1 is the first world_point_tbl_sub row and column 2 is
        // how many rows follow.
        if (world_point_tbl2[world][idx][0] != -1) {
            // Column 2 picks the source (0 for scr_hensu, 1 for scr_flg), column 3 is the slot and
            // column 4 the minimum. For example, {.., .., 0, 100, 3, ..} shows the point once
            // scr_hensu[100] >= 3.
            if ((world_point_tbl2[world][idx][2] == 0 && app.scr_hensu[world_point_tbl2[world][idx][3]] >= world_point_tbl2[world][idx][4]) ||
                (world_point_tbl2[world][idx][2] == 1 && app.scr_flg[world_point_tbl2[world][idx][3]] >= world_point_tbl2[world][idx][4])) {
                // A second, hiding test follows. Column 5 of -1 skips it. Otherwise the point
                // stays visible only while scr_hensu[col5] lies outside col6..col7, so with 200,
                // 1, 4 it is hidden while scr_hensu[200] is between 1 and 4.
                if (world_point_tbl2[world][idx][5] == -1 || app.scr_hensu[world_point_tbl2[world][idx][5]] < world_point_tbl2[world][idx][6] ||
                    app.scr_hensu[world_point_tbl2[world][idx][5]] > world_point_tbl2[world][idx][7]) {
                    ret = 1;
                }
            }
        } else {
            if (single_chk_idx == -1) {
                // The loop runs over the group's sub-rows from col1 to col1 + col2 - 1. It uses
                // the same column layout as a single point.
                for (int i = world_point_tbl2[world][idx][1]; i < world_point_tbl2[world][idx][1] + world_point_tbl2[world][idx][2]; i++) {
                    if ((world_point_tbl_sub[i][2] == 0 && app.scr_hensu[world_point_tbl_sub[i][3]] >= world_point_tbl_sub[i][4]) ||
                        (world_point_tbl_sub[i][2] == 1 && app.scr_flg[world_point_tbl_sub[i][3]] >= world_point_tbl_sub[i][4])) {
                        if (world_point_tbl_sub[i][5] == -1 || app.scr_hensu[world_point_tbl_sub[i][5]] < world_point_tbl_sub[i][6] ||
                            app.scr_hensu[world_point_tbl_sub[i][5]] > world_point_tbl_sub[i][7]) {
                            ret = 1;
                            // One passing sub-entry is enough to show the whole group.
                            break;
                        }
                    }
                }
            } else {
                // Only sub-row col1 + single_chk_idx is tested. player_world_main uses this to
                // check the one destination picked with app.selAsk.
                if ((world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][2] == 0 &&
                     app.scr_hensu[world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][3]] >=
                     world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][4]) ||
                    (world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][2] == 1 &&
                     app.scr_flg[world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][3]] >=
                     world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][4])) {
                    if (world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][5] == -1 ||
                        app.scr_hensu[world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][5]] <
                        world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][6] ||
                        app.scr_hensu[world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][5]] >
                        world_point_tbl_sub[world_point_tbl2[world][idx][1] + single_chk_idx][7]) {
                        ret = 1;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Rebuilds the list of visible points for the current page. app.shop_item_list holds point row
    /// numbers, app.shop_price_list holds a 1/0 mark per entry, and the IdxSelCtrl arrays hold
    /// positions, all written at the same index, app.have_item_list_max2.
    /// </summary>
    private void world_point_list_set(GameLib app) {
        int i, j;
        int world;

        // The page is chosen in priority order: a nonzero zukan_jump_flg gives that value minus
        // one, then the kept page genFlgKeep, then genFlg. player_world_main repeats the same
        // choice, so both functions look at the same rows.
        if (app.zukan_jump_flg!=0) {
            world = app.zukan_jump_flg - 1;
        } else if (app.itemIdxKeepFlag) {
            world = app.genFlgKeep;
        } else {
            world = app.genFlg;
        }
        int world_max = world_point_tbl2[world].Length;
        app.have_item_list_max2 = 0;

        // Resets the entry count, so leftover entries from the previous page cannot be selected.
        clearIdxSelCtrl();
        for (i = 0; i < world_max; i++) {
            if (world_point_draw_chk(app, world, i, -1)!=0) {
                // The mark defaults to 0 and becomes 1 when the destination's scr_hensu[4005 + id]
                // is still 0. Choosing a destination in player_world_main sets that slot to 1.
                app.shop_price_list[app.have_item_list_max2] = 0;

                if (world_point_tbl2[world][i][0] != -1) {
                    if (app.scr_hensu[4005 + world_point_tbl2[world][i][8]] == 0) {
                        app.shop_price_list[app.have_item_list_max2] = 1;
                    }

                    // The cursor position is columns 0 and 1. num is the row number and typ is the
                    // page, which are the keys getDefSetIdxSelCtrl matches on.
                    reqIdxSelCtrl(world_point_tbl2[world][i][0], world_point_tbl2[world][i][1], i, world);
                } else {
                    for (j = 0; j < world_point_tbl2[world][i][2]; j++) {
                        if (world_point_draw_chk(app, world, i, j)!=0) {
                            // A group is marked as soon as any of its currently visible
                            // sub-entries has an id in column 8 that has not yet been set.
                            if (app.scr_hensu[4005 + world_point_tbl_sub[world_point_tbl2[world][i][1] + j][8]] == 0) {
                                app.shop_price_list[app.have_item_list_max2] = 1;
                                break;
                            }
                        }
                    }

                    // A group has no position of its own, so its first sub-row's columns 0 and 1
                    // place the cursor.
                    reqIdxSelCtrl(world_point_tbl_sub[world_point_tbl2[world][i][1]][0],
                                  world_point_tbl_sub[world_point_tbl2[world][i][1]][1],
                                  i, world);
                }

                // The row number is stored only for visible points, so list index and row number
                // differ whenever a point is hidden.
                app.shop_item_list[app.have_item_list_max2++] = (short)i;
            }
        }
    }
    #region IdxSelCtrl
    /// <summary>
    /// The arrays must already be allocated. Every slot gets a fresh Pos2Int so that reqIdxSelCtrl
    /// and calcDistanceIdxSelCtrl can write .x and .y, and disIdxSelCtrl must be at least as long
    /// as posIdxSelCtrl.
    /// </summary>
    private void initIdxSelCtrl(){
		clearIdxSelCtrl();
		for (int i=0; i < this.posIdxSelCtrl.Length; i++) {
            this.posIdxSelCtrl [i] = new Pos2Int();
			this.disIdxSelCtrl [i] = new Pos2Int();
			this.numIdxSelCtrl [i] = 0;
			this.typIdxSelCtrl [i] = 0;
		}
	}

	private void clearIdxSelCtrl(){
		// Only the count is reset. Slot contents stay behind and are overwritten by the next
		// reqIdxSelCtrl calls.
		this.lenIdxSelCtrl = 0;
	}

	/// <summary>
	/// Appends one entry. Once posIdxSelCtrl is full, further requests are dropped without notice.
	/// </summary>
	private void reqIdxSelCtrl(int x,int y,int num=0,int typ=0){
		if (this.lenIdxSelCtrl < this.posIdxSelCtrl.Length) {
			this.posIdxSelCtrl [this.lenIdxSelCtrl].x = x;
			this.posIdxSelCtrl [this.lenIdxSelCtrl].y = y;
			this.numIdxSelCtrl [this.lenIdxSelCtrl]   = num;
			this.typIdxSelCtrl [this.lenIdxSelCtrl]   = typ;
			this.lenIdxSelCtrl++;
		}
	}

	/**
	 * idxの位置を基準に相対距離を算出
	 */
	private void calcDistanceIdxSelCtrl(int idx){
		// Each live entry gets its offset from entry idx. Entry idx itself gets (0, 0), which the
		// direction filters in getIdxSelCtrl then exclude.
		for (int i=0; i < this.lenIdxSelCtrl; i++) {
			this.disIdxSelCtrl [i].x = this.posIdxSelCtrl [i].x - this.posIdxSelCtrl [idx].x;
			this.disIdxSelCtrl [i].y = this.posIdxSelCtrl [i].y - this.posIdxSelCtrl [idx].y;
		}
	}

    //! CSVを読み込んで見出し移動を独自制御する
    private int getDefSetIdxSelCtrl(int idx, long trg)
    {
        // Returns the entry that the defSetIdxSelCtrl table assigns for this key press, or -1 so
        // the caller falls back to geometric search. While the table has no rows, the scan never
        // runs and the result is -1.
        int setNum = -1;
        if (trg != 0)
        {
            int i, j, num, typ, trgkey;
            num = this.numIdxSelCtrl[idx];
            typ = this.typIdxSelCtrl[idx];

            trgkey = -1;
            // 左
            if ((trg & 128L) != 0)
            {
                // Direction codes are right 0, up 1, left 2 and down 3. Left is checked first, so
                // when several direction bits are set the earliest test wins.
                trgkey = 2;
            }
            // 右
            else if ((trg & 64L) != 0)
            {
                trgkey = 0;
            }
            // 上
            else if ((trg & 1L) != 0)
            {
                trgkey = 1;
            }
            // 下
            else if ((trg & 8L) != 0)
            {
                trgkey = 3;
            }
            for (i = 0; i < this.defSetIdxSelCtrl.Length; i++)
            {
                // A row whose first column is -1 ends the table, so rows after it are ignored.
                if (this.defSetIdxSelCtrl[i][0] == -1)
                {
                    break;
                }
                // 指定のworldと移動方向が合致していて
                else if (num == this.defSetIdxSelCtrl[i][0] &&
                         typ == this.defSetIdxSelCtrl[i][1] &&
                         trgkey == this.defSetIdxSelCtrl[i][2])
                {
                    // 移動先の番号を探す
                    for (j = 0; j < this.lenIdxSelCtrl; j++)
                    {
                        // 移動先の移動方向数と
                        // 移動先の見出す数が一致するものを探す
                        if (j != idx &&
                            this.numIdxSelCtrl[j] == this.defSetIdxSelCtrl[i][3] &&
                            this.typIdxSelCtrl[j] == this.defSetIdxSelCtrl[i][4])
                        {
                            // The first live entry other than the current one whose num and typ
                            // match the row's target wins. A matching row with no such entry lets
                            // the scan continue with later rows.
                            setNum = j;
                            break;
                        }
                    }
                    if (setNum != -1)
                    {
                        break;
                    }
                }
            }
        }
        return setNum;
    }
    private int getIdxSelCtrl(int idx,long trg){
		// With one entry or none, or with no key bits, the index comes back unchanged. A
		// table-defined jump takes precedence over the geometric search.
		if (this.lenIdxSelCtrl > 1  && trg !=0) {
			int defIdx	= getDefSetIdxSelCtrl(idx, trg);
			if (-1 != defIdx) {
				idx = defIdx;
			} else {
				int i, j, prm, tmp, num;
				int[] sarList = new int[this.lenIdxSelCtrl];
				SORT_EXE[] typ_data;
				// Candidates must lie within 160 pixels on the cross axis. Along the axis the
				// field is treated as 960 wide and 640 high when wrapping.
				int LIMIT_X = 160;
				int LIMIT_Y = 160;

				// 見出し位置を保持して、相対座標を算出
				this.calcDistanceIdxSelCtrl (idx);

				// 左移動
				if ((trg & 128L) != 0) {
					num	= 0;
					for (i = 0; i < this.lenIdxSelCtrl; i++) {
						// An entry counts for left when its horizontal offset beats its vertical
						// one and its vertical offset is under 160. Entries on both sides qualify
						// so the cursor can wrap past the screen edge.
						prm	= abs(this.disIdxSelCtrl [i].x);
						tmp	= abs(this.disIdxSelCtrl [i].y);
						if (prm > tmp && tmp < LIMIT_Y) {		// 左右で見出しがあるものだけ
							if (this.disIdxSelCtrl [i].x < 0) {
								sarList [num] = i;
								num++;
							} else if (this.disIdxSelCtrl [i].x > 0) {
								sarList [num] = i;
								num++;
							}
						}
					}
					if (num > 0) {
						typ_data	= new SORT_EXE[num];
						tmp	= 0;
						for (i = 0; i < num; i++) {
							j	= sarList [i];
							if (this.disIdxSelCtrl [j].x < 0) {
								// The cost is the travel distance going left. From x=800, an entry
								// at x=600 costs 200, while one at x=900 must be reached by
								// wrapping and costs 800 + (960 - 900) = 860.
								tmp	= (this.disIdxSelCtrl [j].x * -1);
							} else if (this.disIdxSelCtrl [j].x > 0) {
								tmp	= this.posIdxSelCtrl[idx].x + (960 - this.posIdxSelCtrl[j].x);
							}
							typ_data [i]	= new SORT_EXE (j, tmp);
						}
						// The candidate that ends up first after sort_exe_proc with mode 1 becomes
						// the new index. If no candidate passed the filter, idx stays the same.
						sort_exe_proc(ref typ_data, 1);
						idx		= typ_data [0].num;
					}
				// 右移動
				} else if ((trg & 64L) != 0) {
					num	= 0;
					for (i = 0; i < this.lenIdxSelCtrl; i++) {
						prm	= abs(this.disIdxSelCtrl [i].x);
						tmp	= abs(this.disIdxSelCtrl [i].y);
						if (prm > tmp && tmp < LIMIT_Y) {
							if (this.disIdxSelCtrl [i].x > 0) {
								sarList [num] = i;
								num++;
							} else if (this.disIdxSelCtrl [i].x < 0) {
								sarList [num] = i;
								num++;
							}
						}
					}
					if (num > 0) {
						typ_data	= new SORT_EXE[num];
						tmp	= 0;
						for (i = 0; i < num; i++) {
							j	= sarList [i];
							if (this.disIdxSelCtrl [j].x > 0) {
								// Mirror of the left case. From x=100, an entry at x=300 costs
								// 200, and one at x=50 costs the wrapped 960 - 100 + 50 = 910.
								tmp	= this.disIdxSelCtrl [j].x;
							} else if (this.disIdxSelCtrl [j].x < 0) {
								tmp	= 960 - this.posIdxSelCtrl[idx].x + this.posIdxSelCtrl[j].x;
							}
							typ_data [i]	= new SORT_EXE (j, tmp);
						}
						sort_exe_proc(ref typ_data, 1);
						idx		= typ_data [0].num;
					}
				// 上移動
				} else if ((trg & 1L) != 0) {
					num	= 0;
					for (i = 0; i < this.lenIdxSelCtrl; i++) {
						prm	= abs(this.disIdxSelCtrl [i].x);
						tmp	= abs(this.disIdxSelCtrl [i].y);
						// For vertical moves the tests swap axes: the vertical offset must
						// dominate and the horizontal one must be under 160.
						if (prm < tmp && prm < LIMIT_X) {
							if (this.disIdxSelCtrl [i].y < 0) {
								sarList [num] = i;
								num++;
							} else if (this.disIdxSelCtrl [i].y > 0) {
								sarList [num] = i;
								num++;
							}
						}
					}
					if (num > 0) {
						typ_data	= new SORT_EXE[num];
						tmp	= 0;
						for (i = 0; i < num; i++) {
							j	= sarList [i];
							if (this.disIdxSelCtrl [j].y < 0) {
								tmp	= (this.disIdxSelCtrl [j].y * -1);
							} else if (this.disIdxSelCtrl [j].y > 0) {
								// Upward wrap over a 640-high field. From y=100, an entry at y=500
								// costs 100 + (640 - 500) = 240.
								tmp	= this.posIdxSelCtrl[idx].y + (640 - this.posIdxSelCtrl[j].y);
							}
							typ_data [i]	= new SORT_EXE (j, tmp);
						}
						sort_exe_proc(ref typ_data, 1);
						idx		= typ_data [0].num;
					}
				// 下移動
				} else if ((trg & 8L) != 0) {
					num	= 0;
					for (i = 0; i < this.lenIdxSelCtrl; i++) {
						prm	= abs(this.disIdxSelCtrl [i].x);
						tmp	= abs(this.disIdxSelCtrl [i].y);
						if (prm < tmp && prm < LIMIT_X) {
							if (this.disIdxSelCtrl [i].y > 0) {
								sarList [num] = i;
								num++;
							} else if (this.disIdxSelCtrl [i].y < 0) {
								sarList [num] = i;
								num++;
							}
						}
					}
					if (num > 0) {
						typ_data	= new SORT_EXE[num];
						tmp	= 0;
						for (i = 0; i < num; i++) {
							j	= sarList [i];
							if (this.disIdxSelCtrl [j].y > 0) {
								tmp	= this.disIdxSelCtrl [j].y;
							} else if (this.disIdxSelCtrl [j].y < 0) {
								// Downward wrap cost. From y=600, an entry at y=40 costs 640 - 600
								// + 40 = 80.
								tmp	= 640 - this.posIdxSelCtrl[idx].y + this.posIdxSelCtrl[j].y;
							}
							typ_data [i]	= new SORT_EXE (j, tmp);
						}
						sort_exe_proc(ref typ_data, 1);
						idx		= typ_data [0].num;
					}
				}
			}
		}
		return idx;
	}
    #endregion

    /// <summary>
    /// Per-frame handler for the world map. It either waits for the map to open
    /// (app.world_mov_time), slides between pages, browses points, or handles the destination
    /// prompt (map_ask_flg == 1) that ends in a warp.
    /// </summary>
    private void player_world_main(GameLib app)
    {
        int i;
        int trg_f = 0;

        // No map input is taken while a scripted move is running, or while a post-move event waits
        // at message state 3.
        if (move_play_chk(app,app.plyIdx))
        {
            return;
        }
        if (app.move_aft_eve!=-1 && app.move_chr_cnt==1 && app.scr_msg_wait==3)
        {
            return;
        }
        int use_world;

        // Same page choice as world_point_list_set, so the list indices in shop_item_list line up
        // with use_world rows.
        if(app.zukan_jump_flg != 0)
        {
            use_world = app.zukan_jump_flg - 1;
        }
        else if(app.itemIdxKeepFlag)
        {
            use_world = app.genFlgKeep;
        }
        else
        {
            use_world = app.genFlg;
        }

        // Soft-key layout: 0 when no auto-heal, prompt or riremito phase is active, and 3 while
        // the destination prompt is open. Any other active phase leaves the current layout alone.
        if (app.heal_auto_pha == 0 && app.map_ask_flg == 0 && app.riremito_pha == 0)
        {
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
        }
        else if (app.map_ask_flg > 0)
        {
            app.sftKeyChg = 3;
        }

        // The map takes input only when scripts are not locked, no message is pending, and either
        // scr_flg[133] holds 99 (set once the opening countdown ends) or a zukan jump is active.
        if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 &&
            (app.scr_flg[133] == 99 || app.zukan_jump_flg != 0))
        {
            shared_data.key_spr_not_draw = 1;

            // Input is ignored while a page slide animation is running. draw_world_anim_x counts
            // to zero first.
            if (app.draw_world_anim_x == 0)
            {
                // Soft key 1 cancels the destination prompt and goes back to browsing.
                if (app.map_ask_flg > 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    app.map_ask_flg = 0;
                    app.sftKeyChg = 0;
                    snd_req_sub(app, KEY_DIR_10, 1);
                }
                // 地図選択
                else if (app.map_ask_flg == 1)
                {
                    // A shortcut key pressed while no select or direction key is held picks a
                    // destination directly by index and confirms it in the same frame.
                    if ((app.joyCnt & (gameSystem._KEY_DIR_SELECT | 128L | 64L | 8L | 1L)) == 0L &&
                        ((app.joyTrg & 114688L) != 0L))
                    {
                        app.selAsk = get_sc_key_idx(app.joyTrg & 114688L);
                        trg_f = 1;
                    }
                    // 決定
                    if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || trg_f == 1)
                    {

                        // The warp below reads world_map_data_tbl row i, with i from column 8.
                        // Example row {5, 3, 7, 2} gives worpMap 20, a position of (180, 420) in
                        // 60-pixel tiles, and facing 2.
                        if (world_point_tbl2[use_world][app.shop_item_list[app.selUse]][0] != -1)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                            efe_wait_set(app, 1);

                            i = world_point_tbl2[use_world][app.shop_item_list[app.selUse]][8];
                            // Marks the destination as chosen, which clears its shop_price_list
                            // mark the next time the list is built.
                            app.scr_hensu[4005 + i] = 1;

                            app.scr_hensu[260] = (short)world_map_data_tbl[i, 0];
                            app.worpMap = world_map_data_tbl[i, 0] << 2;
                            app.worpPosX = world_map_data_tbl[i, 1] * 60;
                            app.worpPosY = world_map_data_tbl[i, 2] * 60;
                            app.worpMuki = (sbyte)world_map_data_tbl[i, 3];
                            app.worpFlg = 2;
                            app.map_ask_flg = 0;

                            app.scr_hensu[6] = 6;
                            app.scr_hensu[268] = (short)(i + 1);
                        }
                        else
                        {
                            // For a group, only the sub-entry at selAsk is warped to, and only if
                            // it passes its visibility check. Otherwise the confirm does nothing.
                            if (world_point_draw_chk(app, use_world, app.shop_item_list[app.selUse], app.selAsk)!=0)
                            {
                                snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                                efe_wait_set(app, 1);

                                i = world_point_tbl_sub[world_point_tbl2[use_world][app.shop_item_list[app.selUse]][1] + app.selAsk][8];
                                app.scr_hensu[4005 + i] = 1;

                                app.scr_hensu[260] = (short)world_map_data_tbl[i, 0];
                                app.worpMap = world_map_data_tbl[i, 0] << 2;
                                app.worpPosX = world_map_data_tbl[i, 1] * 60;
                                app.worpPosY = world_map_data_tbl[i, 2] * 60;
                                app.worpMuki = (sbyte)world_map_data_tbl[i, 3];
                                app.worpFlg = 2;
                                app.map_ask_flg = 0;

                                app.scr_hensu[6] = 6;
                                app.scr_hensu[268] = (short)(i + 1);
                            }
                        }
                    }
                    // ポインター移動
                    else if (world_point_tbl2[use_world][app.shop_item_list[app.selUse]][0] == -1)
                    {
                        // Only groups have a pointer to move. A group with exactly two sub-entries
                        // cycles selAsk through 0..1, and any other group cycles through 0..2.
                        if ((app.joyCnt & 128L) != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                            app.selAsk--;
                            if (app.selAsk < 0)
                            {
                                if (world_point_tbl2[use_world][app.shop_item_list[app.selUse]][0]!=-1 || world_point_tbl2[use_world][app.shop_item_list[app.selUse]][2]==2)
                                {
                                    app.selAsk = 1;
                                }
                                else
                                {
                                    app.selAsk = 2;
                                }
                            }
                        }
                        else if ((app.joyCnt & 64L) != 0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                            app.selAsk++;
                            if (world_point_tbl2[use_world][app.shop_item_list[app.selUse]][0] != -1 || world_point_tbl2[use_world][app.shop_item_list[app.selUse]][2] == 2)
                            {
                                if (app.selAsk > 1)
                                {
                                    app.selAsk = 0;
                                }
                            }
                            else
                            {
                                if (app.selAsk > 2)
                                {
                                    app.selAsk = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The on-screen map button counts as the same trigger as _KEY_DIR_25 and opens
                    // menu 2 with world_jump_flg set.
                    if (this.IsButtonDownSoftKey(true, GameScrollRectButtons.MAP_PUSH))
                    {
                        trg_f = 1;
                    }

                    if ((app.joyTrg & _KEY_DIR_25) != 0L || trg_f == 1)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_10, 1);

                        app.mnuFlg = gameSystem.KEY_DIR_2;
                        app.selMnu = 2;
                        app.player_max = (sbyte)player_num_get(app);
                        shared_data.key_spr_not_draw = 1;
                        app.world_jump_flg = 1;

                        menu_memo_init(app);
                    }
                    else if ((app.joyTrg & 549755798528L) == 0L)
                    {
                        // When no movement key is held and the page buttons are shown, the soft
                        // up/down buttons are turned into SC_UP/SC_DN trigger bits so they follow
                        // the key-driven paging below.
                        if ((app.joy & gameSystem.DEF_KEY_MOVE)==0 && this.isDrawButtonMapPage)
                        {
                            if (this.IsButtonDownSoftKey(true, GameScrollRectButtons.MAP_UP))
                            {
                                app.joyTrg |= gameSystem._KEY_DIR_SC_UP;
                            }
                            else if (this.IsButtonDownSoftKey(true, GameScrollRectButtons.MAP_DN))
                            {
                                app.joyTrg |= gameSystem._KEY_DIR_SC_DN;
                            }
                        }
                        int comFlg = app.genFlg;

                        int comIdx = app.selUse;

                        // Cursor movement is driven by app.joyCnt rather than app.joyTrg. A page
                        // change happens only when the cursor did not move this frame.
                        app.selUse = getIdxSelCtrl(app.selUse, app.joyCnt);

                        // 見出しが変更されたら音を鳴らす
                        if (comIdx != app.selUse)
                        {
                           snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                        }
                        else if ((app.joyTrg & gameSystem._KEY_DIR_SC_UP)!=0)
                        {
                            snd_req_sub(app,gameSystem.KEY_DIR_9,1);
                            app.genFlg--;
                            if (app.genFlg < 0)
                            {
                                // Paging wraps: going up from page 0 lands on draw_world_max - 1,
                                // and going down from the last page lands on 0.
                                app.genFlg = (sbyte)(app.draw_world_max - 1);
                            }
                        }
                        else if ((app.joyTrg & gameSystem._KEY_DIR_SC_DN)!=0)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                            app.genFlg++;
                            if (app.genFlg >= app.draw_world_max)
                            {
                                app.genFlg = 0;
                            }
                        }
                        if (comFlg != app.genFlg)
                        {
                            // On a page change, the old image is copied to slot 2 and the new page
                            // image is loaded. The copy is deleted once the slide counter reaches
                            // zero.
                            image_copy(app, 2, 1);
                            image_ptn_set_name_png(app, "set", 1, null, -1, gameSystem.KEY_DIR_12 + app.genFlg, gameSystem.KEY_ALL_WORK_IDX);

                            if ((app.joyTrg & 128L) != 0 || (app.joyTrg & gameSystem._KEY_DIR_SC_UP)!=0)
                            {
                                // The sign sets the slide direction. The counter then moves by one
                                // per frame, so a slide lasts ten frames.
                                app.draw_world_anim_x = -10;
                            }
                            else
                            {
                                app.draw_world_anim_x = 10;
                            }

                            // 必要なMAPだけのポイントリスト作成
                            world_point_list_set(app);

                            // The list was rebuilt for the new page, so the old cursor index would
                            // point at an unrelated entry and is reset to the first one.
                            app.selUse = 0;

                            world_obj_init(app, app.genFlg);
                        }
                    }
                    else
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_10, 1);

                        // selUse is kept only when select is pressed and none of the second mask's
                        // bits are. Otherwise the index comes from those masked trigger bits.
                        if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) == 0L || (app.joyTrg & 549755797504L) != 0)
                        {
                            app.selUse = get_sc_key_idx(app.joyTrg & 549755797504L);
                        }
                        app.map_ask_flg = 1;
                        app.sftKeyChg = 3;
                        // Opens the prompt with the pointer on the first sub-entry.
                        app.selAsk = 0;
                    }
                }
            }
            else if (app.draw_world_anim_x > 0)
            {
                // Moves the slide one step toward zero. At zero, the snapshot copied into slot 2
                // is freed.
                app.draw_world_anim_x -= 1;
                if (app.draw_world_anim_x == 0)
                {
                    image_delete(app, 2);
                }
            }
            else if (app.draw_world_anim_x < 0)
            {
                app.draw_world_anim_x += 1;
                if (app.draw_world_anim_x == 0)
                {
                    image_delete(app, 2);
                }
            }
        }
        else
        {
            // Map input is inactive here. The key sprites return unless the opening countdown
            // below is running.
            shared_data.key_spr_not_draw = 0;

            if (app.world_mov_time > 0)
            {
                app.world_mov_time -= 1;
                if (app.world_mov_time == 0)
                {
                    // When the countdown expires, scr_flg[133] + 1 is saved in scr_hensu[1087] and
                    // scr_flg[133] is set to 99, which enables map input on the next frame.
                    app.scr_hensu[1087] = (short)(app.scr_flg[133] + 1);
                    app.scr_flg[133] = 99;
                    app.world_mov_muki = 3;

                    // The cursor starts on the last list entry whose destination map number equals
                    // that saved value. If none matches, selUse is left as it was.
                    for (i = 0; i < app.have_item_list_max2; i++)
                    {
                        if (app.scr_hensu[1087] == world_map_data_tbl[world_point_tbl2[use_world][app.shop_item_list[i]][8], 0])
                        {
                            app.selUse = i;
                        }
                    }
                }
                shared_data.key_spr_not_draw = 1;
            }
        }
    }

    /// <summary>
    /// Seeds each moving object on the page with random start values so objects do not move in
    /// lockstep. Each random draw is skipped when its limit is 0, which avoids a modulo by zero and
    /// leaves the value at 0.
    /// </summary>
    private void world_obj_init(GameLib app,int world)
    {
        {
            int i, j;
            // Object records are ten shorts each, so the count is the table length divided by 10.
            // An empty page table gives zero objects.
            int world_len = world_obj_data_tbl[world].Length / 10;
            for (i = 0; i < world_len; i++)
            {
                app.world_obj_idx[i] = 0;
                app.world_obj_time[i] = 0;
                app.world_obj_ani_idx[i] = 0;
                app.world_obj_ani_time[i] = 0;
                // タイプ2
                if (world_obj_data_tbl[world][(i * 10) + 0] == -1)
                {
                    // For type 2, field 1 is the first parts record and field 2 is how many parts
                    // it cycles through. Its timing limits come from that parts record instead of
                    // the object record.
                    j = world_obj_data_tbl[world][1 + (i * 10)];
                    if (world_obj_data_tbl[world][2 + (i * 10)] != 0)
                    {
                        app.world_obj_idx[i] = (byte)(srnd(app) % world_obj_data_tbl[world][2 + (i * 10)]);
                    }

                    if (world_obj_parts_tbl[5 + (j * 10)] != 0)
                    {
                        app.world_obj_time[i] = (short)(srnd(app) % world_obj_parts_tbl[5 + (j * 10)]);
                    }
                    if (world_obj_parts_tbl[6 + (j * 10)] != 0)
                    {
                        app.world_obj_ani_idx[i] = (byte)(srnd(app) % world_obj_parts_tbl[6 + (j * 10)]);
                    }
                    if (world_obj_parts_tbl[7 + (j * 10)] != 0)
                    {
                        app.world_obj_ani_time[i] = (byte)(srnd(app) % world_obj_parts_tbl[7 + (j * 10)]);
                    }
                }
                // タイプ1
                else
                {
                    if (world_obj_data_tbl[world][5 + (i * 10)] != 0)
                    {
                        app.world_obj_time[i] = (short)(srnd(app) % world_obj_data_tbl[world][5 + (i * 10)]);
                    }
                    if (world_obj_data_tbl[world][6 + (i * 10)] != 0)
                    {
                        app.world_obj_ani_idx[i] = (byte)(srnd(app) % world_obj_data_tbl[world][6 + (i * 10)]);
                    }
                    if (world_obj_data_tbl[world][7 + (i * 10)] != 0)
                    {
                        app.world_obj_ani_time[i] = (byte)(srnd(app) % world_obj_data_tbl[world][7 + (i * 10)]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws each object on the page and advances its counters, so it must be called once per frame
    /// to keep the movement speed constant. The shared app.trans_mode is set for each draw and
    /// reset afterwards.
    /// </summary>
    private void world_obj_draw(GameLib app, int world)
    {
        {
            int i, j, x, y;
            int world_len = world_obj_data_tbl[world].Length / 10;
            for (i = 0; i < world_len; i++)
            {
                // タイプ2
                if (world_obj_data_tbl[world][(i * 10) + 0] == -1)
                {
                    // A type-2 object draws the parts record that its current step selects,
                    // counting from field 1.
                    j = world_obj_data_tbl[world][1 + (i * 10)] + app.world_obj_idx[i];
                    // Linear interpolation from (f1, f2) to (f3, f4) over f5 frames. With f1=100,
                    // f3=300, f5=50 and time 25, x is 100 + 200*25/50 = 200.
                    x = world_obj_parts_tbl[1 + (j * 10)] + ((world_obj_parts_tbl[3 + (j * 10)] - world_obj_parts_tbl[1 + (j * 10)]) * app.world_obj_time[i]) / world_obj_parts_tbl[5 + (j * 10)];
                    y = world_obj_parts_tbl[2 + (j * 10)] + ((world_obj_parts_tbl[4 + (j * 10)] - world_obj_parts_tbl[2 + (j * 10)]) * app.world_obj_time[i]) / world_obj_parts_tbl[5 + (j * 10)];

                    app.trans_mode = 0;

                    if (world_obj_parts_tbl[9 + (j * 10)] != 0)
                    {
                        // A nonzero field 9 draws with trans_mode 4, and any other value draws
                        // with 0.
                        app.trans_mode = 4;
                    }
                    draw_ptn(app, world_obj_parts_tbl[0 + (j * 10)] + app.world_obj_ani_idx[i], x, y);
                    app.world_obj_ani_time[i]++;
                    // The sprite frame advances every f7 ticks and cycles through f6 frames. It is
                    // added to the base pattern in field 0.
                    if (app.world_obj_ani_time[i] >= world_obj_parts_tbl[7 + (j * 10)])
                    {
                        app.world_obj_ani_time[i] = 0;
                        app.world_obj_ani_idx[i]++;
                        if (app.world_obj_ani_idx[i] >= world_obj_parts_tbl[6 + (j * 10)])
                        {
                            app.world_obj_ani_idx[i] = 0;
                        }
                    }

                    app.world_obj_time[i]++;
                    // When a part's path ends, the object moves on to the next part and wraps
                    // after the count held in its record's field 2.
                    if (app.world_obj_time[i] >= world_obj_parts_tbl[5 + (j * 10)])
                    {
                        app.world_obj_time[i] = 0;
                        app.world_obj_idx[i]++;
                        if (app.world_obj_idx[i] >= world_obj_data_tbl[world][2 + (i * 10)])
                        {
                            app.world_obj_idx[i] = 0;
                        }
                    }
                }
                // タイプ1
                else
                {
                    x = world_obj_data_tbl[world][1 + (i * 10)] + ((world_obj_data_tbl[world][3 + (i * 10)] - world_obj_data_tbl[world][1 + (i * 10)]) * app.world_obj_time[i]) / world_obj_data_tbl[world][5 + (i * 10)];
                    y = world_obj_data_tbl[world][2 + (i * 10)] + ((world_obj_data_tbl[world][4 + (i * 10)] - world_obj_data_tbl[world][2 + (i * 10)]) * app.world_obj_time[i]) / world_obj_data_tbl[world][5 + (i * 10)];
                    // Type 1 also offsets y by field 8 times the current animation frame, so each
                    // frame can sit at its own height.
                    y += world_obj_data_tbl[world][8 + (i * 10)] * app.world_obj_ani_idx[i];

                    app.trans_mode = 0;
                    if (world_obj_data_tbl[world][9 + (i * 10)] != 0)
                    {
                        app.trans_mode = 4;
                    }

                    draw_ptn(app, world_obj_data_tbl[world][0 + (i * 10)] + app.world_obj_ani_idx[i], x, y);
                    app.world_obj_ani_time[i]++;
                    if (app.world_obj_ani_time[i] >= world_obj_data_tbl[world][7 + (i * 10)])
                    {
                        app.world_obj_ani_time[i] = 0;
                        app.world_obj_ani_idx[i]++;
                        if (app.world_obj_ani_idx[i] >= world_obj_data_tbl[world][6 + (i * 10)])
                        {
                            app.world_obj_ani_idx[i] = 0;
                        }
                    }

                    app.world_obj_time[i]++;
                    // Type 1 resets only when the time goes past f5, so it holds one extra frame
                    // at the end point. Type 2 resets at f5.
                    if (app.world_obj_time[i] > world_obj_data_tbl[world][5 + (i * 10)])
                    {
                        app.world_obj_time[i] = 0;
                    }
                }
            }
        }
        // Resets the blend mode so drawing that follows is not affected by the last object's
        // setting.
        app.trans_mode = 0;
    }
}
