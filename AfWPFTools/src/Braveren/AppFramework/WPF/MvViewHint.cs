namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What kind of view is asked for: an expert level and a configuration name that the view
    /// factories compare against.
    /// </summary>
    public struct MvViewHint
    {
        public MvExpertLevel level;
        public object config;

        public MvViewHint(MvExpertLevel level)
            : this(level, null)
        {
        }

        public MvViewHint(MvExpertLevel level, object config)
        {
            this.level = level;
            this.config = config;
        }

        public MvViewHint(int level, object config)
            : this((MvExpertLevel)level, config)
        {
        }
    }
}
