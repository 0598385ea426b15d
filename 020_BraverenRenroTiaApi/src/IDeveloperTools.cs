using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// This interface is provided to the cpmmunity. It is implemented in IDeveloperToolsImpl.cs.
    /// For compatibility purpose, the communities may write its module code to use the interface rather than IDeveloperToolsImpl.cs. 
    /// </summary>
    public interface IDeveloperTools : IPublicInterface
    {
        /// <summary>
        /// Turns developer mode on or off.
        /// </summary>
        bool Developermode { get; set; }
    }
}
