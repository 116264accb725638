using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The field menu's items, equipment, strategy and system entries, played from a quick save made
// for the run: a new game takes one step in the village, and the save is then given items, gear
// and story progress. The menu (F) has two rows of five entries (items, equipment, memo, records,
// customise; status, strategy, system, farm, gems); Escape steps back. A Return as the first
// key after it opens is not taken, so each route starts with a direction key. A held weapon is
// scr_hensu[1700 + n] = record << 8 | item - 100, its level at scr_hensu[1850 + 8 * (record - 1) + 1].
public class MenuTests
{
	// The quick save and the system record beside it, made once for all the tests.
	static readonly Lazy<(byte[] sys, byte[] quick)> Base = SavesAfter(NewGame() + "hold DownArrow 5; wait 30");

	const string Open = "press F; wait 60; ";
	const string Items = Open + "press RightArrow; wait 10; press LeftArrow; wait 10; press Return; wait 30; ";
	const string Equipment = Open + "press RightArrow; wait 10; press Return; wait 30; ";
	const string Strategy = Open + "press DownArrow; wait 10; press RightArrow; wait 10; press Return; wait 30; ";
	const string SystemMenu = Open + "press DownArrow; wait 10; press RightArrow; wait 10; press RightArrow; wait 10; press Return; wait 30; ";

	static void Weapon(byte[] rec, int slot, int item, int record)
	{
		SetHensu(rec, 1700 + slot, record << 8 | item - 100);
		for (int k = 0; k < 8; k++) SetHensu(rec, 1850 + (record - 1) * 8 + k, k == 1 ? 1 : 0);
	}

	// A play that continues from the base save changed by edit.
	static Play Prepared(Action<byte[]> edit)
	{
		byte[] rec = (byte[])Base.Value.quick.Clone();
		edit(rec);
		return FromSaves(Base.Value.sys, rec);
	}

	static int Phase(string screen) { return int.Parse(Regex.Match(screen, @"phase (\d+)").Groups[1].Value); }

	[Theory]
	[InlineData("ja", "薬草", "誰に使いますか？", "ＨＰ")]
	[InlineData("en", "Herb", "Use on whom?", "HP")]
	public void TheHerbHealsAHurtMemberAndIsUsedUp(string lang, string herb, string ask, string hp)
	{
		// Three herbs and 20 of 40 HP; the list, the herb, the hero.
		Play play = Prepared(rec => { rec[660] = 3; SetHensu(rec, 394, 20); });
		string[] s = Screens(play.Run(Continue(lang, Items + "press Return; wait 20; press Return; wait 20; print; press Return; wait 30; print"), lang));
		Assert.Contains(ask, s[0]);
		Assert.Contains(herb + " ３", s[0]);
		Assert.Contains(hp + " ２０", s[0]);
		Assert.Contains(herb + " ２", s[1]);
		Assert.Contains(hp + " ４０", s[1]);
	}

	[Fact]
	public void DiscardingAMarkedWeaponRemovesIt()
	{
		// The weapons tab: mark the sword, up to the discard button, yes.
		Play play = Prepared(rec => { Weapon(rec, 0, 104, 1); Weapon(rec, 1, 106, 2); });
		string[] s = Screens(play.Run(Continue("ja", Items + "press RightArrow; wait 20; print; press Return; wait 20; press Return; wait 20; "
			+ "press UpArrow; wait 10; press Return; wait 20; print; press RightArrow; wait 10; press Return; wait 20; print")));
		Assert.Contains("２／１５０", s[0]);
		Assert.Contains("はやぶさの剣＋１", s[0]);
		Assert.Contains("選択した武器を捨てます。", s[1]);	// the button's note; the question's window
		Assert.Contains("いいえ はい", s[1]);				// overlaps the list's line
		Assert.Contains("武器を捨てました。", s[2]);
		Assert.Contains("１／１５０", s[2]);
		Assert.DoesNotContain("はやぶさの剣", s[2]);
		Assert.Contains("けんじゃの杖＋１", s[2]);
	}

	[Fact]
	public void TheWarpItemIsRefusedOffTheWorldMap()
	{
		// Its town list opens only where scr_hensu[299] <= 0, the world map, which opens no items.
		Play play = Prepared(rec => { rec[663] = 1; });
		string[] s = Screens(play.Run(Continue("ja", Items + "press Return; wait 20; print; press Return; wait 30; print")));
		Assert.Contains("行ったことのある町へ飛んで行ける。", s[0]);
		Assert.Contains("使用できませんでした。", s[1]);
		Assert.Contains("キメラのつばさ １", s[1]);
	}

	[Fact]
	public void AnEmptyTabListsNothing()
	{
		// The armour tab with only a herb in the bag: no entries, and Return stays on the tabs.
		Play play = Prepared(rec => { rec[660] = 3; });
		string[] s = Screens(play.Run(Continue("ja", Items + "print; press RightArrow; wait 10; press RightArrow; wait 20; print; press Return; wait 20; print")));
		Assert.Contains("薬草 ３", s[0]);
		Assert.DoesNotContain("薬草", s[1]);
		Assert.DoesNotContain("薬草", s[2]);
		Assert.DoesNotContain("回復", s[2]);
	}

	[Theory]
	[InlineData("ja", "装備を外します")]
	[InlineData("en", "Unequip")]
	public void EquippingAWeaponRaisesAttackAndTakingItOffLowersIt(string lang, string off)
	{
		// Equipment opens at story progress 35. The hero (STR 8) takes the sword (15 + 1), then
		// the weapon slot's first entry takes it off. His DEF is VIT 6 and a bonus 2 (976), which
		// the sword leaves as it is.
		Play play = Prepared(rec => { SetHensu(rec, 20, 35); SetHensu(rec, 976, 2); Weapon(rec, 0, 104, 1); });
		string[] s = Screens(play.Run(Continue(lang, Equipment + "print; press Return; wait 20; press Return; wait 20; press Return; wait 20; print; "
			+ "press Return; wait 20; print; press Return; wait 20; print"), lang));
		Assert.Matches("ＡＴＫ <８>|ATK <８>", s[0]);
		Assert.Matches("ＡＴＫ <２４>|ATK <２４>", s[1]);
		Assert.Matches("ＤＥＦ <８ |DEF <８ ", s[1]);
		Assert.Contains(off, s[2]);
		Assert.Matches("ＡＴＫ <８>|ATK <８>", s[3]);
	}

	[Fact]
	public void BestEquipmentTakesTheStrongestWeapon()
	{
		// Down twice from the weapon slot reaches the member's best-equipment button; yes.
		Play play = Prepared(rec => { SetHensu(rec, 20, 35); Weapon(rec, 0, 106, 1); Weapon(rec, 1, 104, 2); });
		string[] s = Screens(play.Run(Continue("ja", Equipment + "press Return; wait 20; press DownArrow; wait 10; press DownArrow; wait 10; "
			+ "press Return; wait 20; print; press RightArrow; wait 10; press Return; wait 20; print")));
		Assert.Contains("最強装備にしますか？", s[0]);
		Assert.Contains("装備を最強にしました。", s[1]);
		Assert.Contains("はやぶさの剣＋１", s[1]);
		Assert.Contains("ＡＴＫ <２４>", s[1]);
	}

	[Fact]
	public void TheFormationMovesTheHeroToTheOtherColumn()
	{
		// The formation page: take the hero, one cell left, put him there; out of the menu, a
		// step leaves a quick save.
		Play play = Prepared(rec => { });
		Assert.Equal(0, Hensu(Base.Value.quick, 538));
		string[] s = Screens(play.Run(Continue("ja", Strategy + "press Return; wait 20; press Return; wait 20; print; press LeftArrow; wait 10; press Return; wait 20; print; "
			+ "press Escape; wait 20; press Escape; wait 30; press Escape; wait 30; hold LeftArrow 5; wait 30")));
		Assert.Contains("移動させたい場所を選んでください。", s[0]);
		Assert.Contains("移動させたいキャラを選んでください。", s[1]);
		Assert.Equal(1, Hensu(play.Record(4), 538));
		// With nobody behind him, no other character's word (537) is written.
		Assert.Equal(0, Hensu(play.Record(4), 537));
	}

	[Fact]
	public void ATacticSetForThePartyIsKept()
	{
		// The tactics tab, the collective setting, the fifth tactic.
		Play play = Prepared(rec => { });
		string[] s = Screens(play.Run(Continue("ja", Strategy + "press RightArrow; wait 20; press Return; wait 20; press Return; wait 20; "
			+ "press DownArrow; wait 10; press DownArrow; wait 10; press DownArrow; wait 10; press DownArrow; wait 10; press Return; wait 20; print; "
			+ "press Escape; wait 20; press Escape; wait 20; press Escape; wait 30; hold LeftArrow 5; wait 30")));
		string[] lines = s[0].Split('\n');
		int hero = Array.IndexOf(lines, "アレフ");
		Assert.StartsWith("防御に徹せよ！", lines[hero + 1]);
		Assert.Equal(4, Hensu(play.Record(4), 1013));
	}

	[Fact]
	public void TheCompanionBookStaysLockedWithoutACompanion()
	{
		Play play = Prepared(rec => { });
		string[] s = Screens(play.Run(Continue("ja", Strategy + "print; press RightArrow; wait 10; press RightArrow; wait 10; press Return; wait 20; print")));
		Assert.Contains("[エイユウ図鑑]", s[0]);
		Assert.Contains("現在この機能は解放されていません。", s[1]);
	}

	[Theory]
	[InlineData("ja", "ＳＴＲ ８", "身長 ？？？ｃｍ", "◆データ１", "属性８ＬＶ３５で習得")]
	[InlineData("en", "STR ８", "Height: ???", "◆Data 1", "Attribute 8 - Learned at level ３５.")]
	public void TheStatusScreenTurnsToItsSecondPageAndShowsTheSkills(string lang, string str, string height, string data, string unlearned)
	{
		// Return gives the pages focus, Right turns to the hero's personal data. Return opens the
		// skill view on its first tab, skills 32-41, of which 36 and 37 are learned (scr_hensu[604]
		// bits 4 and 5) and the others tell their attribute. Right goes through the tabs (two more
		// attributes, the group list) back to the first; the cursor (down two rows, right) on skill 37.
		Play play = Prepared(rec => SetHensu(rec, 604, 48));
		string[] s = Screens(play.Run(Continue(lang, Open + "press DownArrow; wait 10; press Return; wait 30; print; press Return; wait 30; press RightArrow; wait 30; print; "
			+ "press Return; wait 30; " + string.Concat(Enumerable.Repeat("press RightArrow; wait 10; ", 4)) + string.Concat(Enumerable.Repeat("press DownArrow; wait 10; ", 3))
			+ "press RightArrow; wait 10; print"), lang));
		Assert.Contains(str, s[0]);
		Assert.Contains(height, s[1]);
		Assert.Contains(data, s[1]);
		Assert.DoesNotContain(str, s[1]);
		Assert.Contains(unlearned, s[2]);
	}

	[Fact]
	public void ACompanionInThePartyIsInTheCompanionBook()
	{
		// Buddy 0 in both buddy places (scr_hensu[248], [249]), behind the hero (battle order
		// 1053); buddies 0 and 1 released (3591 on). The menu's party panel names it. The book,
		// then select on its second entry, buddy 1: it takes the second place, then is in the
		// party.
		Play play = Prepared(rec => { SetHensu(rec, 1053, 6); SetHensu(rec, 249, 0); SetHensu(rec, 3591, 1); SetHensu(rec, 3592, 1); });
		string[] s = Screens(play.Run(Continue("ja", Strategy + "press RightArrow; wait 10; press RightArrow; wait 10; press Return; wait 20; print; "
			+ "press DownArrow; wait 20; press Return; wait 30; print; press RightArrow; wait 10; press Return; wait 30; press Return; wait 30; print")));
		Assert.Contains("オトモン１", s[0]);
		Assert.Contains("オトモン２", s[0]);
		Assert.Contains("ともに戦うエイユウ。", s[0]);
		Assert.Contains("入れ替えますか？", s[1]);
		Assert.Contains("１人目 ２人目", s[1]);
		Assert.Contains("このエイユウはパーティメンバーに入っています。", s[2]);
	}

	[Fact]
	public void TheSystemMenuOpensItsEntriesAndReturnsToTheTitle()
	{
		// Entries: save, load, skills (open from story 95: the combined skills, each shown by its
		// member skills until learned), options; monster book, help, title. A slot record
		// (savedata1) lets load open.
		Play play = Prepared(rec => { SetHensu(rec, 20, 95); });
		File.WriteAllBytes(Path.Combine(play.Save, "savedata1"), Base.Value.quick);
		string[] s = Screens(play.Run(Continue("ja", SystemMenu + "press Return; wait 40; print; press Escape; wait 30; "
			+ "press RightArrow; wait 10; press Return; wait 40; print; press Escape; wait 30; "
			+ "press RightArrow; wait 10; press Return; wait 40; print; press Escape; wait 30; press RightArrow; wait 10; press Return; wait 40; print; "
			+ "press Escape; wait 30; press DownArrow; wait 10; press LeftArrow; wait 10; press Return; wait 40; print; "
			+ "press Escape; wait 30; press RightArrow; wait 10; press Return; wait 30; print; press RightArrow; wait 10; press Return; wait 150; print")));
		Assert.Contains("セーブをする", s[0]);
		Assert.Contains("データ．１", s[0]);
		Assert.Contains("ロードをする", s[1]);
		Assert.Contains("全撃ｘ全撃", s[2]);
		Assert.Contains("ＢＧＭ音量", s[3]);
		Assert.Contains("OLD COCK", s[4]);
		Assert.Contains("タイトルに戻りますか？", s[5]);
		Assert.Equal(7, Phase(s[6]));
		Assert.Contains("ＮＥＷ ＧＡＭＥ", s[6]);
	}
}
