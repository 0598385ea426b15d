/*
 * Chooses between the two font attributes views: a hint whose config is the string "keyframe" gets
 * a FontAttributesKeyframeView, and any other hint gets a FontAttributesView built from the model.
 */
using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents {
    public class FontAttributesViewFactory : IViewFactory {
        public IView Create(IModel model, MvViewHint hint) {
            if(hint.config is String && (String)hint.config == "keyframe") {
                return new FontAttributesKeyframeView();
            }
            return new FontAttributesView(model);
        }
        /// <summary>
        /// The ranking depends only on the model type, never on the hint: a FontAttributesModel
        /// gets DefaultMatch combined with SpecialMatch, and anything else gets NoMatch.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint) {
            if (model is FontAttributesModel) {
                return MvRanking.DefaultMatch | MvRanking.SpecialMatch;
            }
            return MvRanking.NoMatch;
        }
    }
}
