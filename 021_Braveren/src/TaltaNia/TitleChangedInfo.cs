namespace Braveren.TaltaNia
{
    /// <summary>
    /// Describes one title change; the ObjectId fields use different "not applicable" values, -1
    /// for ObjectId1 and 0 for the others.
    /// </summary>
    public class TitleChangedInfo
    {
        public TitlerNotificationTypes type;
        /// <summary>
        /// Parameter
        /// Objects
        /// Group
        /// </summary>
        public TitlerChangeType ChangeType;
        /// <summary>
        /// ObjectId of the changed object, or -1 if not applicable.
        /// </summary>
        public int ObjectId1;
        /// <summary>
        /// ObjectId of existing object, whose change is dependent on it - e.g. other objects in a combined group..
        /// 0 if not applicable or not available.
        /// </summary>
        public int ObjectId2;
        /// <summary>
        /// Same as ObjectId2 - ObjectId of existing object, whose change is dependent on it - e.g. other objects in a combined group..
        /// 0 if not applicable or not available.
        /// </summary>
        public int ObjectId3;
        /// <summary>
        /// Empty if not applicable or not available
        /// </summary>
        public string Parameter;
    }
}
