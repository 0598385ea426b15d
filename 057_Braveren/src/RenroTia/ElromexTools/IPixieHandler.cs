using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{   
    /// <summary>
    /// Eight directions in clockwise order starting at UP. MAX is not a direction but the count, 8,
    /// usable as a bound.
    /// </summary>
    public enum LineDirection
    {
        UP,
        RIGHTUP,
        RIGHT,
        RIGHTDOWN,
        DOWN,
        LEFTDOWN,
        LEFT,
        LEFTUP,
        MAX,
    };

    public enum OutStandard
    {
        /// <summary>
        /// None is 0, the default value of an unset OutStandard.
        /// </summary>
        None,
        PAL,
        NTSC
    }

    /// <summary>
    /// Passed to IPixieHandler.ShowPixieDialog. None is 0, the default value of an unset
    /// PixieDialogType.
    /// </summary>
    public enum PixieDialogType
    {
        None,
        Registration,
        Purchase,
        UnlockStore,
        PurchaseActivationKeys,
        ViewActivationKeys,
        EnterActivationKeys,
        RegenerateActivationKeys,
        Upgrade
    }

    /// <summary>
    /// Do NOT add codecs at the end of the enumeration.
    /// If you need to add Codecs , it should be added right before Nicholson_LastCodec.
    /// </summary>
    public enum PixieFeatureenum
    {
        /// <summary>
        /// Numbering starts at 0 and runs without gaps, so a member's value is its position.
        /// Inserting anywhere renumbers every member after it, which changes any value stored or
        /// exchanged as a number.
        /// </summary>
        Pixie_Mpeg2Activated = 0,
        Pixie_Mpeg4Activated,
        Pixie_H264Activated,
        Pixie_IsMP3Activated,
        Pixie_IsAACActivated,
        Pixie_IsDolby2Activated,
        Pixie_IsDolby5Activated,
        Pixie_IsAMRActivated,
        Pixie_IsBluRayDiscActivated,
        Pixie_IsImageSeqActivated,
        Pixie_IsMVCActivated,
        Pixie_Is4KActivated,
        Pixie_Is360Activated,
        Pixie_IsCineFormActivated,
        Pixie_IsGIFActivated,
        /// <summary>
        /// Closes the codec range: codecs are 0 to 14 and this marker is 15. A new codec goes
        /// directly before it, which moves it and every feature after it up by one.
        /// </summary>
        Nicholson_LastCodec,
        /// <summary>
        /// Feature flags start here, at 16.
        /// </summary>
        CaptureImport_AddChange_Meta_data_create_collection,
        CaptureImport_AddChange_Meta_data_create_new_tag,
        CaptureImport_Import_Video_3GP,
        CaptureImport_Mark_InMark_Out_on_source,
        ControlPanel_Watchfolders_as_is,
        ControlPanel_ProjectSettings_Trim_Mode,
        ControlPanel_Keyboard_Settings,
        DVD_EntryLevelUser_Tracks_Set,
        DVD_Editor,
        DVD_Multiple_DVD_menus,
        DVD_Trim_button_thumbnail,
        Export_Codec_Support,
        Export_Export_to_Disk,
        Export_Export_to_Disk_Blu_ray_Disc,
        Export_Export_to_Disk_DVD,
        Export_Export_to_File_3GPP_DecodeEncode,
        Export_Export_to_File_XAVC,
        Export_Export_to_File_Audio_MP3_Encode,
        Export_Export_to_File_H_265,
        Export_Export_to_File_CineForm,
        Export_Export_to_Image_Sequence_,
        Export_Export_to_Image_GIF_Animated,
        General_Green_sheet,
        General_Project_imports_in_PS,
        General_ScoreFitter_in_PS,
        General_3D_Support,
        General_Advanced_stereoscopic_3D_workflow_MVC_prosumer,
        General_Combining_video_two_streams_to_one_S3D_stream,
        Import_Cloud,
        Import_Scan_for_assets,
        Import_Stop_motion,
        Import_Modes,
        Import_Metadata,
        ControlPannel_StorageLocation_DiscProjects,
        ControlPannel_StorageLocation_DiscMenus,
        Library_Full_Size_Library,
        Library_AddingManaging_Tags,
        Library_Smart_ArchiveRestore_of_Project_and_Used_Media,
        Library_Collections,
        Library_ProjectBins,
        Library_Filtering_by_Date,
        Library_Filtering_by_Tags,
        Library_List_view,
        Library_Make_New_Shortcut_to_Media,
        Library_Create_Media_Subclip,
        Library_Property_View,
        Library_Show_thumbnail_indicators,
        Library_Sub_Collections,
        Library_Upload_to_Cloud,
        Media_Editor_Compress_Adjust_Settings,
        Media_Editor_Disabling_Effects,
        Media_Editor_De_Esser_Presets,
        Media_Editor_De_Esser_Adjust_Settings,
        Media_Editor_Expand_Presets,
        Media_Editor_Expand_Adjust_Settings,
        Media_Editor_FX_CopyPaste,
        Media_Editor_Selective_Brightness_Saturation,
        Media_Editor_Image_Zoom,
        Media_Editor_Markers,
        Media_Editor_Navigator,
        Media_Editor_Audio_normalize,
        Media_Editor_WaveformFrequency_Toggle,
        Media_Editor_Zoom_Slider,
        Media_Editor_Audio_Audio_noise_removal,
        Media_Editor_FX_SoloComposite,
        Media_Editor_FX_Save_as_Effect_Composition,
        Media_Editor_TransitionsInOut,
        MenuItem_New_Disc,
        MenuItem_Disc_From_Movie,
        OpenProjectDialog_MovieProjects,
        OpenProjectDialog_DvdProjects,
        Plug_ins_3rd_Party_high_value_plug_ins_Red_Giant,
        Plug_ins_Allow_additional_plug_ins,
        Plug_ins_Braveren_Pinnacle_Plug_ins_all,
        Plug_ins_100_x_3rd_party_transitions_ProDad,
        Plug_ins_Scorefitter_Vol__1,
        Plug_ins_Scorefitter_Vol__2,
        Plug_ins_Creative_Pack_Vol__1,
        Timeline_6_Tracks,
        Timeline_24_12V12A_Tracks,
        Timeline_EntryLevelUser_Tracks_Set,
        Timeline_Unlimited_VideoAudio_Tracks,
        Timeline_Alternate_editing_modes_accesed_via_ALT_key,
        Timeline_FX_Filter_Operations__CopyPaste_to_another_clip_on_timeline,
        Timeline_Correction_Operations_CopyPaste_to_another_clip_on_timeline,
        Timeline_Save_as_Correction_Composition,
        Effects_Keyframes,
        Timeline_Audio_keyframing_in_track,
        Timeline_AudioDucking,
        Timeline_Markers,
        Timeline_Preview_window_Jog_wheel,
        Timeline_Timeline_in_Timeline,
        Timeline_Project_inside_Timeline,
        Timeline_Edit_modes,
        Timeline_Selection_Operations_Select_after_Playline,
        Timeline_Allow_second_trim_point_on_a_track,
        Timeline_Source_Preview_InsertToTimelineSendToTimeline,
        Timeline_Source_Preview_MarkInMarkOut_handling,
        Timeline_Source_Preview_SaveRestore_last_MIMO_settings,
        Timeline_Source_Preview_VA_toggle_button,
        Timeline_Preview_Marker_display,
        Timeline_Preview_Scrubber_time_code_detials,
        Timeline_Preview_Time_code_duration_display,
        Timeline_Preview_Time_code_position_display,
        Timeline_Preview_Dual_view_in_editing,
        Timeline_Preview_Trim_view_Single_display,
        Timeline_Navigator_view_in_timeline,
        Timeline_NavigatorMode_State_in_movie,
        Timeline_NavigatorMode_State_in_dvd,
        Timeline_Classic_clip_insert_simulation,
        Timeline_Tool_buttons_Trim,
        Timeline_Tool_buttons__Customize_tool_bar,
        Timeline_Tool_buttons__Dynamic_transition,
        Timeline_Tool_buttons_Create_Range,
        Timeline_Range_Operations,
        Timeline_Track_Copy,
        Timeline_Track_Move,
        Timeline_Track_Primary_track_selector,
        Timeline_Track__Protection,
        Timeline_Save_as_Effect_Composition,
        Timeline_Track_Track_FX,
        Timeline_Transition_Operations__CopyPaste_to_another_position,
        Timeline_Audio_Audio_mixer_Keyframe_Levels,
        Timeline_Audio_Audio_mixer__Pan,
        Timeline_Audio_Selection_Disband_Audio_Tracks,
        Timeline_Audio_Surround_mixing_Dolby_5_1,
        Titler_Add_motion_from_Upper_Library_,
        Titler_Animate_motions_picons_for_preview,
        Titler_Compact_Library,
        Titler_Group_Align,
        Titler_Group_layers,
        Titler_More_than_8_layers_allowed,
        Titler_My_Looks,
        Titler_Motion_Titles,
        Titler_Settings,
        Titler_Vector_shapes_w_editable_nodes,
        Titler_VideoPhoto_as_texture_in_text,
        Titler_Pan_scene_freely,
        Library_Triple_scoop_music,
        Library_Muserk_music,
        TrackTransparency,
        MotionTrack,
        MotionTrackWithFilterMask,
        FollowObjectsFeature,
        MorphingTransitionFeature,
        PaintEffectsFeature,
        LensCorrectionFeature,
        MatchColorFeature,
        ClipFitFeature,
        Timeline_34PointFeature,
        MediaEditorColorFeature,
        SeamlessTransition,
        ColorToneCurve,
        ColorWheels,
        ColorWaveForm,
        Color_SelectiveVectorScope,
        Color_Operations_CopyPaste,
        PanoramaTimeFreeze,
        BatchExport,
        MaskClipAndTrack,
        DynamicSplitScreenFeature,
        TimeRemap,
        KeyFramesFeature,
        Motion3DTrack,
        Nesting,
        MaskSaveLoad,
        ClipMask,
        MaskImportAsShape,
        AddObjectToMask,
        MaskFreeHandTool,
        DynamicRasterMaskShape,
        FaceMotionTrack,
        ClipBlendModes,
        ForceRegistration,
        TSMSupported,
        PremierSupported,
        PXL_FEATUREENUM_CUSTOM_PROJECT_FORMAT,
        // Features the editors ask for by name.
        AFPF_ZOOMwithCTRL,
        Assist360Enabled,
        AudioMix,
        BATCH_10346_Features,
        COMPOSITION_3D,
        CrossfadeResize,
        DualMode,
        DualModeSwitch,
        EffectComposition,
        EnableMoreThanThreeTracks,
        EnhancedEffectColoring,
        FAEPopkan,
        FEATURE_AME_CS,
        FEATURE_AME_HD_SKU,
        FEATURE_AME_LT,
        FEATURE_NAVIGATION_PLACEHOLDER,
        FEATURE_NESTED_TIMELINE,
        Feature3DProjects,
        FeatureMatrixSaveComposition,
        FeatureMusicPurchaseSupport,
        FeatureSmartMode,
        Feature_MatrixEditorLock,
        FxCopyPaste,
        FxCut,
        FxSaveAs,
        IsEnable3dTimeline,
        IsSupportSubscribeMusic,
        KeyFramesParameter,
        MatrixEffectZoomable,
        MediaExplorerComponentssup,
        MovieEditorMask,
        Movie_Editor_Support_Nest_Project,
        MultiLevelNavigator,
        MultiTrackVideoExpansion,
        MultiTracksBeyondPA8nlp,
        NRT_BROWSER_TO_TIMELINE_EDL,
        NRT_MTBIPOLAR,
        NRT_TIMELINE_TRACK_INSERT,
        Navigator,
        NavigatorSmartMode,
        NewReRender,
        ObjPanelMod,
        PFF_PreviewButtons,
        PIXIE_FEAT_178_CLIP_KEYFRAME_TIME,
        PIXIE_FEAT_66_FEATURE_MATRIX_EFFECT,
        PanAndZoom,
        PixieF360MultiResolutionphx,
        PixieFeature_ExtendedEffects,
        PixieFeatureenumCallOutTrackLockState,
        PixieFeatureenumSetInDualScreenMode,
        PixieFeatureenum_NextGenUserSettings,
        Pixie_CGP_Keyframes,
        Pixie_ExtendedFormatSelection,
        PxAppendtlsample_cpwzkk,
        PxDualwindow_dkdpxs,
        PxPreviewbuttons,
        PxTimecodeoperationsadd_fbjbxf,
        PxlMarkerPanel,
        SF_Multitrack,
        SeqRelCapCtrl,
        SoundStageAnchorPoints,
        SourceFrameRate,
        Stereo3D,
        Stereoscopic,
        StickyCaps,
        Timeline3DFormat,
        ToggleInOutMode,
        TransportCtlAllowed,
        TrimCaliper,
        TrimEditor,
        TrimMode,
        UseXDCamProxyMediaPackage,
        VAFT_EF_ALPHA_MATTE_CONTROLS,
        e360Effects,
        eAdjustTransitionRollAndRippleRibbonButton,
        eDualMonitorSource,
        eEffectsEffectSaveMenuItem,
        eGroupAsProject,
        eHideCutAllProperty,
        eKeyframeAnimation,
        kPixieAudioEditorAuditionVideoOnlyFeature,
        kPixieAudioEditorDeEsserFeature,
        kPixieAudioEditorLevelerFeature,
        ksExtractVocalsMatrixPreset,
        ksImageVariation,
        ksMasterImageMatte,
        ksSaveImageVariation,
        ksVideo360WOS,
        Tagging,
        AdvancedTaggingEdit,
        CanBinTaggingDrag,
        CanBinTaggingRename,
        AddProjectBinOperator,
        AddSysTagOperator,
        AssetInspector_TagAndMarkEditable,
        AVIDLABS_ASSET_TAGS,
        Feature_MB_ColumnViewTile,
        Feature_MB_SCRUBBER_Options,
        Feature_MB_ScenesCreateClip,
        Feature_MB_TagColumn,
        FuturePixie_ScanCreateScenes,
        Insert_S3dTo2d,
        Metadatainspector_card_3dtype_panel,
        OperatorTools,
        PT_1365,
        RowMetadata,
        Smart_Categorization,
        DataIO__FileImporter,
        Pixie_Feature_RestrictTransferManagerWatchFolderSettingsTarget,
        PXF_NLETiming,
        Burn,
        DVD,
        DVDOpenMenu,
        DontAllowAddDetailInLook,
        DynamicTrimModeToggle,
        EDIT_UI_MASK,
        ENABLE_TITLER_BACKGROUND_MATTE_FUNCTION,
        EnableMediaClipInFillDetailsOfTextLayers,
        FeaturePixHalo,
        FeaturePixTTDVD,
        FeaturePixTTMenus,
        GFDesktopEditorSupport,
        MT_SplitGraph_KeyframeEditing,
        MediaTrimType,
        PIXIE_FEATURE_TITLER_OBJECT_DRAG_UI,
        PIXIE_UI_BACKGROUND,
        PIXIE_UI_STEREOSCOPIC,
        PIX_UI_Player2,
        PIX_Video3_HD_Option_Feature,
        PixieFeatureCanBraverenAM,
        PixieFeatureCanFCP,
        PixieFeatureHDSKU,
        SDTONUMIEXPORT,
        STEREOSCOPIC_EDITING,
        StereoHW,
        TITLE_MOTION_EDITOR,
        TabSourceTimeline,
        ePixieFtr_EnhancedMultiLayer,
        ePixieFtr_MediaLayers,
        f5432897,
        kDontCheckBetaExpiration,
        pixie_Adaptive_UI,
        sceneDetect_Enable,
        /// <summary>
        /// Value 336, one past the final feature.
        /// </summary>
        Nicholson_LastFeature,
        /// <summary>
        /// Other names of the features above, by which callers ask for them: each shares its
        /// feature's value.
        /// </summary>
        VHS = Import_Scan_for_assets,
        StopMotion = Import_Stop_motion,
        StopMotion_Enable = Import_Stop_motion,
        Cloud = Import_Cloud,
        EXPORT_CINEFORM = Export_Export_to_File_CineForm,
        MultipleDvdMenus = DVD_Multiple_DVD_menus,
        LibraryFilteringByTags = Library_Filtering_by_Tags,
        Collections = Library_Collections,
        UI_SHOW_MEDIA_BROWSER_FULL_SIZE = Library_Full_Size_Library,
        PurchaseableTripleScoopMusic = Library_Triple_scoop_music,
        FEATURE_PURCHASE_TRIPLE_SCOOP_MUSIC = Library_Triple_scoop_music,
        PurchaseableMuserkMusic = Library_Muserk_music,
        FEATURE_PURCHASE_MUSERK_MUSIC = Library_Muserk_music,
        ksMusicTrackDeEsserMatrixPreset = Media_Editor_De_Esser_Presets,
        ksMusicTrackExpandMatrixPreset = Media_Editor_Expand_Presets,
        kPixieAudioEditorMarkersFeature = Media_Editor_Markers,
        ksWaveformStatistics = Media_Editor_WaveformFrequency_Toggle,
        kPixieAudioEditorGraphEditorModeFeature = Media_Editor_WaveformFrequency_Toggle,
        ksDenoiserMatrixPreset = Media_Editor_Audio_Audio_noise_removal,
        kPixieAudioEditorDeNoiseFeature = Media_Editor_Audio_Audio_noise_removal,
        MatrixSaveComposition = Media_Editor_FX_Save_as_Effect_Composition,
        kPixieAudioEditorSaveEffectComposition = Media_Editor_FX_Save_as_Effect_Composition,
        eAudioDuckingShowContextMenuItem = Timeline_AudioDucking,
        TimelineMarking = Timeline_Markers,
        FID_CHECK_TIMELINE_MARKERS = Timeline_Markers,
        InsertToTimeline = Timeline_Source_Preview_InsertToTimelineSendToTimeline,
        ePixieFtr_Align = Titler_Group_Align,
        TITLE_EDITOR_GROUP_COMMANDS__17 = Titler_Group_layers,
        ePixieFtr_UnlimitedTitleLayers = Titler_More_than_8_layers_allowed,
        LooksFeatureAvailable = Titler_My_Looks,
        eMotionTrackRibbonButton = MotionTrack,
        MatchColor = MatchColorFeature,
        SelectiveVectorScope = Color_SelectiveVectorScope,
        PixieFeature_DynamicSplitScreen = DynamicSplitScreenFeature,
        TimeRemapping = TimeRemap,
        eMotion3DTrackRibbonButton = Motion3DTrack,
        Nest = Nesting,
    }

    /// <summary>
    /// Contract for the licence and activation handler. Init reports success as a bool, and
    /// Shutdown undoes it. Reading IsBetaExpired can show a dialog, so the getter has a side
    /// effect. ShowPixieDialog blocks until the dialog closes and its return value is deprecated.
    /// PixieDialogClosed is raised when a dialog closes. UpdateDbRecordStatus is meant to run once,
    /// when a project loads. IsCodecEnabled and IsFeatureEnabled both take PixieFeatureenum, where
    /// the codec values are those below Nicholson_LastCodec.
    /// </summary>
    public interface IPixieHandler : IPublicInterface
    {
        /// <summary>
        /// Initializes the Pixie.
        /// </summary>
        /// <returns>True if success, false otherwise.</returns>
        bool Init();

        /// <summary>        
        /// Uninitializes the Pixie.
        /// </summary>
        void Shutdown();
        
        /// <summary>
        /// Gets if Pixie is registered.
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets the Pixie SKU.
        /// </summary>
        ElromexTools.PixieSKUCode SKU { get; }

        /// <summary>
        /// Gets the Pixie SKU name.
        /// </summary>
        string SKUName { get; }

        /// <summary>
        /// Gets wether Pixie is in beta and expired or not.
        /// <ul>
        /// <li>If Pixie is not in beta, it should always return false.</li>
        /// <li>If Pixie is in beta and is expired, it should return true and show a beta expired dialog.</li>
        /// <li>If Pixie is in beta and is not expired, it should return false.</li>
        /// </ul>
        /// </summary>
        bool IsBetaExpired { get; }

        /// <summary>
        /// Gets the beta period.
        /// </summary>
        string BetaPeriod { get; }

        /// <summary>
        /// Gets the number of trial days left.
        /// </summary>
        int TrialDays { get; }

        /// <summary>
        /// Shows the selected dialog
        /// <br/>It is a blocking call (it does not return until the dialog is closed)
        /// <br/> The return value is deprecated
        /// </summary>
        /// <returns>If a registration was required, return true if it cannot be done.</returns>
        bool ShowPixieDialog(ElromexTools.PixieDialogType dialog);

        /// <summary>
        /// An event used to notify if one dialog was closed
        /// </summary>
        event Action<bool> PixieDialogClosed;

        /// <summary>
        /// Determines if a given codec is enabled.
        /// </summary>
        /// <param name="codec">Codec value.</param>
        /// <returns>true if enabled, false otherwise.</returns>
        bool IsCodecEnabled(ElromexTools.PixieFeatureenum codec, bool silent);

        /// <summary>
        /// Determines if a given feature is eneabled.
        /// </summary>
        /// <param name="f">Enabled value.</param>
        /// <returns>true if enabled, false otherwise.</returns>
        bool IsFeatureEnabled(ElromexTools.PixieFeatureenum f);

        /// <summary>
        /// Returns current build number.
        /// </summary>
        /// <returns>Build number.</returns>
        System.Version GetBuildNumber();

        /// <summary>
        /// Updates creative element status (UI, engine/FX) information that is saved on the product (flyweight).
        /// </summary>
        /// <param name="engGUID">Engine element GUID.</param>
        /// <param name="fxGUID">FX element GUID.</param>
        /// <param name="uiGUID">UI element GUID.</param>
        /// <returns>true if success, false otherwise.</returns>
        bool UnlockCreativeElement(Guid engGUID, Guid fxGUID, Guid uiGUID);

        /// <summary>
        /// Updates library element status that is saved on the product (flyweight).
        /// </summary>
        /// <param name="guid">Library element GUID.</param>
        /// <param name="selection">Selected group in the Library element GUID.</param>
        /// <returns>true if success, false otherwise.</returns>
        bool UnlockLibraryElement(Guid guid, List<Guid> selection);

        /// <summary>
        /// Clears cached song information used by the license manager.
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Updates wether it is secure to store creative element info in db (in the flyweight).
        /// Should only be used once, when loading a project.
        /// </summary>
        void UpdateDbRecordStatus();
    }
}
