using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.ViewModels;
using Microsoft.Win32;
using System;
using System.Windows;

namespace Cyrofen.MyDVDApp.Interfaces
{
    /// <summary>
    /// MagicDVD is 0, so a default ViewMode is MagicDVD. The other members follow as 1 and 2.
    /// </summary>
    public enum ViewMode
    {
        MagicDVD = 0,
        AdvancedDVDMaker,
        TemplateDesigner,
    }

    public delegate void ProjectEventHandler();

    public delegate void DVDMenuEditorMouseEventHandler(IntPtr wParam, IntPtr lParam);

    public delegate void DVDMenuTreeSelectedNodeChangedHandler(UEDVDMenuTreeItemData selectedNode, UEDVDMenuTreeItemData newTitlenode, UEDVDMenuTreeItemData oldTitleNode, UEDVDMenuTreeItemData newChapterMenuNode, bool isChapterMenuNode);

    /// <summary>
    /// The same args object is passed to the handler. Cancel starts as false, so the exit goes
    /// ahead unless a handler sets it to true.
    /// </summary>
    public delegate void QueryAppCanCloseEventHandler(QueryAppCanCloseEventArgs args);

    public class QueryAppCanCloseEventArgs: EventArgs
    {
        public bool Cancel { get; set; }
    }

    public sealed class USBDiskChangedEventArgs : EventArgs
    {
        /// <summary>
        /// True means the drive arrived and false means it was removed. USBDiskDriveLetter is a
        /// bare drive letter only.
        /// </summary>
        public bool USBDiskArrived { get; set; }

        public char USBDiskDriveLetter { get; set; }
    }

    public interface IApplicationController
    {

        void NotifyExitingApplication();

        bool CanExitApplication();
        /// <summary>
        /// Ask to exit the application
        /// </summary>
        void ExitApplication();

        /// <summary>
        /// Notity that the application is exiting.
        /// </summary>
        event EventHandler AppExiting;

        /// <summary>
        /// Notify other modules there is a operation to exit the application is called, you should handle this event to check the internal states to decide the application can be exit or not.
        /// </summary>
        event QueryAppCanCloseEventHandler QueryAppCanClose;

        //Notify that the computer is going to suspend (sleep, hibernate, etc)
        event EventHandler Suspending;
        void OnSuspending();

        //The OS completed restore after a resume (often by user input signal)
        //Notify that a resume automatic or manual has been initiated so we can prepare controls and dismantle anything if needed
        event EventHandler OperationSystemResumed;
        void OnOperationSystemResumed();

        //Notifies the app of a session or desktop change
        event SessionSwitchEventHandler SessionSwitch;

        bool IsBlockingSleep { get; set; }
        /// <summary>
        /// When the aspect ration setting is 16x9, this global setting will be true, otherwise the 4x3. All newly created dvd project use this as its aspect ratio.
        /// </summary>
        bool DefaultProjectAspectIs16x9 { get; set; }

        /// <summary>
        /// theme using across the app when changing the setting menu 
        /// </summary>
        string DefaultProjectTheme { get; set; }

        string AppRootPath { get; }
      

        /// <summary>
        /// Determines whether the screensaver is allowed or not to run at that particular moment. Screensaver will not be launched if the screensaver property is set to false
        /// </summary>
        bool IsScreenSaverAllowed { get; }

        void RemoteDesktopPrompt(bool exit);

        void ShowTechSupport();

        void ShowFeedback();

        void CheckForUpdates();

        void RegisterApplication();

        IWindowService WindowService { get; }

        IViewManager ViewManager { get; }

        string GetStringResource(string name);

        Window GetAppWnd();

        /// <summary>
        /// Settings are stored as untyped objects. Callers of GetSetting must cast the result back
        /// to the type that was stored.
        /// </summary>
        void PutSetting(string name, Object value);

        Object GetSetting(string name);

        void NotifyProjectChanged();

        event EventHandler OnDVDProjectChanged;

        void NotifyProjectReloaded();

        event ProjectEventHandler OnProjectReloaded;

        void NotifyProjectClosed();

        event ProjectEventHandler OnProjectClosed;

        event DVDMenuEditorMouseEventHandler DVDMenuEditorMouseEvent;

        event DVDMenuEditorMouseEventHandler TemplateDesignerEditorMouseEvent;

        void NotifyDVDMenuEditorMouseEvent(IntPtr wParam, IntPtr lParam);

        event EventHandler AppWndLoadedEvent;

        void NotifyAppWndLoaded();

        event EventHandler<USBDiskChangedEventArgs> DeviceChangedEvent;

        /// <summary>
        /// Raises DeviceChangedEvent, with the two arguments copied into USBDiskChangedEventArgs.
        /// </summary>
        void NotifyDeviceChangedEvent(bool bDeviceArrived, char driveLetter);

        event DVDMenuTreeSelectedNodeChangedHandler OnDVDMenuTreeSelectedNodeChanged;

        /// <summary>
        /// isChapterMenuNode defaults to false. C# optional values are compiled into each call
        /// site, so changing the default here only affects callers that are recompiled.
        /// </summary>
        void NotifyDVDMenuTreeSelectedNodeChangedHandler(UEDVDMenuTreeItemData selectedNode, UEDVDMenuTreeItemData newTitleNode, UEDVDMenuTreeItemData oldTitleNode, UEDVDMenuTreeItemData newChapterMenuNode, bool isChapterMenuNode = false);

        void SwitchView(ViewMode mode);

        void EnableAppWnd(bool enableViewContainer, bool enableMenuBar, bool displayAnimation);

        bool IsAppBusyNow();

        /// <summary>
        /// Sets the busy text, if empty, will restore to the default busty text.
        /// </summary>
        /// <param name="strMessageText">The setting info text</param>
        void SetAppWindowBusyText(string strMessageText = "");

        /// <summary>
        /// The empty default is likewise compiled into each call site.
        /// </summary>
        void SetAppWindowTitleText(string strTitleText = "");

        void ImportThemeFile(string strFileName);

        void StartAutoSave();

        void PauseAutoSave();  

        bool ShowProjectSelectionPage { get; set; }

        MyDVDProjectType LastProjectType { get; set; }

        ViewMode LastWorkPageView { get; set; }

        ViewMode CurrentWorkPageView { get; }

        string LastOpenedOrSavedProject { get; set; }
    }

    /// <summary>
    /// Views come back as object, so callers cast them to the concrete view type.
    /// </summary>
    public interface IViewManager
    {
        object GetView(ViewMode mode);

        ViewModelBase GetViewModel(ViewMode mode);
    }
    public interface IWindowService
    {
        bool IsShowing(string winName);

        /// <summary>
        /// The args array is passed on to the named dialog. The nullable result follows the WPF
        /// ShowDialog style.
        /// </summary>
        bool? ShowDialog(string winName, params object[] args);

        bool? ShowDialog(string winName, ViewModelBase vm, params object[] args);

        void CloseDialog(string winName);

        void CloseDialog(string winName, bool? result);

        void ShowWindow(string winName);

        void ShowWindow(string winName, ViewModelBase vm);

        void CloseWindow(string winName);

        void AutoHideWindow(string winName);
    }
}
