/*
 * Drives the DVD menu inlay preview: it decides whether items dragged from the asset database may
 * be dropped, passes accepted drops to the model, picks a context menu on right-click, and shows a
 * tooltip matching the titler's mouse feedback. The DVDPlayerModel is re-read from DataContext
 * whenever that changes, while MyModel comes from the base control. A right-click only starts
 * layer selection; the menu is chosen later in OnDoneSelecting, once the model raises
 * DoneSelectingLayers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.TaltaNia;
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;
using System.Drawing;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework.WPF;
using Point = System.Windows.Point;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	public partial class DVDPlayerViewControl : IMGPlayerViewControl
	{
		/// <summary>
		/// Asset type ids are looked up once here and matched against dragged objects through
		/// DbObjectsContains.
		/// </summary>
		private uint _titleMotionAssetType;
		private uint _titleLookAssetType;
		private uint _pictureAssetType;
		private uint _videoAssetType;

		private DVDPlayerModel _myDVDModel;
		private InlayToolTip _tt;
		/// <summary>
		/// Nullable so that resetting it to null makes the next mouse move count as a change and
		/// re-evaluate the tooltip.
		/// </summary>
		private MouseFeedbackTypes? _lastFeedback;

		public DVDPlayerViewControl(IModel model)
		{
			DataContext = model;
			InitializeComponent();

			_titleMotionAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion);
			_titleLookAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook);
			_pictureAssetType = AssetDbHelper.GetTypeId("Picture");
			_videoAssetType = AssetDbHelper.GetTypeId("Video");

			DataContextChanged += DVDPlayerViewControl_DataContextChanged;

			// The inlay tooltip uses the control's standard initial show delay.
			_tt = new InlayToolTip(InlayFrame, ToolTipService.GetInitialShowDelay(this));
			// Needed here because DataContext was set before the DataContextChanged handler was
			// attached, so that first value raises no event.
			InitUI();
		}

		private void DVDPlayerViewControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			InitUI();
		}

		private void InitUI()
		{
			// The as-cast gives null for any other model type, and the drop handlers then reject
			// or ignore every drop.
			_myDVDModel = DataContext as DVDPlayerModel;
		}

		protected override void OnCanDrop(object sender, DropEventArgs e)
		{
			bool canDrop = false;

			// Only asset database object lists are considered; any other payload ends with the
			// None effect.
			if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
			{
				canDrop = OnDbObjectsCanDrop(sender, e);
				if (canDrop)
				{
					e.DragEventArgs.Effects = DragDropEffects.All;
				}
			}
			if (!canDrop)
			{
				// ok to be called for any type of node
				e.DragEventArgs.Effects = DragDropEffects.None;
			}
		}

		private bool OnDbObjectsCanDrop(object sender, DropEventArgs e)
		{
			if (_myDVDModel == null)
			{
				return false;
			}

			var objects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as List<IDbObject>;

			// An empty list is rejected.
			if (objects.Count > 0)
			{
				// The pointer is read relative to InlayPreview so the model hit-tests in preview
				// coordinates.
				Point point = MouseUtil.GetPosition(InlayPreview);

				// check for button drop
				if (_myDVDModel.CanAddButtonToInlayCommand(objects, point))
				{
					// we drop buttons in white space of empty or completed menus or menus with at least one button on them
					return true;
				}

				// Checks run in order: looks, then motion, then media. Example: a picture dropped
				// on blank background gets type Unknown and is accepted, unless the model reports
				// a button there whose media drops are ignored.
				int id = _myDVDModel.GetObjectIdAtPosition(point);
				if (_myDVDModel.DbObjectsContains(_titleLookAssetType, objects) && _myDVDModel.DoesLayerAcceptLooks(id))
				{
					return true;
				}

				TitlerObjectTypes type = _myDVDModel.GetObjectTypeFromId(id);
				if (_myDVDModel.DbObjectsContains(_titleMotionAssetType, objects) && _myDVDModel.DoesTypeAcceptMotion(type))
				{
					return true;
				}

				if (_myDVDModel.DbObjectsContains(_pictureAssetType, objects) || _myDVDModel.DbObjectsContains(_videoAssetType, objects))
				{
					if (_myDVDModel.IgnoreMediaDropOnButton(id))
					{
						return false;
					}

					if (_myDVDModel.DoesLayerAcceptLooks(id))
					{
						return true;
					}

					if (type == TitlerObjectTypes.Unknown)
					{
						// ok to drop media on blank/unused background layer
						return true;
					}
				}
			}

			return false;
		}

		protected override void OnDropped(object sender, DropEventArgs e)
		{
			if (_myDVDModel == null)
			{
				return;
			}
			if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DbObjectList))
			{
				var objects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as List<IDbObject>;
				Point point = MouseUtil.GetPosition(InlayPreview);

				// Same first test as OnDbObjectsCanDrop, so adding a button takes priority over
				// dropping onto a layer.
				if (_myDVDModel.CanAddButtonToInlayCommand(objects, point))
				{
					_myDVDModel.AddButtonToInlayCommand(objects, point);
					return;
				}

				int id = _myDVDModel.GetObjectIdAtPosition(point);
				// The inlay gets keyboard focus only when the model reports that the objects were
				// added.
				if (_myDVDModel.AddDbObjectsToInlayCommand(id, objects, point))
				{
					_myDVDModel.InlayHasKeyboardFocus = true;
				}
			}
		}

		protected override void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (MyModel == null)
			{
				return;
			}

			// Need to determine selected layers relevant to the mouse pointer BEFORE displaying a context menu.
			// Several menu entries have options that depend on the objects selection state.
			MyModel.DoneSelectingLayers += OnDoneSelecting;
			// The model then raises DoneSelectingLayers, which runs OnDoneSelecting to choose the
			// menu.
			MyModel.SelectLayersAtCurrentMousePoint();
		}

		private void OnDoneSelecting()
		{
			if (MyModel == null || MyModel.Adapter == null)
			{
				return;
			}

			// Unsubscribing here means each right-click gets one menu choice.
			MyModel.DoneSelectingLayers -= OnDoneSelecting;

			string menuName;
			// The selection count sets the menu: none gives the background menu, one is chosen by
			// layer type, and more give the multi-select menu.
			if (MyModel.SelectedLayers.Count == 0)
			{
				menuName = "BackgroundContextMenu";
			}
			else if (MyModel.SelectedLayers.Count == 1)
			{
				var id = MyModel.SelectedLayers[0];
				var type = MyModel.Adapter.Titler.GetObjectType(id);

				switch (type)
				{
					case TitlerObjectTypes.Text:
						// Only a text layer that is being edited in text mode gets the edit menu;
						// every other single layer gets the generic one.
						if (MyModel.Mode is ITextMode && MyModel.Mode.ID == id)
						{
							menuName = "TextLayerEditOnContextMenu";
							break;
						}
						menuName = "GenericContextMenu";
						break;

					case TitlerObjectTypes.Shape:
						menuName = "GenericContextMenu";
						break;

					case TitlerObjectTypes.Unknown:
					default:
						menuName = "GenericContextMenu";
						break;
				}
			}
			else
			{
				menuName = "MultiSelectContextMenu";
			}
			var fe = FindResource(menuName) as ContextMenu;
			// set the context menu to the parent since the visual sent to us may be sub items (DVD Preview)
			InlayPreview.ContextMenu = fe;
			InlayPreview.ContextMenu.DataContext = MyModel;
		}

		private void OnClickAddTextMenu(object sender, RoutedEventArgs e)
		{
			if (MyModel == null)
			{
				return;
			}

			System.Windows.Point mousePt = System.Windows.Input.Mouse.GetPosition(InlayPreview);
			// The mouse point is normalized from screen coordinates before it goes to the add-text
			// command.
			MyModel.AddTextLayerCommand.Execute(MyModel.NormalizeXY(mousePt, NormalizeTypes.screen));
		}

		protected override void OnMouseEnter(object sender, MouseEventArgs e)
		{
			_lastFeedback = null;
			base.OnMouseEnter(sender, e);
		}

		protected override void OnMouseLeave(object sender, MouseEventArgs e)
		{
			_lastFeedback = null;
			base.OnMouseLeave(sender, e);
		}

		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(sender, e);

			var elem = sender as FrameworkElement;

			if (MyModel != null && MyModel.Adapter != null)
			{
				Point mousePt = e.GetPosition(elem);
				var normalizedMousePt = MyModel.NormalizeXY(mousePt, NormalizeTypes.screen);
				MouseFeedbackTypes feedback = MyModel.Adapter.Titler.GetMouseFeedbackType(normalizedMousePt.X, normalizedMousePt.Y, 0.0, 0.0);

				// The tooltip changes only when the feedback type differs from the last move, so
				// it is not re-shown on every move.
				if (feedback != _lastFeedback)
				{
					switch (feedback)
					{
						case MouseFeedbackTypes.None:
							// For None the tooltip toggles: an open one is hidden, otherwise the
							// None hint is shown.
							if (_tt.HasToolTipShown)
							{
								_tt.HideToolTip();
							}
							else
							{
								_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.NoneToolTip"));
							}
							break;

						case MouseFeedbackTypes.Handle_Rotate:
							_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.Rotate"));
							break;

						case MouseFeedbackTypes.Handle_Move:
							_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.Move"));
							break;

						case MouseFeedbackTypes.Handle_ScaleLT:
						case MouseFeedbackTypes.Handle_ScaleCT:
						case MouseFeedbackTypes.Handle_ScaleRT:
						case MouseFeedbackTypes.Handle_ScaleLC:
						case MouseFeedbackTypes.Handle_ScaleRC:
						case MouseFeedbackTypes.Handle_ScaleLB:
						case MouseFeedbackTypes.Handle_ScaleCB:
						case MouseFeedbackTypes.Handle_ScaleRB:
							_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.Resize"));
							break;

						default:
							_tt.HideToolTip();
							break;
					}
					_lastFeedback = feedback;
				}
				// The model gets the raw, unnormalized point on every move, whether or not the
				// feedback changed.
				MyModel.MouseMoveCommand(mousePt);
			}
		}
	}
}
