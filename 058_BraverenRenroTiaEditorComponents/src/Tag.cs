/*
 * A tag node in a tree whose selection, hover and current-item state is kept in a shared
 * TagEditorModel rather than on the node, split between a manager selection model and a filter
 * selection model. The node subscribes to both models' collection and property change events and
 * turns them into change notifications for its own IsManagerSelected, IsFilterSelected and
 * IsCurrentItem, so bound views refresh. Its label is either the inherited FullPath (hierarchical)
 * or a separate flat _label. Renames are passed to the model's RenameTag, and renaming the last
 * segment of a hierarchical tag also renames its descendants by prefix. SetTreeTagEditorModel and
 * ClearTreeTagEditorModel attach and detach a whole subtree, and members that read the model need
 * one attached first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class Tag : TreeNode
    {
        /// <summary>
        /// Longest label allowed: Rename truncates to it, and ValidateTagName rejects names longer
        /// than this after trimming.
        /// </summary>
        public static readonly int MaxLength = 100;

        /// <summary>
        /// Null after the parameterless constructor until SetTreeTagEditorModel assigns it.
        /// </summary>
        private TagEditorModel _tagEditorModel;

        #region Constructor
        /// <summary>
        /// Used by Clone, which then overwrites _isHierarchical; no model is set and no handlers
        /// are attached.
        /// </summary>
        public Tag()
        {
            _isHierarchical = true;
        }

        /// <summary>
        /// The handlers stay attached until ClearTreeTagEditorModel, so the selection models keep a
        /// reference to this tag until then.
        /// </summary>
        public Tag(TagEditorModel tagEditorModel, bool isHierarchical)
        {
            _isHierarchical = isHierarchical;
            _tagEditorModel = tagEditorModel;

            _tagEditorModel.ManagerSelectionModel.SelectedItems.CollectionChanged += OnManagerSelectedItemsChanged;
            _tagEditorModel.FilterSelectionModel.SelectedItems.CollectionChanged += OnFilterSelectedItemsChanged;

            _tagEditorModel.ManagerSelectionModel.PropertyChanged += OnSelectionModelPropertyChanged;
            _tagEditorModel.FilterSelectionModel.PropertyChanged += OnSelectionModelPropertyChanged;
        }

        /// <summary>
        /// Either model changing CurrentItem re-raises IsCurrentItem on every subscribed tag,
        /// because the getter compares both models' CurrentItem with this tag.
        /// </summary>
        private void OnSelectionModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentItem")
            {
                RaisePropertyChanged("IsCurrentItem");
            }
        }

        /// <summary>
        /// Raised for every change to the manager selection, whichever tags were added or removed,
        /// so every subscribed tag re-reads its state.
        /// </summary>
        private void OnManagerSelectedItemsChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IsManagerSelected");
        }

        /// <summary>
        /// Raises only when this tag is among the added or removed items, or on Reset, whose item
        /// lists may not name it; adding tag B to the filter selection does not notify tag A.
        /// </summary>
        private void OnFilterSelectedItemsChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            bool raiseEvent = e.Action == NotifyBraverenCollectionChangedAction.Reset;

            if (e.NewItems != null)
            {
                foreach (Tag tag in e.NewItems)
                {
                    if (tag == this)
                    {
                        raiseEvent = true;
                        break;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (Tag tag in e.OldItems)
                {
                    if (tag == this)
                    {
                        raiseEvent = true;
                        break;
                    }
                }
            }

            if (raiseEvent)
            {
                RaisePropertyChanged("IsFilterSelected");
            }
        }
        #endregion

        #region Properties
        private TagState _state;

        public TagState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Read live from the model each time, with no change notification from this class.
        /// </summary>
        public TagListSortOrder SortOrder
        {
            get { return _tagEditorModel.ActiveSortOrder; }
        }

        private TagMatchClass _matchClass;

        public TagMatchClass MatchClass
        {
            get { return _matchClass; }
            set
            {
                if (_matchClass != value)
                {
                    _matchClass = value;
                    RaisePropertyChanged("MatchClass");
                }
            }
        }

        private TagMatchClass _realMatchClass;

        public TagMatchClass RealMatchClass
        {
            get { return _realMatchClass; }
            set
            {
                if (_realMatchClass != value)
                {
                    _realMatchClass = value;
                    RaisePropertyChanged("RealMatchClass");
                }
            }
        }

        private int _matchingCount;

        public int MatchingCount
        {
            get { return _matchingCount; }
            set
            {
                _matchingCount = value;
                RaisePropertyChanged("MatchingCount");
            }
        }

        public TagEditorModel TagEditorModel
        {
            get { return _tagEditorModel; }
        }

        /// <summary>
        /// Asked of the model on every read; not cached and not notified.
        /// </summary>
        public int TaggedItemsCount
        {
            get { return _tagEditorModel.GetTaggedItemCount(this); }
        }

        /// <summary>
        /// The setter checks Contains so the tag is never added twice; it raises no notification
        /// itself, because OnManagerSelectedItemsChanged does that once the collection changes.
        /// </summary>
        public bool IsManagerSelected
        {
            get { return _tagEditorModel.ManagerSelectionModel.IsSelected(this); }
            set
            {
                if (value)
                {
                    if (!_tagEditorModel.ManagerSelectionModel.SelectedItems.Contains(this))
                    {
                        _tagEditorModel.ManagerSelectionModel.SelectedItems.Add(this);
                    }
                }
                else
                {
                    _tagEditorModel.ManagerSelectionModel.SelectedItems.Remove(this);
                }
            }
        }

        /// <summary>
        /// Reads false while tag filtering is disabled, even if the tag is in the selection. The
        /// setter adds only while filtering is enabled but always removes on false, and raises the
        /// notification itself, which OnFilterSelectedItemsChanged may raise again.
        /// </summary>
        public bool IsFilterSelected
        {
            get { return _tagEditorModel.FilterSelectionModel.IsSelected(this) && _tagEditorModel.IsLibraryFilteringByTagsEnabled(); }
            set
            {
                if (value)
                {
                    if (_tagEditorModel.IsLibraryFilteringByTagsEnabled() && !_tagEditorModel.FilterSelectionModel.SelectedItems.Contains(this))
                    {
                        _tagEditorModel.FilterSelectionModel.SelectedItems.Add(this);
                    }
                }
                else
                {
                    _tagEditorModel.FilterSelectionModel.SelectedItems.Remove(this);
                }
                RaisePropertyChanged("IsFilterSelected");
            }
        }

        /// <summary>
        /// True when this tag is the current item of either selection model.
        /// </summary>
        public bool IsCurrentItem
        {
            get
            {
                return _tagEditorModel.ManagerSelectionModel.CurrentItem == this ||
                       _tagEditorModel.FilterSelectionModel.CurrentItem == this;
            }
        }

        /// <summary>
        /// Hover is one model-wide HoverTag: setting true replaces whatever tag was hovered, and
        /// setting false clears it only when this tag is the hover tag, because of the guard.
        /// </summary>
        public bool IsHoverItem
        {
            get { return _tagEditorModel.HoverTag == this; }
            set
            {
                if (value != (_tagEditorModel.HoverTag == this))
                {
                    if (value)
                    {
                        _tagEditorModel.HoverTag = this;
                    }
                    else
                    {
                        _tagEditorModel.HoverTag = null;
                    }
                    RaisePropertyChanged("IsHoverItem");
                }
            }
        }

        private bool _isDropHighlighted;

        public bool IsDropHighlighted
        {
            get { return _isDropHighlighted; }
            set
            {
                if (_isDropHighlighted != value)
                {
                    _isDropHighlighted = value;
                    RaisePropertyChanged("IsDropHighlighted");
                }
            }
        }

        private bool _isEditing;

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    RaisePropertyChanged("IsEditing");
                }
            }
        }

        /// <summary>
        /// When true, the Label setter reports renames to the model; Rename and RenameShortLabel
        /// call the model whether or not it is set.
        /// </summary>
        private bool _autoUpdateDb;

        public bool AutoUpdateDataBase
        {
            get { return _autoUpdateDb; }
            set { _autoUpdateDb = value; }
        }

        /// <summary>
        /// Chooses whether Label is backed by the inherited FullPath or by _label.
        /// </summary>
        private bool _isHierarchical;

        private string _label;

        /// <summary>
        /// The setter ignores null and unchanged values and reads the old label before assigning,
        /// so RenameTag gets the old and new pair. ShortLabel is notified too because it comes from
        /// the same path.
        /// </summary>
        public string Label
        {
            get
            {
                if (_isHierarchical)
                {
                    return FullPath;
                }
                return _label;
            }
            set
            {
                string old = _isHierarchical ? FullPath : _label;
                if (old != value && value != null)
                {
                    if (_autoUpdateDb)
                    {
                        _tagEditorModel.RenameTag(old, value);
                    }

                    if (_isHierarchical)
                    {
                        FullPath = value;
                    }
                    else
                    {
                        _label = value;
                    }

                    RaisePropertyChanged("Label");
                    RaisePropertyChanged("ShortLabel");
                }
            }
        }

        /// <summary>
        /// Returns the text after the last PathSeparator. With a '/' separator, "Animals/Cats"
        /// gives "Cats". A path with no separator, or one ending in it such as "Animals/", is
        /// returned whole.
        /// </summary>
        public string ShortLabel
        {
            get
            {
                if (!_isHierarchical) return Label;

                int index = FullPath.LastIndexOf(PathSeparator);
                if (index >= 0 && index < FullPath.Length - 1)
                {
                    return FullPath.Substring(index + 1);
                }
                else
                {
                    return FullPath;
                }
            }
        }

        private int _customSortPosition;

        public int CustomSortPosition
        {
            get { return _customSortPosition; }
            set
            {
                _customSortPosition = value;
                RaisePropertyChanged("CustomSortPosition");
            }
        }

        private int _elasticSortPosition;

        public int ElasticSortPosition
        {
            get { return _elasticSortPosition; }
            set
            {
                _elasticSortPosition = value;
                RaisePropertyChanged("ElasticSortPosition");
            }
        }
        #endregion

        #region Operations
        /// <summary>
        /// Deletion goes through the model's DeleteTag command, with this tag as the parameter.
        /// </summary>
        public void Delete()
        {
            _tagEditorModel.DeleteTag.Execute(this);
        }

        /// <summary>
        /// Returns true on success or when nothing changes, and false only on a name conflict. The
        /// new name goes to the model's RenameTag; this method does not assign Label itself.
        /// </summary>
        public bool Rename(string newLabel, TagRenameOptions options)
        {
            if (newLabel == Label)
            {
                return true;
            }

            // A change of case only, such as "cats" to "Cats", skips the existence check so the
            // tag does not collide with itself.
            if (string.Compare(Label, newLabel, true) != 0 &&
                options == TagRenameOptions.CheckExisting && _tagEditorModel.FindTag(newLabel) != null)
            {
                return false;
            }

            // Truncation happens after the conflict check, so the truncated name is not looked up
            // again.
            if (newLabel.Length > MaxLength)
            {
                //truncate the long name.
                newLabel = newLabel.Substring(0, MaxLength);
            }

            _tagEditorModel.RenameTag(Label, newLabel);
            return true;
        }

        /// <summary>
        /// Keeps everything up to and including the last PathSeparator and replaces the final
        /// segment. With a '/' separator, "Animals/Cats" renamed to "Dogs" becomes "Animals/Dogs".
        /// The name is not truncated to MaxLength here.
        /// </summary>
        public bool RenameShortLabel(string newShortLabel, TagRenameOptions options)
        {
            if (!_isHierarchical) return Rename(newShortLabel, options);

            if (ShortLabel != newShortLabel)
            {
                string newLabel;
                int index = FullPath.LastIndexOf(PathSeparator);
                if (index >= 0)
                {
                    newLabel = FullPath.Substring(0, index + 1) + newShortLabel;
                }
                else
                {
                    newLabel = newShortLabel;
                }

                if (string.Compare(ShortLabel, newShortLabel, true) != 0 &&
                    options == TagRenameOptions.CheckExisting && _tagEditorModel.FindTag(newLabel) != null)
                {
                    return false;
                }

                _tagEditorModel.RenameTag(FullPath, newLabel);
                // Descendants are renamed by prefix: "Animals/Cats/" becomes "Animals/Dogs/", so
                // "Animals/Cats/Small" becomes "Animals/Dogs/Small".
                if (Children.Count > 0)
                {
                    _tagEditorModel.RenameTags(FullPath + "/", newLabel + "/");
                }
            }
            return true;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Depth-first and pre-order: checks this node, then each child subtree in order, and
        /// returns the first case-sensitive exact Label match, or null.
        /// </summary>
        public Tag FindTag(string label)
        {
            if (Label.Equals(label)) return this;

            foreach (Tag tag in Children)
            {
                Tag subFind = tag.FindTag(label);
                if (subFind != null) return subFind;
            }

            return null;
        }

        /// <summary>
        /// Detaches this node's handlers and recurses into the children even when this node has no
        /// model. The _tagEditorModel field itself is kept.
        /// </summary>
        public void ClearTreeTagEditorModel()
        {
            if (_tagEditorModel != null)
            {
                _tagEditorModel.ManagerSelectionModel.SelectedItems.CollectionChanged -= OnManagerSelectedItemsChanged;
                _tagEditorModel.FilterSelectionModel.SelectedItems.CollectionChanged -= OnFilterSelectedItemsChanged;

                _tagEditorModel.ManagerSelectionModel.PropertyChanged -= OnSelectionModelPropertyChanged;
                _tagEditorModel.FilterSelectionModel.PropertyChanged -= OnSelectionModelPropertyChanged;
            }

            foreach (Tag tag in Children)
            {
                tag.ClearTreeTagEditorModel();
            }
        }

        /// <summary>
        /// Does not detach handlers from a previous model, so call ClearTreeTagEditorModel first
        /// when replacing one. Calling this twice with the same model attaches every handler twice.
        /// </summary>
        public void SetTreeTagEditorModel(TagEditorModel model)
        {
            _tagEditorModel = model;

            _tagEditorModel.ManagerSelectionModel.SelectedItems.CollectionChanged += OnManagerSelectedItemsChanged;
            _tagEditorModel.FilterSelectionModel.SelectedItems.CollectionChanged += OnFilterSelectedItemsChanged;

            _tagEditorModel.ManagerSelectionModel.PropertyChanged += OnSelectionModelPropertyChanged;
            _tagEditorModel.FilterSelectionModel.PropertyChanged += OnSelectionModelPropertyChanged;

            foreach (Tag tag in Children)
            {
                tag.SetTreeTagEditorModel(model);
            }
        }

        /// <summary>
        /// Null, empty, whitespace-only (space and tab) and names ending in "/" all return
        /// EmptyName. The trimmed name is written back through ref only when validation reaches the
        /// trim step.
        /// </summary>
        public static TagValidationResult ValidateTagName(ref string tagName)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                return TagValidationResult.EmptyName;
            }

            if (tagName.Trim(" \t".ToCharArray()).Length == 0)
            {
                return TagValidationResult.EmptyName;
            }

            if (tagName.EndsWith("/"))
            {
                return TagValidationResult.EmptyName;
            }

            tagName = tagName.Trim(" \t".ToCharArray());

            // The length is checked after trimming, so 101 characters with one leading space trim
            // to 100 and pass.
            if (tagName.Length > MaxLength)
            {
                return TagValidationResult.TooLongName;
            }

            return TagValidationResult.Ok;
        }
        #endregion

        /// <summary>
        /// Copies the base node through CopyFrom and then the local fields. The model is not copied
        /// and nothing is subscribed, so a clone stays detached until SetTreeTagEditorModel.
        /// </summary>
        public override object Clone()
        {
            var newTag = new Tag();
            newTag.CopyFrom(this);
            newTag._state = _state;
            newTag._matchingCount = _matchingCount;
            newTag._autoUpdateDb = _autoUpdateDb;
            newTag._isEditing = _isEditing;
            newTag._matchClass = _matchClass;
            newTag._realMatchClass = _realMatchClass;
            newTag._customSortPosition = _customSortPosition;
            newTag._elasticSortPosition = _elasticSortPosition;
            newTag._isDropHighlighted = _isDropHighlighted;
            newTag._isHierarchical = _isHierarchical;
            newTag._label = _label;
            return newTag;
        }
    }
}
