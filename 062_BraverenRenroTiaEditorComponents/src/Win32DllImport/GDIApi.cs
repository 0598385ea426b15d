/*
 * Imports the GDI DeleteObject function, which frees a GDI object handle and returns false on
 * failure.
 */
using System;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.Import.Win32DllImport
{
	public static class GDIApi
    {
		[DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
