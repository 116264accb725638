/*
 * Per-frame touch and key input for the game: sys_touch_ctrl replays buffered touch events into
 * the button handlers and zeroes the analog direction when the move control is cancelled, then
 * key_ctrl merges that direction with button keys and runs _key_set followed by _key_make to build
 * the trigger masks on a GameLib. Back and menu events only deposit bits into the static
 * backKeyTrg and menuKeyTrg, which _key_make consumes and clears on its next run. Drag areas are
 * configured with drag_area_set or drag_area_set_sub and polled with drag_ctrl each frame, which
 * returns a key code for taps and flicks or movement offsets for drags. The drag button helpers
 * read the same per-id arrays to report list selection and motion state.
 */
using UnityEngine;

//static自分宣言#define : global#define
public partial class gameSystem {
	
	//キー
	public const int KEY_DIR_2 = 0x0010;	
	public const int KEY_DIR_3 = 0x0011;	
	public const int KEY_DIR_4 = 0x0012;	
	public const int KEY_DIR_5 = 0x0013;	
	public const int KEY_DIR_6 = 0x0014;	
	public const int KEY_DIR_10 = 0x0018;	
	public const int KEY_DIR_13 = 0x001b;	
	public const int KEY_DIR_14 = 0x001c;	
	public const int KEY_DIR_16 = 0x001e;	
	/// <summary>
	/// Row of sys_button_key used by sys_touch_ctrl for the move control; columns 4 to 7 are read
	/// as x, y, width and height, and -1 in column 4 disables the check.
	/// </summary>
	public const int KEY_DIR_MOVE = 0x0031;
	/// <summary>
	/// Bit that onKeyEventBack posts into backKeyTrg while a dialog is open or ret_sel_flg is set.
	/// </summary>
	public const long _KEY_DIR_SELECT = 0x400;
	/// <summary>
	/// Bit posted for the soft button by onKeyEventBack; isTapReturn tests it against the release
	/// mask.
	/// </summary>
	public const long _KEY_DIR_SOFT1 = 0x100;
	/// <summary>
	/// Any of these bits in gameLibWork.joy clears old_key in key_ctrl and cancels a tracked drag
	/// in drag_ctrl.
	/// </summary>
	public const long DEF_KEY_MOVE = 0xc9;
	
	/// <summary>
	/// Added to every drag area origin in drag_area_set_sub, so the stored rectangles are compared
	/// directly with touch positions in drag_ctrl.
	/// </summary>
	private int screen_ofx;
	private int screen_ofy;
	
	/// <summary>
	/// Alternates 0 and 1: sys_touch_ctrl processes the buffer it named last frame and clears the
	/// other one for new input.
	/// </summary>
	public static int sys_touch_swap;
	public static int sys_touch_now_idx;
	
	public static int key_reset_buff_idx;
	
	//キー情報
	public static long backKeyTrg;
	/// <summary>
	/// Pending back bits: while non-zero, isKeyEventBack returns false and onKeyEventBack moves
	/// them into backKeyTrg.
	/// </summary>
	public static long backKeyChk;
	public static long menuKeyTrg;
	public static long menuKeyChk;
	
	/// <summary>
	/// Set by _key_make for one frame when a back trigger arrived and backKeyPadFlg had been raised
	/// by onKeyEventBack.
	/// </summary>
	public static byte backKeyOnFlg;
	public static byte backKeyPadFlg;
	
	public static long in_key_work;
	public static long out_key_work;
	
	
	/// <summary>
	/// Held at 1 for the body of sys_touch_ctrl and 0 otherwise.
	/// </summary>
	public volatile int key_ctrl_move_flg;
	
	private int pinch_flg;
	
	/// <summary>
	/// Must be non-zero for onKeyEventBack to move game_end_flg from 0 to 1.
	/// </summary>
	private byte back_enable_flg;
	
	
	//タッチ配列
	private int[] flick_time;
	
	//ドラッグエリア定義ワーク
	private int[] drag_set_flg;				//ドラッグエリアセットフラグ
	/// <summary>
	/// Every drag_ array is indexed by drag id; drag_area_init, drag_area_reset and drag_area_clr
	/// loop over ids 0 to 2.
	/// </summary>
	private int[] drag_area_x;				//ドラッグエリアｘ座標
	private int[] drag_area_y;				//ドラッグエリアｙ座標
	private int[] drag_area_wh;				//ドラッグエリア幅
	private int[] drag_area_ht;				//ドラッグエリア高さ
	private int[] drag_area_x2;				//ドラッグエリアｘ座標
	private int[] drag_area_y2;				//ドラッグエリアｙ座標
	private int[] drag_area_wh2;				//ドラッグエリア幅
	private int[] drag_area_ht2;				//ドラッグエリア高さ
	/// <summary>
	/// -1 means no touch is anchored; drag_ctrl anchors it at the first qualifying contact and sets
	/// it back to -1 on release.
	/// </summary>
	private int[] drag_start_x;				//最初にタッチされてからの移動量横計算用
	/// <summary>
	/// -1 lets any finger start the area; once set, only that finger index qualifies and the second
	/// rectangle is used for tracking.
	/// </summary>
	private int[] drag_idx;					//フリック移動中のタッチインデックス番号
	private int[] drag_mode;				//ドラッグ動作モード　０＝通常、１＝ドラッグ開始済み
	private int[] drag_time;				//ドラッグ開始時間（ドラッグ開始からのフレーム数）
	private int[] drag_key_area_max;		//キー入力可能エリアの数（０＝キー入力なし）
	private int[] drag_key_area_xlen;		//キー入力可能エリアの横個数
	private int[] drag_key_area_addx;		//キー入力可能エリアの横間隔
	private int[] drag_key_area_addy;		//キー入力可能エリアの縦間隔
	private int[] drag_key_area_width;		//キー入力可能エリアの幅
	private int[] drag_key_area_height;		//キー入力可能エリアの高さ
	private int[] drag_key_area_ofx;			//キー入力可能エリアのｘオフセット
	private int[] drag_key_area_ofy;			//キー入力可能エリアのｙオフセット
	/// <summary>
	/// Marks an area for drag_area_clr, but drag_ctrl zeroes it on every call past its early
	/// returns, so only areas not polled since the reset are cleared.
	/// </summary>
	private int[] drag_reset_flg;			//ドラッグエリアのﾘｾｯﾄﾌﾗｸﾞ
	private int[] drag_end_x;				//ドラッグの際の移動量横計算用
	private int[] drag_end_y;				//ドラッグの際の移動量縦計算用
	/// <summary>
	/// Number of drag_ctrl calls that return 0 before the area responds; init and clear set it to
	/// 5.
	/// </summary>
	private int[] drag_wait;				//ドラッグエリアのリセット及びセットを行う際のウエイト値
	/// <summary>
	/// Absolute offset given to drag_ctrl_start_pos_set, subtracted from the flick distance in
	/// drag_ctrl.
	/// </summary>
	private int[] drag_sub_dist_x;			//ドラッグの際に引く計算用ベースベクトル横
	private int[] drag_sub_dist_y;			//ドラッグの際に引く計算用ベースベクトル縦
	
	//ドラッグボタン管理ワーク
	private int[] drag_btn_mode;			//選択枠の移動モード（０＝通常、１＝リスト端どまり、２＝リスト端から少し戻ったところ）
	private int[] drag_btn_stat;			//選択枠の状態（０＝停止中、１＝横に移動中、２＝縦に移動中）
	private int[] drag_btn_width;			//ボタンの横のサイズ
	private int[] drag_btn_height;			//ボタンの縦のサイズ
	private int[] drag_btn_list_all_num;	//リストの総数
	private int[] drag_btn_retu;			//横列
	private int[] drag_btn_gyo;			//縦列
	private int[] drag_btn_idx;			//現在選択中の枠（０＝レベル、１＝オプションプレビュー）
	private int[] drag_btn_add_idx;		//移動先選択枠
	private int[] drag_btn_spdx;			//横スクロール移動量
	private int[] drag_btn_spdy;			//縦スクロール移動量
	private int[] drag_btn_addx;			//リストの移動計算用横スクロール量
	private int[] drag_btn_addy;			//リストの移動計算用縦スクロール量
	private int[] drag_btn_hoseix;			//指でフリックした場合の微妙なオフセット補正値計算用横
	private int[] drag_btn_hoseiy;			//指でフリックした場合の微妙なオフセット補正値計算用縦
	private int[] drag_btn_hosei_addx;	//指でフリックした場合の微妙なオフセット補正値作成用横
	private int[] drag_btn_hosei_addy;	//指でフリックした場合の微妙なオフセット補正値作成用縦
	private int[] drag_btn_add_posx;		//選択枠移動量計算用横
	private int[] drag_btn_add_posy;		//選択枠移動量計算用そう
	

	

	
	//タッチパネルバッファ
	public static int[] sys_touch_off_cnt = new int[2];
	//タッチレバー装置管理用バッファ
	//ボタン検出用キー配列
	//          ： 判定矩形左上（Ｘ）
	//          ： 判定矩形左上（Ｙ）
	//          ： 判定矩形右下（Ｘ）
	//          ： 判定矩形右下（Ｙ）
	
	public static long old_ev_time;
	/// <summary>
	/// Cleared at the start of every sys_touch_ctrl.
	/// </summary>
	public static int key_up_down_flg;
	
	//タッチキーの１フレーム最終判定処理
	private void sys_touch_ctrl() {
		int i;				//【GBA】r3
		int cont_sw;		//【GBA】r4
		int j;				//【GBA】r5
		int lx;				//【GBA】r6
		int ly;				//【GBA】r7
		int rx;				//【GBA】r8
		int ry;				//【GBA】r9
		
		// Counts calls of sys_touch_ctrl.
		old_ev_time++;
		
		key_up_down_flg = 0;
		key_ctrl_move_flg = 1;
		// Takes the buffer filled since the previous call; the counters of the other buffer are
		// zeroed below so it can receive new input.
		sys_touch_now_idx = sys_touch_swap;
		if ((++sys_touch_swap) >= 2) {
			sys_touch_swap = 0;
		}
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		in_key_work = 0;
		out_key_work = 0;
		key_reset_buff_idx = 0;
		
		//-------------------------------------------------------------
		//タッチ開始、移動、回収を呼ぶ前に基本値を設定する
		//-------------------------------------------------------------
		i = 0;
		// Column 0 of each entry selects start (0), move (1) or end (2); columns 1 and 2 are the
		// coordinates, and entries with any other kind are skipped.
		while (i < sys_touch_on_cnt[sys_touch_now_idx]) {
			if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0) {		//何もなしから始まった
				sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			} else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1) {	//何かあるかも
				sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			} else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2) {	//何もないで終了
				sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			}
			i++;
		}
		
		if (sys_button_key[KEY_DIR_MOVE,4] != -1) {
			lx = (int)sys_button_key[KEY_DIR_MOVE,4];
			ly = (int)sys_button_key[KEY_DIR_MOVE,5];
			rx = lx + (int)sys_button_key[KEY_DIR_MOVE,6];
			ry = ly + (int)sys_button_key[KEY_DIR_MOVE,7];
			cont_sw = last_move_chk(lx, ly, rx, ry);
			// If last_move_chk gives -1, or gives 0 while a direction is still set, the direction,
			// its old values and both sys_on_key_buff slots are zeroed so no stale direction
			// survives.
			if (cont_sw == -1 || (cont_sw == 0 && shared_data.analog_key_dir_flg != 0)) {	//ピンチイン中もしくは操作不可タイプの場合は０の入力を行う
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
				j = 0;
				while (j < 2) {
					sys_on_key_buff[j] = 0;
					j++;
				}
			}
		}
		key_ctrl_move_flg = 0;
	}
	
	//return有効かどうかを返す
	private bool isTapReturn() {
		// Tests up_key, the release mask, not the held mask.
		return isTapButton(_KEY_DIR_SOFT1);
	}
	
	//メニューPHASEキーを押したかどうかを返却
	private bool isTapMenu() {
		// Any bit of this mask present in up_key counts as a menu tap.
		long KEY_DIR_15 = 0x3FFFFFFFC000L;
		return isTapButton(KEY_DIR_15);
	}
	
	//キーGet関数
	private bool isTapButton(long key) {
		bool stat = false;
		
		if ((gameWork.up_key & key) != 0) {
			stat = true;
		}
		
		return stat;
	}
	
	
	/// <summary>
	/// Order matters: soft-label flags, buffer swap, analog direction, sensor, then sys_key_ctrl,
	/// _key_set and _key_make, because each step reads what the one before wrote.
	/// </summary>
	private void key_ctrl() {
		int key_chk;
		long
		ret_key,
		up_key;				//【GBA】スタック
		
		// Takes slot 0 of the analog gauge work.
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		
		// Cleared every frame and rebuilt from the current labels; isKeyEventBack and
		// onKeyEventBack read these flags.
		gameLibWork.menu_return[0]= 0;
		gameLibWork.menu_return[1]= 0;
		gameLibWork.menu_end[0]= 0;
		gameLibWork.menu_end[1]= 0;
		
		// A null label leaves both flags 0; slot 0 accepts one more return label than slot 1.
		if (gameLibWork.soft_label[0] != null) {
			if ((gameLibWork.soft_label[0] == "戻る")
				|| (gameLibWork.soft_label[0] == "やめる")) {
				gameLibWork.menu_return[ 0 ] = 1;
			}
			if(gameLibWork.soft_label[ 0 ]=="終了") {
				gameLibWork.menu_end[ 0 ] = 1;
			}
			
			if ((gameLibWork.soft_label[0] == "BACK")) {
				gameLibWork.menu_return[0] = 1;
			}
			if(gameLibWork.soft_label[ 0 ]=="EXIT") {
				gameLibWork.menu_end[ 0 ] = 1;
			}
		}
		if (gameLibWork.soft_label[1] != null) {
			if(gameLibWork.soft_label[1]=="戻る") {
				gameLibWork.menu_return[ 1 ] = 1;
			}
			if(gameLibWork.soft_label[ 1 ]=="終了") {
				gameLibWork.menu_end[ 1 ] = 1;
			}
			
			if(gameLibWork.soft_label[1 ]=="BACK") {
				gameLibWork.menu_return[ 1 ] = 1;
			}
			if(gameLibWork.soft_label[ 1 ]=="EXIT") {
				gameLibWork.menu_end[ 1 ] = 1;
			}
		}
		
		//sys_touch_ctrlで加工した値を使うために、かなり乱暴ですが、現在のバッファ位置と入れ替えています
		key_chk = sys_key_buff_idx_chg();
		
		// A 0 from chk_key_req_ana drops the analog direction before it is copied into
		// gameWork.key.
		if (chk_key_req_ana()==0) {
			shared_data.analog_key_dir_flg=0;
		}
		
		//片向きセンサー処理呼び出し
		sys_katamui_sensor_ctrl();
		gameWork.key = shared_data.analog_key_dir_flg;
		
		// -1 from sys_key_ctrl discards the frame: direction, keys, triggers and the release mask
		// are all zeroed before _key_set.
		if ((ret_key = sys_key_ctrl(key_chk, out up_key)) == unchecked((long)-1L)) {		//デフォルトの設定に従ってキー情報を設定
			shared_data.analog_key_dir_flg = 0;
			gameWork.key		= 0;	
			gameWork.key_trg	= 0;
			gameLibWork.joyTrg	= 0;
			gameLibWork.joyNowTrg = 0;
			ret_key				= 0;
			up_key				= 0;
		}
		// Button keys are OR-ed onto the analog direction copied earlier.
		gameWork.key |= ret_key;	//レバー配置の時にアナログレバー方向と二重登録してしまうためここで別バッファへ
		gameWork.up_key = up_key;
		// Must run before _key_make, which reads joy and joyOffTrg.
		_key_set(gameLibWork, gameWork.key, gameWork.up_key);
		
		_key_make(gameLibWork);
		gameWork.key_trg	= gameLibWork.joyTrg;
		// Counts down one per frame and stops at 0.
		if (shared_data.not_sel_cnt > 0) {	shared_data.not_sel_cnt --;	}
		//バックキーが押された時の対応
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0) {
			// Clears old_key while any DEF_KEY_MOVE bit is held.
			old_key = 0;
		}
	}
	
	public void _key_set(GameLib app, long now_key, long up_key) {
		// Keeps last frame's joy in joyKeyOld before it is replaced.
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}
	
	public void _key_make(GameLib app) {
		long keyNow = app.joy;
		// Press edge: joyOld 0b0011 and keyNow 0b0110 give (0b0101 & 0b0110) = 0b0100.
		app.joyTrg = ( keyNow ^ app.joyOld ) & keyNow;	//トリガー設定(押された瞬間)
		
		// Held now or last frame; with the same example joyAdd is 0b0111.
		app.joyAdd = keyNow | app.joyOld;//連続トリガー設定
		app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;	//(押された瞬間)
		
		backKeyOnFlg = 0;
		// backKeyPadFlg is cleared right after, so the flag needs a fresh onKeyEventBack call each
		// frame.
		if(backKeyTrg != 0 && backKeyPadFlg != 0){
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;
		
		// joyNowTrg keeps the press edge; joyTrg is then replaced by released bits also held in
		// joy, plus the posted back and menu bits.
		app.joyNowTrg = app.joyTrg;
		app.joyTrg = (app.joyOffTrg & (app.joy));
		app.joyTrg = (app.joyTrg | backKeyTrg);
		// Back and menu triggers are consumed once and cleared so they fire for a single frame.
		backKeyTrg = 0;
		
		app.joyTrg = (app.joyTrg | menuKeyTrg);
		menuKeyTrg = 0;
		
		app.joyJustTrg = app.joyTrg;
		
		// While input is blocked every output is zeroed and joy_wait is set to 2; on the first
		// unblocked frame it drops to 1 and still suppresses, and input passes on the frame it
		// reaches 0.
		if( gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0 ) {		//キー入力禁止中なら
			app.joyTrg		= 0;
			app.joy			= 0;
			app.joy_wait	= 2;
			app.joyAdd		= 0;
			app.joyAddTrg	= 0;
			app.joyNowTrg	= 0;
		} else if( app.joy_wait > 0 ) {		//キートリガが来たが除去期間になっていたら
			app.joy_wait--;
			if( app.joy_wait > 0 ) {
				app.joyTrg		= 0;
				app.joy			= 0;
				app.joyAdd		= 0;
				app.joyAddTrg	= 0;
				app.joyNowTrg	= 0;
			}
		}
		
		// joyOld stores the unsuppressed keyNow, so a key held through suppression gives no press
		// edge afterwards, while joyAddOld stores the zeroed joyAdd.
		app.joyAddOld = app.joyAdd;
		app.joyOld = keyNow;
	}
	
	//戻るキーを押せる状態かどうかを返す
	public bool isKeyEventBack() {
		//同期中選択不能
		if(gameLibWork.menu_return[0] == 1) {
			return false;
		}
		if(gameLibWork.menu_return[1] == 1) {
			return false;
		}
		//ダイアログ
		if (gameLibWork.dialogFlg != 0) {
			return false;
		}
		// Blocked when either the KEY_DIR_2 bit of mnuFlg with selMnu 7 and selSys 0, or
		// clr_save_flg, holds while sys_menu_pha is KEY_DIR_13 or KEY_DIR_14.
		if(((((gameLibWork.mnuFlg & KEY_DIR_2) != 0)	//確認ダイアログ
		&& (gameLibWork.selMnu == 7 && gameLibWork.selSys == 0))
		|| gameLibWork.clr_save_flg != 0)							//データ消しを選択してかつ
		&& (gameLibWork.sys_menu_pha == KEY_DIR_13 || gameLibWork.sys_menu_pha == KEY_DIR_14)
		) {
			return false;
		}
		// A back trigger still pending also blocks a new one.
		if(backKeyChk != 0) {
			return false;
		}
		return true;
	}
	
	//戻るキー（ENTERキー）を押す
	public void onKeyEventBack(int mode) {
		//下画面からソフトボタンで決定されている
		if(gameLibWork.c_menu_return[0] == KEY_DIR_3) {
			// Returns before backKeyPadFlg is set, so nothing is recorded for this call.
			return;
		}
		
		int working;
		working = 0;
		
		//同期中ならSOFTボタンを返す
		if (gameLibWork.menu_return[0] == 1) {
			// The chain takes only the first match: slot 0 return, slot 1 return, dialog or
			// ret_sel_flg, pending backKeyChk, then the mode 0 handling.
			backKeyTrg |= _KEY_DIR_SOFT1;
			working = 1;
		//下画面なら
		} else if (gameLibWork.menu_return[ 1] == 1) {
			backKeyTrg |= 0x200;
			working = 1;
		//ダイアログ選択中ならキャンセルする
		} else if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0) {
			backKeyTrg |= _KEY_DIR_SELECT;
			working = 1;
		} else if (backKeyChk != 0) {
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			working = 1;
		} else if (mode == 0) {
			
			if (working == 0 && isEnableEventCanselSelect()) {
				backKeyTrg |= _KEY_DIR_SOFT1;
				working = 1;
			}
			
			//次のフレームあたりでゲーム終了
			if (working == 0) {
				// First back press with back enabled starts game end and suppresses keys: joy_wait
				// 3 gives two blocked frames in _key_make.
				if (gameLibWork.game_end_flg == 0 && back_enable_flg != 0) {
					gameLibWork.game_end_flg = 1;
					gameLibWork.joy_wait = 3;
				} else if (gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5) {
					gameLibWork.game_end_flg = 4;
					if (gameLibWork.gamPha == 7) {
						sys_key_work_init();
						check_dem_key_csr_pos_set(gameLibWork.selNum, -1);
						gameLibWork.gamPha = 6;
					}
				}
				// Checked after the update, so the sound plays for the value just set, for example
				// 4, but not for 1.
				if(gameLibWork.game_end_flg > 1) {
					snd_req_sub(gameLibWork, KEY_DIR_10,1);
				}
			}
		}
		// Set on every path that gets past the first return, including mode not 0 with nothing
		// posted; _key_make clears it.
		backKeyPadFlg = 1;
	}
	
	//メニュー
	public void onKeyEventMenu() {
		// Moves the pending menu bits once; _key_make ORs them into joyTrg and clears them.
		if(shared_data.menuKeyChk != 0) {
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}
	}
	
	//ドラッグエリア初期化
	public void drag_area_init() {
		int i;			//【GBA】r3
		
		i = 0;
		// Unlike drag_area_clr this clears all three ids whatever their flags, and drag_wait 5
		// makes drag_ctrl ignore each area for 5 calls.
		while (i < 3) {
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			drag_start_x[i] = -1;		//初期化しておかないと飛んでしまう
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;
			drag_wait[i] = 5;
			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
			i++;
		}
	}
	
	//ドラッグエリアリセット
	public void drag_area_reset() {
		// Only marks the areas; drag_area_clr does the clearing.
		for (int goto_idx = 0; goto_idx < 3; goto_idx++) {
			drag_reset_flg[goto_idx] = 1;
		}
	}
	
	//ドラッグエリア初期化
	public void drag_area_clr() {
		int i;			//【GBA】r3
		
		i = 0;
		while (i < 3) {
			// Clears touch state and the key area count but keeps the stored rectangles and key
			// area layout.
			if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1) {
				drag_set_flg[i] = 0;
				drag_start_x[i] = -1;		//初期化しておかないと飛んでしまう
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				drag_wait[i] = 5;
				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
			}
			i++;
		}
		
	}
	
	//ドラッグの際のウエイト設定
	public void drag_ctrl_wait_set(int drag_id, int wait) {
		// Counted down by one per drag_ctrl call while above 0.
		drag_wait[drag_id] = wait;
	}
	
	//スタート座標セット
	public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy) {
		int i, x, y, w, h;				//【GBA】r6r7r8r9
		
		// Acts only while a touch is already anchored on this area.
		if (drag_start_x[drag_id] != -1) {
			x = drag_area_x[drag_id];
			y = drag_area_y[drag_id];
			w = drag_area_wh[drag_id];
			h = drag_area_ht[drag_id];
			
			i = 0;
			for (; i < 3; i++) {
				if (
				    (touch_pos_x[i] != -1)											//押されている
				    && (last_touch_pos_x[i] == -1)									//前フレームには押されていない
				    && ((drag_idx[drag_id] == -1) || (drag_idx[drag_id] == i))			//指定のドラッグエリアではない（押されている指に対しての指定か全指に対しての指定）
				    && (drag_idx[drag_id] != -1 && touch_pos_x[i] > x && touch_pos_x[i] <x + w && touch_pos_y[i] > y && touch_pos_y[i] < y + h)	//干渉チェック判定(指定されたｘ座標、ｙ座標内に触れているかどうか)
				) {
					break;
				}
			}
			if (i < 3) {
				//干渉エリア判定にひっかかった場合
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;
				drag_sub_dist_x[drag_id] = 0;
				drag_sub_dist_y[drag_id] = 0;
				if (ofx != 0 || ofy != 0) {
					if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i]) >= 5) {
						drag_mode[drag_id] = 1;
						drag_sub_dist_x[drag_id] = ofx;
						if (drag_sub_dist_x[drag_id] < 0) {
							drag_sub_dist_x[drag_id] *= -1;
						}
						drag_sub_dist_y[drag_id] = ofy;
						if (drag_sub_dist_y[drag_id] < 0) {
							drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}
	
	//ドラッグエリア設定
	//ドラッグ開始位置の場所と、リアルタイム確認用の場所は同じ
	public void drag_area_set(int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max,
			      int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy) {
		
		// Uses the same rectangle for starting a touch and for tracking an owned finger.
		drag_area_set_sub(drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy) ;
	}
	
	//ドラッグエリア設定(引数多すぎのため改修中)
	public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht, 
				  int x2, int y2, int wh2, int ht2,
			      int key_area_ofx, int key_area_ofy, int key_area_max,
			      int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy) {
		// Clears the reset mark but leaves drag_wait and the anchored touch as they were.
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		//現在の表示がgx座標がオフセットされているところで動作しているためその分を足し込んでいます
		drag_area_x[drag_id] = x + screen_ofx;					//ドラッグエリアX
		drag_area_y[drag_id] = y + screen_ofy;					//ドラッグエリアY
		drag_area_wh[drag_id] = wh;							//ドラッグエリア幅
		drag_area_ht[drag_id] = ht;							//ドラッグエリア高さ
		
		drag_area_x2[drag_id] = x2 + screen_ofx;					//ドラッグエリア2X
		drag_area_y2[drag_id] = y2 + screen_ofy;					//ドラッグエリア2Y
		drag_area_wh2[drag_id] = wh2;							//ドラッグエリア2幅
		drag_area_ht2[drag_id] = ht2;							//ドラッグエリア2高さ
		
		// Key area offsets are relative to the area origin; drag_ctrl adds them to the shifted
		// origin.
		drag_key_area_max[drag_id] = key_area_max;	//キー入力可能エリアの数
		drag_key_area_xlen[drag_id] = key_area_xlen;	//キー入力可能エリアの横個数
		drag_key_area_addx[drag_id] = key_area_addx;	//キー入力可能エリアの横間隔
		drag_key_area_addy[drag_id] = key_area_addy;	//キー入力可能エリアの縦間隔
		drag_key_area_width[drag_id] = key_area_width;	//キー入力可能エリアの幅
		drag_key_area_height[drag_id] = key_area_height;	//キー入力可能エリアの高さ
		drag_key_area_ofx[drag_id] = key_area_ofx;	//キー入力可能エリアのｘオフセット
		drag_key_area_ofy[drag_id] = key_area_ofy;	//キー入力可能エリアのｙオフセット
	}
	
	//ドラッグエリア内のドラッグ制御
	public int drag_ctrl(int drag_id,					//ドラッグＩＤ
		out int move_add_pos_x, out int move_add_pos_y,  	//コレを足していけば良い
		out int key_on_area,				//ドラッグエリアにヒットした場合の番号（キー入力の作成に使用）
		out int move_ofs_x, out int move_ofs_y,		//現在の押されている場所（センサーバーの作成で使用）
		bool flick_on,					//フリック動作を行うかどうか
		int flick_time,						//フリック動作を行う時間条件
		int dist							//判定感度
	) {
		// idx and next first hold the first rectangle's width and height, and retu, gyo, retu_move
		// and gyo_move the second rectangle; idx is reused as the key area loop counter.
		int btn_x, btn_y, i, idx, max, n_add_x, n_add_y, next,	//【GBA】r3r5r6r7r8r9	【GBA】sp14/r0
		now_x, now_y,
		retu, gyo, retu_move, gyo_move;
		int ret_key = 0;
		
		move_add_pos_x = 0;
		move_add_pos_y = 0;
		key_on_area = -1;
		move_ofs_x = -1;
		move_ofs_y = -1;
		
		// Returns 0 with all outputs left at their defaults: zero movement and -1 for the area and
		// offsets.
		if (drag_set_flg[drag_id] == 0) {
			//ドラッグエリアがセットされていない
			return (0);
		}
		if (drag_wait[drag_id] > 0) {
			//ドラッグワイト動作中
			drag_wait[drag_id]--;
			return (0);
		}
		
		btn_x = drag_area_x[drag_id];
		btn_y = drag_area_y[drag_id];
		idx = drag_area_wh[drag_id];
		next = drag_area_ht[drag_id];
		
		retu = drag_area_x2[drag_id];
		gyo = drag_area_y2[drag_id];
		retu_move = drag_area_wh2[drag_id];
		gyo_move = drag_area_ht2[drag_id];
				
		// Polling an area cancels a pending drag_area_reset for it.
		drag_reset_flg[drag_id] = 0;
		
		// Clears the touch state and returns KEY_DIR_5 without reporting movement.
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0) {		//リターン or エスケープキーで入力されたらリセットする
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_idx[drag_id] = -1;
			drag_mode[drag_id] = 0;
			drag_time[drag_id] = 0;
			return (KEY_DIR_5);
		}
		
		// A finger qualifies when touch_pos_x is set, last_touch_pos_x is -1, the finger is
		// allowed, and either its first touch lies strictly inside the first rectangle or the area
		// already owns a finger and its position lies inside the second.
		for (i = 0; i < 3; i++) {
			if (
			    (touch_pos_x[i] != -1)											//押されている
			    && (last_touch_pos_x[i] == -1)									//前フレームには押されていない
			    && ((drag_idx[drag_id] == -1) || (drag_idx[drag_id] == i))			//指定のドラッグエリアではない（押されている指に対しての指定か全指に対しての指定）
			    && (first_touch_pos_x[i] > btn_x && first_touch_pos_x[i] < btn_x + idx && first_touch_pos_y[i] > btn_y && first_touch_pos_y[i] < btn_y + next		//干渉チェック判定
			    || (drag_idx[drag_id] != -1 && touch_pos_x[i] > retu && touch_pos_x[i] < retu + retu_move && touch_pos_y[i] > gyo && touch_pos_y[i] < gyo + gyo_move))	//干渉チェック判定
			) {
				break;
			}
		}
		// The area claims the finger and drag_time counts frames up to 100.
		if (i < 3) {
			//干渉エリア判定にひっかかった場合
			drag_idx[drag_id] = i;
			if (drag_time[drag_id] < 100) {
				drag_time[drag_id]++;
			}
			now_x = touch_pos_x[i];
			now_y = touch_pos_y[i];
			drag_end_x[drag_id] = now_x;
			drag_end_y[drag_id] = now_y;
			move_ofs_x = now_x - btn_x;
			move_ofs_y = now_y - btn_y;
			// The first qualifying frame only anchors the start, so movement stays 0.
			if (drag_start_x[drag_id] == -1) {
				drag_start_x[drag_id] = now_x;
				drag_start_y[drag_id] = now_y;
			} else {
				move_add_pos_x = now_x - drag_start_x[drag_id];
				move_add_pos_y = now_y - drag_start_y[drag_id];
				// Below dist the movement is reported as 0; once reached the mode stays 1 until
				// release, e.g. start (100,100) and now (103,104) report (3,4) only after that.
				if (drag_mode[drag_id] == 0) {
					if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], now_x, now_y) >= dist) {
						drag_mode[drag_id] = 1;	//ドラッグ開始
					} else {
						move_add_pos_x = 0;
						move_add_pos_y = 0;
					}
				}	
			}
			//drag_mode[drag_id]がここでは１になってる可能性がある
			ret_key = drag_mode[drag_id];
		} else {
			// No finger: a tap that never became a drag, a flick, or the end of a drag.
			if (drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1) {
				//ドラッグ開始していない場合のキー判定
				move_ofs_x = drag_end_x[drag_id] - btn_x;
				move_ofs_y = drag_end_y[drag_id] - btn_y;
				if (drag_key_area_max[drag_id] > 0) {
					//キー入力可能性エリア有り
					btn_x = btn_x + drag_key_area_ofx[drag_id];
					btn_y = btn_y + drag_key_area_ofy[drag_id];
					max = drag_key_area_max[drag_id];
					// Cell idx sits at column idx % xlen and row idx / xlen; with xlen 3, addx 40
					// and addy 30, idx 4 has origin (btn_x+40, btn_y+30) and hits when the end
					// point is strictly inside its width and height.
					for (idx = 0; idx < max; idx++) {
						if (drag_end_x[drag_id] > btn_x + idx % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id]
						    && drag_end_x[drag_id] < btn_x + idx % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id]
						    && drag_end_y[drag_id] > btn_y + idx / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id]
						    && drag_end_y[drag_id] < btn_y + idx / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id]) {
							//変化のあったキー入力可能エリアにヒット
							key_on_area = idx;
							break;
						}
					}
					// A tap on a cell returns KEY_DIR_4 with key_on_area set; a tap outside
					// returns 0.
					if (key_on_area >= 0) {
						ret_key = KEY_DIR_4;
					}
				}
			} else if (flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1) {
				//ドラッグ開始後で、条件に合っている場合のキー判定		フリック
				for (i = 0; i < 3; i++) {
					// Finds the owning finger's previous position to measure the flick.
					if (last_touch_pos_x[i] != -1 && drag_idx[drag_id] == i) {
						break;
					}
				}
				if (i < 3) {
					// Absolute distances from the anchor, reduced by the offset kept by
					// drag_ctrl_start_pos_set.
					n_add_x = drag_start_x[drag_id] - last_touch_pos_x[i];
					if (n_add_x < 0) {
						n_add_x *= -1;
					}
					n_add_y = drag_start_y[drag_id] - last_touch_pos_y[i];
					if (n_add_y < 0) {
						n_add_y *= -1;
					}
					if (drag_sub_dist_x[drag_id] != 0) {
						n_add_x -= drag_sub_dist_x[drag_id];
					}
					if (drag_sub_dist_y[drag_id] != 0) {
						n_add_y -= drag_sub_dist_y[drag_id];
					}
					// Neither axis over 20 means no flick and 0 is returned; a tie goes to the x
					// axis.
					if (n_add_x > 20 || n_add_y > 20) {
						//ある程度の移動距離がある場合
						if (n_add_x >= n_add_y) {
							//xの移動が大きい
							ret_key = 10;	//右向きで判定
							// Base 10 or 2 for x and 6 or 0x0e for y, plus 1 over 30, 2 over 70, 3
							// over 100; e.g. start x 200 and last x 80 give 120, so 10 + 3 = 13.
							if (drag_start_x[drag_id] - last_touch_pos_x[i] < 0) {
								ret_key = 2;	//左向きで判定
							}
							if (n_add_x > 100) {
								ret_key += 3;	//超早移動扱い
							} else if (n_add_x > 70) {
								ret_key += 2;	//早移動扱い
							} else if (n_add_x > 30) {
								ret_key += 1;	//ふつうの移動
							}
						} else {
							//yの移動が大きい
							ret_key = 6;	//下向きで判定
							if (drag_start_y[drag_id] - last_touch_pos_y[i] < 0) {
								ret_key = 0x000e;	//上向きで判定
							}
							if (n_add_y > 100) {
								ret_key += 3;	//超早移動扱い
							} else if (n_add_y > 70) {
								ret_key += 2;	//早移動扱い
							} else if (n_add_y > 30) {
								ret_key += 1;	//ふつうの移動
							}
						}
					}
				}
				// The total movement from anchor to last contact is also reported.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			} else if (drag_mode[drag_id] == 1) {
				//ドラッグ開始後で、条件に合っていない場合のキー判定		ドラッグ
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
				move_ofs_x = drag_end_x[drag_id] - btn_x;
				move_ofs_y = drag_end_y[drag_id] - btn_y;
			}
			// Every release path clears the touch state so the next press starts fresh; drag_end_x
			// and drag_end_y are kept.
			drag_idx[drag_id] = -1;
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_sub_dist_x[drag_id] = 0;
			drag_sub_dist_y[drag_id] = 0;
			drag_mode[drag_id] = 0;
		}
		return (ret_key);
	}
	
	//ドラッグボタン初期化
	private void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx) {
		// dsp_max is stored as drag_btn_gyo; all motion and correction values start at 0, so
		// drag_button_stat_chk reports idle until something changes them.
		drag_btn_mode[drag_id] = mode;				//リストタイプ？
		drag_btn_width[drag_id] = width;				//リストの横幅？
		drag_btn_height[drag_id] = height;			//リストの縦幅？
		drag_btn_list_all_num[drag_id] = list_all_num;		//リスト全件数？
		drag_btn_retu[drag_id] = retu;				//リストの行数？
		drag_btn_gyo[drag_id] = dsp_max;				//リストの列数？
		drag_btn_stat[drag_id] = 0;					//動作状態
		drag_btn_idx[drag_id] = idx;					//選択中のインデックス
		drag_btn_add_idx[drag_id] = 0;				//次のインデックス
		drag_btn_spdx[drag_id] = 0;					//横移動量
		drag_btn_spdy[drag_id] = 0;					//縦移動体
		drag_btn_addx[drag_id] = 0;					//横リスト位置補正値
		drag_btn_addy[drag_id] = 0;					//縦リスト位置補正値
		drag_btn_hoseix[drag_id] = 0;					//横リスト移動量
		drag_btn_hoseiy[drag_id] = 0;					//縦リスト移動量
		drag_btn_hosei_addx[drag_id] = 0;				//横リスト追加補正値
		drag_btn_hosei_addy[drag_id] = 0;				//縦リスト追加補正値
		drag_btn_add_posx[drag_id] = 0;				//リストの移動座標数
		drag_btn_add_posy[drag_id] = 0;				//リストの移動座標数
	}
	
	//ドラッグボタン現在アイテム取得
	private void drag_button_idx_chk(int drag_id, int list_start) {
		if (drag_set_flg[drag_id] == 0) {
			//ドラッグエリアがセットされていない
			return;
		}
		// Adopts list_start only when the list is at rest, so an outside index change never
		// interrupts a movement in progress.
		if (drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id]) {
			drag_btn_idx[drag_id] = list_start;
		}
	}
	
	//ドラッグボタン動作チェック
	private int drag_button_stat_chk(int drag_id) {
		int ret_sw = 0;		//【GBA】r3
		if (drag_set_flg[drag_id] == 0) {
			//ドラッグエリアがセットされていない
			return (0);
		}
		// Returns 1 when the state is neither 0 nor KEY_DIR_4, or when any speed or correction
		// value is non-zero; an unset area returns 0.
		if(!(0==drag_btn_stat[drag_id] || KEY_DIR_4==drag_btn_stat[drag_id]) || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
			ret_sw = 1;
		}
		return (ret_sw);
	}
}
