/*
 * A transport view whose button set is fixed when it is constructed and which is named Transport
 * Buttons.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Transport buttons of a TransportModel with a fixed button set chosen at creation.
    /// </summary>
    public class TransportViewButtons : TransportView_Controls
    {
        /// <summary>
        /// Hides the base Elements property with a narrower set of choices, each equal to a
        /// TransportElements value. AllWithoutJogShuttle is All with the JogShuttle bits cleared.
        /// </summary>
        public new enum Elements : long
        {
            Essential = TransportElements.Essential,
            Compact = TransportElements.Compact,
            PlayPause = TransportElements.PlayPause,
            AllWithoutJogShuttle = TransportElements.All & ~TransportElements.JogShuttle,
        }

        public TransportViewButtons()
        {
        }

        public TransportViewButtons(Elements elements)
        {
            // Goes through the base setter, so the panel receives the set and a notice is raised
            // if it changed. The parameterless constructor leaves the panel's own default.
            base.Elements = (TransportElements)elements;
        }

        public override string ViewName
        {
            get { return "Transport Buttons"; }
        }
    }
}
