using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Keeps the position and size of a window in the program's settings, under the window's name.
    /// </summary>
    public static class WindowSettings
    {
        private const string TagPath = "WindowSettings";

        /// <summary>
        /// Gives the window its saved bounds; false when none were saved (or there are no settings).
        /// </summary>
        public static bool RestoreWindowBounds(Window window, string name)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
            {
                return false;
            }
            double width = settings.ReadSettingDouble(TagPath, name + ".Width", 0.0);
            double height = settings.ReadSettingDouble(TagPath, name + ".Height", 0.0);
            if (width <= 0.0 || height <= 0.0)
            {
                return false;
            }
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = settings.ReadSettingDouble(TagPath, name + ".Left", 0.0);
            window.Top = settings.ReadSettingDouble(TagPath, name + ".Top", 0.0);
            window.Width = width;
            window.Height = height;
            return true;
        }

        /// <summary>
        /// Saves the window's bounds; of a maximized or minimized window, the bounds it returns to.
        /// </summary>
        public static void SaveWindowBounds(Window window, string name)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
            {
                return;
            }
            Rect bounds = window.WindowState == WindowState.Normal
                ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
                : window.RestoreBounds;
            settings.WriteSettingDouble(TagPath, name + ".Left", bounds.Left);
            settings.WriteSettingDouble(TagPath, name + ".Top", bounds.Top);
            settings.WriteSettingDouble(TagPath, name + ".Width", bounds.Width);
            settings.WriteSettingDouble(TagPath, name + ".Height", bounds.Height);
        }
    }
}
