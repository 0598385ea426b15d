using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The operator manager's calls in the shorter form the editors use.
    /// </summary>
    public static class OperatorManagerExtensions
    {
        /// <summary>
        /// A read-only operator property from its XML (for example a copied keyframe's operator).
        /// </summary>
        public static IOperatorProperty GetOperatorProperties(this IOperatorManager manager, XmlDocument xml)
        {
            return manager.GetOperatorProperties(xml, false);
        }
    }
}
