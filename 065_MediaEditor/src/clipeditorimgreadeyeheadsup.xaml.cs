/*
 * Heads-up control that binds its red-eye text to the first parameter of the presenter's first
 * current user operation, but only when that operation is an ImageRedEye.
 */
using System.Windows;
using System.Windows.Controls;


using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;


namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for ClipEditorImgReadEyeHeadsUp.xaml
    /// </summary>
    public partial class ClipEditorImgReadEyeHeadsUp : UserControl
    {
        public ClipEditorImgReadEyeHeadsUp()
        {
            InitializeComponent();
        }

        public bool SetImagePresenter(ImagePresenter IP)
        {
            // Cleared first, so both false returns leave no binding from an earlier presenter.
            RedEyeText.DataContext = null;

            if (IP == null)
                return false;

            // Only the first operation is looked at; any other type at index 0 leaves the text
            // unbound.
            ImageRedEye ire = IP.MyModel.CurrentUserOperations[0] as ImageRedEye;
            if (ire == null)
                return false;

            RedEyeText.DataContext = ire.Parameters[0];

            return true;
        }
    }
}
