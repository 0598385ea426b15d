/*
 * Extender entry point that declares no dependencies and publishes a command registry and a
 * command sequence manager under their interface names.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia {
		public class Registration : ExtenderRegistration
		{
			public override Error GetDependencies(out string[] depending, out string[] publishing)
			{
				depending = null;
				// These names match the interface types published in Init.
				publishing = new string[] {"ICommandRegistry", "ICommandSequenceManager"};
				return Error.SUCCESS;
			}
			
			public override Error Init()
			{
				CCommandRegistry commandRegistry = new CCommandRegistry();
				if(commandRegistry == null)
					return Error.FAILURE;
				// Each object is published right after it is built, so every Init call makes one
				// new instance of each.
				PublicInterface.Publish<ICommandRegistry>(commandRegistry);

				CCommandSequenceManager commandSequenceManager = new CCommandSequenceManager();
				if(commandSequenceManager == null)
					return Error.FAILURE;
				PublicInterface.Publish<ICommandSequenceManager>(commandSequenceManager);
				
				return Error.SUCCESS;
			}
		
		}
}
