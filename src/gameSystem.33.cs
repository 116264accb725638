using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class gameSystem
{
	private int[][]	layoutItemKakinTopMenuIdxTbl;
	private LayoutItem[][] layoutItemKakinTopMenu;
	private LayoutItem[][] e_layoutItemKakinTopMenu;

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
