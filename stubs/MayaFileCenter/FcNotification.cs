// Stand-in for the native media database: the data of one change notification.
using System.Collections.Generic;

public class FcNotification
{
	public FcNotificationReason Reason;
	public List<uint> RecordIds = new List<uint>();
	public string TagName;
	public string OldTagName;
}
