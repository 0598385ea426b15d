/// <summary>
/// Supplies XML text pieces: open and close brackets (the close bracket adds a newline), slash,
/// equals, quote and path dot.
/// </summary>
public class CXML_Marks
{
  public static string OpenMark => "<";
  public static string CloseMark => ">\n";
  public static string EndMark => "/";
  public static string EqualMark => "=";
  public static string BracketMark => "\"";
  public static string PathSpacerMark => ".";
}
