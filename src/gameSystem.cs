/*
 * Handles the title-side flows and new-game and load setup for the game, all working on the shared
 * GameLib state: scr_hensu (6000 shorts) and scr_flg (2000 bytes) hold script state, sys_save
 * holds system data, and gamPha picks the next phase. A premium ticket grant is checked against
 * version tables and then shown on its own screen until the player confirms it. Title menu choices
 * are routed to phases, and a loaded game is prepared and snapshotted. A modal dialog is stored by
 * one call and drawn by later "rewrite" calls. Companion stats are computed and clamped, a new
 * game's variables are filled, and the save-slot summaries are built from raw save bytes.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// ゲームのメインシステム
public partial class gameSystem{

    //----


    // ----

    // New-game party (rows 0-3) and the rows 8-11 a script's party change reads (gameSystem_code_draw_string.cs:1603):
    // stored level (0 = level 1), the three attribute slots (scr_hensu[864..866]: attribute 0-4 or
    // -1), equipment for item_soubi modes 0-3 (-1 none), skills learned at start (-1 none): the
    // hero knows skill 36 (the attack on every enemy, skill_data_tbl).
    private short[][] ini_ply_data = {
        new short[] { 0, 0, -1, -1, -1, -1, -1, -1, 36, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 3, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 3, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
        new short[] { 0, 3, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
    };
    // Starting level of attributes 0-2 per row of ini_ply_data.
    private sbyte[][] ini_zoku_data = {
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
        new sbyte[] { 0, 0, 0 },
    };


    // Initial trust values scr_hensu[39 + n], a percentage (100 = plain, gameSystem_btl_auto_brain.cs:720).
    private short[] default_sinraido = { 100, 100, 100, 100, 100, 100, 100, 100 };


    /// <summary>
    /// Japanese names of the four heroes; game_data_init copies one per hero when japan is set.
    /// </summary>
    private static string[] chr_name_tbl = { "アレフ", "ミエル", "ユキノ", "マイキー" };
    /// <summary>
    /// English names in the same order, used when japan is false.
    /// </summary>
    private static string[] e_chr_name_tbl = { "Aleph", "Miel", "Yukino", "Michael" };

    //*******************************
    /*
     * CheckGatyaTicket
     * 
     * 引数	app
     * 引数	work
     * 戻り値	boolean	0：ガチャチケット，ログイン獲得はなし
     * 			1：ガチャチケット，ログイン獲得ありの場合
     	・ガチャチケットは．１回のキーイベントで１回加算可能です．
     	・（本流にあるイベント番０で１回，イベント番１でもう１回，本流外ダンジョンで１回で１回ずつになる）
     	・ログイン獲得は．該当キーイベント時または不具合処理内にて獲得確認し，獲得後は毎回リセットする。
     */
    private bool CheckGatyaTicket(GameLib app)
    {
        // Stays 0, so the stored key always equals the EVENT table value exactly.
        int key_set_flg = 0;
        int get_num;

        // テーブルの取得
        VersionData e = get_VersionData("EVENT");
        VersionData date = get_VersionData("DATE");

        // With either table missing nothing is granted and sys_save[143] is left alone.
        if (e == null || date == null)
        {
            return false;
        }

        // イベントキー取得チェック
        if (app.sys_save[143] < e.value[0])
        {
            // Reached only while the stored key is behind the EVENT value. The DATE value is the
            // ticket count. Example: key 2, event 3, date 5 sets the key to 3, adds 5 tickets and
            // returns true; the next call finds 3 < 3 false, so the grant is not repeated.
            get_num = date.value[0];
            // A count of 99 moves the key forward without granting anything, so later calls return
            // false until the EVENT value rises again.
            if (get_num == 99)// 不具合対策処理。本来は０
            {
                app.sys_save[143] = (sbyte)(e.value[0] + key_set_flg);
                return false;
            }
            // For a count of 0 or less (other than 99) the key is not moved, so the same check
            // runs again on the next call.
            if (get_num > 0)
            {
                app.sys_save[143] = (sbyte)(e.value[0] + key_set_flg);
                AddTicket(app, get_num);
                // A nonzero ticket_num keeps GatyaTicketPhase on screen and supplies the number it
                // shows.
                app.ticket_num = (sbyte)get_num;
                return true;
            }
        }
        return false;
    }


    //*************
    /*
 * GatyaTicketPhase
 * 引数	app
 * 戻り値	void
 * 
 */
    private void GatyaTicketPhase(GameLib app)
    {

        // Confirming clears the count, so the check below leaves the screen in the same frame.
        if ((app.joyTrg & _KEY_DIR_0) != 0)
        {//ボタンＯＫ
            app.ticket_num = 0;
        }

        if (app.ticket_num <= 0)
        {
            // The screen closes to phase 6 as soon as no ticket count remains. Nothing below is
            // drawn.
            app.gamPha = 6;
            return;
        }

        // Full-screen window; everything after this is drawn over it on each frame.
        window_draw(app, 0, 0, 960, 640, 16, 0, 100);


        // ----
        __setColor(app, 0xffff00);
        setFont(0, 40);

        if (japan)
        {
            drawStringCenter("プレミアムチケットプレゼント", 480, 40);
        }
        else
        {
            drawStringCenter("■■ Premium Tickets ■■", 480, 40);

        }
        draw_ptn_sub2(app, 399, 134, 40, 150, 150, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        draw_ptn_sub2(app, 399, 774, 40, 150, 150, 0, 100, 100, 0, 0, 0, 0, 0, 0);


        // Both line arrays hold 13 entries, so the footer line below lands at the same y in either
        // language.
        string[] draw_str = {
			string.Format("プレミアムチケットが{0}枚プレゼントされました。",get_str_large_num(app,app.ticket_num,1)),
			"",
			"",
			string.Format("プレミアムチケットは、通常、{0}分くらいプレイされると到達できる",get_str_large_num(app,60,1)),    //60
			"ダンジョン「星影のほら穴」の中盤にて発生する　　　　　　を見た",
			"セーブデータにて利用する事ができます。",
			"",
			"",
			"【メニュー】⇒【ショップ】に行くと、",
			"プレミアムチケットを消費して武具練成や",
			"エイユウ・リング練成が行えます！",
			"",
			"",
		};
        string[] draw_str_e = {
			string.Format("The party has received {0} Premium Tickets.",get_str_large_num(app,app.ticket_num,1)),
			"",
			"",
			string.Format("Premium Tickets can be received every {0} after reaching",get_str_large_num(app,60,1)), //60
			"the midway point in Eclipse Cave. These can be used",
			"between the various save data.",
			"",
			"",
			"By using a Premium Ticket in the Shop section of the menu,",
			"the party can play Jar Breakers to win weapons and rings!",
			"",
			"",
			"",
		};

        setFont(0, 24);
        __setColor(app, 0xffffff);
        if (japan)
        {
            for (int i = 0; i < draw_str.Length; ++i)
            {
                // Lines run down from y 140, 24 px apart, all centred on x 480.
                drawStringCenter(draw_str[i], 480, 140 + i * 24);
            }
        }
        else
        {
            for (int i = 0; i < draw_str_e.Length; ++i)
            {
                drawStringCenter(draw_str_e[i], 480, 140 + i * 24);
            }
        }

        __setColor(app, 0xffff00);

        // Two 2-pixel rules 832 wide, at y 202 and 298, frame part of the text block. Their x is
        // taken from USER_KEY_BUTTON_MAX.
        _fillRect(USER_KEY_BUTTON_MAX, 108 + 94, 832, 2);
        _fillRect(USER_KEY_BUTTON_MAX, 108 + 190, 832, 2);

        if (japan)
        {
            drawStringCenter("　　　　　　　　　　　　　　　　　　　　　　練成イベント　　　", 480, 128 + 108);
            // Footer y is 140 + 13 * 24 = 452, just under the last text line.
            drawStringCenter("※プレミアムチケットはセーブファイル間で共有されます。", 480, 140 + draw_str.Length * 24);

            // OK button area near the bottom edge, with its label centred at y 550.
            draw_win_cur_area(app, 8, 520, 944, 80, 0x4010, 3, 100, 14L);
            drawString_sub(app, "ＯＫ", 480, 550, 9);
        }
        else
        {
            drawStringCenter("※ Premium Tickets are shared between save files.", 480, 140 + draw_str.Length * 24);

            draw_win_cur_area(app, 8, 520, 944, 80, 0x4010, 3, 100, 14L);
            drawString_sub(app, "OK", 480, 550, 9);
        }



    }


    //*******************************
    /*
     * changeNextPhasePhaTit
     * 
     * 変更先のフェーズをセットします。
     * ※タイトルとバトルの切り替え部分だからフェーズを切り替えますが
     * ※元々の切り替え先なのでダイアログを置いて切り替えているわけではありません
     * 引数	app
     * 引数	selNum
     * 引数	isTitle		タイトルからの切り替え
     * 戻り値	void
     */
    private void changeNextPhasePhaTit(GameLib app, int selNum, bool isTitle)
    {
        // Choice 7 stops all sound and frees images 1, 2, 3, 9 and 10 before game_load(app, 3).
        // The two mbup images are set afterwards, so they use whatever ids game_load leaves in
        // scr_hensu[248] and [249].
        if (selNum == 7)
        {//データ＋バトル
            bgm_stop(app);
            snd_stop(app, 0);
            image_delete(app, 1);
            image_delete(app, 2);
            image_delete(app, 9);
            image_delete(app, 3);
            image_delete(app, 10);
            game_load(app, 3);
            menu_mbup_img_set(app, app.scr_hensu[248], 0);
            menu_mbup_img_set(app, app.scr_hensu[249], 1);
            app.not_flip_cnt = 2;
        }
        else if (selNum == 2)
        {//シェイプ
            // Choices 2, 3 and 1 each set title_jump = 1 and load both selSys and selGrp with the
            // same group code.
            app.sftKeyChg = 0;
            app.selOpt = 0;
            app.selOptSta = 0;
            app.gamPha = 17;
            app.selMnu = 7;

            app.title_jump = 1;	// タイトルからのジャンプ
            app.selSys = app.selGrp = 0x04;
        }
        else if (selNum == 3)
        {//ヘルプ
            app.help_sub_idx = app.help_idx = 0;
            app.help_idx_sta = 0;
            app.sftKeyChg = 0;
            app.selMnu = 7;
            app.gamPha = 14;

            app.title_jump = 1;	// タイトルからのジャンプ
            app.selSys = app.selGrp = 0x03;
        }
        else if (selNum == 1)
        {
            app.gamPha = 20;
            app.selMnu = 7;

            app.title_jump = 1;	// タイトルからのジャンプ

            app.selSys = app.selGrp = 0x01;
        }
        else if (selNum == 10)
        {
            // Only the phase and title_jump change here; selMnu, selSys and selGrp keep their
            // current values.
            app.gamPha = 80;//ガチャ

            app.title_jump = 1;	// タイトルからのジャンプ
        }
        else if (selNum == 0)
        {
            // The shop also resets the cursor and selection state. Any selNum not handled here
            // changes nothing.
            app.gamPha = 57;//ショップ
            app.sftKeyChg = 3;
            icade_key_csr_init();
            sel_ctrl_init(app, 1, 1, 2);
        }
    }

    private void load_set(GameLib app, bool qflg)
    {

        // Rebuilds the display names of all four heroes from the loaded data.
        for (int i = 0; i < 4; ++i)
        {
            name_str_set(app, i);
        }

        app.fldNum = -1;

        app.plaNum = -1;

        //ロードしたのでコンティニューフラグをプレイにする
        app.continue_flg = 1;
        // Play resumes in phase 11, with the field and place indexes cleared to -1.
        app.gamPha = 11;

        app.mini_map_pos = 255;
        app.mini_map_wait = 0;

        // Snapshots the freshly loaded flags and variables into mem_flg and mem_hensu. The sizes
        // match the 2000 and 6000 entries game_data_init clears.
        for (int i = 0; i < 2000; ++i)
        {
            app.mem_flg[i] = app.scr_flg[i];
        }

        for (int i = 0; i < 6000; ++i)
        {
            app.mem_hensu[i] = app.scr_hensu[i];
        }

        app.sftKeyChg = 0;

        app.title_jump = app.btl_jump = 0;

        // The player sprite pattern is chosen from scr_hensu[1058] of the loaded data.
        app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1058]);


        // The session clock restarts from this moment and the suspend time is cleared.
        app.startGameTime = currentTimeMillis();

        app.suspendTime = 0;

        // --------------------
        // マップ名表示 
        app.map_name_idx = -1;
        app.map_name_cancel = 0;
        app.battle_flg = false;


        // --------------------
        // セーブ
        if (!qflg)
        {

            // Only a full load (qflg false) records the chosen slot. A menu_sel of 5 or more skips
            // the sys_save write, and data_idx_save stores 320 bytes of sys_save at index 0.
            if (app.menu_sel < 5)
            {
                app.sys_save[4] = (sbyte)app.menu_sel;
                data_idx_save(app, app.sys_save, 0, 0, 320);
            }

            if (app.bk_gamPha == 34)// キーコンフィグだったら
            {
                app.bk_gamPha = 21;// 元のメニューに戻す
            }
        }

        // Runs for both qflg values, after the write above.
        app.sys_save[25] = app.scr_flg[140];

        // ここStartTime
        app.keep_data_chk_start = 1;

        app.debComIdx = 0;

        // 会話履歴初期化
        msg_rireki_init(app);
    }

    // とりあえず短形キー対応
    private int soft_all_chg_chk(GameLib app)
    {
        // Counts the soft keys that have a pending change differing from the current value. A
        // value of -1 means no change was requested.
        int count = 0;

        if (app.sftKeyChg != -1)
        {
            if (app.sftKeyNum != app.sftKeyChg)
            {
                count++;
            }
        }
        if (app.sftKeyChg2 != -1)
        {
            if (app.sftKeyNum2 != app.sftKeyChg2)
            {
                count++;
            }
        }

        // Returns 1 only when both keys differ. Example: sftKeyChg 0 against sftKeyNum 1, with
        // sftKeyChg2 -1, gives a count of 1 and returns 0.
        if (count > 1)
        {
            return 1;
        }

        return 0;
    }

    //----

    private void dialog(GameLib app, string bstr)
    {
        String str = "";
        int i;
        int x;
        int wid, wi2;
        int y;
        int type = 0;
        int[] dia_y = { 300, 300, 300, 300 };
        int fof = 0;
        int col = 0xFFFFFF;

        // ダイアログ開始直後から移動しない
        if (app.dialogFlg == 0)
        {// 0の時スタートする許可
            // Only a dialogFlg of 0 is promoted to 1. Values of 2, 3 and 99 set by callers are
            // kept.
            app.now_not_flip_flg = true;
            app.dialogFlg = 1;
        }

        // Both soft labels are blanked on every call, drawing or not.
        this._setSoftLabel(app, 1, "");
        this._setSoftLabel(app, 0, "");

        // Any string other than "rewrite" is only stored, with joy_wait set to 5 and diaTim reset,
        // and nothing is drawn. Each later "rewrite" call draws app.diaStr.
        if (bstr == "rewrite")
        {
            str = app.diaStr;//		文字列
            app.dialog_disp_flg = 1;
        }
        else
        {
            app.diaStr = bstr;//文字列
            app.joy_wait = 5;
            app.diaTim = app.sysTim;

            return;
        }

        // y serves only as a flag: 16 without a subline, 32 with one. fof lifts the text 16 px, or
        // 32 px if dia_sub_str[0] is also set. Example: main line at 300 - 32 = 268, subline at
        // 304.
        y = 16;
        if (app.diaSubStr.Length > 0)
        {
            y += 16;
            fof = -16;

            if (app.dia_sub_str[0].Length > 0)
            {
                fof = -32;
            }
        }

        // 戦闘中
        if (app.dialogFlg == 99)
        {
            // Battle version: a smaller window, with an animated pattern cycling through 5 frames
            // of 4 ticks each. diaTim is not advanced in this branch.
            window_draw(app, 80, 160, 800, 240, 8, 1, 100);

            draw_ptn(app, 225, 790, 328 + (app.diaTim / 4 % 5));

            x = 480;
            type = 1;
            setFont(0, 24);		// フォントの設定

            __setColor(app, col);
            drawString_sub(app, str, x, 260 + fof, type);
            if (y != 16)
            {
                // The subline sits at a fixed y of 286, with no fof offset.
                drawString_sub(app, app.diaSubStr, x, 286, type);
            }

            if (app.dia_sub_str_col_num == 0)
            {
                __setColor(app, 0xFFD622);
            }
            else
            {
                __setColor(app, 0xFFFFFF);
            }

            for (i = 0; i < 2; i++)
            {
                if (app.dia_sub_str[i].Length > 0)
                {
                    // Extra rows are drawn at 260 + (i + 2) * 36 - 10, which gives 322 and 358.
                    drawString_sub(app, app.dia_sub_str[i], x, 260 + (i + 2) * 36 - 10, type);
                }
            }
            setFont(0, 24);	// フォントの設定

            // タッチ
            sys_key_req(0x000A, -screen_ofx, 0, screen_width, 640, 1, 2);

            // Select clears dialogFlg, so the next stored string opens a new dialog at state 1.
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
            {//ボタンＯＫ、ボタンＤＥ
                app.dialogFlg = 0;
            }

        }
        else
        {// 戦闘以外では文字を白くして
            // In phase 0 the screen is cleared to black and x centres the wider of the two
            // strings. y is only ever 16 or 32, so the subline width is always compared. Example:
            // widths 400 and 600 give x = (960 - 600) / 2 = 180.
            if (app.gamPha == 0)
            {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);

                if (app.draw_gage_flg != 0)
                {
                    draw_gage(app, app.draw_gage_len);
                }

                wi2 = get_str_width(str);
                if (y != 24)
                {
                    wid = get_str_width(app.diaSubStr);
                    if (wi2 < wid)
                    {
                        wi2 = wid;
                    }
                }
                x = (960 - wi2) / 2;

                __setColor(app, col);
            }
            else
            {
                // In other phases the scene underneath is redrawn first: the controller view,
                // pending menu bits, the shop item, then cock_disp and a flush.
                if (app.gamPha == KEY_DIR_SC_DN)
                {
                    gctrl_v2_ctrl_draw(app);
                }
                if (app.mnuFlg != 0)
                {
                    app.cptDrw |= app.mnuFlg;

                }

                if (app.scr_hensu[301] != 0)
                {
                    select_shop_item(app, app.scr_hensu[301]);
                }


                cock_disp(app);
                str_canvas_flush();

                // ----
                if (app.dialogFlg == 1)
                {
                    // State 1 draws the window without dimming. States 2, 3 and any other value
                    // first cover the screen with translucent black (alpha 0x7f), and otherwise
                    // draw the same way.
                    window_draw(app, 8, 205, 944, 230, 8, 1, 100);

                    draw_ptn(app, 225, 860, 355 + (app.diaTim / 4 % 5));

                    x = 480;
                    type = 9;
                    setShadowColor(app, 0x000000);
                    col = 0xffff00;
                    if (app.dia_str_col_num != 0)
                    {
                        col = 0xffffff;
                    }
                    // Setting -1 makes the colour step after the main text skip both colour
                    // changes, so the extra rows keep the main line's colour.
                    app.dia_sub_str_col_num = -1;

                    // タッチ(全画面)
                    sys_key_req(0x000F, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }
                else if (app.dialogFlg == 2)
                {
                    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

                    window_draw(app, 8, 205, 944, 230, 8, 1, 100);

                    draw_ptn(app, 225, 860, 355 + (app.diaTim / 4 % 5));

                    x = 480;
                    type = 9;
                    setShadowColor(app, 0x000000);
                    col = 0xffff00;
                    if (app.dia_str_col_num != 0)
                    {
                        col = 0xffffff;
                    }
                    app.dia_sub_str_col_num = -1;

                    // タッチ(全画面)
                    sys_key_req(0x000F, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }
                else if (app.dialogFlg == 3)
                {
                    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

                    window_draw(app, 8, 205, 944, 230, 8, 1, 100);

                    draw_ptn(app, 225, 860, 355 + (app.diaTim / 4 % 5));

                    x = 480;
                    type = 9;
                    setShadowColor(app, 0x000000);
                    col = 0xffff00;
                    if (app.dia_str_col_num != 0)
                    {
                        col = 0xffffff;
                    }
                    app.dia_sub_str_col_num = -1;

                    // タッチ(全画面)
                    sys_key_req(0x000F, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }
                else
                {
                    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);

                    window_draw(app, 8, 205, 944, 230, 8, 1, 100);

                    draw_ptn(app, 225, 860, 355 + (app.diaTim / 4 % 5));

                    x = 480;
                    type = 9;
                    setShadowColor(app, 0x000000);
                    col = 0xffff00;
                    if (app.dia_str_col_num != 0)
                    {
                        col = 0xffffff;
                    }
                    app.dia_sub_str_col_num = -1;

                    // タッチ(全画面)
                    sys_key_req(0x000F, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }

                // ----

                app.diaTim++;
            }

            // ----

            setFont(0, 24);	// フォントの設定

            __setColor(app, col);
            // The index dialogFlg - 1 requires dialogFlg to be 1 to 4 here. All four entries are
            // 300, so the main line sits at 300 + fof.
            drawString_sub(app, str, x, dia_y[app.dialogFlg - 1] + fof, type);
            if (y != 16)
            {
                // The subline is drawn 36 px below the main line.
                drawString_sub(app, app.diaSubStr, x, dia_y[app.dialogFlg - 1] + 36 + fof, type);
            }

            if (app.dia_sub_str_col_num == 0)
            {
                __setColor(app, 0xFFD622);
            }
            else if (app.dia_sub_str_col_num != -1)
            {
                __setColor(app, 0xFFFFFF);
            }

            for (i = 0; i < 2; i++)
            {
                if (app.dia_sub_str[i].Length > 0)
                {
                    // Extra rows follow at 36 px steps: 372 and 408 when fof is 0.
                    drawString_sub(app, app.dia_sub_str[i], x, dia_y[app.dialogFlg - 1] + (i + 2) * 36 + fof, type);
                }
            }
            setFont(0, 24);	// フォントの設定

        }

    }


    //*************
    /*
 * otomon_para_get
 * 
 * 引数	app
 * 引数	otomon_idx
 * 引数	get_para
 * 引数	chr
 * 戻り値	int
 */
    private int otomon_para_get(GameLib app, int otomon_idx, int get_para, int chr)
    {
        int ret;

        // Raw table value, returned unchanged when get_para is outside 1 to 6.
        ret = otomon_para_tbl[otomon_idx][get_para];
        // Maps get_para 1 to 6 onto the chr_para_get indexes 8, 9, 0, 1, 4 and 5.
        int[] tbl = { 8, 9, 0, 1, 4, 5 };
        if (get_para >= 1 && get_para <= 6)
        {
            if (chr != -1)
            {
                // Table value plus the companion's bonus scr_hensu[3629 + idx] acts as a
                // percentage of the character's stat. Example: stat 500, table 80, bonus 20 gives
                // 500 * 100 / 100 = 500. The result is capped at 99999 for get_para 1 and at 9999
                // for the others.
                ret = (chr_para_get(app, chr, tbl[get_para - 1]) * (ret + app.scr_hensu[3629 + otomon_idx])) / 100;
                if (get_para == 1)
                {
                    if (ret >= 99999) ret = 99999;
                }
                else
                {
                    if (ret >= 9999) ret = 9999;
                }
            }
            else
            {
                // With no character (-1) the result is just table value plus bonus, with no cap.
                ret = ret + app.scr_hensu[3629 + otomon_idx];
            }
        }
        return ret;
    }


    //*************
    /*
 * otomon_hp_mp_reset
 * 
 * 引数	app
 * 引数	ohidx
 * 戻り値	void
 */
    private void otomon_hp_mp_reset(GameLib app, int ohidx)
    {
        int otomon_idx = 0;
        int old_top_chr = 38;
        int chr = -1;

        if (ohidx != -1)
        {
            otomon_idx = app.scr_hensu[248 + ohidx];
            old_top_chr = otomon_idx + 1;
            chr = btl_tairetu_idx_get2(app, 6 + ohidx);
        }

        // The max pass runs first and lowers current values. The code below then refills the
        // current HP and MP to full.
        otomon_hp_mp_max_reset(app, ohidx);

        if (ohidx == -1)
        {
            // Slot 6 is the first companion. The value at 1050 + chr - 3 is passed as the
            // character whose stats scale it.
            chr = btl_tairetu_idx_get2(app, 6);
            if (chr != -1)
            {//オトモンを配列に設定した時
                // HP is written through sint_set2 into the slot pair 400+n / 1121+n, and MP
                // straight into 416+n as a short.
                sint_set2(app, app.scr_hensu, 400, 400 + 721, otomon_para_get(app, app.scr_hensu[248], 1, app.scr_hensu[1050 + chr - 3]));
                app.scr_hensu[416] = (short)otomon_para_get(app, app.scr_hensu[248], 2, app.scr_hensu[1050 + chr - 3]);
            }


            chr = btl_tairetu_idx_get2(app, 7);
            if (chr != -1)
            {//オトモンを配列に設定した時
                sint_set2(app, app.scr_hensu, 400 + 1, 400 + 721 + 1, otomon_para_get(app, app.scr_hensu[249], 1, app.scr_hensu[1050 + chr - 3]));
                app.scr_hensu[416 + 1] = (short)otomon_para_get(app, app.scr_hensu[249], 2, app.scr_hensu[1050 + chr - 3]);
            }


        }
        else
        {
            chr = btl_tairetu_idx_get2(app, 6 + ohidx);
            if (chr != -1)
            {//オトモンを配列に設定した時
                sint_set2(app, app.scr_hensu,
                        400 + ohidx,//HP1000
                        400 + 721 + ohidx,// HP Max
                        otomon_para_get(app, app.scr_hensu[248 + ohidx], 1, app.scr_hensu[1050 + chr - 3]));
                app.scr_hensu[416 + ohidx] = (short)otomon_para_get(app, app.scr_hensu[248 + ohidx], 2, app.scr_hensu[1050 + chr - 3]);
            }
        }
    }


    // ↑levelからoto-monのHP計算してる
    private void otomon_hp_mp_max_reset(GameLib app, int ohidx)
    {

        int i;
        // For -1 the range covers both companion slots 0 and 1; otherwise only the one given.
        int start = 0;
        int end = 2;
        int xx;
        int yy;
        int chr = -1;

        if (ohidx != -1)
        {
            start = ohidx;
            end = start + 1;
        }

        //どちらもＭＡＸのみの設定
        for (i = start; i < end; i++)
        {
            chr = btl_tairetu_idx_get2(app, 6 + i);

            if (chr != -1)
            {
                // xx is the HP result (parameter 1) and yy the MP result (parameter 2).
                xx = otomon_para_get(app, app.scr_hensu[248 + i], 1, app.scr_hensu[1050 + chr - 3]);
                yy = (short)otomon_para_get(app, app.scr_hensu[248 + i], 2, app.scr_hensu[1050 + chr - 3]);

                // The maxima go to 408+i / 1129+i and 424+i.
                sint_set2(app, app.scr_hensu,
                        408 + i,//HP1000
                        408 + 721 + i,// HP Max
                        xx);
                app.scr_hensu[424 + i] = (short)yy;

                // Current HP and MP are only ever lowered to the new max, never raised. Example:
                // max 1200 with current 1500 becomes 1200.
                if (xx < sint_get2(app, app.scr_hensu, 400 + i, 400 + 721 + i))//現在HP
                {
                    sint_set2(app, app.scr_hensu, 400 + i, 400 + 721 + i, xx);
                }
                if (yy < app.scr_hensu[416 + i])
                {
                    app.scr_hensu[416 + i] = (short)yy;
                }

            }


        }

    }


    //*************
    /*
 * game_data_init
 * 
 * ゲームデータ初期化設定
 * 引数	app
 * 戻り値	void
 */
    private void game_data_init(GameLib app)
    {

        int i, j;

        app.plyIdx = 0;
        // Every flag and variable starts from zero, so only the values set below differ from 0.
        for (i = 0; i < 2000; i++)
        {
            app.scr_flg[i] = 0;
        }

        for (i = 0; i < 6000; i++)
        {
            app.scr_hensu[i] = 0;
        }

        sint_set(app, app.scr_hensu, 308, 3000);			//3000

        wep_work_init(app);//武器フラグ初期化	
        bcombo_data_init(app);//必殺技

        // One pass per hero, using rows 0 to 3 of ini_ply_data.
        for (i = 0; i < 4; i++)
        {
            app.scr_hensu[738 + i] = ini_ply_data[i][0];
            app.scr_hensu[514 + i] = -1;
            app.scr_hensu[522 + i] = -1;
            app.scr_hensu[530 + i] = -1;
            app.scr_hensu[466 + i] = -1;
            app.scr_hensu[594 + i] = -1;
            // Each hero has a stride of 4 attribute slots: three from the table, and the fourth
            // set to -1.
            app.scr_hensu[864 + i * 4] = ini_ply_data[i][1];
            app.scr_hensu[865 + i * 4] = ini_ply_data[i][2];
            app.scr_hensu[866 + i * 4] = ini_ply_data[i][3];
            app.scr_hensu[867 + i * 4] = -1;
            app.scr_hensu[538 + i] = 0;//状態異常
            app.scr_hensu[984 + i] = 0;
            app.scr_hensu[992 + i] = 0;

            // Level data is set first, then equipment, and parameter 8 is read into 394/1115 after
            // both.
            lvup_dat_set(app, i, 2);

            if (ini_ply_data[i][4] >= 0)
            {
                item_soubi(app, 0, -1, i, ini_ply_data[i][4], 0);
            }

            if (ini_ply_data[i][5] >= 0)
            {
                item_soubi(app, 1, -1, i, ini_ply_data[i][5], 0);
            }

            if (ini_ply_data[i][6] >= 0)
            {
                item_soubi(app, 2, -1, i, ini_ply_data[i][6], 0);
            }

            if (ini_ply_data[i][7] >= 0)
            {
                item_soubi(app, 3, -1, i, ini_ply_data[i][7], 0);
            }

            for (j = 8; j <= 16; j++)
            {
                if (ini_ply_data[i][j] >= 0)
                {
                    // Each learned skill sets bit (skill + 1) in the 15-slot field at 602 + i *
                    // 15. Example: hero 0 with skill 36 sets bit 37.
                    sint_bit_set(app, app.scr_hensu, 602 + i * 15, 15, ini_ply_data[i][j] + 1, 1);
                }
            }

            sint_set2(app, app.scr_hensu, 394 + i, 1115 + i, chr_para_get(app, i, 8));
            // The same three-part sum that save_item_make reads back for its summary.
            app.scr_hensu[410 + i] = (short)(app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i]);

            for (j = 0; j < 3; j++)
            {
                app.scr_hensu[zoku_lv_idx[j] + i] = ini_zoku_data[i][j];
                app.scr_hensu[426 + i + j * 8] = 0;
            }

            if (i < 4)
            {
                if (japan)
                {
                    // The starting name follows the language setting, and name_data_set stores it
                    // for hero i.
                    app.ply_name_tbl[i] = chr_name_tbl[i];
                }
                else
                {
                    app.ply_name_tbl[i] = e_chr_name_tbl[i];
                }

                name_data_set(app, app.ply_name_tbl[i], i);

            }
            app.scr_hensu[1013 + i] = 2;
            app.scr_hensu[776 + i] = 3;
            app.scr_hensu[784 + i] = 0;
            app.scr_hensu[768 + i] = 0;
        }
        // These two settings cover 8 entries, not just the four heroes.
        for (i = 0; i < 8; i++)
        {
            app.scr_hensu[792 + i] = 100;
            app.scr_hensu[800 + i] = 30;
        }
        for (i = 0; i < default_sinraido.Length; i++)
        {
            app.scr_hensu[39 + i] = default_sinraido[i];
        }
        // Companion ids 0 and 1 are placed before otomon_hp_mp_reset(app, -1) reads them.
        app.scr_hensu[248] = 0;
        app.scr_hensu[249] = 1;
        app.scr_hensu[4051] = -1;
        app.scr_hensu[4052] = -1;
        app.scr_hensu[4053] = -1;
        otomon_hp_mp_reset(app, -1);
        app.scr_hensu[62 + 213] = 9999;
        app.scr_hensu[293] = 9999;
        app.scr_hensu[299] = 1;


        app.scr_flg[140] = 0;


        app.sys_save[25] = app.scr_flg[140];
        data_idx_save(app, app.sys_save, 0, 0, 320);
        app.scr_hensu[260] = 1;
        app.scr_hensu[1114] = app.scr_hensu[260];
        app.scr_hensu[1087] = 1;
        sint_bit_set(app, app.scr_hensu, 312, 3, 1, 1);
        // Both six-slot formation rows are cleared to -1; then 955 and 956 put 0 in the first slot
        // of each.
        for (i = 269; i < 269 + 6; i++)
        {
            app.scr_hensu[i] = -1;
        }
        for (i = 1050; i < 1050 + 6; i++)
        {
            app.scr_hensu[i] = -1;
        }
        for (i = 0; i < 38; i++)
        {
            // All 38 companions get otomon_next_lv[0] in slots 3667 to 3704.
            app.scr_hensu[3629 + 38 + i] = otomon_next_lv[0];
        }
        for (i = 0; i < 40; i++)
        {
            app.scr_hensu[1235 + i] = 2;
            app.scr_hensu[1275 + i] = KEY_DIR_ANA_ALL;
        }
        app.scr_hensu[269] = 0;
        app.scr_hensu[1050] = 0;
        app.encounter_init_flg = 1;

        app.scr_hensu[60] = 99;


        app.scr_hensu[259] = -1;
        app.scr_hensu[393] = 0;
        app.scr_hensu[762] = 100;

        app.scr_hensu[1000] = 0;

        have_item_list_init(app);

        effect_work_init();

        app.scr_flg[60] = 1;
        app.scr_flg[101] = 0;

        // ここ開始時間
        app.keep_data_chk_start = 1;

        app.ship_chk_cancel = 0;

        app.gchr_talk_id = -1;

        // 電話
        if (app.sys_save[140] != 0 && get_have_item_num(app, 349, 0) == 0)
        {
            // Item 349 is granted when sys_save[140] is set and the hero holds none.
            item_chk(app, 349, 1);
        }

        // プレチケ
        if (GetTicket(app) != 0)
        {
            // Tickets held in shared storage are carried into the new game as item 373.
            item_dat_set2(app, 373, GetTicket(app));
        }

        // 隠し遊技場
        if (shared_data.crack_flg == 0)
        {
            // scr_flg[29] becomes 0 or 1 to match whether shared_data.crack_flg is zero.
            app.scr_flg[29] = 0;
        }
        else
        {
            app.scr_flg[29] = 1;
        }

        app.scr_hensu[59] = 1;
        app.scr_flg[185] = 2;
        app.scr_flg[137] = 1;
        app.scr_flg[177] = 1;

        app.scr_hensu[4012] = 1;
        app.scr_hensu[4026] = 1;
    }

    //----

    private void save_item_make(GameLib app)
    {
        int i, j, max, xx, yy;
        sbyte[] wk = new sbyte[10];
        short buf;
        // Slots j 0 to 2 read yy 0 to 2, and j 3 to 4 read yy 4 to 5. Loads therefore come from
        // data indexes 1, 2, 3, 5 and 6; index 4 is skipped.
        int[] load_idx = { 0, 4 };
        sbyte[] any2 = new sbyte[2000];
        short[] any1 = new short[6000];

        // Five menu labels, numbered 1 to 5, are built the same way in both branches.
        for (j = 0; j < 5; j++)
        {
            if (j < 3)
            {
                if (japan)
                {
                    app.menu_one_page_data[j] = string.Format("データ．{0}", get_str_large_num(app, j + 1, 1));
                }
                else
                {
                    app.menu_one_page_data[j] = string.Format("File {0}", get_str_large_num(app, j + 1, 1));
                }
                yy = load_idx[0] + j;
            }
            else
            {
                if (japan)
                {
                    app.menu_one_page_data[j] = string.Format("データ．{0}", get_str_large_num(app, j + 1, 1));
                }
                else
                {
                    app.menu_one_page_data[j] = string.Format("File {0}", get_str_large_num(app, j + 1, 1));
                }
                yy = load_idx[1] + (j - 3);
            }

            // Reads 14000 bytes: 2000 flag bytes, then 6000 shorts from byte 2000 (2000 + 12000 =
            // 14000).
            if (data_idx_load(app, app.any_buff, 1 + yy, 14000) > 0)
            {
                data_move_byte2byte(any2, app.any_buff, 0, 0, 2000);
                data_move_byte2short(any1, app.any_buff, 0, 2000, 6000);
                // Bit 0 marks the slot as filled. Bits 1 and 2 carry the low two bits of any1[99].
                app.sav_tmp_dat[j][0] = (short)(1 |
                                           (((any1[99] << 1) & 6))	//フィールドの状態
                    );
                app.sav_tmp_dat[j][1] = (sbyte)any1[260];		//ダンジョン番号
                app.sav_tmp_dat[j][2] = any1[284];				//ゴールド
                // Packs quotient and remainder by 60 into the high and low bytes. Example: 125
                // becomes 2 << 8 | 5 = 517.
                app.sav_tmp_dat[j][3] = (short)(((any1[285] / 60) << 8) | (any1[285] % 60));	//プレイ時間
                app.sav_tmp_dat[j][4] = any1[765];
                app.sav_tmp_dat[j][5] = 0;
                app.sav_tmp_dat[j][6] = any1[308];
                app.sav_tmp_dat[j][7] = any1[309];

                // Slots 122 and 123 keep the two companion ids.
                app.sav_tmp_dat[j][122] = any1[248];
                app.sav_tmp_dat[j][123] = any1[249];

                //メインストーリーフラグ
                app.sav_tmp_dat[j][121] = any2[140];

                for (i = 0; i < 6; i++)
                {
                    app.sav_tmp_dat[j][8 + i] = any1[269 + i];
                    // xx is the character in formation slot i. A value of -1 skips the
                    // per-character fields.
                    xx = app.sav_tmp_dat[j][113 + i] = any1[1050 + i];
                    if (xx >= 0)
                    {
                        app.sav_tmp_dat[j][16 + i] = any1[738 + xx];		// キャラNO
                        // Values split across two shorts are read with sint_get2 and stored again
                        // as a pair, at 24+i and 89+i.
                        sint_set2(app,
                                app.sav_tmp_dat[j],
                                24 + i,
                                89 + i, sint_get2(app, any1, 394 + xx, 1115 + xx));
                        app.sav_tmp_dat[j][32 + i] = any1[410 + xx];
                        app.sav_tmp_dat[j][40 + i] = any1[1040 + xx];
                        // Stores the sum of three split values, with the same pairing at 48+i and
                        // 97+i.
                        sint_set2(app,
                                app.sav_tmp_dat[j],
                                48 + i,
                                97 + i, sint_get2(app, any1, 402 + xx, 1123 + xx)
                                + sint_get2(app, any1, 546 + xx, 1131 + xx)
                                + sint_get2(app, any1, 722 + xx, 1139 + xx));
                        app.sav_tmp_dat[j][56 + i] = (short)(any1[418 + xx] + any1[554 + xx] + any1[730 + xx]);
                        app.sav_tmp_dat[j][105 + i] = any1[800 + xx];
                    }
                    app.sav_tmp_dat[j][64 + i] = any1[39 + xx];
                }

                for (i = 0; i < 8; i++)
                {
                    app.sav_tmp_dat_name[j][i] = "";
                    for (int l = 0; l < 10; l++)
                    {
                        // Name i is 10 two-byte little-endian codes starting at byte 1112 + i *
                        // 20. Example: i = 1 reads bytes 1132 to 1151.
                        max = 1112 + i * 10 * 2;
                        buf = (short)((any2[max + l * 2] & 255) | ((any2[max + l * 2 + 1] & 255) << 8));
                        // A code of -1 (0xFFFF) adds nothing. Any other code indexes name_str_tbl.
                        if (buf != -1)
                        {
                            app.sav_tmp_dat_name[j][i] = app.sav_tmp_dat_name[j][i] + name_str_tbl[buf];
                        }
                    }
                }
            }
            else
            {//データに何もないとき
                // An empty or unreadable slot gets flag 0, with 39 in slot 1 and 1 in slot 121.
                app.sav_tmp_dat[j][0] = 0;
                app.sav_tmp_dat[j][1] = 39;
                app.sav_tmp_dat[j][121] = 1;
            }
        }
    }
}
