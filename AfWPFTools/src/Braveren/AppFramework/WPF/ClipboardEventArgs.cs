using System;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A cut, copy or paste of a ClipboardManager: the cut and copy handlers give the data, the
    /// paste handlers read it.
    /// </summary>
    public class ClipboardEventArgs : EventArgs
    {
        public ClipboardEventArgs(IDataObject dataObject)
        {
            DataObject = dataObject;
        }

        public IDataObject DataObject { get; set; }
    }
}
