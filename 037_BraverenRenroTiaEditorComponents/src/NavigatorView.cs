/*
 * Hosts a NavigatorViewControl as a framework view, giving its timeline navigator the select and
 * move-view flags at construction. Nested views' elements are added to the control's grid. An
 * "IsNavigatorModelChange" model notification refreshes the navigator, and Shutdown detaches the
 * control.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class NavigatorView : View, Braveren.AppFramework.IPublicInterface
	{
        private NavigatorViewControl _UserControl = null;

        #region Public 
        
        public string Description => "Navigator View";
        
        public override string ViewName => "Navigator";

        public override Braveren.AppFramework.WPF.IModel Model
		{
			set
			{
				base.Model = value;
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


		/// <summary>
		/// Registers with the base first, then shows the nested view's element in the grid;
		/// UIElement must be non-null and must not already have another parent.
		/// </summary>
		public override void AddNestedView(IView view)
		{
			base.AddNestedView(view);
			_UserControl.navigatorViewGrid.Children.Add(view.UIElement);
		}


		public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnModelPropertyChanged(sender, e);

			// Other property names only reach the base handler.
			if (e.PropertyName == "IsNavigatorModelChange")
			{
				_UserControl.timelineNavigatorControl.Refresh();
			}
		}
		#endregion

		#region Constructors & Destructors
		public NavigatorView(IModel model, bool canSelect, bool canMoveView)
		{
			_UserControl = new NavigatorViewControl();
			// The control is built without a model, so DataContext is assigned here.
			_UserControl.DataContext = model;
			_UserControl.timelineNavigatorControl.CanSelect = canSelect;
			_UserControl.timelineNavigatorControl.CanMoveView = canMoveView;
		}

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
