// Stands in for the DSBurner COM library (the disc burner device): one rewritable drive, E:, whose disc is a folder (DSBURNER_DISC, or DSBurner/E under the temporary folder). Burning writes the disc image the project hands it there on a thread of its own, after StartBurn has returned: each title's video and the project file, reporting progress per file, then its end (also after a cancel or an error). A title whose video cannot be read fails the burn before anything is written, with the file-not-found HRESULT (0x80070002) through the Error event, as a target that cannot be written fails with its error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DSProjectData;

namespace DSBurner
{
	public class CDSBurnerClass
	{
		public const byte DriveLetter = (byte)'E';
		private const uint MediaDvdPlusRw = 0x400;
		private const long DiscCapacity = 4700000000L;

		private CDSProjectDataClass _project;
		private volatile bool _cancel;

		public event _IDSBurnerEvents_ProgressEventHandler Progress;
		public event _IDSBurnerEvents_ErrorEventHandler Error;
		public event _IDSBurnerEvents_StateChangedEventHandler StateChanged;
		public event _IDSBurnerEvents_PlasmaEventEventHandler PlasmaEvent;

		public static string DiscFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("DSBURNER_DISC");
				return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "DSBurner", "E") : folder;
			}
		}

		public void InitDSBurn(object projectData)
		{
			_project = (CDSProjectDataClass)projectData;
		}

		public void GetDriveInfo(byte drive, out DSDriveInfo info)
		{
			info = new DSDriveInfo();
			info.wszPath = new ushort[4];
			info.wszManufacturer = new ushort[32];
			if (drive != DriveLetter)
				return;
			info.wszPath[0] = drive;
			string maker = "Disc folder";
			for (int i = 0; i < maker.Length; i++)
				info.wszManufacturer[i] = maker[i];
			info.dwMediaTypes = MediaDvdPlusRw;
			info.dwCurrentMediaType = MediaDvdPlusRw;
			info.bIsErasable = 1;
			long used = Directory.Exists(DiscFolder) ? new DirectoryInfo(DiscFolder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
			info.bIsEmpty = used == 0 ? 1 : 0;
			info.llUsedSpace = used;
			info.llFreeSpace = DiscCapacity - used;
		}

		public bool GetFirstDriveInfo(out DSDriveInfo info)
		{
			GetDriveInfo(DriveLetter, out info);
			return true;
		}

		/// <summary>There is one drive: after it the list ends with an empty path.</summary>
		public bool GetNextDriveInfo(out DSDriveInfo info)
		{
			GetDriveInfo(0, out info);
			return false;
		}

		/// <summary>
		/// Starts the burn and returns, as a drive does: the writing goes on on the drive's own thread,
		/// and its progress, error and end come from there, through the caller's synchronization context
		/// where it has one (as a COM object's events reach the caller's apartment).
		/// </summary>
		public void StartBurn(int flags)
		{
			_cancel = false;
			SynchronizationContext caller = SynchronizationContext.Current;
			Thread drive = new Thread(() => Burn(caller));
			drive.IsBackground = true;
			drive.Start();
		}

		private void Burn(SynchronizationContext caller)
		{
			List<DSTitle> titles = _project.Titles.ToList();
			int steps = titles.Count + 1;
			try
			{
				DSTitle unreadable = titles.FirstOrDefault(t => !File.Exists(t.Source));
				if (unreadable != null)
					throw new FileNotFoundException("A title's video is missing.", unreadable.Source);
				string target = _project.TargetType == (uint)DVDProjectTargetType.TargetDevice || string.IsNullOrEmpty(_project.ImagePath)
					? DiscFolder : _project.ImagePath;
				Directory.CreateDirectory(target);
				for (int i = 0; i < titles.Count; i++)
				{
					if (_cancel)
					{
						int count = i;
						Send(caller, () => Raise(StateChanged, DSBurnerStates.DSBST_USER_CANCEL, count, steps));
						break;
					}
					File.Copy(titles[i].Source, Path.Combine(target, string.Format("TITLE{0:D2}{1}", i + 1, Path.GetExtension(titles[i].Source))), true);
					int percent = 100 * (i + 1) / titles.Count, total = 100 * (i + 1) / steps;
					Send(caller, () => { if (Progress != null) Progress(DSBurnerStates.DSBST_WRITING, percent, total); });
				}
				if (!_cancel)
				{
					ProjectFile.Save(_project, Path.Combine(target, "PROJECT.dmsd"));
					Send(caller, () => { if (Progress != null) Progress(DSBurnerStates.DSBST_WRITING, 100, 100); });
				}
			}
			catch (Exception e)
			{
				Send(caller, () => { if (Error != null) Error(DSBurnerStates.DSBST_WRITING, (uint)e.HResult); });
			}
			Send(caller, () => Raise(StateChanged, DSBurnerStates.DSBST_MyDVD_DONE, steps, steps));
		}

		private static void Send(SynchronizationContext caller, Action raise)
		{
			if (caller == null)
				raise();
			else
				caller.Send(state => raise(), null);
		}

		private static void Raise(_IDSBurnerEvents_StateChangedEventHandler handler, DSBurnerStates state, int count, int total)
		{
			if (handler != null)
				handler(state, count, total);
		}

		public void Cancel()
		{
			_cancel = true;
		}

		public void QueryCancel(uint state)
		{
		}

		public void Erase(byte drive, int flags)
		{
			if (Directory.Exists(DiscFolder))
				Directory.Delete(DiscFolder, true);
			Raise(StateChanged, DSBurnerStates.DSBST_MyDVD_DONE, 1, 1);
		}

		public void Eject(byte drive)
		{
		}
	}
}
