namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The graph mode argument of the native GraphCalculate_MaskTools_SurroundFeather call for the
    /// brush graph (the gradient passes 3, the dropper 2 and 4).
    /// </summary>
    internal enum GraphCalculate_MaskTools_SurroundFeather_GraphMode
    {
        /// <summary>The feather around every stroke of the whole graph.</summary>
        OnAllGraph = 1,
    }
}
