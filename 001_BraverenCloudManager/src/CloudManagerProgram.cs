using System;
using System.Threading;
using System.IO.Pipes;
using System.Timers;
using System.IO;
using System.Diagnostics;

namespace Braveren.CloudManager
{
    /// <summary>
    /// Process entry point: sets up the rolling log, the watch timer, the pipe and the job
    /// processor, then blocks until Stop signals _mre.
    /// </summary>
    class CloudManagerProgram
    {
		private static TraceSwitch _traceLevel = new TraceSwitch( "TraceLevel", "Diagnostic trace level" );
        private static string NGEXE = "RenroTia";

		// Maximum Trace File size.  Close current file and create a new above this size;
		private const long MaxLogFileBytes = 1024 * 1024;  // 1MB

        private static PipeManager _pipeManager = null;

        private static FileTransferJobProcessor _jobProcessor = null;

        private static ManualResetEvent _mre = null;

        private static Thread _shutdownThread = null;

        private static System.Timers.Timer _timer = null;

		// Path of the current log file
		private static string _logPath;

		// Path of the previoud log file
		private static string _logPathPreviousFile;

		// The text writer trace listener
		private static TextWriterTraceListener _traceLog;

		public static TraceSwitch TraceLevel
		{
			get
			{
				return _traceLevel;
			}
		}

        private static void Main( string[] args )
        {
			String appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

			// Path of the existing log file
			_logPath = Path.Combine(appPath, "__GardaTo.log");

			// Holds a backup/prev version of the log
			_logPathPreviousFile = Path.Combine(appPath, "__GardaToPrevious.log");
			// Keeps one earlier log as the previous file; errors are ignored so a locked file does
			// not stop startup.
			if (File.Exists(_logPath))
			{
				try
				{
					// Clean the old prev file
					File.Delete(_logPathPreviousFile);
					// Make the current one the previous
					File.Move(_logPath, _logPathPreviousFile);
				}
				catch
				{
				}
			}

			StreamWriter traceLogStreamWriter = null;
			try
			{
				traceLogStreamWriter = File.CreateText(_logPath);
			}
			catch { }

			// Get the Trace Log Writer
			_traceLog = (traceLogStreamWriter == null) ? new TextWriterTraceListener() : new TextWriterTraceListener(traceLogStreamWriter);
			Trace.Listeners.Add(_traceLog);
			Trace.AutoFlush = true;

			// Initialize the log file
			if (TraceLevel.Level == System.Diagnostics.TraceLevel.Error)
			{ 
				Trace.WriteLine("Start GardaTo");
			}
			else
			{
				Trace.WriteLine(String.Format("Start GardaTo, trace level {0}", TraceLevel.Level.ToString()));
			}
			Trace.WriteLine(System.DateTime.Now.ToString());

            // Set Timer Interval
            _timer = new System.Timers.Timer(2000);
            _timer.Elapsed += new ElapsedEventHandler(OnTimer);
            _timer.Enabled = true;

            // Create a ManualResetEvent to wait for shutdown
            _mre = new ManualResetEvent(false);

            _pipeManager = new PipeManager();
            _jobProcessor = new FileTransferJobProcessor();

            _pipeManager.Initialize();
            _jobProcessor.Start();

            // Wait for shutdown
            _mre.WaitOne();

			_mre.Close();
			_mre = null;

			Trace.Listeners.Clear();
			_traceLog.Close();
			_traceLog = null;

			// The pipe and timer threads may still be running. Exit ends them with the process; a
			// plain return makes Mono abort each one, which now and then crashes or hangs the exit.
			Environment.Exit(0);
        }

        private static bool TimerFlag = false;
        private static void OnTimer(Object source, ElapsedEventArgs e)
        {
            // TimerFlag skips a tick while the previous one is still working, since Timers.Timer
            // can raise Elapsed again before the handler returns.
            if (TimerFlag == true)
            {
                return;
            }
            TimerFlag = true;

            // find out if the application exited,
            System.Diagnostics.Process[] runningProcess =
                        System.Diagnostics.Process.GetProcessesByName(NGEXE);
            // With no host process left, the helper sends itself "Exit" over its own pipe so
            // shutdown follows the normal command path.
            if (runningProcess.Length == 0)
            {
                // close the cloud manager.
                NamedPipeClientStream client = null;

                try
                {
                    client = new NamedPipeClientStream(".", "GardaToPipe", PipeDirection.InOut);
                    client.Connect();
                }
                catch (Exception ex)
                {
                    // The flag is cleared on every exit path, or later ticks would return at once
                    // forever.
                    if (client != null)
                    {
                        Trace.WriteLine("Error (Exception): " + ex.Message);
                        client.Close();
                    }

                    TimerFlag = false;
                    return;
                }

                StreamString ss = new StreamString(client);
                ss.WriteString("Exit");
                client.Close();
            }

            TimerFlag = false;
        }

        public static void WakeupJobProcessor()
        {
            _jobProcessor.Wakeup();
        }

		// Check if trace file has grown too big.  If so, start a new one and move the old one.
		public static void CheckTraceFile()
		{
			FileInfo logInfo = new FileInfo(_logPath);
			// At 1 MB (1024 * 1024 = 1048576 bytes) the log rolls: the previous file is deleted,
			// listeners are detached and closed before the move, then a fresh file is opened.
			if (logInfo.Length >= MaxLogFileBytes)
			{
				Trace.WriteLine("Closing log file due to file size");

				DateTime date = System.DateTime.Now;
				Trace.WriteLine(date.ToString());

				File.Delete(_logPathPreviousFile);
				Trace.Listeners.Clear();
				_traceLog.Close();
				logInfo.MoveTo(_logPathPreviousFile);
				_traceLog = new TextWriterTraceListener(File.CreateText(_logPath));
				Trace.Listeners.Add(_traceLog);
				Trace.AutoFlush = true;

				Trace.WriteLine("Created new log file");
				Trace.WriteLine(System.DateTime.Now.ToString());
			}
		}

        /// <summary>
        /// Start shutdown process.
        /// </summary>
        public static void StartShutdown()
        {
            _shutdownThread = new Thread( new ThreadStart( Shutdown ) );
            _shutdownThread.Start();

			Trace.WriteLine("Shutdown GardaTo");
			Trace.WriteLine(System.DateTime.Now.ToString());
        }

        /// <summary>
        /// The main body for shutdown thread.
        /// </summary>
        public static void Shutdown()
        {
            //  Sleep 2 seconds to make sure there is enough time for the response to reach NG.Studio
            Thread.Sleep(2000);

            Stop();
        }

        /// <summary>
        /// Signal process to quit. 
        /// </summary>
        public static void Stop()
        {
            if ( _pipeManager != null )
            {
                _pipeManager.Stop();
            }
            if ( _jobProcessor != null )
            {
                _jobProcessor.Stop();
            }

            // Setting the event releases Main from WaitOne so it can close the log and end.
            _mre.Set();
        }
    }
}
