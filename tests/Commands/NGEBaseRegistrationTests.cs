/*
 * Runs the sequence registration and publishes an ISystem if none is there yet. It then takes
 * S_iaf_NGEBase's registration through PreInit and Init and checks a command, the archiver and the
 * operator manager that become available. ShutDown runs in finally whatever the checks give.
 */
extern alias CommandSequence;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
	/// <summary>
	/// S_iaf_NGEBase's registration, run as the program runs it: its commands are asked for by
	/// interface and its services found through PublicInterface.
	/// </summary>
	[Collection("Command sequence manager")]
	public class NGEBaseRegistrationTests
	{
		[Fact]
		public void TheRegistrationFillsTheRegistryAndPublishesItsServices()
		{
			new CommandSequence::Braveren.TaltaNia.Registration().Init();
			// An ISystem is published only when none has been published earlier in the run.
			if (PublicInterface.Get<ISystem>() == null)
			{
				PublicInterface.Publish<ISystem>(Braveren.TaltaNia.Liquid.CSystem.Instance());
			}
			CNGEBaseRegistration registration = new CNGEBaseRegistration();
			// Init called before PreInit returns InitError.
			Assert.Equal(ExtenderRegistration.Error.InitError, registration.Init());
			// After PreInit with Guid.Empty, Init is called again.
			registration.PreInit(System.Guid.Empty);
			registration.Init();
			try
			{
				ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
				Assert.Equal("SourceSetVolumeCommand", registry.CreateCommand<ISourceSetVolumeCommand>().GetType().Name);
				Assert.Same(ArchiverService.Instance(), PublicInterface.Get<IArchiverService>());
				Assert.IsType<CXMLOperatorManager>(PublicInterface.Get<IOperatorManager>());
			}
			finally
			{
				registration.ShutDown();
			}
		}
	}
}
