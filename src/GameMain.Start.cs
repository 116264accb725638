using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Start-up and per-frame calls of the start MonoBehaviour. Awake makes the scene objects the game
/// finds by name and the gameSystem; Start runs its one-time initialisation; Update runs one frame
/// in the order the game's code implies, then serves what the game leaves to the Unity side:
/// unloading unused assets, the deferred deletions, the coroutines it asks for and its billing
/// requests.
/// </summary>
public partial class GameMain
{
	// The margins around the 960x640 design area (at most 88 and 64, gameSystem_g2d_req_flush.cs:417).
	public int screen_ofx = 0;
	public int screen_ofy = 0;

	gameSystem game;

	void Awake()
	{
		// Camera 1 renders the first 2D layer and carries the image effects (g2d_init, gameSystem_g2d_req_flush.cs:616).
		GameObject camera1 = new GameObject("camera 1");
		camera1.AddComponent<Camera>();
		camera1.AddComponent<Twirl>().enabled = false;
		camera1.AddComponent<Vortex>().enabled = false;
		camera1.AddComponent<Bloom>().enabled = false;
		camera1.AddComponent<SepiaTone>().enabled = false;
		camera1.AddComponent<VignetteAndChromaticAberration>().enabled = false;
		new GameObject("Particle2").AddComponent<ParticleScript2>();

		game = new gameSystem();
		gameSystem.GSYS = this;
		Glb.Wk.game_system = game;
		Glb.Wk.touch_particle = new GameObject("touch_particle").AddComponent<TouchParticle>();
	}

	void Start()
	{
		Screen.width = 960 + 2 * screen_ofx;
		Screen.height = 640 + 2 * screen_ofy;
		game.init(gameObject.AddComponent<Camera>(), screen_ofx, screen_ofy);
	}

	void Update()
	{
		gameSystem.CSteamBridge.UpdateButton();
		game.onTouchEvent();
		game.req_init();
		game.g2d_req_init(game.layer_zoom[1]);
		game.paint();
		game.req_flush(1);
		game.req_end();

		if (res_unload_req_flg == 1) {
			Resources.UnloadUnusedAssets();
			res_unload_req_flg = 0;
		}
		// deleteGameObjectRec and deleteTexRec (gameSystem_g2d_req_flush.cs) only mark what is to go.
		for (int i = 0; i < cobj_data_obj.Length; i++) {
			if (game.cobj_data_del_flg[i]) {
				Destroy(cobj_data_obj[i]);
				cobj_data_obj[i] = null;
				game.cobj_data_del_flg[i] = false;
			}
		}
		for (int i = 0; i < game.tex_tbl.Length; i++) {
			if (game.cobj_tex_del_flg[i]) {
				Destroy(game.tex_tbl[i]);
				game.tex_tbl[i] = null;
				game.cobj_tex_del_flg[i] = false;
			}
		}
		// coroutine_make_flg asks for a coroutine: 1 the map load (phase 11), 5 the version text
		// download (file_down_set); 2 asks that none be started.
		switch (game.coroutine_make_flg) {
		case 1:
			game.coroutine_pha = 1;
			StartCoroutine(game.coroutine_map_res_read(gameSystem.gameLibWork));
			break;
		case 5:
			StartCoroutine(game.coroutine_ver_download(gameSystem.gameLibWork));
			break;
		}
		game.coroutine_make_flg = 0;
		// kakin_req_flg asks the billing service (goKakinPointThread, gameSystem_menu_sys_kakin_shop.cs:553): 6 buy gems, 7
		// restore purchases not yet reflected. Its answer, the gems paid for, goes back through
		// kakin_buy_end.
		if (game.kakin_req_flg != 0) {
			game.kakin_buy_end(Billing.Store.Ask(game.kakin_req_flg == 7 ? Billing.Request.Restore : Billing.Request.Buy));
		}
	}
}
