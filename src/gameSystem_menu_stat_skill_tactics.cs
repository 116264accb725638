/*
 * Runs three menus on the shared GameLib object: a skill-list screen for a party member, a tactics
 * screen that assigns one of five tactic rows per character, and the start of an equipment screen.
 * The skill screen has a second mode, chosen when selMnu is KEY_DIR_6 or either otomon flag is
 * set, that lists values for the entry at have_item_list[itemIdxKeep]. The skill and equipment
 * inits seed state and register ctrl, draw and ret delegates with add_menu. Each frame, ctrl reads
 * joyTrg and joyCnt bits and moves selPos, selGrp, itemIdx and itemIdxSta, and draw renders from
 * those same fields. The ret methods first step back one level and call kill_menu only when
 * leaving the screen.
 */
using System;

/**
* メニュー画面制御。
*/
public partial class gameSystem
{

	/** メニュー用データ初期化。
	* @param   app    クラスオブジェクト
	*/
	private void menu_stat_skill_init(GameLib app)
	{
		// The same three-way test appears in every stat-skill method and picks the mode. In the
		// second mode the caller's list cursor and selMax are saved here so that
		// menu_stat_skill_ret can restore them.
		if (app.selMnu == KEY_DIR_6
			|| app.otomon_haken_flg
			|| app.otomon_otachidai_flg
			)
		{
			app.itemIdxKeep		= app.itemIdx;
			app.itemIdxStaKeep	= app.itemIdxSta;
			app.bk_selMax		= app.selMax;
		}
		else
		{
			// The count starts at zero, so the later test of have_item_list_max only sees entries
			// added during this init.
			app.have_item_list_max		= 0;
		}
		app.itemIdx			= 0;
		app.itemIdxSta		= 0;
		app.selUse			= 0;
		app.selPos			= 1;
		// The previous selGrp is kept in selEqu and show_chr in selOpt. menu_stat_skill_ret
		// restores selGrp from selEqu and compares selOpt with the final show_chr to decide
		// whether to reload the image.
		app.selEqu			= app.selGrp;
		app.selGrp			= 0;
		app.selOpt			= app.show_chr;
		app.bcombo_list_show= 0;
		menu_flick_init( app );
		page_window_touch_init( app );
		// selPos is 1 only while menu_flick_init and page_window_touch_init run, and is then reset
		// to 0.
		app.selPos			= 0;
		if (app.selMnu == KEY_DIR_6
			|| app.otomon_haken_flg
			|| app.otomon_otachidai_flg
			)
		{
			app.have_item_list_max2	= 0;
			// Collects otomon_para_get results for parameters 8 through 13 of the kept entry,
			// stopping at the first -1. For example, if parameter 10 returns -1, only two values
			// are stored and have_item_list_max2 is 2.
			for (int idx=8; idx<14; idx++)
			{
				int		zoku	= otomon_para_get( app, app.have_item_list[app.itemIdxKeep], idx, 0);
				if (zoku != -1)
				{
					app.have_item_list2[app.have_item_list_max2++]			= (short)zoku;
				}
				else
				{
					break;
				}
			}
			app.use_zoku_max		= 0;
			app.selPos				= 1;
			// The second mode opens on the list row (1) for touch menus and on the header row (0)
			// otherwise.
			if (isTapMenu() == false)
			{
				app.selPos			= 0;
			}
		}
		else
		{
		// The list is rebuilt only when selSys is 0. selPos then becomes 2 (group row), or 1 if
		// the list has entries, and non-touch menus are always forced back to 2.
		if (app.selSys == 0)
		{
			use_zoku_set(app, app.scr_hensu[269+app.show_chr], 1);
			use_skill_list_set(app, 1, app.scr_hensu[269+app.show_chr], KEY_DIR_3);
			sel_ctrl_init(app, 1, app.selGrp, getLengthMenuStatSkillType());
			app.selPos			= 2;
		}
		if (app.have_item_list_max > 0)
		{
			app.selPos			= 1;
		}
		// show_chr is turned from a slot index into the value tairetu_idx_get returns. ctrl reads
		// scr_hensu[1050+show_chr] afterward, so show_chr now indexes that table.
		app.show_chr			= (sbyte)tairetu_idx_get(app, app.scr_hensu[269+app.show_chr]);
		if (isTapMenu() == false)
		{
			app.selPos			= 2;
		}
		}
		add_menu( new Delegate(menu_stat_skill_ctrl)
		, new Delegate(menu_stat_skill_draw)
		, new Delegate(menu_stat_skill_ret)
		);
	}

	/** メニュー制御。
	* @param   app    クラスオブジェクト
	*/
	private void menu_stat_skill_ctrl(GameLib app)
	{
	int		idxNew			= 0;
	int		chr;
	int		show_chr_kp		= app.show_chr;
	int		downFlg			= 0;
	int		down			= 0;
	int		total			= 0;
	int		colsMax			= 8;
	int		plyChk			= 0;

		// chr is read once from the show_chr at entry. A character change later in the same call
		// does not update it, which is why that branch reads scr_hensu directly.
		chr					= app.scr_hensu[1050+show_chr_kp];

		// While a bcombo list is open, all input goes to menu_bcombo_ctrl and nothing else in this
		// method runs.
		if (app.bcombo_list_show != 0)
		{
			menu_bcombo_ctrl(app);
		}
		else
		{
			// Direct-selection bits are honoured only when no joyCnt bit in 1225 is held and
			// menu_pos_add_x is 0.
			if ((app.joyCnt & 1225L) == 0
				&& app.menu_pos_add_x		== 0
				)
			{
				if ((app.joyTrg & 507904L) != 0 && app.selSys == 0)
				{
					// The index that get_sc_key_idx returns for the masked bits becomes the new
					// group. Choosing the group already shown only moves the cursor from row 0 to
					// the list.
					int	key	= get_sc_key_idx(app.joyTrg & 507904L);
					if (app.selGrp != key)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selGrp	= key;
						app.itemIdx	= 0;
						app.itemIdxSta	= 0;
						if (app.selSys == 0)
						{
							if (app.selMnu != KEY_DIR_6
								&& app.otomon_haken_flg == false
								&& app.otomon_otachidai_flg == false
								)
							{
								// The two group indices starting at use_zoku_max are special
								// lists; any lower group passes 1<<selGrp. For example, with
								// use_zoku_max 3: group 4 uses KEY_DIR_5, group 3 uses KEY_DIR_4,
								// and group 2 passes 4 with KEY_DIR_3.
								if (app.selGrp == app.use_zoku_max+1)
								{
									use_skill_list_set(app, chr, chr, KEY_DIR_5);
								}
								else if (app.selGrp == app.use_zoku_max)
								{
									use_skill_list_set(app, chr, chr, KEY_DIR_4);
								}
								else
								{
									use_skill_list_set(app, 1<<app.selGrp, chr, KEY_DIR_3);
								}
							}
							else if (app.selGrp == 1)
							{
								app.selOtomo					= app.have_item_list2[0];
								app.have_item_list2[0]		= (short)(app.have_item_list[app.itemIdxKeep]+117);
							}
							else if (app.selGrp == 0)
							{
								app.have_item_list2[0]		= (short)app.selOtomo;
							}
							sel_ctrl_init(app, 1, app.selGrp, getLengthMenuStatSkillType());
						}
						else
						{
							use_skill_list_set(app, 0, chr, 9+app.selGrp);
							sel_ctrl_init(app, 1, app.selGrp, 5);
						}
						app.selPos	= 2;
						if (app.have_item_list_max > 0)
						{
							app.selPos	= 1;
						}
					}
					else if (app.selPos == 0 && app.have_item_list_max > 0)
					{
						app.selPos	= 1;
					}
					// plyChk 1 skips the rest of this frame's cursor handling.
					plyChk			= 1;
				}
				else if ((app.joyTrg & 534773760L) != 0)
				{
					// The returned index minus 7, plus itemIdxSta, gives the absolute item. For
					// example, a return of 9 with itemIdxSta 16 selects item 18. Tapping the item
					// that is already selected sets plyChk instead of moving.
					int	key			= get_sc_key_idx(app.joyTrg & 534773760L)- 7 + app.itemIdxSta;
					if (app.itemIdx != key)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.itemIdx	= key;
					}
					else
					{
						plyChk		= 1;
					}
					app.selPos		= 1;
				}
				else if ((app.joyTrg & 33822867456L) != 0)
				{
					// A new character sets downFlg, which lets the character-change branch below
					// run with selPos 1 and blocks item_csr_ctrl3 for this frame.
					int	key			= get_sc_key_idx(app.joyTrg & 33822867456L) - KEY_DIR_1;
					if (app.show_chr != key)
					{
						app.show_chr	= (sbyte)key;
						downFlg			= 1;
						app.selPos		= 1;
					}
				}
			}
			if (plyChk == 0)
			{
			if (app.selMnu == KEY_DIR_6
				|| app.otomon_haken_flg
				|| app.otomon_otachidai_flg
				)
			{
				// selMax is 2 on the header row, 1 in group 1, and otherwise the number of values
				// collected by init.
				app.selMax		= (app.selPos==0) ? 2 : ((app.selGrp==1) ? 1 : app.have_item_list_max2);
				idxNew			= sel_ctrl(app, false);

				// On the header row, or in group 1, bits 192 toggle the group, bit 8 drops into
				// the list (not from group 1), and select on the group 0 header also enters the
				// list.
				if (app.selPos == 0 || app.selGrp == 1)
				{
					if ((app.joyCnt & 192L) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selGrp						= (app.selGrp != 0) ? 0 : 1;
						if (app.selGrp == 1)
						{
							app.selOtomo					= app.have_item_list2[0];
							app.have_item_list2[0]		= (short)(app.have_item_list[app.itemIdxKeep]+117);
						}
						else if (app.selGrp == 0)
						{
							app.have_item_list2[0]		= (short)app.selOtomo;
						}
						app.selPos						= 0;
					}
					else if ((app.joyCnt & 8L) != 0 && app.selGrp != 1)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.itemIdx						= 0;
						app.selPos						= 1;
					}
					else if (
						app.selPos == 0 
						&& app.selGrp == 0 
						&& (app.joyTrg & _KEY_DIR_SELECT) != 0)
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.itemIdx						= 0;
						app.selPos						= 1;
					}
				}
				else
				{
					// フリック開始位置が画面内ならフリック判定
					total						= (app.have_item_list_max2/colsMax)*colsMax;
					// total is the first index of the last page. For example, 19 entries give 16;
					// 16 entries give 16 minus 8, which is 8, so an exact multiple does not
					// produce an empty final page.
					if (total == app.have_item_list_max2)
					{
						total -= colsMax;
					}
					// 0 from menu_flick_chk means no flick. In that case page_window_touch_ctrl
					// gets the page count rounded up ((n+7)/8) and the current page, and a
					// positive result is the target page plus one. Results 2 and 3 send page 0 or
					// the last page to menu_flick_set.
					down				= menu_flick_chk(app, app.itemIdxSta, total);
					if (down == 0)
					{
						down				= page_window_touch_ctrl( app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max2+colsMax-1)/colsMax, app.itemIdxSta/colsMax);
						if (down > 0)
						{
							if (down-1 != app.itemIdxSta/colsMax)
							{
								snd_req_sub( app, KEY_DIR_10, 1);
								menu_flick_set(app, down-1, app.itemIdxSta, colsMax, 0);
							}
							else
							{
								page_window_touch_init( app);
							}
						}
					}
					else if (down == 2)
					{
						menu_flick_set(app, 0, app.itemIdxSta, colsMax, 1);
					}
					else if (down == 3)
					{
						menu_flick_set(app, total/colsMax, app.itemIdxSta, colsMax, 1);
					}
					if (down == 0)
					{
					if (
						((app.joyTrg & _KEY_DIR_SELECT) == 0)
						&& (downFlg == 0)
						)
					{
					idxNew	= app.itemIdx;
					item_csr_ctrl3( app, 4, app.have_item_list_max2, 2, ref app.itemIdx, ref app.itemIdxSta);
					// If the cursor did not move, bit 1 from the top row goes to the header. From
					// lower rows it jumps to the same column on the lowest filled row of the page:
					// for example, itemIdx 3 with 7 entries gives 9, then 7, then 5. Bit 8 keeps
					// only the column (itemIdx % 2).
					if (idxNew == app.itemIdx)
					{
						if ((app.joyCnt & 1L) != 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							if (app.itemIdx <= 1)
							{
								app.selPos						= 0;
							}
							else
							{
								app.itemIdx						= app.itemIdx+colsMax-2;
								while (app.itemIdx >= app.have_item_list_max2)
								{
									app.itemIdx					-= 2;
								}
							}
						}
						else if ((app.joyCnt & 8L) != 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							app.itemIdx						%= 2;
						}
					}
					}
					}
					// When menu_flick_ctrl shifts itemIdxSta, itemIdx moves by the same delta. If
					// a jump index is queued, both jump to it instead and the optional cursor
					// index overrides itemIdx. The -1 values mean no jump is pending.
					idxNew					= app.itemIdxSta;
					down					= menu_flick_ctrl( app, ref app.itemIdxSta, colsMax);
					if (down != 0)
					{
						if (app.menu_flick_jump_idx>=0)
						{
							app.itemIdx			= app.itemIdxSta	= app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr>=0)
							{
							app.itemIdx			= app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx	= -1;
							app.menu_flick_jump_csr	= -1;
						}
						else
						{
						app.itemIdx			+=  app.itemIdxSta -idxNew;
						}
						if (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx		= app.have_item_list_max-1;
						}
					}
				}
			}
			else if (app.selSys == 0 && app.selPos == 2 && app.menu_pos_add_x == 0)
			{
				// On the group row, sel_ctrl returns the highlighted group and a change rebuilds
				// the list. Entering the list with bit 8 starts at itemIdxSta, the top visible
				// entry. With an empty list, bits 1 or 8 return to the character row.
				idxNew					= sel_ctrl(app, true);

				if (idxNew != app.selGrp)
				{
					app.selGrp			= idxNew;
					app.itemIdx			= 0;
					app.itemIdxSta		= 0;
					if (app.selSys == 0)
					{
						if (app.selGrp == app.use_zoku_max+1)
						{
							use_skill_list_set(app, 1<<app.selGrp, chr, KEY_DIR_5);
						}
						else if (app.selGrp == app.use_zoku_max)
						{
							use_skill_list_set(app, chr, chr, KEY_DIR_4);
						}
						else
						{
							use_skill_list_set(app, 1<<app.selGrp, chr, KEY_DIR_3);
						}
					}
					else
					{
						use_skill_list_set(app, 0, chr, 9+app.selGrp);
					}
				}
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.have_item_list_max > 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selPos			= 1;
				}
				else if (app.have_item_list_max > 0)
				{
					if ((app.joyTrg & 1L) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selPos			= 0;
					}
					else if ((app.joyTrg & 8L) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selPos			= 1;
						app.itemIdx			= app.itemIdxSta;
					}
				}
				else
				{
					if ((app.joyTrg & 9L) != 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selPos			= 0;
					}
				}
			}
			else
			{
				// The character row is handled here, or any row when a direct tap changed the
				// character this frame.
				if (app.selPos == 0 || downFlg != 0)
				{
					if (app.menu_pos_add_x == 0)
					{
						int show_chr_num_max = leader_num_get(app);

						if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
							app.selPos				= 2;
						}
						else if ((app.joyTrg & 128L) != 0)
						{
							// Stepping stays inside the block of leader_num_get characters and
							// wraps. With a block size of 3, show_chr 4 steps back to 3, and
							// show_chr 3 stepping back wraps to 5.
							int		y		= app.show_chr / show_chr_num_max;
							app.show_chr	-= (sbyte)(y * show_chr_num_max);
							app.show_chr--;
							if (app.show_chr < 0)
							{
								app.show_chr	+= (sbyte)show_chr_num_max;
							}
							app.show_chr	+= (sbyte)(y * show_chr_num_max);
						}
						else if ((app.joyTrg & 64L) != 0)
						{
							int		y		= app.show_chr / show_chr_num_max;
							app.show_chr		-= (sbyte)(y * show_chr_num_max);
							app.show_chr++;
							if (app.show_chr >= show_chr_num_max)
							{
								app.show_chr	= 0;
							}
							app.show_chr		+= (sbyte)(y * show_chr_num_max);
						}
						else if ((app.joyTrg & 1L) != 0)
						{
							// Bit 1 moves up three slots. From the top three slots it enters the
							// list at the lowest filled row of the current page (itemIdxSta+6,
							// stepped back by 2 while out of range), or goes to the group row if
							// the list is empty.
							if (app.show_chr >= 3)
							{
								app.show_chr	-= 3;
							}
							else if (app.have_item_list_max > 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selPos		= 1;
								app.itemIdx		= app.itemIdxSta+colsMax-2;
								while (app.itemIdx >= app.have_item_list_max)
								{
									app.itemIdx	-= 2;
								}
							}
							else if (app.selSys == 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selPos		= 2;
							}
						}
						else if ((app.joyTrg & 8L) != 0)
						{
							// Bit 8 moves down three slots only when the table entry three slots
							// further on is not -1.
							if (app.show_chr < 3
								&& app.scr_hensu[1050+app.show_chr+3] != -1
								)
							{
								app.show_chr	+= 3;
							}
							else if (app.have_item_list_max > 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selPos		= 1;
							}
							else if (app.selSys == 0)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
								app.selPos		= 2;
							}
						}
						// Any character change resets flick and page state, both cursors and the
						// list, then rebuilds it according to selSys. A table value of 6 or more
						// limits the group selector to one entry.
						if (show_chr_kp != app.show_chr)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							menu_flick_init(app);
							page_window_touch_init(app);
							app.itemIdx			= 0;
							app.itemIdxSta		= 0;
							app.have_item_list_max		= 0;
							if (app.selSys == 0)
							{
								use_zoku_set(app, app.scr_hensu[1050+app.show_chr], 1);
								use_skill_list_set(app, 1, app.scr_hensu[1050+app.show_chr], KEY_DIR_3);
								app.selGrp	= 0;
								if (app.scr_hensu[1050+app.show_chr] >= 6)
								{
									sel_ctrl_init(app, 1, app.selGrp, 1);
								}
								else
								{
								sel_ctrl_init(app, 1, app.selGrp, getLengthMenuStatSkillType());
								}
							}
							else if (app.selSys == 1)
							{
								use_skill_list_set(app, 0, app.scr_hensu[1050+app.show_chr], 3);
							}
							else
							{
								use_skill_list_set(app, 0, app.scr_hensu[1050+app.show_chr], KEY_DIR_2);
							}
							if (downFlg != 0)
							{
								app.selPos	= 2;
								if (app.have_item_list_max > 0)
								{
									app.selPos	= 1;
								}
							}
						}
						// In this branch the frame always ends here while menu_pos_add_x is 0, so
						// the list code below runs for the character row only while menu_pos_add_x
						// is nonzero.
						return;
					}
				}
				// The same last-page and flick/page handling as in the second mode, here using
				// have_item_list_max.
				total					= (app.have_item_list_max/colsMax)*colsMax;
				if (total == app.have_item_list_max)
				{
					total -= colsMax;
				}
				down				= menu_flick_chk(app, app.itemIdxSta, total);
				if (down == 0)
				{
					down				= page_window_touch_ctrl( app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max+colsMax-1)/colsMax, app.itemIdxSta/colsMax);
					if (down > 0)
					{
						if (down-1 != app.itemIdxSta/colsMax)
						{
							snd_req_sub( app, KEY_DIR_10, 1);
							menu_flick_set(app, down-1, app.itemIdxSta, colsMax, 0);
						}
						else
						{
							page_window_touch_init( app);
						}
					}
				}
				else if (down == 2)
				{
					menu_flick_set(app, 0, app.itemIdxSta, colsMax, 1);
				}
				else if (down == 3)
				{
					menu_flick_set(app, total/colsMax, app.itemIdxSta, colsMax, 1);
				}
				if (down == 0)
				{
					if (
						((app.joyTrg & _KEY_DIR_SELECT) == 0)
						&& (downFlg == 0)
						)
					{
					idxNew	= app.itemIdx;
					item_csr_ctrl3( app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
					// Edge moves are ignored during battle. Bit 1 goes to the group row when
					// selSys is 0 and to the character row otherwise; bit 8 goes to the character
					// row if the list has entries, else to the group row.
					if (idxNew == app.itemIdx && app.battle_flg == false)
					{
						if ((app.joyCnt & 1L) != 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							if (app.selSys == 0)
							{
								app.selPos		= 2;
							}
							else
							{
								app.selPos		= 0;
							}
						}
						else if ((app.joyCnt & 8L) != 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
							if (app.have_item_list_max > 0)
							{
								app.selPos		= 0;
							}
							else
							{
								app.selPos		= 2;
							}
						}
					}
					}
				}
				idxNew					= app.itemIdxSta;
				down					= menu_flick_ctrl( app, ref app.itemIdxSta, colsMax);
				if (down != 0)
				{
					if (app.menu_flick_jump_idx>=0)
					{
						app.itemIdx			= app.itemIdxSta	= app.menu_flick_jump_idx;
						if (app.menu_flick_jump_csr>=0)
						{
						app.itemIdx			= app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx	= -1;
						app.menu_flick_jump_csr	= -1;
					}
					else
					{
						app.itemIdx			+=  app.itemIdxSta -idxNew;
					}
					if (app.itemIdx >= app.have_item_list_max)
					{
						app.itemIdx		= app.have_item_list_max-1;
					}
				}
			}
			}
		}
	}

	/** 描画処理。
	* @param   app    クラスオブジェクト
	*/
	private void menu_stat_skill_draw(GameLib app)
	{
		if (app.battle_flg)
		{
			// In battle only chr_skill_draw with mode 1 is drawn.
			chr_skill_draw( app, 1);
			return;
		}
		if (app.selMnu == KEY_DIR_6
			|| app.otomon_haken_flg
			|| app.otomon_otachidai_flg
			)
		{
			// The second mode picks item_show_mode 2 for group 0 and 6 for group 1 before drawing.
			if (app.selGrp == 0)
			{
				app.item_show_mode	= 2;
			}
			else
			{
				app.item_show_mode	= 6;
			}
			chr_skill_draw( app, KEY_DIR_2);
		}
		else
		{
		chr_skill_draw( app, 4);
		if ((app.mnuFlg & 8192) == 0)
		{
			int		show_chr	= app.show_chr;
			int		selChr	= show_chr;
			int		linkChr	= show_chr;
			// The character highlight is dropped (selChr -1) unless the cursor is on the character
			// row and sys_save[KEY_DIR_17] is nonzero; linkChr always stays show_chr.
			if (
				 (app.selPos != 0 || app.sys_save[KEY_DIR_17] == 0)
				)
			{
				selChr	= -1;
			}
			party_stat_draw(app, selChr, linkChr, 0, 2, 0, 1);
		}
		}
	}

	/** リターン処理。
	* @param   app    クラスオブジェクト
	*/
	private void menu_stat_skill_ret(GameLib app)
	{
		if (app.selMnu == KEY_DIR_6
			|| app.otomon_haken_flg
			|| app.otomon_otachidai_flg
			)
		{
			// A key press (not a tap return) from the list only moves the cursor back to the
			// header row and keeps the menu open.
			if (app.selPos == 1 && isTapReturn() == false)
			{
				app.selPos		= 0;
				return;
			}
			// The saved caller cursor and selMax are restored before the menu is removed.
			app.itemIdx			= app.itemIdxKeep;
			app.itemIdxSta		= app.itemIdxStaKeep;
			app.selMax			= app.bk_selMax;
			app.selGrp			= 0;
		}
		else
		{
		// In normal mode the first key press from the list returns to the group row.
		if (app.selPos == 1 && isTapReturn() == false)
		{
			app.selPos			= 2;
			return;
		}
		if (app.bcombo_list_show != 0)
		{
			// The four fields are restored in the same order as the bcombo_work_bk slots 0 to 3.
			app.selEqu					= app.bcombo_work_bk[0];
			app.selOpt					= app.bcombo_work_bk[1];
			app.selSys					= app.bcombo_work_bk[2];
			app.selOptSta				= app.bcombo_work_bk[3];
			app.bcombo_list_show			= 0;
		}
		app.selPos			= 0;
		app.selGrp			= app.selEqu;
		sel_ctrl_init(app, 0, app.selSys, 1);
		// show_chr is mapped back: a table value of 6 or more becomes 0, otherwise
		// btl_narabi_idx_get converts it. The image is reloaded only if the result differs from
		// the index saved in selOpt.
		if (app.scr_hensu[1050+app.show_chr] >= 6)
		{
			app.show_chr		= 0;
		}
		else
		{
		app.show_chr			= (sbyte)btl_narabi_idx_get(app, app.scr_hensu[1050+app.show_chr]);
		}
		if (app.selOpt != app.show_chr)
		{
			menu_stat_img_set(app, app.scr_hensu[269+app.show_chr]);
		}
		}
		// Reached in both modes only after the early returns have been passed.
		kill_menu();
	}

	/** メニュー用データ初期化。
	* @param   app    クラスオブジェクト
	*/
	private void menu_tactics_init(GameLib app)
	{
		app.sftKeyChg		= 3;
		app.selSys			= 0;
		app.selGrp			= 0;
		app.selCurPos		= -1;
		app.selPos		= app.selPosIdxX = app.selPosIdxY = 0;
		app.sub_cock_draw_cancel_flg	= 1;
		// The selector has player_max+1 columns: column 0 sets every character at once, and column
		// n is party slot n-1.
		sel_ctrl_sub_init(app, 0, app.selSys, app.player_max+1, 1, 1);
		app.have_item_list_max		= 0;
		// have_item_list holds 0 to 4, one entry per tactic row of str and strE.
		for (int n=0; n<5; n++)
		{
			app.have_item_list[app.have_item_list_max++]	= (short)n;
		}
		app.list_camera_cancel			= 0;
	}

	/** メニュー制御。
	* @param   app    クラスオブジェクト
	*/
	private void menu_tactics_ctrl(GameLib app)
	{
	int		idxNew;
	int		plyChk			= 0;

		// Direct column bits pick a column. A new column sets plyChk 2, which reinitialises the
		// selector and cursor; the same column sets plyChk 1, which acts like select.
		if (
			((app.joyCnt & 1225L) == 0)
			&& ((app.joyTrg & 1032192L) != 0)
			)
		{
			idxNew	= get_sc_key_idx(app.joyTrg & 1032192L);
			if (app.selSys != idxNew)
			{
				app.selSys	= idxNew;
				sel_ctrl_sub_init(app, 0, app.selSys, app.player_max+1, 1, 1);
				snd_req_sub(app, KEY_DIR_9, 1);
				plyChk		= 2;
			}
			else
			{
				plyChk		= 1;
			}
		}
		if (plyChk == 2)
		{
			tactics_cur_init(app);
		}
		if (app.selGrp == 0)
		{
			if (plyChk != 2
				&& (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (plyChk == 1)))
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selGrp			= 1;
				tactics_cur_init(app);
			}
			else if (plyChk == 0)
			{
				idxNew							= app.selSys;
				app.selSys						= sel_ctrl(app, true);
				if (idxNew != app.selSys)
				{
					// Wrapping from column 0 to the last column with bit 1, or from the last to
					// column 0 with bit 8, clears selOptSta instead of reloading the cursor. That
					// turns off the column highlight, the same state menu_tactics_ret sets.
					if ((idxNew==0 && app.selSys==app.player_max && (app.joyTrg & 1L) != 0)
						|| (idxNew==app.player_max && app.selSys==0 && (app.joyTrg & 8L) != 0)
						)
					{
						app.selOptSta				= 0;
						app.selOpt					= 1;
					}
					else
					{
						tactics_cur_init(app);
					}
				}
			}
		}
		else
		{
			if (plyChk == 0)
			{
			app.itemIdx				= item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				// The chosen tactic index is stored at scr_hensu[1013+chr]. Column 0 writes it for
				// every party slot; any other column writes it for one. menu_tactics_draw shows
				// row index*3 of the strings for it.
				if (app.selSys == 0)
				{
					for (int n=0; n<app.player_max; n++)
					{
						int		chr						= app.scr_hensu[269+n];
						app.scr_hensu[1013+chr]	= (short)app.itemIdx;
					}
				}
				else
				{
					int		chr							= app.scr_hensu[269+app.selSys-1];
					app.scr_hensu[1013+chr]	= (short)app.itemIdx;
				}
				app.selGrp			= 0;
			}
			else
			{
				item_csr_ctrl(app, 5, app.have_item_list_max, 1, false);
				drag_button_idx_chk(0,app.itemIdxSta);
			}
			}
		}
	}

	/** 描画処理。
	* @param   app    クラスオブジェクト
	*/
	private void menu_tactics_draw(GameLib app)
	{
	int		n;
	int		chr;
	int		mode;
	int		mode2;
	// Each tactic takes three strings (name, description, action rates), so tactic t starts at
	// index t*3. The same arrays go to item_list_draw.
	string[]		str	= {
	"全力で戦え！", "スキルを多用し戦う。", "攻撃：○　スキル：◎　アイテム：×",
	"バランス重視で！", "攻守バランス良く戦う。", "攻撃：○　スキル：○　アイテム：△",
	"殴りに専念しろ！", "通常攻撃のみで戦う。", "攻撃：◎　スキル：×　アイテム：×",
	"体力に気をつけろ！", "ＨＰを良くみて、戦う。", "攻撃：△　スキル：○　アイテム：○",
	"防御に徹せよ！", "攻撃せず、防御・回復に徹する。", "攻撃：×　スキル：○　アイテム：○"
	};
	string[]		strE	= {
	"Onslaught", "Goes all out using skills.", "Attack: ○　Skill: ◎　Item: ×",
	"Balanced Strike", "Balances attack and defense.", "Attack: ○　Skill: ○　Item: △",
	"Pulverize", "Uses only physical attacks.", "Attack: ◎　Skill: ×　Item: ×",
	"Life Watcher", "Fights while watching HP.", "Attack: △　Skill: ○　Item: ○",
	"Defender", "Manages recovery and defense.", "Attack: ×　Skill: ○　Item: ○"
	};

		window_draw(app, 6, 8, 960-12, 74,
						KEY_DIR_2,  0, 100);


		for (n=0; n<app.player_max+1; n++)
		{
			mode	= 1;
			mode2	= 0;
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x000000);
			// The selected column is drawn yellow only while selOptSta is nonzero, and mode bit
			// 16384 is kept only while selGrp is 0.
			if (n == app.selSys && app.selOptSta != 0)
			{
				mode		|= 16384;
				if (app.selGrp != 0)
				{
					mode	&= ~16384;
				}
				__setColor(app, 0xffff00);
			}
			if (n==0)
			{
				draw_win_cur_area(app, KEY_DIR_11,  87,  280,  62,  mode,  mode2,  100, 14+n);
			}
			else
			{
				// Column 0 is 62 wide at x 87; column n is 74 wide at 87+(n-1)*78+66. For example,
				// column 2 sits at 231.
				draw_win_cur_area(app, KEY_DIR_11,  87+(n-1)*78+66,  280,  74,  mode,  mode2,  100, 14+n);
			}
			if (n==0)
			{
				if (japan)
				{
					drawString_sub(app, "一括設定"	,
							KEY_DIR_31, 96, 8);
				}
				else
				{
					drawString_sub(app, "Collective Settings"	,
							KEY_DIR_31, 96, 8);
				}
			}
			else
			{
				chr	= app.scr_hensu[269+(n-1)];
				drawString_sub(app, get_chr_name(app, chr) 	,
							KEY_DIR_31, 96+(n-1)*78+66, 8);
				if (japan)
				{
				drawString_sub(app, str[app.scr_hensu[1013+chr]*3] 	, KEY_DIR_31, 123+(n-1)*78+66, 8);
				}
				else
				{
				drawString_sub(app, strE[app.scr_hensu[1013+chr]*3] 	, KEY_DIR_31, 123+(n-1)*78+66, 8);
				}
			}
		}

		__setColor(app, 0xffffff);
		setHutiColor(app,  0x000000);
		if (japan)
		{
			drawString_sub(app, "作戦を変更するキャラを選んでください。"	,
						480, 16, 9);
			drawString_sub(app, "行動率　◎高い　〇普通　△低い　×しない"	,
						480, KEY_DIR_MENU, 9);
		}
		else
		{
			drawString_sub(app, "Choose a tactic for a character."	,
						480, 16, 9);
			drawString_sub(app, "Action rate: ◎High　〇Normal　△Low　×None"	,
						480, KEY_DIR_MENU, 9);
		}
		drag_area_set(0, 335, KEY_DIR_23, 600,530,0,KEY_DIR_ANA_ALL,5,1,600, 86, 0, 92);
		// The list draws with mode -2 while a column is being chosen and -1 inside the list. In
		// the first case it is also covered by the translucent rectangle below.
		mode							= -1;
		if (app.selGrp == 0)
		{
			mode						= -2;
		}
		if (japan)
		{
		item_list_draw(app, 335, 87, 600, 86, 0, 92,
				app.have_item_list, str, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, mode, 0, -1);
		}
		else
		{
		item_list_draw(app, 335, 87, 600, 86, 0, 92,
				app.have_item_list, strE, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, mode, 0, -1);
		}
		if (app.selGrp == 0)
		{
			fillRectRGB(335, 87, 600, 458, 0x7f000000, 0,1);
		}
	}

	/** リターン処理。
	* @param   app    クラスオブジェクト
	*/
	private void menu_tactics_ret(GameLib app)
	{
		// From the list, a back press returns to the column row and rebuilds the selector.
		if (app.selGrp != 0)
		{
			app.selGrp					= 0;
			sel_ctrl_sub_init(app, 0, app.selSys, app.player_max+1, 1, 1);
		}
		else
		{
			// With a column highlighted, the first key press only clears the highlight. Otherwise
			// the menu closes and the parent selector is reset to entry 1 of 3.
			if (app.selOptSta != 0 && isTapReturn() == false)
			{
				app.selOptSta			= 0;
				app.selOpt				= 1;
				return;
			}
			app.selSys			= 1;
			app.sftKeyChg2		= 0;
			app.sub_cock_draw_cancel_flg	= 0;
			app.selMnu			= 6;
			sel_ctrl_sub_init(app, 1, app.selSys, 3, 1, 1);
			kill_menu();
		}
	}

	private void tactics_cur_init(GameLib app)
	{
		// Column 0 always starts the cursor at tactic 0, and any other column starts at that
		// character's stored tactic.
		if (app.selSys == 0)
		{
			app.itemIdx		= 0;
		}
		else
		{
			app.itemIdx		= app.scr_hensu[
					1013+app.scr_hensu[269+app.selSys-1]];
		}
		// itemIdxSta is moved so that the five-row window contains itemIdx. For example, itemIdx 6
		// with itemIdxSta 0 gives 2.
		if (app.itemIdx >= app.itemIdxSta+5)
		{
			app.itemIdxSta	= app.itemIdx-5+1;
		}
		else if (app.itemIdx < app.itemIdxSta)
		{
			app.itemIdxSta	= app.itemIdx;
		}
		drag_button_init(0,1,524,100, app.have_item_list_max,5,1, app.itemIdxSta);
	}

	
//--------装備メニュー
	/** メニュー用データ初期化。
	* @param   app    クラスオブジェクト
	*/
	private void menu_soubi_init(GameLib app)
	{
		// Equipment state is reset, then the image and list are loaded for the character in slot 0
		// with equipment slot selEqu 0.
		app.sftKeyChg		= 3;
		app.sftKeyChg2		= 0;
		app.show_chr_sel	= 1;
		app.show_chr		= 0;
		app.show_equ_sel	= 0;
		app.selEqu			= 0;
		app.selAsk			= 0;
		app.genCnt			= 0;
		app.selOptSta		= 1;
		int				chr	= app.scr_hensu[269+app.show_chr];
		app.sub_cock_draw_cancel_flg	= 1;
		menu_stat_img_set(app, chr);
		app.itemIdx			= 0;
		app.itemIdxSta		= 0;
		soubi_list_set(app,
				app.scr_hensu[269+app.show_chr], app.selEqu);
		add_menu( new Delegate(menu_soubi_ctrl)
		, new Delegate(menu_soubi_draw)
		, new Delegate(menu_soubi_ret)
		);
		// selOptSta stays 1 only for touch menus.
		if (isTapMenu() == false)
		{
			app.selOptSta			= 0;
		}
	}

}
