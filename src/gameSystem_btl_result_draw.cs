public partial class gameSystem
{
  /// <summary>
  /// Draws the post-battle results screen once per frame and also advances its animations. Four
  /// passes follow the header: one per-character panel pass, an HP box pass, a static banner pass,
  /// and an animated banner pass that also writes level and rank changes into app.scr_hensu. The
  /// item spoils window comes last. The counters in app.lvup_ani, app.lvup_cnt and app.btlaniTime
  /// carry progress between calls, so the method must be called every frame until they settle.
  /// </summary>
  private void btl_draw_result(gameSystem.GameLib app)
  {
    // leaderNum sets the layout. When it equals btl_ply_max, a single centred column is used.
    // Later passes also use it as the divisor for row positions and as the index at which
    // characters switch to the right-hand message side.
    int leaderNum = this.leader_num_get(app);
    // rankArea holds the up to three skill areas of the character being processed. It is refilled
    // from scr_hensu 864..866 in each pass that needs it, and its entries index the zoku name
    // tables.
    int[] rankArea = new int[4];
    // Outside phase KEY_DIR_ASTER the KEY_DIR_18 bit is set in sys_window_flg. In that phase, AND
    // with -33 clears only the bit worth 32.
    if (app.gamPha != KEY_DIR_ASTER)
      shared_data.sys_window_flg |= KEY_DIR_18;
    else
      shared_data.sys_window_flg &= -33;
    // Registers an input region of the full screen size. The negated screen offsets place its
    // origin at the visible top-left corner.
    this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
    // The header strip across the 960-pixel width that holds the totals drawn below.
    this.window_draw(app, 0, 0, 960, 80, KEY_DIR_2, 1, 100);
    // Three panel rows, 174 pixels apart, at y 83, 257 and 431.
    int row = 0;
    while (row < 3)
    {
      // With no second column, each row gets one 492-wide window starting at x 234. Otherwise a
      // 892-wide window is drawn with a divider pattern at x 477.
      if (app.btl_ply_max == leaderNum)
      {
        this.window_draw(app, 234, 83 + row * 174, 492, 168, 1, 0, 100);
      }
      else
      {
        this.window_draw(app, KEY_DIR_20, 83 + row * 174, 892, 168, 1, 0, 100);
        this.draw_ptn_sub(app, 186, 477, 83 + row * 174 + 5, 100, 1230, 0);
        // In the two-column layout, rows at or past leaderNum get an extra small window. Its
        // 140-pixel size matches the HP boxes drawn in the HP pass.
        if (row >= leaderNum)
          this.window_draw(app, 410, 211 + row * 174, 140, KEY_DIR_26, 1, 1, 100);
      }
      ++row;
    }
    this.set_font_type2(KEY_DIR_10);
    this.__setColor(app, 16777215);
    // Header labels come in two localized sets selected by the japan flag. The maximum single-turn
    // damage is right-aligned to x 882 and shifted by screen_ofy.
    if (japan)
    {
      this.drawString_sub(app, "戦闘結果", KEY_DIR_9, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "ＥＸＰ", 191, KEY_DIR_SC_UP, 8);
      this.drawStringRight_sub(app, "１行動最大与ダメージ：" + (object) app.btl_high_total_dam2, 882, 605 + this.screen_ofy, 8);
    }
    else
    {
      this.drawString_sub(app, "Results: ", KEY_DIR_9, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "EXP: ", 191, KEY_DIR_SC_UP, 8);
      this.drawStringRight_sub(app, "Max turn damage: " + (object) app.btl_high_total_dam2, 882, 605 + this.screen_ofy, 8);
    }
    if (japan)
    {
      this.drawString_sub(app, "ＳＰ", 414, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "ＧＯＬＤ", 551, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "最大ＨＩＴ", 808, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "ＨＩＴ", 856, KEY_DIR_MENU, 8);
    }
    else
    {
      this.drawString_sub(app, "SP: ", 414, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "Gold: ", 551, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, "Max hit: ", 808, KEY_DIR_SC_UP, 8);
      this.drawString_sub(app, " hits", 856, KEY_DIR_MENU, 8);
    }
    // Totals for EXP, skill points, gold and maximum combo are drawn below their labels at fixed x
    // positions.
    this.draw_kazu_str_sub(app, app.btl_get_exp, 1, 383, KEY_DIR_SC_DN, 1, 8, KEY_DIR_2, 0);
    this.draw_kazu_str_sub(app, app.btl_get_skill_point, 1, 508, KEY_DIR_SC_DN, 1, 8, KEY_DIR_2, 0);
    this.draw_kazu_str_sub(app, app.btl_get_gold, 1, 755, KEY_DIR_SC_DN, 1, 8, KEY_DIR_2, 0);
    this.draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, 831, KEY_DIR_ASTER, 1, 8, KEY_DIR_2, 0);
    // The bonus line uses a second colour and reuses the x positions 383, 508 and 755 of the
    // totals above, so each bonus sits under its total.
    this.__setColor(app, 16773120);
    if (japan)
      this.drawString_sub(app, "ボーナスポイント", KEY_DIR_9, KEY_DIR_MENU, 8);
    else
      this.drawString_sub(app, "Bonus: ", KEY_DIR_9, KEY_DIR_MENU, 8);
    this.draw_kazu_str_sub(app, app.btl_get_exp_bonus, 1, 383, KEY_DIR_MENU, 1, 8, KEY_DIR_2, 0);
    this.draw_kazu_str_sub(app, app.btl_get_skill_point_bonus, 1, 508, KEY_DIR_MENU, 1, 8, KEY_DIR_2, 0);
    this.draw_kazu_str_sub(app, app.btl_get_gold_bonus, 1, 755, KEY_DIR_MENU, 1, 8, KEY_DIR_2, 0);
    // Pushes the clip state so that panel and banner drawing stays inside the panel area. The
    // matching setClipPop is at the end of the method.
    this.setClipPush();
    this.setClip(KEY_DIR_20, 83 - this.screen_ofy, 892, 640 + this.screen_ofy * 2);
    int chr = 0;
    // First pass: one status panel for each battle character.
    while (chr < app.btl_ply_max)
    {
      this.set_font_type2(KEY_DIR_14);
      // Characters with bit 524288 set in btl_chr_flg get no panel in this pass.
      if ((app.btl_chr_flg[chr] & 524288) == 0)
      {
        // scr_hensu[1050 + area] maps the character's battle area to a member id. Ids below 6 take
        // the party-member branches. Ids of 6 and up index per-member data at scr_hensu[248 +
        // member - 6].
        int member = (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]];
        // The area number picks the column via area / 3 and the row via area % 3. For example,
        // area 4 gives baseX = KEY_DIR_20 + 447 and baseY = 83 + 1 * 174 = 257.
        int baseX = KEY_DIR_20 + 447 * ((int) app.btl_chr_area[chr] / 3);
        if (app.btl_ply_max == leaderNum)
          baseX += 246;
        int baseY = 83 + (int) app.btl_chr_area[chr] % 3 * 174;
        int faceOfs = 0;
        // Party members, and members at 6 and up whose scr_hensu[248 + member - 6] value is at
        // least KEY_DIR_17, use the bust image. Others fall through to a pattern sprite. The
        // nested tests nudge the bust x by 10, -10 or -4 for the 6-and-up ids.
        if (member < 6 || (int) app.scr_hensu[248 + (member - 6)] >= KEY_DIR_17)
        {
          if (member >= 6 && (int) app.scr_hensu[248 + (member - 6)] >= KEY_DIR_22)
            faceOfs = 10;
          else if (member >= 6 && (int) app.scr_hensu[248 + (member - 6)] >= KEY_DIR_20)
            faceOfs = -10;
          else if (member >= 6)
            faceOfs = -4;
          // A character with HP of 0 or less is drawn with different bust arguments than a living
          // one.
          if (this.btl_chr_hp_get(app, chr) <= 0)
            this.menu_bup_draw_sub(app, baseX + 6 + faceOfs, baseY + 5, member, 2, 2, 1, 0, -2, 0, 0);
          else
            this.menu_bup_draw_sub(app, baseX + 6 + faceOfs, baseY + 5, member, 2, 3, 0, 0, -2, 0, 0);
        }
        else
        {
          // Each member id from 6 has a block of 9 patterns starting at 709. For example, member 7
          // gives pattern 718. The sprite is centred on (baseX + 110, baseY + 114) less two
          // constant offsets.
          int ptn = 709 + (member - 6) * 9;
          if (this.btl_chr_hp_get(app, chr) <= 0)
            this.draw_ptn_sub2(app, ptn, (baseX + 110 + faceOfs - this.get_ptn_width(app, ptn) / 2 - KEY_DIR_10), (baseY + 114 - this.get_ptn_height(app, ptn) / 2 - KEY_DIR_24), KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
          else
            this.draw_ptn_sub2(app, ptn, (baseX + 110 + faceOfs - this.get_ptn_width(app, ptn) / 2 - KEY_DIR_10), (baseY + 114 - this.get_ptn_height(app, ptn) / 2 - KEY_DIR_24), KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
        // Text for a character at 0 HP or less uses colour 9737364 instead of the default.
        this.__setColor(app, 16777215);
        if (this.btl_chr_hp_get(app, chr) <= 0)
          this.__setColor(app, 9737364);
        this.set_font_type2(KEY_DIR_6);
        if (japan)
        {
          this.drawString_sub(app, "ＮＥＸＴ", baseX + 187, baseY + KEY_DIR_26, 8);
          this.drawString_sub(app, "Ｌｖ．", baseX + 308, baseY + KEY_DIR_SC_DN, 8);
        }
        else
        {
          this.drawString_sub(app, "Next: ", baseX + 187, baseY + KEY_DIR_26, 8);
          this.drawString_sub(app, "Lv．", baseX + 308, baseY + KEY_DIR_SC_DN, 8);
        }
        // Party members show up to three skill-area entries. skillOfs shifts the second and third
        // entries: the shown = 1 entry moves by (KEY_ALL_WORK_IDX, 0), and the shown = 2 entry by
        // (60, KEY_DIR_18).
        if (member < 6)
        {
          int[] skillOfs = new int[6]{ 0, 0, KEY_ALL_WORK_IDX, 0, 60, KEY_DIR_18 };
          int shown = 0;
          // The NEXT figure is a two-slot value read with sint_get at 746 + member * 2. The level
          // at 738 + member is displayed one higher than it is stored.
          this.draw_kazu_str_sub(app, (int) this.sint_get(app, app.scr_hensu, 746 + member * 2), 1, baseX + 359, baseY + KEY_DIR_26, 1, 8, KEY_DIR_SC_UP, 0);
          this.draw_kazu_str_sub(app, (int) app.scr_hensu[738 + member] + 1, 1, baseX + 385, baseY + KEY_DIR_SC_DN, 1, 8, KEY_DIR_SC_UP, 0);
          int area1 = (int) app.scr_hensu[864 + member * 4];
          // Area slot value -1 means empty. Per-area levels live at 896 + member + area * 8, and
          // progress lives at 426 + member + area * 8.
          if (area1 != -1)
          {
            // Outside result phase bit 1, the first area's stored level is shown as it is. In that
            // phase, pending lvup_cnt[0] levels are added so the figure matches the rank-ups being
            // animated.
            if (((int) app.result_phase & 1) == 0)
            {
              this.draw_kazu_str_sub(app, (int) app.scr_hensu[896 + member + area1 * 8] + 1, 1, baseX + 233, baseY + 105, 1, 9, KEY_DIR_SC_UP, 0);
              // Shows ply_next_skill_lv for the level minus current progress while the shown level
              // is below 99. From 99 on, minus_draw_str is drawn in place of the remaining count.
              if ((int) app.scr_hensu[896 + member + area1 * 8] + 1 < 99)
                this.draw_kazu_str_sub(app, (int) this.ply_next_skill_lv[(int) app.scr_hensu[896 + member + area1 * 8]] - (int) app.scr_hensu[426 + member + area1 * 8], 1, baseX + 283, baseY + 105, 1, 9, KEY_DIR_SC_UP, 0);
              else
                this.minus_draw_str(app, baseX + 283, baseY + 105, 3, 1, 8, KEY_DIR_2);
            }
            else
            {
              this.draw_kazu_str_sub(app, (int) app.scr_hensu[896 + member + area1 * 8] + app.lvup_cnt[0][chr] + 1, 1, baseX + 233, baseY + 105, 1, 9, KEY_DIR_SC_UP, 0);
              if ((int) app.scr_hensu[896 + member + area1 * 8] + app.lvup_cnt[0][chr] + 1 < 99)
                this.draw_kazu_str_sub(app, (int) this.ply_next_skill_lv[(int) app.scr_hensu[896 + member + area1 * 8] + app.lvup_cnt[0][chr]] - (int) app.scr_hensu[426 + member + area1 * 8], 1, baseX + 283, baseY + 105, 1, 9, KEY_DIR_SC_UP, 0);
              else
                this.minus_draw_str(app, baseX + 283, baseY + 105, 3, 1, 8, KEY_DIR_2);
            }
            // Area icon patterns start at 75, one per area index.
            this.draw_ptn_sub(app, 75 + area1, baseX + 193, baseY + 100, KEY_DIR_26, KEY_DIR_26, 0);
            ++shown;
          }
          int area2 = (int) app.scr_hensu[865 + member * 4];
          // The second area is skipped when it repeats the first, and the third when it repeats
          // either. Each distinct area therefore appears only once and takes the next skillOfs
          // slot.
          if (area2 != -1 && area1 != area2)
          {
            this.draw_kazu_str_sub(app, (int) app.scr_hensu[896 + member + area2 * 8] + app.lvup_cnt[1][chr] + 1, 1, baseX + 233 + skillOfs[shown * 2], baseY + 105 + skillOfs[shown * 2 + 1], 1, 9, KEY_DIR_SC_UP, 0);
            if ((int) app.scr_hensu[896 + member + area2 * 8] + app.lvup_cnt[1][chr] + 1 < 99)
              this.draw_kazu_str_sub(app, (int) this.ply_next_skill_lv[(int) app.scr_hensu[896 + member + area2 * 8] + app.lvup_cnt[1][chr]] - (int) app.scr_hensu[426 + member + area2 * 8], 1, baseX + 283 + skillOfs[shown * 2], baseY + 105 + skillOfs[shown * 2 + 1], 1, 9, KEY_DIR_SC_UP, 0);
            else
              this.minus_draw_str(app, baseX + 283 + skillOfs[shown * 2], baseY + 105 + skillOfs[shown * 2 + 1], 3, 1, 8, KEY_DIR_2);
            this.draw_ptn_sub(app, 75 + area2, baseX + 193 + skillOfs[shown * 2], baseY + 100 + skillOfs[shown * 2 + 1], KEY_DIR_26, KEY_DIR_26, 0);
            ++shown;
          }
          int area3 = (int) app.scr_hensu[866 + member * 4];
          if (area3 != -1 && area3 != area1 && area3 != area2)
          {
            this.draw_kazu_str_sub(app, (int) app.scr_hensu[896 + member + area3 * 8] + app.lvup_cnt[2][chr] + 1, 1, baseX + 233 + skillOfs[shown * 2], baseY + 105 + skillOfs[shown * 2 + 1], 1, 9, KEY_DIR_SC_UP, 0);
            if ((int) app.scr_hensu[896 + member + area3 * 8] + app.lvup_cnt[2][chr] + 1 < 99)
              this.draw_kazu_str_sub(app, (int) this.ply_next_skill_lv[(int) app.scr_hensu[896 + member + area3 * 8] + app.lvup_cnt[2][chr]] - (int) app.scr_hensu[426 + member + area3 * 8], 1, baseX + 283 + skillOfs[shown * 2], baseY + 105 + skillOfs[shown * 2 + 1], 1, 9, KEY_DIR_SC_UP, 0);
            else
              this.minus_draw_str(app, baseX + 283 + skillOfs[shown * 2], baseY + 105 + skillOfs[shown * 2 + 1], 3, 1, 8, KEY_DIR_2);
            this.draw_ptn_sub(app, 75 + area3, baseX + 193 + skillOfs[shown * 2], baseY + 100 + skillOfs[shown * 2 + 1], KEY_DIR_26, KEY_DIR_26, 0);
          }
        }
        else
        {
          // For members 6 and up, the level and next values are indexed by the value at
          // scr_hensu[248 + member - 6], at 3629 and 3667. At a shown level of 99 the next value
          // is replaced by minus_draw_str.
          this.draw_kazu_str_sub(app, (int) app.scr_hensu[3629 + (int) app.scr_hensu[248 + (member - 6)]] + 1, 1, baseX + 385, baseY + KEY_DIR_SC_DN, 1, 8, KEY_DIR_SC_UP, 0);
          if ((int) app.scr_hensu[3629 + (int) app.scr_hensu[248 + (member - 6)]] + 1 < 99)
            this.draw_kazu_str_sub(app, (int) app.scr_hensu[3667 + (int) app.scr_hensu[248 + (member - 6)]], 1, baseX + 359 - KEY_DIR_10, baseY + KEY_DIR_26, 1, 8, KEY_DIR_SC_UP, 0);
          else
            this.minus_draw_str(app, baseX + 359 - KEY_DIR_10, baseY + KEY_DIR_26, 2, 1, 8, KEY_DIR_SC_UP);
          if (japan)
            this.drawString_sub(app, "戦闘", baseX + 359, baseY + KEY_DIR_26, 8);
          else
            this.drawString_sub(app, "Battle", baseX + 359, baseY + KEY_DIR_26, 8);
        }
        // The B, S and G labels use outline and shadow colour 0. The label colour is 16768512, or
        // 9737364 for a character at 0 HP or less.
        this.setHutiColor(app, 0);
        this.setShadowColor(app, 0);
        int color = 16768512;
        if (this.btl_chr_hp_get(app, chr) <= 0)
          color = 9737364;
        this.__setColor(app, color);
        if (japan)
        {
          this.drawString_sub(app, "Ｂ", baseX + 201, baseY + 69, 8);
          this.drawString_sub(app, "Ｓ", baseX + 201 + 14, baseY + 69, 8);
          this.drawString_sub(app, "Ｇ", baseX + 201 + KEY_DIR_14, baseY + 69, 8);
        }
        else
        {
          this.drawString_sub(app, "B", baseX + 201, baseY + 69, 8);
          this.drawString_sub(app, "S", baseX + 201 + 14, baseY + 69, 8);
          this.drawString_sub(app, "G", baseX + 201 + KEY_DIR_14, baseY + 69, 8);
        }
        if (this.btl_chr_hp_get(app, chr) <= 0)
          color = 9737364;
        else
          color = 16777215;
        this.__setColor(app, color);
        // Names for members 6 and up come from the otomon name tables through get_pname_chg. Party
        // members use get_chr_name.
        if (member >= 6)
        {
          if (japan)
            this.drawString_sub(app, this.get_pname_chg(app, this.otomon_name[(int) app.scr_hensu[248 + (member - 6)]]), baseX + 228, baseY + KEY_DIR_SC_DN, 9);
          else
            this.drawString_sub(app, this.get_pname_chg(app, this.e_otomon_name[(int) app.scr_hensu[248 + (member - 6)]]), baseX + 228, baseY + KEY_DIR_SC_DN, 9);
        }
        else
          this.drawString_sub(app, this.get_chr_name(app, member), baseX + 228, baseY + KEY_DIR_SC_DN, 9);
        if (color != 9737364)
          color = 16777215;
        this.__setColor(app, color);
        // The gauge shows scr_hensu[800 + member] against a fixed maximum of 100.
        this.stat_gage_draw(app, app.scr_hensu[800 + member], 100L, baseX + 280, baseY + 69 + 4, 2);
      }
      ++chr;
    }
    chr = 0;
    // Second pass: HP boxes, only for characters 0 to leaderNum - 1.
    while (chr < leaderNum)
    {
      int baseX = KEY_DIR_20 + 442 * ((int) app.btl_chr_area[chr] / leaderNum);
      if (app.btl_ply_max == leaderNum)
        baseX += 246;
      int baseY = 83 + (int) app.btl_chr_area[chr] % leaderNum * 174;
      this.set_font_type2(KEY_DIR_6);
      int hpX = baseX + 376;
      int hpY = baseY + 128;
      // In the single-column layout the HP box moves from the right side of the panel to its left
      // edge.
      if (app.btl_ply_max == leaderNum)
      {
        hpX = baseX + 6 + KEY_DIR_6;
        hpY = baseY + 128;
      }
      this.window_draw(app, hpX, hpY, 140, KEY_DIR_26, 1, 1, 100);
      this.stat_gage_draw(app, (long) app.btl_chr_hp[chr], (long) app.btl_chr_hp_max[chr], hpX + KEY_DIR_10, hpY + KEY_DIR_13, 0);
      this.setHutiColor(app, 0);
      this.setShadowColor(app, 0);
      int color = 16768512;
      if (app.btl_chr_hp[chr] <= 0)
        color = 9737364;
      this.__setColor(app, color);
      if (japan)
      {
        this.drawString_sub(app, "Ｈ", hpX + KEY_DIR_SC_UP, hpY + 8, 8);
        this.drawString_sub(app, "Ｐ", hpX + KEY_DIR_SC_UP + 14, hpY + 8, 8);
      }
      else
      {
        this.drawString_sub(app, "H", hpX + KEY_DIR_SC_UP, hpY + 8, 8);
        this.drawString_sub(app, "P", hpX + KEY_DIR_SC_UP + 14, hpY + 8, 8);
      }
      // HP under one fifth of maximum switches colour. For example, with a maximum of 250, HP 49
      // passes 50 > 49, while HP 50 does not.
      if (app.btl_chr_hp[chr] <= 0)
        color = 9737364;
      else if (app.btl_chr_hp_max[chr] / 5 > app.btl_chr_hp[chr])
        color = 16711680;
      else
        color = 16777215;
      this.__setColor(app, color);
      this.draw_kazu_str_sub(app, app.btl_chr_hp[chr], 1, hpX + 107, hpY + 8, 1, 8, KEY_DIR_SC_UP, 0);
      ++chr;
    }
    chr = 0;
    // Third pass: banners that have finished sliding in, drawn in their resting place. Characters
    // from leaderNum onward use right-hand x offsets.
    while (chr < app.btl_ply_max)
    {
      int member = (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]];
      int msgOfsY = 0;
      int baseX = KEY_DIR_20;
      if (app.btl_ply_max == leaderNum)
        baseX += 246;
      int baseY = 83 + (int) app.btl_chr_area[chr] % leaderNum * 174;
      this.set_font_type2(KEY_DIR_10);
      // The SYS_KEY_BUTTON_MOVE_END bit, set by the skill slide-in in the next pass, marks a
      // skill-learned banner as settled.
      if ((app.btl_chr_flg[chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
      {
        int msgOfsX = 0;
        if (chr >= leaderNum)
          msgOfsX = 478;
        string str = string.Empty;
        // btl_get_skill stores 1-based skill ids, hence the - 1 when indexing the name tables and
        // get_skill_icon. While the current skill's animation has finished (lvup_ani[0] at least
        // KEY_DIR_2), that skill is shown.
        if ((int) app.lvup_ani[0][chr] >= KEY_DIR_2)
        {
          str = !japan ? e_skill_name_tbl[(int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] - 1] + " learned!" : string.Format("{0}を習得！", (object) skill_name_tbl[(int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] - 1]);
          this.window_draw(app, baseX + msgOfsX, baseY + 116, 414, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.draw_ptn_sub2(app, this.get_skill_icon((int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] - 1), (baseX + KEY_DIR_20 + msgOfsX), (baseY + 116 + 6), KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
          this.__setColor(app, 16776960);
          if (japan)
          {
            this.drawString_sub(app, str, baseX + 81 + msgOfsX, baseY + 116 + KEY_DIR_1, 0);
          }
          else
          {
            // For the English text, the value returned by setFont(0, 999) is used as the size to
            // shrink by 2. It is then restored after drawing, so later text keeps the original
            // size.
            int font = this.setFont(0, 999);
            this.setFont(0, font - 2);
            this.drawString_sub(app, str, baseX + 81 - 2 + msgOfsX, baseY + 116 + KEY_DIR_1 + 1, 0);
            this.setFont(0, font);
          }
          // Moves the next banner 52 pixels up so that it stacks above this one.
          msgOfsY = -52;
        }
        else if ((int) app.get_skill_tbl_idx[chr] - 1 != -1)
        {
          str = !japan ? e_skill_name_tbl[(int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr] - 1] - 1] + " learned!" : string.Format("{0}を習得！", (object) skill_name_tbl[(int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr] - 1] - 1]);
          this.window_draw(app, baseX + msgOfsX, baseY + 116, 414, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.draw_ptn_sub2(app, this.get_skill_icon((int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr] - 1] - 1), (baseX + KEY_DIR_20 + msgOfsX), (baseY + 116 + 6), KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
          this.__setColor(app, 16776960);
          if (japan)
          {
            this.drawString_sub(app, str, baseX + 81 + msgOfsX, baseY + 116 + KEY_DIR_1, 0);
          }
          else
          {
            int font = this.setFont(0, 999);
            this.setFont(0, font - 2);
            this.drawString_sub(app, str, baseX + 81 - 2 + msgOfsX, baseY + 116 + KEY_DIR_1 + 1, 0);
            this.setFont(0, font);
          }
          msgOfsY = -52;
        }
      }
      // A completed level-up, marked by USER_KEY_BUTTON_MAX, gets a narrower 190-wide banner at
      // the right-hand offset 702.
      if ((app.btl_chr_flg[chr] & USER_KEY_BUTTON_MAX) != 0)
      {
        int msgOfsX = 0;
        if (chr >= leaderNum)
          msgOfsX = 702;
        this.window_draw(app, baseX + msgOfsX, baseY + 116 + msgOfsY, 190, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
        this.__setColor(app, 16777215);
        if (japan)
          this._drawString("レベルＵＰ！", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
        else
          this._drawString("Level up!", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
        msgOfsY = -52;
      }
      if (member < 6)
      {
        int msgOfsX = 0;
        if (chr >= leaderNum)
          msgOfsX = 630;
        // rankArea is refilled for this member, skipping -1 slots, before the rank-up banner picks
        // its area name.
        if ((int) app.scr_hensu[864 + member * 4] != -1)
          rankArea[0] = (int) app.scr_hensu[864 + member * 4];
        if ((int) app.scr_hensu[865 + member * 4] != -1)
          rankArea[1] = (int) app.scr_hensu[865 + member * 4];
        if ((int) app.scr_hensu[866 + member * 4] != -1)
          rankArea[2] = (int) app.scr_hensu[866 + member * 4];
        // Flags 128, SYS_KEY_BUTTON_ON and SYS_KEY_BUTTON_OFF select rank-up banners for area
        // slots 0, 1 and 2. The else chain shows at most one of them.
        if ((app.btl_chr_flg[chr] & 128) != 0)
        {
          this.window_draw(app, baseX + msgOfsX, baseY + 116 + msgOfsY, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString(this.zoku_name_tbl[rankArea[0]] + "ランクＵＰ！", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString(this.e_zoku_name_tbl[rankArea[0]] + " rank up!", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
        }
        else if ((app.btl_chr_flg[chr] & SYS_KEY_BUTTON_ON) != 0)
        {
          this.window_draw(app, baseX + msgOfsX, baseY + 116 + msgOfsY, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString(this.zoku_name_tbl[rankArea[1]] + "ランクＵＰ！", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString(this.e_zoku_name_tbl[rankArea[1]] + " rank up!", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
        }
        else if ((app.btl_chr_flg[chr] & SYS_KEY_BUTTON_OFF) != 0)
        {
          this.window_draw(app, baseX + msgOfsX, baseY + 116 + msgOfsY, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString(this.zoku_name_tbl[rankArea[2]] + "ランクＵＰ！", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString(this.e_zoku_name_tbl[rankArea[2]] + " rank up!", baseX + KEY_DIR_6 + msgOfsX, baseY + 116 + KEY_DIR_1 + msgOfsY);
        }
      }
      ++chr;
    }
    // Flushes the text queued so far before the animated banners that follow are drawn.
    this.str_canvas_flush();
    chr = 0;
    // Fourth pass: slide-in animations, which also apply level, rank and skill changes as each
    // animation completes.
    while (chr < app.btl_ply_max)
    {
      int member = (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]];
      int baseX = KEY_DIR_20;
      if (app.btl_ply_max == leaderNum)
        baseX += 246;
      int baseY = 83 + (int) app.btl_chr_area[chr] % leaderNum * 174;
      this.set_font_type2(KEY_DIR_10);
      // The skill-learned slide runs in result phase bit 4 while get_skill_tbl_idx is below
      // now_get_skill_max.
      if (((int) app.result_phase & 4) != 0 && (int) app.get_skill_tbl_idx[chr] < this.now_get_skill_max(app, chr))
      {
        // The banner starts 320 pixels off to the side and moves KEY_DIR_6 pixels per frame.
        // Right-side characters mirror this from 478.
        int slideX = (320 - (int) app.lvup_ani[0][chr] * KEY_DIR_6) * -1;
        if (chr >= leaderNum)
          slideX = 478 + (320 - (int) app.lvup_ani[0][chr] * KEY_DIR_6);
        if ((int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] != -1 && (int) app.lvup_ani[0][chr] < KEY_DIR_2)
        {
          string str = !japan ? e_skill_name_tbl[(int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] - 1] + " learned!" : string.Format("{0}を習得！", (object) skill_name_tbl[(int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] - 1]);
          this.window_draw(app, baseX + slideX, baseY + 116, 414, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.draw_ptn_sub2(app, this.get_skill_icon((int) app.btl_get_skill[chr][(int) app.get_skill_tbl_idx[chr]] - 1), (baseX + KEY_DIR_20 + slideX), (baseY + 116 + 6), KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
          this.__setColor(app, 16776960);
          if (japan)
          {
            this.drawString_sub(app, str, baseX + 81 + slideX, baseY + 116 + KEY_DIR_1, 0);
          }
          else
          {
            int font = this.setFont(0, 999);
            this.setFont(0, font - 2);
            this.drawString_sub(app, str, baseX + 81 - 2 + slideX, baseY + 116 + KEY_DIR_1 + 1, 0);
            this.setFont(0, font);
          }
        }
        // When lvup_ani[0] reaches exactly KEY_DIR_2, lvup_ani[1] is cleared and the settled flag
        // is set. The counter is then clamped to KEY_DIR_2, so later frames step it to KEY_DIR_2 +
        // 1 and back, and the == test fires only once.
        app.lvup_ani[0][chr]++;
        if ((int) app.lvup_ani[0][chr] >= KEY_DIR_2)
        {
          if ((int) app.lvup_ani[0][chr] == KEY_DIR_2)
          {
            app.lvup_ani[1][chr] = (sbyte) 0;
            app.btl_chr_flg[chr] |= SYS_KEY_BUTTON_MOVE_END;
          }
          app.lvup_ani[0][chr] = (sbyte) KEY_DIR_2;
        }
      }
      // Level-ups play outside phase bit 1, one per animation cycle, until lvup_cnt[0] reaches 0.
      // If a skill banner has settled, the level-up banner is placed above it.
      if (((int) app.result_phase & 1) == 0 && (int) app.lvup_cnt[0][chr] > 0)
      {
        int msgOfsY = 0;
        if ((app.btl_chr_flg[chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
          msgOfsY -= KEY_DIR_ANA_ALL3;
        // The slide is drawn only until USER_KEY_BUTTON_MAX is set. After that, the static pass
        // draws the banner.
        if ((app.btl_chr_flg[chr] & USER_KEY_BUTTON_MAX) == 0)
        {
          int slideX = (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[0][chr] * 4) * -1;
          if (chr >= leaderNum)
            slideX = 702 + (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[0][chr] * 4);
          this.window_draw(app, baseX + slideX, baseY + 116 + msgOfsY, 190, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString("レベルＵＰ！", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString("Level up!", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
        }
        // The frame after lvup_ani[0] passes KEY_DIR_2, one level is consumed: the count drops,
        // the frame counter resets and the done flag is set.
        app.lvup_ani[0][chr]++;
        if ((int) app.lvup_ani[0][chr] > KEY_DIR_2)
        {
          app.lvup_cnt[0][chr]--;
          app.lvup_ani[0][chr] = (sbyte) 0;
          app.btl_chr_flg[chr] |= USER_KEY_BUTTON_MAX;
          // Party members gain a level at 738 + member and run bskill_master_chk and lvup_dat_set.
          // From areas 0 to 2, if the area three slots later holds an id of 6 or more, that
          // member's values at 400, 408, 416 and 424 plus pet are recomputed through
          // otomon_para_get, using this character's member id.
          if (member < 6)
          {
            app.scr_hensu[738 + member]++;
            this.bskill_master_chk(app, chr, 0);
            this.lvup_dat_set(app, member, 1);
            if ((int) app.btl_chr_area[chr] < 3 && (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr] + 3] >= 6)
            {
              int pet = (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr] + 3] - 6;
              this.otomon_hp_mp_reset(app, pet);
              this.sint_set2(app, app.scr_hensu, 400 + pet, 1121 + pet, this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 1, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]]));
              this.sint_set2(app, app.scr_hensu, 408 + pet, 1129 + pet, this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 1, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]]));
              app.scr_hensu[424 + pet] = (short) this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 2, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]]);
              app.scr_hensu[416 + pet] = (short) this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 2, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr]]);
            }
          }
          else
          {
            // Members 6 and up gain a level at 3629 + their scr_hensu[248] value. Their stored
            // values are recomputed using the member in the area three slots before as the last
            // otomon_para_get argument.
            int pet = member - 6;
            app.scr_hensu[3629 + (int) app.scr_hensu[248 + pet]]++;
            this.otomon_hp_mp_reset(app, pet);
            this.sint_set2(app, app.scr_hensu, 394 + member, 1115 + member, this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 1, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr] - 3]));
            this.sint_set2(app, app.scr_hensu, 402 + member, 1123 + member, this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 1, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr] - 3]));
            app.scr_hensu[418 + member] = (short) this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 2, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr] - 3]);
            app.scr_hensu[410 + member] = (short) this.otomon_para_get(app, (int) app.scr_hensu[248 + pet], 2, (int) app.scr_hensu[1050 + (int) app.btl_chr_area[chr] - 3]);
          }
        }
      }
      // In phase bit 1, pending rank-ups for the three area slots animate one at a time. Each
      // branch runs only while the other slots' frame counters are 0, so slot 0 finishes before
      // slot 1 starts.
      if (((int) app.result_phase & 1) != 0)
      {
        if ((int) app.scr_hensu[864 + member * 4] != -1)
          rankArea[0] = (int) app.scr_hensu[864 + member * 4];
        if ((int) app.scr_hensu[865 + member * 4] != -1)
          rankArea[1] = (int) app.scr_hensu[865 + member * 4];
        if ((int) app.scr_hensu[866 + member * 4] != -1)
          rankArea[2] = (int) app.scr_hensu[866 + member * 4];
        int msgOfsY = 0;
        // Shifts the rank banner up once for each of the level-up banner and the skill banner that
        // is already shown.
        if ((app.btl_chr_flg[chr] & USER_KEY_BUTTON_MAX) != 0)
          msgOfsY -= KEY_DIR_ANA_ALL3;
        if ((app.btl_chr_flg[chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
          msgOfsY -= KEY_DIR_ANA_ALL3;
        if ((int) app.lvup_cnt[0][chr] > 0 && (int) app.lvup_ani[1][chr] == 0 && (int) app.lvup_ani[2][chr] == 0 && (int) app.lvup_ani[3][chr] == 0)
        {
          int slideX = (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[0][chr] * 4) * -1;
          if (chr >= leaderNum)
            slideX = 702 + (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[0][chr] * 4);
          this.window_draw(app, baseX + slideX, baseY + 116 + msgOfsY, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString(this.zoku_name_tbl[rankArea[0]] + "ランクＵＰ！", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString(this.e_zoku_name_tbl[rankArea[0]] + " rank up!", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          app.lvup_ani[0][chr]++;
          // At completion the area level at 896 + member + area * 8 rises by one and
          // magic_master_chk runs. The mask -4865 clears bits 4096, 512 and 256, and 128 is then
          // set, so only this slot's static banner shows.
          if ((int) app.lvup_ani[0][chr] > KEY_DIR_2)
          {
            int area = rankArea[0];
            app.lvup_cnt[0][chr]--;
            app.lvup_ani[0][chr] = (sbyte) 0;
            app.btl_chr_flg[chr] &= -4865;
            app.btl_chr_flg[chr] |= 128;
            app.scr_hensu[896 + member + area * 8] += 1;
            this.magic_master_chk(app, chr, area);
          }
        }
        else if ((int) app.lvup_cnt[1][chr] > 0 && (int) app.lvup_ani[0][chr] == 0 && (int) app.lvup_ani[2][chr] == 0 && (int) app.lvup_ani[3][chr] == 0)
        {
          int slideX = (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[1][chr] * 4) * -1;
          if (chr >= leaderNum)
            slideX = 702 + (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[1][chr] * 4);
          this.window_draw(app, baseX + slideX, baseY + 116 + msgOfsY, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString(this.zoku_name_tbl[rankArea[1]] + "ランクＵＰ！", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString(this.e_zoku_name_tbl[rankArea[1]] + " rank up!", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          app.lvup_ani[1][chr]++;
          if ((int) app.lvup_ani[1][chr] > KEY_DIR_2)
          {
            int area = rankArea[1];
            app.lvup_cnt[1][chr]--;
            app.lvup_ani[1][chr] = (sbyte) 0;
            // -4737 clears bits 4096, 512 and 128 before SYS_KEY_BUTTON_ON is set for slot 1.
            app.btl_chr_flg[chr] &= -4737;
            app.btl_chr_flg[chr] |= SYS_KEY_BUTTON_ON;
            app.scr_hensu[896 + member + area * 8] += 1;
            this.magic_master_chk(app, chr, area);
          }
        }
        else if ((int) app.lvup_cnt[2][chr] > 0 && (int) app.lvup_ani[0][chr] == 0 && (int) app.lvup_ani[1][chr] == 0 && (int) app.lvup_ani[3][chr] == 0)
        {
          int slideX = (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[2][chr] * 4) * -1;
          if (chr >= leaderNum)
            slideX = 702 + (USER_KEY_BUTTON_MAX - (int) app.lvup_ani[2][chr] * 4);
          this.window_draw(app, baseX + slideX, baseY + 116 + msgOfsY, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
          this.__setColor(app, 16777215);
          if (japan)
            this._drawString(this.zoku_name_tbl[rankArea[2]] + "ランクＵＰ！", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          else
            this._drawString(this.e_zoku_name_tbl[rankArea[2]] + " rank up!", baseX + KEY_DIR_6 + slideX, baseY + 116 + KEY_DIR_1 + msgOfsY);
          app.lvup_ani[2][chr]++;
          if ((int) app.lvup_ani[2][chr] > KEY_DIR_2)
          {
            int area = rankArea[2];
            app.lvup_cnt[2][chr]--;
            app.lvup_ani[2][chr] = (sbyte) 0;
            // -4481 clears bits 4096, 256 and 128 before SYS_KEY_BUTTON_OFF is set for slot 2.
            app.btl_chr_flg[chr] &= -4481;
            app.btl_chr_flg[chr] |= SYS_KEY_BUTTON_OFF;
            app.scr_hensu[896 + member + area * 8] += 1;
            this.magic_master_chk(app, chr, area);
          }
        }
      }
      ++chr;
    }
    // The spoils window appears in phase bit 2 when items were gained. It waits while
    // battle_efe_idx names an active effect.
    if (((int) app.result_phase & 2) != 0 && (int) app.get_item_cnt > 0)
    {
      int itemY = 68;
      if (app.battle_efe_idx == (sbyte) -1 || shared_data.efe_buff_data_efe_no[(int) app.battle_efe_idx] == -1)
      {
        // btlaniTime counts from 0 to 8. At 0 nothing is drawn. Below 8 the window is shorter by
        // openStep per missing step, so it grows open over eight frames.
        if ((int) app.btlaniTime != 0)
        {
          // Items are laid out two per row. For example, a draw height of 3 gives itemRows = 2,
          // and the window moves up by KEY_DIR_2 for every row beyond the first.
          int itemRows = (this.get_item_draw_height(app) + 1) / 2;
          int openStep = (KEY_DIR_25 + itemRows * KEY_DIR_18) / 8;
          itemY -= (itemRows - 1) * KEY_DIR_2;
          this.window_draw(app, 80, 226 + itemY, 800, 63 + itemRows * KEY_DIR_18 - openStep * (8 - (int) app.btlaniTime), 8, 1, 100);
          this.set_font_type2(KEY_DIR_22);
          this.__setColor(app, 16776960);
          if (japan)
            this.drawStringCenter("獲得アイテム", 480, 240 + itemY);
          else
            this.drawStringCenter("Battle Spoils: ", 480, 240 + itemY);
        }
        // Item names are drawn only once the window is fully open.
        if ((int) app.btlaniTime == 8)
        {
          int drawn = 0;
          int width = 0;
          string itemName = string.Empty;
          System.Text.StringBuilder nameSb = new System.Text.StringBuilder();
          System.Text.StringBuilder workSb = new System.Text.StringBuilder();
          this.set_font_type2(KEY_DIR_10);
          this.__setColor(app, 16777215);
          int item = 0;
          while (item < (int) app.get_item_cnt)
          {
            if (japan)
            {
              // Item ids from 100 to 179 take the weapon path. An owned weapon index gives a coded
              // name from get_have_wep_name_code, and a negative index adds a carry-limit message
              // to the table name.
              if ((int) app.getItem[item] < 100 || (int) app.getItem[item] >= 180)
                itemName = item_nam_tbl[(int) app.getItem[item]];
              else if ((int) app.getWepSetIdx[item] >= 0)
                itemName = this.get_have_wep_name_code(app, (int) app.getWepSetIdx[item], 0);
              else
                itemName = item_nam_tbl[(int) app.getItem[item]] + " は所持限界";
            }
            else if ((int) app.getItem[item] < 100 || (int) app.getItem[item] >= 180)
              itemName = e_item_nam_tbl[(int) app.getItem[item]];
            else if ((int) app.getWepSetIdx[item] >= 0)
              itemName = this.get_have_wep_name_code(app, (int) app.getWepSetIdx[item], 0);
            else
              itemName = e_item_nam_tbl[(int) app.getItem[item]] + " is too many to carry...";
            nameSb.Length = workSb.Length = 0;
            // Items alternate between columns centred at x 330 and 630, with rows 32 pixels apart.
            // An odd last item is centred at 480. For example, with 3 items, the third goes to
            // (480, 314 + itemY).
            if ((int) app.get_item_cnt % 2 == 0 || (int) app.get_item_cnt - drawn != 1)
            {
              if ((int) app.getItem[item] < 100 || (int) app.getItem[item] >= 180)
              {
                this.drawStringCenter(itemName, 330 + 300 * (drawn % 2), 282 + (drawn / 2 << 5) + itemY);
              }
              else
              {
                // Coded weapon names are stripped into nameSb by del_com_str to measure their
                // width. They are then drawn with _code_drawString2, starting at the centre minus
                // half that width.
                this.del_com_str(app, nameSb, workSb, itemName);
                width = (short) this.get_str_width(nameSb.ToString());
                this._code_drawString2(app, itemName, 330 + 300 * (drawn % 2) - (width >> 1), 282 + (drawn / 2 << 5) + itemY, 0, 0, 0);
              }
            }
            else if ((int) app.getItem[item] < 100 || (int) app.getItem[item] >= 180)
            {
              this.drawStringCenter(itemName, 480, 282 + (drawn / 2 << 5) + itemY);
            }
            else
            {
              this.del_com_str(app, nameSb, workSb, itemName);
              width = (short) this.get_str_width(nameSb.ToString());
              this._code_drawString2(app, itemName, 480 - (width >> 1), 282 + (drawn / 2 << 5) + itemY, 0, 0, 0);
            }
            ++drawn;
            ++item;
          }
        }
        // Advances the open animation and holds it at 8, the fully open step.
        ++app.btlaniTime;
        if ((int) app.btlaniTime > 8)
          app.btlaniTime = (sbyte) 8;
      }
    }
    // Restores the clip pushed before the panel pass. draw_counter is then reset to 0.
    this.setClipPop();
    shared_data.draw_counter = 0;
  }
}
