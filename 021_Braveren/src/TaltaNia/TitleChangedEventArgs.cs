/*
 * Abstract event data: each subclass supplies the ChangedObjectIds list, and the protected
 * constructor lets only subclasses create an instance.
 */
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public abstract class TitleChangedEventArgs : EventArgs
    {
        protected TitleChangedEventArgs()
        {
        }

        public abstract IList<TitleChangedInfo> ChangedObjectIds { get; }
    }
}
