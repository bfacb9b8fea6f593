/*
 * Holds the skin ids granted for the Facebook login reward and for the end-of-tutorial reward.
 */
namespace Skins
{
    public class SkinConstants
    {
        public static readonly string FacebookLoginRewardSkinId = "skin_9";
        public static readonly string EndTutoRewardSkinId = "skin_1_evol";
    }
}
