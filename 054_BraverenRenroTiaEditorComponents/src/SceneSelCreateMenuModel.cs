/*
 * Adds create-menu options to the shared scene-selection model. The constructor chooses whether
 * the scene-add options are shown, and choosing to add scenes to an existing sequence hides the
 * selection-handling options.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    internal class SceneSelCreateMenuModel : SceneSelCommonModel
    {
        private bool _showSceneAddOptions;
        private bool _addSceneToExistingSequence;
        private bool _showSelectionHandlingOptions;
        private bool _auto = true;


        /// <summary>
        /// The int interval is widened to double and then converted to MTime, so 10 becomes an
        /// MTime of 10.0. A new menu hides the scene-add options and an existing one shows them;
        /// selection-handling options are shown either way.
        /// </summary>
        public SceneSelCreateMenuModel(bool newMenu, bool isPartOfSceneSelectionMenu, int defaultOptimalInternval, double frameRate) 
                    : base(isPartOfSceneSelectionMenu, (MTime)(double)defaultOptimalInternval, frameRate)
        {
            if(newMenu)
            {
                ShowSceneAddOptions = false;
                ShowSelectionHandlingOptions = true;
            }
            else
            {
                ShowSceneAddOptions = true;
                ShowSelectionHandlingOptions = true;
            }
        }


        public bool ShowSceneAddOptions
        {
            get => _showSceneAddOptions;
            private set
            {
                _showSceneAddOptions = value;
                OnPropertyChanged("ShowSceneAddOptions");
            }
        }


        public bool AddSceneToExistingSequence
        {
            get => _addSceneToExistingSequence;
            set
            {
                _addSceneToExistingSequence = value;

                OnPropertyChanged("AddSceneToExistingSequence");

                // Keeps the two in opposition: true hides selection handling, and false shows it
                // again.
                ShowSelectionHandlingOptions = !value;
            }
        }


        public bool StartNewSceneSequence => !AddSceneToExistingSequence;

        public bool ShowSelectionHandlingOptions { get => _showSelectionHandlingOptions; private set  {  _showSelectionHandlingOptions = value; OnPropertyChanged("ShowSelectionHandlingOptions"); } }

        public bool AutoMode { get => _auto; set { _auto = value; OnPropertyChanged("AutoMode"); } }
    }
}
