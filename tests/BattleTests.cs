using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The battle jobs, played from a quick save on the field (map 2) whose encounter is due on the
// next step. The field's weak monsters (zone 1) are a snowman and an archer, one or two of them;
// its bottom row (zone 2) holds an undead knight that beats a level-1 party. The command panel's
// buttons are pictures: on screen it shows the hero's last command (防御 / Guard at first) and
// the HP; Up and Down move between defend, item, skill and attack (attack first), Left and Right
// to the side column (escape), Return takes the entry.
public class BattleTests
{
	/// <summary>
	/// A play whose quick save is the field save with the encounter countdown (scr_hensu[1107])
	/// run out, so the next step meets monsters, changed further by edit.
	/// </summary>
	static Play Prepared(Action<byte[]> edit = null)
	{
		byte[] rec = (byte[])FieldSave.Value.quick.Clone();
		SetHensu(rec, 1107, 0);
		SetHensu(rec, 310, 0);
		edit?.Invoke(rec);
		return FromSaves(FieldSave.Value.sys, rec);
	}

	static string[] Monsters(string lang) => lang == "ja" ? new[] { "スノーマン", "アーチャー" } : new[] { "Snowman", "Archer" };

	[Theory]
	[InlineData("ja", "防御", "ＨＰ ４０")]
	[InlineData("en", "Guard", "HP ４０")]
	public void AnEncounterSetsUpTheBattleWithThePanelAndTheMonsters(string lang, string panel, string hp)
	{
		// Attack opens the enemy picker, which names the enemy under the cursor.
		string shown = Prepared().Run(Continue(lang) + "hold RightArrow 5; wait 5; until " + panel + " 400; wait 20; print; press Return; wait 20; print", lang);
		string[] s = Screens(shown);
		Assert.All(Frames(shown), f => Assert.Equal((34, 2), (f.phase, f.map)));
		Assert.Contains(panel, s[0]);
		Assert.Contains(hp, s[0]);
		Assert.Contains(Monsters(lang), m => s[1].Contains(m));
	}

	[Theory]
	[InlineData("ja", "防御", "アイテム", "ＨＰ ２０", "ＨＰ ４０", "敵全体", "アレフの全撃！", "アレフの攻撃！", "通常攻撃", "敵全体に攻撃する。")]
	[InlineData("en", "Guard", "Item", "HP ２０", "HP ４０", "Enemy All", "Aleph: Splash attack!", "Aleph attacks!", "Attack", "Attacks every enemy.")]
	public void TheHerbHealsTheSkillSpendsMpAndAutoActsForATurn(string lang, string panel, string itemPanel, string hurt, string healed,
		string allEnemies, string skill, string attack, string attackPanel, string skillText)
	{
		// The hero starts hurt, with the herb and 3 MP (the skill costs 3); it hits for 1 (STR 1,
		// INT 2) and takes 1 (VIT 40), so the monsters outlast the turns.
		Play play = Prepared(rec => {
			rec[660] = 1;
			SetHensu(rec, 394, 20);
			SetHensu(rec, 410, 3);
			SetHensu(rec, 474, 1);
			SetHensu(rec, 498, 2);
			SetHensu(rec, 490, 40);
		});
		string shown = play.Run(Continue(lang) + "hold RightArrow 5; wait 5; until " + panel + " 400; wait 20; print; "
			// item: up twice, the herb, the hero
			+ "press UpArrow; wait 5; press UpArrow; wait 5; press Return; wait 20; press Return; wait 20; press Return; wait 30; print; "
			// skill: up once, the skill, every enemy
			+ "until " + itemPanel + " 600; wait 20; press UpArrow; wait 5; press Return; wait 20; press Return; wait 20; print; press Return; wait 30; print; "
			// auto on (the side button), the hero attacks by itself; auto off (the auto-battle button)
			+ "wait 400; click 40 400; until " + attack + " 300; print; wait 40; click 40 410; until " + attackPanel + " 600; wait 20; print; "
			// the skill again: no MP left, the list stays open
			+ "press UpArrow; wait 5; press Return; wait 20; press Return; wait 20; print; "
			// the back key leaves the list, then the target picker, for the panel; an attack goes on
			+ "press Escape; wait 20; print; press DownArrow; wait 5; press Return; wait 20; print; press Escape; wait 20; print; "
			+ "press Return; wait 20; press Return; until " + attack + " 300; print", lang);
		string[] s = Screens(shown);
		Assert.Contains(hurt, s[0]);
		Assert.Contains(healed, s[1]);
		Assert.Contains(allEnemies, s[2]);
		Assert.Contains(skill, s[3]);
		Assert.Contains(attack, s[4]);
		Assert.Contains(attackPanel, s[5]);
		Assert.Contains(skillText, s[6]);
		Assert.DoesNotContain(allEnemies, s[6].Split('\n'));	// no target picker
		Assert.Contains(s[8].Split('\n'), l => Monsters(lang).Contains(l));
		Assert.All(new[] { s[7], s[9] }, p => Assert.Contains(attackPanel, p));
		Assert.All(new[] { s[7], s[9] }, p => Assert.DoesNotContain(skillText, p));
		Assert.DoesNotContain(s[9].Split('\n'), l => Monsters(lang).Contains(l));
		Assert.Contains(attack, s[10]);
		Assert.All(Frames(shown), f => Assert.Equal(34, f.phase));
	}

	[Theory]
	[InlineData("ja", "戦闘結果", "ＥＸＰ", "ＧＯＬＤ", "Ｌｖ．", "誰に使いますか？")]
	[InlineData("en", "Results", "EXP", "Gold", "Lv．", "Use on whom?")]
	public void WinningShowsTheResultsAndLevelsUp(string lang, string results, string exp, string gold, string level, string ask)
	{
		// Auto battle fights on and leaves the result screen by itself. With 4 experience still
		// needed (scr_hensu[746]), one weak monster is enough for level 2 on HARD (a snowman
		// gives 4). Then, out of the battle, the field menu's herb.
		Play play = Prepared(rec => { rec[660] = 1; SetHensu(rec, 746, 4); });
		string shown = play.Run(Continue(lang) + "hold RightArrow 5; wait 5; until " + (lang == "ja" ? "ＨＰ" : "HP") + " 400; wait 100; click 40 400; "
			+ "until " + results + " 900; wait 50; print; wait 400; print; " + Walk("LeftArrow", 1) + "wait 30; "
			+ "press F; wait 60; press RightArrow; wait 10; press LeftArrow; wait 10; press Return; wait 30; press Return; wait 20; press Return; wait 20; print", lang);
		string[] s = Screens(shown);
		Assert.Contains(results, s[0]);
		Assert.Matches(exp + "[:： ]+[１-９]", s[0]);
		Assert.Matches(gold + "[:： ]+[１-９]", s[0]);
		Assert.Matches(level + " [２３]", s[0]);
		// Back on the field where the battle began; the step after it leaves a quick save.
		var f = Frames(shown);
		Assert.Equal((13, 2, f[0].x, f[0].y), f[1]);
		byte[] rec = play.Record(4);
		Assert.True(Gold(rec) > 3000);
		Assert.True(Hensu(rec, 738) >= 1);			// stored level 1 is level 2
		// The monster book marks the monsters met: bit 2 * monster from scr_flg[1331].
		Assert.True(Seen(rec, 24) || Seen(rec, 19));
		// Out of the battle, the herb asks whom it is for, as on the field.
		Assert.Contains(ask, s[2]);
	}

	[Fact]
	public void FromStory95TheHeroAloneInFrontStillFightsToTheResults()
	{
		// From story 95 on (scr_hensu[20]) each turn also heals and ticks the one behind the
		// actor; the new game's hero has nobody behind him. VIT 200 (490) keeps him standing.
		Play play = Prepared(rec => { SetHensu(rec, 20, 95); SetHensu(rec, 490, 200); });
		string shown = play.Run(Continue("en") + "hold RightArrow 5; wait 5; until HP 400; wait 100; click 40 400; until Results 900; print", "en");
		Assert.Contains("Results", Screens(shown)[0]);
	}

	[Fact]
	public void OnHardTheRewardsAreOneAndAHalfTimesWhileThePartyIsWithinSevenLevels()
	{
		// Difficulty 2 (scr_flg[140]) counts the enemy 7 levels higher: the level-1 hero against
		// level-0 monsters takes no level cut and no bonus. One or two of the snowman (EXP 3, gold
		// 5) and the archer (4, 8) give 4 and 7, or 6 and 12, each.
		Play play = Prepared(rec => { rec[660] = 1; rec[140] = 2; });
		string shown = play.Run(Continue("ja") + "hold RightArrow 5; wait 5; until ＨＰ 400; wait 100; click 40 400; until 戦闘結果 900; wait 50; print", "ja");
		Match m = Regex.Match(Screens(shown)[0], "ＥＸＰ ([０-９]+).*ＧＯＬＤ ([０-９]+)");
		int Number(Group g) => int.Parse(string.Concat(g.Value.Select(c => (char)(c - '０' + '0'))));
		var each = new[] { (4, 7), (6, 12) };
		var rewards = each.Concat(each.SelectMany(a => each.Select(b => (a.Item1 + b.Item1, a.Item2 + b.Item2))));
		Assert.Contains((Number(m.Groups[1]), Number(m.Groups[2])), rewards);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FromStory95ALostBattleReachesTheGameOverWithOrWithoutSomeoneBehind(bool behind)
	{
		// The bottom row's undead knight hits the whole party; from story 95 on a fall and a hit
		// also reach the one behind: nobody, or Miel behind the hero (party 270, area 3 at 1053),
		// who acts in the hero's turn. Both have HP 1 (394 on), STR 1 (474 on) and AGL 999 (506
		// on): the party acts first, the knight only once the queue moves on past its turn.
		Play play = Prepared(rec => {
			SetHensu(rec, 20, 95);
			SetHensu(rec, 295, 720);
			for (int i = 0; i < 2; i++) { SetHensu(rec, 394 + i, 1); SetHensu(rec, 474 + i, 1); SetHensu(rec, 506 + i, 999); }
			if (behind) { SetHensu(rec, 270, 1); SetHensu(rec, 1053, 1); }
		});
		string shown = play.Run(Continue("en") + "hold RightArrow 5; wait 5; until HP 400; wait 100; click 40 400; until Game 600; print", "en");
		Assert.Equal(39, Frames(shown)[0].phase);
	}

	static bool Seen(byte[] rec, int monster) { return (rec[1331 + monster * 2 / 8] >> monster * 2 % 8 & 1) != 0; }

	[Theory]
	[InlineData("ja", "ＨＰ", "戦闘から離脱しますか？", "アレフは逃げ出した")]
	[InlineData("en", "HP", "Flee from battle?", "Aleph fled!")]
	public void FleeingEndsTheBattleOnTheFieldWhereItBegan(string lang, string hp, string ask, string fled)
	{
		Play play = Prepared();
		string shown = play.Run(Continue(lang) + "hold RightArrow 5; wait 5; until " + hp + " 400; wait 100; print; "
			// the side column (escape), then yes
			+ "press RightArrow; wait 5; press Return; wait 20; print; press Return; wait 10; print; wait 200; print; "
			+ Walk("LeftArrow", 1) + "wait 30", lang);
		string[] s = Screens(shown);
		var f = Frames(shown);
		Assert.Contains(ask, s[1]);
		Assert.Contains(fled, s[2]);
		Assert.Equal((13, 2, f[0].x, f[0].y), f[3]);	// back where the battle began
		byte[] rec = play.Record(4);
		Assert.Equal(3000, Gold(rec));	// fleeing wins nothing
		// The party order (269 and 1050 on) is the hero alone, as before the battle.
		Assert.Equal(new[] { 0, -1, -1, -1, -1, -1, 0, -1, -1, -1, -1, -1 },
			Enumerable.Range(0, 12).Select(i => Hensu(rec, i < 6 ? 269 + i : 1044 + i)));
	}

	[Theory]
	[InlineData("ja", "ＮＥＷ ＧＡＭＥ", "ゲームオーバー", "この戦闘の始めから再挑戦する", "あきらめてタイトルに戻る", "ＨＰ ４０")]
	[InlineData("en", "New Game", "Game Over", "I'll have another go!", "Give up and return to title", "HP ４０")]
	public void LosingShowsGameOverWhereRetryRestartsTheBattleAndQuitGoesToTheTitle(string lang, string title, string over, string retry, string quit, string hp)
	{
		// The bottom row of the field is the undead knight's; it strikes first, or right after the
		// hero when the hero gets a first strike (auto battle then takes the hero's turn). The
		// game-over choices are revive, retry and quit; each asks once more, with yes on the box
		// above (Up).
		Play play = Prepared(rec => SetHensu(rec, 295, 720));
		string choose = "press Return; wait 30; press UpArrow; wait 10; press Return; ";
		string shown = play.Run(Continue(lang) + "hold RightArrow 5; wait 5; until " + hp + " 400; wait 100; click 40 400; "
			+ "until " + over + " 600; wait 30; print; "
			+ "press DownArrow; wait 10; " + choose + "until " + hp + " 300; print; "
			+ "until " + over + " 600; wait 30; press DownArrow; wait 10; press DownArrow; wait 10; " + choose + "until " + title + " 600; print", lang);
		string[] s = Screens(shown);
		var f = Frames(shown);
		Assert.Contains(retry, s[0]);
		Assert.Contains(quit, s[0]);
		Assert.Equal(39, f[0].phase);
		Assert.Equal(34, f[1].phase);				// the battle again, from its start
		Assert.Contains(hp, s[1]);
		Assert.Equal(7, f[2].phase);				// the title
	}
}
