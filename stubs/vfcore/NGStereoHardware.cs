// Stand-in for the native engine enumeration NGStereoHardware; its values are those of the matching managed enumeration.
public enum NGStereoHardware
{
}
