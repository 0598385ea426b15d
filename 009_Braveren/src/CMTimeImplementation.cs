/*
 * Provides two representations of a time value behind IMTimeImplementation.
 * CMTimeImplementation_mtime forwards every operation to a native mtime it owns through
 * NativeTimeHandle and releases it in Dispose, while CMTimeImplementation_Double keeps a single
 * double in which NaN means unassigned and the two infinities are the infinite times. Each offers
 * shared Zero, Unassigned, PInfinity and MInfinity instances built by its static constructor, and
 * both serialize the value as a double under DoubleValue. Arithmetic, Trunc and Align change the
 * receiver in place, and two-operand methods require the other value to be of the same class.
 */
using System;
using System.Runtime.Serialization;

  // Base mtime implementation encapsulating mtime.h
  // Builds can continue using this mtime implementation, all calculation will use mtime.h without changes
  //
  // The Time class which represents time values in NG.
  // CMTimeImplementation_mtime implements the base functionality of the CMTime time representation class. currently based on mtime.h
  //
  [Serializable]
  public partial class CMTimeImplementation_mtime : Braveren.TaltaNia.IMTimeImplementation, System.Runtime.Serialization.ISerializable, System.IDisposable
  {
    /// <summary>
    /// Owned native value; every operation reads or writes it in place and Dispose releases it.
    /// </summary>
    private readonly NativeTimeHandle _mtime;

    /// <summary>
    /// Copies any implementation's value, through OperatorDouble, into a new native value.
    /// </summary>
    public CMTimeImplementation_mtime(Braveren.TaltaNia.IMTimeImplementation implementation)
      : this(implementation.OperatorDouble())
    {
    }

    public CMTimeImplementation_mtime(double time)
    {
      _mtime = new NativeTimeHandle(time);
    }

    /// <summary>
    /// Shared special values built once; Zero and the other static accessors return these same
    /// objects.
    /// </summary>
    static CMTimeImplementation_mtime()
    {
      _zero = new CMTimeImplementation_mtime(0.0);
      _unassigned = new CMTimeImplementation_mtime(double.NaN);
      _pinfinity = new CMTimeImplementation_mtime(double.PositiveInfinity);
      _minfinity = new CMTimeImplementation_mtime(double.NegativeInfinity);
    }

    /// <summary>
    /// Writes the value as a double under DoubleValue, the name CMTimeImplementation_Double reads
    /// back.
    /// </summary>
    public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null)
      {
        throw new System.ArgumentNullException("info");
      }

      unsafe
      {
        info.AddValue("DoubleValue", _mtime.Obj()->ToDouble());
        System.GC.KeepAlive(this);
      }

    }

    /// <summary>
    /// The copy gets its own native value, so later in-place changes to either one stay apart.
    /// </summary>
    public virtual object Clone()
    {
      return new CMTimeImplementation_mtime((Braveren.TaltaNia.IMTimeImplementation)this);
    }

    public virtual unsafe double OperatorDouble()
    {
      double ret_val = _mtime.Obj()->ToDouble();
      System.GC.KeepAlive(this);
      return ret_val;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsEqualTo(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // The other value must also be a CMTimeImplementation_mtime; otherwise the cast throws
      // InvalidCastException, as in every two-operand method of this class.
      bool ret_val = _mtime.Obj()->IsEqual(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsGreater(Braveren.TaltaNia.IMTimeImplementation other)
    {
      bool ret_val = _mtime.Obj()->IsGreater(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsGreaterEqual(Braveren.TaltaNia.IMTimeImplementation other)
    {
      bool ret_val = _mtime.Obj()->IsGreaterEqual(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsSmaller(Braveren.TaltaNia.IMTimeImplementation other)
    {
      bool ret_val = _mtime.Obj()->IsSmaller(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsSmallerEqual(Braveren.TaltaNia.IMTimeImplementation other)
    {
      bool ret_val = _mtime.Obj()->IsSmallerEqual(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    public virtual void PositiveSign()
    {
    }

    /// <summary>
    /// Changes this value in place through the native operator; Subtract works the same way.
    /// </summary>
    public virtual unsafe void Add(Braveren.TaltaNia.IMTimeImplementation other)
    {
      _mtime.Obj()->AddAssign(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
    }

    public virtual unsafe void Subtract(Braveren.TaltaNia.IMTimeImplementation other)
    {
      _mtime.Obj()->SubtractAssign(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
    }

    public virtual unsafe void Multiply(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // Only the other value's double reaches the native side, as a plain factor; Divide does the
      // same.
      _mtime.Obj()->MultiplyAssign(((CMTimeImplementation_mtime)(other))._mtime.Obj()->ToDouble());
      System.GC.KeepAlive(this);
    }

    public virtual unsafe void Divide(Braveren.TaltaNia.IMTimeImplementation other)
    {
      _mtime.Obj()->DivideAssign(((CMTimeImplementation_mtime)(other))._mtime.Obj()->ToDouble());
      System.GC.KeepAlive(this);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool OperatorBool()
    {
      bool ret_val = _mtime.Obj()->ToBool();
      System.GC.KeepAlive(this);
      return ret_val;
    }

    public virtual unsafe int Compare(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // op_MemberSelection yields the same pointer as Obj().
      int ret_val = NativeTimeHandle.op_MemberSelection(_mtime)->Compare(((CMTimeImplementation_mtime)(other))._mtime.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    public virtual unsafe int Crc()
    {
      // The native checksum is unsigned; the cast keeps its bits, so results above int.MaxValue
      // come back negative.
      uint ret_val = _mtime.Obj()->Crc();
      System.GC.KeepAlive(this);
      return (int)ret_val;
    }

    /// <summary>
    /// Overwrites this value with the truncated one and returns this, so the receiver itself
    /// changes; Align works the same way.
    /// </summary>
    public virtual unsafe Braveren.TaltaNia.IMTimeImplementation Trunc(double frameLength)
    {
      *_mtime.Obj() = NativeTimeHandle.op_MemberSelection(_mtime)->Trunc(frameLength);
      System.GC.KeepAlive(this);
      return this;
    }

    public virtual unsafe long FrameAligned(double frameLength)
    {
      long ret_val = NativeTimeHandle.op_MemberSelection(_mtime)->Aligned(frameLength);
      System.GC.KeepAlive(this);
      return ret_val;
    }

    public virtual unsafe Braveren.TaltaNia.IMTimeImplementation Align(double frameLength)
    {
      *_mtime.Obj() = NativeTimeHandle.op_MemberSelection(_mtime)->Align(frameLength);
      System.GC.KeepAlive(this);
      return this;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsInfinity()
    {
      bool ret_val = NativeTimeHandle.op_MemberSelection(_mtime)->IsInfinity();
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsMInfinity()
    {
      bool ret_val = NativeTimeHandle.op_MemberSelection(_mtime)->IsMInfinity();
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsPInfinity()
    {
      bool ret_val = NativeTimeHandle.op_MemberSelection(_mtime)->IsPInfinity();
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssigned()
    {
      bool ret_val = NativeTimeHandle.op_MemberSelection(_mtime)->IsAssigned();
      System.GC.KeepAlive(this);
      return ret_val;
    }

    public static Braveren.TaltaNia.IMTimeImplementation Zero()
    {
      return _zero;
    }

    public static Braveren.TaltaNia.IMTimeImplementation Unassigned()
    {
      return _unassigned;
    }

    public static Braveren.TaltaNia.IMTimeImplementation PInfinity()
    {
      return _pinfinity;
    }

    public static Braveren.TaltaNia.IMTimeImplementation MInfinity()
    {
      return _minfinity;
    }

    public void ReservedNoOp()
    {
    }

    // Dtor
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      // Only an explicit dispose releases the native value; with false nothing happens.
      if (disposing)
      {
        ((System.IDisposable)_mtime).Dispose();
      }

    }

    #region My Code Section

    /// <summary>
    /// Releases the native value, then SuppressFinalize as in the standard dispose pattern.
    /// </summary>
    public virtual void Dispose()
    {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    #endregion


    private static CMTimeImplementation_mtime _zero;
    private static CMTimeImplementation_mtime _unassigned;
    private static CMTimeImplementation_mtime _pinfinity;
    private static CMTimeImplementation_mtime _minfinity;
  }

  [Serializable]
  public partial class CMTimeImplementation_Double : Braveren.TaltaNia.IMTimeImplementation, System.Runtime.Serialization.ISerializable
  {
    #region Code section:
    /// <summary>
    /// Deserialization constructor: reads the DoubleValue that GetObjectData writes, and throws
    /// ArgumentNullException for a null info.
    /// </summary>
    protected CMTimeImplementation_Double(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null)
      {
        throw new System.ArgumentNullException("info");
      }

      double doubleVal = (double)info.GetValue("DoubleValue", typeof(double));
      _mtimeValue = doubleVal;
    }

    /// <summary>
    /// Copies the value; only a CMTimeImplementation_Double is accepted, anything else fails the
    /// cast.
    /// </summary>
    public CMTimeImplementation_Double(Braveren.TaltaNia.IMTimeImplementation implementation)
    {
      _mtimeValue = ((CMTimeImplementation_Double)(implementation))._mtimeValue;
    }

    public CMTimeImplementation_Double(double time)
    {
      _mtimeValue = time;
    }

    // A time that is not given yet.
    public CMTimeImplementation_Double()
      : this(double.NaN)
    {
    }

    /// <summary>
    /// Shared special values built once, returned as the same objects by Zero and the other static
    /// accessors.
    /// </summary>
    static CMTimeImplementation_Double()
    {
      _zero = new CMTimeImplementation_Double(0.0);
      _unassigned = new CMTimeImplementation_Double(double.NaN);
      _pinfinity = new CMTimeImplementation_Double(double.PositiveInfinity);
      _minfinity = new CMTimeImplementation_Double(double.NegativeInfinity);
    }

    public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      if (info == null)
      {
        throw new System.ArgumentNullException("info");
      }

      info.AddValue("DoubleValue", _mtimeValue);
    }

    #endregion

    #region Operators assumed by mtime-interface:

    /// <summary>
    /// A separate object with the same double, so later in-place changes do not reach the original.
    /// </summary>
    public virtual object Clone()
    {
      return new CMTimeImplementation_Double((Braveren.TaltaNia.IMTimeImplementation)this);
    }

    // Conversion

    public virtual double OperatorDouble()
    {
      return _mtimeValue;
    }

    public virtual void PositiveSign()
    {
    }

    // Comparison and arithmetic follow MTime: the other value must also be a
    // CMTimeImplementation_Double, an unassigned time equals only another unassigned time, and
    // Multiply and Divide use the other value as a plain factor.

    private static double ValueOf(Braveren.TaltaNia.IMTimeImplementation other)
    {
      return ((CMTimeImplementation_Double)(other))._mtimeValue;
    }

    public virtual bool OperatorBool()
    {
      // NaN and zero are false: 2.5 gives true, NaN false, and -0.0 false as well, since -0.0 !=
      // 0.0 is false.
      return IsAssigned() && _mtimeValue != 0.0;
    }

    public virtual bool IsEqualTo(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // Equality is MTime's, not the raw double comparison the ordering methods use.
      return new Braveren.TaltaNia.MTime(_mtimeValue) == new Braveren.TaltaNia.MTime(ValueOf(other));
    }

    public virtual bool IsGreater(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // A plain double comparison, so any NaN operand makes it false; IsSmaller behaves the same
      // way.
      return _mtimeValue > ValueOf(other);
    }

    public virtual bool IsGreaterEqual(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // The OR adds pairs that MTime calls equal but >= does not: for two unassigned times NaN >=
      // NaN is false, IsEqualTo gives true, so the result is true.
      return _mtimeValue >= ValueOf(other) || IsEqualTo(other);
    }

    public virtual bool IsSmaller(Braveren.TaltaNia.IMTimeImplementation other)
    {
      return _mtimeValue < ValueOf(other);
    }

    public virtual bool IsSmallerEqual(Braveren.TaltaNia.IMTimeImplementation other)
    {
      return _mtimeValue <= ValueOf(other) || IsEqualTo(other);
    }

    public virtual int Compare(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // Worked cases: 1.0 against 2.0 gives -1, 2.0 against 1.0 gives 1, and an unassigned time
      // against anything is neither smaller nor greater, so it gives 0.
      if (IsSmaller(other)) return -1;
      return IsGreater(other) ? 1 : 0;
    }

    public virtual void Add(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // IEEE arithmetic in place: NaN spreads, and +infinity plus -infinity becomes NaN, that is,
      // unassigned.
      _mtimeValue += ValueOf(other);
    }

    public virtual void Subtract(Braveren.TaltaNia.IMTimeImplementation other)
    {
      _mtimeValue -= ValueOf(other);
    }

    public virtual void Multiply(Braveren.TaltaNia.IMTimeImplementation other)
    {
      _mtimeValue *= ValueOf(other);
    }

    public virtual void Divide(Braveren.TaltaNia.IMTimeImplementation other)
    {
      // No exception on zero: 1.0 / 0.0 gives +infinity and 0.0 / 0.0 gives NaN.
      _mtimeValue /= ValueOf(other);
    }

    public virtual int Crc()
    {
      // The double's hash code, so equal raw values give equal results.
      return _mtimeValue.GetHashCode();
    }

    public virtual Braveren.TaltaNia.IMTimeImplementation Trunc(double frameLength)
    {
      // The rounding is MTime's; the result replaces this value and this is returned.
      _mtimeValue = new Braveren.TaltaNia.MTime(_mtimeValue).Trunc(frameLength).Seconds;
      return this;
    }

    // The whole number of frames nearest to this time.
    public virtual long FrameAligned(double frameLength)
    {
      // Halves round away from zero: 0.625 with frame length 0.25 is 2.5 frames and gives 3, and
      // -0.625 gives -3.
      return (long)Math.Round(_mtimeValue / frameLength, MidpointRounding.AwayFromZero);
    }

    public virtual Braveren.TaltaNia.IMTimeImplementation Align(double frameLength)
    {
      _mtimeValue = new Braveren.TaltaNia.MTime(_mtimeValue).Align(frameLength).Seconds;
      return this;
    }

    public virtual bool IsInfinity()
    {
      // True for either sign.
      return double.IsInfinity(_mtimeValue);
    }

    public virtual bool IsMInfinity()
    {
      return double.IsNegativeInfinity(_mtimeValue);
    }

    public virtual bool IsPInfinity()
    {
      return double.IsPositiveInfinity(_mtimeValue);
    }

    public virtual bool IsAssigned()
    {
      return !double.IsNaN(_mtimeValue);
    }

    public static Braveren.TaltaNia.IMTimeImplementation Zero()
    {
      return  _zero;
    }

    public static Braveren.TaltaNia.IMTimeImplementation Unassigned()
    {
      return  _unassigned;
    }

    public static Braveren.TaltaNia.IMTimeImplementation PInfinity()
    {
      return  _pinfinity;
    }

    public static Braveren.TaltaNia.IMTimeImplementation MInfinity()
    {
      return  _minfinity;
    }

    /// <summary>
    /// The time as a double; NaN means unassigned, and the infinities are PInfinity and MInfinity.
    /// </summary>
    double _mtimeValue;

    /// <summary>
    /// Shared by all callers of Zero, Unassigned, PInfinity and MInfinity, including the factory's
    /// matching methods.
    /// </summary>
    static CMTimeImplementation_Double _zero;
    static CMTimeImplementation_Double _unassigned;
    static CMTimeImplementation_Double _pinfinity;
    static CMTimeImplementation_Double _minfinity;
    #endregion
  }
