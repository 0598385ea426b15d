namespace Braveren.SmartMessage
{
  /// <summary>
  /// View is 0, the default for an unset disposition.
  /// </summary>
  public enum MessageDisposition
  {
	View,
	Postpone,
	Discard,
	// The user followed the message to its page.
	ClickThrough,
	// The names of the message dialog's buttons, and the value before any choice.
	GO_GET_IT = ClickThrough,
	REMIND_LATER = Postpone,
	DONT_SHOW_AGAIN = Discard,
	Ignore = View
  }
}
