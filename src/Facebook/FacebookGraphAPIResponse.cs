/*
 * Result codes for a Graph API request and for a Facebook login attempt.
 */
namespace Facebook
{
    public enum FacebookGraphAPIResponse
    {
        Success,
        Failure,
        TimeOut
    }

    public enum FacebookLoginResult
    {
        Success,
        Failure,
        AlreadyLoggedIn
    }
}
