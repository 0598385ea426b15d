/*
 * Builds the menu entry for one clip mask: a display name plus a fixed set of named commands taken
 * from the clip mask's item model. Both are exposed through read-only properties.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	using System.Windows;
	using System.Windows.Controls;
    using System.Collections.Generic;
    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
	/// <summary>
	/// Menu item model of a clip mask with its sub commands.
	/// </summary>
	public class ClipMaskMenuItemModle
	{
        private readonly string _ClipMaskName = "";
        public string ItemName
        {
            get
            {
                return _ClipMaskName;
            }
        }
        private readonly IClipMaskItemModel _clipMaskItemModel = null;

        /// <summary>
        /// Filled only by the constructor, so it always holds these four entries; CommandItems
        /// returns this list object itself.
        /// </summary>
        private List<CommandMenuItemModel> _subCommandList = new List<CommandMenuItemModel>();
        public IEnumerable<CommandMenuItemModel> CommandItems
        {
            get
            {
                return _subCommandList;
            }
        }
        /// <summary>
        /// Constructor of ClipMaskMenuItemModle. Associate each of the menu items with a callback
        /// </summary>
        public ClipMaskMenuItemModle(string itemName, IClipMaskItemModel clipModel)
        {
            _ClipMaskName = itemName;
            // clipModel must not be null, because its command properties are read right after this
            // line and a null would throw NullReferenceException.
            _clipMaskItemModel = clipModel;
            // The order of the Add calls is the order of the entries in CommandItems: Edit, Copy,
            // Cut, Delete.
            _subCommandList.Add(new CommandMenuItemModel("Edit", _clipMaskItemModel.EditCommand));
            _subCommandList.Add(new CommandMenuItemModel("Copy", _clipMaskItemModel.CopyCommand));
            _subCommandList.Add(new CommandMenuItemModel("Cut", _clipMaskItemModel.CutCommand));
            _subCommandList.Add(new CommandMenuItemModel("Delete", _clipMaskItemModel.DeleteCommand));
        }
	}
}
