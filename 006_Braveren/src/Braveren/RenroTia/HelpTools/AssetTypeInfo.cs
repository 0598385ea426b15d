namespace Braveren.RenroTia.HelpTools
{
    /// <summary>
    /// Data type for drop-down list items for the different asset types
    /// </summary>
    public struct AssetTypeInfo
    {
        /// <summary>
        /// Name and ID are set only here. default(AssetTypeInfo) has a null Name and an ID of 0.
        /// </summary>
        public AssetTypeInfo(string name, uint id)
        {
            _name = name;
            _id = id;
        }

        public string Name
        {
            get { return _name; }
        }
        string _name;

        public uint ID
        {
            get { return _id; }
        }
        uint _id;
    };
}
