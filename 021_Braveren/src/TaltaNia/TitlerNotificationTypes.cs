namespace Braveren.TaltaNia
{
    public enum TitlerNotificationTypes
    {
        /// <summary>
        /// Values follow declaration order from zero, so new kinds belong just before Unknown, or
        /// stored numbers shift.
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
        /// <summary>
        /// Unknown is the highest value, not zero, unlike in TitlerObjectTypes.
        /// </summary>
        Unknown
    }
}
