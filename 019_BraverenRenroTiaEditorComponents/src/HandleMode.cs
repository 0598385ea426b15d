/*
 * Drives dragging of the bounding-box and inner handles of selected title objects. A press records
 * which handle lies under the cursor. When implicit move is on, the press may first select the
 * object under the cursor. Each move while pressed sends a simulated adjust command
 * asynchronously, and the release sends one final adjust for the same handle unless the pointer
 * ended where it started. The time and alt-mode values given at construction go on every adjust
 * command, while arrow keys nudge the current selection through a move command regardless of mouse
 * state.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework; // ResDebug
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class HandleMode : BaseMode, IHandleMode
    {
        /// <summary>
        /// Read on every adjust command, so a change to Time during a drag applies to the next move
        /// and to the release.
        /// </summary>
        double _time = 0.0;
        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (_time != value)
                {
                    _time = value;
                }
            }
        }
        /// <summary>
        /// When true, a press on an unselected object selects it before the drag, so one gesture
        /// both picks and moves it.
        /// </summary>
        bool _implicitMove;
        /// <summary>
        /// Press position; the release compares against it to skip the commit for a click without
        /// movement.
        /// </summary>
        Vector _origMousePoint;
        bool _isMouseDown;
        bool _altAdjustMode;
        /// <summary>
        /// Fixed at press time, so the whole drag keeps adjusting the same handle even if the
        /// cursor passes over others.
        /// </summary>
        HandleTypes _mouseDownHandleType;
        /// <summary>
        /// ID and MouseFeedBackType go to BaseMode; the handle actually dragged is taken later from
        /// the press position, not from this argument.
        /// </summary>
        public HandleMode(IModeManger ModeManger, bool ImplicitMove, bool altAdjustMode, Point MousePoint, int ID, MouseFeedbackTypes MouseFeedBackType, double time) : base(ModeManger, MousePoint, ID, MouseFeedBackType)
        {
            _time = time;
            _implicitMove = ImplicitMove;
            _altAdjustMode = altAdjustMode;
        }

        public override void OnMouseDown(Point MousePoint, int ClickCount)
        {
            base.OnMouseDown(MousePoint, ClickCount);

            if ((object) ModeManager == null || (object) ModeManager.Adapter == null)
            {
                return;
            }

            MouseFeedbackTypes mouseFeed;
            // A zero-size region asks what lies exactly under the pointer, and the result is
            // mapped to a handle type before any selection change is made.
            mouseFeed = ModeManager.Adapter.Titler.GetMouseFeedbackType(MousePoint.X, MousePoint.Y, 0.0, 0.0);
            _mouseDownHandleType = ConvertMouseFeedToHandleType(mouseFeed);

            _isMouseDown = true;
            _origMousePoint = new Vector(MousePoint.X, MousePoint.Y);

            if (_implicitMove)
            {
                // Equality means exactly one of these keys; Ctrl and Shift held together count as
                // no toggle.
                bool toggleSel = Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift;
                int objId = ModeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
                bool isSelected = ModeManager.Adapter.Titler.IsObjectSelected(objId);

                // Pressing an already selected object without a modifier keeps the current
                // selection, so a multi-object selection is dragged as a group.
                if ((!toggleSel) && isSelected)
                {
                    return;
                }

                if (objId == -1)
                {
                    return;
                }

                ISelectRegionTitleCommand selectCmd = ModeManager.CreateTitleCommand<ISelectRegionTitleCommand>();
                if ((object)selectCmd == null)
                {
                    return;
                }

                // A zero-size region at the press point acts as a point click; with a modifier it
                // toggles that object instead of replacing the selection.
                selectCmd.Left = MousePoint.X;
                selectCmd.Top = MousePoint.Y;
                selectCmd.Width = 0.0;
                selectCmd.Height = 0.0;
                selectCmd.Toggle = false;
                if (toggleSel)
                {
                    selectCmd.Toggle = true;
                }
                ModeManager.CommandSequence.Execute(selectCmd);
            }
        }

        /// <summary>
        /// Several bounding box handles share one handle type, e.g. top, top-left and top-right all
        /// map to ScaleCT, while bottom-right has its own ScaleRB. Anything unmapped is logged and
        /// returns Unknown.
        /// </summary>
        HandleTypes ConvertMouseFeedToHandleType(MouseFeedbackTypes MouseFeedBack)
        {
            //  For some reason, the id's of the mouse feedback categories don't match up to the id of the handle category. 
            //  So, this map was created to make switching between them painless.
            HandleTypes ht = HandleTypes.Unknown;
            switch (MouseFeedBack)
            {
                case MouseFeedbackTypes.Handle_ScaleCT:
                case MouseFeedbackTypes.Handle_ScaleLT:
                case MouseFeedbackTypes.Handle_ScaleRT:
                    ht = HandleTypes.ScaleCT;
                    break;
                case MouseFeedbackTypes.Handle_ScaleCB:
                case MouseFeedbackTypes.Handle_ScaleLB:
                    ht = HandleTypes.ScaleCB;
                    break;
                case MouseFeedbackTypes.Handle_ScaleLC:
                    ht = HandleTypes.ScaleLC;
                    break;
                case MouseFeedbackTypes.Handle_ScaleRC:
                    ht = HandleTypes.ScaleRC;
                    break;
                case MouseFeedbackTypes.Handle_ScaleRB:
                    ht = HandleTypes.ScaleRB;
                    break;
                case MouseFeedbackTypes.Handle_ScaleCC:
                    ht = HandleTypes.Move;
                    break;
                case MouseFeedbackTypes.InnerHandleBottom:
                    ht = HandleTypes.MovePivot;
                    break;
                case MouseFeedbackTypes.InnerHandleBottomLeft:
                    ht = HandleTypes.Circle8;
                    break;
                case MouseFeedbackTypes.InnerHandleBottomRight:
                    ht = HandleTypes.Circle0;
                    break;
                case MouseFeedbackTypes.InnerHandleLeft:
                    ht = HandleTypes.Circle3;
                    break;
                case MouseFeedbackTypes.InnerHandleRight:
                    ht = HandleTypes.Circle4;
                    break;
                case MouseFeedbackTypes.ReferenceHandle:
                    ht = HandleTypes.RefHandle;
                    break;
                // The text layer center handle is grouped with the default case, so it is logged
                // as unexpected and yields Unknown.
                case MouseFeedbackTypes.TextLayerCenterHandle:
                default:
                    string msg = "unexpected handle type received: " + MouseFeedBack.ToString();
                    ResDebug.wPrintf(RD.User, RD.Error, msg + "\n");
                    return HandleTypes.Unknown;
            }
            return ht;
        }

        public override void OnMouseMove(Point MousePoint)
        {
            base.OnMouseMove(MousePoint);

            // Moves with no preceding press in this mode, or after the release, send nothing.
            if (!_isMouseDown)
            {
                return;
            }

            IAdjustObjectTitleCommand adjustCmd = ModeManager.CreateTitleCommand<IAdjustObjectTitleCommand>();
            if ((object)adjustCmd == null)
            {
                return;
            }

            // Simulated and sent asynchronously so the preview keeps up with the pointer; the
            // completion callback then asks the titler for a seek.
            adjustCmd.Simulate = true;
            adjustCmd.HandleType = _mouseDownHandleType;
            adjustCmd.Time = _time;
            adjustCmd.CurrentX = MousePoint.X;
            adjustCmd.CurrentY = MousePoint.Y;
            adjustCmd.Shift = Keyboard.Modifiers == ModifierKeys.Shift;
            adjustCmd.AltMode = _altAdjustMode;
            ModeManager.CommandSequence.ExecuteAsync(adjustCmd, OnAdjustCmdDone, null);
        }
        void OnAdjustCmdDone(IAsyncResult ar)
        {
            // Requests a seek after each simulated adjust so the titler shows the adjusted state
            // at the current time.
            ModeManager.Adapter.Titler.RequestSeek();
        }

        public override void OnMouseUp(Point MousePoint)
        {
            base.OnMouseUp(MousePoint);

            if (!_isMouseDown)
            {
                return;
            }

            // Cleared before any early return, so a later stray move or release does nothing.
            _isMouseDown = false;

            // Point minus Vector gives the offset: pressed at (100,50) and released at (100,50)
            // gives (0,0) and nothing is committed, while a release at (130,50) gives (30,0) and a
            // final adjust runs at (130,50).
            Point diff = MousePoint - _origMousePoint;
            if (diff.X == 0.0 && diff.Y == 0.0)
            {
                return;
            }

            IAdjustObjectTitleCommand adjustCmd = ModeManager.CreateTitleCommand<IAdjustObjectTitleCommand>();
            if ((object)adjustCmd == null)
            {
                return;
            }

            // Unlike the simulated adjust on move, this one does not set Simulate,
            // leaving it at the command's default.
            adjustCmd.HandleType = _mouseDownHandleType;
            adjustCmd.Time = _time;
            adjustCmd.CurrentX = MousePoint.X;
            adjustCmd.CurrentY = MousePoint.Y;
            adjustCmd.Shift = Keyboard.Modifiers == ModifierKeys.Shift;
            adjustCmd.AltMode = _altAdjustMode;
            // Runs synchronously, so the final adjust is in the command sequence before the
            // handler returns.
            ModeManager.CommandSequence.Execute(adjustCmd);
        }

        public override void OnKeyDown(Key Key, Key SystemKey, ModifierKeys Modifiers)
        {
            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // Arrow keys do nothing without a selection; every other key is ignored even with one.
            if (ModeManager.Adapter.Titler.GetSelectedObjectCount() == 0)
            {
                return;
            }

            MoveDirection? dir = null;

            if (Key == Key.Up)
            {
                dir = MoveDirection.Up;
            }
            else if (Key == Key.Down)
            {
                dir = MoveDirection.Down;
            }
            else if (Key == Key.Left)
            {
                dir = MoveDirection.Left;
            }
            else if (Key == Key.Right)
            {
                dir = MoveDirection.Right;
            }

            if (dir != null)
            {
                IMoveObjectTitleCommand moveCmd = ModeManager.CreateTitleCommand<IMoveObjectTitleCommand>();
                if (moveCmd == null)
                {
                    return;
                }

                // dir is non-null inside this branch, so the cast takes its value.
                moveCmd.Direction = (MoveDirection)dir;
                ModeManager.CommandSequence.Execute(moveCmd);
            }
        }

        public override void Exit()
        {
            base.Exit();
        }
    }
}
