/*
 * Handles layer and object editing for the 3D motion track editor. Changes to input properties
 * either rebind a followed clip through SetInput or rename the matching effect. Edits are built as
 * command-registry commands and run through CommandSequence against _parentSequence or an effect.
 * Bindable properties raise change notifications for the view, and time values move between UI
 * time and formatter time using the preview start position. RefreshDrawingItem and On3DLayerChange
 * read the binary path parameter of CurProperty at the preview position; On3DLayerChange then
 * writes the edited data back as a keyframe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.AppFramework.WPF;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Shapes;
using Braveren.AppFramework;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using ToolType = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.ShapeToolType;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using AssetDb = Braveren.TaltaNia.AssetDb;



namespace Motion3DTrackEditor
{
    internal partial class Motion3DTrackEditorModel : EditorModel, IMotion3DTrackEditorModel
    {

        /// <summary>
        /// Reacts only to InputValueproperty senders that have a non-null Value and an InputIndex
        /// no greater than _inputList.Count. "ObjectInDocument" triggers a rebind and "DisplayName"
        /// triggers a rename; other property names are ignored.
        /// </summary>
        private void InputsChanged(ValuePropertyBase sender, String propertyName)
        {
            if (_inputList == null)
                return;
            if (sender is InputValueproperty)
            {
                InputValueproperty inputValueProperty = sender as InputValueproperty;
                if (inputValueProperty.Value == null)
                {
                    return;
                }
                // 输入不合法
                if (inputValueProperty.Value.InputIndex > _inputList.Count)
                {
                    return;
                }
                if (propertyName == "ObjectInDocument")
                {
                    // Rebinding happens only when the referenced object exists and belongs to a
                    // document other than _document.
                    if (inputValueProperty.Value.ObjectInDocument != null && inputValueProperty.Value.ObjectInDocument.Document != _document)
                        SetInput(inputValueProperty.ObjectId, inputValueProperty.ID, inputValueProperty.DBRecord);
                }
                else if (propertyName == "DisplayName")
                {

                    IEffectCollection clipEffects = _parentTrack.GetClipMotionEffects(_clipIndex);
                    if (clipEffects == null)
                    {
                        return;
                    }
                    string identify = string.Empty;
                    // The loop does not stop at the first hit, so every effect whose identify
                    // equals the property ID and whose name differs gets renamed.
                    foreach (IEffect effect in clipEffects)
                    {
                        // GetEffectIdentify fills identify through ref, and identify is compared
                        // only when the call returns true, so a stale value from an earlier effect
                        // is never used.
                        if (GetEffectIdentify(effect, ref identify, false))
                        {
                            if (identify == inputValueProperty.ID)
                            {
                                IObjectSnapshot obj = effect;
                                if (obj.Name != inputValueProperty.DisplayName)
                                {
                                    OnEffectNameChanged(obj.ObjectId, inputValueProperty.DisplayName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null record makes this a no-op. With no dependent track and clip for identify, a new
        /// object clip is added; otherwise the clip at the found indices is replaced.
        /// </summary>
        private void SetInput(ID effectId, string identify, AssetDb.DbRecord dbRecord)
        {
            if (dbRecord == null)
                return;

            uint trackIndex = 0;
            uint clipIndex = 0;
            if (!FindDependTrackClip(identify, ref trackIndex, ref clipIndex))
            {
                AddMotion3DObjectClip(effectId, dbRecord);
                return;
            }
            ReplaceFollowObjectClip(effectId, dbRecord, trackIndex, clipIndex);
        }

        private void SetInputFilters(string identify, IList<IOperatorProperty> filterProperties)
        {
            // An empty identify skips the edit entirely, as does a failed lookup of the dependent
            // clip.
            if (identify.Length > 0)
            {
                uint follow_main_track_index = 0;
                uint follow_main_clip_index = 0;
                //从属图层
                if (FindDependTrackClip(identify, ref follow_main_track_index, ref follow_main_clip_index))
                {
                    // One overwrite-mode track effect command applies filterProperties to exactly
                    // the single dependent track and clip that was found.
                    ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                    var editCmd = cmdRegistry.CreateCommand<ISetTrackEffectCommand>();
                    editCmd.SetSequence(_parentSequence.ObjectId);
                    editCmd.SetEditMode(Braveren.TaltaNia.SequenceEditMode.OVERWRITE);
                    editCmd.AddTrackIndex(follow_main_track_index);
                    editCmd.AddClipIndex(follow_main_clip_index);
                    editCmd.FilterProperties = filterProperties;
                    editCmd.Simulate = false;
                    CommandSequence.Execute(editCmd);
                }
            }
        }


        /// <summary>
        /// UIToFormatterTime and FormatterToUITime are inverses. With StartPos 10, UI time 25
        /// becomes formatter time 15, and 15 maps back to 25.
        /// </summary>
        private MTime UIToFormatterTime(MTime uitime)
        {
            return uitime - _previewModel.StartPos;
        }

        private MTime FormatterToUITime(MTime formattertime)
        {
            return formattertime + _previewModel.StartPos;
        }

        //更新元素视频长度
        private void UpdateSections()
        {
            // Only a clip source resets the section points, to [0, ClipDuration]. For other
            // objects the previous points stay, but notifications are still raised below.
            IObjectSnapshot theObj = _document.GetObject(_sourceID);
            if (theObj.Is<IBaseClip>())
            {
                var srcClip = theObj.As<IBaseClip>();
                sectionPoints.Clear();
                sectionPoints.Add((MTime)0.0);
                sectionPoints.Add(srcClip.ClipDuration);
            }
            UpdateSectionProperties();
        }

        //更新 clip 开始时间
        private void UpdateSectionProperties()
        {
            // While the preview duration is zero or negative, no change notifications are sent for
            // the clip timing properties.
            if (_PreviewDuration <= 0)
                return;

            OnPropertyChanged("ClipStartTime");
            OnPropertyChanged("ClipDuration");
        }

        /// <summary>
        /// Both getters need at least two section points. For sectionPoints [0, 8] and StartPos 10,
        /// ClipStartTime is 10 and ClipDuration is 8.
        /// </summary>
        public double ClipStartTime { get { return (double)(FormatterToUITime(sectionPoints[0])); } }
        public double ClipDuration { get { return (double)(sectionPoints[1] - sectionPoints[0]); } }

        // 轨道显示条数据
        public List<TimelinePanelItem> PathItems { get { return _pathItems; } }

        /// <summary>
        /// Ignores ids that do not resolve to an effect. An effect tied to a dependent track
        /// renames the track and the object in one sequence command; any other effect renames only
        /// the object.
        /// </summary>
        public void OnEffectNameChanged(ID objId, string newName)
        {
            IObjectSnapshot obj = _document.GetObject(objId);
            if (obj == null || obj.As<IEffect>() == null)
                return;
            IEffect effect = obj.As<IEffect>();

            uint track_index = 0;
            uint clip_index = 0;

            if (FindDependTrackClip(effect, ref track_index, ref clip_index))
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();

                var setNameCmd = cmdRegistry.CreateCommand<ISequenceModifyTrackCommand>();
                setNameCmd.TrackIndex = track_index;
                setNameCmd.TrackName = newName;
                setNameCmd.SetSequence(_parentSequence.ObjectId);
                setNameCmd.SetEditMode(SequenceEditMode.Overwrite);
                setNameCmd.RenameObject = true;
                setNameCmd.RenameObjectID = objId;

                // If the context lock with timeout 0 cannot be taken, the rename is dropped
                // without retry or error.
                if (CommandSequence.TryLockContext(setNameCmd, 0))
                {
                    CommandSequence.Execute(setNameCmd);
                }
            }
            else
            {
                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                var setNameCmd = cmdRegistry.CreateCommand<IObjectSetNameCommand>();
                setNameCmd.SetObject(objId);
                setNameCmd.ObjectName = newName;
                if (CommandSequence.TryLockContext(setNameCmd, 0))
                {
                    CommandSequence.Execute(setNameCmd);
                }
            }
        }

        // 获取用户界面序号: 0-3D运镜图层  n-3D运镜对象
        private int InspectorIndexToSubIndex(int nInspectorIndex)
        {
            return nInspectorIndex;
        }

        // 获取轨道子序号
        private int SubIndexToInspectorIndex(int nMaskIndex)
        {
            return nMaskIndex;
        }

        /// <summary>
        /// MotionSelector, MotionBtnVis, MotionPath and PolygonPoint3D raise a notification only
        /// when the new value differs. For the list and array properties this is a reference
        /// comparison, so in-place edits of the current instance are not announced.
        /// </summary>
        public ToolType MotionSelector
        {
            get { return _motionSelector; }
            set
            {
                if (_motionSelector != value)
                {
                    _motionSelector = value;
                    OnPropertyChanged("MotionSelector");
                }
            }
        }

        public ToolType MotionBtnVis
        {
            get { return _motionBtnVis; }
            set
            {
                if (_motionBtnVis != value)
                {
                    _motionBtnVis = value;
                    OnPropertyChanged("MotionBtnVis");
                }
            }
        }

        public List<Point> MotionPath
        {
            get { return _motionPath; }
            set
            {
                if (_motionPath != value)
                {
                    _motionPath = value;
                    OnPropertyChanged("MotionPath");
                }
            }
        }

        /// <summary>
        /// Unlike the neighbouring setters, this one notifies on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool MotionEditEnable
        {
            get { return _motionEditEnable; }
            set
            {
                _motionEditEnable = value;
                OnPropertyChanged("MotionEditEnable");
            }
        }

        /// <summary>
        /// Recomputed from the feature flag on each read. Nothing here raises a change notification
        /// for it.
        /// </summary>
        public Visibility MaskVisibility
        {
            get
            {
                IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

                if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.EDIT_UI_MASK))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public float[] PolygonPoint3D
        {
            get { return _polygonPoint3D; }
            set
            {
                if (_polygonPoint3D != value)
                {
                    _polygonPoint3D = value;
                    OnPropertyChanged("PolygonPoint3D");
                }
            }
        }

        /// <summary>
        /// Returns the default name with the smallest suffix, counting up from 1, that no effect on
        /// the clip uses. If "Name 1" and "Name 2" exist, the passes find 1, then 2, then nothing,
        /// giving "Name 3". If only "Name 2" exists, "Name 1" is returned.
        /// </summary>
        private string GetNewTrackName(bool isLayer = true)
        {
            string defaultName = isLayer ? StringTranslator.GetString("Motion3DEditor.LayerName") : StringTranslator.GetString("Motion3DEditor.ObjectName");
            IEffectCollection clipEffects = _parentTrack.GetClipMotionEffects(_clipIndex);
            int index = 1;
            string newName = defaultName + " " + index.ToString();
            // Without an effect collection there is nothing to clash with, so suffix 1 is used.
            if (clipEffects == null)
            {
                return newName;
            }

            bool isNameValid = false;
            while (!isNameValid)
            {
                isNameValid = true; // 先假设名称是有效的

                foreach (IEffect effect in clipEffects)
                {
                    if (effect.Name == newName)
                    {
                        isNameValid = false; // 如果名称重复，则标记为无效
                        break; // 找到一个重复的名称，跳出循环
                    }
                }

                if (!isNameValid) // 如果名称无效，更新索引并生成新名称
                {
                    index++;
                    newName = defaultName + " " + index.ToString();
                }
            }
            return newName;
        }

        void RefreshDrawingItem()
        {

            // Cleared first so that every early return below leaves no path drawn.
            MotionPath = null;

            if (CurProperty == null)
                return;

            int motionPathParamID = (int)Motion3DLayerParamID.Path;
            //更新时长
            CurProperty.Duration = PreviewModel.Duration;

            // The path parameter holds binary data that ParseMotionTrackInfo turns into pairs of
            // point list and normalized key time.
            TypedParameterValue<byte[]> motionPathValue = CurProperty.GetParameter(motionPathParamID).InterpolatedValue(PreviewModel.Position) as TypedParameterValue<byte[]>;
            if (motionPathValue == null)
                return;

            List<Tuple<List<Point>, MTime>> motionTrackInfo = ParseMotionTrackInfo(motionPathValue.Value);
            if ((motionTrackInfo == null) || (motionTrackInfo.Count == 0))
                return;
            
            // Normalizes the playhead to the effect span. With TlRecIn 100, Position 150 and
            // Duration 200, time is 0.25.
            MTime time = (PreviewModel.Position-TlRecIn) / PreviewModel.Duration;
            //超过头尾关键帧
            if ((time < motionTrackInfo[0].Item2) || (time > (motionTrackInfo[motionTrackInfo.Count - 1].Item2)))
                return;
            List<Point> bestMatch = null;
            foreach (var motionVal in motionTrackInfo)
            {
                // A key matches when key time times Duration lies within a tenth of a frame of
                // Position minus TlRecIn. For key 0.25 and Duration 200 that is 50, which matches
                // the example exactly. If several keys match, the last one wins.
                if ((MTime)Math.Abs((double)(motionVal.Item2 * PreviewModel.Duration - PreviewModel.Position + TlRecIn)) < (PreviewModel.M_Player.FrameLength / 10.0))
                {
                    bestMatch = motionVal.Item1;
                }
            }

            if (bestMatch == null)
                return;

            MotionPath = bestMatch;
        }

        /// <summary>
        /// Offsets every point of every key in the 3D path parameter by (x, y, z). The whole result
        /// is then written back as one keyframe at the current preview position.
        /// </summary>
        public void On3DLayerChange(double x, double y, double z, double scale)
        {
            if (CurProperty != null)
            {
                int motion3DPathParamID = Motion3DObject3DPathID;
                TypedParameterValue<byte[]> motionPathValue = CurProperty.GetParameter(motion3DPathParamID).InterpolatedValue(PreviewModel.Position) as TypedParameterValue<byte[]>;
                List<Tuple<List<Motion3DTrackPoint>, MTime>> motionTrackInfo = ParseMotionTrack3DInfo(motionPathValue.Value);
                for (int i = 0; i < motionTrackInfo.Count; i++) {
                    List<Motion3DTrackPoint> trackPoints = motionTrackInfo[i].Item1;
                    for (int j = 0; j < trackPoints.Count; j++)
                    {
                        // Only X, Y and Z are carried over into the replacement point.
                        Motion3DTrackPoint tp = new Motion3DTrackPoint();
                        tp.X = trackPoints[j].X + (float)x;
                        tp.Y = trackPoints[j].Y + (float)y;
                        tp.Z = trackPoints[j].Z + (float)z;
                        trackPoints[j] = tp;
                    }
                }

                ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
                var setPathCmd = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
                // The command targets CurEffect, while the path was read from CurProperty.
                setPathCmd.EffectId = CurEffect.ObjectId;
                List<OperatorInterpolationAction> interpolationActions = new List<OperatorInterpolationAction>();
                byte[] pathTrackInfo = BuildMotionTrack3DInfo(motionTrackInfo);


                OperatorInterpolationAction motionPathAction = new OperatorInterpolationAction();
                motionPathAction.type = OperatorInterpolationActionType.AddKeyframe;
                motionPathAction.ParameterID = Motion3DObject3DPathID;
                motionPathAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, pathTrackInfo), PreviewModel.Position));
                interpolationActions.Add(motionPathAction);

                setPathCmd.SubCommand = false;
                setPathCmd.SetActions(interpolationActions.ToArray());
                /*根源是这里引起的： Execute 后会自动计算该参数，到时候就发生了变化，导致undo时提示报错 */
                setPathCmd.Simulate = false;
                /*** 把特效时长设置传进去 ***/
                setPathCmd.EffectDuration = (TlRecOut - TlRecIn);
                // A key within one frame of an existing key snaps to it. The effect duration
                // passed in is the record span TlRecOut minus TlRecIn.
                setPathCmd.KeySnapTolerance = VideoFormat.FrameLength;

                CommandSequence.Execute(setPathCmd);
            }
        }

        /// <summary>
        /// Adds a new layer effect when there is no current property, when it is not the layer
        /// operator, or when the layer's path at time 0 already holds data. Only an existing layer
        /// with an empty path is left to be reused.
        /// </summary>
        public void OnMotion3DLayerItemClicked()
        {
            if (CurProperty == null)
            {
                AddMotion3DLayerEffect();
            }else if (CurProperty.ID != Motion3DLayerID)
            {
                AddMotion3DLayerEffect();
            }
            else
            {

                var motionPathValue = CurProperty.GetParameter((int)Motion3DLayerParamID.Path).InterpolatedValue(0) as TypedParameterValue<byte[]>;
                if(motionPathValue.Value.Length != 0)
                {
                    AddMotion3DLayerEffect();
                }
            }
        }

        public void OnMotionLayerPathChanged(List<Point> motionPath)
        {
            // Switches the drawing tool to polygon before saving. MotionPath is updated at the end
            // even when the object editor has no effect.
            MotionSelector = ToolType.Polygon;
            //还是需要保存一下路径
            IEffect previewEffect = M_Motion3DObjectEffectEditor.TheEffect;
            if (previewEffect != null)
            {
                //查找masterEffect
                IOperatorProperty masterMotionProperty = previewEffect.GetProperty(SourceCategories.Effect);

                List<OperatorInterpolationAction> interpolationActions = new List<OperatorInterpolationAction>();
                // The stored path is read at time 0 and merged with the new points at the current
                // position over the record span by BuildMotionTrackPathAction. The action is then
                // bound to the layer path parameter.
                byte[] pathTrackInfo = (previewEffect.GetProperty(SourceCategories.Effect).GetParameter((int)Motion3DLayerParamID.Path).InterpolatedValue(0) as TypedParameterValue<byte[]>).Value;
                OperatorInterpolationAction motionPathAction = BuildMotionTrackPathAction(pathTrackInfo, motionPath, PreviewModel.Position, (TlRecOut - TlRecIn));
                motionPathAction.ParameterID = (int)Motion3DLayerParamID.Path;
                interpolationActions.Add(motionPathAction);

                string identify = (previewEffect.GetProperty(SourceCategories.Effect).GetParameter(Motion3DLayerIdentifyID).InterpolatedValue(0) as TypedParameterValue<string>).Value;
                List<ID> affectEffects = new List<ID>();
                affectEffects.Add(previewEffect.ObjectId);
                // Walks each slave effect of this identify, following its sourceIdentify to the
                // dependent operator effect, and collects their ids.
                IEffect[] dependEffects = FindSlaveEffects(identify);
                foreach (var dependEffect in dependEffects)
                {
                    affectEffects.Add(dependEffect.ObjectId);
                    identify = (dependEffect.GetProperty(SourceCategories.Effect).GetParameter((int)Motion3DLayerParamID.sourceIdentify).InterpolatedValue(0) as TypedParameterValue<string>).Value;
                    previewEffect = FindDependClipEffect(identify, Motion3DObjectID.Operator);
                    if (previewEffect != null)
                    {
                        affectEffects.Add(previewEffect.ObjectId);
                    }
                }
                UpdateMotion3DObjectPath(interpolationActions);
            }
            MotionPath = motionPath;
        }

        //创建一个Frame参数
        private PipRectParam CalcFrameParam(IBaseClip baseClip, double horizontal, double vertical, double sizeX, double sizeY)
        {
            // Position and size go into a PropertyParam, and SequenceHelper.CalcuFrame fills
            // frameParam for this clip against motionCanvasSize, with a zero origin.
            PropertyParam propParam = new PropertyParam();
            propParam.PositionX = horizontal;
            propParam.PositionY = vertical;
            propParam.SizeX = sizeX;
            propParam.SizeY = sizeY;
            PipRectParam frameParam = new PipRectParam();
            global::Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.CalcuFrame(baseClip, 0, 0, motionCanvasSize.Width, motionCanvasSize.Height,
                                                                                    propParam, ref frameParam, false);
            return frameParam;
        }

        public void ReplaceFollowObjectClip(ID effectId, AssetDb.DbRecord dbRecord, uint trackIndex, uint clipIndex)
        {
            // The slave effect is resolved through its index. Processing stops if that effect, the
            // source track or the path range cannot be found.
            IEffect motion_slave_effect = GetMotionSlaveEffectByIndex(GetMotionSlaveEffectIndexByID(effectId));
            if (motion_slave_effect == null)
            {
                return;
            }

            ITrack sourceTrack = _parentSequence.GetTrack(trackIndex);
            if (sourceTrack == null)
            {
                return;
            }

            MTime rec_in = (MTime)0;
            MTime rec_out = (MTime)0;
            MTime followClipDuration = (MTime)0;
            // GetMotionTrackPathRange derives followClipDuration from the slave effect and the
            // parent clip's duration, and a false return aborts the replacement.
            if (!GetMotionTrackPathRange(motion_slave_effect, _parentTrack.GetDuration(_clipIndex), ref rec_in, ref rec_out, ref followClipDuration))
                return;
            var insertCmd = CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequenceInsertCommand>();
            // The new record is inserted from its start for followClipDuration.
            Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo insertInfo = new Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo(dbRecord.Guid, (MTime)0, followClipDuration);
            insertCmd.AddInsertInfo(insertInfo);
            insertCmd.SetSequence(_parentSequence.ObjectId);
            insertCmd.Is3DEnable = IsFeatureEnabled[PixieFeatureenum.STEREOSCOPIC_EDITING.ToString()];
            //不启用从第一个片段推导格式
            insertCmd.DeduceFormatFromFirstClip = false;
            insertCmd.ReplaceExistingClip = true;
            // Placed at the old clip's record-in on the same track, with ReplaceExistingClip set
            // so the old clip is replaced rather than shifted. No snapping is applied.
            insertCmd.Position = sourceTrack.GetRecIn(clipIndex);
            insertCmd.InsertNewTrack = false;
            insertCmd.Categories = Braveren.TaltaNia.Commands.Sequence.SourceCategories.Video | Braveren.TaltaNia.Commands.Sequence.SourceCategories.Audio;
            insertCmd.TrackIndex = trackIndex;
            insertCmd.SnapFrames = 0;
            insertCmd.AutoSnapFirstClip = false;
            insertCmd.SetEditMode(SequenceEditMode.NEW_ASSET);
            insertCmd.IsSubcommand = false;

            // The document refresh and input update run only when the insert command succeeds.
            if (ExecuteCommand(insertCmd, false, false))
            {
                _document.Refresh();
                UpdateMotion3DObjectInput(sourceTrack);
            }
        }
    }
}
