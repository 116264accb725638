// gameSystem クラス
public partial class gameSystem
{
    // ==========================================
    // フィールド定義
    // ==========================================

    private short[] menu_bup_start_tbl = new short[] { KEY_DIR_30, KEY_DIR_9, KEY_DIR_26, KEY_DIR_21, KEY_DIR_21, KEY_DIR_26, KEY_DIR_25, 35, 35, 35 };
    private int[] btl_cmd_bup_tbl = new int[] { 397, 398, 399, 400, 401, 402, 397, 403, 404, 405 };
    /// <summary>
    /// Key codes that match spr_pos by index: row 0 for the main buttons and row 1 for the side
    /// buttons (escape, auto, and a third with no key), rows 2 and 3 the three buttons of the
    /// two-input mode at the places of main buttons 1-3. Row 0 has four buttons, and the side
    /// buttons show with them, so each needs a code of its own.
    /// </summary>
    private int[][] b_key_tbl = new int[][]{new int[]{12, 13, 14, 15}, new int[]{16, 17, 0}, new int[]{13, 14, 15}, new int[]{13, 14, 15}};
    /// <summary>
    /// The four enemy areas shown in the target picker, in grid order: column by column (left,
    /// then middle of the field), the far row above the near one.
    /// </summary>
    private int[] b_chk_area = { 9, 6, 10, 7 };    /* 狙われる場所チェック用 */
    // The columns the code reads (columns 4-7 are read nowhere):
    // item_dat_tbl[アイテム番号][0] : kind bits: 1 weapon, 2 armour, 4 accessory (anyone may
    //   wear it), 16 usable from the item menu (exactly 20: a buddy item), 64 cannot be thrown
    //   away (item_type_tbl, gameSystem_menu_ctrl_main.cs, gameSystem_party_stat_draw.cs, gameSystem_menu_item_ctrl_draw.cs, gameSystem_shop_select_item.cs)
    // item_dat_tbl[アイテム番号][1] : grade of a boost item; the kind of a weapon or armour
    // item_dat_tbl[アイテム番号][2] : effect number (gameSystem_menu_ctrl_main.cs menu_ctrl; 1-8 HP, 21 cure bit 512
    //   of the status, 43 warp to a town)
    // item_dat_tbl[アイテム番号][3] : bit n: character n may equip it
    // Items 0-3: herb, holy water (a bigger heal), antidote herb, chimaera wing (the warp item).
    private int[][] item_dat_tbl = { new int[] { 16,   0, 1,  0, 100, KEY_DIR_CHK_ALLOW_BROTH,   1,   0 }, 
		new int[] { 16,   0, 2,  0, 100, KEY_DIR_CHK_ALLOW_BROTH,   2,   0 }, 
		new int[] { 16,  0, KEY_DIR_7,  0, 100, KEY_DIR_CHK_ALLOW_BROTH,  10,   0 }, 
		new int[] { 16, 0, KEY_DIR_29,  0, 1000, KEY_DIR_CHK_ALLOW_BROTH, 30,   0 }, 
		new int[] { 451, KEY_DIR_ANA_ALL, KEY_DIR_SC_DN,  3, 100, KEY_DIR_CHK_ALLOW_BROTH,  0,   0 }, 
		new int[] { 452, KEY_DIR_ANA_ALL, KEY_DIR_SC_DN,  9, KEY_DIR_30, KEY_DIR_CHK_ALLOW_BROTH,  0,   0 }, 
		new int[] { 453, KEY_DIR_ANA_ALL, 13,  4, 100, KEY_DIR_CHK_ALLOW_BROTH,  0,   0 }, 
		new int[] { 565,  500, 13,  2, KEY_DIR_30, 37,  0, 250 }, 
		new int[] { 566,  500, KEY_DIR_26,  2, KEY_DIR_30, 37,  0, 250 }, 
		new int[] { 602,  500, 13,  1, KEY_DIR_30, 37,  0, 150 }, 
		new int[] { 603,  500, KEY_DIR_26,  1, KEY_DIR_30, 37,  0, 150 }, 
		new int[] { 604, 1500, 13,  2, 100, KEY_DIR_CHK_ALLOW_BROTH,  5,  25 }, 
		new int[] { 605, 1500, KEY_DIR_26,  2, 100, KEY_DIR_CHK_ALLOW_BROTH,  5,  25 }, 
		new int[] { 606, 4000, 13,  1, 100, KEY_DIR_CHK_ALLOW_BROTH,  15,  40 }, 
		new int[] { 607, 4000, KEY_DIR_26,  1, 100, KEY_DIR_CHK_ALLOW_BROTH,  15,  40 }, 
		new int[] { 608, 80000, 13,  6, KEY_DIR_30, 12, 999, 0 }, 
		new int[] { 609, 30000, 13,  0, KEY_DIR_30, 12,  20, 0 }, 
		new int[] { 610, 50000, KEY_DIR_SC_DN,  1, KEY_DIR_30, 12,  15, 0 }, 
		new int[] { 611, 4500, KEY_DIR_SC_DN,  2, KEY_DIR_30, 23,  25, 45 }, 
		new int[] { 612, 3000, 13,  7, KEY_DIR_30, 24, 100, 0 }, 
		new int[] { 619, 5000, KEY_DIR_SC_DN, 14, 100, 24,  0,   0 }, 
		new int[] { 673, 5000, KEY_DIR_SC_DN, 14, 100, 24,  0,   0 }, 
		new int[] { 620, 10000, KEY_DIR_SC_DN, 12, 100, 24,  0,   0 }, 
		new int[] { 674, 10000, KEY_DIR_SC_DN, 12, 100, 24,  0,   0 }, 
		new int[] { 621,  250, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  15,   0 }, 
		new int[] { 675,  250, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  15,   0 }, 
		new int[] { 622, 800, 13,  5, 100, KEY_DIR_CHK_ALLOW_BROTH,  5,   0 }, 
		new int[] { 676, 800, 13,  5, 100, KEY_DIR_CHK_ALLOW_BROTH,  5,   0 }, 
		new int[] { 627, 550, KEY_DIR_26,  4, 100, KEY_DIR_CHK_ALLOW_BROTH,  50,   0 }, 
		new int[] { 632, 250, KEY_DIR_26,  2, 100, KEY_DIR_CHK_ALLOW_BROTH,  35,  15 }, 
		new int[] { 634, 250, 28, 10, KEY_DIR_30, 32, 100, 0 }, 
		new int[] { 635, 200, 28,  9, 100, 32, 100, 0 }, 
		new int[] { 637, 1600, KEY_DIR_SC_DN,  2, KEY_DIR_30, 23,  25, 100 }, 
		new int[] { 638, 1600, KEY_DIR_SC_DN,  2, KEY_DIR_30, 23,  25, 100 }, 
		new int[] { 639, 1600, KEY_DIR_SC_DN,  2, KEY_DIR_30, 23,  25, 100 }, 
		new int[] { 640, KEY_DIR_SCMAX_STEP, KEY_DIR_SC_DN, 27, 100, 39,  0,   0 }, 
		new int[] { 641, KEY_DIR_SCMAX_STEP, KEY_DIR_SC_DN, 27, 100, 39,  0,   0 }, 
		new int[] { 642, KEY_DIR_SCMAX_STEP, KEY_DIR_SC_DN, 27, 100, 39,  0,   0 }, 
		new int[] { 643, KEY_DIR_SCMAX_STEP, KEY_DIR_SC_DN, 27, 100, 39,  0,   0 }, 
		new int[] { 644, KEY_DIR_SCMAX_STEP, KEY_DIR_SC_DN, 27, 100, 39,  0,   0 }, 
		new int[] { 733,  100, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  30,   0 }, 
		new int[] { 733,  100, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  30,   0 }, 
		new int[] { 724,  300, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  70,   0 }, 
		new int[] { 724,  300, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  70,   0 }, 
		new int[] { 685,  350, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  50,   0 }, 
		new int[] { 685,  350, 12,  0,  50, KEY_DIR_CHK_ALLOW_BROTH,  50,   0 }, 
		new int[] { 686, 1000, KEY_DIR_SC_DN,  0, 100, KEY_DIR_CHK_ALLOW_BROTH,   80,   0 }, 
		new int[] { 686, 1000, KEY_DIR_SC_DN,  0, 100, KEY_DIR_CHK_ALLOW_BROTH,   80,   0 }, 
		// Items 48-379 (item numbers reach 379: scr_flg[600 + n - 320] up to 659) are not shipped:
		// no type bits, so get_have_item_num (349 at every save, 371, 374) counts the bag only.
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[] { 1, 0, 0, 63, 0, 0, 0, 0 }, new int[8], new int[] { 1, 0, 0, 63, 0, 0, 0, 0 }, new int[8], new int[8], new int[8], new int[8], new int[8],	// 104 sword, 106 wand (weapons any character may equip)
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8], new int[8],
		new int[8], new int[8], new int[8], new int[8],
	};
    /// <summary>
    /// Column 1 selects the target name for an item. Rows are indexed by the held item's value.
    /// Column 2 holds the battle effect bits (gameSystem_btl_efe_draw.cs btl_efe_draw; 0x02 restores MP): the herb (row
    /// 0) has none of the MP, gauge, full-recovery or rock bits, so in battle it restores HP as on
    /// the field (item_dat_tbl effect 1).
    /// </summary>
    private int[][] item_effect_no_tbl = new int[][]{new int[]{0, 0, 4, 1, 386, 0}, new int[]{1, 4, 8, 7, 389, 0}, new int[]{2, 6, 0, 9, 391, 0}, new int[]{3, 6, 7, 10, 392, 0}, new int[]{KEY_DIR_ANA_ALL, 7, 3, 11, 393, 0}, new int[]{5, 7, 2, 13, 395, 0}, new int[]{6, 7, 4, 14, 396, 0}, new int[]{11, 12, SCMAX_SPD, CHK_ALLOW_KEIZ, 401, 0}, new int[]{12, 12, 3, 17, 402, 0}, new int[]{13, 12, 3, 17, 402, 0}, new int[]{KEY_DIR_10, 12, 3, 17, 402, 0}, new int[]{15, 12, 2, 17, 402, 0}, new int[]{16, 12, 2, 17, 402, 0}, new int[]{KEY_DIR_21, 12, 2, 17, 402, 0}, new int[]{18, KEY_DIR_9, 30, 20, 405, 0}, new int[]{19, KEY_DIR_9, 30, 20, 405, 0}, new int[]{KEY_DIR_25, KEY_DIR_9, 30, 20, 405, 0}, new int[]{KEY_DIR_26, 18, 15, 22, 416, 0}, new int[]{KEY_DIR_30, 13, 13, 25, 425, 0}, new int[]{31, SCMAX_SPD, 3, 21, 402, 0}, new int[]{32, 12, 3, 17, 402, 0}, new int[]{33, KEY_DIR_10, 30, 26, 419, 0}, new int[]{KEY_DIR_MENU, 17, KEY_DIR_10, 29, 422, 0}, new int[]{KEY_DIR_SHARP, 18, 15, 32, 416, 0}, new int[]{KEY_DIR_MOVE, 19, 14, 33, 424, 0}, new int[]{KEY_DIR_SC_UP, 16, 2, 31, 404, 0}, new int[]{KEY_DIR_SC_DN, 7, 9, 36, 461, 0}, new int[]{KEY_DIR_3, 7, 8, 37, 461, 0}, new int[]{23, 7, 0, 38, 463, 0}, new int[]{KEY_DIR_5, 7, 3, 39, 464, 0}, new int[]{25, 6, 7, 42, 463, 0}, new int[]{KEY_DIR_7, 10, 12, 41, 448, 0}, new int[]{KEY_DIR_8, 7, 4, 40, 464, 0}, new int[]{KEY_DIR_9, KEY_DIR_15, 30, 44, 512, 0}, new int[]{KEY_DIR_10, 16, 2, 46, 404, 0}, new int[]{KEY_DIR_21, 16, 2, 47, 404, 0}, new int[]{KEY_DIR_26, 16, 2, 48, 404, 0}, new int[]{KEY_DIR_30, 7, 7, 49, 462, 0}, new int[]{46, 7, 9, 36, 461, 0}, new int[]{47, 7, 8, 37, 461, 0}, new int[]{48, 7, 6, 42, 461, 0}, new int[]{49, 6, 7, 42, 462, 0}, new int[]{50, 16, KEY_DIR_25, 63, 417, 0}, new int[]{51, KEY_DIR_6, 41, 62, 432, 0}, new int[]{KEY_DIR_CHK_ALLOW_BROTH, 7, KEY_DIR_MENU, 43, 409, 0}, new int[]{53, 7, 9, 36, 461, 0}, new int[]{54, 7, 8, 42, 461, 0}, new int[]{55, 7, 0, 38, 463, 0}, new int[]{56, 7, 3, 39, 464, 0}, new int[]{57, 6, 7, 42, 463, 0}, new int[]{58, 7, 7, 49, 512, 0}, new int[]{KEY_DIR_SCMAX_STEP, 20, 22, 65, 445, 0}, new int[]{60, SCMAX_SPD, 8, 18, 440, 0}, new int[]{KEY_DIR_SCMAX_REC, 17, 8, 30, 428, 0}, new int[]{62, 7, KEY_DIR_SHARP, 55, 431, 0}, new int[]{63, 7, KEY_DIR_MOVE, 55, 430, 0}, new int[]{64, 16, 15, 58, 412, 0}, new int[]{65, 6, 41, 59, 432, 0}, new int[]{66, 9, 41, 62, 447, 0}, new int[]{67, 6, 41, KEY_DIR_SCMAX_STEP, 432, 0}, new int[]{68, 16, KEY_DIR_CHK_ALLOW_BROTH, 63, 418, 0} };
    private static string[] esc_ask_str = new string[]{"はい", "いいえ"};
    private static string[] e_esc_ask_str = new string[]{"Yes", "No"};

    // ==========================================
    // メソッド定義
    // ==========================================

    private void btl_cock_draw(gameSystem.GameLib app)
    {
        // Runs once per frame to draw the battle command cockpit for the current phase and
        // register its touch areas with sys_key_req. It covers the command and side buttons while
        // a party member picks a command, the flee prompt, the ally and enemy target pickers, and
        // the auto button in auto mode. A button whose key area is not registered cannot be
        // pressed, so each branch below decides drawing and enabling together.
        int i;
        int ptn;
        int alpha;
        int chr;
        int mov;
        int skill;
        int size;
        int cnt;
        int row;
        int ofs;
        // base_x shifts the main button column and sub_x shifts the side column. Both stay 0 in
        // the normal layout and are set only when sys_save[61] mirrors the cockpit left to right.
        int base_x = 0;
        int sub_x = 0;
        // Button layout as (pattern, x, y) triples per row, rebuilt on each call because the
        // positions include screen_ofx and screen_ofy. Rows 0, 2 and 3 form the right-hand column
        // with buttons 112 px apart, and row 1 is the left-hand side column. Rows 2 and 3 reuse
        // the lower three slots of row 0. Pattern 88 in row 3 is swapped for another pattern
        // before it is drawn.
        int[][] spr_pos = new int[][]{new int[]{66, 870 + screen_ofx, 130 + screen_ofy - 29, 61, 870 + screen_ofx, 242 + screen_ofy - 29, 65, 870 + screen_ofx, 354 + screen_ofy - 29, 63, 870 + screen_ofx, 466 + screen_ofy - 29}, new int[]{67, 10 - screen_ofx, 169 - screen_ofy, 74, 10 - screen_ofx, 375 + screen_ofy, 73, 10 - screen_ofx, 465 + screen_ofy}, new int[]{66, 870 + screen_ofx, 242 + screen_ofy - 29, 65, 870 + screen_ofx, 354 + screen_ofy - 29, 63, 870 + screen_ofx, 466 + screen_ofy - 29}, new int[]{61, 870 + screen_ofx, 242 + screen_ofy - 29, 65, 870 + screen_ofx, 354 + screen_ofy - 29, 88, 870 + screen_ofx, 466 + screen_ofy - 29}};
        // With cockpit bit 0x800 set, nothing is drawn, no key area is registered and
        // btl_menu_move_time is left as it is, so the slide resumes where it stopped.
        if ((app.cptDrw & 0x800) != 0 /* CPT_COCKPIT */)
        {
            return;
        }
        // Manual input only; the auto-mode button further down has its own check.
        if (!app.btl_auto_flg)
        {
            // The command menu shows in the player-start phase unless a combo is running or the
            // battle's opening movement is still playing.
            if (app.btl_pha == 2 /* BTL_PHA_PLY_STR */ && !app.bcombo_ply_flg && !app.btl_start_mov)
            {
                // Only an actor that berserker_chk clears gets the menu and a stepping slide
                // timer. Otherwise the timer is reset to 0 below, which is the fully shown
                // position.
                if (berserker_chk(app, app.btl_act_que_tbl[0]) == 0)
                {
                    // The head of the action queue must be a party member (index below
                    // btl_ply_max) that has not fled. For any other actor nothing is drawn, but
                    // the slide timer still steps.
                    if (app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[(int)(app.btl_act_que_tbl[0])] & 0x00000004 /* BTL_FLG_ESC */) == 0)
                    {
                        // Mirrored layout: base_x moves the right column to the left edge and
                        // sub_x moves the left column to the right edge. For example, 870 + ofx +
                        // (-851 - 2 * ofx) = 19 - ofx, and 10 - ofx + 870 + 2 * ofx = 880 + ofx.
                        if (app.sys_save[61] != 0)
                        {
                            base_x = -851 - screen_ofx * 2;
                            sub_x = 870 + screen_ofx * 2;
                            // The slide offset is 81 px per step of btl_menu_move_time (0-6, so up
                            // to 486 px). It is negated here so the mirrored column slides off the
                            // left edge instead of the right.
                            mov = app.btl_menu_move_time * 81 * -1;
                            // Plate behind the semi-auto message, stretched by (text width + 100)
                            // * 100 / 184 so it grows with the text: an 84 px message gives 100
                            // and a 268 px one gives 200. Subtracting mov and base_x places it on
                            // the right side here, sliding the opposite way from the buttons.
                            draw_ptn_sub(app, 10, 10 - screen_ofx - mov - base_x - (str_getWidth(app.semi_auto_msg) + 70), 465 + screen_ofy + 40, (str_getWidth(app.semi_auto_msg) + 100) * 100 / 184, 100, 0);
                            setFont(0 /* &normal_font */, KEY_DIR_10);
                            __setColor(app, 0xffffff);
                            // The x subtracts the text's own width, so the text is right-aligned:
                            // with base_x = -851 - 2 * ofx it ends at 871 + ofx when at rest.
                            _drawString(app.semi_auto_msg, 10 - screen_ofx - mov - base_x - str_getWidth(app.semi_auto_msg) + 10, 467 + screen_ofy + 40);
                            // Below 95, scr_hensu[20] selects the single-input layout, with one
                            // panel behind the four row-0 buttons. From 95 on, the panel starts
                            // 112 px lower, and the actor's portrait and an input-step pattern sit
                            // above it.
                            if (app.scr_hensu[20] < 95)
                            {
                                draw_ptn_sub(app, 290, 14 - screen_ofx + mov, 129 + screen_ofy - 29, 100, 800, 0);
                            }
                            else
                            {
                                draw_ptn_sub(app, 290, 14 - screen_ofx + mov, 129 + screen_ofy + 112 - 29, 100, 581, 0);
                                // The acting character's portrait: btl_chr_area maps the actor to
                                // its slot, and scr_hensu[1050 + slot] gives the index into
                                // btl_cmd_bup_tbl.
                                draw_ptn_center2(app, btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + app.btl_chr_area[(int)(app.btl_act_que_tbl[0])]])], 7 - screen_ofx + mov + 48, 162 + screen_ofy + 6 - 24);
                                draw_ptn(app, 172, 7 - screen_ofx + mov, 162 + screen_ofy - 24);
                                // Pattern 173 is shown on the first input step and 174 on the
                                // second. koudou_nyuuryoku_idx must be 0 or 1, because it also
                                // picks spr_pos row 2 or 3 below.
                                draw_ptn_center2(app, 173 + app.koudou_nyuuryoku_idx, 7 - screen_ofx + mov + 46, 162 + screen_ofy + 48 - 24);
                                // On the second input step, a balloon above the panel shows the
                                // first choice: the portrait of the character stored in
                                // main_koudou_data[0, 0] next to kp_semi_auto_msg.
                                if (app.koudou_nyuuryoku_idx != 0)
                                {
                                    // The balloon stretch uses the same (width + 100) * 100 / 184
                                    // rule as the message plate and has no upper bound in this
                                    // layout.
                                    int scale = (str_getWidth(app.kp_semi_auto_msg) + 100) * 100 / 184;
                                    draw_ptn_sub(app, 11, -screen_ofx + mov + 86, 85 + screen_ofy, scale, 165, 0);
                                    draw_ptn(app, btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + app.btl_chr_area[(int)(app.main_koudou_data[0, 0])]])], -screen_ofx + mov, 85 + screen_ofy);
                                    setFont(0 /* &normal_font */, KEY_DIR_6);
                                    _drawString(app.kp_semi_auto_msg, 94 - screen_ofx + mov, 85 + screen_ofy + 12);
                                    setFont(0 /* &normal_font */, KEY_DIR_10);
                                    draw_ptn(app, 398, -screen_ofx + mov + 86 - 70, 85 + screen_ofy + 46 - 17);
                                    draw_ptn_center2(app, 173, -screen_ofx + mov + 86 - 35, 85 + screen_ofy + 46 - 17 + 5);
                                }
                            }
                        }
                        else
                        {
                            // Normal layout: a positive offset slides the right column off the
                            // right edge, while the semi-auto plate on the left slides off the
                            // left edge.
                            mov = app.btl_menu_move_time * 81;
                            draw_ptn_sub(app, 11, 10 - screen_ofx + 68 - mov + base_x, 465 + screen_ofy + 40, (str_getWidth(app.semi_auto_msg) + 100) * 100 / 184, 100, 0);
                            setFont(0 /* &normal_font */, KEY_DIR_10);
                            __setColor(app, 0xffffff);
                            _drawString(app.semi_auto_msg, 10 - screen_ofx + 68 + 4 - mov + base_x, 467 + screen_ofy + 40);
                            if (app.scr_hensu[20] < 95)
                            {
                                draw_ptn_sub(app, 290, 865 + screen_ofx + mov + base_x, 129 + screen_ofy - 29, 100, 800, 0);
                            }
                            else
                            {
                                draw_ptn_sub(app, 290, 865 + screen_ofx + mov + base_x, 129 + screen_ofy + 112 - 29, 100, 581, 0);
                                draw_ptn_center2(app, btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + app.btl_chr_area[(int)(app.btl_act_que_tbl[0])]])], 858 + screen_ofx + mov + base_x + 5 + 35 + 8, 162 + screen_ofy + 6 - 24);
                                draw_ptn(app, 172, 858 + screen_ofx + mov + base_x, 162 + screen_ofy - 24);
                                draw_ptn_center2(app, 173 + app.koudou_nyuuryoku_idx, 858 + screen_ofx + mov + base_x + 46, 162 + screen_ofy + 48 - 24);
                                if (app.koudou_nyuuryoku_idx != 0)
                                {
                                    // The balloon stretch is (text width + 184) * 100 / 184,
                                    // capped at 180: a 92 px text gives 150, and from 148 px on it
                                    // stays at 180. The x of 960 - 184 * scale / 100 (before
                                    // screen_ofx, mov and base_x) keeps the balloon's right end
                                    // fixed while it grows leftwards, e.g. 684 at scale 150.
                                    int scale = (str_getWidth(app.kp_semi_auto_msg) + 184) * 100 / 184;
                                    if (scale >= 180)
                                    {
                                        scale = 180;
                                    }
                                    draw_ptn_sub(app, 10, 960 + screen_ofx + mov + base_x - 184 * scale / 100, 85 + screen_ofy, scale, 165, 0);
                                    draw_ptn(app, btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + app.btl_chr_area[(int)(app.main_koudou_data[0, 0])]])], 874 + screen_ofx + mov + base_x, 85 + screen_ofy);
                                    setFont(0 /* &normal_font */, KEY_DIR_6);
                                    // Right-aligned, so the text ends at x 870 plus the same
                                    // offsets, inside the balloon.
                                    _drawString(app.kp_semi_auto_msg, 870 + screen_ofx + mov + base_x - str_getWidth(app.kp_semi_auto_msg), 85 + screen_ofy + 12);
                                    setFont(0 /* &normal_font */, KEY_DIR_10);
                                    draw_ptn(app, 398, 874 + screen_ofx + mov + base_x + 86 - 70, 85 + screen_ofy + 46 - 17);
                                    draw_ptn_center2(app, 173, 874 + screen_ofx + mov + base_x + 86 - 35, 85 + screen_ofy + 46 - 17 + 5);
                                }
                            }
                        }
                        // The button count and spr_pos row follow the same 95 threshold as the
                        // panel: four buttons from row 0, or three from row 2 or 3 depending on
                        // the input step.
                        if (app.scr_hensu[20] < 95)
                        {
                            cnt = 4;
                            row = 0;
                        }
                        else
                        {
                            cnt = 3;
                            row = 2 + app.koudou_nyuuryoku_idx;
                        }
                        i = 0;
                        for (; i < cnt; i++)
                        {
                            // Each button starts enabled at alpha 100. Setting alpha to
                            // KEY_DIR_ANA_ALL marks it disabled: it is drawn with that alpha and,
                            // at the check below, gets no key area.
                            alpha = 100;
                            // The main column uses the same 81 px slide per step as its panel,
                            // negated in the mirrored layout.
                            if (app.sys_save[61] != 0)
                            {
                                mov = app.btl_menu_move_time * 81 * -1;
                                if (spr_pos[row][i * 3] == 74 || spr_pos[row][i * 3] == 73)
                                {
                                    mov = app.btl_menu_move_time * 71;
                                }
                            }
                            else
                            {
                                mov = app.btl_menu_move_time * 81;
                                if (spr_pos[row][i * 3] == 74 || spr_pos[row][i * 3] == 73)
                                {
                                    mov = app.btl_menu_move_time * 71 * -1;
                                }
                            }
                            // When scr_hensu[317] is 150, the menu is limited to a single button
                            // chosen by btl_all_trun. Pointer pattern 143 (mirrored) or 144 is
                            // drawn beside that button on the screen-centre side, bobbing by
                            // curTim2 * 2 px. Every other main button is disabled.
                            if (app.scr_hensu[317] == 150)
                            {
                                // btl_all_trun 1 points at pattern 63 (y 453); 2, 5, 7 and 8 point
                                // at 65 (y 338); 4 points at 61 (y 232). In the mirrored layout
                                // the pointer's x works out to 106 - ofx + curTim2 * 2, just right
                                // of the column at 19 - ofx; otherwise it is 799 + ofx - curTim2 *
                                // 2, left of the column.
                                if (app.btl_all_trun == 1 && spr_pos[row][i * 3] == 63)
                                {
                                    if (app.sys_save[61] != 0)
                                    {
                                        draw_ptn_sub2(app, 143, 947 + screen_ofx + 10 + app.curTim2 * 2 + base_x, 453 + screen_ofy, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub2(app, 144, 859 + screen_ofx - 50 - 10 - app.curTim2 * 2, 453 + screen_ofy, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                    }
                                }
                                else if ((app.btl_all_trun == 2 || app.btl_all_trun == 5 || app.btl_all_trun == 7 || app.btl_all_trun == 8) && spr_pos[row][i * 3] == 65)
                                {
                                    if (app.btl_all_trun == 7)
                                    {
                                        // This is set on every frame the button is drawn with
                                        // btl_all_trun 7, not just once.
                                        app.scr_flg[89] = 1;
                                    }
                                    if (app.sys_save[61] != 0)
                                    {
                                        draw_ptn_sub2(app, 143, 947 + screen_ofx + 10 + app.curTim2 * 2 + base_x, 360 + screen_ofy - 22, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub2(app, 144, 859 + screen_ofx - 50 - 10 - app.curTim2 * 2, 360 + screen_ofy - 22, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                    }
                                }
                                else if (app.btl_all_trun == 4 && spr_pos[row][i * 3] == 61)
                                {
                                    if (app.sys_save[61] != 0)
                                    {
                                        draw_ptn_sub2(app, 143, 947 + screen_ofx + 10 + app.curTim2 * 2 + base_x, 360 + screen_ofy - 128, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                    }
                                    else
                                    {
                                        draw_ptn_sub2(app, 144, 859 + screen_ofx - 50 - 10 - app.curTim2 * 2, 360 + screen_ofy - 128, 100, 100, 0, 100, icade_col_par_get(0), 0, 0, 0, 0, 0, 0);
                                    }
                                }
                                else
                                {
                                    alpha = KEY_DIR_ANA_ALL;
                                }
                            }
                            else if (spr_pos[row][i * 3] != 63 && spr_pos[row][i * 3] != 74 && spr_pos[row][i * 3] != 73 && spr_pos[row][i * 3] != 88 && btl_flg_chk(app, app.btl_act_que_tbl[0], 0x40000000 /* BTL_FLG_BESERKER */, 2) != 0)
                            {
                                alpha = KEY_DIR_ANA_ALL;
                            }
                            else if (spr_pos[row][i * 3] == 65 && btl_stat_chk(app, app.btl_act_que_tbl[0], 0x800 /* STAT_RERAISE */) != 0)
                            {
                                alpha = KEY_DIR_ANA_ALL;
                            }
                            ptn = spr_pos[row][i * 3];
                            // Pattern 88 (row 3, third button) is swapped before drawing: 350 when
                            // main_koudou_data[0, 1] is 0, kept as 88 when it is 3, and 348 for
                            // any other value. The key area below then takes the swapped pattern's
                            // size.
                            if (ptn == 88)
                            {
                                if (app.main_koudou_data[0, 1] == 0)
                                {
                                    ptn = 350;
                                }
                                else if (app.main_koudou_data[0, 1] != 3)
                                {
                                    ptn = 348;
                                }
                            }
                            // selBtlBk is the highlighted index shared by both columns, and
                            // btl_com_pha 0 means the main column holds it. The highlight colour
                            // from b_icade_col_par_get() is scaled by alpha / 100, so a disabled
                            // button keeps its reduced share.
                            if (app.selBtlBk == i && app.btl_com_pha == 0)
                            {
                                SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], spr_pos[row][i * 3 + 1] + mov + base_x, spr_pos[row][i * 3 + 2], app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, b_icade_col_par_get() * alpha / 100);
                            }
                            else
                            {
                                SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], spr_pos[row][i * 3 + 1] + mov + base_x, spr_pos[row][i * 3 + 2], app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                            }
                            if (alpha != KEY_DIR_ANA_ALL)
                            {
                                // The key area follows the drawn rectangle, slide offset included.
                                // Its code comes from b_key_tbl at the same row and index as
                                // spr_pos.
                                sys_key_req(b_key_tbl[row][i], spr_pos[row][i * 3 + 1] + mov + base_x, spr_pos[row][i * 3 + 2], get_ptn_width(app, ptn), get_ptn_height(app, ptn), 1, 2);
                            }
                        }
                        // Side column offset. It is subtracted below, so the side column slides
                        // towards the opposite edge from the main column.
                        if (app.sys_save[61] != 0)
                        {
                            mov = app.btl_menu_move_time * 81 * -1;
                        }
                        else
                        {
                            mov = app.btl_menu_move_time * 81;
                        }
                        i = 0;
                        for (; i < 3; i++)
                        {
                            // The first side button (escape) is drawn only when btl_esc_flg allows
                            // it; the other two are always drawn.
                            if (app.btl_esc_flg || i != 0)
                            {
                                alpha = 100;
                                // The single-button mode disables all side buttons.
                                if (app.scr_hensu[317] == 150)
                                {
                                    alpha = KEY_DIR_ANA_ALL;
                                }
                                // btl_com_pha 1 means the highlight selBtlBk is in the side
                                // column.
                                if (app.selBtlBk == i && app.btl_com_pha == 1)
                                {
                                    ptn = spr_pos[1][i * 3];
                                    SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], spr_pos[1][i * 3 + 1] - mov + sub_x, spr_pos[1][i * 3 + 2], app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, b_icade_col_par_get() * alpha / 100);
                                }
                                else
                                {
                                    ptn = spr_pos[1][i * 3];
                                    SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], spr_pos[1][i * 3 + 1] - mov + sub_x, spr_pos[1][i * 3 + 2], app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                                }
                                // Only an enabled side button gets a key area, with its code from
                                // b_key_tbl[1]. This method only ever sets isDrawAutoButton to
                                // true, here for pattern 74 and for the auto-mode button, and
                                // never clears it.
                                if (alpha == 100)
                                {
                                    sys_key_req(b_key_tbl[1][i], spr_pos[1][i * 3 + 1] - mov + sub_x, spr_pos[1][i * 3 + 2], get_ptn_width(app, ptn), get_ptn_height(app, ptn), 1, 2);
                                    if (ptn == 74)
                                    {
                                        isDrawAutoButton = true;
                                    }
                                }
                            }
                        }
                    }
                    // btl_menu_move_time steps once per frame: up to 6 while btl_menu_move_set_flg
                    // is set, and back down to 0 while it is clear. The menus therefore slide away
                    // or back over six frames; step 3 puts the main column 243 px from its rest
                    // position.
                    if (!app.btl_menu_move_set_flg)
                    {
                        if (app.btl_menu_move_time != 0)
                        {
                            app.btl_menu_move_time = (app.btl_menu_move_time - 1);
                        }
                    }
                    else if (app.btl_menu_move_time < 6)
                    {
                        app.btl_menu_move_time = (app.btl_menu_move_time + 1);
                    }
                }
                else
                {
                    // A berserk actor gets no menu, and the timer restarts at 0 so the next menu
                    // appears at its rest position.
                    app.btl_menu_move_time = 0;
                }
            }
            else if (app.btl_pha == KEY_DIR_MOVE)
            {
                string[] tt_y = new string[2];
                if (japan)
                {
                    tt_y[0] = "戦闘から離脱しますか？";
                }
                else
                {
                    tt_y[0] = "Flee from battle?";
                }
                tt_y[1] = string.Empty;
                set_font_type2(KEY_DIR_10);
                if (japan)
                {
                    sel_window_draw(app, 0, 205, tt_y, esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
                }
                else
                {
                    sel_window_draw(app, 0, 205, tt_y, e_esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
                }
            }
            else if (app.btl_pha == 6 /* BTL_PHA_PLY_SKILL */ && app.selBtl != 7 /* KEY_BTN_L */)
            {
                // Ally target picker for a skill or item. Each leader beyond the first, as counted
                // by leader_num_get, moves the panel top up 90 px from y 452. Row i sits 90 * i
                // below that top.
                int leader = leader_num_get(app);
                base_x = 0;
                if (app.sys_save[61] != 0)
                {
                    // Mirrored: 834 + ofx - 818 - 2 * ofx puts the panel at 16 - ofx.
                    base_x = -818 - screen_ofx * 2;
                }
                draw_ptn_sub(app, 290, 834 + screen_ofx + base_x, 452 - (leader - 1) * 90 + screen_ofy, 140, 177 + (leader - 1) * 177, 0);
                skill = app.skillIdxSta;
                i = 0;
                for (; i < 3; i++)
                {
                    alpha = 100;
                    chr = i;
                    // A slot whose scr_hensu[1050 + chr] is -1 is empty: nothing is drawn and no
                    // key area is registered for it.
                    if (app.scr_hensu[1050 + chr] != -1)
                    {
                        // The portrait comes from menu_bup_start_tbl, or from btl_cmd_bup_tbl + 1
                        // once scr_hensu[20] reaches 90. This picker's threshold is 90, not 95.
                        ptn = menu_bup_start_tbl[(int)(app.scr_hensu[1050 + chr])];
                        if (app.scr_hensu[20] >= 90)
                        {
                            ptn = btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + chr])] + 1;
                        }
                        // Target rules. For an item whose effect (item_dat_tbl column 2 of the
                        // held item number) is KEY_DIR_25, only members with BTL_FLG_ALIVE_SAVING
                        // are disabled. Item effect KEY_DIR_13 or KEY_DIR_14, or a non-item skill
                        // whose column 9 is KEY_DIR_8, leaves only members at 0 HP or less without
                        // that flag selectable. Any other command disables members at 0 HP or less
                        // unless skill column 9 is 92. It also disables members flagged by
                        // act_chr_chk when skill column 12 is -6.
                        if (app.btl_com_dat != 3 || item_dat_tbl[(int)(app.have_item_list[app.itemIdx])][2] != KEY_DIR_25)
                        {
                            if (app.btl_com_dat == 3 && (item_dat_tbl[(int)(app.have_item_list[app.itemIdx])][2] == KEY_DIR_13 || item_dat_tbl[(int)(app.have_item_list[app.itemIdx])][2] == KEY_DIR_14) || app.btl_com_dat != 3 && skill_data_tbl[skill][9] == KEY_DIR_8)
                            {
                                if (app.btl_chr_hp[chr] > 0 || (app.btl_chr_flg[chr] & 0x00080000 /* BTL_FLG_ALIVE_SAVING */) != 0)
                                {
                                    alpha = KEY_DIR_ANA_ALL;
                                }
                            }
                            else if (app.btl_chr_hp[chr] <= 0 && skill_data_tbl[skill][9] != 92)
                            {
                                alpha = KEY_DIR_ANA_ALL;
                            }
                            else if (skill_data_tbl[skill][12] == -6 && act_chr_chk(app, chr) != 0)
                            {
                                alpha = KEY_DIR_ANA_ALL;
                            }
                        }
                        else if ((app.btl_chr_flg[chr] & 0x00080000 /* BTL_FLG_ALIVE_SAVING */) != 0)
                        {
                            alpha = KEY_DIR_ANA_ALL;
                        }
                        // Below 90, each row's portrait is drawn at size 68 instead of 100. A row
                        // marked by target_set_chk gets the highlight colour and cursor pattern
                        // 146 above it, bobbing by curTim2.
                        if (app.scr_hensu[20] < 90)
                        {
                            if (alpha == 100 && target_set_chk(app, chr) != 0)
                            {
                                SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 857 + screen_ofx + base_x, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 68, 68, 0, -1, 0, 100, b_icade_col_par_get());
                                draw_ptn_sub(app, 146, 857 + screen_ofx + base_x + 20, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90 - 26 + app.curTim2, 100, 100, 0);
                            }
                            else
                            {
                                SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 857 + screen_ofx + base_x, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 68, 68, 0, -1, 0, 100, alpha);
                            }
                        }
                        else if (alpha == 100 && target_set_chk(app, chr) != 0)
                        {
                            SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 857 + screen_ofx + base_x - 23 + 40, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90 - 12, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, b_icade_col_par_get());
                            if (chr < 3 && app.scr_hensu[1050 + chr + 3] != -1)
                            {
                                ofs = 0;
                                ptn = btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + chr + 3])] + 1;
                                // Indexes 6 and above are centred in a 70 px space by (70 -
                                // all_ptn[ptn * 4 + 2]) / 2, so a value of 50 moves the portrait
                                // 10 px right. Lower indexes keep offset 0.
                                if (app.scr_hensu[1050 + chr + 3] >= 6)
                                {
                                    ofs = (70 - app.all_ptn[(ptn * 4) + 2]) / 2;
                                }
                                SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 857 + screen_ofx + base_x - 23 + ofs, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90 - 12 + 44, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, b_icade_col_par_get());
                            }
                            draw_ptn_sub(app, 146, 857 + screen_ofx + base_x + 20, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90 - 26 + app.curTim2, 100, 100, 0);
                        }
                        else
                        {
                            SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 857 + screen_ofx + base_x - 23 + 40, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90 - 12, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                            if (chr < 3 && app.scr_hensu[1050 + chr + 3] != -1)
                            {
                                ofs = 0;
                                ptn = btl_cmd_bup_tbl[(int)(app.scr_hensu[1050 + chr + 3])] + 1;
                                if (app.scr_hensu[1050 + chr + 3] >= 6)
                                {
                                    ofs = (70 - app.all_ptn[(ptn * 4) + 2]) / 2;
                                }
                                SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 857 + screen_ofx + base_x - 23 + ofs, 452 - (leader - 1) * 90 + screen_ofy + 14 + i * 90 - 12 + 44, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                            }
                        }
                        if (alpha == 100)
                        {
                            // Each enabled row's 112 x 90 key area reports code 14, 15 or 16 for
                            // chr 0-2.
                            sys_key_req(14 + chr, 834 + screen_ofx + base_x, 452 - (leader - 1) * 90 + screen_ofy + i * 90, 112, 90, 1, 2);
                        }
                    }
                }
            }
            else if (app.btl_pha == 7 && app.selBtl != 7 /* KEY_BTN_L */)
            {
                // Enemy target picker for phase 7, with the same KEY_BTN_L exception as the ally
                // picker.
                base_x = 0;
                if (app.sys_save[61] != 0)
                {
                    // Mirrored: 742 + ofx - 738 - 2 * ofx puts the panel at 4 - ofx.
                    base_x = -738 - screen_ofx * 2;
                }
                draw_ptn_sub(app, 290, 742 + screen_ofx + base_x, 304 + screen_ofy, 260, 400, 0);
                i = 0;
                for (; i < 4; i++)
                {
                    // Grid position comes from the loop index: sub_x is 112 for i 0 and 1 and 224
                    // for i 2 and 3, and i % 2 picks the upper or lower row. So i = 3 lands at
                    // sub_x 224, 112 px down.
                    sub_x = 112;
                    sub_x += i / 2 * 112;
                    // area_emy_idx_get gives -1 for an area with no enemy. Such an area, or one
                    // whose enemy has 0 HP or less, shows placeholder pattern 46 and gets no key
                    // area.
                    chr = area_emy_idx_get(app, b_chk_area[i]);
                    if (chr != -1 && app.btl_chr_hp[chr] > 0)
                    {
                        alpha = 100;
                        size = 100;
                        // Each grid slot has its own pattern, 295-298. Alpha and size stay at 100
                        // here, so target_set_chk alone decides the highlight and cursor.
                        ptn = 295 + i;
                        if (alpha == 100 && target_set_chk(app, chr) != 0)
                        {
                            SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 630 + screen_ofx + 21 + sub_x + base_x, 324 + screen_ofy + i % 2 * 112, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, size, size, 0, -1, 0, 100, b_icade_col_par_get());
                            draw_ptn_sub(app, 146, 650 + screen_ofx + 13 + sub_x + base_x, 290 + screen_ofy + i % 2 * 112 + app.curTim2, 100, 100, 0);
                        }
                        else
                        {
                            SprReqSub(shared_data.all_img[(int)app.all_idx[ptn]], 630 + screen_ofx + 21 + sub_x + base_x, 324 + screen_ofy + i % 2 * 112, app.all_ptn[(ptn * 4)], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, size, size, 0, -1, 0, 100, alpha);
                        }
                        if (alpha == 100)
                        {
                            // Key code 19 + (area - 6): areas 9, 6, 10 and 7 report 22, 19, 23 and
                            // 20. Each key area is a 112 x 112 box starting 10 px left of and
                            // above the slot's base point.
                            sys_key_req(19 + (b_chk_area[i] - 6), 630 + screen_ofx + sub_x - 10 + base_x, 304 + screen_ofy + i % 2 * 112 - 10, 112, 112, 1, 2);
                        }
                    }
                    else
                    {
                        draw_ptn(app, 46, 630 + screen_ofx + 13 + sub_x + base_x, 321 + screen_ofy + i % 2 * 102);
                    }
                }
            }
        }
        // Auto battle: the auto button appears only during a battle that has not ended, with no
        // auto_chg_wait pending and none of the mask-132096 message bits set.
        if (app.btl_auto_flg && (app.btl_moji_flg & 132096) == 0 && app.auto_chg_wait == 0 && app.battle_flg && !app.battle_end_flg)
        {
            // && binds tighter than ||. Outside phase 5, or with no message showing, the button is
            // drawn; in phase 5 during a message, steal_msg_idx must equal steal_msg_draw_idx and
            // kibako_set_flg must be clear.
            if (app.btl_pha != 5 || app.moji_time == 0 || app.steal_msg_idx == app.steal_msg_draw_idx && !app.kibako_set_flg)
            {
                sub_x = 0;
                if (app.sys_save[61] != 0)
                {
                    // Mirrored: the button moves from 10 - ofx to 880 + ofx.
                    sub_x = 870 + screen_ofx * 2;
                }
                // Shown only while btl_auto_flg_keep is set. Pattern 64 sits at the side column's
                // position and is drawn in the highlight colour from b_icade_col_par_get().
                if (app.btl_auto_flg_keep)
                {
                    SprReqSub(shared_data.all_img[(int)app.all_idx[64]], 10 - screen_ofx + sub_x, 387 + screen_ofy, app.all_ptn[64 * 4], app.all_ptn[64 * 4 + 1], app.all_ptn[64 * 4 + 2], app.all_ptn[64 * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, b_icade_col_par_get());
                    // This shares key code b_key_tbl[1][1] with the auto side button in the same
                    // column, with a fixed 68 x 68 area.
                    sys_key_req(b_key_tbl[1][1], 10 - screen_ofx + sub_x, 387 + screen_ofy, 68, 68, 1, 2);
                    isDrawAutoButton = true;
                }
            }
        }
        // While any mask-132096 message bit is set, the whole screen, shifted by screen_ofx and
        // screen_ofy, becomes one key area reporting KEY_DIR_5. btl_moji_disp clears these bits
        // when its timer runs out.
        if ((app.btl_moji_flg & 132096) != 0)
        {
            sys_key_req(KEY_DIR_5, -screen_ofx, -screen_ofy, screen_width, screen_height, (1 / 1), 2);
        }
    }

    /// <summary>
    /// Draws and counts down the battle message. Log drawing and log control run every frame
    /// outside the result screen, while the target name, timer and wait icon run only while
    /// moji_time is nonzero. When the timer runs out it clears btl_moji_flg, which also ends the
    /// full-screen key area that btl_cock_draw registers.
    /// </summary>
    private void btl_moji_disp(gameSystem.GameLib app) {
        /* 結果表示中なら処理を中断 */
        if (app.result_start_flg != false) {
            return;
        }
        
        /* 言葉表示     */
        set_font_type2(KEY_DIR_10);
        
        // Log drawing comes before log control on every frame, even when no message timer is
        // running.
        btl_msg_log_draw(app);  /* ログ系の処理 */
        btl_msg_log_ctrl(app);  /* ログ系の処理 */
        
        if ( app.moji_time != 0 ) {
            setFont(0/*&normal_font*/, KEY_DIR_10);
            
            // The target name shows only with the SYS_KEY_BUTTON_OFF bit set and the log-init-show
            // bit clear.
            if (
                (app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0 &&
                (app.btl_moji_flg & 0x01000000 /* BTL_MOJI_LOG_INIT_SHOW */) == 0
            ) {
                // For an item command, the target-name kind comes from column 1 of
                // item_effect_no_tbl, indexed by the held item number.
                if ( app.btl_com_dat == 3 ) {
                    skill_target_name_draw( app, item_effect_no_tbl[(int)( app.have_item_list[app.itemIdx] )][1] );
                }
                else {
                    // A giga attack in either target picker (phase 6 or 7) passes kind 0; every
                    // other case takes column 4 of skill_data_tbl for the current skill.
                    if ((app.btl_chr_flg[(int)(app.btl_act_que_tbl[0])] & 0x00200000 /* BTL_FLG_GIGA_ATK */) != 0) {
                        if ( app.btl_pha == 7 || app.btl_pha == 6 ) {
                            skill_target_name_draw(app, 0);
                        } else {
                            skill_target_name_draw(app, (int)( skill_data_tbl[ app.skillIdxSta ][ 4 ] ));
                        }
                    } else {
                        skill_target_name_draw(app, (int)( skill_data_tbl[ app.skillIdxSta ][ 4 ] ));
                    }
                }
            }
            
            // The decrement comes first, so a message with 1 frame left clears btl_moji_flg on
            // this same frame. A result below 0 is also reset to 0.
            app.moji_time--;
            if ( app.moji_time <= 0 ) {
                app.moji_time = 0;
                app.btl_moji_flg = 0;
            }
            
            // In auto battle, outside a conversation and without auto_moji_non_kasoku_flg, the
            // rest of the message is cut to 8 frames. For example, 60 remaining becomes 59 and
            // then 8, so the message ends 8 frames later.
            if ( app.btl_auto_flg && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time > 8 ) {
                app.moji_time = 8;
            }
            // Wait icon 225 is drawn while a mask-132096 bit is still set, bobbing 0-4 px as
            // sysTim / 4 % 5 advances every four ticks. It is not drawn on the frame the timer
            // runs out, because the flags were just cleared.
            if ( (app.btl_moji_flg & 132096) != 0 ) {
                draw_ptn_sub(app, 225, 898, 66 - screen_ofy + app.sysTim / 4 % 5, 70, 50, 0);
            }
        }
    }
}
