/*
 * Exposes add, delete and delete-all keyframe commands for a context menu and forwards each one to
 * the implementation object passed in. Every implementation method takes a flag: true only asks
 * whether the action is possible and backs CanExecute, false performs it. Adding a keyframe is
 * also gated on a feature flag, read through a helper that is fetched lazily.
 */
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class KeyframeContextMenuModel : Braveren.AppFramework.WPF.Model, IKeyframeContextMenuModel
    {
        private IKeyframeContextMenuImplementation _impl;
        private Braveren.AppFramework.WPF.ModelCommand _addKeyframeCommand;
        private Braveren.AppFramework.WPF.ModelCommand _deleteKeyframeCommand;
        private Braveren.AppFramework.WPF.ModelCommand _deleteAllKeyframesCommand;
        /// <summary>
        /// Filled on first access of IsFeatureEnabled rather than in the constructor.
        /// </summary>
        private Braveren.RenroTia.Api.IPixieHelper _isFeatureEnabled;

        public KeyframeContextMenuModel(IKeyframeContextMenuImplementation impl)
        {
            _impl = impl;
            _addKeyframeCommand = new Braveren.AppFramework.WPF.ModelCommand(new Braveren.AppFramework.WPF.ModelCommandExecute(ExecuteAddKeyframe), new Braveren.AppFramework.WPF.ModelCommandCanExecute(CanExecuteAddKeyframe));
            _deleteKeyframeCommand = new Braveren.AppFramework.WPF.ModelCommand(new Braveren.AppFramework.WPF.ModelCommandExecute(ExecuteDeleteKeyframe), new Braveren.AppFramework.WPF.ModelCommandCanExecute(CanExecuteDeleteKeyframe));
            _deleteAllKeyframesCommand = new Braveren.AppFramework.WPF.ModelCommand(new Braveren.AppFramework.WPF.ModelCommandExecute(ExecuteDeleteAllKeyframes), new Braveren.AppFramework.WPF.ModelCommandCanExecute(CanExecuteDeleteAllKeyframes));
        }

        #region Command AddKeyframe

        public ICommand AddKeyframeCommand
        {
            get { return _addKeyframeCommand; }
        }

        private void ExecuteAddKeyframe(object parameter)
        {
            // false performs the add; CanExecuteAddKeyframe calls the same method with true to
            // only test it.
            _impl.AddKeyframe(false);
        }

        private bool CanExecuteAddKeyframe(object parameter)
        {
            // With no helper available the feature check is skipped and the implementation alone
            // decides.
            if (this.IsFeatureEnabled != null)
            {
                // The change notice is raised on every CanExecute query, before the flag is read.
                this.IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.Pixie_CGP_Keyframes.ToString());

                // A disabled feature disables the command even when the implementation could add a
                // keyframe.
                if (this.IsFeatureEnabled[PixieFeatureenum.Pixie_CGP_Keyframes.ToString()] == false)
                {
                    return false;
                }
            }
            
            return _impl.AddKeyframe(true);
        }

        #endregion

        #region Command DeleteKeyframe

        public ICommand DeleteKeyframeCommand
        {
            get { return _deleteKeyframeCommand; }
        }

        private void ExecuteDeleteKeyframe(object parameter)
        {
            _impl.DeleteKeyframe(false);
        }

        private bool CanExecuteDeleteKeyframe(object parameter)
        {
            // Same convention as adding: true only tests whether deletion is possible.
            return _impl.DeleteKeyframe(true);
        }

        #endregion

        #region Command DeleteAllKeyframes

        public ICommand DeleteAllKeyframesCommand
        {
            get { return _deleteAllKeyframesCommand; }
        }

        private void ExecuteDeleteAllKeyframes(object parameter)
        {
            _impl.DeleteAllKeyframes(false);
        }

        private bool CanExecuteDeleteAllKeyframes(object parameter)
        {
            return _impl.DeleteAllKeyframes(true);
        }

        #endregion

        #region IKeyFramesContextMenuModel Members

        public IPixieHelper IsFeatureEnabled
        {
            get 
            {
                // If the lookup returns null the field stays null, so the lookup is repeated on
                // the next access.
                if (_isFeatureEnabled == null)
                {
                    _isFeatureEnabled = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.Api.IPixieHelper>();                    
                }

                return _isFeatureEnabled; 
            }
        }

        #endregion
    }
}
