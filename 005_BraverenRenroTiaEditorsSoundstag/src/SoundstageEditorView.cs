/*
 * WPF view for the soundstage editor. It creates its control on first use, makes the model the
 * control's DataContext, and answers the model's SaveAsNameRequest by showing a Save As dialog.
 * The Model setter moves that event subscription from the old model to the new one before passing
 * the value to the base view.
 */
using Braveren.RenroTia.ElromexTools;
using System.Windows;

using Braveren.AppFramework.WPF;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    public class SoundstageEditorView : EditorView
    {
        private SoundstageEditorControl _viewControl;

        #region EditorView
        public override string EstoreLink
        {
            get { return "ScoreFitter"; }
        }

        #endregion

        #region View

        public override FrameworkElement UIElement
        {
            // The control is created on first access and then reused, so the Model setter's access
            // to UIElement also creates it.
            get { return _viewControl ?? (_viewControl = new SoundstageEditorControl()); }
        }

        public override string ViewName
        {
            get { return "SoundstageEditor view"; }
        }

        public override IModel Model
        {
            get { return base.Model; }
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "SoundstageEditorView::Model::set ()"))
                {
                    SoundstageEditorModel model;

                    // Unsubscribe from native Model
                    model = Model as SoundstageEditorModel;
                    // Unsubscribing first stops a replaced model from opening dialogs through this
                    // view.
                    if (model != null)
                        model.SaveAsNameRequest -= SoundstageEditorView_SaveAsNameRequest;

                    // Set DataContext of Control
                    UIElement.DataContext = value;

                    // Subscribe to new Model
                    model = value as SoundstageEditorModel;
                    if (model != null)
                        model.SaveAsNameRequest += SoundstageEditorView_SaveAsNameRequest;

                    // Set native Model
                    base.Model = value;
                }
            }
        }

        private void SoundstageEditorView_SaveAsNameRequest(object sender, NameRequestEventArgs e)
        {
            // The dialog is pre-filled with the proposed name. e.Name is overwritten only when the
            // dialog returns true, so cancelling leaves the requested name unchanged.
            SaveAsDialog dlg = new SaveAsDialog() { NameResult = e.Name };
            if (UIElement != null)
            {
                dlg.Owner = Window.GetWindow(UIElement);
            }
            e.Result = dlg.ShowDialog();
            if (e.Result == true)
                e.Name = dlg.NameResult;
        }

        #endregion
    }
}
