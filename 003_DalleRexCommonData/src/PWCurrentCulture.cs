/*
 * Declares an empty class with a parameterless constructor and nothing else.
 */
namespace DalleRex.CommonData
{
	public class PWCurrentCulture
	{
		public PWCurrentCulture()
		{
		}
	}
}
