/*
 * Declares a COM interface based on IUnknown with four drag-and-drop methods: enter, over, leave
 * and drop. PreserveSig makes each call return its HRESULT as an int instead of throwing.
 */
namespace Braveren.RenroTia.Api
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;


    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000122-0000-0000-C000-000000000046")]
    public interface IWin32DropTarget
    {
        /// <summary>
        /// Under ComImport, the declaration order is the vtable order, so these four methods must
        /// stay in this sequence.
        /// </summary>
        [PreserveSig]
        int Win32DragEnter(DataObject pDataObj, int grfKeyState, long pt, out int pdwEffect);

        [PreserveSig]
        int Win32DragOver(int grfKeyState, long pt, out int pdwEffect);

        [PreserveSig]
        int Win32DragLeave();

        [PreserveSig]
        int Win32Drop(DataObject pDataObj, int grfKeyState, long pt, out int pdwEffect);
    } ;
}
