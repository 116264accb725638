// Stand-in for the sound driver (Slb.SndDrv, Slb.AudioTable): sound output is a device, so this
// plays nothing. It keeps what was requested (the last sound, the BGM, the volumes) so that a
// host or a test can see it.
using System.Collections.Generic;

namespace Slb
{
	public static class AudioTable
	{
		public const int CH_BGM = 0;
	}

	public static class SndDrv
	{
		public static int last_snd_no = -1;
		public static int bgm_no = -1;
		public static float main_vol = 1f, bgm_vol = 1f, se_vol = 1f;
		public static readonly List<int> se_log = new List<int>();
		static readonly Dictionary<int, int> playing = new Dictionary<int, int>();

		public static void se_req(int no, int ch) { last_snd_no = no; playing[ch] = no; se_log.Add(no); }
		public static void se_stop(int ch) { playing.Remove(ch); }
		public static void bgm_req(int no) { bgm_no = no; }
		// A jingle is a short piece on the BGM channel; none is ever playing here.
		public static bool jingle_play_chk() { return false; }
		// -1 leaves a volume as it is.
		public static void vol_set(float main, float bgm, float se)
		{
			if (main != -1) main_vol = main;
			if (bgm != -1) bgm_vol = bgm;
			if (se != -1) se_vol = se;
		}
	}
}
