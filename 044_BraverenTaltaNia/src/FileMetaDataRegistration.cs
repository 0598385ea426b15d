/*
 * Makes the WIC-based metadata accessor available to the framework. It declares no dependencies
 * and publishes no names, and on Init it creates one WicFileMetaDataAccess and publishes it as
 * IFileMetaDataAccess.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class FileMetaDataRegistration : ExtenderRegistration
    {
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.None;
        }

        private static string[] dependon = new string[] {}; // none
        private static string[] publish = new string[] {};  // none

        private WicFileMetaDataAccess _mdAccess;

        public override Error Init()
        {
            _mdAccess = new WicFileMetaDataAccess();
            PublicInterface.Publish<IFileMetaDataAccess>(_mdAccess);
            return Error.None;
        }
    }
}
