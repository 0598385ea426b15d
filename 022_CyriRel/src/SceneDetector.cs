using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;

namespace CyriRel
{
  #region DetectedScene
  /// <summary>
  /// Describes single detected scene.
  /// </summary>
  public class DetectedScene
  {
    private Bitmap _bmp;
    private Int32 _timestamp;
    /// <summary>
    /// Initializes a new instance of the <see cref="DetectedScene"/> class.
    /// </summary>
    /// <param name="bitmap">The bitmap.</param>
    /// <param name="timestamp">The timestamp.</param>
    public DetectedScene(Bitmap bitmap, Int32 timestamp)
    {
      // The bitmap is stored by reference; the caller that created it keeps ownership of disposing
      // it.
      _bmp = bitmap;
      _timestamp = timestamp;
    }
    /// <summary>
    /// Gets the bitmap.
    /// </summary>
    public Bitmap Bitmap
    {
      get
      {
        return _bmp;
      }
    }
    /// <summary>
    /// Gets the time stamp.
    /// </summary>
    public Int32 TimeStamp
    {
      get
      {
        return _timestamp;
      }
    }
  }
  #endregion

  /// <summary>
  /// Controls scene detector - if supported by capture device.
  /// </summary>
  public partial class SceneDetector : IDisposable
  {
    private const uint TraceComponentId = 906;
    private const uint TraceLevelError = 0;
    private const uint TraceLevelEvent = 2;

    private Boolean _isEnabled;
    // Buffer for raw bitmap:
    private unsafe Byte* destBuffer_;
    private UInt32 currentSize_;
    private unsafe SceneDetectWrp* _sceneDetector;
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SceneDetector"/> class.
    /// </summary>
    /// <param name="sceneDetector">The native scene detector.</param>
    public unsafe SceneDetector(SceneDetectWrp* sceneDetector)
    {
      // Disabled until IsEnabled is set and the driver accepts it.
      _isEnabled = false;
      destBuffer_ = null;
      currentSize_ = 0;
      _sceneDetector = sceneDetector;
      Trace(TraceLevelEvent, "SceneDetector created.\n");
    }
    #endregion
    #region IDisposable Members

    private unsafe void DisposeUnmanaged()
    {
        unsafe { 
        var pSceneDetector = _sceneDetector;
        if (pSceneDetector != null)
        {
            NativeCyriRelKernel.Release(pSceneDetector, 1);
            _sceneDetector = null;
        }
      }
      // The raw buffer came from the native allocator, so it must be returned with the matching
      // native free, after the detector is released.
      if (destBuffer_ != null) NativeCyriRelKernel.free(destBuffer_);
      // Clearing the pointer and size makes a second Dispose skip the free.
      destBuffer_ = null;
      this.currentSize_ = 0;
      Trace(TraceLevelEvent, "SceneDetector disposed.\n");
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeUnmanaged();
      }
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion


    /// <summary>
    /// Gets or sets a value indicating whether scene detector is enabled.
    /// </summary>
    public unsafe Boolean IsEnabled //Boolean
    {
      get
      {
        return _isEnabled;
      }
      set
      {
          unsafe
          {
              Int32 booleanValue = value ? 1 : 0;
              string message;
              // The cached flag changes only when the driver accepts the change, so a failed call
              // leaves the previous state.
              if (NativeCyriRelKernel.SetParameter_1(_sceneDetector, booleanValue) >= 0)
              {
                  _isEnabled = value;
                  if (_isEnabled) message = "Enabled.\n";
                  else message = "Disabled.\n";
                  Trace(TraceLevelEvent, message);
              }
              else
              {
                  Trace(TraceLevelError, "Can't enable/disable scene detector.\n");
              }
              GC.KeepAlive(this);
          }
      }
    }
    /// <summary>
    /// Forces the next scene.
    /// </summary>
    public unsafe void ForceNextScene()
    {
        int result = NativeCyriRelKernel.ExecCommand(_sceneDetector);
        if (result >= 0)
        {
            Trace(TraceLevelEvent, "New scene forced.\n");
        }
        else
        {
            // A failure is traced at event level, not error level, so error-only logs will not
            // show it.
            Trace(TraceLevelEvent, "Forcing new scene failed.\n");
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Enables the scene list file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    public unsafe void EnableSceneListFile(String fileName)
    {
            // The BSTR is freed right after the call; the driver result is ignored, so a bad file
            // name is not reported.
            char* pName = Util.ToBSTR(fileName);
            NativeCyriRelKernel.SetCaptureFile(_sceneDetector, pName);
            System.Runtime.InteropServices.Marshal.FreeBSTR((IntPtr)pName);
        GC.KeepAlive(this);
    }

    #region Tracing
    /// <summary>
    /// Performs tracing.
    /// </summary>
    /// <param name="level">Defines the tracing level.</param>
    /// <param name="message">Message to trace.</param>
    internal void Trace(uint level, string message)
    {
        DebugLog.Trace(TraceComponentId, level, message);
    }
    #endregion
  }
}
