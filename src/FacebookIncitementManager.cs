/*
 * Decides on each call whether to show a Facebook-connect popup or an invite-friends popup, using
 * the connection status, the launch count and how many times each was shown before. The connect
 * popup is only considered while not connected, the invite popup only while connected, and connect
 * is checked first. Display counts live in FacebookIncitementStorage. The once-per-session flags
 * are static, so they stay set for the life of the process across instances and scene loads.
 */
using System;
using User;
using UnityEngine;

public class FacebookIncitementManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by the number of connect popups shown before; an index past the array's end makes
    /// PerformIncitementIfNeeded throw.
    /// </summary>
    public FacebookConnectIncitement[] fbConnectPopups;
    public FacebookInviteFriendsIncitement inviteFriendsPopup;

    /// <summary>
    /// Connect schedule: launch 2, then every third launch after it (5, 8, 11, ...), with the
    /// three-display cap checked only after launch 2.
    /// </summary>
    private static readonly int MinSessionToDisplayFbConnect = 2;
    private static readonly int RecurrenceToDisplayFbConnectBySession = 3;
    private static readonly int MaxFbConnectToDisplay = 3;

    /// <summary>
    /// Invite-friends follows the same schedule with its own stored counter.
    /// </summary>
    private static readonly int MinSessionToDisplayInviteFriends = 2;
    private static readonly int RecurrenceToDisplayInviteFriendsBySession = 3;
    private static readonly int MaxInviteFriendsToDisplay = 3;

    /// <summary>
    /// Static, so a second manager or a reloaded scene in the same run does not show the popup
    /// again.
    /// </summary>
    private static bool _hasAlreadyDisplayFbConnectThisSession = false;
    private static bool _hasAlreadyDisplayInviteFriendsThisSession = false;
    private FacebookIncitementStorage _storage;
    private int _currentIndex;

    void Awake()
    {
        _storage = new FacebookIncitementStorage();
    }

    public void PerformIncitementIfNeeded()
    {
        if (ShouldDisplayFacebookConnect())
        {
            // Read before DisplayFacebookConnection increments the stored count, so the first
            // display uses index 0.
            _currentIndex = _storage.GetNbFbConnectDisplayed();
            if (fbConnectPopups.Length <= _currentIndex)
            {
                throw new Exception("missing some facebook connect popup reference");
            }
            DisplayFacebookConnection(fbConnectPopups[_currentIndex]);
        }
        else if (ShouldDisplayFriendsInvite())
        {
            DisplayInviteFriends();
        }
    }

    private bool ShouldDisplayFacebookConnect()
    {
        var connectionStatus = UserManager.GetInstance().SocialModule.connectionStatus;
        switch (connectionStatus)
        {
            case UserSocialModule.ConnectionStatus.connected:
                return false;
            case UserSocialModule.ConnectionStatus.connecting:
                return false;
            case UserSocialModule.ConnectionStatus.notConnected:
                var numberOfLaunch = LaunchPersistence.GetInstance().getNumberOfApplicationLaunch();
                // Worked example: launch 1 is too early; launch 2 shows without checking the cap;
                // launch 4 gives (4-2)%3 = 2 and is skipped; launch 5 gives 0 and shows if fewer
                // than 3 were shown.
                if (numberOfLaunch < MinSessionToDisplayFbConnect)
                {
                    return false;
                }
                if (_hasAlreadyDisplayFbConnectThisSession)
                {
                    return false;
                }
                if (numberOfLaunch == MinSessionToDisplayFbConnect)
                {
                    return true;
                }
                if ((numberOfLaunch - MinSessionToDisplayFbConnect) % RecurrenceToDisplayFbConnectBySession != 0)
                {
                    return false;
                }
                if (_storage.GetNbFbConnectDisplayed() >= MaxFbConnectToDisplay)
                {
                    return false;
                }
                return true;
            default:
                // A new status in the enum must be handled here and in ShouldDisplayFriendsInvite,
                // or both throw.
                throw new Exception("connection status unknown");
        }
    }

    private bool ShouldDisplayFriendsInvite()
    {
        var connectionStatus = UserManager.GetInstance().SocialModule.connectionStatus;
        switch (connectionStatus)
        {
            case UserSocialModule.ConnectionStatus.connecting:
                return false;
            case UserSocialModule.ConnectionStatus.notConnected:
                return false;
            case UserSocialModule.ConnectionStatus.connected:
                var numberOfLaunch = LaunchPersistence.GetInstance().getNumberOfApplicationLaunch();
                if (numberOfLaunch < MinSessionToDisplayInviteFriends)
                {
                    return false;
                }
                if (_hasAlreadyDisplayInviteFriendsThisSession)
                {
                    return false;
                }
                if (numberOfLaunch == MinSessionToDisplayInviteFriends)
                {
                    return true;
                }
                if ((numberOfLaunch - MinSessionToDisplayInviteFriends) % RecurrenceToDisplayInviteFriendsBySession != 0)
                {
                    return false;
                }
                if (_storage.GetNbInviteFriendsDisplayed() >= MaxInviteFriendsToDisplay)
                {
                    return false;
                }
                return true;
            default:
                throw new Exception("connection status unknown");
        }
    }

    private void DisplayFacebookConnection(FacebookConnectIncitement fbConnectPopup)
    {
        // The count and the session flag are updated before Show, so a display counts even if the
        // player dismisses it at once.
        _storage.IncrementNbFbConnectDisplayed();
        _hasAlreadyDisplayFbConnectThisSession = true;
        fbConnectPopup.SetIndex(_currentIndex);
        fbConnectPopup.Show();
    }

    private void DisplayInviteFriends()
    {
        _storage.IncrementNbInviteFriendsDisplayed();
        _hasAlreadyDisplayInviteFriendsThisSession = true;
        inviteFriendsPopup.Show();
    }
}
