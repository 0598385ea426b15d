/*
 * Button list with its XML: a count, then per-index name, thumbnail ID, numeric ID, menu button
 * type, and default and auto-play flags.
 */
using System.Xml;

namespace Braveren.TaltaNia
{
    public interface IOperatorButtons
    {
        XmlDocument XML { get; }

        uint ButtonCount { get; }

        string Name(uint index);

        string ThumbnailId(uint index);

        int Id(uint index);

        eMenuButtonType Type(uint index);

        bool IsDefault(uint index);

        bool IsAutoPlay(uint index);
    }
}
