/*
 * Draws the arena's cup, course and challenge-confirm screens from per-course tables. It also
 * keeps and scrolls a log of up to 150 script message lines, and adds a few small menu helpers.
 * tougijyou_draw reads app.selGrp as the stage (0 cup pick, 1 course pick, 2 confirm, 3
 * not-enough-gold notice), app.selEqu as the cup and app.selMnu as the course, and indexes the
 * per-course tables with selEqu * 3 + selMnu. msg_rireki_set copies the current message lines into
 * app.scr_keep_msg. rireki_draw then shows that log as a list scrolled in pixels, and rireki_init
 * must run first to set the scroll start and the fade-in counter.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    // Arena courses, by cup * 3 + course (a cup opens with the win of the previous cup's last
    // course, flag 122 + (cup - 1) * 3): {level the course is meant for, entry fee}.
    private int[,] tougijyou_info_tbl = { { 5, 100 }, { 10, 300 }, { 15, 500 }, { 20, 700 }, { 25, 900 }, { 30, 1100 },
        { 35, 1300 }, { 40, 1500 }, { 45, 1700 }, { 50, 1900 }, { 55, 2100 }, { 60, 2300 } };
    // Prize and early-bonus icons, a pair per course: pattern (-1 none), size.
    private int[] tougijyou_syouhin_icon_tbl = { -1, 0, -1, 0, -1, 0,
        -1, 0, -1, 0, -1, 0,
        -1, 0, -1, 0, -1, 0,
        -1, 0, -1, 0, -1, 0 };
    /// <summary>
    /// Same layout as the prize icon table: entry course * 2 is the pattern and course * 2 + 1 the
    /// drawn size, and tougijyou_draw skips any pair whose pattern is -1.
    /// </summary>
    private int[] tougijyou_souki_icon_tbl = { -1, 0, -1, 0, -1, 0,
        -1, 0, -1, 0, -1, 0,
        -1, 0, -1, 0, -1, 0,
        -1, 0, -1, 0, -1, 0 };
    // Choice buttons in a 944-wide window, by button count - 1: x offset, width, pitch. Four are
    // the customise menu's four heroes (gameSystem_menu_custom_draw.cs, favourites).
    private short[,] sel_btn_pos_tbl = { { 317, 310, 0 }, { 141, 310, 352 }, { 32, 280, 300 }, { 25, 210, 228 } };
    /// <summary>
    /// Cup and difficulty names, indexed by app.selEqu (cup) and by course (0 to 2); the e_ arrays
    /// carry the English text in the same order and are used when japan is false.
    /// </summary>
    private string[] tougijyou_cup_tbl = { "ブロンズ", "シルバー", "ゴールド", "メイド" };
    private string[] tougijyou_level_tbl = { "初級", "中級", "上級" };
    private string[] e_tougijyou_cup_tbl = { "Bronze", "Silver", "Gold", "Maid" };
    private string[] e_tougijyou_level_tbl = { "Easy", "Normal", "Hard" };
    // The teams of each course's three rounds, by cup * 9 + course * 3 + round.
    private string[] tougijyou_emy_grp_name = { "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ",
        "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ",
        "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ",
        "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ", "魔物チームＡ", "魔物チームＢ", "魔物チームＣ" };
    /// <summary>
    /// English team names, with the same cup * 9 + course * 3 + round indexing as the Japanese
    /// array above.
    /// </summary>
    private string[] e_tougijyou_emy_grp_name = { "Team A", "Team B", "Team C", "Team A", "Team B", "Team C", "Team A", "Team B", "Team C",
        "Team A", "Team B", "Team C", "Team A", "Team B", "Team C", "Team A", "Team B", "Team C",
        "Team A", "Team B", "Team C", "Team A", "Team B", "Team C", "Team A", "Team B", "Team C",
        "Team A", "Team B", "Team C", "Team A", "Team B", "Team C", "Team A", "Team B", "Team C" };
    // Prizes, by course: text before and after the count of arena coins (tougijyou_syouhin_coin_num,
    // the coins the exchange shop takes, scr_hensu[255]).
    private string[,] tougijyou_syouhin_list = { { "コイン", "枚" }, { "コイン", "枚" }, { "コイン", "枚" },
        { "コイン", "枚" }, { "コイン", "枚" }, { "コイン", "枚" },
        { "コイン", "枚" }, { "コイン", "枚" }, { "コイン", "枚" },
        { "コイン", "枚" }, { "コイン", "枚" }, { "コイン", "枚" } };
    /// <summary>
    /// English prize text; column 0 is empty, so the English line begins with the coin count.
    /// </summary>
    private string[,] e_tougijyou_syouhin_list = { { "", " coins" }, { "", " coins" }, { "", " coins" },
        { "", " coins" }, { "", " coins" }, { "", " coins" },
        { "", " coins" }, { "", " coins" }, { "", " coins" },
        { "", " coins" }, { "", " coins" }, { "", " coins" } };
    /// <summary>
    /// Base arena-coin prize per course. tougijyou_draw multiplies it by one more than the count of
    /// item 367 held, e.g. course 4 (Silver Normal, base 5) with 2 of that item shows 5 * 3 = 15
    /// coins.
    /// </summary>
    private short[] tougijyou_syouhin_coin_num = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
    // Early bonus, by course: what the course gives a party at most 5 levels above its level.
    private string[,] tougijyou_souki_list = { { "薬草" }, { "聖水" }, { "毒消草" },
        { "薬草" }, { "聖水" }, { "毒消草" },
        { "薬草" }, { "聖水" }, { "毒消草" },
        { "薬草" }, { "聖水" }, { "毒消草" } };
    /// <summary>
    /// English early-bonus item names, indexed by course like the Japanese column above.
    /// </summary>
    private string[,] e_tougijyou_souki_list = { { "Herb" }, { "Water of healing" }, { "Antidote herb" },
        { "Herb" }, { "Water of healing" }, { "Antidote herb" },
        { "Herb" }, { "Water of healing" }, { "Antidote herb" },
        { "Herb" }, { "Water of healing" }, { "Antidote herb" } };
    // Special rules, by course.
    private string[] tougijyou_jyouken_list = { "なし", "なし", "なし",
        "なし", "なし", "なし",
        "なし", "なし", "なし",
        "なし", "なし", "なし" };
    /// <summary>
    /// English special-rule text, one entry per course in the same order as the Japanese list.
    /// </summary>
    private string[] e_tougijyou_jyouken_list = { "None", "None", "None",
        "None", "None", "None",
        "None", "None", "None",
        "None", "None", "None" };

    // Answer 0 is no, answer 1 yes (the arena's selAsk 0 backs out; the quit dialog quits on its
    // button 0, labelled ask_str[1 - a]).
    private static string[] ask_str = { "いいえ", "はい" };
    /// <summary>
    /// English labels for the same two answers, used when japan is false.
    /// </summary>
    private static string[] e_ask_str = { "No", "Yes" };

    /// <summary>
    /// Draws one frame of the arena menu and registers its touch areas, but changes no selection
    /// state; input handling elsewhere moves selGrp, selEqu, selMnu and selAsk. Stage 0 draws the
    /// cup icons over a message window and returns early. Every other stage draws the course panel
    /// for cup selEqu and course selMnu plus the three difficulty buttons. Stage 2 adds the yes/no
    /// dialog on top, and stage 3 adds the gold warning.
    /// </summary>
    private void tougijyou_draw(GameLib app)
    {
        // Scratch values reused across the loops: ix is the draw alpha or size, i3/i5 are
        // cursor-frame flags (16384 marks the highlighted entry), i7 is the key id passed with a
        // touch area, and i8/i9 are the dialog button origin.
        int ix;
        int i3; int i5;
        int i7;
        int i8 = 10; int i9;
        string str;
        // Round labels, text colours and cup names per index; only the first three round entries
        // are read, because the round loop runs 0 to 2.
        string[] str2 = new string[] { "１回戦", "２回戦", "最終戦", "最終戦" };
        string[] str3 = new string[] { "Round 1", "Round 2", "Round 3", "Round 3" };
        int[] ic = new int[] { 8847269, 4259697, 16729072, 16729072 };
        string[] str4 = new string[] { "ブロンズカップ", "シルバーカップ", "ゴールドカップ", "メイドカップ" };
        string[] str5 = new string[] { "Bronze Cup", "Silver Cup", "Gold Cup", "Maid Cup" };
        // id holds the pattern numbers for the cup emblem drawn at both sides of the course panel,
        // and ie holds the cup icons on the cup-pick screen, both indexed by cup.
        int[] id = new int[] { 83, 84, 85, 86 };
        int[] ie = new int[] { 443, 444, 445, 446 };
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        if (app.selGrp == 0)
        {
            // On the cup screen the gradient covers only the area above the message window, which
            // starts at y = 480 + screen_ofy.
            fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, 480 + screen_ofy + screen_ofy, 127, 0, 75, 75, 0);
            msg_window_draw(app, -screen_ofx, 480 + screen_ofy, 0);
            setFont(0, 32);
            if (japan)
            {
                drawString_sub(app, "ランクを選んで下さいね～。", KEY_DIR_11, 480 + screen_ofy + 24, 0);
            }
            else
            {
                drawString_sub(app, "Which will it be for you today?", KEY_DIR_11, 480 + screen_ofy + 24, 0);
            }
            setFont(0, 24);
        }
        else
        {
            fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127, 0, 75, 75, 0);
        }
        if (japan)
        {
            __setColor(app, 16759296);
            drawString_sub(app, "所持金", 639, 9, 8);
            __setColor(app, 16777215);
            // The player's gold is read from script variable 308 and drawn right-aligned at x 842,
            // just left of the currency label.
            draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
            __setColor(app, 16759296);
            drawString_sub(app, "ＧＯＬＤ", 863, 9, 8);
        }
        else
        {
            __setColor(app, 16759296);
            drawString_sub(app, "Gold: ", 639, 9, 8);
            __setColor(app, 16777215);
            draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2, 0);
            __setColor(app, 16759296);
            drawString_sub(app, " ", 863, 9, 8);
        }
        if (app.selGrp == 0)
        {
            int i10 = 4;
            // The fourth cup's icon appears only once flag 128 is set; otherwise three cups are
            // laid out.
            if (app.scr_flg[128] == 0)
            {
                i10 = 3;
            }
            // The icons are centred at a 200-pixel pitch: with 4 cups the first x is 405 - 300 =
            // 105 (then 305, 505, 705), and with 3 cups it is 205 (405, 605).
            int i11 = 405 - ((i10 - 1) * 100);
            for (int i12 = 0; i12 < i10; i12++)
            {
                i3 = 1;
                i5 = 1;
                __setColor(app, 16777215);
                ix = 100;
                if (i12 == app.selEqu)
                {
                    // The selected cup gets a pulsing alpha from icade_col_par_get and a yellow
                    // highlight.
                    ix = icade_col_par_get(0);
                    i3 |= 16384;
                    __setColor(app, 16776960);
                    i5 = 3;
                }
                i7 = 14 + i12;
                // A locked cup is drawn at half alpha in grey, and its key id is set to 0 so
                // sys_key_req gives it no usable key; cup 0 is never locked.
                if (i12 != 0 && app.scr_flg[122 + ((i12 - 1) * 3)] == 0)
                {
                    ix /= 2;
                    __setColor(app, 9737364);
                    i7 = 0;
                }
                // The touch area (150x130) is larger than the 100x100 icon drawn at the same
                // origin, and a tap on cup n sends key 14 + n.
                sys_key_req(i7, i11 + (i12 * 200), 175, 150, 130, 1, 2);
                draw_ptn_sub2(app, ie[i12], i11 + (i12 * 200), 175, 100, 100, 0, ix, 100, 0, 0, 0, 0, 0, 0);
            }
            return;
        }
        // From here on, the course panel for cup selEqu is drawn; it is shown in every stage
        // except 0.
        window_draw(app, 0, 40, 960, 328, 16, 0, 100);
        draw_ptn(app, id[app.selEqu], 64, KEY_DIR_SHARP);
        draw_ptn(app, id[app.selEqu], 828, KEY_DIR_SHARP);
        setFont(0, KEY_DIR_22);
        __setColor(app, 16776960);
        if (japan)
        {
            str = System.String.Format("－ {0} ＣＵＰ －", tougijyou_cup_tbl[app.selEqu]);
        }
        else
        {
            str = System.String.Format("- {0} Cup -", e_tougijyou_cup_tbl[app.selEqu]);
        }
        drawString_sub(app, str, 480, USER_KEY_BUTTON_MAX, 9);
        setFont(0, 24);
        // One row per round: the colour label, the team name taken from cup * 9 + course * 3 +
        // round, and the battle type.
        for (int i13 = 0; i13 < 3; i13++)
        {
            __setColor(app, ic[i13]);
            if (japan)
            {
                drawString_sub(app, str2[i13], 192, i13 * KEY_DIR_20 + 119 + KEY_DIR_3, 8);
            }
            else
            {
                drawString_sub(app, str3[i13], 192, i13 * KEY_DIR_20 + 119 + KEY_DIR_3, 8);
            }
            __setColor(app, 16777215);
            if (japan)
            {
                drawString_sub(app, tougijyou_emy_grp_name[(app.selEqu * 3 * 3) + (app.selMnu * 3) + i13], 288, i13 * KEY_DIR_20 + 119 + KEY_DIR_3, 8);
            }
            else
            {
                drawString_sub(app, e_tougijyou_emy_grp_name[(app.selEqu * 3 * 3) + (app.selMnu * 3) + i13], 288, i13 * KEY_DIR_20 + 119 + KEY_DIR_3, 8);
            }
            if (japan)
            {
                drawString_sub(app, "チーム戦", 672, i13 * KEY_DIR_20 + 119 + KEY_DIR_3, 8);
            }
            else
            {
                drawString_sub(app, "Team Battle", 672, i13 * KEY_DIR_20 + 119 + KEY_DIR_3, 8);
            }
        }
        __setColor(app, 16747520);
        if (japan)
        {
            drawString_sub(app, "景\u3000品", 192, 238, 8);
        }
        else
        {
            drawString_sub(app, "Prize: ", 192, 238, 8);
        }
        __setColor(app, 16777215);
        // The prize shows prefix, count and suffix. Holding item 367 multiplies the base count by
        // (held + 1); otherwise the base count is shown as is. English text sits 40 pixels further
        // right than Japanese.
        if (tougijyou_syouhin_coin_num[(app.selEqu * 3) + app.selMnu] != -1)
        {
            if (get_have_item_num(app, 367, 1) > 0)
            {
                if (japan)
                {
                    drawString_sub(app, tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[(app.selEqu * 3) + app.selMnu] * (get_have_item_num(app, 367, 1) + 1), 1) + tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 1], 352, 238, 8);
                }
                else
                {
                    drawString_sub(app, e_tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[(app.selEqu * 3) + app.selMnu] * (get_have_item_num(app, 367, 1) + 1), 1) + e_tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 1], 392, 238, 8);
                }
            }
            else if (japan)
            {
                drawString_sub(app, tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[(app.selEqu * 3) + app.selMnu], 1) + tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 1], 352, 238, 8);
            }
            else
            {
                drawString_sub(app, e_tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[(app.selEqu * 3) + app.selMnu], 1) + e_tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 1], 392, 238, 8);
            }
        }
        else if (japan)
        {
            drawString_sub(app, tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 0], 352, 238, 8);
        }
        else
        {
            drawString_sub(app, e_tougijyou_syouhin_list[(app.selEqu * 3) + app.selMnu, 0], 392, 238, 8);
        }
        // The prize icon is drawn only when the course's pattern entry is not -1, and its size
        // entry is used for both width and height.
        if (tougijyou_syouhin_icon_tbl[((app.selEqu * 3) + app.selMnu) * 2] != -1)
        {
            ix = tougijyou_syouhin_icon_tbl[(((app.selEqu * 3) + app.selMnu) * 2) + 1];
            if (japan)
            {
                draw_ptn_sub(app, tougijyou_syouhin_icon_tbl[((app.selEqu * 3) + app.selMnu) * 2], 312, 233, ix, ix, 0);
            }
            else
            {
                draw_ptn_sub(app, tougijyou_syouhin_icon_tbl[((app.selEqu * 3) + app.selMnu) * 2], 352, 233, ix, ix, 0);
            }
        }
        __setColor(app, 16747520);
        if (japan)
        {
            drawString_sub(app, "早期特典", 192, 272, 8);
        }
        else
        {
            drawString_sub(app, "Level Bonus: ", 192, 272, 8);
        }
        // Early-bonus state: flag 206 + course means it has already been taken (grey, marked
        // received); otherwise chk_tougijyou_souki with the course's level from tougijyou_info_tbl
        // decides between white (can be earned) and grey (excluded).
        if (app.scr_flg[206 + ((app.selEqu * 3) + app.selMnu)] != 0)
        {
            __setColor(app, 9737364);
            if (japan)
            {
                drawString_sub(app, tougijyou_souki_list[(app.selEqu * 3) + app.selMnu, 0] + "(取得済)", 352, 272, 8);
            }
            else
            {
                drawString_sub(app, e_tougijyou_souki_list[(app.selEqu * 3) + app.selMnu, 0] + "(Received)", 392, 272, 8);
            }
        }
        else if (chk_tougijyou_souki(app, tougijyou_info_tbl[(app.selEqu * 3) + app.selMnu, 0]))
        {
            __setColor(app, 16777215);
            if (japan)
            {
                drawString_sub(app, tougijyou_souki_list[(app.selEqu * 3) + app.selMnu, 0], 352, 272, 8);
            }
            else
            {
                drawString_sub(app, e_tougijyou_souki_list[(app.selEqu * 3) + app.selMnu, 0], 392, 272, 8);
            }
        }
        else
        {
            __setColor(app, 9737364);
            if (japan)
            {
                drawString_sub(app, tougijyou_souki_list[(app.selEqu * 3) + app.selMnu, 0] + "(対象外)", 352, 272, 8);
            }
            else
            {
                drawString_sub(app, e_tougijyou_souki_list[(app.selEqu * 3) + app.selMnu, 0] + "(Excluded)", 392, 272, 8);
            }
        }
        if (tougijyou_souki_icon_tbl[((app.selEqu * 3) + app.selMnu) * 2] != -1)
        {
            ix = tougijyou_souki_icon_tbl[(((app.selEqu * 3) + app.selMnu) * 2) + 1];
            if (japan)
            {
                draw_ptn_sub(app, tougijyou_souki_icon_tbl[((app.selEqu * 3) + app.selMnu) * 2], 312, 267, ix, ix, 0);
            }
            else
            {
                draw_ptn_sub(app, tougijyou_souki_icon_tbl[((app.selEqu * 3) + app.selMnu) * 2], 350, 267, ix, ix, 0);
            }
        }
        __setColor(app, 16747520);
        if (japan)
        {
            drawString_sub(app, "特殊ルール：", 192, 306, 8);
        }
        else
        {
            drawString_sub(app, "Rules: ", 192, 306, 8);
        }
        __setColor(app, 16777215);
        if (japan)
        {
            drawString_sub(app, tougijyou_jyouken_list[(app.selEqu * 3) + app.selMnu], 336, 306, 8);
        }
        else
        {
            drawString_sub(app, e_tougijyou_jyouken_list[(app.selEqu * 3) + app.selMnu], 376, 306, 8);
        }
        __setColor(app, 16777215);
        if (japan)
        {
            drawString_sub(app, "チャレンジする難易度を選択してください", 480, 380, 9);
        }
        else
        {
            drawString_sub(app, "Select a difficulty.", 480, 380, 9);
        }
        // Difficulty buttons sit at a 321-pixel pitch from x 1; the highlight appears only in
        // stage 1, so in the dialog stages the course button is not highlighted.
        for (int i14 = 0; i14 < 3; i14++)
        {
            __setColor(app, 16777215);
            i3 = 1;
            i5 = 1;
            ix = 100;
            i7 = 14 + i14;
            if (i14 == app.selMnu && app.selGrp == 1)
            {
                i3 |= 16384;
                __setColor(app, 16776960);
                i5 = 3;
            }
            // Course n of a cup unlocks with flag 120 + cup * 3 + n - 1, the flag at the previous
            // course's index. E.g. Silver Hard (cup 1, course 2) needs flag 124, and course 0 is
            // always open. A locked button gets the KEY_DIR_ANA_ALL value as its alpha, grey text,
            // and key id 0.
            if (i14 != 0 && app.scr_flg[120 + ((app.selEqu * 3) + i14) - 1] == 0)
            {
                ix = KEY_DIR_ANA_ALL;
                __setColor(app, 9737364);
                i7 = 0;
            }
            draw_win_cur_area(app, 1 + (i14 * 321), 414, 316, 144, i3, i5, ix, i7);
            setFont(0, KEY_DIR_22);
            if (japan)
            {
                drawString_sub(app, tougijyou_level_tbl[i14], 159 + (i14 * 321), 431, 9);
            }
            else
            {
                drawString_sub(app, e_tougijyou_level_tbl[i14], 159 + (i14 * 321), 431, 9);
            }
            setFont(0, 24);
            if (japan)
            {
                str = System.String.Format("ＬＶ{0}～相当", get_str_large_num(app, tougijyou_info_tbl[(app.selEqu * 3) + i14, 0], 1));
                drawString_sub(app, str, 159 + (i14 * 321), 483, 9);
                drawString_sub(app, "参加費", KEY_DIR_25 + (i14 * 321), 516, 8);
                // The entry fee comes from column 1 of tougijyou_info_tbl, and the level line
                // above uses column 0.
                draw_kazu_str_sub(app, tougijyou_info_tbl[(app.selEqu * 3) + i14, 1], 1, 231 + (i14 * 321), 516, 1, 8, -1, 0);
                drawString_sub(app, "Ｇ", 255 + (i14 * 321), 516, 8);
            }
            else
            {
                str = System.String.Format("Level {0}+", get_str_large_num(app, tougijyou_info_tbl[(app.selEqu * 3) + i14, 0], 1));
                drawString_sub(app, str, 159 + (i14 * 321), 483, 9);
                drawString_sub(app, "Fee: ", KEY_DIR_25 + (i14 * 321), 516, 8);
                draw_kazu_str_sub(app, tougijyou_info_tbl[(app.selEqu * 3) + i14, 1], 1, 231 + (i14 * 321), 516, 1, 8, -1, 0);
                drawString_sub(app, " gold", 255 + (i14 * 321), 516, 8);
            }
        }
        // Stage 1 (and any stage other than 2 and 3) ends here. Stage 3 dims the screen and shows
        // the gold warning. Its key-14 touch area covers the whole screen, so any tap closes it.
        if (app.selGrp != 2)
        {
            if (app.selGrp == 3)
            {
                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                window_draw(app, 8, 205, 944, 230, 8, 2, 100);
                __setColor(app, 16777215);
                if (japan)
                {
                    drawString_sub(app, "ＧＯＬＤが足りません！", 480, 307, 9);
                }
                else
                {
                    drawString_sub(app, "Not enough money!", 480, 307, 9);
                }
                // The prompt arrow cycles through five patterns from 355, changing every 4 ticks
                // of sysTim.
                draw_ptn(app, 225, 860, 355 + ((app.sysTim / 4) % 5));
                sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
            return;
        }
        // Stage 2: the screen is dimmed behind a 944-wide dialog asking to confirm the challenge.
        fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
        window_draw(app, 8, 205, 944, 230, 16, 0, 100);
        __setColor(app, 16777215);
        if (japan)
        {
            drawString_sub(app, "挑戦しますか？", 480, 227, 9);
        }
        else
        {
            drawString_sub(app, "Challenge this difficulty?", 480, 227, 9);
        }
        for (int i15 = 0; i15 < 2; i15++)
        {
            // The two buttons use the two-button row of sel_btn_pos_tbl: x = 8 + 141 + i * 352, so
            // 149 and 501, each 310 wide. Button i sends key 14 + i, and ask_str puts No first.
            i8 = 8 + sel_btn_pos_tbl[1, 0] + (i15 * sel_btn_pos_tbl[1, 2]);
            i9 = 205;
            __setColor(app, 16777215);
            i3 = 1;
            i5 = 1;
            // The yellow cursor is drawn only when the save setting at KEY_DIR_17 is non-zero;
            // otherwise neither button is highlighted.
            if (i15 == app.selAsk && app.sys_save[KEY_DIR_17] != 0)
            {
                i5 |= 16384;
                __setColor(app, 16776960);
            }
            draw_win_cur_area(app, i8, i9 + 123, (int)sel_btn_pos_tbl[1, 1], 70, i5, i3, 100, 14 + i15);
            if (japan)
            {
                drawString_sub(app, ask_str[i15], i8 + (sel_btn_pos_tbl[1, 1] / 2), i9 + 123 + 24, 9);
            }
            else
            {
                drawString_sub(app, e_ask_str[i15], i8 + (sel_btn_pos_tbl[1, 1] / 2), i9 + 123 + 24, 9);
            }
        }
    }




    /// <summary>
    /// Empties all 150 log slots, marks each as a plain line (name index -1), and sets the write
    /// position back to 0.
    /// </summary>
    private void msg_rireki_init(GameLib app)
    {
        for (int i = 0; i < 150; i++)
        {
            app.scr_keep_msg[i] = System.String.Empty;
            app.scr_keep_name_idx[i] = -1;
        }
        app.keep_scr_name = System.String.Empty;
        app.scr_keep_msg_idx = 0;
    }
    /// <summary>
    /// Moves the four current message slots into the log. Empty or single-space slots are skipped,
    /// but all four live slots (now_scr_msg) are cleared either way. Only the saved copy of a
    /// non-empty slot is emptied.
    /// </summary>
    private void msg_rireki_set(GameLib app)
    {
        for (int i = 0; i < 4; i++)
        {
            if (app.save_now_scr_msg[i] != System.String.Empty && app.save_now_scr_msg[i] != " ")
            {
                // Once the log is full, every entry shifts down by one to drop the oldest, and the
                // index steps back to 149 so the new line goes into the last slot.
                if (app.scr_keep_msg_idx == 150)
                {
                    for (int i2 = 1; i2 < 150; i2++)
                    {
                        app.scr_keep_msg[i2 - 1] = app.scr_keep_msg[i2];
                        app.scr_keep_name_idx[i2 - 1] = app.scr_keep_name_idx[i2];
                    }
                    app.scr_keep_msg_idx--;
                }
                app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[i];
                app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;
                // Text from slot 0 gets name index 1, which rireki_draw shows in yellow, and it is
                // also kept as keep_scr_name.
                if (i == 0)
                {
                    app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
                    app.keep_scr_name = app.save_now_scr_msg[i];
                }
                app.save_now_scr_msg[i] = System.String.Empty;
                app.scr_keep_msg_idx++;
            }
            app.now_scr_msg[i] = System.String.Empty;
            app.key_zero_cnt_time = 0;
        }
    }
    /// <summary>
    /// Prepares the log view. itemIdxSta is the scroll position in pixels, with KEY_DIR_18 as the
    /// row height and KEY_DIR_3 rows visible. Starting at (count - KEY_DIR_3) rows puts the newest
    /// lines at the bottom, clamped to 0 when the log is shorter than a page. genFlg = 10 starts a
    /// ten-frame fade-in handled by rireki_draw.
    /// </summary>
    private void rireki_init(GameLib app)
    {
        app.itemIdx = 0;
        app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18;
        if (app.itemIdxSta < 0)
        {
            app.itemIdxSta = 0;
        }
        app.sftKeyChg2 = 0;
        app.sftKeyChg = 0;
        app.rireki_disp_flg = 1;
        app.genCnt = 0;
        app.genFlg = 10;
    }
    /// <summary>
    /// Draws the log and handles its input each frame. During the fade it only draws the
    /// background; after that it draws the visible rows, the scroll bar, and applies one of:
    /// closing, drag or flick, analog bar, or key scrolling. The scroll position is itemIdxSta plus
    /// the live drag offset itemIdx, kept within 0 to count * KEY_DIR_18 - 544, the height of the
    /// 544-pixel view.
    /// </summary>
    private void rireki_draw(GameLib app)
    {
        int i;
        int i2;
        int i3;
        int i4;
        int i5; int i6; int i7; int i8; int i9; int i10;
        int ret;
        int i11 = 92;
        int i12 = 382;
        // Resets the message-timing counters every frame while the log is open, so the script's
        // message display does not advance behind it.
        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;
        app.scr_msg_draw_cnt_old = 0;
        app.scr_msg_draw_cnt = 0;
        shared_data.sys_window_flg &= -2;
        shared_data.sys_window_flg |= KEY_DIR_18;
        // Fade-in: genFlg counts 10 down to 0 and the background alpha rises by 8 each frame,
        // reaching the steady 80 used below. Touch state is reset on the last fade frame, and no
        // input is read until the fade ends.
        if (app.genFlg > 0)
        {
            app.genFlg--;
            fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, (10 - app.genFlg) * 8, (10 - app.genFlg) * 8, 0);
            if (app.genFlg == 0)
            {
                double_touch_init(false);
            }
            cock_waku_draw(app, 0);
            return;
        }
        fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 80, 80, 0);
        // The first visible row is the scroll position divided by the row height, and i3 is the
        // pixel remainder. When the view is between rows, one extra row is drawn so the bottom
        // edge stays filled, and the clip hides the overflow.
        i2 = (app.itemIdxSta + app.itemIdx) / KEY_DIR_18;
        i3 = (app.itemIdxSta + app.itemIdx) % KEY_DIR_18;
        i4 = KEY_DIR_3;
        if (i3 != 0)
        {
            i4++;
        }
        setClipPush();
        setClip(KEY_ALL_WORK_IDX, KEY_DIR_14, 800, 552);

        for (i = 0; i < i4 && i < app.scr_keep_msg_idx; i++)
        {
            __setColor(app, 16777215);
            if (app.scr_keep_name_idx[i + i2] != -1)
            {
                __setColor(app, 16776960);
            }
            _drawString(app.scr_keep_msg[i + i2], 124, KEY_DIR_14 + (i * KEY_DIR_18) - i3);
        }

        setClipPop();
        // The scroll bar and drag area appear only when the log has at least a page of rows. The
        // drag area stops at x 860 + screen_ofx so the bar at x 892 stays separate.
        if (app.scr_keep_msg_idx >= KEY_DIR_3)
        {
            draw_item_bar_analog(app, 892, i11, i12, app.scr_keep_msg_idx * KEY_DIR_18, 544, app.itemIdxSta + app.itemIdx);
            drag_area_set(0, -screen_ofx, -screen_ofy, 860 + screen_ofx, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        }
        app.sftKeyChg = 3;
        // Closing (soft key 1 or on-screen key 102) plays a sound and clears rireki_disp_flg. If
        // the script lock check passes, it also sets the soft-key mode. Because genFlg was
        // borrowed as the fade counter, its saved value in genFlgKeep is put back when
        // itemIdxKeepFlag is set, unless menu_memo_jump is set.
        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 || IsButtonDownSoftKey(true, 102))
        {
            snd_req_sub(app, KEY_DIR_10, 1);
            app.rireki_disp_flg = 0;

            if (Scr_lock_chk(app))
            {
                app.sftKeyChg = 0;
                app.sftKeyChg2 = KEY_DIR_27;
            }
            if (app.itemIdxKeepFlag)
            {
                if (!app.menu_memo_jump)
                {
                    app.genFlg = app.genFlgKeep;
                    app.itemIdxKeepFlag = false;
                }
            }
        }
        else
        {
            ret = drag_ctrl(0, out i5, out i6, out i7, out i8, out i9, true, 7, 6);
            if (i6 != 0 || app.genCnt != 0)
            {
                // Flick inertia: genCnt is a speed scaled by 65535. Each frame it moves the view
                // by -genCnt / 65535 pixels and keeps 85% of its value. E.g. 20 * 65535 scrolls up
                // 20, then 17, then about 14, 12, 10, 8, 7, 6 pixels, and it stops once the speed
                // is within ±5. A new touch (drag_start_y[0] set) stops it at once.
                if (app.genCnt != 0)
                {
                    if (drag_start_y[0] != -1)
                    {
                        app.genCnt = 0;
                    }
                    else
                    {
                        app.itemIdxSta += ((int)(app.genCnt * -1) / 65535);
                        app.genCnt = app.genCnt * 85 / 100;
                        if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5)
                        {
                            app.genCnt = 0;
                        }
                    }
                    // Hitting either end stops inertia and resets the drag origin, so the next
                    // drag starts from the clamped position.
                    if (app.itemIdxSta + app.itemIdx < 0)
                    {
                        app.itemIdxSta = 0;
                        app.itemIdx = 0;
                        app.genCnt = 0;
                        drag_ctrl_start_pos_set(0, 0, 0);
                    }
                    else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_18)
                    {
                        app.itemIdxSta = (app.scr_keep_msg_idx * KEY_DIR_18) - 544;
                        app.itemIdx = 0;
                        app.genCnt = 0;
                        drag_ctrl_start_pos_set(0, 0, 0);
                    }
                }
                else
                {
                    // The drag delta is negated, so dragging upward scrolls toward newer lines.
                    // While dragging (ret 1) only itemIdx follows the finger. On release (ret 0)
                    // it is folded into itemIdxSta and clamped.
                    i6 *= -1;
                    app.itemIdx = (short)i6;
                    if (ret == 0)
                    {
                        app.itemIdxSta += app.itemIdx;
                        app.itemIdx = 0;
                        if (app.itemIdxSta < 0)
                        {
                            app.itemIdxSta = 0;
                        }
                        else if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18)
                        {
                            app.itemIdxSta = (app.scr_keep_msg_idx * KEY_DIR_18) - 544;
                        }
                    }
                    else if (ret == 1)
                    {
                        if (app.itemIdxSta + app.itemIdx < 0)
                        {
                            app.itemIdxSta = 0;
                            app.itemIdx = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        }
                        else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_18)
                        {
                            app.itemIdxSta = (app.scr_keep_msg_idx * KEY_DIR_18) - 544;
                            app.itemIdx = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        }
                    }
                    else if (ret >= 6 && ret <= 9)
                    {
                        app.genCnt = -(KEY_DIR_6 + ((ret - 6) * 10)) * 65535;
                        app.itemIdxSta += app.itemIdx;
                        app.itemIdx = 0;
                    }
                    else if (ret >= 14 && ret <= KEY_DIR_3)
                    {
                        app.genCnt = (KEY_DIR_6 + ((ret - 14) * 10)) * 65535;
                        app.itemIdxSta += app.itemIdx;
                        app.itemIdx = 0;
                    }
                }
            }
            else if ((app.joy & _KEY_DIR_ANA_ALL3) != 0)
            {
                // Analog bar: the cursor position along the bar is turned into a fraction scaled
                // by 65535 and applied to the same maximum position that rireki_init uses. E.g.
                // halfway along the bar gives half of (count - KEY_DIR_3) rows.
                i = get_analog_item_bar_cur_pos(app, i11 + KEY_DIR_18, i12 - 65, 0, 2);
                i10 = (i * 65535) / (i12 - 65);
                app.itemIdxSta = ((((app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18) * i10) / 65535);
                if (app.itemIdxSta < 0)
                {
                    app.itemIdxSta = 0;
                }
            }
            else if (app.scr_keep_msg_idx > KEY_DIR_3)
            {
                // Key scrolling works only when the log is longer than a page. Up moves one row;
                // at the top, the plain up key wraps to the bottom, but the page-key path
                // (page_up_down) does not wrap.
                if (page_up_down > 0 || (app.joyCnt & 1) != 0)
                {
                    if (app.itemIdxSta > 0)
                    {
                        app.itemIdxSta -= KEY_DIR_18;
                        if (app.itemIdxSta < 0)
                        {
                            app.itemIdxSta = 0;
                        }
                    }
                    else if (page_up_down == 0)
                    {
                        app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18;
                        if (app.itemIdxSta < 0)
                        {
                            app.itemIdxSta = 0;
                        }
                    }
                    app.itemIdx = (short)0;
                }
                else if (page_up_down < 0 || (app.joyCnt & 8) != 0)
                {
                    // Down moves one row and clamps at the bottom. At the exact bottom, the plain
                    // down key wraps to the top, while page_up_down does not.
                    if (app.itemIdxSta + 544 == app.scr_keep_msg_idx * KEY_DIR_18)
                    {
                        if (page_up_down == 0)
                        {
                            app.itemIdxSta = 0;
                        }
                    }
                    else
                    {
                        app.itemIdxSta += KEY_DIR_18;
                        if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18)
                        {
                            app.itemIdxSta = (app.scr_keep_msg_idx * KEY_DIR_18) - 544;
                        }
                    }
                    app.itemIdx = (short)0;
                }
                else if ((app.joyCnt & 128) != 0 || IsButtonDownSoftKey(true, 106))
                {
                    if (app.itemIdxSta > 0)
                    {
                        app.itemIdxSta -= 544;
                        if (app.itemIdxSta < 0)
                        {
                            app.itemIdxSta = 0;
                        }
                    }
                }
                else if ((app.joyCnt & 64) != 0 || IsButtonDownSoftKey(true, 107))
                {
                    if (app.itemIdxSta + 544 < app.scr_keep_msg_idx * KEY_DIR_18)
                    {
                        app.itemIdxSta += 544;
                        if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18)
                        {
                            app.itemIdxSta = (app.scr_keep_msg_idx * KEY_DIR_18) - 544;
                        }
                    }
                }
            }
        }
        cock_waku_draw(app, 0);
    }
    /// <summary>
    /// Returns the multi-draw count for the gacha: 11 by default, 10 when kakin_gatya_flg is 1.
    /// </summary>
    private int gacha_renzoku_max_get(GameLib app)
    {
        int i = 11;
        if (app.kakin_gatya_flg == 1)
        {
            i = 10;
        }
        return i;
    }
    /// <summary>
    /// Starts selection control 0 at sel with five entries in the Japanese build and four
    /// otherwise.
    /// </summary>
    private void kakin_sel_ctrl_init(GameLib app, int sel)
    {
        int i = 5;
        if (!gameSystem.japan)
        {
            i = 4;
        }
        sel_ctrl_init(app, 0, sel, i);
    }
    /// <summary>
    /// Thin public entry points: DrawInit2D resets the 2D effect request list, and Draw2D queues
    /// effect efe_no at (x, y) with an optional wait, both through the draw_2d_req functions.
    /// </summary>
    public void DrawInit2D(GameLib app)
    {
        draw_2d_req_init(app);
    }
    public void Draw2D(GameLib app, int efe_no, int x, int y, int wait = 0)
    {
        draw_2d_req(app, efe_no, x, y, wait);
    }



}
