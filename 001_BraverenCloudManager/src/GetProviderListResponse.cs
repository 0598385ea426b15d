namespace Braveren.CloudManager
{
    // SOAP message of the Unified Library web service, shared by ULServiceReference and
    // ULSecureServiceReference (both contracts use the same namespace and actions).
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetProviderListResponse", WrapperNamespace = "http://braveren.com/UnifiedLibraryWS/", IsWrapped = true)]
    public class GetProviderListResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "http://braveren.com/UnifiedLibraryWS/", Order = 0)]
        public string GetProviderListResult;
    }
}
