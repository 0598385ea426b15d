#region Using directives

using System;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Text box of one time code field: takes digits only, as many as MaxNumber has, typing over
    /// the digit at the caret, and hands the focus on to its left and right neighbours.
    /// </summary>
    public class NumbersOnlyTextBox : TextBox
    {
        private int _maxNumber = 99;

        public NumbersOnlyTextBox()
        {
            MaxLength = InputsCount;
        }

        public NumbersOnlyTextBox LeftTexBox { get; set; }

        public NumbersOnlyTextBox RightTexBox { get; set; }

        public int MaxNumber
        {
            get { return _maxNumber; }
            set
            {
                _maxNumber = value;
                MaxLength = InputsCount;
            }
        }

        /// <summary>
        /// Number of digits the box takes: the digits of MaxNumber.
        /// </summary>
        public int InputsCount
        {
            get { return Math.Abs(_maxNumber).ToString().Length; }
        }

        /// <summary>
        /// True while no digit stands in the box.
        /// </summary>
        public bool IsInDefaultState
        {
            get { return string.IsNullOrEmpty(Text); }
        }

        public int Value
        {
            get
            {
                int value;
                int.TryParse(Text, out value);
                return value;
            }
            set { Text = value.ToString("D" + InputsCount); }
        }

        public void ResetToDefaultDigits()
        {
            Value = 0;
        }

        public void JumpToRightTextBox()
        {
            if (RightTexBox != null)
            {
                RightTexBox.Focus();
                RightTexBox.CaretIndex = 0;
            }
        }

        public void JumpToLeftTextBox()
        {
            if (LeftTexBox != null)
            {
                LeftTexBox.Focus();
                LeftTexBox.CaretIndex = LeftTexBox.Text.Length;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }

            // A full box types over the digit at the caret.
            int caret = CaretIndex;
            if (e.Text.Length == 1 && SelectionLength == 0 && Text.Length >= InputsCount && caret < Text.Length)
            {
                e.Handled = true;
                Text = Text.Remove(caret, 1).Insert(caret, e.Text);
                CaretIndex = caret + 1;
                return;
            }

            base.OnPreviewTextInput(e);
        }
    }
}
