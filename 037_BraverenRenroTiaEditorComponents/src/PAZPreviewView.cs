using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// The pan-and-zoom preview view: shows PAZPreviewControl over a PAZPreviewModel, which the
	/// control reads as its DataContext.
	/// </summary>
	public class PAZPreviewView : View, IPAZPreviewView
	{
		protected PAZPreviewControl userControl;

		public PAZPreviewView()
		{
			userControl = new PAZPreviewControl();
		}

		public override string ViewName
		{
			get { return this.GetType().ToString(); }
		}

		public override System.Windows.FrameworkElement UIElement
		{
			get { return userControl; }
		}

		public override IModel Model
		{
			get
			{
				return base.Model;
			}
			set
			{
				base.Model = value;
				userControl.DataContext = this.Model;
			}
		}
	}
}
