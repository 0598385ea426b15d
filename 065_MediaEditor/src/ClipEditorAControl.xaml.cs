/*
 * Code-behind for the clip editor user control. On load it passes resource lists (keyframe colors,
 * effect categories) to the view's model and rebuilds its categories. Escape closes the top nested
 * item, and a double-click on the preview flips the model's video mode. Dragging the
 * effect-library grip adds or removes visible rows of the lower library; the drag uses mouse
 * capture plus a flag that release or lost capture clears. A factory in the same file creates
 * ClipEditorAView instances and ranks them against a model.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework.WPF;


namespace MediaEditor
{
	public partial class ClipEditorAControl : ClipEditorAControlBase
	{
		public ClipEditorAControl()
		{
			InitializeComponent();
			// Losing capture must also end a grip drag, otherwise drag_isdragging would stay true
			// and later mouse moves would keep changing the row count.
			LostMouseCapture += new MouseEventHandler(ClipEditorAControl_LostMouseCapture);
		}

		void OnLoaded(object sender, RoutedEventArgs args)
		{
			// _View is set by the owning view after construction and nulled again by its Shutdown,
			// so a load outside that window skips the setup.
			if (null != _View && null != _View._FCModel)
			{
				_View._FCModel.KeyframeColorsPool = Resources["KeyframedParametersColorsPool"] as ArrayList;
				// MergedDictionaries[1] depends on the order of merged dictionaries declared in
				// XAML; a missing key gives null through the as cast.
				_View._FCModel.FxCategoriesList = Resources.MergedDictionaries[1]["MediaEditor_Audio_FxCategoriesList"] as ArrayList;
				_View._FCModel.FxCategoriesAddon = Resources.MergedDictionaries[1]["MediaEditor_FxCategories_Addon"] as ArrayList;
				_View._FCModel.FxCategoriesMyEffectCompositions = Resources.MergedDictionaries[1]["MediaEditor_FxCategories_MyEffectComposition"] as ArrayList;
				_View._FCModel.RebuildFxCategories();
			}
		}

		private void MainCanvasLoaded(object sender, RoutedEventArgs args)
		{
			HeadsUp.InitPosition(30.0);
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
		}
		
		/// <summary>
		/// retrieve  pointer to UI Visual in namescope of user control
		/// </summary>
		public Border EnhancePicons { get { return MainCanvas.Resources["EnhancePicons"] as Border; } }

		private void clipEditorAControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// Escape is marked handled only when a nested item was actually closed, so
				// otherwise it keeps routing to other handlers.
				if (MainCanvas.CloseTopNestedItem())
					e.Handled = true;
			}
		}

		private void preview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// quick and dirty, I know: we want the preview to toggle between video and wave on preview double-click.
			// Problem: by default, the preview IS in wave mode...
			if ((null != _View) && (null != _View._FCModel))
			{
				// A triple click raises this with ClickCount 2 and then 3, so it toggles twice and
				// ends in the starting mode.
				if (e.ClickCount > 1)
					_View._FCModel.bVideoMode = !_View._FCModel.bVideoMode;
			}
		}

		// ################ Library drag-related stuff #################

		private void EffectLib_MouseLeave(object sender, MouseEventArgs e)
		{
			if (null != _View && null != _View._FCModel)
				_View._FCModel.OnEffectLibMouseLeave();
		}

		private Point drag_startpos;
		private int drag_startrows;
		private bool drag_isdragging;
		/// <summary>
		/// Pixels the pointer must be above or below the grip's origin before a MouseMove changes
		/// the row count.
		/// </summary>
		private int drag_pixelsstep = 50;

		private void EffectLibGrip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (null != _View && null != _View.V_LowerLibrary)
			{
				drag_startrows = _View.V_LowerLibrary.VisibleRows;
				drag_startpos = e.GetPosition(ucEffectLib);
				// Dragging starts only if capture succeeds; capture keeps MouseMove arriving at
				// the grip after the pointer leaves it.
				drag_isdragging = (sender as UIElement).CaptureMouse();
			}
		}

		private void ClipEditorAControl_LostMouseCapture(object sender, MouseEventArgs e)
		{
			drag_isdragging = false;
		}

		private void EffectLibGrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			(sender as UIElement).ReleaseMouseCapture();
			drag_isdragging = false;
		}

		private void EffectLibGrip_MouseMove(object sender, MouseEventArgs e)
		{
			if (drag_isdragging)
			{
				// The position is relative to the grip, and each MouseMove beyond the step changes
				// the count by one again, so p.Y = 60 on three moves adds three rows; the count
				// never drops below 1.
				Point p = e.GetPosition(sender as UIElement);

				// (positiv y-achse zeigt nach unten)
				if (p.Y > drag_pixelsstep)
				{
					if ((null != _View) && (null != _View.V_LowerLibrary))
						_View.V_LowerLibrary.VisibleRows++;
				}
				else if (p.Y < -drag_pixelsstep)
				{
					// negative change, e.g. dragging GripG up
					if ((null != _View) && (null != _View.V_LowerLibrary) &&
						(_View.V_LowerLibrary.VisibleRows > 1))
						_View.V_LowerLibrary.VisibleRows--;
				}
			}
		}
		// ################ Library drag-related stuff #################
	}

	public class ClipEditorAViewFactory : IViewFactory
	{
		public IView Create(IModel model, MvViewHint hint)
		{
			// Model and hint are ignored; each call returns a new view, which builds its own
			// control in its constructor.
			return new ClipEditorAView();
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			// Models that are not ClipEditorAVModel rank Unused; otherwise the rank is Requested
			// when video mode is on or the hint's config is a non-empty string (such as
			// "timeline"), and Default in all other cases.
			if (false == typeof(ClipEditorAVModel).IsAssignableFrom(model.GetType()))
				return MvRanking.Unused;

			// These days, we want video mode when in ClipEditor/Extended mode...
			if ((model as ClipEditorAVModel).bVideoMode == true || (hint.config is string && (hint.config as string != "")))
				return MvRanking.Requested;
			else
				return MvRanking.Default;
		}
	}
}
