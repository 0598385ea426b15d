/*
 * Drives the content panel of a mask editor's view model: the library asset that fills an
 * image-based mask, the list of mask shapes, the 3D transform bag for the asset, and the opacity
 * and edge-softness controls. RefreshPanelSource is the main refresh path. It refreshes the link
 * asset, stops unless the Content tab is active, then rebuilds project bins, shape names, the
 * shape panel (opacity controls, then the 3D bag) and both preview clips. Library browsing toggles
 * CurPanelSourceType and pushes a matching query into M_EffectLib through
 * SetPanelSourceLibraryFilter. Deletion and the opacity/edge reset run as commands on
 * TimelineModel.CommandSequence.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Effects;

    using Microsoft.Win32;
    using System.Windows.Controls;
    using System.Windows.Shell;
    using System.Linq;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.ElromexTools;
    using PublicInterface = Braveren.AppFramework.PublicInterface;
    using Braveren.AppFramework.WPF;
    using Braveren.AppFramework;
    using Braveren.TaltaNia.Commands.Sequence;
    using Braveren.RenroTia.EditorComponents.Util;

    public partial class MaskEditorModel : EditorModel
        , IMediaEditorKeyframeContentModel
        , IMediaEditorKeyframeMunipulatorContorl
        , IMediaEditorKeyframeGroupContentModel
    {
        #region PanelContent

        /// <summary>
        /// Keeps one OperatorPropertyBag mirroring the 3D mask property, then recomputes the
        /// PanelContentKeyframesEnabled flag from five transform parameters. If Get3DProeprty
        /// returns null, nothing is updated and no notification is raised.
        /// </summary>
        private void RefreshPanelContentBag()
        {
            IOperatorProperty newProperty = Get3DProeprty();
            if (newProperty == null)
            {
                return;
            }

            // The bag is created and its handlers attached only on the first successful call.
            // Later calls reuse it, so subscriptions are never doubled.
            if (_panelContentOperatorProperty == null)
            {
                _panelContentOperatorProperty = new OperatorPropertyBag();
                // Keyframe times in this bag are relative.
                _panelContentOperatorProperty.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
                _panelContentOperatorProperty.BagChanged += OnPanelContent3DPropertyChanged;
                _panelContentOperatorProperty.GetShapeDynamicName += GetShapeDynamicName;
                _panelContentOperatorBagProperty = newProperty;

                _panelContentOperatorProperty.InitBySubProp(newProperty, 1, true, true);

                if (PanelContentBag != null)
                {
                    // Expanding the keyframe view happens only when the bag is first created, not
                    // on later refreshes.
                    SetValuePropertyKeyframeExpand(PanelContentBag, true);
                }
            }
            else
            {
                _panelContentOperatorBagProperty = newProperty;
                // Later refreshes push new values into the existing bag, so anything already bound
                // to PanelContentBag stays attached to the same object.
                _panelContentOperatorProperty.UpdateValues(newProperty, true);
            }

            bool panelContentKeyframesEnabled = false;
            // These are the asset transform IDs, the same set the "Asset" branch of
            // DeletePanelSouceImplCommandExecute resets. Each ID must exist in the property,
            // because the parameter is dereferenced without a null check.
            int[] filterList = new int[]
            {
                OperatorIDs.Mask3DParameterID_SizeX,
                OperatorIDs.Mask3DParameterID_sizeY,
                OperatorIDs.Mask3DParameterID_PositionX,
                OperatorIDs.Mask3DParameterID_PositionY,
                OperatorIDs.Mask3DParameterID_Rotate
            };

            foreach (int id in filterList)
            {
                IParameter parameter = newProperty.GetParameter(id);
                // A parameter counts only if keyframing is on and it has at least one keyframe.
                // Enabled keyframing with an empty list leaves the flag false.
                if (parameter.KeyframesEnabled)
                {
                    IList<Keyframe> keyFrames = parameter.Keyframes;
                    if (keyFrames != null && keyFrames.Count > 0)
                    {
                        panelContentKeyframesEnabled = true;
                        // The first match settles the result, so the remaining IDs are skipped.
                        break;
                    }
                }
            }

            // The change is only announced when the flag actually flips, which avoids redundant UI
            // updates. PanelContentBag is still announced on every successful call.
            if (_panelContentKeyframesEnabled != panelContentKeyframesEnabled)
            {
                _panelContentKeyframesEnabled = panelContentKeyframesEnabled;
                OnPropertyChanged("PanelContentKeyframesEnabled");
            }

            OnPropertyChanged("PanelContentBag");
        }

        /// <summary>
        /// Supplies the bag's dynamic shape name. Index 0 of the link-asset combo box means no link
        /// and returns a fixed text. Any other index inserts the matching LinkAssetModeList entry
        /// into the format string; for example, index 2 uses LinkAssetModeList[2]. The index must
        /// be within the list.
        /// </summary>
        private string GetShapeDynamicName()
        {
            {
                if (LinkAssetModeComboBoxIndex == 0)
                {
                    return StringTranslator.GetString("MovieEditorComponents.MaskEditor.NoneShapeDynamicName");
                }
                else
                {
                    return string.Format(StringTranslator.GetString("MovieEditorComponents.MaskEditor.ShapeDynamicName"), LinkAssetModeList[LinkAssetModeComboBoxIndex]);
                }

            }
        }

        /// <summary>
        /// Each media button acts as a toggle. Pressing "Video" while Video is showing sets the
        /// state to None and hides the library. Pressing it in any other state switches to Video.
        /// Unrecognised parameters do nothing.
        /// </summary>
        public virtual void PanelSourceCommandExecute(object Parameter)
        {
            string param = Parameter as String;
            if (param == "Video")
            {
                CurPanelSourceType = (CurPanelSourceType == PanelSourceLibraryState.Video) ? PanelSourceLibraryState.None : PanelSourceLibraryState.Video;
                SetPanelSourceLibraryFilter(CurPanelSourceType);
            }
            else if (param == "Photo")
            {
                CurPanelSourceType = (CurPanelSourceType == PanelSourceLibraryState.Photo) ? PanelSourceLibraryState.None : PanelSourceLibraryState.Photo;
                SetPanelSourceLibraryFilter(CurPanelSourceType);
            }
            else if (param == "MovieProject")
            {
                CurPanelSourceType = (CurPanelSourceType == PanelSourceLibraryState.MovieProject) ? PanelSourceLibraryState.None : PanelSourceLibraryState.MovieProject;
                SetPanelSourceLibraryFilter(CurPanelSourceType);
            }
            else if (param == "FirstBin")
            {
                // On the Shape tab, "FirstBin" only shows the media import control and leaves the
                // library state unchanged.
                if (CurMaskTab == CurMaskTabType.Shape)
                {
                    IsMaskImportMediaControlVisible = true;
                    return;
                }

                if (_projectBins.Count > 0)
                {
                    // This also toggles, so if ProjectBins is already the current state the
                    // library closes instead of reopening.
                    PanelSourceCommand_ProjectBins(_projectBins[0].Name);
                }
                else
                {
                    // With no project bins, this falls back to the Video toggle, which closes the
                    // library if Video was already showing.
                    PanelSourceCommandExecute("Video");
                }
            }
        }
        /// <summary>
        /// "Object" targets the shape panel and its shape transform IDs; "Asset" targets the asset
        /// panel and the asset transform IDs. Any other parameter returns before a command is
        /// built. After deleting the panel source, the five transform parameters are rewritten at
        /// time 0: sizes become 100 and positions and rotation become 0.
        /// </summary>
        public void DeletePanelSouceImplCommandExecute(object Parameter)
        {
            string param = Parameter as String;
            int panelType = -1;
            int[] listID = null;
            if (param == "Object")
            {
                // Only the Object branch clears IsEditImportObject.
                IsEditImportObject = false;
                panelType = PanelShapeSelectType;
                listID = new int[]
                   {
                       OperatorIDs.Mask3DParameterID_ShapeSizeX,
                       OperatorIDs.Mask3DParameterID_ShapeSizeY,
                       OperatorIDs.Mask3DParameterID_ShapePositionX,
                       OperatorIDs.Mask3DParameterID_ShapePositionY,
                       OperatorIDs.Mask3DParameterID_ShapeRotate
                   };
            }
            else if(param == "Asset")
            {
                panelType = PanelAssetType;
                listID = new int[]
                   {
                       OperatorIDs.Mask3DParameterID_SizeX,
                       OperatorIDs.Mask3DParameterID_sizeY,
                       OperatorIDs.Mask3DParameterID_PositionX,
                       OperatorIDs.Mask3DParameterID_PositionY,
                       OperatorIDs.Mask3DParameterID_Rotate
                   };
            }
            if (listID == null)
            {
                return;
            }

            ISequencePanelSourceCommand_Delete command = CreateCommand<ISequencePanelSourceCommand_Delete>();
            command.SetFilterSourceID(_source.ObjectId);
            command.SourceType = panelType;
            // Runs as a subcommand, the same flag ResetOpPropertys receives below for the asset
            // case.
            command.IsSubcommand = true;
            this.TimelineModel.CommandSequence.Execute(command);

            //Reset ShapeOpacity/Edge
            if(panelType == PanelAssetType)
            {
                // Removing the asset also clears the link mode and restores opacity and edge
                // softness to their parameter defaults.
                ModifyLinkAssetModeIndex(-1, true);
                ResetOpPropertys(true);
            }

            IOperatorProperty OPProperty = Get3DProeprty();
            IOperatorPropertyHelper OPHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            // A SetValue action at time 0 is applied to all five IDs first; the keyframe actions
            // are then applied to the returned property.
            OPProperty = OPHelper.ModifyOperator(OPProperty, OperatorParameterAction.SetValue, listID, (MTime)0);          
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 100), (MTime)0));
            // Relies on listID order: indexes 0–1 are the two sizes, which get 100.
            for (int index = 0; index < 2; ++index)
            {
                action.ParameterID = listID[index];
                actions.Add(action);
            }
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 0), (MTime)0));
            // Indexes 2–4 are the two positions and the rotation, which get 0.
            for (int index = 2; index < 5; ++index)
            {
                action.ParameterID = listID[index];
                actions.Add(action);
            }
            OPProperty = OPHelper.ModifyOperator(OPProperty, actions.ToArray(), (MTime)0, true);
            // The rewritten property only takes effect once it is stored back here.
            Set3DProperty(OPProperty, true);
        }

        /// <summary>
        /// Toggles the ProjectBins state like the media buttons. The bin name is stored even when
        /// toggling off, but SetPanelSourceLibraryFilter reads it only in the ProjectBins state.
        /// </summary>
        public void PanelSourceCommand_ProjectBins(string projectBinName)
        {
            CurPanelSourceType = (CurPanelSourceType == PanelSourceLibraryState.ProjectBins) ? PanelSourceLibraryState.None : PanelSourceLibraryState.ProjectBins;
            _curProjectBin = projectBinName;
            SetPanelSourceLibraryFilter(CurPanelSourceType);
        }

        /// <summary>
        /// SetPanelSourceLibraryFilter raises the change notification for this property, so it
        /// re-evaluates whenever the source type changes through that method.
        /// </summary>
        public bool ShowPanelAssetLibrary
        {
            get
            {
                return (CurMaskTab == CurMaskTabType.Content) && IsVideoAssetEnable && CurPanelSourceType!=PanelSourceLibraryState.None;
            }
        }

        /// <summary>
        /// Builds the asset query for the chosen state. None keeps an empty type set and only the
        /// status filter. The media states each select one asset type. ProjectBins adds a tag
        /// clause and allows both Video and Picture.
        /// </summary>
        public void SetPanelSourceLibraryFilter(PanelSourceLibraryState type)
        {
            const string XmlStatusFilter = "<SELECT FIELD=\"Status\" CONDITION=\"TNT\">00000001</SELECT>";
            string xmlFilter = XmlStatusFilter;
            string projectBinName = string.Empty;
            AssetTypeSet typeSet = new AssetTypeSet(new uint[0]);
            if (type == PanelSourceLibraryState.Video)
            {
                typeSet = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("Video") });
            }
            else if (type == PanelSourceLibraryState.Photo)
            {
                typeSet = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("Picture") });
            }
            else if (type == PanelSourceLibraryState.MovieProject)
            {
                typeSet = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("MovieProject") });
            }
            else if (type == PanelSourceLibraryState.ProjectBins)
            {
                projectBinName = _curProjectBin;
                // The bin name is wrapped in CDATA, so characters such as < or & in a name are not
                // read as XML. For example, bin "Trip" matches the tag systag:bin:Trip, and the
                // status filter is appended after that clause.
                xmlFilter = "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\"><![CDATA[systag:bin:" + _curProjectBin + "]]></SELECT>" + XmlStatusFilter;
                typeSet = new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId("Video"), AssetDbHelper.GetTypeId("Picture") });
            }

            M_EffectLib.CurMaskSelectProjectBin = projectBinName;
            M_EffectLib.CurrentViewFilter.ExtendPattern = xmlFilter;
            // The text search is cleared on every switch, so an earlier search does not narrow the
            // new view.
            M_EffectLib.CurrentViewFilter.SearchPattern = String.Empty;
            M_EffectLib.ItemDisplayOptions = ItemDisplayOptions.ThumbnailView;
            M_EffectLib.SortKey = BrowserSortKey.ByName;
            M_EffectLib.CurrentViewFilter.MediaTypeMask = typeSet;
            M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
            M_EffectLib.IsUpdateViewEnabled = true;
            // Updates are enabled before the immediate refresh, so the new filter is applied at
            // once.
            M_EffectLib.UpdateDbViewImmediate();

            OnPropertyChanged("ShowPanelAssetLibrary");

        }

        /// <summary>
        /// Syncs _panelShapeNameList with the shape array stored in the mask parameter. It returns
        /// false when there is no sequence or source, the mask is not IBMask, the parameter is
        /// missing, or the array is null or empty. In those cases the list is left untouched for
        /// the caller to handle.
        /// </summary>
        private bool RefreshShapeList()
        {
            if (_seq == null || _source == null)
            {
                return false;
            }

            IEffectSource effectSource = _source.As<IEffectSource>();
            if (effectSource == null || effectSource.MaskType != MaskType.IBMask)
            {
                return false;
            }

            IOperatorProperty opProperty = GetMaskProperty();
            IParameter param = opProperty?.GetParameter(_maskShapeId);
            if (param == null)
            {
                return false;
            }

            // The array is sampled at a default-constructed MTime.
            TypedParameterValue<IOperatorProperty[]> tpv = param.InterpolatedValue(new MTime()) as TypedParameterValue<IOperatorProperty[]>;
            if (tpv == null || tpv.Value == null || tpv.Value.Length == 0)
            {
                return false;
            }

            // Entries at existing indexes are renamed in place, and only missing ones are
            // appended. Each shape's name parameter must hold a string value.
            for (int index = 0; index < tpv.Value.Length; index++)
            {
                ParameterValue pv = tpv.Value[index].GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(new MTime());
                if (_panelShapeNameList.Count > index)
                {
                    _panelShapeNameList[index].Name = (pv as TypedParameterValue<String>).Value;
                }
                else
                {
                    _panelShapeNameList.Add(new MaskEffectStruct() { Name = (pv as TypedParameterValue<String>).Value });
                }
            }

            // Trims the tail so the counts match. For example, with 4 entries and 2 shapes, index
            // 2 is removed twice.
            while (_panelShapeNameList.Count > tpv.Value.Length)
            {
                _panelShapeNameList.RemoveAt(tpv.Value.Length);
            }

            return true;
        }

        private void RefreshPanelSource()
        {
            Refresh_LinkAsset();
            // The link asset is refreshed on every tab; everything after this runs only while the
            // Content tab is shown.
            if (CurMaskTab != CurMaskTabType.Content)
            {
                return;
            }

            IEffectSource source = _source.As<IEffectSource>();
            IEffect panelFilter = source?.GetPanelFilter();

            RefreshProjectBins();

            // On failure the list is emptied, so shapes from an earlier source are not left on
            // screen.
            if (!RefreshShapeList())
            {
                _panelShapeNameList.Clear();
            }

            // Opacity controls and the 3D bag are rebuilt before the content preview is refreshed.
            RefreshShapePanelSource();

            RefreshContentProperty();

            IMaskPanelSource MaskAssetPanel = GetMaskPanelSource(PanelAssetType);
            IBaseClip Target = MaskAssetPanel?.GetClip();

            IDbObject BaseClip = SequenceHelper.GetClipDbObject(Target);
            IDbObject Previewclip = SequenceHelper.GetClipDbObject(MaskAssetPreviewModel?.Clip);
            // The asset preview is reassigned unless both clips exist and share a record GUID. If
            // either is null it is reassigned, so a removed asset passes null to SetClip.
            bool bCopyTransformClip = true;
            if (Previewclip != null && BaseClip != null && Previewclip.Record.Guid == BaseClip.Record.Guid)
            {
                bCopyTransformClip = false;
            }
            IsMaskSetAsset = MaskAssetPanel != null;
            // Only a clip whose asset type is Video counts; pictures and missing clips give false.
            IsMaskAssetVideo = BaseClip != null && BaseClip.Record.AssetType == AssetDbHelper.GetTypeId("Video");
            if (MaskAssetPreviewModel != null)
            {
                if (bCopyTransformClip)
                {
                    MaskAssetPreviewModel.SetClip(BaseClip);
                }

                MaskAssetPreviewModel previewModel = MaskAssetPreviewModel as MaskAssetPreviewModel;
                if (previewModel != null)
                {
                    // Mark in/out is refreshed only when the preview is the concrete
                    // MaskAssetPreviewModel type.
                    previewModel.RefreshMarkInOut();
                }
            }
            OnPropertyChanged("RefreshPipCanvas");
        }
        /// <summary>
        /// Mirrors the project-bin system tags into _projectBins using the same rename, append and
        /// trim pattern as the shape list. For example, with 3 entries and bins A and B, entries 0
        /// and 1 are renamed and entry 2 is removed.
        /// </summary>
        private void RefreshProjectBins()
        {
            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
            List<string> projectBins = new List<string>(query.GetSystemTags(SystemTagsClass.ProjectBin));
            if (projectBins == null)
            {
                _projectBins.Clear();
                return;
            }
            for (int index = 0; index < projectBins.Count; ++index)
            {
                if (_projectBins.Count > index)
                {
                    _projectBins[index].Name = projectBins[index];
                }
                else
                {
                    _projectBins.Add(new MaskEffectStruct() { Name = projectBins[index] });
                }
            }
            while (_projectBins.Count > projectBins.Count)
            {
                _projectBins.RemoveAt(projectBins.Count);
            }
        }
        /// <summary>
        /// Points SourcePreviewModel at the asset panel's clip. SourcePreviewModel itself must be
        /// non-null. If both clips are null, content is marked unset. If both exist, the preview
        /// changes only when the GUIDs differ; when they match, IsSetContent is left as it was.
        /// </summary>
        private void RefreshContentProperty()
        {
            IMaskPanelSource PanelAssetTypeSource = GetMaskPanelSource(PanelAssetType);
            IBaseClip SourceClip = PanelAssetTypeSource?.GetClip();

            IDbObject BaseClip = SequenceHelper.GetClipDbObject(SourceClip);
            IDbObject Previewclip = SequenceHelper.GetClipDbObject(SourcePreviewModel.Clip);
            if (Previewclip == null && BaseClip == null)
            {
                IsSetContent = false;
                return;
            }

            if (Previewclip != null && BaseClip != null)
            {
                if (Previewclip.Record.Guid != BaseClip.Record.Guid)
                {
                    SourcePreviewModel.SetClip(BaseClip);
                    IsSetContent = true;
                }

                return;
            }
            // Reached when exactly one of the two clips is null, so the preview either takes the
            // new clip or is given null.
            SourcePreviewModel.SetClip(BaseClip);
            if (BaseClip != null)
            {
                DbFileRecord ForceClipFirstFrame = BaseClip?.Record as DbFileRecord;
                // Non-picture clips open ten frames in. If that is at or past the end, the
                // position is clamped to one frame before the end. For example, with a duration of
                // 6 frames, ten frames is too far, so the position becomes 5 frames.
                if (BaseClip?.Record != null && BaseClip.Record.AssetType != AssetDbHelper.GetTypeId("Picture"))
                {
                    double NewPos = FrameLength * 10;
                    if ((MTime)NewPos >= SourcePreviewModel.Duration)
                    {
                        NewPos = (double)(SourcePreviewModel.Duration - (MTime)FrameLength);
                    }

                    SourcePreviewModel.Position = (MTime)NewPos;
                }

                IsSetContent = true;
            }
            else
            {
                IsSetContent = false;
            }
        }
        #endregion

        #region Shape

        /// <summary>
        /// Creates the opacity and edge-softness controls once; a non-null _maskOpExtendProperty
        /// means this has already run. If the effect, the mask property or either parameter is
        /// missing, it returns with the fields unset, so a later call retries. The bag's duration
        /// is still updated before that check.
        /// </summary>
        private void InitialOpPropertys()
        {
            if (_maskOpExtendProperty != null)
            {
                return;
            }

            IEffect effect = CurSourceEffect;
            IOperatorProperty bag = GetMaskProperty();
            if (bag != null)
            {
                bag.Duration = EffectDuration;
            }

            IParameter opParameter = bag?.GetParameter(EffectGuidParameterIDs.MaskParameterID_Opacity);

            IParameter edgeParameter = bag?.GetParameter(EffectGuidParameterIDs.MaskParameterID_EdgeSoftness);
            if (effect == null || bag == null || opParameter == null || edgeParameter == null)
            {
                return;
            }
            // Both controls use the 0–100 range. Opacity starts at 100 with a default of 100; edge
            // softness starts at 0.
            _maskOpProperty = new ValuePropertyInt("MaskParameterID_Opacity", StringTranslator.GetString("MaskEditor.PanelContent.Opacity"), 0, 100, 100);
            _maskOpProperty.Default = 100;
            _maskOpProperty.Tooltip = StringTranslator.GetString("MaskEditor.PanelContent.Opacity");
            _maskOpProperty.HasUpDownButton = true;
            _maskEsProperty = new ValuePropertyInt("MaskParameterID_EdgeSoftness", StringTranslator.GetString("MaskEditor.PanelContent.EdgeSoftness"), 0, 100, 0);
            _maskEsProperty.Tooltip = StringTranslator.GetString("MaskEditor.PanelContent.EdgeSoftness");
            _maskEsProperty.HasUpDownButton = true;
            //MainProperty           
            _maskOpExtendProperty = new ExtendedParameterValueProperty(_maskOpProperty, opParameter, true);
            _maskOpExtendProperty.ChangeEvent += OnExtendPropertyChanged;
            _maskEsExtendProperty = new ExtendedParameterValueProperty(_maskEsProperty, edgeParameter, true);
            _maskEsExtendProperty.ChangeEvent += OnExtendPropertyChanged;

            OnPropertyChanged("MaskOpExtendProperty");
            OnPropertyChanged("MaskOpProperty");
            OnPropertyChanged("MaskEsExtendProperty");
            OnPropertyChanged("MaskEsProperty");

        }

        /// <summary>
        /// Copies keyframes and current values from the effect parameters into the controls created
        /// by InitialOpPropertys. It does nothing until those controls exist and a valid sequence
        /// and edit ID are present.
        /// </summary>
        private void SetOpPropertysValue(bool isPosChanged = false)
        {
            if (_maskOpProperty == null || _maskEsProperty == null || _maskEsExtendProperty == null || _maskOpExtendProperty == null || _seq == null || !_seq.Valid || _curEditID == null)
            {
                return;
            }

            IEffect mask = CurSourceEffect;
            IOperatorProperty bag = GetMaskProperty();
            if (bag != null)
            {
                bag.Duration = EffectDuration;
            }

            IParameter opParameter = bag?.GetParameter(EffectGuidParameterIDs.MaskParameterID_Opacity);
            IParameter edgeParameter = bag?.GetParameter(EffectGuidParameterIDs.MaskParameterID_EdgeSoftness);
            if (mask == null || bag == null || opParameter == null || edgeParameter == null)
            {
                return;
            }
            //suppress ui update            
            _bSuppressNotify = true;

            _maskOpExtendProperty.KeyframesEnabled = opParameter.KeyframesEnabled;
            _maskEsExtendProperty.KeyframesEnabled = edgeParameter.KeyframesEnabled;
            // When only the position has moved, the keyframe lists are left as they are and just
            // the values and position are refreshed.
            if (!isPosChanged)
            {
                //refresh keyframe
                if (!_maskOpExtendProperty.CompareKeyframes(_maskOpExtendProperty.Keyframes, opParameter.Keyframes))
                {
                    _maskOpExtendProperty.Keyframes = opParameter.Keyframes;
                }
                else
                {
                    _maskOpExtendProperty.RefreshKeyframes();
                }

                if (!_maskEsExtendProperty.CompareKeyframes(_maskEsExtendProperty.Keyframes, edgeParameter.Keyframes))
                {
                    _maskEsExtendProperty.Keyframes = edgeParameter.Keyframes;
                }
                else
                {
                    _maskEsExtendProperty.RefreshKeyframes();
                }
            }

            // Values are sampled at the current effect position and must be int-typed parameter
            // values.
            _maskOpProperty.Value = (opParameter.InterpolatedValue(EffectPosition) as TypedParameterValue<int>).Value;
            _maskEsProperty.Value = (edgeParameter.InterpolatedValue(EffectPosition) as TypedParameterValue<int>).Value;

            // The suppress flag covers only the keyframe and value copies. Position and duration
            // are assigned after it is cleared.
            _bSuppressNotify = false;
            _maskOpExtendProperty.Position = (double)EffectPosition;
            _maskEsExtendProperty.Position = (double)EffectPosition;

            _maskOpExtendProperty.Duration = (double)EffectDuration;
            _maskEsExtendProperty.Duration = (double)EffectDuration;

            OnPropertyChanged("MaskOpExtendProperty");
            OnPropertyChanged("MaskOpProperty");
            OnPropertyChanged("MaskEsExtendProperty");
            OnPropertyChanged("MaskEsProperty");
        }

        /// <summary>
        /// Creation must come first, because SetOpPropertysValue returns early while the controls
        /// are null.
        /// </summary>
        private void RefreshOpacity()
        {
            InitialOpPropertys();
            SetOpPropertysValue();
        }

        /// <summary>
        /// Restores opacity and edge softness to their parameter defaults in one interpolation
        /// command. All keyframes of each parameter are deleted, then a single keyframe with the
        /// default value is written at time 0. The deletes come first in the action list, so each
        /// parameter ends with only that one keyframe.
        /// </summary>
        private void ResetOpPropertys(bool isSubCommand = false)
        {
            IOperatorProperty bag = GetMaskProperty();
            IParameter opParameter = bag?.GetParameter(EffectGuidParameterIDs.MaskParameterID_Opacity);
            IParameter edgeParameter = bag?.GetParameter(EffectGuidParameterIDs.MaskParameterID_EdgeSoftness);
            if (bag == null || opParameter == null || edgeParameter == null)
            {
                return;
            }
            ParameterValue opDefaultValue = opParameter.GetDefaultParameterValue();
            ParameterValue edgeDefaultValue = edgeParameter.GetDefaultParameterValue();

            TypedParameterValue<int> opDefaultValueObj = opDefaultValue as TypedParameterValue<int>;
            TypedParameterValue<int> edgeDefaultValueObj = edgeDefaultValue as TypedParameterValue<int>;
            // Both defaults must be int-typed; otherwise no command is issued.
            if (opDefaultValueObj == null || edgeDefaultValueObj == null)
            {
                return;
            }
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.DeleteAllKeyframes;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_Opacity;
            actions.Add(action);
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.DeleteAllKeyframes;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_EdgeSoftness;
            actions.Add(action);


            action = new OperatorInterpolationAction();
            action.key = new Keyframe(new ParameterPoint(opDefaultValueObj, (MTime)0));
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_Opacity;
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            actions.Add(action);

            action = new OperatorInterpolationAction();
            action.key = new Keyframe(new ParameterPoint(edgeDefaultValueObj, (MTime)0));
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_EdgeSoftness;
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            actions.Add(action);

            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
            IEffectInterpolationCommand command = commandRegistry.CreateCommand<IEffectInterpolationCommand>();
            command.EffectId = EffectEditor.TheEffect.ObjectId;
            command.SetActions(actions.ToArray());
            command.Simulate = false;
            command.EffectDuration = EffectEditor.Duration;
            // Keyframe snapping tolerance is one frame of the timeline's video format.
            command.KeySnapTolerance = this.TimelineModel.VideoFormat.FrameLength;
            // The delete path passes true, matching the IsSubcommand flag on its delete command.
            command.SubCommand = isSubCommand;
            this.TimelineModel.CommandSequence.Execute(command);
        }
        #endregion

        #region Source
        /// <summary>
        /// Returns the source's mask panel for the given panel type, or null when the document,
        /// sequence or source is missing or invalid. Unlike RefreshShapeList, it also accepts
        /// CustomER masks besides IBMask.
        /// </summary>
        public IMaskPanelSource GetMaskPanelSource(int shapeType)
        {
            if (_doc == null || _doc.IsValid == false ||
            _seq == null ||
            _source == null || _source.Valid == false)
            {
                return null;
            }

            IEffectSource effectSource = _source.As<IEffectSource>();
            if (effectSource == null || (effectSource.MaskType != MaskType.IBMask && effectSource.MaskType != MaskType.CustomER))
            {
                return null;
            }

            return effectSource.GetMaskPanel(shapeType);
        }

        /// <summary>
        /// Always returns true. Opacity controls are refreshed before the 3D content bag.
        /// </summary>
        private bool RefreshShapePanelSource()
        {
            {
                //UI setting

                RefreshOpacity();
                RefreshPanelContentBag();
            }
            return true;
        }
        /// <summary>
        /// A file record supplies its display name and full path as the effect name and
        /// description. Any other record type blanks both fields.
        /// </summary>
        private void EffectsLibrary_RefreshVideoDescript(IDbObject dbo)
        {
            DbFileRecord clip = dbo.Record as DbFileRecord;
            bool bResetFavorite = false;

            if (clip != null)
            {
                CurretEffectName = clip.DisplayName;
                CurretEffectDescription = clip.FullPath;
                bResetFavorite = true;
            }

            if (!bResetFavorite)
            {
                CurretEffectName = String.Empty;
                CurretEffectDescription = String.Empty;
            }
        }
        /// <summary>
        /// Only file records are handled; other records are ignored. When committing, the library
        /// is closed first. A new asset panel is added if none exists; otherwise the existing one
        /// is replaced with the chosen clip's GUID.
        /// </summary>
        private void AddPanelSourceImpl(IDbObject dbo, bool bCommit)
        {

            DbFileRecord Clip = dbo.Record as DbFileRecord;
            if (Clip != null)
            {
                if (bCommit)
                {
                    CurPanelSourceType = PanelSourceLibraryState.None;
                    SetPanelSourceLibraryFilter(CurPanelSourceType);
                }

                IMaskPanelSource MaskAssetPanel = GetMaskPanelSource(PanelAssetType);
                if (MaskAssetPanel == null)
                {
                    AddPanelSourceImpl(Clip.Guid, bCommit, PanelAssetType, 0u, false);
                }
                else
                {
                    ReplacePanelSouceImpl(Clip.Guid, bCommit, PanelAssetType);
                }

                OnPropertyChanged("AddPanelSourceImpl");
            }
        }

        #endregion


    }
}
