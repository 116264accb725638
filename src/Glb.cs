namespace Glb
{
	public static class Wk
	{
	}

	public static class Def
	{
	}
}
