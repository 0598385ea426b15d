/*
 * Supplies name and description strings for one soundstage element.
 */
namespace Braveren.TaltaNia
{

    public interface  ISoundstageElementDescription
    {
        string						Name						{get; }
        string						Description					{get; }
    }
}
