/*
 * Tracks how much space a disc export needs and which writer it goes to. Initialize finds the
 * parent export model and the transformer service, subscribes to document changes and device state
 * changes, fills the writer list and takes a first space estimate; Shutdown removes both
 * subscriptions. Every space figure comes from the cached estimate and from either the selected
 * writer's medium or, without one, the selected target size. RaiseSpaceChanged announces all of
 * these figures together whenever any input moves. Disc names are stored per pair of preset id and
 * transformer name, so switching back to a format brings back the name typed for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Model of a disc export: the disc writers, the target disc size, the disc name (kept per
    /// preset and transformer) and the space the export needs against the space the disc has.
    /// </summary>
    public class ExportDVDModel : Model, IExportDVDModel
    {
        /// <summary>
        /// Decimal bytes of one unit of a target size type's value (megabytes).
        /// </summary>
        private const ulong SizeUnit = 1000000;

        /// <summary>
        /// Captured on the creating thread so that device events arriving on other threads can be
        /// marshalled back before the writer collection is touched.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private IExportModel _exportModel;
        private ITransformerService _transformerService;
        private IExportDeviceAccess _deviceAccess;
        private IDiskSpaceEstimation _estimation;
        /// <summary>
        /// The preset disc sizes; each value counts in SizeUnit bytes.
        /// </summary>
        private readonly ObservableCollection<ExportParameterValue> _targetSizeTypes = new ObservableCollection<ExportParameterValue>();
        private readonly ObservableCollection<IExportDeviceWriter> _exportDeviceWriters = new ObservableCollection<IExportDeviceWriter>();
        /// <summary>
        /// Holds one entry per preset and transformer pair the user has named. Entries are never
        /// removed while the model lives.
        /// </summary>
        private readonly List<SavedDiscName> _savedDiscNames = new List<SavedDiscName>();
        private ExportParameterValue _selectedTargetSizeType;
        private IExportDeviceWriter _selectedExportDeviceWriter;

        public ExportDVDModel()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            // For example, 4700 means 4,700,000,000 bytes. The first entry, the single-layer DVD,
            // is selected by default.
            _targetSizeTypes.Add(new ExportParameterValue("DVD 4.7 GB", 4700));
            _targetSizeTypes.Add(new ExportParameterValue("DVD 8.5 GB", 8500));
            _targetSizeTypes.Add(new ExportParameterValue("BD 25 GB", 25000));
            _targetSizeTypes.Add(new ExportParameterValue("BD 50 GB", 50000));
            _selectedTargetSizeType = _targetSizeTypes[0];
        }

        public string Description
        {
            get { return "Export disc model"; }
        }

        #region IModel

        public override void Initialize(MVCInfo info)
        {
            // This model needs the export model's document events and its format model, so it
            // fails early when it is not nested under one.
            _exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
            if (_exportModel == null)
                throw new InvalidOperationException("Can't get ExportModel");
            _exportModel.ExportDocumentChanged += OnExportDocumentChanged;
            _transformerService = PublicInterface.Get<ITransformerService>();
            IExportModuleManager moduleManager = PublicInterface.Get<IExportModuleManager>();
            // Without the engine's device access the fake one is used, so the view opens with no
            // writer.
            try
            {
                _deviceAccess = moduleManager == null ? null : moduleManager.GetDeviceAccess();
            }
            catch (Exception)
            {
                _deviceAccess = null;
            }
            if (_deviceAccess == null)
                _deviceAccess = new FakeDeviceAccess();
            // The handler is attached after the fallback, so the fake access also gets one and
            // Shutdown always has one to remove.
            _deviceAccess.StateChanged += OnDeviceAccessStateChanged;
            // The writer list, the selection and the estimate are all set before base.Initialize
            // runs.
            UpdateDeviceWriters();
            UpdateEstimation();
            base.Initialize(info);
        }

        public override bool Shutdown()
        {
            // The null checks allow Shutdown after a failed or missing Initialize.
            if (_exportModel != null)
                _exportModel.ExportDocumentChanged -= OnExportDocumentChanged;
            if (_deviceAccess != null)
                _deviceAccess.StateChanged -= OnDeviceAccessStateChanged;
            return base.Shutdown();
        }

        #endregion

        #region Sizes

        public ExportParameterValue SelectedTargetSizeType
        {
            get { return _selectedTargetSizeType; }
            set { SelectTargetSizeType(value); }
        }

        public ObservableCollection<ExportParameterValue> TargetSizeTypes
        {
            get { return _targetSizeTypes; }
        }

        public bool IsEnoughSpace
        {
            // Compares needed bytes with available bytes. Without an estimate MediaSize is 0, so
            // this is true.
            get { return MediaSize <= FreeSpace; }
        }

        /// <summary>
        /// The free space of the medium in the selected writer; without a writable medium, the
        /// capacity of the selected target size.
        /// </summary>
        public ulong FreeSpace
        {
            get
            {
                if (_selectedExportDeviceWriter != null && _selectedExportDeviceWriter.IsMediaMounted())
                {
                    DriveMediaInfo info = _selectedExportDeviceWriter.GetMediaInfo();
                    // A mounted but non-writable medium falls through to the nominal target size.
                    if (info.IsWritable)
                        return info.FreeSpace;
                }
                // For example, "BD 25 GB" gives 25000 × 1,000,000 = 25,000,000,000 bytes.
                return _selectedTargetSizeType == null ? 0 : (ulong)_selectedTargetSizeType.Value * SizeUnit;
            }
        }

        public ulong UsedSpace
        {
            // Always equal to MediaSize; RaiseSpaceChanged raises both names together.
            get { return MediaSize; }
        }

        /// <summary>
        /// The play time that fits into the free space at the export's rate.
        /// </summary>
        public uint FreePlayTime
        {
            get
            {
                ulong mediaSize = MediaSize;
                if (mediaSize == 0)
                    return 0;
                // Scales the estimated play time by free space over needed space, in double, and
                // caps the result at uint.MaxValue. For example, 3600 of play time needing
                // 2,000,000,000 bytes with 4,700,000,000 free gives 8460; zero free space gives 0.
                return (uint)Math.Min(uint.MaxValue, (double)MediaPlayTime * FreeSpace / mediaSize);
            }
        }

        public uint UsedPlayTime
        {
            get { return _estimation == null ? 0 : _estimation.UsedPlayTime; }
        }

        public ulong MediaSize
        {
            get { return _estimation == null ? 0 : _estimation.MediaSize; }
        }

        public uint MediaPlayTime
        {
            get { return _estimation == null ? 0 : _estimation.MediaSizePlayTime; }
        }

        public uint VideoQuality
        {
            get { return _estimation == null ? 0 : _estimation.Quality; }
        }

        public void SelectTargetSizeType(ExportParameterValue targetSizeType)
        {
            // Null is ignored, so the selection can never be cleared, and reselecting the current
            // entry raises nothing.
            if (targetSizeType == null || Object.Equals(_selectedTargetSizeType, targetSizeType))
                return;
            _selectedTargetSizeType = targetSizeType;
            OnPropertyChanged("SelectedTargetSizeType");
            RaiseSpaceChanged();
        }

        #endregion

        public IPresetFormatModel PresetFormatModel
        {
            get { return _exportModel == null ? null : ((IModel)_exportModel).FindModel(typeof(IPresetFormatModel), false) as IPresetFormatModel; }
        }

        #region Writers

        public ObservableCollection<IExportDeviceWriter> ExportDeviceWriters
        {
            get { return _exportDeviceWriters; }
        }

        public IExportDeviceWriter SelectedExportDeviceWriter
        {
            get { return _selectedExportDeviceWriter; }
        }

        /// <summary>
        /// The writer's name and the medium in it.
        /// </summary>
        public string SelectedDeviceWriterDescription
        {
            get
            {
                IExportDeviceWriter writer = _selectedExportDeviceWriter;
                if (writer == null)
                    return string.Empty;
                if (!writer.IsMediaMounted())
                    return writer.GetName();
                DriveMediaInfo info = writer.GetMediaInfo();
                // Appends the medium type in parentheses only when the medium reports a type name.
                return string.IsNullOrEmpty(info.TypeName) ? writer.GetName() : writer.GetName() + " (" + info.TypeName + ")";
            }
        }

        public void SelectDeviceWriter(IExportDeviceWriter deviceWriter)
        {
            // Uses reference comparison. Null is accepted and clears the selection.
            if (_selectedExportDeviceWriter == deviceWriter)
                return;
            _selectedExportDeviceWriter = deviceWriter;
            OnPropertyChanged("SelectedExportDeviceWriter");
            OnPropertyChanged("SelectedDeviceWriterDescription");
            // A different writer changes FreeSpace and everything derived from it, so all space
            // properties are raised.
            RaiseSpaceChanged();
        }

        private void OnDeviceAccessStateChanged(object sender, EventArgs e)
        {
            // StateChanged may arrive on another thread. The list is rebuilt on the dispatcher
            // thread because the collection's change notifications reach bound views.
            _dispatcher.BeginInvoke(new Action(UpdateDeviceWriters));
        }

        /// <summary>
        /// Keeps the selected writer when it is still there, else selects the first.
        /// </summary>
        private void UpdateDeviceWriters()
        {
            IExportDeviceWriter selected = _selectedExportDeviceWriter;
            // The list is refilled rather than compared, so each state change raises a reset
            // followed by one add per writer.
            _exportDeviceWriters.Clear();
            foreach (IExportDeviceWriter writer in _deviceAccess.DeviceWriters)
                _exportDeviceWriters.Add(writer);
            if (selected == null || !_exportDeviceWriters.Contains(selected))
                selected = _exportDeviceWriters.Count > 0 ? _exportDeviceWriters[0] : null;
            // Clearing the field first gets SelectDeviceWriter past its equality check. As a
            // result, the description and space properties are raised even when the same writer
            // stays selected, for example after a disc is inserted into it.
            _selectedExportDeviceWriter = null;
            SelectDeviceWriter(selected);
        }

        #endregion

        #region Disc name

        public string DefaultDiscName
        {
            get { return _exportModel == null ? string.Empty : _exportModel.ProjectName; }
        }

        /// <summary>
        /// The name given for the current preset and transformer, else the default.
        /// </summary>
        public string DiscName
        {
            get
            {
                SavedDiscName saved = FindSavedDiscName();
                return saved == null ? DefaultDiscName : saved.DiscName;
            }
        }

        public void SelectDiscname(string discName)
        {
            // Null and an unchanged name are ignored. Entering the default name while no entry
            // exists adds nothing.
            if (discName == null || discName == DiscName)
                return;
            // The key is read at call time from the export format model, so the name is stored for
            // whichever preset and transformer are active at that moment.
            SavedDiscName saved = FindSavedDiscName();
            if (saved != null)
                saved.DiscName = discName;
            else
                _savedDiscNames.Add(new SavedDiscName(CurrentPresetId, CurrentTransformerName, discName));
            OnPropertyChanged("DiscName");
        }

        private int CurrentPresetId
        {
            get
            {
                IOperatorPreset preset = _exportModel == null || _exportModel.ExportFormatModel == null ? null : _exportModel.ExportFormatModel.GetPreset();
                // -1 stands for a missing export model, format model or preset; all such names
                // share one key.
                return preset == null ? -1 : preset.PresetID;
            }
        }

        private string CurrentTransformerName
        {
            get
            {
                if (_exportModel == null || _exportModel.ExportFormatModel == null)
                    return string.Empty;
                OperatorId transformer = _exportModel.ExportFormatModel.GetTransformer();
                // Only the transformer's Operator part forms the key.
                return transformer.Operator.ToString();
            }
        }

        private SavedDiscName FindSavedDiscName()
        {
            int presetId = CurrentPresetId;
            string transformerName = CurrentTransformerName;
            // Matches on both parts of the key. There is at most one entry per pair, because
            // SelectDiscname updates a found entry instead of adding another.
            return _savedDiscNames.Find(s => s.PresetID == presetId && s.TransformerName == transformerName);
        }

        #endregion

        private void OnExportDocumentChanged(object sender, EventArgs e)
        {
            UpdateEstimation();
            // A new document can change both the project name behind the default and the preset
            // behind the saved key, so DiscName is raised as well.
            OnPropertyChanged("DiscName");
        }

        /// <summary>
        /// Asks the transformer service what the export puts on the target medium.
        /// </summary>
        private void UpdateEstimation()
        {
            // A null service leaves no estimate, and every size and time property then reads 0.
            _estimation = _transformerService == null ? null : _transformerService.EstimateDiskSpace(DiscSpaceEstimationType.TargetMedia);
            RaiseSpaceChanged();
        }

        private void RaiseSpaceChanged()
        {
            // Every derived name is raised, including IsEnoughSpace, since each one depends on the
            // estimate, the writer or the target size.
            OnPropertyChanged("FreeSpace");
            OnPropertyChanged("UsedSpace");
            OnPropertyChanged("FreePlayTime");
            OnPropertyChanged("UsedPlayTime");
            OnPropertyChanged("MediaSize");
            OnPropertyChanged("MediaPlayTime");
            OnPropertyChanged("VideoQuality");
            OnPropertyChanged("IsEnoughSpace");
        }
    }
}
