/*
 * A view that hosts a trim editor control with two timeline previews and a transport, and turns
 * mouse gestures from bound commands into trim calls on the model. Enter-trim commands ask the
 * model to enter trim mode, then capture the mouse and record the start point. The do-trim command
 * sends interim horizontal deltas while dragging, and the leave command sends a final delta and
 * releases capture. _isTrimming, _isTrimmingLeftMode and _trimStartPoint carry state between these
 * calls. Model must be set before CreateChildViews, which reads the preview models from it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using ModelViewManager = Braveren.AppFramework.WPF.ModelViewManager;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal class TrimEditorView : View
	{
		#region Fields
		
		private readonly FrameworkElement _userControl;
		
		private TimelinePreviewView _leftPreviewView;
		private TimelinePreviewView _rightPreviewView;
		private TrimEditorTransportView _uniTransportView;
		private bool _isTrimming;
		private bool _isTrimmingLeftMode;
		private Point _trimStartPoint;
		private readonly ModelCommand _enterTrimLeftCommand;
		private readonly ModelCommand _enterTrimRightCommand;
		private readonly ModelCommand _leaveTrimCommand;
		private readonly ModelCommand _doTrimCommand;

		#endregion
		
		
		#region ctr
		
		public TrimEditorView()
		{
			_enterTrimLeftCommand = new ModelCommand(ExecuteEnterTrimLeft);
			_enterTrimRightCommand = new ModelCommand(ExecuteEnterTrimRight);
			_leaveTrimCommand = new ModelCommand(ExecuteLeaveTrim);
			_doTrimCommand = new ModelCommand(ExecuteDoTrim);
			
			// The control is built once with this view as DataContext, so XAML bindings reach the
			// commands and child-view properties.
			_userControl = new TrimEditorControl { DataContext = this };
		}

		#endregion
		
		
		#region Model
		
		public override string ViewName
		{
			get	{ return "TrimEditorView"; }
		}

		public override IModel Model
		{
			get { return base.Model; }
			set
			{
				base.Model = value;
				// Only a model implementing ITrimEditorModelInternal receives the control's
				// dispatcher; other models leave it untouched.
				if (TrimEditorModel != null)
				{
					TrimEditorModel.UIDispatcher = _userControl.Dispatcher;
				}
			}
		}

		protected ITrimEditorModelInternal TrimEditorModel
		{
			get { return Model as ITrimEditorModelInternal; }
		}

		#endregion

		
		#region View
		
		public override FrameworkElement UIElement
		{
			get { return _userControl; }
		}


		/// <summary>
		/// Both previews are requested with the "TimelinePreview" hint and the transport with the
		/// trim model itself; InitializeViews must run last because it dereferences the fields
		/// these setters fill.
		/// </summary>
		public override void CreateChildViews()
		{ 
			// Left Preview
			LeftPreviewView = ModelViewManager.GetView(TrimEditorModel.LeftPreviewModel,
				new MvViewHint(MvExpertLevel.Experienced, "TimelinePreview"));
			AddNestedView(LeftPreviewView);

			// Right Preview
			RightPreviewView = ModelViewManager.GetView(TrimEditorModel.RightPreviewModel,
				new MvViewHint(MvExpertLevel.Experienced, "TimelinePreview"));
			AddNestedView(RightPreviewView);

			// Uni transport
			UniTransportView = ModelViewManager.GetView(TrimEditorModel,
				new MvViewHint(MvExpertLevel.Experienced, "TrimEditorTransport"));	
			AddNestedView(UniTransportView);

			InitializeViews();
		}
		

		public IView LeftPreviewView
		{
			get { return _leftPreviewView; }
			// The setter casts with as, so a view of another type is stored as null.
			private set { _leftPreviewView = value as TimelinePreviewView; OnPropertyChanged("LeftPreviewView"); }
		}


		public IView RightPreviewView
		{
			get { return _rightPreviewView; }
			private set { _rightPreviewView = value as TimelinePreviewView; OnPropertyChanged("RightPreviewView"); }
		}

		public IView UniTransportView
		{
			get { return _uniTransportView; }
			private set { _uniTransportView = value as TrimEditorTransportView; OnPropertyChanged("UniTransportView"); }
		}

		private void InitializeViews()
		{
			// Neither preview shows transport parts or a player bar; only the right preview shows
			// the dual-mode button.
			_leftPreviewView.IsTransportPartsVisible = false;
			_leftPreviewView.IsPlayerBarVisible = false;
			_rightPreviewView.IsTransportPartsVisible = false;
			_rightPreviewView.IsDualModeButtonVisible = true;
			_rightPreviewView.IsPlayerBarVisible = false;
		}

		#endregion
		
		
		#region Trim Editing
		
		public bool IsTrimming
		{
			get { return _isTrimming; }
			set
			{
				if (_isTrimming != value)
				{
					_isTrimming = value; OnPropertyChanged("IsTrimming");
				}
			}
		}

		private void StartTrimmingCore(MouseEventArgs e, IView targetView, bool bLeftTrimming)
		{		
			// If the model refuses to enter trim mode, nothing changes: there is no capture, no
			// start point, and IsTrimming stays false.
			if (!TrimEditorModel.EnterTrim(bLeftTrimming))
			{
				return;
			}
			Mouse.Capture(targetView.UIElement);
			// The start point is taken relative to the captured element, the same element later
			// positions are measured against.
			_trimStartPoint = e.GetPosition(targetView.UIElement);
			IsTrimming = true;
			_isTrimmingLeftMode = bLeftTrimming;
		}

		private bool DoTrimCore(Point p, EditActionType actionType)
		{
			// Moves shorter than the system drag threshold are ignored and return false. If the
			// threshold is 4, a start X of 100 and a current X of 102.7 sends nothing, while 130.6
			// sends a delta of 30.
			if (Math.Abs(p.X - _trimStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance)
			{
				return false;
			}
			// The cast truncates toward zero, so -30.6 becomes -30.
			int nDiff = (int)(p.X - _trimStartPoint.X);
			TrimEditorModel.DoTrim(nDiff, _isTrimmingLeftMode, actionType);
			return true;
		}

		#endregion
		
		
		#region EnterTrimLeftCommand
		
		public ICommand EnterTrimLeftCommand
		{
			get { return _enterTrimLeftCommand; }
		}
		
		private void ExecuteEnterTrimLeft(object parameter)
		{
			var eventParams = EventCommandParameter<object, MouseEventArgs>.Cast(parameter);
			if (eventParams != null)
			{
				StartTrimmingCore(eventParams.EventArgs, _leftPreviewView, true);
			}
		}		
		
		#endregion
		
		
		#region EnterTrimRightCommand
		
		public ICommand EnterTrimRightCommand
		{
			get { return _enterTrimRightCommand; }
		}

		private void ExecuteEnterTrimRight(object parameter)
		{
			var eventParams = EventCommandParameter<object, MouseEventArgs>.Cast(parameter);
			if (eventParams != null)
			{
				StartTrimmingCore(eventParams.EventArgs, _rightPreviewView, false);
			}
		}		
		
		#endregion

			
		#region LeaveTrimCommand
		
		public ICommand LeaveTrimCommand
		{
			get { return _leaveTrimCommand; }
		}

		private void ExecuteLeaveTrim(object parameter)
		{
			// IsTrimming is cleared before the final trim. Handled is set only when a final delta
			// was actually applied, and capture is released either way.
			if (IsTrimming && Mouse.Captured != null)
			{
				IsTrimming = false;
				var eventParams = EventCommandParameter<object, MouseEventArgs>.Cast(parameter);
				if (eventParams != null && DoTrimCore(eventParams.EventArgs.GetPosition(Mouse.Captured), EditActionType.Final))
				{
					eventParams.EventArgs.Handled = true;
				}
				Mouse.Captured.ReleaseMouseCapture();
			}
			// Resets the flag even when there was no capture or trimming had not started.
			IsTrimming = false;
		}

		#endregion
		
		
		#region DoTrimCommand

		public ICommand DoTrimCommand
		{
			get { return _doTrimCommand; }
		}

		private void ExecuteDoTrim(object parameter)
		{
			// Interim trims happen only while trimming; the result of DoTrimCore is ignored here.
			if (IsTrimming)
			{
				var eventParams = EventCommandParameter<object, MouseEventArgs>.Cast(parameter);
				if (eventParams != null)
				{
					var e = eventParams.EventArgs;
					DoTrimCore(e.GetPosition(Mouse.Captured), EditActionType.Interim);
				}
			}
		}

		#endregion

		
	}
}
