namespace Braveren.CloudManager.ULServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ClientServiceSoapClient : System.ServiceModel.ClientBase<ClientServiceSoap>, ClientServiceSoap {
        
        public ClientServiceSoapClient() {
        }
        
        public ClientServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ClientServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProviderListResponse ClientServiceSoap.GetProviderList(GetProviderListRequest request) {
            return base.Channel.GetProviderList(request);
        }
        
        public string GetProviderList(AuthSoapHeader AuthSoapHeader, int ProductID, string VersionID, int CategoryID, int CapabilityID, string LocaleCode) {
            GetProviderListRequest inValue = new GetProviderListRequest();
            inValue.AuthSoapHeader = AuthSoapHeader;
            inValue.ProductID = ProductID;
            inValue.VersionID = VersionID;
            inValue.CategoryID = CategoryID;
            inValue.CapabilityID = CapabilityID;
            inValue.LocaleCode = LocaleCode;
            GetProviderListResponse retVal = ((ClientServiceSoap)(this)).GetProviderList(inValue);
            return retVal.GetProviderListResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetClientTokenResponse ClientServiceSoap.GetClientToken(GetClientTokenRequest request) {
            return base.Channel.GetClientToken(request);
        }
        
        public string GetClientToken(AuthSoapHeader AuthSoapHeader, string ClientID, int CategoryID, string ProviderName) {
            GetClientTokenRequest inValue = new GetClientTokenRequest();
            inValue.AuthSoapHeader = AuthSoapHeader;
            inValue.ClientID = ClientID;
            inValue.CategoryID = CategoryID;
            inValue.ProviderName = ProviderName;
            GetClientTokenResponse retVal = ((ClientServiceSoap)(this)).GetClientToken(inValue);
            return retVal.GetClientTokenResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetClientMetadataResponse ClientServiceSoap.GetClientMetadata(GetClientMetadataRequest request) {
            return base.Channel.GetClientMetadata(request);
        }
        
        public string GetClientMetadata(AuthSoapHeader AuthSoapHeader, string ClientToken) {
            GetClientMetadataRequest inValue = new GetClientMetadataRequest();
            inValue.AuthSoapHeader = AuthSoapHeader;
            inValue.ClientToken = ClientToken;
            GetClientMetadataResponse retVal = ((ClientServiceSoap)(this)).GetClientMetadata(inValue);
            return retVal.GetClientMetadataResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReleaseClientTokenResponse ClientServiceSoap.ReleaseClientToken(ReleaseClientTokenRequest request) {
            return base.Channel.ReleaseClientToken(request);
        }
        
        public bool ReleaseClientToken(AuthSoapHeader AuthSoapHeader, string ClientToken) {
            ReleaseClientTokenRequest inValue = new ReleaseClientTokenRequest();
            inValue.AuthSoapHeader = AuthSoapHeader;
            inValue.ClientToken = ClientToken;
            ReleaseClientTokenResponse retVal = ((ClientServiceSoap)(this)).ReleaseClientToken(inValue);
            return retVal.ReleaseClientTokenResult;
        }
    }
}
