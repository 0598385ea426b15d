/*
 * Starts the cloud manager as a child process beside a long-sleeping process of the host's name,
 * and talks to it over a named pipe with one request string and one reply string. Each test goes
 * through StartCloudManager, which polls with Ping until the manager answers. Dispose asks the
 * manager to Exit, kills it if it lingers, and kills the host. The upload tests also drive a whole
 * job through the connector service against the local web service: web session, queue and status
 * polling.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Braveren.ULServices;
using Xunit;
using StreamString = Braveren.CloudManager.StreamString;

namespace Tests.Cloud
{
    /// <summary>
    /// The cloud manager program over its pipe. It runs only while the host program runs, so each
    /// test runs a process of the host's name ("RenroTia"). Needs the stand-in web service.
    /// </summary>
    public class CloudManagerTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can kill it; the process sleeps 600 seconds, long enough for any one
        /// test.
        /// </summary>
        private readonly Process _host;
        private Process _cloudManager;

        public CloudManagerTests()
        {
            string host = Path.Combine(Path.GetTempPath(), "cloudhost", "RenroTia");
            Directory.CreateDirectory(Path.GetDirectoryName(host));
            // The path under the temp folder is the same on each run, so the copy is made once and
            // reused by later tests and runs.
            if (!File.Exists(host))
            {
                File.Copy("/bin/sleep", host);
            }
            _host = Process.Start(host, "600");
        }

        /// <summary>
        /// The next test starts only when this test's cloud manager has ended: while it stops, it
        /// connects to its pipe name itself, which would reach a new one.
        /// </summary>
        public void Dispose()
        {
            // Skipped when the manager has already left, as after the Exit test. Otherwise Exit is
            // asked first, and Kill is used only if the process has not ended within 15 seconds.
            if (!_cloudManager.HasExited)
            {
                Send("Exit");
                if (!_cloudManager.WaitForExit(15000))
                {
                    _cloudManager.Kill();
                }
            }
            _host.Kill();
        }

        /// <summary>
        /// Each call connects, writes one command and reads one reply. Any failure, including no
        /// server within 500 ms, becomes an empty string, so callers can poll without catching.
        /// </summary>
        private static string Send(string command)
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "GardaToPipe", PipeDirection.InOut))
                {
                    pipe.Connect(500);
                    StreamString stream = new StreamString(pipe);
                    stream.WriteString(command);
                    return stream.ReadString();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        private void StartCloudManager()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "CloudManager.exe");
            start.UseShellExecute = false;
            // The manager is started with a relative CloudManager.exe, which resolves against the
            // test output folder set here.
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            _cloudManager = Process.Start(start);
            // Polls up to 50 times, 200 ms apart plus each connect timeout, until Ping gives OK. A
            // manager that never answers is not reported here but fails at the test's own asserts.
            for (int i = 0; i < 50 && Send("Ping") != "OK"; i++)
            {
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void StartsAnswersPingAndStopsOnExit()
        {
            StartCloudManager();
            Assert.Equal("OK", Send("Ping"));
            Assert.Equal("Exiting", Send("Exit"));
            Assert.True(_cloudManager.WaitForExit(10000));
        }

        [Fact]
        public void ServerAndTraceCommandsRejectBadInput()
        {
            StartCloudManager();
            Assert.Equal("OK", Send("SetServer 3"));
            Assert.Equal("3", Send("GetServer"));
            // 10 lies outside the accepted range and a missing argument is refused too; neither
            // changes the stored server, which still reads 3.
            Assert.Equal("Error", Send("SetServer 10"));
            Assert.Equal("Error", Send("SetServer"));
            Assert.Equal("3", Send("GetServer"));
            Assert.Equal("OK", Send("SetTrace 4"));
            Assert.Equal("Error", Send("SetTrace verbose"));
            // SetTrace is accepted, but GetTrace is answered as an unknown command.
            Assert.Equal("Invalid Command", Send("GetTrace"));
        }

        [Fact]
        public void ClientsThatLeaveBeforeTheReplyLeaveThePipeAnswering()
        {
            StartCloudManager();
            // Each client connects and leaves at once, so the reply fails to be written; there are
            // more such clients than the manager keeps pipes.
            for (int i = 0; i < 8; i++)
            {
                // Disposing at once closes the client before the manager writes its reply, so each
                // of the 8 connections ends in a failed write.
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "GardaToPipe", PipeDirection.InOut))
                {
                    pipe.Connect(2000);
                }
                Thread.Sleep(100);
            }
            // The manager may need a moment to offer its pipe again, so Ping is retried up to 10
            // more times, 200 ms apart.
            string reply = Send("Ping");
            for (int i = 0; i < 10 && reply != "OK"; i++)
            {
                Thread.Sleep(200);
                reply = Send("Ping");
            }
            Assert.Equal("OK", reply);
        }

        [Fact]
        public void QueuedUploadJobReachesTheSite()
        {
            // Seed 7 gives the same 50,000 bytes on each run, and the expected link below is
            // derived from those bytes.
            byte[] content = new byte[50000];
            new Random(7).NextBytes(content);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, content);
            StartCloudManager();
            IULSCloudConnector connector = ULCloudConnectorService.Instance();
            connector.ConnectionServer = BraverenWebServiceServer.Local;
            Assert.True(connector.InitCloudManager());
            try
            {
                IULSProvider provider = connector.CreateProviderList(ProviderListTypes.websessions).GetProvider("YouTube");
                IULSFileTransferJob job = connector.CreateFileTransferJob(provider, FileTransferDirection.upload);
                IULSFileTransferItem item = job.FileTransferItemList.GetFileTransferItem((uint)job.FileTransferItemList.AddFileTransferItem(file));
                // The user confirms the upload on the provider's page.
                new WebClient().DownloadString(job.WebAppUrl);
                Assert.True(job.ProcessWebSessionResult());
                Assert.Contains(job.TransferParameters, parameter => parameter.Key == "Provider" && parameter.Value == "YouTube");
                Assert.True(connector.FileTransferJobQueue.AddJob(job));
                Assert.Contains(connector.FileTransferJobQueue, queued => queued.JobId == job.JobId);
                // Polls up to 100 times, 200 ms apart (about 20 seconds), and stops on either end
                // state. UpdateTransferStatus refreshes Status before each check.
                for (int i = 0; i < 100 && job.Status != FileTransferStatus.successful && job.Status != FileTransferStatus.failed; i++)
                {
                    Thread.Sleep(200);
                    job.UpdateTransferStatus();
                }
                Assert.Equal(FileTransferStatus.successful, job.Status);
                // The link must carry the first 11 characters of the lowercase SHA-1 hex of the
                // uploaded bytes. BitConverter gives pairs such as "0A-1B", which become "0a1b"
                // before the first 11 characters are kept.
                string videoId = BitConverter.ToString(SHA1.Create().ComputeHash(content)).Replace("-", "").ToLowerInvariant().Substring(0, 11);
                Assert.Equal("http://www.youtube.com/watch?v=" + videoId, item.TransferDetails);
                Assert.True(job.Deactivate());
            }
            finally
            {
                connector.ReleaseCloudManager();
                File.Delete(file);
            }
        }

        [Fact]
        public void UploadJobOfAFileGoneSinceItWasListedFailsAndTheManagerRuns()
        {
            string file = Path.GetTempFileName();
            StartCloudManager();
            IULSCloudConnector connector = ULCloudConnectorService.Instance();
            connector.ConnectionServer = BraverenWebServiceServer.Local;
            Assert.True(connector.InitCloudManager());
            try
            {
                IULSProvider provider = connector.CreateProviderList(ProviderListTypes.websessions).GetProvider("YouTube");
                IULSFileTransferJob job = connector.CreateFileTransferJob(provider, FileTransferDirection.upload);
                job.FileTransferItemList.AddFileTransferItem(file);
                new WebClient().DownloadString(job.WebAppUrl);
                Assert.True(job.ProcessWebSessionResult());
                // The file is deleted after it was listed and the session confirmed, so the
                // failure can only come once the queued job runs.
                File.Delete(file);
                Assert.True(connector.FileTransferJobQueue.AddJob(job));
                for (int i = 0; i < 50 && job.Status != FileTransferStatus.failed; i++)
                {
                    Thread.Sleep(200);
                    job.UpdateTransferStatus();
                }
                Assert.Equal(FileTransferStatus.failed, job.Status);
                // The failed job must not take the manager down: it still answers Ping on its
                // pipe.
                Assert.Equal("OK", Send("Ping"));
            }
            finally
            {
                connector.ReleaseCloudManager();
            }
        }
    }
}
