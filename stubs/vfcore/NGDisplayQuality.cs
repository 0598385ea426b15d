// Stand-in for the native engine enumeration NGDisplayQuality; its values are those of the matching managed enumeration.
public enum NGDisplayQuality
{
}
