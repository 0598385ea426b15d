/*
 * Turns a storyline into a navigator that moves the edited object from one clip to another rather
 * than editing the storyline. The storyline selection-set action is the only edit it accepts, and
 * only when it picks a single storyline position other than the current one. After the base model
 * applies that action, the model rebuilds ObjectsToEdit from the chosen clip, the sequence and the
 * track, and raises EditingObjectChanged. SetActiveObject assigns ObjectsToEdit directly and
 * raises no event.
 */
using System;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class StorylineNavigationModel : StorylineModel, IStorylineNavigationModel
    {
        /// <summary>
        /// Sets a specific smart-button mode, ignores simulation and blocks drag and drop, so the
        /// user can only select clips here.
        /// </summary>
        public StorylineNavigationModel()
        {
            SmartEditingMode = SmartButtonModes.Specific;
            IsListenToSimulation = false;
            IsDragDropAllowed = false;
            IsActive = true;
        }
        #region IContextNavigationModel Members

        /// <summary>
        /// Editing object change notification.
        /// </summary>
        public event Action<IContextNavigationModel, object, string> EditingObjectChanged;


        /// <summary>
        /// Returns the same ObjectsToEdit that SetActiveObject and OnEditingObjectChanged assign.
        /// </summary>
        public object CurrentActiveObject
        {
            get { return ObjectsToEdit; }
        }

        #endregion

        public override bool IsContextMenuDisabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Nested editors never open from this view.
        /// </summary>
        protected override bool OnCanOpenNestedEditor(uint trackIndex, uint clipIndex, ID effectID, string hint)
        {
            return false;
        }

        public void SetActiveObject(IObjectsInDocument editedObjects)
        {
            ObjectsToEdit = editedObjects;
        }

        /// <summary>
        /// Any action other than StorylineSelectaSet fails here, and so does a selection that
        /// CheckSelectionValid rejects, so the base model never sees either.
        /// </summary>
        protected override IEditActionResult OnCanEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            if (action == EditActions.StorylineSelectaSet)
            {
                EditActionStorylineSelectionSetParameter selectionParam = parameter as EditActionStorylineSelectionSetParameter;
                if (CheckSelectionValid(selectionParam))
                {
                    return base.OnCanEditAction(action, actionType, parameter);
                }
                else
                {
                    return EditActionResultBase.ErrorResult;
                }
            }
            return EditActionResultBase.ErrorResult;
        }

        /// <summary>
        /// Runs the validity check again before the base action, and raises the change notification
        /// only after the base has applied the selection.
        /// </summary>
        protected override IEditActionResult OnEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            if (OnCanEditAction(action, actionType, parameter).CanDo)
            {
                EditActionStorylineSelectionSetParameter selectionParam = parameter as EditActionStorylineSelectionSetParameter;
                IEditActionResult  retResult = base.OnEditAction(action, actionType, parameter);
                OnEditingObjectChanged(selectionParam.StorylineStartIndex);
                return retResult;
            }
            else
            {
                return EditActionResultBase.ErrorResult;
            }
        }
        /// <summary>
        /// Accepts only a NoChange selection of one real position whose start and end match, and
        /// that is not already the whole selection. With the first and last selected clips both at
        /// storyline 3, a request for 3 to 3 is rejected and one for 5 to 5 passes.
        /// </summary>
        private bool CheckSelectionValid(EditActionStorylineSelectionSetParameter selectionParam)
        {
            if (selectionParam.SelectionType != SelectionType.NoChange)
            {
                return false;
            }
            if(selectionParam.StorylineStartIndex == uint.MaxValue || selectionParam.StorylineStartIndex != selectionParam.StorylineEndIndex)
            {
                return false; 
            }
            if( selectionParam.StorylineStartIndex == this.ClipIndexToStorylineIndex(this.GetFirstSelectedClipIndex(this.TrackIndex))
                && selectionParam.StorylineStartIndex == this.ClipIndexToStorylineIndex(this.GetLastSelectedClipIndex(this.TrackIndex)))
            {
                return false;
            }
            return true;
        }

        private void OnEditingObjectChanged(uint storylineIndex)
        {
            if(storylineIndex == UInt32.MaxValue)
            {
                return;
            }
            IBaseClip editClip = Track.GetClip(StorylineIndexToClipIndex(storylineIndex));
            // The object set lists the clip ID first, then the sequence and the track, which lets
            // listeners tell which clip is now being edited.
            ObjectsToEdit = new ObjectsInDocument(Document, new ID[] { editClip.ObjectId, Sequence.ObjectId, Track.ObjectId });
            if (EditingObjectChanged != null)
            {
                EditingObjectChanged(this, ObjectsToEdit, "");
            }
        }
    }
}
