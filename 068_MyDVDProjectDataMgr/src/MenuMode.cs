namespace MyDVDProjectDataMgr
{
    public enum MenuMode
    {
        /// <summary>
        /// None is zero, so an unset MenuMode field defaults to it.
        /// </summary>
        None,
        MainMenu,
        ChapterMenu
    }
}
