/*
 * Group element that nests further elements and path groups, with an initial state, a usage string
 * and attribute lookup by key.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IOperatorEditorGroupDescription : IOperatorEditorElement
    {
        IList<IOperatorEditorElement> Elements { get; }
        IList<IOperatorEditorPathGroupDescription> PathGroups { get; }
        GroupInitialState InitialState { get; }
        string usage { get; }
        string GetAttribute(string key);
    }
}
