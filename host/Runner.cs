// The host's runner: it plays Unity's part for the game on the console. It sets the settings,
// makes the start object with GameMain, calls Awake and Start, then runs frames the way Unity
// does (time, input, Update, coroutines, animation) and reads back the text a frame shows from
// the glyph quads the game drew. Program.cs drives it from the command line; the tests use it too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UnityEngine;

public class Runner
{
	// The game's design screen, in the points its drawing and touch code use.
	public const int DESIGN_W = 960, DESIGN_H = 640;
	public const int UNTIL_MAX = 3000;

	public readonly GameMain Main;
	public int Frame { get; private set; }
	public bool Trace;
	public TextWriter Out = Console.Out;

	// Input changes for the coming frame, applied after Input.NextFrame has cleared the last edges.
	readonly List<Action> pending = new List<Action>();
	List<string> lines;
	int linesFrame = -1;
	List<string> traced = new List<string>();
	int urlsShown, billingShown;

	public Runner(string dataDir, string saveDir, bool japan)
	{
		Resources.Root = dataDir;
		Directory.CreateDirectory(saveDir);
		Application.persistentDataPath = Path.GetFullPath(saveDir).TrimEnd('/', '\\');
		LogWin.japan = japan;
		Main = new GameObject("GameMain").AddComponent<GameMain>();
		Call(Main, "Awake");
		Call(Main, "Start");
	}

	public bool Quit { get { return Application.isQuitting; } }

	/// <summary>Runs one frame.</summary>
	public void Step()
	{
		int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
		DateTime start = DateTime.UtcNow;
		UnityEngine.Time.Advance(1f / fps);
		Input.NextFrame();
		foreach (Action a in pending) a();
		pending.Clear();
		// Unity calls Update on every enabled behaviour of an active object, then runs the coroutines.
		Call(Main, "Update");
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (b != Main && b.enabled) Call(b, "Update");
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) b.RunCoroutines();
		foreach (Animator a in UnityEngine.Object.FindObjectsOfType<Animator>()) if (a.enabled) a.Tick(UnityEngine.Time.deltaTime);
		foreach (Animation a in UnityEngine.Object.FindObjectsOfType<Animation>()) if (a.enabled) a.Tick(UnityEngine.Time.deltaTime);
		Frame++;
		// What the game hands to the world outside: each URL it opens (Application.OpenURL) and
		// each request to the billing service (stubs/Billing), one line each as it happens.
		for (; urlsShown < Application.openedUrls.Count; urlsShown++)
			Out.WriteLine("== url {0}", Application.openedUrls[urlsShown]);
		for (; billingShown < Billing.Store.Requests.Count; billingShown++)
			Out.WriteLine("== billing {0}", Billing.Store.Requests[billingShown]);
		// Frames run as fast as they can, except while a coroutine runs: it may be waiting on the
		// world outside (a download, gameSystem_auto_heal_res_download.cs), which keeps real time, so such a frame
		// lasts its real length, as in Unity.
		if (Main.RunningCoroutines > 0) {
			TimeSpan rest = start.AddSeconds(1.0 / fps) - DateTime.UtcNow;
			if (rest > TimeSpan.Zero) Thread.Sleep(rest);
		}
		if (Trace && !ScreenLines().SequenceEqual(traced)) Print();
	}

	public void Wait(int frames)
	{
		for (int i = 0; i < frames && !Quit; i++) Step();
	}

	/// <summary>Holds key down for the given frames; it is released on the frame after.</summary>
	public void Hold(KeyCode key, int frames)
	{
		pending.Add(() => Input.SetKey(key, true));
		Wait(frames);
		pending.Add(() => Input.SetKey(key, false));
	}

	public void Press(KeyCode key) { Hold(key, 1); }

	/// <summary>Presses the mouse at the game's screen point (x, y) for one frame.</summary>
	public void Click(int x, int y)
	{
		Vector3 at = GameToWindow(x, y);
		pending.Add(() => Input.SetMouse(0, true, at));
		Step();
		pending.Add(() => Input.SetMouse(0, false, at));
	}

	/// <summary>Runs frames until the screen shows text; throws when it does not within max frames.</summary>
	public void Until(string text, int max = UNTIL_MAX)
	{
		for (int i = 0; !Shows(text); i++) {
			if (i >= max || Quit)
				throw new TimeoutException(string.Format("until \"{0}\": not on the screen after {1} frames (frame {2}, phase {3}{4})",
					text, i, Frame, gameSystem.gameLibWork.gamPha, Quit ? ", the game quit" : ""));
			Step();
		}
	}

	/// <summary>
	/// Moves the stand-in clock (UnityEngine.Time) on by the given seconds before the next frame,
	/// as a pause between two frames would: the game's play time, which it reads from that clock,
	/// moves on with it. The frames themselves keep their length.
	/// </summary>
	public void Clock(float seconds) { UnityEngine.Time.Advance(seconds); }

	public bool Shows(string text) { return string.Join("\n", ScreenLines()).Contains(text); }

	/// <summary>Runs a key script: commands separated by newlines or ';' (see Program.cs).</summary>
	public void Execute(string script)
	{
		foreach (string raw in script.Split('\n', ';')) {
			string cmd = raw.Trim();
			if (cmd == "") continue;
			if (Quit) break;
			string[] w = cmd.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0]) {
			case "wait": Wait(int.Parse(w[1])); break;
			case "press": Press(Key(w[1])); break;
			case "hold": Hold(Key(w[1]), int.Parse(w[2])); break;
			case "click": Click(int.Parse(w[1]), int.Parse(w[2])); break;
			case "print": Print(); break;
			case "clock": Clock(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
			case "until":
				// The last word is MAX when it is a number and not the only one.
				string text = cmd.Substring(5).Trim();
				int max;
				if (w.Length > 2 && int.TryParse(w[w.Length - 1], out max)) Until(text.Substring(0, text.LastIndexOfAny(new[] { ' ', '\t' })).Trim(), max);
				else Until(text);
				break;
			default: throw new ArgumentException("unknown script command: " + cmd);
			}
		}
	}

	static KeyCode Key(string name)
	{
		if (!Enum.TryParse(name, true, out KeyCode k)) throw new ArgumentException("unknown key: " + name);
		return k;
	}

	public void Print()
	{
		// The map (scr_hensu[299], 0 the world map) and the leader's position in pixels, so that
		// walking can be seen.
		gameSystem.GameLib app = gameSystem.gameLibWork;
		Out.WriteLine("== frame {0}  phase {1}  map {2}  {3},{4}", Frame, app.gamPha, app.scr_hensu[299],
			app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		foreach (string l in ScreenLines()) Out.WriteLine(l);
		traced = ScreenLines();
	}

	// Calls a behaviour's message method (Awake, Start, Update) as Unity does, private or not.
	static void Call(object o, string name)
	{
		MethodInfo m = o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		try {
			m?.Invoke(o, null);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	//------------------------------------------------------------------
	// Screen coordinates
	//------------------------------------------------------------------
	// The touch code (gameSystem_g3d_req_touch_event.cs onTouchEvent) turns Input.mousePosition (window pixels, origin bottom
	// left) into game points: y = pixelHeight - y, then (p - view) / view_scale, where the design
	// screen is fitted into the window centred with bars (g2d_camera_init, gameSystem_g2d_req_flush.cs). The rest of its
	// mapping (touch_off*, canvas_scale, onTouchEventSub) stays at 0 and 1 here.
	static float ViewScale { get { return Math.Min(Screen.width / (float)DESIGN_W, Screen.height / (float)DESIGN_H); } }
	static float ViewX { get { return (Screen.width - DESIGN_W * ViewScale) / 2; } }
	static float ViewY { get { return (Screen.height - DESIGN_H * ViewScale) / 2; } }

	public static Vector3 GameToWindow(int x, int y)
	{
		// Aimed at the middle of the game point, so that the game's truncations land on it.
		return new Vector3((float)Math.Floor(ViewX + (x + 0.5f) * ViewScale),
			(float)Math.Ceiling(Screen.height - ViewY - (y + 0.5f) * ViewScale), 0);
	}

	static Vector2 WindowToGame(float x, float y)
	{
		return new Vector2((x - ViewX) / ViewScale, (Screen.height - y - ViewY) / ViewScale);
	}

	// Where a point of a 2D layer mesh shows, in game points: through the layer's orthographic
	// camera (turned 180° about x, so y grows downward; gameSystem_g2d_req_flush.cs g2d_camera_init) onto its viewport
	// rectangle in the window, then back through the window-to-game mapping above.
	static Vector2 ToGame(Camera cam, Transform t, Vector3 v)
	{
		Vector3 w = t.position + t.rotation * Vector3.Scale(t.lossyScale, v);
		Quaternion q = cam.transform.rotation;
		Vector3 l = new Quaternion(-q.x, -q.y, -q.z, q.w) * (w - cam.transform.position);
		Rect r = cam.rect;
		float ph = r.height * Screen.height, k = ph / (2 * cam.orthographicSize);
		return WindowToGame(r.x * Screen.width + r.width * Screen.width / 2 + l.x * k, r.y * Screen.height + ph / 2 + l.y * k);
	}

	//------------------------------------------------------------------
	// Screen text
	//------------------------------------------------------------------
	/// <summary>A character a frame shows: its box in game points and how bright it is drawn.</summary>
	public class Glyph
	{
		public char ch;
		public float x, y, w, h, bright, sat;
		public bool dim;
	}

	/// <summary>
	/// The glyphs of the last frame: every quad of a submesh whose texture is the font atlas, in
	/// the meshes of the active 2D layers (gameSystem_g2d_req_flush.cs req_flush: one mesh per layer, one submesh per
	/// material; gameSystem_draw_texture_font.cs: one quad per character, its UV cell telling the character). Copies of a
	/// character at nearly the same place (shadow, bold and outline draws) are dropped, keeping
	/// the brightest.
	/// </summary>
	public List<Glyph> Glyphs()
	{
		List<Glyph> all = new List<Glyph>();
		Camera[] cams = UnityEngine.Object.FindObjectsOfType<Camera>();
		foreach (MeshRenderer r in UnityEngine.Object.FindObjectsOfType<MeshRenderer>()) {
			MeshFilter f = r.GetComponent<MeshFilter>();
			Camera cam = cams.FirstOrDefault(c => c.enabled && c.orthographic && (c.cullingMask & (1 << r.gameObject.layer)) != 0);
			if (!r.enabled || f == null || f.mesh == null || cam == null) continue;
			Mesh m = f.mesh;
			Vector3[] vert = m.vertices;
			Vector2[] uv = m.uv;
			Color[] col = m.colors;
			for (int s = 0; s < m.subMeshCount && s < r.materials.Length; s++) {
				Texture tex = r.materials[s]?.mainTexture;
				if (tex == null || tex.name != "Font Texture") continue;
				int[] tri = m.GetTriangles(s);
				// Each glyph is a quad in the order left top, right top, right bottom, left bottom,
				// split into 0-1-2 and 2-3-0.
				for (int k = 0; k + 5 < tri.Length; k += 6) {
					int[] qv = { tri[k], tri[k + 1], tri[k + 2], tri[k + 4] };
					Vector2 a = ToGame(cam, r.transform, vert[qv[0]]), b = ToGame(cam, r.transform, vert[qv[2]]);
					Glyph g = new Glyph { x = Math.Min(a.x, b.x), y = Math.Min(a.y, b.y), w = Math.Abs(b.x - a.x), h = Math.Abs(b.y - a.y) };
					if (g.w < 0.5f || g.h < 0.5f) continue;	// clipped away
					float u = 0, v = 0;
					foreach (int i in qv) { u += uv[i].x / 4; v += uv[i].y / 4; }
					g.ch = Font.CharOfUV(u, v);
					if (char.IsWhiteSpace(g.ch) || char.IsControl(g.ch)) continue;
					Color c = col[qv[0]];
					float hi = Math.Max(c.r, Math.Max(c.g, c.b)), lo = Math.Min(c.r, Math.Min(c.g, c.b));
					g.bright = hi * c.a;
					g.sat = hi > 0 ? (hi - lo) / hi : 0;
					all.Add(g);
				}
			}
		}
		List<Glyph> kept = new List<Glyph>();
		foreach (Glyph g in all.OrderByDescending(g => g.bright))
			if (!kept.Any(o => o.ch == g.ch && Math.Abs(o.x - g.x) < g.w / 2 && Math.Abs(o.y - g.y) < g.h / 2)) kept.Add(g);
		// Grey text drawn noticeably dimmer than the brightest text is greyed out (a dark colour,
		// such as the navy of the difficulty buttons, is not).
		float top = kept.Count > 0 ? kept.Max(g => g.bright) : 0;
		foreach (Glyph g in kept) g.dim = g.bright < top * 0.7f && g.sat < 0.3f;
		return kept;
	}

	/// <summary>
	/// The text of the last frame, top to bottom: glyphs grouped into lines by height, ordered by
	/// x, a space where the gap is wider than a narrow character, dim text inside [ ].
	/// </summary>
	public List<string> ScreenLines()
	{
		if (linesFrame == Frame && lines != null) return lines;
		lines = new List<string>();
		linesFrame = Frame;
		List<Glyph> gs = Glyphs().OrderBy(g => g.y + g.h / 2).ToList();
		for (int i = 0; i < gs.Count;) {
			float mid = gs[i].y + gs[i].h / 2;
			int j = i;
			while (j < gs.Count && gs[j].y + gs[j].h / 2 - mid < gs[i].h / 2) j++;
			StringBuilder sb = new StringBuilder();
			Glyph prev = null;
			// Text drawn larger than the smallest on its line (the cursor entry of a menu) is put
			// inside < >.
			List<Glyph> line = gs.GetRange(i, j - i);
			float small = line.Min(g => g.h) * 1.1f;
			foreach (Glyph g in line.OrderBy(g => g.x)) {
				bool prevDim = prev != null && prev.dim, big = g.h > small, prevBig = prev != null && prev.h > small;
				if (prevDim && !g.dim) sb.Append(']');
				if (prevBig && !big) sb.Append('>');
				if (prev != null && g.x - (prev.x + prev.w) > g.h * 0.3f) sb.Append(' ');
				if (big && !prevBig) sb.Append('<');
				if (g.dim && !prevDim) sb.Append('[');
				sb.Append(g.ch);
				prev = g;
			}
			if (prev.dim) sb.Append(']');
			if (prev.h > small) sb.Append('>');
			lines.Add(sb.ToString());
			i = j;
		}
		return lines;
	}
}
