namespace Gatya
{
	public class Object
	{
	}

	public class Item
	{
	}
}
