using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// A transport state button (rewind, fast forward) that stays in its Down state only while it is held
    /// pressed and goes back Up when it is let go.
    /// </summary>
    public class StatePushButton : StateButton
    {
        public StatePushButton()
        {
            ClickMode = System.Windows.Controls.ClickMode.Press;
        }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            State = IsPressed ? ButtonState.Down : ButtonState.Up;
        }
    }
}
