/*
 * Moves a full-screen window onto the monitor chosen by the preview settings once it has loaded,
 * and pushes its IsFullScreen flag to its data context. With one monitor, no IPreviewSettings
 * service or no matching screen, the window stays where WPF placed it.
 */
using System;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Braveren.AppFramework.WPF;
using Screen = System.Windows.Forms.Screen;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class FullScreenWindow : Window
	{
        public static readonly DependencyProperty IsFullScreenProperty = DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(FullScreenWindow), new UIPropertyMetadata(true));
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern bool MoveWindow(IntPtr hwnd, int x, int y, int width, int height,bool repaint);

		public FullScreenWindow()
		{
			InitializeComponent();
			this.Loaded += FullScreenWindowLoaded;

			System.Windows.Data.Binding binding = new System.Windows.Data.Binding();

			binding.Path = new PropertyPath("IsFullScreen");
            // OneWayToSource with no explicit source writes this window's IsFullScreen, true by
            // default, into the IsFullScreen property of the DataContext.
            binding.Mode = BindingMode.OneWayToSource;
            SetBinding(FullScreenWindow.IsFullScreenProperty, binding);
		}

        private void FullScreenWindowLoaded(object sender, RoutedEventArgs e)
        {
			//force mode right here
			Screen[] sc;
			sc = System.Windows.Forms.Screen.AllScreens;
			Screen screen = null;
			// The while serves only as a block that break can leave: every path ends in a break on
			// the first pass, and nothing runs with a single monitor.
			while (sc.Length > 1)
			{
				IPreviewSettings settings = PublicInterface.Get<IPreviewSettings>();
				if (settings == null)
					break;
				ShowVideoPreviewMode mode = settings.GetVideoPreviewMode();
				if (mode == ShowVideoPreviewMode.SameAsApp)
					screen = Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
				else if (sc.Length == 2 && mode == ShowVideoPreviewMode.OtherThanApp)
				{
					// OtherThanApp only applies with exactly two screens: it picks whichever screen
					// does not hold the main window.
					screen = Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
					if (sc[0].DeviceName == screen.DeviceName)
						screen = sc[1];
					else
						screen = sc[0];
				}
				else
				{
					// Any mode not handled above, including OtherThanApp with three or more
					// screens, keeps select at 0 and lands on the primary screen.
					int select = 0;
					if (mode == ShowVideoPreviewMode.SecondMonitor)
					{
						select = 1;
						if (sc.Length < 2)
							break;
					}
					if (mode == ShowVideoPreviewMode.ThirdMonitor)
					{
						select = 2;
						if (sc.Length < 3)
							break;
					}
					if (mode == ShowVideoPreviewMode.FourthMonitor)
					{
						select = 3;
						if (sc.Length < 4)
							break;
					}
					// Counts non-primary screens from 1 and skips the primary, so SecondMonitor
					// means the first non-primary screen in AllScreens order.
					int j = 0;
					int screenCount = 1;
					// With AllScreens [primary P, B, C] and ThirdMonitor (select 2), P is skipped,
					// B gets count 1, C gets count 2 and is chosen.
					while (j < sc.Length)
					{
						if (sc[j].Primary)
						{
							if (select == 0)
							{
								screen = sc[j];
								break;
							}
							j++;
							continue;
						}
						if (screenCount == select)
						{
							screen = sc[j];
							break;
						}
						j++;
						screenCount++;
					}
				}

				if (screen == null)
					break;
				// The handle is read in Loaded, once it exists; MoveWindow takes the Forms screen
				// bounds in pixels.
				IntPtr hWnd = new WindowInteropHelper(this).Handle;
				FullScreenWindow.MoveWindow(hWnd,screen.Bounds.Left,screen.Bounds.Top,screen.Bounds.Width,screen.Bounds.Height,true);
				break;
			}
		}

        public bool IsFullScreen
        {
            get
            {
                return (bool)GetValue(IsFullScreenProperty);
            }
            set
            {
                SetValue(IsFullScreenProperty, value);
            }
        }
	}
}
