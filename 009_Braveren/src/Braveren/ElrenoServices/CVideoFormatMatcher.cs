namespace Braveren.ElrenoServices
{
  /// <summary>
  /// Matcher that has only a constructor and adds no behavior of its own.
  /// </summary>
  public class CVideoFormatMatcher : IVideoFormatMatcher
  {
    public CVideoFormatMatcher()
    {
    }
  }
}
