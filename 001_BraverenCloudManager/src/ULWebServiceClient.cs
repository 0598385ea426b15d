/*
 * Wraps three calls of the Unified Library web service so that any failure becomes null (or false)
 * plus a trace line, never an exception. Every call builds its binding and address anew from the
 * application settings, keyed by the service name and the current ConnectionServer, so a change to
 * ConnectionServer applies from the next call on. The plain service goes through its generated
 * client, while the secure service goes through CallSecureService and a ChannelFactory. Either way
 * the client or factory is aborted in a finally block as soon as the single call ends.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.ServiceModel;

namespace Braveren.CloudManager
{
    /// <summary>
    /// Calls the Unified Library web service on the chosen server. Each server's addresses come
    /// from the settings "ULService.&lt;Server&gt;" and "ULSecureService.&lt;Server&gt;"; a failed
    /// call, or a server with no address, gives null.
    /// </summary>
    static class ULWebServiceClient
    {
        /// <summary>
        /// The web service servers; SetServer takes their numbers.
        /// </summary>
        public enum WSServer
        {
            /// <summary>
            /// Production is 0, so until ConnectionServer is assigned, every call goes to
            /// Production.
            /// </summary>
            Production = 0,
            Staging = 1,
            Development = 2,
            Local = 3
        }

        /// <summary>
        /// Shared by all callers and read without locking in GetServiceUrl on each call.
        /// </summary>
        public static WSServer ConnectionServer { get; set; }

        /// <summary>
        /// A missing address throws InvalidOperationException inside the try, so it also ends in
        /// null here.
        /// </summary>
        public static string GetProviderList(int appId, string appVersion, int categories, int capabilities, string culture)
        {
            try
            {
                ULServiceReference.ClientServiceSoapClient client =
                    new ULServiceReference.ClientServiceSoapClient(CreateBinding("ULService"), CreateAddress("ULService"));
                try
                {
                    // A fresh AuthSoapHeader, as constructed, goes with every call.
                    return client.GetProviderList(new AuthSoapHeader(), appId, appVersion, categories, capabilities, culture);
                }
                finally
                {
                    // Runs after both a result and a fault, so no client outlives its one call.
                    client.Abort();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("GetProviderList failed: " + ex.Message, "ULWebServiceClient");
                return null;
            }
        }

        public static string GetClientMetadata(string clientToken)
        {
            try
            {
                GetClientMetadataRequest request = new GetClientMetadataRequest();
                request.AuthSoapHeader = new AuthSoapHeader();
                request.ClientToken = clientToken;
                // The delegate captures the built request; CallSecureService supplies the channel
                // and returns the delegate's result.
                return CallSecureService(delegate(ULSecureServiceReference.ClientServiceSoap service)
                {
                    return service.GetClientMetadata(request).GetClientMetadataResult;
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("GetClientMetadata failed: " + ex.Message, "ULWebServiceClient");
                return null;
            }
        }

        public static bool ReleaseClientToken(string clientToken)
        {
            try
            {
                ReleaseClientTokenRequest request = new ReleaseClientTokenRequest();
                request.AuthSoapHeader = new AuthSoapHeader();
                request.ClientToken = clientToken;
                return CallSecureService(delegate(ULSecureServiceReference.ClientServiceSoap service)
                {
                    return service.ReleaseClientToken(request).ReleaseClientTokenResult;
                });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ReleaseClientToken failed: " + ex.Message, "ULWebServiceClient");
                // False covers both a failed call and a service that answered false; the caller
                // cannot tell them apart.
                return false;
            }
        }

        /// <summary>
        /// Exceptions from building the factory or from the call are not caught here; each public
        /// caller's catch turns them into null or false.
        /// </summary>
        private static T CallSecureService<T>(Func<ULSecureServiceReference.ClientServiceSoap, T> call)
        {
            ChannelFactory<ULSecureServiceReference.ClientServiceSoap> factory =
                new ChannelFactory<ULSecureServiceReference.ClientServiceSoap>(CreateBinding("ULSecureService"), CreateAddress("ULSecureService"));
            try
            {
                // The channel is not closed on its own; aborting its factory in the finally also
                // ends the channels the factory made.
                return call(factory.CreateChannel());
            }
            finally
            {
                factory.Abort();
            }
        }

        private static string GetServiceUrl(string service)
        {
            // For example, "ULSecureService" with ConnectionServer Staging reads the setting
            // "ULSecureService.Staging".
            string url = ConfigurationManager.AppSettings[service + "." + ConnectionServer.ToString()];
            // A missing or empty setting stops the call before any binding or address is made.
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("No address for " + service + " on server " + ConnectionServer.ToString());
            }
            return url;
        }

        private static EndpointAddress CreateAddress(string service)
        {
            return new EndpointAddress(GetServiceUrl(service));
        }

        private static BasicHttpBinding CreateBinding(string service)
        {
            // Transport security only for addresses starting with "https:" in any case; every
            // other address gets an unsecured binding.
            BasicHttpBinding binding = new BasicHttpBinding(
                GetServiceUrl(service).StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            // 4 * 1024 * 1024 = 4,194,304 bytes caps both the whole reply and any single string in
            // it; a larger reply fails, and the caller returns null.
            binding.MaxReceivedMessageSize = 4 * 1024 * 1024;
            binding.ReaderQuotas.MaxStringContentLength = 4 * 1024 * 1024;
            return binding;
        }
    }
}
