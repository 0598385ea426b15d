/*
 * Detail kinds: face, edge and shadow, numbered 0 to 2.
 */
namespace Braveren.TaltaNia
{
	public enum DetailTypes
	{
		Face, Edge, Shadow,
	};
}
