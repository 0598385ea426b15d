// Stand-in for the native engine enumeration NGHardwareAcceleration; its values are those of the matching managed enumeration.
public enum NGHardwareAcceleration
{
}
