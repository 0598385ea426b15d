using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's combo box; KeyDownHandler hears each key pressed in it and whether it was
    /// Enter.
    /// </summary>
    public class BraverenComboBox : ComboBox
    {
        public delegate void KeyDownEventHandler(object sender, bool isEnter);

        public event KeyDownEventHandler KeyDownHandler;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (KeyDownHandler != null)
            {
                KeyDownHandler(this, e.Key == Key.Enter || e.Key == Key.Return);
            }
        }
    }
}
