using Braveren.AppFramework;
using System;
using System.Windows;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace TemplateEditor
{
    class TemplateEditorExtenderRegistration : ExtenderRegistration
    {
        #region private field
        //依赖的外部类模块名
        private static string[] dependon = new string[]
        {
             string.Empty,
        };

        //发布的模块名
        private static string[] publish = new string[]
        {
            "ITemplateEditor"
        };
        #endregion

        #region override 重载方法
        /// <summary>
        /// 获取依赖项和发布项
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon; //依赖
            publishing = publish; //发布
            return Error.None; 
        }

        /// <summary>
        /// Resources are merged before any factory is registered, so views made later can resolve
        /// them.
        /// </summary>
        public override Error Init()
        {
            // Add a resource dictionary
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // The pack URI names the assembly X_TemplateEditor; renaming the assembly breaks this
            // load.
            resourceDictionary.Source = new Uri("pack://application:,,,/X_TemplateEditor;Component/Resources.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            // Publish interface needed by other extender
            ClassTypeImplementingInterface.Publish<ITemplateEditorModel>(typeof(TemplateEditorModel));

            // Get the editor model manager
            IEditorModelManager _editorModelManager = PublicInterface.Get<IEditorModelManager>();
            if (_editorModelManager != null)
            {
                // Create and register the editor model factory
                _editorModelManager.RegisterEditorModel(new TemplateEditorModelFactory());
            }

            // Create and register the editor view factory
            ModelViewManager.RegisterView(new TemplateEditorViewFactory());

            return Error.None;
        }
        #endregion
    }
}
