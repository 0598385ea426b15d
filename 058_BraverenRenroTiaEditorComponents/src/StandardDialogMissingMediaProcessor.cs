/*
 * Relinks missing media through a standard open-file dialog, with one prompt per object that is
 * still queued in the relink model, and returns the model's map of relinked records to new paths.
 * When a choice is rejected by the model, the same object is asked for again under an error title.
 * Cancelling ends the whole run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Processes missing media with standard dialogs.
    /// </summary>
    class StandardDialogMissingMediaProcessor : IMissingMediaProcessor
    {
        private readonly RelinkMissingMediaModel _relinkModel;

        /// <summary>
        /// A single dialog is reused for every prompt, and each prompt resets its folder, title and
        /// file name.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog dlg = new OpenFileDialog();
        /// <summary>
        /// Initializes a new instance of the <see cref="StandardDialogMissingMediaProcessor"/> class.
        /// </summary>
        /// <param name="relinkModel">The model.</param>
        public StandardDialogMissingMediaProcessor(RelinkMissingMediaModel relinkModel)
        {
            _relinkModel = relinkModel;
            InitDialog();
        }

        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        private void InitDialog()
        {
        }

        /// <summary>
        /// Executes the specified process with missing media objects.
        /// </summary>
        /// <param name="objects">The media objects</param>
        /// <returns>Dictionary with relinked media objects</returns>
        public IDictionary<DbRecord, string> Execute(IEnumerable<IDbObject> objects)
        {
            var showErrorMessage = false;

            foreach (var obj in objects)
            {
                // Objects already relinked, including those the model picked up from the folder of
                // an earlier choice, are no longer queued and get no prompt.
                if (!_relinkModel.Contains(obj.Record))
                {
                    continue;
                }

                do
                {
                    var title = showErrorMessage ?
                                StringTranslator.GetString("MissingMedia.RelinkWindowDialogErrorTitle") :
                                StringTranslator.GetString("MissingMedia.RelinkWindowDialogTitle");

                    var path = (obj.Record as DbFileRecord).FullPath;
                    dlg.InitialDirectory = Path.GetDirectoryName(path);
                    // The title shows the missing file's path with its first character
                    // upper-cased.
                    dlg.Title = string.Format("{0}: {1}", title, char.ToUpper(path[0]) + path.Substring(1));
                    dlg.FileName = Path.GetFileName(path);
                    var result = dlg.ShowDialog();

                    if (result == DialogResult.Cancel)
                    {
                        return _relinkModel.RelinkedMediaObjects;
                    }
                    else if (result != DialogResult.OK)
                    {
                        showErrorMessage = false;
                        // Inside a do-while loop, continue jumps to the loop test, which is now
                        // false, so any result other than OK or Cancel moves on to the next
                        // object.
                        continue;
                    }

                    string newPath = dlg.FileName;
                    // A false result, such as one caused by a differing extension, switches to the
                    // error title and repeats the prompt for this object.
                    showErrorMessage = !_relinkModel.RelinkMedia(obj.Record, newPath);
                } while (showErrorMessage);
            }

            return _relinkModel.RelinkedMediaObjects;
        }
    }
}
