/*
 * Declares an input-handling mode with mouse down, move and up, key down and up, and text input
 * callbacks, plus an Exit call. It also has read-only IsInEdit, ID and mouse feedback values for
 * the host to query.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    public interface IMode
    {
        void OnMouseDown(Point MousePoint, int ClickCount);
        void OnMouseMove(Point MousePoint);
        void OnMouseUp(Point MousePoint);
        void OnKeyDown(Key Key, Key SystemKey, ModifierKeys Modifiers);
        void OnKeyUp(Key Key, Key SystemKey, ModifierKeys Modifiers);
        void OnTextCompositionInput(String Text);
		void Exit();

        bool IsInEdit
        {
            get;
        }

        int ID
        {
            get;
        }
        Braveren.TaltaNia.MouseFeedbackTypes MouseFeedBackType
        {
            get;
        }
    }
}
