// Stand-in for the native engine enumeration NGProcessingQuality; its values are those of the matching managed enumeration.
public enum NGProcessingQuality
{
}
