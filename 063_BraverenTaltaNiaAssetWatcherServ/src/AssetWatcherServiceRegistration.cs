/*
 * Registers the asset watcher extension with the application framework. GetDependencies returns
 * the interface names the extension needs and those it publishes. Init builds one
 * AssetWatcherDBAccess and shares it among the watcher service, the import service and the
 * purchase-music access, then publishes them. ShutDown tears these down.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using BraverenServices = Braveren.TaltaNia;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class AssetWatcherServiceRegistration : ExtenderRegistration
    {
        static string[] dependon = 
        {  
            "IAssetDb",
            "IMediaManager",
            "IAssetTypeRegistry",
            "IAssetDbQuery",
            "IDocumentManager"
        };

        static string[] publish = 
        {
            "IAssetWatcherService",
            "IAssetDbImport",
            "IAssetTripleScoopMusicDbAccess",
            "IAssetMessageTransceiver"
        };

        private IAssetWatcherService _serviceInstance;
        private AssetWatcherDBAccess _dbAccess;

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.noerror;
        }

        private IAssetMessageTransceiver _messageInstance;

        public override Error Init()
        {

            // Init must run before ShutDown, which dereferences the fields set here.
            _dbAccess=new AssetWatcherDBAccess();
 
            _serviceInstance = new AssetWatcherService(_dbAccess);
            AppFramework.PublicInterface.Publish<IAssetWatcherService>(_serviceInstance);

            AppFramework.PublicInterface.Publish<IAssetDbImport>((IAssetDbImport)new AssetDbImport(_dbAccess));

            AppFramework.PublicInterface.Publish<IAssetPurchaseMusicDbAccess>((IAssetPurchaseMusicDbAccess)new AssetPurchaseMusicDbAccess(_dbAccess));

            _messageInstance = new AssetMessageTransceiver();
            AppFramework.PublicInterface.Publish<IAssetMessageTransceiver>(_messageInstance);

            return Error.noerror;
        }

        public override Error ShutDown()
        {
            // Watchers are stopped before they are shut down, and the database access drops its
            // change subscription last.
            _serviceInstance.Stop();
            _serviceInstance.Shutdown();
            _dbAccess.Shutdown();
            return Error.noerror;
        }
    }
}
