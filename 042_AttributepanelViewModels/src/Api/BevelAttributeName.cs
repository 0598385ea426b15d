namespace Api
{
    /// <summary>
    /// The settings of a custom bevel plug-in; each name is the setting's key in the plug-in's data.
    /// </summary>
    public enum BevelAttributeName
    {
        Extrusion,
        Weight,
        Board,
        Depth,
        Precision,
        Front,
        Back,
    }
}
