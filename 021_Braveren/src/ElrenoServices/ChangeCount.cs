/*
 * Immutable pair of change counters, one for an object and one for its dependents; ToString prints
 * them as O:3/D:7.
 */
using System;

namespace Braveren.TaltaNia
{
    public struct ChangeCount
    {
        public readonly long Object;

        public readonly long Dependents;

        public ChangeCount(long obj, long dependents)
        {
            this.Object = obj;
            this.Dependents = dependents;
        }

        public override string ToString()
        {
            return "O:" + this.Object.ToString() + "/D:"
                + this.Dependents.ToString();
        }
    }
}
