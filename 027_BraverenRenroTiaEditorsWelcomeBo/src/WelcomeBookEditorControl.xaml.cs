/*
 * Embeds a native welcome window in a WPF editor panel and plugs that editor into the
 * application's extender, model, view and command registries. On Init, the registration merges
 * resources, registers the model and view factories, and loads two command lists. The model
 * factory creates one WelcomeBookEditorModel, keeps it in a static field and reuses it while it
 * lives, and keeps a static command's State true only while that model is the desktop's current
 * editor. The view's control waits until WelcomeHandleManager reports IsInit, then places a
 * WelcomeBookHost in its content. The host reports the native window handle through a delegate,
 * and the control stores it in the model's WelcomeBookWindowPtr.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.Editors.WelcomeBookEditor
{
    /// <summary>
    /// Interaction logic for WelcomeBookEditorControl.xaml
    /// </summary>
    public partial class WelcomeBookEditorControl : UserControl
    {
        /// <summary>
        /// The host currently placed in the content area, kept so its handle callback can be
        /// detached if a new host replaces it.
        /// </summary>
        WelcomeBookHost _host = null;
        /// <summary>
        /// The IsInit check and the event subscription both run inside the manager's lock. If the
        /// manager is already initialized, content is added at once; otherwise the control waits
        /// for IsInitChangedEvent.
        /// </summary>
        public WelcomeBookEditorControl()
        {
            InitializeComponent();
            lock (WelcomeHandleManager.Instance.GetLock())
            {
                if (WelcomeHandleManager.Instance.IsInit)
                {
                    AddContent();
                }
                else
                {
                    WelcomeHandleManager.Instance.IsInitChangedEvent += OnIsInitChanged;
                }
            }
        }
        /// <summary>
        /// Returns early once content holds something, so repeated init notifications add a host
        /// only once. Before a new host is created, the handler is detached from any earlier host,
        /// so that host's handle changes no longer reach this control's model.
        /// </summary>
        void AddContent()
        {
            if (content.Content != null)
                return;
            if (_host != null)
            {
                _host.WelcomeBookPtrChanged -= OnWelcomeBookPtrChanged;
            }

            _host = new WelcomeBookHost();
            _host.WelcomeBookPtrChanged += OnWelcomeBookPtrChanged;

            content.Content = _host;
            
        }

        /// <summary>
        /// Forwards the host's native handle into the model found in DataContext. If DataContext is
        /// not set, or is not a WelcomeBookEditorModel, the handle is dropped.
        /// </summary>
        public void OnWelcomeBookPtrChanged(IntPtr hwnd)
        {
            WelcomeBookEditorModel model = DataContext as WelcomeBookEditorModel;

            if(model != null)
            {
                model.WelcomeBookWindowPtr = hwnd;
            }
        }

        /// <summary>
        /// AddContent touches the control, so it is queued through Dispatcher.BeginInvoke at Normal
        /// priority. It runs later on the control's thread, not inside this handler.
        /// </summary>
        public void OnIsInitChanged(object sender, RoutedEventArgs e)
        {            
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                AddContent();
            }));
            
        }

    }

    /// <summary>
    /// Each new instance publishes itself as IWelcomeBookEditor in its constructor.
    /// </summary>
    internal class WelcomeBookEditorModel : EditorModel, IWelcomeBookEditor
    {
        IntPtr _welcomeBookWindowPtr = IntPtr.Zero;
        public WelcomeBookEditorModel()
            : base ()
        {
            PublicInterface.Publish<IWelcomeBookEditor>(this);
        }

        /// <summary>
        /// This editor never reports unsaved changes.
        /// </summary>
        public override bool Dirty
        {
            get { return false; }
        }
        public override string Describe
        {
            get { return "WelcomeBookEditorModel"; }
        }

        /// <summary>
        /// Set by the control when the host builds or destroys the native window; IntPtr.Zero means
        /// no welcome window is present. The setter stores only changed values and raises no
        /// notification.
        /// </summary>
        public IntPtr WelcomeBookWindowPtr
        {
            get
            {
                return _welcomeBookWindowPtr;
            }
            set
            {
                if (_welcomeBookWindowPtr != value)
                {
                    _welcomeBookWindowPtr = value;
                }

            }

        }

        public string Description
        {
            get { return "WelcomeBookEditorModel"; }
        }
    }

    /// <summary>
    /// Creates its WelcomeBookEditorControl up front; assigning Model connects that control to the
    /// model.
    /// </summary>
    internal class WelcomeBookEditorView : EditorView
    {
        
        WelcomeBookEditorControl _uiElement;
        WelcomeBookEditorModel _model;
        
        public WelcomeBookEditorView()
        {
            _uiElement = new WelcomeBookEditorControl();
        }

        
        public override System.Windows.FrameworkElement UIElement
        {
            get { return _uiElement; }
        }

        public override string ViewName
        {
            get
            {
                return "Welcome Editor";
            }
        }

        /// <summary>
        /// After the base stores the value, the control's DataContext is set so
        /// OnWelcomeBookPtrChanged can find the model. _model becomes null if the value is not a
        /// WelcomeBookEditorModel.
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;
                _model = this.Model as WelcomeBookEditorModel;

                _uiElement.DataContext = this.Model;
            }
        }

    }

    /// <summary>
    /// Gives WPF a child window in both cases: the window returned by JalreVia when there is one,
    /// otherwise an empty "static" placeholder window.
    /// </summary>
    class WelcomeBookHost : HwndHost
    {
        /// <summary>
        /// Holds the JalreVia window, while _Win32Handle holds the placeholder; DestroyWindowCore
        /// uses these to decide what to tear down.
        /// </summary>
        IntPtr _welcomeBookWindowPtr = IntPtr.Zero;

        IntPtr _Win32Handle = IntPtr.Zero;
        public delegate void WelcomeBookPtrChangedHander(IntPtr hwnd);
        /// <summary>
        /// A public delegate field rather than an event. The control combines its handler with +=,
        /// and it is invoked on build and on destroy.
        /// </summary>
        public WelcomeBookPtrChangedHander WelcomeBookPtrChanged;
        /// <summary>
        /// Standard Win32 style and message values. Only WS_CHILD, WS_VISIBLE, WS_CLIPSIBLINGS,
        /// WS_CLIPCHILDREN and HOST_ID are used below.
        /// </summary>
        internal const int

          WS_CHILD = 0x40000000,
          WS_VISIBLE = 0x10000000,
          WS_CLIPSIBLINGS = 0x04000000,
          WS_CLIPCHILDREN = 0x02000000,
          LBS_NOTIFY = 0x0001,
          HOST_ID = 0x00000002,
          LISTBOX_ID = 0x00000001,
          WS_VSCROLL = 0x00200000,
          WS_BORDER = 0x00800000,
          WS_EX_ACCEPTFILES = 0x00000010,
          WM_WINDOWPOSCHANGING = 0x0046,
          WM_KEYDOWN = 0x0100,
          WM_KEYUP = 0x0101,
          WM_MOUSEMOVE = 0x0200,
          WM_LBUTTONDOWN = 0x0201,
          WM_LBUTTONUP = 0x0202,
          WM_LBUTTONDBLCLK = 0x0203,
          WM_NCHITEST = 0x0084,
          WM_SETCURSOR = 0x0020,
          WM_SETFOCUS = 0x0007,
          WM_KILLFOCUS = 0x0008,
          WM_SYSCHAR = 0x0106;

        /// <summary>
        /// P/Invoke of CreateWindowEx under the name CreateWindowEx2; the last parameter is
        /// marshaled AsAny, and 0 is passed for it here.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "CreateWindowEx", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr CreateWindowEx2(int dwExStyle,
            string lpszClassName, string lpszWindowName,
            int style, int x, int y, int width, int height,
            IntPtr hwndParent, IntPtr hMenu, IntPtr hInst,
            [MarshalAs(UnmanagedType.AsAny)] object pvParam);

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Auto)]
        internal static extern bool DestroyWindow(IntPtr hwnd);

        /// <summary>
        /// With a non-zero handle from JalreVia, that window itself is handed to WPF. With zero, a
        /// visible 0x0 "static" child of the WPF parent is created with HOST_ID as its control ID,
        /// and its handle is returned instead.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef inHwndParent)
        {
            _welcomeBookWindowPtr = JalreVia.GetIPPWelcomeBookWindow();

            // Invoked before any placeholder is created, so when no welcome window exists the
            // model receives IntPtr.Zero, not the placeholder's handle.
            WelcomeBookPtrChanged?.Invoke(_welcomeBookWindowPtr);

            if (_welcomeBookWindowPtr == IntPtr.Zero)
            {
                _Win32Handle = CreateWindowEx2(0, "static", "",
                                WS_CHILD | WS_VISIBLE |
                                WS_CLIPSIBLINGS | WS_CLIPCHILDREN,
                                0, 0, 0,
                                0,
                                inHwndParent.Handle,
                                (IntPtr)HOST_ID,
                                (IntPtr)0,
                                0);
                return new HandleRef(this, _Win32Handle);
            }
            else
                return new HandleRef(this, _welcomeBookWindowPtr);
            
        }
        /// <summary>
        /// Tears down whatever BuildWindowCore produced. The welcome window goes through
        /// IPPCS.IPPAdapter, then Zero is reported so the model drops the old handle; the
        /// placeholder goes through DestroyWindow. Both fields are reset, so a repeated call does
        /// nothing.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            if (_welcomeBookWindowPtr != IntPtr.Zero)
            {
                IPPCS.IPPAdapter.DestroyWelcomeWindow(_welcomeBookWindowPtr);
                _welcomeBookWindowPtr = IntPtr.Zero;
                
                WelcomeBookPtrChanged?.Invoke(IntPtr.Zero);
            }
            if (_Win32Handle != IntPtr.Zero)
            {
                DestroyWindow(hwnd.Handle);
                _Win32Handle = IntPtr.Zero;
            }
        }
    }

    public class WelcomeBookEditorExtenderRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Returned by GetDependencies as the interfaces this extender depends on; it publishes
        /// none.
        /// </summary>
        static String[] dependon = { "IEditorModelManager", "ILinkedToolTip" };
        public override ExtenderRegistration.Error GetDependencies(out String[] depending, out String[] publishing)
        {
            depending = dependon;
            publishing = new String[0];
            return Error.None;
        }

        /// <summary>
        /// Resources are merged into the application first. Next come the model factory (only when
        /// an IEditorModelManager is published) and the view factory, then commands from a second
        /// XAML dictionary. The casts throw if a key is missing or holds another type.
        /// </summary>
        public override ExtenderRegistration.Error Init()
        {
            System.Windows.ResourceDictionary d = new System.Windows.ResourceDictionary();
            d.Source = new Uri("pack://application:,,,/X_WelcomeBookEditor;Component/Resources.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(d);
                       
            IEditorModelManager em = PublicInterface.Get<IEditorModelManager>();
            if (em != null)
            {
                em.RegisterEditorModel(new WelcomeBookEditorModelFactory());
            }
            ModelViewManager.RegisterView(new WelcomeBookEditorViewFactory());
            ResourceDictionary commandDictionary = new ResourceDictionary();
            commandDictionary.Source = new Uri("pack://application:,,,/X_WelcomeBookEditor;component/WelcomeBookEditorCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)commandDictionary["WelcomeBookEditorViewCommands"]);
            // These static commands are added under the model factory's type, which exposes
            // WelcomeCommand as a static property.
            CommandRegistry.AddCommands((ViewCommandList)commandDictionary["WelcomeBookEditorStaticCommands"], typeof(WelcomeBookEditorModelFactory));
            return Error.None;
        }

        public override ExtenderRegistration.Error ShutDown()
        {
            return Error.None;
        }
    }

    /// <summary>
    /// Static state shared by all instances: the remembered model and the command whose State
    /// reflects it.
    /// </summary>
    internal class WelcomeBookEditorModelFactory : IEditorModelFactory
    {
        static StateModelCommand _welcomeCommand;
        static IEditorModel _SingleEditorModel = null;      // Remember a single editor if we have one (sometimes it doesn't work to ask the desktop)

        /// <summary>
        /// Constructor
        /// </summary>
        public WelcomeBookEditorModelFactory()
        {
            // Every construction replaces the static command with a new one bound to
            // WelcomeCommandExec. It also subscribes to desktop property changes to keep the
            // command's State current.
            _welcomeCommand = new StateModelCommand(WelcomeCommandExec);
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (desk != null)
            {
                desk.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(desk_PropertyChanged);
            }
        }


        #region IEditorModelFactory Members

        /// <summary>
        /// Creates a welcome book editor model, or reuses the single existing one.
        /// </summary>
        /// <returns>The welcome book editor</returns>
        public IEditorModel Create(Object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            // With no remembered model, a new one is created and, when a desktop is published,
            // initialized and shown full-sized. With a remembered model, an IList<IDbObject>
            // objData is stored on it and the model is returned; other objData falls through and
            // returns the model unchanged. Example: the welcome command passes an empty
            // Collection<IDbObject>, which passes the IList check.
            WelcomeBookEditorModel model = _SingleEditorModel as WelcomeBookEditorModel;
            if (model == null)
            {
                model = new WelcomeBookEditorModel();

                IDesktop desk = PublicInterface.Get<IDesktop>();
                if (desk != null)
                {
                    model.Initialize(default(MVCInfo));
                    desk.ShowFullsizedEditorView(model, false);
                }
            }
            else
            {
                if (objData is System.Collections.Generic.IList<Braveren.TaltaNia.AssetDb.IDbObject>)
                {
                    model.objData = objData;
                    return model;
                }
                
            }
            // Only a newly created model gets remembered; for a reused model the field is already
            // set.
            if (_SingleEditorModel == null)
            {
                SetSingleModel(model);
            }
            return model;
        }

        /// <summary>
        /// Stores the model, syncs the command State with the desktop, and subscribes to
        /// ShuttingDown so the static field is cleared when the model closes.
        /// </summary>
        private static void SetSingleModel(IEditorModel em)
        {
            _SingleEditorModel = em;
            if (_SingleEditorModel != null)
            {
                RefreshCurrentEditor();             // refresh the state of the command which selects the welcome editor
                _SingleEditorModel.ShuttingDown += new ModelShuttingDownEventHandler(OnSingleEditorModelShuttingDown);
            }
        }

        /// <summary>
        /// Removes itself, which works because delegates to the same static method compare equal.
        /// It then clears the remembered model, so the next Create builds a fresh one, and the
        /// refresh turns the command State off.
        /// </summary>
        static private void OnSingleEditorModelShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as IEditorModel).ShuttingDown -= new ModelShuttingDownEventHandler(OnSingleEditorModelShuttingDown);
            _SingleEditorModel = null;
            RefreshCurrentEditor();             // if we close the single model we need to refresh the command which selects the welcome editor
        }


        /// <summary>
        /// The name of this editor.  Localized.
        /// </summary>
        public string EditorName
        {
            get { return StringTranslator.GetString("MultiCamEditor.MultiCamEditorName"); }
        }

        /// <summary>
        /// Only the exact, case-sensitive hint "Welcome" ranks as Hint; every other request gets
        /// DefaultType.
        /// </summary>
        public EditorModelRanking GetRanking(object ObjData, String Hint)
        {
            if (Hint == "Welcome")
            { 
                return EditorModelRanking.Hint;
            }
            return EditorModelRanking.DefaultType;
        }

        /// <summary>
        /// This editor is never created when objects are added.
        /// </summary>
        public Boolean CanOpenWhenAdded(Object objData, String Hint)
        {
            return false;
        }

        public Boolean CanOpenFromContextMenu(Object objData, String Hint)
        {
            return false;
        }
        public string DataName
        {
            get
            {
                string multicamName = StringTranslator.GetString("MultiCamEditor.MultiCam");
                return multicamName;
            }
        }

        #endregion
        /// <summary>
        /// Static Command used to select the current welcome editor or create one if there is none
        /// </summary>
        public static StateModelCommand WelcomeCommand
        {
            get { return _welcomeCommand; }
        }

        /// <summary>
        /// Does nothing without a desktop. It traces "Welcome"/"Choose" only when the current
        /// editor is not already a welcome model. It then activates the remembered model, or opens
        /// a new editor with an empty collection and the "Welcome" hint, which GetRanking turns
        /// into a Hint ranking.
        /// </summary>
        private static void WelcomeCommandExec(object param)
        {
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (desk == null)
                return;

            if (!(desk.CurrentEditor is WelcomeBookEditorModel))
            {
                UEIPCS.UEIPAdapter.Trace("Welcome", "Choose");
            }

            if (_SingleEditorModel != null)
            {
                desk.ActivateEditor(_SingleEditorModel);
            }
            else
            {
                desk.OpenNewEditor(new System.Collections.ObjectModel.Collection<Braveren.TaltaNia.AssetDb.IDbObject>(), "Welcome", false, null, false, null);
            }
        }
        /// <summary>
        /// An instance handler that updates the static command; only CurrentEditor changes matter
        /// here.
        /// </summary>
        void desk_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentEditor")
            {
                RefreshCurrentEditor();
            }
        }
        /// <summary>
        /// State is true only when the remembered model is, by reference, the desktop's current
        /// editor. No model, no desktop, or another current editor all set it false.
        /// </summary>
        private static void RefreshCurrentEditor()
        {
            // See if we are the current editor
            if (_SingleEditorModel != null)
            {
                IDesktop desk = PublicInterface.Get<IDesktop>();

                if (desk != null)
                {
                    if (_SingleEditorModel == desk.CurrentEditor)
                    {
                        _welcomeCommand.State = true;
                        return;
                    }
                }
            }
            _welcomeCommand.State = false;
        }
    }

    internal class WelcomeBookEditorViewFactory : IViewFactory
    {
        #region IViewFactory Members

        /// <summary>
        /// Returns a new view on every call whatever the hint; GetRanking is what limits it to
        /// welcome models.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new WelcomeBookEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom accepts WelcomeBookEditorModel and its subclasses; every other
            // model type ranks None.
            if (typeof(WelcomeBookEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Architecture;
            return MvRanking.None;
        }

        #endregion
    }
}
