namespace Braveren.AppFramework
{
    /// <summary>
    /// A debug user and level together, the way DebugUser names them.
    /// </summary>
    public struct DebugFlag
    {
        public readonly uint user;
        public readonly uint level;

        public DebugFlag(uint user, uint level)
        {
            this.user = user;
            this.level = level;
        }
    }
}
