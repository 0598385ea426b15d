/*
 * Builds an <Info> XML fragment that describes an asset's video and audio for display.
 * GetDisplayInfoXml starts a new builder in the shared _xmlBuilder field. For document assets it
 * then reads the description of the asset's document; for other assets it asks the media objects
 * for their own info. Both paths end in AppendInfo, which adds a translated Video or Audio header
 * and the info text. For document assets, a property whose value differs in the second description
 * variant gets that value appended as "(original: ...)". The class has one lazily created
 * instance, and the helpers only work during a GetDisplayInfoXml call because they write into its
 * builder.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Braveren.TaltaNia
{
    class CObjectToDisplayInfo : IObjectToDisplayInfo
    {
        private static CObjectToDisplayInfo _instance;
        private IAssetTypeRegistry _assetTypeRegistry;
        private IMediaManager _mediaManager;
        private IDocumentManager _docmanager;
        private IAssetDbQuery _assetDbQuery;
        /// <summary>
        /// Replaced at the start of each GetDisplayInfoXml call. AddHeader, AddProp and AppendInfo
        /// all append here, so they need GetDisplayInfoXml to have created it first.
        /// </summary>
        private StringBuilder _xmlBuilder;
        private Braveren.AppFramework.IStringTranslator _stringTranslator;

        /// <summary>
        /// Creates the object on the first call and returns that same object on every later call.
        /// The private constructor stops other code from making more instances.
        /// </summary>
        public static CObjectToDisplayInfo Instance()
        {
            if (_instance == null)
            {
              _instance = new CObjectToDisplayInfo();
            }

            return _instance;
        }

        /// <summary>
        /// Adds nothing when the object is null or does not expose IDisplayInfo. Otherwise its XML
        /// for this level goes through AppendInfo under the object's own category.
        /// </summary>
        private void AddMediaObjectInfo(DisplayInfoDetailLevel level, IMediaObject mediaObject)
        {
            if (mediaObject != null)
            {
                IDisplayInfo infoObj =
                    mediaObject.As<IDisplayInfo>();

                if(infoObj != null)
                {
                    string xmlInfo = infoObj.GetDisplayInfoXml(level);
                    AppendInfo(level, xmlInfo, mediaObject.Category);
                }
            }
        }

        /// <summary>
        /// Reads the description of the document stored under dbGuid and appends its info for one
        /// category. Values that differ in the second description variant are added to the first as
        /// "(original: value)".
        /// </summary>
        private void AddMediaSourceInfo(DisplayInfoDetailLevel level, SourceCategories category, System.Guid dbGuid)
        {
            int iStartPrintOpenTagIndex;
            IDescription sourceDescription;
            IDocument doc;
            string xmlInfo = string.Empty;

            // With an empty guid, xmlInfo stays empty and the final AppendInfo adds nothing.
            if (dbGuid != System.Guid.Empty)
            {
                IDocumentManager docManager = _docmanager;
                if (docManager != null)
                {
                    doc = docManager.OpenReadOnlyDocument(dbGuid);
                    if (doc != null)
                    {
                        IObjectSnapshot docObject = doc.GetObject(doc.RootObjectId);
                        if (docObject != null)
                        {
                            sourceDescription = docObject.As<IDescription>();
                            if (sourceDescription != null)
                            {
                                // This first call (false) gives the text that is displayed. The
                                // second variant (true) is only fetched when the first has
                                // content, and it is used only to find differing values.
                                xmlInfo = sourceDescription.GetInfo((uint)level, category, false);
                                if (!string.IsNullOrEmpty(xmlInfo))
                                {
                                    string xmlInfo2 = sourceDescription.GetInfo((uint)level, category, true);
                                    // Each pass takes the first Prop element left in xmlInfo2 and
                                    // removes it, so the string shrinks. The loop ends once no
                                    // "<Prop Name=" is left, or when an opening or closing tag is
                                    // incomplete.
                                    while (!string.IsNullOrEmpty(xmlInfo2))
                                    {
                                        iStartPrintOpenTagIndex = xmlInfo2.IndexOf("<Prop Name=");
                                        if (iStartPrintOpenTagIndex == -1)
                                            break;

                                        int iStartPrintOpenTagEndTagIndex = xmlInfo2.IndexOf(">", iStartPrintOpenTagIndex);
                                        if (iStartPrintOpenTagEndTagIndex == -1)
                                            break;

                                        // The opening tag including its name, such as <Prop
                                        // Name="Size">. It is used to find the same property in
                                        // xmlInfo.
                                        string stringToFind1 = xmlInfo2.Substring(iStartPrintOpenTagIndex, iStartPrintOpenTagEndTagIndex - iStartPrintOpenTagIndex + 1);

                                        {
                                            int iStartTimeCodeCloseTagIndex = xmlInfo2.IndexOf("</Prop>", iStartPrintOpenTagIndex);
                                            if (iStartTimeCodeCloseTagIndex == -1 || iStartTimeCodeCloseTagIndex < iStartPrintOpenTagIndex)
                                                break;

                                            // The length runs from the start of the opening tag
                                            // through the end of "</Prop>", so the removed text is
                                            // the whole element.
                                            Int32 lengthToFind = (Int32)(iStartTimeCodeCloseTagIndex - iStartPrintOpenTagIndex + "</Prop>".Length);
                                            string stringToFind2 = xmlInfo2.Substring(iStartPrintOpenTagIndex, lengthToFind);

                                            xmlInfo2 = xmlInfo2.Remove(iStartPrintOpenTagIndex, lengthToFind);

                                            int iInfoPropIndex = xmlInfo.IndexOf(stringToFind1);
                                            // Annotates only when xmlInfo has the same property
                                            // and its full element is not identical, which means
                                            // the value differs. Example: xmlInfo holds <Prop
                                            // Name="Size"><![CDATA[720x576]]></Prop> and xmlInfo2
                                            // holds the same property with 1920x1080. The result
                                            // is <Prop Name="Size"><![CDATA[720x576 (original:
                                            // 1920x1080)]]></Prop>, with "original: " translated.
                                            if (iInfoPropIndex != -1 && !xmlInfo.Contains(stringToFind2))
                                            {
                                                int iCloseTagIndex = xmlInfo.IndexOf("</Prop>", iInfoPropIndex);
                                                if (iCloseTagIndex != -1 && iCloseTagIndex >= iInfoPropIndex)
                                                {
                                                    string propertyValue = GetPropertyValue(stringToFind2);
                                                    if (!string.IsNullOrEmpty(propertyValue))
                                                    {
                                                        // The CDATA search starts at this property's opening
                                                        // tag, so the insert lands inside this property's
                                                        // value, just before its "]]></Prop>".
                                                        Int32 indexStrStart = xmlInfo.IndexOf("<![CDATA[", iInfoPropIndex);
                                                        if (indexStrStart != -1)
                                                        {
                                                            int indexStrEnd = xmlInfo.IndexOf("]]></Prop>", indexStrStart);
                                                            if (indexStrEnd != -1)
                                                            {
                                                                //Display Source Attributes first, then (original:  after it
                                                                xmlInfo = xmlInfo.Insert(indexStrEnd, " (" + Translate("original: ") + propertyValue + ")");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (iStartPrintOpenTagIndex < 0)
                                            break;
                                    }
                                }
                            }
                        }
                        // The document is closed after reading whenever it was opened, whether or
                        // not a description or any info was found.
                        _docmanager.CloseDocument(doc.DocumentId);
                    }
                }
            }
            // Called on every path. AppendInfo skips empty info, so a missing document or
            // description adds no header.
            AppendInfo(level, xmlInfo, category);
        }

        /// <summary>
        /// Each service is looked up once, here, and may be null. The code that uses the registry,
        /// media manager, document manager and translator checks for null before each use.
        /// </summary>
        private CObjectToDisplayInfo()
        {
            _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            _mediaManager = PublicInterface.Get<IMediaManager>();
            _stringTranslator = PublicInterface.Get<Braveren.AppFramework.IStringTranslator>();
            _docmanager = PublicInterface.Get<IDocumentManager>();
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
        }
        public string Description { get { return "IObjectToDisplayInfo"; } }

        /// <summary>
        /// The info of an asset (an IDbObject) as one Info element: a document asset's description,
        /// else its media's video and audio info. Any other object gives an empty Info element.
        /// </summary>
        public string GetDisplayInfoXml(object obj, DisplayInfoDetailLevel level)
        {
            // A new builder per call, so output from an earlier call never leaks into this one.
            _xmlBuilder = new StringBuilder();
            _xmlBuilder.Append("<Info>");

            IDbObject dbObject = obj as IDbObject;
            DbRecord record = dbObject == null ? null : dbObject.Record;
            if (record != null)
            {
                // Document assets take the description path. Other records, or any record when
                // there is no registry, go to the media manager. Video is always appended before
                // Audio.
                if (_assetTypeRegistry != null && _assetTypeRegistry.IsDocumentAsset(record.AssetType))
                {
                    AddMediaSourceInfo(level, SourceCategories.Video, record.Guid);
                    AddMediaSourceInfo(level, SourceCategories.Audio, record.Guid);
                }
                else if (_mediaManager != null)
                {
                    AddMediaObjectInfo(level, _mediaManager.GetMediaObject(record.Guid, SourceCategories.Video));
                    AddMediaObjectInfo(level, _mediaManager.GetMediaObject(record.Guid, SourceCategories.Audio));
                }
            }

            _xmlBuilder.Append("</Info>");
            return _xmlBuilder.ToString();
        }

        private void AddHeader(string header)
        {
            _xmlBuilder.Append("<Header>");
            _xmlBuilder.Append(Translate(header));
            _xmlBuilder.Append("</Header>");
        }
        /// <summary>
        /// Writes one Prop element. The name and unit are translated, the hints are written as
        /// given, and the value is wrapped in CDATA. A null unit or hint leaves out that attribute,
        /// so AddProp("Size", "720x576") yields &lt;Prop
        /// Name="Size"&gt;&lt;![CDATA[720x576]]&gt;&lt;/Prop&gt; when translation returns the name
        /// unchanged.
        /// </summary>
        private void AddProp(string prop, string val, string unit, string typeHint, string editHint) {
          _xmlBuilder.Append("<Prop Name=\"");
          _xmlBuilder.Append(Translate(prop));
          _xmlBuilder.Append("\"");

          if (unit != null) {
            _xmlBuilder.Append(" Unit=\"");
            _xmlBuilder.Append(Translate(unit));
            _xmlBuilder.Append("\"");
          }

          if (typeHint != null) {
            _xmlBuilder.Append(" TypeHint=\"");
            _xmlBuilder.Append(typeHint);
            _xmlBuilder.Append("\"");
          }

          if (editHint != null) {
            _xmlBuilder.Append(" EditHint=\"");
            _xmlBuilder.Append(editHint);
            _xmlBuilder.Append("\"");
          }

          _xmlBuilder.Append("><![CDATA[");
          _xmlBuilder.Append(val);
          _xmlBuilder.Append("]]></Prop>");
        }
        private void AddProp(string prop, string val) {
          AddProp(prop, val, null, null, null);
        }

        /// <summary>
        /// Looks the string up with the "Info_" prefix argument. Without a translator the input is
        /// returned unchanged.
        /// </summary>
        private string Translate(string s)
        {
            return null != _stringTranslator ? _stringTranslator.Translate(s, "Info_") : s;
        }

        /// <summary>
        /// Returns the text between the first "&lt;![CDATA[" and the first "]]&gt;&lt;/Prop&gt;".
        /// For example, &lt;Prop Name="X"&gt;&lt;![CDATA[abc]]&gt;&lt;/Prop&gt; gives "abc". If
        /// either marker is missing it returns null, and the caller then skips the annotation.
        /// </summary>
        private string GetPropertyValue(string prop)
        {
            Int32 indexStrStart = prop.IndexOf("<![CDATA[");
            if (indexStrStart == -1)
                return null;

            Int32 indexStrEnd = prop.IndexOf("]]></Prop>");
            if (indexStrEnd == -1)
                return null;

            return prop.Substring(indexStrStart + "<![CDATA[".Length, indexStrEnd - (indexStrStart + "<![CDATA[".Length));
        }

        /// <summary>
        /// Null or empty info adds nothing. At the Tracker level no header is written. Any category
        /// other than Video is headed "Audio".
        /// </summary>
        private void AppendInfo(DisplayInfoDetailLevel level, string info, SourceCategories category)
        {
            if (!string.IsNullOrEmpty(info))
            {
                try
                {
                    if (level != DisplayInfoDetailLevel.Tracker)
                    {
                        if (category == SourceCategories.Video)
                        {
                            AddHeader("Video");
                        }
                        else
                        {
                            AddHeader("Audio");
                        }
                    }

                    _xmlBuilder.Append(info);
                }
                catch (System.Xml.XmlException xe)
                {
                    // An XmlException raised here is logged together with the info text, and the
                    // method returns without rethrowing.
                    Braveren.AppFramework.DebugLog.Traceln(0u, 0u, "Exception reading XML: " + xe.Message + "\n" + info, new object[0]);
                }
            }
        }
    }
}
