/*
 * Carries a progress value and a text for progress events; both properties are set only by the
 * constructor.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  public class WatchFolderEditorProgressEventArgs : EventArgs
  {
    public WatchFolderEditorProgressEventArgs(double progress, string progressText)
    {
      Progress = progress;
      ProgressText = progressText;
    }

    public double Progress { get; private set; }
    public string ProgressText { get; private set; }
  }
}
