/*
 * Function, filter or none, with the explicit values 0, 1 and 2.
 */
namespace Braveren.TaltaNia
{
	public enum FunctionType
	{
		Function = 0,
		Filter = 1,
		None = 2
	}
}
