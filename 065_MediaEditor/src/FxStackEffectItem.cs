/*
 * Models an effect stack as an observable collection of row objects, each bound to one effect on a
 * source or on a clip within a track. A row does not know its own position in the effect list: to
 * switch its effect on or off, or to delete it, it asks the parent collection for the row's
 * occurrence index among rows with the same operator id. It then resolves that index against the
 * source's effect list first and the clip's list second, and passes every change through the
 * shared command sequence. Rows also keep their expanded state in step with the effect editor's
 * property bag. They relay editing, picture-in-picture mode and 2D-layer requests to the
 * collection, which raises them as events for outside listeners. One operator id, held in
 * propertyID, is treated specially throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using System.Windows.Forms;
using ICommand = System.Windows.Input.ICommand;

namespace MediaEditor
{
    /// <summary>
    /// Holds everything needed to address its effect: the source, sequence, track, clip and command
    /// sequence. It also holds the editor model whose property bag the view shows.
    /// </summary>
    public class FxStackEffectItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Every member that computes positions or raises requests goes through this parent, so a
        /// row is expected to be a member of it.
        /// </summary>
        protected FxStackEffectsCollection _parent;
        private ISource _src;
        private IBaseClip _clip;
        private ITrack _track;
        private ISequence _sequence;
        /// <summary>
        /// Passed to every activation and removal call; while it is null, the IsActive setter
        /// changes nothing.
        /// </summary>
        private ICommandSequence _seq;
        private ID _objectID;
        private IEffectModel _effectEditor;
        private string _HelpCommandParameter;
        private ICommand _HelpCommand;
        private bool _canExpand;
        private bool _canDelete;
        private bool _canReorder;
 
        private PipEditMode _curPipEditMode;

        /// <summary>
        /// The handler gets the resolved index by reference just before removal, so it can change
        /// which index is actually removed.
        /// </summary>
        public delegate void DeleteEffectPreviewEventHandle(object sender, ref int pos);
        /// <summary>
        /// Changed by IsActive only after the handler reports success, so it mirrors the last
        /// confirmed state.
        /// </summary>
        protected bool _bActive = false;
        public DeleteEffectPreviewEventHandle DeleteEffectPreviewEvent;

        private string _effectName = String.Empty;
        /// <summary>
        /// Rows whose EffectId equals this id get a translated fixed name and cannot be deleted or
        /// dragged. They can be reset, have selected groups expanded automatically, and report
        /// FeatureMatrixEffectActivate as false.
        /// </summary>
        private OperatorId propertyID = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579")
            , new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D")
            , new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));

        /// <summary>
        /// The editor is stored in the field directly, not through the EffectEditor setter. No bag
        /// subscription, notification or expanded-state sync happens until EffectEditor is later
        /// assigned a different value.
        /// </summary>
        public FxStackEffectItem(FxStackEffectsCollection parent,
            ISource src,
            ISequence sequence,
            ITrack track,
            IBaseClip clip,
            ID objectID,
            ICommandSequence seq,
            OperatorId id,
            EffectUsage use,
            SourceCategories cat,
            string name,
            bool bactive,
            bool bCanExpand,
            bool bCanDelete,
            bool bCanReorder,
            IEffectModel editor)
        {
            EffectId  = id;
            EffectName = name;
            Usage = use;
            _bActive = bactive;
            _src = src;
            _sequence = sequence;
            _track = track;
            _clip = clip;
            _seq = seq;
            _parent = parent;
            _objectID = objectID;
            Category = cat;
            _effectEditor = editor;

            _canExpand = bCanExpand;
            _canDelete = bCanDelete;
            _canReorder = bCanReorder;
            _HelpCommand = new ModelCommand(new ModelCommandExecute(HelpCommandExecute), null);
            // The help string comes from the effect manager's type description for this id. It
            // stays null when there is no manager or no description, which makes HasHelp false.
            IEffectManager pixieHandler = PublicInterface.Get<IEffectManager>();
            _HelpCommandParameter = null;
            if (pixieHandler != null)
            {
                IOperatorTypeDescription type = pixieHandler.GetOperatorTypeDescription(id);
                if (type != null)
                {
                    _HelpCommandParameter = type.ExternalHelp;
                }
            }

            _DeleteEffectItemCommand = new ModelCommand(new ModelCommandExecute(DeleteEffectItemCommandExec), null);
            _add2DLayerCommand = new ModelCommand(new ModelCommandExecute(Add2DLayerCommandExec), null);
            _resetCommand = new ModelCommand(new ModelCommandExecute(resetCommandExecute), null);

            _unlockEffectItemCommand = new ModelCommand(new ModelCommandExecute(UnlockEffectItemCommandExec), null);

            IDeveloperTools developerTools = PublicInterface.Get<IDeveloperTools>();
            // Saving presets is offered only when a developer-tools service exists and reports
            // developer mode.
            _canSave = developerTools != null && developerTools.Developermode;
            _SaveEffectItemCommand = new ModelCommand(new ModelCommandExecute(SaveEffectItemCommandExec), null);
            _ExpandAllCommand = new ModelCommand(new ModelCommandExecute(ExpandAllCommandExec), null);
        }

        /// <summary>
        /// A row of the image editor's correction stack, named as the image editor gives it: the
        /// row expands only when visible, a base effect cannot be deleted and a source effect
        /// keeps its place.
        /// </summary>
        public FxStackEffectItem(FxStackEffectsCollection parent,
            ISource src,
            ISequence cliplist,
            ITrack masterclip,
            IBaseClip item,
            ID objectID,
            ICommandSequence cseq,
            OperatorId effectID,
            EffectUsage category,
            SourceCategories category2,
            string effectname,
            bool IsActive,
            bool IsSourceEffect,
            bool IsVisible,
            bool IsBaseEffect,
            object param)
            : this(parent, src, cliplist, masterclip, item, objectID, cseq, effectID, category, category2,
                effectname, IsActive, IsVisible, !IsBaseEffect, !IsSourceEffect, param as IEffectModel)
        {
        }

        /// <summary>
        /// Reassigns the same state as the constructor but keeps the existing commands and help
        /// string, so the help text is not refreshed for a new id. Only EffectName raises
        /// PropertyChanged, and only when the name changes.
        /// </summary>
        public void Update(FxStackEffectsCollection parent,
            ISource src,
            ISequence sequence,
            ITrack track,
            IBaseClip clip,
            ID objectID,
            ICommandSequence seq,
            OperatorId id,
            EffectUsage use,
            SourceCategories cat,
            string name,
            bool bactive,
            bool bCanExpand,
            bool bCanDelete,
            bool bCanReorder,
            IEffectModel editor)
        {
            EffectId = id;
            EffectName = name;
            Usage = use;
            _bActive = bactive;
            _src = src;
            _sequence = sequence;
            _track = track;
            _clip = clip;
            _seq = seq;
            _parent = parent;
            _objectID = objectID;
            Category = cat;
            _effectEditor = editor;

            _canExpand = bCanExpand;
            _canDelete = bCanDelete;
            _canReorder = bCanReorder;
        }

        #region HelpCommand
        public bool HasHelp
        {
            // An empty help string counts as no help, exactly like null.
            get { return !String.IsNullOrEmpty(_HelpCommandParameter); }
        }

        public string HelpCommandParameter
        {
            get { return _HelpCommandParameter; }
        }
        public ICommand HelpCommand
        {
            get { return _HelpCommand; }
        }

        /// <summary>
        /// Expects a "file;argument" string. For "manual.chm;42", if manual.chm exists it runs
        /// hh.exe with "-mapid 42 manual.chm". Any other existing file is started with the second
        /// part as its arguments, or with none. Nothing runs when the first part is empty or the
        /// file does not exist.
        /// </summary>
        private void HelpCommandExecute(Object parameter)
        {
            string[] parts = (parameter as string).Split(';');
            if (parts.Length >= 1 && !String.IsNullOrEmpty(parts[0]) && File.Exists(parts[0]))
            {
                int id;
                if (parts.Length > 1 && Path.GetExtension(parts[0]).ToLowerInvariant() == ".chm" && int.TryParse(parts[1], out id))
                {
                    parts[1] = String.Format("-mapid {0} {1}", id, parts[0]);
                    parts[0] = "hh.exe";
                }
                System.Diagnostics.Process.Start(parts[0], parts.Length > 1 ? parts[1] : null);
            }
        }
        #endregion

        /// <summary>
        /// Applies only to the propertyID effect with an editor, whose editor is cast to
        /// IEffectPropertyModel. Each top-level bag that is collapsed and whose name matches one of
        /// the five translated group names is expanded together with its nested bags. Matching is
        /// against the translated text, so the bag names must use the same translations.
        /// </summary>
        private void CheckExpand()
        {
            if (EffectId == propertyID && EffectEditor != null)
            {
                List<string> strs = new List<string>()
                                        {
                                            "__AUTO__Position",
                                            "__AUTO__Size",
                                            "__AUTO__Rotation",
                                            "__AUTO__Transparency",
                                            "__AUTO__Cropping"
                                        };

                List<string> names = new List<string>();
                foreach (string nameInTable in strs)
                {
                    string propertyName = StringTranslator.GetString(nameInTable);
                    names.Add(propertyName);
                }

                foreach (ValuePropertyBag bag in ((IEffectPropertyModel)EffectEditor).TheBag)
                {
                    if (!bag.IsExpanded && names.Contains(bag.Name))
                    {
                        SetExpandedState(bag, true);
                    }
                }
            }
        }

        public bool CanExpand
        {
            get { return _canExpand; }
        }

        public bool CanDelete
        {
            // Both conditions must hold: the propertyID row is never deletable, whatever was
            // passed as bCanDelete.
            get { return (EffectId != propertyID) && _canDelete; }
        }

        public bool CanDrag
        {
            get { return EffectId != propertyID; }
        }


        public bool CanReset
        {
            get { return EffectId == propertyID; }
        }


        public bool IsLocked
        {
            // Queried from the effect manager on every read rather than cached; with no manager
            // the effect counts as unlocked.
            get
            {
                IEffectManager pixieHandler = PublicInterface.Get<IEffectManager>();
                bool bLocked = false;

                if (pixieHandler != null)
                {
                    bLocked = pixieHandler.IsLocked(EffectId);
                }
                return bLocked;
            }
        }

        public bool IsEffectEnable
        {
            // True whenever there is no editor or no effect; false only when the editor's effect
            // is flagged as extern.
            get { return ((EffectEditor == null) || (EffectEditor.TheEffect == null) || (!EffectEditor.TheEffect.IsExternEffect)); }
        }

        public bool CanReorder
        {
            get { return _canReorder; }
        }

        /// <summary>
        /// The getter only reports whether an editor is attached. The setter stores nothing: it
        /// asks the parent to raise EditEffect with this row's index, or -1 for false. The getter
        /// therefore changes only when EffectEditor is assigned.
        /// </summary>
        public bool IsEditingEffect
        {
            get { return _effectEditor != null; }
            set { _parent.OnEditEffect(value ? _parent.IndexOf(this) : -1); }
        }

        public virtual IEffectModel EffectEditor 
        {
            get
            {
                return _effectEditor;
            }
            set
            {
                // Moves the ChangeEvent subscription from the old bag to the new one, so only the
                // current bag's changes reach this row. It raises notifications for every property
                // derived from the editor. Setting null leaves IsExpanded at its previous value.
                if (_effectEditor != value)
                {
                    if (_effectEditor != null && _effectEditor.TheBag != null)
                    {
                        _effectEditor.TheBag.ChangeEvent -= OnValuePropertyBagChanged;
                    }
                    _effectEditor = value;
                    if (_effectEditor != null && _effectEditor.TheBag != null)
                    {
                        _effectEditor.TheBag.ChangeEvent += OnValuePropertyBagChanged;
                    }
                    OnPropertyChanged("TheBag");
                    OnPropertyChanged("EffectEditor");
                    OnPropertyChanged("IsEditingEffect");
                    OnPropertyChanged("CanExpandAll");
                    OnPropertyChanged("IsEffectEnable");

                    // Set expanded state on effect load
                    if (EffectEditor != null)
                    {
                        // Passing true makes the result depend only on nested bags, ignoring the
                        // root bag's own flag.
                        IsExpanded = GetExpandedState(EffectEditor.TheBag, true);
                    }
                    CheckExpand();
                }
            }
        }

        /// <summary>
        /// Only IsExpanded changes are acted on; the row's IsExpanded is recomputed from the whole
        /// bag tree, not taken from the sender alone.
        /// </summary>
        private void OnValuePropertyBagChanged(ValuePropertyBase sender, string propertyName)
        {
            // Keep the view in synch with the property inspector
            if (propertyName == "IsExpanded" && EffectEditor != null)
            {
                IsExpanded = GetExpandedState(EffectEditor.TheBag, true);
            }
        }


        /// <summary>
        /// ANDs the IsExpanded flags of nested bags, skipping ExtendedParameterValuePropertyBase
        /// entries. Every level below the root includes its own flag. Example: a root with one
        /// expanded and one collapsed child bag gives false. A root with no child bags and
        /// onlyChildren true gives true. A null bag gives false.
        /// </summary>
        private bool GetExpandedState(ValuePropertyBag bag, bool onlyChildren)
        {
            if (bag == null)
                return false;

            bool expanded = onlyChildren || bag.IsExpanded;
            foreach (ValuePropertyBase property in bag.ValuePropertyList)
            {
                if (property is ValuePropertyBag && !(property is ExtendedParameterValuePropertyBase))
                    expanded &= GetExpandedState(property as ValuePropertyBag, false);
            }
            return expanded;
        }

        /// <summary>
        /// Writes the same state to the bag and, recursively, to every nested bag, with the same
        /// exclusion as GetExpandedState.
        /// </summary>
        private void SetExpandedState(ValuePropertyBag bag, bool state)
        {
            if (bag == null)
                return;

            bag.IsExpanded = state;
            foreach (ValuePropertyBase property in bag.ValuePropertyList)
            {
                if (property is ValuePropertyBag && !(property is ExtendedParameterValuePropertyBase))
                    SetExpandedState(property as ValuePropertyBag, state);
            }
        }


        public PipEditMode CurPipEditMode
        {
            get { return _curPipEditMode; }
            set
            {
                // Notifies bindings on this row first, then the collection's PipEditModeChanged
                // listeners; setting the current value does nothing.
                if (_curPipEditMode != value)
                {
                    _curPipEditMode = value;
                    OnPropertyChanged("CurPipEditMode");
                    _parent.NotifyPipEditModeChanged(_curPipEditMode);
                }
            }
        }


        public virtual ValuePropertyBag TheBag
        {
            get
            {
                // Returns null without an editor, so bindings must accept a missing bag.
                if (_effectEditor == null)
                {
                    return null;
                }
                return _effectEditor.TheBag;
            }
        }

        public SourceCategories Category { get; protected set; }
        public ID ObjectID { get { return _objectID; } }

        public virtual bool IsActive
        {
            get
            {
                return _bActive;
            }
            set
            {
                int pos;
                // Without a change or a command sequence, the setter skips straight to the
                // notification.
                if (value != _bActive
                    && _seq != null)
                {
                    OperatorId id;
                    EffectUsage use;
                    SourceCategories cat;
                    if (_parent.GetEffectIDIdx(this, out id, out pos, out use, out cat))
                    {
                        // The source's effect list is tried first, using the occurrence index from
                        // the parent.
                        int index = EffectCollectionHandler.FindOperatorPos(_src, EffectId, pos, use, cat);
                        if (index >= 0)
                        {
                            if (EffectCollectionHandler.SetEffectActive(_src, index, value, use, _seq))
                            {
                                _bActive = value;
                            }
                        }
                        else
                        {
                            // Otherwise the clip's list on the track is searched, and the count of
                            // extern effects is subtracted so the index counts only the other
                            // effects. Example: found at 3 with 2 extern effects gives 1. A
                            // negative result skips the call.
                            index = EffectCollectionHandler.FindOperatorPos(_track, _clip, EffectId, pos, cat);
                            index -= EffectCollectionHandler.GetExternEffectCount(_track, _clip);
                            if (index >= 0)
                            {
                                if (EffectCollectionHandler.SetEffectActive(_sequence, _track, _clip, index, value, _seq))
                                {
                                    _bActive = value;
                                }
                            }
                        }
                    }
                }
                // Raised even when nothing changed or the handler failed, so a bound toggle snaps
                // back to the stored value.
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Selects the deletion path: motion-track rows are removed by the parent's occurrence
        /// index without any lookup.
        /// </summary>
        public bool IsMotionTrackEffect { get; set; }

        /// <summary>
        /// Does nothing when this row is not in its parent. Otherwise it resolves the index as
        /// IsActive does and fires DeleteEffectPreviewEvent before removal in every path. The row
        /// itself is not taken out of the collection here.
        /// </summary>
        public void DeleteEffect()
        {
            OperatorId id;
            int pos;
            EffectUsage usage;
            SourceCategories cat;
            if (!_parent.GetEffectIDIdx(this, out id, out pos, out usage, out cat))
                return;
            if (IsMotionTrackEffect)
            {
                int index = pos;
                if (DeleteEffectPreviewEvent != null)
                    DeleteEffectPreviewEvent(this, ref index);

                EffectCollectionHandler.RemoveMotionTrack(_sequence, _track, _clip, index, _seq);
            }
            else
            {
                int index = EffectCollectionHandler.FindOperatorPos(_src, EffectId, pos, usage, cat);
                if (index >= 0)
                {
                    if (DeleteEffectPreviewEvent != null)
                        DeleteEffectPreviewEvent(this, ref index);

                    EffectCollectionHandler.RemoveEffect(_src, index, usage, _seq);
                }
                else
                {
                    index = EffectCollectionHandler.FindOperatorPos(_track, _clip, EffectId, pos, cat);
                    index -= EffectCollectionHandler.GetExternEffectCount(_track, _clip);
                    if (index >= 0)
                    {
                        if (DeleteEffectPreviewEvent != null)
                            DeleteEffectPreviewEvent(this, ref index);

                        EffectCollectionHandler.RemoveEffect(_sequence, _track, _clip, index, _seq);
                    }
                }
            }
        }

        // effect name
        public string EffectName
        {
            get
            {
                // The propertyID row always shows this translated name, whatever was stored
                // through the setter.
                if (EffectId == propertyID)
                    return StringTranslator.GetString("MediaEditor.PropertyName");

                return _effectName;
            }
            set
            {
                if (_effectName != value)
                {
                    _effectName = value;
                    OnPropertyChanged("EffectName");
                }
            }
        }

        // Given ID
        public OperatorId EffectId { get; set; }
        // Usage
        public EffectUsage Usage { get; set; }

        // Start property changed interface
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Unlock
        public ICommand UnlockEffectItemCommand
        {
            get { return _unlockEffectItemCommand; }
        }

        /// <summary>
        /// Unlocks through the pixie handler using the three parts of EffectId. On success it
        /// raises IsLocked so the view re-queries the effect manager.
        /// </summary>
        private void UnlockEffectItemCommandExec(object Parameter)
        {
            IPixieHandler ph = PublicInterface.Get<IPixieHandler>();
            if (ph != null)
            {
                if (ph.UnlockCreativeElement(EffectId.Engine, EffectId.Operator, EffectId.UI))
                {
                    OnPropertyChanged("IsLocked");
                }
            }
        }

        private ModelCommand _unlockEffectItemCommand;

        // Delete
        public ICommand DeleteEffectItemCommand
        {
            get { return _DeleteEffectItemCommand; }
        }

        private void DeleteEffectItemCommandExec(object Parameter)
        {
            DeleteEffect();
        }

        private ModelCommand _DeleteEffectItemCommand;

        // Add 2D
        public ICommand Add2DCommand
        {
            get { return _add2DLayerCommand; }
        }
        private void Add2DLayerCommandExec(object Parameter)
        {
            _parent.Add2DLayer();
        }

        private ModelCommand _add2DLayerCommand;


        // Reset
        public ICommand ResetCommand
        {
            get { return _resetCommand; }
        }

        /// <summary>
        /// Resets only when the editor is an EffectModel; other editors are left unchanged.
        /// </summary>
        public virtual void resetCommandExecute(object Parameter)
        {
            EffectModel em = EffectEditor as EffectModel;
            if (em != null)
                em.ResetPreset();
        }

        private ModelCommand _resetCommand;

        // Save
        public bool CanSave
        {
            get { return _canSave; }
        }
        public ICommand SaveEffectItemCommand
        {
            get { return _SaveEffectItemCommand; }
        }

        /// <summary>
        /// Writes nothing if the dialog is cancelled.
        /// </summary>
        private void SaveEffectItemCommandExec(object Parameter)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save preset";
            dlg.Filter = "Preset files (*.preset)|*.preset";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                SavePreset(dlg.FileName);
            }
        }

        /// <summary>
        /// The preset XML comes from the editor model; with no EffectModel editor or no document,
        /// no file is written.
        /// </summary>
        private void SavePreset(string fileName)
        {
            EffectModel em = EffectEditor as EffectModel;
            if (em != null)
            {
                XmlDocument doc = em.GetCurrentPropAsPreset(false, true);
                if (doc != null)
                    doc.Save(fileName);
            }
        }

        private ModelCommand _SaveEffectItemCommand;
        private bool _canSave;


        // isExpanded
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            // This flag is the row's view state only: setting it does not touch the bag. It is
            // otherwise updated from the bag through OnValuePropertyBagChanged and the
            // EffectEditor setter.
            set
            {
                if (_isExpanded != value) 
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public bool CanExpandAll
        {
            get { return _effectEditor != null; }
        }


        public ICommand ExpandAllCommand
        {
            get { return _ExpandAllCommand; }
        }

        /// <summary>
        /// First asks the parent to make this row the edited effect, so a listener can attach an
        /// editor. Then it sets the whole bag tree to the opposite of the current IsExpanded. If no
        /// editor is attached afterwards, nothing toggles.
        /// </summary>
        public void ExpandAllCommandExec(object Parameter)
        {
            IsEditingEffect = true;

            if (EffectEditor != null)
            {
                SetExpandedState(EffectEditor.TheBag, !IsExpanded);
            }
        }

        private ModelCommand _ExpandAllCommand;
        private bool _isExpanded;

        public virtual bool FeatureMatrixEffectActivate
        {
            get
            {
                // Always false for the propertyID row. Otherwise it follows the matrix-editor-lock
                // feature flag, or is true when no pixie handler exists.
                IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
                if (pixieHandler != null)
                    return pixieHandler.IsFeatureEnabled(PixieFeatureenum.Feature_MatrixEditorLock) && EffectId != propertyID;
                else
                    return EffectId != propertyID;
            }
        }
    }


    /// <summary>
    /// Rows in display order. Besides holding them, the collection converts a row into its
    /// occurrence index for the effect-list calls. It also raises the rows' editing, PiP-mode and
    /// 2D-layer requests as events.
    /// </summary>
    public class FxStackEffectsCollection : System.Collections.ObjectModel.ObservableCollection<FxStackEffectItem>
    {
        public delegate void PipEditModeChangedEventHandler(PipEditMode mode);
        public PipEditModeChangedEventHandler PipEditModeChanged;

        /// <summary>
        /// Switches GetEffectIDIdx between counting from the end and counting from the start.
        /// </summary>
        private bool _isMotionTrack = false;

        public FxStackEffectsCollection()
            : base()
        {
        }

        /// <summary>
        /// Receives the index of the row to edit, or -1 when editing is turned off.
        /// </summary>
        public event Action<int> EditEffect;

        public void OnEditEffect(int iEffectItemIdx)
        {
            if (EditEffect != null)
                EditEffect(iEffectItemIdx);
        }

        /// <summary>
        /// Returns the row's occurrence index among rows sharing its EffectId. By default it counts
        /// matching rows after iIndex, zero-based from the end: for rows A,B,A,A, row 0 gives 2 and
        /// row 3 gives 0. Usage and category come from the nearest matching row below it. For
        /// motion tracks it counts from row 0 through iIndex inclusive, so row 0 gives 1 and row 3
        /// gives 3, and the row's own values are kept. Out-of-range indexes return false with
        /// defaults.
        /// </summary>
        public bool GetEffectIDIdx(int iIndex, out OperatorId id, out int idx, out EffectUsage usage, out SourceCategories cat)
        {
            id = OperatorId.Empty;
            idx = -1;
            usage = 0;
            cat = SourceCategories.Video;
            if (iIndex < 0 || iIndex >= this.Count)
                return false;
            id = this[iIndex].EffectId;
            usage = this[iIndex].Usage;
            cat = this[iIndex].Category;
            if (!_isMotionTrack)
            {
                idx = 0;
                for (int i = this.Count - 1; i > iIndex; i--)
                {
                    if (id == this[i].EffectId)
                    {
                        usage = this[i].Usage;
                        cat = this[i].Category;
                        idx++;
                    }
                }
            }
            else
            {
                for (int i = 0; i <= iIndex; i++)
                {
                    if (id == this[i].EffectId)
                    {
                        usage = this[i].Usage;
                        cat = this[i].Category;
                        idx++;
                    }
                }
            }
            return true;
        }

        public bool GetEffectIDIdx(FxStackEffectItem item, out OperatorId id, out int idx, out EffectUsage usage, out SourceCategories cat)
        {
            // A row not in the collection gives IndexOf -1, so the call returns false.
            return GetEffectIDIdx(this.IndexOf(item), out id, out idx, out usage, out cat);
        }
        
        /// <summary>
        /// Returns the first row with a matching object id, or -1 when none matches.
        /// </summary>
        public int GetEffectIndex(ID objectID)
        {
            int index = -1;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ObjectID == objectID)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        public void NotifyPipEditModeChanged(PipEditMode mode)
        {
            if (PipEditModeChanged != null)
                PipEditModeChanged(mode);
        }

        /// <summary>
        /// Acts only on a collapsed row, so the toggle in ExpandAllCommandExec always expands.
        /// Invalid indexes are ignored.
        /// </summary>
        public void ExpandAllForCurEffect(int nIndex)
        {
            if (nIndex < 0 || nIndex >= this.Count)
                return;
            FxStackEffectItem item = this[nIndex];
            if (item == null)
                return;

            if (!item.IsExpanded)
            {
                item.ExpandAllCommandExec(null);
            }
        }
        /// <summary>
        /// Stops at the first row with an editor. It returns null when no row has one, or when that
        /// editor is not an EffectModel, even if a later row has one.
        /// </summary>
        public EffectModel FindEffectModel()
        {
            foreach (FxStackEffectItem item in this)
            {
                if (item.IsEditingEffect)
                    return (item.EffectEditor as EffectModel);
            }
            return null;
        }

        public event System.Windows.RoutedEventHandler Add2DLayerEvent;
        public void Add2DLayer()
        {
            // Raised with a null sender and null arguments, so handlers cannot rely on either.
            if (Add2DLayerEvent != null)
                Add2DLayerEvent(null, null);
        }

        public bool IsMotionTrack
        {
            get { return _isMotionTrack; }
            set { _isMotionTrack = value; }
        }
    }
}
