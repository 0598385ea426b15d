// Stand-in for the native exporter library's namespace `exporter`: its interfaces, handled by pointer (empty), and
// the module-manager and smart-host functions of the C++/CLI glue. No export module is loaded, so each call succeeds
// without doing anything.
using System;
using System.Runtime.InteropServices;

public static unsafe class exporter
{
	public enum HostType
	{
		Application,
		CommandLine,
	}

	public struct IDeviceAccess { }
	public struct IDeviceManagerCtrl { }
	public struct IDoLogin { }
	public struct IExportGrabber { }
	public struct IFeatureManager { }
	public struct IModuleDefinition { }
	public struct INotifySink { }
	public struct IParameterSet { }
	public struct IProcessStatus { }

	public struct IParameter
	{
		public struct SequenceInfo { }
	}

	public struct IQueryFilename
	{
		public struct tagQueryLoginInfo { }
	}

	public static SmartHostHolder* SmartHostHolder_new()
	{
		return (SmartHostHolder*)Marshal.AllocHGlobal(sizeof(SmartHostHolder));
	}

	public static void SmartHostHolder_dtor(SmartHostHolder* holder)
	{
	}

	public static void SmartHostHolder_delete(SmartHostHolder* holder)
	{
		Marshal.FreeHGlobal((IntPtr)holder);
	}

	public static CModuleManagerState* CModuleManagerState_new()
	{
		return (CModuleManagerState*)Marshal.AllocHGlobal(sizeof(CModuleManagerState));
	}

	// The state keeps what it is given; with no module loaded nothing reads it back. Each returns S_OK.
	public static int CModuleManagerState_SetSequenceInfo(CModuleManagerState* state, object host) { return 0; }
	public static int CModuleManagerState_SetModuleDefinition(CModuleManagerState* state, IModuleDefinition* definition) { return 0; }
	public static int CModuleManagerState_SetParameterSet(CModuleManagerState* state, object parameterSet) { return 0; }
	public static int CModuleManagerState_ActiveParameterSet(CModuleManagerState* state) { return 0; }
	public static int CModuleManagerState_SetMarkInOut(CModuleManagerState* state, object markIn, object markOut) { return 0; }
	public static int CModuleManagerState_UpdateExportFormat(CModuleManagerState* state) { return 0; }
}
