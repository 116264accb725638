namespace Glb
{
	/// <summary>
	/// The objects the game reaches from anywhere. The host sets both once, right after it has made
	/// the gameSystem and the touch-spark object.
	/// </summary>
	public static class Wk
	{
		// The one gameSystem.
		public static gameSystem game_system;
		// Draws a spark where the screen is touched, while the touch effect is on in the settings
		// (sys_save[KEY_DIR_MENU], gameSystem_g3d_req_touch_event.cs).
		public static TouchParticle touch_particle;
	}

	public static class Def
	{
		// Frame rates given to GSYS.set_fps. A battle runs at twice the field rate, which is why key
		// repeat counts only every other frame at BFPS (gameSystem_save_slot_game_end.cs:585) and why the battle's
		// 3D clips count 60 frames to the second (gameSystem_g3d_req_touch_event.cs:221).
		public const int FPS = 30;
		public const int BFPS = 60;

		// Blend modes of the fill calls. Only ADD changes the drawing (it becomes the additive flag
		// KEY_DIR_2 in gameSystem_draw_texture_font.cs); NORMAL is stored as it is in req_flg, so it must be 0.
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 1;

		// The steps of map_img_set (gameSystem_ver_kakin_dat_ueki.cs), in the order they load: the font, the images every map
		// needs, then the images only some maps need.
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;
	}
}
