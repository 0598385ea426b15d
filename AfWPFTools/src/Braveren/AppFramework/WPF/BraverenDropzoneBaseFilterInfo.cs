
namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// One effect a drop zone lists: its name, the command that deletes it and its index in the
    /// drop zone's effect list (the command's parameter).
    /// </summary>
    public class BraverenDropzoneBaseFilterInfo
    {
        public string Name { get; set; }

        public System.Windows.Input.ICommand DeleteCommand { get; set; }

        public int Index { get; set; }
    }
}
