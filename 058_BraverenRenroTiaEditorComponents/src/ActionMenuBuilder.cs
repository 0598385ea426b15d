using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Helper class that can build an action menu from dynamically registered registered actions.
    /// The actions registered are by type (id).
    /// </summary>
    class ActionMenuBuilder
    {
        IMediaLibraryModel _libModel;
		uint _recordId;

		/// <summary>
		/// Constructor that builds the menu for all currently selected records.
		/// </summary>
		/// <param name="actionMenu">The menu control to be populated.</param>
		/// <param name="libModel">The library model holding selected objects and actions.</param>
		public ActionMenuBuilder(MenuBase actionMenu, IMediaLibraryModel libModel)
        {
            // InvalidId selects the universal actions and makes a click pass a null record to the
            // callback.
            BuildMenu(actionMenu, libModel, DbRecord.InvalidId);
        }



		/// <summary>
		/// Constructor that builds the menu options to be used for right-clicking on item in the library. The actions from the right-clicked item are appended
		/// to the universal actions. 
		/// </summary>
		/// <param name="actionMenu">The menu control to be populated.</param>
		/// <param name="libModel">The library model holding selected objects and actions.</param>
		public ActionMenuBuilder(MenuBase actionMenu, IMediaLibraryModel libModel, uint recordId)
		{
			BuildMenu(actionMenu, libModel, recordId);
		}



		/// <summary>
		/// Builds the menu based on the given recordId. If recordId == DbRecord.InvalidId, we use the universal actions only.
		/// </summary>
		/// <param name="actionMenu"></param>
		/// <param name="libModel"></param>
		/// <param name="recordId"></param>
		void BuildMenu(MenuBase actionMenu, IMediaLibraryModel libModel, uint recordId)
		{
			_libModel = libModel;
			_recordId = recordId;

			actionMenu.Items.Clear();

			ICollection<ItemAction> actions;
			if (recordId != DbRecord.InvalidId)
			{
				actions = libModel.GetRegisteredActions(recordId);
			}
			else
			{
				actions = libModel.GetRegisteredUniversalActions();
			}

			// A separator is only added when the previous entry was not a separator and it is
			// neither the first nor the last action, so the menu never starts or ends with one;
			// with 5 actions, indices 1 to 3 qualify.
			bool lastWasSeparator = false; // Temporary helper used to avoid two separators next to each other
			int index = 0;
			foreach (ItemAction itemAction in actions)
			{
				// Add separator
				if (itemAction.IsSeparator && !lastWasSeparator && index > 0 && index < actions.Count-1)
				{
					Separator sep = new Separator();
					actionMenu.Items.Add(sep);
					lastWasSeparator = true;
				}


				MenuItem menuItem = null;
				// An action whose label is null or empty adds no menu item and is never connected
				// to a click handler.
				if (!string.IsNullOrEmpty(itemAction.Label))
				{
					// A label such as "Export|To File" builds nested menus; existing items at each
					// level are reused by header text, so actions that share a prefix share a
					// submenu.
					string[] pathArray = itemAction.Label.Split('|');

					ItemCollection itemsCollection = actionMenu.Items;
					foreach (string pathPart in pathArray)
					{
						menuItem = GetMenuItemByHeader(itemsCollection, pathPart);

						if (menuItem == null)
						{
							object header = MenuHeaderFromString(pathPart);
							// A "--" path part adds a separator; menuItem stays null, so the
							// following parts go on into the previous level's items.
							if (header is Separator)
							{
								itemsCollection.Add(header);
							}
							else
							{
								menuItem = new MenuItem();
								menuItem.Header = header;
								itemsCollection.Add(menuItem);
							}
						}
						if (menuItem != null)
						{
							itemsCollection = menuItem.Items;

							// Hook in linked tooltip info
							if (itemAction.LinkedTooltipInfoHolder != null)
							{
								LinkedToolTipEx.SetCaption(menuItem, itemAction.LinkedTooltipInfoHolder.LinkedTooltipCaption);
								LinkedToolTipEx.SetContent(menuItem, itemAction.LinkedTooltipInfoHolder.LinkedTooltipContent);
								LinkedToolTipEx.SetMediaCaption(menuItem, itemAction.LinkedTooltipInfoHolder.LinkedTooltipMediaCaption);
								LinkedToolTipEx.SetMediaLink(menuItem, itemAction.LinkedTooltipInfoHolder.LinkedTooltipMediaLink);
								LinkedToolTipEx.SetMoreInfoCaption(menuItem, itemAction.LinkedTooltipInfoHolder.LinkedTooltipMoreInfoCaption);
								LinkedToolTipEx.SetMoreInfoLink(menuItem, itemAction.LinkedTooltipInfoHolder.LinkedTooltipMoreInfoLink);
							}
						}
					}
				}

				// Connect the menu item with action and register us for callbacks (only for the leaf/bottom menu item, not the intermediary menu).
				if (menuItem != null)
				{
					menuItem.Click += OnActionMenuItemClicked;
					menuItem.Tag = itemAction;
					menuItem.IsChecked = itemAction.IsChecked;
					menuItem.IsEnabled = itemAction.IsEnabled;
					lastWasSeparator = false; // Not a separator
				}

				++index;
			}
		}



		/// <summary>
		/// Debug helper that sets the tooltip on the menu item to the position that we have calculated.
		/// </summary>
		/// <param name="menuItem"></param>
		/// <param name="position"></param>
		[Conditional("DEBUG")]
        void AddDebugTooltip(MenuItem menuItem, double position)
        {
            if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control))
            {
                menuItem.ToolTip = position.ToString();
            }
        }

  

        /// <summary>
		/// Splits a string containing stars, "hello**there", with the star a as a separator for adding a star Path to a TextBlock.
		/// </summary>
		/// <param name="menuHeaderString"></param>
		/// <returns></returns>
		object MenuHeaderFromString(string menuHeaderString)
        {
			if (menuHeaderString == "--")
			{
				return new Separator();
			}
			else if (!menuHeaderString.Contains("*"))
            {
                return menuHeaderString;
            }

            // Build inlines for the Star symbol
            TextBlock tb = new TextBlock();

            // "a*b" splits into ["a","b"], giving the text a, a star and the text b; a leading or
            // trailing star yields an empty piece, which adds no text but still adds its star.
            string[] splittedStrings = menuHeaderString.Split(new char[] { '*' }, System.StringSplitOptions.None);
            int index = 0;
            foreach (string sample in splittedStrings)
            {
                if (sample.Length > 0)
                {
                    tb.Inlines.Add(new Run(sample));
                }
                // Add special star character inline
                if (index < (splittedStrings.Length - 1))
                {
					Path myPath = new Path();
					// Both resources must be in the application resources; FindResource throws if
					// either key is missing.
					myPath.Style = Application.Current.FindResource("Skin02_Browser_ContextMenuContentPathStyle") as Style;
					myPath.Data = Application.Current.FindResource("SkinStarGeometry") as Geometry;

					InlineUIContainer myInlineContainer = new InlineUIContainer();
					myInlineContainer.Child = myPath;

					tb.Inlines.Add(myInlineContainer);
                }
                ++index;
            }
            return tb;
        }



		/// <summary>
		/// Returns a MenuItem from the given ItemCollection with given Header string. 
		/// </summary>
		/// <param name="items"></param>
		/// <param name="header"></param>
		/// <returns></returns>
		MenuItem GetMenuItemByHeader(ItemCollection items, string header)
		{
			foreach (Control c in items)
			{
				MenuItem item = c as MenuItem;
				// Headers built with stars are TextBlocks, so they never match a string here, and
				// a repeated starred path part creates a new item each time.
				if ((item != null) && (item.Header as string == header))
				{
					return item;
				}
			}
			return null;
		}



		/// <summary>
		/// Event handler for menu item click. Invokes any action callback and passes the tag object set on the ItemAction object.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnActionMenuItemClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            ItemAction itemAction = menuItem.Tag as ItemAction;
            if (itemAction.ActionCallback != null)
            {
                // A builder made for one record resolves that record when clicked; a builder for
                // the current selection passes null and leaves the callback to work on the
                // selection through the model.
                if (_recordId != DbRecord.InvalidId)
                {
                    itemAction.ActionCallback(_libModel.GetDbObject(_recordId), itemAction.Tag, _libModel);
                    return;
                }
                itemAction.ActionCallback(null, itemAction.Tag, _libModel);
			}
        }
    }
}
