/*
 * Dictionary of mediation settings that starts with the vendor name under "adVendor".
 */
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor)
    {
        this.Add("adVendor", adVendor);
    }
}
