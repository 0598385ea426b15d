/*
 * Hosts the motion attributes control as a view and holds the three expand/collapse flags that the
 * control binds to. The view sets itself as the control's DataContext, so the XAML binds directly
 * to IsPresetsExpanded, IsCustomExpanded and IsMotionExpanded. Shutdown tears those bindings down
 * and drops the control.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;
using Braveren.AppFramework.WPF;

#endregion

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class MotionAttributesView : Braveren.AppFramework.WPF.View
    {
        MotionAttributesControl _UserControl;

        public override void Shutdown()
        {
            // Bindings are cleared and the DataContext is nulled before the reference is dropped,
            // so the control no longer points back at this view; after this, UIElement returns
            // null.
            System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
            _UserControl.DataContext = null;
            _UserControl = null;

            base.Shutdown();
        }

        #region Members

        /// <summary>
        /// All three sections start expanded.
        /// </summary>
        bool _isPresetsExpanded = true;
        bool _isCustomExpanded = true;
        bool _isMotionExpanded = true;

        #endregion

        #region Constructors

        public MotionAttributesView(IModel model)
        {
            _UserControl = new MotionAttributesControl();

            // With the view as DataContext, each setter's OnPropertyChanged call reaches the
            // control's bindings.
            _UserControl.DataContext = this;
        }

        #endregion

        #region Public Properties

        public bool IsPresetsExpanded
        {
            get { return _isPresetsExpanded; }

            set
            {
                // Change notification is raised on every assignment, even when the value is the
                // same.
                _isPresetsExpanded = value;
                OnPropertyChanged("IsPresetsExpanded");
            }
        }

        public bool IsCustomExpanded
        {
            get { return _isCustomExpanded; }

            set
            {
                _isCustomExpanded = value;
                OnPropertyChanged("IsCustomExpanded");
            }
        }

        public bool IsMotionExpanded
        {
            get { return _isMotionExpanded; }

            set
            {
                _isMotionExpanded = value;
                OnPropertyChanged("IsMotionExpanded");
            }
        }

        #endregion

        #region IView Overrides

        public string Description
        {
            get { return "Motion Attributes View"; }
        }

        public override string ViewName
        {
            get { return "MotionAttributes"; }
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get { return _UserControl; }
        }

        #endregion
    }
}
