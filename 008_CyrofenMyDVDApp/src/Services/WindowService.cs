/*
 * Maps each window name to a window type in Open, sets its view model and arguments, puts it over
 * the visible main window and records it under its name until its Closed event fires. The Close
 * and Hide methods look a window up by name and do nothing for a name that is not open. Dialogs
 * block in ShowDialog, while ShowWindow returns at once.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.ViewModels;
using Cyrofen.MyDVDApp.Views;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Cyrofen.MyDVDApp.Services
{
    /// <summary>
    /// Opens the program's dialogs and windows by the names the view models use, each over the
    /// main window with the view model it is given, and closes them again by name.
    /// </summary>
    public class WindowService : IWindowService
    {
        /// <summary>
        /// An entry lives from Open until the window's Closed event, hidden windows included.
        /// </summary>
        private readonly Dictionary<string, Window> _OpenWindows = new Dictionary<string, Window>();

        private Window Open(string winName, ViewModelBase vm, object[] args)
        {
            Window wnd;
            // An unknown name throws before anything is recorded.
            switch (winName)
            {
                case "About": wnd = new AboutWindow(); break;
                case "DriveSelection": wnd = new DriveSelectionWindow(); break;
                case "PreviewMedia": wnd = new PreviewWindow(); break;
                case "PreviewProject": wnd = new PreviewProjectWindow(); break;
                case "ProjectSetting": wnd = new ProjectSettingWindow(); break;
                case "Setting": wnd = new SettingWindow(); break;
                case "Progress": wnd = new ProgressWindow(); break;
                default: throw new ArgumentException("No window is named " + winName, "winName");
            }
            wnd.DataContext = vm;
            // ShowWindow passes null here; ShowDialog passes its params array.
            wnd.Tag = args;
            // WPF throws when Owner is set to a window that has not been shown, hence the
            // IsVisible check.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                wnd.Owner = Application.Current.MainWindow;
            // Ties removal to Closed, so IsShowing turns false however the window is closed.
            wnd.Closed += (s, e) => _OpenWindows.Remove(winName);
            _OpenWindows[winName] = wnd;
            return wnd;
        }

        /// <summary>
        /// Also true for windows hidden by AutoHideWindow.
        /// </summary>
        public bool IsShowing(string winName)
        {
            return _OpenWindows.ContainsKey(winName);
        }

        public bool? ShowDialog(string winName, params object[] args)
        {
            // With no view model, the window's DataContext is null.
            return ShowDialog(winName, null, args);
        }

        public bool? ShowDialog(string winName, ViewModelBase vm, params object[] args)
        {
            // Blocks until the window closes and returns its DialogResult.
            return Open(winName, vm, args).ShowDialog();
        }

        public void CloseDialog(string winName)
        {
            Window wnd;
            if (_OpenWindows.TryGetValue(winName, out wnd))
                wnd.Close();
        }

        /// <summary>
        /// The result is what the dialog's ShowDialog returns.
        /// </summary>
        public void CloseDialog(string winName, bool? result)
        {
            Window wnd;
            if (_OpenWindows.TryGetValue(winName, out wnd))
                wnd.DialogResult = result;
        }

        public void ShowWindow(string winName)
        {
            ShowWindow(winName, null);
        }

        public void ShowWindow(string winName, ViewModelBase vm)
        {
            // Non-modal: returns as soon as the window is shown.
            Open(winName, vm, null).Show();
        }

        public void CloseWindow(string winName)
        {
            // The same as CloseDialog(winName); the window's Closed event removes its entry.
            CloseDialog(winName);
        }

        public void AutoHideWindow(string winName)
        {
            Window wnd;
            if (_OpenWindows.TryGetValue(winName, out wnd))
                wnd.Hide();
        }
    }
}
