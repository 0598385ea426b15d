/*
 * Registers the asset database with the application framework. GetDependencies names the
 * interfaces it needs and the ones it publishes. Init creates and publishes the type registry and
 * the database, registers the commands and the thumbnail generator, and starts the database.
 * ShutDown uses the _db that Init created, so Init must run first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;


using Braveren.AppFramework;
using Braveren.ElrenoServices;
using Braveren.ElrenoServices.AssetDb;
using InteropUtil;


namespace Braveren.ElrenoServices.AssetDb
{
    public class FileCenterAssetDbRegistration : Braveren.AppFramework.ExtenderRegistration
    {
        private FileCenterAssetDb _db;
        private bool _isPreInit;

        public FileCenterAssetDbRegistration() : base()
        {
            _isPreInit = false;
        }

        public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // These names are the services this extender needs; the publishing list names the
            // three interfaces that Init publishes.
            depending = new string[] { "ISystem", "ICache", "ICommandRegistry", 
                                       "IContentAnalysisService" };

			publishing = new string[] { "IAssetDb", "IAssetDbQuery", "IAssetTypeRegistry" };

            return ExtenderRegistration.Error.NoError;
        }

        public override ExtenderRegistration.Error PreInit(Guid id)
        {
            _isPreInit = true;
            return ExtenderRegistration.Error.NoError;
        }

        /// <summary>
        /// Publishes the type registry and the database, registers the asset database commands and
        /// the thumbnail generator of its objects, and starts the database session in the user's
        /// application data.
        /// </summary>
        public override ExtenderRegistration.Error Init()
        {
            // The data folder is "FileCenter" inside the user's roaming application data.
            // CreateDirectory does nothing if the folder already exists.
            string dataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FileCenter");
            Directory.CreateDirectory(dataDirectory);

            PublicInterface.Publish<IAssetTypeRegistry>(new AssetTypeRegistry(dataDirectory, "AssetTypeRegistry.xml"));
            _db = new FileCenterAssetDb();
            // The same database instance is published under both IAssetDb and IAssetDbQuery.
            PublicInterface.Publish<IAssetDb>(_db);
            PublicInterface.Publish<IAssetDbQuery>(_db);
            Module1.RegisterAssetDbCommands();
            // Ties the generator to FileCenterDbObject sources, so thumbnail requests from those
            // objects go to DbObjectThumbnailGenerator.
            Caches.ThumbnailCache.RegisterGenerator<FileCenterDbObject>(new DbObjectThumbnailGenerator());
            // The database is started last, after all services, commands and the generator are in
            // place.
            _db.StartUp(dataDirectory);
            return ExtenderRegistration.Error.NoError;
        }

        public override ExtenderRegistration.Error ShutDown()
        {
            _db.ShutDown();
            return ExtenderRegistration.Error.NoError;
        }
    }
}
