namespace Braveren.AppFramework.WPF.Shell
{
    /// <summary>
    /// A file or folder of the shell.
    /// </summary>
    public class ShellItem
    {
        public ShellItem(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
