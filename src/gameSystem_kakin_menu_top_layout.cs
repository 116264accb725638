using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class gameSystem
{
	// The shop top's buttons by selGrp, picked by row 1 (no advertising, isActiveKoukoku) or row 0
	// of the index table: 0 item exchange, 1 the gacha, 2 buy gems, 3 restore purchases, 4 the
	// legal notice (Japanese only: kakin_sel_ctrl_init gives 5 entries in Japanese and 4 in
	// English, so the English entry 4 is empty). Each is a button (KEY_DIR_25) with tap key
	// 14 + selGrp, read back as joyTrg & 507904 (gameSystem_kakin_chk_ctrl.cs), and its label centred on it; the shop
	// help sits above them (y 15-79) and the gem count below (y 581).
	private int[][]	layoutItemKakinTopMenuIdxTbl = { new int[] { 0, 1, 2, 3, 4 }, new int[] { 0, 1, 2, 3, 4 } };
	private LayoutItem[][] layoutItemKakinTopMenu = {
		kakin_top_button(0, "アイテム交換"),
		kakin_top_button(1, "練成"),
		kakin_top_button(2, "ジェム購入"),
		kakin_top_button(3, "未反映ジェムの取得"),
		kakin_top_button(4, "特定商取引法に基づく表記"),
	};
	private LayoutItem[][] e_layoutItemKakinTopMenu = {
		kakin_top_button(0, "Item Exchange"),
		kakin_top_button(1, "Jar Breakers"),
		kakin_top_button(2, "Buy Gems"),
		kakin_top_button(3, "Restore Purchases"),
		new LayoutItem[0],
	};

	private void drawLayoutKakinMenuTop( GameLib app, int idx )
	{
		int	i, lco, itm;
		int limit = 15000;
		int	col, baseAlpha, layco, alpha;

		bool flikSw = (kakin_dat_get(app) >= limit);

		bool en = (app.dialogFlg == 0);
		layco = baseAlpha = 100;
		if(japan)
		{
			lco = layoutItemKakinTopMenuIdxTbl[idx].Length;
		}
		else
		{
			lco = layoutItemKakinTopMenuIdxTbl[idx].Length;
		}

		for( i = 0; i < lco; i++ )
		{
			col = 0xffffff;
			alpha = 100;
			if(i == app.selGrp )
			{
				col = 0xffff00;
				alpha = icade_col_par_get(0);
			}

			if(i == 2 && flikSw)
			{
				col = 0x948894;
				alpha /= 2;
			}

			if(japan)
			{
				itm = layoutItemKakinTopMenuIdxTbl[idx][i];
				drawLayoutItem( app, layoutItemKakinTopMenu[itm], en, layco, baseAlpha, alpha, col, 0, 0 );
			}
			else
			{
				itm = layoutItemKakinTopMenuIdxTbl[idx][i];
				drawLayoutItem( app, e_layoutItemKakinTopMenu[itm], en, layco, baseAlpha, alpha, col, 0, 0 );
			}
		}
	}

}
