/*
 * Edits the colors of the ColorThemeModel found in the DataContext. Each color button's Name picks
 * one model color. A click opens ColorSettingDialog loaded with that color and writes the result
 * back to the same property. Both switch statements must list the same names, because the name is
 * the only link between a button and its color. The reset button passes the whole theme to the
 * model's Reset.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Desktop.Control_Panel
{
	/// <summary>
	/// Interaction logic for ColorThemeControl.xaml
	/// </summary>
	public partial class ColorThemeControl : UserControl
	{
		public ColorThemeControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// A name missing from the list returns default(Color), and the dialog opens with that
		/// value.
		/// </summary>
		private Color GetColorByButtonName(string name)
		{
			Color color = new Color();
			switch (name)
			{
				case "base1Button":
					color = Model.Base1Color;
					break;
				case "base2Button":
					color = Model.Base2Color;
					break;
				case "base3Button":
					color = Model.Base3Color;
					break;
				case "base4Button":
					color = Model.Base4Color;
					break;
				case "base5Button":
					color = Model.Base5Color;
					break;
				case "hoverButton":
					color = Model.TextColor_Hover;
					break;
				case "normalButton":
					color = Model.TextColor_Normal;
					break;
				case "informationButton":
					color = Model.TextColor_Information;
					break;
				case "disableButton":
					color = Model.TextColor_Disable;
					break;
				case "activeButton":
					color = Model.TextColor_Active;
					break;
			}

			return color;
		}

		/// <summary>
		/// Names not listed are ignored, so the model stays unchanged.
		/// </summary>
		private void SetColor(string name, Color color)
		{
			switch (name)
			{
				case "base1Button":
					Model.Base1Color = color;
					break;
				case "base2Button":
					Model.Base2Color = color;
					break;
				case "base3Button":
					Model.Base3Color = color;
					break;
				case "base4Button":
					Model.Base4Color = color;
					break;
				case "base5Button":
					Model.Base5Color = color;
					break;
				case "hoverButton":
					Model.TextColor_Hover = color;
					break;
				case "normalButton":
					color = Model.TextColor_Normal = color;
					break;
				case "informationButton":
					color = Model.TextColor_Information = color;
					break;
				case "disableButton":
					color = Model.TextColor_Disable = color;
					break;
				case "activeButton":
					color = Model.TextColor_Active = color;
					break;
			}
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var button = sender as Button;
			// Without a ColorThemeModel as DataContext, Model is null and the click does nothing.
			if (null == button || null == Model)
				return;

			var color = GetColorByButtonName(button.Name);

			var dlg = new ColorSettingDialog {Color = color};
			var result = dlg.ShowDialog();
			// Only a true result, set by OK, writes the color back. Cancel or closing the window
			// leaves the model as it was.
			if (result.HasValue && result.Value == true)
			{
				SetColor(button.Name, dlg.Color);
			}
		}

		private ColorThemeModel Model
		{
			get
			{
				return DataContext as ColorThemeModel;
			}
		}

		private void ResetButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (null == Model)
				return;

			Model.Reset();
		}
	}
}
