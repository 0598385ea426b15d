// Stand-in for the C++/CLI glue's CModuleManagerState, the native export module state, handled by pointer: it keeps
// its managed side (an ExportJob, by GCHandle) and the login that an upload module hands on with QueryLogin.
using System;

public unsafe struct CModuleManagerState
{
	public IntPtr Job;
	public exporter.IDoLogin* Login;
}
