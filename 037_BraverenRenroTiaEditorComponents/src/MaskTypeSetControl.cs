/*
 * Code-behind for a mask type panel with create, delete, save and load buttons and a text box.
 * Create and delete clicks become a set-type command run through the timeline command sequence.
 * For Mask and Panel the editor then switches to the Shape tab. Save and load delegate to the
 * MaskEditorModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// MaskTypeSetControl.xaml 的交互逻辑
    /// </summary>
    public partial class MaskTypeSetControl : UserControl
    {
        public MaskTypeSetControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The clicked button's Name picks the type. A name other than the three listed does
        /// nothing.
        /// </summary>
        private void OnCreateButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel viewModel = DataContext as MaskEditorModel;
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }

            if (button.Name == "createShape")
            {
                SetMaskType(MaskType.Mask);
            }
            else if (button.Name == "createPanel")
            {
                SetMaskType(MaskType.Panel);
            }
            else if (button.Name == "createObj")
            {
                SetMaskType(MaskType.Obj);
            }
        }

        /// <summary>
        /// Deleting means setting the type to None through the same command path.
        /// </summary>
        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            SetMaskType(MaskType.None);
        }

        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel viewModel = DataContext as MaskEditorModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.SaveMask();
        }

        private void OnLoadButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel viewModel = DataContext as MaskEditorModel;
            if (viewModel == null)
            {
                return;
            }

            // Clip masks and track masks load through different model methods, both called with
            // true.
            if (viewModel.IsClipMask)
            {
                viewModel.LoadClipMask(true);
            }
            else
            {
                viewModel.LoadTrackMask(true);
            }
        }

        /// <summary>
        /// Returns before building a command when the model has no sequence. The command targets
        /// the model's source ObjectId and carries the enum value cast to uint. It runs through the
        /// command sequence rather than changing the model directly.
        /// </summary>
        void SetMaskType(MaskType type)
        {
            MaskEditorModel viewModel         = this.DataContext as MaskEditorModel;
            ISequence       curEditingSeqence = viewModel.Sequence;
            if (curEditingSeqence == null)
            {
                return;
            }

            ICommandRegistry hostCmdRegistry = PublicInterface.Get<ICommandRegistry>();
            var setTypeCmd = hostCmdRegistry.CreateCommand<ISequencePanelSourceCommand_SetType>();
            setTypeCmd.SetFilterSourceID(viewModel.Source.ObjectId);
            setTypeCmd.MaskType = (uint)type;
            viewModel.TimelineModel.CommandSequence.Execute(setTypeCmd);

            {
                // After the command, Mask and Panel reset the tool to None and show only the Shape
                // tab. Obj and None change nothing else.
                switch (type)
                {
                    case MaskType.Mask:
                        {
                            viewModel.ToolSelector = MaskShapeToolType.None;
                            viewModel.SwitchToTagOnly(CurMaskTabType.Shape);
                            break;
                        }
                    case MaskType.Panel:
                        {
                            viewModel.ToolSelector = MaskShapeToolType.None;
                            viewModel.SwitchToTagOnly(CurMaskTabType.Shape);
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Pressing Return clears the focused element in the text box's focus scope and drops
        /// keyboard focus, taking focus off the text box.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                TextBox textbox = sender as TextBox;
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textbox), null);
                Keyboard.Focus(null);
            }
        }
    }
}
