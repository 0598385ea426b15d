namespace MontageTemplateEditor
{
    /// <summary>
    /// Parameter indexes read from the property effect and the split-graph operator.
    /// </summary>
    public enum PropertyIndexes
    {
        /// <summary>
        /// The property effect's position parameter: every property parameter is keyed together,
        /// so its keyframes give the effect's keyframe times.
        /// </summary>
        Time = 1,

        /// <summary>
        /// The split-graph operator's graph ID.
        /// </summary>
        SplitGraph_ShapeIndex = 1,

        /// <summary>
        /// The split-graph operator's keyframes; parameter 2 carries the editing flag.
        /// </summary>
        SplitGraph_KeyFramesEnabled = 3
    }
}
