using System;

namespace Attributepanel.WindowServices
{
    /// <summary>
    /// A view model that asks the host to show the colour picker.
    /// </summary>
    public interface IColorPickerWindowService
    {
        event EventHandler<WindowServiceEventArgs> ColorPickerWindowServiceEvent;
    }
}
