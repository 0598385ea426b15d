namespace Braveren.CloudManager
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Diagnostics;
    using System.IO.Pipes;

    /// <summary>
    /// Class that controls and manages the pipe my reading and writing of the pipe.
    /// </summary>
    public sealed class PipeServer
    {
        #region Enumeration

        /// <summary>
        /// Enumeration of the pipe's status.
        /// </summary>
        public enum PipeStatus 
        { 
            /// <summary>
            /// This class itself only ever sets Created, WaitingForClient, ConnectedToClient,
            /// Reading, Writing, WroteData, Disconnected and Closed.
            /// </summary>
            NotSet = 0,
            Error,
            Creating,
            Created,
            WaitingForClient,
            ConnectedToClient,
            ConnectingToServer,
            ConnectedToServer,
            Reading,
            ReadData,
            Writing,
            WroteData,
            Flushing,
            FlushedData,
            Disconnecting,
            Disconnected,
            Closing,
            Closed
        }

        #endregion

        /// <summary>
        /// Pipe Server Object
        /// </summary>
        private NamedPipeServerStream _pipeServer;

        /// <summary>
        /// Thread that controls the listening.
        /// </summary>
        private Thread _pipeThread;

        /// <summary>
        /// Infinite flag.
        /// Should the pipeline listening for commands infinitely?
        /// </summary>
        private bool _listen;

        /// <summary>
        ///  readonly pipe status
        /// </summary>
        private PipeStatus _status;

        /// <summary>
        /// Index for each thread processing commands.
        /// </summary>
        private int _pipeIndex = 1;

        /// <summary>
        /// Thread index counter.
        /// As each thread is spun off,
        /// this number increments so
        /// that each thread has a
        /// unique number.
        /// Used for debugging
        /// with multiple pipes
        /// </summary>
        private static int _threadIndex = 1;

        /// <summary>
        /// The manager that counts this pipe and keeps it in its table.
        /// </summary>
        private PipeManager _manager;

        /// <summary>
        /// The handle the manager keys this pipe by, taken when the first client connects.
        /// </summary>
        private Microsoft.Win32.SafeHandles.SafePipeHandle _pipeHandle;

        /// <summary>Gets the status of the pipe.</summary>
        /// <value>The status.</value>
        public PipeStatus Status
        {
            get { return _status; }
        }

        /// <summary>Gets the safe pipe handle, as taken when the first client connected, so it
        /// still reads the same once the listener has closed the pipe.</summary>
        /// <value>The safe pipe handle.</value>
        public Microsoft.Win32.SafeHandles.SafePipeHandle SafePipeHandle
        {
            get { return _pipeHandle ?? _pipeServer.SafePipeHandle; }
        }


        /// <summary>Initializes a new instance of the <see cref="PipeServer"/> class.</summary>
        /// <param name="name">The name of the pipe.</param>
        /// <param name="maxPipes">The maximum pipes.</param>
        /// <param name="manager">The manager told when this pipe closes.</param>
        internal PipeServer(string name, int maxPipes, PipeManager manager)
        {
            // Up to maxPipes server instances may share this pipe name at once. Byte mode, since
            // message mode is Windows only; StreamString's length prefix frames each message.
            _pipeServer = 
                new NamedPipeServerStream( 
                    name, 
                    PipeDirection.InOut, 
                    maxPipes, 
                    PipeTransmissionMode.Byte );

            _pipeThread = new Thread(PipeListener);
            // A background thread does not keep the process alive once the foreground threads end.
            _pipeThread.IsBackground = true;
            // Each instance takes the next value of the static counter, which numbers its thread
            // name and trace lines.
            _pipeIndex = _threadIndex++;
            _pipeThread.Name = "ACM Pipe Thread " + _pipeIndex;
            _listen = true;
            _status = PipeStatus.Created;
            _manager = manager;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="PipeServer"/> class.
        /// </summary>
        ~PipeServer()
        {
        }

        /// <summary>
        /// Start the pipes listening and the process thread.
        /// </summary>
        public void Start()
        {
            Trace.WriteLine(
                string.Format("Pipe ({0}) started", _pipeIndex.ToString()), "PipeServer");
            _status = PipeStatus.WaitingForClient;
            // This blocks the caller until the first client connects, and only then starts the
            // listener thread, so the loop always begins on a connected pipe.
            _pipeServer.WaitForConnection();
            _pipeHandle = _pipeServer.SafePipeHandle;
            _status = PipeStatus.ConnectedToClient;
            _pipeThread.Start();
        }

        /// <summary>Gets or sets a value indicating whether [listen].</summary>
        /// <value><c>true</c> if [listen]; otherwise, <c>false</c>.</value>
        public bool Listen 
        {
            get { return _listen; }
            set { _listen = value; }
        }

        #region Misc Methods

        /// <summary>
        /// Thread function that does the listening.
        /// </summary>
        private void PipeListener()
        {
            try
            {
                Trace.WriteLine(
                    string.Format( "Pipe thread ({0}) started", 
                            _pipeIndex.ToString()), 
                        "PipeServer");

                // Every pass expects a connected client: the first comes from Start, the later
                // ones from the wait at the bottom.
                while (_listen)
                {
                    StreamString ss = new StreamString(_pipeServer);

                    _status = PipeStatus.Reading;
                    // A client that closes before sending the full length prefix yields an empty
                    // string, which is still passed to the command processor.
                    string receivedPacket = ss.ReadString();

                    _status = PipeStatus.Writing;
                    ss.WriteString(CommandHandler.ProcessCommand(receivedPacket));

                    _status = PipeStatus.WroteData;
                    ss = null;

                    // The server end has to be disconnected before it can wait for a new client.
                    _pipeServer.Disconnect();
                    _status = PipeStatus.Disconnected;

                    // Checked again so that a stop requested during this exchange does not wait
                    // for another client; a stop requested during the wait only takes effect after
                    // a client connects, and that client is closed unserved.
                    if (_listen)
                    {
                        _status = PipeStatus.WaitingForClient;
                        _pipeServer.WaitForConnection();
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Expected exeption when pipe thread stops
            }
            catch (ThreadStateException)
            {
                // Expected exeption when pipe thread stops
            }
            catch (IOException ex)
            {
                Trace.WriteLine("Error (IOException): " + ex.Message, "PipeListenerThread");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error (Exception): " + ex.Message, "PipeListenerThread");
            }
            finally
            {
                // Every exit path ends here, errors included, and the pipe is closed, so this
                // instance cannot be started again; the manager is then told, so it drops this
                // pipe and starts another in its place.
                _listen = false;
                _status = PipeStatus.Closed;
                Trace.WriteLine("Close pipe on " + _pipeThread.Name);
                _pipeServer.Close();
                _manager.RemoveServerChannel(_pipeHandle);
            }
        }

        #endregion
    }
}
