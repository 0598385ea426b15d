// Stand-in for the native engine enumeration NGBGRenderWhilePlay; its values are those of the matching managed enumeration.
public enum NGBGRenderWhilePlay
{
}
