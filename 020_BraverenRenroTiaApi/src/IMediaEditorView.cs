using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Adds view specific methods and events for a media editor view
    /// </summary>
    public interface IMediaEditorView
    {
        /// <summary>
        /// Write-only top control type.
        /// </summary>
        MediaEditor_TopControlType TopControlType { set; }
    }
}
