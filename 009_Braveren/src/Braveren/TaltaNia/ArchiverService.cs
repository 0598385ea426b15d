using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// The managed side of the engine's archiver: the one instance is published as IArchiverService,
	/// and the native archiver hands its overwrite questions and progress back through Module1's
	/// ConfirmOverwrite and NotifyProgress* to the On* methods, which raise the interface's events.
	/// </summary>
	public class ArchiverService : IArchiverService
	{
		private static readonly ArchiverService _instance = new ArchiverService();

		private string _errorDescription = string.Empty;

		private ArchiverService()
		{
		}

		public static ArchiverService Instance()
		{
			return _instance;
		}

		public string Description
		{
			get { return "Archives and restores projects"; }
		}

		/// <summary>
		/// The archive setting used when no client handles the Overwrite event.
		/// </summary>
		public bool ForceOverwrite { get; set; }

		public string ErrorDescription
		{
			get { return _errorDescription; }
		}

		public event EventHandler ProgressStart;

		public event EventHandler<ArchiverProgressEventArgs> ProgressInfo;

		public event EventHandler ProgressEnd;

		public event EventHandler<FileOverwriteEventArgs> Overwrite;

		public bool HasMissingMedia(uint docID)
		{
			return Run(NativeArchiver.HasMissingMedia(docID));
		}

		public bool ArchiveProject(uint docId, string archivePath)
		{
			return Run(NativeArchiver.ArchiveDocument(docId, archivePath));
		}

		public bool ArchiveProject(string projectPath, string archivePath)
		{
			return Run(NativeArchiver.ArchiveProject(projectPath, archivePath));
		}

		public bool ArchiveTitleProject(uint docId, ID titleId, MTime targetTitleDuration, string targetPath, bool isPackTitleBundle)
		{
			return Run(NativeArchiver.ArchiveDocument(docId, targetPath));
		}

		public bool RestoreProject(string archivePath, string projectPath, string mediaPath)
		{
			string projectFile = null;
			return Run(NativeArchiver.RestoreProject(archivePath, projectPath, mediaPath, ref projectFile));
		}

		public bool RestoreTitleProject(string archivePath, string projectPath, string mediaPath, ref string projectFile)
		{
			return Run(NativeArchiver.RestoreProject(archivePath, projectPath, mediaPath, ref projectFile));
		}

		// The native archiver answers with an error description, empty on success.
		private bool Run(string error)
		{
			_errorDescription = error;
			return error.Length == 0;
		}

		internal bool OnOverwrite(string fileName)
		{
			EventHandler<FileOverwriteEventArgs> handler = Overwrite;
			if (handler == null)
			{
				return ForceOverwrite;
			}
			FileOverwriteEventArgs e = new FileOverwriteEventArgs(fileName);
			handler(this, e);
			return e.Overwrite;
		}

		internal void OnProgressStart()
		{
			EventHandler handler = ProgressStart;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns whether the archiver goes on: false once a client cancels through the event args.
		/// </summary>
		internal bool OnProgressInfo(string fileName, double percent)
		{
			EventHandler<ArchiverProgressEventArgs> handler = ProgressInfo;
			if (handler == null)
			{
				return true;
			}
			ArchiverProgressEventArgs e = new ArchiverProgressEventArgs(fileName, percent);
			handler(this, e);
			return !e.Cancel;
		}

		internal void OnProgressEnd()
		{
			EventHandler handler = ProgressEnd;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
