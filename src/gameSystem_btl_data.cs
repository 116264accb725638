using UnityEngine;

/// <summary>
/// Battle data: the tables the battle set-up and the fight read that are not declared in the
/// first-commit files, and the builders of the placement tables declared there.
/// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Party placement (btl_chr_pos_dat_sub), by party size - 1 (row 6: the layout scr_flg[142]
	/// selects for a party of three): per member in formation order x, y, z and rotation x, y, z.
	/// The party stands on the +x side facing the enemies (btl_mon_pos_dat), the front row
	/// (slots 0-2) at x 2.6 and the back row at 3.8, spread over z like the enemy areas.
	/// </summary>
	static float[][][] btl_chr_pos_dat_sub_make()
	{
		float[][][] tbl = new float[7][][];
		for (int n = 0; n < 7; n++) {
			int num = (n == 6) ? 3 : n + 1;
			tbl[n] = new float[6][];
			for (int m = 0; m < 6; m++) {
				int row = m / 3;
				int col = m % 3;
				int cols = System.Math.Min(num - row * 3, 3);
				if (cols < 1) {
					cols = 1;
				}
				tbl[n][m] = new float[] { 2.6f + row * 1.2f, 0f, (col - (cols - 1) / 2f) * 1.5f, 0f, 0f, 0f };
			}
		}
		return tbl;
	}

	// Length of the stand-in models' motions, in seconds.
	const float BTL_STAND_IN_CLIP_TIME = 1f;

	/// <summary>
	/// The motions of a battle model that is not among the game's files (GSYS.fbx_data_read's
	/// stand-in): a legacy clip for each enemy motion. The standing loop (0) stops at its end, as
	/// btl_emy_ani_ctrl rewinds it there and picks the next; the others play once.
	/// </summary>
	public AnimationClip[] btl_stand_in_clips()
	{
		AnimationClip[] clips = new AnimationClip[emy_anime_name_tbl.Length];
		for (int i = 0; i < clips.Length; i++) {
			clips[i] = new AnimationClip();
			clips[i].name = emy_anime_name_tbl[i];
			clips[i].length = BTL_STAND_IN_CLIP_TIME;
			clips[i].wrapMode = (i == 0) ? WrapMode.ClampForever : WrapMode.Once;
		}
		return clips;
	}

	/// <summary>
	/// The animator controller of a party model that is not among the game's files: a state for
	/// each named party motion (anime_name_tbl), the standing one first.
	/// </summary>
	public RuntimeAnimatorController btl_stand_in_controller()
	{
		System.Collections.Generic.List<AnimationClip> clips = new System.Collections.Generic.List<AnimationClip>();
		foreach (string name in anime_name_tbl) {
			if (name != string.Empty) {
				AnimationClip clip = new AnimationClip();
				clip.name = name;
				clip.length = BTL_STAND_IN_CLIP_TIME;
				clips.Add(clip);
			}
		}
		RuntimeAnimatorController ctrl = new RuntimeAnimatorController();
		ctrl.animationClips = clips.ToArray();
		return ctrl;
	}

	/// <summary>
	/// fuyuu_pos_ofs: a floating monster bobs 0.1 up and down over 40 frames.
	/// </summary>
	static float[] fuyuu_pos_ofs_make()
	{
		float[] tbl = new float[40];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = 0.1f * (float)System.Math.Sin(i * System.Math.PI * 2 / tbl.Length);
		}
		return tbl;
	}

	/// <summary>
	/// The battle groups: the given rows from group 0, and the row lure for the monster lure's
	/// twelve groups from 220 (its jars, then its blocks, six tiers each); none between.
	/// </summary>
	static short[][] monster_group_tbl_make(short[] lure, params short[][] rows)
	{
		short[][] tbl = new short[232][];
		rows.CopyTo(tbl, 0);
		for (int i = 220; i < tbl.Length; i++) {
			tbl[i] = lure;
		}
		return tbl;
	}

	/// <summary>
	/// A skill description table (two lines per skill number, for skills 0 to 112, all that the
	/// skill lists hold: use_skill_list_set) that describes skill skl only; the others have empty
	/// lines.
	/// </summary>
	static string[] skill_setumei_make(int skl, string line1, string line2)
	{
		string[] tbl = new string[113 * 2];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = string.Empty;
		}
		tbl[skl * 2] = line1;
		tbl[skl * 2 + 1] = line2;
		return tbl;
	}
}
