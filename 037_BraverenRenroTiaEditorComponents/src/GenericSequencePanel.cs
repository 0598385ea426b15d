using System.Collections.Generic;
using System.Windows;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A GenericPanel that shows one track of the sequence of its SequenceModel. The sequence
    /// model is inherited from the timeline control the panel sits in; each view refresh of the
    /// model refreshes the panel, and every clip control it places gets the model, the track and
    /// the changes of that refresh.
    /// </summary>
    public abstract class GenericSequencePanel : GenericPanel
    {
        public static readonly DependencyProperty SequenceModelProperty =
            BasicControl.SequenceModelProperty.AddOwner(typeof(GenericSequencePanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnSequenceModelChanged));

        /// <summary>
        /// The changes of the refresh in progress; null when the whole view is refreshed.
        /// </summary>
        protected IList<ObjectChangedInfo> _changeInfos;

        public SequenceModel SequenceModel
        {
            get { return (SequenceModel)GetValue(SequenceModelProperty); }
            set { SetValue(SequenceModelProperty, value); }
        }

        public ISequence Sequence
        {
            get { return SequenceModel != null ? SequenceModel.Sequence : null; }
        }

        /// <summary>
        /// The track this panel shows, or null while the panel has no sequence or track structure.
        /// </summary>
        public ITrack Track
        {
            get
            {
                ISequence sequence = Sequence;
                if (sequence == null || TrackStructure == null)
                    return null;
                return sequence.GetTrack(TrackStructure.TrackIndex);
            }
        }

        private static void OnSequenceModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GenericSequencePanel panel = (GenericSequencePanel)d;
            SequenceModel oldModel = e.OldValue as SequenceModel;
            if (oldModel != null)
                oldModel.ViewRefreshEvent -= panel.OnViewRefresh;
            SequenceModel newModel = e.NewValue as SequenceModel;
            if (newModel != null)
                newModel.ViewRefreshEvent += panel.OnViewRefresh;
            panel.RefreshTrigger(ViewChangeStates.Unknown);
        }

        private void OnViewRefresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            Refresh(changeInfos, viewChangeState, bForceRefresh);
        }

        /// <summary>
        /// Refreshes the panel for the given changes of the sequence (null: everything may have
        /// changed); the clip controls it places get the same changes.
        /// </summary>
        public void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            _changeInfos = changeInfos;
            try
            {
                RefreshTrigger(viewChangeState);
            }
            finally
            {
                _changeInfos = null;
            }
        }

        public void Refresh()
        {
            Refresh(null, ViewChangeStates.Unknown, true);
        }

        protected override void RefreshClip(IBasicControlInfo clipInfo, bool isNativeChild)
        {
            clipInfo.SequenceModel = SequenceModel;
            clipInfo.Track = Track;
            // A control that showed another clip before has nothing to compare with, so it is
            // refreshed in full.
            clipInfo.Refresh(_changeInfos, ManualViewChangeState, !isNativeChild);
        }
    }
}
