using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Desktop;
using Braveren.RenroTia.EditorComponents.Util;
using AB = Braveren.RenroTia.Api.Desktop;
using ICommand = System.Windows.Input.ICommand;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Documents;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.ElromexTools;


#region Braveren Members

namespace MovieEditorNS
{
	public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
	{
		#region Properties

		public override bool Dirty		// Overriding MultiCam model
		{
			get
			{
				//Check if need to detect for copy only
				if ((_document != null) && (_document.DocumentVersion == 0) &&
					( ! IsEmptyDocument) && IsProjectInTempFolder)
				{
					// Always dirty for a project that was never versioned, is not empty and still
					// lives in the temp documents folder, so it is offered for saving even if the
					// user changed nothing.
					return true;
				}

				//Perform normal check
				if (_document != null)
				{
					// uint.MaxValue marks that no initial version was recorded; then the
					// document's own Modified flag plus any pending trim changes decide dirtiness,
					// otherwise the change is measured against the recorded version.
					if (_initialDocumentVersion == uint.MaxValue)
					{
						return _document.Modified || JalreVia.isTrimChanges;
					}
					else
					{
						return _document.IsChangedFromVersion(_initialDocumentVersion);
					}
				}
				else
				{
					return false;
				}
			}
		}

		private void NotifyDirtyStateChanged()
		{
			if (ActiveTimelinePreviewModel != null)
			{
				ActiveTimelinePreviewModel.IsClipDirty = Dirty;
			}

			OnPropertyChanged("Dirty");
		}

		public bool IsReadOnly
		{
			get
			{
				return ((_document != null) && (_document.IsReadOnly));
			}
		}

		#endregion

		#region Save

		/// <summary>
		/// Save command will save the document.
		/// If the document is not existed on disk, save as command will be executed to open up save file dialogue.
		/// </summary>
		public override bool Save()
		{
			if (DoNotSave)
			{
				return true;
			}
			if (FilePath == string.Empty)
			{
				// If a filepath does not exist, then need to set it to a default location else this will use the $AAF assdb location.
				// Need to get Documents path to ensure a default location.
				return SaveProjectToNewLocation(null);
			}
			string lastFilePath = FilePath;
			// If this is still in it's original temporary location, then ask user to save it before shutdown of App. 
			if (IsProjectInTempFolder)
			{
				// A temp-folder project is saved to a user-chosen location, and the temp file is
				// removed only when that save reports success, so a cancelled dialog keeps the
				// only copy.
				bool doSave = SaveProjectToNewLocation(null);
				if (doSave)
				{
					// lastFilePath was captured before SaveProjectToNewLocation, which replaces
					// FilePath with the new location.
					File.Delete(lastFilePath);
				}

				return doSave;
			}

			// Nothing is written when neither the document nor a trim edit changed; the method
			// still returns true, so callers treat it as a completed save.
			if (Document.Modified || JalreVia.isTrimChanges)
			{
				// "Save A.mdb", If A.mdb or its referenced assets were touched.
				SaveProjectErrorHandler(SaveProjectCore);

				// Reset trim bool var to default value after doc saved
				JalreVia.isTrimChanges = false;
				// The trim indexes go back to zero together with the flag, so the next Dirty check
				// does not see trim changes that were just saved.
				JalreVia.trimLeftIndex = 0;
				JalreVia.trimRightIndex = 0;
			}

			return true;
		}

		public override bool Save(bool bAskToSave)
		{
			// Project product file sometime don't match actually file content, for example:
			// Project A (with subproject B and C). When user open and modify B project, then save with current project A.
			// The file content actually have been changed, but doc root equal active sub doc. There is not detected any changed on genealogy tree.
			// So need to forced sync file content with doc root, otherwise, always jump "ask to save" popup.
			if (RefreshDocument(_defaultDocData, _currentData, false))
			{
				// After the root document data is refreshed from the current sub-project, commands
				// must run on the root's sequence, otherwise the save and Dirty work against the
				// sub-project's sequence.
				CommandSequence = _defaultDocData.CommandSequence;
			}

			// For initial project or no modified project, could jump "Ask to save" popup
			if (_document == null || (IsProjectInTempFolder && !Dirty))
			{
				// Nothing to save when there is no document or a temp project is untouched;
				// returning true lets the close go on without the dialog.
				return true;
			}

			if (IsProjectInTempFolder || Dirty)
			{
				// false means the user cancelled, and the caller should stop closing.
				if (ExecuteAskToSave(bAskToSave) == false)
				{
					return false;
				}
			}

			return true;
		}

		protected bool ExecuteSaveProject(string bundleFileName = "")
		{
			if (string.IsNullOrEmpty(bundleFileName))
			{
				ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
				ISaveDocumentCommand saveDocumentCommand = commandRegistry.CreateCommand<ISaveDocumentCommand>();
				// Overwrite is set only when the target already exists, so a first save to a new
				// path creates the file.
				saveDocumentCommand.Overwrite = File.Exists(FilePath);
				saveDocumentCommand.DocumentId = Document.DocumentId;
				saveDocumentCommand.FilePath = FilePath;
				saveDocumentCommand.ProjectAssetTypeId = ProjectAssetTypeId;
				CommandSequence.Execute(saveDocumentCommand);
				if (saveDocumentCommand.QuerySuccess())
				{
					ISettings settings = Braveren.AppFramework.PublicInterface.Get<ISettings>();
					// Note export is opt-in; notes whose text is only whitespace are skipped, and
					// SaveAsTxt still runs with an empty list so that an older .txt beside the
					// project is emptied.
					if (settings.ReadSettingBool("IsSaveAsFile", "IsSaveAsFile", false))
					{
						List<Braveren.TaltaNia.ProjectNote> lstProjectNote = new List<Braveren.TaltaNia.ProjectNote>();
						List<IProjectNoteInfo> lstProjectNoteInfo = new List<IProjectNoteInfo>();
						Sequence.GetProjectNoteList(out lstProjectNoteInfo);
						if (lstProjectNoteInfo.Count > 0)
						{
							foreach (IProjectNoteInfo pni in lstProjectNoteInfo)
							{
								if (pni.ProjectNoteDetail.Trim().Length > 0)
								{
									ProjectNote pn = new ProjectNote();
									pn.ProjectNoteDetail = pni.ProjectNoteDetail;
									pn.ProjectNoteID = pni.ProjectNoteID;
									pn.ProjectNoteIsDone = pni.ProjectNoteIsDone;
									lstProjectNote.Add(pn);
								}
							}
						}
						SaveAsTxt(Path.GetDirectoryName(FilePath), lstProjectNote);
					}
					// These follow only a successful document save: the UI's dirty and read-only
					// state is refreshed, the path goes to the recent list and render files are
					// cleaned.
					NotifyDirtyStateChanged();
					OnPropertyChanged("IsReadOnly");
					AddDocumenttoRecentList(FilePath);
					CleanupRenderFiles();
					return true;
				}
			}
			else
			{
				IAchiveRestoreModel achiveRestoreModel = PublicInterface.Get<IAchiveRestoreModel>();

				// Documents created as a bundle are no longer associated with the local media asset database. MediaManager completes the database updates.
				// Create bundle file, and if it succeeds, create bundle database entry.
				bool bCreateBundle = achiveRestoreModel.CreateBundle(Document.DocumentId, bundleFileName);

				// A failed bundle creation still returns true, so SaveProjectErrorHandler shows no
				// error for this case.
				if (!bCreateBundle)
				{
					return true;
				}

				IAssetDbImport iMediaManager = Braveren.AppFramework.PublicInterface.Get<IAssetDbImport>();

				if (iMediaManager != null)
				{
					DbFileRecord mediaRecord = null;
					ImportInfo info = new ImportInfo();
					string fname = Path.GetFileName(bundleFileName);

					// The bundle path must end in a file name, because that name is used as the
					// display name of the imported media record.
					if (string.IsNullOrEmpty(fname))
					{
						return false;
					}

					info.DisplayName = fname;

					bool bProjectBindleWithMedia = false;
					if (!string.IsNullOrEmpty(info.DisplayName))
					{
						bProjectBindleWithMedia = iMediaManager.ImportFile(bundleFileName, true, info, ref mediaRecord);
					}

					// The bundle is imported into the asset database as media; the result of that
					// import is the result of the save.
					return bProjectBindleWithMedia;
				}
			}

			// Reached when the document save fails or no IAssetDbImport service is registered.
			return false;
		}
        protected bool ExecuteAskToSave(bool bAskToSave)
		{
			if (bAskToSave)
			{
				SaveDialogNS.SaveDialog saveDialog = new SaveDialogNS.SaveDialog(bAskToSave, Name, false, false, null);
				saveDialog.ShowDialog();
				if (saveDialog.WasCanceled)
				{
					// On cancel, the sub-project data swapped for the save is restored so editing
					// goes on in the sub-project that was active; without a stored sequence, a
					// sub-sequence of the root is created for that target.
					if (RefreshDocument(_currentData, _defaultDocData, false))
					{
						if (_currentData.CommandSequence != null)
						{
							CommandSequence = _currentData.CommandSequence;
						}
						else
						{
							CommandSequence = _defaultDocData.CommandSequence.CreateCommandSubSequence("SubProjectData " + _currentData.TargetID);	
						}
					}

					return false;
				}
				else
				{
					// "Don't save" closes without writing and moves the notes text kept in the
					// temp folder next to the project.
					if (!saveDialog.DoSave)
					{
						//user choose not save document
						OnDontSaveClose();
						MoveTempTxt();

						return true;
					}
				}
			}

			// Reached when the user chose to save, or when bAskToSave is false and the save runs
			// without a dialog.
			return Save();
		}

		public void SaveAsTxt(string folderPath, List<Braveren.TaltaNia.ProjectNote> lstProjectNote)
		{
			string filePath = Path.Combine(folderPath, Path.GetFileNameWithoutExtension(FilePath) + ".txt");

			// Blank notes are removed from the caller's list, so that list is changed in place.
			List<Braveren.TaltaNia.ProjectNote> lstBlank = lstProjectNote.Where(pn => pn.ProjectNoteDetail.Trim().Length == 0).ToList<Braveren.TaltaNia.ProjectNote>();
			foreach (Braveren.TaltaNia.ProjectNote pn in lstBlank)
			{
				lstProjectNote.Remove(pn);
			}

			// An existing file is truncated first, so if no notes remain the old .txt is left
			// empty instead of holding stale notes.
			if (File.Exists(filePath))
			{
				FileStream fs = new FileStream(filePath, FileMode.Create);
				fs.Close();
			}
			if (lstProjectNote.Count > 0)
			{
				using (FileStream fs = new FileStream(filePath, FileMode.Create))
				{
					using (StreamWriter streamWriter = new StreamWriter(fs, Encoding.Default))
					{
						string strDone = "[" + StringTranslator.GetString("MNS.MovieEditor.ProjectNote.Done") + "]";
						string strToDo = "[" + StringTranslator.GetString("MNS.MovieEditor.ProjectNote.ToDo") + "]";
						string strDoneAdapter = string.Empty;
						string strToDoAdapter = string.Empty;
						// The padding has the width of the bracketed marker, so the continuation
						// lines of a multi-line note line up under its text; for example "[Done]"
						// gives six spaces.
						for (int i = 0; i < strDone.Length; i++)
						{
							strDoneAdapter += " ";
						}
						for (int i = 0; i < strToDo.Length; i++)
						{
							strToDoAdapter += " ";
						}
						foreach (Braveren.TaltaNia.ProjectNote pn in lstProjectNote)
						{
							if (pn.ProjectNoteDetail.Trim().Length > 0)
							{
								// Stored notes hold line breaks as the XML entity pair for CR LF;
								// each one becomes a real newline followed by the padding.
								string finalString = (pn.ProjectNoteIsDone ? strDone : strToDo) + pn.ProjectNoteDetail.Replace("&#xD;&#xA;", Environment.NewLine + (pn.ProjectNoteIsDone ? strDoneAdapter : strToDoAdapter));
								streamWriter.WriteLine(finalString);
							}
						}
					}
				}
			}
		}
		private void MoveTempTxt()
		{
			if (string.IsNullOrEmpty(FilePath))
				return;
			// The temp path is joined without a separator, which relies on Path.GetTempPath ending
			// in a backslash.
			string tempTxtPath = Path.GetTempPath() + Path.GetFileNameWithoutExtension(FilePath) + ".txt";
			string normalTxtPath = Path.GetDirectoryName(FilePath) + "\\" + Path.GetFileNameWithoutExtension(FilePath) + ".txt";
			if (File.Exists(tempTxtPath))
			{
				// The temp notes file replaces any notes file beside the project and is then
				// removed.
				File.Copy(tempTxtPath, normalTxtPath, true);
				File.Delete(tempTxtPath);
			}
		}
        protected bool SaveProjectCore()
		{
			// Playback is paused so the player does not change the sequence while its metadata is
			// stored and the document is written.
			if(TimelineModel.TimelinePlayer.State == PlayerStates.Playing)
			{
				TimelineModel.TimelinePlayer.Pause();
			}
			TimelineModel.SequenceMetaDataStore();
			return ExecuteSaveProject();
		}

		protected bool SaveAsProjectCore(string bundleFileName)
		{
			IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
			if (documentManager == null)
			{
				return false;
			}

			SubProjectData parentData = _defaultDocData;
			SubProjectData currentData = _currentData;

			// For a plain save-as the model's document data is cleared, because it is rebuilt
			// around the copied document below; a bundle save leaves the current document in
			// place.
			if (string.IsNullOrEmpty(bundleFileName))
			{
				// Reset document data before copy
				_rootData = null;
				_defaultDocData = null;
				_currentData = null;
				SetTimelineEnableState();
			}

			// The copy is made from the root document id saved before the fields were cleared.
			uint documentId = documentManager.CopyDocument(parentData.DocID);
			IDocument document = documentManager.GetDocument(documentId);
			ISequence sequence = GetSequence(document);

			TimelineModel.StoreMetadata(sequence);

			// Only a plain save-as switches the editor to the copy; a bundle save writes the copy
			// into the bundle file and leaves the editor on the original.
			if (string.IsNullOrEmpty(bundleFileName))
			{
				// Refresh copied document to commit changes of references. 
				// Then get new sequence of refreshed document and associate it with MovieEditorModel and sub models.
				document.Refresh();
				sequence = GetSequence(document);

				// refresh source related model member
				if (_movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
				{
					// The title editor is flagged for the length of the document swap and cleared
					// right after it.
					_movieEditorTabModel.TitleEditorModel.IsSavingProject = true;
				}

				// Reload new document with copied sub project and set document data root to copied document
				// For SpeedEffectSetting data model, normal cause.
				SetDocumentAndSequence(document, sequence);
				if (Document != null)
				{
					// The saved sub-project tree is moved onto the new document id, and nodes with
					// no counterpart in the copy are removed before it becomes the model's data
					// again.
					parentData.ReplaceDocId(Document.DocumentId);
					currentData.ReplaceDocId(Document.DocumentId);
					parentData.DeleteInvalidNode(Document);
					// The tree is adopted only when its root matches the target that
					// SetDocumentAndSequence set up; the current sub-project falls back to the
					// root when the copy lacks it.
					if (parentData.TargetID == _defaultDocData.TargetID)
					{
						_defaultDocData = parentData;
						SubProjectData newCurrentData = _defaultDocData.FindTargetData(currentData.TargetID);
						_currentData = newCurrentData == null ? _defaultDocData : newCurrentData;
						SetTimelineEnableState();
						ResetDocumentAndSequence();
					}
				}
				if (_movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
				{
					_movieEditorTabModel.TitleEditorModel.IsSavingProject = false;
				}

				RefreshPreviewContent(false);

				// Refresh movie hint text
				RefreshEditorHintText();

				return ExecuteSaveProject();
			}
			else
			{
				// Save project bundle
				return ExecuteSaveProject(bundleFileName);
			}
		}

        protected void SaveProjectErrorHandler(Func<String, bool> saveProjectHandler, string bundleFileName)
        {
            // A false result from the handler is shown to the user as the single save-error
            // message.
            if (!saveProjectHandler.Invoke(bundleFileName))
            {
                BraverenMessageBox.Show(StringTranslator.GetString("MNS.MovieEditor.SaveMovieErrorText"),
                StringTranslator.GetString("MNS.MovieEditor.SaveMovieErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        protected void SaveProjectErrorHandler(Func<bool> saveProjectHandler)
        {
            if (!saveProjectHandler.Invoke())
            {
                BraverenMessageBox.Show(StringTranslator.GetString("MNS.MovieEditor.SaveMovieErrorText"),
                StringTranslator.GetString("MNS.MovieEditor.SaveMovieErrorCaption"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

		protected virtual void CleanupRenderFiles()
		{
			// Render files are not cleaned while the multi-camera view is active.
			if (ActiveTimelinePreviewModel != null && !JalreVia.IsMultiCameraView)
			{
				ActiveTimelinePreviewModel.Player.CleanupRenderFiles();
			}
		}

		protected virtual uint ProjectAssetTypeId
		{
			get
			{
				return AssetDbHelper.GetTypeId("MovieProject");
			}
		}
		#endregion

		#region Model interface

		public override string Describe
		{
			get { return "MovieEditorModel"; }
		}

		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
				if (ActiveTimelinePreviewModel != null)
				{
					ActiveTimelinePreviewModel.Name = value;
				}
			}
		}

		/// <summary>
		/// Set the movie to the docment name
		/// </summary>
		protected virtual void SetName()
		{
			string name = StringTranslator.GetString("MNS.Newmovie");
			if (DoNotSave)
			{
				name = StringTranslator.GetString("MNS.SubMovie");
				if (!string.IsNullOrEmpty(FilePath))
				{
					// Sub-movies show their full path without the extension; LastIndexOf(".")
					// returning -1 would make Substring throw, so FilePath is expected to have an
					// extension here.
					name = FilePath.Substring(0, FilePath.LastIndexOf("."));
				}
			}
			else if (!String.IsNullOrEmpty(FilePath))
			{
				name = Path.GetFileName(FilePath);
			}

			Name = name;

			// FilePath must not be null here, only empty, because ToLower is called on it.
			if (FilePath.ToLower().EndsWith(".mcam"))
			{
				_editorBBModel.Elements |= EditorBottomBarElements.AspectRatio;
			}
		}


		/// <summary>
		/// Return true if current project file is internal in temp folder.
		/// If so, this content is not yet saved by user, also even user don't change anything.
		/// With comparing actually file system in temp folder, not session data.
		/// Reason of here is, If user terminated AMA previously, then restart AMA at next time, it will auto rediscover temp folder and reset all session data to default.
		/// This flag with automatically connect relationshio between session data and temp folder, don't need consider quit AMA case again.
		/// </summary>
		private bool IsProjectInTempFolder
		{
			get
			{
				if (string.IsNullOrEmpty(FilePath))
				{
					return false;
				}

				IFolderSettingsInspectorControlPanelModel folderSettings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
				string fileDir = System.IO.Path.GetDirectoryName(FilePath);
				string tempDir = System.IO.Path.GetDirectoryName(folderSettings.TempDocumentsFolder);

				// The project counts as a temp project only while the file exists and sits
				// directly in the folder that holds TempDocumentsFolder, compared without case; so
				// a crash-restored temp project is still detected.
				return (System.IO.File.Exists(FilePath) && !String.IsNullOrEmpty(fileDir) && fileDir.Equals(tempDir, StringComparison.InvariantCultureIgnoreCase));
			}
		}

		#endregion

		#region Command Interface

		#region decorate ave filepath


		private static bool HasFileExtendedExtension(string fileName, string inputExtension)
		{
			string fileExtension = Path.GetFileName(fileName);

			if (string.IsNullOrEmpty(fileExtension) || string.IsNullOrEmpty(inputExtension))
			{
				return false;
			}
            // Matches by suffix on the whole file name, without case, so a multi-part extension is
            // also matched.
            return fileExtension.EndsWith(inputExtension, true, System.Globalization.CultureInfo.InvariantCulture);            
        }

		private static string CorrectExtension(string fileName, string extension)
		{
            string directory = Path.GetDirectoryName(fileName);
            string fileExtension = Path.GetFileName(fileName);

            if (string.IsNullOrEmpty(fileExtension) || string.IsNullOrEmpty(extension))
			{
				// An empty string is returned when there is no file name or extension, and callers
				// get an empty path.
				return "";
			}

			if (!HasFileExtendedExtension(fileExtension, extension))
			{
				
				// Only the last extension is dropped before the wanted one is appended, so "a.mp4"
				// with ".x" becomes "a.x".
				string newName = Path.GetFileNameWithoutExtension(fileName);
				newName = Path.Combine(directory,newName + extension);

				return newName;
			}
			return fileName;
		}

		private bool AskNewLocation(object preference, ref string newFile, bool projectOnly, string subProjectName = null)
		{
			var settings = Braveren.AppFramework.PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();

			string projectExtension = preference as string;
			int defaultFilterIndex = 1;
			if (!string.IsNullOrEmpty(projectExtension))
			{
				// A bundle preference preselects the second filter entry, which is the bundle
				// filter.
				if (projectExtension.Equals(ProjectFileTypes.ProjectBundleExt, StringComparison.InvariantCultureIgnoreCase))
					defaultFilterIndex = 2;
			}
			else if (FilePath.EndsWith(ProjectFileTypes.DVDFileTypeExtended, true, System.Globalization.CultureInfo.InvariantCulture))
			{
				projectExtension = ProjectFileTypes.DVDFileTypeExtended;
			}
			else
			{
				projectExtension = ProjectFileTypes.ProjectFileTypeExtended;
			}      

			if (string.IsNullOrEmpty(subProjectName))
			{
                newFile = Path.GetFileName(FilePath);
            }
			else
			{
				newFile = subProjectName;
			}
            if (!HasFileExtendedExtension(newFile, projectExtension))
            {
                newFile = CorrectExtension(newFile, projectExtension);
            }

            string docsFolder = GetDocumentsFolder(settings);

			// Ask the user for a new place to save the document.
			string defaultFilterSave = string.Empty;
			if (projectOnly)
			{
				defaultFilterSave = string.Format("{0}|*{1}", ProjectName, ProjectFileTypes.ProjectExt);
			}
			else
			{
				defaultFilterSave = string.Format("{0}|*{1}", ProjectName, ProjectFileTypes.ProjectExt) + 
									"|" +
									string.Format("{0}|*{1}", StringTranslator.GetString("ElromexTools.ProjectBundle.FileExtFilterName"), ProjectFileTypes.ProjectBundleExt);
			}
			

			var savefile = new System.Windows.Forms.SaveFileDialog
			{
				Filter = defaultFilterSave,
				OverwritePrompt = true,
				InitialDirectory = docsFolder,
				AddExtension = false,
				FileName = newFile,
                FilterIndex = defaultFilterIndex
			};

			// Keyboard focus is saved and restored around the modal Windows Forms dialog, which
			// would otherwise leave WPF focus lost.
			var fc = Keyboard.FocusedElement;
			var dr = savefile.ShowDialog();
			Keyboard.Focus(fc);
			if (dr != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}

			try
			{
				// The chosen filter, not the typed name, sets the final extension; filter 2 means
				// a bundle.
				newFile = CorrectExtension(savefile.FileName, GetProjectFileExtensionWhPrefix(savefile.FilterIndex == 2 ? ProjectFileTypes.ProjectBundleExt : ProjectFileTypes.ProjectExt));
			}
			catch (PathTooLongException)  
			{
				return false;
			}

			var newDir = Path.GetDirectoryName(newFile);
			var ext = Path.GetExtension(newFile);
			// The chosen folder becomes the default documents folder and is written to settings
			// right away.
			SetDocumentsFolder(settings, newDir);
			if (settings != null)
			settings.SaveChanges();
			
			return true;
		}
		#endregion

		#region Save project to new location


		private bool SaveProjectToNewLocation(object preference)
		{

			if (DoNotSave)
			{
				return true;
			}

			string newFile = string.Empty;
			if ( ! AskNewLocation(preference,ref newFile,false))
			{
				return false;
			}

			string newDir = System.IO.Path.GetDirectoryName(newFile);
			string ext = System.IO.Path.GetExtension(newFile);
			// A bundle target goes through SaveAsProjectCore with the file name and leaves
			// FilePath and the name unchanged.
			if (!String.IsNullOrEmpty(newFile) && !String.IsNullOrEmpty(ext) && ext.Equals(ProjectFileTypes.ProjectBundleExt, StringComparison.InvariantCultureIgnoreCase))
			{
				SaveProjectErrorHandler(SaveAsProjectCore, newFile);
				return true;
			}
			else
			{
				if (!String.IsNullOrEmpty(newFile))
				{
					FilePath = newFile;
				}
				// Saving to the file the document already has is a plain save; any other path
				// copies the document.
				if (!String.IsNullOrEmpty(Document.FileName) && Document.FileName.Equals(FilePath, StringComparison.InvariantCultureIgnoreCase))
				{
					SaveProjectErrorHandler(SaveProjectCore);
				}
				else
				{
					SaveProjectErrorHandler(SaveAsProjectCore, "");
				}
			}
			SetName();

			return true;
		}

        protected virtual string GetDocumentsFolder(IFolderSettingsInspectorControlPanelModel settings)
        {
            if (settings == null)
            {
                return string.Empty;
            }

            string movieDir = settings.MovieDocumentsFolder;
            string defaultDir = settings.DefaultDocumentsFolder;

            return GetOrCreateDocumentsFolder(movieDir, defaultDir);
        }

		protected string GetOrCreateDocumentsFolder(string directory, string defaultDir)
		{
			string docsFolder = defaultDir;
			try
			{
				// The preferred folder is used only when its drive is ready, so an ejected drive
				// falls back to the default folder; an unusable path also falls back.
				var drive = new DriveInfo(Directory.GetDirectoryRoot(directory));
				if (drive.IsReady)  // Check if the drive is ejected
				{
					docsFolder = directory;
				}
			}
			catch (ArgumentException)
			{
			}

			// The chosen folder is created when missing, so the dialog always opens in an existing
			// directory.
			if (!System.IO.Directory.Exists(docsFolder))
			{
				System.IO.Directory.CreateDirectory(docsFolder);
			}

			return docsFolder;
		}

        protected virtual void SetDocumentsFolder(IFolderSettingsInspectorControlPanelModel settings, string documentFolder)
        {
            if (settings == null)
            {
                return;
            }

			settings.MovieDocumentsFolder = documentFolder;
		}
		#endregion

		#region Virtual Property for add-on ASM/AMA support

		protected virtual string ProjectName
		{
			get { return StringTranslator.GetString("MNS.FilterASM"); }
		}

		protected virtual string GetProjectFileExtensionWhPrefix(string extension)
		{
			return ProjectFileTypes.ProjectExtPrefix + extension;
		}

		#endregion

		#region Main menu command logic

		#region Undo/Redo Support
		private bool CaxExecuteShowMainMenu(object param)
		{
			return IsActive;
		}
		#endregion

		#region Smart Button Mode

		public ICommand ToggleSmartModeCommand
		{
			get
			{
				return _toggleSmartModeCommand;
			}
		}

		private void ExecuteToggleSmartModeCommand(object parameter)
		{
			// Switch to Smart button mode
			SmartButtonMode = SmartButtonModes.SmartEditing;
		}

		public ICommand ToggleInsertModeCommand
		{
			get
			{
				return _toggleInsertModeCommand;
			}
		}

		private void ExecuteToggleInsertModeCommand(object parameter)
		{
			// Switch to Insert button mode
			SmartButtonMode = SmartButtonModes.Insert;
		}
		public ICommand ToggleOverwriteModeCommand
		{
			get
			{
				return _toggleOverwriteModeCommand;
			}
		}

		private void ExecuteToggleOverwriteModeCommand(object parameter)
		{
			// Switch to Overwrite button mode
			SmartButtonMode = SmartButtonModes.Overwrite;
		}

		public ICommand ToggleThreeOrFourPointsModeCommand
		{
			get
			{
				return _toggleThreeOrFourPointsModeCommand;
			}
		}

		private void ExecuteToggleThreeOrFourPointsModeCommand(object parameter)
		{
			// Switch to Three/Four Points button mode
			SmartButtonMode = SmartButtonModes.ThreeOrFourPoints;
		}

		public ICommand ToggleReplaceModeCommand
		{
			get
			{
				return _toggleReplaceModeCommand;
			}
		}

		private void ExecuteToggleReplaceModeCommand(object parameter)
		{
			// Switch to Replace button mode
			SmartButtonMode = SmartButtonModes.Replace;
		}

		#endregion


		public ICommand SaveCommand
		{
			get
			{
				return _saveCommand;
			}
		}

        private void ExecuteSave(object parameter)
		{
			//Save Command
			Save();
		}

		public ICommand SaveAsTemplateCommand
		{
			get
			{
				return _saveAsTemplateCommand;
			}
		}

		public ModelCommand OpenProjectNoteCommand
		{
			get
			{
				return _openProjectNoteCommand;
			}
		}
		/// <summary>
		/// determine whether if there is only one template-record clip on timeline
		/// in this case, open document with this clip object id
		/// </summary>
		/// <returns></returns>
		private bool isDocumentHaveOnlyMontageTemplateClip(ref uint trackIndex, ref uint clipIndex)
		{
			bool bRet = false;
			if (Sequence == null)
			{
				return false;
			}
			for (uint i = 0; i < Sequence.GetTrackCount(); i++)
			{
				ITrack trackObject = Sequence.GetTrack(i);

				if (trackObject != null)
				{
					uint nClipItems = trackObject.GetClipCount();

					if (nClipItems == 1)
					{
						// A second track holding one clip fails the test, as does any track with
						// more than one clip; empty tracks are skipped.
						if (bRet == true)
						{
							return false;
						}
						IBaseClip clipObject = trackObject.GetClip(0);

						if (clipObject == null)
						{
							return false;
						}
						IDbObject clipDbObject = Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.GetClipDbObject(clipObject);
						if (clipDbObject == null)
						{
							return false;
						}
						IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
						uint movieTemplateTypeId = assetTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName);
						// Any single clip that is not a montage template record makes the whole
						// check false.
						if (clipDbObject.Record.AssetType == movieTemplateTypeId)
						{
							bRet = true;
							trackIndex = i;
							clipIndex = 0;
						}
						else
						{
							return false;
						}
					}
					else if (nClipItems > 1)
					{
						return false;
					}
				}
			}
			return bRet;
		}
		/// <summary>
		/// Execute open document using template project editor and then: 
		///  if there is only one template-record object on timeline, show the object in document,
		///	 otherwise, just show the document root or sequence
		/// </summary>
		/// <param name="parameter"></param>
		private void ExecuteSaveAsTemplate(object parameter)
		{
			// copy document to avoid document reference counting issue
			IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
			if (documentManager == null)
			{
				return;
			}

			// The template editor gets a copy, so its edits do not touch the open project's
			// document.
			uint documentId = documentManager.CopyDocument(Document.DocumentId);
			IDocument document = documentManager.GetDocument(documentId);
			if (document == null)
			{
				return;
			}
			uint trackIndex = 0;
			uint clipIndex = 0;
			// when there is only one template-record object on timeline, will open just the object in document
			// or else will just show the document root or sequence
			if (isDocumentHaveOnlyMontageTemplateClip(ref trackIndex, ref clipIndex))
			{
				ITrack track = Sequence.GetTrack(trackIndex);
				if (track == null)
				{
					return;
				}
				IBaseClip clip = track.GetClip(clipIndex);
				if (clip == null)
				{
					return;
				}
				List<ID> editObjectIds = new List<ID>();

				// The clip, sequence and track ids together let the template editor open that one
				// clip within its document.
				editObjectIds.Add(clip.ObjectId);
				editObjectIds.Add(Sequence.ObjectId);
				editObjectIds.Add(track.ObjectId);

				ObjectsInDocument objectsInDocument = new ObjectsInDocument(document, editObjectIds.ToArray());

				// try open document using movie template editor first
				// so there is no need to open in using a registered object editor 
				OpenObjectEditor(objectsInDocument, "MontageTemplate");
			}
			else
			{
				OpenObjectEditor(document.DocumentId, "Template");
			}
		}

		private void ExecuteOpenProjectNote(object parameter)
		{
            IDesktop BraverenDesktop = Braveren.AppFramework.PublicInterface.Get<IDesktop>();
			if (BraverenDesktop != null)
			{
				List<IProjectNoteInfo> lstProjectNoteInfo = new List<IProjectNoteInfo>();
				Sequence.GetProjectNoteList(out lstProjectNoteInfo);
				List<ProjectNote> lstProjectNote = new List<ProjectNote>();
				if (lstProjectNoteInfo.Count>0)
				{
					for (int i = 0; i < lstProjectNoteInfo.Count; i++)
					{
						ProjectNote projectNote = new ProjectNote();
						projectNote.ProjectNoteID = lstProjectNoteInfo[i].ProjectNoteID;
						projectNote.ProjectNoteIsDone = lstProjectNoteInfo[i].ProjectNoteIsDone;
						projectNote.ProjectNoteDetail = lstProjectNoteInfo[i].ProjectNoteDetail;
						lstProjectNote.Add(projectNote);
					}
				}
				
				bool bCancelStatus = false;
				List<ProjectNote> lstProjectNoteNew = ProjectNoteDialog.RunDialog(lstProjectNote,FilePath,ref bCancelStatus);
                // Notes are written only when the dialog was not cancelled, and through a command,
                // so the change lands in the document's command sequence.
                if (bCancelStatus==false)
				{
					ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
					ISetProjectNoteCommand SetProjectNoteCommand = commandRegistry.CreateCommand<ISetProjectNoteCommand>();
					SetProjectNoteCommand.ProjectNotes = lstProjectNoteNew;
					SetProjectNoteCommand.SetSequence(Sequence.ObjectId);
					SetProjectNoteCommand.SetEditMode(TimelineModel.EditMode);
					CommandSequence.Execute(SetProjectNoteCommand);

					ISettings settings = PublicInterface.Get<ISettings>();
					// Sub-movies (DoNotSave) never export notes to a text file.
					if (settings.ReadSettingBool("IsSaveAsFile", "IsSaveAsFile", false) && !DoNotSave)
					{
						SaveAsTxt(Path.GetDirectoryName(FilePath), lstProjectNoteNew);
					}
				}
			}
		}
		private string GetTemplateSavePath()
		{
			string templateSavePath = string.Empty;

			return templateSavePath;
		}

		public ICommand SaveAsCommand
		{
			get
			{
				return _saveAsCommand;
			}
		}

		private void ExecuteSaveAs(object parameter)
		{
			SaveProjectToNewLocation(parameter);
		}

		public ICommand CloseCommand
		{
			get
			{
				return _closeCommand;
			}
		}

		private void ExecuteClose(object parameter)
		{
			ICommand cmd = GetNewCommand();
			if (cmd != null)
			{
				cmd.Execute(null);
			}
		}

		protected virtual ICommand GetNewCommand()
		{
			return MovieEditorModelFactory.NewCommand;
		}

		#endregion

		private void CancelCommandExecute(object parameter)
		{
			CancelAndClose();
		}

		private void OkCommandExecute(object parameter)
		{
			// When multicamera is active then do not save the Multicam sequence changes. Multicam changes are saved to the actual sequence
			// Dirty determines if there are modifications and the document will save is needed
			if (Dirty && JalreVia.IsMultiCameraView)
			{
				lock (SequenceChanged)
				{
				if (!SequenceChanged.ContainsKey(JalreVia.MultiCameraSequenceObjectId))
					SequenceChanged.Add(JalreVia.MultiCameraSequenceObjectId, true);
				else
					SequenceChanged[JalreVia.MultiCameraSequenceObjectId] = true;
				}
			}

			// If the Backdrop Video Format is selected in the Timeline Settings Dialog, then the Backdrop Video must be Applied to the Parent Sequence
			if (_parentSequence != null && !_parentSequence.IsTimelineSettingApply)
			{
				ISetVideoFormatCommand setVideoFormat = CreateCommand<ISetVideoFormatCommand>();
				setVideoFormat.VideoFormat = VideoFormat;
				setVideoFormat.SetObject(_parentSequence.ObjectId);
				setVideoFormat.IsSetApply = true;
				ExecuteCommand(setVideoFormat, false, false);	
			}
			SaveAndClose(false);
		}

		#endregion

	}
}

#endregion
