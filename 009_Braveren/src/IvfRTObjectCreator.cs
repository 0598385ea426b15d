/// <summary>
/// A creator of the engine's run-time objects, registered with vfRTObjectFactory.
/// </summary>
public interface IvfRTObjectCreator
{
}
