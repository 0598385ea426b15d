/*
 * Implements rubber-band selection on the title canvas. A press shows a zero-size selection
 * rectangle anchored at the press point, and each move while pressed stretches it to the pointer.
 * The release removes the rectangle and normalises its corners. It then either selects the region
 * or, when nothing lies within it, treats the gesture as a click that clears the selection. A
 * double click instead asks the remote title player to add a text layer at that point, and arrow
 * keys nudge the current selection.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework; // ResDebug
using Braveren.AppFramework.WPF; // ModelCommand
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class SelectionMode : BaseMode, ISelectionMode
    {
        /// <summary>
        /// Fixed anchor corner of the rubber band; the pointer supplies the opposite corner.
        /// </summary>
        Point _rectSelectionStart;
        Vector _origMousePoint;
        bool _isMouseDown;

        public SelectionMode(IModeManger ModeManager, Point MousePoint, int ID, MouseFeedbackTypes MouseFeedBackType) : base(ModeManager, MousePoint, ID, MouseFeedBackType)
        {
            //  empty.
        }

        public override void OnMouseDown(Point MousePoint, int ClickCount)
        {
            base.OnMouseDown(MousePoint, ClickCount);

            // Double and higher clicks bypass the rubber band entirely and leave _isMouseDown
            // false, so the following move and release do nothing.
            if (ClickCount >= 2)
            {
                //  add text layer at point
                ModelCommand modCmd = new RemoteModelCommand
                                      {
                                          RemoteCommandName = "TitlePlayer.AddTextLayer"
                                      };
                modCmd.Execute(MousePoint);
                return;
            }
            
            // Set before the adapter check, so with no adapter the move and release still reach
            // their own checks and return.
            _isMouseDown = true;
            _origMousePoint = new Vector(MousePoint.X, MousePoint.Y);

            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            ModeManager.Adapter.Titler.CreateSelectionRectangle(MousePoint.X, MousePoint.Y, MousePoint.X, MousePoint.Y);
            _rectSelectionStart = MousePoint;
        }

        public override void OnMouseMove(Point MousePoint)
        {
            base.OnMouseMove(MousePoint);

            if (!_isMouseDown)
            {
                return;
            }

            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // The anchor is passed first every time, so dragging up or left still draws from the
            // press point.
            ModeManager.Adapter.Titler.AdjustSelectionRectangle(_rectSelectionStart.X, _rectSelectionStart.Y, MousePoint.X, MousePoint.Y);
        }

        public override void OnMouseUp(Point MousePoint)
        {
            base.OnMouseUp(MousePoint);

            if (!_isMouseDown)
            {
                return;
            }

            _isMouseDown = false;

            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }
            // Removed before the selection is decided, so the rectangle never outlives the
            // gesture, even when a command cannot be created.
            ModeManager.Adapter.Titler.DestroySelectionRectangle();

            // Normalises the rectangle: anchor (200,150) and release (120,180) give width 80,
            // height 30 and top-left (120,150).
            double width = Math.Abs(MousePoint.X - _rectSelectionStart.X);
            double height = Math.Abs(MousePoint.Y - _rectSelectionStart.Y);
            double x = ((_rectSelectionStart.X < MousePoint.X) ? _rectSelectionStart.X : MousePoint.X);
            double y = ((_rectSelectionStart.Y < MousePoint.Y) ? _rectSelectionStart.Y : MousePoint.Y);
            // Exactly Ctrl or exactly Shift; both together count as no toggle.
            bool toggleSel = Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift;

            MouseFeedbackTypes mouseFeed = ModeManager.Adapter.Titler.GetMouseFeedbackType(x, y, width, height);
            // Any feedback other than None means the region touches something, so it is selected;
            // with a modifier the hit objects toggle instead of replacing the selection.
            if (mouseFeed != MouseFeedbackTypes.None)
            {
                ISelectRegionTitleCommand selectCmd = ModeManager.CreateTitleCommand<ISelectRegionTitleCommand>();
                if ((object)selectCmd == null)
                {
                    return;
                }

                selectCmd.Left = x;
                selectCmd.Top = y;
                selectCmd.Width = width;
                selectCmd.Height = height;
                selectCmd.Toggle = false;
                if (toggleSel)
                {
                    selectCmd.Toggle = true;
                }
                ModeManager.CommandSequence.Execute(selectCmd);
                return;
            }

            //  user didn't drag a bounding box, so act like its a "click". Since this isn't a toggle
            //  select then select nothing if CTRL or SHIFT are not pressed.
            if (!toggleSel && ModeManager.Adapter.Titler.GetSelectedObjectCount() > 0)
            {
                // A clear command is only issued when something is selected, so an empty click
                // adds no command to the sequence.
                IClearObjectSelectionTitleCommand clearCmd = ModeManager.CreateTitleCommand<IClearObjectSelectionTitleCommand>();
                if ((object)clearCmd == null)
                {
                    return;
                }
                ModeManager.CommandSequence.Execute(clearCmd);
            }
        }

        public override void OnKeyDown(Key Key, Key SystemKey, ModifierKeys Modifiers)
        {
            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // Same nudge handling as the handle mode: only arrow keys with a non-empty selection
            // produce a move command.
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
