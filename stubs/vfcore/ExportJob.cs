// Stand-in for the export modules' work behind a CModuleManagerState: what the state was set up with (the host of
// the sequence, the module, the parameter set, mark in/out) and the export itself. Nothing is encoded: the written
// file holds the export's record, an XML document
//   <Export Module=".." Operator=".." Document=".." MarkIn=".." MarkOut=".."><Property>..</Property><Upload .. /></Export>
// with the parameter set the export ran with and, for an upload, the template, 3D format and title the sign-in chose.
// The export reports its progress to the host (the transform service, through its ITransformerEnumeratorHost), asks it
// for the file or folder, and stops when an update comes back with CancelTransform. A device folder's export then
// writes that folder onto the export device (CDeviceWriterWrp's disc folder); for the MyDVD target a device module's
// export writes the file the export asks for (a disc project for the disc program) and nothing onto the device. A
// disc's burn (303 = 1) writes the file, named after the disc (301), in a work folder of its own and that folder onto
// the export device under the disc name; a disc image (303 = 0) is the file the export asks for. An upload's raises
// QueryLogin before (StartUpload false) and after the file is written (StartUpload true) and waits for the upload's
// end, which the upload reports through the login it was handed (IDoLogin_UpdateProgress).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Braveren.TaltaNia;

public unsafe class ExportJob
{
	private const int S_OK = 0;
	private const int E_ABORT = unchecked((int)0x80004004);
	private const int E_FAIL = unchecked((int)0x80004005);

	// Parameters of the modules' parameter sets (ExportModules/*.xml).
	private const int FileNameId = 500;
	private const int FormatId = 2;
	private const int TemplateId = 3;
	private const int Template3DId = 4;
	private const int StereoscopicId = 12;
	private const int DiscNameId = 301;
	private const int BurnId = 303;

	private const uint Steps = 10;
	private const int StepTime = 50;

	// The upload's states, as the export view passes them on: finished, uploading (with the watch address), sent.
	private const int UploadFinished = 0;
	private const int Uploading = 1;

	private readonly IntPtr _login;
	private readonly AutoResetEvent _uploadChanged = new AutoResetEvent(false);
	private bool _awaitingUpload;
	private bool _uploadFinished;
	private bool _uploadCancelled;

	public ExportJob(IntPtr login)
	{
		_login = login;
		MarkIn = MTime.Unassigned;
		MarkOut = MTime.Unassigned;
	}

	public object Host { get; set; }
	public ExportModule Module { get; set; }
	public IOperatorProperty ParameterSet { get; set; }
	public MTime MarkIn { get; set; }
	public MTime MarkOut { get; set; }

	/// <summary>Runs the export: S_OK when done, E_ABORT when cancelled, E_FAIL when it cannot run.</summary>
	public int Export()
	{
		if (Host == null || Module == null || ParameterSet == null)
			return E_FAIL;
		string name = Module.Category == OperatorCategory.Disc ? Text(DiscNameId, "Disc") : Text(FileNameId, "Movie");
		string extension = "." + Text(FormatId, "mp4");
		QueryLoginEventArgs signIn = null;
		if (Module.Category == OperatorCategory.Web)
		{
			signIn = QueryLogin(null, null);
			if (signIn.UserCancelled)
				return Cancelled();
			// Nobody signed in: there is no site to upload to.
			if (string.IsNullOrEmpty(signIn.VideoFormat))
				return E_FAIL;
			if (!string.IsNullOrEmpty(signIn.VideoTitle))
				name = signIn.VideoTitle;
		}
		string folder = null;
		string workFolder = null;
		string path;
		if (Module.Category == OperatorCategory.Device && !ExporterDefines.MyDvdTargetGuid.Equals(HostProperty("TargetType")))
		{
			QueryFolderEventArgs query = new QueryFolderEventArgs(true);
			Notify("OnQueryFolder", query);
			folder = query.Folder;
			if (string.IsNullOrEmpty(folder))
				return Cancelled();
			Directory.CreateDirectory(folder);
			// The file takes the name of the folder the export gave (the export's name), not the module's default.
			folder = folder.TrimEnd('\\', '/');
			name = folder.Substring(folder.LastIndexOfAny(new[] { '\\', '/' }) + 1);
			path = Path.Combine(folder, name + extension);
		}
		else if (Module.Category == OperatorCategory.Disc && Number(BurnId) != 0)
		{
			// The burn's file is made in a work folder of its own, which goes once it is on the disc.
			workFolder = folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Disc" + Guid.NewGuid().ToString("N"))).FullName;
			path = Path.Combine(folder, name + extension);
		}
		else
		{
			QueryPathnameEventArgs query = new QueryPathnameEventArgs(extension, name, true);
			Notify("OnQueryPathname", query);
			path = query.PathName;
			if (string.IsNullOrEmpty(path))
				return Cancelled();
		}
		try
		{
			if (!Render(path, signIn))
				return Cancelled();
			if (folder != null)
				return WriteToDevice(folder, name);
			if (signIn != null)
				return Upload(path, signIn);
			return S_OK;
		}
		finally
		{
			if (workFolder != null)
				Directory.Delete(workFolder, true);
		}
	}

	/// <summary>The upload's progress, from the login handed on with QueryLogin; reported while the export waits for it.</summary>
	public void UploadProgress(int state, int progress, string watchURL)
	{
		if (!_awaitingUpload)
			return;
		UpdateEventArgs update = new UpdateEventArgs(state == UploadFinished ? UpdateEventArgs.UpdateEventArgsStage.UploadCompleted : UpdateEventArgs.UpdateEventArgsStage.Exporting,
			Module.Name, (uint)(Math.Max(0, Math.Min(100, progress)) * 10), uint.MaxValue, uint.MaxValue, uint.MaxValue, null);
		Notify("OnUpdate", update);
		if (state == Uploading && !string.IsNullOrEmpty(watchURL))
			Notify("OnUpdate", new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.LinkToUploadVideo, watchURL, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, null));
		_uploadCancelled |= update.CancelTransform;
		_uploadFinished |= state == UploadFinished;
		_uploadChanged.Set();
	}

	/// <summary>One of the host's notifications or queries (ITransformerEnumeratorHost), by name.</summary>
	public void Notify(string callback, object args)
	{
		Host.GetType().GetInterface("ITransformerEnumeratorHost").GetMethod(callback).Invoke(Host, new[] { args });
	}

	private object HostProperty(string name)
	{
		return Host.GetType().GetInterface("ITransformerEnumeratorHost").GetProperty(name).GetValue(Host, null);
	}

	// The export's steps, each an update the host may cancel; then the record is written.
	private bool Render(string path, QueryLoginEventArgs signIn)
	{
		for (uint step = 1; step <= Steps; step++)
		{
			Thread.Sleep(StepTime);
			UpdateEventArgs update = new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.Exporting, Path.GetFileName(path), step * 1000 / Steps, step, Steps, uint.MaxValue, null);
			Notify("OnUpdate", update);
			if (update.CancelTransform)
				return false;
		}
		XmlDocument record = new XmlDocument();
		XmlElement export = record.CreateElement("Export");
		export.SetAttribute("Module", Module.Name);
		export.SetAttribute("Operator", Module.Operator.ToString());
		export.SetAttribute("Document", Convert.ToString(HostProperty("DocumentId")));
		export.SetAttribute("MarkIn", MarkIn.ToString());
		export.SetAttribute("MarkOut", MarkOut.ToString());
		export.AppendChild(record.ImportNode(ParameterSet.XML.DocumentElement, true));
		if (signIn != null)
		{
			XmlElement upload = record.CreateElement("Upload");
			upload.SetAttribute("Title", signIn.VideoTitle);
			upload.SetAttribute("VideoFormat", signIn.VideoFormat);
			if (signIn.Is3DFormat)
				upload.SetAttribute("Video3DFormat", signIn.Video3DFormat);
			export.AppendChild(upload);
		}
		record.AppendChild(export);
		record.Save(path);
		return true;
	}

	// The folder's contents go onto the export device; its progress is the export's, and a cancel stops the write.
	private int WriteToDevice(string folder, string discName)
	{
		ExportDeviceProgress progress = new ExportDeviceProgress(this);
		CDeviceWriterWrp* writer = CDeviceWriterWrp.Create(0, 0);
		IntPtr location = Marshal.StringToBSTR(folder);
		IntPtr name = Marshal.StringToBSTR(discName);
		int result = writer->WriteFolder((ushort*)location, (ushort*)name, false, progress);
		Marshal.FreeBSTR(location);
		Marshal.FreeBSTR(name);
		if (result >= 0)
			progress.Ended.WaitOne();
		writer->end();
		Marshal.FreeHGlobal((IntPtr)writer);
		if (result < 0)
			return result;
		if (progress.Cancelled)
			return Cancelled();
		return progress.Succeed ? S_OK : E_FAIL;
	}

	// The written file is handed on for the upload; the export ends with the upload (or its cancel).
	private int Upload(string path, QueryLoginEventArgs signIn)
	{
		_uploadFinished = false;
		_uploadCancelled = false;
		_awaitingUpload = true;
		try
		{
			QueryLoginEventArgs upload = QueryLogin(signIn, path);
			if (upload.UserCancelled)
				return Cancelled();
			while (!_uploadFinished && !_uploadCancelled)
			{
				// Without news of the upload, an update lets the host cancel the wait.
				if (!_uploadChanged.WaitOne(1000))
				{
					UpdateEventArgs update = new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.Exporting, Module.Name, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, null);
					Notify("OnUpdate", update);
					_uploadCancelled |= update.CancelTransform;
				}
			}
			return _uploadFinished ? S_OK : Cancelled();
		}
		finally
		{
			_awaitingUpload = false;
		}
	}

	// The sign-in (before the file is written) or the start of the upload (after), with the module's login.
	private QueryLoginEventArgs QueryLogin(QueryLoginEventArgs signIn, string renderedFile)
	{
		QueryLoginEventArgs query = new QueryLoginEventArgs();
		query.ProviderName = Module.Name;
		query.Is3DFormat = Number(StereoscopicId) != 0;
		query.VideoFormat = signIn == null ? Text(TemplateId, null) : signIn.VideoFormat;
		query.Video3DFormat = signIn == null ? Text(Template3DId, null) : signIn.Video3DFormat;
		query.VideoTitle = signIn == null ? Text(FileNameId, null) : signIn.VideoTitle;
		query.CustomData = signIn == null ? IntPtr.Zero : signIn.CustomData;
		query.StartUpload = signIn != null;
		query.RenderedFilePath = renderedFile;
		// The service's own wrapper of a native login (CUploadLogin), made as the glue makes it.
		ConstructorInfo login = Host.GetType().Assembly.GetType("CUploadLogin", true).GetConstructor(new[] { typeof(exporter.IDoLogin*) });
		query.Login = (IUploadLogin)login.Invoke(new object[] { _login });
		Notify("OnQueryLogin", query);
		return query;
	}

	private int Cancelled()
	{
		Notify("OnUpdate", new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.Textual, "Export cancelled", uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, null));
		return E_ABORT;
	}

	private string Text(int id, string fallback)
	{
		IParameter parameter = ParameterSet.GetParameter(id);
		return parameter == null ? fallback : ((TypedParameterValue<string>)parameter.InterpolatedValue(MTime.Zero)).Value;
	}

	private int Number(int id)
	{
		IParameter parameter = ParameterSet.GetParameter(id);
		return parameter == null ? 0 : ((TypedParameterValue<int>)parameter.InterpolatedValue(MTime.Zero)).Value;
	}
}
