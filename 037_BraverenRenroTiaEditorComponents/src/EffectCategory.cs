using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Represents the category in the Effect Gallery
	/// </summary>
	/// <remarks>
	/// A category can have multiple sub-categories, but only one may be active (selected) at any time.
	/// A category can have at most one selected sub-category.
	/// </remarks>
	public class EffectCategory : INotifyPropertyChanged
	{
		/// <summary>
		/// The parent of this category. Will be null for a top-level category
		/// </summary>
		public EffectCategory Parent = null;

		private EffectCategory _SelectedSubCategory = null;	// Which child is currently selected

		/// <summary>
		/// The selected sub-category of this category.
		/// </summary>
		public EffectCategory SelectedSubCategory
		{
			get { return _SelectedSubCategory; }
			set
			{
				// Assigning the current value does nothing and raises no notifications.
				if (value != _SelectedSubCategory)
				{

					// Clears the selections held by the children of both the old and the new
					// child. Each assignment re-enters this setter, so everything selected further
					// down those branches is cleared as well.
					if (_SelectedSubCategory != null)
					{
						foreach (EffectCategory cat in _SelectedSubCategory.SubCategories)
							cat.SelectedSubCategory = null;
					}
					if (value != null)
					{
						foreach (EffectCategory cat in value.SubCategories)
							cat.SelectedSubCategory = null;
					}

					_SelectedSubCategory = value;
					// IsSubCategorySelected derives from this field, so it is raised too.
					OnPropertyChanged("SelectedSubCategory");
					OnPropertyChanged("IsSubCategorySelected");
					// The selected child gets State 1 and every other child 0; with null, every
					// child gets 0.
					foreach (var cat in SubCategories)
					{
						cat.State = (cat == _SelectedSubCategory ? 1 : 0);
					}
				}
			}
		}

		/// <summary>
		/// Clients can bind to this for up-to-date on whether we have a subcategory selected or not
		/// </summary>
		public bool IsSubCategorySelected
		{
			get { return SelectedSubCategory != null; }
		}


		private bool _IsPopupCategory;
		public bool IsPopupCategory// Is this category presented as a dropdown for children
		{
			get { return _IsPopupCategory; }
			set { _IsPopupCategory = value; }
		}
		public String Name { get; set; }        // Name, displayed in user interface
		public String Path { get; set; }       // Path of this category
		public int Index { get; set; }          // Index of this object in our parent's subCategory collection


		private string _tooltipText;
		private string _tooltipCaption;
		public string TooltipText
		{
			get { return _tooltipText; }
			set
			{
				_tooltipText = value;
				OnPropertyChanged("TooltipText");
			}
		}
		public string TooltipCaption
		{
			get { return _tooltipCaption; }
			set
			{
				_tooltipCaption = value;
				OnPropertyChanged("TooltipCaption");
			}
		}

		public bool IsPopupLevelChild
		{
			get
			{            
				// Always false for a top-level category, which has no Parent.
				return ((Parent != null) && Parent.IsPopupCategory);                 
			}
		}

		private int _State;
		/// <summary>
		/// Used for view state management.
		/// 0 - unselected, 1 - selected
		/// </summary>
		public int State
		{
			get { return _State; }
			set
			{
				if (_State != value)
				{
					_State = value;
					OnPropertyChanged("State");
				}
			}
		}

        /// <summary>
		/// The asset type of the effect objects contained by this category.
		/// </summary>
        public uint AssetType 
        {
            get;
            set;
        }


		/// <summary>
		/// Child categories
		/// For us, these are child categories, not contents of this node.
		/// </summary>
		public System.Collections.ObjectModel.Collection<EffectCategory> SubCategories = new System.Collections.ObjectModel.Collection<EffectCategory>();


		#region INotifyPropertychanged
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Skips raising the event when nothing has subscribed.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion INotifyPropertychanged

	}
}
