using Braveren.TaltaNia;

/// <summary>
/// The cache maintenance service published by the registration.
/// </summary>
public class CCacheMaintenance : ICacheMaintenance
{
	public virtual string Description { get { return "ICacheMaintenance"; } }
}
