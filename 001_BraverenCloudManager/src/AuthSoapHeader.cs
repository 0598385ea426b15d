namespace Braveren.CloudManager
{
    // SOAP header of the Unified Library web service, shared by ULServiceReference and
    // ULSecureServiceReference (both contracts use the same namespace and actions).
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/")]
    public class AuthSoapHeader
    {
    }
}
