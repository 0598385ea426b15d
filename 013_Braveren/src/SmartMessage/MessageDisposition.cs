namespace Braveren.SmartMessage
{
  /// <summary>
  /// View is 0, the default for an unset disposition.
  /// </summary>
  public enum MessageDisposition
  {
	View,
	Postpone,
	Discard
  }
}
