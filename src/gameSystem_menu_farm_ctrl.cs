/*
 * Handles one frame of input for a six-slot room screen laid out as 3 columns by 2 rows. Each slot
 * keeps its kind in scr_hensu[3530+slot] (1 planter, 2 stand, 3 dispatch, 0 none set), its
 * occupant in 3536+slot, its harvest item in 3542+slot and its yield in 3548+slot. A nonzero
 * sys_save[129+slot] marks a locked slot. Each call picks one mode from mnuFlg, farm_efe_set and
 * genCnt: the kind picker, the slot grid, a stand or seed sub-list, a running harvest effect, or a
 * yes/no confirm. Branches hand over to each other by setting selOpt, selAsk, selOdr and those
 * flags, so the next call lands in the right mode.
 */
using System.Linq;
using UnityEngine;

public partial class gameSystem
{






	// The kinds a room can be set to (type 1 + n): a planter, a stand, a dispatch room.
	private string[] set_garden_type_name = { "プランター", "お立ち台", "派遣部屋" };

	/// <summary>
	/// English names in the same order, picked by the same selOdr index.
	/// </summary>
	private string[] e_set_garden_type_name = { "Planter", "Stand", "Dispatch Room" };

	/// <summary>
	/// Holds two strings per stand occupant, at (occupant-1)*2 and the entry after it, shown as the
	/// two lines of the effect dialog.
	/// </summary>
	private string[] otachidai_setumei;

	/// <summary>
	/// English strings with the same two-per-occupant layout.
	/// </summary>
	private string[] e_otachidai_setumei;




	/// <summary>
	/// Works on slot selCurPos throughout, reading joyCnt for held keys and joyTrg for new presses
	/// or touches. The local num flags a touch that repeats the current choice, which each mode
	/// treats the same as the confirm bit 1024.
	/// </summary>
	private void menu_farm_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		// mnuFlg bit 256 is the kind picker; selOpt 0 chooses the kind and selOpt 1 asks whether
		// to set it.
		if ((app.mnuFlg & 256) != 0)
		{
			if (app.selOpt == 0)
			{
				// A touch on a kind button only counts while no key in mask 1225 is held. Tapping
				// the kind already highlighted confirms; tapping another kind only moves the
				// highlight.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L)
				{
					int selOdr = app.selOdr;
					app.selOdr = (short)this.get_sc_key_idx(app.joyTrg & 114688L);
					if (selOdr == (int)app.selOdr)
					{
						num = 1;
					}
					else
					{
						this.snd_req_sub(app, 23, 1);
					}
				}
				if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					// These are the unlock levels per kind, compared with scr_hensu[20]. For
					// example, a value of 150 allows planter (90) and dispatch (128) but not stand
					// (200).
					int[] array = new int[] { 90, 200, 128 };
					this.snd_req_sub(app, 24, 1);
					if ((int)app.scr_hensu[20] >= array[(int)app.selOdr])
					{
						// Goes to the yes/no stage with selAsk 0 as the default answer.
						app.selOpt = 1;
						app.selAsk = 0;
					}
					else if (gameSystem.japan)
					{
						this.dialog(app, "まだ利用できない設備です。");
					}
					else
					{
						this.dialog(app, "This cannot be set yet.");
					}
				}
				else if ((app.joyCnt & 128L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					// Bit 128 steps back with wrap 0→2; bit 64 steps forward with wrap 2→0.
					app.selOdr -= 1;
					if (app.selOdr < 0)
					{
						app.selOdr = 2;
					}
				}
				else if ((app.joyCnt & 64L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					app.selOdr += 1;
					if (app.selOdr > 2)
					{
						app.selOdr = 0;
					}
				}
			}
			else
			{
				// Any touch here confirms at once, with the touch index minus 7 as the answer.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 6291456L) != 0L)
				{
					int selAsk = app.selAsk;
					app.selAsk = (short)(this.get_sc_key_idx(app.joyTrg & 6291456L) - 7);
					num = 1;
				}
				if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					this.snd_req_sub(app, 24, 1);
					app.selOpt = 0;
					// Answer 0 only returns to selOpt 0 and leaves the slot as it was.
					if (app.selAsk != 0)
					{
						// A stand that still holds an occupant releases its image (slot+1) before
						// the occupant is cleared.
						if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 2 && (int)app.scr_hensu[3536 + (int)app.selCurPos] > 0)
						{
							this.otomon_img_del(app, (int)(app.selCurPos + 1));
						}
						// The occupant is cleared first so that the new kind starts empty. Kind 1
						// + selOdr maps picker rows 0..2 to kinds 1..3.
						app.scr_hensu[3536 + (int)app.selCurPos] = 0;
						app.scr_hensu[3530 + (int)app.selCurPos] = (short)(1 + (int)app.selOdr);
						if (gameSystem.japan)
						{
							this.dialog(app, this.set_garden_type_name[(int)app.selOdr] + "　をセットした！");
						}
						else
						{
							this.dialog(app, this.e_set_garden_type_name[(int)app.selOdr] + " set!");
						}
						// Clearing bit 256 leaves the picker and returns to the grid.
						app.mnuFlg &= -257;
						// When the picker was opened by tapping a slot with no kind, selPos goes
						// back to 0 once the kind is set.
						if (app.akichi_tap_flg)
						{
							app.akichi_tap_flg = false;
							app.selPos = 0;
						}
					}
				}
				else if ((app.joyCnt & 192L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					app.selAsk = (short)(((int)app.selAsk + 1) & 1);
				}
			}
		}
		else if ((app.mnuFlg & 536870912) == 0)
		{
			// A harvest or return effect is playing; grid input is ignored until it ends.
			if (app.farm_efe_set != 0)
			{
				// Soft keys are held off every frame while the effects run.
				app.sftKeyChg = 0;
				// req_efe_idx counts the effects queued when the harvest started. The payout runs
				// only once it is back to zero, and resetting farm_efe_set makes it run just once.
				if ((int)this.req_efe_idx == 0)
				{
					app.selOpt = 0;
					app.dialogFlg = 2;
					app.farm_efe_set = 0;
					app.sftKeyChg = 3;
					//畑から収穫
					if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 1)
					{
						// Item ids of 100 and above are weapons: one weapon is given, and counters
						// 1037 and 1049 each rise by 1.
						if ((int)app.scr_hensu[3542 + (int)app.selCurPos] >= 100)
						{
							if (gameSystem.japan)
							{
								this.dialog(app, gameSystem.item_nam_tbl[(int)app.scr_hensu[3542 + (int)app.selCurPos]] + "　を収穫した！");
							}
							else
							{
								this.dialog(app, gameSystem.e_item_nam_tbl[(int)app.scr_hensu[3542 + (int)app.selCurPos]] + " harvested!");
							}
							this.add_have_wep_item(app, (int)app.scr_hensu[3542 + (int)app.selCurPos], 0, new short[] { 0, 21, 30 });
							app.scr_hensu[3536 + (int)app.selCurPos] = 0;
							this.Update_Counter(app, 1037, 1);
							this.Update_Counter(app, 1049, 1);
						}
						else
						{
							if (gameSystem.japan)
							{
								this.dialog(app, string.Concat(new string[]
								{
									gameSystem.item_nam_tbl[(int)app.scr_hensu[3542 + (int)app.selCurPos]],
									"　を",
									this.get_str_large_num(app, (int)app.scr_hensu[3548 + (int)app.selCurPos], 1),
									"個収穫した！"
				               }));
							}
							else
							{
								this.dialog(app, string.Concat(new string[]
								{
									gameSystem.e_item_nam_tbl[(int)app.scr_hensu[3542 + (int)app.selCurPos]],
									" x",
									this.get_str_large_num(app, (int)app.scr_hensu[3548 + (int)app.selCurPos], 1),
									" harvested!"
				                }));
							}
							// For plain items, item_chk_cnt carries the yield into item_chk;
							// counter 1037 gains the whole yield while 1049 gains 1.
							app.item_chk_cnt = (int)app.scr_hensu[3548 + (int)app.selCurPos];
							this.Update_Counter(app, 1037, app.item_chk_cnt);
							this.Update_Counter(app, 1049, 1);
							this.item_chk(app, (int)app.scr_hensu[3542 + (int)app.selCurPos], 1);
							app.scr_hensu[3536 + (int)app.selCurPos] = 0;
						}
					}
					//エイユウ派遣から帰還
					else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 3)
					{
						// Coins are base × (1 + held count of item 367). For example, a base of 40
						// with 2 held gives 120.
						int num8 = (int)app.scr_hensu[3548 + (int)app.selCurPos];
						num8 += num8 * this.get_have_item_num(app, 367, 1);
						if (gameSystem.japan)
						{
							this.dialog(app, "報酬としてジジョコインを" + this.get_str_large_num(app, num8, 1) + "枚受け取った！");
						}
						else
						{
							this.dialog(app, "Received Maid Coin x" + this.get_str_large_num(app, num8, 1) + " as a reward!");
						}
						// The coins go into the scr_hensu value at 255 through sint_add and are
						// then clamped to 99999.
						this.sint_add(app, app.scr_hensu, 255, num8);
						if (this.sint_get(app, app.scr_hensu, 255) > 99999)
						{
							this.sint_set(app, app.scr_hensu, 255, 99999);
						}
						// Passes the occupant's index (stored as index+1) with 30 before the slot
						// is emptied, so the occupant value must still be set here.
						this.otomo_exp_dat_set2(app, (int)app.scr_hensu[3536 + (int)app.selCurPos] - 1, 30);
						app.scr_hensu[3536 + (int)app.selCurPos] = 0;
					}
					// syuukaku_time_keep runs after either kind of payout.
					this.syuukaku_time_keep(app);
				}
			}
			else if (app.genCnt == 0)
			{
				// In grid mode, touching the current slot again confirms. Touching another slot
				// moves the cursor and re-inits sel_ctrl for 6 items in rows of 3.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 1032192L) != 0L)
				{
					int num9 = app.selCurPos;
					app.selCurPos = (short)this.get_sc_key_idx(app.joyTrg & 1032192L);
					if (num9 == (int)app.selCurPos)
					{
						num = 1;
					}
					else
					{
						this.snd_req_sub(app, 23, 1);
						this.sel_ctrl_sub_init(app, 2, (int)app.selCurPos, 6, 3, 1);
					}
				}
				if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					this.snd_req_sub(app, 24, 1);
					// A nonzero selSys means focus is on the mode row; confirming there only
					// returns the cursor to slot 0.
					if (app.selSys != 0)
					{
						app.selSys = 0;
						app.selCurPos = 0;
						this.sel_ctrl_sub_init(app, 2, (int)app.selCurPos, 6, 3, 1);
					}
					else if (app.selPos != 0 && (int)app.sys_save[129 + (int)app.selCurPos] == 0)
					{
						// Nonzero selPos is convert mode, and locked slots fall through to the gem
						// branch. Converting is refused while a planter holds a seed (ids start at
						// 24). When ueki_time_get parts 0..2 are all zero the contents are ready,
						// which selects the message.
						if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 1 && (int)app.scr_hensu[3536 + (int)app.selCurPos] >= 24)
						{
							int num2 = this.ueki_time_get(app, (int)app.selCurPos, 0);
							int num3 = this.ueki_time_get(app, (int)app.selCurPos, 1);
							int num4 = this.ueki_time_get(app, (int)app.selCurPos, 2);
							app.dialogFlg = 2;
							if (num3 == 0 && num2 == 0 && num4 == 0)
							{
								if (gameSystem.japan)
								{
									app.diaSubStr = "実の収穫後、設備を入れ替えられます。";
									this.dialog(app, "プランターには収穫可能な実が生っています。 ");
								}
								else
								{
									app.diaSubStr = "Cannot convert room until after harvesting.";
									this.dialog(app, "Harvestable fruit is still in the planter.");
								}
							}
							else if (gameSystem.japan)
							{
								app.diaSubStr = "お種の収穫後、設備を入れ替えられます。";
								this.dialog(app, "プランターにまだお種が植えられています。");
							}
							else
							{
								app.diaSubStr = "Cannot convert room until after harvesting.";
								this.dialog(app, "The seed is still in the planter.");
							}
						}
						else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 3 && (int)app.scr_hensu[3536 + (int)app.selCurPos] > 0)
						{
							int num2 = this.ueki_time_get(app, (int)app.selCurPos, 0);
							int num3 = this.ueki_time_get(app, (int)app.selCurPos, 1);
							int num4 = this.ueki_time_get(app, (int)app.selCurPos, 2);
							app.dialogFlg = 2;
							if (num3 == 0 && num2 == 0 && num4 == 0)
							{
								if (gameSystem.japan)
								{
									app.diaSubStr = "成果の確認後、設備を入れ替えられます。";
									this.dialog(app, "エイユウが派遣から帰還しています。 ");
								}
								else
								{
									app.diaSubStr = "Cannot convert room until results confirmed.";
									this.dialog(app, "A buddy has returned from being dispatched.");
								}
							}
							else if (gameSystem.japan)
							{
								app.diaSubStr = "エイユウの帰還後、設備を入れ替えられます。";
								this.dialog(app, "エイユウが派遣中の状態です。");
							}
							else
							{
								app.diaSubStr = "Cannot convert room until buddy returns.";
								this.dialog(app, "A buddy is currently being dispatched.");
							}
						}
						else
						{
							// With nothing blocking, convert mode opens the kind picker with its
							// defaults reset.
							app.selOdr = 0;
							app.selOpt = 0;
							app.selAsk = 0;
							app.mnuFlg |= 256;
						}
					}
					else if ((int)app.sys_save[129 + (int)app.selCurPos] == 0)
					{
						// Normal mode on an unlocked slot acts according to the slot's kind.
						if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 0)
						{
							// A slot with no kind opens the picker and switches selPos to 1.
							// akichi_tap_flg records that selPos must return to 0 after the kind
							// is set.
							app.akichi_tap_flg = true;
							app.selPos = 1;
							app.selOdr = 0;
							app.selOpt = 0;
							app.selAsk = 0;
							app.mnuFlg |= 256;
						}
						else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 2)
						{
							// An occupied stand opens the three-choice sub-list through genCnt; an
							// empty stand opens the zukan menu to pick an occupant.
							if ((int)app.scr_hensu[3536 + (int)app.selCurPos] > 0)
							{
								app.genCnt = 1;
								app.selAsk = 0;
							}
							else
							{
								app.otomon_otachidai_set_flg = false;
								app.otomon_otachidai_flg = true;
								app.otomon_zukan_flg = true;
								// gobj2d_tbl[3] is scaled back to 1 before menu_zukan_init, as in
								// the other zukan openings.
								this.gobj2d_tbl[3].transform.localScale = new Vector3(1f, 1f, 1f);
								this.menu_zukan_init(app);
							}
						}
						else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 1)
						{
							// Seed ids run from 24 to 31, so 24 or more means the planter is
							// planted.
							if ((int)app.scr_hensu[3536 + (int)app.selCurPos] >= 24)
							{
								int num2 = this.ueki_time_get(app, (int)app.selCurPos, 0);
								int num3 = this.ueki_time_get(app, (int)app.selCurPos, 1);
								int num4 = this.ueki_time_get(app, (int)app.selCurPos, 2);
								// num5 is the number of item 359 needed to speed the planter up.
								int num5 = 1;
								if (num3 == 0 && num2 == 0 && num4 == 0)
								{
									// A weapon harvest is refused while weapon stock is at its
									// max. An item harvest is refused if held + yield exceeds 99,
									// for example 95 held + 6 = 101.
									if (app.scr_hensu[3542 + (int)app.selCurPos] >= 100 && this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
									{
										app.selOpt = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											app.diaSubStr = "所持数を減らしてから収穫してください。";
											this.dialog(app, "武器これ以上持てません！");
										}
										else
										{
											app.diaSubStr = "The current stock will need to be reduced first.";
											this.dialog(app, "Cannot carry anymore weapons!");
										}
									}
									else
									{
										if (app.scr_hensu[3542 + (int)app.selCurPos] < 100 && this.get_have_item_num(app, (int)app.scr_hensu[3542 + (int)app.selCurPos], 1) + (int)app.scr_hensu[3548 + (int)app.selCurPos] > 99)
										{
											app.selOpt = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												app.diaSubStr = "所持数を減らしてから収穫してください。";
												this.dialog(app, gameSystem.item_nam_tbl[(int)app.scr_hensu[3542 + (int)app.selCurPos]] + "はこれ以上収穫できません！");
											}
											else
											{
												app.diaSubStr = "The current stock will need to be reduced first.";
												this.dialog(app, gameSystem.e_item_nam_tbl[(int)app.scr_hensu[3542 + (int)app.selCurPos]] + " is unable to be harvested!");
											}
										}
										else
										{
											// Starts the effect: farm_efe_set 1 plus two queued
											// effects at x = screen_ofx+230+col*250, y =
											// screen_ofy+300+row*210. Slot 4 (col 1, row 1) gives
											// +480, +510. Weapons or yields of 6 or more use
											// 434/436, others 433/435.
											app.sftKeyChg = 0;
											app.farm_efe_set = 1;
											this.draw_2d_req_init(app);
											if ((int)app.scr_hensu[3542 + (int)app.selCurPos] >= 100 || (int)app.scr_hensu[3548 + (int)app.selCurPos] >= 6)
											{
												this.draw_2d_req(app, 434, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
												this.req_efe_idx++;
												this.draw_2d_req(app, 436, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
												this.req_efe_idx++;
											}
											else
											{
												this.draw_2d_req(app, 433, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
												this.req_efe_idx++;
												this.draw_2d_req(app, 435, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
												this.req_efe_idx++;
											}
										}
									}
								}
								else if ((int)app.scr_hensu[3536 + (int)app.selCurPos] >= 24)
								{
									//加速器数
									if (this.get_have_item_num(app, 359, 1) >= num5)
									{
										// When the planter is not ready, holding enough item 359
										// opens the confirm with selOpt 1, selAsk 1 and selOdr 0
										// highlighted, through bit 536870912.
										app.selOpt = 1;
										app.selAsk = 1;
										app.selOdr = 0;
										app.mnuFlg |= 536870912;
									}
									else
									{
										// dia_str_col_num 1 goes with the shop hint shown as the
										// sub line.
										app.dialogFlg = 2;
										app.dia_str_col_num = 1;
										if (gameSystem.japan)
										{
											app.diaSubStr = "加速器Σは【メニュー】⇒【ショップ】からも購入できます。";
											this.dialog(app, "所持している加速器Σが足りません！");
										}
										else
										{
											app.diaSubStr = "Accelerators can be purchased in the Shop section of the menu.";
											this.dialog(app, "Insufficient Accelerators!");
										}
									}
								}
							}
							else
							{
								// An empty planter opens the seed list as selOpt 3, and genCnt 1
								// routes the next frames to the list branch.
								app.selOpt = 3;
								app.genCnt = 1;
								app.itemIdx = 0;
								app.itemIdxSta = 0;
								app.have_item_list_max = 0;
								// Lists, in id order, seed ids 24..31 whose count scr_flg[660+id]
								// is positive.
								for (int i = 24; i <= 31; i++)
								{
									if ((int)app.scr_flg[660 + i] > 0)
									{
										app.have_item_list[(int)app.have_item_list_max++] = (short)i;
									}
								}
							}
						}
						else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 3)
						{
							if ((int)app.scr_hensu[3536 + (int)app.selCurPos] > 0)
							{
								int num2 = this.ueki_time_get(app, (int)app.selCurPos, 0);
								int num3 = this.ueki_time_get(app, (int)app.selCurPos, 1);
								int num4 = this.ueki_time_get(app, (int)app.selCurPos, 2);
								int num5 = 1;
								if (num3 == 0 && num2 == 0 && num4 == 0)
								{
									// Uses the same coin formula as the payout; the return is
									// refused when current coins + reward reach 99999.
									int num6 = (int)app.scr_hensu[3548 + (int)app.selCurPos];
									num6 += num6 * this.get_have_item_num(app, 367, 1);
									//ジジョコイン数
									if (this.sint_get(app, app.scr_hensu, 255) + num6 >= 99999)
									{
										app.selOpt = 0;
										app.dialogFlg = 2;
										if (gameSystem.japan)
										{
											app.diaSubStr = "所持数を減らしてから受け取ってください。";
											this.dialog(app, "ジジョコインはこれ以上所持できません！");
										}
										else
										{
											app.diaSubStr = "The current weapon stock will need to be reduced first.";
											this.dialog(app, "Cannot carry anymore Maid Coins!");
										}
									}
									else
									{
										app.sftKeyChg = 0;
										app.farm_efe_set = 1;
										this.draw_2d_req_init(app);
										// The larger effects 434/493 are used for item ids ≥100,
										// or when the yield reaches
										// otomon_get_gcoin_tbl[(otomon_para_tbl[occupant-1][7]-1)/2]*150/100
										// + scr_hensu[3629+occupant-1] + 2.
										if ((int)app.scr_hensu[3542 + (int)app.selCurPos] >= 100 || (int)app.scr_hensu[3548 + (int)app.selCurPos] >= (int)(this.otomon_get_gcoin_tbl[((int)this.otomon_para_tbl[(int)app.scr_hensu[3536 + (int)app.selCurPos] - 1][7] - 1) / 2] * 150 / 100 + ((int)app.scr_hensu[(int)(3629 + app.scr_hensu[3536 + (int)app.selCurPos] - 1)] + 2)))
										{
											this.draw_2d_req(app, 434, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
											this.req_efe_idx++;
											this.draw_2d_req(app, 493, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
											this.req_efe_idx++;
										}
										else
										{
											this.draw_2d_req(app, 433, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
											this.req_efe_idx++;
											this.draw_2d_req(app, 492, this.screen_ofx + (230 + (int)app.selCurPos % 3 * 250), this.screen_ofy + (300 + (int)app.selCurPos / 3 * 210), 0);
											this.req_efe_idx++;
										}
									}
								}
								//加速器数
								else if (this.get_have_item_num(app, 359, 1) >= num5)
								{
									app.selOpt = 1;
									app.selAsk = 1;
									app.selOdr = 0;
									app.mnuFlg |= 536870912;
								}
								else
								{
									app.dialogFlg = 2;
									app.dia_str_col_num = 1;
									if (gameSystem.japan)
									{
										app.diaSubStr = "加速器Σは【メニュー】⇒【ショップ】からも購入できます。";
										this.dialog(app, "所持している加速器Σが足りません！");
									}
									else
									{
										app.diaSubStr = "Accelerators can be purchased in the Shop section of the menu.";
										this.dialog(app, "Insufficient Accelerators!");
									}
								}
							}
							else
							{
								// An empty dispatch slot opens the zukan menu with
								// otomon_haken_flg set, to pick who is sent.
								app.otomon_haken_flg = true;
								app.otomon_zukan_flg = true;
								this.gobj2d_tbl[3].transform.localScale = new Vector3(1f, 1f, 1f);
								this.menu_zukan_init(app);
							}
						}
					}
					else if (this.kakin_dat_get(app) >= 100)
					{
						// A locked slot with at least 100 gems opens the unlock confirm as selOpt
						// 2.
						app.selOpt = 2;
						app.selAsk = 1;
						app.selOdr = 0;
						app.mnuFlg |= 536870912;
					}
					else
					{
						//課金ジェム数
						app.dialogFlg = 2;
						if (gameSystem.japan)
						{
							this.dialog(app, "所持しているジェムが足りません！");
						}
						else
						{
							this.dialog(app, "Insufficient Gems!");
						}
					}
				}
				else if ((app.joyTrg & 3145728L) != 0L)
				{
					int num10 = app.selPos;
					// Touching a mode tab sets selPos to the index minus 6; a real change resets
					// the cursor to slot 0.
					app.selPos = (short)(this.get_sc_key_idx(app.joyTrg & 3145728L) - 6);
					if (num10 != (int)app.selPos)
					{
						this.snd_req_sub(app, 23, 1);
						app.selCurPos = 0;
						this.sel_ctrl_sub_init(app, 2, (int)app.selCurPos, 6, 3, 1);
					}
				}
				else if ((app.joyCnt & 201L) != 0L)
				{
					// Mask 201 covers the direction bits 1, 8, 64 and 128.
					if (app.selSys == 0)
					{
						// Bit 1 on the top row, or bit 8 on the bottom row, moves focus to the
						// mode row; any other move goes through sel_ctrl.
						if (((int)app.selCurPos / 3 == 0 && (app.joyCnt & 1L) != 0L) || ((int)app.selCurPos / 3 == 1 && (app.joyCnt & 8L) != 0L))
						{
							this.snd_req_sub(app, 23, 1);
							app.selSys = 1;
						}
						else
						{
							app.selCurPos = (short)this.sel_ctrl(app, true);
						}
					}
					else if ((app.joyCnt & 192L) != 0L)
					{
						this.snd_req_sub(app, 23, 1);
						// On the mode row, bits 64 or 128 toggle selPos between 0 and 1.
						app.selPos = (short)(((int)app.selPos + 1) & 1);
					}
					else
					{
						this.snd_req_sub(app, 23, 1);
						app.selSys = 0;
						// Bit 1 lands on the bottom row and bit 8 on the top row, keeping the
						// column. For example, selCurPos 1 with bit 1 becomes 4.
						if ((app.joyCnt & 1L) != 0L)
						{
							app.selCurPos = (short)((int)app.selCurPos % 3 + 3);
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							app.selCurPos = (short)((int)app.selCurPos % 3);
						}
						this.sel_ctrl_sub_init(app, 2, (int)app.selCurPos, 6, 3, 1);
					}
				}
			}
			else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] == 2)
			{
				// Stand sub-list: 0 closes, 1 shows the occupant's effect, 2 changes the occupant.
				num = 0;
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 14680064L) != 0L)
				{
					// Touch index minus 7 gives choice 0..2. Retapping a choice confirms, and so
					// does any tap when touch_mode is nonzero.
					int num7 = this.get_sc_key_idx(app.joyTrg & 14680064L) - 7;
					if ((int)app.selAsk != num7)
					{
						app.selAsk = (short)num7;
						if (this.touch_mode == 0)
						{
							this.snd_req_sub(app, 23, 1);
						}
						else
						{
							num = 1;
						}
					}
					else
					{
						num = 1;
					}
				}
				if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					if ((app.joyTrg & 1024L) != 0L || num != 0)
					{
						this.snd_req_sub(app, 24, 1);
						if (app.selAsk == 1)
						{
							if (gameSystem.japan)
							{
								// Occupant 3, for example, reads entries 4 and 5.
								app.diaSubStr = this.otachidai_setumei[((int)app.scr_hensu[3536 + (int)app.selCurPos] - 1) * 2];
								app.dia_sub_str[0] = this.otachidai_setumei[((int)app.scr_hensu[3536 + (int)app.selCurPos] - 1) * 2 + 1];
							}
							else
							{
								app.diaSubStr = this.e_otachidai_setumei[((int)app.scr_hensu[3536 + (int)app.selCurPos] - 1) * 2];
								app.dia_sub_str[0] = this.e_otachidai_setumei[((int)app.scr_hensu[3536 + (int)app.selCurPos] - 1) * 2 + 1];
							}
							app.dialogFlg = 2;
							app.dia_str_col_num = 1;
							if (gameSystem.japan)
							{
								this.dialog(app, "『" + this.otomon_name[(int)app.scr_hensu[3536 + (int)app.selCurPos] - 1] + "の効果』");
							}
							else
							{
								this.dialog(app, "『" + this.e_otomon_name[(int)app.scr_hensu[3536 + (int)app.selCurPos] - 1] + "'s effects:』");
							}
							// not_flip_cnt 1 is set together with this effect dialog.
							app.not_flip_cnt = 1;
						}
						else if (app.selAsk == 2)
						{
							// Choice 2 reopens the zukan menu in stand mode to swap the occupant.
							app.otomon_otachidai_set_flg = false;
							app.otomon_otachidai_flg = true;
							app.otomon_zukan_flg = true;
							this.gobj2d_tbl[3].transform.localScale = new Vector3(1f, 1f, 1f);
							this.menu_zukan_init(app);
						}
						// Every choice closes the sub-list and resets the answer.
						app.genCnt = 0;
						app.selAsk = 0;
					}
				}
				else if ((app.joyCnt & 128L) != 0L)
				{
					// Bits 128 and 64 wrap the choice over 0..2.
					this.snd_req_sub(app, 23, 1);
					app.selAsk -= 1;
					if (app.selAsk < 0)
					{
						app.selAsk = 2;
					}
				}
				else if ((app.joyCnt & 64L) != 0L)
				{
					this.snd_req_sub(app, 23, 1);
					app.selAsk += 1;
					if (app.selAsk >= 3)
					{
						app.selAsk = 0;
					}
				}
			}
			else
			{
				// Seed list: tapping a seed selects it and tapping it again confirms.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 16760832L) != 0L)
				{
					int num7 = this.get_sc_key_idx(app.joyTrg & 16760832L);
					if ((int)app.itemIdx != num7)
					{
						this.snd_req_sub(app, 23, 1);
						app.itemIdx = (short)num7;
					}
					else
					{
						num = 1;
					}
				}
				if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					// Confirming only does something when the list is not empty; it opens the
					// planting confirm as selOpt 4.
					if ((int)app.have_item_list_max > 0)
					{
						this.snd_req_sub(app, 24, 1);
						app.selOpt = 4;
						app.selAsk = 1;
						app.selOdr = 0;
						app.mnuFlg |= 536870912;
					}
				}
				else
				{
					num = (int)app.itemIdx;
					// item_csr_ctrl3 moves over two columns. If it did not move, bit 1 wraps to
					// the last row of the same column and bit 8 to the first row.
					this.item_csr_ctrl3(app, 5, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
					if (num == (int)app.itemIdx)
					{
						if ((app.joyCnt & 1L) != 0L)
						{
							// For example, with 7 seeds and itemIdx 1: 9, then 7, then 5, which is
							// the last odd-column entry.
							app.itemIdx = (short)(app.itemIdx + 10 - 2);
							while ((int)app.itemIdx >= (int)app.have_item_list_max)
							{
								app.itemIdx -= 2;
							}
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							app.itemIdx = (short)((int)app.itemIdx % 2);
						}
						if (num != (int)app.itemIdx && (int)app.have_item_list_max > 0)
						{
							this.snd_req_sub(app, 23, 1);
						}
					}
				}
			}
		}
		else if ((int)app.scr_hensu[3530 + (int)app.selCurPos] != 2)
		{
			// Handles the yes/no confirm that bit 536870912 opened; it does not run on stand
			// slots.
			num = 0;
			if ((app.joyCnt & 1225L) == 0L)
			{
				// With selAsk 1 the question is shown, and a touch picks selOdr 0 or 1 the same
				// way as the stand list. In the result stage, mask 8388608 alone counts as
				// confirm.
				if (app.selAsk == 1)
				{
					if ((app.joyTrg & 6291456L) != 0L)
					{
						int num7 = this.get_sc_key_idx(app.joyTrg & 6291456L) - 7;
						if ((int)app.selOdr != num7)
						{
							app.selOdr = (short)num7;
							if (this.touch_mode == 0)
							{
								this.snd_req_sub(app, 23, 1);
							}
							else
							{
								num = 1;
							}
						}
						else
						{
							num = 1;
						}
					}
				}
				else if ((app.joyTrg & 8388608L) != 0L)
				{
					num = 1;
				}
			}
			if ((app.joyTrg & 1024L) != 0L || num != 0)
			{
				if ((app.joyTrg & 1024L) != 0L || num != 0)
				{
					this.snd_req_sub(app, 24, 1);
					if (app.selAsk == 1)
					{
						// selOdr 0 declines and closes the confirm.
						if (app.selOdr == 0)
						{
							app.mnuFlg &= -536870913;
							app.selOpt = 0;
						}
						else if (app.selOpt != 4)
						{
							// Yes on selOpt 1 or 2 moves to result stage 2, which the next confirm
							// closes.
							app.selAsk = 2;
							if (app.selOpt == 1)
							{
								int num2 = this.ueki_time_get(app, (int)app.selCurPos, 0);
								int num3 = this.ueki_time_get(app, (int)app.selCurPos, 1);
								int num4 = this.ueki_time_get(app, (int)app.selCurPos, 2);
								int num5 = 1;
								// Takes num5 from scr_flg[639] and applies use_seichouzai to the
								// slot.
								app.scr_flg[639] -= (sbyte)num5;
								this.use_seichouzai(app, (int)app.selCurPos);
							}
							else if (app.selOpt == 2)
							{
								// Clears the lock, writes sys_save 0..320 through data_idx_save,
								// then takes 100 gems.
								app.sys_save[129 + (int)app.selCurPos] = 0;
								this.data_idx_save(app, app.sys_save, 0, 0, 320);
								this.kakin_dat_add(app, -100, 1);
							}
						}
						else
						{
							// These are the roll thresholds and the yield rows used for planting.
							int[] array = new int[] { 70, 86, 96, 100 };
							short[,] array2 = new short[,]
							{
								{ 3, 4, 5, 10 },
								{ 2, 3, 4, 8 },
								{ 1, 2, 3, 6 }
							};
							app.mnuFlg &= -536870913;
							app.selAsk = 0;
							app.selOdr = 0;
							app.genCnt = 0;
							app.selOpt = 0;
							// have_item_list[itemIdx] is read here before itemIdx is reset below.
							// The seed count drops by 1, the occupant becomes the seed id, and the
							// harvest item becomes 32 + (seed-24), so seed 24 gives 32 and seed 31
							// gives 39.
							app.scr_flg[660 + (int)app.have_item_list[(int)app.itemIdx]]--;
							app.scr_hensu[3536 + (int)app.selCurPos] = app.have_item_list[(int)app.itemIdx];
							app.scr_hensu[3542 + (int)app.selCurPos] = (short)(32 + ((int)app.have_item_list[(int)app.itemIdx] - 24));
							// The tier is the first index where the roll is below the threshold,
							// giving 70/16/10/4 percent. A roll of 90 fails 70 and 86, then passes
							// 96, so tier 2.
							int num2 = this.srnd(app) % 100;
							num = 0;
							while (num < 4)
							{
								if (num2 < array[num])
								{
									break;
								}
								num++;
							}
							// Seeds 24..28 use row 0, seed 29 uses row 1 and seeds 30..31 use row
							// 2. So seed 25 at tier 2 yields 5, and seed 30 at tier 3 yields 6.
							if ((int)app.have_item_list[(int)app.itemIdx] < 29)
							{
								app.scr_hensu[3548 + (int)app.selCurPos] = array2[0, num];
							}
							else if ((int)app.have_item_list[(int)app.itemIdx] < 30)
							{
								app.scr_hensu[3548 + (int)app.selCurPos] = array2[1, num];
							}
							else
							{
								app.scr_hensu[3548 + (int)app.selCurPos] = array2[2, num];
							}
							// scr_hensu[3590] counts plantings. set_ueki_time starts the slot's
							// timer after the yield is stored.
							app.scr_hensu[3590]++;
							this.set_ueki_time(app, (int)app.selCurPos);
							app.itemIdx = 0;
							// joy_wait 5 is set as the confirm closes.
							app.joy_wait = 5L;
						}
					}
					else if (app.selAsk == 2)
					{
						// The result stage closes the confirm and resets its state.
						app.mnuFlg &= -536870913;
						app.selAsk = 0;
						app.selOdr = 0;
						app.selOpt = 0;
					}
				}
			}
			else if ((app.joyCnt & 192L) != 0L && (int)app.selAsk == 1)
			{
				this.snd_req_sub(app, 23, 1);
				// Bits 64/128 toggle the answer between 0 and 1, but only while the question is
				// shown.
				app.selOdr = (short)(((int)app.selOdr + 1) & 1);
			}
		}
	}
}
