/*
 * Holds the name of the main asset bundle as a shared constant.
 */
namespace MainAssetBundle
{
    public class MainAssetBundleConstant
    {
        public const string MainAssetBundleName = "mainassetsbundle";
    }

}
