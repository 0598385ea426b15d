namespace Braveren.TaltaNia
{
    public enum TitlerNotificationTypes
    {
        /// <summary>
        /// Values follow declaration order from zero; kinds added later follow Unknown with values
        /// of their own, so stored numbers do not shift.
        /// </summary>
        SceneChange,
        ObjectAdded,
        ObjectDeleted,
        ConnectionAdded,
        ConnectionRemoved,
        ConnectionMoved,
        ConnectionChanged,
        SelectSet,
        SelectClear,
        ParameterChange,
        LookCurrent,
        FontCurrent,
        CurvePointAdded,
        CurvePointRemoved,
        CurvePointCurrent,
        AddMotion,
        DeleteMotion,
        ChangeMotionDuration,
        ObjectTime,
        BackgroundChange,
        NaturalPosition,
        ObjectsLockedChange,
        ObjectsVisibleChange,
        TextChange,
        ShowSafeAreas,
        BackgroundAudioChanged,
        ObjectsCreated,
        /// <summary>
        /// An object's layer list changed.
        /// </summary>
        LayersChange,
        // The scene's duration changed.
        SceneDuration,
        // The IMG titler's notification kinds (009 CIRTTitler); TN_FocusFrame stays last, so
        // TN_FocusFrame + 1, which CIRTTitler gives an unknown kind, is Unknown.
        TN_Invalid,
        TN_TimeChanged,
        TN_LayerStyleChanged,
        TN_LayerPropertyChanged,
        TN_LayerDrawAsOpaqueChanged,
        TN_TabStopChanged,
        TN_LayerColorChanged,
        TN_TextAlignmentChanged,
        TN_TextStyleChanged,
        TN_SafeAreaChanged,
        TN_SelectionChanged,
        TN_AddRemoveObject,
        TN_PreferencesChanged,
        TN_MarginsChanged,
        TN_BoundingBoxSelChanged,
        TN_ClippingAreaChanged,
        TN_DragGrab,
        TN_DragDrop,
        TN_DragEnd,
        TN_ReflowFinish,
        TN_ZoomScroll,
        TN_ObjectPropertiesDirty,
        TN_UpdateOneProperty,
        TN_FocusFrame,
        /// <summary>
        /// Unknown is TN_FocusFrame + 1, not zero, unlike in TitlerObjectTypes.
        /// </summary>
        Unknown,

        // The IMG titler's spellings of three kinds above.
        TN_BackgroundChanged = BackgroundChange,
        TN_LayerTextChanged = TextChange,
        TN_VisibilityChanged = ObjectsVisibleChange,

        // An input's media changed; a title removed; the brackets around several changes, and an
        // unlocked change applied.
        INPUT_MEDIA_CHANGED = Unknown + 1,
        TITLE_REMOVED,
        kTitleNotificationStartMultipleChanges,
        kTitleNotificationEndMultipleChanges,
        kTitleNotificationApplyUnlockedChange
    }
}
