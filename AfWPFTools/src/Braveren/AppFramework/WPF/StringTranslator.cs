namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Looks up the program's strings through the published IStringTranslator; a key without a
    /// string, or no translator, gives the key itself.
    /// </summary>
    public static class StringTranslator
    {
        public static string GetString(string key)
        {
            IStringTranslator translator = PublicInterface.Get<IStringTranslator>();
            return translator != null ? translator.Translate(key) : key;
        }

        /// <summary>
        /// False, with the key as the text, when there is no string under the key.
        /// </summary>
        public static bool TryGetString(string key, out string text)
        {
            IStringTranslator translator = PublicInterface.Get<IStringTranslator>();
            text = translator != null ? translator.Translate(key) : key;
            return translator != null && text != key;
        }

        public static string BnName_OK
        {
            get { return GetString("BnName_OK"); }
        }

        public static string BnName_Cancel
        {
            get { return GetString("BnName_Cancel"); }
        }

        public static string BnName_Edit
        {
            get { return GetString("BnName_Edit"); }
        }

        public static string CbName_Reverse
        {
            get { return GetString("CbName_Reverse"); }
        }

        public static string TbName_Duration
        {
            get { return GetString("TbName_Duration"); }
        }
    }
}
