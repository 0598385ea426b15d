using System;
using System.Collections.Specialized;
using System.Text;

namespace Braveren.CloudManager
{
    /// <summary>
    /// One step (Upload, Metadata, Verify or Complete) of a provider's upload sequence, built from
    /// the transfer data. Url, headers and texts are templates: the per-file tokens
    /// UL_TOKEN_FILE_NAME, UL_TOKEN_FILE_TYPE and UL_TOKEN_FILE_ID, and UL_TOKEN_&lt;NAME&gt; for a
    /// file parameter or upload parameter, are filled in for the current file when read.
    /// </summary>
    internal class ULHTTPRequest
    {
        private string _url;
        private string _bodyData;
        private string _uploadFileHeader;
        private string _uploadFileTrailer;

        public ULHTTPRequest(string type, string method)
        {
            Type = type;
            Method = method;
        }

        public string Type { get; private set; }
        public string Method { get; private set; }

        public NameValueCollection UploadParameters { get; set; }
        public NameValueCollection Headers { get; set; }

        // The current file
        public string FileName { get; set; }
        public string VideoFileType { get; set; }
        public string FileId { get; set; }
        public NameValueCollection Parameters { get; set; }

        public string Url
        {
            get { return Substitute(_url); }
            set { _url = value; }
        }

        public string BodyData
        {
            get { return Substitute(_bodyData); }
            set { _bodyData = value; }
        }

        public string UploadFileHeader
        {
            get { return Substitute(_uploadFileHeader); }
            set { _uploadFileHeader = value; }
        }

        public string UploadFileTrailer
        {
            get { return Substitute(_uploadFileTrailer); }
            set { _uploadFileTrailer = value; }
        }

        /// <summary>
        /// Bytes sent besides the file itself: the body text, file header and trailer as UTF-8.
        /// </summary>
        public int ContentLength
        {
            get
            {
                return Encoding.UTF8.GetByteCount(
                    (BodyData ?? string.Empty) + (UploadFileHeader ?? string.Empty) + (UploadFileTrailer ?? string.Empty));
            }
        }

        /// <summary>
        /// A request can be sent only to an absolute http or https address.
        /// </summary>
        public bool IsValid
        {
            get
            {
                Uri uri;
                return Uri.TryCreate(Url, UriKind.Absolute, out uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            }
        }

        public string HeaderValue(string name)
        {
            return Substitute(Headers[name]);
        }

        private string Substitute(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            text = text.Replace("UL_TOKEN_FILE_NAME", FileName ?? string.Empty);
            text = text.Replace("UL_TOKEN_FILE_TYPE", VideoFileType ?? string.Empty);
            text = text.Replace("UL_TOKEN_FILE_ID", FileId ?? string.Empty);
            foreach (NameValueCollection parameters in new NameValueCollection[] { Parameters, UploadParameters })
            {
                if (parameters != null)
                {
                    foreach (string name in parameters.AllKeys)
                    {
                        text = text.Replace("UL_TOKEN_" + name.ToUpperInvariant(), parameters[name]);
                    }
                }
            }
            return text;
        }
    }
}
