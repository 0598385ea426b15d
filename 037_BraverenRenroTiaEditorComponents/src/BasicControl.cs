/*
 * Keeps the sequence model, track structure and clip index as dependency properties and turns
 * changes to them into calls of virtual hooks. A new SequenceModel or TrackStructure first moves
 * this control's event subscriptions from the old object to the new one, then calls the matching
 * On…Changed hook, then raises PropertyChanged; a new ClipIndex goes straight to
 * OnClipIndexChanged. The _loaded flag folds repeated Loaded and Unloaded events into paired
 * OnSingleLoaded and OnSingleUnloaded calls. Every virtual member here does nothing or returns a
 * fixed value until a derived control overrides it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Base of the timeline's controls (clips, track headers, keyframe views): holds the sequence
    /// model, the track structure and the clip the control shows, and tells derived controls when
    /// any of them changes. Refresh and the Render* methods are what the panels call.
    /// </summary>
    public class BasicControl : UserControl, IBasicControlInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Inherits lets a control take the model from the nearest ancestor that sets it, so one
        /// panel setting it reaches its nested controls; each change of the effective value,
        /// inherited or set, calls SequenceModelChanged on the control itself.
        /// </summary>
        public static readonly DependencyProperty SequenceModelProperty =
            DependencyProperty.Register("SequenceModel", typeof(SequenceModel), typeof(BasicControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, (d, e) => ((BasicControl)d).SequenceModelChanged(e)));

        /// <summary>
        /// Not inherited, unlike SequenceModel: each control must have it set or bound itself, and
        /// it stays null until then.
        /// </summary>
        public static readonly DependencyProperty TrackStructureProperty =
            DependencyProperty.Register("TrackStructure", typeof(ITrackViewStructure), typeof(BasicControl),
                new PropertyMetadata(null, (d, e) => ((BasicControl)d).TrackStructureChanged(e)));

        /// <summary>
        /// Defaults to 0; the callback fires only when the value changes, so setting the same index
        /// again does not reach OnClipIndexChanged.
        /// </summary>
        public static readonly DependencyProperty ClipIndexProperty =
            DependencyProperty.Register("ClipIndex", typeof(uint), typeof(BasicControl),
                new PropertyMetadata(0u, (d, e) => ((BasicControl)d).OnClipIndexChanged((uint)e.OldValue, (uint)e.NewValue)));

        public static readonly DependencyProperty GenericViewIDProperty =
            DependencyProperty.Register("GenericViewID", typeof(string), typeof(BasicControl), new PropertyMetadata(""));

        /// <summary>
        /// True between a handled Loaded and the next Unloaded; the two event handlers use it so
        /// each hook runs once per pair.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// _isUsed, _objectId and the two visible-range fields sit behind plain properties that
        /// raise no PropertyChanged and call no hook; of these fields only Track notifies.
        /// </summary>
        private bool _isUsed;
        private ID _objectId;
        private ITrack _track;
        private double _parentVisibleStartTime;
        private double _parentVisibleTimespan;

        public BasicControl()
        {
            // The control subscribes to its own events, so these subscriptions last exactly as
            // long as the control.
            this.IsVisibleChanged += OnIsVisibleChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public SequenceModel SequenceModel
        {
            get { return (SequenceModel)GetValue(SequenceModelProperty); }
            set { SetValue(SequenceModelProperty, value); }
        }

        /// <summary>
        /// The sequence of the sequence model, or null while the control has no model.
        /// </summary>
        public ISequence Sequence
        {
            // Computed on each read; PropertyChanged is raised only as SequenceModel, never as
            // Sequence, so a listener must watch SequenceModel to see this change.
            get { return SequenceModel != null ? SequenceModel.Sequence : null; }
        }

        public ITrackViewStructure TrackStructure
        {
            get { return (ITrackViewStructure)GetValue(TrackStructureProperty); }
            set { SetValue(TrackStructureProperty, value); }
        }

        public uint ClipIndex
        {
            get { return (uint)GetValue(ClipIndexProperty); }
            set { SetValue(ClipIndexProperty, value); }
        }

        public string GenericViewID
        {
            get { return (string)GetValue(GenericViewIDProperty); }
            set { SetValue(GenericViewIDProperty, value); }
        }

        public ID ObjectId
        {
            get { return _objectId; }
            set { _objectId = value; }
        }

        public ITrack Track
        {
            get { return _track; }
            set
            {
                // Compares references, so setting the same track again raises nothing, while going
                // from a track to null does raise.
                if (_track != value)
                {
                    _track = value;
                    OnPropertyChanged("Track");
                }
            }
        }

        /// <summary>
        /// Set by the panel that places the control; a control that is not used is hidden and
        /// may be given to another clip.
        /// </summary>
        public bool IsUsed
        {
            get { return _isUsed; }
            set { _isUsed = value; }
        }

        public double ParentVisibleStartTime
        {
            get { return _parentVisibleStartTime; }
            set { _parentVisibleStartTime = value; }
        }

        public double ParentVisibleTimespan
        {
            get { return _parentVisibleTimespan; }
            set { _parentVisibleTimespan = value; }
        }

        public virtual void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
        }

        /// <summary>
        /// Refreshes the whole control, as after an unknown change.
        /// </summary>
        public void Refresh()
        {
            // Passes a null change list, the Unknown state and a forced refresh, so any override
            // must accept null changeInfos.
            Refresh(null, ViewChangeStates.Unknown, true);
        }

        /// <summary>
        /// Lets a control bring its cached state up to date without drawing, as Refresh would.
        /// </summary>
        public virtual void SimulateRefresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
        }

        #region rendering of clips that have no control of their own

        public virtual ViewDetail GetViewDetail(double w)
        {
            // Full detail for every width w until overridden.
            return ViewDetail.full;
        }

        public virtual ViewDetail GetViewDetailOverride(double w, uint clipIndex, ITrack track)
        {
            // None for every width, clip and track until overridden.
            return ViewDetail.none;
        }

        /// <summary>
        /// The three Render methods draw nothing by default; a derived control overrides the ones
        /// it uses.
        /// </summary>
        public virtual void RenderSimple(DrawingContext dc, Rect rect, ITrack track, uint clipIndex, bool isSelected)
        {
        }

        public virtual void RenderBlock(DrawingContext dc, Rect rect, ObjectType blockType, bool isSelected)
        {
        }

        public virtual void RenderFull(DrawingContext dc, Rect rect, uint clipIndex)
        {
        }

        #endregion

        #region change notifications for derived controls

        private void SequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes from the old model before subscribing to the new one, so a replaced
            // model no longer calls this control; the callback is not raised for an unchanged
            // value, so one model is not subscribed twice here.
            INotifyPropertyChanged oldModel = e.OldValue as INotifyPropertyChanged;
            if (oldModel != null)
                oldModel.PropertyChanged -= OnSequenceModelPropertyChanged;
            INotifyPropertyChanged newModel = e.NewValue as INotifyPropertyChanged;
            if (newModel != null)
                newModel.PropertyChanged += OnSequenceModelPropertyChanged;
            // The flag is read anew at each change, so it must keep its value while a model stays
            // bound; otherwise a model subscribed while it was true keeps its Refresh subscription
            // after being replaced.
            if (IsWantRefreshHandler)
            {
                SequenceModel oldSequenceModel = e.OldValue as SequenceModel;
                if (oldSequenceModel != null)
                    oldSequenceModel.ViewRefreshEvent -= Refresh;
                SequenceModel newSequenceModel = e.NewValue as SequenceModel;
                if (newSequenceModel != null)
                    newSequenceModel.ViewRefreshEvent += Refresh;
            }
            // The hook runs after the subscriptions have moved and before PropertyChanged, so
            // listeners see whatever state the override leaves.
            OnSequenceModelChanged(e);
            OnPropertyChanged("SequenceModel");
        }

        /// <summary>
        /// Set (before the sequence model is bound) by a control that refreshes itself on each view
        /// refresh of its sequence model.
        /// </summary>
        public bool IsWantRefreshHandler { get; set; }

        private void TrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
            // Same order as for the sequence model: leave the old structure's ChangeEvent, join
            // the new one, run the hook, then notify.
            ITrackViewStructure oldStructure = e.OldValue as ITrackViewStructure;
            if (oldStructure != null)
                oldStructure.ChangeEvent -= OnTrackStructurePropertyChanged;
            ITrackViewStructure newStructure = e.NewValue as ITrackViewStructure;
            if (newStructure != null)
                newStructure.ChangeEvent += OnTrackStructurePropertyChanged;
            OnTrackStructureChanged(e);
            OnPropertyChanged("TrackStructure");
        }

        protected virtual void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        protected virtual void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        protected virtual void OnTrackStructurePropertyChanged(ITrackViewStructure sender, string propertyName)
        {
        }

        protected virtual void OnClipIndexChanged(uint oldClipIndex, uint newClipIndex)
        {
        }

        /// <summary>
        /// Wired to IsVisibleChanged in the constructor; does nothing until overridden.
        /// </summary>
        protected virtual void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Loaded and Unloaded can come more than once; OnSingleLoaded and OnSingleUnloaded run
        /// once per loaded/unloaded pair.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A second Loaded with no Unloaded in between is ignored, so OnSingleLoaded never runs
            // twice in a row.
            if (!_loaded)
            {
                _loaded = true;
                OnSingleLoaded();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // An Unloaded with no handled Loaded before it is ignored the same way.
            if (_loaded)
            {
                _loaded = false;
                OnSingleUnloaded();
            }
        }

        protected virtual void OnSingleLoaded()
        {
        }

        protected virtual void OnSingleUnloaded()
        {
        }

        #endregion
    }
}
