/*
 * Reacts to selection and input changes in the montage template editor model, mostly by building a
 * command from the public command registry and running it against the document. SetSelectGraph
 * picks the selected split graph: from the inspector's track selection in picture-in-picture mode,
 * or by scanning the sequence's graphs otherwise. It then recalculates that graph at the preview's
 * current position. Changing Inspector_SelectedIndex reruns this selection, refreshes the
 * dependent state and raises property notifications. Drops onto the canvas are hit-tested at the
 * current time and assign the dropped record to the track under the point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Media.Media3D;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Summary description for MontageEditorModel.
    /// </summary>
    public partial class MontageTemplateEditorModel : EditorModel, IPublicInterface, IMontageTemplateEditorModel
    {
        private enum ClipPropertyKeyFrameCommandType
        {
            None,
            EnableKeyFrame,
            DisableKeyFrame,
            AddKeyFrame,
            DeleteKeyFrame
        };

        #region Member fields

        protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs e);

        #endregion

        /// <summary>
        /// Mute or unmute the audio input based on the specified index
        /// </summary>
        /// <param name="index">index of the input</param>
        /// <param name="mute">true to mute</param>
        private void SetInputMute(int index, bool mute)
        {
            // Each guard below returns silently, so a missing registry or command type makes
            // muting a no-op with no error.
            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();

            if (commandRegistry == null)
            {
                return;
            }
            var setmonatageinputmute = commandRegistry.CreateCommand<IMontageMuteAudioInputCommand>();

            if (setmonatageinputmute == null)
            {
                return;
            }

            setmonatageinputmute.InputId = index;
            setmonatageinputmute.Mute = mute;
            setmonatageinputmute.TargetObjectId = _sourceID;

            // if command is executable, then execute it
            if (setmonatageinputmute.CanDo())
            {
                // lock the current command sequence if necessary
                bool lockSucceed = CommandSequence.TryLockContext(setmonatageinputmute, 0);
                if (lockSucceed)
                {
                    CommandSequence.Execute(setmonatageinputmute);
                }
            }
        }

        /// <summary>
        /// Recalculates the graph at SelectIndex for the preview's current position, with the
        /// duration aligned to the frame length, so SelectIndex must already be set before this is
        /// called.
        /// </summary>
        private SplitGraph GetSplitGraphAtCurrentTime()
        {
            IReCalcSplitGraphCommand command = this.CreateCommand<IReCalcSplitGraphCommand>();
            SplitGraph splitGraph = null;
            command.GetSplitGraphAtCurrentTime(Document, Sequence.ObjectId, SelectIndex, this.PreviewModel.Position, _duration.Align(VideoFormat.FrameLength), ref splitGraph);
            return splitGraph;
        }

        public void SetSelectGraph()
        {
            // In picture-in-picture mode the inspector row is mapped to a track index through
            // _trackIndexList, and that track to its geometry mask graph; an out-of-range row or a
            // result below zero clears the selection.
            if (this.PipEditEnable)
            {
                int graphId = -1;

                if (Inspector_SelectedIndex >= 0 && Inspector_SelectedIndex < _trackIndexList.Count)
                {
                    uint uTrackIndex = (_trackIndexList[Inspector_SelectedIndex]);
                    graphId = GetGeometryMaskGraphID(uTrackIndex);
                }
               
                if (graphId >= 0)
                {
                    SelectIndex = graphId;
                    SelectedGraph = GetSplitGraphAtCurrentTime();
                }
                else
                {
                    SelectIndex = -1;
                    SelectedGraph = null;
                }
            }
            else
            {
                ISequence sequence = _sequence;
                uint count = sequence.GetSplitGraphCount();
                // The count of non-background graphs stops at the first selected graph, because
                // the loop returns there. For example, with graphs [Background, A, B selected, C]
                // it ends at 2 and C is never counted; with nothing selected, every non-background
                // graph is counted.
                _graphShapeCount = 0;

                for (uint i = 0; i < count; i++)
                {
                    SplitGraph graph = sequence.GetSplitGraph(i);
                    if (graph.GetSplitGraphType() != SplitGraphType.Background)
                    {
                        _graphShapeCount++;
                    }

                    if (graph.IsSelected)
                    {
                        SelectIndex = (int)i;
                        SelectedGraph = GetSplitGraphAtCurrentTime();
                        return;
                    }
                }
                SelectIndex = -1;
                SelectedGraph = null;
            }
        }

        public int Inspector_SelectedIndex
        {
            get
            {
                return _inspector_SelectedIndex;
            }

            set
            {
                // Setting the same index again does nothing and raises no notifications.
                if (_inspector_SelectedIndex != value)
                {
                    // The graph selection is updated first, so the refresh steps that follow run
                    // after SelectIndex and SelectedGraph already match the new index.
                    _inspector_SelectedIndex = value;

                    // Update the graph selection based on the new Inspector_SelectedIndex.
                    this.SetSelectGraph();

                    // resort the mintain z index of object
                    RefreshPipItems();

                    // update the key frames
                    UpdateKeyFrames();

                    // A key frame time copied under the previous selection is discarded.
                    _keyFrameCopyTime = MTime.Unassigned;

                    // Propagate notifications.
                    OnPropertyChanged("Inspector_SelectedIndex");
                    OnPropertyChanged("IsClipPropertyBagVisible");
                    OnPropertyChanged("IsSplitGraphPropertyBagVisible");
                    OnPropertyChanged("IsShapeVideoEditModeBtnVisible");

                    OnPropertyChanged("PipEditEnable");
                    OnPropertyChanged("MontageTemplateEditModeValue");
                }
            }
        }

        /// <summary>
        /// Hit-tests pt at the preview's current time; the command fills rec and uTrackIndex, and
        /// the return value tells whether an area was found.
        /// </summary>
        public bool GetAreaByPoint(TGPoint pt, ref List<TGPoint> rec, ref uint uTrackIndex)
        {
            IReCalcSplitGraphCommand command = this.CreateCommand<IReCalcSplitGraphCommand>();
            command.CurrentTime = this.PreviewModel.Position;
            command.Duration = _duration.Align(VideoFormat.FrameLength);
            return command.GetAreaByPoint(Document, Sequence.ObjectId, pt, ref rec, ref uTrackIndex);
        }

        /// <summary>
        /// Dropping an asset with no area under the point changes nothing; otherwise the asset's
        /// record becomes the input of the track that was hit.
        /// </summary>
        public void OnCanvasDrop(Braveren.TaltaNia.AssetDb.IDbObject obj, TGPoint pt)
        {
            uint uTrackIndex = 0;
            List<TGPoint> rec = new List<TGPoint>();
            if (GetAreaByPoint(pt, ref rec, ref uTrackIndex))
            {
                SetInput((int)uTrackIndex, obj.Record);
            }
        }
    }


}
