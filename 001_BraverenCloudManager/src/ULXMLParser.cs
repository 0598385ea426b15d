/*
 * Turns one command-channel XML string into one XML response string. ProcessXmlCommand reads the
 * Cmd attribute of the root element and runs the first branch whose name matches exactly.
 * Depending on the branch, it queries ULWebServiceClient or creates, activates, cancels or
 * deactivates jobs through FileTransferJobManager. Every branch ends by calling one of the static
 * Get…ResponseXml builders, and each builder returns a <Resp Cmd="…"> document. Errors become
 * <Resp> documents with an Error child rather than exceptions, with one exception: LoadXml on the
 * incoming command runs before the try, so a command that is not well-formed XML throws to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;

namespace Braveren.CloudManager
{
    /// <summary> 
    /// This class processes commands.  
    /// 
    /// </summary>
    class ULXMLParser
    {
        // define prefered commands
        const string CmdNameGetProviderList = "GetProviderList";
        /// <summary>
        /// These names are matched case-sensitively with == against the Cmd attribute, and the same
        /// constant is written back as the Cmd attribute of the matching response, so renaming one
        /// changes both the accepted request and the reply.
        /// </summary>
        const string CmdNameGetTransferJobData = "GetTransferJobData";
        const string CmdNameQueueTransferJob = "QueueTransferJob";
        const string CmdNameGetTransferJobStatus = "GetTransferJobStatus";

        // additional commands
        const string CmdNameDeactivateJob = "Deactivate";
        const string CmdNameCancelJob = "Cancel";

        // error "commands"
        private const string UnknownCommand = "Unknown";

        /// <summary>
        /// Process the command channel xml message
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns>xml response</returns>
        public static string ProcessXmlCommand(string cmd)
        {
            // load the command
            XmlDocument reqXmlDoc = new XmlDocument();
            // With a null resolver the loader does not fetch external resources such as DTDs or
            // external entities while parsing the incoming command.
            reqXmlDoc.XmlResolver = null;
            reqXmlDoc.LoadXml(cmd);

            // Stays empty if Cmd matches none of the six branches, so an unrecognised command
            // returns "" rather than an error document.
            string responseXml = "";

            XmlElement cmdElement = reqXmlDoc.DocumentElement;

            try
            {
                // optional (may be removed -- can just check the node names)
                string requestedCommand = "";
                // If the root has no Cmd attribute, SelectSingleNode returns null and InnerText
                // throws NullReferenceException; the catch below turns that into an
                // Unknown/InvalidRequest error response.
                XmlNode cmdAttr = cmdElement.SelectSingleNode("@Cmd");
                requestedCommand = cmdAttr.InnerText;

                // 1. Get Provider List Command
                if (requestedCommand == CmdNameGetProviderList)
                {
                    // get provider list command
                    Int32 appId;
                    // A present but non-numeric value falls back to 0 (AppId="abc" gives appId 0).
                    // A missing attribute does not reach TryParse, because InnerText on the null
                    // node throws and control goes to the catch.
                    if (!Int32.TryParse((cmdElement.SelectSingleNode("@AppId")).InnerText, out appId)) appId = 0;

                    Int32 catBitmask;
                    if (!Int32.TryParse((cmdElement.SelectSingleNode("@Categories")).InnerText,
                        out catBitmask)) catBitmask = 0;

                    Int32 capsBitmask;
                    if (!Int32.TryParse((cmdElement.SelectSingleNode("@Capabilities")).InnerText,
                        out capsBitmask)) capsBitmask = 0;

                    // AppVersion and Culture have no fallback and are passed to the web service
                    // exactly as given; either one missing throws and ends in the catch.
                    string appVersion = (cmdElement.SelectSingleNode("@AppVersion")).InnerText;

                    string culture = (cmdElement.SelectSingleNode("@Culture")).InnerText;

                    string getProviderListResp = ULWebServiceClient.GetProviderList(appId, appVersion, catBitmask, capsBitmask, culture);

                    // process XML element
                    responseXml = GetProviderListResponseXml(getProviderListResp);
                }

                // 2. Get Transfer Job Data Command
                else if (requestedCommand == CmdNameGetTransferJobData)
                {
                    // Direction matters only when the job does not exist yet; an existing job
                    // keeps the direction it was created with.
                    string jobIdStr = (cmdElement.SelectSingleNode("@JobID")).InnerText;
                    string dirStr = (cmdElement.SelectSingleNode("@Direction")).InnerText;

                    //----------------------
                    // Get transfer metadata
                    string returnStr = null;
                    // The raw JobID text goes to the web service before any GUID check, so a
                    // malformed id still causes a service call and is rejected only afterwards.
                    returnStr = ULWebServiceClient.GetClientMetadata(jobIdStr);

                    // A null, empty or whitespace-only reply is reported as
                    // InvalidWebServiceResponse without touching the job list.
                    if (!string.IsNullOrWhiteSpace(returnStr))
                    {
                        Guid id;

                        if (Guid.TryParse(jobIdStr, out id))
                        {
                            // The result is compared by reference with FileTransferJob.NoJob,
                            // which is the value this code treats as "no such job".
                            FileTransferJob job = FileTransferJobManager.GetJob(id);

                            // Create the job if it does not exist
                            if (job == FileTransferJob.NoJob)
                            {
                                // The comparison ignores case, so "upload" and "UPLOAD" both mean
                                // Upload; any other text, including "", yields Download.
                                FileTransferDirection direction = (string.Compare(dirStr, "Upload", true) == 0 ?
                                                                        FileTransferDirection.Upload : FileTransferDirection.Download);
                                job = new FileTransferJob(id, direction);
                                // Only a new job is added; on a repeat call for the same id, the
                                // existing job is reused and its TransferData is overwritten with
                                // the latest reply.
                                FileTransferJobManager.AddJob(job);
                            }
                            // set transfer data on job
                            job.TransferData = returnStr;

                            // process XML element
                            responseXml = GetMetadataResponseXml(returnStr, jobIdStr, job.Status);
                        }
                        else
                        {
                            ULError.TraceError(ULError.ErrorCode.InvalidJobId, "GetTransferJobData");
                            responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidJobId);
                        }
                    }
                    else
                    {
                        ULError.TraceError(ULError.ErrorCode.InvalidWebServiceResponse, "GetTransferJobData");
                        responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidWebServiceResponse);
                    }
                }

                // 3. Queue the Transfer Job
                else if (requestedCommand == CmdNameQueueTransferJob)
                {
                    uint jobPriority;

                    // A missing JobID becomes string.Empty, which fails Guid.TryParse below and
                    // produces InvalidRequest.
                    XmlNode prNode = cmdElement.SelectSingleNode("@JobID");
                    string jobId = (prNode != null) ? prNode.InnerText.Trim() : string.Empty;
                    prNode = cmdElement.SelectSingleNode("@Priority");
                    // The priority defaults to 10 when the attribute is absent or is not a valid
                    // uint; for example, "-1" or "high" both give 10.
                    if ((prNode == null) || (!uint.TryParse(prNode.InnerText, out jobPriority))) jobPriority = 10;

                    //validate the job id
                    Guid id;

                    if (Guid.TryParse(jobId, out id))
                    {
                        bool haveValidPathList = false;

                        FileTransferJob job = FileTransferJobManager.GetJob(id);

                        // Only a known job in the Ready state can be queued. For any other job,
                        // haveValidPathList stays false and the reply is
                        // InvalidFileTransferRequest.
                        if ((job != FileTransferJob.NoJob) && (job.JobStatus == FileTransferStatus.Ready))
                        {
                            // Is the job an upload?
                            if (job.TransferDirection == FileTransferDirection.Upload)
                            {
                                prNode = cmdElement.SelectSingleNode("FileList");
                                // Short-circuit evaluation means ParseUploadFileList runs only
                                // when a FileList child element exists; a missing element counts
                                // as an invalid list.
                                haveValidPathList = prNode != null && job.ParseUploadFileList(prNode);
                            }
                            else  // assume download
                            {
                                prNode = cmdElement.SelectSingleNode("DownloadPathList");
                                // Download jobs read a DownloadPathList element instead; the
                                // direction fixed at creation decides which element name is
                                // expected.
                                haveValidPathList = prNode != null && job.ParseDownloadPathList(prNode);
                            }

                            // The priority is assigned only after the path list parses. The flag
                            // is then reused to hold ActivateJob's result, so a refused activation
                            // also ends in InvalidFileTransferRequest.
                            if (haveValidPathList)
                            {
                                // set job's priority based on our computed value
                                job.Priority = jobPriority;
                                // activate job
                                haveValidPathList = FileTransferJobManager.ActivateJob(job);
                            }

                        }

                        if (haveValidPathList)
                        {
                            // The job processor is woken only on the success path, after
                            // ActivateJob has returned true.
                            CloudManagerProgram.WakeupJobProcessor();
                            responseXml = ULXMLParser.GetQueueJobResponseXml(job.Status, jobId);
                        }
                        else
                        {
                            ULError.TraceError(ULError.ErrorCode.InvalidFileTransferRequest, "QueueTransferJob");
                            responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidFileTransferRequest);
                        }
                    }
                    else  // invalid Job ID
                    {
                        ULError.TraceError(ULError.ErrorCode.InvalidRequest, "QueueTransferJob");
                        responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidRequest);
                    }
                }

                // 4. Get Transfer Job Status
                else if (requestedCommand == CmdNameGetTransferJobStatus)
                {
                    // A missing attribute becomes string.Empty, which fails the GUID check and is
                    // answered with InvalidJobId.
                    XmlNode getStatusNode = cmdElement.SelectSingleNode("@JobID");
                    string getStatusJobId = (getStatusNode != null) ? getStatusNode.InnerText.Trim() : string.Empty;

                    //validate the job ID
                    Guid id;

                    if (Guid.TryParse(getStatusJobId, out id))
                    {
                        FileTransferJob job = FileTransferJobManager.GetJob(id);

                        // The job returned by GetJob is passed on without a NoJob check, so a
                        // well-formed id that matches no job gets a response built from
                        // FileTransferJob.NoJob.
                        responseXml = GetJobStatusResponseXml(job, getStatusJobId);
                    }
                    else
                    {
                        responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidJobId);
                    }

                }

                // Deactivate Command (remove from manager list)
                else if (requestedCommand == CmdNameDeactivateJob)
                {
                    XmlNode anchorNode = cmdElement.SelectSingleNode("@JobID");
                    string jobId = (anchorNode != null) ? anchorNode.InnerText.Trim() : string.Empty;

                    Guid id;

                    if (Guid.TryParse(jobId, out id))
                    {
                        // A false return from DeactivateJob gives the same InvalidJobId error as a
                        // malformed id, so the caller cannot tell the two cases apart.
                        if (FileTransferJobManager.DeactivateJob(id))
                        {
                            responseXml = GetDeactivateResponseXml(jobId);
                        }
                        else
                        {
                            responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidJobId);
                        }
                    }
                    else
                    {
                        responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidJobId);
                    }
                }

                else if (requestedCommand == CmdNameCancelJob)
                {
                    XmlNode anchorNode = cmdElement.SelectSingleNode("@JobID");
                    string jobId = (anchorNode != null) ? anchorNode.InnerText.Trim() : string.Empty;

                    Guid id;

                    if (Guid.TryParse(jobId, out id))
                    {
                        // A false return from CancelActiveJob is reported as InvalidJobId, the
                        // same code used for a malformed id.
                        if (FileTransferJobManager.CancelActiveJob(id))
                        {
                            responseXml = GetCancelResponseXml(jobId);
                        }
                        else
                        {
                            responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidJobId);
                        }
                    }
                    else
                    {
                        responseXml = GetErrorResponseXml(requestedCommand, ULError.ErrorCode.InvalidJobId);
                    }
                }
            }
            catch (Exception e)
            {
                // The error response names the command as Unknown rather than the one requested.
                // The exception message is carried in its Reason element.
                System.Diagnostics.Trace.WriteLine("Error (Exception): " + e.Message, "ProcessXmlCommand");
                responseXml = GetErrorResponseXml(UnknownCommand, ULError.ErrorCode.InvalidRequest, e.Message);
            }

            return responseXml;
        }

        /// <summary>
        /// Wraps a web-service provider list in a &lt;Resp Cmd="GetProviderList"&gt; element. A
        /// null input gives InvalidWebServiceResponse, and unparsable XML is caught and returned as
        /// InvalidRequest.
        /// </summary>
        public static string GetProviderListResponseXml(string rawProviderListXml)
        {
            if (rawProviderListXml == null) return GetErrorResponseXml(CmdNameGetProviderList, ULError.ErrorCode.InvalidWebServiceResponse);
            string outXml;
            try
            {
                // re-form xml string with GetProviderList command
                XmlDocument reqXmlDoc = new XmlDocument();
                reqXmlDoc.XmlResolver = null;
                reqXmlDoc.LoadXml(rawProviderListXml);

                XmlElement cmdElement = reqXmlDoc.DocumentElement;

                // Transform from DataSet << ProviderList >>
                // to Filtered (response): << Resp Cmd="GetProviderList">
                XmlNodeList plNodeList = cmdElement.SelectNodes("/NewDataSet/Provider");

                XmlDocument rXmlDoc = new XmlDocument();
                rXmlDoc.LoadXml("<Resp/>");
                rXmlDoc.DocumentElement.SetAttribute("Cmd", CmdNameGetProviderList);

                foreach (XmlNode txNode in plNodeList)
                {
                    // ImportNode makes a deep copy owned by rXmlDoc; appending a node that belongs
                    // to reqXmlDoc directly would throw, because a node can only be inserted into
                    // its own document.
                    rXmlDoc.DocumentElement.AppendChild(rXmlDoc.ImportNode(txNode, true));

                }

                outXml = rXmlDoc.OuterXml;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Error (Exception): " + e.Message, "GetProviderListResponseXml");
                outXml = GetErrorResponseXml(CmdNameGetProviderList, ULError.ErrorCode.InvalidRequest, e.Message);
            }

            return outXml;
        }


        // Form the full GetTransferJobData command response xml message
        public static string GetMetadataResponseXml(string rawMetadataXml, string jobIdString, FileTransferStatus status)
        {
            if (rawMetadataXml == null) return GetErrorResponseXml(CmdNameGetTransferJobData, ULError.ErrorCode.InvalidWebServiceResponse);
            try
            {
                // re-form xml string with GetTransferJobData command
                XmlDocument reqXmlDoc = new XmlDocument();
                reqXmlDoc.XmlResolver = null;
                reqXmlDoc.LoadXml(rawMetadataXml);

                XmlElement cmdElement = reqXmlDoc.DocumentElement;

                // Transform from: <ULProviderInfo Version="3.5.0" Direction="Download">
                // to: << Resp Cmd="GetTransferJobData" JobID='$jobIdString'>
                XmlDocument rXmlDoc = new XmlDocument();
                rXmlDoc.LoadXml("<Resp/>");
                rXmlDoc.DocumentElement.SetAttribute("Cmd", CmdNameGetTransferJobData);
                rXmlDoc.DocumentElement.SetAttribute("JobID", jobIdString);

                // Process Response
                XmlElement newNode = rXmlDoc.CreateElement("ULProviderInfo");

                // When the root is not ULProviderInfo, txNode is null and the next line throws;
                // the catch then answers with InvalidRequest.
                XmlElement txNode = (XmlElement)cmdElement.SelectSingleNode("/ULProviderInfo");
                String direction = txNode.GetAttribute("Direction");

                // build metadata block
                if (direction == "Download")
                {
                    XmlNode dwNode = rXmlDoc.ImportNode(cmdElement.SelectSingleNode("/ULProviderInfo/Download"), true);
                    newNode.AppendChild(dwNode);

                    XmlNode afsNode = rXmlDoc.ImportNode(cmdElement.SelectSingleNode("/ULProviderInfo/FileStructure"), true);
                    newNode.AppendChild(afsNode);
                }
                else
                {
                    XmlNode upNode = rXmlDoc.ImportNode(cmdElement.SelectSingleNode("/ULProviderInfo/Upload"), true);
                    newNode.AppendChild(upNode);

                    XmlNode umNode = rXmlDoc.ImportNode(cmdElement.SelectSingleNode("/ULProviderInfo/Metadata"), true);
                    newNode.AppendChild(umNode);
                }
                rXmlDoc.DocumentElement.AppendChild(newNode);

                // build status node
                XmlElement statusNode = rXmlDoc.CreateElement("Status");
                // The Status element holds the enum member name produced by ToString, not its
                // numeric value.
                statusNode.InnerText = status.ToString();
                rXmlDoc.DocumentElement.AppendChild(statusNode);

                return rXmlDoc.OuterXml;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Error (Exception): " + e.Message, "GetMetadataResponseXml");
                return GetErrorResponseXml(CmdNameGetTransferJobData, ULError.ErrorCode.InvalidRequest, e.Message);
            }
        }

        /// <summary>
        /// Confirms a queued job: it echoes the JobID and adds one Status element holding the job
        /// status name.
        /// </summary>
        public static string GetQueueJobResponseXml(FileTransferStatus status, string jobIdString)
        {
            XmlDocument rXmlDoc = new XmlDocument();
            rXmlDoc.LoadXml("<Resp/>");
            rXmlDoc.DocumentElement.SetAttribute("Cmd", CmdNameQueueTransferJob);
            rXmlDoc.DocumentElement.SetAttribute("JobID", jobIdString);
            XmlElement statusNode = rXmlDoc.CreateElement("Status");
            statusNode.InnerText = status.ToString();
            rXmlDoc.DocumentElement.AppendChild(statusNode);
            return rXmlDoc.OuterXml;
        }

        /// <summary>
        /// Builds a progress snapshot for a job: the overall status, byte and file counters, the
        /// current index and the time remaining, plus a FileList with one File element per transfer
        /// item. For two items the FileList holds File Index="0" and File Index="1", each with
        /// Status, BytesTransferred and TotalBytes.
        /// </summary>
        public static string GetJobStatusResponseXml(FileTransferJob job, string jobIdString)
        {
            XmlDocument rXmlDoc = new XmlDocument();
            rXmlDoc.LoadXml("<Resp/>");
            rXmlDoc.DocumentElement.SetAttribute("Cmd", CmdNameGetTransferJobStatus);
            rXmlDoc.DocumentElement.SetAttribute("JobID", jobIdString);
            XmlElement datumNode;

            // Overall status for the job
            FileTransferStatus jobStatus = job.Status;

            // The status read once into jobStatus is used for this element and for both per-file
            // conditions below, so all three agree even if the job changes while the response is
            // built.
            datumNode = rXmlDoc.CreateElement("Status");
            datumNode.InnerText = jobStatus.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);

            // Overall job progress
            datumNode = rXmlDoc.CreateElement("BytesTransferred");
            datumNode.InnerText = job.BytesTransferred.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);
            datumNode = rXmlDoc.CreateElement("TotalBytes");
            datumNode.InnerText = job.TotalBytes.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);
            datumNode = rXmlDoc.CreateElement("FilesTransferred");
            datumNode.InnerText = job.FilesTransferred.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);
            datumNode = rXmlDoc.CreateElement("TotalFiles");
            datumNode.InnerText = job.TotalFileCount.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);
            datumNode = rXmlDoc.CreateElement("CurrentTransferIndex");
            datumNode.InnerText = job.CurrentFileIndex.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);

            // Time Progress
            datumNode = rXmlDoc.CreateElement("TimeRemaining");
            datumNode.InnerText = job.TimeRemaining.ToString();
            rXmlDoc.DocumentElement.AppendChild(datumNode);

            // The FileList element is left out entirely when the job has no transfer items.
            if (job.FileTransferItemList.Count > 0)
            {
                // build file listing
                datumNode = rXmlDoc.CreateElement("FileList");
                // Indexes run from 0 to Count-1 and are also written out as each File's Index
                // attribute, so clients can match entries back to positions.
                for (uint index = 0; index < job.FileTransferItemList.Count; index++)
                {
                    XmlElement fileNode = rXmlDoc.CreateElement("File");
                    fileNode.SetAttribute("Index", index.ToString());

                    // Individual file progress
                    FileTransferProgress fileProgress = job.GetFileTransferProgress(index);
                    XmlElement progressNode = rXmlDoc.CreateElement("Status");
                    progressNode.InnerText = fileProgress.Status.ToString();
                    fileNode.AppendChild(progressNode);

                    progressNode = rXmlDoc.CreateElement("BytesTransferred");
                    progressNode.InnerText = fileProgress.BytesTransferred.ToString();
                    fileNode.AppendChild(progressNode);

                    progressNode = rXmlDoc.CreateElement("TotalBytes");
                    progressNode.InnerText = fileProgress.TotalBytes.ToString();
                    fileNode.AppendChild(progressNode);

                    // FileID and RemoteURL are reported only once the whole job is Complete, never
                    // for a single finished file inside a running job.
                    if (jobStatus == FileTransferStatus.Complete)
                    {
                        progressNode = rXmlDoc.CreateElement("FileID");
                        progressNode.InnerText = fileProgress.FileId;
                        fileNode.AppendChild(progressNode);

                        progressNode = rXmlDoc.CreateElement("RemoteURL");
                        progressNode.InnerText = fileProgress.RemoteUrl;
                        fileNode.AppendChild(progressNode);
                    }

                    // The ErrorReason element is written only for an ErrorAborted job. It is
                    // placed in a CDATA section so the reason text is carried without entity
                    // escaping of characters such as < and &.
                    if (jobStatus == FileTransferStatus.ErrorAborted)
                    {
                        progressNode = rXmlDoc.CreateElement("ErrorReason");
                        System.Xml.XmlCDataSection cdata = rXmlDoc.CreateCDataSection(fileProgress.ErrorReason);
                        progressNode.AppendChild(cdata);
                        fileNode.AppendChild(progressNode);
                    }

                    datumNode.AppendChild(fileNode);
                }
                rXmlDoc.DocumentElement.AppendChild(datumNode);
            }
            return rXmlDoc.OuterXml;
        }

        /// <summary>
        /// Fixed acknowledgement for a successful cancel: the Cmd is "Cancel", the JobID is echoed
        /// back and the Result is "OK".
        /// </summary>
        public static string GetCancelResponseXml(string jobIdString)
        {
            XmlDocument rXmlDoc = new XmlDocument();
            rXmlDoc.LoadXml("<Resp/>");
            rXmlDoc.DocumentElement.SetAttribute("Cmd", CmdNameCancelJob);
            rXmlDoc.DocumentElement.SetAttribute("JobID", jobIdString);
            XmlElement resultNode = rXmlDoc.CreateElement("Result");
            resultNode.InnerText = "OK";
            rXmlDoc.DocumentElement.AppendChild(resultNode);
            return rXmlDoc.OuterXml;
        }

        /// <summary>
        /// Fixed acknowledgement for a successful deactivate, with the same shape as the cancel
        /// reply except that the Cmd is "Deactivate".
        /// </summary>
        public static string GetDeactivateResponseXml(string jobIdString)
        {
            XmlDocument rXmlDoc = new XmlDocument();
            rXmlDoc.LoadXml("<Resp/>");
            rXmlDoc.DocumentElement.SetAttribute("Cmd", CmdNameDeactivateJob);
            rXmlDoc.DocumentElement.SetAttribute("JobID", jobIdString);
            XmlElement resultNode = rXmlDoc.CreateElement("Result");
            resultNode.InnerText = "OK";
            rXmlDoc.DocumentElement.AppendChild(resultNode);
            return rXmlDoc.OuterXml;
        }
        
        /// <summary>
        /// Passes an empty reason, so the resulting error document carries no Reason element.
        /// </summary>
        public static string GetErrorResponseXml(string command, ULError.ErrorCode code)
        {
            return GetErrorResponseXml(command, code, "");
        }

        public static string GetErrorResponseXml(string command, ULError.ErrorCode code, string reason)
        {
            // The comparison uses the enum's numeric order. Codes up to and including
            // InvalidWebServiceResponse produce an error document, and any higher code returns "".
            if (code <= ULError.ErrorCode.InvalidWebServiceResponse)
            {
                // form error response xml string
                XmlDocument rXmlDoc = new XmlDocument();
                rXmlDoc.LoadXml("<Resp/>");
                rXmlDoc.DocumentElement.SetAttribute("Cmd", command);

                // Add the error element with code & description
                XmlNode root = rXmlDoc.DocumentElement.AppendChild(rXmlDoc.CreateElement("Error"));
                root.AppendChild(rXmlDoc.CreateElement("Code"));
                // The Code element holds the numeric value of the enum, not its name.
                root.LastChild.AppendChild(rXmlDoc.CreateTextNode(((int)code).ToString()));

                root.AppendChild(rXmlDoc.CreateElement("Desc"));
                // The description is looked up by the code's numeric value, so
                // ULError.ErrorDescription must have an entry at every index up to
                // InvalidWebServiceResponse.
                root.LastChild.AppendChild(rXmlDoc.CreateTextNode(ULError.ErrorDescription[(int)code]));

                // A Reason element is appended only for a non-empty reason; callers that pass an
                // exception message get one, and the two-argument overload never does.
                if (reason.Length > 0)
                {
                    root.AppendChild(rXmlDoc.CreateElement("Reason"));
                    root.LastChild.AppendChild(rXmlDoc.CreateTextNode(reason));
                }

                return rXmlDoc.OuterXml;
            }
            return "";
        }
    }
}
