/*
 * Adjusts arrays of OperatorInterpolationAction for a TimeInterpolation, a PanAndZoomEditMode
 * edit, or a keyframe removal.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{

    public interface IPAZHelper : IPublicInterface
    {
        void CheckOperatorInterpolationActionsForSmooth(OperatorInterpolationAction[] InterpolationActions,TimeInterpolation ti);
        /// <summary>
        /// The action array is passed by ref, so the caller's variable may be pointing at a
        /// different array after the call.
        /// </summary>
        void ChangeOperatorInterpolationActionsForKeyframsMode(PanAndZoomEditMode mode, MTime position, PZParameter pzp, IOperatorProperty iop, TimeInterpolation ti, MTime frameLength, ref OperatorInterpolationAction[] InterpolationActions);
        void ChangeOperatorInterpolationActionsForRemoveKeyframe(MTime position, IOperatorProperty iop, ref OperatorInterpolationAction[] InterpolationActions);

    }
}
