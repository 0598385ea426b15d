/*
 * Code-behind for the voice-over user control. When keyboard focus leaves the file-name text box
 * and the box is empty, it asks the VoiceOverView data context to restore its default file name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for VoiceOverControl.xaml
    /// </summary>
    public partial class VoiceOverControl : UserControl
    {
        public VoiceOverControl()
        {
            InitializeComponent();
        }

        private void NewFileNameTextBlockIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BraverenTextBox textBox = sender as BraverenTextBox;
            if (textBox == null) return;

            // The event fires both when focus enters and when it leaves, so only the loss of focus
            // goes on.
            if (textBox.IsKeyboardFocusWithin) return;

            var viewModel = DataContext as VoiceOverView;
            // Emptiness is read from the named NewFileNameTextBlock element, not from the sender.
            if (viewModel != null && String.IsNullOrEmpty(NewFileNameTextBlock.Text))
                viewModel.SetDefaultFileName();
        }
    }
}
