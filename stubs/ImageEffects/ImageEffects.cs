// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the
// camera filters the game eases in and out. Each keeps its setting; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Twirl : MonoBehaviour { public float angle = 50f; }
	public class Vortex : MonoBehaviour { public float angle = 50f; }
	public class Bloom : MonoBehaviour { public float bloomIntensity = 0.5f; }
	public class SepiaTone : MonoBehaviour { }
	public class VignetteAndChromaticAberration : MonoBehaviour { public float intensity = 0.036f; }
}
