/*
 * Supplies the WPF view for the soundstage external editor and the factory that pairs it with a
 * model. The view creates its control on first access and binds it by making the current model its
 * DataContext. Initialize calls the model's StartActiveTimer, and Shutdown calls ExtUiDeactivate
 * before the base shutdown runs. The factory accepts only SoundstageExtEditorModel instances,
 * ranking them GoodMatch.
 */
using System.Windows;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.Editors.SoundstageExtEditor
{
    public class SoundstageExtEditorView : EditorView
    {
        public override string EstoreLink
        {
            get { return "ScoreFitter"; }
        }


        public override string ViewName
        {
            get { return "SoundstageExtEditor view"; }
        }

        private SoundstageExtEditorControl _viewControl;

        public override FrameworkElement UIElement
        {
            get
            {
                if (null == _viewControl)
                    _viewControl = new SoundstageExtEditorControl();

                return _viewControl;
            }
        }

        public override AppFramework.WPF.IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                var old = Model;
                // Reading UIElement creates the control if needed, so the DataContext is set even
                // when the model arrives before the control is shown.
                UIElement.DataContext = value;
                base.Model = value;
            }

        }

        #region IView Members

        public override void Initialize(AppFramework.WPF.MVCInfo info)
        {
            base.Initialize(info);
            // Models of any other type get no timer start here, and Shutdown gives them no
            // deactivation.
            var vm = Model as SoundstageExtEditorModel;
            if (vm != null)
            {
                vm.StartActiveTimer();
            }
        }

        public override void Shutdown()
        {
            var vm = Model as SoundstageExtEditorModel;
            if (vm != null)
            {
                vm.ExtUiDeactivate();
            }
            base.Shutdown();
        }

        #endregion
    }

   public class SoundstageExtEditorViewFactory : AppFramework.WPF.IViewFactory
   {
      #region IViewFactory Members

      public AppFramework.WPF.IView Create(AppFramework.WPF.IModel model, AppFramework.WPF.MvViewHint hint)
      {
         return new SoundstageExtEditorView();
      }

      public AppFramework.WPF.MvRanking GetRanking(AppFramework.WPF.IModel model, AppFramework.WPF.MvViewHint hint)
      {
         if (model is SoundstageExtEditorModel)
            return AppFramework.WPF.MvRanking.GoodMatch;
         else
            return AppFramework.WPF.MvRanking.CannotDisplay;
      }

      #endregion
   }
}
