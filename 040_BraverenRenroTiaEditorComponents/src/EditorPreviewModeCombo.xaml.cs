/*
 * Provides a split button for choosing the preview compositing mode: the main button toggles
 * between SourceAndBackground and a remembered solo mode, and the arrow opens a menu that picks
 * which solo mode is remembered. btn.State mirrors the mode, with 0 for SourceAndBackground and 1
 * for any solo mode, and the arrow is visible only in state 1. Each real mode change runs
 * CompositeCommand with the new mode when the command is set and allows it.
 */
using System.Windows;
using System.Windows.Controls;

using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System.ComponentModel;


namespace Braveren.RenroTia.EditorComponents.Util
{
	/// <summary>
	/// Interaction logic for EditorPreviewModeCombo.xaml
	/// </summary>
	public partial class EditorPreviewModeCombo : UserControl, INotifyPropertyChanged
	{
		public EditorPreviewModeCombo()
		{
			this.InitializeComponent();
			btn.State = 0;
		}

		private ModelCommand _CompositeCommand = null;
		public ModelCommand CompositeCommand
		{
			get { return _CompositeCommand; }
			set
			{
				if (_CompositeCommand != null)
				{
					_CompositeCommand = null;
				}
				_CompositeCommand = value;
			}
		}

		private SoloContextMode _PreviewCompositingMode = SoloContextMode.SourceAndBackground;
		public SoloContextMode PreviewCompositingMode
		{
			get { return _PreviewCompositingMode; }
			// Setting the current value again does nothing: it neither updates the button nor
			// sends the command.
			set
			{
				if (_PreviewCompositingMode != value)
				{
					_PreviewCompositingMode = value;

					btn.State = _PreviewCompositingMode == SoloContextMode.SourceAndBackground ? 0 : 1;
					arrow.Visibility = _PreviewCompositingMode == SoloContextMode.SourceAndBackground ? Visibility.Hidden : Visibility.Visible;

					//
					// Send the appropriate command
					//
					if(_CompositeCommand != null && _CompositeCommand.CanExecute(_PreviewCompositingMode))
					{
						_CompositeCommand.Execute(_PreviewCompositingMode);
					}
				}
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		//----------------------------------------------------------------------

		private void OnPropertyChanged(string propname)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propname));
			}
		}

		private void btn_Click(object sender, RoutedEventArgs e)
		{
			// State 0 applies the remembered solo mode. State 1 saves the current mode so it can
			// be restored later, then goes back to SourceAndBackground.
			switch (btn.State)
			{
				case 0: // Composite
					PreviewCompositingMode = _SelectedSoloMode;
					break;
				case 1: // NON-Composite
					_SelectedSoloMode = PreviewCompositingMode;
					PreviewCompositingMode = SoloContextMode.SourceAndBackground;
					break;
			}
		}

		private SoloContextMode _SelectedSoloMode;

		/// <summary>
		/// The four menu handlers record their mode and apply it at once only while the button is
		/// in state 1; in state 0 the choice waits for the next button click.
		/// </summary>
		private void SoloComposite_Click(object sender, RoutedEventArgs e)
		{
			_SelectedSoloMode = SoloContextMode.Solo;
			if (btn.State == 1)
			{
				PreviewCompositingMode = _SelectedSoloMode;
			}
		}

		private void Solo_Click(object sender, RoutedEventArgs e)
		{
			_SelectedSoloMode = SoloContextMode.Track;
			if (btn.State == 1)
			{
				PreviewCompositingMode = _SelectedSoloMode;
			}
		}

		private void TrackComposite_Click(object sender, RoutedEventArgs e)
		{
			_SelectedSoloMode = SoloContextMode.TrackAndBackground;
			if (btn.State == 1)
			{
				PreviewCompositingMode = _SelectedSoloMode;
			}
		}

		private void Track_Click(object sender, RoutedEventArgs e)
		{
			_SelectedSoloMode = SoloContextMode.All;
			if (btn.State == 1)
			{
				PreviewCompositingMode = _SelectedSoloMode;
			}
		}

		private void arrow_Click(object sender, RoutedEventArgs e)
		{
			cm.IsOpen = !cm.IsOpen;
		}

		private void cm_Opened(object sender, RoutedEventArgs e)
		{
			// Checks only the menu item that matches the current mode, so in SourceAndBackground
			// none is checked.
			SoloComposite.IsChecked = PreviewCompositingMode == SoloContextMode.Solo;
			Solo.IsChecked = PreviewCompositingMode == SoloContextMode.Track;
			Track.IsChecked = PreviewCompositingMode == SoloContextMode.All;
			TrackComposite.IsChecked = PreviewCompositingMode == SoloContextMode.TrackAndBackground;

			cm.PlacementTarget = btn;
			cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
		}
	}
}
