/*
 * Adds no members; everything it shows comes from its control template.
 */
using System.Windows.Controls;

namespace Desktop
{
    public class InspectorItemNoteTextBlock : Control
    {
    }
}
