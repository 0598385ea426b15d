/*
 * Preview control that, on activation, builds a PanoInlay for the given player and adds it to its
 * main grid, and removes that inlay again on deactivation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for PanoPreviewControl.xaml
    /// </summary>
    public partial class PanoPreviewControl : UserControl
    {
        /// <summary>
        /// Holds the most recently created inlay; deactivation removes only this one.
        /// </summary>
        PanoInlay inlay;

        public PanoPreviewControl()
        {
            InitializeComponent();
        }

        public void Activate(bool bActivate, IBasePlayerModel player)
        {
            if (bActivate)
            {
                // Each activation builds a new inlay and overwrites the field, so activating twice
                // in a row leaves the first inlay in the grid.
                inlay = new PanoInlay(player);

                MainGrid.Children.Add(inlay);
            }
            else
            {
                MainGrid.Children.Remove(inlay);
            }
        }
    }
}
