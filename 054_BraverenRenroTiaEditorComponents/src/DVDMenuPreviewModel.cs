/*
 * Builds a DVD menu preview on top of the generic preview model. It holds the menu overlay model
 * passed in at construction, plus bindable state for an empty menu list, a menu color brush and
 * two commands. The value setters raise change notifications so bound views refresh. The command
 * setters also make each newly assigned command re-check whether it can run. Shutdown clears both
 * commands through their setters before the base shutdown runs.
 */
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDMenuPreviewModel : GenericPreviewModel
    {
        private IMenuOverlayModel _menuOverlayModel;
        private bool _isMenuListEmpty;
        private Brush _menuColor;
        private ModelCommand _editMenuCommand;
        private ModelCommand _showSimulatorCommand;

        /// <summary>
        /// Turns off player double-click, picks the default playback display mode and disables mark
        /// in/out for this preview.
        /// </summary>
        public DVDMenuPreviewModel(IMenuOverlayModel menuOverlayModel)
        {
            _menuOverlayModel = menuOverlayModel;

            M_Player.EnableDoubleClick = false;
            M_Player.PlaybackDisplayMode = Braveren.TaltaNia.PlaybackDisplayMode.PS_Default;
            this.EnableMarkInOut = false;
        }

        public IMenuOverlayModel MenuOverlayModel
        {
            get { return _menuOverlayModel; }
        }

        public bool IsMenuListEmpty
        {
            get { return _isMenuListEmpty; }
            set
            {
                // Notifies only on a real change, so assigning the same value again raises
                // nothing.
                if (_isMenuListEmpty != value)
                {
                    _isMenuListEmpty = value;
                    OnPropertyChanged("IsMenuListEmpty");
                }
            }
        }

        public Brush MenuColor
        {
            get { return _menuColor; }
            set
            {
                // Brush does not overload the inequality operator, so this compares references: a
                // different but equal-looking brush instance still notifies.
                if (_menuColor != value)
                {
                    _menuColor = value;
                    OnPropertyChanged("MenuColor");
                }
            }
        }

        public ModelCommand EditMenuCommand
        {
            get { return _editMenuCommand; }
            // Unlike the value properties, this setter always notifies, even when the same command
            // is reassigned; a null command skips the can-execute refresh.
            set
            {
                _editMenuCommand = value;
                OnPropertyChanged("EditMenuCommand");
                if (_editMenuCommand != null)
                {
                    _editMenuCommand.OnCanExecuteChanged();
                }
            }
        }

        public ModelCommand ShowSimulatorCommand
        {
            get { return _showSimulatorCommand; }
            set
            {
                _showSimulatorCommand = value;
                OnPropertyChanged("ShowSimulatorCommand");
                if (_showSimulatorCommand != null)
                {
                    _showSimulatorCommand.OnCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Both commands are cleared through their setters, not the fields, so bindings are told
        /// they are gone before the base model shuts down.
        /// </summary>
        public override bool Shutdown()
        {
            EditMenuCommand = null;
            ShowSimulatorCommand = null;
            
            return base.Shutdown();
        }
    }
}
