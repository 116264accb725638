using UnityEngine;

public partial class gameSystem {
	// The lines describing quests 0-95 (the quest log, the world map's current quest); a
	// subquest's lines 5 and 6 are its reward when it has seven or more (gameSystem_menu_quest_draw_records.cs).
	private string[][]		quest_setumei_tbl = quest_tbl_make(new string[][] { new string[] { "村の南東の道から野原へ出られる。", "野原にはモンスターがすんでいる。" } });
	private string[][]		e_quest_setumei_tbl = quest_tbl_make(new string[][] { new string[] { "The road south-east of the village", "leads to the field, where monsters live." } });
	private int[]			world_map_img_tbl;
	// The monster book's habitats (monster_dat_tbl2 column 5): x, y on the world map and the world.
	// One is shipped: the field's point (world_point_tbl2, world 0), where every monster lives.
	private short[,]		seisoku_point_tbl = { { 600, 300, 0 } };
	private int[][]			world_point_tbl;
	private int[]			point_col_tb;
	private short[,]		world_point_str_pos_tbl;
	private short[][]		map_pos_tbl;
	// Encounter steps per map from map 1 up ({base, least}, the base above the least;
	// encounter_init): row 0 is the world map's place, which encounter_init does not read.
	private sbyte[][]		encount_hosuu_tbl = { new sbyte[] { 25, 19 }, new sbyte[] { 25, 19 }, new sbyte[] { 20, 10 } };
	// The habitats' names: the field's place name (mini_map_str).
	private string[]		seisoku_point_name = { "しずかな野原" };
	private string[]		e_seisoku_point_name = { "Quiet Field" };
	// The questions of the menus' choice windows and their answers, by row (sel_window_draw).
	// Rows 8 and 9 are the option screen's resets (gameSystem_menu_option_draw_setting.cs menu_option_draw): answer 1 (the right
	// button) is yes.
	private string[][]		menu_sel_str_tbl = {
		null, null, null, null,
		new string[] { "タイトルに戻りますか？" },		// 4 system menu: return to the title (gameSystem_menu_sys_kakin_shop.cs menu_sys_draw)
		null, null, null,
		new string[] { "ＢＧＭと効果音の音量を", "初期値に戻しますか？" },
		new string[] { "すべての設定を", "初期値に戻しますか？" },
		new string[] { "誰に使いますか？" },		// 10 item menu: use on whom? (gameSystem_cock_wrt_overlay.cs; the answers are the party)
		new string[] { "使いますか？" },		// 11 item menu: an item for the whole party (gameSystem_cock_wrt_overlay.cs): answer 1 uses it
		new string[] { "どちらのエイユウと", "入れ替えますか？" },		// 12 buddy book: a freed buddy takes the party's first or second buddy place (gameSystem_menu_zukan_ctrl.cs, scr_hensu[248 + answer])
		new string[] { "最強装備にしますか？" },		// 13 equipment: the strongest for the member shown (gameSystem_menu_equip.cs)
		new string[] { "全員を最強装備にしますか？" },		// 14 equipment: the strongest for the whole party
		new string[] { "この場所から", "脱出しますか？" },		// 15 map escape (gameSystem_mem_init_cock_waku.cs, gameSystem_gctrl_player_main.cs riremito)
		null, null,
		new string[] { "購入しますか？" },		// 18 shop: buy? (gameSystem_cock_wrt_overlay.cs, the code writes the total below; 19 sells)
		new string[] { "", "よろしいですか？" },		// 19 a plain confirmation, shared (KEY_DIR_5 / KEY_DIR_MAX): the shop's sale (gameSystem_cock_wrt_overlay.cs) and the farm's setting of an empty room (gameSystem_menu_farm_draw.cs formats [0] with the kind)
		new string[] { "交換しますか？" },		// 20 shop: exchange for medals?
		null, null, null,
		new string[] { "選んだ武器を捨てますか？" },		// 24 item menu: discard the marked weapons? (gameSystem_menu_item_ctrl_draw.cs)
		new string[] { "壺ボーナス敵を", "呼び寄せますか？" },		// 25 monster lure (gameSystem_mayose_tougijyou.cs mayose_draw): the jars
		new string[] { "戦闘を開始しますか？" },		// 26 monster lure: fight now
		new string[] { "岩ボーナス敵を", "呼び寄せますか？" },		// 27 monster lure: the blocks
		null, null,
		new string[] { "誰の名前を変えますか？" },		// 30 name entry (gameSystem_name_input_ctrl_draw.cs): whose name? (the answers are the party)
		new string[] { "この名前でよろしいですか？" },		// 31 name entry: take the name
		new string[] { "名前の入力をやめますか？" },		// 32 name entry: stop
		new string[] { "誰の武器を強化しますか？" },		// 33 customise: upgrade (gameSystem_menu_custom_draw.cs; the answers are the party)
		new string[] { "誰の武器に効果を移植しますか？" },		// 34 customise: transfer an effect
		new string[] { "この素材で強化しますか？" },		// 35 customise: confirm the upgrade; answer 1 upgrades (gameSystem_menu_custom_ctrl.cs)
		new string[] { "効果を移植しますか？" },		// 36 customise: confirm the transfer
		new string[] { "この効果を削除しますか？" },		// 37 customise: confirm deleting an effect
		null, null,
		new string[0],		// 40 the gacha's "play again?" (gameSystem_kakin_menu_draw.cs): the code writes the question itself
		new string[] { "", "に移動しますか？" },		// 41 world map: [1] follows the place name (gameSystem_world_draw_image_set.cs)
		null, null,
		new string[] { "お立ち台をどうしますか？" },		// 44 farm: a stand with a buddy (gameSystem_menu_farm_draw.cs): 1 its effects, 2 change the buddy (gameSystem_menu_farm_ctrl.cs)
		null,
		new string[] { "どの効果を削除しますか？" },		// 46 customise: pick one of the weapon's (up to four) effects
		new string[0],		// 47 the gacha's ticket confirm (gameSystem_kakin_menu_draw.cs)
		new string[0],		// 48 the gacha's confirm (gameSystem_kakin_menu_draw.cs)
		new string[] { "誰のお気に入り武器を設定しますか？" },		// 49 customise: favourites, by the four heroes (gameSystem_menu_custom_ctrl.cs wep_list_set(show_chr))
		null,
		new string[] { "このお種を", "植えますか？" },		// 51 farm: plant the chosen seed (gameSystem_menu_farm_draw.cs)
		new string[] { "加速器Σを{0}個使って", "すぐに収穫しますか？" },		// 52 farm: a planter's accelerator ({0} the count)
		new string[] { "ジェムを１００個使って", "この部屋を解放しますか？" },		// 53 farm: unlock a room (gameSystem_menu_farm_ctrl.cs takes 100 gems)
		new string[] { "ジェムを１００個使って", "リング枠を解放しますか？" },		// 54 equipment: unlock a member's third ring slot (gameSystem_menu_equip.cs takes 100 gems)
		null, null,
		new string[] { "{0}に", "入れ替えますか？" },		// 57 farm: put another kind ({0}) into a room
		null,
		new string[] { "加速器Σを{0}個使って", "すぐに帰還させますか？" },		// 59 farm: a dispatch's accelerator
		null, null, null,
		new string[] { "交換しますか？" },		// 63 the gem shop's exchange (gameSystem_cock_wrt_overlay.cs); the code writes the total below
	};
	private string[][]		e_menu_sel_str_tbl = {
		null, null, null, null,
		new string[] { "Return to the title?" },		// 4 system menu: return to the title
		null, null, null,
		new string[] { "Return the BGM and sound effect volumes", "to their defaults?" },
		new string[] { "Return all settings", "to their defaults?" },
		new string[] { "Use on whom?" },		// 10 item menu: use on whom?
		new string[] { "Use it?" },		// 11 item menu: an item for the whole party
		new string[] { "Which buddy will", "this one replace?" },		// 12 buddy book: the first or second buddy place
		new string[] { "Equip the strongest equipment?" },		// 13 equipment: the member shown
		new string[] { "Equip the whole party", "with the strongest equipment?" },		// 14 equipment: the whole party
		new string[] { "Escape from", "this place?" },		// 15 map escape
		null, null,
		new string[] { "Buy?" },		// 18 shop: buy
		new string[] { "", "Are you sure?" },		// 19
		new string[] { "Exchange?" },		// 20 shop: exchange
		null, null, null,
		new string[] { "Discard the selected weapons?" },		// 24 item menu: discard the marked weapons?
		new string[] { "Summon the bonus jars?" },		// 25 monster lure: the jars
		new string[] { "Start the battles?" },		// 26 monster lure: fight now
		new string[] { "Summon the bonus blocks?" },		// 27 monster lure: the blocks
		null, null,
		new string[] { "Whose name will you change?" },		// 30 name entry: whose name?
		new string[] { "Is this name all right?" },		// 31 name entry: take the name
		new string[] { "Stop entering the name?" },		// 32 name entry: stop
		new string[] { "Whose weapon will you upgrade?" },		// 33
		new string[] { "Whose weapon will take the effect?" },		// 34
		new string[] { "Upgrade with these materials?" },		// 35
		new string[] { "Transfer the effect?" },		// 36
		new string[] { "Delete this effect?" },		// 37
		null, null,
		new string[0],		// 40 the gacha's "play again?"
		new string[] { "", "Travel here?" },		// 41 world map
		null, null,
		new string[] { "What will you do with the stand?" },		// 44
		null,
		new string[] { "Which effect will you delete?" },		// 46
		new string[0],		// 47 the gacha's ticket confirm
		new string[0],		// 48 the gacha's confirm
		new string[] { "Whose favorite weapons will you set?" },		// 49
		null,
		new string[] { "Plant", "this seed?" },		// 51
		new string[] { "Use {0} Accelerator(s)", "to harvest now?" },		// 52
		new string[] { "Use 100 Gems", "to unlock this room?" },		// 53
		new string[] { "Use 100 Gems", "to unlock the ring slot?" },		// 54
		null, null,
		new string[] { "Replace it with {0}?", "" },		// 57
		null,
		new string[] { "Use {0} Accelerator(s)", "to return now?" },		// 59
		null, null, null,
		new string[] { "Exchange?" },		// 63 the gem shop's exchange
	};
	private string[][]		menu_sel_ans_str_tbl = {
		null, null, null, null,
		new string[] { "いいえ", "はい" },		// 4 answer 1 returns to the title
		null,
		new string[] { "いいえ", "はい" },		// 6 save to a slot? (gameSystem_menu_save_load_ctrl.cs menu_save_draw)
		new string[] { "いいえ", "はい" },		// 7 load a slot? (gameSystem_menu_load_draw_option.cs menu_load_draw)
		new string[] { "いいえ", "はい" },
		new string[] { "いいえ", "はい" },
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 10 the party members in order (get_pname_chg %In)
		new string[] { "いいえ", "はい" },		// 11 answer 1 uses the item
		new string[] { "１人目", "２人目" },		// 12 the party's two buddy places in order
		new string[] { "いいえ", "はい" },		// 13 answer 1 equips
		new string[] { "いいえ", "はい" },		// 14 answer 1 equips
		new string[] { "いいえ", "はい" },		// 15 map escape: answer 1 is yes
		null, null,
		new string[] { "いいえ", "はい" },		// 18 shop: answer 1 buys
		new string[] { "いいえ", "はい" },		// 19 answer 1 is yes
		new string[] { "いいえ", "はい" },		// 20 shop: answer 1 exchanges
		new string[] { "隊列", "作戦", "エイユウ図鑑" },		// 21 the strategy page tabs (gameSystem_menu_sys_kakin_shop.cs menu_senryaku_draw)
		null, null,
		new string[] { "いいえ", "はい" },		// 24 answer 1 discards
		new string[] { "いいえ", "はい" },		// 25 monster lure: answer 1 calls them
		new string[] { "いいえ", "はい" },		// 26 answer 1 fights
		new string[] { "いいえ", "はい" },		// 27 answer 1 calls them
		null, null,
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 30 name entry: the party members
		new string[] { "いいえ", "はい" },		// 31 answer 1 takes the name
		new string[] { "いいえ", "はい" },		// 32 answer 1 stops
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 33 the party members
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 34 the party members
		new string[] { "いいえ", "はい" },		// 35 answer 1 is yes
		new string[] { "いいえ", "はい" },		// 36 answer 1 is yes
		new string[] { "いいえ", "はい" },		// 37 answer 1 is yes
		null, null,
		new string[] { "やめる", "挑戦する" },		// 40 the gacha's "play again?": answer 1 plays
		new string[] { "はい" },		// 41 world map: the one answer goes
		null, null,
		new string[] { "やめる", "効果を見る", "入れ替える" },		// 44
		null,
		new string[] { "効果１", "効果２", "効果３", "効果４" },		// 46 the weapon slots in order
		new string[] { "やめる", "挑戦する" },		// 47 the gacha's ticket confirm: answer 1 plays
		new string[] { "やめる", "挑戦する" },		// 48 the gacha's confirm: answer 1 plays
		new string[] { "%P0", "%P1", "%P2", "%P3" },		// 49 the four heroes
		null,
		new string[] { "いいえ", "はい" },		// 51 answer 1 plants
		new string[] { "いいえ", "はい" },		// 52
		new string[] { "いいえ", "はい" },		// 53
		new string[] { "いいえ", "はい" },		// 54 answer 1 unlocks
		null, null,
		new string[] { "いいえ", "はい" },		// 57
		null,
		new string[] { "いいえ", "はい" },		// 59
		null, null, null,
		new string[] { "いいえ", "はい" },		// 63 the gem shop's exchange: answer 1 buys
		new string[] { "いいえ", "ここにセーブする" },		// 64 the gem shop's save: "use slot n?" (gameSystem_menu_save_load_ctrl.cs); [1] is also the save button (save_item_draw)
	};
	private string[][]		e_menu_sel_ans_str_tbl = {
		null, null, null, null,
		new string[] { "No", "Yes" },		// 4 answer 1 returns to the title
		null,
		new string[] { "No", "Yes" },		// 6 save to a slot? (gameSystem_menu_save_load_ctrl.cs menu_save_draw)
		new string[] { "No", "Yes" },		// 7 load a slot? (gameSystem_menu_load_draw_option.cs menu_load_draw)
		new string[] { "No", "Yes" },
		new string[] { "No", "Yes" },
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 10 the party members
		new string[] { "No", "Yes" },		// 11 answer 1 uses the item
		new string[] { "First", "Second" },		// 12 the party's two buddy places in order
		new string[] { "No", "Yes" },		// 13 answer 1 equips
		new string[] { "No", "Yes" },		// 14 answer 1 equips
		new string[] { "No", "Yes" },		// 15 map escape
		null, null,
		new string[] { "No", "Yes" },		// 18 shop: answer 1 buys
		new string[] { "No", "Yes" },		// 19
		new string[] { "No", "Yes" },		// 20 shop: answer 1 exchanges
		new string[] { "Formation", "Tactics", "Buddy Book" },		// 21
		null, null,
		new string[] { "No", "Yes" },		// 24 answer 1 discards
		new string[] { "No", "Yes" },		// 25 monster lure: answer 1 calls them
		new string[] { "No", "Yes" },		// 26 answer 1 fights
		new string[] { "No", "Yes" },		// 27 answer 1 calls them
		null, null,
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 30 name entry: the party members
		new string[] { "No", "Yes" },		// 31 answer 1 takes the name
		new string[] { "No", "Yes" },		// 32 answer 1 stops
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 33
		new string[] { "%I0", "%I1", "%I2", "%I3", "%I4", "%I5" },		// 34
		new string[] { "No", "Yes" },		// 35
		new string[] { "No", "Yes" },		// 36
		new string[] { "No", "Yes" },		// 37
		null, null,
		new string[] { "Quit", "Play" },		// 40 the gacha's "play again?"
		new string[] { "Yes" },		// 41 world map
		null, null,
		new string[] { "Cancel", "Effects", "Change" },		// 44
		null,
		new string[] { "Effect 1", "Effect 2", "Effect 3", "Effect 4" },		// 46
		new string[] { "Quit", "Play" },		// 47 the gacha's ticket confirm
		new string[] { "Quit", "Play" },		// 48 the gacha's confirm
		new string[] { "%P0", "%P1", "%P2", "%P3" },		// 49
		null,
		new string[] { "No", "Yes" },		// 51
		new string[] { "No", "Yes" },		// 52
		new string[] { "No", "Yes" },		// 53
		new string[] { "No", "Yes" },		// 54 answer 1 unlocks
		null, null,
		new string[] { "No", "Yes" },		// 57
		null,
		new string[] { "No", "Yes" },		// 59
		null, null, null,
		new string[] { "No", "Yes" },		// 63 the gem shop's exchange
		new string[] { "No", "Save here" },		// 64 the gem shop's save
	};
	// Place names by map id (world_point_tbl2 column 8).
	private static readonly string[]	mini_map_str = { "はじまりの村", "しずかな野原" };
	private static readonly string[]	e_mini_map_str = { "Starting Village", "Quiet Field" };


	//====================================== 属性 ====================================

	private void use_zoku_set(gameSystem.GameLib app, int chr, int mode) {
		int		i, j, idx;
		int []	zoku_hensu_tbl = {864 , 865 , 866 , 867 };

		app.use_zoku_max = 0;
		// For chr 6 and above the list stays empty.
		if( chr < 6 ) {
			if( mode == 0 || mode == 2 ) {
				for( i=0 ; i<4 ; i++ ) {
					// Each character has four consecutive slots from 864+chr*4. -1 marks an empty
					// slot, and repeated values are kept once.
					if( app.scr_hensu[zoku_hensu_tbl[i] + chr*4] != -1 ) {
						for( j=0 ; j<app.use_zoku_max ; j++ ) {
							if( app.use_zoku_tbl[j] == app.scr_hensu[zoku_hensu_tbl[i] + chr*4] ) {
								break;
							}
						}
						if( j == app.use_zoku_max ) {
							app.use_zoku_tbl[app.use_zoku_max++] = app.scr_hensu[zoku_hensu_tbl[i] + chr*4];
						}
					}
				}
				idx = btl_tairetu_idx_get(app, chr);
				// These equipment pieces or this effect replace the collected list with exactly 0,
				// 1, 2.
				if( chr_soubi_chk(app, idx, 236)!=0 || chr_soubi_chk(app, idx, 237)!=0 || chr_soubi_chk(app, idx, 238)!=0 || otachidai_kouka_chk(app, 27)!=0 ) {
					app.use_zoku_max = 0;
					app.use_zoku_tbl[app.use_zoku_max++] = 0;
					app.use_zoku_tbl[app.use_zoku_max++] = 1;
					app.use_zoku_tbl[app.use_zoku_max++] = 2;
				}
			}
			else {
				app.use_zoku_max = 0;
				app.use_zoku_tbl[app.use_zoku_max++] = 0;
				app.use_zoku_tbl[app.use_zoku_max++] = 1;
				app.use_zoku_tbl[app.use_zoku_max++] = 2;
			}
		}
	}


	//====================================== アイテム ====================================

	private void item_reset(gameSystem.GameLib app, int dsp, int retu, int mode) {
		int		line_max;
		int []	grp_tbl = {0 , 1 , 2 , 3 , 4 };

		app.have_item_list_max = 0;
		item_list_make(app, grp_tbl[app.selGrp]);
		if( mode == 0 ) {
			if( retu == 1 ) {
				line_max = app.have_item_list_max;
			}
			else {
				// Rounds the item count up to full rows. With 7 items and 3 per row this gives 9.
				line_max = (app.have_item_list_max + (retu-1)) / retu * retu;
			}
			if( line_max < dsp*retu ) {
				if( app.itemIdx > 0 && app.itemIdx == app.have_item_list_max ) {
					app.itemIdx--;
				}
			}
			else if( app.itemIdxSta + dsp*retu >= line_max ) {
				if( app.itemIdxSta + dsp*retu != line_max && app.have_item_list_max % retu == 0 ) {
					app.itemIdxSta -= retu;
					app.itemIdx -= retu;
				}
				if( app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max ) {
					app.itemIdx--;
				}
			}
		}
		else {
			if( app.have_item_list_max <= dsp*retu ) {
				app.itemIdxSta = 0;
			}
			else if( app.itemIdxSta + dsp*retu > app.have_item_list_max ) {
				// Snaps the first visible index to a page boundary. With 12 items and a page of 6,
				// a start of 12 lands on the count itself, so it backs off one page to 6.
				app.itemIdxSta = app.have_item_list_max / (dsp*retu) * (dsp*retu);
				if( app.itemIdxSta == app.have_item_list_max ) {
					app.itemIdxSta -= dsp*retu;
					app.itemIdx--;
				}
			}
			// Keeps the cursor inside a list that may have shrunk. With an empty list it is left
			// as is.
			while( app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max ) {
				app.itemIdx--;
			}
		}
	}

	// 所持数を返します。flgが0なら装備中の分も数えます。
	private int get_have_item_num(gameSystem.GameLib app, int item_no, int flg) {
		int		num;

		if( item_no < 0 ) {
			return 0;
		}
		// Items below 320 and items from 320 up are counted in two separate flag ranges.
		if( item_no < 320 ) {
			num = app.scr_flg[660 + item_no];
		}
		else {
			num = app.scr_flg[600 + item_no - 320];
		}
		// Mask 263 covers bits 1, 2, 4 and 256. The equip slot base is chosen by the first of bits
		// 2, 4, 256, 512 that is set, and defaults to 514.
		if( (item_dat_tbl[item_no][0] & 263)!=0 && flg == 0 ) {
			int		i;
			int		soubi_idx = 514;

			if( (item_dat_tbl[item_no][0] & 2)!=0 ) {
				soubi_idx = 522;
			}
			else if( (item_dat_tbl[item_no][0] & 4)!=0 ) {
				soubi_idx = 530;
			}
			else if( (item_dat_tbl[item_no][0] & 256)!=0 ) {
				soubi_idx = 466;
			}
			else if( (item_dat_tbl[item_no][0] & 512)!=0 ) {
				soubi_idx = 594;
			}
			for( i=0 ; i<6 ; i++ ) {
				int chr = app.scr_hensu[269 + i];
				// The party list ends at its first negative entry.
				if( chr < 0 ) {
					break;
				}
				if( app.scr_hensu[soubi_idx + chr] == item_no ) {
					num++;
				}
				// For the 530 kind, slots 466 and 594 also count toward the total.
				if( soubi_idx == 530 ) {
					if( app.scr_hensu[466 + chr] == item_no ) {
						num++;
					}
					if( app.scr_hensu[594 + chr] == item_no ) {
						num++;
					}
				}
			}
		}
		return num;
	}

	private int bos_pal_num_get(gameSystem.GameLib app, int img_no, int pal_ofs) {
		return -1;
	}


	//====================================== 移動 ====================================

    private bool move_play_chk(gameSystem.GameLib app, int num) {
        if (app.scr_msg_wait == 3 || app.mov_next_flg) {
            // && binds tighter than ||, so this is true whenever nothing is moving, or when the
            // player is in the move table and num is the player.
            if (app.move_act_flg == 0 || move_chr_chk(app, app.plyIdx) >= 0 && num == app.plyIdx) {
                return true;
            }
        }
        return false;
    }

    private bool move_char_chk(gameSystem.GameLib app, int num) {
        if (app.scr_msg_wait == 3 || app.mov_next_flg) {
            if (app.move_act_flg != 0 || move_chr_chk(app, num) >= 0) {
                return true;
            }
        }
        return false;
    }


    private void move_chr_init(gameSystem.GameLib app) {
        for (int i = 0; i < 16; i++) {
            app.MoveChr[i] = -1;
            app.move_pos_idx[i] = 0;
            app.move_pos_cnt[i] = 0;
            app.move_lop_flg[i] = 0;
            app.move_wait_time[i] = 0;
            app.move_alpha_spd[i] = 0;
        }
        app.move_act_flg = app.move_chr_cnt = 0;
        app.move_lop_chr = -1;
        app.move_aft_eve = -1; // 勝利後
        app.npc_eve_req = -1; // NPCイベント
    }


    private int move_chr_make_idx_get(gameSystem.GameLib app, int num) {
        // This returns -1 both when num is already registered and when all 16 slots are full. A
        // caller cannot tell those apart from a vanished NPC.
        int idx = move_chr_chk(app, num);
        if (idx == -1) {
            if (num < 190 && (app.gchr_flg[num] & 1) == 0) {
                return -1;
            }    // ＮＰＣが消えていた場合

            for (idx = 0; idx < 16; idx++) {
                if (app.MoveChr[idx] == -1) {
                    app.MoveChr[idx] = num;
                    app.move_chr_cnt++;
                    return idx;
                }
            }
        }

        return -1;
    }

    private int move_chr_chk(gameSystem.GameLib app, int num) {
        for (int idx = 0; idx < 16; idx++) {
            if (app.MoveChr[idx] == num) {
                return idx;
            }
        }
        return -1;
    }

    private void move_chr_kill(gameSystem.GameLib app, int num) {
        // The active count is rebuilt from scratch by counting the slots that survive, so it stays
        // right even if num was never registered.
        app.move_chr_cnt = 0;
        for (int idx = 0; idx < 16; idx++) {
            if (app.MoveChr[idx] == num) {
                if (num < 190) {
                    if (num == app.plyIdx) {
                        if (app.worpWalk != 0) {
                            app.worpWalk = 0;
                        }
                    }
                    if (app.move_aft_eve == num) {
                        // A pending after-move event is handed to npc_eve_req once that
                        // character's move ends.
                        app.npc_eve_req = app.move_aft_eve;
                        app.move_aft_eve = -1;
                    }
                    // Only real characters (below 190) get their saved speed back and their move
                    // direction realigned with their facing. Camera entries 200/201 skip this.
                    app.gchr_spd[num] = app.move_chr_spd_mem[idx];
                    app.gchr_move_muki[num] = app.gchr_muki[num];
                }
                app.MoveChr[idx] = -1;
                app.move_pos_idx[idx] = app.move_pos_cnt[idx] = 0;
                app.move_alpha_spd[idx] = 0;
            } else if (app.MoveChr[idx] != -1) {
                app.move_chr_cnt++;
            }
        }

        if (app.move_chr_cnt == 0) {
            app.move_act_flg = 0;
            app.move_lop_chr = -1;
        }
    }

    private void view_scrl_ctrl(gameSystem.GameLib app) {
        if (app.scr_msg_wait != 3 && app.mov_next_flg == false) return;

        // Camera entry 201 takes priority over 200. Only 201's points go through
        // scroll_base_*_get.
        int scl_chr = 201;
        int scl_idx = move_chr_chk(app, scl_chr);
        if (scl_idx == -1) {
            scl_chr = 200;
            scl_idx = move_chr_chk(app, scl_chr);
        }
        if (scl_idx != -1) {
            int mx;
            int my;
            int spx;
            int spy;
            if (app.view_x != app.view_object_x || app.view_y != app.view_object_y) {
                // The first line fills all four from the x delta, and the next line overwrites the
                // y pair. Each axis then steps at most view_spd toward the target, keeping its
                // sign: a delta of -25 with speed 8 moves -8.
                mx = my = spx = spy = (short)(app.view_object_x - app.view_x);
                my = spy = (short)(app.view_object_y - app.view_y);
                if (spx < 0) spx *= -1;
                if (spy < 0) spy *= -1;
                if (spx > app.view_spd) spx = app.view_spd;
                if (spy > app.view_spd) spy = app.view_spd;
                if (mx < 0) spx *= -1;
                if (my < 0) spy *= -1;
                app.view_x += spx;
                app.view_y += spy;
            } else {
                if (app.move_wait_time[scl_idx] > 0) {
                    app.move_wait_time[scl_idx]--;
                    // With scr_flg[136] at 2, waits at scroll points are cut short.
                    if (app.scr_flg[136] == 2) {
                        app.move_wait_time[scl_idx] = 0;
                    }
                } else if (app.move_pos_idx[scl_idx] < app.move_pos_cnt[scl_idx]) {
                    int view_x = app.move_pos_x[scl_idx][app.move_pos_idx[scl_idx]];
                    int view_y = app.move_pos_y[scl_idx][app.move_pos_idx[scl_idx]];
                    if (scl_chr == 201) {
                        view_x = scroll_base_x_get(app, view_x, 60);
                        view_y = scroll_base_y_get(app, view_y, 60);
                    }
                    app.view_object_x = view_x;
                    app.view_object_y = view_y;
                    if (app.move_jmp[scl_idx][app.move_pos_idx[scl_idx]] != 0) {
                        app.view_x = view_x;
                        app.view_y = view_y;
                    }
                    app.view_spd = app.move_spd[scl_idx][app.move_pos_idx[scl_idx]];
                    app.move_wait_time[scl_idx] = app.move_wait[scl_idx][app.move_pos_idx[scl_idx]];
                    app.move_pos_idx[scl_idx]++;
                    // The entry is freed in the same frame once the last point needs no wait and
                    // the view is already there. Otherwise the branch below frees it on a later
                    // frame.
                    if (app.move_lop_flg[scl_idx] == 0 && app.move_wait_time[scl_idx] == 0 && app.move_pos_idx[scl_idx] >= app.move_pos_cnt[scl_idx] && app.view_x == app.view_object_x && app.view_y == app.view_object_y) {
                        move_chr_kill(app, scl_chr);
                    }
                } else if (app.move_lop_flg[scl_idx] != 0) {
                    app.move_pos_idx[scl_idx] = 0;
                } else {
                    move_chr_kill(app, scl_chr);
                }
            }
        }

    }


	//====================================== 世界マップ ====================================

	private void world_map_show_init(gameSystem.GameLib app) {
		int map_no;

		map_no = get_now_world(app);
		// zukan_jump_flg holds a map number plus one, and 0 means a normal visit.
		if (app.zukan_jump_flg > 0) {
			map_no = app.zukan_jump_flg - 1;
		}
		image_ptn_set_name_png(app,"set",1 , null , -1 , world_map_img_tbl[map_no] , KEY_ALL_WORK_IDX) ;
		
		app.map_scale_f = 0.057763531f;
		app.map_scale_f2 = 0.054880952f;
		
		app.scr_hensu[765] = (short)get_now_quest(app, app.scr_flg, 0); //現在のクエスト番号
	}

	private void world_map_show(gameSystem.GameLib app){
		int Layername;
		int		wc, i, px, py, col;
		int		map_left = 75, map_top = 119;
		int		map_ofx = 0, map_ofy = 0;

		int map_no = get_now_world(app);
		if(app.zukan_jump_flg != 0) {
			map_no = app.zukan_jump_flg - 1;
		}

		
		//
		// メニュー背景
		//　
		int gen_lv;
		gen_lv = 100;
		
		// Bit 1048576 of mnuFlg switches the screen to the fast-travel list, where the map is
		// drawn at 70% from (200,48). Point positions there are scaled by 70/100 to match.
		bool is_FirstisOpen = (app.mnuFlg & 1048576)==0 && app.zukan_jump_flg==0;
		if( is_FirstisOpen ) {
			draw_menu_back(app);
		}
		else {
			if(app.genCnt>=3){
				return;
			}
			else{
				// Fade-in: genCnt 0 uses a fixed alpha of 178 at full strength, and from genCnt 3
				// on nothing is drawn. Alpha goes in the top byte of the ARGB value.
				gen_lv = (3-app.genCnt)*KEY_DIR_16;
				Layername = 255*gen_lv/100;
				if(app.genCnt==0) {
					Layername = 178;
					gen_lv = 100;
				}

				fillRectRGB(-screen_ofx, 0, screen_width, 640, (Layername & 0xFF) << 24, 0, 1);
			}
		}


		//
		// マップ画像
		//　
		if((app.mnuFlg & 1048576) == 0){
			SprReqSub(shared_data.all_img[1], map_left-1, map_top, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, gen_lv, 100);
		}
		else {
			SprReqSub(shared_data.all_img[1], 200, 48, -1, -1, -1, -1, 0, 0, 70, 70, 0, -1, 0, gen_lv, 100);
		}
		
		//
		// 上部のクエスト説明
		//　
		if ((app.mnuFlg & 1048576) == 0) {
			window_draw(app, 6, 8, 948, 132,(short) 16 , (short)0 , (short)100);
			__setColor(app, 0xffffff);	//文字色白
			setShadowColor (app, 0);   //縁取り(第二引数が文字の縁取りの色)
			if (app.zukan_jump_flg == 0) {	//通常
				if (app.scr_hensu [765] >= 0) {
					if(japan){
						for( i=0 ; i<quest_setumei_tbl[app.scr_hensu[765]].Length ; i++ ) {
							drawString_sub (app, get_quest_setumei_chg(app, quest_setumei_tbl[app.scr_hensu[765]][i]), 480, 16+i*30, 9 );
						}
					}
					else{
						for( i=0 ; i<e_quest_setumei_tbl[app.scr_hensu[765]].Length ; i++ ) {
							drawString_sub (app, get_quest_setumei_chg(app, e_quest_setumei_tbl[app.scr_hensu[765]][i]), 480, 16+i*30, 9 );
						}
					}
				}
			}
			else {
				if(japan){
					drawString_sub (app, seisoku_point_name[app.monster_dat_tbl[0][5]] , 480 , 62 , 9 );
				}
				else{
					drawString_sub (app, e_seisoku_point_name[app.monster_dat_tbl[0][5]] , 480 , 62 , 9 );
				}
			}
		}
		
		
		__setColor(app, 0xF1E1C7);
		setShadowColor (app, 0);   //黒色塗りつぶし
		wc = world_point_tbl.Length;
		if ((app.mnuFlg & 1048576) == 0) {
			// Markers are drawn in one pass and names in a second, so no marker covers a name.
			for( i=0 ; i<wc ; i++ ) {
				if( world_point_tbl[i][0] >=0 && world_point_tbl[i][1] >=0 && map_no==world_point_tbl[i][4]) {
					// A point shows only once its bit, numbered from 1, is set in the bit field at
					// scr_hensu[312].
					if( sint_bit_get(app,app.scr_hensu , 312,3,i+1)!=0 ) {
						px = world_point_tbl[i][0] + map_left + map_ofx;
						py = world_point_tbl[i][1] + map_top + map_ofy;
						if(world_point_tbl[i][2] >= 0) {
							draw_ptn(app, ((int)point_col_tb[world_point_tbl[i][2]]) , px-get_ptn_width(app, ((int)point_col_tb[world_point_tbl[i][2]]))/2 , py-get_ptn_height(app, ((int)point_col_tb[world_point_tbl[i][2]]))/2  );
						}
					}
				}
			}
			for( i=0 ; i<wc ; i++ ) {
				if( world_point_tbl[i][0] >=0 && world_point_tbl[i][1] >=0 && map_no==world_point_tbl[i][4]) {
					if( sint_bit_get(app,app.scr_hensu , 312,3,i+1)!=0 ) {
						px = world_point_tbl[i][0] + map_left + map_ofx;
						py = world_point_tbl[i][1] + map_top + map_ofy;
						if( world_point_tbl[i][3]!=0 ) {
							if(japan){
								drawString_sub (app, mini_map_str[i], px + world_point_str_pos_tbl[i,0], py + world_point_str_pos_tbl[i,1], 9 );
							}
							else{
								drawString_sub (app, e_mini_map_str[i], px + world_point_str_pos_tbl[i,0], py + world_point_str_pos_tbl[i,1], 9 );
							}
						}
					}
				}
			}
		} 
		else {
			//ショップ画面の背景枠、戻るボタン、戻るボタン上の線等
			dram_area_set(0,330,350,280,300,400,362);
			dram_roll_item_draw(app,0,330,350,ref app.menu_idx_start,0,0);
			setFont(0,16);
			for (i = 0; i < app.mnuMax; i++) {
				px = 200 + world_point_tbl [app.shop_item_list [i]] [0] * 70 / 100;
				py = 48 + world_point_tbl [app.shop_item_list [i]] [1] * 70 / 100;

				col = 100;
				if (app.shop_item_list [i] == app.shop_item_list [app.selOpt] && drag_button_stat_chk (0) == 0) {
					col = icade_col_par_get (0);
				}
				draw_ptn_sub2 (app, point_col_tb [world_point_tbl [app.shop_item_list [i]] [2]], px - get_ptn_width (app, point_col_tb [world_point_tbl [app.shop_item_list [i]] [2]]) * 70 / 100 / 2, py - get_ptn_height (app, point_col_tb [world_point_tbl [app.shop_item_list [i]] [2]]) * 70 / 100 / 2, 70, 70, 0, 100, col, 0, 0, 0, 0, 0, 0);

				if (world_point_tbl [app.shop_item_list [i]] [3] != 0) {
					if (japan) {
						drawString_sub (app, mini_map_str [app.shop_item_list [i]], px + world_point_str_pos_tbl [app.shop_item_list [i], 2] * 70 / 100, py + world_point_str_pos_tbl [app.shop_item_list [i], 3] * 70 / 100, 5); 
					} else {
						drawString_sub (app, e_mini_map_str [app.shop_item_list [i]], px + world_point_str_pos_tbl [app.shop_item_list [i], 2] * 70 / 100, py + world_point_str_pos_tbl [app.shop_item_list [i], 3] * 70 / 100, 5); 
					}
				}
			}
			setFont(0,24);
		}
		


		//
		// 乗り物・現在地・目的地の表示
		//　
		if ((app.mnuFlg & 1048576) == 0) {
			if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 3) != 0 && app.scr_flg[KEY_DIR_23] != 5) {
				// Vehicle and current positions are world coordinates: 600 is subtracted, then the
				// map scale applied. Example: x=1200 gives 600*0.0578 = 34, plus 75 gives 109.
				px =  (short)((world_ride_pos_get(app, 2, 0) - 600) * app.map_scale_f + map_left + map_ofx);
				py =  (short)((world_ride_pos_get(app, 2, 1) - 600) * app.map_scale_f2 + map_top + map_ofy);
				draw_ptn (app, 351, px - get_ptn_width(app, 351) / 2, py - get_ptn_height(app, 351) / 2);
			}
			if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 1) != 0 && app.scr_flg[KEY_DIR_23] != 1) {
				px =  (short)((world_ride_pos_get(app, 0, 0) - 600) * app.map_scale_f + map_left + map_ofx);
				py =  (short)((world_ride_pos_get(app, 0, 1) - 600) * app.map_scale_f2 + map_top + map_ofy);
				draw_ptn(app, 161, px - get_ptn_width(app, 161) / 2, py - get_ptn_height(app, 161) / 2);
			}
			if (app.zukan_jump_flg == 0 && world_flg_ride_map_get(app, 2) != 0 && app.scr_flg[KEY_DIR_23] != 2) {
				px =  (short)((world_ride_pos_get(app, 1, 0) - 600) * app.map_scale_f + map_left + map_ofx);
				py =  (short)((world_ride_pos_get(app, 1, 1) - 600) * app.map_scale_f2 + map_top + map_ofy);
			}
			if (app.zukan_jump_flg == 0 && app.scr_hensu[251] != (short)-1 && app.scr_hensu[252] != (short)-1) {
				px =  (short)((app.scr_hensu[251] - 600) * app.map_scale_f + map_left + map_ofx);
				py =  (short)((app.scr_hensu[252] - 600) * app.map_scale_f2 + map_top + map_ofy);
				draw_ptn(app, 160, px - get_ptn_width(app, 160) / 2, py - get_ptn_height(app, 160) / 2);
			}
			if (app.zukan_jump_flg == 0 && app.scr_hensu[259] >= 0 && app.scr_hensu[259] < wc && map_no == world_point_tbl[app.scr_hensu[259]][4]) {
				px = world_point_tbl[app.scr_hensu[259]][0] + map_left + map_ofx;
				py = world_point_tbl[app.scr_hensu[259]][1] + map_top + map_ofy;
				// Cycles patterns 162..164, changing every 3 frames.
				i = 162 + app.sysTim / 3 % 3;
				draw_ptn(app, i, px - get_ptn_width(app, i) / 2, py - get_ptn_height(app, i) / 2);
			}
			
			if (app.zukan_jump_flg == 0 && app.scr_hensu[33] != 0) {
				px = world_point_tbl[45][0] + map_left + map_ofx;
				py = world_point_tbl[45][1] + map_top + map_ofy;
				i = 162 + app.sysTim / 3 % 3;
				draw_ptn(app, i, px - get_ptn_width(app, i) / 2, py - get_ptn_height(app, i) / 2);
			}
		}
		
		
		//
		// 移動先の確認ウィンドウ
		//　
		if ((app.mnuFlg & 1048576) != 0 && app.genFlg != 0) {
			string[] message = new string[2];
			if(japan){
				message[0] = string.Format( menu_sel_str_tbl[KEY_DIR_2][0] , mini_map_str[app.shop_item_list[app.selOpt]]) ;
				message[1] = menu_sel_str_tbl[KEY_DIR_2][1] ;
				fillRectRGB(0,0, 960, 640, 0x7f000000,0,1);
				sel_window_draw(app, 8, 205, message, menu_sel_ans_str_tbl[KEY_DIR_2], 2, app.selAsk, 14, 0);
			}
			else{
				message[0] = string.Format( e_menu_sel_str_tbl[KEY_DIR_2][0] , e_mini_map_str[app.shop_item_list[app.selOpt]]) ;
				message[1] = e_menu_sel_str_tbl[KEY_DIR_2][1] ;
				fillRectRGB(0,0, 960, 640, 0x7f000000,0,1);
				sel_window_draw(app, 8, 205, message, e_menu_sel_ans_str_tbl[KEY_DIR_2], 2, app.selAsk, 14, 0);
			}
			
			
		}
		
		//
		// 図鑑から来た場合の生息地表示
		//　
		if (app.zukan_jump_flg != 0 && app.monster_dat_tbl[0][5] != -1) {
			px = seisoku_point_tbl[app.monster_dat_tbl[0][5],0] + map_left + map_ofx;
			py = seisoku_point_tbl[app.monster_dat_tbl[0][5],1] + map_top + map_ofy;
			shared_data.alpha_mode = 0;
			// In this branch genFlg serves as the circle radius. It grows by 2 per frame and wraps
			// to 0 after passing KEY_DIR_16.
			drawCircleHalf(app, app.genFlg, app.genFlg, px, py, 0, 0xffffff, 0 , 360);
			app.genFlg += 2;
			if (app.genFlg > KEY_DIR_16) {
				app.genFlg = 0;
			}
		}
	}

	
	// 現在位置の表示番号、位置を設定します。
	private void set_map_pos(gameSystem.GameLib app, int worp_num)
	{
		// worp_num is one-based, and 0 or less leaves the stored position unchanged.
		if(worp_num <= 0) {
			return;
		}
				
		// Example: a table entry of (20,30) stores 1200 and 1800, the units world_map_show offsets
		// by 600 and scales.
		app.scr_hensu[251] = (short)(map_pos_tbl[worp_num-1][0]*60);
		app.scr_hensu[252] = (short)(map_pos_tbl[worp_num-1][1]*60);
	}
	
	private void encounter_init(gameSystem.GameLib app) {
		int		h,r,b,m;
		int		pe;
		int		lv;
		
		app.encounter_init_flg = 0;
		pe = 0;
		
		if (app.enco_chk_flg == 1) {
			app.enco_chk_flg = 0;
		}
		
		if( app.scr_hensu[299]<=0 ) {
			if( app.scr_flg[37]!=1 ) {
				// pe is always 0 here, so the pe terms add nothing.
				h = 25 + 25*pe/100 ;
				b = 19 + 19*pe/100 ;
				r = 15 ;
				
				//モンスターレベルが高い地域ほどエンカウント歩数を増やす
				int pena = 0;
				lv = monster_lv_chk_sub(app, monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 0));
				if (lv > 0) {
					if (lv > 10) {
						lv = 10;
					}
					pena = -(lv * 10);
				}
				// pena is never positive: it is 0 when the level is 0 or less, which leaves h, b
				// and r unchanged, and otherwise -10 per level, capped at -100. Example: h=25,
				// b=19, r=15 at lv 3 gives h=32, b=24, r=19, so the total is 32..50 steps.
				if (pena >= 0) {
					h = h * (100 - pena) / 100;
					b = b * (100 - pena) / 100;
					r = r * (100 - pena) / 100;

					if (r <= 0) {
						r = 1;
					}
				} else {
					pena = pena * -1;
					h = h * (100 + pena) / 100;
					b = b * (100 + pena) / 100;
					r = r * (100 + pena) / 100;

					if (r <= 0) {
						r = 1;
					}
				}

				// scr_hensu[1092] holds the total step count and scr_hensu[1107] a count from b up
				// to one below that total. Both are scaled by cel_move_cnt here and by 8 at the
				// end, and are stored as short.
				app.scr_hensu[1092] = (short)(h+srnd(app)%r);
				// Precondition: the total in scr_hensu[1092] must stay above b, or the modulo
				// divides by zero or a negative. With the base values (25/19 and 50/20) it always
				// does, since h and b are scaled by the same factor; table rows from
				// encount_hosuu_tbl must keep column 0 above column 1.
				m = srnd(app)%(app.scr_hensu[1092]-b)+b;
				app.scr_hensu[1107] = (short)(m * cel_move_cnt);
				app.scr_hensu[1092] = (short)(app.scr_hensu[1092] * cel_move_cnt);
			}
			else {
				h = 50 + 50*pe/100 ;
				b = 20 + 20*pe/100 ;
				r = 21  ;
			
				int pena = 0;
				lv = monster_lv_chk_sub(app, monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 0));
				if (lv > 0) {
					if (lv > 10) {
						lv = 10;
					}
					pena = -(lv * 10);
				}
				if (pena >= 0) {
					h = h * (100 - pena) / 100;
					b = b * (100 - pena) / 100;
					r = r * (100 - pena) / 100;

					if (r <= 0) {
						r = 1;
					}
				} else {
					pena = pena * -1;
					h = h * (100 + pena) / 100;
					b = b * (100 + pena) / 100;
					r = r * (100 + pena) / 100;

					if (r <= 0) {
						r = 1;
					}
				}
			
				app.scr_hensu[1092] = (short)(h+srnd(app)%r);
				if( app.scr_hensu[1092] == 0 ) app.scr_hensu[1092] = 1 ;
				m = srnd(app)%(app.scr_hensu[1092]-b)+b;
				app.scr_hensu[1107] = (short)(m * cel_move_cnt);
				app.scr_hensu[1092] = (short)(app.scr_hensu[1092] * cel_move_cnt);
			}
		}
		else {
			h = encount_hosuu_tbl[app.scr_hensu[299]][0] +  encount_hosuu_tbl[app.scr_hensu[299]][0]*pe/100 ;
			b = encount_hosuu_tbl[app.scr_hensu[299]][1] +  encount_hosuu_tbl[app.scr_hensu[299]][1]*pe/100 ;
			r = 19 ;
			
			//モンスターレベルが高い地域ほどエンカウント歩数を増やす
			int pena = 0;
			lv = monster_lv_chk_sub(app, monster_group_get(app, app.gchr_x[app.plyIdx] / app.map_cel_size, app.gchr_y[app.plyIdx] / app.map_cel_size, 0));
			if (lv > 0) {
				if (lv > 10) {
					lv = 10;
				}
				pena = -(lv * 10);
			}
			if (pena >= 0) {
				h = h * (100 - pena) / 100;
				b = b * (100 - pena) / 100;
				r = r * (100 - pena) / 100;

				if (r <= 0) {
					r = 1;
				}
			} else {
				pena = pena * -1;
				h = h * (100 + pena) / 100;
				b = b * (100 + pena) / 100;
				r = r * (100 + pena) / 100;

				if (r <= 0) {
					r = 1;
				}
			}

			app.scr_hensu[1092] = (short)(h+srnd(app)%r);
			if( app.scr_hensu[1092] == 0 ) app.scr_hensu[1092] = 1 ;
			m = srnd(app)%(app.scr_hensu[1092]-b)+b;
			app.scr_hensu[1107] = (short)(m * cel_move_cnt);
			app.scr_hensu[1092] = (short)(app.scr_hensu[1092] * cel_move_cnt);
		}
		app.scr_hensu[1107] = (short)(app.scr_hensu[1107] * 8);
		app.scr_hensu[1092] = (short)(app.scr_hensu[1092] * 8) ;
		app.scr_hensu[310] = 0 ;
	}
}
