namespace Braveren.TaltaNia
{
    public enum eAnchorType
    {
        /// <summary>
        /// Chapter is zero, so it is the default anchor kind.
        /// </summary>
        Chapter,
        Return,
        Mark,
        /// <summary>
        /// The disc's main entry (play all); a project with menus needs one.
        /// </summary>
        PlayAll
    }
}
