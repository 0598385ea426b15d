/*
 * Keeps a record for one media device of imported items, grouped by a parent identifier, with each
 * item paired with the file path it was imported to. It stores that record as an XML file in a
 * per-user folder. The file name is the MD5 hex digest of the device identifier, so each device
 * has one fixed file. Load replaces the in-memory record with the file's contents, and Save writes
 * the whole record back. ItemExist answers lookups and drops entries whose file is gone, so a
 * later Save leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

namespace Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement
{
    public class DeviceDuplicationContainer
    {
        private MediaDevice _device;

        /// <summary>
        /// Maps a parent identifier to its items as (item identifier, file path) pairs, held in a
        /// list so one identifier can appear more than once with different paths.
        /// </summary>
        private Dictionary<String, List<KeyValuePair<String,String>>> _duplicates;

        private String _destinationFolderPath;

        private String _fileName;

        #region Constructor
        public DeviceDuplicationContainer(MediaDevice device)
        {
            _device = device;
            _duplicates = new Dictionary<string, List<KeyValuePair<String, String>>>();
            
            ISettings settings = PublicInterface.Get<ISettings>();
            _destinationFolderPath = settings.ExpandSymbolicPath("?{UserCompanyVersData}ItemDuplication/");
            // Hashing the identifier gives a file name of 32 lowercase hex characters followed by
            // ".xml", whatever the identifier contains.
            _fileName = String.Format("{0}.xml",Encode(_device.Identifier));
        }
        #endregion

        /// <summary>
        /// Hashes the identifier's ASCII bytes with MD5 and writes each of the 16 result bytes as
        /// two lowercase hex digits. For example, a byte of 10 becomes "0a", so the result is
        /// always 32 characters.
        /// </summary>
        private String Encode(String originalIdentifier)
        {
            MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
            Byte[] hashedValue = hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(originalIdentifier));
            StringBuilder stringBuilder = new StringBuilder();
            for (int cnt = 0; cnt < hashedValue.Length; cnt++)
            {
                stringBuilder.Append(hashedValue[cnt].ToString("x2"));
            }
            return stringBuilder.ToString();
        }

        #region Public methods
        /// <summary>
        /// Creates the parent's list on first use. The duplicate check compares whole pairs, so
        /// adding the same identifier and path again is ignored, but the same identifier with a new
        /// path adds a second entry.
        /// </summary>
        public void AddImportedItemIdentifier(String parentIdentifier, String identifier, String filePath)
        {
            if (!_duplicates.ContainsKey(parentIdentifier))
            {
                _duplicates.Add(parentIdentifier, new List<KeyValuePair<string,string>>());
            }
            KeyValuePair<String, String> newItem = new KeyValuePair<string,string>(identifier, filePath);
            if (!_duplicates[parentIdentifier].Contains(newItem))
            {
                _duplicates[parentIdentifier].Add(newItem);
            }
        }

        public Boolean IsMediaDeviceEqual(MediaDevice device)
        {
            return _device == device;
        }

        public Boolean ItemExist(String parentIdentifier, String identifier)
        {
            if (!String.IsNullOrEmpty(parentIdentifier) && !String.IsNullOrEmpty(identifier) &&
                _duplicates.ContainsKey(parentIdentifier))
            {
                // When no item matches, Find returns a default pair whose path is null.
                // File.Exists then returns false and the Remove below finds nothing to remove, so
                // the call returns false.
                KeyValuePair<String, String> kvPair = _duplicates[parentIdentifier].Find(x => x.Key == identifier);

                if (File.Exists(kvPair.Value))
                {
                    return true;
                }

                // An item whose file no longer exists is dropped, so later lookups and the next
                // Save no longer see it.
                _duplicates[parentIdentifier].Remove(kvPair);
            }
            return false;
        }

        #endregion

        #region IO
        public void Load()
        {   
            //Clear container to prevent possible mismatch.
            _duplicates.Clear();

            FileInfo file = new FileInfo(String.Format("{0}\\{1}", _destinationFolderPath, _fileName));

            if (file.Exists)
            {
                String xmlDocumentString = null;
                using (StreamReader reader = file.OpenText())
                {
                    xmlDocumentString = reader.ReadToEnd();
                    reader.Close();
                }

                if (!String.IsNullOrEmpty(xmlDocumentString))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    try
                    {
                        document.LoadXml(xmlDocumentString);

                        XmlNodeList parentNodes = document.SelectNodes("Dublicates//ParentIdentifier");
                        
                        foreach (XmlNode parentNode in parentNodes)
                        {
                            String parentIdentifier = parentNode.Attributes["id"].InnerText;
                            // Dictionary.Add throws ArgumentException if two ParentIdentifier
                            // elements share an id, and only XmlException is caught below.
                            _duplicates.Add(parentIdentifier, new List<KeyValuePair<string,string>>());

                            foreach (XmlNode childNode in parentNode.ChildNodes)
                            {
                                XmlAttribute pathAttribute = childNode.Attributes["path"];
                                // An item without a path attribute gets an empty path, which
                                // File.Exists reports as missing, so the first ItemExist call on
                                // it removes it.
                                String path =  pathAttribute != null? pathAttribute.InnerText : String.Empty;
                                String identifier = childNode.InnerText;
                                _duplicates[parentIdentifier].Add(new KeyValuePair<string, string>(identifier, path));
                            }
                        }
                    }
                    catch (XmlException)
                    {
                        //ignore. Document is broken. 
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the file from scratch in the layout Load reads: a ParentIdentifier element with
        /// an id attribute for each parent. Each holds one Identifier element per item, with the
        /// item identifier as its text and the file path in its path attribute.
        /// </summary>
        public void Save()
        {
            XmlDocument document = new XmlDocument();
            XmlDeclaration  declaration = document.CreateXmlDeclaration("1.0", null, null);
            document.AppendChild(declaration);
            XmlElement rootNode = document.CreateElement("Dublicates");
            document.AppendChild(rootNode);

            foreach (String parentIdentifier in _duplicates.Keys)
            {
                XmlElement parent = document.CreateElement("ParentIdentifier");
                parent.SetAttribute("id", parentIdentifier);

                foreach (KeyValuePair<String, String> pair in _duplicates[parentIdentifier])
                {
                    XmlElement identifier = document.CreateElement("Identifier");
                    identifier.InnerText= pair.Key;
                    identifier.SetAttribute("path", pair.Value);

                    parent.AppendChild(identifier);
                }

                rootNode.AppendChild(parent);
            }

            if (!Directory.Exists(_destinationFolderPath))
            {
                Directory.CreateDirectory(_destinationFolderPath);
            }

            document.Save( String.Format("{0}\\{1}", _destinationFolderPath, _fileName));
        }
        #endregion
    }
}
