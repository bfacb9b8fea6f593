/*
 * Shows a translated no-internet popup with one OK action whose handler is empty.
 */
using UnityEngine;

public class NoInternetConnectionPopUp
{
    public static void Show()
    {
        MNPopup popup = new MNPopup(StringExtensions.translate("no_internet_popup_title"), StringExtensions.translate("no_internet_popup_message"));
        popup.AddAction("OK", ()=>{});
        popup.Show();
    }
}
