/*
 * Document service that creates, opens, copies, saves and closes project documents and writes
 * variations to the database. Creation and read/write opening return a uint document ID, which
 * GetDocument(uint), SaveDocument, CopyDocument and CloseDocument then take. OpenReadOnlyDocument
 * instead returns the IDocument directly. Database records are addressed by Guid, with an int[]
 * sub-ID path selecting a record under a super record.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Opens and creates documents.
    /// </summary>
    public interface IDocumentManager : IPublicInterface
    {
        // Document opening and creation
        IDocument GetDocument(uint documentId);
        IDocument GetDocument(ID documentObjectID);
        
        /// <summary>
        /// Each New* factory returns the ID of the new document; the HDSKU variants take no track
        /// count parameter.
        /// </summary>
        uint NewSequenceDocument(uint trackCount, VideoFormat videoFormat, AudioFormat audioFormat, string tempName);
        uint NewSequenceDocumentHDSKU(VideoFormat videoFormat, AudioFormat audioFormat, string tempName);
        uint NewSourceSequenceDocument(uint trackCount, VideoFormat videoFormat, AudioFormat audioFormat, string tempName,
                                        string sequenceName, object info, bool is3DEnable);
        uint NewDVDProjectDocument(uint trackCount, VideoFormat videoFormat, AudioFormat audioFormat, string tempName);
        uint NewDVDProjectDocumentHDSKU(VideoFormat videoFormat, AudioFormat audioFormat, string tempName);

        /// <summary>
        /// Overload that builds a DVD project from an existing sequence object rather than from a
        /// track count and formats.
        /// </summary>
        uint NewDVDProjectDocument(ID sequenceId, string tempName);
        uint NewSmartCollectionDocument(uint listCount, string tempName);
        uint NewExportCollectionDocument(uint sourceDocumentId, string tempName);
        uint NewObjectIDDocument(ID objectID);
        uint NewFXCollectionDocument(IList<IEffect> Effects);
        uint NewPlayableFXDocument(Guid engineGuid, Guid effectGuid, Guid uiGuid, int PresetID);
        uint NewPlayableFXCollectionDocument(Guid dbFXCollection);

        //read only files
        IDocument OpenReadOnlyDocument(Guid dbRecord);
        IDocument OpenReadOnlyDocument(Guid superDbRecord, int[] subIdPath);
        IDocument OpenReadOnlyDocument(string filePath);

        //read/write documents
        uint OpenDocument(Guid dbRecord, bool bRecover);
        uint OpenDocument(Guid superDbRecord, int[] subIdPath);
        /// <summary>
        /// The Guid and file path opens take a bRecover flag; the sub-record overload has none.
        /// </summary>
        uint OpenDocument(string filePath, bool bRecover);

        uint CreateDucumentBySelectedClips(ID sequenceId, uint documentId);

        uint CopyDocument(uint documentId);

        uint CopyAsSequenceDocument(uint documentId);

        bool CloseDocument(uint documentId);

        // SaveDocument() overrides
        bool SaveDocument(uint documentId, string filePath, bool move, bool overwrite, bool isTemporary);
        /// <summary>
        /// Overload that saves by object ID instead of document ID; the move, overwrite and
        /// temporary flags match the first form.
        /// </summary>
        bool SaveDocument(ID id, string filePath, bool move, bool overwrite, bool isTemporaty);

        bool IsDocumentOpen(string file);
        bool IsDocumentEdited(string file);

        // writing to database
        bool SaveVariation(uint documentId, Guid dbRecord, out Guid dbSubRecord,bool objectFromSequence=false);
        /// <summary>
        /// Variation writers report the new sub-record through dbSubRecord; displayName and
        /// objectFromSequence are optional and default to null and false.
        /// </summary>
        bool SaveNewVariation(uint documentId, Guid dbRecord, out Guid dbSubRecord, string displayName = null,bool objectFromSequence=false);
        bool SaveNewVariationOfEmbeddedObject(uint documentId, ID objectID, out Guid dbSubRecord);

        bool HasReplacement(Guid dbRecord);
        bool RemoveReplacement(Guid dbRecord);

        /// <summary>
        /// Reports the document class of a file path through the out type string.
        /// </summary>
        bool QueryDocumentClass(string filePath, out string type);

        uint NewCollectionSourceID(IDocument doc);

        bool NeedConvertRotateDirection(string fileName);

        /// <summary>
        /// Pairs with NeedConvertRotateDirection; the converted file's name comes back through
        /// newFileName.
        /// </summary>
        bool ConvertRotateDirection(string fileName, out string newFileName);

        /// <summary>
        /// Get sub clip counts of master source
        /// </summary>
        int GetSubClipCounts(System.Guid guidRecord);

        bool HasColor(Guid dbRecord);
    }
}
