/*
 * Wraps a native preview control pointer. Each setter passes the new value to the native side and
 * stores it only when the call returns a non-negative result. Dispose releases the pointer once.
 */
using System;

namespace CyriRel
{
  /// <summary>
  /// Controls the preview of a capture device: the window it shows in and whether audio is heard.
  /// </summary>
  public class PreviewControl : IDisposable
  {
    private unsafe PreviewControlWrp* _previewControl;
    private IntPtr _ownerWnd;
    private bool _useAudioPreview;

    internal unsafe PreviewControl(PreviewControlWrp* previewControl)
    {
      _previewControl = previewControl;
    }

    public unsafe IntPtr OwnerWnd
    {
      get { return _ownerWnd; }
      set
      {
        // A failed call leaves the old handle in place, so the getter reports the last window the
        // native side accepted.
        if (NativeMethods.PreviewControlWrp_SetOwnerWindow(_previewControl, value) >= 0)
        {
          _ownerWnd = value;
        }
        // Keeps this instance reachable until the native call has returned.
        GC.KeepAlive(this);
      }
    }

    public unsafe bool UseAudioPreview
    {
      get { return _useAudioPreview; }
      set
      {
        // The bool is passed to the native side as 1 or 0.
        if (NativeMethods.PreviewControlWrp_SetAudioPreview(_previewControl, value ? 1 : 0) >= 0)
        {
          _useAudioPreview = value;
        }
        GC.KeepAlive(this);
      }
    }

    public unsafe void Dispose()
    {
      // Nulling the pointer after Release makes a second Dispose do nothing.
      if (_previewControl != null)
      {
        NativeCyriRelKernel.Release(_previewControl, 1);
        _previewControl = null;
      }
      GC.KeepAlive(this);
    }
  }
}
