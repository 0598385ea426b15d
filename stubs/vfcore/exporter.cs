// Stand-in for the native exporter library's namespace `exporter`: its interfaces, handled by pointer (empty but the login), and
// the module-manager, upload sign-in and smart-host functions of the C++/CLI glue. The export modules are the ones
// described in ExportModules/*.xml (ExportModule); a module manager state's export is an ExportJob's. No smart
// plug-in is loaded: what needs one fails.
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public static unsafe class exporter
{
	public enum HostType
	{
		Application,
		CommandLine,
	}

	public struct IDeviceAccess { }
	public struct IDeviceManagerCtrl { }
	// The login an upload module hands on: its module manager state's job, by GCHandle.
	public struct IDoLogin
	{
		public IntPtr Job;
	}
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
		CModuleManagerState* state = (CModuleManagerState*)Marshal.AllocHGlobal(sizeof(CModuleManagerState));
		state->Login = (IDoLogin*)Marshal.AllocHGlobal(sizeof(IDoLogin));
		state->Job = GCHandle.ToIntPtr(GCHandle.Alloc(new ExportJob((IntPtr)state->Login)));
		state->Login->Job = state->Job;
		return state;
	}

	private static ExportJob Job(IntPtr job)
	{
		return (ExportJob)GCHandle.FromIntPtr(job).Target;
	}

	// The state keeps what it is given for the export; each returns S_OK.
	public static int CModuleManagerState_SetSequenceInfo(CModuleManagerState* state, object host)
	{
		Job(state->Job).Host = host;
		return 0;
	}

	// E_FAIL for an operator that no installed module has.
	public static int CModuleManagerState_SetModuleDefinition(CModuleManagerState* state, IModuleDefinition* definition)
	{
		Job(state->Job).Module = ExportModule.Find(*(Guid*)definition);
		return Job(state->Job).Module != null ? 0 : unchecked((int)0x80004005);
	}

	public static int CModuleManagerState_SetParameterSet(CModuleManagerState* state, object parameterSet)
	{
		Job(state->Job).ParameterSet = parameterSet as IOperatorProperty;
		return 0;
	}

	// The parameter set becomes the module's: E_FAIL without a module or a parameter set.
	public static int CModuleManagerState_ActiveParameterSet(CModuleManagerState* state)
	{
		ExportJob job = Job(state->Job);
		return job.Module != null && job.ParameterSet != null ? 0 : unchecked((int)0x80004005);
	}

	public static int CModuleManagerState_SetMarkInOut(CModuleManagerState* state, object markIn, object markOut)
	{
		Job(state->Job).MarkIn = (MTime)markIn;
		Job(state->Job).MarkOut = (MTime)markOut;
		return 0;
	}

	public static int CModuleManagerState_UpdateExportFormat(CModuleManagerState* state) { return 0; }

	public static void CModuleManagerState_delete(CModuleManagerState* state)
	{
		GCHandle.FromIntPtr(state->Job).Free();
		Marshal.FreeHGlobal((IntPtr)state->Login);
		Marshal.FreeHGlobal((IntPtr)state);
	}

	// Runs the export the state was set up with (see ExportJob): S_OK, E_ABORT when cancelled, E_FAIL when it cannot run.
	public static int CModuleManagerState_Export(CModuleManagerState* state)
	{
		return Job(state->Job).Export();
	}

	// The UI descriptions (XML) of the installed export modules.
	public static string[] ModuleManager_GetModuleDescriptions(IFeatureManager* featureManager)
	{
		string[] descriptions = new string[ExportModule.Installed.Count];
		for (int i = 0; i < descriptions.Length; i++)
			descriptions[i] = ExportModule.Installed[i].Description;
		return descriptions;
	}

	// A module definition is its transformer's operator.
	public static IModuleDefinition* ModuleDefinition_new(Guid transformer)
	{
		IModuleDefinition* definition = (IModuleDefinition*)Marshal.AllocHGlobal(sizeof(Guid));
		*(Guid*)definition = transformer;
		return definition;
	}

	public static void ModuleDefinition_delete(IModuleDefinition* definition)
	{
		Marshal.FreeHGlobal((IntPtr)definition);
	}

	// The upload module's own sign-in (UploadLoginResult): a user name and a password are asked for, the site is not reached.
	public static int IDoLogin_DoLogin(IDoLogin* login, string url, string username, string password)
	{
		if (string.IsNullOrEmpty(username))
			return (int)UploadLoginResult.Login_BAD_ID;
		return string.IsNullOrEmpty(password) ? (int)UploadLoginResult.Login_BAD_PWD : (int)UploadLoginResult.Login_OK;
	}

	// The upload's progress, passed on to the export that waits for it.
	public static void IDoLogin_UpdateProgress(IDoLogin* login, int state, int progress, string watchURL)
	{
		Job(login->Job).UploadProgress(state, progress, watchURL);
	}

	// The smart-movie host runs native plug-ins; none can be loaded here, so each step fails.
	public static bool SmartHostHolder_LoadPlugin(SmartHostHolder* holder, string pluginPath) { return false; }
	public static bool SmartHostHolder_InitTransformation(SmartHostHolder* holder, uint documentId, string parameters, string fileName) { return false; }
	public static bool SmartHostHolder_DoTransformation(SmartHostHolder* holder) { return false; }
	public static void SmartHostHolder_Close(SmartHostHolder* holder) { }
}
