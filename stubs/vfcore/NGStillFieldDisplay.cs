// Stand-in for the native engine enumeration NGStillFieldDisplay; its values are those of the matching managed enumeration.
public enum NGStillFieldDisplay
{
}
