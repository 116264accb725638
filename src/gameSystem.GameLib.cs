public partial class gameSystem
{
	public class GameLib
	{
	}
}
