/*
 * Wires drag and drop on a tag list box to the tag editor model. Init sets the list's drag and
 * drop flags and subscribes to its drag events, and Shutdown removes the handlers again. A drag
 * starts from the model's HoverTag and carries its label in a TagList data object. Dropped
 * database object lists get the target tag applied to them; when rearranging is allowed, a dropped
 * tag is repositioned through PositionTagAfter and the shared view is refreshed. The CanDrop
 * handlers follow the same split to set effects and drop flags before the drop happens.
 */
using System.Collections.Generic;
using System.Windows;
using System.Collections;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class TagListDragDrop
    {
        /// <summary>
        /// Set once in Init; when false, tag drops onto the list are refused and BeforeItem drops
        /// are never enabled.
        /// </summary>
        private bool _allowRearrange;
        private TagEditorModel _tagEditorModel;
        private BraverenListBox _tagListBox;

        public void Init(TagEditorModel tagEditorModel, BraverenListBox tagList, bool allowRearrange)
        {
            _tagEditorModel = tagEditorModel;
            _allowRearrange = allowRearrange;
            _tagListBox = tagList;

            _tagListBox.AllowDragFlags = DragFlags.Copy | DragFlags.Move | DragFlags.Ctrl;
            _tagListBox.AllowDropFlags = DropFlags.ClientArea;
            _tagListBox.ControlDropFlags = ControlDropFlags.Copy | ControlDropFlags.Move;

            if (allowRearrange)
            {
                // BeforeItem drops, shown as an insertion line above an item, are enabled only for
                // rearranging.
                tagList.AllowDropFlags |= DropFlags.BeforeItem;
            }

            _tagListBox.BeginDrag += OnTagListBeginDrag;
            _tagListBox.CanDrag += OnTagListCanDrag;
            _tagListBox.Dropped += OnDropped;
            _tagListBox.CanDrop += OnCanDrop;
        }

        public void Shutdown()
        {
            if(_tagListBox == null)
                return;
            _tagListBox.BeginDrag -= OnTagListBeginDrag;
            _tagListBox.Dropped -= OnDropped;
            _tagListBox.CanDrop -= OnCanDrop;
        }

        #region Drag

        private void OnTagListCanDrag(object sender, CanDragEventArgs e)
        {
            // A drag can start only while the pointer is over a tag; otherwise e.CanDrag is left
            // as it was.
            if (_tagEditorModel.HoverTag != null)
            {
                e.CanDrag = true;
            }
        }

        private void OnTagListBeginDrag(object sender, DraggingEventArgs e)
        {
            if (_tagEditorModel.HoverTag == null)
            {
                e.AllowedEffects = System.Windows.DragDropEffects.None;
                return;
            }
            e.AllowedEffects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
            // An existing data object is reused so data already placed on it is kept.
            if (e.DataObject == null)
            {
                e.DataObject = new System.Windows.DataObject();
            }

            // Only the hovered tag is dragged; the TagList carries that single label plus the
            // model's SystemTagClassId.
            List<string> tags = new List<string>();
            tags.Add(_tagEditorModel.HoverTag.Label);
            TagList dragTaglist = new TagList();
            dragTaglist.Tags = tags;
            dragTaglist.SystemTagClassId = _tagEditorModel.SystemTagClassId;

            e.DataObject.SetData(DragDropFormats.TagList, dragTaglist);

            // A property can't be passed by ref, so the offset is copied out, adjusted by the
            // helper and assigned back.
            Point dragFeedbackOffset = e.DragFeedbackOffset;
            e.DragFeedback = CreateDragFeedbackControl(_tagEditorModel.HoverTag, ref dragFeedbackOffset);
            e.DragFeedbackOffset = dragFeedbackOffset;
        }

        private DragFeedbackControl CreateDragFeedbackControl(Tag tag, ref Point offset)
        {
            TagDragFeedback feedback = new TagDragFeedback();
            feedback.DataContext = tag;

            // force the control to size to its content
            feedback.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // Puts the feedback's vertical midpoint at the pointer: a Height of 24 gives a Y
            // offset of 12, while X keeps the event's value.
            offset.Y = feedback.Height / 2;

            DragFeedbackControl feedbackControl = new DragFeedbackControl(feedback);
            return feedbackControl;
        }
        #endregion

        #region Drop
        private void OnDropped(object sender, DropEventArgs e)
        {
            ListBoxItem listItem = e.RelatedTarget as ListBoxItem;
            Tag targetTag = listItem.Content as Tag;
            PasteData(e.DragEventArgs.Data, targetTag, e.DropFlags);
        }
        private void PasteData(IDataObject dataObject, Tag targetTag, DropFlags dropFlags)
        {
            // Database object lists take priority, so a data object that also holds a TagList is
            // treated as a tagging drop.
            if (dataObject.GetDataPresent(DragDropFormats.DbObjectList))
            {
                OnDbObjectsDropped(dataObject, targetTag);
                return;
            }

            if (_allowRearrange)
            {
                OnTagSelfDropped(dataObject, targetTag, dropFlags);
            }
        }

        private void OnDbObjectsDropped(IDataObject dataObject, Tag targetTag)
        {
            System.Collections.Generic.IList<IDbObject> list = DataObjectHelper.GetData(dataObject, DragDropFormats.DbObjectList) as System.Collections.Generic.IList<IDbObject>;
            // Applies the target tag's label, under the model's tag class, to each dropped object.
            _tagEditorModel.ApplyTagToDbObjects(_tagEditorModel.SystemTagClassId, targetTag.Label, list);
        }

        private void OnTagSelfDropped(IDataObject dataObject, Tag targetTag, DropFlags dropFlags)
        {
            if (targetTag == null)
                return;

            if (dropFlags == DropFlags.BeforeItem)
            {   // on some drops, the target line is placed above the tag.
                // the item is then moved to the last position in the collection
                targetTag = null;  // set null to move to last item position
            }

            TagList srcTaglist = DataObjectHelper.GetData(dataObject, DragDropFormats.TagList) as TagList;
            // Only the first label is moved, which is the single label OnTagListBeginDrag puts in
            // the list.
            _tagEditorModel.PositionTagAfter(srcTaglist.Tags[0], targetTag);

            // re-sort the view
            ICollectionView view = CollectionViewSource.GetDefaultView(_tagEditorModel.Tags);
            // Refreshing re-applies the view's sort so the tag's new position shows in the list.
            view.Refresh();
        }

        #endregion

        #region CanDropActions
        private void OnCanDrop(object sender, DropEventArgs e)
        {
            // Uses the same priority as PasteData, so the feedback shown matches what the drop
            // will do.
            if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
            {
                OnDbObjectCanDrop(sender, e);
                return;
            }

            if (_allowRearrange)
            {
                OnTagSelfCanDrop(sender, e);
                return;
            }

            // With neither database objects nor rearranging, the drop is refused and no feedback
            // is drawn.
            e.DragEventArgs.Effects = DragDropEffects.None;
            e.DropFlags = DropFlags.None;
            e.FeedbackDropFlags = DropFlags.None;
        }

        private void OnDbObjectCanDrop(object sender, DropEventArgs e)
        {
            bool canDrop = false;

            // Only allow empty space dropping 
            if (e.DropFlags == DropFlags.ClientArea)
            {
                canDrop = true;
            }

            if (!canDrop)
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.DropFlags = DropFlags.None;
                e.FeedbackDropFlags = DropFlags.None;
            }
            else
            {
                // Copy effect, since the objects get tagged rather than moved.
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.Copy;
            }
        }

        private void OnTagSelfCanDrop(object sender, DropEventArgs e)
        {
            bool canDrop = false;
            Tag targetTag = null;
            ListBoxItem listItem = e.RelatedTarget as ListBoxItem;
            if (listItem != null)
            {
                targetTag = listItem.Content as Tag;
            }

            bool isFirstTag = false;   // we will allow dropping before the first tag, which may be hidden by clipping. It occurs when the line is drawn before the item, vs after it
            if (e.DropFlags == DropFlags.BeforeItem)
            {
                Tag topTag = null;
                // Reads the first tag as the view shows it, after sorting, from the list box's
                // ItemsSource.
                ICollectionView tagView = CollectionViewSource.GetDefaultView(_tagListBox.ItemsSource);
                IEnumerator iterator = tagView.GetEnumerator();
                if (iterator.MoveNext())
                {
                    topTag = iterator.Current as Tag;
                }
                if (topTag != null && targetTag.Label == topTag.Label)
                {
                    isFirstTag = true;
                }
            }

            if (targetTag != null )
            {
                // A BeforeItem drop is accepted only above the first tag; anywhere else the drop
                // has to land on an item.
                if ( e.DropFlags != DropFlags.BeforeItem || isFirstTag)
                    canDrop = true;
            }

            if (!canDrop)
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
                e.DropFlags = DropFlags.None;
                e.FeedbackDropFlags = DropFlags.None;
            }
            else
            {
                // Other accepted drops are reported as ClientArea, so OnTagSelfDropped places the
                // tag after the target; a drop above the first tag keeps BeforeItem, which
                // OnTagSelfDropped turns into a null target.
                if (!isFirstTag)
                {
                    e.DropFlags = DropFlags.ClientArea;
                    e.FeedbackDropFlags = DropFlags.ClientArea;
                }
                e.DragEventArgs.Effects = DragDropEffects.Move;
            }
        }

        #endregion
    }
}
