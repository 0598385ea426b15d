/*
 * Handles mouse and keyboard input for editing text layers in a title. It tracks whether a text
 * layer is in edit mode, which a single click on a text object enters. Inside edit mode, clicks
 * and drags move the cursor and build a letter selection, double and triple clicks select a word
 * or all letters, and keys move the cursor, delete text or leave the mode. Typed text goes
 * straight to the titler and is marked as changed, and pending changes become one edit command
 * when Ctrl is held with a key or 500 ms after the last key release.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Braveren.AppFramework;    // ResDebug
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class TextMode : BaseMode, ITextMode
    {
        /// <summary>
        /// Backs IsInEdit and gates cursor moves, drag selection and all key handling.
        /// </summary>
        bool _isEditModeOn;

        bool _isMouseDown;
        /// <summary>
        /// Press point; a drag is measured from here to the current pointer.
        /// </summary>
        Point _mouseDown;
        /// <summary>
        /// Set by any move while pressed, so a release only sends a final selection after an actual
        /// drag.
        /// </summary>
        bool _hasMouseMoved;

        /// <summary>
        /// Pending-edit flag; set on insert, delete or TextChanged and cleared only after a
        /// successful commit.
        /// </summary>
        bool _textChanged;

        /// <summary>
        /// Created on the first key release and reused; each release restarts it.
        /// </summary>
        DispatcherTimer _commitTimer;

        public TextMode(IModeManger ModeManager, Point MousePoint, int ID, MouseFeedbackTypes MouseFeedBackType, bool EnterEditMode) : base(ModeManager, MousePoint, ID, MouseFeedBackType)
        {
            if (EnterEditMode)
            {
                GotoEditMode(ID);
            }
        }

        void GotoEditMode(int ID)
        {
            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // Asks the titler to enter edit mode only when a different input is selected; if this
            // ID is already the selected input, only the local flag is set.
            if (ModeManager.Adapter.Titler.GetSelectedInputId() != ID)
            {
                ModeManager.Adapter.Titler.TextLayer_EnterTextEditMode(ID);
            }
            ResDebug.wPrintf(RD.User, RD.Info, "enter text edit mode\n");
            _isEditModeOn = true;
        }

        public override Boolean IsInEdit
        {
            get {return _isEditModeOn;}
        }

        public override void OnMouseDown(Point MousePoint, int ClickCount)
        {
            base.OnMouseDown(MousePoint, ClickCount);

            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // ClickCount 2 selects a word and 3 or more select all letters; neither records a
            // press, so no drag follows.
            if (ClickCount == 2)
            {
                ISelectTextLayerWordTitleCommand selWordCmd = ModeManager.CreateTitleCommand<ISelectTextLayerWordTitleCommand>();
                if ((object)selWordCmd == null)
                {
                    return;
                }
                ModeManager.CommandSequence.Execute(selWordCmd);
                return;
            }
            else if (ClickCount > 2)
            {
                int letters = ModeManager.Adapter.Titler.TextLayer_GetLetterCount();

                ISelectTextLayerTextTitleCommand selTextCmd = ModeManager.CreateTitleCommand<ISelectTextLayerTextTitleCommand>();
                if ((object)selTextCmd == null)
                {
                    return;
                }

                // Selects from letter 0 across the whole letter count, e.g. 12 letters gives start
                // 0, count 12.
                selTextCmd.SelectStart = 0;
                selTextCmd.SelectCount = letters;
                ModeManager.CommandSequence.Execute(selTextCmd);

                return;
            }

            _isMouseDown = true;
            _hasMouseMoved = false;
            _mouseDown = MousePoint;

            ResDebug.wPrintf(RD.User, RD.Info, "text layer: mouse down, edit mode = " + _isEditModeOn.ToString() + "\n");

            // Exactly Ctrl or exactly Shift; with both held this is false, unlike the bitmask test
            // in OnKeyDown.
            bool toggleSel = Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift;
            int objId = ModeManager.Adapter.Titler.GetObject(MousePoint.X, MousePoint.Y);
            if (_isEditModeOn)
            {
                IMoveTextLayerCursorTitleCommand curCmd = ModeManager.CreateTitleCommand<IMoveTextLayerCursorTitleCommand>();
                if ((object)curCmd == null)
                {
                    return;
                }

                // In edit mode the click places the cursor at the pointer, extending the selection
                // when the modifier is held.
                curCmd.DoSelect = toggleSel;
                curCmd.CursorMoveType = CursorMoveTypes.MousePosition;
                ModeManager.CommandSequence.Execute(curCmd);
            }
            else
            {
                if (toggleSel)
                {
                    // Outside edit mode a modifier click toggles the object at the point without
                    // entering edit mode.
                    ISelectRegionTitleCommand selectCmd = ModeManager.CreateTitleCommand<ISelectRegionTitleCommand>();
                    if ((object)selectCmd == null)
                    {
                        return;
                    }

                    selectCmd.Left = MousePoint.X;
                    selectCmd.Top = MousePoint.Y;
                    selectCmd.Width = 0.0;
                    selectCmd.Height = 0.0;
                    selectCmd.Toggle = true;
                    if (toggleSel)
                    {
                        selectCmd.Toggle = true;
                    }
                    ModeManager.CommandSequence.Execute(selectCmd);
                }
                else if (objId != -1 && ModeManager.Adapter.Titler.GetObjectType(objId) == TitlerObjectTypes.Text)
                {
                    // Edit mode is entered for the object actually under the cursor, which can
                    // differ from the ID given at construction.
                    if (!toggleSel)
                    {
                        GotoEditMode(objId);
                    }
                }
            }
        }

        public override void OnMouseMove(Point MousePoint)
        {
            base.OnMouseMove(MousePoint);
            if (_isMouseDown)
            {
                _hasMouseMoved = true;
                // Each move sends a simulated selection; the release sends it again for real.
                SelectText(MousePoint, true);
            }
        }

        void SelectText(Point MousePoint, bool Simulate)
        {
            if (_isMouseDown && _isEditModeOn)
            {
                double width = MousePoint.X - _mouseDown.X;
                double height = MousePoint.Y - _mouseDown.Y;

                if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
                {
                    return;
                }

                // Width and height keep their sign, so a drag up or left passes a negative extent;
                // only a TextLayerCenterHandle result produces a selection.
                MouseFeedbackTypes mouseFeed = ModeManager.Adapter.Titler.GetMouseFeedbackType(_mouseDown.X, _mouseDown.Y, width, height);
                if (mouseFeed == MouseFeedbackTypes.TextLayerCenterHandle)
                {
                    int count = ModeManager.Adapter.Titler.GetInputCount();
                    int start = ModeManager.Adapter.Titler.GetInputStart();

                    // A backward drag can report a negative count, so the start moves to the end:
                    // start 10 and count -4 give end 6, and the selection becomes start 6, count
                    // 4.
                    int end = start + count;
                    if (end < start)
                    {
                        start = end;
                        count = Math.Abs(count);
                    }
                    ISelectTextLayerTextTitleCommand selTextCmd = ModeManager.CreateTitleCommand<ISelectTextLayerTextTitleCommand>();
                    if ((object)selTextCmd == null)
                    {
                        return;
                    }

                    selTextCmd.SelectStart = start;
                    selTextCmd.SelectCount = count;

                    selTextCmd.Simulate = Simulate;
                    // Simulated selections run asynchronously with a seek on completion; the final
                    // one on release runs synchronously.
                    if (Simulate)
                    {
                        ModeManager.CommandSequence.ExecuteAsync(selTextCmd, OnSelectCmdDone, null);
                    }
                    else
                    {
                        ModeManager.CommandSequence.Execute(selTextCmd);
                    }
                }
            }
        }

        void OnSelectCmdDone(IAsyncResult ar)
        {
            ModeManager.Adapter.Titler.RequestSeek();
        }

        public override void OnMouseUp(Point MousePoint)
        {
            base.OnMouseUp(MousePoint);
            // A release without a matching press in this mode only resets the move flag.
            if (!_isMouseDown)
            {
                _hasMouseMoved = false;
                return;
            }
            
            if (_hasMouseMoved)
            {
                SelectText(MousePoint, false);
            }

            _hasMouseMoved = false;   
            _isMouseDown = false;
        }

        public override void OnKeyDown(Key Key, Key SystemKey, ModifierKeys Modifiers)
        {
            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // No selected input means no text layer is active, so keys are dropped before the
            // edit-mode check.
            if (ModeManager.Adapter.Titler.GetSelectedInputId() == -1)
            {
                //    This was getting triggered when off title
                ResDebug.wPrintf(RD.User, RD.Info, "text mode: key down ignored, no input selected\n");
                return;
            }
            
            if (!_isEditModeOn)
            {
                return;
            }
            
            // Bitmask tests, so Shift and Ctrl are detected even when other modifiers are held
            // too.
            bool shift  = (Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            bool ctrl   = (Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            
            if (Key == Key.Up || Key == Key.Down || Key == Key.Left || Key == Key.Right || Key == Key.End || Key == Key.Home)
            {
                IMoveTextLayerCursorTitleCommand curCmd = ModeManager.CreateTitleCommand<IMoveTextLayerCursorTitleCommand>();
                if ((object)curCmd == null)
                {
                    return;
                }
                // Shift extends the selection while moving; Ctrl makes Left and Right jump by
                // words.
                curCmd.DoSelect = shift;

                if (Key == Key.Up)
                {
                    curCmd.CursorMoveType = CursorMoveTypes.UpLine;
                }
                else if (Key == Key.Down)
                {
                    curCmd.CursorMoveType = CursorMoveTypes.DownLine;
                }
                else if (Key == Key.Left)
                {
                    if (ctrl)
                    {
                        curCmd.CursorMoveType = CursorMoveTypes.LeftWord;
                    }
                    else
                    {
                        curCmd.CursorMoveType = CursorMoveTypes.LeftLetter;
                    }
                }
                else if (Key == Key.Right)
                {
                    if (ctrl)
                    {
                        curCmd.CursorMoveType = CursorMoveTypes.RightWord;
                    }
                    else
                    {
                        curCmd.CursorMoveType = CursorMoveTypes.RightLetter;
                    }
                }
                else if (Key == Key.End)
                {
                    curCmd.CursorMoveType = CursorMoveTypes.EndOfLine;
                }
                else if (Key == Key.Home)
                {
                    curCmd.CursorMoveType = CursorMoveTypes.StartOfLine;
                }
                else
                {
                    string msg = "unexpected key type (" + Key.ToString() + ") received in key down for text layer edit mode";
                    ResDebug.wPrintf(RD.User, RD.Error, msg + "\n");
                    return;
                }

                ModeManager.CommandSequence.Execute(curCmd);
            }
            else if (Key == Key.Back || Key == Key.Delete)
            {
                // Marked before deleting, so the next timer or Ctrl commit includes the deletion.
                _textChanged = true;

                // An existing selection is deleted as a whole for either key; otherwise Back
                // removes the letter left of the cursor and Delete the one to the right.
                if (ModeManager.Adapter.Titler.TextLayer_GetSelectCount() > 0)
                {
                    ModeManager.Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Selected);
                }
                else if (Key == Key.Back)
                {
                    ModeManager.Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Left);
                }
                else
                {
                    ModeManager.Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Right);
                }
            }
            else if (Key == Key.Escape)
            {
                // Escape leaves edit mode through Exit without committing; _textChanged stays set,
                // so a later commit still sends the edits.
                Exit();
            }
            else if (ctrl)
            {
                // Any other key with Ctrl held commits pending edits immediately.
                CommitTextEdits();
            }
        }

        public override void OnKeyUp(Key Key, Key SystemKey, ModifierKeys Modifiers)
        {
            // Debounce: each release restarts a 500 ms timer, so releases at 0 ms and 300 ms lead
            // to a single commit at about 800 ms. This runs regardless of edit mode, and
            // CommitTextEdits does nothing when no edits are pending.
            if (_commitTimer == null)
            {
                _commitTimer = new DispatcherTimer();
                _commitTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                _commitTimer.Tick += OnTicked;
            }
            _commitTimer.Stop();
            _commitTimer.Start();
        }

        void OnTicked(object sender, EventArgs e)
        {
            // Stopped first so the timer fires once per burst of key releases.
            _commitTimer.Stop();
            CommitTextEdits();
        }

        public override void OnTextCompositionInput(string Text)
        {
            base.OnTextCompositionInput(Text);

            if (Text == null)
            {
                return;
            }

            if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
            {
                return;
            }

            // Flagged before the backspace check, so a backspace character still marks the text as
            // changed.
            _textChanged = true;

            // Backspace arrives here as its control character; the deletion itself is done in
            // OnKeyDown.
            if (Text == "\x8")
            {
                //  handled by key down
                return;
            }

            ResDebug.wPrintf(RD.User, RD.Info, "TextInput::OnTextCompositionInput: inlay text input = " + Text + "\n");
            // The last argument is whether letters are currently selected.
            ModeManager.Adapter.Titler.TextLayer_InsertText(Text, -1, -1, 0, false, ModeManager.Adapter.Titler.TextLayer_GetSelectCount() > 0);
        }

        public void TextChanged()
        {
            // Lets other code mark edits as pending so the next commit sends them.
            _textChanged = true;
        }

        public void CommitTextEdits()
        {
            // Nothing is sent while no edits are pending; if the command cannot be created the
            // flag stays set, so a later commit retries.
            if (_textChanged && (object)ModeManager != null)
            {
                IEditTextLayerTextTitleCommand commitTextCmd = ModeManager.CreateTitleCommand<IEditTextLayerTextTitleCommand>();
                if ((object)commitTextCmd == null)
                {
                    return;
                }

                ModeManager.CommandSequence.Execute(commitTextCmd);
                _textChanged = false;
            }
        }

        public override void Exit()
        {
            base.Exit();

            // The flag is cleared before the adapter check, so IsInEdit reports false even when
            // the titler cannot be told.
            if (_isEditModeOn)
            {
                _isEditModeOn = false;
                if ((object)ModeManager == null || (object)ModeManager.Adapter == null)
                {
                    return;
                }
                ModeManager.Adapter.Titler.TextLayer_ExitTextEditMode();
            }
        }
    }
}
