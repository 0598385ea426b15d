using System;
using System.Security;

namespace CyriRel
{
  #region Event arguments
  /// <summary>
  /// Provides the data for new capture mode event.
  /// </summary>
  public class ModeEventArgs : IDisposable
  {
    private Int32 _mode;
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ModeEventArgs"/> class.
    /// </summary>
    /// <param name="mode">The mode.</param>
    public ModeEventArgs(Int32 mode)
    {
      _mode = mode;
    }
    #endregion
    #region IDisposable Members

    /// <summary>
    /// Holds only an integer, so there is nothing to release.
    /// </summary>
    void DisposeUnmanaged()
    {
      // Nothing yet to dispose.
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
    #endregion IDisposable Members

    /// <summary>
    /// Gets new capture mode.
    /// </summary>
    public Int32 Mode // DWord
    {
      get { return _mode; }
    }
  }
  #endregion
  /// <summary>
  /// Controls capture device.
  /// </summary>
  public class DeviceControl : IDisposable
  {
    private const uint TraceComponentId = 904;
    private const uint TraceLevelError = 0;
    private const uint TraceLevelEvent = 2;

    /// <summary>
    /// These command codes are passed straight to SetCaptureMode; the driver defines their meaning,
    /// so they must not be renumbered.
    /// </summary>
    private const Int32 CaptureModePlay = 4296;
    private const Int32 CaptureModeStop = 4297;
    private const Int32 CaptureModePause = 4298;
    private const Int32 CaptureModeStepForward = 4304;
    private const Int32 CaptureModeStepBack = 4905;
    private const Int32 CaptureModeReversePlay = 5035;

    private TimeCode _timeCode;
    private unsafe DeviceControlWrp* _deviceControl;
    private void DisposeUnmanaged()
    {
      // The pointer is cleared before Release, so a repeated Dispose does not release it again.
      Trace(TraceLevelEvent, "DeviceControl disposed.\n");
      unsafe {
          var pDeviceControl = _deviceControl;
          if (pDeviceControl != null)
          {
              _deviceControl = null;
              NativeCyriRelKernel.Release(pDeviceControl, 1);
          }
      }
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

    /// <summary>
    /// Sets the mode of capture device.
    /// </summary>
    public unsafe Int32 Mode //Long
    {
      set
      {
        unsafe { 
          // The driver result is discarded here; use the command methods below when success
          // matters.
          NativeCyriRelKernel.SetCaptureMode(_deviceControl, value);  }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Gets the current time code.
    /// </summary>
    /// <value>The timecode.</value>
    public TimeCode Timecode
    {
      get
      { 
         // This is the instance created in the constructor; nothing shown updates it from the
         // device.
         return _timeCode;
      }
    }
    #region Simple commands for capture device
    /// <summary>
    /// Plays.
    /// </summary>
    public unsafe Boolean Play() //Boolean
    {
      // A negative HRESULT counts as failure; any non-negative value, including informational
      // codes, counts as success.
      Boolean success = NativeCyriRelKernel.SetCaptureMode(_deviceControl, CaptureModePlay) >= 0;
      if (success)
      {
        Trace(TraceLevelEvent, "Playing.\n");
      }
      else
      {
        Trace(TraceLevelError, "Playing failed.\n");
      }
      GC.KeepAlive(this);
      return success;
    }
    /// <summary>
    /// Reverses the play.
    /// </summary>
    public unsafe Boolean ReversePlay() //Boolean
    {
      Boolean success = NativeCyriRelKernel.SetCaptureMode(_deviceControl, CaptureModeReversePlay) >= 0;
      if (success)
      {
        Trace(TraceLevelEvent, "ReversePlaying.\n");
      }
      else
      {
        Trace(TraceLevelError, "ReversePlaying failed.\n");
      }
      GC.KeepAlive(this);
      return success;
    }
    /// <summary>
    /// Pauses.
    /// </summary>
    /// <returns></returns>
    public unsafe Boolean Pause() //Boolean
    {
      Boolean success = NativeCyriRelKernel.SetCaptureMode(_deviceControl, CaptureModePause) >= 0;
      if (success)
      {
        Trace(TraceLevelEvent, "Pause.\n");
      }
      else
      {
        Trace(TraceLevelError, "Pausing failed.\n");
      }
      GC.KeepAlive(this);
      return success;
    }
    /// <summary>
    /// Stops.
    /// </summary>
    public unsafe Boolean Stop() //Boolean
    {
      Int32 result = NativeCyriRelKernel.SetCaptureMode(_deviceControl, CaptureModeStop);
      Boolean success = result >= 0;
      if (success)
      {
        Trace(TraceLevelEvent, "Stoped.\n");
      }
      else
      {
        // Only Stop logs the raw HRESULT, as hexadecimal, to help diagnose failures.
        Trace(TraceLevelError, "Stoping failed. HRESULT = 0x" + String.Format("{0:X}", result) + "\n");
      }
      GC.KeepAlive(this);
      return success;
    }
    /// <summary>
    /// Steps forward.
    /// </summary>
    public unsafe Boolean StepForward() //Boolean
    {
      Boolean success = NativeCyriRelKernel.SetCaptureMode(_deviceControl, CaptureModeStepForward) >= 0;
      if (success)
      {
        Trace(TraceLevelEvent, "StepForward.\n");
      }
      else
      {
        Trace(TraceLevelError, "StepForward failed.\n");
      }
      GC.KeepAlive(this);
      return success;
    }
    /// <summary>
    /// Steps back.
    /// </summary>
    public unsafe Boolean StepBack() //Boolean
    {
      Boolean success = NativeCyriRelKernel.SetCaptureMode(_deviceControl, CaptureModeStepBack) >= 0;
      if (success)
      {
        Trace(TraceLevelEvent, "StepBack.\n");
      }
      else
      {
        Trace(TraceLevelError, "StepBack failed.\n");
      }
      GC.KeepAlive(this);
      return success;
    }
    #endregion
    internal unsafe DeviceControl(DeviceControlWrp* deviceControl)
    {
      _deviceControl = deviceControl;
      // Starts with an empty timecode at the default 30 fps system.
      _timeCode = new TimeCode();
      Trace(TraceLevelEvent, "DeviceControl created.\n");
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
