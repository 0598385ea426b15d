/*
 * Menu tree node kinds as bit values, where navigation kinds combine bits.
 */
namespace Cyrofen.MyDVDApp.Models
{
    public enum UEDVDMenuTreeNodeType
    {
        UnKnownNode = 0x00000000,
        MenuNode = 0x00000001,
        NavigationNode = 0x00000002,
        /// <summary>
        /// 0x03 is MenuNode 0x01 with the NavigationNode bit 0x02 set.
        /// </summary>
        MenuNavigaionNode = 0x00000003,
        TitleNode = 0x00000004,
        TitleNavigationNode = 0x00000006,
        ChapterNode = 0x00000008,
        RootNode = 0x00000010,
        IntroNode = 0x00000020,
        ChapterMenuNode = 0x00000040,
        /// <summary>
        /// 0x42 is ChapterMenuNode 0x40 plus NavigationNode 0x02.
        /// </summary>
        ChapterNavigationNode = 0x00000042,
    }
}
