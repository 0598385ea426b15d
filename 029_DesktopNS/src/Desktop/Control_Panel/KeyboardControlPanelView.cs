using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Desktop.Control_Panel
{
    /// <summary>
    /// The keyboard page of the control panel: the commands with their gestures, and a box that
    /// takes a new gesture from the keys pressed in it.
    /// </summary>
    class KeyboardControlPanelView : View
    {
        private KeyboardControlPanelViewControl _uiElement;

        public KeyboardControlPanelView()
        {
            _uiElement = new KeyboardControlPanelViewControl();
            _uiElement.NewGestureBox.PreviewKeyDown += OnNewGestureKeyDown;
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        public override string ViewName
        {
            get
            {
                return "Keyboard Control Panel View";
            }
        }

        /// <summary>
        /// Gets or sets the model associated with this view.
        /// </summary>
        public override IModel Model
        {
            get
            {
                return base.Model;
            }

            set
            {
                base.Model = value;
                this._uiElement.DataContext = value;
            }
        }

        private void OnNewGestureKeyDown(object sender, KeyEventArgs e)
        {
            KeyboardControlPanelModel model = Model as KeyboardControlPanelModel;
            if (model != null)
            {
                EventCommandParameter<object, KeyEventArgs> parameter = new EventCommandParameter<object, KeyEventArgs>(sender, e);
                if (model.ModifyNewGestureCommand.CanExecute(parameter))
                {
                    model.ModifyNewGestureCommand.Execute(parameter);
                }
            }
        }
    }
}
