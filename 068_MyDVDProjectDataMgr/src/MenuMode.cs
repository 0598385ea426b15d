namespace MyDVDProjectDataMgr
{
    public enum MenuMode
    {
        /// <summary>
        /// None is zero, so an unset MenuMode field defaults to it.
        /// </summary>
        None,
        MainMenu,
        ChapterMenu,
        // The names the template designer uses: no menu being edited, and the main menu.
        Normal_CH = None,
        Nav_CH = MainMenu
    }
}
