/*
 * Wraps a DVDInlayControl as a framework view and fills its ucControls area with a
 * transport-controls view made for the same model. The control is built in the constructor, takes
 * the model as DataContext when Model is set, gets the nested view in Initialize and releases it
 * in Shutdown.
 */
using System.Windows;
using System.Windows.Controls;
using IMVC = Braveren.AppFramework.WPF;
using AF = Braveren.AppFramework;
using Api = Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public class DVDInlayView: IMVC.View, AF.IPublicInterface
	{
		private DVDInlayControl _userControl;

		public DVDInlayView(): base()
		{
			_userControl = new DVDInlayControl();
		}

		public override string ViewName
		{
			get { return "DVD"; }
		}

		public string Description
		{
			get { return "DVD Inlay View"; }
		}

		public override FrameworkElement UIElement
		{
			get
			{
				return (_userControl);
			}
		}

		public override IMVC.IModel Model
		{
			set
			{
				// Set on the base first, so the Model getter used below already returns the new
				// value.
				base.Model = value;
				if (_userControl != null)
					_userControl.DataContext = Model;
			}
		}

		public override void Initialize(IMVC.MVCInfo info)
		{
			base.Initialize(info);

			if (_userControl != null)
			{
				IMVC.IView segFXView = IMVC.ModelViewManager.GetView(this.Model, new IMVC.MvViewHint(IMVC.MvExpertLevel.Admin, "TransportControls"));
				if (segFXView is Api.ITransportView)
				{
					Api.ITransportView tc = segFXView as Api.ITransportView;
					// Limits the transport view to in/out selection, frame stepping, jump cut and
					// keyboard elements.
					tc.Elements = Api.TransportElements.SelectInAndOut | Api.TransportElements.StepFrame | Api.TransportElements.JumpCut | Api.TransportElements.Keyboard;
				}
				if (segFXView != null)
				{
					AddNestedView(segFXView);
					_userControl.ucControls.Child = segFXView.UIElement;
				}
			}
		}

		public override void Shutdown()
		{
			base.Shutdown();

			if(_userControl != null)
			{
				// Detaching frees the nested element, since a WPF element can have only one
				// parent.
				_userControl.ucControls.Child = null;
			}
		}
	}
}
