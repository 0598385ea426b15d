/*
 * Code-behind for a corrections editing panel. It reads its TimelineMediaEditorModel from
 * DataContext on every access and forwards button, slider and text-box input to that model. It
 * listens to the model's PropertyChanged from Loaded until Unloaded. When CurEditCorrections
 * changes, it swaps the accordion's content and header templates and shows either the accordion or
 * the image inspector. The X and Y text boxes filter keystrokes and commit their value when they
 * lose focus, which pressing Enter forces; a value is kept only if it matches a two-decimal
 * pattern and lies strictly between 0 and 100, otherwise the box is reset to the model's value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Interaction logic for TimelineCorrectionsEditControl.xaml
	/// </summary>
	public partial class TimelineCorrectionsEditControl : UserControl
	{
		/// <summary>
		/// Amount added or subtracted per click of the up and down buttons in UpDown_Click.
		/// </summary>
		private const double _straightenAngleStep = 0.25;

		/// <summary>
		/// Upper clamp for the straighten angle in UpDown_Click; StraightenMinAngle is the lower
		/// clamp.
		/// </summary>
		public double StraightenMaxAngle
		{
			get { return 20;}
		}
		
		public double StraightenMinAngle
		{
			get { return -20;}
		}
		
		public TimelineCorrectionsEditControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Null whenever DataContext is not a TimelineMediaEditorModel, which is why every handler
		/// checks it before use.
		/// </summary>
		public TimelineMediaEditorModel Model
		{
			get
			{
				TimelineMediaEditorModel model = DataContext as TimelineMediaEditorModel;
				return model;
			}
		}
		
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (Model != null)
			{
				Model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);

				// The accordion is reset to its first item only while the model's FirstSwitchTime
				// flag is set; clearing the flag keeps later loads from overriding the current
				// selection.
				if (Model.FirstSwitchTime == true)
				{
					accordin.SelectedIndex = 0;
					Model.FirstSwitchTime = false;
				}
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (Model != null)
			{
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in UserControl_Loaded.
				Model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
			}
		}

		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (Model == null)
				return;

			// Copies the model's custom values into both text boxes and returns, so no other
			// branch runs for this notification.
			if (e.PropertyName == "InitCustomXYValue")
			{
				xTextBox.Text = $"{Model.CustomXValue}";
				yTextBox.Text = $"{Model.CustomYValue}";
				return;
			}

			if (e.PropertyName == "CurEditCorrections")
			{
				switch (Model.CurEditCorrections)
				{
					case TimelineMediaEditorModel.CorrectionsType.Straighten:
						accordin.ContentTemplate = this.FindResource("StraightenContentTemplate") as DataTemplate;
						accordin.ItemTemplate = this.FindResource("TimelineCorrectionsAccordionStraightenHeaderTemplate") as DataTemplate;
						break;
					case TimelineMediaEditorModel.CorrectionsType.RedEye:
						accordin.ContentTemplate = this.FindResource("RedEyeContentTemplate") as DataTemplate;
						accordin.ItemTemplate = this.FindResource("TimelineCorrectionsAccordionHeaderTemplate") as DataTemplate;
						break;
					case TimelineMediaEditorModel.CorrectionsType.Adjustments_Video:
						accordin.ContentTemplate = this.FindResource("AdjustmentsVideoContentTemplate") as DataTemplate;
						accordin.ItemTemplate = this.FindResource("TimelineCorrectionsAccordionHeaderTemplate") as DataTemplate;
						break;
					default:
						accordin.ContentTemplate = this.FindResource("PropertyContentTemplate") as DataTemplate;
						accordin.ItemTemplate = this.FindResource("TimelineCorrectionsAccordionHeaderTemplate") as DataTemplate;
						break;
				}

				// Crop and Straighten are edited in the image inspector, so the accordion is
				// hidden for them; Crop still gets PropertyContentTemplate from the default case
				// above. Every other type shows the accordion.
				if (Model.CurEditCorrections == TimelineMediaEditorModel.CorrectionsType.Crop ||
					Model.CurEditCorrections == TimelineMediaEditorModel.CorrectionsType.Straighten)
				{
					accordin.Visibility = Visibility.Collapsed;
					ImgInspector.Visibility = Visibility.Visible;
				}
				else
				{
					accordin.Visibility = Visibility.Visible;
					ImgInspector.Visibility = Visibility.Collapsed;
				}
			}

			if (e.PropertyName == "ValuePropertyBagParameter")
			{
				// Rebuilds the inspector's items when the model's property bag values change.
				ImgInspector.RefreshItems();
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Marks the click handled so it stops bubbling to parent elements.
			e.Handled = true;
		}

		private void SaveImageButton_Click(object sender, RoutedEventArgs e)
		{
			if (Model != null)
			{
				Model.SaveImage();
			}
		}

		private void ClearSelectionButton_Click(object sender, RoutedEventArgs e)
		{
			if (Model != null)
			{
				Model.ClearSelection();
			}
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Only allow numeric values to be entered in the textbox.
			if ((e.Key >= Key.D0 && e.Key <= Key.D9)
				|| (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
				|| e.Key == Key.Back
				|| e.Key == Key.Decimal
				|| e.Key == Key.OemPeriod
				|| e.Key == Key.Left
				|| e.Key == Key.Right)
			{
				// Allowed keys pass only without modifiers, so Shift with a digit, which would
				// type a symbol, is blocked; keys outside the list, such as letters or minus, are
				// blocked in the final branch.
				if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
				{
					e.Handled = true;
				}
			}
			else if (e.Key == Key.Return || e.Key == Key.Enter)
			{
				TextBox parent = (TextBox)sender;
				if (parent == null)
				{
					return;
				}
				
				// Clearing both logical and keyboard focus raises LostFocus, and TextBox_LostFocus
				// then commits the typed value through InputFinish.
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(parent), null);
				Keyboard.Focus(null);
			}	
			else
			{
				e.Handled = true;
			}
		}

		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			TextBox parent = (TextBox)sender;
			if (parent == null)
			{
				return;
			}
				
			if (parent.Name == "xTextBox")
			{
				InputFinish(true);
			}
			else if (parent.Name == "yTextBox")
			{
				InputFinish(false);
			}
		}

		private void InputFinish(bool setX)
		{
			if (Model == null)
				return;
			
			if (setX)
			{
				try
				{
					double x;
					// TryParse leaves x at 0 on failure, and the x > 0 test then rejects it. The
					// pattern also rejects text the parser accepts, such as 1e2 or 1.234. For
					// example, 50.25 is stored, while 0 or 100 fails the open range and the box is
					// reset to the model's value.
					double.TryParse(xTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out x);
					if (IsInputValid(xTextBox.Text) && x > 0 && x < 100)
						Model.CustomXValue = x;
					else
						xTextBox.Text = $"{Model.CustomXValue}";
				}
				catch (Exception)
				{
					xTextBox.Text = $"{Model.CustomXValue}";
				}
			}
			else
			{
				try
				{
					double y;
					double.TryParse(yTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out y);
					if (IsInputValid(yTextBox.Text) && y > 0 && y < 100)
						Model.CustomYValue = y;
					else
						yTextBox.Text = $"{Model.CustomYValue}";
				}
				catch (Exception)
				{
					yTextBox.Text = $"{Model.CustomYValue}";
				}
			}
		}

		private bool IsInputValid(string text)
		{
			// Matches a single 0, or digits without a leading zero, optionally followed by a point
			// and at most two digits: 0, 7.5 and 12. match, but 012 and 3.141 do not.
			string pattern = @"^(([1-9]{1}\d*)|(0{1}))(\.\d{0,2})?$";
			return Regex.IsMatch(text, pattern);
		}

		private void Clear_Click(object sender, RoutedEventArgs e)
		{
			Button leftButton = (Button)sender;
			if (Model == null || leftButton == null)
				return;
			
			if (leftButton.Name == "straightenClearBtn")
			{
				Model.ClearStraightenEffect();
			}
			else if (leftButton.Name == "redEyeClearBtn")
			{
				Model.ClearRedEyeRect();
			}
		}
		
		private void StraightenAngleSlider_OnStartChanging()
		{
			if (Model == null)
				return;
			
			// Stays set while the slider is dragged; OnStopChanging clears it and applies the
			// effect once more with the final angle.
			Model.IsStraightenAngleChanging = true;
		}

		private void StraightenAngleSlider_OnStopChanging()
		{
			if (Model == null)
				return;
			
			Model.IsStraightenAngleChanging = false;
			Model.SetStraightenEffect();
		}

		private void StraightenAngleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Changes smaller than 0.01 return without reapplying the straighten effect.
			if(Model == null || Math.Abs(e.NewValue - e.OldValue) < 0.01)
				return;
			Model.SetStraightenEffect();
		}

		private void GridModeButtonClicked(object sender, RoutedEventArgs e)
		{
			var bt = (Braveren.AppFramework.WPF.StateButton)sender;
			if (bt == null || Model == null)
			{
				return;
			}
			if (bt.Name == "bnRuler")
				Model.GridMode = EditorComponents.ClipEditorComponents.StraightenFrameGridMode.Ruler;
			else if (bt.Name == "bnGrid")
				Model.GridMode = EditorComponents.ClipEditorComponents.StraightenFrameGridMode.Grid;
		}

		private void UpDown_Click(object sender, RoutedEventArgs e)
		{
			var bt = sender as Braveren.AppFramework.WPF.StateButton;
			if (bt == null || Model == null)
			{
				return;
			}
			if (bt.Name == "UpButton")
			{
				double tmp = Model.StraightenAngle + _straightenAngleStep;
				// For example, 19.9 plus the 0.25 step is 20.15, which is clamped to 20; stepping
				// down from -19.9 likewise stops at -20.
				Model.StraightenAngle = tmp > StraightenMaxAngle ? StraightenMaxAngle : tmp;
			}
			else if (bt.Name == "DownButton")
			{
				double tmp = Model.StraightenAngle - _straightenAngleStep;
				Model.StraightenAngle = tmp < StraightenMinAngle ? StraightenMinAngle : tmp;
			}
		}

		private void LeftRotateBtn_Click(object sender, RoutedEventArgs e)
		{
			if(Model == null)
				return;
			// The left button passes -1 and the right button passes 1 to RotateRightOrLeft.
			Model.RotateRightOrLeft(-1);
		}
		
		private void RightRotateBtn_Click(object sender, RoutedEventArgs e)
		{
			if(Model == null)
				return;
			Model.RotateRightOrLeft(1);
		}
		
		private void StraightRotateRight_Click(object sender, RoutedEventArgs e)
		{
			if(Model == null)
				return;
			// Passes 90 with true as the second argument; StraightRotateLeft passes -90 instead.
			Model.Rotate(90, true);
		}
		
		private void StraightRotateLeft_Click(object sender, RoutedEventArgs e)
		{
			if(Model == null)
				return;
			Model.Rotate(-90, true);
		}
	}
}
