/*
 * Decides whether the media editor should open a given piece of data and builds the editor model
 * when it does. GetRanking scores the data from the hint text and from its shape: a timeline clip,
 * an object reference inside a document, or a list of asset database objects optionally paired
 * with a time value. Create turns the same hint into an edit mode and an optional starting effect
 * index, then hands the data to a new MediaEditorModel. The picture, video and audio asset type
 * ids are looked up once in the constructor and reused by every ranking call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace MediaEditor
{
    public class MediaEditorModelFactory : IMediaEditorModelFactory
    {
        /// <summary>
        /// Looks up the three asset type ids once, so each GetRanking call only compares numbers
        /// instead of querying the asset database.
        /// </summary>
        public MediaEditorModelFactory()
        {
            // Remember AssetTypeId for being fastier...
            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _audioAssetType = AssetDbHelper.GetTypeId("Audio");
        }

        public string EditorName
        {
            get { return StringTranslator.GetString("MediaEditor.MediaEditorName"); }
        }

        public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence)
        {
            MediaEditorModel Result = new MediaEditorModel();
            // The model gets its own command sequence, linked under the caller's sequence, before
            // any data is set.
            Result.CreateCommandSequence("MediaEditor Sequence", ParentCommandSequence);

            // Editormode definition
            MediaEditorModel.EditMode? newMode = null;
            // Later checks overwrite earlier ones, so a hint containing both 'Corrections' and
            // 'Video360' opens in Video360 mode; with no match the mode stays null.
            if (Hint != null && Hint.Contains("Corrections"))
            {
                newMode = MediaEditorModel.EditMode.Correction;
            }
            if (Hint != null && Hint.Contains("PanAndZoom"))
            {
                newMode = MediaEditorModel.EditMode.PanAndZoom;
            }
            if (Hint != null && Hint.Contains("Video360"))
            {
                newMode = MediaEditorModel.EditMode.Video360;
            }
            // Open with effect index
            if (Hint != null && Hint.Contains("Effects:Index"))
            {
                // Assumes the hint starts with the 13-character prefix 'Effects:Index' and that
                // the rest is an integer: 'Effects:Index3' becomes '3' and then index 3, while
                // non-numeric text makes Convert.ToInt32 throw.
                Hint = Hint.Substring(13);
                int index = Convert.ToInt32(Hint);
                Result.StartType = StartTypeEnum.effectIndex;
                Result.StartParam = new StartParam_EffectIndex(index);
            }
            // Setting the Data is easy
            Result.SetObjData(objData, newMode);

            return Result;
        }

        public EditorModelRanking GetRanking(object objData, string Hint)
        {
            EditorModelRanking retval = EditorModelRanking.DontUse;
            EditorModelRanking defaultRanking = EditorModelRanking.Perfect;
            // If hint not empty => calls from someone how knows what is he doing ==> take it
            if (!String.IsNullOrEmpty(Hint))
            {
                // if it is Hint:Corrections or Hint:Effects ==> only used with Corrections/RfxMedia
                if (Hint.Contains("Effects") || Hint.Contains("Corrections") || Hint.Contains("PanAndZoom") || Hint.Contains("Video360"))
                    return EditorModelRanking.Perfect;
                // Any hint mentioning a transition ranks Perfect, except the exact text
                // 'MorphingTransition', which falls through to the checks below.
                if (Hint != "MorphingTransition" && Hint.Contains("Transition"))
                    return EditorModelRanking.Perfect;
                // Only a hint with 'Media' keeps the default at Perfect; any other non-empty hint
                // lowers what the data checks below return to Excellent, while a null or empty
                // hint keeps Perfect.
                if (Hint.Contains("Media") || Hint.Contains("Effects"))
                    defaultRanking = EditorModelRanking.Perfect;
                else
                    defaultRanking = EditorModelRanking.Excellent;
            }

            if (objData is IBaseClip)
            {
                var clip = objData as IBaseClip;
                var media = ((IQueryInterface)clip).As<IMediaExtern>();
                if (media != null)
                {
                    return defaultRanking;
                }
            }
            else if (objData is IObjectsInDocument)
            {
                // Query the clip
                IObjectsInDocument objectsList = objData as IObjectsInDocument;

                // A reference with no document, or whose object id no longer resolves to a
                // snapshot, cannot be edited.
                if (objectsList.Document == null)
                    return EditorModelRanking.DontUse;

                IObjectSnapshot Snapshot = objectsList.Document.GetObject(objectsList.ObjectID);
                if (Snapshot == null)
                    return EditorModelRanking.DontUse;

                if (Snapshot.Is<IBaseClip>())
                {
                    IBaseClip Clip = Snapshot.As<IBaseClip>();

                    // Only handle Media Extern clips, Sequence or clip with effects
                    if (Clip.As<IMediaExtern>() != null)
                        return defaultRanking;

                    if (objectsList.ContainsEffect)
                        return defaultRanking;

                    // A sequence without external media or effects still ranks Excellent, whatever
                    // the hint says.
                    if (Clip.As<ISequence>() != null)
                        return EditorModelRanking.Excellent;
                }
            }
            else if (objData is IList<IDbObject> && (objData as IList<IDbObject>).Count > 0
                || objData is IList<object> && (objData as IList<object>).Count > 1 && (objData as IList<object>)[0] is IList<IDbObject> && ((objData as IList<object>)[0] as IList<IDbObject>).Count > 0 && (objData as IList<object>)[1] is MTime)
            {
                // Accepts either a bare non-empty object list or a pair of [object list, MTime];
                // in both cases only the first object decides the ranking.
                IList<IDbObject> objects = null;
                if (objData is IList<IDbObject>)
                    objects = objData as IList<IDbObject>;
                else
                    objects = (objData as IList<object>)[0] as IList<IDbObject>;
                IDbObject objectItem = objects[0];
                DbSubRecord dbsub = objectItem.Record as DbSubRecord;
                DbFileRecord dbfile = objectItem.Record as DbFileRecord;
                // A sub-record is resolved through its SuperRecord to a file record, so it is
                // ranked by that file's asset type.
                if (dbfile == null && dbsub != null)
                    dbfile = dbsub.SuperRecord as DbFileRecord;

                if (dbfile != null)
                {
                    if (dbfile.AssetType == _pictureAssetType || dbfile.AssetType == _videoAssetType || dbfile.AssetType == _audioAssetType)
                        return defaultRanking;
                    if (dbfile.AssetType == 0) // Some assets are not defined in AssetDb Definition
                        return EditorModelRanking.CanHandle;
                }
            }

            // Any data shape or asset type not matched above yields DontUse.
            return retval;
        }

        public bool CanOpenWhenAdded(object objData, string Hint)
        {
            // The editor is never opened automatically when data is added, only on explicit
            // request such as the context menu.
            return false;
        }

        public bool CanOpenFromContextMenu(object objData, string Hint)
        {
            return true;
        }

        public string DataName
        {
            get { return StringTranslator.GetString("MediaEditor.Media"); }
        }

        uint _pictureAssetType;
        uint _videoAssetType;
        uint _audioAssetType;
    }
}
