/// <summary>
/// Receives the mediation events that the ad network adapters report.
/// </summary>
public interface BRAROTIAAdvertiserManagerEventDelegate
{
    void sendMediationEvent(string advertiser, string type, string value, string mediationPlacementId);
}
