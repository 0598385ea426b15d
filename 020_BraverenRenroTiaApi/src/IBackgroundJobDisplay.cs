using Braveren.AppFramework;
using System;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Each job is identified by the int returned from StartBackgroundJob, and every later call
    /// must pass that id.
    /// </summary>
    public interface IBackgroundJobDisplay : IPublicInterface
    {
        /// <summary>
        /// Fires when a job is attempted to be cancelled.
        /// </summary>
        event EventHandler<BackgroundJobCancelingEventArgs> JobCanceling;

        /// <summary>
        /// Fires when a job is dismissed.
        /// </summary>
        event EventHandler<BackgroundJobDismissedEventArgs> JobDismissed;

        /// <summary>
        /// Fires when a job has ended regardless of if it was canceled or not.
        /// The class that created the job should listen to this event to perform
        /// cleanup activities.
        /// </summary>
        event EventHandler<BackgroundJobEndedEventArgs> JobEnded;

        /// <summary>
        /// Adds the specified backgound job.
        /// </summary>
        /// <param name="jobDescription">Text describing what's being done.</param>
        /// <param name="category">The category of jobs that this job belongs to.  If this
        /// is a new category, it will be added. You should generally use your class name.</param>
        /// <returns>The id of the background job. You'll need this to update the UI on the job.</returns>
        int StartBackgroundJob(string jobDescription, string category, BackgroundJobOptions options);

        /// <summary>
        /// Sets the description of the job.
        /// </summary>
        /// <param name="jobId">The background job id.</param>
        /// <param name="description">The description text.</param>
        void SetJobDescription(int jobId, string description);

        /// <summary>
        /// Sets the progress setting for a job.
        /// This will cause the progress indicator to show if it isn't already visible.
        /// </summary>
        /// <param name="jobId">The background job id.</param>
        /// <param name="progress">A value between 0.0 and 1.0.</param>
        void SetProgress(int jobId, double progress);

        /// <summary>
        /// Sets the progress text for a job.
        /// That text will be displayed on the jobs item in the background job display panel.
        /// </summary>
        /// <param name="progressText">The text, In the desktop app, this is "$NN%".</param>
        void SetProgressText(int jobId, string progressText);

        /// <summary>
        /// Sets an image to represent the progress. In the desktop app, this is a small clip monitor.
        /// </summary>
        /// <param name="jobId">The ID of the job.</param>
        /// <param name="progressImage">The image showing the progress.</param>
        void SetProgressImage(int jobId, ImageSource progressImage);

        /// <summary>
        /// Cancels the specified background job.
        /// If a job was canceled the status label will show Canceled until the job is dismissed.
        /// </summary>
        /// <param name="jobId">The background job to cancel.</param>
        void CancelBackgroundJob(int jobId);

        /// <summary>
        /// Ends the specified background job.
        /// If a job was canceled the status label will show Canceled until the job is dismissed.
        /// </summary>
        /// <param name="jobId">The background job to end.</param>
        void EndBackgroundJob(int jobId);

        /// <summary>
        /// Put a message beside the job.
        /// </summary>
        /// <param name="message">The message text.</param>
        void EndBackgroundJob(int jobId, string message);
        
        /// <summary>
        /// Post the background job window to a special position
        /// </summary>
        void BackGroundJobWindowPostion(WindowPositionSet set);

    }
}
