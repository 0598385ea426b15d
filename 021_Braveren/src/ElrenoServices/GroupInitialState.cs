/*
 * Whether a group starts expanded (the zero value) or collapsed.
 */
namespace Braveren.TaltaNia
{
	public enum GroupInitialState { Expanded, Collapsed };
}
