using System;
using System.Net;
using System.IO;
using System.Xml;


namespace Braveren.CloudManager
{
    /// <summary>
    /// Reads a Vimeo upload reply into Status, ErrorReason, FileId and RemoteURL. Any 200 or 201
    /// reply starts as success, and only a parsed "Verify" or "Complete" body can turn it into an
    /// abort.
    /// </summary>
    internal class ULHTTPResponseVimeo : ULHTTPResponse
    {
		internal override ULHTTPResponse Parse(string httpRequestType, HttpWebResponse httpResponse, FileTransferItem fileItem, bool additionalProcessing)
		{
			string responseString = GetResponseString(httpResponse);

			if (httpResponse.StatusCode == HttpStatusCode.OK ||
				httpResponse.StatusCode == HttpStatusCode.Created)
			{
				// Success becomes Processing when more requests follow for the file.
				// Request types other than Verify and Complete keep this status without reading
				// the body.
				Status = (additionalProcessing) ? FileTransferStatus.Processing : FileTransferStatus.Complete;

				// Parse verify response
				if (string.Compare(httpRequestType, "Verify", true) == 0)
				{
					try
					{
						XmlDocument xmlDoc = new XmlDocument();
						// With no resolver, DTDs and external entities named in the reply are
						// never fetched.
						xmlDoc.XmlResolver = null;
						xmlDoc.LoadXml(responseString);
						XmlElement rootNode = xmlDoc.DocumentElement;
						XmlNode node = rootNode.SelectSingleNode("@stat");
						if (node != null && string.Compare("ok", node.InnerText, true) == 0)
						{
							// Check the chunk size to see if upload of file is complete
							node = rootNode.SelectSingleNode("ticket/chunk/@size");
							FileInfo fi = new FileInfo(fileItem.LocalFilePath);
							long fileSize = 0;
							// The upload counts as incomplete only if the reported chunk size
							// parses and is smaller than the local file. A missing or unparsable
							// size leaves the status as success, and FileInfo.Length throws if the
							// local file is gone.
							if (node != null && long.TryParse(node.InnerText.Trim(), out fileSize) && fileSize < fi.Length)
							{
								// Aborted
								Status = FileTransferStatus.ErrorAborted;
								ErrorReason = "Incomplete file transfer";
							}
						}
						else
						{
							Status = FileTransferStatus.ErrorAborted;

							// ErrorReason stays unset when the reply has no err/@expl, so callers
							// may see ErrorAborted with no reason.
							node = rootNode.SelectSingleNode("err/@expl");
							if (node != null)
							{
								ErrorReason = node.InnerText.Trim();
							}
						}
					}
					catch (XmlException)
					{
						// Ignore: If the content is not what we are expecting we will abort.
					}
				}
				// Parse complete response
				else if (string.Compare(httpRequestType, "Complete", true) == 0)
				{
					try
					{
						XmlDocument xmlDoc = new XmlDocument();
						xmlDoc.XmlResolver = null;
						xmlDoc.LoadXml(responseString);
						XmlElement rootNode = xmlDoc.DocumentElement;
						XmlNode node = rootNode.SelectSingleNode("@stat");
						if (node != null && string.Compare("ok", node.InnerText, true) == 0)
						{
							// Get Vimeo Id
							node = rootNode.SelectSingleNode("ticket/@video_id");
							if (node != null)
							{
								FileId = node.InnerText.Trim();
								// The watch link is built only when a video id came back. A
								// successful reply without one leaves FileId and RemoteURL unset.
								RemoteURL = "https://vimeo.com/" + FileId;
							}
						}
						else
						{
							Status = FileTransferStatus.ErrorAborted;

							node = rootNode.SelectSingleNode("err/@expl");
							if (node != null)
							{
								ErrorReason = node.InnerText.Trim();
							}
						}
					}
					catch (XmlException)
					{
						// Ignore: If the content is not what we are expecting we will abort.
					}
				}
			}
			else
			{
				// On a non-success HTTP code the raw body becomes the error reason, because it is
				// not parsed.
				Status = FileTransferStatus.ErrorAborted;
				ErrorReason = responseString;
			}

			return this;
		}
    }
}
