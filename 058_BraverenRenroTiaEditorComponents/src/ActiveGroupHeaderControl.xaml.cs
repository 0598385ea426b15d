using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A control showing the header of an active group. Placed in the GroupHeaderAdorner.
    /// </summary>
    partial class ActiveGroupHeaderControl : UserControl
    {
        /// <summary>
        /// The model being the library model, we can select all items within a group.
        /// </summary>
        IMediaLibraryModel _libModel;

		/// <summary>
		/// Back reference to the panel and adorner.
		/// </summary>
		BrowserGroupPanel _groupPanel;
		GroupHeaderAdorner _adorner;

        /// <summary>
        /// The index in the record view where the group begins.
        /// </summary>
        int _startIndex;
        /// <summary>
        /// The number of items that this group consists of.
        /// </summary>
        int _itemCount;
        /// <summary>
        /// The index of the group.
        /// </summary>
        int _groupIndex;

        public static readonly DependencyProperty ShowButtonsProperty =
            DependencyProperty.Register("ShowButtons", typeof(bool), typeof(ActiveGroupHeaderControl), new UIPropertyMetadata(false));

        public bool ShowButtons
        {
            get { return (bool)GetValue(ShowButtonsProperty); }
            set { SetValue(ShowButtonsProperty, value); }
        }

        public int GroupItemStartIndex
        {
            set { _startIndex = value; }
        }

        public int GroupItemCount
        {
            set { _itemCount = value; }
        }

        public int GroupIndex
        {
            set { _groupIndex = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="adorner"></param>
        /// <param name="libModel"></param>
        /// <param name="groupPanel"></param>
        public ActiveGroupHeaderControl(GroupHeaderAdorner adorner, IMediaLibraryModel libModel, BrowserGroupPanel groupPanel)
            : base()
        {
            InitializeComponent();

            _libModel = libModel;
            _groupPanel = groupPanel;
            _adorner = adorner;
        }



        /// <summary>
        /// Selects all assets in the group.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSelectAllClicked(object sender, RoutedEventArgs e)
        {
            // Without Ctrl the group replaces the current selection; with Ctrl it is added to it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                // Clear all selections first of all
                _libModel.SelectionModel.SelectedItems.Clear();
            }

            // Select the items in the group.
            List<uint> groupItems = new List<uint>(_itemCount);
            // The group covers the contiguous range [_startIndex, _startIndex + _itemCount) of
            // AssetRecordView; for example, start 10 with count 3 gives indices 10, 11 and 12.
            for (int i = _startIndex; i < _startIndex + _itemCount; i++)
            {
                uint id = _libModel.AssetRecordView[i];
                // Only ids that are not yet selected are passed to AddItems, so no id is added
                // twice.
                if (!_libModel.SelectionModel.IsSelected(id))
                {
                    groupItems.Add(id);
                }
            }
            _libModel.SelectionModel.AddItems(groupItems);
        }



		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Expand/collapse the group on clicking the arrow
			if (_adorner.IsPointOverExpandArrow(e.GetPosition(this)))
			{
				// The adorner is refreshed after the toggle so that its arrow and layout match the
				// new expand state.
				_groupPanel.ToggleExpandGroup(_groupIndex);
				_adorner.UpdateFromGroupInfo();
			}

			base.OnMouseLeftButtonDown(e);
		}



		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			_groupPanel.ToggleExpandGroup(_groupIndex);
			_adorner.UpdateFromGroupInfo();
			base.OnMouseDoubleClick(e);
		}



		void OnExpandAllClicked(object sender, RoutedEventArgs e)
		{
			_groupPanel.SetAllGroupsExpandState(true);
		}

		void OnCollapseAllClicked(object sender, RoutedEventArgs e)
		{
			_groupPanel.SetAllGroupsExpandState(false);
		}

	}
}
