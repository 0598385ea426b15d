/*
 * Binding item for one editor in an editor line. It wraps an IEditorModel and exposes active,
 * visibility and mark flags that raise PropertyChanged only on real changes. IsActive also writes
 * through to the model so the two stay in step. ShutdownNestedEditors closes a model's nested tree
 * children-first and stops as soon as any shutdown is refused.
 */
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace DesktopNS
{
    public class EditorLineDocument : INotifyPropertyChanged
    {
        private bool _IsActive;
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                if (_IsActive != value)
                {
                    _IsActive = value;
                    OnPropertyChanged("IsActive");
                    // IsNotActive is computed, so it needs its own notification whenever IsActive
                    // changes.
                    OnPropertyChanged("IsNotActive");
                    // Writes through to the editor, so Model must already be set when this flag
                    // changes.
                    Model.IsActive = value;
                }
            }
        }

        public bool IsNotActive
        {
            get { return !IsActive; }
        }

        /// <summary>
        /// Starts at Visible, the enum's default value, while Mark2Visible starts Collapsed.
        /// </summary>
        private Visibility _markVisible;
        public Visibility MarkVisible
        {
            get { return _markVisible; }
            set
            {
                if (_markVisible != value)
                {
                    _markVisible = value;
                    OnPropertyChanged("MarkVisible");
                }
            }
        }

        private Visibility _mark2Visible = Visibility.Collapsed;
        public Visibility Mark2Visible
        {
            get { return _mark2Visible; }
            set
            {
                if (_mark2Visible != value)
                {
                    _mark2Visible = value;
                    OnPropertyChanged("Mark2Visible");
                }
            }
        }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string ToolTipText
        {
            // Built on each read from the translated prefix and the current model's name.
            get { return StringTranslator.GetString("Desktop.GoBack") + " " + Model.Name; }
        }


        private IEditorModel _Model;
        public IEditorModel Model
        {
            get { return _Model; }
            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    OnPropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Children are shut down before the parent. Shutting a child down may shrink the parent's
        /// NestedModels; when the count differs afterwards, enumeration restarts instead of
        /// continuing over a changed list. Example: parent [A,B]; A closes and is removed, count 2
        /// to 1, so the loop restarts over [B]. Any refusal returns false at once and leaves the
        /// rest open. The model itself is shut down only when bIncludeThis is set and it is a
        /// full-sized editor.
        /// </summary>
        public bool ShutdownNestedEditors(IModel parentModel, bool bIncludeThis)
        {
            bool bStartOverNestedModels = false;
            do
            {
                bStartOverNestedModels = false;
                int nOldCount = parentModel.NestedModels.Count;
                foreach (IModel model in parentModel.NestedModels)
                {
                    if (!ShutdownNestedEditors(model, true))
                    {
                        return false;
                    }

                    if (nOldCount != parentModel.NestedModels.Count)
                    {
                        bStartOverNestedModels = true;
                        break;
                    }
                }
            } while (bStartOverNestedModels);

            if (bIncludeThis && parentModel is IEditorModel editorModel && editorModel.IsFullsized)
            {
                if (!parentModel.Shutdown())
                    return false;
            }

            return true;
        }

    }
}
