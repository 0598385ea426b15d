namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The insert of an object with its kind given as a flag: a graphic object, or an audio one.
    /// </summary>
    public static class StuffInsertExtensions
    {
        public static bool InsertNewObject(this IStuffInsert insert, object objData, bool isGraphStuff)
        {
            return isGraphStuff ? insert.InsertNewObject_GraphStuff(objData) : insert.InsertNewObject_AudioStuff(objData);
        }
    }
}
