/*
 * Wraps TitleToolbarViewControl as the toolbar view. Setting Model binds the control's DataContext
 * and caches the model as ITitleToolbarModel. Initialize then requests an advanced
 * transport-controls view for that model's TransportModel, limits its elements, nests it and hosts
 * its UI in the control's transportButtons. Shutdown clears the control's bindings and releases
 * it.
 */
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	public class TitleToolbarView : View, ITitleToolbarView
	{
		public string		Description { get { return "Title Toolbar View"; } }
		
		private TitleToolbarViewControl _UserControl;
		private ITitleToolbarModel _model;

		public TitleToolbarView( IModel model )
		{
			// The control receives the model right away, but _model is only filled by the Model
			// setter, and Initialize depends on it.
			_UserControl = new TitleToolbarViewControl( model );
		}

		public override string ViewName
		{
			get { return "TitleToolbar"; }
		}

		public override IModel Model
		{
			set
			{
				base.Model = value;
				// Keeps the control's bindings pointing at the model assigned here rather than the
				// one from the constructor.
				_UserControl.DataContext = this.Model;
				_model = Model as ITitleToolbarModel;
			}
		}

		public override void Shutdown()
		{
			MemDebug.ShouldCollect( this, "TitleEditorModel", typeof(TitleToolbarView).Name + "View" );
			MemDebug.ShouldCollect( _UserControl, "TitleEditorModel", typeof(TitleToolbarView).Name + " Control" );
			if ( _UserControl != null )
			{
				// Clearing bindings and DataContext drops the control's references to the model
				// before the control itself is released.
				System.Windows.Data.BindingOperations.ClearAllBindings( _UserControl );
				_UserControl.DataContext = null;
				_UserControl = null;
			}
			base.Shutdown();
		}

		public override FrameworkElement UIElement
		{
			get { return _UserControl; }
		}
		public override FrameworkElement GetElementByName( string name )
		{
			// Exposes no named elements; every lookup yields null.
			return null;
		}
		public override void Initialize( MVCInfo info )
		{
			base.Initialize( info );

			// Requires Model to have been set first, since _model is dereferenced here.
			IView view = ModelViewManager.GetView( _model.TransportModel,
				                                  new MvViewHint( MvExpertLevel.Advanced, @"TransportControls" ) );

			var transportView = view as ITransportView;
			if ( transportView != null )
			{  
				// Only step forward, position menu, play and shuttle are shown.
				transportView.Elements = TransportElements.StepForward
				                       | TransportElements.PositionMenu
				                       | TransportElements.Play | TransportElements.Shuttle;
				AddNestedView( transportView );
				_UserControl.transportButtons.Child = transportView.UIElement;
			}
		}
	}
}
