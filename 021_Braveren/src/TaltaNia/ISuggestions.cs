/*
 * A snapshot that gives the main, in and out thumbnail positions, plus a check of whether the
 * interface is valid.
 */
namespace Braveren.TaltaNia
{

	/// <summary>
	/// @ingroup PublicInterfaces
	/// </summary>
	public interface ISuggestions : IObjectSnapshot, IQueryInterface
	{
		MTime	GetThumbnailPosition();
        MTime GetThumbnailInPosition();
        MTime GetThumbnailOutPosition();
		bool	IsInterfaceValid();
	}
}
