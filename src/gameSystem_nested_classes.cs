/*
 * Declares the small record types the game system keeps its tables and per-frame work in, plus two
 * classes with behaviour. ImgCtrl drives one GUITexture image through iTween moves, scales and
 * colour fades, and reads the tweened values back. CSteamBridge is a static input layer:
 * InitButton picks an input-manager name prefix per platform, and the class then either reads
 * arrow keys directly or reads prefixed pad buttons and D-pad axes. UpdateButton turns the held
 * state into per-frame down and up edge masks and counts down a wait that blocks pad input. Most
 * other classes are plain field bags whose constructors narrow int arguments to short or sbyte.
 */
using System;
using UnityEngine;
using Steamworks;

public partial class gameSystem
{
	/// <summary>
	/// Pairs a count with two pattern numbers; the int arguments are cast to short, so values
	/// outside -32768..32767 wrap.
	/// </summary>
	private class PTN_DRAW
    {
		public short cnt;
		/// <summary>
		/// Always length two, and the constructor fills both slots.
		/// </summary>
		public short[] ptn = new short[2];

		public PTN_DRAW(int _cnt, int ptn1, int ptn2)
        {
			cnt		= (short)_cnt;
			ptn[0]	= (short)ptn1;
			ptn[1]	= (short)ptn2;
		}
	};

	/// <summary>
	/// Fields start at zero or null; tbl and cut stay null until assigned.
	/// </summary>
	private class GCHR_PTN_CTRL
    {
		public short	num;
		public short	img;

		public PTN_DRAW[]	tbl;
		public short[]	    cut;
		public short    	ptn_idx;
		public short		ptn_cnt;
	};


	/// <summary>
	/// The constructor narrows typ and ini to sbyte (-128..127) and the rest to short, so larger
	/// values wrap, e.g. 200 as typ becomes -56.
	/// </summary>
	private class COBWEB_DAT
    {
		public sbyte	typ;
		public sbyte	ini;
		public short	posX;
		public short	posY;
		public short	sizX;
		public short	sizY;
		public short	ptntyp;

		public COBWEB_DAT( int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp )
        {
			typ		= (sbyte)_typ;
			ini		= (sbyte)_ini;
			posX	= (short)_posX;
			posY	= (short)_posY;
			sizX	= (short)_sizX;
			sizY	= (short)_sizY;
			ptntyp	= (short)_ptntyp;
		}	
	};

	/// <summary>
	/// Keeps the passed COBWEB_DAT array by reference, together with mapNum narrowed to short.
	/// </summary>
	private class COBWEB_TBL
    {
		public COBWEB_DAT[]	adr;
		public short		mapNum;
		public COBWEB_TBL( COBWEB_DAT[] _adr, int _mapNum )
        {
			adr		= _adr;
			mapNum	= (short)_mapNum;
		}
	}

	//共通way　ｗｏｒｋ
	private class COBWEB_TCB
    {
		/// <summary>
		/// All fields start at zero, as the class has no constructor.
		/// </summary>
		public sbyte act;
		public sbyte ptn;
		public sbyte ptn_mem;
		public sbyte par;
		public short timer;
	}


	//こころwork 
	private class COBWEB_CTRL {
		
		public sbyte	typ;
		public sbyte	ini;
		public short	ptntyp;

		public short	posX;
		public short	posY;
		public short	sizX;
		public short	sizY;

		public short	mapX;
		public short	mapY;
		public short	cntX;
		public short	cntY;
		/// <summary>
		/// Null until an array is assigned.
		/// </summary>
		public COBWEB_TCB[]	tcb;
	}




	/// <summary>
	/// Constructors with fewer than five arguments set itemEd to 0 and colIdx to -1; the
	/// parameterless one leaves every field at 0, including colIdx.
	/// </summary>
	private class ItemTbxPicChangeTbl
    {
		public int picCl, picOp, itemSt, itemEd, colIdx;
		public ItemTbxPicChangeTbl() { }
		public ItemTbxPicChangeTbl( int picCl, int picOp, int itemSt ) { this.picCl = picCl; this.picOp = picOp; this.itemSt = itemSt; this.itemEd = 0; colIdx = -1; }
		public ItemTbxPicChangeTbl( int picCl, int picOp, int itemSt, int itemEd ) { this.picCl = picCl; this.picOp = picOp; this.itemSt = itemSt; this.itemEd = itemEd; colIdx = -1; }
		public ItemTbxPicChangeTbl( int picCl, int picOp, int itemSt, int itemEd, int colIdx ) { this.picCl = picCl; this.picOp = picOp; this.itemSt = itemSt; this.itemEd = itemEd; this.colIdx = colIdx; }
	}

	/// <summary>
	/// Holds an inclusive range numSt..numEd; the one-argument constructor makes a single-value
	/// range.
	/// </summary>
	private class CheckTable {
		public int numSt, numEd;
		public CheckTable() { }
		public CheckTable( int numSt ) { this.numSt = numSt; this.numEd = numSt; }
		public CheckTable( int numSt, int numEd ) { this.numSt = numSt; this.numEd = numEd; }
		/// <summary>
		/// Inclusive on both ends, e.g. range 3..5 gives true for 3, 4 and 5.
		/// </summary>
		public bool isThere( int num ) { return num >= numSt && num <= numEd; }
		/// <summary>
		/// Returns the value after numEd; if that reaches max, type 0 clamps to max-1 and type 1
		/// wraps to min, while any other type returns numEd+1 unchanged. Example: numEd 9, min 0,
		/// max 10 gives 9 for type 0 and 0 for type 1.
		/// </summary>
		public int getNext( int type, int min = 0, int max = 0x7fffffff ) {
			int num = numEd + 1;
			if ( num >= max ) {
				switch ( type ) {
				case 0: num = max - 1;	break;
				case 1: num = min;		break;
				}
			}
			return num;
		}
		/// <summary>
		/// Mirrors getNext below the range: if numSt-1 drops under min, type 0 clamps to min and
		/// type 1 wraps to max-1. Example: numSt 0, min 0, max 10 gives 0 for type 0 and 9 for type
		/// 1.
		/// </summary>
		public int getBefore( int type, int min = 0, int max = 0x7fffffff ) {
			int num = numSt - 1;
			if ( num < min ) {
				switch ( type ) {
				case 0: num = min;		break;
				case 1: num = max - 1;	break;
				}
			}
			return num;
		}
	}


	//命令の実行順
	private class SORT_EXE
    {
		public int num;
		public int val;

		public SORT_EXE( int _num, int _val )
        {
			num = _num;
			val = _val;
		}
	}
	

	/// <summary>
	/// Mutable integer point; the parameterless constructor gives 0,0.
	/// </summary>
	private class Pos2Int {
		public int x, y;
		public Pos2Int() { x = 0; y = 0; }
		public Pos2Int( int x, int y ) { this.x = x; this.y = y; }
	}

	/// <summary>
	/// Mutable integer rectangle; the parameterless constructor zeroes all four fields.
	/// </summary>
	private class RectInt {
		public int x, y, width, height;
		public RectInt() { x = 0; y = 0; width = 0; height = 0; }
		public RectInt( int x, int y, int width, int height ) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	/// <summary>
	/// pos, sca, alp and rgb are the current values, and the Dst fields are the target of the last
	/// Req. alp is a percent (100 opaque) and rgb a packed 0xRRGGBB int.
	/// </summary>
	private class ImgCtrl
    {
		public bool act;
		public string name;
		public Pos2Int pos;
		public Pos2Int  sca;
		public int alp;
		public int rgb;
		public Color color;

		public Pos2Int posDst;
		public Pos2Int  scaDst;
		public int alpDst;
		public int rgbDst;

		public float time;
		public string easeType;

		public GameObject gobj;

		public ImgCtrl() {
			act = false;
			name = string.Empty;
			pos = new Pos2Int( 0, 0 );
			sca = new Pos2Int( 0, 0 );
			alp = 100;
			// -1 has every colour byte set, so it unpacks to white and matches what GetRGB returns
			// for opaque white.
			rgb = -1;
			color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			posDst = new Pos2Int( 0, 0 );
			scaDst = new Pos2Int( 0, 0 );
			alpDst = 100;
			rgbDst = -1;
			time = 0.0f;
			// The default ease is stored as the iTween enum name string.
			easeType = iTween.EaseType.easeOutExpo.ToString();
			gobj = null;
		}
		/// <summary>
		/// With time above zero, only the Dst fields change and iTween tweens run, so pos, sca, alp
		/// and rgb lag until MoveCalc reads them back; with time zero or below, all current fields
		/// are set at once. If no GameObject exists yet, one with a GUITexture is created and
		/// placed immediately, with no tween even when time is positive.
		/// </summary>
		public void Req( string name, Pos2Int pos, Pos2Int sca, int alp, int rgb, float time, string easeType )
        {
			// Unpacks the rgb bytes and the alp percent, e.g. rgb 0xFF8000 with alp 50 gives (1,
			// about 0.5, 0, 0.5).
			Color rgba = new Color( (float)( (rgb>>16)&0xff ) / 255.0f, (float)( (rgb>>8)&0xff ) / 255.0f, (float)( (rgb>>0)&0xff ) / 255.0f, (float)alp / 100.0f );
			// A null scale defaults to 100 by 100 before it is stored or applied.
			if ( sca == null ) { sca = new Pos2Int( 100, 100 ); }

			act = true;
			this.name = name;
			if ( time <= 0.0f ) {
				// Stores the caller's Pos2Int objects by reference, and posDst gets the same
				// object, so MoveCalc's writes to pos.x also change posDst and the caller's
				// instance.
				this.pos = pos;
				this.sca = sca;
				this.alp = alp;
				this.rgb = rgb;
				this.color = rgba;
			}
			posDst = pos;
			scaDst = sca;
			alpDst = alp;
			rgbDst = rgb;
			this.time = time;
			this.easeType = easeType;

			if ( gobj != null ) {
				if ( time > 0.0f ) {
					iTween.MoveTo( gobj, iTween.Hash(
						"x", pos.x, "y", pos.y, "easetype", easeType, "time", time
					));
					iTween.ScaleTo( gobj, iTween.Hash(
						"x", sca.x, "y", sca.y, "easetype", easeType, "time", time
					));
					iTween.ColorTo( gobj, iTween.Hash(
						"color", rgba, "easetype", easeType, "time", time
					));
				} else {
					gobj.transform.position = new Vector3( (float)pos.x, (float)pos.y, 0.0f );
					gobj.transform.localScale = new Vector3( (float)sca.x, (float)sca.y, 0.0f );
					gobj.GetComponent<GUITexture>().color = rgba;
				}
			} else {
				gobj = new GameObject();
				gobj.AddComponent<GUITexture>();
				gobj.transform.position = new Vector3( (float)pos.x, (float)pos.y, 0.0f );
				gobj.transform.localScale = new Vector3( (float)sca.x, (float)sca.y, 0.0f );
				gobj.GetComponent<GUITexture>().color = rgba;
			}
			// Runs on every call, so the object name follows the latest name.
			gobj.name = "ImgCtrl_" + this.name;
		}

		/// <summary>
		/// Packs the colour as 0xAARRGGBB; with alpha at full the top byte is 0xff, so the int is
		/// negative.
		/// </summary>
		public int GetRGBA() { return ( (int)(color.b*255.0f)&0xff ) + ( ( (int)(color.g*255.0f)&0xff )<<8 ) + ( ( (int)(color.r*255.0f)&0xff )<<16 ) + ( ( (int)(color.a*255.0f)&0xff )<<24 ); }
		/// <summary>
		/// Same packing with the top byte forced to 0xff, so opaque white returns -1.
		/// </summary>
		public int GetRGB()  { return ( (int)(color.b*255.0f)&0xff ) + ( ( (int)(color.g*255.0f)&0xff )<<8 ) + ( ( (int)(color.r*255.0f)&0xff )<<16 ) + (          0xff   <<24 ); }
		/// <summary>
		/// Alpha as a truncated percent, e.g. 0.5 gives 50.
		/// </summary>
		public int GetAlpha() { return (int)(color.a*100.0f); }

		/// <summary>
		/// Copies the GameObject's current position, scale and colour into pos, sca, color, alp and
		/// rgb, truncating floats to int; calling it each frame keeps those fields following a
		/// running tween. Does nothing without a GameObject.
		/// </summary>
		public void MoveCalc() {
			if ( gobj != null ) {
				pos.x = (int)gobj.transform.position.x;
				pos.y = (int)gobj.transform.position.y;
				sca.x = (int)gobj.transform.localScale.x;
				sca.y = (int)gobj.transform.localScale.y;
				color = gobj.GetComponent<GUITexture>().color;
				alp = GetAlpha();
				rgb = GetRGB();
			}
		}
		/// <summary>
		/// Destroys the GameObject and clears the reference, so the next Req builds a fresh one.
		/// </summary>
		public void Exit() {
			if ( gobj != null ) {
				GameObject.Destroy( gobj );
				gobj = null;
			}
		}
	}

	/// <summary>
	/// The constructor used sets type: 0 empty, 1 position, scale and colour, 2 pattern with key, 3
	/// text with font size and colours. Unset fields default to 0, and in types 0 and 3 scax, scay,
	/// alp and rgb to 100.
	/// </summary>
	private class LayoutItem {
		public int type, ptn;
		public string str;

		public int x, y, scax, scay, alp, rgb;
		public int fsize, col, dtype, cols;
		public int key;

		public LayoutItem() { type = 0; ptn = 0; str = string.Empty; x = 0; y = 0; scax = 100; scay = 100; alp = 100; rgb = 100; fsize = 0; col = 0; dtype = 0; cols = 0; key = 0; }
		public LayoutItem( int x, int y, int scax, int scay, int alp, int rgb ) { type = 1; ptn = 0; str = string.Empty; this.x = x; this.y = y; this.scax = scax; this.scay = scay; this.alp = alp; this.rgb = rgb; fsize = 0; col = 0; dtype = 0; cols = 0; key = 0; }
		public LayoutItem( int ptn, int x, int y, int scax, int scay, int alp, int rgb, int key ) { type = 2; this.ptn = ptn; str = string.Empty; this.x = x; this.y = y; this.scax = scax; this.scay = scay; this.alp = alp; this.rgb = rgb; fsize = 0; col = 0; dtype = 0; cols = 0; this.key = key; }
		public LayoutItem( string str, int x, int y, int fsize, int col, int cols, int dtype ) { type = 3; ptn = 0; this.str = str; this.x = x; this.y = y; scax = 100; scay = 100; alp = 100; rgb = 100; this.fsize = fsize; this.col = col; this.dtype = dtype; this.cols = cols; key = 0; }
	}

	public class VersionData {
		public string label;
		public int value_cnt;
		public int[] value = new int[16];

		public VersionData() { this.clear(); }
		/// <summary>
		/// Resets label and value_cnt but leaves the value array contents as they were.
		/// </summary>
		public void clear() { label = string.Empty; value_cnt = 0; }
	}

	public class CSteamBridge {

		/// <summary>
		/// Order matters: each member's int value indexes _buttonName and picks its bit through
		/// _ButtonBit, Up being bit 0 and Home bit 12.
		/// </summary>
		public enum EButton {
			Up,
			Down,
			Right,
			Left,
			A,
			B,
			X,
			Y,
			R,
			L,
			Start,
			Back,
			Home,
		}
		/// <summary>
		/// Input-manager button suffixes in EButton order. Empty entries make the pad path report
		/// false: directions come from the D-pad axes instead, and Back is read in IsBackKey.
		/// </summary>
		private static readonly string[] _buttonName = new string[] {
			string.Empty,		// Up
			string.Empty,		// Down
			string.Empty,		// Right
			string.Empty,		// Left
			"AButton",			// A
			"BButton",			// B
			"XButton",			// X
			"YButton",			// Y
			"RBButton",			// R
			"LBButton",			// L
			"StartButton",		// Start
			string.Empty,		// Back
			"HomeButton",		// Home
		};

		public CSteamBridge() {}

		public static bool IsSteamActive() { return SteamManager.Initialized; }
		/// <summary>
		/// Falls back to the Steam UI language when the game language call returns null.
		/// </summary>
		public static string GetLanguage() { 
			string language = SteamApps.GetCurrentGameLanguage();
			if ( language == null ) {
				language = SteamUtils.GetSteamUILanguage();
			}
			return language;
		}
		/// <summary>
		/// CheckCrack reports 1 only when crack_err is non-zero and crack_err_timer is zero or
		/// below; ResetCrack clears the flag but not the timer.
		/// </summary>
		public static int crack_err = 0;
		public static int crack_err_timer = 150;

		public static void ResetCrack() { crack_err = 0; }
		public static int CheckCrack() {
			if ( crack_err_timer > 0 ) { return 0; }
			if ( crack_err != 0 ) { return 1; }
			return 0;
		}

		/// <summary>
		/// Null selects the keyboard path, which reads arrow keys only; non-null prefixes the pad
		/// axis and button names, e.g. "Windows" plus "AButton" gives "WindowsAButton".
		/// </summary>
		private static string _prefix = null;
		private static string _prefixMem = null;
		/// <summary>
		/// One bit per direction, set by GetButtonDown and cleared by GetButtonUp, so a held D-pad
		/// direction yields a single down event.
		/// </summary>
		private static long   _analogFlg = 0;
		/// <summary>
		/// Frames left during which pad reads return false; UpdateButton counts it down.
		/// </summary>
		private static int    _waitTime = 0;
		/// <summary>
		/// Edge masks rebuilt by each UpdateButton call, while _button keeps the held mask between
		/// calls.
		/// </summary>
		private static int    _buttonDown = 0;
		private static int 	  _buttonUp = 0;
		private static int 	  _button = 0;
		/// <summary>
		/// Out-of-range values return false. On the keyboard path only the four arrows can be true.
		/// On the pad path a direction returns true the first time it is seen held, and not again
		/// until GetButtonUp has seen it released, so callers that poll only this method get no
		/// second press for that direction.
		/// </summary>
		public static bool GetButtonDown( EButton aButton ) {
			bool button = false;
			if ( 0 <= (int)aButton && (int)aButton <= (int)EButton.Home ) {
				if ( _prefix == null ) {
					switch ( aButton ) {
					case EButton.Up:	button = Input.GetKeyDown( KeyCode.UpArrow );	break;
					case EButton.Down:	button = Input.GetKeyDown( KeyCode.DownArrow );	break;
					case EButton.Right:	button = Input.GetKeyDown( KeyCode.RightArrow ); break;
					case EButton.Left:	button = Input.GetKeyDown( KeyCode.LeftArrow );	break;
					}
				} else {
					if ( _waitTime <= 0 ) {
						if ( 4 <= (int)aButton ) {
							if ( _buttonName[(int)aButton].Equals( string.Empty ) ) { button = false; }
							else { button = Input.GetButtonDown( _prefix + _buttonName[(int)aButton] ); }
						} else {
							if ( GetDirButton( aButton ) ) {
								if ( ( _analogFlg & _ButtonBit( aButton ) ) == 0 ) {
									_analogFlg |= _ButtonBit( aButton );
									button = true;
								}
							}
						}
					}
				}
			}
			return button;
		}

		/// <summary>
		/// For directions it returns true once, when the D-pad no longer points that way and that
		/// direction's bit in _analogFlg is set, and clears the bit.
		/// </summary>
		public static bool GetButtonUp( EButton aButton ) {
			bool button = false;
			if ( 0 <= (int)aButton && (int)aButton <= (int)EButton.Home ) {
				if ( _prefix == null ) {
					switch ( aButton ) {
					case EButton.Up:	button = Input.GetKeyUp( KeyCode.UpArrow );		break;
					case EButton.Down:	button = Input.GetKeyUp( KeyCode.DownArrow );	break;
					case EButton.Right:	button = Input.GetKeyUp( KeyCode.RightArrow );	break;
					case EButton.Left:	button = Input.GetKeyUp( KeyCode.LeftArrow );	break;
					}
				} else {
					if ( _waitTime <= 0 ) {
						if ( 4 <= (int)aButton ) {
							if ( _buttonName[(int)aButton].Equals( string.Empty ) ) { button = false; }
							else { button = Input.GetButtonUp( _prefix + _buttonName[(int)aButton] ); }
						} else {
							if ( !GetDirButton( aButton ) ) {
								if ( ( _analogFlg & _ButtonBit( aButton ) ) != 0 ) {
									_analogFlg &= ~_ButtonBit( aButton );
									button = true;
								}
							}
						}
					}
				}
			}
			return button;
		}

		/// <summary>
		/// Held state with no edge logic; during a wait the pad path returns false, but the
		/// keyboard path still reads the arrows.
		/// </summary>
		public static bool GetButton( EButton aButton ) {
			bool button = false;
			if ( 0 <= (int)aButton && (int)aButton <= (int)EButton.Home ) {
				if ( _prefix == null ) {
					switch ( aButton ) {
					case EButton.Up:	button = Input.GetKey( KeyCode.UpArrow );		break;
					case EButton.Down:	button = Input.GetKey( KeyCode.DownArrow );		break;
					case EButton.Right:	button = Input.GetKey( KeyCode.RightArrow );	break;
					case EButton.Left:	button = Input.GetKey( KeyCode.LeftArrow );		break;
					}
				} else {
					if ( _waitTime <= 0 ) {
						if ( 4 <= (int)aButton ) {
							if ( _buttonName[(int)aButton].Equals( string.Empty ) ) { button = false; }
							else { button = Input.GetButton( _prefix + _buttonName[(int)aButton] ); }
						} else {
							button = GetDirButton( aButton );
						}
					}
				}
			}
			return button;
		}

		/// <summary>
		/// Raw left-stick axis; 0 on the keyboard path.
		/// </summary>
		public static float GetAnalogX() { 
			if ( _prefix != null ) { return Input.GetAxisRaw( _prefix + "LeftStickX" ); }
			return 0.0f; 
		}
		public static float GetAnalogY() { 
			if ( _prefix != null ) { return Input.GetAxisRaw( _prefix + "LeftStickY" ); }
			return 0.0f; 
		}
		/// <summary>
		/// Checks the sign of the D-pad axes, so a diagonal reports two directions at once; false
		/// when no prefix is set.
		/// </summary>
		public static bool GetDirButton( EButton aButton ) {
			if ( _prefix != null ) {
				float dx = Input.GetAxisRaw( _prefix + "DpadX" );
				float dy = Input.GetAxisRaw( _prefix + "DpadY" );
				return ( aButton == EButton.Up    && dy > 0.0f
					  || aButton == EButton.Down  && dy < 0.0f
					  || aButton == EButton.Right && dx > 0.0f
					  || aButton == EButton.Left  && dx < 0.0f );
			}
			return false;
		}

		private static int _ButtonBit( EButton aButton ) { return ( 1 << (int)aButton ); }

		/// <summary>
		/// Android and the Windows player and editor get a prefix; other platforms stay on the
		/// keyboard path and keep the platform name in _prefixMem. Also clears the direction bits
		/// and the wait.
		/// </summary>
		public static void InitButton() {
			_prefix = null;
			_prefixMem = null;
			switch ( Application.platform ) {
			case RuntimePlatform.Android:	_prefix = "Android";	break;
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:	_prefix = "Windows";	break;
			default:	_prefixMem = string.Empty + Application.platform;	break;
			}
			_analogFlg = 0;
			_waitTime = 0;
		}
		/// <summary>
		/// Builds the down and up masks by comparing GetButton with the held mask from the previous
		/// call, e.g. A held now but not before sets its bit in _buttonDown. Because GetButton is
		/// false on the pad path during a wait, held pad buttons give an up edge when a wait begins
		/// and a down edge after it ends.
		/// </summary>
		public static void UpdateButton() {
			_buttonDown = 0;
			_buttonUp = 0;

			for ( EButton i = EButton.Up; i <= EButton.Home; ++i ) {
				int bit = _ButtonBit( i );
				if ( GetButton( i ) ) {
					if ( ( _button & bit ) == 0 ) {
						_buttonDown |= bit;
					}
					_button |= bit;
				} else {
					if ( ( _button & bit ) != 0 ) {
						_buttonUp |= bit;
					}
					_button &= ~bit;
				}
			}

			// The wait is decremented after the scan, so SetWait(1) blocks pad input for exactly
			// the next UpdateButton scan.
			if ( _waitTime > 0 ) {
				--_waitTime;
			}
		}

		/// <summary>
		/// Negative waits are clamped to 0.
		/// </summary>
		public static void SetWait( int aWait ) {
			_waitTime = aWait;
			if ( _waitTime < 0 ) {
				_waitTime = 0;
			}
		}
		public static bool IsWait() { return ( 0 < _waitTime ); }
		/// <summary>
		/// These read the masks from the last UpdateButton call, not the live input.
		/// </summary>
		public static bool IsButtonDown( EButton aButton ) { return ( ( _buttonDown & _ButtonBit( aButton ) ) != 0 ); }
		public static bool IsButtonUp( EButton aButton ) { return ( ( _buttonUp & _ButtonBit( aButton ) ) != 0 ); }
		public static bool IsButton( EButton aButton ) { return ( ( _button & _ButtonBit( aButton ) ) != 0 ); }
		public static int getButton() { return _button; }

		/// <summary>
		/// Escape, Delete and Backspace count on every platform; the pad back button counts only
		/// when a prefix is set, and the wait does not block it.
		/// </summary>
		public static bool IsBackKey() {
			if ( Input.GetKeyDown( KeyCode.Escape ) || Input.GetKeyDown( KeyCode.Delete ) ) {
				return true;
			}

			if (Input.GetKeyDown(KeyCode.Backspace)) {
				return true;
			}

			if ( _prefix != null && Input.GetButtonDown( _prefix + "BackButton" ) ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns an alpha that follows a sine over aFrameCnt frames, between 20 and 100 and
		/// centred on 60. Example: aFrameCnt 60 with sysTim plus offset 15 gives phase 0.25, sin of
		/// 90 degrees, so 100. aFrameCnt must be non-zero, as integer modulo by zero throws.
		/// </summary>
		public static int GetBlinkAlpha( int aFrameCnt, int aOffset = 0 ) {
			gameSystem.GameLib gameLib = gameLibWork;
			float radian = (float)( ( gameLib.sysTim + aOffset ) % aFrameCnt ) / (float)aFrameCnt;
			int alpha = 60 + (int)( Math.Sin( radian * 360.0f * Math.PI / 180.0 ) * 40 );
			return alpha;
		}

	}



	/// <summary>
	/// Flat holder of shared system state whose arrays have fixed sizes set here; key_disp_ofs
	/// starts as eleven null references until KeyOfs objects are stored in it.
	/// </summary>
	private class SHARED_DATA
    {
		public long menuKeyChk;
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public float sound_main_vol;
		public int sound_init_flg;
		public int se_not_req;
		public int sound_all_stop_flg;
		public int _soundFlg;
		public int bgm_no;
		public int bgm_wait;
		public int offwidth;
		public int offheight;
		public int err_code;
		public int enable_vol;
		public int dialog_put_flg;
		public int crack_flg;
		public int spc_record_flg;
		public int touch_sensor_flg;
		public int sys_key_req_wait;
		public int analog_gage_y;
		public int analog_key_dir_idx_old;
		public int spr_req_cnt;
		public int frate_high;
		public int system_nor_font;
		public int system_small_font;
		public int system_font;
		public int sys_window_flg;
		public int syswindow_key_on_wait;
		public int chr_key_icon_flg;
		public int key_spr_not_draw;
		public int not_chg_bgm;
		public int menu_select_flg;
		public int StringEdgeFlg;
		public int texture_spr_zoom;
		public int main_menu_flg;
		public int menu_str_num;
		public int menu_spr_start_no;
		public int sys_spc_col_flg;
		public int sys_2d_ofs_x;
		public int sys_2d_ofs_y;
		public int fill_tex_no;
		public int map_write_texture;
		public int old_color_r;
		public int old_color_g;
		public int old_color_b;
		public int old_color_a;
		public int now_col;
		public int draw_string_add_x;
		public int code_string_add_x_w;
		public int sys_flag_3gs;
		public int dl_file_per;
		public int dl_file_mode;
		public int chg_bgm;
		public int scr_bgm_stop;
		public int menu_one_select;
		public int _cur_sel_wait;
		public int _selNum;
		public int _cur_next;
		public int _cur;
		public int not_sel_cnt;
		public int key_off_stop_cnt;
		public int menu_timer;
		public int key_deg;
		public int efe_pri;
		public int eve_skip_adr;
		public int kyu_timer;
		public int btl_scr_ofs_x;
		public int btl_scr_ofs_x_sub;
		public int btl_scr_ofs_spd;

		public short menu_ply_idx;
		public short cut_cen_idx;
		public short draw_counter;
		public short efe_req_idx_start;
		public sbyte alpha_mode;
		public sbyte back_shake;
		public sbyte precious_menu_flg;
		public sbyte result_menu_flg;
		public sbyte pause_flg;
		public sbyte scr_bgm_set_flg;
		public sbyte system_key_wait;
		public bool gamIniFlg;
		public sbyte sprite_hanten_flg;
		public sbyte effect_data_num;
		public sbyte now_effect_draw_flg;
		public sbyte efe_chr_draw_flg;
		public sbyte wait_ofs;
		public sbyte draw_3d_flg;
		public sbyte effect_req_cnt;

		public int[] all_img = new int[256];
		public int[] analog_gage_x_w = new int[4];
		public int[] analog_gage_y_w = new int[4];
		public int[] sys_tex_font = new int[14];
		public short[] efe_tex_center = new short[436];
		public short[] efe_buff_data_x = new short[200];
		public short[] efe_buff_data_y = new short[200];
		public short[] efe_buff_data_z = new short[200];
		public short[] efe_buff_data_flg = new short[200];
		public short[,] menu_spr_ptn = new short[4, 4];
		public KeyOfs[] key_disp_ofs = new KeyOfs[11];
		public short[] one_draw_efe_idx = new short[35];
		public short[] efe_buff_data_efe_no = new short[200];
	}

	private class KeyOfs
    {
		public short ofsX;
		public short ofsY;
        public KeyOfs() { }
    }
	private class KeyPos
    {
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ofsX;
		public short ofsY;
		public short hitX;
		public short hitY;
		public short minX;
		public short minY;
		public short maxX;
		public short maxY;
		public short areaL;
		public short areaR;
		public short areaU;
		public short areaD;
		public short[] rendou;
		/// <summary>
		/// Narrows every int argument to short and keeps rendou by reference, so later changes to
		/// that array show through.
		/// </summary>
		public KeyPos( int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou )
        {
			this.posX	= (short)posX;
			this.posY	= (short)posY;
			this.sizX	= (short)sizX;
			this.sizY	= (short)sizY;
			this.ofsX	= (short)ofsX;
			this.ofsY	= (short)ofsY;
			this.hitX	= (short)hitX;
			this.hitY	= (short)hitY;
			this.minX	= (short)minX;
			this.minY	= (short)minY;
			this.maxX	= (short)maxX;
			this.maxY	= (short)maxY;
			this.areaL	= (short)areaL;
			this.areaR	= (short)areaR;
			this.areaU	= (short)areaU;
			this.areaD	= (short)areaD;
			this.rendou	= rendou;
		}
	};
	private class FontStrReqPos {
		public float x, y, r, b;
		public Color col;
		public int flg;
		public string str;
		public int cx, cy, cw, ch;
		public int font_idx;
		public FontStrReqPos() { }
	}

	public class KATAMUKI
    {
		public float x;
		public float y;
		public float z;
		public int init_wait;

		/// <summary>
		/// All values start at zero.
		/// </summary>
		public KATAMUKI() { x = y = z = 0.0f; init_wait = 0; }
	}
	public class GameWork
    {
		public long analog_key_dir_flg, analog_key_dir_flg_old;
		public int analog_key_dir_idx, analog_key_dir_idx_old;
		public int key_deg;
		public int key_dis;
		public int analog_gage_x, analog_gage_y, analog_gage_x_w, analog_gage_y_w;
		public string msg;
		public long key_buff;
		public long key;
		public long key_trg;
		public long key_cnter;
		public long key_cnt;
		public int gameMode;

		public long up_key;
		
		/// <summary>
		/// Sets the analog direction and gauge fields to zero; the other fields keep C#'s default
		/// of zero or null.
		/// </summary>
		public GameWork() { analog_key_dir_flg = analog_key_dir_flg_old = 0; analog_key_dir_idx = analog_key_dir_idx_old = 0; analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0; }
	};


	/// <summary>
	/// Plain request record with no constructor; ani_name starts null.
	/// </summary>
	public class ObjAniReq {
		public int obj_idx, mode, wait;
		public float fade_time;
		public string ani_name;
	};

}
