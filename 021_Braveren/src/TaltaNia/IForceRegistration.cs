/*
 * Registration service: takes a product name and version, and reads a local user and a machine ID.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IForceRegistration : IPublicInterface
    {
        void SetPNameAndPVer(string productName, string productVersion);

        bool GetUserFromLocal(out string user);

        void GetMachineID(out string machineID);
    }
}
