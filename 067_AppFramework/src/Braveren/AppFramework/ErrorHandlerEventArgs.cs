/*
 * Carries one ErrorEntry to error event handlers. The entry is set at construction and cannot be
 * replaced.
 */
using System;

namespace Braveren.AppFramework
{
    public class ErrorHandlerEventArgs : EventArgs
    {
        private readonly ErrorEntry _entry;

        public ErrorHandlerEventArgs(ErrorEntry entry)
        {
            _entry = entry;
        }

        public ErrorEntry Entry
        {
            get { return _entry; }
        }
    }
}
