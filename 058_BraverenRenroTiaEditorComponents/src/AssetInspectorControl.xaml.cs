/*
 * Hosts the asset detail view and ties the AssetInspectorModel found in DataContext to the
 * control's load lifetime. OnLoaded gives the model the chosen detail level, a dispatcher-backed
 * DelayedInvoke and turns database change tracking on. OnUnloaded drops the detail to Minimal and
 * turns tracking off. Detail is kept in a field, so a value set before a model is present is
 * applied on load.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Control to display asset details.
	/// </summary>
	public partial class AssetInspectorViewControl : UserControlView
	{
		public override string ViewName
		{
			get { return "AssetInspector"; }
		}

		public AssetInspectorViewControl()
		{
			InitializeComponent();
		}



		AssetInspectorLevelOfDetail _lod;
		public AssetInspectorLevelOfDetail Detail
		{
			get { return _lod; }
			set
			{
				_lod = value;

				AssetInspectorModel model = DataContext as AssetInspectorModel;
				if (model != null)
					model.Detail = _lod;
			}
		}

		public void OnLoaded(object sender, RoutedEventArgs e)
		{
			AssetInspectorModel model = DataContext as AssetInspectorModel;
			model.Detail = this._lod;
			model.DelayedInvoke = new DelayedInvoke(this.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal);
			model.IsTrackingDbChanges = true;

			// Removing before adding leaves a single subscription if the control is loaded again
			// without an unload in between.
			model.PropertyChanged -= OnModelPropertyChanged;
			model.PropertyChanged += OnModelPropertyChanged;
		}

		public void OnUnloaded(object sender, RoutedEventArgs e)
		{
			AssetInspectorModel model = DataContext as AssetInspectorModel;
			model.Detail = AssetInspectorLevelOfDetail.Minimal;
			model.PropertyChanged -= OnModelPropertyChanged;
			model.IsTrackingDbChanges = false;
		}

		public void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "FirstAsset")
			{
				AssetInspectorModel aiModel = DataContext as AssetInspectorModel;
				// Hidden rather than Collapsed keeps the thumbnail's layout space while there is
				// no first asset.
				thumbnail.Visibility = aiModel.FirstAsset == null ? Visibility.Hidden : Visibility.Visible;
			}
		}



	}
}
