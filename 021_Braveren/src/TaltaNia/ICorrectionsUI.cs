/*
 * Updates a correction description held in an XmlDocument passed by ref, for one source category.
 */
using System.Xml;

namespace Braveren.TaltaNia
{
    public interface ICorrectionsUI : IObjectSnapshot
    {
        bool UpdateCorrectionDescription(ref XmlDocument doc, SourceCategories eCat);
    }
}
