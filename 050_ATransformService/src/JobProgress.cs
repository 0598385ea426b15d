using System.Runtime.CompilerServices;

/// <summary>
/// Describes the progress of a transformation.
/// </summary>
public interface ITransformationChangedEventArgs
{
	/// <summary> Gets or sets the current position of the operation.</summary>
	uint CurrentPos { get; set; }

	/// <summary> Gets or sets the maximum position of the operation.</summary>
	uint MaxPos { get; set; }

	/// <summary> Gets or sets the minimum position of the operation.</summary> 
	uint MinPos { get; set; }

	/// <summary> Gets or sets the status of the operation.</summary>
	uint Status { get; set; }

	/// <summary> Gets or sets the stage of the operation.</summary>
	uint Stage { get; set; }
}
/// <summary>
/// Represents the method that will handle a change in the progress of a transformation.
/// </summary>
public delegate void TransformationChangedEventHandler(ProgressChangedAction ChangeAction, ITransformationChangedEventArgs args);

/// <summary>
/// Provides a base interface for progress report objects.
/// </summary>
public interface IJobProgress
{
	/// <summary>
	/// Occurs when the progress of the job changes.
	/// </summary>
	event TransformationChangedEventHandler ProgressChanged;

	/// <summary> Raises a progress changed event.</summary>
	void RaiseChanged(ProgressChangedAction action, ITransformationChangedEventArgs args);
}
