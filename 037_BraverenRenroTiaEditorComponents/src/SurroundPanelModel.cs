/*
 * View model for the surround panner panel, driven by an ITimelineModel whose SurroundTrackData
 * and scrubber time it exposes. It listens to the timeline's property changes and view refreshes,
 * then re-raises change notifications for its own properties and commands so WPF bindings re-read
 * them. Six key-frame commands each act on the surround track data at the current scrubber time
 * and share one can-execute rule. Shutdown detaches it from the timeline's events.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SurroundPanelModel : Braveren.AppFramework.WPF.Model, ISurroundPanelModel
    {
        public SurroundPanelModel(ITimelineModel model)
            : base()
        {
            // Commands are created before Refresh because UpdateAllProperties raises
            // CanExecuteChanged on each of them.
            _moveToLeftKeyFrame = new ModelCommand(ExecuteMoveToLeftKeyFrame, CanWorkWithKeyFrames);
            _moveToRightKeyFrame = new ModelCommand(ExecuteMoveToRightKeyFrame, CanWorkWithKeyFrames);
            _deleteAllKeyFrames = new ModelCommand(ExecuteDeleteAllKeyFrames, CanWorkWithKeyFrames);
            _setKeyFrame = new ModelCommand(ExecuteSetKeyFrame, CanWorkWithKeyFrames);
            _deleteKeyFrame = new ModelCommand(ExecuteDeleteKeyFrame, CanWorkWithKeyFrames);
            _toggleKeyFrame = new ModelCommand(ExecuteToggleKeyFrame, CanWorkWithKeyFrames);

            // Refresh runs while no timeline is set; assigning TimelineModel next raises the
            // notifications again when the model is not null.
            Refresh();
            TimelineModel = model;
            if (TimelineModel != null)
            {
                TimelineModel.PropertyChanged += OnTimelineModelPropertyChanged;
                TimelineModel.ViewRefreshEvent += OnTimelineModelViewRefresh;
            }
        }
        private void OnTimelineModelViewRefresh(IList<Braveren.TaltaNia.ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            // Only the add/delete key-frame button visibility is refreshed. This happens only when
            // the panel is active, a sequence exists, the panel's track index is in range, and the
            // change infos touch that track.
            if (TimelineModel.IsSurroundPanelActivated &&
                TimelineModel.Sequence != null && TimelineModel.SurroundPanelTrackIndex < TimelineModel.Sequence.GetTrackCount())
            {
                if (RefreshDetection.IsTrackInChangedInfos(TimelineModel.Sequence, changeInfos, TimelineModel.SurroundPanelTrackIndex, false))
                    UpdateEditKeyFrameButtons();
            }
        }
        private void OnTimelineModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A track, scrubber or activation change triggers a full refresh, but only while
                // the panel is activated.
                case "SurroundPanelTrackIndex":
                case "ScrubberTime":
                case "IsSurroundPanelActivated":
                    if (TimelineModel.IsSurroundPanelActivated)
                        Refresh();
                    break;
            }
        }

        #region ISurroundPanelModel Members

        public ITimelineModel TimelineModel
        {
            get { return _timelineModel; }
            set
            {
                // Assigning the same model again raises no notifications.
                if (_timelineModel != value)
                {
                    _timelineModel = value;
                    UpdateAllProperties();
                }
            }
        }

        public bool IsDeleteKeyFrameButtonVisible
        {
            get
            {
                // True when the scrubber sits on a key frame; IsAddKeyFrameButtonVisible is its
                // complement, so the two values are always opposite.
                return (SurroundTrackData != null && SurroundTrackData.IsOverKeyFrame(TimelineModel.ScrubberTime));
            }
        }
        public bool IsAddKeyFrameButtonVisible
        {
			get { return (!IsDeleteKeyFrameButtonVisible); }
        }

		public ISurroundTrackData SurroundTrackData
		{
			get
			{
                if (TimelineModel == null)
                    return null;
				return TimelineModel.SurroundTrackData;
			}
		}

		public string Header
		{
			get
			{
                // Empty until a sequence and surround track data exist; otherwise it is the header
                // resource string, a space and the track name.
                if (_timelineModel == null || _timelineModel.Sequence == null || _timelineModel.SurroundTrackData == null)
                    return string.Empty;

				string headerSurround = (string)System.Windows.Application.Current.FindResource("SurroundPannerHeader_String");

				return headerSurround + " " + _timelineModel.Sequence.GetTrackName(_timelineModel.SurroundTrackData.TrackIndex);
			}
		}

        public bool IsSelectionChangeCommitDisabled { get; set; }

        #region Key frame editing

        /// <summary>
        /// Shared can-execute rule for all six key-frame commands; UpdateCommands re-raises it when
        /// state changes.
        /// </summary>
        private bool CanWorkWithKeyFrames(object param)
        {
            return SurroundTrackData != null && TimelineModel != null;
        }

        public System.Windows.Input.ICommand MoveToLeftKeyFrame { get { return _moveToLeftKeyFrame; } }
        /// <summary>
        /// Each Execute method passes the current scrubber time to the matching track-data
        /// operation.
        /// </summary>
        private void ExecuteMoveToLeftKeyFrame(object param)
        {
            SurroundTrackData.MoveToLeftKeyFrame(TimelineModel.ScrubberTime);
        }

        public System.Windows.Input.ICommand MoveToRightKeyFrame { get { return _moveToRightKeyFrame; } }
        private void ExecuteMoveToRightKeyFrame(object param)
        {
            SurroundTrackData.MoveToRightKeyFrame(TimelineModel.ScrubberTime);
        }

        public System.Windows.Input.ICommand DeleteAllKeyFrames { get { return _deleteAllKeyFrames; } }
        private void ExecuteDeleteAllKeyFrames(object param)
        {
            SurroundTrackData.DeleteAllKeyFrames(TimelineModel.ScrubberTime);
        }

        public System.Windows.Input.ICommand SetKeyFrame { get { return _setKeyFrame; } }
        private void ExecuteSetKeyFrame(object param)
        {
            SurroundTrackData.SetKeyFrame(TimelineModel.ScrubberTime);
        }

        public System.Windows.Input.ICommand DeleteKeyFrame { get { return _deleteKeyFrame; } }
        private void ExecuteDeleteKeyFrame(object param)
        {
            SurroundTrackData.DeleteKeyFrame(TimelineModel.ScrubberTime);
        }

        public System.Windows.Input.ICommand ToggleKeyFrame { get { return _toggleKeyFrame; } }
        private void ExecuteToggleKeyFrame(object param)
        {
            SurroundTrackData.ToggleKeyFrame(TimelineModel.ScrubberTime);
        }

        #endregion

        public void Refresh()
        {
            UpdateAllProperties();
        }

        /// <summary>
        /// Called with true when a slider drag starts, and with false when it stops or a selection
        /// commits. It does nothing when there is no track data.
        /// </summary>
        public void UpdateSurroundTrackData(bool isStartAction)
		{
            if (SurroundTrackData != null)
                SurroundTrackData.IsSimulationMode = isStartAction;
		}
        #endregion

        /// <summary>
        /// Detaches the handlers added in the constructor before the base shutdown.
        /// </summary>
        public override bool Shutdown()
        {
            if (TimelineModel != null)
            {
                TimelineModel.PropertyChanged -= OnTimelineModelPropertyChanged;
                TimelineModel.ViewRefreshEvent -= OnTimelineModelViewRefresh;
            }
            return base.Shutdown();
        }

        private void UpdateEditKeyFrameButtons()
        {
			OnPropertyChanged("IsAddKeyFrameButtonVisible");
			OnPropertyChanged("IsDeleteKeyFrameButtonVisible");
		}
        private void UpdateCommands()
        {
            _moveToLeftKeyFrame.OnCanExecuteChanged();
            _moveToRightKeyFrame.OnCanExecuteChanged();
            _deleteKeyFrame.OnCanExecuteChanged();
            _deleteAllKeyFrames.OnCanExecuteChanged();
            _setKeyFrame.OnCanExecuteChanged();
            _toggleKeyFrame.OnCanExecuteChanged();
        }
        /// <summary>
        /// Raises change notifications for each bound property and all six commands; both Refresh
        /// and the TimelineModel setter use it.
        /// </summary>
        private void UpdateAllProperties()
        {
            OnPropertyChanged("TimelineModel");
            OnPropertyChanged("SurroundTrackData");
            OnPropertyChanged("Header");
            UpdateEditKeyFrameButtons();
            UpdateCommands();
        }
        #region Data Members

        private ITimelineModel _timelineModel = null;

        private readonly ModelCommand _moveToLeftKeyFrame;
        private readonly ModelCommand _moveToRightKeyFrame;
        private readonly ModelCommand _deleteAllKeyFrames;
        private readonly ModelCommand _setKeyFrame;
        private readonly ModelCommand _deleteKeyFrame;
        private readonly ModelCommand _toggleKeyFrame;
        #endregion

    }
}
