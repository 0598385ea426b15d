/*
 * Builds transport views for transport models, choosing the concrete view from a string hint.
 * GetRanking tells the framework whether this factory can serve a model: TransportModel and its
 * subclasses rank Stock, and every other model ranks Unable. Create maps the hint's config string
 * to a view, and several names share one class but differ in the elements shown.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class TransportViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // A config that is not a string, or an unrecognised name, yields null rather than a
            // default view.
            if (hint.config is string)
            {
                string hintName = hint.config as string;
                switch (hintName)
                {
                    case "Inlay":
                        return new TransportInlayView();
                    case "DVDInlay":
                        return new DVDInlayView();
                    case "Preview":
                        return new TransportViewPreview();
                    case "Buttons":
                        return new TransportViewButtons();
                    case "ButtonsEssential":
                        // These names reuse the buttons view with a reduced element set.
                        return new TransportViewButtons(TransportViewButtons.Elements.Essential);
                    case "ButtonsCompact":
                        return new TransportViewButtons(TransportViewButtons.Elements.Compact);
                    case "ButtonsMini":
                        return new TransportViewButtons(TransportViewButtons.Elements.PlayPause);
                    case "ButtonsWithoutJogShuttle":
                        return new TransportViewButtons(TransportViewButtons.Elements.AllWithoutJogShuttle);
                    case "TransportControls":
                        return new TransportView_Controls();
                    case "TimelineSource":
                        ITransportView view = new TransportView_Controls();
                        // Source timeline controls: buttons, range, variable clock and mark
                        // buttons, without a media picker.
                        view.Elements = TransportElements.Buttons | TransportElements.Range | TransportElements.VariableClock | TransportElements.MarkButtons;
                        return view;
                    case "DVDPreviewControls":
                        ITransportView dvdView = new TransportView_Controls();
                        // The DVD preview shows only the media picker and the mark buttons.
                        dvdView.Elements = TransportElements.MediaPicker | TransportElements.MarkButtons;
                        return dvdView;
                    case "TransportSlider":
                        return new TransportViewSlider();
                    case "TransportRuler":
                        return new TransportViewRuler();
                }
            }
            return null;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom also accepts subclasses; the model must not be null, since GetType
            // is called on it.
            if (!typeof(TransportModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.Unable;
            }
            return MvRanking.Stock;
        }
    }
}
