/*
 * Draws the encyclopedia menu in one of two modes, picked by app.otomon_zukan_flg: a buddy
 * catalogue and a monster catalogue. The entry id at app.have_item_list[app.itemIdx] drives each
 * stage in turn. First comes a 3D model, portrait or pattern preview, then the header window of
 * stats, then the lower panel of buttons or description text, and last the scrolling entry list
 * with its drag area and any open selection window. Values come from app.scr_hensu, app.scr_flg
 * and row 0 of app.monster_dat_tbl. The japan flag picks Japanese or English strings and tables at
 * every step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem
{
    // 「ずかん」全体のビューの描画
	private void menu_zukan_draw( GameLib app)
	{
		// With a jump pending in the monster catalogue, only the world point view is drawn, and
		// every later stage, including the entry list, is skipped.
		if( !app.otomon_zukan_flg && app.zukan_jump_flg != 0){
			world_point_draw(app);
			return;
		}
        int i8;
        int n,m,opacity;
		int i;
        string ss = string.Empty;

        // Entry id -1 and the value 9999 get no preview, and any id from 0 up gets one. The later
        // tests on the same id let -1 through to the header and placeholder blocks, but never
        // 9999.
        if ( app.have_item_list[app.itemIdx] > -1 && app.have_item_list[app.itemIdx] != 9999 ){
			// A nonzero app.genCnt replaces the preview with a loading message, while the header
			// and lists below are still drawn.
			if ( app.genCnt == 0 ){
                // The 3D scene is drawn for every monster entry, but for a buddy only when
                // otomon_haken_chk and otomon_haichi_chk both return 0 for the id. Otherwise a
                // single 2D pattern is drawn instead.
                if (! app.otomon_zukan_flg || !( otomon_haken_chk(app, app.have_item_list[app.itemIdx]) != 0
                        || otomon_haichi_chk(app, app.have_item_list[app.itemIdx]) != 0 )){
					n = m = 0;
					i = 0;
					opacity = 100;
					// The buddy camera takes its position from row 0 of zukan_mon_cam_tbl, but ids
					// 22 and above override x with -2.8. Those same ids also get a portrait drawn
					// after the scene.
					if( app.otomon_zukan_flg){
                        _cam.x = (zukan_mon_cam_tbl[0, 0]);
						if( app.have_item_list[app.itemIdx] >= 22)
							_cam.x = -2.8f;
                        _cam.y = (zukan_mon_cam_tbl[0, 1]);
					}

                    // Slot 8 of GSYS.cobj_data_obj is requested between draw3d_start and
                    // draw3d_end, and only when it is not null, so an empty slot still runs the
                    // camera setup.
                    draw3d_start(0, 0, 960, 640);
                    draw3d_camera2(_cam, _rot, app._up, field_of_view);

                    // The orthographic size grows by one unit per 100 of screen_ofy, so a
                    // screen_ofy of 40 gives 3.4.
                    gcam.GetComponent<Camera>().orthographicSize = 3 + screen_ofy / 100.0f;
                    if (GSYS.cobj_data_obj[8] != null)
                        g3d_req(GSYS.cobj_data_obj[8]);

                    draw3d_end ();

                    if (app.otomon_zukan_flg) {
                        if (app.have_item_list[app.itemIdx] >= 22) {
                            var w = System.DateTime.Now;

							// app.genFlg2 steps through frames 0 to 3 on the clock. It advances
							// when the last digit of the current second equals app.genCnt2, and
							// genCnt2 is then set one digit lower with wraparound. A match at
							// second 37 sets genCnt2 to 6, so the next steps come at seconds 46,
							// 55 and 04, about one frame every nine seconds.
							if( w.Second % 10 == app.genCnt2){
								app.genFlg2++;
								if( app.genFlg2 > 3){
									app.genFlg2 = 0;
								}
								app.genCnt2 = (System.DateTime.Now.Second % 10) - 1;
								if( app.genCnt2 < 0){
									app.genCnt2 += 10;
								}
							}
							// Id 22 draws its portrait at x 250, and higher ids draw it at x 200.
							if( app.have_item_list[app.itemIdx] == 22)
	                            menu_bup_draw( app, 250, 154, 6, app.genFlg2, 0, 100 );
							else
								menu_bup_draw( app, 410-210, 154, 6, app.genFlg2, 0, 100 );
						}

					}

				}else{
					// The haken check takes precedence: pattern 424 is drawn when it is nonzero,
					// otherwise 453, which is the case where only the haichi check was nonzero.
					if( otomon_haken_chk(app, app.have_item_list[app.itemIdx]) != 0)
						draw_ptn( app, 424, 220, 350 );
					else
						draw_ptn( app, 453, 220, 350 );
				}
			}else{
                __setColor( app, 0xffffff );
                drawStringCenter("Now Loading...", 280, 320);
			}
		}

        // The header window is drawn for every entry, including -1 and 9999, before any header
        // text is drawn.
        window_draw( app, 6, 8, 944, 142, 2, 0, 100 );

        __setColor(app, 0xffffff);
        setShadowColor(app, 0);
		// The catalogue number shows in the monster catalogue even for a -1 entry. zukan_no_get is
		// passed the list position app.itemIdx, not the entry id.
		if( app.have_item_list[app.itemIdx] >= -1 && !app.otomon_zukan_flg && app.have_item_list[app.itemIdx] != 9999 )
		{
            if (japan)
            {
                drawString_sub( app, "Ｎｏ．", 8, 6, 8 );
                draw_kazu_str_sub( app, zukan_no_get(app, app.itemIdx), 3, 118, 6, 1, 8, 2);
            }
            else
            {
                drawString_sub(app, "No.", 8, 6, 8);
                draw_kazu_str_sub(app, zukan_no_get(app, app.itemIdx), 3, 118, 6, 1, 8, 2);
            }
		}

		if( app.have_item_list[app.itemIdx] > -1 && app.have_item_list[app.itemIdx] != 9999)
		{
			// A monster entry counts as known when byte_bit_get, given 1331, 100 and id<<1 (id 5
			// gives 10), returns nonzero. A buddy counts as known when scr_hensu[3591 + id] is
			// nonzero. Unknown entries fall through to the placeholder block below.
			if (!app.otomon_zukan_flg && byte_bit_get(app, app.scr_flg, 1331, 100, app.have_item_list[app.itemIdx] << 1) != 0
				|| app.otomon_zukan_flg && app.scr_hensu[3591 + app.have_item_list[app.itemIdx]] != 0 )
			{
				if( app.otomon_zukan_flg)
				{
                    if (japan)
                    {
                        drawString_sub(app, "ＬＶ", 8, 8, 8);
                        // The level is stored zero-based in scr_hensu[3629 + id] and shown plus
                        // one. scr_hensu[3667 + id] holds the NEXT value, which is replaced by
                        // dashes once the shown level reaches 99.
                        draw_kazu_str_sub(app, app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1, 1, 86, 8, 0, 8);
                        drawString_sub(app, "ＮＥＸＴ", 136, 8, 8);
                        if (app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1 < 99)
                            draw_kazu_str_sub(app, app.scr_hensu[3667 + app.have_item_list[app.itemIdx]], 1, 272, 8, 0, 8);
                        else
                            minus_draw_str(app, 272, 8, 2, 1, 8, 2);

                        drawString_sub(app, "戦闘", 296, 8, 8);
                        drawString_sub(app, "ＨＰ", 360, 8, 8);
                        drawString_sub(app, "％", 477, 8, 8);
                        // The third argument of otomon_para_get picks the field. 1 is the HP
                        // percentage, 0 is the element index (-1 for none), 3 to 6 are STR, VIT,
                        // INT and SPD, and 8 to 13 are the skill slots.
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 1, -1), 1, 464, 8, 0, 8);
                        if ((i = otomon_para_get(app, app.have_item_list[app.itemIdx], 0, -1)) != -1)
                            drawString_sub(app, "属性：" + zukan_zoku_name_tbl2[i], 8, 50, 8);
                        else
                            drawString_sub(app, "属性：無", 8, 50, 8);
                        drawString_sub(app, "ＳＴＲ", 136, 50, 8);
                        drawString_sub(app, "％", 242, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 3, -1), 1, 229, 50, 0, 8);
                        drawString_sub(app, "ＶＩＴ", 338, 50, 8);
                        drawString_sub(app, "％", 444, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 4, -1), 1, 431, 50, 0, 8);
                        drawString_sub(app, "ＩＮＴ", 540, 50, 8);
                        drawString_sub(app, "％", 646, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 5, -1), 1, 633, 50, 0, 8);
                        drawString_sub(app, "ＳＰＤ", 742, 50, 8);
                        drawString_sub(app, "％", 848, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 6, -1), 1, 835, 50, 0, 8);
                        drawString_sub(app, "特技", 70, 99, 8);
                        drawString_sub(app, "レア度：", 703, 6, 8);
                    }
                    else
                    {
                        drawString_sub(app, "Lv. ", 8, 8, 8);
                        draw_kazu_str_sub(app, app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1, 1, 86, 8, 0, 8);
                        drawString_sub(app, "Next: ", 136, 8, 8);
                        if (app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1 < 99)
                            draw_kazu_str_sub(app, app.scr_hensu[3667 + app.have_item_list[app.itemIdx]], 1, 264, 8, 0, 8, -1, 1);
                        else
                            minus_draw_str(app, 272, 8, 2, 1, 8, 2);

                        drawString_sub(app, "Battle", 280, 8, 8);
                        drawString_sub(app, "HP: ", 376, 8, 8);
                        drawString_sub(app, "％", 477, 8, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 1, -1), 1, 464, 8, 0, 8);
                        if ((i = otomon_para_get(app, app.have_item_list[app.itemIdx], 0, -1)) != -1)
                            drawString_sub(app, "ELM: " + e_zukan_zoku_name_tbl2[i], 8, 50, 8);
                        else
                            drawString_sub(app, "ELM: None", 8, 50, 8);
                        drawString_sub(app, "STR: ", 136, 50, 8);
                        drawString_sub(app, "％", 242, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 3, -1), 1, 229, 50, 0, 8);
                        drawString_sub(app, "VIT: ", 338, 50, 8);
                        drawString_sub(app, "％", 444, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 4, -1), 1, 431, 50, 0, 8);
                        drawString_sub(app, "INT: ", 540, 50, 8);
                        drawString_sub(app, "％", 646, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 5, -1), 1, 633, 50, 0, 8);
                        drawString_sub(app, "SPD: ", 742, 50, 8);
                        drawString_sub(app, "％", 848, 50, 8);
                        draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 6, -1), 1, 835, 50, 0, 8);
                        drawString_sub(app, "Skill: ", 70, 99, 8);
                        drawString_sub(app, "Rarity: ", 703, 6, 8);
                    }

					// Skill names fill a grid built from slot k = i8 - 8: x = 139 + (k % 3) * 283
					// and y = 83 + (k / 3) * 18, so slot 12 (k = 4) lands at 422, 101. The first
					// -1 ends the loop, so no slot after a gap is shown.
					for( i8 = 8; i8 < 14; i8++)
					{
						if( otomon_para_get(app, app.have_item_list[app.itemIdx], i8, -1) != -1){
                            if (japan)
                                drawString_sub(app, skill_name_tbl[otomon_para_get(app, app.have_item_list[app.itemIdx], i8, -1)], 139 + ((i8 - 8) % 3) * 283, 83 + ((i8 - 8) / 3) * 18, 8);
                            else
                                drawString_sub(app, e_skill_name_tbl[otomon_para_get(app, app.have_item_list[app.itemIdx], i8, -1)], 147 + ((i8 - 8) % 3) * 283, 83 + ((i8 - 8) / 3) * 18, 8);
						}else{
							break;
						}
					}

					// Icons use the same grid shifted 31 px left and 6 px up. They are drawn in a
					// second pass that repeats the lookups and stops at the same first -1.
					for( i8 = 8; i8 < 14; i8++)
					{
						if( otomon_para_get(app, app.have_item_list[app.itemIdx], i8, -1) != -1){
							draw_ptn_sub( app, get_skill_icon(otomon_para_get(app, app.have_item_list[app.itemIdx], i8, -1)), 108 + ((i8 - 8) % 3) * 283, 77 + ((i8 - 8) / 3) * 18, 50, 50, 0 );

						}else{
							break;
						}
					}

					// Column 7 of otomon_para_tbl counts in units over five slots 13 px apart,
					// starting at x 798. Slot i gets pattern 20 when two or more units remain past
					// i * 2, pattern 22 then 21 when exactly one remains, and 22 alone when none
					// remain. Rarity 7 gives three 20s, one 22+21 and one 22.
					for( i = 0; i < 5; i++)
					{
						if( i * 2 < otomon_para_tbl[app.have_item_list[app.itemIdx]][7] ){
							if( otomon_para_tbl[app.have_item_list[app.itemIdx]][7] - i * 2 == 1){
								draw_ptn_sub( app, 22, 798 + i * 13, 7, 100, 100, 0 );
								draw_ptn_sub( app, 21, 798 + i * 13, 7, 100, 100, 0 );
							}else{
								draw_ptn_sub( app, 20, 798 + i * 13, 7, 100, 100, 0 );
							}
						}else{
							draw_ptn_sub( app, 22, 798 + i * 13, 7, 100, 100, 0 );
						}
					}
				}else{
					// HP is read as a long from column 6 of the shown monster's row, and bit 0x1
					// of column 7 multiplies it by 10.
					long j = app.monster_dat_tbl[0][6];
					if( (app.monster_dat_tbl[0][7] & 0x1) != 0)
						j *= 10;
					// Unless tougijyou_monster_chk returns nonzero for now_monster_group_tbl[0],
					// HP is scaled by the percentage game_lv_late[scr_flg[140]]. k starts at 100,
					// so it ends equal to that rate. Column 6 at 500 with bit 0x1 gives 5000, and
					// a rate of 150 makes 7500.
					if( tougijyou_monster_chk( app.now_monster_group_tbl[0] ) == 0)
					{
						int k;
						k = 100;
						k = k * game_lv_late[app.scr_flg[140]] / 100;

						j = j * k / 100;
					}
					// HP is capped at 99999999 for display. Because j is a long, j * k above is
					// computed in 64 bits.
					if( j > 99999999)
						j = 99999999;
                    // Column 13 indexes zukan_zoku_name_tbl, which is a different table from the
                    // zukan_zoku_name_tbl2 used by the buddy header.
                    if (japan)
                        ss = string.Format("属性：{0}", zukan_zoku_name_tbl[app.monster_dat_tbl[0][13]]);
                    else
                        ss = string.Format("ELM: {0}", e_zukan_zoku_name_tbl[app.monster_dat_tbl[0][13]]);

                    drawString_sub(app, ss, 153, 6, 8);
                    if (japan)
                        drawString_sub(app, "ＨＰ", 269, 6, 8);
                    else
                        drawString_sub(app, "HP", 269, 6, 8);

					// Entry id 11 shows an infinity sign instead of the computed HP.
					if( app.have_item_list[app.itemIdx] == 11)
						drawString_sub( app, "∞", 429, 6, 8 );
					else
						draw_kazu_str_sub( app, j, 1, 429, 6, 1, 8, 2);

					int f,g;
					f = g = 0;
					// Bit 0x0800 of column 7 multiplies EXP (column 14) and gold (column
					// KEY_DIR_1, 15, as the battle pays it, gameSystem_btl_death_drop.cs) by 10. The *100/100 leaves the value unchanged.
					if( (app.monster_dat_tbl[0][7] & 0x0800) != 0 ){
						f = app.monster_dat_tbl[0][14] * 100 / 100 * 10;
						g += app.monster_dat_tbl[0][KEY_DIR_1] * 100 / 100 * 10;
					}else{
						f = app.monster_dat_tbl[0][14] * 100 / 100;
						g += app.monster_dat_tbl[0][KEY_DIR_1] * 100 / 100;
					}
					// The same scr_flg[140] value also raises EXP and gold. A value of 2
					// multiplies them by 150/100 with integer truncation, a value of 3 doubles
					// them, and any other value leaves them as they are. EXP 35 becomes 52 or 70.
					if( app.scr_flg[140] == 2){
						f = f * 150 / 100;
						g = g * 150 / 100;
					}else if( app.scr_flg[140] == 3){
						f += f;
						g += g;
					}
                    if (japan)
                        drawString_sub(app, "ＥＸＰ", 466, 6, 8);
                    else
                        drawString_sub(app, "EXP:", 466, 6, 8);

                    // An EXP or gold of zero is shown as dashes rather than as 0.
                    if (f != 0)
						draw_kazu_str_sub( app, f, 1, 653, 6, 1, 8, 2);
					else
						minus_draw_str(app, 646, 6, 5, 1, 8, 2);
                    if (japan)
                        drawString_sub(app, "ＧＯＬＤ", 688, 6, 8);
                    else
                        drawString_sub(app, "Gold:", 688, 6, 8);

                    if (g != 0)
						draw_kazu_str_sub( app, g, 1, 895, 6, 1, 8, 2);
					else
						minus_draw_str( app, 884, 6, 5, 1, 8, 2);

                    if (japan)
                    {
                        drawString_sub(app, "ドロップアイテム", 10, 31, 8);
                        drawString_sub(app, "：", 295, 31, 8);
                        // Columns KEY_DIR_2-4 (16-18) are the normal, rare and ultra rare drops,
                        // as the battle drops them (gameSystem_btl_death_drop.cs), and -1 means none. Column 5 is the
                        // location index, and -1 means unknown.
                        if (app.monster_dat_tbl[0][KEY_DIR_2] == -1)
                        {
                            drawString_sub(app, "なし", 343, 31, 8);
                        }
                        else
                        {
                            draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_2]), 309, 28, 31, 31, 0);
                            drawString_sub(app, item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2]], 343, 31, 8);
                        }
                        drawString_sub(app, "レアドロップアイテム", 10, 81, 8);
                        drawString_sub(app, "：", 295, 81, 8);
                        if (app.monster_dat_tbl[0][KEY_DIR_3] == -1)
                        {
                            drawString_sub(app, "なし", 343, 81, 8);
                        }
                        else
                        {
                            draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_3]), 309, 78, 31, 31, 0);
                            drawString_sub(app, item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_3]], 343, 81, 8);
                        }
                        drawString_sub(app, "激レアドロップアイテム", 10, 113, 8);
                        drawString_sub(app, "：", 295, 113, 8);
                        if (app.monster_dat_tbl[0][KEY_DIR_4] == -1)
                        {
                            drawString_sub(app, "なし", 343, 113, 8);
                        }
                        else
                        {
                            draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_4]), 309, 110, 31, 31, 0);
                            drawString_sub(app, item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_4]], 343, 113, 8);
                        }
                        drawString_sub(app, "おおよその出現エリア", 140, 601, 9);

                        if (app.monster_dat_tbl[0][5] != -1)
                            drawString_sub(app, seisoku_point_name[app.monster_dat_tbl[0][5]], 140, 83, 9);
                        else
                            drawString_sub(app, "不明", 140, 83, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Drop item: ", 10, 31, 8);
                        drawString_sub(app, " ", 295, 31, 8);
                        if (app.monster_dat_tbl[0][KEY_DIR_2] == -1)
                        {
                            drawString_sub(app, "None", 343, 31, 8);
                        }
                        else
                        {
                            draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_2]), 309, 28, 31, 31, 0);
                            drawString_sub(app, e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2]], 343, 31, 8);
                        }
                        drawString_sub(app, "Rare drop item: ", 10, 81, 8);
                        drawString_sub(app, " ", 295, 81, 8);
                        if (app.monster_dat_tbl[0][KEY_DIR_3] == -1)
                        {
                            drawString_sub(app, "None", 343, 81, 8);
                        }
                        else
                        {
                            draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_3]), 309, 78, 31, 31, 0);
                            drawString_sub(app, e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_3]], 343, 81, 8);
                        }
                        drawString_sub(app, "Ultra rare drop item: ", 10, 113, 8);
                        drawString_sub(app, " ", 295, 113, 8);
                        if (app.monster_dat_tbl[0][KEY_DIR_4] == -1)
                        {
                            drawString_sub(app, "None", 343, 113, 8);
                        }
                        else
                        {
                            draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_4]), 309, 110, 31, 31, 0);
                            drawString_sub(app, e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_4]], 343, 113, 8);
                        }
                        drawString_sub(app, "General location: ", 140, 601, 9);
                        if (app.monster_dat_tbl[0][5] != -1)
                        {
                            string name, name2;
                            int index;

                            name = name2 = string.Empty;
                            name = e_seisoku_point_name[app.monster_dat_tbl[0][5]];
                            // An English location name may hold a newline. It is split at the
                            // first one into two lines drawn 26 px apart, so "A\nB" gives "A" and
                            // "B". Any later newline stays in the second part, and a name without
                            // one goes wholly on the first line.
                            index = name.IndexOf("\n");
                            if (index >= 0)
                            {
                                name2 = name.Substring(index + 1, name.Length - index - 1);
                                name = name.Substring(0, index);
                            }

                            drawString_sub(app, name, 140, 83, 9);
                            drawString_sub(app, name2, 140, 109, 9);
                        }
                        else
                        {
                            drawString_sub(app, "Unknown", 140, 83, 9);
                        }
                    }
				}
				// Known entries skip the placeholder block and continue at L0.
				goto L0;

			}
		}

		// This block is reached for id -1 and for ids that failed the known check. It draws the
		// same layout as above with question marks or dashes in place of values.
		if ( app.have_item_list[app.itemIdx] >= -1 && app.have_item_list[app.itemIdx] != 9999 )
		{
			if( app.otomon_zukan_flg)
			{
                if (japan)
                {
                    drawString_sub(app, "ＬＶ１", 8, 8, 8);
                    drawString_sub(app, "ＮＥＸＴ", 136, 8, 8);
                    drawString_sub(app, "？？戦闘", 248, 8, 8);
                    drawString_sub(app, "ＨＰ　？？？", 360, 8, 8);
                    drawString_sub(app, "ＳＴＲ　？？？", 94, 50, 8);
                    drawString_sub(app, "ＶＩＴ　？？？", 296, 50, 8);
                    drawString_sub(app, "ＩＮＴ　？？？", 498, 50, 8);
                    drawString_sub(app, "ＳＰＤ　？？？", 700, 50, 8);
                    drawString_sub(app, "特技", 70, 99, 8);
                    for (i8 = 8; i8 < 14; i8++)
                        drawString_sub(app, "？？？？？？？？", 139 + ((i8 - 8) % 3) * 283, 83 + ((i8 - 8) / 3) * 18, 8);

                    drawString_sub(app, "レア度：？？", 703, 6, 8);
                }
                else
                {
                    drawString_sub(app, "Lv. 1", 8, 8, 8);
                    drawString_sub(app, "Next: ", 136, 8, 8);
                    drawString_sub(app, "???", 234, 8, 8);
                    drawString_sub(app, "Battle", 296, 8, 8);
                    drawString_sub(app, "HP: ???", 376, 8, 8);
                    drawString_sub(app, "STR: ???", 136, 50, 8);
                    drawString_sub(app, "VIT: ???", 338, 50, 8);
                    drawString_sub(app, "INT: ???", 540, 50, 8);
                    drawString_sub(app, "SPD: ???", 742, 50, 8);
                    drawString_sub(app, "Skills: ", 70, 99, 8);
                    for (i8 = 8; i8 < 14; i8++)
                        drawString_sub(app, "???", 139 + ((i8 - 8) % 3) * 283, 83 + ((i8 - 8) / 3) * 18, 8);

                    drawString_sub(app, "Rarity: ???", 703, 6, 8);
                }
			}else{
                if (japan)
                {
                    drawString_sub(app, "属性：－", 153, 6, 8);
                    drawString_sub(app, "ＨＰ", 294, 6, 8);
                    minus_draw_str(app, 439, 6, 5, 1, 8, 2);
                    drawString_sub(app, "ＥＸＰ", 484, 6, 8);
                    minus_draw_str(app, 646, 6, 5, 1, 8, 2);
                    drawString_sub(app, "ＧＯＬＤ", 688, 6, 8);
                    minus_draw_str(app, 884, 6, 5, 1, 8, 2);
                    drawString_sub(app, "ドロップアイテム", 10, 31, 8);
                    drawString_sub(app, "：", 295, 31, 8);
                    drawString_sub(app, "－－－－－－－－", 343, 31, 8);
                    drawString_sub(app, "レアドロップアイテム", 10, 81, 8);
                    drawString_sub(app, "：", 295, 81, 8);
                    drawString_sub(app, "－－－－－－－－", 343, 81, 8);
                    drawString_sub(app, "激レアドロップアイテム", 10, 113, 8);
                    drawString_sub(app, "：", 295, 113, 8);
                    drawString_sub(app, "－－－－－－－－", 343, 113, 8);
                    drawString_sub(app, "おおよその出現エリア", 140, 601, 9);
                    drawString_sub(app, "－－－－－－－－", 140, 83, 9);
                }
                else
                {
                    drawString_sub(app, "ELM: －", 153, 6, 8);
                    drawString_sub(app, "HP: ", 294, 6, 8);
                    minus_draw_str(app, 439, 6, 5, 1, 8, 2);
                    drawString_sub(app, "EXP: ", 484, 6, 8);
                    minus_draw_str(app, 646, 6, 5, 1, 8, 2);
                    drawString_sub(app, "Gold: ", 688, 6, 8);
                    minus_draw_str(app, 884, 6, 5, 1, 8, 2);
                    drawString_sub(app, "Drop item: ", 10, 31, 8);
                    drawString_sub(app, " ", 295, 31, 8);
                    drawString_sub(app, "---", 343, 31, 8);
                    drawString_sub(app, "Rare drop item: ", 10, 81, 8);
                    drawString_sub(app, " ", 295, 81, 8);
                    drawString_sub(app, "---", 343, 81, 8);
                    drawString_sub(app, "Ultra-rare drop item: ", 10, 113, 8);
                    drawString_sub(app, " ", 295, 113, 8);
                    drawString_sub(app, "---", 343, 113, 8);
                    drawString_sub(app, "General location: ", 140, 601, 9);
                    drawString_sub(app, "---", 140, 83, 9);
                }
			}
		}

		L0:

		if( app.otomon_zukan_flg)
		{
			// The buddy description panel is drawn for every entry except 9999.
			if( app.have_item_list[app.itemIdx] >= -1 && app.have_item_list[app.itemIdx] != 9999 )
			{
				int y;
				y = 100;
                window_draw(app, 11, 528, 500, 84, 2, 0, 100);
				// Icon brightness y starts at 100 and takes icade_col_par_get(0) while selGrp is
				// nonzero, with yellow text. It is halved, with grey text, for a -1 entry or while
				// selUse is nonzero. Grey overrides yellow when both apply, and a value of 80 from
				// icade_col_par_get becomes 40.
				if( app.selGrp != 0)
				{
					y = icade_col_par_get(0);
					__setColor( app, 0xffff00);
				}
				if( app.have_item_list[app.itemIdx] == -1 || app.selUse != 0)
				{
					y /= 2;
                    __setColor( app, 0x949494);
				}

                draw_ptn_sub2( app, 25, 11, 473, 75, 75, 0, 100, y, 0, 0, 0, 0, 0, 0);
                if (japan)
                    drawString_sub(app, "特技リスト", 161, 488, 9);
                else
                    drawString_sub(app, "Skill List", 161, 488, 9);

                // The colour is reset to white so the tint chosen for the icon does not carry over
                // to the description text.
                __setColor( app, 0xffffff);
				if( app.have_item_list[app.itemIdx] != -1)
				{
					// Each id owns two consecutive strings: index id*2, passed through
					// get_pname_chg, is the first line, and id*2+1 is the second, so id 4 uses 8
					// and 9. otomon_otachidai_flg switches the source from otomon_memo to
					// otachidai_setumei.
					if( !app.otomon_otachidai_flg)
					{
                        if(japan)
                        {
                            drawString_sub( app, get_pname_chg(app, otomon_memo[app.have_item_list[app.itemIdx]*2+0]), 180, 542, 8);
						    drawString_sub( app, otomon_memo[app.have_item_list[app.itemIdx]*2+1], 180, 574, 8);
                        }
                        else
                        {
                            drawString_sub(app, get_pname_chg(app, e_otomon_memo[app.have_item_list[app.itemIdx]*2+0]), 180, 542, 8);
						    drawString_sub( app, e_otomon_memo[app.have_item_list[app.itemIdx]*2+1], 180, 574, 8);
                        }
					}else{
                        if (japan)
                        {
                            drawString_sub(app, get_pname_chg(app, otachidai_setumei[app.have_item_list[app.itemIdx]*2+0]), 180, 542, 8);
						    drawString_sub( app, otachidai_setumei[app.have_item_list[app.itemIdx]*2+1], 180, 574, 8);
                        }
                        else
                        {
                            drawString_sub(app, get_pname_chg(app, e_otachidai_setumei[app.have_item_list[app.itemIdx]*2+0]), 180, 542, 8);
						    drawString_sub( app, e_otachidai_setumei[app.have_item_list[app.itemIdx]*2+1], 180, 574, 8);
                        }
					}
					// The input area at the icon's position, 11,473, is requested only while
					// selUse is 0, the same state that keeps the icon undimmed.
					if( app.selUse == 0)
						sys_key_req( 6, 11, 473, 300, KEY_DIR_ALL, 1, 2);
				}else{
                    if (japan)
                        drawString_sub(app, "まだ解放されていないエイユウです。", 180, 542, 8);
                    else
                        drawString_sub(app, "Unreleased buddy.", 180, 542, 8);
				}
			}
		}else{
            // The monster catalogue has three buttons 170 px apart, starting at x 14. Each is 164
            // wide, and its label is drawn at x offset 82, its midpoint.
            string[] str = new string[]{ "ＮＥＷ検索", "頭出し検索", "出現場所" };
            string[] str2 = new string[]{ "New search", "A-Z", "Location" };
			for( i8 = 0; i8 < 3; i8++)
			{
				int j, k, op;
				j = 1;
				k = 0;
				op = 100;

				__setColor( app, 0xffffff);
                setShadowColor(app, 0);
				// A button turns yellow when selGrp is nonzero, selAsk equals its index and
				// sys_save[17] is nonzero. Bit 0x4000 is added to its cursor flags only when no
				// jump is pending.
				if( app.selGrp != 0 && i8 == app.selAsk && app.sys_save[17] != 0)
				{
					if( app.zukan_jump_flg == 0)
					{
						j |= 0x4000;
					}
					__setColor( app, 0xffff00);
				}

				// The location button (index 2) is greyed at opacity 50 when the entry id is
				// negative or column 5 of the shown monster row is -1.
				if( i8 == 2){
					if( app.have_item_list[app.itemIdx] < 0 || app.monster_dat_tbl[0][5] == -1)
					{
                        __setColor( app, 0x949494);
						op = 50;
					}
				}

				// The last argument is 0 while a jump is pending, and otherwise 6, 7 or 8 for the
				// three buttons.
				draw_win_cur_area( app, 14 + i8 * 170, 542, 164, 66, j, k, op, app.zukan_jump_flg != 0 ? 0 : 6 + i8 );
                if (japan)
                    drawString_sub(app, str[i8], 14 + i8 * 170 + 82, 561, 9);
                else
                    drawString_sub(app, str2[i8], 14 + i8 * 170 + 82, 561, 9);
            }
		}

		// The list, scroll bar and drag area are drawn only while no jump is pending; otherwise
		// the drag area is reset.
		if( app.zukan_jump_flg == 0)
		{
			// The scroll range is (entries - 5) rows of 74 px, floored at 0, so 12 entries give 7
			// * 74 = 518. The thumb sits at itemIdxSta * 74.
			i = app.have_item_list_max - 5;
			if( i < 0)
				i = 0;
			draw_item_bar_analog( app, 892, 198, 324, i * 74, 74, app.itemIdxSta * 74);
			if( app.selUse == 0){

				// Dragging the list is set up only while selUse is 0.
				drag_area_set(0, 534, 122, 320, 544, 0, 50, 6, 1, 320, 66, 0, 74);
			}
			// The cursor argument is -1 normally and -2 while selGrp is nonzero. The two
			// item_list_draw calls differ only in the mode value, 9 or 10.
			i = -1;
			if( app.selGrp != 0)
				i = -2;
			if( !app.otomon_zukan_flg)
				item_list_draw( app, 534, 172, 320, 66, 0, 74, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, i, 9, -1 );
			else{
				item_list_draw( app, 534, 172, 320, 66, 0, 74, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, i, 10, -1 );

				// With selUse set, one of four prompts opens. Table 9 is for the 9999 entry in the
				// otachidai list, table 31 for other otachidai entries, table 12 when
				// otomon_haken_flg is clear, and table 58 when it is set.
				if( app.selUse != 0)
				{
					if( app.otomon_otachidai_flg)
					{
						if( app.have_item_list[app.itemIdx] == 9999)
						{
							string[] sel_str = new string[2];
                            if (japan)
                            {
                                sel_str[0] = menu_sel_str_tbl[9][0];
                                // The value at scr_hensu[3536 + selCurPos] minus one indexes the
                                // name table, so a stored 3 names otomon_name[2].
                                sel_str[1] = string.Format(menu_sel_str_tbl[9][1], otomon_name[app.scr_hensu[3536 + app.selCurPos] - 1]);
                                sel_window_draw(app, 8, 205, sel_str, menu_sel_ans_str_tbl[9], 2, app.selOdr, KEY_DIR_7);
                            }
                            else
                            {
                                sel_str[0] = e_menu_sel_str_tbl[9][0];
                                sel_str[1] = string.Format(e_menu_sel_str_tbl[9][1], e_otomon_name[app.scr_hensu[3536 + app.selCurPos] - 1]);
                                sel_window_draw(app, 8, 205, sel_str, e_menu_sel_ans_str_tbl[9], 2, app.selOdr, KEY_DIR_7);
                            }

                        }
						else
                        {
                            if (japan)
                                sel_window_draw(app, 8, 205, menu_sel_str_tbl[31], menu_sel_ans_str_tbl[31], 2, app.selOdr, KEY_DIR_7);
                            else
                                sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[31], e_menu_sel_ans_str_tbl[31], 2, app.selOdr, KEY_DIR_7);
                        }
                    }
					else if( !app.otomon_haken_flg)
					{
                        // Table 12 goes through sel_window_draw_sub at x 0 with a null argument,
                        // while the other prompts use sel_window_draw at x 8.
                        if (japan)
                            sel_window_draw_sub(app, 0, 205, menu_sel_str_tbl[12], menu_sel_ans_str_tbl[12], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 2, 0);
                        else
                            sel_window_draw_sub(app, 0, 205, e_menu_sel_str_tbl[12], e_menu_sel_ans_str_tbl[12], null, 2, app.selOdr, KEY_DIR_7, 0, 0, 0, 2, 0);
                    }
					else
                    {
                        if (japan)
                            sel_window_draw(app, 8, 205, menu_sel_str_tbl[58], menu_sel_ans_str_tbl[58], 2, app.selOdr, KEY_DIR_7);
                        else
                            sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[58], e_menu_sel_ans_str_tbl[58], 2, app.selOdr, KEY_DIR_7);
                    }
				}
			}
		}	
		else{
			// 頭出し検索ウィンドウ
			drag_area_reset();
		}
    }

}
