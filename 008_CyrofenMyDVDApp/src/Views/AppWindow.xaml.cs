using Cyrofen.MyDVDApp.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The main window: the menu bar, the work page and the busy ring. Its window messages go to
    /// the view model (the engine's job messages among them).
    /// </summary>
    public partial class AppWindow : Window
    {
        private readonly AppWindowViewModel _ViewModel;

        public AppWindow(AppWindowViewModel vm)
        {
            InitializeComponent();
            _ViewModel = vm;
            DataContext = vm;
            SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
            Loaded += (s, e) => _ViewModel.OnAppWndLoaded();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            _ViewModel.WndProc((uint)msg, wParam, lParam);
            return IntPtr.Zero;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = !_ViewModel.CanExitApplication();
            base.OnClosing(e);
        }
    }
}
