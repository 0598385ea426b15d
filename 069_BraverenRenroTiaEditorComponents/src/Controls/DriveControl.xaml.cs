/*
 * Shows how full the drive holding a chosen folder is, and lets the user pick another folder.
 * Setting CurrentDirectory runs a change callback, whether the value comes from code, a binding or
 * the folder button. The callback recomputes ProgressValue as the drive's used space in whole
 * percent, or leaves it at 0 when the folder or drive cannot be read. The button handler opens a
 * shell folder dialog and writes the chosen path back to CurrentDirectory, which triggers the
 * callback again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Braveren.AppFramework.WPF.Shell;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for DriveControl.xaml
    /// </summary>
    public partial class DriveControl : UserControl
    {
        #region DepProperties

        /// <summary>
        /// The change callback fires only when the stored value actually differs, so assigning the
        /// same path again does not refresh the percentage.
        /// </summary>
        public static DependencyProperty CurrentDirectoryProperty  = DependencyProperty.Register("CurrentDirectory", typeof(string), typeof(DriveControl), new FrameworkPropertyMetadata((PropertyChangedCallback)CurrentDirectoryChangedCallback));
        public static DependencyProperty ProgressValueProperty     = DependencyProperty.Register("ProgressValue", typeof(double), typeof(DriveControl), new FrameworkPropertyMetadata(0.0));
        
        #endregion
        
        #region CLR props
        
        public string CurrentDirectory
        {
            get { return (string)GetValue(CurrentDirectoryProperty); }
            set { SetValue(CurrentDirectoryProperty, value); }
        }

        public double ProgressValue
        {
            get { return (double)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        #endregion
        
        public DriveControl()
        {
            InitializeComponent();
        }

    #region Dep Property Callbacks

    protected static void CurrentDirectoryChangedCallback(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
    {
        string directory = args.NewValue as string;
        DriveControl driveControl = (DriveControl)depObj;
        // The reset comes first so that every early exit below leaves the bar at 0: an empty,
        // relative or missing path, a path DriveInfo rejects, or a drive that is not ready.
        driveControl.ProgressValue = 0;

        if (!string.IsNullOrEmpty(directory) && 
            Path.IsPathRooted(directory) &&
            Directory.Exists(directory)) 
        {
            DriveInfo di;
            try { di = new DriveInfo(directory); }
            catch (ArgumentException) { return; }
            if (di.IsReady)
            {
                // Get used space
                //
                long used = di.TotalSize - di.TotalFreeSpace;
                //
                // Get free space
                //
                long free = di.TotalFreeSpace;
                // Example: TotalSize 500 GB with 125 GB free gives 375 GB used and 75.0 percent.
                // Convert.ToInt32 then rounds to a whole number before it is stored as a double.
                double percentageUsed = Convert.ToDouble(used) / Convert.ToDouble(di.TotalSize) * 100.0;
                driveControl.ProgressValue = Convert.ToInt32(percentageUsed);
            }
        }
    }

    #endregion


    #region Event handlers
    
    void OnChangeFolderClick(object sender, RoutedEventArgs args)
    {
        ShellFolderSelectDialog dlg = new ShellFolderSelectDialog();
        dlg.DetailsFlags = ShellFolderSelectDialog.BrowseInfoFlag.BIF_RETURNONLYFSDIRS | 
                           ShellFolderSelectDialog.BrowseInfoFlag.BIF_NEWDIALOGSTYLE | 
                           ShellFolderSelectDialog.BrowseInfoFlag.BIF_VALIDATE;
        // The window handle from the event args is passed to SetSelection so the dialog opens on
        // the current folder.
        dlg.OnInitialized += (ShellFolderSelectDialog o, ShellFolderSelectDialog.InitializedEventArgs e) =>
        {
            dlg.SetSelection(e.hwnd, CurrentDirectory);
        };

        // When the control is not inside a window, the dialog is shown without an owner handle.
        Window owner = Window.GetWindow(this);
        if (owner != null)
            dlg.HwndOwner = new WindowInteropHelper(owner).Handle;

        var result = dlg.ShowDialog();
        // Only a confirmed choice of an existing folder is stored; cancelling leaves
        // CurrentDirectory and the percentage unchanged.
        if (result == true && Directory.Exists(dlg.Path))
        {
            CurrentDirectory = dlg.Path;
        }
    }
    
    #endregion
    }
}
