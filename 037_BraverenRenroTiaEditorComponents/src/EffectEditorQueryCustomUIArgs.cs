/*
 * Routed event arguments carrying an id, an effect operator id and a main window handle; a handler
 * may set res, which starts null, to hand back a property object.
 */
using System.Windows;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EffectEditorQueryCustomUIArgs : RoutedEventArgs
	{
		public EffectEditorQueryCustomUIArgs(ID id, OperatorId EffID, System.IntPtr hMainWnd)
		{
			this.id = id;
			this.EffID = EffID;
			this.hMainWnd = hMainWnd;
			res = null;
		}
        public ID id { get; set; }
        public OperatorId EffID { get; set; }
        public System.IntPtr hMainWnd { get; set; }
        public IOperatorProperty res { get; set; }
    }
}
