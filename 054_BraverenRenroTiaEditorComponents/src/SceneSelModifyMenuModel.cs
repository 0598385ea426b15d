/*
 * Extends the shared scene-selection model with a choice of what to do with existing links, plus
 * two flags the caller sets about the current selection and markers. The three link options act as
 * one exclusive group: each setter stores its value, clears the other two and notifies all three.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    internal class SceneSelModifyMenuModel : SceneSelCommonModel
    {
        private bool _removeOldLinksAndCreateNew;
        private bool _removeLinksAndLinkManual;

        //behaviors which are only applicable at this point in time
        private bool _isAnySelectedItem;
        private bool _isAnyMarker;

        public SceneSelModifyMenuModel(bool isMenuPartofSceneSelection, MTime defaultOptimalInterval, double frameRate)
                    : base(isMenuPartofSceneSelection, defaultOptimalInterval, frameRate) { }


        /// <summary>
        /// Default choice; the other two options start false.
        /// </summary>
        private bool _keepExistingLinks = true;
        public bool KeepExistingLinks
        {
            get => _keepExistingLinks;
            set
            {
                _keepExistingLinks = value;
                _removeOldLinksAndCreateNew = false;
                _removeLinksAndLinkManual   = false;
                OnPropertyChanged("KeepExistingLinks");
                OnPropertyChanged("RemoveOldLinksAndCreateNew");
                OnPropertyChanged("RemoveLinksAndLinkManual");
            }
        }

        /// <summary>
        /// Writing false to any option clears all three, so the group can end with none selected.
        /// Example: with KeepExistingLinks true, setting this true leaves only it set, and setting
        /// it false afterwards leaves all three false.
        /// </summary>
        public bool RemoveOldLinksAndCreateNew
        {
            get => _removeOldLinksAndCreateNew;
            set
            {
                _removeOldLinksAndCreateNew = value;
                _keepExistingLinks   = false;
                _removeLinksAndLinkManual = false;
                OnPropertyChanged("KeepExistingLinks");               
                OnPropertyChanged("RemoveOldLinksAndCreateNew");
                OnPropertyChanged("RemoveLinksAndLinkManual");
            }
        }

        public bool RemoveLinksAndLinkManual
        {
            get => _removeLinksAndLinkManual;
            set
            {
                _removeLinksAndLinkManual = value;
                _keepExistingLinks   = false;
                _removeOldLinksAndCreateNew = false;
                OnPropertyChanged("KeepExistingLinks");
                OnPropertyChanged("RemoveOldLinksAndCreateNew");
                OnPropertyChanged("RemoveLinksAndLinkManual");
            }
        }


        /// <summary>
        /// A plain notifying flag with no side effects on the link options.
        /// </summary>
        public bool IsAnySelectedItem { get => _isAnySelectedItem; set  { _isAnySelectedItem = value;  OnPropertyChanged("IsAnySelectedItem"); }    }

        public bool IsAnyMarker { get => _isAnyMarker; set { _isAnyMarker = value; OnPropertyChanged("IsAnyMarker"); } }
    }
}
