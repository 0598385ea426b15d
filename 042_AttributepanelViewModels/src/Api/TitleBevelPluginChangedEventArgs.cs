namespace Api
{
    /// <summary>
    /// Tells the bevel panel that a custom bevel plug-in was chosen or changed, at a keyframe time.
    /// </summary>
    public class TitleBevelPluginChangedEventArgs : TitleAttributeChangedEventArgs
    {
        public TitleBevelPluginChangedEventArgs(TitlePluginChangedEventArgs titlePluginChangedEventArgs, double keyframe)
            : base(TitleAttributeType.Bevel, keyframe)
        {
            TitlePluginChangedEventArgs = titlePluginChangedEventArgs;
        }

        public TitlePluginChangedEventArgs TitlePluginChangedEventArgs { get; private set; }
    }
}
