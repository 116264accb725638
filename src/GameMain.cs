using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start MonoBehaviour of the game scene, reached from gameSystem as GSYS. It holds the 3D
/// model objects of the battle and loads them, sets the frame rate, and walks the player along
/// the route to a touched spot (the "spider thread"). Its start-up and per-frame calls are in
/// GameMain.Start.cs. It calls back into the game through Glb.Wk.game_system, as gameSystem_map_load_scroll.cs:1273 does.
/// </summary>
public partial class GameMain : MonoBehaviour
{
	//------------------------------------------------------------------
	// 3D model objects
	//------------------------------------------------------------------
	// Slots: 0-7 the party by character type (gameSystem_btl_model_load.cs), 8+n enemy n, 21 + cha * 16 + j accessory j
	// of character cha, 118 + cha the shadow of character cha, 126 + n the shadow of enemy n.
	public const int COBJ_MAX = 134;
	public GameObject[] cobj_data_obj = new GameObject[COBJ_MAX];
	// The clip each slot was last told to play (gameSystem_btl_motion_req.cs).
	public string[] cobj_ply_motion_name = new string[COBJ_MAX];

	// Set to 1 after models or textures were let go; the host then unloads the unused assets and
	// sets it back to 0.
	public int res_unload_req_flg;
	// A battle is on.
	public bool game_btl_flg;
	// The next enemy model read reloads its texture even when one of that name is loaded (gameSystem_btl_model_load.cs).
	public bool btl_release_tex_flg2;

	/// <summary>
	/// Puts a copy of the model prefab Resources/path into slot, in place of the one there (which
	/// takes its attached accessories and shadow with it). The models are not among the game's
	/// files: when path is missing, the slot gets an empty stand-in named after it, carrying the
	/// Animator the party code drives and a legacy Animation with a clip for each enemy motion
	/// name, so that the battle's model calls find what they use. ext is the format of the source
	/// model ("fbx"); a Resources path carries no extension.
	/// </summary>
	public void fbx_data_read(int slot, string path, string ext)
	{
		if (cobj_data_obj[slot] != null) {
			Destroy(cobj_data_obj[slot]);
		}
		GameObject prefab = Resources.Load(path) as GameObject;
		GameObject obj;
		if (prefab != null) {
			obj = (GameObject)Instantiate(prefab);
		} else {
			obj = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			obj.AddComponent<Animator>();
			Animation anim = obj.AddComponent<Animation>();
			foreach (AnimationClip clip in Glb.Wk.game_system.btl_stand_in_clips()) {
				anim.AddClip(clip, clip.name);
			}
		}
		cobj_data_obj[slot] = obj;
	}

	public RuntimeAnimatorController loadResourceRuntimeAnimatorController(string path)
	{
		// The controllers are not among the game's files either: a missing one is stood in for
		// by one holding the party motions.
		return (Resources.Load(path) as RuntimeAnimatorController) ?? Glb.Wk.game_system.btl_stand_in_controller();
	}

	/// <summary>
	/// Hangs slot child on the node named node inside slot parent ("option" and "shadow" on a
	/// character, "boss01".. on a boss), or on the parent itself when the model has no such node,
	/// and sets it at the node's origin.
	/// </summary>
	public void obj_parent_set(int parent, int child, string node)
	{
		Transform p = cobj_data_obj[parent].transform;
		foreach (Transform t in cobj_data_obj[parent].GetComponentsInChildren<Transform>()) {
			if (t.gameObject.name == node) {
				p = t;
				break;
			}
		}
		Transform c = cobj_data_obj[child].transform;
		c.parent = p;
		c.localPosition = Vector3.zero;
		c.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Gives the renderers of slot obj the game's material (makeMaterial, gameSystem_g2d_req_flush.cs) for texture tex of
	/// tex_tbl: lit off, culled, textured, with blend dblend and flg as its z-write index;
	/// reset_mode 1 rebuilds it. tex -2 means the character's own textures, loaded by
	/// btl_chr_fbx_road_idx (gameSystem_btl_model_load.cs): 100 + obj for the body, 114 + obj for the weapon (the meshes
	/// named like the weapon textures, "w0.."), and 122 + obj for its accessory models (slots
	/// 21 + obj * 16 + j).
	/// </summary>
	public void set_material(int obj, int tex, int dblend, int flg, int reset_mode)
	{
		if (tex != -2) {
			foreach (Renderer r in cobj_data_obj[obj].GetComponentsInChildren<Renderer>()) {
				renderer_material_set(r, tex, dblend, flg, reset_mode);
			}
			return;
		}
		foreach (Renderer r in cobj_data_obj[obj].GetComponentsInChildren<Renderer>()) {
			renderer_material_set(r, r.gameObject.name.StartsWith("w0") ? 114 + obj : 100 + obj, dblend, flg, reset_mode);
		}
		// The accessories hang under the character, so the loop above gave them the body texture
		// first.
		for (int j = 0; j < 16; j++) {
			if (cobj_data_obj[21 + obj * 16 + j] != null) {
				foreach (Renderer r in cobj_data_obj[21 + obj * 16 + j].GetComponentsInChildren<Renderer>()) {
					renderer_material_set(r, 122 + obj, dblend, flg, reset_mode);
				}
			}
		}
	}

	void renderer_material_set(Renderer r, int tno, int dblend, int flg, int reset_mode)
	{
		Material mtl = Glb.Wk.game_system.makeMaterial(0, flg, dblend, 1, 1, 0, 0, tno, reset_mode);
		Material[] mtls = new Material[r.materials.Length > 0 ? r.materials.Length : 1];
		for (int i = 0; i < mtls.Length; i++) {
			mtls[i] = mtl;
		}
		r.materials = mtls;
	}

	//------------------------------------------------------------------
	// Frame rate and waiting
	//------------------------------------------------------------------
	public void set_fps(int fps)
	{
		Application.targetFrameRate = fps;
	}

	public int get_fps()
	{
		return Application.targetFrameRate;
	}

	public void Sleep(int ms)
	{
		Thread.Sleep(ms);
	}

	//------------------------------------------------------------------
	// Touch route (the "spider thread")
	//------------------------------------------------------------------
	// A tap on the field (touch_pos_chg_key, gameSystem_ply_next_pos_touch.cs) asks next_map_posi_get for a route from the
	// player to the tapped tile; the player then walks it waypoint by waypoint, each handed out by
	// next_map_posi_ctrl. The search runs on the walk map: the field map at quarter-tile (30 px)
	// resolution, '#' for a blocked quarter. A position is the top left of the player's 60 px box,
	// which covers 2 x 2 quarters; it is free when all four are open and no solid character stands
	// there (chr_hit_chk3). This is the test land_hit_chk4 (gameSystem_map_load_scroll.cs) makes on the game side.

	// The blocked quarters ('#') of a tile in each partial-wall group of map_hit_grp_chk (gameSystem_map_floor_menu_work.cs),
	// in the order top left, top right, bottom left, bottom right (gameSystem_map_load_scroll.cs:1285). Groups 0-3 are the
	// top, bottom, left and right strips (atrWlk[8..11], hedge_hit_chk gameSystem_mov_hit_talk_jump.cs), 4-7 the L shapes
	// top+left, top+right, bottom+left, bottom+right (atrWlk[12..15], L_hit_chk), and 8-11 the
	// top left, top right, bottom left and bottom right corner squares (atrWlk[16..19],
	// blk_hit_chk). map_toti_hanten (gameSystem_ship_landing_kakoi.cs) swaps each L with the corner left open by it.
	public char[,] char_map_hit_tbl = new char[,] {
		{ '#', '#', '.', '.' }, { '.', '.', '#', '#' }, { '#', '.', '#', '.' }, { '.', '#', '.', '#' },
		{ '#', '#', '#', '.' }, { '#', '#', '.', '#' }, { '#', '.', '#', '#' }, { '.', '#', '#', '#' },
		{ '#', '.', '.', '.' }, { '.', '#', '.', '.' }, { '.', '.', '#', '.' }, { '.', '.', '.', '#' },
	};

	const int ROUTE_CEL = 30;			// route grid step, a quarter tile
	const int ROUTE_KEY_WAIT = 8;		// frames the route holds after a moving floor stops

	// Frames the route holds before handing out its next waypoint. It is set while the player
	// rides a moving floor and counts down in route_ctrl_exec; the game clears it when a slide
	// stops against a wall (scr.cs) or a tap kept through a zoom is walked (gameSystem_ply_next_pos_touch.cs).
	public int route_key_wait;

	char[,] easy_map;					// the walk map, [x, y] in quarters
	int easy_map_w, easy_map_h;
	bool easy_map_ok;					// false: rebuild before the next use

	bool route_flg;						// a route is being walked
	readonly List<Pnt.Point2D> route_pt = new List<Pnt.Point2D>();	// its waypoints: the turns and the end
	int route_idx;						// the waypoint the player walks to
	Pnt.Point2D route_hand = new Pnt.Point2D(-1, -1);	// the waypoint handed out last
	int route_goal_x, route_goal_y, route_goal_id;	// the tapped tile and what is on it
	bool route_replan;					// the player was carried off the route

	/// <summary>
	/// Ends the route. Mode 1 also marks the walk map for rebuilding at its next use: it is given
	/// when a map is set up, on warps and events and whenever the field is not in plain play, after
	/// which tiles or the ride may have changed. Mode 3 only acts while a route is walked (a key
	/// other than a direction cancels it, gameSystem_gctrl_player_main.cs). Returns 1 when a route was being walked.
	/// </summary>
	public int route_ctrl_init(int mode)
	{
		int ret = route_flg ? 1 : 0;
		if (mode == 3 && !route_flg) {
			return 0;
		}
		route_flg = false;
		route_pt.Clear();
		route_idx = 0;
		route_hand = new Pnt.Point2D(-1, -1);
		route_replan = false;
		route_key_wait = 0;
		if (mode == 1) {
			easy_map_ok = false;
		}
		return ret;
	}

	/// <summary>
	/// Once a frame of plain field play: holds the route while a moving floor carries the player
	/// (gchr_flg 0x840, scr.cs), and counts the hold down once the floor has let go; then the route
	/// is searched again from where the player stopped.
	/// </summary>
	public void route_ctrl_exec()
	{
		gameSystem.GameLib app = gameSystem.gameLibWork;
		if (!route_flg) {
			return;
		}
		if ((app.gchr_flg[app.plyIdx] & 0x840) != 0) {
			route_key_wait = ROUTE_KEY_WAIT;
			route_replan = true;
		} else if (route_key_wait > 0) {
			route_key_wait--;
		}
	}

	/// <summary>
	/// Returns 0 when the player's box at the pixel position (x, y), moved one quarter by (dx, dy),
	/// stands on a blocked quarter of the walk map, else 1.
	/// </summary>
	public int easy_map_chk(int x, int y, int dx, int dy)
	{
		if (!easy_map_ok) {
			easy_map_make();
		}
		return easy_box_chk(x / ROUTE_CEL + dx, y / ROUTE_CEL + dy) ? 1 : 0;
	}

	/// <summary>The quarter cell the player stands on, given at every 30 px position: passing the pending waypoint moves the route on.</summary>
	public void next_map_posi_set_old(int cx, int cy)
	{
		if (route_flg && route_idx < route_pt.Count && route_pt[route_idx].x == cx * ROUTE_CEL && route_pt[route_idx].y == cy * ROUTE_CEL) {
			route_idx++;
		}
	}

	/// <summary>
	/// A tap asks for a new route for the player at (x, y), the position the search that follows
	/// starts from: the hold of the route being walked ends, so that the walk goes on at once.
	/// </summary>
	public void next_map_old_set(int x, int y)
	{
		route_key_wait = 0;
	}

	/// <summary>
	/// Searches the route from the player at (x, y) to the tile (tx, ty) and returns where it ends,
	/// or (-1, -1) when there is nowhere to walk. id is what the tap found there (gameSystem_ply_next_pos_touch.cs): 0-999 a
	/// character or chest, whose route ends on a tile beside it and then steps toward it so the
	/// player faces it; 1000 + n a warp; -1 or 9999 the tile itself. The end comes back negated
	/// when it is not the tapped tile (the tile is out of reach and the route goes as near as it
	/// can), so the game hides its marker. A negative tx (route_search_loop, when the marker was
	/// hidden) searches again for the route's own target, moved by the same loop-scroll shift the
	/// game gave the player's waypoint.
	/// </summary>
	public Pnt.Point2D next_map_posi_get(int x, int y, int tx, int ty, int id)
	{
		bool hide = false;
		if (tx < 0 || ty < 0) {
			if (!route_flg || route_hand.x == -1) {
				return new Pnt.Point2D(-1, -1);
			}
			gameSystem.GameLib app = gameSystem.gameLibWork;
			tx = route_goal_x + app.ply_next_pos_x - route_hand.x;
			ty = route_goal_y + app.ply_next_pos_y - route_hand.y;
			id = route_goal_id;
			hide = true;
		}
		Pnt.Point2D end = route_make(x, y, tx, ty, id);
		if (hide && end.x > 0) {
			end.x = -end.x;
			end.y = -end.y;
		}
		return end;
	}

	/// <summary>
	/// The next waypoint (pixels) for the player at (x, y), or (-1, -1) when the route is over.
	/// While the route holds it gives the player's own cell, which the callers skip.
	/// </summary>
	public Pnt.Point2D next_map_posi_ctrl(int x, int y)
	{
		if (!route_flg) {
			return new Pnt.Point2D(-1, -1);
		}
		if (route_key_wait > 0) {
			return new Pnt.Point2D(x / ROUTE_CEL * ROUTE_CEL, y / ROUTE_CEL * ROUTE_CEL);
		}
		if (route_replan) {
			route_replan = false;
			if (route_make(x, y, route_goal_x, route_goal_y, route_goal_id).x == -1) {
				return new Pnt.Point2D(-1, -1);
			}
		}
		while (route_idx < route_pt.Count && route_pt[route_idx].x == x && route_pt[route_idx].y == y) {
			route_idx++;
		}
		if (route_idx >= route_pt.Count) {
			route_ctrl_init(0);
			return new Pnt.Point2D(-1, -1);
		}
		route_hand = route_pt[route_idx];
		return route_hand;
	}

	/// <summary>
	/// Breadth-first search on the quarter grid from the player's nearest cell to the target, and
	/// sets up the route found (see next_map_posi_get for the arguments and the result). When the
	/// target is out of reach, the route goes to the reachable cell nearest to it.
	/// </summary>
	Pnt.Point2D route_make(int x, int y, int tx, int ty, int id)
	{
		gameSystem gs = Glb.Wk.game_system;
		gameSystem.GameLib app = gameSystem.gameLibWork;
		if (!easy_map_ok) {
			easy_map_make();
		}
		route_ctrl_init(0);
		route_goal_x = tx;
		route_goal_y = ty;
		route_goal_id = id;

		int w = easy_map_w;
		int h = easy_map_h;
		// The player is taken from the cell nearest to it, as ply_next_pos_set snaps it (gameSystem_menu_ckpt_item_mbup.cs).
		int sx = (x + ROUTE_CEL / 2) / ROUTE_CEL;
		int sy = (y + ROUTE_CEL / 2) / ROUTE_CEL;
		int gx = tx / ROUTE_CEL;
		int gy = ty / ROUTE_CEL;
		bool face = id >= 0 && id < 1000;
		if (sx < 0 || sy < 0 || sx >= w || sy >= h) {
			return new Pnt.Point2D(-1, -1);
		}

		int[] from = new int[w * h];
		for (int i = 0; i < from.Length; i++) {
			from[i] = -1;
		}
		int[] que = new int[w * h];
		int head = 0;
		int tail = 0;
		int start = sy * w + sx;
		from[start] = start;
		que[tail++] = start;
		int found = -1;
		int best = start;
		int best_dis = System.Math.Abs(sx - gx) + System.Math.Abs(sy - gy);
		int[] step_x = { 0, 0, -1, 1 };
		int[] step_y = { -1, 1, 0, 0 };
		while (head < tail) {
			int cur = que[head++];
			int cx = cur % w;
			int cy = cur / w;
			int dis = System.Math.Abs(cx - gx) + System.Math.Abs(cy - gy);
			// A character is reached from the tiles beside it (two quarters away in a line).
			if (face ? (dis == 2 && (cx == gx || cy == gy)) : dis == 0) {
				found = cur;
				break;
			}
			if (dis < best_dis) {
				best_dis = dis;
				best = cur;
			}
			for (int k = 0; k < 4; k++) {
				int nx = cx + step_x[k];
				int ny = cy + step_y[k];
				if (!easy_box_chk(nx, ny) || from[ny * w + nx] != -1) {
					continue;
				}
				if (gs.chr_hit_chk3(app, app.plyIdx, nx * ROUTE_CEL, ny * ROUTE_CEL) != -1) {
					continue;
				}
				from[ny * w + nx] = cur;
				que[tail++] = ny * w + nx;
			}
		}
		int last = found != -1 ? found : best;
		if (last == start && !(found != -1 && face)) {
			return new Pnt.Point2D(-1, -1);
		}

		// The path back from the end, kept where it turns and at its end.
		List<int> path = new List<int>();
		for (int c = last; c != start; c = from[c]) {
			path.Add(c);
		}
		path.Add(start);
		path.Reverse();
		for (int i = 1; i < path.Count; i++) {
			if (i == path.Count - 1 || path[i] - path[i - 1] != path[i + 1] - path[i]) {
				route_pt.Add(new Pnt.Point2D(path[i] % w * ROUTE_CEL, path[i] / w * ROUTE_CEL));
			}
		}
		if (found != -1 && face) {
			route_pt.Add(new Pnt.Point2D(gx * ROUTE_CEL, gy * ROUTE_CEL));
		}
		route_flg = true;
		if (found == -1) {
			return new Pnt.Point2D(-(last % w * ROUTE_CEL), -(last / w * ROUTE_CEL));
		}
		return new Pnt.Point2D(gx * ROUTE_CEL, gy * ROUTE_CEL);
	}

	/// <summary>True when the player's box with its top left at quarter (cx, cy) lies on the map on four open quarters.</summary>
	bool easy_box_chk(int cx, int cy)
	{
		if (cx < 0 || cy < 0 || cx + 1 >= easy_map_w || cy + 1 >= easy_map_h) {
			return false;
		}
		return easy_map[cx, cy] != '#' && easy_map[cx + 1, cy] != '#' && easy_map[cx, cy + 1] != '#' && easy_map[cx + 1, cy + 1] != '#';
	}

	/// <summary>
	/// Builds the walk map from the field map as the player meets it: a tile below atrWlk[1] is
	/// open, any other is blocked unless its tile is a partial wall, whose blocked quarters come
	/// from char_map_hit_tbl (the test of land_hit_chk4_sub, gameSystem_map_load_scroll.cs). On foot the enclosure rule is
	/// forced as there (mode 1); while riding (get_ride_num) the ride's own rules apply.
	/// </summary>
	void easy_map_make()
	{
		gameSystem gs = Glb.Wk.game_system;
		gameSystem.GameLib app = gameSystem.gameLibWork;
		int mode = gs.get_ride_num(app) != 0 ? 0 : 1;
		easy_map_w = app.map_size_x * 2;
		easy_map_h = app.map_size_y * 2;
		easy_map = new char[easy_map_w, easy_map_h];
		for (int my = 0; my < app.map_size_y; my++) {
			for (int mx = 0; mx < app.map_size_x; mx++) {
				int grp = -2;	// open
				if (gs.map_hit_get(app, app.plyIdx, mx, my, mode) >= app.atrWlk[1]) {
					grp = gs.map_hit_grp_chk(app, gs.map_data_get(app, mx, my));
				}
				for (int q = 0; q < 4; q++) {
					char c = grp == -2 ? '.' : grp == -1 ? '#' : char_map_hit_tbl[grp, q];
					easy_map[mx * 2 + (q & 1), my * 2 + (q >> 1)] = c;
				}
			}
		}
		easy_map_ok = true;
	}
}
