using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// Summary ---------------------------------------------------------------
    /// <summary>
    ///     Default notification dispatcher that uses delegate.DynamicInvoke()
    ///     to permit the addition of delegates of arbitrary signature.
    /// </summary>
    /// <status>COMPLETE</status>
    /// -----------------------------------------------------------------------
    class DefCommandNotificationDispatcher : ICommandNotificationDispatcher
    {
        /// <summary>
        /// Despite the name this invokes synchronously on the calling thread; exceptions from the
        /// delegate propagate, wrapped by DynamicInvoke.
        /// </summary>
        public void BeginInvoke(Delegate d, object a, object b)
        {
            d.DynamicInvoke(new object[] { a, b });
        }
    }
}
