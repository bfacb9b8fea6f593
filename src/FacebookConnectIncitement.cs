/*
 * Drives one popup that asks the player to connect with Facebook and logs display, action and
 * dismiss events for one of three placements. The owner calls SetIndex and then Show; the popup's
 * positive answer starts the connection, and the negative answer dismisses it. After a successful
 * connection the player may first get a skin reward popup, then, if allowed, a popup asking to
 * register for notifications, and closing that popup hides this one. Handlers on the reward and
 * notification popups are added just before they show and removed when they close.
 */
using UnityEngine;
using Skins;
using User;

public class FacebookConnectIncitement : MonoBehaviour
{
    public UnicornUnlockPopupScript unicornUnlock;
    public NotifactionAskRegistrationPopupScript NotifactionAskRegistrationPopupScript;
    public PopupGenericReward PopupFBIncitement;
    /// <summary>
    /// Placement index, 0 to 2, set by the owner before Show; any other value sends no analytics
    /// events.
    /// </summary>
    private int _currentIndex;

    /// <summary>
    /// Subscribing in Awake ties the popup's answers to this component for its whole life, and
    /// OnDestroy removes the same handlers so the popup keeps no reference to a destroyed object.
    /// </summary>
    void Awake()
    {
        PopupFBIncitement.gameObject.SetActive(true);
        PopupFBIncitement.onPositiveAnswer += OnClickConnectButton;
        PopupFBIncitement.onNegativeAnswer += OnClickCloseButton;
    }

    void OnDestroy()
    {
        PopupFBIncitement.onPositiveAnswer -= OnClickConnectButton;
        PopupFBIncitement.onNegativeAnswer -= OnClickCloseButton;
    }

    public void SetIndex(int index)
    {
        _currentIndex = index;
    }

    public void Show()
    {
        // SetIndex must come first, because the display event depends on the index.
        SendLtvEventForDisplay(_currentIndex);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickConnectButton()
    {
        // The action event is sent on every tap, but a connection is only attempted when the
        // status is notConnected; otherwise this popup stays shown.
        SendLtvEventForAction(_currentIndex);
        var userSocialModule = UserManager.GetInstance().SocialModule;
        if (userSocialModule.connectionStatus == UserSocialModule.ConnectionStatus.notConnected)
        {
            userSocialModule.FacebookConnect(delegate(FConnectResponse connectionResponse)
                {
                    if (connectionResponse.connectionSucceeded)
                    {
                        // With shouldReward set, the reward popup opens and the notification step
                        // waits until it closes.
                        if (connectionResponse.shouldReward)
                        {
                            RewardUserForFacebookConnect();
                        }
                        else
                        {
                            ShowPushRegistrationPopup();
                        }
                    }
                    else
                    {
                        // A failed connection counts as a dismiss, so one display can log both an
                        // action event and a dismiss event.
                        SendLtvEventForDismiss(_currentIndex);
                        Hide();
                    }
                }
            );
        }
    }

    public void OnClickCloseButton()
    {
        SendLtvEventForDismiss(_currentIndex);
        Hide();
    }

    void RewardUserForFacebookConnect()
    {
        if (unicornUnlock == null)
        {
            return;
        }
        // Added just before showing and removed in the handler, so repeated rewards do not stack
        // handlers.
        unicornUnlock.onPopupDidCloseEvent += UnicornUnlockPopupDidClose;
        unicornUnlock.gameObject.SetActive(true);
        unicornUnlock.GetComponent<UnicornUnlockPopupScript>().ShowPopup(SkinConstants.FacebookLoginRewardSkinId);
        // The reward is recorded right after the popup opens, not when it closes.
        UserManager.GetInstance().OnRewardForFacebookLogin();
    }

    private void UnicornUnlockPopupDidClose()
    {
        unicornUnlock.onPopupDidCloseEvent -= UnicornUnlockPopupDidClose;
        ShowPushRegistrationPopup();
    }

    private void ShowPushRegistrationPopup()
    {
        // Either gate hides this popup without asking for registration.
        if (!End.EndSdk.ShouldRegisterToNotification())
        {
            Hide();
            return;
        }

        if (!NotificationRegistrationStorage.CanAskRegistration())
        {
            Hide();
            return;
        }

        if (NotifactionAskRegistrationPopupScript != null)
        {
            NotifactionAskRegistrationPopupScript.gameObject.SetActive(true);
            // Added before ShowPopup and removed when it fires, so each showing leads to one Hide.
            NotifactionAskRegistrationPopupScript.PopupDidCloseDelegate += NotificationRegisterPopupDidCloseDelegate;
            NotifactionAskRegistrationPopupScript.ShowPopup();
        }
    }
    private void NotificationRegisterPopupDidCloseDelegate()
    {
        NotifactionAskRegistrationPopupScript.PopupDidCloseDelegate -= NotificationRegisterPopupDidCloseDelegate;
        Hide();
    }

    private void SendLtvEventForDisplay(int index)
    {
        // Maps index 0, 1 and 2 to the three placement names. The action and dismiss senders below
        // repeat the same mapping, so a new placement must be added to all three.
        switch (index)
        {
            case 0:
                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(Ltv.PopupPlacementName.connectFBIncitement1Popup);
                break;
            case 1:
                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(Ltv.PopupPlacementName.connectFBIncitement2Popup);
                break;
            case 2:
                ApplicationGraph.GetLtvEventSender().SendPopupDisplayEvent(Ltv.PopupPlacementName.connectFBIncitement3Popup);
                break;
            default:
                break;
        }
    }

    private void SendLtvEventForAction(int index)
    {
        switch (index)
        {
            case 0:
                ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(Ltv.PopupPlacementName.connectFBIncitement1Popup);
                break;
            case 1:
                ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(Ltv.PopupPlacementName.connectFBIncitement2Popup);
                break;
            case 2:
                ApplicationGraph.GetLtvEventSender().SendPopupActionEvent(Ltv.PopupPlacementName.connectFBIncitement3Popup);
                break;
            default:
                break;
        }
    }
    
    private void SendLtvEventForDismiss(int index)
    {
        switch (index)
        {
            case 0:
                ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(Ltv.PopupPlacementName.connectFBIncitement1Popup);
                break;
            case 1:
                ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(Ltv.PopupPlacementName.connectFBIncitement2Popup);
                break;
            case 2:
                ApplicationGraph.GetLtvEventSender().SendPopupDismissEvent(Ltv.PopupPlacementName.connectFBIncitement3Popup);
                break;
            default:
                break;
        }
    }
}
