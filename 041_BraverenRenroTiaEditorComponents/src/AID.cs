/// <summary>
/// Holds a fixed set of unsigned numeric identifiers as public static fields that any code can read
/// or reassign.
/// </summary>
internal class AID
{
    public static uint Debug = 167;
    public static uint Switch = 168;
    public static uint Init = 1;
    public static uint PropertyChanges = 2;
    public static uint Mode = 3;
    public static uint Test = 5;
    public static uint Performance = 16;
}
