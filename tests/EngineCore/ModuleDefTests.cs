using System;
using System.IO;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
	/// <summary>
	/// An RTFx module as the still-image operators use it: values set on the module read back, through
	/// the parameters of its XML description where it has them.
	/// </summary>
	public class ModuleDefTests
	{
		[Fact]
		public void ValuesGoThroughTheDescriptionsParametersAndAreKeptOtherwise()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Blur-CPU.xml"),
					"<Effect><Properties><Parameter ID=\"0\" Name=\"Amount\" Type=\"Double\" Default=\"100\" Value=\"100\" />" +
					"<Parameter ID=\"1\" Name=\"Mode\" Type=\"Int32\" Default=\"0\" Value=\"0\" /></Properties></Effect>");
				OperatorId id = new OperatorId(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
				ModuleDef module = new ModuleDef(id, folder, "Blur-CPU.xml");

				Assert.NotNull(module.param);
				Assert.Equal(100.0, module.GetValue(0));
				module.SetValue(0, 42.5);
				module.SetValue(1, 2.6);
				module.SetValue(7, 3.0);
				Assert.Equal(42.5, module.GetValue(0));
				Assert.Equal(3.0, module.GetValue(1));
				Assert.Equal(3.0, module.GetValue(7));
				Assert.Equal(0.0, new ModuleDef(id, folder, "Missing.xml").GetValue(0));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
