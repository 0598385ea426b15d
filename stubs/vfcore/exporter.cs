// Stand-in for the native exporter library's namespace `exporter`: its interfaces, handled by pointer (empty), and
// the module-manager, upload sign-in and smart-host functions of the C++/CLI glue. No export module or smart plug-in is
// loaded: the state calls succeed without doing anything, and what needs a module (an export, a sign-in, a plug-in) fails.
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

	public static void CModuleManagerState_delete(CModuleManagerState* state)
	{
		Marshal.FreeHGlobal((IntPtr)state);
	}

	// The export itself needs a loaded module: with none, it fails (E_FAIL).
	public static int CModuleManagerState_Export(CModuleManagerState* state) { return unchecked((int)0x80004005); }

	// The UI descriptions (XML) of the installed export modules: none is installed.
	public static string[] ModuleManager_GetModuleDescriptions(IFeatureManager* featureManager)
	{
		return new string[0];
	}

	public static IModuleDefinition* ModuleDefinition_new(Guid transformer)
	{
		return (IModuleDefinition*)Marshal.AllocHGlobal(sizeof(Guid));
	}

	public static void ModuleDefinition_delete(IModuleDefinition* definition)
	{
		Marshal.FreeHGlobal((IntPtr)definition);
	}

	// The upload module's sign-in: no upload module is loaded, so the server is not reached.
	public static int IDoLogin_DoLogin(IDoLogin* login, string url, string username, string password) { return 6; }
	public static void IDoLogin_UpdateProgress(IDoLogin* login, int state, int progress, string watchURL) { }

	// The smart-movie host runs native plug-ins; none can be loaded here, so each step fails.
	public static bool SmartHostHolder_LoadPlugin(SmartHostHolder* holder, string pluginPath) { return false; }
	public static bool SmartHostHolder_InitTransformation(SmartHostHolder* holder, uint documentId, string parameters, string fileName) { return false; }
	public static bool SmartHostHolder_DoTransformation(SmartHostHolder* holder) { return false; }
	public static void SmartHostHolder_Close(SmartHostHolder* holder) { }
}
