/*
 * Creates and manages masks on the sequence timeline through the MaskEditorModel held in
 * DataContext. All edits are built as commands and run on TimelineModel.CommandSequence. A
 * standard mask first looks for selected clips on non-mask tracks and adds one mask track per such
 * track, covering its selection, as one main command plus sub commands. With no such selection, it
 * adds a single mask of the project's default duration at the scrubber. The clip-mask path adds a
 * mask to the selected clip. Other handlers edit, save or load masks, reorder the clip mask list
 * by drag and drop, and open the help page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using System.Collections.Generic;
using Braveren.RenroTia.ElromexTools;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskCreateControl : UserControl
    {
        public MaskCreateControl()
        {
            InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// The action is chosen by the button's Name, so the XAML names must match these strings
        /// exactly; any other name does nothing.
        /// </summary>
        private void OnCreateButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;

            Button button = sender as Button;
            if (button == null)
            {
                return;
            }
            string name = button.Name;

            //
            // Work around to avoid code duplication
            // 
            switch (name)
            {
                case "standardMaskButton":
                    {
                        CreateStandardMask();
                        break;
                    }

                case "standardClipMaskButton":
                    {
                        CreateStandardClipMask();
                        break;
                    }
            }
        }

        /// <summary>
        /// Click on the Restore from file button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadMaskButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null)
            {
                return;
            }

            // Loading goes to the clip mask whenever a clip mask can be created, and to the track
            // mask otherwise.
            if (model.CanCreateClipMask())
            {
                model.LoadClipMask(false);

            }
            else
            {
                model.LoadTrackMask(false);
            }
        }

        #endregion

        #region Command helper functions
        /// <summary>
        /// Creates a standard clip mask on the selected track and selected clip In the time line 
        /// </summary>
        private void CreateStandardClipMask()
        {
            // GetMaskEditorModel and GetSequence throw NullReferenceException to signal a missing
            // model, sequence or mask record. The exception is caught here so the click does
            // nothing.
            try
            {
                if (GetMaskEditorModel().CanCreateClipMask())
                {
                    AddClipMaskToSelectedClip();
                }
            }
            catch(NullReferenceException)
            {

            }
        }

        /// <summary>
        /// Called to add a clip mask to the selected clip
        /// </summary>
        private void AddClipMaskToSelectedClip()
        {
            // The track and clip indices come from the model's selection. The command targets the
            // sequence by ObjectId, uses the timeline's edit mode and is flagged as a create.
            try
            {
                uint trackIndex = 0;
                uint clipIndex = 0;
                GetMaskEditorModel().GetSelectedTrackIndexAndClipIndex(out trackIndex, out clipIndex);
                ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
                ISeuquenceAddClipMaskCommand command = registry.CreateCommand<ISeuquenceAddClipMaskCommand>();
                command.SetSequence(GetSequence(GetMaskEditorModel()).ObjectId);
                command.SetEditMode(GetMaskEditorModel().TimelineModel.EditMode);

                command.ClipIndex = clipIndex;
                command.TrackIndex = trackIndex;
                command.MaskType = (uint)MaskType.Mask;
                command.IsCreate = true;

                GetMaskEditorModel().TimelineModel.CommandSequence.Execute(command);
            }
            catch(NullReferenceException )
            {
            }
        }

        /// <summary>
        /// Helper to return the sequenc from the model,
        /// if the mask asset or the sequence is null this function throws a null reference exception
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        /// <exception cref="NullReferenceException"></exception>
        private ISequence GetSequence(MaskEditorModel model)
        {
            ISequence sequence = model.Sequence;

            if ((sequence == null) || (model.MaskRecord == null))
            {
                throw new NullReferenceException();
            }

            return sequence;
        }

        /// <summary>
        /// Helper to return the mask editor model, if the data context is not of type mask editor model 
        /// this function throws a null reference exeption
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NullReferenceException"></exception>
        private MaskEditorModel GetMaskEditorModel()
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null)
            {
                throw new NullReferenceException();
            }

            return model;
        }

        /// <summary>
        /// Delivers the default duration of a mask. Used for creating standard masks.
        /// </summary>
        /// <returns></returns>
        private MTime GetDefaultDuration()
        {
            // The default comes from the project settings and is aligned to the frame length when
            // a mask model is available; without one it is returned unaligned.
            IProjectSettingsInspectorControlPanelModel model = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            MTime duration = new MTime(model.DefaultMasksDuration);

            // Align the duration to frame grid.
            MaskEditorModel maskModel = DataContext as MaskEditorModel;
            if (maskModel == null)
            {
                return duration;
            }

            duration.Align((double)maskModel.TimelineModel.VideoFormat.FrameLength);
            return duration;
        }

        private void CreateStandardMask()
        {
            AddMask(MaskType.Mask);
        }

        /// <summary>
        /// DataContext must be a MaskEditorModel, because model is used without a null check. A
        /// selection-based insert takes precedence, and the default single mask is only the
        /// fallback.
        /// </summary>
        private void AddMask(MaskType type)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            ISequence sequence = model.Sequence;
            if (sequence == null || model.MaskRecord == null)
            {
                return;
            }

            // If there are video or audio clips selected, insert the mask on new track corresponding to 
            // each of the selected clip
            if(true == InsertMaskTrackAccordingToClipSelection(type))
            {
                return;
            }

            // no video clip selected 
            MTime duration = GetDefaultDuration();
            // The mask starts at the scrubber and its record spans from 0 to the default duration.
            MTime startPosition = (MTime)model.TimelineModel.ScrubberTime;
            bool newTrack = true;
            uint insertTrackIndex = GetInsertTrackIndex(ref newTrack, sequence.GetMainTrackIndex());
            uint maskTrackCni = model.TimelineModel.GetMaskTrackCnt(insertTrackIndex);

            MaskTrackInfo maskInfo = new MaskTrackInfo();
            maskInfo.RecordInfo = new RecordInsertInfo(model.MaskRecord.Guid, new MTime(0), duration);
            maskInfo.MaskType = type;
            maskInfo.NewTrack = newTrack;
            // The name is built from the count of mask tracks at the insert index plus one; for
            // example, a count of 2 gives the name for 3.
            maskInfo.NewTrackName = model.TimelineModel.GetNewMaskTrackName(maskTrackCni + 1);
            maskInfo.RecIn = startPosition;
            maskInfo.TrackIndex = insertTrackIndex;
            maskInfo.IsSubCommand = false;

            InsertMaskTrack(maskInfo);
        }

        private void InsertMaskTrack(MaskTrackInfo info)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            ISequence sequence = model.Sequence;
            if (sequence == null || model.MaskRecord == null)
            {
                return;
            }

            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            ISequenceAddEffectClipCommand command = registry.CreateCommand<ISequenceAddEffectClipCommand>();
            command.SetSequence(sequence.ObjectId);
            command.SetEditMode(model.TimelineModel.EditMode);
            command.AddInsertInfo(info.RecordInfo);
            command.NewTrackName = info.NewTrackName;
            command.TrackIndex = info.TrackIndex;
            command.NewTrack = info.NewTrack;
            command.MaskType = (uint)info.MaskType;
            command.RecIn = info.RecIn;
            command.IsSubCommand = info.IsSubCommand;
            model.TimelineModel.CommandSequence.Execute(command);
        }

        /// <summary>
        /// Walks down from mainTrackIndex - 1 toward 0 and stops at the first track that is not a
        /// mask track. The insert index is one past it. For example, with mainTrackIndex 3, track 2
        /// a mask and track 1 a video track, the index is 2. If every lower track is a mask, or
        /// mainTrackIndex is 0, i ends at -1 and the index is 0. isNewTrack is set to true in every
        /// case.
        /// </summary>
        private uint GetInsertTrackIndex(ref bool isNewTrack, uint mainTrackIndex)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            ISequence sequence = model.Sequence;
            // default behavior, insert the mask on a new track above main track
            int i = 0;
            uint insertTrackIndex = 0;
            for (i = (int)mainTrackIndex - 1; i >= 0; i--)
            {
                ITrack track = sequence.GetTrack((uint)i);
                if (track.GetTrackType() != TrackType.Mask)
                {
                    isNewTrack = true;
                    insertTrackIndex = (uint)(i + 1);
                    break;
                }
            }

            if (i == -1)
            {
                isNewTrack = true;
                insertTrackIndex = 0;
            }

            return insertTrackIndex;
        }

        private void EditMaskButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null)
            {
                return;
            }

            Button button = sender as Button;
            if (button != null)
            {
                MaskEffectStruct s = button.DataContext as MaskEffectStruct;
                ITrack track = model.TimelineModel.Sequence.GetTrack((uint)s.Index);
                if (track != null)
                {
                    // The selection time is the mean of GetClipTime(0, 0) and GetClipTime(0, 1);
                    // for example, 10 and 14 give 12. Selecting at that time on the track replaces
                    // the current selection.
                    double time = (track.GetClipTime(0, 0) + track.GetClipTime(0, 1)) / 2;
                    model.TimelineModel.SelectSingle((uint)s.Index, new MTime(time), SelectionType.Replace);
                }
            }
        }

        private void SaveMaskButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null)
            {
                return;
            }

            Button button = sender as Button;
            if (button != null)
            {
                MaskEffectStruct s = button.DataContext as MaskEffectStruct;
                ITrack track = model.TimelineModel.Sequence.GetTrack((uint)s.Index);
                if (track != null)
                {
                    // The saved duration is the difference of the same two clip times used by
                    // EditMaskButtonClick.
                    double duration = track.GetClipTime(0, 1) - track.GetClipTime(0, 0);
                    model.SaveTrackMask((uint)s.Index, duration);
                }
            }
        }
        #endregion  Command helper functions

        #region MaskCreate
        /// <summary>
        /// Returns true only if at least one mask track was inserted, which tells AddMask to skip
        /// its default insert.
        /// </summary>
        private bool InsertMaskTrackAccordingToClipSelection(MaskType type)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null || model.MaskRecord == null)
            {
                return false;
            }

            ISequence sequence = model.Sequence;
            if (sequence == null)
            {
                return false;
            }

            List<MaskTrackInfo> list = new List<MaskTrackInfo>();

            uint numTracks = sequence.GetTrackCount();
            // Tracks are visited from the highest index down to 0, so the list follows that order.
            // Each non-mask track with at least one selected clip adds one entry.
            for (int i = (int)numTracks - 1; i >= 0; i--)
            {
                ITrack track = sequence.GetTrack((uint)i);
                if (track.GetTrackType() != TrackType.Mask)
                {
                    MaskTrackInfo maskInfo = new MaskTrackInfo();
                    if (GetMaskInfoFromTrack(i, ref maskInfo))
                    {
                        maskInfo.MaskType = type;
                        maskInfo.IsSubCommand = true;
                        uint cni = model.TimelineModel.GetMaskTrackCnt(maskInfo.TrackIndex);
                        maskInfo.NewTrackName = model.TimelineModel.GetNewMaskTrackName(cni + 1);
                        list.Add(maskInfo);
                    }
                }
            }

            if (list.Count == 0)
            {
                return false;
            }

            // The last one should be the main command, the others should be created to be sub command of the last one
            MaskTrackInfo main = list[list.Count - 1];
            main.IsSubCommand = false;
            list.RemoveAt(list.Count - 1);
            list.Add(main);

            foreach (MaskTrackInfo info in list)
            {
                InsertMaskTrack(info);
            }

            return true;
        }

        /// <summary>
        /// Spans from the rec-in of the first selected clip to the rec-out of the last one, in clip
        /// order, including any gaps. For example, selected clips at 2–5 and 8–10 give RecIn 2 and
        /// a duration of 8. Returns false when nothing on the track is selected.
        /// </summary>
        private bool GetMaskInfoFromTrack(int trackIndex, ref MaskTrackInfo maskInfo)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null || model.MaskRecord == null)
            {
                return false;
            }
            ISequence sequence = model.Sequence;
            if (sequence == null)
            {
                return false;
            }
            MTime startTime = MTime.Unassigned;
            MTime endTime = MTime.Unassigned;

            ITrack track = sequence.GetTrack((uint)trackIndex);
            uint clipCount = track.GetClipCount();
            for (uint cni = 0; cni < clipCount; cni++)
            {
                IBaseClip clip = track.GetClip(cni);
                if (track.IsSelected(cni))
                {
                    MTime recIn = track.GetRecIn(cni);
                    MTime recOut = recIn + track.GetDuration(cni);
                    if (startTime == MTime.Unassigned)
                    {
                        startTime = recIn;
                        endTime = recOut;
                    }
                    else
                    {
                        endTime = recOut;
                    }
                }
            }

            if (startTime == MTime.Unassigned)
            {
                return false;
            }

            maskInfo.RecordInfo = new RecordInsertInfo(model.MaskRecord.Guid, new MTime(0), endTime - startTime);
            bool newTrack = false;
            // The insert index is found with this track as the starting point, so the mask goes
            // past the nearest non-mask track below it.
            maskInfo.TrackIndex = GetInsertTrackIndex(ref newTrack, (uint)trackIndex);
            maskInfo.NewTrack = newTrack;
            maskInfo.RecIn = startTime;
            return true;
        }
        #endregion MaskCreate

        #region Face Track
        private void EditClipMaskList_CanDrop(object sender, DropEventArgs e)
        {
            // Drops that come from outside this list are refused.
            if (!e.IsSelfDrop)
            { // only items of this list can be dropped
                e.DragEventArgs.Effects = DragDropEffects.None;
            }
        }

        private void EditClipMaskList_CanDrag(object sender, CanDragEventArgs e)
        {
            e.CanDrag = true;
            e.Handled = true;
        }

        private void EditClipMaskList_BeginDrag(object sender, DraggingEventArgs e)
        {
        }

        private void EditClipMaskList_Dropped(object sender, DropEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;

            if (e.DropFlags == Braveren.AppFramework.WPF.DropFlags.None || model == null)
            {
                return;
            }

            string braverenTreeViewDragHandle = "DragHandleSelfBraverenTreeView";
            string braverenTreeViewSelectionFormat = "BraverenTreeViewSelection";
            IDataObject dataObject = e.DragEventArgs.Data;
            // The selection data is read only when the tree view's own drag-handle format is
            // present.
            if (dataObject.GetDataPresent(braverenTreeViewDragHandle))
            {
                BraverenTreeView.BraverenTreeViewDragData dragData =
                    (BraverenTreeView.BraverenTreeViewDragData)dataObject.GetData(braverenTreeViewSelectionFormat);
                if (dragData.Item != null && dragData.NodeItemsSource != null)
                {
                    ItemsControl target = e.RelatedTarget as ItemsControl;

                    ItemsControl targetParent = EditClipMaskList.GetParentNode(e.RelatedTarget as DependencyObject);
                    // The target index is the position of the drop container inside its parent
                    // node.
                    int targetIndex = targetParent.ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);
                    int sourceIndex = dragData.NodeItemsSource.IndexOf(dragData.Item);

                    bool isDuplicate = (Keyboard.Modifiers == ModifierKeys.Control);

                    if (!isDuplicate)
                    {
                        // Adjusts the index for a move. For example, source 1 and target 4 dropped
                        // Below gives 3, and source 4 and target 1 dropped Above gives 2. If the
                        // result equals the source, nothing changes.
                        if (sourceIndex < targetIndex && e.DropFlags == Braveren.AppFramework.WPF.DropFlags.Below)
                        {
                            targetIndex--;
                        }
                        else if (targetIndex < sourceIndex && e.DropFlags == Braveren.AppFramework.WPF.DropFlags.Above)
                        {
                            targetIndex++;
                        }

                        if (targetIndex == sourceIndex)
                        {
                            return; // drop on the same item, nothing to do
                        }
                    }
                    else
                    {
                        // With Control held, an Above drop moves the index up by one unless it is
                        // already the last index of ClipMaskList, which keeps it in range.
                        if (e.DropFlags == Braveren.AppFramework.WPF.DropFlags.Above && targetIndex < model.ClipMaskList.Count - 1)
                        {
                            targetIndex++;
                        }
                    }

                    // Both indices are used directly on ClipMaskList, so the list's order must
                    // match the dragged node source.
                    IClipMaskItemModel sourceItem = model.ClipMaskList[sourceIndex];
                    IClipMaskItemModel targetItem = model.ClipMaskList[targetIndex];

                    Move(sourceItem, targetItem);
                    e.DragEventArgs.Handled = true;
                }
            }
        }

        private void Move(IClipMaskItemModel source, IClipMaskItemModel target)
        {
            if (source == null || target == null)
            {
                return;
            }

            // The move uses the items' own Index values rather than the drop indices.
            source.Move(source.Index, target.Index);
        }

        private void linkButton_Click(object sender, RoutedEventArgs e)
        {
            String url = "https://help.example/redirect?_redirect=command&subfunction=&function=help&app=pinnacle&version=v25";
            // The language code from JalreVia.GetLanguage3 and a page anchor are appended.
            // Process.Start opens the result, and any failure is swallowed.
            url = url + "&lang=" + JalreVia.GetLanguage3() + "#page/pinnacle/h1-masks.html#";
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch
            {

            }
        }

        #endregion Face Track
    }
}
