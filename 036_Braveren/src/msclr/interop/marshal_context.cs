/*
 * Collects helper objects and disposes them together when the context is disposed.
 */
using System;
using System.Collections.Generic;

namespace msclr.interop
{
    /// <summary>
    /// Keeps the marshaling helpers alive and disposes them together.
    /// </summary>
    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void CleanUp()
        {
            // Entries are disposed in list order. Entries that are not IDisposable are skipped,
            // and the list is not emptied afterwards.
            foreach (object node in _clean_up_list)
            {
                IDisposable disposable = node as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Nothing happens when called with false.
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
