/*
 * Builds the per-track clip mask views of a timeline. A body control keeps one change-notifying
 * ClipMaskStructure per mask slot, and a header control sizes its grid to the same slot count.
 * Both get the slot count from SequenceHelper.GetTrackClipMaskMaxCount for the track at
 * TrackStructure.TrackIndex. They react to a new sequence model, a new track structure, or a
 * Refresh call carrying change infos. Track content changes rebuild the slots or the height, while
 * track-property and sequence changes only re-raise IsMainTrack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One entry per mask slot; PropertyChanged fires only when MaskIndex really changes, so
    /// assigning the same index twice raises nothing.
    /// </summary>
    public class ClipMaskStructure : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _maskIndex;
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public int MaskIndex
        {
            get => _maskIndex;
            set
            {
                if (_maskIndex != value)
                {
                    _maskIndex = value;
                    OnPropertyChanged("MaskIndex");
                }
            }
        }
    }
    /// <summary>
    /// Interaction logic for BasicClipMaskTrackControl.xaml
    /// </summary>
    public partial class BasicClipMaskTrackControl : BasicSelectionControl
    {
        /// <summary>
        /// Reused across refreshes: entries are added, removed or renumbered in place, and
        /// MaskStructureCollection hands out this same instance.
        /// </summary>
        List<ClipMaskStructure> _maskStructureCollection = new List<ClipMaskStructure>();

        public BasicClipMaskTrackControl()
        {
            InitializeComponent();
            IsWantRefreshHandler = true;
        }

        protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnSequenceModelChanged(e);

            // Slots are rebuilt only when a model is assigned, but IsMainTrack is re-raised either
            // way so bindings re-read it, which yields false when the sequence is gone.
            if (e.NewValue != null)
            {
                RefreshClipMaskCollection();
            }

            RefreshTrackProperties();
            RefreshSequenceProperties();
        }

        protected override void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnTrackStructureChanged(e);
            RefreshClipMaskCollection();
            RefreshTrackProperties();
        }

        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            // Nothing is refreshed without a sequence and track structure, or for an inactive
            // track.
            if (Sequence == null || TrackStructure == null)
                return;

            if (!TrackStructure.IsActive)
                return;

            // The index-based overload decides whether the slots must be rebuilt; the
            // TrackStructure-based overload below decides only the IsMainTrack notification.
            if (RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure.TrackIndex, false))
            {
                RefreshClipMaskCollection();
            }
            // While the document is simulating, track property notifications are skipped, but slot
            // rebuilding above still happens.
            if (SequenceModel.IsDocumentSimulating == false)
            {
                if (RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure, false))
                {
                    RefreshTrackProperties();
                }
            }
            if (RefreshDetection.IsSequenceInChangedInfos(Sequence, changeInfos))
            {
                RefreshSequenceProperties();
            }
        }

        /// <summary>
        /// Grows the list by appending entries and shrinks it from the end, then numbers the slots
        /// in reverse; the list box is refreshed only when one of these steps changed something.
        /// </summary>
        private void RefreshClipMaskCollection()
        {
            if (Sequence == null || TrackStructure == null)
                return;
            // TrackStructure is null-checked here. Callers reach this with TrackStructure
            // possibly unset, for example from OnSequenceModelChanged.
            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
            int maskCount = SequenceHelper.GetTrackClipMaskMaxCount(track);
            bool bModified = false;
            while (_maskStructureCollection.Count < maskCount)
            {
                bModified = true;
                _maskStructureCollection.Add(new ClipMaskStructure());
            }
            while (_maskStructureCollection.Count > maskCount)
            {
                bModified = true;
                // Removing at position maskCount always drops the first surplus entry; for
                // example, 5 entries and maskCount 3 removes position 3 twice.
                _maskStructureCollection.RemoveAt(maskCount);
            }
            for (int index = 0; index < maskCount; index++)
            {
                // The first entry gets the highest mask index; with maskCount 3 the entries hold
                // 2, 1, 0.
                if (_maskStructureCollection[index].MaskIndex != (maskCount - index - 1))
                {
                    bModified = true;
                    _maskStructureCollection[index].MaskIndex = maskCount - index - 1;
                }
            }

            if (bModified)
            {
                // List<T> raises no collection notifications, so the list box must be told to
                // re-read its items.
                clipMaskListBox.Items.Refresh();
            }
        }

        private void RefreshSequenceProperties()
        {
            // IsMainTrack compares the sequence's main track index with this track's index, so a
            // sequence change can flip it as well as a track change.
            OnPropertyChanged("IsMainTrack");
        }

        /// <summary>
        /// Updates properties that depend on track 
        /// </summary>
        private void RefreshTrackProperties()
        {
            OnPropertyChanged("IsMainTrack");
        }

        /// <summary>
        /// Returns true if this track is the main track.
        /// </summary>
        public bool IsMainTrack
        {
            get
            {
                // False whenever the track structure or sequence is missing.
                return TrackStructure != null && Sequence != null && TrackStructure.TrackIndex == Sequence.GetMainTrackIndex();
            }
        }

        public List<ClipMaskStructure> MaskStructureCollection
        {
            get { return _maskStructureCollection; }
        }
    }

    public partial class BasicClipMaskTrackHeaderControl : BasicControl
    {
        public BasicClipMaskTrackHeaderControl()
        {
            InitializeComponent();
            IsWantRefreshHandler = true;
        }

        protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnSequenceModelChanged(e);

            if (e.NewValue != null)
            {
                RefreshHeight();
            }

            RefreshTrackProperties();
            RefreshSequenceProperties();
        }

        protected override void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnTrackStructureChanged(e);
            RefreshHeight();
            RefreshTrackProperties();
        }

        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (Sequence == null || TrackStructure == null)
                return;

            if (!TrackStructure.IsActive)
                return;

            if (RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure.TrackIndex, false))
            {
                RefreshHeight();
            }
            if (SequenceModel.IsDocumentSimulating == false)
            {
                if (RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure, false))
                {
                    RefreshTrackProperties();
                }
            }
            if (RefreshDetection.IsSequenceInChangedInfos(Sequence, changeInfos))
            {
                RefreshSequenceProperties();
            }
        }

        /// <summary>
        /// Leaves the grid height unchanged when the sequence is invalid, the track is missing, or
        /// the translated height string does not parse.
        /// </summary>
        private void RefreshHeight()
        {
            if (Sequence == null || !Sequence.Valid)
                return;
            if (TrackStructure == null)
                return;

            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
            if (track == null)
                return;

            // The per-slot height comes from the string table and is parsed with Double.TryParse,
            // which uses the current culture.
            string strHeight = StringTranslator.GetString("Timeline.ClipMaskTrackDefaultHeight");

            double fHeightAdj;
            if (!Double.TryParse(strHeight, out fHeightAdj))
                return;

            int maskCount = SequenceHelper.GetTrackClipMaskMaxCount(track);
            // For example, 3 mask slots with a parsed height of 20 give a grid height of 60; zero
            // slots collapse the grid to 0.
            grid.Height = maskCount * fHeightAdj;
        }

        private void RefreshSequenceProperties()
        {
            OnPropertyChanged("IsMainTrack");
        }

        /// <summary>
        /// Updates properties that depend on track 
        /// </summary>
        private void RefreshTrackProperties()
        {
            OnPropertyChanged("IsMainTrack");
        }

        /// <summary>
        /// Returns true if this track is the main track.
        /// </summary>
        public bool IsMainTrack
        {
            get
            {
                return TrackStructure != null && Sequence != null && TrackStructure.TrackIndex == Sequence.GetMainTrackIndex();
            }
        }
    }
}
