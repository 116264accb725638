/*
 * Builds a per-frame list of draw requests held in parallel arrays (texture number, vertices, UVs,
 * colours, vertex count, flags), each new request written at index req_cnt, which then advances.
 * Textures are loaded into numbered tex_tbl slots from an asset bundle or Resources, and the font
 * atlas is placed in slot 199. Images, rectangles, lines and triangles fill their slot at once,
 * clipped against the shared clip_x/clip_y/clip_w/clip_h rectangle. Text glyphs only reserve a
 * slot and are recorded in font_str_req_dict; dynamic_font_pos_recalc must run after all text is
 * queued to fill those slots with vertices and UVs from the final atlas. Colour setters store
 * req_col2, which the int-based shape and text helpers use as their default colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームシステム：ゲームの基本機能を実装
/// </summary>
public partial class gameSystem
{
  /// <summary>
  /// font_size divided by this gives the scale factor used for text; e.g. font_size 14 gives a
  /// factor of 0.7.
  /// </summary>
  public static readonly int BASE_FONT_SIZE = 20;    //フォントサイズの基本値
  /// <summary>
  /// Indexed by cam_layer in g3d_req_init to pick the camera for the current layer.
  /// </summary>
  GameObject[] gcam_tbl;

  /// <summary>
  /// Texture slots addressed by texture number; slot 199 plus a font index holds a font atlas, and
  /// IDs of 200 and above are read by the ptn_ methods as pattern entries rather than slots.
  /// </summary>
  public Texture2D[] tex_tbl;
  /// <summary>
  /// The req_ arrays are parallel: index req_cnt of each describes one request. req_tno is written
  /// only for textured requests (images and glyphs).
  /// </summary>
  int[] req_tno;
  Vector3[][] req_vert;
  Vector2[][] req_uv;
  Color[][] req_col;
  /// <summary>
  /// 4 for a quad, 3 for a triangle whose fourth vertex is filler.
  /// </summary>
  int[] req_vcnt;
  /// <summary>
  /// Textured requests OR bit 1 into their flags; untextured shapes store the caller's flags
  /// unchanged.
  /// </summary>
  int[] req_flg;

  /// <summary>
  /// Loaded fonts; tex_font_init loads only index 0.
  /// </summary>
  Font[] tex_font_res;
  /// <summary>
  /// Stack of saved clip rectangles, each stored as x, y, w, h, with save_clip_idx as the next free
  /// entry.
  /// </summary>
  int[][] save_clip;    //クリップ保存

  /// <summary>
  /// Set to false for a slot when makeTexture_png loads into it.
  /// </summary>
  public bool[] cobj_tex_del_flg;

  // 所持クラス



  /// <summary>
  /// テクスチャを生成し、マテリアル設定を行う
  /// </summary>
  /// <param name="obj_idx">対象のオブジェクトのインデックス</param>
  /// <param name="tex_idx">テクスチャのインデックス</param>
  /// <param name="tex_name">テクスチャのファイル名</param>
  /// <param name="dblend">描画ブレンド</param>
  /// <param name="flg">描画フラグ</param>
  /// <param name="reset_mode"></param>
  private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
  {
    int i;
    int keep_flg = -1; //テクスチャに久しぶりに読み込む場合は-1.そうでなければ読み込み済みのテクスチャのテクスチャ番号

    //keep_read_tex_name内の領域に含まれるか調査
    for (i = 0; i < 200; i++)
    {
      // Scans the first 200 recorded names; on a match, that slot's number, not tex_idx, becomes
      // the material's texture, so a name already loaded elsewhere is reused without reloading.
      if (string.Compare(keep_read_tex_name[i], tex_name) == 0)
      {
        keep_flg = i;
        break;
      }
    }

    // No match: load into tex_idx and record the name there so later calls with the same name find
    // it.
    if (keep_flg == -1)
    {
      //存在すれば読み込まない                                          
      makeTexture_png(tex_idx, tex_name, 1);    //1は適当な値

      // Overwrites the name previously stored for tex_idx, so that older name no longer matches
      // any slot.
      keep_read_tex_name[tex_idx] = tex_name;
      keep_flg = tex_idx;
    }

    // 指定番号に対するマテリアルの作成
    GSYS.set_material(obj_idx, keep_flg, dblend, flg, reset_mode);
  }

  /// <summary>メモリにロードして自動で割り当てるタイプ</summary>
  /// <param name="no">テクスチャのインデックス</param>
  /// <param name="name">テクスチャのファイル名</param>
  /// <param name="type"></param>
  /// <returns></returns>
  private int makeTexture_png(int no, string name, int type)
  {
    // Stays -1 on every failure path, including exceptions swallowed by the catch below.
    int ret = -1;

    try
    {
      // Empties the slot with Resources.UnloadAsset before loading, so the slot is cleared even if
      // the new load then fails.
      deleteTexture2(no);
      // A non-null result is used as an asset bundle file path; null falls back to Resources.Load.
      var nameBundlePath = get_data_bundle_name(name);

      if (nameBundlePath != null)
      {
        // The texture is taken from the bundle under the same name; Unload(false) releases the
        // bundle while keeping the loaded texture.
        var newWWW = UnityEngine.AssetBundle.LoadFromFile(nameBundlePath);
        tex_tbl[no] = newWWW.LoadAsset(name) as Texture2D;
        newWWW.Unload(false);
        if (tex_tbl[no] == null)
        {
          return -1;
        }
      }
      else
      {
        tex_tbl[no] = Resources.Load(name) as Texture2D;
        if (tex_tbl[no] == null)
        {
          return -1;
        }
      }

      cobj_tex_del_flg[no] = false;    //リソース読み込みしたため
      ret = no;
    }
    catch (Exception)
    { // 何かあれば終了
    }

    return ret;
  }


  /// <summary>
  /// テクスチャを解放する
  /// </summary>
  /// <param name="no">解放するテクスチャ番号</param>
  public void deleteTexture(int no)
  {
    // Negative numbers and empty slots are ignored.
    if (no >= 0 && tex_tbl[no] != null)
    {
      // Destroys the object itself; deleteTexture2 instead uses Resources.UnloadAsset, the call
      // makeTexture_png uses before reloading a slot.
      UnityEngine.Object.Destroy(tex_tbl[no]);
      tex_tbl[no] = null;
    }
  }

  /// <summary>
  /// テクスチャを解放する
  /// </summary>
  /// <param name="no">解放するテクスチャ番号</param>
  public void deleteTexture2(int no)
  {
    if (no >= 0 && tex_tbl[no] != null)
    {
      Resources.UnloadAsset(tex_tbl[no]);
      tex_tbl[no] = null;
    }
  }

  /// <summary>
  /// テクスチャの幅を取得する
  /// </summary>
  /// <param name="no">テクスチャ番号</param>
  /// <returns>幅</returns>
  private int tex_getWidth(int no)
  {
    // A negative number or an empty slot yields 0 instead of throwing.
    if (no >= 0 && tex_tbl[no] != null)
    {
      return tex_tbl[no].width;
    }

    return 0;
  }

  /// <summary>
  /// テクスチャの高さを取得する
  /// </summary>
  /// <param name="no">テクスチャ番号</param>
  /// <returns>高さ</returns>
  private int tex_getHeight(int no)
  {
    if (no >= 0 && tex_tbl[no] != null)
    {
      return tex_tbl[no].height;
    }

    return 0;
  }

  // MARK: Game System Methods

  /// <summary>[Instance Method]フレーム情報初期化処理 </summary>
  /// <param name="ofs"></param>
  private void set_pofs(float ofs)
  {
    // pofs insets every UV edge computed by set_uv.
    pofs = ofs;
  }

  /// <summary>
  /// [Instance Method]描画座標計算時の基礎オフセット値を設定する
  /// </summary>
  /// <param name="ofx">X座標オフセット値</param>
  /// <param name="ofy">Y座標オフセット値</param>
  private void set_draw_ofs(float ofx, float ofy)
  {
    // Added to every vertex by the 2D set_vert and to the rotation centre in roll_vert.
    draw_ofx = ofx;
    draw_ofy = ofy;
  }

  /// <summary>
  /// [Instance Method]フォント関連が使用する変数を初期化
  /// </summary>
  private void tex_font_init()
  {
    // Recreating the dictionaries drops any text requests still pending.
    dynamic_font_tex_dict = new Dictionary<int, string>();
    font_str_req_dict = new Dictionary<int, FontStrReqPos>();

    //テクスチャ上で使うフォントのインデックス
    tex_font_st = 0;
    tex_font_ed = 0;

    // Runs once, so only font index 0 is loaded.
    for (int i = 0; i < 1; i++)
    {
      String font_name = "font/ume-tgc5_" + i + "_hi";
      tex_font_res[i] = Resources.Load(font_name) as Font;
      // Putting the font's material texture in slot 199 + i lets glyph quads refer to the atlas by
      // texture number; dynamic_font_pos_recalc uses the same 199 + font index.
      tex_tbl[199 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
    }

    //フォント描画モードを確認
    font_render_flg = 0;
    // If 'A' is found without a prior request, the flag becomes 1 and later code skips
    // RequestCharactersInTexture; if not, it stays 0 and every character is requested before
    // lookup.
    for (int i = 0; i < 1; i++)
    {
      CharacterInfo cinfo;
      if (tex_font_res[i].GetCharacterInfo('A', out cinfo))
      {
        font_render_flg = 1; //動的にテクスチャを張り替えるモード
        break;
      }
    }
  }

  /// <summary>[Instance Method]文字列を描画リストにセットする</summary>
  /// <param name="str">メッセージ</param>
  /// <param name="x">描画座標</param>
  /// <param name="y">描画座標</param>
  /// <param name="col"></param>
  private void tex_font_req(string str, float x, float y, Color col)
  {
    int i, j;

    // Example: font_size 16 gives per 0.8, and y moves down by 20 * 0.8 * 0.9 = 14.4, the baseline
    // from which glyph offsets are measured.
    float per = ((float)font_size) / BASE_FONT_SIZE;
    y += BASE_FONT_SIZE * per * 0.9f;
    for (i = 0; i < str.Length; i++)
    {
      if (font_render_flg == 0)
      {
        // Characters are requested one at a time, each just before it is looked up.
        tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
      }

      for (j = 0; j < 1; j++)
      {
        CharacterInfo cinfo;
        // Each glyph found reserves one request slot through draw_dynamic_str_tex; its geometry is
        // filled in later by dynamic_font_pos_recalc.
        if (tex_font_res[j].GetCharacterInfo(str[i], out cinfo))
        {
          draw_dynamic_str_tex(199, x, y, per, per, col, 0, cinfo, j);

          // An ideographic (full-width) space advances a full scaled cell instead of its glyph
          // width; e.g. per 0.8 advances 16.
          if (str[i] == '　')
          {
            x += BASE_FONT_SIZE * per;
          }
          else
          {
            x += cinfo.width * per;
          }
          break;
        }
      }
      // j reaches 1 only when no font had the glyph, so an unknown character still leaves a
      // one-cell gap.
      if (j >= 1)
      {
        x += BASE_FONT_SIZE * per;
      }
    }
  }

  /// <summary>[Instance Method]フォントの長さを取得</summary>
  /// <param name="str"></param>
  /// <returns></returns>
  private int str_getWidth(string str)
  {
    if (str == null) return 0; //文字列がnullの時は長さ0を返す


    int i, j;
    float per = ((float)font_size) / BASE_FONT_SIZE;

    float retval = 0;

    CharacterInfo cinfo;

    for (i = 0; i < str.Length; i++)
    {
      if (font_render_flg == 0)
      {
        tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
      }

      for (j = 0; j < 1; j++)
      {
        if (tex_font_res[j].GetCharacterInfo(str[i], out cinfo))
        {
          // Unscaled widths are summed and scaled once at the end; characters not found add
          // nothing.
          retval += cinfo.width;
          break;
        }
      }
    }

    // Rounded half up: widths 10 + 12 = 22 at per 0.8 give 17.6 + 0.5, returned as 18.
    return (int)(retval * per + 0.5f);

  }

  /// <summary>[Instance Method]フォントの高さを取得</summary>
  private int str_getHeight()
  {
    float per = ((float)font_size) / BASE_FONT_SIZE;

    // BASE_FONT_SIZE * per equals font_size up to float rounding, so the result is font_size
    // rounded.
    return (int)(BASE_FONT_SIZE * per + 0.5f);
  }

  /// <summary>
  /// [Instance Method]頂点データを頂点データ構造に登録する
  /// </summary>
  /// <param name="vert">登録する頂点データ構造体</param>
  /// <param name="x0">第1頂点x座標</param>
  /// <param name="y0">第1頂点y座標</param>
  /// <param name="x1">第2頂点x座標</param>
  /// <param name="y1">第2頂点y座標</param>
  /// <param name="x2">第3頂点x座標</param>
  /// <param name="y2">第3頂点y座標</param>
  /// <param name="x3">第4頂点x座標</param>
  /// <param name="y3">第4頂点y座標</param>
  private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
  {
    // z is the request number, so each request gets its own depth in request order; the draw
    // offset is applied to x and y only.
    vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
    vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
    vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
    vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
  }

  /// <summary>
  /// [Instance Method]頂点データの回転
  /// </summary>
  /// <param name="vert">回転する頂点構造体</param>
  /// <param name="roll">回転角度</param>
  /// <param name="rcx">回転中心x座標</param>
  /// <param name="rcy">回転中心y座標</param>
  private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
  {
    // The centre gets the same offset that set_vert already added to the vertices.
    rcx += draw_ofx;
    rcy += draw_ofy;
    for (int i = 0; i < 4; i++)
    {
      float x = vert[i].x - rcx;
      float y = vert[i].y - rcy;
      // roll goes through toRadians before Math.Cos/Math.Sin. For a quarter turn, a point 1 unit
      // right of the centre ends up 1 unit above it (smaller y).
      float nx = (float)(rcx + (x * Math.Cos(toRadians(roll)) + y * Math.Sin(toRadians(roll))));
      float ny = (float)(rcy - (x * Math.Sin(toRadians(roll)) - y * Math.Cos(toRadians(roll))));
      vert[i] = new Vector3(nx, ny, vert[i].z);
    }
  }

  /// <summary>[Instance Method]左上から時計回りにUVデータを登録する</summary>
  /// <param name="uv">登録するUVデータ</param>
  /// <param name="tno">テクスチャのindex</param>
  /// <param name="x">テクスチャ上での左上x座標</param>
  /// <param name="y">テクスチャ上での左上y座標</param>
  /// <param name="w">テクスチャ上での幅</param>
  /// <param name="h">テクスチャ上での高さ</param>
  /// <param name="hanten">反転するか(0:しない それ以外:水平方向に反転)</param>
  private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
  {
    // Converts a pixel rectangle to UVs; v is flipped because v runs from the bottom while y runs
    // from the top. Example: a 256-wide texture, x 64, w 32, pofs 0 gives u 0.25 to 0.375.
    float u0 = (x + pofs) / tex_tbl[tno].width;
    float v0 = 1 - (y + pofs) / tex_tbl[tno].height;
    float u1 = (x + w - pofs) / tex_tbl[tno].width;
    float v1 = 1 - (y + h - pofs) / tex_tbl[tno].height;

    // Corner order top-left, top-right, bottom-right, bottom-left matches the vertex order
    // drawImage passes to set_vert; a non-zero hanten swaps u0 and u1 to mirror horizontally.
    if (hanten == 0)
    {
      uv[0] = new Vector2(u0, v0);
      uv[1] = new Vector2(u1, v0);
      uv[2] = new Vector2(u1, v1);
      uv[3] = new Vector2(u0, v1);
    }
    else
    {
      uv[0] = new Vector2(u1, v0);
      uv[1] = new Vector2(u0, v0);
      uv[2] = new Vector2(u0, v1);
      uv[3] = new Vector2(u1, v1);
    }
  }


  /// <summary>
  /// [Main Function]描画データを設定する。デバイス依存部
  /// </summary>
  /// <param name="tno">テクスチャindex</param>
  /// <param name="x">画面上の描画位置x座標</param>
  /// <param name="y">画面上の描画位置y座標</param>
  /// <param name="u">テクスチャ上での左上x座標</param>
  /// <param name="v">テクスチャ上での左上y座標</param>
  /// <param name="w">テクスチャ上での幅</param>
  /// <param name="h">テクスチャ上での高さ</param>
  /// <param name="sx">拡大率(左右)</param>
  /// <param name="sy">拡大率(上下)</param>
  /// <param name="roll">回転角度</param>
  /// <param name="rcx">回転の中心x座標(x座標からの相対座標)</param>
  /// <param name="rcy">回転の中心y座標(y座標からの相対座標)</param>
  /// <param name="col0">RGBをまとめたもの 左上</param>
  /// <param name="col1">RGBをまとめたもの 右上</param>
  /// <param name="col2">RGBをまとめたもの 右下</param>
  /// <param name="col3">RGBをまとめたもの 左下</param>
  /// <param name="flg">描画フラグ</param>
  /// <param name="hanten">参照：set_uv()メソッドの引数hanten</param>

  private void drawImage(int tno, float x, float y, float u, float v, float w, float h,
      float sx, float sy, float roll, int rcx, int rcy,
      Color col0, Color col1, Color col2, Color col3,
      int flg, int hanten)
  {
    float x1, y1;

    // An empty slot queues nothing and leaves req_cnt unchanged.
    if (tex_tbl[tno] == null)
    {
      return;
    }

    // With sx 1 the left and top edges move out by draw_pofs while the right and bottom stay put;
    // the UV rectangle keeps its start and only grows in size.
    x -= draw_pofs;
    y -= draw_pofs;
    w += draw_pofs;
    h += draw_pofs;

    // Only unrotated images are clipped; rotated ones are queued whole.
    if (clip_enable_flg && roll == 0)
    {
      // Screen overshoot is divided by sx to get source pixels: clip_x 100, x 90, sx 2 removes 5
      // source pixels. When mirrored, the left screen edge shows the source's right end, so only w
      // shrinks and u stays.
      if (x < clip_x)
      {
        w -= (clip_x - x) / sx;
        if (hanten == 0)
        {
          u += (clip_x - x) / sx;
        }
        x = clip_x;
      }
      if (y < clip_y)
      {
        h -= (clip_y - y) / sy;
        v += (clip_y - y) / sy;
        y = clip_y;
      }

      // For a right overflow w is cut to fit; when mirrored the removed pixels sit at the source's
      // left end, so u advances by the amount cut.
      if (x + w * sx > clip_x + clip_w)
      {
        if (hanten != 0)
        {
          u += w - (clip_x + clip_w - x) / sx;
        }
        w = (clip_x + clip_w - x) / sx;
      }
      if (y + h * sy > clip_y + clip_h)
      {
        h = (clip_y + clip_h - y) / sy;
      }
      // Fully clipped images return without taking a request slot.
      if (w <= 0 || h <= 0)
      {
        return;
      }
    }

    x1 = x + w * sx;
    y1 = y + h * sy;

    req_tno[req_cnt] = tno;
    //頂点の設定
    set_vert(req_vert[req_cnt], x, y, x1, y, x1, y1, x, y1);
    if (roll != 0)
    {
      // roll is turned into 360 - roll before rotating, reversing the direction roll_vert applies;
      // the centre is rcx, rcy scaled and taken from x, y.
      roll = 360 - roll;
      roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
    }
    // The clipped u, v, w and h are used here, so UVs match the trimmed quad.
    set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    req_col[req_cnt][3] = col3;
    req_vcnt[req_cnt] = 4;
    // Bit 1 is ORed in for textured requests, the same as glyph requests.
    req_flg[req_cnt] = flg | 1;    //1は仮データだよ
    req_cnt++;
  }

  /// <summary>
  /// [Instance Method]矩形領域を描画する
  /// </summary>
  /// <param name="x">画面上の描画位置x座標</param>
  /// <param name="y">画面上の描画位置y座標</param>
  /// <param name="w">描画する矩形の幅</param>
  /// <param name="h">描画する矩形の高さ</param>
  /// <param name="flg">描画フラグ</param>
  /// <param name="col0">RGBをまとめた、矩形の左上の色</param>
  /// <param name="col1">RGBをまとめた、矩形の右上の色</param>
  /// <param name="col2">RGBをまとめた、矩形の右下の色</param>
  /// <param name="col3">RGBをまとめた、矩形の左下の色</param>
  private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
  {
    float x1, y1;

    // Same clipping as drawImage, but with no scale or UVs to adjust.
    if (clip_enable_flg)
    {
      if (x < clip_x)
      {
        w -= clip_x - x;
        x = clip_x;
      }
      if (y < clip_y)
      {
        h -= clip_y - y;
        y = clip_y;
      }
      if (x + w > clip_x + clip_w)
      {
        w = clip_x + clip_w - x;
      }
      if (y + h > clip_y + clip_h)
      {
        h = clip_y + clip_h - y;
      }
      if (w <= 0 || h <= 0)
      {
        return;
      }
    }

    x1 = x + w;
    y1 = y + h;


    //頂点の設定
    set_vert(req_vert[req_cnt], x, y, x1, y, x1, y1, x, y1);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    req_col[req_cnt][3] = col3;
    req_vcnt[req_cnt] = 4;
    // Untextured: no texture number is written for this request.
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }

  /// <summary>
  /// [Instance Method]矩形領域を描画する
  /// </summary>
  /// <param name="x">画面上の描画位置x座標</param>
  /// <param name="y">画面上の描画位置y座標</param>
  /// <param name="w">描画する矩形の幅</param>
  /// <param name="h">描画する矩形の高さ</param>
  /// <param name="col">RGBをまとめた矩形の色</param>

  private void drawRect(float x, float y, float w, float h, Color col)
  {
    // Four lines of width 1, drawn with flag 0.
    drawLine(x, y, x + w, y, col);
    drawLine(x, y + h, x + w, y + h, col);
    drawLine(x, y, x, y + h, col);
    drawLine(x + w, y, x + w, y + h, col);
  }

  /// <summary>
  /// [Instance Method]三角ポリゴン描画
  /// </summary>
  /// <param name="x0">1頂点X座標</param>
  /// <param name="y0">1頂点Y座標</param>
  /// <param name="x1">2頂点X座標</param>
  /// <param name="y1">2頂点Y座標</param>
  /// <param name="x2">3頂点X座標</param>
  /// <param name="y2">3頂点Y座標</param>
  /// <param name="flg">ブレンド設定</param>
  /// <param name="col0">RGBをまとめたもの 左上</param>
  /// <param name="col1">RGBをまとめたもの 右上</param>
  /// <param name="col2">RGBをまとめたもの 右下</param>
  private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2)
  {
    // The additive blend constant is translated to the flag value KEY_DIR_2; drawTriangle,
    // fillRect_halfRGB and fill_gradation use the same mapping.
    if (flg == Glb.Def.SPR_BLEND_ADD)
    {
      flg = KEY_DIR_2;
    }

    //頂点の設定
    set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    // The fourth vertex written above is filler; the count of 3 limits the triangle to the first
    // three. No clipping is applied.
    req_vcnt[req_cnt] = 3;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }

  /// <summary>
  /// [Instance Method]三角形を描く
  /// </summary>
  private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col)
  {
    if (flg == Glb.Def.SPR_BLEND_ADD)
    {
      flg = KEY_DIR_2;
    }

    drawLine(x0, y0, x1, y1, col, 1, flg);
    drawLine(x1, y1, x2, y2, col, 1, flg);
    drawLine(x0, y0, x2, y2, col, 1, flg);
  }

  /// <summary>
  /// [Instance Method]線を描く
  /// </summary>
  /// <param name="x0"></param>
  /// <param name="y0"></param>
  /// <param name="x1"></param>
  /// <param name="y1"></param>
  /// <param name="col"></param>
  /// <param name="h"></param>
  private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg)
  {
    int i;

    // A shift of h / 2 - 0.5 leaves a width-1 line unmoved and moves a width-3 line up by 1, so
    // the line is centred on the path.
    y0 -= h / 2 - 0.5f;
    y1 -= h / 2 - 0.5f;

    // Length plus 1.4 so the quad covers both end points; (0,0) to (3,4) gives 6.4.
    float r = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
    // The line is first built as a horizontal bar from x0, of length r and height h, then rotated
    // into place.
    float x2 = x0 + r, y2 = y0 + h;
    // Angle in degrees with the y difference reversed, because screen y grows downward; (0,0) to
    // (0,10) gives -90.
    float roll = (float)(Math.Atan2(y0 - y1, x1 - x0) / (Math.PI / 180));

    set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
    if (roll != 0)
    {
      // Rotates about the middle of the bar's starting edge.
      roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
    }

    for (i = 0; i < 4; i++)
    {
      req_col[req_cnt][i] = col;
    }
    req_vcnt[req_cnt] = 4;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }

  /// <summary>
  /// [Instance Method]線を描く
  /// </summary>
  private void drawLine(float x0, float y0, float x1, float y1, Color col)
  {
    drawLine(x0, y0, x1, y1, col, 1, 0); //横幅が0の時は、線が描画されないので注意！！
  }

  /// <summary>[Instance Method]クリッピング（描画領域外のものを除外する）</summary>
  /// <param name="x">クリッピング矩形左上の画面上の描画位置x座標</param>
  /// <param name="y">クリッピング矩形左上の画面上の描画位置y座標</param>
  /// <param name="sx">クリッピング矩形の幅</param>
  /// <param name="sy">クリッピング矩形の高さ</param>

  private void setClip(int x, int y, int sx, int sy)
  {
    // The left and top limits are -screen_ofx and -screen_ofy; e.g. screen_ofx 16, x -20, sx 100
    // become x -16, sx 96.
    if (x < -screen_ofx)
    {
      sx += x - (-screen_ofx);
      x = -screen_ofx;
    }
    if (y < -screen_ofy)
    {
      sy += y - (-screen_ofy);
      y = -screen_ofy;
    }
    // A rectangle fully off screen can end up with a width or height of 0 or less; drawImage and
    // fillRect then queue nothing.
    if (x + sx > screen_width)
    {//はみ出てる分描画しないように修正してあるため分かりにくい
      sx = screen_width - x;
    }
    if (y + sy > screen_height)
    {
      sy = screen_height - y;
    }
    //クリッピング領域の設定
    clip_x = x;
    clip_y = y;
    clip_w = sx;
    clip_h = sy;

  }

  /// <summary>[Instance Method]クリップ座標を直接セット</summary>
  /// <param name="x">クリッピング矩形左上の画面上の描画位置x座標</param>
  /// <param name="y">クリッピング矩形左上の画面上の描画位置y座標</param>
  /// <param name="sx">クリッピング矩形の幅</param>
  /// <param name="sy">クリッピング矩形の高さ</param>

  private void setClip2(int x, int y, int sx, int sy)
  {
    //クリッピング領域の設定
    clip_x = x;
    // Stores the values as given, with no clamping to the screen.
    clip_y = y;
    clip_w = sx;
    clip_h = sy;
  }

  /// <summary>[Instance Method]クリップ座標をプッシュ</summary>
  private void setClipPush()
  {
    // Saves the current rectangle and advances the stack index; pair each push with a setClipPop.
    save_clip[save_clip_idx][0] = clip_x;
    save_clip[save_clip_idx][1] = clip_y;
    save_clip[save_clip_idx][2] = clip_w;
    save_clip[save_clip_idx][3] = clip_h;
    save_clip_idx++;
  }

  /// <summary>[Instance Method]クリップ座標をポップ</summary>
  private void setClipPop()
  {
    // The restored rectangle goes through setClip, so it is clamped to the screen again.
    save_clip_idx--;
    setClip(save_clip[save_clip_idx][0],
            save_clip[save_clip_idx][1],
            save_clip[save_clip_idx][2],
            save_clip[save_clip_idx][3]);
  }

  /// <summary>[Instance Method]描画リストを全て登録完了した時に必ず読んでください</summary>

  public void req_end()
  {
    // cam_layer above 1 becomes cam_layer - 1, otherwise it is kept: 3 gives 2, 1 gives 1, 0 gives
    // 0.
    int tmp = cam_layer;
    if (tmp > 1)
    {
      tmp--;
    }

    end_cam_layer = tmp;
  }

  /// <summary>[Instance Method]描画色のセット</summary>
  /// <param name="rgb">RGB値(例)0xff8822</param>
  private void setColor(int rgb)
  {
    // 0xff8822 gives r 1.0, g 0x88/255 ≈ 0.533, b 0x22/255 ≈ 0.133; the three-value Color
    // constructor sets alpha to 1.
    req_col2 = new Color(((rgb >> 16) & 0xff) / (float)0xff,
                ((rgb >> 8) & 0xff) / (float)0xff,
                ((rgb & 0xff)) / (float)0xff);
  }

  /// <summary>[Instance Method]描画色のセット</summary>
  /// <param name="rgb">赤緑青(例)0xff8822</param>
  /// <param name="a">アルファ値(0～255)</param>
  private void setColor(int rgb, int a)
  {
    // Alpha is given as 0 to 255 and divided by 255.
    req_col2 = new Color(((rgb >> 16) & 0xff) / (float)0xff,
                ((rgb >> 8) & 0xff) / (float)0xff,
                ((rgb & 0xff)) / (float)0xff,
                ((a)) / (float)0xff);
  }

  // MARK: Graphic Methods
  /// <summary>指定IDリソースの幅を調べる</summary>
  /// <param name="num">ID</param>
  /// <returns></returns>
  private int ptn_getWidth(int num)
  {
    // IDs from 200 index gameLibWork.all_ptn in groups of four (u, v, width, height); e.g. 203
    // reads entry 3, all_ptn[14]. Lower IDs are texture slots.
    if (num >= 200)
    {
      num -= 200;
      return gameLibWork.all_ptn[num * 4 + 2];
    }

    return tex_getWidth(num);
  }

  /// <summary>指定IDリソースの高さを調べる</summary>
  /// <param name="num">ID</param>
  /// <returns></returns>
  private int ptn_getHeight(int num)
  {
    if (num >= 200)
    {
      num -= 200;
      return gameLibWork.all_ptn[num * 4 + 3];
    }

    return tex_getHeight(num);
  }

  /// <summary>[Instance Method]指定IDリソースを描く</summary>
  /// <param name="num">ID</param>
  /// <param name="x">座標x</param>
  /// <param name="y">座標y</param>
  /// <param name="perx">サイズ比率x</param>
  /// <param name="pery">サイズ比率y</param>
  /// <param name="alpha">α値</param>
  /// <param name="rgb_alpha">色α</param>
  private void _drawImage_f(
    int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
  {
    int tno;
    float w, h, ww, hh;

    if (num >= 200)
    {
      num -= 200;
      // The texture number is found through two lookups: all_idx maps the entry, and
      // shared_data.all_img maps the result to a slot.
      tno = shared_data.all_img[(int)gameLibWork.all_idx[num]];
      w = gameLibWork.all_ptn[num * 4 + 2];
      h = gameLibWork.all_ptn[num * 4 + 3];
      ww = gameLibWork.all_ptn[num * 4];
      hh = gameLibWork.all_ptn[num * 4 + 1];
    }
    else
    {
      // A plain texture slot draws the whole texture from (0,0).
      tno = num;
      w = ptn_getWidth(num);
      h = ptn_getHeight(num);
      ww = 0;
      hh = 0;
    }
    // rgb_alpha tints all three channels equally; alpha is the opacity.
    Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
    // No rotation, no mirroring, flag 0.
    drawImage(tno, x, y, ww, hh, w, h, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
  }

  /// <summary>[Instance Method]指定IDリソースを描く</summary>
  /// <param name="num">ID</param>
  /// <param name="x">座標x</param>
  /// <param name="y">座標y</param>
  /// <param name="perx">サイズ比率x</param>
  /// <param name="pery">サイズ比率y</param>
  /// <param name="alpha">α値</param>
  /// <param name="rgb_alpha">RGBA値</param>
  private void _drawImage(
    int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
  {
    // Percentages become fractions: 50 becomes 0.5.
    _drawImage_f(num, x, y, perx / (float)100, pery / (float)100, alpha / (float)100, rgb_alpha / (float)100);
  }

  /// <summary>[Instance Method]指定IDリソースを描く</summary>
  private void _drawImage(int num, int x, int y, int perx, int pery)
  {
    _drawImage(num, x, y, perx, pery, 100, 100);
  }

  /// <summary>[Instance Method]指定IDリソースを描く</summary>
  private void _drawImage(int num, int x, int y)
  {
    _drawImage(num, x, y, 100, 100);
  }

  /// <summary>[Instance Method]指定IDリソースを水平方向中央に描く</summary>
  private void _drawImageCenter(int num, int x, int y)
  {
    // Centres using the unscaled width.
    int cx = ptn_getWidth(num);

    x -= cx / 2;

    _drawImage(num, x, y);
  }

  /// <summary>[Instance Method]矩形を描く</summary>
  private void fillRect(int x, int y, int w, int h, int flg)
  {
    // Uses the current req_col2 for all four corners.
    fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
  }


  //ゲームオリジナルで使っているメソッド
  /// <summary>[Instance Method]矩形を描く</summary>
  private void __fillRect(int x, int y, int w, int h)
  {
    fillRect(x, y, w, h, 0);    //ブレンドモードアルファ
  }

  /// <summary>[Instance Method]半透明で矩形を描く</summary>
  private void fillRect_half(int x, int y, int w, int h, int alpha)
  {
    // alpha here is a percentage (0 to 100), unlike fillRect_halfRGB, which takes 0 to 255.
    Color col = new Color(req_col2.r, req_col2.g, req_col2.b, alpha / (float)100);

    fillRect(x, y, w, h, 0, col, col, col, col);    //ブレンドモードアルファ
  }

  /// <summary>[Instance Method]半透明で矩形を描く</summary>
  /// alphaの値は0~255
  private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
  {
    float r = ((rgb >> 16) & 0xff) / (float)0xff;
    float g = ((rgb >> 8) & 0xff) / (float)0xff;
    float b = ((rgb & 0xff)) / (float)0xff;
    Color col = new Color(r, g, b, alpha / (float)0xff);
    int flg = 0;
    if (blend == Glb.Def.SPR_BLEND_ADD)
    {
      flg = KEY_DIR_2;
    }


    fillRect(x, y, w, h, flg, col, col, col, col);
  }

  /// <summary> グラデーションする矩形を描く</summary>
  /// <param name="x">左上x座標 32bit</param>
  /// <param name="y">左上y座標 32bit </param>
  /// <param name="w">横幅</param>
  /// <param name="h">縦幅</param>
  /// <param name="rgb0">グラデーションする色1</param>
  /// <param name="rgb1">グラデーションする色2</param>
  /// <param name="alpha0">アルファ値1</param>
  /// <param name="alpha1">アルファ値2</param>
  /// <param name="blend">ブレンドモード GSYS.SPR_BLEND_ADD.SPR_BLEND_ALPHA,SPR_BLEND_MULなど</param>
  /// <param name="vec">グラデーション進行方向 0:X方向 1:Y方向</param>
  private void fill_gradation(int x, int y, int w, int h,
                    int rgb0, int rgb1, int alpha0, int alpha1,
                    int blend, int vec)
  {
    // Alphas are percentages; colours are 0xRRGGBB.
    Color col0 = new Color(((rgb0 >> 16) & 0xff) / (float)0xff,
                        ((rgb0 >> 8) & 0xff) / (float)0xff,
                        ((rgb0 & 0xff)) / (float)0xff, alpha0 / (float)100);
    Color col1 = new Color(((rgb1 >> 16) & 0xff) / (float)0xff,
                        ((rgb1 >> 8) & 0xff) / (float)0xff,
                        ((rgb1 & 0xff)) / (float)0xff, alpha1 / (float)100);
    int flg = 0;
    if (blend == Glb.Def.SPR_BLEND_ADD)
    {
      flg = KEY_DIR_2;
    }

    // vec 0 puts col0 on the top corners and col1 on the bottom, so colour changes down the
    // rectangle; any other vec puts col0 on the left and col1 on the right.
    if (vec == 0)
    {
      fillRect(x, y, w, h, flg, col0, col0, col1, col1);    //ブレンドモードアルファ
    }
    else
    {
      fillRect(x, y, w, h, flg, col0, col1, col1, col0);    //ブレンドモードアルファ
    }
  }

  /// <summary>[Instance Method]矩形を描く</summary>
  private void drawRect(int x, int y, int w, int h)
  {
    drawRect(x, y, w, h, req_col2);
  }

  /// <summary>[Instance Method]線を描く</summary>
  private void drawLine(int x0, int y0, int x1, int y1)
  {
    drawLine(x0, y0, x1, y1, req_col2);
  }

  /// <summary>[Instance Method]線を描く  幅が0の場合、線が描画されないので注意</summary>
  private void drawLineWidth(int x, int y, int w)
  {
    // Ends at x + w - 1 so both end pixels count; e.g. x 5, w 10 ends at 14.
    drawLine(x, y, x + w - 1, y);
  }

  /// <summary>[Instance Method]線を描く 高さが0の場合、線が描画されないので注意</summary>
  private void drawLineHeight(int x, int y, int h)
  {
    drawLine(x, y, x, y + h - 1);
  }

  // MARK:Font Methods
  /// <summary>フォントを初期化</summary>
  private void font_init()
  {
    set_font_type(0);
  }

  /// <summary>フォントの種類を別ナンバーに置き換える</summary>
  /// <param name="type"></param>
  private void set_font_type(int type)
  {
    // Only types 0 and 1 change font_size; each picks a size by the japan flag.
    switch (type)
    {
      case 0:
        font_size = japan ? KEY_DIR_6 : KEY_DIR_4;
        break;
      case 1:
        font_size = japan ? 14 : KEY_DIR_SC_DN;
        break;
    }
  }

  /// <summary>フォントの種類を別ナンバーに置き換える</summary>
  /// <param name="size">フォントサイズ</param>
  private void set_font_type_eng(int size)
  {
    // Changes the size only when japan is false.
    if (!japan)
    {
      font_size = size;
    }
  }

  /// <summary>フォントの種類を別ナンバーに置き換える</summary>
  /// <param name="size">フォントサイズ</param>
  private void set_font_type2(int size)
  {
    // Non-Japanese text uses the size minus 2.
    if (japan)
    {
      font_size = size;
    }
    else
    {
      font_size = size - 2;
    }
  }

  /// <summary>
  /// [Instance Method]描画文字数限定文字列描画サブ
  /// 使用頻度が少ないので旧仕様で統合実装運用
  /// </summary>
  /// <param name="str">描画文字列</param>
  /// <param name="x">描画座標X</param>
  /// <param name="y">描画座標Y</param>
  /// <param name="write_flg">描画するかどうか</param>
  /// <param name="moji_max">描画最大文字数(未設定時は255)</param>
  /// <returns>書き出した文字数から求めた次に描画する描画座標 X</returns>
  private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max)
  {
    string temp = string.Empty;
    int cnt = 0;
    int i;

    // req_col2 is restored before returning.
    Color backup_col = req_col2;

    // A null string returns 0, not x.
    if (str == null) return 0;

    for (i = 0; i < str.Length; i++)
    {
      char ch = str[i];               //次に書き込む１文字をセットする。 
      // Copies at most moji_max characters; moji_max 0 or less copies nothing and x comes back
      // unchanged.
      if (cnt < moji_max)
      {
        temp += ch;
        cnt++;
      }
      if (cnt >= moji_max)
      {
        break;
      }
    }

    if (temp != string.Empty)
    {
      if (write_flg)
      {
        drawString_wt(temp, x, y);
      }
      // x advances even when write_flg is false, so this can measure text without drawing it.
      x += str_getWidth(temp);
    }

    req_col2 = backup_col;

    return x;
  }

  /// <summary>[Instance Method]描画</summary>
  /// <param name="str">描画文字列</param>
  /// <param name="x">描画座標X</param>
  /// <param name="y">描画座標Y</param>
  private void drawString(string str, int x, int y)
  {
    // Caps text at 255 characters.
    drawString_sub(str, x, y, true, 255);
  }

  /// <summary>[Instance Method]描画</summary>
  /// <param name="str"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  private void drawString_wt(string str, int x, int y)
  {
    // The outline is four copies offset by one pixel, queued before the main pass so they get
    // lower request numbers.
    if (bold_flg && bold_type == 1)
    {
      //縁取り色
      Color col2 = new Color(((bold_col >> 16) & 0xff) / (float)0xff,
                                    ((bold_col >> 8) & 0xff) / (float)0xff,
                                    ((bold_col & 0xff)) / (float)0xff);
      tex_font_req(str, x - 1, y, col2);    //外枠の色
      tex_font_req(str, x + 1, y, col2);
      tex_font_req(str, x, y - 1, col2);
      tex_font_req(str, x, y + 1, col2);
    }
    tex_font_req(str, x, y, req_col2);
  }

  /// <summary>[Instance Method]中央寄せ描画</summary>
  private void _drawStringCenter(string str, int x, int y)
  {
    // Both alignments measure with str_getWidth at the current font_size.
    x -= str_getWidth(str) / 2;
    drawString(str, x, y);
  }

  /// <summary>[Instance Method]右詰め描画</summary>
  private void drawStringRight(string str, int x, int y)
  {
    x -= str_getWidth(str);
    drawString(str, x, y);
  }

  /// <summary>
  /// [Instance Method]フォント用４角ポリゴンの設定
  /// </summary>
  /// <param name="tno"></param>
  /// <param name="x"></param>
  /// <param name="y"></param>
  /// <param name="sx"></param>
  /// <param name="sy"></param>
  /// <param name="col"></param>
  /// <param name="flg"></param>
  /// <param name="cinfo"></param>
  /// <param name="font_idx"></param>
  private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx)
  {
    float x0, y0, x1, y1;

    x -= draw_pofs;
    y -= draw_pofs;

    // The glyph rectangle is scaled and placed relative to the baseline; y is subtracted because
    // screen y grows downward.
    Rect rectVert = cinfo.vert;

    //文字列ポリゴン座標を生成
    x += rectVert.x * sx;
    y -= rectVert.y * sy;
    x0 = x;
    y0 = y;
    x1 = x + rectVert.width * sx;
    y1 = y - rectVert.height * sy;

    //NOTE:
    //システムドットで生成した４角ポリゴンであれば元座標設定を使用するが
    //フォントでの生成であれば以下の値をセットする
    FontStrReqPos fstrReqPos = new FontStrReqPos();
    fstrReqPos.x = x0;
    fstrReqPos.y = y0;
    fstrReqPos.r = x1;
    fstrReqPos.b = y1;
    fstrReqPos.col = col;
    fstrReqPos.flg = flg;
    // The glyph is kept as a one-character string so the atlas lookup can be repeated after all
    // requests are made.
    fstrReqPos.str = ((char)cinfo.index).ToString();
    // The clip rectangle active at request time is stored, so later clipping of this glyph ignores
    // any clip changes or pops afterward.
    fstrReqPos.cx = clip_x;
    fstrReqPos.cy = clip_y;
    fstrReqPos.cw = clip_w;
    fstrReqPos.ch = clip_h;
    fstrReqPos.font_idx = font_idx;

    // Reserves slot req_cnt; its vertex, UV and colour entries stay unwritten until
    // dynamic_font_pos_recalc.
    font_str_req_dict.Add(req_cnt, fstrReqPos);

    req_cnt++;
  }

  /// <summary>[Instance Method]フォントポリゴンを描く前に、ポリゴン位置が正しいかどうかを再調整する</summary>
  private void dynamic_font_pos_recalc()
  {
    CharacterInfo cinfo;
    float gyaku, sa0, sa1, sa2, sa3;
    int j;
    Rect rectUV;

    // All glyphs are requested before any UVs are read, since a request can rebuild the atlas and
    // move glyphs read earlier.
    if (font_render_flg == 0)
    {
      foreach (FontStrReqPos fstr in font_str_req_dict.Values)
      {
        tex_font_res[fstr.font_idx].RequestCharactersInTexture(fstr.str);
      }
    }

    foreach (int key in font_str_req_dict.Keys)
    {
      FontStrReqPos fstr = font_str_req_dict[key];
      // An entry whose glyph is not found writes nothing into its slot.
      if (tex_font_res[fstr.font_idx].GetCharacterInfo(fstr.str[0], out cinfo))
      {
        rectUV = cinfo.uv;
        // Half a pixel is added to the bottom edge of the quad and to the UVs after conversion to
        // UV units.
        gyaku = 0.5f;

        // sa0 to sa3 hold the pixels trimmed on the left, top, right and bottom by the stored clip
        // rectangle.
        sa0 = sa1 = sa2 = sa3 = 0;
        if (fstr.x < fstr.cx)
        {
          sa0 = fstr.cx - fstr.x;
          fstr.x = fstr.cx;
        }
        if (fstr.y < fstr.cy)
        {
          sa1 = fstr.cy - fstr.y;
          fstr.y = fstr.cy;
        }
        if (fstr.r > fstr.cx + fstr.cw)
        {
          sa2 = fstr.r - (fstr.cx + fstr.cw);
          fstr.r = fstr.cx + fstr.cw;
        }
        if (fstr.b > fstr.cy + fstr.ch)
        {
          sa3 = fstr.b - (fstr.cy + fstr.ch);
          fstr.b = fstr.cy + fstr.ch;
        }


        // Same slot numbering as tex_font_init: 199 plus the font index.
        j = 199 + fstr.font_idx;
        //描画テクスチャのインデックス番号
        req_tno[key] = j;
        set_vert(req_vert[key], fstr.x, fstr.y, fstr.r, fstr.y, fstr.r, fstr.b + gyaku, fstr.x, fstr.b + gyaku);
        // A flipped glyph lies rotated in the atlas, so screen x trims map to v (divided by
        // height) and screen y trims map to u (divided by width).
        if (cinfo.flipped)
        {//横書き

          gyaku /= tex_tbl[j].width;

          if (sa0 != 0)
          {
            sa0 /= tex_tbl[j].height;
          }
          if (sa1 != 0)
          {
            sa1 /= tex_tbl[j].width;
          }
          if (sa2 != 0)
          {
            sa2 /= tex_tbl[j].height;
          }
          if (sa3 != 0)
          {
            sa3 /= tex_tbl[j].width;
          }

          // Rotated mapping: screen top-left takes the rectangle's right u and top-of-rect v, and
          // the other corners follow around.
          req_uv[key][0] = new Vector2(rectUV.x + rectUV.width - sa1, rectUV.y - sa0);
          req_uv[key][1] = new Vector2(rectUV.x + rectUV.width - sa1, rectUV.y + rectUV.height + sa2);
          req_uv[key][2] = new Vector2(rectUV.x - gyaku + sa3, rectUV.y + rectUV.height + sa2);
          req_uv[key][3] = new Vector2(rectUV.x - gyaku + sa3, rectUV.y - sa0);

        }
        else
        {//縦書き


          // Unflipped: x trims divide by width and y trims by height; the top screen edge uses v
          // at rectUV.y + height.
          gyaku /= tex_tbl[j].height;


          if (sa0 != 0)
          {
            sa0 /= tex_tbl[j].width;
          }
          if (sa1 != 0)
          {
            sa1 /= tex_tbl[j].height;
          }
          if (sa2 != 0)
          {
            sa2 /= tex_tbl[j].width;
          }
          if (sa3 != 0)
          {
            sa3 /= tex_tbl[j].height;
          }

          req_uv[key][0] = new Vector2(rectUV.x + sa0, rectUV.y + rectUV.height + sa1);
          req_uv[key][1] = new Vector2(rectUV.x + rectUV.width - sa2, rectUV.y + rectUV.height + sa1);
          req_uv[key][2] = new Vector2(rectUV.x + rectUV.width - sa2, rectUV.y + gyaku - sa3);
          req_uv[key][3] = new Vector2(rectUV.x + sa0, rectUV.y + gyaku - sa3);

        }



        // One colour for all four corners.
        for (int i = 0; i < 4; i++)
        {
          req_col[key][i] = fstr.col;
        }
        req_vcnt[key] = 4;
        // Bit 1 is set, as in drawImage's textured requests.
        req_flg[key] = fstr.flg | 1;    //1は仮データだよ
      }
    }

    //描画が終わったら座標リストを消去

    font_str_req_dict.Clear();
  }

  /// <summary class="g3d">一旦初期値化するだけ</summary>
  private void g3d_init()
  {

  }

  /// <summary>[Instance Method]z軸描画カメラ初期化</summary>
  /// <param name="x">描画位置</param>
  /// <param name="y">描画位置</param>
  /// <param name="w">幅</param>
  /// <param name="h">高さ</param>
  /// <param name="near">3DSでいうところの↑画面（カメラ）から一番近いカメラで描画できる距離</param>
  /// <param name="far">同様↑の遠いほう</param>
  private void g3d_camera_init(float x, float y, float w, float h, float near, float far)
  {
    // Depth and culling mask both come from cam_layer, so this camera draws only layer cam_layer,
    // in that order.
    gcam.GetComponent<Camera>().depth = cam_layer;    //描画順（カメラ）
    gcam.GetComponent<Camera>().cullingMask = (1 << cam_layer);    //描画順
    // Pixel values are divided by the main camera's pixel size to give a normalised viewport
    // rectangle.
    gcam.GetComponent<Camera>().rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);    //描画範囲
    gcam.GetComponent<Camera>().orthographic = true;
    gcam.GetComponent<Camera>().orthographicSize = 3;
    gcam.GetComponent<Camera>().near = near;
    gcam.GetComponent<Camera>().far = far;

    gcam.GetComponent<Camera>().transform.position = new Vector3(0, 0, 0);
    gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0, 0, 0, 0);
  }

  /// <summary>[Instance Method]z軸描画リクエスト初期化</summary>
  /// <param name="x">描画位置</param>
  /// <param name="y">描画位置</param>
  /// <param name="w">幅</param>
  /// <param name="h">高さ</param>
  /// <param name="near">カメラから一番近い描画できる距離</param>
  /// <param name="far">カメラから一番遠い描画できる距離</param>
  private void g3d_req_init(float x, float y, float w, float h, float near, float far)
  {
    // Picks the camera and the 2D object for the current layer.
    gcam = gcam_tbl[cam_layer];
    gobj2d = gobj2d_tbl[cam_layer];

    // Converts from top-origin to bottom-origin: screen_height 240, y 20, h 100 gives y 120.
    y = screen_height - (y + h);

    //描画開始位置調整
    g3d_camera_init(view_x + x * view_scale, view_y + y * view_scale,
            w * view_scale, h * view_scale, near, far);
    // Activates both objects for this layer.
    gcam.SetActiveRecursively(true);    //アクティブにする
    gobj2d.SetActiveRecursively(true);
  }

  /// <summary>頂点データを頂点データ構造に登録する</summary>
  /// <param name="vert">登録する頂点データ構造体</param>
  /// <param name="x0">第1頂点x座標</param>
  /// <param name="y0">第1頂点y座標</param>
  /// <param name="z0">第1頂点z座標</param>
  /// <param name="x1">第2頂点x座標</param>
  /// <param name="y1">第2頂点y座標</param>
  /// <param name="z1">第2頂点z座標</param>
  /// <param name="x2">第3頂点x座標</param>
  /// <param name="y2">第3頂点y座標</param>
  /// <param name="z2">第3頂点z座標</param>
  /// <param name="x3">第4頂点x座標</param>
  /// <param name="y3">第4頂点y座標</param>
  /// <param name="z3">第4頂点z座標</param>
  private void set_vert(Vector3[] vert,
    float x0, float y0, float z0,
    float x1, float y1, float z1,
    float x2, float y2, float z2,
    float x3, float y3, float z3)
  {
    // Unlike the 2D overload, no draw offset is added and z comes from the caller instead of
    // req_cnt.
    vert[0] = new Vector3(x0, y0, z0);
    vert[1] = new Vector3(x1, y1, z1);
    vert[2] = new Vector3(x2, y2, z2);
    vert[3] = new Vector3(x3, y3, z3);
  }

  /// <summary class="g3d">4角形描く</summary>
  /// <param name="ver0">1つ目の始点</param>
  /// <param name="ver1">2つ目の始点</param>
  /// <param name="ver2">3つ目の始点</param>
  /// <param name="ver3">4つ目の始点</param>
  /// <param name="flg">GSYS.SPR_BLEND_ADD GSYS.SPR_BLEND_ALPHA GSYS.SPR_BLEND_MUL</param>
  /// <param name="col0">4つの角にある色</param>
  /// <param name="col1"></param>
  /// <param name="col2"></param>
  /// <param name="col3"></param>
  private void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg, Color col0, Color col1, Color col2, Color col3)
  {
    //頂点の設定
    set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);
    // No clipping is applied to 3D quads.
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    req_col[req_cnt][3] = col3;
    req_vcnt[req_cnt] = 4;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }

  /// <summary>[Instance Method]3角形を描く</summary>
  private void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg, Color col0, Color col1, Color col2)
  {
    //頂点の設定
    set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0, 0, 0);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    // Only the first three vertices are used; the fourth is filler.
    req_vcnt[req_cnt] = 3;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }
}
