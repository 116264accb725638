/*
 * Holds the battle-related lookup tables and runs the game-over menu, battle retry and the
 * experience and skill-learning steps that follow a battle. pha_btl_ini prepares a battle. Part of
 * that is btl_retry_data_init, which copies the script flag and variable arrays so btl_retry can
 * later put them back. q_select runs each frame after a defeat. It reads the cursor, and once a
 * choice is confirmed it revives the party, retries through btl_retry, or leaves the battle,
 * settling the pending gem amount in btl_shouhi_agp_num. The experience routines turn earned
 * points into level-ups using the level tables here, either by counting pending levels in
 * app.lvup_cnt or by raising stored levels in scr_hensu at once. The master checks then set
 * learned-skill bits and queue new skills in btl_get_skill.
 */
using UnityEngine;
using System;

public partial class gameSystem {



	/// <summary>
	/// btl_retry resets the scale of slot 1, so that slot must hold an object before a retry runs.
	/// </summary>
	private GameObject[] gobj2d_tbl = new GameObject[64];

	/// <summary>
	/// One zoom factor per layer. pha_btl_ini moves a layer-1 value other than 1.0 into
	/// app.bk_layer_zoom and resets the layer to 1.0.
	/// </summary>
	public float[] layer_zoom = new float[7]{1.0f, 1.0f, 1.0f,1.0f,1.0f, 1.0f, 1.0f};


	/// <summary>
	/// In q_select, a direct pick of an option that is not the current one only moves the cursor,
	/// with a sound, while this is 0. When it is nonzero, the pick confirms at once.
	/// </summary>
	private byte touch_mode = 0;

	/// <summary>
	/// Rows of five values. The first four read as x, y, width and height in the sheet, since each
	/// x in the first block advances by the previous width plus a gap (0+62+4 = 66). q_select
	/// passes this table for the "set" image when it reloads map images.
	/// </summary>
	private short[] sys02_ptn = {
			0, 0, 62,150, 4,
			66, 0, 150, 150, 4,
			218, 0, 110, 150, 4,
			330, 0, 190, 150, 4,
			522, 0, 62,150, 4,
			586, 0, 150,150, 4,
			738, 0, 110,150, 4,
			850, 0, 190,150, 4,
			1042, 0, 62,150, 4,
			1106, 0, 150,150, 4,
			1258, 0, 110,150, 4,
			1370, 0, 190,150, 4,

			0, 150, 48,26, 3,
			0, 150, 48,26, 3,
			0, 176, 48,26, 3,
			0, 176, 48,26, 3,
			48, 150, 126,48, 3,
			48, 150, 126,48, 3,
			48, 198, 126,48, 3,
			48, 198, 126,48, 3,

			0, 352, 540, 90, 4,
			0, 352, 350, 85, 4,
			0, 442, 540, 90, 4,
			0, 534, 350, 85, 4,
			0, 624, 540, 90, 4,
			0, 716, 350, 85, 4,
			620, 608, 130, 51, 3,
			556, 382, 85, 85, 3,
			640, 382, 90, 85, 3,
			562, 378, 85, 85, 3,
			640, 378, 90, 85, 3,
			732, 450, 960, 900, 4,
			732, 0, 178, 178, 3,
			624, 472, 164, 96, 3,
			780, 472, 305, 96, 3,
			624, 576, 164, 96, 3,
			780, 576, 305, 96, 3,
			624, 680, 164, 96, 3,
			780, 680, 305, 96, 3,

			884, 608, 130, 51, 3,
			820, 384, 85, 87, 3,

			320, 228, 130, 24, 3,
			450, 228, 130, 24, 3,

			536, 678, 42, 50, 4,
			536, 678, 42, 50, 4,

			888, 736, 130, 50, 3,
			580, 90, 350, 90, 3,
			970, 0, 500, 700, 3,

			0, 228, 320, 48, 4,

			0, 840, 2048, 960, 4,

			100, 60, 500, 160, 10,
			0, 0, 1600, 102, 10,
			0, 0, 270, 240, 4,
			0, 0, 1204, 825, 4,
	};


	/// <summary>
	/// Points needed for each level, five times the listed factor, with entry 0 being zero.
	/// exp_dat_set adds entry (level + pending) to the remaining-points counter only while that sum
	/// is below 98. For example, a sum of 11 adds 55.
	/// </summary>
	private int[] ply_next_lv = {
		    0,    1*5,    2*5,    3*5,    4*5,    5*5,    6*5,    7*5,    8*5,    9*5,
		   10*5,   11*5,   12*5,   13*5,   14*5,   15*5,   16*5,   17*5,   18*5,   19*5,
		   20*5,   21*5,   22*5,   23*5,   24*5,   25*5,   26*5,   27*5,   28*5,   29*5,
		   30*5,   31*5,   32*5,   38*5,   44*5,   53*5,   62*5,   73*5,   84*5,   99*5,
		  114*5,  133*5,  152*5,  177*5,  202*5,  235*5,  268*5,  311*5,  354*5,  413*5,
		  472*5,  549*5,  626*5,  729*5,  832*5,  967*5, 1100*5, 1282*5, 1464*5, 1704*5,
		 1944*5, 1990*5, 2036*5, 2082*5, 2128*5, 2174*5, 2220*5, 2266*5, 2312*5, 2358*5,
		 2404*5, 2450*5, 2496*5, 2542*5, 2588*5, 2634*5, 2680*5, 2726*5, 2772*5, 2818*5,
		 2864*5, 2910*5, 2956*5, 3002*5, 3048*5, 3094*5, 3140*5, 3186*5, 3232*5, 3278*5,
		 3324*5, 3370*5, 3416*5, 3462*5, 3508*5, 3554*5, 3600*5, 3646*5, 3692*5, 3738*5,
		 3784*5, 3830*5, 3876*5, 3922*5, 3968*5, 4014*5, 4060*5, 4106*5, 4152*5, 4198*5,
		 4244*5, 4290*5, 4336*5, 4382*5, 4428*5, 4474*5, 4520*5, 4566*5, 4612*5, 4614*5
	};

	/// <summary>
	/// Level costs used by exp_dat_set once level plus pending reaches 98. The index is (sum − 99)
	/// / 100, clamped to 0..9. For example, 98 gives 0 (C# division truncates −1/100 to 0) and
	/// costs 23220; 250 gives 1 and costs 23450; 1500 gives 14, clamped to 9, and costs 25060.
	/// </summary>
	private int[] ply_next_lv2 = {
		4644*5, 4690*5,
		4736*5, 4782*5,
		4828*5, 4874*5,
		4920*5, 4966*5,
		5012*5, 5012*5,
	};

	/// <summary>
	/// Attribute-level costs, four times the listed factor, over 160 entries. magic_lv_up_chk
	/// indexes it with the stored attribute level plus pending levels. For example, index 10 costs
	/// 44. From index 99 on every entry is 4196.
	/// </summary>
	private short[] ply_next_skill_lv = {
		    0,    1*4,    2*4,    3*4,    4*4,    5*4,    6*4,    7*4,    8*4,    9*4,
		   11*4,   13*4,   15*4,   17*4,   19*4,   21*4,   23*4,   25*4,   27*4,   30*4,
		   33*4,   36*4,   39*4,   42*4,   45*4,   49*4,   53*4,   57*4,   61*4,   65*4,
		   69*4,   73*4,   77*4,   82*4,   87*4,   92*4,   97*4,  102*4,  107*4,  112*4,
		  117*4,  123*4,  129*4,  136*4,  143*4,  150*4,  157*4,  164*4,  171*4,  178*4,
		  188*4,  196*4,  204*4,  212*4,  220*4,  228*4,  236*4,  244*4,  252*4,  260*4,
		  268*4,  276*4,  284*4,  292*4,  308*4,  316*4,  324*4,  332*4,  340*4,  348*4,
		  356*4,  364*4,  372*4,  380*4,  388*4,  396*4,  404*4,  417*4,  430*4,  443*4,
		  471*4,  499*4,  527*4,  555*4,  583*4,  611*4,  639*4,  669*4,  699*4,  729*4,
		  759*4,  789*4,  819*4,  849*4,  889*4,  929*4,  969*4, 1009*4, 1049*4, 1049*4,
		 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4,
		 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4,
		 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4,
		 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4,
		 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4,
		 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4, 1049*4,
	};

	/// <summary>
	/// One row of 21 values per skill. Row m is skill m+1, because the learned bit set for row m is
	/// m+1. This file reads only [3] (rows whose [3] is 9 or 11 gain no experience) and [7] (the
	/// level a skill needs). unchecked casts store values above 32767 wrapped to negatives; for
	/// example, 34000 is held as −31536.
	/// </summary>
	private short[][] skill_data_tbl = new short[][]{
	new short[]{
	/*	1 */
		0, 39,
		102,400,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	2 */
		50,200,
		100,500,
		1,1,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	3 */
		50,200,
		106,600,
		1,1,65,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	4 */
		100,800,
		191,30000,
		1,1,65,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	5 */
		50,200,
		106,600,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	6 */
		200,800,
		101,500,
		9,24,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	7 */
		500,1200,
		107,2000,
		1,1,75,
		40,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	8 */
		500,1500,
		107,2000,
		1,1,80,
		40,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	9 */
		800,2500,
		177,15000,
		1,1,80,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	10 */
		500,1200,
		202,5000,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		84, 0,
	},
	new short[]{
	/*	11 */
		500,1200,
		203,unchecked((short)34000),
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	12 */
		500,1500,
		204,9000,
		9,11,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	13 */
		1000,3000,
		178,30000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		85, 0,
	},
	new short[]{
	/*	14 */
		2000,2000,
		182,unchecked((short)50000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		136, 0,
	},
	new short[]{
	/*	15 */
		500,2500,
		205,15000,
		9,17,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	16 */
		500,2500,
		205,16000,
		9,23,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	17 */
		800,2800,
		206,unchecked((short)35000),
		9,18,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		88, 0,
	},
	new short[]{
	/*	18 */
		800,2800,
		206,unchecked((short)36000),
		9,24,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		88, 0,
	},
	new short[]{
	/*	19 */
		500,1800,
		102,2000,
		1,8,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	20 */
		1000,4000,
		106,7000,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	21 */
		3000,5000,
		179,unchecked((short)50000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		89, 0,
	},
	new short[]{
	/*	22 */
		2000,4000,
		183,unchecked((short)60000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		137, 0,
	},
	new short[]{
	/*	23 */
		3000,6000,
		191,30000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	24 */
		1000,3000,
		104,5000,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	25 */
		1000,6000,
		108,8000,
		3,8,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	26 */
		800,2800,
		207,5000,
		9,21,80,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	27 */
		800,2800,
		207,6000,
		9,22,80,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	28 */
		1000,3000,
		102,4000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	29 */
		3000,4000,
		103,5000,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	30 */
		3000,5000,
		107,10000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	31 */
		500,2000,
		104,5000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	32 */
		2000,3000,
		108,6000,
		3,8,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	33 */
		1000,3000,
		178,unchecked((short)40000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		85, 0,
	},
	new short[]{
	/*	34 */
		2000,2000,
		182,unchecked((short)70000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		136, 0,
	},
	new short[]{
	/*	35 */
		3000,6000,
		191,unchecked((short)50000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	36 */
		1000,3000,
		180,30000,
		1,1,40,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	37 */
		// The shipped skill (skill_name_tbl 36): 3 MP, no cooldown, no element, an attack
		// (type 0) on every enemy (range 12), learned from level 0 of attribute 0, one hit.
		3,0,
		0,0,
		12,0,0,
		0,
		0,0,0,0,
		1,0,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	38 */
		1000,3000,
		190,7000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	39 */
		1000,3000,
		178,unchecked((short)40000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	40 */
		1000,2000,
		184,3000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{	/*	41 */
		4000,6000,
		206,unchecked((short)38000),
		9,19,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{	/*	42 */
		4000,6000,
		206,unchecked((short)39000),
		9,23,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{	/*	43 */
		1000,3000,
		180,32000,
		1,1,40,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	44 */
		3000,6000,
		182,unchecked((short)65000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		137, 0,
	},
	new short[]{
	/*	45 */
		2000,6000,
		206,unchecked((short)43000),
		9,17,30,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	46 */
		2500,5500,
		179,unchecked((short)52000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	47 */
		2000,6000,
		206,unchecked((short)43000),
		9,24,25,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	48 */
		6000,6000,
		102,400,
		1,8,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{	/*	49 */
		1000,3000,
		178,12000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{	/*	50 */
		1000,3000,
		178,12000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{	/*	51 */
		8000,9000,
		206,unchecked((short)46000),
		9,18,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		88, 0,
	},
	new short[]{	/*	52 */
		8000,9000,
		206,unchecked((short)46000),
		9,24,36,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		88, 0,
	},
	new short[]{
	/*	53 */
		20000,20000,
		186,unchecked((short)50000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	54 */
		20000,20000,
		187,unchecked((short)50000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	55 */
		9900,9900,
		191,unchecked((short)50000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	56 */
		8000,9000,
		206,unchecked((short)48000),
		9,15,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	57 */
		8000,9000,
		206,unchecked((short)48000),
		9,23,36,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		155, 0,
	},
	new short[]{
	/*	58 */
		7000,6000,
		182,unchecked((short)60000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		137, 0,
	},
	new short[]{
	/*	59 */
		9800,4000,
		185,unchecked((short)50000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		139, 0,
	},
	new short[]{
	/*	60 */
		3000,5000,
		178,unchecked((short)45000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		84, 0,
	},
	new short[]{
	/*	61 */
		9000,9000,
		102,3000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	62 */
		6000,7000,
		184,8000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	63 */
		1000,3000,
		189,9000,
		1,1,50,
		35,
		0,0,0,0,0,
		1,
		0,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	64 */
		1000,3000,
		189,9000,
		1,1,50,
		35,
		0,0,0,0,0,
		1,
		0,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	65 */
		1000,3000,
		189,9000,
		1,1,50,
		35,
		0,0,0,0,0,
		1,
		0,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	66 */
		1000,3000,
		189,9000,
		1,1,50,
		35,
		0,0,0,0,0,
		1,
		0,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{	/*	67 */
		1000,3000,
		178,unchecked((short)35000),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	68 */
		1000,3500,
		198,unchecked((short)36000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		284, 0,
	},
	new short[]{
	/*	69 */
		1000,3500,
		198,unchecked((short)37000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		284, 0,
	},
	new short[]{
	/* 70 */
		1000,2000,
		198,unchecked((short)38000),
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{	/*	71 */
		9800,4000,
		185,unchecked((short)50001),
		1,1,50,
		35,
		0,0,0,0,
		1,
		0,
		0,0,
		0,0,0,
		139, 0,
	},
	new short[]{
	/*	72 */
		1000,4000,
		104,5000,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	73 */
		1000,3000,
		0,0,
		1,1,0,
		1,
		156,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	74 */
		1000,3000,
		0,0,
		1,1,0,
		1,
		156,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	75 */
		1000,3000,
		180,unchecked((short)35000),
		1,1,40,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	76 */
		1000,2500,
		181,25000,
		1,1,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	77 */
		1000,3000,
		183,26000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		137, 0,
	},
	new short[]{
	/*	78 */
		1000,3000,
		181,27000,
		1,1,100,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	79 */
		1000,3000,
		190,28000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	80 */
		1000,3000,
		182,unchecked((short)50500),
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		137, 0,
	},
	new short[]{
	/*	81 */
		1000,2000,
		184,5500,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	82 */
		9000,9000,
		102,3000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	83 */
		6000,7000,
		185,6000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		139, 0,
	},
	new short[]{
	/*	84 */
		6000,7000,
		102,3000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	85 */
		6000,7000,
		189,7000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	86 */
		6000,7000,
		189,7500,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	87 */
		500,5000,
		104,7000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	88 */
		500,5000,
		186,25001,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	89 */
		500,5000,
		187,25001,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	90 */
		1000,4000,
		188,22000,
		1,4,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	91 */
		1000,3500,
		178,25000,
		1,1,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	92 */
		1000,3500,
		198,26000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		284, 0,
	},
	new short[]{
	/*	93 */
		1000,3500,
		198,27000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		284, 0,
	},
	new short[]{
	/*	94 */
		1000,2000,
		198,28000,
		1,1,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	95 */
		1000,2000,
		184,2000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	96 */
		8000,9000,
		207,28000,
		9,18,50,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		88, 0,
	},
	new short[]{
	/*	97 */
		8000,9000,
		207,29000,
		9,23,36,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		88, 0,
	},
	new short[]{
	/*	98 */
		8000,9000,
		182,6500,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		137, 0,
	},
	new short[]{
	/*	99 */
		8000,5000,
		102,3000,
		1,8,20,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/*	100 */
		8000,5000,
		178,28000,
		1,1,35,
		35,
		0,0,0,0,
		0,1,
		0,0,
		0,0,0,
		85, 0,
	},
	new short[]{
	/* 101 */
		1000,3000,
		0,0,
		1,1,0,
		1,
		159,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/* 102 */
		1000,3000,
		0,0,
		1,1,0,
		1,
		160,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/* 103 */
		1000,3000,
		0,0,
		1,1,0,
		1,
		161,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	new short[]{
	/* 104 */
		1000,3000,
		0,0,
		1,1,0,
		1,
		162,0,0,0,
		0,1,
		0,0,
		0,0,0,
		0, 0,
	},
	// Skills 105-155 (rows 104-154, up to the brave skills pha_btl_ini3 scans): none shipped.
	new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21],
	new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21],
	new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21],
	new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21],
	new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21], new short[21],
	new short[21],
	};

	/// <summary>
	/// Experience per level for each skill index. bskill_exp_add subtracts entry [skl_idx] for
	/// every level it grants. For example, index 9 costs 3 points per level.
	/// </summary>
	private byte[] skl_next_exp_tbl = {
		 1,  1,  1,  1,  1,  2,  2,  2,  2,  3,
		 3,  3,  3,  4,  4,  4,  4,  5,  5,  5,
		 5,  6,  6,  6,  6,  7,  7,  7,  7,  8,
		 9,  9,  9,  9,  9, 10, 10, 10, 10, 11,
		11, 11, 11, 12, 12, 12, 12, 13, 13, 13,
		13, 14, 14, 14, 14, 15, 15, 15, 15, 16,
		16, 16, 16, 17, 17, 17, 17, 18, 18, 18,
		18, 19, 19, 19, 19, 21, 21, 21, 21, 23,
		23, 23, 23, 25, 25, 25, 25, 27, 27, 27,
		27, 30, 30, 30, 30,  1,  1,  2,  2,  2,
		 3,  3,  3,  4,  4,  4,  4,  5,  5,  5,
		 6,  6,  6,  7,  7,  7,  8,  8,  9,  9,
		 9,  9,  9, 10, 10, 10, 10, 11, 11, 11,
		11, 12, 12, 12, 12, 13, 13, 13, 13, 14,
		14, 14, 14, 15, 15, 15, 15, 16, 16, 16,
		16, 17,  1,  1,  1,  1,  1,  2,  2,  2,
		 2,  3,  3,  3,  3,  4,  4,  4,  4,  5,
		 5,  5,  5,  6,  6,  6,  6,  7,  7,  7,
		 7,  8,  9,  9,  9,  9,  9, 10, 10, 10,
		10, 11, 11, 11, 11, 12, 12, 12, 12, 13,
		13, 13, 13, 14, 14, 14, 14, 15, 15, 15,
		 9,  9,  9,  9,  9,  9,  9,  9, 10, 27,
		30
	};

	/// <summary>
	/// Paired by position with skl_max_tbl, each entry gives the first skill_data_tbl row of a
	/// group and how many rows it spans. magic_master_chk uses entries 0–3 by attribute, and
	/// bskill_master_chk uses 4 + weapon type. For example, entry 0 scans rows 32..41, and entry 5
	/// scans rows 44..65.
	/// </summary>
	private int[] skl_start_tbl = {
		 0+32, 10+32, 20+32, 29+32,
		 0, 44, 66,  5,	6, 0, 4,
		12+26+32,12+33+32,12+36+32,12+37+32,
		12+34+32,12+35+32,12+38+32,
		0+32
	};

	/// <summary>
	/// Row counts for the groups in skl_start_tbl. A count of 0, as at entry 8, makes the scan loop
	/// skip that group.
	/// </summary>
	private int[] skl_max_tbl = {
		10, 10, 9, 3,
		44, 22, 34, 8,	0, 4, 11,
		 7,  4,  1, 1,
		 1,  1,  1,
		 0
	};

	/// <summary>
	/// Points to add to a companion's remaining counter after its level rises to the given index.
	/// Past the table's end nothing is added, so the level loop keeps raising the level until the
	/// 98 limit stops it.
	/// </summary>
	private sbyte[] otomon_next_lv = {
		 2, 3, 3, 5, 4, 5, 4, 6, 6, 5,
		 5, 7, 6, 9, 9, 8, 8, 9, 9,10,
		 9,10, 8,11, 8,12, 9,10,10,11,
		10,11, 9, 9,13, 9,10,12, 9,11,
		10,13,10, 9,11, 9,10,12,10,12,
		10,11,10, 9,10,10,11, 9,10,10,
		11, 9,10,10, 9, 9, 9,10, 9,10,
		 9,11, 9,10,12, 9,10, 9, 9, 7,
		 9, 5, 6, 3,	6, 0
	};

	// The game-over choices (q_select): 0 revive with full HP for gems, 1 retry the battle from its
	// start, 2 give up (to the title after a battle one may flee, else the battle just ends), and in
	// place of 0 when item 374 is held, 3 revive with it. The first set is for battles one may flee.
	// They name what the confirmations of pha_btl_game_over say; the first tables' text was
	// unreadable.
	private string[] retry_str = { "全回復で復活する", "この戦闘の始めから再挑戦する", "あきらめてタイトルに戻る", "「全快復活の宝玉」で復活する" };
	/// <summary>
	/// English form of retry_str. q_select shows it when japan is false and either btl_esc_flg is
	/// set or scr_hensu[276] is nonzero with scr_hensu[277] not 2.
	/// </summary>
	private string[] e_retry_str = { "Resurrect with full HP", "I'll have another go!", "Give up and return to title", "Resurrect with Phoenix Heart" };
	/// <summary>
	/// Used, with its English form below, whenever the condition that picks retry_str fails.
	/// </summary>
	private string[] retry_str2 = { "全回復で復活する", "この戦闘の始めから再挑戦する", "戦闘を終了する", "「全快復活の宝玉」で復活する" };
	private string[] e_retry_str2 = { "Resurrect with full HP", "I'll have another go!", "Quit battle", "Resurrect with Phoenix Heart" };



	/// <summary>
	/// Runs once per frame while the game-over menu is up. With efe_draw_flg 0 it handles input.
	/// With bit 128 set it carries out app.selAsk and clears efe_draw_flg. It draws the three rows
	/// only while q_active2 is 0, and confirming sets q_active2, which hides them.
	/// </summary>
	private void q_select(GameLib app)
	{

		int m;
		int efe_mode = 0;
		if(app.efe_draw_flg == 0){
			// A trigger among the 114688 bits, with no 1225 bit held, is mapped by get_sc_key_idx
			// to an option index. Picking the option already under the cursor counts as a confirm.
			if((app.joyCnt & 1225) == 0 && (app.joyTrg & 114688) != 0){
				m = app.selAsk;
				app.selAsk = get_sc_key_idx(app.joyTrg & 114688);
				if(m == app.selAsk){
					efe_mode = 1;
				}else{
					if(touch_mode == 0){
						snd_req_sub( app, KEY_DIR_9, 1 );
						efe_mode = 2;
					}else{
						efe_mode = 1;
					}
				}
			}
			// efe_mode 2 means the cursor has just moved by a direct pick, so confirming and
			// stepping are skipped this frame. Stepping wraps: up from 0 goes to 2, and down from
			// 2 goes to 0.
			if(efe_mode != 2){
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || efe_mode != 0){

					// Because && binds tighter than ||, options 1 and 2 are always accepted and
					// item 374 always allows option 0. Only the gem test (stored amount plus
					// pending amount at least KEY_ALL_WORK_IDX) is blocked by llboss_death_flg.
					if(app.selAsk != 0 || get_have_item_num(app,374,1) > 0 || kakin_dat_get(app) + app.btl_shouhi_agp_num >= KEY_ALL_WORK_IDX && app.llboss_death_flg == false){
						snd_req_sub( app, KEY_DIR_10, 1 );
						// q_active2 holds the choice plus one, so 0 stays free to mean the menu is
						// shown.
						app.q_active2 = (short)(1 + app.selAsk);
						app.q_selAsk = 1;
						// Clears the confirming bits from joyTrg so the same press is not handled
						// again in this frame.
						app.joyTrg &= ~50176L;
						app.not_flip_cnt = 2;
					}
				}else if( (app.joyCnt & 1) != 0 )		{ snd_req_sub( app, KEY_DIR_9, 1 ); app.selAsk--; 	if( app.selAsk < 0 		)	app.selAsk = 2; }
				else if( (app.joyCnt & 8) != 0 )		{ snd_req_sub( app, KEY_DIR_9, 1 ); app.selAsk++;	if(	app.selAsk >=  3	)	app.selAsk = 0; }
			}
		}else if( (app.efe_draw_flg & 128) != 0){
			// Retry. The pending gem amount, lowered by 120 for each gem revive, is passed to
			// kakin_dat_add and zeroed before the snapshot is restored.
			if(app.selAsk == 1){
				btl_end_fbx_mov_reset(app);
				if(app.btl_shouhi_agp_num != 0){
					kakin_dat_add(app, app.btl_shouhi_agp_num,1);
					app.btl_shouhi_agp_num = 0;
				}
				btl_retry(app);
			}else if(app.selAsk == 0){
				// Repeats the availability test, but here llboss_death_flg blocks the item path
				// too, so a revive never starts in that state.
				if(get_have_item_num(app,374,1) > 0 || kakin_dat_get(app) + app.btl_shouhi_agp_num >= KEY_ALL_WORK_IDX){ 
					if(app.llboss_death_flg == false){
						// The old auto flag is kept so that btl_auto_motion_chg runs only when
						// forcing auto off changes it.
						bool poya_btl_auto_flg = app.btl_auto_flg;
						app.gamPha = KEY_DIR_20;
						app.btl_pha = 5;
						btl_end_fbx_mov_reset(app);
						// When the acting character at the head of btl_act_que_tbl has the
						// 0x00040000 flag, or two_active_flg is set, its second action is enabled
						// again unless other_flg has the KEY_DIR_2 bit.
						if((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x00040000) != 0 || app.two_active_flg != false){
							if(app.action_two_flg[app.btl_act_que_tbl[0]] == false && (app.other_flg & KEY_DIR_2) == 0){
								app.action_two_flg[app.btl_act_que_tbl[0]] = true;
							}
						}
						// Sets bit 128 of btl_chr_flg3 for each of the first leader_num_get
						// entries.
						for(m = 0;m < leader_num_get(app);m++){
							app.btl_chr_flg3[m] |= 128;
						}
						app.zenmetu_flg = false;
						app.battle_flg = true;
						app.battle_end_flg = false;
						app.scr_flg[KEY_DIR_24] = 0;
						if(japan){
							btl_msg_log_set(app,"全回復で復活！！",string.Empty, 60);
						}else{
							btl_msg_log_set(app,"Revived with full HP!", string.Empty, 60);
						}
						app.btl_auto_flg= app.btl_auto_flg_keep = false;
						if(poya_btl_auto_flg != app.btl_auto_flg){
							btl_auto_motion_chg(app);
						}
						btl_cam_alpha_tra_reset(app, 2);
						// The item is used before gems. Holding item 374 decrements scr_flg[654],
						// and only without it are 120 taken from the pending gem amount, which is
						// settled when the battle is left or retried.
						if(get_have_item_num(app,374,1) > 0){
							app.scr_flg[654]--;
						}else{
							app.btl_shouhi_agp_num += -120;
						}
						// Restarts the music stored in keep_bgm_no after the revive.
						bgm_stop(app);
						bgm_req(app, app.keep_bgm_no);
					}
				}

			}else{
				// Give up. Leads to phase 5 when the battle may be fled, otherwise to
				// KEY_DIR_ASTER after btl_hp_hensu_set.
				if(app.btl_esc_flg || (app.scr_hensu[276] != 0 && app.scr_hensu[277] != 2)){
					app.gamPha = 5;
				}else{
					app.gamPha = KEY_DIR_ASTER;
					btl_hp_hensu_set(app);
				}
				app.fade_cnt = 5;
				// pha_btl_ini sets map_op_del_flg after freeing images, so the "set1" and "set"
				// images are reloaded once here before leaving. The flag is cleared so the reload
				// is not repeated.
				if(app.map_op_del_flg == true){
					image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, 120);
					image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 460, KEY_DIR_4, 120);
					app_image_load();
					app.map_op_del_flg = false;
				}
				// Settles the pending gem amount from any earlier revives in this battle.
				if(app.btl_shouhi_agp_num != 0){
					kakin_dat_add(app, app.btl_shouhi_agp_num,1);
					app.btl_shouhi_agp_num = 0;
				}
			}
			// Retry and give-up both discard this battle's rewards, combo counts and spawned
			// objects. A revive keeps them, since the battle goes on.
			if(app.selAsk != 0){
				app.skl_combo_draw_num_sub = app.skl_combo_num = app.skl_combo_draw_num = 0;
				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				app.btl_mayose_emy_cnt = 0;

				for(m = 0;m < app.btl_chr_max;m++){
					// Enemy entries follow player entries in the character range, while
					// btl_efe_obj_id_emy starts at the first enemy. For example, with btl_ply_max
					// 4, m = 4 is enemy slot 0. Each destroy raises res_unload_req_flg.
					if(m >= app.btl_ply_max && app.btl_efe_obj_id_emy[m - app.btl_ply_max] != null){
						UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[m - app.btl_ply_max]);
						app.btl_efe_obj_id_emy[m - app.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}
				if(app.lboss_gokou_id != null){
					UnityEngine.Object.Destroy(app.lboss_gokou_id);
					app.lboss_gokou_id = null;
					GSYS.res_unload_req_flg = 1;
				}
				if(app.lboss_gokou_id2 != null){
					UnityEngine.Object.Destroy(app.lboss_gokou_id2);
					app.lboss_gokou_id2 = null;
					GSYS.res_unload_req_flg = 1;
				}
				efe_all_reset(0, 0);
			}
			// Clearing this returns q_select to input handling on the next frame.
			app.efe_draw_flg = 0;
		}

		// Rows are 82 pixels apart. For m = 1, the window top is 174 + 82 − 7 + 82 = 331 and the
		// text y is 186 + 82 + 82 = 350.
		if(app.q_active2 == 0){
			setFont(0,KEY_DIR_12);
			for(m = 0;m < 3;m++){
				int rgb,flg2;
				int hoso_flg;
				rgb = 0;
				flg2 = 8;
				hoso_flg = 1;
				__setColor(app, 0xFFFFFF);
				// The row under the cursor is drawn yellow with an outline, flag bit 16384 and
				// hoso_flg bit 4.
				if(m == app.selAsk){
					rgb = 3;
					flg2 |= 16384;
					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);
					hoso_flg |= 4;
				}

				if(m == 0){
					// Row 0 is greyed, and loses bit 4 even under the cursor, when it cannot be
					// afforded without item 374 or when llboss_death_flg is set. This matches the
					// test used when the row is confirmed.
					if(kakin_dat_get(app) + app.btl_shouhi_agp_num < KEY_ALL_WORK_IDX && get_have_item_num(app,374,1) == 0 || app.llboss_death_flg == true){
						if(m == app.selAsk){
							hoso_flg &= ~4;
						}
						__setColor(app, 0x808080);
					}
				}

				// The hosei flag is off only while the window and its key area 14+m are placed,
				// then set back to 1.
				app.sys_key_req_hosei_flg = 0;
				window_draw(app, 80,174+(m * 82)-7+82,800,65, flg2, rgb, 100);
				sys_key_req(14+m,80,184+(m * 82)-9+82,800,KEY_DIR_MOVE,1,2);
				app.sys_key_req_hosei_flg = 1;

				// Uses the same flee condition as the give-up branch, so the third row names what
				// giving up will actually do.
				if(app.btl_esc_flg || (app.scr_hensu[276] != 0 && app.scr_hensu[277] != 2)){
					if(japan){
						if(get_have_item_num(app,374,1) > 0 && m == 0){
							drawString_sub(app, retry_str[3],480,186+(m * 82)+82,hoso_flg);
						}else{
							drawString_sub(app, retry_str[m],480,186+(m * 82)+82,hoso_flg);
						} 
					}else{
						if(get_have_item_num(app,374,1) > 0 && m == 0){
							drawString_sub(app, e_retry_str[3],480,186+(m * 82)+82,hoso_flg);
						}else{
							drawString_sub(app, e_retry_str[m],480,186+(m * 82)+82,hoso_flg);
						} 
					}
				}else{
					if(japan){
						if(get_have_item_num(app,374,1) > 0 && m == 0){
							drawString_sub(app, retry_str2[3],480,186+(m * 82)+82,hoso_flg);
						}else{
							drawString_sub(app, retry_str2[m],480,186+(m * 82)+82,hoso_flg);
						} 
					}else{
						if(get_have_item_num(app,374,1) > 0 && m == 0){
							drawString_sub(app, e_retry_str2[3],480,186+(m * 82)+82,hoso_flg);
						}else{
							drawString_sub(app, e_retry_str2[m],480,186+(m * 82)+82,hoso_flg);
						} 
					}
				}
			}
			setFont(0,KEY_DIR_10);
		}
	}

	/// <summary>
	/// Copies the first 2000 scr_flg and 6000 scr_hensu entries, plus the battle field, into the
	/// mem_ arrays that btl_retry reads, and marks this as a fresh start rather than a retry.
	/// </summary>
	private void btl_retry_data_init(GameLib app)
	{

		int m;
		for(m = 0;m < 2000;m++){
			app.mem_flg_btl[m] = app.scr_flg[m];
		}
		for(m = 0;m < 6000;m++){
			app.mem_hensu_btl[m] = app.scr_hensu[m];
		}
		app.mem_scr_btl_field = app.scr_btl_field;
		app.btl_retry_flg = 0;
	}

	/// <summary>
	/// Puts back the arrays saved by btl_retry_data_init and reenters battle setup through
	/// KEY_DIR_MOVE with btl_retry_flg set. It then frees the objects, textures and status effects
	/// that setup creates again.
	/// </summary>
	private void btl_retry(GameLib app)
	{

		int m;
		for(m = 0;m < 2000;m++){
			app.scr_flg[m] = app.mem_flg_btl[m];
		}
		for(m = 0;m < 6000;m++){
			app.scr_hensu[m] = app.mem_hensu_btl[m];
		}
		app.gamPha = KEY_DIR_MOVE;
		app.scr_btl_field = app.mem_scr_btl_field;
		bgm_stop(app);
		app.btl_retry_flg = 1;
		// A mayose battle is retried with auto play forced off, and the current mayose_btl_chk is
		// kept for the rerun.
		if(app.mayose_btl_flg == true){
			bool poya_btl_auto_flg = app.btl_auto_flg;
			app.btl_auto_flg = app.btl_auto_flg_keep = false;
			if(poya_btl_auto_flg != app.btl_auto_flg){
				btl_auto_motion_chg(app);
			}
			app.mayose_btl_retry_flg = true;
			app.mayose_btl_chk_keep = app.mayose_btl_chk;
		}

		// Objects 126..129 are kept only while shadows are in use and scr_hensu[317] is 171.
		// Objects 8..11 and textures 108..111 are always freed.
		for(m = 0; m < 4; m++){
			deleteGameObjectRec( 8+m );
			if(app.shadow_use_flg == false){
				deleteGameObjectRec( 126+m );
			}else if(app.scr_hensu[317] != 171){
				deleteGameObjectRec( 126+m );
			}
			deleteTexRec(108+m);
		}

		// Each of the 12 status-effect objects is deactivated before Destroy, which takes effect
		// at the end of the frame, and its slot is nulled.
		for(m = 0;m < 12;m++){
			if(app.btl_efe_obj_id_ijou[m] != null){
				app.btl_efe_obj_id_ijou[m].active = false; 
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[m]);
				app.btl_efe_obj_id_ijou[m] = null;
			}
		}

		gobj2d_tbl[1].transform.localScale = new Vector3(1.0f,1.0f,1.0f);

	}

	/// <summary>
	/// Returns 1 as soon as any of the 3000 btl_tag_set_tbl entries equals tag, and 0 when none
	/// does.
	/// </summary>
	private int tag_sel_chk(GameLib app, int tag)
	{

		int m;
		int ret = 0;
		for(m = 0;m < 3000;m++){
			if(app.btl_tag_set_tbl[m] == tag){
				ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// With time −1, returns 1 while any party member still has an animation or count above 0 on
	/// any of the four level-up tracks. With any other time, returns 1 only if some member's
	/// track-0 animation equals it exactly.
	/// </summary>
	private int party_lvup_ani_end_chk(GameLib app, int time)
	{

		int m;
		int ret = 0;
		for(m = 0;m < app.btl_ply_max;m++){
			if(time == -1){
				if(app.lvup_ani[0][m] > 0 || app.lvup_cnt[0][m] > 0
					|| app.lvup_ani[1][m] > 0 || app.lvup_cnt[1][m] > 0
					|| app.lvup_ani[2][m] > 0 || app.lvup_cnt[2][m] > 0
					|| app.lvup_ani[3][m] > 0 || app.lvup_cnt[3][m] > 0){
						ret = 1;
						break;
				}
			}else{
				if(app.lvup_ani[0][m] == time){
					ret = 1;
					break;
				}
			}
		}
		return ret;

	}

	/// <summary>
	/// Mode 0 returns 1 if any party member has a nonzero now_get_skill_max. Other modes return how
	/// many members have get_skill_tbl_idx at or past that value.
	/// </summary>
	private int party_skill_get_chk(GameLib app, int mode)
	{

		int m;
		int ret = 0;

		if(mode == 0){
			for(m = 0;m < app.btl_ply_max;m++){
				if(now_get_skill_max(app,m) != 0){
					ret = 1;
					break;
				}
			}
		}else{
			for(m = 0;m < app.btl_ply_max;m++){
				if(app.get_skill_tbl_idx[m] >= now_get_skill_max(app,m)){
					ret ++;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// For each of KEY_DIR_16 characters, sets the six move and four rotate request slots to −1 and
	/// their stored vectors and quaternions to zero and identity.
	/// </summary>
	private void mov_rol_req_reset(GameLib app)
	{

		int m,tmp;
		for(m = 0;m < KEY_DIR_16;m++){
			for(tmp = 0;tmp < 6;tmp++){
				app.btl_chr_trans_req[m,tmp] = -1;
			}
			for(tmp = 0;tmp < 2;tmp++){
				app.btl_chr_trans_reqf[m,tmp].x = 0.0f;
				app.btl_chr_trans_reqf[m,tmp].y = 0.0f;
				app.btl_chr_trans_reqf[m,tmp].z = 0.0f;
			}
		}
		for(m = 0;m < KEY_DIR_16;m++){
			for(tmp = 0;tmp < 4;tmp++){
				app.btl_chr_rotate_req[m,tmp] = -1;
			}
			for(tmp = 0;tmp < 2;tmp++){
				app.btl_chr_rotate_reqf[m,tmp] = Quaternion.identity;
			}
		}
	}

	/// <summary>
	/// Returns 1 when the cap in scr_hensu[840 + chr + mode * 8] is at or below lv. For example,
	/// chr 2 with mode 1 reads slot 850, so a cap of 20 stops level 20.
	/// </summary>
	private int lv_up_cap_chk(GameLib app, int chr, int lv, int mode)
	{

		int ret = 0;
		if(app.scr_hensu[840 + chr + mode * 8] <= lv){
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Looks up a level value hzk for the skill's user, then adjusts pow by mode. Mode 0 adds
	/// pow·hzk/40, so 100 with hzk 20 gives 150. Mode 1 adds hzk/2, and mode 2 adds hzk/6. Mode 3
	/// takes away pow·hzk/100, so 100 with hzk 30 gives 70, and hzk 98 or more gives 0. chr −1
	/// gives hzk 0, and otomon_zukan_flg returns pow unchanged.
	/// </summary>
	private int bskill_pw_get(GameLib app, int chr, int skl_idx,int pow,int mode)
	{

		int hzk = 0;
		if(chr == -1 && app.otomon_zukan_flg == false){
		}else if(chr < 6 && app.otomon_zukan_flg == false){
			// Skills 69..100 use one shared value per skill, and skills below 45 use a
			// per-character value at 3050 + chr·45.
			if(69 <= skl_idx && skl_idx < 101 ){
				hzk = app.scr_hensu[1155 + (skl_idx-69)];
			}else if(skl_idx < 69){
				if(skl_idx < 45){
					hzk = app.scr_hensu[3050 + chr * 45 + skl_idx];
				}else{
					// Skills 45..68 take the mean of the values of the two actions in
					// main_koudou_data. For example, 20 and 10 give 15. A second actor numbered 6
					// or more uses the companion level at 3629 instead.
					hzk = app.scr_hensu[3050 + (app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[0,0]]]) * 45 + app.main_koudou_data[0,3]];
					if(app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[1,0]]] < 6){
						hzk += app.scr_hensu[3050 + (app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[1,0]]]) * 45 + app.main_koudou_data[1,3]];
					}else{
						hzk += app.scr_hensu[3629 + app.scr_hensu[248 + (app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[1,0]]] - 6)]];
					}
					hzk = hzk / 2;
				}
			}
		}else if(app.otomon_zukan_flg == false){
			// Characters 6 and up use their companion's level, capped at (level value + 1) / 5 of
			// the matched party entry. For example, 49 caps it at 10.
			hzk = app.scr_hensu[3629 + app.scr_hensu[248 + (chr - 6)]];
			if(hzk > (app.scr_hensu[738 + app.scr_hensu[1050 + btl_tairetu_idx_get2(app,chr) - 3]] + 1)/5){
				hzk = (app.scr_hensu[738 + app.scr_hensu[1050 + btl_tairetu_idx_get2(app,chr) - 3]] + 1)/5;
			}
		}else{
			hzk = 0;
		}

		// Integer arithmetic throughout, so small products round down. For example, pow 10 with
		// hzk 3 in mode 0 gains 30/40 = 0.
		if(app.otomon_zukan_flg == false){
			if(mode == 0){
				pow += (pow * hzk)/40;
			}else if(mode == 1){
				pow += (hzk / 2);
			}else if(mode == 2){
				pow += (hzk / 6);
			}else if(mode == 3){
				pow -= (pow * hzk)/100;
				if(hzk + 1 >= 99){
					pow = 0;
				}
			}
		}

		return pow;
	}

	/// <summary>
	/// Gives one experience point, or more with item 368, to the skill's level counter for the
	/// character at idx. It converts full costs from skl_next_exp_tbl into levels and shows one
	/// level-up effect per call.
	/// </summary>
	private void bskill_exp_add(GameLib app, int idx, int skl_idx)
	{

		int tidx;
		int bclv = 3050;
		int bit = -1;
		short dat = 1;

		tidx = app.scr_hensu[1050 + app.btl_chr_area[idx]];

		if(tidx < 6){
			// bit stays −1 for any case not listed, and that skips everything. Skills 45..68 pass
			// the experience on to both source actions instead of keeping any.
			if(45 <= skl_idx && skl_idx < 69 || 101 <= skl_idx && skl_idx < 113){
				bit = 0;
			}else if(69 <= skl_idx){
				bclv = 1155 + (skl_idx - 69);
				bit = 1195 + (skl_idx - 69);
			}else if(skl_idx < 45){
				bclv = 3050 + tidx * 45 + skl_idx;
				bit = 3290 + tidx * 45 + skl_idx;
			}
			// Rows whose [3] is 11 or 9 never gain experience.
			if(bit != -1 && skill_data_tbl[skl_idx][3] != 11 && skill_data_tbl[skl_idx][3] != 9){
				app.blvup_efe_req_flg = false;
				// Each recursive call resets blvup_efe_req_flg, so each of the two actions can
				// show its own effect.
				if(45 <= skl_idx && skl_idx < 69){
					bskill_exp_add(app,app.main_koudou_data[0,0],app.main_koudou_data[0,3]);
					bskill_exp_add(app,app.main_koudou_data[1,0],app.main_koudou_data[1,3]);
				}else if(app.scr_hensu[bclv] + 1 < 99){
					if(get_have_item_num(app,368,1) > 0){
						dat += (short)(dat * get_have_item_num(app,368,1));
					}
					app.scr_hensu[bit] += (short)(dat * (app.debBSklExpFlg+1));
					// A large gain can cross several levels here. Each pass pays one cost, so 7
					// points at cost 3 give 2 levels with 1 left over.
					while(skl_next_exp_tbl[skl_idx] <= app.scr_hensu[bit]){
						app.scr_hensu[bit] -= skl_next_exp_tbl[skl_idx];
						app.scr_hensu[bclv]++;
						// Only the first level of the call shows an effect: effect 197 on the
						// actor during battle phase 4, otherwise 2D request 87.
						if(app.blvup_efe_req_flg == false){
							app.blvup_efe_req_flg = true;
							if(app.battle_flg && app.btl_pha == 4){
								efe_pos_set(app,idx,0);
								effect_request2(197,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],0,0,1.0f,new Vector3(0,0,0),new Vector3(0,0,0));
							}else{
								draw_2d_req_init(app);
								draw_2d_req(app, 87, 500 + screen_ofx, 490 + screen_ofy, 0);
							}
						}
						// Once the next level would reach 99, leftover points are dropped and the
						// loop ends.
						if(app.scr_hensu[bclv] + 1 >= 99){
							app.scr_hensu[bit] = 0;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Mode 2 takes idx as the character number itself, while other modes map a battle index
	/// through btl_chr_area. It marks every skill in the weapon type's group whose [7] is at most
	/// level + 1. Only mode 0 also queues it for the party member's new-skill list.
	/// </summary>
	private void bskill_master_chk(GameLib app, int idx, int mode)
	{

		int m,tmp;
		int w;
		int h;
		if(mode == 2){
			tmp = idx;
		}else{
			tmp = app.scr_hensu[1050 + app.btl_chr_area[idx]];
		}
		if(tmp < 6){
			h = get_wep_type(app,tmp,0);
			// Learned skills are kept as bit m+1 of a 15-entry bit field at 602 + character·15, so
			// each skill is marked once. A full list of KEY_DIR_16 entries drops the display entry
			// but still sets the bit.
			for(m = skl_start_tbl[4 + h];m < skl_start_tbl[4 + h] + skl_max_tbl[4 + h];m++){
				if(app.scr_hensu[738 + tmp] + 1 >= skill_data_tbl[m][7] && sint_bit_get(app,app.scr_hensu,602 + tmp*15,15,m+1) == 0){
					sint_bit_set(app,app.scr_hensu,602 + tmp*15, 15, m+1,1);
					if(mode == 0){
						w = now_get_skill_max(app,idx);
						if(w < KEY_DIR_16){
							app.btl_get_skill[idx][w] = (short)(m+1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Spends the attribute points at 426 + chr + h_zoku·8 on levels above the stored level plus
	/// cnt pending, and returns the new pending count. For example, stored level 9, cnt 0 and 100
	/// points pay 36 and then 44, leaving 20, which is short of 52, so it returns 2.
	/// </summary>
	private int magic_lv_up_chk(GameLib app, int chr, int h_zoku,int cnt, int mode)
	{
		int tmp = 1;
		// Hitting 99 or the lv_up_cap_chk cap zeroes the points and stops. This is checked both
		// before paying and after each level gained, so no points stay stored at the cap.
		while(app.scr_hensu[426 + chr + h_zoku * 8] >= ply_next_skill_lv[app.scr_hensu[896 + chr + (h_zoku) * 8] + cnt]){
			if((app.scr_hensu[896 + chr + (h_zoku) * 8] + cnt + 1 >= 99) || (lv_up_cap_chk(app,chr,app.scr_hensu[896 + chr + (h_zoku) * 8] + cnt + 1, mode) != 0)){
				app.scr_hensu[426 + chr + h_zoku * 8] = 0;
				break;
			}else{
				app.scr_hensu[426 + chr + h_zoku * 8] -= ply_next_skill_lv[app.scr_hensu[896 + chr + (h_zoku) * 8] + cnt];
				cnt += tmp;
			}
			if((app.scr_hensu[896 + chr + (h_zoku) * 8] + cnt + 1 >= 99) || (lv_up_cap_chk(app,chr,app.scr_hensu[896 + chr + (h_zoku) * 8] + cnt + 1, mode) != 0)){
				app.scr_hensu[426 + chr + h_zoku * 8] = 0;
				break;
			}
		}
		return cnt;
	}

	/// <summary>
	/// Sums ace_soubi_chk results for the character's equipment. Column 1 of the attribute's row
	/// and of row 3 count below level 99, and column 0 of both also counts below KEY_DIR_ANA_ALL.
	/// For attribute 3 the same row counts twice.
	/// </summary>
	private int zoku_exp_get(GameLib app, int chr, int zoku, int lv)
	{
		int[,] etbl = {
			{230,231},		//zen
			{232,233},		//hiz
			{234,235},		//bak
			{237,238},		//kai
		};
		int ret = 0;

		if(lv < 99){
			ret += ace_soubi_chk(app, btl_tairetu_idx_get(app, chr),etbl[zoku,1]) + ace_soubi_chk(app, btl_tairetu_idx_get(app, chr),etbl[3,1]);
			if(lv < KEY_DIR_ANA_ALL){
				ret += ace_soubi_chk(app, btl_tairetu_idx_get(app, chr),etbl[zoku,0]) + ace_soubi_chk(app, btl_tairetu_idx_get(app, chr),etbl[3,0]);
			}
		}
		return ret;

	}

	/// <summary>
	/// Adds attribute points for num rounds to a living party character and records the pending
	/// level-ups on four lvup_cnt tracks, one per mask slot.
	/// </summary>
	private void skl_point_dat_set(GameLib app, int idx, int num)
	{

		int m,tmp,cnt,lv;
		int zok_max = 0;
		int lv_up_flg;
		int[] tmp_zok_tbl = {0, 1, 2, 3};
		int[] tmp_zok_tbl_idx = {0, 1, 2, 3};
		int[]	s_zok_mask_idx = {864, 865, 866, 867};

		tmp = app.scr_hensu[1050 + app.btl_chr_area[idx]];
		if(btl_chr_hp_get(app,idx) > 0 && (app.btl_chr_flg[idx] & 0x00080000) == 0 && tmp < 6){
			cnt = 0;
			// Packs the attributes whose mask slot at 864 + character·4 + m is not −1 into the
			// front of tmp_zok_tbl, keeping each slot number in tmp_zok_tbl_idx. For example,
			// masks {2, −1, 0, −1} give attributes {2, 0} on tracks {0, 2} with cnt 2.
			for(m = 0;m < 4;m++){
				tmp_zok_tbl[m] = -1;
				if(app.scr_hensu[s_zok_mask_idx[m] + tmp * 4] != -1){
					tmp_zok_tbl_idx[cnt] = m;
					tmp_zok_tbl[cnt++] = app.scr_hensu[s_zok_mask_idx[m] + tmp * 4];
				}
			}
			// Each round, the pending count on the track is passed to the cap check and to
			// magic_lv_up_chk. Only the increase is added, so rounds do not count the same levels
			// twice.
			for(m = 0;m < num;m++){

				zok_max = 0;

				for(lv = 0;lv < cnt;lv++){
					if(tmp_zok_tbl[lv] != -1){
						zok_max = app.lvup_cnt[tmp_zok_tbl_idx[lv]][idx];
						// The track number is also the cap mode, so each track is capped by its
						// own set of scr_hensu entries.
						if(lv_up_cap_chk(app,tmp,app.scr_hensu[896 + tmp + (tmp_zok_tbl[lv]) * 8] + 1 + zok_max,tmp_zok_tbl_idx[lv]) == 0){
							lv_up_flg = zoku_exp_get(app,tmp,tmp_zok_tbl[lv],app.scr_hensu[896 + tmp + (tmp_zok_tbl[lv]) * 8] + 1 + zok_max);
							app.scr_hensu[426 + tmp + tmp_zok_tbl[lv] * 8] += (short)lv_up_flg;
							app.lvup_cnt[tmp_zok_tbl_idx[lv]][idx] += (sbyte)(magic_lv_up_chk(app,tmp,tmp_zok_tbl[lv],zok_max,tmp_zok_tbl_idx[lv]) - zok_max);
						}
						zok_max++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Subtracts num from the two-slot remaining-points value at 746 + character·2, counts the
	/// level-ups this causes into lvup_cnt[0][i], and returns how many this call added. For
	/// example, level 10 with 20 remaining and num 80 reaches −60, then −5 after adding 55, then 55
	/// after adding 60, and returns 2.
	/// </summary>
	private int exp_dat_set(GameLib app, int i, int num)
	{

		int lvup_cnt = 0;
		int tidx = app.scr_hensu[1050 + app.btl_chr_area[i]];
		if(btl_chr_hp_get(app,i) > 0 && (app.btl_chr_flg[i] & 0x00080000) == 0 && tidx < 6){
			sint_add(app, app.scr_hensu, 746 + (tidx*2), -num);
			// A remainder of exactly 0 also grants a level. At 998 the remainder is set to 0 and
			// no more levels are added.
			while(sint_get(app,app.scr_hensu, 746 + (tidx*2)) <= 0 ){
				if(app.scr_hensu[738 + tidx] + app.lvup_cnt[0][i] >= 998){
					sint_set(app,app.scr_hensu, 746 + (tidx*2), 0 );
					break;
				}else{
					app.lvup_cnt[0][i]++;
					// Levels below 98 refill from ply_next_lv, and higher ones from the clamped
					// ply_next_lv2 index.
					if(app.scr_hensu[738 + tidx] + app.lvup_cnt[0][i] < 98){
						sint_add(app, app.scr_hensu, 746 + (tidx*2), ply_next_lv[app.scr_hensu[738 + tidx] + app.lvup_cnt[0][i]] );
					}else{
						// Sums from 98 to 198 share index 0 because the division rounds toward
						// zero.
						int index = (app.scr_hensu[738+tidx]+app.lvup_cnt[0][i]-99)/100;
						if (index < 0) { index = 0; }
						else if (index >= ply_next_lv2.Length) { index = ply_next_lv2.Length - 1; }
						sint_add(app, app.scr_hensu, 746 + (tidx * 2), ply_next_lv2[index] );
					}
				}
				lvup_cnt += 1;
			}
			// Keeps a running total of points, capped at 999999999.
			sint_add(app, app.scr_hensu, 808 + (tidx*2), num);
			if(sint_get(app, app.scr_hensu, 808 + (tidx*2)) > 999999999){
				sint_set(app, app.scr_hensu, 808 + (tidx*2), 999999999);
			}
		}
		return lvup_cnt;
	}

	/// <summary>
	/// Gives companion experience. Item 369 gives every companion outside the party that many
	/// points, raising levels at once. Companions listed as 2 in the six entries at 3530 also level
	/// at once through otomo_exp_dat_set2. The two companions in the party gain num plus the item
	/// count as pending levels on lvup_cnt track 0.
	/// </summary>
	private void otomo_exp_dat_set(GameLib app, int num)
	{

		int m;
		int t = btl_tairetu_idx_get2(app,6);
		int s = btl_tairetu_idx_get2(app,7);
		int i;
		int tmp = get_have_item_num(app,369,1);
		// When neither companion slot is in the battle formation, every one of the 38 companions
		// gains the item points, including those named at 248 and 249.
		if(tmp != 0){
			for(m = 0;m < 38;m++){
				if((app.scr_hensu[248] != m && app.scr_hensu[249] != m) || (t == -1 && s == -1)){
					if(app.scr_hensu[3629 + m] + 1 < 99){
						app.scr_hensu[3667 + m] -= (short)tmp;
						while(app.scr_hensu[3667 + m] <= 0 ){
							if(app.scr_hensu[3629 + m] >= 98){//=99
								app.scr_hensu[3667 + m] = 0;
								break;
							}else{
								app.scr_hensu[3629 + m]++; 
								if(app.scr_hensu[3629 + m] < otomon_next_lv.Length){
									app.scr_hensu[3667 + m] += otomon_next_lv[app.scr_hensu[3629 + m]];	
								}
							} 
						}
					}
				}
			}
		}

		// The entry at 3536 holds a companion number plus one, so 0 means none.
		for(m = 0;m < 6;m++){
			if(app.scr_hensu[3530 + m] == 2 && app.scr_hensu[3536 + m] > 0){
				otomo_exp_dat_set2(app,app.scr_hensu[3536 + m]-1,num);
			}
		}
		// Party companions get the item bonus on top of num. They must be alive and below level
		// 99, and they level only up to 98 counting pending levels.
		num += get_have_item_num(app,369,1);
		for(i = 0;i < 2;i++){
			t = btl_tairetu_idx_get2(app,6 + i);
			if(t != -1){
				s = btl_tidx_get(app,6 + i);
				if(btl_chr_hp_get(app,s) > 0 && app.scr_hensu[3629 + app.scr_hensu[248 + i]] + 1 < 99){
					app.scr_hensu[3667 + app.scr_hensu[248 + i]] -= (short)num;
					while(app.scr_hensu[3667 + app.scr_hensu[248 + i]] <= 0 ){
						if(app.scr_hensu[3629 + app.scr_hensu[248 + i]] + app.lvup_cnt[0][s] >= 98){
							app.scr_hensu[3667 + app.scr_hensu[248 + i]] = 0;
							break;
						}else{
							app.lvup_cnt[0][s]++;
							if(app.scr_hensu[3629 + app.scr_hensu[248 + i]] + app.lvup_cnt[0][s] < otomon_next_lv.Length){
								app.scr_hensu[3667 + app.scr_hensu[248 + i]] += otomon_next_lv[app.scr_hensu[3629 + app.scr_hensu[248 + i]] + app.lvup_cnt[0][s]];
							}
						} 
					}
				}
			}
		}

	}

	/// <summary>
	/// Raises one companion's level at once. For example, level 0 with 2 remaining and 5 points
	/// reaches −3, becomes level 1 with 0, then level 2 with 3 remaining, because a remainder of 0
	/// still levels.
	/// </summary>
	private void otomo_exp_dat_set2(GameLib app, int otmo_idx, int num)
	{

		if(app.scr_hensu[3629 + otmo_idx] + 1 < 99){
			app.scr_hensu[3667 + otmo_idx] -= (short)num;
			while(app.scr_hensu[3667 + otmo_idx] <= 0 ){
				if(app.scr_hensu[3629 + otmo_idx] >= 98){//=99
					app.scr_hensu[3667 + otmo_idx] = 0;
					break;
				}else{
					app.scr_hensu[3629 + otmo_idx]++; 
					if(app.scr_hensu[3629 + otmo_idx] < otomon_next_lv.Length){
						app.scr_hensu[3667 + otmo_idx] += otomon_next_lv[app.scr_hensu[3629 + otmo_idx]];	
					}
				} 
			}
		}
	}
	/// <summary>
	/// Marks each skill in attribute h_zoku's group that the stored attribute level now meets and
	/// that is not learned yet. Only party members at battle indices below btl_ply_max get it added
	/// to their new-skill list.
	/// </summary>
	private void magic_master_chk(GameLib app, int idx, int h_zoku)
	{

		int m,tmp,w;

		tmp = app.scr_hensu[1050 + app.btl_chr_area[idx]];

		for(m = skl_start_tbl[h_zoku];m < skl_start_tbl[h_zoku] + skl_max_tbl[h_zoku];m++){
			// Rows with a negative [7] are never learned this way. A [7] of 0 is met at any level.
			if(skill_data_tbl[m][7] >= 0 && skill_data_tbl[m][7] <= app.scr_hensu[896 + tmp + h_zoku * 8] + 1 && sint_bit_get(app,app.scr_hensu,602 + tmp*15,15,m+1) == 0){
				sint_bit_set(app, app.scr_hensu,602 + tmp*15, 15, m+1,1);
				if(idx < app.btl_ply_max){
					w = now_get_skill_max(app,idx);
					if(w < KEY_DIR_16){
						app.btl_get_skill[idx][w] = (short)(m+1);
					}
				}
			}
		}

	}

	/// <summary>
	/// Empties the new-skill lists and their read positions for all six party entries.
	/// </summary>
	private void get_skill_tbl_clear(GameLib app)
	{

		int m,tmp;
		for(m = 0;m < 6;m++){
			app.get_skill_tbl_idx[m] = 0;
			for(tmp = 0;tmp < KEY_DIR_16;tmp++){
				app.btl_get_skill[m][tmp] = 0;
			}
		}
	}

	/// <summary>
	/// Sets up entry into battle. It saves the retry snapshot, frees map and control images, forces
	/// a garbage collection and matches the loaded character models to the count stored in
	/// sys_save.
	/// </summary>
	private void pha_btl_ini(GameLib app)
	{

		int m;
		btl_chr_obj_layer_reset();
		GSYS.route_ctrl_init(1);
		ply_next_pos_init(app);
		shared_data.sys_window_flg |= KEY_DIR_18;
		shared_data.key_spr_not_draw = 1;
		// The snapshot is taken before battle setup changes any flags, so a retry restores the
		// state from before this battle.
		btl_retry_data_init(app);
		ctl_img_free(app);
		map_chr_img_free(app);
		keep_read_tex_name_reset();
		image_delete(app,11);
		image_delete(app,KEY_DIR_MOVE);
		image_delete(app,KEY_DIR_25);
		image_delete(app,KEY_DIR_31);
		app_image_delate(app);
		app.map_op_del_flg = true;
		GSYS.res_unload_req_flg = 1;
		// Only a layer-1 zoom other than 1.0 is saved, so a saved value stays in place when the
		// zoom is already 1.0.
		if(layer_zoom[1] != 1.0f){
			app.bk_layer_zoom = layer_zoom[1];
			layer_zoom[1] = 1.0f;
		}
		
		draw_now_loading(app,app.sysTim,b_icade_col_par_get());
		app.gamPha = KEY_DIR_MOVE;
		// The second collection reclaims objects whose finalizers ran during
		// WaitForPendingFinalizers.
		System.GC.Collect() ;
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect() ;
		// Models above the stored count are deleted, and missing ones are loaded with their
		// animator set to speed 1.5. For example, going from 3 to 5 loads cha/cha03 and cha/cha04.
		if(app.def_chr_obj_num > app.sys_save[KEY_DIR_29]){
			for(m = app.sys_save[KEY_DIR_29];m < app.def_chr_obj_num;m++){
				deleteGameObjectRec(m);
			}
		}else if(app.def_chr_obj_num < app.sys_save[KEY_DIR_29]){
			for(m = app.def_chr_obj_num;m < app.sys_save[KEY_DIR_29];m++){
				GSYS.fbx_data_read(m,"cha/cha0"+m,"fbx");
				UnityEngine.Animator w = GSYS.cobj_data_obj[m].GetComponent<UnityEngine.Animator>();
				w.runtimeAnimatorController = (UnityEngine.RuntimeAnimatorController)GSYS.loadResourceRuntimeAnimatorController("cha/player0"+m);
				w.speed = 1.5f;
			}
		}
		app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
	}

}
