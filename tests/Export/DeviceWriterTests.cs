/*
 * Checks the export device access. With DEVICEWRITER_DISC naming a folder, its only writer copies
 * an image file into that folder under the same name. The writer raises a single Update at 1000
 * permille and then ExportEnded with success. The environment variable and the temporary folder
 * are cleared in finally, so later tests see neither.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Export
{
	/// <summary>
	/// The export engine's device access as the module manager hands it out: its writer writes an
	/// image onto the drive's disc, reporting progress and the end.
	/// </summary>
	public class DeviceWriterTests
	{
		[Fact]
		public void WriteImageCopiesTheImageOntoTheDiscWithProgress()
		{
			string root = Path.Combine(Path.GetTempPath(), "DeviceWriterTests" + Guid.NewGuid().ToString("N"));
			string disc = Path.Combine(root, "disc");
			string image = Path.Combine(root, "movie.iso");
			Directory.CreateDirectory(root);
			File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4 });
			Environment.SetEnvironmentVariable("DEVICEWRITER_DISC", disc);
			try
			{
				using (IExportDeviceAccess access = new DeviceAccess())
				{
					IExportDeviceWriter writer = access.DeviceWriters.Single();
					List<uint> permilles = new List<uint>();
					// The end is awaited on an event with a ten-second limit, so a writer that
					// reports it from another thread is still seen.
					ManualResetEventSlim ended = new ManualResetEventSlim();
					bool succeed = false;
					writer.Update += (s, e) => permilles.Add(e.Permille);
					writer.ExportEnded += (s, e) => { succeed = e.Succeed; ended.Set(); };

					Assert.True(writer.WriteImage(image, false));
					Assert.True(ended.Wait(10000));

					Assert.True(succeed);
					// Progress is counted in thousandths; the single update of 1000 means the copy
					// is complete.
					Assert.Equal(new uint[] { 1000 }, permilles);
					Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(disc, "movie.iso")));
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("DEVICEWRITER_DISC", null);
				Directory.Delete(root, true);
			}
		}
	}
}
