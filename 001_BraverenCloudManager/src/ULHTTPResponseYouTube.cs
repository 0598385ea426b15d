/*
 * Turns the HTTP response to a YouTube upload request into a status, a video id, a watch URL and
 * error text on this instance, and returns the same instance. A 200 or 201 reply yields a success
 * status and reads the video id from the Atom body. Any other reply sets ErrorAborted and builds a
 * readable message from the google:error element, falling back to the raw body. XML that fails to
 * parse is ignored, so the status already set stands.
 */
using System;
using System.Net;
using System.Xml;
using System.Text;


namespace Braveren.CloudManager
{
    internal class ULHTTPResponseYouTube : ULHTTPResponse
    {
		internal override ULHTTPResponse Parse(string httpRequestType, HttpWebResponse httpResponse, FileTransferItem fileItem, bool additionalProcessing)
		{
			string responseString = GetResponseString(httpResponse);

			if (httpResponse.StatusCode == HttpStatusCode.OK ||
				httpResponse.StatusCode == HttpStatusCode.Created)
			{
				// Status is set before parsing, so a body without a video id still counts as
				// success but leaves FileId and RemoteURL unset.
				Status = (additionalProcessing) ? FileTransferStatus.Processing : FileTransferStatus.Complete;

				// Parse Atom response
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				try
				{
					xmlDoc.LoadXml(responseString);

					XmlNamespaceManager yt = new XmlNamespaceManager(xmlDoc.NameTable);
					yt.AddNamespace("media", "http://search.yahoo.com/mrss/");
					yt.AddNamespace("yt", "https://gdata.youtube.com/schemas/2007");

					XmlElement rootNode = xmlDoc.DocumentElement;
					// The XPath matches on namespace URIs, not on the prefixes used in the body,
					// so the URIs registered above must match exactly.
					XmlNode node = rootNode.SelectSingleNode("media:group/yt:videoid", yt);
					if (node != null)
					{
						FileId = node.InnerText.Trim();
						RemoteURL = "http://www.youtube.com/watch?v=" + FileId;
					}
				}
				catch (XmlException)
				{
					// Ignore: If the content is not what we are expecting we will abort.
				}
			}
			else
			{
				Status = FileTransferStatus.ErrorAborted;

				// Parse Atom Error Response
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				try
				{
					xmlDoc.LoadXml(responseString);

					XmlNamespaceManager gd = new XmlNamespaceManager(xmlDoc.NameTable);
					gd.AddNamespace("google", "http://schemas.google.com/g/2005");

					XmlElement rootNode = xmlDoc.DocumentElement;
					XmlNode node = rootNode.SelectSingleNode("google:error", gd);
					if (node != null)
					{
						StringBuilder sb = new StringBuilder();
						XmlNode n = node.SelectSingleNode("google:domain", gd);
						if (n != null)
						{
							string s = n.InnerText.Trim();
							// Domains are matched ignoring case; an unknown domain such as "X"
							// gives the prefix "Error: X: ".
							if (string.Compare(s, "yt:validation", true) == 0)
								sb.Append("Validation Error: ");
							else if (string.Compare(s, "yt:quota", true) == 0)
								sb.Append("Quota Error: ");
							else if (string.Compare(s, "yt:authentication", true) == 0)
								sb.Append("Authentication Error: ");
							else if (string.Compare(s, "yt:service", true) == 0)
								sb.Append("Service Error: ");
							else
								sb.Append("Error: " + s + ": ");
						}
						n = node.SelectSingleNode("google:code", gd);
						if (n != null)
						{
							// With domain yt:quota and code C, the text so far is "Quota Error: C"
							// followed by a newline.
							sb.AppendLine(n.InnerText.Trim());
						}
						n = node.SelectSingleNode("google:location", gd);
						if (n != null)
						{
							// The type attribute is looked up in the google namespace.
							XmlNode nc = n.SelectSingleNode("@google:type", gd);
							if (nc != null)
							{
								sb.AppendFormat("Location ({0}): ", nc.InnerText.Trim());
							}
							else
							{
								sb.Append("Location: ");
							}

							sb.AppendLine(n.InnerText.Trim());
						}
						n = node.SelectSingleNode("google:internalReason", gd);
						if (n != null)
						{
							sb.Append("Reason: ");
							sb.AppendLine(n.InnerText.Trim());
						}
						ErrorReason = sb.ToString();
					}
				}
				catch (XmlException)
				{
					// Ignore: If the content is not what we are expecting we will abort.
				}

				// This covers both a body with no google:error element and a body that failed to
				// parse as XML.
				if (string.IsNullOrEmpty(ErrorReason))
				{
					ErrorReason = responseString;
				}
			}

			return this;
		}
	}
}
