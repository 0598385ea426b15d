  /// <summary>
  /// Has no members; instances hold no state.
  /// </summary>
  internal class NGEBase
  {
    public NGEBase()
    {
    }
  }
