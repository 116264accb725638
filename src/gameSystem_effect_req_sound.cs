/*
 * Keeps a pool of 200 effect slots in parallel arrays, some held in shared_data. A slot is free
 * when its efe_buff_data_efe_no entry is -1. Requests come through effect_request or
 * effect_request2 and reach efe_req either directly or, for efe_no 5100 and above, through link
 * tables that fill several slots with staggered waits. Each call to draw_req_effect counts a
 * slot's wait down and then launches it once through efe_particle_set_sub. efe_control frees
 * occupied slots once req_efe_idx and req_efe_idx2 are no longer positive. The rest wraps 2D
 * drawing with the doubling flag and screen offset, integer sine lookup, file reading and sound
 * requests gated by saved settings.
 */
using System;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Puts one slot back to the free state: efe_no -1 marks it free and file_no -1 marks it as
	/// having nothing to draw. The wait, the target vectors, the flag and the kp_ snapshots are not
	/// touched here, because efe_req overwrites them when the slot is reused.
	/// </summary>
	private void efe_init(int buff_no)
	{
		this.shared_data.efe_buff_data_efe_no[buff_no] = -1;
		this.shared_data.efe_buff_data_x[buff_no] = 0;
		this.shared_data.efe_buff_data_y[buff_no] = 0;
		this.shared_data.efe_buff_data_z[buff_no] = 0;
		this.efe_buff_data_mode[buff_no] = 0;
		this.efe_buff_data_act_mode[buff_no] = 0;
		this.efe_buff_data_efe_file_no[buff_no] = -1;
		this.efe_buff_data_size[buff_no] = 1f;
	}

	private void efe_all_reset(int bmp_st, int cut_st)
	{
		// Clears every slot without regard to its state, and neither parameter is read.
		for (int i = 0; i < 200; i++)
		{
			this.efe_init(i);
		}
		this.shared_data.effect_req_cnt = 0;
		// Resetting the start index makes the next efe_req search from slot 0.
		this.shared_data.efe_req_idx_start = 0;
	}

	private void effect_req_cnt_reset()
	{
		// Only the counter is zeroed, so any slots still in use stay occupied until efe_kill or
		// efe_all_reset frees them.
		this.shared_data.effect_req_cnt = 0;
	}

	/// <summary>
	/// Claims the first free slot from efe_req_idx_start up to 199 and returns its index, or -1
	/// when none is free. The search does not wrap: with a start of 150 and slots 150 to 199 all
	/// taken, it fails even if lower slots are free.
	/// </summary>
	private int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2)
	{
		int num = this.shared_data.efe_req_idx_start;
		// The start index applies to this call only, so ani_link_req writes it back before each of
		// its own efe_req calls.
		this.shared_data.efe_req_idx_start = 0;
		for (int i = num; i < 200; i++)
		{
			if (this.shared_data.efe_buff_data_efe_no[i] == -1)
			{
				this.efe_init(i);
				this.shared_data.efe_buff_data_efe_no[i] = (short)efe_no;
				this.shared_data.efe_buff_data_x[i] = (short)x;
				this.shared_data.efe_buff_data_y[i] = (short)y;
				this.shared_data.efe_buff_data_z[i] = (short)z;
				this.efe_buff_data_mode[i] = (sbyte)mode;
				this.efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				// A positive wait is counted down once per draw_req_effect call. A zero or
				// negative wait fires on the next call and becomes a delay of -wait/100 seconds;
				// for example, -150 gives 1.5.
				this.efe_buff_data_mk_wait[i] = (short)wait;
				this.efe_buff_hatudou_pos[i] = tag;
				this.efe_buff_target_pos[i] = tag2;
				this.efe_buff_data_size[i] = size;
				this.efe_buff_data_act_mode[i] = (sbyte)pal;
				this.shared_data.efe_buff_data_flg[i] = 0;
				this.shared_data.effect_req_cnt++;
				// These snapshots let draw_req_effect restore the actor context of the moment of
				// the request, even when the effect fires several calls later.
				this.kp_now_act_ply_obj_idx[i] = this.now_act_ply_obj_idx;
				this.kp_now_act_ply_obj[i] = this.now_act_ply_obj;
				this.kp_now_ply_motion_name[i] = this.now_ply_motion_name;
				this.kp_now_act_ply_pos[i] = this.now_act_ply_pos;
				this.kp_now_act_ply_scale[i] = this.now_act_ply_scale;
				// Only numbers below 5000 raise req_efe_idx, and efe_control keeps the slots alive
				// while that counter is positive.
				if (efe_no < 5000)
				{
					this.req_efe_idx++;
				}
				return i;
			}
		}
		return -1;
	}

	private void efe_kill(int buff_no)
	{
		// Accepting -1 lets callers pass a failed efe_req result straight in. The counter is
		// clamped so it never drops below zero.
		if (buff_no != -1)
		{
			this.efe_init(buff_no);
			if (this.shared_data.effect_req_cnt > 0)
			{
				this.shared_data.effect_req_cnt--;
			}
		}
	}

	private void efe_control()
	{
		// Both flags are rebuilt on every call. now_effect_draw_flg becomes 1 only if a slot is
		// occupied while req_efe_idx is positive, and efe_chr_draw_flg is only cleared here.
		this.shared_data.now_effect_draw_flg = 0;
		this.shared_data.efe_chr_draw_flg = 0;
		for (int i = 0; i < 200; i++)
		{
			if (this.shared_data.efe_buff_data_efe_no[i] != -1)
			{
				if (this.req_efe_idx > 0)
				{
					this.shared_data.now_effect_draw_flg = 1;
				}
				else
				{
					// While req_efe_idx2 is positive, occupied slots survive and only
					// battle_efe_idx is cleared. With both counters at or below zero, each
					// occupied slot is killed.
					if (this.req_efe_idx2 > 0)
					{
						gameLibWork.battle_efe_idx = -1;
					}
					else
					{
						this.efe_kill(i);
						this.req_efe_idx2 = 0;
					}
					// Clearing the counter here means every later occupied slot in the same pass
					// also takes this branch, and a negative value is normalised to 0.
					this.req_efe_idx = 0;
				}
			}
		}
	}

	/// <summary>
	/// Rotates pos in place by rt degrees about (cx, cy) using the integer sine table. Each product
	/// is divided by _KEY_DIR_2 on its own, so truncation happens per term.
	/// </summary>
	private void spr_rotate2(int rt, int cx, int cy, int[] pos)
	{
		int num = this.sin_get(rt);
		int num2 = this.cos_get(rt);
		int num3 = pos[0] - cx;
		int num4 = pos[1] - cy;
		pos[0] = num3 * num2 / _KEY_DIR_2 - num4 * num / _KEY_DIR_2 + cx;
		pos[1] = num3 * num / _KEY_DIR_2 + num4 * num2 / _KEY_DIR_2 + cy;
	}

	private int effect_request2(int efe_no, int x, int y, int z, int mode, int wait, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2)
	{
		// Mirrors effect_request, but moves one count from req_efe_idx to req_efe_idx2 whether or
		// not a slot was taken. While req_efe_idx2 is positive, efe_control keeps the slots
		// instead of killing them.
		int result = this.effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2, 0);
		this.req_efe_idx--;
		this.req_efe_idx2++;
		return result;
	}

	private int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, int a_tag = 0)
	{
		return this.effect_request_sub(efe_no, x, y, z, mode, wait, size, 0, tag, tag2, a_tag);
	}

	private int effect_request_sub(int efe_no, int x, int y, int z, int mode, int wait, float size, int act_mode, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, int a_tag)
	{
		// mode - 1 is the battle index, so mode 0 passes -1. A nonzero result replaces the
		// requested position with the one the check left in gameLibWork.efe_pos.
		if (Glb.Wk.game_system.efe_pos_hosei_chk(gameLibWork, mode - 1, efe_no) != 0)
		{
			x = gameLibWork.efe_pos[0];
			y = gameLibWork.efe_pos[1];
			z = gameLibWork.efe_pos[2];
		}
		this.efe_cam_idx = -1;
		this.efe_cam_time = 2;
		this.efe_cam_idx_off_flg = false;
		// effect_data_num counts requested entries: 1 on the direct path, or one per table row on
		// the link-table path.
		this.shared_data.effect_data_num = 0;
		// Numbers from 5100 up index a link table at efe_no - 5100, so 5103 selects row 3. The
		// chosen path returns its last slot index or -1.
		if (efe_no >= 5100)
		{
			if (act_mode != 0)
			{
				return this.ani_link_req2(efe_no, x, y, z, mode, wait, size, tag, tag2, 0);
			}
			return this.ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2, a_tag);
		}
		else
		{
			this.shared_data.effect_data_num++;
			return this.efe_req(0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2);
		}
	}

	/// <summary>
	/// Launches each occupied slot whose wait has expired. The current actor fields are saved first
	/// so that slots with a nonzero act_mode can swap in the second actor set and then put these
	/// values back.
	/// </summary>
	private void draw_req_effect(int mode, int z_mode)
	{
		byte now_act_ply_obj_idx = this.now_act_ply_obj_idx;
		UnityEngine.GameObject now_act_ply_obj = this.now_act_ply_obj;
		string now_ply_motion_name = this.now_ply_motion_name;
		UnityEngine.Vector3 now_act_ply_pos = this.now_act_ply_pos;
		// Occlusion culling is turned off while either request counter is nonzero and turned back
		// on once both are zero.
		if (this.req_efe_idx != 0 || this.req_efe_idx2 != 0)
		{
			this.gcam.GetComponent<UnityEngine.Camera>().useOcclusionCulling = false;
		}
		else
		{
			this.gcam.GetComponent<UnityEngine.Camera>().useOcclusionCulling = true;
		}
		// This flag ends up true only if some slot was still counting down during this pass.
		gameLibWork.efe_req_wait_chk = false;
		for (int i = 0; i < 200; i++)
		{
			if (this.shared_data.efe_buff_data_efe_no[i] != -1 && this.efe_buff_data_efe_file_no[i] != -1)
			{
				// A slot with wait 3 is decremented on three calls (3 to 2, 1, 0) and fires on the
				// fourth.
				if (this.efe_buff_data_mk_wait[i] <= 0)
				{
					// For slots with act_mode 0, the restore below is skipped, so after the call
					// the now_ fields hold the snapshot of the last slot that fired.
					// now_act_ply_scale is never put back.
					this.now_act_ply_obj_idx = this.kp_now_act_ply_obj_idx[i];
					this.now_act_ply_obj = this.kp_now_act_ply_obj[i];
					this.now_ply_motion_name = this.kp_now_ply_motion_name[i];
					this.now_act_ply_pos = this.kp_now_act_ply_pos[i];
					this.now_act_ply_scale = this.kp_now_act_ply_scale[i];
					if (this.efe_buff_data_act_mode[i] != 0)
					{
						this.now_act_ply_obj_idx = this.now_act_ply_obj_idx2;
						this.now_act_ply_obj = this.now_act_ply_obj2;
						this.now_ply_motion_name = this.now_ply_motion_name2;
						this.now_act_ply_pos = this.now_act_ply_pos2;
					}
					bool size_mk_flg = true;
					// Size is applied only when the slot has no battle index or that index has no
					// pending btl_req_wait_time.
					if (this.efe_buff_data_mode[i] > 0 && gameLibWork.btl_req_wait_time[(int)this.efe_buff_data_mode[i] - 1] != 0)
					{
						size_mk_flg = false;
					}
					// Slots whose battle index is at or above btl_ply_max launch unrotated with
					// x_vec -1, unless their number is in the efe_non_hanten_chk list. All other
					// slots launch at 180 degrees with x_vec 1. Positions are stored in
					// hundredths, so x 250 becomes 2.5.
					if ((int)this.efe_buff_data_mode[i] - 1 >= gameLibWork.btl_ply_max && this.efe_buff_data_mode[i] != 0 && this.efe_non_hanten_chk((int)this.shared_data.efe_buff_data_efe_no[i]) == 0)
					{
						this.efe_particle_set_sub((int)this.shared_data.efe_buff_data_efe_no[i], (float)this.shared_data.efe_buff_data_x[i] / 100f, (float)this.shared_data.efe_buff_data_y[i] / 100f, (float)this.shared_data.efe_buff_data_z[i] / 100f, 0f, -1f, this.efe_buff_data_size[i], (float)this.efe_buff_data_mk_wait[i] / -100f, this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], string.Empty, (int)this.efe_buff_data_mode[i], size_mk_flg);
					}
					else
					{
						this.efe_particle_set_sub((int)this.shared_data.efe_buff_data_efe_no[i], (float)this.shared_data.efe_buff_data_x[i] / 100f, (float)this.shared_data.efe_buff_data_y[i] / 100f, (float)this.shared_data.efe_buff_data_z[i] / 100f, 180f, 1f, this.efe_buff_data_size[i], (float)this.efe_buff_data_mk_wait[i] / -100f, this.efe_buff_hatudou_pos[i], this.efe_buff_target_pos[i], string.Empty, (int)this.efe_buff_data_mode[i], size_mk_flg);
					}
					if (this.efe_buff_data_act_mode[i] != 0)
					{
						this.now_act_ply_obj_idx = now_act_ply_obj_idx;
						this.now_act_ply_obj = now_act_ply_obj;
						this.now_ply_motion_name = now_ply_motion_name;
						this.now_act_ply_pos = now_act_ply_pos;
					}
					// Clearing file_no stops the slot from firing again, but it stays occupied
					// until efe_kill frees it.
					this.efe_buff_data_efe_file_no[i] = -1;
				}
				else
				{
					this.efe_buff_data_mk_wait[i]--;
					gameLibWork.efe_req_wait_chk = true;
				}
			}
		}
		this.shared_data.draw_counter = 0;
	}

	private int efe_non_hanten_chk(int efe_no)
	{
		// Returns 1 when efe_no is one of these four numbers and 0 otherwise, using a linear scan.
		int[] array = new int[]
		{
			442,
			85,
			86,
			703
		};
		int[] array2 = array;
		int i = 0;
		int num = array2.Length;
		int result = 0;
		while (i < num)
		{
			if (array[i] == efe_no)
			{
				result = 1;
				break;
			}
			i++;
		}
		return result;
	}

	private void effect_work_init()
	{
		this.efe_all_reset(0, 0);
	}

	/// <summary>
	/// one_draw_efe_idx holds KEY_DIR_3 pairs of (number, wait) in flat form. The first pair whose
	/// number is -1 is filled, and if none is free nothing is recorded.
	/// </summary>
	private void one_draw_efe_no_set(int no, int wait)
	{
		for (int i = 0; i < KEY_DIR_3; i++)
		{
			if (this.shared_data.one_draw_efe_idx[i * 2] == -1)
			{
				this.shared_data.one_draw_efe_idx[i * 2] = (short)no;
				this.shared_data.one_draw_efe_idx[i * 2 + 1] = (short)wait;
				break;
			}
		}
	}

	/// <summary>
	/// Returns 1 only when the exact (number, wait) pair is recorded, so the link-table requests
	/// skip entries that were already marked.
	/// </summary>
	private int one_draw_efe_chk(int no, int wait)
	{
		int result = 0;
		for (int i = 0; i < KEY_DIR_3; i++)
		{
			if ((int)this.shared_data.one_draw_efe_idx[i * 2] == no && (int)this.shared_data.one_draw_efe_idx[i * 2 + 1] == wait)
			{
				result = 1;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// tag is a 1-based battle index, and 0 or less leaves epos unchanged. Only the first
	/// mov_efe_tbl row whose first column equals efe_idx is used. Its second column chooses how to
	/// override the position, and if no row matches, epos is left as it was.
	/// </summary>
	private void pos_mov_efe_chk(int efe_idx, int tag, int[] epos)
	{
		if (tag > 0)
		{
			tag--;
			int[][] array = this.mov_efe_tbl;
			for (int i = 0; i < array.Length; i++)
			{
				int[] array2 = array[i];
				if (array2[0] == efe_idx)
				{
					if (array2[1] == 0)
					{
						if (tag >= gameLibWork.btl_ply_max)
						{
							int num = (int)gameLibWork.btl_chr_area[tag] - 6;
							// Rounds the area offset down to a multiple of 3; for example, area 10
							// gives 4 and then row 3.
							int num2 = num / 3 * 3;
							epos[0] = (int)(this.btl_mon_pos_dat[num2, 0] * 100f);
							epos[1] = (int)(this.btl_mon_pos_dat[num2, 1] * 100f);
							epos[2] = (int)(this.btl_mon_pos_dat[num2, 2] * 100f);
						}
					}
					else if (array2[1] == 1)
					{
						if (tag >= gameLibWork.btl_ply_max)
						{
							int num3 = (int)gameLibWork.btl_chr_area[tag] - 6;
							// Takes the column within a group of three; for example, area 10 gives
							// 4 % 3, which is row 1.
							int num4 = num3 % 3;
							epos[0] = (int)(this.btl_mon_pos_dat[num4, 0] * 100f);
							epos[1] = (int)(this.btl_mon_pos_dat[num4, 1] * 100f);
							epos[2] = (int)(this.btl_mon_pos_dat[num4, 2] * 100f);
						}
						else
						{
							epos[0] = (int)(gameLibWork.btl_chr_pos_dat[tag, 0] * 100f);
							epos[1] = (int)(gameLibWork.btl_chr_pos_dat[tag, 1] * 100f);
							epos[2] = (int)(gameLibWork.btl_chr_pos_dat[tag, 2] * 100f);
						}
					}
					else if (array2[1] == 2)
					{
						// Cases 2 to 4 use fixed x positions in hundredths. Cases 3 and 4 give the
						// two sides the opposite values.
						epos[0] = -530;
						epos[1] = 0;
						epos[2] = 0;
					}
					else if (array2[1] == 3)
					{
						if (tag < gameLibWork.btl_ply_max)
						{
							epos[0] = -190;
							epos[1] = 0;
							epos[2] = 0;
						}
						else
						{
							epos[0] = -610;
							epos[1] = 0;
							epos[2] = 0;
						}
					}
					else if (array2[1] == 4)
					{
						if (tag >= gameLibWork.btl_ply_max)
						{
							epos[0] = -190;
							epos[1] = 0;
							epos[2] = 0;
						}
						else
						{
							epos[0] = -610;
							epos[1] = 0;
							epos[2] = 0;
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Expands one anime_link_tbl row of (effect, wait) pairs, ended by -1 in the effect column,
	/// into slot requests. It returns the result of the last efe_req made, or -1 when no request
	/// was made.
	/// </summary>
	private int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, int a_tag)
	{
		int num = -1;
		int[] array = new int[3];
		int num2 = mode;
		ani_no -= 5100;
		int num3 = this.shared_data.efe_req_idx_start;
		for (int i = 0; this.anime_link_tbl[ani_no][i * 2] != -1; i++)
		{
			int num4 = this.anime_link_tbl[ani_no][i * 2];
			if (num4 < 0)
			{
				num4 *= -1;
			}
			if (this.one_draw_efe_chk(num4, this.anime_link_tbl[ani_no][i * 2 + 1]) == 0)
			{
				// A negative effect number marks an entry that plays only once: its pair is
				// recorded and btl_req_wait_time[mode - 1] is cleared, so these entries expect a
				// mode of 1 or more.
				if (this.anime_link_tbl[ani_no][i * 2] < 0)
				{
					this.one_draw_efe_no_set(num4, this.anime_link_tbl[ani_no][i * 2 + 1]);
					gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}
				mode = num2;
				array[0] = x;
				array[1] = y;
				array[2] = z;
				if (a_tag == 0)
				{
					this.pos_mov_efe_chk(num4, mode, array);
				}
				else
				{
					this.pos_mov_efe_chk(num4, a_tag, array);
				}
				// Numbers from 8192 up have 8192 taken off and are requested only when mode - 1
				// differs from the first entry of btl_act_que_tbl.
				if (this.anime_link_tbl[ani_no][i * 2] >= 8192)
				{
					num4 = this.anime_link_tbl[ani_no][i * 2] - 8192;
					if (mode - 1 != (int)gameLibWork.btl_act_que_tbl[0])
					{
						// A table wait w becomes -(w + wait*100/60). For example, w 30 with wait
						// 60 gives -130, which draw_req_effect fires at once with a 1.3 delay.
						num = this.efe_req(0, num4, array[0], array[1], array[2], mode, (this.anime_link_tbl[ani_no][1 + i * 2] + wait * 100 / 60) * -1, 0, size, tag, tag2);
					}
				}
				else if (this.anime_link_tbl[ani_no][1 + i * 2] < 0)
				{
					// A negative table wait becomes a positive countdown; for example, w -5 with
					// wait 10 gives 15 calls.
					num = this.efe_req(0, num4, array[0], array[1], array[2], mode, (int)this.anime_link_tbl[ani_no][1 + i * 2] * -1 + wait, 0, size, tag, tag2);
				}
				else
				{
					num = this.efe_req(0, num4, array[0], array[1], array[2], mode, (this.anime_link_tbl[ani_no][1 + i * 2] + wait * 100 / 60) * -1, 0, size, tag, tag2);
				}
			}
			// efe_req resets the start index, so restoring it makes each entry search from the
			// same starting slot. The counter rises for every row, including rows that were
			// skipped.
			this.shared_data.efe_req_idx_start = (short)num3;
			this.shared_data.effect_data_num++;
		}
		this.shared_data.efe_req_idx_start = 0;
		return num;
	}

	/// <summary>
	/// Works like ani_link_req, but on anime_link_tbl2, whose pairs begin at offset 2. The 8192 and
	/// non-negative-wait branches pass act_mode 1, so draw_req_effect uses the second actor set for
	/// those slots.
	/// </summary>
	private int ani_link_req2(int ani_no, int x, int y, int z, int mode, int wait, float size, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, int a_tag = 0)
	{
		int num = -1;
		int[] array = new int[3];
		int num2 = mode;
		ani_no -= 5100;
		int num3 = this.shared_data.efe_req_idx_start;
		for (int i = 0; this.anime_link_tbl2[ani_no][i * 2 + 2] != -1; i++)
		{
			int num4 = this.anime_link_tbl2[ani_no][i * 2 + 2];
			if (num4 < 0)
			{
				num4 *= -1;
			}
			if (this.one_draw_efe_chk(num4, this.anime_link_tbl2[ani_no][i * 2 + 1]) == 0)
			{
				if (this.anime_link_tbl2[ani_no][i * 2 + 2] < 0)
				{
					this.one_draw_efe_no_set(num4, this.anime_link_tbl2[ani_no][i * 2 + 1]);
					gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}
				mode = num2;
				array[0] = x;
				array[1] = y;
				array[2] = z;
				if (a_tag == 0)
				{
					this.pos_mov_efe_chk(num4, mode, array);
				}
				else
				{
					this.pos_mov_efe_chk(num4, a_tag, array);
				}
				if (this.anime_link_tbl2[ani_no][i * 2 + 2] >= 8192)
				{
					num4 = this.anime_link_tbl2[ani_no][i * 2 + 2] - 8192;
					if (mode - 1 != (int)gameLibWork.btl_act_que_tbl[0])
					{
						num = this.efe_req(0, num4, array[0], array[1], array[2], mode, (this.anime_link_tbl2[ani_no][1 + i * 2 + 2] + wait * 100 / 60) * -1, 1, size, tag, tag2);
					}
				}
				else if (this.anime_link_tbl2[ani_no][1 + i * 2 + 2] < 0)
				{
					num = this.efe_req(0, num4, array[0], array[1], array[2], mode, (int)this.anime_link_tbl2[ani_no][1 + i * 2 + 2] * -1 + wait, 0, size, tag, tag2);
				}
				else
				{
					num = this.efe_req(0, num4, array[0], array[1], array[2], mode, (this.anime_link_tbl2[ani_no][1 + i * 2 + 2] + wait * 100 / 60) * -1, 1, size, tag, tag2);
				}
			}
			this.shared_data.efe_req_idx_start = (short)num3;
			this.shared_data.effect_data_num++;
		}
		this.shared_data.efe_req_idx_start = 0;
		return num;
	}

	/// <summary>
	/// Launches a particle without a battle target: mode 0 skips the target lookup, and mo_flg is
	/// true.
	/// </summary>
	private void efe_particle_set(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, string par_name)
	{
		this.efe_particle_set_sub(no, x, y, z, rot_y, x_vec, size, wait, tag, tag2, par_name, 0, true);
	}

	private void efe_particle_set_sub(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, UnityEngine.Vector3 tag, UnityEngine.Vector3 tag2, string par_name, int mode, bool mo_flg)
	{
		UnityEngine.Vector3 vector = tag2;
		// When japan is false, four effect numbers are swapped for alternates between 800 and 803.
		if (!japan)
		{
			if (no == 435)
			{
				no = 800;
			}
			else if (no == 436)
			{
				no = 801;
			}
			else if (no == 492)
			{
				no = 802;
			}
			else if (no == 493)
			{
				no = 803;
			}
		}
		this.req_efe_speed = 1f;
		this.req_efe_delay = wait;
		this.req_efe_size = 1f * size;
		// With a battle index, the target position comes from efe_pos_set, in hundredths divided
		// by 100. The target object is looked up through scr_hensu for indexes below btl_ply_max,
		// or else at slot 8 onward; for example, btl_ply_max 4 and mode 6 give slot 9.
		if (mode > 0)
		{
			Glb.Wk.game_system.efe_pos_set(gameLibWork, mode - 1, 0);
			this.now_tag_pos = new UnityEngine.Vector3((float)gameLibWork.efe_pos[0] / 100f, (float)gameLibWork.efe_pos[1] / 100f, (float)gameLibWork.efe_pos[2] / 100f);
			if (mode - 1 < gameLibWork.btl_ply_max)
			{
				this.now_tag_obj = GSYS.cobj_data_obj[(int)gameLibWork.scr_hensu[1050 + (int)gameLibWork.btl_chr_area[mode - 1]]];
			}
			else
			{
				this.now_tag_obj = GSYS.cobj_data_obj[8 + (mode - 1) - gameLibWork.btl_ply_max];
				// Only for the second branch does the extra vector passed on take the launch
				// position instead of tag2.
				vector.Set(x, y, z);
			}
		}
		// The Particle2 object is found by name on every call, so it must exist in the scene.
		ParticleScript2 particleScript = (ParticleScript2)UnityEngine.GameObject.Find("Particle2").GetComponent("ParticleScript2");
		// The resource name is zero-padded to three digits, so number 7 loads efe/ef007.
		// sys_save[KEY_DIR_12] is passed on divided by 100.
		particleScript.make_particle2("efe/ef" + string.Format("{0:D3}", no), x, y, z, 1f * size, 1f * size, 1f * size, rot_y, x_vec, tag, tag2, vector, (float)gameLibWork.sys_save[KEY_DIR_12] / 100f, par_name, mode, mo_flg);
	}

	private void _setColor(int col)
	{
		this.setColor(col);
	}

	/// <summary>
	/// Draws the whole texture at all_img[idx] with white tint. Position doubling comes before the
	/// 2D offset, and an entry of -1 draws nothing.
	/// </summary>
	private void java__drawImageNum(int idx, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		if (this.shared_data.all_img[idx] != -1)
		{
			UnityEngine.Color color = new UnityEngine.Color(1f, 1f, 1f, 1f);
			this.drawImage(this.shared_data.all_img[idx], x, y, 0f, 0f, this.tex_getWidth(this.shared_data.all_img[idx]), this.tex_getHeight(this.shared_data.all_img[idx]), 1f, 1f, 0f, 0, 0, color, color, color, color, 0, this.shared_data.sprite_hanten_flg);
		}
	}

	private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
	{
	}

	private void fillRect(int x1, int y1, int sx, int dankai_sz)
	{
		this.__fillRect(x1, y1, sx, dankai_sz);
	}

	/// <summary>
	/// Uses cos(a) = sin(90 - a). For example, 120 gives -30, which wraps to 330, and sin_get
	/// returns -sin90_tbl[30].
	/// </summary>
	private int cos_get(int ang)
	{
		ang = 90 - ang;
		if (ang < 0)
		{
			ang += 360;
		}
		return this.sin_get(ang);
	}

	/// <summary>
	/// Normalises with a single wrap, so input from -360 to 719 lands in 0 to 359. Angles above 180
	/// are shifted and negated, and 91 to 180 are mirrored, so sin90_tbl needs entries 0 through
	/// 90. For example, 250 gives -sin90_tbl[70].
	/// </summary>
	private int sin_get(int ang)
	{
		int num = 1;
		if (ang < 0)
		{
			ang += 360;
		}
		else if (ang >= 360)
		{
			ang -= 360;
		}
		if (ang > 180)
		{
			ang -= 180;
			num = -1;
		}
		if (ang <= 90)
		{
			num *= this.sin90_tbl[ang];
		}
		else if (ang <= 180)
		{
			num *= this.sin90_tbl[180 - ang];
		}
		return num;
	}

	private void _fillRect(int x, int y, int sx, int sy)
	{
		// A rectangle covering exactly 0,0 to 960x640 is widened to the real screen when there is
		// a screen offset. This happens before doubling and offsetting.
		if (x == 0 && y == 0 && sx == 960 && sy == 640)
		{
			if (this.screen_ofx != 0)
			{
				x = -this.screen_ofx;
				sx = this.screen_width;
			}
			if (this.screen_ofy != 0)
			{
				y = -this.screen_ofy;
				sy = this.screen_height;
			}
		}
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		this.__fillRect(x, y, sx, sy);
	}

	private void _drawLine(int sx, int sy, int ex, int ey)
	{
		this.drawLine(sx, sy, ex, ey);
	}

	private int file_read(string fname, sbyte[] data, int sta_idx, int data_size)
	{
		int file_size;
		// Returns -1 for an empty file. Otherwise it copies at most data_size bytes into data
		// starting at sta_idx; for example, 4096 requested from a 1000-byte file copies and
		// returns 1000.
		byte[] src = this.sysFile.fread_buff(fname, out file_size, japan);
		if (file_size == 0)
		{
			return -1;
		}
		if (data_size > file_size)
		{
			data_size = file_size;
		}
		System.Buffer.BlockCopy(src, 0, data, sta_idx, data_size);
		return data_size;
	}

	/// <summary>
	/// Applies the same doubling and offset as _drawStringWidth, but centres the text and always
	/// returns 0.
	/// </summary>
	private int _drawStringWidthCenter(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		this._drawStringCenter(str, x, y);
		return 0;
	}

	private void _drawStringWidth(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.shared_data.sys_2d_ofs_x;
		y += this.shared_data.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}

	/// <summary>
	/// Position doubling and source-rectangle doubling are controlled by separate flags. The 2D
	/// offsets, including offwidth and offheight, are added only when mode is nonzero, and tex_idx
	/// -1 draws nothing.
	/// </summary>
	private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += this.shared_data.sys_2d_ofs_x + this.shared_data.offwidth;
			y += this.shared_data.sys_2d_ofs_y + this.shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			UnityEngine.Color color = new UnityEngine.Color(1f, 1f, 1f, 1f);
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, color, color, color, color, 0, 0);
		}
	}

	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += this.shared_data.sys_2d_ofs_x + this.shared_data.offwidth;
			y += this.shared_data.sys_2d_ofs_y + this.shared_data.offheight;
		}
		if (tex_idx != -1)
		{
			float sx;
			float sy = sx = 1f;
			// The scale is destination over source: szx 32 with dsx 64 gives 2. szx may already
			// have been doubled above while dsx is not, so with draw_cut_bai_flg set the same
			// input gives a scale of 1.
			if (szx != dsx || szy != dsy)
			{
				sx = (float)dsx / (float)szx;
				sy = (float)dsy / (float)szy;
			}
			UnityEngine.Color color = new UnityEngine.Color(1f, 1f, 1f, 1f);
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, sx, sy, 0f, 0, 0, color, color, color, color, 0, 0);
		}
	}

	private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
	{
		if (flg == 1)
		{
			// The low three colour bytes are repacked and a high alpha part is added: the top bit
			// for flg 1, or the full top byte with additive blending for flg 2. Other flg values
			// draw nothing.
			this.fillRectRGB(x, y, wh, ht, ((color & 255 & 255) | (((color >> 8 & 255) & 255) << 8) | (((color >> KEY_DIR_2) & 255 & 255) << KEY_DIR_2) | -2147483648), 0, 1);
			return;
		}
		if (flg == 2)
		{
			this.shared_data.alpha_mode = 1;
			this.fillRectRGB(x, y, wh, ht, ((color & 255 & 255) | (((color >> 8 & 255) & 255) << 8) | (((color >> KEY_DIR_2) & 255 & 255) << KEY_DIR_2) | -16777216), 0, 1);
			// alpha_mode is reset straight away so that the additive blend affects only this fill.
			this.shared_data.alpha_mode = 0;
		}
	}

	private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
	{
		if (blend_mode == 1)
		{
			// Works like fillRectPolyAng, using only col[0] and choosing the alpha and blend by
			// blend_mode.
			this.fillRectRGB(x, y, szx, szy, ((col[0] & 255 & 255) | (((col[0] >> 8 & 255) & 255) << 8) | (((col[0] >> KEY_DIR_2) & 255 & 255) << KEY_DIR_2) | -2147483648), 0, 1);
			return;
		}
		if (blend_mode == 2)
		{
			this.shared_data.alpha_mode = 1;
			this.fillRectRGB(x, y, szx, szy, ((col[0] & 255 & 255) | (((col[0] >> 8 & 255) & 255) << 8) | (((col[0] >> KEY_DIR_2) & 255 & 255) << KEY_DIR_2) | -16777216), 0, 1);
			this.shared_data.alpha_mode = 0;
		}
	}

	/// <summary>
	/// Fills a triangle from point[0] to point[5] in the first colour. When doubling is on, the
	/// caller's first point_cnt values are doubled in place. Alpha is num/100, so the default of
	/// 100 gives an opaque fill.
	/// </summary>
	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
	{
		int num = 100;
		int num2 = Glb.Def.SPR_BLEND_NORMAL;
		if (this.draw_pos_bai_flg != 0)
		{
			for (int i = 0; i < point_cnt; i++)
			{
				point[i] *= 2;
			}
		}
		if (blend_mode == 1)
		{
			num = KEY_DIR_ANA_ALL;
		}
		else if (blend_mode == 2)
		{
			num2 = Glb.Def.SPR_BLEND_ADD;
		}
		UnityEngine.Color color = new UnityEngine.Color((float)(col[0] >> KEY_DIR_2 & 255) / 255f, (float)(col[0] >> 8 & 255) / 255f, (float)(col[0] & 255) / 255f, (float)num / 100f);
		this.fillTriangle((float)point[0], (float)point[1], (float)point[2], (float)point[3], (float)point[4], (float)point[5], num2, color, color, color);
	}

	private void setColor(int r, int g, int b, int a)
	{
		// Each channel is masked to 8 bits before it is packed into one int.
		this.setColor((r & 255) << KEY_DIR_2 | (g & 255) << 8 | (b & 255));
	}

	public long currentTimeMillis()
	{
		// Derived from realtimeSinceStartup, a float, so precision drops as the session runs
		// longer.
		return (long)(UnityEngine.Time.realtimeSinceStartup * 1000f);
	}

	/// <summary>
	/// 999 keeps the current size, and a negative size is relative, so 24 with -4 gives 20. The
	/// previous size is returned so the caller can restore it.
	/// </summary>
	private int setFont(int fno, int size)
	{
		if (size == 999)
		{
			size = this.old_font_size;
		}
		else if (size < 0)
		{
			size = this.old_font_size + size;
		}
		int result = this.old_font_size;
		this.old_font_size = size;
		this.set_font_type2(size);
		return result;
	}

	private void _setSoftLabel(gameSystem.GameLib app, int mode, string msg)
	{
		// Mode 0 sets label slot 0, and any other mode sets slot 1. The index of the first
		// sftKeyTbl entry equal to msg is stored as the menu return, which stays unchanged when
		// there is no match.
		if (mode == 0)
		{
			app.soft_label[0] = msg;
			for (int num = 0; num < KEY_DIR_28; num++)
			{
				if (msg == this.sftKeyTbl[num])
				{
					app.c_menu_return[0] = (sbyte)num;
					break;
				}
			}
			return;
		}
		app.soft_label[1] = msg;
		for (int num2 = 0; num2 < KEY_DIR_28; num2++)
		{
			if (msg == this.sftKeyTbl[num2])
			{
				app.c_menu_return[1] = (sbyte)num2;
				break;
			}
		}
	}

	private void clearCheckBaion()
	{
		for (int i = 0; i < this.checkBaionTbl.Length; i++)
		{
			this.checkBaionTbl[i] = false;
		}
	}

	/// <summary>
	/// Sound numbers in [KEY_DIR_1, KEY_DIR_28) are stored at no - KEY_DIR_1, and numbers outside
	/// that range are ignored. isCheckBaion returns false for them.
	/// </summary>
	private void setCheckBaion(int no)
	{
		if (no >= KEY_DIR_1 && no < KEY_DIR_28)
		{
			int num = no - KEY_DIR_1;
			this.checkBaionTbl[num] = true;
		}
	}

	private bool isCheckBaion(int no)
	{
		bool result = false;
		if (no >= KEY_DIR_1 && no < KEY_DIR_28)
		{
			int num = no - KEY_DIR_1;
			result = this.checkBaionTbl[num];
		}
		return result;
	}

	private void snd_req_sub(gameSystem.GameLib app, int no, int ch)
	{
		// BGM checks sys_save[2] and every other channel checks sys_save[KEY_DIR_12]. Both also
		// require sys_save[KEY_DIR_6] to be 0. resetAmplitude runs for KEY_DIR_9 even when nothing
		// is played.
		int num = 2;
		if (ch != Slb.AudioTable.CH_BGM)
		{
			num = KEY_DIR_12;
			if (no == KEY_DIR_9)
			{
				this.resetAmplitude();
			}
		}
		// The isCheckBaion test lets each sound number in range play only once until
		// clearCheckBaion runs.
		if ((int)app.sys_save[num] != 0 && (int)app.sys_save[KEY_DIR_6] == 0 && !this.isCheckBaion(no))
		{
			this.setCheckBaion(no);
			Slb.SndDrv.se_req(no, ch);
		}
	}

	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
	{
		// Shares the full-screen widening, doubling and offset of _fillRect. The low 24 bits of
		// col give the colour and col >> KEY_DIR_10 gives the alpha, with alpha_mode 1 switching
		// to additive blending.
		if (sx == 0 && sy == 0 && szx == 960 && szy == 640)
		{
			if (this.screen_ofx != 0)
			{
				sx = -this.screen_ofx;
				szx = this.screen_width;
			}
			if (this.screen_ofy != 0)
			{
				sy = -this.screen_ofy;
				szy = this.screen_height;
			}
		}
		if (this.draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += this.shared_data.sys_2d_ofs_x;
		sy += this.shared_data.sys_2d_ofs_y;
		if (this.shared_data.alpha_mode == 1)
		{
			this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> KEY_DIR_10 & 255, Glb.Def.SPR_BLEND_ADD);
			return;
		}
		this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> KEY_DIR_10 & 255, Glb.Def.SPR_BLEND_NORMAL);
	}

	/// <summary>
	/// Unlike fillRectRGB, this does not widen a full-screen rectangle. It only doubles, offsets
	/// and picks the blend from alpha_mode.
	/// </summary>
	private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += this.shared_data.sys_2d_ofs_x;
		sy += this.shared_data.sys_2d_ofs_y;
		if (this.shared_data.alpha_mode == 1)
		{
			this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
			return;
		}
		this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
	}

	private void java_string_field_get(string field_name, int static_flg, string data)
	{
	}

	private void snd_stop(gameSystem.GameLib app, int ch)
	{
		// Stops the channel regardless of the sound settings.
		Slb.SndDrv.se_stop(ch);
	}

	private void bgm_req(gameSystem.GameLib app, int no)
	{
		if ((int)app.sys_save[2] != 0 && (int)app.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.bgm_req(no);
		}
		// The number is recorded even when the settings block playback.
		this.shared_data.bgm_no = no;
	}

	private void jingle_play_chk()
	{
		// Uses the same gating as non-BGM sounds in snd_req_sub.
		if (gameLibWork.sys_save[KEY_DIR_12] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.jingle_play_chk();
		}
	}

	private void voi_stop(gameSystem.GameLib app)
	{
	}

	private void voice_req_trans(string name, int no)
	{
	}

	private int boss_voi_tbl_idx_get(int boss_idx)
	{
		return -1;
	}

	private void voice_req(int no)
	{
	}

	private void btl_voi_all_release()
	{
	}

	private void btl_voi_data_set(gameSystem.GameLib app, int btl_no)
	{
	}
}
