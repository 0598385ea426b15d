using System;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
  /// <summary>
  /// Extracted date correction settings part from the ImportManager class.
  /// The item and date correction process expects to have a reference of
  /// the result of the process. This is might really bad design, but I'm crossing
  /// my fingers and keep the process work for a while.
  /// </summary>
  public class DateCorrectionSettings
  {
    /// <summary>
    /// The same instance is shared by reference, so the correction process sees changes made after
    /// it starts.
    /// </summary>
    private DateCorrectionType _dateCorrectionType;
    /// <summary>
    /// Used by DateCorrection.CorrectTimeZone
    /// </summary>
    private int _correctTimeZone;
    /// <summary>
    /// Used by DateCorrection.AssignSpecificDate.
    /// </summary>
    private DateTime _specificDateTime;

    /// <summary>
    /// Public constructor in order to make a compileable class.
    /// </summary>
    public DateCorrectionSettings()
    {
      // Defaults to a zero-hour time-zone shift, which makes correction do nothing.
      _dateCorrectionType = DateCorrectionType.CorrectTimeZone;
      _correctTimeZone = 0;
      _specificDateTime = DateTime.Now;
    }

    public DateCorrectionType DateCorrectionType
    {
      get { return _dateCorrectionType; }
      set { _dateCorrectionType = value; }
    }

    public int CorrectTimeZone
    {
      get { return _correctTimeZone; }
      set { _correctTimeZone = value; }
    }

    public DateTime SpecificDateTime
    {
      get { return _specificDateTime; }
      set { _specificDateTime = value; }
    }
  }
}
