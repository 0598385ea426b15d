using System.Windows.Media;
using Title3DAdapter;

namespace Attributepanel.ViewModels
{
    /// <summary>
    /// Backs the colour picker window: it starts from a title colour (parts 0 to 1) and holds the
    /// colour the user picks, as a colour and as red, green and blue (0 to 255).
    /// </summary>
    public class ColorPickerWindowViewModel : ObservableObject
    {
        Color? _selectedColor;

        /// <summary>
        /// With no colour, nothing is selected until the user picks one.
        /// </summary>
        public ColorPickerWindowViewModel(Double3Value color)
        {
            if (color != null)
            {
                double red = 0, green = 0, blue = 0;
                color.GetDouble3(ref red, ref green, ref blue);
                _selectedColor = Color.FromArgb(255, (byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
            }
        }

        public Color? SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (_selectedColor != value)
                {
                    _selectedColor = value;
                    Notify("SelectedColor");
                    Notify("R");
                    Notify("G");
                    Notify("B");
                }
            }
        }

        public byte R
        {
            get { return _selectedColor.HasValue ? _selectedColor.Value.R : (byte)0; }
            set { SelectedColor = Color.FromArgb(255, value, G, B); }
        }

        public byte G
        {
            get { return _selectedColor.HasValue ? _selectedColor.Value.G : (byte)0; }
            set { SelectedColor = Color.FromArgb(255, R, value, B); }
        }

        public byte B
        {
            get { return _selectedColor.HasValue ? _selectedColor.Value.B : (byte)0; }
            set { SelectedColor = Color.FromArgb(255, R, G, value); }
        }
    }
}
