/*
 * Exposes an update service with two events and a background start-up thread. Each new instance
 * records itself in a static field. Start stores a new background thread statically, and that
 * thread raises the init-finish event once unless ShutDown ran first. The file and map handles
 * begin null, and the update event is only subscribed to, never raised, here.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System;
using System.Threading;

internal partial class UpdateManager : IUpdateManager, IPublicInterface
{
    private static UpdateManager _instance;
    private static Thread _workThread;
    private unsafe void* _hFile;
    private unsafe void* _hMap;
    private bool _isShutDown;
    private EventHandler<PSUpdateEventArgs> _updateEvent;
    private EventHandler<EventArgs> _initFinishEvent;

    public unsafe UpdateManager()
    {
        _hFile = null;
        _hMap = null;
        _instance = this;
        _isShutDown = false;
    }

    public virtual string Description => "UpdateManager";

    public virtual event EventHandler<PSUpdateEventArgs> UpdateEvent
    {
        // Subscriptions lock on the instance, the same lock WorkThread takes to read its handler.
        add
        {
            lock (this)
            {
                _updateEvent += value;
            }
        }
        remove
        {
            lock (this)
            {
                _updateEvent -= value;
            }
        }
    }

    public virtual event EventHandler<EventArgs> InitFinishEvent
    {
        add
        {
            lock (this)
            {
                _initFinishEvent += value;
            }
        }
        remove
        {
            lock (this)
            {
                _initFinishEvent -= value;
            }
        }
    }

    public virtual void Start()
    {
        _workThread = new Thread(new ThreadStart(WorkThread));
        _workThread.Name = "Update Manager Work Thread";
        _workThread.IsBackground = true;
        _workThread.Start();
    }

    public virtual void ShutDown()
    {
        _isShutDown = true;
    }

    /// <summary>
    /// No updater shares its file mapping with this program, so the thread reports the end of its
    /// start-up and no update.
    /// </summary>
    private void WorkThread()
    {
        EventHandler<EventArgs> handler;
        lock (this)
        {
            handler = _initFinishEvent;
        }
        // ShutDown only sets a flag, so it suppresses the event only if called before this check;
        // as a background thread, this one does not keep the process alive.
        if (!_isShutDown && handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
}
