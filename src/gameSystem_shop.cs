using System;
using System.Linq;

public partial class gameSystem
{
	/*-------------------------------------------------------------------------
	// ショップ
	-------------------------------------------------------------------------*/

	/// <summary>
	/// The items each shop sells (or gives for medals), by shop number: the shopkeeper's talk
	/// parameter (makParDat[0], the par of shop_menu_make). Shop 1 is the village's; shop 0 has
	/// no goods in this data.
	/// </summary>
	private short[][] shop_item_tbl = { new short[0], new short[] { 0, 1, 2 } };

	/// <summary>
	/// Price of each item id (0 .. 319 in scr_flg[660 + id], 320 and up in scr_flg[600 + id - 320],
	/// 320 + KEY_DIR_ALL of them); -1 for the items that cannot be bought or sold. The shop sells at
	/// this price and buys back at half of it. The items the village shop deals in take the price
	/// column of their item_dat_tbl rows (column 1).
	/// </summary>
	private static int[] item_price_tbl_make()
	{
		int[] tbl = Enumerable.Repeat(-1, 320 + KEY_DIR_ALL).ToArray();
		tbl[0] = 20;			// 薬草
		tbl[1] = 50;			// 聖水
		tbl[2] = 350;			// 毒消草
		return tbl;
	}

	/// <summary>
	/// Builds the list select_shop_item works on (shop_item_list, menu_one_page_data,
	/// shop_price_list, mnuMax) and puts its cursor and cart back at the start.
	/// shop_no is the kind of shop; select_shop_item reads it as shop_mode = shop_no - 1: 1 buys
	/// for gold, 2 sells, 5 gives items for arena medals, 9 is the gem shop (gameSystem_kakin_chk_ctrl.cs). 0 (the script
	/// setting scr_hensu[301] back to 0 when the shop closes, gameSystem_scr_go_interpreter.cs op 24) opens nothing.
	/// par is the number of the shop: the shopkeeper's talk parameter when the script opens it
	/// through scr_hensu[301], 0 when a message opens it (\G with G=1, P=kind, gameSystem_save_slot_game_end.cs).
	/// Selling takes it as shop_sell_type (0 the weapons, otherwise the other items, as
	/// select_shop_item rebuilds the list after a sale); the other shops list the items of
	/// shop_item_tbl[par], and the gem shop the rows of kakin_item_para (column 0 item, column 1
	/// price).
	/// </summary>
	private void shop_menu_make(GameLib app, int shop_no, int par)
	{
		int i;

		if (shop_no <= 0)
		{
			return;
		}
		app.shop_mode = shop_no - 1;
		app.shop_sell_type = 0;
		app.mnuMax = 0;

		if (app.shop_mode == 1)
		{
			app.shop_sell_type = par;
			shop_sell_list_make(app);
		}
		else if (app.shop_mode == 8)
		{
			for (i = 0; i < kakin_item_para.GetLength(0); i++)
			{
				shop_menu_item_add(app, kakin_item_para[i, 0], kakin_item_para[i, 1]);
			}
		}
		else
		{
			for (i = 0; i < shop_item_tbl[par].Length; i++)
			{
				shop_menu_item_add(app, shop_item_tbl[par][i], item_price_tbl[shop_item_tbl[par][i]]);
			}
		}

		app.shop_sel_flg = 0;
		app.shop_all_price = 0;
		app.shop_buy_all_wepon = 0;
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.selOdr = 0;
		app.selGrp = 0;
		app.selMnu = 0;
		app.selAsk = 0;
		menu_flick_init(app);
		page_window_touch_init(app);
	}

	/// <summary>
	/// Adds one line to the shop list. A negative price leaves the item out, as in the sell list.
	/// </summary>
	private void shop_menu_item_add(GameLib app, int item, int price)
	{
		if (price < 0)
		{
			return;
		}
		app.shop_item_list[app.mnuMax] = (short)item;
		if (japan)
		{
			app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item];
		}
		else
		{
			app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[item];
		}
		app.shop_price_list[app.mnuMax] = price;
		app.shop_buy_num_list[app.mnuMax] = 0;
		app.mnuMax++;
	}

	/// <summary>
	/// The sell list, from the current inventory (mnuMax from 0): with shop_sell_type 0 the
	/// weapons, otherwise the other items, each at half its price. shop_menu_make opens the sell
	/// shop with it, and select_shop_item rebuilds it after each sale (gameSystem_shop_select_item.cs).
	/// </summary>
	private void shop_sell_list_make(GameLib app)
	{
		int i, id;

		have_item_list_reset(app);

		app.mnuMax = 0;

		if (app.shop_sell_type == 0)
		{
			// Weapon slots live at scr_hensu[1700 + i], and -1
			// means empty. have_item_list holds slot indices
			// here, not amounts.
			for (i = 0; i < get_now_wep_have_max(app); i++)
			{
				if (app.scr_hensu[1700 + i] != -1)
				{
					app.have_item_list[app.mnuMax++] = (short)i;
				}
			}

			wep_sort_list(app, app.have_item_list, 0, app.mnuMax);

			for (i = 0; i < app.mnuMax; i++)
			{
				// The low byte of the slot word plus 100 is the item
				// id. The high byte goes to get_wep_slot_num. The
				// price is half the base price plus 5% of that half
				// per slot. Example: base 1000 with 2 slots gives
				// 500 + 500 * 10 / 100 = 550. Division truncates.
				id = (short)(app.scr_hensu[1700 + app.have_item_list[i]] & 255) + 100;

				app.shop_item_list[i] = (short)id;

				if (item_price_tbl[id] >= 0)
				{
					app.shop_price_list[i] = item_price_tbl[id] / 2;
					app.shop_price_list[i] += (app.shop_price_list[i] * (get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.have_item_list[i]] >> 8) & 255)) * 5)) / 100;
				}
				else
				{
					// -1 marks the weapon as unsellable. Bulk marking
					// skips such lines, and single selection shows a
					// dialog instead (gameSystem_shop_select_item.cs).
					app.shop_price_list[i] = -1;
				}

				app.shop_buy_num_list[i] = 0;
			}
			app.selOdr = 0;
		}
		else
		{
			// Only entries whose item_dat_tbl bit 0 is clear are
			// listed here. That bit marks weapons throughout
			// select_shop_item, and weapons are sold through the
			// sell_type 0 list.
			for (i = 0; i < 320; i++)
			{
				if (app.scr_flg[660 + i] != 0 && (item_dat_tbl[i][0] & 1) == 0)
				{
					if (japan)
					{
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[i];
					}
					else
					{
						app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[i];
					}
					app.shop_item_list[app.mnuMax] = (short)i;

					// Items with a negative price do not advance mnuMax.
					// Their name and id are overwritten by the next
					// entry, so they never appear in the list.
					if (item_price_tbl[i] >= 0)
					{
						app.shop_price_list[app.mnuMax] = item_price_tbl[i] / 2;
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax += 1;
					}
				}
			}
			// The second group uses item ids from 320 upward,
			// flagged from scr_flg[600].
			for (i = 0; i < KEY_DIR_ALL; i++)
			{
				if (app.scr_flg[600 + i] != 0)
				{
					app.shop_item_list[app.mnuMax] = (short)(i + 320);

					if (japan)
					{
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
					}
					else
					{
						app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[app.shop_item_list[app.mnuMax]];
					}

					if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
					{
						app.shop_price_list[app.mnuMax] = item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax += 1;
					}
				}
			}
		}
	}
}
