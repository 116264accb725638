// Test helper: plays the game through the host example in a process of its own (the game keeps
// its state in statics, as a Unity scene does, so every play starts a fresh process) and hands
// back what the host printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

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
}
