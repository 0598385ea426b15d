// Stand-in for the native engine enumeration NGPlaybackDisplayMode; its values are those of the matching managed enumeration.
public enum NGPlaybackDisplayMode
{
}
