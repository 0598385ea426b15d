/*
 * Registers the desktop extender with the framework. GetDependencies reports which services it
 * needs and which it offers. Init creates and publishes through PublicInterface the desktop, the
 * background job control, a default command error handler, an archive/restore model and a
 * placeholder media record, and registers four view factories. PostInit later looks up the
 * published IDesktop and forwards to its PostInit. ShutDown stops the background job control kept
 * from Init before the base shutdown runs.
 */
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools.ArchiveRestore;
using Desktop;
using Desktop.Control_Panel;
using Braveren.RenroTia.Api.Desktop;

namespace DesktopNS
{
    public class DesktopRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Created in Init, handed to the desktop, and shut down again in ShutDown.
        /// </summary>
        BackgroundJobControl _bgJobControl;

        /// <summary>
        /// Service names this extender reports as required; GetDependencies returns this array as
        /// the depending list.
        /// </summary>
        private static string[] dependon = new string[] {
            "IDocumentMgr",
            "ISystem",
            "ISkin",
            "ISkinPackageDefault",
            "ISkinPackageElromex",
            "ISettings",
            "IEditorModelManager",
            "IControlPanel",
            "ICommandSequenceManager",
            "IAssetWatcherService",
            "IPixieHandler",
            "IEffectManager"
        };
        /// <summary>
        /// Service names reported as published; Init publishes objects under IDesktop,
        /// IBackgroundJobDisplay and ICommandErrorHandler, plus further interfaces not listed here.
        /// </summary>
        private static string[] publish = new string[] {
            "IDesktop",
            "IBackgroundJobDisplay",
            "IStatistics",
            "ICommandErrorHandler"
        };

        public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // The static arrays themselves are handed out, not copies, so a caller changing an
            // element changes what every later call sees.
            depending = dependon;
            publishing = publish;
            return ExtenderRegistration.Error.Success;
        }

        public override ExtenderRegistration.Error Init()
        {
            ISystem system = PublicInterface.Get<ISystem>();
            // ISystem is checked before anything is created, so a Fail result leaves nothing
            // published by this extender.
            if (system == null)
            {
                return ExtenderRegistration.Error.Fail;
            }

            Desktop desktop = new Desktop();
            // The same Desktop instance is published under two interfaces, so lookups of IDesktop
            // and IValuePropertyQueryCommand reach one object.
            PublicInterface.Publish<IDesktop>(desktop);
            PublicInterface.Publish<IValuePropertyQueryCommand>(desktop);
            PublicInterface.Publish<IAchiveRestoreModel>(new ArchiveRestoreModel());
            _bgJobControl = new BackgroundJobControl();
            // The desktop gets the job control first; the job control is then published as
            // IBackgroundJobDisplay.
            desktop.BackgroundJobControl = _bgJobControl;
            PublicInterface.Publish<IBackgroundJobDisplay>(_bgJobControl);

            // Fully qualified names select the AppFramework handler interface and the
            // MessageCommandErrorHandler class from Braveren.RenroTia.Desktop.
            Braveren.AppFramework.ICommandErrorHandler defaultCommandErrorHandler = new Braveren.RenroTia.Desktop.MessageCommandErrorHandler();
            PublicInterface.Publish<Braveren.AppFramework.ICommandErrorHandler>(defaultCommandErrorHandler);

            PublicInterface.Publish<IPlaceHolderMediaRecord>(new PlaceHolderMediaRecord());

            // register view factory
            ModelViewManager.RegisterView(new KeyboardControlPanelViewFactory());
            ModelViewManager.RegisterView(new StartupPageSettingViewFactory());
            ModelViewManager.RegisterView(new ColorThemeViewFactory());
            ModelViewManager.RegisterView(new AuthoringModeViewFactory());
            return ExtenderRegistration.Error.Success;
        }


        public override ExtenderRegistration.Error PostInit()
        {
            // The desktop is fetched from the registry rather than a field, so whatever is
            // registered as IDesktop now gets PostInit; with none registered it still reports
            // Success.
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
                desktop.PostInit();
            return ExtenderRegistration.Error.Success;
        }

        public override ExtenderRegistration.Error ShutDown()
        {
            // Stops the job control created in Init before the base class shutdown.
            _bgJobControl.Shutdown();
            return base.ShutDown();
        }

    }
}
