using System.IO;
using System.Net;

namespace Braveren.CloudManager
{
    /// <summary>
    /// A provider's reply to one upload step, read by the parser of that provider.
    /// </summary>
    internal abstract class ULHTTPResponse
    {
        public FileTransferStatus Status { get; protected set; }
        public string ErrorReason { get; protected set; }
        public string FileId { get; protected set; }
        public string RemoteURL { get; protected set; }

        internal abstract ULHTTPResponse Parse(string httpRequestType, HttpWebResponse httpResponse, FileTransferItem fileItem, bool additionalProcessing);

        /// <summary>
        /// Picks the parser by the Provider upload parameter; an unknown provider gives null, which
        /// the caller treats as no reply.
        /// </summary>
        internal static ULHTTPResponse ParseProviderResponse(string provider, string httpRequestType, HttpWebResponse httpResponse, FileTransferItem fileItem, bool additionalProcessing)
        {
            ULHTTPResponse response = null;
            if (string.Compare(provider, "YouTube", true) == 0)
            {
                response = new ULHTTPResponseYouTube();
            }
            else if (string.Compare(provider, "Vimeo", true) == 0)
            {
                response = new ULHTTPResponseVimeo();
            }
            return (response != null) ? response.Parse(httpRequestType, httpResponse, fileItem, additionalProcessing) : null;
        }

        internal static string GetResponseString(HttpWebResponse httpResponse)
        {
            using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
