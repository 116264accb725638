/*
 * Holds the options menu's tables and draws its page, then handles the pad-placement screen and
 * the start of the help menu. The tables give item names, three-line descriptions and value labels
 * in Japanese and English. menu_option_draw maps each display slot through getSelOpt and
 * opt_dat_idx to a table entry and reads the stored value from app.sys_save via sys_sav_tbl. While
 * a page slide is in progress, it draws the current and neighbouring page in two camera passes.
 * menu_setting_init either registers the ctrl/draw/ret trio with add_menu or, from the title, sets
 * sub_menu_flg. Those routines share the pad offset in app.selEqu/app.genCnt and the cursor in
 * app.selAsk, and they save through key_pos_chg and key_pos_save.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;


public partial class gameSystem
{


//gameMain内

public	string[]	opt_idx_str = {//オプションの項目名文字	日本語
	"音量を初期値に戻す", "ＢＧＭ音量", "効果音量", "サウンド", "メッセージ速度", "カーソル表示", "タッチエフェクト", "ウィンドウ",
	"移動操作", "ミニマップ", "メニューボタン", "難易度", "戦闘エフェクト", "操作パッド設定", "初期設定に戻す", "振動",
};
/// <summary>
/// English names, in the same order as opt_idx_str; both are indexed by arridx, not by display
/// slot.
/// </summary>
public	string[]	e_opt_idx_str = {//オプションの項目名文字	英語
	"Reset Volume", "BGM Volume", "SE Volume", "Sound", "Text Speed", "Cursor", "Touch Effect", "Windows",
	"Movement", "Mini-map", "Menu Button", "Difficulty", "Battle Effects", "Pad Settings", "Restore Defaults", "Vibration",
};

//オプションの項目説明テーブルの日本語と英語
// Three lines per entry.
string[] opt_setumei_tbl = {
	"ＢＧＭと効果音の音量を初期値に戻します。", "", "",
	"ＢＧＭの音量を調整します。", "", "",
	"効果音の音量を調整します。", "", "",
	"ＯＦＦにすると音を鳴らしません。", "", "",
	"メッセージの表示速度を変更します。", "", "",
	"ＯＮにすると選択中の項目を強調し、", "画面の操作パッドを隠します。", "",
	"タッチした位置にエフェクトを表示します。", "", "",
	"ウィンドウの背景の透明度を変更します。", "", "",
	"フィールドでの移動方法を変更します。", "タッチ：タッチした場所へ移動します。", "パッド：画面の操作パッドで移動します。",
	"ミニマップの表示を変更します。", "", "",
	"フィールドにメニューボタンを表示します。", "", "",
	"ゲームの難易度を変更します。", "", "",
	"戦闘中の技のエフェクトを表示します。", "", "",
	"操作パッドの位置と透明度を設定します。", "", "",
	"すべての設定を初期値に戻します。", "", "",
	"振動のＯＮ／ＯＦＦを切り替えます。", "", "",
};
/// <summary>
/// Holds three lines per item, the same as the Japanese table; the first line sits at
/// opt_dat_idx[item]*3, and unused lines are empty strings.
/// </summary>
string[] e_opt_setumei_tbl = {
	"Returns the BGM and sound effect volumes to their defaults.", "", "",
	"Adjusts the music volume.", "", "",
	"Adjusts the sound effect volume.", "", "",
	"OFF plays no music or sound effects.", "", "",
	"Changes how fast messages are shown.", "", "",
	"ON highlights the selected entry", "and hides the on-screen pad.", "",
	"Shows an effect where the screen is touched.", "", "",
	"Changes the opacity of window backgrounds.", "", "",
	"Changes how you move on the field.", "Tap: walk to the place you tap.", "Pad: move with the on-screen pad.",
	"Changes the mini-map display.", "", "",
	"Shows the menu button on the field.", "", "",
	"Changes the difficulty of the game.", "", "",
	"Shows the effects of attacks and skills in battle.", "", "",
	"Sets the position and transparency of the on-screen pad.", "", "",
	"Returns all settings to their defaults.", "", "",
	"Turns vibration on or off.", "", "",
};


//オプション
// Rows start at y 170 (OptGyoSta4) every 84 dots, 70 high, their texts 23 dots down; a volume
// gauge (42 high) sits 14 dots down its row (OptGyoSta3, gameSystem_menu_load_draw_option.cs).
public	static readonly	int		OptGyo2 = 84;//オプションの１行の大きさ
/// <summary>
/// Text y for the two volume rows (items 1 and 2), which step by OptGyo instead of OptGyo2.
/// </summary>
public	static readonly	int		OptGyoSta1 = 193;//オプション文字　縦位置
/// <summary>
/// Text y for every other row, stepped by OptGyo2.
/// </summary>
public	static readonly	int		OptGyoSta2 = 193;//オプション文字　縦位置
/// <summary>
/// Top of the selection bar, the value window and the touch area of each row.
/// </summary>
public	static readonly	int		OptGyoSta4 = 170;//オプション黒い部分の縦位置の補正

/// <summary>
/// Holds one label array per item, indexed by arridx; the stored setting picks the label. Entries 1
/// and 2 (the volume items) are null because rows 1 and 2 draw a gauge instead of a label.
/// </summary>
public	static string[][]		opt_dat_str = {//オプション[日]el値の文字配列ポインタ
	new string[] { "実行" }, null, null, new string[] { "ＯＮ", "ＯＦＦ" }, new string[] { "遅い", "普通", "瞬間" },
	new string[] { "ＯＦＦ", "ＯＮ" }, new string[] { "ＯＦＦ", "ＯＮ" }, new string[] { "半透明", "不透明" },
	new string[] { "タッチ（経路）", "タッチ（直進）", "パッド", "パッド（大）" }, new string[] { "なし", "周辺", "全体" },
	new string[] { "非表示", "表示" }, new string[] { "ＥＡＳＹ", "ＮＯＲＭＡＬ", "ＨＡＲＤ", "ＫＩＬＬ" }, new string[] { "ＯＦＦ", "ＯＮ" },
	new string[] { "設定" }, new string[] { "実行" }, new string[] { "ＯＦＦ", "ＯＮ" },
};
/// <summary>
/// Has the same shape as opt_dat_str; each stored value must stay inside its inner array.
/// </summary>
public	static string[][]		e_opt_dat_str = {//オプション[英]el値の文字配列ポインタ
	new string[] { "Run" }, null, null, new string[] { "ON", "OFF" }, new string[] { "Slow", "Normal", "Instant" },
	new string[] { "OFF", "ON" }, new string[] { "OFF", "ON" }, new string[] { "Translucent", "Opaque" },
	new string[] { "Tap (route)", "Tap (direct)", "Pad", "Large pad" }, new string[] { "Off", "Nearby", "Whole map" },
	new string[] { "Hide", "Show" }, new string[] { "Easy", "Normal", "Hard", "Expert" }, new string[] { "OFF", "ON" },
	new string[] { "Set" }, new string[] { "Run" }, new string[] { "OFF", "ON" },
};

//------------------------
// オプション
//------------------------
//表示
void	menu_option_draw(GameLib	app)
{
int	i,j,k,m,n,r,t,u;
int	key_x,key_w;
string	noysi13;
string	ver_wk;
int	cam_flg=1;
int	pos_x=0;
int	pos_y=0;

int	menu_cnt,ye_din;
int	pos_din=1;

// Treated as the item count: (omx+OptDispMax-1)/OptDispMax rounds up to pages, so for example 16
// items with OptDispMax 6 give (16+5)/6 = 3 pages.
int	omx=get19();

//選択
k=app.selOptSta;

// While a flick jump is pending, the page indicator shows the target page and gets no slide
// offset.
if(app.menu_flick_jump_idx>=0)
{
	page_window_draw(	app,
						480,127,
						KEY_DIR_14,KEY_DIR_22,
						(omx+(OptDispMax-1))/OptDispMax,app.menu_flick_jump_idx/OptDispMax,
						0,
						32*30);
}
else
{
	page_window_draw(	app,
						480,127,
						KEY_DIR_14,KEY_DIR_22,
						(omx+(OptDispMax-1))/OptDispMax,app.selOptSta/OptDispMax,
						app.menu_pos_add_x,
						32*30);

}

//説明文
window_draw(app,6,8,948,104,KEY_DIR_2,0,100);
m=8;
__setColor(app,0x0ffffff);
setShadowColor(app,0);
if(app.menu_pos_add_x==0)
{
	// Item 11 cannot be changed from the title, so there its description is replaced by a notice.
	if(getSelOpt(app.selOpt)==11)
	{
		if(app.title_jump!=0)
		{
			if(japan)
			{
				drawString_sub(app,"タイトルでは変更できません。",480,m+getPosYLineStrings(font_size,KEY_DIR_16,1,104),9);
			}
			else
			{
				drawString_sub(app,"Cannot change from title screen.",480,m+getPosYLineStrings(font_size,KEY_DIR_16,1,104),9);
			}
		}
		else
		{
			string[]	str=(!japan)?e_opt_setumei_tbl:opt_setumei_tbl;
			int	off=3;
			// o points at the first of the item's three description lines; the line count from
			// getLineStrings sets the start y so the text is centred in the 104-high box.
			int	o=opt_dat_idx[getSelOpt(app.selOpt)]*off;
			int	line;
			line=getLineStrings(str,o,off);
			r=m+getPosYLineStrings(font_size,KEY_DIR_16,line,104);
			for(i=0;i<off;++i)
			{
				drawString_sub(app,str[o+i],480,r+i*KEY_DIR_16,9);
			}
		}
	}
	else
	{
		string[]	str=(!japan)?e_opt_setumei_tbl:opt_setumei_tbl;
		int	off=3;
		int	o=opt_dat_idx[getSelOpt(app.selOpt)]*off;
		int	line;
		line=getLineStrings(str,o,off);
		r=m+getPosYLineStrings(font_size,KEY_DIR_16,line,104);

		for(i=0;i<off;++i)
		{
			drawString_sub(app,str[o+i],480,r+i*KEY_DIR_16,9);
		} 
	}
}

// Re-requests the BGM held in app.bk_bgm on every frame of this page.
int	bgm_wk=app.bk_bgm;
bgm_req(app, bgm_wk);

//ドラック領域と画面を動かすコードは最後に設定することで、フリック編コードから影響をなくす。
drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);

// A nonzero slide offset adds a second pass for the neighbouring page. The 2D camera is
// re-initialised with the screen offsets and clipping is disabled, and both are restored after the
// loop.
if(app.menu_pos_add_x!=0)//ずらし処理があるかどうか
{
	cam_flg=2;//手前の枠描画用のカメラ

	//目の位置
	req_flush(1);
	g2d_req_init(layer_zoom[cam_layer], (float)(pos_x+screen_ofx), (float)(pos_y-screen_ofy), 960f, 640f, 480f, 320f);

	clip_enable_flg=false;
	pos_x=pos_x-screen_ofx;
	pos_y=pos_y-screen_ofy;
}


//カメラ数
for(j=0;j<cam_flg;++j)
{
	int	x=pos_x+app.menu_pos_add_x;
	// A positive offset means the previous page comes in from the left. For example, with an
	// offset of 200, pass 1 uses k = selOptSta-OptDispMax and x = 200-960 = -760.
	if((j!=0) && (app.menu_pos_add_x>0))
	{
		pos_din=-1;
	}

	// On a flick jump the second pass draws the jump target page directly.
	if((app.menu_flick_jump_idx>=0) && (j>0))
	{
		k=app.menu_flick_jump_idx;
	}
	else
	{
		k+=OptDispMax*j*pos_din;
	}

	x+=(960*(j*pos_din));

	ye_din=pos_y;

	// The page starting at slot 0 shows one row fewer than OptDispMax.
	menu_cnt=OptDispMax;
	if(k==0)
	{
		menu_cnt=OptDispMax-1;
	}

	r=get19();
	int	dispOpt=OptDispMax;
	// n is the start of the last page. With 16 items and 6 per page, n=12, so a page starting at
	// 12 or later shows 16%6 = 4 rows. With 18 items, n equals r and steps back to 12, and the
	// full row count is kept.
	n=(r/dispOpt)*dispOpt;

	if(n==r)
	{
		n-=dispOpt;
	}
	else if(k>=n)
	{
		menu_cnt=(r%dispOpt);
	}

	for(i=0;i<menu_cnt;++i)
	{
		// u is the item id shown in this slot; arridx selects its entry in the text and value
		// tables.
		u=getSelOpt(k+i);
		int	arridx=opt_dat_idx[(int)(u)];

		t=3;
		if(getSelOpt(app.selOpt)==u)
		{
			if(app.selGrp!=0 || app.title_jump!=0)
			{
				t=0;
			}
		}

		// Items 0 to 3 are pushed down half a row; the offset goes into their bars, touch areas,
		// text and gauges alike.
		int	line_add=0;
		//ゲームサウンド位置用
		if(u>=0 && u<=3)
		{
			line_add=OptGyo/2;
		}

		// m and r are window_draw style flags; m gains 0x4000 on the selected row to draw it
		// highlighted.
		m=1;
		r=1;
		// Touch areas and the selection bar are set only when no slide is in progress, and touch
		// areas only while no submenu is open.
		if(app.menu_pos_add_x==0)
		{
			if(app.selSubMnu==0)
			{
				if(u==1)
				{
					if(getSelOpt(app.selOpt)==u)
					{
						// The volume rows get analog-drag areas; the selected one narrows to the
						// gauge span x 309 to 913, and the others cover the full width.
						sys_key_req(KEY_DIR_ANA_ALL2,309,getOptGyoSta3()+line_add,604,KEY_DIR_28,1,2);
					}
					else
					{
						sys_key_req(KEY_DIR_ANA_ALL2,0,getOptGyoSta3()+line_add,960,KEY_DIR_28,1,2);
					}
				}
				else if(u==2)
				{
					if(getSelOpt(app.selOpt)==u)
					{
						// The second volume row lies one OptGyo below the first.
						sys_key_req(KEY_DIR_ANA_ALL3,309,getOptGyoSta3()+OptGyo+line_add,604,KEY_DIR_28,1,2);
					}
					else
					{
						sys_key_req(KEY_DIR_ANA_ALL3,0,getOptGyoSta3()+OptGyo+line_add,960,KEY_DIR_28,1,2);
					}
				}
				else
				{
					// Other rows use key id KEY_DIR_2 plus the slot; on the selected row the area
					// shrinks to the value window at x 443, width 420.
					key_x=0;
					key_w=960;
					if(getSelOpt(app.selOpt)==u)
					{
						key_x=443;
						key_w=420;
					}
					sys_key_req(KEY_DIR_2+i,key_x,OptGyoSta4+i*OptGyo2+line_add,key_w,70,1,2);
				}
			}

			if(getSelOpt(app.selOpt)==u)
			{
				// The bar colour scales (255,128,128) by t percent with alpha 0x7f. For example,
				// t=100 gives 0x7f8080ff and t=50 gives 0x7f40407f. With no submenu open, t comes
				// from icade_col_par_get.
				m|=0x4000;
				t=100;
				if(app.selSubMnu==0)
				{
					t=icade_col_par_get(0);
				}
				// Rows 0 to 2 step by OptGyo; the rest step by OptGyo2.
				if(u>=0 && u<=2)
				{
					//選択範囲
					fillRectRGB(	(x+4),(ye_din+OptGyoSta4+i*OptGyo+line_add),
									(960 - 4 - 4),70,
									((255*t/100)&0xff)+(((128*t/100)&0xff)<<8)+(((128*t/100)&0xff)<<16)+0x7f000000,0,
									1
								);
				}
				else
				{
					//選択範囲
					fillRectRGB(	(x+4),(ye_din+OptGyoSta4+i*OptGyo2+line_add),
									(960 - 4 - 4),70,
									((255*t/100)&0xff)+(((128*t/100)&0xff)<<8)+(((128*t/100)&0xff)<<16)+0x7f000000,0,
									1
								);
				}
			}
		}

		__setColor(app,0x0ffffff);
		setShadowColor(app,0);
		t=100;
		// Item 11 is greyed out and its window drawn at 50 during battle or from the title.
		if(u==11)
		{
			if(app.btl_jump!=0 || app.title_jump!=0)
			{
				__setColor(app,0x949494);
				t=50;
			}
		}
		// Volume rows have no value window; only the name is drawn, and a gauge follows.
		if((u>=1) && (u<=2))
		{
			if(japan)
			{
				drawString_sub(app,opt_idx_str[(int)(arridx)],x+(50+55),ye_din+(OptGyoSta1+(OptGyo*i))+line_add,8);
			}
			else
			{
				drawString_sub(app,e_opt_idx_str[(int)(arridx)],x+(50+55),ye_din+(OptGyoSta1+(OptGyo*i))+line_add,8);
			}
		}
		else
		{
			window_draw(app,x+443,ye_din+OptGyoSta4+i*OptGyo2+line_add,420,70,m,r,t);

			if(japan)
			{
				drawString_sub(app,opt_idx_str[(int)(arridx)],x+(50+55),ye_din+(OptGyoSta2+(OptGyo2*i))+line_add,8);
			}
			else
			{
				drawString_sub(app,e_opt_idx_str[(int)(arridx)],x+(50+55),ye_din+(OptGyoSta2+(OptGyo2*i))+line_add,8);
			}
		}

		m=9;
		setShadowColor(app,0);
		// The value turns yellow only on the selected row while focus is on the list.
		if(getSelOpt(app.selOpt)==u)
		{
			if(app.selGrp!=0 || app.title_jump!=0)
			{
				//ここイエロー
				__setColor(app,0x0ffff00);
			}
		}
		else
		{
			__setColor(app,0x0ffffff);
		}
		if(u==11)
		{
			if(app.btl_jump!=0 || app.title_jump!=0)
			{
				__setColor(app,0x949494);
			}
		}

		//ここからオプション側
		if(u<1 || u>2)
		{
			// The value label goes at x 653, KEY_DIR_9 below the row top.
			r=653;
			t=OptGyoSta4+KEY_DIR_9+(OptGyo2*i)+line_add;

			n=0;
			// A negative sys_sav_tbl entry means the item has no stored value, so label 0 is
			// shown.
			if(sys_sav_tbl[(int)(arridx)]>=0)
			{
				n=app.sys_save[(int)(sys_sav_tbl[(int)(arridx)])];
			}

			if(	u==11 && 
				(app.btl_jump!=0 || app.title_jump!=0))
			{
				// A locked item 11 shows a dash placeholder instead of its value.
				drawString_sub(app,"－－－",x+r,ye_din+t,m);			
			}
			else
			{
				if(japan)
				{
					drawString_sub(app,opt_dat_str[(int)(arridx)][n],x+r,ye_din+t,m);
				}
				else
				{
					drawString_sub(app,e_opt_dat_str[(int)(arridx)][n],x+r,ye_din+t,m);
				}
			}
		}

		//音量ゲージ
		if(u==1)
		{
			// The gauges read sys_save[2] and sys_save[26] on a 0 to 100 scale.
			vol_gage_draw(	app,
							(int)(app.sys_save[2]),
							100,(x+359),
							ye_din+getOptGyoSta3()+line_add,504);
		}
		if(u==2)
		{
			vol_gage_draw(	app,
							(int)(app.sys_save[26]),
							100,(x+359),
							ye_din+getOptGyoSta3()+OptGyo+line_add,504);
		}
	}
}

// Restores the default camera and clipping after the two-pass slide draw.
if(app.menu_pos_add_x!=0)
{
	req_flush(1);
	g2d_req_init(layer_zoom[cam_layer]);
	clip_enable_flg=true;
}

//上の矢印
draw_ptn_sub2(app,	265,10-app.sysTim/4%4,288,100,100,0,70,100,0,0, 0,0,0,0);
// These are the touch areas that scroll pages up and down.
sys_key_req(KEY_DIR_SC_UP,10,290,KEY_DIR_ANA_ALL,(int)60,1,2);

//下の矢印
draw_ptn_sub2(app,	266,900+app.sysTim/4%4,288,100,100,0,70,100,0,0, 0,0,0,0);
sys_key_req(KEY_DIR_SC_DN,895,290,KEY_DIR_ANA_ALL,(int)60,1,2);

__setColor(app,0x0ffffff);
setShadowColor(app,0);

noysi13=string.Empty;
// A one-letter suffix is appended to the version text when shared_data.crack_flg is nonzero.
if(shared_data.crack_flg!=0)
{
	noysi13+="a";
}

m=KEY_DIR_26;
r=605;
n=10;
// A nonzero app.selEqu swaps the version text for a fixed build label.
if(app.selEqu==0)
{
	ver_wk=ver_str+noysi13;
}
else
{
	ver_wk="Build:2018/07/03 19:29";
}

drawString_sub(app,ver_wk,m,r,8);
// The touch area around the version text is padded by n=10 on every side.
sys_key_req(KEY_DIR_11,(m-n),(r-n),get_str_width(ver_wk)+n*2,font_size+n*2,1,2);

// Submenu 1 dims the screen and asks for confirmation. Item 0 uses prompt 8 and the others prompt
// 9. (selAsk+1)&1 swaps the cursor, so 0 shows as 1 and 1 as 0.
if(app.selSubMnu!=0)//サブメニュー
{
	if(app.selSubMnu==1)
	{
		//画面全体を暗くする
		fillRectRGB(0,0,960,640, 0x7f000000, 0, 1);

		if(japan)
		{
			if(getSelOpt(app.selOpt)==0)
			{
				sel_window_draw(app,8,205,menu_sel_str_tbl[8],menu_sel_ans_str_tbl[8],2,(app.selAsk+1)&1,KEY_DIR_1,1);
			}
			else
			{
				sel_window_draw(app,8,205,menu_sel_str_tbl[9],menu_sel_ans_str_tbl[9],2,(app.selAsk+1)&1,KEY_DIR_1,1);
			}
		}
		else
		{
			if(getSelOpt(app.selOpt)==0)
			{
				sel_window_draw(app,8,205,e_menu_sel_str_tbl[8],e_menu_sel_ans_str_tbl[8],2,(app.selAsk+1)&1,KEY_DIR_1,1);
			}
			else
			{
				sel_window_draw(app,8,205,e_menu_sel_str_tbl[9],e_menu_sel_ans_str_tbl[9],2,(app.selAsk+1)&1,KEY_DIR_1,1);
			}
		}
	}
}
}


// メニューオプション終了
void	menu_option_ret(GameLib	app)
{
	// With no submenu open, leaving saves the settings, applies vibration and text speed, copies
	// sys_save[25] into scr_flg[140], returns to main menu 7 and pops this menu. Otherwise only
	// the submenu closes.
	if(app.selSubMnu==0)//終了確認表示中
	{
		data_idx_save(app,app.sys_save,0,0,320);
		requestNotifySaveNow(app,false,true,true);
		vib_time_set(app, 99);
		txt_spd_chg(app);

		app.scr_flg[140] = app.sys_save[25];
		app.chrMakChk = true;

		app.selMnu=7;//メインメニュー番号へ
		sel_ctrl_sub_init(app,2,app.selSys,7,4,1);//メインメニューの初期化
		app.sub_cock_draw_cancel_flg=0;
		app.selGrp=0;
		app.selOpt=0;
		app.genCnt = 0;
		app.selEqu = 0;

		kill_menu();
	}
	else
	{
		app.selSubMnu=0;
	}
}



//------------------------
// 操作配置変更
//------------------------
//初期化
void	menu_setting_init(GameLib	app)
{
	// selEqu/genCnt hold the pad offset from the base (44,340), loaded from key_disp_ofs[0].
	// selAsk picks confirm, redo, pad opacity or other opacity (0 to 3). selItm nonzero means
	// key-move mode, and selUse is the move acceleration.
	app.selAsk=0;
	app.genFlg=0;
	app.selEqu=(int)(shared_data.key_disp_ofs[0].ofsX);
	app.genCnt=(int)(shared_data.key_disp_ofs[0].ofsY);
	app.selItm=0;
	app.selUse=0;
	if(app.title_jump!=0)
	{
		//タイトルのみの表示変更処理
		app.sub_menu_flg=1;
	}
	else
	{
		add_menu(new Delegate(menu_setting_ctrl), new Delegate(menu_setting_draw), new Delegate(menu_setting_ret));
	}
}
//処理
void	menu_setting_ctrl(GameLib	app)
{
	int	a,b,c;

	// Set when a touch should activate a button at once, as if select were pressed.
	int	width_amp=0;
	// Base pad position, shared with menu_setting_draw; selEqu/genCnt are offsets from it.
	int	x_aj=44;
	int	y_aj=340;


	if(app.menu_act_time==0)
	{
		if(app.title_menu_end_flg==0)
		{
			if(app.selGrp!=0 || app.title_jump!=0)
			{
				// Touch triggers (bits 0x3c000) count only when none of the 0x4c9 keys is held;
				// get_sc_key_idx turns them into a button index.
				if((app.joyCnt & 0x4c9L) == 0L 
					&& (app.joyTrg & 0x3c000L) != 0L)
				{
					a=get_sc_key_idx((long)(app.joyTrg & 0x3c000L));
					if(a!=app.selAsk)
					{
						app.selAsk=a;
						// In touch_mode 0 a first tap only moves the cursor; otherwise, or when
						// the button is already selected, it activates.
						if(touch_mode==0)
						{
							snd_req_sub(app,((sbyte)(KEY_DIR_9)),1);
						}
						else
						{
							width_amp=1;
						}
					}
					else
					{
						width_amp=1;
					}
				}
//操作配置入力
				if(((app.joy&_KEY_DIR_ANA_ALL2) != 0L)
					|| (app.selItm!=0 && (app.joy&DEF_KEY_MOVE)!=0L)
					)
				{
					b=get_sys_image_size(2,0);
					c=get_sys_image_size(2,1);
					// The enlarged pad is scaled by KEY_ALL_WORK_IDX percent, so the clamps below
					// use its real size.
					if(app.sys_save[28]==3 || app.sys_save[42]==1)
					{
						//サイズ変更
						b=((b*KEY_ALL_WORK_IDX)/100);
						c=((c*KEY_ALL_WORK_IDX)/100);
					}
					//
					if((app.joy&_KEY_DIR_ANA_ALL2)!=0L)
					{
						// Centres the pad on the touch point: touch minus half the size minus the
						// base, with twice screen_ofy also removed.
						app.selEqu  =(int)(shared_data.analog_gage_x_w[1] - (b/2)-x_aj);
						app.genCnt =(int)(shared_data.analog_gage_y_w[1] - (c/2)-y_aj-screen_ofy*2);
					}
					else
					{
						//上
						if(((app.joy & 0x01L) != 0x00L))
						{
							// The step starts at 10 and grows by 1 each frame a key is held, up to
							// 20; selUse is shared by all four directions.
							app.genCnt-=(10+app.selUse);
							app.selUse+=1;
							if(app.selUse>10)
							{
								app.selUse=10;
							}
						}
						//下
						if(((app.joy & 0x08L) != 0x00L))
						{
							app.genCnt+=(10+app.selUse);
							app.selUse+=1;
							if(app.selUse>10)
							{
								app.selUse=10;
							}
						}
						//左
						if(((app.joy & 0x80L) != 0x00L))
						{
							app.selEqu-=(10+app.selUse);
							app.selUse+=1;
							if(app.selUse>10)
							{
								app.selUse=10;
							}
						}
						//右
						if(((app.joy & 0x40L) != 0x00L))
						{
							app.selEqu+=(10+app.selUse);
							app.selUse+=1;
							if(app.selUse>10)
							{
								app.selUse=10;
							}
						}
					}

					//左右制限
					if((x_aj+app.selEqu)<KEY_DIR_16)
					app.selEqu = KEY_DIR_16-x_aj;
					else if((x_aj+app.selEqu+b)>470)
					app.selEqu = 470-x_aj-b;

					//上下制限
					if((y_aj+app.genCnt)<170)
					{
						app.genCnt = 170-y_aj;
					}
					else if((y_aj+app.genCnt+c)>610)
					{
						app.genCnt = 610-y_aj-c;
					}

				}
				else if(app.selItm==0 || width_amp==1)
				{
					//決定
					if((app.joyTrg & _KEY_DIR_SELECT) != 0L || width_amp==1)
					{
						snd_req_sub(app,((sbyte)(KEY_DIR_10)),((int)1));

						// Confirm: in game it sets genFlg so menu_setting_ret saves the position;
						// at the title it saves here and closes the screen.
						if(app.selAsk==0)
						{
							app.genFlg=1;

							if(app.title_jump!=0)
							{
								app.genFlg=0;
								app.sub_menu_flg=0;
								app.selItm=0;
								app.selUse=0;
								key_pos_chg(app.selEqu,app.genCnt);
								key_pos_save(app,app.selEqu,app.genCnt);
								data_idx_save(app,app.sys_save,0,0,320);
							}
							else
							{
								app.selItm=0;
								app.selUse=0;
								menu_setting_ret(app);
							}
						}
						else if(app.selAsk==1)
						{
							// Redo resets the offset and both opacities to 100; an enlarged pad
							// gets a y offset that puts its bottom edge at 610.
							app.selEqu = 0;
							app.genCnt = 0;
							app.sys_save[44]=100;
							app.sys_save[141]=100;

							if(app.sys_save[28]==3 || app.sys_save[42]==1)
							{
								app.genCnt = 610-(340+get_sys_image_size(2,1)*KEY_ALL_WORK_IDX/100);
							}
						}
						else if(app.selAsk==2)
						{
							// Opacity cycles 10, 20 … 100, then back to 10, and is saved right
							// away.
							app.sys_save[44]+=10;
							if(app.sys_save[44]>100)
						   	{
								app.sys_save[44]=10;
							}
							data_idx_save(app,app.sys_save,0,0,320);
						}
						else
						{
							app.sys_save[141]+=10;
							if(app.sys_save[141]>100)
						   	{
								app.sys_save[141]=10;
							}
							data_idx_save(app,app.sys_save,0,0,320);
						}
					}
					else if((app.joyCnt & 0x80L) != 0L)
					{
						// Left enters key-move mode; up and down cycle selAsk through 0 to 3 with
						// wraparound.
						snd_req_sub(app,((sbyte)(KEY_DIR_9)),1);
						app.selItm=1;
					}
					else if((app.joyCnt & 0x09L) != 0L)
					{
						snd_req_sub(app,((sbyte)(KEY_DIR_9)),1);
						if((app.joyCnt & 0x08L) != 0L)
						{
							app.selAsk++;
							if(app.selAsk>3)
							{
								app.selAsk=0;
							}
						}
						else
						{
							app.selAsk--;
							if(app.selAsk<0)
							{
								app.selAsk=3;
							}
						}
					}
				}
				else
				{
					//操作中に指を離したら加速をリセット
					if((app.joy&DEF_KEY_MOVE)==0L)
					{
						// Releasing the direction keys in move mode resets the acceleration.
						app.selUse=0;
					}
				}
			}
		}
	}
	// Title only: when the title menu ends, the pad screen is cleared and control passes to
	// menu_option_ctrl. SOFT1 first leaves move mode, then closes the screen without saving.
	if(app.title_jump!=0 && app.menu_act_time==0)
	{
		if(app.title_menu_end_flg!=0)
		{
			app.sub_menu_flg=0;
			app.genFlg=0;
			app.genCnt=0;
			menu_option_ctrl(app);
		}
		else if((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
		{
			snd_req_sub(app,((sbyte)(KEY_DIR_10)),((int)1));
			if(app.selItm!=0)
			{
				app.selItm=0;
			}
			else
			{
				app.genFlg=0;
				app.genCnt=0;
				app.selEqu=0;
				app.sub_menu_flg=0;
			}
		}
	}
}
//表示
void	menu_setting_draw(GameLib	app)
{
	string[]	btn_str=new string[]{"決\u3000定","やりなおし"};
	string[]	e_btn_str=new string[]{"Confirm","Redo"};

int	j,k,n,r,ao;

	window_draw(app,6,8,948,74,KEY_DIR_2,0,100);

	//配置可能エリア
	fillRectRGB(
		(KEY_DIR_16 - disp_size_ofs),
		(170 + screen_ofy),
		440,
		440,
		unchecked((int)0xccff22ff),0,1);

int	x_aj=44;
int	y_sta=340;

	// Uses the same base as the control code, adjusted by disp_size_ofs and screen_ofy for
	// drawing.
	int	a=x_aj+app.selEqu-disp_size_ofs;
	int	b=y_sta+app.genCnt+screen_ofy;

	int	c=100;	//パッドの倍率
	if(app.sys_save[28]==3 || app.sys_save[42]==1)
	{
		c=(c*KEY_ALL_WORK_IDX)/100;
	}

	// The pad is drawn at scale c with opacity sys_save[44]; the sample button below uses
	// sys_save[141].
	SprReqSub(shared_data.sys_tex_font[2],a,b,
		-1,-1,-1,-1,0,0,c,c,0,
		-1,0,app.sys_save[44],100);
	// The whole area is registered as the drag input that menu_setting_ctrl tests with
	// _KEY_DIR_ANA_ALL2.
	sys_key_req(KEY_DIR_ANA_ALL2,KEY_DIR_16-disp_size_ofs,170+screen_ofy,440,440,1,2);

	draw_ptn_sub2(app,87,44,92,100,100,0,app.sys_save[141],100,0,0,0,0,0,0);

	__setColor(app,0x0ffffff);
	setShadowColor(app,0);
	if(japan)
	{
		drawString_sub(app,"操作パッド、ボタンの透明度設定",710,116,9);
		drawString_sub(app,"その他のボタンの透明度設定",710,232,9);
	}
	else
	{
		drawString_sub(app,"Gamepad transparency",710,116,9);
		drawString_sub(app,"Other button transparency",710,232,9);
	}

	k=1;
	ao=1;
	__setColor(app,0x0ffffff);
	// Highlights need sys_save[31] nonzero and no move mode; selAsk 2 and 3 are the opacity
	// buttons.
	if(app.selAsk==2 && app.sys_save[31]!=0 && app.selItm==0){
	k|=0x4000;
	__setColor(app,0x0ffff00);
	}
	draw_win_cur_area(app,614,151,208,70,k,ao,100,0x10L);

	drawString_sub(app,""+get_str_large_num(app,app.sys_save[44],1)+"%",718,174,9);

	k=1;
	__setColor(app,0x0ffffff);
	if(app.selAsk==3 && app.sys_save[31]!=0 && app.selItm==0){
	k|=0x4000;
	__setColor(app,0x0ffff00);
	}
	draw_win_cur_area(app,614,268,208,70,k,ao,100,0x11L);

	drawString_sub(app,""+get_str_large_num(app,app.sys_save[141],1)+"%",718,290,9);

	__setColor(app,0x0ffffff);
	if(japan)
	{
		drawString_sub(app,"画面左下の操作パッドをお好みの位置へタップ、もしくはドラッグしてください。",480,16,9);
		drawString_sub(app,"左の四角いエリア内であればどこでも自由に配置できます。",480,46,9);
	}
	else
	{
		drawString_sub(app,"This can be adjusted as needed by simply tapping or dragging",480,16,9);
		drawString_sub(app,"anywhere in the specified area on the left.",480,46,9);
	}

	// Confirm (j=0) and redo (j=1) sit at y 367 and 467 and match selAsk 0 and 1.
	for(j=0;j<2;++j)
	{
		r=564;
		n=343+j*100+24;

		k=1;
		ao=1;
		__setColor(app,0x0ffffff);
		if(j==app.selAsk && app.sys_save[31]!=0 && app.selItm==0)
		{
			k|=0x4000;
			__setColor(app,0x0ffff00);
		}
		draw_win_cur_area(app,r,n,310,70,k,ao,100,14L+j);
		if(japan)
		{
			drawString_sub(app,btn_str[j],r+155,n+KEY_DIR_9,9);
		}
		else
		{
			drawString_sub(app,e_btn_str[j],r+155,n+KEY_DIR_9,9);
		}
	}
}//menu_setting_draw

//操作配置変更
void	menu_setting_ret(GameLib	app)
{
	// The first back press only leaves move mode; the second applies the position if confirm set
	// genFlg, then clears the offset and pops the menu.
	if(app.selItm!=0)
	{
		app.selItm=0;
	}
	else
	{
		if(app.genFlg!=0)
		{
			key_pos_chg(app.selEqu,app.genCnt);
			key_pos_save(app,app.selEqu,app.genCnt);
		}
		app.genFlg=0;
		app.genCnt=0;
		app.selEqu=0;

		kill_menu();
	}
}

//------------------------
// 操作説明
//------------------------
//初期化
void	menu_help_init(GameLib	app)
{
	// Resets the help page indices, sets selGrp 3 and requests a resource unload. In game it
	// pushes the help menu; from the title it sets sftKeyChg2 31 and gamPha 18 instead.
	app.sftKeyChg=3;
	app.sftKeyChg2=0;
	app.help_idx=app.help_sub_idx=0;
	app.help_idx_sta=0;
	app.selGrp=3;

	GSYS.res_unload_req_flg=1;

	if(app.title_jump ==0)
	{
		add_menu(new Delegate(menu_help_ctrl), new Delegate(menu_help_draw), new Delegate(menu_help_ret));
		app.sub_cock_draw_cancel_flg =1;
	}
	else
	{
		app.sftKeyChg2 =31;
		app.gamPha=18;
	}
	sel_ctrl_sub_init(app,2,app.help_sub_idx,10,2,1);
	app.sys_menu_pha =0;
	app.help_idx_ana_y=-1;
	app.help_idx_ana_spd =0;
	app.genCnt =0;
}
}
