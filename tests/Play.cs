// Test helper: plays the game through the host example in a process of its own (the game keeps
// its state in statics, as a Unity scene does, so every play starts a fresh process) and hands
// back what the host printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

public class Play
{
	public readonly string Save;
	/// <summary>
	/// The host's --server: where the game's download server is reached. By default a stand-in
	/// server shared by the tests, whose version text names no versions: one fetch at boot, no
	/// gift, and no wait for the retries an unreachable server costs.
	/// </summary>
	public string Server = Quiet.Value.Url;
	static readonly Lazy<DownloadServer> Quiet = new Lazy<DownloadServer>(() => {
		string dir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "apk_files", "AD01210000"));
		File.WriteAllText(Path.Combine(dir, "apk_files", "AD01210000", "ver.txt"), "[START]\n[END]\n");
		return new DownloadServer(dir);
	});
	public string Output { get; private set; }
	public int ExitCode { get; private set; }

	// The game's data folder beside this source file (src/Resources), wherever the build went.
	static readonly string Data = DataDir();
	static string DataDir([CallerFilePath] string self = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(self), "..", "src", "Resources"));
	}

	public Play(string saveDir = null)
	{
		Save = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>Runs the host with a key script; returns its standard output.</summary>
	public string Run(string script, string lang = "ja")
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		foreach (string a in new[] { "--data", Data, "--save", Save, "--lang", lang, "--script", script }) psi.ArgumentList.Add(a);
		if (Server != null) { psi.ArgumentList.Add("--server"); psi.ArgumentList.Add(Server); }
		using (Process p = Process.Start(psi)) {
			var err = p.StandardError.ReadToEndAsync();
			Output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			ExitCode = p.ExitCode;
			if (ExitCode != 0) throw new Exception("host failed:\n" + Output + err.Result);
		}
		return Output;
	}

	/// <summary>A record file the game wrote (mem_path + "savedata" + id).</summary>
	public byte[] Record(int id)
	{
		string f = Path.Combine(Save, "savedata" + id);
		return File.Exists(f) ? File.ReadAllBytes(f) : null;
	}

	// What the tests read from the saves and the printout, shared by them (`using static Play`).

	// A new game on HARD (the difficulty cursor starts on NORMAL, one step right), to the village.
	public static string NewGame(string lang = "ja")
	{
		return lang == "ja"
			? "until ＮＥＷ ＧＡＭＥ 600; click 480 439; until ＫＩＬＬ 60; wait 30; press RightArrow; wait 5; press Return; wait 100; "
			: "until New Game 600; click 480 439; until Expert 60; wait 30; press RightArrow; wait 5; press Return; wait 100; ";
	}

	// CONTINUE on the title: the quick save; then the script.
	public static string Continue(string lang, string script = "")
	{
		return (lang == "ja" ? "until ＮＥＷ ＧＡＭＥ 600; " : "until New Game 600; ") + "click 160 439; wait 150; " + script;
	}

	/// <summary>The system record and the quick save a new play leaves after script, made once.</summary>
	public static Lazy<(byte[] sys, byte[] quick)> SavesAfter(string script)
	{
		return new Lazy<(byte[], byte[])>(() => {
			Play play = new Play();
			play.Run(script);
			return (play.Record(0), play.Record(4));
		});
	}

	// A new game's saves in the field (map 2), one step after arriving there (at 195,360).
	public static readonly Lazy<(byte[] sys, byte[] quick)> FieldSave =
		SavesAfter(NewGame() + Walk("RightArrow", 15) + Walk("DownArrow", 5) + "until しずかな野原 200; wait 60; hold RightArrow 5; wait 30");

	/// <summary>A play whose save folder holds the system record sys and the quick save quick.</summary>
	public static Play FromSaves(byte[] sys, byte[] quick)
	{
		Play play = new Play();
		Directory.CreateDirectory(play.Save);
		File.WriteAllBytes(Path.Combine(play.Save, "savedata0"), sys);
		File.WriteAllBytes(Path.Combine(play.Save, "savedata4"), quick);
		return play;
	}

	// Puts the leader on tile (x, y) of map (also the place).
	public static void At(byte[] rec, int map, int x, int y)
	{
		SetHensu(rec, 299, map);
		SetHensu(rec, 260, map);
		SetHensu(rec, 294, x * 60);
		SetHensu(rec, 295, y * 60);
	}

	// A slot record is 2000 bytes of scr_flg, then 6000 scr_hensu shorts, low byte first.
	public static int Hensu(byte[] rec, int i) { return BitConverter.ToInt16(rec, 2000 + i * 2); }

	public static void SetHensu(byte[] rec, int i, int v) { BitConverter.GetBytes((short)v).CopyTo(rec, 2000 + i * 2); }

	// The gold, scr_hensu[308] low and [309] high.
	public static int Gold(byte[] rec) { return Hensu(rec, 308) & 0xffff | Hensu(rec, 309) << 16; }

	// Holding a direction key for 4n + 1 frames walks n tiles (the first frame only turns).
	public static string Walk(string key, int tiles) { return string.Format("hold {0} {1}; wait 5; ", key, tiles * 4 + 1); }

	// The printed frames' headers: phase, map and the leader's position.
	public static (int phase, int map, int x, int y)[] Frames(string output)
	{
		return Regex.Matches(output, @"== frame \d+  phase (\d+)  map (-?\d+)  (-?\d+),(-?\d+)")
			.Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)))
			.ToArray();
	}

	// The printed frames, each with its header.
	public static string[] Screens(string output)
	{
		return Regex.Split(output, @"(?m)^(?=== frame )").Where(s => s.StartsWith("== frame")).ToArray();
	}
}
