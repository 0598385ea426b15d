using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Collections.ObjectModel;

namespace Braveren.RenroTia.Api
{
    #region White Balance Property Value

    /// <summary>
    /// Immutable pair of white balance offsets. Each component is clamped to the range -100 to 100
    /// on construction, so callers never see an out-of-range value.
    /// </summary>
    public class WhiteBalanceSelectorValue_CBCR
    {
        private int _cb;
        private int _cr;

        public WhiteBalanceSelectorValue_CBCR (int cb, int cr)
        {
            // Clamp to [-100, 100]. For example, cb = 150 is stored as 100 and cb = -130 as -100.
            _cb = Math.Max (-100, Math.Min (100, cb));
            _cr = Math.Max (-100, Math.Min (100, cr));
        }
        public int CB
        {
            get { return _cb; }
        }
        public int CR
        {
            get { return _cr; }
        }
    }

    /// <summary>
    /// Bindable white balance value. The CB/CR pair is replaced as a whole object rather than
    /// edited in place, so a change is signalled only through the CBCR property.
    /// </summary>
    public class WhiteBalanceSelectorValue : INotifyPropertyChanged
    {
        private WhiteBalanceSelectorValue_CBCR _cbcr;


        public WhiteBalanceSelectorValue (int cb, int cr)
        {
            // Goes through the clamping pair type, so the constructor arguments are range-limited
            // as well.
            _cbcr = new WhiteBalanceSelectorValue_CBCR (cb, cr);
        }
        /// <summary>
        /// Read-only view of the current pair. Listeners watch "CBCR", not "CB" or "CR", because no
        /// notification is raised for these names.
        /// </summary>
        public int CB
        {
            get { return _cbcr.CB; }
        }
        public int CR
        {
            get { return _cbcr.CR; }
        }
        public WhiteBalanceSelectorValue_CBCR CBCR
        {
            get
            {
                return _cbcr;
            }
            // A null assignment is ignored and the current pair is kept. An equal pair is also
            // ignored, so assigning the same offsets raises no PropertyChanged event.
            set
            {
                if (value != null)
                {
                    if (value != null && (_cbcr.CR != value.CR || _cbcr.CB != value.CB))
                    {
                        // The new pair object is stored by reference; because the pair type is
                        // immutable, sharing it is harmless.
                        _cbcr = value;
                        OnPropertyChanged ("CBCR");
                    }
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged (string propname)
        {
            if (PropertyChanged != null)
                PropertyChanged (this, new PropertyChangedEventArgs (propname));
        }
    }

    /// <summary>
    /// Value property that places a white balance selector in the effect editor. It forwards
    /// changes of the inner CB/CR pair as its own change.
    /// </summary>
    public class WhiteBalanceSelectorValueProperty : ValueProperty<WhiteBalanceSelectorValue>
    {
        /// <summary>
        /// Two nulls are equal, and one null is unequal. Otherwise only the CB and CR numbers are
        /// compared, not the object identity.
        /// </summary>
        protected override bool Equal (WhiteBalanceSelectorValue v1, WhiteBalanceSelectorValue v2)
        {
            if (v1 == null && v2 == null)
                return true;
            if (v1 == null || v2 == null)
                return false;
            return v1.CB == v2.CB && v1.CR == v2.CR;
        }
        /// <summary>
        /// The value must not be null, because the constructor subscribes to its PropertyChanged
        /// event straight away.
        /// </summary>
        public WhiteBalanceSelectorValueProperty (string id, string name, string hint, WhiteBalanceSelectorValue value)
        {
            CustomizedControlType = "WhiteBalanceSelector";
            Name = name;
            Hint = hint;
            ID = id;
            Value = value;
            // Hooks the inner value so that a CB/CR replacement reaches listeners of this
            // property.
            Value.PropertyChanged += OnValueChanged;
        }

        private void OnValueChanged (object sender, PropertyChangedEventArgs e)
        {
            // Only changes from the object that is currently Value are forwarded. Events from any
            // earlier value object that is still subscribed are dropped.
            if (sender == this.Value)
            {
                OnChange (this, e.PropertyName);
            }
        }
    }
    #endregion

    #region Operator and Effect EventArgs

    /// <summary>
    /// EventArgs class used to signal that some one or more parameter values have changed on an effect
    /// </summary>
    public class EffectParametersChangedEventArgs : System.EventArgs
    {
        public EffectParametersChangedEventArgs (OperatorInterpolationAction[] _actions, bool _commit)
        {
            this.actions = _actions;
            this.commit = _commit;
        }

        /// <summary>
        /// Array of paramater change information for any one or more parameters on an effect.
        /// Each element of this array specifies the new value(s) for the parameter.
        /// If the parameter is a simple data type then only value1 is valid.
        /// If the parameter is a composite data type then the other values specific that
        /// type may also be valid.
        /// </summary>
        public OperatorInterpolationAction[] actions { get; set; }

        /// <summary>
        /// true if the parameter change should be committed (i.e. pushed onto the undo stack)
        /// false if this change is just a drag and will be committed later.
        /// (if commit is true, then actions[0].value gives the original value for the undo operation)
        /// </summary>
        public bool commit { get; set; }
    }

    public class EffectParametersChanged2EventArgs : System.EventArgs
    {
        public EffectParametersChanged2EventArgs (OperatorParameterAction _action, MTime _cur_pos, int[] _parameter_ids)
        {
            action = _action;
            parameter_ids = _parameter_ids;
            cur_pos = _cur_pos;
        }

        /// <summary>
        /// OperatorParameterAction for the parameter change
        /// </summary>
        public OperatorParameterAction action { get; set; }

        /// <summary>
        /// An array of all grouped parameter IDs contained in the action.
        /// Note that this takes into account the EaseMode.
        /// </summary>
        public int[] parameter_ids { get; set; }

        /// <summary>
        /// The position, in edit time, of the new keyframe
        /// </summary>
        public MTime cur_pos { get; set; }
    }

    /// <summary>
    /// EieArgs class to signal Effects edit mode
    /// </summary>
    public class EffectColorSelectAreaEventArgs : System.EventArgs
    {
        public EffectColorSelectAreaEventArgs ()
        {
        }
        public string PropertyName { get; set; }
        public ValuePropertyBinary Value { get; set; }
    }

    public class MaskColorSelectStrawEventArgs : System.EventArgs
    {
        public MaskColorSelectStrawEventArgs ()
        {
        }
        public string PropertyName { get; set; }
        public ValuePropertyColor Value { get; set; }
    }

    /// <summary>
    /// EieArgs class to signal Effects edit mode
    /// </summary>
    public class EffectColorBasicWhiteBalanceEventArgs : System.EventArgs
    {
        public EffectColorBasicWhiteBalanceEventArgs()
        {
        }
        public string PropertyName { get; set; }
        public WhiteBalanceSelectorValueProperty Value{ get; set; }
    }

    public class ColorHSLAdjustEventArgs : System.EventArgs
    {
        public ColorHSLAdjustEventArgs ()
        {
        }
        public string PropertyName { get; set; }
        public ValuePropertyBinary Value { get; set; }
    }

    /// <summary>
    /// EventArgs class to signal Selective Color Update event
    /// </summary>
    public class EffectSelectiveColorEventArgs : System.EventArgs
    {
        public EffectSelectiveColorEventArgs ()
        {
        }
        public string PropertyName { get; set; }
        public ValuePropertyBase ValueProperty { get; set; }
    }

    /// <summary>
    /// EventArgs class used when a property has been created
    /// </summary>
    public class PropertyCreatedArgs : System.EventArgs
    {
        public PropertyCreatedArgs ()
        {
            Handled = false;
        }
        
        public PropertyCreatedArgs (ValuePropertyBase vp, IOperatorEditorControlDescription iOECD, string sControlID, IOperatorProperty iOP)
        {
            ValueProperty = vp;
            ControlDescription = iOECD;
            ControlID = sControlID;
            OperatorProperties = iOP;
            Handled = false;
        }

        public ValuePropertyBase ValueProperty { get; set; }
        public IOperatorEditorControlDescription ControlDescription { get; set; }
        public string ControlID { get; set; }
        public IOperatorProperty OperatorProperties { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// EventArgs class used when a property needs to be updated (get value from effect or operator)
    /// </summary>
    public class PropertyQueriedArgs : System.EventArgs
    {
        public PropertyQueriedArgs()
        {
            Handled = false;
        }

        public PropertyQueriedArgs (ValuePropertyBase vp, System.Collections.Generic.IList<ParameterValue> TheList)
        {
            ValueProperty = vp;
            ValuesList = TheList;
            Handled = false;
        }

        public ValuePropertyBase ValueProperty { get; set; }
        public System.Collections.Generic.IList<ParameterValue> ValuesList { get; set; }
        public bool Handled { get; set; }
    }


    /// <summary>
    /// EventArgs class used when a property has been set (apply property value on effect or operator)
    /// </summary>
    public class PropertySettedArgs : System.EventArgs
    {
        public PropertySettedArgs()
        {
            Handled = false;
        }

        public PropertySettedArgs(ValuePropertyBase vp, IOperatorEditorControlDescription iOECD, IOperatorProperty iOP, MTime pos)
        {
            ValueProperty = vp;
            ControlDescription = iOECD;
            OperatorProperties = iOP;
            Position = pos;
            Handled = false;
        }

        public ValuePropertyBase ValueProperty { get; set; }
        public IOperatorEditorControlDescription ControlDescription { get; set; }
        public IOperatorProperty OperatorProperties { get; set; }
        public MTime Position { get; set; }
        public bool Handled { get; set; }
    }
    #endregion

    #region Transitions and Effect EventArgs

    /// <summary>
    /// Describes an ease keyframe request. The OperatorType tells the add handler apart from the
    /// edit handler.
    /// </summary>
    public class EaseOperatorParameter
    {
        // The EaseOperatorType enum is used to differentiate between the event handlers
        // in the TimelineMediaEditorModel class
        public enum EaseOperatorType
        {
            AddEase,
            EditEase,
            // Opens the path editor only; computes the actions and tells the view too.
            EditPath,
            Preview
        };

        public EaseOperatorParameter()
        {
            // -1 marks the path, parameter and keyframe index as not yet assigned.
            PathID = -1;
            ParameterID = -1;
            KeyframeIndex = -1;
        }

        public EaseOperatorType OperatorType { get; set; }

        public TimeInterpolation Type { get; set; }

        public int PathID { get; set; }

        public int ParameterID { get; set; }

        public Int32 KeyframeIndex { get; set; }
    }
    #endregion

    #region Effect Property Model

    /// <summary>
    /// EventArgs class used when some event is raised by an effect editor model
    /// </summary>
    public class EffectModelEventArgsBase
    {
        // the value property affected by the event ecent
        public ValuePropertyBase ValueProperty { get; set; }

        // indicates if the event has been handled
        public bool Handled { get; set; }
    }

    /// <summary>
    /// EventArgs class used when edit position button is pressed
    /// </summary>
    public class EffectModelEventArgsEditPath : EffectModelEventArgsBase
    {
        public EaseOperatorParameter EaseOperatorParameter { get; set; }
    }
    #endregion

    #region Export File Helpers

    /// <summary>
    /// Struct holding the basic settings for frame rates
    /// </summary>
    [Serializable ()]
    public class FrameRatePreset
    {
        /// <summary>
        /// Each preset is stored as Rate / Scale, so non-integer NTSC rates stay exact as integers.
        /// </summary>
        private const int Rate_50 = 50;
        private const int Scale_50 = 1;

        private const int Rate_25 = 25;
        private const int Scale_25 = 1;

        private const int Rate_24 = 24;
        private const int Scale_24 = 1;

        /// <summary>
        /// 30000 / 1001 = 29.97002..., which displays as "29.97".
        /// </summary>
        private const int Rate_29_97 = 30000;
        private const int Scale_29_97 = 1001;

        /// <summary>
        /// 60000 / 1001 = 59.94005..., which displays as "59.94".
        /// </summary>
        private const int Rate_59_94 = 60000;
        private const int Scale_59_94 = 1001;

        private static System.Collections.Generic.List<FrameRatePreset> _frameRateList;

        /// <summary>
        /// Builds the shared list on the first call and returns the same instance afterwards. The
        /// list order (25, 50, 24, 29.97, 59.94) is the order in which callers enumerate the
        /// presets.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<FrameRatePreset> GetFrameRatePresetList ()
        {
            if (_frameRateList == null)
            {
                _frameRateList = new List<FrameRatePreset> ();
                _frameRateList.Add (new FrameRatePreset (Rate_25, Scale_25));
                _frameRateList.Add (new FrameRatePreset (Rate_50, Scale_50));
                _frameRateList.Add (new FrameRatePreset (Rate_24, Scale_24));
                _frameRateList.Add (new FrameRatePreset (Rate_29_97, Scale_29_97));
                _frameRateList.Add (new FrameRatePreset (Rate_59_94, Scale_59_94));
            }
            return _frameRateList;
        }

        /// <summary>
        /// Matches on the formatted display string, not on Rate/Scale. Returns the first preset
        /// whose string is equal, or null when none matches.
        /// </summary>
        public static FrameRatePreset FindPreset (string frameRateString)
        {
            foreach (FrameRatePreset set in GetFrameRatePresetList ())
            {
                // The display string is formatted with the current culture. A string built under a
                // culture that uses a comma, such as "29,97", will not match one built under a
                // culture that uses a dot.
                if (set.FrameRateString == frameRateString)
                {
                    return set;
                }
            }
            return null;
        }

        public int Rate { get; set; }
        public int Scale { get; set; }

        /// <summary>
        /// This is floating-point division, so a Scale of 0 gives Infinity (or NaN for 0/0) rather
        /// than throwing.
        /// </summary>
        public double FrameRate
        {
            get { return ((double)Rate) / ((double)Scale); }
        }

        /// <summary>
        /// Gets the display string of this preset
        /// </summary>
        public string FrameRateString
        {
            get
            {
                // At most two decimals are shown, and trailing zeros are dropped. For example, 25
                // shows as "25" and 30000/1001 as "29.97".
                return string.Format ("{0:0.##}", FrameRate);
            }
        }

        public FrameRatePreset (int rate, int scale)
        {
            this.Rate = rate;
            this.Scale = scale;
        }

        public override string ToString ()
        {
            return FrameRateString;
        }
    }
    #endregion

    #region Media Import

    /// <summary>
    /// Immutable position for placing the import window. The default struct value has a zero base
    /// and zero offsets.
    /// </summary>
    public struct WindowPositionSet
    {
        private int leftPosition;
        private int topPosition;
        private WindowPositionBase positionBase;

        public int LeftPosition
        {
            get { return leftPosition; }
        }

        public int TopPosition
        {
            get { return topPosition; }
        }

        public WindowPositionBase PositionBase
        {
            get { return positionBase; }
        }

        public WindowPositionSet (WindowPositionBase basepos, int left, int top)
        {
            this.positionBase = basepos;
            this.leftPosition = left;
            this.topPosition = top;
        }
    }

    /// <summary>
    /// Context information to allow bundling import jobs
    /// </summary>
    public class MediaImportJobSummary
    {
        private bool _switchToLatestImport;
        private bool _newLatestImportCollection;

        /// <summary>
        /// Takes the current latest import collection name from the import service when one is
        /// registered; otherwise the name stays null.
        /// </summary>
        public MediaImportJobSummary ()
        {
            IMediaImportAccess mia = PublicInterface.Get<IMediaImportAccess> ();
            if (mia != null)
            {
                this.LatestImportCollectionName = mia.LatestImportCollectionName;
            }

            // These defaults only take effect once AddToLatestImportCollection is set, because
            // that flag defaults to false.
            SwitchToLatestImportCollection = true;
            NewLatestImportCollection = true;
            SystemTagsClassType = SystemTagsClass.Collection;
            // No position base, meaning the window is not placed at a given offset.
            PositionSet = new WindowPositionSet (WindowPositionBase.None, 0, 0);
        }

        /// <summary>
        /// Total byte count information which is used for overall progress bar.
        /// If CalcTotalByteCount returns great than zero, then byte-base progress bar
        /// can be shown.
        /// </summary>
        public long TotalByteCount { get; set; }

        /// <summary>
        /// Total file count information which is used for overall progress bar.
        /// If CalcTotalByteCount returns great than zero, then byte-base progress bar
        /// can be shown.
        /// </summary>
        public int TotalFileCount { get; set; }

        /// <summary>
        /// Set True if this job is started from capture window
        /// </summary>
        public bool IsCapture { get; set; }

        public bool IsCanceled { get; set; }

        /// <summary>
        /// If KeepLatestImportCollection is true, the import will take place
        /// depending on the value of AddToLatestImportCollection
        /// </summary>
        public bool KeepLatestImportCollection { get; set; }

        /// <summary>
        /// Add the imported assets to the latest import collection.
        /// Only possible when KeepLatestImportCollection is true.
        /// </summary>
        public bool AddToLatestImportCollection { get; set; }

        /// <summary>
        /// Set to true if after this import completes, we should set the current collection to the 
        /// latest import collection. Default is true.  Only applicable if AddToLatestImportCollection is true.
        /// </summary>
        public bool SwitchToLatestImportCollection
        {
            // Always false while AddToLatestImportCollection is false, whatever was assigned to
            // it.
            get { return AddToLatestImportCollection && _switchToLatestImport; }
            set { _switchToLatestImport = value; }
        }

        /// <summary>
        /// When KeepLatestImportCollection is true and AddToLatestImportCollection is true
        /// and NewLatestImportCollection is false, if LatestImportName is non-Empty/non-null
        /// string, it will be used as the collection name.
        /// </summary>
        public string LatestImportCollectionName { get; set; }

        /// <summary>
        /// When KeepLatestImportCollection is true and AddToLatestImportCollection is true,
        /// create a new collection to complete this bundled job. Default value is true.
        /// </summary>
        public bool NewLatestImportCollection
        {
            get { return _newLatestImportCollection; }
            set { _newLatestImportCollection = value; }
        }

        /// <summary>
        /// Window position information onto which main media import window will be positioned.
        /// </summary>
        public WindowPositionSet PositionSet { get; set; } 
        
        /// <summary>
        /// An SystemTagsClass Name of collection to which imported items should be added at the end of the job.
        /// Default is Collection.
        /// </summary>
        public string SystemTagsClassType { get; set; }
    }

    /// <summary>
    /// File's meta data. This meta data is used for pre-import operation.
    /// </summary>
    public class MediaImportFileMetaData
    {
        /// <summary>
        /// The detect scenes flag allows the import class to control the detection of scenes
        /// in a media file. This option is only used if the asset database's 
        ///  SupportsDetectScenes is ture. The default value of this property is true.
        /// </summary>
        public bool DetectScenes { get; set; } 
        
        public bool IsSequenceStart { get; set; }
        public bool IsSequenceEnd { get; set; }
        
        /// <summary>
        /// This variable is used to show progress bar during media import operation.
        /// It does not need to be precise file size. Just set a value to make progress bar work.
        /// </summary>
        public long FileSize { get; set; } 

        public FileImportImageBuffer Thumbnail { get; set; } 

        public MediaImportFileMetaData ()
        {
        }
    }

    /// <summary>
    /// File's meta data. This meta data is used for post-import operation.
    /// </summary>
    public class MediaImportFilePostMetaData
    {
        private IList<string> _tags;

        public MediaImportFilePostMetaData()
        {
            SystemTagsClassType = SystemTagsClass.Collection;
        }

        /// <summary>
        /// Tag or Tags to be added into the asset. If multiple tags are
        /// specified as one tag, the delimiter character should be one
        /// of ", # \ / ". When multitple tags should be considered to be
        /// applied into the item, they should be specified as separete items
        /// in the list.
        /// An example tags would be "BraverenFTW/Imports".
        /// </summary>
        public IList<string> Tags
        {
            // The list is created on first read, so Tags never returns null. Setting null followed
            // by a read yields a new empty list.
            get
            {
                if (_tags == null)
                    _tags = new List<string>();
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

        /// <summary>
        /// A list of collection names to which the item should be added.
        /// </summary>
        public IList<string> Collections { get; set; }

        /// <summary>
        /// An SystemTagsClass Name of collection to which imported items should be added.
        /// Default is Collection.
        /// </summary>
        public string SystemTagsClassType { get; set; }
    }
    
    /// <summary>
    /// A general Import-related exception
    /// </summary>
    public class MediaImportException : Exception
    {
        public MediaImportException (string message)
            : base (message)
        {
        }
    }

    /// <summary>
    /// Media Import Cancel event to public. This event is fired when user aborts
    /// the progress of import on the window.
    /// </summary>
    public class MediaImportCancelEventArgs : System.EventArgs 
    {
        public MediaImportCancelEventArgs ()
        {
        }
    }

    /// <summary>
    /// Job End event. This shows when job is ended successfully.
    /// </summary>
    public class ImportJobEndedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The optional parameters default to staying out of the project bin, using no tag name,
        /// and switching to the latest collection.
        /// </summary>
        public ImportJobEndedEventArgs(IList<uint> importedRecordIds, MediaImportJobSummary s, 
			MediaImportFilePostMetaData md,
			bool switchToProjectBin=false,
			string tagName=null,
			bool switchToLatestCollection=true)
        {
            this.ImportedRecordIds = importedRecordIds;
            this.JobSummary = s;
            this.FilePostMetaData = md;
            this.SwitchToProjectBin = switchToProjectBin;
            this.TagName = tagName;
            this.SwitchToLatestCollection = switchToLatestCollection;
        }

        public IList<uint> ImportedRecordIds { get; private set; }
        public MediaImportFilePostMetaData FilePostMetaData { get; private set; }
        public MediaImportJobSummary JobSummary { get; private set; }
        public bool SwitchToProjectBin { get; private set; }
        public String TagName { get; private set; }

        public bool SwitchToLatestCollection { get; private set; }
    }

    /// <summary>
    /// An event args object used to provide status event information for file import jobs
    /// </summary>
    public class ImportStatusEventArgs : System.EventArgs
    {
        private MediaImportJobSummary _summary;
        private MediaImportFileMetaData _fileMetaData;
        private MediaImportFilePostMetaData _filePostMetaData;
        private long _fileByteCount;
        private long _jobByteCount;
        private string _currentFile;
        private FileImportStatus _status;
        private int _jobItemNumber;

        /// <summary>
        /// Summary-only form. The file, metadata, byte counts, item number and status keep their
        /// default values (null or 0).
        /// </summary>
        public ImportStatusEventArgs(MediaImportJobSummary s)
        {
            this._summary = s;
        }

        public ImportStatusEventArgs(MediaImportJobSummary s, string currentFile, MediaImportFileMetaData fileMetaData, MediaImportFilePostMetaData filePostMetaData, long currentFileByteCount, long currentJobByteCount, FileImportStatus status, int jobItemNumber)
        {
            this._summary = s;
            this._currentFile = currentFile;
            this._fileMetaData = fileMetaData;
            this._filePostMetaData = filePostMetaData;
            this._fileByteCount = currentFileByteCount;
            this._jobByteCount = currentJobByteCount;
            this._jobItemNumber = jobItemNumber;
            this._status = status;
        }

        public MediaImportJobSummary JobSummary
        {
            get { return _summary; }
        }
        public MediaImportFileMetaData FileMetaData
        {
            get { return _fileMetaData; }
        }
        public MediaImportFilePostMetaData FilePostMetaData
        {
            get { return _filePostMetaData; }
        }
        public string CurrentFile
        {
            get { return _currentFile; }
        }

        /// <summary>
        /// If > 0, this indicates the number (out of all files in the batch) of the file currently involved in progress.
        /// </summary>
        public int JobItemNumber
        {
            get { return _jobItemNumber; }
        }

        public long CurrentFileByteCount
        {
            get { return _fileByteCount; }
        }

        public long CurrentJobByteCount
        {
            get { return _jobByteCount; }
        }

        /// <summary>
        /// A convenience property calculated from the values of current file and size penrcentages
        /// </summary>
        public float CurrentFilePercentageCompleted
        {
            get
            {
                // Returns 0 when there is no metadata or the size is 0, to avoid dividing by zero.
                if (_fileMetaData == null || _fileMetaData.FileSize == 0)
                {
                    return 0f;
                }

                // FileSize may be an approximation, so the result is not capped at 100. For
                // example, 50 bytes of 200 gives 25, and 300 bytes of 200 gives 150.
                return ((float)_fileByteCount / (float)_fileMetaData.FileSize) * 100f;
            }
        }

        /// <summary>
        /// A convenience property calculated from the values of  current job percentages
        /// </summary>
        public float CurrentJobPercentageCompleted
        {
            get
            {
                // Returns 0 when there is no summary or no total byte count, so a job without byte
                // totals shows no progress rather than dividing by zero.
                if (_summary == null || _summary.TotalByteCount == 0)
                {
                    return 0f;
                }

                // For example, 1 GB done out of a 4 GB total gives 25. As with the file
                // percentage, this is not capped at 100.
                return (((float)_jobByteCount / (float)_summary.TotalByteCount) * 100f);
            }
        }

        public FileImportStatus Status
        {
            get { return _status; }
        }
    }
    #endregion

    #region Browser/Media Asset events

    public class BrowserItemPlayEventArgs : System.EventArgs
    {
        private IDbObject _dbObject;

        public BrowserItemPlayEventArgs(IDbObject dbObject, BrowserItemPlayMode mode)
        {
            _dbObject = dbObject;
            Mode = mode;
        }

        public IDbObject PlayingDbObject
        {
            get { return _dbObject; }
        }
        public BrowserItemPlayMode Mode { get; set; }
    }

    #endregion

    #region Jobs

    /// <summary>
    /// EventArgs object to support CancelingJob events
    /// </summary>
    public class BackgroundJobEventArgs : System.EventArgs
    {
        private int _jobId;

        /// <summary>
        /// Base for job notifications, which carry only the job id.
        /// </summary>
        public BackgroundJobEventArgs(int jobId)
        {
            this._jobId = jobId;
        }

        public int JobId { get { return _jobId; } }
    }

    /// <summary>
    /// A public type that supports a notification that a canceling job request was made from the UI
    /// </summary>
    public class BackgroundJobCancelingEventArgs : BackgroundJobEventArgs
    {
        public BackgroundJobCancelingEventArgs(int jobId)
            : base(jobId) { }
    }

    /// <summary>
    /// A public type that supports a notification that a job has been dismissed via the UI
    /// </summary>
    public class BackgroundJobDismissedEventArgs : BackgroundJobEventArgs
    {
        public BackgroundJobDismissedEventArgs(int jobId)
            : base(jobId) { }
    }

    /// <summary>
    /// EventArgs object to support job ended events
    /// </summary>
    public class BackgroundJobEndedEventArgs : BackgroundJobEventArgs
    {
        public BackgroundJobEndedEventArgs(int jobId)
            : base(jobId) { }
    }
    #endregion

    #region Editors

    public class EditorActivatingEventArgs : System.EventArgs
    {
        public IEditorModel EditorModel { get; private set; }

        public EditorActivatingEventArgs (IEditorModel editorModel)
        {
            this.EditorModel = editorModel;
        }
    }
    #endregion

    #region Drag and Drop

    /// <summary>
    /// Provides drag/drop format string definitions
    /// </summary>
    public class DragDropFormats
    {
        /// <summary>
        /// Use this format when you want to drag/drop a tag name
        /// </summary>
        public static readonly string TagList = "TagList";

        /// <summary>
        /// Use this format when you want to drag/drop a IDbObject reference
        /// </summary>
        public static readonly string DbObject = "DbObject";

        /// <summary>
        /// Use this format when you want to drag/drop a list of IDbObject references
        /// </summary>
        public static readonly string DbObjectList = "DbObjectList";

        /// <summary>
        /// Use this format when you want to drag/drop a list of IDbObject IDs (uint)
        /// </summary>
        public static readonly string ObjectIdList = "ObjectIdList";

        /// <summary>
        /// Use this format when you want to drag/drop a IDbObject reference
        /// </summary>
        public static readonly string IMGObjectList = "IMGObjectList";
        public static readonly string IMGLookDetail = "IMGLookDetail";
        
        /// <summary>
        /// DVD Editor VM allowing only marker drag from edit point
        /// </summary>
        public static readonly string DVDMarker = "DVDMarker";
        public static readonly string DVDButton = "DVDButton";
        public static readonly string DVDMenu = "DVDMenu";
        public static readonly string InsertClipHint = "InsertClipHint";

        /// <summary>
        /// The InsertClipHint value of a new object inserted with its default duration.
        /// </summary>
        public static readonly string UseDefaultDurationInsertHint = "UseDefaultDuration";

        /// <summary>
        /// A storyline object in the Braveren.Common.MediaBrowser.ViewModel.MediaAsset format
        /// </summary>
        public static readonly string Storyline = "StorylineDragData";

        public static readonly string Braveren_PinnacleServices_IClipboardObject = "Braveren.PinnacleServices.IClipboardObject";

    }
    #endregion

    #region DVD Editor

    /// <summary>
    /// Constants for DVD editor view models
    /// </summary>
	public static class DVDEditorAssetTypes
	{
		/// <summary>
		/// Name if the DVD_PROJECT_EXTENSION sub type
		/// </summary>
		public static readonly string DVDProject = "DVDProject";

        /// <summary>
        /// Name if the DVD_MENU_EXTENSION sub type
        /// </summary>
        public static readonly string DVDMenu = "DVDMenu";

        /// <summary>
        /// Name if the DVD_MENU_BUTTON_EXTENSION sub type
        /// </summary>
        public static readonly string MenuButton = "MenuButton";

        /// <summary>
        /// Name of the thumbnail bundle sub asset
        /// </summary>
        public static readonly string DVDProjectBundleAssetName = "DVDProjectBundle";
    }

    /// <summary>
    /// Constant strings that describe DVD Editor settings
    /// </summary>
    public static class DVDEditorSettings
    {
        /// <summary>
        /// The path to the settings in the BraverenAppFramworkSettings.xml file
        /// </summary>
        public static readonly string Path = "DVDEditor";
    }

    /// <summary>
    /// Constants for DVD editor
    /// </summary>
    public static class DVDEditorConsts
    {
        /// <summary>
        /// Maximum number of chapters supported in DVD Project
        /// </summary>
        public static readonly int MaxNumberOfChapters = 99;
    }

    #endregion

    #region Objects in document

    /// <summary>
    /// Snapshot of one or more object IDs in a document, plus an optional view time that defaults
    /// to Unassigned.
    /// </summary>
    public class ObjectsInDocument : IObjectsInDocument
    {
        private IDocument _document;
        private ID[] _objectIDs;
        private bool _bContainsEffect;
        /// <summary>
        /// The chained constructor runs first, then the view time is set.
        /// </summary>
        public ObjectsInDocument (IDocument doc, ID obj, MTime view_time) :
            this (doc, obj)
        {
            _ViewTime = view_time;
        }

        public ObjectsInDocument (IDocument doc, ID[] objects, MTime view_time) :
            this (doc, objects)
        {
            _ViewTime = view_time;
        }
        /// <summary>
        /// The field initializer runs before every constructor body, so constructors without a view
        /// time leave it as Unassigned.
        /// </summary>
        MTime _ViewTime = MTime.Unassigned;
        /// <summary>
        /// ContainsEffect is computed only by the array constructor. This form always leaves it
        /// false.
        /// </summary>
        public ObjectsInDocument (IDocument doc, ID obj)
        {
            _document = doc;
            _objectIDs = new ID[] { obj };
        }

        public ObjectsInDocument (IDocument doc, ID[] objects)
        {
            _document = doc;
            if (objects != null)
            {
                // The array is copied, so later changes to the caller's array do not affect this
                // snapshot. A null array leaves AllObjects null.
                _objectIDs = (ID[])objects.Clone ();
            }


            if (_document != null && _objectIDs != null)
            {
                foreach (var item in _objectIDs)
                {
                    // Null IDs and IDs that the document cannot resolve are skipped, not treated
                    // as errors.
                    if (item != null)
                    {
                        IObjectSnapshot t = _document.GetObject (item);
                        if (t != null)
                        {
                            if (t.As<IEffect> () != null)
                                _bContainsEffect = true;
                        }
                    }
                }
            }
        }

        public MTime ViewTime
        {
            get
            {
                return _ViewTime;
            }
        }

        public IDocument Document { get { return _document; } }
        /// <summary>
        /// First ID only. This needs a non-null array with at least one element.
        /// </summary>
        public ID ObjectID { get { return _objectIDs [0]; } }
        public ID[] AllObjects { get { return _objectIDs; } }

        /// <summary>
        /// true if any of the objects in the AllObjects collection is an effect
        /// </summary>
        public bool ContainsEffect { get { return _bContainsEffect; } }
    }

    #endregion

    #region Stuff Services

    public class StuffInsertObject
    {
        public object ObjData;
        public bool ReplaceDefaultTitleString;
    }

    public class TimelineMediaEditorKeyframeParameter
    {
        public IOperatorProperty IEP;
        public KeyframeControlType KeyframeControlType;
        public string KeyframeToolTip;
        /// <summary>
        /// The maximum uint value marks the priority as unassigned.
        /// </summary>
        public uint Priority = 0xffffffff; // unassigned
        /// <summary>
        /// -1 and Unassigned mark the position and parameter id as not set.
        /// </summary>
        public MTime RecIn = MTime.Unassigned;
        public Int32 PID = -1;
    }

    #endregion

    #region Export

    public struct ExportType
    {
        private string _displayName;
        private Guid _targetGuid;

        public ExportType (string displayName, Guid targetGuid)
        {
            _displayName = displayName;
            _targetGuid = targetGuid;
        }

        public Guid TargetGuid
        {
            get { return _targetGuid; }
        }

        public string DisplayName
        {
            get { return _displayName; }
        }
    }
    #endregion

    #region Browser View

    public class BrowserColumnList : ObservableCollection<IBrowserColumnModel>
    {
        public BrowserColumnList() { }
    }


    /// <summary>
    /// Datamodel to transport all needed information to create and apply
    /// the Browser Itemtools
    /// </summary>
    [Serializable()]
    public class BrowserItemToolDescription
    {
        /// <summary>
        /// The delegate is not serialized, so it is null in any deserialized copy and has to be set
        /// again.
        /// </summary>
        [NonSerialized()]
        public Api.CreateBrowserItemToolDelegate CreateDelegate;
		public string ViewOptionLabel;
		public bool IsEnabled;
        public bool IsOptional;
        
        public BrowserItemToolDescription() {}
        /// <summary>
        /// Field-by-field copy. The delegate reference is shared with the source, and a null source
        /// throws.
        /// </summary>
        public BrowserItemToolDescription(BrowserItemToolDescription td)
        {
            CreateDelegate = td.CreateDelegate;
            ViewOptionLabel = td.ViewOptionLabel;
            IsEnabled = td.IsEnabled;
            IsOptional = td.IsOptional;
        }
    }

    /// <summary>
    /// Event args for the BrowserSelectionChanged2 event
    /// </summary>
    public class BrowserSelectionChangedEventArgs : System.EventArgs
    {
        private System.Collections.Generic.IList<IDbObject> _dbObjects;

        public BrowserSelectionChangedEventArgs(System.Collections.Generic.IList<IDbObject> objects)
        {
            _dbObjects = objects;
        }

        public System.Collections.Generic.IList<IDbObject> SelectedDbObjects
        {
            get { return _dbObjects; }
        }
    }

	/// <summary>
	/// Event arguments for browser view UI events such as MouseDoublClick and Enter keydown 
	/// events
	/// </summary>
	public class BrowserItemExecuteEventArgs : RoutedEventArgs
	{
		private IList<IDbObject> _dbObjects;
        private string _hint;

        public BrowserItemExecuteEventArgs(IList<IDbObject> objects, string hint)
        {
            _dbObjects = objects;
            _hint = hint;
        }
		public IList<IDbObject> ExecutedDbObjects
		{
			get { return _dbObjects; }
		}
        public string Hint
        {
            get { return _hint; }
        }
	}

    /// <summary>
    /// Event arguments for browser view UI events such as MouseDoublClick and Enter keydown 
    /// events
    /// </summary>
    public class BrowserItemTappedEventArgs : System.EventArgs
    {
        private IDbObject _dbObject;

        public BrowserItemTappedEventArgs(IDbObject dbObject)
        {
            _dbObject = dbObject;
        }

        public IDbObject TappedDbObject
        {
            get { return _dbObject; }
        }
    }

    public class BrowserItemEventArgs : System.EventArgs
    {
        public BrowserItemEventArgs(uint recordId)
        {
            RecordId = recordId;
        }

        public uint RecordId { get; private set; }
    }
    #endregion

    #region Media Browser ViewModel

    /// <summary>
    /// Manages a set of unique asset type Ids
    /// </summary>
    [Serializable()]
    public class AssetTypeSet : HashSet<UInt32>, ISerializable
    {
        /// <summary>
        /// Deserialization constructor. A missing "Name" entry is tolerated and leaves Name null,
        /// so older data without a name still loads.
        /// </summary>
        public AssetTypeSet(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                Name = info.GetString("Name");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Missing entries default to an empty name and no IDs.
        /// </summary>
        public static AssetTypeSet FromDictionaryString(DictionaryString dictString)
        {
            var ids = dictString.GetUIntList("Ids", new List<UInt32>());
            return new AssetTypeSet(dictString.GetString("Name", ""), ids);
        }
        /// <summary>
        /// Duplicate IDs collapse, because the set keeps each ID only once.
        /// </summary>
        public AssetTypeSet(params UInt32 [] ids)
        {
            foreach (var id in ids)
            {
                this.Add(id);
            }
        }

        public AssetTypeSet(IEnumerable<UInt32> ids)
        {
            foreach (var id in ids)
            {
                this.Add(id);
            }
        }

        public AssetTypeSet(string name, params UInt32[] ids)
            : this(ids)
        {
            Name = name;
        }
        public AssetTypeSet(string name, IEnumerable<UInt32> ids)
            : this(ids)
        {
            Name = name;
        }
        public AssetTypeSet(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The base data (the IDs) is written first, then the name under the key that the
        /// deserialization constructor reads.
        /// </summary>
        public override void GetObjectData (SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Name", Name);
        }

        /// <summary>
        /// A unique name to be used a reference dictionary
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes the same "Name" and "Ids" keys that FromDictionaryString reads back.
        /// </summary>
        public void ToDictionaryString(DictionaryString dictString)
        {
            dictString.AddString("Name", Name);
            dictString.AddList<UInt32>("Ids", this);
        }
    }

    /// <summary>
    /// Constant values that specify the default Tree View presets (aka Smart Bin)
    /// </summary>
    public class ViewFilterPresetNames
    {
        /// <summary>
        /// Specifies the All Media preset
        /// </summary>
        public const string Default = "Default";

        /// <summary>
        /// Specifies the Collections preset
        /// </summary>
        public const string Collections = "Collections";

        /// <summary>
        /// Specifies the folder preset
        /// </summary>
        public const string Folders = "Folders";
    }

    /// <summary>
    /// A helper class that defines pattern groups used by the ViewModel.ViewFilterPatternAction class
    /// This class provides string values that support the browser UI ContextMenu and other features.
    /// 
    /// Pattern group names are combined with specific patterns to read, filter, or search for properties
    /// associated with the Media Browser UI.  
    /// Examples include:
    ///     tags:movie
    ///     collections:my project
    ///     folder:c:\\mymedia\\
    ///     ext:aac
    /// </summary>
    public class ViewFilterPatternGroupNames
    {
        /// <summary>
        /// A pattern group name representing the Tags property
        /// </summary>
        public const string Tags = "tags:";

        /// <summary>
        /// A pattern group name representing the Collections property
        /// </summary>
        public const string Collections = "collections:";

        /// <summary>
        /// A pattern group name representing the Location (Folders) property
        /// </summary>
        public const string Folders = "folder:";

        /// <summary>
        /// A pattern group name representing the FileExtensionSet property
        /// </summary>
        public const string FileExtensions = "ext:";

        //
        // A pattern group name of the multicam root-level SystemTag in the Collections view
        //
        public const string EffectGroup = "effectgroup:";

        //
        // Pattern group names of SystemTags
        //
        public const string SystemCollections = "systemcollections:";
        public const string ProjectBins = "projectbins:";

        //
        // Pattern group names of VdieoProperties
        //
        public const string VideoCodec = "videocodec:";

        //
        // Pattern group names of MjMetadata
        //
        public const string Album = "album:";
        public const string Artist = "artist:";
        public const string Genre = "genre:";

        //
        // Pattern group names for DateTaken
        //
        public const string DateTaken = "datetaken:";

        //
        // Pattern group names for VideoDimensions
        //
        public const string Dimensions = "dimensions:";

        //
        // Pattern group names for FramesPerSecond
        //
        public const string FramesPerSecond = "framespersecond:";

        //
        // Pattern group names of filegroup
        //
        public const string FileGroup = "filegroup:";
    }

    /// <summary>
    /// Describes an item action
    /// </summary>
    public class ItemAction
    {
        public object Tag;
        public string Label;
        public AssetTypeSet AppliedAssetTypes;
        public ItemActionCallback ActionCallback;
        public CreateItemActionsCallback CreateActionsCallback;
        public ILinkedToolTip LinkedTooltipInfoHolder;
        /// <summary>
        /// When true, this action is also offered in the scenes view.
        /// </summary>
        public bool IsAvailableInScenesView;

        /// <summary>
        /// If not 0, indicates the position of this action in the menu relative to other actions
        /// Actions are sorted relative to the RelativePosition where any absolute positions are first
        /// aligned, then any actions with relative position are compared.  The default position of an
        /// action is the absolute position of the NearestAbsolutePosition in the list plus their respective
        /// relative positions.
        /// </summary>
        public double Position;


        /// <summary>
        /// Actions are enabled unless this is cleared.
        /// </summary>
        public bool IsEnabled = true;   //in the base class, The default is Enabled
        public bool IsSeparator;
        public bool IsChecked;
        public ItemActionFlags Flags;
    }

	/// <summary>
	/// Describes a system tag class and a list of tags for it.
	/// Generally used to pass tag names as a drag and drop format.
	/// </summary>
	public class TagList
	{
		/// <summary>
		/// The unique system tag class id. 
		/// See SystemTagsClasses.GetAllTags
		/// 
		/// Ordinarily, you can use the SystemTagsClass.Collection.Name as the
		/// value of this member since most tags are collections.
		/// </summary>
        public string SystemTagClassId;

		/// <summary>
		/// A list of tag names
		/// </summary>
		public List<String> Tags;
	}

    /// <summary>
    /// This class provides UI hints on how to display the CustomFilterDescription
    /// object in menus and popups.
    /// </summary>
    public class CustomFilterUiHints
    {
        public enum MainGroup
        {
            Projects = 0,
            CreativeElements = 1,
            AllMedia = 2,
            ProjectBins = 3,

            ProjectGroup = Projects,
            CEGroup = CreativeElements,
            Create = CreativeElements,
            MediaGroup = AllMedia,
            LibraryMedia = AllMedia,
            kGeneralAssets = AllMedia
        };

        /// <summary>
        /// Shortest form: no tooltip text.
        /// </summary>
        public CustomFilterUiHints(string label, string iconGeometryResourceKey)
            : this(label, iconGeometryResourceKey, null, null)
        {
        }

        /// <summary>
        /// Short form that places the filter under the CreativeElements group and uses no linked
        /// tooltip.
        /// </summary>
        public CustomFilterUiHints(string label, string iconGeometryResourceKey,
            string tooltipCaption, string tooltipContent)
            : this(label, iconGeometryResourceKey,
            tooltipCaption, tooltipContent, MainGroup.CreativeElements)
        {
        }

        public CustomFilterUiHints(string label, string iconGeometryResourceKey, string tooltipCaption,
            string tooltipContent, MainGroup parent = MainGroup.CreativeElements, ILinkedToolTip linkedTooltipHolder = null)
        {
            Label = label;
            IconGeometryResourceKey = iconGeometryResourceKey;
            TooltipCaption = tooltipCaption;
            TooltipContent = tooltipContent;
            ParentGroup = parent;
            // Fills only the empty caption and content of the passed holder with this filter's
            // tooltip text. Text that is already set is kept, and the holder object itself is
            // modified.
            if (linkedTooltipHolder != null)
            {
                if (String.IsNullOrEmpty(linkedTooltipHolder.LinkedTooltipCaption))
                {
                    linkedTooltipHolder.LinkedTooltipCaption = tooltipCaption;
                }
                if (String.IsNullOrEmpty(linkedTooltipHolder.LinkedTooltipContent))
                {
                    linkedTooltipHolder.LinkedTooltipContent = tooltipContent;
                }
                LinkedTooltipHolder = linkedTooltipHolder;
            }
        }

        public string Label
        { get; private set; }
        public string TooltipCaption
        { get; private set; }
        public string TooltipContent
        { get; private set; }
        /// <summary>
        /// Contains a pointer to the PreferenceWatcher and the ItemActionWatchers
        /// </summary>
        public ILinkedToolTip LinkedTooltipHolder
        { get; private set; }
        public string IconGeometryResourceKey
        { get; private set; }
        public MainGroup ParentGroup
        { get; private set; }
    }

    /// <summary>
    /// Lets a custom filter report whether it can be shown. The handler is there to signal when
    /// that answer changes.
    /// </summary>
    public abstract class CustomFilterDescriptionStatusBase
    {
        public CustomFilterCanDisplayChangedHandler CanDisplayChangedHandler;
        public abstract bool GetCanDisplay();
    }

    #endregion
}
