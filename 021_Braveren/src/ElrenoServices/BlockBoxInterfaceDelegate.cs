namespace Braveren.TaltaNia
{
    /// <summary>
    /// 	called by the Video Engine to handle Block Box processing (renders and exports)
    /// </summary>
    public delegate void BlockBox(BBToDo eToDo, int JobID, float Progress, out bool Cancel);

    public enum BBToDo
    {
        /// <summary>
        /// These values start at 1, so a default value of 0 is not a valid member.
        /// </summary>
        BB_Start = 1,
        BB_Progress,
        BB_End,
        BB_Error
    };
}
