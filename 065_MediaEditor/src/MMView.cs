/*
 * Video360View shows a Video360Model in a Video360Control, and Video360ViewFactory supplies that
 * view for any model assignable to Video360Model. Initialize binds the control to the model,
 * places the model's inlay transport view in ButtonsHolder and the M_BaseCE view in InlayGrid, and
 * subscribes to M_BaseCE property changes. When the model's FullScreen becomes true the view opens
 * a Video360FullScreenWindow, and closing that window sets FullScreen back to false. Shutdown
 * undoes the subscription, children, data context and bindings set up in Initialize.
 */
using System;
using _PS = Braveren.TaltaNia;
using _CE = Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using _MEC = Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using _NGAP = Braveren.RenroTia.Api;

using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using System.ComponentModel;
using System.Windows.Controls;
using Braveren.TaltaNia.AssetDb;

namespace MediaEditor
{
	#region View
	public class Video360View : MediaEditorSubEditorView
	{
		/// <summary>
		/// Created once in the constructor, so Initialize and Shutdown can use it without a null
		/// check.
		/// </summary>
		private Video360Control _UserControl;
		private Video360FullScreenWindow _Video360FullScreenWindow;
		/// <summary>
		/// Kept so that Shutdown can detach the same handler that Initialize attached.
		/// </summary>
		private IModel _M_BaseCE;
		private IModel _M_Transport;

		public override void Initialize(MVCInfo info)
		{
			// The base is initialized first because Model is read right after it; without a model
			// nothing is built.
			base.Initialize(info);
			if (Model == null)
				return;
			_UserControl.DataContext = Model;

			// show Inlay Transport Controls
			IView TransportView = ModelViewManager.GetView(
			  ((Model as Video360Model).TransportModel as IModel),
			  new MvViewHint(MvExpertLevel.Inlay, "TransportControls"));

			// GetView may find no matching view; in that case the control simply has no transport
			// buttons.
			if (TransportView != null)
			{
				// The visible buttons are limited only when the view implements ITransportView;
				// any other view keeps its own defaults.
				if (TransportView is _NGAP.ITransportView)
					(TransportView as _NGAP.ITransportView).Elements =
					_NGAP.TransportElements.StepBackward |
					_NGAP.TransportElements.Play |
					_NGAP.TransportElements.Stop |
					_NGAP.TransportElements.StepForward |
					_NGAP.TransportElements.StopAtEnds |
					_NGAP.TransportElements.ShowTimeDisplay;

				AddNestedView(TransportView);

				FrameworkElement uiElem = TransportView.UIElement;

				if (uiElem != null)
				{
					this._UserControl.ButtonsHolder.Child = uiElem;
				}

			}

			// Show Inlay canvas for trim flags
			_M_BaseCE = (Model as Video360Model).M_BaseCE;

			(((IModel)_M_BaseCE) as INotifyPropertyChanged).PropertyChanged += OnBasePlayerPropertyChanged;
			// This lookup uses this view's own MvViewHint, while the transport lookup above uses
			// an explicit Inlay hint.
			IView v = ModelViewManager.GetView(_M_BaseCE, this.MvViewHint);
			if (v != null)
				_UserControl.InlayGrid.Children.Add(v.UIElement);
		}

		public override string ViewName { get { return "MediaVideo360Editor"; } }
		public override FrameworkElement UIElement { get { return _UserControl; } }
		public override void Shutdown()
		{
			MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubView_Video360");
			if (_UserControl != null)
				MemDebug.ShouldCollect(_UserControl, typeof(MediaEditorModel).Name, "SubViewControl_Video360");

			if (_UserControl != null)
			{
				_UserControl.InlayGrid.Children.Clear();
				_UserControl.DataContext = null;
				// If Initialize returned early, _M_BaseCE is null, the cast yields null and the
				// unsubscribe is skipped.
				INotifyPropertyChanged baseNotifier = _M_BaseCE as INotifyPropertyChanged;
				if (baseNotifier != null)
					baseNotifier.PropertyChanged -= OnBasePlayerPropertyChanged;
				_UserControl.EditorCanvas.Shutdown();

				System.Windows.Data.BindingOperations.ClearAllBindings(_UserControl);
			}

			base.Shutdown();
		}

		/// <summary>
		/// Only a change of FullScreen to true is acted on; false is ignored, because the window
		/// closes itself and then reports back in OnFullScreenWindowClosed.
		/// </summary>
		public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.ModelPropertyChanged(sender, e);
			Video360Model Vid360Model = Model as Video360Model;
			if (Vid360Model == null) return;
			// Handle listening to "FullScreen"
			if (e.PropertyName == "FullScreen")
			{
				if (Vid360Model.FullScreen)
				{
					// 1- if full screen --> launch full screen window
					OpenFullScreenWindow();
				}
			}

		}

		public Video360View()
		{
			using (new GBMess(Braveren.AppFramework.DebugUser.Perf.Misc.OpenEditor, "Video360View()"))
			{
				ResDebug.wPrintf(_CE.RD.User, _CE.RD.ImgModelMessage, "Video360View::Video360View\n");
				_UserControl = new Video360Control();
			}
		}
		~Video360View()
		{
			ResDebug.wPrintf(_CE.RD.User, _CE.RD.ImgModelMessage, "Video360View::~Video360View\n");
		}

		/// <summary>
		/// Each call creates a new window, and Closed is hooked before Show so that the model is
		/// always told when the window goes away.
		/// </summary>
		private void OpenFullScreenWindow()
		{
			Video360Model model = Model as Video360Model;

			if (model == null || model.TransportModel == null) return;

			_Video360FullScreenWindow = new Video360FullScreenWindow();
			_Video360FullScreenWindow.Closed += OnFullScreenWindowClosed;

			// show Inlay Transport Controls
			IView TransportView = ModelViewManager.GetView(
			  (model.TransportModel as IModel),
			  new MvViewHint(MvExpertLevel.Inlay, "Inlay"));

			// This transport view is initialized with a default MVCInfo and is not attached to the
			// window itself.
			TransportView.Initialize(default(MVCInfo));

			// Give the child some context so it can interact with us.
			_Video360FullScreenWindow.DataContext = model;

			// Show the window.
			_Video360FullScreenWindow.Show();
		}

		/// <summary>
		/// Setting FullScreen to false keeps the model in step with the closed window; the
		/// resulting change is ignored by OnModelPropertyChanged, so no window reopens.
		/// </summary>
		void OnFullScreenWindowClosed(object sender, EventArgs e)
		{
			if (Model is Video360Model)
				(Model as Video360Model).FullScreen = false;

			_Video360FullScreenWindow.Closed -= this.OnFullScreenWindowClosed;
			_Video360FullScreenWindow = null;
		}


		#region Model Event handlers

		private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "IsFullScreen":
					break;
			}
		}

		#endregion Model Event handlers

	}


	#endregion View

	#region ViewFactory
	public class Video360ViewFactory : IViewFactory
	{
		// Create view to match the model
		public IView Create(IModel model, MvViewHint hint)
		{
			// Always returns a new view; the match against the model is decided only in
			// GetRanking.
			return new Video360View();
		}

		// Provide a ranking so that framework can find the best viewfactory from
		// groups of extended View Factories that meet MvViewHint criteria

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			// Any subclass of Video360Model matches too; every other model type gets NoMatch, so
			// this factory is never picked for it.
			if (typeof(Video360Model).IsAssignableFrom(model.GetType()) == false)
				return MvRanking.NoMatch;
			return MvRanking.Nominal;
		}
	}
	#endregion ViewFactory
}
