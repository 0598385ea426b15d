// Stand-in for the soundtrack providers' installation: the extender that publishes the service listing them at the program's start.
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace SoundstageProviders
{
    public class SoundstageProvidersRegistration : ExtenderRegistration
    {
        private static string[] dependon = new string[0];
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
            return Error.NoError;
        }

        public override Error ShutDown()
        {
            PublicInterface.Revoke<ISoundstageService>(_service);
            return Error.NoError;
        }
    }
}
