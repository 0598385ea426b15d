/*
 * Switches between two editor views. The outgoing view eases out, and the incoming view eases in
 * starting from the outgoing view's media rectangle. It always returns true.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.ElromexTools
{
    public class EditorTransitionMgr
    {
        public static bool Transition(IEditorView Outgoing, IEditorView Incoming)
        {
            // This fallback rectangle, at (500, 500) and 100 by 100, is used only when there is no
            // outgoing view.
            Rect? rect = new Rect(500, 500, 100, 100);

            if (Outgoing != null)
            {
                Outgoing.EaseOut(0, 0);
                // The rectangle is read after EaseOut is called, and whatever it returns,
                // including null, is passed to the incoming view.
                rect = Outgoing.GetMediaRect();
            }

            Incoming.EaseIn(0, 0, false, rect);

            return true;
        }
    }
}
