/*
 * Registers the montage template editor with the host framework. GetDependencies reports what the
 * component needs and publishes the "IMontageTemplateEditor" name. Init does the setup in order:
 * it merges the XAML resources and records the placeholder image in the asset database. It then
 * publishes the model class, registers the model and view factories, and adds the static commands.
 * The placeholder step imports the image only when the asset database has no record for its path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace MontageTemplateEditor
{
    /// <summary>
    /// 组件注册
    /// </summary>
    internal class MontageTemplateEditorExtenderRegistration : ExtenderRegistration
    {
        /// <summary>
        /// 依赖关系
        /// </summary>
        private static string[] dependon = {string.Empty};

        /// <summary>
        /// 发布的接口信息
        /// </summary>
        private static string[] publish = {"IMontageTemplateEditor"};

        /// <summary>
        /// 依赖与发布信息
        /// </summary>
        /// <param name="depending"></param>
        /// <param name="publishing"></param>
        /// <returns></returns>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // Both outputs are the shared static arrays. The dependency list holds one empty
            // string rather than being empty.
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

        /// <summary>
        /// 初始化时申请的内存
        /// </summary>
        /// <returns></returns>
        public override Error Init()
        {
            //加入资源文件
            var dict = new ResourceDictionary();
            // The pack URI loads Resources.xaml from the X_MontageTemplateEditor assembly. Merging
            // it into the application resources makes its keys resolvable from any window.
            dict.Source = new Uri("pack://application:,,,/X_MontageTemplateEditor;Component/Resources.xaml",
                UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(dict);

            // The placeholder image is recorded before the model, view and commands are
            // registered.
            AddPlaceHolderImgRecoder();

            //注册实现的编辑模型接口的类
            ClassTypeImplementingInterface.Publish<IMontageTemplateEditorModel>(typeof(MontageTemplateEditorModel));

            //注册编辑模型实现类
            var editorManager = PublicInterface.Get<IEditorModelManager>();
            // Without a published IEditorModelManager, the model factory is not registered, yet
            // Init still returns NoError.
            if (editorManager != null)
                editorManager.RegisterEditorModel(new MontageTemplateEditorModelFactory());

            //注册编辑模型视图工厂
            ModelViewManager.RegisterView(new MontageTemplateEditorViewFactory());

            var commandsXaml = new ResourceDictionary();
            commandsXaml.Source = new Uri("pack://application:,,,/X_MontageTemplateEditor;component/MontageTemplateEditorCommands.xaml", UriKind.Absolute);

            // The entry under this key is cast to ViewCommandList, so any other type there throws.
            // The commands are registered against the factory type.
            CommandRegistry.AddCommands((ViewCommandList)commandsXaml["MontageTemplateEditorStaticCommands"],
              typeof(MontageTemplateEditorModelFactory));

            return Error.NoError;
        }

        /// <summary>
        /// 添加占位图装载项
        /// </summary>
        public void AddPlaceHolderImgRecoder()
        {
            #region 添加占位图记录

            string fileName = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(fileName);
            string path = Uri.UnescapeDataString(uri.Path);
            string filePat = Path.GetDirectoryName(path);
            // Following that example, this gives "C:\My App\resource\PlaceHolderBlack.jpg", and
            // the display name becomes "PlaceHolderBlack".
            string filePath = Path.Combine(filePat, "resource\\PlaceHolderBlack.jpg");
            string fileDisplayName = Path.GetFileNameWithoutExtension(filePath);
            CheckFileImport(filePath, fileDisplayName);

            #endregion 添加占位图记录
        }

        /// <summary>
        /// 检查资源库装载文件
        /// </summary>
        /// <param name="filePath">文件的路径</param>
        /// <param name="fileDisplayName">展示时的文件名称</param>
        public void CheckFileImport(string filePath, string fileDisplayName)
        {
            var assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            var assetDbImport = PublicInterface.Get<IAssetDbImport>();
            var AssetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

            DbFileRecord dbrFile = null;

            // If any of the three services is unavailable, the method returns without doing
            // anything.
            if (assetDbImport != null && assetDbQuery != null && AssetTypeRegistry != null)
            {
                var dbRecordKeyPattern = new DbFileRecordKeyPattern(filePath);

                //检查资源库是否已经对指定文件进行了装载
                Guid guid;
                // The lookup key is built from the file path alone, so an existing record for that
                // path skips the import.
                if (!assetDbQuery.FindRecord(dbRecordKeyPattern, out guid))
                {
                    //如果资源库没有，在进行装载
                    var importInfo = new ImportInfo
                    {
                        AssetTypeId = AssetTypeRegistry.GetTypeIdByName("Picture"),
                        DisplayName = fileDisplayName
                    };

                    // A failed import returns before dbrFile is used. The type id comes from the
                    // "Picture" asset type name.
                    if (!assetDbImport.ImportFile(filePath, true, importInfo, ref dbrFile))
                        return;

                    // The flag is set on the record the first import filled in. The next call
                    // passes that same record by ref with no import info.
                    dbrFile.StatusFlags |= DbRecordStatusFlags.Protected;
                    //refresh thumbnail
                    assetDbImport.ImportFile(filePath, true, null, ref dbrFile);
                }
            }
        }
    }
}
