/// <summary>
/// What a progress report of a transformation tells: its start (with the range), a new range,
/// position, step (stage) or status, or its end (with the job's status).
/// </summary>
public enum ProgressChangedAction
{
	Started,
	Range,
	Position,
	Step,
	Status,
	Completed
}
