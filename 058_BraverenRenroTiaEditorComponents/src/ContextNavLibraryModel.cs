/*
 * A media library model for context navigation, seeded from a main library model. It reports every
 * browser selection change through EditingObjectChanged, passing the selected database objects and
 * a null string.
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public class ContextNavLibraryModel : MediaLibraryModel, IContextNavigationModel, IModel
	{
		public event Action<IContextNavigationModel, object, string> EditingObjectChanged;

		public ContextNavLibraryModel(IMediaLibraryModel mainLibModel)
		{
			InitForContextNavigation(mainLibModel);
			BrowserSelectionChanged += OnBrowserSelectionChanged;
		}

		/// <summary>
		/// Fixes the display to small, captioned, 32-sized items with playback off. It copies the
		/// view filter into this model's own filter, assigns grouping, sorting and selected records
		/// from the source, and makes the source's active item current.
		/// </summary>
		private void InitForContextNavigation(IMediaLibraryModel srcModel)
		{
			ItemDisplay = ItemDisplayStyle.Small;
			ItemDisplayOptions = ItemDisplayOptions.Caption;
			ItemDisplaySize = 32;
			IsItemPlayEnabled = false;

			CurrentViewFilter.CopyFrom(srcModel.CurrentViewFilter);
			GroupKey = srcModel.GroupKey;
			GroupOrder = srcModel.GroupOrder;
			SortKey = srcModel.SortKey;
			SortOrder = srcModel.SortOrder;
			SelectedRecords = srcModel.SelectedRecords;
			SelectionModel.SetCurrentItemActivate(srcModel.SelectionModel.ActiveItem);
		}

		public object CurrentActiveObject
		{
			get { return this.SelectedDbObjects; }
		}

		private void OnBrowserSelectionChanged(object sender, BrowserSelectionChangedEventArgs e)
		{
			if (EditingObjectChanged != null)
			{
				EditingObjectChanged(this, e.SelectedDbObjects, null);
			}
		}
	}
}
