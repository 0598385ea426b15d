/*
 * Code-behind for a user control: it builds its markup-defined content, writes debug trace lines
 * when loaded and unloaded, and sets the heads-up element's position both on control load and
 * again when the main canvas loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace MediaEditor
{
    public partial class ClipEditorImgControl : UserControl
    {
        public ClipEditorImgControl()
        {
            // Must run first so that named elements such as HeadsUp exist before the load handlers
            // use them.
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ResDebug.wPrintf(RD.User, RD.UIMessage, "ClipEditorImgControl::OnLoaded\n");
            HeadsUp.InitPosition(10);
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ResDebug.wPrintf(RD.User, RD.UIMessage, "ClipEditorImgControl::OnUnloaded\n");
        }

        private void MainCanvasLoaded(object sender, RoutedEventArgs args)
        {
            HeadsUp.InitPosition(30);
        }

        private void EffectLib_MouseLeave(object sender, MouseEventArgs e)
        {
        }
    }
}
