namespace MyDVDProjectDataMgr
{
    public enum ElementType
    {
        /// <summary>
        /// Explicit values fix each kind's number, so stored or interop values stay stable if
        /// members are reordered.
        /// </summary>
        TypeNone		= 0,
   		TypeButton		= 1,
		TypeText		= 2,
		TypeOverlay		= 3,
		TypeGroup		= 4,
		// The names the template designer uses.
		Button			= TypeButton,
		Text			= TypeText,
		Overlay			= TypeOverlay,
		Group			= TypeGroup
    }
}
