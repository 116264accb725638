using UnityEngine;

/// <summary>
/// gameSystem's links to the Unity-side objects: the start MonoBehaviour GSYS, the running gacha
/// reveal, and the two calls the Unity side makes back into gameSystem.
/// </summary>
public partial class gameSystem
{
	// The start MonoBehaviour: the model objects, resource loading, the frame rate and the touch
	// route. The host sets it when it starts.
	public static GameMain GSYS;

	// The reveal of the multi-pull now on screen (gatya_play, gameSystem_gatya_play_top_obj.cs), null when there is none.
	Gatya.Object GatyaObject;

	/// <summary>
	/// ParticleScript2's report that a passing effect has played out. req_efe_idx counts the effects
	/// in flight (one per request, gameSystem_effect_req_sound.cs:70, and the screens that add their own); effect_request2
	/// moves a count into req_efe_idx2, so that one is taken once req_efe_idx is spent.
	/// </summary>
	public void efe_particle_end()
	{
		if (req_efe_idx > 0) {
			req_efe_idx--;
		} else if (req_efe_idx2 > 0) {
			req_efe_idx2--;
		}
	}
}
