/*
 * A range playee for clips the native module tags with an image string. Its in point is fixed at
 * zero and its out point at positive infinity.
 */
using System;
using System.Windows;
using Braveren.TaltaNia;

class CIMGTitlePlayee : CNGNativeRangePlayee {
  public CIMGTitlePlayee(NGID clipId): base(clipId) { }

  public override Braveren.TaltaNia.MTime DefaultViewStart { get { return base.DefaultViewStart; } }
  public override Braveren.TaltaNia.MTime DefaultViewEnd { get { return base.DefaultViewEnd; } }

  /// <summary>
  /// True only when the native module returns a non-empty image string for the object; null or
  /// empty gives false.
  /// </summary>
  public static unsafe bool CanHandle(ngObject obj) {
    String hashStr = NativeModule.GetIMGString(obj);

    if (hashStr != null && hashStr.Length > 0)
      return true;

    return false;
  }

  protected override bool OnUpdateClipInOut() {
    // custom imgs are infinite (?)
    MTime start = new MTime(0);
    this._start = start;

    MTime end = MTime.PInfinity;
    this._end =  end;

    // Reports the in/out update as done on every call, because the range is fixed.
    return true;
  }
}
