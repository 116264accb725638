/// <summary>
/// The log window's settings. japan is the build's language: true shows the Japanese texts and
/// reads the Japanese data files (mstr/moji_hash), false the English ones (emstr/emoji_hash).
/// gameSystem copies it into its own japan at start-up (gameSystem_mem_init_cock_waku.cs) and whenever Steam does not give a
/// language (game_language_set).
/// </summary>
public static class LogWin
{
	public static bool japan = true;
}
