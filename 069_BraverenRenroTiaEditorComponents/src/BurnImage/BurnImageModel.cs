/*
 * Keeps the state of a disc-burning dialog: one source list per BurnImageType, exposed through
 * ActiveSourceList, plus the device writers reported by an IExportDeviceAccess. Initialize must
 * run first, because it fetches the error handler and device access that StartBurning,
 * CancelBurning and Shutdown use. OpenSource asks the view for paths through PathRequest and adds
 * sized items, while StartBurning hooks the selected writer's Update, ExportEnded and DisplayError
 * events and starts the write. Writer callbacks are marshalled to the dispatcher of the
 * constructing thread, and State goes from Ready to Burning, possibly to CancellingBurn, and back
 * to Ready once ExportEnded arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api.Export;
using Braveren.RenroTia.EditorComponents.Export.ExportDVD;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage
{
	public class BurnImageModel : Model, IBurnImageModel
	{
		#region Private Data
		// Burn image properties 
		private BurnImageType _burnImageType;
		/// <summary>
		/// Each burn type keeps its own list, so switching BurnImageType keeps the entries of the
		/// other types.
		/// </summary>
		private readonly ObservableCollection<ISourceItem> _dataDiskSourceList;
		private readonly ObservableCollection<ISourceItem> _videoTsSourceList;
		private readonly ObservableCollection<ISourceItem> _isoSourceList;
		
		// Burn disk properties
		private IExportDeviceAccess _deviceAccess;
		/// <summary>
		/// Starts as an empty array rather than null, so the Length checks in StartBurning work
		/// even before any device list has been read.
		/// </summary>
		private IExportDeviceWriter[] _exportDeviceWriterList = new IExportDeviceWriter[0];
		/// <summary>
		/// Index into ExportDeviceWriterList, set to -1 when no writer exists; StartBurning rejects
		/// any value outside the array.
		/// </summary>
		private int _selectedExportDeviceWriterIndex;
		private string _burntDiskName;
		private double _progressBurningDisk;
		private string _progressStatus;
		private bool _progressBlinking;
		private BurnImageState _state = BurnImageState.Ready;
		// Additional properties 
		private Dispatcher _dispatcher;
		private IErrorHandler _errorHandler;
		private ObjectLocalizationConverter _updateArgsLocalizationConverter;
		private bool _isEjectAfterBurningRequired;
		private bool _isClosingDialogAfterBurningRequired;
		private string _defaultDiskName;
		#endregion
		
		#region Constructor
		public BurnImageModel()
		{
			// Also used as the disk name whenever BurntDiskName is null or empty at burn time.
			DefaultDiskName = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.BurnImage.BurnImageModel.DefaultDiskName");
			_updateArgsLocalizationConverter = new ObjectLocalizationConverter(LocalizationHelper.GetLocalizationDictionaryUri(this.GetType()));
			
			// All three lists share one handler, so item hooks and size notifications work the
			// same whichever list changes.
			_isoSourceList = new ObservableCollection<ISourceItem>();
			_isoSourceList.CollectionChanged += OnPrimaryCollectionChanged;
			
			_videoTsSourceList  = new ObservableCollection<ISourceItem>();
			_videoTsSourceList.CollectionChanged += OnPrimaryCollectionChanged;

			_dataDiskSourceList = new ObservableCollection<ISourceItem>();
			_dataDiskSourceList.CollectionChanged += OnPrimaryCollectionChanged;
			
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Hooks removed and added items so IsSelected and Size changes reach
		/// OnSourceItemPropertyChanged, then announces the list and its size even if the changed
		/// list is not the active one.
		/// </summary>
		private void OnPrimaryCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (ISourceItem item in e.OldItems)
					item.PropertyChanged -= OnSourceItemPropertyChanged;
			if (e.NewItems != null)
				foreach (ISourceItem item in e.NewItems)
					item.PropertyChanged += OnSourceItemPropertyChanged;
			OnPropertyChanged("ActiveSourceList");
			OnPropertyChanged("ActiveSourceListSize");
		}
		#endregion 

		#region Burn image properties
        public BurnImageType BurnImageType
		{
			get { return _burnImageType; }
			set
			{
				if (_burnImageType != value)
				{
					_burnImageType = value;
					// Changing the type switches which list ActiveSourceList returns, so both
					// derived properties are announced.
					OnPropertyChanged("ActiveSourceList");
					OnPropertyChanged("ActiveSourceListSize");
					OnPropertyChanged("BurnImageType");
				}
			}
		}

		public ObservableCollection<ISourceItem> ActiveSourceList
		{
			get
			{
				switch (BurnImageType)
				{
					case BurnImageType.DataDisk: return _dataDiskSourceList;
					case BurnImageType.VideoTs: return _videoTsSourceList;
					case BurnImageType.Iso: return _isoSourceList;
					// Any BurnImageType other than the three handled yields null.
					default: return null;
				}
			}
		}
		public long ActiveSourceListSize
		{
			// Sum of the item sizes, for example items of 700 and 300 give 1000; an empty list
			// gives 0.
			get { return ActiveSourceList.Select(si => si.Size).Sum(); }
		}
		#endregion 

		#region DVD properties
		// burn device properties
		public IExportDeviceWriter[] ExportDeviceWriterList
		{
			get { return _exportDeviceWriterList; }
			private set
			{
				// Compares array references; UpdateExportDeviceWriterList always builds a new
				// array, so each device update raises the notification.
				if (_exportDeviceWriterList != value)
				{
					_exportDeviceWriterList = value;
					OnPropertyChanged("ExportDeviceWriterList");
				}
			}
		}

		public int SelectedExportDeviceWriterIndex
		{
			get { return _selectedExportDeviceWriterIndex; }
			set
			{
				if (_selectedExportDeviceWriterIndex != value)
				{
					_selectedExportDeviceWriterIndex = value;
					OnPropertyChanged("SelectedExportDeviceWriterIndex");
				}
			}
		}

		/// <summary>
		/// Name of the burn disk
		/// </summary>
		public string BurntDiskName
		{
			get { return _burntDiskName; }
			set
			{
				if (_burntDiskName != value)
				{
					_burntDiskName = value;
					OnPropertyChanged("BurntDiskName");
				}
			}
		}

		/// <summary>
		/// True if text is blinking (while processing an error)
		/// </summary>
		public bool ProgressBlinking
		{
			get { return _progressBlinking; }
			private set
			{
				if (_progressBlinking != value)
				{
					_progressBlinking = value;
					OnPropertyChanged("ProgressBlinking");
				}
			}
		}

		/// <summary>
		/// Progress info about burning disk 
		/// </summary> 
		public string ProgressStatus
		{
			get { return _progressStatus; }
			private set
			{
				if (_progressStatus != value)
				{
					_progressStatus = value;
					OnPropertyChanged("ProgressStatus");
				}
			}
		}

		public double ProgressBurningDisk
		{
			get { return _progressBurningDisk; }
			private set
			{
				if (_progressBurningDisk != value)
				{
					_progressBurningDisk = value;
					OnPropertyChanged("ProgressBurningDisk");
				}
			}
		}

		/// <summary>
		/// Burn image model state
		/// </summary>
		public BurnImageState State
		{
			get { return _state; }
			private set
			{
				if (_state != value)
				{
					_state = value;
					OnPropertyChanged("State");
				}
			}
		}

        public bool IsEjectAfterBurningRequired
        {
            get { return _isEjectAfterBurningRequired; }
            set 
            {
                if (_isEjectAfterBurningRequired != value)
                {
                    _isEjectAfterBurningRequired = value;
                    OnPropertyChanged("IsEjectAfterBurningRequired");
                }
            }
        }

		public bool IsClosingDialogAfterBurningRequired
		{
			get { return _isClosingDialogAfterBurningRequired; }
			set
			{
				if (_isClosingDialogAfterBurningRequired != value)
				{
					_isClosingDialogAfterBurningRequired = value;
					OnPropertyChanged("IsClosingDialogAfterBurningRequired");
				}
			}
		}
		#endregion
		
		#region Additional properties
        public string DefaultDiskName
        {
			get { return _defaultDiskName; }
			private set
			{
				if (_defaultDiskName != value)
				{
					_defaultDiskName = value;
					OnPropertyChanged("DefaultDiskName");
				}
			}
        }
		#endregion
		
		#region MV Framework Members
		public string Description
		{
			get { return "Burn image model"; }
		}
		
		/// <summary>
		/// Using this method, listeners can be installed, the model can read its preferences 
		/// or get a service instance it will need later on.
		/// </summary>
		public override void Initialize(MVCInfo info)
		{
			// Order matters: the error handler and device access are fetched here and used later,
			// so these calls must precede any burn or shutdown.
			_errorHandler = PublicInterface.Get<IErrorHandler>();
			if (_errorHandler == null)
				throw new InvalidOperationException("IErrorHandler implementation is not found");

		    // Try load device writers. If there is no devices, method call throws exception
		    var exportModuleManager = PublicInterface.Get<IExportModuleManager>();
		    if (exportModuleManager == null)
		        throw new InvalidOperationException("Cannot get implementation of IExportModuleManager");
		    try
            {
		        // Any exception from GetDeviceAccess is swallowed and a FakeDeviceAccess is used
		        // instead, while a null return still throws below.
		        _deviceAccess = exportModuleManager.GetDeviceAccess();
		    }
		    catch (Exception)
		    {
		        _deviceAccess = new FakeDeviceAccess();
		    }
			if (_deviceAccess == null)
				throw new InvalidOperationException("Cannot get implementation of IExportDeviceAccess");
			// Subscribed before the first list read; later device changes refresh the writer list
			// through the dispatcher.
			_deviceAccess.StateChanged += _deviceAccess_StateChanged;

			UpdateExportDeviceWriterList(_deviceAccess);

			BurntDiskName = DefaultDiskName;
			// Assigned to the field directly, so no State change notification is raised here.
			_state = BurnImageState.Ready;
			
			base.Initialize(info);
		}

		/// <summary>
		/// Shuts downs the model. MV framework will call this method to allow the concrete model class to do some final work.
		/// A model may allow or prevent shutdown. In the case of preventing shutdown, this method must return false.
		/// If all models return true, shutdown will continue.
		/// </summary>
		/// <returns>True if shutdown is allowed, false otherwise.</returns>
		public override bool Shutdown()
		{
			// Assumes Initialize succeeded; _deviceAccess is only set there.
			_deviceAccess.StateChanged -= _deviceAccess_StateChanged;
			_deviceAccess.Dispose();

			return base.Shutdown();
		}
		#endregion

		#region IBurnImageModel Members
		/// <summary>
		/// Part of IBurnImageModel.
		/// Requests source paths and adds them to the current source list.
		/// </summary>
		public void OpenSource()
		{
			// Gets an empty list when no handler is attached or VIDEO_TS validation fails, so
			// nothing is added.
			var pathes = OnPathRequest(BurnImageType);
			foreach (var path in pathes)
			{
				var si = new SourceItem(path, ActiveSourceList);
				if (!String.IsNullOrEmpty(path))
				{
					// VIDEO_TS and ISO hold one source, so the list is cleared before each
					// non-empty path; with paths A then B only B remains.
					if (BurnImageType == BurnImageType.VideoTs || BurnImageType == BurnImageType.Iso)
						ActiveSourceList.Clear();
					// Duplicates are judged by the equality SourceItem defines, and the size is
					// computed only for items actually added.
					if (!ActiveSourceList.Contains(si))
					{
						si.Size = FileUtil.GetPathSize(si.FullPath);
						ActiveSourceList.Add(si);
					}
				}
			}			
		}

		private void OnSourceItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsSelected") OnSelectionChanged();
			if (e.PropertyName == "Size") OnPropertyChanged("ActiveSourceListSize");
		}
		
		/// <summary>
		/// Part of IBurnImageModel.
		/// Removes selected items in current source list.
		/// </summary>
		public void RemoveSelected()
		{
			// Snapshot taken first, because removing from the collection while enumerating it
			// would throw.
			var sourceItems = ActiveSourceList.Where(si => si.IsSelected).ToList();
			foreach (var sourceItem in sourceItems)
				ActiveSourceList.Remove(sourceItem);
		}

		/// <summary>
		/// Part of IBurnImageModel.
		/// Removes all items in current source list.
		/// </summary>
		public void RemoveAll()
		{
			// Items are removed one at a time instead of Clear, since only Remove notifications
			// carry OldItems and let OnPrimaryCollectionChanged unhook each item.
			var sourceItems = ActiveSourceList.ToList();
			foreach (var sourceItem in sourceItems)
				ActiveSourceList.Remove(sourceItem);
		}

		/// <summary>
		/// Part of IBurnImageModel.
		/// Starts burning process.
		/// </summary>
		public void StartBurning()
		{
			// Validate arguments
			if (SelectedExportDeviceWriterIndex < 0 || SelectedExportDeviceWriterIndex >= ExportDeviceWriterList.Length)
			{
				// Invalid index: logged, and ResetBurnButtonEnabled is raised, as on every path
				// here that does not start a burn.
				var msg = String.Format("Internal error. SelectedExportDeviceWriterIndex is {0}. ExportDeviceWriterList.Length is {1}",
					SelectedExportDeviceWriterIndex, ExportDeviceWriterList.Length);
				ExportDebug.Write(ExportDebugLevel.Error, msg);
				OnPropertyChanged("ResetBurnButtonEnabled");
				return;
			}
			// An empty source list is reported to the user in a modal dialog.
			if (ActiveSourceList.Count == 0)
			{
				_errorHandler.ReportModalError(null, "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/SelectActiveSourceMessage"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"));
				OnPropertyChanged("ResetBurnButtonEnabled");
				return;
			}

			// Start burning
			var writer = ExportDeviceWriterList[SelectedExportDeviceWriterIndex];
			ProgressBurningDisk = 0.0;
			var result = false;
			// Events are hooked before the write call so updates raised during it are received;
			// they are unhooked again below if the write does not start.
			BindWriterState(writer);

			try
			{
				switch (BurnImageType)
				{
					case BurnImageType.DataDisk:
						// A data disk burns every path in the list, using DefaultDiskName when no
						// name was entered.
						if(ActiveSourceList.Count > 0 && GetSpaceIsEnough(writer))
							result = writer.WriteData(ActiveSourceList.Select(si => si.FullPath).ToList(), String.IsNullOrEmpty(BurntDiskName) ? DefaultDiskName : BurntDiskName, IsEjectAfterBurningRequired);
						break;
					case BurnImageType.VideoTs:
						if (CheckActiveSourceListContainsSingleElement() && GetSpaceIsEnough(writer))
						{
							// A 64-bit process passes the parent of the selected folder, e.g.
							// C:\Movie\VIDEO_TS becomes C:\Movie; a path without a backslash makes
							// Substring throw, which the catch below reports.
							if (Environment.Is64BitProcess)
							{
								var folderWithVideoTs = ActiveSourceList.Select(si => si.FullPath).Single();
								result = writer.WriteFolder(folderWithVideoTs.Substring(0, folderWithVideoTs.LastIndexOf('\\')), String.IsNullOrEmpty(BurntDiskName) ? DefaultDiskName : BurntDiskName, IsEjectAfterBurningRequired);
							}
							else
							{
								// A 32-bit process passes the selected folder itself.
								result = writer.WriteFolder(ActiveSourceList.Select(si => si.FullPath).Single(), String.IsNullOrEmpty(BurntDiskName) ? DefaultDiskName : BurntDiskName, IsEjectAfterBurningRequired);
							}
						}
						break;
					case BurnImageType.Iso:
						if (CheckActiveSourceListContainsSingleElement() && GetSpaceIsEnough(writer))
							result = writer.WriteImage(ActiveSourceList.Select(si => si.FullPath).Single(), IsEjectAfterBurningRequired);
						break;
				}
			}
			catch (Exception ex)
			{
				// After an exception result is still false, so the writer is unhooked below as
				// well.
				OnPropertyChanged("ResetBurnButtonEnabled");
				_errorHandler.ReportModalError(null, "Export", ex.Message, LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Error"));
			}

			// Only a true result from the writer moves the model to Burning.
			if (result == false)
			{
				UnbindWriterState(writer);
				OnPropertyChanged("ResetBurnButtonEnabled");
			}
			else State = BurnImageState.Burning;
			
		}
		
		private bool GetSpaceIsEnough(IExportDeviceWriter deviceWriter)
		{
			return true;
		}

		/// <summary>
		/// Part of IBurnImageModel.
		/// Cancels burning process.
		/// </summary>
		/// <returns>Returns true if cancelled, false otherwise</returns>
		public bool CancelBurning()
		{
			// Cancelling is only valid while burning; any other state is logged and refused.
			if (State != BurnImageState.Burning)
			{
				var msg = String.Format("Internal error. State is {0}. Expected to be {1}", State, BurnImageState.Burning);
				ExportDebug.Write(ExportDebugLevel.Error, msg);
				return false;
			}
			else if (OnAskCancelBurningRequest() && State == BurnImageState.Burning)
			{
				// State is checked again after the confirmation, so a burn that ended while the
				// question was open is not marked as cancelling; the next writer_Update then
				// requests the stop.
				State = BurnImageState.CancellingBurn;
				return true;
			}
			return false;
		}

		private bool CheckActiveSourceListContainsSingleElement()
		{
			// VIDEO_TS and ISO burns need exactly one source; zero or several items are logged and
			// block the write.
			if (ActiveSourceList.Count == 0 || ActiveSourceList.Count > 1)
			{
				var msg = String.Format("ActiveSourceList.Count is {0}", ActiveSourceList.Count);
				ExportDebug.Write(ExportDebugLevel.Error, msg);
				return false;
			}
			return true;
		}

		private void BindWriterState(IExportDeviceWriter writer)
		{
			writer.Update += writer_Update;
			writer.ExportEnded += writer_ExportEnded;
			writer.DisplayError += writer_DisplayError;
		}

		private void UnbindWriterState(IExportDeviceWriter writer)
		{
			writer.Update -= writer_Update;
			writer.ExportEnded -= writer_ExportEnded;
			writer.DisplayError -= writer_DisplayError;
		}

		private void writer_DisplayError(object sender, DisplayErrorEventArgs e)
		{
			// Invoke is synchronous, so the writer's thread waits until DisplayError subscribers
			// have run on the dispatcher thread.
			_dispatcher.Invoke((Action)(() => { if (DisplayError != null) DisplayError(this, e); }));
		}

		private void writer_ExportEnded(object sender, ExportEndedEventArgs e)
		{
			// Called from a writer thread, the handler re-enters itself on the dispatcher thread
			// and returns.
			if (!_dispatcher.CheckAccess())
			{
				_dispatcher.Invoke(new Action<Object, ExportEndedEventArgs>(writer_ExportEnded), sender, e);
				return;
			}

			var writer = sender as IExportDeviceWriter;
			if (writer == null)
			{
				var msg = String.Format("Internal error in writer_ExportEnded. Writer cannot be null");
				ExportDebug.Write(ExportDebugLevel.Error, msg);
				return;			
			}
			// Unhooked first so no further writer events reach the model once the burn is over.
			UnbindWriterState(writer);
			
			// An unexpected state is only logged; the reset below still runs.
			if (State != BurnImageState.Burning && State != BurnImageState.CancellingBurn)
			{
				var msg = String.Format("Internal error. State is {0}. Expected to be {1} or {2}",
				                                   State, BurnImageState.Burning, BurnImageState.CancellingBurn);
				ExportDebug.Write(ExportDebugLevel.Error, msg);
			}
			ProgressBurningDisk = 0.0;
			ProgressStatus = string.Empty;
			// Both flags are taken before State is reset to Ready, since they decide the closing
			// behaviour below.
			var dialogFinished = State == BurnImageState.Burning;
			var dialogCancelled = State == BurnImageState.CancellingBurn;
			State = BurnImageState.Ready;

            // On success the dialog closes if requested, and the finished message appears only for
            // a burn not being cancelled; a failed burn closes the dialog only when it was being
            // cancelled and closing is requested.
            if (e.Succeed)
            {
				if (IsClosingDialogAfterBurningRequired)
					OnCloseDialogRequest();
                if (dialogFinished)
					BraverenMessageBox.Show(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/BurnProcessFinishedMessage"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (dialogCancelled && IsClosingDialogAfterBurningRequired)
				OnCloseDialogRequest();
            
		}


		/// <summary>
		/// Invoked every time the internal export process changes busy state
		/// </summary>
		private void writer_Update(object sender, UpdateEventArgs e)
		{
			// While cancelling, progress is no longer shown and each update asks the writer to
			// stop instead.
			if (State != BurnImageState.CancellingBurn)
			{
				_dispatcher.Invoke(new Action(() =>
				{
					// Permille is turned into a percentage: 455 becomes 45.5.
					ProgressBurningDisk = (double) e.Permille/10;
					ProgressStatus = e.Text;
					// Blinking is on only for the disc error stage and is switched off by any
					// other update.
					ProgressBlinking = (e.Stage == UpdateEventArgs.UpdateEventArgsStage.DiscStatus_Error);
				}));
			}
			else
			{
				e.CancelTransform = true;
			}
		}


		private void _deviceAccess_StateChanged(object sender, EventArgs e)
		{
			// BeginInvoke queues the refresh without blocking the thread that raised StateChanged.
			_dispatcher.BeginInvoke(new Action<IExportDeviceAccess>((da) => UpdateExportDeviceWriterList(da)), _deviceAccess);
		}

		private void UpdateExportDeviceWriterList(IExportDeviceAccess da)
		{
			var list = da.DeviceWriters.ToList();
			ExportDeviceWriterList = list.ToArray();
			// Every refresh reselects the first writer, or -1 when the list is empty; two writers
			// give 0.
			SelectedExportDeviceWriterIndex = ExportDeviceWriterList.Length != 0 ? 0 : -1;
		}

		private bool PathValidation(List<string> pathes)
		{
			// Only VIDEO_TS paths are checked; every other type passes unchecked.
			if (BurnImageType == BurnImageType.VideoTs)
			{
				bool validationResult = false;
				if (pathes != null && pathes.Count > 0)
				{
					// Only the first path is checked, and it must be a VIDEO_TS or BDMV folder; a
					// null or empty list fails without a message.
					validationResult = ExportUtils.IsVideoTSFolder(pathes[0]) || ExportUtils.IsBDMVFolder(pathes[0]);
					if(!validationResult)
						_errorHandler.ReportModalError(null, "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/VideoTSMessage"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"));
				}
				
				return validationResult;
			}
			else
				return true;
		}
		#endregion

		#region Public Events
		/// <summary>
		/// Event asks view to set path to be imported
		/// </summary>
		public event EventHandler<PathRequestEventArgs> PathRequest;
		private List<string> OnPathRequest(BurnImageType burnImageType)
		{
			if (PathRequest != null)
			{
				PathRequestEventArgs args = new PathRequestEventArgs(burnImageType);
				PathRequest(this, args);
				// The view fills PathsReturn during the synchronous event call, so it is read
				// right after raising PathRequest.
				if (PathValidation(args.PathsReturn))
					return args.PathsReturn;
			}
			return new List<string>();
		}

		/// <summary>
		/// Event informs that the selection of source items has changed
		/// </summary>
		public event EventHandler SelectionChanged;
		private void OnSelectionChanged()
		{
			if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Event asks to close dialog without sending any DataObject to the Foundation.
		/// </summary>
		public event EventHandler CloseDialogRequest;
		private void OnCloseDialogRequest()
		{
			if (CloseDialogRequest != null) CloseDialogRequest(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks the user to confirm cancelling the burning process.
		/// </summary>
		/// <returns>Returns true if confirmed, false otherwise</returns>
		private bool OnAskCancelBurningRequest()
		{
			// The question defaults to No, and only an explicit Yes confirms cancelling.
			var mbr = _errorHandler.ReportModalError(null, "Export", LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/CancelBurnProcessMessage"), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"), ErrorModalOptions.YesNo, ErrorModalResponse.No);
			return mbr == ErrorModalResponse.Yes;
		}

		/// <summary>
		/// Event informs about an error
		/// </summary>
		public event EventHandler<DisplayErrorEventArgs> DisplayError;
		#endregion
	}
}
