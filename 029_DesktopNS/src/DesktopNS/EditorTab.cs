/*
 * Code-behind for a tab hosting one editor. It keeps the editor's model, view and the close and
 * cancel commands for binding, with the tab as its own DataContext. Tooltips for the cancel and
 * save-and-close buttons come from translations keyed by the model's full type name. All
 * references are dropped when the tab is unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace DesktopNS
{
    public partial class EditorTab : UserControl
    {
        IEditorModel _model;
        public IEditorModel Model
        {
            get { return _model; }
        }

        IEditorView _view;
        public IEditorView View
        {
            get { return _view; }
        }

        RoutedCommand _closeCommand;
        public RoutedCommand CloseCommand
        {
            get { return _closeCommand; }
        }

        RoutedCommand _cancelCommand;
        public RoutedCommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public EditorTab(IEditorModel model, IEditorView view, RoutedCommand closeCommand, RoutedCommand cancelCommand)
        {
            InitializeComponent();

            _model = model;
            _view = view;
            _closeCommand = closeCommand;
            _cancelCommand = cancelCommand;

            string text;
            // The key is the model's full type name plus a suffix; when no translation exists the
            // property keeps its empty-string default.
            if (StringTranslator.TryGetString(model.GetType().FullName + ".CancelToolTipText", out text))
                CancelBtnToolTipText = text;

            if (StringTranslator.TryGetString(model.GetType().FullName + ".SaveAndClose", out text))
                SaveAndCloseBtnToolTipText = text;


            // Being its own DataContext lets the XAML bind directly to Model, View, the commands
            // and the tooltip properties.
            this.DataContext = this;
            this.Unloaded += new RoutedEventHandler(EditorTab_Unloaded);
        }

        /// <summary>
        /// Clears every reference on Unloaded; after that all four getters return null.
        /// </summary>
        void EditorTab_Unloaded(object sender, RoutedEventArgs e)
        {
            _model = null;
            _view = null;
            _closeCommand = null;
            _cancelCommand = null;
        }

        /// <summary>
        /// A dependency property so bindings pick up the value set in the constructor; the default
        /// is an empty string.
        /// </summary>
        public static readonly DependencyProperty CancelBtnToolTipTextProperty =
            DependencyProperty.Register("CancelBtnToolTipText", typeof(string), typeof(EditorTab), new UIPropertyMetadata(string.Empty));

        public string CancelBtnToolTipText
        {
            get { return (string)GetValue(CancelBtnToolTipTextProperty); }
            set { SetValue(CancelBtnToolTipTextProperty, value); }
        }

        public static readonly DependencyProperty SaveAndCloseBtnToolTipTextProperty =
           DependencyProperty.Register("SaveAndCloseBtnToolTipText", typeof(string), typeof(EditorTab), new UIPropertyMetadata(string.Empty));

        public string SaveAndCloseBtnToolTipText
        {
            get { return (string)GetValue(SaveAndCloseBtnToolTipTextProperty); }
            set { SetValue(SaveAndCloseBtnToolTipTextProperty, value); }
        }
    }
}
