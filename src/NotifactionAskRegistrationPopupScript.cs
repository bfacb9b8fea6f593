/*
 * Shows a push-notification prompt by switching its canvas and camera on or off together. The OK
 * button registers only when the device has a network connection; otherwise it shows the offline
 * popup and leaves the prompt open.
 */
using UnityEngine;
using End;

public class NotifactionAskRegistrationPopupScript : MonoBehaviour
{
	public Canvas Canvas;
	public Camera Camera;

	public delegate void PopupDidClose();
	public event PopupDidClose PopupDidCloseDelegate;
	
	public void ShowPopup()
	{
		Canvas.gameObject.SetActive(true);
		Camera.gameObject.SetActive(true);
	}
	
	public void HidePopup()
	{
		Canvas.gameObject.SetActive(false);
		Camera.gameObject.SetActive(false);
		// Raised on every hide, so a listener hears about both the OK path and the No path.
		if(PopupDidCloseDelegate != null)
		{
			PopupDidCloseDelegate();
		}
	}

	public void OnOkButtonClick()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NoInternetConnectionPopUp.Show();
		}
		else
		{
			EndSdk.RegisterToRemoteNotification();
			HidePopup();
		}
	}
	
	public void OnNoButtonClick()
	{
		HidePopup();
	}
}
