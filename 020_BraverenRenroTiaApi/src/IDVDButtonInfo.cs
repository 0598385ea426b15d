/*
 * Holds a settable list of integer button IDs.
 */
using System.Collections.Generic;

namespace Braveren.RenroTia.Api
{
    public interface IDVDButtonInfo
    {
        IList<int> ButtonIds
        {
            get;
            set;
        }
    }
}
