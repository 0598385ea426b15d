/*
 * Wraps the WPF clipboard calls so that each one is tried again when it throws a COMException.
 * Every public method passes its call to Retry as a function, and the void ones return a dummy
 * true so the one generic Retry serves them all.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The clipboard, tried a few times when another program holds it open.
    /// </summary>
    public static class ClipboardWrapper
    {
        /// <summary>
        /// Five tries give at most four pauses of 50 ms, so about 200 ms of waiting before the call
        /// gives up.
        /// </summary>
        private const int Attempts = 5;

        private static T Retry<T>(Func<T> action)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (COMException)
                {
                    // Only a COMException is retried. Any other exception leaves at once, and the
                    // fifth COM failure is rethrown with its original stack.
                    if (attempt == Attempts)
                    {
                        throw;
                    }
                    Thread.Sleep(50);
                }
            }
        }

        public static IDataObject GetDataObject()
        {
            return Retry(() => Clipboard.GetDataObject());
        }

        public static void SetDataObject(object data)
        {
            Retry(() => { Clipboard.SetDataObject(data, true); return true; });
        }

        public static bool ContainsText()
        {
            return Retry(() => Clipboard.ContainsText());
        }

        public static string GetText()
        {
            return Retry(() => Clipboard.GetText());
        }

        /// <summary>
        /// An empty text empties the clipboard.
        /// </summary>
        public static void SetText(string text)
        {
            Retry(() =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    Clipboard.Clear();
                }
                else
                {
                    Clipboard.SetText(text);
                }
                return true;
            });
        }
    }
}
