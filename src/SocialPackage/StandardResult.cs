/*
 * Two-valued outcome, success or failure, used by the social package.
 */
namespace SocialPackage
{
    public enum StandardResult
    {
        Success,
        Failure
    }
}
