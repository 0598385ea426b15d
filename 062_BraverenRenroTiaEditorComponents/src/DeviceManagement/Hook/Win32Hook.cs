/*
 * Connects a WPF window's message loop to callbacks registered per message id. It also registers
 * that window for device-interface notifications for three fixed interface class GUIDs.
 * InitializeHwndSource attaches once using the window's HWND, so the window's handle must already
 * exist. AddHandler and RemoveHandler maintain the callback lists that hwndSourceHook walks for
 * each message. Uninstall unregisters the notifications and forgets the HwndSource, after which
 * InitializeHwndSource can attach again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using Braveren.AppFramework.InterOp;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook
{
    public sealed class Win32Hook
    {

        /// <summary>
        /// Handles returned by RegisterDeviceNotification, filled by index alongside _deviceGuids;
        /// slots that are missing or zero are tried again on the next registration.
        /// </summary>
        private List<IntPtr> _notificationHandles = new List<IntPtr>(3);
        private List<Guid> _deviceGuids = new List<Guid>()
        {
             new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED"), 
             new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b"),
             new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196")
        };

        /// <summary>
        /// Maps a message id to its callbacks; each callback gets (msg, wParam, lParam) and returns
        /// true to stop later callbacks for that message.
        /// </summary>
        Dictionary<int, List<Func<int, IntPtr, IntPtr, bool>>> _messageList = new Dictionary<int, List<Func<int, IntPtr, IntPtr, bool>>>();

        public void InitializeHwndSource(Window window)
        {
            // Attaches only once; later calls do nothing until Uninstall clears _hwndSource.
            if (_hwndSource == null)
            {
                IntPtr handle = (new WindowInteropHelper(window)).Handle;
                RegisterNotificationHandling(handle);
                _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(new HwndSourceHook(hwndSourceHook));
                }
            }
        }


        private IntPtr hwndSourceHook(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The ref handled flag is never set, so every message also reaches WPF's normal
            // processing, whatever the callbacks return.
            IntPtr retVal = new IntPtr(1);

            // if the message is one we are looking for.
            if (_messageList.Keys.Contains(msg))
            {
                List<Func<int, IntPtr, IntPtr, bool>> funcLst = _messageList[msg];
                if (funcLst != null)
                {
                    bool hasHandled = false;
                    foreach (Func<int, IntPtr, IntPtr, bool> func in funcLst)
                    {
                        // Callbacks run in registration order; once one returns true, the rest are
                        // skipped for this message.
                        if ( ! hasHandled )
                        {
                            // call our function
                            hasHandled = func(msg, wParam, lParam);
                        }
                    }
                }
            }
            return retVal;
        }

        public void Uninstall()
        {
            foreach ( IntPtr handle in _notificationHandles )
            {
                if ( handle != IntPtr.Zero )
                {
                    Win32Import.UnregisterDeviceNotification(handle);
                }
            }
            // The handles are dropped from _notificationHandles after being unregistered.
            _notificationHandles.Clear();
            // Clearing the source lets a later InitializeHwndSource call attach and register
            // again.
            _hwndSource = null;
        }

        internal void AddHandler(Int32 msg, Func<Int32, IntPtr, IntPtr, bool> handler )
        {
            if ( handler != null )
            {
                List<Func<Int32, IntPtr, IntPtr, bool>> funcLst = null;
                lock (_messageList)
                {
                    if (_messageList.Keys.Contains(msg))
                    {
                        funcLst = _messageList[msg];
                    }
                    if ( funcLst == null )
                    {
                        funcLst = new List<Func<Int32,IntPtr,IntPtr,bool>>();
                    }
                    // Duplicates are allowed, so a handler added twice is called twice unless its
                    // first call returns true.
                    funcLst.Add(handler);
                    _messageList[msg] = funcLst;
                }
            }
        }

        internal void RemoveHandler(Int32 msg, Func<Int32, IntPtr, IntPtr, bool> handler)
        {
            if (handler != null)
            {
                lock (_messageList)
                {
                    List<Func<Int32, IntPtr, IntPtr, bool>> funcLst = null;
                    if (_messageList.Keys.Contains(msg))
                    {
                        funcLst = _messageList[msg];
                    }
                    if (funcLst != null)
                    {
                        // Removes one occurrence; a list emptied this way stays in the dictionary
                        // and simply runs no callbacks.
                        funcLst.Remove(handler);
                    }
                }
            }
        }


        // This only Registers for devices removal and addition
        private void RegisterNotificationHandling(IntPtr handle)
        {
            for (int index = 0; index < _deviceGuids.Count; index++)
            {
                Guid guid = _deviceGuids[index];
                // A GUID is registered only when its slot is absent or holds zero, so repeated
                // calls don't register the same class twice.
                if (_notificationHandles.Count <= index || _notificationHandles[index] == IntPtr.Zero)
                {
                    DEV_BROADCAST_DEVICEINTERFACE devBroadCastDeviceInf = new DEV_BROADCAST_DEVICEINTERFACE();
                    int size = Marshal.SizeOf(devBroadCastDeviceInf);
                    devBroadCastDeviceInf.dbcc_size = size;
                    devBroadCastDeviceInf.dbcc_devicetype = 5; // DBT_DEVTYP_DEVICEINTERFACE
                    devBroadCastDeviceInf.dbcc_reserved = 0;
                    devBroadCastDeviceInf.dbcc_classguid = guid;
                    devBroadCastDeviceInf.dbcc_name = 0;

                    IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(size);
                    // Copies the struct into unmanaged memory because RegisterDeviceNotification
                    // takes a pointer to the filter.
                    Marshal.StructureToPtr(devBroadCastDeviceInf, devBroadcastDeviceInterfaceBuffer, true);

                    // Flags 0 asks for notifications to be delivered to a window handle; a zero
                    // result leaves the slot empty for a later attempt.
                    IntPtr notificationHandle = Win32Import.RegisterDeviceNotification(handle, devBroadcastDeviceInterfaceBuffer, 0);
                    if (notificationHandle != IntPtr.Zero)
                    {
                        if (_notificationHandles.Count > index)
                        {
                            _notificationHandles[index] = notificationHandle;
                        }
                        else
                        {
                            _notificationHandles.Add(notificationHandle);
                        }
                    }
                }
            }
        }
        public IntPtr Handle
        {
            get
            {
                // Zero before InitializeHwndSource attaches and after Uninstall.
                if (_hwndSource == null)
                    return IntPtr.Zero;

                return _hwndSource.Handle;
            }
        }

        private HwndSource _hwndSource;

    }
}
