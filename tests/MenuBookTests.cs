using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The field menu's memo, records, customise, farm and monster book, played from a quick save
// made for each run: a new game takes one step in the village (the quick save), the save is then
// changed (place, items, weapons, counters, flags) and the game continues from it. The field
// menu (F) has two rows of five entries: memo, records and customise are the third to fifth of
// the first row, the farm the fourth of the second and System (whose second row starts with the
// monster book) the third. Most runs stand in the field (map 2) with its monsters kept away
// (flag 93); a step after the menu closes leaves a quick save to read.
public class MenuBookTests
{
	// The quick save and the system record beside it, made once for all the tests.
	static readonly Lazy<(byte[] sys, byte[] quick)> Base = SavesAfter(NewGame() + "hold RightArrow 5; wait 30");

	// In the field, three tiles from its left edge, with the monsters kept away.
	static void InTheField(byte[] rec)
	{
		At(rec, 2, 3, 6);
		rec[93] = 1;
	}

	// A held weapon: list entry slot of item (100-179) with weapon record rec (1-based), level 0.
	static void Weapon(byte[] rec, int slot, int item, int record)
	{
		SetHensu(rec, 1700 + slot, record << 8 | item - 100);
		for (int i = 0; i < 8; i++) SetHensu(rec, 1850 + (record - 1) * 8 + i, 0);
	}

	static Play Prepared(Action<byte[]> edit)
	{
		byte[] rec = (byte[])Base.Value.quick.Clone();
		edit(rec);
		return FromSaves(Base.Value.sys, rec);
	}

	// Opens the field menu's entry at row, column (from 0).
	static string Menu(int row, int column)
	{
		return "press F; wait 30; " + string.Concat(Enumerable.Repeat("press DownArrow; wait 5; ", row))
			+ string.Concat(Enumerable.Repeat("press RightArrow; wait 5; ", column)) + "press Return; wait 30; ";
	}

	// A step to the right, which leaves a quick save.
	const string Step = "hold RightArrow 5; wait 30";

	// Text drawn on the line of another is printed with its letters in between (the habitat's
	// name beside the drop item labels): the letters of text in order on one line.
	static string Interleaved(string text)
	{
		return string.Join(".*", text.Select(c => Regex.Escape(c.ToString())));
	}

	[Theory]
	[InlineData("ja", "ようこそ、この村へ！", "ゆっくりしていってね。", "野原へ行こう", "村の南東の道から野原へ出られる。")]
	[InlineData("en", "Welcome to our village!", "Make yourself at home.", "To the Field", "The road south-east of the village")]
	public void TheMemoShowsTheQuestLogAndTheMessageHistory(string lang, string first, string second, string quest, string line)
	{
		// Quest 0 taken (scr_flg[400]); the leader below the villager, the log key free ([177]).
		Play play = Prepared(rec => { At(rec, 1, 5, 4); rec[177] = 0; rec[400] = 1; });
		string shown = play.Run(Continue(lang, "hold UpArrow 1; wait 5; press Return; until " + first + " 200; wait 60; press Return; until " + second + " 200; wait 60; "
			+ "press Return; wait 30; " + Menu(0, 2) + "print; press Q; wait 30; print; press Q; wait 30; print"), lang);
		string[] s = Screens(shown);
		Assert.Contains(quest, s[0]);
		Assert.Contains(line, s[0]);
		Assert.DoesNotContain(first, s[0]);
		// The log key shows the history over the memo and closes it again.
		Assert.Contains(first, s[1]);
		Assert.Contains(second, s[1]);
		Assert.DoesNotContain(quest, s[1]);
		Assert.Contains(quest, s[2]);
	}

	[Theory]
	[InlineData("ja", "歩いた歩数", "薬草 を報酬として受け取った！", "済：薬草", "まだ報酬条件に達していません。")]
	[InlineData("en", "Steps walked", "Herb received as a reward!", "Complete: Herb", "Not yet met the conditions for this reward!")]
	public void ARecordRewardIsClaimedOnce(string lang, string steps, string received, string done, string notYet)
	{
		// 150 steps walked (scr_hensu[1097], two shorts): the first stage (100) is reached.
		Play play = Prepared(rec => { InTheField(rec); SetHensu(rec, 1097, 150); });
		string shown = play.Run(Continue(lang, Menu(0, 3) + "print; press Return; wait 60; print; press Return; wait 30; press Return; wait 60; print; "
			+ "press Escape; wait 30; press Escape; wait 30; press Escape; wait 30; " + Step), lang);
		string[] s = Screens(shown);
		Assert.Contains(steps, s[0]);
		Assert.DoesNotContain(done, s[0]);
		Assert.Contains(received, s[1]);
		Assert.Contains(done, s[1]);
		// The next stage (1000 steps) is not reached yet.
		Assert.Contains(notYet, s[2]);
		byte[] rec4 = play.Record(4);
		Assert.Equal(1, rec4[660]);					// one herb
		Assert.Equal(1, Hensu(rec4, 4243));			// the first stage taken
	}

	[Theory]
	[InlineData("ja", "ベースとなる武器を選択してください。", "（素材武器は合成してしまうと消えてしまいます。）", "合成しました。", "はやぶさの剣", "ＡＴＫ １５＋ １")]
	[InlineData("en", "Select a base weapon.", "(Material weapon(s) will disappear when synthesized.)", "Synthesized.", "Swiftwing sword", "ATK １５+ １")]
	public void CustomiseFeedsMaterialWeaponsIntoABaseWeapon(string lang, string pickBase, string ask, string done, string sword, string levelled)
	{
		// Three swords (item 104, level 0). The first is the base; "select all" takes the other two
		// as materials, 5 experience each (70% of a level-0 sword's 8), which lifts the base to
		// level 1 with 2 left over (of 9 for level 2).
		Play play = Prepared(rec => { InTheField(rec); Weapon(rec, 0, 104, 1); Weapon(rec, 1, 104, 2); Weapon(rec, 2, 104, 3); });
		string shown = play.Run(Continue(lang, Menu(0, 4) + "press Return; wait 30; press Return; wait 30; print; press Return; wait 30; press DownArrow; wait 10; press Return; wait 30; print; "
			+ "press Return; wait 30; print; press RightArrow; wait 10; press Return; wait 10; print; wait 60; press Return; wait 30; print; "
			+ "press Escape; wait 30; press Escape; wait 30; press Escape; wait 30; press Escape; wait 30; " + Step), lang);
		string[] s = Screens(shown);
		Assert.Contains(pickBase, s[0]);
		Assert.Equal(3, Regex.Matches(s[0], sword).Count);
		// The preview: one level up, 2 of 9 experience.
		Assert.Matches("[＋+] １\n", s[1]);
		Assert.Matches("２[／/] ９", s[1]);
		Assert.Contains(ask, s[2]);
		Assert.Contains(done, s[3]);
		Assert.Single(Regex.Matches(s[4], sword));
		Assert.Contains(levelled, s[4]);
		byte[] rec4 = play.Record(4);
		int left = Hensu(rec4, 1700);
		Assert.Equal(-1, Hensu(rec4, 1701));		// the materials are gone
		int param = 1850 + ((left >> 8) - 1) * 8;	// the base's weapon record
		Assert.Equal(1, Hensu(rec4, param + 1) & 0xfff);
		Assert.Equal(2, Hensu(rec4, param));
		Assert.Equal(2, Enumerable.Range(0, 3).Count(r => Hensu(rec4, 1850 + r * 8) == -1));
		Assert.Equal(1, Hensu(rec4, 1078));			// the highest customise level
	}

	[Theory]
	[InlineData("ja", "プランターをセットした！", "このお種を", "加速器Σは【メニュー】⇒【ショップ】からも購入できます。", "あかいガウンを", "個収穫した！")]
	[InlineData("en", "Planter set!", "this seed?", "Accelerators can be purchased in the Shop section of the menu.", "Caitsith cape x", " harvested!")]
	public void AFarmPlanterGrowsASeedOverTimeAndIsHarvested(string lang, string set, string plant, string notRipe, string harvest, string harvested)
	{
		// The farm opens at story 90 (scr_hensu[20], main_menu_lock_chk); two seeds of item 24,
		// which ripen into item 32 after 60 minutes of play time (ueki_syuukaku_time).
		Play play = Prepared(rec => { InTheField(rec); SetHensu(rec, 20, 90); rec[660 + 24] = 2; });
		// Room 0: the first key moves into the rooms, the second asks what to set, the planter is
		// the first choice and "yes" the right answer. Then the room lists the seeds; planting
		// asks again.
		string shown = play.Run(Continue(lang, Menu(1, 3) + "press Return; wait 20; press Return; wait 20; press Return; wait 20; press RightArrow; wait 5; press Return; wait 20; print; "
			+ "press Return; wait 20; press Return; wait 20; press Return; wait 20; print; press RightArrow; wait 5; press Return; wait 20; print; "
			// Not ripe yet: the accelerator is offered, and there is none.
			+ "press Return; wait 20; print; press Return; wait 20; "
			// An hour passes.
			+ "clock 3600; wait 5; print; press Return; until " + harvested.Trim() + " 300; print; "
			+ "wait 30; press Return; wait 30; press Escape; wait 30; press Escape; wait 30; press Escape; wait 30; " + Step), lang);
		string[] s = Screens(shown);
		// A dialog over the rooms prints with the room names' letters in between.
		Assert.Matches(Interleaved(set), s[0]);
		Assert.Contains(plant, s[1]);
		Assert.Matches("00：59：5[0-9]", s[2]);
		Assert.Contains(notRipe, s[3]);
		Assert.DoesNotMatch("00：", s[4]);
		Assert.Matches(Interleaved(harvest), s[5]);
		Assert.Contains(harvested, s[5]);
		byte[] rec4 = play.Record(4);
		int count = rec4[660 + 32];
		Assert.Contains(count, new[] { 3, 4, 5, 10 });		// the yields of seeds 24-28
		Assert.Equal(1, rec4[660 + 24]);			// one seed left
		Assert.Equal(1, Hensu(rec4, 3530));			// room 0 stays a planter, now empty
		Assert.Equal(0, Hensu(rec4, 3536));
	}

	[Theory]
	[InlineData("ja", "アーチャー", "？？？？？？？？？", "ＨＰ ２１", "しずかな野原", "ワールドマップ")]
	[InlineData("en", "Archer", "???", "HP ２１", "Quiet Field", "World Map")]
	public void TheMonsterBookShowsASeenMonsterAndItsHabitat(string lang, string archer, string unseen, string hp, string field, string world)
	{
		// Seen: the archer (19) and the snowman (24), bit 2 * monster from scr_flg[1331]; the
		// undead knight (20) is not.
		Play play = Prepared(rec => { InTheField(rec); rec[1331 + 38 / 8] |= 1 << 38 % 8; rec[1331 + 48 / 8] |= 1 << 48 % 8; });
		// System's second row starts with the book; its first row is the archer's heading.
		string shown = play.Run(Continue(lang, Menu(1, 2) + "press DownArrow; wait 5; press Return; wait 40; print; press DownArrow; wait 20; print; "
			+ "press Return; wait 60; print; press Escape; wait 30; print"), lang);
		string[] s = Screens(shown);
		Assert.Contains(archer, s[0]);
		Assert.Contains(unseen, s[0]);
		Assert.DoesNotContain(hp, s[0]);
		// The archer's data and where it lives.
		Assert.Contains(hp, s[1]);
		Assert.Matches(Interleaved(field.Replace(" ", "")), s[1]);
		// The habitat on the world map, then back to the book.
		Assert.Contains(world, s[2]);
		Assert.Contains(field, s[2]);
		Assert.DoesNotContain(hp, s[2]);
		Assert.Contains(hp, s[3]);
	}

	[Fact]
	public void TheBooksHeadingSearchTurnsToTheNextRow()
	{
		// The buttons are right of the list: new search, then heading search.
		Play play = Prepared(rec => { });
		string[] s = Screens(play.Run(Continue("ja", Menu(1, 2) + "press DownArrow; wait 5; press Return; wait 40; "
			+ "press RightArrow; wait 10; press RightArrow; wait 10; press Return; wait 20; print; press Return; wait 20; print")));
		Assert.StartsWith("【カ行】", s[0].Split('\n')[1]);
		Assert.StartsWith("【サ行】", s[1].Split('\n')[1]);
	}
}
