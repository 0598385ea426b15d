namespace Motion3DTrackEditor
{
    /// <summary>
    /// Parameter IDs of the motion layer effects: the identify of the source a slave follows and
    /// the tracked 2D path, as the model's Motion3DObjectIdentifyID and Motion3DObjectPathID.
    /// </summary>
    internal enum Motion3DLayerParamID
    {
        sourceIdentify = 4,
        Path = 5
    }
}
