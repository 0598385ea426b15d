/*
 * Edits one color as a whole Color and as separate red, green and blue channels, and keeps the two
 * views in step. Setting Color copies its channels into the channel fields, and setting any
 * channel rebuilds Color from all three. Each change raises PropertyChanged so bound controls
 * refresh. OK and Cancel only set DialogResult, which closes the window and tells the caller
 * whether to read Color.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Desktop.Control_Panel
{
	/// <summary>
	/// Interaction logic for ColorSettingDialog.xaml
	/// </summary>
	public partial class ColorSettingDialog : BraverenWindow, INotifyPropertyChanged
	{
		private Color _color;
		private uint _colorR;
		private uint _colorG;
		private uint _colorB;

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string name)
		{
			if (null != PropertyChanged)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public ColorSettingDialog()
		{
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		#region Property
		private void RefreshColor()
		{
			// FromRgb always gives a fully opaque color, and a channel above 255 makes
			// Convert.ToByte throw OverflowException.
			_color = Color.FromRgb(Convert.ToByte(_colorR), Convert.ToByte(_colorG), Convert.ToByte(_colorB));
			OnPropertyChanged("Color");
		}

		private void RefreshRGB()
		{
			// Writes the backing fields directly rather than through the channel setters, so
			// RefreshColor does not run and the two views cannot bounce updates back and forth.
			_colorR = _color.R;
			_colorG = _color.G;
			_colorB = _color.B;
			OnPropertyChanged("ColorR");
			OnPropertyChanged("ColorG");
			OnPropertyChanged("ColorB");
		}

		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				if (_color != value)
				{
					_color = value;
					OnPropertyChanged("Color");
					RefreshRGB();
				}
			}
		}

		public uint ColorR
		{
			get
			{
				return _colorR;
			}
			set
			{
				if (_colorR != value)
				{
					_colorR = value;
					OnPropertyChanged("ColorR");
					RefreshColor();
				}
			}
		}

		public uint ColorG
		{
			get
			{
				return _colorG;
			}
			set
			{
				if (_colorG != value)
				{
					_colorG = value;
					OnPropertyChanged("ColorG");
					RefreshColor();
				}
			}
		}

		public uint ColorB
		{
			get
			{
				return _colorB;
			}
			set
			{
				if (_colorB != value)
				{
					_colorB = value;
					OnPropertyChanged("ColorB");
					RefreshColor();
				}
			}
		}
		#endregion
	}
}
