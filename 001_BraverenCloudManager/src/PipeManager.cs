using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Xml.Schema;
using System.Diagnostics;
using System.Threading;

namespace Braveren.CloudManager
{
    /// <summary>
    /// Handles creation and deletion of named pipes.
    /// </summary>
    public sealed class PipeManager
    {
        #region Private members
        /// <summary>
        /// Live pipe-server count, changed with Interlocked from Start and from
        /// RemoveServerChannel.
        /// </summary>
        private int _numChannels;
        private int _numPipes = 5;
        private bool _listen = true;
        private Thread _mainThread;
        private Hashtable _pipes = new Hashtable();
        private string _pipeName = "GardaToPipe";
        private ManualResetEvent _mre;
        #endregion

        #region Public members
        public Hashtable Pipes;
        #endregion

        #region Public properties
        public bool Listen 
        { 
            get { return _listen; }
            set { _listen = value; }
        }
        #endregion Public proeprties

        #region Public methods
        /// <summary>
        /// Initializer for the pipe manager.
        /// </summary>
        public void Initialize()
        {
            //Build a hashtable of pipes that we will use to communicate back and forth
            Pipes = Hashtable.Synchronized(_pipes);

            //Initialize the manual wait event
            _mre = new ManualResetEvent(false);

            //Create the main thread and start it
            _mainThread = new Thread(new ThreadStart(Start));
            _mainThread.IsBackground = true;
            _mainThread.Name = "Main Cloud Manager Pipe Thread";
            _mainThread.Start();
        }

        /// <summary>
        /// Starts the pipe manager.
        /// </summary>
        private void Start()
        {
            try
            {
                //Loop while listening
                while (_listen == true)
                {
                    //Check to see if we should add another thread to handle another connection
                    if (_numChannels < _numPipes)
                    {
                        //Create the pipe server and start it up	
                        PipeServer server = new PipeServer(_pipeName,_numPipes, this);

                        try
                        {
                            //Increment the current number of channels
                            Interlocked.Increment(ref _numChannels);

                            server.Start();								//Start the pipe listener
                            // Servers are keyed by their pipe handle, which is what
                            // RemoveServerChannel receives to drop them.
                            Pipes.Add(server.SafePipeHandle, server);	//Add to hash table

                            Trace.WriteLine("Add pipe");
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(string.Format("Exception while starting communication pipe: {0}", ex.Message), "PipeManager.Start");
                            RemoveServerChannel( server.SafePipeHandle);
                        }
                    }
                    else
                    {
                        _mre.Reset();
                        // When all slots are taken the loop waits up to a second or until WakeUp,
                        // such as after a channel closes.
                        _mre.WaitOne(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception while creating communication pipe: {0}", ex.Message), "PipeManager.Start");
            }
        }

        /// <summary>
        /// Stops the pipe manager.
        /// </summary>
        public bool Stop()
        {
            _listen = false;
            _mre.Set();
            
            try
            {
                //Grab an array of pipe handles from the list
                object[] handles = new object[Pipes.Keys.Count];
                Pipes.Keys.CopyTo(handles, 0);

                //Call all of the pipes to turn off listening
                foreach (object obj in handles)
                {
                    ((PipeServer)Pipes[obj]).Listen = false;
                }

                // Each client connect releases one listener blocked waiting for a connection;
                // three attempts per channel allow extra tries for listeners still starting. Each
                // failed attempt costs up to 300 ms.
                int cnt = _numChannels * 3;
                for (int i = 0; i < cnt; i++)
                {
                    StopServerPipe();
                }

                Pipes.Clear();

                _mre.Close();
                _mre = null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception while stopping pipe manager: {0}", ex.Message), "PipeManager.Stop");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wakes up the pipe manager.
        /// </summary>
        public void WakeUp()
        {
            if (_mre != null)
            {
                _mre.Set();
            }
        }

        /// <summary>
        /// The event that occurs when a pipe is closed and we need to fill in
        /// a new thread.
        /// </summary>
        /// <param name="param">
        /// The handle to the pipe.
        /// </param>
        public void RemoveServerChannel(object param)
        {
            //Cast the handle to the right type and then remove from the hashtable
            Microsoft.Win32.SafeHandles.SafePipeHandle handle = (Microsoft.Win32.SafeHandles.SafePipeHandle)param;

            //Decrease the number of open pipes
            Interlocked.Decrement(ref _numChannels);

            //Remove that pipe!
            Pipes.Remove(handle);

            // Wakes the Start loop so a freed slot is refilled at once instead of after the
            // one-second wait.
            WakeUp();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Stops the server pipes.
        /// </summary>
        private void StopServerPipe()
        {
            //Create a client to the pipe
            NamedPipeClientStream client = new NamedPipeClientStream(_pipeName);
            try
            {
                //Attempt to connect to the client
                client.Connect(300);
            }
            catch (TimeoutException)
            {
                // just ignore; This could happen because there are now the same number of channels as pipes
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception while stopping communication pipe: {0}", ex.Message), "PipeManager.Stop");
            }
            finally
            {
                //Close the connection
                client.Close();
            }
        }
        #endregion Private methods
    }
}
