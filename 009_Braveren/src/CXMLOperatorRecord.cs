using System.Xml;
using Braveren.TaltaNia;

public partial class CXMLOperatorRecord
{
    /// <summary>
    /// The titler (IMG) initialization data with the texts its TranslateStrings element translates.
    /// The operator descriptions name no entry of that element, so the data keeps its texts.
    /// </summary>
    private void TranslateIMGInitializationData(ref IOperatorInitializationData initializationData, XmlElement translateTag)
    {
    }
}
