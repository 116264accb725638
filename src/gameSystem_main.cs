using UnityEngine;

/// <summary>
/// The public door the Unity side (GameMain) uses: init once at start-up, paint once a frame.
/// paint_sub and the initialisers are private, and nothing in the game calls the initialisers.
/// </summary>
public partial class gameSystem
{
	// Slots of tex_tbl for the two start-up pictures (sys_tex_font[11] and [12]). Image slots
	// stay below 100, 100-129 hold the battle models' textures, 198 the screen capture and 199
	// the font atlas, so the top two slots are free until init_start_end frees them.
	const int TEX_START_0 = 254;
	const int TEX_START_1 = 255;

	/// <summary>
	/// Once, from GameMain.Start (after Awake has made "camera 1", "Particle2", GSYS and
	/// Glb.Wk): sets the fields nothing else sets, allocates the work buffers nothing allocates,
	/// calls the initialisers nothing calls and loads the start-up pictures.
	/// </summary>
	public void init(Camera main_camera, int ofx, int ofy)
	{
		GameLib app = gameLibWork;

		//----------------------------------------------------------------
		// Fields the host sets
		//----------------------------------------------------------------
		camera = main_camera;
		screen_ofx = ofx;
		screen_ofy = ofy;
		screen_width = 960 + 2 * ofx;
		screen_height = 640 + 2 * ofy;
		// The x margin of the field's pad and button (gameSystem_mem_init_cock_waku.cs, gameSystem_menu_option_draw_setting.cs): the same widening as
		// screen_ofx, mirrored for the left-hand pad.
		disp_size_ofs = ofx;
		// Touch mapping (onTouchEventSub, gameSystem_g3d_req_touch_event.cs): upright canvas, 1:1, no offset.
		screen_rotate = 0;
		canvas_rotate = 0;
		canvas_scale = 1f;
		touch_offwidth = 0;
		touch_offheight = 0;
		sys_width = touch_screen_width = screen_width;
		sys_height = touch_screen_height = screen_height;
		calac_key_x = -9999;
		calac_key_y = -9999;
		// No tilt sensor.
		sensor_data_in = 0;

		//----------------------------------------------------------------
		// Work buffers
		//----------------------------------------------------------------
		// Drawing (g2d_init fills the inner arrays): cameras and meshes 1-6 plus the unused 0,
		// 5000 request slots, 10 saved clips, one font.
		gcam_tbl = new GameObject[7];
		tex_tbl = new Texture2D[256];
		cobj_tex_del_flg = new bool[tex_tbl.Length];
		tex_font_res = new Font[1];
		req_vert = new Vector3[5000][];
		req_uv = new Vector2[5000][];
		req_col = new Color[5000][];
		req_tno = new int[5000];
		req_vcnt = new int[5000];
		req_flg = new int[5000];
		save_clip = new int[10][];
		// Image slot i is tex_tbl[i] (shared_data.all_img has 256).
		img_load_type = new sbyte[256];

		// The model objects and their clips, by GSYS.cobj_data_obj slot.
		int cobj_max = GSYS.cobj_data_obj.Length;
		cobj_data_del_flg = new bool[cobj_max];
		cobj_ani_tim = new short[cobj_max];
		cobj_ani_st = new short[cobj_max];
		cobj_ani_ed = new short[cobj_max];
		cobj_ani_stop = new short[cobj_max];
		cobj_ani_loop_flg = new bool[cobj_max];
		cobj_ani_type = new byte[cobj_max];
		// The battle's three screen flashes (gameSystem_btl_phase_flow.cs).
		cam_flush_flg = new bool[3];
		cam_flush_num = new byte[3];
		cam_flush_tim = new byte[3];
		cam_flush_col = new Color[3];

		// Touch: three pointer slots (touch_pos_clr, onTouchEvent).
		touch_pos_x = new int[3];
		touch_pos_y = new int[3];
		last_touch_pos_x = new int[3];
		last_touch_pos_y = new int[3];
		first_touch_pos_x = new int[3];
		first_touch_pos_y = new int[3];
		double_touch_chk_time = new float[3];
		double_touch_stat = new byte[3];
		// A flick area per key slot from KEY_DIR_ANA_ALL on (flick_chk). -1 is "no flick
		// started", the state flick_chk returns them to; the field's tap reads slot 0 (gameSystem_ply_next_pos_touch.cs).
		flick_start_x = new int[KEY_ALL_WORK_IDX - KEY_DIR_ANA_ALL];
		flick_start_y = new int[KEY_ALL_WORK_IDX - KEY_DIR_ANA_ALL];
		flick_time = new int[KEY_ALL_WORK_IDX - KEY_DIR_ANA_ALL];
		for (int i = 0; i < flick_start_x.Length; i++) {
			flick_start_x[i] = -1;
			flick_start_y[i] = -1;
		}

		// Drag areas, drag buttons and rolls: drag ids 0-2 (drag_area_init).
		drag_set_flg = new int[3];
		drag_area_x = new int[3];
		drag_area_y = new int[3];
		drag_area_wh = new int[3];
		drag_area_ht = new int[3];
		drag_area_x2 = new int[3];
		drag_area_y2 = new int[3];
		drag_area_wh2 = new int[3];
		drag_area_ht2 = new int[3];
		drag_start_x = new int[3];
		drag_idx = new int[3];
		drag_mode = new int[3];
		drag_time = new int[3];
		drag_key_area_max = new int[3];
		drag_key_area_xlen = new int[3];
		drag_key_area_addx = new int[3];
		drag_key_area_addy = new int[3];
		drag_key_area_width = new int[3];
		drag_key_area_height = new int[3];
		drag_key_area_ofx = new int[3];
		drag_key_area_ofy = new int[3];
		drag_reset_flg = new int[3];
		drag_end_x = new int[3];
		drag_end_y = new int[3];
		drag_wait = new int[3];
		drag_sub_dist_x = new int[3];
		drag_sub_dist_y = new int[3];
		drag_btn_mode = new int[3];
		drag_btn_stat = new int[3];
		drag_btn_width = new int[3];
		drag_btn_height = new int[3];
		drag_btn_list_all_num = new int[3];
		drag_btn_retu = new int[3];
		drag_btn_gyo = new int[3];
		drag_btn_idx = new int[3];
		drag_btn_add_idx = new int[3];
		drag_btn_spdx = new int[3];
		drag_btn_spdy = new int[3];
		drag_btn_addx = new int[3];
		drag_btn_addy = new int[3];
		drag_btn_hoseix = new int[3];
		drag_btn_hoseiy = new int[3];
		drag_btn_hosei_addx = new int[3];
		drag_btn_hosei_addy = new int[3];
		drag_btn_add_posx = new int[3];
		drag_btn_add_posy = new int[3];
		drag_btn_select_idx = new int[3];
		drag_btn_select_roll_cnt = new int[3];
		dram_roll_list = new short[3][];
		dram_roll_str_list = new string[3][];
		dram_roll_icon_list = new short[3][];
		dram_roll_width = new int[3];
		dram_roll_height = new int[3];
		dram_roll_move_flg = new sbyte[3];

		// Key work: the cursor grid (dim_key_work_init fills the rows), and per button slot the
		// analog pad state and draw kind (key_buf_clear, sys_key_req).
		check_key_dim_tbl = new int[10][];
		sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
		sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
		// The queued slide keys: 8 entries, the head wraps at 8 (spc_key_chk; gctrl_mem_init
		// fills the rows).
		spc_key_buff = new long[8][];
		gameWork = new GameWork();
		_katamuki_key_work = new KATAMUKI_KEY();

		// Menu stack (add_menu): ctrl, draw and return handlers per open menu; menu_init fills
		// the rows. No caller gives a depth; 16 leaves room for every nesting of the menus.
		menu_func_tbl = new Delegate[16][];
		// Image tweens (initImgCtrl fills them): three named ones exist (the saving notice, its
		// backing and the thanks dialog).
		imgCtrl = new ImgCtrl[8];
		// The lines of the version text (ver_text_chk; version_data_init fills them). The code
		// reads "EVENT" and "DATE"; 16 leaves room for more.
		ver_data = new VersionData[16];
		// The world map's cursor stops: one per row of world_point_tbl2[world].
		posIdxSelCtrl = new Pos2Int[32];
		disIdxSelCtrl = new Pos2Int[32];
		numIdxSelCtrl = new int[32];
		typIdxSelCtrl = new int[32];
		// The one file cache slot (file_cash_set).
		file_cash_buff_size = new int[1];
		// The treasure items found in the script (makeItemNumTbxTbl keeps KEY_DIR_18).
		itemNumTbxTbl = new int[KEY_DIR_18];
		// The option rows in display order (makeOptNarabiTbl copies opt_narabi_tbl into them).
		statOptNarabi = new bool[opt_narabi_tbl.Length];
		optNarabiTbl = new int[opt_narabi_tbl.Length];

		//----------------------------------------------------------------
		// Image handles: -1 is "not loaded"
		//----------------------------------------------------------------
		for (int i = 0; i < shared_data.all_img.Length; i++) {
			shared_data.all_img[i] = -1;
		}
		for (int i = 0; i < shared_data.sys_tex_font.Length; i++) {
			shared_data.sys_tex_font[i] = -1;
		}

		//----------------------------------------------------------------
		// Initialisers
		//----------------------------------------------------------------
		// Inner arrays of the work. app_mem_init ends with effect_work_init, which runs
		// efe_all_reset(0, 0) as the game's other callers do.
		app_mem_init(app);
		gctrl_mem_init(app);
		// The language decides which character table sjis_tbl_set reads and the font size.
		game_language_set();
		sjis_tbl_set();
		g2d_init(screen_width, screen_height);
		g3d_init();
		font_init();
		set_draw_ofs(screen_ofx, screen_ofy);
		menu_init();
		icade_init();
		drag_area_init();
		dim_key_work_init();
		initImgCtrl();
		initLockJoy();
		version_data_init();
		initIdxSelCtrl();
		initAmplitude();
		sys_katamuki_init(0, 0);
		btl_chr_work_init();
		spc_key_init(app);
		initNotifySaveNow(app);
		touch_pos_clr();
		keep_read_tex_name_reset();
		initFieldButton();
		CSteamBridge.InitButton();
		// The key work and touch slots (key_buf_clear) and the key cursor (check_dim_key_init).
		sys_key_init(-1, -1);

		//----------------------------------------------------------------
		// The start-up pictures, drawn by init_start_draw on the first frames
		//----------------------------------------------------------------
		shared_data.sys_tex_font[11] = makeTexture_png(TEX_START_0, "start/splash_0", 1);
		shared_data.sys_tex_font[KEY_DIR_SC_UP] = makeTexture_png(TEX_START_1, "start/splash_1", 1);
	}

	/// <summary>
	/// Once a frame, from GameMain.Update, between req_init()+g2d_req_init and
	/// req_flush(1)+req_end(): the per-frame clears, then the game's frame.
	/// </summary>
	public void paint()
	{
		// The cursor pulse's clock, and the once-a-frame limits of the sounds (gameSystem_effect_req_sound.cs, gameSystem_g2d_req_flush.cs).
		deltaAmplitude();
		clearCheckBaion();
		clearSeVol();
		// The quit dialog (draw_end_dialog, gameSystem_g2d_req_flush.cs) is modal, as dialogFlg is in paint_sub: once
		// asked for (game_end_flg 1: the title's END, the back key) it alone takes the keys and the
		// screen and keeps its own clock, until it is closed (4).
		if (gameLibWork.game_end_flg == 4) gameLibWork.game_end_flg = 0;
		if (gameLibWork.game_end_flg == 0) {
			paint_sub(gameLibWork);
			return;
		}
		if (gameLibWork.game_end_flg == 1) gameLibWork.game_end_flg = 2;
		key_proc(gameLibWork);
		draw_end_dialog(gameLibWork);
	}
}
