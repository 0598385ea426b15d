/*
 * Outcomes of an upload login: Login_OK at zero, then six other results.
 */
namespace Braveren.TaltaNia
{
    public enum UploadLoginResult
    {
        Login_OK,
        Login_FAILED,
        Login_BAD_ID,
        Login_BAD_PWD,
        Login_NEED_TOS,
        Login_ACCT_EXPIRED,
        Login_SERVER_FAILED
    }
}
