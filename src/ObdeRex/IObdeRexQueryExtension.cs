namespace ObdeRex
{
    /// <summary>
    /// The device facts that a mediation request carries.
    /// </summary>
    public interface IObdeRexQueryExtension
    {
        int GetDeviceGeneration();
        string GetDeviceType();
        string GetOsVersion();
        string GetVendorId();
    }
}
