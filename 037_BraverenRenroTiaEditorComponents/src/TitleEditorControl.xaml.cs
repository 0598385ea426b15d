/*
 * Hosts a title editor panel that swaps its main content between resources by the model's editor
 * type, sends picks from two drop-down asset libraries to the model, and draws rubber-band
 * rectangles that select keyframes. The model and keyframe views are read again from a
 * TitleEditorView in the DataContext on each use, so nothing is cached and each handler returns
 * quietly when no view is set. Loading subscribes to the model's PropertyChanged and refreshes
 * content; unloading unsubscribes. The _type field holds which picker request opened the media
 * library until the next apply uses it. The press state is shared by both selection canvases, and
 * a splitter thumb resizes an effect-list width kept on TitleEditorDefine.Instance.
 */
using UEIPCS;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PinnacleServices = Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class TitleEditorControl : UserControl, ITitleEditorParent, INotifyPropertyChanged
	{

		/// <summary>
		/// Set by RequireOpenAssetPicker, then read and reset to None by
		/// DropDownLibrary_BrowserItemApply, so it decides where the next media pick goes.
		/// </summary>
		AssetPickerType _type = AssetPickerType.None;

		/// <summary>
		/// Anchor corner of the rubber band, in the coordinates of whichever canvas got the press;
		/// the motion and look canvases share it.
		/// </summary>
		Point _mouseDownPt;
		/// <summary>
		/// True between a left press on a selection canvas and its release. The move and release
		/// handlers ignore input while it is false, and contentGrid_PreviewMouseMove leaves the
		/// canvases hit-testable while it is set.
		/// </summary>
		bool _isMouseDown = false;
		/// <summary>
		/// Width and pointer position taken at drag start, so each drag delta computes an absolute
		/// width instead of adding up increments.
		/// </summary>
		double _startWidth;
		Point _startPt;

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public TitleEditorControl()
		{
			InitializeComponent();
			// TitleEditorKeyframeModel is computed from DataContext, so a DataContext change has
			// to be announced by hand for bindings to read the new model.
			DataContextChanged += OnDataContextChanged;
			// The looks library stays fixed to title look presets, while dropDownLibrary's asset
			// type is switched by each RequireOpen method.
			looksDropDownLibrary.DropDownAssetType = DropDownAssetType.TitleLooksPreset;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			// Without a model or a LayerListModel, nothing is subscribed or refreshed and the seek
			// handler is not added.
			if (m == null)
				return;

			LayerListModel l = m.LayerListModel as LayerListModel;

			if (l == null)
				return;

			if (m != null)
			{
				// Removing before adding keeps a single subscription when Loaded fires more than
				// once for the same model.
				m.PropertyChanged -= OnModelPropertyChanged;
				m.PropertyChanged += OnModelPropertyChanged;
			}

			RefreshEditorContent();
			RefreshLayerContent();
			// OnKeyframeSeek receives the seek routed event raised by TitlerKeyframeControl
			// elements inside this control.
			AddHandler(TitlerKeyframeControl.TitlerSeekRequireEvent, new RoutedEventHandler(OnKeyframeSeek));
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			if (m != null)
			{
				m.PropertyChanged -= OnModelPropertyChanged;
			}
			// RemoveHandler matches delegates by target and method, so this new delegate removes
			// the one added on load.
			RemoveHandler(TitlerKeyframeControl.TitlerSeekRequireEvent, new RoutedEventHandler(OnKeyframeSeek));
		}
		public void OnKeyframeSeek(object sender, RoutedEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			TimelineItem ti = e.OriginalSource as TimelineItem;
			if (ti == null || m == null)
				return;
			// Moves the model position to the start time attached to the TimelineItem that raised
			// the event; marking it handled stops further routing.
			m.Position = (double)((DependencyObject)ti).GetValue(TimelinePanel.StartTimeProperty);
			e.Handled = true;
		}
		public void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			OnPropertyChanged("TitleEditorKeyframeModel");
		}

		private void TitleTabButtonClick(object sender, RoutedEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			Button b = sender as Button;
			if (m == null || b == null)
				return;

			// Leaving the Looks tab commits pending text before the editor type changes.
			if (b.Name != "titleLooks" && m.TitleEditorType == TitleEditorType.Looks)
				m.TryCommitText();


            // Each branch runs only when the type actually changes, so clicking the current tab
            // neither traces nor sets the type; a button with any other name changes nothing.
            if (b.Name == "titleLooks" && m.TitleEditorType != TitleEditorType.Looks)
            {
				UEIPAdapter.Trace("TitleEditor", "Looks");
				m.TitleEditorType = TitleEditorType.Looks;
            }
			else if (b.Name == "titleMotion" && m.TitleEditorType != TitleEditorType.Motion)
			{
                UEIPAdapter.Trace("TitleEditor", "Motion");
                m.TitleEditorType = TitleEditorType.Motion;
			}
			else if (b.Name == "titleCreate" && m.TitleEditorType != TitleEditorType.Create)
			{
                UEIPAdapter.Trace("TitleEditor", "Create");
                m.TitleEditorType = TitleEditorType.Create;
			}
			else if (b.Name == "title3DMotion" && m.TitleEditorType != TitleEditorType.Motion3D)
			{
                UEIPAdapter.Trace("TitleEditor", "Motion3D");
                m.TitleEditorType = TitleEditorType.Motion3D;
			}
			else if (b.Name == "titleLegacyPresets" && m.TitleEditorType != TitleEditorType.LagacyPresets)
			{
                UEIPAdapter.Trace("TitleEditor", "Legacy Presets");
                m.TitleEditorType = TitleEditorType.LagacyPresets;
			}
		}
		public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A type change picks the content resource again and re-attaches the layer tree and
			// menu.
			if (e.PropertyName == "TitleEditorType")
			{
				RefreshEditorContent();
				RefreshLayerContent();
			}
			if (e.PropertyName == "CurEditID")
			{
                // When the edited item changes, the general library is closed. If the looks panel
                // is open on a subcategory, that subcategory is selected again so its list reloads
                // for the new item.
                if (dropDownLibrary.IsDropDownEnable)
				{
					dropDownLibrary.Hide();
				}

				if (looksDropDownLibrary.Categories != null && looksDropDownLibrary.Categories.SelectedSubCategory != null && (looksDropDownLibrary.IsDropDownEnable && looksDropDownLibrary.ShowPanelAssetLibrary))
				{
					// Check Bad Media
					looksDropDownLibrary.SelectCategoryCommand.Execute(looksDropDownLibrary.Categories.SelectedSubCategory.Path);
				}
			}
		}

		private void RefreshEditorContent()
		{
			TitleEditorModel m = TitleEditorModel;
			if (m == null)
				return;
			// Looks, Motion, Motion3D and LagacyPresets all show the shared _looksControl
			// resource; Create shows _createControl; any other value leaves the content as it was.
			switch (m.TitleEditorType)
			{
				case TitleEditorType.Looks:
					{
						titleEditorContent.Content = FindResource("_looksControl");
						break;
					}
				case TitleEditorType.Motion:
					{
						titleEditorContent.Content = FindResource("_looksControl");
						break;
					}
				case TitleEditorType.Create:
					{
						titleEditorContent.Content = FindResource("_createControl");
						break;
					}
				case TitleEditorType.Motion3D:
					{
						titleEditorContent.Content = FindResource("_looksControl");
						break;
					}
				case TitleEditorType.LagacyPresets:
					{
						titleEditorContent.Content = FindResource("_looksControl");
						break;
					}
				default:
					break;
			}
		}

		private void RefreshLayerContent()
		{
			// The layer tree and menu grid are always taken from _looksControl's resources,
			// whatever the editor type, and are shown in this control's own presenters.
			TitleEditorLooksControl looksControl = FindResource("_looksControl") as TitleEditorLooksControl;
            if (looksControl != null)
			{
				layerControl.Content = looksControl.FindResource("treeView") as BraverenTreeView;
				MenuControl.Content = looksControl.FindResource("MenuGrid");
			}
		}

		public void RequireOpenTitlePicker()
		{
			// Only a change of type resets the panel source, so reopening with the same type keeps
			// the current list.
			if (dropDownLibrary.DropDownAssetType != DropDownAssetType.Title)
			{
				dropDownLibrary.DropDownAssetType = DropDownAssetType.Title;
				dropDownLibrary.CurPanelSourceType = PanelSourceLibraryState.None; //Force reload
			}
			dropDownLibrary.VerticalAlignment = VerticalAlignment.Stretch;
            // The title and media pickers stretch vertically and open with no path; the motion
            // picker is top-aligned and opens at the given path.
            dropDownLibrary.DropDown(null);
        }

		public void RequireOpenAssetPicker(AssetPickerType type)
		{
			// Stored so the apply handler knows whether the chosen media goes to the background,
			// the look, or the player inlay.
			_type = type;
			if (dropDownLibrary.DropDownAssetType != DropDownAssetType.Media)
			{
				dropDownLibrary.DropDownAssetType = DropDownAssetType.Media;
				dropDownLibrary.CurPanelSourceType = PanelSourceLibraryState.None; //Force reload
			}
			dropDownLibrary.VerticalAlignment = VerticalAlignment.Stretch;
			dropDownLibrary.DropDown(null);
		}


		public void RequireOpenMotionPicker(string path)
		{
			if (dropDownLibrary.DropDownAssetType != DropDownAssetType.TitleMotion)
			{
				dropDownLibrary.DropDownAssetType = DropDownAssetType.TitleMotion;
				dropDownLibrary.CurPanelSourceType = PanelSourceLibraryState.None; //Force reload
			}
			dropDownLibrary.VerticalAlignment = VerticalAlignment.Top;
			dropDownLibrary.DropDown(path);
		}


		/// <summary>
		/// Over a TimelineItem the scrubber stops taking hits so clicks reach the item, and the
		/// selection canvases stop too unless a rubber band is in progress; anywhere else all of
		/// them take hits again.
		/// </summary>
		private void contentGrid_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			Point pt = Mouse.GetPosition(titleEditorContent);
			// While the scrubber is being dragged, hit-test state is left as it is.
			if (scrubber.IsDragging)
			{
				return;
			}
			HitTestResult result = VisualTreeHelper.HitTest(titleEditorContent, pt);
			// Over empty space the scrubber is enabled, but the selection canvases keep their
			// previous state.
			if (result == null || result.VisualHit == null)
			{
				scrubber.IsHitTestVisible = true;
                scrubberGrid.IsHitTestVisible = true;
				return;
			}

			TimelineItem clipItem = VisualTree.FindParent<TimelineItem>(result.VisualHit);
			if (clipItem != null)//别的item
			{
				scrubber.IsHitTestVisible = false;
				scrubberGrid.IsHitTestVisible = false;
				if (!_isMouseDown)
				{
					selectKeyFrameCanvas.IsHitTestVisible = false;
					LookSelectKeyFrameCanvas.IsHitTestVisible = false;
				}
			}
			else
			{
				scrubber.IsHitTestVisible = true;
				scrubberGrid.IsHitTestVisible = true;
				selectKeyFrameCanvas.IsHitTestVisible = true;
				LookSelectKeyFrameCanvas.IsHitTestVisible = true;
			}
		}

		private void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			Point pt = Mouse.GetPosition(titleEditorContent);
			HitTestResult result = VisualTreeHelper.HitTest(titleEditorContent, pt);
			if (result == null || result.VisualHit == null)
			{
				return;
			}

			// On right-button release, the keyframe control under the pointer re-selects its
			// keyframe and opens its context menu; TimelineKeyframeControl wins when both kinds
			// are ancestors.
			TimelineKeyframeControl clipItem = VisualTree.FindParent<TimelineKeyframeControl>(result.VisualHit);
			TitlerKeyframeControl subClipItem = VisualTree.FindParent<TitlerKeyframeControl>(result.VisualHit);

			if (clipItem != null)//别的item
			{
				clipItem.ReSelectKeyframe();
				clipItem.ContextMenu.IsOpen = true;
			}
			else if (subClipItem != null)
			{
				subClipItem.ReSelectKeyframe();
				subClipItem.ContextMenu.IsOpen = true;
			}
		}

		private void DropDownLibrary_BrowserItemHover(object sender, BrowserItemExecuteEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
            // Hovering a motion item calls ApplyMotion with true, where apply passes false. A
            // hover with no single object passes null, and ReOpenRequire is then raised.
            if (dropDownLibrary.DropDownAssetType == DropDownAssetType.TitleMotion)
            {
				PinnacleServices.AssetDb.IDbObject dbObj = null;
				// Only a hover over exactly one object counts; zero or several objects leave dbObj
				// null.
				if (e.ExecutedDbObjects != null && e.ExecutedDbObjects.Count == 1)
					dbObj = e.ExecutedDbObjects[0];
                if (m != null && m.LegacyPresets != null)
                {
                    m.LegacyPresets.ApplyMotion(dbObj, true);
                }

                if (dbObj == null)
                {
                    // reset: back to the correct timeline selection
                    m.NotifyProperty("ReOpenRequire");
                }
            }
		}

		private void LooksDropDownLibrary_BrowserItemHover(object sender, BrowserItemExecuteEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			// Same hover pattern as the motion library, using ApplyLook with true and raising
			// ReOpenRequire when no single object is hovered.
			if (looksDropDownLibrary.DropDownAssetType == DropDownAssetType.TitleLooksPreset)
			{
				PinnacleServices.AssetDb.IDbObject dbObj = null;
				if (e.ExecutedDbObjects != null && e.ExecutedDbObjects.Count == 1)
					dbObj = e.ExecutedDbObjects[0];
				if (m != null)
				{
					m.ApplyLook(dbObj, true);
				}
				if (dbObj == null)
				{
					// reset: back to the correct timeline selection
					m.NotifyProperty("ReOpenRequire");
				}
			}
		}

		private void LooksDropDownLibrary_BrowserItemApply(object sender, BrowserItemExecuteEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			if (looksDropDownLibrary.DropDownAssetType == DropDownAssetType.TitleLooksPreset)
			{
				PinnacleServices.AssetDb.IDbObject dbObj = null;
				if (e.ExecutedDbObjects != null && e.ExecutedDbObjects.Count == 1)
					dbObj = e.ExecutedDbObjects[0];
				// Apply commits the look with false; an empty or multi-object selection is
				// ignored.
				if (m != null && dbObj != null)
				{
					m.ApplyLook(dbObj, false);
				}
			}
		}
		private void DropDownLibrary_BrowserItemApply(object sender, BrowserItemExecuteEventArgs e)
		{
			TitleEditorModel m = TitleEditorModel;
			// What happens depends on which asset type the shared library was last opened with.
			if (dropDownLibrary.DropDownAssetType == DropDownAssetType.Media)
			{
				// An empty or missing selection still clears _type, so an old request cannot route
				// a later pick.
				if (m == null || e.ExecutedDbObjects == null || e.ExecutedDbObjects.Count == 0)
				{
					_type = AssetPickerType.None;
					return;
				}

				// The background and look targets take only the first object, while the inlay path
				// passes the whole list.
				if (_type == AssetPickerType.BackgroundItem && m.BackgroundAttributesModel != null)
				{
					m.BackgroundAttributesModel.SetBackgroundMediaCommand.Execute(e.ExecutedDbObjects[0]);
				}
				else if (_type == AssetPickerType.LookItem && m.LookModel != null)
				{
					m.LookModel.FillMediaClip(e.ExecutedDbObjects[0]);
				}
				else if (_type == AssetPickerType.DefaultItem)
				{
					// Add dragg source to the one in Monitor
					IIMGPlayerModelHandle imgPlayer = m.TitlePlayerModel as IIMGPlayerModelHandle;
					imgPlayer.AddDbObjectsToInlayCommand(1, e.ExecutedDbObjects, new Point(-1, -1));
				}
				// _type is cleared after each media apply, so every pick needs a new
				// RequireOpenAssetPicker call.
				_type = AssetPickerType.None;
			}
			else if (dropDownLibrary.DropDownAssetType == DropDownAssetType.TitleMotion)
			{
				PinnacleServices.AssetDb.IDbObject dbObj = null;
				if (e.ExecutedDbObjects != null && e.ExecutedDbObjects.Count == 1)
					dbObj = e.ExecutedDbObjects[0];
				if (m != null && m.LegacyPresets != null && dbObj != null)
				{
					m.LegacyPresets.ApplyMotion(dbObj, false);
				}
			}
			else if (dropDownLibrary.DropDownAssetType == DropDownAssetType.Title)
			{
				PinnacleServices.AssetDb.IDbObject dbObj = null;
				if (e.ExecutedDbObjects != null && e.ExecutedDbObjects.Count == 1)
					dbObj = e.ExecutedDbObjects[0];
				if (m != null && dbObj != null)
				{
					// A single title pick is loaded into the model through DoLoad.
					m.DoLoad(dbObj);
				}
			}
		}

		private void GridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A click away from the open general library closes it. Clicks on legacy preset
			// buttons, background text blocks or anything inside a DropDownAssetLibrary return
			// early.
			if (dropDownLibrary.IsDropDownEnable)
			{
				// Check OriginalSource
				Button b = e.OriginalSource as Button;
				ILegacyPresetItem item = b == null ? null : b.DataContext as ILegacyPresetItem;
				TextBlock tb = e.OriginalSource as TextBlock;
				IBackgroundAttributesModel back = tb == null ? null : tb.DataContext as IBackgroundAttributesModel;
				DropDownAssetLibrary libary = VisualTree.FindParent<DropDownAssetLibrary>(e.OriginalSource as DependencyObject);
				 // Is the OriginalSource is relate to Browser Item, the source should be Button on ugroup.xaml
				if (item != null || back != null || libary != null)
				{
					return;
				}

				//Is the mouse location is in drop down browser
				Point pt = e.GetPosition(dropDownLibrary);
				// The rectangle starts at the library's origin, has its desired height and
				// unlimited width, so only clicks below it or at negative coordinates count as
				// outside. Example: with height 300, a click at y=350 hides it, but x=2000, y=100
				// does not.
				Rect rec = new Rect(0, 0, double.PositiveInfinity, dropDownLibrary.DesiredSize.Height);

				if (!rec.Contains(pt))
				{
					dropDownLibrary.Hide();
				}
			}
			else if (looksDropDownLibrary.IsDropDownEnable && looksDropDownLibrary.ShowPanelAssetLibrary)
			{
				// Check OriginalSource
				DropDownAssetLibrary libary = VisualTree.FindParent<DropDownAssetLibrary>(e.OriginalSource as DependencyObject);
				// Is the OriginalSource is relate to Browser Item, the source should be Button on ugroup.xaml
				if (libary != null)
				{
					return;
				}

				//Is the mouse location is in drop down browser
				Point pt = e.GetPosition(looksDropDownLibrary);
				Rect rec = new Rect(0, 0, double.PositiveInfinity, looksDropDownLibrary.DesiredSize.Height);

                if (!rec.Contains(pt))
				{
					// For the looks library, an outside click re-selects the current subcategory
					// when there is one; only without it is the library hidden.
					if (looksDropDownLibrary.Categories != null && looksDropDownLibrary.Categories.SelectedSubCategory != null)
					{
						// Check Bad Media
						looksDropDownLibrary.SelectCategoryCommand.Execute(looksDropDownLibrary.Categories.SelectedSubCategory.Path);
					}
					else 
					{
						looksDropDownLibrary.Hide();
					}
				}
			}
		}

		private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Starts a rubber band. The 1×1 white outline is added only if the canvas is empty,
			// capture sends later moves and the release here even outside the canvas, and
			// Rect.Empty clears the motion keyframe selection.
			_isMouseDown = true;
			Point mouseDownPt = e.GetPosition(selectKeyFrameCanvas);
			if (selectKeyFrameCanvas.Children.Count == 0)
			{
				Rectangle rec = new Rectangle();
				rec.Fill = new SolidColorBrush(Colors.Transparent);
				rec.StrokeThickness = 1;
				rec.Stroke = new SolidColorBrush(Colors.White);
				rec.Width = 1;
				rec.Height = 1;
				selectKeyFrameCanvas.Children.Add(rec);
				Canvas.SetLeft(rec, mouseDownPt.X);
				Canvas.SetTop(rec, mouseDownPt.Y);
			}
			_mouseDownPt = mouseDownPt;
			selectKeyFrameCanvas.CaptureMouse();
			TitleEditorView tev = this.DataContext as TitleEditorView;
			IMotionAttributesKeyframeView keyframeList = tev == null ? null : tev.MotionKeyframeView as IMotionAttributesKeyframeView;
			if(keyframeList != null)
			keyframeList.SelectKeyframe(Rect.Empty);
		}

		private void Canvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (selectKeyFrameCanvas.Children.Count == 0 || !_isMouseDown)
				return;
			Point curMousePt = e.GetPosition(selectKeyFrameCanvas);
			// Normalizing the corners gives non-negative size in any drag direction. Example:
			// press at (100,50), pointer at (40,80) gives left 40, top 50, size 60×30.
			Point lt = new Point(Math.Min(curMousePt.X, _mouseDownPt.X), Math.Min(curMousePt.Y, _mouseDownPt.Y));
			Point rb = new Point(Math.Max(curMousePt.X, _mouseDownPt.X), Math.Max(curMousePt.Y, _mouseDownPt.Y));

			Rectangle rec = (Rectangle)selectKeyFrameCanvas.Children[0];
			Canvas.SetLeft(rec, lt.X);
			Canvas.SetTop(rec, lt.Y);
			rec.Width = rb.X - lt.X;
			rec.Height = rb.Y - lt.Y;
		}

		private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (selectKeyFrameCanvas.Children.Count == 0 || !_isMouseDown)
				return;
			Point curMousePt = e.GetPosition(selectKeyFrameCanvas);
			// The rectangle sent to the keyframe views is moved down 20 on both y edges with x
			// unchanged; the drawn outline is not moved. Example: press (10,5), release (60,45)
			// gives a Rect from (10,25) to (60,65).
			int offset = 20;
			Point lt = new Point(Math.Min(curMousePt.X, _mouseDownPt.X), Math.Min(curMousePt.Y + offset, _mouseDownPt.Y + offset));
			Point rb = new Point(Math.Max(curMousePt.X, _mouseDownPt.X), Math.Max(curMousePt.Y + offset, _mouseDownPt.Y + offset));

			TitleEditorView tev = this.DataContext as TitleEditorView;
			IMotionAttributesKeyframeView keyframeList = tev == null ? null : tev.MotionKeyframeView as IMotionAttributesKeyframeView;
			if(keyframeList != null)
			keyframeList.SelectKeyframe(new Rect(lt,rb));
			// Clearing removes the outline so the next press creates a fresh one; the press state
			// and capture end here.
			selectKeyFrameCanvas.Children.Clear();
			_isMouseDown = false;
			selectKeyFrameCanvas.ReleaseMouseCapture();
		}

		private void LookCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_isMouseDown = true;
			Point mouseDownPt = e.GetPosition(LookSelectKeyFrameCanvas);
			if (LookSelectKeyFrameCanvas.Children.Count == 0)
			{
				Rectangle rec = new Rectangle();
				rec.Fill = new SolidColorBrush(Colors.Transparent);
				rec.StrokeThickness = 1;
				rec.Stroke = new SolidColorBrush(Colors.White);
				rec.Width = 1;
				rec.Height = 1;
				LookSelectKeyFrameCanvas.Children.Add(rec);
				Canvas.SetLeft(rec, mouseDownPt.X);
				Canvas.SetTop(rec, mouseDownPt.Y);
			}
			_mouseDownPt = mouseDownPt;
			LookSelectKeyFrameCanvas.CaptureMouse();
			// Rect.Empty clears the current look, font and background selections before the new
			// drag.
			SelectKeyframe(Rect.Empty);
		}

		/// <summary>
		/// Applies one rectangle to the look, font and both background keyframe views, skipping any
		/// view that is absent.
		/// </summary>
		private void SelectKeyframe(Rect rec)
		{
			TitleEditorView tev = this.DataContext as TitleEditorView;
			ILookAttributesKeyframeView keyframeList = tev == null ? null : tev.LookKeyframeView as ILookAttributesKeyframeView;
			if (keyframeList != null)
				keyframeList.SelectKeyframe(rec);
			IFontAttributesKeyframeView fKeyframeList = tev == null ? null : tev.FontKeyframeView as IFontAttributesKeyframeView;
			if (fKeyframeList != null)
				fKeyframeList.SelectKeyframe(rec);
			IBackgroundAttributesKeyframeView backKeyframeList = tev == null ? null : tev.BackgroundframeView as IBackgroundAttributesKeyframeView;
			IBackgroundAttributesKeyframeView backColorKeyframeList = tev == null ? null : tev.BackgroundColorKeyframeView as IBackgroundAttributesKeyframeView;
			// The two background views fill one shared index list. If the color view adds to it,
			// the background view is refreshed with the combined list. Both views must be present
			// for either to be updated.
			if (backKeyframeList != null && backColorKeyframeList != null)
			{
				List<int> list = new List<int>();
				backKeyframeList.SelectKeyframe(rec, ref list);
				int curCount = list.Count;
				backColorKeyframeList.SelectKeyframe(rec, ref list);
				if (curCount < list.Count)
					backKeyframeList.RefreshByGroupList(ref list);
			}
		}
		private void LookCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (LookSelectKeyFrameCanvas.Children.Count == 0 || !_isMouseDown)
				return;
			Point curMousePt = e.GetPosition(LookSelectKeyFrameCanvas);
			Point lt = new Point(Math.Min(curMousePt.X, _mouseDownPt.X), Math.Min(curMousePt.Y, _mouseDownPt.Y));
			Point rb = new Point(Math.Max(curMousePt.X, _mouseDownPt.X), Math.Max(curMousePt.Y, _mouseDownPt.Y));

			Rectangle rec = (Rectangle)LookSelectKeyFrameCanvas.Children[0];
			Canvas.SetLeft(rec, lt.X);
			Canvas.SetTop(rec, lt.Y);
			rec.Width = rb.X - lt.X;
			rec.Height = rb.Y - lt.Y;
		}

		private void LookCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (LookSelectKeyFrameCanvas.Children.Count == 0 || !_isMouseDown)
				return;
			Point curMousePt = e.GetPosition(LookSelectKeyFrameCanvas);
			int offset = 20;
			Point lt = new Point(Math.Min(curMousePt.X, _mouseDownPt.X), Math.Min(curMousePt.Y + offset, _mouseDownPt.Y + offset));
			Point rb = new Point(Math.Max(curMousePt.X, _mouseDownPt.X), Math.Max(curMousePt.Y + offset, _mouseDownPt.Y + offset));

			SelectKeyframe(new Rect(lt, rb));
			LookSelectKeyFrameCanvas.Children.Clear();
			_isMouseDown = false;
			LookSelectKeyFrameCanvas.ReleaseMouseCapture();
		}
		/// <summary>
		/// Public keyframe model for bindings; it is null without a TitleEditorView, and its change
		/// is announced through OnDataContextChanged.
		/// </summary>
		public ITitleEditorKeyframeModel TitleEditorKeyframeModel
		{
			get
			{
				TitleEditorView tev = DataContext as TitleEditorView;
				return tev == null ? null : tev.Model as ITitleEditorKeyframeModel;
			}
		}


		/// <summary>
		/// Null when DataContext is not a TitleEditorView or its Model is of another type; every
		/// handler checks this.
		/// </summary>
		private TitleEditorModel TitleEditorModel
		{
			get
			{
				TitleEditorView tev = DataContext as TitleEditorView;
				return tev == null ? null : tev.Model as TitleEditorModel;
			}
		}
		private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			// Capturing the thumb keeps drag events arriving when the pointer leaves it.
			Mouse.Capture(sender as IInputElement);
			_startWidth = TitleEditorDefine.Instance.EffectListWidth;
			_startPt = Mouse.GetPosition(this);
		}
		private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			// The final width is the start width plus the drag, capped to leave
			// MinKeyframeListWidth for the keyframe list. Example: ActualWidth 800, minimum 300,
			// start 350, change +200 gives min(500, 550) = 500. No lower bound is applied.
			TitleEditorDefine.Instance.EffectListWidth = (Math.Min(ActualWidth - TitleEditorDefine.Instance.MinKeyframeListWidth, _startWidth + e.HorizontalChange));
			Mouse.Capture(null);
		}
		private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			Point pt = Mouse.GetPosition(this);
			// Uses the pointer's offset from the drag start, measured in this control, instead of
			// e.HorizontalChange.
			TitleEditorDefine.Instance.EffectListWidth = (Math.Min(ActualWidth - TitleEditorDefine.Instance.MinKeyframeListWidth, _startWidth + pt.X - _startPt.X));
		}
		private void _this_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Walks up from the clicked element to its nearest focusable FrameworkElement. If that
			// element is this control, it takes focus, so clicks on non-focusable parts still
			// focus the editor. The walk ends at a parent that is not a FrameworkElement.
			FrameworkElement head = e.OriginalSource as FrameworkElement;
			if (head != null)
			{
				while (head != null && !head.Focusable)
				{
					head = VisualTreeHelper.GetParent(head) as FrameworkElement;
				}
				if (head == this)
				{
					Focus();
				}
			}
		}

		/// <summary>
		/// Get menu grid height
		/// </summary>
		/// <returns></returns>
		public double GetGridHeight()
		{
			// Returns 0 when the resource is not a TitleEditorLooksControl, and otherwise the menu
			// grid's current rendered height.
			TitleEditorLooksControl looksControl = FindResource("_looksControl") as TitleEditorLooksControl;
			return looksControl != null ? looksControl.menuGrid.ActualHeight : 0;
		}
	}
}
