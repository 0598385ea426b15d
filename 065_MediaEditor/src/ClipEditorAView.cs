/*
 * View for the clip editor sub-editor. Its constructor creates the ClipEditorAControl and links it
 * back to the view. The Model setter keeps a typed ClipEditorAVModel reference and its
 * PropertyChanged subscription in step. Initialize fills the control's placeholder borders with
 * child views obtained from ModelViewManager: the base clip editor inlay, a timeline, a horizontal
 * effect library and a compact library. Shutdown detaches those elements, clears bindings and
 * model lists, unsubscribes, and then runs the base shutdown.
 */
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace MediaEditor
{
	public class ClipEditorAView : MediaEditorSubEditorView
	{
		public ILowerLibraryView V_LowerLibrary = null;

		public override void Shutdown()
		{
			MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubView_ClipEditorA");

			if (null != _UserControl)
			{
				MemDebug.ShouldCollect(_UserControl, typeof(MediaEditorModel).Name, "SubViewControl_ClipEditorA");
			}

			if (null != _UserControl)
			{
				_UserControl._View = null;
				_UserControl.DataContext = null;
				_UserControl.MainCanvas.Shutdown();
				BindingOperations.ClearAllBindings(_UserControl);
				// Setting the border children to null detaches the child views' elements; a WPF
				// element can have only one logical parent at a time.
				_UserControl.ucTimeline.Child = null;
				_UserControl.ucEffectLib.Child = null;
				(_UserControl.MainCanvas.Resources["InlayGrid"] as Border).Child = null;
				(_UserControl.Resources["ucCompactLib"] as Border).Child = null;
				_UserControl = null;
			}
			V_LowerLibrary = null;
			// These lists were handed to the model by the control's OnLoaded from its resources;
			// clearing them drops the model's references to them.
			_FCModel.KeyframeColorsPool = null;
			_FCModel.FxCategoriesList = null;
			_FCModel.FxCategoriesAddon = null;
			_FCModel.FxCategoriesMyEffectCompositions = null;
			_FCModel.PropertyChanged -= new PropertyChangedEventHandler(ModelPropertyChanged);

			base.Shutdown();
		}


		#region IView Members

		public override string ViewName { get { return "ClipEditor"; } }

		public override IModel Model
		{
			set 
			{
				// The old handler is removed before base.Model changes, while _FCModel still
				// points to the previous model; a new delegate for the same method and target
				// removes the earlier one.
				if (null != Model)
				{
					_FCModel.PropertyChanged -= new PropertyChangedEventHandler(ModelPropertyChanged);
				}
				base.Model = value;
				if (null != Model)
				{
					_FCModel = Model as ClipEditorAVModel;
					_FCModel.PropertyChanged += new PropertyChangedEventHandler(ModelPropertyChanged);
				}
				else
					_FCModel = null;
			}
		}

		protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.ModelPropertyChanged(sender, e);
		}

		public override FrameworkElement UIElement { get { return _UserControl; } }


		public override void CreateChildViews()
		{
			// Every nested model except transport, effects-collection and library models gets a
			// view through ModelViewManager using this view's hint; null results are skipped.
			foreach (IModel imodel in Model.NestedModels)
			{
				// no views for transport, effect- or library models
				if (imodel is ITransportModel ||
					imodel is IEffectsCollectionModel ||
					imodel is IMediaLibraryModel ||
					imodel is IRichLibraryModel)
					continue;

				IView subView = ModelViewManager.GetView(imodel, MvViewHint);
				if (null != subView)
					AddNestedView(subView);
			}
		}

		public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);
			// The model becomes the DataContext so the control's XAML bindings resolve against it.
			_UserControl.DataContext = Model;

			_V_BaseCE = ModelViewManager.GetView((Model as ClipEditorAVModel).M_BaseCE, MvViewHint);
			UIElement UI_Base = _V_BaseCE.UIElement;

			// "little hack"
			Border EnhancePicons = _UserControl.MainCanvas.Resources["InlayGrid"] as Border;
			// The base clip editor's UI is placed into the InlayGrid border kept in MainCanvas
			// resources.
			EnhancePicons.Child = UI_Base;

			_M_Transport = (Model as ClipEditorAVModel).M_Transport;

			// The same model is requested again with a "timeline" config so a different view can
			// be picked for it; ClipEditorAViewFactory also ranks any non-empty string config as
			// Requested.
			IView v_timeline = ModelViewManager.GetView(Model, new MvViewHint(MvExpertLevel.Expert, "timeline"));
			AddNestedView(v_timeline);
			UIElement timeline = v_timeline.UIElement;
			_UserControl.ucTimeline.Child = timeline;
			MVCInfo minfo = default(MVCInfo);
			// The timeline is initialized with a default MVCInfo, and the same value is reused for
			// the compact library below.
			v_timeline.Initialize(minfo);

			if (null != _FCModel.M_EffectLib)
			{
				IView v_horFxLib = ModelViewManager.GetView(_FCModel.M_EffectLib, new MvViewHint(MvExpertLevel.Beginner, "horizontal"));
				if (null != v_horFxLib)
				{
					// Centering and drag-and-drop are switched off only for navigator views; if
					// the view is not an ILowerLibraryView, V_LowerLibrary stays null and the
					// control's grip drag does nothing.
					if (v_horFxLib as IHorizontalNavigatorView != null)
					{
						(v_horFxLib as IHorizontalNavigatorView).IsCenteringSelectedItem = false;
						(v_horFxLib as IHorizontalNavigatorView).SupportDragAndDrop = false;
					}
					_UserControl.ucEffectLib.Child = v_horFxLib.UIElement;
					V_LowerLibrary = v_horFxLib as ILowerLibraryView;
				}
			}

			if (null != _FCModel.M_CompactLibrary)
			{
				IView v_versatileFxLib = ModelViewManager.GetView(_FCModel.M_CompactLibrary, new MvViewHint(MvExpertLevel.Beginner, "compact"));
				(v_versatileFxLib as IRichLibraryView).VisibleParts = BrowserLayoutParts.CategoriesTree | BrowserLayoutParts.ItemHeader | BrowserLayoutParts.ItemViewGrid;
				FrameworkElement fe = v_versatileFxLib.UIElement;
				(_UserControl.Resources["ucCompactLib"] as Border).Child = fe;
				v_versatileFxLib.Initialize(minfo);
			}
		}

		#endregion
		#region public

		public ClipEditorAView()
		{
			// The control is created before any model is set and gets the back-reference its event
			// handlers check for.
			_UserControl = new ClipEditorAControl();
			_UserControl._View = this;
		}

		#endregion public

		#region internal Control access
		public ClipEditorAVModel _FCModel=null;
		ClipEditorAControl _UserControl = null;
		#endregion internal Control access

		#region members
		IView _V_BaseCE = null;
		IModel _M_Transport = null;
		#endregion members
	}
}
