using System.Drawing;
using System.Windows;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This defines the interface for the effect manager.  The effect manager may 
    /// not necessarily be a COM object but it can be accessed with the same methods 
    /// as a COM object using an adapter class.
    /// </summary>
    public interface IEffectManager : IOperatorBaseManager, IPublicInterface
    {
        /// <summary>
        /// Returns an effect instance (IEffect object).
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns>The IEffect object or null if the ID is not valid.</returns>
        IEffect GetEffectInstance(OperatorId ID);

        /// <summary>
        /// Returns an effect instance (IEffect object).
        /// </summary>
        /// <param name="ID">ID</param>
        /// <param name="PresetName">The preset name to use.</param>
        /// <returns>The IEffect object or null if the ID or preset name is not valid.</returns>
        IEffect GetEffectInstance(OperatorId ID, string PresetName);

        /// <summary>
        /// Returns an effect instance (IEffect object).
        /// </summary>
        /// <param name="ID">ID</param>
        /// <param name="PresetID">The preset ID to use.</param>
        /// <returns>The IEffect object or null if the ID or preset ID is not valid.</returns>
        IEffect GetEffectInstance(OperatorId ID, int PresetID);

        /// <summary>
		/// Returns if an effect is locked (can not be edited).
		/// </summary>
		/// <param name="ID">ID</param>
		/// <returns>Returns if an effect is locked.</returns>
		bool IsLocked(OperatorId ID);

        /// <summary>
        /// Resets the effect manager, forcing the lists to be reloaded.
        /// </summary>
        void Reset();

        /// <summary>
        /// The thumbnail source is returned as object, so callers must cast it to the type they
        /// expect.
        /// </summary>
        object GetThumbnailSource(OperatorId ID, int presetId);

        /// <summary>
        /// Streams are chosen by number here, not by operator ID.
        /// </summary>
        Bitmap GetDefaultStreamBitmap(int streamNumber);
        string GetMontageGroupNameByOperatorId(OperatorId ID);
        string GetUniqueNameByOperatorId(OperatorId ID);
    }

    /// <summary>
    /// Picons are created either for one operator and preset ID or for a whole effect collection
    /// identified by a Guid.
    /// </summary>
    public interface IEffectPiconCreator : IPublicInterface
    {
        IImageSource CreatePicon(OperatorId id, int PresetID);
        IImageSource CreateEffectCollectionPicon(System.Guid dbGuid);
    }
}
