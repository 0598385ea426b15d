using System.Windows.Controls;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Braveren.AppFramework.WPF.Ripple;
using Braveren.AppFramework.WPF.Support;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.EditCommands;
using Braveren.RenroTia.Api.Models;
using Braveren.RenroTia.Api.PinnacleServices;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents

{
	public partial class TrackTreeControl : BasicSelectionControl, IBasicControlInfo
	{
		public TrackTreeControl()
		{
			InitializeComponent();
        }

		/// <summary>
		/// Returns null when the container for that index has not been generated yet, for example
		/// while virtualised, or when the index is out of range.
		/// </summary>
		public FrameworkElement GetTrackControl(int trackIndex)
		{
			return trackTree.ItemContainerGenerator.ContainerFromIndex(trackIndex) as FrameworkElement;
        }
    }
}
