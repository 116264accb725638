using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The gem shop, its gacha, the billing service and the review jump, played from a quick save made
// in the field. The shop is field menu entry 9 (F, then the second row's last entry), open once
// the story is far enough on (scr_hensu[185] 99, set in the save). The gems are the first run's
// gift, 1000, kept in the system record XOR 273 at byte 256; only a test's own edit of a save
// changes them otherwise. The shop top's buttons are 90 px apart from y 124 (item exchange,
// gacha, buy gems, restore purchases); its dialogs put Yes on the upper of two buttons at y 447.
public class GemsTests
{
	static int Gems(byte[] sys) { return BitConverter.ToInt32(sys, 256) ^ 273; }

	// Held weapons: the list at scr_hensu[1700..1849], -1 where free.
	static int Weapons(byte[] rec) { return Enumerable.Range(0, 150).Count(i => Hensu(rec, 1700 + i) != -1); }

	/// <summary>
	/// A play whose quick save is the field save with the shop open (scr_hensu[185] 99), changed
	/// further by edit; gems, when given, replace the balance in the system record.
	/// </summary>
	static Play Prepared(Action<byte[]> edit = null, int? gems = null)
	{
		byte[] rec = (byte[])FieldSave.Value.quick.Clone();
		byte[] sys = (byte[])FieldSave.Value.sys.Clone();
		SetHensu(rec, 185, 99);
		edit?.Invoke(rec);
		if (gems.HasValue) BitConverter.GetBytes(gems.Value ^ 273).CopyTo(sys, 256);
		return FromSaves(sys, rec);
	}

	// The field menu, entry 9: the gem shop.
	const string Shop = "press F; wait 40; press DownArrow; wait 5; press RightArrow; wait 5; press RightArrow; wait 5; "
		+ "press RightArrow; wait 5; press RightArrow; wait 5; press Return; wait 60; ";

	// The first visit: the gift notice's OK, then slot 1 as the shop's save slot (Yes), and the
	// "set as save slot" notice closed.
	const string FirstVisit = "click 480 460; wait 60; click 230 440; wait 20; click 620 364; wait 5; click 620 364; wait 60; "
		+ "click 480 320; wait 40; ";

	// The gacha from the shop top; its page shows the single pull at y 440, the multi pull at
	// y 560 and the page arrows at the sides (left: the previous page).
	const string Gacha = "click 480 254; wait 10; click 480 254; wait 30; ";

	// Yes on a pull's question (Right, Return); Return skips the reveal.
	const string Pull = "press RightArrow; wait 10; press Return; wait 30; press Return; wait 60; ";

	[Theory]
	[InlineData("ja", "ジェムを1000個プレゼントします", "セーブする場所を", "データ．１をセーブ場所にしました。", "アイテム交換", "交換しました。")]
	[InlineData("en", "ジェム x1000 received", "Choose where", "Used File １ as save space.", "Item Exchange", "Made the exchange!")]
	public void TheFirstVisitPicksASaveSlotAndAnExchangeSpendsGemsAndSaves(string lang, string gift, string choose, string chosen, string top, string done)
	{
		// The exchange: the first good (10 gems) once more, then Buy and Yes.
		Play play = Prepared();
		string shown = play.Run(Continue(lang) + Shop + "print; click 480 460; wait 60; print; click 230 440; wait 20; click 620 364; wait 5; "
			+ "click 620 364; wait 60; print; click 480 320; wait 40; print; "
			+ "click 480 164; wait 30; click 409 294; wait 10; click 107 592; wait 20; click 650 377; wait 30; print", lang);
		string[] s = Screens(shown);
		Assert.Contains(gift, s[0]);
		Assert.Contains(choose, s[1]);
		Assert.Contains(chosen, s[2]);
		Assert.Contains(top, s[3]);
		Assert.Contains("１０００", s[3]);
		Assert.Contains(done, s[4]);
		Assert.Contains("９９０", s[4]);
		// Saved at once: the chosen slot and the quick slot hold the item (3), the system record
		// the balance and the first visit.
		Assert.Equal(1, play.Record(1)[660 + 3]);
		Assert.Equal(1, play.Record(4)[660 + 3]);
		Assert.Equal(990, Gems(play.Record(0)));
		Assert.Equal(1, play.Record(0)[47]);
	}

	// The prize list (リスト) from the gacha page: four pages, Right to the next (from the last to
	// the first), Left back (from the first to the last); Escape returns to the gacha page.
	const string List = "click 192 44; wait 30; print; press RightArrow; wait 30; print; press RightArrow; wait 30; print; "
		+ "press RightArrow; wait 30; print; press RightArrow; wait 30; print; press LeftArrow; wait 30; print; press LeftArrow; wait 30; print; "
		+ "press Escape; wait 30; ";

	// The list's pages as printed by List: the tiers the pull can give two to a page (the first
	// page ★★ and ★★★, the second ★★★★ alone), the effects, the strengths.
	static void AssertList(string[] s, string tiers, string tiers2, string effects, string strengths)
	{
		string[] page = { tiers, tiers2, effects, strengths, tiers, strengths, effects };
		for (int i = 0; i < page.Length; i++) Assert.Contains(page[i], s[i]);
		Assert.DoesNotContain("★★★★★", s[1]);
	}

	[Fact]
	public void TheTopGachaLevelPullsAWeapon()
	{
		// Far on in the story (scr_hensu[21] 15) the gems' pull is of the top rank (3), whose
		// weapons take their effects from each pool's rank-3 row.
		Play play = Prepared(rec => SetHensu(rec, 21, 15));
		string[] s = Screens(play.Run(Continue("ja") + Shop + FirstVisit + Gacha + "click 480 440; wait 20; " + Pull + "print"));
		Assert.Matches("武器[０-９]+(＋[０-９]+)?を手に入れました！", s[0]);
		Assert.Contains("９９５", s[0]);
	}

	[Fact]
	public void TheGachaPullsWithGemsAndWithATicketAndRefusesAPullItCannotPay()
	{
		// Three pot tickets (item 360, counted at scr_flg[600 + 40]).
		Play play = Prepared(rec => rec[640] = 3);
		string shown = play.Run(Continue("ja") + Shop + FirstVisit + Gacha + List
			// eleven pulls for 40 gems: the results listed, Right shows the next
			+ "click 480 560; wait 20; print; " + Pull + "print; press RightArrow; wait 5; print; press Return; wait 30; press Return; wait 30; "
			// the ticket page (left of the first), its list, one pull for a ticket
			+ "click 40 200; wait 40; " + List + "click 480 440; wait 20; print; " + Pull + "print; press Return; wait 30; press Return; wait 30; print; "
			// out to the field, the bag's weapons
			+ "press Escape; wait 30; press Escape; wait 30; press Escape; wait 30; press F; wait 60; press RightArrow; wait 10; "
			+ "press LeftArrow; wait 10; press Return; wait 30; press RightArrow; wait 20; print");
		string[] s = Screens(shown);
		AssertList(s, "★★出現確率【３４％】", "★★★★出現確率【３３％】", "効果１", "付与される強さ");
		s = s.Skip(7).ToArray();
		Assert.Contains("４０ジェムを消費して１１回挑戦します。", s[0]);
		Assert.Matches("【★+】", s[1]);
		// A weapon by its number (256 + the gacha's number), with its level when above 0.
		const string got = "武器[０-９]+(＋[０-９]+)?を手に入れました！";
		Assert.Matches(got, s[1]);
		Assert.Contains("９６０", s[1]);
		Assert.Matches("【★+】", s[2]);
		// The ticket's list (rank 0): its weapons and strengths, and no effects, which it never gives.
		AssertList(s.Skip(3).ToArray(), "★出現確率【３４％】", "★★★出現確率【３３％】", "付与される効果", "付与される強さ");
		Assert.All(s.Skip(3).Take(7), page => Assert.DoesNotMatch("効果[０-９]", page));
		s = s.Skip(7).ToArray();
		Assert.Contains("ツボチケットを消費して挑戦します。", s[3]);
		Assert.Matches(got, s[4]);
		Assert.Contains("２枚", s[5]);
		// The bag's weapons: the twelve, by their numbers, with their attack.
		Assert.Contains("１２／１５０", s[6]);
		Assert.Matches("武器[０-９]+", s[6]);
		Assert.Contains("ＡＴＫ １５", s[6]);
		// Twelve weapons in the bag, saved with the tickets left; the balance in the system record.
		byte[] slot = play.Record(1);
		Assert.Equal(12, Weapons(slot));
		Assert.Equal(2, slot[640]);
		Assert.Equal(960, Gems(play.Record(0)));

		// The list in English.
		Play en = Prepared();
		AssertList(Screens(en.Run(Continue("en") + Shop + FirstVisit + Gacha + List, "en")), "★★ Rate: 【３４％】", "★★★★ Rate: 【３３％】", "Effect 1", "Strength:");

		// With 3 gems a pull (5) is refused, and nothing is spent.
		Play poor = Prepared(gems: 3);
		shown = poor.Run(Continue("ja") + Shop + FirstVisit + Gacha + "click 480 440; wait 20; print; press RightArrow; wait 10; press Return; wait 30; print");
		s = Screens(shown);
		Assert.Contains("ジェムが足りません！", s[0]);
		Assert.Contains("【武具練成】１回でジェム５個必要です。", s[0]);
		Assert.Contains("３", s[1]);
		Assert.Equal(3, Gems(poor.Record(0)));
		Assert.Equal(0, Weapons(poor.Record(1)));
	}

	[Theory]
	[InlineData("ja", "未反映のジェムがあれば", "購入済みで未反映のジェムを")]
	[InlineData("en", "If a purchase is not reflected", "bought but not yet received")]
	public void RestoringPurchasesAsksTheBillingServiceWhichAnswersUnpaid(string lang, string help, string ask)
	{
		// Restore purchases (the fourth button), then Yes: the request goes to the billing service,
		// which answers unpaid; the balance stays and no thanks dialog shows.
		Play play = Prepared();
		string shown = play.Run(Continue(lang) + Shop + FirstVisit + "click 480 434; wait 10; print; click 480 434; wait 30; print; "
			+ "click 480 447; wait 10; click 480 447; wait 100; print", lang);
		string[] s = Screens(shown);
		Assert.Contains(help, s[0]);
		Assert.Contains(ask, s[1]);
		Assert.Contains("== billing Restore", shown);
		Assert.Single(Regex.Matches(shown, "== billing"));
		Assert.Contains("１０００", s[2]);
		Assert.Equal(1000, Gems(play.Record(0)));
	}

	[Fact]
	public void TheReviewJumpOpensTheStorePageAndMarksTheSystemRecord()
	{
		// A save whose message game is the review jump (scr_hensu[276] 3, [277] 9): on the field
		// it opens the store page, which the host prints, and sets sys_save[32] in the system record.
		Play play = Prepared(rec => { SetHensu(rec, 276, 3); SetHensu(rec, 277, 9); });
		string shown = play.Run(Continue("ja") + "wait 30");
		Assert.Matches(@"== url market://details\?id=\S+", shown);
		Assert.Equal(1, play.Record(0)[32]);
	}
	[Fact]
	public void TheEndingLeadsToTheClearSaveAndTheTitle()
	{
		// A new game's quick save in the village with the story through (progress scr_hensu[20]
		// 250): the elder (five tiles right of the inn, two rows up) plays the ending; its notice
		// takes keys after 600 frames; the save screen's slot 1 takes the clear data (◆), and
		// the back key returns to the title. LOAD GAME loads it (the list takes keys once its
		// cursor has moved) on map 17 at (106,32); after a walk there, CONTINUE from the title
		// comes back to it, and its warp five tiles left leads to the village's arrival (17,11).
		Play play = new Play();
		play.Run(NewGame() + "hold RightArrow 5; wait 30");
		byte[] rec = play.Record(4);
		SetHensu(rec, 20, 250);
		File.WriteAllBytes(Path.Combine(play.Save, "savedata4"), rec);
		string shown = play.Run(Continue("ja") + "hold RightArrow 53; wait 5; hold UpArrow 9; wait 5; press UpArrow; wait 3; "
			+ "press Return; wait 40; press Return; wait 30; press Return; wait 30; press Return; wait 30; press Return; "
			+ "until クリアデータをセーブすると 3000; print; wait 700; press Return; wait 60; press Return; until セーブをする 300; wait 30; "
			+ "press Return; wait 10; press RightArrow; wait 5; press Return; until セーブしました 100; print; "
			+ "press Return; wait 60; press Escape; wait 30; press RightArrow; wait 5; press Return; until ＮＥＷ 600; "
			+ "click 800 439; wait 5; click 800 439; wait 40; press RightArrow; wait 30; press LeftArrow; wait 30; "
			+ "press Return; wait 30; press RightArrow; wait 5; press Return; wait 150; print; " + Walk("UpArrow", 2) + "print; "
			+ "press Escape; wait 30; press RightArrow; wait 5; press Return; " + Continue("ja", "print; ")
			+ Walk("DownArrow", 2) + Walk("LeftArrow", 5) + "wait 100; print");
		Assert.Matches(@"== frame \d+  phase 44 ", shown);		// the clear-data notice
		Assert.Contains("◆", shown);
		Assert.Equal(1, play.Record(0)[19]);		// the system record marks the game cleared
		Assert.True(File.Exists(Path.Combine(play.Save, "savedata1")));
		var f = Frames(shown).TakeLast(4).ToArray();
		Assert.Equal((13, 17, 6360, 1920), f[0]);
		Assert.True(f[1].map == 17 && f[1].x == 6360 && f[1].y < 1920);	// the leader walks there
		Assert.Equal(f[1], f[2]);		// and CONTINUE from the title goes back there
		Assert.Equal((13, 1, 1020, 660), f[3]);
	}
}
