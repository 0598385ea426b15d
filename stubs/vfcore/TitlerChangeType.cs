// Stand-in for the native titler's TitlerChangeType: how much of a title an edit changes.
public enum TitlerChangeType
{
	TCTFull,
	TCTFrameOnly
}
