// Stand-in for the native media database: the reasons of its change notifications.
public enum FcNotificationReason : uint
{
	StartUpCompleted = 1,
	StartUpFailed = 2,
	ShutDownCompleted = 3,
	RecordAdded = 4,
	RecordChanged = 5,
	RecordDeleted = 6,
	TagAdded = 7,
	TagDeleted = 8,
	TagRenamed = 9,
}
