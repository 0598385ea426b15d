/*
 * Data contracts describing a JSON list of files, shaped for use with DataContractJsonSerializer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Braveren.RenroTia.ElromexTools
{
    [DataContract]
    public class WelcomeBookFiles
    {
        /// <summary>
        /// Without a Name on DataMember, the JSON key is "files". If the key is absent when
        /// reading, the list stays null.
        /// </summary>
        [DataMember]
        public List<WelcomeBookFile> files { get; set; }
    }

    /// <summary>
    /// Every member is a string, so size and time values are not parsed or checked on read.
    /// </summary>
    [DataContract]
    public class WelcomeBookFile
    {
        [DataMember]
        public string displayName { get; set; }
        [DataMember]
        public string fileSize { get; set; }
        [DataMember]
        public string lastModified { get; set; }
        [DataMember]
        public string path { get; set; }
    }
}
