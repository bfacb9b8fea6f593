/*
 * Supplies the device's advertising id and whether ad tracking is enabled.
 */
namespace CAdvertisingId
{
    public interface IAdvertisingIdProvider
    {
        string GetAdvertisingId();
        bool IsTrackingEnabled();
    }
}
