/*
 * Pairs every SoundstageEditorModel with a new SoundstageEditorView regardless of hint; every
 * other model gets NoMatch.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
   public class SoundstageEditorViewFactory : IViewFactory
   {
      #region IViewFactory implementations

      public IView Create(IModel model, MvViewHint hint)
      {
         return new SoundstageEditorView();
      }

      public MvRanking GetRanking(IModel model, MvViewHint hint)
      {
         if (model is SoundstageEditorModel)
         {
             return MvRanking.PerfectMatch;
         }

         return MvRanking.NoMatch;
      }

      #endregion

   }
}
