using System;

namespace Attributepanel.WindowServices
{
    /// <summary>
    /// A dialog's view model that closes its window with a result.
    /// </summary>
    public interface IDialogResultRequest
    {
        event EventHandler<RequestCloseWindowEventArgs> RequestCloseWindow;
    }
}
