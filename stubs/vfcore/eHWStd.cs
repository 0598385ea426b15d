// Stand-in for the native engine enumeration eHWStd; its values are those of the matching managed enumeration.
public enum eHWStd
{
}
