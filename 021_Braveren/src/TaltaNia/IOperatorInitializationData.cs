/*
 * Operator initialization data exposed as an XmlDocument.
 */
using System.Xml;

namespace Braveren.TaltaNia
{
    public interface IOperatorInitializationData
    {
        XmlDocument XML { get; }
    }
}
