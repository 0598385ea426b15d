/*
 * Declares the contract for a component that watches for and can cancel AutoPlay, plus two shell
 * COM interfaces it relies on. IAutoplayController is disposable, raises AutoplayDialogShowing,
 * reports its IsRegisteredInROT state with a change event, and is registered and unregistered
 * explicitly. Both COM interfaces are bound by GUID as IUnknown-based, with PreserveSig on each
 * method.
 */
using System;
using System.Runtime.InteropServices;

using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    public interface IAutoplayController : IDisposable
    {
        event EventHandler<AutoplayEventArgs> AutoplayDialogShowing;

        bool IsRegisteredInROT { get; }
        event EventHandler IsRegisteredInROTChanged;

        bool CancelAutoplayByDefault { get; set; }
        bool IsEnabled { get; set; }

        void RegisterAutoplayMonitor();
        void UnregisterAutoplayMonitor();
    }


    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("C1FB73D0-EC3A-4BA2-B512-8CDB9187B6D1")]
    public interface IHWEventHandler
    {
        /// <summary>
        /// PreserveSig makes each method return its HRESULT as an int instead of turning failures
        /// into exceptions.
        /// </summary>
        [PreserveSig]
        int Initialize([In] IntPtr initCmdLine);

        [PreserveSig]
        int HandleEvent([In] System.Text.StringBuilder deviceId, [In] System.Text.StringBuilder altDeviceId, 
            [In] System.Text.StringBuilder eventType);

        [PreserveSig]
        int HandleEventWithContent([In] IntPtr deviceId, [In] IntPtr altDeviceId,
            [In] IntPtr eventType, [In] IntPtr pDataObject);

    }


    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DDEFE873-6997-4e68-BE26-39B633ADBE12")]
    public interface IQueryCancelAutoPlay
    {
        /// <summary>
        /// Both strings are marshalled as wide-character pointers and the content flags as a 4-byte
        /// integer. The returned int goes back to the shell unchanged.
        /// </summary>
        [PreserveSig]
        int AllowAutoPlay(
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszPath,
            [In, MarshalAs(UnmanagedType.I4)] AutoplayContent dwContentType,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszLabel,
            [In, MarshalAs(UnmanagedType.I4)] int dwSerialNumber);
    }
}
