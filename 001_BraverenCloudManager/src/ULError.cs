using System;
using System.Diagnostics;

namespace Braveren.CloudManager
{
    /// <summary>
    /// Defines error messages used by CloudManager
    /// </summary>
    class ULError
    {
        /// <summary>
        /// Values run from 0 and index ErrorDescription directly, so adding a code needs a matching
        /// string at the same position.
        /// </summary>
        public enum ErrorCode
        {
            Success = 0,                    // No error
            NotSupported,                   // Operation not supported
            InvalidRequest,                 // The request is not valid
            InvalidWebServiceResponse,      // The web service response is invalid
            InvalidJobId,                   // Unrecognized jobId
            InvalidFileTransferRequest,     // Invalid request for file transfer
            WebRequestRejected,             // The file web transfer request could not be created
            FileTransferFailed,             // File transfer failed on low level (socket read/write, etc)
            TransferResponseError,          // Error reading the server's reply to a file transfer

            /// <summary>
            /// Marks the highest valid code; keep it equal to the last entry when codes are added.
            /// </summary>
            MaxErrorCode = TransferResponseError
        }

        // Must be ordered the same as the enum list!
        public static string[] ErrorDescription = {
                                                      "Succeeded",
                                                      "The requested operation is not supported.",
                                                      "The request text could not be processed.",
                                                      "There was a missing or invalid response from Braveren Cloud Service.",
                                                      "The JobId parameter is not a valid JobId string.",
                                                      "The file path and/or transfer data for a File Transfer request is not valid.",
                                                      "Could not obtain a web connection for file transfer.",
                                                      "The file transfer operation failed.",
                                                      "There was an error reading the server response for the file transfer."
                                                  };

        public static void TraceError( ULError.ErrorCode code, string context )
        {
            if ( code != ErrorCode.Success )
            {
                // An integer cast to ErrorCode outside the array's range throws here.
                Trace.WriteLine( String.Format( "{0}: error: {1}", context, ErrorDescription[( int )code] ) );
            }
        }
    }
}
