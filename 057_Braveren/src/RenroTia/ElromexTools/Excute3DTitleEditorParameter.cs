/*
 * Mutable value type that carries one request to the 3D title editor: input, output and settings
 * file paths, an XML document, an object ID, optional duration and track, clip and record indexes,
 * a new-title flag and a callback. The nested delegates give the signatures for handlers that edit
 * an XML settings element or this parameter set in place.
 */
using System.Xml;

using PinnacleServices = Braveren.TaltaNia;

namespace Braveren.RenroTia.ElromexTools
{
    public struct Excute3DTitleEditorParameter
    {
        public delegate void CreateSettingsHandle(ref XmlElement settings);

        /// <summary>
        /// Takes the struct by ref, so a handler's changes reach the caller's copy instead of a
        /// private one.
        /// </summary>
        public delegate void SetParameterHandle(ref Excute3DTitleEditorParameter p);
        public delegate void ExcuteCallBack(object obj);
        public ExcuteCallBack CallBack;
        public string InFile, OutFile, SettingsFile;
        public XmlDocument Doc;
        public PinnacleServices.ID ObjectID;
        /// <summary>
        /// The nullable fields use null to mean no value was given.
        /// </summary>
        public double? OrigionDuration;
        public uint? TrackIndex, ClipIndex;
        public uint? RecordId;
        public bool IsNew3Dtitle;


        /// <summary>
        /// Copies each argument into its field unchanged, with no checks.
        /// </summary>
        public Excute3DTitleEditorParameter(
            string inFile,
            string outFile,
            string settingsFile,
            XmlDocument doc,
            PinnacleServices.ID id,
            double? origionDuration,
            uint? trackIndex,
            uint? clipIndex,
            ExcuteCallBack callBack,
            uint? recordId,
            bool isNew3Dtitle
            )
        {
            InFile = inFile;
            OutFile = outFile;
            Doc = doc;
            ObjectID = id;
            SettingsFile = settingsFile;
            OrigionDuration = origionDuration;
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
            CallBack = callBack;
            RecordId = recordId;
            IsNew3Dtitle = isNew3Dtitle;
        }
    }

}
