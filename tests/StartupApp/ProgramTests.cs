/*
 * Tests call two private static steps of the StartupApp program through reflection: uploading a
 * dump file over FTP, and moving error-report dumps into the application data folder. The upload
 * test checks a stored file by downloading it, then checks that a refused path or a changed
 * password in the program's config gives false. The WER test writes two report folders into the
 * queue and takes one dump name, then checks that only the matching dump moved, under the next
 * free name.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Xunit;

namespace Tests.StartupApp
{
    /// <summary>
    /// Runs the uploader's own steps; the FTP test needs stubs/FtpServer running, the WER test MONO_IOMAP=all.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The WER test creates moved dumps here and deletes them afterwards.
        /// </summary>
        private static readonly string DumpPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        [Fact]
        public void UploadFileToFTPStoresTheDumpOnTheServer()
        {
            // The GUID gives each run its own file name, so the download below cannot read a file
            // left by an earlier run.
            string name = Environment.MachineName + " Tester 7 MicroDump " + Guid.NewGuid().ToString("N") + ".dmp";
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "dump");
            try
            {
                Assert.True((bool)Call("UploadFileToFTP", name, path));
                using (var client = new WebClient { Credentials = new NetworkCredential("FTP_USER", "FTP_PASSWORD") })
                {
                    Assert.Equal("dump", client.DownloadString("ftp://ftp.dumps.example/" + name));
                }

                // A store the server refuses is a failed upload, not an exception.
                Assert.False((bool)Call("UploadFileToFTP", "missing/" + name, path));

                // The account is the one of the program's settings.
                string config = Type.GetType("StartupApp.Program, StartupApp", true).Assembly.Location + ".config";
                string shipped = File.ReadAllText(config);
                // Only the quoted password value changes, so the next upload is expected to fail
                // with that account.
                File.WriteAllText(config, shipped.Replace("\"FTP_PASSWORD\"", "\"changed\""));
                try
                {
                    Assert.False((bool)Call("UploadFileToFTP", name, path));
                }
                finally
                {
                    // Restoring the config in finally keeps the shipped settings for later runs
                    // even when the assertion throws.
                    File.WriteAllText(config, shipped);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MoveWerReportsMovesOnlyTheStudioDumpUnderAFreeName()
        {
            string queue = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "WER", "ReportQueue");
            string studio = WriteReport(queue, "ralvetia.exe", "wer1.tmp.hdmp");
            string other = WriteReport(queue, "other.exe", "wer2.tmp.mdmp");
            DateTime created = File.GetCreationTime(Path.Combine(studio, "wer1.tmp.hdmp"));
            string name = string.Format("{0} Tester 4 MicroDump {1} {2} {3} ", Environment.MachineName, created.Year, created.Month, created.Day);
            // This name with counter 1 is taken, so the test expects the move to use counter 2 and
            // the .dmp extension.
            string taken = Path.Combine(DumpPath, name + "1 321.cab");
            string moved = Path.Combine(DumpPath, name + "2 321.dmp");
            File.WriteAllText(taken, "");
            try
            {
                Call("MoveWerReports");

                // WriteReport fills each dump with its own file name, so this content shows which
                // dump was moved.
                Assert.Equal("wer1.tmp.hdmp", File.ReadAllText(moved));
                Assert.False(File.Exists(Path.Combine(studio, "report.wer")));
                Assert.True(File.Exists(Path.Combine(other, "report.wer")));
                Assert.True(File.Exists(Path.Combine(other, "wer2.tmp.mdmp")));
            }
            finally
            {
                Directory.Delete(studio, true);
                Directory.Delete(other, true);
                File.Delete(taken);
                File.Delete(moved);
            }
        }

        private static string WriteReport(string queue, string exe, string dump)
        {
            string dir = Path.Combine(queue, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Sig[0].Value holds the executable name the move selects on, and File[0].Path names
            // the dump in the same folder.
            File.WriteAllText(Path.Combine(dir, "report.wer"), "Version=1\r\nSig[0].Name=Application Name\r\nSig[0].Value=" + exe +
                "\r\nSig[1].Name=Application Version\r\nSig[1].Value=1.2.3.4\r\nFile[0].Path=" + dump + "\r\nFile[0].Type=2\r\n", Encoding.Unicode);
            File.WriteAllText(Path.Combine(dir, dump), dump);
            return dir;
        }

        /// <summary>
        /// A null target is passed because the methods are static. An exception thrown inside
        /// arrives wrapped in a TargetInvocationException.
        /// </summary>
        private static object Call(string method, params object[] args)
        {
            return Type.GetType("StartupApp.Program, StartupApp", true)
                .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }
    }
}
