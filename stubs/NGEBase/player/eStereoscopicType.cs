// Stand-in for the native engine's stereoscopic output type of the real-time player.
public enum eStereoscopicType
{
	eSTEREO_NONE = 0
}
