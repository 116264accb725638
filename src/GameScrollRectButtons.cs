/// <summary>
/// The soft-key codes of the scrolling map page, as IsButtonDownSoftKey (gameSystem_icade_key_code.cs) reads them:
/// MAP_PUSH (pad Y or key E) opens the memo of the map page, MAP_UP (pad L or key Z) and MAP_DN
/// (pad R or key C) turn the page back and forward (gameSystem_world_player_main.cs).
/// </summary>
public static class GameScrollRectButtons
{
	public const int MAP_PUSH = 117;
	public const int MAP_UP = 118;
	public const int MAP_DN = 119;
}
