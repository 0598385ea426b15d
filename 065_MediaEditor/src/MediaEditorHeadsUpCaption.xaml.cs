/*
 * A caption editor. Setting Caption updates the stored value and the text box. Escape restores the
 * last committed caption, and Return commits the typed text and raises CaptionEntered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MediaEditor
{
    public partial class MediaEditorHeadsUpCaption : UserControl
    {
        private string _LastCaption = string.Empty;
        public string Caption
        {
            get { return _LastCaption; }
            set
            {
                // The text box is written only when the value differs, so assigning the current
                // caption again does not discard text the user is editing.
                if (_LastCaption != value)
                {
                    _LastCaption = value;
                    tbCaption.Text = _LastCaption; 
                }
            }
        }
		public event EventHandler CaptionEntered;

        public MediaEditorHeadsUpCaption()
        {
            InitializeComponent();
        }

        void OnCaptionKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
	        {
                // Focus moves to the control itself and away from the text box, which ends the
                // edit.
                Keyboard.Focus(this);
                tbCaption.Text = _LastCaption;
                return;
	        }		
            if (e.Key == Key.Return)
	        {
                Keyboard.Focus(this);
                // The caption is committed here directly rather than through the Caption setter,
                // so the text box is not rewritten and CaptionEntered fires even when the text is
                // unchanged.
                _LastCaption = tbCaption.Text;
                if (CaptionEntered != null)
		        {
                    CaptionEntered(this, new EventArgs());
		        }
	        }
        }
    }
}
