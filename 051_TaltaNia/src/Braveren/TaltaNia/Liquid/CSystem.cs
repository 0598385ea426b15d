using Braveren.AppFramework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Braveren.TaltaNia.Liquid
{
    public partial class CSystem : ISystem
    {
        private static CSystem _instance = null;
        private static IntPtr _pInstance;

        private CSystem()
        {
            // _pInstance is static, so building the single instance resets any handle left from
            // before.
            _pInstance = IntPtr.Zero;
        }

        /// <summary>
        /// The get instance method
        /// </summary>
        /// <returns>the instance of the system</returns>
        public static CSystem Instance()
        {
            // The lock makes the lazy creation safe when several threads call Instance first; all
            // callers then share one object.
            lock (typeof(CSystem))
            {
                if (_instance == null)
                    _instance = new CSystem();
            }
            return _instance;
        }

        /// <summary>
        /// Start method.
        /// </summary>
        public virtual Boolean Start()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
            {
                DebugLog.LogFunc(341u, 4u, "Braveren::TaltaNia::Liquid::CSystem::Start", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
            {
                DebugLog.LogFunc(341u, 3u, "Braveren::TaltaNia::Liquid::CSystem::Start", new object[0]);
            }

            // Start, Shutdown and the event accessors all lock on this object, so subscribing
            // cannot interleave with starting or shutting down.
            lock (this)
            {
                string szLang = CultureInfo.CurrentUICulture.Name;
                // The ANSI code page comes from the UI culture, not the system locale, so native
                // text handling follows the user's display language.
                int codePage = CultureInfo.CurrentUICulture.TextInfo.ANSICodePage;
                // The data store built from the UI culture name is disposed as soon as
                // initialization returns, so the native side may use it only during this call.
                using (_UMGD dataStore = new _UMGD(szLang))
                {
                    // A return of 0 from native initialization makes Start return false at once;
                    // SystemStarted is then not raised and no native instance is created.
                    if (CSystem_Initialize(dataStore, codePage, Debugger.IsAttached) == 0)
                    {
                        return false;
                    }
                }

                // Added instance construction here to support the call of event sinks, which must
                // be connected within initialization.  The _pInstance member is made available to
                // other MgdObj classes that are used for private implementation of the objects exposed
                // by this interface.
                if (SystemInstance != null)
                {
                    // The managed instance is only bound to the native one when SystemInstance is
                    // not null; if it is null, _pInstance stays IntPtr.Zero and Shutdown skips the
                    // native delete.
                    _pInstance = MCSystem_New();
                    CSystem_SetSystemInstance(_pInstance, this);
                }

                // SystemStarted is raised only after native initialization succeeded, so listeners
                // never see a failed start.
                raise_SystemStarted(this, new EventArgs());
            };
            return true;
        }

        /// <summary>
        /// Shutdown method.
        /// </summary>
        public virtual Boolean Shutdown()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
            {
                DebugLog.LogFunc(341u, 4u, "Braveren::TaltaNia::Liquid::CSystem::Shutdown", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
            {
                DebugLog.LogFunc(341u, 3u, "Braveren::TaltaNia::Liquid::CSystem::Shutdown", new object[0]);
            }

            lock (this)
            {
                // Listeners get SystemShuttingDown while the system is still intact; the
                // collection that follows runs only after all of them have returned.
                raise_SystemShuttingDown(this, new EventArgs());

                // Use of the garbage collector to ensure that COM objects created internally within
                // CVideoEngine have been released.
                System.GC.Collect();

                // SystemShuttedDown is raised between the two collections, so objects dropped by
                // its listeners are picked up by the second GC.Collect.
                raise_SystemShuttedDown(this, new EventArgs());


                // Use of the garbage collector to ensure that COM objects created internally within
                // CMediaManager have been released.
                System.GC.Collect();

                // Waiting for finalizers after the second collection lets objects released by the
                // shut-down listeners finish finalizing before the handle count is read below.
                GC.WaitForPendingFinalizers();

                // Teardown of the native instance only happens when the handle count is zero;
                // otherwise Shutdown returns false and _pInstance stays set.
                if (CCDAssetHandle_hcount() == 0)
                {
                    if (_pInstance != IntPtr.Zero)
                    {
                        // The copy lets the native calls run on a local while the field is cleared
                        // to IntPtr.Zero afterwards, so a second Shutdown does not delete it
                        // again.
                        IntPtr ptemp = _pInstance;
                        if (ptemp != IntPtr.Zero)
                        {
                            // The back link is cleared before the native object is deleted, so the
                            // native side no longer refers to this object once it is freed.
                            MCSystem_ClearSystemInstance(ptemp);
                            MCSystem_Delete(ptemp);
                        }
                        _pInstance = IntPtr.Zero;
                    };
                    return true;
                }

                return false;
            };
        }

        //
        // Event interface section:
        //

        /// <summary>
        /// Delegate method for adding an event. Takes the add/remove
        /// and use the Delegate.Combine on the invocation list.
        /// </summary>
        private EventHandler<EventArgs> _systemStartedHandlers;
        public virtual event EventHandler<EventArgs> SystemStarted
        {
            add
            {
                lock (this)
                {
                    var handlers = _systemStartedHandlers;
                    if (handlers == null)
                    {
                        _systemStartedHandlers = value;
                    }
                    else
                    {
                        _systemStartedHandlers = (EventHandler<EventArgs>)Delegate.Combine(handlers, value);
                    }
                    // A late subscriber is called at once, still under the lock, so it sees the
                    // started state even though SystemStarted was raised before it subscribed.
                    if (IsStarted())
                    {
                        // The SystemStarted event has already been raised, so raise it for this new client.
                        value(this, new EventArgs());
                    }
                }
            }

            remove
            {
                lock (this)
                {
                    var handlers = _systemStartedHandlers;
                    if (handlers != null)
                    {
                        _systemStartedHandlers = (EventHandler<EventArgs>)Delegate.Remove(handlers, value);
                    }
                }
            }
        }

        public virtual void raise_SystemStarted(object sender, EventArgs e)
        {
            // Reading the field into a local means a handler removed on another thread during the
            // call cannot make the invocation hit null.
            var handlers = _systemStartedHandlers;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        private EventHandler<EventArgs> _systemShuttingDownHandlers;
        public virtual event EventHandler<EventArgs> SystemShuttingDown
        {
            add
            {
                lock (this)
                {
                    var handlers = _systemShuttingDownHandlers;
                    if (handlers == null)
                    {
                        _systemShuttingDownHandlers = value;
                    }
                    else
                    {
                        _systemShuttingDownHandlers = (EventHandler<EventArgs>)Delegate.Combine(handlers, value);
                    }
                }
            }

            remove
            {
                lock (this)
                {
                    var handlers = _systemShuttingDownHandlers;
                    if (handlers != null)
                    {
                        _systemShuttingDownHandlers = (EventHandler<EventArgs>)Delegate.Remove(handlers, value);
                    }
                }
            }
        }

        public virtual void raise_SystemShuttingDown(object sender, EventArgs e)
        {
            var handlers = _systemShuttingDownHandlers;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        /// <summary>
        /// Delegate method for adding an event. Takes the add/remove
        /// and use the Delegate.Combine on the invocation list.
        /// </summary>
        private EventHandler<EventArgs> _systemShuttedDownHandlers;
        public virtual event EventHandler<EventArgs> SystemShuttedDown
        {
            add
            {
                lock (this)
                {
                    var handlers = _systemShuttedDownHandlers;
                    if (handlers == null)
                    {
                        _systemShuttedDownHandlers = value;
                    }
                    else
                    {
                        _systemShuttedDownHandlers = (EventHandler<EventArgs>)Delegate.Combine(handlers, value);
                    }
                }
            }

            remove
            {
                lock (this)
                {
                    var handlers = _systemShuttedDownHandlers;
                    if (handlers != null)
                    {
                        _systemShuttedDownHandlers = (EventHandler<EventArgs>)Delegate.Remove(handlers, value);
                    }
                }
            }
        }

        public virtual void raise_SystemShuttedDown(object sender, EventArgs e)
        {
            var handlers = _systemShuttedDownHandlers;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        /// <summary>
        /// Delegate method for adding an event. Takes the add/remove
        /// and use the Delegate.Combine on the invocation list.
        /// </summary>
        private EventHandler<RenderProgressEventArgs> _renderProgressHandlers;
        public virtual event EventHandler<RenderProgressEventArgs> RenderProgress
        {
            // MethodImplOptions.Synchronized locks on this instance, the same lock the other
            // accessors take explicitly.
            [method: MethodImpl(MethodImplOptions.Synchronized)]
            add { _renderProgressHandlers = (EventHandler<RenderProgressEventArgs>)Delegate.Combine(_renderProgressHandlers, value); }

            [method: MethodImpl(MethodImplOptions.Synchronized)]
            remove { _renderProgressHandlers = (EventHandler<RenderProgressEventArgs>)Delegate.Remove(_renderProgressHandlers, value); }
        }

        protected virtual void raise_RenderProgress(object sender, RenderProgressEventArgs e)
        {
            var handlers = _renderProgressHandlers;
            if (handlers != null)
            {
                handlers(sender, e);
            }
        }

        public virtual String Description
        {
            get
            {

                return "Real Engine";
            }
        }

        /// <summary>
        /// True from a successful Start until Shutdown has deleted the native instance.
        /// </summary>
        public virtual Boolean IsStarted()
        {
            return NGSystem.IsInitialized;
        }

        /// <summary>
        /// This instance once the native system has been initialized, else null.
        /// </summary>
        private CSystem SystemInstance
        {
            get { return NGSystem.IsInitialized ? this : null; }
        }

        private static int CSystem_Initialize(_UMGD dataStore, int codePage, bool debuggerAttached)
        {
            return NGSystem.Initialize(dataStore, codePage, debuggerAttached);
        }

        private static IntPtr MCSystem_New()
        {
            return NGSystem.New();
        }

        private static void CSystem_SetSystemInstance(IntPtr pInstance, CSystem system)
        {
            NGSystem.SetSystemInstance(pInstance, system);
        }

        private static void MCSystem_ClearSystemInstance(IntPtr pInstance)
        {
            NGSystem.ClearSystemInstance(pInstance);
        }

        private static void MCSystem_Delete(IntPtr pInstance)
        {
            NGSystem.Delete(pInstance);
        }

        private static int CCDAssetHandle_hcount()
        {
            return NGSystem.AssetHandleCount();
        }

        public void RenderNotifyCallback(Boolean active, int progress)
        {
            // Progress is reported on a scale of 1000, so a progress of 250 means one quarter
            // done.
            CRenderProgressEventArgs renderEvent = new CRenderProgressEventArgs(1000.0, (double)progress, active);
            raise_RenderProgress(this, renderEvent);
        }


    }
}
