/*
 * Processes one frame of shop input for item selection, in buy or sell form, keeping every result
 * in fields of the GLib app object. Touch input is read first and only records an intent in the
 * local by flag, which the key handling further down consumes in the same call. The branches
 * depend on app.shop_sel_flg: 0 is the item list, where per-entry quantities in shop_buy_num_list
 * and the running shop_all_price are edited; values below 11 show a quantity roll built in
 * have_item_list; values from 11 up to KEY_DIR_7 show a yes/no confirmation that applies the
 * trade; higher values wait for a key to return to the list. shop_mode picks whether the player
 * buys or sells and which balance is charged or credited: gold through hen_gold_add, scr_hensu
 * slot 255, or the kakin_dat_* functions. Mode 1 with shop_sell_type 0 is a weapon sale with
 * per-entry marks and a two-button row driven by selGrp.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq.Expressions;



using GLib = gameSystem.GameLib;

public partial class gameSystem
    {
        /// <summary>
        /// Called with the shop state in app. The mode parameter is not read in this body. Nothing
        /// is returned; the effect is the new values of shop_sel_flg, menu_csr, menu_idx_start,
        /// selMnu, selAsk, selOdr, selGrp, the quantity and price fields, plus any currency, item
        /// and save calls made on confirmation.
        /// </summary>
        void select_shop_item(GLib app, int mode)
        {
            sbyte partyNum2 = app.shpFlg;
            int buyMax = 99;
            int i, id, sum;
            int rgb = 0x000000;
            int roll_idx_start = 0;
            int roll_csr = 0;
            int chg_sprite = 0;
            int drw_csr_max = 2;
            int drw_btn_y = KEY_DIR_SC_UP;
            int drw_line_max = 5;
            int addY = 96;
            // Rows per list page. It is used to split the list into pages, to clamp menu_idx_start
            // after a sale, and to move the cursor by line_max - 2 when it jumps to the lower part
            // of a page.
            int line_max = 6;
            int btn_dir_min = KEY_DIR_6;
            int sel_buy_num = 0;
            int sel_sell_num = 0;
            int has_num = 0;
            int mov_x = 0;
            // Intent recorded by the touch handling for the key handling below. 0 means nothing
            // was tapped. 1 means a tapped control should act as a confirm or select. 10 means one
            // of the weapon-sale buttons was tapped. It is cleared only when the method returns,
            // so it affects every later check in this call.
            int by = 0;
            // Two arguments for page_window_touch_ctrl. They are replaced just below for a sale in
            // mode 1 with a nonzero shop_sell_type, so that shop gives different values to the
            // page-touch control.
            int chk_x = KEY_DIR_14;
            int chk_y = KEY_DIR_22;

            if (app.shop_mode == 1 && app.shop_sell_type != 0)
            {
                chk_x = KEY_DIR_7;
                chk_y = KEY_DIR_12;
            }

            // Sets bit 12 of cptDrw on every frame this screen runs. The branch that leaves the
            // shop from the list state clears the same bit again with ~(1 << 12).
            app.cptDrw |= 4096;

            // Input is only handled while no dialog is open. The "cannot sell" branch near the end
            // sets dialogFlg to 3, so this whole method does nothing until something else clears
            // that flag.
            if (app.dialogFlg == 0)
            {
                // Touch controls are only read when none of the bits in mask 1225 are set in
                // joyCnt. While those bits are set, only the key paths below can change the state.
                if ((app.joyCnt & 1225L) == 0)
                {
                    // The list state touch check only runs while the list is not moving sideways
                    // (menu_pos_spd_x == 0), so a tap during a page flick is not treated as a
                    // button press.
                    if (app.shop_sel_flg == 0 && app.menu_pos_spd_x == 0)
                    {
                        // Weapon sale only: a tap on one of the two buttons is turned into selGrp
                        // 0 or 1 by taking 10 from the touch index. by is set to 10 whether or not
                        // the button changed, so a single tap both picks the button and fires it
                        // in the weapon-sale button block further down.
                        if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.joyTrg & 50331648L) != 0)
                        {
                            sel_buy_num = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
                            if (app.selGrp != sel_buy_num)
                            {
                                app.selGrp = sel_buy_num;
                                by = 10;
                            }
                            else
                            {
                                by = 10;
                            }
                        }
                    }
                    else if (app.shop_sel_flg < 11)
                    {
                        // Quantity state: a tap on one of the two choices is stored in selMnu. In
                        // touch mode, picking a new choice also sets by = 1 and so confirms at
                        // once. In key mode it only moves the choice and plays a cursor sound.
                        // Tapping the choice that is already chosen confirms in either mode.
                        if ((app.joyTrg & 49152L) != 0)
                        {
                            sel_buy_num = get_sc_key_idx(app.joyTrg & 49152L);

                            if (app.selMnu != sel_buy_num)
                            {
                                app.selMnu = sel_buy_num;
                                sel_ctrl_init(app, 1, app.selMnu, 2);
                                if (touch_mode == 0)
                                {
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                }
                                else
                                {
                                    by = 1;
                                }
                            }
                            else
                            {
                                by = 1;
                            }
                        }
                    }
                    else if (app.shop_sel_flg < KEY_DIR_7)
                    {
                        // Confirmation state: a tap writes the yes/no answer straight into selAsk
                        // and sets by = 1, so the answer is applied in this same frame.
                        if ((app.joyTrg & 49152L) != 0)
                        {
                            app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
                            by = 1;
                        }
                    }
                }

                // The SOFT1 key backs out one level. It is ignored while the list is still
                // scrolling sideways.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 && app.menu_pos_spd_x == 0)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);

                    if (app.shop_sel_flg < KEY_DIR_7)
                    {
                        // From the list itself the key leaves the shop. Mode 8 goes back to the
                        // kakin top menu. Otherwise scr_hensu[276], then shop_mode, picks which
                        // scr_hensu and scr_flg values are written. All of these routes then
                        // request a map redraw, clear the cptDrw bit set at entry, and call
                        // checkBackKeyReturn.
                        if (app.shop_sel_flg == 0)
                        {
                            if (app.shop_mode == 8)
                            {
                                returnKakinTopMenu(app);
                                app.sftKeyChg = 3;

                                if (app.kakin_shop_flg != 0)
                                {
                                    app.selMnu = 9;
                                }
                            }
                            else if (app.scr_hensu[276] == 3)
                            {
                                app.scr_hensu[301] = 0;
                                app.scr_hensu[276] = 1;
                                app.not_flip_cnt = 1;
                            }
                            else if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 3 || app.shop_mode == 2)
                            {
                                app.scr_hensu[3] = KEY_DIR_18;
                                app.scr_hensu[0] = 1;
                                app.not_flip_cnt = 3;
                            }
                            else
                            {
                                app.scr_hensu[3] = KEY_DIR_11;
                                app.scr_hensu[0] = 1;
                                app.not_flip_cnt = 3;
                                app.shop_sel_wait = 3;

                                app.scr_flg[KEY_DIR_12] = 0;

                                // scr_flg[KEY_DIR_12] is cleared for every shop that reaches this
                                // branch and is set again only for mode 1.
                                if (app.shop_mode == 1)
                                {
                                    app.scr_flg[KEY_DIR_12] = 1;
                                }
                            }
                            app.map_rewrite_flg = 1;
                            app.cptDrw &= ~(1 << 12);

                            checkBackKeyReturn();
                        }
                        else
                        {
                            // Going back from a confirmation state (11 up to KEY_DIR_7) in tap
                            // mode takes 10 off shop_sel_flg. That returns to the quantity roll it
                            // came from, undoing the += 10 done when the quantity was accepted.
                            // The weapon sale is excluded because it has no roll.
                            if (!(app.shop_mode == 1 && app.shop_sell_type == 0) && app.shop_sel_flg >= 11 && app.shop_sel_flg < KEY_DIR_7 && app.tap_key_select)
                            {
                                app.shop_sel_flg -= 10;
                            }
                            else
                            {
                                // Any other back press returns to the list. In tap mode only the
                                // current entry holds a quantity, because the tap path replaces
                                // shop_all_price with one entry's price. So clearing that entry
                                // and the totals drops the whole pending order.
                                app.selOdr = 0;
                                app.shop_sel_flg = 0;

                                if (!(app.shop_mode == 1 && app.shop_sell_type == 0))
                                {
                                    if (app.tap_key_select)
                                    {
                                        app.shop_buy_num_list[app.menu_csr] = 0;
                                        app.shop_all_price = 0;
                                        app.shop_buy_all_wepon = 0;
                                    }
                                }
                                else
                                {
                                    if (app.selOdr != 0 && app.sys_save[KEY_DIR_17] == 0)
                                    {
                                        app.selOdr = 0;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // States at or above KEY_DIR_7 (after a trade) go straight back to the
                        // list on the back key.
                        app.shop_sel_flg = 0;
                    }
                }
                else
                {
                    // sel_buy_num now holds the size of one purchase unit. It is 1 in most shops.
                    // In mode 8, while the list is not scrolling, it is column 3 of
                    // kakin_item_para for the current entry, and it is used as the bundle step for
                    // the quantity roll and its price.
                    sel_buy_num = 1;

                    if (app.shop_mode == 8 && app.menu_pos_spd_x == 0)
                    {
                        sel_buy_num = kakin_item_para[app.menu_csr, 3];
                    }

                    if (app.shop_sel_flg != 0)
                    {
                        if (app.shop_sel_flg < KEY_DIR_7)
                        {
                            if (app.shop_sel_flg < 11)
                            {
                                // Quantity roll: dram_item_list_ctrl moves the roll and gives the
                                // chosen index into have_item_list. joyCnt is only passed while
                                // selMnu is nonzero, so the roll does not move while the other
                                // choice (selMnu 0) is highlighted.
                                app.itemIdx = dram_item_list_ctrl(app, 2, app.selMnu != 0 ? app.joyCnt : 0);

                                // The chosen roll value is stored as the quantity and priced again
                                // each frame. In mode 8 the roll holds item counts in multiples of
                                // the bundle size, so it is divided back into bundles. Example:
                                // bundle 5, roll value 15, price 100 gives 3 * 100 = 300.
                                if (app.shop_mode == 8)
                                {
                                    app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
                                    app.shop_all_price = app.shop_price_list[app.menu_csr] * (app.have_item_list[app.itemIdx] / sel_buy_num);
                                }
                                else
                                {
                                    // In other modes the roll holds 1..N, so the total is simply
                                    // price times the chosen count, e.g. 4 at 25 gives 100.
                                    app.shop_buy_num_list[app.menu_csr] = app.have_item_list[app.itemIdx];
                                    app.shop_all_price = app.shop_price_list[app.menu_csr] * app.have_item_list[app.itemIdx];
                                }

                                // Accepting the roll with selMnu 0 cancels: the entry and totals
                                // are cleared and the list returns. Any other choice moves to the
                                // matching confirmation state (flag + 10) with the answer reset to
                                // 0.
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || by != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);

                                    if (app.selMnu == 0)
                                    {
                                        app.shop_buy_num_list[app.menu_csr] = 0;
                                        app.shop_all_price = 0;
                                        app.shop_buy_all_wepon = 0;
                                        app.shop_sel_flg = 0;
                                    }
                                    else
                                    {
                                        app.shop_sel_flg += 10;
                                        app.selAsk = 0;
                                    }

                                }
                                else
                                {
                                    // Keys 128 and 64 set the choice to 0 and 1 directly rather
                                    // than stepping, so pressing a key again has no effect. The
                                    // cursor sound only plays when the value really changed.
                                    i = app.selMnu;

                                    if ((app.joyTrg & 128L) != 0)
                                    {
                                        app.selMnu = 0;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }
                                    else if ((app.joyTrg & 64L) != 0)
                                    {
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }

                                    if (i != app.selMnu)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                    }
                                }
                            }
                            else
                            {
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || by != 0)
                                {
                                    // Only selAsk 1 applies the trade. Any other value that is not
                                    // negative counts as "no".
                                    if (app.selAsk >= 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);

                                        if (app.selAsk == 1)
                                        {
                                            // For the buying modes 0, 4 and 8 the total is negated
                                            // so the single currency call below takes money away.
                                            // Sales keep it positive and add it. Mode 6 buys items
                                            // through item_chk(…, 1) but keeps a positive total
                                            // here, so its sint_add on slot 255 adds the amount.
                                            if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 8)
                                            {
                                                app.shop_all_price *= (-1);
                                            }

                                            // Every list entry with a pending quantity is applied,
                                            // then its quantity is cleared. In tap mode that is
                                            // the one chosen entry. In key mode it can be several.
                                            for (i = 0; i < app.mnuMax; i++)
                                            {
                                                if (app.shop_buy_num_list[i] > 0)
                                                {
                                                    if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 6 || app.shop_mode == 8)
                                                    {
                                                        int kin_mlt = 1;

                                                        if (app.shop_mode == 8)
                                                        {
                                                            kin_mlt = kakin_item_para[i, 3];
                                                        }

                                                        // In mode 8 the two flows store different units. The
                                                        // roll stores item counts (e.g. 15). The list's
                                                        // quantity keys store bundle counts (e.g. 3). So
                                                        // only key mode multiplies by the bundle size from
                                                        // kakin_item_para column 3. Example: 3 bundles of 5
                                                        // gives item_chk_cnt 15 either way.
                                                        if (!app.tap_key_select)
                                                        {
                                                            app.item_chk_cnt = app.shop_buy_num_list[i] * kin_mlt;
                                                        }
                                                        else
                                                        {
                                                            app.item_chk_cnt = app.shop_buy_num_list[i];
                                                        }

                                                        item_chk(app, app.shop_item_list[i], 1);
                                                    }
                                                    else if (app.shop_mode == 1 || app.shop_mode == 5 || app.shop_mode == 7)
                                                    {
                                                        // A weapon sale removes each marked weapon by its
                                                        // have_item_list value. have_item_list holds the
                                                        // weapon list's own values, not quantities. Once the
                                                        // loop ends, del_have_wep_item_list is called once
                                                        // more with -1 and 1.
                                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                                        {
                                                            del_have_wep_item_list(app, app.have_item_list[i], 0);
                                                        }
                                                        else
                                                        {
                                                            app.item_chk_cnt = app.shop_buy_num_list[i];
                                                            item_chk(app, app.shop_item_list[i], 0);
                                                        }
                                                    }
                                                    app.shop_buy_num_list[i] = 0;
                                                }
                                            }


                                            // The currency change depends on the mode. Modes 0 to
                                            // 3 use hen_gold_add. Modes 4 and 6 change scr_hensu
                                            // slot 255. Mode 8 uses kakin_dat_add. Modes 5 and 7
                                            // change no currency here.
                                            if (app.shop_mode != 4 &&
                                                app.shop_mode != 5 &&
                                                app.shop_mode != 6 &&
                                                app.shop_mode != 7 &&
                                                app.shop_mode != 8)
                                            {
                                                hen_gold_add(app, app.shop_all_price);
                                            }
                                            else if (app.shop_mode == 4 || app.shop_mode == 6)
                                            {
                                                sint_add(app, app.scr_hensu, 255, app.shop_all_price);

                                                // A negative total means money was spent from slot
                                                // 255. The spent amount is then added to slot 1007,
                                                // which is held at 99999999. Example: spending 500
                                                // with 99999800 stored gives 100000300, which is cut
                                                // to 99999999.
                                                if (app.shop_all_price < 0)
                                                {
                                                    sint_add(app, app.scr_hensu, 1007, app.shop_all_price * (-1));

                                                    if (sint_get(app, app.scr_hensu, 1007) > 99999999)
                                                    {
                                                        sint_set(app, app.scr_hensu, 1007, 99999999);
                                                    }
                                                }
                                            }
                                            else if (app.shop_mode == 8)
                                            {
                                                kakin_dat_add(app, app.shop_all_price, 0);
                                            }

                                            // Only mode 8 asks for its shop data to be saved,
                                            // after both the item grants and the balance change
                                            // have been made.
                                            if (app.shop_mode == 8)
                                            {
                                                requestSaveKakinShop(app, false);
                                            }

                                            app.selOdr = 0;
                                            app.shop_all_price = 0;
                                            app.shop_buy_all_wepon = 0;

                                            // The next state depends on the mode. Mode 0 goes to
                                            // KEY_DIR_7, mode 4 to KEY_DIR_10, and mode 8 to
                                            // KEY_DIR_14. Mode 1 rebuilds its list first. Other
                                            // modes leave shop_sel_flg unchanged here.
                                            if (app.shop_mode == 0)
                                            {
                                                app.shop_sel_flg = KEY_DIR_7;
                                            }
                                            else if (app.shop_mode == 1)
                                            {
                                                if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                                {
                                                    del_have_wep_item_list(app, -1, 1);
                                                }

                                                // After a sale the list can be shorter, so the list
                                                // is rebuilt and menu_idx_start and menu_csr are
                                                // brought back into range before the list is shown
                                                // again.
                                                shop_sell_list_make(app);

                                                // If the page start is now past the end, it moves to
                                                // the start of the last page. Example: line_max 6,
                                                // mnuMax reduced to 12, start 12. 12 + 6 > 12, so
                                                // start = (12 / 6) * 6 = 12, which equals mnuMax, so
                                                // start becomes 6 and the cursor steps back once.
                                                if (app.mnuMax <= line_max)
                                                {
                                                    app.menu_idx_start = 0;
                                                }
                                                else if ((app.menu_idx_start + line_max) > app.mnuMax)
                                                {
                                                    app.menu_idx_start = (app.mnuMax / line_max) * line_max;

                                                    if (app.menu_idx_start == app.mnuMax)
                                                    {
                                                        app.menu_idx_start -= line_max;
                                                        app.menu_csr--;
                                                    }
                                                }

                                                // The cursor is pulled back to the last entry. An
                                                // empty list (mnuMax 0) leaves it where it is.
                                                while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax)
                                                {
                                                    app.menu_csr--;
                                                }

                                                app.shop_sel_flg = KEY_DIR_8;
                                            }
                                            else if (app.shop_mode == 4)
                                            {
                                                app.shop_sel_flg = KEY_DIR_10;
                                            }
                                            else if (app.shop_mode == 8)
                                            {
                                                app.shop_sel_flg = KEY_DIR_14;
                                            }
                                        }
                                        else
                                        {
                                            // A "no" answer in tap mode (outside the weapon sale)
                                            // goes back to the roll. Otherwise it drops the order
                                            // focus and returns to the list, keeping the pending
                                            // quantities.
                                            if (!(app.shop_mode == 1 && app.shop_sell_type == 0) && app.tap_key_select)
                                            {
                                                app.shop_sel_flg -= 10;
                                            }
                                            else
                                            {
                                                app.selOdr = 0;
                                                app.shop_sel_flg = 0;
                                            }
                                        }
                                    }
                                }
                                else if ((app.joyTrg & 192L) != 0)
                                {
                                    // Keys in mask 192 flip the answer between 0 and 1. (selAsk +
                                    // 1) & 1 wraps 1 to 0, and also maps a negative -1 to 0.
                                    app.selAsk = (app.selAsk + 1) & 1;
                                    snd_req_sub(app, KEY_DIR_9, 1);
                                }
                            }
                        }
                        else if ((app.joyTrg & 17408L) != 0)
                        {
                            // In a post-trade state, the keys in mask 17408 return to the list
                            // with the soft-key layout set to 3.
                            app.sftKeyChg = 3;
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.shop_sel_flg = 0;
                        }
                    }
                    else
                    {
                        // The soft-key layout is 0 while the list is scrolling sideways and 3
                        // otherwise.
                        if (app.menu_pos_spd_x != 0)
                        {
                            app.sftKeyChg = 0;
                        }
                        else {
                            app.sftKeyChg = 3;
                        }
                        // sum becomes the first index of the last page. 13 entries with 6 rows
                        // give 12. Exactly 12 entries give 12 at first, which is then moved back
                        // to 6 because a page cannot start at mnuMax. With 0 entries the result is
                        // -6.
                        sum = (app.mnuMax / line_max) * line_max;
                        if (sum == app.mnuMax)
                        {
                            sum -= line_max;
                        }

                        // menu_flick_chk gives 0 when no flick was detected. The values 2 and 3
                        // handled below jump to the first page or to the last page (sum /
                        // line_max).
                        chg_sprite = menu_flick_chk(app, app.menu_idx_start, sum);

                        if (chg_sprite == 0)
                        {
                            // With no flick, the page control gets the page count, rounded up, and
                            // the current page. Example: 13 entries gives (13 + 5) / 6 = 3 pages.
                            // A positive result is the tapped page plus 1. Tapping the page
                            // already shown only resets the control.
                            chg_sprite = page_window_touch_ctrl(app, 480, 184, chk_x, chk_y, (app.mnuMax + line_max - 1) / line_max, app.menu_idx_start / line_max);

                            if (chg_sprite > 0)
                            {
                                if (chg_sprite - 1 != app.menu_idx_start / line_max)
                                {
                                    snd_req_sub(app, KEY_DIR_10, 1);
                                    menu_flick_set(app, chg_sprite - 1, app.menu_idx_start, line_max, 0);
                                }
                                else
                                {
                                    page_window_touch_init(app);
                                }
                            }
                        }
                        else if (chg_sprite == 2)
                        {
                            menu_flick_set(app, 0, app.menu_idx_start, line_max, 1);
                        }
                        else if (chg_sprite == 3)
                        {
                            menu_flick_set(app, sum / line_max, app.menu_idx_start, line_max, 1);
                        }

                        // List editing only happens on frames where no flick or page touch changed
                        // the page. This keeps a page tap from also being read as a row or key
                        // action.
                        if (chg_sprite == 0)
                        {
                            if ((app.joyCnt & 1225L) == 0)
                            {
                                if ((app.joyTrg & 4177920L) != 0)
                                {
                                    // The touch index is relative to the visible page, so
                                    // menu_idx_start is added to get the list index. A tap on the
                                    // row already under the cursor sets by = 1 and is handled
                                    // below as select.
                                    i = get_sc_key_idx(app.joyTrg & 4177920L) + app.menu_idx_start;

                                    if (app.menu_csr != i)
                                    {
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = i;
                                    }
                                    else
                                    {
                                        by = 1;
                                    }
                                }
                                else if ((app.joyCnt & _KEY_DIR_8) != 0)
                                {
                                    if (app.shop_buy_num_list[app.menu_csr] > 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.shop_buy_num_list[app.menu_csr]--;
                                        app.shop_all_price -= app.shop_price_list[app.menu_csr];

                                        if ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0)
                                        {
                                            app.shop_buy_all_wepon--;
                                        }
                                    }
                                    else
                                    {
                                        buyMax = 99;

                                        // In mode 8 the cap comes from kakin_item_para column 4
                                        // instead of the default 99.
                                        if (app.shop_mode == 8)
                                        {
                                            buyMax = kakin_item_para[app.menu_csr, 4];
                                        }

                                        if (app.shop_mode != 1)
                                        {
                                            // Adds one unit per pass while the total plus one more
                                            // price still passes the balance check for this mode,
                                            // and the holding limit still has room. For items:
                                            // owned count plus pending units times the bundle size
                                            // must stay below buyMax. For weapons: owned weapons
                                            // plus all pending weapons must stay below
                                            // get_now_wep_have_max. Example: 95 owned, cap 99,
                                            // enough money: passes at 0, 1, 2 and 3 pending, stops
                                            // at 4, leaving quantity 4.
                                            while (true)
                                            {
                                                int mlt0 = 1;

                                                if (app.shop_mode == 4)
                                                {
                                                    sum = sint_cmp(app, app.scr_hensu, 255, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }
                                                else if (app.shop_mode == 8)
                                                {
                                                    sum = kakin_dat_cmp(app, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                    mlt0 = kakin_item_para[app.menu_csr, 3];
                                                }
                                                else
                                                {
                                                    sum = sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                                }

                                                if (sum >= 0)
                                                {
                                                    if (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 &&
                                                        get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] * mlt0) < buyMax) ||
                                                        ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 &&
                                                        get_have_wep_num(app) + app.shop_buy_all_wepon < get_now_wep_have_max(app)))
                                                    {
                                                        app.shop_buy_num_list[app.menu_csr]++;
                                                        app.shop_all_price += app.shop_price_list[app.menu_csr];

                                                        if ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0)
                                                        {
                                                            app.shop_buy_all_wepon++;
                                                        }
                                                        continue;
                                                    }
                                                }

                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // Selling fills the entry with the whole owned count
                                            // from get_have_item_num(…, 1). The quantity was 0 on
                                            // this path, so the total grows by price times count.
                                            app.shop_buy_num_list[app.menu_csr] = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
                                            app.shop_all_price += app.shop_price_list[app.menu_csr] * app.shop_buy_num_list[app.menu_csr];
                                        }

                                        if (app.shop_buy_num_list[app.menu_csr] != 0)
                                        {
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                        }
                                    }
                                }
                                else if ((app.joyCnt & _KEY_DIR_9) != 0)
                                {
                                    // The _KEY_DIR_9 key adds one unit. When no further unit fits
                                    // the balance or the cap, the entry goes back to zero and its
                                    // price and weapon count are taken out of the totals. So the
                                    // quantity cycles from 0 up to the largest amount and round
                                    // again.
                                    buyMax = 99;
                                    sum = 0;
                                    int mlt = 1;

                                    if (app.shop_mode != 1)
                                    {
                                        if (app.shop_mode == 4)
                                        {
                                            sum = sint_cmp(app, app.scr_hensu, 255, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        }
                                        else if (app.shop_mode == 8)
                                        {
                                            buyMax = kakin_item_para[app.menu_csr, 4];
                                            mlt = kakin_item_para[app.menu_csr, 3];
                                            sum = kakin_dat_cmp(app, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        }
                                        else
                                        {
                                            sum = sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[app.menu_csr]);
                                        }
                                    }

                                    // The confirm sound plays on every press of this key, whether
                                    // the quantity went up or wrapped to zero.
                                    snd_req_sub(app, KEY_DIR_10, 1);

                                    if (app.shop_mode != 1 && sum >= 0)
                                    {
                                        if (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 &&
                                            get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] * mlt) < buyMax) ||
                                            ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 &&
                                            get_have_wep_num(app) + app.shop_buy_all_wepon < get_now_wep_have_max(app)))
                                        {
                                            app.shop_buy_num_list[app.menu_csr]++;
                                            app.shop_all_price += app.shop_price_list[app.menu_csr];

                                            if ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0)
                                            {
                                                app.shop_buy_all_wepon++;
                                            }
                                        }
                                        else
                                        {
                                            if ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0)
                                            {
                                                app.shop_buy_all_wepon -= app.shop_buy_num_list[app.menu_csr];
                                            }

                                            app.shop_all_price -= app.shop_buy_num_list[app.menu_csr] * app.shop_price_list[app.menu_csr];
                                            app.shop_buy_num_list[app.menu_csr] = 0;
                                        }
                                    }
                                    else if (app.shop_mode == 1 && app.shop_buy_num_list[app.menu_csr] < get_have_item_num(app, app.shop_item_list[app.menu_csr], 1))
                                    {
                                        app.shop_buy_num_list[app.menu_csr]++;
                                        app.shop_all_price += app.shop_price_list[app.menu_csr];
                                    }
                                    else
                                    {
                                        if ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0)
                                        {
                                            app.shop_buy_all_wepon -= app.shop_buy_num_list[app.menu_csr];
                                        }

                                        app.shop_all_price -= app.shop_buy_num_list[app.menu_csr] * app.shop_price_list[app.menu_csr];
                                        app.shop_buy_num_list[app.menu_csr] = 0;
                                    }
                                }
                                else if ((app.joyTrg & 67108864L) != 0 && app.shop_all_price != 0)
                                {

                                    snd_req_sub(app, KEY_DIR_10, 1);

                                    app.shop_sel_flg = 11;

                                    if (app.shop_mode == 1)
                                    {
                                        app.shop_sel_flg = KEY_DIR_SC_UP;
                                    }

                                    app.selAsk = 0;
                                    app.selGrp = 0;
                                    app.selOdr = 1;
                                }
                            }

                            // Because of operator precedence this reads as (Select pressed and
                            // tap_key_select) or by != 0. In key mode only a touch intent reaches
                            // the select handling below.
                            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.tap_key_select || by != 0)
                            {
                                if (app.mnuMax > 0)
                                {
                                    // A row tap (by == 1) in the weapon sale leaves the button
                                    // row, so the tap toggles that row's mark instead of pressing
                                    // a button.
                                    if (by == 1 && app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0)
                                    {
                                        app.selOdr = 0;
                                    }

                                    // Weapon-sale buttons. selGrp 0 marks every sellable entry
                                    // that is not yet marked. selGrp 1 opens the confirmation when
                                    // something is marked.
                                    if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.selOdr != 0 || by == 10))
                                    {
                                        if (app.selGrp == 0)
                                        {
                                            if (app.mnuMax > 0)
                                            {
                                                snd_req_sub(app, KEY_DIR_10, 1);

                                                for (i = 0; i < app.mnuMax; i++)
                                                {
                                                    // A negative price marks an entry that cannot be
                                                    // sold; the same test opens the "cannot sell" dialog
                                                    // further down. Entries valued 150 or more are
                                                    // looked up in scr_hensu from slot 1694. Others take
                                                    // bits 8 to 15 of scr_hensu[1700 + value]. Only
                                                    // entries for which get_wep_param(…, 14) is 0 are
                                                    // marked.
                                                    if (app.shop_price_list[i] >= 0)
                                                    {
                                                        if (app.have_item_list[i] >= 150)
                                                        {
                                                            sum = app.scr_hensu[1694 + (app.have_item_list[i] - 150)];
                                                        }
                                                        else
                                                        {
                                                            sum = (short)((app.scr_hensu[1700 + app.have_item_list[i]] >> 8) & 255);
                                                        }

                                                        if (get_wep_param(app, sum, 14) == 0 && app.shop_buy_num_list[i] == 0)
                                                        {
                                                            app.shop_buy_num_list[i] = 1;
                                                            app.shop_all_price += app.shop_price_list[i];
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (app.selGrp == 1)
                                        {
                                            // The confirmation only opens when the marked total is
                                            // positive. selAsk starts at 0, so the answer starts
                                            // on "no".
                                            if (app.shop_all_price > 0)
                                            {
                                                app.shop_sel_flg = KEY_DIR_SC_UP;
                                                snd_req_sub(app, KEY_DIR_10, 1);
                                                app.selMnu = 1;
                                                app.selAsk = 0;
                                                sel_ctrl_init(app, 1, app.selAsk, 2);
                                            }
                                        }
                                    }
                                    else if (app.shop_mode == 8 && app.selOdr != 0 &&
                                        ((app.selGrp == 1 && !app.tap_key_select) || (app.selGrp == 0 && app.tap_key_select)))
                                    {
                                        app.joyTrg |= 17592186044416L;
                                    }
                                    else if ((app.shop_mode == 0 &&
                                        sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[app.menu_csr]) >= 0 &&
                                        (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99)
                                        || ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) < get_now_wep_have_max(app))))
                                        || (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] >= 0))
                                    {
                                        i = 0;

                                        // The weapon sale toggles the single entry's mark. The
                                        // same scr_hensu lookup as the select-all button is used,
                                        // and the price is added or removed with the mark.
                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                        {
                                            if (app.have_item_list[app.menu_csr] >= 150)
                                            {
                                                sum = app.scr_hensu[1694 + (app.have_item_list[app.menu_csr] - 150)];
                                            }
                                            else
                                            {
                                                sum = (short)((app.scr_hensu[1700 + app.have_item_list[app.menu_csr]] >> 8) & 255);
                                            }

                                            if (get_wep_param(app, sum, 14) == 0)
                                            {
                                                snd_req_sub(app, KEY_DIR_10, 1);

                                                if (app.shop_buy_num_list[app.menu_csr] == 0)
                                                {
                                                    app.shop_buy_num_list[app.menu_csr] = 1;
                                                    app.shop_all_price += app.shop_price_list[app.menu_csr];
                                                }
                                                else
                                                {
                                                    app.shop_buy_num_list[app.menu_csr] = 0;
                                                    app.shop_all_price -= app.shop_price_list[app.menu_csr];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // In tap mode a single entry is chosen. The total is
                                            // replaced, not added to, so the order only holds this
                                            // entry. Then the quantity roll is built for it.
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.shop_buy_num_list[app.menu_csr] = 1;
                                            app.shop_all_price = app.shop_price_list[app.menu_csr];
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, app.selMnu, 2);

                                            if (app.shop_mode == 0)
                                            {
                                                app.shop_sel_flg = 1;
                                                sum = app.shop_all_price;
                                                i = app.shop_buy_num_list[app.menu_csr];

                                                // Counts how many units fit, starting at 1. Example:
                                                // balance 35, price 10, none owned: 20 and 30 pass,
                                                // 40 fails, so the roll offers 1 to 3. The weapon
                                                // check here only counts this entry's units, not
                                                // shop_buy_all_wepon.
                                                while (true)
                                                {
                                                    if (sint_cmp(app, app.scr_hensu, 308, sum + app.shop_price_list[app.menu_csr]) >= 0)
                                                    {
                                                        if (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + i < 99)
                                                            || ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + i < get_now_wep_have_max(app)))
                                                        {
                                                            i++;
                                                            sum += app.shop_price_list[app.menu_csr];
                                                            continue;
                                                        }
                                                    }
                                                    break;
                                                }

                                                app.have_item_list_max = (short)i;
                                            }
                                            else if (app.shop_mode == 1)
                                            {
                                                // Selling rolls from 1 up to the owned count.
                                                app.shop_sel_flg = 2;
                                                app.have_item_list_max = (short)get_have_item_num(app, app.shop_item_list[app.menu_csr], 1);
                                            }

                                            // The roll list holds the plain counts 1..max in
                                            // have_item_list. The roll code above reads them back
                                            // as quantities. have_item_list_max is cast to short,
                                            // like the list values.
                                            for (i = 0; i < app.have_item_list_max; i++)
                                            {
                                                app.have_item_list[i] = (short)(i + 1);
                                            }

                                            app.itemIdxSta = 0;
                                            app.itemIdx = 0;

                                            dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null,
                                                            300, 60, app.have_item_list_max, 5, -2, 2);
                                        }
                                    }
                                    else if (app.shop_mode == 1 && app.shop_price_list[app.menu_csr] < 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.dialogFlg = 3;
                                        if (japan)
                                        {
                                            dialog(app, "このアイテムは売却できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "Cannot sell!");
                                        }
                                    }
                                    else if (app.shop_mode == 4 && sint_get(app, app.scr_hensu, 255) >= app.shop_price_list[app.menu_csr] && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) < 99)
                                    {
                                        i = 0;

                                        app.shop_sel_flg = 4;
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                        app.selMnu = 1;
                                        sel_ctrl_init(app, 1, app.selMnu, 2);

                                        app.shop_buy_num_list[app.menu_csr] = 1;
                                        app.shop_all_price = app.shop_price_list[app.menu_csr];

                                        sum = app.shop_all_price;
                                        i = app.shop_buy_num_list[app.menu_csr];

                                        while (true)
                                        {
                                            if (sint_get(app, app.scr_hensu, 255) >= sum + app.shop_price_list[app.menu_csr])
                                            {
                                                if (((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + i < 99)
                                                            || ((item_dat_tbl[app.shop_item_list[app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + i < get_now_wep_have_max(app)))
                                                {
                                                    i++;
                                                    sum += app.shop_price_list[app.menu_csr];
                                                    continue;
                                                }
                                            }
                                            break;
                                        }

                                        app.have_item_list_max = (short)i;

                                        for (i = 0; i < app.have_item_list_max; i++)
                                        {
                                            app.have_item_list[i] = (short)(i + 1);
                                        }

                                        app.itemIdxSta = 0;
                                        app.itemIdx = 0;

                                        dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                    }
                                    else if (app.shop_mode == 8 && kakin_dat_get(app) >= app.shop_price_list[app.menu_csr] && getHaveItemCnt(app.shop_item_list[app.menu_csr], 0) < getZokuHaveItemMax(app.shop_item_list[app.menu_csr], 1, kakin_item_para[app.menu_csr, 4]))
                                    {
                                        if (app.scr_hensu[99] != 0 || app.menu_csr < kakin_item_para.GetLength(0))
                                        {
                                            app.shop_sel_flg = 8;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.selMnu = 1;
                                            sel_ctrl_init(app, 1, app.selMnu, 2);

                                            // The quantity starts at one bundle (sel_buy_num
                                            // items), and the total at one bundle's price.
                                            app.shop_buy_num_list[app.menu_csr] = (short)sel_buy_num;
                                            app.shop_all_price = app.shop_price_list[app.menu_csr];

                                            sum = app.shop_all_price;
                                            i = app.shop_buy_num_list[app.menu_csr];

                                            // i counts items in bundle steps while the next
                                            // bundle's price passes kakin_dat_cmp and the count
                                            // with i pending stays under the limit. Example:
                                            // bundle 5, price 100, a balance that passes for 200
                                            // but not 300: i ends at 10, giving 10 / 5 = 2 rows
                                            // showing 5 and 10.
                                            while (true)
                                            {
                                                if (kakin_dat_cmp(app, sum + app.shop_price_list[app.menu_csr]) >= 0)
                                                {
                                                    if (getHaveItemCnt(app.shop_item_list[app.menu_csr], i) < getZokuHaveItemMax(app.shop_item_list[app.menu_csr], 1, kakin_item_para[app.menu_csr, 4]))
                                                    {
                                                        i += sel_buy_num;
                                                        sum += app.shop_price_list[app.menu_csr];
                                                        continue;
                                                    }
                                                }
                                                break;
                                            }

                                            app.have_item_list_max = (short)(i / sel_buy_num);

                                            for (i = 0; i < app.have_item_list_max; i++)
                                            {
                                                app.have_item_list[i] = (short)((i + 1) * sel_buy_num);
                                            }
                                            app.itemIdxSta = 0;
                                            app.itemIdx = 0;

                                            dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Keys while the weapon sale's button row has focus. 128 and 64
                                // move between the two buttons within 0..1. Keys 1 and 8 give
                                // focus back to the list.
                                if (app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0)
                                {
                                    if ((app.joyCnt & 128L) != 0)
                                    {
                                        if (app.selGrp > 0)
                                        {
                                            app.selGrp--;
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }
                                    }
                                    else if ((app.joyCnt & 64L) != 0)
                                    {
                                        if (app.selGrp < 1)
                                        {
                                            app.selGrp++;
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                        }
                                    }
                                    else if ((app.joyCnt & 1L) != 0)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        // The cursor goes to line_max - 2 past the page start,
                                        // then steps back two at a time until it is inside the
                                        // list. Example: start 6, 9 entries: 6 + 4 = 10, so it
                                        // becomes 8.
                                        app.menu_csr = app.menu_idx_start + line_max - 2;

                                        while (app.menu_csr >= app.mnuMax)
                                        {
                                            app.menu_csr -= 2;
                                        }
                                    }
                                    else if ((app.joyCnt & 8) != 0)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        // Key 8 puts the cursor on the first entry of the current
                                        // page.
                                        app.menu_csr = app.menu_idx_start;
                                    }
                                }
                                else if (app.shop_mode == 8 && app.selOdr != 0)
                                {
                                    if ((app.joyCnt & 1L) != 0)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = app.menu_idx_start + line_max - 2;

                                        while (app.menu_csr >= app.mnuMax)
                                        {
                                            app.menu_csr -= 2;
                                        }
                                    }
                                    else if ((app.joyCnt & 8) != 0)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = app.menu_idx_start;
                                    }
                                }
                                else if (app.selOdr != 0)
                                {
                                    if ((app.joyCnt & 1L) != 0)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = app.menu_idx_start + line_max - 2;

                                        while (app.menu_csr >= app.mnuMax)
                                        {
                                            app.menu_csr -= 2;
                                        }
                                    }
                                    else if ((app.joyCnt & 8) != 0)
                                    {
                                        app.selOdr = 0;
                                        snd_req_sub(app, KEY_DIR_9, 1);
                                        app.menu_csr = app.menu_idx_start;
                                    }
                                }
                                else
                                {
                                    // The cursor is saved before item_csr_ctrl3 moves it. If it
                                    // did not move while a key in mask 9 is held, the cursor is at
                                    // an edge, and that press moves focus to the order buttons
                                    // (selOdr 1) instead.
                                    sel_buy_num = app.menu_csr;

                                    item_csr_ctrl3(app, 3, app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);


                                    if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                    {
                                        if (app.mnuMax > 0 && (app.joyCnt & 9) != 0 && sel_buy_num == app.menu_csr)
                                        {
                                            if (sel_buy_num == app.menu_csr)
                                            {
                                                snd_req_sub(app, KEY_DIR_9, 1);
                                            }
                                            app.selOdr = 1;
                                            app.selGrp = 0;
                                            app.menu_csr = sel_buy_num;
                                        }
                                    }
                                    else if (!app.tap_key_select)
                                    {
                                        if (app.mnuMax > 0 && (app.joyCnt & 9) != 0 && sel_buy_num == app.menu_csr)
                                        {
                                            if (sel_buy_num == app.menu_csr)
                                            {
                                                snd_req_sub(app, KEY_DIR_9, 1);
                                            }
                                            app.selOdr = 1;
                                            app.selGrp = 0;
                                            app.menu_csr = sel_buy_num;
                                        }
                                    }
                                    else if (sel_buy_num == app.menu_csr && app.mnuMax > 0)
                                    {
                                        if ((app.joyCnt & 1L) != 0)
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            app.menu_csr = app.menu_csr + line_max - 2;

                                            while (app.menu_csr >= app.mnuMax)
                                            {
                                                app.menu_csr -= 2;
                                            }
                                        }
                                        else if ((app.joyCnt & 8) != 0)
                                        {
                                            snd_req_sub(app, KEY_DIR_9, 1);
                                            app.menu_csr = app.menu_idx_start + (app.menu_csr % 2);
                                        }
                                    }
                                }
                            }
                        }

                        // menu_flick_ctrl runs the page scroll and updates menu_idx_start. Its
                        // nonzero result means the page moved this frame, and the cursor is then
                        // fixed up to match.
                        roll_csr = app.menu_idx_start;
                        chg_sprite = menu_flick_ctrl(app, ref app.menu_idx_start, line_max);

                        if (chg_sprite != 0)
                        {
                            // A pending jump target, set by the flick or page-touch calls above,
                            // puts the cursor and page start on that index, or on the given
                            // cursor. Both targets are then reset to -1 so they are used only
                            // once.
                            if (app.menu_flick_jump_idx >= 0)
                            {
                                app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;

                                if (app.menu_flick_jump_csr >= 0)
                                {
                                    app.menu_csr = app.menu_flick_jump_csr;
                                }

                                app.menu_flick_jump_idx = -1;
                                app.menu_flick_jump_csr = -1;
                            }
                            else
                            {
                                // Otherwise the cursor keeps its row on the new page. Example:
                                // page start 0 to 6 with cursor 2 gives cursor 8.
                                app.menu_csr += (app.menu_idx_start - roll_csr);
                            }

                            // The last page can be short, so a cursor moved past the end is
                            // clamped to the final entry.
                            if (app.menu_csr >= app.mnuMax)
                            {
                                app.menu_csr = app.mnuMax - 1;
                            }
                        }
                    }
                }
            }
        }
    }
