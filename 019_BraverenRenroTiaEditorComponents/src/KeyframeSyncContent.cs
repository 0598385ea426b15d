/*
 * Keeps this content control vertically aligned with a separate source element. Once a source is
 * set, every rendered frame maps the source's top-left corner into the nearest ancestor Grid's
 * coordinates and copies that Y offset into the top margin. The per-frame handler is attached on
 * Loaded and detached on Unloaded.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Braveren.AppFramework.WPF;
using System.Windows.Media;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class KeyframeSyncContent : ContentControl
    {
        FrameworkElement _source;

        public KeyframeSyncContent()
        {
            Loaded += (s, e) =>
            {
                // Removing the handler before adding it means a repeated Loaded event never
                // attaches it twice.
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            };
            Unloaded += (s, e) => CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }

        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_source == null) return;

            Grid mainGrid = VisualTree.FindParent<Grid>(this);

            if(mainGrid == null) return;

            Point transformRTB = _source.TranslatePoint(new Point(), mainGrid);

            Thickness m = new Thickness(0, transformRTB.Y , 0, 0);

            if(m != Margin)Margin = m;
        }

        public void SetSource(FrameworkElement s)
        {
            // A null argument is ignored, so the previous source stays in use.
            if (s == null) return;

            _source = s;
        }



    }
}
