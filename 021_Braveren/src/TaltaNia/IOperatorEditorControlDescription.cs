/*
 * Editor control element: a control type, parameter IDs, a lock ID, attribute lookup by key and
 * value-to-text translation.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IOperatorEditorControlDescription : IOperatorEditorElement
    {
        ControlType Type { get; }
        IList<int> ParameterIDs { get; }
        int LockID { get; }
        string GetAttribute(string key);
        string TranslateValue(ParameterValue value);
    }
}
