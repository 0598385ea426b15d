namespace Braveren.AppFramework.WPF.Controls.FloatingWindow
{
    /// <summary>
    /// A model whose view can be shown in a floating window panel.
    /// </summary>
    public interface IFloatingWindowPanelModel
    {
    }
}
