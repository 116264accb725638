/*
 * Queues 2D particle effects into a 100-slot table on GameLib and plays each one after its own
 * frame delay. It also helps semi-auto battle by rewriting party members' commands and building
 * the label for one member's chosen action. draw_2d_req_init must clear the table first, because a
 * slot counts as free only while its effect number is -1. draw_2d_req fills free slots, either
 * with one effect or with a chain from anime_link_tbl, and draw_2d_req_draw counts the slots down
 * and spawns them on layer 2. semi_auto_com_chk and semi_auto_msg_get share the command at
 * scr_hensu[984 + id] and the chosen number at scr_hensu[992 + id], where id is read from
 * scr_hensu[1050 + area].
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class gameSystem : System.Object {

    // Effect chains by effect number - 5100 (draw_2d_req): (effect, wait) pairs ended by -1. Only
    // the gacha's reveals are asked for: 5182 + n shows a weapon pull, 5187 + n a ring pull, n the
    // rolled tier (one higher outside the ticket pull, gatya_play gameSystem_gatya_play_top_obj.cs); each puts up the two
    // effects its skip deletes again (efe_name_tbl, gameSystem_kakin_chk_ctrl.cs).
    private int[][] anime_link_tbl = {
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
        null, null,
        new int[] { 411, 0, 412, 0, -1 }, new int[] { 413, 0, 417, 0, -1 }, new int[] { 414, 0, 422, 0, -1 },
        new int[] { 415, 0, 427, 0, -1 }, new int[] { 416, 0, 432, 0, -1 },
        new int[] { 406, 0, 412, 0, -1 }, new int[] { 407, 0, 417, 0, -1 }, new int[] { 408, 0, 422, 0, -1 },
        new int[] { 409, 0, 427, 0, -1 }, new int[] { 410, 0, 432, 0, -1 },
    };


    
    
    /// <summary>
    /// Puts each effect in the lowest free slot; when all 100 slots are taken, the effect is
    /// dropped without notice. Numbers of 5100 and up expand to the chain in row efe_no - 5100, so
    /// that row must hold a chain, and the waits come from the table instead of the wait argument.
    /// </summary>
    private void draw_2d_req(GameLib app, int efe_no, int x, int y, int wait = 0)
    {
		int i, j;

		if (efe_no >= 5100) {
			int k = efe_no - 5100;
			// Stops at the -1 that ends the row. For 5184, row 84 is {414, 0, 422, 0, -1}, which
			// queues 414 and then 422 at the same x and y, both with no wait.
			for (i = 0; anime_link_tbl[k][i * 2] != -1; i++)
			{
				efe_no = anime_link_tbl[k][i * 2];
				// Negative entries are taken by their absolute value.
				if (efe_no < 0)
					efe_no *= -1;

				for (j = 0; j < 100; j++)
				{
					if (app.draw_2d_req_efe_tbl[j][0] == -1)
					{
						app.draw_2d_req_efe_tbl[j][0] = efe_no;
						app.draw_2d_req_efe_tbl[j][1] = x;
						app.draw_2d_req_efe_tbl[j][2] = y;
						app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[k][1 + i * 2];
						// Counts only chained effects that found a slot; single requests below
						// leave req_efe_idx unchanged.
						req_efe_idx++;
                    break;

					}
				}
			}
		}
		else
		{
			for (i = 0; i < 100; i++)
            {
				if (app.draw_2d_req_efe_tbl[i][0] == -1)
				{
					app.draw_2d_req_efe_tbl[i][0] = efe_no;
					app.draw_2d_req_efe_tbl[i][1] = x;
					app.draw_2d_req_efe_tbl[i][2] = y;
					app.draw_2d_req_efe_tbl[i][3] = wait;
                    break;
				}
			}
		}
	}

    /// <summary>
    /// Marks all 100 slots free and resets both request counters and the star-3 delete flag. Must
    /// run before any request, since a slot is free only when its effect number is -1.
    /// </summary>
    private void draw_2d_req_init(GameLib app)
    {
		int i;

		for (i = 0; i < 100; i++)
        {
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}

		req_efe_idx = 0;
		req_efe_idx2 = 0;
		req_star3_efe_delete = false;
	}

    private void draw_2d_req_draw(GameLib app)
    {
		draw_2d_req_draw_sub(app, 2);
	}

    /// <summary>
    /// Each call is one tick. A slot with wait 0 is spawned as a 2D particle and freed; any other
    /// slot loses one from its wait, so a request with wait 2 spawns on the third call. cam_layer
    /// is switched to the given layer for the spawns and then restored.
    /// </summary>
    private void draw_2d_req_draw_sub(GameLib app, int layer)
    {
		int i, k = cam_layer;

		cam_layer = layer;
		for (i = 0; i < 100; i++)
        {
			if (app.draw_2d_req_efe_tbl[i][0] != -1)
			{
				if (app.draw_2d_req_efe_tbl[i][3] == 0)
				{
					efe_particle_set(app.draw_2d_req_efe_tbl[i][0], app.draw_2d_req_efe_tbl[i][1], app.draw_2d_req_efe_tbl[i][2], 0.0f, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), "2D");
					app.draw_2d_req_efe_tbl[i][0] = -1;
				}
				else
					app.draw_2d_req_efe_tbl[i][3]--;

			}
		}
		cam_layer = k;
	}

    /// <summary>
    /// Once scr_hensu[KEY_DIR_6] reaches 95, rewrites each party member's command by area. Areas 0
    /// to 2 turn Item (1) and Support (7) into Attack (3); areas 3 and up turn Guard (0), Attack
    /// (3) and Flee (4) into Support (7). Other commands stay, and the codes are as labelled by
    /// semi_auto_msg_get.
    /// </summary>
    private void semi_auto_com_chk(GameLib app)
    {
        int i;
		short s1;
		short s2;

		if (app.scr_hensu[KEY_DIR_6] >= 95)
        {
			for (i = 0; i < app.btl_ply_max; i++)
            {
				s1 = (short) (1050 + app.btl_chr_area[i]);
				s2 = (short) app.scr_hensu[s1];
				if (app.btl_chr_area[i] < 3)
                {
					if (app.scr_hensu[984 + s2] == 1)
						app.scr_hensu[984 + s2] = 3;
					else
                    {
						if (app.scr_hensu[984 + s2] == 7)
							app.scr_hensu[984 + s2] = 3;

					}
				}
				else
                {
					if (app.scr_hensu[984 + s2] == 0 || app.scr_hensu[984 + s2] == 3)
						app.scr_hensu[984 + s2] = 7;
					else
                    {
						if (app.scr_hensu[984 + s2] == 4)
							app.scr_hensu[984 + s2] = 7;
					}
				}
			}
		}
	}

    /// <summary>
    /// Builds app.semi_auto_msg for the member at idx from its command and chosen number. When a
    /// skill gets checked, it also overwrites app.btl_com_dat.
    /// </summary>
    private void semi_auto_msg_get(GameLib app, int idx)
    {
		int i, j;
		short s;
		int flg, hp;

		s = (short)(app.scr_hensu[1050 + app.btl_chr_area[idx]]);
		// Fills the list by a kind chosen from the number: below 69 each attribute in use_zoku_tbl
		// is tried alone, stopping at the first whose list holds the chosen number; 69 to 112 use
		// kind 5, and higher numbers use kind 14.
		if (app.scr_hensu[992 + s] < 69)
        {
			use_zoku_set(app, s, 0);
			for (j = 0; j < app.use_zoku_max; j++)
			{
				use_skill_list_set(app, 1 << app.use_zoku_tbl[j], s, 1);

				if (have_item_list_idx_get(app, app.scr_hensu[992 + s]) != -1)
					break;

			}
		}
		else
        {
			if (app.scr_hensu[992 + s] < 113)
			{
				use_skill_list_set(app, -1, s, 5);
			}
			else
				use_skill_list_set(app, 1 << app.use_zoku_tbl[0], s, 14);
		}
		
		app.semi_auto_msg = "";
		if (app.scr_hensu[984 + s] == 3)
		{
			if (japan) app.semi_auto_msg += "通常攻撃";
			else app.semi_auto_msg += "Attack";
		}
		else if (app.scr_hensu[984 + s] == 0)
		{
			if (japan) app.semi_auto_msg += "防御";
			else app.semi_auto_msg += "Guard";
		}
		else if (app.scr_hensu[984 + s] == 4)
		{
			if (japan) app.semi_auto_msg += "逃走";
			else app.semi_auto_msg += "Flee";
		}
		else if (app.scr_hensu[984 + s] == 7)
		{
			if (japan) app.semi_auto_msg += "援護";
			else app.semi_auto_msg += "Support";
		}
		else
		{
			if (app.scr_hensu[984 + s] == 1)
			{
				// Item command: the list is rebuilt from item ids 0 to 99 that have scr_flg[660 +
				// id] above 0 and bit 128 set in item_dat_tbl. The item is named only if it is
				// among them.
				app.have_item_list_max = 0;
				for (j = 0; j < 100; j++)
				{
					if (app.scr_flg[660 + j] > 0 && (item_dat_tbl[j][0] & 128) != 0)
						app.have_item_list[app.have_item_list_max++] = (short)j;
				}
				j = have_item_list_idx_get(app, app.scr_hensu[992 + s]);
				if (japan)
				{
					if (j != -1) app.semi_auto_msg += item_nam_tbl[app.scr_hensu[992 + s]];
					else app.semi_auto_msg += "アイテム";
				}
				else
				{
					if (j != -1) app.semi_auto_msg += e_item_nam_tbl[app.scr_hensu[992 + s]];
					else app.semi_auto_msg += "Item";
				}
			}
			else if (app.scr_hensu[984 + s] == 99 || app.scr_hensu[984 + s] == 2)
			{
				// flg set to 1 means the skill is not named and a generic Magic or Skill label is
				// used instead.
				flg = 0;
				int n = 0;
                if (app.scr_hensu[992 + s] < 113)
				{
					if (app.scr_hensu[992 + s] < 69)
                    {
						// Unlike the first lookup, all attributes are OR'd into one mask; for
						// example, attributes 0 and 2 give mask 5.
						use_zoku_set(app, s, 0);
						for (j = 0; j < app.use_zoku_max; j++)
							n |= (1 << app.use_zoku_tbl[j]);

						use_skill_list_set(app, n, s, 1);
					}
					else
                    {
						if (app.scr_hensu[992 + s] < 101)
						{
							use_skill_list_set(app, n, s, 5);
						}
						else
							use_skill_list_set(app, n, s, KEY_DIR_5);
					}

					j = have_item_list_idx_get(app, app.scr_hensu[992 + s]);
					if (j != -1)
					{
						// A skill whose field 9 is KEY_DIR_8 is rejected while living_chr_get plus
						// jyogai_chk equals btl_ply_max. One whose field 9 is 0x75 is rejected
						// unless btl_esc_flg is set.
						if (skill_data_tbl[app.have_item_list[j]][9] != KEY_DIR_8 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max)
						{
							if (skill_data_tbl[app.have_item_list[j]][9] != 0x75 || app.btl_esc_flg)
							{
								// The cost is checked against btl_chr_sp_write, or against
								// btl_chr_bp_write for numbers 69 to 112; skill_use_chk returning
								// 0 accepts the skill.
								hp = app.btl_chr_sp_write[idx];
								app.btl_com_dat = btl_com_dat_get(app, app.have_item_list[j]);
								if (app.have_item_list[j] >= 69 && app.have_item_list[j] < 113)
									hp = app.btl_chr_bp_write[idx];

								if (skill_use_chk(app, s, app.have_item_list[j], hp, 1) == 0)
                                {
									if (app.koudou_nyuuryoku_idx != 0)
                                    {
										// When koudou_nyuuryoku_idx is nonzero and the first
										// entry's type is 2, gattai_magic_chk may turn the choice
										// into another skill. That skill is shown as question
										// marks while its flag at scr_hensu[4119 + i - KEY_DIR_31]
										// is 0.
										if (app.main_koudou_data[0, 1] == 2)
											i = gattai_magic_chk(app, app.scr_hensu[992 + s], app.main_koudou_data[0, 3]);
                                        else
											i = app.scr_hensu[992 + s];

										if (i != app.scr_hensu[992 + s])
                                        {
											if (japan)
                                            {
												if (app.scr_hensu[4119 + (i - KEY_DIR_31)] == 0)
													app.semi_auto_msg += "？？？？？？？？？";
												else
													app.semi_auto_msg += skill_name_tbl[i];
											}
											else
                                            {
												if (app.scr_hensu[4119 + (i - KEY_DIR_31)] == 0)
													app.semi_auto_msg += "???";
												else
													app.semi_auto_msg += e_skill_name_tbl[i];
											}

										}
										else
                                        {
											if (japan)
												app.semi_auto_msg += skill_name_tbl[i];
											else
												app.semi_auto_msg += e_skill_name_tbl[i];
										}
									}
									else
                                    {
										if (japan)
											app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + s]];
										else
											app.semi_auto_msg += e_skill_name_tbl[app.scr_hensu[992 + s]];
									}

								}
								else
									flg = 1;

							}
							else
                            {
							    flg = 1;
                            }
                        }
						else
						    flg = 1;
					}
					else
						flg = 1;

					if (flg != 0)
					{
						if (japan)
						{
							if (app.scr_hensu[992 + s] < 69)
								app.semi_auto_msg += "魔法スキル";
							else
								app.semi_auto_msg += "物理スキル";
						}
						else
						{
							if (app.scr_hensu[992 + s] < 69)
								app.semi_auto_msg += "Magic";
							else
								app.semi_auto_msg += "Skill";
						}

					}

				}
				else if (app.scr_hensu[992 + s] < 155)
				{
					// Numbers 113 to 154 are named only when scr_hensu[393] is 100; otherwise the
					// label is Brave Strike.
					if (app.scr_hensu[393] == 100)
					{
						if (japan)
							app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + s]];
						else
							app.semi_auto_msg += e_skill_name_tbl[app.scr_hensu[992 + s]];
					}
					else
					{
						if (japan)
							app.semi_auto_msg += "ブレイブストライク";
						else
							app.semi_auto_msg += "Brave Strike";
					}

				}
				else
				{
					// Numbers 155 and up reuse the kind-14 list built at the top. If either
					// field-9 check fails, the message stays empty.
					if (skill_data_tbl[app.scr_hensu[992 + s]][9] != KEY_DIR_8 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max)
					{
						if (skill_data_tbl[app.scr_hensu[992 + s]][9] != 0x75 || app.btl_esc_flg)
						{
							hp = app.btl_chr_sp_write[idx];
							app.btl_com_dat = btl_com_dat_get(app, app.scr_hensu[992 + s]);
							if (skill_use_chk(app, s, app.scr_hensu[992 + s], hp, 1) == 0 && have_item_list_idx_get(app, app.scr_hensu[992 + s]) != -1)
							{
								if (japan)
									app.semi_auto_msg += skill_name_tbl[app.scr_hensu[992 + s]];
								else
									app.semi_auto_msg += e_skill_name_tbl[app.scr_hensu[992 + s]];
							}
							else
								flg = 1;

							if (flg != 0)
							{
								if (japan)
								{
									// The fallback here follows btl_com_dat, with 2 giving Magic.
									if (app.btl_com_dat == 2)
										app.semi_auto_msg += "魔法スキル";
									else
										app.semi_auto_msg += "物理スキル";
								}
								else
								{
									if (app.btl_com_dat == 2)
										app.semi_auto_msg += "Magic";
									else
										app.semi_auto_msg += "Skill";
								}

							}

						}

					}

				}

			}

		}

	}

}
