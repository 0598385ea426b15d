/*
 * Runs a batch of queued import items as one media import job and turns numbered picture files
 * into animation items. PerformImport takes the queue's totals, opens the job, and imports items
 * one by one until the queue empties or Cancel sets the flag; the job is always closed. Cancel and
 * PauseRun act from other threads on the running item, reached through _currentItem under its own
 * lock. The static helpers group picture files by name stem, digit count and extension, and
 * replace each multi-frame group with a single item that points at a written description file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.ImportManagement;
using System.Xml;
using System.IO;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;

namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
	public class ImportTask
	{      
		/// <summary>
		/// Held by Enqueue and for the whole of PerformImport, so items added during an import wait
		/// until the run ends.
		/// </summary>
		object _lockObj;
		/// <summary>
		/// Guards only _currentItem, which lets Cancel reach the running item while PerformImport
		/// still holds _lockObj.
		/// </summary>
		object _lockCurrentItem;
		IMediaImportAccess _mediaImportAccess;
		Queue<ImportItem> _queue;
		ImportItem _currentItem;
		bool _canceled;
		bool _paused;

		// List of unimported files
		List<string> _unImportedFiles;

		/// <summary>
		/// Kept across PerformImport calls, together with ImportPath.
		/// </summary>
		public AssetImportFileType PathType = AssetImportFileType.Movie;
		public string ImportPath = string.Empty;

		public ImportTask()
		{
			this._mediaImportAccess = Braveren.AppFramework.PublicInterface.Get<IMediaImportAccess>();
			this._lockObj = new object();
			this._lockCurrentItem = new object();
			this._unImportedFiles = new List<string>();
			this._queue = new Queue<ImportItem>();
			this._canceled = false;
			this._paused = false;
		}

		public bool SwitchToProjectBin { get; set; }
		public string TagName { get; set; }

		public bool IsCanceled
		{
			get
			{
				return this._canceled;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return this._queue.Count == 0;
			}
		}

		/// <summary>
		/// Counts only what is still queued, so it must run before the loop dequeues anything. For
		/// items of 100, 200 and 300 bytes it reports 3 files and 600 bytes.
		/// </summary>
		private MediaImportJobSummary GetJobSummary()
		{
			MediaImportJobSummary summary = new MediaImportJobSummary();            
			summary.TotalFileCount = this._queue.Count;

			long byteCount = 0;
			foreach (ImportItem item in this._queue)
			{
				byteCount += item.Size;
			}
			summary.TotalByteCount = byteCount;

			return summary;
		}
		
		public void Enqueue(ImportItem item)
		{
			lock (_lockObj)
			{
				this._queue.Enqueue(item);
			}
		}

		public bool IsItemAlreadyImported(ImportItem item)
		{
			return item.IsAlreadyImported();
		}

		/// <summary>
		/// Takes no _lockObj, so it can run during PerformImport. The flag stops the loop before
		/// the next dequeue.
		/// </summary>
		public void Cancel()
		{
			this._canceled = true;
			this._paused = false;

			lock (_lockCurrentItem)
			{
				if (this._currentItem != null)
				{
					this._currentItem.Cancel();
					this._currentItem = null;
				}
			}
		}

		/// <summary>
		/// Toggles rather than sets: a first call pauses and a second resumes. Items started later
		/// pick up the flag just before their import.
		/// </summary>
		public void PauseRun()
		{
			this._paused = !this._paused;
			if (_currentItem != null)
			{
				this._currentItem.IsPaused = this._paused;
			}
		}

		/// <summary>
		/// Returns the task's own failure list. Nothing here clears it, so a later call also
		/// returns earlier failures. Items still queued after a cancel stay in the queue.
		/// </summary>
		public List<string> PerformImport()
		{
			lock (_lockObj)
			{
				MediaImportJobSummary jobSummary = GetJobSummary();
				if (this.SwitchToProjectBin == false)
				{
					jobSummary.AddToLatestImportCollection = true;
				}

				// The finally block pairs EndJob with this call, so the job is closed even when an
				// exception other than MediaImportException leaves the loop.
				this._mediaImportAccess.BeginJob(jobSummary);
				try
				{
					while (IsEmpty == false && IsCanceled == false)
					{
						ImportItem item = this._queue.Dequeue();

						// set target diectory by comparing directory
						if (ImportPath == string.Empty ||
							PathType > item.MediaType)
						{
							// Reached for the first item, while ImportPath is empty, and
							// afterwards whenever an item's MediaType has a smaller enum value
							// than the type already chosen.
							PathType = item.MediaType;

                            if (PathType == AssetImportFileType.Movie)
                            {
                                ImportPath = item.GetMediaFilePath(AssetImportFileType.Movie);
							}
                            else if (PathType == AssetImportFileType.Audio)
							{
                                ImportPath = item.GetMediaFilePath(AssetImportFileType.Audio);
							}
                            else if (PathType == AssetImportFileType.Picture)
							{
                                ImportPath = item.GetMediaFilePath(AssetImportFileType.Picture);
							}
                            else if (PathType == AssetImportFileType.Others)
							{
                                ImportPath = item.GetMediaFilePath(AssetImportFileType.Others);
							}
						}
								
						// Published before the import runs so that Cancel and PauseRun can reach
						// the item; it stays set until the next item or Cancel replaces it.
						lock (_lockCurrentItem)
						{
							this._currentItem = item;
						}

						try
						{
							item.IsPaused = this._paused;
							item.PerformImport();
						}
							// Since we need to continue importing the rest of the files,
							// catch any exceptions, save the error and move to the next file
						catch (MediaImportException ex)
						{
							// Relies on the message starting with a fixed 26-character prefix
							// before the path.
							this._unImportedFiles.Add(ex.Message.Substring(26)); //Appending only path since we need to display only path
						}
					}
				}
				finally
				{
					this._mediaImportAccess.EndJob(SwitchToProjectBin, TagName, false);
				}

				return _unImportedFiles;
			}
		}

		/// <summary>
		/// Uses the first queued item's action for the whole task, or Import when the queue is
		/// empty, so it only gives a useful answer before PerformImport drains the queue.
		/// </summary>
		public ItemActions GetImportActions()
		{
			ItemActions itemAction = ItemActions.Import;
			if (this._queue.Count > 0)
			{
				ImportItem importItem = this._queue.Peek();
				if (importItem != null)
				{
					return importItem.Settings.ItemAction;
				}
			}
			return itemAction;
		}

	    #region Animation import

        /// <summary>
        /// Key for one image sequence: files match only when stem, extension and digit count are
        /// all equal.
        /// </summary>
        private class AnimationDescription
        {
            public string Name;
            public string Extension;
            public int DigitsCount;

            public override bool Equals(object obj)
            {
                AnimationDescription d = obj as AnimationDescription;
                if (d == null)
                {
                    return false;
                }
                return Name == d.Name && Extension == d.Extension && DigitsCount == d.DigitsCount;
            }

            public override int GetHashCode()
            {
                return Name.GetHashCode() ^ Extension.GetHashCode() ^ DigitsCount;
            }
        }

        private class AnimationData
        {
            /// <summary>
            /// Sorted by frame index, so First() is the lowest-numbered frame, which becomes the
            /// sequence start.
            /// </summary>
            public SortedList<uint, ImportItem> ItemIndexes = new SortedList<uint, ImportItem>();
        }

        /// <summary>
        /// Writes one UTF-16 ImageSequence element holding the start frame's path, the rate and the
        /// scale, and returns the path it wrote. If the plain name already exists,
        /// FileNameUtils.GenerateNextFileName supplies the name instead.
        /// </summary>
        private static string CreateAnimationDescriptionFile(
            string destinationDirectoryPath,
            string sequenceName,
            string sequenceStartFilePath,
            int rate,
            int scale
            )
        {
            //Traverse through the existing files in the temp folder and generate
            //the next unique animation file name.
            string animationFilePath = Path.Combine(destinationDirectoryPath, sequenceName + ANIMATIONFILEEXTENSION);
            if (File.Exists(animationFilePath))
            {
                animationFilePath = Path.Combine(destinationDirectoryPath, FileNameUtils.GenerateNextFileName(destinationDirectoryPath, sequenceName, ANIMATIONFILEEXTENSION));
            }

            XmlTextWriter writer = new XmlTextWriter(animationFilePath, System.Text.Encoding.Unicode);
            {
                writer.WriteStartElement("ImageSequence");
                writer.WriteAttributeString("ImagePath", sequenceStartFilePath);
                writer.WriteAttributeString("Rate", rate.ToString());
                writer.WriteAttributeString("Scale", scale.ToString());
                writer.WriteEndElement();
                writer.Close();
            }

            return animationFilePath;
        }

        /// <summary>
        /// Scans backwards from just before the extension. For "abc0123.png" (length 11, extension
        /// 4) the scan starts at index 6 and stops at 'c' at index 2, which gives Name "abc",
        /// DigitsCount 11-4-2-1 = 4 and index 123. "abc.png" fails at once, and "0123.png" runs out
        /// of characters and also returns false.
        /// </summary>
        private static bool CheckItemIsAnimationEntry(ImportItem item, out AnimationDescription animation, out uint itemIndex)
        {
            itemIndex = uint.MaxValue;
            animation = null;

            if (item.MediaType != AssetImportFileType.Picture)
            {
                return false;
            }
            string fileName = item.FileName;
            string extension = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            //Filename pattern is "abc0123.ext",lets get the index part, the digits count and the pure name
            bool hasDigits = false;
            for (int i = fileName.Length - extension.Length - 1; i >= 0; i--)
            {
                if (hasDigits == false)
                {
                    if (Char.IsDigit(fileName[i]) == false)
                    {
                        return false;
                    }
                    hasDigits = true;
                }
                else if (Char.IsDigit(fileName[i]) == false)
                {
                    animation = new AnimationDescription();
                    animation.Name = fileName.Substring(0, i + 1);
                    animation.DigitsCount = fileName.Length - extension.Length - i - 1;
                    animation.Extension = extension;
                    // Leading zeros are lost here. A digit run beyond the uint range makes
                    // Convert.ToUInt32 throw.
                    itemIndex = Convert.ToUInt32(fileName.Substring(i + 1, animation.DigitsCount));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Animation items come first in the result and single items after them. For a1.png,
        /// a2.png, a3.png and b.png, the result is one Animate item built from a1.png, then b.png.
        /// Frames after the first are left out; only the first frame's path reaches the description
        /// file.
        /// </summary>
        public static List<ImportItem> GetItemsAsAnimationImport(List<ImportItem> items)
        {
            List<ImportItem> result = new List<ImportItem>();

            //First, let's find all animations (by descriptions)

            List<ImportItem> notAnimation = new List<ImportItem>();

            Dictionary<AnimationDescription, AnimationData> animations = new Dictionary<AnimationDescription, AnimationData>();
            foreach (ImportItem item in items)
            {
                AnimationDescription animation;
                uint itemIndex;
                if (CheckItemIsAnimationEntry(item, out animation, out itemIndex))
                {
                    if (animations.ContainsKey(animation) == false)
                    {
                        animations.Add(animation, new AnimationData());
                    }
                    // SortedList.Add throws on a duplicate index, for example "a01.png" and
                    // "a1.png" are different groups, but the same index from two source folders in
                    // one group would throw, so a repeated index is imported as a single picture.
                    if (animations[animation].ItemIndexes.ContainsKey(itemIndex))
                    {
                        notAnimation.Add(item);
                    }
                    else
                    {
                        animations[animation].ItemIndexes.Add(itemIndex, item);
                    }
                }
                else
                {
                    notAnimation.Add(item);
                }
            }

            //for each animation create an animation ImportItem
            foreach (KeyValuePair<AnimationDescription, AnimationData> pair in animations)
            {
                //if it's 1 image inside - don't need to consider it as an animation
                if (pair.Value.ItemIndexes.Count == 1)
                {
                    notAnimation.Add(pair.Value.ItemIndexes.First().Value);
                    continue;
                }
                ImportItem firstItem = pair.Value.ItemIndexes.First().Value;
                // The folder path is passed with forward slashes and in lower case. Rate and scale
                // come from the first frame's settings alone.
                string description = CreateAnimationDescriptionFile(
                    PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>().TempDocumentsFolder.Replace(@"\", @"/").ToLower(),
                    pair.Key.Name,
                    pair.Value.ItemIndexes.First().Value.GetSourceFilePath(),
                    firstItem.Settings.AnimationFrameRate.Rate,
                    firstItem.Settings.AnimationFrameRate.Scale);
                // Built with the first frame's device and settings; its own settings are then
                // marked Animate, with DeleteOriginal set to NO.
                ImportItem iti = new FileItem(description, firstItem.Device, firstItem.Settings);
                iti.Settings.ItemAction = ItemActions.Animate;
                iti.Settings.DeleteOriginal = DeleteOriginalType.NO;
                result.Add(iti);
            }

            result.AddRange(notAnimation.ToArray());

            return result;
        }

        private const string ANIMATIONFILEEXTENSION = @".axs";

        #endregion
	}
}
