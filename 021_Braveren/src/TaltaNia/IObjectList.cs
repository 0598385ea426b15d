using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A list of document objects that is itself an object of the document.
    /// </summary>
    public interface IObjectList<T> : IObjectSnapshot, IList<T>
    {
    }
}
