/*
 * Two factories for the morphing transition editor. The model factory builds a
 * MorphingTransitionEditorModel with its own command sequence and the edited data, and ranks
 * itself only for the hint "morphingtransition". The view factory builds the matching view, and
 * its ranking keeps that view to morphing editor models.
 */
using System;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using Braveren.RenroTia.Api;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor
{
    class MorphingTransitionEditorModelFactory : IEditorModelFactory
    {

        #region IEditorModelFactory Members

        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            MorphingTransitionEditorModel model = new MorphingTransitionEditorModel();
            // The model's command sequence is created with the caller's sequence as its parent.
            model.CreateCommandSequence("MorphingTransitionEditor Sequence", ParentCommandSequence);
            model.objData = objData;
            return model;
        }

        public string EditorName
        {
            get { return "Morphing Transition Editor"; }
        }

        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            // The hint is lowered first, so "MorphingTransition" matches too; a null hint gives
            // NoMatch.
            if (Hint != null && Hint.ToLower().Equals("morphingtransition"))
                return EditorModelRanking.Preferred;
            return EditorModelRanking.NoMatch;
        }

        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // The editor never opens on adding data or from a context menu; only a matching hint
            // reaches it.
            return false;
        }

        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            return false;
        }

        public string DataName
        {
            get { return "MorphingTransition"; }
        }

        #endregion
        
    }

    public class MorphingTransitionEditorViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            // Model and hint are ignored here; GetRanking keeps this view from other models.
            return new MorphingTransitionEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Subclasses of MorphingTransitionEditorModel pass as well.
            if (!typeof(MorphingTransitionEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Unusable;

            return MvRanking.Preferred;
        }

        #endregion
    }
}
