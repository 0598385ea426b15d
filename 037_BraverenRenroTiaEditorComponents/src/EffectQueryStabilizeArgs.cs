/*
 * Routed event arguments that add no data to RoutedEventArgs.
 */
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EffectQueryStabilizeArgs : RoutedEventArgs
    {
    }
}
