using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The field jobs, played from the title in both languages. The village (map 1) has the leader at
// tile (3,6), a villager at (5,3), a chest at (9,3), an innkeeper at (13,3) and a warp at (18,11)
// to the field (map 2), where monsters live. A tile is 60 px; holding a direction key for
// 4n + 1 frames walks n tiles (the first frame only turns).
public class FieldTests
{
	// Faces up and presses the action key, then runs until the text shows.
	static string TalkUp(string text) { return "hold UpArrow 1; wait 5; press Return; until " + text + " 200; wait 10; "; }

	// Closes the page on the screen and runs until the next text shows.
	static string Next(string text) { return "press Return; until " + text + " 200; wait 10; "; }

	[Theory]
	[InlineData("ja")]
	[InlineData("en")]
	public void NewGameStartsInTheVillageWithGoldAndTheParty(string lang)
	{
		Play play = new Play();
		string shown = play.Run(NewGame(lang) + "print; " + Walk("DownArrow", 1) + "wait 20; print", lang);
		Assert.Equal((13, 1, 180, 360), Frames(shown)[0]);
		// The quick save made after the step holds the new game's state.
		byte[] rec = play.Record(4);
		Assert.Equal(3000, Hensu(rec, 308) & 0xffff | Hensu(rec, 309) << 16);
		Assert.Equal(0, Hensu(rec, 269));			// the party: the hero alone
		Assert.Equal(0, Hensu(rec, 1050));
		Assert.True(Hensu(rec, 394) > 0);			// with HP
		Assert.Equal(2, rec[140]);					// difficulty HARD (scr_flg[140])
	}

	[Theory]
	[InlineData("ja")]
	[InlineData("en")]
	public void WalkingMovesTheLeaderAndAWallStopsIt(string lang)
	{
		string shown = new Play().Run(NewGame(lang) + Walk("RightArrow", 1) + "print; " + Walk("UpArrow", 10) + "print; " + Walk("LeftArrow", 1) + "print", lang);
		var f = Frames(shown);
		Assert.Equal((13, 1, 240, 360), f[0]);
		Assert.Equal((13, 1, 240, 60), f[1]);		// the wall of row 0 stops it after five tiles
		Assert.Equal(1, f[2].map);
		Assert.True(f[2].x < 240 && f[2].y == 60);	// and it walks on along the wall
	}

	[Theory]
	[InlineData("ja", "ようこそ、この村へ！", "ゆっくりしていってね。")]
	[InlineData("en", "Welcome to our village!", "Make yourself at home.")]
	public void TalkingToTheVillagerPrintsTheMessage(string lang, string first, string second)
	{
		string shown = new Play().Run(NewGame(lang) + Walk("RightArrow", 2) + Walk("UpArrow", 2) + TalkUp(first) + "print; " + Next(second) + "print", lang);
		Assert.Contains(first, shown);
		Assert.Contains(second, shown);
	}

	[Theory]
	[InlineData("ja", "薬草を見つけた！")]
	[InlineData("en", "You found Herb!")]
	public void TheChestPutsItsItemInTheBag(string lang, string found)
	{
		Play play = new Play();
		string shown = play.Run(NewGame(lang) + Walk("RightArrow", 6) + Walk("UpArrow", 2) + TalkUp(found) + "print; press Return; wait 30; "
			+ Walk("DownArrow", 1) + "wait 20", lang);
		Assert.Contains(found, shown);
		Assert.Equal(1, play.Record(4)[660]);		// one of item 0 in the bag (scr_flg[660])
	}

	[Theory]
	[InlineData("ja", "宿屋へようこそ！", "一晩お休みになりますか？", "はい", "ゆっくりお休みください。", "おはようございます！")]
	[InlineData("en", "Welcome to the inn!", "Will you stay the night?", "Yes", "Sleep well.", "Good morning!")]
	public void TheInnRestoresHpAndMp(string lang, string welcome, string ask, string yes, string sleep, string morning)
	{
		// Walking to the innkeeper leaves a quick save; the party is hurt in it.
		Play play = new Play();
		play.Run(NewGame(lang) + Walk("RightArrow", 10) + Walk("UpArrow", 2) + "wait 20", lang);
		byte[] rec = play.Record(4);
		int hp = Hensu(rec, 394), mp = Hensu(rec, 410);
		Assert.True(hp > 1 && mp > 0);
		SetHensu(rec, 394, 1);
		SetHensu(rec, 410, 0);
		File.WriteAllBytes(Path.Combine(play.Save, "savedata4"), rec);

		// The first answer is under the cursor.
		string shown = play.Run(Continue(lang) + TalkUp(welcome) + Next(ask) + Next(yes) + "print; " + Next(sleep) + Next(morning) + "print; "
			+ "press Return; wait 20; " + Walk("DownArrow", 1) + "wait 20", lang);
		Assert.Contains(yes, shown);
		Assert.Contains(morning, shown);
		rec = play.Record(4);
		Assert.Equal(hp, Hensu(rec, 394));
		Assert.Equal(mp, Hensu(rec, 410));
	}

	[Theory]
	[InlineData("ja", "しずかな野原")]
	[InlineData("en", "Quiet Field")]
	public void TheWarpLeadsToTheField(string lang, string place)
	{
		string shown = new Play().Run(NewGame(lang) + Walk("RightArrow", 15) + Walk("DownArrow", 5) + "until " + place + " 200; print", lang);
		Assert.Equal((13, 2, 120, 360), Frames(shown).Last());
	}

	[Theory]
	[InlineData("ja", "しずかな野原")]
	[InlineData("en", "Quiet Field")]
	public void WalkingInTheFieldMeetsMonsters(string lang, string place)
	{
		// An encounter comes within 37 tiles of the field (encount_hosuu_tbl); the walk is 80.
		string walk = string.Concat(Enumerable.Repeat(Walk("RightArrow", 10) + "print; " + Walk("LeftArrow", 10) + "print; ", 4));
		string shown = new Play().Run(NewGame(lang) + Walk("RightArrow", 15) + Walk("DownArrow", 5) + "until " + place + " 200; wait 60; " + walk, lang);
		Assert.Contains(Frames(shown), f => f.map == 2 && f.phase != 13);
		Assert.DoesNotContain(Frames(shown), f => f.phase != 13 && f.phase < 32);
	}
}
