/*
 * The trim edge: None is 0, In is 1, Out is 2.
 */
namespace Braveren.TaltaNia
{
	public enum  TrimPosition
	{
		None,
		In,
		Out
	}
}
