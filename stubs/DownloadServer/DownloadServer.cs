// Stand-in for the game's download server (the address the download coroutines of
// gameSystem_auto_heal_res_download.cs fetch from): that server can't be had here, so this serves a folder of files
// over HTTP on this machine only (127.0.0.1) and logs each request. The host's --server option
// sends the game's address to it; the folder mirrors the server's paths
// (DIR/apk_files/AD01210000/ver.txt answers https://downloads.example/apk_files/AD01210000/ver.txt).
//
//   dotnet run --project stubs/DownloadServer -- [--port N] DIR
//
// Without --port it takes a free port. It prints its address, then one line per request
// ("GET /path 200"), until it is stopped. Tests start it in their own process (new
// DownloadServer(dir)) and read Requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

public sealed class DownloadServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string root;
	readonly List<string> requests = new List<string>();
	public readonly int Port;
	/// <summary>Where each request is logged besides Requests (none when null).</summary>
	public TextWriter Log;

	public DownloadServer(string root, int port = 0)
	{
		this.root = Path.GetFullPath(root);
		Port = port != 0 ? port : FreePort();
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(Serve);
	}

	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	/// <summary>The requests so far, as "GET /path status".</summary>
	public List<string> Requests { get { lock (requests) return new List<string>(requests); } }

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	async Task Serve()
	{
		while (listener.IsListening) {
			HttpListenerContext c;
			try {
				c = await listener.GetContextAsync();
			} catch (Exception) {
				return;	// stopped
			}
			string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
			string file = Path.Combine(root, path.TrimStart('/'));
			if (File.Exists(file)) {
				byte[] data = File.ReadAllBytes(file);
				c.Response.ContentLength64 = data.Length;
				c.Response.OutputStream.Write(data, 0, data.Length);
			} else {
				c.Response.StatusCode = 404;
			}
			string line = c.Request.HttpMethod + " " + path + " " + c.Response.StatusCode;
			lock (requests) requests.Add(line);
			Log?.WriteLine(line);
			c.Response.Close();
		}
	}

	/// <summary>Stops serving: later requests find no server.</summary>
	public void Dispose()
	{
		listener.Close();
	}

	static int Main(string[] args)
	{
		int port = 0;
		string dir = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
			else dir = args[i];
		}
		if (dir == null || !Directory.Exists(dir)) {
			Console.Error.WriteLine("usage: DownloadServer [--port N] DIR");
			return 1;
		}
		DownloadServer s = new DownloadServer(dir, port) { Log = Console.Out };
		Console.WriteLine("serving {0} at {1}", s.root, s.Url);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
