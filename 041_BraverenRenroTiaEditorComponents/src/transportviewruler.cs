/*
 * Exposes a TransportControlRuler as a framework view whose DataContext is the view itself, so the
 * ruler's XAML can bind to ProjectSettings, fetched once from PublicInterface in the constructor.
 */
using Braveren.AppFramework;
using System.Windows;
using IMVC = Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class TransportViewRuler : IMVC.View, IPublicInterface
	{
		TransportControlRuler _UserControl;
		private IProjectSettingsInspectorControlPanelModel _projectsettings;

		public string Description
		{
			get { return "Transport Ruler only"; }
		}

		public override string ViewName
		{
			get { return "Transport Ruler"; }
		}

		public override FrameworkElement UIElement
		{
			get
			{
				return (_UserControl);
			}
		}

        public IProjectSettingsInspectorControlPanelModel ProjectSettings
        {
            get { return _projectsettings; }
        }

		public TransportViewRuler()
		{
			_projectsettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

			_UserControl = new TransportControlRuler();
			_UserControl.DataContext = this;
		}

		public override void Shutdown()
		{
			// After Shutdown both fields are null, so UIElement and ProjectSettings return null
			// from then on.
			base.Shutdown();
			_projectsettings = null;
			_UserControl = null;
		}
	}
}
