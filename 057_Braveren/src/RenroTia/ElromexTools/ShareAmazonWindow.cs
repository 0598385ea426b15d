using System;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.ElromexTools
{
	/// <summary>
	/// Interaction logic for ShareAmazonWindow.xaml
	/// </summary>
	public partial class ShareAmazonWindow : Braveren.AppFramework.WPF.BraverenWindow
	{
		/// <summary>
		/// enum of dialog box control button
		/// </summary>
		public enum AskResult : int
		{
			None,
			No,
			Share
		}

		public AskResult _result;
		static readonly string Amazon_Pinnacle_Key = "HKEY_CURRENT_USER\\Software\\" + JalreVia.JalreViaRegPath + "\\Amazon_Pinnacle_25";

		/// <summary>
		/// Initializes a new instance of the ShareAmazonWindow class.
		/// </summary>
		public ShareAmazonWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Closed event, record the result for this share dialog
		/// </summary>
		/// <param name="e">event args</param>
		protected override void OnClosed(EventArgs e)
		{
			// Ticking the checkbox turns a plain close into No; Share is kept.
			if (NotDisplayButton.IsChecked == true && _result < AskResult.Share)
			{
				_result = AskResult.No;
			}

			switch (_result)
			{
				case AskResult.No:
					UEIPCS.UEIPAdapter.Trace("ShareAmazon", "Click No Thanks");
					break;
				case AskResult.Share:
					UEIPCS.UEIPAdapter.Trace("ShareAmazon", "Click Share On Amazon");
					break;
				case AskResult.None:
					UEIPCS.UEIPAdapter.Trace("ShareAmazon", "Share dialog box close");
					break;
				default:
					break;
			}

			SetCanShare(_result);

			base.OnClosed(e);
		}

		/// <summary>
		/// Close button click event
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The Event arguments.</param>
		private void OnCloseClick(object sender, System.Windows.RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		/// <summary>
		/// Share button click event
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The Event arguments.</param>
		private void OnShareClick(object sender, System.Windows.RoutedEventArgs e)
		{
			RateAmazonWindow.RateOnAmazon();
			_result = AskResult.Share;
			// Setting DialogResult closes the dialog, so OnClosed stores Share.
			this.DialogResult = true;
		}

		/// <summary>
		/// Save the user's result for Share
		/// </summary>
		/// <param name="result">User's result</param>
		static private void SetCanShare(AskResult result)
		{
			Microsoft.Win32.Registry.SetValue(Amazon_Pinnacle_Key, "AskShareResult", Convert.ToInt32(result));
		}

		/// <summary>
		/// Get whether the user clicked the "No thanks", and Whether it has been more than 10 days since the last time
		/// </summary>
		/// <returns>can share</returns>
		static private bool GetCanShare()
		{
			AskResult value = AskResult.None;
			Object valueObject = Microsoft.Win32.Registry.GetValue(Amazon_Pinnacle_Key, "AskShareResult", 0);

			if ((valueObject != null) && (valueObject is int))
			{
				value = (AskResult)valueObject;

			}

			// Any stored answer, No or Share, stops further share prompts.
			if (value != AskResult.None)
			{
				return false;
			}

			string oldTime = "";

			valueObject = Microsoft.Win32.Registry.GetValue(Amazon_Pinnacle_Key, "AskShareOpen", "");

			if ((valueObject != null) && (valueObject is System.String))
			{
				oldTime = (System.String)valueObject;
			}

			bool isOpen = oldTime.Length == 0;

			if (!isOpen)
			{
				// The time was written with the current culture's format, so parsing depends on
				// the same culture; a time that no longer parses is treated as long past.
				System.DateTime open;
				if (!System.DateTime.TryParse(oldTime, out open))
				{
					open = System.DateTime.MinValue;
				}
				System.TimeSpan time = System.DateTime.Now.Subtract(open).Duration();
				// Days counts whole days, so 10 days and 23 hours is still too soon; Duration
				// makes a clock set back count too.
				if (time.Days > 10)
				{
					isOpen = true;
				}
			}

			if (isOpen)
			{
				// The timestamp is written when the window is about to be shown, starting a new
				// interval of more than 10 days.
				Microsoft.Win32.Registry.SetValue(Amazon_Pinnacle_Key, "AskShareOpen", System.DateTime.Now.ToString());
			}

			return isOpen;
		}

		/// <summary>
		/// Determine whether users can be prompted to share, if so, display the share window
		/// </summary>
		static public void AskToShare()
		{
			if (GetCanShare())
			{
				ShareAmazonWindow window = new ShareAmazonWindow();
				window.DataContext = window;

				UEIPCS.UEIPAdapter.Trace("RateAmazon", "Rate dialog box open");

				window.ShowDialog();
			}
		}

	}
}
