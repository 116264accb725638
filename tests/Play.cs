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
