/*
 * Abstract base for editor modes that turns mouse positions into a cursor shape and tracks whether
 * a mouse button is held. The constructor, and each mouse move while no button is down, asks the
 * titler behind the mode manager's adapter what lies under the point. It then sets the manager's
 * Cursor from that answer. A press sets the cursor once and holds it until the release. Subclasses
 * must supply key-down handling and may override the other input hooks, but overrides of the mouse
 * handlers should call the base so the held-button flag stays in step.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// 定义编辑器的一个基本的模式类。
    /// 这个类是对编辑器一种状态(例如文字编辑状态，编辑框创建状态，编辑框调整状态)的描述。
    /// 不同的编辑状态会有不同的事件响应。
    /// </summary>
    public abstract class BaseMode : IMode
    {
        /// <summary>
        /// 模式管理器
        /// </summary>
        private IModeManger _modeManager;
        /// <summary>
        /// 这个模式的唯一标识
        /// </summary>
        private int _id;
        /// <summary>
        /// 这个模式的鼠标反馈类型标识
        /// </summary>
        private MouseFeedbackTypes _feedBackType;

        /// <summary>
        /// 鼠标是否按下
        /// </summary>
        private bool _isMouseDown = false;

        /// <summary>
        /// Abstract, so every concrete mode decides its own key-down behavior; key-up and text
        /// input default to doing nothing.
        /// </summary>
        public abstract void OnKeyDown(Key Key, Key SystemKey, ModifierKeys Modifiers);

        /// <summary>
        /// ModeManager must be assigned before SetCursor runs, because SetCursor reads it; a null
        /// manager or adapter just skips the cursor update. The MouseFeedBackType argument is only
        /// stored and exposed, and has no effect on which cursor SetCursor picks.
        /// </summary>
        public BaseMode(IModeManger ModeManager,Point MousePoint, int ID, MouseFeedbackTypes MouseFeedBackType)
        {
            _modeManager = ModeManager;
            this.SetCursor(MousePoint);
            _id = ID;
            _feedBackType = MouseFeedBackType;
        }

        protected IModeManger ModeManager
        {
            get
            {
                return _modeManager;
            }
        }

        public int ID
        {
            get
            {
                return _id;
            }
        }

        public MouseFeedbackTypes MouseFeedBackType
        {
            get
            {
                return _feedBackType;
            }
        }

        /// <summary>
        /// Default is false; modes that have an editing state override this.
        /// </summary>
        public virtual bool IsInEdit
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Records the press and sets the cursor for the pressed point; this is the last cursor
        /// change until OnMouseUp clears the flag and a later move runs.
        /// </summary>
        public virtual void OnMouseDown(Point MousePoint, int ClickCount)
        {
            _isMouseDown = true;
            SetCursor(MousePoint);
        }

        public virtual void OnMouseMove(Point MousePoint)
        {
            // While a button is held the shape chosen at the press stays, even when the pointer
            // passes over other objects or handles.
            if (_isMouseDown)
            {
                return;
            }
            SetCursor(MousePoint);
        }

        /// <summary>
        /// 设置鼠标位置
        /// </summary>
        /// <param name="MousePoint"></param>
        private void SetCursor(Point MousePoint)
        {
            // Without a manager or adapter there is nowhere to set a cursor and no titler to ask,
            // so the call does nothing.
            if (ModeManager == null || ModeManager.Adapter == null)
            {
                return;
            }

            // Cases below that find nothing specific leave ModeManager.Cursor at its previous
            // value rather than resetting it.
            MouseFeedbackTypes type = ModeManager.Adapter.Titler.GetMouseFeedbackType(MousePoint.X, MousePoint.Y, 0, 0);
            switch (type)
            {
                case MouseFeedbackTypes.None:
                    ModeManager.Cursor = Cursors.Arrow;
                    break;
                case MouseFeedbackTypes.Object:
                case MouseFeedbackTypes.Handle_Move:
                    ModeManager.Cursor = Cursors.SizeAll;
                    break;
                case MouseFeedbackTypes.Handle_Rotate:
                    // Uses the application resource with that key when it exists and falls back to
                    // the hand cursor otherwise.
                    ModeManager.Cursor = Application.Current.Resources.Contains("TitlePlayerRotateCursor") ? 
                        (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor : 
                        Cursors.Hand;
                    break;
                // Scale handles pick a resize cursor from the object under the point and its
                // rotation quadrant. Across the four handle groups the cursors follow the cycle
                // NS, NWSE, WE, NESW, and each quadrant step moves one place. A top or bottom
                // handle gives NS at quadrant 0 and NWSE at quadrant 1.
                case MouseFeedbackTypes.Handle_ScaleCT:
                case MouseFeedbackTypes.Handle_ScaleCB:
                    {
                        int ObjectID = _modeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
                        // GetObject returns -1 when no object is hit; then the cursor is left
                        // unchanged, as it is for a quadrant outside 0 to 3.
                        if (ObjectID != -1)
                        {
                            int nQuadrant = _modeManager.Adapter.Titler.GetObjectRotationQuadrant(ObjectID);
                            switch (nQuadrant)
                            {
                                case 0:
                                    ModeManager.Cursor = Cursors.SizeNS;
                                    break;
                                case 1:
                                    ModeManager.Cursor = Cursors.SizeNWSE;
                                    break;
                                case 2:
                                    ModeManager.Cursor = Cursors.SizeWE;
                                    break;
                                case 3:
                                    ModeManager.Cursor = Cursors.SizeNESW;
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    }
                // Side handles start the cycle two places after the top and bottom handles: WE at
                // quadrant 0, and NS at quadrant 2.
                case MouseFeedbackTypes.Handle_ScaleLC:
                case MouseFeedbackTypes.Handle_ScaleRC:
                    {
                        int ObjectID = _modeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
                        if (ObjectID != -1)
                        {
                            int nQuadrant = _modeManager.Adapter.Titler.GetObjectRotationQuadrant(ObjectID);
                            switch (nQuadrant)
                            {
                                case 0:
                                    ModeManager.Cursor = Cursors.SizeWE;
                                    break;
                                case 1:
                                    ModeManager.Cursor = Cursors.SizeNESW;
                                    break;
                                case 2:
                                    ModeManager.Cursor = Cursors.SizeNS;
                                    break;
                                case 3:
                                    ModeManager.Cursor = Cursors.SizeNWSE;
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    }
                // The LT and RB corner handles start at NWSE; quadrant 3 wraps round to NS.
                case MouseFeedbackTypes.Handle_ScaleLT:
                case MouseFeedbackTypes.Handle_ScaleRB:
                    {
                        int ObjectID = _modeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
                        if (ObjectID != -1)
                        {
                            int nQuadrant = _modeManager.Adapter.Titler.GetObjectRotationQuadrant(ObjectID);
                            switch (nQuadrant)
                            {
                                case 0:
                                    ModeManager.Cursor = Cursors.SizeNWSE;
                                    break;
                                case 1:
                                    ModeManager.Cursor = Cursors.SizeWE;
                                    break;
                                case 2:
                                    ModeManager.Cursor = Cursors.SizeNESW;
                                    break;
                                case 3:
                                    ModeManager.Cursor = Cursors.SizeNS;
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    }
                // The RT and LB corner handles start at NESW; quadrant 1 wraps round to NS.
                case MouseFeedbackTypes.Handle_ScaleRT:
                case MouseFeedbackTypes.Handle_ScaleLB:
                    {
                        int ObjectID = _modeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
                        if (ObjectID != -1)
                        {
                            int nQuadrant = _modeManager.Adapter.Titler.GetObjectRotationQuadrant(ObjectID);
                            switch (nQuadrant)
                            {
                                case 0:
                                    ModeManager.Cursor = Cursors.SizeNESW;
                                    break;
                                case 1:
                                    ModeManager.Cursor = Cursors.SizeNS;
                                    break;
                                case 2:
                                    ModeManager.Cursor = Cursors.SizeNWSE;
                                    break;
                                case 3:
                                    ModeManager.Cursor = Cursors.SizeWE;
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    }
                case MouseFeedbackTypes.Bold:
                    ModeManager.Cursor = Cursors.Hand;
                    break;
                case MouseFeedbackTypes.CreateBox:
                    ModeManager.Cursor = Cursors.Cross;
                    break;
                // Text objects get the text cursor and media, roll and crawl objects get the move
                // cursor; any other object type, or no object, leaves the cursor unchanged.
                case MouseFeedbackTypes.Input:
                case MouseFeedbackTypes.CB_FEEDBACK_TEXT_POINTER:
                    {
                        int ObjectID = ModeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
                        if (ObjectID != -1)
                        {
                            TitlerObjectTypes ObjectType = ModeManager.Adapter.Titler.GetObjectType(ObjectID);
                            switch (ObjectType)
                            {
                                case TitlerObjectTypes.Text:
                                    ModeManager.Cursor = Cursors.IBeam;
                                    break;
                                case TitlerObjectTypes.Media:
                                    ModeManager.Cursor = Cursors.SizeAll;
                                    break;
                                case TitlerObjectTypes.Roll:
                                    ModeManager.Cursor = Cursors.SizeAll;
                                    break;
                                case TitlerObjectTypes.Crawl:
                                    ModeManager.Cursor = Cursors.SizeAll;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                // An unlisted feedback type is logged as an error and the cursor is not changed.
                default:
                    {
                        string strError = "unexpected mouse feed back type for point selection, type=" + (type);
                        ResDebug.wPrintf(RD.User, RD.Error, strError + "\n");
                    }
                    break;
            }
        }

        /// <summary>
        /// Only clears the held flag; the cursor is refreshed by the next OnMouseMove.
        /// </summary>
        public virtual void OnMouseUp(Point MousePoint)
        {
            _isMouseDown = false;
        }

        public virtual void OnKeyUp(Key Key, Key SystemKey, ModifierKeys Modifiers)
        {
        }

        public virtual void OnTextCompositionInput(string Text)
        {
        }

        /// <summary>
        /// 该模式结束
        /// </summary>
        public virtual void Exit()
        {
            // After Exit the ID property reports -1 instead of the identifier given to the
            // constructor.
            _id = -1;
        }
    }
}
