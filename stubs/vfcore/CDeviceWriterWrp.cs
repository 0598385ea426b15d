// Stand-in for the C++/CLI glue's CDeviceWriterWrp, one disc writer of the export engine: a rewritable drive whose disc is a folder (DEVICEWRITER_DISC, or DeviceWriter/E under the temporary folder). A write copies the image, the folder's contents or the listed files there in the background, reporting progress per file and the end to the writer's progress callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

public unsafe struct CDeviceWriterWrp
{
	private const int E_FAIL = unchecked((int)0x80004005);
	private const int MediaDvdPlusRw = 11;

	private long _deviceWriter;
	private long _id;

	public static string DiscFolder
	{
		get
		{
			string folder = Environment.GetEnvironmentVariable("DEVICEWRITER_DISC");
			return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "DeviceWriter", "E") : folder;
		}
	}

	public static CDeviceWriterWrp* Create(long deviceAccess, long id)
	{
		CDeviceWriterWrp* self = (CDeviceWriterWrp*)Marshal.AllocHGlobal(sizeof(CDeviceWriterWrp));
		self->_deviceWriter = deviceAccess;
		self->_id = id;
		return self;
	}

	public void end() { _deviceWriter = 0; }
	public int Eject() { return 0; }
	public int Reload() { return 0; }
	public int IsMediaMounted() { return 0; }
	public string GetName() { return "E: Disc folder"; }
	public string GetPath() { return DiscFolder; }
	public long GetId() { return _id; }

	public int WriteImage(ushort* imageFile, bool eject, object progress)
	{
		string image = new string((char*)imageFile);
		return File.Exists(image) ? Write(new[] { image }, progress) : E_FAIL;
	}

	public int WriteFolder(ushort* location, ushort* discName, bool eject, object progress)
	{
		string folder = new string((char*)location);
		return Directory.Exists(folder) ? Write(Directory.GetFileSystemEntries(folder), progress) : E_FAIL;
	}

	// The files and folders, separated by '|'.
	public int WriteData(ushort* files, ushort* discName, bool eject, object progress)
	{
		string[] locations = new string((char*)files).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		return locations.Length > 0 && locations.All(l => File.Exists(l) || Directory.Exists(l)) ? Write(locations, progress) : E_FAIL;
	}

	public int EraseMedia(bool fastErase, object progress)
	{
		string disc = DiscFolder;
		if (Directory.Exists(disc))
			Directory.Delete(disc, true);
		Directory.CreateDirectory(disc);
		return 0;
	}

	// Size of what the disc holds, its kind, and the capacity and free space of the drive the folder is on.
	public int GetMediaInfo(out ulong size, out int mediaType, out string typeName, out ulong capacity, out ulong marketingCapacity, out ulong freeSpace, out bool isWritable, out bool isErasable)
	{
		string disc = DiscFolder;
		Directory.CreateDirectory(disc);
		DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(disc)));
		size = (ulong)new DirectoryInfo(disc).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
		mediaType = MediaDvdPlusRw;
		typeName = "DVD+RW";
		capacity = (ulong)drive.TotalSize;
		marketingCapacity = capacity;
		freeSpace = (ulong)drive.AvailableFreeSpace;
		isWritable = true;
		isErasable = true;
		return 0;
	}

	// Starts copying the files and folders onto the disc; the write goes on after the call returns.
	private static int Write(string[] locations, object progress)
	{
		string disc = DiscFolder;
		Thread thread = new Thread(() => Copy(locations, disc, progress));
		thread.IsBackground = true;
		thread.Start();
		return 0;
	}

	private static void Copy(string[] locations, string disc, object progress)
	{
		List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
		foreach (string location in locations)
		{
			string name = Path.GetFileName(location.TrimEnd('\\', '/'));
			if (File.Exists(location))
				files.Add(new KeyValuePair<string, string>(location, Path.Combine(disc, name)));
			else
				foreach (string file in Directory.GetFiles(location, "*", SearchOption.AllDirectories))
					files.Add(new KeyValuePair<string, string>(file, Path.Combine(disc, name, file.Substring(location.Length).TrimStart('\\', '/'))));
		}
		long total = Math.Max(1, files.Sum(f => new FileInfo(f.Key).Length));
		long done = 0;
		bool succeed = true;
		try
		{
			foreach (KeyValuePair<string, string> file in files)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file.Value));
				File.Copy(file.Key, file.Value, true);
				done += new FileInfo(file.Key).Length;
				object args = Notify(progress, "OnUpdate", "WritingDisc", Path.GetFileName(file.Key), (uint)(done * 1000 / total), uint.MaxValue, uint.MaxValue, uint.MaxValue, null);
				if ((bool)args.GetType().GetProperty("CancelTransform").GetValue(args))
				{
					succeed = false;
					break;
				}
			}
		}
		catch (Exception e)
		{
			Notify(progress, "OnDisplayError", e.Message, 0u);
			succeed = false;
		}
		Notify(progress, "OnExportEnded", succeed);
	}

	// Calls one of the writer's progress callbacks (IDVDExportProgress) with event arguments made from the values; an update's first value names its stage.
	private static object Notify(object progress, string callback, params object[] values)
	{
		MethodInfo method = progress.GetType().GetInterface("IDVDExportProgress").GetMethod(callback);
		Type argsType = method.GetParameters()[0].ParameterType;
		if (callback == "OnUpdate")
			values[0] = Enum.Parse(argsType.GetNestedType("UpdateEventArgsStage"), (string)values[0]);
		object args = Activator.CreateInstance(argsType, values);
		method.Invoke(progress, new[] { args });
		return args;
	}
}
