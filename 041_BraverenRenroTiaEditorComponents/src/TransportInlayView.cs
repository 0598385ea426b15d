using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Transport buttons laid over the player's inlay in full screen.
    /// </summary>
    public class TransportInlayView : TransportView_Controls
    {
        public TransportInlayView()
        {
            Elements = TransportElements.Fullscreen;
        }

        public override string ViewName
        {
            get { return "Transport Inlay"; }
        }
    }
}
