using System.Text.RegularExpressions;
using Xunit;

public class OptionsTests
{
	// Title buttons, and the options screen: the arrow to the next page, a row (a first click
	// selects it) and its value box (a click on the selected row's box changes it).
	const string Option = "until ＮＥＷ ＧＡＭＥ 600; click 480 531; wait 5; click 480 531; wait 30";
	const string NextPage = "click 920 320; wait 40";

	[Fact]
	public void OptionsPersistAcrossStartsAndDefaultResetsThem()
	{
		Play play = new Play();
		// BGM volume: the slider of row 1 on the first page, at 441 of its 504 dots. Windows: row 3
		// of the third page. Each change of a value writes record 0.
		string shown = play.Run(Option + "; click 800 247; wait 3; " + NextPage + "; " + NextPage +
			"; click 200 373; wait 5; click 650 373; wait 5; print");
		Assert.Contains("ウィンドウ 不透明", shown);
		byte[] sys = play.Record(0);
		Assert.Equal(87, sys[2]);
		Assert.Equal(1, sys[63]);

		// Started again with the same save folder, the screen reads the setting back. Restore
		// Defaults (second row of the last page) asks, and yes resets the settings.
		shown = play.Run(Option + "; " + NextPage + "; " + NextPage + "; print; " + NextPage +
			"; click 200 289; wait 5; click 650 289; wait 5; print; click 656 363; wait 5; click 656 363; wait 5; " +
			NextPage + "; " + NextPage + "; " + NextPage + "; print");
		string[] frames = Regex.Split(shown, "== frame");
		Assert.Contains("ウィンドウ 不透明", frames[1]);
		Assert.Contains("すべての設定を", frames[2]);
		Assert.Contains("ウィンドウ 半透明", frames[3]);
		sys = play.Record(0);
		Assert.Equal(50, sys[2]);
		Assert.Equal(0, sys[63]);
	}

	[Theory]
	[InlineData("ja", "ＮＥＷ ＧＡＭＥ", "基本操作", "右のバーをクリック", "？？？")]
	[InlineData("en", "New Game", "Basic Controls", "Click the bar on the right", "???")]
	public void HelpTopicTurnsAPageAndTheListReachesTheLastTopics(string lang, string title, string head, string last, string unknown)
	{
		// Escape goes back to the topic list (two columns of five); the key cursor to topic 8,
		// below it 10, left of that 9: their two heading lines are unknown.
		string shown = new Play().Run("until " + title + " 600; click 146 531; wait 5; click 146 531; wait 30;" +
			"click 277 150; wait 10; print; press RightArrow; wait 10; print; press Escape; wait 10; " +
			"press DownArrow; wait 5; press DownArrow; wait 5; press DownArrow; wait 5; press RightArrow; wait 10; " +
			"press DownArrow; wait 10; press LeftArrow; wait 10; print", lang);
		string[] frames = Regex.Split(shown, "== frame");
		Assert.Contains(head, frames[1]);
		Assert.DoesNotContain(last, frames[1]);
		Assert.DoesNotContain(head, frames[2]);
		Assert.Contains(last, frames[2]);
		Assert.Contains(unknown, frames[3]);
	}

	[Fact]
	public void EndAndEscapeAskBeforeQuitting()
	{
		// END asks; No goes back to the title. Escape asks again; Yes (a first click moves the
		// cursor onto it) quits, so the last print never runs.
		string shown = new Play().Run("until ＮＥＷ ＧＡＭＥ 600; click 800 531; wait 5; print; click 304 363; wait 10; print;" +
			"press Escape; wait 5; print; click 656 363; wait 5; click 656 363; wait 30; print");
		string[] frames = Regex.Split(shown, "== frame");
		Assert.Equal(4, frames.Length);
		Assert.Contains("ゲームを終了しますか？", frames[1]);
		Assert.Contains("ＮＥＷ ＧＡＭＥ", frames[2]);
		Assert.Contains("ゲームを終了しますか？", frames[3]);
	}
}
