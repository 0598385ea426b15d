/*
 * Declares one track mouse-down handler in WPF's sender-plus-event-args shape.
 */
using System;
using System.Windows.Input;

namespace Braveren.RenroTia.Api
{
    public interface IMultiCamEditorControl
    {
        void OnTrackMouseDown(Object sender, MouseButtonEventArgs e);
    }
}
