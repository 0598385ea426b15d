/*
 * Extends IKeyFrameList with a per-time reader of panner values and a focus getter.
 */
namespace Braveren.TaltaNia
{
    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface IPannerKeyFrameList : IKeyFrameList
    {
        /// <summary>
        /// Every value comes back through a ref argument, so each must be initialized before the
        /// call; the method also returns a bool.
        /// </summary>
        bool                GetValues(MTime time,ref double dAngle,ref double dXPos,ref double dYPos,ref double dSpread,ref double dCenter,ref double dLFE, ref bool bLFEonly, ref double dFocus);
        uint                GetFocus();
    }
}
