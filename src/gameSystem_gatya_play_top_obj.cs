/*
 * Rolls random gacha results from the fixed weight and item tables, grants them, and also manages
 * a pool of map overlay objects. gatya_play is the entry point: it calls gatya_item_generate,
 * which fills the shared app.generate_data buffer, then turns that buffer into owned weapons
 * (add_have_wep_item) or items (item_chk). It then charges points or uses up a ticket, queues
 * Gatya.Item entries for the result animation, and saves. app.kakin_gatya_mode chooses between the
 * weapon tables and the seed table, and the layout of generate_data depends on that choice. The
 * map_top_obj functions keep 400 overlay slots, where -1 marks a free slot, and switch the overlay
 * on by matching the player's stop area against top_obj_make_area_tbl.
 */
using UnityEngine;
using Gatya;
public partial class gameSystem {

	/// <summary>
	/// Point cost of one single draw. gatya_play indexes it by app.selOpt in weapon mode and uses
	/// entry 3 in seed mode, and subtracts the cost by passing it negated to kakin_dat_add.
	/// </summary>
	private short[] gatya_price_tbl = {5, 10, 5, 10};
	/// <summary>
	/// Entry 0 is the count loaded into item_chk_cnt before item 360 is checked in a mode-1 weapon
	/// multi-draw. Entry 1 is the point cost of the other weapon multi-draw, and entry 2 is the
	/// cost of every seed multi-draw.
	/// </summary>
	private short[] gatya_10_price_tbl = {4, 40, 50};
	/// <summary>
	/// Four families of percentage weights, each row indexed by rank 0 to 3, and every shown row
	/// sums to 100. Family 0 picks the weapon rarity level, family 1 the option group, family 2 the
	/// option level, and family 3 the seed-table level. Family 1 rows hold only two weights, so
	/// options are only ever drawn from groups 0 and 1.
	/// </summary>
	private short[][][] gatya_rare_tbl = new short[][][]{
	new short[][]{
	new short[]{34, 33, 33}, new short[]{34, 33, 33}, new short[]{34, 33, 33}, new short[]{40, 30, 30}
	}
	, new short[][]{
	new short[]{68, 32}, new short[]{68, 32}, new short[]{68, 32}, new short[]{76, 24}
	}
	, new short[][]{
	new short[]{65, 25, 5, 5}, new short[]{65, 25, 5, 5}, new short[]{65, 25, 5, 5}, new short[]{65, 25, 5, 5}
	}
	, new short[][]{
	new short[]{50, 25, 25}, new short[]{40, 40, 20}, new short[]{30, 50, 20}, new short[]{40, 30, 30}
	}
	};
	/// <summary>
	/// Attack value written to wep_data[1], read as gatya_atk_tbl[rank][gatya_lv]. For example,
	/// rank 1 at level 3 gives 2.
	/// </summary>
	private short[][] gatya_atk_tbl = new short[][]{
	new short[]{0, 1, 1, 1}, new short[]{1, 1, 1, 2}, new short[]{2, 2, 2, 3}, new short[]{3, 3, 3, 3}
	};
	/// <summary>
	/// Option ids, indexed [group][rank] for three groups. gatya_item_generate copies the rows for
	/// the current rank into op_work so that ids can be struck out as they are picked.
	/// </summary>
	private short[][][] gatya_op_tbl = new short[][][]{
	new short[][]{
	new short[]{0}, new short[]{13, KEY_DIR_6, KEY_DIR_7}, new short[]{14, 15}, new short[]{16, 17}
	}
	, new short[][]{
	new short[]{1, 4, 7, 11}, new short[]{10, 2, 3, 5}, new short[]{KEY_DIR_6, 12}, new short[]{KEY_DIR_7, 12}
	}
	, new short[][]{
	new short[]{9, 8, KEY_DIR_18, 6}, new short[]{KEY_DIR_18, 9, 8}, new short[]{6, 9, 8, KEY_DIR_18}, new short[]{KEY_DIR_18, 6, 9, 8}
	}
	};
	/// <summary>
	/// Number of option rolls for each rank, read as gatya_op_num_tbl[rank]. Rank 0 rolls none and
	/// rank 3 rolls three, which stays within the four rows of op2.
	/// </summary>
	private short[] gatya_op_num_tbl = {0, 1, 2, 3};
	/// <summary>
	/// Option level values per rank. The index is picked with the four weights in
	/// gatya_rare_tbl[2][rank], so only the first four entries of a row can be reached.
	/// </summary>
	private short[][] gatya_op_lv_tbl = new short[][]{
	new short[]{0, KEY_DIR_SHARP}, new short[]{0, KEY_DIR_SHARP, 100, 150}, new short[]{0, KEY_DIR_SHARP, 100, 150, 200, 250}, new short[]{0, KEY_DIR_SHARP, 100, 150, 200, KEY_DIR_23, 300, 350, 400, 450, 500, 550}
	};
	/// <summary>
	/// Weapon item ids, indexed [rank][wep_type][gatya_lv][k]. gatya_play passes app.selOdr as
	/// wep_type, and k is random within the chosen row.
	/// </summary>
	private short[][][][] gatya_item_tbl = new short[][][][]{
	new short[][][]{
	new short[][]{
	new short[]{0, 15}, new short[]{21, 25}, new short[]{24, 5}, new short[]{KEY_DIR_SHARP, 34}, new short[]{5}, new short[]{70}, new short[]{120}
	}
	, new short[][]{
	new short[]{78}, new short[]{75}, new short[]{77}, new short[]{79}, new short[]{72, 80}, new short[]{76}
	}
	, new short[][]{
	new short[]{95}, new short[]{91, 95}, new short[]{91}, new short[]{90}, new short[]{99, 98, 100, 105, 110}, new short[]{91, 101, 102, 107}, new short[]{106}
	}
	}
	, new short[][][]{
	new short[][]{
	new short[]{16}, new short[]{22, 28}, new short[]{17, 27}, new short[]{29, 35}, new short[]{7}, new short[]{83}, new short[]{140}
	}
	, new short[][]{
	new short[]{88, 89}, new short[]{84, 86, 85, 87}, new short[]{81, 82}, new short[]{92, 93, 94, 96}, new short[]{97, 110}, new short[]{92, 99}
	}
	, new short[][]{
	new short[]{31}, new short[]{37}, new short[]{36}, new short[]{30}, new short[]{38, 47, 48}, new short[]{44}, new short[]{39}
	}
	}
	, new short[][][]{
	new short[][]{
	new short[]{17, 18}, new short[]{20, 21, 29, 32, 33}, new short[]{32}, new short[]{23, 25, 28, 34, 35}, new short[]{7, 8}, new short[]{83, 84}, new short[]{121, 122}
	}
	, new short[][]{
	new short[]{90, 91}, new short[]{85, 87, 86, 88}, new short[]{82, 83}, new short[]{93, 95, 96, 97}, new short[]{98, 106}, new short[]{103, 104}
	}
	, new short[][]{
	new short[]{31, 32, 42}, new short[]{39, 40, 41}, new short[]{37, 38}, new short[]{31, 32, 34, 35}, new short[]{45, 46, 47, 48}, new short[]{48, 49}, new short[]{44, 43}
	}
	}
	, new short[][][]{
	new short[][]{
	new short[]{18, 19}, new short[]{21, 22, 29, 33, 34}, new short[]{34}, new short[]{24, 26, 29, 35, 36}, new short[]{8, 9}, new short[]{85, 86}, new short[]{123, 124}
	}
	, new short[][]{
	new short[]{89, 90}, new short[]{83, 85, 84, 87}, new short[]{83, 84}, new short[]{93, 95, 96, 98}, new short[]{98, 111}, new short[]{99, 105}
	}
	, new short[][]{
	new short[]{34, 39, 43}, new short[]{40, 41, 42}, new short[]{38, 39}, new short[]{33, 31, 33, 36}, new short[]{46, 47, 49, 50}, new short[]{49, 51}, new short[]{51, 53}
	}
	}
	};
	/// <summary>
	/// Seed results, indexed [rank][gatya_lv][row]. Each row is a flat list of (item id, count)
	/// pairs that gatya_item_generate copies into wep_data from index 2 on.
	/// </summary>
	private short[][][][] gatya_seed_item_tbl = new short[][][][]{
	new short[][][]{
	new short[][]{
	new short[]{21, 5}, new short[]{2, 1}, new short[]{4, 5}, new short[]{2, 6}, new short[]{1, 2, 5, 6, 3, 1, 3, 3, 2, 3},
	new short[]{8, 5}, new short[]{3, 10}
	}
	, new short[][]{
	new short[]{23, KEY_DIR_SHARP, 34, 48}, new short[]{21, 5, 43, 9}, new short[]{24, 4, 36, 30, 41, 71}
	}
	, new short[][]{
	new short[]{27, KEY_DIR_SHARP}, new short[]{27, KEY_DIR_SHARP, 65, 11}, new short[]{29, KEY_DIR_SHARP, 61, 56, 67, 12}, new short[]{KEY_DIR_6, KEY_DIR_SHARP, 67, 13, 69, KEY_DIR_SHARP}, new short[]{25, 1, 25, 2, 25, 3, 25, 5, 25, 6},
	new short[]{KEY_DIR_18, KEY_DIR_SHARP, 74, KEY_DIR_SHARP}, new short[]{KEY_DIR_7, 10, 60, KEY_DIR_SHARP}, new short[]{30, KEY_DIR_SHARP}, new short[]{25, KEY_DIR_SHARP}
	}
	}
	, new short[][][]{
	new short[][]{
	new short[]{17, 14}, new short[]{4, 15}, new short[]{15, 1, 16, 2, 17, 3, 18, 5, 19, 6},
	new short[]{12, 14, 13, 15}, new short[]{10, 14}, new short[]{KEY_DIR_18, 14}, new short[]{15, 38}
	}
	, new short[][]{
	new short[]{22, 14, 35, 48}, new short[]{31, 14}, new short[]{27, 16, 61, KEY_DIR_SHARP}
	}
	, new short[][]{
	new short[]{KEY_DIR_SHARP, 14}, new short[]{28, 14, 62, KEY_DIR_SHARP}, new short[]{30, 14, 67, 13, 69, KEY_DIR_SHARP}, new short[]{34, 14, KEY_DIR_6, 17, KEY_DIR_7, 18}, new short[]{23, 1, 23, 2, 23, 3, 23, 5, 23, 6},
	new short[]{KEY_DIR_23, 14, 75, 14}, new short[]{19, 15, 26, 3, 36, 30}, new short[]{33, 14}, new short[]{30, 14}
	}
	}
	, new short[][][]{
	new short[][]{
	new short[]{20, 17}, new short[]{1, 33}, new short[]{18, 1, 19, 3, 20, 5},
	new short[]{17, 17, 18, 18}, new short[]{14, 17}, new short[]{23, 17}, new short[]{14, 36}
	}
	, new short[][]{
	new short[]{27, 17, 34, 48}, new short[]{37, 17}, new short[]{34, 17, 35, 17, 36, 17, 37, 17, KEY_DIR_18, 32}, new short[]{39, 17}, new short[]{KEY_DIR_SHARP, 17, 33, 17, KEY_DIR_23, 37}, new short[]{17, 26}
	}
	, new short[][]{
	new short[]{31, 17}, new short[]{32, 17, 68, 32}, new short[]{34, 17, 70, KEY_DIR_SHARP}, new short[]{37, 17, 74, 42}, new short[]{29, 3, 35, 55},
	new short[]{40, 17, 78, KEY_DIR_SHARP}, new short[]{35, 1, 37, 4, 39, 5, 48, 6}, new short[]{38, 17}, new short[]{34, 17}
	}
	}
	};
	/// <summary>
	/// Defence value shown for an accessory result, indexed by item id minus 180. Id 180 reads
	/// entry 0, which is 2.
	/// </summary>
	private short[] amr_def_tbl = {2, 8, 4, 16, 28, 12, 20, 24, 32, 30, 42, KEY_DIR_SHARP};
	/// <summary>
	/// This must stay the same length and order as e_item_nam_tbl, since both are indexed by the
	/// same item id. Of the ids from 199 on only these have a name: the weapons the gacha gives
	/// (256 and up, numbered; see wep_str_tbl), 360 the pot ticket and 373 the premium ticket
	/// the gacha takes (gameSystem_kakin_chk_ctrl.cs, gameSystem_gatya_play_top_obj.cs).
	/// </summary>
	private static string[] item_nam_tbl = {"薬草", "聖水", "毒消草", "キメラのつばさ", "でぶくり", "ひかりのキノコ", "魔法の鍵", "たいまつ", "レミーラ", "ふっかつのじゅもん", "てつのレン", "はがねのレン", "まほうのせいすい", "のろいのベール", "祈りのゆびわ", "まんげつそう", "とくしゅ草", "しあわせのタネ", "ふしぎなタンバリン", "かわのじゅばん", "皮のズボン", "皮アーマー", "皮のこて", "あらくれのつなぎ", "あらくれバンダナ", "ハイパーエッジ", "ブロンズスーツ", "ブロンズヘルム", "まじんのかなづち", "メイルブレード", "アルミのつえ", "あかいかぶと", "あかいガウン", "銀のネックレス", "ゴムぼうし", "ファイアブーメラン", "こおりのつる", "白衣", "しろいヘッドホン", "リボン", "たたかいのブーツ", "さえんのおの", "戦神のカブト", "ぎんのたて", "パープルローブ", "てつのかたまり", "スライムつむり", "さいごのカギ", "がんじょうなツボ", "眠りのけむり玉", "しみない毒けむり玉", "目減りけむり玉", "エスカバード", "デコってきるくん", "つり竿", "はたおり機", "ミシン", "むしめがね", "ノコギリ", "かわのムチ", "ドラゴンキラー", "マッドシルクロード", "皮のムチ", "スティック", "鉄の剣", "鋼の剣", "さいはてのやり", "いなずまのけん", "もろはのつるぎ", "のろいのつるぎ", "まじんのおの", "カットカリアート", "かわのジュバン", "かわのビキニアーマー", "竜の輪飾り", "かわのフード", "皮のブーツ", "かわのドレス", "さびた巨剣", "薬師の木人形", "鉛の木人形", "神造石の木人形", "薬の木人形", "竜鱗の木人形", "真の薬師の木人形", "アタランテ族の焚火台", "火吹き笛", "アッガの笛", "不思議な人形", "バーサの笛", "あらくれの原盤", "あらくれオルガン", "オード", "まどうの光玉", "からくりキューブ", "亀使い", "おとなの本", "はがねの剣", "はがねのヨロイ", "鎖かたびら", "てつのよろい", "まほうのヘルメット", "まほうのよろい", "くじゃくの扇", "はやぶさの剣", "かいがらのむねあて", "けんじゃの杖", "王者のマント", "ルビーの涙", "金の腕輪", "ふうじんの盾", "みかがみのたて", "かげをわたるくつ", "遊魔のゲートル", "天使のビキニアーマー", "てんし　きぬ", "みかわしのふく", "勇者の証", "金のティアラ", "ファザナトーチ", "きびしいトビラのカギ", "力のオルゴール", "山彦のふえ", "せかいじゅの葉", "ばんのうくすり", "毒けし", "星降る腕輪", "泉の枝", "竜の角", "かしこさの種", "すばやさの種", "ちからの種", "仲間うらやむ種", "うたうことり", "パックルスティック", "きびだんご", "パスワード", "本の栞", "手紙", "ゾーマ計画書", "干し肉", "合体液", "はつまご", "ひかりの玉", "白骨死体", "ちびっこキング", "諸説ドラクエ3", "答え", "しあわせのベール", "兄特効薬", "ろくでなしの目覚し時計", "ひじき", "薬草エイド", "たまごのから", "デザインとってロバートさん", "パパスのしたい", "さざんか", "てんくうのよろい", "おおきずぐすり", "めじるしのつえ", "ゴールドオーブ", "よごれてない白衣", "フレイム鋼", "斧がころがる器械", "製トン器", "歯の出たゾーマ", "ラーの鏡", "銅像", "重そうな箱", "鎧丸見えマシン", "石像", "国王の日記", "大长老葬", "黄金の腕輪", "通行証", "なみのりブーツ", "石の置物", "ガングロワダ", "グライダー", "ルビーのかお", "ビアンカのかお", "フローラのかお", "大いばら", "どろのついたキーホルダー", "しおり", "にくきゅー党のしるし", "ねくろのメモ", "ちびっこキングの像", "キャンドル", "はずかしそうな人", "泥だらけの銅像", "ふしぎなもしゅもしゅ", "こおり", "はかい", "ツボ", "木の破片", "カマ", "海パン一丁のあなた", "少年", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "武器２５６", "", "", "", "", "武器２６１", "", "", "", "", "", "", "", "", "", "武器２７１", "武器２７２", "武器２７３", "武器２７４", "武器２７５", "武器２７６", "武器２７７", "武器２７８", "", "武器２８０", "武器２８１", "", "武器２８３", "武器２８４", "武器２８５", "", "武器２８７", "武器２８８", "武器２８９", "武器２９０", "", "武器２９２", "武器２９３", "武器２９４", "武器２９５", "武器２９６", "武器２９７", "武器２９８", "武器２９９", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "武器３３１", "", "武器３３３", "武器３３４", "", "", "武器３３７", "武器３３８", "武器３３９", "武器３４０", "武器３４１", "武器３４２", "武器３４３", "武器３４４", "武器３４５", "武器３４６", "武器３４７", "", "", "", "武器３５１", "", "", "", "", "", "", "", "", "ツボチケット", "", "", "", "", "", "", "", "", "", "", "", "", "プレミアムチケット"};
	/// <summary>
	/// English names, used in place of item_nam_tbl whenever japan is false.
	/// </summary>
	private static string[] e_item_nam_tbl = {"Herb", "Water of healing", "Antidote herb", "Chimaera wing", "Shrink", "Magic mushroom", "Magic key", "Torch", "Remirom", "Orb of reviving", "Iron armlet", "Steell armlet", "Holy water", "Evil veil", "Ring of prayer", "Moontwine", "Moonlight herb", "Seed of happiness", "Mysterious whip", "Leather undies", "Leather pants", "Leather armor", "Leather armlet", "Rugged overalls", "Great rugged bandanan", "Hyper edge", "Bronze armor", "Bronze helm", "Mighty mallet", "Chainmail blade", "Aluminum rod", "Caitsith helm", "Caitsith cape", "Silver necklace", "Rubber cap", "Firebrand", "Ice whip", "Labcoat", "White headphones", "Ribbon", "War boots", "Devil's axe", "Wargod's helm", "Silver shield", "Purple robes", "Chunk of steel", "Shelled slime", "Last key", "Solid urn", "Sleep bomb", "Poison bomb", "HP bomb", "Escabuddy", "Designasauce", "Fishing rod", "Loom", "Sewing machine", "Magnifying glass", "Saw", "Leather whip", "Dragon killer", "Mud sick", "Leather strap", "Magic stick", "Iron sword", "Steel sword", "Lance of apocalypse", "Sword of raigun", "Two-towid sword", "Evil sword", "Paralax axe", "Cut carrot", "Leather armor", "Leather bikini armor", "Dragon band", "Leather hood", "Leather boots", "Leather dress", "The Great Swordsman", "Wooden Uncle Togi", "Leaden Uncle Togi", "God's Stone Uncle Togi", "Super Uncle Togi", "Dragon Scale Uncle Togi", "Real Uncle Togi", "Atalanta's brazier", "Firing pipes", "Aliga's pipes", "Talking doll", "Birdsong pipes", "Masterwork Rocksteady", "Rocksteady Organ", "Music box", "Illuminary pearl", "Teckpoint", "Tamer of Shells", "Knower's tome", "Snowbane Steel Sword", "Snowbane Armor", "Chainmail", "Iron armor", "Magic Helm", "Magic mail", "Splendid fan", "Swiftwing sword", "Shell mail", "Wizard's wand", "Emperor's cape", "Ruby's tears", "Gold arm guard", "Windmaker's Shield", "Erdrick's Shield", "Silent shoes", "Shoes of Marching", "Angel's bikini armor", "Angelsuit", "The Tranquiscarf", "Hero's bling", "Erdrick's tiara", "Fazhamas", "Hard door key", "Music box", "Whistle", "Burnleaf", "Remedy", "Antidote herb", "Shooting star band", "Tree sprout", "Dragon's tail", "Seeds of wit", "Seeds of speed", "Seeds of strength", "Seeds of luck", "The songbird", "Pucklestick", "Dumplin", "Password", "Bookmark", "Letter", "Project Xoma", "Beef jerky", "Worktonic", "The babe of pavel", "Shining orb", "The bones", "CLW", "Historic Dragon Warrior III Volume 2", "The answer", "The veil of happiness", "Brother's friendship salve", "Alarm clock from hell", "Moorak", "Herb aid", "Egg shell", "Trot toots", "Pappa's Sword", "Wild camellia", "Perfect armor", "Hi-ouch", "Rune staff", "Gold orb", "Unworn labcoat", "Flame blade", "Log flume", "Zoma mass", "Sun's mirror", "Statue", "Heavy box", "Ultimate locker", "Statue", "Master's journal", "Giant's funeral", "Gold bracelets", "Pass", "Surfcat boots", "Stone statue", "Mudville", "Glidecrete", "Ruby's reward", "Bianca's reward", "Flora's reward", "Wild thornberries", "Muddy keychain", "Bookmark", "Nurk raiders' sign", "Nurk's Note", "CLK Statue", "Candle", "Sheepish man", "Muddy statue", "Mysterious thingamajigs", "Ice", "Destruction", "Pot", "Scrap of wood", "Scythers", "Man in swim trunks", "Young boy", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "Weapon 256", "", "", "", "", "Weapon 261", "", "", "", "", "", "", "", "", "", "Weapon 271", "Weapon 272", "Weapon 273", "Weapon 274", "Weapon 275", "Weapon 276", "Weapon 277", "Weapon 278", "", "Weapon 280", "Weapon 281", "", "Weapon 283", "Weapon 284", "Weapon 285", "", "Weapon 287", "Weapon 288", "Weapon 289", "Weapon 290", "", "Weapon 292", "Weapon 293", "Weapon 294", "Weapon 295", "Weapon 296", "Weapon 297", "Weapon 298", "Weapon 299", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "Weapon 331", "", "Weapon 333", "Weapon 334", "", "", "Weapon 337", "Weapon 338", "Weapon 339", "Weapon 340", "Weapon 341", "Weapon 342", "Weapon 343", "Weapon 344", "Weapon 345", "Weapon 346", "Weapon 347", "", "", "", "Weapon 351", "", "", "", "", "", "", "", "", "Ticket", "", "", "", "", "", "", "", "", "", "", "", "", "Premium Ticket"};

	/// <summary>
	/// Returns true only when selItm, menu_pos_add_x and dialogFlg are all zero. If any one of them
	/// is non-zero, the result is false.
	/// </summary>
	private bool isActiveGatyaIcom() {
		GameLib a = gameLibWork;
		bool b = false;
		if (a.selItm == 0 && a.menu_pos_add_x == 0 && a.dialogFlg == 0) {
			b = true;
		}
		return b;
	}

	/// <summary>
	/// Opens the store page built from pack_name, then clears review_flg and records the visit in
	/// sys_save[KEY_DIR_18]. sys_save is written out at once, so the flag survives a restart.
	/// </summary>
	private void review_jump_set(GameLib app) {
		if (japan) {
			Application.OpenURL("market://details?id=" + pack_name);
		} else {
			Application.OpenURL("market://details?id=" + pack_name);
		}
		app.review_flg = 0;
		back_draw_cnt = 3;
		// scr_flg[185] and the later scr_hensu and cptDrw changes happen only when title_jump is
		// 0.
		if (app.title_jump == 0) {
			app.scr_flg[185] = 1;
		}
		app.sys_save[KEY_DIR_18] = 1;
		// The save follows the flag write, so the stored data already carries sys_save[KEY_DIR_18]
		// = 1.
		data_idx_save(app, app.sys_save, 0, 0, 320);
		if (app.title_jump == 0) {
			// Moves the state pair 277 == 9 to 276 = 1 and 277 = 0. Any other value of 277 is left
			// alone.
			if (app.scr_hensu[277] == 9) {
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
			}
			app.cptDrw &= ~0x04000000;
		}
	}

	/// <summary>
	/// Prepares the menu for the paid screen. mode 0 sets review_flg, and any other mode is stored
	/// in kakin_jump_flg. When kakin_shop_flg is 0, it snapshots the player and menu state and
	/// resets the cursors. Otherwise it only runs menu_save_init and sets kakin_shop_flg to 2.
	/// </summary>
	private void kakin_menu_save_init(GameLib app, short mode) {
		// These three copies must come before the reset below, because selSys and selGrp are set
		// to 0 there and their values would be lost.
		app.selOpt = app.selSys;
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;
		if (mode == 0) {
			app.review_flg = 1;
		} else {
			app.kakin_jump_flg = mode;
		}
		if (app.kakin_shop_flg == 0) {
			app.selMnu = 7;
			app.selSys = 0;
			app.not_flip_cnt = 2;
			// Stores the player's map position and facing, plus scr_hensu 276, 277 and 7, so they
			// can be restored when the menu closes.
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			app.keep_msg_game[0] = app.scr_hensu[276];
			app.keep_msg_game[1] = app.scr_hensu[277];
			app.keep_msg_game[2] = app.scr_hensu[7];
			app.mnuFlg = KEY_DIR_SHARP;
			app.player_max = (sbyte) player_num_get(app);
			app.map_name_pha = 0;
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			app.show_stat_sel = 0;
			app.show_chr = 0;
			app.selGrp = 0;
			// -1 in the cursor and item-use fields means nothing is selected.
			app.selCurPos = -1;
			app.selCurSubPos = -1;
			app.item_use_mode = 0;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.sub_cock_draw_cancel_flg = 0;
			menu_save_init(app);
			app.sftKeyChg = 0;
		} else {
			menu_save_init(app);
			app.kakin_shop_flg = 2;
		}
	}

	/// <summary>
	/// Amounts of zero or less are ignored, so this path never lowers the balance.
	/// </summary>
	private void kakin_point_set(GameLib app, int setPoint) {
		if (setPoint > 0) {
			kakin_point_add(app, setPoint);
		}
	}

	/// <summary>
	/// Reads the stored balance, adds the amount, caps the total at 99999 and writes it back with
	/// kakin_dat_set. For example, 99990 plus 20 is stored as 99999.
	/// </summary>
	private void kakin_point_add(GameLib app, int addPoint) {
		int b = kakin_dat_get(app);
		b += addPoint;
		if (b > 99999) {
			b = 99999;
		}
		kakin_dat_set(app, b, 1);
	}

	/// <summary>
	/// Rolls one result into wep_data and returns its rarity level. In weapon mode the layout is
	/// [0] item id, [1] attack, [2] option count n, then (option id, level) pairs from index 3,
	/// with unused pairs set to -1. In seed mode it is [0] pair count, [1] row index flattened
	/// across levels, then (item id, count) pairs from index 2, with the rest zeroed.
	/// gatya_event_flg forces level 0 in both modes.
	/// </summary>
	private int gatya_item_generate(GameLib app, int wep_type, int rank, short[] wep_data) {
		int i, wep, cnt, x, y, rare, item_num, gatya_lv;
		short item, item_atk, work;
		// Holds up to four picked options as (id, level) pairs. At most three are used, since
		// gatya_op_num_tbl tops out at 3.
		short[][] op2 = new short[4][]{
		new short[2], new short[2], new short[2], new short[2]
		};
		// Working copies of the three option groups for this rank, padded with -1. op_work_cnt
		// counts how many leading entries are still live.
		short[][] op_work = new short[3][]{
		new short[KEY_DIR_6], new short[KEY_DIR_6], new short[KEY_DIR_6]
		};
		int[] op_work_cnt = new int[3];
		// This single roll also drives the seed-mode level choice further down.
		rare = srnd_i(app, 1, 100);
		if (app.kakin_gatya_mode == 0) {
			// Walks the weights, subtracting each one until the roll falls below a weight. With
			// rank 0 weights {34,33,33} and a roll of 50: 50 is not below 34, so it becomes 16,
			// and 16 is below 33, giving level 1.
			for (gatya_lv = 0; gatya_lv < gatya_rare_tbl[0][rank].Length; gatya_lv++) {
				if(rare < gatya_rare_tbl[0][rank][gatya_lv]) {
					break;
				}
				rare -= gatya_rare_tbl[0][rank][gatya_lv];
			}
			if (app.gatya_event_flg != 0) {
				gatya_lv = 0;
			}
			cnt = gatya_item_tbl[rank][wep_type][gatya_lv].Length;
			rare = srnd_i(app, 1, cnt);
			item = gatya_item_tbl[rank][wep_type][gatya_lv][rare];
			item_atk = gatya_atk_tbl[rank][gatya_lv];
			// Resets all three groups on every call, so ids struck out during an earlier item are
			// available again.
			for (wep = 0; wep < 3; wep++) {
				cnt = gatya_op_tbl[wep][rank].Length;
				op_work_cnt[wep] = 0;
				for (i = 0; i < KEY_DIR_6; i++) {
					if (i < cnt) {
						op_work[wep][i] = gatya_op_tbl[wep][rank][i];
						op_work_cnt[wep]++;
					} else {
						op_work[wep][i] = -1;
					}
				}
			}
			item_num = 0;
			// Each iteration chooses a group with gatya_rare_tbl[1][rank] and adds at most one
			// option. With rank 3 weights {76,24} and a roll of 80: 80 minus 76 is 4, which is
			// below 24, so group 1 is chosen.
			for (i = 0; i < gatya_op_num_tbl[rank]; i++) {
				rare = srnd_i(app, 1, 100);
				for (wep = 0; wep < gatya_rare_tbl[1][rank].Length; wep++) {
					if (rare < gatya_rare_tbl[1][rank][wep]) {
						// The random index is taken within the live part of the chosen group,
						// which is op_work_cnt[wep] entries long.
						x = srnd_i(app, 1, op_work_cnt[wep]);
						op2[item_num][0] = op_work[wep][x];
						work = (short) op_work[wep][x];
						// Strikes the picked id out of all three groups so the same item cannot
						// roll it twice. Only the first match in each group is removed. The slot
						// is set to -1 and swapped down to the end of the live range, then the
						// count drops. For example, removing 3 from {10,2,3,5} leaves {10,2,5,-1}
						// with a count of 3.
						for (y = 0; y < 3; y++) {
							for (x = 0; x < op_work_cnt[y]; x++) {
								if (op_work[y][x] == work) {
									break;
								}
							}
							if (x < op_work_cnt[y]) {
								op_work[y][x] = -1;
								for (; x < op_work_cnt[y] - 1; x++) {
									short tmp = op_work[y][x];
									op_work[y][x] = op_work[y][x + 1];
									op_work[y][x + 1] = tmp;
								}
								op_work_cnt[y]--;
							}
						}
						// Picks the option level with gatya_rare_tbl[2][rank]. With {65,25,5,5}
						// and a roll of 92: 92 minus 65 is 27, 27 minus 25 is 2, and 2 is below 5,
						// so y is 2, which gives 100 at rank 1.
						rare = srnd_i(app, 1, 100);
						for (y = 0; y < gatya_rare_tbl[2][rank].Length; y++) {
							if (rare < gatya_rare_tbl[2][rank][y]) {
								op2[item_num][1] = gatya_op_lv_tbl[rank][y];
								break;
							}
							rare -= gatya_rare_tbl[2][rank][y];
						}
						// These three option ids keep a quarter of the level, using integer
						// division with a floor of 1. For example, 150 becomes 37 and 0 becomes 1.
						if (op2[item_num][0] == 11 || op2[item_num][0] == KEY_DIR_6 || op2[item_num][0] == KEY_DIR_7) {
							op2[item_num][1] /= 4;
							if (op2[item_num][1] == 0) {
								op2[item_num][1] = 1;
							}
						}
						item_num++;
						// Leaves the group loop once one option has been added for this roll.
						break;
					}
					rare -= gatya_rare_tbl[1][rank][wep];
				}
			}
			wep_data[0] = item;
			wep_data[1] = item_atk;
			wep_data[2] = (short) item_num;
			x = 0;
			// Fills pairs from index 3 to the end of the buffer. Slots past item_num get -1 in
			// both halves, which gatya_play passes on unchanged.
			for (i = 3; i < wep_data.Length; i += 2) {
				if (x < item_num) {
					wep_data[i] = op2[x][0];
					wep_data[i + 1] = op2[x][1];
					x++;
				} else {
					wep_data[i] = -1;
					wep_data[i + 1] = -1;
				}
			}
		} else {
			// Seed mode reuses the roll from the top with gatya_rare_tbl[3][rank]. For example,
			// rank 1 weights {40,40,20} with a roll of 45 give level 1.
			for (gatya_lv = 0; gatya_lv < gatya_rare_tbl[3][rank].Length; gatya_lv++) {
				if (rare < gatya_rare_tbl[3][rank][gatya_lv]) {
					break;
				}
				rare -= gatya_rare_tbl[3][rank][gatya_lv];
			}
			if (app.gatya_event_flg != 0) {
				gatya_lv = 0;
			}
			cnt = gatya_seed_item_tbl[rank][gatya_lv].Length;
			item = (short) srnd_i(app, 1, cnt);
			// Zeroes the whole buffer first, because gatya_play reuses app.generate_data and a
			// shorter row would otherwise leave pairs from the previous draw behind.
			for (i = 0; i < wep_data.Length; i++) {
				wep_data[i] = 0;
			}
			wep_data[0] = (short) (gatya_seed_item_tbl[rank][gatya_lv][item].Length / 2);
			x = 0;
			// Counts the rows of all lower levels, so wep_data[1] is unique within the rank. For
			// rank 0 the levels hold 7, 3 and 9 rows, so level 2 row 4 gives 7 + 3 + 4 = 14.
			for (i = 0; i < gatya_lv; i++) {
				x += gatya_seed_item_tbl[rank][i].Length;
			}
			wep_data[1] = (short) (x + item);
			for (i = 0; i < gatya_seed_item_tbl[rank][gatya_lv][item].Length; i++) {
				wep_data[2 + i] = gatya_seed_item_tbl[rank][gatya_lv][item][i];
			}
		}
		return gatya_lv;
	}

	/// <summary>
	/// Performs a draw and returns its rarity level, or the highest level in a multi-draw. With
	/// test_flg set it only rolls: nothing is granted, charged or saved, and ret_wep_idx is -1.
	/// Otherwise gatya_renzoku_flg chooses a multi-draw or a single draw. mode 1 always rolls at
	/// rank 0 with wep_type 0, and every other mode uses app.selOdr and app.selOpt + 1.
	/// </summary>
	private short gatya_play(GameLib app, byte mode, out int ret_wep_idx, bool test_flg) {
		short rare_work = 0;
		if (!test_flg) {
			long time;
			int i;
			// Multi-draw path. gatya_rare_cnt counts results at level 2 or above, and every result
			// is queued on GatyaObject before the animation starts.
			if (app.gatya_renzoku_flg != 0) {
				app.gatya_renzoku_idx = 1;
				app.gatya_rare_cnt = 0;
				draw_2d_req_init(app);
				short result_rare = 0;
				if (app.kakin_gatya_mode == 0) {
					GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, 243);
					// The weapon multi-draw count comes from gacha_renzoku_max_get, while the seed
					// branch below always draws 11.
					for (i = 0; i < gacha_renzoku_max_get(app); i++) {
						if ((sbyte) mode == 1) {
							app.renzoku_wep_rare_save[i] = (short) gatya_item_generate(app, 0, 0, app.generate_data);
						} else {
							app.renzoku_wep_rare_save[i] = (short) gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
						}
						result_rare = result_rare >= app.renzoku_wep_rare_save[i] ? result_rare : app.renzoku_wep_rare_save[i];
						// Ids of 180 and above are treated as accessories: they are granted
						// through item_chk and named from the tables, and amr_def_tbl supplies
						// their defence text. Lower ids become owned weapons.
						if (app.generate_data[0] >= 180) {
							app.renzoku_wep_idx_save[i] = app.generate_data[0];
							item_chk(app, app.renzoku_wep_idx_save[i], 1);
							if (japan) {
								app.code_put_work_str[0] = item_nam_tbl[app.renzoku_wep_idx_save[i]];
							} else {
								app.code_put_work_str[0] = e_item_nam_tbl[app.renzoku_wep_idx_save[i]];
							}
						} else if (app.generate_data[2] == 1) {
							// The array length follows the option count: 1 gives 3 values, 2 gives
							// 5, 3 gives 7, and any other count, 0 included, passes all 9 values,
							// the unused pairs being -1.
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4]});
						} else if (app.generate_data[2] == 2) {
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6]});
						} else if (app.generate_data[2] == 3) {
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8]});
						} else {
							app.renzoku_wep_idx_save[i] = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10]});
						}
						// Non-mode-1 draws show their level plus one, while mode 1 shows the raw
						// level.
						int gatya_rare = (sbyte) mode != 1 ? app.renzoku_wep_rare_save[i] + 1 : app.renzoku_wep_rare_save[i];
						Gatya.Item gatya_item = new Gatya.Item(gatya_rare, app.renzoku_wep_idx_save[i]);
						if(gatya_item.ItemID >= 180) {
							// アクセサリ
							if(japan) {
								gatya_item.text = string.Format("{0}を手に入れました！防御値{1}", app.code_put_work_str[0], get_str_large_num(app, amr_def_tbl[gatya_item.ItemID - 180], 1));
							} else {
								gatya_item.text = string.Format("{0} received! DEF {1}", app.code_put_work_str[0], get_str_large_num(app, amr_def_tbl[gatya_item.ItemID - 180], 1));
							}
						} else {
							// 武器・兜
							int wep_flg = (app.scr_hensu[1700 + gatya_item.ItemID] & 0x00FF) + 100;
							short wep_p = (short) ((app.scr_hensu[1700 + gatya_item.ItemID] & 0xFF00) >> 8);
							if (japan) {
								gatya_item.text = string.Format("{0}を手に入れました！攻撃値{1}", get_wep_name_code(app, wep_flg, get_wep_param(app, wep_p, 1), get_wep_slot_num(app, wep_p), 0), get_str_large_num(app, get_wep_atk(app, wep_flg, wep_p, 3, 0), 1));
							} else {
								gatya_item.text = string.Format("{0} received! ATK {1}", get_wep_name_code(app, wep_flg, get_wep_param(app, wep_p, 1), get_wep_slot_num(app, wep_p), 0), get_str_large_num(app, get_wep_atk(app, wep_flg, wep_p, 3, 0), 1));
							}
						}
						GatyaObject.SetItemList(gatya_item);
						if (app.renzoku_wep_rare_save[i] >= 2) {
							app.gatya_rare_cnt++;
						}
					}
					rare_work = result_rare;
					// The caller receives the index of the first draw in the batch.
					ret_wep_idx = app.renzoku_wep_idx_save[0];
					// mode 1 calls item_chk on item 360 with the count from gatya_10_price_tbl[0]
					// and does not charge points. The other mode charges gatya_10_price_tbl[1].
					if ((sbyte) mode == 1) {
						app.item_chk_cnt = gatya_10_price_tbl[0];
						item_chk(app, 360, 0);
						Update_Counter(app, 1073, 10);
					} else {
						kakin_dat_add(app, gatya_10_price_tbl[1] * -1, 0);
						Update_Counter(app, 1073, 11);
					}
					GatyaObject.StartAnimation();
				} else {
					GatyaObject = Gatya.Object.Init(480 + screen_ofx, 320 + screen_ofy, 244);
					// Seed multi-draw: 11 rolls at wep_type 0. Every mode charges
					// gatya_10_price_tbl[2].
					for (i = 0; i < 11; i++) {
						if ((sbyte) mode == 1) {
							app.renzoku_wep_rare_save[i] = (short) gatya_item_generate(app, 0, 0, app.generate_data);
						} else {
							app.renzoku_wep_rare_save[i] = (short) gatya_item_generate(app, 0, app.selOpt + 1, app.generate_data);
						}
						result_rare = result_rare >= app.renzoku_wep_rare_save[i] ? result_rare : app.renzoku_wep_rare_save[i];
						if (app.renzoku_wep_rare_save[i] >= 2) {
							app.gatya_rare_cnt++;
						}
						// In seed mode generate_data[0] is the pair count, so this slot stores
						// that count rather than an item id.
						app.renzoku_wep_idx_save[i] = app.generate_data[0];
						int num = 1;
						int j;
						// Grants each pair with item_chk_cnt set to its count. The displayed text
						// and num keep only the last pair's item.
						for (j = 0; j < app.generate_data[0]; j++) {
							app.renzoku_item_no_save[i, j] = app.generate_data[2 + j * 2];
							app.renzoku_item_num_save[i, j] = app.generate_data[3 + j * 2];
							app.item_chk_cnt = app.generate_data[3 + j * 2];
							item_chk(app, app.generate_data[2 + j * 2], 1);
							if (japan) {
								app.code_put_work_str[0] = item_nam_tbl[app.generate_data[2 + j * 2]];
							} else {
								app.code_put_work_str[0] = e_item_nam_tbl[app.generate_data[2 + j * 2]];
							}
							num = app.generate_data[2 + j * 2];
						}
						int lvl = (sbyte) mode != 1 ? app.renzoku_wep_rare_save[i] + 1 : app.renzoku_wep_rare_save[i];
						Gatya.Item gatya_item = new Gatya.Item(lvl, num);
						gatya_item.text = app.code_put_work_str[0];
						GatyaObject.SetItemList(gatya_item);
					}
					rare_work = result_rare;
					ret_wep_idx = 0;
					kakin_dat_add(app, gatya_10_price_tbl[2] * -1, 0);
				}
				GatyaObject.StartAnimation();
				// Writes the game to slot sys_save[4], or to the next slot up when that value is 3
				// or more, then always to slot 3. After that it saves kakin_hensu and requests a
				// notify-save.
				time = now_get_game_time(app);
				ticket_zero = false;
				app.startGameTime = currentTimeMillis();
				if (app.sys_save[4] < 3) {
					game_save(app, time, app.sys_save[4]);
				} else {
					game_save(app, time, app.sys_save[4] + 1);
				}
				game_save(app, time, 3);
				data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
				requestNotifySaveNow(app, false, false, true);
			} else {
				// Single-draw path. The draw is shown with one 2D sprite chosen by rarity rather
				// than through GatyaObject.
				draw_2d_req_init(app);
				if (app.kakin_gatya_mode == 0) {
					if ((sbyte) mode == 1) {
						rare_work = (short) gatya_item_generate(app, 0, 0, app.generate_data);
						item_chk(app, 360, 0);
						Update_Counter(app, 1073, 1);
					} else {
						rare_work = (short) gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
						// Points are charged only outside events and when no ticket is held. The
						// ticket itself is used up further down, after the save.
						if (app.gatya_event_flg == 0 && GetTicket(app) <= 0) {
							kakin_dat_add(app, gatya_price_tbl[app.selOpt] * -1, 0);
						}
						Update_Counter(app, 1073, 1);
					}
					// Sprite id is 5182 plus the level, with 1 more added unless kakin_gatya_flg
					// is 1. Seed draws use 5187 as their base.
					if (app.kakin_gatya_flg == 1) {
						draw_2d_req(app, 5182 + rare_work, 480 + screen_ofx, 320 + screen_ofy, 0);
					} else {
						draw_2d_req(app, 5182 + rare_work + 1, 480 + screen_ofx, 320 + screen_ofy, 0);
					}
					// An accessory result returns 0 as its weapon index and only records the item
					// id.
					if (app.generate_data[0] >= 180) {
						ret_wep_idx = 0;
						app.renzoku_wep_idx_save[0] = app.generate_data[0];
						item_chk(app, app.renzoku_wep_idx_save[0], 1);
					} else {
						if (app.generate_data[2] == 1) {
							ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4]});
						} else if (app.generate_data[2] == 2) {
							ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6]});
						} else if (app.generate_data[2] == 3) {
							ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8]});
						} else {
							ret_wep_idx = add_have_wep_item(app, app.generate_data[0], 0, new short[]{app.generate_data[1], app.generate_data[3], app.generate_data[4], app.generate_data[5], app.generate_data[6], app.generate_data[7], app.generate_data[8], app.generate_data[9], app.generate_data[10]});
						}
						app.renzoku_wep_idx_save[0] = ret_wep_idx;
					}
				} else {
					if ((sbyte) mode == 1) {
						// Not possible
					} else {
						// Seed single draws always roll rank 1 and cost gatya_price_tbl[3],
						// whatever selOpt holds.
						rare_work = (short) gatya_item_generate(app, 0, 1, app.generate_data);
						if (app.gatya_event_flg == 0 && GetTicket(app) <= 0) {
							kakin_dat_add(app, gatya_price_tbl[3] * -1, 0);
						}
					}
					if (app.kakin_gatya_flg == 1) {
						draw_2d_req(app, 5187 + rare_work, 480 + screen_ofx, 320 + screen_ofy, 0);
					} else {
						draw_2d_req(app, 5187 + rare_work + 1, 480 + screen_ofx, 320 + screen_ofy, 0);
					}
					// Grants every pair. renzoku_wep_idx_save[0] ends up holding the last pair's
					// item id.
					for (i = 0; i < app.generate_data[0]; i++) {
						app.item_chk_cnt = app.generate_data[3 + i * 2];
						item_chk(app, app.generate_data[2 + i * 2], 1);
						app.renzoku_wep_idx_save[0] = app.generate_data[2 + i * 2];
					}
					ret_wep_idx = 0;
				}
				// Event draws skip the save and ticket handling entirely.
				if (app.gatya_event_flg == 0) {
					time = now_get_game_time(app);
					app.startGameTime = currentTimeMillis();
					if (app.sys_save[4] < 3) {
						game_save(app, time, app.sys_save[4]);
					} else {
						game_save(app, time, app.sys_save[4] + 1);
					}
					game_save(app, time, 3);
					
					ticket_zero = false;
					// Uses up one ticket when any remain and kakin_gatya_flg is not 1. ticket_zero
					// is set when that was the last ticket.
					if (GetTicket(app) > 0 && app.kakin_gatya_flg != 1 && app.gatya_event_flg == 0) {
						AddTicket(app, -1);
						item_chk(app, 373, 0);
						if (GetTicket(app) == 0) {
							ticket_zero = true;
						}
					} else {
						// 起動時にロードして表示を更新するために保存
						data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
					}
					requestNotifySaveNow(app, false, false, true);
				}
			}
		} else {
			// Test roll: generate_data is filled exactly as for a real draw, but nothing is
			// granted or charged.
			if (app.kakin_gatya_mode == 0) {
				if ((sbyte) mode == 1) {
					rare_work = (short) gatya_item_generate(app, 0, 0, app.generate_data);
				} else {
					rare_work = (short) gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
				}
			} else {
				if ((sbyte) mode == 1) {
					// Not possible
				} else {
					rare_work = (short) gatya_item_generate(app, 0, 1, app.generate_data);
				}
			}
			ret_wep_idx = -1;
		}
		return rare_work;
	}

	/// <summary>
	/// Sets the horizontal overlay drift: 4 or 8 when scr_hensu[299] is 0 or below, depending on
	/// scr_flg[KEY_DIR_23], and 5 otherwise. vec 0 negates the value, vec 2 keeps it positive, and
	/// every other vec gives 0. For example, vec 0 with scr_hensu[299] at 3 gives -5.
	/// </summary>
	private void map_top_obj_wind_set(GameLib app, int vec) {
		app.map_top_obj_wind = 0;
		if (vec == 0 || vec == 2) {
			if (app.scr_hensu[299] <= 0) {
				if (app.scr_flg[KEY_DIR_23] == 0) {
					app.map_top_obj_wind = 4;
				} else {
					app.map_top_obj_wind = 8;
				}
			} else {
				app.map_top_obj_wind = 5;
			}
			if (vec == 0) {
				app.map_top_obj_wind *= -1;
			}
		}
	}

	/// <summary>
	/// Returns the first stop rectangle holding (x, y). Each rectangle is [left, top, right,
	/// bottom] with the right and bottom edges excluded, so x = 10 lies outside {0,0,10,10}. When
	/// no rectangle matches it returns 0, the same value as a hit on rectangle 0.
	/// </summary>
	private int map_stop_area_chk(GameLib app, int x, int y) {
		int i;
		int ret = 0;
		for (i = 0; i < app.scr_stop_cnt; i++) {
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2]
					&& y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
				ret = i;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Same test as map_stop_area_chk, except that no match returns -1, so a miss can be told apart
	/// from rectangle 0.
	/// </summary>
	private int map_stop_area_chk2(GameLib app, int x, int y) {
		int i;
		int ret = -1;
		for (i = 0; i < app.scr_stop_cnt; i++) {
			if (x >= app.scr_stop[i][0] && x < app.scr_stop[i][2]
					&& y >= app.scr_stop[i][1] && y < app.scr_stop[i][3]) {
				ret = i;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Marks all 400 slots free with use = -1, then decides through map_top_obj_chk whether the
	/// overlay is active at the player's current position.
	/// </summary>
	private void map_top_obj_init(GameLib app) {
		app.map_top_obj_on = 0;
		app.map_top_obj_make_time = 0;
		app.map_top_obj_make_time_max = 0;
		app.map_top_obj_type = 0;
		app.map_top_obj_mode = 0;
		app.map_top_obj_sub_time = 0;
		for (int i = 0; i < 400; i++) {
			app.map_top_obj_use[i] = -1;
			app.map_top_obj_x[i] = 0;
			app.map_top_obj_y[i] = 0;
			app.map_top_obj_ptn[i] = -1;
		}
		map_top_obj_chk(app);
	}

	/// <summary>
	/// Takes the first free slot, starts it with full alpha (100) and zero time and work, and
	/// returns its index. Returns -1 without changing anything when all 400 slots are in use.
	/// </summary>
	private int map_top_obj_make(GameLib app, int type, int x, int y, int ptn, int spdx, int spdy) {
		int i;
		for (i = 0; i < 400; i++) {
			if (app.map_top_obj_use[i] == -1) {
				break;
			}
		}
		if (i < 400) {
			app.map_top_obj_use[i] = (sbyte) type;
			app.map_top_obj_x[i] = x;
			app.map_top_obj_y[i] = y;
			app.map_top_obj_ptn[i] = ptn;
			app.map_top_obj_spdx[i] = spdx;
			app.map_top_obj_spdy[i] = spdy;
			app.map_top_obj_time[i] = 0;
			app.map_top_obj_alpha[i] = 100;
			app.map_top_obj_work[i] = 0;
			return i;
		}
		return -1;
	}

	/// <summary>
	/// When scr_hensu[299] is 0 or below, the overlay is switched on with type 0. Otherwise row
	/// scr_hensu[299] - 1 of top_obj_make_area_tbl is used: element 0 is the type and the remaining
	/// elements are stop-area indices. Since map_stop_area_chk is used, a position outside every
	/// area counts as area 0.
	/// </summary>
	private void map_top_obj_chk(GameLib app) {
		int j, i;
		sbyte on_flg = 0;
		if (app.scr_hensu[299] <= 0) {
			app.map_top_obj_on = 1;
			app.map_top_obj_type = 0;
			return;
		}
		i = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		for (j = 1; j < top_obj_make_area_tbl[app.scr_hensu[299] - 1].Length; j++) {
			if (top_obj_make_area_tbl[app.scr_hensu[299] - 1][j] == i) {
				on_flg = 1;
				app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299] - 1][0];
				break;
			}
		}
		app.map_top_obj_on = on_flg;
	}
}
