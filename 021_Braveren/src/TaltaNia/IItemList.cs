/*
 * Enumerable item sequence that also exposes an int Count.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IItemList<T> : IEnumerable<T>
    {
        int Count { get; }
    }
}
