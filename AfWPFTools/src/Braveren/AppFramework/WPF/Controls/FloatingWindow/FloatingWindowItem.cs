namespace Braveren.AppFramework.WPF.Controls.FloatingWindow
{
    /// <summary>
    /// A named floating window and the view it shows.
    /// </summary>
    public class FloatingWindowItem
    {
        public string Name { get; set; }

        public IView PanelView { get; set; }
    }
}
