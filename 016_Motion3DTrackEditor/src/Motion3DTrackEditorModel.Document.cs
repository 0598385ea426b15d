/*
 * Links the editor model to an open document and keeps its lists, selection and preview in step
 * with that document. SetDocument detaches any earlier document, subscribes to change events, sets
 * the source ID (which names the editor), points the preview at the parent sequence or the whole
 * document, stores the version used by Dirty, and fits the timeline and player to the clip's
 * record range. Change events are moved onto the UI dispatcher and then handled per changed object
 * as add, modify or delete. Undo/redo events go to a separate handler with its own rules.
 * Parameter edits become keyframe actions sent as one interpolation command through the command
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;

using Braveren.TaltaNia;

using System.Windows.Threading;
using System.Windows.Controls;


using MediaEditor;
using SourceCategories = Braveren.TaltaNia.SourceCategories;


namespace Motion3DTrackEditor
{
    internal partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel, IPublicInterface
    {
        /// <summary>
        /// Skipped while the preview plays. For each input tied to a track object, Position becomes
        /// the preview position minus the start of that track's first clip (clip 0, GetClipTime(0,
        /// 0)). For example, preview at 10 and first clip at 4 gives 6. Inputs with no track ID, an
        /// unresolved object, a non-track object or an empty track keep their old Position.
        /// </summary>
        private void RefreshInputListPosition()
        {
            if (!PreviewModel.IsPlaying)
            {
                foreach (InputValueproperty inputvalueProperty in _inputPropList)
                {
                    if (inputvalueProperty.TrackObjectId != null)
                    {
                        IObjectSnapshot obj = Document.GetObject(inputvalueProperty.TrackObjectId);
                        // GetObject can return null for an ID that no longer resolves, so As is
                        // only called on a non-null snapshot.
                        ITrack track = (obj == null) ? null : obj.As<ITrack>();
                        if (track != null &&
                               track.GetClipCount() != 0)
                        {
                            inputvalueProperty.Position = PreviewModel.Position - track.GetClipTime(0, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visible range of the timeline. In time.
        /// </summary>
        public double VisibleTimespan
        {
            get { return _VisibleTimespan; }
            set
            {
                // Notifies only on a real change, so assigning the same span again raises no
                // VisibleTimespan event for bound views.
                if (_VisibleTimespan != value)
                {
                    _VisibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        /// <summary>
        /// Start of the visible timeline range. UpdatePreviewRange sets it to the clip's record in
        /// point, and it notifies only when the value changes.
        /// </summary>
        public double VisibleStartTime
        {
            get { return _VisibleStartTime; }
            set
            {
                if (_VisibleStartTime != value)
                {
                    _VisibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        /// <summary>
        /// Update the preview's start/end to  the clip's in/out relative to the effect's parent track.
        /// </summary>
        private void UpdatePreviewRange()
        {
            // Every one of these objects is used below, so if any is missing the range, marks and
            // playhead are all left as they were.
            if ((this._parentTrack == null) || (this._parentSequence == null) ||
                 (this._previewModel == null) || (this._previewModel.M_Player == null))
            {
                return;
            }

            MTime inPoint;
            MTime outPoint;
            MTime duration;
            // The clip is found by the source ID on the parent track, and its record in and
            // duration give the range. For example, in 100 and duration 50 give out 150, timeline
            // start 100 and span 50.
            uint clipIndex = this._parentTrack.GetClipIndex(this._sourceID);
            inPoint = this._parentTrack.GetRecIn(clipIndex);
            duration = this._parentTrack.GetDuration(clipIndex);
            outPoint = inPoint + duration;

            //for timeline
            VisibleStartTime = inPoint;
            VisibleTimespan = duration;

            //for player
            this._previewModel.M_Player.StartPos = inPoint;
            this._previewModel.M_Player.EndPos = outPoint;
            this._previewModel.M_Player.Player.Start = inPoint;
            this._previewModel.M_Player.Player.End = outPoint;
            this._previewModel.M_Transport.MarkIn = inPoint;
            this._previewModel.M_Transport.MarkOut = outPoint;

            // The playhead moves to the in point only when no initial view time was assigned.
            // Otherwise the current position is kept.
            if (InitialViewTime.IsUnassigned)
            {
                this._previewModel.M_Player.Position = inPoint;
                this._previewModel.M_Transport.Position = inPoint;
            }
        }

        /// <summary>
        /// Video Raster format to be used for all conversions
        /// </summary>
        public VideoFormat VideoFormat { get; set; }

        /// <summary>
        /// The ID that this effect was loaded on.  This identifies the
        /// actual effect instance and thus its current properties (e.g. the
        /// lift level).
        /// </summary>
        private ID SourceID
        {
            get
            {
                return _sourceID;
            }
            // Does nothing when the same ID is set again. A new ID renames the editor only when a
            // document is open and the ID resolves to a base clip, which is why SetDocument
            // assigns _document before setting this.
            set
            {
                if (value != _sourceID)
                {
                    _sourceID = value;

                    if (_document != null)
                    {
                        IObjectSnapshot MotionTrack = _document.GetObject(_sourceID);

                        if (MotionTrack != null && MotionTrack.Is<IBaseClip>())
                        {
                            IBaseClip baseClip = MotionTrack.As<IBaseClip>();
                            SetEditorName(baseClip.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty name gives the default label. A null name is not equal to string.Empty, and
        /// concatenation treats null as empty, so null yields the prefix alone.
        /// </summary>
        private void SetEditorName(string MotionTrackName)
        {
            if (MotionTrackName == string.Empty)
            {
                Name = "Motion3DTrackEditor: " + "New MotionTrack";
            }
            else
            {
                Name = "Motion3DTrackEditor: " + MotionTrackName;
            }
        }

        /// <summary>
        /// Parameter IDs and values are paired by index, so arrays of different length change
        /// nothing. The effect is looked up by identify string and effect GUID, and a null lookup
        /// result is absorbed by ModifyObjectEffect.
        /// </summary>
        private void ModifyDependObjectEffect(string identify, Guid effectId, int[] parameterId, double[] value)
        {
            if (parameterId.Length != value.Length)
                return;

            ModifyObjectEffect(FindDependClipEffect(identify, effectId),  parameterId, value);
        }

        /// <summary>
        /// Each parameter is read at the current preview position. Only parameters whose value
        /// differs get a SetKeyframeTo action at that position, and all the actions go into a
        /// single interpolation command run through CommandSequence.
        /// </summary>
        private void ModifyObjectEffect(IEffect iEffect, int[] parameterId, double[] value)
        {
            if (iEffect == null)
                return;

            List<OperatorInterpolationAction> Actions = new List<OperatorInterpolationAction>();
            IOperatorProperty parent =iEffect.GetProperty(SourceCategories.Effect);
            double OriginalValue;

            for (int index = 0; index < parameterId.Length; index++)
            {
                // 获取当前参数值
                OriginalValue = (parent.GetParameter(parameterId[index]).InterpolatedValue(PreviewModel.Position) as TypedParameterValue<double>).Value;
                // This is an exact comparison. For example, current 0.5 and requested 0.5 add no
                // action, while 0.6 adds a keyframe of 0.6 at the preview position.
                if (OriginalValue != value[index])
                {
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.SetKeyframeTo;
                    action.ParameterID = parameterId[index];
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, value[index]), PreviewModel.Position));
                    Actions.Add(action);
                }
            }

            // When every value already matches, no command is created, so the document is not
            // touched.
            if (Actions.Count > 0)
            {
                var cr = Braveren.AppFramework.PublicInterface.Get<ICommandRegistry>();
                IEffectInterpolationCommand ModifyObjectEffectCommand = cr.CreateCommand<IEffectInterpolationCommand>();
                ModifyObjectEffectCommand.SetActions(Actions.ToArray());
                ModifyObjectEffectCommand.EffectId = iEffect.ObjectId;
                // The effect duration is the record out minus the record in (for example, 250 -
                // 100 = 150), and the key snap tolerance is one frame length of VideoFormat.
                ModifyObjectEffectCommand.EffectDuration = TlRecOut - TlRecIn;
                ModifyObjectEffectCommand.KeySnapTolerance = VideoFormat.FrameLength;
                ModifyObjectEffectCommand.Simulate = false;

                CommandSequence.Execute(ModifyObjectEffectCommand);
            }
        }

        /// <summary>
        /// The in point in the source clip->(source marked in or for subclip)
        /// </summary>
        public MTime TlMarkIn
        {
            get; set;
        }

        /// <summary>
        /// The out point in the source clip->(source marked out or for subclip)
        /// </summary>
        public MTime TlMarkOut
        {
            get; set;
        }

        /// <summary>
        /// Effect rec in point in timeline coords
        /// </summary>
        public MTime TlRecIn
        {
            get; set;
        }

        /// <summary>
        /// Efect rec out point in timeline coords
        /// </summary>
        public MTime TlRecOut
        {
            get; set;
        }

        /// <summary>
        /// Given a position in the timeline coords what is the position in source video coords??
        /// </summary>
        /// <param name="posInTimeline"></param>
        /// <returns>position in source video timeline??</returns>
        private MTime GetPosInClip(MTime posInTimeline)
        {
            // Maps a timeline time into source time by shifting from record in to mark in. For
            // example, TlRecIn 100, TlMarkIn 20 and position 130 give 50.
            MTime posInClip = posInTimeline - TlRecIn + TlMarkIn;
            return posInClip;
        }

        /// <summary>
        /// Given a timeline position what is that position relative to
        /// the effect rec in point.
        /// </summary>
        /// <param name="posInTimeline">time in the parent timeline while scrubbing</param>
        /// <returns></returns>
        private MTime GetPosInClipRel(MTime posInTimeline)
        {
            // The same shift without the mark in offset. For example, TlRecIn 100 and position 130
            // give 30, which is 0 exactly at the record in point.
            MTime posInClipRel = posInTimeline - TlRecIn;
            return posInClipRel;
        }




        /// <summary>
        /// The document that is this effect is a part of.
        /// </summary>
        public IDocument Document
        {
            get
            {
                return _document;
            }
        }
        /// <summary>
        /// The handler is removed before the reference is dropped, so the old document sends no
        /// more events here. uint.MaxValue marks "no baseline version" until SetDocument records a
        /// real one.
        /// </summary>
        private void CloseDocument()
        {
            if (_document != null)
                _document.Changed -= OnDocumentChanged;
            _document = null;

            _initialDocumentVersion = uint.MaxValue;
        }

        /// <summary>
        /// Called by model base with the document that this effect is in.
        /// </summary>
        /// <param name="document"></param>
        public void SetDocument(IDocument document, ID sourceID)
        {
            // Closing first detaches the previous document's handler, so calling SetDocument
            // again, even with the same document, does not subscribe twice.
            CloseDocument();

            _initialDocumentVersion = uint.MaxValue;

            // Valid document?
            if (document == null)
                return;

            _document = document;

            // Force refresh of any cached objects.
            _document.Refresh();

            _document.Changed += OnDocumentChanged;
            // Set after _document is assigned so the SourceID setter can resolve the clip and
            // update the editor name.
            SourceID = sourceID;

            // With a parent sequence, the preview plays that sequence and seeks to 0. Without one,
            // it is given the whole document.
            if (_previewModel != null)
            {
                if (this._parentSequence != null)
                {
                    this._previewModel.SetClip(this._parentSequence);
                    this._previewModel.Seek(0.0);
                }
                else
                {
                    this._previewModel.SetDocument(_document);
                }
            }

            // Save off initial doc version number to determine if the doc has been modified.
            _initialDocumentVersion = _document.DocumentVersion;
            // The range update and UpdateSections run only after the document, source ID and
            // preview are all set up, since the range is read from the parent track and pushed
            // into the preview player.
            UpdatePreviewRange();

            UpdateSections();
        }

        /// <summary>
        /// Events from any document other than the open one, or arriving when no UI dispatcher is
        /// set, are dropped. The rest are queued with BeginInvoke at Send priority, so handling
        /// happens later on the UI thread and not on the raising thread.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            IDocument document = sender as IDocument;
            if (_document != null && _document == document && _uiDispatcher != null)
            {
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new OnDocumentChangedDelegate(OnDocumentChangedUIThread), document, e);
            }
        }

        /// <summary>
        /// Undo/redo changes go to OnUndoRedo and skip everything below. Other changes are pulled
        /// with Refresh and handled one object at a time.
        /// </summary>
        private void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            if (changedArgs.ChangeType == DocumentChangeType.UndoRedo)
            {
                OnUndoRedo(Document, changedArgs);
                return;
            }

            if (_document == null && _document != Document)
                return;
            // Refresh returns the changed objects since the last refresh, and a null list means
            // there is nothing to process.
            IList<ObjectChangedInfo> changedObjects = Document.Refresh();
            if (changedObjects == null)
                return;

            foreach (var item in changedObjects)
            {
                // For a deleted object the snapshot can be null, leaving every typed view null, so
                // the Deleted branch relies only on item.ObjectId.
                IObjectSnapshot obj = Document.GetObject(item.ObjectId);
                IEffect effect = null;
                IEffectCollection effectCollection = null;
                ITransition transition = null;
                ITrack Track = null;


                if (obj != null)
                {
                    effect = obj.As<IEffect>();
                    effectCollection = obj.As<IEffectCollection>();
                    transition = obj.As<ITransition>();
                    Track = obj.As<ITrack>();
                }


                switch (item.ChangeType)
                {
                    case ObjectChangeType.Add:
                        // add from other editor
                        if (effect != null)
                        {
                            // Only effects belonging to the edited clip, as decided by
                            // IsCurrentClipEffect, change the editor's lists.
                            if (IsCurrentClipEffect(effect) == true)
                            {
                                // A layer effect is treated as newly added only when its identify
                                // parameter at time 0 is an empty string.
                                if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DLayerID &&
                                         (effect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DLayerIdentifyID)
                                            .InterpolatedValue((MTime)0.0) as TypedParameterValue<string>).Value.Length == 0)
                                {
                                    //Add 3D motion layer Item
                                    OnAddObject(effect, Fx3DObjects, Motion3DObjectEffectEditor);
                                    // The backing field is set to -2 first, so assigning Count - 1
                                    // (never below -1) is always a change from the stored value.
                                    _select3DIndex = -2;
                                    Select3DIndex = Fx3DObjects.Count - 1;

                                    AddMotionTrackEffectIdentify(effect.ObjectId, Motion3DLayerIdentifyID, true, Guid.NewGuid().ToString());

                                    AddLayerPath(effect);
                                    IsLayerVisible = true;
                                    IsNeedReAnalyze = false;

                                }
                                else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DObjectSlaveID &&
                                          (effect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectIdentifyID)
                                          .InterpolatedValue((MTime)0.0) as TypedParameterValue<string>).Value.Length == 0)
                                {
                                    //Add 2d object Item
                                    Fx3DObjects.OnAddObject(effect, PreviewModel.Duration, VideoFormat.FrameLength, _parentSequence, _parentTrack, (_document.GetObject(_sourceID)).As<IBaseClip>(), CommandSequence);

                                    this.SynchronizePath(effect.ObjectId, false);

                                    Select2DIndex = Fx3DObjects.SubFxObjects.Count - 1;
                                    IsLayerVisible = false;
                                }
                                else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DTrackPointID &&
                                      (Motion3DTrackAnalyze()))
                                {
                                    IsNeedAnalyze = false;
                                }
                            }
                        }
                        else if (Track != null && Track.GetMotionTrack(0) != null)
                        {                            
                            UpdateMotion3DObjectInput(Track);
                        }
                        break;
                    case ObjectChangeType.Modified:
                        // ChildMoved marks an effect reorder. In that case the effect editor
                        // values are not reloaded for slave effects.
                        bool IsfxOrder = false;
                        if (changedArgs.ChangeType == DocumentChangeType.ChildMoved)
                        {
                            IsfxOrder = true;
                        }
                        if (effect != null)
                        {
                            bool IsRefreshDrawingItems = false;
                            if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DLayerID)
                            {
                                IsRefreshDrawingItems = true;
                            }
                            else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DTrackPointID)
                            {
                                this.OnPropertyChanged("IsAddLayer");
                            }
                            else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DObjectSlaveID)
                            {
                                uint index = 0;
                                uint uTimeLineclipIndex = 0;
                                // The slave's identify at time 0 decides the path. With no
                                // dependent track clip, a 2D layer input is added; with one, the
                                // existing input is updated.
                                var sl = (effect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DObjectIdentifyID)
                                        .InterpolatedValue((MTime)0.0) as TypedParameterValue<string>);
                                string Identify = sl.Value;
                                if (!FindDependTrackClip(Identify, ref index, ref uTimeLineclipIndex))
                                {
                                    Add2DLayerInput(Identify, effect);
                                }
                                else
                                {
                                    UpdateInputProp(Identify);
                                }

                                if (!IsfxOrder)
                                {                                 
                                    this.Fx3DObjects.EffectEditor.UpdateValues();
                                }

                                RefreshObjName(Fx3DObjects, effect.ObjectId, effect.Name);
                            }
                            // These refreshes run for every modified effect, whatever its ID.
                            // Drawing items are redrawn only for layer effects.
                            RefreshInputName(effect);
                            RefreshCurEffect();
                            if (IsRefreshDrawingItems)
                            {
                                RefreshDrawingItem();
                            }
                            RefreshObjTimelinePostion(null);
                            OnPropertyChanged("EffectName");
                        }
                        break;
                    case ObjectChangeType.Deleted:
                        {
                            // _bIndexSyn is held false while both object lists shrink and is set
                            // back to true before Select2DIndex is reassigned.
                            _bIndexSyn = false;
                            int originSelect2DIndex = _select2DIndex;
                            bool RiseDelete = false;
                            // A deleted ID can be a 3D layer item or a 2D sub-object, so both
                            // lists are searched, and a miss gives an index outside the list.
                            int index = Fx3DObjects.GetEffectIndex(item.ObjectId);
                            if (index >= 0 && index < Fx3DObjects.Count)
                            {
                                var fxEffectItem = Fx3DObjects[index];
                                // The preview-delete handler is detached before the item leaves
                                // the collection, so the removed item no longer calls back into
                                // this model.
                                fxEffectItem.DeleteEffectPreviewEvent -= OnDeleteEffectPreview;
                                Fx3DObjects.RemoveAt(index);
                                _select3DIndex = -1;
                                // Clamps the previous selection to what remains. For example,
                                // previous 3 with 2 items left gives 1, and an empty list gives
                                // -1.
                                Select3DIndex = Math.Min(_pre_selected3DIndex, Fx3DObjects.Count - 1);

                                // With no layers left, the flags return the editor to the state
                                // where a new layer can be added or the clip re-analysed.
                                if (Fx3DObjects.Count == 0)
                                {
                                    IsNeedReAnalyze = true;
                                    IsAddLayer = true;
                                    IsLayerVisible = false;
                                }

                                ResetCollectionModel(Fx3DObjects, _select3DIndex, M_Motion3DObjectEffectEditor);
                                RefreshCurEffect();
                                RefreshEffectEditor();
                                RefreshDrawingItem();
                                RefreshObjTimelinePostion(null);
                                RefreshInputList();
                                RiseDelete = true;
                            }

                            index = Fx3DObjects.SubFxObjects.GetEffectIndex(item.ObjectId);
                            if (index >= 0 && index < Fx3DObjects.SubFxObjects.Count)
                            {
                                this.Fx3DObjects.OnRemoveObject(index);
                                IsLayerVisible = true;
                                RiseDelete = true;
                            }

                            _bIndexSyn = true;
                            if (RiseDelete)
                            {
                                // Clamps the 2D selection to the input list. For example, original
                                // 4 with 3 inputs left gives 2.
                                Select2DIndex = Math.Min(originSelect2DIndex, _inputPropList.Count - 1);
                                OnPropertyChanged("InputList");
                                OnPropertyChanged("InputPropList");
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            // Any change with object IDs raises Dirty, so bindings re-read it against the stored
            // document version.
            if (changedArgs.ChangedObjectIds.Count > 0)
            {
                OnPropertyChanged("Dirty");
            }
        }

        /// <summary>
        /// Replays the same add/modify/delete cases for undo/redo with different rules. Adds are
        /// not filtered on an empty identify and create no identify or layer path. Modifies refresh
        /// every view and editor. Deletes also clear inputs bound to the removed object.
        /// </summary>
        private void OnUndoRedo(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            if (_document == null && _document != Document)
                return;
            IList<ObjectChangedInfo> changedObjects = Document.Refresh();
            if (changedObjects == null)
                return;

            foreach (var item in changedObjects)
            {
                IObjectSnapshot obj = Document.GetObject(item.ObjectId);
                IEffect effect = null;
                IEffectCollection effectCollection = null;
                ITransition transition = null;
                ITrack Track = null;
                IClip Clip = null;

                if (obj != null)
                {
                    effect = obj.As<IEffect>();
                    effectCollection = obj.As<IEffectCollection>();
                    transition = obj.As<ITransition>();
                    Track = obj.As<ITrack>();
                    Clip = obj.As<IClip>();

                }


                switch (item.ChangeType)
                {
                    case ObjectChangeType.Add:
                        if (effect != null && IsCurrentClipEffect(effect) == true)
                        {
                            if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DLayerID)
                            {
                                //Add 3D motion layer Item
                                OnAddObject(effect, Fx3DObjects, Motion3DObjectEffectEditor);
                                Select3DIndex = Fx3DObjects.Count - 1;

                                IsNeedReAnalyze = false;
                                IsLayerVisible = true;
                            }
                            else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DObjectSlaveID)
                            {
                                //Add 2d object Item
                                RefreshInputList();
                            }

                            else if (effect.GetProperty(SourceCategories.Effect).ID == Motion3DTrackPointID)
                            {
                                IsNeedAnalyze = false;
                                // Restoring track points through undo/redo sets the flags to the
                                // state that allows re-analysis and adding a layer.
                                IsNeedReAnalyze = true; 
                                IsAnalyzeInOutMode = false;
                                IsAddLayer = true;

                                RefreshCurEffect();
                                RefreshSelector();
                                RefreshDrawingItem();
                                RefreshObjTimelinePostion(null);
                            }
                        }

                        // add motiontrack for adding layer in the middle of the track after undo/redo.
                        if (Track != null && Track.GetMotionTrack(0) != null)
                        {
                            var motionTEffect = FindDependMotionTrackEffect(Track.GetMotionTrack(0).GUID.ToString(), Motion3DLayerID.Operator);
                            if (motionTEffect != null)
                            {
                                UpdateMotion3DObjectInput(Track);
                            }                            
                        }
                        break;
                    case ObjectChangeType.Modified:
                        if (effect != null)
                        {
                            // Unlike the normal path, any modified effect refreshes every view and
                            // both effect editors, without checking its ID.
                            RefreshInputName(effect);
                            RefreshCurEffect();
                            RefreshSelector();
                            RefreshDrawingItem();
                            RefreshObjTimelinePostion(null);
                            RefreshEffectName(effect, Fx3DObjects);
                            Motion3DObjectEffectEditor.UpdateValues();
                            Fx3DObjects.EffectEditor.UpdateValues();
                            OnPropertyChanged("EffectName");
                        }
                        break;
                    case ObjectChangeType.Deleted:
                        {
                            // Inputs bound to the deleted object are reset to an empty InputDesc
                            // with no allowed media and a visible hint. _inputList is updated at
                            // the same index, so both lists must stay the same length and order.
                            for (int i = 0; i < _inputPropList.Count; i++)
                            {
                                InputValueproperty input = _inputPropList[i];
                                if (input.TrackObjectId == item.ObjectId)
                                {
                                    _inputPropList[i].AllowedMedia = DropZoneControlMedia.None;
                                    _inputPropList[i].FollowObjectHintVisibility = Visibility.Visible;
                                    _inputPropList[i].Value = new InputDesc(0, null, 0.0, false, null);
                                    _inputList[i] = _inputPropList[i].Value;

                                    OnPropertyChanged("InputList");
                                    OnPropertyChanged("InputPropList");
                                }
                            }

                            bool RiseDelete = false;
                            _bIndexSyn = false;
                            int originSelect2DIndex = _select2DIndex;
                            int index = Fx3DObjects.GetEffectIndex(item.ObjectId);
                            if (index >= 0 && index < Fx3DObjects.Count)
                            {
                                var fxEffectItem = Fx3DObjects[index];
                                fxEffectItem.DeleteEffectPreviewEvent -= OnDeleteEffectPreview;
                                Fx3DObjects.RemoveAt(index);
                                _select3DIndex = -1;
                                Select3DIndex = Math.Min(_pre_selected3DIndex, Fx3DObjects.Count - 1);
                                RiseDelete = true;
                            }

                            index = Fx3DObjects.SubFxObjects.GetEffectIndex(item.ObjectId);
                            if (index >= 0 && index < Fx3DObjects.SubFxObjects.Count)
                            {

                                // OnDeleteEffect receives the sub-object's ID while it is still in
                                // the list, before OnRemoveObject removes it by index.
                                OnDeleteEffect(Fx3DObjects.SubFxObjects[index].ObjectID);
                                Fx3DObjects.OnRemoveObject(index);
                                IsLayerVisible = true;
                                RiseDelete = true;
                            }

                            _bIndexSyn = true;
                            if (RiseDelete)
                            {
                                Select2DIndex = Math.Min(originSelect2DIndex, _inputPropList.Count - 1);
                                OnPropertyChanged("InputList");
                                OnPropertyChanged("InputPropList");
                            }

                            RefreshCurEffect();
                            RefreshSelector();
                            RefreshDrawingItem();
                            RefreshObjTimelinePostion(null);
                            // With no layers left, the flags depend on the stored 3D points. No
                            // points means a fresh in/out analysis is needed, while existing
                            // points only need re-analysis.
                            if (Fx3DObjects.Count == 0)
                            {
                                if (GetCurMotion3DPoints() == null || GetCurMotion3DPoints().Count == 0)
                                {
                                    IsNeedAnalyze = true;
                                    IsNeedReAnalyze = false;
                                    IsAnalyzeInOutMode = true;
                                }
                                else
                                {
                                    IsNeedReAnalyze = true;
                                }
                                IsAddLayer = true;
                                IsLayerVisible = false;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            if (changedArgs.ChangedObjectIds.Count > 0)
            {
                OnPropertyChanged("Dirty");
            }
        }

        /// <summary>
        /// Matches by ObjectId against the motion effects of clip _clipIndex on the parent track,
        /// and returns false when that clip has no effect collection.
        /// </summary>
        private bool IsCurrentClipEffect(IEffect iEffect)
        {
            var effectCollection = _parentTrack.GetClipMotionEffects(_clipIndex);
            if (effectCollection == null)
                return false;

            foreach (IEffect e in effectCollection)
            {
                if (e.ObjectId == iEffect.ObjectId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Queries the model if the document contains unsaved changes.
        /// </summary>
        public override bool Dirty
        {
            get
            {
                // False with no document. Otherwise the document is compared with the version
                // saved in SetDocument, so changes made before loading do not count.
                return (_document != null) && _document.IsChangedFromVersion(_initialDocumentVersion);
            }
        }

        public String MediaFilename
        {
            // Empty without a document or a source. The Video category is preferred over
            // Video_Secondary, and the result is the upper-cased file name without its folder, so
            // a target "clip.mov" gives "CLIP.MOV".
            get
            {
                if (Document == null)
                    return string.Empty;

                string mediaFilename = string.Empty;

                ISource source = Document.GetObject(_sourceID).As<ISource>();

                if (source != null)
                {
                    ICategories ISourceCategories = source.As<ICategories>();
                    IMediaObject MediaObj = null;
                    if (ISourceCategories != null)
                    {
                        IMediaExtern mediaExtern = source.As<IMediaExtern>();
                        if (mediaExtern != null)
                        {
                            if ((ISourceCategories.Categories & SourceCategories.Video) > 0)
                            {
                                MediaObj = mediaExtern.GetMediaObject(SourceCategories.Video);
                            }
                            else if ((ISourceCategories.Categories & SourceCategories.Video_Secondary) > 0)
                            {
                                MediaObj = mediaExtern.GetMediaObject(SourceCategories.Video_Secondary);
                            }

                            if (MediaObj != null)
                            {
                                mediaFilename = Path.GetFileName(MediaObj.TargetPath).ToUpper();
                            }
                        }
                    }
                }

                return mediaFilename;
            }
        }

        /// <summary>
        /// Exposes the same editor instance whose values OnUndoRedo reloads after an effect is
        /// modified.
        /// </summary>
        public IEffectModel Motion3DObjectEffectEditor
        {
            get { return M_Motion3DObjectEffectEditor; }
        }
    }
}
