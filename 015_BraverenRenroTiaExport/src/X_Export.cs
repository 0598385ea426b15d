/*
 * Adds an export editor to the host application and runs the export command that opens it. At
 * startup, ExportRegistration.Init merges the resources, creates the factory, registers and
 * publishes it, and registers the view factory and command lists. When the command runs, it checks
 * that the current movie editor has content and picks MyDVD or file export, asking the user when
 * authoring is active. OnExport then stores the target document in shared static fields and either
 * activates the one reusable export editor or opens it through the "ExportEditor" hint, which
 * routes back to Create. The command's State is true only while that reusable editor is the
 * desktop's current editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using UEIPCS;
using System.ComponentModel;
using System.Text;
using System.Windows.Data;
using IExportModel = Braveren.RenroTia.EditorComponents.Export.IExportModel;

namespace Braveren.RenroTia.Export
{
    /// <summary>
    /// 用于产生编辑器
    /// </summary>
    public class ExportEditorModelFactory : Braveren.RenroTia.Api.IEditorModelFactory, Braveren.RenroTia.Api.IExportEditorModelFactory, Braveren.AppFramework.IPublicInterface
    {
        /// <summary>
        /// 启动项目导出
        /// </summary>
        private static Braveren.AppFramework.WPF.StateModelCommand _exportCommand;

        /// <summary>
        /// Set by CanExportCommandExec to the desktop's current editor; ExportCommandExec reads it
        /// as a movie editor, and the can-execute check it runs first fills this field in.
        /// </summary>
        public static IEditorModel PreModel;
        /// <summary>
        /// The document handed to the last accepted OnExport; CloseDocument closes it if IsNewDoc
        /// says it was created only for the export.
        /// </summary>
        public static IDocument TargetDocument;
        /// <summary>
        /// True when TargetDocument was created for the export rather than taken from an open
        /// editor, so CloseDocument knows it may close it.
        /// </summary>
        public static bool IsNewDoc;
        /// <summary>
        /// Kept only for documents created for the export; OnExport sets it to null otherwise.
        /// </summary>
        public static string SubProjectName;

        /// <summary>
        /// 导出编辑器界面是单例的
        /// </summary>
        private static IEditorModel _SingleEditorModel;

        /// <summary>
        /// 是否导出成MyDVD
        /// </summary>
        private static bool IsExportMyDVD = false;

        /// <summary>
        /// .ctor
        /// </summary>
        public ExportEditorModelFactory()
        {
            // The command lives in a static field, so each constructed factory replaces the shared
            // command; Init builds exactly one factory. Its execute and can-execute delegates are
            // the static methods below.
            _exportCommand = new Braveren.AppFramework.WPF.StateModelCommand(ExportCommandExec, CanExportCommandExec, false);

            // Subscribing lets RefreshCurrentEditor run whenever the desktop switches editors; if
            // no desktop exists at construction time, editor switches will not refresh the
            // command.
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (null != desk)
            {
                ((INotifyPropertyChanged)desk).PropertyChanged += desk_PropertyChanged;
            }
        }

        /// <summary>
        /// 产生一个编辑器
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="Hint"></param>
        /// <param name="ParentCommandSequence"></param>
        /// <returns></returns>
        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            // Reuse path: the existing editor only receives the new data and is returned as is,
            // without being initialized or shown again.
            ExportEditorModel model = _SingleEditorModel as ExportEditorModel;
            if (null != model)
            {
                model.objData = objData;
                return model;
            }

            // The MyDVD flag is copied before activation because the IsActive setter forwards it
            // to the inner export model.
            model = new ExportEditorModel();
            model.IsExportMyDVD = IsExportMyDVD;
            model.objData = objData;

            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (null != desk)
            {
                // The model is initialized and shown full size only when a desktop is available;
                // otherwise it is returned uninitialized.
                model.Initialize(null);
                desk.ShowFullsizedEditorView(model, false);
            }

            // If the stored model is not an ExportEditorModel, a fresh model is still built, but
            // the stored reference is left unchanged.
            if (null == _SingleEditorModel)
                SetSingleModel(model);

            return model;
        }

        /// <summary>
        /// 保存可以被重用的模型的引用
        /// </summary>
        /// <param name="em"></param>
        private static void SetSingleModel(IEditorModel em)
        {
            // Passing null clears the reference without hooking anything; a non-null model gets
            // its command state refreshed and is released again when it shuts down.
            _SingleEditorModel = em;
            if (null != _SingleEditorModel)
            {
                RefreshCurrentEditor();
                _SingleEditorModel.ShuttingDown += OnSingleEditorModelShuttingDown;
            }
        }

        /// <summary>
        /// 释放可重用的模型的引用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnSingleEditorModelShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as IModel).ShuttingDown -= OnSingleEditorModelShuttingDown;
            // Clearing the reference makes the next Create build a new model, and the refresh sets
            // the command State to false.
            _SingleEditorModel = null;
            RefreshCurrentEditor();
        }

        /// <summary>
        /// 编辑器的名字
        /// </summary>
        public string EditorName
        {
            get
            {
                // The display name comes from the string table, looked up by key.
                return StringTranslator.GetString("ExportEditor.ExportModel");
            }
        }

        /// <summary>
        /// 此编辑器的优先级
        /// </summary>
        /// <param name="ObjData"></param>
        /// <param name="Hint"></param>
        /// <returns></returns>
        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            // Only the exact hint "ExportEditor" matches, and that is the hint OpenNewEditor
            // receives in OnExport, so that call resolves to this factory; the data object is
            // ignored.
            if (Hint == "ExportEditor")
                return EditorModelRanking.Excellent;

            return EditorModelRanking.No;
        }

        /// <summary>
        /// 是否可以在右键菜单中列出编辑器
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="Hint"></param>
        /// <returns></returns>
        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // The editor never opens automatically when data is added.
            return false;
        }
        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            // The editor is never offered in the context menu.
            return false;
        }
        /// <summary>
        /// DataName
        /// </summary>
        public string DataName
        {
            get 
            { 
                // Like EditorName, this is a translated string looked up by key.
                return StringTranslator.GetString("ExportEditor.Export");
            }
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        public static StateModelCommand ExportCommand
        {
            get
            {
                // Static, so the shared command can be reached without a factory instance.
                return _exportCommand;
            }
        }
        /// <summary>
        /// The instance property returns the same shared static command.
        /// </summary>
        public StateModelCommand OpenExportModelCommand { get { return _exportCommand;} }

        private static void ExportCommandExec(object param)
        {
            // This re-check also refreshes PreModel, which the authoring test below dereferences.
            if (!CanExportCommandExec(null))
            {
                PublicInterface.Get<IErrorHandler>().ReportModalError(
                    Application.Current.MainWindow,
                    "Export",
                    StringTranslator.GetString("Braveren.RenroTia.Export.Error/ProjectIsEmpty"),
                    StringTranslator.GetString("Braveren.RenroTia.Export/Error"));
                return;
            }

            // Records a usage trace event before the export starts.
            UEIPAdapter.Trace("Export", "Switch");

            // These locals hide the static fields with the same names; the static fields are only
            // set later, inside OnExport, from these values.
            bool IsNewDoc = false;
            string SubProjectName = null;
            // When the current editor does not show its default document data, this creates a new
            // document and sets IsNewDoc; that document must be closed if the user cancels.
            IDocument document = GetCurMovieEditorDocument(ref IsNewDoc, ref SubProjectName);

            // Reset so that a choice from an earlier export does not carry over.
            IsExportMyDVD = false;

            // 传入参数
            string isMyDVD = param as string;

            // A command parameter of "ExportMyDVD" selects MyDVD directly and skips the dialog.
            if ("ExportMyDVD"==isMyDVD)
            {
                IsExportMyDVD = true;
            }
            else if ((PreModel as IMovieEditorModel).IsAuthoringActive)
            {
                string Title = StringTranslator.GetString("Export");
                CheckExportControl control = new CheckExportControl();
                if (MessageBoxResult.OK == Braveren.AppFramework.WPF.BraverenMessageBox.Show(
                    Application.Current.MainWindow,
                    control,
                    Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    MessageBoxResult.OK, true, false))
                {
                    // Any result other than MyDVD, including File, means file export.
                    if (control.Result == ExportType.MyDVD)
                    {
                        IsExportMyDVD = true;
                    }
                    else
                    {
                        IsExportMyDVD = false;
                    }
                }
                else
                {
                    // Cancelling closes the document that was created only for this export, so it
                    // is not left open.
                    if (IsNewDoc)
                    {
                        PublicInterface.Get<IDocumentManager>().CloseDocument(document.DocumentId);
                    }
                    return;
                }
            }

            // 获取界面信息
            ExportPlugin plugin = new ExportPlugin();
            // Media information is gathered before OnExport switches to the export editor.
            plugin.GetInfoOfMedia();
            OnExport(document, IsNewDoc, SubProjectName);
        }

        private static void CloseDocument()
        {
            // Only a document created for the export is closed; documents taken from an open
            // editor stay open. The flag is cleared in both cases.
            if (IsNewDoc)
            {
                if (TargetDocument != null)
                {
                    PublicInterface.Get<IDocumentManager>().CloseDocument(TargetDocument.DocumentId);
                    TargetDocument = null;
                }
            }
            IsNewDoc = false;
        }
        /// <summary>
        /// 进入导出编辑
        /// </summary>
        /// <param name="document"></param>
        public void OpenExport(IDocument document)
        {
            // For external callers the document counts as existing, so this class never closes it.
            OnExport(document, false, null);
        }
        public static void OnExport(IDocument document, bool isNew, string subProjectName)
        {
            // An invalid document is rejected before any shared state changes, so the previous
            // target stays recorded.
            if (!PublicInterface.Get<IExportTool>().CheckDocumentValid(document))
            {
                return;
            }
            // The previous target is released before the new one is stored, so at most one
            // export-created document is held at a time.
            CloseDocument();
            IsNewDoc = isNew;
            // For example, a call with isNew false and a name "A" still stores null.
            SubProjectName = IsNewDoc ? subProjectName : null;
            
            // The current editor is notified before the desktop switches away from it.
            NorifyExporting();
            IDesktop desk = PublicInterface.Get<IDesktop>();

            TargetDocument = document;
            // The existing export editor only needs the current MyDVD flag and activation;
            // otherwise a new editor is opened via the hint, and Create reads IsExportMyDVD.
            if (_SingleEditorModel != null)
            {
                (_SingleEditorModel as ExportEditorModel).IsExportMyDVD = IsExportMyDVD;
                desk.ActivateEditor(_SingleEditorModel);
                return;
            }

            // An empty collection is passed as data, because GetRanking matches on the hint alone.
            desk.OpenNewEditor(new Collection<IDbObject>(), "ExportEditor", false, null, false, null);
        }

        /// <summary>
        /// Returns null when there is no desktop or the current editor is not a live movie editor
        /// with a timeline. The ref arguments are written only when a new document is created, so
        /// callers must initialize them.
        /// </summary>
        private static IDocument GetCurMovieEditorDocument(ref bool isNew, ref string subProjectName)
        {
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (desk == null)
            {
                return null;
            }
            if (desk.CurrentEditor == null
                || !(desk.CurrentEditor is IMovieEditorModel)
                || desk.CurrentEditor.IsShuttingDown
                || ((desk.CurrentEditor as IMovieEditorModel).TimelineModel == null))
            {
                return null;
            }

            IDocument document = (desk.CurrentEditor as IMovieEditorModel).TimelineModel.Document;
            // Not showing default document data means a new document is built from the timeline
            // sequence's object id and returned in place of the timeline document.
            if (!(desk.CurrentEditor as IMovieEditorModel).IsDefaultDocData)
            {
                IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
                uint newDocId = docMgr.NewObjectIDDocument((desk.CurrentEditor as IMovieEditorModel).TimelineModel.Sequence.ObjectId);
                document = docMgr.GetDocument(newDocId);
                subProjectName = (desk.CurrentEditor as IMovieEditorModel).SubProjectName;

                isNew = true;
            }

            return document;
        }

        private static bool IsRootData()
        {
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (desk == null)
            {
                return false;
            }
            if (desk.CurrentEditor == null
                || !(desk.CurrentEditor is IMovieEditorModel)
                || desk.CurrentEditor.IsShuttingDown
                || ((desk.CurrentEditor as IMovieEditorModel).TimelineModel == null))
            {
                return false;
            }
            return (desk.CurrentEditor as IMovieEditorModel).IsDefaultDocData;
        }

        private static void NorifyExporting()
        {
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (desk == null)
            {
                return;
            }
            // Only an editor that implements IExporting is told about the export.
            IExporting exporting = desk.CurrentEditor as IExporting;
            if( null != exporting )
                exporting.OnExporting();
        }

        /// <summary>
        /// 命令是否可用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static bool CanExportCommandExec(object param)
        {
            // The command is available only for a movie editor. Every query also stores that
            // editor in PreModel.
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (null == desk || !(desk.CurrentEditor is IMovieEditorModel))
                return false;

            PreModel = desk.CurrentEditor;
            // For non-default data, only the timeline sequence is checked: an empty sequence maps
            // to 1, which is not greater than 1, so the command is disabled; any clip maps to 2,
            // which enables it.
            if (!(desk.CurrentEditor as IMovieEditorModel).IsDefaultDocData)
            {
                int sequenceClipCount = IsSequenceEmpty((desk.CurrentEditor as IMovieEditorModel).TimelineModel.Sequence) ? 1 : 2;
                return (sequenceClipCount > 1);
            }
            else
            {
                bool isNew = false;
                string subProjectName = null;
                // Here the editor shows default data, so the lookup returns its timeline document,
                // or null without a timeline; null counts as empty and disables the command.
                IDocument document = GetCurMovieEditorDocument(ref isNew, ref subProjectName);
                bool ret = !IsDocumentEmpty(document);
                if (isNew)
                {
                    PublicInterface.Get<IDocumentManager>().CloseDocument(document.DocumentId);
                }
                return ret;
            }
        }
        /// <summary>
        /// A missing root object, or a root of any other kind, counts as empty. A base clip root is
        /// never empty, a sequence root needs at least one clip, and a DVD project needs buckets,
        /// valid menus and a non-empty first bucket.
        /// </summary>
        private static bool IsDocumentEmpty(IDocument document)
        {
            if (null == document)
                return true;

            bool isEmpty = true;
            // Starts as true because only DVD projects have their menus checked.
            bool isValidDVDMenu = true;
            IObjectSnapshot rootObj = document.GetObject(document.RootObjectId);
            if (null != rootObj)
            {
                if (rootObj.Is<IDVDProject>())
                {
                    IDVDProject project = rootObj.As<IDVDProject>();

                    isValidDVDMenu = IsValidDVDMenu(project);

                    if (0 != project.BucketCount && isValidDVDMenu)
                    {
                        // Only bucket 0 decides; later buckets are not examined.
                        IDVDBucket bucket = project.GetBucket(0);
                        if (null != bucket.GetSequence() && !IsSequenceEmpty(bucket.GetSequence()))
                            isEmpty = false;
                    }
                }
                else if (rootObj.Is<ISequence>())
                {
                    if (!IsSequenceEmpty(document.GetObject(document.RootObjectId).As<ISequence>()))
                        isEmpty = false;
                }
                else if (rootObj.Is<IBaseClip>())
                {
                    isEmpty = false;
                }
            }

            return isEmpty;
        }
        /// <summary>
        /// A null sequence and null tracks count as empty. The scan stops at the first track with a
        /// clip; for example, tracks with 0, 0 and 3 clips give false on the third track.
        /// </summary>
        private static bool IsSequenceEmpty(ISequence sequence)
        {
            if (null != sequence)
            {
                for (uint i = 0; i < sequence.GetTrackCount(); ++i)
                {
                    ITrack track = sequence.GetTrack(i);
                    if (null != track)
                    {
                        if (0 < track.GetClipCount())
                            return false; // non-empty
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// A project with no menus is valid. Otherwise it needs a PlayAll anchor and no unreachable
        /// menu; for example, three menus where menu 1 is unreachable give false, and no PlayAll
        /// anchor gives false without any menu being checked.
        /// </summary>
        static private bool IsValidDVDMenu(IDVDProject project)
        {
            bool hasMainEntry = false;
            bool isValidDVDMenu = false;
            if (project.MenuCount == 0)
            {
                return true;
            }
            // The out call replaces this list with the project's anchors.
            List<IAnchorInfo> listAnchor =new List<IAnchorInfo>();
            project.AnchorList_GetInfo(out listAnchor);
            foreach (IAnchorInfo info in listAnchor)
            {
                if (info.AnchorType == eAnchorType.PlayAll)
                {
                    hasMainEntry = true;
                    break;
                }
            }

            if (hasMainEntry)
            {
                for (uint i = 0; i < project.MenuCount; i++)
                {
                    if (project.Menu_IsUnreachable(i))
                    {
                        isValidDVDMenu = false;
                        break;
                    }
                    else
                    {
                        isValidDVDMenu = true;
                    }
                }
            }
            return isValidDVDMenu;
        }

        /// <summary>
        /// desk_PropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void desk_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other desktop property changes are ignored.
            if (e.PropertyName == "CurrentEditor")
            {
                RefreshCurrentEditor();
            }
        }
        private static void RefreshCurrentEditor()
        {
            // Raising CanExecuteChanged makes the UI query CanExportCommandExec again, which also
            // updates PreModel.
            ExportCommand.OnCanExecuteChanged();
            IDesktop desk = PublicInterface.Get<IDesktop>();
            // State is true only when the reusable export editor exists and is the desktop's
            // current editor.
            if (null == _SingleEditorModel
                || null == desk
                || _SingleEditorModel != desk.CurrentEditor)
            {
                _exportCommand.State = false;
            }
            else
            {
                _exportCommand.State = true;
            }
        }

        #region IPublicInterface 成员
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get 
            { 
                // A fixed identifying string for the public interface registry.
                return "ExportEditorModelFactory"; 
            }
        }
        #endregion
    }

    /// <summary>
    /// 导出编辑器数据类
    /// </summary>
    public class ExportEditorModel : EditorModel, IExportEditorModel
    {
        /// <summary>
        /// Created on first activation and released on Shutdown.
        /// </summary>
        private IExportModel _exportModel;
        /// <summary>
        /// Copied into the inner export model on every IsActive assignment.
        /// </summary>
        public bool IsExportMyDVD = false;

        /// <summary>
        /// 编辑器描述
        /// </summary>
        public override string Describe
        {
            get
            {
                return "ExportEditorModel";
            }
        }

        /// <summary>
        /// 导出模块数据类
        /// </summary>
        public IExportModel ExportModel
        {
            get
            {
                return _exportModel;
            }
        }

        /// <summary>
        /// .ctor
        /// </summary>
        public ExportEditorModel()
        {
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public override object objData
        {
            // Only the setter is overridden and it forwards to the base, so reading still uses the
            // base getter.
            set
            {
                base.objData = value;
            }
        }
        
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        /// <summary>
        /// 是否已修改
        /// </summary>
        public override bool Dirty
        {
            get
            {
                // The editor always reports no unsaved changes.
                return false;
            }
        }

        /// <summary>
        /// 是否正在作用
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            set
            {
                // The inner model is created and initialized once, on the first activation;
                // deactivating keeps it alive.
                if (value && null == _exportModel)
                {
                    // The concrete export model is resolved by interface type rather than
                    // constructed by name.
                    _exportModel = ClassTypeImplementingInterface.CreateInstance<IExportModel>();
                    _exportModel.Initialize(null);
                }
                // The flag is pushed on every assignment, true or false, once the inner model
                // exists.
                if (null != _exportModel)
                    _exportModel.IsExportMyDVD = IsExportMyDVD;

                base.IsActive = value;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        public override bool Shutdown()
        {
            // The inner model is shut down first and dropped, so a later activation would create a
            // fresh one.
            if (null != _exportModel)
            {
                _exportModel.Shutdown();
                _exportModel = null;
            }
            return base.Shutdown();
        }
    }

    /// <summary>
    /// ExportRegistration
    /// </summary>
    public class ExportRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Names of the interfaces this extension depends on; the publish list names the interface
        /// that Init publishes.
        /// </summary>
        private static string[] dependon = { "ITransformer", "IOperatorProperty" };
        private static string[] publish = { "IExportEditorModelFactory" };

        /// <summary>
        /// GetDependencies
        /// </summary>
        /// <param name="depending"></param>
        /// <param name="publishing"></param>
        /// <returns></returns>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // The shared static arrays are handed out directly.
            depending = dependon;
            publishing = publish;

            return Error.NoError;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <returns></returns>
        public override Error Init()
        {
            ResourceDictionary Dict = new ResourceDictionary();
            // Merged into the application resources so the export views can find their templates
            // and resources.
            Dict.Source = new Uri("pack://application:,,,/X_Export;Component/Resource.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(Dict);

            // One factory instance serves both the editor registration and the published
            // interface.
            ExportEditorModelFactory desk = new ExportEditorModelFactory();

            IEditorModelManager mgr = PublicInterface.Get<IEditorModelManager>();
            if (null != mgr)
            {
                // Registration is skipped if no editor manager exists, but the factory is still
                // published.
                mgr.RegisterEditorModel(desk);
            }
            PublicInterface.Publish<IExportEditorModelFactory>(desk);

            // Registers the view factory for the export editor.
            ModelViewManager.RegisterView(new ExportViewFactory());

            System.Windows.ResourceDictionary commandDict = new System.Windows.ResourceDictionary();
            commandDict.Source = new Uri("pack://application:,,,/X_Export;component/ExportEditorCommands.xaml", UriKind.Absolute);

            // The view command list and the static command list are both read by key from the same
            // XAML dictionary.
            CommandRegistry.RegisterCommandList((ViewCommandList)commandDict["ExportEditorViewCommands"]);

            CommandRegistry.AddCommands((ViewCommandList)commandDict["ExportEditorStaticCommands"],
                                        typeof(ExportEditorModelFactory));

            return Error.NoError;
        }
    }

    /// <summary>
    /// 当选择MyDVD或File时，屏蔽另一个
    /// </summary>
    public partial class CheckExportControl : UserControl
    {
        /// <summary>
        /// Result defaults to MyDVD, which matches the dialog's preset choice.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
        DependencyProperty.Register("Result", typeof(ExportType), typeof(CheckExportControl),
        new UIPropertyMetadata(ExportType.MyDVD));

        public CheckExportControl()
        {
            InitializeComponent();
            // Setting the control as its own DataContext lets its XAML bind directly to Result.
            this.DataContext = this;

            // Set explicitly so the initial selection is MyDVD even before any binding writes to
            // it.
            Result = ExportType.MyDVD;
        }

        public ExportType Result
        {
            get { return (ExportType)this.GetValue(ResultProperty); }
            set { this.SetValue(ResultProperty, value); }
        }
    }
    /// <summary>
    ///     Value converter that translates an ExportType matching the parameter to true
    /// </summary>
    [ValueConversion(typeof(ExportType), typeof(bool))]
    public class IsCheckedConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        ///     Converts ExportType to bool.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value or parameter that is not an ExportType becomes None. The result is true only
            // for equal, non-None values: File with File gives true, None with None gives false.
            ExportType val = (value is ExportType) ? (ExportType)value : ExportType.None;
            ExportType value1 = (parameter is ExportType) ? (ExportType)parameter : ExportType.None;

            if ((val == value1) && (val != ExportType.None))
                return true;

            return false;
        }

        /// <summary>
        ///     Converts bool back to ExportType.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A checked value returns the parameter's type; unchecked or null returns None.
            bool? result = (bool?)(value);

            if (result == true)
                return (parameter is ExportType) ? (ExportType)parameter : ExportType.None;

            return ExportType.None;
        }
        #endregion
    }

    /// <summary>
    /// 导出类型
    /// </summary>
    public enum ExportType
    {
        /// <summary>
        /// None is the fallback used by the converter, not a choice shown in the dialog.
        /// </summary>
        None = 0,
        MyDVD,
        File
    }
}
