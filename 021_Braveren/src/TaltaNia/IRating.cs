namespace Braveren.TaltaNia
{
    //! @ingroup PublicInterfaces
    //! Interface for assets that has a rating. Implemented by <code>Braveren::TaltaNia::Clip</code>.
     
    public interface IRating
    {
        /// <summary>
        /// Rating value for an asset.
        /// </summary>
        uint Rating
        {
            get;
        }
    }
}
