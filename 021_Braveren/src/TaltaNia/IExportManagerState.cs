namespace Braveren.TaltaNia
{
    /// <summary>
    /// Mutable state of an export job; ResetState returns every value to its default.
    /// </summary>
    public interface IExportManagerState
    {
        /// <summary>
        /// Set the param of the associated export job
        /// </summary>
        bool SetAsActiveParameterSet(IOperatorProperty parameterSet);
        
        /// <summary>
        /// Set mark-in and mark-out
        /// </summary>
        bool SetMarkInOut(MTime markIn, MTime markOut);
    
        /// <summary>
        /// Use to set all states back to default
        /// </summary>
        void ResetState();
    }
}
