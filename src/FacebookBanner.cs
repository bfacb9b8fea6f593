/*
 * Drives a clickable banner that shows one of four panels depending on the user social module's
 * Facebook connection state and friend-loading state. Start draws the current state and then
 * subscribes to the module's delegates, each of which just redraws. OnDestroy removes those
 * handlers and also the picture-loaded handler. A click either starts a connection, whose success
 * leads to a reward popup or a notification prompt, or reloads friends when none are loaded. While
 * the leaderboard panel is shown, each loaded friend picture rebuilds it.
 */
using System.Collections.Generic;
using FendaVex;
using End;
using Facebook;
using Skins;
using UnityEngine;
using UnityEngine.EventSystems;
using User;

public class FacebookBanner : MonoBehaviour, IPointerClickHandler
{	
	public GameObject facebookConnectUI;
	public GameObject facebookConnectingUI;
	public GameObject facebookLeaderbordUI;
	public GameObject facebookReloadUI;

	public NotifactionAskRegistrationPopupScript NotifactionAskRegistrationPopupScript;
	public UnicornUnlockPopupScript unicornUnlock;

    /// <summary>
    /// Removes each handler added in Start plus the picture handler added by DisplayLeaderboard.
    /// Removing a handler that was never added is a no-op for C# events, so this also works if the
    /// leaderboard was never shown.
    /// </summary>
    private void OnDestroy()
    {
        UserSocialModule userSocialModule = UserManager.GetInstance().SocialModule;
        userSocialModule.facebookStartConnectingDelegate -= OnFacebookStartConnecting;
        userSocialModule.facebookDidRetrievedFriendsDelegate -= OnFriendsRetrieved;
        userSocialModule.facebookStartRetrievingFriendsDelegate -= OnFacebookStartRetrievedFriend;
        userSocialModule.facebookDidFailedConnectDelegate -= OnFacebookFailedConnect;
        userSocialModule.facebookDidFailedRetrievedFriendsDelegate -= OnFriendsFailedRetrieve;
        FacebookManager.sharedInstance().onFacebookFriendPictureLoadedEvent -= OnFacebookFriendPictureLoaded;
    }

    void Start () {
		// Draws the state that exists before subscribing, because the delegates only report later
		// changes.
		UpdateUIToDisplay ();
		
		UserSocialModule userSocialModule = UserManager.GetInstance().SocialModule;
		userSocialModule.facebookStartConnectingDelegate += OnFacebookStartConnecting;
		userSocialModule.facebookDidRetrievedFriendsDelegate += OnFriendsRetrieved;
		userSocialModule.facebookStartRetrievingFriendsDelegate += OnFacebookStartRetrievedFriend;
		userSocialModule.facebookDidFailedConnectDelegate += OnFacebookFailedConnect;
		userSocialModule.facebookDidFailedRetrievedFriendsDelegate += OnFriendsFailedRetrieve;
	}

	public void OnPointerClick(PointerEventData eventData) {
		this.OnFacebookBannerClicked ();
	}
	
	public void OnGameDidLost() {
		this.UpdateUIToDisplay ();
	}
	
	/// <summary>
	/// The branches are checked in order, so a connection or friend retrieval already under way
	/// swallows the click before reachability is tested. When the user is connected, the network is
	/// reachable and at least one friend is loaded, the click does nothing.
	/// </summary>
	public void OnFacebookBannerClicked() {
		UserSocialModule userSocialModule = UserManager.GetInstance ().SocialModule;
		if (userSocialModule.connectionStatus == UserSocialModule.ConnectionStatus.notConnected) {
			// Only a successful connection continues. A rewarded connection opens the unlock
			// popup, whose close then shows the notification prompt; otherwise the prompt is shown
			// directly. A failed connection leaves the UI to the failure delegate.
			userSocialModule.FacebookConnect (delegate(FConnectResponse connectionResponse) {
				if (connectionResponse.connectionSucceeded) {
					if (connectionResponse.shouldReward) {
						this.RewardUserForFacebookConnect ();
					} else {
						this.ShowPushRegistrationPopup ();
					}
				}
			});
		} else if (userSocialModule.connectionStatus == UserSocialModule.ConnectionStatus.connecting) {
			return;
		}
		else if(userSocialModule.friendsRetrievingStatus == UserSocialModule.FriendsRetrievingStatus.retrieving) {
			return;
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable) {
			NoInternetConnectionPopUp.Show ();
		}
		else if(userSocialModule.FacebookFriends.Count == 0) {
			userSocialModule.ReloadData ();
		}
	}

	/// <summary>
	/// Maps the module state to a panel: not connected shows the connect panel, and connecting or
	/// retrieving friends shows the connecting panel. Connected with friends either not retrieved
	/// or retrieved shows the leaderboard with whatever friend list the module currently holds.
	/// </summary>
	private void UpdateUIToDisplay() {
		switch (UserManager.GetInstance().SocialModule.connectionStatus) {
		case UserSocialModule.ConnectionStatus.notConnected:
			DisplayFacebookConnect();
			break;
		case UserSocialModule.ConnectionStatus.connecting:
			DisplayFacebookConnecting();
			break;
		case UserSocialModule.ConnectionStatus.connected:
			switch (UserManager.GetInstance().SocialModule.friendsRetrievingStatus) {
			case UserSocialModule.FriendsRetrievingStatus.notRetrieved:
				DisplayLeaderboard(UserManager.GetInstance().SocialModule.FacebookFriends);
				break;
			case UserSocialModule.FriendsRetrievingStatus.retrieving:
				DisplayFacebookConnecting();
				break;
			case UserSocialModule.FriendsRetrievingStatus.retrieved:
				DisplayLeaderboard(UserManager.GetInstance().SocialModule.FacebookFriends);
				break;
			}
			break;
		}
	}

	private void DisplayFacebookConnect() {
		this.facebookConnectUI.SetActive(true);
		this.facebookConnectingUI.SetActive(false);

		this.facebookLeaderbordUI.SetActive(false);
		this.facebookReloadUI.SetActive(false);
	}

	private void DisplayFacebookConnecting() {
		this.facebookConnectUI.SetActive (false);
		this.facebookConnectingUI.SetActive (true);

		this.facebookLeaderbordUI.SetActive(false);
		this.facebookReloadUI.SetActive(false);
	}

	private void DisplayFacebookReload() {
		this.facebookConnectUI.SetActive (false);
		this.facebookConnectingUI.SetActive (false);

		this.facebookLeaderbordUI.SetActive(false);
		this.facebookReloadUI.SetActive(true);
	}

    private void DisplayLeaderboard(List<FacebookFriend> friends)
    {
        facebookConnectUI.SetActive(false);
        facebookConnectingUI.SetActive(false);

        facebookLeaderbordUI.SetActive(true);
        facebookReloadUI.SetActive(false);

        string universeId = ApplicationGraph.GetUniverseManager().GetCurrentUniverseId();
        Level lastAvailableLevel = UserManager.GetInstance().GetLastAvailableLevel(universeId);
        // The bar position is one past the index of the last available level, plus one more when
        // the universe is finished. For example, a returned index of 4 gives 5, or 6 for a
        // finished universe.
        int index = GameModels.GetLevelIndexWithinUniverse(lastAvailableLevel) +1;
        if (UserManager.GetInstance().HasFinishedUniverse(universeId))
        {
            index = index + 1;
        }

        facebookLeaderbordUI.GetComponent<FacebookLeaderBoardBar>().PrepareForLeaderBoard(friends.ToArray(), index, universeId);

        // This method runs again on every picture load, so the handler is removed before it is
        // added. That keeps exactly one subscription instead of adding one more per redraw.
        FacebookManager.sharedInstance().onFacebookFriendPictureLoadedEvent -= OnFacebookFriendPictureLoaded;
        FacebookManager.sharedInstance().onFacebookFriendPictureLoadedEvent += OnFacebookFriendPictureLoaded;
    }

    #region UserSocialModule Delegate Methods

    void OnFacebookStartConnecting ()
	{
		UpdateUIToDisplay ();	
	}
	
	void OnFriendsRetrieved(List<FacebookFriend> friends)
	{
		UpdateUIToDisplay ();
	}
	
	void OnFacebookStartRetrievedFriend()
	{
		UpdateUIToDisplay ();
	}
	
	void OnFacebookFailedConnect()
	{
		UpdateUIToDisplay ();
	}
	
	void OnFriendsFailedRetrieve()
	{
		UpdateUIToDisplay ();
	}

    /// <summary>
    /// Rebuilds the whole leaderboard from the module's current friends so the newly loaded picture
    /// appears.
    /// </summary>
    void OnFacebookFriendPictureLoaded(FacebookFriend friend)
    {
        DisplayLeaderboard(UserManager.GetInstance().SocialModule.FacebookFriends);
    }

    #endregion

    /// <summary>
    /// Without a popup reference the method returns before granting the reward and before the
    /// notification prompt. The close handler is added before the popup opens and removed in
    /// UnicornUnlockPopupDidClose, so each reward triggers the prompt once.
    /// </summary>
    private void RewardUserForFacebookConnect()
    {
        if (unicornUnlock == null)
            return;
        this.unicornUnlock.onPopupDidCloseEvent += this.UnicornUnlockPopupDidClose;
        this.unicornUnlock.gameObject.SetActive(true);
        this.unicornUnlock.GetComponent<UnicornUnlockPopupScript>().ShowPopup(SkinConstants.FacebookLoginRewardSkinId);
        UserManager.GetInstance().OnRewardForFacebookLogin();
    }

    private void UnicornUnlockPopupDidClose()
    {
        this.unicornUnlock.onPopupDidCloseEvent -= this.UnicornUnlockPopupDidClose;
        this.ShowPushRegistrationPopup();
    }

    /// <summary>
    /// Shows the prompt only when EndSdk asks for notification registration and a popup is
    /// assigned; otherwise nothing happens.
    /// </summary>
    private void ShowPushRegistrationPopup()
    {
        if (!EndSdk.ShouldRegisterToNotification())
            return;

        if (this.NotifactionAskRegistrationPopupScript != null)
        {
            this.NotifactionAskRegistrationPopupScript.gameObject.SetActive(true);
            this.NotifactionAskRegistrationPopupScript.ShowPopup();
        }
    }
}
