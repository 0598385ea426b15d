using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's combo box; KeyDownHandler hears the keys pressed in it.
    /// </summary>
    public class BraverenComboBox : ComboBox
    {
        public event KeyEventHandler KeyDownHandler;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDownHandler != null)
            {
                KeyDownHandler(this, e);
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }
    }
}
