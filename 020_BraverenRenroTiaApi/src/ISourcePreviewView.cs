/*
 * Extends the generic preview view with a timeline insert command, a timeline enable flag and a
 * data callback.
 */
namespace Braveren.RenroTia.Api
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using Braveren.TaltaNia;

    public interface ISourcePreviewView : IGenericPreviewView
    {
        ICommand InsertToTimelineCommand { get; set; }
        bool IsTimelineEnabled { get; set; }

        /// <summary>
        /// Write-only: the view is handed a callback that takes an IDataObject.
        /// </summary>
        Action<IDataObject> GetSourcePreviewData { set; }
    }
}
