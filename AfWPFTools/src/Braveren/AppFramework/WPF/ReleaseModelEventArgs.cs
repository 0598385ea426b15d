using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Names the model whose handlers are being released.
    /// </summary>
    public class ReleaseModelEventArgs : EventArgs
    {
        private readonly object _model;

        public ReleaseModelEventArgs(object model)
        {
            _model = model;
        }

        public object Model
        {
            get { return _model; }
        }
    }
}
