/*
 * Manages weapon instances stored in the scr_hensu array and draws menu bust pictures. Each weapon
 * has an 8-word record at 1850 + 8*i, with 150 records and word 0 of -1 marking a free one,
 * reached through a 1-based parameter index. The held list at 1700-1849 packs (parameter index <<
 * 8) | (item number - 100), kept packed to the front with -1 after the last entry, while
 * characters 0-5 equip through item number 514+chr and parameter index 1694+chr. A list_idx of
 * 0-149 means a held entry and 150 or more means the equipped weapon of character list_idx - 150.
 * add_have_wep_item may free unreferenced records, checks the count limit, fills a record and
 * appends an entry; deletion frees the record and closes the gap, and get_wep_param/set_wep_param
 * read and write the packed fields all of this relies on.
 */
using System;

public partial class gameSystem
{
    // Colour number (col_tbl, %Cn) of a weapon's name by its filled slot count, 0-4.
    private int[] col_idx_tbl = { 0, 1, 2, 3, 4 };
    // A character's own weapon, by character (and by weapon kind, item_dat_tbl column 1): { the
    // scr_hensu slot that must reach column 1 before it counts as held (0: none), the value, the
    // item }. No such weapon is shipped.
    private int[][] soubi_wep_chk_tbl = { new int[] { 0, 0, -1 }, new int[] { 0, 0, -1 }, new int[] { 0, 0, -1 }, new int[] { 0, 0, -1 } };

    /// <summary>
    /// Draws the bust of character chr (0-6) at x,y: first the base pattern at the given alpha,
    /// then for chr 6 one overlay picked by hyoujyou, or for chr 0-5 eye and mouth patterns picked
    /// by hyoujyou (0-4) and tere. Nothing is drawn when the base image slot holds -1, and every
    /// overlay is drawn at alpha 100 whatever alpha is.
    /// </summary>
    private void menu_bup_draw(
      gameSystem.GameLib app,
      int x,
      int y,
      int chr,
      int hyoujyou,
      int tere,
      int alpha)
    {
      // Base pattern per character, so chr must be 0-6; characters 4 and 5 share 1019.
      int[] bupPtnTbl = new int[7]
      {
        805,
        858,
        911,
        966,
        1019,
        1019,
        1444
      };
      // Maps hyoujyou to { eye pick, mouth pick }; every row currently repeats its own number, and
      // pick 0 means no overlay unless tere is set.
      int[,] faceIdxTbl = new int[5, 2]
      {
        {
          0,
          0
        },
        {
          1,
          1
        },
        {
          2,
          2
        },
        {
          3,
          3
        },
        {
          4,
          4
        }
      };
      int eyePtn = -1;
      int mouthPtn = -1;
      int basePtn = bupPtnTbl[chr];
      int idx = app.all_idx[basePtn];
      if (this.shared_data.all_img[idx] == -1)
        return;
      this.draw_ptn_sub2(app, basePtn, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
      if (chr >= 6)
      {
        // The overlay pattern follows the base one, e.g. hyoujyou 0 for chr 6 gives 1444 + 0 + 1 =
        // 1445.
        int otomonPtn = basePtn + hyoujyou + 1;
        if (otomonPtn < 0)
          return;
        // Offsets come from columns 2 and 3 of otomon_hyoujyou_ofs_tbl, chosen by the held item at
        // app.itemIdx minus 31, so that item number must be at least 31.
        int x1 = x + this.otomon_hyoujyou_ofs_tbl[app.have_item_list[app.itemIdx] - 31][2];
        int y1 = y + this.otomon_hyoujyou_ofs_tbl[app.have_item_list[app.itemIdx] - 31][3];
        this.draw_ptn_sub2(app, otomonPtn, x1, y1, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      }
      else
      {
        // With tere set the eye comes from face_ptn_ofs_tbl[36 + pick], even for pick 0; otherwise
        // pick 0 draws no eyes and pick n uses entry n - 1. E.g. hyoujyou 2 with tere 0 uses eye
        // entry 1 and mouth entry 19.
        if (tere != 0)
          eyePtn = basePtn + this.face_ptn_ofs_tbl[36 + faceIdxTbl[hyoujyou, 0]];
        else if (faceIdxTbl[hyoujyou, 0] > 0)
          eyePtn = basePtn + this.face_ptn_ofs_tbl[faceIdxTbl[hyoujyou, 0] - 1];
        // Mouth offsets start at entry 18, so pick n uses 18 + n - 1; pick 0 draws no mouth.
        if (faceIdxTbl[hyoujyou, 1] > 0)
          mouthPtn = basePtn + this.face_ptn_ofs_tbl[18 + (faceIdxTbl[hyoujyou, 1] - 1)];
        if (eyePtn >= 0)
        {
          // face_pos_tbl[chr] holds the eye x,y in columns 0-1 and the mouth x,y in columns 2-3,
          // relative to the bust origin.
          int x2 = x + (int) this.face_pos_tbl[chr][0];
          int y2 = y + (int) this.face_pos_tbl[chr][1];
          this.draw_ptn_sub2(app, eyePtn, x2, y2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
        if (mouthPtn < 0)
          return;
        int x3 = x + (int) this.face_pos_tbl[chr][2];
        int y3 = y + (int) this.face_pos_tbl[chr][3];
        this.draw_ptn_sub2(app, mouthPtn, x3, y3, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
      }
    }

    /// <summary>
    /// Checks whether giving the seed items of gatya_seed_item_tbl[mode] play_num times would push
    /// any held count above 99. Returns 0 when none would; otherwise the lower 16 bits hold the
    /// item of the first overflowing entry and the bits above hold how many entries overflow.
    /// </summary>
    private int get_have_seed_max(gameSystem.GameLib app, int mode, int play_num)
    {
      int result = 0;
      int listMax = 50;
      // Up to 50 { item, count } entries with -1 marking an unused one; once all 50 are used,
      // further items are not listed.
      int[,] seedList = new int[listMax, 2];
      int listIdx;
      for (listIdx = 0; listIdx < seedList.GetLength(0); ++listIdx)
      {
        seedList[listIdx, 0] = -1;
        seedList[listIdx, 1] = 0;
      }
      // Only ranks whose gatya_rare_tbl[3][mode][rank] is positive contribute; each entry is a
      // flat run of (item, count) pairs, hence the step of 2.
      for (int rank = 0; rank < this.gatya_seed_item_tbl[mode].Length; ++rank)
      {
        if ((int) this.gatya_rare_tbl[3][mode][rank] > 0)
        {
          for (int entry = 0; entry < this.gatya_seed_item_tbl[mode][rank].Length; ++entry)
          {
            for (int pos = 0; pos < this.gatya_seed_item_tbl[mode][rank][entry].Length; pos += 2)
            {
              for (int slot = 0; slot < seedList.GetLength(0); ++slot)
              {
                // A pair overwrites a slot holding the same item with a smaller count, or else
                // lands in the first unused slot reached; the scan stops at the slot it writes.
                if (seedList[slot, 0] == (int) this.gatya_seed_item_tbl[mode][rank][entry][pos] && seedList[slot, 1] < (int) this.gatya_seed_item_tbl[mode][rank][entry][pos + 1] || seedList[slot, 0] != (int) this.gatya_seed_item_tbl[mode][rank][entry][pos] && seedList[slot, 0] == -1)
                {
                  seedList[slot, 0] = (int) this.gatya_seed_item_tbl[mode][rank][entry][pos];
                  seedList[slot, 1] = (int) this.gatya_seed_item_tbl[mode][rank][entry][pos + 1];
                  break;
                }
              }
            }
          }
        }
      }
      int overCount = 0;
      for (listIdx = 0; listIdx < seedList.GetLength(0); ++listIdx)
      {
        if (seedList[listIdx, 0] != -1)
        {
          int haveNum = this.get_have_item_num(app, seedList[listIdx, 0], 1);
          // Adds the count once per play, so the total is held + count * play_num; e.g. held 90,
          // count 5 and play_num 2 give 100, which counts as over.
          for (int play = 0; play < play_num; ++play)
            haveNum += seedList[listIdx, 1];
          if (haveNum > 99)
          {
            if (result == 0)
              result = seedList[listIdx, 0];
            ++overCount;
          }
        }
      }
      // Packs the result, e.g. two overflowing entries with item 7 first give (2 << 16) | 7 =
      // 131079.
      if (result != 0)
        result = overCount << 16 | result;
      return result;
    }

    /// <summary>
    /// Marks all 150 records free (word 0 = -1, words 1-7 = 0) and empties the held list by setting
    /// all 150 entries to -1; the equipped parameter indices at 1694 are not touched.
    /// </summary>
    private void wep_work_init(gameSystem.GameLib app)
    {
      for (int index = 0; index < 150; ++index)
      {
        app.scr_hensu[1850 + 8 * index] = -1;
        for (int slot = 1; slot < 8; ++slot)
          app.scr_hensu[1850 + 8 * index + slot] = 0;
      }
      for (int index = 0; index < 150; ++index)
        app.scr_hensu[1700 + index] = -1;
    }

    /// <summary>
    /// Returns the 0-based number of the first free record, or -1 when all 150 are in use; callers
    /// add 1 to make it a parameter index.
    /// </summary>
    private int get_empty_wep_work(gameSystem.GameLib app)
    {
      int result = -1;
      for (int index = 0; index < 150; ++index)
      {
        if (app.scr_hensu[1850 + 8 * index] == -1)
        {
          result = index;
          break;
        }
      }
      return result;
    }

    private void wep_work_clr(gameSystem.GameLib app, int param_idx)
    {
      // param_idx is 1-based, so 1 maps to offset 0 and 150 to 1192; 0, negatives and values above
      // 150 are ignored.
      int ofs = (param_idx - 1) * 8;
      if (ofs < 0 || ofs >= 1200)
        return;
      app.scr_hensu[1850 + ofs] = -1;
      for (int index = 1; index < 8; ++index)
        app.scr_hensu[1850 + ofs + index] = 0;
    }

    /// <summary>
    /// Counts filled slots among the four slot-type fields (modes 10-13): values above 0 other than
    /// 22. An invalid param_idx reads -1 for each and counts 0, and the result (0-4) indexes
    /// col_idx_tbl.
    /// </summary>
    private int get_wep_slot_num(gameSystem.GameLib app, int param_idx)
    {
      int count = 0;
      for (int index = 0; index < 4; ++index)
      {
        int slot = this.get_wep_param(app, param_idx, 10 + index);
        if (slot > 0 && slot != 22)
          ++count;
      }
      return count;
    }

    /// <summary>
    /// Counts slot-type fields equal to 0; an invalid param_idx reads -1 for each, so it gives 0,
    /// not 4.
    /// </summary>
    private int get_wep_slot_num_empty(gameSystem.GameLib app, int param_idx)
    {
      int count = 0;
      for (int index = 0; index < 4; ++index)
      {
        if (this.get_wep_param(app, param_idx, 10 + index) == 0)
          ++count;
      }
      return count;
    }

    /// <summary>
    /// Frees every weapon record that is not referenced. Only the equipped slots of characters 0-5
    /// and the held list count as references.
    /// </summary>
    private void wep_work_err_chk(gameSystem.GameLib app)
    {
      // used[i] is 1 when parameter index i + 1 is referenced.
      int[] used = new int[150];
      for (int index = 0; index < 6; ++index)
      {
        // An equipped character counts only while wearing an item in 100-179 with a positive
        // parameter index.
        if (app.scr_hensu[514 + index] >= 100 && app.scr_hensu[514 + index] < 180 && (int) app.scr_hensu[1694 + index] > 0)
          used[(int) app.scr_hensu[1694 + index] - 1] = 1;
      }
      for (int index = 0; index < 150; ++index)
      {
        if (app.scr_hensu[1700 + index] != -1)
        {
          // The parameter index is the high byte of a held entry; 0 means the entry has no record.
          int paramIdx = (short) (app.scr_hensu[1700 + index] >> 8 & (int) byte.MaxValue);
          if (paramIdx > 0)
            used[paramIdx - 1] = 1;
        }
      }
      for (int workIdx = 0; workIdx < 150; ++workIdx)
      {
        if (app.scr_hensu[1850 + workIdx * 8] != -1)
        {
          int chkIdx;
          // The scan stops early only at chkIdx == workIdx with used set, so a record survives
          // exactly when its own flag is 1; reaching 150 means it is unreferenced and is freed.
          for (chkIdx = 0; chkIdx < 150 && (chkIdx != workIdx || used[chkIdx] != 1); ++chkIdx)
          {
          }
          if (chkIdx >= 150)
            this.wep_work_clr(app, workIdx + 1);
        }
      }
    }

    /// <summary>
    /// Builds a coloured name: %C plus the colour number for slot_num (0-4), the item name, then
    /// %C0 to reset. Mode 0 also wraps the name part in % marks and any other mode leaves them out.
    /// Only atk_lv 0 omits the level, so a negative level still gets a plus part. gameSystem.japan
    /// selects item_nam_tbl and a full-width plus, otherwise e_item_nam_tbl and " + " are used.
    /// </summary>
    private string get_wep_name_code(
      gameSystem.GameLib app,
      int item_no,
      int atk_lv,
      int slot_num,
      int mode)
    {
      if (atk_lv == 0)
      {
        if (gameSystem.japan)
            return mode == 0 ? string.Format("%C{0}%{1}%C0%", (object)this.col_idx_tbl[slot_num], (object)gameSystem.item_nam_tbl[item_no]) : string.Format("%C{0}{1}%C0", (object)this.col_idx_tbl[slot_num], (object)gameSystem.item_nam_tbl[item_no]);
        else
            return mode == 0 ? string.Format("%C{0}%{1}%C0%", (object)this.col_idx_tbl[slot_num], (object)gameSystem.e_item_nam_tbl[item_no]) : string.Format("%C{0}{1}%C0", (object)this.col_idx_tbl[slot_num], (object)gameSystem.e_item_nam_tbl[item_no]);
    }
      if (gameSystem.japan)
          return mode == 0 ? string.Format("%C{0}%{1}＋{2}%C0%", (object)this.col_idx_tbl[slot_num], (object)gameSystem.item_nam_tbl[item_no], (object)this.get_str_large_num(app, atk_lv, 1)) : string.Format("%C{0}{1}＋{2}%C0", (object)this.col_idx_tbl[slot_num], (object)gameSystem.item_nam_tbl[item_no], (object)this.get_str_large_num(app, atk_lv, 1));

       return mode == 0 ? string.Format("%C{0}%{1} + {2}%C0%", (object)this.col_idx_tbl[slot_num], (object)gameSystem.e_item_nam_tbl[item_no], (object)this.get_str_large_num(app, atk_lv, 1)) : string.Format("%C{0}{1} + {2}%C0", (object)this.col_idx_tbl[slot_num], (object)gameSystem.e_item_nam_tbl[item_no], (object)this.get_str_large_num(app, atk_lv, 1));
  }

    /// <summary>
    /// Resolves list_idx to an item and parameter index and returns its name through
    /// get_wep_name_code; an equipped slot holding no weapon (outside 100-179) resolves to item 0
    /// and parameter -1.
    /// </summary>
    private string get_have_wep_name_code(gameSystem.GameLib app, int list_idx, int mode)
    {
      int itemNo;
      short paramIdx;
      if (list_idx >= 150)
      {
        int index = list_idx - 150;
        itemNo = (int) app.scr_hensu[514 + index];
        if (app.scr_hensu[514 + index] >= 100 && app.scr_hensu[514 + index] < 180)
        {
          paramIdx = app.scr_hensu[1694 + index];
        }
        else
        {
          itemNo = 0;
          paramIdx = (short) -1;
        }
      }
      else
      {
        // A held entry unpacks as low byte + 100 for the item and high byte for the parameter;
        // e.g. entry 773 (0x0305) gives item 105 and parameter 3.
        itemNo = (short) (app.scr_hensu[1700 + list_idx] & (int) byte.MaxValue) + 100;
        paramIdx = (short) (app.scr_hensu[1700 + list_idx] >> 8 & (int) byte.MaxValue);
      }
      return this.get_wep_name_code(app, itemNo, this.get_wep_param(app, (int) paramIdx, 1), this.get_wep_slot_num(app, (int) paramIdx), mode);
    }

    /// <summary>
    /// Colour number from the filled slot count; an invalid param_idx counts 0 slots and gets
    /// col_idx_tbl[0].
    /// </summary>
    private int get_have_wep_col_num(gameSystem.GameLib app, int param_idx)
    {
      return this.col_idx_tbl[this.get_wep_slot_num(app, param_idx)];
    }

    /// <summary>
    /// Draws the name of list_idx at x,y, resolving it the same way as get_have_wep_name_code. With
    /// col_mode 0 it sets the text colour from the filled slot count and afterwards restores the
    /// colour and outline colour it saved; any other col_mode draws in the caller's colour and
    /// restores nothing.
    /// </summary>
    private void wep_name_draw(
      gameSystem.GameLib app,
      int list_idx,
      int x,
      int y,
      int col_mode,
      int mode)
    {
      int itemNo;
      short paramIdx;
      if (list_idx >= 150)
      {
        int index = list_idx - 150;
        itemNo = (int) app.scr_hensu[514 + index];
        if (app.scr_hensu[514 + index] >= 100 && app.scr_hensu[514 + index] < 180)
        {
          paramIdx = app.scr_hensu[1694 + index];
        }
        else
        {
          itemNo = 0;
          paramIdx = (short) -1;
        }
      }
      else
      {
        itemNo = (short) (app.scr_hensu[1700 + list_idx] & (int) byte.MaxValue) + 100;
        paramIdx = (short) (app.scr_hensu[1700 + list_idx] >> 8 & (int) byte.MaxValue);
      }
      // Saved before __setColor changes them, so they can be put back after drawing.
      int now_col = this.shared_data.now_col;
      int huti_col = app.huti_col;
      if (col_mode == 0)
        this.__setColor(app, this.col_tbl[this.get_have_wep_col_num(app, (int) paramIdx)]);
      int wepParam = this.get_wep_param(app, (int) paramIdx, 1);
      string s;
      // A level of 0 or below, including -1 from an invalid parameter, shows the bare name; above
      // 0 a plus sign and the level text are added.
      if (wepParam <= 0)
          s = gameSystem.japan ? gameSystem.item_nam_tbl[itemNo] : gameSystem.e_item_nam_tbl[itemNo];
      else
          s = gameSystem.japan ? string.Format("{0}＋{1}", (object)gameSystem.item_nam_tbl[itemNo], (object)this.get_str_large_num(app, wepParam, 1)) : string.Format("{0} + {1}", (object)gameSystem.e_item_nam_tbl[itemNo], (object)this.get_str_large_num(app, wepParam, 1));
      this.drawString_sub(app, s, x, y, mode);
      if (col_mode != 0)
        return;
      this.__setColor(app, now_col);
      this.setHutiColor(app, huti_col);
    }

    /// <summary>
    /// Looks for slot type mode in slot fields 10, 11, 12 and 13 in that order and returns the
    /// value paired with the first match: field 10+n pairs with value field 2+n. Returns -1 when no
    /// slot matches.
    /// </summary>
    private int get_wep_param_chk(gameSystem.GameLib app, int param_idx, int mode)
    {
      int result = -1;
      if (this.get_wep_param(app, param_idx, 10) == mode)
        result = this.get_wep_param(app, param_idx, 2);
      else if (this.get_wep_param(app, param_idx, 11) == mode)
        result = this.get_wep_param(app, param_idx, 3);
      else if (this.get_wep_param(app, param_idx, 12) == mode)
        result = this.get_wep_param(app, param_idx, 4);
      else if (this.get_wep_param(app, param_idx, 13) == mode)
        result = this.get_wep_param(app, param_idx, 5);
      return result;
    }

    /// <summary>
    /// Reads one field of the record for 1-based param_idx, or -1 for an index outside 1-150 or an
    /// unknown mode. Mode 0 is word 0 (-1 when free), mode 1 the low 12 bits of word 1 (0-4095) and
    /// mode 14 its top 4 bits (0-15). Modes 2-5 are the high and 6-9 the low bytes of words 2-5;
    /// modes 10/11 and 12/13 are the high/low bytes of words 6 and 7. Byte fields are sign-extended
    /// to -128..127.
    /// </summary>
    private int get_wep_param(gameSystem.GameLib app, int param_idx, int mode)
    {
      int index = param_idx - 1;
      int result = -1;
      if (index >= 0 && index < 150)
      {
        int wepWorkAddr = 1850 + index * 8;
        switch (mode)
        {
          case 0:
            result = (int) app.scr_hensu[wepWorkAddr];
            break;
          case 1:
            result = (int) app.scr_hensu[wepWorkAddr + 1] & 4095;
            break;
          case 2:
            // E.g. word 2 = 0x05FE gives mode 2 = 5 and mode 6 = (sbyte)0xFE = -2.
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 2] >> 8 & (int) byte.MaxValue);
            break;
          case 3:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 3] >> 8 & (int) byte.MaxValue);
            break;
          case 4:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 4] >> 8 & (int) byte.MaxValue);
            break;
          case 5:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 5] >> 8 & (int) byte.MaxValue);
            break;
          case 6:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 2] & (int) byte.MaxValue);
            break;
          case 7:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 3] & (int) byte.MaxValue);
            break;
          case 8:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 4] & (int) byte.MaxValue);
            break;
          case 9:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 5] & (int) byte.MaxValue);
            break;
          case 10:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 6] >> 8 & (int) byte.MaxValue);
            break;
          case 11:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 6] & (int) byte.MaxValue);
            break;
          case 12:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 7] >> 8 & (int) byte.MaxValue);
            break;
          case 13:
            result = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 7] & (int) byte.MaxValue);
            break;
          case 14:
            result = ((int) app.scr_hensu[wepWorkAddr + 1] & 61440) >> 12;
            break;
          default:
            result = -1;
            break;
        }
      }
      return result;
    }

    /// <summary>
    /// Writes one field using the mode layout of get_wep_param, masking value to the field width
    /// (12, 4 or 8 bits) and keeping the other bits of the same word. A param_idx of 0 or below is
    /// ignored.
    /// </summary>
    private void set_wep_param(
      gameSystem.GameLib app,
      int param_idx,
      int mode,
      int value)
    {
      int index = param_idx - 1;
      if (index < 0)
        return;
      int wepWorkAddr = 1850 + index * 8;
      int keep;
      switch (mode)
      {
        case 0:
          app.scr_hensu[wepWorkAddr] = (short) value;
          break;
        case 1:
          // Replaces the low 12 bits and keeps the top 4 bits that mode 14 uses.
          app.scr_hensu[wepWorkAddr + 1] = (short) ((int) (ushort) ((uint) value & 4095U) | (int) app.scr_hensu[wepWorkAddr + 1] & 61440);
          break;
        case 2:
          // keep holds the low byte so only the high byte changes; e.g. writing 5 in mode 2 over
          // 0x00FE gives 0x05FE.
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 2] & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 2] = (short) ((int) (sbyte) ((uint) value & (uint) byte.MaxValue) << 8 | keep & (int) byte.MaxValue);
          break;
        case 3:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 3] & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 3] = (short) ((int) (sbyte) ((uint) value & (uint) byte.MaxValue) << 8 | keep & (int) byte.MaxValue);
          break;
        case 4:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 4] & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 4] = (short) ((int) (sbyte) ((uint) value & (uint) byte.MaxValue) << 8 | keep & (int) byte.MaxValue);
          break;
        case 5:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 5] & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 5] = (short) ((int) (sbyte) ((uint) value & (uint) byte.MaxValue) << 8 | keep & (int) byte.MaxValue);
          break;
        case 6:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 2] >> 8 & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 2] = (short) ((keep & (int) byte.MaxValue) << 8 | (sbyte) value & (int) byte.MaxValue);
          break;
        case 7:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 3] >> 8 & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 3] = (short) ((keep & (int) byte.MaxValue) << 8 | (sbyte) value & (int) byte.MaxValue);
          break;
        case 8:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 4] >> 8 & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 4] = (short) ((keep & (int) byte.MaxValue) << 8 | (sbyte) value & (int) byte.MaxValue);
          break;
        case 9:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 5] >> 8 & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 5] = (short) ((keep & (int) byte.MaxValue) << 8 | (sbyte) value & (int) byte.MaxValue);
          break;
        case 10:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 6] & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 6] = (short) ((int) (sbyte) ((uint) value & (uint) byte.MaxValue) << 8 | keep & (int) byte.MaxValue);
          break;
        case 11:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 6] >> 8 & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 6] = (short) ((keep & (int) byte.MaxValue) << 8 | (sbyte) value & (int) byte.MaxValue);
          break;
        case 12:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 7] & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 7] = (short) ((int) (sbyte) ((uint) value & (uint) byte.MaxValue) << 8 | keep & (int) byte.MaxValue);
          break;
        case 13:
          keep = (int) (sbyte) ((int) app.scr_hensu[wepWorkAddr + 7] >> 8 & (int) byte.MaxValue);
          app.scr_hensu[wepWorkAddr + 7] = (short) ((keep & (int) byte.MaxValue) << 8 | (sbyte) value & (int) byte.MaxValue);
          break;
        case 14:
          app.scr_hensu[wepWorkAddr + 1] = (short) (((int) (ushort) ((uint) value & 15U) << 12) | (int) app.scr_hensu[wepWorkAddr + 1] & 4095);
          break;
      }
    }

    /// <summary>
    /// Attack of character chr's equipped weapon. Mode 1 gives only wep_str_tbl for the item, mode
    /// 2 only the record's level, and mode 0 both plus the four per-character terms at 474, 562,
    /// 936 and 968 + chr, which mode 0 adds even with no weapon equipped. E.g. a table value of 20
    /// and level 5 give 20 in mode 1, 5 in mode 2 and 25 plus the terms in mode 0.
    /// </summary>
    private int get_equ_wep_atk(gameSystem.GameLib app, int chr, int mode)
    {
      int atk = 0;
      short wep = app.scr_hensu[514 + chr];
      if (wep >= 100 && wep < 180)
      {
        if (mode != 2)
          atk += (int) this.wep_str_tbl[(int) wep - 100];
        if ((int) app.scr_hensu[1694 + chr] > 0 && mode != 1)
        {
          int wepParam = this.get_wep_param(app, (int) app.scr_hensu[1694 + chr], 1);
          if (mode == 2)
            atk = wepParam;
          else
            atk += wepParam;
        }
      }
      if (mode == 0)
        atk = atk + (int) app.scr_hensu[474 + chr] + (int) app.scr_hensu[562 + chr] + (int) app.scr_hensu[936 + chr] + (int) app.scr_hensu[968 + chr];
      return atk;
    }

    /// <summary>
    /// Same as the three-argument overload, except that add_lv is added to the level first, so a
    /// raised level can be shown without changing the record.
    /// </summary>
    private int get_equ_wep_atk(gameSystem.GameLib app, int chr, int mode, int add_lv)
    {
      int atk = 0;
      short wep = app.scr_hensu[514 + chr];
      if (wep >= 100 && wep < 180)
      {
        if (mode != 2)
          atk += (int) this.wep_str_tbl[(int) wep - 100];
        if ((int) app.scr_hensu[1694 + chr] > 0 && mode != 1)
        {
          int atkLv = this.get_wep_param(app, (int) app.scr_hensu[1694 + chr], 1) + add_lv;
          if (mode == 2)
            atk = atkLv;
          else
            atk += atkLv;
        }
      }
      if (mode == 0)
        atk = atk + (int) app.scr_hensu[474 + chr] + (int) app.scr_hensu[562 + chr] + (int) app.scr_hensu[936 + chr] + (int) app.scr_hensu[968 + chr];
      return atk;
    }

    /// <summary>
    /// Attack for any item wep and parameter index param, with the same mode rules as
    /// get_equ_wep_atk but without the per-character terms; items outside 100-179 give 0 and param
    /// 0 or below skips the level.
    /// </summary>
    private int get_wep_atk(gameSystem.GameLib app, int wep, int param, int mode, int add_lv)
    {
      int atk = 0;
      if (wep >= 100 && wep < 180)
      {
        if (mode != 2)
          atk += (int) this.wep_str_tbl[wep - 100];
        if (param > 0 && mode != 1)
        {
          int atkLv = this.get_wep_param(app, param, 1) + add_lv;
          if (mode == 2)
            atk = atkLv;
          else
            atk += atkLv;
        }
      }
      return atk;
    }

    /// <summary>
    /// Resolves list_idx to item and parameter from a held entry or an equipped slot and returns
    /// get_wep_atk with no extra level; the item range is checked there, so non-weapons give 0.
    /// </summary>
    private int get_have_wep_atk(gameSystem.GameLib app, int list_idx, int mode)
    {
      int wep;
      int param;
      if (list_idx >= 150)
      {
        int index = list_idx - 150;
        wep = (int) app.scr_hensu[514 + index];
        param = (int) app.scr_hensu[1694 + index];
      }
      else
      {
        wep = (short) (app.scr_hensu[1700 + list_idx] & (int) byte.MaxValue) + 100;
        param = app.scr_hensu[1700 + list_idx] >> 8 & (int) byte.MaxValue;
      }
      return this.get_wep_atk(app, wep, param, mode, 0);
    }

    /// <summary>
    /// As the overload above, passing add_lv on to get_wep_atk.
    /// </summary>
    private int get_have_wep_atk(gameSystem.GameLib app, int list_idx, int mode, int add_lv)
    {
      int wep;
      int param;
      if (list_idx >= 150)
      {
        int index = list_idx - 150;
        wep = (int) app.scr_hensu[514 + index];
        param = (int) app.scr_hensu[1694 + index];
      }
      else
      {
        wep = (short) (app.scr_hensu[1700 + list_idx] & (int) byte.MaxValue) + 100;
        param = app.scr_hensu[1700 + list_idx] >> 8 & (int) byte.MaxValue;
      }
      return this.get_wep_atk(app, wep, param, mode, add_lv);
    }

    /// <summary>
    /// Counts owned weapons: equipped characters 0-5 with an item other than -1 and a positive
    /// parameter index, plus held entries up to the first -1. One is subtracted for each
    /// soubi_wep_chk_tbl row whose scr_hensu variable number is non-zero and whose value is still
    /// below column 1; rows with 0 there subtract nothing. add_have_wep_item compares this count
    /// against get_now_wep_have_max.
    /// </summary>
    private int get_have_wep_num(gameSystem.GameLib app)
    {
      int count = 0;
      for (int index = 0; index < 6; ++index)
      {
        if (app.scr_hensu[514 + index] != -1 && (int) app.scr_hensu[1694 + index] > 0)
          ++count;
      }
      for (int index = 0; index < 150 && app.scr_hensu[1700 + index] != (short) -1; ++index)
        ++count;
      for (int index = 0; index < 4; ++index)
      {
        if (this.soubi_wep_chk_tbl[index][0] != 0 && (int) app.scr_hensu[this.soubi_wep_chk_tbl[index][0]] < this.soubi_wep_chk_tbl[index][1])
          --count;
      }
      return count;
    }

    /// <summary>
    /// Counts weapons of item number item_no: equipped ones with a record only in mode 0, plus held
    /// entries whose low byte is item_no - 100, stopping at the first -1.
    /// </summary>
    private int get_have_wep_num(gameSystem.GameLib app, int item_no, int mode)
    {
      int count = 0;
      if (mode == 0)
      {
        for (int index = 0; index < 6; ++index)
        {
          if ((int) app.scr_hensu[514 + index] == item_no && (int) app.scr_hensu[1694 + index] > 0)
            ++count;
        }
      }
      for (int index = 0; index < 150; ++index)
      {
        if (app.scr_hensu[1700 + index] == (short) -1)
          break;
        if ((int) (short) ((int) app.scr_hensu[1700 + index] & (int) byte.MaxValue) == item_no - 100)
          ++count;
      }
      return count;
    }

    /// <summary>
    /// True when the weapon at idx, a held entry below the list top or 150 + character, has a slot
    /// of type slot_type; only types 1-21 can match, so 0 and 22 never do, and any other idx gives
    /// false.
    /// </summary>
    private bool chk_have_wep_slot(gameSystem.GameLib app, int idx, int slot_type)
    {
      int slot = -1;
      bool found = false;
      if (idx < this.get_have_wep_list_top(app) || idx >= 150)
      {
        int param_idx = idx >= 150 ? (int) app.scr_hensu[1694 + (idx - 150)] : (int) (app.scr_hensu[1700 + idx] >> 8 & (int) byte.MaxValue);
        for (int index = 0; index < 4; ++index)
        {
          slot = this.get_wep_param(app, param_idx, 10 + index);
          if (slot > 0 && slot < 22 && slot == slot_type)
          {
            found = true;
            break;
          }
        }
      }
      return found;
    }

    /// <summary>
    /// Returns the position 0-3 of the first slot whose type equals slot_type, or -1. Unlike
    /// chk_have_wep_slot, type 0 can match, so slot_type 0 finds the first empty slot.
    /// </summary>
    private int chk_have_wep_slot_pos(gameSystem.GameLib app, int idx, int slot_type)
    {
      int slot = -1;
      int pos = -1;
      if (idx < this.get_have_wep_list_top(app) || idx >= 150)
      {
        int param_idx = idx >= 150 ? (int) app.scr_hensu[1694 + (idx - 150)] : (int) (app.scr_hensu[1700 + idx] >> 8 & (int) byte.MaxValue);
        for (int index = 0; index < 4; ++index)
        {
          slot = this.get_wep_param(app, param_idx, 10 + index);
          if (slot >= 0 && slot < 22 && slot == slot_type)
          {
            pos = index;
            break;
          }
        }
      }
      return pos;
    }

    /// <summary>
    /// Index of the first -1 in the held list, which equals the number of held entries while the
    /// list is packed; 150 when it is full.
    /// </summary>
    private int get_have_wep_list_top(gameSystem.GameLib app)
    {
      int top = 150;
      for (int index = 0; index < 150; ++index)
      {
        if (app.scr_hensu[1700 + index] == (short) -1)
        {
          top = index;
          break;
        }
      }
      return top;
    }

    /// <summary>
    /// Finds a held entry whose whole 16-bit value equals item, so item must be in packed form
    /// (parameter &lt;&lt; 8) | (item number - 100), e.g. 773; returns -1 when absent.
    /// </summary>
    private int get_have_wep_list_idx(gameSystem.GameLib app, int item)
    {
      int result = -1;
      for (int index = 0; index < 150; ++index)
      {
        if (app.scr_hensu[1700 + index] != (short) -1 && (app.scr_hensu[1700 + index] & (int) ushort.MaxValue) == item)
        {
          result = index;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Adds a weapon to the held list and returns its list index, or -1 when the count limit is
    /// reached or no record is free. Mode 0 creates a record: the low 16 bits of item are the item
    /// number and para optionally gives the level, then up to four (slot type, value) pairs. Any
    /// other mode creates no record and only appends an entry for an existing one whose parameter
    /// index is in bits 16-31 of item.
    /// </summary>
    private int add_have_wep_item(gameSystem.GameLib app, int item, int mode, params short[] para)
    {
      int result = -1;
      short[] work = new short[8]
      {
        (short) 0,
        (short) 0,
        (short) 0,
        (short) 0,
        (short) 0,
        (short) 0,
        (short) 0,
        (short) 0
      };
      if (mode == 0)
        this.wep_work_err_chk(app);
      if (this.get_have_wep_num(app) + 1 <= this.get_now_wep_have_max(app))
      {
        int listTop = this.get_have_wep_list_top(app);
        if (mode == 0)
        {
          int itemNo = item & (int) ushort.MaxValue;
          int workIdx = this.get_empty_wep_work(app);
          if (workIdx >= 0 && listTop >= 0)
          {
            work[0] = (short) 0;
            work[1] = (short) 0;
            work[2] = (short) 0;
            work[3] = (short) 0;
            work[4] = (short) 0;
            work[5] = (short) 0;
            work[6] = (short) 0;
            work[7] = (short) 0;
            // para[0] is the level (12 bits); pair n, para[2n+1] and para[2n+2], sets slot-type
            // field 10+n and its value field 2+n, matching get_wep_param_chk. Pairs are read
            // whole, so para must hold whole pairs; e.g. {3, 5, 10} gives level 3, slot type 5 in
            // word 6's high byte and value 10 in word 2's high byte.
            if (para.Length > 0)
            {
              work[1] = (short) ((int) para[0] & 4095);
              if (para.Length > 1)
              {
                work[2] = (short) ((int) (sbyte) ((int) para[2] & (int) byte.MaxValue) << 8);
                work[6] |= (short) ((int) (sbyte) ((int) para[1] & (int) byte.MaxValue) << 8);
              }
              if (para.Length > 3)
              {
                work[3] = (short) ((int) (sbyte) ((int) para[4] & (int) byte.MaxValue) << 8);
                work[6] |= (short) (sbyte) ((int) para[3] & (int) byte.MaxValue);
              }
              if (para.Length > 5)
              {
                work[4] = (short) ((int) (sbyte) ((int) para[6] & (int) byte.MaxValue) << 8);
                work[7] |= (short) ((int) (sbyte) ((int) para[5] & (int) byte.MaxValue) << 8);
              }
              if (para.Length > 7)
              {
                work[5] = (short) ((int) (sbyte) ((int) para[8] & (int) byte.MaxValue) << 8);
                work[7] |= (short) (sbyte) ((int) para[7] & (int) byte.MaxValue);
              }
            }
            // Writes all 8 words at once; word 0 becomes 0, so the record stops counting as free.
            Array.Copy((Array) work, 0, (Array) app.scr_hensu, 1850 + workIdx * 8, work.Length);
            int paramIdx = workIdx + 1;
            // E.g. record 2 (parameter 3) for item 105 stores (3 << 8) | 5 = 773 at the list top.
            app.scr_hensu[1700 + listTop] = (short) ((paramIdx & (int) byte.MaxValue) << 8 | itemNo - 100 & (int) byte.MaxValue);
            result = listTop;
          }
        }
        else
        {
          int itemNo = item & (int) ushort.MaxValue;
          // Bits 16-31 carry the existing parameter index; only its low byte is stored, as in mode
          // 0.
          int paramIdx = item >> 16 & (int) ushort.MaxValue;
          app.scr_hensu[1700 + listTop] = (short) ((paramIdx & (int) byte.MaxValue) << 8 | itemNo - 100 & (int) byte.MaxValue);
          result = listTop;
        }
      }
      return result;
    }

    /// <summary>
    /// Removes held entry list_idx and shifts later entries down so the list stays packed; mode 0
    /// also frees the entry's record, while other modes leave the record in place.
    /// </summary>
    private void del_have_wep_item(gameSystem.GameLib app, int list_idx, int mode)
    {
      if (list_idx < 0 || app.scr_hensu[1700 + list_idx] == (short) -1)
        return;
      if (mode == 0)
      {
        int ofs = ((int) (short) (app.scr_hensu[1700 + list_idx] >> 8 & (int) byte.MaxValue) - 1) * 8;
        if (ofs >= 0 && ofs < 1200)
        {
          app.scr_hensu[1850 + ofs] = (short) -1;
          for (int slot = 1; slot < 8; ++slot)
            app.scr_hensu[1850 + ofs + slot] = (short) 0;
        }
      }
      app.scr_hensu[1700 + list_idx] = (short) -1;
      // Each empty position takes the next non-empty entry by swapping, so order is kept; e.g.
      // [A,B,C,-1] after deleting index 0 becomes [B,C,-1,-1].
      for (int emptyIdx = list_idx; emptyIdx < 150; ++emptyIdx)
      {
        if (app.scr_hensu[1700 + emptyIdx] == (short) -1)
        {
          for (int nextIdx = emptyIdx + 1; nextIdx < 150; ++nextIdx)
          {
            if (app.scr_hensu[1700 + nextIdx] != (short) -1)
            {
              int tmp = (int) app.scr_hensu[1700 + emptyIdx];
              app.scr_hensu[1700 + emptyIdx] = app.scr_hensu[1700 + nextIdx];
              app.scr_hensu[1700 + nextIdx] = (short) tmp;
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Two-step delete: mode 0 frees the record and marks the entry -1 without closing the gap, so
    /// several entries can be removed by their original indices; any other mode then packs the
    /// whole list. Until that packing call, get_have_wep_list_top and the counts stop at the first
    /// hole and miss the entries after it.
    /// </summary>
    private void del_have_wep_item_list(gameSystem.GameLib app, int list_idx, int mode)
    {
      if (mode == 0)
      {
        if (list_idx < 0 || app.scr_hensu[1700 + list_idx] == (short) -1)
          return;
        int ofs = ((int) (short) (app.scr_hensu[1700 + list_idx] >> 8 & (int) byte.MaxValue) - 1) * 8;
        if (ofs >= 0 && ofs < 1200)
        {
          app.scr_hensu[1850 + ofs] = (short) -1;
          for (int index = 1; index < 8; ++index)
            app.scr_hensu[1850 + ofs + index] = (short) 0;
        }
        app.scr_hensu[1700 + list_idx] = (short) -1;
      }
      else
      {
        for (int emptyIdx = 0; emptyIdx < 150; ++emptyIdx)
        {
          if (app.scr_hensu[1700 + emptyIdx] == (short) -1)
          {
            for (int nextIdx = emptyIdx + 1; nextIdx < 150; ++nextIdx)
            {
              if (app.scr_hensu[1700 + nextIdx] != (short) -1)
              {
                int tmp = (int) app.scr_hensu[1700 + emptyIdx];
                app.scr_hensu[1700 + emptyIdx] = app.scr_hensu[1700 + nextIdx];
                app.scr_hensu[1700 + nextIdx] = (short) tmp;
                break;
              }
            }
          }
        }
      }
    }
}
