/*
 * Hosts the tree of timeline tracks and lets callers reach the UI container generated for a track
 * by its index.
 */
using System.Windows.Controls;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents

{
	public partial class TrackTreeControl : BasicSelectionControl, IBasicControlInfo
	{
		public TrackTreeControl()
		{
			InitializeComponent();
        }

		public FrameworkElement GetTrackControl(int trackIndex)
		{
			// Returns null when that index has no generated container, because the as cast passes
			// on a null or a non-element result.
			return trackTree.ItemContainerGenerator.ContainerFromIndex(trackIndex) as FrameworkElement;
        }
    }
}
