using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The system layer: save records, game data files, the seeded random streams, the language,
/// small helpers, and the system flags the other files share.
/// </summary>
public partial class gameSystem
{
	//----------------------------------------------------------------------
	// Storage and download settings (the host may set them before start-up)
	//----------------------------------------------------------------------

	/// <summary>Folder of the save records and downloaded files. Callers append the file name
	/// directly, so it ends with a separator.</summary>
	public string mem_path = Application.persistentDataPath + "/";
	/// <summary>External storage folder, used instead of mem_path when storage_mode is 1. This
	/// platform has no separate card, so it is the same folder.</summary>
	public string sdcard_path = Application.persistentDataPath + "/";
	/// <summary>0 = downloads go to mem_path, 1 = to sdcard_path.</summary>
	public int storage_mode = 0;
	/// <summary>Prefix of the remote download names ({dl_fname}NN.ext, {dl_fname}NN_hs.bin). The
	/// local copies are named data{NN}, and the same prefix is used remotely.</summary>
	public string dl_fname = "data";
	/// <summary>Store id of the application, used for the store review page.</summary>
	public string pack_name = "com.example.game";
	/// <summary>Version text of the option screen, set when the title starts.</summary>
	private string ver_str = string.Empty;

	//----------------------------------------------------------------------
	// Game data files
	//----------------------------------------------------------------------

	/// <summary>
	/// Reader of the game's data files (scripts, character tables, image bytes). The files are
	/// byte assets of the Resources folder, named without extension.
	/// </summary>
	private class SysFile
	{
		/// <summary>
		/// Returns the whole file and its size in len. A missing file gives len 0 and null.
		/// flag is japan for data and scripts and true for the character table and images; the
		/// names already carry the language (mstr/emstr, moji_hash/emoji_hash), so every file is
		/// looked up by its name alone.
		/// </summary>
		public byte[] fread_buff(string name, out int len, bool flag)
		{
			TextAsset asset = Resources.Load<TextAsset>(name);
			if (asset == null)
			{
				len = 0;
				return null;
			}
			byte[] buff = asset.bytes;
			len = buff.Length;
			return buff;
		}
	}

	private SysFile sysFile = new SysFile();

	/// <summary>
	/// Reads the numbered resource name into buff from index ofs, as far as buff reaches.
	/// pack 1 is a script (mstr_NNN, emstr_NNN in English); packs 0 and 2 are data resources
	/// (res_NNN). Returns the bytes read, or -1 when the resource is missing.
	/// </summary>
	private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
	{
		string prefix = "res";
		if (pack == 1)
		{
			prefix = japan ? "mstr" : "emstr";
		}
		return file_read(string.Format("{0}_{1:D3}", prefix, name), buff, ofs, buff.Length - ofs);
	}

	/// <summary>
	/// Path of the downloaded asset bundle to load name from, or null to load from Resources.
	/// Only a bundle whose file and _hs.bin are both present and whose MD5 matches is used.
	/// </summary>
	private string get_data_bundle_name(string name)
	{
		if (data_download_tbl == null)
		{
			return null;
		}
		string path = storage_mode == 1 ? sdcard_path : mem_path;
		for (int i = 0; i < data_download_tbl.Length; i++)
		{
			int no = data_download_tbl[i];
			string file = path + string.Format("data{0:d2}.{1}", no, download_file_ext_tbl[no]);
			if (chk_md5(file, path + string.Format("data{0:d2}_hs.bin", no)))
			{
				return file;
			}
		}
		return null;
	}

	//----------------------------------------------------------------------
	// Save records: record id n is the file mem_path + "savedata" + n, raw bytes
	//----------------------------------------------------------------------

	/// <summary>
	/// Writes the first size bytes of data as record id. Returns size, or -1 when the file
	/// cannot be written.
	/// </summary>
	private int setRecord(GameLib app, int id, sbyte[] data, int size)
	{
		byte[] buff = new byte[size];
		Buffer.BlockCopy(data, 0, buff, 0, size);
		try
		{
			File.WriteAllBytes(mem_path + "savedata" + id, buff);
		}
		catch (Exception)
		{
			return -1;
		}
		return size;
	}

	/// <summary>
	/// Reads record id into data, at most size bytes. Returns the bytes read, 0 when the record
	/// does not exist, or -1 when it cannot be read. A missing record is a normal case (first
	/// start, empty slot) and raises no error code.
	/// </summary>
	private int getRecord(GameLib app, int id, sbyte[] data, int size)
	{
		string path = mem_path + "savedata" + id;
		if (!File.Exists(path))
		{
			return 0;
		}
		byte[] buff;
		try
		{
			buff = File.ReadAllBytes(path);
		}
		catch (Exception)
		{
			return -1;
		}
		int len = Math.Min(size, buff.Length);
		Buffer.BlockCopy(buff, 0, data, 0, len);
		return len;
	}

	/// <summary>Copies count bytes from src[src_idx] to dst[dst_idx].</summary>
	private void data_move_byte2byte(sbyte[] dst, sbyte[] src, int dst_idx, int src_idx, int count)
	{
		Array.Copy(src, src_idx, dst, dst_idx, count);
	}

	/// <summary>Stores count shorts from src[src_idx] as bytes from dst[dst_idx], low byte
	/// first.</summary>
	private void data_move_short2byte(sbyte[] dst, short[] src, int dst_idx, int src_idx, int count)
	{
		for (int i = 0; i < count; i++)
		{
			dst[dst_idx++] = (sbyte)(src[src_idx + i] & 0xff);
			dst[dst_idx++] = (sbyte)(src[src_idx + i] >> 8 & 0xff);
		}
	}

	/// <summary>Reads count shorts, low byte first, from src[src_idx] into dst[dst_idx].</summary>
	private void data_move_byte2short(short[] dst, sbyte[] src, int dst_idx, int src_idx, int count)
	{
		for (int i = 0; i < count; i++)
		{
			dst[dst_idx + i] = (short)((src[src_idx] & 0xff) | (src[src_idx + 1] & 0xff) << 8);
			src_idx += 2;
		}
	}

	//----------------------------------------------------------------------
	// Language and platform
	//----------------------------------------------------------------------

	/// <summary>
	/// Sets japan from the platform: the Steam game language when Steam runs, otherwise the
	/// build's setting in LogWin.japan.
	/// </summary>
	private void game_language_set()
	{
		if (CSteamBridge.IsSteamActive())
		{
			japan = CSteamBridge.GetLanguage() == "japanese";
		}
		else
		{
			japan = LogWin.japan;
		}
	}

	/// <summary>
	/// Applies the platform to a system record just loaded. The record keeps no language, so
	/// the language is taken from the platform on every start, as on the first one.
	/// </summary>
	private void setPlatform_sys_save(GameLib app)
	{
		game_language_set();
	}

	//----------------------------------------------------------------------
	// Random numbers: xorshift128 streams, four u32 in app.srnd_x/y/z/w[idx]
	//----------------------------------------------------------------------
	// Stream 0 serves srnd. Stream 1 serves srnd_i(app, 1, n) (shop draws); its state lives in
	// sys_save[110..125] (seeded at start-up, gameSystemSrc.cs) and is written back after every
	// draw, so the next system save keeps the sequence going.

	/// <summary>Seeds stream idx from one value; the other three words follow from it.</summary>
	private void set_seed(GameLib app, int idx, long seed)
	{
		long s = seed & 0xFFFFFFFFL;
		app.srnd_x[idx] = s;
		s = (1812433253L * (s ^ (s >> 30)) + 1) & 0xFFFFFFFFL;
		app.srnd_y[idx] = s;
		s = (1812433253L * (s ^ (s >> 30)) + 2) & 0xFFFFFFFFL;
		app.srnd_z[idx] = s;
		s = (1812433253L * (s ^ (s >> 30)) + 3) & 0xFFFFFFFFL;
		app.srnd_w[idx] = s;
	}

	/// <summary>Sets the four state words of stream idx.</summary>
	private void set_seed(GameLib app, int idx, long x, long y, long z, long w)
	{
		app.srnd_x[idx] = x & 0xFFFFFFFFL;
		app.srnd_y[idx] = y & 0xFFFFFFFFL;
		app.srnd_z[idx] = z & 0xFFFFFFFFL;
		app.srnd_w[idx] = w & 0xFFFFFFFFL;
	}

	/// <summary>
	/// Next u32 of stream idx. A stream never seeded (all four words 0, where xorshift would
	/// return 0 for ever) is seeded from the clock first.
	/// </summary>
	private long srnd_next(GameLib app, int idx)
	{
		if (app.srnd_x[idx] == 0 && app.srnd_y[idx] == 0 && app.srnd_z[idx] == 0 && app.srnd_w[idx] == 0)
		{
			set_seed(app, idx, DateTime.Now.Ticks);
		}
		long t = (app.srnd_x[idx] ^ (app.srnd_x[idx] << 11)) & 0xFFFFFFFFL;
		long w = app.srnd_w[idx];
		app.srnd_x[idx] = app.srnd_y[idx];
		app.srnd_y[idx] = app.srnd_z[idx];
		app.srnd_z[idx] = w;
		app.srnd_w[idx] = (w ^ (w >> 19) ^ t ^ (t >> 8)) & 0xFFFFFFFFL;
		return app.srnd_w[idx];
	}

	/// <summary>Next number of stream 0, 0 to 2^31-1 (never negative, so % n gives 0..n-1).</summary>
	private int srnd(GameLib app)
	{
		return (int)(srnd_next(app, 0) & 0x7FFFFFFFL);
	}

	/// <summary>
	/// Next number of stream idx in 0..n-1 (0 when n is 0, an emptied pool). Stream 1 is
	/// written back to sys_save[110..125].
	/// </summary>
	private int srnd_i(GameLib app, int idx, int n)
	{
		long r = srnd_next(app, idx);
		if (idx == 1)
		{
			bdat_set(app, app.sys_save, 110, (int)app.srnd_x[1], 4);
			bdat_set(app, app.sys_save, 114, (int)app.srnd_y[1], 4);
			bdat_set(app, app.sys_save, 118, (int)app.srnd_z[1], 4);
			bdat_set(app, app.sys_save, 122, (int)app.srnd_w[1], 4);
		}
		if (n <= 0)
		{
			return 0;
		}
		return (int)(r % n);
	}

	//----------------------------------------------------------------------
	// Small helpers
	//----------------------------------------------------------------------

	private int abs(int n)
	{
		return Math.Abs(n);
	}

	private float absf(float f)
	{
		return Math.Abs(f);
	}

	/// <summary>Integer square root, the form with the work object.</summary>
	private int get_sqrt(GameLib app, long r)
	{
		return get_sqrt(r);
	}

	/// <summary>The number right-aligned in keta columns; keta 0 gives it as it is.</summary>
	private string NumKeta(GameLib app, int num, int keta)
	{
		return num.ToString().PadLeft(keta);
	}

	/// <summary>The string left-aligned in keta columns; keta 0 gives it as it is.</summary>
	private string StrKeta(GameLib app, string str, int keta)
	{
		return str.PadRight(keta);
	}

	/// <summary>Stops the music on the BGM channel. The number stays in shared_data.bgm_no, so
	/// script code 99 can keep it and 98 play it again.</summary>
	private void bgm_stop(GameLib app)
	{
		Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
	}

	//----------------------------------------------------------------------
	// System flags
	//----------------------------------------------------------------------

	/// <summary>Set to 1 by the first frame.</summary>
	private int check_first = 0;
	/// <summary>Frames still to be drawn as a plain black screen (paint_sub).</summary>
	private int back_draw_cnt = 0;
	/// <summary>Nonzero while the daily bonus is shown on the title.</summary>
	private int daily_bonus_flg = 0;
	/// <summary>Number of entries on the menu stack (menu_func_tbl).</summary>
	private int delegate_idx = 0;
	/// <summary>Set by a return handler to keep the menu's return sound from playing.</summary>
	private int menu_ret_snd_cancel_flg = 0;
	/// <summary>Item numbers found by makeItemNumTbxTbl.</summary>
	private int itemNumTbxTblMax = 0;
	/// <summary>Sound numbers KEY_DIR_1.. already played since the last clearCheckBaion.</summary>
	private bool[] checkBaionTbl = new bool[KEY_DIR_28 - KEY_DIR_1];
	/// <summary>Names registered through requestSeVol.</summary>
	private string[] buffCheckSeVol = new string[KEY_DIR_2];
	/// <summary>
	/// Minutes a planted seed needs until harvest, by seed id - 24 (seeds 24..31). Seeds 24-28
	/// share the small yield row, 29 the middle one and 30-31 the large one (menu_farm); the
	/// larger yields take longer. All stay below one day, after which a plant is always ripe.
	/// </summary>
	private int[] ueki_syuukaku_time = new int[] { 60, 60, 60, 60, 60, 120, 180, 180 };

	// Coroutine requests, read by the host: 1 = load the map (host sets coroutine_pha = 1 and
	// starts coroutine_map_res_read), 2 = no full redraw, 5 = download; the host resets it to 0.
	public int coroutine_make_flg = 0;
	/// <summary>0 idle, 1 map graphics loading, 2 map data loading (coroutine_map_res_read).</summary>
	public int coroutine_pha = 0;

	// File download (file_down_*, coroutine_data_download/chk, coroutine_ver_download)
	private int data_download_idx = 0;
	private int data_download_max = 0;
	private int data_download_retry_cnt = 0;
	private int data_download_progress = 0;
	private short data_download_progress_add = 0;
	private int data_download_progress_time_out = 0;
	private float data_download_progress_keep = 0f;
	private int data_download_hash_chk_flg = 0;
	/// <summary>0 running, 1 done, 2 network error or time-out, 3 write error.</summary>
	private int data_download_end_flg = 0;
	private int final_gage_len = 0;

	// Saving-now notice (gameSystem_imgctrl_notify_util.cs)
	private string codeNotifySaveNow = string.Empty;
	private float timerNotifySaveNow = 0f;
	private bool isCloseNotifySaveNow = false;
	private bool isGameSaveNow = false;
	private bool isDrawBackNotifySaveNow = false;
	private bool isCheckErrorNotifySaveNow = false;

	// Point shop (gameSystem_menu_sys_kakin_shop.cs)
	private bool isKoukokuClear = false;
	private int indexAutoSaveKakinShop = -1;
	private int memoPhaseKakinShop = -1;
	private bool isDrawButtonKakinPointShop = false;
	private bool isCheckKakinPoint = false;
	private int memoKakinPoint = 0;
	private bool actWaitGoKakinPointThread = false;
	private int retPhaGoKakinPointThread = -1;
	/// <summary>Store page request for the host: 6 = point page, 7 = the other page; the host
	/// resets it to 0 once handled.</summary>
	public int kakin_req_flg = 0;
	private int idxSaveCharMsg = 0;
	private int idxSaveCharHyo = 0;

	// Thanks dialog after a purchase
	private string codeThanksDialog = string.Empty;
	private float timerThanksDialog = 0f;
	private int phaThanksDialog = 0;

	/// <summary>Thanks dialog: centred on the screen, where its grow tween starts; its size
	/// follows the tween's scale.</summary>
	private LayoutItem[] layoutItemThanksDialog = new LayoutItem[]
	{
		new LayoutItem(480, 320, 100, 100, 100, 100),
		new LayoutItem("Thank you!", 0, -16, 32, 0xFFFFFF, 0, 5),
	};

	/// <summary>Point purchase button by mode: the button pattern centred at the bottom of the
	/// screen, keyed, with its label centred on it.</summary>
	private LayoutItem[][] layoutItemButtonKakinPointShop = new LayoutItem[][]
	{
		new LayoutItem[]
		{
			new LayoutItem(480, 560, 100, 100, 100, 100),
			new LayoutItem(KEY_DIR_25, -99999, -99999, 100, 100, 100, 100, 16),
			new LayoutItem("ポイント購入", -99999, -99999, 24, 0xFFFFFF, 0, 9),
		},
	};
}
