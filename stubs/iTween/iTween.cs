// Stand-in for the iTween tweening library: the game moves, scales and tints GUI objects with it.
// This replacement puts each object at the tween's end state at once instead of easing it there.
using System.Collections;
using UnityEngine;

public class iTween
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeOutExpo, linear }

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	static float Get(Hashtable h, string key, float old) { return h.ContainsKey(key) ? System.Convert.ToSingle(h[key]) : old; }

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3 p = target.transform.position;
		target.transform.position = new Vector3(Get(args, "x", p.x), Get(args, "y", p.y), Get(args, "z", p.z));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 s = target.transform.localScale;
		target.transform.localScale = new Vector3(Get(args, "x", s.x), Get(args, "y", s.y), Get(args, "z", s.z));
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		GUITexture t = target.GetComponent<GUITexture>();
		if (t != null && args.ContainsKey("color")) t.color = (Color)args["color"];
	}
}
