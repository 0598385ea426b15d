/*
 * Runs the cloud manager's file download against a local HTTP listener that serves the same random
 * bytes for every path. Download wraps one item in a download process, runs Execute on a
 * background thread and waits up to 20 seconds for it. Three downloads first fail because their
 * folder does not exist. A fourth, run after the folder is made, must still complete with the
 * served bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Braveren.CloudManager;
using Xunit;

namespace Tests.Cloud
{
    /// <summary>
    /// The cloud manager's download of a job's files from a site.
    /// </summary>
    public class DownloadTests
    {
        private static FileTransferStatus Download(string url, string localPath)
        {
            FileTransferItem item = new FileTransferItem(localPath);
            item.RemoteUrl = url;
            FileDownloadProcess process = new FileDownloadProcess(new[] { item }, "<ULProviderInfo/>");
            // Execute runs on its own background thread, so a hung download fails the Join instead
            // of blocking the test run, and a leftover thread does not keep the process alive.
            Thread run = new Thread(() => process.Execute());
            run.IsBackground = true;
            run.Start();
            Assert.True(run.Join(20000), "download did not end");
            return process.Status;
        }

        [Fact]
        public void DownloadsThatCannotBeWrittenLeaveTheSiteFreeForTheNext()
        {
            // Binding to port 0 lets the system choose a free port. It is released at once so that
            // HttpListener can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            byte[] content = new byte[30000];
            new Random(3).NextBytes(content);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(site);
            listener.Start();
            Thread server = new Thread(() =>
            {
                try
                {
                    // Each request is answered with the whole content and then closed. The loop
                    // ends when closing the listener makes GetContext throw.
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        context.Response.OutputStream.Write(content, 0, content.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            });
            server.IsBackground = true;
            server.Start();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // The download folder is gone, so each of these files fails after the site answered.
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(FileTransferStatus.ErrorAborted, Download(site + "clip" + i + ".mp4", Path.Combine(folder, "clip" + i + ".mp4")));
                }
                // Only now is the folder created, so the fourth download has a place to write, and
                // the site must still be answering after the three failures.
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "clip.mp4");
                Assert.Equal(FileTransferStatus.Complete, Download(site + "clip.mp4", file));
                Assert.Equal(content, File.ReadAllBytes(file));
            }
            finally
            {
                // Closing the listener also ends the server thread's loop.
                listener.Close();
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
