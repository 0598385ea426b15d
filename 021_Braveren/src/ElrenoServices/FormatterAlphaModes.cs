/*
 * Alpha channel handling: keep it, generate it, or remove it.
 */
namespace Braveren.TaltaNia
{
	public enum FormatterAlphaModes
	{
		Keep,
		Generate,
		Remove,
	};
}
