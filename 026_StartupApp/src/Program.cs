/*
 * Gathers crash dumps into the roaming application-data folder and uploads them over FTP, printing
 * progress to the console. Main waits about ten seconds. Then, if a registry switch is on, it
 * gathers Windows Error Reporting output: CAB files on XP through UploadWerReportOnXP, and dump
 * files from the report queue otherwise through MoveWerReports. Both rename files through
 * GetDumpName, whose names begin with the machine name, so the scan of DumpPath that follows finds
 * them. Each file there that has the machine name in its name and still carries the Archive
 * attribute is sent by UploadFileToFTP and, on success, reset to Normal so later runs skip it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace StartupApp
{
    class Program
    {
        /// <summary>
        /// Main compares Major*100+Minor with this, so version 5.1 gives 5*100+1 = 501 and matches,
        /// while 6.1 gives 601 and takes the report-queue branch.
        /// </summary>
        private const int WindowsXPVersion = 0x1F5;      // 501

        /// <summary>
        /// Target of both WER moves and the only folder scanned for uploads, which is why the moves
        /// run before the scan.
        /// </summary>
        private static readonly string DumpPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private static bool GetWERoutofRegistry()
        {
            bool retVal = false;
            // GetValue returns null when the key is missing and the default 0 when the value is
            // missing, so both disable WER handling. Only an integer of exactly 1 enables it; a
            // string "1" does not.
            object regKeyValue = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Braveren\\Studio 18", "WER", 0);
            if (regKeyValue != null && regKeyValue is int && 1 == (int)regKeyValue)
            {
                retVal = true;
            }

            return retVal;
        }

        static void Main(string[] args)
        {
            bool exception = false;
            try
            {

                Console.Write(@"CrashDumpUpload: ");
                // Ten passes of 1000 ms delay all work by about ten seconds, with one dot printed
                // per second.
                for (int count = 0; count < 10; count++)
                {
                    Console.Write(@".");
                    Thread.Sleep(1000);
                }
                Console.Write("\n");

                if (GetWERoutofRegistry() == true)
                {
                    if ((Environment.OSVersion.Version.Major * 100 + Environment.OSVersion.Version.Minor) == WindowsXPVersion)
                    {
                        UploadWerReportOnXP();
                    }
                    else
                    {
                        // on Win7 and onwards, WER generates dump-files, not CAB-files, so no need to unzip any files.
                        MoveWerReports();
                    }
                    Console.Write(@"WER done " + "\n\n");
                }

                // Only top-level files are listed; subfolders of DumpPath are not searched.
                string[] filepaths = Directory.GetFiles(DumpPath);
                if (filepaths.Length > 0)
                {
                    for (int i = 0; i < filepaths.Length; i++)
                    {
                        string filepath = filepaths[i];
                        // The search starts at the first character of the file name, so a machine
                        // name that appears only in the directory part is ignored. For
                        // DumpPath\PC1 Tester 4 MicroDump ..., index points at "PC1", and
                        // Substring(index) later becomes the remote file name.
                        int index = filepath.IndexOf(Environment.MachineName, filepath.Length - Path.GetFileName(filepath).Length);

                        if (index > 0)
                        {
                            // Use the System.IO.FileAttributes.Archive flag but don't include System.IO.FileAttributes.Directory flag
                            if (File.GetAttributes(filepath).ToString().Contains("Archive"))
                            {
                                // The flag is assigned on each attempt rather than accumulated, so
                                // after the loop it holds the outcome of the last attempted
                                // upload.
                                exception = !(UploadFileToFTP(filepath.Substring(index), filepath));
                                // The attribute is cleared only when the upload succeeded.
                                if (!exception)
                                {
                                    File.SetAttributes(filepath, FileAttributes.Normal);
                                }
                            }
                        }
                    }
                }
            }
            catch (SystemException)
            {
                // Exceptions deriving from SystemException, such as I/O, access or null-reference
                // errors, become the failure message instead of ending the process.
                exception = true;
            }
            if (exception)
            {
                Console.Write(@"Unable to complete - exception crash dump upload." + "\n");
            }
            else
            {
                Console.Write(@"crash dump files upload complete." + "\n");
            }
        }

        /// <summary>
        /// Each subdirectory of the report queue holds one report. It is moved only when its
        /// report.wer names one of the checked executables and points to a dump file that exists in
        /// that subdirectory.
        /// </summary>
        private static void MoveWerReports()
        {
            string dumpFilesPath = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + 
                "\\Microsoft\\Windows\\WER\\ReportQueue");
            Console.Write("dump files in " + dumpFilesPath + "\n");
            if (Directory.Exists(dumpFilesPath))
            {
                string[] reportFiles = Directory.GetFiles(dumpFilesPath);
                string[] subDirs = Directory.GetDirectories(dumpFilesPath);
                for (uint dirIndex = 0; dirIndex < subDirs.Length; dirIndex++)
                {
                    // An IOException inside one report directory abandons only that directory and
                    // the loop goes on; other exceptions reach Main's catch.
                    try
                    {
                        var files = Directory.GetFiles(subDirs[dirIndex]);
                        var foundStudioInReport = false;
                        String tmpFilename = null;
                        String filename = null;
                        String kdmpFilename = null;
                        // These stay empty when no usable sig[1] line is found, and GetDumpName
                        // then receives empty version and build parts.
                        var buildNumber = "";
                        var appVersion = "";

                        // Check if it's Studio Exe by looking for it in the report.wer
                        for (uint fileIndex = 0; fileIndex < files.Length; fileIndex++)
                        {
                            if (files[fileIndex].ToLower().EndsWith("report.wer"))
                            {
                                // report.wer is read as UTF-16. Each line is lowercased, so every
                                // match below ignores case and the extracted file names are
                                // lowercase.
                                using (StreamReader sr = new StreamReader(files[fileIndex], Encoding.Unicode))
                                {
                                    while (!sr.EndOfStream)
                                    {
                                        var line = sr.ReadLine().ToLower();
                                        if (line.StartsWith("sig[1].value"))
                                        {
                                            line = line.Substring(line.IndexOf('=') + 1);
                                            string[] determinedBuildNumber = line.Split(new char[] { '.' });
                                            if (determinedBuildNumber.Length == 4)
                                            {
                                                appVersion = determinedBuildNumber[3];
                                                buildNumber = determinedBuildNumber[2] + determinedBuildNumber[1] + determinedBuildNumber[0];
                                            }
                                        }

                                        // This is checked before the executable-name test because
                                        // this line also contains "ralvetia.exe".
                                        if (line.EndsWith(@"ralvetia.exe.hu.kdmp"))
                                        {   // Windows 8 new dump format
                                            // The text after the first '=' is kept as a file name
                                            // relative to the report directory.
                                            kdmpFilename = line.Substring(line.IndexOf('=') + 1);
                                        }

                                        // The else branch is skipped for any line that names
                                        // either executable, so a dump line that also names one
                                        // sets only this flag.
                                        if (line.Contains(@"ralvetia.exe") || line.Contains(@"rm.exe")) 
                                        {
                                            foundStudioInReport = true;
                                        }
                                        else if(line.Contains(@"wer"))
                                        {
                                            // Reading stops at the first .mdmp or .hdmp line, so
                                            // later lines, including a sig[1] line, are never
                                            // seen.
                                            if (line.EndsWith(@".mdmp"))
                                            {   // Windows 7 dump format
                                                tmpFilename = line.Substring(line.IndexOf('=') + 1);
                                                break;
                                            } 
                                            else if (line.EndsWith(@".hdmp"))
                                            {   // Windows 10 dump format
                                                filename = line.Substring(line.IndexOf('=') + 1);
                                                break;
                                            }
                                        }
                                    }
                                    // Only the first report.wer found in the directory is read.
                                    break;
                                }
                            }
                        } // move dump
                        if (foundStudioInReport)
                        {
                            if ((tmpFilename != null || filename != null || kdmpFilename != null))
                            {
                                var foundFilename = (string)null;
                                // A null name makes the path end in a backslash, which names the
                                // directory, so File.Exists is false and the next candidate is
                                // tried. The order of preference is .mdmp, .hdmp, then .kdmp.
                                if (File.Exists(subDirs[dirIndex] + "\\" + tmpFilename))
                                {
                                    foundFilename = tmpFilename;
                                }
                                else if(File.Exists(subDirs[dirIndex] + "\\" + filename))
                                {
                                    foundFilename = filename;
                                }
                                else if(File.Exists(subDirs[dirIndex] + "\\" + kdmpFilename))
                                {
                                    foundFilename = kdmpFilename;
                                }
                                // We found file to move
                                if (foundFilename != null)
                                {
                                    var creationTime = File.GetCreationTime(subDirs[dirIndex] + "\\" + foundFilename);
                                    var tmpFileName = GetDumpName(appVersion, creationTime, buildNumber);

                                    // The dump leaves the queue under the generated name with a
                                    // .dmp extension; the report.wer beside it is then deleted.
                                    File.Move(subDirs[dirIndex] + "\\" + foundFilename, System.IO.Path.Combine(DumpPath, 
                                      string.Format("{0}.dmp", tmpFileName)));
                                    File.Delete(subDirs[dirIndex] + "\\report.wer");
                                }
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            else
            {
                Console.Write("WER directory doesn't exist\n");
            }
        }

        /// <summary>
        /// Returns false only on a WebException. Other failures, such as a missing config key,
        /// propagate to Main's catch.
        /// </summary>
        private static bool UploadFileToFTP(string baseFilename, string filename)
        {
            // Using this instead to fix timout problem. See:
            // http://stackoverflow.com/questions/4453332/webclient-waits-too-long-before-timeout
            using (var webclient = new WebClient())
            {
                // A null proxy makes the client connect directly instead of through the system
                // proxy.
                webclient.Proxy = null;
                // The account is read from the program's settings (StartupApp.exe.config).
                KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(typeof(Program).Assembly.Location).AppSettings.Settings;
                // A missing FtpUser or FtpPassword entry makes the indexer return null, so .Value
                // throws a NullReferenceException.
                webclient.Credentials = new NetworkCredential(settings["FtpUser"].Value, settings["FtpPassword"].Value);
                webclient.BaseAddress = @"ftp://ftp.dumps.example";

                Console.Write(@"Uploading " + filename + ".\n");
                try
                {
                    // This function doesn't need to know about Microdump or AD_Microdump, it just knows the name of the file is already designed
                    webclient.UploadFile(webclient.BaseAddress + baseFilename, filename);
                }
                catch (WebException)
                {
                    // On failure Main leaves the Archive attribute set, so the file is offered
                    // again on the next run.
                    return false;
                }
                Console.Write(@"Upload of " + filename + " complete.\n");
            }
            return true;
        }

        /// <summary>
        /// On XP, WER stores CAB files; move those of the studio into the dump folder under a generated name.
        /// </summary>
        private static void UploadWerReportOnXP()
        {
            String werCABFileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
              "Braveren\\Dumps");
            if (Directory.Exists(werCABFileDir))
            {
                // All subfolders of the dumps folder are searched, so CABs nested at any depth are
                // found.
                var cabFiles = Directory.GetFiles(werCABFileDir, "*.cab", System.IO.SearchOption.AllDirectories);
                foreach (var fileName in cabFiles)
                {
                    var fi = new FileInfo(fileName);
                    var primaryDir = fi.Directory;

                    // Try to avoid uploading new studio dumps
                    while (primaryDir.Parent == null || primaryDir.Parent.Name != @"ralvetia.exe")
                    {
                        if (primaryDir.Parent != null)
                        {
                            primaryDir = primaryDir.Parent;
                        }
                        else
                        {
                            // Reaching the root without that parent gives null, and the CAB is
                            // left where it is.
                            primaryDir = null;
                            break;
                        }
                    }

                    if (primaryDir != null)
                    {
                        // Empty segments are dropped, so "1..2.3.4" still yields four parts.
                        var submitedDir = primaryDir.Name.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                        // We need this column "4" or we end up with filenames > 180 chars.
                        if (submitedDir.Length == 4)
                        {
                            var newFilename = GetDumpName(submitedDir[3], fi.LastWriteTime, submitedDir[2] + submitedDir[1] + submitedDir[0]);
                            File.Move(fileName, Path.Combine(DumpPath, string.Format("{0}.cab", newFilename)));
                            File.Delete(fileName);
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Builds a dump name from machine name, version, creation date, a running number and the build number
        /// that does not yet exist in the dump folder.
        /// </summary>
        private static string GetDumpName(string appVersion, DateTime creationTime, string buildNumber)
        {
            // use plain machine name as identifier
            string ret = String.Empty;
            // Tries running numbers 1 through 99 and returns the first name that no file in
            // DumpPath starts with.
            for (int idx = 1; idx < 100; idx++)
            {
                // The machine name comes first, which lets Main's IndexOf find it, and then
                // version, unpadded year, month and day, running number and build number.
                ret = string.Format(@"{0} Tester {1} MicroDump {2} {3} {4} {5} {6}", Environment.MachineName, appVersion, creationTime.Year,
                      creationTime.Month, creationTime.Day, idx, buildNumber);
                // We need to verify so that this name don't already exists. 
                // Why? this name is highly important because this is both the file-name and also the directory-name
                // Otherwise we might produce a fake mess on the bug-report
                try
                {
                    // The trailing "*" matches any file that starts with the candidate, whatever
                    // its extension, so a .dmp and a .cab cannot share a number.
                    if (Directory.GetFiles(DumpPath, ret + "*").Length == 0)
                    {
                        return ret;
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the lookup is only printed, and the next number is
                    // tried.
                    Console.Write(@"Exception: " + ex + " occurred in App::GetDumpName");
                }
            }
            // When every number up to 99 is taken or fails, the candidate with number 99 is
            // returned anyway.
            return ret;
        }
    }
}
