/*
 * Decides whether the Match Color editor can open for a selection, and builds its model when it
 * can. GetRanking accepts two kinds of input. The first is a media-browser list of 2 to 6 picture
 * or video assets. The second is a document selection made of one sequence followed by 2 to 6
 * clips. Any other input is rejected. Create then makes a model whose command sequence is nested
 * under the caller's sequence, and stores the raw selection on the model.
 */
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// Stateless factory: every member returns a constant or works only from its arguments, so a
    /// single instance can serve any number of requests.
    /// </summary>
    internal class MatchColorEditorModelFactory : IEditorModelFactory
    {

        #region Constructor

        public MatchColorEditorModelFactory()
        {
        }

        #endregion


        #region IEditorModelFactory

        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            MatchColorEditorModel model = new MatchColorEditorModel();
            // The command sequence is created under the parent sequence, so edits made in this
            // editor are recorded inside the caller's command history.
            model.CreateCommandSequence("MatchColorEditorModel Sequence", ParentCommandSequence);
            model.objData = objData;
         
            return model;
        }

        public string EditorName
        {
            get { return "Match Color"; }
        }

        public EditorModelRanking GetRanking(object ObjData, string Hint)
        {
            // A hint that mentions "Transition" rules this editor out before the selection is
            // looked at.
            if (Hint != null && Hint.Contains("Transition"))
            {
                return EditorModelRanking.Cannot;
            }
            IPixieHelper pixieHelper = PublicInterface.Get<IPixieHelper>();
            // The feature flag is only checked when the helper is published. With no helper, the
            // feature counts as available.
            if (pixieHelper != null)
            {
                if (!pixieHelper[PixieFeatureenum.MatchColor.ToString()])
                    return EditorModelRanking.Cannot;
            }
            uint imageType = AssetDbHelper.GetTypeId("Picture");
            uint videoType = AssetDbHelper.GetTypeId("Video");

            if (ObjData is IList<Braveren.TaltaNia.AssetDb.IDbObject>)
            {
                IList<Braveren.TaltaNia.AssetDb.IDbObject> collection = ObjData as IList<Braveren.TaltaNia.AssetDb.IDbObject>;
                // Both bounds are inclusive: 2 through 6 assets pass, while 1 or 7 is rejected.
                if (collection.Count < 2 || collection.Count > 6)
                    return EditorModelRanking.Cannot;
                foreach (IDbObject item in collection)
                {
                    DbSubRecord subRecord = item.Record as DbSubRecord;
                    DbFileRecord record = item.Record as DbFileRecord;
                    // A sub-record has no file record of its own, so its parent record's asset
                    // type is checked in its place.
                    if (record == null && subRecord != null)
                        record = subRecord.SuperRecord as DbFileRecord;
                    if (record == null || (record.AssetType != imageType && record.AssetType != videoType))
                        return EditorModelRanking.Cannot;
                }
                return EditorModelRanking.MediaBrowser;
            }

            if (ObjData is IObjectsInDocument)
            {

                IObjectsInDocument objs = ObjData as IObjectsInDocument;
                ID[] ids = objs.AllObjects;
                IDocument doc = objs.Document;
                // The first id is the sequence and the rest are clips, so 3 to 7 ids means 2 to 6
                // clips, the same range as the asset list. For example, a sequence plus two clips
                // gives 3 ids and passes.
                if (ids == null || doc == null || ids.Length < 3 || ids.Length > 7)
                    return EditorModelRanking.Cannot;
                ID seqId = ids[0];
                IObjectSnapshot obj = doc.GetObject(seqId);
                ISequence seq = obj == null ? null : obj.As<ISequence>();
                if (seq == null)
                    return EditorModelRanking.Cannot;
                for (int i = 1; i < ids.Length; i++)
                {
                    obj = doc.GetObject(ids[i]);
                    IBaseClip clip = obj == null ? null : obj.As<IBaseClip>();
                    // A single clip that is missing or of another object type rejects the whole
                    // selection.
                    if (clip == null || (clip.ObjectType != ObjectType.AV_Clip && clip.ObjectType != ObjectType.Audio_Clip && clip.ObjectType != ObjectType.Still))
                        return EditorModelRanking.Cannot;



                }

                return EditorModelRanking.CanHandle;


            }
            return EditorModelRanking.Cannot;
        }

        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            return false;
        }

        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            return false;
        }

        public string DataName
        {
            get { return "MatchColor"; }
        }
        #endregion
    }
}
