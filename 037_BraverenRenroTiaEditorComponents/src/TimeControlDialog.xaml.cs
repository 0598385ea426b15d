using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Interaction logic for TimeControlDialog.xaml
	/// </summary>
	public partial class TimeControlDialog : BraverenWindow
	{
		public TimeControlDialog() : base()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the panel measured wider than the window, the window is widened to fit it.
			// Otherwise the width goes back to the XAML value of 200.
			if (Width < TimeControlStackPanel.ActualWidth)
			{
				Width = TimeControlStackPanel.ActualWidth;
			}
			else
			{
				
				Width = 200;
			}

		}

		/// <summary>
		/// Shows the dialog centred on the mouse pointer and returns the entered time aligned to
		/// one frame at FrameRate. A zero entry becomes one frame. Cancel, closing the window or a
		/// negative time returns MTime.Unassigned. FrameRate must be nonzero because 1 / FrameRate
		/// is the frame length.
		/// </summary>
		public static MTime GetDuration(MTime duration, double FrameRate)
		{
			TimeControlDialog dlg = new TimeControlDialog();

			// Calculate the proper position needed.
			// We need to do no matter which Monitor the mouse pointer is currently on.
			Point mousePosition = Screen.PointToNormalizedScreen(Application.Current.MainWindow, Mouse.GetPosition(Application.Current.MainWindow));

			/*
			Why the Height + Width division by 2??????
			---------
			The most natural description of Left and Top coordinates is that they describe the point at the upper left corner of the window.
			That is how they are defined by the Win32 positioning API. 
			However WPF's Left and Top properties actually return (or position) the window at the position of an invisible reference point rather than the actual corner of the window's visible area.
			If the WindowStyle property is set to WindowStyle.None then the position reference point does coincide with the upper left corner of the window.
			However in any other window style the black border is actually part of the window however it is an invisible clickable border used for resizing and moving the window.
			Also, the window's window style may contain a title bar which adds additional height. Think of this black border and title bar as a wrapper around the window that is not part of the window but actually calculated into the dimensions of the window.
			This reference coordinate point is actually the upper left corner of the window before this wrapper area is applied. So you could say Left and Top really describe the coordinates of the window without wrapper, or the window stripped of the wrapper.
			*/
			dlg.Owner = Application.Current.MainWindow;
			// The window is not shown yet, so Width and Height are still the XAML 200 by 80. A
			// later widening in Window_Loaded does not re-centre the dialog.
			dlg.Left = mousePosition.X - (dlg.Width / 2);
			dlg.Top = mousePosition.Y - (dlg.Height / 2);
			dlg.timeControl.Time = duration;

			dlg.timeControl.FrameRate = FrameRate;

			DebugLog.Trace(RD.User, RD.MouseStats,
				"-------------------------TimeControlDialog---------------------------\n");

			DebugLog.Trace(RD.User, RD.MouseStats,
				"Mouse Position\n");
			DebugLog.Trace(RD.User, RD.MouseStats,
				string.Format("X={0}\n", mousePosition.X));
			DebugLog.Trace(RD.User, RD.MouseStats,
				string.Format("Y={0}\n", mousePosition.Y));
			DebugLog.Trace(RD.User, RD.MouseStats,
				"Dialog Start Position\n");
			DebugLog.Trace(RD.User, RD.MouseStats,
				string.Format("X={0}\n", dlg.Left));
			DebugLog.Trace(RD.User, RD.MouseStats,
				string.Format("Y={0}\n", dlg.Top));

			DebugLog.Trace(RD.User, RD.MouseStats,
				"Screen Resolution\n");
			DebugLog.Trace(RD.User, RD.MouseStats,
				string.Format("X={0}\n", Screen.FromPoint(mousePosition).Bounds.Width));
			DebugLog.Trace(RD.User, RD.MouseStats,
				string.Format("Y={0}\n", Screen.FromPoint(mousePosition).Bounds.Height));
			DebugLog.Trace(RD.User, RD.MouseStats,
				"--------------------------------------------------------------------\n");

			if (dlg.ShowDialog() == true)
			{
				if (dlg.timeControl.Time > new MTime(0))
				{
					MTime newDuration = new MTime((double)dlg.timeControl.Time);

					//alignd to the sequence frame length
					newDuration.Align(1 / FrameRate);
					return newDuration;
				}
				else if (dlg.timeControl.Time == new MTime(0))
				{
					// Zero is treated as one frame, for example 1 / 25 = 0.04 s at 25 fps.
					MTime newDuration = new MTime(1 / FrameRate);
					//alignd to the sequence frame length
					newDuration.Align(1 / FrameRate);

					return newDuration;
				}
			}

			return MTime.Unassigned;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Only this button sets DialogResult to true. Any other way of closing leaves it
			// false.
			DialogResult = true;

		}

		private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
	}
}
