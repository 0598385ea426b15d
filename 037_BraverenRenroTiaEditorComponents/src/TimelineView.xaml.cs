/*
 * Hosts the timeline view with the model as its data context and binds ResolutionEditMode to the
 * model property of the same name. When that flag turns true, it opens the resolution dialog,
 * applies a confirmed format through an edit action, and sets the model's flag back to false to
 * end the mode. Shutdown detaches the inner timeline control from the model. The factory accepts
 * only TimelineModel and its subclasses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TimelineViewControl.xaml
    /// </summary>
    public partial class TimelineViewControl : UserControl
    {
        public TimelineViewControl(IModel model)
        {
            this.DataContext = model;
            this.InitializeComponent();
            
            // The binding flows one way from the model, since the property metadata does not ask
            // for two-way binding.
            SetBinding(ResolutionEditModeProperty, new Binding("ResolutionEditMode"));
        }

        public SequenceModel SequenceModel
        {
            get
            {
                return (SequenceModel)this.DataContext;
            }
        }

        /// <summary>
        /// Bindings and the data context are cleared before the inner control's own Shutdown runs.
        /// </summary>
        public void Shutdown()
        {
            BindingOperations.ClearAllBindings(this.basicTimelineControl);
            this.basicTimelineControl.DataContext = null;
            this.basicTimelineControl.Shutdown();
        }
        #region ResolutionEditMode

        public static readonly DependencyProperty ResolutionEditModeProperty
            = DependencyProperty.Register("ResolutionEditMode",
                typeof(bool),
                typeof(TimelineViewControl),
                new UIPropertyMetadata(false, OnResolutionModeChanged));

        public bool ResolutionEditMode
        {
            get
            {
                return (bool)GetValue(ResolutionEditModeProperty);
            }
            set
            {
                SetValue(ResolutionEditModeProperty, value);
            }
        }

        static void OnResolutionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TimelineViewControl).OnResolutionModeChanged(e);
        }

        /// <summary>
        /// Only a false-to-true change opens the dialog. Setting the model flag back to false comes
        /// back through this handler and does nothing.
        /// </summary>
        private void OnResolutionModeChanged(DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
            if (value != (bool)e.OldValue)
            {
                if (value)
                {
                    bool isApply = false;
                    VideoFormat format = ResolutionControlDialog.RunDialog(SequenceModel.VideoFormat, SequenceModel, ref isApply);
                    if (isApply)
                    {
                        SequenceModel.DoEditAction(EditActions.SetVideoFormat, EditActionType.Do, 
                            new EditActionParameterVideoFormat(format, true));
                    }
                    // The flag is reset whether or not the format was applied, so the next true
                    // value opens the dialog again.
                    IResolutionSettings iResolution = SequenceModel as IResolutionSettings;
                    if(iResolution != null)
                        iResolution.ResolutionEditMode = false;
                }
            }
        }
        #endregion
    }

    public class TimelineViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new TimelineView(model);
        }

        /// <summary>
        /// IsAssignableFrom accepts TimelineModel and any type derived from it.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(TimelineModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Unacceptable;

            return MvRanking.Good;
        }
    }
}
