namespace Braveren.TaltaNia.AssetDb
{
    using System.Collections.Generic;

    /// <summary>
    /// Utilty class which provides methods for wrapping and unwapping systemtags.
    /// A system tag is a tag which cannot be set or deleted by regular "tag commands". Instead a system tag
    /// can be set or deleted by calling the AddSystemTag or DeleteSystemTag. A system tag is a regular tag,
    /// which has some encoding around it. This encoding is a simple marker to identify a tag as a system tag
    /// (isSystemTag) and it contains a systemTag Id (SystemTagClassId). It also encapsulates some encoding
    /// rules.
    /// </summary>
    /// <remarks>
    /// A system tag is encoded as the following string:
    ///      [_sys:SYSTAG_CLASS_ID;tagName]
    /// This encoding allows the idenification of system tags. It also empities that a system tag can only contain
    /// specified characters, which excludes the semicolon.
    /// </remarks>
    class SystemTagUtil
    {
        static char[] _separators = { ':', ';' };
        static string SYSTAG_PREFIX = "_sys:";

        #region Class methods
        /// <summary>
        /// Wraps a tag with a System Tag Class Id to make it a system tag
        /// </summary>
        /// <param name="systemTagClassId">system tag class id</param>
        /// <param name="tagName">tag name</param>
        /// <returns>wrapped systemtag</returns>
        public static string WrapSystemTagName(string systemTagClassId, string tagName)
        {
            // The class id is expected to hold no semicolon, because unwrapping splits at the
            // first one. Example: class "A" and tag "x;y" give "_sys:A;x;y", which unwraps to
            // class "A" and tag "x;y".
            return SYSTAG_PREFIX + systemTagClassId + ";" + tagName;
        }
        /// <summary>
        /// UnWrapps a tag with a System Tag Class Id and returns the diserialized components.
        /// If the tag is not a system tag, the method returns false.
        /// </summary>
        /// <param name="wrappedSysTag">wrapped systemtag</param>
        /// <param name="systemTagClassId">system tag class id</param>
        /// <param name="tag">tag name</param>
        /// <returns>true if succesful</returns>
        public static bool UnwrapSystemTagName(string wrappedSysTag, out string systemTagClassId, out string tag)
        {
            systemTagClassId = null;
            tag = null;

            // A tag without the prefix is reported as not a system tag, and both out values stay
            // null.
            if (!wrappedSysTag.StartsWith(SYSTAG_PREFIX))
            {
                return false;
            }

            int start = SYSTAG_PREFIX.Length;
            // The first semicolon in the whole string is used, so a semicolon inside the class id
            // would move the split point.
            int stop = wrappedSysTag.IndexOf(';');

            // The system tag must contain a systemtag class id. This means there must be at least one character
            // after the SYSTAG_PREFIX, which results in start less or equal than stop.
            // Also the semicolon must not be the last character.
            if (!(stop < start || stop == (wrappedSysTag.Length - 1)))
            {
                // Example: "_sys:A;foo" has start 5 and stop 6, which gives class id "A" and tag
                // "foo". "_sys:;foo" gives an empty class id, because stop equals start.
                systemTagClassId = wrappedSysTag.Substring(start, (stop - start));
                tag = wrappedSysTag.Substring(stop+1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if a tagname is a system tag.
        /// </summary>
        /// <param name="testTag">tagname to test.</param>
        /// <returns>true if the tag is a system tag.</returns>
        public static bool IsSystemTag(string testTag)
        {
            return testTag.StartsWith(SYSTAG_PREFIX);
        }

        /// <summary>
        /// Checks if a tagname is a system tag of a given class.
        /// </summary>
        /// <param name="systemTagClassId">the class type to test for.</param>
        /// <param name="testTag">tagname to test.</param>
        /// <returns>true if the tag is a the specified system tag class.</returns>
        public static bool IsSystemTagClass(string systemTagClassId, string testTag)
        {
            // Wrapping with an empty tag name gives "_sys:ID;", so the trailing semicolon keeps
            // class "A" from matching class "AB".
            return testTag.StartsWith(WrapSystemTagName(systemTagClassId, ""));
        }

        /// <summary>
        /// Converts the tags in the specified list to a single string. The tags are separated by ", ".
        /// </summary>
        /// <param name="list">list of tags</param>
        /// <returns>accumulated string containing all tags.</returns>
        public static string TagListAsString(IList<string> list)
        {
            string result = "";

            int count = 0;
            foreach (string tag in list)
            {
                result += tag;
                // A separator is appended only between tags, so an empty list yields "" and a
                // single tag yields the tag alone.
                if (count < list.Count - 1)
                {
                    result += ", ";
                }
                ++count;
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Encloses the string into a xml CDATA tag to make it xml compatible.
        /// </summary>
        /// <param name="text">text to enclose.</param>
        /// <returns>text enclosed as a xml CDATA tag.</returns>
        public static string EscapeXml(string text)
        {
            // The text is not escaped, so a "]]>" inside it would end the CDATA section early.
            return "<![CDATA[" + text + "]]>";
        }
    }
}
