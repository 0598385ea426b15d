/*
 * Mode with no behaviour of its own: mouse events are only forwarded to BaseMode and Exit only
 * calls the base.
 */
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework; // ResDebug
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class ShapeMode : BaseMode, IShapeMode
    {
        public ShapeMode(IModeManger ModeManager, Point MousePoint, int ID, MouseFeedbackTypes MouseFeedBackType) : base(ModeManager, MousePoint, ID, MouseFeedBackType)
        {
            //  empty
        }

        public override void OnMouseDown(Point MousePoint, int ClickCount)
        {
            base.OnMouseDown(MousePoint, ClickCount);
            //  NOTHING TO DO
        }

        public override void OnMouseMove(Point MousePoint)
        {
            base.OnMouseMove(MousePoint);
            //  NOTHING TO DO
        }

        public override void OnMouseUp(Point MousePoint)
        {
            base.OnMouseUp(MousePoint);
            //  NOTHING TO DO
        }

        /// <summary>
        /// Unlike the mouse handlers, key presses are not forwarded to the base class at all.
        /// </summary>
        public override void OnKeyDown(Key Key, Key SystemKey, ModifierKeys Modifiers)
        {
            //  NOTHING TO DO
        }

        public override void Exit()
        {
            base.Exit();
        }
    }
}
