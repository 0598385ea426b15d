// Stand-in for the cloud library's transfer job: a job of the cloud manager, kept in step with it over its pipe.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace UnifiedLibrary
{
    internal class TransferJob : NativeObject
    {
        private readonly CloudConnector _connector;

        internal readonly Guid JobId = Guid.NewGuid();
        internal readonly Provider Provider;
        internal readonly FileTransferDirection Direction;
        internal uint Priority = 10;
        internal readonly TransferItemList Items = new TransferItemList();
        internal readonly ParameterSet DefaultParameters = new ParameterSet();
        internal readonly ParameterSet TransferParameters = new ParameterSet();
        internal FileTransferStatus Status = FileTransferStatus.none;
        internal uint CurrentFileIndex;
        internal uint TimeRemaining;
        internal bool BindingValid = true;

        internal TransferJob(CloudConnector connector, Provider provider, FileTransferDirection direction)
        {
            _connector = connector;
            Provider = provider;
            Direction = direction;
        }

        /// <summary>
        /// The provider's page that opens the upload session of this job; the job id is its client
        /// token.
        /// </summary>
        internal string WebAppUrl
        {
            get { return Provider.WebAppUrl + "?ClientToken=" + JobId.ToString(); }
        }

        internal ulong TotalSize
        {
            get { return Sum(i => i.TotalBytes); }
        }

        internal ulong CurrentSize
        {
            get { return Sum(i => i.BytesTransferred); }
        }

        /// <summary>
        /// Files that are through, whether finished or failed.
        /// </summary>
        internal uint FilesDone
        {
            get { return (uint)Sum(i => (i.Status == FileTransferStatus.completed || i.Status == FileTransferStatus.error) ? 1UL : 0UL); }
        }

        private ulong Sum(Func<TransferItem, ulong> value)
        {
            ulong sum = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                sum += value(Items[i]);
            }
            return sum;
        }

        /// <summary>
        /// Asks the cloud manager for the transfer data of the web session; its provider
        /// parameters become the job's transfer parameters, its metadata fields the defaults.
        /// </summary>
        internal bool ProcessWebSessionResult()
        {
            XElement response = _connector.SendRequest(new XElement("Req",
                new XAttribute("Cmd", "GetTransferJobData"),
                new XAttribute("JobID", JobId),
                new XAttribute("Direction", Direction.ToString())));
            XElement info = (response != null) ? response.Element("ULProviderInfo") : null;
            if (info == null)
            {
                return false;
            }
            TransferParameters.Mutable = true;
            TransferParameters.ClearAll();
            foreach (XElement node in info.Elements(Direction.ToString()).Elements())
            {
                TransferParameters.Set(node.Name.LocalName, node.Value);
            }
            TransferParameters.Mutable = false;
            foreach (XElement node in info.Elements("Metadata").Elements())
            {
                if (DefaultParameters.Get(node.Name.LocalName) == null)
                {
                    DefaultParameters.Set(node.Name.LocalName, node.Value);
                }
            }
            Status = ToStatus((string)response.Element("Status"), false);
            return true;
        }

        /// <summary>
        /// The QueueTransferJob request: every file with its size and metadata, the defaults
        /// filling what an item leaves unset.
        /// </summary>
        internal XElement QueueRequest()
        {
            XElement fileList = new XElement("FileList");
            for (int i = 0; i < Items.Count; i++)
            {
                TransferItem item = Items[i];
                XElement file = new XElement("File", new XAttribute("MediaType", item.FileType.ToString()),
                    new XElement("LocalFilePath", item.LocalFilePath),
                    new XElement("Size", item.FileSize));
                ParameterSet metadata = new ParameterSet();
                metadata.CopyFrom(DefaultParameters);
                metadata.CopyFrom(item.Metadata);
                for (int m = 0; m < metadata.Count; m++)
                {
                    if (!string.IsNullOrEmpty(metadata[m].Value))
                    {
                        file.Add(new XElement(metadata[m].Key, metadata[m].Value));
                    }
                }
                fileList.Add(file);
            }
            return new XElement("Req", new XAttribute("Cmd", "QueueTransferJob"), new XAttribute("JobID", JobId),
                new XAttribute("Priority", Priority), fileList);
        }

        internal bool UpdateTransferStatus()
        {
            XElement response = _connector.SendRequest(new XElement("Req",
                new XAttribute("Cmd", "GetTransferJobStatus"), new XAttribute("JobID", JobId)));
            if (response == null)
            {
                return false;
            }
            Status = ToStatus((string)response.Element("Status"), false);
            CurrentFileIndex = ToUInt(response.Element("CurrentTransferIndex"));
            TimeRemaining = ToUInt(response.Element("TimeRemaining"));
            foreach (XElement file in response.Elements("FileList").Elements("File"))
            {
                TransferItem item = Items[(int)ToUInt(file.Attribute("Index"))];
                if (item != null)
                {
                    item.Status = ToStatus((string)file.Element("Status"), true);
                    item.BytesTransferred = ToUInt64((string)file.Element("BytesTransferred"));
                    item.TotalBytes = ToUInt64((string)file.Element("TotalBytes"));
                    item.FileId = (string)file.Element("FileID") ?? item.FileId;
                    item.RemoteUrl = (string)file.Element("RemoteURL") ?? item.RemoteUrl;
                    item.ErrorReason = (string)file.Element("ErrorReason") ?? item.ErrorReason;
                }
            }
            return true;
        }

        internal bool Cancel()
        {
            return SendJobCommand("Cancel");
        }

        /// <summary>
        /// Ends the job on the cloud manager, which releases its client token; the job leaves the
        /// queue and its wrappers no longer bind to it.
        /// </summary>
        internal bool Deactivate()
        {
            bool result = SendJobCommand("Deactivate");
            BindingValid = false;
            _connector.Queue.Remove(this);
            return result;
        }

        private bool SendJobCommand(string command)
        {
            XElement response = _connector.SendRequest(new XElement("Req",
                new XAttribute("Cmd", command), new XAttribute("JobID", JobId)));
            return response != null && (string)response.Element("Result") == "OK";
        }

        /// <summary>
        /// Maps the cloud manager's status name to the library's job or item status.
        /// </summary>
        internal static FileTransferStatus ToStatus(string status, bool item)
        {
            switch (status)
            {
                case "Pending":
                    return FileTransferStatus.pending;
                case "Ready":
                case "Paused":
                    return FileTransferStatus.waiting;
                case "Transferring":
                case "Processing":
                    return FileTransferStatus.active;
                case "Complete":
                    return item ? FileTransferStatus.completed : FileTransferStatus.successful;
                case "ErrorAborted":
                case "PartialCompletion":
                    return item ? FileTransferStatus.error : FileTransferStatus.failed;
                case "Cancelled":
                    return FileTransferStatus.cancelled;
                default:
                    return FileTransferStatus.none;
            }
        }

        private static uint ToUInt(XObject node)
        {
            uint value;
            string text = (node is XAttribute) ? ((XAttribute)node).Value : (node != null) ? ((XElement)node).Value : null;
            return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static ulong ToUInt64(string text)
        {
            ulong value;
            return ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
