/*
 * Holds the battle data tables and the routines that wrap up a fight: resolving an escape, turning
 * the raw rewards into final experience, gold and skill points, storing dropped items and weapons,
 * and rolling the random slot parameters of a new weapon. The tables drive effect delays
 * (ran_efe_draw_tbl, ran_end_efe_draw_tbl), per-hit damage delays (ran_dam_draw_wait), enemy skill
 * lists (monster_skill_tbl) and the Japanese and English skill and monster names.
 * btl_pha_result_ini_set calls btl_eve_work_init first and btl_wep_get for each weapon drop, and
 * btl_wep_get rewrites the used flags in slot_param_mode_rnd_tbl on every call. All methods share
 * state through the GameLib instance, chiefly its scr_hensu and sys_save arrays, where the
 * character id of a battle area sits at 1050 plus the area index. The escape routine has two
 * branches, chosen by a flag bit on the lead queued character: one decides the outcome, the other
 * counts btlaniTime down to the next phase.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Item ids scanned by isItemBtlResult; it has to hold an array before that call, since reading
	/// Length of a null array throws.
	/// </summary>
	private int[] numItemBtlResult;



	/// <summary>
	/// モンスタースキルテーブル
	/// </summary>
	private short[][] monster_skill_tbl = {
		new short[] { 55,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,129,140,104,109,109,109,109,109,109,109,109,
			109,109,109,109,129,129,140,104,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109 },//ゴズバレオ戦
		new short[] { 37,37,37,37,37,37,109,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,40,40,38,38,109,39,39,39,37,
			109,109,109,109,40,40,38,38,109,39,39,39,109,109,109,109,109,37,109,109,109,109,109,  },//ゴズバレオ拡散さん１戦７用
		new short[] { 40,109,39,40,109,39,109,109,109,109,109,109,109,109,109,109,40,109,
			40,109,40,40,109,39,39,39,40,40,40,109,109,109,109,38,109,109,38,109,
			109,109,109,39,40,109,39,40,109,40,109,38,109,109,109,109,109,109,109,37,109,109,109,  },//ゴズバレオ拡散さん２戦７用
		new short[] { 37,109,109,109,109,109,109,109,109,109,109,109,109,109,109,37,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,37,38,109,109,109,
			109,109,109,109,40,109,39,109,109,39,39,39,109,109,109,109,109,109,109,109,109,109,109,  },//盗まれた盗賊
		new short[] { 37,109,109,109,109,109,109,109,109,109,109,109,109,109,109,37,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,37,38,109,109,109,
			109,109,109,109,40,109,39,109,109,39,39,39,109,109,109,109,109,109,109,109,109,109,109,  },//女神像が手伝う
		new short[] { 40,40,40,40,39,40,39,39,40,39,40,40,109,39,39,40,39,39,
			40,40,40,40,40,39,39,40,40,40,39,39,40,40,27,38,109,40,40,39,39,
			109,39,40,38,38,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//盗賊Bの手下
		new short[] { 39,40,40,109,39,40,109,40,40,109,109,109,40,109,39,40,109,109,40,109,39,39,40,
			40,109,109,40,40,109,40,40,109,109,109,109,109,109,41,109,109,109,40,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//盗賊Bの手下と仲間
		new short[] { 40,40,40,40,40,40,109,109,109,109,40,40,40,40,109,40,109,109,
			109,40,109,40,40,109,109,109,109,40,40,40,40,40,40,39,109,109,39,39,
			109,109,109,40,40,40,40,40,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//盗賊Bの手下と仲間その２
		new short[] { 40,109,40,109,40,40,109,39,40,39,40,40,109,40,109,40,40,40,
			40,40,109,40,40,109,109,109,109,40,109,40,109,39,109,41,109,109,39,39,
			109,109,109,109,40,109,109,40,40,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//盗賊Bの手下と仲間その３
		new short[] { 40,109,40,40,40,40,109,40,40,39,109,109,40,109,109,109,40,109,
			40,109,40,40,109,109,109,109,109,40,40,40,40,40,40,34,109,109,109,109,
			109,109,109,40,40,40,40,40,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//盗賊Bの手下と仲間その４
		new short[] { 40,109,40,40,39,40,109,40,40,39,40,40,40,40,40,40,40,40,
			40,40,40,40,40,40,40,40,40,40,40,40,40,40,40,39,109,40,40,40,
			109,109,109,40,40,40,40,40,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//盗賊Bの手下と仲間その５
		new short[] { 109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,34,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//デビルマサ
		new short[] { 91,91,92,92,91,91,109,109,109,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,43,100,100,100,94,94,59,59,47,109,
			109,109,109,109,100,100,94,94,59,59,47,109,109,109,109,109,109,109,109,109,109,109,109,  },//魔法瓶
		new short[] { 109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,90,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//毒シャボン
		new short[] { 109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,
			109,109,109,109,109,109,109,109,109,109,109,109,109,109,156,156,109,109,109,109,
			109,91,109,109,109,109,109,91,109,109,109,109,109,109,109,109,109,109,109,109,109,109,109,  },//オリビエ
		new short[] { 64,65,66,55,57,56,53,54,67,51,52,68,109,109,109,109,109,
			50,50,50,50,50,50,109,109,109,109,109,109,109,109,109,109,50,50,109,109,
			109,109,109,50,50,109,109,109,109,109,50,50,50,109,109,109,109,109,109,109,109,109,109,109,109,109 },//JYUMONMETSU用
		new short[] { 64,65,66,55,57,56,53,54,67,51,52,68,94,94,94,94,94,
			50,50,50,50,50,50,109,109,109,109,109,109,109,94,94,94,50,50,109,109,
			109,109,109,50,50,109,109,109,109,109,50,50,50,109,109,109,94,94,94,66,66,94,109,109,109,109,109 },//JYUMONMETSU用耐性付増加版
	};

	/// <summary>
	/// ランダムエフェクト描画テーブル
	/// </summary>
	private short[][] ran_efe_draw_tbl = {
		new short[] { 0,1,5,1 },
		new short[] { 1,3,5,1 },
		new short[] { 2,6,5,1 },
		new short[] { 3,7,5,1 },
		new short[] { 4,9,5,1 },
		new short[] { 4,10,20,1 },
		new short[] { 4,11,20,1 },
		new short[] { 5,13,5,1 },
		new short[] { 6,14,3,1 },
		new short[] { 7,18,5,1 },
		new short[] { 7,19,5,1 },
		new short[] { 8,20,5,2 },
		new short[] { 9,21,5,1 },
		new short[] { 10,22,5,1 },
		new short[] { 11,23,5,1 },
		new short[] { 12,24,5,1 },
		new short[] { 13,27,20,1 },
		new short[] { 14,28,5,1 },
		new short[] { 15,30,5,1 },
		new short[] { 16,31,5,1 },
		new short[] { 17,32,5,1 },
		new short[] { 18,33,5,1 },
		new short[] { 19,34,5,1 },
		new short[] { 20,35,5,1 },
		new short[] { 21,36,17,1 },
		new short[] { 22,37,20,1 },
		new short[] { 23,38,20,1 },
		new short[] { 24,39,5,1 },
		new short[] { 25,40,5,1 },
		new short[] { 26,41,20,1 },
		new short[] { 27,42,20,1 },
		new short[] { 28,43,15,1 },
		new short[] { 29,38,5,1 },//回復パネル+
		new short[] { 30,45,5,1 },
		new short[] { 31,23,5,1 },
		new short[] { 32,76,5,1 },
		new short[] { 33,77,5,1 },
		new short[] { 34,44,26,1 },
		new short[] { 35,50,20,2 },
		new short[] { 36,79,5,1 },
		new short[] { 37,23,5,1 },
		new short[] { 38,68,7,1 },
		new short[] { 39,23,5,1 },
		new short[] { 40,23,5,1 },
		new short[] { 41,397,5,1 },
		new short[] { 42,205,5,1 },
		new short[] { 43,86,5,1 },
		new short[] { 44,87,5,1 },
		new short[] { 45,88,5,1 },
		new short[] { 46,89,5,1 },
		new short[] { 47,40,15,1 },
		new short[] { 48,95,6,1 },
		new short[] { 49,194,15,1 },
		new short[] { 50,142,5,1 },
		new short[] { 51,77,5,1 },
		new short[] { 52,373,5,1 }
	};
	/// <summary>
	/// ランダムエフェクト消去描画テーブル
	/// </summary>
	private short[][] ran_end_efe_draw_tbl = {
		new short[] { 12,25,1,2 },
		new short[] { 13,26,0,2 },
		new short[] { 14,29,0,2 },
		new short[] { 18,33,1,1 },
		new short[] { 24,39,1,1 },
		new short[] { 25,39,1,2 },
		new short[] { 26,39,1,1 },
		new short[] { 31,23,0,2 },
		new short[] { 32,23,0,2 },
		new short[] { 37,23,0,2 },
		new short[] { 40,23,0,2 },
		new short[] { 45,39,0,2 },
		new short[] { 49,43,0,2 }
	};


	/// <summary>
	/// ダメージ出現ウエイトテーブル
	/// </summary>
	private short[][] ran_dam_draw_wait = {
		new short[] { 0,8,8,8,8,8,8,-1,1,6 },
		new short[] { 1,11,11,11,11,11,8,-1,1,5 },
		new short[] { 2,7,7,7,7,7,7,-1,0,5 },
		new short[] { 3,6,6,6,6,6,6,-1,0,6 },
		new short[] { 4,5,5,5,5,5,5,-1,0,6 },
		new short[] { 5,7,7,7,7,7,7,-1,0,5 },
		new short[] { 6,7,7,7,7,-1,0,8 },
		new short[] { 7,7,7,7,7,7,1,-1,0,7 },
		new short[] { 8,6,6,6,6,6,6,-1,0,7 },
		new short[] { 9,9,9,9,9,9,9,-1,1,5 },
		new short[] { 10,7,7,7,7,7,7,-1,1,7 },
		new short[] { 11,8,8,8,8,8,8,-1,1,3 },
		new short[] { 12,2,4,6,8,10,12,-1,2,6 },
		new short[] { 13,7,7,7,7,7,7,-1,1,7 },
		new short[] { 14,7,7,7,7,7,7,-1,1,4 },
		new short[] { 15,7,7,7,7,7,7,-1,1,7 },
		new short[] { 16,7,7,7,7,7,7,-1,1,7 },
		new short[] { 17,7,7,7,7,7,7,-1,1,7 },
		new short[] { 18,7,7,7,7,7,7,-1,1,7 },
		new short[] { 19,7,7,7,7,7,7,-1,0,8 },
		new short[] { 20,7,7,7,7,7,7,-1,1,7 },
		new short[] { 21,7,7,7,7,7,7,-1,-1,26,40,43,45,56,58 },
		new short[] { 22,7,7,7,7,7,7,-1,1,5 },
		new short[] { 23,7,7,7,7,7,7,-1,1,5 },
		new short[] { 24,7,7,7,7,7,7,-1,1,6 },
		new short[] { 25,7,7,7,7,7,7,-1,1,7 },
		new short[] { 26,7,7,7,7,7,7,-1,-1,10,17,19,21,22,36,39,45,1,1,4,6,8,9,11,25,28,32,35,51 },
		new short[] { 27,7,7,7,7,7,7,-1,1,8 },
		new short[] { 28,7,7,7,7,7,7,-1,-1,6,10,13,20,22,26,-1,1,4,6,8,11,13 },
		new short[] { 29,7,7,7,7,7,7,-1,1,9 },
		new short[] { 30,7,7,7,7,7,7,-1,0,8 },
		new short[] { 31,7,7,7,7,7,7 },
		new short[] { 32,7,7,7,7,7,7,-1,1,5 },
		new short[] { 33,7,7,7,7,7,7,-1,1,7 },
		new short[] { 34,7,7,7,7,7,7,-1,2,7 },
		new short[] { 35,7,7,7,7,7,7,-1,1,11 },
		new short[] { 36,7,7,7,7,7,7,-1,1,7 },
		new short[] { 37,7,7,7,7,7,7,-1,-1,26,29,32,34,41,43,-1,1,8,11,14,16,26 },
		new short[] { 38,7,7,7,7,7,7,-1,2,4 },
		new short[] { 39,7,7,7,7,7,7,-1,0,9 },
		new short[] { 40,7,7,7,7,7,7,-1,0,10 },
		new short[] { 41,7,7,7,7,7,7,-1,1,8 },
		new short[] { 42,7,7,7,7,7,7,-1,4,3 },
		new short[] { 43,7,7,7,7,7,7,-1,1,9 },
		new short[] { 44,7,7,7,7,7,7,-1,1,7 },
		new short[] { 45,7,7,7,7,7,7,-1,1,11 },
		new short[] { 46,7,7,7,7,7,7,-1,0,9 },
		new short[] { 47,7,7,7,7,7,7,-1,2,6 },
		new short[] { 48,7,7,7,7,7,7,-1,1,7 },
		new short[] { 49,7,7,7,7,7,7,-1,1,5 },
		new short[] { 50,7,7,7,7,7,7 },
		new short[] { 51,7,7,7,7,7,7,-1,0,6 },
		new short[] { 52,7,7,7,7,7,7,-1,0,1 }
	};

	/// <summary>
	/// Percent chances walked in order by btl_wep_get: the index of the first entry whose value is
	/// above a roll of srnd % 100 becomes the starting number of rolled slots. With 100 first, any
	/// roll from 0 to 99 stops at index 0, so the count is then set by the rarity.
	/// </summary>
	private int[] slot_rnd_tbl = { 100, 50, 25 };
	/// <summary>
	/// Pairs of (threshold, used flag), ended by the pair (-1, the roll's range). btl_wep_get writes
	/// the used flags, so the table changes at run time.
	/// </summary>
	private int[] slot_param_mode_rnd_tbl = { 14, 0, 20, 0, 24, 0, 11, 0, 15, 0, 16, 0, 20, 0, 23, 0, 28, 0, 29, 0, -1, 44 };
	/// <summary>
	/// Enemy numbers for which non_jaaku_mon_chk returns 1 when matched against btl_emy_no.
	/// </summary>
	private int[] non_jaaku_mon_tbl = { 5, 113, 46 };

	/// <summary>
	/// Number of counted battles after which btl_pha_result_ini_set resets the counter in
	/// sys_save[KEY_DIR_ANA_ALL3], calls kakin_dat_add and lists item 362 as a drop.
	/// </summary>
	public static readonly int GET_KAKIN_PT_BTL_NUM = 200;
	/// <summary>
	/// Amount passed to kakin_dat_add each time that counter reaches GET_KAKIN_PT_BTL_NUM.
	/// </summary>
	public static readonly int ADD_KAKIN_PT_BTL = 3;


	/// <summary>
	/// Japanese skill names; when japan is set, monster_skill_tbl_set uses this array's Length as
	/// the limit for enemy skill ids and replaces any id at or above it with 165.
	/// </summary>
	private static readonly string[] skill_name_tbl		= { "攻撃","短剣","双剣","長剣","曲剣","大剣","杖","斧","槍","棍","刀","爪",
		"歌","回避","無し","息撃","魔法", "炎系","氷系","風系","地系",  "癒","毒","援","妨","封","操","守", "核",
		"防Ｄ","防Ｉ","防Ｅ","癒Ｒ", "溜","連","乱撃","全撃","払撃","刺撃",	"睡","眠","怯","朦","幻","暗","獣",
		"痺","呪","盲","分","石","死","速","重","逃","忘","狂","止Ｒ","防Ａ","防Ｇ","防Ｍ","防Ｔ","防Ｓ",
		"反","カ","魔","射","投擲","道具","指揮","命燃",
		"００","０１","０２","０３","０４","０５","０６","０７","０８","０９","１０","１１","１２",
		"１３","１４","１５","１６","１７","１８","１９","２０","２１","２２","２３","２４","２５","２６",
		"２７","２８","２９","３０","３１","３２","３３","３４","３５","３６","３７","３８","３９","４０",
		"４１","４２","４３","４４","４５","４６","４７","４８","４９","５０","５１","５２","５３","５４",
		"５５","５６","５７","５８","５９","６０","６１","６２","６３","６４","６５","６６","６７","６８",
		"６９","７０","７１","７２","７３","７４","７５","７６","７７","７８","７９","８０","８１","８２",
		"８３","８４","８５","８６","８７","８８","８９","９０","９１","９２","９３","９４","９５","９６",
		"９７","９８","９９","小","中","大","極","煩","僧","示","優","断","止","降","罪","超","吹","消","転",
		"低","変","奪","促","妄Ｍ","妄Ｃ","反射","制限","放","奇襲" };

	/// <summary>
	/// English skill names; when japan is not set, this array's Length is the skill id limit in
	/// monster_skill_tbl_set instead.
	/// </summary>
	private static readonly string[] e_skill_name_tbl		= { "Attack","Short sword","Dual blades","Long Sword","Katana","Greatsword",
		"Staff","Axe","Spear","Stick","Jutte","Claw",	"Whistle","Flee","None","BreathAttack","MAGIC", "Fire attribute","Ice attribute",
		"Wind attribute","Earth attribute","Healing",	"Poison","Support","Disable","Sealing","Manipulation","Protect","Nuclear",
		"DamageReduct","Effect resist","Status resist","HealReduct", "Charge","Chain","Multi attack","Splash attack","Multi strike","Multi pierce",
		"Sleep","Sleep prevent","Faint","Impair vision","Illusion","Hide","Banish", "Numb", "Curse","Blind","Separation","Petrify",
		"Instant death","Accelerate","Slow","Run","Forget","Rage","Rage immunity","PhysicalDamageReduct","MagicDamageReduct","RangedDamageReduct","TrapDamageReduct","SpecialDamageReduct",
		"Counter","Power boost","Magic boost","Ranged boost","Throw","Item boost","Lead","Summon",
		"Skill 00","Skill 01","Skill 02","Skill 03","Skill 04","Skill 05","Skill 06","Skill 07","Skill 08","Skill 09","Skill 10",
		"Skill 11","Skill 12","Skill 13","Skill 14","Skill 15","Skill 16","Skill 17","Skill 18","Skill 19","Skill 20","Skill 21",
		"Skill 22","Skill 23","Skill 24","Skill 25","Skill 26","Skill 27","Skill 28","Skill 29","Skill 30","Skill 31","Skill 32",
		"Skill 33","Skill 34","Skill 35","Skill 36","Skill 37","Skill 38","Skill 39","Skill 40","Skill 41","Skill 42","Skill 43",
		"Skill 44","Skill 45","Skill 46","Skill 47","Skill 48","Skill 49","Skill 50","Skill 51","Skill 52","Skill 53","Skill 54",
		"Skill 55","Skill 56","Skill 57","Skill 58","Skill 59","Skill 60","Skill 61","Skill 62","Skill 63","Skill 64","Skill 65",
		"Skill 66","Skill 67","Skill 68","Skill 69","Skill 70","Skill 71","Skill 72","Skill 73","Skill 74","Skill 75","Skill 76",
		"Skill 77","Skill 78","Skill 79","Skill 80","Skill 81","Skill 82","Skill 83","Skill 84","Skill 85","Skill 86",
		"Skill 87","Skill 88","Skill 89","Skill 90","Skill 91","Skill 92","Skill 93","Skill 94","Skill 95","Skill 96",
		"Skill 97","Skill 98","Skill 99","Minor","Moderate","Major","Ultra","Trouble","Slay","Fiendish","Smash","Cleave",
		"Brutal","Awful","Onslaught","Bane","Seethe","Blast","Reduce","Imbalance","Withdraw","Onward!","Disrupt","Absorb",
		"Blunt","Mimic","Anti-ranged" };

	/// <summary>
	/// Japanese monster names indexed by the group type passed to one_btl_mon_name_get; English
	/// names come from e_monster_name_tbl, so both need an entry for every type in use.
	/// </summary>
	private static readonly string[] monster_name_tbl	= { "コセドラゴン","ダイケイドラゴン","ドラクー","ドラキィ",
		"ポイズン","ゾダムシ","ムシング","ムコバルナ",
		"タケビガエル","ジャスター","プチプチ","ヤギール","プリヤ","プリイア",
		"スライム","レッドスライム","ボストロール","てんし","ミミック","アーチャー",
		"アンデッドナイト","黒薔薇の兵士さん","メタルマール","メタルブロック","スノーマン",
		"ギャロゲ","ギャロン","サイドブル","さそりあーむ","ロックゴーレム","キラーマシン0",
		"さまようよろい","ロックキマイラ","ガイコツ剣士","赤騎士","青騎士","黒騎士",
		"ＮＰＣ","くらやみの魔女","深海の忌物","泥の王者","狂笑の神","魔神ババン",
		"人造人間X","歴戦の戦士","死の教団ボス","アレフガルド大魔王","ガドノート",
		"アイティ","エスタード","イースト","メデュ","エターナ","アレフルーダ","盗賊B0号",
		"キメラウィング","バトル","アリエス","死神となったもの","ゴズ＝バレオ","ゴズ＝バレオ英雄色に染める","黒狼SP",
		"黒狼β","黒狼γ","女侍SP","戦士SP","神官SP","子供SP","ピサロとロザリー",
		"321CBM","ベストロール","しろまろ","エリミネーター","オリビエ","ドリュアス",
		"ギガス","ギガメックス",
		"呪訴滅Δ","呪訴滅Σ","呪訴滅Ω","ジェロニモ","はぐれメタル","ロバート",
		"ギガタイマー","ミレーネ","恐怖の記憶","怨霊の　好物",
		"ランゴーク","カイムク","ポルテア","スノーホランド","サンマドリ","ファーレイ","ファーレイン","サーマル",
		"セブンス","クィルース","ヤプール","ゴルサン","ドルー","ノワール","営業部帝国隊００１",
		"營業部帝國隊００２","營業部帝国隊００３","エル＝マスカラスＡ","エル＝マスカラスＢ","メサイアカリバー",
		"ゴールデンゴレム","女神像","オーガロス","ガルザーオボス","まんてこ","ヘビロソキラー","೨Գ୭یधव୦ѧ","ຑಐ୭०نѧ୦ض","" };


	/// <summary>
	/// エスケープ設定.
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="mode">Mode.</param>
	private void btl_escape_set(GameLib app, int mode) {
		int btl_chr_idx;
		// When the lead queued character lacks the KEY_DIR_10 bit, the escape is resolved here;
		// otherwise the else branch only counts btlaniTime down and fades the party.
		if( ( app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & KEY_DIR_10 ) == 0 ) {
			// An escape succeeds when btl_esc_flg is set or mode is nonzero; a nonzero mode also
			// skips the walk-off and the message. Zeroing the exp, gold, item count and bonuses
			// here means a fled battle hands out no rewards.
			if(app.btl_esc_flg || mode != 0) {
				app.btl_mst_max = 0;

				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				app.btl_mayose_emy_cnt = 0;
				app.mayose_btl_num = 0;
				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;

				for( btl_chr_idx = 0 ; btl_chr_idx < app.btl_chr_max ; btl_chr_idx++ ) {
					// Every queued combatant loses all btl_chr_flg bits, while btl_chr_flg2 keeps
					// only the bits set in the mask.
					app.btl_chr_flg[(int)app.btl_act_que_tbl[btl_chr_idx]] = 0;
					app.btl_chr_flg2[(int)app.btl_act_que_tbl[btl_chr_idx]] &= unchecked((int)0x8D400404);

					// Only area positions below btl_ply_max are players, so only they walk off.
					if( btl_chr_idx < app.btl_ply_max ) {
						int i = app.scr_hensu[1050 + app.btl_chr_area[btl_chr_idx]];
						// A walk-off needs a living character, a scene object for its id and mode
						// 0; the target is that object's position shifted 5 units along x.
						if( btl_chr_hp_get( app, btl_chr_idx ) > 0 ) {
							if( GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[btl_chr_idx]]] != null && mode == 0 ) {
								Vector3 vec;
								vec = GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[btl_chr_idx]]].transform.position;
								vec.x += 5.0f;

								// When btl_vector_flg_chk returns 0, the character is marked as
								// facing the other way and its x scale is negated, so the model
								// turns before it moves.
								if( btl_vector_flg_chk( app, btl_chr_idx ) == 0 ) {
									app.btl_chr_vector[btl_chr_idx] = 1;
									M_postScale( app.scr_hensu[1050 + app.btl_chr_area[btl_chr_idx]],
										app.btl_chr_scale[btl_chr_idx, 0]*-1, app.btl_chr_scale[btl_chr_idx, 1], app.btl_chr_scale[btl_chr_idx, 2] );
								}

								// Requests the move to the shifted point, with 20.0f and KEY_DIR_6
								// as the remaining settings.
								btl_chr_trans_req_set(app, btl_chr_idx, vec, 20.0f, KEY_DIR_6, 0);
							}
						}
					}
				}
				// Bit 8 on the lead records success; the timer setup below and the fade in the
				// countdown branch both test it.
				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 0x00000008;
				if( mode == 0 ) {
					string work;
					// The lead character's name heads the message, with party wording when more
					// than one player fights.
					if( japan ) {
						if( app.btl_ply_max != 1 ) {
							work = string.Format( "{0}たちは", get_chr_name(app,app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]) );
						} else {
							work = string.Format( "{0}は", get_chr_name(app,app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]) );
						}
						btl_msg_log_set( app, work, "逃げ出した", 60 );
					} else {
						if( app.btl_ply_max != 1 ) {
							work = string.Format( "{0} and party", get_chr_name(app,app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]) );
						} else {
							work = string.Format( "{0}", get_chr_name(app,app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]) );
						}
						btl_msg_log_set( app, work, " fled!", 60 );
					}
				}
				efe_all_reset(0,0);

				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;

				app.battle_flg = false;
			} else {
				// Failure path: KEY_DIR_2 on the lead marks the cut-off, which the countdown
				// branch later turns into phase 5.
				app.btlaniTime = 0;

				app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= KEY_DIR_2;

				if( japan ) {
					btl_msg_log_set( app, string.Empty, "まわりこまれた！", 60 );
				} else {
					btl_msg_log_set( app, string.Empty, "Cut off in escape!", 60 );
				}
			}

			// In mode 0 a successful escape waits KEY_DIR_SHARP ticks so the fade can play, while
			// a failed one waits one tick less than the current moji_time; other modes go straight
			// to phase KEY_DIR_2.
			if( mode == 0 ) {
				if( ( app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 8 ) != 0 ) {
					app.btlaniTime = KEY_DIR_SHARP;
				} else {
					app.btlaniTime = (sbyte)(app.moji_time - 1);
				}
			} else {
				app.btl_pha = KEY_DIR_2;
			}

			// moji_time is copied from btlaniTime so both counters start equal.
			app.moji_time = app.btlaniTime;
		} else {
			// Countdown branch: btlaniTime drops by one per call and, on reaching zero, is held at
			// 0 while the phase moves to KEY_DIR_2.
			app.btlaniTime--;
			if( app.btlaniTime <= 0 ) {
				app.btlaniTime = 0;

				app.btl_pha = KEY_DIR_2;

				// A failed escape goes to phase 5 instead, and the lead loses bits 0x10 and 0x4.
				if( ( app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & KEY_DIR_2 ) != 0 ) {
					app.btl_pha = 5;

					app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~(0x00000010);
					app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= ~(0x00000004);
				}
			}

			if( ( app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 8 ) != 0 && mode == 0 ) {
				// The colour ratio falls from 1 by 2/48 per elapsed tick, counted as KEY_DIR_SHARP
				// minus btlaniTime, and is clamped at 0: after 12 ticks it is 1 - 24/48 = 0.5 and
				// after 24 ticks it reaches 0.
				float ratio = 1.0f - ( 1.0f/48f*((KEY_DIR_SHARP-app.btlaniTime)*2) );
				if( ratio < 0 ) ratio = 0;

				// The same ratio is applied to each player's stored colour, so the whole party
				// fades together.
				for( btl_chr_idx = 0 ; btl_chr_idx < app.btl_ply_max ; btl_chr_idx++ ) {
					g3d_col_set_chr( app, app.btl_chr_area[btl_chr_idx],
						app.btl_chr_col[btl_chr_idx, 0],
						app.btl_chr_col[btl_chr_idx, 1], app.btl_chr_col[btl_chr_idx, 2], ratio, 0 );
				}
			}
		}
		return;
	}
	/// <summary>
	/// アイテム戦闘時の結果取得(指定アイテムリスト)
	/// </summary>
	/// <param name="inum">アイテムid</param>
	/// <returns>アイテム数</returns>
	private int getCountItemBtlResult(int inum, int flg = 1)
	{
		// Returns get_have_item_num for gameLibWork, the same result as getCountHaveItem for equal
		// arguments; flg defaults to 1.
		GameLib app = gameLibWork;
		int count = 0;
		count = get_have_item_num(app, inum, flg);
		return count;
	}
	/// <summary>
	/// アイテム戦闘時の結果が指定アイテムか判断
	/// </summary>
	/// <param name="inum">アイテムid</param>
	/// <returns>Yの場合:true</returns>
	private bool isItemBtlResult(int inum)
	{
		bool isRet = false;
		// Linear search that stops at the first match; an empty array gives false.
		for (int i = 0; i < numItemBtlResult.Length; i++) {
			if (numItemBtlResult[i] == inum) {
				isRet = true;
				break;
			}
		}
		return isRet;
	}

	/// <summary>
	/// アイテム数を取得
	/// </summary>
	private int getCountHaveItem(int inum, int flg = 1)
	{
		// Reads the count through gameLibWork rather than a passed GameLib, so that field has to
		// be set before the call.
		GameLib app = gameLibWork;
		int count = get_have_item_num(app, inum, flg);
		return count;
	}
	/// <summary>
	/// アイテム戦闘時の結果親
	/// </summary>
	private void btl_pha_result_ini_set(GameLib app)
	{
		int i;
		int j;
		int ii;
		int idx;
		// The rewards are copied into long locals so the multipliers below cannot overflow int;
		// each is capped at 9,999,999, skill points at 9,999, before being written back as int.
		long exp = app.btl_get_exp;
		long exp_bns = app.btl_get_exp_bonus;
		long gon = app.btl_get_gold;
		long gon_bns = app.btl_get_gold_bonus;
		long sp = app.btl_get_skill_point;
		long sp_bns = app.btl_get_skill_point_bonus;

		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;

		// Moves to the result phase and clears the battle event work before any reward is applied.
		app.btl_pha = KEY_DIR_5;
		btl_eve_work_init(app);

		//スゴロク用補正
		exp *= (app.get_exp_late + app.get_exp_late2 - 1);
		// The two rates combine as their sum minus one: rates 1 and 1 leave exp unchanged, 2 and 1
		// double it, and a sum of 1 zeroes it. Gold follows the same rule; skill points are not
		// scaled here.
		gon *= (app.get_gold_late + app.get_gold_late2 - 1);

		//デバッグ用補正
		exp *= (app.debExpFlg + 1);
		// Each debug value adds to a multiplier of one, so 0 leaves the amount unchanged and 2
		// triples it.
		sp *= (app.debSklExpFlg + 1);
		gon *= (app.debGldNum + 1);
		if (exp > 9999999) { exp = 9999999; };
		if (gon > 9999999) { gon = 9999999; };
		if (sp > 9999) { sp = 9999; };

		//ギルドの効果
		if (app.btl_gold_up_flg) { gon_bns += (gon / 2); }
		// The guild flags add half of the capped base to the bonus with integer division, so 101
		// gold adds 50.
		if (app.btl_sp_up_flg) { sp_bns += (sp / 2); }


		btl_hp_hensu_set(app);

		//α：適正度による特典v / 「回復魔法」
		long skillIncValue;
		// Each living player with equipment effect 133 gains skill experience: the effect value is
		// a repeat count, and bskill_exp_add runs that many times for every skill j whose bit j +
		// 1 is set in the character's bitfield at 602 plus its id times KEY_DIR_1.
		for (i = 0; i < app.btl_ply_max; i++) {
			if (app.btl_chr_hp[i] > 0){
				skillIncValue = soubi_kouka_chk(app, i, 133);
				if (skillIncValue != 0){
					for (j = 0; j < 101; ++j) {
						if (sint_bit_get(app, app.scr_hensu, 602 + app.scr_hensu[1050 + app.btl_chr_area[i]] * KEY_DIR_1, KEY_DIR_1, j + 1) != 0){
							for (ii = 0; ii < skillIncValue; (ii)++) {
								bskill_exp_add(app, i, j);
							}
						}
					}
				}
			}
		}
		if (exp > 9999999) { exp = 9999999; };
		if (gon > 9999999) { gon = 9999999; };
		if (exp_bns > 9999999 ) { exp_bns = 9999999; };
		if (sp_bns > 9999) { sp_bns = 9999; };
		if (gon_bns > 9999999) { gon_bns = 9999999; };

		//信仰心チップの効果適用
		skillIncValue = soubi_kouka_chk(app, -1, KEY_DIR_28);
		// These percentage effects, read with index -1, add base times value divided by 100 to
		// each bonus, so 2000 exp at 15 adds 300; the exp check skips a value of 0 while the skill
		// point and gold checks skip -1.
		if (skillIncValue != 0){
			exp_bns += (exp * skillIncValue / 100);
		}
		skillIncValue = soubi_kouka_chk(app, -1, KEY_DIR_30);
		if (skillIncValue != -1){
			sp_bns += (sp * skillIncValue / 100);
		}
		skillIncValue = soubi_kouka_chk(app, -1, KEY_DIR_29);
		if (skillIncValue != -1){
			gon_bns += (gon * skillIncValue / 100);
		}
		// otachidai_kouka_chk gives a second gold percentage on the same base.
		skillIncValue = otachidai_kouka_chk(app, 0);
		if (skillIncValue != -1){
			gon_bns += (gon * skillIncValue / 100);
		}

		if (exp > 9999999) { exp = 9999999; };
		if (gon > 9999999) { gon = 9999999; };
		if (exp_bns > 9999999) { exp_bns = 9999999; };
		if (sp_bns > 9999) { sp_bns = 9999; };
		if (gon_bns > 9999999) { gon_bns = 9999999; };

		//金の勇者と信心の勇者と徳の勇者の効果適用
		if (get_have_item_num(app, 363, 1) > 0) {
			// For each of items 363, 364 and 365, n held copies turn a bonus b into b times (1 +
			// n) plus base times n: exp 100 and bonus 50 with two copies give 150 + 200 = 350.
			exp_bns += exp_bns * get_have_item_num(app, 363, 1);
			exp_bns += exp * get_have_item_num(app, 363, 1);
		}
		if (get_have_item_num(app, 364, 1) > 0) {
			sp_bns += sp_bns * get_have_item_num(app, 364, 1);
			sp_bns += sp * get_have_item_num(app, 364, 1);
		}
		if (get_have_item_num(app, 365, 1) > 0) {
			gon_bns += gon_bns * get_have_item_num(app, 365, 1);
			gon_bns += gon * get_have_item_num(app, 365, 1);
		}
		// Final caps; every value stays inside int range, so the casts below keep them exactly.
		if (exp > 9999999) { exp = 9999999; };
		if (gon > 9999999) { gon = 9999999; };
		if (sp >= 9999) { sp = 9999; };
		if (exp_bns > 9999999) { exp_bns = 9999999; };
		if (gon_bns > 9999999) { gon_bns = 9999999; };
		if (sp_bns >= 9999) { sp_bns = 9999; };

		app.btl_get_exp = (int)exp;
		app.btl_get_exp_bonus = (int)exp_bns;
		app.btl_get_gold = (int)gon;
		app.btl_get_gold_bonus = (int)gon_bns;
		app.btl_get_skill_point = (int)sp;
		app.btl_get_skill_point_bonus = (int)sp_bns;

		// i counts how many of the divisors 20, 200, 2000 and 20000 go into exp at least once,
		// stopping at the first that does not, so i runs from 0 to 4.
		i = 0;
		idx = 10;
		for (; i < 4 ; i++) {
			if ((exp / (idx * 2)) == 0) {
				break;
			}
			idx = idx*10;
		}

		// loop_exp_point is 8*(i-1)*i + 6: exp 15 gives i = 0 and 6, exp 500 gives i = 2 and 22,
		// and i = 4 gives 102.
		app.loop_exp_point = (short)(8 * (i - 1) * i + 6);

		// Walks all six area slots; a character id of -1 marks an empty slot and is skipped.
		for (i = 0; i < 6;i++ ) {
			idx = app.scr_hensu[1050 + app.btl_chr_area[i]];
			if (idx != -1) {
				//熟練度
				if (app.scr_hensu[KEY_DIR_6] >= KEY_DIR_ANA_ALL && app.scr_hensu[KEY_DIR_6] < 225) {
					// Characters 2 and 3 get lvup_dat_set only while scr_hensu[KEY_DIR_6] lies
					// from KEY_DIR_ANA_ALL up to 224.
					if (idx == 2 || idx == 3) {
						lvup_dat_set(app, idx, 1);
					}
				}

				// For a character whose sint_get2 value at 394 and 1115 plus its id is positive, a
				// negative value at 746 plus twice the id is raised to 0.
				if (sint_get2(app, app.scr_hensu, 394 + idx, 1115 + idx) > 0) {
					if (sint_get(app, app.scr_hensu, 746 + idx * 2) < 0) {
						sint_set(app, app.scr_hensu, 746 + idx * 2, 0);//LIFE
					}
				}
			}
		}



		// Drops with ids 100 to 179 are weapons: while weapon storage has room, btl_wep_get
		// creates each one and getWepSetIdx holds the returned storage index, or -1 when storage
		// is full. Other drops are added once through item_chk unless 99 are already held;
		// negative ids are skipped.
		for (i = 0; i < app.get_item_cnt; i++) {
			if (app.getItem[i] >= 0) {
				if (app.getItem[i] >= 100 && app.getItem[i] < 180) {
					if (get_have_wep_num(app) < get_now_wep_have_max(app)) {
						app.getWepSetIdx[i] = (short)btl_wep_get(app, app.getItem[i], app.getItemEmyLv[i], app.getItemRareLv[i]);
					} else {
						app.getWepSetIdx[i] = -1;
					}
				} else {
					if (get_have_item_num(app, app.getItem[i], 0) < 99) {
							item_chk(app, app.getItem[i], 1);
					}
				}
			}
		}

		//ゴールドを格納する
		hen_gold_add(app, app.btl_get_gold);
		// Base gold and the gold bonus are added in separate calls.
		hen_gold_add(app, app.btl_get_gold_bonus);

		//餌イベント用
		app.eat_gem_no = 0;

		app.genCnt = 0;
		app.result_phase = 0;

		app.btl_result_flg = true;
		app.btlaniTime2 = 0;
		int roop;
		// When mayose_btl_flg is set and scr_hensu[1077] is below 220, the drop counters below
		// advance three times for this battle instead of once.
		if (app.mayose_btl_flg && app.scr_hensu[1077] < 220) {
			roop = 3;
		} else {
			roop = 1;
		}

		for (i = 0; i < roop; i++) {
			// Only when btl_short_cut_num is below KEY_DIR_2 does a pass count toward the point
			// counter and the special drop; the cat drop below counts either way.
			if (app.btl_short_cut_num < KEY_DIR_2) {
				//課金ガチャ用ポイント追加
				app.sys_save[KEY_DIR_ANA_ALL3]++;
				// Reaching GET_KAKIN_PT_BTL_NUM resets the counter, adds ADD_KAKIN_PT_BTL through
				// kakin_dat_add and lists item 362 at the end of getItem; that listing does not
				// pass through item_chk.
				if (app.sys_save[KEY_DIR_ANA_ALL3] >= GET_KAKIN_PT_BTL_NUM) {
					app.sys_save[KEY_DIR_ANA_ALL3] = 0;
					kakin_dat_add(app, ADD_KAKIN_PT_BTL, 1);
					app.getItem[app.get_item_cnt++] = 362;
				}
				//魔モード特殊ドロップ
				if (app.scr_hensu[KEY_DIR_6] >= 95) {
					// At scr_hensu[KEY_DIR_6] of 95 or more, every sixth counted pass awards item
					// 360: with sys_save[69] at 4 and three passes, it goes to 5, then to 6, which
					// drops the item and resets it, then to 1.
					app.sys_save[69]++;
					if (app.sys_save[69] >= 6) {
						app.getItem[app.get_item_cnt] = 360;
						app.sys_save[69] = 0;

						if (get_have_item_num(app, app.getItem[app.get_item_cnt], 0) < 99) {
							item_chk(app, app.getItem[app.get_item_cnt], 1);
						}
						app.get_item_cnt++;
					}
				}
			}


			//癒しの猫ドロップ
			if (app.scr_hensu[KEY_DIR_6] >= 90) {
				// At scr_hensu[KEY_DIR_6] of 90 or more, every tenth pass counted in
				// scr_hensu[1109] adds one of six consecutive item ids starting at KEY_DIR_10,
				// chosen by srnd % 6, under the same 99 limit.
				app.scr_hensu[1109]++;
				if (app.scr_hensu[1109] >= 10) {
					app.getItem[app.get_item_cnt] = (short)(KEY_DIR_10 + srnd(app) % 6);
					app.scr_hensu[1109] = 0;

					if (get_have_item_num(app, app.getItem[app.get_item_cnt], 0) < 99) {
						item_chk(app, app.getItem[app.get_item_cnt], 1);
					}
					app.get_item_cnt++;
				}
			}
		}
	}
	/// <summary>
	/// Creates a weapon in storage for a drop and returns the storage index from add_have_wep_item:
	/// it rolls a bonus value t and up to four slot parameters from the enemy level and the rarity.
	/// </summary>
	private int btl_wep_get(GameLib app, int item_no, int emy_lv, int rare)
	{
		// The roll range is half the enemy level, raised to 1 when that is 0 and lowered to
		// KEY_DIR_ANA_ALL when above it; level 9 gives 4.
		int randomMax = emy_lv / 2;
		int i;
		int num;
		int rnd_max;
		int t=0;
		int r=10;
		int s=0;
		int bnslv;
		int maxbns;
		int param_type;
		int rnd;
		int have_no = -1;
		// Clears the four slot results in app, so unrolled slots pass mode 0 and level 0 to
		// add_have_wep_item.
		for (i = 0; i < 4; i++) {
			app.slot_param_mode[i] = 0;
			app.slot_param_lv[i] = 0;
		}
		bnslv = -1;

		//変則ちょいヘビィすぎたら考える
		//ヘビィかしら＿｜￣|＿
		if (randomMax > KEY_DIR_ANA_ALL) {
			randomMax = KEY_DIR_ANA_ALL;
		} else if(randomMax == 0){
			randomMax = 1;
		}
		// With a KEY_DIR_6 percent chance t gets a base value: each try draws 1 to randomMax and
		// keeps it only when srnd % t is 0, otherwise t returns to 0 and redraws, so a draw of 1
		// is always kept and 4 only when srnd % 4 is 0.
		if ((srnd(app) % 100) < KEY_DIR_6) {
			while (true)
			{
				t += (srnd(app) % randomMax) + 1;
				if ((srnd(app) % t) <= 0) break;
				t = 0;
			};
		}

		// Rarity adds 5 per level to t, which becomes the first value stored with the weapon; rare
		// 2 with no base roll gives 10.
		t += ((int)rare * 5);


		// s becomes the index of the first slot_rnd_tbl entry passed, and num, the count of empty
		// slots, is 4 - s.
		maxbns = slot_rnd_tbl.Length;
		for (i = 0; i < maxbns; i++) {
			if ((srnd(app) % 100) < slot_rnd_tbl[i] ) {
				s = i;
				break;
			}
		}
		//ゼロでも可
		if (s > 0) {
			num = 4 - s;
		} else {
			num = 4;
		}

		// Rarity raises the rolled slot count s - num to at least rare: with num 4 and rare 2, num
		// drops to 2 and two slots are rolled.
		s = 4;
		if ((4 - num) < rare) {
			num = 4 - rare;
		}
		// Clears the used flags of every pair except the final one, whose second value 44 is the
		// roll range read into rnd_max.
		maxbns = slot_param_mode_rnd_tbl.Length / 2;
		for (i = 0; i < maxbns - 1; i++) {
			slot_param_mode_rnd_tbl[i*2+1] = 0;
		}
		bnslv = -1;
		rnd_max = slot_param_mode_rnd_tbl[slot_param_mode_rnd_tbl.Length - 1];
		// Each slot rolls rnd below rnd_max and takes the first pair whose threshold is above it.
		// Thresholds are not in order, so rnd 25 passes 14, 20, 24, 11, 15, 16, 20 and 23 and
		// takes the pair with 28, giving mode 9; a roll of 29 or more matches no pair and leaves
		// that slot at mode 0 without a retry.
		for (i = 0; i < (s - num); i++) {
			rnd = srnd(app) % rnd_max;
			//　idは最初からカウントだけど
			//　field_subで100引く
			for (param_type = 0; param_type < maxbns; param_type++) {
				if (rnd < slot_param_mode_rnd_tbl[param_type*2] || bnslv == param_type) {
					bnslv = -1;
					// A pair already used for this weapon, or the terminator, makes the slot roll
					// again through i--; a fresh pair sets the mode to its index plus one.
					if(slot_param_mode_rnd_tbl[param_type*2] != -1 && slot_param_mode_rnd_tbl[param_type*2+1] == 0)
					{
						app.slot_param_mode[i] = (short)(1 + param_type);
						while (true)
						{
							// The level starts at 10 plus 1 to randomMax plus 4 per rarity. Normal
							// modes keep it only when srnd % (r - 10) is 0, so high draws are
							// rare; modes 11, KEY_DIR_6 and KEY_DIR_7 quarter it and test srnd %
							// (r - 1). With randomMax 5, rare 0 and a draw of 3, r is 13 and kept
							// when srnd % 3 is 0; quartered it is 3, kept when srnd % 2 is 0.
							r = 10;
							r += srnd(app) % randomMax + 1;
							r += ((int)rare * 4);
							//　ヘビィだったら
							if (app.slot_param_mode[i] == 11 ||
								app.slot_param_mode[i] == KEY_DIR_6
								||
							    app.slot_param_mode[i] == KEY_DIR_7){
								r/=4;
								//　妖怪ヤバイ
								if ((srnd(app) % (r - 1)) <= 0) break;
							} else {
								if ((srnd(app) % (r - 10)) <= 0) break;
							}
						}
						// Levels cap at KEY_DIR_11 for those three modes and at KEY_DIR_ANA_ALL
						// for the rest; the pair is then marked used, so no two slots share a
						// mode.
						if (app.slot_param_mode[i] == 11 ||
							app.slot_param_mode[i] == KEY_DIR_6 ||
							app.slot_param_mode[i] == KEY_DIR_7){
							if (r > KEY_DIR_11) {
								r = KEY_DIR_11;
							}
						} else {
							if (r > KEY_DIR_ANA_ALL) {
								r = KEY_DIR_ANA_ALL;
							}
						}
						app.slot_param_lv[i] = (short)r;
						slot_param_mode_rnd_tbl[param_type*2+1] = 1;
					} else {
						i--;
					}
					break;
				}
			}

		}
		// s still holds 4 from above, so add_have_wep_item receives t followed by all four mode
		// and level pairs, and its return value is the result.
		if (s == 0) {
			have_no = add_have_wep_item(app, item_no, 0, new short[] { ((short)t) });
		} else if (s == 1) {
			have_no = add_have_wep_item(app, item_no, 0, new short[] { ((short)t),
				app.slot_param_mode[0], app.slot_param_lv[0]} );
		} else if (s == 2) {
			have_no = add_have_wep_item(app, item_no, 0, new short[] { ((short)t),
				app.slot_param_mode[0], app.slot_param_lv[0],
				app.slot_param_mode[1], app.slot_param_lv[1] } );
		} else if (s == 3) {
			have_no = add_have_wep_item(app, item_no, 0, new short[] { ((short)t),
				app.slot_param_mode[0], app.slot_param_lv[0],
				app.slot_param_mode[1], app.slot_param_lv[1],
				app.slot_param_mode[2], app.slot_param_lv[2] } );
		} else if (s == 4) {
			have_no = add_have_wep_item(app, item_no, 0, new short[] { ((short)t),
				app.slot_param_mode[0], app.slot_param_lv[0],
				app.slot_param_mode[1], app.slot_param_lv[1],
				app.slot_param_mode[2], app.slot_param_lv[2],
				app.slot_param_mode[3], app.slot_param_lv[3]
			} );
		}

		return have_no;
	}
	/// <summary>
	/// Resets the battle event locks and flags and reinitialises the queue positions;
	/// btl_pha_result_ini_set calls it on entering the result phase.
	/// </summary>
	private void btl_eve_work_init(GameLib app) {
		app.btl_last_flg = app.btl_tut_flg = 0;
		app.scr_btl_sakusen_lock = 0;
		app.unipar_tenmetu_cnt = 0;
		app.unipar_tenmetu_flg = 0;
		app.gpst_disp_flg = 0;
		btl_que_chr_pos_ini_init(app);
		app.efe_tame_lock = 0;
		app.que_irekae_lock = 0;
	}
	/// <summary>
	/// Empties the four wait-condition slots, using -1 for the index and each label, and sets the
	/// skill selection, ending character, event target and every KEY_DIR_SC_UP entry of
	/// toki_btl_skl_use_select to -1.
	/// </summary>
	private void btl_wait_jyoken_reset(GameLib app) {
		app.scr_btl_wait_idx = -1;
		int i;
		for (i = 0 ; i < 4 ; i++) {
			app.scr_btl_wait[i] = 0;
			app.scr_btl_wait_chr[i] = 0;
			app.scr_btl_wait_dat[i] = 0;
			app.scr_btl_wait_label[i] = -1;
		}

		app.btl_skl_use_select = -1;
		app.btl_chr_no_death = 0;
		app.btl_chr_one_death = 0;
		app.btl_end_chr = -1;
		app.btl_eve_target = -1;
		app.btl_menu_sel_chr = 0;

		for (i = 0 ; i < KEY_DIR_SC_UP; i++){
			app.toki_btl_skl_use_select[i] = -1;
		}
	}
	/// <summary>
	/// 戦闘キャラインデックス取得
	/// </summary>
	private int btl_chr_idx_get(GameLib app, int num) {
		// Maps a script number to a battle position; any number below 210 gives 0.
		int btl_chr_idx = 0;
		// From 220 the position is the first empty area slot plus num - 220: with four players,
		// 221 gives 5.
		if (num >= 220) {
			int i;
			for (i = 0; i < 6; i++) {
				if( app.scr_hensu[1050 + app.btl_chr_area[i]] < 0 ) break;
			}
			btl_chr_idx = i + (num - 220);
		}

		// From 210, num - 210 is a character id searched among the six area slots, and its
		// position is taken; when absent, the earlier value stands. Numbers of 220 and up also
		// pass this test, searching for id num - 210, and a position of 6 or more falls back to 0.
		if (num >= 210) {
			int charNumber = num - 210;
			for (int i2 = 0; i2 < 6; i2++) {
				if(app.scr_hensu[1050 + app.btl_chr_area[i2]] == charNumber){
					btl_chr_idx = (short)i2;
					break;
				}
			}
			if(btl_chr_idx >= 6){
				btl_chr_idx = 0;
			}
		}
		return btl_chr_idx;
	}
	private int non_jaaku_mon_chk(GameLib app, int idx) {
		int i, num;
		int ret = 0;
		// Player positions below btl_ply_max give 0; enemies are looked up by their index past the
		// players.
		if (idx >= app.btl_ply_max) {
			num = non_jaaku_mon_tbl.Length;
			for (i = 0; i < num; i++) {
				if (non_jaaku_mon_tbl[i] == app.btl_emy_no[idx - app.btl_ply_max]) {
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// エフェクト発生
	/// </summary>
	private void skl_ran_efe_req(GameLib app, int wait, int tag, int atk_num, int max_atk_num) {
		float size;
		// Effects are requested only outside auto battle and when sys_save[KEY_DIR_8] is at least
		// 1; effect_set_flg is raised around the requests and lowered at the end.
		if (!app.btl_auto_flg && app.sys_save[KEY_DIR_8] >= 1) {
			int i, num;
			size = 1.0f;
			int pos = app.btl_act_que_tbl[0];
			app.effect_set_flg = true;
			efe_pos_set(app, tag, 0);
			num = ran_efe_draw_tbl.Length;
			for (i = 0; i < num; i++) {
				// The first row whose skill id matches app.skillIdxSta is used; skill ids below 69
				// or from 155 up are sized for the target through btl_efe_size_get, and the rest
				// use 1.0.
				if (ran_efe_draw_tbl[i][0] == app.skillIdxSta) {
					if (app.skillIdxSta < 69 || app.skillIdxSta >= 155) {
						size = btl_efe_size_get(app, tag);
					}
					// Column 1 is the effect number and column 2 is taken off the wait. Rows with
					// column 3 equal to 1 pass the difference directly; other rows pass it scaled
					// by 100/60 and negated, so a wait of 20 with offset 5 gives 15 * 100 / 60 =
					// 25, then -25.
					if (ran_efe_draw_tbl[i][3] == 1) {
						app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, wait - ran_efe_draw_tbl[i][2], size, tag_pos_vec_get(app, pos), tag_pos_vec_get(app, tag), 0);
						sub_chr_effect_req_chk(app, ran_efe_draw_tbl[i][1], pos, tag, wait - ran_efe_draw_tbl[i][2], 0, 1);
					}
					else {
						app.battle_efe_idx = (short)effect_request(ran_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait - ran_efe_draw_tbl[i][2]) * 100 / 60 * -1, size, tag_pos_vec_get(app, pos), tag_pos_vec_get(app, tag), 0);
						sub_chr_effect_req_chk(app, ran_efe_draw_tbl[i][1], pos, tag, ((wait - ran_efe_draw_tbl[i][2]) * 100 / 60 * -1), 0, 1);
					}
					break;
				}
			}
			// On the last hit, where atk_num equals max_atk_num - 1, a closing effect from
			// ran_end_efe_draw_tbl follows, its offset added to the wait instead of subtracted and
			// its size always taken from btl_efe_size_get.
			if (max_atk_num - 1 == atk_num) {
				num = ran_end_efe_draw_tbl.Length;
				for (i = 0; i < num; i++) {
					if (ran_end_efe_draw_tbl[i][0] == app.skillIdxSta) {
						if (ran_end_efe_draw_tbl[i][3] == 1) {
							app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, (wait + ran_end_efe_draw_tbl[i][2]), btl_efe_size_get(app, tag), tag_pos_vec_get(app, pos), tag_pos_vec_get(app, tag), 0);
							sub_chr_effect_req_chk(app, ran_end_efe_draw_tbl[i][1], pos, tag, wait + ran_end_efe_draw_tbl[i][2], 0, 1);
						}
						else {
							app.battle_efe_idx = (short)effect_request(ran_end_efe_draw_tbl[i][1], app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], tag + 1, ((wait + ran_end_efe_draw_tbl[i][2]) * 100 / 60 * -1), btl_efe_size_get(app,tag), tag_pos_vec_get(app, pos), tag_pos_vec_get(app, tag), 0);
							sub_chr_effect_req_chk(app, ran_end_efe_draw_tbl[i][1], pos, tag, ((wait + ran_end_efe_draw_tbl[i][2]) * 100 / 60) * -1, 0, 1);
						}
						break;
					}
				}
			}
			app.effect_set_flg = false;
		}
	}
	/// <summary>
	/// ダメージウエイト取得（スキルタイプが指定されていれば、それを使用）
	/// </summary>
	private int skill_draw_dam_wait_get(GameLib app, int skl_idx, int wait_idx, int max){
		int i, num;
		int wait = 0;
		num = ran_dam_draw_wait.Length;
		// The first row whose column 0 equals skl_idx decides the wait; an unlisted skill gives 0.
		for (i = 0; i < num; i++){
			if (ran_dam_draw_wait[i][0] == skl_idx){
				// When column 1 is -1 the wait grows linearly: column 2 plus column 3 times
				// wait_idx, plus shared_data.wait_ofs.
				if (ran_dam_draw_wait[i][1] == -1){
					return ((ran_dam_draw_wait[i][2]) + ran_dam_draw_wait[i][3] * wait_idx + shared_data.wait_ofs);
				}
				else {
					// Otherwise hit wait_idx reads column 1 + wait_idx plus the offset, and an
					// index past the row's end gives 0: row 12 with wait_idx 2 gives 6 + wait_ofs,
					// while row 31, which holds seven values, gives 0 for wait_idx 6.
					if (ran_dam_draw_wait[i].Length <= 1 + wait_idx){
						return 0;
					}
					return ran_dam_draw_wait[i][1 + wait_idx] + shared_data.wait_ofs;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 行動不能の耐性が有るかチェック
	/// </summary>
	private int non_death_chk(GameLib app, int idx) {
		int ret = 0;
		// Returns 1 when soubi_kouka_chk_sub reports equipment effect 94 for idx, otherwise 0.
		if (soubi_kouka_chk_sub(app, idx, 94, 1) != 0) {
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// プレイヤー験ダメージセット
	/// </summary>
	private void plu_hit_dam_set(GameLib app, int idx, long dam, int wait, int max, int mode, int use_idx, int flg)
	{
		int i;
		long dam_work = dam;
		// With flg 99 no damage is dealt: the total is left alone and only keep_snd_wait is set
		// after the loop.
		if (flg != 99) {
			app.all_damage_point = 0;//総ダメージポイント初期化
		}

		for (i = 0; i < max; ++i) {
			if (flg != 99) {
				dam = dam_work;


				// Each of the max hits takes the full damage cut down: mode 0 halves it and other
				// modes divide it by max, with a floor of 1. Damage 9 over 3 hits gives 4 per hit
				// in mode 0 and 3 otherwise; zero damage or dam_non_hendou skip the cut.
				if (dam != 0 && !app.dam_non_hendou) {
					if (mode == 0) {
						dam >>= 1;
					} else {
						dam /= max;
					}
					if (dam <= 0) {
						dam = 1;
					}
				}
				//命中判定（１００％命中職業が存在するため行動者が０か否かで判定）
				if (app.btl_chr_def[idx] == -1 && flg != 6 && soubi_kouka_chk(app, idx, 112) == 0) {
					// The miss roll runs only when btl_chr_def[idx] is -1, flg is not 6 and
					// equipment effect 112 is absent; a roll below KEY_DIR_ANA_ALL percent zeroes
					// the hit.
					if (srnd(app) % 100 < KEY_DIR_ANA_ALL) {
						dam = 0;
					}
				}
				//命中ダメージの適用
				dam = dam_draw_req_sub(app, idx, (dam*-1), wait + (i << 1), flg);
				//総ダメージポイントに加える
				app.all_damage_point += dam*-1;

				//連撃用カウント加算
				if (dam != 0) {
					// Damage goes to dam_draw_req_sub negated, each hit 2 later than the one
					// before, and the negated result is added to all_damage_point; only hits that
					// come back nonzero add to the combo count.
					skl_combo_num_add(app, use_idx);
				}


				//ポジションを増やす
				app.dam_draw_position++;

				//MAX超えたら戻す
				if (app.dam_draw_position >= 7) {
						// dam_draw_position cycles through 0 to 6, one step per hit.
						app.dam_draw_position = 0;
				}
			}
		}

		// After the loop i equals max, so the stored wait is the last hit's delay: wait 10 over 3
		// hits lands at 10, 12 and 14 and keeps 14. With flg 99 the same value goes to
		// keep_snd_wait.
		if (flg != 99) {
			app.keep_atk_wait = (sbyte)(wait + ((i - 1) << 1));
		}else{
			app.keep_snd_wait = (sbyte)(wait + ((i - 1) << 1));
		}
	}
	private void chr_non_draw_req(GameLib app, int skl_no, int chr_no)
	{
	}
	private void dam_sound_req(GameLib app, int skl_idx, int num, int wait)
	{
		return;
	}
	// モンスターの名前を取得
	private void one_btl_mon_name_get(GameLib app, int tbl_idx, System.Text.StringBuilder name)
	{
		// Appends, without clearing, the name for tbl_idx after get_pname_chg, from the Japanese
		// or English table by language; callers reset the builder.
		if( japan ) {
			name.Append(get_pname_chg(app,monster_name_tbl[tbl_idx]));
		} else {
			name.Append(get_pname_chg(app,e_monster_name_tbl[tbl_idx]));
		}
	}
	private void btl_mon_name_get(GameLib app, int tbl_idx)
	{
		int i,j;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		j=0;
		// Names of the group slots with a non-negative type are packed from btl_mon_name[0]
		// without gaps: types {3, -1, 7, -1} fill entries 0 and 1, and later entries keep their
		// old text.
		for( i = 0 ; i < 4 ; i++ ) {
			if( i < 4 ) {
				int type = app.now_monster_group_tbl[i];
				if( type >= 0 ) {
					sb.Length = 0;
					one_btl_mon_name_get(app,type,sb);
					app.btl_mon_name[j] = sb.ToString();
					j++;
				}
			}
		}
		return;
	}
	private void monster_skill_tbl_set(GameLib app, int chr_idx, int tbl_idx, int max)
	{
		int i,mx;

		// The id limit is the length of the skill name table for the current language.
		if( japan) {
			mx = skill_name_tbl.Length;
		} else {
			mx = e_skill_name_tbl.Length;
		}
		// Copies the first max skill ids of row tbl_idx into the enemy's list; rows differ in
		// length, so max must not exceed that row's length.
		for( i = 0 ; i < max ; i++ ) {
			app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
			//英語と日本語の数が違うとだめだなー
			if(app.btl_emy_skill[chr_idx][i] >= mx ) {
				app.btl_emy_skill[chr_idx][i] = 165;
			}
		}
	}
}
