// Stand-in for the Unity engine's runtime services (UnityEngine): Time, Input, Application,
// Screen, Debug, Random and WWW. Called members only. Time advances when the host calls
// Time.Advance; Input answers from the key and mouse state the host sets for each frame (no pad
// is attached: its buttons and axes stay at rest); WWW does a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return time; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		/// <summary>Host hook: starts the next frame, dt seconds after the last.</summary>
		public static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		PageUp = 280, PageDown = 281, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly bool[] mHeld = new bool[3], mDown = new bool[3], mUp = new bool[3];
		static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }

		public static bool GetKey(KeyCode k) { return held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetButton(string b) { return false; }
		public static bool GetButtonDown(string b) { return false; }
		public static bool GetButtonUp(string b) { return false; }
		public static float GetAxis(string a) { return 0f; }
		public static float GetAxisRaw(string a) { return GetAxis(a); }
		public static bool GetMouseButton(int b) { return mHeld[b]; }
		public static bool GetMouseButtonDown(int b) { return mDown[b]; }
		public static bool GetMouseButtonUp(int b) { return mUp[b]; }

		/// <summary>Host hook: clears the edges of the last frame; what is held stays held.</summary>
		public static void NextFrame()
		{
			down.Clear(); up.Clear();
			for (int i = 0; i < 3; i++) { mDown[i] = false; mUp[i] = false; }
		}

		/// <summary>Host hook: presses or releases a key this frame.</summary>
		public static void SetKey(KeyCode k, bool press)
		{
			if (press && held.Add(k)) down.Add(k);
			if (!press && held.Remove(k)) up.Add(k);
		}

		/// <summary>Host hook: presses or releases a mouse button at a point this frame.</summary>
		public static void SetMouse(int b, bool press, Vector3 at)
		{
			mousePosition = at;
			if (press && !mHeld[b]) { mHeld[b] = true; mDown[b] = true; }
			if (!press && mHeld[b]) { mHeld[b] = false; mUp[b] = true; }
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static int targetFrameRate { get; set; } = -1;
		public static bool isQuitting { get; private set; }
		public static readonly List<string> openedUrls = new List<string>();
		public static void Quit() { isQuitting = true; }
		public static void OpenURL(string url) { openedUrls.Add(url); }
		public static string persistentDataPath { get; set; } = ".";
	}

	public static class Screen
	{
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	public static class Debug
	{
		public static readonly List<string> errors = new List<string>();
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { errors.Add(message?.ToString()); Console.Error.WriteLine("error: " + message); }
	}

	public static class Random
	{
		static readonly System.Random rnd = new System.Random();
		public static float value { get { return (float)rnd.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : rnd.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rnd.NextDouble() * (max - min); }
	}

	/// <summary>
	/// An HTTP GET started at construction. The address may be redirected: a request whose URL
	/// starts with a key of Redirects goes to that key's value instead (a setting of the host, so
	/// that no run reaches the address the code names).
	/// </summary>
	public class WWW : IDisposable
	{
		public static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			foreach (KeyValuePair<string, string> r in Redirects)
				if (url.StartsWith(r.Key, StringComparison.Ordinal)) { url = r.Value + url.Substring(r.Key.Length); break; }
			this.url = url;
			task = Fetch(url);
		}

		async Task Fetch(string u)
		{
			try
			{
				HttpResponseMessage res = await client.GetAsync(u).ConfigureAwait(false);
				if (!res.IsSuccessStatusCode) { error = (int)res.StatusCode + " " + res.ReasonPhrase; return; }
				bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
			catch (Exception e) { error = e.Message; }
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }
		public void Dispose() { }
	}
}

namespace UnityEngine
{
	/// <summary>The device's vibrator; there is none here, so a host or a test can only count the requests.</summary>
	public static class Handheld
	{
		public static int vibrations;
		public static void Vibrate() { vibrations++; }
	}
}
