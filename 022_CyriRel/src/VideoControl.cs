using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;


namespace CyriRel
{
    /// <summary>
    /// Describes available video source.
    /// </summary>
  public class VideoSourceInfo : IDisposable
  {
    private String _name; // BSTR
    private Int32 _type; // Dword
    private Int32 _typeIndex; // Dword
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="VideoSourceInfo"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="type">The type.</param>
    /// <param name="typeIndex">The type index.</param>
    public VideoSourceInfo(string name, Int32 type, Int32 typeIndex)
    {
      _name = name;
      _type = type;
      _typeIndex = typeIndex;
    }
    #endregion
    #region IDisposable Members

    /// <summary>
    /// No native state is held, so Dispose only exists to satisfy IDisposable.
    /// </summary>
    void DisposeUnmanaged()
    {
      // Nothing to do, currently.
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
    /// Gets name of video source.
    /// </summary>
    public string Name
    {
      get { return _name; }
    }
    /// <summary>
    /// Gets type of video source.
    /// </summary>
    public Int32 Type //Dword
    {
      get { return _type; }
    }
    /// <summary>
    /// Gets the index of video source type.
    /// </summary>
    public Int32 TypeIndex //Dword
    {
      get { return _typeIndex; }
    }

    #region Equality

    /// <summary>
    /// Determines whether the specified System.Object is equal to the source
    /// defined in this instance.
    /// </summary>
    /// <param name="obj">Object to match.</param>
    /// <returns></returns>
    public override Boolean Equals(Object obj) //Boolean
    {
      VideoSourceInfo anotherSource = null;
      if (obj == null)
      {
        return false;
      }
      else if (obj.GetType() != GetType())
      {
        return false;
      }
      anotherSource = (VideoSourceInfo)obj;
      // Equality compares name, type and type index together; two sources with the same name but
      // different index are distinct.
      return (anotherSource._name == _name) 
        && (anotherSource._type == _type) 
        && (anotherSource._typeIndex == _typeIndex);
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="T:System.Object"/>.
    /// </returns>
    public override Int32 GetHashCode() //Dword
    {
      // Combining with OR keeps equal objects equal in hash but sets many bits, so collisions are
      // frequent. A null name throws here.
      return _name.GetHashCode() | _type.GetHashCode() | _typeIndex.GetHashCode();
    }
    #endregion

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return _name;
    }
  }
  /// <summary>
  /// Represents video source on capture device.
  /// </summary>
  public partial class VideoControl : IDisposable
  {
    private const uint TraceComponentId = 907;
    private const uint TraceLevelEvent = 2;

    private unsafe VideoControlWrp* _videoControl;
    private VideoSourceInfo _currentVideoSource;
    private VideoParameter _brightness, _colorSaturation, _contrast,
      _sharpness, _hue, _cropTop, _cropBottom, _cropLeft, _cropRight;

    private unsafe void DisposeUnmanaged()
    {
      // The pointer is reset before Release, so disposing twice releases it only once.
      var pVideoControl = _videoControl;
      if (pVideoControl != null)
      {
        _videoControl = null;
        NativeCyriRelKernel.Release(pVideoControl, 1);
      }
      Trace(TraceLevelEvent, "VideoControl disposed.\n");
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
    /// Gets the active video source.
    /// </summary>
    public unsafe VideoSourceInfo CurrentVideoSource
    {
      get
      {
        // The source is read from the driver only once and then cached; later changes made outside
        // this wrapper are not seen.
        if (_currentVideoSource == null)
        {
          _currentVideoSource = GetCurrentVideoSource();
        }

        return _currentVideoSource;
      }
      set
      {
        // Setting null clears the cache without touching the driver, so the next get re-reads the
        // driver's current input.
        if (!Object.Equals(_currentVideoSource, value))
        {
          _currentVideoSource = value;
          if (value != null)
          {
              // The return value of the native call is ignored, so the cached source is updated
              // even if switching inputs fails.
              NativeCyriRelKernel.SetVideoInput_1(_videoControl, 
                  value.Type, 
                  value.TypeIndex);
          }
        }
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Gets the video sources.
    /// </summary>
    public IEnumerable<VideoSourceInfo> GetVideoSources()
    {
      List<VideoSourceInfo> list = null;
      list = new List<VideoSourceInfo>();
      for (int I = 0; I < VideoSourceCount; I++)
      {
        list.Add(GetVideoSource(I));
      }
      return list;
    }


    #region Video Parameters
    /// <summary>
    /// Gets video brightness.
    /// </summary>
    public unsafe VideoParameter Brightness
    {
      // Each video parameter is created lazily once, then refreshed on every get.
      get
      {
        if (_brightness == null)
        {
          Guid brightnessGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoBrightness);
          _brightness = new VideoParameter(brightnessGuid, _videoControl);
        }
        _brightness.Refresh();
        return _brightness;
      }
    }

    /// <summary>
    /// Gets video contrast.
    /// </summary>
    public unsafe VideoParameter Contrast
    {
      get
      {
        if (_contrast == null)
        {
          Guid contrastGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoContrast);
          _contrast = new VideoParameter(contrastGuid, _videoControl);
        }
        _contrast.Refresh();
        return _contrast;
      }
    }
    /// <summary>
    /// Gets video sharpness.
    /// </summary>
    public unsafe VideoParameter Sharpness
    {
      get
      {
        if (_sharpness == null)
        {
          Guid sharpnessGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoSharpness);
          _sharpness = new VideoParameter(sharpnessGuid, _videoControl);
        }
        _sharpness.Refresh();
        return _sharpness;
      }
    }
    /// <summary>
    /// Gets video hue.
    /// </summary>
    public unsafe VideoParameter Hue
    {
      get
      {
        if (_hue == null)
        {
          Guid hueGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoHue);
          _hue = new VideoParameter(hueGuid, _videoControl);
        }
        _hue.Refresh();
        return _hue;
      }
    }
    /// <summary>
    /// Gets video color saturation.
    /// </summary>
    public unsafe VideoParameter ColorSaturation
    {
      get
      {
        if (_colorSaturation == null)
        {
          Guid colorSaturationGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoSaturation);
          _colorSaturation = new VideoParameter(colorSaturationGuid, _videoControl);
        }
        _colorSaturation.Refresh();
        return _colorSaturation;
      }
    }
    /// <summary>
    /// Gets video crop top.
    /// </summary>
    public unsafe VideoParameter CropTop
    {
      get
      {
        if (_cropTop == null)
        {
          Guid cropTopGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoCropTop);
          _cropTop = new VideoParameter(cropTopGuid, _videoControl);
        }
        _cropTop.Refresh();
        return _cropTop;
      }
    }
    /// <summary>
    /// Gets video crop bottom.
    /// </summary>
    public unsafe VideoParameter CropBottom
    {
      get
      {
        if (_cropBottom == null)
        {
          Guid cropBottomGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoCropBottom);
          _cropBottom = new VideoParameter(cropBottomGuid, _videoControl);
        }
        _cropBottom.Refresh();
        return _cropBottom;
      }
    }
    /// <summary>
    /// Gets video crop left.
    /// </summary>
    public unsafe VideoParameter CropLeft
    {
      get
      {
        if (_cropLeft == null)
        {
          Guid cropLeftGuid = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoCropLeft);
          _cropLeft = new VideoParameter(cropLeftGuid, _videoControl);
        }
        _cropLeft.Refresh();
        return _cropLeft;
      }
    }
    /// <summary>
    /// Gets video crop right.
    /// </summary>
    public unsafe VideoParameter CropRight
    {
      get
      {
        if (_cropRight == null)
        {
          Guid cropRight = Util.FromGUID(NativeCyriRelKernel.PRMID_VideoCropRight);
          _cropRight = new VideoParameter(cropRight, _videoControl);
        }
        _cropRight.Refresh();
        return _cropRight;
      }
    }
    #endregion Video Parameters

    internal unsafe VideoControl(VideoControlWrp* videoControl)
    {
      _videoControl = videoControl;
      Trace(TraceLevelEvent, "VideoControl created.\n");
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
