/*
 * Writes one operator description and one unrelated XML file into a fresh temporary directory,
 * then points the operator manager from Instance() at that directory. It checks that a description
 * is found by the engine, effect and UI guids written in its attributes. The directory is removed
 * in the finally block even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
	/// <summary>
	/// S_iaf_NGEBase's XML operator manager finds the operator descriptions of its plugin directories
	/// by the operator's ID.
	/// </summary>
	public class XMLOperatorManagerTests
	{
		[Fact]
		public void AnOperatorDescriptionInAPluginDirectoryIsFoundByItsId()
		{
			string dir = Path.Combine(Path.GetTempPath(), "operators" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Guid engine = Guid.NewGuid(), effect = Guid.NewGuid(), ui = Guid.NewGuid();
			File.WriteAllText(Path.Combine(dir, "blur.xml"),
				"<Operator Name=\"Blur\" EngineGuid=\"" + engine + "\" EffectGuid=\"" + effect + "\" Category=\"Filter\" CategoryGroup=\"Basic\"" +
				" CategoryGrouporder=\"2\" Start=\"0\" End=\"5\"><UIDescription UIGuid=\"" + ui + "\" /><UIDesc /></Operator>");
			// This file has no Operator root, and the lookup below still succeeds, so such a file
			// does not stop the directory from being read.
			File.WriteAllText(Path.Combine(dir, "notes.xml"), "<Notes />");
			try
			{
				IOperatorManager manager = CXMLOperatorManager.Instance();
				// The directories must be given before any lookup, because lookups search only the
				// directories passed here.
				manager.InitializeDirectories(new List<string> { dir });

				IOperatorTypeDescription description = manager.GetOperatorTypeDescription(new OperatorId(engine, effect, ui));
				Assert.Equal("Blur", description.name);
				Assert.Equal(OperatorCategory.Filter, description.Category);
				Assert.Equal("Basic", description.group);
				// Only the effect guid differs here, and the lookup returns null, so all three
				// guids of the id must match.
				Assert.Null(manager.GetOperatorTypeDescription(new OperatorId(engine, Guid.NewGuid(), ui)));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
