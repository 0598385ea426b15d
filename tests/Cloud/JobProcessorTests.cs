/*
 * Exercises the cloud manager's job processor in process: the priority queue, the job manager's
 * pending list, and FileUploadProcess against small loopback TCP servers that refuse, reset or
 * accept uploads. Each upload test builds transfer-data XML whose upload URL points at its server.
 * It then runs Execute synchronously and reads the overall and per-file status afterwards.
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
    /// The rules the cloud manager's job processor rests on.
    /// </summary>
    public class JobProcessorTests
    {
        [Fact]
        public void PriorityQueueGivesLowestNumberFirstThenArrivalOrder()
        {
            PriorityQueue queue = new PriorityQueue();
            FileTransferJob[] jobs = new FileTransferJob[4];
            // Two jobs share priority 5, so the expected order is job 3 (0), job 1 (1), job 0 (5,
            // first in), job 2 (5, second in), then NoJob once the queue is empty.
            uint[] priorities = { 5, 1, 5, 0 };
            for (int i = 0; i < jobs.Length; i++)
            {
                jobs[i] = new FileTransferJob(Guid.NewGuid(), FileTransferDirection.Upload);
                queue.Enqueue(jobs[i], priorities[i]);
            }
            Assert.Equal(jobs[3], queue.Dequeue());
            Assert.Equal(jobs[1], queue.Dequeue());
            Assert.Equal(jobs[0], queue.Dequeue());
            Assert.Equal(jobs[2], queue.Dequeue());
            Assert.Equal(FileTransferJob.NoJob, queue.Dequeue());
        }

        [Fact]
        public void CancellingAPendingJobTakesItOffTheQueue()
        {
            FileTransferJob job = new FileTransferJob(Guid.NewGuid(), FileTransferDirection.Upload);
            // FileTransferJobManager is used through static members, so its pending count is
            // shared by every test. This test ends with that count at 0 by cancelling the job it
            // added.
            Assert.True(FileTransferJobManager.AddJob(job));
            // Activation needs transfer data; here a bare provider element is enough to move the
            // job to Pending.
            job.TransferData = "<ULProviderInfo/>";
            Assert.True(FileTransferJobManager.ActivateJob(job));
            Assert.Equal(FileTransferStatus.Pending, job.Status);
            Assert.True(FileTransferJobManager.CancelActiveJob(job.JobId));
            Assert.Equal(FileTransferStatus.Cancelled, job.Status);
            Assert.Equal(0u, FileTransferJobManager.PendingJobCount);
            // A second cancel finds no active job with that id and returns false.
            Assert.False(FileTransferJobManager.CancelActiveJob(job.JobId));
        }

        [Fact]
        public void UploadToASiteThatRefusesEndsErrorAborted()
        {
            // Port 0 lets the system pick a free port, and stopping the listener at once leaves a
            // port where connections are refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[1000]);
            string transferData = "<ULProviderInfo><Upload><Provider>YouTube</Provider></Upload><UploadData><UploadURL>http://127.0.0.1:" + port +
                "/upload</UploadURL><UploadHTTPHeaders><Header><Name>Content-Length</Name><Value>0</Value></Header></UploadHTTPHeaders></UploadData></ULProviderInfo>";
            FileUploadProcess process = new FileUploadProcess(new[] { new FileTransferItem(file) }, transferData);
            // A refused connection makes Execute return false, and both the process and file 0
            // report ErrorAborted.
            Assert.False(process.Execute());
            Assert.Equal(FileTransferStatus.ErrorAborted, process.Status);
            Assert.Equal(FileTransferStatus.ErrorAborted, process.GetFileProgress(0).Status);
            File.Delete(file);
        }

        [Fact]
        public void UploadWhoseConnectionDropsMidFileEndsThatFileErrorAbortedAndGoesOn()
        {
            // The site takes the start of each upload, then resets the connection while the file
            // is still being sent; the file is far larger than the socket buffers hold.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread site = new Thread(() =>
            {
                byte[] buffer = new byte[8192];
                // Two files mean two uploads, so the server accepts one connection per file.
                for (int i = 0; i < 2; i++)
                {
                    Socket connection = listener.AcceptSocket();
                    // Reads until 64 KiB of the request has arrived or the peer closes, so the
                    // upload is well under way before the reset.
                    for (int read = 0, n; read < 65536 && (n = connection.Receive(buffer)) > 0; read += n)
                    {
                    }
                    // Linger on with a zero timeout makes Close send a reset instead of a normal
                    // close, which the sender sees as a dropped connection.
                    connection.LingerState = new LingerOption(true, 0);
                    connection.Close();
                }
            });
            site.IsBackground = true;
            site.Start();
            string file = Path.GetTempFileName();
            // 32 MiB is far more than the socket buffers hold, so the client is still writing when
            // the reset arrives.
            File.WriteAllBytes(file, new byte[32 * 1024 * 1024]);
            string transferData = "<ULProviderInfo><Upload><Provider>YouTube</Provider></Upload><UploadData><UploadURL>http://127.0.0.1:" + port +
                "/upload</UploadURL><UploadHTTPHeaders><Header><Name>Content-Length</Name><Value>0</Value></Header></UploadHTTPHeaders></UploadData></ULProviderInfo>";
            FileUploadProcess process = new FileUploadProcess(new[] { new FileTransferItem(file), new FileTransferItem(file) }, transferData);
            try
            {
                Assert.False(process.Execute());
                Assert.Equal(FileTransferStatus.ErrorAborted, process.GetFileProgress(0).Status);
                Assert.Equal(FileTransferStatus.ErrorAborted, process.GetFileProgress(1).Status);
                // Both files count as transferred although each ended ErrorAborted: after the
                // first file fails, the process goes on to the second.
                Assert.Equal(2u, process.FilesTransferred);
            }
            finally
            {
                listener.Stop();
                File.Delete(file);
            }
        }

        [Fact]
        public void UploadWhoseTemplateListsNoContentLengthIsSentAndCompletes()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            int received = -1;
            Thread site = new Thread(() =>
            {
                using (Socket connection = listener.AcceptSocket())
                using (StreamReader reader = new StreamReader(new NetworkStream(connection), System.Text.Encoding.ASCII))
                {
                    int length = 0;
                    // Reads header lines up to the empty line that ends them, keeping the
                    // Content-Length the client sent.
                    for (string line; !string.IsNullOrEmpty(line = reader.ReadLine()); )
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        {
                            // 15 is the length of "Content-Length:", so the rest of the line is
                            // the number.
                            length = int.Parse(line.Substring(15).Trim());
                        }
                    }
                    char[] body = new char[length];
                    received = 0;
                    // Counts the body characters actually read; ASCII decoding yields one char per
                    // byte.
                    for (int n; received < length && (n = reader.Read(body, received, length - received)) > 0; received += n)
                    {
                    }
                    connection.Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 201 Created\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                }
            });
            site.IsBackground = true;
            site.Start();
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[1000]);
            string transferData = "<ULProviderInfo><Upload><Provider>YouTube</Provider></Upload><UploadData><UploadURL>http://127.0.0.1:" + port +
                "/upload</UploadURL><UploadFormData>form</UploadFormData></UploadData></ULProviderInfo>";
            FileUploadProcess process = new FileUploadProcess(new[] { new FileTransferItem(file) }, transferData);
            try
            {
                Assert.True(process.Execute());
                Assert.Equal(FileTransferStatus.Complete, process.GetFileProgress(0).Status);
                // 1004 is the 4 characters of the form data "form" plus the 1000-byte file. This
                // shows the length the client sent matches the whole body, with no template header
                // to take it from.
                Assert.Equal(1004, received);
            }
            finally
            {
                listener.Stop();
                File.Delete(file);
            }
        }

        [Fact]
        public void UploadOfABlankPathEndsCancelledWithoutThrowing()
        {
            // Nothing listens on port 1, and the path is blank. Execute still returns true and the
            // process ends Cancelled.
            string transferData = "<ULProviderInfo><Upload><Provider>YouTube</Provider></Upload><UploadData><UploadURL>http://127.0.0.1:1/upload</UploadURL></UploadData></ULProviderInfo>";
            FileUploadProcess process = new FileUploadProcess(new[] { new FileTransferItem(" ") }, transferData);
            Assert.True(process.Execute());
            Assert.Equal(FileTransferStatus.Cancelled, process.Status);
        }
    }
}
