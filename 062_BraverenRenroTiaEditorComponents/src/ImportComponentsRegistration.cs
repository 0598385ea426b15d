using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// Joins the import screen to the program: the class that makes its model and the factory of
    /// its view.
    /// </summary>
    public class ImportComponentsRegistration : ExtenderRegistration
    {
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = new string[0];
            publishing = new string[0];
            return Error.NoError;
        }

        public override Error Init()
        {
            ClassTypeImplementingInterface.Publish<IImportModel>(typeof(ImportModel));
            ModelViewManager.RegisterView(new ImportViewFactory());
            return Error.NoError;
        }

        public override Error ShutDown()
        {
            return Error.NoError;
        }
    }
}
