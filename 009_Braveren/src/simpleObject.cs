/// <summary>
/// Empty public class that declares no members of its own.
/// </summary>
public class simpleObject
{
}
