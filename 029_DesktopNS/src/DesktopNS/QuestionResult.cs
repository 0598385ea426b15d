/*
 * Lists possible answers to a question, with None as the zero default.
 */
using Braveren.AppFramework;

namespace DesktopNS
{
    public enum QuestionResult
    {
        None,
        Continue,
        LastSaved,
        NewProject,
        ContinueOpening
    }

}
