/*
 * Builds and holds the tree of effect categories that the effects browser shows, with one selected
 * child per level. GetCategories reads group names from the asset database and expands each group
 * recursively into EffectCategory nodes. An optional category list sets the order, names the
 * groups to show directly and supplies tooltips. Groups not in the list go under one popup
 * category. ToggleSubCategory and ClosedToggleSubCategory find a node by its Path and flip the
 * matching selection. Each setter raises PropertyChanged and keeps the State of sibling nodes in
 * step, so one bound view can follow the selection at every level.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows.Input;

namespace MediaEditor
{
    /// <summary>
    /// One node of the category tree; it notifies bindings when its selection, tooltips or State
    /// change.
    /// </summary>
    public class EffectCategory : INotifyPropertyChanged
    {
        /// <summary>
        /// Child nodes, in display order; each child's Index is its position in this collection.
        /// </summary>
        public Collection<EffectCategory> SubCategories = new Collection<EffectCategory>();
        /// <summary>
        /// Back link that the builders set; it stays null for nodes added directly to the root
        /// collection.
        /// </summary>
        public EffectCategory Parent = null;
        /// <summary>
        /// Which child of this node is selected; null when none is.
        /// </summary>
        private EffectCategory _SelectedSubCategory = null;
        private bool _IsPopupCategory = false;
        private string _tooltipText;
        private string _tooltipCaption;
        private int _State;

        /// <summary>
        /// The setter does nothing when the value is unchanged. Otherwise it resets the level below
        /// both the old and the new child, raises two notifications and then updates the State of
        /// every child.
        /// </summary>
        public EffectCategory SelectedSubCategory
        {
            get { return this._SelectedSubCategory; }
            set
            {
                if (value != this._SelectedSubCategory)
                {
                    if (this._SelectedSubCategory != null)
                    {
                        // Setting null on each child runs this same setter again for that child,
                        // so the whole selected chain under the old choice is dropped, not just
                        // one level.
                        foreach (EffectCategory Category in this._SelectedSubCategory.SubCategories)
                        {
                            Category.SelectedSubCategory = null;
                        }
                    }
                    if (value != null)
                    {
                        // The new choice's children are cleared too, so a category that is opened
                        // again shows no stale deeper selection.
                        foreach (EffectCategory Category in value.SubCategories)
                        {
                            Category.SelectedSubCategory = null;
                        }
                    }
                    this._SelectedSubCategory = value;
                    this.OnPropertyChanged("SelectedSubCategory");
                    this.OnPropertyChanged("IsSubCategorySelected");

					foreach (EffectCategory Category in this.SubCategories)
					{
						// Exactly one child gets State 1. With children A, B, C and B selected,
						// the States are 0, 1, 0; with null selected, all are 0.
						Category.State = Category == this._SelectedSubCategory ? 1 : 0;
					}
				}
            }
        }

        public bool IsSubCategorySelected
        {
            get { return (this.SelectedSubCategory != null); }
        }

        public bool IsPopupCategory
        {
            get { return _IsPopupCategory; }
            set { _IsPopupCategory = value; }
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public int Index { get; set; }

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

        /// <summary>
        /// True for children of the popup category built in GetCategories; the control uses it to
        /// close the popup instead of opening another level.
        /// </summary>
        public bool IsPopupLevelChild
        {
            get { return Parent != null && Parent.IsPopupCategory; }
        }

        public int State
        {
            get { return _State; }
            set 
            {
                // Raises State only on an actual change, because the selection setters reassign
                // State to every sibling each time.
                if (_State != value)
                {
                    _State = value;
                    OnPropertyChanged("State");
                }
            }
        }

        public uint AssetType { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Root level of the tree; its items are the top-level categories, and the command is handed on
    /// to the view.
    /// </summary>
    public class FxCategoriesCollection : Collection<EffectCategory>, INotifyPropertyChanged
    {
        private EffectCategory _SelectedSubCategory = null;
        
        public ICommand SelectCategoryCommand { get; private set; }

        public EffectCategory SelectedSubCategory
        {
            get { return this._SelectedSubCategory; }
            // Private so that only the toggle methods change the top-level selection.
            private set
            {
                if (value != this._SelectedSubCategory)
                {
                    if (this._SelectedSubCategory != null)
                    {
                        // Unlike the node setter, this also resets State on the old category's
                        // children. The old category's own SelectedSubCategory field is left as it
                        // is; only its children are reset.
                        foreach (EffectCategory Category in this._SelectedSubCategory.SubCategories)
                        {
                            Category.SelectedSubCategory = null;
                            Category.State = 0;
                        }
                    }
                    this._SelectedSubCategory = value;
                    this.OnPropertyChanged("SelectedSubCategory");
                    this.OnPropertyChanged("IsSubCategorySelected");
                    
                    foreach (EffectCategory Category in this)
					{
						Category.State = Category == this._SelectedSubCategory ? 1 : 0;
					}
				}
            }
        }

        public bool IsSubCategorySelected
        {
            get { return (this.SelectedSubCategory != null); }
        }
        
        #region construction
        public FxCategoriesCollection(ICommand cmd)
        {
            this.SelectCategoryCommand = cmd;
        }
        #endregion

        #region construction helpers

        /// <summary>
        /// Creates one node for group gr, expands all its database subgroups depth first and
        /// appends the node to parent_collection. Example: a parent with Path "Blur" and gr "Soft"
        /// gives "Blur/Soft". Under the popup category, whose Path is "", the result is just
        /// "Soft".
        /// </summary>
        private static void AddExpandFxCategory(Braveren.TaltaNia.AssetDb.DbEffectTypeFlags flags, uint assetType, EffectCategory parent_category, Collection<EffectCategory> parent_collection, string gr)
        {
            EffectCategory c1 = new EffectCategory();
            c1.Parent = parent_category;
            c1.Name = gr;
            if (parent_category == null)
                c1.Path = gr;
            else
                c1.Path = parent_category.Path + (string.IsNullOrEmpty(parent_category.Path) ? "" : "/") + gr;
            c1.AssetType = assetType;

            // The full Path is the lookup key for subgroups, so Path must be set before this call.
            ICollection<string> cs = Braveren.RenroTia.ElromexTools.AssetDbHelper.GetSubFxGroups(c1.Path, flags, assetType);
            foreach (string s in cs)
            {
                AddExpandFxCategory(flags, assetType, c1, c1.SubCategories, s);
            }

            // Index is assigned after the recursion; it equals the node's position in
            // parent_collection, because the add follows immediately.
            c1.Index = parent_collection.Count;

            parent_collection.Add(c1);
        }

        /// <summary>
        /// Appends a flat top-level node that has no database expansion. It returns silently when
        /// the name or path is empty or the collection is null.
        /// </summary>
        public static void AddExpandCategory(string name, string path, string tooltipCaption, string tooltipText, Collection<EffectCategory> categories_collection)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(path) || (categories_collection == null))
                return;

            EffectCategory c1 = new EffectCategory();
            c1.Parent = null;
            c1.Name = name;
            c1.Path = path;
            c1.Index = categories_collection.Count;
            c1.TooltipText = tooltipText;
            c1.TooltipCaption = tooltipCaption;

            categories_collection.Add(c1);
        }

        /// <summary>
        /// FxCategoriesList holds ArrayList entries of the form [name, tooltipText?,
        /// tooltipCaption?]. FxCategoriesAddon[0] names the popup category. When FxCategoriesList
        /// is null, every top-level group is added in database order and no popup is made.
        /// </summary>
        public static FxCategoriesCollection GetCategories(Braveren.TaltaNia.AssetDb.DbEffectTypeFlags flags, uint assetType, 
            ICommand cmd, ArrayList FxCategoriesList, ArrayList FxCategoriesAddon)
        {
            FxCategoriesCollection cc = new FxCategoriesCollection(cmd);
            ICollection<string> gs = Braveren.RenroTia.ElromexTools.AssetDbHelper.GetTopLevelFxGroups(flags, assetType);
            Braveren.RenroTia.ElromexTools.IPixieHandler ph = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.ElromexTools.IPixieHandler>();

            // Stored in a static field, so each call overwrites it with the translation for the
            // current language.
            _stereoscopic = Braveren.AppFramework.WPF.StringTranslator.GetString("__AUTO__Stereoscopic");
            Collection<string> ExtraCats = new Collection<string>();
            if (FxCategoriesList != null)
            {
                // Each entry must be an ArrayList, or the foreach cast throws; element 0 is taken
                // as the category name.
                foreach (ArrayList x in FxCategoriesList)
                {
                    ExtraCats.Add(x[0] as string);
                }
            }

            Collection<string> NormalCats = new Collection<string>();
            Collection<string> addonCats1 = new Collection<string>();

            // Listed groups go to NormalCats unless the group is the stereoscopic one and that
            // feature is off; unlisted groups go to addonCats1. Example: groups {A,B,C} with list
            // {C,A} gives NormalCats {A,C} and addonCats1 {B}.
            foreach (string gr in gs)
            {
                if (FxCategoriesList != null && !ExtraCats.Contains(gr))
                {
                    addonCats1.Add(gr);
                }
                else if (gr != _stereoscopic || ph.IsFeatureEnabled(Braveren.RenroTia.ElromexTools.PixieFeatureenum.Stereoscopic))
                {
                    NormalCats.Add(gr);
                }
            }

            if (FxCategoriesList == null)
            {
                foreach (string gr in gs)
                {
                    AddExpandFxCategory(flags, assetType, null, cc, gr);
                }
            }
            else
            {
                // Iterating ExtraCats makes the list order the display order. In the example above
                // the root gets C, then A. Names in the list that have no database group are
                // skipped.
                foreach (string name in ExtraCats)
                {
                    if (NormalCats.Contains(name))
                    {
                        AddExpandFxCategory(flags, assetType, null, cc, name);
                    }
                }

                // The popup parent is made only when there are unlisted groups and an addon name
                // is given; otherwise those groups are not shown.
                if (addonCats1.Count > 0 && FxCategoriesAddon != null)
                {
                    EffectCategory EXCategory = new EffectCategory();
                    EXCategory.Parent = null;
                    // The empty Path makes children's paths bare group names. It is also what
                    // ClosedToggleSubCategory(string.Empty) matches.
                    EXCategory.Path = "";
                    EXCategory.Name = (FxCategoriesAddon[0] as string);
                    EXCategory.AssetType = assetType;

                    EXCategory.Index = cc.Count;
                    EXCategory.IsPopupCategory = true;
                    cc.Add(EXCategory);

                    foreach (string gr in addonCats1)
                    {
                        AddExpandFxCategory(flags, assetType, EXCategory, EXCategory.SubCategories, gr);
                    }
                }
            }

            // after loading the categories from the asset DB, the tooltips of the categories list override them
            if (FxCategoriesList != null)
            {
                // Only top-level nodes get list tooltips, and for each node the first entry with a
                // matching name and at least two elements wins.
                foreach (EffectCategory EffectCategory in cc)
                {
                    foreach (ArrayList Options in FxCategoriesList)
                    {
                        string FxTypeName = Options[0] as string;
                        if ((FxTypeName == EffectCategory.Name) && (Options.Count > 1))
                        {
                            EffectCategory.TooltipText = Options[1] as string;
                            if (Options.Count > 2)
                            {
                                EffectCategory.TooltipCaption = Options[2] as string;
                            }
                            break;
                        }
                    }
                }
            }
            
            return cc;
        }

        /// <summary>
        /// Appends one category for effect compositions after the database ones. It returns false,
        /// and adds nothing, when that asset type is not in the database or no strings are given.
        /// Element 0 serves as both Name and Path.
        /// </summary>
        public bool AddMyEffectCompositionsCategory(ArrayList MyEffectCompositionsStrings)
        {
            uint eid_effect_id = Braveren.RenroTia.ElromexTools.AssetDbHelper.GetTypeId("EffectComposition");
            if ( !(Braveren.RenroTia.ElromexTools.AssetDbHelper.AssetTypeExistsInDB(eid_effect_id)) 
                || (MyEffectCompositionsStrings == null) 
                || (MyEffectCompositionsStrings.Count == 0))
                return false;

            EffectCategory cc = new EffectCategory();
            cc.Parent = null;
            cc.Name = MyEffectCompositionsStrings[0] as string;
            cc.Path = MyEffectCompositionsStrings[0] as string;
            if (MyEffectCompositionsStrings.Count > 1)
            {
                cc.TooltipText = MyEffectCompositionsStrings[1] as string;
            }
            if (MyEffectCompositionsStrings.Count > 2)
            {
                cc.TooltipCaption = MyEffectCompositionsStrings[2] as string;
            }
            cc.AssetType = eid_effect_id;
            cc.Index = this.Count;

            this.Add(cc);
            return true;
        }

        /// <summary>
        /// Depth-first search by Path. It returns false once the node is found and toggled, so
        /// callers stop, and true to keep searching. A top-level match flips the root selection; a
        /// deeper match flips its parent's selection.
        /// </summary>
        private bool CheckToggleSubCategory(EffectCategory c, string Path)
        {
            if (c.Path == Path)
			{
				if (c.Parent == null)
				{
					if (this.SelectedSubCategory != c)
					{
						// The loop runs once per child, so c's own sub-selection is cleared only
						// when c has children.
						foreach (EffectCategory Category in c.SubCategories)
						{
							c.SelectedSubCategory = null;
						}

						this.SelectedSubCategory = c;
					}
					else
					{
						this.SelectedSubCategory = null;
					}
				}
				else
				{
					if (c.Parent.SelectedSubCategory != c)
					{
						c.Parent.SelectedSubCategory = c;
					}
					else
					{
						c.Parent.SelectedSubCategory = null;
					}
				}
				return false;
            }

            // Every branch is searched, selected or not; the first match anywhere ends the whole
            // search.
            foreach (EffectCategory cs in c.SubCategories)
            {
                if (!CheckToggleSubCategory(cs, Path))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only a top-level node, without recursion. The root selection is cleared only when
        /// that node is the selected one, has the given Path and has no selected child. A popup
        /// category with a choice made inside therefore stays selected.
        /// </summary>
        private bool ClosedCheckToggleSubCategory(EffectCategory c, string Path)
        {
            if (c.Path == Path && this.SelectedSubCategory != null
                && this.SelectedSubCategory.Path == Path && !this.SelectedSubCategory.IsSubCategorySelected)
            {
                if (c.Parent == null)
                {
                    this.SelectedSubCategory = null;
                }
                return false;
            }
            return true;
        }
        #endregion construction helpers

        #region ToggleSubCategory
        /// <summary>
        /// Used when a popup closes. It stops at the first top-level node the check handles.
        /// </summary>
        public void ClosedToggleSubCategory(string path)
        {
            foreach (EffectCategory c in this)
            {
                if (!ClosedCheckToggleSubCategory(c, path))
                    break;
            }
        }

        /// <summary>
        /// Toggles the category with the given Path at whatever depth it sits. Selecting it again
        /// deselects it.
        /// </summary>
        public void ToggleSubCategory(string path)
        {
            foreach (EffectCategory c in this)
            {
                if (!CheckToggleSubCategory(c, path))
                    break;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private static string _stereoscopic;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Three doubles that the constructor sets in argument order.
    /// </summary>
    public struct PZParameter
    {
        public double zoom;
        public double x;
        public double y;

        public PZParameter(double ParZoom, double ParX, double ParY)
        {
            zoom = ParZoom;
            x = ParX;
            y = ParY;
        }
    }
}
