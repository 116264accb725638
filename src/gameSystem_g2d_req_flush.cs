/*
 * Builds each frame's 2D output for this partial game class: sprite, rectangle and circle helpers,
 * little-endian byte packing, a table-driven two-byte text decoder, the end-of-game confirmation
 * dialog, startup and capture drawing, and a small sound-name gate. Drawing uses six camera
 * layers, each with its own mesh object. req_init deactivates every layer and restarts at layer 1.
 * g2d_req_init then activates the current layer's camera and mesh, and draw calls fill the req_*
 * request arrays. req_flush packs those requests into one mesh with one submesh per run of
 * matching flags and texture, takes materials from a keyed cache, and moves on to the next layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Glb;

public partial class gameSystem {
    //--------------------------------------------------
    //-- 描画ルーチン ------------------------------
    //--------------------------------------------------
    /// <summary>
    /// パターンを描画する
    /// </summary>
    /// <param name="_p_app">ゲームワーク</param>
    /// <param name="ptn">パターン番号</param>
    /// <param name="x">描画先座標X</param>
    /// <param name="y">描画先座標Y</param>
    /// <param name="zoomx">拡大率X</param>
    /// <param name="zoomy">拡大率Y</param>
    /// <param name="flg">描画オプション</param>
    /// <param name="alpha">透明度</param>
    /// <param name="rgb_alpha">透明度付加値</param>
    private void draw_ptn_sub2f(
        GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha,
        int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri) {
        int a, i3, i4;
        int all_idx;

        // all_idx maps the pattern number to an image slot. A stored image handle of -1 means the
        // image is not loaded, so the pattern is skipped without drawing.
        all_idx = _p_app.all_idx[ptn];

        if (shared_data.all_img[all_idx] != -1) {
            // all_ptn holds four ints per pattern: source x, source y, width and height. Pattern
            // 5, for example, reads entries 20 to 23.
            a = ptn * 4;

            // The of* arguments shift or resize the source rectangle taken from the pattern table.
            // The destination position x,y is left unchanged.
            i3 = (_p_app.all_ptn[a] + ofx);
            i4 = (_p_app.all_ptn[a + 1] + ofy);
            int width = (_p_app.all_ptn[a + 2] + ofw);
            int height = (_p_app.all_ptn[a + 3] + ofh);

            // Only the computed source rectangle and the caller's options are forwarded. The
            // actual request is built by SprReqSubF.
            SprReqSubF(
                    shared_data.all_img[all_idx], x, y, i3, i4, width, height,
                    0, 0, zoomx, zoomy, deg, pri, flg, alpha, rgb_alpha);
        }
    }

    private void _fillCircle(int x, int y, int rx, int ry) {
        // Passes the ellipse's bounding box with corner sizes equal to the whole box. With x=100
        // and rx=10, the box starts at 90 and is 20 wide.
        fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    private void drawCircleHalf(
        int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
        // alpha_mode picks the last drawCirclePoly argument: 0 gives 1, and 1 gives 2. Any other
        // mode draws nothing.
        if (shared_data.alpha_mode == 0) {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        } else if (shared_data.alpha_mode == 1) {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
    }

    private void drawRect(float x, float y, float w, float h) {
        // When draw_pos_bai_flg is set, position and size are all doubled before the global 2D
        // offset is added. The offset itself is not doubled, so (10,20,5,5) becomes (20,40,10,10)
        // plus the offset.
        if (draw_pos_bai_flg != 0) {
            x *= 2.0f;
            y = y * 2.0f;
            w = w * 2.0f;
            h = h * 2.0f;
        }

        x = x + shared_data.sys_2d_ofs_x;
        y = y + shared_data.sys_2d_ofs_y;

        // The four-argument form always draws with the current req_col2 colour.
        drawRect(x, y, w, h, req_col2);
    }

    private short get_s_data_buff(byte[] buff, int pos) {
        // Reads a little-endian 16-bit value with the low byte first. Bytes 0x34, 0x12 give
        // 0x1234. Results of 0x8000 or more turn negative through the cast to short.
        return (short)((buff[pos] & 255) + (buff[pos + 1] << 8));
    }

    private void set_s_data_buff(int data, byte[] buff, int pos) {
        int a;

        // Writes the low byte first, the same order get_s_data_buff reads. Only the low 16 bits of
        // data are stored.
        for (a = 0; a < 2; a++) {
            buff[pos + a] = (byte)((data >> (a * 8)) & 255);
        }
    }

    private int get_i_data_buff(byte[] buff, int pos) {
        // Little-endian 32-bit read. The first two terms are added and the rest ORed, but the four
        // bytes fill separate bit ranges, so the result matches a plain OR. Bytes 78 56 34 12
        // (hex) give 0x12345678. A top byte of 0x80 or more makes the value negative.
        return (buff[pos] & 255) +
            ((buff[pos + 1] & 255) << 8) |
            ((buff[pos + 2] & 255) << 16) |
            (buff[pos + 3] << 24);
    }

    private void set_i_data_buff(int data, byte[] buff, int pos) {
        int a;

        // Stores the four bytes lowest first, so get_i_data_buff at the same pos reads the same
        // int back.
        for (a = 0; a < 4; a++) {
            buff[pos + a] = (byte)((data >> (a * 8)) & 255);
        }
    }

    private float toRadians(float f) {
        // Converts degrees to radians, computing in double before narrowing to float. 180 gives
        // about 3.14159.
        return (float)(f * Math.PI / 180.0f);
    }

    private int j_abs(int num) {
        // Negation happens in the default unchecked context, so int.MinValue comes back unchanged
        // and still negative.
        if (num < 0) {
            num *= -1;
        }
        return num;
    }

    public void sjis_tbl_set() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int a, len;
        len = 0;
        int pos;
        char bz = '\0';

        // Which table file is loaded depends on the japan flag. len receives the byte count that
        // bounds the parse.
        byte[] buff = sysFile.fread_buff(japan ? "moji_hash" : "emoji_hash", out len, true);

        int ptn = 0;

        pos = 0;
        // Skips a UTF-8 byte order mark (EF BB BF) if the file starts with one.
        if ((len >= 3) && (buff[0] == (byte)239) && (buff[1] == (byte)187) && (buff[2] == (byte)191)) {
            pos = 3;
        }

        // Tokens alternate between roles: the first of each pair is the lookup key and the second
        // the character code, both hex. Text "a1 41" gives key 0xA1 mapped to 'A'.
        bool once = true;
        for (a = pos; a < len; a++) {
            // Only tab, space and line feed end a token. Runs of separators produce no empty
            // tokens, because sb must be non-empty.
            if (buff[a] == 0x9 || buff[a] == 0x20 || buff[a] == 0xa) {
                if (sb.Length > 0) {
                    if (once) {
                        ptn = Convert.ToInt32(sb.ToString(), 16);
                        once = false;
                    } else {
                        bz = (char)Convert.ToInt32(sb.ToString(), 16);
                        // The pair is stored once the value is read, and once flips so the next
                        // token is read as a key.
                        uni.Add(ptn, bz);
                        once = true;
                    }
                    sb.Length = 0;
                }
            } else {
                sb.Append((char)buff[a]);
            }
        }
        // Stores a final value token that has no separator after it, pairing it with the last key
        // read.
        if (sb.Length > 0) {
            bz = (char)Convert.ToInt32(sb.ToString(), 16);
            uni.Add(ptn, bz);
        }
    }

    private string sjis_to_unicode(sbyte[] buff, int start, int length) {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int ptn, a;
        byte c, d;
        // Reads up to length bytes from start and stops early at the array end. When the next byte
        // is past the end, d stays 0, which forces single-byte handling.
        for (a = 0; a < length; a++) {
            if (start + a >= buff.Length) {
                break;
            }
            c = (byte)buff[start + a];
            d = 0;
            if (start + a + 1 < buff.Length) {
                d = (byte)buff[start + a + 1];
            }

            // A pair is double-byte when the following byte is at least 0x81 and the current byte
            // lies between USER_KEY_BUTTON_MAX and 0xfb. The lookup key puts the second byte in
            // the high half: (d << 8) | c.
            if (0x81 <= d && USER_KEY_BUTTON_MAX <= c && c <= 0xfb) {
                // Consumes the second byte of the pair. Pairs missing from uni are dropped and
                // produce no character.
                a++;
                ptn = (d << 8) | c;
                if (uni.ContainsKey(ptn)) {
                    sb.Append((char)uni[ptn]);
                }
            } else {
                // Any other byte is appended as the char with the same code.
                sb.Append((char)c);
            }
        }
        return sb.ToString();
    }

    private void draw_end_dialog(GameLib app) {
        int a, b, win_flg;

        int sound_flg = 0;

        //--------------
        // 終了時ダイアログ描画
        //--------------
        if (gameLibWork.game_end_flg == 2) {
            // game_end_flg 2 is the opening frame: a sound plays, the cursor starts on button 1
            // and key cursor state resets. The else branch below then moves the state to 3, so
            // this block runs only once.
            snd_req_sub(app, KEY_DIR_10, 1);

            gameLibWork.end_idx = 1;

            icade_key_csr_init();
        }

        if (gameLibWork.game_end_flg >= 2) {
            // curTim cycles 0, 1, 2 for as long as the dialog is up.
            app.sysTim++;
            app.curTim = app.sysTim % 3;

            if (gameLibWork.game_end_flg > 2) {
                setFont(0, KEY_DIR_10);
                __setColor(app, 0);
                // Blacks out the whole 960x640 screen behind the dialog window.
                _fillRect(0, 0, 960, 640);

                window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 2, 100);

                // The cursor helper may move end_idx from key input before the buttons are drawn.
                app.end_idx = (byte)icade_key_csr_get(app.end_idx);

                __setColor(app, 0xFFFFFF);

                if (japan) {
                    // Phases 5, 6 and 7 ask whether to quit the program. Every other phase asks
                    // whether to return to the title. The same test at confirm time chooses
                    // between Application.Quit and the title transition.
                    if (app.gamPha == 7
                        || app.gamPha == 5
                        || app.gamPha == 6) {
                        drawStringCenter("ゲームを終了しますか？", 480, 227);
                    } else {
                        drawStringCenter("タイトルに戻りますか？", 480, 227);
                    }
                } else {
                    if (app.gamPha == 7
                        || app.gamPha == 5
                        || app.gamPha == 6) {
                        drawStringCenter("End game?", 480, 227);
                    } else {
                        drawStringCenter("Return to title?", 480, 227);
                    }
                }
                __setColor(app, 0xff0000);

                // Two buttons. Button a sits at x = 8 + tbl[1,0] + (1-a)*tbl[1,2], so button 0 is
                // the right one and button 1 the left one at tbl[1,0]. Labels are indexed by 1-a
                // to match.
                for (a = 0; a < 2; a++) {
                    b = 1;
                    win_flg = 1;

                    __setColor(app, 0xFFFFFF);

                    // The selected button gets win_flg bit 0x4000 and yellow text, but only while
                    // sys_save[KEY_DIR_17] is non-zero.
                    if (a == app.end_idx && app.sys_save[KEY_DIR_17] != 0) {
                        win_flg |= 0x4000;
                        __setColor(app, 0xFFFF00);
                    }

                    // Registers input for each button over the same rectangle its window is drawn
                    // in, with ids 14 and 15 passed to sys_key_req.
                    sys_key_req_num_tag(a, 1);

                    window_draw(
                        app,
                        8 + sel_btn_pos_tbl[1, 0] + ((1 - a) * sel_btn_pos_tbl[1, 2]), 328,
                        sel_btn_pos_tbl[1, 1], 70,
                        win_flg, b, 100);

                    if (japan) {
                        drawString_sub(
                            app,
                            ask_str[1 - a],
                            8 + sel_btn_pos_tbl[1, 0] + (1 - a) * sel_btn_pos_tbl[1, 2] + sel_btn_pos_tbl[1, 1] / 2,
                            352,
                            9
                        );
                    } else {
                        drawString_sub(
                            app,
                            e_ask_str[1 - a],
                            8 + sel_btn_pos_tbl[1, 0] + (1 - a) * sel_btn_pos_tbl[1, 2] + sel_btn_pos_tbl[1, 1] / 2,
                            352,
                            9
                        );
                    }
                    sys_key_req(
                        14 + a,
                        8 + sel_btn_pos_tbl[1, 0] + (1 - a) * sel_btn_pos_tbl[1, 2], 328,
                        sel_btn_pos_tbl[1, 1], 70,
                        1, 2);
                }

                // Input is ignored in state 5 while the title transition effect runs.
                if (app.game_end_flg != 5) {
                    // The Steam controller B button is folded into this frame's joyTrg as
                    // _KEY_DIR_1 before the mask test.
                    if (CSteamBridge.IsButtonDown(CSteamBridge.EButton.B)) {
                        app.joyTrg |= _KEY_DIR_1;
                    }
                    //--------------
                    // キー処理
                    //--------------
                    if ((app.joyTrg & 0xC000L) != 0L) {
                        // Only trigger bits inside 0xC000 reach here. get_sc_key_idx turns them
                        // into a button index.
                        a = get_sc_key_idx(app.joyTrg & 0xC000L);

                        //タッチカーソル移行
                        if (app.end_idx != a) {
                            // Pressing a button other than the highlighted one moves the cursor.
                            // With touch_mode 0 it also plays a sound and sets sound_flg, which
                            // blocks confirming in the same frame. In touch mode sound_flg stays
                            // 0, so one press moves and confirms.
                            app.end_idx = (byte)a;
                            icade_key_csr_set(app.end_idx);

                            if (touch_mode == 0) {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                sound_flg = 1;
                            }
                        }

                        if (app.end_idx == a && sound_flg == 0) {
                            // Button 0 confirms. In battle, the frame rate goes back to Def.FPS
                            // and any pending btl_shouhi_agp_num is passed to kakin_dat_add and
                            // zeroed, so it is applied only once.
                            if (a == 0) {
                                snd_req_sub(app, KEY_DIR_10, 1);

                                if (app.battle_flg) {
                                    GSYS.set_fps(Def.FPS);

                                    if (app.btl_shouhi_agp_num != 0) {
                                        kakin_dat_add(
                                            app, app.btl_shouhi_agp_num, 1);
                                        app.btl_shouhi_agp_num = 0;
                                    }
                                }

                                if (app.gamPha == 7
                                    || app.gamPha == 5
                                    || app.gamPha == 6) {
                                    Application.Quit();
                                } else {
                                    // Returning to title starts effect 14 and enters state 5. In
                                    // that state the effect runs until it finishes.
                                    efe_set(app, 14, 5, 0, 0, 0);
                                    app.game_end_flg = 5;
                                }
                            } else {
                                snd_req_sub(app, KEY_DIR_10, 1);

                                // Button 1 cancels with state 4, which req_init resets to 0 at the
                                // next frame start. From phase 7 the code also resets key work,
                                // restores the cursor to selNum and drops back to phase 6.
                                app.game_end_flg = 4;
                                if (app.gamPha == 7) {
                                    sys_key_work_init();
                                    check_dem_key_csr_pos_set(app.selNum, -1);
                                    app.gamPha = 6;
                                }
                            }
                        }
                    }
                } else {
                    // State 5 advances the effect each frame. Bit 128 of efe_draw_flg marks its
                    // end: the screen goes black, an open menu resets, the phase becomes 5 and the
                    // dialog closes through state 4.
                    disp_efe_ctrl(app);

                    if ((app.efe_draw_flg & 128) != 0) {
                        __setColor(app, 0);

                        _fillRect(0, 0, 960, 640);

                        if (app.mnuFlg != 0) {
                            menu_work_init();
                        }
                        app.gamPha = 5;
                        app.game_end_flg = 4;
                        app.efe_draw_flg = 0;
                    } else {
                        efe_draw(app);
                    }
                }
            } else {
                // Reached only with state 2, which the block above already handled.
                gameLibWork.game_end_flg = 3;
            }
        }
    }

    private void set_draw_pofs(float _pofs) {
        draw_pofs = _pofs;
    }

    /**============================================================================
    @note   起動時の画像を描画します。
    @param  mode: 0 以外で全画面に拡大して描画
    ============================================================================*/
    public void init_start_draw(int mode) {
        // A non-zero mode stretches startup image 11 over an 1136x768 area at (-88,-64). Zoom is
        // target size divided by image size, so a 568x384 image gets zoom 2,2. Clipping is off
        // during the call so the parts beyond the 960x640 screen are kept.
        if (mode != 0) {
            __setColor(gameLibWork, 0);
            _fillRect(0, 0, 960, 640);
            clip_enable_flg = false;
            SprReqSubF(
                shared_data.sys_tex_font[11], -88, -64, -1, -1, -1, -1, 0, 0,
                1136f / Iget_image_width(shared_data.sys_tex_font[11]),
                768f / Iget_image_height(shared_data.sys_tex_font[11]),
                0, -1, 0, 100, 100);
            clip_enable_flg = true;
        } else {
            // Mode 0 draws the other startup image on white at (-88,0) with fixed zoom factors,
            // also with clipping suspended.
            __setColor(gameLibWork, 0xFFFFFF);
            _fillRect(0, 0, 960, 640);
            clip_enable_flg = false;
            SprReqSubF(
                shared_data.sys_tex_font[KEY_DIR_SC_UP], -88, 0, -1, -1, -1, -1, 0, 0,
                1.109375f, 1.25f, 0, -1, 0, 100, 100);
            clip_enable_flg = true;
        }
    }

    /**============================================================================
    @note   初期起動時のリソースを解放します。
    @param  -
    @return -
    ============================================================================*/
    public void init_start_end() {
        // Both startup textures are freed and their handles set to -1, so later code sees them as
        // unloaded.
        deleteTexture2(shared_data.sys_tex_font[11]);
        shared_data.sys_tex_font[11] = -1;

        deleteTexture2(shared_data.sys_tex_font[KEY_DIR_SC_UP]);
        shared_data.sys_tex_font[KEY_DIR_SC_UP] = -1;

        // Sets GSYS.res_unload_req_flg to 1 after freeing both startup textures.
        GSYS.res_unload_req_flg = 1;
    }

    /**============================================================================
    @note   ムービーを再生します。
    ============================================================================*/
    public void play_movie(string fname) {

    }

    //============================================================================
    public void screen_capture() {
        // Reads the whole current render area at full pixel size into a new ARGB32 texture without
        // mipmaps. Apply uploads it.
        Texture2D tex = new Texture2D(camera.pixelWidth, camera.pixelHeight, TextureFormat.ARGB32, (false));

        tex.ReadPixels(new Rect(0, 0, (camera.pixelWidth), (camera.pixelHeight)), 0, 0);
        tex.Apply();

        // Slot 198 lets the capture be drawn like any texture number. Being below 199, req_flush
        // builds its material with combine index 0.
        tex_tbl[198] = tex;
    }

    public void capture_draw_start() {
        // Makes the current layer camera fill the window, with an orthographic half-height of half
        // the pixel height, so one world unit equals one pixel while the capture is drawn.
        gcam.GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, 1f);
        gcam.GetComponent<Camera>().orthographicSize = camera.pixelHeight / 2f;
        gcam.GetComponent<Camera>().transform.position = new Vector3(
            camera.pixelWidth / 2f, camera.pixelHeight / 2f, 5000);

        setClip2(0, 0, camera.pixelWidth, camera.pixelHeight);
    }

    public void capture_draw_end() {
        float px, py, ww, wh;
        int l = 0;
        // Flushes in mode 1, submission order. If there were requests, req_flush advances
        // cam_layer, so the restored setup below applies to the next layer.
        req_flush(1);
        g2d_req_init(layer_zoom[cam_layer]);

        // Restores the letterboxed viewport. With 1920x1080 pixels, a 960x640 screen and
        // view_scale 1.6875, ww=1620, wh=1080, px=150 and py=0.
        ww = (screen_width * view_scale);
        wh = (screen_height * view_scale);

        px = (camera.pixelWidth - ww) / 2;
        py = (camera.pixelHeight - wh) / 2;
        gcam.GetComponent<Camera>().rect = new Rect(
            px / camera.pixelWidth, py / (camera.pixelHeight),
            ww / camera.pixelWidth, wh / camera.pixelHeight);

        gcam.GetComponent<Camera>().orthographicSize = screen_height / 2;

        gcam.GetComponent<Camera>().transform.position = new Vector3(
            screen_width / 2, screen_height / 2, 5000);

        setClip(l, 0, screen_width, screen_height);
    }

    public void screen_capture_delete() {
        // Only clears the table slot that screen_capture filled.
        tex_tbl[198] = null;
    }

    /**============================================================================
    @note   Crackの可能性をチェックします。
    @param  -
    @return 0: Crackではありません
    @note   常に 0 を返します。
    ============================================================================*/
    private int crack_chk() {
        return 0;
    }

    /**============================================================================
    @note   XPlay 判定。
    @param  -
    @note   常に 1 を返します。
    ============================================================================*/
    private int xplay_chk() {
        return 1;
    }

    /**============================================================================
    @note   XPlay キー判定。
    @param  -
    @note   常に 0 を返します。
    ============================================================================*/
    private int xplay_key_chk() {
        return 0;
    }

    /**============================================================================
    @note   ネットワーク安定しているかどうか。
    @return bool 結果（常に true）
    ============================================================================*/
    private bool network_act_chk(int mode) {

        return true;
    }
    //----------------------------------------------------------------------

    ///SE 管理
    private void clearSeVol() {
        int i;
        // Empties every slot of the sound-name table, so every name is allowed again.
        for (i = 0; i < KEY_DIR_2; i++) {
            buffCheckSeVol[i] = null;
        }
    }

    public void requestSeVol(string name) {
        int i;
        int nEmpty = -1;
        // One pass does two things: it remembers the first empty slot and returns early if the
        // name is already present. If the table is full, the name is not recorded.
        for (i = 0; i < KEY_DIR_2; i++) {
            if (nEmpty == -1 && buffCheckSeVol[i] == null) {
                //empty
                nEmpty = i;
            } else {
                if (buffCheckSeVol[i] != null && buffCheckSeVol[i].Equals(name)) {
                    return;
                }
            }
        }
        if (nEmpty != -1) {
            buffCheckSeVol[nEmpty] = name;
        }
    }

    public bool isOkSeVol(string name) {
        int i;
        bool ret = true;
        // Returns false once a name has been registered with requestSeVol, and true otherwise,
        // until clearSeVol runs.
        for (i = 0; i < KEY_DIR_2; i++) {
            if (buffCheckSeVol[i] != null && buffCheckSeVol[i].Equals(name)) {
                ret = false;
                break;
            }
        }

        return ret;
    }


    //----------------------------------------------------------------------
    public void g2d_camera_enable() {
        int a;

        // Only layers 1 to 6 are touched. Slot 0 is left null by g2d_init.
        for (a = 1; a < 7; a++) {
            if (gcam_tbl[a] != null) {
                gcam_tbl[a].GetComponent<Camera>().enabled = true;
            }
        }
    }

    //----------------------------------------------------------------------
    public void g2d_camera_disable() {
        int a;

        for (a = 1; a < 7; a++) {
            if (gcam_tbl[a] != null) {
                gcam_tbl[a].GetComponent<Camera>().enabled = false;
            }
        }
    }

    public void ResetVortex() {
        UnityStandardAssets.ImageEffects.Vortex v;
        // The Vortex effect is looked up on camera 1 through GetCamera. Its angle is zeroed and it
        // is disabled.
        v = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();

        v.angle = 0;
        v.enabled = false;
    }

    public T GetCamera<T>() {
        // Component lookups always go to layer camera 1.
        return gcam_tbl[1].GetComponent<T>();
    }

    /**
        変形する 2D 描画初期化
    */
    private void g2d_init(int w, int h) {
        // The main camera renders nothing. All output comes from the six layer cameras.
        camera.cullingMask = 0;

        gcam_tbl[0] = null;
        int a;
        for (a = 1; a < 7; a++) {
            // Layer 1 uses the scene's "camera 1" and clears to black. Layers 2 to 6 are created
            // here and clear only depth, so each one draws over the layers before it.
            if (a == 1) {
                gcam_tbl[a] = GameObject.Find("camera 1");
                gcam_tbl[a].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
                gcam_tbl[a].GetComponent<Camera>().backgroundColor = new Color(0, 0, 0);
            } else {
                gcam_tbl[a] = new GameObject();
                gcam_tbl[a].name = "camera " + a;
                gcam_tbl[a].AddComponent<Camera>();
                gcam_tbl[a].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            }

            // Each layer gets its own mesh object. req_flush rebuilds its mesh every time that
            // layer is flushed.
            gobj2d_tbl[a] = new GameObject();
            gobj2d_tbl[a].name = "mesh " + a;

            gobj2d_tbl[a].AddComponent<MeshFilter>();
            gobj2d_tbl[a].AddComponent<MeshRenderer>();

            MeshRenderer r = gobj2d_tbl[a].GetComponent<MeshRenderer>();

            r.receiveShadows = false;
            r.castShadows = false;

            MeshFilter m = gobj2d_tbl[a].GetComponent<MeshFilter>();
            m.mesh = new Mesh();

            layer_zoom[a] = 1;
        }

        // Empties the material cache. makeMaterial fills it again from index 0.
        mtl_dict = new Dictionary<long, int>();
        mtl_idx = 0;

        // Preallocates 5000 request slots, each with room for four vertices, UVs and colours.
        for (a = 0; a < 5000; a++) {
            req_vert[a] = new Vector3[4];
            req_uv[a] = new Vector2[4];
            req_col[a] = new Color[4];
        }

        pofs = 0;
        draw_pofs = 0;

        tex_font_init();

        // Ten saved clip rectangles of four ints each. The stack index starts at 0 below.
        for (a = 0; a < 10; a++) {
            save_clip[a] = new int[4];
        }

        disp_width = w;
        disp_height = h;
        // The initial clip covers the game screen, shifted by the negative screen offsets.
        setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
        save_clip_idx = 0;
        clip_enable_flg = true;
    }

    private void g2d_camera_init(float zoom) {
        float xx, yy, ww, hh, px, py;

        // Per-axis pixel scale. The smaller one is chosen so the whole display fits with letterbox
        // bars. For 1920x1080 and 960x640, xx=2 and yy=1.6875, so view_scale is 1.6875.
        xx = (camera.pixelWidth / (float)disp_width);
        yy = (camera.pixelHeight / (float)disp_height);
        var once = true;

        // Depth follows the layer number, so higher layers render later. The culling mask admits
        // only objects on this layer's index, which g2d_req_init assigns to the layer mesh.
        gcam.GetComponent<Camera>().depth = cam_layer;
        gcam.GetComponent<Camera>().cullingMask = (1 << cam_layer);

        //画面に合わせて表示する
        if (xx < yy) {
            view_scale = xx;
        } else {
            view_scale = yy;
        }

        ww = (disp_width * view_scale);
        hh = (disp_height * view_scale);

        px = (camera.pixelWidth - ww) / 2;
        py = (camera.pixelHeight - hh) / 2;

        if (once) {
            gcam.GetComponent<Camera>().rect = new Rect((px / camera.pixelWidth),
                (py / camera.pixelHeight),
                (ww / camera.pixelWidth), hh / camera.pixelHeight);
            // A larger zoom shrinks the visible height. Zoom 2 shows half of disp_height.
            gcam.GetComponent<Camera>().orthographicSize = (disp_height / 2) / zoom;
        }

        // The letterbox origin is kept so the sub-viewport form of g2d_req_init can place
        // rectangles in screen pixels.
        view_x = px;
        view_y = py;

        gcam.GetComponent<Camera>().orthographic = true;

        gcam.GetComponent<Camera>().near = 0.3f;
        gcam.GetComponent<Camera>().far = 5001;

        // The camera sits at z 5000 over the display centre, plus half a unit. With near 0.3 and
        // far 5001, geometry between about z 4999.7 and z -1 is visible.
        gcam.GetComponent<Camera>().transform.position = new Vector3(disp_width / 2 + 0.5f, disp_height / 2 + 0.5f, 5000);
        // Quaternion (1,0,0,0) turns the camera 180 degrees about X: it looks toward -z with
        // screen-up along world -y, so y grows downward. The other setting turns about Y instead,
        // which mirrors x and keeps y upward.
        if (screen_rotate == 0) {
            gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1, 0, 0, 0);
        } else {
            gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0, 1, 0, 0);
        }

        gcam.GetComponent<Camera>().allowHDR = false;
        gcam.GetComponent<Camera>().allowMSAA = false;
    }

    private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy) {
        var once = true;

        gcam.GetComponent<Camera>().depth = cam_layer;
        gcam.GetComponent<Camera>().cullingMask = (1 << cam_layer);
        gcam.GetComponent<Camera>().allowHDR = false;
        gcam.GetComponent<Camera>().allowMSAA = false;

        if (once) {
            // The viewport is set directly from pixel values. The orthographic height comes from
            // h2 and zoom, and the view centres on cx,cy.
            gcam.GetComponent<Camera>().rect = new Rect(
                x / camera.pixelWidth, y / (camera.pixelHeight),
                w / camera.pixelWidth, h / camera.pixelHeight);

            gcam.GetComponent<Camera>().orthographicSize = (h2 / 2) / zoom;
        }

        gcam.GetComponent<Camera>().orthographic = true;

        gcam.GetComponent<Camera>().near = 0.3f;
        gcam.GetComponent<Camera>().far = 5001;

        gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f, cy + 0.5f, (5000));
        gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1, 0, 0, 0);

    }

    /*
     * generate request initialize.
     */
    public void req_init() {
        int a;

        for (a = 1; a < 7; a++) {
            // Every layer camera and mesh is switched off. Only layers picked by g2d_req_init are
            // switched back on.
            gcam_tbl[a].SetActiveRecursively(false);
            gobj2d_tbl[a].SetActiveRecursively(false);
        }
        req_cnt = 0;
        g3d_req_cnt = 0;
        cam_layer = 1;
        // A cancelled or finished end dialog (state 4) is cleared here at the start of the next
        // frame.
        if (gameLibWork.game_end_flg == 4) {
            gameLibWork.game_end_flg = 0;
        }
    }

    public void g2d_req_init(float zoom) {
        // Uses the camera and mesh of the current cam_layer. req_flush raises cam_layer after a
        // non-empty flush.
        gcam = gcam_tbl[cam_layer];
        gobj2d = gobj2d_tbl[cam_layer];

        g2d_camera_init(zoom);

        // The mesh joins the layer whose bit the camera's cullingMask selects.
        gobj2d.layer = cam_layer;
        gcam.SetActiveRecursively(true);
        gobj2d.SetActiveRecursively(true);
    }

    public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy) {
        gcam = gcam_tbl[cam_layer];
        gobj2d = gobj2d_tbl[cam_layer];
        // Flips y from a top-down 640-high space to the bottom-up space that Camera.rect uses.
        // y=100, h=200 gives 340. The result is then scaled into pixels through view_scale and the
        // letterbox origin.
        y = 640f - (y + h);
        g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale,
            w * view_scale, h * view_scale, w, h, cx, cy);

        gobj2d.layer = cam_layer;
        gcam.SetActiveRecursively(true);
        gobj2d.SetActiveRecursively(true);
    }

    public int KasanMaterialChk(string mat_name) {
        int i;
        int tmp_flag = 0;

        string[] cStr = {
            "mon08_2 (Instance)",
            "mon08_g_2 (Instance)"
        };

        // Returns 1 when mat_name equals either listed name exactly, otherwise 0.
        for (i = 0; i < cStr.Length; i++) {
            if (cStr[i] == mat_name) {
                tmp_flag = 1;
            }
        }

        return tmp_flag;
    }

    public Material loadMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx,
        int bind_idx, int combine_idx, int light_idx) {
        string txt = string.Empty; //make loadName
        Material mtl = null;

        // Builds a shader name from the indices: "zw0" only when zwrite_idx is 0, then db and bi,
        // then co only for bind 1. zwrite 1, dblend 2, bind 1, combine 0 gives "db2bi1co0".
        if (zwrite_idx == 0) {
            txt += "zw" + zwrite_idx;
        }

        txt += "db" + dblend_idx;
        txt += "bi" + bind_idx;

        if (bind_idx == 1) {
            txt += "co" + combine_idx;
        }
        try {
            // Only cull_idx 1 with light_idx 0 loads a shader. Other settings, or any exception,
            // leave the result null.
            if ((cull_idx == 1) && (light_idx == 0)) {
                mtl = new Material(Shader.Find(txt));
            }
        } catch (Exception) {
        }

        return mtl;
    }

    /* effect表示用マテリアル生成
	 * int properties_idx マテリアル効果指定
	 * int zwrite_idx ZWrite ONOFF 指定
	 * int dblend_idx BlendOP ADD/SUB 指定
	 * int cull_idx Cull set
	 * int bind_idx 2d/3d 指定
	 * int combine_idx bind_idx 2d color/alpha 指定
	 * int light_idx light on/off 指定
	 * int tno 使用テクスチャ指定（texture system）
	 * int reset_mode マテリアル設定，0:通常，1：リセット
	 * return 生成したマテリアル
	 */
    public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx,
        int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode) {
        Material mtl;
        int idx_no;
        // Packs each index as one decimal digit, then multiplies by 1000 and adds tno. zw 1, db 2,
        // cull 1, bind 1 with tno 5 gives 11210005. Keys stay distinct only while each index is 0
        // to 9 and tno is below 1000.
        long key = ((((((((((long)properties_idx + (long)(zwrite_idx * 10)
            + (long)(dblend_idx * 100) + (long)(cull_idx * 1000)
            + (long)(bind_idx * 10000) + (long)(combine_idx * 100000)
            + (long)(light_idx * 1000000)) * 1000) + tno)))))));

        //新規処理時はリセットの必要なし
        idx_no = -1;

        //リセットフラグ立っていたら
        //リセットしたいものが見つかった場合はテーブルから外し，dictionary削除

        if (reset_mode != 0) {
            // A reset drops the cache entry and nulls its table slot but keeps idx_no. The else
            // branch then rebuilds into that same slot instead of taking a new one.
            if (mtl_dict.ContainsKey(key)) {
                idx_no = (int)mtl_dict[key];
                mtl_tbl[idx_no] = null;
                mtl_dict.Remove(key);
            }
        }

        //見つかったらそれを返す
        if (mtl_dict.ContainsKey(key)) {
            int idx = (int)mtl_dict[key];
            mtl = mtl_tbl[idx];
        }
        //見つからなかったら新規生成
        else if (idx_no == -1) {
            // A new material takes the next free slot, and mtl_idx only ever grows.
            mtl_dict.Add(key, mtl_idx);
            mtl = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx,
                bind_idx, combine_idx, light_idx);
            mtl_idx++;
        }
        //リセット有りの時は同じ番号に再生成
        else {
            mtl_dict.Add(key, idx_no); //null も入れとく
            mtl = mtl_tbl[idx_no] = loadMaterial(properties_idx, zwrite_idx, dblend_idx, cull_idx,
                bind_idx, combine_idx, light_idx);
        }

        if (bind_idx == 1) {
            // Textured materials have their texture reassigned from tex_tbl[tno] on every call,
            // cached or not.
            mtl.mainTexture = tex_tbl[tno];
        }

        return mtl;
    }

    public void deleteGameObjectRec(int no) {
        if (GSYS.cobj_data_obj[no] != null) {
            // Only marks the object for deletion, and only if it exists.
            cobj_data_del_flg[no] = true;
        }
    }

    public void deleteTexRec(int no) {
        // Negative texture numbers are ignored. Otherwise the texture is only flagged for
        // deletion, and only if loaded.
        if (no < 0) {
            return;
        }
        if (tex_tbl[no] != null) {
            cobj_tex_del_flg[no] = true;
        }
    }

    private void deleteMaterial() {
        int i;

        // Nulls the first 500 material slots.
        for (i = 0; i < 500; i++) {
            if (mtl_tbl[i] != null) {
                mtl_tbl[i] = null;
            }
        }
    }

    public void req_flush(int mode) {
        int i, j, k;
        int next = 0;

        // Always writes into the mesh of the layer g2d_req_init selected last.
        MeshRenderer r = gobj2d.GetComponent<MeshRenderer>();
        MeshFilter m = gobj2d.GetComponent<MeshFilter>();
        Mesh mesh = m.mesh;
        int[] irq = new int[1];
        Vector3[] vertices;
        Vector2[] uv;
        Color[] col;
        int[][] triangles;
        Material[] mt;

        int vertex_num = 0;
        int triangle_num = 0;
        int dst_idx = 0;

        int later_mtl_idx = -1;
        int ref_vertex = 0;
        int ltmp_vertex = 0;

        // Font positions are recalculated before the request vertices are copied.
        dynamic_font_pos_recalc();

        mesh.Clear();

        // In mode 0 each request gets a sort key. Bit 25 marks transparency (any vertex alpha
        // other than 1, or blend field KEY_DIR_2). Bit 24 marks textured, with the texture number
        // shifted above it. The low 12 bits hold the request index. Sorting puts opaque untextured
        // first, then opaque textured grouped by texture, then transparent, with submission order
        // kept inside equal groups.
        if (mode == 0) {
            irq = new int[req_cnt];
            for (i = 0; i < req_cnt; i++) {
                int tmp = 0;
                int tmp_flg = req_flg[i] & KEY_DIR_1;
                int tmp_flg2 = req_flg[i] & 0xf0;

                for (j = 0; j < req_vcnt[i]; j++) {
                    if (req_col[i][j].a != 1) {
                        tmp |= 0x02000000;
                        break;
                    }
                }
                if (tmp_flg2 == KEY_DIR_2) {
                    tmp |= 0x02000000;
                }
                if (tmp_flg == 1) {
                    tmp |= 0x01000000;
                    tmp |= (req_tno[i] << KEY_DIR_SC_UP);
                }
                tmp |= (i << 0);
                irq[i] = tmp;
            }
            Array.Sort(irq);
        }

        // First pass groups consecutive requests into submeshes. A group closes at the last
        // request, at a flag change, or at a texture change between textured requests. Index
        // counts add (vcnt-2)*3, so three matching quads make one submesh with 18 indices. The
        // last-request test comes first, so next is never read there.
        for (k = 0; k < req_cnt; k++) {
            if (mode == 0) {
                i = ((irq[k] & 0xfff) >> 0);
                if (k < req_cnt - 1) {
                    next = ((irq[k + 1] & 0xfff) >> 0);
                }
            } else {
                i = k;
                next = k + 1;
            }
            int tmp_flg = req_flg[i] & KEY_DIR_1;

            // Records which submesh this request belongs to, for the second pass.
            req_mtl[i] = triangle_num;
            //このmeshに必要なvertices数を足しておく
            vertex_num += req_vcnt[i];
            //3角形の頂点番号数を足しておく
            ltmp_vertex += ((req_vcnt[i] - 2) * 3);
            //最後と、次単位フラグが違う時は一旦limit
            if (k == req_cnt - 1 || req_flg[i] != req_flg[next] ||
                (tmp_flg == 1 && req_tno[i] != req_tno[next])) {
                mtl_tcnt[triangle_num] = ltmp_vertex;
                mtl_flg[triangle_num] = req_flg[i];
                mtl_tno[triangle_num] = req_tno[i];
                if (mode == 0) {
                    // Keeps the transparency and texture bits for material choice. Mode 1 has no
                    // sort keys and treats every group as transparent.
                    mtl_s[triangle_num] = irq[k] & 0x7F000000;
                } else {
                    mtl_s[triangle_num] = 0x02000000;
                }
                triangle_num++;
                ltmp_vertex = 0;
            }
        }
        mesh.subMeshCount = triangle_num;

        // Buffers are sized exactly from the first pass's totals.
        vertices = new Vector3[vertex_num];
        uv = new Vector2[vertex_num];
        col = new Color[vertex_num];

        triangles = new int[triangle_num][];

        for (i = 0; i < mesh.subMeshCount; i++) {
            triangles[i] = new int[mtl_tcnt[i]];
        }
        mt = new Material[mesh.subMeshCount];

        for (k = 0; k < req_cnt; k++) {
            if (mode == 0) {
                i = ((irq[k] & 0xfff) >> 0);
            } else {
                i = k;
            }

            int tmp_flg = req_flg[i] & KEY_DIR_1;

            // Each new submesh restarts its index count at 0. Vertices keep running through one
            // shared array.
            if (later_mtl_idx != req_mtl[i]) {
                dst_idx = 0;
                later_mtl_idx = req_mtl[i];
            }

            for (j = 0; j < req_vcnt[i]; j++) {
                vertices[ref_vertex + j] = req_vert[i][j];
            }

            // UVs are copied only for textured requests. The rest keep zero UVs.
            if (tmp_flg == 1) {
                for (j = 0; j < req_vcnt[i]; j++) {
                    uv[ref_vertex + j] = req_uv[i][j];
                }
            }

            for (j = 0; j < req_vcnt[i]; j++) {
                col[ref_vertex + j] = req_col[i][j];
            }
            //ここからモデルのポリゴン駆動
            triangles[later_mtl_idx][dst_idx + 0] = ref_vertex;
            triangles[later_mtl_idx][dst_idx + 1] = ref_vertex + 1;
            triangles[later_mtl_idx][dst_idx + 2] = ref_vertex + 2;

            if (req_vcnt[i] == 4) {
                triangles[later_mtl_idx][dst_idx + 3] = ref_vertex + 2;
                triangles[later_mtl_idx][dst_idx + 4] = ref_vertex + 3;
                triangles[later_mtl_idx][dst_idx + 5] = ref_vertex + 0;
            }
            ref_vertex = ref_vertex + req_vcnt[i];
            dst_idx = dst_idx + ((req_vcnt[i] - 2) * 3);
        }
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.colors = col;
        for (i = 0; i < mesh.subMeshCount; i++) {
            int tmp_flg = mtl_flg[i] & KEY_DIR_1;
            int tmp_flg2 = mtl_flg[i] & 0xf0;
            var tmp_flg3 = tmp_flg2 >> 4;
            Material tmp = null;
            mesh.SetTriangles(triangles[i], i);
            int key = 0;
            // Opaque groups pass zwrite index 0, so their shader name gains "zw0". Transparent
            // groups pass 1. Bits 4 to 7 of the flags pick the blend index.
            if ((mtl_s[i] & 0x02000000) == 0) {
                key = 0;
            } else {
                key = 1;
            }
            if (tmp_flg == 1) {
                int light_key = 0;
                // Textured groups use combine index 1 only for texture numbers 199 and above.
                if (mtl_tno[i] < 199) {
                    light_key = 0;
                } else {
                    light_key = 1;
                }
                tmp = makeMaterial(0, key, tmp_flg3, 1, 1, light_key, 0, mtl_tno[i], 0);
            } else {
                tmp = makeMaterial(0, key, tmp_flg3, 1, 0, 0, 0, 0, 0);
            }
            mt[i] = tmp;
        }
        r.materials = mt;

        // Only a non-empty flush resets the counters and moves to the next camera layer. An empty
        // flush leaves the layer in place.
        if (req_cnt > 0 || g3d_req_cnt > 0) {
            req_cnt = 0;
            g3d_req_cnt = 0;
            cam_layer++;
        }
    }

    private int makeTexture(int no, string name, int type) {
        int w = -1;
        // make texture
        try {
            // The slot's previous texture is released first. The 4x4 texture is a placeholder that
            // LoadImage resizes to the decoded image. Type 0 gives point filtering, anything else
            // bilinear.
            deleteTexture(no);

            if (type == 0) {
                tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                tex_tbl[no].filterMode = FilterMode.Point;
            } else {
                tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                tex_tbl[no].filterMode = FilterMode.Bilinear;
            }

            //PNG，JPGがロードできます．
            ImageConversion.LoadImage(tex_tbl[no], sysFile.fread_buff(name, out var len, true));

            // Returns the slot number on success, or -1 if anything throws.
            w = no;
        } catch (Exception) {
        }

        return w;
    }

    private int makeTexture(int no, byte[] buff, int type) {
        int w = -1;
        // make texture
        try {
            deleteTexture(no);

            if (type == 0) {
                tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                tex_tbl[no].filterMode = FilterMode.Point;
            } else {
                tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                tex_tbl[no].filterMode = FilterMode.Bilinear;
            }

            ImageConversion.LoadImage(tex_tbl[no], buff);

            // Loading from a byte buffer clears the slot's pending delete flag set by
            // deleteTexRec.
            cobj_tex_del_flg[no] = false;

            w = no;
        } catch (Exception) {
        }

        return w;
    }
}
