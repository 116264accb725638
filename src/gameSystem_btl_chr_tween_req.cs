/*
 * Runs the battle characters' board placement, timed tweens and field setup. Each *_set method
 * claims the first free row (column 0 equal to -1) of a 16-row request table and stores the
 * target, the duration and a delay; if no row is free the request is dropped. The matching *_chk
 * method is meant to be called once per frame: it counts the delay down, then steps the row's
 * counter, computes the value between a start and the target, and pushes it to the model, then
 * frees the row when the counter reaches the duration. Requests for index KEY_DIR_8 drive the
 * camera (_cam, _rot, field_of_view) instead of a model. The remaining methods check board cells,
 * look up enemy positions, start HP counters, move the battle models and choose a battle
 * background.
 */
using UnityEngine;

public partial class gameSystem
{
// 特定エリアが開いてるか
	private int area_free_chk(GameLib app, int size, int cnt, int mon_idx)
	{
		// Returns 1 when a placement for this size fits somewhere on the board, else 0. Cells
		// AREA_1+i form rows of three (row i/3, column i%3), and a cell counts as open when
		// area_chr_chk returns 0 for it. The loop stops at the first fitting i, so i != max
		// afterwards means a fit was found.
		int ret = 0;
		int i;

		int max = 9;
		// Sizes that span two rows start only in the top two rows, so the scan stops before the
		// last row.
		if (size == BTL_CHR_SIZE_LONG || size == BTL_CHR_SIZE_BIG)
		{
			max = 6;
		}

		for (i = 0; i < max; i++)
		{
			// 左端以外ならok
			if (i % 3 != 2)
			{
				if (size == BTL_CHR_SIZE_LONG)
				{
					// Only i = 0 or 1 can pass here; the cell and the one directly below it (i +
					// 3) must both be open.
					if (i / 3 == 0)
					{
						if (area_chr_chk(app, AREA_1+i, 1) == 0 && area_chr_chk(app, AREA_1 + i + 3, 1) == 0)
						{
							break;
						}
					}
				}
				else if (size == BTL_CHR_SIZE_BIGW)
				{
					// Together with the outer column filter this allows only i = 4, and needs that
					// cell and its neighbour at i - 1 to be open.
					if (i % 3 != 0 && i / 3 == 1)
					{
						if (area_chr_chk(app, AREA_1 + i, 1) == 0 && area_chr_chk(app, AREA_1 + i - 1, 1) == 0)
						{
							break;
						}
					}
				}
				else if (size == BTL_CHR_SIZE_S)
				{
					// Leaves i = 1, 4 or 7: the middle column of each row.
					if (i%3 != 0)
					{
						if (area_chr_chk(app, AREA_1 + i, 1) == 0)
						{
							break;
						}
					}
				}
				else
				{
					// All other sizes, BTL_CHR_SIZE_BIG included, test only the single cell i; for
					// BIG that means i in {0, 1, 3, 4}.
					if (area_chr_chk(app, AREA_1 + i, 1) == 0)
					{
						break;
					}
				}
			}
		}

		if (i != max)
		{
			ret = 1;
		}
		return ret;
	}
// エリアの敵情報消去
	private void area_data_del(GameLib app, int idx)
	{
		for (int i = 0; i < 9; i++)
		{
			// An idx of -1 clears all nine entries; otherwise only entries holding that idx are
			// reset to -1.
			if (app.area_emy_idx_tbl[i] == idx || idx == -1)
			{
				app.area_emy_idx_tbl[i] = -1;
			}
		}
	}
// char一時変色
	private void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait)
	{
		// Row layout: 0 target idx (-1 = free), 1 to 3 target RGB in 0 to 255, 4 duration in
		// frames, 5 delay in frames, 6 elapsed frame counter.
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_color_req[a, 0] == -1)
			{
				app.btl_chr_color_req[a, 0] = (short)idx;
				app.btl_chr_color_req[a, 1] = (short)r;
				app.btl_chr_color_req[a, 2] = (short)g;
				app.btl_chr_color_req[a, 3] = (short)b;
				app.btl_chr_color_req[a, 4] = (short)time;
				app.btl_chr_color_req[a, 5] = (short)wait;
				app.btl_chr_color_req[a, 6] = 0;
				break;
			}
		}
	}
	// char一時変色
	private void btl_chr_color_req_chk(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_color_req[i, 0] != -1)
			{
				// The tween starts only after column 5 has been counted down to 0 by the else
				// branch, one frame per call.
				if (app.btl_chr_color_req[i, 5] == 0)
				{
					int idx = app.btl_chr_color_req[i, 0];
					// ratio = elapsed / duration, e.g. duration 10 and elapsed 5 gives 0.5. The
					// start color is read from btl_chr_col on every frame, and that array is only
					// written when the tween ends, so each frame blends from the same start color.
					float now_time = 1.0f / app.btl_chr_color_req[i, 4];
					float ratio = ((float)now_time) * app.btl_chr_color_req[i, 6];
					Color now_color = new Color(app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha[idx] /100.0f);
					Color setColor = new Color((float)app.btl_chr_color_req[i, 1]/255.0f, (float)app.btl_chr_color_req[i, 2]/255.0f, (float)app.btl_chr_color_req[i, 3]/255.0f, app.btl_chr_alpha[idx] / 100.0f);

					now_color = Color.Lerp(now_color, setColor, ratio);
					// When the counter reaches the duration, ratio is 1, so the color sent this
					// frame is the target. The target is then written to btl_chr_col so later
					// tweens start from it, and the row is freed.
					if (app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4])
					{
						if (idx < app.btl_chr_max)
						{
							app.btl_chr_col[idx, 0] = setColor.r;
							app.btl_chr_col[idx, 1] = setColor.g;
							app.btl_chr_col[idx, 2] = setColor.b;
						}
						app.btl_chr_color_req[i, 0] = -1;
						app.btl_chr_color_req[i, 1] = -1;
						app.btl_chr_color_req[i, 2] = -1;
						app.btl_chr_color_req[i, 3] = -1;
						app.btl_chr_color_req[i, 4] = -1;
						app.btl_chr_color_req[i, 5] = -1;
						app.btl_chr_color_req[i, 6] = 0;
					}
					else
					{
						app.btl_chr_color_req[i, 6]++;
					}
					// The character's stored alpha is kept, so a color tween leaves transparency
					// unchanged.
					g3d_col_set_chr(app, app.btl_chr_area[idx], now_color.r, now_color.g, now_color.b, app.btl_chr_alpha[idx] / 100.0f, 0);
				}
				else
				{
					app.btl_chr_color_req[i, 5]--;
				}
			}
		}
	}

	// char一時透明化
	private void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait)
	{
		// Row layout: 0 target idx, 1 target alpha in percent, 2 duration, 3 delay, 4 elapsed
		// counter.
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_alpha_req[a, 0] == -1)
			{
				app.btl_chr_alpha_req[a, 0] = (short)idx;
				app.btl_chr_alpha_req[a, 1] = (short)alpha;
				app.btl_chr_alpha_req[a, 2] = (short)time;
				app.btl_chr_alpha_req[a, 3] = (short)wait;
				app.btl_chr_alpha_req[a, 4] = 0;
				break;
			}
		}
	}
	// char一時透明化
	private void btl_chr_alpha_req_chk(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_alpha_req[i, 0] != -1)
			{
				if (app.btl_chr_alpha_req[i, 3] == 0)
				{
					int wk;
					int idx = app.btl_chr_alpha_req[i, 0];
					float alpha;
					// Integer percent math. For a character the start is its stored btl_chr_alpha;
					// for any idx at or above btl_chr_max the start is taken as 100. Example:
					// start 100, target 0, duration 4, elapsed 1 gives wk = -100 * 1 / 4 = -25 and
					// alpha 0.75.
					if (idx < app.btl_chr_max)
					{
						wk = (app.btl_chr_alpha_req[i, 1] - app.btl_chr_alpha[idx]) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
						alpha = (app.btl_chr_alpha[idx] + wk) / 100.0f;
					}
					else
					{
						wk = (app.btl_chr_alpha_req[i, 1] - 100) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
						alpha = (100 + wk) / 100.0f;
					}

					// The final frame uses the exact target and stores it in btl_chr_alpha, so
					// integer truncation in earlier frames does not carry over.
					if (app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2])
					{
						alpha = app.btl_chr_alpha_req[i, 1] /100.0f;

						if (idx < app.btl_chr_max)
						{
							app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[i, 1];
						}
						app.btl_chr_alpha_req[i, 0] = -1;
						app.btl_chr_alpha_req[i, 1] = -1;
						app.btl_chr_alpha_req[i, 2] = -1;
						app.btl_chr_alpha_req[i, 3] = -1;
						app.btl_chr_alpha_req[i, 4] = 0;
					}
					else
					{
						app.btl_chr_alpha_req[i, 4]++;
					}
					// The stored RGB is kept, so only transparency changes.
					g3d_col_set_chr(app, app.btl_chr_area[idx], app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], alpha, 0);
				}
				else
				{
					app.btl_chr_alpha_req[i, 3]--;
				}
			}
		}
	}

	// char一時移動
	private void btl_chr_trans_req_set(GameLib app, int idx, Vector3 vec, float fov, int time, int wait)
	{
		// Row layout: 0 target idx, 1 duration, 2 delay, 3 elapsed counter, 4 target field of view
		// in hundredths, 5 field-of-view step per frame (filled on the first active frame). In the
		// float table, row 0 holds the target position and row 1 the start position, which is
		// captured later.
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_trans_req[a, 0] == -1)
			{
				app.btl_chr_trans_req[a, 0] = (short)idx;
				app.btl_chr_trans_req[a, 1] = (short)time;
				app.btl_chr_trans_req[a, 2] = (short)wait;
				// 整数精度で受ける
				app.btl_chr_trans_req[a, 4] = (short)(fov * 100.0f);
				app.btl_chr_trans_req[a, 3] = 0;
				app.btl_chr_trans_reqf[a, 0] = vec;
				app.btl_chr_trans_reqf[a, 1].x = 0;
				app.btl_chr_trans_reqf[a, 1].y = 0;
				app.btl_chr_trans_reqf[a, 1].z = 0;
				// chr_move_flg is raised here and raised again on every chk call while the request
				// stays active.
				app.chr_move_flg = true;
				break;
			}
		}
	}
	// char一時移動
	private void btl_chr_trans_req_chk(GameLib app)
	{
		int t, i, a;
		int obj_no = 0;
		float ratio, time;
		Vector3 move = new Vector3(0, 0, 0);
		for (t = 0; t < KEY_DIR_16; t++)
		{
			if (app.btl_chr_trans_req[t, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_trans_req[t, 2] == 0)
				{
					a = app.btl_chr_trans_req[t, 0];
					if (a == KEY_DIR_8)
					{
						// On the first active frame the camera's current position is saved as the
						// start. The field-of-view step is (target - current) * 100 / duration,
						// truncated to a short and applied in hundredths each frame.
						if (app.btl_chr_trans_req[t, 3] == 0)
						{
							app.btl_chr_trans_reqf[t, 1] = app.kp_cam;
							app.btl_chr_trans_req[t, 5] = (short)((app.btl_chr_trans_req[t, 4] - field_of_view*100) / app.btl_chr_trans_req[t, 1]);
						}
					}
					else
					{
						// Players map to a model number through scr_hensu by their board area;
						// enemies map to consecutive model numbers starting at CHR_OBJ_IDX_8.
						if (a < app.btl_ply_max)
						{
							obj_no = app.scr_hensu[HENSU_BTLEND_FBX + app.btl_chr_area[a]];
						}
						else
						{
							obj_no = CHR_OBJ_IDX_8 + a - app.btl_ply_max;
						}
						if (app.btl_chr_trans_req[t, 3] == 0)
						{
							// If the model is missing, the start stays at the zero vector set by
							// btl_chr_trans_req_set.
							if (GSYS.cobj_data_obj[obj_no] != null)
							{
								app.btl_chr_trans_reqf[t, 1] = GSYS.cobj_data_obj[obj_no].transform.position;
							}
						}
					}
					time = 1.0f / app.btl_chr_trans_req[t, 1];
					ratio = 0f;
					// Eased ratio that slows toward the end: after n frames it equals 1.5n/T -
					// n(n-1)/(2T^2). For T = 4 it gives 0.375, 0.6875, 0.9375, then 1.125 on the
					// last frame, where Vector3.Lerp clamps it to 1.
					for (i = 0; i < app.btl_chr_trans_req[t, 3]; i++)
					{
						ratio += time * 1.5f - time * i / app.btl_chr_trans_req[t, 1];
					}

					move = Vector3.Lerp(app.btl_chr_trans_reqf[t, 1], app.btl_chr_trans_reqf[t, 0], ratio);
					// The truncated step is added on every active frame; the last frame then sets
					// field_of_view to the exact target, which removes the accumulated rounding
					// error.
					if (a == KEY_DIR_8 && app.btl_chr_trans_req[t, 5] != 0)
					{
						// 視野角更新
						time = app.btl_chr_trans_req[t, 5] / 100.0f;
						field_of_view += time;
					}
					if (app.btl_chr_trans_req[t, 3] >= app.btl_chr_trans_req[t, 1])
					{
						move = app.btl_chr_trans_reqf[t, 0];
						if (a == KEY_DIR_8)
						{
							field_of_view = app.btl_chr_trans_req[t, 4] / 100.0f;
						}
						app.btl_chr_trans_req[t, 0] = -1;
						app.btl_chr_trans_req[t, 1] = -1;
						app.btl_chr_trans_req[t, 2] = -1;
						app.btl_chr_trans_req[t, 3] = -1;
						app.btl_chr_trans_reqf[t, 0].x = 0;
						app.btl_chr_trans_reqf[t, 0].y = 0;
						app.btl_chr_trans_reqf[t, 0].z = 0;
						app.btl_chr_trans_reqf[t, 1].x = 0;
						app.btl_chr_trans_reqf[t, 1].y = 0;
						app.btl_chr_trans_reqf[t, 1].z = 0;
					}
					else
					{
						app.btl_chr_trans_req[t, 3]++;
					}
					// The camera result goes to _cam and is not written to a transform; a
					// character result is written to its model's position only when that model
					// exists.
					if (a == KEY_DIR_8)
					{
						_cam = move;
					}
					else if(GSYS.cobj_data_obj[obj_no] != null)
					{
						GSYS.cobj_data_obj[obj_no].transform.position = move;
					}
				}
				else
				{
					app.btl_chr_trans_req[t, 2]--;
				}
			}
		}
	}

	// char一時回転
	private void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 vec, int time, int wait)
	{
		// Converts the Euler angles to the target quaternion once, when the request is queued; the
		// start rotation is captured on the first active frame.
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_rotate_req[a, 0] == -1)
			{
				app.btl_chr_rotate_req[a, 0] = (short)idx;
				app.btl_chr_rotate_req[a, 1] = (short)time;
				app.btl_chr_rotate_req[a, 2] = (short)wait;
				app.btl_chr_rotate_req[a, 3] = 0;
				app.btl_chr_rotate_reqf[a, 0] = Quaternion.Euler(vec);
				app.btl_chr_rotate_reqf[a, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}

	// char一時クオータニオン回転
	private void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion qua, int time, int wait)
	{
		// Same as btl_chr_rotate_req_set, but takes the target quaternion directly.
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_rotate_req[a, 0] == -1)
			{
				app.btl_chr_rotate_req[a, 0] = (short)idx;
				app.btl_chr_rotate_req[a, 1] = (short)time;
				app.btl_chr_rotate_req[a, 2] = (short)wait;
				app.btl_chr_rotate_req[a, 3] = 0;
				app.btl_chr_rotate_reqf[a, 0] = qua;
				app.btl_chr_rotate_reqf[a, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	// char一時回転
	private void btl_chr_rotate_req_chk(GameLib app)
	{
		// Works like btl_chr_trans_req_chk, with quaternions in btl_chr_rotate_reqf (row 0 target,
		// row 1 start) and the same eased ratio. Quaternion.Lerp clamps the ratio to 1.
		int t, i, a;
		int obj_no = 0;
		float ratio, time;
		Quaternion qua = Quaternion.identity;
		for (t = 0; t < KEY_DIR_16; t++)
		{
			if (app.btl_chr_rotate_req[t, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_rotate_req[t, 2] == 0)
				{
					a = app.btl_chr_rotate_req[t, 0];
					if (a == KEY_DIR_8)
					{
						// The camera start comes from kp_qua, and its result goes to _rot.
						if (app.btl_chr_rotate_req[t, 3] == 0)
						{
							app.btl_chr_rotate_reqf[t, 1] = app.kp_qua;
						}
					}
					else
					{
						if (a < app.btl_ply_max)
						{
							obj_no = app.scr_hensu[HENSU_BTLEND_FBX + app.btl_chr_area[a]];
						}
						else
						{
							obj_no = CHR_OBJ_IDX_8 + a - app.btl_ply_max;
						}
						if (app.btl_chr_rotate_req[t, 3] == 0)
						{
							if (GSYS.cobj_data_obj[obj_no] != null)
							{
								app.btl_chr_rotate_reqf[t, 1] = GSYS.cobj_data_obj[obj_no].transform.rotation;
							}
						}
					}
					time = 1.0f / app.btl_chr_rotate_req[t, 1];
					ratio = 0f;
					for (i = 0; i < app.btl_chr_rotate_req[t, 3]; i++)
					{
						ratio += time * 1.5f - time * i / app.btl_chr_rotate_req[t, 1];
					}
					qua = Quaternion.Lerp(app.btl_chr_rotate_reqf[t, 1], app.btl_chr_rotate_reqf[t, 0], ratio);
					if (app.btl_chr_rotate_req[t, 3] >= app.btl_chr_rotate_req[t, 1])
					{
						qua = app.btl_chr_rotate_reqf[t, 0];
						app.btl_chr_rotate_req[t, 0] = -1;
						app.btl_chr_rotate_req[t, 1] = -1;
						app.btl_chr_rotate_req[t, 2] = -1;
						app.btl_chr_rotate_req[t, 3] = -1;
						app.btl_chr_rotate_reqf[t, 0] = Quaternion.identity;
						app.btl_chr_rotate_reqf[t, 1] = Quaternion.identity;
					}
					else
					{
						app.btl_chr_rotate_req[t, 3]++;
					}
					if (a == KEY_DIR_8)
					{
						_rot = qua;
					}
					else if (GSYS.cobj_data_obj[obj_no] != null)
					{
						GSYS.cobj_data_obj[obj_no].transform.rotation = qua;
					}
				}
				else
				{
					app.btl_chr_rotate_req[t, 2]--;
				}
			}
		}
	}

	// char一時拡大縮小
	private void btl_chr_scale_req_set(GameLib app, int idx, int scale, int time, int wait)
	{
		// Row layout: 0 target idx, 1 duration, 2 delay, 3 elapsed counter, 4 target scale in
		// hundredths, 5 start scale in hundredths taken from btl_chr_scale[idx, 0] when the
		// request is queued.
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_scale_req[a, 0] == -1)
			{
				app.btl_chr_scale_req[a, 0] = (short)idx;
				app.btl_chr_scale_req[a, 1] = (short)time;
				app.btl_chr_scale_req[a, 2] = (short)wait;
				app.btl_chr_scale_req[a, 3] = 0;
				app.btl_chr_scale_req[a, 4] = (short)scale;
				app.btl_chr_scale_req[a, 5] = (short)(app.btl_chr_scale[idx,0] * 100.0f);
				app.chr_move_flg = true;
				break;
			}
		}
	}

	// char一時拡大縮小
	private void btl_chr_scale_req_chk(GameLib app)
	{
		int t, a;
		int obj_no = 0;
		float size, offset;
		for (t = 0; t < KEY_DIR_16; t++)
		{
			if (app.btl_chr_scale_req[t, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req[t, 2] == 0)
				{
					a = app.btl_chr_scale_req[t, 0];
					if (a < app.btl_ply_max)
					{
						obj_no = app.scr_hensu[HENSU_BTLEND_FBX + app.btl_chr_area[a]];
					}
					else
					{
						obj_no = CHR_OBJ_IDX_8 + a - app.btl_ply_max;
					}
					// Linear step per frame. Example: start 100, target 150, duration 10 gives
					// 0.05 per frame, so after 4 frames the offset is 0.2 and x becomes 1.2.
					size = (float)(app.btl_chr_scale_req[t, 4] - app.btl_chr_scale_req[t, 5]) / (float)app.btl_chr_scale_req[t, 1] / 100.0f;
					offset = size * app.btl_chr_scale_req[t, 3];
					if (app.btl_chr_scale_req[t, 3] >= app.btl_chr_scale_req[t, 1])
					{
						// On the last frame the remaining difference is added to the stored x and
						// y scales and the offset is reset to 0, so the M_postScale call below
						// uses the committed values.
						offset = (float)app.btl_chr_scale_req[t, 4] / 100.0f - app.btl_chr_scale[a, 0];
						app.btl_chr_scale[a, 0] += offset;
						// A negative start x adds the offset to y with the opposite sign, so y
						// grows the opposite way from the signed x.
						if (app.btl_chr_scale_req[t, 5] < 0)
						{
							app.btl_chr_scale[a, 1] += (float)(offset * -1.0f);
						}
						else
						{
							app.btl_chr_scale[a, 1] += offset;
						}
						offset = 0f;
						app.btl_chr_scale_req[t, 0] = -1;
						app.btl_chr_scale_req[t, 1] = -1;
						app.btl_chr_scale_req[t, 2] = -1;
						app.btl_chr_scale_req[t, 3] = -1;
						app.btl_chr_scale_req[t, 4] = 0;
						app.btl_chr_scale_req[t, 5] = 0;
					}
					else
					{
						app.btl_chr_scale_req[t, 3]++;
					}
					if (app.btl_chr_scale_req[t, 5] < 0)
					{
						M_postScale(obj_no, app.btl_chr_scale[a, 0] + offset, app.btl_chr_scale[a, 1] + (float)(offset * -1.0f), app.btl_chr_scale[a, 2]);
					}
					else
					{
						M_postScale(obj_no, app.btl_chr_scale[a, 0] + offset, app.btl_chr_scale[a, 1] + offset, app.btl_chr_scale[a, 2]);
					}
				}
				else
				{
					app.btl_chr_scale_req[t, 2]--;
				}
			}
		}
	}
	// char一時拡大縮小
	private void btl_chr_scale_req_set2(GameLib app, int idx, float scale_x, float scale_y, float scale_z, int time, int wait)
	{
		for (int a = 0; a < 16; a++)
		{
			if (app.btl_chr_scale_req2[a, 0] == -1)
			{
				app.btl_chr_scale_req2[a, 0] = (short)idx;
				app.btl_chr_scale_req2[a, 1] = (short)time;
				app.btl_chr_scale_req2[a, 2] = (short)wait;
				app.btl_chr_scale_req2[a, 3] = 0;
				app.btl_chr_scale_req2f[a, 0] = new Vector3(scale_x, scale_y, scale_z);
				// The start is the stored scale, with x negated when btl_vector_flg_chk returns
				// nonzero, so a mirrored character tweens from its mirrored size.
				if (btl_vector_flg_chk(app, idx) == 0)
				{
					app.btl_chr_scale_req2f[a, 1] = new Vector3(app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
				}
				else
				{
					app.btl_chr_scale_req2f[a, 1] = new Vector3(app.btl_chr_scale[idx, 0] * -1.0f, app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
				}
				app.chr_move_flg = true;
				break;
			}
		}
	}

	// char一時拡大縮小
	private void btl_chr_scale_req_chk2(GameLib app)
	{
		int t, i, a;
		float ratio, time;
		int obj_no = 0;
		Vector3 scale;
		for (t = 0; t < KEY_DIR_16; t++)
		{
			if (app.btl_chr_scale_req2[t, 0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req2[t, 2] == 0)
				{
					a = app.btl_chr_scale_req2[t, 0];
					if (a < app.btl_ply_max)
					{
						obj_no = app.scr_hensu[HENSU_BTLEND_FBX + app.btl_chr_area[a]];
					}
					else
					{
						obj_no = CHR_OBJ_IDX_8 + a - app.btl_ply_max;
					}
					time = 1.0f / app.btl_chr_scale_req2[t, 1];
					ratio = 0f;
					// The same eased ratio as the move and rotation tweens. On the last frame it
					// exceeds 1, and Vector3.Lerp clamps it, so scale equals the target there.
					for (i = 0; i < app.btl_chr_scale_req2[t, 3]; i++)
					{
						ratio += time * 1.5f - time * i / app.btl_chr_scale_req2[t, 1];
					}

					scale = Vector3.Lerp(app.btl_chr_scale_req2f[t, 1], app.btl_chr_scale_req2f[t, 0], ratio);
					if (app.btl_chr_scale_req2[t, 3] >= app.btl_chr_scale_req2[t, 1])
					{
						// Only x, stored as its absolute value, and y are saved; z is never
						// tweened, and the stored z is passed to M_postScale on every frame.
						app.btl_chr_scale[a, 0] = absf(app.btl_chr_scale_req2f[t, 0].x);
						app.btl_chr_scale[a, 1] = app.btl_chr_scale_req2f[t, 0].y;
						ratio = 0f;
						app.btl_chr_scale_req2[t, 0] = -1;
						app.btl_chr_scale_req2[t, 1] = -1;
						app.btl_chr_scale_req2[t, 2] = -1;
						app.btl_chr_scale_req2[t, 3] = -1;
						app.btl_chr_scale_req2f[t, 0] = Vector3.zero;
						app.btl_chr_scale_req2f[t, 1] = Vector3.zero;
					}
					else
					{
						app.btl_chr_scale_req2[t, 3]++;
					}
					M_postScale(obj_no, scale.x, scale.y, app.btl_chr_scale[a, 2]);
				}
				else
				{
					app.btl_chr_scale_req2[t, 2]--;
				}
			}
		}
	}

	// 敵座標取得
	private float emy_pos_get(GameLib app, int emy_idx, int area, int pos)
	{
		// Enemy character indices start at btl_ply_max, so the subtraction gives the monster's row
		// in monster_dat_tbl; column 1 of that row supplies the size.
		return emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1]);
	}

	// 敵座標取得
	private float emy_pos_get_sub(GameLib app, int emy_idx, int area, int pos, int size)
	{
		// Areas below 9 use a block of btl_mon_pos_dat rows chosen by size, found by adding that
		// size's offset to the area. Components 0 to 2 then get the per-image correction from
		// monster_pos_hosei.
		float num = btl_mon_pos_dat[area, pos];
		if (size == BTL_CHR_SIZE_S && area < 9)
		{
			num = btl_mon_pos_dat[area + 9, pos];
		}
		else if (size == BTL_CHR_SIZE_LONG && area < 9)
		{
			num = btl_mon_pos_dat[area + KEY_DIR_4, pos];
		}
		else if (size == BTL_CHR_SIZE_BIGW && area < 9)
		{
			num = btl_mon_pos_dat[area + KEY_DIR_13, pos];
		}
		else if (size == BTL_CHR_SIZE_BIG && area < 9)
		{
			num = btl_mon_pos_dat[area + KEY_DIR_22, pos];
		}
		else if (size == BTL_CHR_SIZE_MAX && area < 9)
		{
			num = btl_mon_pos_dat[area + KEY_DIR_31, pos];
		}
		if (pos < 3)
		{
			num += monster_pos_hosei[app.btl_chr_img_no[emy_idx]][pos];
		}
		return num;
	}


	// HPカウンタ
	private void dcount_dat_set(GameLib app, int idx, int num, int wait, int mode=0)
	{
		// Starts the HP counter animation and flags damage calculation, unless mode is 0 and
		// soubi_kouka_chk_sub reports SPA_EFCT_INVALID_TOP_DAMAGE for the character. In that case
		// only a damage display of kind KEY_DIR_14 is requested, after the given wait.
		if(mode != 0 || soubi_kouka_chk_sub(app, idx, SPA_EFCT_INVALID_TOP_DAMAGE, 1) == 0)
		{
			btl_chr_flg_set(app, idx, DAMAGE_CALC_FLG);
			stat_counter_set(app, idx, KEY_DIR_2, num, num);
		}
		else
		{
			dam_draw_req(app, idx, 0, 0, KEY_DIR_14, wait);
		}
	}

	private void btl_chr_material_load()
	{
	}


// モデル取り扱い
	// 戦闘フィールド
	private void btl_end_fbx_mov(GameLib app)
	{
		int i;

		// Players with alpha 0 are not moved. The others are shifted by btl_chr_pos scaled by 0.6
		// on x and lowered by 60 on y.
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				M_postTranslate2(app.scr_hensu[HENSU_BTLEND_FBX + app.btl_chr_area[i]], app.btl_chr_pos_dat[i, 0] + app.btl_chr_pos[i] * 0.6f, app.btl_chr_pos_dat[i, 1] - 60, app.btl_chr_pos_dat[i, 2]);
			}
		}
		// Enemy models are repositioned only when btl_short_cut_num is below KEY_DIR_2.
		if (app.btl_short_cut_num < KEY_DIR_2)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				int idx = CHR_OBJ_IDX_8 + i - app.btl_ply_max;
				// Subtracting 6 from btl_chr_area turns the enemy's board area into the area index
				// that emy_pos_get expects.
				M_postTranslate2(idx, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1) - 60, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
			}
		}
	}

	/// <summary>
	/// Puts the models back at their base positions: the same math as btl_end_fbx_mov without the
	/// 60 drop, and the enemies are always moved.
	/// </summary>
	private void btl_end_fbx_mov_reset(GameLib app)
	{
		int i;

		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				M_postTranslate2(app.scr_hensu[HENSU_BTLEND_FBX + app.btl_chr_area[i]], app.btl_chr_pos_dat[i, 0] + app.btl_chr_pos[i] * 0.6f, app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
			}
		}
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
		{
			int idx = CHR_OBJ_IDX_8 + i - app.btl_ply_max;
			M_postTranslate2(idx, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
		}
	}

	private void btl_3d_map_read(int field_num, int mode)
	{
	}


	// 画像設定
	// field_num：フィールド番号
	private void btl_map_png_set(GameLib app, int field_num)
	{
		// Each field number from 0 to 18 selects its own background pattern table and slot; any
		// other value loads nothing.
		if (field_num == 0)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg00_ptn, ACT_NAME_STANDBY, STAND_OFS_50, DST_IMG_WORK );
		}
		else if (field_num == 1)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg01_ptn, ACT_NAME_STANDBY, STAND_OFS_51, DST_IMG_WORK );
		}
		else if (field_num == 2)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg02_ptn, ACT_NAME_STANDBY, STAND_OFS_52, DST_IMG_WORK );
		}
		else if (field_num == 3)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg03_ptn, ACT_NAME_STANDBY, STAND_OFS_53, DST_IMG_WORK );
		}
		else if (field_num == 4)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg04_ptn, ACT_NAME_STANDBY, STAND_OFS_54, DST_IMG_WORK );
		}
		else if (field_num == 5)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg05_ptn, ACT_NAME_STANDBY, STAND_OFS_55, DST_IMG_WORK );
		}
		else if (field_num == 6)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg06_ptn, ACT_NAME_STANDBY, STAND_OFS_56, DST_IMG_WORK );
		}
		else if (field_num == 7)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg07_ptn, ACT_NAME_STANDBY, 57, DST_IMG_WORK );
		}
		else if (field_num == 8)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg08_ptn, ACT_NAME_STANDBY, 58, DST_IMG_WORK);
		}
		else if (field_num == 9)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg09_ptn, ACT_NAME_STANDBY, 59, DST_IMG_WORK);
		}
		else if (field_num == 10)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg10_ptn, ACT_NAME_STANDBY, 60, DST_IMG_WORK);
		}
		else if (field_num == 11)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg11_ptn, ACT_NAME_STANDBY, 61, DST_IMG_WORK);
		}
		else if (field_num == 12)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg12_ptn, ACT_NAME_STANDBY, 62, DST_IMG_WORK);
		}
		else if (field_num == 13)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg13_ptn, ACT_NAME_STANDBY, 63, DST_IMG_WORK);
		}
		else if (field_num == 14)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg14_ptn, ACT_NAME_STANDBY, USER_KEY_BUTTON_MAX, DST_IMG_WORK);
		}
		else if (field_num == 15)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg15_ptn, ACT_NAME_STANDBY, 65, DST_IMG_WORK);
		}
		else if (field_num == 16)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg16_ptn, ACT_NAME_STANDBY, 66, DST_IMG_WORK);
		}
		else if (field_num == 17)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg17_ptn, ACT_NAME_STANDBY, 67, DST_IMG_WORK);
		}
		else if (field_num == 18)
		{
			image_ptn_set_name_png(app, "set", BTYP_MAX, btbg18_ptn, ACT_NAME_STANDBY, 68, DST_IMG_WORK);
		}
	}

	// 戦闘背景用番号取得
	private int btl_map_num_set(GameLib app, int map_num)
	{
		// The default background comes from btl_btbg_tbl. num stays at 9999 when the player is not
		// inside any scr_stop region.
		int map_no = btl_btbg_tbl[map_num];
		int num = 9999;
		int i,j = 0;
		int wk;
		if (btl_btbg_chg_tbl[map_num][0] >= 0)
		{
			for (i = 0; i < app.scr_stop_cnt; i++)
			{
				// Regions are half-open rectangles: X1 <= x < X2 and Y1 <= y < Y2. The first
				// region that contains the player wins.
				if(app.gchr_x[app.plyIdx] >= app.scr_stop[i][BSTOP_X1] && app.gchr_x[app.plyIdx] < app.scr_stop[i][BSTOP_X2] && app.gchr_y[app.plyIdx] >= app.scr_stop[i][BSTOP_Y1] && app.gchr_y[app.plyIdx] < app.scr_stop[i][BSTOP_Y2])
				{
					num = i;
					break;
				}
			}
			if (num < app.scr_stop_cnt)
			{
				i = 0;
				j = 0;
				// The change table is a run of groups, each written as a background number, region
				// ids, then -1. The first group that lists the player's region sets map_no.
				// Example: {5, 2, 3, -1, 7, 4, -1} with region 4 gives 7. If no group lists it,
				// the default is kept.
				while (i < btl_btbg_chg_tbl[map_num].Length)
				{
					wk = btl_btbg_chg_tbl[map_num][i++];
					while (btl_btbg_chg_tbl[map_num][i++] != -1)
					{
						if (btl_btbg_chg_tbl[map_num][i - 1] == num)
						{
							j = -1;
							break;
						}
					}
					if (j == -1)
					{
						map_no = wk;
						break;
					}
				}
			}
		}
		return map_no;
	}
}
