/*
 * Creates preview media player views from the config string in a view hint. GetRanking reports an
 * exact match only when the model is a PreviewMediaPlayerModel or a subclass and the config is in
 * SupportedViews. Create then maps that string to a view class.
 */
using System.Collections.Generic;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class PreviewMediaPlayerViewFactory : IViewFactory
    {
        /// <summary>
        /// Must list the same strings as the switch in Create; otherwise a hint can rank as a match
        /// and then produce no view.
        /// </summary>
        private static readonly List<string> SupportedViews = 
            new List<string>
            { "Inlay", 
              "Transport",
              "Timeline",
              "TransportControls",
              "Audio", 
              "Slider",
              "MaskAssetSlider"};

        public IView Create(IModel model, MvViewHint hint)
        {
            IView view = null;

            // A config that is not a string becomes null and matches no case, so Create returns
            // null.
            string config = hint.config as string;

            switch (config)
            {
                case "Inlay": view = new PreviewMediaPlayerView(); break;
                case "Transport": view = new PreviewMediaPlayerTransportView(); break;
                case "Timeline": view = new PreviewMediaPlayerTimelineView(); break;
                // TransportControls reuses the timeline view class, passing its own name and
                // false.
                case "TransportControls": view = new PreviewMediaPlayerTimelineView
                         ("TransportControls", false); break;
                case "Audio": view = new PreviewMediaPlayerAudioControlsView(); break;
                case "Slider": view = new PreviewMediaPlayerSliderView(); break;
                case "MaskAssetSlider": view = new MaskAssetPreviewMediaPlayerSliderView(); break;
            }

            return view;
        }
        
        public MvRanking GetRanking (IModel model, MvViewHint hint)
        {
            MvRanking result = MvRanking.NoMatch;

            if ((typeof(PreviewMediaPlayerModel).IsAssignableFrom(model.GetType()))
                && (SupportedViews.Contains(hint.config as string)))
            {
                result = MvRanking.ExactMatch;
            }

            return result;
        }
    }
}
