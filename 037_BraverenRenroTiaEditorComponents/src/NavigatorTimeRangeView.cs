/*
 * Hosts a NavigatorTimeRangeViewControl as a framework view. The control is built with the model,
 * its DataContext follows every Model assignment, and Shutdown detaches and drops it.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class NavigatorTimeRangeView : View, Braveren.AppFramework.IPublicInterface
	{
        private NavigatorTimeRangeViewControl _UserControl = null;

        #region Public 

        public string Description => "Navigator Time Range View";

        public override string ViewName => "Navigator Time Range";

        public override Braveren.AppFramework.WPF.IModel Model
		{
			set
			{
				base.Model = value;
				// Reads Model back through the base getter, so the control gets whatever the base
				// stored.
				_UserControl.DataContext = Model;
			}
		}

		public override FrameworkElement UIElement
		{
			get
			{
				return _UserControl;
			}
		}

		public override void CreateChildViews()
		{
		}
		#endregion

		#region Constructors & Destructors
		public NavigatorTimeRangeView(IModel model)
		{
			_UserControl = new NavigatorTimeRangeViewControl(model);
		}

		/// <summary>
		/// After this, UIElement is null, and the Model setter must not be called because it
		/// dereferences the control.
		/// </summary>
		public override void Shutdown()
		{
			if (_UserControl != null)
			{
				_UserControl.DataContext = null;
                BindingOperations.ClearAllBindings(_UserControl);
                _UserControl = null;
            }

			base.Shutdown();
		}
		#endregion
	}
}
