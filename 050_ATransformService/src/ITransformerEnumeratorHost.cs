using System;
using Braveren.TaltaNia;

/// <summary>
/// Hosts transformer enumerators and receives their notifications and queries.
/// </summary>
public interface ITransformerEnumeratorHost
{
	/// <summary> Gets the document identifier.</summary>
	uint DocumentId { get; }

	/// <summary> Gets the target type.</summary>
	Guid TargetType { get; }

	/// <summary> Gets the target engine.</summary>
	Guid TargetEngine { get; }

	/// <summary> Occurs when the document identifier changes.</summary>
	event EventHandler<EventArgs> DocumentIdChanged;

	/// <summary></summary>
	void OnNotification(NotificationEventArgs args);

	/// <summary></summary>
	void OnQueryFilename(QueryFilenameEventArgs args);

	/// <summary></summary>
	void OnQueryFolder(QueryFolderEventArgs args);

	/// <summary></summary>
	void OnQueryPathname(QueryPathnameEventArgs args);

	/// <summary></summary>
	void OnQueryPreview(QueryPreviewEventArgs args);

	/// <summary></summary>
	void OnUpdate(UpdateEventArgs args);

	/// <summary></summary>
	void OnDisplayError(DisplayErrorEventArgs args);

	/// <summary></summary>
	void OnQueryLogin(QueryLoginEventArgs args);

	/// <summary></summary>
	void OnQuerySettings(QuerySettingsEventArgs args);

	/// <summary></summary>
	void OnQueryBitmapBuffer(QueryBitmapBufferEventArgs args);

	/// <summary></summary>
	void OnTransformationStarted(EventArgs args);

	/// <summary></summary>
	void OnTransformationFinished(TransformationFinishedEventArgs args);

	/// <summary></summary>
	void OnPropertyChanged(string propertyName);

	/// <summary> Registers a transformer enumerator.</summary>
	bool RegisterTransformerEnumerator(ITransformerEnumerator enumerator);

	/// <summary> Unregisters a transformer enumerator.</summary>
	bool UnRegisterTransformerEnumerator(ITransformerEnumerator enumerator);

	/// <summary> Gets or sets the transformation type.</summary>
	SmartTransformationType TransformationType { get; set; }
}
