/*
 * The DVD project, bucket and bucket ID can only be read, while menu info can only be set.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IBaseDVDEditorModel
    {
        IDVDProject Project
        {
            get;
        }

        IDVDBucket Bucket
        {
            get;
        }

        ID BucketId
        {
            get;
        }

        IDVDMenuInfo DVDMenuInfo
        {
            set;
        }
    }
}
