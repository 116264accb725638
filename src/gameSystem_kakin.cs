using UnityEngine;

// The gem shop's side of the billing request: the answer the Unity side brings back from the
// billing service for the request goKakinPointThread leaves in kakin_req_flg (gameSystem_menu_sys_kakin_shop.cs).
public partial class gameSystem
{
	/// <summary>
	/// The billing service's answer (GameMain.Update): the gems paid for are credited and saved as
	/// every gem gift is (kakin_point_set, which ignores 0), and the request is done. After an
	/// unpaid answer the balance is as it was, so isBuyKakinPoint sees no increase and no thanks
	/// dialog shows.
	/// </summary>
	public void kakin_buy_end(int point)
	{
		kakin_point_set(gameLibWork, point);
		kakin_req_flg = 0;
	}

	/// <summary>
	/// One button of the shop top (layoutItemKakinTopMenu, gameSystem_kakin_menu_top_layout.cs), 90 apart from y 124 on: the
	/// button pattern KEY_DIR_25 (684 x 80, x 138) with tap key 14 + grp and its label centred on
	/// it.
	/// </summary>
	private static LayoutItem[] kakin_top_button(int grp, string label)
	{
		return new LayoutItem[] {
			new LayoutItem(138, 124 + grp * 90, 100, 100, 100, 100),
			new LayoutItem(KEY_DIR_25, 0, 0, 100, 100, 100, 100, 14 + grp),
			new LayoutItem(label, -99999, -99999, 24, 0xFFFFFF, 0, 9),
		};
	}
}
