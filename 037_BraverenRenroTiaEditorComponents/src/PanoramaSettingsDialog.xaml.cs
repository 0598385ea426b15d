/*
 * Modal dialog for editing a PanoramaSettings. RunDialog copies Linear and Duration into the
 * dialog, shows it over the main window, and writes them back only when OK sets DialogResult to
 * true. The window is its own DataContext, so the paired IsLinearKeyframe and IsDurationKeyframe
 * properties drive the two keyframe options through PropertyChanged. The Duration box is filtered
 * while typing, reformatted to one decimal when it loses focus, and stepped by 0.1 with the
 * buttons. Parsing uses the current culture's decimal separator and falls back to 0.5.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Globalization;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class PanoramaSettingsDialog : BraverenWindow, INotifyPropertyChanged
	{
		private static double DefaultDuration = 0.5;

		public PanoramaSettingsDialog()
		{
			this.DataContext = this;
			this.InitializeComponent();
		}

		public static PanoramaSettings RunDialog(PanoramaSettings settings)
		{
			PanoramaSettingsDialog dialog = new PanoramaSettingsDialog();
			dialog.Owner = Application.Current.MainWindow;
			dialog.IsLinearKeyframe = settings.Linear;
			
			// Shows one decimal in the current culture, so 2 displays as 2.0, or 2,0 where the
			// comma is the separator.
			dialog.Duration.Text = string.Format("{0:0.0}", settings.Duration);

			bool? result = dialog.ShowDialog();
			// ShowDialog returns false or null on Cancel or close; the same object is returned
			// either way, unchanged in those cases.
			if (result == true)
			{
				settings.Linear = dialog.IsLinearKeyframe;
				settings.Duration = dialog.GetDuration();
			}

			return settings;
		}

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private bool _IsLinearKeyframe;

		public bool IsLinearKeyframe
		{
			get
			{
				return _IsLinearKeyframe;
			}
			set
			{
				if (_IsLinearKeyframe != value)
				{
					_IsLinearKeyframe = value;
					this.OnPropertyChanged("IsLinearKeyframe");
					// IsDurationKeyframe is derived from this flag, so it is announced too
					// whenever the flag flips.
					this.OnPropertyChanged("IsDurationKeyframe");
				}
			}
		}

		public bool IsDurationKeyframe
		{
			get
			{
				return !IsLinearKeyframe;
			}
			set
			{
				IsLinearKeyframe = !value;
			}
		}

		private void OnPropertyChanged(string PropertyName)
		{
			if (null != this.PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lets partial entries stand while typing: "-", empty, the lone separator, or minus plus
        /// separator. Any other text that is not an optional minus, digits, at most one separator
        /// and digits is replaced by 0.5 in current-culture format, with the caret at its end.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string ds = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                string text = tb.Text;
                if (text == "-" || text == string.Empty || text == ds || text == "-" + ds)
                {
                    return;
                }
                else if (!Regex.IsMatch(text, @"^[-]?\d*(\" + ds + @")?\d*$"))
                {
                    string value = string.Format("{0:0.0}", DefaultDuration);
                    tb.Text = value;
                    tb.Select(value.Length, 0);
                }

            }
        }
        /// <summary>
        /// Normalizes to one decimal, so 1.27 becomes 1.3; empty or partial text becomes 0.5.
        /// </summary>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox != null)
            {
                string text = string.Format("{0:0.0}", GetTextBoxValue(textbox));
                textbox.Text = text;
                textbox.Select(text.Length, 0);
            }
        }

        private void OnIncrease(object sender, RoutedEventArgs e)
        {
            // Increase has no upper bound. Decrease clamps at 0, so 0.05 minus 0.1 shows 0.0.
            double value = GetTextBoxValue(Duration) + 0.1;
            Duration.Text = string.Format("{0:0.0}", value);
        }

        private void OnDecrease(object sender, RoutedEventArgs e)
        {
            double value = GetTextBoxValue(Duration) - 0.1;
            if (value < 0)
            {
                value = 0;
            }
            Duration.Text = string.Format("{0:0.0}", value);
        }

        private double GetTextBoxValue(TextBox textbox)
        {
            string ds = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string text = textbox.Text;
            double result = DefaultDuration;
            if (Regex.IsMatch(text, @"^[-]?\d*(\" + ds + @")?\d*$") && text != ds && text != string.Empty && text != "-" && text != "-" + ds)
            {
                result = Convert.ToDouble(text);
            }
            return result;
        }

        public double GetDuration()
        {
            return GetTextBoxValue(Duration);
        }

    }
}
