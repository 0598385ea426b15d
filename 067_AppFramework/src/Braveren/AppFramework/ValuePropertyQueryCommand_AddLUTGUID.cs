namespace Braveren.AppFramework
{
    /// <summary>
    /// The request to add a colour look-up table to the edited sequence: the table's content, the
    /// file it came from, and whether it is added as a subcommand of a running command.
    /// </summary>
    public class ValuePropertyQueryCommand_AddLUTGUID : ValuePropertyQueryCommandBaseParameter
    {
        public bool IsSubcommand { get; set; }
        public byte[] Guid { get; set; }
        public string File { get; set; }
    }
}
