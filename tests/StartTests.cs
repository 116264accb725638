using System;
using System.IO;
using Xunit;

public class StartTests
{
	// The gem count is kept XOR 273 in kakin_hensu, packed low byte first at 256 of record 0.
	static int Gems(byte[] sys) { return (sys[256] | sys[257] << 8) ^ 273; }

	[Fact]
	public void BootWritesTheSystemRecordOnceAndShowsTheTitle()
	{
		Play play = new Play();
		string shown = play.Run("until ＮＥＷ ＧＡＭＥ 600; print");
		Assert.Contains("phase 7", shown);
		byte[] sys = play.Record(0);
		Assert.Equal(320, sys.Length);
		Assert.Equal(1, sys[0]);
		Assert.Equal(1000, Gems(sys));

		// A second start finds the record and skips the first-run grant.
		play.Run("until ＮＥＷ ＧＡＭＥ 600");
		Assert.Equal(1000, Gems(play.Record(0)));
	}

	[Fact]
	public void TitleMenuInBothLanguagesGreysContinueWithoutAQuickSave()
	{
		Play play = new Play();
		string ja = play.Run("until ＮＥＷ ＧＡＭＥ 600; print");
		Assert.Contains("[ＣＯＮＴＩＮＵＥ] ＮＥＷ ＧＡＭＥ [ＬＯＡＤ ＧＡＭＥ]", ja);
		Assert.Contains("ＨＥＬＰ ＯＰＴＩＯＮ ＥＮＤ", ja);

		string en = new Play().Run("until New Game 600; print; click 480 439; until Expert 60; print", "en");
		Assert.Contains("[Continue] New Game [Load Game]", en);
		Assert.Contains("Easy Normal Hard Expert", en);
	}

	[Fact]
	public void ArrowKeysMoveTheTitleCursorAndReturnOpensTheEntry()
	{
		// The key cursor starts on the top-left button (Continue); Down takes it to Help.
		string ja = new Play().Run("until ＮＥＷ ＧＡＭＥ 600; press DownArrow; wait 5; press Return; wait 30; print");
		Assert.Contains("phase 18", ja);

		// With the cursor display option (sys_save[31]) on, the cursor entry is drawn larger.
		Play play = new Play();
		play.Run("until New Game 600", "en");
		byte[] sys = play.Record(0);
		sys[31] = 1;
		File.WriteAllBytes(Path.Combine(play.Save, "savedata0"), sys);
		string en = play.Run("until New Game 600; press RightArrow; wait 5; press RightArrow; wait 5; print; "
			+ "press LeftArrow; wait 5; press Return; until Expert 30; print", "en");
		Assert.Contains("[Continue] New Game <[Load Game]>", en);
		Assert.Contains("Easy <Normal> Hard Expert", en);
	}
}
