/*
 * Tracks application work time and crash counts in registry values under the MTBF key, and appends
 * a summary line to a per-machine text file at most once per calendar day unless a build change or
 * data reset forces one. MTBF_StartNG first runs the start-up report through Write2MTBFFile. It
 * then loads the stored WorkTime baseline and starts a background thread that calls
 * CalculateWorkTime once a minute to add session time and rewrite WorkTime. MTBF_StopNG clears
 * WatchMTBF before the final Write2MTBFFile, so the last CalculateWorkTime pass adds no further
 * FIO time. GetMTBFData and MTBFReportDone read and zero the pending report values built up by the
 * start-up report. All state is static and is shared by the calling thread and the watcher thread.
 */
using System;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.HelpTools
{
    public class MTBFTools
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER that holds every value this class reads and
        /// writes: WorkTime, Starts, Stops, StopRequests, the Last*Reported values, LastBuild,
        /// Update date and NextReport*.
        /// </summary>
        private static string MTBFREGKEY = @"HKEY_CURRENT_USER\Software\" + JalreVia.JalreViaRegPath + @"\MTBF";

        private static DateTime myStartTime;
        /// <summary>
        /// Date of the last written report line, parsed from Update date at start; it keeps its
        /// DateTime.MinValue default when the key does not exist, which makes the one-day test
        /// true.
        /// </summary>
        private static DateTime LastLogTime;
        private static DateTime myTime;
        /// <summary>
        /// Time of the previous CalculateWorkTime call, used to bound each increment by the real
        /// time that passed between calls.
        /// </summary>
        private static DateTime LastTime;
        private static DateTime myEndTime;


        // Variables for Threads
        private static bool WatchMTBF;
        static System.Threading.Thread watcherThread;

        // Variables used for keeping track of "correct FIO time" and "app time" recording
        private static int SessionFIOTimeinSec;
        /// <summary>
        /// FIO runtime seconds seen at the previous calculation; the difference to
        /// SessionFIOTimeinSec is the FIO share of each increment.
        /// </summary>
        private static int LastFIOTimeinSec;
        /// <summary>
        /// Seconds credited during this session after capping; converted to whole minutes and added
        /// to the registry baseline.
        /// </summary>
        private static int SessionWorkTimeinSec;

        /// <summary>
        /// Either 32 or 64, written into each report line.
        /// </summary>
        private static int BitOS;

        // Variables for storing Work Time from last app session
        private static int iRegistryWorkingMinutes;


        /// <summary>
        /// Write2MTBFFile runs while WatchMTBF is still false and before the WorkTime baseline is
        /// read, so the start-up report works only from totals persisted by earlier sessions. Each
        /// call starts a new watcher thread over the same static fields.
        /// </summary>
        public static void MTBF_StartNG()
        {
            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF START StudioNG\n");
     
            WatchMTBF = false;
            myStartTime = DateTime.Now;
            LastTime = DateTime.Now;

            BitOS = 32;
            if (OSVersionUtil.Is64BitOS) BitOS = 64;

            Write2MTBFFile("START StudioNG ", true, false);

            // init from app Session values
            SessionFIOTimeinSec = 0;
            LastFIOTimeinSec = 0;
            SessionWorkTimeinSec = 0;

            // read values from last app session
            iRegistryWorkingMinutes = 0;
            // Registry.GetValue returns the default 0 when the value is missing and null when the
            // key is missing; only an int result replaces the zero baseline.
            object val = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "WorkTime", 0);
            if (val != null && val is int) iRegistryWorkingMinutes = (int)val;

            // Must be true before the thread starts: the do-while test in the loop and the FIO
            // branch in CalculateWorkTime both read it.
            WatchMTBF = true;

            //MTBF Worker Thread
            watcherThread = new System.Threading.Thread(BackgroundMTBFThread);
            watcherThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            watcherThread.Name = "BackgroundMTBFThread";
            // A background thread does not keep the process alive when the application exits.
            watcherThread.IsBackground = true;
            watcherThread.Start();
        }

        /// <summary>
        /// Credits the time since the previous call and rewrites WorkTime as the baseline minutes
        /// plus whole session minutes. The increment is the FIO runtime delta plus the IStatistics
        /// uptime in seconds, capped by the real time elapsed between calls, with a floor of 60
        /// seconds on that cap.
        /// </summary>
        private static void CalculateWorkTime()
        {
            int iAppWTimeSec = 0;

            // calculate time for current session
            IRuntime pRuntime = PublicInterface.Get(typeof(IRuntime)) as IRuntime;
            if (pRuntime != null)
            {
                SessionFIOTimeinSec = pRuntime.GetWorkTime();
            }

            // Keeps the FIO reading non-decreasing, so a lower reading, or a missing IRuntime that
            // leaves the old value in place, yields a zero FIO delta.
            if (SessionFIOTimeinSec < LastFIOTimeinSec)
                SessionFIOTimeinSec = LastFIOTimeinSec;

            // After MTBF_StopNG clears WatchMTBF, the FIO delta is forced to zero.
            if (!WatchMTBF)
                SessionFIOTimeinSec = LastFIOTimeinSec;

            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF RUN  FIO Time= " + SessionFIOTimeinSec + "sec \n");

            IStatistics pStatistics = PublicInterface.Get<IStatistics>();
            // Divided by 1000 to match the seconds used for the increment; this is the reported
            // uptime itself, not a difference from the previous call.
            if (pStatistics != null) iAppWTimeSec = (int)(pStatistics.QueryUptime() / 1000.0);

            myTime = DateTime.Now;
            TimeSpan span = myTime.Subtract(myStartTime); // calculate WorkTime
            TimeSpan span2 = myTime.Subtract(LastTime); // calculate WorkTime
            LastTime = myTime;

            int iAppWorkMin = 0;
            // Cap on one increment, 60 seconds during the first minutes of a session.
            int iMaxIncrementSec = 60;
            iAppWorkMin += 60 * span.Hours + span.Minutes;
            // Past 2 minutes the cap becomes the time since the previous call, but never below 60
            // seconds; e.g. a 3 min 10 s gap gives 190, a 45 s gap gives 60.
            if (iAppWorkMin > 2) // only if session runs for more than 2 min
            {
                iMaxIncrementSec = 60 * span2.Minutes + span2.Seconds;
                if (iMaxIncrementSec < 60) iMaxIncrementSec = 60;
            }

            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF RUN  this Session= " + iAppWorkMin + "min  (FIO/App) (" + (SessionFIOTimeinSec - LastFIOTimeinSec) + "," + iAppWTimeSec + " sec)");

            // Example: FIO at 130 after 100 and uptime 500 give 30 + 500 = 530, cut to the cap of
            // 60.
            int iWorkTimeIncrement = SessionFIOTimeinSec - LastFIOTimeinSec + iAppWTimeSec;
            if (iWorkTimeIncrement > iMaxIncrementSec)
                iWorkTimeIncrement = iMaxIncrementSec;

            // Stored before the negative check, so the next FIO delta starts from this reading
            // either way.
            LastFIOTimeinSec = SessionFIOTimeinSec; // Save FIO Value

            if (iWorkTimeIncrement < 0)
            {
                iWorkTimeIncrement = 0; // Should never happen could happen when BraverenFio is started by StudioNG (not MS) after app starts
                ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Increment <0 ");
            }

            SessionWorkTimeinSec += iWorkTimeIncrement;

            // calculate TOTAL WorkTime since last MTBF report (iRegistryWorkingMinutes == stored Worktime from last app session)
            int iWorkTimeIncrementinMinutes = iRegistryWorkingMinutes + (SessionWorkTimeinSec / 60);
            // Rewritten each time from the fixed start-up baseline plus the session total, so
            // repeated calls do not count earlier increments twice.
            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "WorkTime", iWorkTimeIncrementinMinutes);

            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, " Sum=" + iWorkTimeIncrement + " adding " + SessionWorkTimeinSec + "sec for this session - new total is " + iWorkTimeIncrementinMinutes + " min\n");

        }

        /// <summary>
        /// Sleeps first, so the first calculation comes one minute after start; the flag is tested
        /// after each calculation, so a stop during the sleep still lets one more calculation run.
        /// </summary>
        private static void BackgroundMTBFThread(object threadParam)
        {
            do
            {
                System.Threading.Thread.Sleep(60000); // One minute
                CalculateWorkTime();
            }
            while (WatchMTBF);
        }


        /// <summary>
        /// Clears WatchMTBF before the final report, so the closing CalculateWorkTime adds uptime
        /// but no FIO delta. The watcher thread is not joined; it exits after its current sleep and
        /// one more calculation.
        /// </summary>
        public static void MTBF_StopNG()
        {
            WatchMTBF = false;

            //record end of mtbf record
            myEndTime = DateTime.Now;
            Write2MTBFFile("STOP  StudioNG ", false, true);

            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF STOP  StudioNG\n");
        }

        /// <summary>
        /// Reads the build from version.ini in the folder of the executing assembly: the second
        /// line with the text BuildNr= removed. The build is "0" when the file is absent.
        /// </summary>
        private static void GetBuildNumber(out string szBuild)
        {
            Assembly myAssembly;
            string szBasePath;
            string szVersionFile;

            myAssembly = Assembly.GetExecutingAssembly();
            szBasePath = Path.GetDirectoryName((new Uri(myAssembly.GetName().CodeBase)).LocalPath);
            szVersionFile = szBasePath + @"\version.ini";
            szBasePath.Remove(3);

            szBuild = "0";
            if (File.Exists(szVersionFile))
            {
                StreamReader objReader = new StreamReader(szVersionFile);
                string sLine = objReader.ReadLine(); // We need the second line! [swlib]
                sLine = objReader.ReadLine();
                szBuild = sLine.Replace("BuildNr=", "");
            }
        }

        /// <summary>
        /// Returns the pending report values, minutes and crashes, accumulated by earlier start-up
        /// reports; the result is true only when some work time is pending.
        /// </summary>
        internal static bool GetMTBFData(out int nWorkTime, out int nCrashCount)
        {
            nWorkTime = 0;
            nCrashCount = 0;
            object data1 = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "NextReportWorktime", 0);
            if (data1 != null && data1 is int) nWorkTime = (int)data1;
            data1 = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "NextReportCrashes", 0);
            if (data1 != null && data1 is int) nCrashCount = (int)data1;
            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Data for SmartMessage, Worktime: " + nWorkTime + " min, Crash count: " + nCrashCount + "\n");
            return nWorkTime > 0;
        }

        /// <summary>
        /// Zeroes the pending values, so accumulation in later start-up reports starts again from
        /// nothing.
        /// </summary>
        internal static void  MTBFReportDone()
        {
            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "NextReportWorktime", 0);
            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "NextReportCrashes", 0);
            ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Data for SmartMessage has been reset\n");
        }

        /// <summary>
        /// With bStop it runs a final CalculateWorkTime. With bStart it compares persisted totals
        /// with the last reported ones and, on a new calendar day, a build change or a data reset,
        /// appends a line and stores the new Last* and NextReport* values.
        /// </summary>
        private static void Write2MTBFFile(string szLog,  bool bStart, bool bStop)
        {
            string build = "0";
            GetBuildNumber(out build);
            ISettings YSettings = PublicInterface.Get<ISettings>();

            if (bStop)
            {
                CalculateWorkTime();
                TimeSpan span = myEndTime.Subtract(myStartTime); // calculate WorkTime
            }
            else if(bStart)
            {
                // Update date holds a short date string; a missing value returns "", which fails
                // to convert, and the catch then stores today.
                object LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Update date", "");
                if (LOB1tmp != null && LOB1tmp is string)
                {
                    try // protect against corrupted registry var
                    {
                        LastLogTime = Convert.ToDateTime((string)LOB1tmp);
                    }
                    catch (System.Exception)
                    {
                        LastLogTime = DateTime.Now;
                        Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Update date", LastLogTime.ToShortDateString());
                    }
                }

                ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Start date: " + myStartTime.ToShortDateString() + "\n");
                ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Last Log date: " + LastLogTime.ToShortDateString() + "\n");

                // Build
                string build_local = "0";
                GetBuildNumber(out build_local);

                // Read Last Reported MTBF Data
                int LastStartsReported = 0;
                int LastCrashsReported = 0;
                int LastWorkReported = 0;
                int LastShutdownCrashesReported = 0;
                int TotalStarts = 0;
                int TotalStopsReq = 0;
                int TotalStops = 0;
                int TotalShutDownCrashes = 0;
                int TotalWorkingMinutes = 0;
                int bBuildChange = 0;
                int bDataChanged = 0;
                int iNextReportWT = 0;
                int iNextReportCrash = 0;
                string LastBuild = "0";

                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
                if (LOB1tmp != null && LOB1tmp is int) TotalStarts = (int)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);
                // Starts minus Stops: runs that never recorded a normal stop, counted as crashes.
                if (LOB1tmp != null && LOB1tmp is int) TotalStops = TotalStarts - (int)LOB1tmp; // calculate diff => Crashes
                TotalStopsReq = TotalStops;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "StopRequests", 0);
                // Starts minus StopRequests: runs that never reached a stop request.
                if (LOB1tmp != null && LOB1tmp is int) TotalStopsReq = TotalStarts - (int)LOB1tmp; // calculate "all" crashes
                // Example: Starts 10, Stops 7 and StopRequests 9 give 3 crashes, 1 before a stop
                // request and 2 during shutdown.
                TotalShutDownCrashes = TotalStops - TotalStopsReq; // => "Shutdown Crashes"
                if (TotalShutDownCrashes < 0)
                {
                    TotalShutDownCrashes = 0; // This should not happen but in the past we had the case that Studio crashed during Shutdown that caused a negative "Shutdown Crash" value
                    TotalStopsReq = TotalStops;
                }
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "WorkTime", 0);
                if (LOB1tmp != null && LOB1tmp is int) TotalWorkingMinutes = (int)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "LastStartsReported", 0);
                if (LOB1tmp != null && LOB1tmp is int) LastStartsReported = (int)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "LastCrashsReported", 0);
                if (LOB1tmp != null && LOB1tmp is int) LastCrashsReported = (int)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "LastWorkReported", 0);
                if (LOB1tmp != null && LOB1tmp is int) LastWorkReported = (int)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "LastBuild", "0.0.0.0");
                if (LOB1tmp != null && LOB1tmp is string) LastBuild = (string)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "LastShutdownCrashesReported", 0);
                if (LOB1tmp != null && LOB1tmp is int) LastShutdownCrashesReported = (int)LOB1tmp;

                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "NextReportWorktime", 0);
                if (LOB1tmp != null && LOB1tmp is int) iNextReportWT = (int)LOB1tmp;
                LOB1tmp = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "NextReportCrashes", 0);
                if (LOB1tmp != null && LOB1tmp is int) iNextReportCrash = (int)LOB1tmp;

                // A build change means the version.ini build differs from the build stored with
                // the last report line.
                if (build_local != LastBuild)
                    bBuildChange = 1;
                // A total below its last reported value means the counters were reset; such a pass
                // is logged as a data error and adds nothing to the pending report.
                if ((TotalStops - LastCrashsReported) < 0)
                    bDataChanged++;

                if ((TotalWorkingMinutes - LastWorkReported) < 0)
                    bDataChanged++;

                // LastLogTime comes from a short date, that is midnight, so any start on a later
                // calendar day gives at least one whole day and triggers a report.
                if (((myStartTime - LastLogTime).Days >= 1) || (bBuildChange > 0 || bDataChanged > 0))   // need to log every new day
                {
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Update date", myStartTime.ToShortDateString());

                    ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Reporting with Build " + build + ": "
                        + (TotalStarts - LastStartsReported) + " Starts with " + (TotalStops - LastCrashsReported) + " Crashs; " +
                        "WorkTime(min)=" + (TotalWorkingMinutes - LastWorkReported) + " total WorkTime(min)=" + TotalWorkingMinutes + "(Not Reported) :" + LastShutdownCrashesReported + "Shutdown Crashes\n");

                    ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Data: " + build +
                                      TotalStarts + " " + TotalStops + " " + LastStartsReported + " " + LastCrashsReported + " " +
                                      LastShutdownCrashesReported + " " + LastWorkReported + " \n");


                    // One appended file per machine, in the MiniDump dump folder.
                    string myNextFileName = Braveren.AppFramework.MiniDump.DumpPath + "\\" + System.Environment.MachineName + ".MTBF.txt";

                    // write  MTBF Data
                    StreamWriter objWriter = new StreamWriter(myNextFileName, true);
                    // Line layout: month/day/year, build, the deltas since the last report, OS
                    // bitness and version, time zone, then the raw total-last pairs and any flags.
                    string outLine = DateTime.Now.Month + "/" +
                                        DateTime.Now.Day + "/" +
                                        DateTime.Now.Year + " ## " +
                                        "Build: " + build + " Reported: " + (TotalStops - LastCrashsReported) + " Crashes " + (TotalWorkingMinutes - LastWorkReported) + " min Worktime " + (TotalShutDownCrashes - LastShutdownCrashesReported) + " Shutdown Crashes ##"+
                                        ' '+BitOS+" Bit OS:" + Environment.OSVersion+" ## Timezone: " + TimeZone.CurrentTimeZone.StandardName;
                    outLine = outLine + " ## " + TotalStops + "-" + LastCrashsReported + "/" +
                                            TotalWorkingMinutes + "-" + LastWorkReported + "/" +
                                            TotalShutDownCrashes + "-" + LastShutdownCrashesReported;
                    if (bBuildChange > 0)
                        outLine += " ## new Build";
                    if (bDataChanged > 0)
                        outLine += " ## Data Error";

                    objWriter.WriteLine(outLine);
                    objWriter.Close();
                    File.SetAttributes(myNextFileName, FileAttributes.Archive);

                    // save Last reported values
                    if (bBuildChange > 0) // clear values for Smart Message on new build because Data will be resetted
                    {
                        iNextReportWT = 0;
                        iNextReportCrash = 0;
                    }
                    else if (bDataChanged == 0)
                    {
                        iNextReportWT += TotalWorkingMinutes - LastWorkReported;
                        iNextReportCrash += TotalStops - LastCrashsReported;
                    }

                    LastStartsReported = TotalStarts; // reset the counter to current for the next logging (we reset it every 24 h)
                    LastCrashsReported = TotalStops;
                    LastShutdownCrashesReported = TotalShutDownCrashes;
                    LastWorkReported = TotalWorkingMinutes;
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "LastStartsReported", LastStartsReported);
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "LastCrashsReported", LastCrashsReported);
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "LastShutdownCrashesReported", LastShutdownCrashesReported);
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "LastWorkReported", LastWorkReported);
                    // LastBuild is saved on every report, so the next start compares against this
                    // build.
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "LastBuild", build_local);

                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "NextReportWorktime", iNextReportWT);
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "NextReportCrashes", iNextReportCrash);
                }
                else
                {
                    // Nothing is persisted on this path; the deltas keep growing until a report
                    // line is written.
                    ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF data (not logged) for Build " + build + ": "
                        + (TotalStarts - LastStartsReported) + " Starts with " + (TotalStops - LastCrashsReported) + " Crashs; " +
                        "Current WorkTime(min)=" + (TotalWorkingMinutes - LastWorkReported) + "; Total WorkTime(min)=" + TotalWorkingMinutes + "; " +
                        "Shutdown Crashes (Not Reported) :" + (TotalShutDownCrashes - LastShutdownCrashesReported) + "\n");
                }

                ResDebug.wPrintf(ResMaskType.BraverenPlayer, ResMaskSubType.MasterClock, "MTBF Pending Report Data, Worktime: " + iNextReportWT + ", Crashes: " + iNextReportCrash + "\n");
            }
        }
    }
}
