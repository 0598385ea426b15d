/*
 * Keeps the selected 3D motion layer, the selected 2D sub-object and everything derived from them
 * in step, and builds the drop-zone inputs for the slave effects tied to the current layer.
 * Setting Select3DIndex runs a fixed chain: editor reassignment, RefreshCurEffect, then effect
 * editor, drawing item, timeline bars and input list, and the later steps read the CurEffect and
 * CurProperty that RefreshCurEffect sets. InitLayers rebuilds Fx3DObjects from the parent track's
 * motion effects for this clip and then selects the first layer. _inputList and _inputPropList are
 * filled together, one InputDesc per InputValueproperty. The loops that scan _inputPropList are
 * bounded by _inputList.Count, so the two lists must stay the same length. The analysis range,
 * progress and visibility properties are plain notifying state for the view.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using MediaEditor;
using Motion3DTrackEditor.DrawTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using ToolType = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.ShapeToolType;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Motion3DTrackEditor
{
    internal partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel, IPublicInterface
    {
        /// <summary>
        /// Index passed to GetParameter to read the binary motion path value of the current
        /// property, in RefreshSelector and DeleteMotionPath.
        /// </summary>
        private const int Motion3DPathsParam = 5;
        /// <summary>
        /// Index of the slave effect parameter that RefreshInputList reads as a string at time 0;
        /// that string becomes the input's ID.
        /// </summary>
        private const int FileNameParam = 4;

        /// <summary>
        /// Swapping the collection moves every handler from the old collection to the new one, so
        /// events from a replaced collection no longer reach this model.
        /// </summary>
        public FxMotion3DStackEffectsCollection Fx3DObjects
        {
            get { return _fx_3dobjects; }
            set
            {
                // Remove delegate for old model
                if (_fx_3dobjects != null)
                {
                    _fx_3dobjects.IsMotionTrack = true;
                    _fx_3dobjects.Add2DLayerEvent -= new RoutedEventHandler(this.OnAdd2DLayer);
                    _fx_3dobjects.CollectionPropertyChanged -= OnFx3DObjectsPropertyChanged;
                    _fx_3dobjects.DeleteEffectPreviewEvent -= OnDeleteSlaveEffectPreview;
                    ((EffectPropertyModel)_fx_3dobjects.EffectEditor).PropertySetted -= OnEffectEditorPropertySetted;
                }

                _fx_3dobjects = value;

                // Add delegate for new model
                if (_fx_3dobjects != null)
                {
                    _fx_3dobjects.IsMotionTrack = true;
                    // Each handler is removed before it is added, so assigning the same collection
                    // again leaves one subscription per event instead of two.
                    _fx_3dobjects.Add2DLayerEvent -= new RoutedEventHandler(this.OnAdd2DLayer);
                    _fx_3dobjects.Add2DLayerEvent += new RoutedEventHandler(this.OnAdd2DLayer);
                    _fx_3dobjects.CollectionPropertyChanged -= OnFx3DObjectsPropertyChanged;
                    _fx_3dobjects.CollectionPropertyChanged += OnFx3DObjectsPropertyChanged;
                    _fx_3dobjects.DeleteEffectPreviewEvent -= OnDeleteSlaveEffectPreview;
                    _fx_3dobjects.DeleteEffectPreviewEvent += OnDeleteSlaveEffectPreview;
                    ((EffectPropertyModel)_fx_3dobjects.EffectEditor).PropertySetted -= OnEffectEditorPropertySetted;
                    ((EffectPropertyModel)_fx_3dobjects.EffectEditor).PropertySetted += OnEffectEditorPropertySetted;
                }
            }
        }

        /// <summary>
        /// The object effects of this editor carry no custom value properties, so every
        /// parameter is left to the effect editor's own set (Handled stays false).
        /// </summary>
        private void OnEffectEditorPropertySetted(object sender, PropertySettedArgs e)
        {
        }

        /// <summary>
        /// Index of the selected layer in Fx3DObjects; -1 means none. Only a real change triggers
        /// the refresh chain.
        /// </summary>
        public int Select3DIndex
        {
            get { return _select3DIndex; }
            set
            {
                if (_select3DIndex != value)
                {
                    // Clearing the selection remembers the index that was selected, in
                    // _pre_selected3DIndex.
                    if (value == -1)
                    {
                        _pre_selected3DIndex = _select3DIndex;
                    }
                    _select3DIndex = value;
                    this.IsAddLayer = false;
                    // Only the selected item gets the shared object effect editor.
                    // RefreshCurEffect must run before RefreshEffectEditor and RefreshInputList,
                    // because both read the CurEffect and CurProperty it sets.
                    this.ResetCollectionModel(Fx3DObjects, _select3DIndex, M_Motion3DObjectEffectEditor);
                    RefreshCurEffect();
                    RefreshEffectEditor();
                    RefreshDrawingItem();
                    RefreshObjTimelinePostion();
                    RefreshInputList();
                    OnPropertyChanged("Select3DIndex");
                }
            }
        }

        /// <summary>
        /// _aysn2DIndex is a re-entry guard. If assigning Fx3DObjects.SelectIndex leads back into
        /// this setter, the nested call returns at once, so the index and the collection cannot
        /// bounce between values.
        /// </summary>
        public int Select2DIndex
        {
            get { return _select2DIndex; }
            set
            {
                if (_aysn2DIndex)
                {
                    return;
                }

                _aysn2DIndex = true;

                if (_select2DIndex != value)
                {
                    _select2DIndex = value;

                    this.Fx3DObjects.SelectIndex = value;
                    OnPropertyChanged("Select2DIndex");
                }

                _aysn2DIndex = false;
            }
        }

        /// <summary>
        /// Empty when no layer is selected. RefreshCurEffect raises its change notification
        /// whenever the selection is re-read.
        /// </summary>
        public string CurLayerName
        {
            get
            {
                if (CurEffect == null)
                    return string.Empty;
                return CurEffect.Name;
            }
        }

        public IEffect CurEffect
        {
            get;
            set;
        }
        public IOperatorProperty CurProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps the analysis range ordered: a start past the current end pushes the end to one
        /// frame after the new start. For example, with out at frame 100, setting in to frame 120
        /// makes out frame 121, and both properties notify.
        /// </summary>
        public MTime AnalyzeIn
        {
            get { return _analyzeIn; }
            set
            {
                // An unassigned value is stored with no range check, and it also turns the
                // ordering check off for the other bound.
                if (value.IsUnassigned == true)
                {
                    _analyzeIn = value;   
                }
                else if (_analyzeOut.IsUnassigned == false && value > _analyzeOut)
                {
                    _analyzeIn = value;
                    _analyzeOut = _analyzeIn + this.VideoFormat.FrameLength;
                    OnPropertyChanged("AnalyzeOut");      
                }
                else
                {
                    _analyzeIn = value;
                }
                OnPropertyChanged("AnalyzeIn");
            }
        }

        /// <summary>
        /// Mirror of AnalyzeIn: an end before the current start pulls the start back to one frame
        /// before the new end. For example, with in at frame 50, setting out to frame 40 makes in
        /// frame 39.
        /// </summary>
        public MTime AnalyzeOut
        {
            get { return _analyzeOut; }
            set 
            {
                if (value.IsUnassigned == true)
                {
                    _analyzeOut = value;
                }
                else if (_analyzeIn.IsUnassigned == false && value < _analyzeIn)
                {
                    _analyzeOut = value;
                    _analyzeIn = _analyzeOut - this.VideoFormat.FrameLength;
                    OnPropertyChanged("AnalyzeIn");
                }
                else
                {
                    _analyzeOut = value;
                }
                OnPropertyChanged("AnalyzeOut");
            }
        }

        public bool IsAnalyzeInOutMode
        {
            get { return _isAnalyzeInOutMode; }
            set 
            {
                if (_isAnalyzeInOutMode != value)
                {
                    _isAnalyzeInOutMode = value;
                    OnPropertyChanged("IsAnalyzeInOutMode");
                }
            }
        }
        public bool IsNeedReAnalyze
        {
            get { return _isNeedReAnalyze; }
            set
            {
                if (_isNeedReAnalyze != value)
                {
                    _isNeedReAnalyze = value;
                    OnPropertyChanged("IsNeedReAnalyze");
                }
            }
        }
        public double AnalyzeProgress
        {
            get { return _analyzeProgress; }
            set
            {
                if (_analyzeProgress != value)
                {
                    _analyzeProgress = value;
                    OnPropertyChanged("AnalyzeProgress");
                }
            }
        }
        /// <summary>
        /// Unlike the neighbouring properties, this setter raises no PropertyChanged, so bindings
        /// are not told about changes.
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }
            set
            {
                if (_isClosed != value)
                {
                    _isClosed = value;
                }
            }
        }

        public string ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                if (_progressStatus != value)
                {
                    _progressStatus = value;
                    OnPropertyChanged("ProgressStatus");
                }
            }
        }

        public Visibility ProgressBarVisible
        {
            get { return _progressBarVisible; }
            set
            {
                if (_progressBarVisible != value)
                {
                    _progressBarVisible = value;
                    OnPropertyChanged("ProgressBarVisible");
                }
            }
        }

        /// <summary>
        /// Renames every item whose ObjectID matches objID, so several items sharing one object all
        /// get the new name.
        /// </summary>
        private void RefreshObjName(FxStackEffectsCollection collection, ID objID, string name)
        {
            foreach (FxStackEffectItem item in collection)
            {
                if (item.ObjectID == objID)
                {
                    item.EffectName = name;
                }
            }
        }

        /// <summary>
        /// Re-reads the selected layer's effect and takes its property for the effect's own
        /// category. With no effect, CurProperty is cleared, so later refresh steps see a null
        /// property.
        /// </summary>
        private void RefreshCurEffect()
        {
            CurEffect = GetMotionLayerEffectByIndex(this.Select3DIndex);
            this.OnPropertyChanged("CurLayerName");
            if (CurEffect == null)
            {
                CurProperty = null;
                return;
            }
            CurProperty = CurEffect.GetProperty(CurEffect.Categories);
        }

        /// <summary>
        /// Runs only while _bIndexSyn is set. It maps the inspector's 2D index to a layer index
        /// through InspectorIndexToSubIndex. With no current property the selection is cleared to
        /// -1, which also stores the previous index.
        /// </summary>
        private void RefreshSubIndex()
        {
            if (!_bIndexSyn)
            {
                return;
            }

            if (this.CurProperty == null)
            {
                this.Select3DIndex = -1;
                return;
            }
             this.Select3DIndex = InspectorIndexToSubIndex(_select2DIndex);
        }

        /// <summary>
        /// Chooses the drawing tool. None is used with no property. The last mask tool is used when
        /// the motion layer has no path bytes at the preview position, so a path can be started.
        /// Polygon is used in every other case, including non-layer properties.
        /// </summary>
        private void RefreshSelector()
        {
            if (CurProperty == null)
            {
                MotionSelector = ToolType.None;
                return;
            }
            if (CurProperty.ID == Motion3DLayerID)
            {
                //Get current motion
                CurProperty.Duration = PreviewModel.Duration;
                // The property's Duration is set to the preview duration first, and then the path
                // parameter is interpolated at the current preview position.
                TypedParameterValue<byte[]> motionValue = CurProperty.GetParameter(Motion3DPathsParam).InterpolatedValue(PreviewModel.Position) as TypedParameterValue<byte[]>;
                if (motionValue == null || motionValue.Value == null || motionValue.Value.Length == 0)
                {
                    this.MotionSelector = this.MaskLastClickTool;
                    return;
                }
            }
            MotionSelector = ToolType.Polygon;
        }

        /// <summary>
        /// When there is no current property, the editor keeps whatever effect it had before.
        /// </summary>
        private void RefreshEffectEditor()
        {
            if (CurProperty != null)
            {
                this.M_Motion3DObjectEffectEditor.TheEffect = this.CurEffect;
            }
        }

        /// <summary>
        /// Gives model to the item at nSelectedIndex and null to all the others; an index of -1 or
        /// out of range detaches the editor from every item. A null collection is ignored.
        /// </summary>
        private void ResetCollectionModel(FxStackEffectsCollection collection, int nSelectedIndex, IEffectModel model)
        {
            if (collection == null)
            {
                return;
            }
            foreach (FxStackEffectItem item in collection)
            {
                item.EffectEditor = collection.IndexOf(item) == nSelectedIndex ? model : null;
            }
        }

        /// <summary>
        /// Turns the tracked frames into timeline bars. Each time Item1 is scaled by
        /// Duration/(TlRecOut-TlRecIn) into preview time and offset by TlRecIn for placement. A
        /// point joins the current bar when it lies one frame after the bar's end, within a tenth
        /// of a frame.
        /// </summary>
        private void RefreshObjTimelinePostion(List<Tuple<MTime, List<Motion3DTrackPoint>, List<Motion2DTrackPoint>, float[]>> list = null)
        {
            // Cleared first, so a null or empty list, or a pending analysis, leaves no bars, and
            // PathItems still notifies.
            _pathItems.Clear();

            if (list == null)
            {
                list = GetCurMotion3DPoints();
            }            

            if (list != null && list.Count > 0 && !IsNeedAnalyze)
            {
                int num = list.Count;
                double startTime = -1; double endTime = 0;
                
                for (int i = 0; i < num; i++)
                {
                    var item = list[i];
                    if (i == num - 1)
                    {
                        if (startTime >= 0)
                        {
                            // Last point: it either extends the open bar, or closes that bar and
                            // adds its own one-frame bar. For example, scaled times 0,1,2,5 with a
                            // one-unit frame give bars (0, length 3) and (5, length 1), both
                            // shifted by TlRecIn.
                            if (Math.Abs(item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration - endTime - PreviewModel.M_Player.FrameLength) < PreviewModel.M_Player.FrameLength / 10)
                            {
                                _pathItems.Add(new TimelinePanelItem(startTime + TlRecIn, item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration - startTime + PreviewModel.M_Player.FrameLength));
                            }
                            else
                            {
                                _pathItems.Add(new TimelinePanelItem(startTime + TlRecIn, endTime - startTime + PreviewModel.M_Player.FrameLength));
                                _pathItems.Add(new TimelinePanelItem(item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration + TlRecIn, PreviewModel.M_Player.FrameLength));
                            }
                        }
                        else
                        {
                            // A list with a single point has no open bar, so it yields one bar one
                            // frame long.
                            _pathItems.Add(new TimelinePanelItem(item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration + TlRecIn, PreviewModel.M_Player.FrameLength));
                        }
                    }
                    else
                    {
                        if (startTime < 0)
                        {
                            // The first point opens a bar. Each bar's length is end minus start
                            // plus one frame, so the last tracked frame is covered.
                            startTime = item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration;
                            endTime = item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration;
                        }
                        else
                        {
                            if (Math.Abs(item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration - endTime - PreviewModel.M_Player.FrameLength) < PreviewModel.M_Player.FrameLength / 10)
                            {
                                endTime = item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration;
                            }
                            else
                            {
                                // A gap closes the current bar and starts a new one at this point.
                                _pathItems.Add(new TimelinePanelItem(startTime + TlRecIn, endTime - startTime + PreviewModel.M_Player.FrameLength));
                                startTime = item.Item1 / (TlRecOut - TlRecIn) * PreviewModel.Duration;
                                endTime = startTime;
                            }
                        }
                    }
                }
            }
            OnPropertyChanged("PathItems");
        }

        /// <summary>
        /// Removes the tracked entries that fall within a timeline span and writes the rest back as
        /// a new path keyframe. start and duration are in timeline time. They are made
        /// clip-relative by subtracting TlRecIn and then scaled to fractions of the preview
        /// duration, to match the entries' times.
        /// </summary>
        public void DeleteMotionPath(double start, double duration)
        {
            if (CurProperty == null)
            {
                return;
            }
            CurProperty.Duration = PreviewModel.Duration;
            TypedParameterValue<byte[]> motionValue = CurProperty.GetParameter(Motion3DPathsParam).InterpolatedValue(PreviewModel.Position) as TypedParameterValue<byte[]>;
            if (motionValue == null)
            {
                return;
            }

            List<Tuple<List<Point>, MTime>> mp= ParseMotionTrackInfo(motionValue.Value);

            if (mp == null || mp.Count == 0)
            {
                return;
            }

            start = start - TlRecIn;
            
            // One frame as a fraction of the duration. An entry is removed when its time t
            // satisfies start-frame < t < end. For example, with Duration 100, frame 1, TlRecIn
            // 10, start 30 and duration 5, entries with t between 0.19 and 0.25 are removed.
            double tmp = PreviewModel.M_Player.FrameLength / PreviewModel.Duration;
            double endtime= start + duration;
            start /= PreviewModel.Duration;
            endtime /= PreviewModel.Duration;

            int i = 0;
            while (i < mp.Count)
            {
                if ((start - mp[i].Item2 < tmp) && endtime - mp[i].Item2 > 0)
                {
                    // The index is advanced only when nothing is removed, because RemoveAt shifts
                    // the next entry into slot i.
                    mp.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            OperatorInterpolationAction operatorAction = new OperatorInterpolationAction();
            operatorAction.type = OperatorInterpolationActionType.Add;
            // The remaining entries become a Hold keyframe at the current clip-relative position,
            // so the path does not blend into neighbouring keys.
            operatorAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, BuildMotionTrackInfo(mp)), GetPosInClipRel(PreviewModel.Position)), null, InterpolationTypes.Hold, TimeInterpolation.Linear);

            UpdateMotion3DObjectPath(mp, operatorAction);
        }
        /// <summary>
        /// Same renaming as RefreshObjName, but it takes the ID and the name from the effect
        /// itself.
        /// </summary>
        private void RefreshEffectName(IEffect effect, FxStackEffectsCollection collection)
        {
            foreach (FxStackEffectItem item in collection)
            {
                if (item.ObjectID == effect.ObjectId)
                {
                    item.EffectName = effect.Name;
                }
            }
        }
        public bool IsNeedAnalyze
        {
            get { return _isNeedAnalyze; }
            set
            {
                if (_isNeedAnalyze != value)
                {
                    _isNeedAnalyze = value;
                    OnPropertyChanged("IsNeedAnalyze");
                }
            }
        }

        /// <summary>
        /// Notifies even when the value is unchanged. Every layer selection change sets it back to
        /// false.
        /// </summary>
        public bool IsAddLayer
        {
            get { return _isAddLayer; }
            set
            {
                if (_isAddLayer != value)
                {
                    _isAddLayer = value;
                }
                OnPropertyChanged("IsAddLayer");
            }
        }

        public bool IsLayerVisible
        {
            get { return _isLayerVisible; }
            set
            {
                if (_isLayerVisible != value)
                {
                    _isLayerVisible = value;
                    OnPropertyChanged("IsLayerVisible");
                }
            }
        }

        /// <summary>
        /// Finds the effect's identity (GetEffectIdentify called with false) and renames every
        /// input with that ID. If no identity is found, nothing changes.
        /// </summary>
        private void RefreshInputName(IEffect iE)
        {
            string id = string.Empty;
            if(!GetEffectIdentify(iE,ref id, false))
            {
                return;
            }
            foreach (InputValueproperty i in _inputPropList)
            {
                if (i.ID == id)
                {
                    i.DisplayName = iE.Name;
                }
            }
        }
        public List<InputDesc> InputList
        {
            get { return _inputList; }
        }

        /// <summary>
        /// Rebuilds the layer list from scratch. Only effects whose Effect property is a motion
        /// layer become layers; slave effects are left to RefreshInputList. If the clip has no
        /// motion effect collection, the method returns with the layers emptied and no selection
        /// refresh.
        /// </summary>
        public void InitLayers()
        {
            while (Fx3DObjects.Count != 0)
            {
                Fx3DObjects.RemoveAt(0);
            }
            Fx3DObjects.SubFxObjects.Clear();
           
            IEffectCollection col = _parentTrack.GetClipMotionEffects(_clipIndex);

            if (col == null)
                return;

            foreach (IEffect effect in col)
            {
                if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DLayerID)
                {
                    OnAddObject(effect, Fx3DObjects, M_Motion3DObjectEffectEditor);
                }
            }
            // After a reload the first layer is always selected. The stored index is reset first
            // so the setter always sees a change and refreshes.
            _select3DIndex = -1;
            Select3DIndex = 0;

            // Also raised when the collection object is unchanged, so views bound to Fx3DObjects
            // re-read its content.
            OnPropertyChanged("Fx3DObjects");            
        }

        private void RefreshInputList()
        {
            // The lists are replaced rather than cleared, so bindings still holding the old lists
            // will not see these changes until the change notifications below.
            Fx3DObjects.SubFxObjects.Clear();
            // The two lists are rebuilt in step: each matching slave adds one property to
            // _inputPropList and its InputDesc to _inputList.
            _inputList = new List<InputDesc>();
            _inputPropList = new List<InputValueproperty>();
            IEffectCollection col = _parentTrack.GetClipMotionEffects(_clipIndex);

            // The layer shows by default and is hidden once any slave input exists for the current
            // layer.
            IsLayerVisible = true;

            string indentify = string.Empty;
            // With no effects, no current layer or no identity for it, the fresh empty lists are
            // still announced, so the view drops the inputs of the previous layer.
            if (col == null || CurEffect == null || !GetEffectIdentify(CurEffect, ref indentify))
            {
                OnPropertyChanged("InputList");
                OnPropertyChanged("InputPropList");
                return;
            }

            foreach (IEffect effect in col)
            {
                string id = string.Empty;
                // Layer effects add no input; only slave effects whose identity matches the
                // current layer's identity go on.
                if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DLayerID)
                {

                }
                else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DObjectSlaveID)//Slave
                {
                    if (!GetEffectIdentify(effect, ref id))
                    {
                        continue;
                    }

                    if (id != indentify)
                    {
                        continue;
                    }

                    // id held the slave's identity for the match above. It is now replaced by the
                    // file name parameter, which becomes the input's ID and the key used by
                    // FindDependTrackClip.
                    id = (effect.GetProperty(SourceCategories.Effect).GetParameter(FileNameParam).InterpolatedValue(0) as TypedParameterValue<string>).Value;
                    Fx3DObjects.OnAddObject(effect, _previewModel.Duration, this.VideoFormat.FrameLength, this._parentSequence, this._parentTrack, (_document.GetObject(_sourceID) as IQueryInterface).As<IBaseClip>(), this.CommandSequence);
                    DropZoneControlMedia allowedMedia = DropZoneControlMedia.Video | DropZoneControlMedia.Still;
                    InputValueproperty iVP = new InputValueproperty(id, "", "", null, true, true, false, "DropZone", this.InputsChanged, effect.Name, false);
                    iVP.AllowedMedia = allowedMedia;
                    iVP.ObjectId = effect.ObjectId;
                    iVP.FollowObjectHintVisibility = Visibility.Visible;
                    uint srcTrack = 0, srcClip = 0;
                    _inputPropList.Add(iVP);
                    // If a source track and clip are found, the input points at that clip and its
                    // track and carries the clip's filters. Otherwise it gets an empty
                    // description, which the drop zone shows as unset.
                    if (FindDependTrackClip(id, ref srcTrack, ref srcClip))
                    {
                        ITrack iT = _parentSequence.GetTrack(srcTrack);
                        iVP.Value = new InputDesc(0, new Braveren.RenroTia.Api.ObjectsInDocument(this.Document, new ID[] { iT.GetClip(srcClip).ObjectId, iT.ObjectId }), 0, false, GetInputFilterList(srcTrack, srcClip));
                    }
                    else
                    {
                        iVP.Value = new InputDesc(0, null, 0, false, null);
                    }
                    _inputList.Add(iVP.Value);
                    IsLayerVisible = false;
                }
                else
                {
                    continue;
                }
            }

            OnPropertyChanged("InputList");
            OnPropertyChanged("InputPropList");
        }

        public List<InputValueproperty> InputPropList
        {
            get { return _inputPropList; }
        }

        /// <summary>
        /// Adds an empty drop-zone input for a new 2D layer unless one with the same ID already
        /// exists. The property and its InputDesc are appended together to keep both lists in step.
        /// </summary>
        private void Add2DLayerInput(string identifyId, IEffect iE)
        {
            foreach (InputValueproperty item in _inputPropList)
            {
                if (item.ID == identifyId)
                {
                    return;
                }
            }
            InputValueproperty iVP = new InputValueproperty(identifyId, "", "", null, true, true, false, "DropZone", this.InputsChanged, iE.Name, false);
            iVP.ObjectId = iE.ObjectId;
            iVP.AllowedMedia = DropZoneControlMedia.Still | DropZoneControlMedia.Video;
            iVP.FollowObjectHintVisibility = Visibility.Visible;
            _inputPropList.Add(iVP);
            iVP.Value = new InputDesc(0, null, 0, false, null);
            _inputList.Add(iVP.Value);
            OnPropertyChanged("InputPropList");
        }

        /// <summary>
        /// Links the input whose ID equals the GUID of the track's first motion track to clip 0 of
        /// that track. Only the first match is updated. The follow-object hint is hidden and the
        /// track's ID is recorded on the input.
        /// </summary>
        private void UpdateMotion3DObjectInput(ITrack iTrack)
        {            
            string name = iTrack.GetMotionTrack(0).GUID.ToString();
            for (int i = 0; i < _inputList.Count; i++)
            {
                if (_inputPropList[i] != null && (_inputPropList[i]).ID == name)
                {
                    IBaseClip ic = iTrack.GetClip(0);
                    ID[] ids = new ID[] { ic.ObjectId, iTrack.ObjectId };

                    // When a motion path exists and a slave effect depends on this identity, the
                    // path is cut down to its first point.
                    if (MotionPath != null)
                    {
                        IEffect ie = FindDependClipEffect(name, Motion3DObjectSlaveID.Operator);
                        if (ie != null)
                        {
                            List<Point> points = new List<Point>();
                            points.Add(this.MotionPath[0]);
                            this.MotionPath = points;
                        }
                    }
                    _inputPropList[i].Value = new InputDesc(0, new Braveren.RenroTia.Api.ObjectsInDocument(this.Document, ids), 0, false, GetInputFilterList(_parentSequence.GetTrackIndex(iTrack), 0));
                    _inputPropList[i].FollowObjectHintVisibility = Visibility.Collapsed;
                    _inputPropList[i].TrackObjectId = iTrack.ObjectId;
                    OnPropertyChanged("InputPropList");
                    break;
                }
            }
        }

        /// <summary>
        /// Re-points the first input with this ID whose source track and clip can be found. Inputs
        /// whose source cannot be found are left unchanged, and the scan moves on.
        /// </summary>
        private void UpdateInputProp(string identify)
        {
            for (int i = 0; i < _inputList.Count; i++)
            {
                if (_inputPropList[i] != null && _inputPropList[i].ID == identify)
                {
                    uint srcTrack = 0, srcClip = 0;
                    if (FindDependTrackClip(identify, ref srcTrack, ref srcClip))
                    {
                        ITrack iT = _parentSequence.GetTrack(srcTrack);
                        ID[] ids = new ID[] { iT.GetClip(srcClip).ObjectId, iT.ObjectId };
                        _inputPropList[i].Value = new InputDesc(0, new Braveren.RenroTia.Api.ObjectsInDocument(this.Document, ids), 0, false, GetInputFilterList(srcTrack, srcClip));
                        OnPropertyChanged("InputPropList");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects one operator property per effect on the source clip, using the Effect category
        /// and falling back to the Transition category; effects with neither are skipped.
        /// </summary>
        private ObservableCollection<IOperatorProperty> GetInputFilterList(uint trackIndex, uint clipIndex)
        {
            ObservableCollection<IOperatorProperty> filtersList = new ObservableCollection<IOperatorProperty>();
            filtersList.CollectionChanged += InputFilterListChanged;

            ITrack srcTrack = (_parentSequence.GetTrack(trackIndex));
            IEffectCollection ef = (srcTrack.GetClipEffects(clipIndex));

            if (ef == null)
            {
                return filtersList;
            }
            // The change handler is detached while the list is filled, so building it does not
            // write filters back for each Add. It is reattached before the list is returned.
            filtersList.CollectionChanged -= InputFilterListChanged;
            foreach (IEffect e in ef)
            {
                if (e != null)
                {
                    IOperatorProperty a = e.GetProperty(SourceCategories.Effect);
                    if (a == null)
                    {
                        a = e.GetProperty(SourceCategories.Transition);
                    }
                    if (a != null)
                    {
                        filtersList.Add(a);
                    }
                }
            }
            filtersList.CollectionChanged += InputFilterListChanged;
            return filtersList;
        }

        /// <summary>
        /// Finds the input whose Operators list raised the change, compared by reference. Unless
        /// that input is in the middle of its own change, its operators are written back through
        /// SetInputFilters.
        /// </summary>
        private void InputFilterListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InputValueproperty i = null;
            for (int count = 0; count < _inputList.Count && i == null; count++)
            {
                if (_inputPropList[count] != null && _inputPropList[count].Operators != null && sender == _inputPropList[count].Operators)
                {
                    i = _inputPropList[count];
                }
            }

            if (i != null && i.Changing == false)
            {
                SetInputFilters(i.ID, i.Value.Operators);
            }
        }
    }    
}
