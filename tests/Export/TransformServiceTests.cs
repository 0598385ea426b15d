/*
 * Tests the transform service singleton. Plug-ins registered as transformer enumerators are listed
 * by target engine and type, and choosing an operator makes the plug-in that offers it current.
 * CanDo, EstimateDiskSpace and Do then go to that plug-in alone. The plug-ins are Fake<T>.Of
 * objects whose handler receives each member's name, such as get_ID or set_CurrentTransformer,
 * together with its arguments. The second test publishes an operator manager, initialises the
 * extender's registration, and checks that ShutDown withdraws the published service.
 */
extern alias S_TransformService;
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	/// <summary>
	/// The export service as the program registers its transformer plug-ins: the listed
	/// transformers follow the target engine and type, and the chosen one gets the export's calls.
	/// </summary>
	public class TransformServiceTests
	{
		private static readonly Guid Engine = ExporterDefines.EngineGuid;
		private static readonly Guid DeviceType = new Guid("C636350C-99F2-4A26-A42A-306B91B89712");
		/// <summary>
		/// Mpeg gets a new operator GUID on every run. Folder has a fixed one, and it is the only
		/// operator that the DeviceType filter keeps below.
		/// </summary>
		private static readonly OperatorId Mpeg = new OperatorId(Engine, Guid.NewGuid(), Guid.Empty);
		private static readonly OperatorId Folder = new OperatorId(Engine, new Guid("3F8E4A0E-5C4D-43CC-85B2-E2573D772744"), Guid.Empty);


		private static IOperatorTypeDescription Description(OperatorId id)
		{
			// Only the ID and Host getters are answered; every other member returns null.
			return Fake<IOperatorTypeDescription>.Of((name, args) => name == "get_ID" ? (object)id : name == "get_Host" ? string.Empty : null);
		}

		/// <summary>A plug-in offering the given operators, for their engines; it records what it is told.</summary>
		private static ITransformerEnumerator Plugin(List<string> calls, params OperatorId[] operators)
		{
			// The handler captures current, so a set_CurrentTransformer call changes what
			// get_CurrentTransformer returns.
			OperatorId current = OperatorId.Empty;
			List<IOperatorTypeDescription> descriptions = operators.Select(Description).ToList();
			return Fake<ITransformerEnumerator>.Of((name, args) =>
			{
				calls.Add(name);
				switch (name)
				{
					// Each engine is reported once, however many operators share it.
					case "get_CompatibleEngines": return operators.Select(o => o.Engine).Distinct().ToList();
					case "get_CompatibleTransformers": return descriptions;
					case "get_CurrentTransformer": return current;
					case "set_CurrentTransformer": current = (OperatorId)args[0]; return null;
					case "Init": return true;
					// CanDo's first argument is an out parameter; the handler fills it with
					// message id 7.
					case "CanDo": args[0] = new PluginMediaInfo(7, null, "10", "10"); return true;
					case "Do": return true;
					// The estimate is the number of operators offered, so the two-operator file
					// plug-in reports 2.
					case "EstimateDiskSpace": return Fake<IDiskSpaceEstimation>.Of((n, a) => n == "get_SpaceNeeded" ? (object)(ulong)operators.Length : null);
					default: return null;
				}
			});
		}

		[Fact]
		public void ChoosingATransformerSelectsThePluginThatOffersItAndForwardsTheExportToIt()
		{
			TransformService service = TransformService.Instance();
			try
			{
				List<string> fileCalls = new List<string>(), otherCalls = new List<string>();
				// The other plug-in's engine is a fresh GUID, so its operator never matches the
				// target engine.
				Assert.True(service.RegisterTransformerEnumerator(Plugin(otherCalls, new OperatorId(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty))));
				ITransformerEnumerator file = Plugin(fileCalls, Mpeg, Folder);
				Assert.True(service.RegisterTransformerEnumerator(file));
				// Registering the same enumerator a second time is refused.
				Assert.False(service.RegisterTransformerEnumerator(file));

				service.TargetEngine = Engine;
				Assert.Equal(new[] { Mpeg, Folder }, service.Transformers.Select(d => d.ID));
				service.TargetType = DeviceType;
				// With only the engine set, both operators are listed; adding DeviceType narrows
				// the list to Folder.
				Assert.Equal(new[] { Folder }, service.Transformers.Select(d => d.ID));

				PluginMediaInfo info;
				// Before a transformer is chosen, CanDo fails and EstimateDiskSpace gives null.
				Assert.False(service.CanDo(out info));
				Assert.Null(service.EstimateDiskSpace(DiscSpaceEstimationType.ExportFiles));
				// Mpeg is accepted although the type filter no longer lists it, so choosing goes
				// by the plug-in's offer rather than the filtered list.
				service.CurrentTransformer = Mpeg;
				Assert.Equal(Mpeg, service.CurrentTransformer);
				Assert.True(service.CanDo(out info));
				Assert.Equal(7, info.MessageId);
				// The disk space needed is the chosen plug-in's estimate.
				Assert.Equal(2ul, service.EstimateDiskSpace(DiscSpaceEstimationType.ExportFiles).SpaceNeeded);
				Assert.True(service.Do(true));
				Assert.Contains("Do", fileCalls);
				Assert.DoesNotContain("Do", otherCalls);

				// An operator that no plug-in offers leaves nothing chosen.
				service.CurrentTransformer = new OperatorId(Engine, Guid.NewGuid(), Guid.Empty);
				Assert.Equal(OperatorId.Empty, service.CurrentTransformer);
				Assert.False(service.Do(true));
			}
			finally
			{
				// Shutdown sits in finally, so it runs whether or not an assertion fails.
				TransformService.Shutdown();
			}
		}

		[Fact]
		public void TheRegistrationPublishesTheServiceWhoseExportEngineLeavesTheXmlDumpOutAndShutDownRevokesIt()
		{
			// The dump operator is built from the export engine with one GUID used twice. The test
			// expects it to be neither listed nor accepted.
			OperatorId dump = new OperatorId(Engine, new Guid("A6D3B9E6-7B39-4935-8E15-62811556A04F"), new Guid("A6D3B9E6-7B39-4935-8E15-62811556A04F"));
			IOperatorManager operators = CXMLOperatorManager.Instance();
			// The operator manager is published before Init and revoked in finally, so it is
			// present while the registration is live.
			PublicInterface.Publish(operators);
			ExtenderRegistration registration = new S_TransformService::Braveren.TaltaNia.Registration();
			try
			{
				Assert.Equal(ExtenderRegistration.Error.NoError, registration.Init());
				ITransformerService service = PublicInterface.Get<ITransformerService>();
				// The published service is the same object as the singleton.
				Assert.Same(TransformService.Instance(), service);
				Assert.NotNull(PublicInterface.Get<IExportTaskManager>());

				// The XML dump names no engine: no export (the export modules' engine) lists or chooses it.
				service.TargetEngine = Engine;
				Assert.DoesNotContain(dump, service.Transformers.Select(d => d.ID));
				service.CurrentTransformer = dump;
				Assert.Equal(OperatorId.Empty, service.CurrentTransformer);
			}
			finally
			{
				registration.ShutDown();
				PublicInterface.Revoke(operators);
			}
			// After ShutDown, looking up the service gives null.
			Assert.Null(PublicInterface.Get<ITransformerService>());
		}
	}
}
