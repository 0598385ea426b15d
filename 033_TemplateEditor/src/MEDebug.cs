/*
 * Six public static on/off switches, all initialised to true, one for each editor panel: browser,
 * player, storyline, timeline, toolbar and navigator.
 */
using Braveren.AppFramework;
namespace TemplateEditor
{
    static class MEDebug
    {
        public static bool BrowserOn = true;
        public static bool PlayerOn = true;
        public static bool StorylineOn = true;
        public static bool TimelineOn = true;
        public static bool ToolBarOn = true;
        public static bool NavigatorOn = true;
    }
}
