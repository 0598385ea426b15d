namespace Braveren.CloudManager
{
    // SOAP message of the Unified Library web service, shared by ULServiceReference and
    // ULSecureServiceReference (both contracts use the same namespace and actions).
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetProviderList", WrapperNamespace = "http://braveren.com/UnifiedLibraryWS/", IsWrapped = true)]
    public class GetProviderListRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/")]
        public AuthSoapHeader AuthSoapHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/", Order = 0)]
        public int ProductID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/", Order = 1)]
        public string VersionID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/", Order = 2)]
        public int CategoryID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/", Order = 3)]
        public int CapabilityID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/", Order = 4)]
        public string LocaleCode;
    }
}
