// Stand-in for the soundtrack providers' installation: the extender that publishes the service listing them at the program's start
// and puts the music library's stock song into the asset database.
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace SoundstageProviders
{
    public class SoundstageProvidersRegistration : ExtenderRegistration
    {
        private static string[] dependon = new string[] { "IAssetDb", "IAssetTypeRegistry" };
        private static string[] publish = new string[] { "ISoundstageService" };

        private SoundstageService _service;

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

        public override Error Init()
        {
            _service = new SoundstageService();
            PublicInterface.Publish<ISoundstageService>(_service);
            AddStockSong();
            return Error.NoError;
        }

        /// <summary>
        /// The music library's stock song is a SoundStage record named after it, of the provider edited in the program; it is
        /// added when the database has none yet. Without the asset database there is none.
        /// </summary>
        private void AddStockSong()
        {
            IAssetDb db = PublicInterface.Get<IAssetDb>();
            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
            IAssetTypeRegistry types = PublicInterface.Get<IAssetTypeRegistry>();
            if (db == null || query == null || types == null)
                return;

            ISoundstageProviderDescription library = new List<ISoundstageProviderDescription>(_service.Providers).Find(p => !p.HasExternalUi);
            uint recordId;
            if (query.FindRecord(new DbFxRecordKeyPattern(Guid.Empty, library.ID, Guid.Empty), out recordId))
                return;

            // The type as the effect watcher registers it, which may start after this part.
            uint soundStage = types.RegisterAssetType("SoundStage", AssetTypeOption.VisibleInDatabase | AssetTypeOption.InputBin);
            db.AddRecord(new DbFxRecord(soundStage, Guid.Empty, library.ID, Guid.Empty, SoundstageProvider.StockSongName));
        }

        public override Error ShutDown()
        {
            PublicInterface.Revoke<ISoundstageService>(_service);
            return Error.NoError;
        }
    }
}
