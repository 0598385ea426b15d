using System;
using System.ServiceModel;

namespace Braveren.CloudManager.ULSecureServiceReference
{
	// Generate using svcutil from Unified Library Web Services Reference
	// svcutil /config:CloudManager.exe.config wsdl_location_online

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "System.ServiceModel", "4.0.0.0" )]
	[System.ServiceModel.ServiceContractAttribute( Namespace = "http://braveren.com/UnifiedLibraryWS/", ConfigurationName = "ULSecureServiceReference.ClientServiceSoap" )]
	public interface ClientServiceSoap
	{
		[System.ServiceModel.OperationContractAttribute( Action = "http://braveren.com/UnifiedLibraryWS/GetProviderList", ReplyAction = "*" )]
		[System.ServiceModel.XmlSerializerFormatAttribute( SupportFaults = true )]
		GetProviderListResponse GetProviderList( GetProviderListRequest request );

		[System.ServiceModel.OperationContractAttribute( Action = "http://braveren.com/UnifiedLibraryWS/GetClientToken", ReplyAction = "*" )]
		[System.ServiceModel.XmlSerializerFormatAttribute( SupportFaults = true )]
		GetClientTokenResponse GetClientToken( GetClientTokenRequest request );

		[System.ServiceModel.OperationContractAttribute( Action = "http://braveren.com/UnifiedLibraryWS/GetClientMetadata", ReplyAction = "*" )]
		[System.ServiceModel.XmlSerializerFormatAttribute( SupportFaults = true )]
		GetClientMetadataResponse GetClientMetadata( GetClientMetadataRequest request );

		[System.ServiceModel.OperationContractAttribute( Action = "http://braveren.com/UnifiedLibraryWS/ReleaseClientToken", ReplyAction = "*" )]
		[System.ServiceModel.XmlSerializerFormatAttribute( SupportFaults = true )]
		ReleaseClientTokenResponse ReleaseClientToken( ReleaseClientTokenRequest request );
	}
}
