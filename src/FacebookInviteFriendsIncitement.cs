/*
 * Shows and hides an invite-friends popup. On Awake it activates the popup and subscribes to both
 * of its answers, and either answer hides this object.
 */
#region

using System;
using UnityEngine;

#endregion

public class FacebookInviteFriendsIncitement : MonoBehaviour
{
    public PopupGenericReward PopupFBInviteFriends;
    private static Action<bool> _onClickedCallback;

    private void Awake()
    {
        PopupFBInviteFriends.gameObject.SetActive(true);
        PopupFBInviteFriends.onPositiveAnswer += OnClickInviteButton;
        PopupFBInviteFriends.onNegativeAnswer += OnClickCloseButton;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    public void OnClickInviteButton()
    {
        Hide();
        // The positive answer also starts a friend invite, and the callback discards its reward
        // flag.
        User.UserManager.GetInstance().SocialModule.InviteFriends(shouldReward => { });
    }

    public void OnClickCloseButton()
    {
        Hide();
    }
}
