/*
 * Builds and holds the top level of a tree of effect categories read from the asset database, and
 * tracks which one is selected. GetCategories asks AssetDbHelper for the top-level groups, orders
 * and filters them against an optional layout list, and recursively expands each group's
 * sub-groups into EffectCategory children. Groups the list does not name go under one popup
 * category. Selection is toggled by path through ToggleSubCategory and ClosedToggleSubCategory.
 * The SelectedSubCategory setter is where top-level State changes and PropertyChanged is raised,
 * and a bound control reacts to that event by opening the next level.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections;
using Braveren.ElrenoServices.AssetDb;
using System.ComponentModel;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class FxCategoriesCollection : Collection<EffectCategory>, INotifyPropertyChanged
    {
        EffectCategory _SelectedSubCategory;

        /// <summary>
        /// Stored from the constructor argument; nothing in this class invokes it.
        /// </summary>
        public ICommand SelectCategoryCommand { get; private set; }

        public EffectCategory SelectedSubCategory
        {
            get
            {
                return _SelectedSubCategory;
            }
            
            private set
            {
                // Assigning the current value again does nothing: no events fire and no State
                // changes.
                if (value != _SelectedSubCategory)
                {
                    // Before switching, the old selection's children lose their own selection and
                    // are set DeActivated, so no second-level choice survives the switch.
                    if (_SelectedSubCategory != null)
                    {
                        foreach (EffectCategory cat in _SelectedSubCategory.SubCategories)
                        {
                            cat.SelectedSubCategory = null;
                            cat.State = CategoryState.DeActivated;
                        }
                    }

                    _SelectedSubCategory = value;
                    // IsSubCategorySelected derives from the same field, so its change is raised
                    // together with this one.
                    OnPropertyChanged("SelectedSubCategory");
                    OnPropertyChanged("IsSubCategorySelected");

                    // Only direct members are updated: the new selection becomes Activated and
                    // every other top-level category DeActivated; with null, all of them are
                    // DeActivated.
                    foreach (EffectCategory cat in this)
                    {
                        cat.State = cat == _SelectedSubCategory ? CategoryState.Activated : CategoryState.DeActivated;
                    }
                }
            }
        }

        public bool IsSubCategorySelected
        {
            get { return SelectedSubCategory != null; }
        }

        public FxCategoriesCollection(ICommand cmd)
            : base()
        {
            SelectCategoryCommand = cmd;
        }

        /// <summary>
        /// Creates the category for group gr, expands all its sub-groups depth-first with one
        /// database query per level, and only then appends it to parent_collection. The path joins
        /// the parent's path with '/' unless that path is empty: under 'Blur' the group 'Soft' gets
        /// 'Blur/Soft', while under the popup container, whose Path is empty, it stays 'Soft'.
        /// </summary>
        private static void AddExpandFxCategory(DbEffectTypeFlags flags, uint assetType, EffectCategory parent_category, Collection<EffectCategory> parent_collection, string gr)
        {
            EffectCategory cat = new EffectCategory();
            cat.Parent = parent_category;
            cat.Name = gr;
            if (parent_category == null)
            {
                cat.Path = gr;
            }
            else
            {
                cat.Path = parent_category.Path + (string.IsNullOrEmpty(parent_category.Path) ? "" : "/") + gr;
            }
            cat.AssetType = assetType;
            ICollection<string> children = Braveren.RenroTia.ElromexTools.AssetDbHelper.GetSubFxGroups(cat.Path, flags, assetType);
            foreach (string subgr in children)
            {
                AddExpandFxCategory(flags, assetType, cat, cat.SubCategories, subgr);
            }
            // Index is the position the category takes in its parent list, e.g. the third category
            // added at a level gets Index 2.
            cat.Index = parent_collection.Count;
            parent_collection.Add(cat);
        }

        /// <summary>
        /// Adds a flat top-level category from caller-given strings, with no database lookup,
        /// AssetType or sub-categories; it does nothing when name or path is empty or the
        /// collection is null.
        /// </summary>
        public static void AddExpandCategory(string name, string path, string tooltipCaption, string tooltipText, Collection<EffectCategory> categories_collection)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(path) || categories_collection == null)
                return;
            EffectCategory cat = new EffectCategory();
            cat.Parent = null;
            cat.Name = name;
            cat.Path = path;
            cat.Index = categories_collection.Count;
            cat.TooltipText = tooltipText;
            cat.TooltipCaption = tooltipCaption;
            categories_collection.Add(cat);
        }

        /// <summary>
        /// Each FxCategoriesList entry is an ArrayList: element 0 a category name, 1 an optional
        /// tooltip text, 2 an optional tooltip caption. FxCategoriesAddon element 0 names the popup
        /// container. Without a list, every top-level group is added in the order the database
        /// returns it.
        /// </summary>
        public static FxCategoriesCollection GetCategories(DbEffectTypeFlags flags, uint assetType, ICommand cmd, ArrayList FxCategoriesList, ArrayList FxCategoriesAddon)
        {
            FxCategoriesCollection collection = new FxCategoriesCollection(cmd);
            {
                //build first level (layout decides what to display as popup category and what to display as is)
                ICollection<string> groups = Braveren.RenroTia.ElromexTools.AssetDbHelper.GetTopLevelFxGroups(flags, assetType);

                //remove what is not realy wanted
                Braveren.RenroTia.ElromexTools.IPixieHandler pixieHandler = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.ElromexTools.IPixieHandler>();
                // Kept in a static field, so the translated text is shared by all instances.
                _stereoscopic = Braveren.AppFramework.WPF.StringTranslator.GetString("__AUTO__Stereoscopic");

                Collection<string> FxCategoriesListNames = new Collection<string>();
                if (FxCategoriesList != null)
                {
                    foreach (ArrayList category_def in FxCategoriesList)
                    {
                        FxCategoriesListNames.Add(category_def[0] as string);//First is always the name of the cathegory
                    }
                }
                
                // Unlisted groups are set aside for the popup container; listed groups pass the
                // stereoscopic check into groups_filtered.
                Collection<string> popup_catgories_flat = new Collection<string>();
                Collection<string> groups_filtered = new Collection<string>();

                foreach (string gr in groups)
                {
                    if (FxCategoriesList != null && FxCategoriesListNames.Contains(gr) == false)
                        popup_catgories_flat.Add(gr);
                    else
                    {
                        //'stereoscopic' is left out if it is disabled in pixie
                        if (gr == _stereoscopic && pixieHandler.IsFeatureEnabled(Braveren.RenroTia.ElromexTools.PixieFeatureenum.Stereoscopic) == false)
                            continue;

                        groups_filtered.Add(gr);
                    }
                }

                //Add the simple categories
                if (FxCategoriesList == null)
                {
                    foreach (string gr in groups)
                    {
                        AddExpandFxCategory(flags, assetType, null, collection, gr);
                    }
                }
                else
                {
                    //First add categories from the list in the done order
                    foreach (string gr in FxCategoriesListNames)
                    {
                        // Order comes from the list, not the database; list names that the
                        // database lacks, or that were filtered out, are skipped.
                        if (groups_filtered.Contains(gr))
                            AddExpandFxCategory(flags, assetType, null, collection, gr);
                    }

                    //Then add popup categories that are not in the list from the end
                    if (popup_catgories_flat.Count > 0 && FxCategoriesAddon != null)
                    {
                        // The container gets an empty Path so its children keep their plain group
                        // names as paths, and it is appended after all listed categories. Without
                        // an addon definition the unlisted groups are not added.
                        EffectCategory new_cat = new EffectCategory();
                        new_cat.Parent = null;
                        new_cat.Path = "";
                        new_cat.Name = FxCategoriesAddon[0] as string;
                        new_cat.AssetType = assetType;
                        new_cat.Index = collection.Count;
                        new_cat.IsPopupCategory = true;
                        collection.Add(new_cat);

                        foreach (string name in popup_catgories_flat)
                        {
                            AddExpandFxCategory(flags, assetType, new_cat, new_cat.SubCategories, name);
                        }
                    }
                }
                    
                //Apply the tooltips from the list
                if (FxCategoriesList != null)
                {
                    // Only top-level categories are matched; the first entry with the same name
                    // wins, and an entry holding only a name leaves both tooltips unset.
                    foreach (EffectCategory cat in collection)
                    {
                        foreach (ArrayList category_def in FxCategoriesList)
                        {
                            string name = category_def[0] as string;    //First is always the name of the cathegory
                            if (name == cat.Name && category_def.Count > 1)
                            {
                                cat.TooltipText = category_def[1] as string;
                                if (category_def.Count <= 2)
                                    break;
                                cat.TooltipCaption = category_def[2] as string;
                                break;
                            }
                        }
                    }
                }
            }

            return collection;
        }

        private static string _stereoscopic;

        /// <summary>
        /// Appends a category for effect compositions and reports whether it did. It returns false
        /// when the EffectComposition type is not in the database or no strings are given. Element
        /// 0 serves as both name and path, and elements 1 and 2 as optional tooltip text and
        /// caption.
        /// </summary>
        public bool AddMyEffectCompositionsCategory(ArrayList MyEffectCompositionsStrings)
        {
            uint asset_id = Braveren.RenroTia.ElromexTools.AssetDbHelper.GetTypeId("EffectComposition");
            if (!Braveren.RenroTia.ElromexTools.AssetDbHelper.AssetTypeExistsInDB(asset_id))
                return false;
            if (MyEffectCompositionsStrings == null || MyEffectCompositionsStrings.Count == 0)
                return false;

            EffectCategory cat = new EffectCategory();
            cat.Parent = null;
            cat.Name = MyEffectCompositionsStrings[0] as string;
            cat.Path = MyEffectCompositionsStrings[0] as string;

            if (MyEffectCompositionsStrings.Count > 1)
                cat.TooltipText = MyEffectCompositionsStrings[1] as string;

            if (MyEffectCompositionsStrings.Count > 2)
                cat.TooltipCaption = MyEffectCompositionsStrings[2] as string;

            cat.AssetType = asset_id;
            cat.Index = Count;

            this.Add(cat);
            return true;
        }

        /// <summary>
        /// Depth-first search for the category whose Path equals Path, toggling its selection. It
        /// returns false once found so callers stop, and true when nothing in this subtree matched.
        /// A top-level match toggles this collection's SelectedSubCategory, a deeper one its
        /// parent's, so choosing the selected category again deselects it.
        /// </summary>
        bool CheckToggleSubCategory(EffectCategory c, string Path)
        {
            if (c.Path == Path)
            {
                if (c.Parent == null)
                {
                    if (SelectedSubCategory != c)
                    {
                        foreach (EffectCategory cat in c.SubCategories)
                        {
                            c.SelectedSubCategory = null;
                        }
                        SelectedSubCategory = c;
                    }
                    else
                    {
                        SelectedSubCategory = null;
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
            foreach (EffectCategory cat in c.SubCategories)
            {
                if (!CheckToggleSubCategory(cat, Path))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the top-level selection only when the selected category has this path and nothing
        /// below it is selected. The control's IsPopupClose passes an empty path, which matches the
        /// popup container built with an empty Path.
        /// </summary>
        bool ClosedCheckToggleSubCategory(EffectCategory c, string Path)
        {
            if (c.Path == Path && this.SelectedSubCategory != null && SelectedSubCategory.Path == Path && SelectedSubCategory.IsSubCategorySelected == false)
            {
                if (c.Parent == null)
                {
                    SelectedSubCategory = null;
                }
                // Returning false stops the caller's loop at the first category with a matching
                // path, even when nothing was cleared.
                return false;
            }
            return true;
        }

        public void ClosedToggleSubCategory(string path)
        {
            foreach (EffectCategory cat in this)
            {
                if (!ClosedCheckToggleSubCategory(cat, path))
                    return;
            }
        }

        /// <summary>
        /// Stops at the first match; a path that matches nothing leaves every selection unchanged.
        /// </summary>
        public void ToggleSubCategory(string path)
        {
            foreach (EffectCategory cat in this)
            {
                if(!CheckToggleSubCategory(cat, path))
                    return;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
