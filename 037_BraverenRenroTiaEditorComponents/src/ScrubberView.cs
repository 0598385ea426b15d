/*
 * Hosts a ScrubberViewControl as a framework view. It passes the model to the control, keeps the
 * control's DataContext in step with Model, and forwards ScrubberType to the control's dependency
 * property.
 */
using Braveren.AppFramework.WPF;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class ScrubberView : View, Braveren.AppFramework.IPublicInterface
	{
		private ScrubberViewControl _userControl = null;

		#region Public Methods
		public string Description => "Scrubber View";
		
		public override string ViewName => "Scrubber";

		public override Braveren.AppFramework.WPF.IModel Model
		{
			set
			{
				base.Model = value;
				_userControl.DataContext = Model;
			}
		}

		/// <summary>
		/// The ScrubberView to Display
		/// </summary>
		public Braveren.AppFramework.WPF.ScrubberView ScrubberType
		{
			// The value is stored on the control, not here, so reads and writes fail once Shutdown
			// has cleared the control.
			get { return _userControl.ScrubberType; }
			set { _userControl.ScrubberType = value; }
		}


		public override FrameworkElement UIElement
		{
			get
			{
				return _userControl;
			}
		}

		public override void CreateChildViews()
		{
		}
		#endregion

		#region Constructors & Destructors
		public ScrubberView(IModel model)
		{
			_userControl = new ScrubberViewControl(model);
		}

		public override void Shutdown()
		{
			if (_userControl != null)
			{
				// Bindings are cleared before DataContext is nulled, the reverse of the navigator
				// views' order.
				BindingOperations.ClearAllBindings(_userControl);
				
				_userControl.DataContext = null;

			    _userControl = null;
            }

			base.Shutdown();
		}
		#endregion
	}
}
