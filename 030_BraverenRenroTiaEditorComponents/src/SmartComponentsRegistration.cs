/*
 * Registers the smart editor components with the application framework. GetDependencies declares
 * which interfaces must be present first and which ones this extender provides. Init then
 * publishes a bar tool creator and binds the slide and movie model interfaces to their classes,
 * each together with its view factory.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  public class SmartComponentsRegistration : ExtenderRegistration, ILibraryBarToolCreator
  {
        #region ExtenderRegistration
        /// <summary>
        /// Interfaces that have to be available before this extender is initialized.
        /// </summary>
        private static readonly string[] dependon =
        {
            "IMediaImportAccess",
            "IPreviewMediaPlayerModel"
        };

        /// <summary>
        /// Interfaces this extender makes available; Init performs the matching publications.
        /// </summary>
        private static readonly string[] publish =
        {
          "ISlideSmartModel",
          "IMovieSmartModel",
          "ILibraryBarToolCreator"
        };

        /// <summary>
        /// constructor
        /// </summary>
        public SmartComponentsRegistration()
        { }

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.Success;
        }

        /// <summary>
        /// Publishes a separate new instance as the ILibraryBarToolCreator rather than this
        /// registration object.
        /// </summary>
        public override Error Init()
        {
            // Create ILibraryBarToolCreator provider
            PublicInterface.Publish<ILibraryBarToolCreator>(new SmartComponentsRegistration());

        //  MVC registration
            ClassTypeImplementingInterface.Publish<ISlideSmartModel>(typeof(SlideSmartModel));
            // Each model type is published together with the view factory that ranks itself as
            // fitting for it.
            ModelViewManager.RegisterView(new SlideSmartViewFactory());

            ClassTypeImplementingInterface.Publish<IMovieSmartModel>(typeof(MovieSmartModel));
            ModelViewManager.RegisterView(new MovieSmartViewFactory());
     
            return Error.Success;
        }

        public override Error ShutDown()
        {
            return Error.Success;
        }

        #region ILibraryBarToolCreator Members
        /// <summary>
        /// Always creates a bar tool in SmartMovie mode, whatever library is passed.
        /// </summary>
        public ILibraryBarTool NewBarTool(IRichLibraryModel lib)
        {
            return new BarTool(lib, BarTool.Mode.SmartMovie);
        }

        public string Description
        {
            get { return "SmartComponentsRegistration"; }
        }
        #endregion

        #endregion
  }
}
