using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Braveren.AppFramework;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Lifetime;

namespace PSWatcher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region C# Field Definitions

        private Timer _studioProcessWatcher;
        private Semaphore _studioSemaphore;
        private int _studioProcessID = -1;
        private bool _isShuntDown = false;

        [SuppressMessage ("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private object _lock = new object();
        private string[] SubProcessName = {  "BGRnd", "RM", "UMI" };

        private int _waitingTime = 5 * 1000;

        uint debugUser = 313u;
        uint debugLevel = 1u;

#       endregion

        protected override void OnStartup( StartupEventArgs e )
        {
            _studioProcessID = -1;
            string[] parameters = Environment.GetCommandLineArgs ();
            // The pid is only taken from the form "-pid <n>" with n greater than 0. Anything else
            // leaves -1, and then nothing is watched.
            if( parameters.Length > 2 && parameters[1] == "-pid" )
            {
                int pid;
                if( Int32.TryParse( parameters[2], out pid ) && pid > 0)
                    _studioProcessID = pid;
            }

            ResDebug.wPrintf( debugUser, debugLevel, "Elreno Studio Watcher Startup: Elreno Studio ProcessID = " + _studioProcessID.ToString() + "\n" );
            if (_studioProcessID != -1)
            {
                //. Create a thread to create a semaphore for the new Studio process
                Thread thread = new Thread(new ThreadStart(MonitorSemaphore));
                thread.IsBackground = true;
                thread.Start ();

                //. Create a thread timer to periodically check Studio process
                _studioProcessWatcher = new Timer (StudioProcessWatcher , null , 500, 500);
            }

            base.OnStartup (e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _studioProcessWatcher = null;
            base.OnExit (e);
        }

        #region Monitor Studio Process

        private bool ProcessRuning( Int32 processID )
        {
            try
            {
                Process process = Process.GetProcessById( processID );
                if( process != null && !process.HasExited )
                    return true;
            }
            catch (Exception)
            {}
            return false;
        }

        private void KillProcessRunning( Int32 processID )
        {
            try
            {
                Process process = Process.GetProcessById (processID);
                if (process != null && !process.HasExited)
                    process.Kill ();
            }
            catch (Exception)
            {}
        }   

        private void MonitorSemaphore()
        {
            // The name is built from the Studio pid, so it must match the name the Studio process
            // created. If the semaphore is absent, OpenExisting throws and the shutdown starts at
            // once.
            string name = "GlobalStudioInstance" +  _studioProcessID.ToString();
            try
            {
                _studioSemaphore = Semaphore.OpenExisting(name);
                if( _studioSemaphore != null)
                    _studioSemaphore.WaitOne();    // This is a blocking function; it wait until the monitored process released the semaphore
                                                   // The monitored process is always Elreno Studio
            }
            catch(Exception)
            { }
            finally
            {
                StudioProcessShutdown();
            }
        }

        private void StudioProcessWatcher( Object sender )
        {
            if( _studioProcessID != -1 && ProcessRuning (_studioProcessID))
                return;

            StudioProcessShutdown();
        }

        private void CurrentShutdown()
        {
            // Shutdown has to run on the UI thread, so it is queued there from this background
            // thread.
            App.Current.Dispatcher.BeginInvoke( new Action( () =>
            {
                App.Current.Shutdown();
            } 
            ));
        }

        private void StudioProcessShutdownThread()
        {
            // The timer and the semaphore thread can both ask for a shutdown. This double-checked
            // flag makes sure only the first request does the work.
            if( _isShuntDown) // Shutdown has already been initiated by another thread
                return;

            lock (_lock)
            {
                if( _isShuntDown) // Check again within the Lock to ensure it is not initiated by multiple threads
                    return;

                _isShuntDown = true; // Shutdown the Process Watchers and initiated the Shutdown of Studio Process Watcher application
            }

            // Releasing wakes any other waiter on the same named semaphore, including this
            // watcher's own blocked WaitOne if the timer path started the shutdown.
            if (_studioSemaphore != null)
                _studioSemaphore.Release (); // Signal all other processes referencing the semaphore for Studio Process already shutdown

            if (_studioProcessWatcher != null)
                _studioProcessWatcher.Dispose(); // Shutdown the timer as the process Shutdown

            // If Studio is still alive, it gets 5 seconds to close on its own and is then killed.
            // A further 5 seconds passes before its children are killed, so Studio does not start
            // new ones meanwhile.
            if (ProcessRuning (_studioProcessID))
            {
                Thread.Sleep (_waitingTime); // Give Studio process some time to close its sub processes on its own
                KillProcessRunning (_studioProcessID); // Force kill Studio when time expire

                Thread.Sleep( _waitingTime); // Give Studio enough time to close down before killing its sub processes
            }

            for (int i = 0; i < 3; i++)
            {
                int count = 0;
                // Each sub process name is tried up to 12 times, 500 ms apart, which is about 6
                // seconds per name. The loop moves on even when children are still left.
                while (!KillSubProcess (SubProcessName[i]) && (count++ <= 10))
                    Thread.Sleep (500);
            }

            CurrentShutdown();
        }
 
        private void StudioProcessShutdown()
        {
            Thread thread = new Thread( StudioProcessShutdownThread );
            thread.IsBackground = true;
            thread.Start( );
        }

        private bool KillSubProcess (string processName)
        {
            int processCount = 0;
            try
            {
                Process[] processCollection = Process.GetProcessesByName (processName);
                for (int i = 0; i < processCollection.Length; i++)
                {
                    // Instance names for processes that share a name are the name, then name#1,
                    // name#2, and so on, in the order the performance counter uses. This may not
                    // match the order of GetProcessesByName, so the process id is matched
                    // separately below.
                    string processPath = (i == 0) ? processName : processName + "#" + i.ToString ();
                    PerformanceCounter PC1 = new PerformanceCounter ("Process", "ID Process", processPath);
                    PerformanceCounter PC2 = new PerformanceCounter ("Process", "Creating Process ID", processPath);

                    // "Creating Process ID" is the parent pid, so only processes started by the
                    // watched Studio process are counted. The lookup fails when the parent has
                    // already exited and its pid has been reused.
                    if (_studioProcessID == (int) PC2.NextValue ())
                    {
                        processCount++;

                        for (int j = 0; j < processCollection.Length; j++)
                        {
                            if (processCollection[j] != null && !processCollection[j].HasExited && processCollection[j].Id == (int) PC1.NextValue ())
                            {
                                processCollection[j].Kill ();
                                processCollection[j] = null;
                                processCount--;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {}

            // Returns true when no matching child is left running. A thrown exception cuts the
            // scan short, so children found before it still count as not killed and the caller
            // retries.
            return processCount == 0;
        }

        #endregion
    }
}
