using UnityEngine;

// Data tables and work arrays the files use and nobody declares. Each is declared once with the
// type its uses need; the contents are left to the data (unfilled) except where noted.
public partial class gameSystem
{
	//----------------------------------------------------------------------------------------
	// Boot / title
	//----------------------------------------------------------------------------------------

	/// <summary>
	/// Loader rows, one per get_res_mode (1 boot, 2 map), walked one step per frame and ended by
	/// 4 (gameSystemSrc.cs:156-247). Plainest working rows: row 1 enters at step 1, whose blocks
	/// 1, 2, 3 (font and system images) and 7 consume the next entries, then ends; row 2 starts
	/// the map load at 11 and holds on 8 while the coroutine is in phase 1.
	/// </summary>
	private int[][] get_res_mode_tbl = new int[][] {
		new int[] { 1, 2, 3, 7, 4 },
		new int[] { 11, 8, 4 },
	};

	/// <summary>
	/// Soft key labels by number (sftKeyChg / sftKeyChg2); _setSoftLabel searches the first
	/// KEY_DIR_28 entries (gameSystem_effect_req_sound.cs:882). Read every frame once a label changes, title included.
	/// The labels themselves are data: entries left null (no label) until they are known.
	/// Entry 3 is the label every sub-menu sets (menu_save_init, menu_load_init...): "戻る", the
	/// label key_ctrl (gameSystem_key_ctrl_drag_area.cs) reads as back, so the back key returns from the sub-menu.
	/// Entry 5 is the map escape key's label (sftKeyChg2 5 while scr_hensu[20] >= 90 and [184] >= 10):
	/// the field draws the escape button for it (gameSystem_mem_init_cock_waku.cs c_menu_return[1] == 5). Entry 41
	/// (KEY_DIR_27) is the message log key's label while a message shows (gameSystem_scr_go_interpreter.cs): its button.
	/// Entries 4 and 9 are the other two labels key_ctrl knows on the first key, "やめる" (back,
	/// as 戻る) and "終了" (end): the screens that set them (the gem shop's waits, the save and
	/// load screens) draw the back key for them too (gameSystem_mem_init_cock_waku.cs c_menu_return[0] 4 and 9).
	/// </summary>
	private string[] sftKeyTbl = {
		null, null, null, "戻る", "やめる", "脱出", null,		// 0-6
		null, null, "終了", null, null, null, null,		// 7-13
		null, null, null, null, null, null, null,		// 14-20
		null, null, null, null, null, null, null,		// 21-27
		null, null, null, null, null, null, null,		// 28-34
		null, null, null, null, null, null, "履歴",		// 35-41
	};

	// Phase 4 (logo) is never entered, so these are read nowhere at run time.
	private short[] logo_pha_chg;		// next gamPha per logo step
	private int[] logo_cnt_tim;			// logo_cnt at which the models load

	// Pattern tables (image_ptn_set_name_png ptnTbl).
	// Cut tables: u, v, w, h and an unused attribute per pattern. The art is blank placeholders,
	// so the rectangles only have to be the sizes the code lays out with.
	// set_000, slot 1, pattern 554: the title logo, revealed in 10-dot slices (draw_title).
	private short[] title_new_ptn = { 0, 0, 400, 120, 0 };
	// set_007, slot 9, pattern 559: the cloud drifting over the title.
	private short[] kumo03_ptn = { 0, 0, 200, 80, 0 };
	// set_025, slot KEY_DIR_19, patterns 515-532: the window frame pieces as window_draw3 lays them
	// out: set 2 (515-522) and set 1 (524-531) are top-left, top, top-right, left, right,
	// bottom-left, bottom, bottom-right (28-dot corners, 4-dot edges), 523 and 532 the 52-dot
	// backgrounds.
	private short[] sys08_ptn = {
		0, 0, 28, 28, 0,  28, 0, 4, 28, 0,  32, 0, 28, 28, 0,  0, 28, 28, 4, 0,  32, 28, 28, 4, 0,
		0, 32, 28, 28, 0,  28, 32, 4, 28, 0,  32, 32, 28, 28, 0,  64, 0, 52, 52, 0,
		0, 64, 28, 28, 0,  28, 64, 4, 28, 0,  32, 64, 28, 28, 0,  0, 92, 28, 4, 0,  32, 92, 28, 4, 0,
		0, 96, 28, 28, 0,  28, 96, 4, 28, 0,  32, 96, 28, 28, 0,  64, 64, 52, 52, 0,
	};
	private short[] st_bup00_ptn;		// set1_012, patterns from 560
	private short[] st_bup01_ptn;		// set1_013, patterns from 584
	private short[] st_bup02_ptn;		// set1_014, patterns from 608
	private short[] st_bup03_ptn;		// set1_015, patterns from 632
	private short[] st_bup05_ptn;		// set1_017, patterns from 680
	// Companion busts set1_(80 + n), patterns from 705 + 9 * slot (gameSystem_menu_ckpt_item_mbup.cs:391-548).
	private short[] st_mbup00_ptn;
	private short[] st_mbup01_ptn;
	private short[] st_mbup02_ptn;
	private short[] st_mbup03_ptn;
	private short[] st_mbup04_ptn;
	private short[] st_mbup05_ptn;
	private short[] st_mbup06_ptn;
	private short[] st_mbup07_ptn;
	private short[] st_mbup08_ptn;
	private short[] st_mbup09_ptn;
	private short[] st_mbup10_ptn;
	private short[] st_mbup11_ptn;
	private short[] st_mbup12_ptn;
	private short[] st_mbup13_ptn;
	private short[] st_mbup14_ptn;
	private short[] st_mbup15_ptn;
	private short[] st_mbup16_ptn;
	private short[] st_mbup17_ptn;
	private short[] st_mbup18_ptn;
	private short[] st_mbup19_ptn;
	private short[] st_mbup20_ptn;
	private short[] st_mbup21_ptn;
	private short[] st_mbup22_ptn;
	private short[] st_mbup23_ptn;
	private short[] st_mbup24_ptn;
	private short[] st_mbup25_ptn;
	private short[] st_mbup26_ptn;
	private short[] st_mbup27_ptn;
	private short[] st_mbup28_ptn;
	private short[] st_mbup29_ptn;
	private short[] st_mbup30_ptn;
	private short[] st_mbup31_ptn;
	private short[] st_mbup32_ptn;
	private short[] st_mbup33_ptn;
	private short[] st_mbup34_ptn;
	private short[] st_mbup35_ptn;
	private short[] st_mbup36_ptn;
	private short[] st_mbup37_ptn;
	// Battle backgrounds set_050..set_068 (btl_map_png_set, gameSystem_btl_chr_tween_req.cs:781).
	private short[] btbg00_ptn = { 0, 0, 960, 640, 0 };	// background 0 (village, field): one picture
	private short[] btbg01_ptn;
	private short[] btbg02_ptn;
	private short[] btbg03_ptn;
	private short[] btbg04_ptn;
	private short[] btbg05_ptn;
	private short[] btbg06_ptn;
	private short[] btbg07_ptn;
	private short[] btbg08_ptn;
	private short[] btbg09_ptn;
	private short[] btbg10_ptn;
	private short[] btbg11_ptn;
	private short[] btbg12_ptn;
	private short[] btbg13_ptn;
	private short[] btbg14_ptn;
	private short[] btbg15_ptn;
	private short[] btbg16_ptn;
	private short[] btbg17_ptn;
	private short[] btbg18_ptn;

	//----------------------------------------------------------------------------------------
	// Text (Japanese / English twins)
	//----------------------------------------------------------------------------------------

	private string[] shokai_msg_str;			// lines, gameSystemSrc.cs:450
	private string[] e_shokai_msg_str;
	// The ending's scrolling text, { colour index into col_tbl, text } per line (Src:1260). The
	// code reads one table in both languages, so it follows japan.
	private string[][] prologue2_str { get { return japan ? prologue2_str_ja : prologue2_str_en; } }
	// The story's own closing text is not in the code: one plain line.
	private static readonly string[][] prologue2_str_ja = {
		new string[] { "0", "ＴＨＥ　ＥＮＤ" },
	};
	private static readonly string[][] prologue2_str_en = {
		new string[] { "0", "THE END" },
	};
	private string[][] pre_response_tbl;		// [genFlg - 1][choice], gameSystem_cock_wrt_overlay.cs:259
	private string[][] e_pre_response_tbl;
	// Names of the weapon effects 1-32 (the option ids gatya_op_tbl rolls, by id - 1), which the
	// prize list's effect page shows (gameSystem_kakin_menu_draw.cs:521). The names are unknown: numbered.
	private string[] add_para_name = {
		"効果１", "効果２", "効果３", "効果４", "効果５", "効果６", "効果７", "効果８",
		"効果９", "効果１０", "効果１１", "効果１２", "効果１３", "効果１４", "効果１５", "効果１６",
		"効果１７", "効果１８", "効果１９", "効果２０", "効果２１", "効果２２", "効果２３", "効果２４",
		"効果２５", "効果２６", "効果２７", "効果２８", "効果２９", "効果３０", "効果３１", "効果３２",
	};
	private string[] e_add_para_name = {
		"Effect 1", "Effect 2", "Effect 3", "Effect 4", "Effect 5", "Effect 6", "Effect 7", "Effect 8",
		"Effect 9", "Effect 10", "Effect 11", "Effect 12", "Effect 13", "Effect 14", "Effect 15",
		"Effect 16", "Effect 17", "Effect 18", "Effect 19", "Effect 20", "Effect 21", "Effect 22",
		"Effect 23", "Effect 24", "Effect 25", "Effect 26", "Effect 27", "Effect 28", "Effect 29",
		"Effect 30", "Effect 31", "Effect 32",
	};
	// The gacha's rules page (gameSystem_kakin_menu_draw.cs, selItm 3), one line each 30 dots from y 76: gatya_help for the
	// weapon and ticket pages, gatya_ace_help for the page of category 1 (the ring pull).
	private string[] gatya_help = {
		"【武具練成のルール】",
		"ツボチケットかジェムを使って、武具を練成できます。",
		"１回の練成で、武具がひとつ手に入ります。",
		"まとめて練成すると、一度に何回も練成できます。",
		"プレミアムチケットを持っているときは、",
		"１回の練成にジェムの代わりにチケットを使います。",
		"練成の結果は、すぐにセーブされます。",
	};
	private string[] e_gatya_help = {
		"[Jar Breakers: Weapons]",
		"Use Tickets or Gems to win weapons.",
		"Each play gives one weapon.",
		"Several plays can be made at once.",
		"While you hold a Premium Ticket,",
		"a single play uses it instead of Gems.",
		"The results are saved at once.",
	};
	private string[] gatya_ace_help = {
		"【リング練成のルール】",
		"ジェムを使って、アイテムを練成できます。",
		"１回の練成で、アイテムがいくつか手に入ります。",
		"まとめて練成すると、一度に１１回練成できます。",
		"プレミアムチケットを持っているときは、",
		"１回の練成にジェムの代わりにチケットを使います。",
		"練成の結果は、すぐにセーブされます。",
	};
	private string[] e_gatya_ace_help = {
		"[Jar Breakers: Rings]",
		"Use Gems to win items.",
		"Each play gives a few items.",
		"Eleven plays can be made at once.",
		"While you hold a Premium Ticket,",
		"a single play uses it instead of Gems.",
		"The results are saved at once.",
	};
	// Rarity names by tier (the result label and the list pages, gameSystem_kakin_menu_draw.cs). Tiers 0-2 are rolled
	// (gatya_rare_tbl), one higher outside the ticket pull; the strength page reads 1-4.
	private string[] gatya_rare_str_tbl = { "★", "★★", "★★★", "★★★★", "★★★★★" };
	private string[] e_gatya_rare_str_tbl = { "★", "★★", "★★★", "★★★★", "★★★★★" };
	// What the shop keeper says on the shop's save screen (drawSaveChar, gameSystem_menu_sys_kakin_shop.cs:770); a tap on
	// the balloon shows the next line.
	private string[] fukidasiShopMessageTable = {
		"お買い物の結果は\nセーブで確定します。",
		"セーブする場所を\n選んでください。",
	};
	private string[] e_fukidasiShopMessageTable = {
		"Purchases are confirmed\nwhen you save.",
		"Choose where\nto save.",
	};
	// The notice before the billing service is asked (drawPointIn, gameSystem_menu_sys_kakin_shop.cs:842): 0 and 1 buy gems
	// (with and without advertising), 2 restores purchases not yet reflected. Yes asks it.
	private string[] shopPointInMessageTable = {
		"ジェムの購入ページへ移動します。\nジェムの購入は有料です。\nよろしいですか？",
		"ジェムの購入ページへ移動します。\nジェムの購入は有料です。\nよろしいですか？",
		"購入済みで未反映のジェムを\n確認するため、通信を行います。\nよろしいですか？",
	};
	private string[] e_shopPointInMessageTable = {
		"You will go to the Gem purchase page.\nGems are paid content.\nProceed?",
		"You will go to the Gem purchase page.\nGems are paid content.\nProceed?",
		"The store will be asked for Gems\nbought but not yet received.\nProceed?",
	};
	// Two lines per buddy (zukan_draw.cs:546), buddies 0 and 1.
	private string[] otomon_memo = { "ともに戦うエイユウ。", "", "ともに戦うエイユウ。", "" };
	private string[] e_otomon_memo = { "A buddy who fights beside you.", "", "A buddy who fights beside you.", "" };
	// The status screen's second page (gameSystem_menu_custom_end_stat.cs:811): per hero, three texts under the captions of
	// personal_data_idx, then height and weight. The code names none of them: numbered captions,
	// the values unknown.
	private string[,] personal_data = {
		{ "", "", "", "？？？", "？？？" }, { "", "", "", "？？？", "？？？" },
		{ "", "", "", "？？？", "？？？" }, { "", "", "", "？？？", "？？？" } };
	private string[,] e_personal_data = {
		{ "", "", "", "???", "???" }, { "", "", "", "???", "???" },
		{ "", "", "", "???", "???" }, { "", "", "", "???", "???" } };
	private string[] personal_data_idx = { "◆データ１", "◆データ２", "◆データ３" };
	private string[] e_personal_data_idx = { "◆Data 1", "◆Data 2", "◆Data 3" };
	// Its third page (gameSystem_menu_custom_end_stat.cs:848, after the battle guide sets scr_flg[89]): each hero's brave
	// strike, skill 113 + hero, and six lines about it (none).
	private string[] trust_skl_name_str = { skill_name_tbl[113], skill_name_tbl[114], skill_name_tbl[115], skill_name_tbl[116] };
	private string[] e_trust_skl_name_str = { e_skill_name_tbl[113], e_skill_name_tbl[114], e_skill_name_tbl[115], e_skill_name_tbl[116] };
	private string[] trust_skl_str = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(string.Empty, 24));
	private string[] e_trust_skl_str = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(string.Empty, 24));
	// The heroes' five attributes (zoku_lv_idx; the battle's rank-up, gameSystem_btl_result_draw.cs:398), and the status
	// screen's attribute of an unlearned skill, math_log of its skill_data_tbl column 2 (gameSystem_menu_grid_draw.cs:452),
	// up to 7. The code names none of them: numbered.
	private string[] zoku_name_tbl = { "属性１", "属性２", "属性３", "属性４", "属性５", "属性６", "属性７", "属性８" };
	private string[] e_zoku_name_tbl = { "Attribute 1", "Attribute 2", "Attribute 3", "Attribute 4", "Attribute 5", "Attribute 6", "Attribute 7", "Attribute 8" };
	// A monster's element (monster_dat_tbl column 13, the battle's btl_mst_zoku: 0 none, 1-4 as
	// zoku_hosei_chk pairs them; named as the skill names list the element kinds), for the book
	// (zukan_draw.cs:257); a buddy's element (otomon_para_tbl column 0, -1 none) starts at 1.
	private string[] zukan_zoku_name_tbl = { "なし", "炎", "氷", "風", "地" };
	private string[] e_zukan_zoku_name_tbl = { "None", "Fire", "Ice", "Wind", "Earth" };
	private string[] zukan_zoku_name_tbl2 = { "炎", "氷", "風", "地" };		// zukan_draw.cs:141
	private string[] e_zukan_zoku_name_tbl2 = { "Fire", "Ice", "Wind", "Earth" };
	private string[] icade_opt_str;				// key config rows, gameSystem_ver_kakin_dat_ueki.cs:610
	private string[] eng_icade_opt_str;
	private string[] icade_opt_btn_str;			// button names from 4, gameSystem_ver_kakin_dat_ueki.cs:668
	private string[] eng_icade_opt_btn_str;
	private LayoutItem[][] e_layoutItemButtonKakinPointShop;	// by mode, gameSystem_menu_sys_kakin_shop.cs:629

	//----------------------------------------------------------------------------------------
	// Game data
	//----------------------------------------------------------------------------------------

	private int[] item_price_tbl = item_price_tbl_make();	// by item, negative = not sold (gameSystem_shop.cs)
	// The gem shop's goods (shop_menu_make, select_shop_item mode 8): item, price in gems per
	// bundle, (unused), items per bundle, most held.
	private int[,] kakin_item_para = {
		{ 3, 10, 0, 1, 99 },		// キメラのつばさ
		{ 0, 5, 0, 5, 99 },			// 薬草, five at a time
	};
	// The gacha's pages (gameSystem_kakin_chk_ctrl.cs, gameSystem_kakin_menu_draw.cs read row 1; row 0 is the same): 0 weapons for gems, 1 rings
	// for gems (kakin_gatya_mode 1), 2 weapons for pot tickets (item 360).
	private int[,] gatya_category_tbl = { { 0, 1, 2 }, { 0, 1, 2 } };
	private int[] item_heal_hp_add_tbl = { 30, 80 };	// by eff_no - 1, gameSystem_menu_ctrl_main.cs:323: the herb (1) and the holy water (2)
	private short[] item_heal_mp_add_tbl;		// by eff_no - 9, into a short (gameSystem_menu_ctrl_main.cs:415)
	private int[][] item_heal_hmp_add_tbl;		// [0 HP / 1 MP][eff_no - 14], gameSystem_menu_ctrl_main.cs:469-507
	private short[] item_skill_gage_add_tbl;	// by eff_no - 66, into a short (gameSystem_menu_ctrl_main.cs:1224)
	private int[,] pre_item_para_chg_tbl;		// { item, value per target }, gameSystem_menu_ctrl_main.cs:1355
	private int[][] rnd_sel_tbl;				// [rnd_idx][line], gameSystem_scr_go_interpreter.cs:196
	private short[][] map_escape_ex_tbl;		// { map, x, y, next }, gameSystem_code_draw_string.cs:2586
	private short[] map_escape_ex_idx_tbl;		// gameSystem_code_draw_string.cs:2578
	private int[,] map_dmg_ptn_tbl = { { -1, -1, 0 } };	// by map image group: { first, last, layer } of the damage floor, -1 none (gameSystem_gctrl_player_main.cs:1937)
	private short[][] btl_btbg_chg_tbl = { new short[] { -1 }, new short[] { -1 } };	// per map from map 1: background, stop indices, -1 ... (gameSystem_btl_chr_tween_req.cs:871); -1 first: no change (village, field)
	private short[][] btl_mon_thk_tbl = { new short[] { 0 } };			// [think type][0] -> btl_mon_tag_thk_tbl row; think 0
	private short[][] btl_mon_tag_thk_tbl = { new short[] { 100, 0 } };		// (threshold, target) pairs, gameSystem_btl_ini_fighters.cs:688; row 0: target kind 0
	private int[][] anime_link_tbl2;			// [ani_no - 5100]: wait, effect pairs from 1, -1 ends
	private int[][] mov_efe_tbl;				// { effect, rule, ... }, gameSystem_effect_req_sound.cs:318
	private static int[] job_icon_tbl = { 100, 101, 102 };	// icon pattern of attributes 0-2 (gameSystem_menu_custom_end_stat.cs:710, gameSystem_menu_equip.cs:578 show their levels); blank art, free patterns
	private static int[] pri_tbl = { 9, 10, 11, 6, 7, 8 };	// enemy areas in draw order, gameSystem_btl_char_disp.cs:29 (gameSystem.pri_tbl): the middle row (where monsters stand, gameSystem_btl_ini_fighters.cs), then the front row
	// sin 0..90 degrees in 16.16 (sin_get, gameSystem_effect_req_sound.cs:623; gameSystem_item_chk_efe_draw.cs:531; divided by _KEY_DIR_2 at
	// gameSystem_effect_req_sound.cs:131). Left unfilled: whether 90 degrees is 65535 or 65536 and how entries round are
	// not given by the code.
	private int[] sin90_tbl;
	// Sliding past a corner, per direction (0 right, 1 up, 2 left, 3 down, 4-7 the diagonals):
	// rows { dx, dy, slide direction } from the walker's position. Entries 0 and 1 are the extra
	// point of a fast walker (gameSystem_gctrl_gchr_move.cs), at the walker itself. Then one candidate per group, each
	// followed by { -1, 0 } (next group) or { -1, -1 } (the last): a straight walk slides up to
	// three steps sideways where the way ahead is open, a diagonal one along either axis
	// (chr_nuru_move_chk, gameSystem_land_hit_act_init.cs).
	private short[][][] nuru_chk_tbl_base = {
		new short[][] { new short[] { 0, 0, 0 }, new short[] { 0, 0, 0 }, new short[] { 0, -15, 1 }, new short[] { -1, 0, 0 }, new short[] { 0, 15, 3 }, new short[] { -1, 0, 0 }, new short[] { 0, -30, 1 }, new short[] { -1, 0, 0 }, new short[] { 0, 30, 3 }, new short[] { -1, 0, 0 }, new short[] { 0, -45, 1 }, new short[] { -1, 0, 0 }, new short[] { 0, 45, 3 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 1 }, new short[] { 0, 0, 1 }, new short[] { -15, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 15, 0, 0 }, new short[] { -1, 0, 0 }, new short[] { -30, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 30, 0, 0 }, new short[] { -1, 0, 0 }, new short[] { -45, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 45, 0, 0 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 2 }, new short[] { 0, 0, 2 }, new short[] { 0, -15, 1 }, new short[] { -1, 0, 0 }, new short[] { 0, 15, 3 }, new short[] { -1, 0, 0 }, new short[] { 0, -30, 1 }, new short[] { -1, 0, 0 }, new short[] { 0, 30, 3 }, new short[] { -1, 0, 0 }, new short[] { 0, -45, 1 }, new short[] { -1, 0, 0 }, new short[] { 0, 45, 3 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 3 }, new short[] { 0, 0, 3 }, new short[] { -15, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 15, 0, 0 }, new short[] { -1, 0, 0 }, new short[] { -30, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 30, 0, 0 }, new short[] { -1, 0, 0 }, new short[] { -45, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 45, 0, 0 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 4 }, new short[] { 0, 0, 4 }, new short[] { 15, 0, 0 }, new short[] { -1, 0, 0 }, new short[] { 0, -15, 1 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 5 }, new short[] { 0, 0, 5 }, new short[] { -15, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 0, -15, 1 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 6 }, new short[] { 0, 0, 6 }, new short[] { -15, 0, 2 }, new short[] { -1, 0, 0 }, new short[] { 0, 15, 3 }, new short[] { -1, -1, 0 } },
		new short[][] { new short[] { 0, 0, 7 }, new short[] { 0, 0, 7 }, new short[] { 15, 0, 0 }, new short[] { -1, 0, 0 }, new short[] { 0, 15, 3 }, new short[] { -1, -1, 0 } },
	};

	//----------------------------------------------------------------------------------------
	// Work arrays (filled by the code)
	//----------------------------------------------------------------------------------------

	private short[][][] nuru_chk_tbl;			// set to nuru_chk_tbl_base at field start (Src:1536)
	private short[][][] eve_field_map_tbl;		// [map][row][entry], built at gameSystem_item_csr_soubi_gauge.cs:25
	private short[] mon_zukan_narabi_tbl_w;		// gameSystem_menu_zukan_ctrl.cs:24
	private int mon_zukan_narabi_tbl_w_len;
	private short[] mon_zukan_atama_tbl_w;		// gameSystem_menu_zukan_ctrl.cs:49
	private int mon_zukan_atama_tbl_w_len;
	private short[] otomon_zukan_narabi_tbl_w;	// gameSystem_menu_zukan_ctrl.cs:108
	private int otomon_zukan_narabi_tbl_w_len;
}
