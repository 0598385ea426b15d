/*
 * Logs in to an upload URL with credentials, then receives state and progress updates.
 */
namespace Braveren.TaltaNia
{
    public interface IUploadLogin
    {
        UploadLoginResult DoLogin(string URL, string username, string password);

        void UpdateProgress(int state, int progress, string watchURL);
    }
}
