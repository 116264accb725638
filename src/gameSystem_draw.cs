using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 描画レイヤーの補助：描画状態、文字列描画、スプライト要求、画像スロット
/// Everything here ends in the request primitives of gameSystem_draw_texture_font.cs and its neighbours (drawImage, fillRect,
/// fillTriangle, tex_font_req), so what it draws reaches the layer meshes through req_flush.
/// </summary>
public partial class gameSystem
{
	//--------------------------------------------------
	// 描画状態
	//--------------------------------------------------
	private int font_size = BASE_FONT_SIZE;		// 現在のフォントサイズ（tex_font_req, str_getWidth）
	// The size setFont hands back and reuses for 999. It starts at the base size, which
	// set_font_type2 turns into the same size font_init sets (20 Japanese, 18 English).
	private int old_font_size = BASE_FONT_SIZE;
	private Color req_col2 = new Color(1f, 1f, 1f, 1f);	// 描画色
	private bool bold_flg;		// drawString_wt: true with bold_type 1 outlines the text
	private int bold_type;
	private int bold_col;		// 縁取り色 0xRRGGBB
	private int shadow_col;		// 影の色 0xRRGGBB (setShadowColor)
	private bool clip_enable_flg;
	private int clip_x;
	private int clip_y;
	private int clip_w;
	private int clip_h;
	private int save_clip_idx;
	private int draw_pos_bai_flg;	// 座標を２倍
	private int draw_cut_bai_flg;	// 切り出し範囲を２倍
	private float draw_ofx;
	private float draw_ofy;
	private float pofs;			// UV inset (set_uv)
	private float draw_pofs;	// vertex inset (drawImage)
	private int req_cnt;
	private int g3d_req_cnt;
	private int cam_layer;
	private int end_cam_layer;
	private GameObject gcam;
	private GameObject gobj2d;
	// Materials: mtl_tbl is cleared over 500 slots by deleteMaterial; the per-submesh tables and
	// req_mtl are indexed by request, at most 5000 per flush (g2d_init).
	private Dictionary<long, int> mtl_dict;
	private int mtl_idx;
	private Material[] mtl_tbl = new Material[500];
	private int[] mtl_s = new int[5000];
	private int[] mtl_flg = new int[5000];
	private int[] mtl_tcnt = new int[5000];
	private int[] mtl_tno = new int[5000];
	private int[] req_mtl = new int[5000];
	private int font_render_flg;
	private int tex_font_st;
	private int tex_font_ed;
	private Dictionary<int, string> dynamic_font_tex_dict;
	private Dictionary<int, FontStrReqPos> font_str_req_dict;
	private Dictionary<int, char> uni = new Dictionary<int, char>();	// sjis_tbl_set
	public bool[] cobj_data_del_flg;	// one per GSYS.cobj_data_obj slot (deleteGameObjectRec)
	public int map_img_set_cnt;		// map_img_set の段階 (Glb.Def.IMG_MAP_SET_*)、ホストが進める

	// Unity と画面の設定（ホストが設定する）
	public Camera camera;
	public int screen_width;
	public int screen_height;
	public int screen_rotate;
	private int disp_width;
	private int disp_height;
	private int disp_size_ofs;
	private float view_x;
	private float view_y;
	private float view_scale;
	private int zoom_normal_flg;
	private int chr_draw_scale_half_flg;

	// 3D カメラ（図鑑・戦闘）
	private Vector3 _cam;
	private Quaternion _rot;
	private float field_of_view;

	// データ表（中身はこの断片にない）
	// get_sys_image_size: width, height per system image (shared_data.sys_tex_font[n]). Only the
	// on-screen pad (2) is laid out by size (the pad settings screen and the large pad option keep
	// it inside x 16..470, y 170..610 from its base 44, 340); the art is blank, so 200 square.
	private int[] image_file_size = { 0, 0, 0, 0, 200, 200 };
	private int[] monster_image_size;	// get_mon_image_size: frame width, height per map monster image
	private sbyte[] file_cash_buff;

	//--------------------------------------------------
	// 色
	//--------------------------------------------------
	/// <summary>描画色のセット。shared_data.now_col にも記録する</summary>
	private void __setColor(GameLib app, int rgb)
	{
		shared_data.now_col = rgb;
		setColor(rgb);
	}

	/// <summary>縁取りの色（drawString_sub の attr 4）</summary>
	private void setHutiColor(GameLib app, int rgb)
	{
		app.huti_col = rgb;
		bold_col = rgb;
	}

	/// <summary>影の色（drawString_sub の attr 8）</summary>
	private void setShadowColor(GameLib app, int rgb)
	{
		shadow_col = rgb;
	}

	private static Color rgb_to_color(int rgb, float a)
	{
		return new Color(((rgb >> 16) & 0xff) / 255f, ((rgb >> 8) & 0xff) / 255f, (rgb & 0xff) / 255f, a);
	}

	//--------------------------------------------------
	// 文字列
	//--------------------------------------------------
	/// <summary>
	/// Draws str with attr at x, y as given (no offsets): bit 1 centres on x, bit 2 draws bold (a
	/// second copy one dot to the right), bit 4 outlines in the setHutiColor colour, bit 8 puts a
	/// drop shadow in the setShadowColor colour two dots down and right under the text.
	/// </summary>
	private void drawString_attr(string str, int x, int y, int attr)
	{
		if (str == null)
		{
			return;
		}
		if ((attr & 1) != 0)
		{
			x -= str_getWidth(str) / 2;
		}
		if ((attr & 8) != 0)
		{
			Color scol = rgb_to_color(shadow_col, req_col2.a);
			tex_font_req(str, x + 2, y + 2, scol);
			if ((attr & 2) != 0)
			{
				tex_font_req(str, x + 3, y + 2, scol);
			}
		}
		if ((attr & 4) != 0)
		{
			bold_flg = true;
			bold_type = 1;
		}
		drawString_wt(str, x, y);
		bold_flg = false;
		if ((attr & 2) != 0)
		{
			tex_font_req(str, x + 1, y, req_col2);
		}
	}

	/// <summary>
	/// 属性付き文字列描画。x, y get the draw_pos_bai_flg doubling and sys_2d_ofs as
	/// _drawStringWidth does; attr as drawString_attr.
	/// </summary>
	private void drawString_sub(GameLib app, string str, int x, int y, int attr)
	{
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawString_attr(str, x, y, attr);
	}

	/// <summary>フォントサイズ指定付き。size is set with setFont and put back afterwards</summary>
	private void drawString_sub(GameLib app, string str, int x, int y, int attr, int size)
	{
		int old = setFont(0, size);
		drawString_sub(app, str, x, y, attr);
		setFont(0, old);
	}

	/// <summary>右詰め：the string ends at x</summary>
	private void drawStringRight_sub(GameLib app, string str, int x, int y, int attr)
	{
		drawString_sub(app, str, x - str_getWidth(str), y, attr & ~1);
	}

	/// <summary>
	/// At most moji_max characters (all of them when negative) at x, y as given, with attr as
	/// drawString_attr.
	/// </summary>
	private void drawString(string str, int x, int y, int moji_max, int attr)
	{
		if (str != null && moji_max >= 0 && moji_max < str.Length)
		{
			str = str.Substring(0, moji_max);
		}
		drawString_attr(str, x, y, attr);
	}

	private void _drawString(string str, int x, int y)
	{
		_drawStringWidth(str, x, y);
	}

	private void drawStringCenter(string str, int x, int y)
	{
		_drawStringWidthCenter(str, x, y);
	}

	private int get_str_width(string str)
	{
		return str_getWidth(str);
	}

	/// <summary>描画済みの要求を現在のカメラ層に出し、次の層を始める</summary>
	private void str_canvas_flush()
	{
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);
	}

	//--------------------------------------------------
	// スプライト要求
	//--------------------------------------------------
	/// <summary>A queued sprite request, kept with the drawing state it was made in.</summary>
	private class SprReqEntry
	{
		public int tno, pri, rcx, rcy, flg, hanten;
		public float x, y, u, v, w, h, sx, sy, deg, pofs;
		public Color col;
		public bool clip;
		public int cx, cy, cw, ch;
	}

	private List<SprReqEntry> spr_req_list = new List<SprReqEntry>();

	/// <summary>
	/// Common part of the SprReq family. u, v, w, h of -1 take the whole texture. Coordinates get
	/// the draw_pos_bai_flg doubling and sys_2d_ofs, the cut the draw_cut_bai_flg doubling.
	/// flg 0x1000 blends additively, 0x2000 subtractively. pri -1 and 0 draw at once; any other
	/// pri queues the request for SprReqSort and SprReqTrans.
	/// </summary>
	private void spr_req_put(int tno, float x, float y, float u, float v, float w, float h,
		int rcx, int rcy, float sx, float sy, int deg, int pri, int flg, Color col)
	{
		if (tno < 0 || tex_tbl[tno] == null)
		{
			return;
		}
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			if (u != -1) u *= 2;
			if (v != -1) v *= 2;
			if (w != -1) w *= 2;
			if (h != -1) h *= 2;
		}
		if (u == -1) u = 0;
		if (v == -1) v = 0;
		if (w == -1) w = tex_getWidth(tno);
		if (h == -1) h = tex_getHeight(tno);
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		int dflg = 0;
		if ((flg & 0x1000) != 0)
		{
			dflg = KEY_DIR_2;	// 加算
		}
		else if ((flg & 0x2000) != 0)
		{
			dflg = 0x20;		// 減算
		}

		if (pri == -1 || pri == 0)
		{
			drawImage(tno, x, y, u, v, w, h, sx, sy, deg, rcx, rcy, col, col, col, col, dflg, shared_data.sprite_hanten_flg);
			return;
		}

		SprReqEntry e = new SprReqEntry();
		e.tno = tno;
		e.x = x;
		e.y = y;
		e.u = u;
		e.v = v;
		e.w = w;
		e.h = h;
		e.rcx = rcx;
		e.rcy = rcy;
		e.sx = sx;
		e.sy = sy;
		e.deg = deg;
		e.pri = pri;
		e.flg = dflg;
		e.col = col;
		e.hanten = shared_data.sprite_hanten_flg;
		e.pofs = pofs;
		e.clip = clip_enable_flg;
		e.cx = clip_x;
		e.cy = clip_y;
		e.cw = clip_w;
		e.ch = clip_h;
		spr_req_list.Add(e);
		shared_data.spr_req_cnt = spr_req_list.Count;
	}

	/// <summary>スプライト要求（拡大率は％、alpha, rgb_alpha は 0-100）</summary>
	private void SprReqSub(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy,
		int sx, int sy, int deg, int pri, int flg, int alpha, int rgb_alpha)
	{
		float c = rgb_alpha / 100f;
		spr_req_put(tno, x, y, u, v, w, h, rcx, rcy, sx / 100f, sy / 100f, deg, pri, flg,
			new Color(c, c, c, alpha / 100f));
	}

	/// <summary>拡大率を倍率（1.0 = 等倍）で指定する版</summary>
	private void SprReqSubF(int tno, float x, float y, int u, int v, int w, int h, int rcx, int rcy,
		float sx, float sy, int deg, int pri, int flg, int alpha, int rgb_alpha)
	{
		float c = rgb_alpha / 100f;
		spr_req_put(tno, x, y, u, v, w, h, rcx, rcy, sx, sy, deg, pri, flg,
			new Color(c, c, c, alpha / 100f));
	}

	/// <summary>倍率指定で、rgb (0xRRGGBB) の色を掛ける版</summary>
	private void SprReqSubRGB(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy,
		float sx, float sy, int deg, int pri, int flg, int alpha, int rgb)
	{
		spr_req_put(tno, x, y, u, v, w, h, rcx, rcy, sx, sy, deg, pri, flg,
			rgb_to_color(rgb, alpha / 100f));
	}

	/// <summary>不透明・等色のスプライト要求</summary>
	private void SprReq(int tno, int x, int y, int u, int v, int w, int h, int rcx, int rcy,
		int sx, int sy, int deg, int pri, int flg)
	{
		SprReqSub(tno, x, y, u, v, w, h, rcx, rcy, sx, sy, deg, pri, flg, 100, 100);
	}

	/// <summary>Sorts cnt queued requests from start by pri, keeping the request order within a pri.</summary>
	private void SprReqSort(int start, int cnt)
	{
		if (start + cnt > spr_req_list.Count)
		{
			cnt = spr_req_list.Count - start;
		}
		if (cnt <= 1)
		{
			return;
		}
		List<SprReqEntry> part = spr_req_list.GetRange(start, cnt);
		int[] order = new int[cnt];
		int[] keys = new int[cnt];
		for (int i = 0; i < cnt; i++)
		{
			order[i] = i;
			keys[i] = part[i].pri;
		}
		// Array.Sort is not stable, so equal priorities are ordered by request number.
		Array.Sort(order, (a, b) => keys[a] != keys[b] ? keys[a].CompareTo(keys[b]) : a.CompareTo(b));
		for (int i = 0; i < cnt; i++)
		{
			spr_req_list[start + i] = part[order[i]];
		}
	}

	/// <summary>
	/// Draws cnt queued requests from start in queue order, each with the UV inset and clip it
	/// was requested with, and removes them from the queue. mode (0 after the ground layer, 1
	/// elsewhere) makes no difference here.
	/// </summary>
	private void SprReqTrans(int start, int cnt, int mode)
	{
		if (start + cnt > spr_req_list.Count)
		{
			cnt = spr_req_list.Count - start;
		}
		if (cnt <= 0)
		{
			return;
		}
		float keep_pofs = pofs;
		bool keep_clip = clip_enable_flg;
		int kx = clip_x, ky = clip_y, kw = clip_w, kh = clip_h;
		for (int i = start; i < start + cnt; i++)
		{
			SprReqEntry e = spr_req_list[i];
			pofs = e.pofs;
			clip_enable_flg = e.clip;
			clip_x = e.cx;
			clip_y = e.cy;
			clip_w = e.cw;
			clip_h = e.ch;
			drawImage(e.tno, e.x, e.y, e.u, e.v, e.w, e.h, e.sx, e.sy, e.deg, e.rcx, e.rcy,
				e.col, e.col, e.col, e.col, e.flg, e.hanten);
		}
		pofs = keep_pofs;
		clip_enable_flg = keep_clip;
		clip_x = kx;
		clip_y = ky;
		clip_w = kw;
		clip_h = kh;
		spr_req_list.RemoveRange(start, cnt);
		shared_data.spr_req_cnt = spr_req_list.Count;
	}

	/// <summary>
	/// パターン描画。The integer twin of draw_ptn_sub2f: scales in percent, the cut of pattern ptn
	/// adjusted by ofx, ofy, ofw, ofh.
	/// </summary>
	private void draw_ptn_sub2(GameLib app, int ptn, int x, int y, int sx, int sy, int flg, int alpha,
		int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		int img = app.all_idx[ptn];
		if (shared_data.all_img[img] != -1)
		{
			int a = ptn * 4;
			SprReqSub(shared_data.all_img[img], x, y,
				app.all_ptn[a] + ofx, app.all_ptn[a + 1] + ofy, app.all_ptn[a + 2] + ofw, app.all_ptn[a + 3] + ofh,
				0, 0, sx, sy, deg, pri, flg, alpha, rgb_alpha);
		}
	}

	/// <summary>UV の内側へのずらし量（タイル描画の継ぎ目対策）</summary>
	private void set_tex_pofs(float ofs)
	{
		set_pofs(ofs);
	}

	/// <summary>テクスチャ要求の終了：the UV inset set by set_tex_pofs ends</summary>
	private void tex_req_end()
	{
		set_pofs(0);
	}

	//--------------------------------------------------
	// 画像スロット
	//--------------------------------------------------
	// An image slot i holds its texture in tex_tbl[i] and shared_data.all_img[i] = i, or -1 when
	// empty (image_copy, gameSystem_world_draw_image_set.cs). img_load_type tells how it was loaded, so it is freed
	// the matching way: 1 = Resources asset (unloaded), 2 = texture built from bytes (destroyed).

	/// <summary>
	/// Registers the cut table of an image: ptnTbl holds five shorts per pattern (u, v, w, h and
	/// an attribute that the readers of all_ptn do not use); pattern ptnIdx + k gets the four
	/// all_ptn entries (ptnIdx + k) * 4 .. + 3 and all_idx = imgIdx. cnt -1 takes every whole
	/// entry of the table.
	/// </summary>
	private void image_ptn_tbl_set(GameLib app, int imgIdx, short[] ptnTbl, int ptnIdx, int cnt)
	{
		if (ptnTbl == null || ptnIdx < 0)
		{
			return;
		}
		if (cnt < 0 || cnt > ptnTbl.Length / 5)
		{
			cnt = ptnTbl.Length / 5;
		}
		for (int k = 0; k < cnt; k++)
		{
			int p = (ptnIdx + k) * 4;
			app.all_ptn[p] = ptnTbl[k * 5];
			app.all_ptn[p + 1] = ptnTbl[k * 5 + 1];
			app.all_ptn[p + 2] = ptnTbl[k * 5 + 2];
			app.all_ptn[p + 3] = ptnTbl[k * 5 + 3];
			app.all_idx[ptnIdx + k] = imgIdx;
		}
	}

	/// <summary>
	/// Loads the png resource name into slot imgIdx and registers its cut table. A missing image
	/// leaves the slot empty (-1). pal and cen (palette variant, cut-centre data) are not applied.
	/// </summary>
	private void java_image_ptn_set_file_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen)
	{
		Iimage_free(imgIdx);
		if (makeTexture_png(imgIdx, name, 1) != -1)
		{
			shared_data.all_img[imgIdx] = imgIdx;
			img_load_type[imgIdx] = 1;
		}
		image_ptn_tbl_set(app, imgIdx, ptnTbl, ptnIdx, -1);
	}

	/// <summary>
	/// Loads the image file name (PNG/JPG bytes read through sysFile) into slot imgIdx and
	/// registers its cut table. A missing file leaves the slot empty (-1).
	/// </summary>
	private void java_image_ptn_set_file(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen)
	{
		Iimage_free(imgIdx);
		byte[] buff = sysFile.fread_buff(name, out int len, true);
		if (len > 0 && makeTexture(imgIdx, buff, 0) != -1)
		{
			shared_data.all_img[imgIdx] = imgIdx;
			img_load_type[imgIdx] = 2;
		}
		image_ptn_tbl_set(app, imgIdx, ptnTbl, ptnIdx, -1);
	}

	/// <summary>
	/// Numbered form: loads image set_{name:D3} and registers the first num patterns of ptnTbl.
	/// </summary>
	private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int cen, int mode)
	{
		Iimage_free(imgIdx);
		if (makeTexture_png(imgIdx, string.Format("set_{0:D3}", name), 1) != -1)
		{
			shared_data.all_img[imgIdx] = imgIdx;
			img_load_type[imgIdx] = 1;
		}
		image_ptn_tbl_set(app, imgIdx, ptnTbl, ptnIdx, num);
	}

	/// <summary>Builds slot imgIdx from the first size bytes of buf. Returns imgIdx, or -1.</summary>
	private int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		Iimage_free(imgIdx);
		if (buf == null || size <= 0)
		{
			return -1;
		}
		byte[] bytes = new byte[size];
		Buffer.BlockCopy(buf, 0, bytes, 0, size);
		if (makeTexture(imgIdx, bytes, 0) == -1)
		{
			return -1;
		}
		shared_data.all_img[imgIdx] = imgIdx;
		img_load_type[imgIdx] = 2;
		return imgIdx;
	}

	/// <summary>画像スロットの解放</summary>
	private void Iimage_free(int imgIdx)
	{
		int tno = shared_data.all_img[imgIdx];
		if (tno != -1)
		{
			if (img_load_type[imgIdx] == 2)
			{
				deleteTexture(tno);
			}
			else
			{
				deleteTexture2(tno);
			}
			shared_data.all_img[imgIdx] = -1;
		}
		img_load_type[imgIdx] = 0;
	}

	//--------------------------------------------------
	// 画像番号による描画
	//--------------------------------------------------
	private int Iget_image_width(int tno)
	{
		return tex_getWidth(tno);
	}

	private int Iget_image_height(int tno)
	{
		return tex_getHeight(tno);
	}

	private void _drawImageNum(GameLib app, int idx, int x, int y)
	{
		java__drawImageNum(idx, x, y);
	}

	/// <summary>
	/// Draws the cut u, v, w, h of image idx at x, y, mirrored by sprite_hanten_flg, with the
	/// doubling flags and sys_2d_ofs as drawAtPointMapBuff_Write.
	/// </summary>
	private void IdrawImageNumCut(int idx, int x, int y, int u, int v, int w, int h)
	{
		if (shared_data.all_img[idx] == -1)
		{
			return;
		}
		if (draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (draw_cut_bai_flg != 0)
		{
			u *= 2;
			v *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		Color col = new Color(1f, 1f, 1f, 1f);
		drawImage(shared_data.all_img[idx], x, y, u, v, w, h, 1f, 1f, 0f, 0, 0, col, col, col, col, 0, shared_data.sprite_hanten_flg);
	}

	private int spr_req_font_no;	// spr_req_font_set の値

	/// <summary>
	/// Sets the texture later map-chip draws read from: bit 0x8000 marks the low 15 bits as a
	/// texture slot; without it no texture is set.
	/// </summary>
	private void spr_req_font_set(int no)
	{
		spr_req_font_no = no;
	}

	/// <summary>
	/// Starts a run of id_drawImageNum map chips on the map sheet (image KEY_DIR_ANA_ALL, as
	/// drawImageMap). Returns false when the sheet is not loaded.
	/// </summary>
	private bool drawAtPointMapBuff_Write_id_init()
	{
		if (shared_data.all_img[KEY_DIR_ANA_ALL] == -1)
		{
			return false;
		}
		shared_data.map_write_texture = shared_data.all_img[KEY_DIR_ANA_ALL] & 0x7fff;
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
		return true;
	}

	private void drawAtPointMapBuff_Write_id_end()
	{
		spr_req_font_set(0);
	}

	/// <summary>
	/// Draws map chip n (a negative n draws nothing) from the sheet set by spr_req_font_set: 60-dot
	/// cells, map_haba to a row, as drawImageMap reads them, drawn map_cel_size square.
	/// </summary>
	private void id_drawImageNum(GameLib app, int n, int x, int y)
	{
		if (n < 0 || (spr_req_font_no & 0x8000) == 0)
		{
			return;
		}
		int tex = spr_req_font_no & 0x7fff;
		drawAtPointMapBuff_WriteScale(tex, x, y, n % app.map_haba * 60, n / app.map_haba * 60, 60, 60,
			app.map_cel_size, app.map_cel_size, 1);
	}

	/// <summary>
	/// Fills the arc from fast_angle to angle_max degrees (0 = right, clockwise on screen) of the
	/// ellipse rx, ry round cen_x, cen_y as a fan of triangles. blend 1 draws at half alpha, 2
	/// adds, as drawTriangle_col.
	/// </summary>
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int blend)
	{
		float cx = cen_x, cy = cen_y, frx = rx, fry = ry;
		if (draw_pos_bai_flg != 0)
		{
			cx *= 2;
			cy *= 2;
			frx *= 2;
			fry *= 2;
		}
		cx += shared_data.sys_2d_ofs_x;
		cy += shared_data.sys_2d_ofs_y;
		int flg = 0;
		float a = 1f;
		if (blend == 1)
		{
			a = KEY_DIR_ANA_ALL / 100f;
		}
		else if (blend == 2)
		{
			flg = KEY_DIR_2;	// 加算
		}
		Color col = rgb_to_color(color, a);
		const int step = 10;
		for (int ang = fast_angle; ang < angle_max; ang += step)
		{
			int ang2 = Math.Min(ang + step, angle_max);
			float x0 = cx + frx * (float)Math.Cos(toRadians(ang));
			float y0 = cy + fry * (float)Math.Sin(toRadians(ang));
			float x1 = cx + frx * (float)Math.Cos(toRadians(ang2));
			float y1 = cy + fry * (float)Math.Sin(toRadians(ang2));
			fillTriangle(cx, cy, x0, y0, x1, y1, flg, col, col, col);
		}
	}

	private void drawCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		drawCircleHalf(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max);
	}

	/// <summary>数値描画：the digit pitch comes from the font (ofs -1)</summary>
	private void draw_kazu_str_sub(GameLib app, long data, int zketa, int psX, int psY, int mode, int type)
	{
		draw_kazu_str_sub(app, data, zketa, psX, psY, mode, type, -1);
	}

	//--------------------------------------------------
	// ウィンドウ
	//--------------------------------------------------
	// Frames are built from the sys08 pieces (patterns 515-532, loaded at start-up by
	// gameSystemSrc.cs and map_img_set) exactly as window_draw3 (gameSystem_mem_init_cock_waku.cs) lays them out:
	// 28-dot corners, 4-dot edge pieces stretched between them. Set 1 is 524-531, set 2 (mode
	// bit 64) is 515-522.

	/// <summary>
	/// Frame pieces of window x, y, wh, ht at brightness backcol (percent). Edges shorter than the
	/// two corners are left out.
	/// </summary>
	private void win_frame_put(GameLib app, int x, int y, int wh, int ht, int base_cel, int backcol)
	{
		int c_w, c_h;
		float new_w, new_h;

		new_w = (wh - 8 * 7) / (float)4;
		c_w = (int)((new_w + 0.009) * 100);
		new_h = (ht - 8 * 7) / (float)4;
		c_h = (int)((new_h + 0.009) * 100);
		if (c_w > 0)
		{
			draw_ptn_sub2(app, 525 - base_cel, x + 28, y, c_w, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);			//横上線
			draw_ptn_sub2(app, 530 - base_cel, x + 28, y + ht - 28, c_w, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//横下線
		}
		if (c_h > 0)
		{
			draw_ptn_sub2(app, 527 - base_cel, x, y + 28, 100, c_h, 0, 100, backcol, 0, 0, 0, 0, 0, 0);			//縦左線
			draw_ptn_sub2(app, 528 - base_cel, x + wh - 28, y + 28, 100, c_h, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//縦右線
		}
		draw_ptn_sub2(app, 524 - base_cel, x, y, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);					//左上
		draw_ptn_sub2(app, 526 - base_cel, x + wh - 28, y, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);			//右上
		draw_ptn_sub2(app, 529 - base_cel, x, y + ht - 28, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);			//左下
		draw_ptn_sub2(app, 531 - base_cel, x + wh - 28, y + ht - 28, 100, 100, 0, 100, backcol, 0, 0, 0, 0, 0, 0);	//右下
	}

	/// <summary>
	/// ウィンドウ描画。col picks the background colour win_col_tbl[col][0], drawn 5 dots inside
	/// the frame at 75 % opacity (100 % when sys_save[63] is set, as dram_roll_item_draw);
	/// col 11 is a bare frame (cursor and focus frames drawn over other things). rgb_alpha is
	/// the brightness in percent. mode bits as window_draw3: 16384 pulses with icade_col_par_get
	/// (the selected entry), 1048576 blinks 50/100 every two ticks, 32768 dims to 30, 2048 leaves
	/// out the background, 4096 the frame, 64 takes frame set 2.
	/// </summary>
	private void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha)
	{
		int backcol = rgb_alpha;
		int base_cel = 0;

		if ((mode & 1048576) != 0)
		{
			backcol = rgb_alpha * (50 + (app.sysTim / 2 & 1) * 50) / 100;
		}
		else if ((mode & 16384) != 0)
		{
			backcol = rgb_alpha * icade_col_par_get(0) / 100;
		}
		if ((mode & 32768) != 0)
		{
			backcol = 30;
		}
		if ((mode & 64) != 0)
		{
			base_cel = 9;
		}
		if (col != 11 && (mode & 2048) == 0)
		{
			int rgb = win_col_tbl[col][0];
			int r = Math.Min(255, ((rgb >> 16) & 0xff) * backcol / 100);
			int g = Math.Min(255, ((rgb >> 8) & 0xff) * backcol / 100);
			int b = Math.Min(255, (rgb & 0xff) * backcol / 100);
			int bg_alpha = 75;
			if (app.sys_save[63] != 0)
			{
				bg_alpha = 100;
			}
			fillRectRGB(x + 5, y + 5, wh - 10, ht - 10,
				(r << 16) | (g << 8) | b | ((255 * bg_alpha / 100 & 255) << KEY_DIR_10), 0, 1);
		}
		if ((mode & 4096) == 0)
		{
			win_frame_put(app, x, y, wh, ht, base_cel, backcol);
		}
	}

	/// <summary>画面下のメッセージウィンドウ（画面幅 × 160）</summary>
	private void msg_window_draw(GameLib app, int x, int y, int mode)
	{
		window_draw(app, x, y, screen_width, 160, KEY_DIR_2 | mode, 0, 100);
	}

	/// <summary>高さ ht の画面幅メッセージウィンドウ</summary>
	private void msg_window_draw2(GameLib app, int x, int y, int mode, int ht)
	{
		window_draw(app, x, y, screen_width, ht, KEY_DIR_2 | mode, 0, 100);
	}

	/// <summary>
	/// 名前ウィンドウ：the plate scr_name_draw puts right above the message window, so it is
	/// KEY_DIR_ANA_ALL3 high; the name is written 29 dots in.
	/// </summary>
	private void name_window_draw(GameLib app, int x, int y, int mode, int col)
	{
		window_draw(app, x, y, 300, KEY_DIR_ANA_ALL3, KEY_DIR_2 | mode, col, 100);
	}

	/// <summary>選択肢ウィンドウ（sel_window_draw_sub の表なし版）</summary>
	private void sel_window_draw(GameLib app, int x, int y, string[] msg, string[] ans, int num, int sel, int key, int flag = 0)
	{
		sel_window_draw_sub(app, x, y, msg, ans, null, num, sel, key, flag, 0, 0, 0, 0);
	}

	/// <summary>
	/// 選択肢ウィンドウ, laid out as the hand-built dialogs of draw_end_dialog (gameSystem_g2d_req_flush.cs)
	/// and tougijyou_draw (gamesystem_gamelib.cs): a 230-high window from x to 960 - x, the lines of
	/// msg centred from y + 22 every 32 dots, and num buttons 70 high at y + 123, placed by row
	/// num - 1 of sel_btn_pos_tbl (x offset, width, pitch), labels centred 24 dots down. The
	/// entry sel is highlighted (bit 16384, yellow label) while sys_save[KEY_DIR_17] is set.
	/// Entry i gets tap key key + i, or key - i when flag is 1 (the callers then pass the
	/// selection flipped); key -1 registers none. An entry with dis[i] != 0 is greyed. Texts go
	/// through get_pname_chg, whose %In (member n, n below player_max) names the party members
	/// of the windows sized by app.player_max. p10 .. p13 are not used.
	/// </summary>
	private void sel_window_draw_sub(GameLib app, int x, int y, string[] msg, string[] ans, int[] dis, int num, int sel, int key,
		int flag, int p10, int p11, int p12, int p13)
	{
		int i, bx, by, bw, mode, alpha, key_no;
		int w = 960 - x * 2;

		window_draw(app, x, y, w, 230, KEY_DIR_2, 0, 100);
		__setColor(app, 0xFFFFFF);
		for (i = 0; i < msg.Length; i++)
		{
			// A line the caller leaves null is blank (the gem shop's save question fills only
			// line 0, gameSystem_menu_save_load_ctrl.cs).
			if (msg[i] == null)
			{
				continue;
			}
			drawString_sub(app, get_pname_chg(app, msg[i]), x + w / 2, y + 22 + i * 32, 9);
		}
		by = y + 123;
		bw = sel_btn_pos_tbl[num - 1, 1];
		for (i = 0; i < num; i++)
		{
			bx = x + sel_btn_pos_tbl[num - 1, 0] + i * sel_btn_pos_tbl[num - 1, 2];
			mode = 1;
			alpha = 100;
			__setColor(app, 0xFFFFFF);
			if (i == sel && app.sys_save[KEY_DIR_17] != 0)
			{
				mode |= 16384;
				__setColor(app, 0xFFFF00);
			}
			if (dis != null && dis[i] != 0)
			{
				alpha = KEY_DIR_ANA_ALL;
				__setColor(app, 0x949494);
			}
			key_no = 0;
			if (key >= 0)
			{
				key_no = (flag == 1) ? key - i : key + i;
			}
			draw_win_cur_area(app, bx, by, bw, 70, mode, 1, alpha, key_no);
			drawString_sub(app, get_pname_chg(app, ans[i]), bx + bw / 2, by + 24, 9);
		}
		__setColor(app, 0xFFFFFF);
	}

	/// <summary>タイトルのボタン（242 × 72）</summary>
	private void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int sel, int sel_size, int size)
	{
		draw_ptn_key_sub(app, str, x, y, 242, 72, key, idx, sel, 0, sel_size, size);
	}

	/// <summary>無効にできるタイトルのボタン（dis != 0 で灰色）</summary>
	private void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int sel, int dis, int sel_size, int size)
	{
		draw_ptn_key_sub(app, str, x, y, 242, 72, key, idx, sel, dis, sel_size, size);
	}

	/// <summary>
	/// Title button: a window with tap key key, highlighted when idx is the cursor sel (while
	/// sys_save[KEY_DIR_17] is set), and str centred in it, outlined, in the current colour (grey
	/// when dis != 0). The label is drawn at font size sel_size on the cursor entry and at size
	/// on the others; both go through setFont, which takes two off in English.
	/// The tap key is registered with number idx and tag 1, as the end dialog registers its
	/// buttons (gameSystem_g2d_req_flush.cs:271): the keyboard/pad cursor grid then moves selNum to idx
	/// (icade_csr_move_num_set), icade_key_csr_get(selNum) finds the entry, and a key confirm
	/// sets selNum to idx and raises the tap key (sys_key_chk).
	/// </summary>
	private void draw_ptn_key_sub(GameLib app, string str, int x, int y, int w, int h, int key, int idx, int sel, int dis,
		int sel_size, int size)
	{
		int mode = 1;
		int alpha = 100;
		int keep_col = shared_data.now_col;
		int font = size;

		if (idx == sel && app.sys_save[KEY_DIR_17] != 0)
		{
			mode |= 16384;
			font = sel_size;
		}
		if (dis != 0)
		{
			alpha = KEY_DIR_ANA_ALL;
			__setColor(app, 0x949494);
		}
		sys_key_req_num_tag(idx, 1);
		draw_win_cur_area(app, x, y, w, h, mode, 1, alpha, key);
		int old = setFont(0, font);
		drawString_sub(app, str, x + w / 2, y + (h - font_size) / 2, 5);
		setFont(0, old);
		__setColor(app, keep_col);
	}

	//--------------------------------------------------
	// アプリ画像
	//--------------------------------------------------
	// The field images that are let go before a battle (gameSystem_skill_tables_btl_exp.cs) and with the list map
	// (map_img_free), and loaded again after map1 and sys02 (char_font_set, map_img_set,
	// gameSystemSrc.cs). One row per image: slot, file prefix (0 "set", 1 "set1"), file number.
	// Which images these are is not in this fragment, so the table is empty.
	private int[][] app_image_tbl = new int[0][];

	private void app_image_load()
	{
		GameLib app = gameLibWork;
		for (int i = 0; i < app_image_tbl.Length; i++)
		{
			image_ptn_set_name_png(app, app_image_tbl[i][1] == 0 ? "set" : "set1", app_image_tbl[i][0], null, -1,
				app_image_tbl[i][2], KEY_ALL_WORK_IDX);
		}
	}

	private void app_image_delate(GameLib app)
	{
		for (int i = 0; i < app_image_tbl.Length; i++)
		{
			image_delete(app, app_image_tbl[i][0]);
		}
	}


	/// <summary>メッセージ中の立ち絵を消す（'\B' で残すよう指定されたページを除く）</summary>
	private void cptDraw_clr(GameLib app, bool not_clr)
	{
		if (!not_clr)
		{
			bup_set(app, 0, 3);
		}
	}
}
