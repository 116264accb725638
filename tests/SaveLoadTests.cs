using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// Save, load and continue, played from the title. In the field the save shortcut (E) opens the
// save screen on the slot used last; Left/Right turn its pages (one slot a page), Return asks
// about the slot, and the question's cursor starts on No (Right moves it to Yes). Return then
// closes the "saved" message and Escape the screen. A tile is 60 px; holding a direction key for
// 4n + 1 frames walks n tiles.
public class SaveLoadTests
{
	const string NewGame = "until ＮＥＷ ＧＡＭＥ 600; click 480 439; until ＫＩＬＬ 60; wait 30; press RightArrow; wait 5; press Return; wait 100; ";

	// With a save on the disk the title's first row is CONTINUE, NEW GAME, LOAD GAME.
	const string LoadGame = "until ＮＥＷ ＧＡＭＥ 600; click 800 439; wait 5; click 800 439; wait 40; ";
	const string Continue = "until ＮＥＷ ＧＡＭＥ 600; click 160 439; wait 150; ";

	const string Walk2Right = "hold RightArrow 9; wait 10; ";

	// The field menu (F) has two rows of five entries; System is the third of the second row, and
	// its first entry is Save. Escape steps back: save screen, System, the field menu.
	const string SystemSave = "press F; wait 30; press DownArrow; wait 5; press RightArrow; wait 5; press RightArrow; wait 5; " +
		"press Return; wait 30; press Return; wait 30; ";

	// Saves into the slot `pages` pages right of the cursor; `no` is the slot's number as shown.
	static string Save(int pages, string no, string open = "press E; wait 30; ", string close = "press Escape; wait 20; ")
	{
		return open + string.Concat(Enumerable.Repeat("press RightArrow; wait 30; ", pages)) +
			"press Return; wait 10; press RightArrow; wait 5; press Return; until データ．" + no + "にセーブしました。 300; wait 10; " +
			"press Return; wait 20; " + close;
	}

	[Fact]
	public void SaveWritesTheSlotTheQuickSaveAndTheSystemRecord()
	{
		Play play = new Play();
		// Through the field menu's System entry.
		play.Run(NewGame + Walk2Right + Save(0, "１", SystemSave, "press Escape; wait 20; press Escape; wait 20; press Escape; wait 20; "));
		byte[] slot = play.Record(1), quick = play.Record(4);
		Assert.Equal(300, Hensu(slot, 294));		// the place: x, y
		Assert.Equal(360, Hensu(slot, 295));
		Assert.Equal(1, Hensu(slot, 260));			// the village
		Assert.Equal(slot.Skip(2000).Take(600).ToArray(), quick.Skip(2000).Take(600).ToArray());
		Assert.Equal(0, play.Record(0)[4]);		// the last slot used
		Assert.Null(play.Record(2));
	}

	[Fact]
	public void LoadGameListsTheSlotsAndLoadsTheSecondAtItsPlace()
	{
		Play play = new Play();
		play.Run(NewGame + Save(0, "１") + Walk2Right + Save(1, "２"));
		// Started again: the list opens on the slot saved last; Left shows the first.
		string shown = play.Run(LoadGame + "print; press LeftArrow; wait 30; print; press RightArrow; wait 30; " +
			"press Return; wait 10; print; press RightArrow; wait 5; press Return; wait 150; print");
		string[] frames = Regex.Split(shown, "== frame").Skip(1).ToArray();
		foreach (var (page, no) in new[] { (0, "データ．２"), (1, "データ．１") }) {
			Assert.Contains(no, frames[page]);
			Assert.Contains("はじまりの村", frames[page]);
			Assert.Contains("難易度：ＨＡＲＤ", frames[page]);
			Assert.Contains("ＨＰ", frames[page]);
		}
		Assert.Matches("いいえ.*はい", frames[2]);		// the question's answers
		Assert.Equal((13, 1, 300, 360), Frames(shown).Last());
	}

	[Fact]
	public void ContinueResumesAtTheQuickSave()
	{
		// CONTINUE is greyed until a quick save exists; a step in the field makes one.
		Play play = new Play();
		Assert.Contains("[ＣＯＮＴＩＮＵＥ]", play.Run("until ＮＥＷ ＧＡＭＥ 600; print; " + NewGame + Walk2Right + "wait 20"));
		string shown = play.Run("until ＮＥＷ ＧＡＭＥ 600; print; " + Continue + "print");
		Assert.Contains("ＣＯＮＴＩＮＵＥ", shown);
		Assert.DoesNotContain("[ＣＯＮＴＩＮＵＥ]", shown);
		Assert.Equal((13, 1, 300, 360), Frames(shown).Last());
	}

	[Fact]
	public void AnEmptySlotIsNotLoaded()
	{
		Play play = new Play();
		play.Run(NewGame + Save(0, "１"));
		// The second slot is empty: Return asks nothing and the list stays.
		string shown = play.Run(LoadGame + "press RightArrow; wait 30; press Return; wait 10; print");
		Assert.Contains("データ．２", shown);
		Assert.Contains("データなし", shown);
		Assert.DoesNotContain("いいえ", shown);
		Assert.Equal(21, Frames(shown).Last().phase);
	}
}
