/*
 * Simulates a disc writer for IExportDeviceWriter consumers without touching hardware: queries
 * return fixed values and most calls only log. Each of the three write methods starts a one-second
 * System.Timers.Timer that reports progress through Update and then raises ExportEnded. Only one
 * simulated burn runs at a time, tracked in _timer and _timerLeft. System.Timers.Timer raises
 * Elapsed on a thread-pool thread when no SynchronizingObject is set, so those events arrive off
 * the calling thread. IsMediaMounted asks the user through a blocking message box instead.
 */
namespace Braveren.RenroTia.EditorComponents.Export.BurnImage {
  using System;
  using System.Collections.Generic;

  using Braveren.RenroTia.EditorComponents.Export.Tools;
  using Braveren.TaltaNia;
  using System.Timers;

  class MockDeviceWriter : IExportDeviceWriter {

    private Timer _timer;
    /// <summary>
    /// Ticks remaining before completion; counts down from TimerLeftMax.
    /// </summary>
    private int _timerLeft;

    private const int TimerLeftMax = 10;

    public long GetId() {
      return 1L;
    }

    public string GetName() {
      ExportDebug.Write(ExportDebugLevel.Trace, "Mock: asking name");
      return "Mock";
    }

    public string GetPath() {
      ExportDebug.Write(ExportDebugLevel.Trace, "Mock: asking path");
      return "No path";
    }

    public bool Eject() {
      ExportDebug.Write(ExportDebugLevel.Trace, "Mock: ejecting");
      return true;
    }

    public bool Load() {
      ExportDebug.Write(ExportDebugLevel.Trace, "Mock: loading");
      return true;
    }

    public bool WriteImage(string imageFile, bool eject) {
      ExportDebug.Write(ExportDebugLevel.Trace, "Mock: writing imageFile - " + imageFile);
      StartBurning();
      return true;
    }

    private void StartBurning()
    {
      // A write while a simulated burn is running is only logged, and the running timer continues
      // unchanged.
      if (_timer != null)
      {
        ExportDebug.Write(ExportDebugLevel.Error, "Mock is busy");
      }
      else
      {
        _timer = new Timer(1000);
        _timer.Elapsed += _timer_Elapsed;
        _timerLeft = TimerLeftMax;
        _timer.Start();
      }
    }

    private void _timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // Ignores ticks from any timer other than the current one and logs them as fatal.
      if ( _timer != sender )
      {
        ExportDebug.Write(ExportDebugLevel.Fatal, "Mock: timer logic is crashed");
      }
      else
      {
        // With TimerLeftMax at 10, ticks 1 to 10 raise Update with a third argument of 0, 100, up
        // to 900 and a step of 0 to 9 out of 10. The eleventh tick, about eleven seconds after
        // start, stops the timer, clears it so a new burn can start, and raises ExportEnded with
        // true.
        if (_timerLeft == 0)
        {
          _timer.Stop();
          _timer = null;
          if(ExportEnded != null)
            ExportEnded(this, new ExportEndedEventArgs(true));
        }
        else
        {
          if(Update != null)
            Update(this, new UpdateEventArgs(
              UpdateEventArgs.UpdateEventArgsStage.WritingDisc, 
              "some text",
              (uint)(100 * (TimerLeftMax-_timerLeft)),
              (uint)(TimerLeftMax-_timerLeft),
              TimerLeftMax,
              (uint)_timerLeft,
              String.Empty));
          _timerLeft--;
        }
      }
    }

    public event EventHandler<UpdateEventArgs> Update;

    public event EventHandler<DisplayErrorEventArgs> DisplayError;

    public event EventHandler<ExportEndedEventArgs> ExportEnded;

    public event EventHandler StateChanged;

    public void OnStateChanged() {
    }

    public bool WriteFolder(string location, string discName, bool eject) {
      ExportDebug.Write(ExportDebugLevel.Trace, String.Format("Mock: writing folder (location: {0}, discName: {1})", location, discName));
      StartBurning();
      return true;
    }

    public bool WriteData(IList<string> locations, string discName, bool eject) {
      ExportDebug.Write(ExportDebugLevel.Trace, String.Format("Mock: writing data (discName: {0})", discName));
      if (locations != null) {
        int i = 0;
        foreach (var location in locations) {
          ExportDebug.Write(ExportDebugLevel.Trace, String.Format("Mock: writing data (location{0}: {1})", i, location));
          i++;
        }
      }
      StartBurning();
      return true;
    }

    public void EraseMedia(bool fastErase) {
      ExportDebug.Write(ExportDebugLevel.Trace, String.Format("Mock: erasing media (fastErase: {0})", fastErase));
    }

    public bool IsMediaMounted() {
      bool ret = true;
      // Blocks until the user answers. Yes, which is also the default button, reports the media as
      // mounted.
      var dialogResult = System.Windows.MessageBox.Show("Is mock mounted?", "Burn DVD - Mock", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes);
      ret = dialogResult == System.Windows.MessageBoxResult.Yes;
      ExportDebug.Write(ExportDebugLevel.Trace, String.Format("Mock: is media mounted - {0}", ret));
      return ret;
    }

    public void Dispose() {
      ExportDebug.Write(ExportDebugLevel.Trace, "Mock: disosing");
    }

    public DriveMediaInfo GetMediaInfo() {
      return new DriveMediaInfo();
    }
  }
}
