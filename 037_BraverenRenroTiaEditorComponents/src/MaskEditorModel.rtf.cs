/*
 * Runs the mask editor's effect side, one part of a larger class. It filters the effect library by
 * category and inserts chosen effects into the mask or its background. It turns keyframe and value
 * notifications from extended parameter properties into effect commands on the timeline, and
 * rebuilds the mask and background filter editors along with their selector lists.
 * SetFXLibraryFilter sets up M_EffectLib. AddEffectImpl turns a database record into an
 * OperatorId, asks the user where to put it and passes it to _effects. OnExtendPropertyChanged
 * gets actions from EffectEditor.EffectPropertyBag and hands them to one of two command builders,
 * and each builder runs only after TimelineModel.CommandSequence grants the context lock. The
 * shared state is _seq, _track, _trackIndex, _clipIndex and _source.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
    using Braveren.RenroTia.EditorComponents.Util;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;

    using Api = Braveren.RenroTia.Api;
    using ICommand = System.Windows.Input.ICommand;

    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region FxEffectsModel

        /// <summary>
        /// A null category clears the search pattern. A Filter or Transition category filters by
        /// its deepest selected subcategory path. A composition category lists every composition.
        /// Selecting the category whose expression is already active toggles the filter off.
        /// </summary>
        public void SetFXLibraryFilter(EffectCategory effectCategory)
        {
            if (effectCategory == null)
            {
                // The null branch leaves the view options alone and does not force a view update;
                // it only raises the ShowEffectLibrary notification at the end.
                M_EffectLib.CurrentViewFilter.SearchPattern = null;
            }
            else
            {
                if ((effectCategory.AssetType == AssetDbHelper.GetTypeId("Filter"))
                    || (effectCategory.AssetType == AssetDbHelper.GetTypeId("Transition")))
                {
                    String path = effectCategory.Path;
                    EffectCategory effectCategory2 = effectCategory;
                    // Walks down the chain of selected subcategories so the deepest one decides
                    // the path. Example: A has B selected and B has C selected, so path becomes
                    // C's path. The walk stops at the first level whose IsSubCategorySelected is
                    // false.
                    while (effectCategory2 != null && effectCategory2.SelectedSubCategory != null && effectCategory2.IsSubCategorySelected)
                    {
                        effectCategory2 = effectCategory2.SelectedSubCategory;
                        path = effectCategory2.Path;
                    }

                    // bNotTracking turns false only when the path is the translated Motion
                    // Tracking category and another track has a clip of a trackable type that
                    // overlaps this clip's In..Out window.
                    bool bNotTracking = true;
                    if (path.CompareTo(StringTranslator.GetString("__AUTO__Motion Tracking")) == 0)
                    {
                        // The window is the In and Out time of the clip being edited, at
                        // _clipIndex on _track.
                        uint index = _clipIndex;
                        uint trackindex = _trackIndex;
                        MTime startTime = (MTime)_track.GetClipTime(index, (int)TimePropertyType.In);
                        MTime endTime = (MTime)_track.GetClipTime(index, (int)TimePropertyType.Out);

                        uint count = _seq.GetTrackCount();
                        uint j;
                        for (j = 0; j < count; j++)
                        {
                            // The clip's own track is skipped, so only clips on other tracks count
                            // as trackable matter.
                            if (j != trackindex)
                            {
                                ITrack track = _seq.GetTrack(j);
                                uint first, end;
                                // GetRange gives the clips overlapping the window as first..end,
                                // with end excluded by the loop below. Tracks with no overlap
                                // return false and are skipped.
                                if (track.GetRange(startTime, endTime, out first, out end))
                                {
                                    for (uint i = first; i < end; i++)
                                    {
                                        IBaseClip matte = track.GetClip(i);
                                        // Every clip returned is cast directly to IObjectSnapshot,
                                        // so a clip that does not implement it throws
                                        // InvalidCastException here.
                                        ObjectType type = ((IObjectSnapshot)matte).ObjectType;
                                        if (type == ObjectType.AV_Clip
                                            || type == ObjectType.AdaptedClip
                                            || type == ObjectType.ClipGroup
                                            || type == ObjectType.EffectClip
                                            || type == ObjectType.TrackedEffectClip
                                            || type == ObjectType.TrackedKeyframesClip)
                                        {
                                            // The loop does not stop after the first match; any
                                            // one match is enough to allow follow-object effects.
                                            bNotTracking = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    string expression = "";

                    // With no trackable clip, effects tagged with the translated Follow Object
                    // string are excluded from both halves. The exact half matches the category
                    // itself, and the starts half with a trailing slash matches its subcategories.
                    // Example: path Blur matches Blur and Blur/Gaussian but not Blurry.
                    if (bNotTracking)
                    {
                        expression = "\"effectgroup:exact:" + path + "\"" + " AND NOT \"" + StringTranslator.GetString("__AUTO__Follow Object") + "\"" + " OR " + "\"effectgroup:starts:" + path + "/\""
                                  + " AND NOT \"" + StringTranslator.GetString("__AUTO__Follow Object") + "\"";
                    }
                    else
                    {
                        expression = "\"effectgroup:exact:" + path + "\"" + " OR " + "\"effectgroup:starts:" + path + "/\"";
                    }

                    // Re-selecting the same category gives the same expression, so the filter is
                    // cleared through the null path, which also raises the notification. The
                    // return skips the view settings below. An empty path clears it the same way.
                    if (expression == M_EffectLib.CurrentViewFilter.SearchPattern || string.IsNullOrEmpty(path))
                    {
                        this.SetFXLibraryFilter(null);
                        return;
                    }

                    // The Filter/Transition view shows pictures sorted by name and only visible
                    // records. The type mask is Filter in both cases.
                    M_EffectLib.CurrentViewFilter.SearchPattern = expression;
                    M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.Pictures;
                    M_EffectLib.SortKey = BrowserSortKey.Name;
                    M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId("Filter"));
                    M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.Visible;
                }
                else if (effectCategory.AssetType == AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString))
                {
                    // The composition view uses an empty pattern with titles, no sorting and no
                    // required status flags, so hidden records are included too.
                    M_EffectLib.CurrentViewFilter.SearchPattern = string.Empty;
                    M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.Titles;
                    M_EffectLib.SortKey = BrowserSortKey.None;
                    M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId(EffectCompositionModel.AssetTypeString));
                    M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
                }

                // Runs for any non-null category, even one that matched neither branch above, so
                // the view is refreshed with whatever filter is current.
                M_EffectLib.IsUpdateViewEnabled = true;
                M_EffectLib.UpdateDbViewImmediate();
            }
            OnPropertyChanged(nameof(ShowEffectLibrary));
        }

        public ExtendedParameterValueProperty MaskOpExtendProperty
        {
            get
            {
                return _maskOpExtendProperty;
            }
        }

        public AppFramework.ValuePropertyInt MaskOpProperty
        {
            get { return _maskOpProperty; }
        }

        public ExtendedParameterValueProperty MaskEsExtendProperty
        {
            get
            {
                return _maskEsExtendProperty;
            }
        }

        public AppFramework.ValuePropertyInt MaskEsProperty
        {
            get { return _maskEsProperty; }
        }

        public ObservableCollection<MaskEffectStruct> PanelShapeNameList
        {
            get
            {
                return _panelShapeNameList;
            }
        }

        public ICommand PanelSourceCommand
        {
            get { return _PanelSourceCommand; }
        }

        public ICommand DeletePanelSouceImplCommand
        {
            get { return _DeletePanelSouceImplCommand; }
        }

        /// <summary>
        /// Resolved from application resources on every get. WPF's FindResource throws if the
        /// MaskPanelSourceButtons key is missing.
        /// </summary>
        public object PanelSourceButtons
        {
            get
            {
                return Application.Current.FindResource("MaskPanelSourceButtons");
            }
        }

        /// <summary>
        /// Write-only, and raises no change notification.
        /// </summary>
        public string CurProjectBin
        {
            set
            {
                if (_curProjectBin != value)
                {
                    _curProjectBin = value;
                }
            }
        }

        /// <summary>
        /// Like the other settable flags here, it raises a notification only when the value really
        /// changes, so setting the same value twice fires no binding update.
        /// </summary>
        public bool IsMaskSetAsset
        {
            get
            {
                return _isMaskSetAsset;
            }
            set
            {
                if (_isMaskSetAsset != value)
                {
                    _isMaskSetAsset = value;
                    this.OnPropertyChanged(nameof(IsMaskSetAsset));
                }
            }
        }

        public bool IsMaskAssetVideo
        {
            get
            {
                return _isMaskAssetVideo;
            }
            set
            {
                if (_isMaskAssetVideo != value)
                {
                    _isMaskAssetVideo = value;
                    this.OnPropertyChanged(nameof(IsMaskAssetVideo));
                }
            }
        }

        public PanelSourceLibraryState CurPanelSourceType
        {
            get
            {
                return _panelSourceLibraryState;
            }
            set
            {
                if (_panelSourceLibraryState != value)
                {
                    _panelSourceLibraryState = value;
                    this.OnPropertyChanged(nameof(CurPanelSourceType));
                }
            }
        }

        public bool IsSetContent
        {
            get
            {
                return _isSetContent;
            }
            set
            {
                if (_isSetContent != value)
                {
                    _isSetContent = value;
                    this.OnPropertyChanged(nameof(IsSetContent));
                }
            }
        }

        public IGenericPreviewModel SourcePreviewModel
        {
            get
            {
                return _sourcePreviewModel;
            }
        }

        /// <summary>
        /// A plain Fx record is used with preset 0. A sub-record stands for a preset: its super
        /// record gives the effect and the first SubIdPath element gives the preset id, or 0 when
        /// the path is empty. Objects that resolve to neither do nothing.
        /// </summary>
        void AddEffectImpl(IDbObject dbo, bool bCommit)
        {
            int presetId = 0;
            DbFxRecord record = dbo.Record as DbFxRecord;
            if (record == null)
            {
                DbSubRecord subRecord = dbo.Record as DbSubRecord;
                if (subRecord != null)
                {
                    record = subRecord.SuperRecord as DbFxRecord;
                    if (subRecord.SubIdPath.Length != 0)
                        presetId = subRecord.SubIdPath[0];
                }
            }

            if (record != null)
            {
                // The operator id is built from the record's engine, effect and UI GUIDs.
                var id = new OperatorId(record.EngineGuid, record.EffectGuid, record.UIGuid);
                AddEffectImpl(id, presetId, bCommit);
            }
        }

        void AddEffectImpl(OperatorId effectId, int presetid, bool bCommit)
        {
            // On commit the categories are rebuilt and the library filter is cleared before the
            // dialog opens.
            if (bCommit)
            {
                RebuildFxCategories();
                this.SetFXLibraryFilter(null);
            }

            var eventOption = new MaskEffectInsertOptions();
            eventOption.Owner = Application.Current.MainWindow;
            // ShowDialog returns a nullable bool. Only an explicit true adds the effect, so
            // cancelling or closing the dialog leaves the clip unchanged.
            var result = eventOption.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // IsInsertToMaskArea from the dialog chooses whether the effect goes to the mask
                // area or the background.
                this.AddEffect(effectId, presetid, bCommit, eventOption.IsInsertToMaskArea);
            }
        }


        void AddEffect(OperatorId effectId, int presetid, bool bCommit, bool toMask)
        {
            this._effects.Add_Mask(effectId, presetid, bCommit, toMask);
        }

        #endregion

        #region MaskPanelContainer
        public ObservableCollection<MaskEffectStruct> ProjectBins
        {
            get
            {
                return _projectBins;
            }
        }

        /// <summary>
        /// Null when no panel content operator property is set, so bindings must handle a missing
        /// bag.
        /// </summary>
        public ValuePropertyBag PanelContentBag
        {
            get
            {
                if (_panelContentOperatorProperty != null)
                {
                    return _panelContentOperatorProperty.TheBag;
                }
                return null;
            }
        }

        public bool PanelContentKeyframesEnabled
        {
            get { return _panelContentKeyframesEnabled; }
            // The command is sent only when the value really changes and a panel content property
            // exists. It switches keyframing for five mask 3D parameters together: size X/Y,
            // position X/Y and rotation, at the panel property's current position.
            set
            {
                if (_panelContentKeyframesEnabled != value)
                {
                    _panelContentKeyframesEnabled = value;
                    OnPropertyChanged(nameof(PanelContentKeyframesEnabled));

                    if (_panelContentOperatorProperty != null)
                    {
                        OperatorParameterAction action = value ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                        int[] parameterIDS = new[]
                        {
                            OperatorIDs.Mask3DParameterID_SizeX,
                            OperatorIDs.Mask3DParameterID_sizeY,
                            OperatorIDs.Mask3DParameterID_PositionX,
                            OperatorIDs.Mask3DParameterID_PositionY,
                            OperatorIDs.Mask3DParameterID_Rotate
                        };
                        On3DPropertyEffectParametersChanged2(Get3DProeprty(),action, _panelContentOperatorProperty.CurrentPos, parameterIDS);
                    }
                }
            }
        }

        #endregion

        #region Effect ExtendProperty
        /// <summary>
        /// Ignored while no bag is loaded or notifications are suppressed. Extended properties are
        /// dispatched on the operation name. Other properties turn their new value into actions.
        /// </summary>
        void OnExtendPropertyChanged(AppFramework.ValuePropertyBase sender, string propertyName)
        {
            if (EffectEditor.TheBag == null)
                return;

            if (_bSuppressNotify)
                return;

            if (sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty prop = (ExtendedParameterValueProperty)sender;
                AppFramework.ValuePropertyBase vp = prop.ValueProperty;

                switch (propertyName)
                {
                    case "KeyframesEnabled":
                        // Keyframing is switched for the whole group of parameter IDs locked to
                        // this property, not just the one parameter, at the editor's current
                        // position.
                        OperatorParameterAction action = prop.KeyframesEnabled ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                        int[] ids = EffectEditor.EffectPropertyBag.GetLocksIDS(prop);
                        this.OnEffectParametersChanged2(action, EffectEditor.CurrentPos, ids.ToArray());
                        break;
                    case "Position":
                        // Only moves the editor's current position; no command is sent.
                        EffectEditor.CurrentPos = (MTime)prop.Position;
                        break;
                    case "ToggleKeyframe":
                        {
                            object actions, trackDatas;
                            EffectEditor.EffectPropertyBag.GetToggleKeyframeAction(prop, out actions, out trackDatas, true);
                            if (actions is OperatorInterpolationAction[])
                            {
                                // Commit is the inverse of prop.Changing. While a change is still
                                // going on, the command is simulated asynchronously; once it is
                                // finished, it runs synchronously and is committed.
                                this.OnEffectParametersChanged((OperatorInterpolationAction[])actions, !prop.Changing);
                            }
                        }
                        break;
                    case "CanDeleteKeyframe":
                        // The Can... cases are queries. They only set a flag on the property and
                        // send no command.
                        prop.CanDeleteKeyframe = EffectEditor.EffectPropertyBag.CreateMunipulator(PageType.Mask).CanDelete(prop);
                        break;
                    case "DeleteKeyframe":
                        {
                            object actions;
                            EffectEditor.EffectPropertyBag.GetDeleteKeyframeAction(prop, out actions);
                            if (actions is OperatorInterpolationAction[])
                            {
                                this.OnEffectParametersChanged((OperatorInterpolationAction[])actions, !prop.Changing);
                            }
                        }
                        break;
                    case "StartDragKeyframe":
                        // If the keyframe at the current position is not already selected, every
                        // keyframe selection is cleared before the drag starts.
                        if (!prop.IsCurpositionKeyframeSelected())
                        {
                            UnSelectAllKeyframeControl();
                        }
                        break;
                    // Nothing is applied during the drag; the whole move is turned into actions
                    // once at EndDragKeyframe.
                    case "DragKeyframeDelta":
                        break;
                    case "EndDragKeyframe":
                        object farrtrackDatas;
                        EffectEditor.EffectPropertyBag.DealDragKeyframe(propertyName, prop, out farrtrackDatas, true);
                        if (farrtrackDatas is OperatorInterpolationAction[])
                        {
                            this.OnEffectParametersChanged((OperatorInterpolationAction[])farrtrackDatas, !prop.Changing);
                        }
                        break;
                    case "CopyKeyframe":
                        EffectEditor.EffectPropertyBag.CopyKeyframe(prop);
                        break;
                    case "PasteKeyframe":
                        {
                            object paras;
                            // The false flag is passed through to PasteKeyframe unchanged. Only an
                            // interpolation action array results in a command.
                            EffectEditor.EffectPropertyBag.PasteKeyframe(prop, out paras, false);
                            if (paras is OperatorInterpolationAction[])
                            {
                                this.OnEffectParametersChanged((OperatorInterpolationAction[])paras, !prop.Changing);
                            }
                        }
                        break;
                    case "CanPasteKeyframe":
                        prop.CanPasteKeyframe = EffectEditor.EffectPropertyBag.CanPasteKeyframe(prop);
                        break;
                    case "GroupSelectedKeyframes":
                        object actiongroup;
                        EffectEditor.EffectPropertyBag.CreateMunipulator(PageType.Mask).Group(prop, out actiongroup);
                        var actions_ = actiongroup as OperatorInterpolationAction[];
                        // Group and ungroup send a command only when the manipulator returned a
                        // non-empty action array.
                        if(actions_ != null && actions_.Length > 0)
                            this.OnEffectParametersChanged(actions_, !prop.Changing);
                        break;
                    case "UnGroupSelectedKeyframes":
                        object actionungroup;
                        EffectEditor.EffectPropertyBag.CreateMunipulator(PageType.Mask).UnGroup(prop, out actionungroup);
                        var actions__ = actionungroup as OperatorInterpolationAction[];
                        if (actions__ != null && actions__.Length > 0)
                            this.OnEffectParametersChanged(actions__, !prop.Changing);
                        break;
                }
            }
            else if (propertyName != "Hint" && propertyName != "HintCaption"
            && !_bSuppressNotify)
            {
                // Hint and HintCaption changes are skipped. Other changes produce either
                // interpolation actions, sent with commit set by sender.Changing, or one parameter
                // action with its parameter IDs, sent at the current position.
                object actions, paramIds;
                EffectEditor.EffectPropertyBag.GetActionsForModifiedProperty(sender, out actions, out paramIds);
                if (actions is OperatorInterpolationAction[])
                {
                    this.OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                }
                else if (actions is OperatorParameterAction)
                {
                    this.OnEffectParametersChanged2((OperatorParameterAction)actions, EffectEditor.CurrentPos, paramIds as int[]);
                }
            }
        }

        /// <summary>
        /// Does nothing when there are no actions, no sequence, track or source effect, or when the
        /// track's source categories are virtual.
        /// </summary>
        private void OnEffectParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            if(actions.Length ==0 || _seq ==null || _track == null)
                return;

            IEffect effect = CurSourceEffect;
            if (effect == null)
                return;

            if (EffectCollectionHandler.IsTrackSourceCategoriesVirtual(_seq, _trackIndex))
                return;

            var registry = PublicInterface.Get<ICommandRegistry>();
            var commandFx = registry.CreateCommand<IEffectInterpolationCommand>();
            commandFx.EffectId = effect.ObjectId;
            commandFx.SetActions(actions);
            // The snap tolerance is one frame length, and keyframes are not synchronised.
            commandFx.KeySnapTolerance = (MTime)FrameLength;
            commandFx.Simulate = !commit;
            commandFx.SyncKeyframes = false;
            commandFx.EffectDuration = EffectDuration;

            // The command runs only if the command sequence grants the lock context. A commit runs
            // synchronously, and a simulation runs asynchronously with no callbacks.
            if (this.TimelineModel.CommandSequence.TryLockContext(commandFx, 0))
            {
                if (commit)
                    this.TimelineModel.CommandSequence.Execute(commandFx);
                else
                    this.TimelineModel.CommandSequence.ExecuteAsync(commandFx, null, null);
            }
        }

        /// <summary>
        /// Unlike the interpolation path, this always commits synchronously and does not check _seq
        /// or _track. Nothing happens if the registry cannot create the command.
        /// </summary>
        private void OnEffectParametersChanged2(OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
        {
            IEffect effect = CurSourceEffect;
            if (effect == null)
                return;

            var registry = PublicInterface.Get<ICommandRegistry>();
            var commandFx = registry.CreateCommand<IEffectPropertyParameterCommand>();
            if (commandFx != null)
            {
                commandFx.EffectId = effect.ObjectId;
                commandFx.SetAction(action);
                commandFx.SetParameterIDs(parameter_ids);
                commandFx.EffectDuration = EffectDuration;
                commandFx.SyncKeyframes = false;

                // Times are relative to the effect. The position is set only for EnableKeyframes,
                // so disabling keyframes needs no time.
                commandFx.SetParameterPointTimeType(ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
                if (action == OperatorParameterAction.EnableKeyframes)
                {
                    commandFx.SetPosition(cur_pos);
                }
                if (this.TimelineModel.CommandSequence.TryLockContext(commandFx, 0))
                {
                    this.TimelineModel.CommandSequence.Execute(commandFx);
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs only with a sequence and source loaded and the Effect tab active. It first points
        /// _effects at the current sequence, track, clip and command sequence so later Add_Mask
        /// calls hit the right clip, then rebuilds the editors and refreshes the four index
        /// bindings.
        /// </summary>
        private void RefreshToMaskBgEffect()
        {

            if (_seq == null || _source == null)
            {
                return;
            }

            if (_curMaskTab != CurMaskTabType.Effect)
            {
                return;
            }
            this._effects._ParentSequence = this._seq;
            this._effects._ParentTrack = this._track;
            this._effects._Source = _source;
            this._effects._iClip = _source.As<IBaseClip>();
            this._effects._CommandSequence = this._timelineModel.CommandSequence;
            ITrack track = (_seq == null) ? null : _seq.GetTrack(_trackIndex);
            this.RefreshToMaskBgFilterEditor();
            this.OnPropertyChanged(nameof(MaskFunTypeIndex));
            this.OnPropertyChanged(nameof(MatFunTypeIndex));
            this.OnPropertyChanged(nameof(MaskFunIndex));
            this.OnPropertyChanged(nameof(MatFunIndex));

        }
        /// <summary>
        /// Overwrites the item at nIndex when it exists and appends when it does not, so bound
        /// items keep their identity. Calls must run in order from index 0. An index past Count is
        /// appended at the end, not at nIndex.
        /// </summary>
        void FillSource(ObservableCollection<MaskEffectStruct> c, int nIndex, string name, int id)
        {
            if (c.Count <= nIndex)
            {
                c.Add(new MaskEffectStruct { Name = name, Index = id });
            }
            else
            {
                c[nIndex].Name = name;
                c[nIndex].Index = id;
            }
        }

        /// <summary>
        /// Fills 21 function entries whose Index equals their position, then trims any extra.
        /// Example: a list that held the 5 filter entries has those 5 overwritten and 16 appended.
        /// The index notifications fire before the trim.
        /// </summary>
        void FillFunctionSource(ObservableCollection<MaskEffectStruct> c)
        {
            FillSource(c, 0, StringTranslator.GetString("MaskEditor.MaskFunction.None"), 0);
            FillSource(c, 1, StringTranslator.GetString("MaskEditor.MaskFunction.Opacity"), 1);
            FillSource(c, 2, StringTranslator.GetString("MaskEditor.MaskFunction.ColorCorrection"), 2);
            FillSource(c, 3, StringTranslator.GetString("MaskEditor.MaskFunction.InvertColor"), 3);
            FillSource(c, 4, StringTranslator.GetString("MaskEditor.MaskFunction.ReplaceColor"), 4);
            FillSource(c, 5, StringTranslator.GetString("MaskEditor.MaskFunction.BlackNWhite"), 5);
            FillSource(c, 6, StringTranslator.GetString("MaskEditor.MaskFunction.ZoomNLoupe"), 6);
            FillSource(c, 7, StringTranslator.GetString("MaskEditor.MaskFunction.Fill"), 7);
            FillSource(c, 8, StringTranslator.GetString("MaskEditor.MaskFunction.Blur"), 8);
            FillSource(c, 9, StringTranslator.GetString("MaskEditor.MaskFunction.Mosaic"), 9);
            FillSource(c, 10, StringTranslator.GetString("MaskEditor.MaskFunction.Turbulence"), 10);
            FillSource(c, 11, StringTranslator.GetString("MaskEditor.MaskFunction.Cartoon"), 11);
            FillSource(c, 12, StringTranslator.GetString("MaskEditor.MaskFunction.Detail Enhance"), 12);
            FillSource(c, 13, StringTranslator.GetString("MaskEditor.MaskFunction.Oil Painting"), 13);
            FillSource(c, 14, StringTranslator.GetString("MaskEditor.MaskFunction.Pencil Sketch"), 14);
            FillSource(c, 15, StringTranslator.GetString("MaskEditor.MaskFunction.Stylization"), 15);
            FillSource(c, 16, StringTranslator.GetString("MaskEditor.MaskFunction.Fractal Clouds CPU"), 16);
            FillSource(c, 17, StringTranslator.GetString("MaskEditor.MaskFunction.RadialBlur"), 17);
            FillSource(c, 18, StringTranslator.GetString("MaskEditor.MaskFunction.EarthQuake"), 18);
            FillSource(c, 19, StringTranslator.GetString("MaskEditor.MaskFunction.Noise"), 19);
            FillSource(c, 20, StringTranslator.GetString("MaskEditor.MaskFunction.Noise Reduction"), 20);
            this.OnPropertyChanged(nameof(MaskFunIndex));
            this.OnPropertyChanged(nameof(MatFunIndex));
            while (c.Count > 21)
                c.RemoveAt(21);
        }

        /// <summary>
        /// Fills 5 filter entries whose Index values are 0, 2, 3, 4 and 6, not their positions; the
        /// entry at position 4 carries id 6. Example: a 21-entry function list is overwritten at
        /// 0..4 and cut to 5.
        /// </summary>
        void FillFilterSource(ObservableCollection<MaskEffectStruct> c)
        {
            FillSource(c, 0, StringTranslator.GetString("MaskEditor.MaskFilter.None"), 0);
            FillSource(c, 1, StringTranslator.GetString("MaskEditor.MaskFilter.HighPass"), 2);
            FillSource(c, 2, StringTranslator.GetString("MaskEditor.MaskFilter.LowPass"), 3);
            FillSource(c, 3, StringTranslator.GetString("MaskEditor.MaskFilter.Dichroic"), 4);
            FillSource(c, 4, StringTranslator.GetString("MaskEditor.MaskFilter.Color"), 6);
            this.OnPropertyChanged(nameof(MaskFunIndex));
            this.OnPropertyChanged(nameof(MatFunIndex));
            while (c.Count > 5)
                c.RemoveAt(5);
        }

        /// <summary>
        /// A type index of 0 edits the mask function and 1 edits the mask filter, and the same
        /// choice is made for the matte. Other values leave that editor and list untouched.
        /// </summary>
        void RefreshToMaskBgFilterEditor()
        {
            IEffectSource source = this._source != null ? this._source.As<IEffectSource>() : null;

            switch (MaskFunTypeIndex)
            {
                case 0:
                    IEffect mask = source != null ? source.GetMaskFunction() : null;
                    // nIndex is where the effect's category ID sits in _MaskNewFunctionIDArray, or
                    // -1 when there is no effect or no match. Whether it differs from the stored
                    // MaskFunCurIndex is passed to EditEffect before the stored value is updated.
                    int nIndex = mask != null ? _MaskNewFunctionIDArray.IndexOf(mask.GetProperty(mask.Categories).ID) : -1;
                    EditEffect(mask, this.ToMaskFilterEditor, true, false, MaskFunCurIndex != nIndex);
                    MaskFunCurIndex = nIndex;
                    FillFunctionSource(MaskFunDetails);
                    break;
                case 1:
                    IEffect mffilter = source != null ? source.GetMaskFilter() : null;
                    EditEffect(mffilter, this.ToMaskFilterEditor, true, false);
                    FillFilterSource(MaskFunDetails);
                    break;
            }

            switch (MatFunTypeIndex)
            {
                case 0:
                    // Mirrors the mask case for the matte: it compares with MatFunCurIndex and
                    // edits in BgMaskFilterEditor, and its list is filled into MatFunDetails.
                    IEffect matte = source != null ? source.GetMaskMatFunction() : null;
                    int nIndex = matte != null ? _MaskNewFunctionIDArray.IndexOf(matte.GetProperty(matte.Categories).ID) : -1;
                    EditEffect(matte, this.BgMaskFilterEditor, true, false, MatFunCurIndex != nIndex);
                    MatFunCurIndex = nIndex;
                    FillFunctionSource(MatFunDetails);
                    break;
                case 1:
                    IEffect bgfilter = source != null ? source.GetBgMaskFilter() : null;
                    EditEffect(bgfilter, this.BgMaskFilterEditor, true, false);
                    FillFilterSource(MatFunDetails);
                    break;
            }
        }
    }
}
