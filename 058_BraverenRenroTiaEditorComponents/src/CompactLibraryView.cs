/*
 * Supplies a compact library view that a view factory offers only when asked for it, and passes an
 * externally supplied tool panel into that view's control. The factory ranks itself as the target
 * for a library model only under one specific hint; the view reuses the library view base with its
 * own compact control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Braveren.AppFramework; 
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;

using Braveren.RenroTia.Api;
using System.Windows.Media.Animation;
using Braveren.RenroTia.ElromexTools;


namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	public class CompactLibraryViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new CompactLibraryView(model);
        }

        /// <summary>
        /// Returns Target only when the model is a RichLibraryModel and the hint's config is the
        /// string "compact"; any other model or hint gives None.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            RichLibraryModel libModel = model as RichLibraryModel;
            if (libModel != null)
            {
                String clientId = hint.config as String;
                if (clientId != null && clientId == "compact")
                    return MvRanking.Target;
            }

            return MvRanking.None;
        }

		#endregion
	}

	class CompactLibraryView : RichLibraryView
	{
        #region IView Members

		public override string ViewName { get { return "CompactLibraryView"; } }

		#endregion
		
		#region Constructors

        public CompactLibraryView(IModel model)
            : base(model, new CompactLibraryControl())
        {
		}

		#endregion
    	
        public override void SetBarToolPanel(object panel) 
        { 
			BarToolPanel toolPanel = panel as BarToolPanel;
			CompactLibraryControl ctl = UIElement as CompactLibraryControl;
			// Does nothing unless the panel is a BarToolPanel and the view's element is the
			// compact control.
			if (toolPanel == null || ctl == null)
				return;

			// Tool opening is switched off before the panel is attached, so the button box shows
			// the given panel but cannot open tools itself.
			ctl.barToolButtonBox.CanOpenTools = false;
			ctl.barToolButtonBox.ToolPanel = toolPanel;
 		}
	}
}
