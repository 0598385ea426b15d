/*
 * Declares the contract for importing media files. It covers duplicate checks by path or by media
 * object (quick or full CRC), the job calls BeginJob, PrepareFileImport, ReportProgress,
 * ImportFile, EndJob and EndScreenCaptureJob, and lookups for extensions, tags, collections and
 * previews. It also covers background scanning and watch folders, plus a Cancel event raised by
 * the implementor.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Api
{
	public interface IMediaImportAccess : IPublicInterface
	{
		FileImportCheckResult IsFileAlreadyImported(string filePath, bool checkDuplicates);
		void BeginJob(MediaImportJobSummary summary);
		void PrepareFileImport(string filePath, MediaImportFileMetaData metaData);
		void ReportProgress(long bytesTransferred);
		/// <summary>
		/// ImportFile receives no path argument of its own; among the job calls, only
		/// PrepareFileImport takes one.
		/// </summary>
		DbFileRecord ImportFile(MediaImportFilePostMetaData postMetaData);
		/// <summary>
		/// Default values are bound at the call site from the declared type, so EndJob() through
		/// this interface always means EndJob(false, null, false), whatever defaults an
		/// implementation declares.
		/// </summary>
		void EndJob(bool SwitchToProjectBin = false, string tagName = null, bool switchToLatestCollection = false);
		void EndScreenCaptureJob();
		
        IEnumerable<string> GetSupportedFileExtensions(AssetImportFileType fileType);
		IEnumerable<string> AvailableTags { get; }
		IEnumerable<string> AvailableCollections { get; }
		string GetFriendlyNameForFileExtension(string ext);

		event EventHandler<MediaImportCancelEventArgs> Cancel;

		string CurrentImportFile { get; }
		
		string LatestImportCollectionName { get; }

		bool IsMediaImportedQuickCrcCheck(Braveren.TaltaNia.IMediaObject fileMediaObject);
		bool IsMediaImportedFullCrcCheck(Braveren.TaltaNia.IMediaObject fileMediaObject);
		bool IsMediaFileFeatureLocked(string fileName);

		FileImportCheckResult IsMediaImportedFullCrcAndFileCheck(Braveren.TaltaNia.IMediaObject fileMediaObject);
		Braveren.TaltaNia.IMediaObject GetMediaObjectForFile(string filePath);
		Braveren.TaltaNia.IImageSource GetImageSourceForFile(string filePath);
		IPreviewMediaPlayerModel GetPreviewPlayerForFile(string filePath);

		void StartBackgroundScan(string folder);
		void AddWatchFolder(string folder);
		bool IsWatchFolder(string folder);
	}
}
