/*
 * Exposes a read-only caption string and a list of detail strings.
 */
using System.Collections.Generic;


namespace Braveren.TaltaNia
{

    public interface IOperatorPropertyDescription
    {
        string Caption { get; }
        IList<string> Details { get; }
    }
}
