/*
 * User control base holding a back-reference to its owning view and the pan-and-zoom fit margins
 * that view applies.
 */
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows;
using System.Windows.Controls;

namespace MediaEditor
{
    public class ClipEditorVControlBase : UserControl
    {
		public ClipEditorVView _View;
		public ClipEditorVControlBase() : base()
		{
            // The 3D pair is wider and is chosen while 3D playback is on.
            PnzFitMargin = new Thickness(180, 0, 180, 112);
            PnzFitMargin3D = new Thickness(250, 0, 250, 115);
        }
        public Thickness PnzFitMargin { get; set; }
        public Thickness PnzFitMargin3D { get; set; }
    }
}
