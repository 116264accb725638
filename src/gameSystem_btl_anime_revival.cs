/*
 * Battle helpers that draw rising damage digits, map battle areas to character indices, request
 * normal-attack hit effects, revive a fallen character and test whether a skill may be picked.
 * Characters are indexed with players first (0 to btl_ply_max-1) and then enemies, so an enemy's
 * slot in per-monster tables is idx - btl_ply_max; areas below 6 are on the player side and 6 and
 * up on the enemy side. Effects use a full choice only when auto battle is off and
 * sys_save[KEY_DIR_8] is at least 1; otherwise effect 88 is requested. All state lives in the
 * GameLib tables, apart from the now_act_ply_* fields set by btl_nor_atk_efe_set.
 */
using UnityEngine;
public partial class gameSystem
{
  // Per monster image (0-2), three entries: the effect of its attack, the frames it adds to the
  // attack, and nonzero when it flinches when hit.
  short[] btl_mon_atk_efe_dat = { 7, 0, 1, 7, 0, 1, 7, 0, 1 };
  // Rise of each digit of a long damage number over its 29 frames (btl_kazu_ani_draw).
  sbyte[] dam_move2 = { 0, 6, 11, 15, 18, 20, 21, 21, 20, 18, 15, 11, 6, 0, 3, 5, 6, 6, 5, 3, 0, 1, 2, 2, 1, 0, 0, 0, 0 };
  /// <summary>
  /// The tag_idx parameter of btl_nor_atk_efe_set hides this field inside that method.
  /// </summary>
  int[] tag_idx;
  // Hit effect of a normal attack by weapon type (get_btl_atk_efe_no); none listed: every type
  // takes the plain hit 7.
  short[] nor_atk_efe_no_tbl = { };
  // Effect that flies from the attacker by weapon type (-1 none); type 0 has none.
  int[] mov_efe_no = { -1 };
  /// <summary>
  /// Draws up to 9 digits of damage entry idx, right to left, and advances each digit's animation
  /// by one step per call. Per digit, btl_dam_moji holds [0] the pattern, [1] the frame and [2] a
  /// delay.
  /// </summary>
  void btl_kazu_ani_draw(GameLib app, int idx, int psX, int psY, int keta, int col, int img_no)
  {
    int anime_idx = 0;
    int add_val = 0;
    int anime_offset = 1;
    // Centers the number by moving to the rightmost digit: keta 3 at psX 100 gives 132, so digits
    // land at 116, 84 and 52. With keta 0 the shift is -16 and only one digit is drawn.
    psX += 32 * (keta - 1) >> 1;
    do
    {
      // Digits still on frame 0 are drawn lower by add_val, which grows 0, 1, 3, 7 over successive
      // such digits because anime_offset doubles each time.
      if (app.btl_dam_moji[idx][anime_idx][1] == 0)
      {
        draw_ptn_sub_rgb(app, app.btl_dam_moji[idx][anime_idx][0], psX - 16, psY - dam_move2[app.btl_dam_moji[idx][anime_idx][1]] + add_val, num_size_tbl2[img_no, 0], num_size_tbl2[img_no, 0], 0, ptn_col_tbl[col]);
        add_val = add_val + anime_offset;
        anime_offset = anime_offset + anime_offset;
      }
      else
        draw_ptn_sub_rgb(app, app.btl_dam_moji[idx][anime_idx][0], psX - 16, psY - dam_move2[app.btl_dam_moji[idx][anime_idx][1]], num_size_tbl2[img_no, 0], num_size_tbl2[img_no, 0], 0, ptn_col_tbl[col]);
      // The delay is tested before it is decremented, so a delay of 1 costs one call before the
      // frame starts moving; frame -1 stays frozen.
      if ((app.btl_dam_moji[idx][anime_idx][1] < 28) && (app.btl_dam_moji[idx][anime_idx][1] != -1) && (app.btl_dam_moji[idx][anime_idx][2] <= 0))
        app.btl_dam_moji[idx][anime_idx][1]++;
      if (app.btl_dam_moji[idx][anime_idx][2] > 0)
        app.btl_dam_moji[idx][anime_idx][2]--;
      psX -= 18 + 14;
      if (keta != 0)
        keta--;
      anime_idx++;
      if (anime_idx == 9)
        break;
    } while (keta != 0);
  }
  /// <summary>
  /// Overwrites the 22 entries of monster row idx, from row tag when mode is 0 and from
  /// monster_dat_tbl_uni otherwise.
  /// </summary>
  void monster_data_copy(GameLib app, int idx, int tag, int mode)
  {
    int loop_cnt;
    if (mode == 0)
    {
      for (loop_cnt = 0; loop_cnt < 22; loop_cnt++)
        app.monster_dat_tbl[idx][loop_cnt] = app.monster_dat_tbl[tag][loop_cnt];
    }
    else
    {
      for (loop_cnt = 0; loop_cnt < 22; loop_cnt++)
        app.monster_dat_tbl[idx][loop_cnt] = app.monster_dat_tbl_uni[loop_cnt];
    }
  }
  /// <summary>
  /// Returns the character standing in an area: for areas below 6, the first player whose
  /// btl_chr_area matches, or -1 if none; for enemy areas, the area_emy_idx_tbl entry.
  /// </summary>
  int area_chr_idx_get(GameLib app, int area)
  {
    int ret = -1, loop_cnt;
    if (area < 6)
    {
      for (loop_cnt = 0; loop_cnt < app.btl_ply_max; loop_cnt++)
      {
        if (area == app.btl_chr_area[loop_cnt])
        {
          ret = loop_cnt;
          break;
        }
      }
    }
    else if (area >= 6)
      ret = app.area_emy_idx_tbl[area - 6];
    return ret;
  }
  /// <summary>
  /// Areas 6 to 14 read area_emy_idx_tbl; a player area below btl_ply_max is returned unchanged as
  /// the index; anything else yields btl_ply_max, e.g. area 5 with 4 players gives 4.
  /// </summary>
  int area_emy_idx_get(GameLib app, int area)
  {
    if ((area >= 6) && (area < 15))
      return app.area_emy_idx_tbl[area - 6];
    else if ((area < 6) && (area < app.btl_ply_max))
      return area;
    return app.btl_ply_max;
  }
  /// <summary>
  /// Player areas always report 1; an enemy area reports 1 only when its table entry is not -1.
  /// </summary>
  int area_chr_chk(GameLib app, int area, int mode)
  {
    int ret = 0;
    if (area >= 6)
    {
      if (app.area_emy_idx_tbl[area - 6] != -1)
        ret = 1;
    }
    else
      ret = 1;
    return ret;
  }
  /// <summary>
  /// Requests the hit effect of a normal attack by use_idx on target tag_idx and returns the index
  /// of the last effect requested. The hit waits 14 + wait_ofs frames after atk_btl_wait for
  /// players, and skp plus the image's extra frames for monsters.
  /// </summary>
  int btl_nor_atk_efe_set(GameLib app, int use_idx, int tag_idx, int wait_ofs, Vector3 ofs_vec)
  {
    int efe_idx = -1;
    int type, wait = 14 + wait_ofs;
    int skp = 20;
    // tag_idx is one-based here: effect_request receives it as is, while the position, size and
    // vector helpers take tag_idx - 1.
    efe_pos_set(app, tag_idx - 1, 0);
    if (use_idx < app.btl_ply_max)
    {
      now_act_ply_obj_idx = (byte)app.scr_hensu[1050 + app.btl_chr_area[use_idx]];
      now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[use_idx]]];
      now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[1050 + app.btl_chr_area[use_idx]]];
      now_act_ply_pos = new Vector3(app.btl_chr_pos_dat[use_idx, 0] + (app.btl_chr_pos[use_idx] * 0.6f), app.btl_chr_pos_dat[use_idx, 1], app.btl_chr_pos_dat[use_idx, 2]);
      now_act_ply_scale = new Vector3(app.btl_chr_scale[use_idx, 0], app.btl_chr_scale[use_idx, 1], app.btl_chr_scale[use_idx, 2]);
      type = get_wep_type(app, app.scr_hensu[1050 + app.btl_chr_area[use_idx]], 0);
      // With flag 1073741824 set or an object index of 6 or more, the weapon type is ignored and
      // the plain hit 7 (or 88) is used.
      if (((btl_flg_chk(app, use_idx, 1073741824, 2) != 0) || (app.scr_hensu[1050 + app.btl_chr_area[use_idx]] >= 6)))
      {
        if (!app.btl_auto_flg && (app.sys_save[KEY_DIR_8] >= 1))
          efe_idx = effect_request(7, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, app.atk_btl_wait + wait, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1), 0);
        else
          efe_idx = effect_request(88, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, app.atk_btl_wait + wait, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1), 0);
      }
      else
      {
        efe_idx = effect_request(get_btl_atk_efe_no(app, type), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, app.atk_btl_wait + wait, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1), 0);
        // The flying effect starts after only wait_ofs, without the 14 frames, aims at the target
        // offset by ofs_vec, and replaces the hit's index as the return value.
        if ((mov_efe_no[type] != -1) && (!app.btl_auto_flg && (app.sys_save[KEY_DIR_8] >= 1)))
          efe_idx = effect_request(mov_efe_no[type], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, app.atk_btl_wait + wait_ofs, btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1) + ofs_vec, 0);
      }
    }
    else
    {
      // Enemy numbers 6 and 10 double the delay to 40 and lengthen btlaniTime to match.
      if ((app.btl_emy_no[use_idx - app.btl_ply_max] == 6) || (app.btl_emy_no[use_idx - app.btl_ply_max] == 10))
      {
        skp = 40;
        app.btlaniTime += 40;
      }
      now_act_ply_obj_idx = (byte)(8 + (use_idx - app.btl_ply_max));
      now_act_ply_obj = GSYS.cobj_data_obj[8 + (use_idx - app.btl_ply_max)];
      if (!app.btl_auto_flg && (app.sys_save[KEY_DIR_8] >= 1))
      {
        // Image 1, for example, reads entries 3 and 4: effect 7 and 0 extra frames, so the hit
        // waits 20 frames.
        app.btlaniTime += btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3 + 1];
        efe_idx = effect_request(btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, skp + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3 + 1], btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1), 0);
        sub_chr_effect_req_chk(app, btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3], use_idx, tag_idx - 1, skp + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3 + 1], 1, 1);
      }
      else
      {
        efe_idx = effect_request(88, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag_idx, skp + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3 + 1], btl_efe_size_get(app, tag_idx - 1), tag_pos_vec_get(app, use_idx), tag_pos_vec_get(app, tag_idx - 1), 0);
        sub_chr_effect_req_chk(app, 88, use_idx, tag_idx - 1, skp + btl_mon_atk_efe_dat[app.btl_chr_img_no[use_idx] * 3 + 1], 1, 1);
      }
    }
    return efe_idx;
  }
  /// <summary>
  /// Returns 88 with effects reduced; otherwise the table entry for types 0-5 that it covers, else
  /// 7. With the table empty this is always 7.
  /// </summary>
  int get_btl_atk_efe_no(GameLib app, int ply)
  {
    int ret;
    if (!app.btl_auto_flg && (app.sys_save[KEY_DIR_8] >= 1))
    {
      ret = 7;
      if (ply < 6)
      {
        if (ply >= nor_atk_efe_no_tbl.Length)
          ret = 7;
        else
          ret = nor_atk_efe_no_tbl[ply];
      }
    }
    else
      ret = 88;
    return ret;
  }
  /// <summary>
  /// Brings character idx back to life with dat percent of max HP and puts it back in the action
  /// queue and on its area.
  /// </summary>
  void revival_set(GameLib app, int idx, int dat)
  {
    int loop;
    bool flg = false;
    // When this holds, neither queue table is written for idx.
    if (((app.btl_chr_flg2[idx] & USER_KEY_BUTTON_MAX) != 0) && (btl_stat_chk(app, idx, 8192) != 0))
      flg = true;
    // Integer percentage rounding down: max 250 at dat 30 gives 75. A dat of 0 or less gives 1 HP,
    // capped at max.
    if (dat > 0)
      app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
    else
    {
      app.btl_chr_hp[idx] = 1;
      if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
        app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
    }
    app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
    // Keeps only the listed bits of each flag word and clears every other bit and the status.
    app.btl_chr_flg[idx] &= 33554432;
    app.btl_chr_flg2[idx] &= -1925184512;
    app.btl_chr_flg3[idx] &= 0x10094;
    app.btl_chr_stat[idx] = 0;
    app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_26;
    app.btl_chr_death--;
    // Written after btl_chr_death drops, so the slot follows the living characters: max 8 and 3
    // dead gives 2 and slot 5.
    if (!flg)
      app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
    if (idx < app.btl_ply_max)
    {
      // For areas 0-2, the object at area + 3 is the partner shown with the character and is
      // rescaled and ended with it.
      if (btl_vector_flg_chk(app, idx) != 0)
      {
        app.btl_chr_vector[idx] = 0;
        M_postScale(app.scr_hensu[1050 + app.btl_chr_area[idx]], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
        if ((app.btl_chr_area[idx] < 3) && (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1))
          M_postScale(app.scr_hensu[1050 + app.btl_chr_area[idx] + 3], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
      }
      if (app.btl_efe_obj_id_ijou[idx] != null)
        app.btl_efe_obj_id_ijou[idx].active = false;
      loop = app.scr_hensu[1050 + app.btl_chr_area[idx]];
      obj_ani_end_set(app, 3, loop, 1);
      app.btl_ply_death--;
      if ((app.btl_chr_area[idx] < 3) && (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1))
      {
        loop = app.scr_hensu[1050 + app.btl_chr_area[idx] + 3];
        if (loop != -1)
          obj_ani_end_set(app, 3, loop, 1);
        // The flip is stored in scale and scale_kp after M_postScale above, so it applies to later
        // scaling.
        if (((app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] >= 6) && (hanten_otomo_chk(app.scr_hensu[248 + (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] - 6)]) != 0)))
        {
          app.btl_chr_scale[idx, 0] *= -1;
          app.btl_chr_scale_kp[idx, 0] = app.btl_chr_scale[idx, 0];
        }
      }
      // A nonzero equipment effect 111 value raises all parameters on revival.
      loop = soubi_kouka_chk(app, idx, 111);
      if (loop != 0)
        para_all_up_set(app, idx, loop, 0);
      jskill_chk(app, idx, 0);
    }
    else
    {
      if (app.btl_chr_vector[idx] != 0)
        app.btl_chr_vector[idx] = 0;
      // Rebuilds the enemy scale as data entry 2 times the default size over 100, with x negated;
      // a flip check on the low byte of entry 0 may negate it back.
      app.btl_chr_scale[idx, 0] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * btl_mon_def_size_get(app, idx - app.btl_ply_max, 0) / 100.0f * -1;
      app.btl_chr_scale[idx, 1] = app.monster_dat_tbl[idx - app.btl_ply_max][2] * btl_mon_def_size_get(app, idx - app.btl_ply_max, 1) / 100.0f;
      if (hanten_emy_chk(((app.monster_dat_tbl[idx - app.btl_ply_max][0] < 0) ? -1 : (app.monster_dat_tbl[idx - app.btl_ply_max][0] & 0xff))) != 0)
        app.btl_chr_scale[idx, 0] *= -1;
      // With scr_hensu[317] at 171, enemies other than number 2 get unit scale and a camera alpha
      // reset instead.
      if ((app.scr_hensu[317] == 171) && (app.btl_emy_no[idx - app.btl_ply_max] != 2))
      {
        M_postScale(8 + idx - app.btl_ply_max, 1.0f, 1.0f, 1.0f);
        btl_cam_alpha_tra_reset(app, 2);
        app.non_pos_reset_flg = true;
      }
      else
        M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
      app.btl_mst_max++;
      app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
      app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - app.btl_ply_max][13];
      // Registers the enemy on its area again before its 20 event counters and checks are cleared.
      area_emy_idx_set(app, app.btl_chr_area[idx], idx, app.btl_chr_size[idx]);
      for (loop = 0; loop < 20; loop++)
      {
        app.btl_mon_ev_cnt[idx - app.btl_ply_max][loop] = 0;
        app.btl_mon_ev_chk[idx - app.btl_ply_max][loop] = false;
      }
      if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16) != 0)
        app.btl_chr_flg2[idx] |= 262144;
    }
    // Mirrors the queue write above into the backup queue at the same slot.
    if (!flg)
      app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
  }
  /// <summary>
  /// Returns 0 when skill_no may be chosen and 1 when it may not. For modes other than 1 it can
  /// also return 2 for too little SP and 3 when chr_zoku_chk fails.
  /// </summary>
  int skill_use_chk(GameLib app, int chr, int skill_no, int sp, int mode)
  {
    int chk = 0, use_idx;
    int loop_cnt, need_sp;
    int no_sel_chk = 1;
    // While another skill is preselected, every other skill is refused at once.
    if ((app.btl_skl_use_select != -1) && (app.btl_skl_use_select != (short)skill_no))
      return no_sel_chk;
    if (chk == 0)
    {
      if (mode == 1)
      {
        use_idx = btl_tairetu_idx_get(app, chr);
        if ((skill_data_tbl[skill_no][10] == 272) && (app.btl_chr_area[use_idx] < 3))
          chk = no_sel_chk;
        else
        {
          need_sp = ace_shouhi_sp_get(app, use_idx, skill_data_tbl[skill_no][0], skill_no);
          if (sp < need_sp)
            chk = no_sel_chk;
          else if (((skill_data_tbl[skill_no][12] == -6) && (living_chr_get(app, 0) <= 1)) && (skill_data_tbl[skill_no][9] != 22))
            chk = no_sel_chk;
          else if ((skill_no >= 101) && (skill_no < 113))
          {
            for (loop_cnt = 0; loop_cnt < app.btl_ply_max; loop_cnt++)
            {
              if (app.skill_cool_time[loop_cnt, skill_no] != 0)
                chk = no_sel_chk;
            }
            if ((chk != no_sel_chk) && (app.btl_chr_area[use_idx] >= 3))
            {
              if (app.main_koudou_data[0, 3] == skill_no)
                chk = no_sel_chk;
            }
          }
          else if (app.skill_cool_time[use_idx, skill_no] != 0)
            chk = no_sel_chk;
        }
      }
      else
      {
        // Only skills with entry 3 equal to 10 or 12, or 250 or 133 in entry 9 or 10, pass this
        // mode.
        if (((skill_data_tbl[skill_no][3] != 10) && (skill_data_tbl[skill_no][3] != 12) && (skill_data_tbl[skill_no][9] != 250) && (skill_data_tbl[skill_no][10] != 250) && (skill_data_tbl[skill_no][9] != 133) && (skill_data_tbl[skill_no][10] != 133)))
          chk = no_sel_chk;
        else if (sp < ace_shouhi_sp_get(app, btl_narabi_idx_get(app, chr), skill_data_tbl[skill_no][0], skill_no))
          chk = 2;
        // Runs after an SP shortage too, so 3 replaces 2 when both apply.
        if ((chk != no_sel_chk) && (chr_zoku_chk(app, chr, skill_no) == 0))
          chk = 3;
      }
    }
    return chk;
  }
}
