/*
 * Runs the video scene detector of the content-analysis extender over a two-second AVI the test
 * generates. It checks the scene times, the scene-list XML written beside the media, and the
 * source record kept in the metadata cache. It then checks that a second detector finds the stored
 * list and that flushing the cache removes the record. The constructor initialises the extender's
 * registration before each test. Each test writes its own uniquely named video into the fixture's
 * shared root.
 */
extern alias ContentAnalysis;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineNative
{
	/// <summary>
	/// Classes in the EngineNative collection share the fixture and never run in parallel with one
	/// another.
	/// </summary>
	[Collection("EngineNative")]
	public class ContentAnalysisTests
	{
		private readonly EngineNativeFixture _fixture;

		public ContentAnalysisTests(EngineNativeFixture fixture)
		{
			_fixture = fixture;
			// Init must report NoError before the content-analysis service can hand out a
			// detector.
			Assert.Equal(ExtenderRegistration.Error.NoError, new ContentAnalysis::Braveren.TaltaNia.Registration().Init());
		}

		/// <summary>
		/// An uncompressed AVI at 25 fps: one second of dark frames, then one second of bright ones.
		/// </summary>
		private string MakeVideo()
		{
			// Fifty 16-byte frames: frames 0 to 24 are all 10, frames 25 to 49 are all 200. At 25
			// fps the only change in content is at frame 25, one second in.
			MemoryStream movi = new MemoryStream();
			for (int frame = 0; frame < 50; frame++)
				Chunk(movi, "00db", Enumerable.Repeat((byte)(frame < 25 ? 10 : 200), 16).ToArray());
			MemoryStream avih = new MemoryStream();
			// The avih header begins with the microseconds per frame; 40000 µs gives 25 fps. The
			// 52 zero bytes fill the rest of the 56-byte header.
			avih.Write(BitConverter.GetBytes(40000), 0, 4);
			avih.Write(new byte[52], 0, 52);
			MemoryStream riff = new MemoryStream();
			riff.Write(Encoding.ASCII.GetBytes("AVI "), 0, 4);
			// The RIFF body holds the "AVI " form type, an hdrl list holding avih, and a movi list
			// of 00db frame chunks.
			Chunk(riff, "LIST", Encoding.ASCII.GetBytes("hdrl").Concat(ChunkBytes("avih", avih.ToArray())).ToArray());
			Chunk(riff, "LIST", Encoding.ASCII.GetBytes("movi").Concat(movi.ToArray()).ToArray());
			// A GUID file name keeps the two tests' videos and their scene lists apart in the
			// shared root.
			string path = Path.Combine(_fixture.Root, Guid.NewGuid().ToString("N") + ".avi");
			File.WriteAllBytes(path, ChunkBytes("RIFF", riff.ToArray()));
			return path;
		}

		/// <summary>
		/// Builds a chunk in its own stream so that its bytes can be nested inside a list body.
		/// </summary>
		private static byte[] ChunkBytes(string id, byte[] body)
		{
			MemoryStream s = new MemoryStream();
			Chunk(s, id, body);
			return s.ToArray();
		}

		/// <summary>
		/// Each chunk is a four-character id, the body length as four bytes, then the body.
		/// </summary>
		private static void Chunk(Stream s, string id, byte[] body)
		{
			s.Write(Encoding.ASCII.GetBytes(id), 0, 4);
			s.Write(BitConverter.GetBytes(body.Length), 0, 4);
			s.Write(body, 0, body.Length);
		}

		private static IVideoSceneDetector Detector()
		{
			IContentAnalysisService service = PublicInterface.Get<IContentAnalysisService>();
			// The as cast yields null when the analyzer is not an IVideoSceneDetector.
			return service.GetAnalyzer(ContentAnalyzerIdentifier.VideoSceneDetector) as IVideoSceneDetector;
		}

		[Fact]
		public void SceneDetectionWritesTheSceneListAndTheSourceRecord()
		{
			string video = MakeVideo();
			IVideoSceneDetector detector = Detector();
			List<JobCompletionStatus> completions = new List<JobCompletionStatus>();
			// Only Completed events are recorded, so the list ends with one status per finished
			// job.
			detector.JobEvents += (s, e) => { if (e.ProgressionState == JobProgressionState.Completed) completions.Add(e.CompletionStatus); };
			detector.SceneType = SceneDetectionType.Content;
			Assert.True(detector.SetContent(video));

			Assert.True(detector.Analyze());
			// Content detection gives a scene at 0 s and one at the 1 s jump in brightness.
			Assert.Equal(new double[] { 0.0, 1.0 }, detector.SceneList.Select(t => t.Seconds).ToArray());
			Assert.Equal(new[] { JobCompletionStatus.Succeeded }, completions.ToArray());

			XmlDocument sceneList = new XmlDocument();
			sceneList.Load(video + ".scn.xml");
			Assert.Equal(video + ".scn.xml", detector.SceneListFilePath);
			Assert.Equal("Video", sceneList.DocumentElement.GetAttribute(SceneList_XMLTags.Type_ParamName));
			// Scene positions are stored as frame numbers: the cut at 1 s is frame 25 at 25 fps.
			Assert.Equal(new[] { "0", "25" }, sceneList.DocumentElement.ChildNodes.Cast<XmlElement>().Select(n => n.GetAttribute("pos")).ToArray());

			string cache = PublicInterface.Get<ISettings>().ExpandSymbolicPath("?{UserCompanyScratch}SmartMetadata\\");
			// Source records are *.SPM.xml files in the scratch cache. Single picks the one whose
			// text names this video and fails if there is none or more than one.
			string record = Directory.GetFiles(cache, "*.SPM.xml").Single(f => File.ReadAllText(f).Contains(video));
			XmlDocument recordXml = new XmlDocument();
			recordXml.Load(record);
			Assert.Equal(video + ".scn.xml", ((XmlElement)recordXml.DocumentElement.GetElementsByTagName(SourceRecord_XMLTags.MetadataFile_NodeName)[0]).GetAttribute("FilePath"));

			// A second detector finds the list beside the media; flushing the whole cache removes the record.
			IVideoSceneDetector again = Detector();
			Assert.True(again.SetContent(video));
			Assert.True(again.IsMetadataAvailable);
			Assert.Equal(SceneDetectionType.Content, again.SceneType);
			// Guid.Empty is the argument that flushes every record, not one analyzer's.
			Assert.True(PublicInterface.Get<IContentAnalysisService>().FlushCache(Guid.Empty));
			Assert.False(File.Exists(record));
		}

		[Fact]
		public void IntervalScenesStepThroughTheContent()
		{
			string video = MakeVideo();
			IVideoSceneDetector detector = Detector();
			detector.SceneType = SceneDetectionType.Interval;
			detector.TimeInterval = (MTime)0.75;
			Assert.True(detector.SetContent(video));
			Assert.True(detector.Analyze());
			// A 0.75 s step over the 2 s clip gives 0, 0.75 and 1.5; the next step, 2.25, lies
			// past the end.
			Assert.Equal(new double[] { 0.0, 0.75, 1.5 }, detector.SceneList.Select(t => t.Seconds).ToArray());

			XmlDocument sceneList = new XmlDocument();
			sceneList.Load(detector.SceneListFilePath);
			Assert.Equal("Interval", sceneList.DocumentElement.GetAttribute(SceneList_XMLTags.Type_ParamName));
			// SetContent refuses a path no file was written to.
			Assert.False(Detector().SetContent(Path.Combine(_fixture.Root, "missing.avi")));
		}
	}
}
