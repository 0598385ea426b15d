/*
 * Tests the file metadata access that the constructor registers, over the shared fixture's
 * temporary folders. Each test writes a small fixed byte file with its own name into the fixture's
 * root. Values set on a writable metadata object are expected in the file once it is disposed. A
 * read-only object then reads them back.
 */
using System;
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineNative
{
	[Collection("EngineNative")]
	public class FileMetaDataTests
	{
		private readonly EngineNativeFixture _fixture;

		public FileMetaDataTests(EngineNativeFixture fixture)
		{
			_fixture = fixture;
			// Runs for every test, since xUnit makes a new instance per test while the fixture is
			// shared.
			Assert.Equal(ExtenderRegistration.Error.NoError, new FileMetaDataRegistration().Init());
		}

		private string MakeImage(string extension)
		{
			// A fresh name per call keeps tests from sharing a file; the fixture deletes Root when
			// the collection ends.
			string path = Path.Combine(_fixture.Root, Guid.NewGuid().ToString("N") + extension);
			File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x04, 0x4A, 0x46, 0xFF, 0xD9 });
			return path;
		}

		[Fact]
		public void MetadataWrittenToAPictureIsReadBack()
		{
			// Upper-case extension: this passing shows the JPG match ignores case.
			string picture = MakeImage(".JPG");
			IFileMetaDataAccess access = PublicInterface.Get<IFileMetaDataAccess>();
			IFileMetaData writable = access.GetWritableMetaData(picture);
			writable.Title = "Harbour";
			writable.Rating = 3.9;
			writable.Comment = "At dawn";
			((IDisposable)writable).Dispose();

			IReadOnlyFileMetaData read = access.GetReadOnlyMetaData(picture);
			Assert.Equal("Harbour", read.Title);
			// 3.9 reads back as 3.0, so the rating is kept as a whole number, cut down rather than
			// rounded.
			Assert.Equal(3.0, read.Rating);
			Assert.Equal("At dawn", read.Comment);
			bool success;
			read.GetDateTaken(out success);
			// The bytes carry no date taken, so the call reports failure.
			Assert.False(success);
			((IDisposable)read).Dispose();
		}

		[Fact]
		public void AValueWrittenIsReadBackFromTheSameObject()
		{
			string picture = MakeImage(".jpg");
			IFileMetaData writable = PublicInterface.Get<IFileMetaDataAccess>().GetWritableMetaData(picture);
			writable.Title = "Harbour";
			Assert.Equal("Harbour", writable.Title);
			((IDisposable)writable).Dispose();
		}

		[Fact]
		public void WritingMetadataKeepsTheFileDates()
		{
			string picture = MakeImage(".jpg");
			DateTime written = new DateTime(2010, 5, 1, 14, 5, 0, DateTimeKind.Utc);
			// Set before writing, so the comparison after Dispose shows the metadata write left it
			// unchanged.
			File.SetLastWriteTimeUtc(picture, written);
			IFileMetaData writable = PublicInterface.Get<IFileMetaDataAccess>().GetWritableMetaData(picture);
			writable.Title = "Harbour";
			((IDisposable)writable).Dispose();
			Assert.Equal(written, File.GetLastWriteTimeUtc(picture));
		}

		[Fact]
		public void OnlyJpgNamesAreDecoded()
		{
			string picture = MakeImage(".png");
			IReadOnlyFileMetaData read = PublicInterface.Get<IFileMetaDataAccess>().GetReadOnlyMetaData(picture);
			// The same bytes under a .png name yield an empty title and zero rating.
			Assert.Equal("", read.Title);
			Assert.Equal(0.0, read.Rating);
			((IDisposable)read).Dispose();

			// A value written to it is not kept, and the file stays as it was.
			byte[] before = File.ReadAllBytes(picture);
			IFileMetaData writable = PublicInterface.Get<IFileMetaDataAccess>().GetWritableMetaData(picture);
			writable.Rating = 3;
			((IDisposable)writable).Dispose();
			Assert.Equal(before, File.ReadAllBytes(picture));
		}
	}
}
