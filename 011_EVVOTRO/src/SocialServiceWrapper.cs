using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace EVVOTRO
{
	// EVVOTRO.USSUploadState
	public enum USSUploadState : int
	{
		/// <summary>
		/// Members carry explicit values because they cross into native code as int.
		/// </summary>
		USS_VIDEOUPLOAD_INITIAL = 0,
		USS_VIDEOUPLOAD_BEGIN = 1,
		USS_VIDEOUPLOAD_UPLOADING = 2,
		USS_VIDEOUPLOAD_VIDEO_DATA_SENT = 3,
		USS_VIDEOUPLOAD_FINISH = 4,
		USS_VIDEOUPLOAD_WATCHURL = 5,
		USS_VIDEOUPLOAD_ERROR = 6,
		USS_VIDEOUPLOAD_STATUS = 7,
		USS_VIDEOUPLOAD_FORCE_TERMINATE = 8
	}
	// EVVOTRO.USS_RESPONSE
	public enum USS_RESPONSE : int
	{
		/// <summary>
		/// Response codes start at 10, so a zero or an upload stage value passed in their place
		/// matches no member.
		/// </summary>
		OK = 10,
		INVALID_NETWORK = 11,
		NO_INIT = 12,
		ACCOUNT_ERROR = 13,
		UPLOAD_LIMITATION_EXCEEDED = 14,
		METADATA_MISSED = 15,
		VIDEOINFO_MISSED = 16,
		CANCEL = 17,
		METADATA_ERROR = 18,
		NO_AUTH = 19
	}
	// EVVOTRO.UploadCallBackDelegate
	public delegate void UploadCallBackDelegate(EVVOTRO.USSUploadState state, double progress);
	// EVVOTRO.SocialServiceWrapper
	/// <summary>
	/// Signs in to one sharing site and uploads a video to it. The sign-in is the Unified Library
	/// web service's token exchange, at the addresses of the settings "ULService" and
	/// "ULSecureService" in EVVOTRO.dll.config: the provider list names the site's sign-in page,
	/// opening that page with a new client token signs the user in, and the client metadata of the
	/// token gives the user, the authentication token and the site's upload requests. A site the
	/// service does not list, or a service that cannot be reached, answers INVALID_NETWORK.
	/// </summary>
	public class SocialServiceWrapper
	{
		private const string ServiceNamespace = "http://braveren.com/UnifiedLibraryWS/";
		private static readonly Lazy<KeyValueConfigurationCollection> Settings = new Lazy<KeyValueConfigurationCollection>(() => ConfigurationManager.OpenExeConfiguration(typeof(SocialServiceWrapper).Assembly.Location).AppSettings.Settings);

		private readonly string _site;
		private readonly object _lock = new object();
		private UploadCallBackDelegate _callback;
		private string _clientToken;
		private XmlDocument _metadata;
		private string _userName = string.Empty;
		private string _watchUrl = string.Empty;
		private bool _cancel;

		/// <summary>
		/// cloudType picks the site: 0 YouTube, 1 Facebook, 3 Vimeo, 4 Box.
		/// </summary>
		public SocialServiceWrapper(int cloudType)
		{
			switch (cloudType)
			{
				case 0:
					_site = "YouTube";
					break;
				case 1:
					_site = "Facebook";
					break;
				case 3:
					_site = "Vimeo";
					break;
				case 4:
					_site = "Box";
					break;
			}
		}

		/// <summary>
		/// Signs in anew. ownerWindow would own the site's sign-in page; the page signs the user in
		/// when it is opened with the client token, so nothing is shown. A page or service that
		/// refuses the token answers NO_AUTH.
		/// </summary>
		public USS_RESPONSE checkAuthentication(IntPtr ownerWindow)
		{
			XmlDocument providers = LoadXml(CallService("ULService", "GetProviderList", "ProductID", "0", "VersionID",
				typeof(SocialServiceWrapper).Assembly.GetName().Version.ToString(), "CategoryID", "1", "CapabilityID", "1",
				"LocaleCode", CultureInfo.CurrentUICulture.Name));
			if (providers == null)
			{
				return USS_RESPONSE.INVALID_NETWORK;
			}
			XmlNode page = providers.SelectNodes("/*/Provider").Cast<XmlNode>()
				.Where(node => string.Equals(Text(node, "Name"), _site, StringComparison.OrdinalIgnoreCase))
				.Select(node => node.SelectSingleNode("WebAppURL")).FirstOrDefault();
			if (page == null)
			{
				return USS_RESPONSE.INVALID_NETWORK;
			}
			string token = Guid.NewGuid().ToString();
			try
			{
				WebRequest.Create(page.InnerText.Trim() + "?ClientToken=" + Uri.EscapeDataString(token)).GetResponse().Close();
			}
			catch (WebException ex)
			{
				if (ex.Response == null)
				{
					return USS_RESPONSE.INVALID_NETWORK;
				}
				ex.Response.Close();
				return USS_RESPONSE.NO_AUTH;
			}
			string metadata = CallService("ULSecureService", "GetClientMetadata", "ClientToken", token);
			if (metadata == null)
			{
				return USS_RESPONSE.INVALID_NETWORK;
			}
			XmlDocument document = LoadXml(metadata);
			if (document == null || document.SelectSingleNode("/*/Upload/AuthenticationToken") == null)
			{
				return USS_RESPONSE.NO_AUTH;
			}
			ReleaseClientToken();
			lock (_lock)
			{
				_clientToken = token;
				_metadata = document;
				_userName = Text(document.DocumentElement, "Upload/UserID");
			}
			return USS_RESPONSE.OK;
		}

		public string getServiceUserName()
		{
			lock (_lock)
			{
				return _userName;
			}
		}

		/// <summary>
		/// Empty until the site has answered the upload with the video's address.
		/// </summary>
		public string getWatchURL()
		{
			lock (_lock)
			{
				return _watchUrl;
			}
		}

		public void registerCallback(UploadCallBackDelegate callback)
		{
			lock (_lock)
			{
				_callback = callback;
			}
		}

		/// <summary>
		/// Starts the upload on a worker thread and answers at once: OK, or NO_AUTH (with the
		/// ERROR stage) when no sign-in holds. The worker reports BEGIN, UPLOADING with the percent
		/// of the file sent, and once the site has answered with the video's address UPLOADING 100,
		/// VIDEO_DATA_SENT, WATCHURL and FINISH; a failed request reports ERROR.
		/// </summary>
		public USS_RESPONSE uploadVideo(string fileLocation, string title, string description, string privacy, string tag, string parentID)
		{
			XmlDocument metadata;
			lock (_lock)
			{
				metadata = _metadata;
				_watchUrl = string.Empty;
				_cancel = false;
			}
			if (metadata == null)
			{
				Report(USSUploadState.USS_VIDEOUPLOAD_ERROR, 0);
				return USS_RESPONSE.NO_AUTH;
			}
			NameValueCollection values = new NameValueCollection();
			foreach (XmlNode node in metadata.SelectNodes("/*/Upload/*"))
			{
				values[node.Name] = node.InnerText.Trim();
			}
			values["AUTH_TOKEN"] = values["AuthenticationToken"];
			values["USER"] = values["UserID"];
			values["BOUNDARY_STRING"] = "EVVOTRO" + Guid.NewGuid().ToString("N");
			values["FILE_NAME"] = Path.GetFileName(fileLocation);
			values["FILE_TYPE"] = FileType(fileLocation);
			values["TITLE"] = title;
			values["DESCRIPTION"] = description;
			values["PRIVACY"] = privacy;
			values["TAGS"] = tag;
			values["PARENT_ID"] = parentID;
			Thread worker = new Thread(delegate() { Upload(metadata.SelectSingleNode("/*/UploadData"), fileLocation, values); });
			worker.IsBackground = true;
			worker.Start();
			return USS_RESPONSE.OK;
		}

		/// <summary>
		/// Signs out: the site forgets the client token and its authentication token.
		/// </summary>
		public void logout()
		{
			ReleaseClientToken();
		}

		/// <summary>
		/// Ends a running upload and the sign-in; nothing is reported after it.
		/// </summary>
		public void close()
		{
			lock (_lock)
			{
				_cancel = true;
				_callback = null;
			}
			ReleaseClientToken();
		}

		private void ReleaseClientToken()
		{
			string token;
			lock (_lock)
			{
				token = _clientToken;
				_clientToken = null;
				_metadata = null;
				_userName = string.Empty;
			}
			if (token != null)
			{
				CallService("ULSecureService", "ReleaseClientToken", "ClientToken", token);
			}
		}

		private void Upload(XmlNode uploadData, string fileLocation, NameValueCollection values)
		{
			Report(USSUploadState.USS_VIDEOUPLOAD_BEGIN, 0);
			try
			{
				string answer = null;
				XmlNode list = uploadData.SelectSingleNode("@HTTPRequestList");
				if (list != null && string.Compare(list.Value, "true", true) == 0)
				{
					// One request a step (Upload, Verify, Complete); only the Upload step sends the file.
					foreach (XmlElement step in uploadData.SelectNodes("HTTPRequestList/HTTPRequest"))
					{
						bool upload = step.GetAttribute("Type") == "Upload";
						answer = Send(step.GetAttribute("Method"), Text(step, "URL"), step.SelectNodes("HTTPHeaders/Header"), values,
							upload ? fileLocation : null, string.Empty, string.Empty, string.Empty);
					}
				}
				else
				{
					answer = Send("POST", Text(uploadData, "UploadURL"), uploadData.SelectNodes("UploadHTTPHeaders/Header"), values, fileLocation,
						Text(uploadData, "UploadFormData"), Text(uploadData, "UploadFileHeader"), Text(uploadData, "UploadFileTrailer"));
				}
				string url = ReadWatchUrl(answer);
				if (url == null)
				{
					Report(USSUploadState.USS_VIDEOUPLOAD_ERROR, 100);
					return;
				}
				lock (_lock)
				{
					_watchUrl = url;
				}
				Report(USSUploadState.USS_VIDEOUPLOAD_UPLOADING, 100);
				Report(USSUploadState.USS_VIDEOUPLOAD_VIDEO_DATA_SENT, 100);
				Report(USSUploadState.USS_VIDEOUPLOAD_WATCHURL, 100);
				Report(USSUploadState.USS_VIDEOUPLOAD_FINISH, 100);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception)
			{
				Report(USSUploadState.USS_VIDEOUPLOAD_ERROR, 0);
			}
		}

		/// <summary>
		/// Sends one request with the file (if any) between the form data and file header before it
		/// and the trailer after it, and answers the site's reply. A refused request throws.
		/// </summary>
		private string Send(string method, string url, XmlNodeList headers, NameValueCollection values, string fileLocation, string formData, string fileHeader, string fileTrailer)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Substitute(url, values));
			request.Method = method;
			request.ServicePoint.Expect100Continue = false;
			foreach (XmlNode header in headers)
			{
				string name = Text(header, "Name");
				string value = Substitute(Text(header, "Value"), values);
				if (string.Compare(name, "Content-Type", true) == 0)
				{
					request.ContentType = value;
				}
				else if (string.Compare(name, "Connection", true) == 0)
				{
					request.KeepAlive = string.Compare(value, "close", true) != 0;
				}
				else if (string.Compare(name, "Content-Length", true) != 0)
				{
					request.Headers[name] = value;
				}
			}
			if (fileLocation != null)
			{
				byte[] head = Encoding.UTF8.GetBytes(Substitute(formData, values) + Substitute(fileHeader, values));
				byte[] tail = Encoding.UTF8.GetBytes(Substitute(fileTrailer, values));
				using (FileStream file = File.OpenRead(fileLocation))
				{
					request.ContentLength = head.Length + file.Length + tail.Length;
					request.AllowWriteStreamBuffering = false;
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(head, 0, head.Length);
						byte[] buffer = new byte[65536];
						long sent = 0;
						int read;
						while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
						{
							lock (_lock)
							{
								if (_cancel)
								{
									throw new OperationCanceledException();
								}
							}
							stream.Write(buffer, 0, read);
							sent += read;
							if (sent < file.Length)
							{
								Report(USSUploadState.USS_VIDEOUPLOAD_UPLOADING, sent * 100.0 / file.Length);
							}
						}
						stream.Write(tail, 0, tail.Length);
					}
				}
			}
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// The video's address from the site's last answer: a YouTube entry's video id, or the
		/// video id of a Vimeo ticket that completed; null when the answer holds none.
		/// </summary>
		private string ReadWatchUrl(string answer)
		{
			XmlDocument document = LoadXml(answer);
			if (document == null)
			{
				return null;
			}
			XmlNamespaceManager names = new XmlNamespaceManager(document.NameTable);
			names.AddNamespace("media", "http://search.yahoo.com/mrss/");
			names.AddNamespace("yt", "https://gdata.youtube.com/schemas/2007");
			XmlNode id = document.SelectSingleNode("/*/media:group/yt:videoid", names);
			if (id != null)
			{
				return "http://www.youtube.com/watch?v=" + id.InnerText.Trim();
			}
			id = document.SelectSingleNode("/rsp[@stat='ok']/ticket/@video_id");
			return id != null ? "https://vimeo.com/" + id.Value : null;
		}

		/// <summary>
		/// Fills a template of the upload data: a line break with its indent goes, the two
		/// characters \r\n become a line break, and each UL_TOKEN_&lt;NAME&gt; takes its value, the
		/// longest names first (so UL_TOKEN_USER does not eat UL_TOKEN_USERID).
		/// </summary>
		private static string Substitute(string text, NameValueCollection values)
		{
			text = Regex.Replace(text.Trim(), "\\n\\s+", "").Replace("\\r\\n", "\r\n");
			foreach (string name in values.AllKeys.OrderByDescending(key => key.Length))
			{
				text = text.Replace("UL_TOKEN_" + name.ToUpperInvariant(), values[name] ?? string.Empty);
			}
			return text;
		}

		private static string FileType(string fileLocation)
		{
			string extension = Path.GetExtension(fileLocation);
			if (string.Compare(extension, ".mov", true) == 0)
			{
				return "Quicktime";
			}
			return string.Compare(extension, ".wmv", true) == 0 ? "wmv" : "mp4";
		}

		private void Report(USSUploadState state, double progress)
		{
			UploadCallBackDelegate callback;
			lock (_lock)
			{
				callback = _cancel ? null : _callback;
			}
			if (callback != null)
			{
				callback(state, progress);
			}
		}

		/// <summary>
		/// Calls one operation of the web service at the address the setting names and answers its
		/// result text; null when there is no address or the call fails.
		/// </summary>
		private static string CallService(string setting, string operation, params string[] arguments)
		{
			KeyValueConfigurationElement address = Settings.Value[setting];
			if (address == null)
			{
				return null;
			}
			StringBuilder body = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>");
			body.Append("<").Append(operation).Append(" xmlns=\"").Append(ServiceNamespace).Append("\">");
			for (int i = 0; i + 1 < arguments.Length; i += 2)
			{
				body.Append("<").Append(arguments[i]).Append(">").Append(SecurityElement.Escape(arguments[i + 1])).Append("</").Append(arguments[i]).Append(">");
			}
			body.Append("</").Append(operation).Append("></soap:Body></soap:Envelope>");
			try
			{
				using (WebClient client = new WebClient())
				{
					client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
					client.Headers["SOAPAction"] = "\"" + ServiceNamespace + operation + "\"";
					client.Encoding = Encoding.UTF8;
					XmlDocument answer = LoadXml(client.UploadString(address.Value, body.ToString()));
					XmlNode result = answer == null ? null : answer.SelectSingleNode("//*[local-name()='" + operation + "Result']");
					return result != null ? result.InnerText : null;
				}
			}
			catch (WebException)
			{
				return null;
			}
		}

		private static XmlDocument LoadXml(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return null;
			}
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			try
			{
				document.LoadXml(text);
				return document;
			}
			catch (XmlException)
			{
				return null;
			}
		}

		private static string Text(XmlNode node, string path)
		{
			XmlNode child = node.SelectSingleNode(path);
			return child != null ? child.InnerText.Trim() : string.Empty;
		}
	}
}
