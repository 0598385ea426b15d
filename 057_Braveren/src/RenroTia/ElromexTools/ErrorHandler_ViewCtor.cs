/*
 * Pairs error-handler models with their view. The factory ranks high for ErrorHandlerMainModel and
 * its subclasses, ranks none otherwise, and creates a view that wraps an ErrorHandlerControl. The
 * view binds the control to the model and clears the model's error list when the control raises
 * ClearErrors.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;


namespace Braveren.RenroTia.ElromexTools
{
    public  class ErrorHandlerViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Model and hint are not used here. The model reaches the view later through the Model
            // setter.
            return new ErrorHandlerMainView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Uses the runtime type, so subclasses of ErrorHandlerMainModel also rank high.
            if (!typeof(ErrorHandlerMainModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.RankNone;
            }
            return MvRanking.RankHigh;
        }

        
    }




   public class ErrorHandlerMainView : View
    {
        private ErrorHandlerControl _userControl;
        private ErrorHandlerMainModel _model;

        public ErrorHandlerMainView()
        {
            _userControl = new ErrorHandlerControl();
            _userControl.ClearErrors += OnClearErrors;
        }

        public void OnClearErrors(object sender)
        {
            _model.ErrorList.Clear();

            // The change is raised only when the list box currently has selected items.
            if ((_userControl != null) && (_userControl.errorListbox != null) &&
                (_userControl.errorListbox.SelectedItems != null) && (_userControl.errorListbox.SelectedItems.Count > 0))
            {
                OnPropertyChanged("HasPanelUnsavedChanges");
            }

        }

        public override FrameworkElement UIElement => _userControl;

        public override string ViewName
        {
            get
            {
                return "Error Handler View";
            }
        }

        public override IModel Model
        {
            set
            {
                base.Model = value;

                // The typed reference is null for any other model type. The DataContext always
                // gets the base Model.
                _model = value as ErrorHandlerMainModel;
                _userControl.DataContext = Model;
            }
        }
    }
}
