using System;
using System.Windows.Media;
using Api;
using Attributepanel.ViewModels;
using Attributepanel.WindowServices;
using Title3DAdapter;

namespace Attributepanel.Common
{
    /// <summary>
    /// The panel of one of the scene's four lights (of the given workspace); the light panel
    /// forwards its events to the host. With no light (the panel of a light that does not exist)
    /// it changes nothing.
    /// </summary>
    public class TitleLightAttributeSubViewModel : ObservableObject, ITitleAttributeChangedEvent, IPreviewPlayerStatusChangedEvent, ISelectTargetTitleWindowService, IPreviewPlayerDrag
    {
        public TitleLightAttributeSubViewModel(Title3DWorkspace workSpace, Title3DLight title3DLight)
        {
            Title3DLight = title3DLight;
        }

        public Title3DLight Title3DLight { get; private set; }

        public event EventHandler<TitleAttributeChangedEventArgs> TitleAttributeChangedEvent;

        public event EventHandler<PreviewPlayerStatusChangedEventArgs> PreviewPlayerStatusChangedEvent;

        public event EventHandler<WindowServiceEventArgs> SelectTargetTitleWindowServiceEvent;

        /// <summary>
        /// The light was moved in the preview: the views read it again.
        /// </summary>
        public void PreviewPlayerDrag(object sender, PreviewPlayerDragEventArgs e)
        {
            Notify("Title3DLight");
        }

        /// <summary>
        /// Gives the light the picked colour; nothing is picked when the colour is null.
        /// </summary>
        public void UpdateLightBackground(Color? color)
        {
            if (color == null || Title3DLight == null)
            {
                return;
            }
            Title3DLight.GetColor().SetDouble3(color.Value.R / 255.0, color.Value.G / 255.0, color.Value.B / 255.0);
            Notify("Title3DLight");
        }
    }
}
