/*
 * Hands a delegate and two arguments to BeginInvoke.
 */
using System;

namespace Braveren.TaltaNia
{

    public interface IPlayerNotificationDispatcher
    {
        void BeginInvoke(Delegate d, object a, object b);
    }
}
