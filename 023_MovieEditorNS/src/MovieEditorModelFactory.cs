/*
 * Creates, ranks and activates the movie editor, sharing one editor model and its view through
 * static fields. The desktop calls GetRanking with data and a hint to learn how well this editor
 * fits, then calls Create, which either reuses the shared model or replaces it, converts DVD
 * project files, and writes the sequence's project notes to the temp folder. Initialization runs
 * in steps: each call to Initial advances one step, and MovieCommandExec runs any remaining steps
 * before it activates the shared model. RefreshCurrentEditor keeps MovieCommand.State true only
 * while the shared model is the desktop's current editor. The constructor builds all the static
 * commands and registers open-file filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using UEIPCS;
using ICommand = System.Windows.Input.ICommand;

using Application = System.Windows.Application;
using MenuItem = System.Windows.Controls.MenuItem;

namespace MovieEditorNS
{
	public class MovieEditorModelFactory : IMovieEditorModelFactory, IAsycInitModel
	{
		/// <summary>
		/// Static, and reassigned by every constructor call, so the handlers of the most recently
		/// constructed factory are the ones bound.
		/// </summary>
		private static ModelCommand _importProjectsCommand;

		/// <summary>
		/// State is set by RefreshCurrentEditor: true while the shared model is the current editor,
		/// false otherwise.
		/// </summary>
		private static StateModelCommand _MovieCommand;
		/// <summary>
		/// Set by SetSingleModel or Initial_CreateModel, and cleared when the model shuts down or
		/// when Create closes it to make room for a new one.
		/// </summary>
		private static IEditorModel _SingleEditorModel;
		/// <summary>
		/// Built in Initial_CreateView and handed to the desktop in Initial_AddToDesktop; null if
		/// the view returned is not an IEditorView.
		/// </summary>
		private static IEditorView _SingleEditorView;
		/// <summary>
		/// Starts at the enum's zero value, CreateModel, and moves forward one step per _Initial
		/// call.
		/// </summary>
		private MovieEditorModelInitStatus _Status;

		/// <summary>
		/// The member order is the step order; _Initial runs the step named by the current value,
		/// and that step sets the next value.
		/// </summary>
		private enum MovieEditorModelInitStatus
		{
			CreateModel = 0,
			CreateView,
			AddToDesktop,
			Complete,
		}

		#region IEditorModelFactory Members

		public IEditorModel Create( object objData, string Hint, ICommandSequence ParentCommandSequence )
		{

			MovieEditorModel mem = _SingleEditorModel as MovieEditorModel;

			// ObjectsInDocument data always gets a fresh model. Other data gets a fresh model only
			// when no shared MovieEditorModel exists; otherwise it goes to the reuse branch below.
			if( mem == null || objData is ObjectsInDocument )
			{
				mem = new MovieEditorModel();

				// A fresh model for non-ObjectsInDocument data replaces the shared one. The old
				// model must save and close first, and if it doesn't, null is returned and nothing
				// opens.
				if( _SingleEditorModel != null && !( objData is ObjectsInDocument ) )
				{
					if( !_SingleEditorModel.SaveAndClose( true ) )
					{
						return null;
					}

					_SingleEditorModel = null;
				}

				// Models created for ObjectsInDocument data are not initialized, shown or given
				// the project note command here.
				if( !( objData is ObjectsInDocument ) )
				{
					// don't really do this if we're doing the AutoCutCritic stuff!
					IDesktop d = PublicInterface.Get<IDesktop>();
					if( d != null )
					{

						if( mem.BrowserModel != null )
						{
							mem.BrowserModel.DisplaySmartMovie = true;
						}

						mem.Initialize( new MVCInfo() );

						d.ShowFullsizedEditorView( mem, false );

						d.AddProjectNoteCommand( mem.OpenProjectNoteCommand );

					}
				}
			}
			else
			{
				// Reuse path: the shared model saves its current work first, and null is returned
				// if the save fails.
				if( !mem.Save( true ) )
				{
					return null;
				}

				// List data is handed straight to the reused model, and Create returns early,
				// skipping the command sequence, DVD conversion and the notes export.
				if( objData is IList<IDbObject> || objData is IList<Object> )
				{
					mem.objData = objData;
					return mem;
				}
			}

			mem.CreateCommandSequence( "MovieEditor Sequence", ParentCommandSequence );

			// String data is treated as a file path. A DVD project is converted, and objData
			// becomes whatever SaveAsSequenceProject returns, so the model receives the converted
			// project instead of the path.
			string filename = objData as string;
			if( !string.IsNullOrWhiteSpace( filename ) )
			{
				var DocSvc = PublicInterface.Get<IDocumentManager>();
				string docClassName;
				DocSvc.QueryDocumentClass( filename, out docClassName );

				if( docClassName == ProjectFileTypes.DVDProjectFileType )
				{
					IConvertDVDToSequence c = PublicInterface.Get<IConvertDVDToSequence>();
					objData = c.SaveAsSequenceProject( filename );
				}
			}

			mem.objData = objData;
			// Only the first model becomes the shared one. An ObjectsInDocument model created
			// while a shared model exists stays unregistered and does not drive
			// MovieCommand.State.
			if( _SingleEditorModel == null )
			{
				SetSingleModel( mem );
			}

			List<ProjectNote> ProNoteList = new List<ProjectNote>();
			List<IProjectNoteInfo> ProInfoList = new List<IProjectNoteInfo>();
			mem.Sequence.GetProjectNoteList( out ProInfoList );
			if( ProInfoList.Count > 0 )
			{
				foreach( var ProNote in ProInfoList )
				{
					// Notes whose detail is empty or only whitespace are dropped, and the rest are
					// copied field by field into ProjectNote objects.
					if( ProNote.ProjectNoteDetail.Trim().Length > 0 )
					{
						ProjectNote note = new ProjectNote();
						note.ProjectNoteDetail = ProNote.ProjectNoteDetail;
						note.ProjectNoteID = ProNote.ProjectNoteID;
						note.ProjectNoteIsDone = ProNote.ProjectNoteIsDone;
						ProNoteList.Add( note );
					}
				}
			}
			
			// The notes are written under the user's temp folder every time Create gets this far,
			// even when the list is empty.
			mem.SaveAsTxt( Path.GetTempPath(), ProNoteList );

			return mem;
		}

		public string Description
		{
			get
			{
				return "MovieEditorModelFactory";
			}
		}

		public string EditorName
		{
			get
			{
				return StringTranslator.GetString( "MovieEditor.MovieEditorName" );
			}
		}

		//For: Open the Bins folder in the Browser and locate an Assembly for Movie as a Project and try to double click on it in the browser result to open the movie.
		private bool IsSupportedAssetType(DbFileRecord fileRec)
		{
			// A null record, such as a sub-record whose super record is not a file record, gives
			// false. Otherwise the answer is true only for the movie, stop-motion and
			// project-template asset type ids.
			if (fileRec != null)
			{
				if (fileRec.AssetType == AssetDbHelper.GetTypeId("MovieProject") ||
					fileRec.AssetType == AssetDbHelper.GetTypeId("StopMotionProject") ||
					fileRec.AssetType == AssetDbHelper.GetTypeId(ProjectFileTypes.ProjectTemplateAssetName))
				{
					return true;
				}
			}
			return false;
		}

		public EditorModelRanking GetRanking( object objData, string Hint )
		{
			// don't open in multicam, match color or transition editor (effect-editor)
			if( Hint != null &&
				( Hint.Contains( "MultiCam" ) ||
				Hint.Contains( "MatchColor" ) ||
				Hint.Contains( "MorphingTransition" ) ||
				Hint.Contains( "ImportEditor" ) ||
				Hint.Contains( "Transition" ) ) )
			{
				return EditorModelRanking.NoWay;
			}

			// An exact match only; other hints that merely contain this text pass on.
			if( !string.IsNullOrEmpty( Hint ) && Hint == "compact:sendTo" )
			{
				return EditorModelRanking.NoWay;
			}

			// A database list comes either directly from objData or as the first element of an
			// object list with more than one element. For example, [dbList, extra] uses dbList,
			// while a one-element list leaves db null.
			IList<IDbObject> db = null;
			if( objData is IList<IDbObject> )
			{
				db = objData as IList<IDbObject>;
			}
			else if( objData is IList<Object> )
			{
				IList<Object> temp = objData as IList<Object>;
				if( temp.Count > 1 && temp[0] is IList<IDbObject> )
				{
					db = temp[0] as IList<IDbObject>;
				}
			}

			if( db != null )
			{
				// With an empty list the hint decides: "Movie" in the hint gives BestPossible, and
				// any other hint, or none, gives DropInHere. The plain new-editor calls pass an
				// empty collection with hint "Movie", so they land on BestPossible.
				if( db.Count == 0 )
				{
					return string.IsNullOrEmpty( Hint ) || !Hint.Contains( "Movie" ) ? EditorModelRanking.DropInHere : EditorModelRanking.BestPossible;
				}

				// The first supported entry decides the answer: BestPossible if the list holds
				// more than one object, DropInHere for a single one. File records of other asset
				// types are skipped, and sub-records are judged by their parent file record.
				foreach( IDbObject o in db )
				{
					DbFileRecord r = o.Record as DbFileRecord;

					if (r != null)
					{
						if (!IsSupportedAssetType(r))
						{
							continue;
						}
						if( db.Count > 1 )
						{
							return EditorModelRanking.BestPossible;
						}

						return EditorModelRanking.DropInHere;
					}

					DbSubRecord sr = o.Record as DbSubRecord;
					if( sr != null )
					{
						DbRecord srSuperRecord = sr.SuperRecord;
						DbFileRecord fileRecord = srSuperRecord as DbFileRecord;

						if (IsSupportedAssetType(fileRecord))
						{
							if (db.Count > 1)
							{
								return EditorModelRanking.BestPossible;
							}

							return EditorModelRanking.DropInHere;
						}
					}
				}
			}

			// A string is accepted by hint: any hint containing "Movie" wins outright, and the
			// exact hint "File" makes the document manager classify the path as a sequence project
			// (BestPossible) or a DVD project (DropInHere).
			if( objData is string && !string.IsNullOrEmpty( Hint ) )
			{
				if( Hint.Contains( "Movie" ) )
				{
					return EditorModelRanking.BestPossible;
				}

				if( Hint == "File" )
				{
					string filename = objData as string;
					IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
					string docclassname;
					dm.QueryDocumentClass( filename, out docclassname );
					if( docclassname == ProjectFileTypes.SequenceProjectFileType )
					{
						return EditorModelRanking.BestPossible;
					}

					if( docclassname == ProjectFileTypes.DVDProjectFileType )
					{
						return EditorModelRanking.DropInHere;
					}
				}
			}

			// added to handle auto-cutcritic untitlted sequence scenario
			if( objData is uint? )
			{
				// A boxed uint passes the is uint? test, so this branch handles sequence document
				// ids. The document's root object must be a sequence, and hints containing
				// "Template" are refused.
				uint? seqId = objData as uint?;

				if( seqId != null )
				{
					IDocumentManager dm = PublicInterface.Get<IDocumentManager>();
					IDocument Seq = dm.GetDocument( seqId.Value );
					ISequence s = Seq.GetObject( Seq.RootObjectId ).As<ISequence>();
					if( s == null )
					{
						return EditorModelRanking.NoWay;
					}

					if( Hint == null || !Hint.Contains( "Template" ) )
					{
						return EditorModelRanking.BestPossible;
					}
					else
					{
						return EditorModelRanking.NoWay;
					}
				}
				else
				{
					return EditorModelRanking.BestPossible;
				}
			}

			// Only the first object in the selection is examined. A sequence with no effect, and a
			// hint that names none of the effect, pan-and-zoom, motion-track or montage-template
			// editors, is BestPossible. Any other sequence is DropInHere.
			if( objData is ObjectsInDocument )
			{
				ObjectsInDocument o = objData as ObjectsInDocument;
				IObjectSnapshot ios = o.Document.GetObject( o.AllObjects[0] );
				ISequence s = ios.As<ISequence>();

				if( s != null )
				{
					if( !( objData as IObjectsInDocument ).ContainsEffect
						&& ( Hint == null
							|| ( !Hint.Contains( "Effects" ) && !Hint.Contains( "PanAndZoom" ) && !Hint.Contains( "MotionTrack" ) && !Hint.Contains( "MontageTemplate" ) && !Hint.Contains( "Motion3DTrack" ) ) ) )
					{
						return EditorModelRanking.BestPossible;
					}

					return EditorModelRanking.DropInHere;
				}
			}
			// Everything else falls through to NoWay, including database lists in which no entry
			// passed IsSupportedAssetType.
			return EditorModelRanking.NoWay;
		}

		public bool CanOpenWhenAdded( object objData, string Hint )
		{
			return false;
		}

		public bool CanOpenFromContextMenu( object objData, string Hint )
		{
			return true;
		}

		public string DataName
		{
			get
			{
				return StringTranslator.GetString( "MovieEditor.Movie" );
			}
		}

		#endregion

		/// <summary>
		/// Handler for the Project editor command
		/// </summary>
		public static ModelCommand ImportProjectsCommand
		{
			get
			{
				return _importProjectsCommand;
			}
		}

		/// <summary>
		/// Movie projects and stop-motion projects are always registered as open-file filters. DVD
		/// projects are registered only when the product SKU matches the listed code. Without a
		/// desktop, none of the filters or the CurrentEditor listener are set up.
		/// </summary>
		public MovieEditorModelFactory()
		{
			_MovieCommand = new StateModelCommand( MovieCommandExec );

			_importProjectsCommand = new ModelCommand( ImportProjectsCommandExec );
			_newCommand = new ModelCommand( ExecuteNew );
			_recent1Command = new ModelCommand( ExecuteRecent1, ShowRecent1 );
			_recent2Command = new ModelCommand( ExecuteRecent2, ShowRecent2 );
			_recent3Command = new ModelCommand( ExecuteRecent3, ShowRecent3 );
			_recent4Command = new ModelCommand( ExecuteRecent4, ShowRecent4 );
			_recent5Command = new ModelCommand( ExecuteRecent5, ShowRecent5 );
			IDesktop d = PublicInterface.Get<IDesktop>();
			if( d != null )
			{
				d.PropertyChanged += new PropertyChangedEventHandler( OnDesktopPropertyChanged );
				IPixieHandler p = PublicInterface.Get<IPixieHandler>();
				IFolderSettingsInspectorControlPanelModel fscpm = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
				string folder = fscpm.MovieDocumentsFolder;
				// Filter strings follow the file-dialog form "label|patterns", and several
				// patterns are separated by a semicolon, as with the two extensions here.
				string filter = StringTranslator.GetString( "MNS.FilterASM" ) + "|*" + ProjectFileTypes.ProjectFileTypeExtended + ";*.axp";
				d.RegisterEditorOpenFileFilter( filter, folder, typeof( IMovieEditorModel ) );

				if( p.SKU == PixieSKUCode.kPixieSKUBlackDiamond )
				{
					folder = fscpm.DvdDocumentsFolder;
					filter = StringTranslator.GetString( "Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel" ) + "|*" + ProjectFileTypes.DVDFileTypeExtended;
					d.RegisterEditorOpenFileFilter( filter, folder, typeof( IDVDEditorModel ) );
				}

				IImporterControlPanelModel icpm = PublicInterface.Get<IImporterControlPanelModel>();
				folder = icpm.StopMotionProjectFullFolder;
				d.RegisterEditorOpenFileFilter( StringTranslator.GetString( "MNS.FilterStopMotion" ) + "|*" + ProjectFileTypes.ProjectStopMotionExt, folder, typeof( IMovieEditorModel ) );
			}
		}

		/// <summary>
		/// Handler for the Project editor command
		/// </summary>
		public static StateModelCommand MovieCommand
		{
			get
			{
				return _MovieCommand;
			}
		}

		/// <summary>
		/// An instance accessor for the same static command that MovieCommand returns.
		/// </summary>
		public StateModelCommand EditMovieCommand
		{
			get
			{
				return _MovieCommand;
			}
		}

		/// <summary>
		/// The delegate used in the main menu.
		/// </summary>
		public static void MovieCommandFun( object param )
		{
			MovieCommandExec( param );
		}

		#region IAsycInitModel Members
		/// <summary>
		/// Locks on the factory instance, which is the same object MovieCommandExec locks on when
		/// this instance is the registered factory. Each call runs at most one step and returns
		/// true once initialization is complete, so callers poll until they get true.
		/// </summary>
		public bool Initial()
		{
			lock( this )
			{
				return _Initial();
			}
		}
		#endregion

		private bool _Initial()
		{
			if( _Status == MovieEditorModelInitStatus.Complete )
			{
				return true;
			}

			switch( _Status )
			{
				case MovieEditorModelInitStatus.CreateModel:
					Initial_CreateModel();
					break;
				case MovieEditorModelInitStatus.CreateView:
					Initial_CreateView();
					break;
				case MovieEditorModelInitStatus.AddToDesktop:
					Initial_AddToDesktop();
					break;
			}
			return _Status == MovieEditorModelInitStatus.Complete;
		}

		/// <summary>
		/// If Create has already set a shared model, the view and desktop steps are skipped and
		/// initialization jumps to Complete.
		/// </summary>
		private void Initial_CreateModel()
		{
			if( _SingleEditorModel != null )
			{
				_Status = MovieEditorModelInitStatus.Complete;
				return;
			}

			MovieEditorModel mem = new MovieEditorModel();

			mem.BrowserModel.DisplaySmartMovie = true;

			// Crash in MediaManager while arming to audio track.

			mem.CreateCommandSequence( "MovieEditor Sequence", null );
			mem.objData = null;

			mem.Initialize( new MVCInfo() );

			_SingleEditorModel = mem;
			_Status = MovieEditorModelInitStatus.CreateView;

			// Reassigns the same model, and also hooks ShuttingDown and refreshes the command
			// state.
			SetSingleModel( mem );
		}

		private void Initial_AddToDesktop()
		{
			IDesktop d = PublicInterface.Get<IDesktop>();
			if( d != null )
			{
				// The editor is attached to the desktop without being shown; MovieCommandExec
				// later activates it.
				d.AddFullSizedEditorUIWithOutShow( _SingleEditorModel, _SingleEditorView );

				d.AddProjectNoteCommand( ( _SingleEditorModel as MovieEditorModel ).OpenProjectNoteCommand );

			}
			_Status = MovieEditorModelInitStatus.Complete;
		}

		private void Initial_CreateView()
		{
			IView view = ModelViewManager.GetView(
				_SingleEditorModel, new MvViewHint( MvExpertLevel.ExpertView ) );

			_SingleEditorView = view as IEditorView;

			_Status = MovieEditorModelInitStatus.AddToDesktop;
		}

		/// <summary>
		/// Runs in the menu command's context, finds the registered factory, and completes any
		/// unfinished initialization steps synchronously under the factory lock before activating
		/// anything.
		/// </summary>
		private static void MovieCommandExec( object param )
		{
			IMovieEditorModelFactory MemFactory = PublicInterface.Get<IMovieEditorModelFactory>();
			MovieEditorModelFactory mef = MemFactory as MovieEditorModelFactory;
			IDesktop Desktop = PublicInterface.Get<IDesktop>();
			if( Desktop != null )
			{
				lock( MemFactory )
				{
					while( mef._Status != MovieEditorModelInitStatus.Complete )
					{
						mef._Initial();
					}

					// The trace is logged only when the user is switching into the movie editor
					// from a DVD editor or from some other editor.
					if( Desktop.CurrentEditor is IDVDEditorModel || !( Desktop.CurrentEditor is MovieEditorModel ) )
					{
						UEIPAdapter.Trace( "Edit", "Choose" );
					}

					if( _SingleEditorModel != null )
					{
						// The GBMess marker brackets the activation and is disposed once the
						// application goes idle.
						GBMess m = new GBMess( DebugUser.Perf.Misc.OpenEditor, "Activate MovieEditor" );
						Desktop.ActivateEditor( _SingleEditorModel );
						GBMess.DisposeOnIdle( m );
					}
					else
					{
						// With no shared model, a new editor is requested with an empty collection
						// and the hint "Movie", which GetRanking ranks BestPossible.
						Desktop.OpenNewEditor( new System.Collections.ObjectModel.Collection<IDbObject>(), "Movie", false, null, false, null );
					}
				}
			}
		}

		/// <summary>
		/// Handles importing of Project stx files to asm files.
		/// </summary>
		private static void ImportProjectsCommandExec( object x )
		{
			IFolderSettingsInspectorControlPanelModel fs = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
			IProjectImporter importer = PublicInterface.Get<IProjectImporter>();

			// Without both the folder settings and the importer service, the command does nothing.
			if( fs != null && importer != null )
			{
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = "STX Files (*.stx)|*.stx";
				// Three registry locations are tried in order, and the first "File1" value that is
				// a string seeds the dialog. Registry.GetValue returns null for a missing key and
				// the default 0 for a missing value, so both checks are needed. If none is found,
				// the dialog starts in the movie documents folder.
				object recentFile = Microsoft.Win32.Registry.GetValue( @"HKEY_CURRENT_USER\Software\Pinnacle Systems\Studio 15\Recent File List", "File1", 0 );

				if( recentFile != null && recentFile is string )
				{
					ofd.FileName = ( string ) recentFile;
					ofd.InitialDirectory = Path.GetDirectoryName( ofd.FileName );
				}
				else
				{
					recentFile = Microsoft.Win32.Registry.GetValue( @"HKEY_CURRENT_USER\Software\Pinnacle Systems\Studio 14\Recent File List", "File1", 0 );

					if( recentFile != null && recentFile is string )
					{
						ofd.FileName = ( string ) recentFile;
						ofd.InitialDirectory = Path.GetDirectoryName( ofd.FileName );
					}
					else
					{
						recentFile = Microsoft.Win32.Registry.GetValue( @"HKEY_CURRENT_USER\Software\Pinnacle Systems\Studio 12\Recent File List", "File1", 0 );
						if( recentFile != null && recentFile is string )
						{
							ofd.FileName = ( string ) recentFile;
							ofd.InitialDirectory = Path.GetDirectoryName( ofd.FileName );
						}
						else
						{
							ofd.InitialDirectory = fs.MovieDocumentsFolder;
						}
					}
				}

				// Showing the modal dialog moves keyboard focus, so the focused element is saved
				// first and restored after the dialog closes.
				IInputElement focused = Keyboard.FocusedElement;
				DialogResult dr = ofd.ShowDialog();
				Keyboard.Focus( focused );

				if( dr == DialogResult.OK )
				{
					string sourcPath = ofd.FileName;
					string fileName = Path.GetFileNameWithoutExtension( sourcPath );
					// The destination keeps the source's base name in the movie documents folder.
					// For example, "Trip.stx" becomes "Trip" plus the project extension.
					string destPath = Path.Combine( fs.MovieDocumentsFolder, fileName + ProjectFileTypes.ProjectFileTypeExtended );
					string caption, msgFormat;

					if( File.Exists( destPath ) )
					{
						caption = StringTranslator.GetString( "MNS.ProjectOImportCaption" );
						msgFormat = StringTranslator.GetString( "MNS.ProjectOImportMessage" );
						MessageBoxResult whatToDo = BraverenMessageBox.Show(
							Application.Current.MainWindow,
							string.Format( msgFormat, Path.GetFileName( destPath ) ),
							caption,
							MessageBoxButton.YesNo );

						// Yes keeps destPath, so the import writes over the existing file. No asks
						// FileUtil.AutonameFile for another name built with the "({0})" pattern.
						if( whatToDo == MessageBoxResult.No )
						{
							destPath = FileUtil.AutonameFile( destPath, "({0})" );
						}
					}

					// A successful import opens the new project in the movie editor; a failed one
					// shows an error box and opens nothing.
					if( importer.Import( sourcPath, destPath ) )
					{
						EditorHelper.FireMovieEditor( destPath );
					}
					else
					{
						string caption1 = StringTranslator.GetString( "MNS.ProjectOImportError" );
						string msgFormat1 = StringTranslator.GetString( "MNS.ProjectOImportError" );
						BraverenMessageBox.Show(
							Application.Current.MainWindow,
							msgFormat1,
							caption1,
							MessageBoxButton.OK );
					}
				}
			}
		}

		/// <summary>
		/// Unhooks itself so the closing model is not kept alive by the static handler, clears the
		/// shared slot, and sets MovieCommand.State to false through the refresh.
		/// </summary>
		private static void OnSingleEditorModelShuttingDown( object sender, ModelShuttingDownEventArgs e )
		{
			IModel m = sender as IEditorModel;
			m.ShuttingDown -= new ModelShuttingDownEventHandler( OnSingleEditorModelShuttingDown );
			_SingleEditorModel = null;

			RefreshCurrentEditor();
		}

		/// <summary>
		/// The refresh runs before the handler is attached, so MovieCommand.State already reflects
		/// the new model.
		/// </summary>
		private void SetSingleModel( IEditorModel em )
		{
			_SingleEditorModel = em;
			if( _SingleEditorModel != null )
			{
				RefreshCurrentEditor();

				_SingleEditorModel.ShuttingDown += new ModelShuttingDownEventHandler( OnSingleEditorModelShuttingDown );
			}
		}

		/// <summary>
		/// Only changes to CurrentEditor affect MovieCommand.State; all other property changes are
		/// ignored.
		/// </summary>
		private void OnDesktopPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if( e.PropertyName == "CurrentEditor" )
			{
				RefreshCurrentEditor();
			}
		}

		/// <summary>
		/// State becomes true only when the shared model is the desktop's current editor. When
		/// another editor is current, a shared MovieEditorModel gets SuspendClosed set. State is
		/// false with no shared model or no desktop.
		/// </summary>
		private static void RefreshCurrentEditor()
		{
			if( _SingleEditorModel != null )
			{
				IDesktop Desktop = PublicInterface.Get<IDesktop>();
				if( Desktop != null )
				{
					if( _SingleEditorModel == Desktop.CurrentEditor )
					{
						_MovieCommand.State = true;
						return;
					}
					else
					{
						if( _SingleEditorModel is MovieEditorModel )
						{
							( _SingleEditorModel as MovieEditorModel ).SuspendClosed = true;
						}
					}
				}
			}

			_MovieCommand.State = false;
		}

		#region New command

		private static ModelCommand _newCommand;

		public static ICommand NewCommand
		{
			get
			{
				return _newCommand;
			}
		}

		/// <summary>
		/// Makes the same empty-collection, "Movie"-hint request that MovieCommandExec uses when no
		/// shared model exists.
		/// </summary>
		private void ExecuteNew( object parameter )
		{
			IDesktop Desktop = PublicInterface.Get<IDesktop>();
			Desktop.OpenNewEditor( new System.Collections.ObjectModel.Collection<IDbObject>(), "Movie", false, null, false, null );
		}

		#endregion New command

		#region Recent Command

		/// <summary>
		/// Each command pairs ExecuteRecentN with ShowRecentN, and ShowRecentN works as the
		/// command's can-execute check on the menu item passed in.
		/// </summary>
		private static ModelCommand _recent1Command;
		private static ModelCommand _recent2Command;
		private static ModelCommand _recent3Command;
		private static ModelCommand _recent4Command;
		private static ModelCommand _recent5Command;
		public static ICommand Recent1Command
		{
			get
			{
				return _recent1Command;
			}
		}

		public static ICommand Recent2Command
		{
			get
			{
				return _recent2Command;
			}
		}

		public static ICommand Recent3Command
		{
			get
			{
				return _recent3Command;
			}
		}

		public static ICommand Recent4Command
		{
			get
			{
				return _recent4Command;
			}
		}

		public static ICommand Recent5Command
		{
			get
			{
				return _recent5Command;
			}
		}

		private bool ShowRecent1( object param )
		{
			return DisplayRecent( 1, param as MenuItem );
		}

		private bool ShowRecent2( object param )
		{
			return DisplayRecent( 2, param as MenuItem );
		}

		private bool ShowRecent3( object param )
		{
			return DisplayRecent( 3, param as MenuItem );
		}

		private bool ShowRecent4( object param )
		{
			return DisplayRecent( 4, param as MenuItem );
		}

		private bool ShowRecent5( object param )
		{
			return DisplayRecent( 5, param as MenuItem );
		}

		/// <summary>
		/// On success the menu header gets an access-key underscore, so slot 2 holding
		/// "C:\p\Trip.axp" shows "_2 Trip.axp". Visibility is only ever set to Visible here; a
		/// false result just reports that the command cannot run.
		/// </summary>
		private bool DisplayRecent( uint Recent, MenuItem mi )
		{
			string filename;
			if( JalreVia.GetRecentFile( Recent, out filename ) && mi != null && !String.IsNullOrEmpty( filename ) )
			{
				String shortname = System.IO.Path.GetFileName( filename );
				mi.Header = string.Format( "_{0} {1}", Recent, shortname );
				mi.Visibility = Visibility.Visible;
				return true;
			}
			return false;
		}

		private void ExecuteRecent1( object parameter )
		{
			LoadRecent( "Recent1" );
		}

		private void ExecuteRecent2( object parameter )
		{
			LoadRecent( "Recent2" );
		}

		private void ExecuteRecent3( object parameter )
		{
			LoadRecent( "Recent3" );
		}

		private void ExecuteRecent4( object parameter )
		{
			LoadRecent( "Recent4" );
		}

		private void ExecuteRecent5( object parameter )
		{
			LoadRecent( "Recent5" );
		}

		/// <summary>
		/// Reads the path from the "Movie" settings section under the given key, defaulting to "".
		/// An empty or stale entry fails File.Exists, and the stored path, even an empty one, is
		/// shown as the message text.
		/// </summary>
		private void LoadRecent( string key )
		{
			ISettings settings = PublicInterface.Get<ISettings>();

			if( settings != null )
			{
				string recentFolder = "Movie";
				string filename = settings.ReadSettingString( recentFolder, key, "" );
				if( System.IO.File.Exists( filename ) )
				{
					EditorHelper.FireEditor( filename );
				}
				else
				{
					string caption = StringTranslator.GetString( "MNS.ProjectNotFound" );
					string msgFormat = filename;

					BraverenMessageBox.Show(
						Application.Current.MainWindow,
						msgFormat,
						caption,
						MessageBoxButton.OK );
				}
			}
		}

		#endregion Recent Command

	}

	/// <summary>
	/// A plain value pair of a file name and a position, filled only through the constructor.
	/// </summary>
	struct SnapshotDetails
	{
		public SnapshotDetails( string fileName, double pos )
		{
			FileName = fileName;
			Position = pos;
		}
		public string FileName;
		public double Position;
	}
}
