namespace MontageTemplateEditor
{
    /// <summary>
    /// Parameter IDs of the geometry mask operator that carries a track's motion-track path.
    /// </summary>
    public enum GeometryMaskOperatorParameterIDs
    {
        /// <summary>
        /// The tracked path, keyed per point list.
        /// </summary>
        PathData = 1,

        /// <summary>
        /// The motion-track mode shown in the UI, an int read at time 0.
        /// </summary>
        PathDataForUI = 2
    }
}
