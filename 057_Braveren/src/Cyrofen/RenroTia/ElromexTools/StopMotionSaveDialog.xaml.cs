/*
 * Asks whether to save the item named by the caller and records the choice in WasCanceled and
 * DoSave, which the caller reads after the window closes.
 */
using Braveren.AppFramework.WPF;
using Cyrofen.RenroTia.ElromexTools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Cyrofen.RenroTia.ElromexTools
{
    /// <summary>
    /// Interaction logic for StopMotionSaveDialog.xaml
    /// </summary>

    public partial class StopMotionSaveDialog : BraverenWindow, IComponentConnector
    {
        bool _wasCanceled, _doSave;

        public StopMotionSaveDialog(string currentName)
        {
            InitializeComponent();
            // Gives keyboard focus to whichever button the markup marks as default, checked in the
            // order Save, DontSave, Cancel.
            if (this.Save.IsDefault)
                this.Save.Focus();
            else if (this.DontSave.IsDefault)
                this.DontSave.Focus();
            else if (this.Cancel.IsDefault)
                this.Cancel.Focus();
            // Defaults mean canceled; in this code only the two click handlers below change them,
            // so closing any other way reports a cancel.
            _wasCanceled = true;
            _doSave = false;

            TextBlock.Text = StringTranslator.GetString("ElromexTools.SaveQuestion") + " " + currentName + "?";
        }

        public bool WasCanceled { get { return _wasCanceled; } }
        public bool DoSave { get { return _doSave; } }

        void Save_Click(object sender, RoutedEventArgs e)
        {
            _wasCanceled = false;
            _doSave = true;
            this.Close();
        }

        void DontSave_Click(object sender, RoutedEventArgs e)
        {
            _wasCanceled = false;
            _doSave = false;
            this.Close();
        }
    }
}
