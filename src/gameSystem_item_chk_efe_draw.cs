/*
 * Keeps item counts in the byte array scr_flg and runs full-screen transition effects. item_chk
 * adds, removes or tests a count: item numbers under 320 use slot 660 + number, and 320 and up use
 * 600 + (number - 320). Weapons 100-179 go through a separate held-weapon list. It leaves a status
 * in scr_flg[2] and resets item_chk_cnt to 1. efe_set stores an effect and its doubled duration,
 * disp_efe_ctrl counts the duration down and handles the end, and efe_draw paints the current
 * frame from the same fields. The last functions read 16-bit words from scr_data into
 * eve_field_map_tbl.
 */
using UnityEngine;

public partial class gameSystem {
  // Text colours (RGB) by colour number: %C0-%C9 in messages, 10 + item category for a found
  // item (gameSystem_code_draw_string.cs:799), 15 a voiced line (gameSystem_scr_make_mov_ctrl.cs). The code names no colours, so all are the plain
  // white of message text.
  int[] col_tbl = { 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff,
    0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff };
  int
  item_max_chk(gameSystem.GameLib app, int num, int cnt) {
    // Returns 1 when adding cnt would pass the cap. Weapons are checked against the held-weapon
    // limit; other items against 99 using the slot's low byte, so a slot holding 97 with cnt 3
    // gives 100 and returns 1.
    int offset = 660;
    int flg = 0;

    if (num >= 320) {
      offset = 600;
      num -= 320;
    }
    if (num >= 100 && num < 180) {
      if (get_have_wep_num(app) + cnt > get_now_wep_have_max(app)) {
        flg = 1;
      }
    }
    else {
      if ((app.scr_flg[offset + num] & 255) + cnt > 99) {
        flg = 1;
      }
    }

    return flg;
  }

  int
  item_chk(gameSystem.GameLib app, int num, int flg) {
    int i;
    int wep_chk_idx = -1;
    int chk_cnt,chk_max;
    int oldNum = num;
    int rt = 1;
    int hy = 0;
    int sta = 0;
    chk_max = 660;

    // When adding item number 0, the real number is taken from scr_hensu[302], which is cleared so
    // it is used once; oldNum keeps the value passed in.
    if (flg == 1 && num == 0) {
      num = app.scr_hensu[302];
      app.scr_hensu[302] = 0;
    }

    if (num >= 320) {
      chk_max = 600;
      num -= 320;
    }

    // flg 1 adds item_chk_cnt items, flg 0 removes them, and flg 2 and 3 only test the count.
    if (flg == 1) {
      if (app.item_chk_cnt > 0) {
        if (app.scr_flg[chk_max + num] == 0 || have_item_list_chk(app, oldNum) == 0) {
          // Only items under 100 or from 320 up enter the held-item list, and only when the slot
          // was empty or the item is not yet listed.
          if (oldNum < 100 || oldNum >= 320) {
            have_item_list_add(app, oldNum);
          }
        }

        if (oldNum >= 100 && oldNum < 180) {
          chk_cnt = app.item_chk_cnt;
          // Caps the number added to the room left under the weapon limit, so a full inventory
          // adds nothing and wep_chk_idx stays -1.
          if (get_have_wep_num(app) + chk_cnt > get_now_wep_have_max(app)) {
            chk_cnt = get_now_wep_have_max(app) - get_have_wep_num(app);
          }
          for (i = 0; i < chk_cnt; i++) {
            // A nonzero tbox_wep_param[0] means preset parameters 1-9 go with every weapon added
            // in this loop.
            if (app.tbox_wep_param[0] != 0) {
              wep_chk_idx = add_have_wep_item(app, oldNum, 0, new short[]{
                app.tbox_wep_param[1], app.tbox_wep_param[2],
                app.tbox_wep_param[3], app.tbox_wep_param[4],
                app.tbox_wep_param[5], app.tbox_wep_param[6],
                app.tbox_wep_param[7], app.tbox_wep_param[8],
                app.tbox_wep_param[9],
              });
            }
            else {
              wep_chk_idx = add_have_wep_item(app, oldNum, 0, new short[]{
              });
            }
          }
          // The preset is used up, and tbox_wep_idx ends as the last added index plus one, or 0
          // when none was added.
          app.tbox_wep_param[0] = 0;
          app.tbox_wep_idx = (short)(wep_chk_idx + 1);
        }
        else {
          // Adds to the low byte and clamps at 99, so 95 plus 10 stores 99.
          if ((chk_cnt = (app.scr_flg[chk_max + num] & 255) + app.item_chk_cnt) > 99) {
            chk_cnt = 99;
          }
          app.scr_flg[chk_max + num] = (sbyte)chk_cnt;
        }
      }
    }
    else {
      // Weapons are never removed here; dropping to zero clears the slot and resets the held-item
      // list for the listed ranges.
      if (flg == 0 && app.item_chk_cnt > 0 && (oldNum < 100 || oldNum >= 180)) {
        chk_cnt = (app.scr_flg[chk_max + num] & 255) - app.item_chk_cnt;
        if (chk_cnt <= 0) {
          app.scr_flg[chk_max + num] = 0;
          if (oldNum < 100 || oldNum >= 320) {
            have_item_list_reset(app);
          }
        }
        else {
          if (chk_cnt > 99) {
            chk_cnt = 99;
          }
          app.scr_flg[chk_max + num] = (sbyte)chk_cnt;
        }
      }
    }

    // For adds and removals, prepares the item name for the message: a weapon's name only when one
    // was actually added, otherwise the Japanese or English name table entry.
    if (flg != 2 && flg != 3) {
      app.chrMakChk = true;
      if (oldNum >= 100 && oldNum < 180) {
        if (wep_chk_idx >= 0) {
          app.code_put_work_str[0] = get_have_wep_name_code(app, wep_chk_idx, 1);
        }
      }
      else {
        if (japan) {
          app.code_put_work_str[0] = item_nam_tbl[oldNum];
        }
        else {
          app.code_put_work_str[0] = e_item_nam_tbl[oldNum];
        }
      }

      // Finds the first base above oldNum, so the item's category is i - 1 and scr_hensu[288] gets
      // the category in the high byte and the offset inside it in the low byte. With no break, i
      // ends at 5 and base 4 is used. oldNum must be at least item_base_tbl[0].
      for (i = 0; i < 5; i++) {
        if (oldNum < item_base_tbl[i]) {
          break;
        }
      }
      app.scr_hensu[288] = (short) (((i - 1) << 8) | (oldNum - item_base_tbl[i - 1]));
    }

    // Status: 2 at the cap, 1 when some are held, 0 when none. The return is 0 when none are held,
    // or for a test when fewer than item_chk_cnt are held.
    if (oldNum >= 100 && oldNum < 180) {
      chk_cnt = get_have_wep_num(app);
      if (chk_cnt >= get_now_wep_have_max(app)) {
        sta = 2;
      }
      else {
        if (chk_cnt > 0) {
          sta = 1;
        }
        else {
          rt = 0;
        }
      }
      hy = chk_cnt;

      if (flg == 2 || flg == 3) {
        if (hy < app.item_chk_cnt) {
          rt = 0;
        }
      }
    }
    else {
      if (app.scr_flg[chk_max + num] >= 99) {
        sta = 2;
      }
      else {
        if (app.scr_flg[chk_max + num] > 0) {
          sta = 1;
        }
        else {
          rt = 0;
        }
      }
      hy = app.scr_flg[chk_max + num];

      if (flg == 2) {
        if (hy < app.item_chk_cnt) {
          rt = 0;
        }
      }
      else {
        // For flg 3 on a non-weapon, status 2 also means adding item_chk_cnt would pass 99.
        if (flg == 3) {
          if (app.scr_flg[chk_max + num] + app.item_chk_cnt > 99) {
            sta = 2;
          }
        }
      }
    }

    app.scr_flg[2] = (sbyte) sta;
    // Resetting to 1 makes the next call handle one item unless the caller sets a count again.
    app.item_chk_cnt = 1;
    return rt;
  }

  /// <summary>
  /// Writes the low byte of dat straight into the item's slot with the same mapping as item_chk,
  /// without clamping to 99.
  /// </summary>
  void
  item_dat_set2(gameSystem.GameLib app, int num, int dat) {
    int offset;
    if (num >= 320) {
      offset = 600 + (num - 320);
    }
    else {
      offset = 660 + num;
    }
    app.scr_flg[offset] = (sbyte)(dat & 255);
  }

  /// <summary>
  /// Dispatches by item number: below 180 weapon, 180-229 armour, the rest to ace_soubi_chk.
  /// </summary>
  int
  chr_soubi_chk(gameSystem.GameLib app, int idx, int item_no) {
    int cnt = 0;

    if (item_no < 180) {
      cnt = chr_wep_chk(app, idx, item_no);
    }
    else if (item_no < 230) {
      cnt = chr_amr_chk(app, idx, item_no);
    }
    else {
      cnt = ace_soubi_chk(app, idx, item_no);
    }

    return cnt;
  }

  int
  chr_wep_chk(gameSystem.GameLib app, int idx, int wep_no) {
    int cnt = 0;

    // During battle only slots below btl_ply_max count. scr_hensu[269 + idx] selects the row whose
    // equipped weapon sits at 514 + that value. The result is 0 or 1.
    if (app.battle_flg == false || idx < app.btl_ply_max) {
      if (app.scr_hensu[514 + app.scr_hensu[269 + idx]] == wep_no) {
        cnt++;
      }
    }

    return cnt;
  }

  int
  chr_amr_chk(gameSystem.GameLib app, int idx, int amr_no) {
    int cnt = 0;

    // Same lookup as chr_wep_chk, with armour at 522 + the row.
    if (app.battle_flg == false || idx < app.btl_ply_max) {
      if (app.scr_hensu[522 + app.scr_hensu[269 + idx]] == amr_no) {
        cnt++;
      }
    }

    return cnt;
  }

  void
  efe_set(gameSystem.GameLib app, int flg, int time, int spd, int bg, int key_wait) {
    // Durations are doubled, and disp_efe_ctrl takes one unit per call.
    time *= 2;

    // For the rectangle wipes, spd and bg are the x and y of the point the bars close on. 9999
    // picks 480 and 320, the middle of a 960x640 screen. 9998 picks the v2_scr_chr character's
    // position relative to the scroll.
    if (flg == KEY_DIR_SC_UP || flg == 11) {
      if (spd == 9999) {
        spd = 480;
      }
      else if (spd == 9998) {
        spd = app.gchr_x[app.v2_scr_chr] - app.scr_now_x;
      }

      if (bg == 9999) {
        bg = 320;
      }
      else if (bg == 9998) {
        bg = app.gchr_y[app.v2_scr_chr] - app.scr_now_y;
      }
    }

    app.efe_draw_flg = flg;
    app.efe_draw_st_time = app.efe_draw_time = time;
    app.efe_draw_spd = spd;
    app.efe_draw_next_bg = bg;
    // bg 9 takes the stored value in scr_hensu[1090].
    if (bg == 9) {
      app.efe_draw_next_bg = app.scr_hensu[1090];
    }
    app.efe_draw_key_wait = key_wait;

    int i;
    // Each of 32 rows starts between -40 and -185, in steps of 5, with speed scaled by 32 so it
    // reaches about 1048 at the end. Start -40 with time 20 gives speed 1740, and -40 + 1740*20/32
    // = 1047.
    if (flg == 5 || flg == 4) {
      for (i = 0; i < 32; i++) {
        app.efe_draw_slide_x[i] = (short)(-(40 + srnd(app) % 30 * 5));
        app.efe_draw_slide_spd[i] = (short)((1048 - app.efe_draw_slide_x[i]) * 32 / time);
      }
    }
    else if (flg == 20 || flg == 19) {
      // Rows 0-15 start at 0, -8 ... -120 and rows 16-31 at -128 ... -8. All move 1440/time pixels
      // per unit, 72 for time 20.
      for (i = 0; i < 16; i++) {
        app.efe_draw_slide_x[i] = (short)(-8 * i);
        app.efe_draw_slide_spd[i] = (short)(1440 / time);
      }
      for (i = 16; i < 32; i++) {
        app.efe_draw_slide_x[i] = (short)(-128 + 8 * (i - 16));
        app.efe_draw_slide_spd[i] = (short)(1440 / time);
      }
    }
    else if (flg == KEY_DIR_SC_UP || flg == 11) {
      // The wipe keeps its centre only in efe_para_fix as per-unit growth in 12-bit fixed point
      // for top, bottom, left and right bars. bg 320 with time 8 gives 320*4096/8 = 163840, a
      // 320-pixel top bar after 8 units. Screen offsets widen the far bars to the whole physical
      // screen.
      app.efe_draw_spd = app.efe_draw_next_bg = 0;
      if (time <= 0) time = 1;
      app.efe_para_fix[0] = (bg << 12) / time;
      if (screen_ofy != 0) {
        app.efe_para_fix[1] = ((screen_height - (bg + screen_ofy)) << 12) / time;
      }
      else {
        app.efe_para_fix[1] = ((640 - bg) << 12) / time;
      }
      app.efe_para_fix[2] = (spd << 12) / time;
      if (screen_ofx != 0) {
        app.efe_para_fix[3] = ((screen_width - (spd + screen_ofx)) << 12) / time;
      }
      else {
        app.efe_para_fix[3] = ((960 - spd) << 12) / time;
      }
    }
    else if (flg == KEY_DIR_7) {
      // spd is a target zoom in percent. efe_draw_next_bg holds the per-unit change and
      // efe_para_fix[0] the start, both in 16.16 fixed point.
      app.efe_draw_next_bg = (int)((((float)spd / 100.0f) - layer_zoom[1]) * 65536.0f / time);
      app.efe_para_fix[0] = (int)(layer_zoom[1] * 65536.0f);
    }
  }

  void
  efe_draw(gameSystem.GameLib app) {
    int i, j, k, x, y, hei;
    int hei2 = 640;
    int wid2 = 960;
    x = 0; y = 0;
    // Negative offsets and the real screen size make fills cover the whole physical screen instead
    // of the 960x640 area.
    if (screen_ofx != 0) {
      x = -screen_ofx;
      wid2 = screen_width;
    }
    if (screen_ofy != 0) {
      y = -screen_ofy;
      hei2 = screen_height;
    }
    if (app.gamPha == 34) {
      str_canvas_flush();
    }

    // A finished effect carries bit 128, so it matches no case and nothing is drawn.
    switch (app.efe_draw_flg) {
    case 10: 
      break;
    case 1: 
      hei = screen_height;
      // Flash with colour col_tbl[efe_draw_next_bg]: the screen is filled on 4 of every 4*spd
      // units, so spd 3 shows it 4 units in 12. spd must be nonzero.
      if (app.efe_draw_time / 2 % (app.efe_draw_spd * 2) < 2) {
        __setColor(app, col_tbl[app.efe_draw_next_bg]);
        _fillRect(x, y, wid2, hei);
      }
      app.map_rewrite_flg = 1;
      break;
    case 11: 
    case 12: 
      __setColor(app, 0);
      // The KEY_DIR_SC_UP variant uses elapsed units so the bars grow and close. Effect 11 uses
      // the remaining units so they shrink and open. The +1 makes k run 1 to st_time while time
      // runs st_time to 1, so the last frame reaches the full size.
      if (app.efe_draw_flg == KEY_DIR_SC_UP) {
        k = app.efe_draw_st_time - app.efe_draw_time;
      }
      else {
        k = app.efe_draw_time;
      }
      k++;
      j = (int)(app.efe_para_fix[1] * k / 4096f);
      i = (int)(app.efe_para_fix[3] * k / 4096f);
      _fillRect(x, y, wid2, (int)(app.efe_para_fix[0] * k / 4096f));
      _fillRect(x, hei2 - j, wid2, j);
      _fillRect(x, y, (int)(app.efe_para_fix[2] * k / 4096f), hei2);
      _fillRect(x + (wid2 - i), y, i, hei2);
      break;

    case 2: 
      __setColor(app, 0);
      // Twelve stripes shrink from wid2/12 - 2 by spd per unit, each drawn right-aligned to the
      // end of its 20-pixel cell. A nonzero efe_draw_next_bg sets their height.
      i = wid2 / 12 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd - 2;
      if (i < 0) {
        i = 0;
      }
      if (app.efe_draw_next_bg != 0) {
        hei2 = app.efe_draw_next_bg;
      }
      for (j = 0; j < 12; j++) {
        _fillRect(x + (j * 20 + 20 - i), y, i, hei2);
      }
      app.map_rewrite_flg = 1;
      break;
    case 3: 
      __setColor(app, 0);
      // Twelve stripes grow from 2 by spd per unit up to wid2/12, left-aligned at each 20-pixel
      // cell.
      i = (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd + 2;
      if (i > wid2 / 12) {
        i = wid2 / 12;
      }
      if (app.efe_draw_next_bg != 0) {
        hei2 = app.efe_draw_next_bg;
      }
      for (j = 0; j < 12; j++) {
        _fillRect(x + j * 20, y, i, hei2);
      }
      app.map_rewrite_flg = 1;
      break;
    case 5: 
      for (j = 0; j < 32; j++) {
        __setColor(app, 0);
        // Each 20-pixel row draws a pointed front, widths 8 to 32 and back, at its moving edge.
        i = app.efe_draw_slide_x[j] + 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] / 32;
        _fillRect(x + i, j * 20, 8, 2);
        _fillRect(x + i, j * 20 + 2, 16, 3);
        _fillRect(x + i, j * 20 + 5, 24, 3);
        _fillRect(x + i, j * 20 + 8, 32, 4);
        _fillRect(x + i, j * 20 + 12, 24, 3);
        _fillRect(x + i, j * 20 + 15, 16, 3);
        _fillRect(x + i, j * 20 + 18, 8, 2);
        _fillRect(app.efe_draw_slide_x[j], x + j * 20, 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] / 32, 20);
      }
      break;
    case 4: 
      for (j = 0; j < 32; j++) {
        __setColor(app, 0);
        // Each 8-pixel row has a point facing left of its edge and a fill from the edge to the
        // right side, clamped to zero width.
        i = app.efe_draw_slide_x[j] + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] / 32;
        _fillRect(x + i - 8, j * 8, 8, 1);
        _fillRect(x + i - 16, j * 8 + 1, 16, 1);
        _fillRect(x + i - 24, j * 8 + 2, 24, 1);
        _fillRect(x + i - 32, j * 8 + 3, 32, 1);
        _fillRect(x + i - 24, j * 8 + 4, 24, 1);
        _fillRect(x + i - 16, j * 8 + 5, 16, 1);
        _fillRect(x + i - 8, j * 8 + 6, 8, 1);
        _fillRect(x + i, j * 8, wid2 - i < 0 ? 0 : wid2 - i, 8);
      }
      break;
    case 6: 
      __setColor(app, 0);
      // Makes one stripe pair per 40 pixels of height, rounded up, so 640 gives 16. Stripe j
      // starts after j units and thickens by 2 per unit up to 20, with the shift capped at 14. One
      // set is drawn from the top and one from the bottom.
      i = (screen_height + 39) / 40;
      for (j = 0; j < i; j++) {
        if (1 + app.efe_draw_st_time - app.efe_draw_time <= j) {
          break;
        }
        k = 1 + (1 + app.efe_draw_st_time - app.efe_draw_time - j - 1) * 2;
        if (k > 20) {
          k = 20;
        }
        y = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
        if (y > 14) {
          y = 14;
        }
        _fillRect(x, -screen_ofy + 14 + j * 20 - y, wid2, k);
        _fillRect(x, 640 + screen_ofy - 6 - j * 20 - y, wid2, k);
      }
      break;
    case 8: 
      __setColor(app, 0);
      // 7864320 is 120 << 16, so the border shrinks from 120 pixels to 0 as time runs down.
      // st_time 20 at time 10 gives 60.
      k = app.efe_draw_time * (7864320 / app.efe_draw_st_time) / 65536;
      for (j = 0; j < 2; j++) {
        _fillRect(x, 0, wid2, k);
        _fillRect(x, 640 - k, wid2, k);
      }
      for (j = 0; j < 2; j++) {
        _fillRect(x, k, k, 640 - k * 2);
        _fillRect(x + (wid2 - k), k, k, 640 - k * 2);
      }
      app.map_rewrite_flg = 1;
      break;
    case 9: 
      __setColor(app, 0);
      // The same border grows from 0 to 120 over the effect.
      k = (app.efe_draw_st_time - app.efe_draw_time) * (7864320 / app.efe_draw_st_time) / 65536;
      for (j = 0; j < 2; j++) {
        _fillRect(x, 0, wid2, k);
        _fillRect(x, 640 - k, wid2, k);
      }
      for (j = 0; j < 2; j++) {
        _fillRect(x, k, k, 640 - k * 2);
        _fillRect(x + (wid2 - k), k, k, 640 - k * 2);
      }
      app.map_rewrite_flg = 1;
      break;
    case 13: 
    case 14: 
      // The step 255 / st_time is divided first, so st_time 10 steps by 25 and tops out at 250.
      // The KEY_DIR_SC_DN variant fades black out, the other fades it in; alpha_mode is restored
      // to 0 after the fill.
      if (app.efe_draw_flg == KEY_DIR_SC_DN) {
        i = 255 / app.efe_draw_st_time * app.efe_draw_time;
      }
      else {
        j = app.efe_draw_st_time - app.efe_draw_time;
        i = 255 / app.efe_draw_st_time * j;
        if (i > 255) i = 255;
      }
      shared_data.alpha_mode = 2;
      if (app.efe_draw_next_bg != 0) {
        hei2 = app.efe_draw_next_bg;
      }
      fillRectRGB(x, y, wid2, hei2, ((i & 255) << 24) | 0, 0, 1);
      shared_data.alpha_mode = 0;
      break;
    case 15: 
    case 16: 
      // White counterpart of the black fade, with alpha_mode 1.
      if (app.efe_draw_flg == KEY_DIR_1) {
        i = 255 / app.efe_draw_st_time * app.efe_draw_time;
      }
      else {
        j = app.efe_draw_st_time - app.efe_draw_time;
        i = 255 / app.efe_draw_st_time * j;
        if (i > 255) i = 255;
      }
      shared_data.alpha_mode = 1;
      if (app.efe_draw_next_bg != 0) {
        hei2 = app.efe_draw_next_bg;
      }
      fillRectRGB(x, y, wid2, hei2, 0xFFFFFF | ((i & 255) << 24), 0, 1);
      shared_data.alpha_mode = 0;
      break;
    case 17: 
    case 18: 
      // Alpha is spd times sin_get of an angle stepping from 0 toward 180, divided by 65536, so it
      // rises and falls back. The KEY_DIR_3 variant uses efe_draw_next_bg as an 0xRRGGBB colour,
      // the other is white.
      i = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
      i = app.efe_draw_spd * sin_get(i) / 65536;
      int rgb;
      if (app.efe_draw_flg == KEY_DIR_3) {
        shared_data.alpha_mode = 2;
        rgb = (app.efe_draw_next_bg & 255 & 255) | ((app.efe_draw_next_bg >> 8 & 255 & 255) << 8) | ((app.efe_draw_next_bg >> 16 & 255 & 255) << 16) | ((i & 255) << 24);
      }
      else {
        shared_data.alpha_mode = 1;
        rgb = (0xFFFFFF) | ((i & 255) << 24);
      }
      fillRectRGB(x, y, wid2, hei2, rgb, 0, 1);
      shared_data.alpha_mode = 0;
      break;
    case 20: 
      __setColor(app, 0);
      // Even rows come in from the left and odd rows from the right, each with three stepped parts
      // that form a notched end.
      for (j = 0; j < 32; j += 2) {
        if (j < 16) {
          _fillRect(app.efe_draw_slide_x[j], x + j * 20, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 8, 7);
          _fillRect(app.efe_draw_slide_x[j], x + j * 20 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 4, 7);
          _fillRect(app.efe_draw_slide_x[j], x + j * 20 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j], 6);
        }
        else {
          _fillRect(app.efe_draw_slide_x[j], x + j * 20, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j], 6);
          _fillRect(app.efe_draw_slide_x[j], x + j * 20 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 4, 7);
          _fillRect(app.efe_draw_slide_x[j], x + j * 20 + 13, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 8, 7);
        }
      }
      for (j = 1; j < 32; j += 2) {
        if (j < 16) {
          _fillRect(x + wid2 + app.efe_draw_slide_x[j] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] - 8, j * 20, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 8, 7);
          _fillRect(x + wid2 + app.efe_draw_slide_x[j] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] - 4, j * 20 + 7, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 4, 7);
          _fillRect(x + wid2 + app.efe_draw_slide_x[j] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j], j * 20 + 14, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j], 6);
        }
        else {
          _fillRect(x + wid2 + app.efe_draw_slide_x[j] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j], j * 20, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j], 6);
          _fillRect(x + wid2 + app.efe_draw_slide_x[j] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] - 4, j * 20 + 6, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 4, 7);
          _fillRect(x + wid2 + app.efe_draw_slide_x[j] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] - 8, j * 20 + 13, (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[j] + 8, 7);
        }
      }
      break;
    case 19: 
      __setColor(app, 0);
      // Even and odd rows shrink back toward their sides as elapsed units grow, using
      // KEY_ALL_WORK_IDX as an extra length.
      for (j = 0; j < 32; j += 2) {
        if (j < 16) {
          _fillRect(x + app.efe_draw_slide_x[j], j * 20, wid2 + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 8, 7);
          _fillRect(x + app.efe_draw_slide_x[j], j * 20 + 7, wid2 + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 4, 7);
          _fillRect(x + app.efe_draw_slide_x[j], j * 20 + 14, wid2 + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j], 6);
        }
        else {
          _fillRect(x + app.efe_draw_slide_x[j], j * 20, wid2 + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j], 6);
          _fillRect(x + app.efe_draw_slide_x[j], j * 20 + 6, wid2 + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 4, 7);
          _fillRect(x + app.efe_draw_slide_x[j], j * 20 + 13, wid2 + KEY_ALL_WORK_IDX - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 8, 7);
        }
      }
      for (j = 1; j < 32; j += 2) {
        if (j < 16) {
          _fillRect(x - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[j] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j], j * 20, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j], 7);
          _fillRect(x - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[j] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 4, j * 20 + 7, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] - 4, 7);
          _fillRect(x - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[j] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 8, j * 20 + 14, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] - 8, 6);
        }
        else {
          _fillRect(x - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[j] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 8, j * 20, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] - 8, 6);
          _fillRect(x - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[j] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] + 4, j * 20 + 6, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j] - 4, 7);
          _fillRect(x - KEY_ALL_WORK_IDX + app.efe_draw_slide_x[j] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j], j * 20 + 13, 1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[j], 7);
        }
      }
      break;
    case 21: 
      // Zoom moves from the start in efe_para_fix[0] by efe_draw_next_bg per elapsed unit;
      // disp_efe_ctrl sets the exact target at the end.
      layer_zoom[1] = app.efe_para_fix[0] / 65536.0f + (app.efe_draw_next_bg / 65536.0f) * (app.efe_draw_st_time - app.efe_draw_time);
      break;
    case 22: 
      // After 3 half-steps, 8 frames 0-7 of a two-column sheet of 256x128 cells are stretched over
      // the screen: column i % 2, row i / 2. After that the fixed 960x640 area is filled black.
      i = (app.efe_draw_st_time - app.efe_draw_time) / 2;
      if (i >= 3) {
        if (i < 11) {
          i -= 3;
          SprReqSubF(shared_data.all_img[KEY_DIR_25], x, y, (short)((i % 2) * 256), (short)((i / 2) * 128), 256, 128, 0, 0, (wid2 + 2) / 256.0f, (hei2 + 2) / 128.0f, 0x0, -1, 0, 100, 100);
        }
        else {
          __setColor(app, 0);
          _fillRect(0, 0, 960, 640);
        }
      }
      break;
    }
  }

  bool
  disp_efe_ctrl(gameSystem.GameLib app) {
    bool chk = false;
    // On the first call, before any unit is taken, some effects clear scr_flg[59] and release
    // scr_flg[177] when it is 2.
    if (app.efe_draw_time == app.efe_draw_st_time) {
      if (app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == KEY_DIR_SC_DN || app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_5) {
        app.scr_flg[59] = 0;
        if (app.scr_flg[177] == 2) {
          app.scr_flg[177] = 0;
        }
      }
    }
    app.efe_draw_time--;
    // Returns true only on the call that reaches zero. Covering effects then set not_flip_cnt and
    // scr_flg[59] to 1, or 3 for KEY_DIR_2.
    if (app.efe_draw_time == 0) {
      chk = true;
      if (app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9 || app.efe_draw_flg == KEY_DIR_SC_UP || app.efe_draw_flg == 14 || app.efe_draw_flg == KEY_DIR_2 || app.efe_draw_flg == KEY_DIR_6 || app.efe_draw_flg == KEY_DIR_8) {
        app.not_flip_cnt = 1;
        if (app.efe_draw_flg != KEY_DIR_2) {
          app.scr_flg[59] = 1;
        }
        else {
          app.scr_flg[59] = 3;
        }
      }
      else if (app.efe_draw_flg == KEY_DIR_7) {
        // The zoom ends exactly at spd percent, and 100 also sets zoom_normal_flg.
        layer_zoom[1] = app.efe_draw_spd / 100.0f;
        if (app.efe_draw_spd == 100) {
          zoom_normal_flg = 1;
        }
      }
      // Bit 128 marks the effect done while keeping its number in the low 7 bits for the check
      // below.
      app.efe_draw_flg |= 128;

      if (app.game_end_flg <= 1) {
        // Phase 1 is the closing wipe from efe_wait_set. At its end, a pending warp runs, and
        // unless scr_hensu[6] is nonzero the opening wipe starts as phase 3. Phase 3's end clears
        // the phase and the effect.
        if (app.efe_wait_pha == 1) {
          app.efe_wait_pha = 2;
          if (app.efe_wait_worp_x != -1) {
            chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
            app.efe_wait_worp_x = -1;
          }
          if (app.scr_hensu[6] == 0) {
            efe_wait_set(app, 3);
          }
        }
        else if (app.efe_wait_pha == 3) {
          app.efe_wait_pha = 0;
          app.efe_draw_flg = 0;
        }

        // When a next phase is queued it becomes gamPha. If the ended effect was 14 and the effect
        // was not cleared above, a 5-unit KEY_DIR_SC_DN fade follows, which is 10 after doubling.
        if (app.efe_end_next_pha != 0) {
          app.gamPha = app.efe_end_next_pha;
          app.efe_end_next_pha = -1;
          if ((app.efe_draw_flg & 127) == 14) {
            efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
          }
        }
      }
    }

    return chk;
  }

  void
  efe_wait_set(gameSystem.GameLib app, int pha) {
    int x, y;

    // With split views, the view holding plyIdx is searched from index scr_hensu[290] down, and
    // the player's position is taken relative to that view's scroll and offset. The player must be
    // listed, or i ends at -1.
    if (app.scr_hensu[290] > 0) {
      int i;
      int chr = app.plyIdx;

      for (i = app.scr_hensu[290]; i >= 0; i--) {
        if (app.scr_hensu[291 + i] == chr) {
          break;
        }
      }
      x = app.gchr_x[chr] - app.v2_scr_x[i] + 30 + app.v2_scr_ofs_x[i];
      y = app.gchr_y[chr] - app.v2_scr_y[i] + 30 + app.v2_scr_ofs_y[i];
    }
    else {
      x = app.gchr_x[app.v2_scr_chr] - app.scr_now_x + 30;
      y = app.gchr_y[app.v2_scr_chr] - app.scr_now_y + 30;
    }

    // Case 1 closes with wait phase 1, case 3 opens with phase 3, and case 4 closes without
    // setting a phase.
    switch (pha) {

    case 1: 
      efe_set(app, KEY_DIR_SC_UP, 4, x, y, 0);
      app.efe_wait_pha = 1;
      break;

    case 3: 
      efe_set(app, 11, 4, x, y, 0);
      app.efe_wait_pha = 3;
      break;

    case 4: 
      efe_set(app, KEY_DIR_SC_UP, 4, x, y, 0);
      break;
    }
  }

  bool
  isScrLabelData(gameSystem.GameLib app, int idx) {
    bool rt = false;
    // A label is the byte 255 followed by 252. The bound keeps idx + 1 below 614399.
    if (idx >= 0 && idx < 614398) {
      if ((app.scr_data[idx] & 255) == 255 && (app.scr_data[idx + 1] & 255) == 252) {
        rt = true;
      }
    }
    return rt;
  }

  int
  getScrShortData(gameSystem.GameLib app, int idx) {
    int dat = 0;
    // Reads two bytes little-endian, so 0x34 then 0x12 gives 0x1234, and out-of-range indexes give
    // 0.
    if (idx >= 0 && idx < 614398) {
      dat = app.scr_data[idx] & 255;
      dat |= (app.scr_data[idx + 1] & 255) << 8;
    }
    return dat;
  }

  void
  init_eve_field_map_tbl(gameSystem.GameLib app) {
    eve_field_map_tbl = null;
  }

  void
  delete_eve_field_map_tbl(gameSystem.GameLib app) {
    if (eve_field_map_tbl != null) {
      eve_field_map_tbl = null;
    }
  }

  void
  calc_eve_field_map_tbl(gameSystem.GameLib app, int idx, ref int itemMax, ref int[] paraMax, int mapNum) {
    int d1, d2, p1, p1c;
    p1 = p1c = 0;

    // Walks words until a label marker, which must lie ahead in the data. 42405 ends an entry: its
    // word count goes to paraMax[p1] while p1 is below itemMax, and p1 moves on.
    while (isScrLabelData(app, idx) == false) {
      d1 = getScrShortData(app, idx);
      if (d1 == 42405) {
        if (paraMax != null && p1 < itemMax) {
          paraMax[p1] = p1c;
        }
        p1c = 0;
        p1++;
      }
      else {
        // A word with any of bits 9-15 set takes the next word ORed in, and both count as one
        // value. mapNum -1 only counts without writing the table.
        if ((d1 & 65024) != 0) {
          idx += 2;
          d2 = getScrShortData(app, idx);
          d1 |= d2;
          if (mapNum != -1) {
            eve_field_map_tbl[mapNum][p1][p1c] = (short) d1;
          }
          p1c++;
        }
        else {
          if (mapNum != -1) {
            eve_field_map_tbl[mapNum][p1][p1c] = (short) d1;
          }
          p1c++;
        }
      }
      idx += 2;
    }

    // itemMax is only raised, to the number of separators seen, so repeated calls keep the
    // largest.
    if (itemMax < p1) {
      itemMax = p1;
    }
  }
}
