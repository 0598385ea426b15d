/*
 * Turns allocator notifications into .NET events: OnNewAllocatorFrame raises
 * FrameAllocatorChanged, and OnNewAllocatorSurface wraps the given surface pointer in
 * NewAllocatorSurfaceEventArgs and raises SurfaceAllocatorChanged. CaptureControl passes the
 * NotificationWpr pointer to its native register and unregister calls, so the same object should
 * be used for both. Both events keep their handlers in private delegate fields behind synchronized
 * accessors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CyriRel
{
    public unsafe class Vmr9AllocatorNotification : IDisposable
    {
        private NewAllocatorFrameDelegate _newAllocatorFrameDelegate;
        private NewAllocatorSurfaceDelegate _newAllocatorSurfaceDelegate;
        private Vmr9AllocatorNotificationWrp* _notificationWpr;
        private NewSurfaceAllocatorEventHandler _surfaceAllocatorChanged;
        private EventHandler _frameAllocatorChanged;

        private void OnDisposing()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.OnDisposing();
            }
        }

        /// <summary>
        /// Returns the stored native pointer as is, and CaptureControl casts it to
        /// IVmr9AllocatorNotification* before handing it to the native side.
        /// </summary>
        public Vmr9AllocatorNotificationWrp* NotificationWpr
        {
            get
            {
                Vmr9AllocatorNotificationWrp* notificationWpr = this._notificationWpr;
                return notificationWpr;
            }
        }

        public delegate void NewSurfaceAllocatorEventHandler(object obj, NewAllocatorSurfaceEventArgs e);

        public event NewSurfaceAllocatorEventHandler SurfaceAllocatorChanged
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a handler while the combined delegate is rebuilt.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._surfaceAllocatorChanged = (NewSurfaceAllocatorEventHandler)Delegate.Combine(this._surfaceAllocatorChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._surfaceAllocatorChanged = (NewSurfaceAllocatorEventHandler)Delegate.Remove(this._surfaceAllocatorChanged, value);
            }
        }

        [SpecialName]
        protected void raise_SurfaceAllocatorChanged(object sender, NewAllocatorSurfaceEventArgs e)
        {
            NewSurfaceAllocatorEventHandler surfaceAllocatorChanged = null;
            // Copying the field into a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null invocation.
            surfaceAllocatorChanged = this._surfaceAllocatorChanged;
            if (surfaceAllocatorChanged != null)
            {
                surfaceAllocatorChanged(sender, e);
            }
        }

        public event EventHandler FrameAllocatorChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._frameAllocatorChanged = (EventHandler)Delegate.Combine(this._frameAllocatorChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._frameAllocatorChanged = (EventHandler)Delegate.Remove(this._frameAllocatorChanged, value);
            }
        }

        [SpecialName]
        protected void raise_FrameAllocatorChanged(object sender, EventArgs e)
        {
            EventHandler frameAllocatorChanged = null;
            frameAllocatorChanged = this._frameAllocatorChanged;
            if (frameAllocatorChanged != null)
            {
                frameAllocatorChanged(sender, e);
            }
        }

        /// <summary>
        /// Returns 0 once the handlers have run, and an exception from a handler propagates out
        /// instead.
        /// </summary>
        public int OnNewAllocatorFrame()
        {
            this.raise_FrameAllocatorChanged(this, new EventArgs());
            return 0;
        }

        /// <summary>
        /// pSurface is passed through unchanged, and with no subscribers it is dropped while 0 is
        /// still returned.
        /// </summary>
        public int OnNewAllocatorSurface(IntPtr pSurface)
        {
            this.raise_SurfaceAllocatorChanged(this, new NewAllocatorSurfaceEventArgs(pSurface));
            return 0;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
