  // A class that creates CMTimeImplementation objs with a given mtime base impl
  public class CMTimeFactory : Braveren.TaltaNia.IMTimeFactory
  {
    public static void Unregister()
    {
    }

    /// <summary>
    /// Empty, as Unregister: MTime computes in doubles itself and takes no factory.
    /// </summary>
    public static void Register()
    {
    }


    // A singleton
    private static CMTimeFactory _instance = new CMTimeFactory();

    /// <summary>
    /// Copies the value of another implementation; the constructor casts it to
    /// CMTimeImplementation_Double, so any other type throws InvalidCastException.
    /// </summary>
    public virtual Braveren.TaltaNia.IMTimeImplementation Create(Braveren.TaltaNia.IMTimeImplementation implementation)
    {
      return new CMTimeImplementation_Double(implementation);
    }

    public virtual Braveren.TaltaNia.IMTimeImplementation Create(double time)
    {
      return new CMTimeImplementation_Double(time);
    }

    /// <summary>
    /// A new unassigned time, NaN inside.
    /// </summary>
    public virtual Braveren.TaltaNia.IMTimeImplementation Create()
    {
      return new CMTimeImplementation_Double();
    }

    /// <summary>
    /// Returns the shared instance made once in the constructor, not a copy, so every caller gets
    /// the same object; the other three special-value methods behave the same way.
    /// </summary>
    public virtual Braveren.TaltaNia.IMTimeImplementation CreateZero()
    {
      return _zeroImp;
      }

    public virtual Braveren.TaltaNia.IMTimeImplementation CreateUnassigned()
    {
      return _unassignedImp;
      }

    public virtual Braveren.TaltaNia.IMTimeImplementation CreatePInfinity()
    {
      return _pinfinityImp;
      }

    public virtual Braveren.TaltaNia.IMTimeImplementation CreateMInfinity()
    {
      return _minfinityImp;
      }

    /// <summary>
    /// Private, so _instance is the only instance; reading the Double class's special values first
    /// runs its static constructor.
    /// </summary>
    private CMTimeFactory()
    {
      _zeroImp = CMTimeImplementation_Double.Zero();
      _unassignedImp = CMTimeImplementation_Double.Unassigned();
      _pinfinityImp = CMTimeImplementation_Double.PInfinity();
      _minfinityImp = CMTimeImplementation_Double.MInfinity();
    }

    private static CMTimeFactory Instance()
    {
      return _instance;
      }

    Braveren.TaltaNia.IMTimeImplementation _zeroImp;
    Braveren.TaltaNia.IMTimeImplementation _unassignedImp;
    Braveren.TaltaNia.IMTimeImplementation _pinfinityImp;
    Braveren.TaltaNia.IMTimeImplementation _minfinityImp;
  }
