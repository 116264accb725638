// The host's command line: reads the settings and the key script, then drives a Runner.
//
//   dotnet run --project host -- [--data DIR] [--save DIR] [--lang ja|en] [--server URL] [--trace]
//                                 (--script "CMD; CMD..." | --keys FILE)
//
// --data   the game's data folder (Resources.Root); else $GAME_DATA, else src/Resources of the
//          repository, looked for above the working folder and above the program.
// --save   the save folder (Application.persistentDataPath, made if missing); else $GAME_SAVE,
//          else ./save.
// --lang   the language (LogWin.japan); else $GAME_LANG, else ja.
// --server where the game's download server (GameServer, named in gameSystem_auto_heal_res_download.cs) is reached,
//          e.g. the stand-in stubs/DownloadServer at http://127.0.0.1:PORT/; else $GAME_SERVER,
//          else nowhere (a port of this machine nothing listens on: the downloads fail as
//          offline). No run reaches the address the game names.
// --trace  prints every frame whose screen text changed.
// Script commands, separated by newlines or ';':
//   wait N          run N frames
//   press KEY       KEY (a Unity KeyCode name) down this frame, up on the next
//   hold KEY N      KEY down for N frames
//   click X Y       the mouse pressed at the game's screen point X,Y (960x640), up on the next frame
//   print           print the screen of the last frame
//   until TEXT [M]  run frames until the screen shows TEXT, at most M (3000) frames
//   clock S         move the stand-in clock (Time) on by S seconds before the next frame
// Besides the printed screens, "== url URL" is printed for each URL the game opens and
// "== billing REQUEST" for each request to the billing service (stubs/Billing), as they happen.
// The run ends with the script or when the game quits. Exit code 1 on an error.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		string save = Environment.GetEnvironmentVariable("GAME_SAVE") ?? "save";
		string lang = Environment.GetEnvironmentVariable("GAME_LANG") ?? "ja";
		string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:0/";
		string script = null;
		bool trace = false;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--data": data = args[++i]; break;
			case "--save": save = args[++i]; break;
			case "--lang": lang = args[++i]; break;
			case "--server": server = args[++i]; break;
			case "--script": script = args[++i]; break;
			case "--keys": script = File.ReadAllText(args[++i]); break;
			case "--trace": trace = true; break;
			default: return Usage("unknown argument " + args[i]);
			}
		}
		if (script == null) return Usage("no --script or --keys given");
		if (lang != "ja" && lang != "en") return Usage("--lang must be ja or en");
		data = data ?? FindData(Directory.GetCurrentDirectory()) ?? FindData(AppContext.BaseDirectory) ?? Path.Combine("src", "Resources");

		UnityEngine.WWW.Redirects[GameServer] = server.TrimEnd('/') + "/";
		Runner run = null;
		try {
			run = new Runner(data, save, lang == "ja") { Trace = trace };
			run.Execute(script);
			return 0;
		} catch (Exception e) {
			// A script's own failure needs no stack trace; the game's exceptions do.
			bool own = e is TimeoutException || e is ArgumentException || e is FormatException;
			Console.Error.WriteLine("error at frame {0}: {1}", run == null ? 0 : run.Frame, own ? e.Message : e.ToString());
			if (run != null) {
				Console.Error.WriteLine("last screen:");
				run.Out = Console.Error;
				run.Print();
			}
			return 1;
		}
	}

	// The game's download server (gameSystem_auto_heal_res_download.cs coroutine_*_download).
	const string GameServer = "https://downloads.example/";

	// The repository's src/Resources, in dir or a folder above it.
	static string FindData(string dir)
	{
		for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent) {
			string p = Path.Combine(d.FullName, "src", "Resources");
			if (Directory.Exists(p)) return p;
		}
		return null;
	}

	static int Usage(string error)
	{
		Console.Error.WriteLine("host: " + error);
		Console.Error.WriteLine("usage: host [--data DIR] [--save DIR] [--lang ja|en] [--server URL] [--trace] (--script \"CMD; ...\" | --keys FILE)");
		return 1;
	}
}
