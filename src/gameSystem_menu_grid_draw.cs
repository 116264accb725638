/*
 * Draws one page of a grid menu and registers a key region for each filled cell. draw_type picks
 * both the greying rules and the cell layout; the lists include items, equipment, skills, weapons
 * and shop stock. item_list_draw2 walks draw_dip_max cells in rows of x_line. Each cell takes an
 * id from list, decides whether it is greyed out (item_alpha) or selected (bit 16384 in draw_flg),
 * draws the frame, then the type-specific icon, text and numbers. When app.menu_pos_add_x is
 * nonzero the grid is being slid sideways: drawing is flushed and re-based into a clipped region,
 * two pages are drawn, no keys are registered, and the normal draw state is restored at the end.
 */
using UnityEngine.Experimental.Rendering;
using UnityEngine;
using UnityEngine.Rendering;

public partial class gameSystem {
  /// <summary>
  /// Draws the cells for list[draw_idx_sta] onward at (sx, sy), spaced xwh by yht, and registers a
  /// wh by ht key for each filled cell with id sys_key_st + cell. A negative sys_key_st registers
  /// none. now_sel marks the highlighted list index. stop_sel 0 gives it the selection bit and
  /// colour, stop_sel 2 gives only the colour, and other values give neither. draw_str_tbl is
  /// indexed by item id in most layouts but by list position in the shop layout (type 6).
  /// </summary>
  private void item_list_draw2(gameSystem.GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st)
  {
    // Nonzero suppresses the per-cell key registration at the end of the cell loop. It starts from
    // menu-level state, but the type 9 and type 6 branches reassign it per cell.
    int no_key = 0;
    // Stays -1 except for draw types 1, 2, 3 and 11 (from slot 1050) and type 10 (from slot 269).
    // It is used as an index base only in those layouts.
    int chr_id = -1;
    // Value passed as the fifth argument of every frame draw for filled cells. It is 100, or 150
    // for draw type 11.
    int alpha = 100;
    // Number of pages drawn. It becomes 2 while the grid is being slid, so the neighbouring page
    // can be drawn beside the current one.
    int page_cnt = 1;
    // +1 draws the second page after the current one, -1 draws it before.
    int page_dir = 1;
    int wep_opt = 0;
    // Menu-level key blocking. Each family of draw types checks its own menu state, e.g. a mask of
    // app.mnuFlg, a shop or option selection flag, or app.selSys. Any match stops every cell from
    // registering a key.
    if (draw_type == 0 || draw_type == 9)
    {
      if ((app.mnuFlg & 403710080) != 0)
        no_key = 1;
    }
    else if (draw_type == 2 || draw_type == 1 || (draw_type == 3 || draw_type == 11))
    {
      if ((app.mnuFlg & 8320) != 0)
        no_key = 1;
      // Skill lists read the shown character's id from scr_hensu slot 1050 + show_chr. The type 10
      // branch below reads it from slot 269 + show_chr instead.
      chr_id = app.scr_hensu[1050 + app.show_chr];
    }
    else if (draw_type == 6)
    {
      if (app.shop_sel_flg != 0)
        no_key = 1;
    }
    else if (draw_type == 10)
    {
      if (app.selOpt > 0)
        no_key = 1;
      chr_id = app.scr_hensu[269 + app.show_chr];
    }
    else if (draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3)
    {
      if (app.selSys != 0)
        no_key = 1;
    }
    else if (draw_type == KEY_DIR_5)
    {
      int cost_rest = app.now_max_cost - this.combo_cost_get(app, app.scr_hensu[269 + app.show_chr], -1);
    }
    // An open dialog blocks key registration for every draw type.
    if (app.dialogFlg != 0)
      no_key = 1;
    int base_x = sx;
    int base_y = sy;
    // Slide mode: pending draws are flushed before the origin changes. This keeps earlier requests
    // from being drawn with the new transform.
    if (app.menu_pos_add_x != 0)
    {
      this.req_flush(1);
      // The clip is 960 wide and as tall as the visible rows. Example: draw_dip_max 8, x_line 2,
      // yht 100 gives 4 rows, height 400, vertical centre 200.
      this.g2d_req_init(layer_zoom[cam_layer], (float) screen_ofx, (float) (base_y - screen_ofy), 960f, (float) (yht * (draw_dip_max / x_line)), 480f, (float) (yht * (draw_dip_max / x_line) / 2));
      clip_enable_flg = false;
      base_x -= screen_ofx;
      // This leaves base_y at -screen_ofy, because the new origin passed above already includes sy
      // and the screen offset.
      base_y -= sy + screen_ofy;
      page_cnt = 2;
      // No keys are registered while sliding, because cells are off their resting positions.
      no_key = 1;
    }
    int page_y = base_y;
    int page_top = draw_idx_sta;
    // Page 0 is the current page. Page 1, drawn only in slide mode, is the neighbour the slide is
    // revealing.
    for (int page = 0; page < page_cnt; ++page)
    {
      int page_x = base_x + app.menu_pos_add_x;
      // Sliding right (positive offset) reveals the previous page to the left, so the second page
      // steps backwards.
      if (page != 0 && app.menu_pos_add_x > 0)
        page_dir = -1;
      // A non-negative menu_flick_jump_idx overrides the second page's first index. Otherwise it
      // steps one page. Example: draw_idx_sta 16, draw_dip_max 8, page_dir -1 gives page_top 8 for
      // page 1.
      page_top = app.menu_flick_jump_idx < 0 || page <= 0 ? page_top + draw_dip_max * page * page_dir : app.menu_flick_jump_idx;
      // Places the second page one full 960-pixel screen to the side. With offset 120 and page_dir
      // -1 it starts at base_x + 120 - 960.
      page_x += 960 * (page * page_dir);
      int list_idx = page_top;
      int frame_ptn = KEY_DIR_25;
      // These draw types use the KEY_DIR_24 frame pattern. All others use KEY_DIR_25.
      if (draw_type == 14 || draw_type == KEY_DIR_1 || (draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3) || (draw_type == KEY_DIR_4 || draw_type == 9 || draw_type == 6))
        frame_ptn = KEY_DIR_24;
      if (draw_type == 11)
        alpha = 150;
      // Cell position in the grid. Example: x_line 2, xwh 480, yht 100, cell 3 gives off_x 480 and
      // off_y 100 (second column, second row).
      for (int cell = 0; cell < draw_dip_max; ++cell)
      {
        int off_x = cell % x_line * xwh;
        int off_y = cell / x_line * yht;
        // Key regions use the unshifted sx/sy origin while drawing uses the page origin. Keys
        // therefore stay at their resting screen positions even when the drawing is re-based.
        int key_x = sx + off_x;
        int key_y = sy + off_y;
        int cell_x = page_x + off_x;
        int cell_y = page_y + off_y;
        // Past the end of the list only a faint empty frame is drawn. The key registration is
        // inside the else branch, so empty cells get no key.
        if (list_idx >= list_max)
        {
          this.draw_ptn_sub2(app, frame_ptn, cell_x, cell_y, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
        }
        else
        {
          // item_alpha stays 100 for a usable entry. Every greying rule below sets it to
          // KEY_DIR_ANA_ALL, and the drawing code then dims the icon and switches the text colour.
          int item_alpha = 100;
          int item = (int) list[list_idx];
          int draw_flg = KEY_DIR_2;
          // Colours are reset for every cell because the previous cell may have left the greyed or
          // highlight colour set.
          this.__setColor(app, 16777215);
          this.setShadowColor(app, 0);
          // Highlighting is skipped while sliding so that neither page shows a selection
          // mid-motion.
          if (list_idx == now_sel && (stop_sel == 0 || stop_sel == 2) && app.menu_pos_add_x == 0)
          {
            if (stop_sel == 0)
              draw_flg |= 16384;
            this.__setColor(app, 16776960);
          }
          // Item list: outside battle, entries without the KEY_DIR_2 bit in item_dat_tbl[item][0]
          // are greyed when selGrp is 0. In battle the checks use field 2, the living count and
          // exp_up_item_use_chk.
          if (draw_type == 0)
          {
            if ((this.item_dat_tbl[item][0] & KEY_DIR_2) == 0 && app.selGrp == 0 && !app.battle_flg)
            {
              // Because & binds tighter than |, this keeps only the selection bit of draw_flg and
              // resets the rest to KEY_DIR_2. The same idiom recurs wherever an entry is greyed.
              draw_flg = KEY_DIR_2 | draw_flg & 16384;
              item_alpha = KEY_DIR_ANA_ALL;
            }
            if (app.battle_flg)
            {
              // When scr_hensu[317] is 150, pattern 144 is drawn left of the cell, moving with
              // app.curTim2.
              if (app.scr_hensu[317] == 150)
                this.draw_ptn_sub2(app, 144, cell_x - 70 + app.curTim2 * 2, cell_y + KEY_DIR_9, 100, 100, 0, 100, this.icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
              if (this.item_dat_tbl[item][2] != KEY_DIR_25)
              {
                // Field-2 kinds KEY_DIR_13/KEY_DIR_14 are greyed when the living count plus
                // jyogai_chk equals btl_ply_max.
                if ((this.item_dat_tbl[item][2] == KEY_DIR_13 || this.item_dat_tbl[item][2] == KEY_DIR_14) && this.living_chr_get(app, 0) + this.jyogai_chk(app, 0) == app.btl_ply_max)
                  item_alpha = KEY_DIR_ANA_ALL;
                else if (this.exp_up_item_use_chk(app, item) == 0)
                  item_alpha = KEY_DIR_ANA_ALL;
                else if ((item_effect_no_tbl[item][2] & 65536) != 0 && (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 171 || app.scr_hensu[317] == 166))
                  item_alpha = KEY_DIR_ANA_ALL;
              }
            }
          }
          else if (draw_type == 2 || draw_type == 1)
          {
            // Skill lists: option 0 checks the shown character against the value in scr_hensu[410
            // + chr_id]. Option 1 checks the acting battler from btl_act_que_tbl[0].
            int unusable = 0;
            if (option == 0)
            {
              if (draw_type == 1)
                unusable = this.skill_use_chk(app, chr_id, item, app.scr_hensu[410 + chr_id], 0);
              else
                unusable = this.skill_use_chk(app, chr_id, item, app.scr_hensu[410 + chr_id], 0);
            }
            else if (option == 1)
            {
              // Skill ids 69 through 112 are checked against the battler's btl_chr_bp_write value;
              // all other ids against btl_chr_sp_write.
              int sp_now = app.btl_chr_sp_write[(int) app.btl_act_que_tbl[0]];
              if (item >= 69 && item < 113)
                sp_now = app.btl_chr_bp_write[(int) app.btl_act_que_tbl[0]];
              // Defaults to unusable. When scr_hensu[317] is 150, only the first cell can be
              // enabled: item 93 on turn 2 or item KEY_DIR_16 on turn 5. That cell also gets the
              // moving 144 pattern.
              unusable = 1;
              if (app.scr_hensu[317] == 150)
              {
                if (cell == 0 && (app.btl_all_trun == 2 && item == 93 || app.btl_all_trun == 5 && item == KEY_DIR_16))
                {
                  unusable = 0;
                  this.draw_ptn_sub2(app, 144, cell_x - 70 + app.curTim2 * 2, cell_y + KEY_DIR_9, 100, 100, 0, 100, this.icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                }
              }
              else if (app.bcombo_ply_flg || this.skill_use_chk(app, chr_id, item, sp_now, 1) == 0)
                unusable = 0;
            }
            if (unusable != 0)
            {
              item_alpha = KEY_DIR_ANA_ALL;
              draw_flg = KEY_DIR_2 | draw_flg & 16384;
            }
            // Skills whose field 9 is KEY_DIR_8 are greyed in battle under the same full-count
            // condition used for items above.
            if (app.battle_flg && this.skill_data_tbl[item][9] == KEY_DIR_8 && this.living_chr_get(app, 0) + this.jyogai_chk(app, 0) == app.btl_ply_max)
            {
              item_alpha = KEY_DIR_ANA_ALL;
              draw_flg = KEY_DIR_2 | draw_flg & 16384;
            }
          }
          else if (draw_type == 6)
          {
            // Shop greying. The entry is greyed on a negative price, or in mode 0 when the value
            // at scr_hensu 308 is below the running total plus this price. Mode 0 also greys when
            // adding the queued amount would reach a cap: 99 for entries without bit 1,
            // get_now_wep_have_max for entries with it. Modes 4 and 8 apply the same idea using
            // slot 255 or kakin_dat_get and their own caps. Mode 8 also greys rows past
            // kakin_item_para when scr_hensu[99] is 0. Example: total 300, price 250 compares
            // against 550.
            if ((int) app.shop_price_list[list_idx] < 0 || (app.shop_mode == 0 && (this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int) app.shop_price_list[list_idx]) < 0 || (this.item_dat_tbl[(int) list[list_idx]][0] & 1) == 0 && this.get_have_item_num(app, list[list_idx], 0) + (int) app.shop_buy_num_list[list_idx] >= 99 || (this.item_dat_tbl[(int) list[list_idx]][0] & 1) != 0 && this.get_have_wep_num(app) + (int) app.shop_buy_num_list[list_idx] >= this.get_now_wep_have_max(app))) || (app.shop_mode == 4 && (this.sint_get(app, app.scr_hensu, 255) - (app.shop_all_price + (int) app.shop_price_list[list_idx]) < 0 || this.getHaveItemCnt(item, (int) app.shop_buy_num_list[list_idx]) >= this.getHaveItemMax(item))) || (app.shop_mode == 8 && (this.kakin_dat_get(app) - (app.shop_all_price + (int) app.shop_price_list[list_idx]) < 0 || this.getHaveItemCnt(item, (int) app.shop_buy_num_list[list_idx]) >= this.getZokuHaveItemMax(item, 1, this.kakin_item_para[list_idx, 4]))) || (app.shop_mode == 8 && app.scr_hensu[99] == 0 && list_idx >= this.kakin_item_para.GetLength(0)))
            {
              item_alpha = KEY_DIR_ANA_ALL;
              draw_flg = KEY_DIR_2 | draw_flg & 16384;
            }
            // ~16384 equals -16385, so this clears only the selection bit. In mode 1 with
            // shop_sell_type 0, the bit and colour are dropped while selOdr and
            // sys_save[KEY_DIR_17] are both nonzero.
            if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.selOdr != 0 && app.sys_save[KEY_DIR_17] != 0))
            {
              draw_flg &= -16385;
              this.__setColor(app, 16777215);
            }
            if (app.shop_mode == 1 && app.shop_sell_type == 0)
            {
              // The value in scr_hensu[1700 + index] packs two bytes. Example: 0x0305 gives option
              // 3 from the high byte here, and the low byte 5 becomes id 105 where +100 is added
              // elsewhere.
              wep_opt = (int) (short) (app.scr_hensu[1700 + (int) app.have_item_list[list_idx]] >> 8 & byte.MaxValue);
              // A nonzero weapon parameter 14 greys the entry in the sell list. The same parameter
              // selects the 141 pattern instead of 195 wherever weapons are drawn.
              if (this.get_wep_param(app, wep_opt, 14) != 0)
              {
                item_alpha = KEY_DIR_ANA_ALL;
                draw_flg = KEY_DIR_2 | draw_flg & 16384;
              }
            }
            if (app.shop_mode == 8 && app.selOdr != 0 && app.sys_save[KEY_DIR_17] != 0)
            {
              draw_flg &= -16385;
              this.__setColor(app, 16777215);
            }
          }
          else if (draw_type == 5)
          {
            // Equipment list: 9999 is the unequip entry and is never greyed. For selEqu 2 or more,
            // an entry with field 2 of 0 is greyed when chr_soubi_chk is nonzero, unless it is the
            // item already in that slot.
            if (item != 9999 && app.selEqu >= 2 && (this.item_dat_tbl[item][2] == 0 && this.chr_soubi_chk(app, app.show_chr, item) != 0) && app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] != item)
            {
              item_alpha = KEY_DIR_ANA_ALL;
              draw_flg = KEY_DIR_2 | draw_flg & 16384;
            }
          }
          else if (draw_type == 10)
          {
            // Option menu: while selOpt is positive the highlight frame is dropped. keys are
            // already blocked at the top.
            if (app.selOpt > 0)
              draw_flg &= -16385;
          }
          else if (draw_type == 11)
          {
            // Greyed when its cost from ace_shouhi_sp_get exceeds the acting battler's
            // btl_chr_bp_write value. When scr_hensu[317] is 150 it stays at full alpha.
            if (this.ace_shouhi_sp_get(app, app.show_chr, this.skill_data_tbl[item][0], item) > app.btl_chr_bp_write[(int) app.btl_act_que_tbl[0]])
            {
              if (app.scr_hensu[317] == 150)
                item_alpha = 100;
              else
                item_alpha = KEY_DIR_ANA_ALL;
            }
          }
          else if (draw_type == KEY_DIR_SC_UP)
          {
            // Loses the selection bit and highlight colour when both selAsk and selEqu are 0.
            if (app.selAsk == 0 && app.selEqu == 0)
            {
              draw_flg &= -16385;
              this.__setColor(app, 16777215);
            }
          }
          else if (draw_type == KEY_DIR_SC_DN)
          {
            // The entry packs an index in its low 12 bits, stored plus one, and a second field at
            // bit KEY_DIR_SC_UP. It is greyed when skill_gousei[0]'s index is below 69 and
            // chr_zoku_chk returns 0. Example: low bits 0x025 give index 36.
            if ((int) (short) ((app.skill_gousei[0] & 4095) - 1) < 69 && this.chr_zoku_chk(app, (short) (item >> KEY_DIR_SC_UP & KEY_DIR_1), (short) ((item & 4095) - 1)) == 0)
              item_alpha = KEY_DIR_ANA_ALL;
          }
          else if (draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3)
          {
            if (app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0)
            {
              draw_flg &= -16385;
              this.__setColor(app, 16777215);
            }
          }
          // Selected frames take their alpha from icade_col_par_get(0). A greyed selected frame
          // scales it by item_alpha / KEY_DIR_ANA_ALL. Unselected frames use item_alpha directly.
          if ((draw_flg & 16384) != 0)
          {
            if (item_alpha != 100)
              this.draw_ptn_sub2(app, frame_ptn, cell_x, cell_y, alpha, 100, 0, 100, this.icade_col_par_get(0) * item_alpha / KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
            else
              this.draw_ptn_sub2(app, frame_ptn, cell_x, cell_y, alpha, 100, 0, 100, this.icade_col_par_get(0) * item_alpha / 100, 0, 0, 0, 0, 0, 0);
          }
          else
            this.draw_ptn_sub2(app, frame_ptn, cell_x, cell_y, alpha, 100, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
          // Greyed entries draw their text in the dimmed colour. Lines below that reset the colour
          // apply only to that one label.
          if (item_alpha != 100)
            this.__setColor(app, 9737364);
          // Layouts for types 0, 5 and 9 share icon and name drawing; type 9 has its own
          // weapon-shop row.
          if (draw_type == 0 || draw_type == 5 || draw_type == 9)
          {
            if (draw_type == 9)
            {
              // Type 9 reads the weapon index from shop_item_list at this position, not from list.
              // ATK comes from wep_str_tbl[item - 100], so ids here must be at least 100.
              int icon = this.get_item_icon(item);
              if (icon >= 0)
                this.draw_ptn_sub2(app, icon, cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_17, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
              this.wep_name_draw(app, app.shop_item_list[list_idx], cell_x + 60, cell_y + 10, 0, 8);
              this.wep_option_draw(app, cell_x + 58, cell_y + KEY_DIR_24, (short) (app.scr_hensu[1700 + (int) app.shop_item_list[list_idx]] >> 8 & byte.MaxValue), 0);
              if (japan)
              {
                this.drawString_sub(app, "ＡＴＫ", cell_x + 189 - KEY_DIR_2, cell_y + 72, 8);
                this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + 366 - 80, cell_y + 72, 1, 8, KEY_DIR_2, 0);
              }
              else
              {
                this.drawString_sub(app, "ATK", cell_x + 189 - KEY_DIR_2, cell_y + 72, 8);
                this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + 366 - 80, cell_y + 72, 1, 8, KEY_DIR_2, 0);
              }
              // The "+" bonus is drawn only when get_have_wep_atk reports a positive addition.
              int atk_add = this.get_have_wep_atk(app, (int) app.shop_item_list[list_idx], 2);
              if (atk_add > 0)
              {
                if (japan)
                {
                  this.drawString_sub(app, "＋", cell_x + 366 + 6 - USER_KEY_BUTTON_MAX, cell_y + 72, 8);
                  this.draw_kazu_str_sub(app, atk_add, 1, cell_x + 366, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                }
                else
                {
                  this.drawString_sub(app, "+", cell_x + 366 + 6 - USER_KEY_BUTTON_MAX, cell_y + 72, 8);
                  this.draw_kazu_str_sub(app, atk_add, 1, cell_x + 366, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                }
              }
              // This reassigns no_key per cell. Entries with parameter 14 set get the 141 pattern
              // and no key; others get pattern 195. A nonzero price adds the small filled marker
              // square.
              if (this.get_wep_param(app, (short) (app.scr_hensu[1700 + (int) app.shop_item_list[list_idx]] >> 8 & byte.MaxValue), 14) != 0)
              {
                no_key = 1;
                this.draw_ptn(app, 141, cell_x + 390 + 3, cell_y + KEY_DIR_23);
              }
              else
              {
                no_key = 0;
                if ((int) app.shop_price_list[list_idx] != 0)
                {
                  this.__setColor(app, 16713472);
                  this._fillRect(cell_x + 390 + 6, cell_y + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                }
                this.draw_ptn(app, 195, cell_x + 390, cell_y + KEY_DIR_23);
              }
            }
            else if (draw_type == 0 || item != 9999)
            {
              // In the equipment list with selEqu 0, the id is rebuilt from the low byte of the
              // packed slot plus 100, as in the 0x0305 → 105 example.
              if (draw_type == 5 && app.selEqu == 0)
                item = (int) (short) (app.scr_hensu[1700 + (int) list[list_idx]] & byte.MaxValue) + 100;
              int icon = this.get_item_icon(item);
              if (icon >= 0)
                this.draw_ptn_sub2(app, icon, cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
              // Ids from 320 up count from scr_flg[600 + id - 320]; lower ids from scr_flg[660 +
              // id]. Example: 325 reads scr_flg[605], 12 reads scr_flg[672].
              int have_cnt = item >= 320 ? app.scr_flg[600 + item - 320] : app.scr_flg[660 + item];
              // Ids 180 to 229 show count, name and a DEF value from amr_def_tbl. Ids 100 to 179
              // show weapon name and option. Anything else shows count and name.
              if (item >= 180 && item < 230)
              {
                this.draw_kazu_str_sub(app, have_cnt, 1, cell_x + 357 - KEY_DIR_2, cell_y + 10, 1, 8, KEY_DIR_2, 0);
                this.drawString_sub(app, draw_str_tbl[item], cell_x + 60, cell_y + 10, 8);
                if (japan)
                {
                  this.drawString_sub(app, "ＤＥＦ", cell_x + 260 - KEY_DIR_18, cell_y + KEY_DIR_28, 8);
                  this.draw_kazu_str_sub(app, this.amr_def_tbl[(int) list[list_idx] - 180], 1, cell_x + 260 + 97 - KEY_DIR_2, cell_y + KEY_DIR_28, 1, 8, KEY_DIR_2, 0);
                }
                else
                {
                  this.drawString_sub(app, "DEF", cell_x + 260 - KEY_DIR_18, cell_y + KEY_DIR_28, 8);
                  this.draw_kazu_str_sub(app, this.amr_def_tbl[(int) list[list_idx] - 180], 1, cell_x + 260 + 97 - KEY_DIR_2, cell_y + KEY_DIR_28, 1, 8, KEY_DIR_2, 0);
                }
              }
              else if (item >= 100 && item < 180)
              {
                // This branch passes list[list_idx] rather than item, so for equipment with selEqu
                // 0 it uses the list value, not the rebuilt id.
                this.wep_name_draw(app, list[list_idx], cell_x + 60, cell_y + 10, 0, 8);
                this.wep_option_draw(app, cell_x + 58, cell_y + KEY_DIR_24, (short) (app.scr_hensu[1700 + (int) list[list_idx]] >> 8 & byte.MaxValue), 0);
              }
              else
              {
                this.draw_kazu_str_sub(app, have_cnt, 1, cell_x + 360 - KEY_DIR_2, cell_y + KEY_DIR_11, 1, 8, KEY_DIR_2, 0);
                this.drawString_sub(app, draw_str_tbl[item], cell_x + 60, cell_y + KEY_DIR_11, 8);
              }
            }
            else if (japan)
              this.drawString_sub(app, "装備を外す", cell_x + 60, cell_y + KEY_DIR_11, 8);
            else
              this.drawString_sub(app, "Unequip", cell_x + 60, cell_y + KEY_DIR_11, 8);
          }
          else if (draw_type == KEY_DIR_7)
          {
            // Ids from 999 up are locked entries: id - 999 is the skill index, drawn under pattern
            // 423 with question marks in place of the name.
            if (item >= 999)
            {
              this.draw_ptn_sub2(app, 423, cell_x + 73, cell_y, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
              if (japan)
              {
                this.drawString_sub(app, "？？？？？？？？？", cell_x + 60 - 8, cell_y + KEY_DIR_11, 8);
                this.draw_ptn_sub2(app, this.get_skill_icon(item - 999), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
              }
              else
              {
                this.drawString_sub(app, "???", cell_x + 60 - 4, cell_y + KEY_DIR_11, 8);
                this.draw_ptn_sub2(app, this.get_skill_icon(item - 999), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
              }
            }
            else if (japan)
            {
              this.drawString_sub(app, skill_name_tbl[item], cell_x + 60 - 8, cell_y + KEY_DIR_11, 8);
              this.draw_ptn_sub2(app, this.get_skill_icon(item), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            }
            else
            {
              this.drawString_sub(app, e_skill_name_tbl[item], cell_x + 60 - 4, cell_y + KEY_DIR_11, 8);
              this.draw_ptn_sub2(app, this.get_skill_icon(item), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            }
          }
          else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == KEY_DIR_6)
          {
            // Locked skills: indices 69 and up show the learning level from field 7. Indices below
            // KEY_DIR_31 show an unlock or learn line. Indices in between get only the frame and
            // icon. Unlocked ids go to skill_data_draw.
            if (item >= 999)
            {
              this.draw_ptn_sub2(app, 423, cell_x + 73, cell_y, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
              if (item - 999 >= 69)
              {
                if (japan)
                  this.drawString_sub(app, "ＬＶ" + this.get_str_large_num(app, this.skill_data_tbl[item - 999][7], 1) + "で習得", cell_x + 60 - 8, cell_y + KEY_DIR_11, 8);
                else
                  this.drawString_sub(app, " - Learned at level " + this.get_str_large_num(app, this.skill_data_tbl[item - 999][7], 1) + ".", cell_x + 60 - 4, cell_y + KEY_DIR_11, 8);
              }
              else if (item - 999 < KEY_DIR_31)
              {
                if (japan)
                {
                  // chr_id 6 and above names a party member through btl_tairetu_idx_get. The level
                  // shown is (index - 1) * KEY_DIR_6, e.g. index 3 gives 2 * KEY_DIR_6.
                  if (chr_id >= 6)
                    this.drawString_sub(app, app.ply_name_tbl[app.scr_hensu[1050 + this.btl_tairetu_idx_get(app, chr_id) - 3]] + "がＬＶ" + this.get_str_large_num(app, (item - 999 - 1) * KEY_DIR_6, 1) + "で解放", cell_x + 60 - 8, cell_y + KEY_DIR_11, 8);
                  else
                    this.drawString_sub(app, this.zoku_name_tbl[this.math_log(this.skill_data_tbl[item - 999][2])] + "ＬＶ" + this.get_str_large_num(app, this.skill_data_tbl[item - 999][7], 1) + "で習得", cell_x + 60 - 8, cell_y + KEY_DIR_11, 8);
                }
                else if (chr_id >= 6)
                  this.drawString_sub(app, app.ply_name_tbl[app.scr_hensu[1050 + this.btl_tairetu_idx_get(app, chr_id) - 3]] + " is unlocked at level " + this.get_str_large_num(app, (item - 999 - 1) * KEY_DIR_6, 1) + ".", cell_x + 60 - 4, cell_y + KEY_DIR_11, 8);
                else
                  this.drawString_sub(app, this.e_zoku_name_tbl[this.math_log(this.skill_data_tbl[item - 999][2])] + " - Learned at level " + this.get_str_large_num(app, this.skill_data_tbl[item - 999][7], 1) + ".", cell_x + 60 - 4, cell_y + KEY_DIR_11, 8);
              }
              // For chr_id 6 and above the icon comes from otomon_para_get, with entry 8 + index
              // of the record chosen by scr_hensu[248 + chr_id - 6].
              if (chr_id >= 6)
                this.draw_ptn_sub2(app, this.get_skill_icon(this.otomon_para_get(app, app.scr_hensu[248 + (chr_id - 6)], 8 + item - 999, -1)), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
              else
                this.draw_ptn_sub2(app, this.get_skill_icon(item - 999), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            }
            else
              this.skill_data_draw(app, cell_x, cell_y, app.show_chr, item, item_alpha, option);
          }
          else if (draw_type == 11 || draw_type == 10)
          {
            // Type 10/11 rows: icon, name and a cost followed by a percent sign, in font size
            // KEY_DIR_18.
            this.draw_ptn_sub2(app, this.get_skill_icon(item), cell_x + KEY_DIR_4, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            this.setFont(0, KEY_DIR_18);
            this.drawString_sub(app, draw_str_tbl[item], cell_x + 65, cell_y + KEY_DIR_8, 8);
            if (japan)
            {
              this.drawString_sub(app, "ＢＳＧ", cell_x + 291 - 66 + 180 - KEY_DIR_11, cell_y + KEY_DIR_8, 8, KEY_DIR_6);
              this.drawString_sub(app, "％", cell_x + 360 - KEY_DIR_2 + 4 + 180, cell_y + KEY_DIR_8, 8, KEY_DIR_6);
              this.draw_kazu_str_sub(app, this.ace_shouhi_sp_get(app, app.show_chr, this.skill_data_tbl[item][0], item), 1, cell_x + 360 - KEY_DIR_2 + 5 + 180 - KEY_DIR_11, cell_y + KEY_DIR_8, 1, 8, KEY_DIR_6, 0);
            }
            else
            {
              this.drawString_sub(app, "BG", cell_x + 291 - 66 + 180 - KEY_DIR_11, cell_y + KEY_DIR_8, 8, KEY_DIR_6);
              this.drawString_sub(app, "％", cell_x + 360 - KEY_DIR_2 + 4 + 180, cell_y + KEY_DIR_8, 8, KEY_DIR_6);
              this.draw_kazu_str_sub(app, this.ace_shouhi_sp_get(app, app.show_chr, this.skill_data_tbl[item][0], item), 1, cell_x + 360 - KEY_DIR_2 + 5 + 180 - KEY_DIR_11, cell_y + KEY_DIR_8, 1, 8, KEY_DIR_6, 0);
            }
            // When scr_hensu[317] is 150, moving pattern 143 is drawn to the right of every row.
            if (app.scr_hensu[317] == 150)
              this.draw_ptn_sub2(app, 143, cell_x + 600 + 10 + app.curTim2 * 2, cell_y + KEY_DIR_9, 100, 100, 0, 100, this.icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
            // Font size returns to KEY_DIR_10 so later cells and callers are not left with the
            // smaller size.
            this.setFont(0, KEY_DIR_10);
          }
          else if (draw_type == 14 || draw_type == 16 || draw_type == KEY_DIR_3 || draw_type == KEY_DIR_1)
          {
            // Types 14 and KEY_DIR_1 take the weapon index from have_item_list; 16 and KEY_DIR_3
            // from shop_item_list.
            int wep_idx = draw_type == 14 || draw_type == KEY_DIR_1 ? (int) app.have_item_list[list_idx] : (int) app.shop_item_list[list_idx];
            // 9999 becomes id 361. With wep_idx also 9999, the else branch at the end then reads
            // scr_flg[600 + 361 - 320], i.e. scr_flg[641].
            if (item == 9999)
            {
              item = 361;
            }
            else if (item >= 150)
            {
              // Ids 150 and up take their real id from scr_hensu[514 + id - 150] and their option
              // from scr_hensu[1694 + index - 150]. They also get an "E" mark.
              item = app.scr_hensu[514 + (item - 150)];
              wep_opt = app.scr_hensu[1694 + (wep_idx - 150)];
              if (japan)
                this.drawString_sub(app, "Ｅ", cell_x + 60 - KEY_DIR_16, cell_y + 10, 8);
              else
                this.drawString_sub(app, "E", cell_x + 60 - KEY_DIR_16, cell_y + 10, 8);
            }
            else
            {
              // Other entries unpack the low byte (+100) as the id and the high byte as the
              // option.
              item = (int) (short) (app.scr_hensu[1700 + wep_idx] & byte.MaxValue) + 100;
              wep_opt = (int) (short) (app.scr_hensu[1700 + wep_idx] >> 8 & byte.MaxValue);
            }
            int icon = this.get_item_icon(item);
            if (icon >= 0)
              this.draw_ptn_sub2(app, icon, cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_17, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            if (wep_idx != 9999)
            {
              this.wep_name_draw(app, wep_idx, cell_x + 60, cell_y + 10, 0, 8);
              this.wep_option_draw(app, cell_x + 58, cell_y + KEY_DIR_24, wep_opt, 0);
              if (japan)
                this.drawString_sub(app, "ＡＴＫ", cell_x + 189 - KEY_DIR_2, cell_y + 72, 8);
              else
                this.drawString_sub(app, "ATK", cell_x + 189 - KEY_DIR_2, cell_y + 72, 8);
              // ATK indexes wep_str_tbl by id - 100, which relies on the id being 100 or more at
              // this point.
              this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + 366 - 80, cell_y + 72, 1, 8, KEY_DIR_2, 0);
              int atk_add = this.get_have_wep_atk(app, wep_idx, 2);
              if (atk_add > 0)
              {
                if (japan)
                {
                  this.drawString_sub(app, "＋", cell_x + 366 - USER_KEY_BUTTON_MAX + 4, cell_y + 72, 8);
                  this.draw_kazu_str_sub(app, atk_add, 1, cell_x + 366, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                }
                else
                {
                  this.drawString_sub(app, "+", cell_x + 366 - USER_KEY_BUTTON_MAX + 4, cell_y + 72, 8);
                  this.draw_kazu_str_sub(app, atk_add, 1, cell_x + 366, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                }
              }
              int draw_no = 277;
              this.draw_ptn(app, draw_no, cell_x + KEY_DIR_27, cell_y + 76);
              // The number next to pattern 277 is weapon parameter 0 of the option.
              this.draw_kazu_str_sub(app, this.get_wep_param(app, wep_opt, 0), 1, cell_x + 58 + 61 - 4, cell_y + KEY_DIR_24 + 5 + KEY_DIR_15, 1, 8, KEY_DIR_2, 0);
              // Lock markers: the KEY_DIR_2 type shows 141 or the 195 button with a marker when a
              // buy count is queued. KEY_DIR_3 shows only 141. KEY_DIR_1 shows 142 when unlocked.
              if (draw_type == KEY_DIR_2)
              {
                if (this.get_wep_param(app, wep_opt, 14) != 0)
                {
                  this.draw_ptn(app, 141, cell_x + 390 + 3, cell_y + KEY_DIR_23);
                }
                else
                {
                  if ((int) app.shop_buy_num_list[list_idx] != 0)
                  {
                    this.__setColor(app, 16713472);
                    this._fillRect(cell_x + 390 + 6, cell_y + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                  }
                  this.draw_ptn(app, 195, cell_x + 390, cell_y + KEY_DIR_23);
                }
              }
              else if (draw_type == KEY_DIR_3)
              {
                if (this.get_wep_param(app, wep_opt, 14) != 0)
                  this.draw_ptn(app, 141, cell_x + 390 + 3, cell_y + KEY_DIR_23);
              }
              else if (draw_type == KEY_DIR_1)
              {
                if (this.get_wep_param(app, wep_opt, 14) == 0)
                {
                  this.draw_ptn(app, 142, cell_x + 390 - 2, cell_y + KEY_DIR_23 - 2);
                }
                else if (app.lock_ani_time != 0 && app.lock_ani_wep_idx == wep_opt)
                {
                  // Horizontal jitter for the lock pattern, indexed by lock_ani_time - 1, so
                  // lock_ani_time must be 1 to 4 when it reaches here.
                  int[] shake = new int[4]
                  {
                    -1,
                    1,
                    -1,
                    1
                  };
                  // Example: lock_ani_time 4 picks shake[3] = 1, drawing at cell_x + 390. The next
                  // frame, at 3, draws at cell_x + 388.
                  this.draw_ptn(app, 141, cell_x + 390 - 1 + shake[app.lock_ani_time - 1], cell_y + KEY_DIR_23 + 2);
                  // The countdown lives on app and is decremented once per drawn frame. It runs
                  // only while lock_ani_wep_idx matches this row's wep_opt.
                  --app.lock_ani_time;
                }
                else
                {
                  this.draw_ptn(app, 141, cell_x + 390 - 1, cell_y + KEY_DIR_23 + 2);
                }
              }
            }
            else
            {
              this.draw_kazu_str_sub(app, app.scr_flg[600 + item - 320], 1, cell_x + 360, cell_y + KEY_DIR_24, 1, 8, KEY_DIR_2, 0);
              this.drawString_sub(app, draw_str_tbl[item], cell_x + 60, cell_y + KEY_DIR_24, 8);
            }
          }
          else if (draw_type == 6)
          {
            // Ids 227 and 226 use fixed patterns 319 and 320 at size KEY_ALL_WORK_IDX. Every other
            // id uses get_item_icon at size 60.
            int icon = item != 227 ? (item != 226 ? this.get_item_icon(item) : 320) : 319;
            int icon_size = item != 226 && item != 227 ? 60 : KEY_ALL_WORK_IDX;
            if (icon >= 0)
            {
              if (item_alpha != 100 && (draw_flg & 16384) != 0)
                this.draw_ptn_sub2(app, icon, cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_17, icon_size, icon_size, 0, 100, this.icade_col_par_get(0) * item_alpha / 100, 0, 0, 0, 0, 0, 0);
              else
                this.draw_ptn_sub2(app, icon, cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_17, icon_size, icon_size, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            }
            // The weapon sell list draws the name via wep_name_draw, with name type 1 when greyed.
            // Other shop modes take the label from draw_str_tbl by list position.
            if (app.shop_mode == 1 && app.shop_sell_type == 0)
            {
              int name_type = 0;
              if (item_alpha != 100)
                name_type = 1;
              this.wep_name_draw(app, app.have_item_list[list_idx], cell_x + 60, cell_y + 10, name_type, 8);
            }
            else
            {
              string empty = string.Empty;
              // Mode 8 rows whose kakin_item_para column 3 exceeds 1 append a quantity suffix,
              // e.g. 5 becomes "x5" in the English text.
              if (app.shop_mode == 8 && this.kakin_item_para[list_idx, 3] > 1)
                empty = !japan ? "x" + this.get_str_large_numL(app, (long) this.kakin_item_para[list_idx, 3], 1) : "ｘ" + this.get_str_large_numL(app, (long) this.kakin_item_para[list_idx, 3], 1);
              this.drawString_sub(app, draw_str_tbl[list_idx] + empty, cell_x + 60, cell_y + KEY_DIR_5, 8);
            }
            // Mode 8 rows past the kakin_item_para table show only this notice line, with no count
            // or spinner.
            if (app.shop_mode == 8 && app.scr_hensu[99] == 0 && list_idx >= this.kakin_item_para.GetLength(0))
            {
              if (japan)
                this.drawString_sub(app, "■付きデータの物語終盤で利用可", cell_x + 60, cell_y + 60, 8);
              else
                this.drawString_sub(app, "Data marked by a ■ can be used in the epilogue.", cell_x + 60, cell_y + 60, 8);
            }
            else if ((this.item_dat_tbl[item][0] & 3) != 0)
            {
              // Entries with bit 1 or 2 set in field 0 take this path. The weapon sell list draws
              // option, ATK, bonus, its own price and the lock or select button, shifted left by
              // about 126 pixels.
              if (app.shop_mode == 1 && app.shop_sell_type == 0)
              {
                this.wep_option_draw(app, cell_x + 58, cell_y + KEY_DIR_24, (short) (app.scr_hensu[1700 + (int) app.have_item_list[list_idx]] >> 8 & byte.MaxValue), 0);
                if (japan)
                {
                  this.drawString_sub(app, "ＡＴＫ", cell_x + 189 - KEY_DIR_2 - 126, cell_y + 72, 8, KEY_DIR_6);
                  this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + 366 - 80 - 126, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                }
                else
                {
                  this.drawString_sub(app, "ATK", cell_x + 189 - KEY_DIR_2 - 126, cell_y + 72, 8, KEY_DIR_6);
                  this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + 366 - 80 - 126, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                }
                int atk_add = this.get_have_wep_atk(app, (int) app.have_item_list[list_idx], 2);
                if (atk_add > 0)
                {
                  if (japan)
                  {
                    this.drawString_sub(app, "＋", cell_x + 366 - USER_KEY_BUTTON_MAX - 121, cell_y + 72, 8);
                    this.draw_kazu_str_sub(app, atk_add, 1, cell_x + 366 - 130, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                  }
                  else
                  {
                    this.drawString_sub(app, "+", cell_x + 366 - USER_KEY_BUTTON_MAX - 121, cell_y + 72, 8);
                    this.draw_kazu_str_sub(app, atk_add, 1, cell_x + 366 - 130, cell_y + 72, 1, 8, KEY_DIR_2, 0);
                  }
                }
                if ((int) app.shop_price_list[list_idx] >= 0)
                  this.draw_kazu_str_sub(app, (int) app.shop_price_list[list_idx], 1, cell_x + 372, cell_y + 71, 1, 8, KEY_DIR_2, 0);
                else
                  this.minus_draw_str(app, cell_x + 372, cell_y + 71, 5, 1, 8, KEY_DIR_2);
                this.__setColor(app, 16759296);
                if (japan)
                  this.drawString_sub(app, "Ｇ", cell_x + 372 + KEY_DIR_2 + 5, cell_y + 71, 8);
                else
                  this.drawString_sub(app, "G", cell_x + 372 + KEY_DIR_2 + 5, cell_y + 71, 8);
                // wep_opt is recomputed from the same packed slot as the greying check, so the
                // lock pattern matches the alpha decision.
                wep_opt = (int) (short) (app.scr_hensu[1700 + (int) app.have_item_list[list_idx]] >> 8 & byte.MaxValue);
                if (this.get_wep_param(app, wep_opt, 14) != 0)
                {
                  this.draw_ptn(app, 141, cell_x + 390 + 3, cell_y + KEY_DIR_23);
                }
                else
                {
                  if ((int) app.shop_buy_num_list[list_idx] != 0)
                  {
                    this.__setColor(app, 16713472);
                    this._fillRect(cell_x + 390 + 6, cell_y + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
                  }
                  this.draw_ptn(app, 195, cell_x + 390, cell_y + KEY_DIR_23);
                }
              }
              else
              {
                // have_max is the default cap of 99; mode 8 replaces it with kakin_item_para
                // column 4.
                int have_max = 99;
                int money_cmp = 0;
                int have_num;
                int free_num;
                // Entries with bit 1 set count with get_have_wep_num. Argument 0 gives the total
                // and argument 1 the free count.
                if ((this.item_dat_tbl[item][0] & 1) != 0)
                {
                  if (app.tap_key_select)
                  {
                    int atk_ofs = 0;
                    if (app.shop_mode == 8)
                      atk_ofs = 8;
                    if (japan)
                    {
                      this.drawString_sub(app, "ＡＴＫ", cell_x + atk_ofs + 270, cell_y + 60, 8, KEY_DIR_6);
                      this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + atk_ofs + 372, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                    }
                    else
                    {
                      this.drawString_sub(app, "ATK", cell_x + atk_ofs + 270, cell_y + 60, 8, KEY_DIR_6);
                      this.draw_kazu_str_sub(app, this.wep_str_tbl[item - 100], 1, cell_x + atk_ofs + 372, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                    }
                  }
                  have_num = this.get_have_wep_num(app, item, 0);
                  free_num = this.get_have_wep_num(app, item, 1);
                  // Through soubi_wep_chk_tbl, one owned copy is not counted when entry 2 names
                  // this id and the scr_hensu slot in entry 0 is below entry 1.
                  if (this.soubi_wep_chk_tbl[this.item_dat_tbl[item][1]][2] == item && app.scr_hensu[this.soubi_wep_chk_tbl[this.item_dat_tbl[item][1]][0]] < this.soubi_wep_chk_tbl[this.item_dat_tbl[item][1]][1])
                    --have_num;
                }
                else
                {
                  have_num = this.get_have_item_num(app, item, 0);
                  free_num = this.get_have_item_num(app, item, 1);
                }
                // Mode 8 shows the equipped count (total minus free) and the total. Other modes
                // show the total, a separator and the free count.
                if (app.shop_mode == 8)
                {
                  if (japan)
                  {
                    this.drawString_sub(app, "装備中", cell_x + 60, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, have_num - free_num, 1, cell_x + 60 + 90, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                    this.drawString_sub(app, "総数", cell_x + 178, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, have_num, 1, cell_x + 178 + 76, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  }
                  else
                  {
                    this.drawString_sub(app, "Equip", cell_x + 60, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, have_num - free_num, 1, cell_x + 60 + 90, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                    this.drawString_sub(app, "Total: ", cell_x + 178, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, have_num, 1, cell_x + 178 + 76, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  }
                }
                else if (japan)
                {
                  if ((this.item_dat_tbl[item][0] & 1) != 0)
                  {
                    this.drawString_sub(app, "所持数", cell_x + 60, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, have_num, 1, cell_x + 178 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                    this.drawString_sub(app, "／", cell_x + 178 + 70 - KEY_DIR_18 - 4, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, free_num, 1, cell_x + 178 + 70 - KEY_DIR_SHARP - 8, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  }
                  else
                  {
                    this.drawString_sub(app, "所持数", cell_x + 60, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, have_num, 1, cell_x + 178 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                    this.drawString_sub(app, "／", cell_x + 178 + 70 - KEY_DIR_18 - 4, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, free_num, 1, cell_x + 178 + 70 - KEY_DIR_SHARP - 8, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  }
                }
                else if ((this.item_dat_tbl[item][0] & 1) != 0)
                {
                  this.drawString_sub(app, "Stock: ", cell_x + 60, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, have_num, 1, cell_x + 178 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  this.drawString_sub(app, "/", cell_x + 178 + 70 - KEY_DIR_18 - 4, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, free_num, 1, cell_x + 178 + 70 - KEY_DIR_SHARP - 8, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                }
                else
                {
                  this.drawString_sub(app, "Stock: ", cell_x + 60, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, have_num, 1, cell_x + 178 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  this.drawString_sub(app, "/", cell_x + 178 + 70 - KEY_DIR_18 - 4, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, free_num, 1, cell_x + 178 + 70 - KEY_DIR_SHARP - 8, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                }
                // The quantity spinner stays locked unless the checks below open it.
                bool locked = true;
                no_key = 0;
                // With tap_key_select set, no spinner is drawn and no_key stays 0, so the whole
                // cell is registered as a key.
                if (!app.tap_key_select)
                {
                  if (app.shop_mode != 1)
                  {
                    if (app.shop_mode == 4)
                    {
                      money_cmp = this.sint_cmp(app, app.scr_hensu, 255, app.shop_all_price + (int) app.shop_price_list[list_idx]);
                    }
                    else if (app.shop_mode == 8)
                    {
                      have_max = this.kakin_item_para[list_idx, 4];
                      money_cmp = this.kakin_dat_cmp(app, app.shop_all_price + (int) app.shop_price_list[list_idx]);
                    }
                    else
                      money_cmp = this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int) app.shop_price_list[list_idx]);
                    // Adding is allowed when money_cmp is non-negative and the owned plus queued
                    // count is below the cap. A row with something already queued stays open so it
                    // can be reduced.
                    if (money_cmp >= 0 && ((this.item_dat_tbl[item][0] & 1) == 0 && this.get_have_item_num(app, item, 0) + (int) app.shop_buy_num_list[list_idx] < have_max || (this.item_dat_tbl[item][0] & 1) != 0 && this.get_have_wep_num(app) + (int) app.shop_buy_num_list[list_idx] < this.get_now_wep_have_max(app)))
                      locked = false;
                    else if ((int) app.shop_buy_num_list[list_idx] > 0)
                      locked = false;
                  }
                  else if ((int) app.shop_price_list[list_idx] > 0)
                    locked = false;
                  // The queued count shifts 8 pixels right for each extra unit kazu_keta_get
                  // reports. A result of 2 moves it 8 right of a result of 1.
                  this.draw_kazu_str_sub(app, (int) app.shop_buy_num_list[list_idx], 1, cell_x + 356 - KEY_DIR_2 + (this.kazu_keta_get(app, (int) app.shop_buy_num_list[list_idx]) - 1) * 8 - 14, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  // The selected row registers arrow keys instead of a whole-cell key. Its no_key
                  // is set to 1, and that value carries into later cells.
                  if (list_idx == now_sel)
                  {
                    no_key = 1;
                    if (app.shop_sel_flg == 0 && !locked)
                    {
                      this.draw_ptn_sub(app, 143, cell_x + 290 + app.curTim2 * 2 - 14, cell_y + KEY_DIR_ALL, KEY_DIR_ANA_ALL, 100, 0);
                      this.draw_ptn_sub(app, 144, cell_x + 290 + 101 - app.curTim2 * 2 - 14, cell_y + KEY_DIR_ALL, KEY_DIR_ANA_ALL, 100, 0);
                      // Keys KEY_DIR_8 and KEY_DIR_9 sit over the two arrows drawn just above.
                      // Patterns 143 and 144 move in opposite directions with curTim2.
                      this.sys_key_req(KEY_DIR_8, cell_x + 352 - USER_KEY_BUTTON_MAX - 14, cell_y + KEY_DIR_ALL, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1, 2);
                      this.sys_key_req(KEY_DIR_9, cell_x + 352 - 14, cell_y + KEY_DIR_ALL, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1, 2);
                    }
                  }
                }
              }
            }
            else
            {
              int have_max = 99;
              int money_cmp = 0;
              // Entries without bit 1 or 2 in field 0 land here. In mode 8, entries with a bit of
              // mask 260 show equipped and total counts.
              if (app.shop_mode == 8 && (this.item_dat_tbl[item][0] & 260) != 0)
              {
                if (japan)
                {
                  this.drawString_sub(app, "装備中", cell_x + KEY_SENSOR_INIT, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 0) - this.get_have_item_num(app, item, 1), 1, cell_x + KEY_SENSOR_INIT + 90, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  this.drawString_sub(app, "総数", cell_x + KEY_SENSOR_INIT + 90 + KEY_DIR_26, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 0), 1, cell_x + KEY_SENSOR_INIT + 90 + KEY_DIR_26 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                }
                else
                {
                  this.drawString_sub(app, "Equip", cell_x + KEY_SENSOR_INIT, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 0) - this.get_have_item_num(app, item, 1), 1, cell_x + KEY_SENSOR_INIT + 90, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  this.drawString_sub(app, "Total: ", cell_x + KEY_SENSOR_INIT + 90 + KEY_DIR_26, cell_y + 60, 8);
                  this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 0), 1, cell_x + KEY_SENSOR_INIT + 90 + KEY_DIR_26 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                }
              }
              else
              {
                this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 0), 1, cell_x + 178 + 70, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                // Outside mode 8, only entries with a bit of mask 260 get the "/ free count" after
                // the total.
                if ((this.item_dat_tbl[item][0] & 260) != 0)
                {
                  if (japan)
                  {
                    this.drawString_sub(app, "／", cell_x + 178 + 70 - KEY_DIR_18 - 4, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 1), 1, cell_x + 178 + 70 - KEY_DIR_SHARP - 8, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  }
                  else
                  {
                    this.drawString_sub(app, "/", cell_x + 178 + 70 - KEY_DIR_18 - 4, cell_y + 60, 8);
                    this.draw_kazu_str_sub(app, this.get_have_item_num(app, item, 1), 1, cell_x + 178 + 70 - KEY_DIR_SHARP - 8, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                  }
                }
                if (japan)
                  this.drawString_sub(app, "所持数", cell_x + KEY_SENSOR_INIT, cell_y + 60, 8);
                else
                  this.drawString_sub(app, "Stock: ", cell_x + KEY_SENSOR_INIT, cell_y + 60, 8);
              }
              // Same spinner rules as the bit 1/2 branch above, repeated for these entries.
              bool locked = true;
              no_key = 0;
              if (!app.tap_key_select)
              {
                if (app.shop_mode != 1)
                {
                  if (app.shop_mode == 4)
                  {
                    money_cmp = this.sint_cmp(app, app.scr_hensu, 255, app.shop_all_price + (int) app.shop_price_list[list_idx]);
                  }
                  else if (app.shop_mode == 8)
                  {
                    have_max = this.kakin_item_para[list_idx, 4];
                    money_cmp = this.kakin_dat_cmp(app, app.shop_all_price + (int) app.shop_price_list[list_idx]);
                  }
                  else
                    money_cmp = this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int) app.shop_price_list[list_idx]);
                  if (money_cmp >= 0 && ((this.item_dat_tbl[item][0] & 1) == 0 && this.get_have_item_num(app, item, 0) + (int) app.shop_buy_num_list[list_idx] < have_max || (this.item_dat_tbl[item][0] & 1) != 0 && this.get_have_wep_num(app) + (int) app.shop_buy_num_list[list_idx] < this.get_now_wep_have_max(app)))
                    locked = false;
                  else if ((int) app.shop_buy_num_list[list_idx] > 0)
                    locked = false;
                }
                else if ((int) app.shop_price_list[list_idx] > 0)
                  locked = false;
                this.draw_kazu_str_sub(app, (int) app.shop_buy_num_list[list_idx], 1, cell_x + 356 - KEY_DIR_2 + (this.kazu_keta_get(app, (int) app.shop_buy_num_list[list_idx]) - 1) * 8 - 14, cell_y + 60, 1, 8, KEY_DIR_2, 0);
                if (list_idx == now_sel)
                {
                  no_key = 1;
                  if (app.shop_sel_flg == 0 && !locked)
                  {
                    this.draw_ptn_sub(app, 143, cell_x + 290 + app.curTim2 * 2 - 14, cell_y + KEY_DIR_ALL, KEY_DIR_ANA_ALL, 100, 0);
                    this.draw_ptn_sub(app, 144, cell_x + 290 + 101 - app.curTim2 * 2 - 14, cell_y + KEY_DIR_ALL, KEY_DIR_ANA_ALL, 100, 0);
                    this.sys_key_req(KEY_DIR_8, cell_x + 352 - USER_KEY_BUTTON_MAX - 14, cell_y + KEY_DIR_ALL, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1, 2);
                    this.sys_key_req(KEY_DIR_9, cell_x + 352 - 14, cell_y + KEY_DIR_ALL, USER_KEY_BUTTON_MAX, KEY_DIR_22, 1, 2);
                  }
                }
              }
            }
            // The price column is skipped for the weapon sell list, which draws its price earlier.
            if (app.shop_mode != 1 || app.shop_sell_type != 0)
            {
              // A negative price is drawn by minus_draw_str instead of a number. Mode 8 shifts the
              // number right by KEY_DIR_2.
              if ((int) app.shop_price_list[list_idx] >= 0)
              {
                if (app.shop_mode == 8)
                  this.draw_kazu_str_sub(app, (int) app.shop_price_list[list_idx], 1, cell_x + 372 + KEY_DIR_2, cell_y + KEY_DIR_5, 1, 8, KEY_DIR_2, 0);
                else
                  this.draw_kazu_str_sub(app, (int) app.shop_price_list[list_idx], 1, cell_x + 372, cell_y + KEY_DIR_5, 1, 8, KEY_DIR_2, 0);
              }
              else
                this.minus_draw_str(app, cell_x + 372, cell_y + KEY_DIR_5, 5, 1, 8, KEY_DIR_2);
              // The currency marker depends on the mode. Mode 8 draws pattern 293, dimmed like the
              // frame when greyed. Mode 4 draws a text mark, and other modes draw "G".
              if (app.shop_mode == 8)
              {
                if (item_alpha != 100 && (draw_flg & 16384) != 0)
                  this.draw_ptn_sub2(app, 293, cell_x + 372 - KEY_DIR_29, cell_y + 14, 100, 100, 0, 100, this.icade_col_par_get(0) * item_alpha / 100, 0, 0, 0, 0, 0, 0);
                else if (item_alpha != 100)
                  this.draw_ptn_sub2(app, 293, cell_x + 372 - KEY_DIR_29, cell_y + 14, 100, 100, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
                else
                  this.draw_ptn(app, 293, cell_x + 372 - KEY_DIR_29, cell_y + 14);
              }
              else if (app.shop_mode == 4)
              {
                this.__setColor(app, 16759296);
                if (japan)
                  this.drawString_sub(app, "枚", cell_x + 372 + KEY_DIR_2 + 7, cell_y + KEY_DIR_5, 8);
                else
                  this.drawString_sub(app, " ", cell_x + 372 + KEY_DIR_2 + 7, cell_y + KEY_DIR_5, 8);
              }
              else
              {
                this.__setColor(app, 16759296);
                if (japan)
                  this.drawString_sub(app, "Ｇ", cell_x + 372 + KEY_DIR_2 + 5, cell_y + KEY_DIR_5, 8);
                else
                  this.drawString_sub(app, "G", cell_x + 372 + KEY_DIR_2 + 5, cell_y + KEY_DIR_5, 8);
              }
            }
          }
          else if (draw_type == KEY_DIR_5)
          {
            // Type KEY_DIR_5 shows only the skill icon and the name from draw_str_tbl.
            this.draw_ptn_sub2(app, this.get_skill_icon(item), cell_x + KEY_DIR_SC_DN, cell_y + KEY_DIR_3, 60, 60, 0, 100, item_alpha, 0, 0, 0, 0, 0, 0);
            this.drawString_sub(app, draw_str_tbl[item], cell_x + KEY_DIR_SHARP + 5, cell_y + 11, 8);
          }
          // Each filled cell gets key id sys_key_st + cell at its resting position, unless no_key
          // was set by menu state or the cell's branch.
          if (sys_key_st >= 0 && no_key == 0)
            this.sys_key_req(sys_key_st + cell, key_x, key_y, wh, ht, 1, 2);
        }
        // The list index advances for empty cells too, keeping it equal to page_top + cell.
        ++list_idx;
      }
    }
    // Undoes slide mode: flushes the clipped draws, restores the layer's normal drawing setup and
    // re-enables clipping.
    if (app.menu_pos_add_x != 0)
    {
      this.req_flush(1);
      this.g2d_req_init(layer_zoom[cam_layer]);
      clip_enable_flg = true;
    }
  }
}
