using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Handles the error kept in an edit action result, for example by showing it to the user.
    /// </summary>
    public interface IEditActionErrorProcessor
    {
        void ProcessError();	
    }

    /// <summary>
    /// This interface is used to obtain the result of an edit action and any
    /// errors messages that may result.  You can query this interface to find out
    /// if you can actually perform the edit operation.
    /// </summary>
    public interface IEditActionResult
    {
        bool CanDo { get; set; }
        IEditActionErrorProcessor GetProcessor();
    }
}
