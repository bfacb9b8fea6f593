using UnityEngine;

/// <summary>
/// Leaves the bottom of the screen to the banner while one is shown, by raising the bottom edge of
/// the UI that sits above it.
/// </summary>
public class BannerUIManager : MonoBehaviour
{
    public static BannerUIManager instance;

    public RectTransform ContentAboveBanner;

    public float BannerHeight = 150f;

    private bool _bannerShown;

    public bool BannerShown
    {
        get { return _bannerShown; }
        set
        {
            _bannerShown = value;
            if (ContentAboveBanner != null)
            {
                ContentAboveBanner.offsetMin = new Vector2(ContentAboveBanner.offsetMin.x, value ? BannerHeight : 0f);
            }
        }
    }

    void Awake()
    {
        instance = this;
    }
}
