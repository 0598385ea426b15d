/*
 * Container element holding a list of child editor elements.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IOperatorEditorToolsDescription : IOperatorEditorElement
    {
        IList<IOperatorEditorElement> Elements { get; }
    }
}
