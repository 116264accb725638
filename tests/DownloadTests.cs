using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class DownloadTests
{
	// The ticket count is kept plus 23 at 142 of record 0 (AddTicket, gameSystem_ver_kakin_dat_ueki.cs); 143 keeps the EVENT.
	static int Tickets(byte[] sys) { return (sbyte)sys[142] - 23; }

	[Fact]
	public void BootFetchesTheVersionTextAndGivesItsTicketsOnce()
	{
		// The stand-in server's folder mirrors the game's server paths.
		string dir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "apk_files", "AD01210000"));
		File.WriteAllText(Path.Combine(dir, "apk_files", "AD01210000", "ver.txt"), "[START]\nEVENT=1\nDATE=5\n[END]\n");
		Play play = new Play();
		using (DownloadServer server = new DownloadServer(dir)) {
			play.Server = server.Url;
			string shown = play.Run("until ＯＫ 600; print; wait 10; click 480 560; until ＮＥＷ ＧＡＭＥ 600");
			Assert.Equal(new[] { "GET /apk_files/AD01210000/ver.txt 200" }, server.Requests);
			Assert.Contains("プレミアムチケットが５枚プレゼントされました。", shown);
			Assert.Equal(5, Tickets(play.Record(0)));
			Assert.Equal(1, play.Record(0)[143]);

			// A second boot reads the same EVENT again: no gift stops it before the title.
			play.Run("until ＮＥＷ ＧＡＭＥ 600");
			Assert.Equal(2, server.Requests.Count);
			Assert.Equal(5, Tickets(play.Record(0)));
		}

		// With the server stopped, each of the four tries fails and is followed by a second's
		// wait (file_down_get_state); the title still comes.
		Stopwatch time = Stopwatch.StartNew();
		play.Run("until ＮＥＷ ＧＡＭＥ 600");
		Assert.True(time.Elapsed >= TimeSpan.FromSeconds(4));
		Assert.Equal(5, Tickets(play.Record(0)));
	}
}
