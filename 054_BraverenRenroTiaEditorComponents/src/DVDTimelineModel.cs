/*
 * Extends the movie timeline model for DVD projects. When the base lookup finds no sequence in a
 * snapshot, a DVD project snapshot supplies the sequence of its first bucket. After each sequence
 * change, the document's root object is read again and, if it is a DVD project, cached. Project,
 * Bucket and BucketId all derive from that cached value, so they stay null until a sequence has
 * been set on a document whose root is a DVD project.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDTimelineModel : TimelineModel, IDVDTimelineModel
    {
        IDVDProject _project;

        /// <summary>
        /// The fallback runs only when the base returns null. A DVD project with zero buckets
        /// yields null; otherwise the sequence of bucket 0 is used.
        /// </summary>
        protected override ISequence GetSequenceFromObject(IObjectSnapshot ObjectSnapshot)
        {
            ISequence sequence = base.GetSequenceFromObject(ObjectSnapshot);

            if (sequence != null)
                return sequence;

            if (((IQueryInterface)ObjectSnapshot).Is<IDVDProject>())
            {
                IDVDProject dvdProject = ((IQueryInterface)ObjectSnapshot).As<IDVDProject>();
                if (dvdProject.BucketCount > 0)
                    return dvdProject.GetBucket(0).GetSequence();
            }

            return null;
        }

        IDVDBucket GetBucketFromId(ID id)
        {
            IObjectSnapshot os = Document.GetObject(id);

            if (((IQueryInterface)os).Is<IDVDBucket>())
                return ((IQueryInterface)os).As<IDVDBucket>();

            return null;
        }

        IDVDProject GetDVDProject()
        {
            IObjectSnapshot dvdProjectOs = Document.GetObject(Document.RootObjectId);
            if (((IQueryInterface)dvdProjectOs).Is<IDVDProject>())
                return ((IQueryInterface)dvdProjectOs).As<IDVDProject>();

            return null;
        }

        protected override void OnSetSequence()
        {
            base.OnSetSequence();
            UpdateProject();
        }

        public IDVDMenuInfo DVDMenuInfo { get; set; }

        /// <summary>
        /// If the root is not a DVD project, _project keeps whatever it held before.
        /// </summary>
        private void UpdateProject()
        {
            IObjectSnapshot dvdProjectOs = Document.GetObject(Document.RootObjectId);
            if (((IQueryInterface)dvdProjectOs).Is<IDVDProject>())
                _project = ((IQueryInterface)dvdProjectOs).As<IDVDProject>();
        }

        #region IDvdEditorModel Members

        public IDVDProject Project
        {
            get { return _project; }
        }

        /// <summary>
        /// Null when no project is cached or the project has no buckets; otherwise always bucket 0,
        /// the same index GetSequenceFromObject reads.
        /// </summary>
        public IDVDBucket Bucket
        {
            get
            {
                if (Project != null && Project.BucketCount > 0)
                    return Project.GetBucket(0);

                return null;
            }
        }
        
        public ID BucketId
        {
            get
            {
                IDVDBucket bucket = Bucket;
                if (bucket != null)
                    return bucket.ObjectId;

                return null;
            }
        }

        #endregion

    }
}
