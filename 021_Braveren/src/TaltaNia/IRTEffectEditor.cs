/*
 * A real-time effect editor that opens inside a parent window handle and reports its rectangle.
 * Parameter values are set by integer ID using the EditHost_UpdateBegin, EditHost_SetValue and
 * EditHost_UpdateEnd calls. Changes are raised through the EffectEditorChanged event.
 */
using System;
using System.Windows;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface IRTEffectEditor : IRTInterface
    {
        Rect GetRect();
        bool Open(IntPtr hwndParent);
        bool Close();
        bool EditHost_UpdateBegin(EffectEditorUpdateReason eReason);
        /// <summary>
        /// Parameter IDs are ints and values are doubles.
        /// </summary>
        bool EditHost_SetValue(int lParamId,double dfValue);
        bool EditHost_UpdateEnd();
        event EffectEditorChangedHandler EffectEditorChanged;
    }
}
