/*
 * Tool element with a tool type, its parameter IDs and attribute lookup by key.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IOperatorEditorToolDescription : IOperatorEditorElement
    {
        ToolType Type { get; }
        IList<int> ParameterIDs { get; }
        string GetAttribute(string key);
    }
}
