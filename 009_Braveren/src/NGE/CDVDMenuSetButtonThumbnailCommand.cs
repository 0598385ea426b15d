/*
 * Holds the inputs for setting a menu button thumbnail: a link UID and a thumbnail time position.
 * Both are stored through write-only setters into nullable fields, and the command is ready only
 * when both are present.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDMenuSetButtonThumbnailCommand : CBaseDVDCommand, IDVDMenuSetButtonThumbnailCommand
    {
        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            get { return false; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "\"Set Menu Button Thumbnail\"";}
        }

        public override string Description
        {
            get { return "\"Set Menu Button Thumbnail\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDMenuSetButtonThumbnailCommand);
        }

        #endregion

        public CDVDMenuSetButtonThumbnailCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // A position of any value and a UID of 0 both pass; only whether each was assigned is
            // tested.
            return ((_thumbnailPosition.HasValue && _linkUID.HasValue));
        }

        #endregion

        protected uint? _linkUID;
        /// <summary>
        /// Nullable so an unset position is distinct from a zero time.
        /// </summary>
        protected MTime? _thumbnailPosition;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual MTime ThumbnailPosition
        {
            set { _thumbnailPosition = value; }
        }
    }
}
