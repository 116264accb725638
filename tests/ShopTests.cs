using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

// The town services, played from a quick save in the village (map 1) made in front of the arena
// desk at tile (11,3). The village's shopkeeper stands at (7,3), the name changer at (15,3); the
// field (map 2), through the warp at (18,11), has the monster lure's keeper. A tile is 60 px;
// holding a direction key for 4n + 1 frames walks n tiles (the first frame only turns).
// The shop's list has two items a row, each with a + button (the first touch on another line
// only moves the cursor there); its buy or sell button and the question's yes are touched.
public class ShopTests
{
	// A quick save made one step after arriving in front of the arena desk, and the system record
	// beside it; made once for all the tests.
	static readonly Lazy<(byte[] sys, byte[] quick)> VillageSave = SavesAfter(NewGame() + Walk("RightArrow", 8) + Walk("UpArrow", 2) + "wait 30");

	// Faces up and presses the action key, then runs until the text shows.
	static string TalkUp(string text) { return "hold UpArrow 1; wait 5; press Return; until " + text + " 200; wait 20; "; }

	static void SetGold(byte[] rec, int gold) { SetHensu(rec, 308, gold & 0xffff); SetHensu(rec, 309, gold >> 16); }

	/// <summary>A play whose quick save is the village save, changed by edit.</summary>
	static Play Prepared(Action<byte[]> edit = null)
	{
		byte[] rec = (byte[])VillageSave.Value.quick.Clone();
		edit?.Invoke(rec);
		return FromSaves(VillageSave.Value.sys, rec);
	}

	// Walks to the shopkeeper and opens the list of the answer (0 buy, 1 sell).
	static string OpenShop(string lang, int answer)
	{
		bool ja = lang == "ja";
		string ask = ja ? "なににいたしましょう？" : "What would you like?";
		string leave = ja ? "やめる" : "Leave";
		string list = ja ? (answer == 0 ? "お買い求めですか？" : "お売りいただけますか？") : (answer == 0 ? "What will you buy?" : "What will you sell?");
		return Continue(lang) + Walk("LeftArrow", 4) + TalkUp(ask) + "press Return; until " + leave + " 100; wait 5; "
			+ (answer == 1 ? "press DownArrow; wait 5; " : "") + "press Return; until " + list + " 100; wait 5; press Return; until "
			+ (ja ? "所持金" : "Gold:") + " 100; wait 5; ";
	}

	[Theory]
	[InlineData("ja", "所持金 ９０Ｇ", "[毒消草 ３５０]Ｇ", "合計金額 ７０Ｇ", "購入しますか？", "購入しました。", "所持金 ２０Ｇ", "所持数 １ ０")]
	[InlineData("en", "Gold: ９０", "[Antidote herb ３５０]G", "Total: ７０", "Buy?", "Made the purchase!", "Gold: ２０", "Stock: １ ０")]
	public void BuyingTwoItemsTakesTheirPriceAndAnItemBeyondTheGoldIsRefused(string lang, string gold, string greyed, string total,
		string ask, string bought, string left, string held)
	{
		// With 90 gold: a herb (20) and a holy water (50) go into the cart; the antidote herb
		// (350) is greyed, and its + leaves it out. Each line shows the count held, then the count
		// in the cart.
		Play play = Prepared(rec => SetGold(rec, 90));
		string shown = play.Run(OpenShop(lang, 0) + "print; click 409 294; wait 5; click 860 294; wait 5; click 860 294; wait 5; "
			+ "click 409 410; wait 5; click 409 410; wait 5; print; click 107 592; wait 10; print; click 656 363; wait 20; print", lang);
		string[] s = Screens(shown);
		Assert.Contains(gold, s[0]);
		Assert.Contains(greyed, s[1]);
		Assert.Contains(total, s[1]);
		Assert.Contains(ask, s[2]);
		Assert.Contains(bought, s[3]);
		Assert.Contains(left, s[3]);
		// the herb and the holy water: one each in the bag, none in the cart
		Assert.Equal(2, Regex.Matches(s[3], Regex.Escape(held)).Count);
		Assert.All(Frames(shown), f => Assert.Equal((13, 1), (f.phase, f.map)));
	}

	[Theory]
	[InlineData("ja", "薬草 １０Ｇ", "合計金額 １０Ｇ", "はい", "売却しました。", "所持金 ３０１０Ｇ")]
	[InlineData("en", "Herb １０G", "Total: １０", "Yes", "Made the sale!", "Gold: ３０１０")]
	public void SellingAnItemGivesHalfItsPrice(string lang, string line, string total, string yes, string sold, string gold)
	{
		// The hero holds one herb (scr_flg[660]); the shop buys it back at half its price.
		Play play = Prepared(rec => rec[660] = 1);
		string shown = play.Run(OpenShop(lang, 1) + "print; click 409 294; wait 5; click 107 592; wait 10; print; click 656 363; wait 20; print", lang);
		string[] s = Screens(shown);
		Assert.Contains(line, s[0]);
		Assert.Contains(total, s[1]);
		Assert.Contains(yes, s[1]);				// the question (its lines overlap the list's in the printout)
		Assert.Contains(sold, s[2]);
		Assert.Contains(gold, s[2]);
		Assert.DoesNotContain(line, s[2]);		// none left to sell
	}

	[Theory]
	[InlineData("ja", "ここは闘技場です。", "試合をしますか？", "ランクを選んで下さいね～。", "参加費 １００Ｇ", "いいえ はい", "がんばってくださいね！", "防御",
		"魔物チームＣ、試合開始です！", "おつかれさまでした。", "優勝です！", "おまけの薬草もどうぞ。")]
	[InlineData("en", "This is the arena.", "Will you enter a cup?", "Which will it be for you today?", "Fee: １００ gold", "No Yes", "Good luck!", "Guard",
		"Your match with Team C begins!", "Well fought.", "You won the cup!", "And a Herb, your level bonus.")]
	public void TheArenaTakesTheFeeForACupAndItsThreeFightsWinThePrize(string lang, string desk, string join, string cups, string fee, string ask,
		string entered, string panel, string final, string fought, string won, string bonus)
	{
		// The desk asks whether to take part (yes, the upper answer) and opens the cup choice;
		// the first cup's first course costs 100 gold. Yes to the fee is the right-hand answer.
		Play play = Prepared();
		string toTheCups = TalkUp(desk) + "press Return; until " + join + " 100; wait 20; press Return; wait 20; press Return; until " + cups + " 100; wait 10; ";
		string shown = play.Run(Continue(lang) + toTheCups + "print; "
			+ "press Return; wait 20; print; press Return; wait 20; print; press RightArrow; wait 10; press Return; until " + entered + " 100; print; "
			+ "wait 30; press Return; wait 30; press Return; wait 30; press Return; wait 30; " + Walk("DownArrow", 1) + "wait 20; print", lang);
		string[] s = Screens(shown);
		var f = Frames(shown);
		Assert.Contains(cups, s[0]);
		Assert.Contains(fee, s[1]);
		Assert.Contains(ask, s[2]);				// the question's answers (its text overlaps the prize line in the printout)
		Assert.Contains(entered, s[3]);
		// The step after it leaves a quick save: the fee paid, the entry marked (scr_flg[142]).
		Assert.Equal((13, 1, 660, 300), f[4]);
		byte[] rec = play.Record(4);
		Assert.Equal(2900, Gold(rec));
		Assert.Equal(1, rec[142]);
		// From that save, each talk starts the next of the three rounds; auto battle, turned on in
		// the first (its button's touch), wins it, and the desk's two pages follow (after the
		// touch, the first key only brings the key cursor back), the prize's after the third. Then,
		// in the same visit, the next course (Normal, the prize 2 coins and a holy water). The step
		// after them saves.
		Func<string, string, string> fight = (auto, end) => "hold UpArrow 1; wait 5; press Return; until " + final.Substring(0, 4)
			+ " 100; wait 80; print; press Return; until " + (lang == "ja" ? "ＨＰ" : "HP") + " 400; wait 100; print; " + auto
			+ "until " + end + " 1500; wait 60; print; press Return; wait 10; press Return; wait 60; press Return; wait 30; ";
		shown = play.Run(Continue(lang) + Walk("UpArrow", 1) + fight("click 40 400; ", fought) + fight("", fought) + fight("", won)
			+ "wait 30; print; press Return; wait 30; " + toTheCups + "press Return; wait 20; press RightArrow; wait 10; press Return; wait 20; "
			+ "press RightArrow; wait 10; press Return; until " + entered + " 100; wait 30; press Return; wait 30; press Return; wait 30; press Return; wait 30; "
			+ fight("", fought) + fight("", fought) + fight("", won) + "wait 90; press Return; wait 30; " + Walk("DownArrow", 1) + "wait 20", lang);
		s = Screens(shown);
		Assert.Equal(34, Frames(shown)[1].phase);	// the match
		Assert.Contains(panel, s[1]);
		Assert.Contains(final, s[6]);
		Assert.Contains(won, s[8]);
		Assert.Contains(bonus, s[9]);
		// 1 + 2 arena coins (scr_hensu[255]), the bonus herb and holy water, both wins kept
		// (scr_flg[120], 121, each opens the next course) and the cup over.
		rec = play.Record(4);
		Assert.Equal((3, 1, 1, 1, 1, 0), (Hensu(rec, 255), (int)rec[660], (int)rec[661], (int)rec[120], (int)rec[121], (int)rec[142]));
	}

	static string Keys(string key, int times) { return string.Concat(Enumerable.Repeat("press " + key + "; wait 5; ", times)); }

	[Theory]
	[InlineData("ja", "名前を変えますか？", "かな", "よろしく、かいさん！")]
	[InlineData("en", "new name?", "ABC", "Nice to meet you, MAX!")]
	public void NameEntryRenamesTheHeroAndTheMessageNamesHim(string lang, string ask, string keypad, string greeting)
	{
		// The keypad: five rows of a left key (modes, delete), three character keys and a right
		// key (kana modes in Japanese; OK on row 3); pressing a character key again at once gives
		// its next character. The cursor starts on OK. Japanese starts in hiragana, English in
		// capitals.
		string type = lang == "ja"
			// delete the three characters of the name; か (row 0), then あ twice: い
			? Keys("LeftArrow", 4) + Keys("Return", 3) + Keys("UpArrow", 3) + Keys("RightArrow", 2) + "press Return; wait 50; "
				+ Keys("LeftArrow", 1) + Keys("Return", 2) + "wait 50; " + Keys("DownArrow", 3) + Keys("LeftArrow", 2)
			// the same; MNO once (row 1), ABC once (row 0), WXYZ twice (row 2)
			: Keys("LeftArrow", 4) + Keys("Return", 3) + Keys("UpArrow", 2) + Keys("RightArrow", 2) + "press Return; wait 50; "
				+ Keys("UpArrow", 1) + Keys("LeftArrow", 1) + "press Return; wait 50; " + Keys("DownArrow", 2) + Keys("RightArrow", 1)
				+ Keys("Return", 2) + "wait 50; " + Keys("DownArrow", 1) + Keys("RightArrow", 2);
		Play play = Prepared();
		string shown = play.Run(Continue(lang) + Walk("RightArrow", 4) + TalkUp(ask) + "wait 20; press Return; until " + keypad + " 100; wait 10; print; "
			+ type + "print; press Return; wait 20; press Return; until " + greeting + " 200; print", lang);
		string[] s = Screens(shown);
		Assert.Contains("アレフ", s[0]);		// the name the new game gave (the save was made in Japanese)
		Assert.Contains(lang == "ja" ? "かい" : "MAX", s[1]);
		Assert.Contains(greeting, s[2]);
	}

	[Theory]
	[InlineData("ja", "しずかな野原", "すぐに戦闘開始！", "", "戦闘を開始しますか？", "防御")]
	[InlineData("en", "Quiet Field", "Fight!", "", "Start the battles?", "Guard")]
	[InlineData("ja", "しずかな野原", "すぐに戦闘開始！", "press LeftArrow; wait 20; ", "壺ボーナス敵を", "防御")]
	[InlineData("en", "Quiet Field", "Fight!", "press RightArrow; wait 20; ", "Summon the bonus blocks?", "Guard")]
	public void TheLureFromItsItemStartsItsFight(string lang, string field, string fight, string entry, string ask, string panel)
	{
		// With the lure (item 371, scr_flg[600 + 371 - 320]) in the bag, the field shows its
		// button at the top right. The lure's screen opens on "fight now", between the bonus jars
		// and blocks (10 gems each, of the first run's 1000); the first key after the touch only
		// brings the key cursor back.
		Play play = Prepared(rec => rec[651] = 1);
		string shown = play.Run(Continue(lang) + Walk("RightArrow", 7) + Walk("DownArrow", 7) + "until " + field + " 200; wait 60; "
			+ "click 900 160; until " + fight + " 100; wait 30; print; press Return; wait 20; " + entry + "press Return; wait 20; print; "
			+ "press RightArrow; wait 10; press Return; until " + panel + " 400; print", lang);
		string[] s = Screens(shown);
		var f = Frames(shown);
		Assert.Equal((83, 2), (f[0].phase, f[0].map));	// the lure
		Assert.Contains(fight, s[0]);
		Assert.Contains(ask, s[1]);
		Assert.Equal((34, 2), (f[2].phase, f[2].map));	// its fight
	}
}
