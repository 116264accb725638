using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The world map and the field's keys, played from a quick save made for each run: a new game
// takes one step in the village (the quick save), the save is then changed (place, position,
// party, story values) and the game continues from it. The field (map 2) has a warp at tile
// (18,12) onto the world map (map 0), where the village and the field are points; the village's
// arrival from the world map is tile (17,11).
public class WorldTests
{
	// Makes the quick save, hands it to change and writes it back.
	static Play Saved(string lang, Action<byte[]> change)
	{
		Play play = new Play();
		play.Run(NewGame(lang) + "hold RightArrow 5; wait 30", lang);
		byte[] rec = play.Record(4);
		change(rec);
		File.WriteAllBytes(Path.Combine(play.Save, "savedata4"), rec);
		return play;
	}

	[Theory]
	[InlineData("ja", "ワールドマップ", "に移動しますか？")]
	[InlineData("en", "World Map", "Travel here?")]
	public void TheFieldLeadsOntoTheWorldMapAndItsPointIntoTheVillage(string lang, string world, string ask)
	{
		// Flag 93 keeps the field's monsters away for the step onto the warp.
		Play play = Saved(lang, rec => { At(rec, 2, 17, 12); rec[93] = 1; });
		// The first visit walks the party to the village's point; then the map takes keys and
		// the cursor stands on the village.
		string shown = play.Run(Continue(lang, "hold RightArrow 5; until " + world + " 200; print; wait 150; "
			+ "press Return; until " + ask + " 60; wait 10; print; press Return; wait 100; print"), lang);
		var f = Frames(shown);
		Assert.Equal((13, 0), (f[0].phase, f[0].map));
		Assert.Contains(ask, shown);
		Assert.Equal((13, 1, 1020, 660), f.Last());
	}

	[Theory]
	[InlineData("ja", "脱出しますか？", "はじまりの村")]
	[InlineData("en", "this place?", "Starting Village")]
	public void TheEscapeDialogTakesThePartyFromTheFieldToTheVillage(string lang, string ask, string village)
	{
		// The escape key is there from story step 90 with scr_hensu[184] at 10 or more.
		Play play = Saved(lang, rec => { At(rec, 2, 5, 6); SetHensu(rec, 20, 90); SetHensu(rec, 184, 10); });
		// The dialog opens on "no"; one step aside picks "yes".
		string shown = play.Run(Continue(lang, "press R; until " + ask + " 60; print; press LeftArrow; wait 5; press Return; "
			+ "until " + village + " 200; print"), lang);
		var f = Frames(shown);
		Assert.Equal((13, 2), (f[0].phase, f[0].map));
		Assert.Equal((13, 1, 1020, 660), f.Last());
	}

	[Fact]
	public void TheLeaderSwitchKeyPutsEachMemberInFrontInTurn()
	{
		// Heroes 1, 2 and 3 behind hero 0 (party 269.., battle order 1050..).
		Play play = Saved("ja", rec => { for (int i = 1; i < 4; i++) { SetHensu(rec, 269 + i, i); SetHensu(rec, 1050 + i, i); } });
		Assert.Equal(0, Hensu(play.Record(4), 1058));
		// The leader hops and turns, each hero standing in front for a while; the step after the
		// third switch leaves a quick save.
		play.Run(Continue("ja", "press C; wait 40; press C; wait 40; press C; wait 40; hold DownArrow 5; wait 30"), "ja");
		Assert.Equal(3, Hensu(play.Record(4), 1058));
	}

	[Fact]
	public void TappingTheMiniMapTogglesItsSizeAndSavesIt()
	{
		// The mini map is on (option sys_save[65] 1); its key is its top-left 80 dots.
		Play play = Saved("ja", rec => { });
		byte[] sys = play.Record(0);
		sys[65] = 1;
		File.WriteAllBytes(Path.Combine(play.Save, "savedata0"), sys);
		play.Run(Continue("ja", "click 40 40; wait 10"), "ja");
		Assert.Equal(2, play.Record(0)[65]);
		play.Run(Continue("ja", "click 40 40; wait 10"), "ja");
		Assert.Equal(1, play.Record(0)[65]);
	}

	[Theory]
	[InlineData("ja", "ようこそ、この村へ！", "ゆっくりしていってね。")]
	[InlineData("en", "Welcome to our village!", "Make yourself at home.")]
	public void TheMessageLogShowsTheEarlierPage(string lang, string first, string second)
	{
		// The log key works once scr_flg[177] is clear. The leader stands below the villager.
		Play play = Saved(lang, rec => { At(rec, 1, 5, 4); rec[177] = 0; });
		string shown = play.Run(Continue(lang, "hold UpArrow 1; wait 5; press Return; until " + first + " 200; wait 30; press Return; until " + second + " 100; wait 30; print; "
			+ "press Q; wait 30; print; press Return; wait 30; print; press Q; wait 30; print"), lang);
		string[] pages = Regex.Split(shown, "== frame").Skip(1).ToArray();
		Assert.DoesNotContain(first, pages[0]);
		Assert.Contains(first, pages[1]);		// the log
		Assert.Contains(first, pages[2]);		// which the action key leaves open
		Assert.DoesNotContain(first, pages[3]);	// the log key closes it
		Assert.Contains(second, pages[3]);
	}
}
