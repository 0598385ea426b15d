/*
 * Hosts a title editor's preview in WPF and turns mouse and drag-drop input over it into calls on
 * the player model. Dragged asset-database objects are checked against the layer under the
 * pointer, then handed to the model on drop. A right click asks the model to select layers, and a
 * context menu is picked once it reports back. Mouse moves query the titler for feedback, which
 * drives the tooltip. TitlePlayerView builds the control, and its Initialize must run before these
 * handlers, because it sets InlayPreview, which they all read; Shutdown clears that again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
	/// <summary>
	/// Interaction logic for TitlePlayerViewControl.xaml
	/// </summary>
	public partial class TitlePlayerViewControl : IMGPlayerViewControl
	{
		#region Constructor and Intializer
		/// <summary>
		/// DataContext is set before InitializeComponent so XAML bindings resolve against the model
		/// as they are created; the four asset type ids are looked up once here and reused by every
		/// drop check.
		/// </summary>
		public TitlePlayerViewControl(IModel model)
		{
			DataContext = model;
			InitializeComponent();
			_titleMotionAssetType = ElromexTools.AssetDbHelper.GetTypeId(Api.TitleEditorAssetTypes.TitleMotion);
			_titleLookAssetType = ElromexTools.AssetDbHelper.GetTypeId(Api.TitleEditorAssetTypes.TitleLook);
			_pictureAssetType = ElromexTools.AssetDbHelper.GetTypeId("Picture");
			_videoAssetType = ElromexTools.AssetDbHelper.GetTypeId("Video");

			// The inlay tooltip uses the same initial show delay that WPF's ToolTipService applies
			// to this control.
			_tt = new InlayToolTip(InlayFrame, ToolTipService.GetInitialShowDelay(this));
		}
		#endregion

		#region DragDrop
		/// <summary>
		/// Only the DbObjectList format is considered; any other drag payload gets
		/// DragDropEffects.None.
		/// </summary>
		protected override void OnCanDrop(object sender, DropEventArgs e)
		{
			bool allowsDrop = false;

			if (e.DragEventArgs.Data.GetDataPresent(Api.DragDropFormats.DbObjectList))
			{
				allowsDrop = OnDbObjectsCanDrop(sender, e);
			}

			e.DragEventArgs.Effects = allowsDrop ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// Checks run in a fixed order: a TitleLook needs a layer that accepts looks; otherwise a
		/// TitleMotion needs a layer type that accepts motion; otherwise a Picture or Video needs
		/// either a looks layer that supports media or the Background layer. For example, a video
		/// dropped on Background fails the first two checks and passes the last one.
		/// </summary>
		private bool OnDbObjectsCanDrop(object sender, DropEventArgs e)
		{
			if(MyModel == null) return false;

			// The point is taken relative to InlayPreview, and PreDealPoint may adjust it in place
			// or reject it, which blocks the drop.
			Point position = MouseUtil.GetPosition(InlayPreview);

			if (! MyModel.PreDealPoint(ref position)) return false;

			// The hit-tested layer id is used for the looks and media checks, and its type for the
			// motion and Background checks.
			int existingObjectId = MyModel.GetObjectIdAtPosition(position);

			List<Braveren.TaltaNia.AssetDb.IDbObject> list = DataObjectHelper.GetData(e.DragEventArgs.Data, Api.DragDropFormats.DbObjectList) as List<Braveren.TaltaNia.AssetDb.IDbObject>;
			if (list.Count > 0)
			{
				if (MyModel.DbObjectsContains(_titleLookAssetType, list) && MyModel.DoesLayerAcceptLooks(existingObjectId))
				{
					return true;
				}
				else
				{
					Braveren.TaltaNia.TitlerObjectTypes layerType = MyModel.GetObjectTypeFromId(existingObjectId);
					if (MyModel.DbObjectsContains(_titleMotionAssetType, list) && MyModel.DoesTypeAcceptMotion(layerType))
					{
						return true;
					}
					else if (MyModel.DbObjectsContains(_pictureAssetType, list) || MyModel.DbObjectsContains(_videoAssetType, list))
					{
						if (MyModel.DoesLayerAcceptLooks(existingObjectId) && MyModel.IsLooksWithMediaSupported(existingObjectId))
						{
							return true;
						}
						else if (layerType == Braveren.TaltaNia.TitlerObjectTypes.Background)
						{
							return true;
						}
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Repeats the hit test from OnDbObjectsCanDrop so the objects are added at the same layer
		/// and point; keyboard focus is handed to the inlay only when the model reports that the
		/// add succeeded.
		/// </summary>
		protected override void OnDropped(object sender, DropEventArgs e)
		{
			if (e.DragEventArgs.Data.GetDataPresent(Api.DragDropFormats.DbObjectList))
			{
				List<Braveren.TaltaNia.AssetDb.IDbObject> list = DataObjectHelper.GetData(e.DragEventArgs.Data, Api.DragDropFormats.DbObjectList) as List<Braveren.TaltaNia.AssetDb.IDbObject>;

				Point position = MouseUtil.GetPosition(InlayPreview);
				// This is to deal with the Picture Wipe Component to Add video at mouse over position.
				if (!MyModel.PreDealPoint(ref position)) return;
				int existingObjectId = MyModel.GetObjectIdAtPosition(position);

				if (MyModel.AddDbObjectsToInlayCommand(existingObjectId, list, position))
				{
					MyModel.InlayHasKeyboardFocus = true;
				}
			}
		}
		#endregion

		#region RMB

		/// <summary>
		/// Subscribes before starting selection so the model's completion callback reaches
		/// OnDoneSelecting, which unsubscribes itself; each right click therefore drives one menu
		/// update.
		/// </summary>
		protected override void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			MyModel.DoneSelectingLayers += OnDoneSelecting;
			MyModel.SelectLayersAtCurrentMousePoint();
		}

		private void OnDoneSelecting()
		{
			if (MyModel == null || MyModel.Adapter == null)
				return;

			MyModel.DoneSelectingLayers -= OnDoneSelecting;

			string contextMenuType;

			// No selection gives the background menu and two or more give the multi-select menu; a
			// single Text layer gets the edit menu only while the model is in text mode on that
			// same layer, and every other single layer gets the generic menu.
			if (MyModel.SelectedLayers.Count == 0)
			{
				contextMenuType = "BackgroundContextMenu";
			}
			else if (MyModel.SelectedLayers.Count == 1)
			{
				int selectedLayer = MyModel.SelectedLayers[0];
				Braveren.TaltaNia.TitlerObjectTypes objectType = this.MyModel.Adapter.Titler.GetObjectType(selectedLayer);

				switch (objectType)
				{
					case Braveren.TaltaNia.TitlerObjectTypes.Text:
						if (MyModel.Mode is Api.ITextMode && MyModel.Mode.ID == selectedLayer)
						{
							contextMenuType = "TextLayerEditOnContextMenu";
						}
						else
						{
							contextMenuType = "GenericContextMenu";
						}
						break;

					case Braveren.TaltaNia.TitlerObjectTypes.Shape:
						contextMenuType = "GenericContextMenu";
						break;

					case Braveren.TaltaNia.TitlerObjectTypes.Media:
						contextMenuType = "GenericContextMenu";
						break;


					case Braveren.TaltaNia.TitlerObjectTypes.Background:
					default:
						contextMenuType = "GenericContextMenu";
						break;
				}
			}
			else
			{
				contextMenuType = "MultiSelectContextMenu";
			}

			// FindResource throws if the key is absent. A ContextMenu does not inherit DataContext
			// from the element it opens on, so the model is assigned to it directly for its
			// bindings.
			InlayPreview.ContextMenu = FindResource(contextMenuType) as ContextMenu;
			InlayPreview.ContextMenu.DataContext = MyModel;
			ResDebug.wPrintf(RD.User, RD.Info, "context menu type = " + contextMenuType + "\n");
		}

		/// <summary>
		/// Adds a text layer at the clicked point after converting it to normalized screen
		/// coordinates; a point rejected by PreDealPoint adds nothing.
		/// </summary>
		private void OnClickAddTextMenu(object sender, RoutedEventArgs e)
		{
			Point point = Mouse.GetPosition(InlayPreview);
			if (!MyModel.PreDealPoint(ref point)) return;

			MyModel.AddTextLayerCommand.Execute(
				MyModel.NormalizeXY(point, NormalizeTypes.screen));
		}
		#endregion
		#region Tool tips
		/// <summary>
		/// Clearing the last feedback makes the first move after entering re-run the tooltip
		/// switch.
		/// </summary>
		protected override void OnMouseEnter(object sender, MouseEventArgs e)
		{
			_lastFeedback = null;
			base.OnMouseEnter(sender, e);
		}

		protected override void OnMouseLeave(object sender, MouseEventArgs e)
		{
			_lastFeedback = null;
			base.OnMouseLeave(sender, e);
			if (MyModel != null
				&& MyModel.Adapter != null)
			{
				MyModel.Adapter.Titler.Reset();
			}
		}

		/// <summary>
		/// The feedback query uses normalized coordinates, but MouseMoveCommand receives the
		/// adjusted, unnormalized point. A point rejected by PreDealPoint skips both the tooltip
		/// update and the model call.
		/// </summary>
		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(sender, e);
			FrameworkElement element = sender as FrameworkElement;
			if (MyModel != null
				&& MyModel.Adapter != null)
			{
				Point point = e.GetPosition((IInputElement)element);
				if (!MyModel.PreDealPoint(ref point)) return;
				Point normalizedPoint = MyModel.NormalizeXY(point, NormalizeTypes.screen);

				Braveren.TaltaNia.MouseFeedbackTypes feedbackType
					= MyModel.Adapter.Titler.GetMouseFeedbackType(normalizedPoint.X, normalizedPoint.Y, 0.0f, 0.0f);

				// The tooltip changes only when the feedback type changes, so moving within one
				// handle does not show it again on every event.
				if (_lastFeedback != feedbackType)
				{
					switch (feedbackType)
					{
						case Braveren.TaltaNia.MouseFeedbackTypes.None:
							// Because IsPanScreenSupported returns false, None only hides a
							// tooltip that is already showing.
							if (_tt.HasToolTipShown)
								_tt.HideToolTip();
							else if (IsPanScreenSupported())
								_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.NoneToolTip"));
							break;

						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_Rotate:
							_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.Rotate"));
							break;

						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_Move:
						// The move handle and the object body share the Move text, and all eight
						// scale and shear handles share Resize.
						case Braveren.TaltaNia.MouseFeedbackTypes.Object:
							_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.Move"));
							break;

						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleRB:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleLB:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_Shear:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleLT:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleCT:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleRC:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleRT:
						case Braveren.TaltaNia.MouseFeedbackTypes.Handle_ScaleLC:
							_tt.ShowToolTip(StringTranslator.GetString("Titler.Player.Resize"));
							break;

						default:
							_tt.HideToolTip();
							break;
					}
				}

				_lastFeedback = feedbackType;

				MyModel.MouseMoveCommand(point);
			}
		}

		private bool IsPanScreenSupported()
		{
			return false;
		}

		private uint _titleMotionAssetType;
		private uint _titleLookAssetType;
		private uint _pictureAssetType;
		private uint _videoAssetType;

		private InlayToolTip _tt;
		/// <summary>
		/// Null means no feedback has been seen yet, so it differs from every enum value.
		/// </summary>
		private Braveren.TaltaNia.MouseFeedbackTypes? _lastFeedback;
		private MenuItem _selectLayerMenu = new MenuItem();
		#endregion
	}

	/// <summary>
	/// Declares no members of its own; all behaviour comes from IMGPlayerModel.
	/// </summary>
	public class TitlePlayerModel : IMGPlayerModel, Api.ITitlePlayerModel
    {
        public TitlePlayerModel()
		{
		}
	}

	public class TitlePlayerView : IMGPlayerView, Api.ITitlePlayerView
	{
		#region IView
		public string Description
		{
			get { return "Title Player Editor View"; }
		}

		public override string ViewName
		{
			get { return "TitlePlayer"; }
		}

		/// <summary>
		/// _UserControl is null after Shutdown, so a model assigned then is stored only on the
		/// base.
		/// </summary>
		public override IModel Model
		{
			set
			{
				base.Model = value;
				if (_UserControl != null)
					_UserControl.DataContext = Model;
			}
		}

		/// <summary>
		/// _inlayView is read only after base.Initialize has run; a null inlay element leaves
		/// InlayFrame empty and InlayPreview unset.
		/// </summary>
		public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);

			FrameworkElement view = this._inlayView.UIElement;

			if (view != null)
			{
				Grid.SetRow(view, 0);
				Grid.SetColumn(view, 0);
				_UserControl.InlayFrame.Child = view;

				// The inlay's element named "Preview" becomes the target for drop, right-click and
				// menu positions, and its cursor follows Model.Cursor.
				_UserControl.InlayPreview = _inlayView.GetElementByName("Preview");
				Binding binding = new Binding();
				binding.Source = Model;
				binding.Path = new PropertyPath("Cursor");
				_UserControl.InlayPreview.SetBinding(FrameworkElement.CursorProperty, binding);
			}
		}

		/// <summary>
		/// ClearAllBindings covers only the control itself, so the cursor binding on the separate
		/// InlayPreview element is cleared explicitly before the references are dropped.
		/// </summary>
		public override void Shutdown()
		{
			if (_UserControl != null)
			{
				BindingOperations.ClearAllBindings(_UserControl);
				BindingOperations.ClearBinding(_UserControl.InlayPreview, FrameworkElement.CursorProperty);

				_UserControl.InlayPreview = null;
				_UserControl.DataContext = null;
				_UserControl = null;
			}

			base.Shutdown();
		}

		public override FrameworkElement UIElement
		{
			get { return _UserControl; }
		}
		#endregion

		/// <summary>
		/// Does nothing when no inlay view is present.
		/// </summary>
		public void ResetInlay(UIElement element)
        {
            if (_inlayView != null)
            {
                _inlayView.ResetInlay(element);
            }
        }

		public TitlePlayerView(IModel model)
		{
			_UserControl = new TitlePlayerViewControl(model);
		}

		#region Private Section
		private TitlePlayerViewControl _UserControl;
		#endregion
	}
}
