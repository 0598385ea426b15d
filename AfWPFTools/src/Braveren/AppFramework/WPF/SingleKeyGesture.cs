using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A gesture of one key pressed without modifiers, which KeyGesture does not allow for most keys.
    /// </summary>
    public class SingleKeyGesture : InputGesture
    {
        public SingleKeyGesture(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            KeyEventArgs args = inputEventArgs as KeyEventArgs;
            return args != null && args.Key == Key && Keyboard.Modifiers == ModifierKeys.None;
        }

        public override string ToString()
        {
            return Key.ToString();
        }
    }
}
