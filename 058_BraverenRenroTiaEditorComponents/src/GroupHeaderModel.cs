/*
 * Holds the bindable state and commands for one group header in a grouped, virtualized tile layout
 * of library items. The constructor builds wrapper commands and stores three core commands from
 * the owner, which receive the actual expand and collapse requests; RefreshLayout copies the
 * collapsed flag from the panel's layout info. Refresh, or CopyFrom, must run before select-all,
 * because it supplies the group's item ids; Refresh also derives the header, sub-header, info text
 * and rating from the group description according to the library's grouping key. Each property
 * setter raises a change notification only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	class GroupHeaderModel : Model, IGroupHeaderModel
	{
		IMediaLibraryModel _libModel = null;
		VirtualizingTilePanel.GroupLayoutInfo _groupInfo;
		int _groupIndex;
		/// <summary>
		/// Stays null until Refresh or CopyFrom supplies the ids of the group's items.
		/// </summary>
		IList<uint> _groupItems = null;

		ModelCommand _activateCommand = null;
		ModelCommand _deactivateCommand = null;
		ModelCommand _selectAllCommand = null;
		ModelCommand _mouseDownCommand = null;

		ModelCommand _toggleExpandGroupCommand = null;
		ModelCommand _expandAllGroupsCommand = null;
		ModelCommand _collapseAllGroupsCommand = null;
		/// <summary>
		/// The owner's commands; the wrappers below forward to them, so the header itself never
		/// changes the layout.
		/// </summary>
		ICommand _toggleExpandGroupCoreCommand;
		ICommand _expandAllGroupsCoreCommand;
		ICommand _collapseAllGroupsCoreCommand;

		bool _isActive = false;
		bool _isCollapsed = false;
		bool _showRating = false;
		int _rating = 0;

		string _headerText = null;
		string _subHeaderText = null;
		string _infoText = null;

		int _itemsCount = 0;
		int _selectedItemsCount = 0;

		public GroupHeaderModel(IMediaLibraryModel libModel,
								int groupIndex,
								VirtualizingTilePanel.GroupLayoutInfo groupInfo,
								ICommand toggleExpandGroupCoreCommand,
								ICommand expandAllGroupsCoreCommand,
								ICommand collapseAllGroupsCoreCommand)
		{
			_activateCommand = new ModelCommand((param) => ExecuteActivate(param));
			_deactivateCommand = new ModelCommand((param) => ExecuteDeactivate(param));
			_selectAllCommand = new ModelCommand((param) => ExecuteSelectAll(param));
			_mouseDownCommand = new ModelCommand(ExecuteMouseDown);

			_toggleExpandGroupCommand = new ModelCommand(ExecuteToggleExpandGroup);
			_expandAllGroupsCommand = new ModelCommand(ExecuteExpandAllGroups);
			_collapseAllGroupsCommand = new ModelCommand(ExecuteCollapseAllGroups);

			_toggleExpandGroupCoreCommand = toggleExpandGroupCoreCommand;
			_expandAllGroupsCoreCommand = expandAllGroupsCoreCommand;
			_collapseAllGroupsCoreCommand = collapseAllGroupsCoreCommand;

			_libModel = libModel;
			_groupIndex = groupIndex;

			RefreshLayout(groupInfo);
		}

		public double GetVerticalOffset()
		{
			return _groupInfo.VerticalOffset;
		}

		public double GetHeaderSpacing()
		{
			return _groupInfo.HeaderSpace;
		}

		/// <summary>
		/// The clone is created with this header's values and then CopyFrom overwrites the texts,
		/// counts, core commands, library model, index, items and layout with this instance's.
		/// </summary>
		public object Clone()
		{
			GroupHeaderModel clone = new GroupHeaderModel(_libModel, _groupIndex, _groupInfo,
												_toggleExpandGroupCoreCommand,
												_expandAllGroupsCommand,
												_collapseAllGroupsCommand);
			clone.CopyFrom(this);
			return clone;
		}

		/// <summary>
		/// Ignores any model that is not a GroupHeaderModel; the item list is shared, not copied.
		/// </summary>
		public void CopyFrom(IGroupHeaderModel otherModel)
		{
			GroupHeaderModel ghModel = otherModel as GroupHeaderModel;
			if (ghModel == null)
				return;

			this.HeaderText = ghModel.HeaderText;
			this.SubHeaderText = ghModel.SubHeaderText;
			this.InfoText = ghModel.InfoText;
			this.ShowRating = ghModel.ShowRating;
			this.Rating = ghModel.Rating;
			this.ItemsCount = ghModel.ItemsCount;
			this.SelectedItemsCount = ghModel.SelectedItemsCount;

			_toggleExpandGroupCoreCommand = ghModel._toggleExpandGroupCoreCommand;
			_expandAllGroupsCoreCommand = ghModel._expandAllGroupsCoreCommand;
			_collapseAllGroupsCoreCommand = ghModel._collapseAllGroupsCoreCommand;

			_libModel = ghModel._libModel;
			_groupIndex = ghModel._groupIndex;
			_groupItems = ghModel._groupItems;

			this.RefreshLayout(ghModel._groupInfo);
		}

		/// <summary>
		/// IsCollapsed follows the layout info, so a collapse done by the panel shows up here after
		/// the next RefreshLayout.
		/// </summary>
		public void RefreshLayout(VirtualizingTilePanel.GroupLayoutInfo groupLayoutInfo)
		{
			_groupInfo = groupLayoutInfo;
			this.IsCollapsed = _groupInfo.IsCollapsed;
		}

		/// <summary>
		/// Counts how many of the group's ids the selection model reports as selected; _groupItems
		/// must already be set.
		/// </summary>
		int GetSelectedItemCount()
		{
			int count = 0;
			for (int i = 0; i < _groupItems.Count; i++)
			{
				if (_libModel.SelectionModel.IsSelected(_groupItems[i]))
					count++;
			}
			return count;
		}

		/// <summary>
		/// Appends a translated suffix after " -- ", except for an empty group name or the
		/// favorites group, which get nothing.
		/// </summary>
		string GetMusicDesc(string group)
		{
			if (string.IsNullOrEmpty(group))
				return string.Empty;

			if (group == BrowserGroupPanel.FavoritesLanguageString)
				return string.Empty;

			return " -- " + StringTranslator.GetString("tripleScoopMusicGroupHeaderDescString");
		}

		/// <summary>
		/// Slashes become directory separators before the display-name conversion, so the
		/// separator-based parsing below works on either form.
		/// </summary>
		public void Refresh(String groupDesc, IList<uint> itemList, Int32 hideItemCount)
		{
			BrowserSortKey sortKey = this.LibModel.GroupKey;
			groupDesc = FilePathHelper.GetDisplayPathName(groupDesc.Replace('/', Path.DirectorySeparatorChar));

			_groupItems = itemList;

			// Hidden items are counted too: 5 listed ids with hideItemCount 2 give ItemsCount 7.
			this.ItemsCount = itemList.Count + hideItemCount;
			this.SelectedItemsCount = GetSelectedItemCount();

			bool showRating = false;
			string infoText = "";

			if (sortKey == BrowserSortKey.Rating)
			{
				int rating = 0;
				try
				{
					// Text that is not a number leaves the rating at 0; a number outside the Int32
					// range raises OverflowException, which is not caught.
					rating = Int32.Parse(groupDesc);
				}
				catch (FormatException)
				{ }
				this.Rating = rating;
				showRating = true;
			}
			else if (sortKey == BrowserSortKey.AssetName || sortKey == BrowserSortKey.DbKey)
			{
				// Trailing separators are trimmed so the split finds the last real segment: with
				// backslash separators, "Media\Clips\Beach\" becomes "Media\Clips\Beach", pos is
				// 11, InfoText becomes "Media\Clips" and the header becomes "Beach" before
				// SetDisplayName.
				groupDesc = groupDesc.TrimEnd(Path.DirectorySeparatorChar);
				int pos = groupDesc.LastIndexOf(Path.DirectorySeparatorChar);
				if (pos >= 0 && pos < groupDesc.Length-1)
				{
					infoText = groupDesc.Substring(0, pos);
					groupDesc = groupDesc.Substring(pos + 1);
					GroupTreeModel.SetDisplayName(ref groupDesc);
				}

				BrowserType bt = LibModel.GetCurrentBrowserType();
				// Only the two combined music browser types add the music suffix to the header.
				if (bt == BrowserType.Query_Combined_House_Music || bt == BrowserType.Query_Combined_Custom_Music)
					groupDesc += GetMusicDesc(groupDesc);
			}
			else if (sortKey == BrowserSortKey.LogMonth || sortKey == BrowserSortKey.LogYear)
			{
				// Exactly two segments are swapped into "second first": "X\Y" becomes "Y X"; any
				// other count shows "????".
				string[] dateParts = groupDesc.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
				if (dateParts.Length == 2)
				{
					groupDesc = dateParts[1] + " " + dateParts[0];
				}
				else
				{
					groupDesc = "????";
				}
			}
			else if (sortKey == BrowserSortKey.QueryFavorites)
			{
				groupDesc = groupDesc.TrimEnd(Path.DirectorySeparatorChar);
				groupDesc += GetMusicDesc(groupDesc);
			}
			
			// Rating is kept from an earlier refresh when the key is not Rating, but ShowRating is
			// false then, so it is hidden.
			HeaderText = groupDesc;
			// The translated format string receives the total item count as argument 0 and the
			// selected count as argument 1.
			SubHeaderText = string.Format(StringTranslator.GetString("groupHeaderStatusString"), ItemsCount, SelectedItemsCount);
			InfoText = infoText;
			ShowRating = showRating;
		}

		public IMediaLibraryModel LibModel
		{
			get { return _libModel; }
			private set
			{
				if (_libModel != value)
				{
					_libModel = value;
					OnPropertyChanged("LibModel");
				}
			}
		}

		public bool IsActive
		{
			get { return _isActive; }
			private set
			{
				if (_isActive != value)
				{
					_isActive = value;
					OnPropertyChanged("IsActive");
				}
			}
		}

		public bool IsCollapsed
		{
			get { return _isCollapsed; }
			private set
			{
				if (_isCollapsed != value)
				{
					_isCollapsed = value;
					OnPropertyChanged("IsCollapsed");
				}
			}
		}        
        
		public string HeaderText
		{
			get { return _headerText; }
			private set
			{
				if (_headerText != value)
				{
					_headerText = value;
					OnPropertyChanged("HeaderText");
				}
			}
		}

		public string SubHeaderText
		{
			get { return _subHeaderText; }
			private set
			{
				if (_subHeaderText != value)
				{
					_subHeaderText = value;
					OnPropertyChanged("SubHeaderText");
				}
			}
		}

		public string InfoText
		{
			get { return _infoText; }
			private set
			{
				if (_infoText != value)
				{
					_infoText = value;
					OnPropertyChanged("InfoText");
				}
			}
		}

		public Boolean ShowRating
		{
			get { return _showRating; }
			private set
			{
				if (_showRating != value)
				{
					_showRating = value;
					OnPropertyChanged("ShowRating");
				}
			}
		}

		public int Rating
		{
			get { return _rating; }
			private set
			{
				if (_rating != value)
				{
					_rating = value;
					OnPropertyChanged("Rating");
				}
			}
		}

		public Int32 ItemsCount
		{
			get
			{
				return _itemsCount;
			}
			set
			{
				if (_itemsCount != value)
				{
					_itemsCount = value;
					OnPropertyChanged("ItemsCount");
				}
			}
		}

		public Int32 SelectedItemsCount
		{
			get
			{
				return _selectedItemsCount;
			}
			set
			{
				if (_selectedItemsCount != value)
				{
					_selectedItemsCount = value;
					OnPropertyChanged("SelectedItemsCount");
				}
			}
		}

		public ICommand SelectAllCommand
		{
			get
			{
				return _selectAllCommand;
			}
		}

		void ExecuteSelectAll(object param)
		{
			// Without Ctrl held, the existing selection is cleared first, so the group becomes the
			// whole selection; with Ctrl, the group is added to it.
			if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
				_libModel.SelectionModel.SelectedItems.Clear();

			// Only ids not yet selected are passed to AddItems, so none is added twice.
			List<uint> itemsToSelect = new List<uint>();
			for (int i = 0; i < _groupItems.Count; i++)
			{
				if (!_libModel.SelectionModel.IsSelected(_groupItems[i]))
					itemsToSelect.Add(_groupItems[i]);
			}
			_libModel.SelectionModel.AddItems(itemsToSelect);
		}

		public ICommand ToggleExpandGroupCommand
		{
			get
			{
				return _toggleExpandGroupCommand;
			}
		}

		void ExecuteToggleExpandGroup(object param)
		{
			// Sends this header's group index, not the command parameter, so the owner knows which
			// group to toggle.
			_toggleExpandGroupCoreCommand.Execute(_groupIndex);
		}

		public ICommand ExpandAllGroupsCommand
		{
			get
			{
				return _expandAllGroupsCommand;
			}
		}

		void ExecuteExpandAllGroups(object param)
		{
			_expandAllGroupsCoreCommand.Execute(param);
		}

		public ICommand CollapseAllGroupsCommand
		{
			get
			{
				return _collapseAllGroupsCommand;
			}
		}

		void ExecuteCollapseAllGroups(object param)
		{
			_collapseAllGroupsCoreCommand.Execute(param);
		}

		public ICommand ActivateCommand
		{
			get
			{
				return _activateCommand;
			}
		}

		void ExecuteActivate(object param)
		{
			this.IsActive = true;
		}

		public ICommand DeactivateCommand
		{
			get
			{
				return _deactivateCommand;
			}
		}

		void ExecuteDeactivate(object param)
		{
			this.IsActive = false;
		}

		public ICommand MouseDownCommand
		{
			get
			{
				return _mouseDownCommand;
			}
		}

		/// <summary>
		/// Only a mouse event with ClickCount of exactly 2 toggles the group; single and triple
		/// clicks do nothing.
		/// </summary>
		void ExecuteMouseDown(object param)
		{
			EventCommandParameter<object, System.Windows.Input.MouseButtonEventArgs> epmParam = EventCommandParameter<object, System.Windows.Input.MouseButtonEventArgs>.Cast(param);
			if (epmParam != null && epmParam.EventArgs.ClickCount == 2)
			{
				ToggleExpandGroupCommand.Execute(null);
			}
		}
	}
}
