/*
 * One callback for deleting selected items, passing untyped delete data.
 */
using System;

namespace Braveren.RenroTia.Api
{
    public interface IMultiCamEditorView
    {
        void OnDeleteSelectItems(Object deleteData);
    }
}
