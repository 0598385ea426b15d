using System.Xml.XPath;
using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Accessing the effect property interface
    /// </summary>
    public interface IAccessProperty : IObjectSnapshot, IQueryInterface
    {
        /// <summary>
        /// Get separated category of property interface.
        /// </summary>
        /// <param name="type">Category of effect argument</param>
        /// <returns>The pointer to property interface</returns>
        IOperatorProperty        GetProperty(SourceCategories type);

        /// <summary>
        /// Get a effect inputs.
        /// </summary>
        /// <param name="type">Category of effect</param>
        /// <returns>The pointer to input interface</returns>
        IOperatorInputs          GetInputs(SourceCategories type);

        /// <summary>
        /// Returns the initialization data for the given category.
        /// </summary>
        IOperatorInitializationData GetInitializationData(SourceCategories type);
        IOperatorEditorDescription GetEditorDescription(SourceCategories type);

        /// <summary>
        /// Returns every property for the category as a single XML document.
        /// </summary>
        XmlDocument GetFullPropertyXML(SourceCategories type);
    }
}
