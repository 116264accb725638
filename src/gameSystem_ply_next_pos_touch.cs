/*
 * Turns a tap on the map into a target cell for the player character, then turns that target into
 * direction-key bits each frame, so tap-to-move feeds the same input as a pad. touch_pos_chg_key
 * picks a target and talk id from the tapped cell, asks GSYS for a route step, and fills mjoy from
 * ply_next_pos_key_get. When sys_save[28] is 1, those three methods and ply_next_pos_init hand off
 * to the 2 variants, which walk straight toward the tapped cell. Target state lives in shared app
 * fields, where -1 means unset. name_input_init prepares the name-entry screen from a character's
 * stored name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class gameSystem
{








	/// <summary>
	/// Clears the auto-move target and its helper state to -1 and resets route control with
	/// argument 0. ply_next_key_dir_cnt is left unchanged.
	/// </summary>
	private void ply_next_pos_init(gameSystem.GameLib app)
	{
		if (app.sys_save[28] == 1)
		{
			this.ply_next_pos_init2(app);
		}
		else
		{
			app.ply_next_pos_x = -1;
			app.ply_next_pos_y = -1;
			app.ply_next_pos_start_x = -1;
			app.ply_next_pos_start_y = -1;
			app.ply_next_key_dir = -1;
			app.ply_next_pos_old_x = -1;
			app.ply_next_pos_old_y = -1;
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
			app.ply_next_pos_key = 0L;
			app.ply_next_hosei_x = -1;
			app.ply_next_hosei_y = -1;
			GSYS.route_ctrl_init(0);
		}
	}

	/// <summary>
	/// Returns a single direction bit: 128 for negative x, 64 for positive x, 1 for negative y, 8
	/// for positive y, or 0. A pending hosei point is served before the main target. An axis yields
	/// a bit only when the gap is at least the character's speed, so a gap smaller than one step
	/// counts as arrived.
	/// </summary>
	private int ply_next_pos_key_get(gameSystem.GameLib app)
	{
		if (app.sys_save[28] == 1)
		{
			return this.ply_next_pos_key_get2(app);
		}
		int keys = 0;
		int distX = 0;
		int distY = 0;
		int dirX = 0;
		int dirY = 0;
		int speed = app.gchr_spd[(int)app.plyIdx];
		// The hosei point steers one axis at a time, x before y, and is cleared once both gaps are
		// zero. Example: with speed 4, hoseiDx -10 gives 128, while hoseiDx 2 gives no bit but
		// still blocks the y check.
		if (app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1)
		{
			int hoseiDx = (int)(app.ply_next_hosei_x - app.gchr_x[(int)app.plyIdx]);
			int hoseiDy = (int)(app.ply_next_hosei_y - app.gchr_y[(int)app.plyIdx]);
			distX = hoseiDx;
			if (distX < 0)
			{
				distX *= -1;
			}
			distY = hoseiDy;
			if (distY < 0)
			{
				distY *= -1;
			}
			if (distX != 0)
			{
				if (hoseiDx <= -speed)
				{
					dirX = -1;
					keys |= 128;
				}
				else if (hoseiDx >= speed)
				{
					dirX = 1;
					keys |= 64;
				}
			}
			else if (distY != 0)
			{
				if (hoseiDy <= -speed)
				{
					dirY = -1;
					keys |= 1;
				}
				else if (hoseiDy >= speed)
				{
					dirY = 1;
					keys |= 8;
				}
			}
			else
			{
				app.ply_next_hosei_x = -1;
				app.ply_next_hosei_y = -1;
			}
		}
		if (keys != 0)
		{
			return keys;
		}
		dirX = (dirY = 0);
		if (app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1)
		{
			speed = app.gchr_spd[(int)app.plyIdx];
			int dx = (int)(app.ply_next_pos_x - app.gchr_x[(int)app.plyIdx]);
			int dy = (int)(app.ply_next_pos_y - app.gchr_y[(int)app.plyIdx]);
			// Stuck check: the target is not reached and the position equals the last call's. Each
			// stuck call flips the preferred axis (-1, 0, 1, 0), and the fifth in a row abandons
			// the target.
			if ((dx != 0 || dy != 0) && app.ply_next_pos_old_x == (int)app.gchr_x[(int)app.plyIdx] && app.ply_next_pos_old_y == (int)app.gchr_y[(int)app.plyIdx])
			{
				app.ply_next_key_dir = (short)(app.ply_next_key_dir + 1 & 1);
				app.ply_next_key_dir_cnt++;
				if (app.ply_next_key_dir_cnt >= 5)
				{
					keys = 0;
					this.ply_next_pos_init(app);
					return keys;
				}
			}
			else
			{
				app.ply_next_key_dir_cnt = 0;
			}
			app.ply_next_pos_old_x = (int)app.gchr_x[(int)app.plyIdx];
			app.ply_next_pos_old_y = (int)app.gchr_y[(int)app.plyIdx];
			distX = dx;
			if (distX < 0)
			{
				distX *= -1;
			}
			distY = dy;
			if (distY < 0)
			{
				distY *= -1;
			}
			int keyX = 0;
			int keyY = 0;
			if (distX != 0 && app.ply_next_pos_x >= 0)
			{
				if (dx <= -speed)
				{
					keyX |= 128;
					dirX = -1;
				}
				else if (dx >= speed)
				{
					dirX = 1;
					keyX |= 64;
				}
			}
			if (distY != 0 && app.ply_next_pos_y >= 0)
			{
				if (dy <= -speed)
				{
					dirY = -1;
					keyY |= 1;
				}
				else if (dy >= speed)
				{
					dirY = 1;
					keyY |= 8;
				}
			}
			// Only on an exact 30-unit grid point, easy_map_chk is asked about a step in that
			// direction; a result of 0 drops that axis.
			if (keyX != 0 && (int)(app.gchr_x[(int)app.plyIdx] % 30) == 0 && (int)(app.gchr_y[(int)app.plyIdx] % 30) == 0 && GSYS.easy_map_chk((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], dirX, 0) == 0)
			{
				keyX = 0;
			}
			if (keyY != 0 && (int)(app.gchr_x[(int)app.plyIdx] % 30) == 0 && (int)(app.gchr_y[(int)app.plyIdx] % 30) == 0 && GSYS.easy_map_chk((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], 0, dirY) == 0)
			{
				keyY = 0;
			}
			// With nothing left to press, the target is dropped and the code below falls through
			// to return 0.
			if (keyX == 0 && keyY == 0)
			{
				this.ply_next_pos_init(app);
			}
			// Only one axis bit is returned. ply_next_key_dir 0 prefers x and 1 prefers y; -1, as
			// set by init, tries x and then y.
			if (app.ply_next_key_dir == 0 && keyX != 0)
			{
				return keyX;
			}
			if (app.ply_next_key_dir == 1 && keyY != 0)
			{
				return keyY;
			}
			if (keyX != 0)
			{
				return keyX;
			}
			if (keyY != 0)
			{
				return keyY;
			}
		}
		return keys;
	}

	/// <summary>
	/// Sets an auto-move target from the current tap. When mjoy is 0 and no wait is pending, it
	/// replaces mjoy with keys toward that target; key input or ply_next_pos_wait cancels the
	/// target instead. spd is used only by the sys_save[28] variant.
	/// </summary>
	private void touch_pos_chg_key(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int targetId = -1;
		int targetX = -1;
		int targetY = -1;
		if (app.sys_save[28] == 1)
		{
			this.touch_pos_chg_key2(app, ref mjoy, spd);
			return;
		}
		Pnt.Point2D routePos = new Pnt.Point2D(0, 0);
		if ((int)(app.gchr_x[(int)app.plyIdx] % 30) == 0 && (int)(app.gchr_y[(int)app.plyIdx] % 30) == 0)
		{
			GSYS.next_map_posi_set_old((int)(app.gchr_x[(int)app.plyIdx] / 30), (int)(app.gchr_y[(int)app.plyIdx] / 30));
		}
		app.ply_next_pos_key = 0L;
		// After a flick ends with no live touch, the last touch point is reused as the tap.
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		// Entered for a fresh tap with no flick in progress, or to replay a target stored while
		// zoomed now that zoom is back to 1.
		if ((this.layer_zoom[1] == 1f && this.zoom_tx != -1) || (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1))
		{
			if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
			{
				this.zoom_tx = (this.zoom_ty = -1);
			}
			if (this.zoom_tx != -1)
			{
				if (this.layer_zoom[1] == 1f)
				{
					targetX = this.zoom_tx;
					targetY = this.zoom_ty;
					this.zoom_tx = (this.zoom_ty = -1);
					app.ply_next_pos_set_wait = 0;
					GSYS.route_key_wait = 0;
				}
			}
			else
			{
				// Undoes the layer zoom about (480, 320), adds scroll and snaps down to a 60-unit
				// cell. Example: touch x 600, zoom 2, scr_x 100 gives (600-480)/2+480 = 540, then
				// 640, snapped to 600.
				float zoomX = (float)(this.touch_pos_x[0] - 480);
				float zoomY = (float)(this.touch_pos_y[0] - 320);
				zoomX = zoomX / this.layer_zoom[1] + 480f;
				zoomY = zoomY / this.layer_zoom[1] + 320f;
				targetX = ((int)zoomX + (int)app.scr_x) / 60 * 60;
				targetY = ((int)zoomY + (int)app.scr_y) / 60 * 60;
				if (this.layer_zoom[1] != 1f)
				{
					this.zoom_tx = targetX;
					this.zoom_ty = targetY;
				}
			}
			int mapHit = this.map_hit_get(app, (int)app.plyIdx, targetX / 60, targetY / 60, 0);
			// targetId encodes the tap: a box or character id from the hit checks, 1000 plus a
			// warp index on a walkable cell, 9999 on a cell whose hit value is at least atrWlk[1]
			// when scr_flg[37] is set, else -1.
			if (app.scr_flg[37] == 0)
			{
				targetId = this.chr_box_hit_chk(app, (int)app.plyIdx, (short)(targetX / 60 * 60), (short)(targetY / 60 * 60));
				if (targetId == -1)
				{
					targetId = this.chr_hit_chk(app, (int)app.plyIdx, (short)(targetX / 60 * 60), (short)(targetY / 60 * 60), 0);
					if (targetId < 0)
					{
						if (mapHit >= (int)app.atrWlk[1])
						{
							targetId = -1;
						}
						else
						{
							int warpIdx = this.gctrl_worp_idx_search(app, (int)app.plyIdx, (short)(targetX / 60 * 60), (short)(targetY / 60 * 60));
							if (warpIdx >= 0)
							{
								targetId = 1000 + warpIdx;
							}
						}
					}
					else if ((int)app.scr_hensu[299] <= 0 && targetId == 1)
					{
						if (mapHit >= (int)app.atrWlk[1])
						{
							targetId = -1;
						}
						else
						{
							targetId = -1;
						}
					}
				}
			}
			else if (mapHit >= (int)app.atrWlk[1])
			{
				targetId = 9999;
			}
			GSYS.next_map_old_set((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
			// Route queries are throttled: an accepted target sets set_wait to 8, and no new query
			// runs until it is 0 or below.
			if (app.ply_next_pos_set_wait <= 0)
			{
				Pnt.Point2D nextPos = new Pnt.Point2D(0, 0);
				nextPos = GSYS.next_map_posi_get((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx], targetX, targetY, targetId);
				if (nextPos.x != -1 && nextPos.y != -1 && app.ply_next_pos_wait == 0)
				{
					// A negative result marks a target with no display marker. Both coordinates
					// are negated back, so (-120, -60) becomes (120, 60).
					if (nextPos.x < 0)
					{
						nextPos.x *= -1;
						nextPos.y *= -1;
						this.ply_next_pos_set(app, nextPos.x, nextPos.y, targetId);
						app.ply_next_pos_disp_x = -1;
						app.ply_next_pos_disp_y = -1;
					}
					else
					{
						this.ply_next_pos_set(app, nextPos.x, nextPos.y, targetId);
					}
					targetX = nextPos.x;
					targetY = nextPos.y;
					// If the route controller already has a first step, that step replaces the
					// target, with talk id -2.
					routePos = GSYS.next_map_posi_ctrl((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
					if (routePos.x != -1)
					{
						this.ply_next_pos_set(app, routePos.x, routePos.y, -2);
					}
					app.ply_next_pos_wait = 0;
					app.ply_next_pos_set_wait = 8;
				}
				else
				{
					// With no route or an active wait, both the touch and the last touch are
					// discarded so the tap is not retried.
					this.touch_pos_y[0] = (this.last_touch_pos_x[0] = (this.last_touch_pos_y[0] = (this.touch_pos_x[0] = -1)));
				}
			}
			if (app.ply_next_pos_wait != 0)
			{
				GSYS.route_ctrl_init(0);
				this.touch_pos_x[0] = -1;
				this.touch_pos_y[0] = -1;
			}
		}
		// Fetches the next waypoint when there is no target and the character sits on a 30-unit
		// grid point, or when the target is reached exactly. A waypoint equal to the current
		// snapped cell is skipped; no waypoint sets (-1, -1) with id -3.
		if (((app.ply_next_pos_x == -1 || app.ply_next_pos_y == -1) && (int)(app.gchr_x[(int)app.plyIdx] % 30) == 0 && (int)(app.gchr_y[(int)app.plyIdx] % 30) == 0) || (app.ply_next_pos_x == (int)app.gchr_x[(int)app.plyIdx] && app.ply_next_pos_y == (int)app.gchr_y[(int)app.plyIdx]))
		{
			routePos = GSYS.next_map_posi_ctrl((int)app.gchr_x[(int)app.plyIdx], (int)app.gchr_y[(int)app.plyIdx]);
			if (routePos.x != -1)
			{
				if (routePos.x != app.gchr_x[(int)app.plyIdx] / 30 * 30 || routePos.y != app.gchr_y[(int)app.plyIdx] / 30 * 30)
				{
					this.ply_next_pos_set(app, routePos.x, routePos.y, -2);
				}
			}
			else
			{
				this.ply_next_pos_set(app, routePos.x, routePos.y, -3);
			}
		}
		// Manual input or a pending wait cancels auto-move and resets the route with argument 1.
		if (mjoy == 0 && app.ply_next_pos_wait == 0)
		{
			mjoy = this.ply_next_pos_key_get(app);
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			this.ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
		}
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}

	/// <summary>
	/// Sets the target and its display marker to the same point, together with the talk id; all
	/// three are truncated to short.
	/// </summary>
	private void ply_next_pos_set2(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;
		app.ply_next_talk_id = (short)talk_id;
	}

	private void ply_next_pos_add(gameSystem.GameLib app, int ofx, int ofy)
	{
		app.ply_next_pos_x += (short)ofx;
		app.ply_next_pos_y += (short)ofy;
		app.ply_next_pos_disp_x += (short)ofx;
		app.ply_next_pos_disp_y += (short)ofy;
	}

	/// <summary>
	/// A lighter reset than ply_next_pos_init: start, old, hosei and key_dir fields and the route
	/// controller are untouched, and ply_next_move_not_cnt is zeroed.
	/// </summary>
	private void ply_next_pos_init2(gameSystem.GameLib app)
	{
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0L;
		app.ply_next_move_not_cnt = 0;
	}

	/// <summary>
	/// Unlike ply_next_pos_key_get, both axes can be set at once for diagonal input, with no stuck
	/// or wall check. Example: speed 4, dx 12 and dy -8 give 64 | 1 = 65.
	/// </summary>
	private int ply_next_pos_key_get2(gameSystem.GameLib app)
	{
		int keys = 0;
		int speed = app.gchr_spd[(int)app.plyIdx];
		if (app.ply_next_pos_x >= 0)
		{
			int dx = (int)(app.ply_next_pos_x - app.gchr_x[(int)app.plyIdx]);
			if (dx <= -speed)
			{
				keys |= 128;
			}
			else if (dx >= speed)
			{
				keys |= 64;
			}
		}
		if (app.ply_next_pos_y >= 0)
		{
			int dy = (int)(app.ply_next_pos_y - app.gchr_y[(int)app.plyIdx]);
			if (dy <= -speed)
			{
				keys |= 1;
			}
			else if (dy >= speed)
			{
				keys |= 8;
			}
		}
		return keys;
	}

	/// <summary>
	/// Straight-line variant: the tapped cell becomes the target directly, with no zoom correction
	/// or route search.
	/// </summary>
	private void touch_pos_chg_key2(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int targetId = -1;
		app.ply_next_pos_key = 0L;
		if (this.flick_end_flg != 0 && this.touch_pos_x[0] == -1 && this.last_touch_pos_x[0] != -1)
		{
			this.touch_pos_x[0] = this.last_touch_pos_x[0];
			this.touch_pos_y[0] = this.last_touch_pos_y[0];
		}
		if (this.touch_pos_x[0] != -1 && this.flick_start_x[0] == -1)
		{
			int targetX = (this.touch_pos_x[0] + (int)app.scr_x) / 60 * 60;
			int targetY = (this.touch_pos_y[0] + (int)app.scr_y) / 60 * 60;
			int mapHit = this.map_hit_get(app, (int)app.plyIdx, targetX / 60, targetY / 60, 0);
			// Classifies the tap as touch_pos_chg_key does, except there is no box check and an
			// unwalkable cell gives 9999 instead of -1.
			if (app.scr_flg[37] == 0)
			{
				targetId = this.chr_hit_chk(app, (int)app.plyIdx, (short)targetX, (short)targetY, 0);
				if (targetId < 0)
				{
					if (mapHit >= (int)app.atrWlk[1])
					{
						targetId = 9999;
					}
					else
					{
						int warpIdx = this.gctrl_worp_idx_search(app, (int)app.plyIdx, (short)targetX, (short)targetY);
						if (warpIdx >= 0)
						{
							targetId = 1000 + warpIdx;
						}
					}
				}
				else if ((int)app.scr_hensu[299] <= 0 && targetId == 1)
				{
					if (mapHit >= (int)app.atrWlk[1])
					{
						targetId = 9999;
					}
					else
					{
						targetId = -1;
					}
				}
			}
			else if (mapHit >= (int)app.atrWlk[1])
			{
				targetId = 9999;
			}
			if (app.ply_next_pos_wait == 0)
			{
				this.ply_next_pos_set(app, targetX, targetY, targetId);
			}
			else
			{
				this.touch_pos_x[0] = (this.touch_pos_y[0] = -1);
			}
		}
		// Uses the spd argument rather than the character's speed. An axis within spd of the
		// target is set to -1, and the target ends once both axes are -1.
		if (mjoy == 0)
		{
			if (app.ply_next_pos_x >= 0)
			{
				int dx = (int)(app.ply_next_pos_x - app.gchr_x[(int)app.plyIdx]);
				if (dx <= -spd)
				{
					mjoy |= 128;
				}
				else if (dx >= spd)
				{
					mjoy |= 64;
				}
				else
				{
					app.ply_next_pos_x = -1;
				}
			}
			if (app.ply_next_pos_y >= 0)
			{
				int dy = (int)(app.ply_next_pos_y - app.gchr_y[(int)app.plyIdx]);
				if (dy <= -spd)
				{
					mjoy |= 1;
				}
				else if (dy >= spd)
				{
					mjoy |= 8;
				}
				else
				{
					app.ply_next_pos_y = -1;
				}
			}
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			this.ply_next_pos_init2(app);
		}
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = (long)mjoy;
		}
	}

	/// <summary>
	/// Resets menu selection state for name entry. When chr is not -1, it also loads that
	/// character's 10-entry name into input_name.
	/// </summary>
	private void name_input_init(gameSystem.GameLib app, int chr)
	{
		app.selGrp = 0;
		app.selEqu = 0;
		app.show_chr = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selUse = 0;
		app.selSys = 0;
		app.itemIdx = 19;
		app.itemIdxSta = 0;
		app.name_input_on_flg = 0;
		app.name_input_cnt = 0;
		this.shared_data.key_spr_not_draw = 1;
		app.player_max = (sbyte)this.player_num_get(app);
		this.sel_ctrl_init(app, 1, (int)app.selEqu, (int)app.player_max);
		app.sftKeyChg = 3;
		app.name_input_end_chk = 0;
		app.input_chr_no = (short)chr;
		if (app.input_chr_no != -1)
		{
			// chr below 4 is a party slot mapped through btl_narabi_idx_get; a higher value is
			// used as the index directly.
			if (chr < 4)
			{
				app.show_chr = (sbyte)this.btl_narabi_idx_get(app, chr);
			}
			else
			{
				app.show_chr = (sbyte)chr;
			}
			app.selGrp = 1;
			app.name_input_idx = 0;
			for (int i = 0; i < 10; i++)
			{
				int nameFlagBase;
				if (chr < 4)
				{
					// Each name takes 20 flags starting at 1112, two per entry with the low byte
					// first. Example: index 2 gives base 1152, so entry 3 reads flags 1158 and
					// 1159; two 255 bytes yield -1.
					nameFlagBase = 1112 + (int)(app.scr_hensu[269 + (int)app.show_chr] * 10 * 2);
				}
				else
				{
					nameFlagBase = 1112 + (int)(app.show_chr * 10 * 2);
				}
				app.input_name[i] = (short)((app.scr_flg[nameFlagBase + i * 2] & 255) | (app.scr_flg[nameFlagBase + i * 2 + 1] & 255) << 8);
				// name_input_idx counts each entry that is not -1, plus any entry that follows one
				// whose code is 67 or more.
				if ((i > 0 && app.input_name[i - 1] >= 67) || app.input_name[i] != -1)
				{
					app.name_input_idx++;
				}
			}
			if (gameSystem.japan)
			{
				app.name_input_mode = 3;
			}
			else
			{
				app.name_input_mode = 0;
			}
			app.name_input_end_chk = 1;
		}
	}
}
