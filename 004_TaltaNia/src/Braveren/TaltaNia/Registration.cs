/*
 * Registers the content analysis singleton with the application framework. It declares a
 * dependency on ISystem, publishes the singleton under its interface in Init, and disposes it in
 * ShutDown.
 */
namespace Braveren.TaltaNia
{
	/// <summary>
	/// Defines an extender for registering the ContentAnalysisService singleton.
	/// </summary>
	public class Registration : AppFramework.ExtenderRegistration
	{
		public override AppFramework.ExtenderRegistration.Error GetDependencies( out string[] depending, out string[] publishing )
		{
			depending = new string[] { "ISystem" };
			publishing = new string[] { "ContentAnalysisService" };
			return Error.NO_ERROR_CODE;
		}

		public override AppFramework.ExtenderRegistration.Error Init()
		{
			// Instance() builds the singleton on first use, and its constructor fills the analyzer
			// list, so the analyzers exist before the service is published.
			ContentAnalysisService service = ContentAnalysisService.Instance();
			if (service == null)
				return Error.INIT_ERROR_CODE;
			AppFramework.PublicInterface.Publish<IContentAnalysisService>(service);
			return Error.NO_ERROR_CODE;
		}

		public override AppFramework.ExtenderRegistration.Error ShutDown()
		{
			// If no singleton exists yet, Instance() creates a fresh one here, and Shutdown then
			// disposes it right away.
			ContentAnalysisService service = ContentAnalysisService.Instance();
			if (service != null)
			{
				AppFramework.PublicInterface.Revoke<ContentAnalysisService>(service);
			}
			ContentAnalysisService.Shutdown();
			return Error.NO_ERROR_CODE;
		}
	}
}
