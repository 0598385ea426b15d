namespace Cyrofen.MyDVDApp.Models.DVDProject
{
    /// <summary>
    /// The kind of menu a new project starts with; the values are those of the project's menu Tag.
    /// </summary>
    public enum MyMenuType
    {
        menu_main = 0x01,
        menu_chapter = 0x02,
    }
}
