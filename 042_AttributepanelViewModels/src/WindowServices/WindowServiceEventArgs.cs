using System;

namespace Attributepanel.WindowServices
{
    /// <summary>
    /// Asks the host to show the window of a view model; the host sets Result to whether the user
    /// accepted it.
    /// </summary>
    public class WindowServiceEventArgs : EventArgs
    {
        public WindowServiceEventArgs(object viewModel, object parameter)
        {
            ViewModel = viewModel;
            Parameter = parameter;
        }

        public object ViewModel { get; private set; }

        public object Parameter { get; private set; }

        public bool Result { get; set; }
    }
}
