/*
 * Holds a city by its name only, with no other behaviour.
 */
namespace Calvora.RealEstate
{
	public class City
	{
		public string Name { get; set; }

	}
}
