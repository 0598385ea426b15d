/*
 * Picks the view for a motion attributes model. The factory ranks both motion model types as Best
 * and everything else as NotApplicable, and Create branches on the model type and the hint's
 * config string.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;
using Braveren.AppFramework.WPF;

#endregion

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class MotionAttributesViewFactory : IViewFactory
    {
        #region Public Methods

        public IView Create(IModel model, MvViewHint hint)
        {
            if (model is MotionAttributesModel)
            {
                // hint.config is cast to string, so it must be a string or null; null and any
                // other text fall through to the plain MotionAttributesView.
                if((string)hint.config == "keyframe")
                {
                    return new MotionAttributesKeyframeView();
                }
                else if((string)hint.config == "keyframeGroup")
                {
                    return new MotionAttributesKeyframeGroupView();
                }
                else
                {
                    return new MotionAttributesView(model);
                }
            }
            else if(model is Motion3DAttributesModel)
            {
                return new Motion3DAttributesView(model);
            }
            // Models of any other type also get a MotionAttributesView, although GetRanking
            // reports them as NotApplicable.
            return new MotionAttributesView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is MotionAttributesModel)
                return MvRanking.Best;
            if (model is Motion3DAttributesModel)
                return MvRanking.Best;

            return MvRanking.NotApplicable;
        }

        #endregion
    }
}
