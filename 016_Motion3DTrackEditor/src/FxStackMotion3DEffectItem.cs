/*
 * Keeps the list of effects added to a motion 3D track and shares one effect editor model among
 * them. OnAddObject sets up the shared editor for the new effect, wraps the effect in an
 * FxStackMotion3DEffectItem, appends it and makes it the selection. The selection lives in
 * _selectIndex. Changing it through SelectIndex points the editor at the chosen item's effect, and
 * ResetCollectionModel gives the editor to that item while clearing it on every other item. Each
 * change is announced through both CollectionPropertyChanged and the base property notification,
 * and each item's delete-preview requests are passed on through DeleteEffectPreviewEvent.
 */
using System;
using System.Linq;
using System.Windows;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.Api;
using MediaEditor;
using SourceCategories = Braveren.TaltaNia.SourceCategories;


namespace Motion3DTrackEditor
{
    /// <summary>
    /// FxStackMotion3DEffectItem
    /// </summary>
    class FxStackMotion3DEffectItem : FxStackEffectItem
    {
        public FxStackMotion3DEffectItem(FxStackEffectsCollection parent,ISource src, ISequence sequence, ITrack track, IBaseClip clip, ID objectID, ICommandSequence seq, OperatorId id, EffectUsage use,
            SourceCategories cat, string name, bool bactive, bool bCanExpand, bool bCanDelete, bool bCanReorder, IEffectModel editor)
                                            : base(parent,src, sequence, track, clip, objectID, seq, id, use, cat, name, bactive, bCanExpand, bCanDelete, bCanReorder, editor)
        {
            // Raises a change for Parent once construction finishes, so bindings read the
            // collection the item was created with.
            OnPropertyChanged("Parent");
        }

        /// <summary>
        /// parent
        /// </summary>
        public FxStackEffectsCollection Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// effect
        /// </summary>
        public IEffect Effect { get; set; }
    }

    /// <summary>
    /// FxMotion3DStackEffectsCollection
    /// </summary>
    class FxMotion3DStackEffectsCollection : FxStackEffectsCollection
    {
        /// <summary>
        /// Raised alongside the base property notification, with the same property name, by
        /// NotifySubChildPropertyChanged.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler CollectionPropertyChanged;

        /// <summary>
        /// Receives the delete-preview requests forwarded by OnDeleteEffectPreview, with the
        /// position passed by ref in both directions.
        /// </summary>
        public FxStackEffectItem.DeleteEffectPreviewEventHandle DeleteEffectPreviewEvent;

        /// <summary>
        /// Positions in this collection are the indices that SelectIndex and ResetCollectionModel
        /// work with.
        /// </summary>
        private FxStackEffectsCollection _fx_subobjects = new FxStackEffectsCollection();
        protected EffectModel M_Motion3DEffectEditor;
        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        private int _selectIndex = -1;

        public FxMotion3DStackEffectsCollection()
            :base()
        {
            M_Motion3DEffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
        }

        public EffectModel EffectEditor { get { return M_Motion3DEffectEditor; } }

        public FxStackEffectsCollection SubFxObjects { get { return _fx_subobjects; } }

        /// <summary>
        /// selected index
        /// </summary>
        public int SelectIndex 
        {
            set
            {
                // Assigning the current value again does nothing and raises no notification.
                if(_selectIndex != value)
                {
                    _selectIndex = value;

                    // Any out-of-range value, including -1, clears the editor's effect. With three
                    // items, 3 clears it, while 1 shows the second item's effect.
                    if (_selectIndex < 0 || _selectIndex >= _fx_subobjects.Count)
                    {
                        M_Motion3DEffectEditor.TheEffect = null;
                    }
                    else
                    {
                        // The cast relies on every entry being an FxStackMotion3DEffectItem, which
                        // is the only type OnAddObject adds.
                        M_Motion3DEffectEditor.TheEffect = (_fx_subobjects[_selectIndex] as FxStackMotion3DEffectItem).Effect;
                    }
                    // Only the selected item gets the editor. With -1, every item gets null.
                    ResetCollectionModel(_fx_subobjects, _selectIndex, M_Motion3DEffectEditor);

                    NotifySubChildPropertyChanged("SelectIndex");
                    
                }
            }

            get { return _selectIndex; } 
        }

        public void OnAddObject(IEffect effect, MTime duration, MTime frameLength,
            ISequence seq, ITrack track, IBaseClip clip, ICommandSequence commandSeq)
        {
            // A null effect is ignored, and neither the list nor the selection changes.
            if(effect == null)
            {
                return;
            }

            // The one shared editor is reconfigured for every added effect, which overwrites the
            // previous timing, effect, parents and command sequence.
            M_Motion3DEffectEditor.AllowKeyframes = EffectModelKeyframeMode.Allow;
            M_Motion3DEffectEditor.ExtendedParameters = true;
            M_Motion3DEffectEditor.Duration = duration;
            M_Motion3DEffectEditor.FrameLength = frameLength;
            M_Motion3DEffectEditor.Environment = new Braveren.RenroTia.EditorComponents.Util.ConditionEnvironment();
            M_Motion3DEffectEditor.TheEffect = effect;
            M_Motion3DEffectEditor.ParentSequence = seq;
            M_Motion3DEffectEditor.ParentTrack = track;
            M_Motion3DEffectEditor.ParentClip = clip;
            M_Motion3DEffectEditor.CommandSequence = commandSeq;

            // The Effect-category property supplies the operator ID that the new item is built
            // with.
            IOperatorProperty pro = effect.GetProperty(SourceCategories.Effect);
            // Flags: inactive, expandable, deletable, not reorderable. The editor starts as null
            // and is assigned by ResetCollectionModel below.
            FxStackMotion3DEffectItem item = new FxStackMotion3DEffectItem(_fx_subobjects, clip.As<ISource>(), seq, track, clip, effect.ObjectId, commandSeq, pro.ID, EffectUsage.Normal, SourceCategories.Effect,
                    effect.Name, false, true, true, false,null);
            item.DeleteEffectPreviewEvent += new FxStackEffectItem.DeleteEffectPreviewEventHandle(OnDeleteEffectPreview);
            item.IsMotionTrackEffect = true;
            item.Effect = effect;
            _fx_subobjects.Add(item);

            // The new last item gets the editor. For example, with two existing items, index 2
            // does.
            ResetCollectionModel(_fx_subobjects, _fx_subobjects.Count - 1, M_Motion3DEffectEditor);

            // The field is set directly rather than through SelectIndex, because the editor
            // already holds this effect and ResetCollectionModel has already run.
            _selectIndex = _fx_subobjects.Count - 1;

            NotifySubChildPropertyChanged("SelectIndex");
            NotifySubChildPropertyChanged("SubFxObjects");
        }

        /// <summary>
        /// Notifies outside listeners first and then the base class, so both see the same property
        /// name.
        /// </summary>
        private void NotifySubChildPropertyChanged(string value)
        {
            if (CollectionPropertyChanged != null)
            {
                CollectionPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(value));
            }

            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(value));
        }

        /// <summary>
        /// nIndex must be a valid position. Removing a freshly built delegate works because
        /// delegate equality compares target and method.
        /// </summary>
        public void OnRemoveObject(int nIndex)
        {
            FxStackEffectItem item = _fx_subobjects[nIndex];
            item.DeleteEffectPreviewEvent -= new FxStackEffectItem.DeleteEffectPreviewEventHandle(OnDeleteEffectPreview);
            _fx_subobjects.RemoveAt(nIndex);
            // Goes through the setter, so that when something was selected, the editor's effect
            // and every item's editor are cleared and listeners are told.
            SelectIndex = -1;
        }

        private void ResetCollectionModel(FxStackEffectsCollection collection, int nSelectedIndex, IEffectModel model)
        {
            if (collection == null)
            {
                return;
            }

            foreach (FxStackEffectItem item in collection)
            {
                // IndexOf finds each item's position, so the item whose position matches
                // nSelectedIndex is the only one given the model.
                item.EffectEditor = (collection.IndexOf(item) == nSelectedIndex) ? model : null;
            }
        }

        /// <summary>
        /// preview message handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="nPos"></param>
        private void OnDeleteEffectPreview(object sender, ref int nPos)
        {
            if(DeleteEffectPreviewEvent != null)
            {
                // nPos is passed by ref, so changes made by the outer handler reach the item that
                // raised the request.
                DeleteEffectPreviewEvent(sender, ref nPos);
            }
        }

        /// <summary>
        /// close subeditor
        /// </summary>
        public void ShutDown()
        {
            M_Motion3DEffectEditor.Shutdown();
        }
    }
}
