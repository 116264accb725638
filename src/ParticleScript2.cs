using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effect spawner on the scene object "Particle2" (efe_particle_set_sub, gameSystem_effect_req_sound.cs). Each request
/// makes the effect's object, named as Unity names a copy of a prefab ("ef005(Clone)" for
/// "efe/ef005"), so the game can find and delete it by that name (gameSystem_kakin_chk_ctrl.cs, gameSystem_imgctrl_notify_util.cs). A par_name other
/// than "" or "2D" marks a lasting effect (the battle auras, gameSystem_btl_phase_flow.cs): its object takes that name.
/// The effect art is not among the game's files, so the objects show nothing.
/// A passing effect plays EFE_TIME seconds; Update, run once a frame like every MonoBehaviour's,
/// then removes it and reports its end to gameSystem, whose req_efe_idx counts the effects still
/// playing (efe_control frees their request slots once it is back at 0, and the gacha and farm
/// screens wait for it). Lasting effects stay until the game deletes them; an effect the game
/// deletes itself reports nothing.
/// </summary>
public class ParticleScript2 : MonoBehaviour
{
	const float EFE_TIME = 1.0f;	// seconds a passing effect plays

	readonly List<GameObject> efe_obj = new List<GameObject>();
	readonly List<float> efe_end = new List<float>();

	/// <summary>
	/// Places the effect efe_name at (x, y, z), scaled by (sx, sy, sz), turned rot_y degrees about
	/// y and mirrored in x when x_vec is -1. tag, tag2 and vector (start, target and travel of a
	/// moving effect), vol (its sound volume), mode (the target it follows) and mo_flg (whether it
	/// takes the requested size) steer particles and sounds that are not shipped.
	/// </summary>
	public void make_particle2(string efe_name, float x, float y, float z, float sx, float sy, float sz, float rot_y, float x_vec,
		Vector3 tag, Vector3 tag2, Vector3 vector, float vol, string par_name, int mode, bool mo_flg)
	{
		bool lasting = par_name != "" && par_name != "2D";
		GameObject obj = new GameObject(lasting ? par_name : efe_name.Substring(efe_name.LastIndexOf('/') + 1) + "(Clone)");
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.rotation = Quaternion.Euler(0f, rot_y, 0f);
		obj.transform.localScale = new Vector3(sx * x_vec, sy, sz);
		if (!lasting) {
			efe_obj.Add(obj);
			efe_end.Add(Time.time + EFE_TIME);
		}
	}

	public void Update()
	{
		for (int i = efe_obj.Count - 1; i >= 0; i--) {
			if (efe_obj[i] != null && Time.time < efe_end[i]) {
				continue;
			}
			if (efe_obj[i] != null) {
				Destroy(efe_obj[i]);
				Glb.Wk.game_system.efe_particle_end();
			}
			efe_obj.RemoveAt(i);
			efe_end.RemoveAt(i);
		}
	}
}
